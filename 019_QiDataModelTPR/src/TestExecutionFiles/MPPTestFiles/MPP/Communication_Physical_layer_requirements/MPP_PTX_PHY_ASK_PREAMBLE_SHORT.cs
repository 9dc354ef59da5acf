/*
 * Runs an MPP compliance case that checks ASK packet preamble length in each communication phase,
 * then checks rectified voltage and power at the stable operating point. ExecuteTestcase uses the
 * same capture sequence as the parity-bit case but starts the MPP case with 4, and ValidateTest
 * passes the first stored helper to ValidateSubTest. ValidateSubTest first requires the power
 * transfer phase found by extended control error type and records the load ramp result. It then
 * checks preamble length in the ID, negotiation and power transfer phases, and, once the power
 * transfer phase found by CC type exists, in a second set of phases looked up relative to it. The
 * last block finds the stable XCE packet, grades Vrect and Prect against fixed limits and stores
 * both as measurements.
 */
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    public class MPP_PTX_PHY_ASK_PREAMBLE_SHORT : TCExecutionAbstract
    {
        #region Overridden Methods
        public override void PreExecutionCheck()
        { }

        public override bool PreValidationCheck()
        { return true; }

        /// <summary>
        /// This is the same capture sequence as the parity-bit case; only the first argument to
        /// startTestCase_MPP differs.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType CT = CoilType._09_5array;

                ObjComm.startTestCase_MPP(4, CT);
                ObjComm.Pol_UserInteractions(TestAction.ApplyPower, CoilType._15BottomLeft, true);
                ObjComm.Pol_UserInteractions(TestAction.ChangePTx, CT, true);

                // Wait for messages.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //consolidate messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP, CT));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bResult;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // There is no Error branch here, so when no helper was stored the result object is
            // left untouched.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            return bResult;
        }

        /// <summary>
        /// Adds one child result per checked step to testobj. Unlike the parity-bit case, most
        /// checks here run independently: a missing ID or negotiation phase does not stop the rest.
        /// The chain only nests below the CC power transfer phase.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bResult = false;
            try
            {
                // All entries are created up front and added to testobj only where the walk
                // reaches them.
                QITestResult testresfortestcasePhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with PTx", 1);
                QITestResult testresForLoadRampTo15W = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power level 15W", 2);
                QITestResult testresForPreambleLength_ID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ASK packet preamble length: ID phase", 3);
                QITestResult testresForPreambleLength_NEG = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ASK packet preamble length: NEG phase", 4);
                QITestResult testresForPreambleLength_PT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ASK packet preamble length: PT phase", 5);
                QITestResult testresForPreambleLength_ID_144kHz = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ASK packet preamble length: ID phase", 6);
                QITestResult testresForPreambleLength_NEG_360kHz = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ASK packet preamble length: NEG phase", 7);
                QITestResult testresForPreambleLength_PT_360kHz = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ASK packet preamble length: PT phase", 8);
                QITestResult testresForStablePower = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer reaches stable operating point", 9);
                QITestResult testresVrect = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Vrect", 5);
                QITestResult testresPrect = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prect", 6);


                // Get POWER TRansfer phase
                QIPhaseControl PowerTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.POWER_TRANSFER_INDEX, 0, 0, MsgType.Extended_Control_Error);
                // Everything else depends on this phase. If the extended-control-error power
                // transfer phase is missing, only the communication result is added, as Error.
                if (PowerTransferPhase != null)
                {
                    // This is the same load lookup as in the parity-bit case. Here the ramp result
                    // is added whether or not it passed, and the walk continues either way.
                    AssersionMsg Irect_assertion = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000, EloadMode.PowerTransfer);
                    if (Irect_assertion != null)
                    {
                        //get Load ramp to 1071mA
                        AssersionMsg asMsg = QIPktData.FWassersionMsgs.Find(x => (x.iMsgInd > Irect_assertion.iMsgInd && x.msgType == MsgType.ASSERTION_SOURCE_TO_RX_POWER_FULL));
                        // The full-power assertion must follow the load assertion in index order.
                        if (asMsg != null)
                        {
                            testresForLoadRampTo15W.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresForLoadRampTo15W, asMsg, "Load current changed 1071mA at " + StaticHelpers.FormatTime(asMsg.dStartTime));
                        }
                        else
                        {
                            testresForLoadRampTo15W.UpdateTestResult(TestResult.Error);
                            testresForLoadRampTo15W.UpdateTestDesc("Load ramp not complete to 1071mA");
                        }
                    }
                    else
                    {
                        testresForLoadRampTo15W.UpdateTestResult(TestResult.Error);
                        testresForLoadRampTo15W.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                    }
                    // Added in all three outcomes of the load checks, so the report shows the ramp
                    // step whenever the power transfer phase exists.
                    testobj.AddTest(testresForLoadRampTo15W, true);

                    // The ID and negotiation lookups use only the phase type. The power transfer
                    // phase here is matched by CC message type, unlike the extended control error
                    // lookup above.
                    QIPhaseControl ID_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ID_Config_INDEX);
                    QIPhaseControl NEGO_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.NEGOTIATION_INDEX);
                    QIPhaseControl PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.POWER_TRANSFER_INDEX, 0, 0, MsgType.CC);
                    #region 128kHz ID Phase
                    if (ID_Phase != null)
                    {
                        // Verify_ASKPreambleLength grades the phase's packets into the given
                        // result; the value 10 is passed for every phase.
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(ID_Phase.qIMsgs, testresForPreambleLength_ID, 10);
                        testobj.AddTest(testresForPreambleLength_ID, true);
                    }
                    else
                    {
                        testresForPreambleLength_ID.UpdateTestResult(TestResult.Error);
                        testresForPreambleLength_ID.UpdateTestDesc("ID&Config packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(testresForPreambleLength_ID, true);
                    }
                    #endregion
                    #region 128kHz Neg Phase
                    // Negotiation is checked independently of the ID result, so a missing ID phase
                    // does not skip this check.
                    if (NEGO_Phase != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(NEGO_Phase.qIMsgs, testresForPreambleLength_NEG, 10);
                        testobj.AddTest(testresForPreambleLength_NEG, true);
                    }
                    else
                    {
                        testresForPreambleLength_NEG.UpdateTestResult(TestResult.Error);
                        testresForPreambleLength_NEG.UpdateTestDesc("128kHz Negotiation packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(testresForPreambleLength_NEG, true);
                    }

                    #endregion
                    #region 128kHz PT phase
                    // The second set of phases is only looked up when this CC power transfer phase
                    // exists, because its index feeds those searches. If it is missing, only its
                    // own Error entry is added, and the later preamble, stable-power, Vrect and
                    // Prect checks do not run.
                    if (PT_Phase != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(PT_Phase.qIMsgs, testresForPreambleLength_PT, 10);
                        testobj.AddTest(testresForPreambleLength_PT, true);

                        // Unlike the earlier lookups, these pass PT_Phase.index, so the phases
                        // they return depend on the position of the CC power transfer phase.
                        QIPhaseControl ID_Phase_360kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ID_Config_INDEX, PT_Phase.index);
                        QIPhaseControl NEGO_Phase_360kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.NEGOTIATION_INDEX, PT_Phase.index);
                        // Uses the same arguments as the PowerTransferPhase lookup at the top of
                        // the method, whose packets the stable-point search below reads.
                        QIPhaseControl PT_Phase_360kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.POWER_TRANSFER_INDEX, 0, 0, MsgType.Extended_Control_Error);

                        #region 360kHz ID Phase
                        if (ID_Phase_360kHz != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(ID_Phase_360kHz.qIMsgs, testresForPreambleLength_ID_144kHz, 10);
                            testobj.AddTest(testresForPreambleLength_ID_144kHz, true);
                        }
                        else
                        {
                            testresForPreambleLength_ID_144kHz.UpdateTestResult(TestResult.Error);
                            testresForPreambleLength_ID_144kHz.UpdateTestDesc("ID&Config packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(testresForPreambleLength_ID_144kHz, true);
                        }
                        #endregion
                        #region 360kHz Neg Phase
                        if (NEGO_Phase_360kHz != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(NEGO_Phase_360kHz.qIMsgs, testresForPreambleLength_NEG_360kHz, 10);
                            testobj.AddTest(testresForPreambleLength_NEG_360kHz, true);
                        }
                        else
                        {
                            testresForPreambleLength_NEG_360kHz.UpdateTestResult(TestResult.Error);
                            testresForPreambleLength_NEG_360kHz.UpdateTestDesc("360kHz Neg phase packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(testresForPreambleLength_NEG_360kHz, true);
                        }
                        #endregion

                        #region 360kHz PT Phase
                        // The stable point, Vrect and Prect are evaluated only when this phase is
                        // found.
                        if (PT_Phase_360kHz != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_ASKPreambleLength(PT_Phase_360kHz.qIMsgs, testresForPreambleLength_PT_360kHz, 10);
                            testobj.AddTest(testresForPreambleLength_PT_360kHz, true);

                            //find First xCE after 1071mA in powertransfer phase

                            AssersionMsg asMsg = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSERTION_SOURCE_TO_RX_POWER_FULL);
                            if (asMsg != null)
                            {
                                // The ideal regulation assertion must follow that full-power
                                // assertion. A missing one is graded FAIL for stable power, and
                                // Vrect and Prect are then not added.
                                AssersionMsg closingLooPResponse = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > asMsg.iMsgInd && x.msgType == MsgType.ASSERTION_CE2RXPOWER_VREGBOOST_IDEAL);
                                if (closingLooPResponse != null)
                                {
                                    // The XCE packet is taken from PowerTransferPhase, the phase
                                    // found by extended control error type at the top.
                                    QIMsg pMsgFirstXCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(PowerTransferPhase.qIMsgs, closingLooPResponse);
                                    if (pMsgFirstXCE != null)
                                    {
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresForStablePower, pMsgFirstXCE,
                                            "Power level stable operating point found at " + StaticHelpers.FormatTime(pMsgFirstXCE.dStartTime));
                                        testresForStablePower.UpdateTestResult(TestResult.PASS);
                                        testobj.AddTest(testresForStablePower, true);
                                        // GetStableRectifiedValues_during_XCE fills these from the
                                        // XCE start time. max feeds the Vrect check, msg feeds the
                                        // Prect check, and startTime with duration bound the
                                        // mapped window.
                                        double max = 0, min = 0, msg = 0, startTime = 0, duration = 0;
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(pMsgFirstXCE.dStartTime, out max, out min, out msg, out startTime, out duration);

                                        // Vrect passes at 13.7 or above: a max of 13.70 passes and
                                        // 13.69 fails.
                                        testresVrect.UpdateTestResult(max >= 13.7 ? TestResult.PASS : TestResult.FAIL);
                                        // Unlike the parity-bit case, the window runs forward from
                                        // startTime to startTime + duration.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresVrect, pMsgFirstXCE.GlobalPktIndex, startTime, startTime + duration,
                                            "Measured Vrect is " + max.ToString("##.###") + "V, Limit [Vrect ≥ 13.7V]");
                                        testobj.AddTest(testresVrect, true);
                                        // The measured max is stored with startTime as a string,
                                        // the Volt unit and the m prefix, whether the check passed
                                        // or failed.
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(AppFrameWork.MeasurmentType.Vrect, startTime.ToString(), max, Measurement_Unit.Volt, Measurement_Unit_Prefix.m));

                                        // Prect is taken from msg and passes at 14.6 or above:
                                        // 14.60 passes and 14.59 fails.
                                        testresPrect.UpdateTestResult(msg >= 14.6 ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresPrect, pMsgFirstXCE.GlobalPktIndex, startTime, startTime + duration,
                                            "Measured Prect is "+ StaticHelpers.FormatPower(msg) + ", Limit [Prect ≥ 14.6W]");
                                        testobj.AddTest(testresPrect, true);
                                        // Stored the same way as Vrect, with Watt as the unit.
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(AppFrameWork.MeasurmentType.Prect, startTime.ToString(), msg, Measurement_Unit.Watt, Measurement_Unit_Prefix.m));
                                    }
                                    else
                                    {
                                        // No XCE packet was found before the ideal regulation
                                        // assertion, so stable power FAILs and Vrect and Prect are
                                        // not added.
                                        testresForStablePower.UpdateTestResult(TestResult.FAIL);
                                        testresForStablePower.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                        testobj.AddTest(testresForStablePower, true);
                                    }
                                }
                                else
                                {
                                    testresForStablePower.UpdateTestResult(TestResult.FAIL);
                                    testresForStablePower.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                    testobj.AddTest(testresForStablePower, true);
                                }
                            }
                            else
                            {
                                // No full-power assertion exists anywhere in the capture, so
                                // stable power is graded Error rather than FAIL.
                                testresForStablePower.UpdateTestResult(TestResult.Error);
                                testresForStablePower.UpdateTestDesc("1071mA configuration was failed, Verify setup and rerun");
                                testobj.AddTest(testresForStablePower, true);
                            }
                        }
                        else
                        {
                            testresForPreambleLength_PT_360kHz.UpdateTestResult(TestResult.Error);
                            testresForPreambleLength_PT_360kHz.UpdateTestDesc("360kHz PTPhase packet sequence was not found, Verify setup and rerun");
                            testobj.AddTest(testresForPreambleLength_PT_360kHz, true);
                        }
                        #endregion

                    }
                    else
                    {
                        testresForPreambleLength_PT.UpdateTestResult(TestResult.Error);
                        testresForPreambleLength_PT.UpdateTestDesc("128kHz PTphase packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(testresForPreambleLength_PT, true);
                    }
                    #endregion
                }
                else
                {
                    testresfortestcasePhase.UpdateTestResult(TestResult.Error);
                    testresfortestcasePhase.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(testresfortestcasePhase, true);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id and not rethrown; entries already added
                // to testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return bResult;
        }
        #endregion
    }
}
