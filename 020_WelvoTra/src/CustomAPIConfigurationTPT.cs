using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using DorvoNor;
using ElteNor;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using TelroTra;
using WelriNo;

namespace WelvoTra
{
    /// <summary>
    /// The exerciser and custom-configuration screen of the TPT modes: each setting goes to the
    /// tester through the TPT API; the packet sequences and phase settings are kept so the screen
    /// reads back what it set. Members of the TPR screen that have no meaning for a PTx under test
    /// do nothing.
    /// </summary>
    public class CustomAPIConfigurationTPT : iUICustomAPIConfiguration
    {
        /// <summary>
        /// Starts as an empty model, so GetDefaultQiPacketsTPT returns an empty list and
        /// GetDefaultQiPackets_MPPTPT an empty dictionary until packets are given.
        /// PutTPTPacketInformation_MPP replaces the whole model rather than merging into it, and
        /// PutResetFWExerciser empties it again.
        /// </summary>
        private MppTptModel m_MppTptModel = new MppTptModel();
        /// <summary>
        /// Only stored; no tester command is sent for it here. GetDefaultTPTPhaseSettings returns
        /// this same instance, so changes a caller makes to the returned object show in later
        /// reads.
        /// </summary>
        private TPTPhaseSettings m_PhaseSettings = new TPTPhaseSettings();
        /// <summary>
        /// Null until PutSelectedQiSpecMode_MPP runs. Until then GetSelectedQiSpecMode_MPP builds a
        /// fresh answer from the decoder's current mode and profile.
        /// </summary>
        private QiSpecModeResponse m_SpecModeMPP = null;
        /// <summary>
        /// Null until PutModulatorValues runs. GetModulatorValues then returns a new default model
        /// instead of null.
        /// </summary>
        private ModulatorModel m_Modulator = null;
        /// <summary>
        /// Null until PutSetLoadValues runs. GetSetLoadValues returns a new default object until
        /// then; nothing here sends these values to the tester.
        /// </summary>
        private SetLoadValues m_SetLoadValues = null;

        /// <summary>
        /// Looked up on every access rather than stored. Each call therefore uses whatever
        /// objTester the comm-config object holds at that moment.
        /// </summary>
        private QiApiLib_TPT testerAPI
        {
            get { return QI_TesterCommCfg.GetTesterCommCfgObject().objTester; }
        }

        /// <summary>
        /// A screen selection "value: label", a plain number or a hex number ("0x..") as a byte;
        /// 0 when it holds none.
        /// </summary>
        private static byte ToByte(string selection)
        {
            return (byte)ToDouble(selection);
        }

        private static double ToDouble(string selection)
        {
            // A null selection becomes "". Only the text before the first colon counts, with
            // spaces trimmed, so "2: Half bridge" reads as "2". With no colon the whole text is
            // used.
            string text = (selection ?? "").Split(':')[0].Trim();
            // A hex prefix of either case is stripped and the rest parsed as hex: "0x1F" gives 31.
            // A bare "0x" or bad hex digits give 0.
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return int.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int hex) ? hex : 0;
            // Parsed with the invariant culture, so "1.5" reads as 1.5 on any machine locale. Text
            // that is not a number, such as "Half" or "1,5", gives 0.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
        }

        /// <summary>A choice from one of the screen's option lists ("512 kHz", "Phase") as its position in that list; any other text as ToByte reads it.</summary>
        private static byte ToByte(string selection, List<string> options)
        {
            // The match is on the whole selection string, and case must match; with duplicate
            // entries the first position wins. With options ["128 kHz", "512 kHz"], the selection
            // "512 kHz" gives 1. A null list gives -1 and falls through.
            int index = options == null ? -1 : options.IndexOf(selection);
            // A selection not found in the list is read as a number instead, so "3" gives 3 and
            // "0x04" gives 4.
            return index >= 0 ? (byte)index : ToByte(selection);
        }

        /// <summary>Sends the packets of every phase of one frequency to the tester, in phase order.</summary>
        private void ConfigurePacketSequence(string freq, QiTptControllerInfoModel phases)
        {
            // Fixes the send order as ping, configuration, negotiation, calibration, then power
            // transfer. RunTime packets are not sent here; PutSelectedRowQiPacketInformation sends
            // those. Each of the five lists must be non-null for the foreach below.
            var phaseLists = new[] { phases.PingPhase, phases.ConfigPhase, phases.NegotiationPhase, phases.CalibrationPhase, phases.PowerTxPhase };
            foreach (List<QiTptPacketInfoModel> phase in phaseLists)
            {
                foreach (QiTptPacketInfoModel packet in phase)
                {
                    // Sends one PacketConfiguration command per packet, in list order, with the
                    // frequency name first. A null phase or payload is sent as an empty string;
                    // the count, delay and checksum-corruption flag are passed as stored.
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.SendCommand(TesterCommand.PacketConfiguration, freq, packet.PacketPhase ?? "", packet.msgType,
                        packet.PayLoad ?? "", packet.packetCount, packet.T_Delay, packet.CorruptCheckSum);
                }
            }
        }

        public void GetQiDefaultValues()
        {
        }

        /// <summary>
        /// Returns null, as do the other members here that return default for a reference type. The
        /// bool and double getters give false and 0.
        /// </summary>
        public System.Collections.Generic.List<QiDataResultsModel.Models.QiPacketInfoModel> GetDefaultQiPackets()
        { return default; }

        public System.Collections.Generic.List<QiDataResultsModel.Models.QiTptPacketInfoModel> GetDefaultQiPacketsTPT()
        {
            // Only the first frequency's RunTime list is returned, and it is the stored list
            // itself. With no frequencies a new empty list is returned and nothing is stored.
            return m_MppTptModel.freqModels.Count > 0 ? m_MppTptModel.freqModels[0].PhaseModels.RunTime : new List<QiTptPacketInfoModel>();
        }

        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<QiDataResultsModel.Models.QiPacketInfoModel>> GetDefaultQiPackets_MPP()
        { return default; }

