/*
 * Grades a wireless-power message capture for protocol-version test cases and writes PASS, FAIL or
 * NotTested into QITestResult objects through ObjComm.obj_MPPhelper. The checks cover the
 * responses to SRQ/PLA requests after the 360kHz negotiation phase, whether the tester ramps to
 * PRect_1 and PRect_2 and meets their power limits, the responses to SRQ/en requests, and whether
 * negotiation ended in a NAK. verify_TPR_Ramp_To_PRect_1 returns the data packet that
 * verify_PRect1_In_Limit then grades. Every method logs and swallows its own exceptions, so a test
 * result keeps whatever was last written to it. Version_selection_Data pairs major and minor
 * version bytes with ComparisonType values, which getLimitInString can turn into symbols.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.NegPhaseHelper
{
    /// <summary>
    /// Stateless apart from its two properties; ObjComm must be set before any method runs, since
    /// each one reaches its result writers through ObjComm.obj_MPPhelper.
    /// </summary>
    public class PROTOCOL_VERSION_Helper
    {
        #region
        //
        // Properties
        //

        public QI_TesterCommCfg ObjComm { get; set; }
        /// <summary>
        /// Of the methods here, only verifyExpectedResponseForAllExpectedPacket reads this
        /// property; the others that take a QiPktData parameter use the parameter, which hides it.
        /// </summary>
        public QIvalidationhelper QiPktData { get; set; }

        #endregion

        #region 
        //
        // Methods
        //

        /// <summary>
        /// Verify SRQ PLA pkt id
        /// </summary>
        public void verify_SRQ_PLA_ID_Response(QIvalidationhelper QiPktData, QITestResult itest1, QITestResult itest2, QIPhaseControl negPhase)
        {
            try
            {
                // Without a negotiation phase, both tests are marked NotTested in one call and no
                // packet search takes place.
                if (negPhase == null)
                {
                    ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(new List<QITestResult>() { itest1, itest2 }, TestResult.NotTested, "360kHz negotiation phase not observed");
                    return;
                }
                // Only messages indexed after the last message of the negotiation phase are
                // searched. The SRQ/PLA with Pla_ID 2 must draw an ACK (itest1), and the one with
                // Pla_ID 0 must draw a NAK (itest2). A phase with no messages makes LastOrDefault
                // return null; the resulting exception lands in the catch, and only the debug log
                // records it.
                List<QIMsg> SRQ_PLA_list = new List<QIMsg>();

                //next only after negotiaion phase
                SRQ_PLA_list = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > negPhase.qIMsgs.LastOrDefault().iMsgInd);

                //SRQ/PLA with id 2
                ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest1, SRQ_PLA_list, MsgType.SRQ_PLA, MsgDecodedEnum.Pla_ID, 2.0, MsgType.An_ACK, true, true, "", "");

                //SRQ/PLA with id 0
                ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest2, SRQ_PLA_list, MsgType.SRQ_PLA, MsgDecodedEnum.Pla_ID, 0, MsgType.An_NAK, true, true, "", "");
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and not rethrown, so callers cannot
                // tell that the check was cut short.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Grades PRect_2 against the potential-load power in the latest ECAP packet. The first
        /// An_DATA packet after the SRQ/PLA that the stabilisation helper returns is taken as the
        /// PRect_2 report.
        /// </summary>
        public void verify_PRect2_In_Limit(QIvalidationhelper QiPktData, QITestResult itest, QIPhaseControl negPhase, TestCaseDetails testCase)
        {
            // The stabilisation helper runs with the timeout sequence, and it runs before the
            // negotiation-phase check, so it sees itest even when the phase is missing.
            try
            {
                //verify power is stabilized or not
                (bool isPowerStabilized, bool isPowerStaBlz, QIMsg id2SRQ_PLA) ObjPSB = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(itest, QiPktData.qIMsgs, QiPktData.FWassersionMsgs, XceIdealOrTimeoutSequence.TimeoutSequence, false, ElectricalMetrics.none, false, true);

                // Only isPowerStaBlz from the tuple is consulted. When it is false, nothing
                // further is written to itest here; any result then comes from the helper, which
                // received itest.
                if (negPhase == null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.NotTested, "360kHz negotiation phase not observed");
                }
                else
                {
                    //verify power ramp up is not happened
                    if (ObjPSB.isPowerStaBlz)
                    {
                        //verify the Prect_2 power packet
                        QIMsg Prect_2 = QiPktData.qIMsgs.Find(x => x.iMsgInd > ObjPSB.id2SRQ_PLA.iMsgInd && x.msgType == MsgType.An_DATA);

                        // MODECAP is only checked for presence, and the first one in the capture
                        // counts. ECAP is the last Extended_Power_Receiver_Capabilities packet, so
                        // a later capability report replaces an earlier one.
                        QIMsg MODECAP = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.An_MODECAP);
                        QIMsg ECAP = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.Extended_Power_Receiver_Capabilities);
                       
                        // Order of the outcomes: a missing MODECAP or a missing ECAP gives
                        // NotTested, a missing PRect_2 gives FAIL mapped to the SRQ/PLA, and only
                        // when all three are present is the power compared.
                        if (MODECAP == null)
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.NotTested, "MODECAP packet not found");
                        else if (ECAP == null)
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.NotTested, "ECAP packet not found");
                        else if (Prect_2 == null)
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "TPR not able to ramp up to PRect_2", ObjPSB.id2SRQ_PLA);
                        else
                        {
                            // RP from the data packet is the reported PRect_2; PL_PWR from ECAP is
                            // the potential-load power it is compared with.
                            double Prect_2Value = Prect_2.iMsgElements.GetMsgElement(MsgDecodedEnum.RP).DecodedVal;
                            double CapPower = ECAP.iMsgElements.GetMsgElement(MsgDecodedEnum.PL_PWR).DecodedVal;

                            string Limit = ", Limit[Prect_2 ≥ PTx-DUT ECAP [PotentialLoad Power]- 2%]";

                            // The tolerance argument is 2, matching the 2% in the limit text. Only
                            // min is used for the decision, and max is discarded.
                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(CapPower, 2, out double min, out double max);

                            // The comparison is inclusive: a value exactly equal to min passes.
                            // PASS and FAIL carry the same description and are both mapped to the
                            // PRect_2 packet.
                            if (Prect_2Value >= min)
                                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.PASS, "Prect_2 : " + StaticHelpers.FormatPower(Prect_2Value) + ", ECAP [PotentialLoad Power] : " + StaticHelpers.FormatPower(CapPower) + Limit, Prect_2);
                            else
                                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "Prect_2 : " + StaticHelpers.FormatPower(Prect_2Value) + ", ECAP [PotentialLoad Power] : " + StaticHelpers.FormatPower(CapPower) + Limit, Prect_2);

                            // Add the measurement results                       
                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Prect2, Prect_2.dStartTime.ToString(), Prect_2Value, Measurement_Unit.WATTAGE, Measurement_Unit_Prefix.milli));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        
        /// <summary>
        /// Picks the potential-load power option that matches the active mode reported in the mode
        /// capability packet. Null inputs, an unknown mode or an exception all return ("", 0), so a
        /// caller cannot tell a failure from a true zero.
        /// </summary>
        public (string ModeString, double PLPowerValue) getPotentialLoadPowerBasedOnActiveMode(QIMsg ModeCAP, QIMsg ModeXCAP)
        {
            (string ModeString, double PLPowerValue) result = ("", 0);
            try
            {
                if (ModeCAP != null && ModeXCAP != null)
                {
                    // DecodedVal is cast to byte, which drops any fractional part; for example,
                    // 2.0 becomes 2, which selects "LPM" with the CADECAP_MOD2_OPTION value.
                    byte ActiveMode = (byte)ModeCAP.iMsgElements.GetMsgElement(MsgDecodedEnum.VALUE_1).DecodedVal;

                    // Modes 0 to 3 map to CPM, NPM, LPM and HPM, each reading its own CADECAP
                    // option element; any other value leaves the default result.
                    if (ActiveMode == 0)
                        result = ("CPM", ModeXCAP.iMsgElements.GetMsgElement(MsgDecodedEnum.CADECAP_MOD0_OPTION).DecodedVal);
                    else if (ActiveMode == 1)
                        result = ("NPM", ModeXCAP.iMsgElements.GetMsgElement(MsgDecodedEnum.CADECAP_MOD1_OPTION).DecodedVal);
                    else if (ActiveMode == 2)
                        result = ("LPM", ModeXCAP.iMsgElements.GetMsgElement(MsgDecodedEnum.CADECAP_MOD2_OPTION).DecodedVal);
                    else if (ActiveMode == 3)
                        result = ("HPM", ModeXCAP.iMsgElements.GetMsgElement(MsgDecodedEnum.CADECAP_MOD3_OPTION).DecodedVal);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Grades the packet returned by verify_TPR_Ramp_To_PRect_1. A null packet means the ramp
        /// was not seen and is recorded as FAIL.
        /// </summary>
        public void verify_PRect1_In_Limit(QIMsg pla_2, QITestResult itest, TestCaseDetails testCase)
        {
            try
            {
                if (pla_2 == null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.FAIL, "TPR not able to ramp up to Prect_1");
                    return;
                }

                string Limit = ", Limit[Prect_1 ≥ 14.7W]";
                double Prect_1Value = pla_2.iMsgElements.GetMsgElement(MsgDecodedEnum.RP).DecodedVal;

                // The threshold is a fixed 14.7 and inclusive, so an RP of 14.7 passes and 14.69
                // fails.
                if (Prect_1Value >= 14.7)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.PASS, "Prect_1: " + StaticHelpers.FormatPower(Prect_1Value) + Limit, pla_2);
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "Prect_1: " + StaticHelpers.FormatPower(Prect_1Value) + Limit, pla_2);

                // The measurement is recorded whether the check passed or failed, using the packet
                // start time and the raw RP value.
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Prect1, pla_2.dStartTime.ToString(), Prect_1Value, Measurement_Unit.WATTAGE, Measurement_Unit_Prefix.milli));

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Finds the first An_DATA packet after the SRQ/PLA that the stabilisation helper reports,
        /// using the ideal sequence, and returns it for verify_PRect1_In_Limit. It returns null
        /// when power never stabilises, when no such packet follows, or after an exception.
        /// </summary>
        public QIMsg verify_TPR_Ramp_To_PRect_1(QIvalidationhelper QiPktData, QITestResult itest)
        {
            QIMsg pla_2 = null;
            try
            {
                //verify power is stabilized or not
                (bool isPowerStabilized, bool isPowerStaBlz, QIMsg id2SRQ_PLA) ObjPSB = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(itest, QiPktData.qIMsgs, QiPktData.FWassersionMsgs, XceIdealOrTimeoutSequence.IdealSequence, false, ElectricalMetrics.none, false, true);

                // When isPowerStaBlz is false, pla_2 stays null and this method writes no result;
                // the helper was given itest.
                if (ObjPSB.isPowerStaBlz)
                {
                    pla_2 = QiPktData.qIMsgs.Find(x => x.iMsgInd > ObjPSB.id2SRQ_PLA.iMsgInd && x.msgType == MsgType.An_DATA);

                    // A missing data packet is mapped to the SRQ/PLA request, so the report points
                    // at where the ramp was expected.
                    if (pla_2 == null)
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "TPR not able to ramp up to PRect_1", ObjPSB.id2SRQ_PLA);
                    else
                    {
                        double pla_2value = pla_2.iMsgElements.GetMsgElement(MsgDecodedEnum.RP).DecodedVal;

                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.PASS, "TPR able to ramp up to PRect_1 : " + StaticHelpers.FormatPower(pla_2value), pla_2);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            return pla_2;
        }

        /// <summary>
        /// Walks every matching request in the QiPktData property's messages, not in the qIMsgs
        /// parameter, and checks each request's response against expectedResponse. The first
        /// missing or unexpected response gives FAIL and stops the walk.
        /// </summary>
        public void verifyExpectedResponseForAllExpectedPacket(List<QIMsg> qIMsgs, QITestResult itest, MsgType expectedMsgType, MsgDecodedEnum decodeEnum, int expectedValue, List<MsgType> expectedResponse)
        {
            try
            {
                var desc = "Expected response: " + String.Join(", ", expectedResponse);

                List<QIMsg> Msgpattern = new List<QIMsg>();

                List<QIMsg> qIMsgs_2 = new List<QIMsg>();
                QIMsg qIMsgs_2_List = null;
                QIMsg srq_en_response = null;
                // This is the search cursor. It starts at 0, so a message whose iMsgInd is 0 is
                // never searched.
                int index = 0;
                // The two flags tell three outcomes apart: any failure, at least one pass with no
                // failure, and no request found at all.
                bool IsPassOccured = false;
                bool NotObservedOccured = false;
                List<QIMsg> Passresult_packet = new List<QIMsg>();

                do
                {
                    // Each pass searches only the messages after the last request found.
                    qIMsgs_2 = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > index);
                    qIMsgs_2_List = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIMsgs_2, expectedMsgType, decodeEnum, expectedValue);
                    if (qIMsgs_2_List != null)
                    {
                        // Moving index up to the found request makes the next pass look only at
                        // later messages; the loop ends when the helper finds no further request.
                        index = qIMsgs_2_List.iMsgInd;
                        srq_en_response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIMsgs_2, qIMsgs_2_List, MsgDecodedEnum.Error);

                        // A missing response is a FAIL mapped to the request, and the walk stops
                        // so later requests are not graded.
                        if (srq_en_response == null)
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "Response not observed for SRQ/en packet", qIMsgs_2_List);
                            NotObservedOccured = true;
                            break;
                        }
                        else
                        {
                            // The response type must be one of the types listed in
                            // expectedResponse; for example, with {An_ACK}, a NAK response fails.
                            if (!expectedResponse.Any(x => x == srq_en_response.msgType))
                            {
                                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, String.Join(", ", expectedResponse) + " response not observed for all SRQ/en packet", qIMsgs_2_List);
                                NotObservedOccured = true;
                                break;
                            }
                            else
                            {
                                // Each accepted response is kept so that the PASS can report the
                                // time span from the first to the last response.
                                IsPassOccured = true;
                                Passresult_packet.Add(srq_en_response);
                            }
                        }
                    }
                }
                while (qIMsgs_2_List != null);

                // When both flags hold, every request found drew an accepted response. The summary
                // names srq_en_response.msgType, which is the type of the last response checked.
                if (!NotObservedOccured && IsPassOccured)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.PASS, String.Format("{0} response observed for all SRQ/en packet", srq_en_response.msgType), Passresult_packet.FirstOrDefault(), Passresult_packet.FirstOrDefault().dStartTime, Passresult_packet.LastOrDefault().dStartTime);

                    // Adds one description line per accepted response, giving its type and time.
                    foreach (var item in Passresult_packet)
                        itest.UpdateTestDesc(String.Format("{0} at {1}", item.msgType, StaticHelpers.FormatTime(item.dStartTime)));
                }
                else if (!NotObservedOccured)
                {
                    // No failure and no pass means no matching request existed, so the result is
                    // NotTested.
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.NotTested, "SRQ/en packet not found. Verify setup and rerun", null);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Checks the single request picked by GetExpectedLastQIMessage from qIMsgs. reqPacketDesc
        /// is the request name used in every message.
        /// </summary>
        public void verifyExpectedResponseForExpectedPacket(List<QIMsg> qIMsgs, QITestResult itest, MsgType expectedMsgType, MsgDecodedEnum decodeEnum, int expectedValue, List<MsgType> expectedResponse, string reqPacketDesc)
        {
            try
            {
                var desc = "Expected response: " + String.Join(", ", expectedResponse);

                List<QIMsg> Msgpattern = new List<QIMsg>();

                List<QIMsg> qIMsgs_2 = new List<QIMsg>();
                QIMsg qIMsgs_2_List = null;
                QIMsg ResponsePacket = null;
                int index = 0;

                // index is 0 here, so this filter only removes messages whose iMsgInd is 0 or
                // below.
                qIMsgs_2 = qIMsgs.FindAll(x => x.iMsgInd > index);
                qIMsgs_2_List = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIMsgs_2, expectedMsgType, decodeEnum, expectedValue);
                if (qIMsgs_2_List != null)
                {
                    index = qIMsgs_2_List.iMsgInd;
                    ResponsePacket = ObjComm.obj_MPPhelper.GetQImessageResponse(qIMsgs_2, qIMsgs_2_List, MsgDecodedEnum.Error);

                    // A missing response is mapped to the request, while an unexpected response is
                    // mapped to the response packet itself.
                    if (ResponsePacket == null)
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "Response not observed for " + reqPacketDesc + " packet", qIMsgs_2_List);
                    else
                    {
                        if (!expectedResponse.Any(x => x == ResponsePacket.msgType))
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, String.Join(", ", expectedResponse) + " response not observed for " + reqPacketDesc + " packet", ResponsePacket);
                        else
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.PASS, String.Format("{0} response observed for {1} packet", ResponsePacket.msgType, reqPacketDesc), ResponsePacket);
                    }

                }
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.NotTested, reqPacketDesc + " packet not found. Verify setup and rerun", qIMsgs_2_List);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when the SRQ/PLA request found in the phase draws a NAK, and records
        /// FAIL in that case. Every other path returns false, including PASS, the other FAIL paths
        /// and an exception.
        /// </summary>
        public bool verify360NegCompletedSuccessfully(QIPhaseControl _360NegPhase, QITestResult itest)
        {
            bool BInitialTx_only = false;

            try
            {
                if (_360NegPhase != null)
                {
                    // Takes the first SRQ_PLA whose Request is 0 and whose ANALOG_PING_FREQACK is
                    // 1. Each element is null-checked before its DecodedVal is read, so packets
                    // that lack these elements are skipped instead of throwing.
                    var Id0Data = _360NegPhase.qIMsgs.Find(x => x.msgType == MsgType.SRQ_PLA && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Request) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Request).DecodedVal == 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ANALOG_PING_FREQACK) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.ANALOG_PING_FREQACK).DecodedVal == 1);

                    if (Id0Data != null)
                    {
                        QIMsg SRQ_en = ObjComm.obj_MPPhelper.GetQImessageResponse(_360NegPhase.qIMsgs, Id0Data, MsgDecodedEnum.Error);
                        // A missing response does not fail the check: only an explicit NAK counts
                        // as failure, and anything else falls through to PASS.
                        if ((SRQ_en != null) && (SRQ_en.msgType == MsgType.An_NAK))
                        {
                            BInitialTx_only = true;
                            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, " PTxDUT replies NAK to SRQ/en",SRQ_en);
                        }
                        else 
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.PASS, " 360kHz negotiation phase completed successfully", _360NegPhase.qIMsgs.FirstOrDefault(), _360NegPhase.qIMsgs.FirstOrDefault().dStartTime, _360NegPhase.qIMsgs.LastOrDefault().dStartTime);
                    }
                    else
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, " 360kHz negotiation phase not completed successfully", _360NegPhase.qIMsgs.FirstOrDefault(), _360NegPhase.qIMsgs.FirstOrDefault().dStartTime, _360NegPhase.qIMsgs.LastOrDefault().dStartTime);
                }
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.FAIL, " 360kHz negotiation phase not completed successfully");


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

            return BInitialTx_only;
        }

        /// <summary>
        /// Turns a ComparisonType into the symbol used in limit text, followed by a space. For
        /// example, Min_Inclusive gives "≥ ", and an unlisted value gives an empty string.
        /// </summary>
        public string getLimitInString(ComparisonType comparisonType)
        {
            string limitval = "";

            switch (comparisonType)
            {
                case ComparisonType.Max_Exclusive:
                    limitval = "< ";
                    break;
                case ComparisonType.Max_Inclusive:
                    limitval = "≤ ";
                    break;
                case ComparisonType.Equal:
                    limitval = "= ";
                    break;
                case ComparisonType.Min_Inclusive:
                    limitval = "≥ ";
                    break;
                case ComparisonType.Min_Exclusive:
                    limitval = "> ";
                    break;
                default:
                    limitval = "";
                    break;
            }
            return limitval;
        }
        #endregion
    }

    /// <summary>
    /// Holds a version bound in two parts, each byte with its own ComparisonType, so the major and
    /// minor numbers can be compared with different rules.
    /// </summary>
    public class Version_selection_Data
    {
        public byte MajorVersion { get; set; }
        public ComparisonType MajorComparisonType { get; set; }
        public byte MinorVersion { get; set; }
        public ComparisonType MinorComparisonType { get; set; }

        public Version_selection_Data(byte major, ComparisonType majorType, byte minor, ComparisonType minorType)
        {
            MajorVersion = major;
            MajorComparisonType = majorType;
            MinorVersion = minor;
            MinorComparisonType = minorType;
        }

    }
}
