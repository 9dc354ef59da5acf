/*
 * Drives an electronic load calibration: for each requested channel it steps the power supply
 * through voltages or sets load currents. It then reads back averaged ADC counts from the streamed
 * load data and gathers reference/count pairs in OutputCalibData. Initiate calls loop per channel;
 * loop calls RunLoadVoltage or runs the current sweep with MeasureAccurateCurrent, and both sweeps
 * use the Get*Count methods. They all share appliedVoltage, appliedCurrent and the measured
 * strings as fields. A stop request, a failed current trim or a normal finish all end in
 * StopAction, which shuts the hardware down and writes the gathered list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Calibration.Communication;
using AppFrameWork;
using TelroTra.Communication;
using TelroTra.SysData;
using TelroTra.Utils;
using TelroTra.SysData.SysRead;

namespace TelroTra.Calib
{
    public class EloadCalibration
    {
        /// <summary>
        /// Backing field for EloadCalStatus; it starts as null.
        /// </summary>
        private string _EloadCalStatus;

        readonly Communication.StreamerData mStreamerData;
        /// <summary>
        /// Taken from the streamer's service object at construction; all load and calibration-path
        /// commands go through its common API controller.
        /// </summary>
        QIAPIEngine qi_Controller;
        /// <summary>
        /// Sweep values in amps and volts, read by the Get*Count methods, which log them and append
        /// them multiplied by 1000.
        /// </summary>
        double appliedCurrent, appliedVoltage;
        /// <summary>
        /// Latest supply readings as text; MeasureAccurateCurrent overwrites measuredCurrent with
        /// the reading it finally accepts.
        /// </summary>
        string measuredCurrent, measuredVoltage;
        readonly CalibOutput calibOutput;
        FramSheet framSheet;

        /// <summary>
        /// Flat output list: for each channel its numeric value, then alternating reference (mV or
        /// mA) and averaged ADC count entries, then ';'. Example: a current point at 1.25 A adds
        /// '1250' followed by its count.
        /// </summary>
        public List<String> OutputCalibData;
        /// <summary>
        /// Set by Stop, read at each StopAction check, and cleared again by StopAction once it has
        /// shut down.
        /// </summary>
        public bool IsStopped { get; private set; } = false;

        public EloadCalibration()
        {
            mStreamerData = new Communication.StreamerData();
            qi_Controller = mStreamerData._mDataStreamServiceObj.m_objTester;
            OutputCalibData = new List<string>();
            calibOutput = new CalibOutput();
            framSheet = new FramSheet();
        }

        public string EloadCalStatus
        {

            get { return _EloadCalStatus; }
            private set
            {
                // The change notification fires only when the text differs from the current
                // status, so an identical message sent twice in a row is reported once.
                if (_EloadCalStatus == value) return;
                _EloadCalStatus = value;
                DisplayMessage.OnDataChanged(this);
            }
        }

        /// <summary>
        /// Runs every listed channel in order. It returns false as soon as a channel is aborted; on
        /// a normal finish the forced StopAction writes the data and the method returns true.
        /// </summary>
        public bool Initiate(bool gain, List<EloadChannels> eloadChannels, EloadMode eloadMode = EloadMode.STATIC)
        {
            bool returnType = false;

            // Clears any stop request left from before, so the new run does not end at its first
            // check.
            IsStopped = false;

            EloadCalStatus = "Elaod calibration started";
            try
            {
                if (qi_Controller.m_CommonAPIcontroller.DisableResistiveLoadSelection(ResLoadSel.NONE)) EloadCalStatus = "Disabled Resistive Load";
                if (qi_Controller.m_CommonAPIcontroller.CalibrationPathEnable(CalibPath.Enable, ClaibChannelPath.Gain0)) EloadCalStatus = "Enabled eload path";
                mStreamerData.ReadEload(false);

                // Drops results from an earlier run; the list is written out only inside
                // StopAction.
                OutputCalibData.Clear();

                foreach (EloadChannels channel in eloadChannels)
                {
                    //For ADC Counts
                    OutputCalibData.Add(((int)channel).ToString());
                    // A false result comes only after StopAction has shut down and written the
                    // partial list, so the method just returns.
                    if (!loop(channel, gain)) return false;
                    OutputCalibData.Add(";");
                }
                // A forced stop on normal completion does the same shutdown and writes the full
                // list.
                StopAction(true);
                returnType = true;
             }
            catch (Exception ex)
            {
                // An exception leaves the result false; this path does not call StopAction.
                HelperModule.Debug("EloadCalibration -> Initiate: ", ex);
            }
            return returnType;
        }

        /// <summary>
        /// Only sets the flag; the running calibration sees it at its next StopAction check, which
        /// does the shutdown.
        /// </summary>
        public void Stop()
        {
            IsStopped = true;
        }

        /// <summary>
        /// Runs one channel. Voltage channels use a 0.1 A supply limit and a voltage sweep; current
        /// channels use a 3.5 A limit at 5 V with a load-current sweep. Returns false only after a
        /// stop has been handled.
        /// </summary>
        private bool loop(EloadChannels channel, bool gain)
        {
            // Each channel starts with the supply at 0 V and switched on.
            PowerSupply.SetVoltage("0");
            PowerSupply.PowerSupplyONOFF(true);

            if (StopAction()) return false;
            else
            {
                EloadCalStatus = "Calibrating for " + channel;
                if (channel == EloadChannels.LoadVoltage || channel == EloadChannels.BaseboardLoadVoltage)
                {
                    PowerSupply.SetCurrentLimit("0.1");
                    // Because && binds before ||, LoadVoltage always takes Gain0 here whatever
                    // gain is, and BaseboardLoadVoltage takes Gain0 only when gain is false.
                    if (channel == EloadChannels.LoadVoltage || channel == EloadChannels.BaseboardLoadVoltage && !gain)
                    {
                        EloadCalStatus = "Eload gain path enabled :" + ClaibChannelPath.Gain0;
                        if (!RunLoadVoltage(channel, ClaibChannelPath.Gain0)) return false;
                    }
                    else if (channel == EloadChannels.BaseboardLoadVoltage & gain)
                    {
                        // With gain set, the baseboard channel runs the whole voltage sweep once
                        // for each path value 0, 1 and 2.
                        for (int i = 0; i < 3; i++)
                        {
                            EloadCalStatus = "Eload gain path enabled :" + ((ClaibChannelPath)i).ToString();
                            if (!RunLoadVoltage(channel, (ClaibChannelPath)i)) return false;
                        }
                    }
                }

                if (channel == EloadChannels.BaseBoardLoadCurrent || channel == EloadChannels.LoadCurrent)
                {
                    PowerSupply.SetCurrentLimit("3.5");
                    if (PowerSupply.SetVerifyVoltage("5"))
                    {
                        appliedCurrent = 0;
                        // Steps through 0, 0.25 … 3.0 A (13 values). 0.25 is exact in binary, so
                        // the == tests below match, and skipping 2.25 and 2.75 leaves 11
                        // calibration points.
                        while (appliedCurrent <= 3)
                        {
                            if (StopAction()) return false;

                            //For maintain the readings stay in to the region
                            if (appliedCurrent == 2.25 || appliedCurrent == 2.75) { }
                            else
                            {
                                // Setpoint in mA: 1.25 A becomes 1250. The supply reading then
                                // decides whether it needs trimming.
                                qi_Controller.m_CommonAPIcontroller.SetEload((int)(appliedCurrent * 1000), Eload.Current, EloadMode.STATIC, StepIncDec.Disable, channel);

                                EloadCalStatus = "Drawing eLoad Currnet";

                                //Wait for load
                                HelperModule.Sleep(3000);

                                EloadCalStatus = "Loading...";
                                // The supply's reading of what the load draws, compared with the
                                // target in MeasureAccurateCurrent.
                                measuredCurrent = PowerSupply.MeasureCurrent(RigolChannels.Channel1).Trim();

                                if (!MeasureAccurateCurrent(channel)) return false;

                                GetCurrentCount(channel);
                            }
                            appliedCurrent += 0.25;
                        }
                    }
                    else
                    {
                        EloadCalStatus = "Error setting voltage";
                    }
                }
                return true;
            }

        }

        /// <summary>
        /// Trims the load until the supply reading lies within 2 mA of appliedCurrent, stepping it
        /// down or up and re-reading every 100 ms. Example: a 1.5 A target accepts 1.4985, but
        /// 1.503 steps the load down. A 0 A target is accepted unchecked. An unparsable reading
        /// throws, which forces a stop and returns false. Otherwise it returns true once in range,
        /// or false when a stop is requested.
        /// </summary>
        private bool MeasureAccurateCurrent(EloadChannels eloadChannel)
        {
            try
            {
                if (appliedCurrent == 0) return true;
                double measuredCurrentIntr = Convert.ToDouble(measuredCurrent, CultureInfo.InvariantCulture);
                double thersoldH = appliedCurrent + 0.002;
                double thersoldL = appliedCurrent - 0.002;
                // This first test lets a reading exactly on a bound pass, but inside the loop a
                // reading on a bound keeps trimming; only values strictly inside end the loop.
                if (measuredCurrentIntr > thersoldH || measuredCurrentIntr < thersoldL)
                {
                    measuredCurrentIntr = Convert.ToDouble(PowerSupply.MeasureCurrent(RigolChannels.Channel1), CultureInfo.InvariantCulture);
                    measuredCurrent = measuredCurrentIntr.ToString();
                    do
                    {
                        if (StopAction()) return false;
                        if (measuredCurrentIntr > appliedCurrent)
                            qi_Controller.m_CommonAPIcontroller.SetEload(EloadCurrent.Dec, 2, 1, AppFrameWork.Eload.Current, EloadMode.STATIC, StepIncDec.Enable, eloadChannel);
                        if (measuredCurrentIntr < appliedCurrent)
                            qi_Controller.m_CommonAPIcontroller.SetEload(EloadCurrent.Inc, 2, 1, AppFrameWork.Eload.Current, EloadMode.STATIC, StepIncDec.Enable, eloadChannel);
                        HelperModule.Sleep(100);

                        measuredCurrentIntr = Convert.ToDouble(PowerSupply.MeasureCurrent(RigolChannels.Channel1), CultureInfo.InvariantCulture);
                        measuredCurrent = measuredCurrentIntr.ToString();

                        if (measuredCurrentIntr >= thersoldH || measuredCurrentIntr <= thersoldL)
                            continue;
                        break;

                    } while (true);

                }
                // Keeps the accepted reading for GetCurrentCount to log.
                measuredCurrent = measuredCurrentIntr.ToString();
            }
            catch(Exception ex)
            {
                HelperModule.Debug("MeasureAccurateCurrent : ", ex);
                StopAction(true);
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Waits 1 s, averages the streamed ADC count for the channel, logs it, and appends the
        /// voltage in mV (7.5 V gives 7500) followed by the count.
        /// </summary>
        private void GetVoltageCount(EloadChannels eloadChannel)
        {
            EloadCalStatus = "Configured Eload";
            HelperModule.Sleep(1000);

            EloadCalStatus = "Reading eload";
            List<EloadStreamData> mLinkedData = mStreamerData.GetEoadData();
            int mtipActDataADC = mStreamerData.GetAverageEloadData(mLinkedData, eloadChannel);

            EloadCalStatus = "-----------------";
            EloadCalStatus = "Applied voltage : " + appliedVoltage.ToString("#.#### V");
            EloadCalStatus = "Measeure Voltage : " + measuredVoltage;
            EloadCalStatus = "Received ADC Count : " + mtipActDataADC.ToString();
            EloadCalStatus = "-----------------";

            OutputCalibData.Add((appliedVoltage * 1000).ToString());
            OutputCalibData.Add(mtipActDataADC.ToString());
        }

        /// <summary>
        /// Works like GetVoltageCount but waits 2 s and appends the current in mA with its count.
        /// </summary>
        private void GetCurrentCount(EloadChannels eloadChannel)
        {
            EloadCalStatus = "Configured Eload";
            HelperModule.Sleep(2000);
            EloadCalStatus = "Reading eload";

            List<EloadStreamData> mLinkedData = mStreamerData.GetEoadData();
            int mtipActDataADC = mStreamerData.GetAverageEloadData(mLinkedData, eloadChannel);

            EloadCalStatus = "-----------------";
            EloadCalStatus = "Applied Current : " + appliedCurrent.ToString("#.#### A");
            EloadCalStatus = "Measeure Current : " + Convert.ToDouble(measuredCurrent).ToString("#.#### A");
            EloadCalStatus = "Received ADC Count : " + mtipActDataADC.ToString();
            EloadCalStatus = "-----------------";

            OutputCalibData.Add((appliedCurrent * 1000).ToString());
            OutputCalibData.Add(mtipActDataADC.ToString());
        }

        /// <summary>
        /// When Stop was requested or forceStop is set: stops the stream, sets 0 V, disables the
        /// load and switches the supply off. It then writes OutputCalibData under the controller
        /// serial number using the C3Rev1Eload sheet, clears IsStopped and returns true. An abort
        /// therefore writes whatever has been gathered so far.
        /// </summary>
        private bool StopAction(bool forceStop = false)
        {
            bool isStopped = false;
            //If it's manually requested for abortion
            if (IsStopped || forceStop)
            {
                EloadCalStatus = "Stopping calibration";
                mStreamerData.StopEload(5000);
                PowerSupply.SetVoltage("0");
                qi_Controller.m_CommonAPIcontroller.SetEload(0, Eload.Disable, EloadMode.STATIC, StepIncDec.Disable, EloadChannels.NONE);
                PowerSupply.PowerSupplyONOFF(false);

                calibOutput.Write(OutputCalibData,Controller.SerialNumber, framSheet.C3Rev1Eload);

                EloadCalStatus = "Calibration stopped";

                //Reset here for next time calibration
                IsStopped = false;

                isStopped = true;
            }
            return isStopped;
        }

        /// <summary>
        /// Sweeps 0 to 25 V in 2.5 V steps (11 values, exact in binary); skipping 22.5 V leaves 10
        /// points. A step whose voltage cannot be set is reported and adds nothing to the output.
        /// </summary>
        private bool RunLoadVoltage(EloadChannels channel, ClaibChannelPath gain)
        {
            // Only the baseboard channel switches to the requested gain path before sweeping.
            if(channel == EloadChannels.BaseboardLoadVoltage)
            {
                if (qi_Controller.m_CommonAPIcontroller.CalibrationPathEnable(CalibPath.Enable, gain)) EloadCalStatus = "Enabled eload path";
            }

            appliedVoltage = 0;
            while (appliedVoltage <= 25)
            {
                if (StopAction()) return false;

                //For maintain the readings stay in to the region
                if (appliedVoltage == 22.5) { }
                else if(PowerSupply.SetVerifyVoltage(appliedVoltage.ToString(CultureInfo.InvariantCulture)))
                {
                    // A reading that fails to parse leaves 0.
                    double.TryParse(PowerSupply.MeasureVoltage(RigolChannels.Channel1), NumberStyles.Float, CultureInfo.InvariantCulture, out double d_measuredVoltage);
                    measuredVoltage = d_measuredVoltage.ToString("#.####");
                    HelperModule.Sleep(1000);

                    // The load is set to 0 current before the count is read.
                    qi_Controller.m_CommonAPIcontroller.SetEload(0, Eload.Current, EloadMode.STATIC, StepIncDec.Disable, channel);

                    GetVoltageCount(channel);
                }
                else
                {
                    EloadCalStatus = "Error setting voltage";
                }

                appliedVoltage += 2.5;
            }
            return true;
        }


    }
}
