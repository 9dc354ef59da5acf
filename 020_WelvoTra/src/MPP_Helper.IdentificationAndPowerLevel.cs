/*
 * Checks captured Qi packet traffic for MPP compliance tests: it finds the 128 kHz and 360 kHz
 * operating-frequency assertions, compares identification data across the two frequencies, checks
 * negotiated load power against reported and rectified power, and checks the SIG-ID-XID order, the
 * XID selector and control stabilization. Most validators bound their search with the assertions
 * in QiPktData.tcParams and its TestStopInd, so those must be filled before the validators run.
 * Each validator builds its own QITestResult and adds it to the caller's testRes only when it did
 * not pass. Exceptions inside each public validator are caught and written to the debug logger
 * instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Security.Policy;
using QiDataResultsModel;
using System.Reflection;
using ElteNor;
using DorvoNor;
using static WelvoTra.MPP_Development.Constants_MPP_TPT;
using System.ComponentModel.Design;
using System.Reflection.Emit;
using TelroTra;

namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Returns the 128 kHz and 360 kHz TxModulationFreq assertions, in that order, and can move
        /// spInd forward. It finds one 360 kHz assertion and walks backward from it to the earliest
        /// 360 kHz assertion in the same run, stopping at the first 128 kHz assertion it meets.
        /// Example: stInd 10, 128 kHz at 30, 360 kHz at 40 and 50, with the search returning 50:
        /// the walk reaches 40 (spInd becomes 50, result 40), then 30 (the 128 kHz result, loop
        /// ends), so the method returns (msg30, msg40) with spInd 50.
        /// </summary>
        public (AssersionMsg assMsg1, AssersionMsg assMsg2) UpdatePingDetectedAssr(QIvalidationhelper QiPktData, int stInd, ref int spInd)
        {
            // Both stay null when nothing is found or an exception occurs before assignment, so
            // callers must check each item of the tuple.
            AssersionMsg _128KHzAssr = null, _360KHzAssr = null;
            try {
                // FindLast picks the latest AssertionMode message after stInd, so only the traffic
                // after the most recent mode change is searched.
                var lastAssModeChangeAss = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.AssertionMode && x.iMsgInd > stInd);
                bool findAssFromStart = true;
                // With no mode change, the search keeps the caller's stInd and asks
                // GetOpFreqAssertionMsg to search from the start.
                if (lastAssModeChangeAss != null)
                {
                    stInd = lastAssModeChangeAss.iMsgInd;
                    findAssFromStart = false;
                }
                // GetOpFreqAssertionMsg works on allmgs, while the mode-change lookup above uses
                // FWassersionMsgs; only the index of the mode change carries over.
                _360KHzAssr = GetOpFreqAssertionMsg(QiPktData.allmgs, MsgType.TxModulationFreq, OperatingFrequency._360kHz, stInd, spInd, findAssFromStart);
                if (_360KHzAssr != null)
                {
                    
                    int ind360KHzAssr = _360KHzAssr.iMsgInd;
                    int tempInd = ind360KHzAssr - 1;
                    // The backward walk includes stInd itself, so an assertion sitting exactly on
                    // the window start can still be taken.
                    while (tempInd >= stInd)
                    {
                        // allmgs is indexed by iMsgInd, so this relies on each message's iMsgInd
                        // equalling its position in allmgs.
                        var pkt = QiPktData.allmgs[tempInd];
                        if (pkt.msgType == MsgType.TxModulationFreq)
                        {
                            if (pkt.operatingFreq == OperatingFrequency._360kHz)
                            {
                                // Before the earlier 360 kHz assertion replaces the current one,
                                // the current one's index becomes the stop index. After the walk,
                                // spInd is the 360 kHz assertion that directly follows the
                                // returned one.
                                spInd = _360KHzAssr.iMsgInd;
                                // The cast expects every TxModulationFreq entry in allmgs to be an
                                // AssersionMsg; any other type throws and ends in the catch below.
                                _360KHzAssr = (AssersionMsg)pkt; tempInd = _360KHzAssr.iMsgInd;
                            }
                            else if (pkt.operatingFreq == OperatingFrequency._128kHz)
                            {
                                // The first 128 kHz assertion met while walking back is the switch
                                // that came just before the 360 kHz run, so the walk stops there.
                                _128KHzAssr = (AssersionMsg)pkt;
                                break;
                            }
                        }
                        tempInd--;
                    }
                }
                else
                {
                    // Only when no 360 kHz assertion exists is the 128 kHz assertion searched
                    // directly, always from the start of the window.
                    _128KHzAssr = GetOpFreqAssertionMsg(QiPktData.allmgs, MsgType.TxModulationFreq, OperatingFrequency._128kHz, stInd, spInd, true);
                    
                }

            }
            catch (Exception ex)
            {
                // On failure the tuple still returns whatever was assigned before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            return (_128KHzAssr, _360KHzAssr);
        }
        /// <summary>
        /// Compares the random device identifier in the first Identification packet of the 128 kHz
        /// window with that of the 360 kHz window. The windows come from GetListOf128And360Pkts,
        /// which also writes their time ranges into the sub-result. A match passes, while a
        /// mismatch or a missing identifier fails. If either window lacks an Identification packet,
        /// no sub-result is added at all.
        /// </summary>
        public void ValDeviceIdentInIDPkt(QIvalidationhelper QiPktData, QITestResult testRes, ComplianceTestEnum testEnum)
        {
            try
            {
                // Test cases listed in CasesNotApplicableforDeviceIDPkt skip this check entirely
                // and add nothing to testRes.
                if (!CasesNotApplicableforDeviceIDPkt.Contains(testEnum))
                {
                    // Entry is logged at the Error level, so it shows up in the debug log whatever
                    // filter is set for lower levels.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Entered " + MethodBase.GetCurrentMethod().Name);
                    var itest1 = new QITestResult("2.2.5 ID-Random Identifier check");

                    // Get 128 kHz packets list
                    if (QiPktData.tcParams._128kHzAssertion != null)
                    {
                        List<QIMsg> spktlst128 = null, spktlst360 = null;
                        (spktlst128, spktlst360) = GetListOf128And360Pkts(QiPktData, itest1);
                        // The lists are null only when GetListOf128And360Pkts hit an exception; an
                        // empty list passes here and fails the Find below.
                        if (spktlst128 != null && spktlst360 != null)
                        {
                            // Find returns the first matching packet, so only the earliest ID
                            // packet in each window is compared.
                            var v128kHzID = spktlst128.Find(x => x.msgType == MsgType.Identification);
                            var v360kHzID = spktlst360.Find(x => x.msgType == MsgType.Identification);
                            if (v128kHzID != null && v360kHzID != null)
                            {
                                var value128kHz = GetQIdecodedElement(v128kHzID.iMsgElements, MsgDecodedEnum.ID_MFR_SPECIFIC_EXT_PINGDEVICEID);
                                var value360KHz = GetQIdecodedElement(v360kHzID.iMsgElements, MsgDecodedEnum.ID_MFR_SPECIFIC_EXT_PINGDEVICEID);
                                // If either packet lacks the PINGDEVICEID element, the check fails
                                // rather than being inconclusive.
                                if (value128kHz != null && value360KHz != null)
                                {
                                    itest1.UpdateTestDesc($"128kHz Random Device Identifier = {value128kHz.DecodedVal} at {v128kHzID.dStartTime}");
                                    itest1.UpdateTestDesc($"360kHz Random Device Identifier = {value360KHz.DecodedVal} at {v360kHzID.dStartTime}");

                                    if (value128kHz.DecodedVal == value360KHz.DecodedVal)
                                    {
                                        itest1.UpdateTestResult(TestResult.PASS);
                                        itest1.UpdateTestDesc($"Random Device Identifier in the 360kHz ID packet matches with 128kHz ID packet");
                                    }
                                    else
                                    {
                                       
                                        itest1.UpdateTestResult(TestResult.FAIL);
                                        itest1.UpdateTestDesc($"Random Device Identifier in the 360kHz ID packet does not matches with 128kHz ID packet");
                                    }
                                }
                                else
                                {
                                    itest1.UpdateTestResult(TestResult.FAIL); itest1.UpdateTestDesc($"Couldn't capture Random Device Identifier in the ID packet");
                                }
                                // A passing comparison is dropped, so testRes only gathers
                                // failures.
                                if (itest1.TestResult != TestResult.PASS)
                                    testRes.AddTest(itest1, true);
                            }
                        }
                    }
                    else
                    {
                        // Without a 128 kHz assertion no window can be built, so the check is
                        // reported as inconclusive instead of failed.
                        itest1.UpdateTestDesc("[INC]:Couldn't capture 128kHz ping detected");
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testRes.AddTest(itest1, true);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
        }
        /// <summary>
        /// Checks that the PRx load power does not exceed the negotiable load power offered in the
        /// PTx ECAP packet, capped by maxLoadCheck. When no matching received-power packet is
        /// found, it checks the PLA element of Control_Error packets against the cap instead. The
        /// return value is false on every path, so the outcome is only in testRes.
        /// </summary>
        public bool ValPowerLevelInSRQ_EGPL(QIvalidationhelper QiPktData, QITestResult testRes, ComplianceTestEnum testEnum)
        {
            bool retValue = false;

            try
            {
                // Test cases listed in CasesNotApplicableforNegLoadMaxCheck skip the check and add
                // nothing.
                if (!CasesNotApplicableforNegLoadMaxCheck.Contains(testEnum))
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Entered " + MethodBase.GetCurrentMethod().Name);
                    var itest1 = new QITestResult("PRx Load Power Check");
                    var _128kHzAssr = QiPktData.tcParams._128kHzAssertion;
                    var _360kHzAssr = QiPktData.tcParams._360kHzAssertion;
                    int StInd = 0;
                    int SpInd = QiPktData.tcParams.TestStopInd;
                    // StInd is passed by ref, so the 360 kHz check starts from whatever the 128
                    // kHz check left in it. A failed check returns at once, before anything is
                    // added to testRes here.
                    bool isValid = CheckForAssertionStatus(itest1, _128kHzAssr, ref StInd, "128kHz", true);
                    if (!isValid) return retValue;

                    isValid = CheckForAssertionStatus(itest1, _360kHzAssr, ref StInd, "360kHz", true);
                    if (!isValid) return retValue;
                    double prxV = -1, negPwrV = -1;
                    // The cap is 15 W by default and becomes 25 W for a UMPD profile with a PU1
                    // coil in MPP mode, or with a PU1 or PU2 coil in MPP_Communication_Only mode.
                    double maxLoadCheck = 15;
                    if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT,
                        DutProfile.UMPD, QIAppMode.MPP, QIHelper.SelectedcoilTypeinFW, CoilType.PU1)
                        || StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT,
                        DutProfile.UMPD, QIAppMode.MPP_Communication_Only, QIHelper.SelectedcoilTypeinFW, CoilType.PU1)
                        || StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT,
                        DutProfile.UMPD, QIAppMode.MPP_Communication_Only, QIHelper.SelectedcoilTypeinFW, CoilType.PU2))
                        maxLoadCheck = 25;

                    //Verify CEPWLSTAT
                    QIMsgElement atemp = null;
                    // Searches between StInd and SpInd for an MPP_ECAP-category
                    // ReceivedPowerPacket, passing RP_CEP with 243 as the element criterion.
                    var prxValPkt = GetExpectedQIMessage(QiPktData.allmgs, MsgType.ReceivedPowerPacket, MsgDecodedEnum.RP_CEP,
                        243, out atemp, StInd, SpInd, false, MsgCategory.MPP_ECAP);

                    // This packet is only used in the fallback branch below, where its index
                    // limits the Control_Error search.
                    var allprxWL = GetExpectedQIMessage(QiPktData.allmgs, MsgType.AllocatedReceivedPower, StInd, SpInd, false, MsgCategory.MPP_PRx);
                    if (prxValPkt != null)
                    {
                        var CEP_eleVal = GetQIdecodedElement(prxValPkt.iMsgElements, MsgDecodedEnum.MPP_ECAP_PRX_LOAD_POWER);
                        if (CEP_eleVal != null)
                        {
                            prxV = CEP_eleVal.DecodedVal;
                            QIMsg ECAPPkt; QIMsgElement ECAPEle;
                            ECAPPkt = GetExpectedQIMessage(QiPktData.allmgs, MsgType.ExtendedConfigurationAltPowerCapabilities,
                                MsgDecodedEnum.MPP_ECAP_NEG_LOAD_POWER, out ECAPEle, StInd, SpInd, false,
                                MsgCategory.MPP_ECAP);
                            if (ECAPPkt != null && ECAPEle != null)
                            {
                                negPwrV = ECAPEle.DecodedVal;
                                itest1.UpdateTestDesc($"PRx load power: {prxV}W, Negotiable load power: {negPwrV}W");
                               
                                // Example with a 15 W cap: negotiable 12 W with PRx 13 W fails,
                                // and with PRx 12 W it passes. If negotiable power is 20 W, the
                                // offer is above the cap and the result is inconclusive.
                                if (negPwrV <= maxLoadCheck)
                                {
                                    if (prxV > negPwrV)
                                    {
                                        itest1.UpdateTestResult(TestResult.FAIL);
                                        UpdateTestResultswithMapping(itest1, ECAPPkt,
                                            "[FAIL] PRx load power is greater than Negotiable load power"); ;
                                    }
                                    else itest1.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    UpdateTestResultswithMapping(itest1, ECAPPkt,
                                        "[INC] TPT advertize more power than expected"); ;
                                }
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                                itest1.UpdateTestDesc($"[INC] PTx ECAP was not found, verify the setup and rerun");
                            }
                        }
                    }
                    else
                    {
                        // The fallback window ends at the first AllocatedReceivedPower packet when
                        // one exists, else at the test stop index. Both ends are exclusive.
                        int tempSpInd = SpInd;
                        if (allprxWL != null)
                            tempSpInd = allprxWL.iMsgInd;
                        var ILProtPkts = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error
                        && x.iMsgInd > StInd && x.iMsgInd < tempSpInd);
                        if (ILProtPkts.Count > 0)
                        {
                            // Each packet without a PLA element, or within the cap, sets PASS. The
                            // first one over the cap sets FAIL and stops the loop, so later
                            // packets cannot reset it. An empty list leaves the result untouched.
                            foreach (var pkt in ILProtPkts)
                            {
                                var elem = GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.MPP_PTU_PLA);
                                // This threshold follows maxLoadCheck, as does the failure message.
                                if (elem != null && elem.DecodedVal > maxLoadCheck)
                                {
                                    itest1.UpdateTestResult(TestResult.FAIL);
                                    UpdateTestResultswithMapping(itest1, pkt,
                                        $"[FAIL] Load power is more than {maxLoadCheck}W at {pkt.dStartTime}s");
                                    break;
                                }
                                else itest1.UpdateTestResult(TestResult.PASS);
                            }
                        }
                    }
                    // Passing results are dropped, so only FAIL and INCONCLUSIVE reach testRes.
                    if (itest1.TestResult == TestResult.FAIL || itest1.TestResult == TestResult.INCONCLUSIVE)
                        testRes.AddTest(itest1, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            return retValue;
        }
        /// <summary>
        /// Checks that the rectified power (Prect) reported in a PLA control error packet after
        /// control stabilizes lies within a tolerance band around the negotiable load power from
        /// the PTx ECAP packet. It returns false on every path; the verdict goes into testRes only
        /// when it is FAIL or INCONCLUSIVE, and a PASS is written to the debug log.
        /// </summary>
        public bool ValNegPowerLevel_Prect(QIvalidationhelper QiPktData, QITestResult testRes, ComplianceTestEnum testEnum)
        {
            bool retValue = false;
            try
            {
                // Only test cases in isNegLoadCheckReqCase run this check.
                if (isNegLoadCheckReqCase.Contains(testEnum))
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Entered " + MethodBase.GetCurrentMethod().Name);
                string testEnumPQ = EnumHelper.GetTestGroupEnum(testEnum).ToUpper();
                // For the FOD extended signal strength group, a Foreign_Objects signal strength
                // packet strictly between the test start and stop means the load step is not
                // expected, so the method returns without adding a result.
                if (testEnumPQ == "MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS")
                {
                    // TestStartAssertion must be set here; a null value throws and ends in the
                    // catch below.
                    int STInd = QiPktData.tcParams.TestStartAssertion.iMsgInd;
                    int SPInd = QiPktData.tcParams.TestStopInd;
                    var decreasedSSpkts = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.ReceivedSignalStrengthPacket &&
                    x.iMsgInd > STInd && x.iMsgInd < SPInd
                    && x.msgCategory == MsgCategory.Foreign_Objects);
                    if (decreasedSSpkts != null) return retValue;
                    
                }
                    var itest1 = new QITestResult("Verify PRx reached specified load");
                    var _128kHzAssr = QiPktData.tcParams._128kHzAssertion;
                    var _360kHzAssr = QiPktData.tcParams._360kHzAssertion;
                    int StInd = 0;
                    int SpInd = QiPktData.tcParams.TestStopInd;
                    // StInd goes by ref through both assertion checks, as in
                    // ValPowerLevelInSRQ_EGPL, and either failure returns before a result is
                    // added.
                    bool isValid = CheckForAssertionStatus(itest1, _128kHzAssr, ref StInd, "128kHz", true);
                    if (!isValid) return retValue;

                    isValid = CheckForAssertionStatus(itest1, _360kHzAssr, ref StInd, "360kHz", true);
                    if (!isValid) return retValue;

                    double negLoadV = -1, prect = -1;
                    QIMsg prect_Pkt = null;
                    var ecap_Pkt = GetExpectedQIMessage(QiPktData.allmgs, MsgType.ExtendedConfigurationAltPowerCapabilities, MsgDecodedEnum.MPP_ECAP_NEG_LOAD_POWER,
                        out QIMsgElement eleEcap, StInd, SpInd, false, MsgCategory.MPP_ECAP);
                    if (ecap_Pkt != null && eleEcap != null)
                    {
                        // The window start moves to the ECAP packet, so stabilization and PLA are
                        // only looked for after negotiation.
                        StInd = ecap_Pkt.iMsgInd;
                        negLoadV = eleEcap.DecodedVal;
                        itest1.UpdateTestDesc($"Negotiable load power: {negLoadV}W");
                        // XCEStableRange -1 skips the XCE comparison, and updateFail true makes a
                        // missing stabilization a FAIL instead of INCONCLUSIVE. The asserted
                        // packet itself is not used.
                        int beforeLoadIndStaus = VerifyControlStatbilizes(StInd, QiPktData.allmgs, itest1, out AssersionMsg dummy, SpInd, -1, true);
                        // A -1 index means no stabilization, so itest1 already carries the FAIL
                        // set by VerifyControlStatbilizes, and that result is added below.
                        if (beforeLoadIndStaus != -1)
                        {
                            // The PLA packet is looked for first from the stabilization point to
                            // the stop index.
                            prect_Pkt = GetExpectedQIMessage(QiPktData.allmgs, MsgType.Control_Error, MsgDecodedEnum.MPP_PTU_PLA, out QIMsgElement nm1, beforeLoadIndStaus, SpInd, false, MsgCategory.MPP_PTU);
                            // Failing that, the range from the ECAP packet up to the stabilization
                            // point is searched again with the final flag set to true.
                            if (prect_Pkt == null)
                                prect_Pkt = GetExpectedQIMessage(QiPktData.allmgs, MsgType.Control_Error, MsgDecodedEnum.MPP_PTU_PLA, out nm1, StInd, beforeLoadIndStaus, true, MsgCategory.MPP_PTU);
                            if (prect_Pkt != null && nm1 != null)
                            {
                                prect = nm1.DecodedVal;
                                itest1.UpdateTestDesc($"Prect: {prect}W");

                                // The tolerance is a whole-number percentage from the property
                                // bag; an entry that is not an int throws on the cast and lands in
                                // the catch.
                                var prxValDevOf = (int)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PRxLoadLimitTolInPercentage);

                                // Dividing by 100.0 keeps the percentage fractional. Example:
                                // negotiable 15 W with 10 % gives 0.1, so the band is 13.5 W to
                                // 16.5 W; a Prect of 16 W passes and 17 W fails. Both band edges
                                // count as inside.
                                double minLVal = negLoadV * (1 - (double)(prxValDevOf / (double)100));
                                double maxLVal = negLoadV * (1 + (double)(prxValDevOf / (double)100));
                                if (prect >= minLVal && prect <= maxLVal)
                                {
                                    itest1.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    itest1.UpdateTestResult(TestResult.FAIL);
                                    UpdateTestResultswithMapping(itest1, prect_Pkt,
                                        "[FAIL] Prect is not within the expected range of Load power");
                                }
                            }
                            else
                            {
                                // itest1 holds the PASS of the stabilization check, which UpdateTestResult keeps.
                                itest1.TestResult = TestResult.INCONCLUSIVE;
                                itest1.UpdateTestDesc($"[INC] PLA control error packet was not found, verify the setup and rerun");
                            }
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc($"[INC] PTx ECAP was not found, verify the setup and rerun");
                    }

                    // A passing check is not added to testRes; its details go only to the debug
                    // log below.
                    if (itest1.TestResult == TestResult.FAIL || itest1.TestResult == TestResult.INCONCLUSIVE)
                        testRes.AddTest(itest1, true);
                    else
                    {
                        // prect_Pkt can still be null here when the check passed through another
                        // path, so the null-conditional keeps the log line from throwing.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} => Test result: {itest1.TestResult}," +
                            $"Desc: {itest1.TestDesc}, PLA Timestamp: {prect_Pkt?.dStartTime}s, Prect: {prect}W, Neg Load power: {negLoadV}W");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            return retValue;
        }
        /// <summary>
        /// Runs the phase validation helper over the captured packets, but only while
        /// validateSeqFlow is set. When updatePhaseType is set, the expected phase and frequency
        /// are first reconfigured for testEnum. The default testEnum is
        /// MPP_ProPrietary_HWS_BC_checkfor_ALP_packet.
        /// </summary>
        public void ValidatePhaseSequence(QIvalidationhelper QiPktData, QITestResult testRes, ComplianceTestEnum testEnum = ComplianceTestEnum.MPP_ProPrietary_HWS_BC_checkfor_ALP_packet)
        {
            try
            {
                if (validateSeqFlow)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Entered " + MethodBase.GetCurrentMethod().Name);

                    var itest2 = new QITestResult("2.2.4 Inconclusive tests");
                    // Without a 128 kHz assertion the phase sequence has no starting point, so the
                    // result is inconclusive.
                    if (QiPktData.tcParams._128kHzAssertion != null)
                    {
                        // updatePhaseAndOpFreq must run before ValidatePhase so that the expected
                        // packet list and phase parameters it sets are the ones checked.
                        if (updatePhaseType) { updatePhaseAndOpFreq(testEnum); }
                        
                            ModuleHelperTPT.phaseValidationHelper.ValidatePhase(QiPktData, itest2);
                    }
                    else
                    {
                        itest2.UpdateTestDesc("[INC]:Couldn't capture 128kHz ping detected");
                        itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }

                    // Only a non-passing phase result is added to testRes.
                    if (itest2.TestResult != TestResult.PASS)
                        testRes.AddTest(itest2, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
        }
       
        

        /// <summary>
        /// Splits qIMsgs into the packets strictly between the 128 kHz and 360 kHz assertions, and
        /// those strictly between the 360 kHz assertion and TestStopInd. Example: 128 kHz at 20,
        /// 360 kHz at 80, stop at 200 gives indices 21 to 79 and 81 to 199. Without a 360 kHz
        /// assertion, the first window runs to the stop index and the second is empty. The time
        /// ranges are written into testRes as descriptions.
        /// </summary>
        public static (List<QIMsg>, List<QIMsg>) GetListOf128And360Pkts(QIvalidationhelper QiPktData, QITestResult testRes)
        {
            List<QIMsg> _128kHzPkts = null, _360kHzPkts = null;
            iMsg _128assertionPkt = null, _360assertionPkt = null;
            try
            {
                int SpInd = QiPktData.allmgs.Count - 1;
                int temp128AssrPktInd = 0, temp360AssrPktInd = 0;
                
                SpInd = QiPktData.tcParams.TestStopInd;
                // Without a 128 kHz assertion the lower bound stays 0, so the 128 kHz window
                // starts at index 1.
                if (QiPktData.tcParams._128kHzAssertion != null)
                {
                    temp128AssrPktInd = QiPktData.tcParams._128kHzAssertion.iMsgInd;
                    // The assertion is looked up in allmgs only for its timestamp in the
                    // description; the window bounds use the index alone.
                    _128assertionPkt = QiPktData.allmgs.Find(x => x.iMsgInd == temp128AssrPktInd);
                }

                if (QiPktData.tcParams._360kHzAssertion != null)
                {
                    temp360AssrPktInd = QiPktData.tcParams._360kHzAssertion.iMsgInd;
                    _360assertionPkt = QiPktData.allmgs.Find(x => x.iMsgInd == temp360AssrPktInd);
                }
                else
                    temp360AssrPktInd = SpInd;

                // The windows draw on qIMsgs, while the assertions themselves come from allmgs.
                _128kHzPkts = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > temp128AssrPktInd && x.iMsgInd < temp360AssrPktInd);
                _360kHzPkts = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > temp360AssrPktInd && x.iMsgInd < SpInd);
                testRes.UpdateTestDesc("128kHz packet list range " +
                    $"{_128assertionPkt?.dStartTime}s:{_360assertionPkt?.dStartTime}s");

                // The 360 kHz range is described only when the expected phase parameters name 360
                // kHz as the operating frequency.
                if (expPhaseValParam.opFreq == OperatingFrequency._360kHz)
                    testRes.UpdateTestDesc("360kHz packet list range " +
                        $"{_360assertionPkt?.dStartTime}s:{QiPktData.allmgs.Find(x => x.iMsgInd == SpInd)?.dStartTime}s");                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }

            // After an exception both lists can be null, and callers test for that before using
            // them.
            return (_128kHzPkts, _360kHzPkts);
        }
        /// <summary>
        /// Sets the expected packet list and phase parameters for phase validation: the two
        /// proprietary HWS_BC test cases expect a CustomPingDiscriminator in the ID/config phase
        /// and a 360 kHz Ptx_Negotiate phase. Any other test case leaves the parameters as they
        /// were.
        /// </summary>
        public void updatePhaseAndOpFreq(ComplianceTestEnum testEnum)
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();

            switch (testEnum)
            {
                case ComplianceTestEnum.MPP_ProPrietary_HWS_BC_F3F4:
                case ComplianceTestEnum.MPP_ProPrietary_HWS_BC_checkfor_ALP_packet:

                    expPktLst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.CustomPingDiscriminator);
                    UpdatePhaseSeqParams(OperatingFrequency._360kHz, Phase_Type.Ptx_Negotiate, expPktLst, true);
                    break;
            }
        }

        /// <summary>
        /// Checks that a Signal_Strength, Identification and CustomPingDiscriminator packet follow
        /// in that order. Each search starts at the index of the packet found before it, while the
        /// end index stays spInd. The verdict goes into itest1, naming the first packet not found,
        /// and the XID packet is returned, or null if the chain breaks. The timestamp is recorded
        /// only when a measurement list is passed in.
        /// </summary>
        public QIMsg ValidateXIDSequence(List<iMsg> allmgs, int stInd, int spInd, QITestResult itest1, List<Measurement> m_MeasurementObj = null)
        {
            var sigPkt = GetExpectedQIMessage(allmgs, MsgType.Signal_Strength, stInd, spInd);
            QIMsg XIDPkt =null;
            
            if (sigPkt != null)
            {
                stInd = sigPkt.iMsgInd;
                var idPkt = GetExpectedQIMessage(allmgs, MsgType.Identification, stInd, spInd);

                if (idPkt != null)
                {
                    stInd = idPkt.iMsgInd;
                    XIDPkt = GetExpectedQIMessage(allmgs, MsgType.CustomPingDiscriminator, stInd, spInd);
                    if (XIDPkt != null)
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        itest1.UpdateTestDesc("Data packet received after ID is XID following sequence SIG-ID-XID");
                        UpdateTestResultswithMapping(itest1, XIDPkt, "SIG Packet found at " + StaticHelpers.FormatTime(sigPkt.dStartTime, Units.Time_ms) +
                          "\n ID Packet found at " + StaticHelpers.FormatTime(idPkt.dStartTime, Units.Time_ms) + "\n XID Packet found at " +
                          StaticHelpers.FormatTime(XIDPkt.dStartTime, Units.Time_ms));
                        // The XID timestamp is stored with a value of 0, since only its time is of
                        // interest.
                        m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.XIDPing_Received_Timestamp,
                              XIDPkt.dStartTime, 0));

                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        itest1.UpdateTestDesc("Extended identification packet is not found, verify setup and rerun");
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("Identification packet is not found, verify setup and rerun");
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("Signal strength packet is not found, verify setup and rerun");
            }
            return XIDPkt;

        }

        /// <summary>
        /// Checks that the XID selector element of the given packet equals 0xFE, and can take the
        /// packet that ValidateXIDSequence returns. With a null packet itest2 is left untouched.
        /// The measurement is recorded whether the selector matches or not, but not when the
        /// element is missing.
        /// </summary>
        public void ValidateXIDSelectorParam(QITestResult itest2, QIMsg XIDPkt, List<Measurement> m_MeasurementObj = null)
        {
            if (XIDPkt != null)
            {
                UpdateTestResultswithMapping(itest2, XIDPkt, "XID Packet found at " + StaticHelpers.FormatTime(XIDPkt.dStartTime, Units.Time_ms));

                var elem = GetQIdecodedElement(XIDPkt.iMsgElements, MsgDecodedEnum.XID_EXT_CUSTOM_PING_DISC);
                if (elem != null)
                {
                    if (elem.DecodedVal == 0xFE)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                        itest2.UpdateTestDesc($"XID Selector = 0xFE");
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc($"XID Selector ≠ 0xFE");
                    }
                    m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.XID_Selector, XIDPkt.dStartTime, elem.DecodedVal));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("Couldn't capture XID packet with XID selector field");
                }
            }
        }
        /// <summary>
        /// Verify control stabilizes
        /// </summary>
        /// <param name="allmgs">List of packets</param>
        /// <param name="itest1">TestResult object</param>
        /// <param name="spInd">Range to capture assertion</param>
        /// <param name="stInd">Start index to capture assertion</param>                
        /// <param name="XCEStableRange">-1 skips the XCE check; otherwise the XCE value must equal XCEStableRange</param>
        /// <returns></returns>
        public int VerifyControlStatbilizes(int stInd, List<iMsg> allmgs, QITestResult itest1, out AssersionMsg asserPkt, int spInd = -1, double XCEStableRange = -1, bool updateFail = false)
        {
            // asserPkt and the -1 return mean no stabilization until a settled assertion is
            // accepted below.
            asserPkt = null;
            int indx = -1;
            // A missing or out-of-range stop index is clamped to the last message. Example: 300
            // messages with spInd 500 gives 299.
            if (spInd == -1 || spInd >= allmgs.Count)
                spInd = allmgs.Count - 1;
            try
            {
                // Takes a settled Control_Error assertion within stInd to spInd; its index becomes
                // the return value when accepted.
                var dcSettled = GetExpectedAssertionMsg(allmgs, MsgType.Control_Error, stInd, spInd, false, true);
                TestResult trIncorE = TestResult.INCONCLUSIVE;
                string str_incE = "[INC]:";
                // updateFail turns a missing stabilization from INCONCLUSIVE into FAIL and changes
                // the description prefix to match.
                if (updateFail)
                {
                    trIncorE = TestResult.FAIL; str_incE = "[FAIL]:";
                }
                if (dcSettled != null)
                {
                    if (XCEStableRange != -1)
                    {
                        (double xceVal, bool isValFound) = GetAssrtEleDecodedVal(dcSettled.assertionMsgElements, MsgDecodedEnum.XCE);
                        // The XCE element must be present and equal to XCEStableRange. A missing
                        // element is treated the same as a mismatch.
                        if (isValFound && xceVal == XCEStableRange)
                        {
                            asserPkt = dcSettled; indx = dcSettled.iMsgInd;
                            UpdateTestResultswithMapping(itest1, dcSettled, "Control " +
                                           $"Stabilizes with |XCEV| >= {XCEStableRange}" + $" at {dcSettled.dStartTime} s");
                            itest1.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            itest1.UpdateTestDesc(str_incE + $"Control did not stabilize with" +
                                $" |XCEV| >= {XCEStableRange}");
                            itest1.UpdateTestResult(trIncorE);
                        }
                    }
                    else
                    {
                        asserPkt = dcSettled; indx = dcSettled.iMsgInd;
                        UpdateTestResultswithMapping(itest1, dcSettled, "Control stabilizes" +
                            $" at {dcSettled.dStartTime} s");
                        itest1.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    itest1.UpdateTestDesc(str_incE + $"Control did not stabilize");
                    itest1.UpdateTestResult(trIncorE);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "MPP_Helper --> ValidateControlStatbilizes()" + ex);
            }
            // The index is -1 when control did not stabilize, the XCE check failed or an exception
            // was caught, and asserPkt is null in each of those cases.
            return indx;
        }
    }
    
}
