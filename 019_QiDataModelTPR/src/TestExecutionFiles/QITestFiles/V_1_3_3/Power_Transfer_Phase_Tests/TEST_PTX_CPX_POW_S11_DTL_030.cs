/*
 * Runs a Qi power transfer check on reference coil RefCoil_11 that targets the proprietary 0x68
 * packet, ReceivedProprietary3WirePacket. ExecuteTestcase captures the message traffic and stores
 * it in the shared qIvalidationhelpers list. ValidateTest reads the first entry of that list, so
 * the capture must exist before validation runs. ValidateSubTest confirms the Power Transfer Phase
 * and the 0x68 packet, then checks up to four RP/0, CE, PROP sequences and the BSUT's ACK or NAK
 * to each PROP. Each finding is recorded as a numbered sub-result.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Outcomes are recorded in testCase.TestResultObject. The boolean returns of ExecuteTestcase,
    /// ValidateTest and ValidateSubTest are false on every path.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_030 : TCExecutionAbstract
    {
        /// <summary>
        /// Performs the capture run and hands the captured messages to validation through
        /// qIvalidationhelpers. The returned flag is never set here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The service is stopped after the selected-case block whether or not that block ran,
            // so the start and stop always pair up.
            ObjComm.Start_Service(testCase.TestId);

            // When the case is not selected nothing is captured, and ValidateTest reports "Could
            // not capture complete messages".
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> ListofTestFunctions = new List<byte>();
                // The empty list created above is discarded and replaced by the decoded list of
                // all test functions.
                ListofTestFunctions = ObjComm.EnumDecodeV_1_3(ALLTestFunctions);

                CoilType testingCoilType = CoilType.RefCoil_11;

                // The literal arguments are passed as written, with the Power_Transfer_Phase
                // section and the RefCoil_11 coil.
                ObjComm.StartTestCase_V_1_3(3, testingCoilType, SectionID.Power_Transfer_Phase, true, true, ListofTestFunctions, false, -1, true, 0, false, false);

                // ReComm with no coil comes first, then Comm with the test coil, so the link is
                // set up again on the test coil before waiting.
                ObjComm.Pol_UserInteractions(TestAction.ReComm, CoilType.None);

                ObjComm.Pol_UserInteractions(TestAction.Comm, testingCoilType);

                // Waits up to the two-minute timing parameter for the milestones from
                // AddStatusMsgs: communication established and PROP 0x68 sent.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The captured messages are stored with the coil type and no compliance subtest.
                // Only index 0 is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                        ComplianceSubtestEnum.Not_Applicable, testingCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        /// <summary>
        /// Runs ValidateSubTest on the first captured entry and writes the overall outcome to
        /// testCase.TestResultObject.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;

            // With no captured entry the test fails outright with a setup hint and no sub-results.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                
                // After the sub-results are added, the object's current TestResult is passed back
                // into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        /// <summary>
        /// Produces sub-results 1 to 4 in a chain of checks. A missing phase stops after result 1,
        /// and a missing 0x68 packet stops after result 2.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // Results 1 to 4 cover the phase, the 0x68 packet, the inserted sequence and the
                // response.
                QITestResult powerTransferPhasetest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult PropResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 0x68 Packet", 2);
                QITestResult inserteTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QITestResult responseTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x68 Packet", 4);

                // The phase found here provides the qIMsgs list searched by every check below.
                QIPhaseControl expectedPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0);

                

                if (expectedPhase != null)
                {
                    powerTransferPhasetest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(powerTransferPhasetest);

                    // Searches the phase for a ReceivedProprietary3WirePacket. When one is found,
                    // result 2 passes and takes that packet's index and timing.
                    QIMsg expectedProppacket = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedPhase, MsgType.ReceivedProprietary3WirePacket, 1);

                    if (expectedProppacket != null)
                    {
                        PropResult.UpdateTestResult(TestResult.PASS);
                        PropResult.UpdateTestDesc("Tester sent Proprietary packet at " + expectedProppacket.dStartTime.FormatTime(Units.MICRO));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(PropResult, expectedProppacket.GlobalPktIndex, expectedProppacket.dStartTime, expectedProppacket.dStopTime);

                        qITest.AddTest(PropResult);

                        // A matched run must be an RP (SetECPrimitive), a CE
                        // (CommunicationsPhase), then the 0x68 PROP, which is three packets.
                        List<MsgType> PropSequence = new List<MsgType>()
                        {
                            MsgType.SetECPrimitive,
                            MsgType.CommunicationsPhase,
                            MsgType.ReceivedProprietary3WirePacket,
                        };

                        List<MsgType> missingmsgs = null;
                        // Tries occurrences 0 to 3 of the sequence. Each pass appends a newly
                        // built sequence result and a response result.
                        for (int i = 0; i < 4; i++)
                        {
                            // missingmsgs is written by the helper and consulted only when the
                            // returned list has the full length.
                            List<QIMsg> packets = ObjComm.objhelper.GetQImsgSequencefromList(expectedPhase.qIMsgs, PropSequence, out missingmsgs, i);
                            inserteTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                            // A null packets list compares as null, which is unequal to 3, so no
                            // match means FAIL. For example, i = 0 reports "for 1 time".
                            if ((packets?.Count) == (PropSequence.Count))
                            {
                                // RP must decode to 0. Any other value fails and is shown with its
                                // decoded value.
                                if (packets[0].msgType == MsgType.SetECPrimitive)
                                {
                                    QIMsgElement RP = ObjComm.objhelper.GetQIdecodedElement(packets[0].iMsgElements, MsgDecodedEnum.RP);

                                    if (RP.ParamValue == 0)
                                    {
                                        inserteTestResult.UpdateTestResult(TestResult.PASS);
                                        inserteTestResult.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + packets.First().dStartTime.FormatTime(Units.MICRO));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(inserteTestResult, packets.First().GlobalPktIndex, packets.First().dStartTime, packets.First().dStopTime);
                                    }
                                    else
                                    {
                                        inserteTestResult.UpdateTestResult(TestResult.FAIL);
                                        inserteTestResult.UpdateTestDesc("Tester sent RP/" + RP.DecodedVal + " in the sequence, at " + packets.First().dStartTime.FormatTime(Units.MICRO));
                                    }
                                }

                                // If two or more message types are missing the sequence fails;
                                // otherwise it passes with the first packet's timing. This check
                                // follows the RP check.
                                if (missingmsgs.Count > 1)
                                {
                                    inserteTestResult.UpdateTestResult(TestResult.FAIL);
                                    inserteTestResult.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
                                }
                                else
                                {
                                    inserteTestResult.UpdateTestResult(TestResult.PASS);
                                    inserteTestResult.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + packets.First().dStartTime.FormatTime(Units.MICRO));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(inserteTestResult, packets.First().GlobalPktIndex, packets.First().dStartTime, packets.First().dStopTime);
                                }

                                //ControlErrorResponse
                                QIMsg expectedResponse = packets.Find(x => x.msgType == MsgType.ReceivedProprietary3WirePacket);

                                // The reply is checked only when the 0x68 PROP is among the
                                // matched packets. Otherwise responseTestResult keeps whatever it
                                // held before this pass.
                                if (expectedResponse != null)
                                {
                                    // Looks up the BSUT's reply to this PROP in the phase's
                                    // messages, matched on ControlErrorResponse.
                                    QIMsg QiResp = ObjComm.objhelper.GetQImessageResponse(expectedPhase.qIMsgs, expectedResponse, MsgDecodedEnum.ControlErrorResponse);
                                    responseTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x68 Packet", 4);

                                    if (QiResp != null)
                                    {
                                        // ACK types pass and NAK types warn. Other reply types
                                        // leave the status as it was, but the description and
                                        // timing are still set.
                                        if (QiResp.msgType == MsgType.CommAckMsg || QiResp.msgType == MsgType.CommAck_HSmessage)
                                            responseTestResult.UpdateTestResult(TestResult.PASS);
                                        else if (QiResp.msgType == MsgType.NAK || QiResp.msgType == MsgType.NAK_HSmessage)
                                            responseTestResult.UpdateTestResult(TestResult.Warning);

                                        responseTestResult.UpdateTestDesc("BSUT generated " + QiResp.msgType + " response for PROP packet at " + QiResp.dStartTime.FormatTime(Units.MICRO));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(responseTestResult, QiResp.GlobalPktIndex, QiResp.dStartTime, QiResp.dStopTime);
                                    }
                                    else
                                    {
                                        // With no reply the check fails, and the reported time
                                        // comes from the PROP packet.
                                        responseTestResult.UpdateTestResult(TestResult.FAIL);
                                        responseTestResult.UpdateTestDesc("No Response is observed for PROP packet at " + expectedResponse.dStartTime.FormatTime(Units.MICRO));
                                    }
                                }
                            }
                            else
                            {
                                // The occurrence number is i + 1 because the loop index starts at
                                // zero.
                                inserteTestResult.UpdateTestResult(TestResult.FAIL);
                                inserteTestResult.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (i + 1) + " time.");
                            }

                            // One sequence result and one response result are added per pass, so
                            // eight entries follow results 1 and 2 in a full run.
                            qITest.AddTest(inserteTestResult);
                            qITest.AddTest(responseTestResult);
                        }
                    }
                    else
                    {
                        PropResult.UpdateTestResult(TestResult.FAIL);
                        PropResult.UpdateTestDesc("Tester failed to send PROP packet.");
                        qITest.AddTest(PropResult);
                    }
                }
                else
                {
                    powerTransferPhasetest.UpdateTestResult(TestResult.FAIL);
                    powerTransferPhasetest.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(powerTransferPhasetest);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged to the debug console with the test id. Results
                // already added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleWindow, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return result;
        }

        #region "AddStatusMsgs"
        /// <summary>
        /// Supplies the two milestones that waitforvalidMsgs reports during capture, each with a
        /// received and a not-received message.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> StMsgs = new List<StatusMessageElement>();

            StatusMessageElement tempMsg;
            // Milestone one is CommunicationsPhase, and its not-received message prompts a coil
            // adjustment.
            tempMsg = new StatusMessageElement(MsgType.CommunicationsPhase, false, 1);
            tempMsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            tempMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StMsgs.Add(tempMsg);

            // Milestone two is the 0x68 PROP, ReceivedProprietary3WirePacket, the same type that
            // validation searches for.
            tempMsg = new StatusMessageElement(MsgType.ReceivedProprietary3WirePacket, false, 2);
            tempMsg.strReceivedExpData = "Tester sent Prop 0x68 data packet.";
            tempMsg.strNotreceivedExpData = "Tester yet to send Prop 0x68, please adjust the coil!";
            StMsgs.Add(tempMsg);

            // 2 equals the number of milestone entries in the list.
            return new StatusMessage(StMsgs, 2);
        }

        #endregion

        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}
