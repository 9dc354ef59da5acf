/*
 * Runs one MPP power transfer with the receiver load at 500 mA and then 700 mA, captures the
 * firmware messages, and turns them into up to seven graded sub-results. ExecuteTestcase applies
 * the two loads, starts transfer, re-anchors and repowers, and appends a QIvalidationhelper built
 * from the capture to qIvalidationhelpers. ValidateTest depends on that capture: it passes the
 * first helper to ValidateSubtest, or reports an exception when none exists. ValidateSubtest walks
 * a nested chain of stages, each checked only when the previous one found its data, and stops at
 * the first stage whose data is missing after adding that stage's result.
 */
namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QiDataResultsModel;
    using AppFrameWork;
    using System.Windows.Forms;
    /// <summary>
    /// Implements iTestCase for the 500 mA / 700 mA variant and keeps no state beyond the three
    /// fields declared below.
    /// </summary>
    public class TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P2_3 : iTestCase
    {
        /// <summary>
        /// Provides the TestId and TestResultObject read by both ExecuteTestcase and ValidateTest;
        /// both dereference it, so it must be assigned first.
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        /// <summary>
        /// Comm configuration shared by all steps; set in the constructor and replaceable through
        /// ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is appended per selected execution; only index 0 is ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P2_3 Constructor Which Creates An Instance Of TestporCommCfg
        /// </summary>
        public TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P2_3()
        {
            // Obtains the comm configuration from the static factory rather than receiving it from
            // a caller.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // An empty list is what lets ValidateTest detect that nothing was captured.
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Execution of Test case when user selects testcase and Validation of testcase done after pol refreshed
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // success is never changed, so the return value is always false; results are written
            // to testCase.TestResultObject.
            bool success = false;
            // The service opens before the selection check and closes at the end regardless of
            // selection.
            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            // Tester actions and capture happen only for a selected case; an unselected case
            // leaves the list empty.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Setup runs as: 500 mA load, 700 mA load, start transfer, re-anchor with ping,
                // repower. The 500 and 700 values must match ValidateSubtest's searches
                // (Get_ExactloadMessageIn_mA 500 and the constant-current EloadValue 700), or
                // Test2 or Test5 will miss their messages.
                CoilType Rxtype = CoilType.MPP_S;//MPP S4 coil
                //Default Load 
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(true, 500);
                //Default Load to cross check Pot voltage
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(false, 700);

                //1) start MPP powertransfer
                ObjComm.startTestCase_MPP(2, Rxtype, MPP_TestCase_Phase.PhaseContinueFullPower, false, true, null, 6);
                // reanchor and  pinging.
                ObjComm.Pol_UserInteractions(TestAction.Anchor_Ping, CoilType.BPP_S, true, true);
                // anchor detection and repowering.
                ObjComm.Pol_UserInteractions(TestAction.Repower, Rxtype, true, true);
                // Collection starts only after repowering; the helper built next is tagged
                // TD_1_8_2 and the MPP_S coil type used for the transfer.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                //get the updated as well as validate the messages from FW based packet,it will update global pkt index
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_1_8_2, Rxtype));
            }
            // Closes the service opened by Start_Service, whether or not the case ran.
            ObjComm.Stop_Service(testObj.TestId);
            return success;
        }

        /// <summary>
        /// Always returns false; the verdict lives in testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool success = false;
            // A zero count means ExecuteTestcase captured nothing, because the case was unselected
            // or never executed.
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results land in the same TestResultObject, whose current TestResult the next
                // line passes back through UpdateTestResult afterwards.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No sub-results are added on this path, only the exception and a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXCEPTION);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return success;
        }
        /// <summary>
        /// Writes every outcome into testobj from a single captured helper and always returns
        /// false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool success = false;
            // Seven sub-results are prepared, but each is added only if its stage is reached;
            // Test1 appears only when the contract phase cannot be found.
            QITestResult Test1 = new QITestResult("TD_1_8_2 : Establish Communication with BSUT", 1);
            QITestResult Test2 = new QITestResult("TD_1_8_2 : Verify Initial condition(14V, 500mA)", 2);
            QITestResult Test3 = new QITestResult("TD_1_8_2 : verify 5 XCE Packet value <= 3 ", 3);
            QITestResult Test4 = new QITestResult("TD_1_8_2 : Measure Vrect_Rx", 4);
            QITestResult Test5 = new QITestResult("TD_1_8_2 : Verify New Condition(14V, 700mA)", 5);
            QITestResult Test6 = new QITestResult("TD_1_8_2 : Verify Nxce_count", 6);
            QITestResult Test7 = new QITestResult("TD_1_8_2 : Verify Vrect_delta", 7);
            try
            {
                #region Check QI 1.3 MPP Contract
                // Locates the contract-establishment phase that should contain MPP_TX_XCE
                // messages; null leads to the Test1 exception.
                QIPhaseControl pc = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PhContractEstablishment, 0, ExpectedmsginPhase: MsgType.MPP_TX_XCE);
                if (pc != null)
                {
                    //Get the recommendations sent by the MPPRx and FW host to establish communication
                    AssersionMsg Load_500mA_InitialLoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 500);
                    // Requires both the exact 500 mA load message and a VRECT_SET of 14000 mV (14
                    // V); each Find takes the first match anywhere in the capture.
                    AssersionMsg vrectMessage = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_TX_VRECT_SET && x.voltRegulationVal_mV == 14000);
                    if (vrectMessage != null && Load_500mA_InitialLoad != null)
                    {
                        Test2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test2, vrectMessage, "Initial condition Vrect_TPR was regulated to 12V, Measured at " + StaticHelpers.FormatTime(vrectMessage.dStartTime, Units.MILLI));
                        testobj.AddTest(Test2);

                        // The consecutive-run search sees only XCE messages from the contract
                        // phase.
                        List<QIMsg> xcMsgsFiltered = pc.qIMsgs.FindAll(x => x.msgType == MsgType.MPP_TX_XCE);
                        // Test3, the phase XCE list, and 3 and 5 (the numbers in Test3's title) go
                        // to the helper; a positive return is a message index, and 0 or less means
                        // no run.
                        int iIndexConsecutive = ObjComm.obj_MPPhelper.IsconsecutiveXCE(Test3, out _, out _, xcMsgsFiltered, 3, 5);

                        if (iIndexConsecutive > 0)
                        {  
                            // Resolves that index to its message so its start time can serve as
                            // the measurement anchor.
                            QIMsg consecutiveXCs = pc.qIMsgs.Find(x=>x.iMsgInd == iIndexConsecutive);
                            Test3.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(Test3);
                            // Vrect_TPR is the mean of data series 2 over 0.01 from that XCE's
                            // start, matching Test4's mapped span; a result of zero or below makes
                            // Test4 an exception.
                            double Vrectrx_TPR = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, consecutiveXCs.dStartTime, 0.01);
                            if (Vrectrx_TPR > 0)
                            {
                                Test4.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test4, consecutiveXCs.GlobalPktIndex, consecutiveXCs.dStartTime, consecutiveXCs.dStartTime + 0.01, "Measured Vrect_Rx value is " + StaticHelpers.FormatVolt(Vrectrx_TPR));
                                testobj.AddTest(Test4);
                                // Needs a constant-current load entry of exactly 700 whose index
                                // is later than the consecutive XCE; otherwise msg_700 is null.
                                AssersionMsg msg_700 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > iIndexConsecutive && x.eloadMode == EloadMode.MODE_CCM && x.EloadValue == 700);
                                if (msg_700 != null)
                                {
                                    Test5.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test5, msg_700, "Load current was switched to 700mA at " + StaticHelpers.FormatTime(msg_700.dStartTime, Units.MILLI));
                                    testobj.AddTest(Test5);
                                    // The first end-of-power-transfer after the switch marks the
                                    // end of the counting window.
                                    AssersionMsg fwMsg1 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_700.iMsgInd && x.msgType == MsgType.MPP_TX_END_POWER_TRANSFER);
                                    if (fwMsg1 != null)
                                    {
                                        // XCE packets are taken from the full capture, strictly
                                        // after the switch and strictly before the end of
                                        // transfer.
                                        List<QIMsg> xceErrorMessages = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > msg_700.iMsgInd && x.iMsgInd < fwMsg1.iMsgInd && x.msgType == MsgType.MPP_TX_XCE);
                                        if (xceErrorMessages.Count > 0)
                                        {
                                            // Above 30 fails Test6 (31 fails, 30 passes); either
                                            // result continues to Test7, mapped from the first
                                            // packet's start to the last packet's stop.
                                            if (xceErrorMessages.Count > 30)
                                            {
                                                Test6.UpdateTestResult(TestResult.FAIL);
                                            }
                                            else
                                            {
                                                Test6.UpdateTestResult(TestResult.PASS);
                                            }
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test6, xceErrorMessages.First().GlobalPktIndex, xceErrorMessages.First().dStartTime, xceErrorMessages.Last().dStopTime
                                                , string.Format("Nxce_count until XCEV <=3 is: {0}", xceErrorMessages.Count())); 
                                            testobj.AddTest(Test6);
                                            //*************get the Vrect_rx from last whole n xce values.**************
                                            double vrectMin, vrectMax;
                                            // Post-change Vrect is the mean of series 2 over 2
                                            // from the start of the last counted XCE.
                                            double Vrectrx = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, xceErrorMessages.Last().dStartTime, 2, out vrectMin, out vrectMax);
                                            //****** Get Hte measured Vrect_rx vs Te commanded VRectRx and comparing results.*********
                                            double delta = Vrectrx_TPR - Vrectrx;

                                            // The band is open at both ends: 13.8 against 14.1
                                            // gives -0.3 and passes, while a difference of exactly
                                            // 0.5 fails; the description shows the absolute value.
                                            if (delta < 0.5 && delta > -0.5)
                                            {
                                                Test7.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                Test7.UpdateTestResult(TestResult.FAIL);
                                            }
                                            Test7.UpdateTestDesc(string.Format("measured VRectDelta value is {0}", Math.Abs(delta)));
                                            testobj.AddTest(Test7);
                                        }
                                        else //Test6==> XC messages are not found or failed to capture messages 
                                        {
                                            // Hit when the window between switch and end of
                                            // transfer holds no XCE.
                                            Test6.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                            Test6.UpdateTestDesc("Sufficent extended control Error packets not found, Verify setup and rerun");
                                            testobj.AddTest(Test6);
                                        }
                                    }
                                    else//Test5==> End power transfer message not found
                                    {
                                        // Hit when no end-of-power-transfer follows the switch,
                                        // leaving no window to count in.
                                        Test5.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                        Test5.UpdateTestDesc("power transfer not stablizied, Verify setup and rerun");
                                        testobj.AddTest(Test5);
                                    }
                                }
                                else//Test5==> NEW LOAD(14V, 700mA) ERROR 
                                {
                                    // Hit when no constant-current 700 entry follows the
                                    // consecutive run.
                                    Test5.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                    Test5.UpdateTestDesc("New condition(14V, 700mA) configuration was failed, Verify setup and rerun");
                                    testobj.AddTest(Test5);
                                }
                            }
                            else //Test4==> not able to measure vrect_rx in 1st phase
                            {
                                // Hit when the series-2 average at the consecutive XCE is not
                                // positive.
                                Test4.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                Test4.UpdateTestDesc("Vrect_Rx unable to mesaure , verify & rerun");
                                testobj.AddTest(Test4);
                            }
                        }
                        else //Test3==> consecutive XCE packets not found
                        {
                            // Added as IsconsecutiveXCE left it, since this branch sets no result.
                            testobj.AddTest(Test3);
                        }

                    }
                    else//Test2==> failed to see Initial condition (14V, 500mA)
                    {
                        // Hit when the 500 mA load message or the 14 V VRECT_SET is absent.
                        Test2.UpdateTestResult(TestResult.TEST_EXCEPTION);
                        Test2.UpdateTestDesc("Initial condition(14V, 500mA) configuration was failed, Verify setup and rerun");
                        testobj.AddTest(Test2);
                    }
                }
                else//Test1==> contract is not established
                {
                    // Later stages all rely on this phase, so nothing else is evaluated.
                    Test1.UpdateTestResult(TestResult.TEST_EXCEPTION);
                    Test1.UpdateTestDesc("Expected Power transfer flow was not found, Verify setup and rerun");
                    testobj.AddTest(Test1);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception is logged; sub-results added before it stay in place and the case
                // is marked as an exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                testobj.UpdateTestResult(TestResult.TEST_EXCEPTION);
                testobj.UpdateTestDesc("Validation could not be completed, Verify the setup and rerun");
            }
            return success;
        }
    }
}
