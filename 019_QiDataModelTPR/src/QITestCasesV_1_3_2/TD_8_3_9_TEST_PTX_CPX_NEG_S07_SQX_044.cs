/*
 * Runs one negative test in which the tester sends an ecosystem 0x20 packet holding a randomly
 * drawn reserved value, then validates the packet and the device's reply. ExecuteTestcase stores
 * the drawn bytes in ReservedHeader, starts the tester with a payload built from them, waits for
 * the packet and saves the capture. ValidateTest takes the first saved capture and looks for a
 * 0x20 message whose decoded value equals ReservedHeader[0] and which follows an incoming
 * Capabilities_poll_Action_ep_81 message. It records one sub-result for the packet and one for the
 * reply. ReservedHeader must be filled before AddStatusMsgs or ValidateTest index into it.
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
    /// The reserved value and the capture live in instance fields, linking ExecuteTestcase to
    /// ValidateTest.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_044 : iTestCase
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
        /// Appended once per selected run. Only the first entry is validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Filled by AddRange on each run, so index 0 always holds the first draw made by this
        /// instance. Reading index 0 before any draw throws ArgumentOutOfRangeException.
        /// </summary>
        private List<byte> ReservedHeader = new List<byte>();
        /// <summary>
        /// An empty, non-null helper list lets ValidateTest report Cannot_Determine when nothing
        /// was captured.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_044()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bIsSuccess = false;

            // Stop_Service below runs regardless of selection, so the service is always bracketed.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload begins with header byte 0x20, followed by the reserved bytes and one
                // random byte.
                List<byte> reservedforSQX_043 = new List<byte>() { 0x20, };

                // These drawn bytes become both part of the payload and the reference value that
                // validation matches.
                ReservedHeader.AddRange(ObjComm.objhelper.getRandomSrqRequest(1, true));
                reservedforSQX_043.AddRange(ReservedHeader);
                Random random = new Random();
                reservedforSQX_043.Add((byte)random.Next(0, 255));
                ObjComm.StartTestCase_V_1_3(9, CoilType.NA, SectionID.Section_vii_B_1, false, true, reservedforSQX_043);
                ObjComm.Pol_UserInteractions(TestAction.Plugin_Tester, CoilType.Invalid);
                ObjComm.Pol_UserInteractions(TestAction.Integrity_Coil, CoilType.NA, true, true);
                // The status condition is built only now, once ReservedHeader holds the drawn
                // value it indexes.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Captured messages are saved with the Invalid and CoilType.NA tags for
                // validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Invalid, CoilType.NA));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bIsSuccess;
        }

        public bool ValidateTest()
        {
            bool bIsSuccess = false;

            // Only a stored capture can be validated. Otherwise the result is Cannot_Determine.
            if (qIvalidationhelpers.Count > 0)
            {
                bIsSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's own current TestResult is written back after the sub-results
                // are added.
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
        /// Sub-result 1 is always appended. Sub-result 2 is appended only when the expected packet
        /// is found.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bIsSuccess = false;

            try
            {
                QITestResult testobj_PTX_0xE3 = new QITestResult("TD_8_3_9 : Verify Reserved packet", 1);
                QITestResult testobj_msgresp = new QITestResult("TD_8_3_9 : Verify the Response of Reserved packet", 2);

                // Narrows the capture to ecosystem 0x20 messages.
                List<QIMsg> qImsgs_0x20 = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Capabilities_poll_Action_ep_Ecosystem_0x20);
                QIMsg qInextCFgmsg = null;
                foreach (var item in qImsgs_0x20)
                {
                    // Skips 0x20 packets whose decoded checkbits value differs from the drawn
                    // reserved value, so only the packet from this run can match.
                    if (ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Ecosystem_ID_Array_checkbits_parsedvalue_0x20).DecodedVal == ReservedHeader[0])
                    {
                        QIMsg qIprevCFg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Capabilities_poll_Action_ep_81, MsgCategory.INCOMING, 0, item.iMsgInd);
                        // Stops at the first matching packet with a prior incoming poll message.
                        // The null-conditional treats a missing poll as no match.
                        if (qIprevCFg?.msgType == MsgType.Capabilities_poll_Action_ep_81)
                        {
                            qInextCFgmsg = item;
                            break;
                        }
                    }
                        
                }

                if(qInextCFgmsg!=null)
                {
                    // The packet's presence passes sub-result 1. The description notes its time
                    // and whether the poll directly preceded it.
                    testobj_PTX_0xE3.UpdateTestResult(TestResult.PASS);
                    testobj_PTX_0xE3.UpdateTestDesc("Tester sent Reserved data packet at "+ StaticHelpers.FormatTime(qInextCFgmsg.dStartTime), -1);

                    // The same previous-message lookup again, used only to choose between the two
                    // description texts.
                    QIMsg qIprevCFgmsg= ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Capabilities_poll_Action_ep_81, MsgCategory.INCOMING, 0, qInextCFgmsg.iMsgInd);

                    if (qIprevCFgmsg.msgType == MsgType.Capabilities_poll_Action_ep_81)
                        testobj_PTX_0xE3.UpdateTestDesc("Reserved data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        testobj_PTX_0xE3.UpdateTestDesc("Reserved data packet is not sent next immediate to CFG/ep packet", -1);

                    // Binds the sub-result to the packet's global index and timing.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testobj_PTX_0xE3, qInextCFgmsg.GlobalPktIndex, qInextCFgmsg.dStartTime, qInextCFgmsg.dStopTime);


                    qITest.AddTest(testobj_PTX_0xE3);

                    if (qInextCFgmsg != null)
                    {
                        // Finds the device's reply to the matched packet.
                        QIMsg qIresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qInextCFgmsg);

                        if (qIresponse != null)
                        {
                            // AF passes. 61, 41 or E1 give NA. Other types give Cannot_Determine.
                            // For example, a 41 reply gives NA.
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
                            // No reply means the outcome cannot be decided.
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
                    // No qualifying packet: only sub-result 1 is recorded, as Cannot_Determine.
                    testobj_PTX_0xE3.UpdateTestDesc("Tester unable to send Reserved data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    testobj_PTX_0xE3.UpdateTestResult(TestResult.Cannot_Determine);
                    qITest.AddTest(testobj_PTX_0xE3);
                }

                
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Any sub-results already added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bIsSuccess;
        }

        /// <summary>
        /// Describes the one incoming ecosystem 0x20 message, with checkbits value
        /// ReservedHeader[0], that waitforvalidMsgs waits for. The two strings are its received and
        /// pending texts.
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
