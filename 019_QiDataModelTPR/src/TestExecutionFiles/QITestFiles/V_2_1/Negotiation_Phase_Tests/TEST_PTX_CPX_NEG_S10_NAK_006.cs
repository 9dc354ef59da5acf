/*
 * Checks, from captured Qi traffic, that the BSUT enters the extended power negotiation phase,
 * that the tester's SRQ/pch packet passes verification, and that the SRQ/en packet is refused with
 * a NEG_ACKNOWLEDGMENT. ExecuteTestcase starts the service, takes the operator through the coil
 * change and distance adjustment, and waits for the SRQ/en status from AddStatusMsgs before
 * storing one QIvalidationhelper. ValidateTest hands that helper to ValidateSubTest, which adds
 * subtests 2 to 4 to the test result object, so ExecuteTestcase must run first on the same
 * instance. The flow matches TEST_PTX_CPX_NEG_S10_ACK_007 except for the reply it expects and the
 * test number passed to StartTestCase_V_1_3.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Negotiation_Phase_Tests
{
    /// <summary>
    /// Extended Negotiation Phase Test
    /// Preconditions
    /// P_AVAIL specified in the en data packet is equal to the tester-specified maximum extended power P_RX-MAX-EXT to negotiate.
    /// </summary>
    class TEST_PTX_CPX_NEG_S10_NAK_006 : TCExecutionAbstract
    {
        /// <summary>
        /// Both pre-checks are empty: nothing blocks execution, and validation is always reported
        /// as ready.
        /// </summary>
        public override void PreExecutionCheck()
        {
            return;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool rt = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            // Messages are captured only for a selected test case. Otherwise qIvalidationhelpers
            // stays empty and ValidateTest reports BLANK.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(52, Coil_Type_TPR.Piece_Part, SectionID._9_2_3_1, false, true, null, false, -1, true, 0, false, false, -1);
                // The coil change must come before the distance adjustment, which then brings the
                // Piece_Part setup into power transfer.
                ObjComm.Pol_UserInteractions(TestAction.CHANGE_COIL, Coil_Type_TPR.TX_v2_1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_DISTNACE_TO_ACHIEVE_POWER_TRANSFER, QIApplication.Coil_Type_TPR.Piece_Part, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is stored per run, which is the index 0 that ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), Coil_Type_TPR.Piece_Part));
            }
            // The service is stopped on every path.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);
            return rt;
        }
        public override bool ValidateTest()
        {
            bool rt = false;
            if (qIvalidationhelpers.Count > 0)
            {
                rt = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No captured helper always gives BLANK, whatever the result was before.
                testCase.TestResultObject.UpdateTestResult(TestResult.BLANK);
                testCase.TestResultObject.UpdateTestDesc(@"Could not capture complete messages, verify setup and re-run", -1);
            }
            return rt;
        }
        /// <summary>
        /// The subtests nest: the negotiation phase (2) gates the SRQ/pch check (3), and that gates
        /// the SRQ/en reply check (4). A missing earlier item leaves the later subtests unadded. rt
        /// is set to false and returned unchanged.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rt = false;
            try
            {
                
                // tescase Result to check the Nagotiation phase 
                QITestResult test_nagotiationphase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Negotiation Phase", 2);
                // tescase Result to check the srq/pch packet present
                QITestResult test_srqpakcet_pcg = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/pch data packet", 3);
               //tescase Result to check the response of the en data packet
                QITestResult test_srqpakcet_en = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : verify SRQ/en data packet and its response", 4);
                QIPhaseControl negotiation_qiphaseControl = null;
                // GEt the Extended control phase index;
                QIPhaseControl extended_qiPhasecontrol = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Extended_Power_Control_Phase, 0, 0, 0);
                // The negotiation phase is taken as the one before an extended power control phase
                // when one exists. Failing that, it is searched for by a MASTER_GROUP_ID
                // Specific_Request, trying the last flag true and then false. A successful
                // true-flag search is evaluated twice.
                if(extended_qiPhasecontrol!=null)
                     negotiation_qiphaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Extended_Power_Negotiation_Phase, extended_qiPhasecontrol.index);
                else if(ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Extended_Power_Negotiation_Phase, MsgType.Specific_Request, 0, MsgDecodedEnum.MASTER_GROUP_ID, true) != null)
                    negotiation_qiphaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Extended_Power_Negotiation_Phase, MsgType.Specific_Request, 0, MsgDecodedEnum.MASTER_GROUP_ID, true);
                else
                    negotiation_qiphaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Extended_Power_Negotiation_Phase, MsgType.Specific_Request, 0, MsgDecodedEnum.MASTER_GROUP_ID, false);
               // if negotiation phase present
                if (negotiation_qiphaseControl != null)
                {
                    //Map the negotiation phase 
                    test_nagotiationphase.UpdateTestResult(TestResult.PASS);
                    // Subtest 2 is recorded as PASS as soon as the phase is found, before any
                    // packet checks.
                    qITest.AddTest(test_nagotiationphase, true);
                    // GEt the send srq/pch packet
                    QIMsg msg_srqpch= ObjComm.objhelper.GetExpectedLastQIMessage(negotiation_qiphaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.MASTER_GROUP_ID, 7);
                    if (msg_srqpch != null)
                    {
                        // Subtest 3 is graded inside VerifySpecificRequest_V2_1 and added whatever
                        // its outcome.
                        ObjComm.objhelper.VerifySpecificRequest_V2_1(test_srqpakcet_pcg, msg_srqpch, 7,5,-1,-1,-1);
                        qITest.AddTest(test_srqpakcet_pcg, true);

                        // for sre/en and its response
                        QIMsg msg_srq_en = ObjComm.objhelper.GetExpectedLastQIMessage(negotiation_qiphaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.MASTER_GROUP_ID, 0);
                        if (msg_srq_en != null)
                        {
                            // Looks up the BSUT's reply to SRQ/en. Only NEG_ACKNOWLEDGMENT passes,
                            // any other reply type, including an acceptance, fails, and no reply
                            // gives BLANK.
                            QIMsg qi_extended_rqests = ObjComm.objhelper.GetQImessageResponse(negotiation_qiphaseControl.qIMsgs, msg_srq_en, MsgDecodedEnum.NONE);
                            if (qi_extended_rqests != null)
                            {
                                // if BSUT send NAK for extended power
                                if (qi_extended_rqests.msgType != MsgType.NEG_ACKNOWLEDGMENT)
                                    test_srqpakcet_en.UpdateTestResult(TestResult.FAIL);
                                else
                                    test_srqpakcet_en.UpdateTestResult(TestResult.PASS);
                                // Timing and index come from the reply packet, so the subtest
                                // points at the BSUT's answer.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_srqpakcet_en, qi_extended_rqests.GlobalPktIndex, qi_extended_rqests.dStartTime, qi_extended_rqests.dStopTime);
                                test_srqpakcet_en.UpdateTestDesc($"Response obtained for SRQ/en data packet is {qi_extended_rqests.msgType}", -1);
                            }
                            else
                            {
                                test_srqpakcet_en.UpdateTestResult(TestResult.BLANK);
                                test_srqpakcet_en.UpdateTestDesc($"No response obtained for SRQ/en data packet",-1);
                            }
                            // Subtest 4 is added whether or not a reply was found.
                            qITest.AddTest(test_srqpakcet_en, true);
                        }
                        else
                        {
                            test_srqpakcet_en.UpdateTestResult(TestResult.BLANK);
                            test_srqpakcet_en.UpdateTestDesc($"Tester failed to send SRQ/en data packet", -1);
                            qITest.AddTest(test_srqpakcet_en, true);
                        }
                    }
                    else
                    {
                        // A missing SRQ/pch ends the checks, so subtest 4 is never created in the
                        // result.
                        test_srqpakcet_pcg.UpdateTestResult(TestResult.BLANK);
                        test_srqpakcet_pcg.UpdateTestDesc($"Tester failed to send SRQ/pch data packet",-1);
                        qITest.AddTest(test_srqpakcet_pcg, true);
                    }
                }
                else
                {
                    // No negotiation phase found means only subtest 2 is added, as BLANK.
                    test_nagotiationphase.UpdateTestResult(TestResult.BLANK);
                    test_nagotiationphase.UpdateTestDesc($"BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.",-1);
                    qITest.AddTest(test_nagotiationphase, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id under the ValidateTest() label, and any
                // subtests already added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return rt;
        }
        /// <summary>
        /// Builds the one status the wait in ExecuteTestcase needs, a SPECIFIC_REQUEST_EN packet,
        /// with the prompt to adjust the coil shown until it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement ele = new StatusMessageElement(MsgType.SPECIFIC_REQUEST_EN, false, 1, MsgDecodedEnum.NONE);
            ele.strReceivedExpData = $"Tester sent SRQ/en data packet.";
            ele.strNotreceivedExpData = $@"Tester yet to send SRQ/en data packet, please adjust the coil!";
            elements.Add(ele);
            return new StatusMessage(elements, 1);
        }
    }

}
