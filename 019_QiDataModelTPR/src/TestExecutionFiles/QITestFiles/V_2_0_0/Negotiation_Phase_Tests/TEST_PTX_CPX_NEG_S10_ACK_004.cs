/*
 * Runs one Qi compliance case for a PTx coil. It captures the tester's Specific Request traffic,
 * then checks that the captured packets form the SRQ/fsk, SRQ/gp, SRQ/rep, SRQ/rp, SRQ/rpr,
 * SRQ/gp, SRQ/en chain and that the unit under test answers SRQ/en with ACK. ExecuteTestcase must
 * run first, because it fills qIvalidationhelpers with the captured messages. ValidateTest then
 * reads only the first helper and hands it to ValidateSubTest. ValidateSubTest builds the child
 * results under the case's result object, so the outcome is carried by those results rather than
 * by the returned booleans. AddStatusMsgs supplies the wait criteria used while capturing.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{
    /// <summary>
    /// Test case that passes its response check only when the SRQ/en at the end of the chain is
    /// answered with ACK.
    /// </summary>
    class TEST_PTX_CPX_NEG_S10_ACK_004 : TCExecutionAbstract
    {
        /// <summary>
        /// No setup happens here; all preparation happens inside ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Returns true with no checks, so validation is never blocked at this stage.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Drives the tester and stores the captured messages for ValidateTest to use later.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started before the selection check, and Stop_Service below runs in
            // both cases, so every start is paired with a stop.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the case is not selected, no helper is added, and ValidateTest takes its
            // empty-list branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the tester sequence for a PTx coil under section 4.3.2; the numeric
                // arguments are passed through unchanged.
                ObjComm.StartTestCase_V_1_3(37, CoilType.PTx, SectionID.SEC_4_3_2, false, true);

                // The BPP coil selection is populated before the PTx coil is applied; the two user
                // interactions run in this order.
                ObjComm.Pol_UserInteractions(TestAction.PopulateSelectCoil, CoilType.BPP, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ApplyCoil, CoilType.PTx, true, true);

                // Blocks until the Specific Request criterion from AddStatusMsgs is met or the
                // wait gives up; the current update count is passed so the wait can tell new
                // messages from ones already seen.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Snapshots the messages received so far into one helper; only index 0 is read
                // later, so adding more helpers would not change validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PTx));
            }
            // Stops the service whether or not the case ran, so the tester is left idle for the
            // next case.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;
        }

        /// <summary>
        /// Turns the captured helper into child results, or records an application error when
        /// nothing was captured.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated; child results are attached to the case's own
                // result object.
                result = ValidateSubTest(testCase.TestResultObject,qIvalidationhelpers[0]);
                // Passes the object's current TestResult back through UpdateTestResult once all
                // child results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.SKIPPED)
            {
                // Reached only when no helper exists and the case was not skipped. A skipped case
                // keeps its SKIPPED status instead of being turned into APP_ERR.
                testCase.TestResultObject.UpdateTestResult(TestResult.APP_ERR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }
        /// <summary>
        /// Walks the captured phase packet by packet. Each missing step records APP_ERR with a
        /// description naming the packet that was not found, and the deeper checks are abandoned.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            //Check for Phase of Transition Section Present or not

            //Check for Phase of SRQ/en section Present or not(PTx Specific phase as per 4.3.2 - Delete Connection clause)
            //NSRQ/fsk
            //NSRQ/gp
            //NSRQ/rep
            //NSRQ/rp
            //NSRQ/rpr
            //NSRQ/en
            try
            {
                // Four child results are prepared. The negotiation check is always added. The
                // packet and sequence checks are added only once a phase is found, and the
                // response check only once SRQ/en is located.
                QITestResult negotiationPhase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Negotiation Phase", 2);
                QITestResult insertedPacket = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Inserted Packet sequence", 3);
                QITestResult insertedPacketSequence = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Validate Inserted Packet sequence", 4);
                QITestResult response = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Response of SRQ/en data packet", 5);

                QIPhaseControl profile_Send_Phase = null;

                // Chooses the phase to inspect by falling back in order. If a Negotiation phase
                // exists, the Transition phase before its index is used. Otherwise a Transition
                // phase holding the Specific Request selected by 0 is searched with the flag true,
                // then with false. The true-flag search runs twice when it succeeds: once as the
                // test and once for the assignment.
                QIPhaseControl expected_profile = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);

                if (expected_profile != null)
                    profile_Send_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Transition, expected_profile.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Transition, MsgType.Specific_Request, 0, MsgDecodedEnum.Request, true) != null) //Specific to 4.3.2 - NAk/Ack subtest. As the profile send phase is not expected.
                    profile_Send_Phase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Transition, MsgType.Specific_Request, 0, MsgDecodedEnum.Request, true);
                else
                    profile_Send_Phase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Transition, MsgType.Specific_Request, 0, MsgDecodedEnum.Request, false);
                
                
                // A null phase means none of the three lookups matched; only the negotiation
                // result, marked APP_ERR, is added.
                if (profile_Send_Phase != null)
                {
                    negotiationPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(negotiationPhase);

                    List<QIMsg> Negotiation_Request_Msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(profile_Send_Phase.qIMsgs, MsgType.Specific_Request);

                    QIMsg expectedLastSRQfsk = null;
                    QIMsg expectedLastSRQNegotiationDeviceInfo = null;
                    QIMsg expectedLastSRQEntireBundle = null;
                    QIMsg expectedLastSRQenhanced = null;
                    QIMsg expectedLastSRQenhanced_rp = null;
                    QIMsg expectedLastSRQend = null;

                    List<MsgType> responses = new List<MsgType>
                    {
                        MsgType.ACK,
                        MsgType.NAK,
                        MsgType.MSG_GP,
                        MsgType.MSG_END_OF_USB_CHARGING_SESSION
                    };

                    //Validate all SRQ messages

                    expectedLastSRQfsk = ObjComm.objhelper.GetExpectedQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 3);

                    // The message-type check guards against the lookup with 3 returning a packet
                    // of another type. The description text reports this packet as SRQ/fsk.
                    if (expectedLastSRQfsk != null && expectedLastSRQfsk.msgType == MsgType.Specific_Request)
                    {
                        // insertedPacket is marked PASS here, but any later missing packet
                        // overwrites it with APP_ERR.
                        insertedPacket.UpdateTestResult(TestResult.PASS);
                        insertedPacket.UpdateTestDesc($"Tester sent SRQ/fsk at {StaticHelpers.FormatTime(expectedLastSRQfsk.dStartTime)}");

                        // The SRQ/fsk packet is checked with the V2_0 verifier; every later packet
                        // uses VerifySpecificRequest. All findings go into insertedPacketSequence.
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(insertedPacketSequence, expectedLastSRQfsk, 3, -1, 3);

                        // The reply to SRQ/fsk is looked up only among the selected phase's
                        // messages.
                        QIMsg expectedFskResponse = ObjComm.objhelper.GetQImessageResponse(profile_Send_Phase.qIMsgs, expectedLastSRQfsk);

                        // The chain continues only on an ACK. A missing reply, a NAK or any other
                        // type stops the walk at this point.
                        if (expectedFskResponse != null && expectedFskResponse.msgType == MsgType.ACK)
                        {
                            // The packet index and timing of SRQ/fsk are attached to
                            // insertedPacket only after the ACK has been seen.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(insertedPacket, expectedLastSRQfsk.GlobalPktIndex, expectedLastSRQfsk.dStartTime, expectedLastSRQfsk.dStopTime);
                            // Each lookup passes the previous packet's iMsgInd, so every request
                            // is located relative to the one found just before it. For example,
                            // SRQ/gp is found from SRQ/fsk's index, and SRQ/rep is then found from
                            // SRQ/gp's index.
                            expectedLastSRQNegotiationDeviceInfo = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 1, expectedLastSRQfsk.iMsgInd);
                            
                            if (expectedLastSRQNegotiationDeviceInfo != null)
                            {
                                insertedPacket.UpdateTestDesc($"Tester sent SRQ/gp at {StaticHelpers.FormatTime(expectedLastSRQNegotiationDeviceInfo.dStartTime)}");                                
                                // The verifier arguments differ per packet. This SRQ/gp check
                                // passes 1, -1, 16 into the sequence result.
                                ObjComm.objhelper.VerifySpecificRequest(insertedPacketSequence, expectedLastSRQNegotiationDeviceInfo, 1, -1, 16);

                                expectedLastSRQEntireBundle = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 5, expectedLastSRQNegotiationDeviceInfo.iMsgInd);
                                
                                if (expectedLastSRQEntireBundle != null)
                                {
                                    insertedPacket.UpdateTestDesc($"Tester sent SRQ/rep at {StaticHelpers.FormatTime(expectedLastSRQEntireBundle.dStartTime)}");                                   
                                    // SRQ/rep is selected with 5 and verified with 5, -1, 62.
                                    ObjComm.objhelper.VerifySpecificRequest(insertedPacketSequence, expectedLastSRQEntireBundle, 5, -1, 62);

                                    expectedLastSRQenhanced = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 4, expectedLastSRQEntireBundle.iMsgInd);
                                    
                                    if (expectedLastSRQenhanced != null)
                                    {
                                        insertedPacket.UpdateTestDesc($"Tester sent SRQ/rp at {StaticHelpers.FormatTime(expectedLastSRQenhanced.dStartTime)}");                                        
                                        // SRQ/rp is selected with 4 and verified with 4, -1, 10.
                                        ObjComm.objhelper.VerifySpecificRequest(insertedPacketSequence, expectedLastSRQenhanced, 4, -1, 10);

                                        expectedLastSRQenhanced_rp = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 2, expectedLastSRQenhanced.iMsgInd);
                                        
                                        if (expectedLastSRQenhanced_rp != null)
                                        {
                                            insertedPacket.UpdateTestDesc($"Tester sent SRQ/rpr at {StaticHelpers.FormatTime(expectedLastSRQenhanced_rp.dStartTime)}");                                            

                                            // A second SRQ/gp, again selected with 1, is searched
                                            // for from SRQ/rpr's index. This makes gp appear twice
                                            // in the expected chain.
                                            QIMsg expectD_QiPowerState_gp = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 1, expectedLastSRQenhanced_rp.iMsgInd);

                                            if (expectD_QiPowerState_gp != null)
                                            {
                                                insertedPacket.UpdateTestDesc($"Tester sent SRQ/gp at {StaticHelpers.FormatTime(expectD_QiPowerState_gp.dStartTime)}");

                                                // The second SRQ/gp is verified with 1, -1, 10,
                                                // unlike the 16 used for the first one.
                                                ObjComm.objhelper.VerifySpecificRequest(insertedPacketSequence, expectD_QiPowerState_gp, 1, -1, 10);

                                                // SRQ/en is selected with 0 and searched for from
                                                // the second SRQ/gp's index.
                                                QIMsg expectedLastSRQend_rp = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 0, expectD_QiPowerState_gp.iMsgInd);

                                                if (expectedLastSRQend_rp != null)
                                                {
                                                    insertedPacket.UpdateTestDesc($"Tester sent SRQ/en at {StaticHelpers.FormatTime(expectedLastSRQend_rp.dStartTime)}");

                                                    insertedPacket.UpdateTestDesc($"Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/gp SRQ/en ");

                                                    // SRQ/en is verified with only the two arguments 0
                                                    // and 3, so the call goes to a different overload
                                                    // from the earlier packets.
                                                    ObjComm.objhelper.VerifySpecificRequest(insertedPacketSequence, expectedLastSRQend_rp, 0, 3);

                                                    // The SRQ/en reply is searched in the helper's full
                                                    // message list rather than in the phase's list, so a
                                                    // reply outside the selected phase can still be
                                                    // found.
                                                    QIMsg expectedendResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, expectedLastSRQend_rp);
                                                    if (expectedendResponse != null)
                                                    {
                                                        // Only ACK passes. A NAK or any other reply type is
                                                        // recorded as FAIL, and the description names the
                                                        // type received.
                                                        if (expectedendResponse.msgType == MsgType.ACK)
                                                            response.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            response.UpdateTestResult(TestResult.FAIL);
                                                        response.UpdateTestDesc($"Response obtained for SRQ/en data packet is {expectedendResponse.msgType}");
                                                        // Links the response result to the reply packet's
                                                        // index and timing.
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(response, expectedendResponse.GlobalPktIndex, expectedendResponse.dStartTime, expectedendResponse.dStopTime);
                                                    }
                                                    else
                                                    {
                                                        // A missing reply counts as a setup problem
                                                        // (APP_ERR) rather than a failure, and the result is
                                                        // still added below.
                                                        response.UpdateTestResult(TestResult.APP_ERR);
                                                        response.UpdateTestDesc("No Response obtained for SRQ/en data packet");
                                                    }
                                                    qITest.AddTest(response);
                                                }
                                                else
                                                {
                                                    // From here outward, each else branch marks
                                                    // insertedPacket APP_ERR with the name of the first
                                                    // packet that could not be found. This replaces the
                                                    // earlier PASS.
                                                    insertedPacket.UpdateTestResult(TestResult.APP_ERR);
                                                    insertedPacket.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
                                                }
                                            }
                                            else
                                            {
                                                insertedPacket.UpdateTestResult(TestResult.APP_ERR);
                                                insertedPacket.UpdateTestDesc("Tester unable to send SRQ/gp_2, Verify the setup and rerun");
                                            }
                                        }
                                        else
                                        {
                                            insertedPacket.UpdateTestResult(TestResult.APP_ERR);
                                            insertedPacket.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun");
                                        }
                                    }
                                    else
                                    {
                                        insertedPacket.UpdateTestResult(TestResult.APP_ERR);
                                        insertedPacket.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun");
                                    }
                                }
                                else
                                {
                                    insertedPacket.UpdateTestResult(TestResult.APP_ERR);
                                    insertedPacket.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");
                                }
                            }
                            else
                            {
                                insertedPacket.UpdateTestResult(TestResult.APP_ERR);
                                insertedPacket.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // When SRQ/fsk gets no ACK, the error is placed on
                            // insertedPacketSequence while insertedPacket keeps its PASS.
                            insertedPacketSequence.UpdateTestResult(TestResult.APP_ERR);
                            insertedPacketSequence.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");                            
                        }
                    }
                    else
                    {
                        insertedPacket.UpdateTestResult(TestResult.APP_ERR);
                        insertedPacket.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");
                    }

                    // Both results are added however far the chain got, so a partial walk still
                    // reports its last state.
                    qITest.AddTest(insertedPacket);
                    qITest.AddTest(insertedPacketSequence);
                }
                else
                {
                    // Recorded when no Transition phase matched any of the three lookups.
                    negotiationPhase.UpdateTestResult(TestResult.APP_ERR);
                    negotiationPhase.UpdateTestDesc($"BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.");
                    qITest.AddTest(negotiationPhase);
                }
            }
            catch (Exception e)
            {
                // The exception is logged with a "ValidateTest()" label. Child results not yet
                // added when it was thrown are lost, while those already added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            return result;
        }

        /// <summary>
        /// Builds the single wait criterion used by ExecuteTestcase: receipt of a Specific Request.
        /// Each criterion carries the text shown once the packets arrive and the prompt shown while
        /// they are still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> outMessages_SRQ = new List<StatusMessageElement>();

            StatusMessageElement outMessage_SRQ = new StatusMessageElement(MsgType.Specific_Request, false, 1);
            outMessage_SRQ.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            outMessage_SRQ.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            outMessages_SRQ.Add(outMessage_SRQ);

            return new StatusMessage(outMessages_SRQ, 1);
        }
    }
}
