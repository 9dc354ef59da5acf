/*
 * Runs one MPP power transfer with the receiver load at 1071 mA and then 900 mA, captures the
 * firmware messages it produces, and grades them into up to seven sub-results. ExecuteTestcase
 * sets both loads, starts transfer, re-anchors and repowers, then stores one QIvalidationhelper
 * built from the captured messages in qIvalidationhelpers. ValidateTest must run afterwards: it
 * hands the first stored helper to ValidateSubtest, or marks the case as an exception when the
 * list is empty. ValidateSubtest checks each stage in a nested chain, so a stage is examined only
 * when the one before it found its data, and the first stage without data is added and ends the
 * chain.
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
    /// Implements iTestCase for the 1071 mA / 900 mA variant and keeps no state beyond the three
    /// fields declared below.
    /// </summary>
    public class TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P2_4 : iTestCase
    {
        /// <summary>
        /// Supplies the TestId and TestResultObject used by both ExecuteTestcase and ValidateTest;
        /// it must be set before either runs, since both dereference it.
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
        /// Tester comm configuration used by every step; filled by the constructor and replaceable
        /// through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Grows by one helper for each selected execution, while ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P2_4 Constructor Which Creates An Instance Of TestporCommCfg
        /// </summary>
        public TD_1_8_2_MPP_PTX_POW_VRECT_CONTROL_P2_4()
        {
            // Gets the comm configuration from the static factory so the case can drive the tester
            // without being handed one.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starting with an empty list lets ValidateTest tell a run that captured nothing from
            // one that did.
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Execution of Test case when user selects testcase and Validation of testcase done after pol refreshed
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Nothing sets success, so the method returns false on every path; outcomes are
            // reported through testCase.TestResultObject.
            bool success = false;
            // The service is started before the selection check and stopped at the end in either
            // case, so an unselected case still opens and closes it.
            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            // Only a selected case drives the tester and captures messages; otherwise nothing is
            // added and ValidateTest reports an exception.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Setup runs in this order: 1071 mA load, 900 mA load, start transfer, re-anchor
                // with ping, repower. Keep the 1071 and 900 values in step with ValidateSubtest's
                // searches (Get_ExactloadMessageIn_mA 1071 and the constant-current EloadValue
                // 900), or Test2 or Test5 will not find their messages.
                CoilType Rxtype = CoilType.MPP_S;//MPP S4 coil
                //Default Load 
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(true, 1071);
                //Default Load to cross check Pot voltage
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.loadSelectionAPI(false, 900);

                //1) start MPP powertransfer
                ObjComm.startTestCase_MPP(2, Rxtype, MPP_TestCase_Phase.PhaseContinueFullPower, false, true, null, 7);
                // reanchor and  pinging.
                ObjComm.Pol_UserInteractions(TestAction.Anchor_Ping, CoilType.BPP_S, true, true);
                // anchor detection and repowering.
                ObjComm.Pol_UserInteractions(TestAction.Repower, Rxtype, true, true);
                // Messages are collected only after the repower interaction; the helper built next
                // from Getupdatedmsgs is tagged TD_1_8_2 with the same MPP_S coil type used for
                // the transfer.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                //get the updated as well as validate the messages from FW based packet,it will update global pkt index
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_1_8_2, Rxtype));
            }
            // Pairs with Start_Service above and runs whether or not the case was selected.
            ObjComm.Stop_Service(testObj.TestId);
            return success;
        }

        /// <summary>
        /// Returns false on every path; the verdict goes into testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool success = false;
            // An empty list means ExecuteTestcase captured nothing, either because the case was
            // not selected or because it was not run.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubtest adds sub-results into this same TestResultObject; the next line
                // then passes the object's current TestResult back through UpdateTestResult once
                // they are all in.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // The whole case becomes an exception with a rerun hint, and no sub-results are
                // added.
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXCEPTION);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return success;
        }
        /// <summary>
        /// Fills testobj from one captured helper and returns false on every path; all results are
        /// side effects on testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool success = false;
            // All seven sub-results are created here, but each is added to testobj only when its
            // stage is reached, so a run that stops early reports fewer entries; Test1 is added
            // only when the contract phase is missing.
            QITestResult Test1 = new QITestResult("TD_1_8_2 : Establish Communication with BSUT", 1);
            QITestResult Test2 = new QITestResult("TD_1_8_2 : Verify Initial condition(14V, 1071mA)", 2);
            QITestResult Test3 = new QITestResult("TD_1_8_2 : verify 5 XCE Packet value <= 3 ", 3);
            QITestResult Test4 = new QITestResult("TD_1_8_2 : Measure Vrect_Rx", 4);
            QITestResult Test5 = new QITestResult("TD_1_8_2 : Verify New Condition(14V, 900mA)", 5);
            QITestResult Test6 = new QITestResult("TD_1_8_2 : Verify Nxce_count", 6);
            QITestResult Test7 = new QITestResult("TD_1_8_2 : Verify Vrect_delta", 7);
            try
            {
                #region Check QI 1.3 MPP Contract
                // Looks up the contract-establishment phase that is expected to hold MPP_TX_XCE
                // messages; null means the expected flow never happened and leads to the Test1
                // exception.
                QIPhaseControl pc = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PhContractEstablishment, 0, ExpectedmsginPhase: MsgType.MPP_TX_XCE);
                if (pc != null)
                {
                    //Get the recommendations sent by the MPPRx and FW host to establish communication
                    AssersionMsg Load_1071mA_InitialLoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 1071);
                    // Both the exact 1071 mA load message and a VRECT_SET at 14000 mV (14 V) must
                    // exist; Find returns the first match, and where either sits in the capture is
                    // not checked.
                    AssersionMsg vrectMessage = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MPP_TX_VRECT_SET && x.voltRegulationVal_mV == 14000);
                    if (vrectMessage != null && Load_1071mA_InitialLoad != null)
                    {
                        Test2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test2, vrectMessage, "Initial condition Vrect_TPR was regulated to 12V, Measured at " + StaticHelpers.FormatTime(vrectMessage.dStartTime, Units.MILLI));
                        testobj.AddTest(Test2);

                        // Only XCE messages inside the contract phase are searched for the
                        // consecutive run.
                        List<QIMsg> xcMsgsFiltered = pc.qIMsgs.FindAll(x => x.msgType == MsgType.MPP_TX_XCE);
                        // Test3 goes to the helper together with 3 and 5, the numbers echoed in
                        // Test3's title; the returned value is used as a message index, and 0 or
                        // less means no run was found.
                        int iIndexConsecutive = ObjComm.obj_MPPhelper.IsconsecutiveXCE(Test3, out _, out _, xcMsgsFiltered, 3, 5);

                        if (iIndexConsecutive > 0)
                        {
                            // Maps that index back to its message in the phase, so its start time
                            // can anchor the Vrect measurement.
                            QIMsg consecutiveXCs = pc.qIMsgs.Find(x => x.iMsgInd == iIndexConsecutive);
                            Test3.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(Test3);
                            // The reference Vrect_TPR is the average of data series 2 over a 0.01
                            // window starting at that XCE, the same start to start + 0.01 span
                            // that Test4 maps; zero or below sends Test4 to exception.
                            double Vrectrx_TPR = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, consecutiveXCs.dStartTime, 0.01);
                            if (Vrectrx_TPR > 0)
                            {
                                Test4.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test4, consecutiveXCs.GlobalPktIndex, consecutiveXCs.dStartTime, consecutiveXCs.dStartTime + 0.01, "Measured Vrect_Rx value is " + StaticHelpers.FormatVolt(Vrectrx_TPR));
                                testobj.AddTest(Test4);
                                // The load switch must come after the consecutive XCE index and be
                                // a constant-current entry of exactly 900; an earlier or different
                                // value leaves msg_900 null.
                                AssersionMsg msg_900 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > iIndexConsecutive && x.eloadMode == EloadMode.MODE_CCM && x.EloadValue == 900);
                                if (msg_900 != null)
                                {
                                    Test5.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test5, msg_900, "Load current was switched to 900mA at " + StaticHelpers.FormatTime(msg_900.dStartTime, Units.MILLI));
                                    testobj.AddTest(Test5);
                                    // The first end-of-power-transfer after the switch closes the
                                    // window in which XCE packets are counted.
                                    AssersionMsg fwMsg1 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msg_900.iMsgInd && x.msgType == MsgType.MPP_TX_END_POWER_TRANSFER);
                                    if (fwMsg1 != null)
                                    {
                                        // Counts XCE packets across all captured messages, not
                                        // only the contract phase, strictly between the switch and
                                        // the end of transfer.
                                        List<QIMsg> xceErrorMessages = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > msg_900.iMsgInd && x.iMsgInd < fwMsg1.iMsgInd && x.msgType == MsgType.MPP_TX_XCE);
                                        if (xceErrorMessages.Count > 0)
                                        {
                                            // More than 30 packets fails Test6, so 31 fails and 30
                                            // passes; either way the chain goes on to Test7, and
                                            // the mapping spans the first packet's start to the
                                            // last packet's stop.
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
                                            // Vrect after the load change is the average of series
                                            // 2 over a 2 window starting at the last counted XCE.
                                            double Vrectrx = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, xceErrorMessages.Last().dStartTime, 2, out vrectMin, out vrectMax);
                                            //****** Get Hte measured Vrect_rx vs Te commanded VRectRx and comparing results.*********
                                            double delta = Vrectrx_TPR - Vrectrx;

                                            // Passes only when the two averages differ by less
                                            // than 0.5 either way: 14.2 against 13.9 gives 0.3 and
                                            // passes, while exactly 0.5 fails. The description
                                            // records the absolute difference.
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
                                            // Reached when no XCE falls between the load switch
                                            // and the end of transfer.
                                            Test6.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                            Test6.UpdateTestDesc("Sufficent extended control Error packets not found, Verify setup and rerun");
                                            testobj.AddTest(Test6);
                                        }
                                    }
                                    else//Test5==> End power transfer message not found
                                    {
                                        // Reached when no end-of-power-transfer follows the load
                                        // switch, so no counting window can be formed.
                                        Test5.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                        Test5.UpdateTestDesc("power transfer not stablizied, Verify setup and rerun");
                                        testobj.AddTest(Test5);
                                    }
                                }
                                else//Test5==> NEW LOAD(14V, 900mA) ERROR 
                                {
                                    // Reached when no constant-current 900 load entry follows the
                                    // consecutive XCE run.
                                    Test5.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                    Test5.UpdateTestDesc("New condition(14V, 900mA) configuration was failed, Verify setup and rerun");
                                    testobj.AddTest(Test5);
                                }
                            }
                            else //Test4==> not able to measure vrect_rx in 1st phase
                            {
                                // Reached when the series-2 average near the consecutive XCE is
                                // zero or below.
                                Test4.UpdateTestResult(TestResult.TEST_EXCEPTION);
                                Test4.UpdateTestDesc("Vrect_Rx unable to mesaure , verify & rerun");
                                testobj.AddTest(Test4);
                            }
                        }
                        else //Test3==> consecutive XCE packets not found
                        {
                            // Test3 is added with whatever result IsconsecutiveXCE left on it;
                            // this branch sets none itself.
                            testobj.AddTest(Test3);
                        }

                    }
                    else//Test2==> failed to see Initial condition (14V, 1071mA)
                    {
                        // Reached when either the 1071 mA load message or the 14 V VRECT_SET is
                        // missing.
                        Test2.UpdateTestResult(TestResult.TEST_EXCEPTION);
                        Test2.UpdateTestDesc("Initial condition(14V, 1071mA) configuration was failed, Verify setup and rerun");
                        testobj.AddTest(Test2);
                    }
                }
                else//Test1==> contract is not established
                {
                    // Without the contract phase none of the later stages can be located.
                    Test1.UpdateTestResult(TestResult.TEST_EXCEPTION);
                    Test1.UpdateTestDesc("Expected Power transfer flow was not found, Verify setup and rerun");
                    testobj.AddTest(Test1);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged and an exception result is set; sub-results already added
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                testobj.UpdateTestResult(TestResult.TEST_EXCEPTION);
                testobj.UpdateTestDesc("Validation could not be completed, Verify the setup and rerun");
            }
            return success;
        }

        
    }
}
