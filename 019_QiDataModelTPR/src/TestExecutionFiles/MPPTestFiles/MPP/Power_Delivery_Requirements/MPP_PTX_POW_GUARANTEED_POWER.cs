/*
 * Checks guaranteed power delivery on an MP_A13 coil for the sub-test ID taken from the test case
 * enum. ExecuteTestcase passes that ID to startTestCase_MPP, swaps MP_A1 for MP_A13, waits for
 * messages and stores a validation helper; ValidateTest then hands the first helper to
 * ValidateSubTest. ValidateSubTest reads its limits from Load_voltageBasedOnSubTestID using the
 * same ID. It walks from the negotiation phase to a stable forward active packet after the load
 * ramp, reads rectified voltage, current and power around that packet, and checks each in turn.
 * Each check runs only after the previous one succeeded.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
           
        }
        /// <summary>
        /// The sub-test ID sent to startTestCase_MPP comes from the same enum that ValidateSubTest
        /// uses to choose its limits, so the run and its limits stay matched.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.MP_A13;
                ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPP_TestCase_Standard, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                #region check for 2 alignement forward tp power transfer, i.e No localize need for this instance.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.MP_A1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_ON, coilType);
                #endregion

                // require number of messages require to validate test case.               
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main_test, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bResult;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Only the first helper is validated; with none, the test is marked Unable_To_Test.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bResult = false;            if (qIvalidationhelpers.Count > 0)            {                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }            else            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Unable_To_Test);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            return bResult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            string strVrect = "VRECT";
            string strPrect = "PRECT";
            string strIrect = "IRECT";
            QITestResult Phase_Verification = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase"), 1);
            QITestResult PtxStability_Verification = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer stability"), 3);
            QITestResult isCorrectVolvalue = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify " + strVrect), 2);
            QITestResult isCorrectIlvalue = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify " + strIrect), 4);
            QITestResult isCorrectPvalue = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify " + strPrect), 5);
            string strPowerFormat = "##.##0";
            List<double> valueChkLst = new List<double>();

            try
            {
                // Index 1 is the load current in mA that Get_ExactloadMessageIn_mA looks for,
                // index 2 is the voltage limit and index 3 is the power limit.
                valueChkLst = Load_voltageBasedOnSubTestID(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // Load_voltageBasedOnSubTestID always returns four values, so this holds for every
                // sub-test ID.
                if (valueChkLst.Count >= 4)
                {
                    double dParameter1 = valueChkLst[0];
                    double dParameter2 = valueChkLst[1];
                    double dlimit1 = valueChkLst[2];
                    double dlimit2 = valueChkLst[3];

                    // The negotiation phase is searched from index 0 and must contain a reverse
                    // power limit message.
                    QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.QI_MSG_REVERSE_POWER_LIMIT, 0);

                    if (qIPhase_Neg != null)
                    {
                        // The latest ideal assertion in the whole capture is used only to locate
                        // the power transfer phase; it is replaced further down.
                        AssersionMsg XCE_Ideal_assertion = QiPktData.FWassersionMsgs.FindLast((x => x.msgType == MsgType.QI_ASSERTION_IDEAL_POWER_TRANSFER));





                        // The first power consistency check after the negotiation phase's first
                        // message, used as a second way to locate the power transfer phase.
                        AssersionMsg msgLoadStep = QiPktData.FWassersionMsgs.Find((x => (x.iMsgInd > qIPhase_Neg.qIMsgs.First().iMsgInd) && (x.msgType == MsgType.QI_ASSERTION_PWR_CONSISTENCY_CHECK)));
                        QIPhaseControl qIPhase_PT = null;
                        if (XCE_Ideal_assertion != null)
                            qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, XCE_Ideal_assertion, Phase_Type.Power_transfer_Phase);

                        // Used only when there is no ideal assertion or it did not lead to a
                        // phase.
                        if (qIPhase_PT == null && msgLoadStep != null)
                            qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, msgLoadStep, Phase_Type.Power_transfer_Phase);

                        if (qIPhase_PT != null)
                        {
                            // The load ramp end is the first consistency check after the power
                            // transfer phase's first message, which need not be the same message
                            // as msgLoadStep.
                            AssersionMsg msgLoadRampEnd = QiPktData.FWassersionMsgs.Find((x => ((x.msgType == MsgType.QI_ASSERTION_PWR_CONSISTENCY_CHECK) && (x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd))));
                            if (msgLoadRampEnd != null)
                            {
                                // Overwritten with the first ideal assertion after the ramp end,
                                // so stability is judged after the load has settled.
                                XCE_Ideal_assertion = QiPktData.FWassersionMsgs.Find((x => ((x.msgType == MsgType.QI_ASSERTION_IDEAL_POWER_TRANSFER) && (x.iMsgInd > msgLoadRampEnd.iMsgInd))));
                                if (XCE_Ideal_assertion != null)
                                {
                                    // The last forward active packet in the phase before that
                                    // assertion. Its start time is where the rectified values are
                                    // read.
                                    QIMsg qMsg = qIPhase_PT.qIMsgs.FindLast(x => x.msgType == MsgType.QI_MSG_FORWARD_ACTIVE && x.iMsgInd < XCE_Ideal_assertion.iMsgInd);
                                    if (qMsg != null)
                                    {
                                        PtxStability_Verification.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PtxStability_Verification, qMsg, "Stable XCE packet found at: " + (qMsg.dStartTime).FormatTime() + ".");
                                        testobj.AddTest(PtxStability_Verification, true);

                                        double dVoltage = 0;
                                        double dcurrent = 0;
                                        double dPower = 0;
                                        double dActualY = 0;
                                        double cnt = 0;

                                        if (qMsg != null)
                                        {
                                            // dActualY and dActualY + cnt are passed to every
                                            // mapping call below as the range for the sub-results.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(qMsg.dStartTime, out dVoltage, out dcurrent, out dPower, out dActualY, out cnt, "");
                                        }
                                        // Rounding to three decimals happens before the
                                        // comparison. For sub-test 2 the limit is 11.70: 11.6996
                                        // rounds to 11.700 and passes, while 11.6994 rounds to
                                        // 11.699 and fails.
                                        dVoltage = Math.Round(dVoltage, 3);
                                        if (dVoltage >= dlimit1)
                                        {
                                            isCorrectVolvalue.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(isCorrectVolvalue, qMsg.GlobalPktIndex, dActualY, (dActualY + cnt), string.Format("Measured {0} is {1}V at {2} and it is greater than or equal to Vlim [{3}V].", strVrect, dVoltage.ToString(strPowerFormat), dActualY.FormatTime(),dlimit1));
                                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Voltage, dActualY.ToString(), dVoltage, Measurement_Unit.VOLTAGE, Measurement_Unit_Prefix.None));
                                            testobj.AddTest(isCorrectVolvalue, true);

                                            // The current sub-result passes when a CC-mode load
                                            // message for the required mA value is found. The
                                            // measured current is recorded but not compared to a
                                            // limit.
                                            AssersionMsg msgExactload = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, dParameter2, EloadMode.CC_Mode, -1);
                                            if (msgExactload != null)
                                            {
                                                isCorrectIlvalue.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(isCorrectIlvalue, qMsg.GlobalPktIndex, dActualY, (dActualY + cnt), "Measured " + strIrect + " is " + dcurrent.FormatCurrent() + " at " + dActualY.FormatTime());
                                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Current, dActualY.ToString(), dcurrent, Measurement_Unit.CURRENT, Measurement_Unit_Prefix.None));
                                                testobj.AddTest(isCorrectIlvalue, true);

                                                double p = dPower;
                                                // Power is compared unrounded; for sub-test 3 the
                                                // limit is 2.45. The power measurement is recorded
                                                // whether this passes or fails.
                                                if (p >= dlimit2)
                                                {
                                                    isCorrectPvalue.UpdateTestResult(TestResult.PASS);
                                                    isCorrectPvalue.UpdateTestDesc(string.Format("Measured {0} is {1} at {2} and it is greater than or equal to Plim [{3}W].", strPrect, p.FormatPower(), dActualY.FormatTime(), dlimit2));
                                                }
                                                else
                                                {
                                                    isCorrectPvalue.UpdateTestResult(TestResult.FAIL);
                                                    isCorrectPvalue.UpdateTestDesc(string.Format("Measured {0} is {1} at {2} and it is less than Plim {3}W.", strPrect, p.FormatPower(), dActualY.FormatTime(), dlimit2));
                                                }
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(isCorrectPvalue, qMsg.GlobalPktIndex, dActualY, (dActualY + cnt), "");
                                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Power_rect, dActualY.ToString(), p, Measurement_Unit.POWER, Measurement_Unit_Prefix.None));

                                                testobj.AddTest(isCorrectPvalue, true);
                                            }
                                            else
                                            {
                                                isCorrectIlvalue.UpdateTestResult(TestResult.Unable_To_Test);
                                                isCorrectIlvalue.UpdateTestDesc(string.Format("External load current{0}mA was not found. Verify capture and rerun.", dParameter2));
                                                testobj.AddTest(isCorrectIlvalue, true);
                                            }
                                        }
                                        else
                                        {
                                            // A voltage failure ends validation, so current and
                                            // power are not evaluated and no voltage measurement
                                            // is recorded.
                                            isCorrectVolvalue.UpdateTestResult(TestResult.FAIL);
                                            if (qMsg == null)
                                                isCorrectVolvalue.UpdateTestDesc(string.Format("Measured {0} is {1}V and it is less than Vlim [{2}V].", strVrect, dVoltage.ToString(strPowerFormat), dlimit1));
                                            else
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(isCorrectVolvalue, qMsg.GlobalPktIndex, dActualY, (dActualY + cnt), string.Format("Measured {0} is {1} and it is less than Vlim [{2}V].", strVrect, dVoltage.FormatVolt(), dlimit1));
                                            testobj.AddTest(isCorrectVolvalue, true);
                                        }
                                    }
                                    else
                                    {
                                        // The same text is used whether the forward active packet
                                        // is missing, here, or the post-ramp ideal assertion is
                                        // missing, in the branch below.
                                        PtxStability_Verification.UpdateTestResult(TestResult.Unable_To_Test);
                                        PtxStability_Verification.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.");
                                        testobj.AddTest(PtxStability_Verification, true);
                                    }
                                }
                                else
                                {
                                    PtxStability_Verification.UpdateTestResult(TestResult.Unable_To_Test);
                                    PtxStability_Verification.UpdateTestDesc("Stable XCE packet was not found. Verify setup and rerun.");
                                    testobj.AddTest(PtxStability_Verification, true);
                                }
                            }
                            else
                            {
                                // A missing ramp-end consistency check is reported on the voltage
                                // sub-result.
                                isCorrectVolvalue.UpdateTestResult(TestResult.Unable_To_Test);
                                isCorrectVolvalue.UpdateTestDesc("Load ramp was not completed. Verify setup and rerun.");
                                testobj.AddTest(isCorrectVolvalue, true);
                            }
                        }
                        else
                        {
                            Phase_Verification.UpdateTestResult(TestResult.Unable_To_Test);
                            Phase_Verification.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                            testobj.AddTest(Phase_Verification, true);
                        }
                    }
                    else
                    {
                        Phase_Verification.UpdateTestResult(TestResult.Unable_To_Test);
                        Phase_Verification.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                        testobj.AddTest(Phase_Verification, true);
                    }
                }

            }
            catch (Exception ex)
            {
                // Sub-results added before the exception stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return bResult;
        }
        /// <summary>
        /// Values are indexed as read by ValidateSubTest. IDs 0 and 1 share the same values, and
        /// any other ID, compared exactly as a double, gets zeros for all four.
        /// </summary>
        private List<double> Load_voltageBasedOnSubTestID(double subTestID)
        {
            if (subTestID == 0)
                return new List<double>() { 14, 1090, 13.70, 14.90 };
            if (subTestID == 1)
                return new List<double>() { 14, 1090, 13.70, 14.90 };
            if (subTestID == 2)
                return new List<double>() { 12, 425, 11.70, 4.90 };
            if (subTestID == 3)
                return new List<double>() { 12, 215, 11.70, 2.45 };
            return new List<double>() { 0.00, 0.00, 0.00, 0.00 };
        }
    }
}
