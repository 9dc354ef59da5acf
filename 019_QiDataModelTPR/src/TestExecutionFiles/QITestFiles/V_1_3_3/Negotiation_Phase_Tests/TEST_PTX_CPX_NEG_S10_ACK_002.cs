/*
 * Runs and scores a second negotiation-phase check with the verify coil, in which the tester's SRQ
 * chain repeats an fsk and a rep request before SRQ/en, and the device under test must answer
 * SRQ/en with an acknak-type packet. ExecuteTestcase starts test case 35, waits for the SRQ
 * traffic described by AddStatusMsgs and stores the capture as a QIvalidationhelper. ValidateTest
 * must run afterwards, and it scores only the first stored helper through ValidateSubTest.
 * ValidateSubTest finds the negotiation phase, walks an eight-packet chain in fixed order, and
 * adds the negotiation, sequence, request and response steps to the test result object.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S10_ACK_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets up the bench and captures the traffic to score. Start_Service and Stop_Service
        /// always run; when the test case is not selected nothing is captured and ValidateTest
        /// reports TC_N_E.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts test case 35 with the verify coil; apart from this number the setup
                // matches ACK_001.
                ObjComm.StartTestCase_V_1_3(35, CoilType.VERIFY_COIL);
                //Remove PRMT
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.PERM, true, true);
                //Place verify coil
                ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.VERIFY_COIL, true, true);
                // Waits on the SRQ traffic described by AddStatusMsgs so that the capture read on
                // the next line holds the messages from this wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the capture with the Normal subtest and verify-coil context; ValidateTest
                // uses only the helper at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType.VERIFY_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        /// <summary>
        /// With a stored helper, scores the first one and then passes the object's current
        /// TestResult back into UpdateTestResult after the steps have been added; with none, the
        /// whole test is TC_N_E.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TC_N_E);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        /// <summary>
        /// Builds the four step results, finds the negotiation phase and follows the SRQ chain link
        /// by link, each lookup anchored on the previous packet's iMsgInd. The first missing link
        /// stops the chain, marks Pktseqresult TC_N_E naming that request, and leaves srqenmsg
        /// null, so the response step is TC_N_E too. Exceptions are logged, and steps added before
        /// them remain on qITest.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QiDataResultsModel.QITestResult negoresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", (int)TestStep.StepNegoResult);
                QiDataResultsModel.QITestResult Pktseqresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", (int)TestStep.StepPacketSequence);
                QiDataResultsModel.QITestResult specReqresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Inserted Packet sequence", (int)TestStep.StepSpecReq);
                QiDataResultsModel.QITestResult responseresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of SRQ/en data packet", (int)TestStep.StepResponse);
                QIPhaseControl qIPhaseControlExpected = null;
                // Three tiers: the negotiation phase before a PHASE_EXCHANGE phase if one exists;
                // else a negotiation phase with an SRQ of decoded value 0, found by the lookup
                // with the true flag; else the same lookup without it. The second tier evaluates
                // that lookup twice with identical arguments.
                QIPhaseControl checkNegPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_EXCHANGE);
                if (checkNegPhase != null)
                    qIPhaseControlExpected = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, checkNegPhase.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.dt_p2h_srq, 0, MsgDecodedEnum.SRQ_FSK, true) != null)
                    qIPhaseControlExpected = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.dt_p2h_srq, 0, MsgDecodedEnum.SRQ_FSK, true);
                else
                    qIPhaseControlExpected = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.dt_p2h_srq, 0, MsgDecodedEnum.SRQ_FSK);//we should consider 1st negotiation only.
                // Null means no tier found a phase; the packet checks are skipped and only
                // negoresult is reported, as TC_N_E.
                if (qIPhaseControlExpected != null)
                {
                    // Passes and adds the negotiation step before any packet lookup, so it remains
                    // even if a later step throws.
                    negoresult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(negoresult);
                    List<QIMsg> qims = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq);
                    QIMsg srqfsksentmsg = null, srqgpsentmsg = null, srqrepmsg = null, srqrpmsg = null, srqrpr1msg = null, srqrepmsg_2 = null, srqfsksentmsg_2 = null, srqenmsg = null;
                    List<MsgType> listresponses = new List<MsgType>() { MsgType.dt_h2p_cmd_acknak, MsgType.dt_h2p_cmd_digresp, MsgType.dt_h2p_cmd_digresp_2, MsgType.dt_h2p_cmd_2048bit_respdata };

                    //Get all packets
                    srqfsksentmsg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 3);
                    // The first fsk (decoded value 3) is searched with no anchor; only this branch
                    // sets Pktseqresult to PASS, and any later miss downgrades it to TC_N_E.
                    if (srqfsksentmsg != null && srqfsksentmsg.msgType == MsgType.dt_p2h_srq)
                    {
                        Pktseqresult.UpdateTestResult(TestResult.PASS);
                        Pktseqresult.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(srqfsksentmsg.dStartTime, Units.MILLI));
                        // The first fsk is checked with 3, -1, 1, 0, while the repeated fsk below
                        // uses 3, -1, 0, 0, so the two fsk packets are held to different expected
                        // arguments.
                        ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqfsksentmsg, 3, -1, 1, 0);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Pktseqresult, srqfsksentmsg.GlobalPktIndex, srqfsksentmsg.dStartTime, srqfsksentmsg.dStopTime);
                        // Unlike ACK_001, the request step is also tied to the first SRQ's global
                        // index and timing.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(specReqresult, srqfsksentmsg.GlobalPktIndex, srqfsksentmsg.dStartTime, srqfsksentmsg.dStopTime);

                        // The chain runs fsk(3), gp(1), rep(5), rp(4), rpr(2), fsk(3), rep(5),
                        // en(0), each lookup taking the previous packet's iMsgInd. Example: if the
                        // second fsk is not found, the chain stops with "SRQ/fsk_2" TC_N_E,
                        // srqenmsg stays null and the response step is TC_N_E.
                        srqgpsentmsg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 1, srqfsksentmsg.iMsgInd);
                        if (srqgpsentmsg != null)
                        {
                            Pktseqresult.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(srqgpsentmsg.dStartTime, Units.MILLI));

                            ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqgpsentmsg, 1, -1, 10, -1);

                            srqrepmsg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 5, srqgpsentmsg.iMsgInd);
                            if (srqrepmsg != null)
                            {
                                Pktseqresult.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(srqrepmsg.dStartTime, Units.MILLI));

                                ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqrepmsg, 5, -1, 62, -1);

                                srqrpmsg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 4, srqrepmsg.iMsgInd);
                                if (srqrpmsg != null)
                                {
                                    Pktseqresult.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(srqrpmsg.dStartTime, Units.MILLI));

                                    ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqrpmsg, 4, -1, 10, -1);

                                    srqrpr1msg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 2, srqrpmsg.iMsgInd);
                                    if (srqrpr1msg != null)
                                    {
                                        Pktseqresult.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(srqrpr1msg.dStartTime, Units.MILLI));

                                        // The second fsk search is anchored on the rpr packet's
                                        // iMsgInd, which is what separates it from the unanchored
                                        // first fsk search.
                                        srqfsksentmsg_2 = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 3, srqrpr1msg.iMsgInd);
                                        if (srqfsksentmsg_2 != null)
                                        {
                                            Pktseqresult.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(srqfsksentmsg_2.dStartTime, Units.MILLI));
                                            ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqfsksentmsg_2, 3, -1, 0, 0);

                                            srqrepmsg_2 = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 5, srqfsksentmsg_2.iMsgInd);
                                            if (srqrepmsg_2 != null)
                                            {
                                                Pktseqresult.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(srqrepmsg_2.dStartTime, Units.MILLI));
                                                // The repeated rep is checked with 63 where the
                                                // first rep used 62; both values are passed through
                                                // as given.
                                                ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqrepmsg_2, 5, -1, 63, -1);

                                                srqenmsg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 0, srqrepmsg_2.iMsgInd);

                                                if (srqenmsg != null)
                                                {
                                                    Pktseqresult.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(srqenmsg.dStartTime, Units.MILLI));
                                                    // Here the full-sequence note goes on Pktseqresult,
                                                    // whereas ACK_001 puts it on negoresult.
                                                    Pktseqresult.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/fsk SRQ/rep SRQ/en ");
                                                    // SRQ/en is checked with 0, 1 here, against 0, 2 in
                                                    // ACK_001.
                                                    ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqenmsg, 0, 1, -1, -1);
                                                }
                                                else
                                                {
                                                    // A missing link gives TC_N_E with a rerun hint
                                                    // rather than FAIL; each earlier link follows the
                                                    // same pattern.
                                                    Pktseqresult.UpdateTestResult(TestResult.TC_N_E);
                                                    Pktseqresult.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
                                                }
                                            }
                                            else
                                            {
                                                Pktseqresult.UpdateTestResult(TestResult.TC_N_E);
                                                Pktseqresult.UpdateTestDesc("Tester unable to send SRQ/rep_2, Verify the setup and rerun");
                                            }
                                        }
                                        else
                                        {
                                            Pktseqresult.UpdateTestResult(TestResult.TC_N_E);
                                            Pktseqresult.UpdateTestDesc("Tester unable to send SRQ/fsk_2, Verify the setup and rerun");
                                        }

                                    }
                                    else
                                    {
                                        Pktseqresult.UpdateTestResult(TestResult.TC_N_E);
                                        Pktseqresult.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun");
                                    }
                                }
                                else
                                {
                                    Pktseqresult.UpdateTestResult(TestResult.TC_N_E);
                                    Pktseqresult.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun");
                                }
                            }
                            else
                            {
                                Pktseqresult.UpdateTestResult(TestResult.TC_N_E);
                                Pktseqresult.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");
                            }
                        }
                        else
                        {
                            Pktseqresult.UpdateTestResult(TestResult.TC_N_E);
                            Pktseqresult.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun");
                        }
                    }
                    else
                    {
                        Pktseqresult.UpdateTestResult(TestResult.TC_N_E);
                        Pktseqresult.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");
                    }
                    // Both steps are added whether the chain completed or not, so a partial chain
                    // still shows what was checked.
                    qITest.AddTest(Pktseqresult);
                    qITest.AddTest(specReqresult);

                    // srqenmsg is set only when all seven earlier links were found, so the
                    // response check needs the full chain.
                    if (srqenmsg != null)
                    {
                        // The reply is looked up in the whole capture (qIvalidationhelper.qIMsgs),
                        // not only the chosen phase, relative to the SRQ/en packet.
                        QIMsg qimRspData = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, srqenmsg, MsgDecodedEnum.FSK_Data_2048bit);
                        if (qimRspData != null)
                        {
                            // Only the reply's message type is compared: an acknak-type packet
                            // passes and any other type fails.
                            if (qimRspData.msgType == MsgType.dt_h2p_cmd_acknak)
                                responseresult.UpdateTestResult(TestResult.PASS);
                            else
                                responseresult.UpdateTestResult(TestResult.FAIL);
                            responseresult.UpdateTestDesc("Response obtained for SRQ/en data packet is " + qimRspData.msgType);
                        }
                        else
                        {
                            responseresult.UpdateTestResult(TestResult.TC_N_E);
                            responseresult.UpdateTestDesc("No Response obtained for SRQ/en data packet");
                        }
                        // Ties the response step to the SRQ/en packet's index and timing whether
                        // or not a reply was found.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(responseresult, srqenmsg.GlobalPktIndex, srqenmsg.dStartTime, srqenmsg.dStopTime);
                    }
                    else
                    {
                        // Without SRQ/en there is nothing to answer, so the step is TC_N_E rather
                        // than FAIL.
                        responseresult.UpdateTestDesc("Tester unable to send SRQ/en packet, Verify the setup and rerun");
                        responseresult.UpdateTestResult(TestResult.TC_N_E);
                    }
                    qITest.AddTest(responseresult);
                }
                else
                {
                    negoresult.UpdateTestResult(TestResult.TC_N_E);
                    negoresult.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.");

                    qITest.AddTest(negoresult);
                }
            }
            catch (Exception e)
            {
                // Logs the exception under the test ID; status is returned unchanged and the steps
                // already added stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugException, testCase.TestId + " --> ValidateTest()" + e);
            }
            return status;
        }
        /// <summary>
        /// To add status msgs
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Describes what ExecuteTestcase waits for: one element for an SRQ packet with decoded
            // value FSK_Data_2048bit, with the prompts shown when it is seen or still missing.
            List<StatusMessageElement> SME = new List<StatusMessageElement>();
            StatusMessageElement strSME = new StatusMessageElement(MsgType.dt_p2h_srq, false, 1, MsgDecodedEnum.FSK_Data_2048bit);
            strSME.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            strSME.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            SME.Add(strSME);
            return new StatusMessage(SME, 1);
        }
    }
}
