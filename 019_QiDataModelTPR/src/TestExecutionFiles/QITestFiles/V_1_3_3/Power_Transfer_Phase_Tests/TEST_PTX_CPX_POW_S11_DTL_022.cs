/*
 * Runs one power transfer compliance check in which the tester sends ADT/7o data packets to the
 * base station, then grades what was captured. ExecuteTestcase starts the service, builds a
 * payload led by the value 119, and starts the run with the full-power coil. It then prompts the
 * user to swap coils and waits for the status messages from AddStatusMsgs. The captured messages
 * are stored in qIvalidationhelpers, which ValidateTest later reads. ValidateSubTest checks the
 * power transfer phase and then, over four passes, checks each RP, CE, ADT/7o sequence and the
 * base station's reply to it.
 */
using AppFrameWork;
using TelroTraTPR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_DTL_022 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the bytes returned by UpdatePayload; it is reassigned on every selected run rather
        /// than added to.
        /// </summary>
        private List<byte> payload = new List<byte>();

        /// <summary>
        /// Only records messages here; all pass or fail decisions are made later in ValidateTest
        /// from the helper added at the end of the selected branch.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service and the Stop_Service call below wrap the whole run, so the service is
            // stopped even when the test is not selected.
            this.ObjComm.Start_Service(this.testCase.TestId, null, false, 223);

            // When the test is not selected, no helper is added, and ValidateTest then reports a
            // failure for missing messages.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(119);
                // The payload sent is 119 followed by the bytes UpdatePayload returned for that
                // same value, so the list is always one byte longer than payload.
                List<byte> payloadactual = new List<byte> { 119 };
                payloadactual.AddRange(payload);
                CoilType testcoilid = CoilType.FULL_POWER;
                // The coil chosen here is also used for the PLACECOIL prompt and for the helper,
                // so all three must change together.
                ObjComm.StartTestCase_V_1_3(3, testcoilid, SectionID._PTx, true, true, payloadactual, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // The user is asked to remove the coil and place it back, and then to place the
                // test coil. This happens after the run starts and before the wait, so the capture
                // covers the new placement.
                ObjComm.Pol_UserInteractions(TestAction.REMOVEANDPLACEBACKCOIL, CoilType.DEFAULT_POWER, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PLACECOIL, testcoilid, true, true, false);

                // Blocks until the messages listed by AddStatusMsgs are seen or the two-minute
                // delay passes; the status text guides the user while waiting.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Saves the messages captured so far, tagged with the default subtest and the coil
                // used. ValidateTest reads only the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULT, testcoilid));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;

            // An empty list means the selected branch never ran, so the test fails with a setup
            // hint instead of validating.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's own TestResult back to it after ValidateSubTest has added
                // its subtests.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return result;
        }

        /// <summary>
        /// Adds subtests to qITest in a fixed order: power transfer, then the ADT/7o packet, then
        /// for each of four passes an inserted-sequence result and a response result.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult PowerTransferTest = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", TestStepIndex.VefifyPowerTransfer);
                QITestResult ADT7eTest = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/7o Packet", TestStepIndex.VerifyAnalogPckt);
                QITestResult InsertPacketTest = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", TestStepIndex.VerifyInsertedPackets);
                QITestResult ADT7eResponseTest = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/7o Packet", TestStepIndex.VerifyResponseofAnalogPckt);

                // Looks for a power transfer phase that holds an ADT/7o message. If there is none,
                // the single power transfer step fails and nothing else is checked.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_7_Odd, -1, MsgDecodedEnum.DEFAULT);

                if (qIPhaseControl != null)
                {
                    // The phase found above is replaced by the one from GetMaxPhaseMsgs for the
                    // same phase and message type. All later lookups search this replacement.
                    qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_7_Odd);

                    PowerTransferTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PowerTransferTest, true);

                    // Fetches an ADT/7o packet from the chosen phase. Its presence alone passes
                    // the ADT/7o step, and its start time goes into the description.
                    QIMsg DataPckt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Auxiliary_Data_Transport_7_Odd, 1);

                    if (DataPckt != null)
                    {
                        ADT7eTest.UpdateTestResult(TestResult.PASS);
                        ADT7eTest.UpdateTestDesc("Tester sent ADT/7o packet at " + StaticHelpers.FormatTime(DataPckt.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADT7eTest, DataPckt.GlobalPktIndex, DataPckt.dStartTime, DataPckt.dStopTime);
                        qITest.AddTest(ADT7eTest, true);

                        // The order RP, CE, ADT/7o is the sequence each pass must match; its count
                        // of 3 is the length compared below.
                        List<MsgType> RPCEADT7eo = new List<MsgType> { MsgType._24_bit_Received_Power, MsgType.Power_Control_Hold_off, MsgType.Auxiliary_Data_Transport_7_Odd };
                        List<MsgType> DistinctsequenceMessages = null;

                        // Runs four passes, each yielding two subtests, so a phase with an ADT/7o
                        // packet adds eight more results.
                        for (int i = 0; i < 4; i++)
                        {
                            // Passes the loop index and the expected order, and the helper also
                            // fills DistinctsequenceMessages, which the check below reads.
                            List<QIMsg> SequenceMessages = ObjComm.objhelper.GetQImsgSequencefromList(qIPhaseControl.qIMsgs, RPCEADT7eo, out DistinctsequenceMessages, i, true);

                            // Fresh result objects are made on each pass so each pass is reported
                            // separately; the step names come from nthDescription(i + 1).
                            InsertPacketTest = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", TestStepIndex.VerifyInsertedPackets);
                            ADT7eResponseTest = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/7o Packet", TestStepIndex.VerifyResponseofAnalogPckt);

                            // A null list makes the null-conditional comparison false, so a
                            // missing sequence fails the same way as one of the wrong length, such
                            // as 2 instead of 3.
                            if (SequenceMessages?.Count == RPCEADT7eo.Count)
                            {
                                // The result and description set in this block are overwritten by
                                // the DistinctsequenceMessages check below in both its branches.
                                // Only the timing mapping survives from here.
                                if (SequenceMessages[0].msgType == MsgType._24_bit_Received_Power)
                                {
                                    QIMsgElement RPvalue = ObjComm.objhelper.GetQIdecodedElement(SequenceMessages[0].iMsgElements, MsgDecodedEnum.RP_PARAM);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(InsertPacketTest, SequenceMessages[0].GlobalPktIndex, SequenceMessages[0].dStartTime, SequenceMessages[0].dStopTime);

                                    // An RP value of 0 is what this test expects; any other value
                                    // is reported with its decoded value.
                                    if (RPvalue.ParamValue == 0)
                                    {
                                        InsertPacketTest.UpdateTestResult(TestResult.PASS);
                                        InsertPacketTest.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(SequenceMessages.First().dStartTime, Units.MILLI));
                                    }
                                    else
                                    {
                                        InsertPacketTest.UpdateTestResult(TestResult.FAIL);
                                        InsertPacketTest.UpdateTestDesc("Tester sent RP/" + RPvalue.DecodedVal + " in the sequence, at " + StaticHelpers.FormatTime(SequenceMessages.First().dStartTime, Units.MILLI));
                                    }
                                }

                                // More than one entry in DistinctsequenceMessages fails the pass;
                                // otherwise it passes and is mapped to the first message's timing.
                                if (DistinctsequenceMessages.Count > 1)
                                {
                                    InsertPacketTest.UpdateTestResult(TestResult.FAIL);
                                    InsertPacketTest.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/7o");
                                }
                                else
                                {
                                    InsertPacketTest.UpdateTestResult(TestResult.PASS);
                                    InsertPacketTest.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/7o at " + StaticHelpers.FormatTime(SequenceMessages.First().dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(InsertPacketTest, SequenceMessages.First().GlobalPktIndex, SequenceMessages.First().dStartTime, SequenceMessages.First().dStopTime);
                                }

                                // Picks the ADT/7o message out of the matched sequence to look up
                                // the base station's reply to it.
                                QIMsg dataMessageset = SequenceMessages.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_7_Odd);

                                if (dataMessageset != null)
                                {
                                    QIMsg ResMsg = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, dataMessageset, MsgDecodedEnum.DEFAULT);

                                    if (ResMsg != null)
                                    {
                                        // ACK or ADT_71 passes and NAK or ADT_72 gives a warning.
                                        // Any other reply type leaves the result unchanged, though
                                        // the description below is still written.
                                        if (ResMsg.msgType == MsgType.ACK || ResMsg.msgType == MsgType.ADT_71)
                                            ADT7eResponseTest.UpdateTestResult(TestResult.PASS);
                                        else if (ResMsg.msgType == MsgType.NAK || ResMsg.msgType == MsgType.ADT_72)
                                            ADT7eResponseTest.UpdateTestResult(TestResult.Warning);

                                        ADT7eResponseTest.UpdateTestDesc("BSUT generated " + ResMsg.msgType.ToString() + " response for ADT/7o packet at" + StaticHelpers.FormatTime(ResMsg.dStartTime, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADT7eResponseTest, ResMsg.GlobalPktIndex, ResMsg.dStartTime, ResMsg.dStopTime);
                                    }
                                    else
                                    {
                                        // No reply to the data packet counts as a failure, timed
                                        // at the packet's start.
                                        ADT7eResponseTest.UpdateTestResult(TestResult.FAIL);
                                        ADT7eResponseTest.UpdateTestDesc("No Response is observed for ADT/7o packet at " + StaticHelpers.FormatTime(dataMessageset.dStartTime, Units.MILLI));
                                    }
                                }
                            }
                            else
                            {
                                // When the sequence is not matched, the response step also fails
                                // without a lookup, since there is no packet to pair a reply with.
                                InsertPacketTest.UpdateTestResult(TestResult.FAIL);
                                InsertPacketTest.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/7o for " + StaticHelpers.nthDescription(i + 1) + " time.");

                                ADT7eResponseTest.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both results are added on every pass, matched or not, so the number
                            // of steps does not depend on what was captured.
                            qITest.AddTest(InsertPacketTest, true);
                            qITest.AddTest(ADT7eResponseTest, true);
                        }
                    }
                    else
                    {
                        ADT7eTest.UpdateTestResult(TestResult.FAIL);
                        ADT7eTest.UpdateTestDesc("Tester unable to send ADT/7o data packet.");
                        qITest.AddTest(ADT7eTest, true);
                    }
                }
                else
                {
                    PowerTransferTest.UpdateTestResult(TestResult.FAIL);
                    PowerTransferTest.UpdateTestDesc("Tester unable to send ADT/7o data packet.");
                    qITest.AddTest(PowerTransferTest, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Subtests added before the throw stay in qITest, and
                // the method still returns result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return result;
        }

        /// <summary>
        /// Lists the messages that waitforvalidMsgs waits for: SPP first, then ADT/7o, each with
        /// text for the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.SPP, false, 1, MsgDecodedEnum.DEFAULT);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            // The ADT/7o entry carries 2 where the SPP entry carries 1, and its prompt asks the
            // user to adjust the coil until the tester sends the packet.
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_7_Odd, false, 2, MsgDecodedEnum.DEFAULT);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/7o data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/7o, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
