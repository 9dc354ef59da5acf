/*
 * Runs one tester scenario that sends a Specific Request data packet built from decode bytes, then
 * judges the captured message log in two steps. ExecuteTestcase starts the service and, when the
 * case is selected, sends the payload, prompts the Decode and Start actions, waits for the
 * expected packet and stores the captured messages as a QIvalidationhelper. ValidateTest() must
 * run afterwards. It hands the first stored helper to the overload, which records step 1 (the
 * packet is present, carries the expected bitmap and payload, and follows an AIAG_Command request)
 * and step 2 (the type of the packet's response) in the case's result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Every member works on the tester object fetched in the constructor; testCase must be
    /// assigned by the caller before either public method runs, since both dereference it without a
    /// null check.
    /// </summary>
    internal class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_005 : iTestCase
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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_005()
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
                // The payload ends up as the bytes returned by EnumDecodeV_1_3, then the length
                // byte 4, then 0xA.
                List<byte> tmp_lst_byte = new List<byte>();
                // add the data as tmp_lst_byte.Add(cmd)
                tmp_lst_byte = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EnumDecode, -1);
                tmp_lst_byte.Add(4); //data length  
                tmp_lst_byte.Add(0xA); // to indicate the DecodeId as DecodeAT  
                // The payload is handed to the tester here, before the user is prompted, so the
                // packet is ready when the Start action runs.
                ObjComm.StartTestCase_V_1_3(9, CoilType.Proximity, SectionID.V1o3o2o9_P32_6p2p4p13, false, true, tmp_lst_byte);
                // Decode is prompted before Start; the decode uses CoilType.CPX while the test
                // itself runs on CoilType.Proximity.
                ObjComm.Pol_UserInteractions(TestAction.Decode, CoilType.CPX, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Proximity, true, true);
                // The StatusMessage from AddStatusMsgs names the message type this wait watches
                // for, and supplies the texts shown while it waits.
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
                // The overload appends its step results to the case's result object, which is
                // passed in here.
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
                QITestResult test_step1 = new QITestResult("TD_8_3_9 : Verify Specific Request/rp packet", 1);
                QITestResult test_step2 = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/rp packet", 2);
                QIMsg specificrp = null;
                // FindAll keeps capture order, so the loop below settles on the earliest
                // qualifying packet.
                List<QIMsg> lstmsg = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Specific_Request);
                foreach (QIMsg msg in lstmsg)
                {
                    QIMsgElement decodeBufferId = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.DecodeControlBITMAP);
                    QIMsgElement payload = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.PayloadBytes);
                    // Both decoded elements must exist; the control bitmap must equal 0x4 and the
                    // payload must equal 0x5, otherwise the packet is skipped.
                    if (decodeBufferId != null && decodeBufferId.DecodedVal == 0x4 && payload != null && payload.DecodedVal == 0x5)
                    {
                        // A packet qualifies only if this lookup, starting at the packet's own
                        // index, returns a message of type AIAG_Command.
                        QIMsg prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AIAG_Command, MsgCategory.RequestCommand, 0, msg.iMsgInd);
                        if (prevMsg != null && prevMsg.msgType == MsgType.AIAG_Command)
                        {
                            specificrp = msg;
                            break;
                        }
                    }
                }
                if (specificrp != null)
                {
                    QIMsgElement decodeBufferId = ObjComm.objhelper.GetQIdecodedElement(specificrp.iMsgElements, MsgDecodedEnum.DecodeControlBITMAP);
                    QIMsgElement payload = ObjComm.objhelper.GetQIdecodedElement(specificrp.iMsgElements, MsgDecodedEnum.PayloadBytes);
                    if (decodeBufferId != null && decodeBufferId.DecodedVal == 0x4 && payload != null && payload.DecodedVal == 0x5)
                    {
                        test_step1.UpdateTestResult(TestResult.PASS);
                        // The payload is shown in hex from ParamValue; for a ParamValue of 5 the
                        // text reads "payload as 0x5", followed by the start time formatted in
                        // seconds.
                        test_step1.UpdateTestDesc("Tester sent SRQ/rp data packet with payload as 0x" + payload.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(specificrp.dStartTime, Units.SECONDS));
                    }
                    else
                    {
                        test_step1.UpdateTestResult(TestResult.FAIL);
                        test_step1.UpdateTestDesc("Tester unable to send SRQ/rp data packet");
                    }
                    // Ties step 1 to the packet's global index and start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test_step1, specificrp.GlobalPktIndex, specificrp.dStartTime, specificrp.dStopTime);
                    QIMsg prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AIAG_Command, MsgCategory.RequestCommand, 0, specificrp.iMsgInd);
                    if (prevMsg.msgType == MsgType.AIAG_Command)
                        test_step1.UpdateTestDesc("SRQ/rp data packet is sent next immediate to CFG/ep packet");
                    else
                        test_step1.UpdateTestDesc("SRQ/rp data packet is not sent next immediate to CFG/ep packet");
                    // Step 1 is added before step 2 is judged, so the result object always lists
                    // them in that order.
                    qITest.AddTest(test_step1);
                    // to check test step 2
                    if (specificrp != null)
                    {
                        // Looks up the message captured as the reply to the chosen packet, passing
                        // Op_Freq as the element to decode.
                        QIMsg nextmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specificrp, MsgDecodedEnum.Op_Freq);
                        if (nextmsg != null)
                        {
                            // ACK gives PASS; ATN, ND or NAK give Warning; any other type gives
                            // FAIL.
                            if (nextmsg.msgType == MsgType.ACK)
                                test_step2.UpdateTestResult(TestResult.PASS);
                            else if (nextmsg.msgType == MsgType.ATN || nextmsg.msgType == MsgType.ND || nextmsg.msgType == MsgType.NAK)
                                test_step2.UpdateTestResult(TestResult.Warning);
                            else
                                test_step2.UpdateTestResult(TestResult.FAIL);
                            // The enum name goes into the text, for example "Response for SRQ/rp
                            // packet is ACK".
                            test_step2.UpdateTestDesc("Response for SRQ/rp packet is " + nextmsg.msgType);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_step2, nextmsg.GlobalPktIndex, nextmsg.dStartTime, nextmsg.dStopTime);
                        }
                        else
                        {
                            test_step2.UpdateTestResult(TestResult.FAIL);
                            test_step2.UpdateTestDesc("No response was generated for SRQ/rp packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        test_step2.UpdateTestDesc("Tester unable to send SRQ/rp packet ,Verify the setup and rerun");
                        test_step2.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(test_step2);
                }
                else
                {
                    // With no qualifying packet only step 1 is recorded, as FAIL, and step 2 never
                    // appears in the result.
                    test_step1.UpdateTestDesc("Tester unable to send SRQ/rp data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    test_step1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(test_step1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown; any steps already added
                // stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnResult;
        }
        /// <summary>
        /// Builds the single expected-message element that waitforvalidMsgs watches for, keyed on
        /// Specific_Request and the PayloadBytes element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst_SatusMsges = new List<StatusMessageElement>();
            StatusMessageElement obj1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.PayloadBytes);
            // These two texts are shown to the user while waiting: one once the packet is seen,
            // one while it is still missing.
            obj1.strReceivedExpData = "Tester sent SRQ/RP data packet.";
            obj1.strNotreceivedExpData = "Tester yet to send SRQ/RP data packet, please adjust the coil!";
            lst_SatusMsges.Add(obj1);

            StatusMessage _SatusMsges = new StatusMessage(lst_SatusMsges, 1);
            return _SatusMsges;
        }
    }
}