        public QiDataResultsModel.UIModels.MppTprModel GetDefaultPacketsMppTprModel()
        { return default; }

        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<QiDataResultsModel.Models.QiTptPacketInfoModel>> GetDefaultQiPackets_MPPTPT()
        {
            Dictionary<string, List<QiTptPacketInfoModel>> packets = new Dictionary<string, List<QiTptPacketInfoModel>>();
            foreach (freqModelTpt freq in m_MppTptModel.freqModels)
            {
                QiTptControllerInfoModel phases = freq.PhaseModels;
                // Flattens each frequency's six lists, RunTime last, into one new list keyed by
                // frequency name. If two frequencies share a name, the indexer keeps the later
                // one.
                packets[freq.freqName] = phases.PingPhase.Concat(phases.ConfigPhase).Concat(phases.NegotiationPhase)
                    .Concat(phases.CalibrationPhase).Concat(phases.PowerTxPhase).Concat(phases.RunTime).ToList();
            }
            return packets;
        }

        public QiDataResultsModel.UIModels.MppTptModel GetDefaultPacketsMppTptModel()
        {
            // Returns the stored model itself rather than a copy.
            return m_MppTptModel;
        }

        public void PutRunTimePacket(System.Collections.Generic.List<AppFrameWork.QiPacket> qi)
        {
        }

        public void PutInterruptConfiguration(bool isEnable)
        {
        }

        public void PutRunTimePacketConfiguration(QiDataResultsModel.Models.QiControllerInfoModel qiPacketInfo)
        {
        }

        public QiDataResultsModel.Models.SignalStrengthModel Getreadsignalstrength()
        { return default; }

        public bool GetStopReadingSignalstrength()
        { return default; }

        public void PutModulatorValues(QiDataResultsModel.Models.ModulatorModel modulator, string Freq)
        {
            // Only stored, not sent. Freq is not read, so one modulator serves every frequency and
            // the last call wins.
            m_Modulator = modulator;
        }

        public void PutTemperatureSelectionMode(bool isEnabled)
        {
        }

        public void PutLoadRamp(QiDataResultsModel.Models.LoadRampModel loadRamp)
        {
        }

        public void PutDCLoad_Congfiguration(QiDataResultsModel.UIModels.DCLoad_ConfigData dc_Data)
        {
        }

        public void PutTuningCap(QiDataResultsModel.UIModels.TunningCapData tuningCap_Data)
        {
        }

        public void PutSetLoadValues(QiDataResultsModel.Models.SetLoadValues setLoad)
        {
            // Only stored for GetSetLoadValues; no tester command is sent.
            m_SetLoadValues = setLoad;
        }

        public void PutSetVoltageValues(QiDataResultsModel.Models.RxCoilModel rxCoil)
        {
        }

        public void PutRxCoil(QiDataResultsModel.Models.RxCoilModel rxCoil)
        {
        }

        public void PutTxCoil(QiDataResultsModel.Models.TxCoilModel txCoil)
        {
        }

        public void PutTxCoilMPP(QiDataResultsModel.Models.TxCoilModel txCoil)
        {
        }

        public void PutStartExerciser(System.Collections.Generic.List<AppFrameWork.MeasurementChannels> listOfMeasurementChannel = null)
        {
        }

        public void PutStartExerciserMPP(System.Collections.Generic.List<AppFrameWork.MeasurementChannels> listOfMeasurementChannel = null)
        {
            // The status window is cleared before the connection check, so it is emptied even when
            // the start is refused.
            StatusWindow.Clearresults();
            // Only the DISCONNECTED state stops the start. In that case a message is shown and the
            // host goes back to READY without starting the capture or the exerciser.
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.DISCONNECTED)
            {
                FWAppObj.FWHost.ShowMessage("Tester failed to establish Communication!. please check ethernet connection and re-run again.", null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                FWAppObj.FWHost.HostState = HostState.READY;
                return;
            }
            // Replaces the shared test list of every mode with an empty dictionary.
            CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            // The host stays BUSY until GetStopExerciserMPP sets it back to READY.
            FWAppObj.FWHost.HostState = HostState.BUSY;
            // A null channel list is passed as an empty one. The name "QiSignalCapture" has to
            // match the name given to Stop_Service and the trace file that GetStopExerciserMPP
            // loads.
            QI_TesterCommCfg.GetTesterCommCfgObject().Start_Service("QiSignalCapture", listOfMeasurementChannel ?? new List<MeasurementChannels>());
            testerAPI.ObjTesterAPI.StartExerciserTPT();
        }

        public string GetStopExerciser()
        { return default; }

        public string GetStopExerciserMPP()
        {
            QI_TesterCommCfg.GetTesterCommCfgObject().Stop_Service("QiSignalCapture");
            // The plot shows the capture that the stop saved, so a trace save writes it.
            ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.LoadSignalCaptureFile(FWAppObj.FWHost.DirSignalPath + "QiSignalCapture.grltrace");
            // READY is set whatever the connection state, so a stop always frees the host.
            FWAppObj.FWHost.HostState = HostState.READY;
            // Anything other than CONNECTED returns the error text. Otherwise the capture's name
            // is returned, the same as the loaded file's name without its extension.
            if (FWAppObj.FWHost.EthernetConnectionStatus != EthernetConnectionState.CONNECTED)
                return "Tester communication was not established";
            return "QiSignalCapture";
        }

        public void PutQiPacketInformation(QiDataResultsModel.Models.QiControllerInfoModel qiPacketInfo)
        {
        }

        public void PutSelectedRowQiPacketInformation(QiDataResultsModel.Models.QiControllerInfoModel qiPacketInfo)
        {
        }

        public void PutSelectedRowQiPacketInformation(QiDataResultsModel.Models.QiTptControllerInfoModel qiPacketInfo)
        {
            // Puts the tester into custom mode first, unless QIHelper.EnabledCustomModeTPT says it
            // already is.
            if (!QIHelper.EnabledCustomModeTPT)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
            // Only the RunTime list is sent, one command per packet with its type, count and
            // payload; a null payload goes as "". No frequency is given, and nothing is stored in
            // m_MppTptModel, so GetDefaultQiPacketsTPT does not show these packets.
            foreach (QiTptPacketInfoModel packet in qiPacketInfo.RunTime)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SendCommand(TesterCommand.RunTimePacketConfiguration, packet.msgType, packet.packetCount, packet.PayLoad ?? "");
        }

        public void PutSelectedRowQiPacketInformationMPP(QiDataResultsModel.Models.QiControllerInfoModel qiPacketInfo)
        {
        }

        public void PutCurrentRowQiPacketInformation(QiDataResultsModel.Models.QiPacketInfoModel qiPacketInfo)
        {
        }

        public void PutCurrentRowQiPacketInformation_MPP(QiDataResultsModel.Models.QiPacketInfoModel qiPacketInfo)
        {
        }

