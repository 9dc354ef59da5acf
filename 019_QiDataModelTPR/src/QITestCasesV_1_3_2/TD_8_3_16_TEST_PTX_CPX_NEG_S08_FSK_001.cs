/*
 * Runs and scores a Qi negotiation-phase case in which the tester sends a specific request with
 * FSK fields, and then checks how the base station answers it. ExecuteTestcase starts the tester
 * service and starts the case with extra parameter bytes. It then prompts the operator to place
 * the coil, waits for the messages listed by AddStatusMsgs and stores the captured trace in
 * qIvalidationhelpers. ValidateTest reads that stored trace afterwards and adds up to three
 * numbered sub-results to the case's result object: phase entered, inserted packet and response.
 * testCase must be assigned before either method runs, because both read TestId and
 * TestResultObject from it.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Holds three pieces of state shared by both entry points: the tester link, the case details
    /// and the list of captured traces.
    /// </summary>
    class TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_001 : iTestCase//TD    TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_001
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one entry here on each selected run, but validation reads only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Fetches the shared comm object from GetTesterCommCfgObject and starts with an empty
        /// trace list, so ValidateTest can test Count directly.
        /// </summary>
        public TD_8_3_16_TEST_PTX_CPX_NEG_S08_FSK_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Everything runs between Start_Service and Stop_Service for the same TestId. When the
        /// case is not selected, only those two calls happen and no trace is stored, so a later
        /// ValidateTest reports NOT_TESTED.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            //start the service
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> parameters = new List<byte>();
                // The empty list built on the line above is replaced by the list EnumDecodeV_1_3
                // returns, and the next two bytes are appended to that returned list.
                parameters = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Guraranteed_power_srqgp);
                // 3 is appended first and 1 second, so their order is the order
                // StartTestCase_V_1_3 receives them. The same two values reappear in validation as
                // the expected sub type (3) and depth (1).
                parameters.Add(3);
                parameters.Add(1);
                //start test case with update test parameters,dont enter power transfer,stop test case after neg phase.
                ObjComm.StartTestCase_V_1_3(16, CoilType.TPR_1F, SectionID.UNKNOWN, false, true, parameters, false, -1, true, 0);

                //Tell the user what to do
                ObjComm.Pol_UserInteractions(TestAction.Load_Starting_Point, CoilType.RouteToEliminate);
                // The starting-point prompt with RouteToEliminate comes before this coil prompt.
                // After both prompts, waitforvalidMsgs uses the checklist from AddStatusMsgs, and
                // the Getupdatedmsgs snapshot is wrapped as subtest1 for TPR_1F.
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil_To_Pass, CoilType.TPR_1F);
                //Sent request packet and waiting for response with time

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //add the data to the list for validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subtest1, CoilType.TPR_1F));

            }
            // Runs whether or not the case was selected, so the service started above is always
            // stopped.
            ObjComm.Stop_Service(testCase.TestId);
            return bResult;
        }


        /// <summary>
        /// Must follow ExecuteTestcase, since it needs at least one captured trace.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first stored trace is validated, even if ExecuteTestcase ran more than
                // once.
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the sub-results have been added, the case's current overall TestResult is
                // passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // An empty list means ExecuteTestcase was not called or the case was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.을_NOT_TESTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }

            return bResult;
        }
        /// <summary>
        /// Checks a nested chain: negotiation phase found, then an anchor request with parameter
        /// 0x02, then the very next packet being an SRQ with sub type 3, polarity 0 and depth 1,
        /// then the reply to it. A level that fails marks its own sub-result NOT_TESTED with a
        /// reason, and the deeper sub-results are never added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                QITestResult qINegotiation_Phase = new QITestResult("TD_8_3_16 : Verify Negotiation Phase", 1);
                QITestResult qpacket_inserted = new QITestResult("TD_8_3_16 : Verify inserted SRQ/FSK packet", 2);
                QITestResult qpacket_response = new QITestResult("TD_8_3_16 : Verify the Response of SRQ/FSK packet", 3);
                QIPhaseControl negotiationPhase = null;
                // Finds the negotiation phase in the captured phases that holds a
                // Specific_Request, keyed on FSK_srq_depth. A null result means no such phase was
                // captured.
                negotiationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 1, MsgDecodedEnum.FSK_srq_depth);

                if (negotiationPhase != null) // entered into negotiation phase
                {
                    qINegotiation_Phase.UpdateTestResult(TestResult.을_PASSED);
                    qITest.AddTest(qINegotiation_Phase, true);

                    QIMsg general_request_packet = null;
                    QIMsg specificrequest = null;
                    // The anchor is a Specific_Request in the phase whose decoded parameter is
                    // 0x02. The descriptions below call it SRQ/rpr.
                    general_request_packet = ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.parameter, 0x02);// check here SRQ/ Request type should be 0x02
                    if (general_request_packet != null)
                    {
                        // Only the packet directly after the anchor is considered, so an FSK
                        // request placed any later is not accepted.
                        QIMsg immediate_packet = ObjComm.objhelper.GetImmediateQImsg(negotiationPhase.qIMsgs, general_request_packet, true, MsgDecodedEnum.parameter);

                        if (immediate_packet != null && immediate_packet.msgType == MsgType.Specific_Request) // check the immediate packet to SRQ/FSK packet is SRQ or not
                        {
                            // All three fields are read from the same packet: the parameter
                            // element gives the sub type, and separate elements give depth and
                            // polarity.
                            QIMsgElement sub_type = ObjComm.objhelper.GetQIdecodedElement(immediate_packet.iMsgElements, MsgDecodedEnum.parameter);
                            QIMsgElement depth = ObjComm.objhelper.GetQIdecodedElement(immediate_packet.iMsgElements, MsgDecodedEnum.FSK_srq_depth);
                            QIMsgElement polarity = ObjComm.objhelper.GetQIdecodedElement(immediate_packet.iMsgElements, MsgDecodedEnum.FSK_srq_polarity);

                            //srq sub type=0x03 and polarity =0,depth=1 then packet is called SRQ/FSK
                            if (sub_type.DecodedVal == 3)// check here sub_type=0x03 only then packet is called SRQ/FSK
                            {
                                // With sub type 3, polarity 0 and depth 1, the packet is accepted
                                // and marked PASSED. If the sub type is 3 but polarity or depth
                                // differ, no result is set here and specificrequest stays null, so
                                // the missing-packet branch below marks it NOT_TESTED.
                                if (polarity.ParamValue == 0 && depth.ParamValue == 1)
                                {
                                    specificrequest = immediate_packet;
                                    qpacket_inserted.UpdateTestResult(TestResult.을_PASSED);

                                    // Three descriptions are appended in turn (polarity, depth,
                                    // sub type), each stamped with the packet's start time in
                                    // milliseconds.
                                    QIMsgElement fsk_point1 = ObjComm.objhelper.GetQIdecodedElement(immediate_packet.iMsgElements, MsgDecodedEnum.FSK_srq_polarity);
                                    qpacket_inserted.UpdateTestDesc("Tester sent SRQ/fsk data packet with polarity field is " + fsk_point1.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(specificrequest.dStartTime, Units.MILLI));
                                    QIMsgElement fsk_point2 = ObjComm.objhelper.GetQIdecodedElement(immediate_packet.iMsgElements, MsgDecodedEnum.FSK_srq_depth);
                                    qpacket_inserted.UpdateTestDesc("Tester sent SRQ/fsk data packet with depth field is " + fsk_point2.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(specificrequest.dStartTime, Units.MILLI));

                                    QIMsgElement sub_type2 = ObjComm.objhelper.GetQIdecodedElement(specificrequest.iMsgElements, MsgDecodedEnum.parameter);
                                    qpacket_inserted.UpdateTestDesc("Tester sent SRQ/FSK data packet is " + sub_type2.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(specificrequest.dStartTime, Units.MILLI));

                                    qpacket_inserted.UpdateTestDesc("SRQ/fsk is sent next immediate to SRQ/rpr packet");
                                    // Links this sub-result to the packet's global index and its
                                    // start and stop times.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qpacket_inserted, specificrequest.GlobalPktIndex, specificrequest.dStartTime, specificrequest.dStopTime);
                                }
                            }
                            else
                            {
                                // Reached when the packet after the anchor is an SRQ whose sub
                                // type is not 3.
                                qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                                qpacket_inserted.UpdateTestDesc("SRQ/fsk is not sent next immediate to SRQ/rpr packet");
                            }
                        }

                        else
                        {
                            // The next packet exists but is not an SRQ, so the description names
                            // the type actually sent.
                            if (immediate_packet != null)
                            {
                                qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                                qpacket_inserted.UpdateTestDesc("Tester sent " + immediate_packet.msgType.ToString() + " as next immediate packet to SRQ/rpr packet");
                            }
                            else
                            {
                                qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                                qpacket_inserted.UpdateTestDesc("unable to verify the immediate packet");
                            }

                        }

                        if (specificrequest != null)
                        {

                            // The reply is searched for in the whole capture
                            // (qIvalidationhelper.qIMsgs), not only in the negotiation phase.
                            QIMsg specific_request_response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specificrequest, MsgDecodedEnum.CapabilityNegotiationtype);
                            if (specific_request_response != null)
                            {

                                // POWER_CURTAILMENT_REQUEST passes, and Renegotiate,
                                // GUARANTEED_POWER and POWER_CURTAILMENT_BROADCAST fail. Any other
                                // reply type gets only the description and timing, with no result
                                // set here.
                                if (specific_request_response.msgType == MsgType.POWER_CURTAILMENT_REQUEST)
                                    qpacket_response.UpdateTestResult(TestResult.을_PASSED);
                                else if (specific_request_response.msgType == MsgType.Renegotiate || specific_request_response.msgType == MsgType.GUARANTEED_POWER || specific_request_response.msgType == MsgType.POWER_CURTAILMENT_BROADCAST)
                                    qpacket_response.UpdateTestResult(TestResult.을_FAILED);
                                qpacket_response.UpdateTestDesc("Response for SRQ/FSK packet is " + specific_request_response.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qpacket_response, specific_request_response.GlobalPktIndex, specific_request_response.dStartTime, specific_request_response.dStopTime);



                            }
                            else
                            {
                                qpacket_response.UpdateTestResult(TestResult.을_NOT_TESTED);
                                qpacket_response.UpdateTestDesc("No response was generated for SRQ/FSK packet, verify the setup and rerun");
                            }

                        }
                        else
                        {

                            // When no FSK request was accepted, the note goes on the
                            // inserted-packet result, and the response result gets no status of
                            // its own.
                            qpacket_inserted.UpdateTestDesc("Tester unable to send SRQ/FSK packet ,Verify the setup and rerun");
                            qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);


                        }

                        // Both sub-results are added together here, whichever branch above ran.
                        qITest.AddTest(qpacket_inserted, true);
                        qITest.AddTest(qpacket_response, true);





                    }

                    else
                    {
                        // Without the 0x02 anchor, only the inserted-packet result is added.
                        qpacket_inserted.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                        qITest.AddTest(qpacket_inserted, true);

                    }
                }

                else  //validation for case not entered into neg.phase
                {
                    // Without a matching phase, only the phase result is added.
                    qINegotiation_Phase.UpdateTestDesc("Tester unable to send SRQ/FSK data packet, Verify the setup and rerun");
                    qINegotiation_Phase.UpdateTestResult(TestResult.을_NOT_TESTED);
                    qITest.AddTest(qINegotiation_Phase, true);

                }


            }
            catch (Exception ex)
            {
                // Any exception is logged with the TestId and ends validation. Sub-results already
                // added to qITest stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FULL, testCase.TestId + " --> ValidateTest()" + ex);


            }


            return bResult;
        }


        /// <summary>
        /// Builds the checklist that waitforvalidMsgs watches: Renegotiate as entry 1 and
        /// Specific_Request as entry 2, both keyed on CapabilityNegotiationtype. Each entry carries
        /// a text for seen and one for not yet seen, and the count 2 passed to StatusMessage
        /// matches the two entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageses = new List<StatusMessageElement>();
            StatusMessageElement statusMessage1 = new StatusMessageElement(MsgType.Renegotiate, false, 1, MsgDecodedEnum.CapabilityNegotiationtype);
            statusMessage1.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            statusMessage1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            statusMessageses.Add(statusMessage1);
            StatusMessageElement statusMessage2 = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.CapabilityNegotiationtype);
            statusMessage2.strReceivedExpData = "Tester sent SRQ data packet.";
            statusMessage2.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            statusMessageses.Add(statusMessage2);

            return new StatusMessage(statusMessageses, 2);
        }
    }

}
