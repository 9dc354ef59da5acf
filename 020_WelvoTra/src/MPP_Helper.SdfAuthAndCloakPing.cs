/*
 * Helpers for PRx compliance checks in cloak-ping and authentication test cases. They read DUT
 * capability flags from the ESDF project configuration and mark the extra result NA when a
 * capability is missing. They search the decoded packet stream (allmgs, qIMsgs, FWassersionMsgs)
 * by iMsgInd windows for ASK Cloak, authentication and Digest Request packets, and write PASS,
 * FAIL or INCOMPLETE with descriptions into a QITestResult. For Type2 cloak-ping certification,
 * they cut cloak-interrupt spans out of those lists. Most work runs inside try blocks that log
 * exceptions to the debug logger and return whatever value was reached so far.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Verify SDF_Flags
        /// </summary>
        /// <param name="type"></param>
        /// <param name="_otherMPPCase"></param>
        /// <returns></returns>
        public bool SDF_PRXSupportCLOAK_EDS(SDFSupportType type, List<byte> _otherMPPCase = null)
        {
            // Starts true, so any type without a case here (the default branch) counts as
            // supported and returns true.
            bool SdfFlag = true;
            try
            {
                string description = string.Empty;
                string failureReason = string.Empty;
                // Read once up front because only the high-power and DPLOSS cases compare against
                // the DUT profile.
                DutProfile profile = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<DutProfile>(ESDFElement.DUT_Profile);
                switch (type)
                {
                    case SDFSupportType.AuthenticationSupport:
                        AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport, out SdfFlag);
                        failureReason = "DUT does not support authentication";
                        break;

                    case SDFSupportType.PRxDetectPing:
                        AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PRx_Detect_Ping_EPP, out SdfFlag);
                        failureReason = "DUT does not support detect ping";
                        // The value returned by PRxDetectPing, called with an empty description,
                        // is what this case returns.
                        SdfFlag = PRxDetectPing(description);
                        break;
                    case SDFSupportType.PRxinitiatesCloak:
                        AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PRx_Can_Initiate_Cloak_EPP, out SdfFlag);
                        failureReason = "DUT cannot initiate cloak";
                        break;

                    case SDFSupportType.PrxPowerTransition:
                        AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PRx_Power_Transitions_More_Power, out SdfFlag);
                        failureReason = "Dut does not support the transition from restricted mode to full mode";
                        break;

                    case SDFSupportType.PRxGetRequestPktsSupport:
                        // True only for a list of exactly two bytes whose first byte is above
                        // zero. A null list fails, because null compared with 2 is false. This is
                        // the shape AddSDFInputsToDict returns: [count, bitmask]. For example, [2,
                        // 5] passes and [0, 0] fails.
                        SdfFlag = _otherMPPCase?.Count == 2 && (_otherMPPCase?.FirstOrDefault() ?? 0) > 0;
                        failureReason = "Dut does not support get request parameters applicable";
                        break;
                    case SDFSupportType.PRXHighPowerMode:
                        var isDutTxHP = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.DUT_Tx_Runs_In_High_Power);
                        // && binds tighter than ||, so the MPP_CPPE profile always qualifies,
                        // while MPP_QUAVILOR_CDMA qualifies only when the high-power flag is set.
                        SdfFlag = profile == DutProfile.MPP_QUAVILOR_CDMA && isDutTxHP || profile == DutProfile.MPP_CPPE;
                        failureReason = "DUT does not support high power mode";
                        break;
                    case SDFSupportType.PRxGainLinearity:
                        AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PRX_Gain_Linearity_EPP, out SdfFlag);
                        failureReason = "DUT does not support Gain Linearization";
                        break;
                    case SDFSupportType.DPLOSS:
                        var isDutTXDPLOSS = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.DUT_TX_DPLOSS);
                        // Same precedence as the high-power case: CPPE always qualifies, Quavilor
                        // only with the DPLOSS flag.
                        SdfFlag = profile == DutProfile.MPP_QUAVILOR_CDMA && isDutTXDPLOSS || profile == DutProfile.MPP_CPPE;
                        failureReason = "DUT does not support DPLOSS";
                        break;
                    case SDFSupportType.PrxSRQSupport:
                        AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PRx_Send_SRQ_Versel_EPP, out SdfFlag);
                        failureReason = "Dut does not support sending SRQ/versel";
                        break;
                    case SDFSupportType.LowPowerMode:
                        SdfFlag = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.LPM_Support);
                        failureReason = "Dut does not support LPM";
                        break;
                    default:
                        break;
                }
                // Any unsupported capability is logged and the shared AddTionalQITestResult
                // becomes NA with the reason, rather than FAIL.
                if (!SdfFlag)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"ERROR(NA) :: {type}-{failureReason}");
                    AddTionalQITestResult.TestResult = TestResult.NA;
                    AddTionalQITestResult.TestDesc = failureReason;
                }
            }

            catch (Exception ex)
            {
                // If an exception is thrown before the switch assigns a value, the initial true is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return SdfFlag;
        }

        /// <summary>
        ///  Verify No ASK Cloak received by PRx during cloak ping
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="itest"></param>
        /// <param name="StInd"></param>
        /// <param name="SpInd"></param>
        /// <returns></returns>
        public AssersionMsg VerifyNoASKCloakRec(QIvalidationhelper QiPktData, QITestResult itest, int StInd, int SpInd)
        {
            // Holds the PROP1_ATTACH Ask-frequency assertion from GetOpFreqAssertionMsg. It is
            // also the return value, so it is null when none is found or when an exception is
            // thrown.
            AssersionMsg InVoidPos = null;
            try
            {
                InVoidPos = GetOpFreqAssertionMsg(QiPktData.allmgs, MsgType.PROP1_ATTACH, OperatingFrequency.Ask, StInd, SpInd, false);
                // When that assertion exists, its index becomes the new end of the search window,
                // so only the span before it is checked for ASK Cloak.
                if (InVoidPos != null)
                    SpInd = InVoidPos.iMsgInd;
                iMsg cloakStartInd = null;
                iMsg cloakStopInd = null;
                // Index 0 and out-of-range indices leave the boundary message null. The PASS
                // description is then written without a time mapping.
                if (StInd > 0 && StInd < QiPktData.allmgs.Count)
                    cloakStartInd = QiPktData.allmgs[StInd];
                if (SpInd > 0 && SpInd < QiPktData.allmgs.Count)
                    cloakStopInd = QiPktData.allmgs[SpInd];

                // Bounds are exclusive. Only the first TxPkt ASK_CLOAK2 strictly between StInd and
                // SpInd matters, and its presence alone fails the test.
                var ask_Cloak = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgCategory == MsgCategory.TxPkt && x.msgType == MsgType.ASK_CLOAK2);
                if (ask_Cloak != null)
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    UpdateTestResultswithMapping(itest, ask_Cloak, $"[FAIL]:Found ASK packet {ask_Cloak.msgType} at " + StaticHelpers.FormatTime(ask_Cloak.dStartTime));
                }
                else
                {
                    itest.UpdateTestResult(TestResult.PASS);
                    var desc = "PRx doesn't send ASK Cloak";
                    // The PASS result is mapped to the window's start and stop times only when
                    // both boundary messages were resolved.
                    if (cloakStartInd == null || cloakStopInd == null)
                        itest.UpdateTestDesc(desc);
                    else
                        UpdateTestResultswithMapping(itest, cloakStartInd.GlobalPktIndex, cloakStartInd.dStartTime, cloakStopInd.dStartTime, desc);
                }
            }
            catch (Exception c) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, System.Reflection.MethodBase.GetCurrentMethod().Name + c); }
            return InVoidPos;
        }

        public static int GetSubCondForTestEnum(ComplianceTestEnum testCaseEnum)
        {
            int result = 0;

            try
            {
                // For these three certification combinations (CloakPingPTx with Type4,
                // CloakPingPRx with Type4 or Type7), the sub-condition comes from the enum's
                // sub-test ID instead of its short name.
                if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Others, QIAppMode.CloakPingPTx, QIHelper.SelectedcoilTypeinFW, CoilType.Type4) ||
                   StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Others, QIAppMode.CloakPingPRx, QIHelper.SelectedcoilTypeinFW, CoilType.Type4) ||
                   StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Others, QIAppMode.CloakPingPRx, QIHelper.SelectedcoilTypeinFW, CoilType.Type7))
                {
                    int subTestId = EnumHelper.GetSubTestIDFromENUM(testCaseEnum);
                    // Converts the one-based ID to a zero-based index. For example, sub-test 3
                    // gives 2.
                    result = subTestId - 1;
                }
                else
                {

                    string enumShortName = EnumHelper.GetTestCaseShortNameFromEnum(testCaseEnum);

                    // Takes the first "_TC" followed by digits from the short name. For example,
                    // "X_TC4_Y" yields "_TC4", which becomes "4" and then 3.
                    string tcname = tcname = Regex.Match(enumShortName, @"_TC\d+").Value;
                    // When the name has no _TC number, result stays 0, the same value TC1
                    // produces.
                    if (tcname.Contains("_TC"))
                    {
                        tcname = tcname.Replace("_TC", "");
                        // A digit run too large for int makes Parse throw; the catch logs it and 0
                        // is returned.
                        int testCaseNo = int.Parse(tcname);
                        result = testCaseNo - 1;
                    }
                }
            }
            catch (Exception c) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, System.Reflection.MethodBase.GetCurrentMethod().Name + c); }
            return result;
        }

        /// <summary>
        /// Verify PRx cloak ping cnt
        /// </summary>
        /// <param name="CloakPings"></param>
        /// <param name="qIPktData"></param>
        /// <param name="reqCloakPing"></param>
        /// <param name="itest"></param>
        /// <param name="stopIndex"></param>
        public void UpdateTestResultForCloakPing(List<AssersionMsg> CloakPings, QIvalidationhelper qIPktData, int reqCloakPing, QITestResult itest, int stopIndex)
        {
            try
            {
                // INCOMPLETE is set first and is the only result this method writes. The loop only
                // adds a description for the first ping that has no answering Cloak.
                itest.UpdateTestResult(TestResult.INCOMPLETE);
                if (CloakPings.Count == 0)
                {
                    itest.UpdateTestDesc("[INC] PTx failed to send minimum required Cloak Ping");
                }
                else
                {
                    // reqCloakPing must not exceed CloakPings.Count. Otherwise
                    // CloakPings[assmsgCount] throws, and the exception is only logged.
                    for (int assmsgCount = 0; assmsgCount < reqCloakPing; assmsgCount++)
                    {
                        int startInd = CloakPings[assmsgCount].iMsgInd;
                        // Each ping's window ends at the next ping, or at stopIndex for the last
                        // one. For pings at 10 and 40 with stopIndex 70, the windows are (10,40)
                        // and (40,70), both exclusive.
                        int stopInd = assmsgCount + 1 < CloakPings.Count ? CloakPings[assmsgCount + 1].iMsgInd : stopIndex;
                        var cloak = qIPktData.qIMsgs.Find(x => x.msgCategory == MsgCategory.TxPkt && x.msgType == MsgType.ASK_CLOAK2 && x.iMsgInd > startInd && x.iMsgInd < stopInd);
                        if (cloak == null)
                        {
                            UpdateTestResultswithMapping(itest, CloakPings[assmsgCount], $"[INC] PRx failed to send Cloak for cloak ping at {CloakPings[assmsgCount].dStartTime}s");
                            // Stops at the first unanswered ping so the description names the
                            // earliest one.
                            break;
                        }
                    }
                }
            }
            catch (Exception c) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(c)); }
        }

        /// <summary>
        /// Update TC Halt Reason msg
        /// </summary>
        /// <param name="itest"></param>
        /// <param name="qiPktData"></param>
        /// <param name="TestStopDesc"></param>
        public void UpdateTestHaltReason(QITestResult itest, QIvalidationhelper qiPktData, string TestStopDesc)
        {
            try
            {
                itest.UpdateTestResult(TestResult.INCOMPLETE);
                // Find returns the first assertion that is either Halt or Fail. A Fail recorded
                // before a Halt therefore hides the Halt, and the caller's description is used
                // unchanged.
                var redasser = qiPktData.FWassersionMsgs.Find(a => a.testStatus == TestStatus.Test_Halt || a.testStatus == TestStatus.Fail);
                if (redasser != null && redasser.testStatus == TestStatus.Test_Halt)
                {
                    var HaltAssertion = GetAssertionDecodedElement(redasser.assertionMsgElements, MsgDecodedEnum.ControlStatus);
                    // The decoded ControlStatus text, when present, replaces the caller's
                    // description inside the "failed due to ... in PRx" sentence.
                    if (HaltAssertion != null) TestStopDesc = HaltAssertion.ElementDes;
                    itest.UpdateTestDesc("Test case failed due to " + TestStopDesc + " in PRx");
                }
                else { itest.UpdateTestDesc(TestStopDesc); }
            }
            catch (Exception intcnv) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(intcnv)); }
        }
        /// <summary>
        /// Update SDF inputs to Dict
        /// </summary>
        /// <param name="prx_GET_support_dictionary"></param>
        /// <param name="ParamValue"></param>
        /// <returns>List<byte></returns>
        public List<byte> AddSDFInputsToDict(Dictionary<int, bool> prx_GET_support_dictionary, List<int> ParamValue = null)
        {
            List<byte> _getParameterBytes = new List<byte>();
            try
            {
                // Keys 1 to 4 map to bit positions 0 to 3 below. Dictionary.Add throws on a key
                // that already exists, so the dictionary must arrive without these keys. In that
                // case the catch returns an empty list.
                prx_GET_support_dictionary.Add(1, QIHelper.prxPLAP_support_MPTPT);
                prx_GET_support_dictionary.Add(2, QIHelper.prxID_support_MPTPT);
                prx_GET_support_dictionary.Add(3, QIHelper.prxChargeStatus_support_MPTPT);
                prx_GET_support_dictionary.Add(4, QIHelper.prxEDS_support_MPTPT);
                // Counts every true entry in the dictionary, including any entries the caller
                // added before this call.
                int cntparameters = prx_GET_support_dictionary.Count(kv => kv.Value == true);
                byte prxParamCnt = (byte)cntparameters;
                _getParameterBytes.Add(prxParamCnt);
                byte sdfparmas = 0;
                foreach (var kvp in prx_GET_support_dictionary)
                {
                    int parameterValue = kvp.Key;
                    bool parameterSupportFlag = kvp.Value;
                    if (parameterSupportFlag == true)
                    {
                        // Key k sets bit k-1. For example, PLAP and ChargeStatus supported with ID
                        // and EDS not supported gives count 2 and mask 0b0101, so the list is [2,
                        // 5].
                        sdfparmas |= (byte)(1 << (parameterValue - 1));
                        // When a list is supplied, it collects the supported keys in the order the
                        // dictionary enumerates them.
                        ParamValue?.Add(parameterValue);
                    }
                }
                _getParameterBytes.Add(sdfparmas);
            }
            catch (Exception c) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(c)); }
            return _getParameterBytes;
        }
        /// <summary>
        /// To fetch auth pkts in multiple phases
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="StInd"></param>
        /// <param name="SpInd"></param>
        /// <param name="AuthenticationPktsPRx"></param>
        /// <returns>AuthenticationPkts</returns>
        public List<QIMsg> GetAuthPktsPRx(QIvalidationhelper QiPktData, int StInd, int SpInd, List<QIMsg> AuthenticationPktsPRx)
        {
            // Runs outside the try block, so an exception from this search propagates to the
            // caller. The returned list is the whole inclusive window, not just the authentication
            // packets.
            List<QIMsg> AuthenticationPkts = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= StInd && x.iMsgInd <= SpInd);
            try
            {
                foreach (QIMsg Authpkts in AuthenticationPkts)
                {
                    // Only SADT-list types and the two attach types are considered. Of these, only
                    // packets whose Digest_Salt_Requested decodes to 1 are appended to the
                    // caller's list.
                    if (Constants_MPP_TPT.SADTMessagesList.Contains(Authpkts.msgType) || Authpkts.msgType == MsgType.PROP1_ATTACH_2 || Authpkts.msgType == MsgType.PPTPROP1_ATTACH)
                    {
                        QIMsgElement digest_salt_reqd = Authpkts.iMsgElements.GetMsgElement(MsgDecodedEnum.Digest_Salt_Requested);
                        if (digest_salt_reqd != null && digest_salt_reqd.DecodedVal == 1)
                        {
                            // Appending to a list the caller owns lets packets from several phases
                            // accumulate across calls. Nothing removes duplicates.
                            AuthenticationPktsPRx.Add(Authpkts);
                        }
                    }
                }
            }
            catch (Exception c) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, System.Reflection.MethodBase.GetCurrentMethod().Name + c); }
            return AuthenticationPkts;
        }

        /// <summary>
        /// To Verify packet counts and required packets from PRx
        /// </summary>
        /// <param name="itest"></param>
        /// <param name="qIMsgs"></param>
        /// <param name="obtainedpkts"></param>
        /// <param name="StInd"></param>
        /// <param name="SpInd"></param>
        /// <param name="msgType"></param>
        /// <param name="requiredCnt"></param>
        /// <returns>result(boolean)</returns>
        public bool VerifyPktCntWithMsgTypeandCloak(QITestResult itest, List<QIMsg> qIMsgs, out List<QIMsg> obtainedpkts, int StInd, int SpInd, MsgType msgType, int requiredCnt)
        {
            bool result = false;
            List<QIMsg> authpkts;
            try
            {
                // The out list holds both the requested type and ASK_CLOAK2 within the inclusive
                // window. Only the requested type counts toward requiredCnt.
                obtainedpkts = qIMsgs.FindAll(x => (x.msgType == msgType || x.msgType == MsgType.ASK_CLOAK2) && x.iMsgInd >= StInd && x.iMsgInd <= SpInd);
                authpkts = obtainedpkts.FindAll(x => x.msgType == msgType);
                // requiredCnt must be at least 1. With 0, the check passes on an empty list, then
                // First() or the [requiredCnt - 1] index throws, and the catch returns false with
                // obtainedpkts null.
                if (obtainedpkts != null && authpkts.Count >= requiredCnt)
                {
                    itest.UpdateTestResult(TestResult.PASS);
                    // The mapping spans from the start of the first packet to the stop of the
                    // requiredCnt-th packet. For example, requiredCnt 3 uses authpkts[2].
                    UpdateTestResultswithMapping(itest, authpkts.First().GlobalPktIndex, authpkts.First().dStartTime, authpkts[requiredCnt - 1].dStopTime, $"1st {msgType} Packet Start Time: [{authpkts.First().dStartTime} s]," +
                        $"\n {requiredCnt}th {msgType} Packet Start Time: [{authpkts[requiredCnt - 1].dStartTime} s]");
                    result = true;
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                    itest.UpdateTestDesc($"[INC]:Failed to send minimum of {requiredCnt} {msgType} packets.");
                    result = false;
                }
            }
            catch (Exception d)
            {
                // An out parameter must be assigned on every path, including this catch, so it is
                // set to null here.
                obtainedpkts = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, System.Reflection.MethodBase.GetCurrentMethod().Name + d); }
            return result;
        }

        /// <summary>
        /// Fetch Packets from 360KHz to Cloak Interrupt
        /// </summary>
        /// <param name="QiPktData"></param>
        /// <param name="qiPkts360"></param>
        /// <param name="StartIndex"></param>
        /// <param name="StopIndex"></param>
        /// <param name="cloakInterruptExitIndex"></param>
        /// <returns></returns>
        public List<QIMsg> UpdateCloakInterruptPackets(QIvalidationhelper QiPktData, List<QIMsg> qiPkts360, int StartIndex, int StopIndex, ref int cloakInterruptExitIndex)
        {
            try
            {
                // Applies only to Type2 CloakPingPTx or CloakPingPRx certification. Otherwise the
                // input list is returned unchanged.
                bool verifyMPPApplicabilty = StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Others, QIAppMode.CloakPingPTx, CoilType.Type2, CoilType.Type2) ||
                        StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Others, QIAppMode.CloakPingPRx, CoilType.Type2, CoilType.Type2);
                if (verifyMPPApplicabilty)
                {
                    // The assertion window excludes both StartIndex and StopIndex.
                    List<AssersionMsg> prxStateFwAssertions = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StartIndex && x.iMsgInd < StopIndex);
                    List<AssersionMsg> prxStateAckAssertions = prxStateFwAssertions.Where(x => x.msgType == MsgType.StateXferAck && x.phaseType == Phase_Type.PRx_Auth_Cloak_Ping).ToList();
                    if (prxStateAckAssertions?.Count > 0)
                    {
                        int CloakStInd = -1;
                        int CloakSpInd = -1;

                        // The cut ends at the first Digest Request phase assertion after the last
                        // PRx cloak-ping StateXferAck.
                        AssersionMsg cloakLastPkt = prxStateAckAssertions.LastOrDefault();
                        if (cloakLastPkt != null)
                        {
                            var cloakLastPktStop = prxStateFwAssertions.Find(x => x.phaseType == Phase_Type.PTx_Digest_Request && x.iMsgInd > cloakLastPkt.iMsgInd);
                            if (cloakLastPktStop != null)
                            {
                                CloakSpInd = cloakLastPktStop.iMsgInd;
                            }
                        }
                        // The cut starts at the first Digest Request after the 360 kHz assertion.
                        // Without that assertion, CloakStInd stays -1 and nothing is cut.
                        if (QiPktData.tcParams._360kHzAssertion != null)
                        {
                            int _360AsserIndex = QiPktData.tcParams._360kHzAssertion.iMsgInd;
                            var _360kNextAssrt = prxStateFwAssertions.Find(x => x.phaseType == Phase_Type.PTx_Digest_Request && x.iMsgInd > _360AsserIndex && x.iMsgInd < StopIndex);
                            if (_360kNextAssrt != null)
                            {
                                CloakStInd = _360kNextAssrt.iMsgInd;
                            }
                        }
                        // Both ends must be found and correctly ordered before anything is
                        // removed.
                        if (CloakStInd != -1 && CloakSpInd != -1 && CloakSpInd > CloakStInd)
                        {
                            cloakInterruptExitIndex = CloakSpInd;
                            // Keeps the two boundary packets and drops only those strictly between
                            // them. For example, CloakStInd 120 and CloakSpInd 300 keep index 120
                            // and below and index 300 and above. FindAll builds a new list, so
                            // callers see the cut only through the return value.
                            qiPkts360 = qiPkts360.FindAll(x => x.iMsgInd <= CloakStInd || x.iMsgInd >= CloakSpInd);
                        }
                    }
                }
            }
            catch (Exception c) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(c)); }
            return qiPkts360;
        }

        public bool cloakinterruptforAuth(bool retVal, ref QIvalidationhelper QiPktData)
        {
            bool isFixed = false;
            try
            {
                bool verifyMPPApplicabilty = StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Others, QIAppMode.CloakPingPTx, CoilType.Type2, CoilType.Type2) ||
                    StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.Others, QIAppMode.CloakPingPRx, CoilType.Type2, CoilType.Type2);
                // Nothing is done and false is returned when retVal is false or when the
                // certification is not Type2 cloak ping.
                if (retVal && verifyMPPApplicabilty)
                {

                    // A null TestStartAssertion throws here; the catch logs it and false is
                    // returned.
                    int StPoint = QiPktData.tcParams.TestStartAssertion.iMsgInd;
                    int SpPoint = QiPktData.tcParams.TestStopInd;
                    // Computed once before any cut. Every interrupt entry below searches this
                    // original assertion list for its Digest Request.
                    var allFWAssertionMsgs = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StPoint && x.iMsgInd < SpPoint);
                    List<AssersionMsg> _fwAssr_prxstat_ack = null;
                    if (allFWAssertionMsgs?.Count > 0)
                    {
                        _fwAssr_prxstat_ack = allFWAssertionMsgs.Where(x => x.msgType == MsgType.StateXferAck && x.phaseType == Phase_Type.PRx_Auth_Cloak_Ping).ToList<AssersionMsg>();
                        if (_fwAssr_prxstat_ack?.Count > 0)
                        {

                            // Each entry's CloakStInd starts a removal. Its stop is the first
                            // Digest Request after the entry's CloakSpInd.
                            List<CloakInterruptPoints> cloakinterruptList = GetInvalidAuthsequence(QiPktData, StPoint, SpPoint);
                            foreach (var entry in cloakinterruptList)
                            {
                                int StartIndex = -1;
                                int StopIndex = -1;
                                StartIndex = entry.CloakStInd;
                                var nextstate = allFWAssertionMsgs.Find(x => x.phaseType == Phase_Type.PTx_Digest_Request && x.iMsgInd > entry.CloakSpInd);
                                if (nextstate != null)
                                {
                                    StopIndex = nextstate.iMsgInd;
                                }
                                if (StartIndex != -1 && StopIndex != -1 && StopIndex > StartIndex)
                                {
                                    // The three lists are trimmed by the same half-open rule. The
                                    // start index is removed and the stop index is kept, unlike
                                    // UpdateCloakInterruptPackets, which keeps both ends.
                                    QiPktData.allmgs = QiPktData.allmgs.FindAll(x => x.iMsgInd < StartIndex || x.iMsgInd >= StopIndex);
                                    QiPktData.qIMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd < StartIndex || x.iMsgInd >= StopIndex);
                                    QiPktData.FWassersionMsgs = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd < StartIndex || x.iMsgInd >= StopIndex);
                                    isFixed = true;
                                }
                            }
                            if (isFixed)
                            {
                                // Because QiPktData is passed by ref, the caller receives this new
                                // helper built from the trimmed allmgs and the same sub-test enum
                                // and coil type.
                                QiPktData = new QIvalidationhelper(QiPktData.allmgs, QiPktData.CompSubtestEnum, QiPktData.coilType_TPR);
                            }
                        }
                    }
                }
            }
            catch (Exception c) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(c)); }
            // True when at least one interrupt span was removed.
            return isFixed;
        }
    }
}
