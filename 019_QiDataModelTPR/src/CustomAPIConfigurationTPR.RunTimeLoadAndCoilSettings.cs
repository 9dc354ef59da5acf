/*
 * Pushes run-time packet, modulation, load, voltage and coil settings from UI models to the tester
 * through testerAPI.ObjTesterAPI and its ObjCommonAPILib. Most methods also write into the static
 * LordeLix.QIHelper, which acts as shared state between them: PutSetVoltageValues records the
 * thresholds that PutRxCoil later compares against, and PutTxCoil sets the DUT profile that
 * PutSetLoadValues checks. Several methods also write a short message to StatusWindow.Status.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR
{
    public partial class CustomAPIConfigurationTPR : iUICustomAPIConfiguration
    {
        /// <summary>
        /// Each tester-side feature is switched off only when its QIHelper flag says it is on. This
        /// method reads Is_EndNeg_Autoupdate_Enabled, Is_EndNeg_Autoupdate_Enabled_TPR_128kHz,
        /// is_SpeficRequest_egpl_Autoupdate_Enabled and Is_ModulationValueChanged but does not
        /// clear them. ResetMPPTPRFlags sets them to false, so calling it first would make this
        /// method skip those tester calls.
        /// </summary>
        private void ResetExerciserConfigurations_MPP()
        {
            // Either end-negotiation flag leads to one call that passes false for both arguments.
            if (LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled || LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled_TPR_128kHz)
                testerAPI.ObjTesterAPI.AutoUpdate_SRQ_EndNeg_Cnt_MPP(false, false);
            if (LordeLix.QIHelper.is_SpeficRequest_egpl_Autoupdate_Enabled)
                testerAPI.ObjTesterAPI.AutoUpdate_SRQ_egpl(false);
            // The forced-mode setting is read from the configuration file, with false as the
            // default when it is absent, and is pushed to the tester as true when set.
            if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableForcedMode, false))
                testerAPI.ObjTesterAPI.ConfigureMPP_ForceMode(true);
            if (LordeLix.QIHelper.isVoltageLoopEnable)
            {
                testerAPI.ObjTesterAPI.voltageLoop_25W_Calib(false);
                testerAPI.ObjTesterAPI.voltageLoop_Calib(false);
            }
            LordeLix.QIHelper.isForceStopStreamerinCustomMode = false;
            if (LordeLix.QIHelper.AuthenticationEnabled)
            {
                testerAPI.ObjTesterAPI.EnableUserDefinedAuthentication(false);

            }
            LordeLix.QIHelper.IsAutoEndNegEnabledInSetPktSeq = false;
            // When the modulation was changed, the tester is given the fixed pair _360Khz_50_FSK
            // and _128Khz_8Khz_FSK.
            if (LordeLix.QIHelper.Is_ModulationValueChanged)
                testerAPI.ObjTesterAPI.configureMPP_Modulation(false, MPP_Coil_Modulation._360Khz_50_FSK, MPP_Coil_Modulation._128Khz_8Khz_FSK);

        }
        /// <summary>
        /// Only clears QIHelper flags and makes no tester calls. Its order relative to
        /// ResetExerciserConfigurations_MPP matters.
        /// </summary>
        private static void ResetMPPTPRFlags()
        {
            LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled = false;
            LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled_TPR_128kHz = false;
            LordeLix.QIHelper.is_SpeficRequest_egpl_Autoupdate_Enabled = false;
            LordeLix.QIHelper.Is_ModulationValueChanged = false;
        }
        /// <summary>
        /// The tester receives a new list: two fixed packets first, then the caller's packets in
        /// their original order. The caller's list is not modified, and an empty list sends just
        /// the two fixed packets.
        /// </summary>
        public void PutRunTimePacket(List<QiPacket> qi)
        {
            QiPacket CEPL_Pkt = new QiPacket(40, 0x00, 0x68, 0x00, false, false);
            QiPacket CPCC_Pkt = new QiPacket(40, 0x00, 0x78, 0x00, false, false);
            List<QiPacket> mpp_CommandList = new List<QiPacket>() { CEPL_Pkt, CPCC_Pkt };

            for (int i = 0; i < qi.Count; i++)
            {
                mpp_CommandList.Add(qi[i]);
            }

            // The configuration is sent enabled, with the command list built above.
            bool v = testerAPI.ObjTesterAPI.ObjCommonAPILib.RunTimePacketConfiguration(true, mpp_CommandList, LordeLix.QIHelper.CustomEnableRetryControl);

        }
        public void PutInterruptConfiguration(bool isEnable)
        {

        }
        /// <summary>
        /// Builds one QiPacket per RunTime entry. The same packet object may be added to the
        /// checksum, preamble and payload lists as well as qi_ListAll, so the subset lists share
        /// references with the full list.
        /// </summary>
        public void PutRunTimePacketConfiguration(QiControllerInfoModel qiPacketInfo)
        {
            List<QiPacket> qi_TimeOutList = new List<QiPacket>();

            List<QiPacket> qi_preambleList = new List<QiPacket>();
            List<QiPacket> qi_payLoadList = new List<QiPacket>();
            List<QiPacket> qi_ListAll = new List<QiPacket>();

            for (int i = 0; i < qiPacketInfo.RunTime.Count; i++)
            {
                // The strength text is parsed from the four characters right after the first '('.
                // For example, "(0x1A)" yields "0x1A", which Convert.ToByte with base 16 turns
                // into 26. With no '(' the index is -1, so the first four characters are used.
                // Fewer than four remaining characters, non-hex text, or a value above 0xFF will
                // throw.
                var indexStr = qiPacketInfo.RunTime[i].PacketStrength.IndexOf('(');
                string Str01 = (qiPacketInfo.RunTime[i].PacketStrength).Substring(indexStr + 1, 4);
                byte packetstrength = Convert.ToByte(Str01, 16);

                var packet = qiPacketInfo.RunTime[i];

                // PacketCount and Checksum_Value are cast to byte. In the default unchecked
                // context only the low 8 bits survive, so 300 becomes 44.
                QiPacket qipacket_CPP = new QiPacket(qiPacketInfo.RunTime[i].T_Start, (byte)(qiPacketInfo.RunTime[i].PacketCount), packetstrength, (byte)(qiPacketInfo.RunTime[i].Checksum_Value), false, false);
                qipacket_CPP.Phase_Type = AppFrameWork.Phase_Type.PT3_Phase_PwrTrans;
                qipacket_CPP.packetInd = qiPacketInfo.RunTime[i].repetmsgindex;
                // A corrupt-checksum entry keeps its own Checksum_Value and is listed for
                // PutCustomChecksum.
                if (qiPacketInfo.RunTime[i].CorruptCheckSum)
                {
                    qipacket_CPP.ChucksumMode = CustomChucksumMode.UseCustomChucksumValue;
                    qi_TimeOutList.Add(qipacket_CPP);
                }
                // Only counts above 11 are applied. An entry with 11 or fewer keeps the packet's
                // default preamble and is not sent to PutCustomPreamble.
                if (qiPacketInfo.RunTime[i].PreambleCount > 11)
                {
                    qipacket_CPP.PreambleCount = (byte)qiPacketInfo.RunTime[i].PreambleCount;
                    qi_preambleList.Add(qipacket_CPP);
                }

                // A non-empty payload string is converted with String2ByteList and appended byte
                // by byte to the packet's payload.
                if (qiPacketInfo.RunTime[i].PayLoad != "")
                {
                    List<byte> bytePayLoadlist = qiPacketInfo.RunTime[i].PayLoad.String2ByteList();
                    for (int j = 0; j < bytePayLoadlist.Count; j++)
                        qipacket_CPP.payload.Add(bytePayLoadlist[j]);
                    qi_payLoadList.Add(qipacket_CPP);

                }
                qi_ListAll.Add(qipacket_CPP);
            }

            if (qi_ListAll != null)
            {


                // The full list goes out first, then the checksum and preamble overrides, which
                // refer to packets already in it. The run-time configuration is sent last, with
                // the retry-control setting.
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketConfiguration(true, qi_ListAll, "");
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomChecksum(true, qi_TimeOutList);

                testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomPreamble(true, qi_preambleList);
                
                bool v = testerAPI.ObjTesterAPI.ObjCommonAPILib.RunTimePacketConfiguration(true, qi_ListAll, LordeLix.QIHelper.CustomEnableRetryControl);


            }


        }
        /// <summary>
        /// Triggers a tester read and then fills the model from the QIHelper fields. The return
        /// value of ReadSignalStrengthValue is not used.
        /// </summary>
        public SignalStrengthModel Getreadsignalstrength()
        {
            SignalStrengthModel signalStrengthModel = new SignalStrengthModel();

            testerAPI.ObjTesterAPI.ObjCommonAPILib.ReadSignalStrengthValue();
            signalStrengthModel.SignalStrengthValue = LordeLix.QIHelper.SignalStrengthvalue;
            signalStrengthModel.SignalStrengthVoltage = LordeLix.QIHelper.SignalStrengthVoltage;
            return signalStrengthModel;
        }
        public bool GetStopReadingSignalstrength()
        {
            bool isON = false;
            
            return isON;
        }

        /// <summary>
        /// Outside MPP custom mode, one Modulation value is pushed to the tester. In custom mode,
        /// only QIHelper values are set here, and nothing goes to the tester.
        /// </summary>
        public void PutModulatorValues(ModulatorModel modulator, string Freq)
        {
            if (!LordeLix.QIHelper.IsMPPCustomMode())
            {


                Modulation modulation = Modulation._640kHz_10kHz_FSK;
                // The enum name is "_" plus the UI text, matched case-insensitively. For example,
                // "640kHz_10kHz_FSK" becomes Modulation._640kHz_10kHz_FSK. An unknown name throws
                // ArgumentException.
                modulation = (Modulation)Enum.Parse(typeof(Modulation), "_" + modulator.CoilModulation, true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CoilModulationSelection(modulation);
                StatusWindow.Status = "Selected Modulator : " + modulation.ToString();
            }
            else if (LordeLix.QIHelper.IsMPPCustomMode())
            {
                // Both strings are matched against the TEST_DESCRIPTION attribute of
                // MPP_Coil_Modulation values, not against the enum names.
                MPP_Coil_Modulation mpp_coilMod_128kHz = modulator.CoilModulation.GetEnumBasedOnAttribute<MPP_Coil_Modulation>(TestCaseAttributes.TEST_DESCRIPTION);
                MPP_Coil_Modulation mpp_coilMod_360kHz = modulator.CoilModulation_360.GetEnumBasedOnAttribute<MPP_Coil_Modulation>(TestCaseAttributes.TEST_DESCRIPTION);
                LordeLix.QIHelper.Custom_128Khz_coilMod = mpp_coilMod_128kHz;
                LordeLix.QIHelper.Custom_360Khz_coilMod = mpp_coilMod_360kHz;
                LordeLix.QIHelper.Modulation128_360_Base = modulator.Modulation128_360_base;
                LordeLix.QIHelper.Modulation128_360_Depth = modulator.Modulation128_360_depth;
                LordeLix.QIHelper.Modulation128_360_threshold = modulator.Modulation128_360_threshold;
            }
        }
        public void PutTemperatureSelectionMode(bool isEnabled)
        {

            if (isEnabled)
            {
                LordeLix.QIHelper.IsCustomModeThermoMuxEnabled = isEnabled;

            }
            else
            {
                LordeLix.QIHelper.IsCustomModeThermoMuxEnabled = isEnabled;
            }
        }

        /// <summary>
        /// Clears the temperature trackers and current load, stores the ramp parameters in QIHelper
        /// and replaces AllMoiTestList with an empty dictionary before the ramp starts.
        /// </summary>
        public void PutLoadRamp(LoadRampModel loadRamp)
        {

            FWAppObj.FWHost.PacketDataManager.MaxTemp = 0.0f;
            FWAppObj.FWHost.PacketDataManager._Coiltemp = 0.0f;
            LordeLix.QIHelper._dCurrentLoad = 0;
            LordeLix.QIHelper.StepLoad = loadRamp.StepLoad;
            LordeLix.QIHelper.StepTime = loadRamp.StepTime;
            LordeLix.QIHelper.MaximumLoad = loadRamp.MaximumLoad;
            LordeLix.QIHelper.MinimumLoad = loadRamp.MinimumLoad;
            LordeLix.QIHelper.TestDuration = loadRamp.TestDuration;
            QiDataResultsModel.CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();
            // The FOD step size follows StepLoad only while LoadRamp runs and is set to 10
            // afterwards, whatever it held before. The (int) casts truncate fractions, so 12.7
            // becomes 12.
            TelroTraTPR.C3APILib_TPR.mFODStepSize_mA = (int)loadRamp.StepLoad;
            // The FOD stop assertion message is enabled in every app mode except EffMultipleTX.
            if (!(FWAppObj.FWHost.AppMode == AppModule.EffMultipleTX))
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Set_FOD_STOP_AssertionMessage(true);
            ModuleHelperTPR.LoadRamp((int)loadRamp.MaximumLoad, (int)loadRamp.MinimumLoad, (int)loadRamp.StepTime, (int)loadRamp.StepLoad);
            TelroTraTPR.C3APILib_TPR.mFODStepSize_mA = 10;
        }
        public void PutDCLoad_Congfiguration(DCLoad_ConfigData dc_Data)
        {
            // Base and depth come from the caller, while the overshoot threshold is always 595.
            uint base_mode = dc_Data.baseMode;
            uint depth_mode = dc_Data.depthMode;
            uint overshoot_thres = 595;
            testerAPI.ObjTesterAPI.DCLoadConfiguration_Calib(base_mode, depth_mode, overshoot_thres);
        }
        public void PutTuningCap(TunningCapData tuningCap_Data)
        {
            // The TuningCaps_calib value is found through its TEST_DESCRIPTION attribute. QIHelper
            // is updated before the tester call.
            TuningCaps_calib calib = tuningCap_Data.highLow.GetEnumBasedOnAttribute<TuningCaps_calib>(TestCaseAttributes.TEST_DESCRIPTION);
            LordeLix.QIHelper.isTuningCapsEnabled = calib.GetEnumDescription(true);
            testerAPI.ObjTesterAPI.TuningCap_Calib(calib);

        }

        public void AutoNegotiableLoad(bool isenabled)
        {
            // Besides the tester call, the setting is stored under NegoLoadValue in the
            // retained-values model.
            testerAPI.ObjTesterAPI.AutoNegotiableLoadPower(isenabled);
            objExcRetModel.updateKey_Value(RetainedProps.NegoLoadValue, isenabled);
        }

        public ExerciserRetainValueModel ReturnRetailedExerciserProps()
        {
            // A stored object of another type makes the cast throw InvalidCastException.
            object value = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.RetainValues);
            return (ExerciserRetainValueModel)value;


        }
        /// <summary>
        /// Load has two meanings. In MPP TPR mode it is a constant-current value in mA. Otherwise
        /// it is multiplied by 1000 for constant resistance, so 2.5 sends 2500 and the status shows
        /// "2500 Ohms".
        /// </summary>
        public void PutSetLoadValues(SetLoadValues setLoad)
        {
            LordeLix.QIHelper._dCurrentresistiveload = setLoad.Load;
            if (LordeLix.QIHelper.isMPPTPRQIAPPMode())
            {
                // Only the exact text "Enable" turns the current limit on. "Disable" and any other
                // text leave it off.
                bool isligEnabled = false;
                if (setLoad.ilim == "Enable")
                    isligEnabled = true;
                else if (setLoad.ilim == "Disable")
                    isligEnabled = false;

                // The slew rate is configured before the load command so that the isSlew flag
                // passed with it has values to use.
                if (setLoad.isSlew)
                    testerAPI.ObjTesterAPI.EloadSlewRateConfiguration(Convert.ToInt32(setLoad.srConfigAmp), Convert.ToInt32(setLoad.srConfigSec));
                testerAPI.ObjTesterAPI.EloadSetCommand_MPP((int)setLoad.Load, true, EloadMode.eConstantCurrent, setLoad.isSlew, isligEnabled);
                StatusWindow.Status = "Set Load : " + setLoad.Load.ToString() + " mA";
            }
            else
            {
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetEload((int)(setLoad.Load * 1000), Eload.VIN, EloadMode.eConstantResistance);

                // The extra PT-phase load event is sent only for the NO_EPP profile, which
                // PutTxCoil sets when BPP is selected, and only when Custom_load_PTphase is on.
                if (LordeLix.QIHelper._dutProfile == DutProfile.NO_EPP && LordeLix.QIHelper.Custom_load_PTphase)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomLoadinPTphaseEventAfterdetachAttach(true, setLoad.Load);
                }
                StatusWindow.Status = "Set Load : " + (setLoad.Load * 1000).ToString() + " Ohms";
            }
        }
        public void PutSetVoltageValues(QiDataResultsModel.Models.RxCoilModel rxCoil)
        {
            TelroTra.QIAPIEngine IC3_API = TelroTra.QIAPIEngine.GetQIAPIEngine(false);
            // Each threshold is sent only when positive, so zero leaves the tester's current
            // threshold unchanged.
            if (rxCoil.ThresholdVolatge > 0)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetPingThreshold((int)rxCoil.ThresholdVolatge);
            if (rxCoil.UnderVoltageLimit > 0)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetUnderVoltageThreshold((int)rxCoil.UnderVoltageLimit);
            if (rxCoil.OverVoltageDcLimit > 0)
            {
                testerAPI.ObjTesterAPI.ObjCommonAPILib.EnableOverVoltage(true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetOverVoltageThreshold((int)rxCoil.OverVoltageDcLimit);
            }

            // The UI values are recorded even when they were not sent, including 0. PutRxCoil
            // compares against these on a coil change.
            LordeLix.QIHelper.PreviousValueUIUnderVotlage = (int)rxCoil.UnderVoltageLimit;
            LordeLix.QIHelper.PreviousValueUIPingThVotlage = (int)rxCoil.ThresholdVolatge;

            // The coil voltage is divided by 1000, so 5000 is sent and shown as 5.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SetRectifiedVoltage((rxCoil.CoilVolatge / 1000), true);
            StatusWindow.Status = "Set Voltage : " + (rxCoil.CoilVolatge / 1000).ToString() + " V";
        }
        /// <summary>
        /// Acts only in EffMultipleTX and Manual modes, and any other mode does nothing. Both paths
        /// parse CoilType case-insensitively, which throws ArgumentException on an unknown name.
        /// They also move the current selection into PreviousSelectedcoilTypeinFW before storing
        /// the new one.
        /// </summary>
        public void PutRxCoil(RxCoilModel rxCoil)
        {
            if (FWAppObj.FWHost.AppMode == AppModule.EffMultipleTX)
            {
                CoilType coilType = (CoilType)Enum.Parse(typeof(CoilType), rxCoil.CoilType, true);
                LordeLix.QIHelper.PreviousSelectedcoilTypeinFW = LordeLix.QIHelper.SelectedcoilTypeinFW;
                LordeLix.QIHelper.SelectedcoilTypeinFW  = coilType;
                // Called after SelectedcoilTypeinFW is updated. Its CoilVolatge, not rxCoil's, is
                // what ConfigureRectifiedVolt receives below.
                RxCoilModel rxcoilData = GetRxCoilValues(false);
                
                // The second argument to CoilSelection is false here but true in the Manual path.
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, false, true);
                StatusWindow.Status = "Selected Coil Type: " + coilType.ToString();

                PutLoadedConfigurationFile(rxCoil);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt((int)rxcoilData.CoilVolatge);
                
            }
            else if (FWAppObj.FWHost.AppMode == AppModule.Manual)
            {
                CoilType coilType = (CoilType)Enum.Parse(typeof(CoilType), rxCoil.CoilType, true);
                LordeLix.QIHelper.PreviousSelectedcoilTypeinFW = LordeLix.QIHelper.SelectedcoilTypeinFW;
                LordeLix.QIHelper.SelectedcoilTypeinFW = coilType;
                RxCoilModel rxcoilData = GetRxCoilValues(false);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);
                StatusWindow.Status = "Selected Coil Type: " + coilType.ToString();

                PutLoadedConfigurationFile(rxCoil);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt((int)rxcoilData.CoilVolatge);
                // Only on an actual coil change are thresholds that differ from the values
                // recorded by PutSetVoltageValues sent again. Selecting the same coil twice makes
                // the two fields equal and skips this block.
                if (LordeLix.QIHelper.PreviousSelectedcoilTypeinFW != LordeLix.QIHelper.SelectedcoilTypeinFW)
                {
                    if (rxCoil.ThresholdVolatge != LordeLix.QIHelper.PreviousValueUIPingThVotlage)
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.SetPingThreshold((int)rxCoil.ThresholdVolatge);
                    if (rxCoil.UnderVoltageLimit != LordeLix.QIHelper.PreviousValueUIUnderVotlage)
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.SetUnderVoltageThreshold((int)rxCoil.UnderVoltageLimit);
                    // Over-voltage is switched off on a coil change when QIHelper reports it as
                    // enabled.
                    if (LordeLix.QIHelper.EnableOverVoltage)
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.EnableOverVoltage(false);

                }
            }
        }
        /// <summary>
        /// Acts only in Manual mode. The chosen profile also sets _dutProfile, which
        /// PutSetLoadValues reads.
        /// </summary>
        public void PutTxCoil(QiDataResultsModel.Models.TxCoilModel txCoil)
        {
            string profile = "BPP";
            if (FWAppObj.FWHost.AppMode == AppModule.Manual)
            {
                TelroTra.QIAPIEngine IC3_API = TelroTra.QIAPIEngine.GetQIAPIEngine(false);
                if (txCoil.BppSelected)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(false, false);
                    LordeLix.QIHelper._dutProfile = DutProfile.NO_EPP;
                }
                else
                {
                    profile = "EPP";
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.UpdatepowerProfile(true, true);
                    LordeLix.QIHelper._dutProfile = DutProfile.EPP_5W;
                }

                StatusWindow.Status = "Selected Profile Type: " + profile;

                string data = txCoil.Selected_PP_Value;
                // The check only skips the empty string. Convert.ToInt32 throws FormatException on
                // non-numeric text and returns 0 for null. The byte cast keeps the low 8 bits, so
                // 300 is sent as 44 while QIHelper keeps 300.
                if (data != "")
                {
                    Int32 batch = Convert.ToInt32(data);
                    LordeLix.QIHelper.PotentialPowerValue = batch;

                    testerAPI.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)(batch));
                }
            }



        }

        /// <summary>
        /// Unlike PutTxCoil, this does not check the app mode, change the profile or call the
        /// tester. It only shows "MPP" and stores the potential power in QIHelper.
        /// </summary>
        public void PutTxCoilMPP(QiDataResultsModel.Models.TxCoilModel txCoil)
        {
            string profile = "MPP";
            TelroTra.QIAPIEngine IC3_API = TelroTra.QIAPIEngine.GetQIAPIEngine(false);
            StatusWindow.Status = "Selected Profile Type: " + profile;
            string data = txCoil.Selected_PP_Value;
            if (data != "")
            {
                Int32 batch = Convert.ToInt32(data);
                LordeLix.QIHelper.PotentialPowerValue = batch;
            }
        }

    }
}
