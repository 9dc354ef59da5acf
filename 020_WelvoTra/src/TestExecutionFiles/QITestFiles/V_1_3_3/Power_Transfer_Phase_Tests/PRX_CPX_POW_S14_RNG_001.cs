/*
 * Runs a power-transfer-phase test case and grades the captured packet log into pass/fail
 * sub-results. ExecuteTestcase starts the service, waits for messages and stores them as a
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest must run afterwards: it takes the first
 * helper and passes it to ValidateSubtest. ValidateSubtest checks that at least 500 proprietary
 * data packets were logged and that the packets after negotiation are only GRQ, SRQ (except
 * SRQ/rpr), WPID_MSB or End_Power_Transfer. When no such packets exist, it checks that the
 * Guaranteed Load Power in every SRQ/gp stays at or below 5 W. ValidateSubtest_old and
 * ValidateSubtest_Old grade the same log another way, by splitting it into negotiation and
 * renegotiation phases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Reflection;
using DorvoNor;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S14_RNG_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets a shared static flag on ModuleHelperTPT when the object is built, so the setting is
        /// in place before any execution or validation call runs.
        /// </summary>
        public PRX_CPX_POW_S14_RNG_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            // Nothing below sets this, so false is returned on every path; the verdict reaches
            // callers through testCase.TestResultObject instead.
            bool flag = false;
            // Stop_Service at the end runs whether or not the test was selected, so start and stop
            // always come in pairs.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test adds no helper, so ValidateTest later falls into its "could not
            // capture complete messages" branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                this.ObjComm.startTestCase_V201(SectionID_V201.Section_Tier1, 36, 1, CoilType.PRMC_PAD);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are wrapped as subtest C with the test's coil type;
                // ValidateTest reads only element 0 of this list.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_C, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return flag;

        }
        public override bool ValidateTest()
        {
            bool flag = false;
            try
            {
                // An empty helper list means ExecuteTestcase captured nothing for this run, so the
                // test is failed outright with a setup hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    // Calls the lowercase-t ValidateSubtest, which adds its sub-results to
                    // TestResultObject. The empty ValidateSubTest override further down is not
                    // called here.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the object's current TestResult through UpdateTestResult after
                    // the sub-results have been added.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at CRITICAL and swallowed, so validation never propagates
                // a failure to the caller; the result object keeps whatever was set before the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CRITICAL, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return flag;
        }
        /// <summary>
        /// Grades the renegotiation phase as up to four numbered sub-results: packet count,
        /// presence of a renegotiation sequence, Guaranteed Load Power, and the packet that follows
        /// each sequence.
        /// </summary>
        public bool ValidateSubtest_old(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            QITestResult _Tc = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PRx sent 500 data packets", 1);
            QITestResult _Neg = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Nego data packet", 2);
            QITestResult _Load = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Guaranteed Load Power ", 3);
            QITestResult _Set = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : verify logged data packets", 4);

            try
            {

                // Keeps only proprietary data packets. With at least 500 of them, the list is cut
                // to the first 500, and that span becomes the mapping of sub-result 1.
                var IdPktSeq = QiPktData.qIMsgs.FindAll(v => v.msgCategory == MsgCategory.PROP_PKT);
                if (IdPktSeq.Count >= 500)
                {
                    IdPktSeq = IdPktSeq.Take(500).ToList();
                    _Tc.UpdateTestDesc($"TPT logged first 500 received data packets");
                    ObjComm.objhelper.UpdateTestResultswithMapping(_Tc, IdPktSeq.First().GlobalPktIndex, IdPktSeq.First().dStartTime, IdPktSeq.Last().dStopTime, "TPT logged more than 500 data packet");
                    _Tc.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(_Tc);
                }
                else
                {
                    _Tc.UpdateTestResult(TestResult.FAIL);
                    _Tc.UpdateTestDesc($"TPT logged {IdPktSeq.Count} data packet");
                    testobj.AddTest(_Tc);
                }

                List<MsgType> MsgTypesToCheck = CommonHelper.allPropMsgTypes;
                // GetMaxPhaseMsgs returns null when there is no renegotiation phase; in that case
                // only sub-result 1 is added.
                var renegPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.PT_RENEGOTIATION, MsgType.UNSPECIFIED, true);
                if (renegPhase != null)
                {
                    var RenegSeqs = ObjComm.objhelper.GetRenegotiateSequence(renegPhase.qIMsgs);
                    if (RenegSeqs.Count > 0)
                    {

                        _Neg.UpdateTestResult(TestResult.PASS);
                        _Neg.UpdateTestDesc($"TPT has logged the Nego data packet");
                        testobj.AddTest(_Neg);
                        var flag1 = false;
                        // Flattens all renegotiation sequences and keeps only SRQ packets whose
                        // ACTinit element decodes to Ver1dot0 (the SRQ/gp packets).
                        var checkGuaranteedLoadPower = RenegSeqs.SelectMany(innerList => innerList).Where(element => element.msgType == MsgType.Specific_Request && element.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_25_Srq_ACTinit).DecodedVal == (double)Srq_Version.Ver1dot0).ToList();
                        if (checkGuaranteedLoadPower.Count > 0)
                        {
                            // Only the last SRQ/gp counts. For example, values 8 then 5 give 5,
                            // which passes, while 5 then 8 give 8, which fails.
                            var GuarLoadPower = checkGuaranteedLoadPower.Last().iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_28_Srq_GuarLoadPower).DecodedVal;
                            if (GuarLoadPower <= 5)
                            {
                                flag1 = true;
                                _Load.UpdateTestResult(TestResult.PASS);
                                _Load.UpdateTestDesc($"TPT logged Guaranteed Load Power level is 5 W ");
                                testobj.AddTest(_Load);
                            }
                            else
                            {
                                _Load.UpdateTestResult(TestResult.FAIL);
                                _Load.UpdateTestDesc($"TPT logged Guaranteed power level greater than 5 W");
                                testobj.AddTest(_Load);
                            }

                        }
                        else
                        {
                            _Load.UpdateTestResult(TestResult.FAIL);
                            _Load.UpdateTestDesc($"SRQ/gp packet was not logged");
                            testobj.AddTest(_Load);
                        }
                        // The set check runs only when the load power check did not pass; a
                        // passing GLP leaves sub-result 4 out of the results.
                        if (!flag1)
                        {
                            foreach (var item in RenegSeqs)
                            {
                                // Looks up each sequence's first message in the first 500 data
                                // packets. The sequence is skipped when that message is not among
                                // them or is the 500th, because no following packet exists.
                                var index = IdPktSeq.IndexOf(item[0]);
                                if (index >= 0 && index < IdPktSeq.Count - 1)
                                {
                                    var NextPkt = IdPktSeq[index + 1];
                                    // Proprietary message types are skipped here, so only the
                                    // first non-proprietary follower of a sequence start is
                                    // graded.
                                    if (!(MsgTypesToCheck.Contains(NextPkt.msgType)))
                                    {
                                        // An SRQ follower with ACTinit equal to Ver2dot1 (the
                                        // SRQ/rpr case) fails at once. Any other follower passes
                                        // only if it is in the CheckRequiredPackets set.
                                        if (!(NextPkt.msgType == MsgType.Specific_Request && NextPkt.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.MSG_25_Srq_ACTinit).DecodedVal == (double)Srq_Version.Ver2dot1))
                                        {
                                            var NextPktstatus = CheckRequiredPackets(NextPkt);
                                            if (NextPktstatus)
                                            {
                                                // Each graded sequence overwrites the result, so the
                                                // last sequence that reaches a verdict decides
                                                // sub-result 4.
                                                _Set.UpdateTestResult(TestResult.PASS);
                                            }
                                            else
                                            {
                                                _Set.UpdateTestResult(TestResult.FAIL);
                                            }
                                        }
                                        else
                                        {
                                            _Set.UpdateTestResult(TestResult.FAIL);
                                            _Set.UpdateTestDesc($"TPT logged SRQ/rpr data packet");
                                        }
                                    }
                                }
                            }

                            // With a passing result, the mapping spans from the first message of
                            // the first sequence to the last message of the last sequence.
                            if (_Set.TestResult == TestResult.PASS)
                            {
                                if (RenegSeqs.Count > 0)
                                    ObjComm.objhelper.UpdateTestResultswithMapping(_Set, RenegSeqs.First().First().GlobalPktIndex, RenegSeqs.First().First().dStartTime, RenegSeqs.Last().Last().dStopTime, "All logged data packets are in the set { GRQ, SRQ (with the exception of SRQ/rpr), WPID }");
                                else
                                    _Set.UpdateTestDesc($"All logged data packets are in the set {{ GRQ, SRQ (with the exception of SRQ/rpr), WPID }}");
                                testobj.AddTest(_Set);
                            }
                            else if (_Load.TestResult == TestResult.FAIL)
                            {
                                _Set.UpdateTestDesc($"TPT logged Guaranteed power level is greater than 5 W");
                                testobj.AddTest(_Set);
                            }
                            else
                            {
                                _Set.UpdateTestDesc($"All logged data packets are not in the set {{ GRQ, SRQ (with the exception of SRQ/rpr), WPID }}");
                                testobj.AddTest(_Set);
                            }

                        }
                    }
                    else
                    {
                        // Reached when the renegotiation phase exists but holds no sequence. In
                        // that case _Set carries the failure and _Neg is never added.
                        _Set.UpdateTestResult(TestResult.FAIL);
                        _Set.UpdateTestDesc("TPT has not logged an Reneg data packet");
                        testobj.AddTest(_Set);
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CRITICAL, (MethodBase.GetCurrentMethod().Name + ex));
            }
            return flag;
        }

        /// <summary>
        /// Grades the log per renegotiation sequence and falls back to negotiation-phase SRQ/gp
        /// results when a sequence holds no usable SRQ/gp. Each sequence becomes a nested
        /// "Renegotiation Sequence - n" result under _Set.
        /// </summary>
        public bool ValidateSubtest_Old(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            try
            {
                QITestResult _Tc = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PRx sent 500 data packets", 1);
                QITestResult _Set = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify logged data packets", 3);
                QITestResult _RenegSeqset = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Renegotiation sequence data packet", 4);
                QITestResult _neggsset = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify NEGO data packet and GLP in Negotiation Phase", 5);
                QITestResult _renegGlpset = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify GLP in ReNegotiation Phase", 6);
                QITestResult _renegLoggedSet = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify logged data packets are within the set", 8);

                // The first 500 proprietary packets give sub-result 1. The mapping uses their span
                // and is skipped when none were logged.
                var propPackets = QiPktData.qIMsgs.FindAll(v => v.msgCategory == MsgCategory.PROP_PKT);
                if (propPackets.Count >= 500)
                {
                    propPackets = propPackets.Take(500).ToList();
                    _Tc.UpdateTestResult(TestResult.PASS);
                    _Tc.UpdateTestDesc($"TPT logged more than 500 data packets");
                }
                else
                {
                    _Tc.UpdateTestResult(TestResult.FAIL);
                    _Tc.UpdateTestDesc($"TPT logged {propPackets.Count} data packet");
                }

                if (propPackets.Count > 0)
                {
                    ObjComm.objhelper.UpdateTestResultswithMapping(_Tc, propPackets?.FirstOrDefault()?.GlobalPktIndex ?? 0, propPackets?.FirstOrDefault()?.dStartTime ?? 0, propPackets?.LastOrDefault()?.dStopTime ?? 0);
                }
                testobj.AddTest(_Tc);

                var negPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.PT_NEGOTIATION);
                // SRQ/gp packets from the longest negotiation phase. The two flags below record
                // whether any exist and whether the last one reports at most 5 W.
                var SRQ_gp_Neg = negPhase.qIMsgs.FindAll(element => element.msgType == MsgType.Specific_Request && element.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_25_Srq_ACTinit).DecodedVal == (double)Srq_Version.Ver1dot0);
                // These negotiation results are the fallback for every renegotiation sequence that
                // lacks its own SRQ/gp followed by a GRQ.
                bool isSRC_gp_neg = false;
                bool isGLP5W_neg = false;
                if (SRQ_gp_Neg.Count > 0)
                {
                    isSRC_gp_neg = true;

                    isGLP5W_neg = GaurenteedLoadPowerCheck(SRQ_gp_Neg);
                }

                var renegPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.PT_RENEGOTIATION, MsgType.UNSPECIFIED, true);
                if (renegPhase != null)
                {
                    var RenegSeq = ObjComm.objhelper.GetRenegotiateSequence(renegPhase.qIMsgs);
                    if (RenegSeq.Count > 0)
                    {
                        for (int i = 0; i < RenegSeq.Count; i++)
                        {
                            // The three sub-results are recreated for every sequence, so no
                            // verdict or description carries over from the previous sequence.
                            var SeqTest = new QITestResult($"Renegotiation Sequence - {i + 1}");
                            _RenegSeqset = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Renegotiation sequence data packet");
                            _renegGlpset = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify GLP in ReNegotiation Phase");
                            _renegLoggedSet = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify logged data packets are within the set {{GRQ, SRQ (with the exception of SRQ/rpr), WPID}}");

                            var flg_srq_gp_start = false;
                            var flg_grq_min_iSRQ_gp_3dot1 = false;
                            var flg_worst_case_GLP_lt_5W = false;

                            var SRQ_gp_startOfSeq = new List<QIMsg>();
                            var SeqItem = RenegSeq[i];

                            var PropPktSeq = SeqItem.FindAll(v => v.msgCategory == MsgCategory.PROP_PKT);

                            // FilteredPktSeq is the sequence without proprietary types, pings and
                            // End Negotiation SRQs. SRQ_gp_startOfSeq receives the SRQ/gp packets
                            // found in it.
                            var FilteredPktSeq = FilterPropPacket(PropPktSeq, out SRQ_gp_startOfSeq);

                            if (SRQ_gp_startOfSeq.Count > 0)
                            {
                                flg_srq_gp_start = true;
                                // Takes the position of the last SRQ/gp within the full sequence.
                                // A GRQ must follow directly, and only then is that SRQ/gp's GLP
                                // used for this sequence.
                                var lastIndex = SeqItem.IndexOf(SRQ_gp_startOfSeq.Last());

                                // Position 0 and the final position are both rejected; the final
                                // one has no next packet to inspect.
                                if (lastIndex > 0 && lastIndex < SeqItem.Count - 1)
                                {
                                    var nextPkt = SeqItem[lastIndex + 1];
                                    if (nextPkt.msgCategory == MsgCategory.STD_MSG && nextPkt.msgType == MsgType.General_Request)
                                    {
                                        flg_grq_min_iSRQ_gp_3dot1 = true;
                                        flg_worst_case_GLP_lt_5W = GaurenteedLoadPowerCheck(SRQ_gp_startOfSeq);
                                    }
                                }
                            }

                            if (FilteredPktSeq.Count > 0)
                            {
                                // Returns false on the first SRQ/rpr or on any packet type outside
                                // the allowed set. When it returns false, the GLP sub-result is
                                // not added for this sequence.
                                var checkAllowedPkts = ValidateLoggedDataPacket(FilteredPktSeq);
                                if (checkAllowedPkts)
                                {
                                    // Both flags together mean a usable SRQ/gp + GRQ pair in this
                                    // sequence. Otherwise the negotiation-phase SRQ/gp decides the
                                    // GLP verdict.
                                    if (flg_srq_gp_start && flg_grq_min_iSRQ_gp_3dot1)
                                    {
                                        if (flg_worst_case_GLP_lt_5W)
                                        {
                                            _renegGlpset.UpdateTestDesc($"TPT logged data packet and the GLP <= 5W in Renegotiation phase");
                                            _renegGlpset.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            _renegGlpset.UpdateTestDesc($"TPT logged data packet and the GLP > 5W in Renegotiation phase");
                                            _renegGlpset.UpdateTestResult(TestResult.FAIL);
                                        }
                                        // The GLP mapping points at the single SRQ/gp whose value
                                        // was judged, so start and stop come from the same packet.
                                        ObjComm.objhelper.UpdateTestResultswithMapping(_renegGlpset, SRQ_gp_startOfSeq.Last().GlobalPktIndex, SRQ_gp_startOfSeq.Last().dStartTime, SRQ_gp_startOfSeq.Last().dStopTime);
                                        SeqTest.AddTest(_renegGlpset);
                                    }
                                    else
                                    {
                                        if (isSRC_gp_neg)
                                        {
                                            if (isGLP5W_neg)
                                            {
                                                _renegGlpset.UpdateTestResult(TestResult.PASS);
                                                _renegGlpset.UpdateTestDesc($"SRQ/gp with ACK response is not logged in Renego phase and GLP <= 5W in Negotiation Phase");
                                            }
                                            else
                                            {
                                                _renegGlpset.UpdateTestResult(TestResult.FAIL);
                                                _renegGlpset.UpdateTestDesc($"SRQ/gp with ACK response is not logged in Renego phase and GLP > 5W in Negotiation Phase");
                                            }
                                            ObjComm.objhelper.UpdateTestResultswithMapping(_renegGlpset, SRQ_gp_Neg.Last().GlobalPktIndex, SRQ_gp_Neg.Last().dStartTime, SRQ_gp_Neg.Last().dStopTime);

                                        }
                                        else
                                        {
                                            _renegGlpset.UpdateTestResult(TestResult.FAIL);
                                            _renegGlpset.UpdateTestDesc($"TPT has not logged the SRQ/gp packet in Negotiation Phase");
                                        }
                                        SeqTest.AddTest(_renegGlpset);

                                    }
                                    _renegLoggedSet.UpdateTestResult(TestResult.PASS);
                                    _renegLoggedSet.UpdateTestDesc($"All logged data packets are in the set {{ GRQ, SRQ (with the exception of SRQ/rpr), WPID }}");
                                }
                                else
                                {
                                    _renegLoggedSet.UpdateTestResult(TestResult.FAIL);
                                    _renegLoggedSet.UpdateTestDesc($"All logged data packets are not in the set {{ GRQ, SRQ (with the exception of SRQ/rpr), WPID }}");
                                }
                                // The set check maps to the whole sequence, from its first
                                // message's start to its last message's stop.
                                ObjComm.objhelper.UpdateTestResultswithMapping(_renegLoggedSet, SeqItem.First().GlobalPktIndex, SeqItem.First().dStartTime, SeqItem.Last().dStopTime);
                                SeqTest.AddTest(_renegLoggedSet);
                            }
                            else
                            {
                                // A sequence left empty after filtering is graded only on the
                                // negotiation-phase SRQ/gp. The extra mapping text is added only
                                // when that SRQ/gp is missing.
                                ValidateSRQ_gp_NegPhase(_RenegSeqset, isSRC_gp_neg, isGLP5W_neg);
                                ObjComm.objhelper.UpdateTestResultswithMapping(_RenegSeqset, SeqItem?.FirstOrDefault()?.GlobalPktIndex ?? 0, SeqItem?.FirstOrDefault()?.dStartTime ?? 0, SeqItem?.LastOrDefault()?.dStopTime ?? 0, isSRC_gp_neg ? "" : "TPT has not logged any data packet");
                                SeqTest.AddTest(_RenegSeqset);
                            }
                            _Set.AddTest(SeqTest);
                        }
                        testobj.AddTest(_Set);
                    }
                    else
                    {
                        // With a renegotiation phase but no sequences, _neggsset is graded from
                        // negotiation alone; _Set is not added on this path.
                        ValidateSRQ_gp_NegPhase(_neggsset, isSRC_gp_neg, isGLP5W_neg);
                        if (isSRC_gp_neg)
                        {
                            ObjComm.objhelper.UpdateTestResultswithMapping(_neggsset, SRQ_gp_Neg.LastOrDefault()?.GlobalPktIndex ?? 0, SRQ_gp_Neg.LastOrDefault()?.dStartTime ?? 0, SRQ_gp_Neg.LastOrDefault()?.dStopTime ?? 0);
                        }
                        testobj.AddTest(_neggsset);
                    }
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CRITICAL, (MethodBase.GetCurrentMethod().Name + ex));
            }
            return flag;
        }
        /// <summary>
        /// Validation used by ValidateTest, producing two sub-results. Sub-result 1 checks the
        /// count of 500 data packets; sub-result 2 checks the packets after negotiation or, when
        /// there are none, the SRQ/gp power.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var ret = false;
            try
            {
                QITestResult _Tc = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PRx sent 500 data packets", 1);
                QITestResult _Set = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify logged data packets", 2);
                var propPackets = QiPktData.qIMsgs.FindAll(v => v.msgCategory == MsgCategory.PROP_PKT);
                // With 620 data packets, the list becomes the first 500 and _Tc passes. With 320,
                // _Tc fails as "TPT logged 320 data packet", and sub-result 2 is never added.
                if (propPackets.Count >= 500)
                {
                    propPackets = propPackets.Take(500).ToList();
                    _Tc.UpdateTestResult(TestResult.PASS);
                    _Tc.UpdateTestDesc($"TPT logged more than 500 data packets");

                    testobj.AddTest(_Tc);

                    // Works on the truncated 500-packet list. The strtpkt out flag must be true
                    // and the returned list non-empty before the set check is used.
                    var DataPacketNexttoNEGO = ObjComm.objhelper.GetDataPacketNextToNEGO(propPackets, out bool strtpkt);
                    if (strtpkt && DataPacketNexttoNEGO.Count > 0)
                    {
                        var itestres = ValidateLoggedDataPacket(DataPacketNexttoNEGO);
                        if (itestres)
                        {
                            _Set.UpdateTestResult(TestResult.PASS);
                            _Set.UpdateTestDesc($"All logged data packets are in the set {{ GRQ, SRQ (with the exception of SRQ/rpr), WPID }}");
                        }
                        else
                        {
                            _Set.UpdateTestResult(TestResult.FAIL);
                            _Set.UpdateTestDesc($"All logged data packets are not in the set {{ GRQ, SRQ (with the exception of SRQ/rpr), WPID }}");
                        }
                        ObjComm.objhelper.UpdateTestResultswithMapping(_Set, DataPacketNexttoNEGO?.FirstOrDefault()?.GlobalPktIndex ?? 0, DataPacketNexttoNEGO?.FirstOrDefault()?.dStartTime ?? 0, DataPacketNexttoNEGO?.LastOrDefault()?.dStopTime ?? 0);
                    }
                    else
                    {
                        // The fallback scans the whole capture, not just the first 500 data
                        // packets, for SRQ/gp packets.
                        var allSRQ_gp = QiPktData.qIMsgs.FindAll(v => v.msgType == MsgType.Specific_Request && v.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_25_Srq_ACTinit).DecodedVal == (double)Srq_Version.Ver1dot0);

                        if (allSRQ_gp.Count > 0)
                        {
                            // Any SRQ/gp above 5.0 W fails the subtest. For GLP values 5, 8, 5 the
                            // 8 W packet is selected, and the mapping points to it.
                            var greatthanGLP5W_Pkts = allSRQ_gp.FindAll(msg => msg.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_28_Srq_GuarLoadPower).DecodedVal > 5.0);
                            if (greatthanGLP5W_Pkts.Count > 0)
                            {
                                _Set.UpdateTestResult(TestResult.FAIL);
                                _Set.UpdateTestDesc($"The TPT has not logged any data packet and the Guaranteed Load Power level is greater than 5 W at some point during the test.");
                                ObjComm.objhelper.UpdateTestResultswithMapping(_Set, greatthanGLP5W_Pkts?.FirstOrDefault()?.GlobalPktIndex ?? 0, greatthanGLP5W_Pkts?.FirstOrDefault()?.dStartTime ?? 0, greatthanGLP5W_Pkts?.FirstOrDefault()?.dStopTime ?? 0);
                            }
                            else
                            {
                                _Set.UpdateTestResult(TestResult.PASS);
                                _Set.UpdateTestDesc($"The TPT has not logged any data packet and the Guaranteed Load Power level is 5 W throughout the test.");
                                // When every SRQ/gp is at most 5 W, the mapping points at the
                                // first SRQ/gp in the capture.
                                ObjComm.objhelper.UpdateTestResultswithMapping(_Set, allSRQ_gp?.FirstOrDefault()?.GlobalPktIndex ?? 0, allSRQ_gp?.FirstOrDefault()?.dStartTime ?? 0, allSRQ_gp?.FirstOrDefault()?.dStopTime ?? 0);
                            }
                        }
                        else
                        {
                            _Set.UpdateTestResult(TestResult.FAIL);
                            _Set.UpdateTestDesc($"The TPT has not logged SRQ/gp data packet");
                        }
                    }
                    testobj.AddTest(_Set);
                }
                else
                {
                    _Tc.UpdateTestResult(TestResult.FAIL);
                    _Tc.UpdateTestDesc($"TPT logged {propPackets.Count} data packet");
                    testobj.AddTest(_Tc);
                }
                // Runs after _Tc was added in both branches. When the count passed, the span
                // covers only the first 500 data packets.
                if (propPackets.Count > 0)
                {
                    ObjComm.objhelper.UpdateTestResultswithMapping(_Tc, propPackets?.FirstOrDefault()?.GlobalPktIndex ?? 0, propPackets?.FirstOrDefault()?.dStartTime ?? 0, propPackets?.LastOrDefault()?.dStopTime ?? 0);
                }
            }
            catch (Exception ex)
            {
                // Logs the class and method name built from the exception. The method returns
                // false whether or not validation completed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CRITICAL, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return ret;
        }

        /// <summary>
        /// Maps the two negotiation-phase flags to one verdict: PASS only when an SRQ/gp was logged
        /// and its GLP is at most 5 W; otherwise FAIL with one of two descriptions. The same object
        /// it mutates is returned.
        /// </summary>
        private QITestResult ValidateSRQ_gp_NegPhase(QITestResult itest, bool isSRG_gp, bool isGLP5W_Neg)
        {
            if (isSRG_gp)
            {
                if (isGLP5W_Neg)
                {
                    itest.UpdateTestResult(TestResult.PASS);
                    itest.UpdateTestDesc("TPT has not logged any data packet and the Guarenteed Load Power level is 5W throughout the test");
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc($"TPT has not logged any data packet and the Guarenteed Load Power level is greater than 5W");
                }
            }
            else
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc($"TPT has not logged the SRQ/gp packet in Negotiation Phase");
            }

            return itest;
        }

        /// <summary>
        /// Judges only the last packet in the list against 5 W inclusive, so 5.0 passes and 5.1
        /// fails.
        /// </summary>
        private bool GaurenteedLoadPowerCheck(List<QIMsg> Srq_Gp)
        {
            try
            {
                var glpmsgele = Srq_Gp.Last().iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_28_Srq_GuarLoadPower);
                return glpmsgele.DecodedVal <= 5;
            }
            catch (Exception ex)
            {
                // An empty list makes Last() throw InvalidOperationException; it is logged here,
                // and false is returned. Callers in this class pass this method only non-empty
                // lists.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CRITICAL, (MethodBase.GetCurrentMethod().Name + ex));
            }
            return false;
        }

        /// <summary>
        /// Returns true only if every packet passes both checks; an empty list passes. Any
        /// exception, such as an SRQ with no ACTinit element, yields false.
        /// </summary>
        private bool ValidateLoggedDataPacket(List<QIMsg> RenegoSeq)
        {
            try
            {
                foreach (var item in RenegoSeq)
                {
                    // Checked before the set membership below, because Specific_Request is itself
                    // allowed and SRQ/rpr would otherwise pass.
                    if (item.msgType == MsgType.Specific_Request && item.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.MSG_25_Srq_ACTinit).DecodedVal == (double)Srq_Version.Ver2dot1)
                    {
                        return false;
                    }
                    if (!(CheckRequiredPackets(item)))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CRITICAL, (MethodBase.GetCurrentMethod().Name + ex));
            }
            return false;
        }

        /// <summary>
        /// Returns a filtered copy of the sequence and reports the SRQ/gp packets through the out
        /// list. Filtering and collecting happen in one pass over the input.
        /// </summary>
        private List<QIMsg> FilterPropPacket(List<QIMsg> Reneg_seq, out List<QIMsg> SRQ_gp_renego)
        {
            SRQ_gp_renego = new List<QIMsg>();
            List<QIMsg> newCaughtSeq = new List<QIMsg>();
            // Removal works on this copy while the loop enumerates the untouched input; removing
            // from the list being enumerated would throw InvalidOperationException.
            newCaughtSeq.AddRange(Reneg_seq);
            List<MsgType> MsgTypesToCheck = CommonHelper.allPropMsgTypes;
            try
            {
                foreach (var element in Reneg_seq)
                {
                    // Drops proprietary message types, pings and SRQ packets whose description
                    // contains "End Negotiation". Remove deletes the first equal entry.
                    if (((MsgTypesToCheck.Contains(element.msgType)) || element.msgType == MsgType.Ping || (element.msgType == MsgType.Specific_Request && element.MsgDesc.Contains("End Negotiation"))))
                    {
                        newCaughtSeq.Remove(element);
                    }
                    // SRQ/gp packets are collected even though SRQ packets stay in the filtered
                    // copy.
                    if (element.msgType == MsgType.Specific_Request && element.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.MSG_25_Srq_ACTinit).DecodedVal == (double)Srq_Version.Ver1dot0)
                    {
                        SRQ_gp_renego.Add(element);
                    }
                }

            }
            catch (Exception ex)
            {
                // If a packet throws, the copy and the SRQ/gp list are returned as far as the loop
                // got.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CRITICAL, (MethodBase.GetCurrentMethod().Name + ex));
            }

            return newCaughtSeq;
        }

        /// <summary>
        /// The allowed set for logged packets is GRQ, SRQ, WPID_MSB and End_Power_Transfer; any
        /// other type returns false. The list is rebuilt on each call.
        /// </summary>
        private bool CheckRequiredPackets(iMsg msg)
        {
            List<MsgType> msgRequired = new List<MsgType>()
            {
                MsgType.General_Request,
                MsgType.Specific_Request,
                MsgType.WPID_MSB,
                MsgType.End_Power_Transfer
            };
            return msgRequired.Contains(msg.msgType);
        }
        #region Common Helpers
        /// <summary>
        /// Adds the Status to display when starting the test
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // ExecuteTestcase passes this to waitforvalidMsgs, so no status elements are shown
            // while waiting.
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            return new StatusMessage(statusMessages, 1);
        }
        #endregion

        public override void PreExecutionCheck()
        {
            
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Differs from ValidateSubtest only in the case of one letter. This override always
        /// returns true and inspects nothing; ValidateTest calls the lowercase version.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        /// <summary>
        /// Does nothing with grpMsgs, so this test's helper list comes only from ExecuteTestcase.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            return;
        }
    }
}
