/*
 * Runs a base-board ADC calibration: for each requested channel it steps a power-supply voltage or
 * an electronic-load current through fixed set points, reads the board's ADC counts through the
 * streamer and logs the averages, optionally with digital multimeter readings. Initiate calls
 * InitialSetupCheck once, then Start per channel, which dispatches to RunVoltage or RunCurrent;
 * these call GetVoltageCount or GetCurrentCount at each point. Results build up in
 * OutputCalibData, which StopAction passes to CalibOutput to write. Stop only sets a flag that the
 * sweep loops poll, and status text reaches the UI through two change-notifying properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra.Communication;
using TelroTra.SysData;
using TelroTra.SysData.Communication;
using TelroTra.SysData.SysRead;
using TelroTra.Utils;

namespace TelroTra.Calib
{
    public class BBCalibration
    {
        #region public variable

        /// <summary>
        /// True from the start of Initiate until StopAction or the end of the run; a second
        /// Initiate call while it is true returns false without doing anything.
        /// </summary>
        public bool IsRunning { get; private set; }
        #endregion public variable

        #region Private variable

        /// <summary>
        /// Set by Stop and reset by InitialSetupCheck; RunVoltage, RunCurrent and
        /// MeasureAccurateCurrent poll it between steps and return false when it is set.
        /// </summary>
        private bool _isStopCalibration;

        /// <summary>
        /// Effective DMM flag for the channel being calibrated; Initiate overwrites it per channel,
        /// so it can differ from the value the caller passed.
        /// </summary>
        private bool isDmmValues;

        private readonly CalibOutput calibOutput;
        private readonly StreamerData mStreamerData;
        private readonly QIAPIEngine qi_Controller;

        /// <summary>
        /// Current set point in amps for the running current sweep; GetCurrentCount and
        /// MeasureAccurateCurrent read it rather than taking a parameter.
        /// </summary>
        private double appliedCurrent;
        private double appliedVoltage;

        private string _bbCalStatus;
        private string _bbStreamerUpdate;

        private string measuredCurrent;
        private string measuredVoltage;

        /// <summary>
        /// Multimeter readings in millivolts as whole-number strings, filled by the sweeps and read
        /// by the Get...Count methods.
        /// </summary>
        private string measuredVoltageDmm;
        private string measuredCurrentDmm;
        private List<ADC_Channel> calibrationChannels;

        /// <summary>
        /// When true the streamer is started on every channel in calibrationChannels at each point;
        /// only the current channel's data is read back either way.
        /// </summary>
        private bool isMultiChannel = false;
        private readonly FramSheet framSheet;
        private string calibrationSheet = "";
        /// <summary>
        /// Flat output list: channel number, then pairs of set point ×1000 and average ADC count,
        /// then ";", then any DMM block; CalibOutput.Write parses this order.
        /// </summary>
        private readonly List<string> OutputCalibData;
        /// <summary>
        /// DMM block for the current channel only; Initiate appends it to OutputCalibData and
        /// clears it after each channel.
        /// </summary>
        private readonly List<string> OutputCalib_DMM_Data;
        #endregion Private variable

        #region Function

        /// <summary>
        /// The tester controller comes from the streamer service, so the streamer and the load or
        /// path commands share one connection object.
        /// </summary>
        public BBCalibration()
        {
            mStreamerData = new StreamerData();
            qi_Controller = mStreamerData._mDataStreamServiceObj.m_objTester;
            calibOutput = new CalibOutput();
            OutputCalibData = new List<string>();
            OutputCalib_DMM_Data = new List<string>();
            calibrationChannels = new List<ADC_Channel>();
            framSheet = new FramSheet();
        }

        /// <summary>
        /// Returns true only when every channel's sweep finished; a setup failure, a Cancel in the
        /// per-channel prompt, a failed Start or an exception returns false. On every exit after
        /// IsRunning is set, StopAction(true) is called, so the supply is switched off and any
        /// collected data is written.
        /// </summary>
        public bool Initiate(List<ADC_Channel> bbChannels, bool multiCh, bool dmmValues, EXT_Coil_Voltage eXT_Coil_)
        {
            var status = false;
            if (IsRunning)
                return false;
            IsRunning = true;
            BBCalStatus = "Checking initial parameters";
            if (!InitialSetupCheck(bbChannels, multiCh, dmmValues))
            {
                StopAction(true);
                return false;
            }

            // Keeps the caller's DMM choice, because isDmmValues is overwritten per channel below
            // and has to be restored for later channels.
            var isDM = isDmmValues;
            BBCalStatus = "Base Board calibration started";
            try
            {

                if (qi_Controller.m_CommonAPIcontroller.DisableResistiveLoadSelection(ResLoadSel.NONE)) BBCalStatus = "Disabled Resistive Load";
                OutputCalibData.Clear();
                OutputCalib_DMM_Data.Clear();
                foreach (var BBChannel in bbChannels)
                {
                    // The coil-current channel is skipped with a status message and adds nothing
                    // to the output.
                    if (BBChannel == ADC_Channel.BANK2_Coil_Current)
                    {
                        BBCalStatus = BBChannel.ToString() + " channel is not implimented yet \nMoving to next channel";
                    }
                    else
                    {
                        // These two gain channels never collect DMM values, even when the caller
                        // asked for them.
                        if (BBChannel == ADC_Channel.BANK3_Programmable_Gain_1_Rectified_Voltage ||
                            BBChannel == ADC_Channel.BANK3_Programmable_Gain_2_Rectified_Voltage)
                        {
                            isDmmValues = false;
                        }
                        else isDmmValues = isDM;
                        BBCalStatus = "Calibrating for " + BBChannel.ToString();
                        // Blocks on a modal prompt before each channel; Cancel ends the whole run
                        // through StopAction, and channels already finished are still written.
                        var check = MessageBox.Show("Check the setup before calibration start \n Ch - " + BBChannel.ToString(), "INFORMATION", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                        if (check == DialogResult.Cancel)
                        {
                            StopAction(true);
                            return false;
                        }
                        // The channel's enum value opens its block; CalibOutput.Write matches it
                        // against the CHANNEL_NO rows of the sheet.
                        OutputCalibData.Add(((int)BBChannel).ToString());
                        // Puts the DMM block's leading marker into OutputCalib_DMM_Data before the
                        // sweep adds its pairs.
                        if(isDmmValues)DMM_ADC_VALUE(BBChannel, eXT_Coil_);
                        
                        if (!Start(BBChannel))
                        {
                            StopAction(true);
                            return false;
                        }

                        // Both blocks end with ";" so CalibOutput.Write can find where each
                        // channel's values stop.
                        OutputCalibData.Add(";");
                        if(isDmmValues)OutputCalib_DMM_Data.Add(";");

                        // Moves the DMM block behind the ADC block, giving per channel: number,
                        // ADC pairs, ";", DMM marker (if any), DMM pairs, ";".
                        foreach (var temp in OutputCalib_DMM_Data)
                            OutputCalibData.Add(temp);
                        OutputCalib_DMM_Data.Clear();
                    }


                }

            // StopAction(true) here writes the output file; it sets IsRunning to false itself as
            // well.
            StopAction(true);
            IsRunning = false;
            status = true;
            }
            catch (Exception e)
            {
                HelperModule.Debug(" BBCalibration - Initiate() : ", e);
                StopAction(true);
                IsRunning = false;
            }

            // Status is set to true only when every channel completed.
            return status;
        }

        /// <summary>
        /// Only raises the flag; the run ends at the sweep's next poll, and Initiate then calls
        /// StopAction.
        /// </summary>
        public void Stop()
        {
            _isStopCalibration = true;
        }

        #endregion Function

        #region Private function
        /// <summary>
        /// Check All Initial parameters
        /// </summary>
        /// <returns>Final status of the intital set up</returns>
        private bool InitialSetupCheck(List<ADC_Channel> bbChannels, bool multiCh, bool dmmValues)
        {
            // Stores the run parameters in fields that the sweep and count methods read instead of
            // taking them as arguments.
            isMultiChannel = multiCh;
            calibrationChannels = bbChannels;
            _isStopCalibration = false;
 
                // Always uses the same calibration sheet from FramSheet, whatever channels are
                // chosen.
                calibrationSheet = framSheet.C3Rev1Baseboard;
            isDmmValues = dmmValues;
            // Switches the supply on, sets 1 V, then returns it to 0 V and off, leaving it off for
            // Start to enable per channel.
            if (PowerSupply.IsOpen)
            {
                PowerSupply.PowerSupplyONOFF(true);
                PowerSupply.SetVerifyVoltage("1");
                BBCalStatus = "Power supply connected";
                PowerSupply.SetVoltage("0");
                PowerSupply.PowerSupplyONOFF(false);
            }
            else
            {
                BBCalStatus = "Power supply not connected \nplease check the connection and re-run the calibration";
                return false;
            }


            // With DMM values the multimeter must be connected; without them it is not needed.
            if (dmmValues)
            {
                if (DigitalMultimeter.IsOpen) BBCalStatus = "Digital multimeter connected";
                else
                {
                    BBCalStatus = "Digital multimeter is not connected \nplease check the connection and re-run the calibration";
                    return false;
                }
            }
            else
            {
                BBCalStatus = "Calibration without digital multimeter values";
            }


            return true;
        }

        /// <summary>
        /// Property changed event for displaying calibration status
        /// </summary>
        public string BBCalStatus
        {
            get => _bbCalStatus;
            private set
            {
                // Assigning the same text twice in a row raises no event; for example the closing
                // separator of one point and the opening separator of the next show once.
                if (_bbCalStatus == value) return;
                _bbCalStatus = value;
                DisplayMessage.OnBaseBoardDataChanged(this);
            }
        }

        /// <summary>
        /// Property changed event for displaying calibration Streamer values
        /// </summary>
        public string BBStreamerUpdate
        {
            get => _bbStreamerUpdate;
            private set
            {
                // Same duplicate suppression as BBCalStatus, so consecutive identical separator
                // lines appear only once.
                if (_bbStreamerUpdate == value) return;
                _bbStreamerUpdate = value;
                DisplayMessage.OnBaseBoardStreamerDataChanged(this);
            }
        }

        /// <summary>
        /// when called action will be stop after stopping streamer turning of the power supply and
        /// printing out the calibration output and updating IsRunning to false
        /// </summary>
        /// <param name="end">if true action will be stopped when stop even is generated</param>
        /// <returns>stop status</returns>
        private bool StopAction(bool end = false)
        {
            try
            {
                // With end false and no stop requested nothing is done and false is returned;
                // every call in this file passes true, so the shutdown always runs.
                if (_isStopCalibration | end)
                {
                    if (end) BBCalStatus = "Calibration ended";
                    else BBCalStatus = "Calibration stopped";
                    PowerSupply.SetVoltage("0");
                    BBCalStatus = "Stopping streamer...";
                    mStreamerData.StopStreamer();
                    BBCalStatus = "Turning of the power supply...";
                    PowerSupply.PowerSupplyONOFF(false);
                    BBCalStatus = "printing calibration output";
                    // Data is written only when at least one entry was collected; Write also shows
                    // a message box and opens the output folder.
                    if(OutputCalibData.Count > 0)calibOutput.Write(OutputCalibData, Controller.SerialNumber,calibrationSheet);
                    IsRunning = false;
                    return true;
                }
            }
            catch (Exception e)
            {
                HelperModule.Debug("BBCalibration StopAction :", e);
                return false;
            }
            return false;
        }
        /// <summary>
        /// Start Baseboard Calibration
        /// </summary>
        private bool Start(ADC_Channel channel)
        {
            // Each channel starts from 0 V with the output on and the resistive load disabled, and
            // ends with the supply back at 0 V and off.
            var result = true;
            PowerSupply.SetVoltage("0");
            PowerSupply.PowerSupplyONOFF(true);
            if (qi_Controller.m_CommonAPIcontroller.DisableResistiveLoadSelection(ResLoadSel.NONE))
                BBCalStatus = "Disabled Resistive Load";

            #region enable eload path
            // The coil channels use Coil_Calibration_Path_Enable instead of the eload calibration
            // path, so the path is switched only for the other channels.
            if (channel != ADC_Channel.BANK1_Coil_Voltage && channel != ADC_Channel.BANK2_Coil_Current)
                if (qi_Controller.m_CommonAPIcontroller.CalibrationPathEnable(CalibPath.Enable, channel)) BBCalStatus = "Enabled eload path";
            #endregion enable eload path

            #region RunCalibration
            switch (channel)
            {
                case ADC_Channel.BANK1_Coil_Voltage:
                case ADC_Channel.BANK3_Programmable_Gain_0_Rectified_Voltage:
                case ADC_Channel.BANK3_Programmable_Gain_1_Rectified_Voltage:
                case ADC_Channel.BANK3_Programmable_Gain_2_Rectified_Voltage:
                case ADC_Channel.BANK4_Fixed_Gain_Rectified_voltage:
                    // Voltage channels run with a 0.2 A supply current limit; each point's voltage
                    // is set inside RunVoltage.
                    PowerSupply.SetCurrentLimit("0.2");
                    if (channel == ADC_Channel.BANK1_Coil_Voltage)
                    {
                        BBCalStatus = "Coil voltage path is enabled";
                        qi_Controller.m_CommonAPIcontroller.Coil_Calibration_Path_Enable();
                        result = RunVoltage(channel);
                    }
                    else
                    {

                        result = RunVoltage(channel);
                    }
                    break;

                case ADC_Channel.BANK2_Coil_Current:
                case ADC_Channel.BANK3_Rectified_Current_High_Side:
                case ADC_Channel.BANK4_Rectified_Current_Low_side:
                    if (channel != ADC_Channel.BANK2_Coil_Current)
                    {
                        // Current channels need a 3.5 A limit and a fixed 5 V supply; if the 5 V
                        // cannot be verified no sweep runs and result stays true.
                        PowerSupply.SetCurrentLimit("3.5");
                        if (PowerSupply.SetVerifyVoltage("5")) result = RunCurrent(channel);
                        else BBCalStatus = "Error setting voltage";
                    }
                    else
                    {
                        qi_Controller.m_CommonAPIcontroller.Coil_Calibration_Path_Enable();
                    }
                    break;
            }
            #endregion RunCalibration

            #region disable eload path
            // Mirrors the enable step above so the eload path is closed again for the same
            // channels.
            if (channel != ADC_Channel.BANK1_Coil_Voltage && channel != ADC_Channel.BANK2_Coil_Current)
                if (qi_Controller.m_CommonAPIcontroller.CalibrationPathEnable(CalibPath.Disable, channel)) BBCalStatus = "Enabled eload path";
            #endregion disable eload path

            PowerSupply.SetVoltage("0");
            PowerSupply.PowerSupplyONOFF(false);
            return result;
        }

        /// <summary>
        /// Sweeps the eload from 0 A to 3.0 A in 0.25 A steps and leaves out 2.75 A, giving 12
        /// points; the steps are exact in binary, so the equality test matches. Returns false on a
        /// stop request or a failed current adjustment.
        /// </summary>
        private bool RunCurrent(ADC_Channel channel)
        {

            appliedCurrent = 0;
            while (appliedCurrent <= 3.0)
            {
                if (appliedCurrent == 2.75)
                {

                }
                else
                {

                    if (_isStopCalibration) return false;
                    // The load takes milliamps as an int, for example 1.25 A becomes 1250.
                    qi_Controller.m_CommonAPIcontroller.SetEload((int)(appliedCurrent * 1000), Eload.EL1, EloadMode.CV_Mode, StepIncDec.Disable, null);
                    BBCalStatus = "Drawing eLoad Currnet";

                    BBCalStatus = "Loading...";
                    HelperModule.Sleep(2000);
                    measuredCurrent = PowerSupply.MeasureCurrent(RigolChannels.Channel1).Trim();
                    // The multimeter voltage is stored ×1000 as the current value, rounded to a
                    // whole number, for example 0.5004 gives "500".
                    measuredCurrentDmm = (DigitalMultimeter.GetVoltage() * 1000).ToString("###0");
                    // Trims the load until the supply reading matches the set point before the ADC
                    // counts are taken.
                    if (!MeasureAccurateCurrent()) return false;
                    GetCurrentCount(channel);
                }
                appliedCurrent += 0.25;
            }
            return true;
        }


        /// <summary>
        /// Sweeps the supply from 0 V to 25 V in 2.5 V steps and leaves out 22.5 V, giving 10
        /// points; a point whose voltage cannot be verified is skipped with a status message, not
        /// treated as a failure. Only a stop request returns false.
        /// </summary>
        private bool RunVoltage(ADC_Channel channel)
        {
            appliedVoltage = 0;
            while (appliedVoltage <= 25)
            {
                if (appliedVoltage == 22.5)
                {

                }
                else
                {
                    if (_isStopCalibration) return false;
                    // The invariant culture keeps the decimal point, for example "2.5", whatever
                    // the machine's locale.
                    if (PowerSupply.SetVerifyVoltage(appliedVoltage.ToString(CultureInfo.InvariantCulture)))
                    {
                        qi_Controller.m_CommonAPIcontroller.SetEloadOff(Eload.EL2);
                        measuredVoltage = PowerSupply.MeasureVoltage(RigolChannels.Channel1);
                        // The absolute multimeter value in millivolts, for example -2.4987 V gives
                        // "2499".
                        measuredVoltageDmm = (Math.Abs(DigitalMultimeter.GetVoltage()) * 1000).ToString("###0");
                        HelperModule.Sleep(1000);
                        GetVoltageCount(channel);
                    }
                    else
                    {
                        BBCalStatus = "Error setting voltage";
                    }
                }
                appliedVoltage += 2.5;
            }
            return true;
        }

        /// <summary>
        /// Restarts the streamer for each point, waits 1 s, reads the DMA buffer and records only
        /// the record whose channel number matches the calibrated channel; if none matches, nothing
        /// is added for that point.
        /// </summary>
        private void GetVoltageCount(ADC_Channel eloadChannel)
        {
            if (!isMultiChannel )mStreamerData.StartStreamer(eloadChannel);
            else    mStreamerData.StartStreamer(calibrationChannels);
            HelperModule.Sleep(1000);

            // Only the calibrated channel is requested, even when the streamer was started on
            // several channels.
            var rdmaReadOut1 = mStreamerData.ReadDMA(new List<MeasurementChannels>{ConvertChannels.ToStreamer(eloadChannel)});

            foreach (var rawData in rdmaReadOut1)
            {
                if ((int)(ConvertChannels.ToStreamer(eloadChannel)) != rawData.ChannelNumber) continue;
                BBStreamerUpdate = "--------------------------------------------------------------------";
                BBStreamerUpdate = rawData.RawDataStringFormate;
                BBStreamerUpdate = "--------------------------------------------------------------------";
                BBCalStatus = "--------------------------------------------------------------------";
                BBCalStatus = "Applied voltage : " + appliedVoltage.ToString("#.#### V");
                BBCalStatus = "Measeure Voltage : " + measuredVoltage;
                BBCalStatus = "Measured Digital MM Voltage :" + measuredVoltageDmm;
                BBCalStatus = "--------------------------------------------------------------------";
                BBCalStatus = "Maximum repeated count : " + rawData.MaxRepeatedADCCount;
                BBCalStatus = "Maximum count : " + rawData.MaxADCValue;
                BBCalStatus = "Minimum count : " + rawData.MinADCValue;
                BBCalStatus = "Average count : " + rawData.AvgADCValue;
                BBCalStatus = "Total Data for Average: " + rawData.Data.Count;
                BBCalStatus = "Total Raw Data count : " + rawData.TotalRawData;
                BBCalStatus = "--------------------------------------------------------------------";
                // Set point in millivolts followed by the average count, for example 7.5 V gives
                // "7500" and then the average.
                OutputCalibData.Add((appliedVoltage * 1000).ToString());
                OutputCalibData.Add((rawData.AvgADCValue).ToString());
                // The DMM pair uses the same millivolt key so both blocks line up point by point.
                if (isDmmValues)
                {
                    OutputCalib_DMM_Data.Add((appliedVoltage * 1000).ToString());
                    OutputCalib_DMM_Data.Add(measuredVoltageDmm);
                }
                break;
            }
        }

        /// <summary>
        /// Same as GetVoltageCount but waits 3 s before reading, and records the set point in
        /// milliamps with the multimeter value.
        /// </summary>
        private void GetCurrentCount(ADC_Channel eloadChannel)
        {
            if (!isMultiChannel) mStreamerData.StartStreamer(eloadChannel);
            else mStreamerData.StartStreamer(calibrationChannels);
            HelperModule.Sleep(3000);
            var rdmaReadOut1 = mStreamerData.ReadDMA(new List<MeasurementChannels> { ConvertChannels.ToStreamer(eloadChannel) });

            foreach (var rawData in rdmaReadOut1)
            {
                if ((int)(ConvertChannels.ToStreamer(eloadChannel)) != rawData.ChannelNumber) continue;
                BBStreamerUpdate = "--------------------------------------------------------------------";
                BBStreamerUpdate = rawData.RawDataStringFormate;
                BBStreamerUpdate = "--------------------------------------------------------------------";
                BBCalStatus = "--------------------------------------------------------------------";
                BBCalStatus = "Applied Current : " + appliedCurrent.ToString("#.#### V");
                BBCalStatus = "Measeure Current : " + measuredCurrent;
                BBCalStatus = "Measured Digital MM Current :" + measuredCurrentDmm;
                BBCalStatus = "--------------------------------------------------------------------";
                BBCalStatus = "Maximum repeated count : " + rawData.MaxRepeatedADCCount;
                BBCalStatus = "Maximum count : " + rawData.MaxADCValue;
                BBCalStatus = "Minimum count : " + rawData.MinADCValue;
                BBCalStatus = "Average count : " + rawData.AvgADCValue;
                BBCalStatus = "Total Data for Average: " + rawData.Data.Count;
                BBCalStatus = "Total Raw Data count : " + rawData.TotalRawData;
                BBCalStatus = "--------------------------------------------------------------------";
                OutputCalibData.Add((appliedCurrent * 1000).ToString());
                OutputCalibData.Add((rawData.AvgADCValue).ToString());
                if (isDmmValues)
                {
                    OutputCalib_DMM_Data.Add((appliedCurrent * 1000).ToString());
                    OutputCalib_DMM_Data.Add(measuredCurrentDmm);
                }
                break;
            }
        }

        /// <summary>
        /// Returns true at once at 0 A. Otherwise it accepts readings within ±0.002 A of the set
        /// point; a reading outside makes it step the load up or down one step at a time,
        /// re-measuring after 1 s, until the reading lies strictly inside the window. Only a stop
        /// request or an exception ends that loop otherwise, and both return false.
        /// </summary>
        private bool MeasureAccurateCurrent()
        {
            try
            {
                if (appliedCurrent == 0) return true;
                var iMea = Convert.ToDouble(measuredCurrent, CultureInfo.InvariantCulture);
                // Tolerance window, for example 1.5 A gives 1.498 to 1.502 A.
                var offset = appliedCurrent + 0.002;
                var offsetm = appliedCurrent - 0.002;
                if (iMea > offset || iMea < offsetm)
                {
                    iMea = Convert.ToDouble(PowerSupply.MeasureCurrent(RigolChannels.Channel1), CultureInfo.InvariantCulture);
                    measuredCurrent = iMea.ToString();
                    // The loop exits only when the reading is strictly inside the window, so a
                    // reading exactly on a bound keeps adjusting.
                    do
                    {
                        if (_isStopCalibration) return false;
                        if (iMea > appliedCurrent)
                            qi_Controller.m_CommonAPIcontroller.SetEload(EloadCurrent.Dec, 2, 1, Eload.EL1, EloadMode.CV_Mode, StepIncDec.Enable, EloadChannels.NONE);
                        if (iMea < appliedCurrent)
                            qi_Controller.m_CommonAPIcontroller.SetEload(EloadCurrent.Inc, 2, 1, Eload.EL1, EloadMode.CV_Mode, StepIncDec.Enable, EloadChannels.NONE);
                        HelperModule.Sleep(1000);
                        iMea = Convert.ToDouble(PowerSupply.MeasureCurrent(RigolChannels.Channel1), CultureInfo.InvariantCulture);
                        measuredCurrent = iMea.ToString();
                        measuredCurrentDmm = (DigitalMultimeter.GetVoltage() * 1000).ToString("####");
                    } while ((iMea >= offset || iMea <= offsetm));
                }
                measuredCurrent = iMea.ToString();

            }
            catch (Exception e)
            {
                HelperModule.Debug("MeasureAccurateCurrent : ", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds one numeric marker at the start of the DMM block for the coil-voltage (per
        /// polarity), coil-current, gain-0 rectified-voltage and high-side current channels; the
        /// other channels get no marker.
        /// </summary>
        private void DMM_ADC_VALUE(ADC_Channel channel, EXT_Coil_Voltage eXT_Coil_ = EXT_Coil_Voltage.Plus)
        {

            if (channel == ADC_Channel.BANK1_Coil_Voltage && eXT_Coil_ == EXT_Coil_Voltage.Minus) OutputCalib_DMM_Data.Add(19.ToString());
            else if (channel == ADC_Channel.BANK1_Coil_Voltage && eXT_Coil_ == EXT_Coil_Voltage.Plus) OutputCalib_DMM_Data.Add(18.ToString());
            else if (channel == ADC_Channel.BANK2_Coil_Current) OutputCalib_DMM_Data.Add(21.ToString());
            else if (channel == ADC_Channel.BANK3_Programmable_Gain_0_Rectified_Voltage) OutputCalib_DMM_Data.Add(22.ToString());
            else if (channel == ADC_Channel.BANK3_Rectified_Current_High_Side) OutputCalib_DMM_Data.Add(23.ToString());
        }
        #endregion Private function
    }
}
