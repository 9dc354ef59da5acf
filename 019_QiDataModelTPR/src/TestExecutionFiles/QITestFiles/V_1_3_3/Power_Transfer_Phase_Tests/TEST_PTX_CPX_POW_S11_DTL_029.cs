/*
 * Runs a Qi power transfer check on reference coil RefCoil_11 in two stages. ExecuteTestcase
 * drives the tester and captures the message traffic; ValidateTest later judges that capture. The
 * capture passes from the first stage to the second through the shared qIvalidationhelpers list,
 * so ExecuteTestcase must have run with the case selected before validation finds anything to
 * check. Validation looks for four things in order: the Power Transfer Phase, a proprietary 0x58
 * packet (ReceivedControlErrorProp) in it, up to four RP/0, CE, PROP sequences, and the BSUT's
 * reply to each PROP. Each finding becomes a numbered sub-result on the test's result object.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// The verdict lives in testCase.TestResultObject and its sub-results. The boolean returns of
    /// ExecuteTestcase, ValidateTest and ValidateSubTest are false on every path.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_029 : TCExecutionAbstract
    {
        /// <summary>
        /// Drives one capture run and stores the captured messages for ValidateTest. The returned
        /// flag is not set anywhere in this method.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service and Stop_Service bracket the run. Stop_Service runs even when the case
            // is not selected, so every start is paired with a stop.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case adds nothing to qIvalidationhelpers, and ValidateTest then takes
            // its FAIL branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> ListofTestFunctions = new List<byte>();
                // The list created on the line above is replaced at once by the decoded list of
                // all test functions.
                ListofTestFunctions = ObjComm.EnumDecodeV_1_3(ALLTestFunctions);

                CoilType testingCoilType = CoilType.RefCoil_11;

                // The literal arguments are passed through exactly as written. The section is
                // Power_Transfer_Phase and the coil is the one chosen above.
                ObjComm.StartTestCase_V_1_3(3, testingCoilType, SectionID.Power_Transfer_Phase, true, true, ListofTestFunctions, false, -1, true, 0, false, false);

                // The ReComm prompt, with no coil, comes before the Comm prompt with the test
                // coil, so communication is set up again on RefCoil_11 before the wait starts.
                ObjComm.Pol_UserInteractions(TestAction.ReComm, CoilType.None);

                ObjComm.Pol_UserInteractions(TestAction.Comm, testingCoilType);

                // The wait is bounded by the two-minute timing parameter. AddStatusMsgs supplies
                // the two milestones it reports: communication established and PROP 0x58 sent.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Whatever messages were captured are wrapped with the coil type and no compliance
                // subtest. Only the first entry of this list is validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                        ComplianceSubtestEnum.Not_Applicable, testingCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        /// <summary>
        /// Validates only qIvalidationhelpers[0]. Sub-results are attached to
        /// testCase.TestResultObject by ValidateSubTest.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;

            // An empty list means no capture was stored. The whole test then fails with a setup
            // message and no sub-results.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                
                // The object's own current TestResult is fed back into UpdateTestResult after
                // ValidateSubTest has added its sub-results.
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
        /// Builds sub-results 1 to 4 and adds them to qITest. Each later check runs only if the
        /// earlier one found its packet. A missing phase yields only result 1; a missing PROP
        /// yields results 1 and 2.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // The number after each description orders the four sub-result kinds: phase, PROP
                // packet, inserted sequence, response.
                QITestResult powerTransferPhasetest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult PropResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 0x58 Packet", 2);
                QITestResult inserteTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QITestResult responseTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x58 Packet", 4);

                // The returned phase, if any, supplies the qIMsgs list that every later search
                // runs over.
                QIPhaseControl expectedPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,  Phase_Type.Power_transfer_Phase, 0, 0);

                

                if (expectedPhase != null)
                {
                    powerTransferPhasetest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(powerTransferPhasetest);

                    // Searches the phase for a ReceivedControlErrorProp packet. Finding one passes
                    // result 2 and maps the packet's index and timing onto the result.
                    QIMsg expectedProppacket = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedPhase, MsgType.ReceivedControlErrorProp, 1);

                    if (expectedProppacket != null)
                    {
                        PropResult.UpdateTestResult(TestResult.PASS);
                        PropResult.UpdateTestDesc("Tester sent Proprietary packet at " + expectedProppacket.dStartTime.FormatTime(Units.MICRO));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(PropResult, expectedProppacket.GlobalPktIndex, expectedProppacket.dStartTime, expectedProppacket.dStopTime);

                        qITest.AddTest(PropResult);

                        // The expected order is an RP packet (SetECPrimitive), then a CE
                        // (CommunicationsPhase), then the PROP. The list's count, three, is the
                        // length a found sequence must match.
                        List<MsgType> PropSequence = new List<MsgType>()
                        {
                            MsgType.SetECPrimitive,
                            MsgType.CommunicationsPhase,
                            MsgType.ReceivedControlErrorProp,
                        };

                        List<MsgType> missingmsgs = null;
                        // Checks up to four occurrences of the sequence, with i as the occurrence
                        // index. Each pass adds its own fresh sequence result plus a response
                        // result.
                        for (int i = 0; i < 4; i++)
                        {
                            // missingmsgs is filled by the helper on each pass. It is read below
                            // only after the length check passes.
                            List<QIMsg> packets = ObjComm.objhelper.GetQImsgSequencefromList(expectedPhase.qIMsgs, PropSequence, out missingmsgs, i);
                            inserteTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                            // A null packets list makes the left side null, which never equals 3,
                            // so a search that finds nothing fails. For example, i = 2 reports the
                            // failure "for 3 time".
                            if ((packets?.Count) == (PropSequence.Count))
                            {
                                // The RP value is judged only when the sequence starts with
                                // SetECPrimitive. Any nonzero RP fails and is reported with its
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

                                // More than one missing message type fails the sequence. Zero or
                                // one missing marks it PASS with the first packet's timing, and
                                // this verdict comes after the RP/0 check.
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
                                QIMsg expectedResponse = packets.Find(x => x.msgType == MsgType.ReceivedControlErrorProp);

                                // The reply is looked for only when the PROP packet is among the
                                // matched packets. Otherwise this pass adds whatever
                                // responseTestResult already held.
                                if (expectedResponse != null)
                                {
                                    // Finds the BSUT's reply to this PROP within the phase,
                                    // matched on ControlErrorResponse.
                                    QIMsg QiResp = ObjComm.objhelper.GetQImessageResponse(expectedPhase.qIMsgs, expectedResponse, MsgDecodedEnum.ControlErrorResponse);
                                    responseTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Proprietary 0x58 Packet", 4);

                                    if (QiResp != null)
                                    {
                                        // An ACK passes and a NAK gives a Warning. Any other reply
                                        // type leaves the result's status unchanged but still gets
                                        // the description and timing.
                                        if (QiResp.msgType == MsgType.CommAckMsg || QiResp.msgType == MsgType.CommAck_HSmessage)
                                            responseTestResult.UpdateTestResult(TestResult.PASS);
                                        else if (QiResp.msgType == MsgType.NAK || QiResp.msgType == MsgType.NAK_HSmessage)
                                            responseTestResult.UpdateTestResult(TestResult.Warning);

                                        responseTestResult.UpdateTestDesc("BSUT generated " + QiResp.msgType + " response for PROP packet at " + QiResp.dStartTime.FormatTime(Units.MICRO));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(responseTestResult, QiResp.GlobalPktIndex, QiResp.dStartTime, QiResp.dStopTime);

                                    }
                                    else
                                    {
                                        // No reply fails the check, and the time is taken from the
                                        // PROP packet itself.
                                        responseTestResult.UpdateTestResult(TestResult.FAIL);
                                        responseTestResult.UpdateTestDesc("No Response is observed for PROP packet at " + expectedResponse.dStartTime.FormatTime(Units.MICRO));
                                    }
                                }
                            }
                            else
                            {
                                // The sequence result is named by occurrence. i is zero-based, so
                                // 1 is added for the message.
                                inserteTestResult.UpdateTestResult(TestResult.FAIL);
                                inserteTestResult.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (i + 1) + " time.");
                            }

                            // Both results are added once per pass, so a full run adds eight
                            // entries after results 1 and 2.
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
                // Any exception is only logged, with the test id, to the debug console.
                // Sub-results added before the exception stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleWindow, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return result;
        }

        #region "AddStatusMsgs"
        /// <summary>
        /// Builds the two milestones that waitforvalidMsgs reports while it waits. Each milestone
        /// has a message for when it is received and one for when it is not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> StMsgs = new List<StatusMessageElement>();

            StatusMessageElement tempMsg;
            // The first milestone is CommunicationsPhase, and its not-received message asks the
            // user to adjust the coil.
            tempMsg = new StatusMessageElement(MsgType.CommunicationsPhase, false, 1);
            tempMsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            tempMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StMsgs.Add(tempMsg);

            // The second milestone is the 0x58 PROP (ReceivedControlErrorProp), in the same type
            // that ValidateSubTest searches for.
            tempMsg = new StatusMessageElement(MsgType.ReceivedControlErrorProp, false, 2);
            tempMsg.strReceivedExpData = "Tester sent Prop 0x58 data packet.";
            tempMsg.strNotreceivedExpData = "Tester yet to send Prop 0x58, please adjust the coil!";
            StMsgs.Add(tempMsg);

            // 2 matches the number of entries added above.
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
