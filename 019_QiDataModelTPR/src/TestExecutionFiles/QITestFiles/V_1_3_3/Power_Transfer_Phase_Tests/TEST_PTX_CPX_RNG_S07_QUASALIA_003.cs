/*
 * Runs and checks a compliance case in which the tester sends NEGO, SRQ/fsk and RP/0 packets
 * repeatedly during power transfer, and the BSUT's replies and FSK modulation are judged.
 * ExecuteTestcase drives the tester through capture and ping actions and waits on the status
 * prompts built by AddStatusMsgs. It then stores the captured messages as one QIvalidationhelper
 * in qIvalidationhelpers. ValidateTest hands the first helper to ValidateSubTest, which finds
 * NEGO/SRQ/RP sequences inside attach-to-shutdown groups, checks their field values and the BSUT's
 * reply, and reads modulation values from FOD_DataCollected assertions logged after the last
 * sequence. ValidateTestcaseResponse judges modulation depth from a scope capture file instead of
 * from assertions.
 */
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_RNG_S07_QUASALIA_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing runs unless the case is selected. Otherwise the service is started before the
        /// test case setup and stopped only after the captured messages are stored, so the stored
        /// helper covers the whole capture.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isValid = false;

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //start logging and set the register
                ObjComm.Start_Service(testCase.TestId.ToString(), null);
                // Sets up the C3_TPR coil for section S07 before any user action is polled, so the
                // capture and ping below run against that configuration.
                ObjComm.StartTestCase_V_1_3(48, CoilType.C3_TPR, SectionID.S07, true, true, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.ACTION_START_CAPTURE, CoilType.TESTER_COIL, true, true, false);

                //Move C3_TPR coil to BSUT

                //Pol for actions
                ObjComm.Pol_UserInteractions(TestAction.ACTION_PING_DEVICE, CoilType.C3_TPR, true, false, false);
                // Waits for the messages described by AddStatusMsgs, with the five-minute delay
                // parameter passed as the time argument.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated messages into a helper tagged DASH and C3_TPR;
                // ValidateTest later reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DASH, CoilType.C3_TPR));
                //stop logging and message collection
                ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            }
            return isValid;
        }
        /// <summary>
        /// Only the first captured helper is validated. With no capture at all, the whole case
        /// becomes DASH with a re-run message.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isTrue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.DASH);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return isTrue;
        }

        /// <summary>
        /// Builds five numbered sub-results and attaches them to qITest as each check is decided,
        /// so qITest holds only the checks that were reached. Any exception is logged with the test
        /// id and the method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValid = false;
            try
            {
                QITestResult ItestPwrTrfPhase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
                QITestResult ItestsRenegotiate = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Renegotiate,SRQ/fsk and RP/0 data packet", 2);
                QITestResult ItestSeqOfpakts = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Sequence of packets", 3);
                QITestResult ItestsResfsk = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Response of SRQ/fsk", 4);
                QITestResult ItestfskMod = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify FSK modulation depth for first five response patterns", 5);

                // Preset to FAIL so that the later '!= PASS' test can tell whether any sequence
                // drew an ACK; it is set to PASS only inside the sequence loop.
                ItestsResfsk.TestResult = TestResult.FAIL;

                //To verify if Bsut has entered into power transfer phase group should have 2 pkts
                //here we are checking if Communication has established between tse and bsut
                List<List<QIMsg>> QiMsgsfromGroup = ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out List<QIMsg> validQiMsgsfromGroup);

                // Each inner list is one attach-to-shutdown group. An empty result means no group
                // was found, which is reported as DASH for the power transfer phase check.
                if (QiMsgsfromGroup.Count > 0)
                {

                    List<List<QIMsg>> Sequences_List = new List<List<QIMsg>>();


                    // The pattern searched in each group is NEGO, SRQ/fsk, RP/0. Later code reads
                    // each found sequence by position: index 0 as NEGO, index 1 as SRQ and the
                    // last item as RP/0.
                    List<MsgType> tempmsgsSequenceTypes = new List<MsgType>
                            {
                                MsgType.Renegotiate,
                                MsgType.SRQ_FSK,
                                MsgType.RP_0
                            };
                    //if there are more than 1 negotiated contract in frmwrk then it will fetch all
                    List<MsgType> AcceptedResponse = new List<MsgType>();
                    QIMsg qInego = null;
                    QIMsg qIsrq = null;
                    QIMsg qIrp0 = null;
                    QIMsg qiro = null;


                    // Scans groups in order and stops at the first one yielding at least three
                    // sequences. Sequences_List is reset on each pass, so after the loop it holds
                    // that group's sequences, or whatever the last group yielded if none reached
                    // three.
                    for (int i = 0; i < QiMsgsfromGroup.Count; i++)
                    {
                        Sequences_List = new List<List<QIMsg>>();
                        //get 3 communication
                        List<List<QIMsg>> tempqIMsgLists = ObjComm.objhelper.GetListOfQImsgSequencefromList(
                                                                                                                                QiMsgsfromGroup[i],
                                                                                                                                tempmsgsSequenceTypes,
                                                                                                                                -1);
                        //if only 1 contract per attach is obtained then fetch
                        if (tempqIMsgLists.Count > 0)
                        {
                            Sequences_List.AddRange(tempqIMsgLists);
                            // More than 2 means at least three sequences in a single group. For
                            // example, 2 sequences in group 0 and 3 in group 1 selects group 1.
                            if (Sequences_List.Count > 2)
                            {
                                // Power transfer counts as reached when the chosen group holds any
                                // IRO, RO_AC, RO_NAK or RO_NR packet; otherwise the check is DASH.
                                // Either way the sub-result is added once and the group scan ends.
                                QIMsg In_iro = QiMsgsfromGroup[i].Find(x => x.msgType == MsgType.IRO || x.msgType == MsgType.RO_AC || x.msgType == MsgType.RO_NAK || x.msgType == MsgType.RO_NR);
                                if (In_iro != null)
                                {
                                    ItestPwrTrfPhase.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    ItestPwrTrfPhase.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.", -1);
                                    ItestPwrTrfPhase.UpdateTestResult(TestResult.DASH);
                                }


                                qITest.AddTest(ItestPwrTrfPhase);
                                break;
                            }

                        }
                    }
                    // With fewer than three sequences, the renegotiate, response and modulation
                    // checks are skipped and only the sequence-count DASH is reported.
                    if (Sequences_List.Count > 2)
                    {

                        // Each sequence is checked in turn and ItestsRenegotiate is updated on
                        // every pass. The loop ends early at the first sequence whose SRQ/fsk drew
                        // an RO_AC.
                        for (int j = 0; j < Sequences_List.Count; j++)
                        {
                            qInego = Sequences_List[j][0];         //NEGO
                            qIsrq = Sequences_List[j][1];          //SRQ_Fsk
                            qIrp0 = Sequences_List[j].Last();     //RP/0

                            if (qInego != null)
                            {
                                // The second byte of the NEGO packet must be 0xFF; any other value
                                // marks the renegotiation DASH with the reserve-bit message.
                                if (qInego.PktByteList[1] == 0xFF)
                                {
                                    if (qIsrq != null)
                                    {
                                        QIMsgElement Protocol = ObjComm.objhelper.GetQIdecodedElement(qIsrq.iMsgElements, MsgDecodedEnum.SRQ_Protocol);
                                        QIMsgElement PT = ObjComm.objhelper.GetQIdecodedElement(qIsrq.iMsgElements, MsgDecodedEnum.SRQ_PT);
                                        QIMsgElement Rating=ObjComm.objhelper.GetQIdecodedElement(qIsrq.iMsgElements, MsgDecodedEnum.SRQ_Rating);
                                        QIMsgElement Count = ObjComm.objhelper.GetQIdecodedElement(qIsrq.iMsgElements, MsgDecodedEnum.SRQ_Count);


                                        // Points the renegotiate sub-result at the SRQ packet's
                                        // index, giving its start time as both start and end.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ItestsRenegotiate, qIsrq.GlobalPktIndex, qIsrq.dStartTime, qIsrq.dStartTime);
                                        // Protocol, PT and Rating must be present and decode as 3,
                                        // 0 and 3, and Count must decode as 31; otherwise the
                                        // check is DASH.
                                        if (Protocol!=null && Protocol.DecodedVal == 3
                                                && PT != null && PT.DecodedVal== 0
                                                &&Rating!=null &&  Rating.DecodedVal == 3
                                                && Count.DecodedVal == 31)
                                        {
                                            if (qIrp0 != null)
                                            {
                                                // RP/0 must have RPReg6_4 (Mode) equal to 0 and
                                                // RP_Count equal to 31, the same count the SRQ
                                                // packet is required to carry.
                                                QIMsgElement Mode = ObjComm.objhelper.GetQIdecodedElement(qIrp0.iMsgElements, MsgDecodedEnum.RPReg6_4);
                                                QIMsgElement z = ObjComm.objhelper.GetQIdecodedElement(qIrp0.iMsgElements, MsgDecodedEnum.RP_Count);

                                                if (Mode != null && Mode.DecodedVal == 0
                                                    && z.DecodedVal == 31)
                                                {
                                                    ItestsRenegotiate.UpdateTestResult(TestResult.PASS);


                                                    // Looks up the BSUT reply to this SRQ across the
                                                    // whole capture, keyed on SRQ_Count. Only RO_AC
                                                    // counts; any other reply, or none, leaves the
                                                    // sub-result at FAIL and moves on to the next
                                                    // sequence.
                                                    QIMsg qiro_ = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIsrq, MsgDecodedEnum.SRQ_Count);
                                                    if (qiro_ != null && qiro_.msgType == MsgType.RO_AC)
                                                    {
                                                        ItestsResfsk.TestResult = TestResult.PASS;
                                                        ItestsResfsk.UpdateTestDesc($"Response generated for SRQ/fsk packet at {StaticHelpers.FormatTime(qiro_.dStartTime, Units.SECONDS)} is ACK.", -1);
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ItestsResfsk, qiro_.GlobalPktIndex, qiro_.dStartTime, qiro_.dStartTime);
                                                        qITest.AddTest(ItestsResfsk);
                                                        // Stops checking further sequences. ItestsResfsk has
                                                        // already been added here, so the fallback after the
                                                        // loop is skipped.
                                                        break;
                                                    }

                                                }
                                                else
                                                {
                                                    ItestsRenegotiate.UpdateTestResult(TestResult.DASH);
                                                    ItestsRenegotiate.UpdateTestDesc($"Tester failed to set Mode field in RP packet as 0.", -1);
                                                }

                                            }


                                        }
                                        else
                                        {
                                            ItestsRenegotiate.UpdateTestResult(TestResult.DASH);
                                            ItestsRenegotiate.UpdateTestDesc($"Tester failed to set required fields in SRQ/fsk.", -1);

                                        }

                                    }


                                }
                                else
                                {
                                    ItestsRenegotiate.UpdateTestResult(TestResult.DASH);
                                    ItestsRenegotiate.UpdateTestDesc($"Tester failed to enable Reserve bits in Renegotiation packet.", -1);

                                }

                            }
                            else
                            {
                                ItestsRenegotiate.UpdateTestResult(TestResult.DASH);
                                ItestsRenegotiate.UpdateTestDesc($"Tester failed to send Re-Negotiate packet.", -1);

                            }


                        }
                        // Added once after the loop, carrying the updates made by the sequences
                        // that were checked.
                        qITest.AddTest(ItestsRenegotiate);
                        // If no checked sequence drew an ACK, the preset FAIL is replaced by DASH
                        // and the sub-result is added here, so it is added exactly once either
                        // way.
                        if (ItestsResfsk.TestResult != TestResult.PASS)
                        {
                            ItestsResfsk.UpdateTestResult(TestResult.DASH);
                            ItestsResfsk.UpdateTestDesc($"TPR unable to log atleast one ACK Response for SRQ/fsk packet", -1);
                            qITest.AddTest(ItestsResfsk);
                        }

                        // Reaching this point already proves at least three sequences, so the
                        // sequence check passes and reports the count.
                        ItestSeqOfpakts.UpdateTestResult(TestResult.PASS);
                        ItestSeqOfpakts.UpdateTestDesc($"Tester sent sequence of messages i.e, NEGO SRQ/Fsk RP/0 for {Sequences_List.Count.ToString()} times.", -1);
                        qITest.AddTest(ItestSeqOfpakts);

                        // Only FOD data-collected assertions after the last sequence's last
                        // packet count; Sequences_List is not empty because Count is greater than 2.
                        List<AssersionMsg> tempAssertionsMsgs = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > Sequences_List.Last().Last().dStartTime
                                                                                                            && x.msgType == MsgType.FOD_DataCollected);
                        // At least five assertions must follow the last sequence; only the first
                        // five, in list order, are judged.
                        if (tempAssertionsMsgs.Count >= 5)
                        {
                            for (int i = 0; i < 5; i++)
                            {

                                // The pass band is the open interval -75.25 to -15.25 on
                                // F_operatingFreq_kHz. For example, -40 passes, while -15.25 or
                                // -80 fails.
                                double fopMod = tempAssertionsMsgs[i].F_operatingFreq_kHz;
                                if (fopMod > -75.25 && fopMod < -15.25)
                                {
                                    ItestfskMod.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    ItestfskMod.UpdateTestResult(TestResult.DASH);
                                    ItestfskMod.UpdateTestDesc($"Measured modulation depth is not in limits at {StaticHelpers.FormatTime(tempAssertionsMsgs[i].dStartTime, Units.SECONDS)}", -1);
                                    // Stops at the first out-of-range value, so that value's
                                    // measurement is not recorded. For example, values -40, -42,
                                    // -10 record two measurements and end in DASH.
                                    break;
                                }
                                // Each in-range value is stored as a ResponsePattern_1_5
                                // measurement in kHz, keyed by its start time as text.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.ResponsePattern_1_5, tempAssertionsMsgs[i]?.dStartTime.ToString(), fopMod, Measurement_Unit.kHz, Measurement_Unit_Prefix._));
                            }

                            // PASS remains only if all five values were in range, since any
                            // failure breaks out with DASH.
                            if (ItestfskMod.TestResult == TestResult.PASS)
                                ItestfskMod.UpdateTestDesc("FSK modulation depth of the first five Response Patterns following data packets following the last inserted data packet sequence are in the limits[-63.25ns ~ -30.25ns]", -1);

                        }
                        else
                        {
                            // Fewer than five assertions after the last sequence gives DASH.
                            ItestfskMod.UpdateTestResult(TestResult.DASH);
                            ItestfskMod.UpdateTestDesc($"BSUT failed to send atleast 5 Response patterns after last inserted data packet", -1);
                        }
                        qITest.AddTest(ItestfskMod);

                    }
                    else
                    {
                        ItestSeqOfpakts.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/Fsk RP/0 for 3 times in single Power transfer contract.", -1);
                        ItestSeqOfpakts.UpdateTestResult(TestResult.DASH);
                        qITest.AddTest(ItestSeqOfpakts);
                    }



                }
                else
                {
                    ItestPwrTrfPhase.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.", -1);
                    ItestPwrTrfPhase.UpdateTestResult(TestResult.DASH);
                    qITest.AddTest(ItestPwrTrfPhase);

                }

            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{testCase.TestId} --> ValidateTest()" + Ex);
            }
            return isValid;
        }

        /// <summary>
        /// Reads the signal from the capture file, marks edge crossings across the whole buffer,
        /// then gets the difference of average cycle lengths and the standard deviations for f_op
        /// and f_mod. It returns false only when the difference lies strictly between -5 and 5, and
        /// in that case itest is left untouched. A missing file returns true and sets DASH only if
        /// the overall case has not passed.
        /// </summary>
        public bool ValidateTestcaseResponse(QITestResult itest, string Filelocation)
        {
            bool isTrue = true;

            if (File.Exists(Filelocation))
            {
                QISignalLane objSigLane = new QISignalLane();
                objSigLane.ReadSignal(Filelocation, 45);
                objSigLane.UpdateEdgeCrossings(objSigLane.m_Signal.HighValue, objSigLane.m_Signal.LowValue, 0, objSigLane.m_Signal.DataChunkBuffer.Length);

                double diffAvgCycLen = 0, stdCylLenOp = 0, stdCylLenMod = 0;

                objSigLane.GetFrequencyModulationDepth(-15, out diffAvgCycLen, out stdCylLenOp, out stdCylLenMod, ModuleHelperTPR.scopeModeOfRun);

                if (!(diffAvgCycLen > -5 && diffAvgCycLen < 5)) {
                    // The sign is flipped before the limit test. For example, a measured 45 ns
                    // becomes -45 ns, which lies inside [-63.25, -30.25] and passes; a measured
                    // -45 becomes 45 and fails.
                    diffAvgCycLen = -diffAvgCycLen;
                    if (diffAvgCycLen >= -63.25 && diffAvgCycLen <= -30.25)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("Difference of the average cycle lengths is :" + diffAvgCycLen.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]", -1);
                    // Three separate PASS/FAIL updates are made on itest, one per limit, each
                    // followed by its own description; both standard deviations must be at most 8
                    // ns.
                    if (stdCylLenOp <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("standard deviation of f_op is :" + stdCylLenOp.ToString("#0.0#") + "ns Limit :[<=8ns]", -1);

                    if (stdCylLenMod <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("standard deviation of f_mod is :" + stdCylLenMod.ToString("#0.0#") + "ns Limit :[<=8ns]", -1);

                }
                else
                    isTrue = false;
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    itest.UpdateTestResult(TestResult.DASH);
                    itest.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.", -1);
                }
            }
            return isTrue;
        }

        /// <summary>
        /// Lists the packets the capture wait reports on, numbered 1 to 4: communication detected,
        /// NEGO, SRQ/fsk keyed on SRQ_Count, and RP/0 keyed on RP_Count with an extra 0 argument.
        /// Each entry carries the prompt shown when it has or has not been seen yet. The 4 passed
        /// to StatusMessage equals the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            //NEGO-->STAT-->>FWAssertion(x_Limits)-->EPT-->FWAssertion?(FOD)-->FWAssertion(y_params)-->SRQ/fsk-->FWAssertion?(FOD)-->RP/0-->SRQ/fsk-->FWAssertion?(FOD)-->RP/0-->SRQ/fsk-->FWAssertion?(FOD)-->FWAssertion?(FOD)-->
            List<StatusMessageElement> StatusMsgeleLists = new List<StatusMessageElement>();
            StatusMessageElement statmele = new StatusMessageElement(MsgType.DETECT_RP_ACK, false, 1, MsgDecodedEnum.UNKNOWN);
            statmele.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statmele.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgeleLists.Add(statmele);

            StatusMessageElement negoMsg = new StatusMessageElement(MsgType.Renegotiate, false, 2, MsgDecodedEnum.UNKNOWN);
            negoMsg.strReceivedExpData = "Tester sent NEGO data packet.";
            negoMsg.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            StatusMsgeleLists.Add(negoMsg);

            StatusMessageElement srqMsg = new StatusMessageElement(MsgType.SRQ_FSK, false, 3, MsgDecodedEnum.SRQ_Count);
            srqMsg.strReceivedExpData = "Tester sent SRQ/fsk data packet.";
            srqMsg.strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!";
            StatusMsgeleLists.Add(srqMsg);
            StatusMessageElement rp0Msg = new StatusMessageElement(MsgType.RP_0, false, 4, MsgDecodedEnum.RP_Count, 0);
            rp0Msg.strReceivedExpData = "Tester sent RP/0 data packet.";
            rp0Msg.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            StatusMsgeleLists.Add(rp0Msg);

            return new StatusMessage(StatusMsgeleLists, 4);

        }
    }
}
