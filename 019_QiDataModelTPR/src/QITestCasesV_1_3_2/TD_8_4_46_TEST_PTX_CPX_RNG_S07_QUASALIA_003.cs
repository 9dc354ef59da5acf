/*
 * Runs and grades a renegotiation compliance case in which the tester sends NEGO, SRQ/fsk and RP/0
 * packet sequences during power transfer. ExecuteTestcase drives the tester through setup and
 * waits for the status messages built by AddStatusMsgs. It then stores the captured message log as
 * one validation helper. ValidateTest reads that first helper, picks a message group holding at
 * least three such sequences, and adds sub-results for power transfer, packet fields, the ACK to
 * SRQ/fsk, the sequence count and the five IREQ packets that follow the last sequence.
 * ExecuteTestcase must run first, because the helper list it fills is the only input ValidateTest
 * reads.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ModuleOps = QiDataModelTPR.ModuleHelperTPR;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD_8_4_46 TEST PTx CPx RNG S07_QUASALIA 003
    /// </summary>
    class TD_8_4_46_TEST_PTX_CPX_RNG_S07_QUASALIA_003 : iTestCase
    {
        /// <summary>
        /// Compliance test for renegotiation during power transfer. Execution captures the message
        /// log; validation checks power transfer, packet fields, the ACK, the sequence count and
        /// the modulation depth of the responses after the last sequence.
        /// </summary>
        public TestCaseDetails testCase { get{ return testObj;} set { testObj = value;} }
        /// <summary>
        /// Shared tester communication object, taken from GetTesterCommCfgObject in the
        /// constructor; execution, message lookup and decoding all go through it.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase adds one helper per run, and ValidateTest reads only index 0, so a
        /// second run in the same instance is ignored by validation.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get{ return _qivalidation; } set{ _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        Dictionary<int, string> Waveformlocation = null;
        private string outloaction = "";
        private int icount = 0;
        public TD_8_4_46_TEST_PTX_CPX_RNG_S07_QUASALIA_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            Waveformlocation = new Dictionary<int, string>();
            outloaction = "";
            icount = 0;
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // An unselected case captures nothing, which leaves the helper list empty and makes
            // ValidateTest record a Warning.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId.ToString());
                CoilType PTRcoil = CoilType.PRx1_A11;
                // The PRx1_A11 coil chosen here is reused for the charge step and stored with the
                // captured messages; the other arguments are passed as they stand.
                ObjComm.StartTestCase_V_1_3(48, PTRcoil, SectionID.PRx_DEC_RNG_S07, true, true);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.PTx_SPEC, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ChargeBegin, PTRcoil, true, false);
                // Blocks until the expected status messages from AddStatusMsgs are seen or the
                // five-minute delay runs out; 10 and iFWmsupdateCount are passed as they stand.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages gathered so far, tagged as the Page subtest, for
                // ValidateTest to read later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Page, PTRcoil));
                // Stops the service under the same test id that started it.
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            return status;
        }

        public bool ValidateTest()
        {
            bool Status = false;
            // Only the first captured helper is graded.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                // Reached when ExecuteTestcase captured nothing, for example when the case was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return Status;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Status = false;
            try
            {
                QITestResult qIPowerphase = new QITestResult("TD_8_4_46 : Verify Power Transfer Phase", 1);
                QITestResult qIAllDataPackets = new QITestResult("TD_8_4_46 : Verify Renegotiate,SRQ/fsk and RP/0 data packet", 2);
                QITestResult qISequencefreq = new QITestResult("TD_8_4_46 : Verify Sequence of packets", 3);
                QITestResult qIreSponseofSRQFSK = new QITestResult("TD_8_4_46 : Response of SRQ/fsk", 4);
                QITestResult qIFMD = new QITestResult("TD_8_4_46 : Verify FSK modulation depth for first five response patterns", 5);
                // In the MP2_36W and MP2_50W modes the same five checks run, but they are reported
                // under TD_8_4_47 names.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.MP2_36W || LordeLix.QIHelper.QIAppmode == QIAppMode.MP2_50W)
                {
                    qIPowerphase = new QITestResult("TD_8_4_47 : Verify Power Transfer Phase", 1);
                    qIAllDataPackets = new QITestResult("TD_8_4_47 : Verify Renegotiate,SRQ/fsk and RP/0 data packet", 2);
                    qISequencefreq = new QITestResult("TD_8_4_47 : Verify Sequence of packets", 3);
                    qIreSponseofSRQFSK = new QITestResult("TD_8_4_47 : Response of SRQ/fsk", 4);
                    qIFMD = new QITestResult("TD_8_4_47 : Verify FSK modulation depth for first five response patterns", 5);
                }
                // Preset to FAIL so that any path that finds no ACK for an SRQ/fsk packet still
                // reports a failure after the sequence loop.
                qIreSponseofSRQFSK.TestResult = TestResult.FAIL;
                // Splits the helper's messages into groups; the Lastresponses output is not read
                // in this method.
                List<List<QIMsg>> lstofQIMsgs = ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out List<QIMsg> Lastresponses);
                if (lstofQIMsgs.Count > 0)
                {
                    List<List<QIMsg>> Sequences_List = new List<List<QIMsg>>();
                    //NEGO (2 bytes ), SRQ/fsk(2 bytes), RP/0(2 bytes)packets
                    List<MsgType> IdtoFind = new List<MsgType> { MsgType.NEGOCOId, MsgType.SRQOrFSKId, MsgType.RPId };
                    List<MsgType> Negtoidnetify = new List<MsgType>();
                    QIMsg _1stmsg = null; QIMsg _2ndmsg = null; QIMsg _3rdmsg = null; QIMsg _ACKmsg = null;
                    for (int i = 0; i < lstofQIMsgs.Count; i++)
                    {
                        // Reset for each group. After the loop the list holds the sequences of the
                        // group that caused the break, or of the last group when no group had more
                        // than two, which sends the code to the Warning branch below.
                        Sequences_List = new List<List<QIMsg>>();
                        
                        // Collects runs of NEGO, SRQ/fsk and RP messages in this group, in the
                        // order given by IdtoFind; -1 and true are passed as they stand.
                        var strings = ObjComm.objhelper.GetListOfQImsgSequencefromList(lstofQIMsgs[i], IdtoFind, -1, true);
                        if (strings.Count > 0)
                        {
                            Sequences_List.AddRange(strings);
                            // More than two means at least three sequences: a group with three
                            // NEGO–SRQ–RP runs qualifies, and one with two does not.
                            if (Sequences_List.Count > 2)
                            {
                                // Power transfer counts as reached when the group contains either
                                // a contract-established message or an RP message.
                                var id = lstofQIMsgs[i].Find(x => x.msgType == MsgType.PowerTrasContractEstablished || (int)x.msgType == (int)MsgType.RPId);
                                if (id != null)
                                {
                                    qIPowerphase.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    qIPowerphase.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                                    qIPowerphase.UpdateTestResult(TestResult.Warning);
                                }
                                qITest.AddTest(qIPowerphase);
                                // Only the first qualifying group is graded; later groups are
                                // never examined.
                                break;
                            }
                        }
                    }
                    if (Sequences_List.Count > 2)
                    {
                        for (int i = 0; i < Sequences_List.Count; i++)
                        {
                            // Index 0 is taken as NEGO, index 1 as SRQ/fsk and the last element as
                            // RP, which relies on each sequence following the IdtoFind order.
                            _1stmsg = Sequences_List[i][0];
                            _2ndmsg = Sequences_List[i][1];
                            _3rdmsg = Sequences_List[i].Last();
                            //NEGO packet
                            if (_1stmsg != null)
                            {
                                // The second byte of the NEGO packet must be 0xFF; the warning
                                // text calls these the reserve bits.
                                if (_1stmsg.PktByteList[1] == 0xFF)
                                {
                                    //SRQ/fsk packet
                                    if (_2ndmsg != null)
                                    {
                                        var Q = ObjComm.objhelper.GetQIdecodedElement(_2ndmsg.iMsgElements, MsgDecodedEnum.SRQFSKIdType);
                                        var Q1 = ObjComm.objhelper.GetQIdecodedElement(_2ndmsg.iMsgElements, MsgDecodedEnum.Sequence_Number);
                                        var Q2 = ObjComm.objhelper.GetQIdecodedElement(_2ndmsg.iMsgElements, MsgDecodedEnum.Length);
                                        var Q3 = ObjComm.objhelper.GetQIdecodedElement(_2ndmsg.iMsgElements, MsgDecodedEnum.PacketHeader);
                                        // Index and timing are remapped to the SRQ/fsk of every
                                        // sequence examined, so the final mapping points at the
                                        // last sequence reached before the loop ends or breaks.
                                        ModuleOps.Map_TestResult_Index_Timing(qIAllDataPackets, _2ndmsg.GlobalPktIndex, _2ndmsg.dStartTime, _2ndmsg.dStartTime);
                                        // Required SRQ/fsk fields: type 3, sequence number 0,
                                        // length 0b011 (that is, 3) and packet header 0x1F.
                                        if (Q != null && Q.DecodedVal == 3 && Q1 != null && Q1.DecodedVal == 0x0 && Q2 != null && Q2.DecodedVal == 0b011 && Q3.DecodedVal == 0x1F)
                                        {
                                            if (_3rdmsg != null)
                                            {
                                                //RP packet
                                                var W = ObjComm.objhelper.GetQIdecodedElement(_3rdmsg.iMsgElements, MsgDecodedEnum.RP_RPMode);
                                                var W1 = ObjComm.objhelper.GetQIdecodedElement(_3rdmsg.iMsgElements, MsgDecodedEnum.PacketHeader);
                                                // The RP packet must carry mode 0 and packet header
                                                // 0x1F.
                                                if (W != null && W.DecodedVal == 0x0 && W1.DecodedVal == 0x1F)
                                                {
                                                    qIAllDataPackets.UpdateTestResult(TestResult.PASS);
                                                    // The reply to this SRQ/fsk is searched for in the
                                                    // helper's full message list, not only in the chosen
                                                    // group.
                                                    _ACKmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _2ndmsg, MsgDecodedEnum.AckNackResId);
                                                    if (_ACKmsg != null && (int)_ACKmsg.msgType == (int)MsgType.ACKId)
                                                    {
                                                        qIreSponseofSRQFSK.TestResult = TestResult.PASS;
                                                        qIreSponseofSRQFSK.UpdateTestDesc("Response generated for SRQ/fsk packet at " + StaticHelpers.FormatTime(_ACKmsg.dStartTime) + " is ACK.");
                                                        ModuleOps.Map_TestResult_Index_Timing(qIreSponseofSRQFSK, _ACKmsg.GlobalPktIndex, _ACKmsg.dStartTime, _ACKmsg.dStartTime);
                                                        qITest.AddTest(qIreSponseofSRQFSK);
                                                        // Stops at the first sequence answered with an ACK,
                                                        // so warnings set by earlier sequences stay on
                                                        // qIAllDataPackets.
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    qIAllDataPackets.UpdateTestResult(TestResult.Warning);
                                                    qIAllDataPackets.UpdateTestDesc("Tester failed to set Mode field in RP packet as 0.");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            qIAllDataPackets.UpdateTestResult(TestResult.Warning);
                                            qIAllDataPackets.UpdateTestDesc("Tester failed to set requred fields in SRQ/fsk.");
                                        }
                                    }

                                }
                                else
                                {
                                    qIAllDataPackets.UpdateTestResult(TestResult.Warning);
                                    qIAllDataPackets.UpdateTestDesc("Tester failed to enable Reserve bits in Renegotiation packet.");
                                }
                            }
                            else
                            {
                                qIAllDataPackets.UpdateTestResult(TestResult.Warning);
                                qIAllDataPackets.UpdateTestDesc("Tester failed to send Re-Negotiate packet.");
                            }
                        }
                        // Added once, in whatever state the examined sequences left it.
                        qITest.AddTest(qIAllDataPackets);
                        //qIreSponseofSRQFSK
                        if (qIreSponseofSRQFSK.TestResult != TestResult.PASS)
                        {
                            // Along with the add in the loop, this means the response result is
                            // added exactly once, either as PASS or as FAIL.
                            qIreSponseofSRQFSK.UpdateTestResult(TestResult.FAIL);
                            qIreSponseofSRQFSK.UpdateTestDesc("TPR unable to log atleast one ACK Response for SRQ/fsk packet");
                            qITest.AddTest(qIreSponseofSRQFSK);
                        }
                        // This branch needs at least three sequences, so the sequence count always
                        // passes here; the count goes into the description.
                        qISequencefreq.UpdateTestResult(TestResult.PASS);
                        qISequencefreq.UpdateTestDesc("Tester sent sequence of messages i.e, NEGO SRQ/Fsk RP/0 for " + Sequences_List.Count.ToString() + " times.");
                        qITest.AddTest(qISequencefreq);

                        //FU2-IREQ status The Tester shall confirm at least five of the first consecutive unfragmented response patterns following the last inserted data packet sequence.
                        var assmsg = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > Sequences_List.Last().Last().dStartTime && (int)x.msgType == (int)MsgType.IREQPacket);
                        // Only IREQ assertion messages that start strictly after the last message
                        // of the last sequence are counted, and at least five are needed to grade.
                        if (assmsg.Count >= 5)
                        {
                            for (int i = 0; i < 5; i++)
                            {
                                var actualval = assmsg[i].F_operatingFreq_kHz;
                                // The open interval is checked on F_operatingFreq_kHz: for
                                // example, -40 passes, while -15.25 or -80 fails and ends the loop
                                // with that message's time.
                                if (actualval > -75.25 && actualval < -15.25 )
                                {
                                    qIFMD.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    qIFMD.UpdateTestResult(TestResult.FAIL);
                                    qIFMD.UpdateTestDesc("Measured modulation depth is not in limits at "+ StaticHelpers.FormatTime(assmsg[i].dStartTime));
                                    break;
                                }
                            }//for loop
                            // The limits description is written only when all five values passed.
                            if(qIFMD.TestResult == TestResult.PASS)
                            qIFMD.UpdateTestDesc("FSK modulation depth of the first five Response Patterns following data packets following the last inserted data packet sequence are in the limits[-63.25ns ~ -30.25ns]");
                        }
                        else
                        {
                            // Fewer than five IREQ packets after the last sequence gives a
                            // Warning, not a FAIL.
                            qIFMD.UpdateTestResult(TestResult.Warning);
                            qIFMD.UpdateTestDesc("BSUT failed to send atleast 5 Response patterns after last inserted data packet");
                        }
                        qITest.AddTest(qIFMD);
                    }
                    else
                    {
                        // Reached when the chosen group had fewer than three sequences; no packet,
                        // ACK or depth results are added in this case.
                        qISequencefreq.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/Fsk RP/0 for 3 times in single Power transfer contract.");
                        qISequencefreq.UpdateTestResult(TestResult.Warning);
                        qITest.AddTest(qISequencefreq);
                    }
                }
                else
                {
                    // Reached when no message groups were found at all.
                    qIPowerphase.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                    qIPowerphase.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(qIPowerphase);
                }
            }
            catch (Exception ex)
            {
                // Sub-results added before the exception stay in qITest; the error is only logged,
                // with the test id.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return Status;
        }


        /// <summary>
        /// Grades one scope capture file into itest and returns false only when the measured
        /// average is too close to zero to use.
        /// </summary>
        public bool ValidateTestcaseResponse(QITestResult itest, string Filelocation)
        {
            bool Status = true;
            if (File.Exists(Filelocation))
            {
                QISignalLane Lane = new QISignalLane();
                Lane.ReadSignal(Filelocation, 45);
                // Edge crossings are updated over the whole buffer, between the signal's high and
                // low values, before the modulation depth is measured.
                Lane.UpdateEdgeCrossings(Lane.m_Signal.HighValue, Lane.m_Signal.LowValue, 0, Lane.m_Signal.DataChunkBuffer.Length);
                double averageTop = 0, avaverageBottom = 0, avaverageModulation = 0;
                // The -15 argument and the scope run mode are passed as they stand.
                Lane.GetFrequencyModulationDepth(-15, out averageTop, out avaverageBottom, out avaverageModulation, ModuleOps.scopeModeOfRun, null);
                // An average inside the open range (-5, 5) is treated as no measurement: false is
                // returned and itest is left unchanged.
                if (averageTop < 5 && averageTop > -5)
                {
                    Status = false;
                }
                else
                {
                    // The sign is flipped before the check. For example, 45 becomes -45, which
                    // lies inside [-63.25, -30.25] and passes, while -45 becomes 45 and fails.
                    averageTop = -averageTop;
                    if (averageTop >= -63.25 && averageTop <= -30.25)
                    {
                        itest.UpdateTestResult(TestResult.PASS);
                    }
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("Difference of the average cycle lengths is :" + averageTop.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                    // The bottom average is reported as the standard deviation of f_op and passes
                    // at 8 or below, inclusive.
                    if (avaverageBottom <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("standard deviation of f_op is :" + avaverageBottom.ToString("#0.0#") + "ns Limit :[<=8ns]");

                    // The modulation average is reported as the standard deviation of f_mod and
                    // passes at 8 or below, inclusive.
                    if (avaverageModulation <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("standard deviation of f_mod is :" + avaverageModulation.ToString("#0.0#") + "ns Limit :[<=8ns]");

                }
            }
            else
            {
                // A missing capture yields a Warning only when the whole case has not already
                // passed, and the method still returns true.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    itest.UpdateTestResult(TestResult.Warning);
                    itest.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
                }
            }
            return Status;
        }

        /// <summary>
        /// Builds the four messages that waitforvalidMsgs in ExecuteTestcase watches for, each with
        /// text for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgcontainer = new List<StatusMessageElement>();
            // The third argument numbers the expected messages 1 to 4, in the order contract,
            // NEGO, SRQ/fsk, RP.
            StatusMessageElement s1 = new StatusMessageElement(MsgType.PowerTrasContractEstablished, false, 1, MsgDecodedEnum.AckNackResId);
            s1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            s1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgcontainer.Add(s1);
            //NEGO packet
            StatusMessageElement s2 = new StatusMessageElement(MsgType.NEGOCOId, false, 2, MsgDecodedEnum.AckNackResId);
            s2.strReceivedExpData = "Tester sent NEGO data packet.";
            s2.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            msgcontainer.Add(s2);
            //SRQ/fsk packet
            StatusMessageElement s3 = new StatusMessageElement(MsgType.SRQOrFSKId, false, 3, MsgDecodedEnum.Length);
            s3.strReceivedExpData = "Tester sent SRQ/fsk data packet.";
            s3.strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!";
            msgcontainer.Add(s3);
            //RP packet
            StatusMessageElement s4 = new StatusMessageElement(MsgType.RPId, false, 4, MsgDecodedEnum.RP_RPMode, 0x0);
            s4.strReceivedExpData = "Tester sent RP/0 data packet.";
            s4.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            msgcontainer.Add(s4);


            // The count of 4 matches the number of elements added above.
            StatusMessage statusMessage = new StatusMessage(msgcontainer, 4);
            return statusMessage;
        }
    }
}
