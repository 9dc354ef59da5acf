/*
 * Helper routines for MPP compliance test cases. They pick phases and packets out of a decoded Qi
 * capture, check packet counts and power values, and write pass/fail results and descriptions onto
 * QITestResult objects. Phase lists come from a QIvalidationhelper and are narrowed by operating
 * frequency in IdentifyRespectiveFreqPhaseList, which GetMaxPhaseMsgs and
 * GetPhaseMsgsUptoDetachPhase build on. Packet and assertion lookups then search those lists by
 * message type, category and an inclusive iMsgInd range. The power measurements pair each packet
 * with the AssertPowerRequirements assertion that follows it before the next packet. Many calls go
 * through the MPP_Helper held in objMPPHelper, and most public methods log caught exceptions and
 * return whatever value they held at that point.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1
{

    /// <summary>
    /// Thin layer over an MPP_Helper instance: it adds phase and packet lookups and result checks,
    /// and hands mapping, validation and element decoding to the wrapped helper.
    /// </summary>
    public class MPPHelper_2_2Ver
    {
        /// <summary>
        /// Wrapped helper that DPLossRangeCheck, ComputePFOLossAvg, RecordPLAAndPFOLoss, the common
        /// checks and Phy_TC_ValidateStep3_191_192 call into; it stays null unless the constructor
        /// is given one.
        /// </summary>
        public MPP_Helper objMPPHelper=null;



        public MPPHelper_2_2Ver( MPP_Helper objMPPHelper_V21)
        {
            // Stored as given, so this object and its caller share the same MPP_Helper and any
            // state it holds.
            objMPPHelper = objMPPHelper_V21;
        }





        /// <summary>
        /// to get phase message list of respective frequency
        /// </summary>
        /// <param name="qIvalidationhelper"></param>
        /// <param name="opFreq"></param>
        /// <returns></returns>
        public List<QIPhaseControl> IdentifyRespectiveFreqPhaseList(QIvalidationhelper qIvalidationhelper, OperatingFrequency opFreq = OperatingFrequency.Invalid)
        {
            // Starts as an empty list, but TryGetValue sets the out value to null when the key is
            // missing, so a frequency absent from the dictionary yields null rather than an empty
            // list.
            List<QIPhaseControl> qIPhaseControls = new List<QIPhaseControl>();
            try
            {
                //if non-dual opv mode,else if noisy env test
                if (qIvalidationhelper.qiPhaseListByFreq?.Count > 0 && opFreq != OperatingFrequency.Invalid)
                {
                    //dual mode message seperation
                    qIvalidationhelper.qiPhaseListByFreq.TryGetValue(opFreq, out qIPhaseControls);
                }
                else
                {
                    //Directing passing phase control object
                    qIPhaseControls = qIvalidationhelper.QIPhaseControl;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            // Callers test the result with ?.Count, which handles both the null and the empty
            // case.
            return qIPhaseControls;
        }



        /// <summary>
        /// To get required message from given list
        /// </summary>
        /// <param name="qIMsgs"></param>
        /// <param name="msgType"></param>
        /// <param name="msgDecodedEnum"></param>
        /// <param name="msgCategory"></param>
        /// <param name="ExpectedValue"></param>
        /// <param name="stIndex"></param>
        /// <param name="spIndex"></param>
        /// <param name="isLastPkt"></param>
        /// <returns></returns>
        public QIMsg GetExpectedQIMessage(List<QIMsg> qIMsgs, MsgType msgType, MsgDecodedEnum msgDecodedEnum, MsgCategory msgCategory = MsgCategory.Out,
            double ExpectedValue = -1, int stIndex = -1, int spIndex = -1, bool isLastPkt = false)
        {
            QIMsg qIMsg = null;
            try
            {
                // A null or empty list skips the search and returns null.
                if (qIMsgs != null && qIMsgs.Any())
                {
                    // When no bounds are given, the range spans the whole list; for example,
                    // indices 12..40 in the list with stIndex 20 give the range 20..40.
                    var tempStIndex = stIndex != -1 ? stIndex : qIMsgs.First().iMsgInd;
                    var tempSpIndex = spIndex != -1 ? spIndex : qIMsgs.Last().iMsgInd;
                    // The range is inclusive at both ends, and type and category must both match;
                    // category defaults to Out.
                    IEnumerable<QIMsg> filterMsgs = qIMsgs.Where(qimsg => qimsg.msgType.Equals(msgType) && qimsg.msgCategory.Equals(msgCategory) && (qimsg.iMsgInd >= tempStIndex && qimsg.iMsgInd <= tempSpIndex));

                    // isLastPkt picks the latest matching message in the range instead of the
                    // earliest.
                    if (isLastPkt)
                    {
                        // ExpectedValue -1 accepts any message. Otherwise the decoded element must
                        // equal it exactly; a message without that element throws inside the
                        // predicate, and the catch then logs and null is returned.
                        qIMsg = filterMsgs.LastOrDefault(qimsg => ExpectedValue == -1 ||
                        GetQIdecodedElement(qimsg.iMsgElements, msgDecodedEnum).DecodedVal == ExpectedValue);
                    }
                    else
                    {
                        qIMsg = filterMsgs.FirstOrDefault(qimsg => ExpectedValue == -1 ||
                        GetQIdecodedElement(qimsg.iMsgElements, msgDecodedEnum).DecodedVal == ExpectedValue);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return qIMsg;
        }

        /// <summary>
        /// To get request response
        /// </summary>
        /// <param name="qIMsgs"></param>
        /// <param name="fskMsg"></param>
        /// <param name="resMsgDecodedEnum"></param>
        /// <param name="resDecodeVal"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public QIMsg GetQImessageResponse(List<QIMsg> qIMsgs, QIMsg fskMsg,
            MsgDecodedEnum resMsgDecodedEnum = MsgDecodedEnum.ValidQiMessage, double resDecodeVal = -1, MsgType msgType = MsgType.Invalid)
        {
            QIMsg qIMsg = null;
            try
            {
                // Locates the request by iMsgInd. If it is not in the list, FindIndex gives -1 and
                // the scan starts from the first message.
                var fskIndex = qIMsgs.FindIndex(x => x.iMsgInd == fskMsg.iMsgInd);
                // Walks forward from just after the request, looking for the first incoming
                // message that answers it.
                for (var i = fskIndex + 1; i < qIMsgs.Count; i++)
                {
                    var qiMsg = qIMsgs[i];
                    var req_msgType = msgType;
                    // MsgType.Invalid means any type is accepted, so the first In message after
                    // the request is taken.
                    if (req_msgType == MsgType.Invalid) req_msgType = qiMsg.msgType;
                    // Only In messages count as a response; Out messages are stepped over.
                    if (qiMsg.msgCategory == MsgCategory.In && qiMsg.msgType == req_msgType)
                    {
                        //To get Templete Msg ID
                        if (resMsgDecodedEnum != MsgDecodedEnum.ValidQiMessage)
                        {
                            QIMsgElement qiMsgElement = null;
                            if (resDecodeVal == -1)
                                qiMsgElement = qiMsg.iMsgElements.Find(x => x.msgDecoded == resMsgDecodedEnum);
                            else
                                qiMsgElement = qiMsg.iMsgElements.Find(x => x.msgDecoded == resMsgDecodedEnum && x.DecodedVal == resDecodeVal);
                            if (qiMsgElement != null)
                            {
                                qIMsg = qiMsg;
                            }
                        }
                        else
                        {
                            qIMsg = qiMsg;
                        }
                        // The scan stops at the first In message of the wanted type even if its
                        // field check failed, so a later matching response is never considered and
                        // null is returned.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP_Helper --> GetQImessageResponse()" + ex.ToString());
            }
            return qIMsg;
        }



        /// <summary>
        /// To get QI packet element from list of QI message element
        /// </summary>
        /// <param name="qIMsgElements"></param>
        /// <param name="msgDecodedEnum"></param>
        /// <returns></returns>
        public QIMsgElement GetQIdecodedElement(List<QIMsgElement> qIMsgElements, MsgDecodedEnum msgDecodedEnum)
        {
            // Returns the first element with that decoded kind, or null when none has it; callers
            // reading DecodedVal directly rely on the element being present.
            return qIMsgElements.FirstOrDefault(element => element.msgDecoded == msgDecodedEnum);
        }

        /// <summary>
        /// It is to update test results and test decs for all tests described in FW tester mpp compliance spec file
        /// </summary>
        /// <param name="testRes"></param>
        /// <param name="phase">phase whose first and last packets give the index and timing</param>
        /// <param name="msgDesc">description to show</param>
        public void UpdateTestResultswithMapping(QITestResult testRes, QIPhaseControl phase, string msgDesc = "")
        {
            // A null result object makes the call a no-op, so neither the description nor the
            // timing is touched.
            if (testRes == null) return;

            // The description is added before the phase checks, so it is still recorded when the
            // phase is null or empty.
            if (!string.IsNullOrEmpty(msgDesc)) testRes.UpdateTestDesc(msgDesc);

            // With no packets there is no index or timing to map, so the method stops after the
            // description.
            if (phase?.qIMsgs == null || phase.qIMsgs.Count == 0) return;

            QIMsg firstPkt = phase.qIMsgs[0];
            QIMsg lastPkt = phase.qIMsgs[phase.qIMsgs.Count - 1];

            // Maps the result to the phase span: global index and start time of the first packet,
            // stop time of the last packet.
            ModuleHelperTPT.Map_TestResult_Index_Timing(
                testObj: testRes,
                protInd: firstPkt.GlobalPktIndex,
                protStartTime: firstPkt.dStartTime,
                protStopTime: lastPkt.dStopTime
            );
        }




        /// <summary>
        /// capture the respetive frequency ping phase msgs (ping phase records upto RPP phase count)
        /// </summary>
        /// <param name="qIvalidationhelper"></param>
        /// <param name="phase_Type"></param>
        /// <param name="opFreq"></param>
        /// <returns></returns>
        public QIPhaseControl GetMaxPhaseMsgs(QIvalidationhelper qIvalidationhelper, Phase_Type phase_Type, OperatingFrequency opFreq, MsgType type = MsgType.Invalid)
        {
            QIPhaseControl maxMsgPhase = null;
            try
            {
                var phaseInfoList = IdentifyRespectiveFreqPhaseList(qIvalidationhelper, opFreq);
                if (phaseInfoList?.Count > 0)
                {
                    // Among phases of the requested type, and optionally containing a message of
                    // the given type, the one with the most messages wins; for example, connection
                    // phases holding 3, 9 and 5 messages return the one with 9.
                    maxMsgPhase = phaseInfoList.Where(x => x.PhaseType == phase_Type && (type == MsgType.Invalid || x.qIMsgs.Any(msg => msg.msgType == type))).OrderByDescending(x => x.qIMsgs.Count).FirstOrDefault();
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return maxMsgPhase;
        }
        /// <summary>
        /// Gets the phase messages for the respective frequency operation 
        /// </summary>
        /// <param name="qIvalidationhelper"></param>
        /// <param name="phase_Type"></param>
        /// <param name="opFreq"></param>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        public QIPhaseControl GetPhaseMsgsUptoDetachPhase(QIvalidationhelper qIvalidationhelper, Phase_Type phase_Type, OperatingFrequency opFreq, int iIndex = -1)
        {
            QIPhaseControl fthHarmnPhase = null;
            try
            {
                var phaseInfoList = IdentifyRespectiveFreqPhaseList(qIvalidationhelper, opFreq);
                if (phaseInfoList?.Count > 0)
                {
                    List<QIMsg> qIMsgs = new List<QIMsg>();
                    List<iMsg> iMsgs = new List<iMsg>();
                    List<AssersionMsg> assertMsgs = new List<AssersionMsg>();
                    // Becomes true once a phase of the requested type with index above iIndex is
                    // found; from then on each phase's messages are gathered.
                    bool startWithDetachPhase = false;
                    foreach (var phaseMsgs in phaseInfoList)
                    {
                        //if a phase between isn't given wanna capture till detach phase
                        if (startWithDetachPhase && phaseMsgs.PhaseType == Phase_Type.Detach)
                        {
                            //for detach case 
                            qIMsgs.AddRange(phaseMsgs.qIMsgs);
                            iMsgs.AddRange(phaseMsgs.IMsgs);
                            assertMsgs.AddRange(phaseMsgs.assertMsgs);
                            break;
                        }
                        // iIndex lets a caller skip earlier occurrences; the default -1 accepts
                        // the first matching phase. Example: phases PT(1), Renegotiation(2),
                        // Detach(3) with PT requested give index 1 holding the messages of phases
                        // 1, 2 and 3.
                        if (phaseMsgs.PhaseType == phase_Type && phaseMsgs.index > iIndex)
                        {
                            // A later matching phase before Detach replaces this object, taking
                            // its index, while the messages already gathered stay in the local
                            // lists.
                            fthHarmnPhase = new QIPhaseControl()
                            {
                                PhaseType = phase_Type,
                                index = phaseMsgs.index,
                                qIMsgs = new List<QIMsg>()
                            };
                            // Set after the new object is built so that the block below also adds
                            // this starting phase's own messages.
                            startWithDetachPhase = true;

                        }
                        if (startWithDetachPhase)
                        {
                            iMsgs.AddRange(phaseMsgs.IMsgs);
                            qIMsgs.AddRange(phaseMsgs.qIMsgs);
                            assertMsgs.AddRange(phaseMsgs.assertMsgs);
                        }
                    }
                    // Gathered lists are copied onto the result only after the loop; the ?. leaves
                    // null when no matching phase was found.
                    fthHarmnPhase?.IMsgs.AddRange(iMsgs);
                    fthHarmnPhase?.qIMsgs.AddRange(qIMsgs);
                    fthHarmnPhase?.assertMsgs.AddRange(assertMsgs);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return fthHarmnPhase;
        }

        /// <summary>
        /// to verify exact packtet count and update result
        /// </summary>
        /// <param name="itest"></param>
        /// <param name="qIMsgs"></param>
        /// <param name="expectedPkts"></param>
        /// <param name="msgType"></param>
        /// <param name="StInd"></param>
        /// <param name="SpInd"></param>
        /// <param name="requiredCnt"></param>
        /// <returns></returns>
        public bool VerifyPktCntWithMsgType(QITestResult itest, List<QIMsg> qIMsgs, out List<QIMsg> expectedPkts, MsgType msgType, int StInd, int SpInd = -1,
            int requiredCnt = 1)
        {

            var result = false;

            try
            {
                // -1 extends the search to the last message in the list.
                if (SpInd == -1)
                    SpInd = qIMsgs.Last().iMsgInd;
                // Both bounds are inclusive iMsgInd values, and only the message type is compared,
                // not the category.
                expectedPkts = qIMsgs.FindAll(x => x.msgType == msgType && x.iMsgInd >= StInd && x.iMsgInd <= SpInd);

                // Passes when at least requiredCnt packets exist. For example, 5 found with
                // requiredCnt 3 keeps the first 3 and marks PASS.
                if (expectedPkts?.Count >= requiredCnt)
                {
                    // Trimming means callers see exactly requiredCnt packets, in capture order.
                    expectedPkts = expectedPkts.Take(requiredCnt).ToList();
                    itest.UpdateTestResult(TestResult.PASS);
                    result = true;
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    // On failure the description states the shortfall, and the captured count is
                    // added only when some packets were found.
                    itest.UpdateTestDesc($"TPT failed to log {requiredCnt} {EnumHelper.GetPacketShortForm(msgType)} packets");
                    if (expectedPkts?.Count > 0)
                        itest.UpdateTestDesc($"Captured {expectedPkts.Count} {EnumHelper.GetPacketShortForm(msgType)} packets");
                    result = false;
                }

                // Maps the result to the first and last returned packet; with none found, index
                // and times fall back to 0.
                ModuleHelperTPT.Map_TestResult_Index_Timing(itest, expectedPkts?.FirstOrDefault()?.GlobalPktIndex ?? 0, expectedPkts?.FirstOrDefault()?.dStartTime ?? 0, expectedPkts?.LastOrDefault()?.dStopTime ?? 0);
            }
            catch (Exception ex)
            {
                // The out parameter must be assigned on every path, so an exception leaves it null
                // while result stays false.
                expectedPkts = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return result;
        }

        /// <summary>
        /// To get expected assertion message
        /// </summary>
        /// <param name="assertionList"></param>
        /// <param name="msgType"></param>
        /// <param name="StInd"></param>
        /// <param name="SpInd"></param>
        /// <param name="isLastPkt"></param>
        /// <returns></returns>
        public AssersionMsg GetExpectedAssertionMessage(List<AssersionMsg> assertionList, MsgType msgType, int StInd = -1, int SpInd = -1, bool isLastPkt = false)
        {
            AssersionMsg assertMsg = null;
            try
            {
                // Default bounds come from the first and last assertions in the list; with an
                // empty list, First throws, and the catch returns null.
                var tempStIndex = StInd != -1 ? StInd : assertionList.First().iMsgInd;
                var tempSpIndex = SpInd != -1 ? SpInd : assertionList.Last().iMsgInd;
                // Inclusive index range with a type match only; there is no expected-value test,
                // unlike GetExpectedQIMessage.
                IEnumerable<AssersionMsg> filterMsgs = assertionList.Where(qimsg => qimsg.msgType.Equals(msgType) && qimsg.iMsgInd >= tempStIndex && qimsg.iMsgInd <= tempSpIndex);

                if (isLastPkt)
                {
                    assertMsg = filterMsgs.LastOrDefault();
                }
                else
                {
                    assertMsg = filterMsgs.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return assertMsg;
        }
        /// <summary>
        /// DP loss in range
        /// </summary>
        /// <param name="iTest"></param>
        /// <returns></returns>
        public List<QIMsg> DPLossRangeCheck(QITestResult iTest, QIPhaseControl ptPhase, List<QIMsg> LstOfPlaPkt, List<Measurement> m_MeasurementObj)
        {
            try
            {
                // Collects a "time: value" entry for each out-of-range reading; it is used for the
                // failure description.
                List<string> timeStampLst = new List<string>();
                var dMinDPLossMeasured = 0d;
                var dMaxDPLossMeasured = 0d;
                QIMsg MinDPLoss = null;
                QIMsg MaxDPLoss = null;
                bool isFirstRecord = true;

                for (int i = 0; i < LstOfPlaPkt.Count; i++)
                {
                    var _1stPLA2 = LstOfPlaPkt[i];
                    // The next PT-phase message after this packet bounds the search for its
                    // assertion; the last message is used when none follows.
                    var nextAskPacket = ptPhase.qIMsgs.Find(x => x.iMsgInd > _1stPLA2.iMsgInd) ?? ptPhase.qIMsgs.Last();
                    var ctrlErr = GetQIdecodedElement(_1stPLA2.iMsgElements, MsgDecodedEnum.ControlError);

                    // Packets whose control error is at or below the threshold are skipped. A
                    // missing element gives a null comparison, which is false, so such a packet is
                    // still checked.
                    if (ctrlErr?.DecodedVal <= Constant.c_3W_Prect)
                        continue;

                    // Takes the first power assertion strictly between this packet and the next;
                    // the as cast yields null for entries that are not AssersionMsg.
                    var assertMsg = ptPhase.IMsgs.Find(x => x.iMsgInd > _1stPLA2.iMsgInd && x.iMsgInd < nextAskPacket.iMsgInd && x.msgType == MsgType.AssertPowerRequirements) as AssersionMsg;

                    if (assertMsg != null)
                    {
                        // The DeltaPP value is multiplied by 1000 and handled in mW from here on.
                        var measured_DPLoss = assertMsg.assertionMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.DeltaPP).DecodedVal * 1000d;

                        // The first measured value seeds both extremes, so min and max are not
                        // pinned at the 0 initial value.
                        if (isFirstRecord)
                        {
                            dMinDPLossMeasured = measured_DPLoss;
                            dMaxDPLossMeasured = measured_DPLoss;
                            isFirstRecord = false;
                        }

                        // Using <= and >= means ties move to the later packet, so the time
                        // reported for an extreme is its last occurrence.
                        if (measured_DPLoss <= dMinDPLossMeasured)
                        {
                            dMinDPLossMeasured = measured_DPLoss;
                            MinDPLoss = LstOfPlaPkt[i];
                        }
                        if (measured_DPLoss >= dMaxDPLossMeasured)
                        {
                            dMaxDPLossMeasured = measured_DPLoss;
                            MaxDPLoss = LstOfPlaPkt[i];
                        }
                        // Both range bounds are inclusive.
                        if (measured_DPLoss >= Constant.dpLossRange.Item1 && measured_DPLoss <= Constant.dpLossRange.Item2)
                        {
                            iTest.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            iTest.UpdateTestResult(TestResult.FAIL);
                            timeStampLst.Add($"{_1stPLA2.dStartTime} s: {measured_DPLoss} mW");
                        }
                    }
                }
                // Any out-of-range reading marks FAIL again after the loop and lists all offending
                // times in one description.
                if (timeStampLst.Any())
                {
                    iTest.UpdateTestResult(TestResult.FAIL);
                    iTest.UpdateTestDesc("ΔPloss value is out of range at " + string.Join(", ", timeStampLst.ToArray()));
                }
                // The min/max summary is written only when the result ends as PASS.
                if (iTest.TestResult == TestResult.PASS)
                {
                    iTest.UpdateTestDesc("All computed ΔPloss value is in range");
                    iTest.UpdateTestDesc($"Measured min ΔPloss: {UnitFormatter.FormatValue(dMinDPLossMeasured, Measurement_Unit.PowerInmW)} at {UnitFormatter.FormatValue(MinDPLoss.dStartTime, Measurement_Unit.time)}" +
                            $"\nMeasured max ΔPloss: {UnitFormatter.FormatValue(dMaxDPLossMeasured, Measurement_Unit.PowerInmW)} at {UnitFormatter.FormatValue(MaxDPLoss.dStartTime, Measurement_Unit.time)}");
                }
                //add to table 2
                if (MinDPLoss != null)
                    m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.MinMeasured__PLASTOPLAPulseWidth, MinDPLoss.dStartTime, dMinDPLossMeasured, Measurement_Unit.PowerInmW, Measurement_Unit_Prefix.Milli));
                // Each extreme is stored in the measurement table only if one was found, and only
                // when the table is not null.
                if (MaxDPLoss != null)
                    m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.MaxMeasured_PLASTOPLAPulseWidth, MaxDPLoss.dStartTime, dMaxDPLossMeasured, Measurement_Unit.PowerInmW, Measurement_Unit_Prefix.Milli));

                // Maps the result to the span of the PLA packet list as a whole, not just the
                // packets that were checked.
                objMPPHelper.UpdateTestResultswithMapping(iTest, LstOfPlaPkt.FirstOrDefault().GlobalPktIndex, LstOfPlaPkt.FirstOrDefault().dStartTime, LstOfPlaPkt.LastOrDefault().dStopTime, "");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return LstOfPlaPkt;
        }

        /// <summary>
        /// to verify ping phase based on frequency.
        /// when the given frequency operation is dual operation
        /// 1. verify ping phase to be in 100kHZ
        /// 2. verify ping phase to be in 145KHz
        /// when the given frequency operation is 100kHz operation
        /// verify ping phase to be in 100kHz
        /// </summary>
        /// <param name="testResults"></param>
        /// <param name="qiPktData"></param>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public bool ValidatePingPhase(List<QITestResult> testResults, QIvalidationhelper qiPktData, OperatingFrequency frequency)
        {
            // Both flags start true, so a frequency that is not checked does not cause failure.
            bool res_100 = true;
            bool res_145 = true;

            // Local helper: the largest connection phase at the frequency must exist and hold a Tx
            // status assertion; otherwise every given result is failed with the same message.
            bool ValidatePingPhase(OperatingFrequency opFrq)
            {
                var pingPhase = this.GetMaxPhaseMsgs(qiPktData, Phase_Type.ConnectionPhase, opFrq);

                if (pingPhase == null || !CheckPingImpmatch(pingPhase))
                {
                    var msgToShow = $"TPT failed to detect ping at {EnumHelper.GetEnumDescription(opFrq, true)}";

                    foreach (var testResult in testResults)
                    {
                        testResult.UpdateTestResult(TestResult.FAIL);
                        testResult.UpdateTestDesc(msgToShow);
                    }
                    // Returning false here lets the outer method combine the results of both
                    // frequencies.
                    return false;
                }

                return true;
            }

            bool CheckPingImpmatch(QIPhaseControl pingPhase)
            {
                //verify impedance mismatch.
                var _4102_impm = this.GetExpectedAssertionMessage(pingPhase.assertMsgs, MsgType.Power_Txstatus, StInd: -1, SpInd: -1, isLastPkt: false);

                if (_4102_impm == null)
                {
                    return false;
                }

                return true;
            }

            // 100 kHz checks only the 100 kHz ping; 145 kHz checks both the 100 kHz and 145 kHz
            // pings; any other value returns true without checks.
            if (frequency == OperatingFrequency._100)
            {
                res_100 = ValidatePingPhase(OperatingFrequency._100);
            }
            else if (frequency == OperatingFrequency._145)
            {
                res_100 = ValidatePingPhase(OperatingFrequency._100);
                res_145 = ValidatePingPhase(OperatingFrequency._145);
            }

            return (res_100 && res_145);
        }
        /// <summary>
        /// The ubmission index (SubTest_Index) is defined as the value which shall be set to the power TX of a device bitwise OR'ed with the values shown in Table 48. 
        /// </summary>
        /// <param name="testCaseEnum"></param>
        /// <returns></returns>
        public int GetSubTestID(ComplianceTestEnum testCaseEnum)
        {
            int subTestID = 0;
            try
            {
                int subCondEnum = MPP_Helper.GetSubCondForTestEnum(testCaseEnum);
                // Sets one bit at the sub-condition position; for example, sub-condition 3 gives 1
                // << 3 = 8. If the lookup throws, 0 is returned.
                subTestID |= (1 << subCondEnum);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return subTestID;
        }






        /// <summary>
        /// Update MM version based on spec file
        /// MM updated to 3 for MPP 1.3(suppoted from MPP 1.3 where spec is 1.4)
        /// MM updated to 2 for MPP 1.3(suppoted from MPP 1.2 where spec is 1.3)
        /// </summary>
        /// <returns></returns>
        public int UpdateMinorVersionBasedonSpec()
        {
            int minorVersion = 2;
            try
            {

                // Returns 3 when the decoded app mode is MPP and 2 otherwise; both branches end
                // with the same result either way.
                if (DecodeHelper.DecodedAppmode == QIAppMode.MPP)
                {
                    minorVersion = 3;
                }
                else
                {
                    return minorVersion = 2;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return minorVersion;
        }




        public bool IsWithinTolerance(double referenceValue, double compareValue, double tolerancePercent)
        {
            // Symmetric percentage band around the reference; for example, 10 with 5% gives 9.5 to
            // 10.5, inclusive.
            double min = referenceValue * (1 - tolerancePercent / 100.0);
            double max = referenceValue * (1 + tolerancePercent / 100.0);

            return compareValue >= min && compareValue <= max;
        }
        /// <summary>
        /// To compute PFO loss
        /// </summary>
        /// <param name="iTestTR1"></param>
        /// <param name="ptPhase"></param>
        /// <param name="LstOfPla2Pkt"></param>
        /// <param name="requiredMsgType"></param>
        /// <param name="PFOValuesLst"></param>
        /// <returns></returns>
        public double ComputePFOLossAvg(QITestResult iTestTR1, QIPhaseControl ptPhase, List<QIMsg> LstOfPla2Pkt, MsgType requiredMsgType, out List<double> PFOValuesLst)
        {
            // Returns losses in mW per packet through the list, and their average, also in mW, as
            // the return value.
            PFOValuesLst = new List<double>();
            double averagePfoValue = 0;

            int requiredCount = 0;

            for (int i = 0; i < LstOfPla2Pkt.Count; i++)
            {
                var curPacket = LstOfPla2Pkt[i];
                // The next PLA packet bounds the assertion search; the last packet uses the
                // phase's final message.
                var nextPacket = i + 1 < LstOfPla2Pkt.Count ? LstOfPla2Pkt[i + 1] : ptPhase.qIMsgs.Last();
                // Assumes each packet carries a PFORaw element; with no try here, a missing one
                // throws out to the caller.
                var pfo = curPacket.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.PFORaw).DecodedVal;

                // Finds the first power assertion whose index lies between the two packets, both
                // ends included.
                var tx_power = this.GetExpectedAssertionMessage(ptPhase.assertMsgs, MsgType.AssertPowerRequirements,
                curPacket.iMsgInd, nextPacket.iMsgInd);

                // A missing Tx power fails the test, maps it to this packet and ends the loop, so
                // the average covers only the packets processed before it.
                if (tx_power == null)
                {
                    iTestTR1.UpdateTestResult(TestResult.FAIL);
                    iTestTR1.UpdateTestDesc($"TPT failed to log Tx Power for {EnumHelper.GetPacketShortForm(requiredMsgType)} at {curPacket.dStartTime}s");
                    objMPPHelper.UpdateTestResultswithMapping(iTestTR1, curPacket);
                    break;
                }

                // Loss is transmitter input power minus the PFO value for the same packet.
                var pfoLoss = tx_power.assertionMsgElements.GetMsgElement(MsgDecodedEnum.PinTX).DecodedVal - pfo;

                PFOValuesLst.Add(pfoLoss * 1000);
                averagePfoValue += pfoLoss;
                requiredCount++;
            }

            // Sum divided by count, then converted to mW; for example, losses of 0.1 W and 0.2 W
            // give 0.15 W, which is 150 mW.
            averagePfoValue = (averagePfoValue / requiredCount) * 1000; // in mW

            return averagePfoValue;
        } // ComputePFOLossAvg()








        /// <summary>
        /// Averages control error, received power, PinTx and PFO loss over PowerControlHold
        /// packets. The method returns true only when it stopped after 40 usable packets.
        /// </summary>
        public bool RecordPLAAndPFOLoss(List<QIMsg> qIMsgs, List<AssersionMsg> assertionList, int stInd, int requiredPktCnt,
            QITestResult itest1, QITestResult itest2,
            out Double PrectValAvg, out Double PFOLossAvg, out List<double> PFOValuesLst)
        {
            PrectValAvg = 0d;
            PFOLossAvg = 0d;
            double control_Error_Avg = 0d;
            double rxPowerAvg = 0d;
            double pintx_pwr_Avg = 0d;
            double pfo_max = 0d;
            bool earlyExit = false;
            List<QIMsg> _4114_Pkts = null;
            PFOValuesLst = new List<double>();

            try
            {
                int counter = 0;
                int pfoCounter = 0;
                // Requires requiredPktCnt PowerControlHold packets from stInd onward; itest1 gets
                // PASS or FAIL here, and on FAIL the loop below is skipped.
                var result = VerifyPktCntWithMsgType(itest1, qIMsgs, out _4114_Pkts, MsgType.PowerControlHold_4114, stInd, requiredCnt: requiredPktCnt);
                if (result)
                {
                    // itest2 is mapped to the span of the selected packets but is given no result
                    // here.
                    ModuleHelperTPT.Map_TestResult_Index_Timing(itest2, _4114_Pkts.First().GlobalPktIndex, _4114_Pkts.FirstOrDefault().dStartTime, _4114_Pkts.LastOrDefault().dStopTime);
                    for (int index = 0; index < _4114_Pkts.Count; index++)
                    {
                        // Each packet's window ends at the next selected packet, or at the last
                        // message for the final one.
                        var stopInd = index + 1 < _4114_Pkts.Count ? _4114_Pkts[index + 1].iMsgInd : qIMsgs.Last().iMsgInd;
                        var _4114_Pkt = _4114_Pkts[index];

                        var pfo = _4114_Pkt.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.PFORaw);
                        var ctrl_err = _4114_Pkt.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.ControlError);
                        // itest1 is remapped for every packet, so its final mapping points at the
                        // last one processed.
                        objMPPHelper.UpdateTestResultswithMapping(itest1, _4114_Pkt);
                        // Packets missing either control error or PFO are left out of all
                        // averages, though they still count toward the loop.
                        if (ctrl_err != null && pfo != null)
                        {
                            counter++;
                            control_Error_Avg += ctrl_err.DecodedVal;
                            rxPowerAvg += pfo.DecodedVal;

                            var startInd = _4114_Pkt.iMsgInd;
                            if (index + 1 < _4114_Pkts.Count)
                                stopInd = _4114_Pkts[index + 1].iMsgInd;

                            // The assertion must lie strictly between this packet and the window
                            // end.
                            var _91AssertedPkt = assertionList.Find(x => x.iMsgInd > startInd && x.iMsgInd < stopInd && x.msgType == MsgType.AssertPowerRequirements);
                            if (_91AssertedPkt != null)
                            {
                                double pintx_pwr = -1;
                                (double value, bool isFound) = objMPPHelper.GetAssrtEleDecodedVal(_91AssertedPkt.assertionMsgElements, MsgDecodedEnum.PinTX);
                                if (isFound)
                                {
                                    pintx_pwr_Avg += value;
                                    pfoCounter++;
                                    // Loss is PinTx minus the packet's PFO value, in watts; it is
                                    // stored in mW just below.
                                    var pfoLoss = value - pfo.DecodedVal;
                                    PFOValuesLst.Add((pfoLoss * 1000));
                                    pfo_max += pfoLoss;
                                }
                                else
                                {
                                    itest1.UpdateTestResult(TestResult.FAIL);
                                    itest1.UpdateTestDesc($"Couldn't measure PinTx power  at {_91AssertedPkt.dStartTime}");
                                }
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                objMPPHelper.UpdateTestResultswithMapping(itest1, _4114_Pkt, "Couldn't capture MPLA Loss assertion for " + EnumHelper.GetPacketShortForm(MsgType.PowerControlHold_4114) + " packet at " + StaticHelpers.FormatTime(_4114_Pkt.dStartTime, Units.time));
                            }
                        }

                        // Counts only packets that had both elements, so more than 40 packets may
                        // be scanned before the early stop.
                        if (counter == 40)
                        {
                            earlyExit = true;
                            break;
                        }
                    }
                }
                // Averages are taken only over packets that had both elements (PFO and PinTx only
                // over those that also had a PinTx value); with none, every output stays at 0.
                if (counter > 0)
                {
                    PrectValAvg = control_Error_Avg / counter;
                    // pfo_max holds the sum of losses in watts, not a maximum; example: sum 0.3 W
                    // over 3 packets with a PinTx value gives 100 mW.
                    PFOLossAvg = pfoCounter > 0 ? ((pfo_max / pfoCounter) * 1000) : 0;// milliwatts
                    rxPowerAvg = rxPowerAvg / counter;
                    pintx_pwr_Avg = pfoCounter > 0 ? pintx_pwr_Avg / pfoCounter : 0;
                }
                // A PASS update and the averages summary are written after every run, including
                // runs where earlier steps recorded FAIL.
                itest1.UpdateTestResult(TestResult.PASS);
                itest1.UpdateTestDesc($"Measured average Prect:{PrectValAvg}W" + $"\nAverage PinTx:{pintx_pwr_Avg}W " + $"\nAverage received power {rxPowerAvg}W " +
                    $"\nAverage PFO Loss:{PFOLossAvg}mW");
            }
            catch (Exception ex)
            {
                // Exceptions here are logged at Info level, and the out values keep whatever they
                // held when it threw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return earlyExit;
        }
        /// <summary>
        /// Method to perform Comparison Check exclusively for TCs which has to be repeated multiple times 
        /// </summary>
        /// <param name="QiDataPkt"></param>
        /// <param name="eachSeqTest"></param>
        /// <param name="testDetails"></param>
        /// <param name="isSSchkreq"></param>
        public void ValComCheckForRepeatTC(QIvalidationhelper QiDataPkt, QITestResult eachSeqTest, TestCaseDetails testDetails, bool isSSchkreq = false)
        {
            try
            {
                // Get Testcase Enum
                ComplianceTestEnum testCaseEnum = testDetails.m_TestCaseEnum;
                //Optimum Coil Position  
                if (isSSchkreq)
                {
                    // The coil-position and signal-strength check runs only when the caller asks
                    // for it.
                    this.VerifyOptimumCoilPosition(testDetails, QiDataPkt, testCaseEnum);
                }
                // Verify: ASK reserved value
                objMPPHelper.Verify_ASK_reservedValue(eachSeqTest, QiDataPkt, true);
                // Current Phase Validatior
                objMPPHelper.ValidatePhaseSequence(QiDataPkt, eachSeqTest, testCaseEnum);
                // Device ID Validator
                objMPPHelper.ValDeviceIdentInIDPkt(QiDataPkt, eachSeqTest, testCaseEnum);
                // Common check for Power Profile Validator
                objMPPHelper.ValPowerLevelInSRQ_EGPL(QiDataPkt, eachSeqTest, testCaseEnum);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }// ValComCheckForRepeatTC()

        public void ValidateCommonCheck(TestCaseDetails testObj, TCExecutionAbstract testCase)
        {
            try
            {
                // Get Testcase Enum
                ComplianceTestEnum currentTestEnum = testObj.m_TestCaseEnum;
                // Check if Comparison check enabled from the calling test Function 
                if (testCase.qIvalidationhelpers.Count > 0 && MPP_Helper.isMainCheckReq)
                {
                    QIvalidationhelper qIvalidationhelper = testCase.qIvalidationhelpers[0];

                    //Verify Optimum Coil Position  
                    this.VerifyOptimumCoilPosition(testObj, qIvalidationhelper, currentTestEnum);
                    // Verify: ASK reserved value
                    objMPPHelper.Verify_ASK_reservedValue(testObj.TestResultObject, qIvalidationhelper, false);
                    // Current Phase Validatior
                    objMPPHelper.ValidatePhaseSequence(qIvalidationhelper, testObj.TestResultObject, currentTestEnum);
                    // Device ID Validator
                    objMPPHelper.ValDeviceIdentInIDPkt(qIvalidationhelper, testObj.TestResultObject, currentTestEnum);
                    // Common check for Power Profile Validator
                    objMPPHelper.ValPowerLevelInSRQ_EGPL(qIvalidationhelper, testObj.TestResultObject, currentTestEnum);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        private void VerifyOptimumCoilPosition(TestCaseDetails testObj, QIvalidationhelper testCase, ComplianceTestEnum CurrTestEnum)
        {
            string currentCoilPos = string.Empty;
            try
            {
                // The coil position comes from the test case enum and is compared below against
                // the Optimum description text.
                currentCoilPos = CommonHelper.GetPositionInfo_MPP(CurrTestEnum);
                bool isSSCheckRequired = EnumHelper.GetSSCheckfromEnum(CurrTestEnum);
                // True for an MPP app mode with either of the two DUT profiles and MCP_PM coils;
                // either this or the DB flag triggers the check.
                bool isMCPMOrMCPE = StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.MPPP, QIAppMode.MPP, CoilType.MCP_PM, CoilType.MCP_PM) ||
                    StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.WPCP141PowerProfile, QIAppMode.MPP, CoilType.MCP_PM, CoilType.MCP_PM);
                // The decision inputs are logged before any branch, so they appear even for cases
                // later excluded.
                EnableDebuglogging(testObj, currentCoilPos, isSSCheckRequired, isMCPMOrMCPE);
                //DOE and MAlignment54 is also need to be skipped. since it is only testing. these test can fail due to its rx alignment test
                if ((isSSCheckRequired || isMCPMOrMCPE) && !Constants_MPP_TPT.CasesNotApplicableforOptimumCoilPos.Contains(CurrTestEnum))
                {
                    // The tester configuration switch decides between running the check and adding
                    // a note.
                    if (AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable) //Get the user selection
                    {
                        if (currentCoilPos == EnumHelper.GetEnumDescription(CoilPositionField.Optimum, true))
                        {
                            //Validate coil position and db to confirm whether SSCheck is to be done or not
                            objMPPHelper.ValidateSSCheck_MPPTPT(testObj.TestResultObject, testCase, false);
                        } // validate coil position
                        else
                        {
                            // At a non-optimum position a SKIPPED sub-result explains why the
                            // check did not run.
                            string skipSSCheck = "Skipped SS Check because of " + currentCoilPos + " position";
                            QITestResult quTestResult = new QITestResult(skipSSCheck);
                            quTestResult.UpdateTestResult(TestResult.SKIPPED);
                            testObj.TestResultObject.AddTest(quTestResult);
                        } // dont validate coil position
                    } // validate ssCheck
                    else
                    {
                        // With the switch off, the note is added only for the optimum position;
                        // other positions add nothing.
                        if (currentCoilPos == EnumHelper.GetEnumDescription(CoilPositionField.Optimum, true))
                        {
                            string isOCPDiableMsg = "Note : The optimum coil position is disabled";
                            QITestResult quTestResult = new QITestResult(isOCPDiableMsg);
                            quTestResult.UpdateTestResult(TestResult.SKIPPED);
                            testObj.TestResultObject.AddTest(quTestResult);
                        }
                    } //do not validate ssCheck
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Writes the coil-position decision inputs at Error level, so they appear whatever debug
        /// filtering is in effect.
        /// </summary>
        private static void EnableDebuglogging(TestCaseDetails testObj, string currentCoilPos, bool isSSCheckRequired, bool isMCPMOrMCPE)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"===== OCP Check logs ({testObj.m_TestCaseEnum}) =====");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "current coil position : " + currentCoilPos +
            ", expected = " + AppFrameWork.EnumHelper.GetEnumDescription(CoilPositionField.Optimum, true) + " ");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"isOptimumCoilEnable : {AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable} (user selection)");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"isSSCheckRequired : {isSSCheckRequired} (from DB), isMCPMOrMCPE: {isMCPMOrMCPE} (from power profile)");
        }

        public bool Phy_TC_ValidateStep3_191_192(int stIndex, int stop_index, QIvalidationhelper qIPktData,
            QITestResult PtPhaseTest, QITestResult stable_itest)
        {
            bool isptreached = false;
            try
            {
                // stIndex is passed by ref, so the stabilization search below starts where the
                // PT-phase entry was found.
                isptreached = objMPPHelper.PhyTC_ValidatePRxEntersPTPhase(qIPktData, PtPhaseTest, ref stIndex, stop_index);
                if (isptreached)
                {
                    AssersionMsg stablePkt;
                    // Runs only after the PT phase is reached; the stable packet found is not used
                    // further.
                    objMPPHelper.VerifyControlStatbilizes(stIndex, qIPktData.allmgs, stable_itest, out stablePkt, spInd: stop_index);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            return isptreached;
        }
    }
}
