/*
 * Runs one tester scenario that sends a packet whose first byte is 0xC4, then checks the capture
 * in two steps. ExecuteTestcase starts the service and, when the case is selected, sends the
 * packet, prompts the Decode and Start actions, waits for a Proprietary_0xC4 message and stores
 * the capture as a QIvalidationhelper. ValidateTest() must run afterwards and passes the first
 * stored helper to the overload. The overload records step 1 (a Proprietary_0xC4 packet follows an
 * AIAG_Command request) and step 2 (the reply type, where ND passes).
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Every member works on the tester object fetched in the constructor; testCase must be
    /// assigned before either public method runs, since both dereference it without a null check.
    /// </summary>
    internal class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_041 : iTestCase
    {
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

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Starts with an empty helper list, so ValidateTest reports the capture failure unless
        /// ExecuteTestcase has added a helper.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_041()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// To Execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blnResult = false;
            // Start_Service and Stop_Service bracket the run with the same test id; Stop_Service
            // runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected case sends nothing and adds no helper, so a later ValidateTest call
            // takes its FAIL branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> tmp_lst_byte = new List<byte>() { 0xC4 }; // add the data as tmp_lst_byte.Add(cmd)
                // The bytes that UpdatePayload builds for 0xC4 are appended after the leading
                // 0xC4, so the header byte comes first.
                tmp_lst_byte.AddRange(ObjComm.objhelper.UpdatePayload(0xC4));
                // The packet is handed to the tester before the user is prompted, so it is ready
                // when the Start action runs.
                ObjComm.StartTestCase_V_1_3(9, CoilType.Proximity, SectionID.V1o3o2o9_P32_6p2p4p13, false, true, tmp_lst_byte);
                ObjComm.Pol_UserInteractions(TestAction.Decode, CoilType.CPX, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Proximity, true, true);
                // The StatusMessage from AddStatusMsgs names Proprietary_0xC4 as the message this
                // wait watches for.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only the helper at index 0 is read by ValidateTest, so a helper added by a
                // second run in the same instance is never validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, CoilType.Proximity));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return blnResult;
        }
        /// <summary>
        /// To Validate the test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool blnResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                blnResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result object's current TestResult back into UpdateTestResult after
                // the overload has added its steps.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnResult;
        }
        /// <summary>
        /// To Validate the test
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnResult = false;
            try
            {
                QITestResult test_step1 = new QITestResult("TD_8_3_9 : Verify Proprietary/16 packet", 1);
                QITestResult test_step2 = new QITestResult("TD_8_3_9 : Verify the Response of Proprietary/16 packet", 2);
                QIMsg punsolinResp = null;
                // FindAll keeps capture order, so the loop settles on the earliest
                // Proprietary_0xC4 message; only its predecessor is tested, not its payload.
                List<QIMsg> lstmsg = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Proprietary_0xC4);
                foreach (QIMsg msg in lstmsg)
                {
                    // A message qualifies only if this lookup, starting at its own index, returns
                    // a message of type AIAG_Command.
                    QIMsg prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AIAG_Command, MsgCategory.RequestCommand, 0, msg.iMsgInd);
                    if (prevMsg != null && prevMsg.msgType == MsgType.AIAG_Command)
                    {
                        punsolinResp = msg;
                        break;
                    }
                }
                if (punsolinResp != null)
                {
                    test_step1.UpdateTestResult(TestResult.PASS);
                    test_step1.UpdateTestDesc("Tester sent Proprietary/16 data packet at " + StaticHelpers.FormatTime(punsolinResp.dStartTime, Units.SECONDS));
                    QIMsg prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AIAG_Command, MsgCategory.RequestCommand, 0, punsolinResp.iMsgInd);
                    if (prevMsg.msgType == MsgType.AIAG_Command)
                        test_step1.UpdateTestDesc("Proprietary/16 data packet is sent next immediate to CFG/ep packet");
                    else
                        test_step1.UpdateTestDesc("Proprietary/16 data packet is not sent next immediate to CFG/ep packet");
                    // Ties step 1 to the packet's global index and start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test_step1, punsolinResp.GlobalPktIndex, punsolinResp.dStartTime, punsolinResp.dStopTime);
                    // Step 1 is added before step 2 is judged, so the result object lists them in
                    // that order.
                    qITest.AddTest(test_step1);
                    // to check test step 2
                    if (punsolinResp != null)
                    {
                        // Looks up the message captured as the reply to the chosen packet, passing
                        // Op_Freq as the element to decode.
                        QIMsg nextmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, punsolinResp, MsgDecodedEnum.Op_Freq);
                        if (nextmsg != null)
                        {
                            // ND gives PASS; ATN, ACK or NAK give Warning; any other type gives
                            // FAIL.
                            if (nextmsg.msgType == MsgType.ND)
                                test_step2.UpdateTestResult(TestResult.PASS);
                            else if (nextmsg.msgType == MsgType.ATN || nextmsg.msgType == MsgType.ACK || nextmsg.msgType == MsgType.NAK)
                                test_step2.UpdateTestResult(TestResult.Warning);
                            else
                                test_step2.UpdateTestResult(TestResult.FAIL);
                            // The enum name goes into the text, for example "Response for
                            // Proprietary/16 packet is ND".
                            test_step2.UpdateTestDesc("Response for Proprietary/16 packet is " + nextmsg.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_step2, nextmsg.GlobalPktIndex, nextmsg.dStartTime, nextmsg.dStopTime);
                        }
                        else
                        {
                            test_step2.UpdateTestResult(TestResult.FAIL);
                            test_step2.UpdateTestDesc("No response was generated for Proprietary/16 packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        test_step2.UpdateTestDesc("Tester unable to send Proprietary/16 packet ,Verify the setup and rerun");
                        test_step2.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(test_step2);
                }
                else
                {
                    // With no qualifying packet only step 1 is recorded, as FAIL, and step 2 never
                    // appears in the result.
                    test_step1.UpdateTestDesc("Tester unable to send Proprietary/16 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    test_step1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(test_step1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown; steps already added
                // stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnResult;
        }

        /// <summary>
        /// Builds the single expected-message element for waitforvalidMsgs, keyed on
        /// Proprietary_0xC4 and the Op_Freq element, with the texts shown while waiting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst_SatusMsges = new List<StatusMessageElement>();
            StatusMessageElement obj1 = new StatusMessageElement(MsgType.Proprietary_0xC4, false, 1, MsgDecodedEnum.Op_Freq);
            obj1.strReceivedExpData = "Tester sent Proprietary 0xC4 data packet.";
            obj1.strNotreceivedExpData = "Tester yet to send Proprietary 0xC4 data packet, please adjust the coil!";
            lst_SatusMsges.Add(obj1);

            StatusMessage _SatusMsges = new StatusMessage(lst_SatusMsges, 1);
            return _SatusMsges;
        }
    }
}
