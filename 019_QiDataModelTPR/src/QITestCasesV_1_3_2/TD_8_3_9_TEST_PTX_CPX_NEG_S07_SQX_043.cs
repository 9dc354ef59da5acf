/*
 * Runs one negative test in which the tester sends an ecosystem 0x20 packet carrying a reserved
 * value, then checks the capture for that packet and the device's reply to it. ExecuteTestcase
 * draws the reserved value into ReservedHeader and builds the payload from it. It then waits for
 * the packet and stores the captured messages in qIvalidationhelpers. ValidateTest matches
 * captured 0x20 messages against ReservedHeader[0] and adds two sub-results: one for the packet
 * following an incoming Capabilities_poll_Action_ep_81 message, one for the reply. ReservedHeader
 * is shared by all three steps, so ExecuteTestcase must fill it before AddStatusMsgs or the match
 * reads it.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Instance fields carry the reserved value and the capture from ExecuteTestcase to
    /// ValidateTest.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_043 : iTestCase
    {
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

        /// <summary>
        /// One helper is appended per selected run. Validation uses only element 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the random bytes drawn in ExecuteTestcase. Only element 0 is used for matching.
        /// Each run appends with AddRange, so element 0 keeps the value drawn on the first run of
        /// this instance. Reading it while the list is empty throws ArgumentOutOfRangeException.
        /// </summary>
        private List<byte> ReservedHeader = new List<byte>();
        /// <summary>
        /// Starts with an empty helper list, so ValidateTest's Count check needs no null guard.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_043()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bIsSuccess = false;

            // Start and Stop wrap the selection check, so both run even when the test is not
            // selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload starts with the 0x20 header byte.
                List<byte> reservedforSQX_043 = new List<byte>() { 0x20, };

                // The bytes from getRandomSrqRequest(1, true) go into the field and then into the
                // payload. Their first byte becomes the value that capture and validation look
                // for.
                ReservedHeader.AddRange(ObjComm.objhelper.getRandomSrqRequest(1, true));
                reservedforSQX_043.AddRange(ReservedHeader);
                Random random = new Random();
                // A final random byte is appended after the reserved bytes.
                reservedforSQX_043.Add((byte)random.Next(0, 255));
                ObjComm.StartTestCase_V_1_3(9, CoilType.NA, SectionID.Section_vii_B_1, false, true, reservedforSQX_043);
                ObjComm.Pol_UserInteractions(TestAction.Plugin_Tester, CoilType.Invalid);
                ObjComm.Pol_UserInteractions(TestAction.Integrity_Coil, CoilType.NA, true, true);
                // AddStatusMsgs is evaluated here, after ReservedHeader is filled, which its index
                // 0 read depends on.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored with the Invalid subtest and CoilType.NA tags.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Invalid, CoilType.NA));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bIsSuccess;
        }

        public bool ValidateTest()
        {
            bool bIsSuccess = false;

            // No stored capture means nothing to check, so the overall result becomes
            // Cannot_Determine with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bIsSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload adds its sub-results, the object's current TestResult is
                // written back.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Cannot_Determine);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bIsSuccess;
        }
        /// <summary>
        /// Adds sub-result 1 in every path, and adds sub-result 2 only when a matching packet is
        /// found.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bIsSuccess = false;

            try
            {
                QITestResult testobj_PTX_0xE3 = new QITestResult("TD_8_3_9 : Verify Reserved packet", 1);
                QITestResult testobj_msgresp = new QITestResult("TD_8_3_9 : Verify the Response of Reserved packet", 2);

                // Candidates are all captured Capabilities_poll_Action_ep_Ecosystem_0x20 messages.
                List<QIMsg> qImsgs_0x20 = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Capabilities_poll_Action_ep_Ecosystem_0x20);
                QIMsg qInextCFgmsg = null;
                foreach (var item in qImsgs_0x20)
                {
                    // A candidate must carry the reserved value sent. For example, if
                    // ReservedHeader[0] is 0x5A, only 0x20 packets whose decoded checkbits value
                    // is 0x5A pass on. Others, including ones from earlier tests, are skipped.
                    if (ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Ecosystem_ID_Array_checkbits_parsedvalue_0x20).DecodedVal == ReservedHeader[0])
                    {
                        QIMsg qIprevCFg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Capabilities_poll_Action_ep_81, MsgCategory.INCOMING, 0, item.iMsgInd);
                        // The first value-matched candidate with an incoming
                        // Capabilities_poll_Action_ep_81 found before it is taken. A null lookup
                        // result simply fails the test through the null-conditional.
                        if (qIprevCFg?.msgType == MsgType.Capabilities_poll_Action_ep_81)
                        {
                            qInextCFgmsg = item;
                            break;
                        }
                    }
                        
                }

                if(qInextCFgmsg!=null)
                {
                    // Finding the packet passes sub-result 1. The description gains the send time
                    // and whether the poll came right before it.
                    testobj_PTX_0xE3.UpdateTestResult(TestResult.PASS);
                    testobj_PTX_0xE3.UpdateTestDesc("Tester sent Reserved data packet at "+ StaticHelpers.FormatTime(qInextCFgmsg.dStartTime), -1);

                    // Uses the same lookup as in the loop, here only to pick the description
                    // wording.
                    QIMsg qIprevCFgmsg= ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Capabilities_poll_Action_ep_81, MsgCategory.INCOMING, 0, qInextCFgmsg.iMsgInd);

                    if (qIprevCFgmsg.msgType == MsgType.Capabilities_poll_Action_ep_81)
                        testobj_PTX_0xE3.UpdateTestDesc("Reserved data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        testobj_PTX_0xE3.UpdateTestDesc("Reserved data packet is not sent next immediate to CFG/ep packet", -1);

                    // Associates the sub-result with the packet's global index and its start and
                    // stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testobj_PTX_0xE3, qInextCFgmsg.GlobalPktIndex, qInextCFgmsg.dStartTime, qInextCFgmsg.dStopTime);


                    qITest.AddTest(testobj_PTX_0xE3);

                    if (qInextCFgmsg != null)
                    {
                        // Retrieves the device's reply to the matched packet.
                        QIMsg qIresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qInextCFgmsg);

                        if (qIresponse != null)
                        {
                            // The negative ack AF passes. Event notifications 61 or 41 or
                            // proprietary ack E1 are marked NA. Anything else is Cannot_Determine.
                            // The reply's type is then written into the description.
                            if (qIresponse.msgType == MsgType.UnSupported_Data_Negative_Ack_AF)
                                testobj_msgresp.UpdateTestResult(TestResult.PASS);
                            else if (qIresponse.msgType == MsgType.Event_Notification_Response_61 || qIresponse.msgType == MsgType.Event_Notification_Request_41 || qIresponse.msgType == MsgType.Proprietary_Data_Acknowledgement_E1)
                                testobj_msgresp.UpdateTestResult(TestResult.NA);
                            else
                                testobj_msgresp.UpdateTestResult(TestResult.Cannot_Determine);

                            testobj_msgresp.UpdateTestDesc("Response for Reserved packet is " + qIresponse.msgType, -1);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(testobj_msgresp, qIresponse.GlobalPktIndex, qIresponse.dStartTime, qIresponse.dStopTime);
                        }
                        else
                        {
                            // A missing reply leaves the outcome undecided rather than failed.
                            testobj_msgresp.UpdateTestResult(TestResult.Cannot_Determine);
                            testobj_msgresp.UpdateTestDesc("No response was generated for Reserved packet, verify the setup and rerun", -1);
                        }

                    }
                    else
                    {
                        testobj_msgresp.UpdateTestDesc("Tester unable to send Reserved packet ,Verify the setup and rerun", -1);
                        testobj_msgresp.UpdateTestResult(TestResult.Cannot_Determine);
                    }

                    qITest.AddTest(testobj_msgresp);
                }
                else
                {
                    // Without a matching packet, sub-result 2 is never added and sub-result 1 is
                    // Cannot_Determine.
                    testobj_PTX_0xE3.UpdateTestDesc("Tester unable to send Reserved data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    testobj_PTX_0xE3.UpdateTestResult(TestResult.Cannot_Determine);
                    qITest.AddTest(testobj_PTX_0xE3);
                }

                
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id. Sub-results added before the throw are
                // kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bIsSuccess;
        }

        /// <summary>
        /// Builds the wait condition: an incoming ecosystem 0x20 message whose decoded checkbits
        /// value equals ReservedHeader[0]. It must be called only after ExecuteTestcase has filled
        /// ReservedHeader.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();

            StatusMessageElement Ptxmsg = new StatusMessageElement(MsgType.Capabilities_poll_Action_ep_Ecosystem_0x20, false, (byte)MsgCategory.INCOMING, MsgDecodedEnum.Ecosystem_ID_Array_checkbits_parsedvalue_0x20, ReservedHeader[0])
            {
                strReceivedExpData = "Tester sent Reserved data packet.",
                strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!"
            };
            statusMsgElements.Add(Ptxmsg);
            StatusMessage sMsg = new StatusMessage(statusMsgElements, (int)CriticalIndex.lessThanStartIndex);
            return sMsg;
        }
    }
}
