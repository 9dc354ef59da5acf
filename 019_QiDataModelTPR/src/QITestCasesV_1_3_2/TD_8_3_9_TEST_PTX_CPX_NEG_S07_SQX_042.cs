/*
 * Runs one negative test in which the tester sends a proprietary 0xE2 data packet, then checks the
 * capture for that packet and the device's reply to it. ExecuteTestcase builds the payload, drives
 * the tester and waits for the packet, then stores the captured messages in qIvalidationhelpers.
 * ValidateTest reads the first stored capture and adds two sub-results to the test result object.
 * Sub-result 1 records whether the packet was seen right after an incoming
 * Capabilities_poll_Action_ep_81 message. Sub-result 2 grades the reply. ExecuteTestcase must run
 * before ValidateTest, or validation reports Cannot_Determine.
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
    /// Keeps its state in instance fields, so the capture taken by ExecuteTestcase is handed to
    /// ValidateTest only through qIvalidationhelpers.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_042 : iTestCase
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
        /// Each selected ExecuteTestcase run appends one helper. ValidateTest reads only element 0,
        /// so captures appended by later runs on the same instance are not validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Starts the helper list empty rather than null, so ValidateTest's Count check works even
        /// if ExecuteTestcase never captured anything.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_042()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bIsSuccess = false;

            // The service is started before the selection check and stopped after it, so both
            // calls happen even for a test that is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is the 0xE2 header byte followed by whatever bytes
                // UpdatePayload(0xE2) returns.
                List<byte> headerfor_0xE2 = new List<byte>() { 0xE2, };
                headerfor_0xE2.AddRange(ObjComm.objhelper.UpdatePayload(0xE2));
                ObjComm.StartTestCase_V_1_3(9, CoilType.NA, SectionID.Section_vii_B_1, false, true, headerfor_0xE2);
                ObjComm.Pol_UserInteractions(TestAction.Plugin_Tester, CoilType.Invalid);
                ObjComm.Pol_UserInteractions(TestAction.Integrity_Coil, CoilType.NA, true, true);
                // Blocks until the status element from AddStatusMsgs is satisfied or the wait
                // ends. The wait uses 10, the one-minute delay from QITimingParameters and the
                // current update count.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages captured so far are wrapped in a helper tagged Invalid and
                // CoilType.NA for ValidateTest to read.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Invalid, CoilType.NA));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bIsSuccess;
        }

        public bool ValidateTest()
        {
            bool bIsSuccess = false;

            // An empty list means the test was not selected or nothing was captured, so there is
            // nothing to check.
            if (qIvalidationhelpers.Count > 0)
            {
                bIsSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload adds its sub-results, the object's own current TestResult is
                // written back through UpdateTestResult.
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
        /// Fills qITest from one capture. Sub-result 1 is always added. Sub-result 2 is added only
        /// when a qualifying 0xE2 packet is found.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bIsSuccess = false;

            try
            {
                QITestResult testobj_PTX_0xE2 = new QITestResult("TD_8_3_9 : Verify Proprietary/20 packet", 1);
                QITestResult testobj_msgresp = new QITestResult("TD_8_3_9 : Verify the Response of Proprietary/20 packet", 2);

                // Only messages decoded as Proprietary_Data_32_SupplierID count as candidate 0xE2
                // packets.
                List<QIMsg> qImsgs_0xE2 = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Proprietary_Data_32_SupplierID);
                QIMsg qInextCFgmsg = null;
                // Takes the first candidate whose previous incoming Capabilities_poll_Action_ep_81
                // lookup, counted back from the candidate's message index, succeeds. Later
                // candidates are ignored.
                foreach (var item in qImsgs_0xE2)
                {
                    QIMsg qIprevCFg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false,MsgType.Capabilities_poll_Action_ep_81, MsgCategory.INCOMING, 0, item.iMsgInd);
                    // The null-conditional makes a failed lookup, which returns null, count as "no
                    // preceding poll" instead of throwing.
                    if (qIprevCFg?.msgType== MsgType.Capabilities_poll_Action_ep_81)
                    {
                        qInextCFgmsg = item;
                        break;
                    }
                }

                if(qInextCFgmsg!=null)
                {
                    // A qualifying packet passes sub-result 1 outright. The description then adds
                    // its start time and whether it followed the poll directly.
                    testobj_PTX_0xE2.UpdateTestResult(TestResult.PASS);
                    testobj_PTX_0xE2.UpdateTestDesc("Tester sent Proprietary/20 data packet at "+ StaticHelpers.FormatTime(qInextCFgmsg.dStartTime), -1);

                    // Repeats the lookup with the same arguments used in the loop, this time to
                    // choose the description text.
                    QIMsg qIprevCFgmsg= ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Capabilities_poll_Action_ep_81, MsgCategory.INCOMING, 0, qInextCFgmsg.iMsgInd);

                    if (qIprevCFgmsg.msgType == MsgType.Capabilities_poll_Action_ep_81)
                        testobj_PTX_0xE2.UpdateTestDesc("Proprietary/20 data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        testobj_PTX_0xE2.UpdateTestDesc("Proprietary/20 data packet is not sent next immediate to CFG/ep packet", -1);

                    // Links the sub-result to the packet's global index and its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testobj_PTX_0xE2, qInextCFgmsg.GlobalPktIndex, qInextCFgmsg.dStartTime, qInextCFgmsg.dStopTime);


                    qITest.AddTest(testobj_PTX_0xE2);

                    if (qInextCFgmsg != null)
                    {
                        // Looks up the device's reply to the packet found above.
                        QIMsg qIresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qInextCFgmsg);

                        if (qIresponse != null)
                        {
                            // AF (unsupported data negative ack) is the expected reply and passes.
                            // Event notification 61 or 41 and proprietary ack E1 give NA. Any
                            // other type gives Cannot_Determine. For example, an E1 reply yields
                            // NA with the description "Response for Proprietary/20 packet is
                            // Proprietary_Data_Acknowledgement_E1".
                            if (qIresponse.msgType == MsgType.UnSupported_Data_Negative_Ack_AF)
                                testobj_msgresp.UpdateTestResult(TestResult.PASS);
                            else if (qIresponse.msgType == MsgType.Event_Notification_Response_61 || qIresponse.msgType == MsgType.Event_Notification_Request_41 || qIresponse.msgType == MsgType.Proprietary_Data_Acknowledgement_E1)
                                testobj_msgresp.UpdateTestResult(TestResult.NA);
                            else
                                testobj_msgresp.UpdateTestResult(TestResult.Cannot_Determine);

                            testobj_msgresp.UpdateTestDesc("Response for Proprietary/20 packet is " + qIresponse.msgType, -1);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(testobj_msgresp, qIresponse.GlobalPktIndex, qIresponse.dStartTime, qIresponse.dStopTime);
                        }
                        else
                        {
                            // No reply at all cannot be judged either way, so the result is
                            // Cannot_Determine rather than fail.
                            testobj_msgresp.UpdateTestResult(TestResult.Cannot_Determine);
                            testobj_msgresp.UpdateTestDesc("No response was generated for Proprietary/20 packet, verify the setup and rerun", -1);
                        }

                    }
                    else
                    {
                        testobj_msgresp.UpdateTestDesc("Tester unable to send Proprietary/20 packet ,Verify the setup and rerun", -1);
                        testobj_msgresp.UpdateTestResult(TestResult.Cannot_Determine);
                    }

                    qITest.AddTest(testobj_msgresp);
                }
                else
                {
                    // With no qualifying packet, only sub-result 1 is added, marked
                    // Cannot_Determine.
                    testobj_PTX_0xE2.UpdateTestDesc("Tester unable to send Proprietary/20 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    testobj_PTX_0xE2.UpdateTestResult(TestResult.Cannot_Determine);
                    qITest.AddTest(testobj_PTX_0xE2);
                }

                
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and ends validation. Sub-results
                // already added to qITest stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bIsSuccess;
        }

        /// <summary>
        /// Builds the condition that waitforvalidMsgs waits on: one incoming
        /// Proprietary_Data_32_SupplierID message decoded as a PTX 0xE2 test packet. The two
        /// strings are the texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();

            StatusMessageElement Ptxmsg = new StatusMessageElement(MsgType.Proprietary_Data_32_SupplierID, false, (byte)MsgCategory.INCOMING, MsgDecodedEnum.PTX_PacketIdentifier_0xE2_TEST)
            {
                strReceivedExpData = "Tester sent Proprietary 0xE2 data packet.",
                strNotreceivedExpData = "Tester yet to send Proprietary 0xE2 data packet, please adjust the coil!"
            };
            statusMsgElements.Add(Ptxmsg);
            StatusMessage sMsg = new StatusMessage(statusMsgElements, (int)CriticalIndex.lessThanStartIndex);
            return sMsg;
        }
    }
}
