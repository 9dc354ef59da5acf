/*
 * Runs one charging session with a PC_11 coil and checks the capture for Request_PP_TX and for the
 * reply delay that follows it. ExecuteTestcase drives the session through the Apply_5V and
 * Remove_Load user actions and stores the captured messages. ValidateTest passes the first stored
 * capture to ValidateTest1, which adds subtests for 5 V regulation, the 500 mA load step, the
 * control error run, the request and T_fskdelay. The later subtests depend on regulation passing
 * and on the load step and request being found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{
    /// <summary>
    /// ExecuteTestcase and ValidateTest share qIvalidationhelpers, so they must run on the same
    /// instance and in that order.
    /// </summary>
    class TD_5_2_PP_TX_PT_PT_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_5_2_PP_TX_PT_PT_TC1()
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
        /// The service is started and stopped whether or not the case is selected; messages are
        /// captured only when it is selected, and the method returns false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            Boolean blnRetValue = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Ping Digital Transaction Protocol
                // Test Case TD_5_2 - PP_TX - PT_PT - TC :1
                ObjComm.startTestCaseQuavilorPpdeV110(1, CoilType.PC_11, SectionID_PPDE_1_0.Sec_5_non_digital_ping, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Apply_5V, CoilType.TPR_1A, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Load, CoilType.PC_11, true, true, false);
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages become the helper whose phases, assertion messages and
                // message list ValidateTest1 searches.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UsePassedAndFailEnums, CoilType.PC_11));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return blnRetValue;
        }
        /// <summary>
        /// Only the first helper is validated. An empty list means nothing was captured and yields
        /// Undefined with a setup hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                blnResult = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return blnResult;
        }
        //
        // Test Case TD_5_2 - PP_TX - PT_PT - TC :1 Validation
        //
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetValue = false;
            try
            {
                QITestResult objTestResult1 = new QITestResult(@"TD_5_2 : Regulate to 5V", 1);
                QITestResult objTestResult2 = new QITestResult(@"TD_5_2 : Switch load current to 500mA", 2);
                QITestResult objTestResult280001 = new QITestResult(@"TD_5_2 : Verify 10 consequent control error packets", 3);
                QITestResult objTestResult28280C00 = new QITestResult(@"TD_5_2 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                QITestResult objTestResult5 = new QITestResult(@"TD_5_2 : Measure T_fskdelay", 5);

                // With no matching negotiation phase, only subtest 1 is recorded, as Undefined.
                QIPhaseControl objsecondphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 10, MsgType.MSG_PROPRIETARY);
                if (objsecondphase != null)
                {
                    ObjComm.objhelper.validateVR(objTestResult1, objsecondphase.qIMsgs, 5.0, 5, true);
                    qITest.AddTest(objTestResult1, true);
                    // If regulation is not PASS, no further subtests are added.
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
                            objTestResult2.UpdateTestDesc(@"Tester applied 500mA load current at " + objAssertionMsg.dStartTime.FormatTime(Units.SECONDS), -1);
                            qITest.AddTest(objTestResult2, true);

                            QIMsg objExpectProprPacket28280C = ObjComm.objhelper.GetExpectedQIMessage(objsecondphase.qIMsgs, MsgType.MSG_PROPRIETARY, MsgDecodedEnum.Ping_Request, 12);
                            if (objExpectProprPacket28280C != null)
                            {
                                // Counts control error packets that start between the load step
                                // and the request, inclusive; other packet types in that span do
                                // not interrupt the count.
                                List<QIMsg> objConsequentsCntrErrPktToRequestPP = objsecondphase.qIMsgs.FindAll(x => x.dStartTime >= objAssertionMsg.dStartTime && x.dStartTime <= objExpectProprPacket28280C.dStartTime && x.msgType == MsgType.MSG_CTRL_ERR);
                                if (objConsequentsCntrErrPktToRequestPP.Count >= 10)
                                {
                                    objTestResult280001.UpdateTestResult(TestResult.PASS);
                                    objTestResult280001.UpdateTestDesc(@"Tester sent 10 consequent control error packets", -1);
                                    qITest.AddTest(objTestResult280001, true);
                                }
                                else
                                {
                                    // A short count is reported as Undefined, not FAIL.
                                    objTestResult280001.UpdateTestResult(TestResult.Undefined);
                                    objTestResult280001.UpdateTestDesc(@"Tester failed to send 10 consequent control error packets", -1);
                                    qITest.AddTest(objTestResult280001, true);
                                }
                                objTestResult28280C00.UpdateTestResult(TestResult.PASS);
                                objTestResult28280C00.UpdateTestDesc("Tester sent Request_PP_TX at " + objExpectProprPacket28280C.dStartTime.FormatTime(Units.SECONDS), -1);
                                qITest.AddTest(objTestResult28280C00, true);
                                // Observed PP_Tx from response to Request_PPTX in Column "Verify Request_PP_TX(0x28 0x0C 0x00)".
                                double dTime = -1;
                                // If no response is found, T_fskdelay is reported as Undefined.
                                QIMsg responceOfProp28 = ObjComm.objhelper.GetQImessageResponse_PPDE(objsecondphase.qIMsgs, MsgType.MSG_PROPRIETARY, objExpectProprPacket28280C);
                                if (responceOfProp28 != null)
                                {

                                    // The reference packet is whichever message has an index one
                                    // below the response, not necessarily the request itself.
                                    QIMsg ppTxPacket = objsecondphase.qIMsgs.Find(x => x.iMsgInd == responceOfProp28.iMsgInd - 1);
                                    // The delay runs from that packet's stop to the response's
                                    // start, in seconds. For example, a stop at 12.400 and a start
                                    // at 12.406 give 0.006, which passes; a start at 12.412 gives
                                    // 0.012, which fails.
                                    dTime = responceOfProp28.dStartTime - ppTxPacket.dStopTime;
                                    // The passing range is inclusive at both ends: 3 ms to 10 ms.
                                    if (dTime <= 0.01 && dTime >= 0.003)
                                        objTestResult5.UpdateTestResult(TestResult.PASS);
                                    else
                                        objTestResult5.UpdateTestResult(TestResult.FAIL);
                                    // The description states the measured delay and the request's
                                    // stop time, not the response's start time.
                                    objTestResult5.UpdateTestDesc("Measured Tfskdelay is " + dTime.FormatTime(Units.SECONDS) + " , at " + objExpectProprPacket28280C.dStopTime.FormatTime(Units.SECONDS), -1);
                                    qITest.AddTest(objTestResult5, true);
                                }
                                else
                                {
                                    objTestResult5.UpdateTestDesc("Unable to measure Tfskdelay, since no response for PP_TX.", -1);
                                    objTestResult5.UpdateTestResult(TestResult.Undefined);
                                    qITest.AddTest(objTestResult5, true);
                                }
                            }
                            else
                            {
                                // A missing request leaves subtest 3 and T_fskdelay out of the
                                // results.
                                objTestResult28280C00.UpdateTestResult(TestResult.Undefined);
                                objTestResult28280C00.UpdateTestDesc("Tester failed to send Request_PP_TX, verify the setup and rerun.", -1);
                                qITest.AddTest(objTestResult28280C00, true);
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
                // Exceptions are only logged with the test id. Subtests already added stay on
                // qITest, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Printing, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return blnRetValue;
        }
        /// <summary>
        /// Describes the two packet types the capture waits for, control error and proprietary,
        /// with the operator text for the missing and received cases; the StatusMessage gets the
        /// list together with the value 2.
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
