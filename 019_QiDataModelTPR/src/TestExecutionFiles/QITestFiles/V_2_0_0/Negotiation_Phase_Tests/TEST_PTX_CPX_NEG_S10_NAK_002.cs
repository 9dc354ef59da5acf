/*
 * Runs one Qi compliance case for a PTx coil that expects the unit under test to refuse the final
 * request. Messages are captured while the tester sends Specific Requests. The captured phase is
 * then checked to hold SRQ/fsk, SRQ/gp, SRQ/rep, SRQ/rp, SRQ/rpr and SRQ/en in a chain, and SRQ/en
 * must be answered with NAK. ExecuteTestcase fills qIvalidationhelpers, and ValidateTest must run
 * after it, passing the first helper to ValidateSubTest. That method attaches child results to the
 * case's result object, so the outcome lives there and not in the returned booleans.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{ 
    /// <summary>
    /// Test case whose response check passes only when SRQ/en is answered with NAK.
    /// </summary>
    class TEST_PTX_CPX_NEG_S10_NAK_002 : TCExecutionAbstract
    {
        /// <summary>
        /// No preparation is done here; setup happens inside ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Returns true unconditionally, so validation is never held back at this step.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Drives the tester, waits for the request sequence, and stores the captured messages for
        /// later validation.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Started before the selection check; the matching Stop_Service below runs whether or
            // not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected case adds no helper, so ValidateTest records APP_ERR for it.
            if (testCase.TestResultObject.m_IsSelected)
            {

                // Starts the PTx tester sequence for section 4.3.2; the numeric arguments are
                // passed through as given.
                ObjComm.StartTestCase_V_1_3(39, CoilType.PTx, SectionID.SEC_4_3_2, false, true);
                // The BPP coil selection is populated before the PTx coil is applied.
                ObjComm.Pol_UserInteractions(TestAction.PopulateSelectCoil, CoilType.BPP, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ApplyCoil, CoilType.PTx, true, true);
                // Waits on the criterion from AddStatusMsgs; the current update count lets the
                // wait tell new messages from ones already seen.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages captured so far in one helper; validation reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PTx));
            }
            // Stops the service on both paths, so each started service is stopped.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;
        }

        /// <summary>
        /// Validates the first captured helper, or marks the case APP_ERR when nothing was
        /// captured.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked; its child results are attached to the case's
                // result object.
                result= ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back through UpdateTestResult after the
                // child results are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Any case with no helper ends here, including one that was not selected, so the
                // APP_ERR replaces whatever status it had.
                testCase.TestResultObject.UpdateTestResult(TestResult.APP_ERR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }
        /// <summary>
        /// Follows the request chain one packet at a time. The first missing packet marks the
        /// "Validate Inserted Packets" result APP_ERR and ends the walk.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            //Check for Phase of Transition Section Present or not

            //Check for Phase of SRQ/en section Present or not(PTx Specific phase of 4.3.2 - Delete Connection clause)
            //NSRQ/fsk
            //NSRQ/gp
            //NSRQ/rep
            //NSRQ/rp
            //NSRQ/rpr
            //NSRQ/en
            try
            {
                // Four child results are prepared. The phase result is always added. The sequence
                // and packet results are added once a phase is found, and the SRQ/en response
                // result only once SRQ/en is located.
                QITestResult qIPreprepNegotiationPhase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Negotiation phase", 1);
                QITestResult qIPreprepNegotiationPhase_1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Inserted Packet sequence", 2);
                QITestResult qIPreprepNegotiationPhase_3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Validate Inserted Packets ", 3);
                QITestResult qIPreprepNegotiationPhase_4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify the response of SRQ/en", 4);

                QIPhaseControl profile_Send_Phase = null;

                // Picks the phase by fallback. A Transition phase before a found Negotiation phase
                // comes first, then a Transition phase holding the request selected by 0 searched
                // with the flag true, then the same search with false. When the true search
                // matches, it runs twice: once to test and once to assign.
                QIPhaseControl expected_profile = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);

                if (expected_profile != null)
                    profile_Send_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Transition, expected_profile.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Transition, MsgType.Specific_Request, 0, MsgDecodedEnum.Request, true) != null)//Specific to 4.3.2 - NAk/Ack subtest. As the profile send phase is not expected.
                    profile_Send_Phase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Transition, MsgType.Specific_Request, 0, MsgDecodedEnum.Request, true);
                else
                    profile_Send_Phase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Transition, MsgType.Specific_Request, 0, MsgDecodedEnum.Request, false);
                
                
                // Null means no lookup matched, and only the APP_ERR phase result is reported.
                if (profile_Send_Phase != null)
                {
                    qIPreprepNegotiationPhase.UpdateTestResult(TestResult.PASS);

                    qITest.AddTest(qIPreprepNegotiationPhase);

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

                    // The type check guards against the lookup with 3 returning something other
                    // than a Specific Request; the description reports this packet as SRQ/fsk.
                    if (expectedLastSRQfsk != null && expectedLastSRQfsk.msgType == MsgType.Specific_Request)
                    {
                        qIPreprepNegotiationPhase_1.UpdateTestResult(TestResult.PASS);
                        qIPreprepNegotiationPhase_1.UpdateTestDesc($"Tester sent SRQ/fsk at {StaticHelpers.FormatTime(expectedLastSRQfsk.dStartTime)}");

                        // SRQ/fsk goes through the V2_0 verifier; the later packets use
                        // VerifySpecificRequest. Findings land in the packet result.
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(qIPreprepNegotiationPhase_3, expectedLastSRQfsk, 3, -1, 3);
                        // Index and timing are attached to both results as soon as SRQ/fsk is
                        // found, before its reply is known.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIPreprepNegotiationPhase_1, expectedLastSRQfsk.GlobalPktIndex, expectedLastSRQfsk.dStartTime, expectedLastSRQfsk.dStopTime);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIPreprepNegotiationPhase_3, expectedLastSRQfsk.GlobalPktIndex, expectedLastSRQfsk.dStartTime, expectedLastSRQfsk.dStopTime);

                        // The SRQ/fsk reply is looked up only within the selected phase's
                        // messages.
                        QIMsg expectedFskResponse = ObjComm.objhelper.GetQImessageResponse(profile_Send_Phase.qIMsgs, expectedLastSRQfsk);

                        // Continues only on ACK. Any other reply, or none, stops the walk with an
                        // error on the packet result.
                        if (expectedFskResponse != null && expectedFskResponse.msgType == MsgType.ACK)
                        {
                            // Each request is searched from the previous packet's iMsgInd. For
                            // example, SRQ/gp is anchored on SRQ/fsk, and SRQ/rep is then anchored
                            // on SRQ/gp.
                            expectedLastSRQNegotiationDeviceInfo = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 1, expectedLastSRQfsk.iMsgInd);

                            if (expectedLastSRQNegotiationDeviceInfo != null)
                            {
                                qIPreprepNegotiationPhase_1.UpdateTestDesc($"Tester sent SRQ/gp at {StaticHelpers.FormatTime(expectedLastSRQNegotiationDeviceInfo.dStartTime)}");

                                // SRQ/gp is selected with 1 and verified with 1, -1, 10.
                                ObjComm.objhelper.VerifySpecificRequest(qIPreprepNegotiationPhase_3, expectedLastSRQNegotiationDeviceInfo, 1, -1, 10);

                                expectedLastSRQEntireBundle = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 5, expectedLastSRQNegotiationDeviceInfo.iMsgInd);

                                if (expectedLastSRQEntireBundle != null)
                                {
                                    qIPreprepNegotiationPhase_1.UpdateTestDesc($"Tester sent SRQ/rep at {StaticHelpers.FormatTime(expectedLastSRQEntireBundle.dStartTime)}");

                                    // SRQ/rep is selected with 5 and verified with 5, -1, 62.
                                    ObjComm.objhelper.VerifySpecificRequest(qIPreprepNegotiationPhase_3, expectedLastSRQEntireBundle, 5, -1, 62);

                                    expectedLastSRQenhanced = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 4, expectedLastSRQEntireBundle.iMsgInd);

                                    if (expectedLastSRQenhanced != null)
                                    {
                                        qIPreprepNegotiationPhase_1.UpdateTestDesc($"Tester sent SRQ/rp at {StaticHelpers.FormatTime(expectedLastSRQenhanced.dStartTime)}");

                                        // SRQ/rp is selected with 4 and verified with 4, -1, 10.
                                        ObjComm.objhelper.VerifySpecificRequest(qIPreprepNegotiationPhase_3, expectedLastSRQenhanced, 4, -1, 10);

                                        expectedLastSRQenhanced_rp = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 2, expectedLastSRQenhanced.iMsgInd);

                                        if (expectedLastSRQenhanced_rp != null)
                                        {
                                            qIPreprepNegotiationPhase_1.UpdateTestDesc($"Tester sent SRQ/rpr at {StaticHelpers.FormatTime(expectedLastSRQenhanced_rp.dStartTime)}");

                                            // SRQ/en is selected with 0 and searched from
                                            // SRQ/rpr's index, directly after SRQ/rpr with no
                                            // other request checked in between.
                                            expectedLastSRQend = ObjComm.objhelper.GetExpectedLastQIMessage(profile_Send_Phase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Request, 0, expectedLastSRQenhanced_rp.iMsgInd);

                                            if (expectedLastSRQend != null)
                                            {
                                                qIPreprepNegotiationPhase_1.UpdateTestDesc($"Tester sent SRQ/en at {StaticHelpers.FormatTime(expectedLastSRQend.dStartTime)}");

                                                qIPreprepNegotiationPhase_1.UpdateTestDesc($"Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/en ");

                                                // SRQ/en is verified with the two-argument form 0,
                                                // 1.
                                                ObjComm.objhelper.VerifySpecificRequest(qIPreprepNegotiationPhase_3, expectedLastSRQend, 0, 1);

                                                // The reply is searched in the helper's full message
                                                // list rather than the phase's list, so it can be
                                                // found even outside the selected phase.
                                                QIMsg expectedendResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, expectedLastSRQend);
                                                if (expectedendResponse != null)
                                                {
                                                    // Only NAK passes. An ACK or any other reply is
                                                    // recorded as FAIL, and the description names the
                                                    // type received.
                                                    if (expectedendResponse.msgType == MsgType.NAK)
                                                        qIPreprepNegotiationPhase_4.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        qIPreprepNegotiationPhase_4.UpdateTestResult(TestResult.FAIL);
                                                    qIPreprepNegotiationPhase_4.UpdateTestDesc($"Response obtained for SRQ/en data packet is {expectedendResponse.msgType}");
                                                    // Links the response result to the reply packet's
                                                    // index and timing.
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIPreprepNegotiationPhase_4, expectedendResponse.GlobalPktIndex, expectedendResponse.dStartTime, expectedendResponse.dStopTime);
                                                }
                                                else
                                                {
                                                    // No reply is treated as a setup error (APP_ERR)
                                                    // instead of FAIL; the result is still added below.
                                                    qIPreprepNegotiationPhase_4.UpdateTestResult(TestResult.APP_ERR);
                                                    qIPreprepNegotiationPhase_4.UpdateTestDesc("No Response obtained for SRQ/en data packet");
                                                }
                                                qITest.AddTest(qIPreprepNegotiationPhase_4);
                                            }
                                            else
                                            {
                                                // Every missing-packet branch reports on the packet
                                                // result, while the sequence result keeps the PASS
                                                // set when SRQ/fsk was found.
                                                qIPreprepNegotiationPhase_3.UpdateTestResult(TestResult.APP_ERR);
                                                qIPreprepNegotiationPhase_3.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
                                            }
                                        }
                                        else
                                        {
                                            qIPreprepNegotiationPhase_3.UpdateTestResult(TestResult.APP_ERR);
                                            qIPreprepNegotiationPhase_3.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun");
                                        }
                                    }
                                    else
                                    {
                                        qIPreprepNegotiationPhase_3.UpdateTestResult(TestResult.APP_ERR);
                                        qIPreprepNegotiationPhase_3.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun");
                                    }
                                }
                                else
                                {
                                    qIPreprepNegotiationPhase_3.UpdateTestResult(TestResult.APP_ERR);
                                    qIPreprepNegotiationPhase_3.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");
                                }
                            }
                            else
                            {
                                qIPreprepNegotiationPhase_3.UpdateTestResult(TestResult.APP_ERR);
                                qIPreprepNegotiationPhase_3.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // A non-ACK reply to SRQ/fsk is reported as the unit not supporting
                            // the requested FSK parameter.
                            qIPreprepNegotiationPhase_3.UpdateTestResult(TestResult.APP_ERR);
                            qIPreprepNegotiationPhase_3.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                        }
                    }
                    else
                    {
                        qIPreprepNegotiationPhase_3.UpdateTestResult(TestResult.APP_ERR);
                        qIPreprepNegotiationPhase_3.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");
                    }

                    // The sequence and packet results are added however deep the walk got.
                    qITest.AddTest(qIPreprepNegotiationPhase_1);
                    qITest.AddTest(qIPreprepNegotiationPhase_3);
                }
                else
                {
                    // Reached when no Transition phase matched any of the three lookups.
                    qIPreprepNegotiationPhase.UpdateTestResult(TestResult.APP_ERR);
                    qIPreprepNegotiationPhase.UpdateTestDesc($"BSUT couldnot enter into negotiation phase with SRQ/en packet, Verify the setup and rerun");
                    qITest.AddTest(qIPreprepNegotiationPhase);
                }
            }
            catch (Exception e)
            {
                // Logged with a "ValidateTest()" label. Results already added stay in place; those
                // still pending when the exception was thrown are dropped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            return result;
        }

        /// <summary>
        /// Defines the single wait criterion, receipt of a Specific Request, along with the texts
        /// shown once it arrives and while it is still missing.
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
