/*
 * Runs and scores a Qi negotiation-phase case that checks the guaranteed-power specific request
 * sent after a general capability request. It checks that the base station answers with
 * Renegotiate, and that the requested load power is derived from the power value in the base
 * station's capability reply. ExecuteTestcase starts the case with no extra parameter bytes,
 * prompts the operator, waits for the AddStatusMsgs checklist and stores the trace. ValidateTest,
 * run afterwards, reads the first stored trace and adds up to four numbered sub-results: phase,
 * inserted packet, response and load-power value.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Holds the tester link, the case details and the list of captured traces that both entry
    /// points share.
    /// </summary>
    class TD_8_3_18_TEST_PTX_CPX_NEG_S08_GPX_004 : iTestCase//TD    TD_8_3_18_TEST_PTX_CPX_NEG_S08_GPX_004
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One trace is appended per selected run, and only the first is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Gets the shared comm object and an empty trace list, so validation can test Count
        /// directly.
        /// </summary>
        public TD_8_3_18_TEST_PTX_CPX_NEG_S08_GPX_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// Passes null instead of a parameter list to StartTestCase_V_1_3. When the case is not
        /// selected, only Start_Service and Stop_Service run.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            //start the service
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                //start test case with update test parameters,dont enter power transfer,stop test case after neg phase.
                ObjComm.StartTestCase_V_1_3(18, CoilType.TPR_1F, SectionID.UNKNOWN, false, true, null, false, -1, true, 0);
                //Tell the user what to do
                ObjComm.Pol_UserInteractions(TestAction.Load_Starting_Point, CoilType.RouteToEliminate);
                // Both prompts come before the wait, and the Getupdatedmsgs snapshot is stored as
                // subtest1 for TPR_1F.
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil_To_Pass, CoilType.TPR_1F);
                //wait till all messages are received
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //add the data to the list for validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subtest1, CoilType.TPR_1F));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bResult;
        }


        /// <summary>
        /// Needs a trace stored by ExecuteTestcase, or it marks the case NOT_TESTED.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only index 0 is validated.
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The case's current overall result is passed back into UpdateTestResult after the
                // sub-results were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.을_NOT_TESTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }

            return bResult;
        }
        /// <summary>
        /// Adds one more level than the GP case. The general request with parameter 0x31 must be
        /// answered by a Power_Transmitter_Capability packet before the SRQ is examined, and that
        /// capability reply also supplies the reference value for the load-power check.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                QITestResult qINegotiation_Phase = new QITestResult("TD_8_3_18 : Verify Negotiation Phase", 1);
                QITestResult qpacket_inserted = new QITestResult("TD_8_3_18 : Verify inserted SRQ/GP packet", 2);
                QITestResult qpacket_response = new QITestResult("TD_8_3_18 : Verify the Response of SRQ/GP packet", 3);
                QITestResult qloadpower_size = new QITestResult("TD_8_3_18 : Verify the Negotiable Load power value", 4);
                QIPhaseControl negotiationPhase = null;
                // The phase lookup is keyed on the parameter element of a Specific_Request. Null
                // means no such phase was captured.
                negotiationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 1, MsgDecodedEnum.parameter);

                if (negotiationPhase != null) // entered into negotiation phase
                {
                    qINegotiation_Phase.UpdateTestResult(TestResult.을_PASSED);
                    qITest.AddTest(qINegotiation_Phase, true);

                    QIMsg general_request_packet = null;
                    QIMsg specificrequest = null;
                    general_request_packet = ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.parameter, 0x31);// check here GRQ packet Request type should be 0x31
                    if (general_request_packet != null)
                    {
                        // The reply to the general request is searched for only among the
                        // negotiation-phase messages.
                        QIMsg general_request_response = ObjComm.objhelper.GetQImessageResponse(negotiationPhase.qIMsgs, general_request_packet, MsgDecodedEnum.CapabilityNegotiationtype);// check here GRQ packet response

                        if (general_request_response != null && general_request_response.msgType == MsgType.Power_Transmitter_Capability)// check here PTC response type should be 0xFF31
                        {
                            // The packet directly after the general request, not after its reply,
                            // must be the SRQ.
                            QIMsg immediate_packet = ObjComm.objhelper.GetImmediateQImsg(negotiationPhase.qIMsgs, general_request_packet, true, MsgDecodedEnum.parameter);

                            if (immediate_packet != null && immediate_packet.msgType == MsgType.Specific_Request) // check the immediate packet to GRQ is SRQ or not
                            {
                                QIMsgElement sub_type = ObjComm.objhelper.GetQIdecodedElement(immediate_packet.iMsgElements, MsgDecodedEnum.parameter);

                                // Only sub type 1 is accepted, so specificrequest stays null for
                                // any other value.
                                if (sub_type.DecodedVal == 1)// check here sub_type=0x01 only then packet is called SRQ/gp
                                {

                                    specificrequest = immediate_packet;

                                    QIMsgElement requested_load_power = ObjComm.objhelper.GetQIdecodedElement(specificrequest.iMsgElements, MsgDecodedEnum.SRQPower);
                                    qpacket_inserted.UpdateTestResult(TestResult.을_PASSED);
                                    qpacket_inserted.UpdateTestDesc("Tester sent SRQ/gp data packet with Received power value is " + requested_load_power.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(specificrequest.dStartTime, Units.MILLI));
                                    qpacket_inserted.UpdateTestDesc("SRQ/gp is sent next immediate to GRQ/cap packet");
                                    // Links the sub-result to the SRQ's global index and its start
                                    // and stop times.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qpacket_inserted, specificrequest.GlobalPktIndex, specificrequest.dStartTime, specificrequest.dStopTime);

                                }
                                else
                                {
                                    qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                                    qpacket_inserted.UpdateTestDesc("SRQ/gp is not sent next immediate to GRQ/cap packet");
                                }



                            }
                            else
                            {
                                // Tells apart a next packet of another type, which is named in the
                                // description, from no next packet at all.
                                if(immediate_packet!=null)
                                {
                                    qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                                    qpacket_inserted.UpdateTestDesc("Tester sent " + immediate_packet.msgType.ToString() + " as next immediate to GRQ/cap packet");

                                }
                                else
                                {
                                    qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                                    qpacket_inserted.UpdateTestDesc("unable to verify the immediate packet");

                                }
                            }

                            // The inserted-packet result is added once the capability reply is
                            // confirmed, whatever the SRQ outcome.
                            qITest.AddTest(qpacket_inserted, true);




                            //check the response to SRQ/gp packet 
                            if (specificrequest != null)
                            {

                                // The reply to the SRQ is searched for across the whole capture
                                // rather than only the phase.
                                QIMsg specific_request_response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specificrequest, MsgDecodedEnum.CapabilityNegotiationtype);
                                if (specific_request_response != null)
                                {

                                    // Here Renegotiate passes, while GUARANTEED_POWER,
                                    // POWER_CURTAILMENT_REQUEST and POWER_CURTAILMENT_BROADCAST
                                    // fail, the reverse of the GP case. Other reply types get only
                                    // the description.
                                    if (specific_request_response.msgType == MsgType.Renegotiate)// response is renegotiate
                                        qpacket_response.UpdateTestResult(TestResult.을_PASSED);
                                    else if (specific_request_response.msgType == MsgType.GUARANTEED_POWER || specific_request_response.msgType == MsgType.POWER_CURTAILMENT_REQUEST || specific_request_response.msgType == MsgType.POWER_CURTAILMENT_BROADCAST)
                                        qpacket_response.UpdateTestResult(TestResult.을_FAILED);


                                    qpacket_response.UpdateTestDesc("Response for SRQ/GP packet is " + specific_request_response.msgType);
                                }
                                else
                                {
                                    qpacket_response.UpdateTestResult(TestResult.을_NOT_TESTED);
                                    qpacket_response.UpdateTestDesc("No response was generated for SRQ/GP packet, verify the setup and rerun");
                                }

                                // The response result is added only when an SRQ/gp was accepted.
                                qITest.AddTest(qpacket_response, true);
                            }
                            else
                            {

                                // When no SRQ/gp was accepted, this note is appended to the
                                // inserted-packet result and that result is passed to AddTest.
                                qpacket_inserted.UpdateTestDesc("Tester unable to send SRQ/GP packet ,Verify the setup and rerun");
                                qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                                qITest.AddTest(qpacket_inserted, true);


                            }




                            //Added for Guaranteed power negotiation validation
                            if (specificrequest != null)
                            {
                                // Both values are read with the SRQPower key, one from the SRQ and
                                // one from the capability reply, so the check compares like
                                // fields.
                                QIMsgElement srq_requestedpower = ObjComm.objhelper.GetQIdecodedElement(specificrequest.iMsgElements, MsgDecodedEnum.SRQPower);
                                QIMsgElement ptc_negotiablepower = ObjComm.objhelper.GetQIdecodedElement(general_request_response.iMsgElements, MsgDecodedEnum.SRQPower);

                                // The requested value must equal the capability value plus one,
                                // halved. For example, a capability value of 9 gives (9 + 1) / 2 =
                                // 5, so 5 passes. A mismatch is marked NOT_TESTED rather than
                                // FAILED.
                                if (srq_requestedpower.DecodedVal == ((ptc_negotiablepower.DecodedVal) + 1)/ 2)
                                {
                                    qloadpower_size.UpdateTestResult(TestResult.을_PASSED);
                                }
                                else
                                {
                                    qloadpower_size.UpdateTestResult(TestResult.을_NOT_TESTED); ;
                                }

                                // The capability value is reported multiplied by 0.5, so 9 appears
                                // as 4.5 next to the requested 5.
                                qloadpower_size.UpdateTestDesc("SRQ/gp Requested load power set to " + (srq_requestedpower.DecodedVal).ToString()
                                    + ", PTC Negotiable load power value is " + (ptc_negotiablepower.DecodedVal * 0.5));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qloadpower_size, specificrequest.GlobalPktIndex, specificrequest.dStartTime, specificrequest.dStopTime);


                                // The load-power result is added only when an SRQ/gp was accepted.
                                qITest.AddTest(qloadpower_size, true);
                            }
                        }
                        else
                        {
                            // Without a capability reply, none of the SRQ checks run and only the
                            // inserted-packet result is added.
                            qpacket_inserted.UpdateTestDesc("BSUT failed to send Power transmitter capability packet,Verify the set up and rerun");
                            qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                            qITest.AddTest(qpacket_inserted, true);
                        }
                    }
                    else
                    {
                        // Without a 0x31 general request, only the inserted-packet result is
                        // added.
                        qpacket_inserted.UpdateTestDesc("Tester unable to send General request packet,Verify the set up and rerun");
                        qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                        qITest.AddTest(qpacket_inserted, true);

                    }

                }
                else  //validation for case not entered into neg.phase
                {
                    // Without a matching phase, only the phase result is added.
                    qINegotiation_Phase.UpdateTestDesc("Could not find SRQ/gp packet");
                    qINegotiation_Phase.UpdateTestResult(TestResult.을_NOT_TESTED);
                    qITest.AddTest(qINegotiation_Phase, true);

                }


            }

            catch (Exception ex)
            {
                // Any exception is logged with the TestId. Sub-results already added stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FULL, testCase.TestId + " --> ValidateTest()" + ex);
            }



            return bResult;
        }

        /// <summary>
        /// Builds the checklist for waitforvalidMsgs: Power_Transmitter_Capability as entry 1 and
        /// Specific_Request as entry 2, both keyed on CapabilityNegotiationtype. The count 2 passed
        /// to StatusMessage matches the two entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageses = new List<StatusMessageElement>();
            StatusMessageElement statusMessage1 = new StatusMessageElement(MsgType.Power_Transmitter_Capability, false, 1, MsgDecodedEnum.CapabilityNegotiationtype);
            statusMessage1.strReceivedExpData = "BSUT sent PTC data packet.";
            statusMessage1.strNotreceivedExpData = "BSUT yet to send PTC data packet, please adjust the coil!";
            statusMessageses.Add(statusMessage1);
            StatusMessageElement statusMessage2 = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.CapabilityNegotiationtype);
            statusMessage2.strReceivedExpData = "Tester sent packet SRQ/gp data packet.";
            statusMessage2.strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!";
            statusMessageses.Add(statusMessage2);

            return new StatusMessage(statusMessageses, 2);
        }
    }

}
