/*
 * Runs a power-transfer timing test in the same way as the S15_TIM_004 case, but sends a different
 * final command byte and passes a different value to the SRQ verification. ExecuteTestcase loops a
 * one-byte 0x33 packet, starts the tester, prompts the user, waits for negotiation and SRQ traffic
 * and stores the capture as a validation helper. ValidateTest then sends the first helper through
 * ValidateSubTest. That method checks the power transfer phase, the SRQ acknowledgement in the
 * earlier negotiation phase, when the 0x33 poll packet arrives after RP/0, and the T_response of
 * each poll packet. ValidateTest reports Error if nothing was stored.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// This case follows the same capture-then-validate order as the other cases built on
    /// TCExecutionAbstract.
    /// </summary>
    class TEST_PTX_CPX_POW_S15_TIM_005 : TCExecutionAbstract
    {

        /// <summary>
        /// Function to call loop packet during execution
        /// </summary>
        public override bool ExecuteTestcase()
        {
            /// Flag for Info msgs if any error
            bool BlockingError = false;

            // update service start time
            ObjComm.Start_Service(testCase.TestId, null);

            // An unselected case stores no capture helper, so ValidateTest would fall to its Error
            // branch for an empty list.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstRandomPackets = new List<QiPacket>();
                // Adding RP=03, with 1x 0x33  1 times
                QiPacket oQiPkt_RP_3 = new QiPacket(3, 0x00, 0x15, 0x00, false, false);
                // This payload byte is the one later looked up as DSR_POLL_RP_0x33 among the power
                // transfer messages.
                oQiPkt_RP_3.payload = new List<byte>() { 0x33 };
                oQiPkt_RP_3.PreambleCount = 0;
                lstRandomPackets.Add(oQiPkt_RP_3);

                // The old case is cleared and the loop is queued before the tester is started
                // below, so the looped packet is in place from the start.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, 0, lstRandomPackets);


                // commands
                List<byte> commands = new List<byte>();
                // The decoded CAP_SW_DISABLED bytes come first, and the two bytes below are
                // appended after them.
                commands = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CAP_SW_DISABLED);
                commands.Add(0x03);
                // This byte is the only difference from the companion case's command list, where
                // 0x10 is used instead.
                commands.Add(0x18);
                //Start test case and wait testerTime to transition to each phase
                ObjComm.StartTestCase_V_1_3(
                    42,
                    CoilType.BPP_PLA__15__05W,
                    SectionID.Section15,
                    true, false, commands);


                /// Wait for Tester Timeout
                ObjComm.Pol_UserInteractions(TestAction.POWER_ON, CoilType.TPR_1A);
                /// User Interactions
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL, CoilType.BPP_PLA__15__05W);

                //// wait for complaince packet protocol completed
                // Wait for requested Inputmessages
                ObjComm.waitforvalidMsgs(10, 180,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());

                /// Call an Updated follows
               qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PackagedWPC, CoilType.BPP_PLA__15__05W));
            }


            // The service is stopped on both the selected and unselected paths, which pairs it
            // with Start_Service.
            ObjComm.Stop_Service(testCase.TestId);
            return BlockingError;
        }


        /// <summary>
        /// Function to validate test
        /// </summary>
        public override bool ValidateTest()
        {
            bool BlockingError = false;
           if (qIvalidationhelpers.Count > 0)
            {
                // Only helper zero is judged, and its sub-results go into the case's
                // TestResultObject.
                BlockingError = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Update the test case result
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
        else
            {
                // Reached when no capture was stored, for example because the case was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return BlockingError;
        }


        /// <summary>
        /// Sub Function to validate test
        /// </summary>
        /// <param name="qITest">QI Test passed from main validattion</param>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool BlockingError = false;
            try
            {
                // Sub-results 1 to 4 are prepared here. Which of them reach qITest depends on how
                // far the checks below get.
                QITestResult qITPwrTransferPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITRPPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify DSR/Poll packet", 2);
                QITestResult qITResponseDelay = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_Response of DSR/Poll packet", 3);
                QITestResult qITSRQPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/fsk data packet", 4);

                // No power transfer phase means only the phase entry is reported, as an Error.
                QIPhaseControl ptxphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);
                //Verify whether msgs are captured in power transfer phase
                if(ptxphase != null)
                {
                    // The phase entry passes as soon as the phase is found, before any packet
                    // check.
                    qITPwrTransferPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITPwrTransferPhase);

                    // The negotiation phase is taken from before the power transfer phase's index.
                    QIPhaseControl nonegophase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, ptxphase.index);

                    //Verify whether SRQ/RPR,DET/DAT msgs sent by BSU in neogotiation phase
                    if (nonegophase != null)
                    {
                        //Validate whether SRQ/FSK msgs sent by BSU in neogotiation phase
                        //Verify whether SRQ/rpr msgs present in coil2203 negotiation phase
                        QIMsg bs2_Srq_rpr_Packet = ObjComm.objhelper.GetExpectedQIMessage(nonegophase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_RPS_2, 2);
                        //Verify whether SRQ/Fsk msgs present in negotiation phase
                        if (bs2_Srq_rpr_Packet != null)
                        {
                            // This lookup runs only after the SRQ lookup with 2 succeeds. The
                            // verification below passes 3 where the companion case passes 2.
                            QIMsg SRQ_3_Pkt = ObjComm.objhelper.GetExpectedQIMessage(nonegophase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_RPS_2, 3);

                            //Verify whether SRQPacket with 3a and FSK data msgs present in negotiation phase
                            if (SRQ_3_Pkt != null)
                            {
                                // check for 03 00 00 05 37 17 00 43 A6 DA checksum packet
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(qITSRQPacket, SRQ_3_Pkt, 3, -1, 3, 0, 0);

                                // Get response for srq 3 packet
                                QIMsg SRQA_Response = ObjComm.objhelper.GetQImessageResponse(nonegophase.qIMsgs, SRQ_3_Pkt, MsgDecodedEnum.TimedOut);
                                // A verified SRQ with no response is still set to Error in the
                                // branch below.
                                if (SRQA_Response != null)
                                {
                                    // Only RESPONSE_ACK passes, and any other response type counts
                                    // as Error.
                                    if (SRQA_Response.msgType == MsgType.RESPONSE_ACK)
                                        qITSRQPacket.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITSRQPacket.UpdateTestResult(TestResult.Error);

                                    // The description keeps the response type and its start time
                                    // for diagnosis.
                                    qITSRQPacket.UpdateTestDesc(String.Format("Received {0} response for SRQ/fsk packet at {1}", SRQA_Response.msgType, StaticHelpers.FormatTime(SRQA_Response.dStartTime, Units.SECONDS)));
                                }
                                else
                                {
                                    qITSRQPacket.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    qITSRQPacket.UpdateTestResult(TestResult.Error);
                                }

                                // This is one of three SRQ outcomes, and each adds the SRQ entry
                                // exactly once.
                                qITest.AddTest(qITSRQPacket);
                            }
                            else
                            {
                                qITSRQPacket.UpdateTestResult(TestResult.Error);
                                qITSRQPacket.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(qITSRQPacket);
                            }
                        }
                        else
                        {
                            qITSRQPacket.UpdateTestResult(TestResult.Error);
                            qITSRQPacket.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(qITSRQPacket);
                        }

                        // Get Loop packet 10 index and time
                        QIMsg loopPacket10 = ObjComm.objhelper.GetExpectedQIMessage(ptxphase.qIMsgs, MsgType.GenericPkt, MsgDecodedEnum.RP_0, 0);
                        // Get 0x15 packet with 0x33 data
                        QIMsg RPPacket = ObjComm.objhelper.GetExpectedQIMessage(ptxphase.qIMsgs, MsgType.RESERVED_RP, MsgDecodedEnum.DSR_POLL_RP_0x33, 0x33);

                        // RP/0 is the timing anchor for the poll packet. If it is missing, the
                        // poll entry is Error no matter what else was seen.
                        if (loopPacket10 != null)
                        {
                            //Verify whether DSR/Poll packet response time is 1 - 5 sec after RP/10 
                            if (RPPacket != null)
                            {
                                // The poll must start less than 5 s after RP/0. For example, with
                                // RP/0 at 8.0 s, a poll at 12.9 s passes and one at 13.1 s is
                                // Error.
                                if (RPPacket.dStartTime < loopPacket10.dStartTime + 5.00)
                                    qITRPPacket.UpdateTestResult(TestResult.PASS);
                                else
                                    qITRPPacket.UpdateTestResult(TestResult.Error);

                                // The limits text adds 1 s and 5 s to the RP/0 start time.
                                qITRPPacket.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(RPPacket.dStartTime, Units.SECONDS) + " Limits[ " + StaticHelpers.FormatTime(loopPacket10.dStartTime + 1, Units.SECONDS) + "~" + StaticHelpers.FormatTime(loopPacket10.dStartTime + 5, Units.SECONDS) + " ]");

                                // The entry is linked to the poll packet's global index and its
                                // start and stop times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITRPPacket, RPPacket.GlobalPktIndex, RPPacket.dStartTime, RPPacket.dStopTime);
                            }
                            else
                            {
                                // RP/0 exists, but no 0x33 poll packet was found.
                                qITRPPacket.UpdateTestResult(TestResult.Error);
                                qITRPPacket.UpdateTestDesc("Tester unable to send DSR/Poll data packet .");
                            }

                        }
                        else
                        {
                            // The poll check is skipped here because there is no reference time.
                            qITRPPacket.UpdateTestResult(TestResult.Error);
                            qITRPPacket.UpdateTestDesc("Tester unable to send RP/0 data packet .");
                        }

                        // Get List of DSR/Poll Packets
                        List<QIMsg> polllist = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(ptxphase.qIMsgs, MsgType.RESERVED_RP);
                        // Check every two consecutive packets are 5 seconds apart
                        ObjComm.objhelper.ValidateConsecutivePacketTiming_UpperBound(qITRPPacket, polllist, 5000,1000);
                        // This is added after the interval check, so both the poll timing and the
                        // interval results appear under ID 2.
                        qITest.AddTest(qITRPPacket);



                        /// Check for T_response for 5 packets
                        QIProtocolTimeParams IDT_PARAMS = new QIProtocolTimeParams();
                        // At least five RESERVED_RP packets are needed. Otherwise a single Error
                        // entry is added; with five or more, each packet gets its own entry.
                        if (polllist.Count >= 5)
                        {
                            // The delay variable is reused and overwritten for each packet.
                            double temptime = 0;
                            for (int i = 0; i < polllist.Count; i++)
                            {
                                // A fresh result per packet keeps the earlier entries unchanged.
                                // This title has no space before the colon, unlike the one created
                                // at the top.
                                qITResponseDelay = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify T_Response of DSR/Poll packet", 3);
                                // The response is searched for in the power transfer messages,
                                // matched to this poll packet.
                                QIMsg polll = ObjComm.objhelper.GetQImessageResponse(ptxphase.qIMsgs, polllist[i], MsgDecodedEnum.TimedOut);
                                if (polll != null)
                                {
                                    // The delay runs from the poll's stop to the response's start.
                                    // For example, a stop at 30.010 s and a start at 30.015 s give
                                    // 0.005 s.
                                    temptime = polll.dStartTime - polllist[i].dStopTime;
                                    // Both limits are inclusive, and a delay outside them is FAIL
                                    // rather than Error.
                                    if (temptime <= IDT_PARAMS.t_Response_max && temptime >= IDT_PARAMS.t_Response_min)
                                    { qITResponseDelay.UpdateTestResult(TestResult.PASS); }
                                    else
                                    { qITResponseDelay.UpdateTestResult(TestResult.FAIL); }
                                    qITResponseDelay.UpdateTestDesc("Measured T_response for DSR/poll packet is " + StaticHelpers.FormatTime(temptime, Units.SECONDS) + " at " + StaticHelpers.FormatTime(polllist[i].dStartTime, Units.SECONDS));
                                    // The response packet's index and timing are attached here,
                                    // not the poll packet's.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITResponseDelay, polll.GlobalPktIndex, polll.dStartTime, polll.dStopTime);
                                    // The measurement is keyed by the poll's stop time as text and
                                    // stores the delay in milliseconds, so 0.005 s becomes 5.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_response, polllist[i]?.dStopTime.ToString(), temptime * 1000, Measurement_Unit.Millisecond));

                                }
                                else
                                {
                                    // A poll with no response still yields its own entry, marked
                                    // Error.
                                    qITResponseDelay.UpdateTestResult(TestResult.Error);
                                    qITResponseDelay.UpdateTestDesc("No response is generated for DSR/Poll data packet at " + StaticHelpers.FormatTime(polllist[i].dStartTime, Units.SECONDS));
                                }
                                // Every poll packet gets exactly one entry, whichever branch is
                                // taken.
                                qITest.AddTest(qITResponseDelay);
                            }
                        }
                        else
                        {
                            // The T_response entry is Error when fewer than five poll packets were
                            // captured.
                            qITResponseDelay.UpdateTestResult(TestResult.Error);
                            qITResponseDelay.UpdateTestDesc("Tester failed to send atleast 5 DSR/Poll data packets");
                            qITest.AddTest(qITResponseDelay);
                        }
                    }

                    else
                    {
                        // Without a negotiation phase, only this SRQ error is reported, and the
                        // poll checks are skipped.
                        qITSRQPacket.UpdateTestResult(TestResult.Error);
                        qITSRQPacket.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(qITSRQPacket);
                    }
                }
                else
                {
                    // Only the phase entry is reported when there is no power transfer phase.
                    qITPwrTransferPhase.UpdateTestResult(TestResult.Error);
                    qITPwrTransferPhase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(qITPwrTransferPhase);
                }
            }
            catch (Exception e)
            {
                // An exception is logged and ends the checks, while the entries added before it
                // stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + e);
            }

            return BlockingError;
        }


      /// <summary>
      /// Return teststatus msgs
      /// </summary>
      /// <returns></returns>
      public StatusMessage AddStatusMsgs()
        {
            // These prompts guide the user during waitforvalidMsgs, with text for both the
            // received and the not-yet-received case.
            List<StatusMessageElement> lstmsgs = new List<StatusMessageElement>();
            StatusMessageElement itm =
                new StatusMessageElement(MsgType.BSDL, false, 1, MsgDecodedEnum.TimedOut)
                {
                    strReceivedExpData = "BSUT entered into Negotiation Phase.",
                    strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!"
                };
            // The BSDL prompt is shown to the user as entry into negotiation.
            lstmsgs.Add(itm);
            StatusMessageElement itm2 =
                new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.TimedOut)
                {
                    strReceivedExpData = "Tester sent SRQ data packet.",
                    strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!"
                };
            // The Specific_Request prompt tracks the SRQ packets that are validated later.
            lstmsgs.Add(itm2);

            // The two elements and the value 2 form the StatusMessage that is passed to the wait
            // call.
            return new StatusMessage(lstmsgs, 2);
        }
    }
}
