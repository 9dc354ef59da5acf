/*
 * Grades the PFO readings reported during power transfer at 360 kHz. ExecuteTestcase captures one
 * message set into qIvalidationhelpers, and ValidateTest passes the first set to ValidateSubTest.
 * ValidateSubTest checks the ping phase, finds the power transfer phase and its XCE_STABILIZED
 * assertion, and requires that no Mode_Select_Request follows. It then has the MPP 2.2 helper
 * record 40 PLA readings with their PFO losses, and VerifyPFORange grades them against limits
 * chosen from Prect. The PFO average is also written into testCase.testDependencyFields under the
 * PFO_LOSS_AVG key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses;
using System.Dynamic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    class MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// This is the count passed to RecordPLAAndPFOLoss. It is set to 40 in the constructor,
        /// since a readonly field can only be assigned there or at its declaration.
        /// </summary>
        private readonly int requiredPLA2Count = 0;

        public MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_TC1()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // This static flag on MPP_Helper is set to true here, so constructing this test
            // changes shared state for any other code that reads it.
            MPP_Helper.isMultipleCondition = true;
            requiredPLA2Count = 40;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The wait grows with the number of selected tests: two selected tests give twice the
            // _20_MinutesDelay value.
            int waitTime = ObjComm.QITimingParameters._20_MinutesDelay * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.IN_POWER_TRANSFER_FOD, false, 0);
            ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // This capture is not gated by m_IsSelected, so every run adds one message set.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // Only the first captured set is validated. An empty list means ExecuteTestcase never
            // added one, so the test is marked INCOMPLETE.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateSubTest has already merged its sub-tests into TestResultObject through
                // UpdateMainTestRes, and this line re-applies that result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun.", -1);
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            // Sub-test 1 grades the PFO average and sub-test 2 grades the individual values. Both
            // are merged into testobj in the finally block, even after an early return or an
            // exception.
            QITestResult pfoAvgTest = new QITestResult("Verify PFO_Avg losses is within range", 1);
            QITestResult pfoValuesTest = new QITestResult("Verify PFO values is within range", 2);
            List<QITestResult> subTests = new List<QITestResult>() { pfoAvgTest, pfoValuesTest };
            try
            {
                // A failed ping-phase check at 360 kHz stops validation. result is not changed
                // after this point, so the method returns true whenever this check passes,
                // whatever the sub-test verdicts are.
                result = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(subTests, QiPktData, OperatingFrequency.KHZ_360);
                if (!result)
                    return result;

                // Without a power transfer phase there is nothing to grade, so only the average
                // sub-test is marked INCOMPLETE before returning.
                QIPhaseControl ptPhase = ObjComm.obj_MPPhelper_2_2.GetPhaseMsgsUptoDetachPhase(QiPktData, Phase_Type.Power_transfer_Phase, OperatingFrequency.KHZ_360, -1);
                if (ptPhase == null)
                {
                    pfoAvgTest.UpdateTestResult(TestResult.INCOMPLETE);
                    pfoAvgTest.UpdateTestDesc("TPT failed to log power transfer phase", -1);
                    return result;
                }

                // The XCE_STABILIZED index is used in the MSR lookup and in PLA recording, and its
                // start time stamps the measurements in VerifyPFORange.
                AssersionMsg xceStabilized = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(ptPhase.assertMsgs, MsgType.XCE_STABILIZED, -1, -1, true);
                if (xceStabilized == null)
                {
                    pfoAvgTest.UpdateTestResult(TestResult.INCOMPLETE);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(pfoAvgTest, ptPhase, "Control did not stabilize");
                }
                else
                {
                    // A Mode_Select_Request logged after stabilization makes the readings
                    // unusable, so both sub-tests become INCOMPLETE instead of being graded.
                    QIMsg msrMsg = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(ptPhase.qIMsgs, MsgType.Mode_Select_Request, MsgDecodedEnum.MSR_DATA, MsgCategory.PRX, -1d, xceStabilized.iMsgInd, -1, false);
                    if (msrMsg == null)
                    {
                        double prectVal, pfoLossAvg;
                        List<double> pfoLossList;
                        bool recorded = ObjComm.obj_MPPhelper_2_2.RecordPLAAndPFOLoss(ptPhase.qIMsgs, ptPhase.assertMsgs, xceStabilized.iMsgInd, requiredPLA2Count, pfoAvgTest, pfoValuesTest, out prectVal, out pfoLossAvg, out pfoLossList);
                        // The average is stored even when recording fails; in that case it holds
                        // whatever value the out parameter received.
                        testCase.testDependencyFields[EnumHelper.GetEnumDescription(TestCaseDependencyFieldName.PFO_LOSS_AVG, true)] = pfoLossAvg;
                        // Grading needs at least one PFO value. A null list makes the ?.
                        // comparison false, so grading is skipped.
                        if (recorded && pfoLossList?.Count > 0)
                            VerifyPFORange(prectVal, pfoLossAvg, pfoLossList, pfoAvgTest, pfoValuesTest, xceStabilized);
                    }
                    else
                    {
                        foreach (QITestResult subTest in subTests)
                        {
                            subTest.UpdateTestResult(TestResult.INCOMPLETE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest, msrMsg, "TPT logged MSR packet after control stabilized");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at ERROR level and swallowed, and result keeps its last
                // value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, subTests);
            }
            return result;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        /// <summary>
        /// The limits depend on Prect in watts. Above 10 W (strictly), each value must be within
        /// ±285 mW and the average within ±240 mW; otherwise the limits are ±200 mW and ±155 mW.
        /// For example, Prect 12 uses the wider limits and Prect exactly 10 uses the narrower ones.
        /// </summary>
        private void VerifyPFORange(double prectVal, double pFOLossAvg, List<double> PFOLossList, QITestResult PFOAvgTest, QITestResult PFOValuesTest, iMsg qIMsg)
        {
            try
            {
                double pfoMin;
                double pfoMax;
                double pfoAvgMin, pfoAvgMax;
                if (prectVal > 10d)
                {
                    pfoMin = -285d;
                    pfoMax = 285d;
                    pfoAvgMin = -240d;
                    pfoAvgMax = 240d;
                }
                else
                {
                    pfoMin = -200d;
                    pfoMax = 200d;
                    pfoAvgMin = -155d;
                    pfoAvgMax = 155d;
                }

                PFOValuesTest.UpdateTestDesc(string.Format("Expected range: {0}mW <= PFO Value <= {1}mW", pfoMin, pfoMax), -1);
                // One outlier is tolerated: with 40 values, one outside the range still passes,
                // while two fail with "2 out of 40".
                int outOfRangeCount = PFOLossList.Count(pfo => pfo < pfoMin || pfo > pfoMax);
                if (!(outOfRangeCount > 1))
                {
                    PFOValuesTest.UpdateTestResult(TestResult.PASS);
                    PFOValuesTest.UpdateTestDesc("PFO Values: no more than 1 value is outside the range", -1);
                }
                else
                {
                    PFOValuesTest.UpdateTestResult(TestResult.FAIL);
                    PFOValuesTest.UpdateTestDesc(string.Format("{0} out of {1} PFO Values are outside the range", outOfRangeCount, PFOLossList.Count), -1);
                }

                PFOAvgTest.UpdateTestDesc(string.Format("Expected range: {0}mW <= PFO_Avg <= {1}mW", pfoAvgMin, pfoAvgMax), -1);
                // Both bounds are inclusive, so an average of exactly 240 mW passes under the
                // wider limits.
                if (pFOLossAvg >= pfoAvgMin && pFOLossAvg <= pfoAvgMax)
                {
                    PFOAvgTest.UpdateTestResult(TestResult.PASS);
                    PFOAvgTest.UpdateTestDesc("PFO_Avg is within the range", -1);
                }
                else
                {
                    PFOAvgTest.UpdateTestResult(TestResult.FAIL);
                    PFOAvgTest.UpdateTestDesc("PFO_Avg is not within the range", -1);
                }

                // Measurements are added after both verdicts and stamped with the XCE_STABILIZED
                // start time. PRECT is in watts, PFO_AVG is in milliwatts, and the out-of-range
                // count has no unit.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PRECT, qIMsg.dStartTime, prectVal, Measurement_Unit.Watt, Measurement_Unit_Prefix.None));
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PFO_AVG, qIMsg.dStartTime, pFOLossAvg, Measurement_Unit.Watt, Measurement_Unit_Prefix.MILLI));
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PFO_OUT_OF_RANGE_COUNT, qIMsg.dStartTime, outOfRangeCount, Measurement_Unit.None, Measurement_Unit_Prefix.None));
            }
            catch (Exception ex)
            {
                // The exception is logged at EXCEPTION level, and any verdicts already set on the
                // sub-tests stay as they are.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
    }
}
