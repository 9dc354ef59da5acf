/*
 * Runs one power-transfer-phase compliance case in which the tester should send ADT/3o packets,
 * each after an ADT_3210 and a Control Error, and then grades the captured log. ExecuteTestcase
 * starts the service, gives the tester a payload built around 0x37, waits for the checkpoints from
 * AddStatusMsgs, saves the capture in qIvalidationhelpers and stops the service. ValidateTest
 * grades only the first saved capture through ValidateSubTest, which adds nested results under the
 * case result. Without a saved capture the case fails with a setup message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataModelTPR;
using AppFrameWork;
using QiDataResultsModel;
using System.Xml.Serialization;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Relies on ObjComm, testCase and qIvalidationhelpers from TCExecutionAbstract. The capture
    /// stored by ExecuteTestcase is what the validation methods read.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_014 : TCExecutionAbstract
    {
        /// <summary>
        /// Receives the list from UpdatePayload(0x37). The initial empty list is overwritten before
        /// this class reads the field.
        /// </summary>
        List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            // ret is never reassigned, so false is returned. The useful output is the capture
            // added to qIvalidationhelpers.
            bool ret = false;

            #region Start Service
            // The service is started and stopped around the run even for an unselected case, so it
            // is stopped on every path that returns normally.
            ObjComm.Start_Service(testCase.TestId);
            #endregion

            #region Execute Test
            // When the case is not selected, no commands are sent and no capture is added.
            // ValidateTest fails it if qIvalidationhelpers is empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region Common for all tests
                payload = ObjComm.objhelper.UpdatePayload(0x37);
                // The payload handed to the start command as AdditionalLog is 0x37 followed by the
                // returned bytes. For example, two returned bytes give a three-byte list whose
                // first byte is 0x37.
                List<byte> ADTpayload = new List<byte>();
                ADTpayload.Add(0x37);
                ADTpayload.AddRange(payload);
                // PTx_Coil6 goes to the start command, the test-scenario interaction and the saved
                // capture. The after-positioning interaction uses PTx_Coil1.
                CoilType coil = CoilType.PTx_Coil6;
                #endregion 

               
                #region Command 1

                #region Send Commands 

                // To start PPP: Test Case Command
                ObjComm.StartTestCase_V_1_3(3, Coil: coil, CheckTPringexe: true, CheckTPObject: true, AdditionalLog: ADTpayload);

                // Power Transfer Phase Start or Stop
                ObjComm.Pol_UserInteractions(TestAction.AfterCoilPositioning, CoilType.PTx_Coil1, true, true, false);

                // Power Transfer Phase Message Test Point
                ObjComm.Pol_UserInteractions(TestAction.TestScenario, coil);

                #endregion

                #region  Wait for all response from DUT 

                // Check for non-null responses from ss
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                #endregion

                #region Collect Log Data for Test Case
                // Store the captured messages for validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, coil));
                #endregion

                
                #endregion Command 1 
          

            }
            #endregion

            #region Stop Service
            ObjComm.Stop_Service(testCase.TestId);
            #endregion

            return ret;

        }

        /// <summary>
        /// Validates the Test case. 
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;
            #region Validate Test 
            // Only qIvalidationhelpers[0] is graded. An empty list sets FAIL with a re-run hint
            // and skips ValidateSubTest.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the TestResult already held by the object back through UpdateTestResult
                // once the sub-results are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            #endregion

            return ret;
        }

        /// <summary>
        /// Checks, in order, that a power transfer phase holds ADT/3o, that the selected phase
        /// yields an ADT/3o, and then four occurrences of the three-packet sequence and the reply
        /// to each ADT/3o. A failed step prevents the deeper ones. Results are appended to qITest
        /// as each is settled.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                #region Level 2 Test Result
                // The InsertedPacket and InsertedPacketResponse objects built here are never
                // added. Each loop pass replaces them with titled objects and adds those.
                QITestResult ADTPowerPhase, ADTPacket, InsertedPacket, InsertedPacketResponse;
                ADTPowerPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                ADTPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/3o Packet", 2);
                InsertedPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                InsertedPacketResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/3o Packet", 4);

                #endregion
                #region Analyze Logs

                // This lookup only tests whether some power transfer phase holds an ADT/3o. The
                // phase actually examined is the one GetMaxPhaseMsgs returns next.
                QIPhaseControl adtPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_3_Odd);
                if (adtPhaseControl != null)
                {
                    adtPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_3_Odd);
                    ADTPowerPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ADTPowerPhase);
                    QIMsg ADTMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(adtPhaseControl, MsgType.Auxiliary_Data_Transport_3_Odd, 1);
                    // When no ADT/3o comes back for the count argument 1, only ADTPacket is added,
                    // as FAIL, and the loop never runs.
                    if (ADTMsg != null)
                    {
                        ADTPacket.UpdateTestResult(TestResult.PASS);
                        ADTPacket.UpdateTestDesc("Tester sent ADT/3o packet at " + StaticHelpers.FormatTime(ADTMsg.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADTPacket, ADTMsg.GlobalPktIndex, ADTMsg.dStartTime, ADTMsg.dStopTime);
                        qITest.AddTest(ADTPacket);
                        // Sequence of packets to be inserted before ADT/3o packet
                        List<MsgType> InsertPackets = new List<MsgType> { MsgType.ADT_3210, MsgType.Control_Error, MsgType.Auxiliary_Data_Transport_3_Odd };
                        // Assigned by each GetQImsgSequencefromList call through its out parameter
                        // and checked later in the same pass.
                        List<MsgType> FoundMsgDifferences = null;
                        // i takes the values 0, 1, 2 and 3 as the occurrence index of the lookup,
                        // so four sequences are checked. nthDescription receives 1 to 4 for the
                        // titles.
                        for (int i = 0; i < 4; i++)
                        {
                            // Here the sequence is looked up before the pass's two result objects
                            // are created. They do not depend on it.
                            List<QIMsg> qimsgSequence = ObjComm.objhelper.GetQImsgSequencefromList(adtPhaseControl.qIMsgs, InsertPackets, out FoundMsgDifferences, i);
                            InsertedPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            InsertedPacketResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/3o Packet", 4);

                            // A null sequence makes the null-conditional comparison false, as does
                            // a sequence shorter or longer than three, and both lead to the FAIL
                            // branch.
                            if (qimsgSequence?.Count == InsertPackets.Count)
                            {
                                // For ADT/32 
                                if(qimsgSequence[0].msgType == MsgType.ADT_3210)
                                {
                                    // Reads PacketTypeToInject from the leading ADT_3210. Zero is
                                    // reported as RP/0 and passes. Any other value fails and is
                                    // reported with its DecodedVal.
                                    QIMsgElement PacketContent = ObjComm.objhelper.GetQIdecodedElement(qimsgSequence[0].iMsgElements, MsgDecodedEnum.PacketTypeToInject);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(InsertedPacket, qimsgSequence[0].GlobalPktIndex, qimsgSequence[0].dStartTime, qimsgSequence[0].dStopTime);
                                    if (PacketContent.ParamValue == 0)
                                    {
                                        InsertedPacket.UpdateTestResult(TestResult.PASS);
                                        InsertedPacket.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(qimsgSequence.First().dStartTime));
                                    }
                                    else
                                    {
                                        InsertedPacket.UpdateTestResult(TestResult.FAIL);
                                        InsertedPacket.UpdateTestDesc("Tester sent RP/" + PacketContent.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(qimsgSequence.First().dStartTime));

                                    }
                                }
                                // Evaluated after the ADT_3210 check, so its result and
                                // description replace the ones set there. Two or more differences
                                // fail the sequence. Fewer pass it, with timing mapped to the
                                // first packet.
                                if (FoundMsgDifferences.Count > 1)
                                {
                                    InsertedPacket.UpdateTestResult(TestResult.FAIL);
                                    InsertedPacket.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/3o");
                                }
                                else
                                {
                                    // Since MsgType.ADT_3210 is not in MSGTypes list, mapping the indexes for the packet ADT_3210 with ADT_32
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(InsertedPacket, qimsgSequence.First().GlobalPktIndex, qimsgSequence.First().dStartTime, qimsgSequence.First().dStopTime);
                                    InsertedPacket.UpdateTestResult(TestResult.PASS);
                                    InsertedPacket.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/3o at " + StaticHelpers.FormatTime(qimsgSequence.First().dStartTime));
                                }
                                // The ADT/3o within the matched sequence is the message whose
                                // reply is searched for in the whole phase list.
                                QIMsg AddMessage = qimsgSequence.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_3_Odd);
                                if (AddMessage != null)
                                {
                                    QIMsg Response = ObjComm.objhelper.GetQImessageResponse(adtPhaseControl.qIMsgs, AddMessage);
                                    if (Response != null)
                                    {
                                        // ERR or ACK gives PASS, and NAK_0001 or NAK_0000 gives
                                        // INCONCLUSIVE. Any other reply type keeps the object's
                                        // initial result, though timing and description are still
                                        // set.
                                        if (Response.msgType == MsgType.ERR_0000 || Response.msgType == MsgType.ACK_0000)
                                            InsertedPacketResponse.UpdateTestResult(TestResult.PASS);
                                        else if (Response.msgType == MsgType.NAK_0001 || Response.msgType == MsgType.NAK_0000)
                                            InsertedPacketResponse.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(InsertedPacketResponse, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);
                                        // index mapping to ADT
                                        InsertedPacketResponse.UpdateTestDesc("BSUT generated " + Response.msgType + " response for ADT/3o packet at" + StaticHelpers.FormatTime(Response.dStartTime));
                                    }
                                    else
                                    {
                                        // The absence of any reply fails the response check, timed
                                        // at the ADT/3o start.
                                        InsertedPacketResponse.UpdateTestResult(TestResult.FAIL);
                                        InsertedPacketResponse.UpdateTestDesc("No Response is observed for ADT/3o packet at " + StaticHelpers.FormatTime(AddMessage.dStartTime));
                                    }

                                }

                            }
                            else
                            {
                                InsertedPacket.UpdateTestResult(TestResult.FAIL);
                                InsertedPacket.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/3o for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                // An unmatched sequence also fails the response check, without
                                // description or timing.
                                InsertedPacketResponse.UpdateTestResult(TestResult.FAIL);
                            }
                            // Each pass that completes adds its pair of results. Once the ADT/3o
                            // is found, qITest gets up to four pairs.
                            qITest.AddTest(InsertedPacket);
                            qITest.AddTest(InsertedPacketResponse);
                        }
                    }
                    else
                    {
                        ADTPacket.UpdateTestResult(TestResult.FAIL);
                        ADTPacket.UpdateTestDesc("Tester unable to send ADT/3o data packet.");
                        qITest.AddTest(ADTPacket);
                    }
                }
                else
                {
                    ADTPowerPhase.UpdateTestResult(TestResult.FAIL);
                    ADTPowerPhase.UpdateTestDesc("Tester unable to send ADT/3o data packet.");
                    qITest.AddTest(ADTPowerPhase);
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Exceptions are written to the debug log with the test id and not rethrown.
                // Results already added remain in qITest, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return ret;
        }
        /// <summary>
        /// Supplies waitforvalidMsgs with two checkpoints, a Control Error for communication with
        /// the BSUT and an ADT/3o for the tester's packet. Each has operator text for when it has
        /// been seen and when it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmsgelements = new List<StatusMessageElement>
            {
                //Tester established communication with DUT
                new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.nameNotFound, null)
                {
                    strReceivedExpData = "Tester establishes Communication with BSUT.",
                    strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
                },
                //Tester has sent ADT/3o
                new StatusMessageElement(MsgType.Auxiliary_Data_Transport_3_Odd, false, 2, MsgDecodedEnum.nameNotFound, null)
                {
                    strReceivedExpData = $"Tester sent ADT/3o data packet.",
                    strNotreceivedExpData = "Tester yet to send ADT/3o, please adjust the coil!"
                }
            };
            StatusMessage statusMessage = new StatusMessage(statusmsgelements, 2);
            return statusMessage;
        }
    }
}
