/*
 * Runs one compliance check in two stages that share the qIvalidationhelpers list and
 * testCase.TestResultObject, so ExecuteTestcase must run before ValidateTest. ExecuteTestcase
 * starts the service and, if the test is selected, configures the run and prompts the user. It
 * then waits for the condition built by AddStatusMsgs and stores the captured messages as a
 * QIvalidationhelper. ValidateTest hands the first stored helper to ValidateSubTest. That method
 * finds the phase to inspect, follows a fixed chain of Specific_Request packets where each one is
 * searched for after the one before it, and checks the reply to the last packet in the chain. Each
 * outcome is recorded as a child QITestResult added to the parent result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
#pragma warning disable CS0168  //variable is declared but never used  
#pragma warning disable CS11555  //function is declared but never used  
#pragma warning disable CS0105  //namespace previously imported name 

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{
    /// <summary>
    /// This class is test case implementation class.
    /// This test will execute the given test specific to the asserted compliance subtest.
    /// </summary>
    internal class TEST_PTX_CPX_NEG_S10_ACK_002 : TCExecutionAbstract
    {
        /// <summary>
        /// This method will call prior to execution. This can be used for initial set up or pre execution condition checks or basic instruction to user etc
        /// </summary>
        /// <returns></returns>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// This method will be executed before ExecuteTest method. 
        /// This can be used to verify minimum check required before triggering test.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            // Always returns true, so no precondition stops ExecuteTestcase from running.
            return true;
        }

        /// <summary>
        /// This method will call when test button has clicked. Here test case packet will initiate and verify the packet exchange .  
        /// All test related implementation should be part of this method.
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            // Nothing below assigns retValue, so ExecuteTestcase returns false on every path; the
            // real outcome is written through testCase.TestResultObject during validation.
            bool retValue = false;
           
            // Start_Service and Stop_Service bracket the capture with the same TestId, and
            // Stop_Service runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected test adds nothing to qIvalidationhelpers. If nothing else has filled
            // the list, ValidateTest then takes its INCONCLUSIVE branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Configures the run with the FSKSequentialSRQs requirement, test coil A, the
                // ERT_WPT section and spec version 2.0.0. The other flags and numbers go to
                // StartTestCase_V_1_3 exactly as written.
                ObjComm.StartTestCase_V_1_3((ushort)(uint)TestCaseRequirements.FSKSequentialSRQs, CoilType.TestCoilA, SectionID.ERT_WPT, false, true, null, false,-1, true, 0 , false, false, -1,QISpecVersion.ValueV2_0_0);
                // The expected-message prompt uses PhoneCoil1Mag, while the start-packet prompt on
                // the next line uses TestCoilA.
                ObjComm.Pol_UserInteractions(TestAction.ExpectedMessage, CoilType.PhoneCoil1Mag, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartPacket, CoilType.TestCoilA, true, true, false);
                // Blocks until the status condition from AddStatusMsgs is met, counting from
                // ObjComm.iFWmsupdateCount. The 10 and 180 are passed through unchanged.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated messages, tagged with the ERP subtest and TestCoilA. Only
                // element 0 of this list is read later by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ERP, CoilType.TestCoilA));
            }

            ObjComm.Stop_Service(testCase.TestId);


            return retValue;
        }

        /// <summary>
        /// This method will verify final output of te test, either pass or fail.
        /// </summary>
        /// <returns></returns>
        /// 
        public override bool ValidateTest()
        {

            // Stays false unless ValidateSubTest returns true; ValidateSubTest in this class has
            // no statement that sets its own return value.
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked, even if several captures were added to the
                // list.
                retValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result object's current TestResult back into UpdateTestResult after
                // ValidateSubTest has added its child results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // An empty list means no capture reached the validation stage, so the test is
                // marked INCONCLUSIVE instead of FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return retValue;
        }

        /// <summary>
        /// Finds the phase that holds the SRQ sequence and verifies the packets in order. It stops
        /// at the first missing or unexpected step and marks that step INCONCLUSIVE. FAIL is only
        /// possible for the reply to the final SRQ/en, and any exception is logged and swallowed.
        /// </summary>
        public override bool ValidateSubTest( QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                // Four child results are created up front with the numeric second arguments 2 to
                // 5. DataResponse is only attached when the whole chain is found, while
                // SeqPacketTest and SeqPackets are attached whenever a phase is located.
                QITestResult EnsureNeogiationPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Negotiation Phase", 2);
                QITestResult SeqPacketTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Inserted Packet sequence", 3);
                QITestResult SeqPackets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Inserted Packet sequence", 4);
                QITestResult DataResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Response of SRQ/en data packet", 5);

                // previous is the phase whose qIMsgs every later lookup searches. It is chosen by
                // the first of three strategies that produces a value.
                QIPhaseControl previous = null;
                // With a negotiation phase present, previous becomes the Pow_Trf phase before that
                // phase's index. With none, a Pow_Trf phase holding the Specific_Request is looked
                // up with the last flag true, then false. The true lookup is evaluated twice, once
                // as the test and once for the assignment.
                QIPhaseControl NegiPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0);
                if(NegiPhase != null)
                    previous = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Pow_Trf, NegiPhase.index);
                else
                if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Pow_Trf, MsgType.Specific_Request, 0, MsgDecodedEnum.External_Object_Detection_Packet, true) != null)
                    previous = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Pow_Trf, MsgType.Specific_Request, 0, MsgDecodedEnum.External_Object_Detection_Packet, true);
                else
                    previous = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Pow_Trf, MsgType.Specific_Request, 0, MsgDecodedEnum.External_Object_Detection_Packet, false);

                    // Any phase found here counts as reaching negotiation, so
                    // EnsureNeogiationPhase passes before any packet has been checked.
                    if (previous != null)
                {
                    EnsureNeogiationPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(EnsureNeogiationPhase);
                    List<QIMsg> qIPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(previous.qIMsgs, MsgType.Specific_Request);
                    QIMsg SrqfskMessage = null,SrqgpMessage = null,SrqrepMessage = null,SrqenMessage = null,SrqrpMessage = null,SrqrprMessage = null, SrqfskMessage1 =null, SrqrepMessage1 = null;
                    List<MsgType> expectedMsgSeq = new List<MsgType>() { MsgType.srqfsk, MsgType.srqgp, MsgType.srqrep, MsgType.srqen };
                    //Verify Inserted Packet Sequence
                    SrqfskMessage = ObjComm.objhelper.GetExpectedQIMessage(previous.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.External_Object_Detection_Packet, 3);
                    // The first request is found with GetExpectedQIMessage, with no start index.
                    // Every later request uses GetExpectedLastQIMessage starting from the previous
                    // message's iMsgInd, so the chain only matches packets in that order.
                    if (SrqfskMessage != null && SrqfskMessage.msgType == MsgType.Specific_Request)
                    {
                        SeqPacketTest.UpdateTestResult(TestResult.PASS);
                        SeqPacketTest.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(SrqfskMessage.dStartTime,Units.mSec));
                        // VerifySpecificRequest_V2_0 and VerifySpecificRequest write their
                        // findings into SeqPackets. SeqPacketTest only collects timing and
                        // progress text.
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(SeqPackets, SrqfskMessage, 3, -1, 3, 1, 0);

                        // Ties SeqPacketTest to the first request's global packet index and start
                        // and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SeqPacketTest, SrqfskMessage.GlobalPktIndex, SrqfskMessage.dStartTime, SrqfskMessage.dStopTime);

                        // The BSUT's reply to SRQ/fsk must be of type srqfsk before the chain
                        // continues. Any other reply, or none, leads to the SeqPackets
                        // INCONCLUSIVE branch further down.
                        QIMsg fskResponse = ObjComm.objhelper.GetQImessageResponse(previous.qIMsgs, SrqfskMessage, MsgDecodedEnum.Unknown);
                        if(fskResponse != null && fskResponse.msgType == MsgType.srqfsk)
                        {
                            // Searches after SrqfskMessage.iMsgInd, so a matching packet sent
                            // earlier in the phase is not picked up.
                            SrqgpMessage = ObjComm.objhelper.GetExpectedLastQIMessage(previous.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.External_Object_Detection_Packet, 1, SrqfskMessage.iMsgInd);
                            if (SrqgpMessage != null)
                            {
                                SeqPacketTest.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(SrqgpMessage.dStartTime, Units.mSec));
                                ObjComm.objhelper.VerifySpecificRequest(SeqPackets, SrqgpMessage, 1, -1, 10, -1);

                                SrqrepMessage = ObjComm.objhelper.GetExpectedLastQIMessage(previous.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.External_Object_Detection_Packet, 5, SrqgpMessage.iMsgInd);
                                if (SrqrepMessage != null)
                                {
                                    SeqPacketTest.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(SrqrepMessage.dStartTime, Units.mSec));
                                    ObjComm.objhelper.VerifySpecificRequest(SeqPackets, SrqrepMessage, 5, -1, 62, -1);

                                    SrqrpMessage = ObjComm.objhelper.GetExpectedLastQIMessage(previous.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.External_Object_Detection_Packet, 4, SrqrepMessage.iMsgInd);
                                    if (SrqrpMessage != null)
                                    {
                                        SeqPacketTest.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(SrqrpMessage.dStartTime, Units.mSec));
                                        ObjComm.objhelper.VerifySpecificRequest(SeqPackets, SrqrpMessage, 4, -1, 10, -1);

                                        SrqrprMessage = ObjComm.objhelper.GetExpectedLastQIMessage(previous.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.External_Object_Detection_Packet, 2, SrqrpMessage.iMsgInd);
                                        if (SrqrprMessage != null)
                                        {
                                            SeqPacketTest.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(SrqrprMessage.dStartTime, Units.mSec));

                                            // The second request in this group reuses the numeric
                                            // argument of the first one. It is told apart only by
                                            // starting the search after SrqrprMessage.iMsgInd.
                                            SrqfskMessage1 = ObjComm.objhelper.GetExpectedLastQIMessage(previous.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.External_Object_Detection_Packet, 3, SrqrprMessage.iMsgInd);
                                            if (SrqfskMessage1 != null)
                                            {
                                                SeqPacketTest.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(SrqfskMessage1.dStartTime, Units.mSec));
                                                // The second SRQ/fsk check passes different trailing
                                                // values (0, 0, 0) from the first one (1, 0), so the
                                                // two checks are not interchangeable.
                                                ObjComm.objhelper.VerifySpecificRequest_V2_0(SeqPackets, SrqfskMessage1, 3,-1,0,0,0);

                                                // As with the first SRQ/fsk, only a reply of type
                                                // srqfsk lets the search for the remaining packets
                                                // go on.
                                                QIMsg Responsesrqfsk = ObjComm.objhelper.GetQImessageResponse(previous.qIMsgs, SrqfskMessage1, MsgDecodedEnum.Unknown);
                                                if (Responsesrqfsk != null && Responsesrqfsk.msgType == MsgType.srqfsk)
                                                {
                                                    SrqrepMessage1 = ObjComm.objhelper.GetExpectedLastQIMessage(previous.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.External_Object_Detection_Packet, 5, SrqfskMessage1.iMsgInd);
                                                    if (SrqrepMessage1 != null)
                                                    {
                                                        SeqPacketTest.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(SrqrepMessage1.dStartTime, Units.mSec));
                                                        ObjComm.objhelper.VerifySpecificRequest(SeqPackets, SrqrepMessage1, 5, -1, 63, -1);

                                                        SrqenMessage = ObjComm.objhelper.GetExpectedLastQIMessage(previous.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.External_Object_Detection_Packet, 0, SrqrepMessage1.iMsgInd);
                                                        if (SrqenMessage != null)
                                                        {
                                                            SeqPacketTest.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(SrqenMessage.dStartTime, Units.mSec));

                                                            // This summary line is appended only after all eight
                                                            // requests were found in order.
                                                            SeqPacketTest.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/fsk SRQ/rep SRQ/en ");

                                                            // The SRQ/en check uses the shorter
                                                            // VerifySpecificRequest overload, with 0 and 1 as
                                                            // its only values.
                                                            ObjComm.objhelper.VerifySpecificRequest(SeqPackets, SrqenMessage,0,1);

                                                            // Unlike the other lookups, the reply to SRQ/en is
                                                            // searched in the whole capture
                                                            // (qIvalidationhelper.qIMsgs) and not only in
                                                            // previous.qIMsgs. A reply that falls outside the
                                                            // chosen phase is therefore still found.
                                                            QIMsg en_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SrqenMessage, MsgDecodedEnum.Unknown);
                                                            if(en_Response != null)
                                                            {
                                                                // Only a reply of type srqfsk passes; any other
                                                                // reply type fails. In both cases the reply type is
                                                                // written to the description.
                                                                if(en_Response.msgType == MsgType.srqfsk)
                                                                DataResponse.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    DataResponse.UpdateTestResult(TestResult.FAIL);

                                                                DataResponse.UpdateTestDesc("Response obtained for SRQ/en data packet is " + en_Response.msgType.ToString());
                                                                // Links DataResponse to the reply packet's global
                                                                // index and timing, not to the SRQ/en request.
                                                                ModuleHelperTPR.Map_TestResult_Index_Timing(DataResponse, en_Response.GlobalPktIndex, en_Response.dStartTime, en_Response.dStopTime);
                                                            }
                                                            else
                                                            {
                                                                // No reply counts as INCONCLUSIVE, not FAIL, because
                                                                // the BSUT's behaviour could not be seen.
                                                                DataResponse.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                                DataResponse.UpdateTestDesc("No Response obtained for SRQ/en data packet");
                                                            }

                                                            // DataResponse reaches qITest only through this
                                                            // line, so it is missing from the report whenever
                                                            // the chain broke earlier.
                                                            qITest.AddTest(DataResponse);
                                                        }
                                                        else
                                                        {
                                                            // When a later step is missing, SeqPacketTest
                                                            // becomes INCONCLUSIVE, but the verifications
                                                            // already written into SeqPackets are kept.
                                                            SeqPacketTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                            SeqPacketTest.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        SeqPacketTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                        SeqPacketTest.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");
                                                    }
                                                }
                                                else
                                                {
                                                    // This branch marks SeqPackets, not SeqPacketTest,
                                                    // because the tester's packet was sent and only the
                                                    // BSUT's reply was wrong.
                                                    SeqPackets.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                    SeqPackets.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                                }
                                            }
                                            else
                                            {
                                                SeqPacketTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                SeqPacketTest.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");
                                            }
                                        }
                                        else
                                        {
                                            SeqPacketTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            SeqPacketTest.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun");
                                        }
                                    }
                                    else
                                    {
                                        SeqPacketTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        SeqPacketTest.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun");
                                    }
                                }
                                else
                                {
                                    SeqPacketTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    SeqPacketTest.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");
                                }
                            }
                            else
                            {
                                SeqPacketTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                                SeqPacketTest.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun");
                            }
                        }
                        else
                        {
                            SeqPackets.UpdateTestResult(TestResult.INCONCLUSIVE);
                            SeqPackets.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                        }
                    }
                    else
                    {
                        SeqPacketTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        SeqPacketTest.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");
                    }

                    // Both sequence results are attached however far the chain got, so partial
                    // progress text and verifications still appear in the report.
                    qITest.AddTest(SeqPacketTest);
                    qITest.AddTest(SeqPackets);
                }
                else
                {
                    // With no phase found, only EnsureNeogiationPhase is attached. The other three
                    // child results are never added.
                    EnsureNeogiationPhase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    EnsureNeogiationPhase.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.");
                    qITest.AddTest(EnsureNeogiationPhase);
                }
            }
            catch (Exception e)
            {
                // The exception is only logged. Child results attached before the throw stay in
                // qITest, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            return retValue;
        }

        

        /// <summary>
        /// Builds the wait condition used by waitforvalidMsgs: a single element expecting a
        /// Specific_Request with MsgDecodedEnum.Unknown, the flag false and the count 1. The two
        /// strings are the texts shown when the packet is or is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgsCheck = new List<StatusMessageElement>();
            StatusMessageElement elem = new StatusMessageElement(MsgType.Specific_Request, false, 1,MsgDecodedEnum.Unknown);
            
            elem.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            elem.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
           
            statusMsgsCheck.Add(elem);
            

            // Wraps the single-element list in a StatusMessage, with 1 as the second argument.
            StatusMessage statusMsg = new StatusMessage(statusMsgsCheck, 1);
            return statusMsg;
        }
    }
}
