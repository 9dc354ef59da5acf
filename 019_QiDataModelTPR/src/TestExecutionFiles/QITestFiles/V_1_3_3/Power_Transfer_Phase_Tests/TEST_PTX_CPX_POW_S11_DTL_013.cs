/*
 * Runs one power-transfer-phase compliance case in which the tester should send ADT/3e packets,
 * each after an ADT_3210 and a Control Error, and then grades the captured log. ExecuteTestcase
 * starts the service, sets up the tester with an extra log payload, waits on the checkpoints built
 * by AddStatusMsgs, stores the captured messages in qIvalidationhelpers and stops the service.
 * ValidateTest later passes the first stored capture to ValidateSubTest, which adds a tree of
 * level-2 results to the case result. ExecuteTestcase therefore has to store a capture before
 * ValidateTest runs, or the case is failed with a setup message.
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
    /// Uses ObjComm, testCase and qIvalidationhelpers from TCExecutionAbstract. ExecuteTestcase
    /// fills qIvalidationhelpers and the validation methods read it.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_013 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the bytes returned by UpdatePayload(0x36). The empty starting list is replaced
        /// before this class reads the field.
        /// </summary>
        List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            // Nothing below assigns ret, so this method returns false. The run's outcome is what
            // it stores in qIvalidationhelpers.
            bool ret = false;

            #region Start Service
            // Start_Service and Stop_Service surround the run whether or not the case is selected,
            // so a run that ends without an exception always stops the service again.
            ObjComm.Start_Service(testCase.TestId);
            #endregion

            #region Execute Test
            // An unselected case sends no tester commands and adds nothing to qIvalidationhelpers.
            // ValidateTest then fails it with the setup message if no capture is stored.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region Common for all tests
                payload = ObjComm.objhelper.UpdatePayload(0x36);
                // The additional log is the byte 0x36 followed by what UpdatePayload returned. For
                // example, a returned list of three bytes gives a four-byte list that starts with
                // 0x36.
                List<byte> ADTpayload = new List<byte>();
                ADTpayload.Add(0x36);
                ADTpayload.AddRange(payload);
                // PTx_Coil6 is passed to the start command, the test-scenario interaction and the
                // stored capture. The after-positioning interaction is given PTx_Coil1.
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
            // Only the first stored capture is graded. With no capture the case is marked FAIL
            // with a hint to check the setup, and ValidateSubTest is not called.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back through UpdateTestResult after
                // ValidateSubTest has added its sub-results.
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
        /// Grades the capture in a fixed order. It finds a power transfer phase that holds ADT/3e,
        /// then the ADT/3e in the chosen phase, then four occurrences of the three-packet sequence
        /// and the reply to each ADT/3e. A failure at one step skips the deeper steps. Each result
        /// is added to qITest as soon as it is decided.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                #region Level 2 Test Result
                // InsertedPacket and InsertedPacketResponse as built here are never added. The
                // loop creates new objects with numbered titles on each pass and adds those
                // instead.
                QITestResult ADTPowerPhase, ADTPacket, InsertedPacket , InsertedPacketResponse;
                ADTPowerPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                ADTPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/3e Packet", 2);
                InsertedPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                InsertedPacketResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/3e Packet", 4);
               
                #endregion
                #region Analyze Logs

                // This lookup only decides whether any power transfer phase holds an ADT/3e. Every
                // later check uses the phase returned by GetMaxPhaseMsgs on the next line.
                QIPhaseControl adtPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_3_Even);
                if (adtPhaseControl != null)
                {
                    adtPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_3_Even);
                    ADTPowerPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ADTPowerPhase);
                    QIMsg ADTMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(adtPhaseControl, MsgType.Auxiliary_Data_Transport_3_Even, 1);
                    // A null result means the chosen phase gave no ADT/3e for the count argument
                    // 1. Only ADTPacket is then added, as FAIL, and the sequence loop is skipped.
                    if (ADTMsg != null)
                    {
                        ADTPacket.UpdateTestResult(TestResult.PASS);
                        ADTPacket.UpdateTestDesc("Tester sent ADT/3e packet at " +  StaticHelpers.FormatTime(ADTMsg.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADTPacket, ADTMsg.GlobalPktIndex, ADTMsg.dStartTime, ADTMsg.dStopTime);
                        qITest.AddTest(ADTPacket);
                        // Sequence of packets to be inserted before ADT/3e packet
                        List<MsgType> InsertPackets = new List<MsgType> { MsgType.ADT_3210, MsgType.Control_Error, MsgType.Auxiliary_Data_Transport_3_Even };
                        // Set by each GetQImsgSequencefromList call through its out parameter and
                        // read later in the same pass.
                        List<MsgType> FoundMsgDifferences = null;
                        // i goes from 0 to 3 and is passed to the sequence lookup, so four
                        // sequences are checked. nthDescription gets i + 1, so the titles are
                        // built from 1 to 4.
                        for (int i = 0; i < 4; i++)
                        {
                            InsertedPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            InsertedPacketResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/3e Packet", 4);

                            // To analyze sequence of messages
                            List<QIMsg> qimsgSequence = ObjComm.objhelper.GetQImsgSequencefromList(adtPhaseControl.qIMsgs, InsertPackets, out FoundMsgDifferences, i);

                            // Because of the null-conditional, a null sequence does not equal 3. A
                            // missing sequence and a short sequence both take the FAIL branch.
                            if (qimsgSequence?.Count == InsertPackets.Count)
                            {
                                // For ADT/32 
                                if(qimsgSequence[0].msgType == MsgType.ADT_3210)
                                {
                                    // Reads the decoded PacketTypeToInject element of the leading
                                    // ADT_3210. A ParamValue of 0 is reported as RP/0 and passes.
                                    // Any other value fails and is reported with its DecodedVal.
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
                                // This check runs after the ADT_3210 check and overwrites the
                                // result and description set there. More than one entry in
                                // FoundMsgDifferences fails the sequence. Zero or one entry passes
                                // it and maps the timing to the first packet of the sequence.
                                if (FoundMsgDifferences.Count > 1)
                                {
                                    InsertedPacket.UpdateTestResult(TestResult.FAIL);
                                    InsertedPacket.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/3e");
                                }
                                else
                                {
                                    InsertedPacket.UpdateTestResult(TestResult.PASS);
                                    // Since MsgType.ADT_3210 is not in MSGTypes list, mapping the indexes for the packet ADT_3210 with ADT_3e 
                                    InsertedPacket.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/3e at " + StaticHelpers.FormatTime(qimsgSequence.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(InsertedPacket, qimsgSequence.First().GlobalPktIndex, qimsgSequence.First().dStartTime, qimsgSequence.First().dStopTime);
                                }
                                // Takes the ADT/3e out of the matched sequence so that its reply
                                // can be looked up in the phase's full message list.
                                QIMsg AddMessage = qimsgSequence.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_3_Even); 
                                if (AddMessage != null)
                                {
                                    QIMsg Response = ObjComm.objhelper.GetQImessageResponse(adtPhaseControl.qIMsgs, AddMessage); 
                                    if (Response != null)
                                    {
                                        // An ERR or ACK reply passes. NAK_0001 or NAK_0000 is
                                        // inconclusive. Any other reply type leaves the result as
                                        // it was when the object was created, but still gets the
                                        // description and timing.
                                        if (Response.msgType == MsgType.ERR_0000 || Response.msgType == MsgType.ACK_0000)
                                            InsertedPacketResponse.UpdateTestResult(TestResult.PASS);
                                        else if (Response.msgType == MsgType.NAK_0001 || Response.msgType == MsgType.NAK_0000)
                                            InsertedPacketResponse.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        // index mapping to ADT
                                        InsertedPacketResponse.UpdateTestDesc("BSUT generated " + Response.msgType + " response for ADT/3e packet at" + StaticHelpers.FormatTime(Response.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(InsertedPacketResponse, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime); 

                                    }
                                    else
                                    {
                                        // No reply at all fails the response check. The
                                        // description gives the ADT/3e start time.
                                        InsertedPacketResponse.UpdateTestResult(TestResult.FAIL);
                                        InsertedPacketResponse.UpdateTestDesc("No Response is observed for ADT/3e packet at " + StaticHelpers.FormatTime(AddMessage.dStartTime));

                                    }

                                }

                            }
                            else
                            {
                                InsertedPacket.UpdateTestResult(TestResult.FAIL);
                                InsertedPacket.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/3e for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                // When the sequence is not matched, the response check also fails,
                                // and it gets no description or timing.
                                InsertedPacketResponse.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both results are added on each pass that does not throw. A found
                            // ADT/3e therefore leads to up to four sequence/response pairs under
                            // qITest.
                            qITest.AddTest(InsertedPacket);
                            qITest.AddTest(InsertedPacketResponse);
                        }
                    }
                    else
                    {
                        ADTPacket.UpdateTestResult(TestResult.FAIL);
                        ADTPacket.UpdateTestDesc("Tester unable to send ADT/3e data packet.");
                        qITest.AddTest(ADTPacket);
                    }
                }
                else
                {
                    ADTPowerPhase.UpdateTestResult(TestResult.FAIL);
                    ADTPowerPhase.UpdateTestDesc("Tester unable to send ADT/3e data packet.");
                    qITest.AddTest(ADTPowerPhase);
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and not rethrown. Results already added
                // to qITest stay, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return ret;
        }
        /// <summary>
        /// Builds the two checkpoints given to waitforvalidMsgs. A Control Error marks
        /// communication with the BSUT, and an ADT/3e marks the tester sending its packet. Each
        /// checkpoint carries its own text for the received and not-yet-received cases.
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
                //Tester has sent ADT/3e
                new StatusMessageElement(MsgType.Auxiliary_Data_Transport_3_Even, false, 2, MsgDecodedEnum.nameNotFound, null)
                {
                    strReceivedExpData = $"Tester sent ADT/3e data packet.",
                    strNotreceivedExpData = "Tester yet to send ADT/3e, please adjust the coil!"
                }
            };
            StatusMessage statusMessage = new StatusMessage(statusmsgelements, 2);
            return statusMessage;
        }
    }
}
