/*
 * Grades Qi protocol captures against expected behaviour and writes verdicts and descriptions into
 * QITestResult objects. Get Request responses are checked against a message type picked from the
 * parameter value, with a fallback that consults the ESDF PTx_Support list. Power-transfer phases,
 * power-stabilisation assertions and PLA_2 throttling are judged from rectified-voltage, power and
 * measurement-channel readings taken in timed windows around packets. Helpers collect
 * request/response packets between message indices or times, and operator dialogs guide the
 * thermal setup. The class holds no state of its own here; results flow through the itest objects
 * and the shared message and assertion lists.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using TelbeTix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PelvoTec;
using WelriNo;

namespace QiDataModelTPR
{
    public partial class MPP_Helper
    {
        
        /// <summary>
        /// Grades one Get Request. A null request gives INCONCLUSIVE. Otherwise the decoded
        /// response is compared with the type that retMssgBasedOnParamValue picks for paramvalue. A
        /// match passes, or goes through Verify_tResponse_timeout when verifyTresponseTimeout is
        /// set. For example, paramvalue 4 expects GPP. If PtxDataNotAvailableAccepted is set and 4
        /// is absent from the ESDF PTx_Support list, a Power_Transmitter_Data_Not_Available reply
        /// also passes. Every other outcome is FAIL, or INCONCLUSIVE when
        /// noresponseResultInconclusive is set.
        /// </summary>
        public void verifyResponseGetRequest(QITestResult itest, QIPhaseControl qIPhase_360Negphase, QIMsg msgGetReq, int paramvalue, List<Measurement> m_MeasurementObj = null, bool verifyTresponseTimeout = false,
            bool PtxDataNotAvailableAccepted = false, bool noresponseResultInconclusive = false)
        {
            if (msgGetReq != null)
            {
                // Only msgType of this placeholder is used. An unmapped parameter yields
                // Unknown_Message, so a real response normally cannot match it.
                QIMsg expected_resp_paramValue = retMssgBasedOnParamValue(paramvalue);
                
                // The response is looked up from the request through its ResponsePacket_0x08FA
                // decoded element, searching only the messages of the given phase.
                var response = GetQImessageResponse(qIPhase_360Negphase.qIMsgs, msgGetReq, MsgDecodedEnum.ResponsePacket_0x08FA);
                if (response != null && response.msgType == expected_resp_paramValue.msgType)
                {
                    // With the timeout check enabled, the verdict is left to
                    // Verify_tResponse_timeout and no PASS is written here.
                    if(verifyTresponseTimeout)
                        Verify_tResponse_timeout(qIPhase_360Negphase.qIMsgs, itest, msgGetReq, MsgDecodedEnum.StartTime_31, m_MeasurementObj, $"as G{paramvalue.ToString()}");
                    else
                    {
                        itest.UpdateTestResult(TestResult.PASS);
                        UpdateTestResultswithMapping(itest, response, $"Response message found for Get Request with parameter value {paramvalue} at {StaticHelpers.FormatTime(response.dStartTime, Units.SECONDS)}");
                    }
                }
                else
                {
                    
                    // The Data_Not_Available fallback applies only when the caller allows it and
                    // the parameter is not declared as supported. A supported parameter that
                    // answers with Data_Not_Available therefore fails.
                    if (PtxDataNotAvailableAccepted && !GetRequestPTxParameterSupportContains(paramvalue))
                    {
                        if (response != null && response.msgType == MsgType.Power_Transmitter_Data_Not_Available)
                        {
                            if(verifyTresponseTimeout)
                                Verify_tResponse_timeout(qIPhase_360Negphase.qIMsgs, itest, msgGetReq, MsgDecodedEnum.StartTime_31, m_MeasurementObj, $"as G{paramvalue.ToString()}");
                            else
                            {
                                itest.UpdateTestResult(TestResult.PASS);
                                UpdateTestResultswithMapping(itest, response, "Power_Transmitter_Data_Not_Available response message found for Get Request at " + StaticHelpers.FormatTime(response.dStartTime, Units.SECONDS));
                            }
                        }
                        else
                        {
                            // A missing response and a response of the wrong type produce the same
                            // verdict and the same "not found" text, mapped to the request packet.
                            itest.UpdateTestResult(noresponseResultInconclusive ? TestResult.INCONCLUSIVE : TestResult.FAIL);
                            UpdateTestResultswithMapping(itest, msgGetReq, $"Response message for Get Request with parameter value {paramvalue} was not found");
                        }

                    }
                    else
                    {
                        itest.UpdateTestResult(noresponseResultInconclusive ? TestResult.INCONCLUSIVE : TestResult.FAIL);
                        UpdateTestResultswithMapping(itest, msgGetReq, $"Response message for Get Request with parameter value {paramvalue} was not found");
                    }
                }
            }
            else
            {
                // No request in the sequence means the condition could not be exercised, so the
                // result is INCONCLUSIVE rather than FAIL.
                itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest.UpdateTestDesc($"Get Request with parameter value {paramvalue} was not found in protocol sequence, Verify setup and rerun");
            }

            verifyTresponseTimeout = false;
              
        }
        /// <summary>
        /// Maps a Get Request parameter value to a fresh QIMsg carrying only the expected response
        /// type. Values 0 and 2 to 7 and 9 are mapped. Any other value, such as 1, 8 or a negative
        /// number, gives Unknown_Message.
        /// </summary>
        public QIMsg retMssgBasedOnParamValue(int paramValue)
        {
            QIMsg retVal = new QIMsg();
            switch (paramValue)
            {
                case 0:
                    retVal.msgType = MsgType.Function_Support;               
                    break;
                case 2:
                    retVal.msgType = MsgType.Firmware_Revision;                
                    break;
                case 3:
                    retVal.msgType = MsgType.Firmware_Checksum;                
                    break;
                case 4:
                    retVal.msgType = MsgType.GPP;                
                    break;
                case 5:
                    retVal.msgType = MsgType.COEX;              
                    break;
                case 6:
                    retVal.msgType = MsgType.PTX_Identification;                
                    break;
                case 7:
                    retVal.msgType = MsgType.PTX_Model_Info;                
                    break;
                case 9:
                    retVal.msgType = MsgType.Renegotiate;                
                    break;
                default:
                    retVal.msgType = MsgType.Unknown_Message;                
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Returns true if any PTx_Support entry in the ESDF configuration starts with paramvalue
        /// before its first '-'. Entries whose leading part is not an integer are skipped.
        /// </summary>
        private bool GetRequestPTxParameterSupportContains(int paramvalue)
        {            
            try
            {                
                List<string> lstPTxSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.PTx_Support);
                foreach (string element in lstPTxSupport)
                {
                    string[] parts = element.Split('-');                    
                    if (parts.Length > 0)
                    {
                        // The text before the first '-' is trimmed and parsed. A hypothetical
                        // entry "5 - x" parses to 5 and matches paramvalue 5. An entry with no
                        // dash is parsed whole.
                        if (int.TryParse(parts[0].Trim(), out int value))
                        {                            
                            if (value == paramvalue)
                            {                                
                                return true; // If any match, return true
                            }
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                // Any exception from the configuration lookup or the loop is logged and the method
                // falls through to false, so callers see "not supported".
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"An error occurred: {ex.Message}");
            }            
            return false; // If no matches found, return false
        }

        /// <summary>
        /// Returns the pair (extended version, MPP version). The first value is 2 in every case.
        /// The second is 1 for MPPLG, EPPLG and MPPHSELG and 0 for BPPLG and any other mode.
        /// </summary>
        public (byte, byte) GetAPPModeVersion()
        {
            byte appversion = 0; //extended
            byte mppversion = 0; //baseline

            switch (QIHelper.QIAppmode)
            {
                case QIAppMode.BPPLG:
                    appversion = 2; // Ext
                    mppversion = 0;//BASELINE
                    break;
                case QIAppMode.MPPLG:
                    appversion = 2; // Ext
                    mppversion = 1; //FULL
                    break;
                case QIAppMode.EPPLG:
                case QIAppMode.MPPHSELG:
                    appversion = 2; // Ext
                    mppversion = 1;//FULL
                    break;
                default:
                    appversion = 2; // Ext
                    mppversion = 0;//BASELINE
                    break;
            }
            return (appversion, mppversion);
        }

        /// <summary>
        /// Adds each sub-result to the main result in list order, always passing true as the second
        /// argument. An empty list leaves mainTestRes unchanged.
        /// </summary>
        public void UpdateMainTestRes(QITestResult mainTestRes, List<QITestResult> lstTestRes)
        {
            foreach (QITestResult lst in lstTestRes)
            {
                mainTestRes.AddTest(lst, true);
            }
        }

        /// <summary>
        /// For each PLA_2 packet, reads stable values in two windows after its stop time and keeps
        /// packets whose power rose by at most 0.05. Kept packets become ThrottleData entries. The
        /// returned count always equals throttleData.Count, and an empty input returns 0 with an
        /// empty list.
        /// </summary>
        public int PLA_2_Throttling(List<QIMsg> msgPLA_2Packets, out List<ThrottleData> throttleData, bool LogVrectDropData = false)
        {
            throttleData = new List<ThrottleData>();
            int countCovergedPT = 0;
            double vrect1 = 0;
            double vrect2 = 0;
            double Rp1 = 0, Rp2 = 0, Power1 = 0, Power2= 0;          
            double MaxValue = 0.05;

            for (int i = 0; i < msgPLA_2Packets.Count; i++)
            {
                var PLA_2_Pkt = msgPLA_2Packets[i];

                // The timing is fixed, so each packet is sampled at the same two offsets (0.015
                // and 0.04) with the same 0.004 window, both measured from the packet's stop time.
                getThrottleMeasuringTiming(out double th1Offset, out double th2Offset, out double timeDuration);
                GetStableRectifiedValuesForPacket(PLA_2_Pkt.dStopTime, th1Offset, timeDuration, out vrect1, out Rp1, out Power1);
                GetStableRectifiedValuesForPacket(PLA_2_Pkt.dStopTime, th2Offset, timeDuration, out vrect2, out Rp2, out Power2);
                
                // Example: Power1 5.00 and Power2 5.03 give a difference of 0.03, so the packet
                // counts. Power2 5.10 gives 0.10, so it does not. Any drop in power, where the
                // difference is negative, always counts.
                if ((Power2 - Power1) <= MaxValue)
                {
                    ThrottleData th = new ThrottleData(PLA_2_Pkt, PLA_2_Pkt.dStopTime, PLA_2_Pkt.dStopTime, vrect1, Rp1, Power1, PLA_2_Pkt.dStopTime, PLA_2_Pkt.dStopTime, vrect2, Rp2, Power2, this);
                    throttleData.Add(th);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"PLA_2 Power1 {Power1.ToString("0.####")}W, PLA_2 Power2 {Power2.ToString("0.####")}W, PLA_2 pkt time - {PLA_2_Pkt.dStopTime}");

                    if (LogVrectDropData)
                    { 
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"PLA_2 volt_1 {vrect1.ToString("0.####")}V, PLA_2 volt_2 {vrect2.ToString("0.####")}W, PLA_2 pkt time - {PLA_2_Pkt.dStopTime}");
                    }
                    
                    countCovergedPT++;
                }
            }
            // The count includes only packets that met the threshold; other packets leave no entry
            // in throttleData.
            return countCovergedPT;
        }

        /// <summary>
        /// Supplies constant sampling offsets for PLA_2_Throttling. The second window starts 0.025
        /// after the first, and both use a 0.004 duration in the same units as packet times.
        /// </summary>
        public void getThrottleMeasuringTiming(out double addOnTime1, out double addOnTime2, out double duration)
        {
            addOnTime1 = 0.015;
            addOnTime2 = 0.04;
            duration = 0.004;
           
        }

        /// <summary>
        /// Finds the Power transfer Phase that contains ExcptedMsgType and returns it, or null. A
        /// PASS with a mapping to the phase's first message is written only when
        /// isUpdateItestForPass is set. A missing phase is always written as INCONCLUSIVE.
        /// </summary>
        public QIPhaseControl verify360PTPhase(QITestResult itest, QIvalidationhelper QiPktData, bool isUpdateItestForPass = false, MsgType ExcptedMsgType = MsgType.MPHS_End)
        {
            QIPhaseControl expectedPT = null;
            try
            {
                QIPhaseControl tempExpectedPT = null;
                expectedPT = GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, ExcptedMsgType);
                // The second lookup with MPHS_End serves only to choose the description. If a
                // phase is found that way, the phase exists but lacks the requested message type.
                if (expectedPT == null && ExcptedMsgType != MsgType.MPHS_End)
                    tempExpectedPT = GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MPHS_End);

                if (expectedPT != null)
                {
                    if (isUpdateItestForPass)
                    {
                        UpdateTestResultswithMapping(itest, expectedPT.qIMsgs.FirstOrDefault(), $"Power transfer Phase was observed");
                        itest.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    // tempExpectedPT stays null when the first lookup used MPHS_End itself, so
                    // that case always reports that the phase was not found.
                    itest.UpdateTestDesc(tempExpectedPT == null ? "Power transfer Phase was not found." : $"{ExcptedMsgType} was not observed in Power transfer Phase" + "  Verify setup and rerun.");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"{ MethodBase.GetCurrentMethod().Name} : {ex.Message}");
            }
            // If an exception is thrown after the first lookup, whatever that lookup returned is
            // still handed back; the failure is only logged.
            return expectedPT;
        }

        /// <summary>
        /// Returns (stabilise sequence observed, stabilised, XCE packet). Assertions are narrowed
        /// to XCE_v_IDEAL and TestStop entries. The one at the 1-based position given by the
        /// xceIdealOrTimeoutSequence value decides the outcome. Measured values stay -1 when no
        /// packet is found. The grading is always delegated to updatePowerStabiliseData.
        /// </summary>
        public (bool, bool, QIMsg) PowerStabilisesOrNotInPhase(QITestResult itest, List<QIMsg> phaseMsgs, List<AssersionMsg> assersionMsgs, XceIdealOrTimeoutSequence xceIdealOrTimeoutSequence = XceIdealOrTimeoutSequence.XCEIdeal, bool isFail = false, ElectricalMetrics electricalMetrics = ElectricalMetrics.none, bool isUpdateItestForPass = false, bool isMappingReq = true)
        {
            (bool, bool, QIMsg) retVal = (false, false, null);//PowerSequenceObserved, IsStabilised, pkt
            double vrect = -1;
            double current = -1;
            double power = -1;
            double CDCdc = -1;
            double WPctr = -1;
            try
            {
                var assertionsMsgs = assersionMsgs.FindAll(x => x.msgType == MsgType.XCE_v_IDEAL || x.msgType == MsgType.TestStop);
                
                // The enum's integer value is used as a 1-based position. For example, a value of
                // 2 requires at least two matching assertions and picks the second one.
                if (assertionsMsgs?.Count >= (int)xceIdealOrTimeoutSequence)
                {
                    var assertMsg = assertionsMsgs[(int)xceIdealOrTimeoutSequence - 1];
                    // Stabilised is true only if the chosen assertion is XCE_v_IDEAL. A TestStop
                    // at that position means the sequence was seen but power did not stabilise.
                    retVal = (true, assertMsg.msgType == MsgType.XCE_v_IDEAL, Get_XCEpkt_before_xcevIdealAssertion(phaseMsgs, assertMsg));
                    if(retVal.Item3 != null )
                        GetStableRectifiedValues_during_XCE(retVal.Item3.dStartTime, out vrect, out current, out power, out CDCdc, out WPctr);
                }
                // This call also runs when too few assertions exist. The tuple then stays (false,
                // false, null), which lands in the Msg == null branch and yields FAIL or
                // INCONCLUSIVE.
                updatePowerStabiliseData(itest, retVal.Item1, retVal.Item2, retVal.Item3, isFail, vrect, current, power, electricalMetrics, isUpdateItestForPass, isMappingReq);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"{MethodBase.GetCurrentMethod().Name} : {ex.Message}");
            }
            return retVal;
        }

        /// <summary>
        /// Turns the stabilisation outcome into a verdict and description. Stabilised with a packet
        /// gives PASS, but only when isUpdateItestForPass is set. Not stabilised with a packet, or
        /// no packet at all, gives FAIL when isfail is set and INCONCLUSIVE otherwise.
        /// </summary>
        public void updatePowerStabiliseData(QITestResult itest, bool StabilizeSequenceObserved, bool isStabilized, QIMsg Msg, bool isfail = false,
            double vrect = -1, double current = -1, double power = -1, ElectricalMetrics electricalMetrics = ElectricalMetrics.none, bool isUpdateItestForPass = false, bool isMappingReq = true)
        {
            try
            {
                string testDesc = "";
                // The measured-value suffix is built from the electricalMetrics selection. All
                // appends voltage, current and power, while a single metric appends only its own
                // value.
                string appendItestDesc = electricalMetrics == ElectricalMetrics.none ? "" : $", when the";
                if (electricalMetrics == ElectricalMetrics.Vrect || electricalMetrics == ElectricalMetrics.All)
                    appendItestDesc += $"measured voltage is {vrect}V";
                if (electricalMetrics == ElectricalMetrics.Current || electricalMetrics == ElectricalMetrics.All)
                    appendItestDesc += $", measured current is {current}A, ";
                if (electricalMetrics == ElectricalMetrics.Power || electricalMetrics == ElectricalMetrics.All)
                    appendItestDesc += $", measured power is {power}W, ";

                TestResult testResult = TestResult.Undefined;
                // The branches are checked in order. A non-null Msg with StabilizeSequenceObserved
                // false matches none of them, so testResult remains Undefined.
                if (StabilizeSequenceObserved && isStabilized && Msg != null)
                {
                    if (isUpdateItestForPass)
                    {
                        testDesc = $"Power Stabilises at {Msg.dStartTime}{appendItestDesc}S";
                        testResult = TestResult.PASS;
                    }
                }
                else if (StabilizeSequenceObserved && !isStabilized && Msg != null)
                {
                    testDesc = $"Power does not Stabilise at {Msg.dStartTime}{appendItestDesc}S";
                    testResult = isfail ? TestResult.FAIL : TestResult.INCONCLUSIVE;
                }
                else if (Msg == null)
                {
                    testDesc = $"Power does not Stabilized";
                    testResult = isfail ? TestResult.FAIL : TestResult.INCONCLUSIVE;
                }
                
                // Nothing is written unless a verdict was chosen or a pass update was requested.
                // The description is mapped to Msg only when Msg exists and mapping is enabled;
                // otherwise it is set as plain text.
                if (isUpdateItestForPass || testResult != TestResult.Undefined)
                {
                    itest.UpdateTestResult(testResult);
                    if (Msg != null & isMappingReq)
                        UpdateTestResultswithMapping(itest, Msg, testDesc);
                    else
                        itest.UpdateTestDesc(testDesc);                    
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"{MethodBase.GetCurrentMethod().Name} : {ex.Message}");
            }

        }

        /// <summary>
        /// Collects packets of expectedMsgtype that lie strictly between startIndex and endIndex
        /// and have a response of responseMsgType, as found by getPTXResponsePattern. The request
        /// packets are returned, not the responses. On an empty qIMsgs the FirstOrDefault
        /// dereference throws, the catch logs it, and an empty list is returned.
        /// </summary>
        public List<QIMsg> TakeAllExpectedPacketsForExpectedResponse(List<QIMsg> qIMsgs, MsgType expectedMsgtype, MsgType responseMsgType, int startIndex = 0, int endIndex = 0, bool duringThrottling = false)
        {
            List<QIMsg> QIMsgs = new List<QIMsg>();
            try
            {
                // A start of zero or less means "from the first message". Because the filter uses
                // >, that first message itself is excluded.
                startIndex = startIndex <= 0 ? qIMsgs.FirstOrDefault().iMsgInd : startIndex;

                if(duringThrottling)
                {
                    // During throttling, the caller's endIndex is ignored. The range ends at the
                    // first renegotiation request after startIndex, or at the last message if
                    // there is none.
                    var measuringPkt = qIMsgs.Find(x => x.iMsgInd > startIndex && x.msgType == MsgType.Request_to_renegotiate_the_power_contract);
                    if (measuringPkt != null)
                        endIndex = measuringPkt.iMsgInd;
                    else 
                        endIndex = qIMsgs.LastOrDefault().iMsgInd;

                }
                else
                    endIndex = endIndex <= 0 ? qIMsgs.LastOrDefault().iMsgInd : endIndex;


                // Both bounds are exclusive. For example, startIndex 10 with a renegotiation
                // request at index 25 keeps matching packets with indices 11 to 24.
                var _qIMsgs = qIMsgs.FindAll(x => x.iMsgInd > startIndex && x.msgType == expectedMsgtype && x.iMsgInd < endIndex);
                for (int i = 0; i < _qIMsgs.Count; i++)
                {
                    // The response is only tested for existence, and the request packet is what
                    // gets added.
                    QIMsg ResponsePacket = getPTXResponsePattern(qIMsgs, _qIMsgs[i], responseMsgType);
                    if (ResponsePacket != null)
                        QIMsgs.Add(_qIMsgs[i]);                    
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"{MethodBase.GetCurrentMethod().Name} : {ex.Message}");
            }
            return QIMsgs;
        }

        /// <summary>
        /// Reads the LastRPUpdate and P_RECT_MAX_IN element values from an assertion. A null
        /// assertion or element, or any exception, leaves both outputs at 0.
        /// </summary>
        public void getOffsetValue(AssersionMsg assersion, out double rpOffset, out double pRectoffset)
        { 
            pRectoffset = 0;
            rpOffset = 0;
            try
            {                
                var RPOffsetate = assersion?.assertionMsgElements?.GetMsgElement(MsgDecodedEnum.LastRPUpdate_0x08CC);
                var P_RECT_MAX_INOffsetate = assersion?.assertionMsgElements?.GetMsgElement(MsgDecodedEnum.P_RECT_MAX_IN_0x08C5);

                // Both elements must be present. If only one is found, neither value is taken, so
                // the outputs are always both set or both 0.
                if (RPOffsetate != null && P_RECT_MAX_INOffsetate != null)
                {
                    rpOffset = RPOffsetate.ParamValue;
                    pRectoffset = P_RECT_MAX_INOffsetate.ParamValue;
                }                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"{MethodBase.GetCurrentMethod().Name} : {ex.Message}");
            }
        }

        /// <summary>
        /// Collects the responses, decoded through msgDecodeEnum, to packets of expectedMsgtype
        /// between the two indices, keeping those whose type is in responseMsgType. Unlike
        /// TakeAllExpectedPacketsForExpectedResponse, this returns response packets, not requests.
        /// </summary>
        public List<QIMsg> TakeAllExpectedresponseForExpectedPackets(List<QIMsg> qIMsgs, MsgType expectedMsgtype, List<MsgType> responseMsgType, 
            int startIndex = 0, int endIndex = 0, MsgDecodedEnum msgDecodeEnum = MsgDecodedEnum.ResponsePacket_0x08FA,
            bool isAfterOFFset = false, List<AssersionMsg> assersion = null, int expectedOffsetValue =0)
        {
            List<QIMsg> QIMsgs = new List<QIMsg>();
            try
            {                
                AssersionMsg mpp_Offset = null;
                if (isAfterOFFset && assersion != null)
                    mpp_Offset = assersion.Find(x => x.msgType == MsgType.Subscript_MPP_Offset_Values);

                startIndex = startIndex <= 0 ? qIMsgs.FirstOrDefault().iMsgInd : startIndex;
                endIndex = endIndex <= 0 ? qIMsgs.LastOrDefault().iMsgInd : endIndex;
                // When an MPP offset assertion was found, its message index replaces startIndex as
                // the exclusive lower bound; endIndex still applies.
                var _qIMsgs = qIMsgs.FindAll(x => x.iMsgInd > (mpp_Offset?.iMsgInd ?? startIndex) && x.msgType == expectedMsgtype && x.iMsgInd < endIndex);
                for (int i = 0; i < _qIMsgs.Count; i++)
                {
                    QIMsg ResponsePacket = GetQImessageResponse(qIMsgs, _qIMsgs[i], msgDecodeEnum);
                    // A null responseMsgType list makes Any throw. The catch logs it and returns
                    // whatever was collected before.
                    if (ResponsePacket != null && responseMsgType.Any(x => x == ResponsePacket.msgType))
                        QIMsgs.Add(ResponsePacket);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, $"{MethodBase.GetCurrentMethod().Name} : {ex.Message}");
            }
            return QIMsgs;
        }

        /// <summary>
        /// Shows the preparation dialog and then the channel-connection dialog. Returns true only
        /// if the second dialog returns OK; the first dialog's result is not checked. positions
        /// must have at least one element, because positions[0] is read outside any try.
        /// </summary>
        public bool Show25FOD_RFOIntitialPopUp(string[] positions)
        {
            string txt = "Before-Start Preparation Steps: \n\r1. Power off PTx \r\n2. Power on PTx with its surface clear from TPR or RFO#MPP ";

            FWAppObj.FWHost.ShowMessage(txt, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

            txt = "Please connect the Ambient temperature measuring probe to Channel-1 and FO[RFO#MPP" + positions[0] + "] to Channel-2 of Thermomux.";
            var ext = FWAppObj.FWHost.ShowMessage(txt, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

            if (ext == System.Windows.Forms.DialogResult.OK)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the result of the first dialog, the probe connection prompt. The two following
        /// prompts are shown regardless and their results are discarded.
        /// </summary>
        public System.Windows.Forms.DialogResult Show25FOD_PUCKIntitialPopUp()
        {
            var ext = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and Puck to Channel-2 of Thermomux.",
                FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);


            FWAppObj.FWHost.ShowMessage("Power off PTx",
                FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

            FWAppObj.FWHost.ShowMessage("Place the TPR#MPP-THERMAL-PUCK in between the PTxDUT and TPR#MPP4. Ensure the PTx makes direct contact with the flat glass side of the TPR#MPP-THERMAL-PUCK",
                FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

            return ext;
        }

        /// <summary>
        /// Builds a new list each call, in the order rectified voltage, current, Thermomux1,
        /// Thermomux2.
        /// </summary>
        public List<MeasurementChannels> AddRectifiedAndTempChannelList()
        {
            List<MeasurementChannels> TempVrect = new List<MeasurementChannels>();
            TempVrect.Add(MeasurementChannels.Rectified_Voltage);
            TempVrect.Add(MeasurementChannels.Current);
            TempVrect.Add(MeasurementChannels.Thermomux1);
            TempVrect.Add(MeasurementChannels.Thermomux2);
            return TempVrect;
        }

        /// <summary>
        /// Returns messages with type value 0x88 that start after the offset assertion. They are
        /// bounded by the first renegotiation request after that assertion, or left open-ended if
        /// none exists. A null or empty msgs list, or a null offset, gives an empty list.
        /// </summary>
        public List<QIMsg> getPLA2PacketDuringThrottling(List<QIMsg> msgs, AssersionMsg offset)
        {
            List<QIMsg> qIMsgs = new List<QIMsg>();
            if (msgs?.Count > 0 && offset != null)
            {
                // Bounds here are start times rather than message indices, and both comparisons
                // are strict.
                var renegotiate = msgs.Find(x => x.dStartTime > offset.dStartTime && x.msgType == MsgType.Request_to_renegotiate_the_power_contract);
                if (renegotiate != null)
                {
                    qIMsgs = msgs.FindAll(x => x.dStartTime > offset.dStartTime && x.dStartTime < renegotiate.dStartTime && (int)x.msgType == 0x88);

                }
                else
                {
                    qIMsgs = msgs.FindAll(x => x.dStartTime > offset.dStartTime && (int)x.msgType == 0x88);
                }
            }
            return qIMsgs;
        }

        /// <summary>
        /// Bounds are compared on start times, not indices. The TestStop bound is matched on
        /// testStatus and searched only from the lower bound onward, so a TestStop before the last
        /// Execution_Count is never used as the upper bound.
        /// </summary>
        public List<AssersionMsg> GetLastExecutionAssertions (List<AssersionMsg> assersion)
        {
            List<AssersionMsg> assersions = new List<AssersionMsg>();

                
            var executionCount = assersion.FindLast(x => x.msgType == MsgType.Execution_Count);
            var Tesstop = assersion.Find(x => x.testStatus == TestStatus.Test_Stop && x.dStartTime >= (executionCount?.dStartTime ?? assersion.FirstOrDefault().dStartTime));
            // Keeps assertions from the last Execution_Count to the first TestStop after it, inclusive;
            // either missing bound falls back to the first or last assertion, so the list must be
            // non-empty.
            assersions = assersion.FindAll(x => x.dStartTime >= (executionCount?.dStartTime ?? assersion.FirstOrDefault().dStartTime) && x.dStartTime <= (Tesstop?.dStartTime ?? assersion.LastOrDefault().dStartTime));
            return assersions;
        }

        /// <summary>
        /// Returns all messages of every Ping phase that follows the last Power transfer Phase, in
        /// list order. Writes INCONCLUSIVE and returns an empty list when either part of that
        /// sequence is missing.
        /// </summary>
        public List<QIMsg> FilterMessagesAfterHPMRequest(QITestResult itest, List<QIPhaseControl> phases)
        {
            List<QIMsg> msgs = new List<QIMsg>();
            var PtPhase = phases.FindLast(x => x.PhaseType == Phase_Type.Power_transfer_Phase);

            if (PtPhase == null)
            {
                itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest.UpdateTestDesc("Power transfer phase not found.");
                return msgs;
            }
            else
            {
                // Phases are ordered by their index field. Ping phases before the last Power
                // transfer Phase are ignored, and several later Ping phases are concatenated.
                var phs = phases.Where(x => x.index > PtPhase.index && x.PhaseType == Phase_Type.Ping_Phase).ToList();

                if (phs?.Count == 0)
                {
                    itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest.UpdateTestDesc("128kHz Ping phase sequence was not found");
                    return msgs;
                }

                foreach (var phase in phs)
                    msgs.AddRange(phase.qIMsgs);
            }
            return msgs;
        }

        /// <summary>
        /// Scans the gap between each message and the next within every group from segeratePhases.
        /// Over each gap it takes the maximum of channel 2 and keeps the largest value seen with
        /// its message and window. The verdict is FAIL above 19 and PASS otherwise.
        /// </summary>
        public void validateVrectThroughout(QITestResult itest, List<QIMsg> mssgs)
        { 
            var measure = (msg: (QIMsg)null, maxVrect: 0.0, StartTime: 0.0, EndTime: 0.0);
            var phases = segeratePhases(mssgs);
            double startTime = 0.0;
            double endTime = 0.0;

            foreach (var msgs in phases)
            {
                for (int i = 0; i < msgs.Count; i++)
                {
                    // Messages with type value 0xFE1 open their gap at their start time; all
                    // others open it at their stop time.
                    if ((int)msgs[i].msgType == 0xFE1)
                        startTime = msgs[i].dStartTime;
                    else
                        startTime = msgs[i].dStopTime;


                    if ((i + 1) < msgs.Count)
                    {
                        endTime = msgs[i + 1].dStartTime;
                        // The duration is endTime minus startTime. The last message of each group
                        // has no following message, so no gap after it is measured.
                        FWAppObj.FWHost.RTDataManager.GetAverageValue(2, startTime, endTime - startTime, out double avg, out double max, out double min, out double variance);

                        if (max > measure.maxVrect)
                            measure = (msgs[i], max, startTime, endTime);
                    }
                }
            }

            // With no measured gap, or no positive maximum, maxVrect stays 0, so the result is
            // PASS with no mapped description. Example: a 19.2 maximum gives FAIL, while exactly
            // 19 gives PASS.
            itest.UpdateTestResult(measure.maxVrect > 19 ? TestResult.FAIL : TestResult.PASS);
            if (measure.msg != null)
                UpdateTestResultswithMapping(itest, measure.msg.GlobalPktIndex, measure.StartTime, measure.EndTime, "Measured maximum Vrect throughout the test is " + measure.maxVrect.ToString("##.###") + "V, Limit [<= 19V]");
        }
    }
}
