/*
 * Checks captured Qi assertion messages and packets around a power transfer phase and records the
 * outcome in QITestResult objects. The load-verification methods follow one chain of lookups: a
 * load assertion, then a later tx send data assertion, then an XCE or idle-timeout entry, then the
 * XCE packet before that entry. At that packet they measure rectified voltage, current and power
 * and set PASS or EndTestWithError. The inverter check pairs a Get request packet with its
 * inverter-voltage response and divides the measured rectified voltage by the reported inverter
 * voltage. Phase helpers pick a ping phase that follows a cloak or renegotiation phase, and the
 * packet validator checks each tester message's response against an expected-pair list and a
 * switching-cycle count. Most methods catch exceptions and write them to the debug logger, so
 * callers receive whatever defaults or partial results existed at that point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR
{
    /// <summary>
    /// class for maximum power point and Pt helper
    /// </summary>
    public partial class MPP_Helper
    {
        /// <summary>
        /// Returns every XCE entry or idle-timeout entry whose iMsgInd is greater than
        /// startImsgInd, in the list's own order. If the list is null, the exception is caught and
        /// logged, and the empty list is returned.
        /// </summary>
        public List<AssersionMsg> GetXceIdeal_or_timeoutSeq(List<AssersionMsg> maxXCEidelsmgslist, int startImsgInd)
        {

            // Starts as an empty list so that the catch path returns an empty list instead of
            // null.
            List<AssersionMsg> Xceideal_or_timeoutSeq = new List<AssersionMsg>();
            try
            {
                // The index bound applies to both idle-timeout entries and XCE entries.
                Xceideal_or_timeoutSeq = maxXCEidelsmgslist.FindAll(x => x.iMsgInd > startImsgInd && (x.msgType == MsgType.VALIDATION_XceIdelTOEntry || x.msgType == MsgType.VALIDATION_XceEntry));
            }
            catch (Exception e)
            {
                // Only the exception text is logged, and the caller still gets a list back.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMessage, " verifyExpSeqXceIdeal method()=>" + e);
            }

            return Xceideal_or_timeoutSeq;
        }


        /// <summary>
        /// Follows the same search chain as VerifyTargetLoadCurrrentAndVoltage but returns the
        /// measured values through out parameters. Unlike that method, it always passes 0 as the
        /// last lookup argument, whatever isFinal is. The out values stay 0 unless one of the two
        /// measuring branches runs.
        /// </summary>
        public AssersionMsg VerifyTargetLoadCurrrentAndVoltageWith_out_Parameter(QIvalidationhelper QiPktData, QITestResult itest, double loadPower, double initialVolt, QIPhaseControl qIPhase_PT, string printFormat, out double Vrect, out double Irect, out double Prect_initial, out double startMarker, out double measuringDuration, string voltage = null, string current = null, string power = null, bool isFinal = false, AssersionMsg startAssersion = null)
        {
            // Stays null unless an XCE or idle-timeout entry is found after the load assertion,
            // and it is returned even when the test ends with an error.
            AssersionMsg remainOnSeqFinalAssersion = null;

            // Null labels are replaced by default wording; the labels are used only in the result
            // text.
            voltage = voltage == null ? "rectified voltage" : voltage;
            current = current == null ? "current" : current;
            power = power == null ? "Power" : power;
            // The out parameters must be assigned before any exit, including the catch path, so
            // they are zeroed before the try block.
            Vrect = 0;
            Irect = 0;
            Prect_initial = 0;
            startMarker = 0;
            measuringDuration = 0;

            // Stays empty when there is no QI_EXE_COUNT assertion and no final window applies.
            // Every later search then finds nothing, and the test ends with "Unable to measure the
            // current".
            List<AssersionMsg> maxXCEidelsmgs = new List<AssersionMsg>();


            try
            {
                // FindLast takes the most recent execution-count marker. The window then holds
                // assertions starting at or after it, which excludes data from earlier executions.
                AssersionMsg executionCount = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.QI_EXE_COUNT);
                if (executionCount != null)
                    maxXCEidelsmgs = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime >= executionCount.dStartTime);
                // For a final check with a start assertion, this window replaces the
                // execution-count window and keeps only assertions that start strictly after the
                // start assertion.
                if (isFinal && startAssersion != null)
                {
                    maxXCEidelsmgs = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime > startAssersion.dStartTime);
                }
                // Looks up the assertion matching loadPower within the window. A null result sends
                // control to the "Unable to measure the current" branch.
                AssersionMsg Irect_assertion = Get_ExactloadMessageIn_mA(maxXCEidelsmgs, loadPower, EloadMode.EnumValidateBeforeSpecificMessage, -1, 0);


                if (Irect_assertion != null)
                {
                    // Requires a tx send data assertion after the load assertion; without one, the
                    // load ramp is reported as not completed.
                    AssersionMsg next_tx_SendData = maxXCEidelsmgs.Find(x => x.msgType == MsgType.VALIDATION_txSendData && x.iMsgInd > Irect_assertion.iMsgInd);
                    if (next_tx_SendData != null)
                    {
                        // Find returns the first XCE or idle-timeout entry in list order that
                        // comes after both the first packet of the phase and the load assertion.
                        // If the phase has no packets, First throws, and the catch logs the
                        // exception without touching itest.
                        remainOnSeqFinalAssersion = maxXCEidelsmgs.Find(x => x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd && x.iMsgInd > Irect_assertion.iMsgInd && (x.msgType == MsgType.VALIDATION_XceEntry || x.msgType == MsgType.VALIDATION_XceIdelTOEntry));
                        if (remainOnSeqFinalAssersion != null)
                        {
                            // Picks the XCE packet that comes before the found entry; its start
                            // time anchors the measurement.
                            QIMsg xce_stabilize = Get_XCEpkt_before_xcevIdealAssertion(qIPhase_PT.qIMsgs, remainOnSeqFinalAssersion);
                            // Only a plain XCE entry with a matching packet can lead to PASS. An
                            // idle-timeout entry, or a missing packet, goes to the else branch.
                            if (xce_stabilize != null && remainOnSeqFinalAssersion.msgType == MsgType.VALIDATION_XceEntry)
                            {
                                // Also requires a tx send data assertion between the load
                                // assertion and the XCE packet; otherwise the ramp is treated as
                                // not completed.
                                AssersionMsg pwrSlottingStabilize = maxXCEidelsmgs.Find(x => x.iMsgInd > Irect_assertion.iMsgInd && x.msgType == MsgType.VALIDATION_txSendData && x.iMsgInd < xce_stabilize.iMsgInd);
                                if (pwrSlottingStabilize != null)
                                {
                                    // Reads stable rectified voltage, current and power at the XCE
                                    // packet's start time into the out parameters.
                                    GetStableRectifiedValues_during_XCE(xce_stabilize.dStartTime, out Vrect, out Irect, out Prect_initial, out startMarker, out measuringDuration);
                                    double supportedMinVoltage;
                                    double supportedMaxVoltage;
                                    // Voltage limits come from initialVolt, and both bounds are
                                    // inclusive.
                                    getMinAndMaxVoltageLimit(initialVolt, out supportedMinVoltage, out supportedMaxVoltage);
                                    bool isVoltageWithinLimit = Vrect >= supportedMinVoltage && Vrect <= supportedMaxVoltage;

                                    // A voltage outside the limits ends the test with an error
                                    // rather than FAIL.
                                    itest.UpdateTestResult(isVoltageWithinLimit ? TestResult.PASS : TestResult.EndTestWithError);

                                    // The mapped window starts 8E-3 before the XCE packet and is
                                    // 3E-3 long. For example, a packet starting at 2.5 maps to
                                    // 2.492 through 2.495.
                                    UpdateTestResultswithMapping(itest, xce_stabilize.GlobalPktIndex, xce_stabilize.dStartTime - 8E-3, xce_stabilize.dStartTime - 8E-3 + 3E-3, "Measured  " + voltage + "  = " + Vrect.ToString(printFormat) + "V, " + current + " = " + Irect.ToString(printFormat) + "A,  " + power + "= " + Prect_initial.ToString(printFormat) + "W");
                                }
                                else
                                {
                                    // A tx send data assertion was found after the load, but none
                                    // came before the XCE packet.
                                    itest.UpdateTestResult(TestResult.EndTestWithError);
                                    itest.UpdateTestDesc(string.Format("{0}mA load ramp was not completed. Verify setup and rerun", loadPower), -1);
                                }
                            }
                            else
                            {
                                // On an idle-timeout entry, values are still measured and reported
                                // for information, but the result below is always
                                // EndTestWithError. If xce_stabilize is null, only the error is
                                // recorded.
                                if (xce_stabilize != null && remainOnSeqFinalAssersion.msgType == MsgType.VALIDATION_XceIdelTOEntry)
                                {
                                    GetStableRectifiedValues_during_XCE(xce_stabilize.dStartTime, out Vrect, out Irect, out Prect_initial, out startMarker, out measuringDuration);
                                    UpdateTestResultswithMapping(itest, xce_stabilize.GlobalPktIndex, xce_stabilize.dStartTime - 8E-3, xce_stabilize.dStartTime - 8E-3 + 3E-3, "Measured  " + voltage + "  = " + Vrect.ToString(printFormat) + "V, " + current + " = " + Irect.ToString(printFormat) + "A,  " + power + "= " + Prect_initial.ToString(printFormat) + "W");
                                }
                                // This runs for every path through the else branch, including
                                // after the informational measurement above.
                                itest.UpdateTestResult(TestResult.EndTestWithError);
                                itest.UpdateTestDesc("Stable operating point was not found. Verify setup and rerun.", -1);

                            }

                        }
                        else
                        {
                            // No XCE or idle-timeout entry followed the load assertion within the
                            // window.
                            itest.UpdateTestResult(TestResult.EndTestWithError);
                            itest.UpdateTestDesc(string.Format("Power transfer not stabilized after {0}mA load configuration", loadPower), -1);

                        }


                    }
                    else
                    {
                        itest.UpdateTestDesc(string.Format("{0}mA load ramp was not completed. Verify setup and rerun.", loadPower), -1);
                        itest.UpdateTestResult(TestResult.EndTestWithError);
                    }

                }
                else
                {
                    // No load assertion matched loadPower in the window, which includes the case
                    // of an empty window.
                    itest.UpdateTestResult(TestResult.EndTestWithError);
                    itest.UpdateTestDesc("Unable to measure the current. Verify setup and rerun.", -1);
                }


            }
            catch (Exception exc)
            {
                // After an exception, the out values keep whatever had been assigned before it,
                // and the entry found so far is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMessage, " --> VerifyTargetLoadCurrrentAndVoltage()" + exc);
            }
            return remainOnSeqFinalAssersion;
        }
        /// <summary>
        /// Verifies the operating point after loadPower is applied and checks the measured
        /// rectified voltage against limits derived from initialVolt. It returns the XCE or
        /// idle-timeout entry that was found, or null. The measurements stay local and appear only
        /// in the result text, whose success message ends with "at power stablized".
        /// </summary>
        public AssersionMsg VerifyTargetLoadCurrrentAndVoltage(QIvalidationhelper QiPktData, QITestResult itest, double loadPower, double initialVolt, QIPhaseControl qIPhase_PT, string printFormat, string voltage = null, string current = null, string power = null, bool isFinal = false, AssersionMsg startAssersion = null)
        {

            AssersionMsg remainOnSeqFinalAssersion = null;



            voltage = voltage == null ? "rectified voltage" : voltage;
            current = current == null ? "current" : current;
            power = power == null ? "Power" : power;
            // These locals are filled only when a measuring branch runs; otherwise the result text
            // is never built.
            double Vrect = 0;
            double Irect = 0;
            double Prect_initial = 0;
            double startMarker = 0;
            double measuringDuration = 0;

            List<AssersionMsg> maxXCEidelsmgs = new List<AssersionMsg>();



            try
            {
                AssersionMsg executionCount = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.QI_EXE_COUNT);
                if (executionCount != null)
                    maxXCEidelsmgs = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime >= executionCount.dStartTime);
                if (isFinal && startAssersion != null)
                {
                    maxXCEidelsmgs = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime > startAssersion.dStartTime);
                }
                // The last argument is 1 for a final check and 0 otherwise. This is the only
                // lookup difference from the out-parameter variant.
                AssersionMsg Irect_assertion = Get_ExactloadMessageIn_mA(maxXCEidelsmgs, loadPower,EloadMode.EnumValidateBeforeSpecificMessage,-1,isFinal == true ? 1 : 0);


                if (Irect_assertion != null)
                {
                    AssersionMsg next_tx_SendData = maxXCEidelsmgs.Find(x => x.msgType == MsgType.VALIDATION_txSendData && x.iMsgInd > Irect_assertion.iMsgInd);
                    if (next_tx_SendData != null)
                    {
                        // Find returns the first qualifying entry in list order; it must follow
                        // both the phase's first packet and the load assertion.
                        remainOnSeqFinalAssersion = maxXCEidelsmgs.Find(x => x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd && x.iMsgInd > Irect_assertion.iMsgInd && (x.msgType == MsgType.VALIDATION_XceEntry || x.msgType == MsgType.VALIDATION_XceIdelTOEntry));
                        if (remainOnSeqFinalAssersion != null)
                        {
                            QIMsg xce_stabilize = Get_XCEpkt_before_xcevIdealAssertion(qIPhase_PT.qIMsgs, remainOnSeqFinalAssersion);
                            if (xce_stabilize != null && remainOnSeqFinalAssersion.msgType == MsgType.VALIDATION_XceEntry)
                            {
                                // The tx send data assertion must fall strictly between the load
                                // assertion and the XCE packet used for measuring.
                                AssersionMsg pwrSlottingStabilize = maxXCEidelsmgs.Find(x => x.iMsgInd > Irect_assertion.iMsgInd && x.msgType == MsgType.VALIDATION_txSendData && x.iMsgInd < xce_stabilize.iMsgInd);
                                if (pwrSlottingStabilize != null)
                                {
                                    GetStableRectifiedValues_during_XCE(xce_stabilize.dStartTime, out Vrect, out Irect, out Prect_initial, out startMarker, out measuringDuration);
                                    double supportedMinVoltage;
                                    double supportedMaxVoltage;
                                    getMinAndMaxVoltageLimit(initialVolt, out supportedMinVoltage, out supportedMaxVoltage);
                                    // Both limit comparisons are inclusive, so a value exactly on
                                    // a limit passes.
                                    bool isVoltageWithinLimit = Vrect >= supportedMinVoltage && Vrect <= supportedMaxVoltage;

                                    itest.UpdateTestResult(isVoltageWithinLimit ? TestResult.PASS : TestResult.EndTestWithError);

                                    // Uses the same mapped window as the other variant: 8E-3
                                    // before the XCE packet, 3E-3 long.
                                    UpdateTestResultswithMapping(itest, xce_stabilize.GlobalPktIndex, xce_stabilize.dStartTime - 8E-3, xce_stabilize.dStartTime - 8E-3 + 3E-3, "Measured  " + voltage + "  = " + Vrect.ToString(printFormat) + "V, " + current + " = " + Irect.ToString(printFormat) + "A,  " + power + "= " + Prect_initial.ToString(printFormat) + "W at power stablized");
                                }
                                else
                                {
                                    itest.UpdateTestResult(TestResult.EndTestWithError);
                                    itest.UpdateTestDesc(string.Format("{0}mA load ramp was not completed. Verify setup and rerun", loadPower), -1);
                                }
                            }
                            else
                            {
                                // An idle-timeout entry still gets its values reported, but the
                                // test never passes on this path.
                                if (xce_stabilize != null && remainOnSeqFinalAssersion.msgType == MsgType.VALIDATION_XceIdelTOEntry)
                                {
                                    GetStableRectifiedValues_during_XCE(xce_stabilize.dStartTime, out Vrect, out Irect, out Prect_initial, out startMarker, out measuringDuration);
                                    UpdateTestResultswithMapping(itest, xce_stabilize.GlobalPktIndex, xce_stabilize.dStartTime - 8E-3, xce_stabilize.dStartTime - 8E-3 + 3E-3, "Measured  " + voltage + "  = " + Vrect.ToString(printFormat) + "V, " + current + " = " + Irect.ToString(printFormat) + "A,  " + power + "= " + Prect_initial.ToString(printFormat) + "W");
                                }
                                // Set after any informational mapping, so the final state is
                                // always an error here.
                                itest.UpdateTestResult(TestResult.EndTestWithError);
                                itest.UpdateTestDesc("Stable operating point was not found. Verify setup and rerun.", -1);

                            }

                        }
                        else
                        {
                            // The load ramp completed, but no XCE or idle-timeout entry followed
                            // the load assertion.
                            itest.UpdateTestResult(TestResult.EndTestWithError);
                            itest.UpdateTestDesc(string.Format("Power transfer not stabilized after {0}mA load configuration", loadPower), -1);
                        }


                    }
                    else
                    {
                        itest.UpdateTestDesc(string.Format("{0}mA load ramp was not completed. Verify setup and rerun.", loadPower), -1);
                        itest.UpdateTestResult(TestResult.EndTestWithError);
                    }

                }
                else
                {
                    itest.UpdateTestResult(TestResult.EndTestWithError);
                    // Reached when no assertion matched loadPower, including when no
                    // execution-count marker produced a window.
                    itest.UpdateTestDesc("Unable to measure the current. Verify setup and rerun.", -1);
                }


            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMessage, " --> VerifyTargetLoadCurrrentAndVoltage()" + exc);
            }
            return remainOnSeqFinalAssersion;
        }
        /// <summary>
        /// Returns true only when the phase whose index is exactly MPP_PT.index + 1 is a cloak or
        /// renegotiation phase. A gap in indices, or any other phase type in that slot, gives
        /// false.
        /// </summary>
        public bool IsCloakOrRenegoPhaseBetweenMPP_PTPhase(QIPhaseControl MPP_PT, List<QIPhaseControl> Phases)
        {
            return (Phases.Find(x => x.index == MPP_PT.index + 1 && (x.PhaseType == Phase_Type.Cloak_Phase || x.PhaseType == Phase_Type.Renegotiation_phase)) != null);
        }
        /// <summary>
        /// This Method to find MPP_Pt Phase after Cloak or Renego Phase
        /// </summary>
        public QIPhaseControl mpp_PtPhaseAfterCloakOrRenego(QIPhaseControl MPP_PT, List<QIPhaseControl> Phases)
        {
            // Stays null when no cloak or renegotiation phase directly follows MPP_PT.
            QIPhaseControl Pt_Phase = null;
            if (IsCloakOrRenegoPhaseBetweenMPP_PTPhase(MPP_PT, Phases))
            {
                // Find takes the first ping phase in list order whose index is greater than
                // MPP_PT's index.
                Pt_Phase = Phases.Find(x => x.index > MPP_PT.index && x.PhaseType == Phase_Type.Ping_Phase);

                if (Pt_Phase != null)
                {
                    // A negotiation phase between MPP_PT and that ping phase disqualifies the
                    // match, so null is returned.
                    if (Phases.Find(x => x.index > MPP_PT.index && x.index < Pt_Phase.index && x.PhaseType == Phase_Type.Negotiation_phase) != null) // if there is any Nego phase betweeen these two phases
                        return null;
                }
            }

            // Null when no cloak or renegotiation phase follows directly or no later ping phase
            // exists; otherwise the ping phase found.
            return Pt_Phase;
        }

        /// <summary>
        /// Finds the first empty packet after powerStabilises whose PRx_FOD_Threshold element
        /// decodes to 2. It then takes that packet's inverter-voltage response, measures rectified
        /// voltage near the response, and outputs G = measured Vrect / inverter voltage; for
        /// example, 12 V over 10 gives 1.2. It returns the response, or null, and g_calculatedValue
        /// stays 0 unless the measurement succeeds.
        /// </summary>
        public QIMsg validateInverterPacket(QIvalidationhelper QiPktData, QITestResult itest, QIPhaseControl qIPhase_PT, AssersionMsg powerStabilises, string printFormat, out double g_calculatedValue, AssersionMsg isBeforeANyAssersion = null, string VRECT = null, string Vinv = null, string G_value = null)
        {
            QIMsg inverterResponse = null;
            // The out value must be set before any exit, so it is zeroed first and overwritten
            // only on success.
            g_calculatedValue = 0;
            VRECT = VRECT == null ? "VRECT" : VRECT;
            Vinv = Vinv == null ? "VINV" : Vinv;
            G_value = G_value == null ? "G" : G_value;
            double inverterVoltage = 0;
            double measuredVrect;
            double measuredIrect;
            double measuredPower = 0;
            double startMarker = 0;
            double measuringDuration = 0;

            try
            {
                // The search range is exclusive at both ends. With no bounding assertion, the
                // upper bound is the last packet of the phase, so that packet itself is never
                // chosen. An empty phase makes LastOrDefault return null, and the resulting
                // exception is caught below.
                QIMsg inverterRequest = qIPhase_PT.qIMsgs.Find(x => x.iMsgInd > powerStabilises.iMsgInd
                    && x.iMsgInd < (isBeforeANyAssersion == null ? qIPhase_PT.qIMsgs.LastOrDefault().iMsgInd : isBeforeANyAssersion.iMsgInd)
                    && x.msgType == MsgType.EMPTY_PACKET
                    && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PRx_FOD_Threshold) != null
                    && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PRx_FOD_Threshold).DecodedVal == 2);
                if (inverterRequest != null)
                {
                    // The type check that follows guards against the helper returning a different
                    // kind of packet.
                    inverterResponse = GetQImessageResponse(qIPhase_PT.qIMsgs, inverterRequest, MsgDecodedEnum.PTx_Inverter_Voltage);
                    if (inverterResponse != null && inverterResponse.msgType == MsgType.PTX_INVERTER_VOLTAGE)
                    {
                        inverterVoltage = inverterResponse.iMsgElements.GetMsgElement(MsgDecodedEnum.PTx_Inverter_Voltage).DecodedVal;
                        // The gap between the end of the request and the start of the response
                        // gives the start marker and the duration of the measuring window.
                        measureTimeBetweenPacketsDuration(inverterRequest.dStopTime, inverterResponse.dStartTime, out startMarker, out measuringDuration);
                        // Measures in the window just set up before the response start;
                        // measuredPower is filled but not used afterwards.
                        GetStableRectifiedValueBetweenASkAndFSK(inverterResponse.dStartTime, out measuredVrect, out measuredIrect, out measuredPower, startMarker, measuringDuration, "");
                        // A rectified voltage of zero or below is treated as not measured, and the
                        // test ends with an error.
                        if (measuredVrect > 0)
                        {
                            g_calculatedValue = measuredVrect / inverterVoltage;
                            // The mapped window runs from the response start minus startMarker for
                            // measuringDuration, which matches the window used for the
                            // measurement.
                            UpdateTestResultswithMapping(itest, inverterResponse.GlobalPktIndex, inverterResponse.dStartTime - startMarker, inverterResponse.dStartTime - startMarker + measuringDuration, " " + Vinv + "=" + inverterVoltage.ToString(printFormat) + ", measured " + VRECT + " is  " + measuredVrect.ToString(printFormat) + "V found at: " + StaticHelpers.FormatTime(inverterResponse.dStartTime - startMarker, Units.mSec) + ",Calculated " + G_value + " = " + g_calculatedValue.ToString(printFormat));
                            itest.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.EndTestWithError);
                            itest.UpdateTestDesc("Unable to measure " + VRECT, -1);
                        }
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.EndTestWithError);
                        // The error is mapped at the request packet, because no valid response
                        // exists to map it to.
                        UpdateTestResultswithMapping(itest, inverterRequest, "Expected response for Get[PTx Inverter Voltage] packet was not found");
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.EndTestWithError);
                    // No matching request was found after powerStabilises within the bound.
                    itest.UpdateTestDesc("Get[PTx Inverter Voltage] packet was not found, verify setup and rerun", -1);
                }
            }
            catch (Exception exc)
            {
                // After an exception, the response found so far, if any, is still returned, and
                // g_calculatedValue keeps its last value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMessage, " --> validateInverterPacket()" + exc);
            }
            return inverterResponse;
        }

        /// <summary>
        /// Runs only when EnableCoilVoltLogIntoCSV is enabled in the configuration; rows are appended to
        /// LogCoilChnlData.csv, never overwritten.
        /// </summary>
        public void LogCoilChnlData(double starttime, double stoptime, string measurementCnt = "")
        {
            try
            {
                // The setting defaults to false when absent, so no file is written unless it is
                // configured.
                if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableCoilVoltLogIntoCSV, false))
                {
                    double chunkTime = 0;
                    // Widens the window by one time unit on each side; for example, 5.2 through
                    // 5.4 becomes 4.2 through 6.4.
                    starttime--;
                    stoptime++;
                    // The writer is opened in append mode, and the using block closes it even if a
                    // write throws.
                    string logFilePath = FWAppObj.FWHost.AppDataFolder + "\\LogFiles\\LogCoilChnlData.csv";
                    using (StreamWriter writer = new StreamWriter(logFilePath, true))
                    {
                        // Only chunks that carry channel 0 and whose timestamp falls inside the
                        // widened window are written.
                        foreach (RTDataChunk chunk in FWAppObj.FWHost.RTDataManager.RTDataStore_Coil)
                        {
                            if (chunk.ChannelInfo.ContainsKey(0))
                            {
                                chunkTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp);
                                if (chunkTime >= starttime && chunkTime <= stoptime)
                                {
                                    for (int sampleIndex = 0; sampleIndex < chunk.ChannelInfo[0].Data.Count; sampleIndex++)
                                    {
                                        // The header row is written again before the samples of
                                        // every qualifying chunk, not once per file.
                                        if (sampleIndex == 0)
                                            writer.WriteLine("TimeStamp, coilVoltage");
                                        // Each raw channel-0 sample is decoded as a 12-bit ADC
                                        // value before it is written.
                                        double coilVoltage = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, chunk.ChannelInfo[0].Data[sampleIndex]);
                                        // Every sample row in a chunk carries that chunk's
                                        // timestamp, not a per-sample time.
                                        writer.WriteLine(string.Format("{0}, {1}", FWAppObj.FWHost.RTDataManager.GetTimeForTicks(chunk.TimeStamp), coilVoltage));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure while logging is recorded in the debug log and does not reach the
                // caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMessage, " LogCoilChnlData method()=>" + e);
            }
        }

        /// <summary>
        /// The purpose of this test is to validate the packet entries from the list 
        /// </summary>
        public List<ExpectedPacketAndResponse> mandatoryValidationPacket_1_10_3_5()
        {
            List<ExpectedPacketAndResponse> mandatoryTestList = new List<ExpectedPacketAndResponse>();

            // An empty packet whose PRx_FOD_Threshold decodes to 0 must be answered with
            // FOD2_RPP_Power.
            ExpectedPacketAndResponse expectedResponse = new ExpectedPacketAndResponse(MsgType.EMPTY_PACKET, MsgDecodedEnum.PRx_FOD_Threshold, 0, MsgType.FOD2_RPP_Power);

            mandatoryTestList.Add(expectedResponse);
            // A general-data request with this element decoding to 1 must be answered with
            // GENERAL_REQUEST_ACK.
            ExpectedPacketAndResponse expectedResponse1 = new ExpectedPacketAndResponse(MsgType.MSG_CLASS_GENERAL_DATA_TYPE, MsgDecodedEnum.SEND_EXTENDEDCAPABILITIES_EXTENDEDMESSAGE, 1, MsgType.GENERAL_REQUEST_ACK
                );
            mandatoryTestList.Add(expectedResponse1);
            // The same element-and-value rule applies with value 5, and the same response type is
            // required.
            ExpectedPacketAndResponse expectedResponse2 = new ExpectedPacketAndResponse(MsgType.MSG_CLASS_GENERAL_DATA_TYPE, MsgDecodedEnum.SEND_TRANSMITTERCAPABILITY_EXTENDEDMESSAGE, 5, MsgType.GENERAL_REQUEST_ACK
                );
            mandatoryTestList.Add(expectedResponse2);
            return mandatoryTestList;
        }


        /// <summary>
        /// This is to Filter the ASK Messages (1.9.4.2)
        /// </summary>
        /// <param name="fromList"></param>
        public List<QIMsg> filteredASKmessage(List<QIMsg> fromList)
        {
            // Copies only the messages with IsTesterMsg set into a new list, in the same order;
            // the source list is not changed.
            return new List<QIMsg>(fromList.FindAll(x => x.IsTesterMsg));
        }

        /// <summary>
        /// The purpose of this test is to validate all the packet entries from the packet Directory
        /// </summary>
        /// <param name="mandatoryPacket"></param>
        /// <param name="nextPhase"></param>
        public List<QITestResult> validateAllAPacketF_switchingCycle(List<ExpectedPacketAndResponse> mandatoryPacket, List<QIMsg> fromList, int switchcycle, List<AssersionMsg> switchingAssersions, string testID, QIPhaseControl nextPhase = null)
        {

            List<QITestResult> apackets = new List<QITestResult>();
            try
            {
                QITestResult itest = null;
                List<QIMsg> filteredASk = filteredASKmessage(fromList);
                // Passed to each new result. It goes up after each added result except on the
                // response-type mismatch path, so the next result reuses the same value.
                int tab = 0;
                /// verify ASK and ACK
                foreach (var packet_mss in filteredASk)
                {
                    ExpectedPacketAndResponse mandatoryTest = null;
                    // The response is looked up by _Dataheader within the unfiltered list, so
                    // messages that are not tester messages can serve as responses.
                    QIMsg CHG_or_Command_or_GetResponse = GetQImessageResponse(fromList, packet_mss, MsgDecodedEnum._Dataheader);
                    if (CHG_or_Command_or_GetResponse != null)
                    {
                        if (packet_mss.msgType == MsgType.EMPTY_PACKET || packet_mss.msgType == MsgType.MSG_CLASS_GENERAL_DATA_TYPE)
                        {
                            // Braces are stripped from the description before it becomes part of
                            // the test name.
                            string description = packet_mss.MsgDesc.Replace("{", "").Replace("}", "");
                            itest = new QITestResult(string.Format("{0} : Verify {1}[{2}] response switching cycle", testID, packet_mss.msgType, description), tab);
                        }
                        else
                            itest = new QITestResult(string.Format("{0} : Verify {1} response switching cycle", testID, packet_mss.msgType), tab);

                        if (mandatoryPacket != null && mandatoryPacket.Any())
                        {
                            // A match needs the same request type and the named element present
                            // with the expected decoded value. When several entries qualify, Find
                            // takes the first.
                            mandatoryTest = mandatoryPacket.Find(x => x.expectedAskMsgType == packet_mss.msgType && (packet_mss.iMsgElements.GetMsgElement(x.expectedMsgDecodedEnum) != null && packet_mss.iMsgElements.GetMsgElement(x.expectedMsgDecodedEnum).DecodedVal == x.expectedParamVal));
                            if (mandatoryTest != null)
                            {
                                if (CHG_or_Command_or_GetResponse.msgType != mandatoryTest.expectedResponseMsgType)
                                {
                                    itest.UpdateTestResult(TestResult.EndTestWithError);
                                    UpdateTestResultswithMapping(itest, CHG_or_Command_or_GetResponse, string.Format("Expected response was not found for {0}, expected response :{1}", packet_mss.msgType, mandatoryTest.expectedResponseMsgType));
                                    apackets.Add(itest);
                                    // The continue skips the switching-cycle check and the tab
                                    // increment for this message.
                                    continue;
                                }
                            }
                        }

                        // nextPhase is passed only for the last filtered message, matched by
                        // iMsgInd, so only that lookup gets it.
                        AssersionMsg switchingCycle = GetFOP_msgAfterFSK_Packet(CHG_or_Command_or_GetResponse, switchingAssersions, fromList, packet_mss.iMsgInd == filteredASk.LastOrDefault().iMsgInd ? nextPhase : null);
                        if (switchingCycle != null)
                        {
                            // Passes only on an exact match between the assertion's switching
                            // cycle and switchcycle; any other value gives FAIL.
                            itest.UpdateTestResult(switchingCycle.F_switchingCycle == switchcycle ? TestResult.PASS : TestResult.FAIL);
                            string description = packet_mss.MsgDesc.Replace("{", "").Replace("}", "");
                            UpdateTestResultswithMapping(itest, CHG_or_Command_or_GetResponse, string.Format("Response message of {0}[{1}] {2}", packet_mss.msgType, description, itest.TestResult == TestResult.PASS ? "encoded" : "was not encode") + " in 128 cycles");
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.EndTestWithError);
                            // The error is mapped at the request, because no switching-cycle
                            // assertion was found for its response.
                            UpdateTestResultswithMapping(itest, packet_mss, "Switching cycle data was not found in 128kHz sequence");
                        }
                        apackets.Add(itest);
                        tab++;

                    }
                    else if (mandatoryPacket != null && mandatoryPacket.Find(x => x.expectedAskMsgType == packet_mss.msgType && packet_mss.iMsgElements.GetMsgElement(x.expectedMsgDecodedEnum) != null && packet_mss.iMsgElements.GetMsgElement(x.expectedMsgDecodedEnum).DecodedVal == x.expectedParamVal) != null)
                    {
                        itest = new QITestResult(string.Format("{0} : Verify {1} response not found", testID, packet_mss.msgType), tab);
                        itest.UpdateTestResult(TestResult.EndTestWithError);
                        UpdateTestResultswithMapping(itest, packet_mss, string.Format("Response not found for {0}", packet_mss.msgType));
                        apackets.Add(itest);
                        tab = tab + 1;
                    }
                }

            }
            catch (Exception) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMessage, "validateAllAPacketF_switchingCycle method"); }
            // Results added before an exception are still returned, because the catch only writes
            // to the log.
            return apackets;
        }
    }
}