        public QiDataResultsModel.Models.LoadRampTemperatureReadingsModel GetLoadRampTemperatureReadings()
        { return default; }

        public QiDataResultsModel.Models.RxCoilRectifiedReadingsModel GetRxCoilRectifiedReadings()
        { return default; }

        public QiDataResultsModel.Models.ModulatorModel GetModulatorValues(string Freq)
        {
            // The PTx under test modulates by FSK; the values shown are those last set.
            return m_Modulator ?? new ModulatorModel();
        }

        public QiDataResultsModel.Models.ModulatorModel GetModulatorValues_MPP(string Freq)
        { return default; }

        public QiDataResultsModel.Models.SetLoadValues GetSetLoadValues()
        {
            return m_SetLoadValues ?? new SetLoadValues();
        }

        public void GetLoadRampStop()
        {
        }

        public QiDataResultsModel.Models.LoadRampModel GetLoadRamp(bool isFromResetExerciser)
        {
            LoadRampModel loadRampData = new LoadRampModel();
            // A reset first writes the defaults into the shared QIHelper fields: maximum 1000,
            // minimum 50, step 10, step time 1000, duration 600. Without a reset, the model
            // reflects whatever last wrote those fields.
            if (isFromResetExerciser)
            {
                QIHelper.MaximumLoad = 1000;
                QIHelper.MinimumLoad = 50;
                QIHelper.StepLoad = 10;
                QIHelper.StepTime = 1000;
                QIHelper.TestDuration = 600;
            }
            loadRampData.StepLoad = QIHelper.StepLoad;
            loadRampData.StepTime = QIHelper.StepTime;
            loadRampData.MaximumLoad = QIHelper.MaximumLoad;
            loadRampData.MinimumLoad = QIHelper.MinimumLoad;
            loadRampData.TestDuration = QIHelper.TestDuration;
            return loadRampData;
        }

        public QiDataResultsModel.Models.TxCoilModel GetTxCoil()
        { return default; }

        public QiDataResultsModel.Models.RxCoilModel GetRxCoilValues(bool isPageRefreshed)
        { return default; }

        public QiDataResultsModel.UIModels.TunningCapData GetCtxCapValues(bool isPageRefreshed)
        { return default; }

        public void SetDigitalPing(QiDataResultsModel.Models.DigitalPingModel enable)
        {
        }

        public void ForceDetach()
        {
        }

        public void SetRectfiedVoltage(QiDataResultsModel.Models.RxCoilRectifiedReadingsModel dVoltage)
        {
        }

        public double GetReceivedPowerValue()
        { return default; }

        public double GetCurrentLoadValue()
        { return default; }

        public System.Collections.Generic.List<string> GetControllerSettings()
        {
            List<string> controllerSettings = new List<string>();
            // Offers two choices, power cycle and firmware reset, in that order, as their enum
            // descriptions. PutControllerSettings does not act on the one chosen.
            controllerSettings.Add(EnumHelper.GetEnumDescription(ControllerSettings.PowerCycleC3, true));
            controllerSettings.Add(EnumHelper.GetEnumDescription(ControllerSettings.ResetFirmware, true));
            return controllerSettings;
        }

        public void PutControllerSettings(string SelectedControllerSetting)
        {
        }

        public void PuttStartCapture(System.Collections.Generic.List<AppFrameWork.MeasurementChannels> listOfMeasurementChannel)
        {
        }

        public void PutIgnoreAttachDetachmessages(bool IsIgnore)
        {
        }

        public void PutEnableOnlySSmessages(bool IsIgnore)
        {
        }

        public void PutReferencePowerCalibratorConfiguration(QiDataResultsModel.Models.ReferenceCalibratorConfig rfdata)
        {
        }

        public void PutReferencePowerCalibratorFreqData(QiDataResultsModel.Models.ReferenceCalibratorFrequencyData rfdata)
        {
        }

        public void PutReferenceProtocolConfig(bool IsEnable)
        {
        }

        public void GetReferenceRPPTeraTermUpdate()
        {
        }

        public void PutSetELoad(double loadValue, bool IsCRMode)
        {
        }

        public void PutLoadedConfigurationFile(QiDataResultsModel.Models.RxCoilModel rxCoil)
        {
        }

        public void PutWriteCustomBytes(QiDataResultsModel.Models.CustomBytes Rawbyte)
        {
        }

        public void TriggerMsg(string selectedTriggerSetting)
        {
        }

        public System.Collections.Generic.List<string> GetTriggerMsg()
        {
            // A fixed pair of choices; TriggerMsg does not act on the selection.
            return new List<string> { "Instant Trigger", "Clear Trigger" };
        }

        public System.Collections.Generic.List<string> GetTriggerMsg_MPP_TPR()
        { return default; }

        public System.Collections.Generic.List<string> GetPPValues()
        {
            // A fixed list offered as strings; PutPPValues does not act on the selection.
            return new List<string> { "5", "8", "12", "15" };
        }

        public System.Collections.Generic.List<string> GetPPValues_MPP()
        { return default; }

        public void PutPPValues(string Selected_PP_Val)
        {
        }

        public void PutLoadConfigurationFileData(string fName)
        {
            // Replace removes every ".json" in the name, not only a trailing one, so "cfg.json"
            // becomes "cfg".
            if (fName.Contains(".json")) fName = fName.Replace(".json", "");
            // A name that is empty after stripping, such as ".json", falls back to
            // "ConfigurationFile".
            if (fName != "") QIHelper.LoadConfigJSON_FileName = fName;
            else QIHelper.LoadConfigJSON_FileName = "ConfigurationFile";
        }

        public void PutValidatorJSONFileName(string fName)
        {
        }

        public void PutSelectedControllerSettingsTestCase(string selectedTestCase)
        {
        }

        public void PutStopCustomTestCaseExecution(string selectedTestCase)
        {
        }

        public System.Collections.Generic.List<string> GetContollerSettingsTestCase()
        { return default; }

        public void PutPhaseSetting(QiDataResultsModel.Models.PhaseSettings phaseSettingVal)
        {
        }

        public QiDataResultsModel.Models.PhaseSettings GetDefaultPhaseSettings()
        { return default; }

        public void PutTPTPhaseSetting(QiDataResultsModel.Models.TPTPhaseSettings phaseSettingVal)
        {
            // Only stored for GetDefaultTPTPhaseSettings; no tester command is sent. The caller's
            // object is kept, not a copy.
            m_PhaseSettings = phaseSettingVal;
        }

