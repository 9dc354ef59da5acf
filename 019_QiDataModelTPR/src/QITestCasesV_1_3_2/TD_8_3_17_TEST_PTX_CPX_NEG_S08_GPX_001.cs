/*
 * Runs and scores a Qi negotiation-phase case in which the tester answers a general capability
 * request with a guaranteed-power specific request, and then checks the base station's reply.
 * ExecuteTestcase sets up the parameter bytes and starts the case. It switches on the tester
 * option that negotiates guaranteed power from potential power, then prompts the operator, waits
 * for the AddStatusMsgs checklist, stores the trace and switches the option off again.
 * ValidateTest, run afterwards, reads the first stored trace and adds phase, inserted-packet and
 * response sub-results to the case's result object.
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
    class TD_8_3_17_TEST_PTX_CPX_NEG_S08_GPX_001 : iTestCase//TD    TD_8_3_17_TEST_PTX_CPX_NEG_S08_GPX_001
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
        public TD_8_3_17_TEST_PTX_CPX_NEG_S08_GPX_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// When the case is not selected, only Start_Service and Stop_Service run and nothing is
        /// stored for validation.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            //start the service
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected == true)
            {


                List<byte> parameters = new List<byte>();
                parameters = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Guraranteed_power_srqgp);

                // Appended directly after the bytes EnumDecodeV_1_3 returns, so this one and the
                // next reach StartTestCase_V_1_3 in this order.
                parameters.Add(1);//set the Requested transfer
                parameters.Add(28);//multiple value of potential power
                //start test case with update test parameters,dont enter power transfer,stop test case after neg phase.
                ObjComm.StartTestCase_V_1_3(17, CoilType.TPR_1F, SectionID.UNKNOWN, false, true, parameters, false, -1, true, 0);
                // Turned on after the case starts and before the operator prompts, so it covers
                // the whole capture below.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);

                //Tell the user what to do
                ObjComm.Pol_UserInteractions(TestAction.Load_Starting_Point, CoilType.RouteToEliminate);
                // Both prompts come before the wait, and the snapshot stored afterwards is tagged
                // subtest1 for TPR_1F.
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil_To_Pass, CoilType.TPR_1F);
                //wait till all messages are received
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //add the data to the list for validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subtest1, CoilType.TPR_1F));

                // Switched off only after the trace has been stored, so the option stays active
                // for the whole wait.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(false);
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
        /// Checks a nested chain: negotiation phase found, then a General_Request with parameter
        /// 0x31, then the very next packet being an SRQ with sub type 1, then the reply. A level
        /// that fails adds only the sub-results reached so far.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                QITestResult qINegotiation_Phase = new QITestResult("TD_8_3_17 : Verify Negotiation Phase", 1);
                QITestResult qpacket_inserted = new QITestResult("TD_8_3_17 : Verify inserted SRQ/GP packet", 2);
                QITestResult qpacket_response = new QITestResult("TD_8_3_17 : Verify the Response of SRQ/GP packet", 3);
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
                        // Only the packet directly after the general request is considered.
                        QIMsg immediate_packet = ObjComm.objhelper.GetImmediateQImsg(negotiationPhase.qIMsgs, general_request_packet, true, MsgDecodedEnum.parameter);

                        if (immediate_packet != null && immediate_packet.msgType == MsgType.Specific_Request) // check the immediate packet to GRQ is SRQ or not
                        {
                            QIMsgElement sub_type = ObjComm.objhelper.GetQIdecodedElement(immediate_packet.iMsgElements, MsgDecodedEnum.parameter);

                            // Only the sub type is tested here, with no depth or polarity check as
                            // in the FSK case.
                            if (sub_type.DecodedVal == 1)// check here sub_type=0x01 only then packet is called SRQ/gp
                            {

                                specificrequest = immediate_packet;
                                // The SRQPower element's value and the start time in milliseconds
                                // go into the description.
                                QIMsgElement requested_load_power = ObjComm.objhelper.GetQIdecodedElement(specificrequest.iMsgElements, MsgDecodedEnum.SRQPower);
                                qpacket_inserted.UpdateTestDesc("Tester sent SRQ/gp data packet with Received power value is " + requested_load_power.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(specificrequest.dStartTime, Units.MILLI));



                                qpacket_inserted.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(specificrequest.dStartTime, Units.MILLI));

                                qpacket_inserted.UpdateTestResult(TestResult.을_PASSED);
                                qpacket_inserted.UpdateTestDesc("SRQ/gp is sent next immediate to GRQ/cap packet");

                                // After the PASSED mark, the same sub-result and the negotiation
                                // phase are handed to the helper's guaranteed-power check, so
                                // anything that check records lands on this sub-result.
                                ObjComm.objhelper.ValidateGuarenteedPowerNegotiatedtoPotentialPower(qpacket_inserted, negotiationPhase, true);

                            }
                            else
                            {
                                qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                                qpacket_inserted.UpdateTestDesc("SRQ/gp is not sent next immediate to GRQ/cap packet");
                            }

                            // The inserted-packet result is added in both the matching and the
                            // non-matching sub type cases.
                            qITest.AddTest(qpacket_inserted, true);

                        }

                        else
                        {

                            // The description names the actual message type when the next packet
                            // is not an SRQ.
                            if (immediate_packet != null)
                            {
                                qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                                qpacket_inserted.UpdateTestDesc("Tester sent " + immediate_packet.msgType.ToString() + " as next immediate to GRQ/cap packet");
                            }
                            else
                            {
                                qpacket_inserted.UpdateTestResult(TestResult.을_NOT_TESTED);
                                qpacket_inserted.UpdateTestDesc("unable to verify the immediate packet");
                            }
                            qITest.AddTest(qpacket_inserted, true);
                        }
                        // specificrequest is set only for an SRQ with sub type 1 directly after
                        // the general request.
                        if (specificrequest != null)
                        {

                            // The reply is searched for across the whole capture, not only the
                            // negotiation phase.
                            QIMsg specific_request_response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specificrequest, MsgDecodedEnum.CapabilityNegotiationtype);
                            if (specific_request_response != null)
                            {

                                // POWER_CURTAILMENT_REQUEST passes, and Renegotiate,
                                // GUARANTEED_POWER and POWER_CURTAILMENT_BROADCAST fail. Other
                                // reply types get a description and timing but no result here.
                                if (specific_request_response.msgType == MsgType.POWER_CURTAILMENT_REQUEST)
                                    qpacket_response.UpdateTestResult(TestResult.을_PASSED);
                                else if (specific_request_response.msgType == MsgType.Renegotiate || specific_request_response.msgType == MsgType.GUARANTEED_POWER || specific_request_response.msgType == MsgType.POWER_CURTAILMENT_BROADCAST)
                                    qpacket_response.UpdateTestResult(TestResult.을_FAILED);
                                qpacket_response.UpdateTestDesc("Response for SRQ/GP packet is " + specific_request_response.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qpacket_response, specific_request_response.GlobalPktIndex, specific_request_response.dStartTime, specific_request_response.dStopTime);


                            }
                            else
                            {
                                qpacket_response.UpdateTestResult(TestResult.을_NOT_TESTED);
                                qpacket_response.UpdateTestDesc("No response was generated for SRQ/GP packet, verify the setup and rerun");
                            }

                        }
                        else
                        {

                            // Unlike the FSK case, this note goes on the response result, which is
                            // then added below.
                            qpacket_response.UpdateTestDesc("Tester unable to send SRQ/GP packet ,Verify the setup and rerun");
                            qpacket_response.UpdateTestResult(TestResult.을_NOT_TESTED);


                        }

                        // The response sub-result is added whenever the general request was found.
                        qITest.AddTest(qpacket_response, true);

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
                    qINegotiation_Phase.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packets," + "Verify the setup and rerun");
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
        /// Builds the three-entry checklist for waitforvalidMsgs, in order: Renegotiate,
        /// General_Request and Specific_Request, all keyed on CapabilityNegotiationtype. The count
        /// 3 passed to StatusMessage matches the three entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageses = new List<StatusMessageElement>();
            StatusMessageElement statusMessage1 = new StatusMessageElement(MsgType.Renegotiate, false, 1, MsgDecodedEnum.CapabilityNegotiationtype);
            statusMessage1.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            statusMessage1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            statusMessageses.Add(statusMessage1);

            StatusMessageElement statusMessage2 = new StatusMessageElement(MsgType.General_Request, false, 2, MsgDecodedEnum.CapabilityNegotiationtype);
            statusMessage2.strReceivedExpData = "Tester sent GRQ data packet.";
            statusMessage2.strNotreceivedExpData = "Tester yet to send GRQ data packet, please adjust the coil!";
            statusMessageses.Add(statusMessage2);
            StatusMessageElement statusMessage3 = new StatusMessageElement(MsgType.Specific_Request, false, 3, MsgDecodedEnum.CapabilityNegotiationtype);
            statusMessage3.strReceivedExpData = "Tester sent SRQ data packet.";
            statusMessage3.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            statusMessageses.Add(statusMessage3);


            return new StatusMessage(statusMessageses, 3);
        }
    }

}
