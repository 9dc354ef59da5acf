/*
 * Runs one charging session with a PC_11 coil and then checks its capture for the Request_PP_TX
 * and Request_TX_Type exchanges. If the case is selected, ExecuteTestcase starts the session and
 * applies the Apply_5V and Remove_Load user actions. It then waits for the packets listed by
 * AddStatusMsgs and stores the captured messages as a QIvalidationhelper. ValidateTest later
 * passes the first stored helper and the case's result object to ValidateTest1, which adds
 * subtests to that result object in a fixed order. Most subtests run only when the steps they
 * depend on were found, so a failed 5 V regulation or a missing load step ends validation early
 * with fewer subtests recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{
    /// <summary>
    /// An instance carries state from one phase to the next: ExecuteTestcase fills
    /// qIvalidationhelpers and ValidateTest reads it, so both must run on the same instance and in
    /// that order, otherwise the list is empty and the case is reported Undefined.
    /// </summary>
    class TD_5_2_PP_TX_PT_PC_TC1 : iTestCase
    {
        /// <summary>
        /// Set in the constructor from GetTesterCommCfgObject(false); every tester call goes
        /// through the ObjComm property, whose setter can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;       
        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }
        /// <summary>
        /// Starts empty in the constructor and gains one helper per selected run; ValidateTest
        /// reads only index 0, so any later helpers are ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_5_2_PP_TX_PT_PC_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return this.m_ObjComm; }
            set { this.m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the case is selected, and
        /// the method returns false on every path because blnRetValue is never reassigned.
        /// </summary>
        public bool ExecuteTestcase()
        {
            Boolean blnRetValue = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // An unselected case captures nothing, which later sends ValidateTest into its
            // Undefined branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Ping Digital Transaction Protocol
                // Test Case TD_5_2 - PP_TX - PT_PC - TC :1
                ObjComm.startTestCaseQuavilorPpdeV110(2, CoilType.PC_11, SectionID_PPDE_1_0.Sec_5_non_digital_ping, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Apply_5V, CoilType.TPR_1A, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Load, CoilType.PC_11, true, true, false);
                // Blocks until the packets described by AddStatusMsgs are seen or the timing
                // parameter named for a five-minute delay runs out.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages from Getupdatedmsgs become the source for the phase list, the
                // assertion messages and the full message list that ValidateTest1 searches.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UsePassedAndFailEnums, CoilType.PC_11));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return blnRetValue;
        }
        /// <summary>
        /// Returns whatever ValidateTest1 returns; with no captured helper it skips validation and
        /// marks the case Undefined with a setup hint instead.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                blnResult = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the TestResult the object holds after ValidateTest1 has added its
                // subtests back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return blnResult;
        }
        /// <summary>
        /// Subtest numbers come from the second constructor argument and are not in creation order
        /// (1, 2, 3, 4, 9, 6, 8, 10, 11). A subtest is added to qITest only on the paths that reach
        /// its AddTest call, so the set of recorded subtests shows how far validation got.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetValue = false;
            //
            // Test Case TD_5_2 - PP_TX - PT_PC - TC :1 Validation
            //
            try
            {
                QITestResult objTestResult1 = new QITestResult(@"TD_5_2 : Regulate to 5V", 1);
                QITestResult objTestResult2 = new QITestResult(@"TD_5_2 : Switch load current to 500mA", 2);
                QITestResult objTestResult280001 = new QITestResult(@"TD_5_2 : Verify 10 consequent control error packets", 3);
                QITestResult objTestResult28280D01 = new QITestResult(@"TD_5_2 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                QITestResult objTestResult9 = new QITestResult(@"TD_5_2 : Verify 10 consequent control error packets", 9);
                QITestResult objTestResult280201 = new QITestResult(@"TD_5_2 : Verify Request_TX_Type(0x28 0x01 0x00)", 6);
                QITestResult objTestResult1020801 = new QITestResult(@"TD_5_2 : Verify PP_TX(0x02 0x01)", 8);
                QITestResult objTestResult10 = new QITestResult(@"TD_5_2 : Verify TX_Type", 10);
                QITestResult objTestResult11 = new QITestResult(@"TD_5_2 : Verify if PP_Tx received before sending Request_PPTX", 11);
                // The operator is asked before any packet is examined, so the question appears
                // even when validation stops early; the answer is used only for subtest 10.
                DialogResult dgResult = FWAppObj.FWHost.ShowMessage("Is BSUT is Quavilor wireless charger?",
                                                FWAppObj.FWHost.AppDisplayName,
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                                MessageBoxOptions.DefaultDesktopOnly,
                                                true, null, false, -1, false, string.Empty);
                // With no matching negotiation phase, only subtest 1 is recorded, as Undefined.
                QIPhaseControl objsecondphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 20, MsgType.MSG_PROPRIETARY);
                if (objsecondphase != null)
                {
                    // validateVR sets the outcome of subtest 1 from the phase messages; every
                    // later check depends on that outcome being PASS.
                    ObjComm.objhelper.validateVR(objTestResult1, objsecondphase.qIMsgs, 5.0, 5, true);
                    qITest.AddTest(objTestResult1, true);
                    // If regulation is not PASS, subtest 1 is the only one recorded.
                    if (objTestResult1.TestResult == TestResult.PASS)
                    {
                        //Pass
                        AssersionMsg objAssertionMsg = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500, EloadMode.CC_Mode, -1, 0);
                        if (objAssertionMsg == null)
                            objAssertionMsg = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490, 510, EloadMode.CC_Mode, -1);
                        if (objAssertionMsg != null)
                        {
                            //Pass
                            objTestResult2.UpdateTestResult(TestResult.PASS);
                            objTestResult2.UpdateTestDesc(@"Tester applied 500mA load current at " + objAssertionMsg.dStartTime.FormatTime(Units.SECONDS),-1);
                            // Ties the subtest to the assertion's packet index and start and stop
                            // times so that the report points at the load step in the capture.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(objTestResult2, objAssertionMsg.GlobalPktIndex, objAssertionMsg.dStartTime, objAssertionMsg.dStopTime);
                            qITest.AddTest(objTestResult2, true);

                            QIMsg objExpectProprPacket = null;
                            // The proprietary Ping_Request found here is treated as Request_PP_TX.
                            // If it is missing, subtest 4 is recorded as Undefined and subtests 3
                            // and 11 are never added.
                            QIMsg objExpectProprPacket28280D = ObjComm.objhelper.GetExpectedQIMessage(objsecondphase.qIMsgs, MsgType.MSG_PROPRIETARY, MsgDecodedEnum.Ping_Request, 12);
                            if (objExpectProprPacket28280D != null)
                            {
                                //Here Verifier sent control error consequently 
                                List<QIMsg> objConsequentsCntrErrPktToRequestPP = objsecondphase.qIMsgs.FindAll(x => x.dStartTime >= objAssertionMsg.dStartTime && x.dStartTime <= objExpectProprPacket28280D.dStartTime && x.msgType == MsgType.MSG_CTRL_ERR);

                                //here Tester Sent atleast 10 continous packets
                                if (objConsequentsCntrErrPktToRequestPP.Count >= 10)
                                {
                                    objTestResult280001.UpdateTestResult(TestResult.PASS);
                                    objTestResult280001.UpdateTestDesc(@"Tester sent 10 consequent control error packets before sending Request_PPTX", -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(objTestResult280001, objConsequentsCntrErrPktToRequestPP.First().GlobalPktIndex, objConsequentsCntrErrPktToRequestPP.First().dStartTime, objConsequentsCntrErrPktToRequestPP.Last().dStopTime);
                                    qITest.AddTest(objTestResult280001, true);
                                }
                                else
                                {
                                    //here Verifier did not send the control error packets consequently 
                                    objTestResult280001.UpdateTestResult(TestResult.Undefined);
                                    objTestResult280001.UpdateTestDesc(@"Tester failed to send 10 consequent control error packets before sending Request_PP_TX", -1);
                                    qITest.AddTest(objTestResult280001, true);
                                }
                                // Finding the request is enough for subtest 4 to pass; its payload
                                // is not checked here.
                                objTestResult28280D01.UpdateTestResult(TestResult.PASS);
                                objTestResult28280D01.UpdateTestDesc("Tester sent Request_PP_TX at " + objExpectProprPacket28280D.dStartTime.FormatTime(Units.SECONDS), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(objTestResult28280D01, objExpectProprPacket28280D.GlobalPktIndex, objExpectProprPacket28280D.dStartTime, objExpectProprPacket28280D.dStopTime);
                                qITest.AddTest(objTestResult28280D01, true);

                                // Observed PP_Tx from response to Request_PPTX in Column "Verify Request_PP_TX(0x28 0x0C 0x01)".
                                objExpectProprPacket = ObjComm.objhelper.GetQImessageResponse_PPDE(objsecondphase.qIMsgs, MsgType.MSG_PROPRIETARY, objExpectProprPacket28280D);

                                // Observed Response 
                                QIMsg PP_TX_Packet = ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs, MsgType.PP_TX, MsgDecodedEnum.Load_Update, -1);
                                // If no such PP_TX is found, subtest 11 is not added at all.
                                if (PP_TX_Packet != null )
                                {
                                    // Only a strictly earlier start fails; a PP_TX starting at the
                                    // same time as the request counts as after it.
                                    if(PP_TX_Packet.dStartTime < objExpectProprPacket28280D.dStartTime)
                                    {
                                        objTestResult11.UpdateTestResult(TestResult.FAIL);
                                        objTestResult11.UpdateTestDesc("Received PP_TX from BSUT, before Request_PP_TX is sent from Tester", -1);
                                    }
                                    else
                                    {
                                        objTestResult11.UpdateTestResult(TestResult.PASS);
                                        objTestResult11.UpdateTestDesc("Received PP_TX from BSUT, After sending Request_PP_TX from Tester", -1);
                                    }
                                    qITest.AddTest(objTestResult11, true);
                                }
                            }
                            else
                            {
                                objTestResult28280D01.UpdateTestResult(TestResult.Undefined);
                                objTestResult28280D01.UpdateTestDesc("Tester failed to Request_PP_TX, verify the setup and rerun.", -1);
                                qITest.AddTest(objTestResult28280D01, true);
                            }

                            QIMsg objExpectProprPacket2801 = null;
                            // The same Ping_Request lookup, this time with argument 1, is treated
                            // as Request_TX_Type; its result gates subtests 9 and 6 and the
                            // response used for subtest 10.
                            QIMsg objExpectProprPacket2802 = ObjComm.objhelper.GetExpectedQIMessage(objsecondphase.qIMsgs, MsgType.MSG_PROPRIETARY, MsgDecodedEnum.Ping_Request, 1);
                            if (objExpectProprPacket2802 != null)
                            {
                                //Here Verifier sent control error consequently 
                                List<QIMsg> ConsequentCtrlErrAfterRequestpptx = objsecondphase.qIMsgs.FindAll(x => x.dStartTime >= objExpectProprPacket28280D.dStartTime && x.dStartTime <= objExpectProprPacket2802.dStartTime && x.msgType == MsgType.MSG_CTRL_ERR);
                                
                                //here Tester Sent atleast 10 continous packets
                                if (ConsequentCtrlErrAfterRequestpptx.Count >= 10)
                                {
                                    objTestResult9.UpdateTestResult(TestResult.PASS);
                                    objTestResult9.UpdateTestDesc(@"Tester sent 10 consequent control error packets inbetween Proprietary packets", -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(objTestResult9, ConsequentCtrlErrAfterRequestpptx.First().GlobalPktIndex, ConsequentCtrlErrAfterRequestpptx.First().dStartTime, ConsequentCtrlErrAfterRequestpptx.Last().dStopTime);
                                    qITest.AddTest(objTestResult9, true);
                                }
                                else
                                {
                                    //here Verifier did not send the control error packets consequently 
                                    objTestResult9.UpdateTestResult(TestResult.Undefined);
                                    objTestResult9.UpdateTestDesc(@"Tester failed to send 10 consequent control error packets inbetween Proprietary packets", -1);
                                    qITest.AddTest(objTestResult9, true);
                                }
                                // As with subtest 4, finding the request alone passes subtest 6.
                                objTestResult280201.UpdateTestResult(TestResult.PASS);
                                objTestResult280201.UpdateTestDesc("Tester sent Request_TX_Type at " + objExpectProprPacket2802.dStartTime.FormatTime(Units.SECONDS), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(objTestResult280201, objExpectProprPacket2802.GlobalPktIndex, objExpectProprPacket2802.dStartTime, objExpectProprPacket2802.dStopTime);
                                qITest.AddTest(objTestResult280201, true);

                                // Observed response to Request_TX_Type.
                                objExpectProprPacket2801 = ObjComm.objhelper.GetQImessageResponse_PPDE(objsecondphase.qIMsgs, MsgType.MSG_PROPRIETARY, objExpectProprPacket2802);
                            }
                            else
                            {
                                objTestResult280201.UpdateTestResult(TestResult.Undefined);
                                objTestResult280201.UpdateTestDesc("Tester failed to Request_TX_Type, verify the setup and rerun.", -1);
                                qITest.AddTest(objTestResult280201, true);
                            }

                            // Subtest 8 is always added once the load step is found. No response,
                            // including the case where Request_PP_TX itself was missing, gives
                            // Undefined; a PP_TX response passes, and any other response type
                            // fails.
                            if (objExpectProprPacket == null)
                            {
                                objTestResult1020801.UpdateTestResult(TestResult.Undefined);
                                objTestResult1020801.UpdateTestDesc(@"No Response is observed for Request_PP_TX", -1);
                            }
                            else
                            {
                                if (objExpectProprPacket.msgType == MsgType.PP_TX)
                                    objTestResult1020801.UpdateTestResult(TestResult.PASS);
                                else
                                    objTestResult1020801.UpdateTestResult(TestResult.FAIL);
                                objTestResult1020801.UpdateTestDesc(string.Format(@"Response observed for Request_PP_TX is {0} at {1}", objExpectProprPacket.msgType, objExpectProprPacket.dStartTime.FormatTime(Units.SECONDS)), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(objTestResult1020801, objExpectProprPacket.GlobalPktIndex, objExpectProprPacket.dStartTime, objExpectProprPacket.dStopTime);
                            }
                            qITest.AddTest(objTestResult1020801, true);

                            // A Yes answer expects a reply: MSG_CAPABILITY or PP_TX passes, any
                            // other type fails, and no response is Undefined.
                            if (dgResult == DialogResult.Yes)
                            {
                                if (objExpectProprPacket2801 == null)
                                {
                                    objTestResult10.UpdateTestResult(TestResult.Undefined);
                                    objTestResult10.UpdateTestDesc(@"No Response is observed for Request_TX_Type", -1);
                                }
                                else
                                {
                                    if(objExpectProprPacket2801.msgType == MsgType.MSG_CAPABILITY || objExpectProprPacket2801.msgType == MsgType.PP_TX)
                                        objTestResult10.UpdateTestResult(TestResult.PASS);
                                    else
                                        objTestResult10.UpdateTestResult(TestResult.FAIL);
                                    objTestResult10.UpdateTestDesc(string.Format(@"Response observed for Request_TX_Type is {0} at {1}", objExpectProprPacket2801.msgType, objExpectProprPacket2801.dStartTime.FormatTime(Units.SECONDS)), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(objTestResult10, objExpectProprPacket2801.GlobalPktIndex, objExpectProprPacket2801.dStartTime, objExpectProprPacket2801.dStopTime);
                                }
                                qITest.AddTest(objTestResult10, true);
                            }
                            else
                            {

                                // A No answer reverses the expectation: no response passes, a
                                // MSG_CAPABILITY or PP_TX reply fails, and any other type is
                                // Undefined.
                                if (objExpectProprPacket2801 == null)
                                {
                                    objTestResult10.UpdateTestResult(TestResult.PASS);
                                    objTestResult10.UpdateTestDesc(@"No Response is observed for Request_TX_Type", -1);
                                }
                                else
                                {
                                    if(objExpectProprPacket2801.msgType == MsgType.MSG_CAPABILITY || objExpectProprPacket2801.msgType == MsgType.PP_TX)
                                        objTestResult10.UpdateTestResult(TestResult.FAIL);
                                    else
                                        objTestResult10.UpdateTestResult(TestResult.Undefined);
                                    objTestResult10.UpdateTestDesc(string.Format(@"Response observed for Request_TX_Type is {0} at {1}", objExpectProprPacket2801.msgType, objExpectProprPacket2801.dStartTime.FormatTime(Units.SECONDS)), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(objTestResult10, objExpectProprPacket2801.GlobalPktIndex, objExpectProprPacket2801.dStartTime, objExpectProprPacket2801.dStopTime);
                                }
                                qITest.AddTest(objTestResult10, true);
                            }

                        }
                        else
                        {
                            //Fail
                            objTestResult2.UpdateTestResult(TestResult.Undefined);
                            objTestResult2.UpdateTestDesc(@"Tester failed to apply 500mA load current, Verify the setup and rerun.", -1);
                            qITest.AddTest(objTestResult2, true);
                        }
                    }
                }
                else
                {
                    objTestResult1.UpdateTestDesc(@"Tester failed to send Request_PP_TX, Verify the setup and rerun.", -1);
                    objTestResult1.UpdateTestResult(TestResult.Undefined);
                    qITest.AddTest(objTestResult1, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged with the test id. Subtests already added stay on
                // qITest, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Printing, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return blnRetValue;
        }
        /// <summary>
        /// Lists the two packet types the capture waits for, control error and proprietary, each
        /// with the operator text shown while it is missing or once it is seen; the StatusMessage
        /// gets the list together with the value 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElement = new List<StatusMessageElement>
                {
                    new StatusMessageElement(MsgType.MSG_CTRL_ERR, false, 1)
                    {
                        strReceivedExpData = "Tester established communication with BSUT.",
                        strNotreceivedExpData = "Tester yet to establish communication, please adjust the coil!"
                    },
                    new StatusMessageElement(MsgType.MSG_PROPRIETARY, false, 2)
                    {
                        strReceivedExpData = "Tester sent Proprietary 0x28 data packet.",
                        strNotreceivedExpData = "Tester yet to send Proprietary 0x28 data packet, please adjust the coil!"
                    }
                };
            return new StatusMessage(StatusMessageElement, 2);
        }
    }
}
