/*
 * Runs and scores a negotiation-phase check in which, with the verify coil placed, the tester
 * sends a chain of SRQ packets and the device under test must answer the last one (SRQ/en) with an
 * acknak-type packet. ExecuteTestcase drives the bench through ObjComm, waits for the SRQ traffic
 * described by AddStatusMsgs, and stores the capture as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest must run after that, because it reads only the first stored
 * helper and hands it to ValidateSubTest. ValidateSubTest finds the negotiation phase, walks the
 * packet chain in a fixed order and adds its step results to the test result object.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S10_ACK_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets up the bench and captures the traffic that ValidateTest later scores. Start_Service
        /// and Stop_Service bracket the run even when the test case is not selected; in that case
        /// nothing is captured, qIvalidationhelpers stays empty and ValidateTest reports TC_N_E.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts test case 34 with the verify coil; ACK_002 runs the same flow with 35, so
                // this number is the difference between the two setups.
                ObjComm.StartTestCase_V_1_3(34, CoilType.VERIFY_COIL);
                //Remove PRMT
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.PERM, true, true);
                //Place verify coil
                ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.VERIFY_COIL, true, true);
                // Waits on the SRQ traffic described by AddStatusMsgs before the capture is read
                // on the next line, so the helper holds the messages seen during this wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the captured messages with the Normal subtest and verify-coil context; one
                // helper is appended on each selected run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType.VERIFY_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        /// <summary>
        /// With at least one helper, scores the first through ValidateSubTest and then passes the
        /// object's current TestResult back into UpdateTestResult once the step results have been
        /// added. With none, the whole test is TC_N_E with a rerun hint.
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
        /// Builds four step results named after the spec test ID, finds the negotiation phase, then
        /// checks the SRQ packets one after another. Each lookup after the first is anchored on the
        /// iMsgInd of the packet found before it, so a missing packet stops the chain there and
        /// marks the packet-sequence step TC_N_E, naming the first missing request. Exceptions are
        /// logged, and steps already added stay on qITest.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QiDataResultsModel.QITestResult negoresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", (int)TestStep.StepNegoResult);
                QiDataResultsModel.QITestResult Pktseqresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", (int)TestStep.StepPacketSequence);
                QiDataResultsModel.QITestResult specReqresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Inserted Packets ", (int)TestStep.StepSpecReq);
                QiDataResultsModel.QITestResult responseresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of SRQ/en data packet", (int)TestStep.StepResponse);

                if (QIHelper.QIAppmode == QIAppMode.QI_1_0_A_SYSTEM)
                {
                    negoresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", (int)TestStep.StepNegoResult);
                    Pktseqresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", (int)TestStep.StepPacketSequence);
                    specReqresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Inserted Packets ", (int)TestStep.StepSpecReq);
                    responseresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of SRQ/en data packet", (int)TestStep.StepResponse);
                }
                QIPhaseControl qIPhaseControlExpected = null;
                // Phase selection has three tiers: if a PHASE_EXCHANGE phase exists, the
                // negotiation phase before it (by its index) is used; otherwise a negotiation
                // phase holding an SRQ with decoded value 0 is looked up with the extra true flag;
                // otherwise the same lookup without the flag. Example: a capture with no exchange
                // phase but a match for the flagged lookup takes the second tier, which calls that
                // lookup twice with the same arguments.
                QIPhaseControl checkNegPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_EXCHANGE);
                if (checkNegPhase != null)
                    qIPhaseControlExpected = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, checkNegPhase.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.dt_p2h_srq, 0, MsgDecodedEnum.SRQ_FSK, true) != null)
                    qIPhaseControlExpected = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.dt_p2h_srq, 0, MsgDecodedEnum.SRQ_FSK, true);
                else
                    qIPhaseControlExpected = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.dt_p2h_srq, 0, MsgDecodedEnum.SRQ_FSK);//we should consider 1st negotiation only.
                // Null here means none of the three tiers found a phase, so every packet check is
                // skipped and only negoresult is reported, as TC_N_E.
                if (qIPhaseControlExpected != null)
                {
                    // The negotiation step passes as soon as a phase is found. It is added to
                    // qITest before the packet checks, so it stays even if an exception is thrown
                    // below.
                    negoresult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(negoresult);
                    List<QIMsg> qims = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq);
                    QIMsg srqfsksentmsg = null, srqgpsentmsg = null, srqrepmsg = null, srqrpmsg = null, srqrpr1msg = null, srqenmsg = null;
                    List<MsgType> listresponses = new List<MsgType>() { MsgType.dt_h2p_cmd_acknak, MsgType.dt_h2p_cmd_digresp, MsgType.dt_h2p_cmd_digresp_2, MsgType.dt_h2p_cmd_2048bit_respdata };

                    //Get all packets
                    srqfsksentmsg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 3);
                    // The first request (decoded value 3, reported as SRQ/fsk) is searched by
                    // value alone with no anchor; the msgType test repeats the type filter given
                    // to the lookup. Only here does Pktseqresult get PASS, so a later miss
                    // downgrades it to TC_N_E.
                    if (srqfsksentmsg != null && srqfsksentmsg.msgType == MsgType.dt_p2h_srq)
                    {
                        Pktseqresult.UpdateTestResult(TestResult.PASS);
                        Pktseqresult.UpdateTestDesc("Tester sent SRQ/fsk packet at " + StaticHelpers.FormatTime(srqfsksentmsg.dStartTime, Units.MILLI));
                        // Each found packet is passed with its own expected arguments into
                        // specReqresult, so that step gathers the checks for the whole chain; the
                        // SRQ/rpr packet is the one link with no such call.
                        ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqfsksentmsg, 3, -1, 0, 0);
                        // Ties the packet-sequence step to the first SRQ's global packet index and
                        // start/stop times; later packets in the chain only add description text.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Pktseqresult, srqfsksentmsg.GlobalPktIndex, srqfsksentmsg.dStartTime, srqfsksentmsg.dStopTime);

                        // The chain runs fsk(3), gp(1), rep(5), rp(4), rpr(2), en(0). Each search
                        // passes the previous packet's iMsgInd, and each step is reached only if
                        // the one before was found.
                        srqgpsentmsg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 1, srqfsksentmsg.iMsgInd);
                        if (srqgpsentmsg != null)
                        {
                            Pktseqresult.UpdateTestDesc("Tester sent SRQ/gp packet at " + StaticHelpers.FormatTime(srqgpsentmsg.dStartTime, Units.MILLI));
                            ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqgpsentmsg, 1, -1, 10, -1);

                            srqrepmsg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 5, srqgpsentmsg.iMsgInd);
                            if (srqrepmsg != null)
                            {
                                Pktseqresult.UpdateTestDesc("Tester sent SRQ/rep packet at " + StaticHelpers.FormatTime(srqrepmsg.dStartTime, Units.MILLI));
                                ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqrepmsg, 5, -1, 62, -1);

                                srqrpmsg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 4, srqrepmsg.iMsgInd);
                                if (srqrpmsg != null)
                                {
                                    Pktseqresult.UpdateTestDesc("Tester sent SRQ/rp packet at " + StaticHelpers.FormatTime(srqrpmsg.dStartTime, Units.MILLI));
                                    ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqrpmsg, 4, -1, 10, -1);

                                    srqrpr1msg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 2, srqrpmsg.iMsgInd);
                                    if (srqrpr1msg != null)
                                    {
                                        Pktseqresult.UpdateTestDesc("Tester sent SRQ/rpr packet at " + StaticHelpers.FormatTime(srqrpr1msg.dStartTime, Units.MILLI));

                                        // The chain ends with value 0 (SRQ/en); srqenmsg is set
                                        // only here, and that is what enables the response check
                                        // below.
                                        srqenmsg = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControlExpected.qIMsgs, MsgType.dt_p2h_srq, MsgDecodedEnum.SRQ_FSK, 0, srqrpr1msg.iMsgInd);

                                        if (srqenmsg != null)
                                        {
                                            Pktseqresult.UpdateTestDesc("Tester sent SRQ/en packet at " + StaticHelpers.FormatTime(srqenmsg.dStartTime, Units.MILLI));
                                            // The full-sequence note goes on negoresult, which was
                                            // already added to qITest above, not on Pktseqresult.
                                            negoresult.UpdateTestDesc("Tester sent expected packet sequence ie, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/en");
                                            ObjComm.objhelper.VerifySpecificRequest(specReqresult, srqenmsg, 0, 2, -1, -1);
                                        }
                                        else
                                        {
                                            // A missing link leaves Pktseqresult at TC_N_E rather
                                            // than FAIL, with a rerun hint; the same pattern
                                            // repeats for each earlier link.
                                            Pktseqresult.UpdateTestResult(TestResult.TC_N_E);
                                            Pktseqresult.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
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
                    // Both steps are added whether or not the chain completed, so a partial chain
                    // still shows which requests were checked.
                    qITest.AddTest(Pktseqresult);
                    qITest.AddTest(specReqresult);

                    // srqenmsg is non-null only if all five earlier links were found, so the
                    // response check depends on the whole chain.
                    if (srqenmsg != null)
                    {
                        // The reply is searched in the full capture (qIvalidationhelper.qIMsgs),
                        // not only in the chosen phase, relative to the SRQ/en packet.
                        QIMsg qimRspData = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, srqenmsg, MsgDecodedEnum.FSK_Data_2048bit);
                        if (qimRspData != null)
                        {
                            // Only the message type is compared, so any acknak-type reply passes
                            // and a reply of any other type fails.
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
                    }
                    else
                    {
                        // Without SRQ/en there is nothing to answer, so the response step is
                        // TC_N_E rather than FAIL.
                        responseresult.UpdateTestResult(TestResult.TC_N_E);
                        responseresult.UpdateTestDesc("Tester unable to send SRQ/en data packet with expected sequence.");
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
                // Logs the exception under the test ID; steps added before the throw stay on
                // qITest, and status is returned unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugException, testCase.TestId + " --> ValidateTest()" + e);
            }
            return status;
        }
        /// <summary>
        /// To add status msgs
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Describes the traffic ExecuteTestcase waits for: a single element for an SRQ packet
            // with decoded value FSK_Data_2048bit, plus the prompts shown when it is seen or still
            // missing.
            List<StatusMessageElement> SME = new List<StatusMessageElement>();
            StatusMessageElement strSME = new StatusMessageElement(MsgType.dt_p2h_srq, false,1, MsgDecodedEnum.FSK_Data_2048bit);
            strSME.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            strSME.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            SME.Add(strSME);
            return new StatusMessage(SME, 1);
        }
    }
}
