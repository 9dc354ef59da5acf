using System;
using System.Collections.Generic;
using System.Text;
using AppFrameWork;
using CalibLibrary.SysData.Data;
using TelroTra.SysData;
using WelriNo;

namespace TelroTra
{
    /// <summary>
    /// Commands common to every tester controller, sent through the Ethernet link. Known payloads
    /// are sent as they are; a command with no byte encoding of its own goes out as a named
    /// command (opcode + arguments, EthernetEngine.BuildNamedCommand).
    /// </summary>
    public class CommonAPILib
    {
        /// <summary>C3-TPR system and calibration data of the base board FRAM.</summary>
        public static SystemData BoardCaliData = new SystemData();

        /// <summary>MPP system and calibration data (the RT data manager's copy).</summary>
        public static SystemData_Mpp BoardCaliData_Mpp
        {
            get { return FWAppObj.FWHost.RTDataManager.SystemData_Mpp_Calib; }
        }

        protected EthernetEngine m_EthernetEngine = null;

        public CommonAPILib()
        {
            m_EthernetEngine = EthernetEngine.GetEthernetEngine();
        }

        /// <summary>Sends raw bytes to the controller (also used by the raw-data debug pages).</summary>
        public bool WriteReg(byte[] data, string apiName)
        {
            return m_EthernetEngine.WriteReg(data, apiName);
        }

        /// <summary>Sends a named command; true when the controller acknowledged it.</summary>
        public bool SendCommand(TesterCommand command, params object[] args)
        {
            bool status = m_EthernetEngine.SendCommand(command, args);
            if (!status)
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CommonAPILib : " + command + " not acknowledged");
            return status;
        }

        /// <summary>Sends a named query; the reply bytes or null.</summary>
        public byte[] QueryCommand(TesterCommand command, params object[] args)
        {
            return m_EthernetEngine.QueryCommand(command, args);
        }

        public string QueryText(TesterCommand command, params object[] args)
        {
            byte[] reply = QueryCommand(command, args);
            return reply == null ? "" : Encoding.UTF8.GetString(reply).TrimEnd('\0').Trim();
        }

        /// <summary>
        /// Reads the controller firmware version into EthernetEngine.FwVersion, then the system and
        /// calibration data of the tester FRAM.
        /// </summary>
        public bool ReadControllerVersion()
        {
            string version = QueryText(TesterCommand.ReadControllerVersion);
            if (string.IsNullOrEmpty(version))
                return false;
            EthernetEngine.FwVersion = version;

            bool calibrationRead = false;
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                    calibrationRead = BoardCaliData.LoadSysDataFromFRAM();
                else if (BoardCaliData_Mpp != null)
                {
                    // The image is valid when its header and length are.
                    BoardCaliData_Mpp.LoadSysDataFromFRAM();
                    calibrationRead = BoardCaliData_Mpp.IsDataProper;
                }
                UpdateLicenseInfo();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CommonAPILib : ReadControllerVersion() FRAM", ex);
            }
            FWAppObj.FWHost.RTDataManager.IsValidCalibrationDataRead = calibrationRead;
            return true;
        }

