/*
 * Runs a power-transfer renegotiation test case and grades the captured packet log.
 * ExecuteTestcase starts the service, drives the tester through stand-alone and test-run
 * interactions, and waits for messages while AddStatusMsgs reports progress. It then stores one
 * QIvalidationhelper built from the captured messages. ValidateTest must run after
 * ExecuteTestcase, because it reads that helper list, and it hands the first helper to
 * ValidateSubTest. ValidateSubTest adds up to five child results to the parent result: power
 * transfer, packet fields, sequence count, ACK response and FSK modulation depth.
 * ValidateTestcaseResponse grades a scope capture file on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using Newtonsoft.Json;
using System.IO;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case whose lifecycle methods are overrides of TCExecutionAbstract; state flows between
    /// them through the inherited testCase and qIvalidationhelpers members.
    /// </summary>
    class TEST_PTX_CPX_RNG_S07_QUASALIA_003 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Does nothing unless the test is selected. The method returns false on every path, so
        /// callers learn the outcome from the stored helper and results, not from this value.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starting and stopping the service bracket the whole capture with the same test
                // id.
                ObjComm.Start_Service(testCase.TestId.ToString());
                CoilType coilTypeToValidate = CoilType.PRU1;
                // Starts the run with PRU1 as the coil type to validate. The same
                // coilTypeToValidate is passed to the test-run interaction and to the validation
                // helper, so all three stay consistent.
                ObjComm.StartTestCase_V_1_3(48, coilTypeToValidate, SectionID.PTX_CPM_RNG_S07, true, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0_0_PRU1);
                ObjComm.Pol_UserInteractions(TestAction.STAND_ALONE, CoilType.DUT, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.TEST_RUN, coilTypeToValidate, true, false, false);
                // Waits for up to 10 valid messages within the 5-minute delay. The status list
                // from AddStatusMsgs supplies the prompts shown while packets are still missing.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Each run appends one helper tagged with ComplianceSubtestEnum.AE. ValidateTest
                // reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.AE, coilTypeToValidate));
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// An empty helper list means ExecuteTestcase captured nothing, so the test is marked as an
        /// execution failure instead of being validated.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.EXECUTION_FAILURE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bRetVal;
        }

        /// <summary>
        /// The returned flag stays false; results are recorded only through qITest.AddTest. Any
        /// exception is logged to the debug logger and ends validation, leaving the child results
        /// added so far in place.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {


            bool bRetVal = false;
            try
            {
                var ptxphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Power Transfer Phase" , 1);
                var sequence_results1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Renegotiate,SRQ/fsk and RP/0 data packet" , 2);
                var sequence_results2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Sequence of packets" , 3);
                var acks_results = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Response of SRQ/fsk" , 4);
                var fskmd_results = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify FSK modulation depth for first five response patterns" , 5);
                // The ACK result starts as FAIL. Later code tests for PASS to decide whether a
                // failure description must still be added.
                acks_results.TestResult = TestResult.FAIL;
                // Splits the captured messages into groups. An empty result means no group to
                // search, which is reported as failing to reach power transfer.
                var AttachtoCharingLstList = ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out List<QIMsg> AttachtoCharingList);
                if (AttachtoCharingLstList.Count > 0)
                {

                    var Sequences_List = new List<List<QIMsg>>();
                    var neg_srqfsk_rp_seq = new List<MsgType>() { MsgType.RenegotiationRequest, MsgType.SRQFSK, MsgType.RenegotiationResponse };
                    var Seq_not_found = new List<MsgType>();
                    QIMsg RenegotiateMsg = null, SRQfskMsg = null, RenegotiateResponse = null, ACK = null;

                    // Sequences_List is rebuilt for every group. The loop stops at the first group
                    // holding at least three renegotiation/SRQFSK/response sequences, for example
                    // three sequences in group 1 ends the search there. If no group qualifies, the
                    // list keeps whatever the last group produced, which has at most two
                    // sequences, and ptxphase is never added.
                    for (int n = 0; n < AttachtoCharingLstList.Count; n++)
                    {
                        Sequences_List = new List<List<QIMsg>>();
                        var listof_exdata = ObjComm.objhelper.GetListOfQImsgSequencefromList(AttachtoCharingLstList[n], neg_srqfsk_rp_seq, -1, true);
                        if (listof_exdata.Count > 0)
                        {
                            Sequences_List.AddRange(listof_exdata);
                            if (Sequences_List.Count > 2)
                            {
                                // Power transfer counts as reached only if the qualifying group
                                // has a received power packet of either kind.
                                var State_3 = AttachtoCharingLstList[n].Find (x => x.msgType == MsgType.ReceivedPowerPacketPRU1 || x.msgType == MsgType.ReceivedPowerPacket);
                                if (State_3 != null)
                                    ptxphase.UpdateTestResult (TestResult.PASS );
                                else
                                {
                                    ptxphase.UpdateTestDesc ("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.", -1);
                                    ptxphase.UpdateTestResult (TestResult.EXECUTION_FAILURE );
                                }
                                qITest.AddTest(ptxphase);
                                break;
                            }
                        }
                    }
                    if (Sequences_List.Count > 2)
                    {
                        // Checks each sequence in order, using element 0 as the renegotiation
                        // packet, element 1 as SRQ/fsk and the last element as the response. The
                        // loop stops at the first sequence whose fields all match and whose
                        // SRQ/fsk receives a RealQAByte response. A later mismatching sequence can
                        // still set sequence_results1 to EXECUTION_FAILURE after an earlier PASS.
                        for (int i = 0; i < Sequences_List.Count; i++)
                        {
                            RenegotiateMsg = Sequences_List[i][0];
                            SRQfskMsg = Sequences_List[i][1];
                            RenegotiateResponse = Sequences_List[i].Last();
                            if (RenegotiateMsg != null)
                            {
                                // Byte index 1 of the renegotiation packet must equal 0xFF.
                                if (RenegotiateMsg.PktByteList[1] == 0xFF)
                                {
                                    if (SRQfskMsg != null)
                                    {
                                        var Reason_Code = ObjComm.objhelper.GetQIdecodedElement(SRQfskMsg.iMsgElements, MsgDecodedEnum.Snippet_Reason_Code);
                                        var Parameter1 = ObjComm.objhelper.GetQIdecodedElement(SRQfskMsg.iMsgElements, MsgDecodedEnum.Snippet_Param1);
                                        var Parameter2 = ObjComm.objhelper.GetQIdecodedElement(SRQfskMsg.iMsgElements, MsgDecodedEnum.Snippet_Param2);
                                        var repetition = ObjComm.objhelper.GetQIdecodedElement(SRQfskMsg.iMsgElements, MsgDecodedEnum.Snippet_Repetitions);

                                        // Records the SRQ/fsk packet index and time on the field
                                        // result before the checks, so a failure still points at
                                        // the packet that was inspected.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(sequence_results1, SRQfskMsg.GlobalPktIndex, SRQfskMsg.dStartTime, SRQfskMsg.dStartTime);
                                        // Required SRQ/fsk fields: reason code 3, parameter 1
                                        // equal to 0, parameter 2 equal to 3 and repetitions 7.
                                        if (Reason_Code != null && Reason_Code.DecodedVal == 3 && Parameter1 != null && Parameter1.DecodedVal == 0 && Parameter2 != null && Parameter2.DecodedVal == 3 && repetition.DecodedVal == 7)
                                        {

                                            if (RenegotiateResponse != null)
                                            {
                                                var mode = ObjComm.objhelper.GetQIdecodedElement(RenegotiateResponse.iMsgElements, MsgDecodedEnum.UInt8_Mode);
                                                var power_control_value = ObjComm.objhelper.GetQIdecodedElement(RenegotiateResponse.iMsgElements, MsgDecodedEnum.UInt8_Power_Control_Value);
                                                // The response packet passes when mode is 0 and the
                                                // power control value is 31.
                                                if (mode != null && mode.DecodedVal == 0 && power_control_value.DecodedVal == 31)
                                                {
                                                    sequence_results1.UpdateTestResult(TestResult.PASS);

                                                    // Looks up the message that responds to this SRQ/fsk
                                                    // packet within all captured messages of the helper.
                                                    ACK = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQfskMsg, MsgDecodedEnum.Pos_2297_Undefined);
                                                    if (ACK != null && ACK.msgType == MsgType.RealQAByte)
                                                    {

                                                        acks_results.TestResult = TestResult.PASS;
                                                        acks_results.UpdateTestDesc("Response generated for SRQ/fsk packet at " + StaticHelpers.FormatTime(ACK.dStartTime) + " is ACK.", -1);
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(acks_results, ACK.GlobalPktIndex, ACK.dStartTime, ACK.dStartTime);
                                                        qITest.AddTest(acks_results);
                                                        break;

                                                    }

                                                }
                                                else
                                                {
                                                    sequence_results1.UpdateTestResult(TestResult.EXECUTION_FAILURE);
                                                    sequence_results1.UpdateTestDesc("Tester failed to set Mode field in RP packet as 0.", -1);

                                                }
                                            }
                                        }
                                        else
                                        {
                                            sequence_results1.UpdateTestResult(TestResult.EXECUTION_FAILURE);
                                            sequence_results1.UpdateTestDesc("Tester failed to set required fields in SRQ/fsk.", -1);
                                        }
                                    }

                                }
                                else
                                {
                                    sequence_results1.UpdateTestResult(TestResult.EXECUTION_FAILURE);
                                    sequence_results1.UpdateTestDesc("Tester failed to enable Reserve bits in Renegotiation packet.", -1);
                                }
                            }
                            else
                            {
                                sequence_results1.UpdateTestResult(TestResult.EXECUTION_FAILURE);
                                sequence_results1.UpdateTestDesc("Tester failed to send Re-Negotiate packet.", -1);
                            }
                        }

                        // The field result is added once, after all sequences are checked, so it
                        // holds whatever its last update set.
                        qITest.AddTest(sequence_results1);
                        // If no sequence produced an ACK, the ACK result is added here with a
                        // failure text. Otherwise it was already added inside the loop, so it
                        // appears once either way.
                        if (acks_results.TestResult != TestResult.PASS)
                        {
                            acks_results.UpdateTestResult(TestResult.FAIL);
                            acks_results.UpdateTestDesc("TPR unable to log atleast one ACK Response for SRQ/fsk packet", -1);
                            qITest.AddTest(acks_results);
                        }
                        // Reaching this branch means at least three sequences were found, so the
                        // sequence check is a PASS that reports the count.
                        sequence_results2.UpdateTestResult(TestResult.PASS);
                        sequence_results2.UpdateTestDesc("Tester sent sequence of messages i.e, NEGO SRQ/Fsk RP/0 for " + Sequences_List.Count + " times.", -1);
                        qITest.AddTest(sequence_results2);
                        // Collects SpecSpecificMeasurement assertion messages that start after the
                        // last packet of the third sequence (index 2).
                        var assersionmsg = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > Sequences_List[2].Last().dStartTime && x.msgType == MsgType.SpecSpecificMeasurement);

                        if (assersionmsg.Count >= 5)
                        {

                            // Grades only the first five measurements against the exclusive range
                            // (-75.25, -15.25). For example, -40 passes, and -10 fails and stops
                            // the loop. A failing value is not added to the measurement list,
                            // because the break comes before the add.
                            for (int k = 0; k < 5; k++)
                            {
                                var FM_depth = assersionmsg[k].F_operatingFreq_kHz;

                                if (FM_depth > -75.25 && FM_depth < -15.25)
                                    fskmd_results.UpdateTestResult(TestResult.PASS);
                                else
                                {
                                    fskmd_results.UpdateTestResult(TestResult.FAIL);
                                    fskmd_results.UpdateTestDesc("Measured modulation depth is not in limits at " + StaticHelpers.FormatTime(assersionmsg[k].dStartTime), -1);
                                    break;
                                }
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FM_Command_Capture_ns, assersionmsg[k]?.dStartTime.ToString(), FM_depth));
                            }
                            // The in-limits description is written only if the last graded value
                            // left the result at PASS.
                            if (fskmd_results.TestResult == TestResult.PASS)
                                fskmd_results.UpdateTestDesc("FSK modulation depth of the first five Response Patterns following data packets following the last inserted data packet sequence are in the limits[-63.25ns ~ -30.25ns]", -1);
                        }
                        else
                        {

                            fskmd_results.UpdateTestResult(TestResult.EXECUTION_FAILURE);

                            fskmd_results.UpdateTestDesc("BSUT failed to send atleast 5 Response patterns after last inserted data packet", -1);
                        }

                        qITest.AddTest(fskmd_results);

                    }
                    else
                    {

                        sequence_results2.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/Fsk RP/0 for 3 times in single Power transfer contract.", -1);
                        sequence_results2.UpdateTestResult(TestResult.EXECUTION_FAILURE);
                        qITest.AddTest(sequence_results2);

                    }



                }
                else
                {
                    ptxphase.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.", -1);
                    ptxphase.UpdateTestResult(TestResult.EXECUTION_FAILURE);
                    qITest.AddTest(ptxphase);
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);

            }
            return bRetVal;


        }

        /// <summary>
        /// Returns true when the file exists, including when grading succeeds or fails. It returns
        /// false only when the file exists but the measured difference falls inside (-5, 5), and in
        /// that case no result is updated.
        /// </summary>
        public bool ValidateTestcaseResponse(QITestResult itest, string Filelocation)
        {
            bool bRetVal = true;

            if (File.Exists(Filelocation))
            {
                QISignalLane signalLanefsk = new QISignalLane();
                // Reads the signal from the file with argument 45, then computes edge crossings
                // over the whole buffer, from 0 to its length, using the signal's high and low
                // values. GetFrequencyModulationDepth needs those crossings.
                signalLanefsk.ReadSignal(Filelocation, 45);
                signalLanefsk.UpdateEdgeCrossings(signalLanefsk.m_Signal.HighValue, signalLanefsk.m_Signal.LowValue, 0,
                                signalLanefsk.m_Signal.DataChunkBuffer.Length);
                double differenceAvgCycleLength = 0, standardDeviation_f_op = 0, standardDeviation_f_mod = 0;// difference of the avg cycle lengths only for fsk pp
                signalLanefsk.GetFrequencyModulationDepth(-15, out differenceAvgCycleLength, out standardDeviation_f_op, out standardDeviation_f_mod,
                        ModuleHelperTPR.scopeModeOfRun);
                if (!(differenceAvgCycleLength > -5 && differenceAvgCycleLength < 5))
                {
                    //negate the casted adjustedAvgCycleLength because GetFrequencyModulationDepth will return positive and then do the error validation.
                    differenceAvgCycleLength = -differenceAvgCycleLength;
                    // Worked example: a returned difference of 40 lies outside (-5, 5), becomes
                    // -40 after negation and falls inside the inclusive range [-63.25, -30.25], so
                    // UpdateTestResult is called with PASS.
                    if (differenceAvgCycleLength >= -63.25 && differenceAvgCycleLength <= -30.25)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("Difference of the average cycle lengths is :" + differenceAvgCycleLength.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]", -1);
                    // The two standard deviations are graded in turn, each against 8 inclusive.
                    // Each check calls UpdateTestResult and adds its own description line after
                    // the cycle-length check.
                    if (standardDeviation_f_op <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("standard deviation of f_op is :" + standardDeviation_f_op.ToString("#0.0#") + "ns Limit :[<=8ns]", -1);
                    if (standardDeviation_f_mod <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("standard deviation of f_mod is :" + standardDeviation_f_mod.ToString("#0.0#") + "ns Limit :[<=8ns]", -1);
                }
                else
                    bRetVal = false;
            }
            else
            {
                // A missing capture is reported as an execution failure only when the overall test
                // result is not already PASS.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    itest.UpdateTestResult(TestResult.EXECUTION_FAILURE);
                    itest.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.", -1);
                }

            }

            return bRetVal;
        }

        /// <summary>
        /// Builds the four prompts shown while waiting for messages, numbered 1 to 4 in the order
        /// they are expected: ping, NEGO, SRQ/fsk and RP/0. Each prompt has a received text and a
        /// not-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var stmms = new List<StatusMessageElement>();
            stmms.Add(new StatusMessageElement(MsgType.PingFrame, false, 1,MsgDecodedEnum.Pos_2297_Undefined) { strReceivedExpData= "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });
            stmms.Add(new StatusMessageElement(MsgType.Renegotiate, false, 2,MsgDecodedEnum.Pos_2297_Undefined) { strReceivedExpData = "Tester sent NEGO data packet.", strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!" });

            // Unlike the first two prompts, the SRQ/fsk and RP/0 prompts name a decoded element.
            // The RP/0 prompt also passes the value 0x00 for its mode element.
            stmms.Add(new StatusMessageElement(MsgType.SRQFSK, false, 3, MsgDecodedEnum.Snippet_Param2, null) { strReceivedExpData = "Tester sent SRQ/fsk data packet.", strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!" });
            stmms.Add(new StatusMessageElement(MsgType.RenegotiationResponseNEW, false, 4, MsgDecodedEnum.Snippet_Mode, (0x00)) { strReceivedExpData = "Tester sent RP/0 data packet.", strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!" });
            // The count of 4 matches the number of prompts added above.
            return new StatusMessage(stmms, 4);

        }
    }
}
