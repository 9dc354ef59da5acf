/*
 * Checks, from captured Qi traffic, that the BSUT enters the extended power negotiation phase,
 * that the tester's SRQ/pch packet passes verification, and that the BSUT answers the SRQ/en
 * packet with an AVAILABLE_RESPONSE. ExecuteTestcase starts the service, takes the operator
 * through the coil change and distance adjustment, and waits, bounded by the one-minute delay
 * parameter, for the SRQ/en status built by AddStatusMsgs. It then stores one QIvalidationhelper.
 * ValidateTest passes that helper to ValidateSubTest, which adds subtests numbered 2 to 4 to the
 * test result object, so ExecuteTestcase must run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Negotiation_Phase_Tests
{
    /// <summary>
    /// TPR-CPX_NEG/S10_ACK/007 : Extended Negotiation Phase Test Preconditions: P_AVAIL specified in the en data packet is equal to the tester-specified guaranteed power P_RX-MAX to negotiate.
    /// </summary>
    class TEST_PTX_CPX_NEG_S10_ACK_007 : TCExecutionAbstract
    {
        /// <summary>
        /// Both pre-checks do nothing: execution always proceeds, and validation is always reported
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
            // Only a selected test case captures messages. When it is not selected, the helper
            // list stays empty and ValidateTest marks the result BLANK.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(51, QIApplication.Coil_Type_TPR.Piece_Part, SectionID._9_2_3_1, false, true, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.CHANGE_COIL, Coil_Type_TPR.TX_v2_1, true, true, false);
                // The distance adjustment comes after the coil change so that power transfer is
                // reached on the TX coil before waiting for SRQ/en.
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_DISTNACE_TO_ACHIEVE_POWER_TRANSFER, QIApplication.Coil_Type_TPR.Piece_Part, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is stored, matching the index 0 read in ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), QIApplication.Coil_Type_TPR.Piece_Part));
            }
            // The service is stopped on every path, selected or not.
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
                // An empty capture always resets the result to BLANK here, even if it was PASS
                // before.
                testCase.TestResultObject.UpdateTestResult(TestResult.BLANK);
                testCase.TestResultObject.UpdateTestDesc(@"Could not capture complete messages, verify setup and re-run", -1);
            }
            return rt;
        }
        /// <summary>
        /// Each deeper subtest is checked only if the one before it succeeded in finding its
        /// packet, so a missing phase or packet leaves the later subtests unadded. The method
        /// returns rt, which is set once to false and not changed.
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
                // If an extended power control phase exists, the negotiation phase taken is the
                // one before its index. Otherwise a negotiation phase holding a MASTER_GROUP_ID
                // Specific_Request is searched for, first with the last flag true and then with it
                // false. When the true-flag search succeeds, it runs twice, once for the test and
                // once for the value.
                if (extended_qiPhasecontrol != null)
                    negotiation_qiphaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Extended_Power_Negotiation_Phase, extended_qiPhasecontrol.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Extended_Power_Negotiation_Phase, MsgType.Specific_Request, 0, MsgDecodedEnum.MASTER_GROUP_ID, true) != null)
                    negotiation_qiphaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Extended_Power_Negotiation_Phase, MsgType.Specific_Request, 0, MsgDecodedEnum.MASTER_GROUP_ID, true);
                else
                    negotiation_qiphaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_Extended_Power_Negotiation_Phase, MsgType.Specific_Request, 0, MsgDecodedEnum.MASTER_GROUP_ID, false);
                // if negotiation phase present
                if (negotiation_qiphaseControl != null)
                {
                    //Map the negotiation phase 
                    test_nagotiationphase.UpdateTestResult(TestResult.PASS);
                    // The negotiation subtest is marked PASS and added before any packets are
                    // looked at, so it stays PASS even if a later packet is missing.
                    qITest.AddTest(test_nagotiationphase, true);
                    // GEt the send srq/pch packet
                    QIMsg msg_srqpch = ObjComm.objhelper.GetExpectedLastQIMessage(negotiation_qiphaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.MASTER_GROUP_ID, 7);
                    if (msg_srqpch != null)
                    {
                        // VerifySpecificRequest_V2_1 sets the grade of subtest 3 from the packet,
                        // and the subtest is added whatever that grade is.
                        ObjComm.objhelper.VerifySpecificRequest_V2_1(test_srqpakcet_pcg, msg_srqpch, 7, 5, -1,-1, -1);
                        qITest.AddTest(test_srqpakcet_pcg, true);

                        // for sre/en and its response
                        QIMsg msg_srq_en = ObjComm.objhelper.GetExpectedLastQIMessage(negotiation_qiphaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.MASTER_GROUP_ID, 0);
                        if (msg_srq_en != null)
                        {
                            // Looks up the BSUT's reply to the SRQ/en packet in the same phase.
                            // AVAILABLE_RESPONSE gives PASS, any other reply type gives FAIL, and
                            // no reply gives BLANK.
                            QIMsg qi_extended_rqests = ObjComm.objhelper.GetQImessageResponse(negotiation_qiphaseControl.qIMsgs, msg_srq_en, MsgDecodedEnum.NONE);
                            if (qi_extended_rqests != null)
                            {
                                // if BSUT send AVL_RES
                                if (qi_extended_rqests.msgType == MsgType.AVAILABLE_RESPONSE)
                                    test_srqpakcet_en.UpdateTestResult(TestResult.PASS);
                                else
                                    test_srqpakcet_en.UpdateTestResult(TestResult.FAIL);
                                // Subtest 4 points at the reply packet's index and timing, not at
                                // the SRQ/en packet.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(test_srqpakcet_en, qi_extended_rqests.GlobalPktIndex, qi_extended_rqests.dStartTime, qi_extended_rqests.dStopTime);
                                test_srqpakcet_en.UpdateTestDesc($"Response obtained for SRQen data packet is {qi_extended_rqests.msgType}", -1);
                            }
                            else
                            {
                                test_srqpakcet_en.UpdateTestResult(TestResult.BLANK);
                                test_srqpakcet_en.UpdateTestDesc($"No response obtained for SRQ/en data packet",-1);
                            }
                            // Subtest 4 is added on both the reply and no-reply branches.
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
                        // Without SRQ/pch the SRQ/en check never runs, so subtest 4 is not added.
                        test_srqpakcet_pcg.UpdateTestResult(TestResult.BLANK);
                        test_srqpakcet_pcg.UpdateTestDesc($"Tester failed to send SRQ/pch data packet", -1);
                        qITest.AddTest(test_srqpakcet_pcg, true);
                    }
                }
                else
                {
                    // With no negotiation phase found, only subtest 2 is added, as BLANK.
                    test_nagotiationphase.UpdateTestResult(TestResult.BLANK);
                    test_nagotiationphase.UpdateTestDesc($"BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.", -1);
                    qITest.AddTest(test_nagotiationphase, true);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged under the ValidateTest() label. Subtests added before the
                // exception stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return rt;
        }
        /// <summary>
        /// Builds the single status the capture wait watches for, one SPECIFIC_REQUEST_EN packet,
        /// with the prompt to adjust the coil shown while it is missing.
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
