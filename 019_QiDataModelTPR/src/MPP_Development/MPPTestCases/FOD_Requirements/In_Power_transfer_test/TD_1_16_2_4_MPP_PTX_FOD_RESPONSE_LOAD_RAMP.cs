/*
 * Runs and validates a load-ramp check during power transfer. ExecuteTestcase opens the tester
 * service, configures an MPP session on coil A11 in the in-power-transfer phase, prompts the
 * placement and load actions, waits for messages and stores the capture as a QIvalidationhelper.
 * ValidateTest passes the first stored helper to ValidateSubtest. ValidateSubtest walks a chain of
 * checks on the captured phase: the 12 V / 450 mA start, five consecutive XCE packets, a ramp to
 * 550 mA with XCEs again, a ramp to 50 mA, the responses to the PLA packets that follow, and
 * whether an End Power Transfer comes before the last PLA. Each check is reached only when the one
 * before it succeeded, and a failing step adds its subtest and ends validation.
 */
#region Using Directives

using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

#endregion Using Declaration

namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    public class TD_1_16_2_4_MPP_PTX_FOD_RESPONSE_LOAD_RAMP : iTestCase
    {
        /// <summary>
        /// Tester communication object, taken in the constructor and used for every tester command
        /// and helper lookup.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test details set by the caller through testCase; both ExecuteTestcase and
        /// ValidateSubtest read its TestId and TestResultObject.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, appended by ExecuteTestcase and read at index 0 by ValidateTest.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_16_2_4_MPP_PTX_FOD_RESPONSE_LOAD_RAMP()
        {
            // Takes the tester communication configuration from its static accessor, so no
            // argument is needed to construct the test case.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        // Function to Start Validations
        public bool ValidateTest()
        {
            bool bTestResults = false;
            // Precondition: ExecuteTestcase must already have added a helper, because index 0 is
            // read without a count check and an empty list makes the indexer throw.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return bTestResults;
        }

        /// <summary>
        /// Drives the hardware sequence; validation is done separately by ValidateTest on the
        /// capture stored here.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // The service is started before the selection check, and Stop_Service below runs
            // either way, so start and stop stay paired even for an unselected test.
            ObjComm.Start_Service(testCase.TestId, null, false, MPPCommands.QI_MPP_DEFAULT_DURATION);
            if (testCase.TestResultObject.m_IsSelected)
            {

                CoilType defaultcoil = CoilType.A11;
                // Turns on maximum-temperature tracking in the real-time data manager before the
                // session starts.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.startTestCase_MPP(Constant.QI_PTX_IPP_54W, defaultcoil, MPP_TestCase_Phase.In_Power_Transfer_Phase, true, true);
                // The extended placement is prompted with NO_COIL before the load is applied on
                // the chosen coil; the load step depends on the placement having happened.
                ObjComm.Pol_UserInteractions(TestAction.Place_Extended, CoilType.NO_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Load, defaultcoil, true, true);
                // Blocks until the tester reports valid messages; the next line then snapshots
                // them into a helper tagged Actual for the chosen coil.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Actual, defaultcoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return (bRetVal);
        }

        /// <summary>
        /// Results are reported only by adding QITestResult entries to testobj; the returned flag
        /// is not set from them.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bTestResults = false;
            try
            {
                // The second argument is the order shown in the report; the variable numbers
                // differ from it (subtest4 is shown third). subtest0, subtest1 and subtest2 are
                // added only when their step fails.
                QITestResult subtest0 = new QITestResult("TD_1_16_2_4 : Establish Communication with BSUT", 1);
                QITestResult subtest1 = new QITestResult("TD_1_16_2_4 : Verify Initial condition(12V, 450mA)", 2);
                QITestResult subtest4 = new QITestResult("TD_1_16_2_4 : verify 5 consecutive XCE Packet ", 3);
                QITestResult subtest2 = new QITestResult("TD_1_16_2_4 : verify LoadRamp 550mA ", 4);
                QITestResult subtest5 = new QITestResult("TD_1_16_2_4 : verify 5 consecutive XCE Packet after LoadRamp to 550mA ", 5);
                QITestResult subtest3 = new QITestResult("TD_1_16_2_4 : verify LoadRamp 50mA ", 6);
                QITestResult subtest6 = new QITestResult("TD_1_16_2_4 : verify PLA response  ", 7);
                QITestResult subtest7 = new QITestResult("TD_1_16_2_4 : verify PTx does not remove power signal ", 8);



                // Finds the power-transfer phase expected to carry Extended_Control_Error packets;
                // every later search for XCE, PLA and EPT messages runs inside this phase or after
                // its index.
                QIPhaseControl PowerTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerTransfer_Phase_2, 0, 0, MsgType.Extended_Control_Error);
                if (PowerTransferPhase != null)
                {
                    // First firmware assertion that set a 450 mA load; its message index marks
                    // where the XCE search starts.
                    AssersionMsg msg_450mA_InitialLoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 450);
                    // assersion msg1 for connectl1 command
                    AssersionMsg msg_connectl1 = QIPktData.FWassersionMsgs.Find(x => (uint)x.msgType == (uint)ConfigMessages.RPP_COMMAND_SET_COILTYPE && x.voltRegulationVal_mV == 12000);
                    // Both the 450 mA load and the 12 V coil command must be present, or the
                    // initial-condition subtest fails.
                    if (msg_450mA_InitialLoad != null && msg_connectl1 != null)
                    {
                        List<QIMsg> xceat450mA;

                        // Keeps only the XCE packets whose message index comes after the 450 mA
                        // command, so packets from before the load was set are not counted.
                        xceat450mA = PowerTransferPhase.qIMsgs.FindAll(x => x.iMsgInd > msg_450mA_InitialLoad.iMsgInd && (uint)x.msgType == (uint)MsgType.Extended_Control_Error);
                        // IsconsecutiveXCE records its own outcome into subtest4; a result above
                        // zero is taken as success.
                        int isconsecutive = ObjComm.obj_MPPhelper.IsconsecutiveXCE(subtest4, xceat450mA, Constant.XCE_MSG_INTERVAL, Constant.CONSECUTIVE_TIMES);
                        if (isconsecutive > 0)
                        {
                            // The 550 mA load is searched only after the 450 mA index, so a 550 mA
                            // command issued earlier cannot match.
                            AssersionMsg msg_550mA_InitialLoad = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_450mA_InitialLoad.iMsgInd && x.msgCategory == MsgCategory.eLOAD && x.eloadMode == EloadMode.eMA && x.EloadValue == 550);
                            if (msg_550mA_InitialLoad != null)
                            {
                                // The same list variable now holds the XCEs after the 550 mA
                                // command.
                                xceat450mA = PowerTransferPhase.qIMsgs.FindAll(x => x.iMsgInd > msg_550mA_InitialLoad.iMsgInd && (uint)x.msgType == (uint)MsgType.Extended_Control_Error);
                                isconsecutive = ObjComm.obj_MPPhelper.IsconsecutiveXCE(subtest5, xceat450mA, Constant.XCE_MSG_INTERVAL, Constant.CONSECUTIVE_TIMES);
                                if (isconsecutive > 0)
                                {
                                    subtest5.UpdateTestResult(TestResult.PASS);
                                    testobj.AddTest(subtest5);
                                    AssersionMsg msg_50mA_InitialLoad = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > isconsecutive && x.msgCategory == MsgCategory.eLOAD && x.eloadMode == EloadMode.eMA && x.EloadValue == 50);
                                    if (msg_50mA_InitialLoad != null)
                                    {
                                        subtest3.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest3, msg_50mA_InitialLoad, "LoadRamp configured to 50mA");
                                        testobj.AddTest(subtest3);
                                        // PLA packets after the 50 mA command whose stop time is
                                        // at most 60 past that command's stop time; for example, a
                                        // command ending at 12.0 admits PLAs ending up to 72.0.
                                        List<QIMsg> plaAfterLoadRamp50mA = PowerTransferPhase.qIMsgs.FindAll(x => x.iMsgInd > msg_50mA_InitialLoad.iMsgInd && x.dStopTime <= msg_50mA_InitialLoad.dStopTime + 60 && (uint)x.msgType == (uint)MsgType.Power_Loss_Accounting);
                                        foreach (QIMsg plamsg in plaAfterLoadRamp50mA)
                                        {
                                            // The loop stops at the first PLA that is answered
                                            // with a NAK or has no response at all, and marks
                                            // subtest6 FAIL with that packet mapped.
                                            QIMsg respfor_pla = ObjComm.obj_MPPhelper.GetQImessageResponse(PowerTransferPhase.qIMsgs, plamsg, MsgDecodedEnum.NAK);
                                            if (respfor_pla != null)
                                            {
                                                if ((uint)respfor_pla.msgType == (uint)MsgType.NAK)
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest6, respfor_pla, " NAK response for PLA packet was found");
                                                    subtest6.UpdateTestResult(TestResult.FAIL);
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest6, plamsg, "response for PLA packet was not found");
                                                subtest6.UpdateTestResult(TestResult.FAIL);
                                                break;
                                            }
                                        }

                                        // subtest6 passes unless the loop marked it FAIL, which
                                        // also covers an empty PLA window.
                                        if (subtest6.TestResult != TestResult.FAIL && subtest6.TestResult != TestResult.FAIL)
                                            subtest6.UpdateTestResult(TestResult.PASS);
                                        testobj.AddTest(subtest6);

                                        //chk for Test case TD_1_16_2_4 Execution_Order 7, i.e PTx does not remove power signal
                                        // 4.5.2.2.4.3	n.Power Transfer Phase

                                        //- If the PTx does not remove the power signal at any point within 5 - 10 ms of the
                                        //   detection of the Communication Loss, then the MPP_PTx is non - compliant.
                                        //The end of the test case is reached if the PTx does not remove power signal
                                        //within 5 - 10 ms or if five XCEs were sent and PTx continues to send power.
                                        QIPhaseControl PowerTransfer_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, PowerTransferPhase.index, 0, MsgType.End_Power_Transfer);
                                        // When no later power-transfer phase ending in End Power
                                        // Transfer is found, no power removal was seen and
                                        // subtest7 passes.
                                        if (PowerTransfer_Phase != null)
                                        {
                                            // With no PLA in the window no EPT matches. An EPT
                                            // that starts before the last PLA counts as removing
                                            // power too early.
                                            QIMsg lastpowertransfermsg = PowerTransfer_Phase.qIMsgs.Find(x => (uint)x.msgType == (uint)MsgType.End_Power_Transfer && x.dStartTime < plaAfterLoadRamp50mA.FindLast(y => y != null)?.dStartTime);
                                            if (lastpowertransfermsg != null)
                                            {
                                                // An EPT found before the last PLA counts as power
                                                // removed too early.
                                                subtest7.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest7, lastpowertransfermsg, "PTx removed power signal before Power Transfer stabilized");
                                            }
                                            else
                                                subtest7.UpdateTestResult(TestResult.PASS);
                                            testobj.AddTest(subtest7);
                                        }
                                        else
                                        {
                                            subtest7.UpdateTestResult(TestResult.PASS);
                                            testobj.AddTest(subtest7);
                                        }

                                        //- If PTx continues power transmission without a detach, then the MPP_PTx is non - compliant.
                                    }
                                    else
                                    {

                                        // Without the 50 mA command, the PLA and EPT checks never
                                        // run and only subtest3 is reported.
                                        subtest3.UpdateTestResult(TestResult.FAIL);
                                        subtest3.UpdateTestDesc(" LoadRamp 50mA configuration was failed, Verify setup and rerun");
                                        testobj.AddTest(subtest3);
                                    }
                                }
                                else
                                    testobj.AddTest(subtest5);

                            }
                            else
                            {
                                //load ramp to 550 was not found
                                subtest2.UpdateTestResult(TestResult.FAIL);
                                // Reached when no 550 mA load command follows the 450 mA one.
                                subtest2.UpdateTestDesc(" LaadRamp 550mA configuration was failed, Verify setup and rerun");
                                testobj.AddTest(subtest2);
                            }
                        }
                        else
                            testobj.AddTest(subtest4);

                    }
                    else
                    {
                        //initial load 450 0r connectl1 command not found
                        subtest1.UpdateTestResult(TestResult.FAIL);
                        // Reached when the 450 mA load or the 12 V coil command is missing.
                        subtest1.UpdateTestDesc("Initial condition(12V, 450mA) configuration was failed, Verify setup and rerun");
                        testobj.AddTest(subtest1);
                    }
                }
                else
                {
                    // Without the expected power-transfer phase nothing else can be checked.
                    subtest0.UpdateTestResult(TestResult.FAIL);
                    subtest0.UpdateTestDesc("Expected Power transfer flow was not found, Verify setup and rerun");
                    testobj.AddTest(subtest0);
                }



            }
            catch (Exception ex)
            {
                // Any exception is only logged; subtests added before it stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return (bTestResults);
        }
    }
}
