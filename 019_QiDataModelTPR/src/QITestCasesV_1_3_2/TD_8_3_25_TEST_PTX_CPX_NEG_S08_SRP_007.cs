/*
 * Runs a negative test in which the tester injects six Specific_Request data packets in sequence
 * and checks that each was sent and how the unit under test answered it. ExecuteTestcase builds
 * four-byte packets from four headers drawn by getRandomSrqRequest and two unsupported headers
 * from getUnsupportedSRQPropPacketList, drives the tester and operator prompts, and stores the
 * capture. ValidateTest finds the negotiation phase in the first capture and walks the six packets
 * in the order they were built. If any packet is missing, the walk stops, and the sequence and
 * inserted-packet results become NotTested. The two header lists are shared state written by
 * ExecuteTestcase and read by ValidateTest, so ExecuteTestcase must run first on the same
 * instance.
 */
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_25_TEST_PTX_CPX_NEG_S08_SRP_007 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper>_qivalidation= null;
        /// <summary>
        /// Four headers from getRandomSrqRequest(4, true). Index 0 to 3 give the first four
        /// injected packets, in the same order validation looks for them.
        /// </summary>
        private List<byte> randomSrqReservedHeaders = new List<byte>();
        /// <summary>
        /// Unsupported headers from getUnsupportedSRQPropPacketList for QIHelper.supportedSRQProps
        /// with count 2. Index 0 and 1 give packets five and six.
        /// </summary>
        private List<byte> randomSrqPropHeaders = new List<byte>();
        public TD_8_3_25_TEST_PTX_CPX_NEG_S08_SRP_007()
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
        /// Order of work: start the service, build the 24-byte sequence, inject it if selected,
        /// wait, keep the capture, then stop the service.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool success = false;
            // The service is started before the selection check, so it runs and is stopped even
            // when the test is not selected.
            ObjComm.Start_Service(testCase.TestId);
            randomSrqPropHeaders = ObjComm.objhelper.getUnsupportedSRQPropPacketList(QIHelper.supportedSRQProps, 2);
            // Both unsupported headers at index 0 and 1 are read later, so at least two are
            // required here.
            if (randomSrqPropHeaders.Count > 1)
            {
                List<byte> SrpData = new List<byte>();
                randomSrqReservedHeaders = ObjComm.objhelper.getRandomSrqRequest(4, true);
                Random rnd = new Random();
                // Each packet is four bytes: the Specific_Request type byte, 0x02, the header, and
                // a random byte. Four reserved packets plus two below give 6 × 4 = 24 bytes.
                for (int x = 0; x < 4; x++)
                {
                    SrpData.Add((byte)MsgType.Specific_Request);
                    SrpData.Add(0x02);
                    SrpData.Add(randomSrqReservedHeaders[x]);
                    // Random.Next(0, 255) excludes its upper bound, so this last byte ranges from
                    // 0 to 254.
                    SrpData.Add((byte)rnd.Next(0, 255));
                }
                for (int x = 0; x < 2; x++)
                {
                    SrpData.Add((byte)MsgType.Specific_Request);
                    SrpData.Add(0x02);
                    SrpData.Add(randomSrqPropHeaders[x]);
                    SrpData.Add((byte)rnd.Next(0, 255));
                }
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Hands the 24 bytes to the tester as test 25 on the PRX_5W_DUT coil in
                    // QWSP_SECTION2.
                    ObjComm.StartTestCase_V_1_3(25, CoilType.PRX_5W_DUT, SectionID.QWSP_SECTION2, false, true, SrpData, true, 6);
                    // The operator is asked to remove VRX_TX_CA3 first and then place the
                    // PRX_5W_DUT, before the wait starts.
                    ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.VRX_TX_CA3);
                    ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.PRX_5W_DUT);
                    // Waits for the Specific_Request status entry from AddStatusMsgs, with 180 as
                    // the time argument.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                    // Only this first capture is validated.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PRX_5W_DUT));
                }
            }
            else
            {
                // Fewer than two unsupported headers means no sequence is injected and the capture
                // list stays empty.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("BSUT does not supports atleast 2 SRQ/Prop packets");
            }
            ObjComm.Stop_Service(testCase.TestId);
            return success;
        }
       
        /// <summary>
        /// This overload does not check for NotTested first. An empty capture list always sets
        /// NotTested with the rerun note.
        /// </summary>
        public bool ValidateTest()
        {
            bool isvalidated = false;
            if(qIvalidationhelpers.Count > 0)
            {
                isvalidated=ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);  
                // Writes the overall result back after the sub-results have been added by the call
                // above.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }              
            return isvalidated;
        }
        /// <summary>
        /// Produces four sub-results in this order: negotiation phase, packet sequence, inserted
        /// packets, and responses. Each later packet is examined only if the one before it was
        /// found, so the nesting depth follows the sending order.
        /// </summary>
        public bool ValidateTest(QITestResult qITest,QIvalidationhelper qIvalidationhelper)
        {
            bool isvalidated = false;
            try
            {
                QITestResult vrfyNegotiation = new QITestResult("TD_8_3_25 : Verify Negotiation Phase", 1);
                QITestResult vrfyPktsequence = new QITestResult("TD_8_3_25 : Verify the packet sequence", 2);
                QITestResult vrfyInsertedPackets = new QITestResult("TD_8_3_25 : Verify the inserted packets ", 3);
                QITestResult vrfyResponses =new QITestResult("TD_8_3_25 : Verify Responses of the inserted packets ", 4);
                // Takes the negotiation phase holding the most Specific_Request messages. A null
                // result means no phase was found and only the negotiation sub-result is reported.
                QIPhaseControl negoPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper,Phase_Type.Negotiation_phase, MsgType.Specific_Request);
                if (negoPhase != null)
                {
                    vrfyNegotiation.UpdateTestResult(TestResult.PASS);
                    QIMsg srqmsg = null, msgsrq1 = null, msgsrq2 = null, msgsrq3 = null, msgsrq4 = null, msgsrq5 = null, msgsrq6 = null;
                    // A Specific_Request with request field 2 must exist in the phase before any
                    // inserted packet is looked for.
                    srqmsg = ObjComm.objhelper.GetExpectedQIMessage(negoPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Requestfield, 2);
                    if (srqmsg != null)
                    {
                        // Looks up the last Specific_Request whose request field equals the first
                        // reserved header.
                        msgsrq1 = ObjComm.objhelper.GetExpectedLastQIMessage(negoPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Requestfield, randomSrqReservedHeaders[0]);
                        if (msgsrq1 != null && msgsrq1.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(msgsrq1.iMsgElements, MsgDecodedEnum.Requestfield);
                            // Because && binds tighter than ||, this reads as 0 to 6 or 240 to
                            // 255. A decoded 0x05 or 0xF3 gives NotTested, while 0x20 gives PASS.
                            if (element.DecodedVal >= 0 && element.DecodedVal <= 6 || (element.DecodedVal >= 240 && element.DecodedVal <= 255))
                                vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                            else
                                vrfyInsertedPackets.UpdateTestResult(TestResult.PASS);
                            // The description shows the element's ParamValue in hex, not the
                            // DecodedVal checked above.
                            vrfyInsertedPackets.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x"+ element.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(msgsrq1.dStartTime, Units.MILLI));
                            QIMsg resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msgsrq1, MsgDecodedEnum.RequestData_Reserved);
                            if (resp != null)
                            {
                                // Unresolved passes and NAK, rpr or BST fail. Any other reply type
                                // leaves vrfyResponses unchanged.
                                if (resp.msgType == MsgType.Unresolved)
                                    vrfyResponses.UpdateTestResult(TestResult.PASS);
                                else if ((resp.msgType == MsgType.NAK) || (resp.msgType == MsgType.rpr) || (resp.msgType == MsgType.BST))
                                    vrfyResponses.UpdateTestResult(TestResult.FAIL);
                                vrfyResponses.UpdateTestDesc("Response for SRQ_1 packet is " + resp.msgType.ToString());
                            }
                            else
                            {
                                vrfyResponses.UpdateTestResult(TestResult.NotTested);
                                vrfyResponses.UpdateTestDesc("No response was generated for SRQ_1 packet, verify the setup and rerun");
                            }
                            // The second reserved header is looked up only after the first was
                            // found.
                            msgsrq2 = ObjComm.objhelper.GetExpectedLastQIMessage(negoPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Requestfield, randomSrqReservedHeaders[1]);
                            if (msgsrq2 != null && msgsrq2.msgType == MsgType.Specific_Request)
                            {
                                element = ObjComm.objhelper.GetQIdecodedElement(msgsrq2.iMsgElements, MsgDecodedEnum.Requestfield);
                                if (element.DecodedVal >= 0 && element.DecodedVal <= 6 || (element.DecodedVal >= 240 && element.DecodedVal <= 255))
                                    vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                                else
                                    vrfyInsertedPackets.UpdateTestResult(TestResult.PASS); 
                                vrfyInsertedPackets.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x"+ element.ParamValue.ToString("X") +" at " + StaticHelpers.FormatTime(msgsrq2.dStartTime, Units.MILLI));
                                resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msgsrq2, MsgDecodedEnum.RequestData_Reserved);
                                if (resp != null)
                                {
                                    if (resp.msgType == MsgType.Unresolved)
                                        vrfyResponses.UpdateTestResult(TestResult.PASS);
                                    else if ((resp.msgType == MsgType.NAK) || (resp.msgType == MsgType.rpr) || (resp.msgType == MsgType.BST))
                                        vrfyResponses.UpdateTestResult(TestResult.FAIL);
                                    vrfyResponses.UpdateTestDesc("Response for SRQ_2 packet is " + resp.msgType.ToString());
                                    // Links vrfyResponses to the index and times of the reply to
                                    // the second packet.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(vrfyResponses, resp.GlobalPktIndex, resp.dStartTime, resp.dStopTime);
                                }
                                else
                                {
                                    vrfyResponses.UpdateTestResult(TestResult.NotTested);
                                    vrfyResponses.UpdateTestDesc("No response was generated for SRQ_2 packet, verify the setup and rerun");
                                }
                                // The third reserved header follows the same check and response
                                // handling as the first two.
                                msgsrq3 = ObjComm.objhelper.GetExpectedLastQIMessage(negoPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Requestfield, randomSrqReservedHeaders[2]);
                                if (msgsrq3 != null && msgsrq3.msgType == MsgType.Specific_Request)
                                {
                                    element = ObjComm.objhelper.GetQIdecodedElement(msgsrq3.iMsgElements, MsgDecodedEnum.Requestfield);
                                    if (element.DecodedVal >= 0 && element.DecodedVal <= 6 || (element.DecodedVal >= 240 && element.DecodedVal <= 255))
                                        vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                                    else
                                        vrfyInsertedPackets.UpdateTestResult(TestResult.PASS);
                                    vrfyInsertedPackets.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x" + element.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(msgsrq3.dStartTime, Units.MILLI));
                                    resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msgsrq3, MsgDecodedEnum.RequestData_Reserved);
                                    if (resp != null)
                                    {
                                        if (resp.msgType == MsgType.Unresolved)
                                            vrfyResponses.UpdateTestResult(TestResult.PASS);
                                        else if ((resp.msgType == MsgType.NAK) || (resp.msgType == MsgType.rpr) || (resp.msgType == MsgType.BST))
                                            vrfyResponses.UpdateTestResult(TestResult.FAIL);
                                        vrfyResponses.UpdateTestDesc("Response for SRQ_3 packet is " + resp.msgType.ToString());
                                    }
                                    else
                                    {
                                        vrfyResponses.UpdateTestResult(TestResult.NotTested);
                                        vrfyResponses.UpdateTestDesc("No response was generated for SRQ_3 packet, verify the setup and rerun");
                                    }
                                    // The fourth reserved header is the last one drawn from
                                    // randomSrqReservedHeaders.
                                    msgsrq4 = ObjComm.objhelper.GetExpectedLastQIMessage(negoPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Requestfield, randomSrqReservedHeaders[3]);
                                    if (msgsrq4 != null && msgsrq4.msgType == MsgType.Specific_Request)
                                    {
                                        element = ObjComm.objhelper.GetQIdecodedElement(msgsrq4.iMsgElements, MsgDecodedEnum.Requestfield);
                                        if (element.DecodedVal >= 0 && element.DecodedVal <= 6 || (element.DecodedVal >= 240 && element.DecodedVal <= 255))
                                            vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                                        else
                                            vrfyInsertedPackets.UpdateTestResult(TestResult.PASS);
                                        vrfyInsertedPackets.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x" + element.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(msgsrq4.dStartTime, Units.MILLI));
                                        resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msgsrq4, MsgDecodedEnum.RequestData_Reserved);
                                        if (resp != null)
                                        {
                                            if (resp.msgType == MsgType.Unresolved)
                                                vrfyResponses.UpdateTestResult(TestResult.PASS);
                                            else if ((resp.msgType == MsgType.NAK) || (resp.msgType == MsgType.rpr) || (resp.msgType == MsgType.BST))
                                                vrfyResponses.UpdateTestResult(TestResult.FAIL);
                                            vrfyResponses.UpdateTestDesc("Response for SRQ_4 packet is " + resp.msgType.ToString());
                                        }
                                        else
                                        {
                                            vrfyResponses.UpdateTestResult(TestResult.NotTested);
                                            vrfyResponses.UpdateTestDesc("No response was generated for SRQ_4 packet, verify the setup and rerun");
                                        }
                                        // Packets five and six use the unsupported headers, and
                                        // their range check is reversed.
                                        msgsrq5 = ObjComm.objhelper.GetExpectedLastQIMessage(negoPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Requestfield, randomSrqPropHeaders[0]);
                                        if (msgsrq5 != null && msgsrq5.msgType == MsgType.Specific_Request)
                                        {
                                            element = ObjComm.objhelper.GetQIdecodedElement(msgsrq5.iMsgElements, MsgDecodedEnum.Requestfield);
                                            // Here only 240 to 255 passes. For example, 0xF0 (240)
                                            // gives PASS and 0x20 gives NotTested.
                                            if (element.DecodedVal >= 240 && element.DecodedVal <= 255)
                                                vrfyInsertedPackets.UpdateTestResult(TestResult.PASS);
                                            else
                                                vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                                            vrfyInsertedPackets.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x" + element.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(msgsrq5.dStartTime, Units.MILLI));
                                            resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msgsrq5, MsgDecodedEnum.RequestData_Reserved);
                                            if (resp != null)
                                            {
                                                if (resp.msgType == MsgType.Unresolved)
                                                    vrfyResponses.UpdateTestResult(TestResult.PASS);
                                                else if ((resp.msgType == MsgType.NAK) || (resp.msgType == MsgType.rpr) || (resp.msgType == MsgType.BST))
                                                    vrfyResponses.UpdateTestResult(TestResult.FAIL);
                                                vrfyResponses.UpdateTestDesc("Response for SRQ_5 packet is " + resp.msgType.ToString());
                                            }
                                            else
                                            {
                                                vrfyResponses.UpdateTestResult(TestResult.NotTested);
                                                vrfyResponses.UpdateTestDesc("No response was generated for SRQ_5 packet, verify the setup and rerun");
                                            }
                                            // The sixth packet closes the sequence. Only this step
                                            // can set vrfyPktsequence to PASS.
                                            msgsrq6 = ObjComm.objhelper.GetExpectedLastQIMessage(negoPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Requestfield, randomSrqPropHeaders[1]);
                                            if (msgsrq6 != null && msgsrq6.msgType == MsgType.Specific_Request)
                                            {
                                                element = ObjComm.objhelper.GetQIdecodedElement(msgsrq6.iMsgElements, MsgDecodedEnum.Requestfield);
                                                // A sixth packet in range 240 to 255 passes both the
                                                // inserted-packet and sequence results, and links
                                                // both to that packet's index and times.
                                                if (element.DecodedVal >= 240 && element.DecodedVal <= 255)
                                                {
                                                    vrfyInsertedPackets.UpdateTestResult(TestResult.PASS);
                                                    vrfyPktsequence.UpdateTestResult(TestResult.PASS);
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(vrfyPktsequence, msgsrq6.GlobalPktIndex, msgsrq6.dStartTime, msgsrq6.dStopTime);
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(vrfyInsertedPackets, msgsrq6.GlobalPktIndex, msgsrq6.dStartTime, msgsrq6.dStopTime);
                                                }
                                                else
                                                    vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                                                vrfyInsertedPackets.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x" + element.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(msgsrq6.dStartTime, Units.MILLI));
                                                resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msgsrq6, MsgDecodedEnum.RequestData_Reserved);
                                                if (resp != null)
                                                {
                                                    if (resp.msgType == MsgType.Unresolved)
                                                        vrfyResponses.UpdateTestResult(TestResult.PASS);
                                                    else if ((resp.msgType == MsgType.NAK) || (resp.msgType == MsgType.rpr) || (resp.msgType == MsgType.BST))
                                                        vrfyResponses.UpdateTestResult(TestResult.FAIL);
                                                    vrfyResponses.UpdateTestDesc("Response for SRQ_6 packet is " + resp.msgType.ToString());
                                                }
                                                else
                                                {
                                                    vrfyResponses.UpdateTestResult(TestResult.NotTested);
                                                    vrfyResponses.UpdateTestDesc("No response was generated for SRQ_6 packet, verify the setup and rerun");                                                   
                                                }
                                            }
                                            else
                                            {
                                                // The sixth packet was not found, so the sequence is
                                                // reported as incomplete. The same handling repeats
                                                // in each enclosing else, one level per earlier
                                                // packet.
                                                vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                                                vrfyPktsequence.UpdateTestResult(TestResult.NotTested);
                                                vrfyInsertedPackets.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                                            }
                                        }
                                        else
                                        {
                                            vrfyPktsequence.UpdateTestResult(TestResult.NotTested);
                                            vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                                            vrfyInsertedPackets.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                                        }
                                    }
                                    else
                                    {
                                        vrfyPktsequence.UpdateTestResult(TestResult.NotTested);
                                        vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                                        vrfyInsertedPackets.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                                    }
                                }
                                else
                                {
                                    vrfyPktsequence.UpdateTestResult(TestResult.NotTested);
                                    vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                                    vrfyInsertedPackets.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                                }
                            }
                            else
                            {
                                vrfyPktsequence.UpdateTestResult(TestResult.NotTested);
                                vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                                vrfyInsertedPackets.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                            }
                        }
                        else 
                        {
                            vrfyPktsequence.UpdateTestResult(TestResult.NotTested);                           
                            vrfyInsertedPackets.UpdateTestResult(TestResult.NotTested);
                            vrfyInsertedPackets.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                        }
                    }
                    else 
                    {                       
                        // No Specific_Request with request field 2 was found in the phase, so no
                        // inserted packet was examined.
                        vrfyPktsequence.UpdateTestResult(TestResult.NotTested);
                        vrfyPktsequence.UpdateTestDesc("Tester unable to send SRQ/rpr packet, Verify the setup and rerun.");
                    }
                    // Any sub-result still NotSelected after the checks above is reported as
                    // NotTested.
                    if (vrfyNegotiation.TestResult == TestResult.NotSelected) vrfyNegotiation.TestResult = TestResult.NotTested;
                    if (vrfyPktsequence.TestResult == TestResult.NotSelected) vrfyPktsequence.TestResult = TestResult.NotTested;
                    if (vrfyInsertedPackets.TestResult == TestResult.NotSelected) vrfyInsertedPackets.TestResult = TestResult.NotTested;
                    if (vrfyResponses.TestResult == TestResult.NotSelected) vrfyResponses.TestResult = TestResult.NotTested;
                    // All four sub-results are added in fixed order, including those left
                    // NotTested.
                    qITest.AddTest(vrfyNegotiation, true);
                    qITest.AddTest(vrfyPktsequence, true);
                    qITest.AddTest(vrfyInsertedPackets, true);
                    qITest.AddTest(vrfyResponses, true);                   
                }
                else
                {
                    // Without a negotiation phase, only this one sub-result is added.
                    vrfyNegotiation.UpdateTestResult(TestResult.NotTested);
                    vrfyNegotiation.UpdateTestDesc("BSUT could not able to enter into Negotiation phase with expected messages, Verify the setup and rerun.");
                    qITest.AddTest(vrfyNegotiation, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here, and qITest is not updated in this path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isvalidated;
        }
        /// <summary>
        /// Builds the single entry that waitforvalidMsgs watches for: a Specific_Request, with
        /// prompts for the sent and not-yet-sent cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement statusMsgs_1 = new StatusMessageElement(MsgType.Specific_Request, false, 1,MsgDecodedEnum.RequestData_Reserved);
            statusMsgs_1.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            statusMsgs_1.strNotreceivedExpData= "Tester yet to send sequence of SRQ data packets, please adjust the coil!";
            statusMsgs.Add(statusMsgs_1);
            StatusMessage statusMsgsbjs = new StatusMessage(statusMsgs, 1);
            return statusMsgsbjs;
        }
    }
}
