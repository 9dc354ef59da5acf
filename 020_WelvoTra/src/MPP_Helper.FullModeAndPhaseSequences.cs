/*
 * Runs pass/fail checks on captured wireless-power packet traces for a test result object: phase
 * and packet sequences for full-mode frequency acquisition, the exit from a cloak phase, and the
 * timing inside repeated cloak cycles. Phases are found in trace order, each one searched from the
 * index of the phase found before it, and each is compared with expected-message templates built
 * by the private Get_ methods at the end. The cloak timing checks depend on
 * iterrateCLoakSequencedPhase to build their input: a flat list of cloak, detach and ping messages
 * in groups of three, fifteen entries long. On a missing phase or packet, most checks set Error on
 * the test object, add a description line and return false.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Verifies the Exit Cloak Phase sequence.
        /// </summary>
        /// <param name="itest">The itest.</param>
        /// <param name="exitCloakPhase">The exit cloak phase.</param>
        /// <returns></returns>
        public bool verify_CloakPhaseExitSequence(QITestResult itest, QIPhaseControl exitCloakPhase)
        {
            // The first step is a report packet picked out by its Mode element with 2 as the
            // value. Every later lookup depends on it, so if it is absent the whole check ends in
            // Error.
            QIMsg reportPkt = GetExpectedQIMessage(exitCloakPhase.qIMsgs, MsgType.PRU_PRX_REPORT, MsgDecodedEnum.Mode, 2);
            if (reportPkt != null)
            {
                // The report must have an ACK in the same phase. Having the report alone is not
                // enough to move on to the PTX parameter request.
                QIMsg ackrespItem = GetQImessageResponse(exitCloakPhase.qIMsgs, reportPkt, MsgDecodedEnum.ACK, MsgDecodedEnum.ACK);
                if (ackrespItem == null)
                {
                    itest.UpdateTestDesc("ACk respons for PRX report message is missing, verify & rerun", -1);
                    itest.UpdateTestResult(TestResult.Error);
                    return false;
                }
                else
                {
                    // Next the code needs a PTX get request whose Request_Parameter is 0. Only the
                    // phase passed in is searched, not the whole trace.
                    QIMsg ptxIdGetResuest = GetExpectedQIMessage(exitCloakPhase.qIMsgs, MsgType.PRU_PTX_GET_REQ, MsgDecodedEnum.Request_Parameter, 0);
                    if (ptxIdGetResuest != null)
                    {
                        QIMsg ptxIdRespItem = GetQImessageResponse(exitCloakPhase.qIMsgs, ptxIdGetResuest, MsgDecodedEnum.ACK, MsgDecodedEnum.ACK);
                        // The response must exist and must be a PRU_PTX_SET_CFG_REQ. A response of
                        // any other type counts as not found and gives Error, not PASS.
                        if (ptxIdRespItem != null && ptxIdRespItem.msgType == MsgType.PRU_PTX_SET_CFG_REQ)
                        {
                            // This is the only path that writes PASS, and it is reached only after
                            // all four packets are present in order.
                            itest.UpdateTestResult(TestResult.PASS);
                            return true;
                        }
                        else
                        {
                            itest.UpdateTestDesc("PTX_XID response for GetRequest PTX_XID packet was not found, verify & rerun", -1);
                            itest.UpdateTestResult(TestResult.Error);
                            return false;
                        }

                    }
                    else
                    {
                        itest.UpdateTestDesc("GetRequest for PTXID packet was not fond, verify & rerun", -1);
                        itest.UpdateTestResult(TestResult.Error);
                        return false;
                    }

                }

            }
            else
            {
                itest.UpdateTestDesc("Report packet was not found. verify & rerun", -1);
                itest.UpdateTestResult(TestResult.Error);
                return false;
            }
        }
        /// <summary>
        /// Gets the expecting packet(s) within a phase.
        /// </summary>
        /// <param name="qIPhase">The phase to search in.</param>
        /// <param name="expectedMsg">The expected message.</param>
        /// <param name="ICount">The count of the expected message appearance in a phase.</param>
        /// <returns></returns>
        public QIMsg GetExpectedPacketfromPhase(QIPhaseControl qIPhase, AppFrameWork.MsgType expectedMsg, int ICount = 1)
        {
            // lcount counts the matches seen so far, starting at 1. ICount is therefore 1-based:
            // ICount = 2 returns the second match.
            int lcount = 1;
            QIMsg msg = null;
            // A null phase returns null, and so does a phase with no message of expectedMsg type.
            if (qIPhase != null)
            {
                for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
                {
                    if (qIPhase.qIMsgs[i].msgType == expectedMsg)
                    {
                        // Each match overwrites msg before the count is checked. If fewer than
                        // ICount matches exist, the last one found is returned. For example, with
                        // ICount = 3 and two matches, the second match comes back.
                        msg = qIPhase.qIMsgs[i];
                        // Trace for ICount = 2: at the first match lcount goes 1→2 and the loop
                        // continues; at the second match 2 > 2 is false, so the loop breaks and
                        // returns it. An ICount of 1 or less stops at the first match.
                        if (ICount > lcount) lcount++;
                        else break;
                    }
                }
            }
            return msg;
        }

        /// <summary>
        /// Gets the exact load message with in milli amperes.
        /// </summary>
        /// <param name="imsglist">The assertion message list.</param>
        /// <param name="load_mA">The load m a.</param>
        /// <param name="eloadMode">The eload mode.</param>
        /// <param name="stopInd">The index to stop searching at.</param>
        /// <param name="msgOccurenceInd">The occurrence index of the message.</param>
        /// <returns></returns>
        public AssersionMsg Get_ExactloadMessageIn_mA(List<AssersionMsg> imsglist, double load_mA, AppFrameWork.EloadMode eloadMode, int stopInd = -1, int msgOccurenceInd = 0)
        {
            AssersionMsg assmsg = null;
            try
            {
                // lindex counts matches already passed over. msgOccurenceInd is therefore 0-based:
                // 0 returns the first matching load message and 1 the second.
                int lindex = 0;
                int stopIndex = imsglist.Count;
                // Only a positive stopInd limits the scan. Zero or the default -1 scans the whole
                // list, and stopInd = 5 examines entries 0 to 4.
                if (stopInd > 0) stopIndex = stopInd;
                for (int i = 0; i < stopIndex; i++)
                {
                    // A message must pass three filters together: it is an electronic-load
                    // message, it uses the requested eloadMode, and its EloadValue equals load_mA
                    // exactly as a double.
                    if (imsglist[i].msgCategory == MsgCategory.eloadMSg)
                    {
                        if (imsglist[i].eloadMode == eloadMode)
                        {
                            if (imsglist[i].EloadValue == load_mA)
                            {
                                assmsg = imsglist[i];
                                // As in GetExpectedPacketfromPhase, each match overwrites assmsg.
                                // A requested occurrence past the last match yields the last match
                                // found, and no match at all yields null.
                                if (lindex < msgOccurenceInd) lindex++;
                                else break;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception in the scan, for example from a stopInd larger than the list, is
                // logged as Fatal and not rethrown. The caller then gets whatever match was
                // recorded before the throw, or null.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Fatal, "Get_ExactloadMessageIn_mA() " + ex?.ToString());
            }
            return assmsg;
        }
        /// <summary>
        /// Sortings the ping and detach MSSG phases details.
        /// </summary>
        /// <param name="testobj">The testobj.</param>
        /// <param name="QIPktData">The QI pkt data.</param>
        /// <param name="is360">The extended MPP mode indicator, bvy default value is false without 360 setting</param>
        /// <returns></returns>
        public List<QIPhaseControl> SortingPingAndDetach_QiMssg(QITestResult testobj, QIvalidationhelper QIPktData, bool is360 = false)
        {
            // The AFE_CRC_READ assertion message is the time anchor for the non-360 path. The
            // phase search compares message indexes with its iMsgInd.
            AssersionMsg msg = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.AFE_CRC_READ);
            List<QIPhaseControl> sortedPhases = new List<QIPhaseControl>();
            List<QIPhaseControl> lphases = new List<QIPhaseControl>();
            QIMsg lmsg;
            // Without 360 mode, the start point is the first phase holding a PRU_PRX_DATA message
            // that comes after the CRC read. All Ping and Detach phases with a higher phase index
            // are then collected.
            if (!is360)
            {
                foreach (QIPhaseControl phase in QIPktData.QIPhaseControl)
                {
                    lmsg = phase.qIMsgs.Find(x => x.iMsgInd > msg.iMsgInd && x.msgType == AppFrameWork.MsgType.PRU_PRX_DATA);
                    if (lmsg != null)
                    {
                        // FindAll keeps list order. The pairing loop below therefore depends on
                        // QIPhaseControl being held in trace order.
                        lphases = QIPktData.QIPhaseControl.FindAll(x => x.index > phase.index && (x.PhaseType == Phase_Type.Ping_Phase || x.PhaseType == Phase_Type.Detach));
                        // Only the first qualifying phase sets the start point. If no phase
                        // qualifies, lphases stays empty and the method returns an empty list.
                        break;
                    }
                }
            }
            else
            {
                // In 360 mode the start point is the extended frequency-acquisition phase that
                // carries an ID_128FREQ_CFG message. Every Ping or Detach phase after it is taken.
                QIPhaseControl ID_128Phase = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FreqAcqWithExt, 0, 0, MsgType.ID_128FREQ_CFG, 0);
                lphases = QIPktData.QIPhaseControl.FindAll(x => x.index > ID_128Phase.index && (x.PhaseType == Phase_Type.Ping_Phase || x.PhaseType == Phase_Type.Detach));

            }
            // A leading Detach is dropped so the list starts on a Ping phase. Only one is removed:
            // two Detach phases in a row at the start would leave the second in place.
            if (lphases != null && lphases.Count > 0)
                if (lphases[0].PhaseType == Phase_Type.Detach) lphases.RemoveRange(0, 1);

            // The loop steps two entries per pass (i++ plus the i += 1 below). It looks only at
            // indexes 0, 2, 4 and so on, and expects Ping and Detach to alternate. For [Ping,
            // Detach, Ping, Detach] the output is all four, in the same order.
            for (int i = 0; i < lphases.Count; i++)
            {
                if (lphases[i] != null && lphases[i].PhaseType == Phase_Type.Ping_Phase)
                {
                    sortedPhases.Add(lphases[i]);
                    // A Ping is always added. Its following Detach is added only if it exists and
                    // really is a Detach, so a trailing Ping with no partner still appears.
                    if (i + 1 < lphases.Count) if (lphases[i + 1].PhaseType == Phase_Type.Detach) sortedPhases.Add(lphases[i + 1]);
                }
                // This extra step skips the partner slot. If that slot held a Ping instead of a
                // Detach, that Ping is never looked at.
                i += 1;
            }
            return sortedPhases;

        }
        /// <summary>
        /// Verifies the MPP packet sequence
        /// </summary>
        /// <param name="qIphases">The q iphases.</param>
        /// <param name="testobj">The testobj.</param>
        /// <returns></returns>
        public bool VerifyMPP_Fullmode(List<QIPhaseControl> qIphases, QITestResult testobj)
        {
            // pass is never set to false. The method returns true only when it reaches the end,
            // which means every phase was found and every sequence compare succeeded.
            bool pass = true;
            //128K IDCFG 360KISDCFG -->128kHzNEG -->128KPT -->128KIDCFG 360KISDCFG --> 360kHzNEG --> 360KPT
            if (qIphases.Count > 0)
            {
                //128K IDCFG 360KISDCFG
                QIPhaseControl Acquirewithextphase = GetExpectedQIphase(qIphases, Phase_Type.FreqAcqWithExt, 0, 0);
                // Expected phase chain: extended frequency acquisition, then negotiation, then
                // power transfer, then extended acquisition again, then a second negotiation, then
                // power transfer. Each step is searched from the index of the phase found before
                // it.
                if (Acquirewithextphase != null)
                {
                    //Verify frequency acquire case A1.1 1st phase
                    List<QIMsg> Seq = new List<QIMsg>();
                    // The list is filled in place. The template is exit-cloak, the 128 ID config
                    // and the multi-frequency config, in that order.
                    Get_128_360kHzIDCFG_PhaseSequence(Seq);
                    // A true result from the compare counts as a missing or mismatched sequence.
                    // In that case the test is set to Error, the phase type is named in the
                    // description, and the method returns false.
                    bool seqMissing = CompareExpectedMessageSequnceList(Seq, Acquirewithextphase.qIMsgs);
                    if (seqMissing)
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", Acquirewithextphase.PhaseType), -1);
                        return false;
                    }
                    // Passing the acquisition phase's index ties the negotiation lookup to the
                    // phase just checked, not to the start of the list.
                    QIPhaseControl first_NegPhase = GetExpectedQIphase(qIphases, Phase_Type.FirstNeg, Acquirewithextphase.index);
                    if (first_NegPhase != null)
                    {
                        //Verify frequency acquire case A1.1 NEG
                        Get_128kHzNegPhasesequence(out Seq);
                        seqMissing = CompareExpectedMessageSequnceList(Seq, first_NegPhase.qIMsgs);
                        if (seqMissing)
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", first_NegPhase.PhaseType), -1);
                            return false;
                        }
                        // Despite the variable name, this lookup is for a Power_transfer_Phase
                        // placed after the first negotiation phase.
                        QIPhaseControl pingPhase = GetExpectedQIphase(qIphases, Phase_Type.Power_transfer_Phase, first_NegPhase.index);
                        if (pingPhase != null)
                        {
                            //Verify frequency acquire case A1.1 PT
                            Seq = Get_128kHzPTPhaseSequence();
                            seqMissing = CompareExpectedMessageSequnceList(Seq, pingPhase.qIMsgs);
                            if (seqMissing)
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", pingPhase.PhaseType), -1);
                                return false;
                            }

                            // The second extended acquisition phase must come after the first
                            // power-transfer phase. It is checked against the same three-message
                            // template as the first one.
                            QIPhaseControl extFreqTestPhase = GetExpectedQIphase(qIphases, Phase_Type.FreqAcqWithExt, pingPhase.index);

                            if (extFreqTestPhase != null)
                            {
                                //Verify frequency acquire case A1.2
                                Seq = new List<QIMsg>();
                                Get_128_360kHzIDCFG_PhaseSequence(Seq);
                                seqMissing = CompareExpectedMessageSequnceList(Seq, extFreqTestPhase.qIMsgs);
                                if (seqMissing)
                                {
                                    testobj.UpdateTestResult(TestResult.Error);
                                    testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", extFreqTestPhase.PhaseType), -1);
                                    return false;
                                }

                                // The second negotiation is again searched by the FirstNeg phase
                                // type, starting from the second acquisition phase. It is compared
                                // with the eight-entry 360 kHz template.
                                QIPhaseControl DualFreqextFreqPhase = GetExpectedQIphase(qIphases, Phase_Type.FirstNeg, extFreqTestPhase.index);

                                if (DualFreqextFreqPhase != null)
                                {
                                    //Verify frequency acquire case A1.2 NEG phase 360 khz
                                    Get_360kHzNegPhasesequence(out Seq);
                                    seqMissing = CompareExpectedMessageSequnceList(Seq, DualFreqextFreqPhase.qIMsgs);
                                    if (seqMissing)
                                    {
                                        testobj.UpdateTestResult(TestResult.Error);
                                        testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", DualFreqextFreqPhase.PhaseType), -1);
                                        return false;
                                    }
                                    else
                                    {
                                        // Only the existence of the last power-transfer phase is
                                        // checked. No message sequence is compared for it.
                                        QIPhaseControl pingPhaseAfter360NegPhase = GetExpectedQIphase(qIphases, Phase_Type.Power_transfer_Phase, DualFreqextFreqPhase.index);
                                        if (pingPhaseAfter360NegPhase == null)
                                        {
                                            testobj.UpdateTestResult(TestResult.Error);
                                            // Here the description names the phase type that was
                                            // looked for, because no phase object was found.
                                            testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", Phase_Type.Power_transfer_Phase), -1);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Error);
                                    testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                                    return false;
                                }

                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                                return false;
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                            return false;
                        }

                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                        return false;
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                    return false;
                }
            }
            else
            {
                testobj.UpdateTestResult(TestResult.Error);
                testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                return false;
            }
            // On success the method writes no PASS result. It leaves the test result untouched,
            // and setting the final verdict is up to the caller.
            return pass;
        }
        /// <summary>
        /// Iterrates the c loak sequenced phase.
        /// </summary>
        /// <param name="itest">The itest.</param>
        /// <param name="phases">The phases.</param>
        /// <returns></returns>
        public List<QIMsg> iterrateCLoakSequencedPhase(QITestResult itest, List<QIPhaseControl> phases)
        {
            // index is where each cloak search starts. After every full triplet it moves to the
            // ping phase just used, so the next cycle is searched after it.
            int index = 0;
            List<QIMsg> cLoakSeq = new List<QIMsg>();
            // The loop variable is not read. The phase list only limits how many rounds can run,
            // and the real stop is the 15-entry check below.
            foreach (QIPhaseControl item in phases)
            {
                //cloak
                QIPhaseControl lphase = GetExpectedQIphase(phases, Phase_Type.Cloak_Phase, index, 0, AppFrameWork.MsgType.PRU_PTX_SET_REQ, 0);
                if (lphase != null)
                {
                    // The message used is a tester-sent PTX set request whose
                    // Cloak_Control_Register is 0. If none matches, nothing is added, yet the
                    // detach and ping entries for this round are still added.
                    QIMsg cloak = lphase.qIMsgs.Find(x => x.msgType == MsgType.PRU_PTX_SET_REQ && x.IsTesterMsg && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Cloak_Control_Register).ParamValue == 0);
                    if (cloak != null) cLoakSeq.Add(cloak);
                    // The detach phase is searched from the cloak phase's index and must contain a
                    // PRU_PRX_SET_REQ. That request becomes the second entry of the triplet.
                    QIPhaseControl pPhase = GetExpectedQIphase(phases, Phase_Type.Detach, lphase.index, 0, AppFrameWork.MsgType.PRU_PRX_SET_REQ);
                    if (pPhase != null)
                    {
                        QIMsg pingStart = pPhase.qIMsgs.Find(x => x.msgType == MsgType.PRU_PRX_SET_REQ);
                        cLoakSeq.Add(pingStart);
                        // The ping phase after the detach must hold PRU_PRX_DATA, which becomes
                        // the third entry. verifytdactiveCloakSequence and verifyTCloackDetect
                        // both time from this entry (position i + 2).
                        QIPhaseControl dPhase = GetExpectedQIphase(phases, Phase_Type.Ping_Phase, pPhase.index, 0, MsgType.PRU_PRX_DATA);
                        if (dPhase != null)
                        {
                            var aFWactiveImporvementReport = dPhase.qIMsgs.Find(x => x.msgType == MsgType.PRU_PRX_DATA);
                            cLoakSeq.Add(aFWactiveImporvementReport);
                            index = dPhase.index;
                        }
                        else { itest.UpdateTestDesc("detach phase was not found in cloaking sequence", -1); return null; };
                    }
                    else { itest.UpdateTestDesc("ping phase was not found in cloaking sequence", -1); return null; }
                }
                else { itest.UpdateTestDesc("cloak phase was not found in cloaking sequence", -1); return null; }
                // Fifteen entries means five complete cloak/detach/ping triplets, which is the
                // count both timing checks expect.
                if (cLoakSeq.Count == 15) return cLoakSeq;
            }
            // If the phases run out first, a shorter list comes back. The timing checks then
            // report Error or FAIL.
            return cLoakSeq;
        }
        /// <summary>
        /// Verifies the tdActive timing within the cloak sequence.
        /// </summary>
        /// <param name="itest">The tresult.</param>
        /// <param name="cLoakSeq">The cloak sequence packets.</param>
        /// <param name="msglist">The message list.</param>
        /// <returns></returns>
        public bool verifytdactiveCloakSequence(QITestResult itest, List<QIMsg> cLoakSeq, List<QIMsg> msglist)
        {
            bool fail = false;
            double timeDiff = 0;
            QIMsg lmsg = null;
            // i moves by 3 per pass, and cLoakSeq[i + 2] is the ping-data message closing each
            // triplet. Five passes cover indexes 2, 5, 8, 11 and 14.
            for (int i = 0; i < cLoakSeq.Count;)
            {
                if ((i + 2) < cLoakSeq.Count)
                {
                    // The measured interval runs from that ping-data message to the next
                    // PRU_PRX_SET_REQ anywhere in the full message list.
                    lmsg = msglist.Find(x => x.iMsgInd > cLoakSeq[i + 2].iMsgInd && x.msgType == AppFrameWork.MsgType.PRU_PRX_SET_REQ);
                    // If no later set request exists, the triplet is skipped. It adds neither a
                    // failure nor a description line.
                    if (lmsg != null)
                    {
                        timeDiff = lmsg.dStartTime - cLoakSeq[i + 2].dStartTime;
                        // The allowed window is 0.002 to 0.005 in dStartTime units, inclusive at
                        // both ends. For example, 0.0031 passes, while 0.0055 sets fail and maps
                        // the two packets into the result.
                        if (timeDiff < .002 || timeDiff > .005)
                        {
                            fail = true;
                            UpdateTestResultswithMapping(itest, cLoakSeq[i + 2].iMsgInd, cLoakSeq[i + 2].dStartTime, lmsg.dStartTime);
                        }

                        // A measurement line is added for every triplet, in range or not, so the
                        // description lists up to five readings.
                        itest.UpdateTestDesc("Measured tdActive is " + AppFrameWork.StaticHelpers.FormatTime(timeDiff, AppFrameWork.Units.MILLI), -1);
                    }
                }
                else
                {
                    // If a group of three is incomplete while the loop is still running, for
                    // example with 10 entries at i = 9, the result is Error. With exactly 9
                    // entries the loop simply ends and the FAIL below applies.
                    itest.UpdateTestResult(TestResult.Error);
                    itest.UpdateTestDesc("expected cloaking sequence was not found, verify & rerun", -1);
                    return false;
                }
                i += 3;
                // Only a 15-entry input reaches this verdict block, after the fifth triplet. True
                // here means the check finished; PASS or FAIL is in itest.
                if (i == 15)
                {
                    if (!fail)
                    {
                        // On PASS, the last triplet's ping-data message and the set request
                        // measured from it are mapped as the reported packets.
                        UpdateTestResultswithMapping(itest, cLoakSeq[i - 1].iMsgInd, cLoakSeq[i - 1].dStartTime, lmsg.dStartTime);
                        itest.UpdateTestResult(TestResult.PASS);
                    }
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    return true;
                }

            }
            // This line is reached when the list has fewer than fifteen entries but a multiple of
            // three, including an empty list.
            itest.UpdateTestResult(TestResult.FAIL);
            return false;
        }
        /// <summary>
        /// Verifications the T cloack detect.
        /// </summary>
        /// <param name="itest">The itest.</param>
        /// <param name="cLoakSeq">The cloak sequence packets.</param>
        /// <param name="msglist">The message list.</param>
        /// <returns></returns>
        public bool verifyTCloackDetect(QITestResult itest, List<QIMsg> cLoakSeq, List<QIMsg> msglist)
        {
            bool fail = false;
            QIMsg lmsg;
            double timeDiff = 0;
            // The loop steps through the triplets like verifytdactiveCloakSequence, but here the
            // interval is measured to the next ping-data message, not to a set request.
            for (int i = 0; i < cLoakSeq.Count;)
            {
                if ((i + 2) < cLoakSeq.Count)
                {
                    // The search is over the full message list for the first PRU_PRX_DATA after
                    // the triplet's ping-data message, which is the next ping's data.
                    lmsg = msglist.Find(x => x.iMsgInd > cLoakSeq[i + 2].iMsgInd && x.msgType == AppFrameWork.MsgType.PRU_PRX_DATA);
                    if (lmsg != null)
                    {
                        timeDiff = lmsg.dStartTime - cLoakSeq[i + 2].dStartTime;
                        // The allowed window is 0.19 to 0.21 in dStartTime units. For example, 0.2
                        // passes, while 0.185 sets fail and maps that pair.
                        if (timeDiff < .19 || timeDiff > .21)
                        {
                            fail = true;
                            UpdateTestResultswithMapping(itest, cLoakSeq[i + 2].iMsgInd, cLoakSeq[i + 2].dStartTime, lmsg.dStartTime);
                        }
                        itest.UpdateTestDesc("Measured TCloackDetect is " + AppFrameWork.StaticHelpers.FormatTime(timeDiff, AppFrameWork.Units.MILLI), -1);

                    }
                    else
                    {
                        // Unlike the tdActive check, a missing follow-up ping here ends the whole
                        // check with Error, not a skipped triplet.
                        itest.UpdateTestResult(TestResult.Error);
                        itest.UpdateTestDesc("Second ping was not found in Cloaking sequence, verify & rerun", -1);
                        return false;
                    }

                }
                else
                {
                    itest.UpdateTestResult(TestResult.Error);
                    itest.UpdateTestDesc("expected cloaking sequence was not found, verify & rerun", -1);
                    return false;
                }
                i += 3;
                // Fifteen entries finish the check after the fifth triplet. The method then sets
                // PASS or FAIL and returns true.
                if (i == 15)
                {
                    if (!fail)
                    {
                        itest.UpdateTestResult(TestResult.PASS);
                        UpdateTestResultswithMapping(itest, cLoakSeq[i - 1].iMsgInd, cLoakSeq[i - 1].dStartTime, lmsg.dStartTime);
                    }
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    return true;
                }
            }
            // For a list shorter than fifteen whose length is a multiple of three, false is
            // returned with no result set, unlike the FAIL written by verifytdactiveCloakSequence.
            return false;
        }
        /// <summary>
        /// Updates the MPP Full mode data by finding the phases and verifying their packet sequences.
        /// </summary>
        /// <param name="qIphases">The q iphases.</param>
        /// <param name="testobj">The testobj.</param>
        /// <returns></returns>
        public bool UpdateMPP_Fullmode_Data(List<QIPhaseControl> qIphases, QITestResult testobj)
        {
            //128K IDCFG 360KISDCFG -->128kHzNEG -->128KPT -->128KIDCFG 360KISDCFG --> 360kHzNEG --> 360KPT
            bool pass = true;
            //128K IDCFG 360KISDCFG
            if (qIphases.Count > 0)
            {
                // This runs the same phase chain and the same template compares as
                // VerifyMPP_Fullmode, step for step, with the same Error messages and the same
                // lack of a PASS result on success.
                QIPhaseControl Acquirewithextphase = GetExpectedQIphase(qIphases, Phase_Type.FreqAcqWithExt, 0, 0);
                if (Acquirewithextphase != null)
                {
                    //Verify frequency acquire case A1.1 1st phase
                    List<QIMsg> Seq = new List<QIMsg>();
                    // The IDCFG template is appended to this fresh list. The method's return value
                    // is not used.
                    Get_128_360kHzIDCFG_PhaseSequence(Seq);
                    bool seqMissing = CompareExpectedMessageSequnceList(Seq, Acquirewithextphase.qIMsgs);
                    if (seqMissing)
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", Acquirewithextphase.PhaseType), -1);
                        return false;
                    }
                    // As before, each phase lookup starts at the index of the phase just verified,
                    // so the six phases must appear in this order.
                    QIPhaseControl first_NegPhase = GetExpectedQIphase(qIphases, Phase_Type.FirstNeg, Acquirewithextphase.index);
                    if (first_NegPhase != null)
                    {
                        //Verify frequency acquire case A1.1 NEG
                        Get_128kHzNegPhasesequence(out Seq);
                        seqMissing = CompareExpectedMessageSequnceList(Seq, first_NegPhase.qIMsgs);
                        if (seqMissing)
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", first_NegPhase.PhaseType), -1);
                            return false;
                        }
                        QIPhaseControl pingPhase = GetExpectedQIphase(qIphases, Phase_Type.Power_transfer_Phase, first_NegPhase.index);
                        if (pingPhase != null)
                        {
                            //Verify frequency acquire case A1.1 PT
                            Seq = Get_128kHzPTPhaseSequence();
                            seqMissing = CompareExpectedMessageSequnceList(Seq, pingPhase.qIMsgs);
                            if (seqMissing)
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", pingPhase.PhaseType), -1);
                                return false;
                            }

                            QIPhaseControl extFreqTestPhase = GetExpectedQIphase(qIphases, Phase_Type.FreqAcqWithExt, pingPhase.index);

                            if (extFreqTestPhase != null)
                            {
                                //Verify frequency acquire case A1.2
                                Seq = new List<QIMsg>();
                                Get_128_360kHzIDCFG_PhaseSequence(Seq);
                                seqMissing = CompareExpectedMessageSequnceList(Seq, extFreqTestPhase.qIMsgs);
                                if (seqMissing)
                                {
                                    testobj.UpdateTestResult(TestResult.Error);
                                    testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", extFreqTestPhase.PhaseType), -1);
                                    return false;
                                }

                                QIPhaseControl DualFreqextFreqPhase = GetExpectedQIphase(qIphases, Phase_Type.FirstNeg, extFreqTestPhase.index);

                                if (DualFreqextFreqPhase != null)
                                {
                                    //Verify frequency acquire case A1.2 NEG phase 360 khz
                                    Get_360kHzNegPhasesequence(out Seq);
                                    seqMissing = CompareExpectedMessageSequnceList(Seq, DualFreqextFreqPhase.qIMsgs);
                                    if (seqMissing)
                                    {
                                        testobj.UpdateTestResult(TestResult.Error);
                                        testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", DualFreqextFreqPhase.PhaseType), -1);
                                        return false;
                                    }
                                    else
                                    {
                                        // The closing power-transfer phase only has to exist after
                                        // the second negotiation. Its contents are not compared.
                                        QIPhaseControl pingPhaseAfter360NegPhase = GetExpectedQIphase(qIphases, Phase_Type.Power_transfer_Phase, DualFreqextFreqPhase.index);
                                        if (pingPhaseAfter360NegPhase == null)
                                        {
                                            testobj.UpdateTestResult(TestResult.Error);
                                            testobj.UpdateTestDesc(string.Format("Expected packet sequence was not found in {0}, Verify setup and Rerun", Phase_Type.Power_transfer_Phase), -1);
                                            return false;
                                        }
                                    }
                                }
                                else
                                {
                                    testobj.UpdateTestResult(TestResult.Error);
                                    testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                                    return false;
                                }

                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.Error);
                                testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                                return false;
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                            return false;
                        }

                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                        return false;
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                    return false;
                }
            }
            else
            {
                testobj.UpdateTestResult(TestResult.Error);
                testobj.UpdateTestDesc("Expected packet sequence was not found, Verify setup and Rerun", -1);
                return false;
            }
            return pass;
        }
        /// <summary>
        /// Gets the 128KHz PT phase sequence.
        /// </summary>
        /// <returns>The expected message list.</returns>
        private List<QIMsg> Get_128kHzPTPhaseSequence()
        {
            // The template is a single DCCF set request carrying a DCCF_Control_Register element.
            // The value set here is what the comparison expects.
            List<QIMsg> expectedMsglist = new List<QIMsg>();
            QIMsg lMsg = new QIMsg();
            lMsg.msgType = AppFrameWork.MsgType.DCCF_SET_REQ;
            QIMsgElement element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.DCCF_Control_Register;
            element.ParamValue = 12;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
            return expectedMsglist;
        }
        /// <summary>
        /// Gets and sets the 128 360 KHz IDCFG phase sequence.
        /// </summary>
        /// <param name="expectedMsglist">The expected message list.</param>
        private List<QIMsg> Get_128_360kHzIDCFG_PhaseSequence(List<QIMsg> expectedMsglist)
        {
            // Each template entry gets only its msgType, with no elements. Only the message types
            // and their order are given here.
            QIMsg lMsg = new QIMsg();
            lMsg.msgType = MsgType.EXIT_CLOAK;
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.ID_128FREQ_CFG;
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.MLT_FREQ_CFG;
            expectedMsglist.Add(lMsg);
            // Returns the same list it was given, now three entries longer. Calling it twice on
            // one list would repeat the three messages.
            return expectedMsglist;
        }
        /// <summary>
        /// Gets and sets the 128 KHz Neg phase sequence values.
        /// </summary>
        /// <param name="expectedMsglist">The expected message list.</param>
        private void Get_128kHzNegPhasesequence(out List<QIMsg> expectedMsglist)
        {
            QIMsg lMsg = new QIMsg();
            // The out parameter always gets a new list. Any list the caller held in that variable
            // is left unchanged.
            expectedMsglist = new List<QIMsg>();
            // Order is two PTX get requests, with Request_Parameter 0 and then 8, followed by four
            // DAC set-counter requests whose DAC_Update_Step_enum values are listed below.
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_PTX_GET_REQ;
            QIMsgElement element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.Request_Parameter;
            element.ParamValue = 0;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_PTX_GET_REQ;
            element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.Request_Parameter;
            element.ParamValue = 8;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
            // A new QIMsg and QIMsgElement are created for each entry. Reusing one object would
            // make every list entry share the same type and value.
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_DAC_SET_CNTR_REQ;
            element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.DAC_Update_Step_enum;
            element.ParamValue = 242;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_DAC_SET_CNTR_REQ;
            element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.DAC_Update_Step_enum;
            element.ParamValue = 240;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_DAC_SET_CNTR_REQ;
            element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.DAC_Update_Step_enum;
            element.ParamValue = 5;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_DAC_SET_CNTR_REQ;
            element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.DAC_Update_Step_enum;
            element.ParamValue = 0;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
        }
        /// <summary>
        /// Gets and sets the 360 KHz Neg phase sequence values 
        /// </summary>
        /// <param name="expectedMsglist">The expected message list.</param>
        private void Get_360kHzNegPhasesequence(out List<QIMsg> expectedMsglist)
        {
            QIMsg lMsg = new QIMsg();
            // Builds a fresh eight-entry list for the 360 kHz negotiation phase.
            expectedMsglist = new List<QIMsg>();
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_PTX_GET_REQ;
            QIMsgElement element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.Request_Parameter;
            element.ParamValue = 0;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);

            // The capability responses carry only a message type. Get requests and DAC steps also
            // carry a decoded element value.
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_PTX_CAP_RESP;
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_PTX_GET_REQ;
            element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.Request_Parameter;
            element.ParamValue = 3;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_PTX_EXT_CAP_RESP;
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_PTX_GET_REQ;
            element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.Request_Parameter;
            element.ParamValue = 4;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            // The last three entries are DAC set-counter requests with the step values shown, in
            // this order.
            lMsg.msgType = MsgType.PRU_DAC_SET_CNTR_REQ;
            element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.DAC_Update_Step_enum;
            element.ParamValue = 4;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_DAC_SET_CNTR_REQ;
            element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.DAC_Update_Step_enum;
            element.ParamValue = 243;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
            lMsg = new QIMsg();
            lMsg.msgType = MsgType.PRU_DAC_SET_CNTR_REQ;
            element = new QIMsgElement();
            element.msgDecoded = MsgDecodedEnum.DAC_Update_Step_enum;
            element.ParamValue = 0;
            lMsg.iMsgElements.Add(element);
            expectedMsglist.Add(lMsg);
        }
    }
}