        public QiDataResultsModel.Models.TPTPhaseSettings GetDefaultTPTPhaseSettings()
        {
            return m_PhaseSettings;
        }

        public int GetFetchCoilQ()
        { return default; }

        public int GetFetchCoilRf()
        { return default; }

        public void PutSelectedQiSpecMode(string SpecMode)
        {
            QIAppMode appMode;
            // The match is on the exact text. Any other text returns before either the decoder's
            // mode or the tester is changed.
            switch (SpecMode)
            {
                case "1.2.4": appMode = QIAppMode.TPP1_2_4; break;
                case "1.3": appMode = QIAppMode.TPPR1_3; break;
                case "1.3.3": appMode = QIAppMode.TPPR1_3_3; break;
                case "2.0.0": appMode = QIAppMode.TPTR2_0_0; break;
                case "2.0.1": appMode = QIAppMode.TPTR2_0_1; break;
                case "2.1": appMode = QIAppMode.TPTR2_1; break;
                case "MPP": appMode = QIAppMode.TPT; break;
                case "Technology Development": appMode = QIAppMode.TD; break;
                case "2.3.1": appMode = QIAppMode.TPT_2_3_1; break;
                default: return;
            }
            // DecodedAppmode is the shared value that GetSelectedQiSpecMode maps back to text and
            // that Get_MPP_Supp_PowerStatus reads.
            DecodeHelper.DecodedAppmode = appMode;
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SendCommand(TesterCommand.Spec_Version, appMode);
        }

        public void PutSelectedQiSpecMode_MPP(QiDataResultsModel.Models.QiSpecModeResponse rquest)
        {
            // The request is stored before the mode is applied. An unknown mode text still ends up
            // as what GetSelectedQiSpecMode_MPP returns, even though PutSelectedQiSpecMode ignores
            // it.
            m_SpecModeMPP = rquest;
            PutSelectedQiSpecMode(rquest.qiSpecMode);
            // powerProfile must be a DutProfile member name, with matching case, or a number. A
            // null or unknown value leaves the current profile as it is.
            if (Enum.TryParse(rquest.powerProfile, out DutProfile dutProfile))
                QIHelper._dutProfileTPT = dutProfile;
        }

        public string GetSelectedQiSpecMode()
        {
            // The reverse of PutSelectedQiSpecMode. Any mode not listed reads as "2.3.1",
            // including modes set elsewhere such as V_2_2 and V_2_3.
            switch (DecodeHelper.DecodedAppmode)
            {
                case QIAppMode.TPP1_2_4: return "1.2.4";
                case QIAppMode.TPPR1_3: return "1.3";
                case QIAppMode.TPPR1_3_3: return "1.3.3";
                case QIAppMode.TPTR2_0_0: return "2.0.0";
                case QIAppMode.TPTR2_0_1: return "2.0.1";
                case QIAppMode.TPTR2_1: return "2.1";
                case QIAppMode.TPT: return "MPP";
                case QIAppMode.TD: return "Technology Development";
                default: return "2.3.1";
            }
        }

        public QiDataResultsModel.Models.QiSpecModeResponse GetSelectedQiSpecMode_MPP()
        {
            // The fallback is built afresh on each call and never stored, so it follows later mode
            // and profile changes.
            return m_SpecModeMPP ?? new QiSpecModeResponse { qiSpecMode = GetSelectedQiSpecMode(), powerProfile = QIHelper._dutProfileTPT.ToString() };
        }

        public System.Collections.Generic.List<string> GetJsonFileVersionInfo()
        {
            return new List<string> { "1.0.0.2", "2.0.0.1", "2.0.0.2", "2.0.0.4", "2.0.0.5", "2.0.0.6", "2.0.0.7", "2.0.0.3" };
        }

        public System.Collections.Generic.List<string> GetJsonFileVersionInfo_MPP()
        { return default; }

        public void PutControllErrorInvert()
        {
        }

        public void PutAutoCoilDetection(bool isAutoCoilDetectionEnabled)
        {
        }

        public void PutCustomMode(bool IsCustomMode)
        {
        }

