/*
 * Runs one negative test in which the tester injects a single proprietary packet that the unit
 * under test does not support, then checks when it was sent and how it was answered.
 * ExecuteTestcase picks one header at random from the unsupported list, builds the packet bytes,
 * drives the tester and operator prompts, and stores the captured messages in qIvalidationhelpers.
 * ValidateTest then reads the first capture and reports two sub-results: whether the packet
 * followed a Specific_Request whose request field decodes to 2, and how the unit responded.
 * RandomProp is shared state filled by ExecuteTestcase and read by ValidateTest and AddStatusMsgs,
 * so ExecuteTestcase must run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_22_TEST_PTX_CPX_NEG_S08_RNP_005 : iTestCase
    {
        /// <summary>
        /// Set in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject and replaceable
        /// through ObjComm; every tester call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Headers the helper reports as unsupported, given QIHelper.supportedProps; filled by
        /// ExecuteTestcase only when the test is selected.
        /// </summary>
        List<byte> unSupportedProp = new List<byte>();
        /// <summary>
        /// Holds the one header drawn from unSupportedProp. Its first byte is the packet type that
        /// is injected, searched for during validation and shown in the status prompts.
        /// </summary>
        List<byte> RandomProp = new List<byte>();
        public TD_8_3_22_TEST_PTX_CPX_NEG_S08_RNP_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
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
        /// Order of work: start the service, inject if selected and there is something to inject,
        /// wait for traffic, keep the capture, then stop the service.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool success = false;
            ObjComm.Start_Service(testCase.TestId);
            // When the test is not selected, nothing is injected and qIvalidationhelpers stays
            // empty, so the parameterless ValidateTest reports NotTested.
            if (testCase.TestResultObject.m_IsSelected)
            {
                unSupportedProp = ObjComm.objhelper.getUnsupportedPropPacketList(QIHelper.supportedProps);
                if (unSupportedProp.Count > 0)
                {
                    // Asks for exactly one header, so only RandomProp.First() is used from here
                    // on.
                    RandomProp = ObjComm.objhelper.getrandomFromListOfBytes(1, unSupportedProp);
                    // Packet bytes are the chosen header followed by the payload that
                    // UpdatePayload returns for that same header.
                    List<byte> data = new List<byte>();
                    data.Add(RandomProp.First());
                    data.AddRange(ObjComm.objhelper.UpdatePayload(RandomProp.First()));
                    // Hands the built bytes to the tester as test 22 on the PRX_5W_DUT coil in
                    // QWSP_SECTION2.
                    ObjComm.StartTestCase_V_1_3(22, CoilType.PRX_5W_DUT, SectionID.QWSP_SECTION2, false, true, data, false, -1, true);                   
                    // The operator is asked to remove the VRX_TX_CA3 coil first and then place the
                    // PRX_5W_DUT. The capture that follows depends on this order.
                    ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.VRX_TX_CA3);
                    ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.PRX_5W_DUT);
                    // Blocks until the expected message from AddStatusMsgs is seen or the
                    // one-minute delay parameter runs out, counting from the current firmware
                    // message update count.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots the messages gathered so far. Only index 0 of this list is
                    // validated later.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRX_5W_DUT));
                }
                else
                {
                    // With no unsupported header there is nothing to inject. NotTested set here
                    // also makes ValidateTest skip validation.
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testCase.TestResultObject.UpdateTestDesc("BSUT Supports all Proprietary Packets");
                }
            }
            ObjComm.Stop_Service(testCase.TestId);          
            return success;
        }

        public bool ValidateTest()
        {
            bool isvalidated = false;
            // A NotTested result from ExecuteTestcase is left as it is, together with its
            // description.
            if (testCase.TestResultObject.TestResult != TestResult.NotTested)
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    isvalidated=ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the overall result back through UpdateTestResult after the
                    // sub-results have been added by the call above.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return isvalidated;
        }
        /// <summary>
        /// Fills qITest with up to two sub-results. The response check is only added when a
        /// matching injected packet is found.
        /// </summary>
        public bool ValidateTest(QITestResult qITest,QIvalidationhelper qIvalidationhelper)
        {
            bool isvalidated = false;
            try
            {
                QITestResult vrfyproprietaryPkt = new QITestResult("TD_8_3_22 : Verify Proprietary packet", 1);
                QITestResult vrfyResponseToProp = new QITestResult("TD_8_3_22 : Verify Response of Proprietary packet", 2);
                QIMsg previousmssg = null;
                // Matches captured messages by comparing the numeric message type with the
                // injected header byte. For example, header 0x18 matches only messages whose type
                // value is 0x18.
                List<QIMsg> prpMessages = qIvalidationhelper.qIMsgs.FindAll(x => (int)x.msgType == RandomProp.First());
                // Takes the earliest match that has a Specific_Request before it whose request
                // field decodes to 2, and stops at the first one found.
                foreach(QIMsg msg in prpMessages)
                {
                    QIMsg msg_srq = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs,false, MsgType.Specific_Request, MsgCategory.Data, 0, msg.iMsgInd);
                    // A packet with no such SRQ before it is skipped.
                    if (msg_srq?.msgType == MsgType.Specific_Request)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(msg_srq.iMsgElements, MsgDecodedEnum.Requestfield);
                        // The element can be absent; a null element is treated like a non-matching
                        // request field.
                        if (element != null && element.DecodedVal == 2)
                        {
                            previousmssg = msg;
                            break;
                        }
                    }
                }               
                if (previousmssg != null)
                {
                    vrfyproprietaryPkt.UpdateTestResult(TestResult.PASS);
                    vrfyproprietaryPkt.UpdateTestDesc("Tester sent Proprietary data packet at " + StaticHelpers.FormatTime(previousmssg.dStartTime, Units.MILLI));
                    // Looks up the preceding Specific_Request again, this time for the chosen
                    // packet, and only to choose the description wording.
                    QIMsg msg_rpr = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs,false, MsgType.Specific_Request, MsgCategory.Data, 0, previousmssg.iMsgInd);
                    if (msg_rpr.msgType == MsgType.Specific_Request)
                        vrfyproprietaryPkt.UpdateTestDesc("Proprietary data packet is sent next immediate to SRQ/rpr packet");
                    else
                        vrfyproprietaryPkt.UpdateTestDesc("Proprietary data packet is not sent next immediate to SRQ/rpr packet");
                    // Links the sub-result to the packet's global index and start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(vrfyproprietaryPkt, previousmssg.GlobalPktIndex, previousmssg.dStartTime, previousmssg.dStopTime);
                    qITest.AddTest(vrfyproprietaryPkt, true);
                    if (previousmssg != null)
                    {
                        // Finds the message the unit sent in reply to the chosen packet.
                        QIMsg resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, previousmssg, MsgDecodedEnum.RequestData_Reserved);
                        if (resp != null)
                        {
                            // Unresolved passes. NAK, rpr or BST fail. Any other reply type is
                            // reported as NotTested.
                            if (resp.msgType == MsgType.Unresolved)
                                vrfyResponseToProp.UpdateTestResult(TestResult.PASS);
                            else if ((resp.msgType == MsgType.NAK) || (resp.msgType == MsgType.rpr) || (resp.msgType == MsgType.BST))
                                vrfyResponseToProp.UpdateTestResult(TestResult.FAIL);
                            else
                                vrfyResponseToProp.UpdateTestResult(TestResult.NotTested);
                            vrfyResponseToProp.UpdateTestDesc("Response for Proprietary packet is " + resp.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(vrfyResponseToProp, resp.GlobalPktIndex, resp.dStartTime, resp.dStopTime);
                        }
                        else
                        {
                            vrfyResponseToProp.UpdateTestResult(TestResult.NotTested);
                            vrfyResponseToProp.UpdateTestDesc("No response was generated for Proprietary packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        vrfyResponseToProp.UpdateTestDesc("Tester unable to send Proprietary packet ,Verify the setup and rerun");
                        vrfyResponseToProp.UpdateTestResult(TestResult.NotTested);
                    }
                    qITest.AddTest(vrfyResponseToProp, true);
                }
                else
                {
                    // No injected packet was found after a Specific_Request with request field 2,
                    // so only this first sub-result is reported.
                    vrfyproprietaryPkt.UpdateTestDesc("Could not find Proprietary data packet next immediate to SRQ/rpr packet");
                    vrfyproprietaryPkt.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(vrfyproprietaryPkt, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Validation could not be completed, verify the setup and rerun");
            }
            return isvalidated;
        }
        /// <summary>
        /// Builds the single expected entry that waitforvalidMsgs watches for: the injected header
        /// cast to MsgType, with prompts for the sent and not-yet-sent cases. It needs RandomProp
        /// to be filled already.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();           
            StatusMessageElement statusMsgs_1 = new StatusMessageElement((MsgType)RandomProp.First(), false, -1,MsgDecodedEnum.RequestData_Reserved);
            statusMsgs_1.strReceivedExpData = "Tester sent " + (MsgType)RandomProp.First()+" data packet.";
            statusMsgs_1.strNotreceivedExpData = "Tester yet to send " + (MsgType)RandomProp.First() + " data packet, please adjust the coil!";
            statusMsgs.Add(statusMsgs_1);
            StatusMessage statusMsgsbjs = new StatusMessage(statusMsgs, 1);
            return statusMsgsbjs;
        }
    }
}
