/*
 * Extends C3APILib_TPT with MPP tester commands. Each is a method that forwards one TesterCommand
 * and its typed arguments, in parameter order, to the inherited ObjCommonAPILib's SendCommand and
 * returns the bool it gets back. Every method is declared with new, so it hides any base member of
 * the same signature instead of overriding it: a call through a C3APILib_TPT reference binds to
 * the base member, while a call through this class binds here. Because this class lists
 * iAPILibraryTPT itself, any interface member that these signatures match maps to these methods.
 * No method checks, scales or converts its arguments.
 */
using System.Collections.Generic;
using AppFrameWork;
using WelriNo;

namespace DorvoNor
{
    /// <summary>
    /// The MPP TPT tester API. The byte-encoded commands are those of C3APILib_TPT; the MPP, 50 W,
    /// 360 kHz, cloak, synthetic-data and transmitter configuration features, which the C3 TPT lacks,
    /// go out as named commands with their arguments. The C3 TPT commands (V2_*_Calib, PrxParametersConfig, ...)
    /// are those of C3APILib_TPT.
    /// </summary>
    public class MPPApiLib_TPT : C3APILib_TPT, iAPILibraryTPT
    {
        /// <summary>
        /// ClearTestBeforeStart defaults to true and positionInfo to 0, so a four-argument call
        /// still sends six values with clearing switched on.
        /// </summary>
        public new bool startTestCaseMPP_TPT(int itestId, int SubTestID, CoilType coilType, MPP_TestCase_Phase_TPT enPhase, bool ClearTestBeforeStart = true, int positionInfo = 0)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.startTestCaseMPP_TPT, itestId, SubTestID, coilType, enPhase, ClearTestBeforeStart, positionInfo);
        }

        public new bool QFactorMeasurement(int isStart)
        {
            // isStart is an int, not a bool, and goes out as an Int32.
            return ObjCommonAPILib.SendCommand(TesterCommand.QFactorMeasurement, isStart);
        }

        public new bool EyePlotChannelConfig(byte ChannelToConfig, bool isEnDMA3DurTC, bool forceEyeCap = false)
        {
            // forceEyeCap defaults to false; the channel byte travels boxed as a byte.
            return ObjCommonAPILib.SendCommand(TesterCommand.EyePlotChannelConfig, ChannelToConfig, isEnDMA3DurTC, forceEyeCap);
        }

        public new bool CapacitanceConfigIn360(byte CapacitanceControlConfig = 0x02)
        {
            // When called with no argument, 0x02 is sent.
            return ObjCommonAPILib.SendCommand(TesterCommand.CapacitanceConfigIn360, CapacitanceControlConfig);
        }

        public new bool negotiableLoadPowerPercentageLimit(uint targetLoad)
        {
            // targetLoad is unsigned, so this signature cannot pass a negative value to the
            // command.
            return ObjCommonAPILib.SendCommand(TesterCommand.negotiableLoadPowerPercentageLimit, targetLoad);
        }

        public new bool EnableDisableTTV(bool isEnable)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.EnableDisableTTV, isEnable);
        }

        public new bool SetFrequencyMode(bool is128kHz)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.SetFrequencyMode, is128kHz);
        }

        /// <summary>
        /// No arguments, so the command goes out with an empty argument array.
        /// </summary>
        public new bool SyntheticResetAPI()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.SyntheticResetAPI);
        }

        public new bool CustomModeAPI(List<byte> rawData)
        {
            // The list is a single element of the argument array, so its bytes are not spread out
            // as separate arguments.
            return ObjCommonAPILib.SendCommand(TesterCommand.CustomModeAPI, rawData);
        }

        public new bool StartExerciserTPT()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.StartExerciserTPT);
        }

        public new bool PWM_Configuration(double operatingFrequency, ModeConfiguration mode, byte deadDelay, int dutyCycle, PingType ping)
        {
            // Five values in frequency, mode, dead delay, duty cycle, ping order; the frequency
            // stays a double and the dead delay a byte.
            return ObjCommonAPILib.SendCommand(TesterCommand.PWM_Configuration, operatingFrequency, mode, deadDelay, dutyCycle, ping);
        }

        public new bool PfoOffsetConfiguraion(int limitForBelow10W, int limitForAbove10W, Control control)
        {
            // The below-10 W limit comes first, then the above-10 W limit, then the Control value.
            return ObjCommonAPILib.SendCommand(TesterCommand.PfoOffsetConfiguraion, limitForBelow10W, limitForAbove10W, control);
        }

        public new bool DitherConfiguration(bool enable, int pattern_128, int pattern_360)
        {
            // One flag and two pattern values, with 128 before 360.
            return ObjCommonAPILib.SendCommand(TesterCommand.DitherConfiguration, enable, pattern_128, pattern_360);
        }

        public new bool CloakFeature(bool isEnableClk)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.CloakFeature, isEnableClk);
        }

        public new bool SetOtherMPPSDFInut(List<byte> userInput)
        {
            // As with CustomModeAPI, the list goes out as one element.
            return ObjCommonAPILib.SendCommand(TesterCommand.SetOtherMPPSDFInut, userInput);
        }

        public new bool ConfigMaxPowerSDF(ComplianceTestEnum testENUM)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigMaxPowerSDF, testENUM);
        }

        public new bool UpdateCoilTypeMPP_TPT(int coilID, CoilType coilType)
        {
            // The coil id precedes the CoilType.
            return ObjCommonAPILib.SendCommand(TesterCommand.UpdateCoilTypeMPP_TPT, coilID, coilType);
        }

        public new bool EnableAssertion(bool enableAssertion)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.EnableAssertion, enableAssertion);
        }

        public new bool EnableRMSAssertion(bool enableRmsAssertion)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.EnableRMSAssertion, enableRmsAssertion);
        }

        public new bool Tuning_clamp_configAPI(TuningSelectionMode tuningEnableDisable, TuningValConfig tuningValue, ConfigFlowChange flowChange)
        {
            // The three values keep their own types and go out in selection, value, flow-change
            // order.
            return ObjCommonAPILib.SendCommand(TesterCommand.Tuning_clamp_configAPI, tuningEnableDisable, tuningValue, flowChange);
        }

        public new bool Load_Synthetic_File(bool isLoad)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.Load_Synthetic_File, isLoad);
        }

        public new bool Set_BufferSize_62K()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.Set_BufferSize_62K);
        }

        public new bool Write_BufferSize_1K()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.Write_BufferSize_1K);
        }

        /// <summary>
        /// Sends msg_id, the chunk byte count, the total size as a ulong, and then the payload list
        /// as one element. The count and the list are both forwarded as given, and nothing here
        /// derives one from the other.
        /// </summary>
        public new bool Send_Synthetic_Data_To_FW(uint msg_id, uint bytes_current_chunk, ulong total_size, List<byte> payload)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.Send_Synthetic_Data_To_FW, msg_id, bytes_current_chunk, total_size, payload);
        }

        /// <summary>
        /// status is an int and is passed on unchanged.
        /// </summary>
        public new bool Start_Synthetic_File_Processing(int status)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.Start_Synthetic_File_Processing, status);
        }

        public new bool Get_Synthetic_File_Process_Status()
        {
            // Returns only whether the command was acknowledged; this method reads no status value
            // back.
            return ObjCommonAPILib.SendCommand(TesterCommand.Get_Synthetic_File_Process_Status);
        }

        public new bool DMA_Reset()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.DMA_Reset);
        }

        public new bool PrxModeConfig(PRxMode mode)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PrxModeConfig, mode);
        }

        public new bool PrxCEPowerAssertion(int enable_disable)
        {
            // enable_disable is an int, so values other than 0 and 1 pass through as they are.
            return ObjCommonAPILib.SendCommand(TesterCommand.PrxCEPowerAssertion, enable_disable);
        }

        public new bool ResetAuthConfig()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ResetAuthConfig);
        }

        public new bool ThresholdSetting(bool enableThreshold, uint voltageVal, bool negativeVal = false)
        {
            // voltageVal is a uint and cannot carry a sign; negativeVal, false when omitted, is
            // sent as a separate third argument.
            return ObjCommonAPILib.SendCommand(TesterCommand.ThresholdSetting, enableThreshold, voltageVal, negativeVal);
        }

        public new bool ConfigCloakDetPingRetryCnt()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigCloakDetPingRetryCnt);
        }

        public new bool ConfigTDetectTimer(int timerINms)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigTDetectTimer, timerINms);
        }

        public new bool ConfigCloakEnterExitInSec(int timerInMin)
        {
            // timerInMin is sent unchanged; no conversion between minutes and seconds happens
            // here.
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigCloakEnterExitInSec, timerInMin);
        }

        public new bool ConfigTimeForCalibrationPoints(int calibPoints, int totalTimeoutInSec)
        {
            // The point count comes first, then the total timeout.
            return ObjCommonAPILib.SendCommand(TesterCommand.ConfigTimeForCalibrationPoints, calibPoints, totalTimeoutInSec);
        }

        public new bool PutGainLinearization(bool isGainEnabled)
        {
            // Uses the same TesterCommand as the TPR library's PutGainLinearization, but the
            // parameter is typed bool here, so the call binds at compile time.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutGainLinearization, isGainEnabled);
        }

        public new bool PutPowerModeConfig(byte Byte4)
        {
            // The single byte goes out boxed as a byte, not widened to an int.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutPowerModeConfig, Byte4);
        }

        public new bool PutModeXCAP(byte[] byte4_16)
        {
            // The byte array is one element of the argument array; a byte[] cannot stand in for
            // object[], so it is never taken as the params array itself.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutModeXCAP, byte4_16);
        }

        public new bool PutdPlossDelayed(bool isenabed)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutdPlossDelayed, isenabed);
        }

        public new bool PutSendMSSsuccess(bool isenabled)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutSendMSSsuccess, isenabled);
        }

        public new bool PutPingVoltageSet(double voltage)
        {
            // The voltage stays a double.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutPingVoltageSet, voltage);
        }

        public new bool PutDPLossOffsetConfig(int offset, Control control)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutDPLossOffsetConfig, offset, control);
        }

        public new bool CountConfiguration(int value)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.CountConfiguration, value);
        }

        public new bool PutCloakEntryReason_TPT(CloakReason cloakRsn)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutCloakEntryReason_TPT, cloakRsn);
        }

        public new bool PutCloakExit_TPT()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutCloakExit_TPT);
        }

        public new bool PutMatedQParamCfg(double A0Config, double A1Config, double A2Config, double FrequencyConfig, double QConfig, double qOpenAir)
        {
            // Six doubles in A0, A1, A2, frequency, Q, open-air Q order.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutMatedQParamCfg, A0Config, A1Config, A2Config, FrequencyConfig, QConfig, qOpenAir);
        }

        public new bool DualPingStart()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.DualPingStart);
        }

        public new bool FWSwitchConfiguration(DutProfile dutProfile)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.FWSwitchConfiguration, dutProfile);
        }

        public new bool FWProfileStatusRead(DutProfile expecteddutProfile)
        {
            // Sends the expected profile and returns only the acknowledgement; this method does no
            // comparison itself.
            return ObjCommonAPILib.SendCommand(TesterCommand.FWProfileStatusRead, expecteddutProfile);
        }

        public new bool PutPowerModeType(int modeType, int vMin, int vMax)
        {
            // Three ints: mode type, then minimum and maximum voltage.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutPowerModeType, modeType, vMin, vMax);
        }

        public new bool PutMaxCtxIndex(byte ctxIndexConfig)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutMaxCtxIndex, ctxIndexConfig);
        }

        public new bool PutVinverterIncDec(int vRed, int vInc)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutVinverterIncDec, vRed, vInc);
        }

        public new bool PutOCPmaximumLimit(int positivePeak, int negativePeak, int raiseCycle, int fallCycle)
        {
            // Four ints in positive peak, negative peak, rise cycles, fall cycles order.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutOCPmaximumLimit, positivePeak, negativePeak, raiseCycle, fallCycle);
        }

        public new bool PutLoadpowerConfiguration(int negoLoadPower, int potentialLoadPower)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutLoadpowerConfiguration, negoLoadPower, potentialLoadPower);
        }

        public new bool PutPowerFlow(byte enableDisable)
        {
            // A byte rather than a bool, so any value from 0 to 255 can be sent.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutPowerFlow, enableDisable);
        }

        public new bool PutEnableVCTXDataOnComplianceTest(bool enableVCTXDataOnComplianceTest)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutEnableVCTXDataOnComplianceTest, enableVCTXDataOnComplianceTest);
        }

        public new bool PutInverterVoltageChange(int inverterVolt, int holdTime)
        {
            // The voltage goes first and the hold time second.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutInverterVoltageChange, inverterVolt, holdTime);
        }

        public new bool PutPowerThrottleTimeoutTimer(int timerValue)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutPowerThrottleTimeoutTimer, timerValue);
        }

        public new bool PutPingTypeSelection(int pwmOnOff, int kHZValue)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutPingTypeSelection, pwmOnOff, kHZValue);
        }

        public new bool PutopenLoopConfig(int openLoop, int delay)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutopenLoopConfig, openLoop, delay);
        }

        public new bool PutppsVoltage(int voltageConfig, int voltage_128, int voltage_360)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutppsVoltage, voltageConfig, voltage_128, voltage_360);
        }

        public new bool PutPhaseShiftConfig(double phaseValue, bool opertionCheck)
        {
            // A double phase value, followed by the check flag.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutPhaseShiftConfig, phaseValue, opertionCheck);
        }

        public new bool PutLoopImpedenceConfig(int loopImpedence)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutLoopImpedenceConfig, loopImpedence);
        }

        public new bool PutAnalogPingConfig(int tStarup_us, int tDischarge1_us, int tBias_ns, int tDischarge2_us, int tPing_ns, int tReponse_us)
        {
            // Six timings sent in order. By their names, four are in microseconds and tBias_ns and
            // tPing_ns in nanoseconds, and no conversion brings them to one unit.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutAnalogPingConfig, tStarup_us, tDischarge1_us, tBias_ns, tDischarge2_us, tPing_ns, tReponse_us);
        }

        public new bool MPPPowerProfileSelectionConfig()
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.MPPPowerProfileSelectionConfig);
        }

        public new bool PutFreqPhaseDutyCtrl(int freqPhaseDutyMode, double modeConfigVale)
        {
            // The mode goes as an int and its setting as a double.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutFreqPhaseDutyCtrl, freqPhaseDutyMode, modeConfigVale);
        }

        public new bool PutStepSizeConfiguration(int openloopConfig)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutStepSizeConfiguration, openloopConfig);
        }

        public new bool PPSVolatge50W(int config, int voltage)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PPSVolatge50W, config, voltage);
        }

        public new bool FreqModeConfig50W(byte ping, byte freq, byte mode, double deadDelay, byte pingType, byte dutyCycle)
        {
            // Six values; deadDelay is the only double among five bytes, and every value keeps its
            // type.
            return ObjCommonAPILib.SendCommand(TesterCommand.FreqModeConfig50W, ping, freq, mode, deadDelay, pingType, dutyCycle);
        }

        public new bool PhaseShiftConfig50W(double phaseShiftStepCount, byte voltageConfig)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PhaseShiftConfig50W, phaseShiftStepCount, voltageConfig);
        }

        public new bool TuningConfig50W(byte ctxConfig, byte ctxvalueConfig, byte ctxChange)
        {
            // Three bytes in ctx config, value, change order.
            return ObjCommonAPILib.SendCommand(TesterCommand.TuningConfig50W, ctxConfig, ctxvalueConfig, ctxChange);
        }

        public new bool DigitalPingConfig50W(byte pingEnableDisable)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.DigitalPingConfig50W, pingEnableDisable);
        }

        public new bool PutCloakPingLevel(int cloakPingVoltage)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutCloakPingLevel, cloakPingVoltage);
        }

        public new bool PutInverterMaxVoltage(int inverterMaxVoltage)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PutInverterMaxVoltage, inverterMaxVoltage);
        }

        public new bool PutADCAsserRegisterConfig(TriggerType isenable, ADC_asset_byte_data byteValue, int receivedPower)
        {
            // The trigger type and the byte-data value go out as their own types, followed by the
            // received power as an int.
            return ObjCommonAPILib.SendCommand(TesterCommand.PutADCAsserRegisterConfig, isenable, byteValue, receivedPower);
        }
    }
}
