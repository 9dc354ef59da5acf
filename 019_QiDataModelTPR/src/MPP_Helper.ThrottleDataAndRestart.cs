/*
 * Turns captured Qi packet and assertion timing into pass, fail or invalid verdicts for what a
 * transmitter does after an illegal data packet: how long it takes to remove power, how long
 * before power returns, the rectified voltage and the operating frequency during the restart. Each
 * validation method searches the packet or assertion lists for the events that bound a measurement
 * and computes the interval or value. It writes a verdict to the QITestResult it was given and
 * maps it to a packet and time window through UpdateTestResultswithMapping. ThrottleData stores
 * two measurement windows, shifted by timing offsets from its owning MPP_Helper, and formats their
 * values for display. Every validation method catches exceptions and writes them to the debug log
 * instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;

namespace QiDataModelTPR
{
    public partial class MPP_Helper
    {

        #region Throttle Calculation

        /// <summary>
        /// Groups sets of message types; IsPowerTransmitterDataPacket treats a type as a power
        /// transmitter data packet when any set in the array contains it.
        /// </summary>
        private struct PacketSetGroup
        {
            public HashSet<MsgType>[] powerTransmitterDataPktsSets;
        }

        /// <summary>
        /// Holds one packet with voltage, current and power values from two time windows, so the
        /// drop between them can be read and each window described.
        /// </summary>
        public class ThrottleData
        {
            public QIMsg Packet { get; set; }
            public double StartTime1 { get; }
            public double EndTime1 { get; }
            public double Vrect1 { get; }
            public double Irect1 { get; }
            public double Prect1 { get; }
            public double StartTime2 { get; }
            public double EndTime2 { get; }
            public double Vrect2 { get; }
            public double Irect2 { get; }
            public double Prect2 { get; }


            /// <summary>
            /// Kept so that the timing offsets and the description text come from the same
            /// MPP_Helper that created this object.
            /// </summary>
            private MPP_Helper mpphelper { get; }


            public ThrottleData(QIMsg mssg, double start1, double end1, double vrect1, double irect1, double prect1,
                                       double start2, double end2, double vrect2, double irect2, double prect2,
                                       MPP_Helper MPP_Helper_)
            {
                mpphelper = MPP_Helper_;
                double startTimeOffset, endTimeOffset, measureDuration;
                // The offsets are read once here and the stored times are already shifted, so
                // later changes to the helper's timing settings don't move an existing object's
                // windows.
                mpphelper.getThrottleMeasuringTiming(out startTimeOffset, out endTimeOffset, out measureDuration);
                this.Packet = mssg;
                // Window 1 starts at start1 plus the start offset and ends at end1 plus that
                // offset plus the measuring duration; e.g. start1 = end1 = 2.0 s, offset 0.1 s and
                // duration 0.05 s give 2.1 s to 2.15 s.
                this.StartTime1 = start1 + startTimeOffset;
                this.EndTime1 = end1 + startTimeOffset + measureDuration;
                this.Vrect1 = vrect1;
                this.Irect1 = irect1;
                this.Prect1 = prect1;
                // Window 2 uses the end offset in the same way, so both windows get the same added
                // duration.
                this.StartTime2 = start2 + endTimeOffset;
                this.EndTime2 = end2 + endTimeOffset + measureDuration;
                this.Vrect2 = vrect2;
                this.Irect2 = irect2;
                this.Prect2 = prect2;
            }
            /// <summary>
            /// Positive when VRECT falls from the first window to the second, e.g. 12.0 V then 11.4
            /// V gives 0.6 V; negative if it rises.
            /// </summary>
            public double getVrectDrop()
            {
                return (Vrect1 - Vrect2);
            }

            /// <summary>
            /// Both descriptions come from the helper using the shifted times stored in the
            /// constructor, not the raw constructor arguments.
            /// </summary>
            public string measuredTimingDesc_1()
            {
                return mpphelper.updateMeasurementDescriptionStartAndEndTime(StartTime1, EndTime1);
            }

            public string measuredTimingDesc_2()
            {
                return mpphelper.updateMeasurementDescriptionStartAndEndTime(StartTime2, EndTime2);
            }

            #region Convert to Readable Format which can show in Qi Tool 

            /// <summary>
            /// Passes the value and unit to the given formatter by the Func's parameter names; each
            /// string property below only chooses the unit and formatter for its field.
            /// </summary>
            private string FormatValue(double value, Units unit, Func<double, Units, string> formatter)
                                                                                 => formatter(arg1: value, arg2: unit);
            public string StartTime1Str => FormatValue(value: StartTime1, unit: Units.SECONDS,
                                                                                formatter: StaticHelpers.FormatTime);
            public string EndTime1Str => FormatValue(value: EndTime1, unit: Units.SECONDS,
                                                                                formatter: StaticHelpers.FormatTime);
            /// <summary>
            /// The volt formatter is wrapped in a lambda rather than passed as a method group; the
            /// result is the same call with value and unit.
            /// </summary>
            public string Vrect1Str => FormatValue(value: Vrect1, unit: Units.VOLTS,
                                                                                formatter: (val, unit) =>
                                                                                StaticHelpers.FormatVolt(val, unit));
            public string Irect1Str => FormatValue(value: Irect1, unit: Units.AMPERE,
                                                                                formatter: StaticHelpers.FormatCurrent);
            public string Prect1Str => FormatValue(value: Prect1, unit: Units.WATT,
                                                                                formatter: StaticHelpers.FormatPower);
            public string StartTime2Str => FormatValue(value: StartTime2, unit: Units.SECONDS,
                                                                                formatter: StaticHelpers.FormatTime);
            public string EndTime2Str => FormatValue(value: EndTime2, unit: Units.SECONDS,
                                                                                formatter: StaticHelpers.FormatTime);
            public string Vrect2Str => FormatValue(value: Vrect2, unit: Units.VOLTS,
                                                                                formatter: (val, unit) =>
                                                                                StaticHelpers.FormatVolt(val, unit));
            public string Irect2Str => FormatValue(value: Irect2, unit: Units.AMPERE,
                                                                                formatter: StaticHelpers.FormatCurrent);
            public string Prect2Str => FormatValue(value: Prect2, unit: Units.WATT,
                                                                                formatter: StaticHelpers.FormatPower);
            #endregion
        }

        #region Validate Restart After Illegal

        /// <summary>
        /// Measures how long the transmitter takes to restore power after an illegal packet. It
        /// finds the coil drop below the detach limit, then the coil rise above the attach limit
        /// before the next valid ping, and checks the gap against 500 ms. Any missing event gives
        /// an Invalid verdict with a reason instead of a measurement.
        /// </summary>
        public bool Validate_tRestartAftIllegal(List<AssersionMsg> assertMsgs,
                                                                QIMsg illegalPkt,
                                                                double expectedmV_Detach,
                                                                double expectedmV_Attach,
                                                                QITestResult resObj,
                                                                QIMsg validPingAfterIllegal)
        {
            bool status = false;
            try
            {
                AssersionMsg detachCoilAssertMsg;
                AssersionMsg attachCoilAssertMsg;

                // Find returns the earliest COIL_CONDITION assertion that starts after the illegal
                // packet stops with a regulation voltage at or under the detach limit, so the
                // first drop is used even if later ones exist.
                if ((detachCoilAssertMsg = assertMsgs.Find(x => x.msgType == MsgType.COIL_CONDITION && x.dStartTime > illegalPkt.dStopTime && x.voltRegulationVal_mV <= expectedmV_Detach)) != null)
                {
                    // Without a valid ping there is no upper bound for the attach search, so the
                    // test is marked Invalid.
                    if (validPingAfterIllegal != null)
                    {
                        // FindLast picks the latest attach assertion before the valid ping. This
                        // assertion must also come after the illegal packet and must not start
                        // before the detach ends.
                        if ((attachCoilAssertMsg = assertMsgs.FindLast(x => x.msgType == MsgType.COIL_CONDITION && x.dStartTime > illegalPkt.dStopTime && x.dStartTime >= detachCoilAssertMsg.dStopTime && x.voltRegulationVal_mV >= expectedmV_Attach && x.dStartTime < validPingAfterIllegal.dStartTime)) != null)
                        {
                            // The gap runs from the end of the detach assertion to the start of
                            // the attach assertion; e.g. detach stop 3.10 s and attach start 3.45
                            // s give 0.35 s, which passes.
                            double detachCoilStartTime = detachCoilAssertMsg.dStopTime;
                            double attachCoilStartTime = attachCoilAssertMsg.dStartTime;
                            double trestart_afterDetachAttach = attachCoilStartTime - detachCoilStartTime;
                            double expectedtrestart_afterDetachAttach = 0.5;//500ms limit
                            // The limit is inclusive, so exactly 0.5 s passes.
                            if (trestart_afterDetachAttach <= expectedtrestart_afterDetachAttach) resObj.UpdateTestResult(TestResult.PASS);
                            else resObj.UpdateTestResult(TestResult.FAIL);

                            UpdateTestResultswithMapping(resObj, detachCoilAssertMsg.GlobalPktIndex,
                                                        detachCoilStartTime, attachCoilStartTime,
                                                        $"Measured trestart_after_illegal is {StaticHelpers.FormatTime(trestart_afterDetachAttach)}, Limit [<= {500}ms]");
                        }
                        else
                        {
                            resObj.UpdateTestResult(TestResult.Invalid);
                            // The mapped window runs from the illegal packet's start to the stop
                            // time of the last assertion in the list.
                            UpdateTestResultswithMapping(resObj, illegalPkt.GlobalPktIndex,
                                                          illegalPkt.dStartTime,
                                             assertMsgs.LastOrDefault().dStopTime,
                                          $"Uro didn't increased above {expectedmV_Attach / 1000}V after illegal data packet, Unable to measure trestart_after_illegal");
                        }
                    }
                    else
                    {
                        resObj.UpdateTestResult(TestResult.Invalid);
                        UpdateTestResultswithMapping(resObj, illegalPkt,
                                               $"Digital ping after Illegal data packet not found, Verify setup and rerun");
                    }
                }
                else
                {
                    resObj.UpdateTestResult(TestResult.Invalid);
                    UpdateTestResultswithMapping(resObj, illegalPkt.GlobalPktIndex,
                                                   illegalPkt.dStartTime,
                                  assertMsgs.LastOrDefault().dStopTime,
                                               $"Uro didn't dropped below {expectedmV_Detach}mV after illegal data packet, Unable to measure trestart_after_illegal");
                }
            }
            catch (Exception ex)
            {
                // Verdicts written before an exception stay on resObj; the exception is only
                // logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ($"{MethodBase.GetCurrentMethod().Name} : {ex.Message}"));
            }

            return status;
        }

        #endregion

        #region Measuring of Terminate Time1

        /// <summary>
        /// Returns the time in seconds from the end of the illegal packet to power removal and
        /// records it against a 28 ms limit. It returns -1 if an exception occurs before the time
        /// is computed.
        /// </summary>
        public double Validate_Tterminate(QITestResult itest,
                                                List<Measurement> measurementObj,
                                                    Boolean isCoilVoltPkpk,
                                                    QIMsg illegalPkt,
                                                    AssersionMsg coilpkpk_200mv,
                                                    QIMsg askError, QIMsg shutDown)
        {
            double tres = -1;
            try
            {
                // Picks the end event in this order. With coil peak-to-peak checking on, an ASK
                // error counts as an immediate stop (0 s); failing that, the 200 mV coil
                // assertion's start is used; otherwise, or with checking off, the shutdown
                // packet's start. E.g. illegal stop 1.200 s and shutdown start 1.220 s give 0.020
                // s.
                tres = isCoilVoltPkpk && askError != null ? 0 :
                       isCoilVoltPkpk && coilpkpk_200mv != null ? coilpkpk_200mv.dStartTime - illegalPkt.dStopTime :
                                                                          shutDown.dStartTime - illegalPkt.dStopTime;

                double tres_ms = tres * 1000;
                // The time is converted to ms before the comparison, so 0.020 s becomes 20 ms and
                // passes; the limit is inclusive.
                itest.UpdateTestResult(tres_ms <= 28 ? TestResult.PASS : TestResult.FAIL);
                var measDesc = EnumHelper.GetEnumDescription(MeasurmentType.MasterPowerShutdownTime, true);
                string newDescription = $"Measured {measDesc} is {StaticHelpers.FormatTime(tres)}, Limit[ {measDesc} ≤ 28ms] ";
                // A zero result maps the verdict to the shutdown packet itself, since there is no
                // interval to show; this also happens when an end event starts exactly at the
                // illegal packet's stop.
                if (tres == 0)
                {
                    UpdateTestResultswithMapping(itest, shutDown, newDescription);
                    measurementObj?.Add(UpdateMeasurementObj_MPP(MeasurmentType.MasterPowerShutdownTime, shutDown.dStartTime.ToString(),
                                                                            tres_ms,
                                                       Measurement_Unit.Second,
                                                        Measurement_Unit_Prefix.Milli));
                }
                else
                {
                    // Repeats the end-event choice of the ternary above, minus the ASK error case,
                    // to set the right edge of the mapped window.
                    var illegalStopTime = isCoilVoltPkpk && coilpkpk_200mv != null ? coilpkpk_200mv.dStartTime : shutDown.dStartTime;
                    UpdateTestResultswithMapping(itest, illegalPkt.GlobalPktIndex, illegalPkt.dStopTime, illegalStopTime, newDescription);
                    // The measurement is stamped with the illegal packet's stop time as text and
                    // holds the value in milliseconds.
                    measurementObj?.Add(UpdateMeasurementObj_MPP(MeasurmentType.MasterPowerShutdownTime, illegalPkt.dStopTime.ToString(),
                                                                            tres_ms,
                                                       Measurement_Unit.Second,
                                                        Measurement_Unit_Prefix.Milli));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ($"{MethodBase.GetCurrentMethod().Name} : {ex.Message}"));
            }
            return tres;
        }

        #endregion

        #region Measurement of VRECT after illegal

        /// <summary>
        /// Checks VRECT while power is coming back. The window runs from the end of the coil
        /// peak-to-peak assertion to just before the signal strength packet, and the averaged value
        /// must not exceed VRECT_Limit.
        /// </summary>
        public bool VrectMeasurementDuringRestart(AssersionMsg coilpkpkAssert,
                                                     QIMsg sigpacket,
                                                     QITestResult itest, double VRECT_Limit = 19, double tolerance = 0.011)
        {
            bool status = false;
            try
            {
                double measuredVrect = 0;
                // Either missing event leaves no window, so the test is Invalid and no value is
                // measured.
                if (coilpkpkAssert == null)
                {
                    itest.UpdateTestResult(TestResult.Invalid);
                    itest.UpdateTestDesc("Power signal not removed after illegal data packet, unable to measure VRECT");
                }
                else if (sigpacket == null)
                {
                    itest.UpdateTestResult(TestResult.Invalid);
                    itest.UpdateTestDesc("Tester did not send Signal strength data packet, unable to measure VRECT");
                }
                else
                {

                    double exptstartTime = coilpkpkAssert.dStopTime;

                    // tolerance trims the end of the window so that the signal strength packet
                    // itself is left out; with the default 0.011 s and a packet at 1.200 s, the
                    // window ends at 1.189 s.
                    double exptStoptime = sigpacket.dStartTime - tolerance;

                    double exptduration = exptStoptime - exptstartTime;

                    // Reads channel 2 from the real-time data manager, starting 5 ms after the
                    // window start, for the full window length; e.g. start 1.000 s and stop 1.189
                    // s give an average from 1.005 s over 0.189 s. The min and max outputs are not
                    // used.
                    measuredVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, exptstartTime + 0.005, exptduration, out double vrectMin, out double vrectMax);
                    // Rounded to 3 decimals before the inclusive comparison, so 19.0004 V becomes
                    // 19.0 V and passes the default 19 V limit.
                    measuredVrect = Math.Round(measuredVrect, 3);

                    if (measuredVrect <= VRECT_Limit) itest.UpdateTestResult(TestResult.PASS);
                    else itest.UpdateTestResult(TestResult.FAIL);

                    UpdateTestResultswithMapping(itest, coilpkpkAssert.GlobalPktIndex,
                                                  exptstartTime, exptStoptime,
                       $"Measured maximum VRECT is {measuredVrect:##.###}V, measured between {StaticHelpers.FormatTime(exptstartTime)} to {StaticHelpers.FormatTime(exptStoptime)}, Limit [<= {VRECT_Limit}V]");
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (MethodBase.GetCurrentMethod().Name + " --> VrectMeasurement()" + ex));
            }
            return status;
        }

        #endregion

        #region Validation of Operating frequency during Restart

        /// <summary>
        /// Checks that the operating frequency reported after the shutdown packet lies strictly
        /// inside the tolerance band, which is 127.5 kHz to 128.5 kHz by default.
        /// </summary>
        public bool validatefopDuringRestart(QIMsg shutdownMsg,
                                                 QITestResult itest,
                                                 List<AssersionMsg> FWassersionMsgs,
                                                 double negativeTolerance = 127.5,
                                                 double positiveTolerance = 128.5)
        {
            bool status = false;
            AssersionMsg fopMeasInfo = null;
            try
            {
                if (shutdownMsg == null)
                {
                    itest.UpdateTestResult(TestResult.Invalid);
                    itest.UpdateTestDesc("PTx doesn't remove power signal, unable to measure operating frequency");
                }
                else
                {
                    // FindLast takes the most recent FOP assertion whose message index comes after
                    // the shutdown packet's, so the latest reading during the restart is the one
                    // judged.
                    if ((fopMeasInfo = FWassersionMsgs.FindLast(x => x.msgType == MsgType.FOP && x.iMsgInd > shutdownMsg.iMsgInd)) != null)
                    {
                        // Rounded to 0.1 kHz first: 127.96 becomes 128.0 and passes, while 128.5
                        // sits on the bound and fails because both comparisons are strict.
                        var measvalue = Math.Round(fopMeasInfo.F_operatingFreq_kHz, 1);

                        if ((measvalue > negativeTolerance) && (measvalue < positiveTolerance)) itest.UpdateTestResult(TestResult.PASS);
                        else itest.UpdateTestResult(TestResult.FAIL);

                        // Both verdicts are mapped to the same assertion; only the description
                        // text differs.
                        if (itest.TestResult == TestResult.PASS) UpdateTestResultswithMapping(itest, fopMeasInfo,
                                             $"Measured operating frequency: {measvalue}kHz and limit [{negativeTolerance}kHz ~ {positiveTolerance}kHz]");
                        else UpdateTestResultswithMapping(itest, fopMeasInfo,
                                              $"Measured operating frequency is not in expected range {measvalue}kHz, limit [{negativeTolerance}kHz ~ {positiveTolerance}kHz]");

                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.Invalid);
                        itest.UpdateTestDesc("Frequency data not found, verify setup and rerun");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (MethodBase.GetCurrentMethod().Name + " --> validatefop()" + ex));
            }
            return status;
        }


        #endregion

        #endregion
        /// <summary>
        /// Plain data holder that pairs an expected ASK message type, decoded enum and parameter
        /// value with the message type expected in response; the constructor copies its four
        /// arguments unchanged.
        /// </summary>
        public class ExpectedPacketAndResponse
        {
            public MsgType expectedAskMsgType;
            public MsgDecodedEnum expectedMsgDecodedEnum;
            public int expectedParamVal;
            public MsgType expectedResponseMsgType;

            public ExpectedPacketAndResponse(MsgType msg, MsgDecodedEnum enumdecode, int expectedValue, MsgType expectedResponseType)
            {
                this.expectedAskMsgType = msg;
                this.expectedMsgDecodedEnum = enumdecode;
                this.expectedParamVal = expectedValue;
                this.expectedResponseMsgType = expectedResponseType;
            }
        }

        #region Helper Class definations

        /// <summary>
        /// Returns true as soon as any non-null set holds the type; null entries are skipped, and a
        /// null array or no match returns false.
        /// </summary>
        private static bool IsPowerTransmitterDataPacket(MsgType type, ref PacketSetGroup packetSets)
        {
            if (packetSets.powerTransmitterDataPktsSets == null) return false;
            for (int i = 0; i < packetSets.powerTransmitterDataPktsSets.Length; i++)
            {
                HashSet<MsgType> set = packetSets.powerTransmitterDataPktsSets[i];
                if (set != null && set.Contains(type)) return true;
            }
            return false;
        }
        #endregion
    }
}
