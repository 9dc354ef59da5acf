/*
 * Wraps TPR tester commands as one-call methods on top of the inherited CommonAPILib. Every method
 * except four forwards its parameters, in declaration order, to the inherited SendCommand together
 * with the TesterCommand value of the same name, and returns that call's bool unchanged. The four
 * readers (GetCurrentTempValues and the three Read…Value methods) call QueryCommand instead and
 * decode the reply bytes with BitConverter, falling back to an empty list or to zero when the
 * reply is null or too short. The class declares no fields, so its methods share no state of their
 * own.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using WelriNo;

namespace TelroTraTPR
{
    /// <summary>
    /// Commands common to the TPR testers (on top of the controller commands of TelroTra.CommonAPILib).
    /// None of them has a byte encoding in the code: each goes out as a named command with its
    /// arguments (EthernetEngine.BuildNamedCommand).
    /// </summary>
    public class C3APILibCommon_TPR : TelroTra.CommonAPILib
    {
        /// <summary>
        /// Because pad_slot_index is dynamic, this SendCommand call is bound at run time on the
        /// argument's actual type, and the bool return is converted at run time too. A value the
        /// base method cannot take fails with a runtime binder exception rather than a compile
        /// error; the same holds for every method here with a dynamic parameter.
        /// </summary>
        public bool AuthenticationFieldsConfiguration(MsgDecodedEnum msgDecodedEnum, dynamic pad_slot_index)
        {
            return SendCommand(TesterCommand.AuthenticationFieldsConfiguration, msgDecodedEnum, pad_slot_index);
        }

        /// <summary>
        /// Takes the same two arguments as AuthenticationFieldsConfiguration; only the
        /// TesterCommand value sent differs.
        /// </summary>
        public bool AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum msgDecodedEnum, dynamic pad_slot_index)
        {
            return SendCommand(TesterCommand.AuthenticationFieldsConfiguration_V2_0, msgDecodedEnum, pad_slot_index);
        }

        public bool AutoUpdate_SRQ_EndNeg_Cnt(bool isEnable)
        {
            return SendCommand(TesterCommand.AutoUpdate_SRQ_EndNeg_Cnt, isEnable);
        }

        public bool Calibration_Assertions(bool isEnable)
        {
            return SendCommand(TesterCommand.Calibration_Assertions, isEnable);
        }

        /// <summary>
        /// Fifteen arguments go to SendCommand by position, and value, value2 and value3 sit far
        /// apart among them, so adding or reordering a parameter shifts the position every later
        /// value is sent in.
        /// </summary>
        public bool CalibrationconfigurableTimer(int value, bool isEnable, bool isEnable2, bool isEnable3, dynamic rP1Enabled, dynamic rP4Enabled, dynamic isPlateRevTimeout, dynamic isFrameRevTimeout, dynamic calibphaseCEVal, dynamic value2, int value3, dynamic calibphaseLoadVal, dynamic calibphaseRPTimerVal, dynamic timeout_RP8, dynamic timeout_RP16)
        {
            return SendCommand(TesterCommand.CalibrationconfigurableTimer, value, isEnable, isEnable2, isEnable3, rP1Enabled, rP4Enabled, isPlateRevTimeout, isFrameRevTimeout, calibphaseCEVal, value2, value3, calibphaseLoadVal, calibphaseRPTimerVal, timeout_RP8, timeout_RP16);
        }

        public bool ChangeSlotMask(dynamic disableFOD)
        {
            return SendCommand(TesterCommand.ChangeSlotMask, disableFOD);
        }

        /// <summary>
        /// Every parameter is optional, yet C# still passes each default, so a bare
        /// ClearPrevTestCase() sends false, false, null, null, null rather than a shorter argument
        /// list.
        /// </summary>
        public bool ClearPrevTestCase(bool clearTesterSetup = default, bool isFODTestcase = default, dynamic command_for_SPP_Voltage = default, dynamic command_for_SPP_Current = default, dynamic ExuctionCompleted = default)
        {
            return SendCommand(TesterCommand.ClearPrevTestCase, clearTesterSetup, isFODTestcase, command_for_SPP_Voltage, command_for_SPP_Current, ExuctionCompleted);
        }

        /// <summary>
        /// Sends the command with no arguments at all, unlike ClearPrevTestCase above.
        /// </summary>
        public bool ClearPrevTestCase_15W()
        {
            return SendCommand(TesterCommand.ClearPrevTestCase_15W);
        }

        public bool CoilFRAMConfiguration(bool isEnable)
        {
            return SendCommand(TesterCommand.CoilFRAMConfiguration, isEnable);
        }

        public bool CoilModulationSelection(dynamic modulation)
        {
            return SendCommand(TesterCommand.CoilModulationSelection, modulation);
        }

        /// <summary>
        /// All twelve parameters are optional: omitted bools arrive as false and omitted dynamics
        /// as null. Named arguments let a caller set, say, only coil and bTune while the other ten
        /// still go out in their fixed positions.
        /// </summary>
        public bool CoilSelection(dynamic coil = default, bool presetValidationCall = default, bool configAppVinRx = default, dynamic flgCoilInserted = default, dynamic BaseWPCInit = default, dynamic enUartEnable = default, dynamic enHWCoilAction = default, dynamic ref_coil = default, dynamic IGNORELOADCONTROL = default, dynamic extMode = default, dynamic Init_AllLoadRespMsg = default, dynamic bTune = default)
        {
            return SendCommand(TesterCommand.CoilSelection, coil, presetValidationCall, configAppVinRx, flgCoilInserted, BaseWPCInit, enUartEnable, enHWCoilAction, ref_coil, IGNORELOADCONTROL, extMode, Init_AllLoadRespMsg, bTune);
        }

        /// <summary>
        /// Same argument pair as ConfigSRQMP below; only the TesterCommand differs.
        /// </summary>
        public bool ConfigSRQGP(dynamic bEnable, dynamic potentialPowerValue)
        {
            return SendCommand(TesterCommand.ConfigSRQGP, bEnable, potentialPowerValue);
        }

        public bool ConfigSRQMP(dynamic bEnable, dynamic potentialPowerValue)
        {
            return SendCommand(TesterCommand.ConfigSRQMP, bEnable, potentialPowerValue);
        }

        public bool Configurable_PacketTOPacket_timing(dynamic timing)
        {
            return SendCommand(TesterCommand.Configurable_PacketTOPacket_timing, timing);
        }

        public bool ConfigureAuthGetCertSequence_count(int value)
        {
            return SendCommand(TesterCommand.ConfigureAuthGetCertSequence_count, value);
        }

        public bool ConfigureCableLength(bool isEnable)
        {
            return SendCommand(TesterCommand.ConfigureCableLength, isEnable);
        }

        /// <summary>
        /// v_linearity defaults to 0.0 and is passed on in every case, so a caller that omits it
        /// sends an explicit zero.
        /// </summary>
        public bool ConfigureMaximumLoad(dynamic dmaxcurrent_mA, double v_linearity = default)
        {
            return SendCommand(TesterCommand.ConfigureMaximumLoad, dmaxcurrent_mA, v_linearity);
        }

        /// <summary>
        /// Both parameters are optional: ConfigureMinimumLoad() sends null for the ping current and
        /// 0.0 for v_linearity.
        /// </summary>
        public bool ConfigureMinimumLoad(dynamic i_pingCurrent_mA = default, double v_linearity = default)
        {
            return SendCommand(TesterCommand.ConfigureMinimumLoad, i_pingCurrent_mA, v_linearity);
        }

        public bool ConfigurePRMCCode(dynamic value)
        {
            return SendCommand(TesterCommand.ConfigurePRMCCode, value);
        }

        /// <summary>
        /// Omitting commTimeout sends null in its place; isEnable must always be given.
        /// </summary>
        public bool ConfigureRPP(bool isEnable, dynamic commTimeout = default)
        {
            return SendCommand(TesterCommand.ConfigureRPP, isEnable, commTimeout);
        }

        /// <summary>
        /// The two EPP flags sit first and third, around the load resistance; a call that omits the
        /// last two sends false and 0.0 for them.
        /// </summary>
        public bool ConfigureReceivedPowerOffsetVal(bool sendEPPconfig, dynamic loadResistance_ohms, bool doSendsendEPPconfig = default, double offset_watts = default)
        {
            return SendCommand(TesterCommand.ConfigureReceivedPowerOffsetVal, sendEPPconfig, loadResistance_ohms, doSendsendEPPconfig, offset_watts);
        }

        public bool ConfigureRectifiedVolt(dynamic coilVolatge)
        {
            return SendCommand(TesterCommand.ConfigureRectifiedVolt, coilVolatge);
        }

        /// <summary>
        /// A bare call sends three nulls, one per optional dynamic parameter.
        /// </summary>
        public bool ConfigureRefQ_Factor(dynamic enConfigureRefQ_Factor = default, dynamic refQFactor = default, dynamic sendEPPconfig = default)
        {
            return SendCommand(TesterCommand.ConfigureRefQ_Factor, enConfigureRefQ_Factor, refQFactor, sendEPPconfig);
        }

        /// <summary>
        /// An omitted enResonanse_Freq arrives as null and an omitted value as 0.
        /// </summary>
        public bool ConfigureResonanse_Freq(dynamic enResonanse_Freq = default, int value = default)
        {
            return SendCommand(TesterCommand.ConfigureResonanse_Freq, enResonanse_Freq, value);
        }

        /// <summary>
        /// A bare call sends a single null.
        /// </summary>
        public bool ConfigureThermoMux(dynamic value = default)
        {
            return SendCommand(TesterCommand.ConfigureThermoMux, value);
        }

        /// <summary>
        /// The default eloadMode is the EloadMode value 0, whether or not the enum names a member
        /// with that value.
        /// </summary>
        public bool ControlFODtestCaseLoad(EloadMode eloadMode = default)
        {
            return SendCommand(TesterCommand.ControlFODtestCaseLoad, eloadMode);
        }

        public bool CustomFixedLoadHandling(bool isEnable)
        {
            return SendCommand(TesterCommand.CustomFixedLoadHandling, isEnable);
        }

        public bool CustomLoadinPTphaseEventAfterdetachAttach(bool isEnable, dynamic _dCurrentresistiveload)
        {
            return SendCommand(TesterCommand.CustomLoadinPTphaseEventAfterdetachAttach, isEnable, _dCurrentresistiveload);
        }

        /// <summary>
        /// phase_Type is required while the two trailing dynamics default to null.
        /// </summary>
        public bool CustomPacketSequenceConfiguration(bool isEnable, Phase_Type phase_Type, dynamic configPhasePkts = default, dynamic frequency = default)
        {
            return SendCommand(TesterCommand.CustomPacketSequenceConfiguration, isEnable, phase_Type, configPhasePkts, frequency);
        }

        public bool Custom_CalibrationPhase_EnableDisable(dynamic togValue)
        {
            return SendCommand(TesterCommand.Custom_CalibrationPhase_EnableDisable, togValue);
        }

        public bool Custom_RPModeRetryCount(int getCalibRetryCountVal)
        {
            return SendCommand(TesterCommand.Custom_RPModeRetryCount, getCalibRetryCountVal);
        }

        public bool Custom_ResponseRetryCount(dynamic intRetryVal)
        {
            return SendCommand(TesterCommand.Custom_ResponseRetryCount, intRetryVal);
        }

        /// <summary>
        /// Sends the command with no arguments.
        /// </summary>
        public bool Disable_Payload()
        {
            return SendCommand(TesterCommand.Disable_Payload);
        }

        public bool Disable_Preamble_Checksum(bool isEnable)
        {
            return SendCommand(TesterCommand.Disable_Preamble_Checksum, isEnable);
        }

        public bool EnableCaching(bool isEnable)
        {
            return SendCommand(TesterCommand.EnableCaching, isEnable);
        }

        public bool EnableChallangeFirst(bool isEnable)
        {
            return SendCommand(TesterCommand.EnableChallangeFirst, isEnable);
        }

        public bool EnableExternalCoilSelection(bool isEnable)
        {
            return SendCommand(TesterCommand.EnableExternalCoilSelection, isEnable);
        }

        public bool EnableOverVoltage(bool isEnable)
        {
            return SendCommand(TesterCommand.EnableOverVoltage, isEnable);
        }

        public bool ForceRPPMode(bool isEnable, dynamic rpMode)
        {
            return SendCommand(TesterCommand.ForceRPPMode, isEnable, rpMode);
        }

        /// <summary>
        /// Omitting loadMin sends null after the resistance value.
        /// </summary>
        public bool FullLoadResistance(dynamic value, dynamic loadMin = default)
        {
            return SendCommand(TesterCommand.FullLoadResistance, value, loadMin);
        }

        /// <summary>
        /// Decodes a reply laid out as a 2-byte unsigned count followed by that many 4-byte floats,
        /// read in BitConverter's host byte order. A null reply, or one under 2 bytes, gives an
        /// empty list, never null.
        /// </summary>
        public List<float> GetCurrentTempValues()
        {
            List<float> temperatures = new List<float>();
            byte[] reply = QueryCommand(TesterCommand.GetCurrentTempValues);
            if (reply == null || reply.Length < 2)
                return temperatures;
            int count = BitConverter.ToUInt16(reply, 0);
            // The loop stops at the stated count or at the first float that would run past the
            // reply, whichever comes first. Example: a 10-byte reply claiming 3 values reads
            // floats at offsets 2 and 6, then stops because a third would end at byte 14; the
            // caller gets 2 values. A count of 0 gives an empty list.
            for (int i = 0; i < count && 2 + i * 4 + 4 <= reply.Length; i++)
                temperatures.Add(BitConverter.ToSingle(reply, 2 + i * 4));
            return temperatures;
        }

        /// <summary>
        /// payloadByteArray is dynamic, so whatever runtime type it holds is passed to SendCommand
        /// as is.
        /// </summary>
        public bool InsertPacketAfter_RP_CE(bool isEnable, int custom_SelectedRpModeVal, dynamic value, dynamic payloadByteArray)
        {
            return SendCommand(TesterCommand.InsertPacketAfter_RP_CE, isEnable, custom_SelectedRpModeVal, value, payloadByteArray);
        }

        public bool Invert_ControlError_Pkt(bool isEnable)
        {
            return SendCommand(TesterCommand.Invert_ControlError_Pkt, isEnable);
        }

        public bool LoadRampMode(bool isEnable)
        {
            return SendCommand(TesterCommand.LoadRampMode, isEnable);
        }

        /// <summary>
        /// Omitting freq sends null after the packet list.
        /// </summary>
        public bool NegPhasePacketSeqConfiguration(dynamic negPhasePkts, dynamic freq = default)
        {
            return SendCommand(TesterCommand.NegPhasePacketSeqConfiguration, negPhasePkts, freq);
        }

        public bool OptimunmCoilPosistion(bool isEnable, int value)
        {
            return SendCommand(TesterCommand.OptimunmCoilPosistion, isEnable, value);
        }

        /// <summary>
        /// Like NegPhasePacketSeqConfiguration, an omitted freq goes out as null, here after the
        /// flag and the packet list.
        /// </summary>
        public bool PacketConfiguration(bool isEnable, dynamic iDCFGpackets, dynamic freq = default)
        {
            return SendCommand(TesterCommand.PacketConfiguration, isEnable, iDCFGpackets, freq);
        }

        public bool PacketTimerConfiguration(Packet_Timers packet_Timers, bool isEnable, dynamic eclRetryTimerVal)
        {
            return SendCommand(TesterCommand.PacketTimerConfiguration, packet_Timers, isEnable, eclRetryTimerVal);
        }

        /// <summary>
        /// All ten parameters are optional; enabled is third, after isEnableLowerRailtrigger and
        /// triggeronmsgType, so a positional call must supply those two first, or use named
        /// arguments.
        /// </summary>
        public bool PicoScopepacketTrigger(bool isEnableLowerRailtrigger = default, dynamic triggeronmsgType = default, bool enabled = default, dynamic triggerGeneralReq = default, dynamic triggerSpecificReq = default, dynamic ipacketcount = default, dynamic value = default, dynamic triggeronMessage = default, dynamic triggerDecodedMSG = default, dynamic isEnableSpecificRequest = default)
        {
            return SendCommand(TesterCommand.PicoScopepacketTrigger, isEnableLowerRailtrigger, triggeronmsgType, enabled, triggerGeneralReq, triggerSpecificReq, ipacketcount, value, triggeronMessage, triggerDecodedMSG, isEnableSpecificRequest);
        }

        public bool PutCustomChecksum(bool isEnable, dynamic rktPkts)
        {
            return SendCommand(TesterCommand.PutCustomChecksum, isEnable, rktPkts);
        }

        public bool PutCustomPreamble(bool isEnable, dynamic chSumPkts)
        {
            return SendCommand(TesterCommand.PutCustomPreamble, isEnable, chSumPkts);
        }

        public bool RPP_Adjustment(bool isEnable, dynamic rPPStartMin_Positive_Negative, dynamic rPPStartMin_mW, dynamic rPPStopMin_Positive_Negative, dynamic rPPStoptMax_mW)
        {
            return SendCommand(TesterCommand.RPP_Adjustment, isEnable, rPPStartMin_Positive_Negative, rPPStartMin_mW, rPPStopMin_Positive_Negative, rPPStoptMax_mW);
        }

        public bool RP_TimerConfiguration_based_on_Count(int custom_SelectedRpModeVal, dynamic value)
        {
            return SendCommand(TesterCommand.RP_TimerConfiguration_based_on_Count, custom_SelectedRpModeVal, value);
        }

        /// <summary>
        /// Returns only SendCommand's bool, like the configuration methods; nothing from a reply is
        /// decoded here.
        /// </summary>
        public bool ReadConnectedCoilType()
        {
            return SendCommand(TesterCommand.ReadConnectedCoilType);
        }

        /// <summary>
        /// Reads a double from the first 8 bytes of the reply and ignores any bytes after them. A
        /// null or shorter reply yields 0, so a zero result does not by itself show that the tester
        /// answered.
        /// </summary>
        public double ReadInstantSignalStrengthValue()
        {
            byte[] reply = QueryCommand(TesterCommand.ReadInstantSignalStrengthValue);
            return reply != null && reply.Length >= 8 ? BitConverter.ToDouble(reply, 0) : 0;
        }

        /// <summary>
        /// Same scheme with a 4-byte Int32: a reply of 4 or more bytes is decoded from offset 0,
        /// anything shorter gives 0.
        /// </summary>
        public int ReadReceivedPowervalue()
        {
            byte[] reply = QueryCommand(TesterCommand.ReadReceivedPowervalue);
            return reply != null && reply.Length >= 4 ? BitConverter.ToInt32(reply, 0) : 0;
        }

        /// <summary>
        /// Decoded exactly like ReadInstantSignalStrengthValue; only the TesterCommand queried
        /// differs.
        /// </summary>
        public double ReadSignalStrengthValue()
        {
            byte[] reply = QueryCommand(TesterCommand.ReadSignalStrengthValue);
            return reply != null && reply.Length >= 8 ? BitConverter.ToDouble(reply, 0) : 0;
        }

        public bool ReferenceCalibratorConfig(dynamic deadTime, dynamic deadTime1, dynamic isHalfBridge, dynamic isPWMStart, dynamic isPWMReload)
        {
            return SendCommand(TesterCommand.ReferenceCalibratorConfig, deadTime, deadTime1, isHalfBridge, isPWMStart, isPWMReload);
        }

        public bool ReferenceCalibratorFreqData(dynamic dutyCycle, dynamic pWM_Freq)
        {
            return SendCommand(TesterCommand.ReferenceCalibratorFreqData, dutyCycle, pWM_Freq);
        }

        public bool ReferenceProtocolConfig(dynamic isEnable)
        {
            return SendCommand(TesterCommand.ReferenceProtocolConfig, isEnable);
        }

        public bool ReferenceRPPTeraTermUpdate()
        {
            return SendCommand(TesterCommand.ReferenceRPPTeraTermUpdate);
        }

        public bool ReplaceRPpacket(int value, dynamic final_Ref_Mode, dynamic modePosVal)
        {
            return SendCommand(TesterCommand.ReplaceRPpacket, value, final_Ref_Mode, modePosVal);
        }

        public bool ResistiveLoadSwitching(bool isEnable)
        {
            return SendCommand(TesterCommand.ResistiveLoadSwitching, isEnable);
        }

        /// <summary>
        /// msgType is a typed enum while enableDigitalPing is dynamic, so binding still happens at
        /// run time.
        /// </summary>
        public bool RestrictPacketfromFlow(dynamic enableDigitalPing, MsgType msgType)
        {
            return SendCommand(TesterCommand.RestrictPacketfromFlow, enableDigitalPing, msgType);
        }

        public bool RunTimePacketConfiguration(bool isEnable, dynamic list_msg, dynamic customEnableRetryControl)
        {
            return SendCommand(TesterCommand.RunTimePacketConfiguration, isEnable, list_msg, customEnableRetryControl);
        }

        public bool SendLossTableDefaultValuesMPP(dynamic coilType)
        {
            return SendCommand(TesterCommand.SendLossTableDefaultValuesMPP, coilType);
        }

        public bool SetBasicDeviceIdentifier(dynamic bdiValue)
        {
            return SendCommand(TesterCommand.SetBasicDeviceIdentifier, bdiValue);
        }

        public bool SetCustomModeVersion(dynamic customVer)
        {
            return SendCommand(TesterCommand.SetCustomModeVersion, customVer);
        }

        public bool SetDefaultCustomModeState()
        {
            return SendCommand(TesterCommand.SetDefaultCustomModeState);
        }

        public bool SetOverVoltageThreshold(int overVoltageDcLimit)
        {
            return SendCommand(TesterCommand.SetOverVoltageThreshold, overVoltageDcLimit);
        }

        public bool SetPingThreshold(int thresholdVolatge)
        {
            return SendCommand(TesterCommand.SetPingThreshold, thresholdVolatge);
        }

        public bool SetPotentialPower(dynamic potentialPowerValue)
        {
            return SendCommand(TesterCommand.SetPotentialPower, potentialPowerValue);
        }

        /// <summary>
        /// The value comes before the flag here, the reverse of most enable-plus-value methods in
        /// this class.
        /// </summary>
        public bool SetRectifiedVoltage(dynamic rectifiedVoltage, bool isEnable)
        {
            return SendCommand(TesterCommand.SetRectifiedVoltage, rectifiedVoltage, isEnable);
        }

        public bool SetTester_CTS_Mode()
        {
            return SendCommand(TesterCommand.SetTester_CTS_Mode);
        }

        public bool SetTester_CustomMode()
        {
            return SendCommand(TesterCommand.SetTester_CustomMode);
        }

        public bool SetUnderVoltageThreshold(int underVoltageLimit)
        {
            return SendCommand(TesterCommand.SetUnderVoltageThreshold, underVoltageLimit);
        }

        public bool Set_FOD_STOP_AssertionMessage(bool isEnable)
        {
            return SendCommand(TesterCommand.Set_FOD_STOP_AssertionMessage, isEnable);
        }

        public bool SimulateDetach()
        {
            return SendCommand(TesterCommand.SimulateDetach);
        }

        /// <summary>
        /// isEnable defaults to false and is sent either way after the mode.
        /// </summary>
        public bool Spec_Version(dynamic qIAppmode, bool isEnable = default)
        {
            return SendCommand(TesterCommand.Spec_Version, qIAppmode, isEnable);
        }

        public bool TestControlUserEventhandled()
        {
            return SendCommand(TesterCommand.TestControlUserEventhandled);
        }

        public bool TriggerPicoScope(bool isEnable)
        {
            return SendCommand(TesterCommand.TriggerPicoScope, isEnable);
        }

        /// <summary>
        /// As in Spec_Version, the optional isEnable follows the value and goes out as false when
        /// omitted.
        /// </summary>
        public bool UpdatepowerProfile(dynamic profileup, bool isEnable = default)
        {
            return SendCommand(TesterCommand.UpdatepowerProfile, profileup, isEnable);
        }

        /// <summary>
        /// The QISpecVersion value is passed as the enum itself; any conversion to bytes is left to
        /// SendCommand.
        /// </summary>
        public bool idMinorVersion(QISpecVersion qISpecVersion)
        {
            return SendCommand(TesterCommand.idMinorVersion, qISpecVersion);
        }

        public bool loadSelectionAPI(bool isEnable, dynamic value)
        {
            return SendCommand(TesterCommand.loadSelectionAPI, isEnable, value);
        }

        /// <summary>
        /// A bare call sends a single null for the guaranteed power.
        /// </summary>
        public bool negotiateGuarenteedPowerbasedonPotentialPower(dynamic guaranteedPowerVal = default)
        {
            return SendCommand(TesterCommand.negotiateGuarenteedPowerbasedonPotentialPower, guaranteedPowerVal);
        }

        /// <summary>
        /// All three arguments are dynamic, so the whole call is bound at run time on their actual
        /// types.
        /// </summary>
        public bool rPMultiRangeOffset(dynamic EnableFOD, dynamic PingXposition, dynamic PingYposition)
        {
            return SendCommand(TesterCommand.rPMultiRangeOffset, EnableFOD, PingXposition, PingYposition);
        }
    }
}