        /// <summary>
        /// The mode's licence modules are registered anew (InitLicense, as the settings now say)
        /// and each takes its state from the licence words read from the tester FRAM: its bit in
        /// the licence word (bits 0-15; bit 15 turns the temporary licence on) or in LICENSE_2
        /// (bits 16-31) makes it ACTIVE, its bit in TEMP_LICENSE / TEMP_LICENSE_2 under a
        /// temporary licence DEMO until the licence end date. On the MP boards C3LicenseManager
        /// first checks the temporary licence against its dates.
        /// </summary>
        private static void UpdateLicenseInfo()
        {
            dynamic sysInfo = BoardCaliData.Systemdata;
            dynamic licenseBlock2 = BoardCaliData.LicenseBlock2;
            if (FWAppObj.FWHost.AppMode != AppModule.C3_TPR)
            {
                SystemData_Mpp sysData = BoardCaliData_Mpp;
                C3LicenseManager licenseManager = new C3LicenseManager(sysData);
                licenseManager.LicenseValid();
                licenseManager.UpdateLatestLicData(ref sysData);
                sysInfo = sysData.Systemdata;
                licenseBlock2 = sysData.mPP_LicenseUpdate;
            }
            int license = sysInfo.License | licenseBlock2.LICENSE_2 << 16;
            int tempLicense = (license & 0x8000) == 0 ? 0 : sysInfo.TEMP_LICENSE | licenseBlock2.TEMP_LICENSE_2 << 16;
            C3LicenseInfo licenseInfo = AppController.LicenseInfo;
            licenseInfo.LicenseList.Clear();
            licenseInfo.InitLicense();
            licenseInfo.UpdateStopDate(sysInfo.License_End_Date, sysInfo.License_End_Month, sysInfo.License_End_Year);
            foreach (C3_hardwareLicense module in licenseInfo.LicenseList.Keys)
            {
                long bit = (long)module & 0xFFFFFFFF;
                licenseInfo.UpdateLicenseMod(module, (license & bit) != 0 ? LicenseType.ACTIVE : (tempLicense & bit) != 0 ? LicenseType.DEMO : LicenseType.NOT_AVAILABLE);
            }
            licenseInfo.UpdateDemoLicense();
            licenseInfo.UpdateLicenseList();
        }

        /// <summary>Controller serial number, "NNNN.x"; empty when there is no answer.</summary>
        public string GetControllerSerialNo()
        {
            return QueryText(TesterCommand.GetControllerSerialNo);
        }

        /// <summary>Eload firmware version (a number as text); also kept in EthernetEngine.eloadInBoard.</summary>
        public string ReadEloadVersion()
        {
            string version = QueryText(TesterCommand.ReadEloadVersion);
            double eloadVersion;
            if (double.TryParse(version, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out eloadVersion))
                EthernetEngine.eloadInBoard = eloadVersion;
            return version;
        }

        /// <summary>Reads a controller status; for the firmware mode the reply byte is the mode.</summary>
        public Get_Mode GeneralGETAPI(GetStatusOperation operation)
        {
            byte[] reply = QueryCommand(TesterCommand.GeneralGETAPI, operation);
            if (reply == null || reply.Length == 0)
                return Get_Mode.NONE;
            return (Get_Mode)reply[0];
        }

        public string InitiateSSBLVersion()
        {
            return QueryText(TesterCommand.InitiateSSBLVersion);
        }

        public bool General_FirmwareUpdate(byte[] data, Firmware_Mode_Selection firmwareMode, Program_Mode_Selection programMode)
        {
            return SendCommand(TesterCommand.General_FirmwareUpdate, firmwareMode, programMode, data);
        }

        public bool System_Reset()
        {
            return SendCommand(TesterCommand.System_Reset);
        }

        /// <summary>Sets the DMA buffer size of the controller and the chunk size read from it.</summary>
        public bool SetStreamerBufferSize(STREAMER_BUFFER_SIZE bufferSize)
        {
            bool status = SendCommand(TesterCommand.SetStreamerBufferSize, bufferSize);
            if (status)
                EthernetEngine.EthernetCommunication.m_databuffersize = (int)bufferSize * 1024;
            return status;
        }

        /// <summary>One DMA chunk of the channel: 2-byte LE count, 10 header bytes, data.</summary>
        public byte[] ReadDMAData(DMAList channel, string apiName)
        {
            byte[] chunk = new byte[Math.Max(EthernetEngine.EthernetCommunication.m_databuffersize, 1024)];
            if (!m_EthernetEngine.ReadDMAChunk(channel, ref chunk, apiName == "" ? channel.ToString() : apiName))
                return new byte[Math.Max(EthernetEngine.EthernetCommunication.m_databuffersize, 1024)];
            return chunk;
        }

