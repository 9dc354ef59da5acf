/*
 * Checks a capture of decoded packets and assertion messages against expected negotiation and
 * physical-layer behaviour, and records PASS, FAIL or INCOMP with descriptions on QITestResult
 * objects. Most packet checks search between a start and a stop message index. On success they
 * move the start index, by ref or by return value, to the found message's iMsgInd, so a caller can
 * chain checks in protocol order and each search begins at the previous find. The physical-layer
 * helpers pull eye and I/Q samples for a packet's tick range, pick a magnitude or phase reference,
 * and test a constellation angle. Exceptions are caught and logged to the debug logger, and the
 * method then returns whatever defaults or partial values it holds at that point.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using WelvoTra.MPP_Development;

namespace WelvoTra
{
    public partial class MPP_Helper
    {

        /// <summary>
        /// Finds a sent PRE message carrying a CT element between StInd and SpInd. On success it
        /// sets PktFnd, moves StInd to that message, and returns the element's decoded value with
        /// the message; the mapping text calls it a PLA packet and ends with desc and the value in
        /// W. On a miss the test is marked FAIL and (-1, null) is returned. After an exception, the
        /// values already assigned are returned.
        /// </summary>
        public (double, QIMsg) GetPRECTTValue(List<iMsg> qIMsgs, ref int StInd, int SpInd, QITestResult testObj, bool isLast, out bool PktFnd,string desc="")
        {
            PktFnd = false;
            double val = -1;
            QIMsg preMsg = null;
            try
            {
              
                preMsg = GetExpectedQIMessage(qIMsgs, MsgType.PRE, MsgDecodedEnum.CT, out QIMsgElement preEle, StInd, SpInd, isLast, MsgCategory.Sent);
                if (preMsg != null)
                {
                    PktFnd = true;
                    // Moving StInd here lets the caller's next search start at this PRE message
                    // rather than back at the old start.
                    StInd = preMsg.iMsgInd;
                    val = preEle.DecodedVal;
                    UpdateTestResultswithMapping(testObj, preMsg, $"Received PLA packet" + $" at {StaticHelpers.FormatTime(preMsg.dStartTime, Units.MILLI)}. {desc}:{val}W");
                }
                else
                {
                    testObj.UpdateTestResult(TestResult.FAIL);
                    testObj.UpdateTestDesc($"[FAIL]:PLA packet was not found please verify setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, $"MPP_Helper --> GetPRECTTValue()" + ex);
            }

            return (val, preMsg);
        }
        /// <summary>
        /// A non-null assertion counts as captured, and StInd jumps to it. A null assertion returns
        /// false and leaves StInd unchanged; only when updateDes is true is the test marked INCOMP
        /// with a text naming desc. Callers that want a silent probe pass updateDes false.
        /// </summary>
        public bool CheckForAssertionStatus(QITestResult itest1, AssersionMsg assertion, ref int StInd, string desc, bool updateDes = true)
        {
            bool result = false;
            if (assertion != null)
            {
                result = true;
                StInd = assertion.iMsgInd;
            }
            else
            {
                result = false;
                if (updateDes)
                {
                    itest1.UpdateTestResult(TestResult.INCOMP);
                    itest1.UpdateTestDesc($"[INC]:Couldn't capture Ping detected assertion message for {desc}", -1);
                }
            }
            return result;
        }

        /// <summary>
        /// Accepts either an XCE-stabilized assertion or, failing that, an XCE stabilization
        /// timeout that comes late enough after the XCE packet, and returns the index later checks
        /// should start from. Worked timing: XCE packet at 1000 and timeout assertion at 1350 gives
        /// PASS; a timeout at 1200 is rejected because it is not later than 1000 + 300. In that
        /// case the result is INCOMP and StInd moves past the 1300 mark.
        /// </summary>
        public int ValXCEStableOrTimeout(QIvalidationhelper QiPktData, QITestResult itest2, int StInd, int SpInd, double XCEStableRange =-1)
        {

            try
            {
                // A scratch result object lets the stabilization probe run without writing its own
                // pass or fail entries onto itest2.
                QITestResult assertionStatus = new QITestResult();
                int indFnd = VerifyControlStatbilizes(StInd, QiPktData.allmgs, assertionStatus, out AssersionMsg XCEStableAssert, SpInd, XCEStableRange, false);
                // Any index above zero is taken as a found stabilized assertion, and
                // XCEStableAssert is then read.
                if (indFnd > 0)
                {
                    //XCE stabilized
                    StInd = XCEStableAssert.iMsgInd;
                    UpdateTestResultswithMapping(itest2, XCEStableAssert, "Received XCE stabilized assertion at " + StaticHelpers.FormatTime(XCEStableAssert.dStartTime, Units.MILLI));
                    itest2.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    QIMsg XCEPkt = GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Control_Error, StInd, SpInd, false, MsgCategory.Sent);
                    if (XCEPkt != null)
                    {
                        StInd = XCEPkt.iMsgInd;
                        AssersionMsg XCEstabilizedtimeoutFnd = GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.XCE_STABILIZED_TIMEOUT, StInd, -1, false, true);
                        // The start-time offset of 300 is measured in the same units as
                        // dStartTime. A timeout assertion at or before XCE start + 300 is treated
                        // as not captured.
                        if (XCEstabilizedtimeoutFnd != null && XCEstabilizedtimeoutFnd.dStartTime > XCEPkt.dStartTime + 300)
                        {
                            StInd = XCEstabilizedtimeoutFnd.iMsgInd;
                            //XCE stable timeout 
                            UpdateTestResultswithMapping(itest2, XCEstabilizedtimeoutFnd, "Received XCE stabilized timeout assertion at " + StaticHelpers.FormatTime(XCEstabilizedtimeoutFnd.dStartTime, Units.MILLI));
                            itest2.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            // List.Find scans allmgs from its first element, not from StInd, and
                            // takes the first message starting more than 300 after the XCE packet.
                            // StInd is still moved forward here, so the next check resumes beyond
                            // this window even though the result is INCOMP.
                            iMsg XCEStableFNd = QiPktData.allmgs.Find(x => x.dStartTime > XCEPkt.dStartTime + 300);
                            if (XCEStableFNd != null)
                                StInd = XCEStableFNd.iMsgInd;
                            itest2.UpdateTestDesc("Couldn't capture either XCE stabilized assertion or XCE stabilized timeout assertion", -1);
                            itest2.UpdateTestResult(TestResult.INCOMP);
                        }
                    }
                    else
                    {
                        itest2.UpdateTestDesc("Couldn't capture XCE packet", -1);
                        itest2.UpdateTestResult(TestResult.FAIL);
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, $"MPP_Helper: --> ValXCEStableOrTimeout()" + ex);
            }
            // Each outcome changes StInd only by the finds above. When nothing was found, or after
            // an exception, the caller gets back its own start index, or the value reached before
            // the throw.
            return StInd;
        }


        /// <summary>
        /// Two-stage check of an optional exchange. It first looks for a Get_Request whose XP
        /// element decodes to 4. Then it looks for an EACP packet with a negotiable_PwL element,
        /// starting from that request, so the EACP must not come before it. Every outcome first
        /// writes the max and target loads into the description. pktFnd becomes true whenever the
        /// EACP packet is found, even if its value is then judged wrong.
        /// </summary>
        public void ValNegoLoadInEacpPkt(ref int stInd, int spInd, List<iMsg> allmgs, double ExpNegPowerLoad, double MaxPowerLoad, QITestResult itest1, out bool pktFnd, bool ValidateValue = false, bool updateFail = false)
        {
            //EACP-packet is optional
            pktFnd = false;
            itest1.UpdateTestDesc($"Max Load:{MaxPowerLoad}W Target Load:{ExpNegPowerLoad}W", -1);

            QIMsg ECAPGetReq = GetExpectedQIMessage(allmgs, MsgType.Get_Request, MsgDecodedEnum.XP, 4, out _, stInd, spInd, false);
            if (ECAPGetReq != null)
            {
                // Advancing stInd to the request before the EACP search enforces the
                // request-then-response order.
                stInd = ECAPGetReq.iMsgInd;
                UpdateTestResultswithMapping(itest1, ECAPGetReq, "");
                QIMsg ECAPPkt = GetExpectedQIMessage(allmgs, MsgType.EACP, MsgDecodedEnum.negotiable_PwL, out QIMsgElement eCAPPower, stInd, spInd, false);
                if (ECAPPkt != null)
                {
                    if (ValidateValue)
                    {
                        // Tolerance is ±1 W, inclusive. Worked value: with ExpNegPowerLoad 15, a
                        // decoded 14 or 16 passes, while 16.2 falls to the else branch.
                        if (eCAPPower.DecodedVal >= ExpNegPowerLoad - 1 && eCAPPower.DecodedVal <= ExpNegPowerLoad + 1)
                        {
                            stInd = ECAPPkt.iMsgInd;
                            pktFnd = true;
                            UpdateTestResultswithMapping(itest1, ECAPPkt, $"Received Tx ECAP packet at {StaticHelpers.FormatTime(ECAPPkt.dStartTime, Units.MILLI)}");
                            itest1.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            stInd = ECAPPkt.iMsgInd;
                            pktFnd = true;
                            TestResult updatevalfail = TestResult.INCOMP;
                            string stResVal = $"[INC]:";
                            // A value outside the tolerance is INCOMP by default; passing
                            // updateFail as true makes it FAIL and changes the text prefix to
                            // match.
                            if (updateFail)
                            {
                                updatevalfail = TestResult.FAIL;
                                stResVal = $"[FAIL]:";
                            }
                            UpdateTestResultswithMapping(itest1, ECAPPkt, $"{stResVal}Received Tx ECAP packet at {StaticHelpers.FormatTime(ECAPPkt.dStartTime, Units.MILLI)} \n" +
                                $"Obtained Negotiable load power: {eCAPPower.DecodedVal}W, Expected value: {ExpNegPowerLoad}W +/- 1");
                            itest1.UpdateTestResult(updatevalfail);
                        }
                    }
                    else
                    {
                        stInd = ECAPPkt.iMsgInd;
                        pktFnd = true;
                        UpdateTestResultswithMapping(itest1, ECAPPkt, $"Received Tx ECAP packet at {StaticHelpers.FormatTime(ECAPPkt.dStartTime, Units.MILLI)}");
                        itest1.UpdateTestResult(TestResult.PASS);
                    }

                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMP);
                    string ECAPmsg = "[INC]:Couldn't capture Tx ECAP packet";
                    // stInd can equal allmgs.Count after earlier searches, so the time is appended
                    // only when the index is inside the list.
                    if (stInd < allmgs.Count)
                        ECAPmsg += $" at {allmgs[stInd].dStartTime}";
                    itest1.UpdateTestDesc(ECAPmsg ?? "", -1);
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCOMP);
                string ECAPmsg = "[INC]:Couldn't capture Get Resquest for ECAP packet";
                if (stInd < allmgs.Count)
                    ECAPmsg += $" at {allmgs[stInd].dStartTime}";
                itest1.UpdateTestDesc(ECAPmsg ?? "", -1);
            }
        }
        /// <summary>
        /// Appends each sub-result to the main result in list order. A null lstTestRes throws here,
        /// because nothing guards the foreach.
        /// </summary>
        public void UpdateMainTestRes(QITestResult mainTestRes, List<QITestResult> lstTestRes)
        {
            foreach (QITestResult itest in lstTestRes)
            {
                mainTestRes.AddTest(itest);
            }
        }

        /// <summary>
        /// Returns the decoded value of the first element whose msgDecoded matches; later
        /// duplicates are ignored. It returns (-1, false) when the list is null or nothing matches,
        /// so callers should test the bool rather than the -1.
        /// </summary>
        public (double, bool) GetAssrtEleDecodedVal(List<AssertionMsgElement> lstAssrMsgEle, MsgDecodedEnum decodeEnum)
        {
            double val = -1;
            bool valFnd = false;
            if (lstAssrMsgEle != null)
            {
                foreach (AssertionMsgElement ele in lstAssrMsgEle)
                {
                    if (ele.msgDecoded == decodeEnum)
                    {
                        val = ele.DecodedVal;
                        valFnd = true;
                        break;
                    }
                }
            }
            return (val, valFnd);
        }
        /// <summary>
        /// Same first-match search as GetAssrtEleDecodedVal, but it also returns the element's
        /// ElementDes text. When nothing matches, the text is empty and the value is -1.
        /// </summary>
        public (double, bool, string) GetAssrtEleDecodedMsg(List<AssertionMsgElement> lstAssrMsgEle, MsgDecodedEnum decodeEnum)
        {
            double val = -1;
            bool valFnd = false;
            string strvalFnd = "";
            if (lstAssrMsgEle != null)
            {
                foreach (AssertionMsgElement ele in lstAssrMsgEle)
                {
                    if (ele.msgDecoded == decodeEnum)
                    {
                        val = ele.DecodedVal;
                        strvalFnd = ele.ElementDes;
                        valFnd = true;
                        break;
                    }
                }
            }
            return (val, valFnd, strvalFnd);
        }


        /// <summary>
        /// Counts packets of msgType whose iMsgInd lies in the inclusive range StInd..SpInd; the
        /// bounds are message indices, not list positions. It passes when at least requiredCnt are
        /// present. The mapped span runs from the first match's start to the requiredCnt-th match's
        /// stop time. Example: requiredCnt 3 with 5 matches maps packet 0's start to packet 2's
        /// stop and ignores packets 3 and 4.
        /// </summary>
        public bool VerifyPktCntWithMsgType(QITestResult itest, List<QIMsg> qIMsgs, out List<QIMsg> expectedPkts, int StInd, int SpInd, MsgType msgType, int requiredCnt)
        {
            bool matchFnd = false;
            try
            {
                expectedPkts = qIMsgs.FindAll(x => x.msgType == msgType && x.iMsgInd >= StInd && x.iMsgInd <= SpInd);
                if (expectedPkts != null && expectedPkts.Count >= requiredCnt)
                {
                    itest.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(itest, expectedPkts.First().GlobalPktIndex, expectedPkts.First().dStartTime, expectedPkts[requiredCnt - 1].dStopTime,
                                                 $"1st {msgType} Packet Start Time: [{expectedPkts.First().dStartTime} s]," +
                                                 $"\n {requiredCnt}th {msgType} Packet Start Time: [{expectedPkts[requiredCnt - 1].dStartTime} s]");
                    matchFnd = true;
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMP);
                    itest.UpdateTestDesc($"[INC]:Failed to send minimum of {requiredCnt} {msgType} packets.", -1);
                }

            }
            catch (Exception ex)
            {
                // After an exception the out list is set to null and false is returned, so callers
                // must not assume expectedPkts is usable.
                expectedPkts = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex);
            }

            return matchFnd;
        }

        /// <summary>
        /// Scales a raw integer by a factor chosen by element: venAo and venBo use 0.0005, venCo
        /// and venDo use 0.0001. Any other element leaves the factor at 0, so the result is 0, not
        /// the -1 default. Example: inVal 2000 with venBo gives 2000 × 0.0005 = 1.0.
        /// </summary>
        public double EcoSystemParameterAlphaFMDC_GcoilRxTx(int inVal, MsgDecodedEnum msgDecodedEnum)
        {
            double val = -1;
            double Alpha_FMDC = 0;
            try
            {
                switch (msgDecodedEnum)
                {
                    case MsgDecodedEnum.venAo:
                        //Calibration factor is 5E-4
                        Alpha_FMDC = 0.0005;
                        break;
                    case MsgDecodedEnum.venBo:
                        Alpha_FMDC = 0.0005;
                        break;
                    case MsgDecodedEnum.venCo:
                        Alpha_FMDC = 0.0001;
                        break;
                    case MsgDecodedEnum.venDo:
                        Alpha_FMDC = 0.0001;
                        break;
                    default:
                        break;
                }


                //Decoded Output In A = AlphaFMD * x
                val = inVal * Alpha_FMDC;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex);
            }

            return val;
        }

        /// <summary>
        /// Requires the PRx to send the requested packet before an ABB packet whose result_reason
        /// is 0. It first finds that ABB packet, then cuts SpInd down to it, so the requested
        /// packet is searched for only ahead of it. With the srq default, any reqMsgType message of
        /// the given category counts; with another element, ValidatePacket also checks
        /// ExpectedValue. No ABB gives INCOMP, no requested packet gives FAIL, and the found packet
        /// or null is returned.
        /// </summary>
        public QIMsg ValForNegSeqSRQ_en(QITestResult testobj, List<iMsg> ExpPktList, int StInd, int SpInd, MsgType reqMsgType,
            MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.srq, int ExpectedValue = -1, MsgCategory category = MsgCategory.Sent,
            List<Measurement> m_MeasurementObj = null,MeasurementType_TPT measurement_msg = MeasurementType_TPT.None)
        {
            QIMsg acpPkt = null;
            try
            {
                QIMsg abbpacket = GetExpectedQIMessage(ExpPktList, MsgType.ABB, MsgDecodedEnum.result_reason, 0,
                    out QIMsgElement _, StInd, SpInd, false);
                if (abbpacket != null)
                {
                    // Narrowing the stop index here is what makes "requested packet, then ABB" the
                    // enforced order.
                    SpInd = abbpacket.iMsgInd;
                    if (msgDecodedEnum == MsgDecodedEnum.srq)
                    {
                        if (category != MsgCategory.Sent)
                            acpPkt = GetExpectedQIMessage(ExpPktList, reqMsgType, StInd, SpInd, false, category);
                        else
                            acpPkt = GetExpectedQIMessage(ExpPktList, reqMsgType, StInd, SpInd, false, MsgCategory.Sent);
                    }
                    else
                    {
                        acpPkt = ValidatePacket(ExpPktList, reqMsgType, msgDecodedEnum, ExpectedValue, testobj, StInd, SpInd, out _);
                    }

                    if (acpPkt != null)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        if (msgDecodedEnum == MsgDecodedEnum.srq)
                        {
                            UpdateTestResultswithMapping(testobj, acpPkt, $"{reqMsgType} {acpPkt.MsgDesc} Mesage found at {StaticHelpers.FormatTime(acpPkt.dStartTime, Units.MILLI)} " +
                                $"\n SRQ/en message found at {StaticHelpers.FormatTime(abbpacket.dStartTime, Units.MILLI)} ");
                        }
                        else
                        {
                            UpdateTestResultswithMapping(testobj, acpPkt, $"SRQ/en message found at {StaticHelpers.FormatTime(abbpacket.dStartTime, Units.MILLI)} ");
                        }
                        // A measurement stamped with the packet's start time is added only when a
                        // measurement list is supplied.
                        m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(measurement_msg, acpPkt.dStartTime, 0, Measurement_Unit.undefined, Measurement_Unit_Prefix.None));
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc($"[FAIL] PRx sent SRQ/en packet before sending {reqMsgType} packet", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.INCOMP);
                    testobj.UpdateTestDesc($"[INC] PRx failed to send SRQ/en packet", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex);
            }

            return acpPkt;
        }

        /// <summary>
        /// Runs three steps in order, passing stIndex by ref so each step searches after the
        /// previous find. First an XID packet with the restricted bit expected at 0, then entry to
        /// the PT phase, then control stabilization, which records onto stable_itest. The return
        /// value comes from the first two steps only; the stabilization outcome does not change it.
        /// </summary>
        public bool Phy_TC_ValidateStep3_191_192(int stIndex, int stop_index, QIvalidationhelper qIPktData, QITestResult XidTest, QITestResult PtPhaseTest, QITestResult stable_itest)
        {
            bool bretVal = false;
            try
            {
                //validate XID packet
                bretVal = PhyTC_ValidateMPPXIDPacket(qIPktData, XidTest, ref stIndex, stop_index, 0);
                if (bretVal)
                {
                    //Capture PT_PHASE
                    bretVal = PhyTC_ValidatePRxEntersPTPhase(qIPktData, PtPhaseTest, ref stIndex, stop_index);
                    if (bretVal)
                    {
                        VerifyControlStatbilizes(stIndex, qIPktData.allmgs, stable_itest, out _, stop_index, -1, true);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex);
            }
            return bretVal;
        }
        /// <summary>
        /// A sent CE packet found from startIndex counts as proceeding to restricted power transfer
        /// and fails the test. That search is given -1 instead of spInd as its stop index. Only
        /// when no CE packet is found does VerifyPRxPTPhase decide the result and supply the new
        /// start index.
        /// </summary>
        public bool PhyTC_ValidatePRxEntersPTPhase(QIvalidationhelper QiPktData, QITestResult itest2, ref int startIndex, int spInd)
        {
            bool retVal = false;
            try
            {
                QIMsg CEPkt = GetExpectedQIMessage(QiPktData.allmgs, MsgType.Control_Error, startIndex, -1, false, MsgCategory.Sent);
                if (CEPkt == null)
                {
                    (retVal, startIndex) = VerifyPRxPTPhase(QiPktData, itest2, startIndex, spInd, true);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    UpdateTestResultswithMapping(itest2, CEPkt, $"[FAIL] PRx proceeds to Restricted Power Transfer " +
                        $"\n CE packet found at {StaticHelpers.FormatTime(CEPkt.dStartTime, Units.MILLI)}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex);
            }
            return retVal;
        }

        /// <summary>
        /// Looks for an XID_002_0 packet with an MPP_Restricted element and passes only when the
        /// decoded value equals RestrictedBit. startIndex advances only on a pass. A found packet
        /// with a missing or different element gives INCOMP without moving the index. The support
        /// text comes from the expected RestrictedBit, not from the decoded value.
        /// </summary>
        public bool PhyTC_ValidateMPPXIDPacket(QIvalidationhelper QiPktData, QITestResult itest, ref int startIndex, int spIndex, int RestrictedBit = 0)
        {
            bool bRetVal = false;
            try
            {
                QIMsg XidPacket = GetExpectedQIMessage(QiPktData.allmgs, MsgType.XID_002_0, MsgDecodedEnum.MPP_Restricted, out QIMsgElement xidpkt_mpp, startIndex, spIndex, true);
                if (XidPacket != null)
                {                  
                    string stimestamp = $"XID packet found at {UnitFormatter.FormatValue(XidPacket.dStartTime, Measurement_Unit.Second)}";
                    string strRes = string.Empty;
                    if (xidpkt_mpp != null && xidpkt_mpp.DecodedVal == RestrictedBit)
                    {
                        startIndex = XidPacket.iMsgInd;
                        itest.UpdateTestResult(TestResult.PASS);
                        bRetVal = true;
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.INCOMP);
                    }
                    strRes = RestrictedBit == 0 ? "PRx doesn't support MPP Restricted mode" : "PRx supports MPP Restricted mode";
                    strRes = strRes + "\n" + stimestamp;
                    UpdateTestResultswithMapping(itest, XidPacket, strRes);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMP);
                    itest.UpdateTestDesc("[INC] PRx failed to send XID Packet", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Picks the magnitude or phase channel as the reference. The message eye amplitude is
        /// multiplied by 1000 and must reach 300, the phase amplitude is used unscaled and must
        /// reach 3, and SNR ties go to magnitude. If both depths pass or only phase passes, the SNR
        /// comparison decides; if only magnitude passes, magnitude wins. If neither passes, it
        /// returns false and leaves selectedRef unchanged. Example: amplitude 0.35 gives 350 mV,
        /// and phase 2.5 fails its limit, so magnitude is chosen.
        /// </summary>
        public bool UpdateSelectedRef(EyeSignalDataASK msgdata, EyeSignalDataASK phasedata, QITestResult itest, ref MeasurementChannels selectedRef)
        {
            bool retVal = false;
            try
            {
                double msgMagntDepth = msgdata.VerticalEyeMeas.EyeAmplitude * 1000;
                double phaseMagntDepth = phasedata.VerticalEyeMeas.EyeAmplitude;
                double phaseMagntSNR = phasedata.VerticalEyeMeas.SNR;
                double msgMagntSNR = msgdata.VerticalEyeMeas.SNR;


                //MessageEyeDepth>300mV and ModulationEyeDepth>3mV and MessageSNR is better than ModulationSNR
                itest.UpdateTestDesc($"Magnitude Depth: {msgMagntDepth}mV \n Magnitude SNR: {msgMagntSNR} \n" +
                    $"Phase Depth: {phaseMagntDepth} \n Phase SNR: {phaseMagntSNR}", -1);

                bool msgMagntVal = false, phaseMagntVal = false, msgMagntSNRVal = false;

                if (msgMagntDepth >= 300)
                    msgMagntVal = true;
                if (phaseMagntDepth >= 3)
                    phaseMagntVal = true;
                if (msgMagntSNR >= phaseMagntSNR)
                    msgMagntSNRVal = true;

                if ((msgMagntVal && phaseMagntVal && msgMagntSNRVal) || (msgMagntVal && !phaseMagntVal) || (!msgMagntVal && phaseMagntVal && msgMagntSNRVal))
                {
                    selectedRef = MeasurementChannels.MPP_TPT_MAGNITUDE;
                    retVal = true;
                }
                else if ((msgMagntVal && phaseMagntVal && !msgMagntSNRVal) || (!msgMagntVal && phaseMagntVal) || (!msgMagntVal && phaseMagntVal && !msgMagntSNRVal))
                {
                    selectedRef = MeasurementChannels.MPP_TPT_PHASE;
                    retVal = true;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex);
            }
            return retVal;
        }

        /// <summary>
        /// Fetches valid samples on the given channel between the packet's start and stop ticks.
        /// The label built from the packet's short form and index names the output when writeToCSV
        /// is set. Non-empty data is decoded with limits that switch on whether the channel is
        /// magnitude. Empty or missing data marks INCOMP, logs the tick range and returns null;
        /// null is also returned after an exception.
        /// </summary>
        public EyeSignalDataASK EyeMeasurements(MeasurementChannels measurementCh, QIMsg qIMsg, bool writeToCSV ,
            out bool isDatafnd, QITestResult itest)
        {
            isDatafnd = false;
            EyeSignalDataASK EyeSignalData = null;
            try
            {
                EyeDataCheck eyeDataCheck = new EyeDataCheck();
                List<double> EyeRawData = FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.GetAllMPPTPTDMA3ValidSamples((int)measurementCh,
                    qIMsg.dStartTick, qIMsg.dStopTick, $"{EnumHelper.GetPacketShortForm(qIMsg.msgType)}" +
                    $"_{qIMsg.iMsgInd}", writeToCSV);
                if (EyeRawData != null && EyeRawData.Count > 0)
                {
                    isDatafnd = true;
                    EyeResultsLimits eyeResultsLimits = new EyeResultsLimits(300, 19, measurementCh == MeasurementChannels.MPP_TPT_MAGNITUDE);
                    EyeSignalData = eyeDataCheck.DecodeEyeData(EyeRawData, $"_{measurementCh}_{qIMsg.msgType}_Msg_{qIMsg.iMsgInd}", eyeResultsLimits);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMP);
                    itest.UpdateTestDesc($"{measurementCh} data not found", -1);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, $"{measurementCh} Data not found for {qIMsg.msgType} with " +
                        $"Start Tick: {qIMsg.dStartTick} and Stop Tick: {qIMsg.dStopTick}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex);
            }
            return EyeSignalData;
        }
        /// <summary>
        /// The test is marked PASS before the check, so the condition's outcome shows only in the
        /// description and in Npass. Callers count passing packets across calls through the ref
        /// counter. Worked value: ΔVI 1.0 and ΔVQ 0.9 give 0.839 × 1.0 ≤ 0.9, so Npass goes up by
        /// one; with ΔVQ 0.8 it does not.
        /// </summary>
        public void PhyConstellationAngleMeasure(QITestResult itest, ConstellationMeasurementData IQData, ref int Npass)
        {
            try
            {
                itest.UpdateTestResult(TestResult.PASS);
                //(1)tan(π/180*40)︿=0.839078
                double angleInRadian = (Math.PI / 180) * 40;
                // Absolute differences of the high and low histogram means make the check
                // independent of which cluster is higher on each axis.
                double ΔVI = Math.Abs(IQData.HistoHighIMean - IQData.HistoLowIMean), ΔVQ = Math.Abs(IQData.HistoHighQMean - IQData.HistoLowQMean);
                double dTan_40 = Math.Tan(angleInRadian);
                string strChkRes = $"ΔVI: {ΔVI}, ΔVQ: {ΔVQ}, tan40: {dTan_40} \n";
                if (dTan_40 * ΔVI <= ΔVQ)
                {
                    Npass++;
                    strChkRes = strChkRes + "[PASS] Condition satisfied [tan(40) * ΔVI <= ΔVQ]";
                }
                else
                    strChkRes = strChkRes + "[FAIL] Condition not satisifed [tan(40) * ΔVI <= ΔVQ]";

                itest.UpdateTestDesc(strChkRes, -1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex);
            }
        }

        public ConstellationMeasurementData ConstellationMeasurements( QIMsg qIMsg, bool writeToCSV ,
            out bool isDatafnd, QITestResult itest,EyeSignalDataASK referenceData)
        {
            isDatafnd = false;
            ConstellationMeasurementData IQData = null;
            try
            {
                EyeDataCheck eyeDataCheck = new EyeDataCheck();
                List<double> IData = FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.GetAllMPPTPTDMA3ValidSamples((int)MeasurementChannels.MPP_TPT_I,
                    qIMsg.dStartTick, qIMsg.dStopTick, $"{qIMsg.msgType}" +
                    $"_{qIMsg.iMsgInd}", writeToCSV);
                List<double> QData = FWAppObj.FWHost.RTDataManager.MPPTPTDMA3Decoder.GetAllMPPTPTDMA3ValidSamples((int)MeasurementChannels.MPP_TPT_Q,
                    qIMsg.dStartTick, qIMsg.dStopTick, $"{qIMsg.msgType}" +
                    $"_{qIMsg.iMsgInd}", writeToCSV);
                
                // Both signals are loaded into the generator before the emptiness check, so the
                // generator's inputs are set even when decoding is skipped.
                eyeDataCheck.ConstellationGenerator.RealIData.ReadSignal(IData);
                eyeDataCheck.ConstellationGenerator.RealQData.ReadSignal(QData);

                if (IData != null && IData.Count > 0 && QData != null && QData.Count > 0)
                {
                    IQData = eyeDataCheck.ConstellationGenerator.DecodeConstellationData(ref isDatafnd, referenceData ,
                        $"_IQ_{EnumHelper.GetPacketShortForm(qIMsg.msgType)}_Msg_{qIMsg.iMsgInd}");
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMP);
                    itest.UpdateTestDesc("[INC]Couldn't capture Real I or Real Q Channel data", -1);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, $"Ethier I or Q Channel data was not found for {qIMsg.msgType} with " +
                        $"Start Tick: {qIMsg.dStartTick} and Stop Tick: {qIMsg.dStopTick}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorInfo, System.Reflection.MethodBase.GetCurrentMethod().Name +
                    ex);
            }
            return IQData;
        }
    }
}