        public void PutTPTCoilConfiguration(QiDataResultsModel.UIModels.TptCoilConfiguration tptCoilConfig)
        {
            // The detection flag is only written to QIHelper; the coil command below does not
            // carry it.
            QIHelper.IsAutoCoilDetectionEnabled = tptCoilConfig.EnableCoilDetection;
            // The defaults route offers the coil's name ("TPT_MPP1"), the spec-mode lists its description ("TPT#MPP4").
            CoilType coilType;
            // Enum.TryParse also accepts numeric text, so "3" selects member 3 by value. A null
            // type fails TryParse and is looked up as "".
            if (!Enum.TryParse(tptCoilConfig.configcoilType, out coilType))
                coilType = EnumHelper.GetEnumBasedOnAttribute<CoilType>(tptCoilConfig.configcoilType ?? "");
            // The coil is selected before the modulation command is sent.
            testerAPI.CoilSelection(coilType, true);
            // FSK depth is read as a number through ToByte. FSK cycles and the demodulation
            // setting are read as their position in the model's own option lists, so "Phase" at
            // index 1 of coilDemodConfig sends 1. The voltages, offset, sum and open-loop values
            // are passed as they are.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SendCommand(TesterCommand.CoilModulationSelection, tptCoilConfig.HalfBridgeVoltage, tptCoilConfig.FullBridgeVoltage,
                ToByte(tptCoilConfig.configFskDepth), ToByte(tptCoilConfig.configFskCycles, tptCoilConfig.FskCycles), tptCoilConfig.FskCyclesOffset, tptCoilConfig.FskCyclesSum,
                ToByte(tptCoilConfig.configcoilDemodConfig, tptCoilConfig.coilDemodConfig), tptCoilConfig.openLoopFrequency, tptCoilConfig.openLoopDutyCycle);
        }

        public void PutInverterConfiguration(QiDataResultsModel.UIModels.InverterConfiguration invConfig)
        {
            // Both texts are looked up by their enum description; null is looked up as "".
            ModeConfiguration mode = EnumHelper.GetEnumBasedOnAttribute<ModeConfiguration>(invConfig.pwmModeConfig ?? "");
            PingType ping = EnumHelper.GetEnumBasedOnAttribute<PingType>(invConfig.pingType ?? "");
            testerAPI.ObjTesterAPI.PWM_Configuration(ToDouble(invConfig.frequency), mode, (byte)invConfig.deadDelay, (int)invConfig.dutyCycle, ping);
        }

        public void PutPfoOffsetConfiguration(QiDataResultsModel.UIModels.PfoOffsetConfig pfooffset)
        {
            testerAPI.ObjTesterAPI.PfoOffsetConfiguraion(pfooffset.pfoBelowTenWatt, pfooffset.pfoAboveTenWatt, pfooffset.control);
        }

        public void PutCloakingFeature(QiDataResultsModel.UIModels.CloakConfig isEnableClk)
        {
            testerAPI.ObjTesterAPI.CloakFeature(isEnableClk.enableCloak);
        }

        public QiDataResultsModel.UIModels.PRxDetailsModel GetPRxDetailsModelInfo(string specMode)
        {
            return new PRxDetailsModel(specMode);
        }

        public void PutCalibrationConfiguration(QiDataResultsModel.Models.CalibrationConfiguration Qiconfig)
        {
            // The whole calibration object is passed to SendCommand as its argument.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SendCommand(TesterCommand.Custom_CalibrationPhase_EnableDisable, Qiconfig);
        }

        public void PutQiPacketInformation(QiDataResultsModel.Models.QiTptControllerInfoModel qiPacketInfo, string Freq)
        {
        }

        public void PutResetFWExerciser()
        {
            // The previous test case is cleared on the tester, then the stored packet model and
            // phase settings are replaced with empty ones. The spec-mode request, modulator and
            // load values are kept.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(true);
            m_MppTptModel = new MppTptModel();
            m_PhaseSettings = new TPTPhaseSettings();
        }

        public void PutModifiedPacketSequence(System.Collections.Generic.List<QiDataResultsModel.Models.QiControllerInfoModel> qiPacketInfo)
        {
        }

        public void PutTPRPacketInformation_MPP(QiDataResultsModel.Models.MPPPacketInfoModel qiPacketInfo, string Freq)
        {
        }

        public void PutTPTPacketInformation_MPP(QiDataResultsModel.Models.MPP_TPT_PacketInfoModel qiPacketInfo, string Freq, string mode)
        {
            // data[0] holds the 128 kHz phases and data[1] the 360 kHz ones.
            MppTptModel model = new MppTptModel();
            // data[0] becomes "128" and data[1] "360". Entries beyond two are ignored, and a
            // single entry sets only 128. Freq and mode are not read.
            string[] freqNames = { "128", "360" };
            for (int i = 0; i < qiPacketInfo.data.Count && i < freqNames.Length; i++)
                model.freqModels.Add(new freqModelTpt { freqName = freqNames[i], PhaseModels = qiPacketInfo.data[i] });
            // Goes through the model overload, so the previous model is replaced and every phase
            // is sent again.
            PutTPTPacketInformation_MPP(model);
        }

        public void PutTPRPacketInformation_MPP(QiDataResultsModel.UIModels.MppTprModel mppTprModel)
        {
        }

        public void PutPRECTOffSetRunTimePacketConfiguration(QiDataResultsModel.UIModels.PrectOffset prectOffset)
        {
        }

        public QiDataResultsModel.UIModels.PrectOffset GetPRECTOffSetRunTimePacketConfiguration()
        { return default; }

        public void PutTPTPacketInformation_MPP(QiDataResultsModel.UIModels.MppTptModel mppTptModel)
        {
            // Uses the same custom-mode check as the RunTime packet path.
            if (!QIHelper.EnabledCustomModeTPT)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
            // Stored before sending, so later getters return the new model even if a send part-way
            // through throws.
            m_MppTptModel = mppTptModel;
            // Frequencies are sent in list order, and each one's five phases go out in full before
            // the next frequency.
            foreach (freqModelTpt freq in mppTptModel.freqModels)
                ConfigurePacketSequence(freq.freqName, freq.PhaseModels);
        }

        public void PutphaseShiftValue(int phaseShift)
        {
            testerAPI.ObjTesterAPI.PutPhaseShiftConfig(phaseShift, true);
        }

        public void PutStartStopDMA3Control(bool isStartExerciser, QiDataResultsModel.UIModels.DMA3ChannelConfig dMA3Channels)
        {
            // One bit per eye channel, in the order of the model's fields.
            byte channels = (byte)((dMA3Channels.vctx ? 0x01 : 0) | (dMA3Channels.phase ? 0x02 : 0) | (dMA3Channels.magnitude ? 0x04 : 0)
                | (dMA3Channels.realI ? 0x08 : 0) | (dMA3Channels.realQ ? 0x10 : 0) | (dMA3Channels.ISlope ? 0x20 : 0)
                | (dMA3Channels.voltage ? 0x40 : 0) | (dMA3Channels.current ? 0x80 : 0));
            // The DMA3 stream flag is true only when starting with at least one channel set. For
            // example, starting with only phase gives channels 0x02 and the flag true; stopping
            // gives false whatever the channels.
            DataStreamService.m_EnableDMA3 = isStartExerciser && channels != 0;
            // The command is sent even when no channel is set, carrying the start flag.
            testerAPI.ObjTesterAPI.EyePlotChannelConfig(channels, isStartExerciser);
        }

        public string LoadAuthFile(Microsoft.AspNetCore.Http.IFormFile WaveformFile, bool enableAuth)
        {
            // The certificate file is saved in the application's data folder and the tester is
            // told to use its own authentication data or not.
            if (WaveformFile == null)
                return "";
            // Only the upload's file name is kept, so any directory in it is dropped and the file
            // goes to AppDataFolder. FileMode.Create overwrites a file of the same name.
            string path = Path.Combine(FWAppObj.FWHost.AppDataFolder, Path.GetFileName(WaveformFile.FileName));
            // The using block closes the stream before ReadAllBytes reads the file back, so the
            // bytes sent are the whole written file.
            using (FileStream stream = new FileStream(path, FileMode.Create))
                WaveformFile.CopyTo(stream);
            // The enable flag and the file's full contents go to the tester in one command.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SendCommand(TesterCommand.EnableUserDefinedAuthentication, enableAuth, File.ReadAllBytes(path));
            // Returns the bare file name. When nothing was uploaded the method returns "" earlier,
            // and enableAuth is not sent.
            return Path.GetFileName(path);
        }

        public void ResetAuthConfig()
        {
            testerAPI.ObjTesterAPI.ResetAuthConfig();
        }

        public void PutTuningandClamp(QiDataResultsModel.UIModels.ConfigTuningClamp_DataModel configTuningClamp)
        {
            // Each of the three texts is looked up by its enum description, with null looked up as
            // "".
            testerAPI.ObjTesterAPI.Tuning_clamp_configAPI(
                EnumHelper.GetEnumBasedOnAttribute<TuningSelectionMode>(configTuningClamp.tuningConfig ?? ""),
                EnumHelper.GetEnumBasedOnAttribute<TuningValConfig>(configTuningClamp.tuningValue ?? ""),
                EnumHelper.GetEnumBasedOnAttribute<ConfigFlowChange>(configTuningClamp.configFlow ?? ""));
        }

        public void WriteFwAPIRawData(QiDataResultsModel.UIModels.ExerFwAPIWrite apiRawData)
        {
            CommonHelper.WriteFwAPIRawData(apiRawData);
        }

        public void Put_CloakEntryReasonConfig(int cloakRsn)
        {
            // The number is cast straight to CloakReason, so 2 becomes the member whose value is
            // 2.
            testerAPI.ObjTesterAPI.PutCloakEntryReason_TPT((CloakReason)cloakRsn);
        }

        public void Put_CloakExitTypeConfig(int exitType)
        {
            // The exit type goes to the tester as the plain number given.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SendCommand(TesterCommand.CloakPhase_ExitConfig, exitType);
        }

        public void Put_CloakEntryReasonConfig(string cloakRsn)
        {
            // The route's path gives the reason's number ("2"), as the TPR route does; a description also serves.
            if (int.TryParse(cloakRsn, out int reason))
                Put_CloakEntryReasonConfig(reason);
            else
                testerAPI.ObjTesterAPI.PutCloakEntryReason_TPT(EnumHelper.GetEnumBasedOnAttribute<CloakReason>(cloakRsn ?? ""));
        }

        public void Put_CloakExitTypeConfig()
        {
            // This overload has no argument and uses the dedicated exit call instead of the
            // numbered command.
            testerAPI.ObjTesterAPI.PutCloakExit_TPT();
        }

        public void Put_CloakIllegalPacketConfig(string msg)
        {
        }

        public void PutPRxCloakSupport(bool cloakSupp)
        {
        }

        public string Get_MPP_Supp_PowerStatus()
        {
            // Defaults to "15W". "25W" is returned only for V_2_2, V_2_3 and TPT_2_3_1; of these,
            // PutSelectedQiSpecMode sets only TPT_2_3_1 ("2.3.1"), while "MPP" (TPT) gives "15W".
            string supp_PowerStatus = "15W";
            if (DecodeHelper.DecodedAppmode == QIAppMode.V_2_2 || DecodeHelper.DecodedAppmode == QIAppMode.V_2_3 || DecodeHelper.DecodedAppmode == QIAppMode.TPT_2_3_1)
                supp_PowerStatus = "25W";
            return supp_PowerStatus;
        }

        public void PutMatedQParams(QiDataResultsModel.UIModels.MatedQConig matedQConig)
        {
            // The ping mechanism is only written to QIHelper; the command below does not carry it.
            QIHelper.PingGenerationMechanism = matedQConig.pingGeneration;
            testerAPI.ObjTesterAPI.PutMatedQParamCfg(matedQConig.aoConif, matedQConig.a1Conif, matedQConig.a2Conif, matedQConig.frequency, matedQConig.qConfig, matedQConig.qOpenAir);
        }

        public void AutoNegotiableLoad(bool isenabled)
        {
        }

        public void PutGainLinearization(bool Isenabled)
        {
        }

        public void PutDeltaPLoss(bool Isenabled, int calibPointIndex)
        {
        }

        public void AutoUpdate_SRQ_EndNeg_Cnt_MPP(bool enable128, bool enable360)
        {
        }

        public void PutVoltageLoop(bool isenabled)
        {
        }

        public QiDataResultsModel.UIModels.ExerciserRetainValueModel ReturnRetailedExerciserProps()
        { return default; }

        public void PutCalibrationConfig(QiDataResultsModel.UIModels.CalibPointsConfig calibPointsConfig)
        {
            testerAPI.ObjTesterAPI.ConfigTimeForCalibrationPoints(calibPointsConfig.calibPoints, calibPointsConfig.calibPointsTimeOut);
        }

        public void PutPowerModeConfig(QiDataResultsModel.UIModels.SupportedPowerModesConfig powerModeConfig)
        {
            // One bit per supported mode: continuous, nominal, light, high power, auxiliary.
            byte modes = (byte)((powerModeConfig.cpm ? 0x01 : 0) | (powerModeConfig.nm ? 0x02 : 0) | (powerModeConfig.lpm ? 0x04 : 0)
                | (powerModeConfig.hpm ? 0x08 : 0) | (powerModeConfig.aux ? 0x10 : 0));
            // For example, continuous and high power set give 0x09. The three top bits, 0x20 to
            // 0x80, are always zero.
            testerAPI.ObjTesterAPI.PutPowerModeConfig(modes);
        }

        public void PutModeXCAP(QiDataResultsModel.UIModels.ModeXCAPConfig modeConfig)
        {
            // Bytes 4 to 16 of the command: the reference flag, then for the continuous, light,
            // nominal and high power modes their two references (one byte each) and the mode value.
            byte[] bytes = new byte[]
            {
                (byte)(modeConfig.voltageRef ? 1 : 0),
                (byte)modeConfig.cpmRef0, (byte)modeConfig.cpmRef1, (byte)modeConfig.continuousPowerMode,
                (byte)modeConfig.llmRef0, (byte)modeConfig.llmRef1, (byte)modeConfig.lightPowerMode,
                (byte)modeConfig.npmRef0, (byte)modeConfig.npmRef1, (byte)modeConfig.nominalPowerMode,
                (byte)modeConfig.hpmRef0, (byte)modeConfig.hpmRef1, (byte)modeConfig.highPowerMode
            };
            // Each value is cast to byte, which keeps only its low eight bits in the default
            // unchecked context, so 300 sends 44. The array always holds 13 bytes.
            testerAPI.ObjTesterAPI.PutModeXCAP(bytes);
        }

        public void PutTuningSelectionMode(string selectionMode)
        {
            TuningSelectionMode mode = EnumHelper.GetEnumBasedOnAttribute<TuningSelectionMode>(selectionMode ?? "");
            // Sends only the selection mode. The tuning value goes as default(TuningValConfig),
            // the member with value 0, and the flow is fixed to ProtocalFlow, so this call
            // overrides the values PutTuningandClamp last sent.
            testerAPI.ObjTesterAPI.Tuning_clamp_configAPI(mode, default(TuningValConfig), ConfigFlowChange.ProtocalFlow);
        }

        public void PutGainLinerization(QiDataResultsModel.UIModels.GainConfig gainEpsilonConfig)
        {
            testerAPI.ObjTesterAPI.PutGainLinearization(gainEpsilonConfig.gainLinearization);
        }

        public void PutdPlossDelayedCommit(bool isenabled)
        {
            testerAPI.ObjTesterAPI.PutdPlossDelayed(isenabled);
        }

        public void PutMSSsuccess(bool isenabled)
        {
            testerAPI.ObjTesterAPI.PutSendMSSsuccess(isenabled);
        }

        public void PutPowerModeType(QiDataResultsModel.UIModels.PowerModeType modeTypeConfig)
        {
            ModeType modeType = EnumHelper.GetEnumBasedOnAttribute<ModeType>(modeTypeConfig.modeType ?? "");
            // The mode type goes with its minimum and maximum voltages, and the throttle timer
            // follows as a second command. PutPowerThrottleTimeoutTimer sends the timer alone.
            testerAPI.ObjTesterAPI.PutPowerModeType((int)modeType, modeTypeConfig.vMinVoltage, modeTypeConfig.vmaxVoltage);
            testerAPI.ObjTesterAPI.PutPowerThrottleTimeoutTimer(modeTypeConfig.timerValue);
        }

        public void PutMaxCtxIndex(QiDataResultsModel.UIModels.CtxIndex ctxIndexConfig)
        {
            // The text is looked up by its enum description, then sent as that member's value cast
            // to byte.
            testerAPI.ObjTesterAPI.PutMaxCtxIndex((byte)EnumHelper.GetEnumBasedOnAttribute<MaxCtsIndex>(ctxIndexConfig.setMaxCtxIndex ?? ""));
        }

        public void PutVinverterConfig(QiDataResultsModel.UIModels.VinverterValue vInverterConfig)
        {
            testerAPI.ObjTesterAPI.PutVinverterIncDec(vInverterConfig.vInverterReduce, vInverterConfig.vInverterincrease);
        }

        public void PutOCPmaximumLimit(QiDataResultsModel.UIModels.OCPMaximumlimit peakfields)
        {
            testerAPI.ObjTesterAPI.PutOCPmaximumLimit(peakfields.positivePeak, peakfields.negativePeak, peakfields.raiseCycle, peakfields.fallCycle);
        }

        public void PutLoadpowerConfiguration(QiDataResultsModel.UIModels.LoadPowerConfig powerConfig)
        {
            testerAPI.ObjTesterAPI.PutLoadpowerConfiguration(powerConfig.negoLoadPower, powerConfig.potentialLoadPower);
        }

        public void PutPowerFlow(QiDataResultsModel.UIModels.PowerFlow enableDisable)
        {
            // Looked up by description as in PutMaxCtxIndex; null is looked up as "".
            testerAPI.ObjTesterAPI.PutPowerFlow((byte)EnumHelper.GetEnumBasedOnAttribute<PowerFlowAPI>(enableDisable.powerFlow ?? ""));
        }

        public void PutControlPowerMode(bool Isenabled)
        {
        }

        public void PutCRXSwitching(bool Isenabled)
        {
        }

        public void PutModeSelectRequest(bool Isenabled, int modeSelectRequest)
        {
        }

        public void PutCalibpoints(QiDataResultsModel.UIModels.TPR_25W.CalibPointsConfigurationModel objCalibPoint)
        {
        }

        public void PutPingVoltageSet(double voltage)
        {
            testerAPI.ObjTesterAPI.PutPingVoltageSet(voltage);
        }

        public void PutDPLossOffsetConfiguration(QiDataResultsModel.UIModels.dPLossOffsetConfig offset)
        {
            testerAPI.ObjTesterAPI.PutDPLossOffsetConfig(offset.offsetValue, offset.control);
        }

        public void ConfigureTemperature(double Ambient_temperature, double FO_Temperature)
        {
        }

        public void PutInverterVoltageChange(int inverterVolt, int holdTime)
        {
            testerAPI.ObjTesterAPI.PutInverterVoltageChange(inverterVolt, holdTime);
        }

        public void PutPowerThrottleTimeoutTimer(int timerValue)
        {
            testerAPI.ObjTesterAPI.PutPowerThrottleTimeoutTimer(timerValue);
        }

        public void UserDef_PowerControl(int PowerControl)
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SendCommand(TesterCommand.UserDef_PowerControl, PowerControl);
        }

        public void Enable_Disable_LoopControl(bool isEnable)
        {
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SendCommand(TesterCommand.Enable_Disable_LoopControl, isEnable);
        }

        public void EnableUserDefinedAuthentication(bool isEnable)
        {
        }

        public void Enable_CRx_Switching_During_Cloak(bool isEnable)
        {
        }

        public void PutPingTypeSelection(QiDataResultsModel.UIModels.PingTypeSelection pingTypeselection)
        {
            testerAPI.ObjTesterAPI.PutPingTypeSelection(pingTypeselection.pingTypeSelection, pingTypeselection.kHzConfig);
        }

        public void PutopenLoopConfig(QiDataResultsModel.UIModels.AssopenLoopConfig openLoop)
        {
            testerAPI.ObjTesterAPI.PutopenLoopConfig(openLoop.openLoop, openLoop.timeInterval);
        }

        public void PutppsVoltage(QiDataResultsModel.UIModels.PPSSetVoltage setPPSVoltage)
        {
            testerAPI.ObjTesterAPI.PutppsVoltage(setPPSVoltage.ppsVoltageConfig, setPPSVoltage.ppsVoltage, setPPSVoltage.ppsVoltage);
        }

        public void PutLoopImpedenceConfig(QiDataResultsModel.UIModels.LoopImpedenceconfig moSfetONOFF)
        {
            testerAPI.ObjTesterAPI.PutLoopImpedenceConfig(moSfetONOFF.loopImpedence);
        }

        public bool PutSyncRecitifer(QiDataResultsModel.UIModels.SyncRectifierConfig syncRectifierConfig)
        { return default; }

        public bool PutCRXSelectionConfig(QiDataResultsModel.UIModels.CrxSelectionConfig crxSelectionConfig)
        { return default; }

        public bool PutopenLoopConfig_TPR(QiDataResultsModel.UIModels.AssertionMeasure_TPR assertionMeasure_TPR)
        { return default; }

        public bool PutAnalogPingConfig(QiDataResultsModel.UIModels.AnalogPingTimingConfig analogPingTimingConfig)
        {
            // Returns the tester API's result for the six timing values, which are passed in the
            // order the API takes them.
            return testerAPI.ObjTesterAPI.PutAnalogPingConfig(analogPingTimingConfig.tStartup, analogPingTimingConfig.tDischarge1, analogPingTimingConfig.tBias,
                analogPingTimingConfig.tDischarge2, analogPingTimingConfig.tPing, analogPingTimingConfig.tResponse);
        }

        public bool OpenLoopConfiguration_C3TPT(QiDataResultsModel.UIModels.OpenloopConfig openloopConfig)
        {
            return testerAPI.ObjTesterAPI.OpenLoopConfiguration_C3TPT(openloopConfig.enDisable, openloopConfig.modeConfig, openloopConfig.powerFlow,
                openloopConfig.dataCapture, openloopConfig.tWindow, openloopConfig.tOffset, openloopConfig.loopPwrData);
        }

        public bool PutFreqPhaseDutyCtrl(QiDataResultsModel.UIModels.FrequencyPhaseDuty openloopConfig)
        {
            return testerAPI.ObjTesterAPI.PutFreqPhaseDutyCtrl(openloopConfig.freqPhaseDutyMode, openloopConfig.modeConfigVale);
        }

        public bool PutStepSizeConfiguration(QiDataResultsModel.UIModels.StepControlConfig openloopConfig)
        {
            return testerAPI.ObjTesterAPI.PutStepSizeConfiguration(openloopConfig.stepCtrlValue);
        }

        public bool PutCoilTypeSelectionforOpenLoop(QiDataResultsModel.UIModels.SelectCoilType selectCoilType)
        {
            // Passes both the requested coil type and the type that QIHelper.SelectedcoilTypeinFW
            // currently holds.
            return testerAPI.ObjTesterAPI.UpdateCoilTypeMPP_TPT(selectCoilType.coilType, QIHelper.SelectedcoilTypeinFW);
        }

        public void PutDisableEload(QiDataResultsModel.Models.DisableEload resistiveLoad)
        {
        }

        public void PutPowerAssertion_C3TPR(QiDataResultsModel.Models.PowerAssertion_C3TPR enableDisable)
        {
        }

        public void PutDirectPTPhase_C3TPR(QiDataResultsModel.Models.DirectPTPhase directPTPhase)
        {
        }

        public void PutMaskFSKInterrupt_C3TPR(QiDataResultsModel.Models.PutMaskFSKInterrupt_C3TPR enableDisable)
        {
        }

        public void PutProtocolDisable(QiDataResultsModel.Models.PutProtocolDisable IsEnable)
        {
        }

        public bool PutppsVoltage50W(QiDataResultsModel.UIModels.PPSVoltageConfig ppsVoltageConfig)
        {
            // The configuration text is read through ToByte, so "2: 9V" sends 2; the voltage is
            // passed as it is.
            return testerAPI.ObjTesterAPI.PPSVolatge50W(ToByte(ppsVoltageConfig.ppsVoltageConfig), ppsVoltageConfig.ppsVoltage);
        }

        public bool PutFreqModeConfig50W(QiDataResultsModel.UIModels.FreqModeConfig freqModeConfig)
        {
            // Five of the six values are read through ToByte, so "0x1F" sends 31 and text that is
            // not a number sends 0. Dead delay is passed as it is.
            return testerAPI.ObjTesterAPI.FreqModeConfig50W(ToByte(freqModeConfig.ping), ToByte(freqModeConfig.frequency), ToByte(freqModeConfig.pwmMode),
                freqModeConfig.deadDelay, ToByte(freqModeConfig.pingType), ToByte(freqModeConfig.dutyCycle));
        }

        public bool PutPhaseShiftConfig50W(QiDataResultsModel.UIModels.PhaseShiftConfig phaseShiftConfig)
        {
            // The voltage text is read through ToByte; the phase shift is passed unchanged.
            return testerAPI.ObjTesterAPI.PhaseShiftConfig50W(phaseShiftConfig.phaseShift, ToByte(phaseShiftConfig.voltageConfig));
        }

        public bool PutTuningConfig50W(QiDataResultsModel.UIModels.TuningConfig tuningConfig)
        {
            // All three texts are read through ToByte, so each uses only the number before any
            // colon.
            return testerAPI.ObjTesterAPI.TuningConfig50W(ToByte(tuningConfig.ctxConfig), ToByte(tuningConfig.ctxValueConfig), ToByte(tuningConfig.ctxChange));
        }

        public bool PutDigitalPingEnableDisable50W(QiDataResultsModel.UIModels.PingEnableDisable pingEnableDisable)
        {
            // Text such as "1: Enable" sends 1, and text that is not a number sends 0.
            return testerAPI.ObjTesterAPI.DigitalPingConfig50W(ToByte(pingEnableDisable.pingEnableDisable));
        }

        public bool PutCloakPingLevel(int cloakPingVoltage)
        {
            return testerAPI.ObjTesterAPI.PutCloakPingLevel(cloakPingVoltage);
        }

        public bool PutInverterMaxVoltage(int inverterMaxVoltage)
        {
            return testerAPI.ObjTesterAPI.PutInverterMaxVoltage(inverterMaxVoltage);
        }

        public bool PutADCAsserRegisterConfig(QiDataResultsModel.UIModels.ADCassertionRegister config)
        {
            // The trigger and byte-count texts are looked up by description, with null looked up
            // as ""; the received-power setting is passed as it is.
            return testerAPI.ObjTesterAPI.PutADCAsserRegisterConfig(EnumHelper.GetEnumBasedOnAttribute<TriggerType>(config.enableAssertion ?? ""),
                EnumHelper.GetEnumBasedOnAttribute<ADC_asset_byte_data>(config.noOfbytes ?? ""), config.receivedPowerConfig);
        }
    }
}