        /// <summary>Low-speed ADC readings; the reply is a count then (channel, value) pairs.</summary>
        public List<LSADC_DataRead> ReadLSADCregisters(List<MeasurementChannels> channels)
        {
            List<LSADC_DataRead> readings = new List<LSADC_DataRead>();
            byte[] reply = QueryCommand(TesterCommand.ReadLSADCregisters, channels);
            if (reply == null || reply.Length < 2)
                return readings;
            int count = BitConverter.ToUInt16(reply, 0);
            for (int i = 0, offset = 2; i < count && offset + 12 <= reply.Length; i++, offset += 12)
            {
                MeasurementChannels channel = (MeasurementChannels)BitConverter.ToInt32(reply, offset);
                double value = BitConverter.ToDouble(reply, offset + 4);
                readings.Add(new LSADC_DataRead(channel, value, (uint)value));
            }
            return readings;
        }

        /// <summary>
        /// Test status of the controller: status, action, event and user-action bytes, then test
        /// case, sub test case and step numbers (4 bytes LE each).
        /// </summary>
        public TelroTraTPR.TestExecutionStatus GetTestStatus()
        {
            TelroTraTPR.TestExecutionStatus status = new TelroTraTPR.TestExecutionStatus();
            byte[] reply = QueryCommand(TesterCommand.GetTestStatus);
            if (reply == null || reply.Length < 16)
                return status;
            status.testStatus = (TestStatus)reply[0];
            status.testAction = (TestAction)reply[1];
            status.eventType = (EventType)reply[2];
            status.IsUserActionpending = reply[3] != 0;
            status.TestCaseNo = BitConverter.ToInt32(reply, 4);
            status.SubTestCaseNo = BitConverter.ToInt32(reply, 8);
            status.TestStepId = BitConverter.ToInt32(reply, 12);
            return status;
        }

        public bool HwCoilAction(bool isEnable)
        {
            return SendCommand(TesterCommand.HwCoilAction, isEnable);
        }

        public bool DisableResistiveLoadSelection(ResLoadSel resLoad)
        {
            return SendCommand(TesterCommand.DisableResistiveLoadSelection, resLoad);
        }

        public bool CalibrationPathEnable(CalibPath path, Enum channel)
        {
            return SendCommand(TesterCommand.CalibrationPathEnable, path, channel);
        }

        public bool Coil_Calibration_Path_Enable()
        {
            return SendCommand(TesterCommand.Coil_Calibration_Path_Enable);
        }

        /// <summary>Sets the eload: current (mA) or power, its mode, and the channels it reports.</summary>
        public bool SetEload(int value, Eload eload, EloadMode mode, StepIncDec stepIncDec = StepIncDec.Disable, object channels = null)
        {
            return SendCommand(TesterCommand.SetEload, value, eload, mode, stepIncDec, channels);
        }

        /// <summary>Steps the eload current up or down.</summary>
        public bool SetEload(EloadCurrent incDec, int stepSize, int stepCount, Eload eload, EloadMode mode, StepIncDec stepIncDec, EloadChannels channel)
        {
            return SendCommand(TesterCommand.SetEload, incDec, stepSize, stepCount, eload, mode, stepIncDec, channel);
        }

        public bool SetEloadOff(Eload eload)
        {
            return SendCommand(TesterCommand.SetEloadOff, eload);
        }

        public bool ConfigDmaSubsampleTimeDiff(int subSampleCoilPeriod, int subSample, int subSampleCoil, int subSampleRect, bool isTimeDiff)
        {
            return SendCommand(TesterCommand.ConfigDmaSubsampleTimeDiff, subSampleCoilPeriod, subSample, subSampleCoil, subSampleRect, isTimeDiff);
        }

        public bool SetControllerConfiguration(ControllerConfigEnum configuration)
        {
            return SendCommand(TesterCommand.SetControllerConfiguration, configuration);
        }
    }
}
