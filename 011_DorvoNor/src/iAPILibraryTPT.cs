/*
 * Declares the tester operations that a TPT tester API must offer; every method returns only a
 * bool, so a caller learns success or failure and nothing more. QiApiLib_TPT holds one
 * implementation in ObjTesterAPI, which its constructor picks from the application mode, while its
 * own commands go through SendCommand. Several methods carry default arguments, and a caller that
 * leaves them out gets the values written in these signatures.
 */
using System.Collections.Generic;
using AppFrameWork;

namespace DorvoNor
{
    /// <summary>
    /// The TPT tester API: implemented by C3APILib_TPT (C3 TPT) and MPPApiLib_TPT (MPP TPT).
    /// </summary>
    public interface iAPILibraryTPT
    {
        /// <summary>
        /// Settable reference of type CommonApiTPT, the base class QiApiLib_TPT derives from;
        /// nothing in the interface requires it to be assigned before the other members are called.
        /// </summary>
        CommonApiTPT ObjCommonAPILib { get; set; }

        /// <summary>
        /// A call that gives only the first five arguments passes ClearTestBeforeStart as true and
        /// positionInfo as 0.
        /// </summary>
        bool startTestCaseMPP_TPT(int itestId, int SubTestID, CoilType coilType, MPP_TestCase_Phase_TPT enPhase, bool ClearTestBeforeStart = true, int positionInfo = 0);
        bool QFactorMeasurement(int isStart);
        bool EyePlotChannelConfig(byte ChannelToConfig, bool isEnDMA3DurTC, bool forceEyeCap = false);
        /// <summary>
        /// Called with no argument, the configuration byte is 0x02.
        /// </summary>
        bool CapacitanceConfigIn360(byte CapacitanceControlConfig = 0x02);
        bool negotiableLoadPowerPercentageLimit(uint targetLoad);
        bool EnableDisableTTV(bool isEnable);
        bool SetFrequencyMode(bool is128kHz);
        bool SyntheticResetAPI();
        /// <summary>
        /// The bytes go in as a List&lt;byte&gt;, so any count from zero upward is accepted by the
        /// signature.
        /// </summary>
        bool CustomModeAPI(List<byte> rawData);
        bool StartExerciserTPT();
        bool EnableOCP(bool enableOCP);
        bool PWM_Configuration(double operatingFrequency, ModeConfiguration mode, byte deadDelay, int dutyCycle, PingType ping);
        bool PfoOffsetConfiguraion(int limitForBelow10W, int limitForAbove10W, Control control);
        bool DitherConfiguration(bool enable, int pattern_128, int pattern_360);
        bool CloakFeature(bool isEnableClk);
        bool SetOtherMPPSDFInut(List<byte> userInput);
        /// <summary>
        /// Channels maps each measurement channel to an int; a call that gives only the dictionary
        /// uses Mode 0, both timers 60 and isResetReq true.
        /// </summary>
        bool DMAEnableConfig(Dictionary<MeasurementChannels, int> Channels, int Mode = 0, int TimerAftDMAStrt = 60, int TimerAftDMAStp = 60, bool isResetReq = true);
        bool ExerciserPingControl(byte ping_start_Stop);
        bool AnalogPingControl(byte ping_start_Stop);
        bool ConfigMaxPowerSDF(ComplianceTestEnum testENUM);
        bool UpdateCoilTypeMPP_TPT(int coilID, CoilType coilType);
        bool EnableAssertion(bool enableAssertion);
        bool EnableRMSAssertion(bool enableRmsAssertion);
        bool Tuning_clamp_configAPI(TuningSelectionMode tuningEnableDisable, TuningValConfig tuningValue, ConfigFlowChange flowChange);
        bool Load_Synthetic_File(bool isLoad);
        bool Set_BufferSize_62K();
        bool Write_BufferSize_1K();
        /// <summary>
        /// The chunk size is a uint but total_size is a ulong, so the total can exceed what a
        /// single chunk count can hold.
        /// </summary>
        bool Send_Synthetic_Data_To_FW(uint msg_id, uint bytes_current_chunk, ulong total_size, List<byte> payload);
        bool Start_Synthetic_File_Processing(int status);
        bool Get_Synthetic_File_Process_Status();
        bool DMA_Reset();
        bool PrxModeConfig(PRxMode mode);
        bool PrxOffsetConfig(int offset1, int offset2);
        bool PrxParametersConfig(int enable_disable, int ttvPrints, int rawAdcRegVal);
        bool PrxCEPowerAssertion(int enable_disable);
        bool StartTestCase_V201(SectionID_V201 sectionID, int testId, int subtestId);
        /// <summary>
        /// With no arguments the two times are 7 and 68, given in milliseconds as the parameter
        /// names state.
        /// </summary>
        bool ConfigureTterminateAndTping(int terminate_ms = 7, int tPing_ms=68);
        bool PTMCIDConfiguration(List<uint> ptmcs);
        bool ResetAuthConfig();
        /// <summary>
        /// voltageVal is unsigned, so the sign of the threshold has to come from negativeVal, which
        /// defaults to false.
        /// </summary>
        bool ThresholdSetting(bool enableThreshold, uint voltageVal, bool negativeVal = false);
        bool ConfigCloakDetPingRetryCnt();
        bool ConfigTDetectTimer(int timerINms);
        bool ConfigCloakEnterExitInSec(int timerInMin);
        bool ConfigTimeForCalibrationPoints(int calibPoints, int totalTimeoutInSec);
        bool PowerModeSelection(PowerModeSelection powerMode);
        bool PutGainLinearization(bool isGainEnabled);
        bool PutPowerModeConfig(byte Byte4);
        bool PutModeXCAP(byte[] byte4_16);
        bool PutdPlossDelayed(bool isenabed);
        bool PutSendMSSsuccess(bool isenabled);
        bool PutPingVoltageSet(double voltage);
        bool PutDPLossOffsetConfig(int offset, Control control);
        bool CountConfiguration(int value);
        bool C3EPPTPTCountConfiguration(double value);
        bool PutCloakEntryReason_TPT(CloakReason cloakRsn);
        bool PutCloakExit_TPT();
        bool PutMatedQParamCfg(double A0Config, double A1Config, double A2Config, double FrequencyConfig, double QConfig, double qOpenAir);
        bool DualPingStart();
        bool FWSwitchConfiguration(DutProfile dutProfile);
        bool FWProfileStatusRead(DutProfile expecteddutProfile);
        bool PutPowerModeType(int modeType, int vMin, int vMax);
        bool PutMaxCtxIndex(byte ctxIndexConfig);
        bool PutVinverterIncDec(int vRed, int vInc);
        bool PutOCPmaximumLimit(int positivePeak, int negativePeak, int raiseCycle, int fallCycle);
        bool PutLoadpowerConfiguration(int negoLoadPower, int potentialLoadPower);
        bool PutPowerFlow(byte enableDisable);
        bool PutEnableVCTXDataOnComplianceTest(bool enableVCTXDataOnComplianceTest);
        bool PutInverterVoltageChange(int inverterVolt, int holdTime);
        bool PutPowerThrottleTimeoutTimer(int timerValue);
        /// <summary>
        /// All three values are bytes, so each must lie in 0 to 255.
        /// </summary>
        bool V2_SetModeAndState_Calib(byte attach, byte state, byte mode);
        /// <summary>
        /// The first three values are bytes, while currentInHex is a ushort and may range from 0 to
        /// 65535.
        /// </summary>
        bool V2_SetCEHandlingAndCurrentConfig_Calib(byte ceValue, byte ceType, byte currentConfig, ushort currentInHex);
        bool PutPingTypeSelection(int pwmOnOff, int kHZValue);
        bool PutopenLoopConfig(int openLoop, int delay);
        bool PutppsVoltage(int voltageConfig, int voltage_128, int voltage_360);
        bool PutPhaseShiftConfig(double phaseValue, bool opertionCheck);
        bool PutLoopImpedenceConfig(int loopImpedence);
        bool PutAnalogPingConfig(int tStarup_us, int tDischarge1_us, int tBias_ns, int tDischarge2_us, int tPing_ns, int tReponse_us);
        bool MPPPowerProfileSelectionConfig();
        bool OpenLoopConfiguration_C3TPT(int enDisable, int modeConfig, int powerFlow, int dataCapture, int tWindow, int tOffset, int loopPwrData);
        bool PutFreqPhaseDutyCtrl(int freqPhaseDutyMode, double modeConfigVale);
        bool PutStepSizeConfiguration(int openloopConfig);
        bool PPSVolatge50W(int config, int voltage);
        /// <summary>
        /// deadDelay is a double here, whereas PWM_Configuration takes its deadDelay as a byte, so
        /// the two methods accept different ranges for it.
        /// </summary>
        bool FreqModeConfig50W(byte ping, byte freq, byte mode, double deadDelay, byte pingType, byte dutyCycle);
        bool PhaseShiftConfig50W(double phaseShiftStepCount, byte voltageConfig);
        bool TuningConfig50W(byte ctxConfig, byte ctxvalueConfig, byte ctxChange);
        bool DigitalPingConfig50W(byte pingEnableDisable);
        bool PutCloakPingLevel(int cloakPingVoltage);
        bool PutInverterMaxVoltage(int inverterMaxVoltage);
        /// <summary>
        /// Takes a TriggerType, an ADC_asset_byte_data value and a plain int for the received
        /// power.
        /// </summary>
        bool PutADCAsserRegisterConfig(TriggerType isenable, ADC_asset_byte_data byteValue, int receivedPower);
    }
}
