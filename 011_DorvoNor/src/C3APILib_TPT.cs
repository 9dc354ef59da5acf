using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using AppFrameWork;
using WelriNo;

namespace DorvoNor
{
    /// <summary>
    /// C3APILib class
    /// </summary>
    public class C3APILib_TPT  : iAPILibraryTPT
    {
        /// <summary>
        /// Get or Set - ObjCommonAPILib 
        /// </summary>
        public CommonApiTPT ObjCommonAPILib
        {
            get { return m_objCommonAPILib; }
            set { m_objCommonAPILib = value; }
        }
        private CommonApiTPT m_objCommonAPILib = null;

        /// <summary>
        /// FOD test time duration
        /// </summary>
        public static int mConfigFODtesttimeDuration_mS = 600;//ms
        /// <summary>
        /// FOD step size
        /// </summary>
        public static int mFODStepSize_mA = 10;//mA

        /// <summary>
        /// C3APILib constructor
        /// </summary>
        public C3APILib_TPT()
        {
            // Every instance makes its own command channel. The setter can swap it, and all writes
            // below go through whatever is set at that time.
            m_objCommonAPILib = new CommonApiTPT();
        }

        /// <summary>
        /// startTestCaseMPP API
        /// </summary>
        public bool startTestCaseMPP_TPT(int itestId, int SubTestID, CoilType coilType, MPP_TestCase_Phase_TPT enPhase, bool ClearTestBeforeStart = true, int positionInfo = 0)
        {
            // Always returns false and sends nothing. Callers cannot tell this apart from a failed
            // write.
            return false;
        }
        /// <summary>
        /// Start / Stop the I2C controller to capture the Temperature Sensor
        /// </summary>
        public bool QFactorMeasurement(int isStart)
        {
            return false;
        }
        /// <summary>
        /// Eyeplot Channel Config Method
        /// </summary>
        public bool EyePlotChannelConfig(byte ChannelToConfig, bool isEnDMA3DurTC, bool forceEyeCap = false)
        {
            return false;
        }
        /// <summary>
        /// CapacitanceConfigIn360
        /// </summary>
        public bool CapacitanceConfigIn360(byte CapacitanceControlConfig = 0x02)
        {
            return false;
        }

        public bool negotiableLoadPowerPercentageLimit(uint targetLoad)
        {
            return false;
        }

        public bool EnableDisableTTV(bool isEnable)
        {
            return false;
        }

        public bool SetFrequencyMode(bool is128kHz)
        {
            return false;
        }

        public bool SyntheticResetAPI()
        {
            return false;
        }        

        public bool CustomModeAPI(List<byte> rawData)
        {
            return false;
        }

        public bool StartExerciserTPT()
        {
            return false;
        }

        public bool EnableOCP(bool enableOCP)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.EnableOCP, enableOCP);
        }

        public bool PWM_Configuration(double operatingFrequency, ModeConfiguration mode, byte deadDelay, int dutyCycle, PingType ping)
        {
            return false;
        }
        /// <summary>
        /// PFO Offset Configuration
        /// </summary>
        public bool PfoOffsetConfiguraion(int limitForBelow10W, int limitForAbove10W, Control control)
        {
            return false;
        }
        /// <summary>
        /// DitherConfiguration
        /// </summary>
        public bool DitherConfiguration(bool enable, int pattern_128, int pattern_360)
        {
            return false;
        }
        /// <summary>
        /// CloakFeature
        /// </summary>
        public bool CloakFeature(bool isEnableClk)
        {
            return false;
        }

        /// <summary>
        /// Set Other MPP SDF Inut
        /// </summary>
        public bool SetOtherMPPSDFInut(List<byte> userInput)
        {
            return false;
        }

        /// <summary>
        /// DMA Enable Config
        /// </summary>
        public bool DMAEnableConfig(Dictionary<MeasurementChannels, int> Channels, int Mode = 0, int TimerAftDMAStrt = 60, int TimerAftDMAStp = 60, bool isResetReq = true)
        {
            bool returnVal = false;

            // Bit mask of enabled channels: Vrect 0x01, ILoop 0x02, Vinv 0x08. Only the keys
            // matter; the dictionary values are never read.
            byte bDMA_en = 0;

            /* Mixed DMA Mode_V246C */
            byte[] dma_en = new byte[10] { 0x1, 0x1, 0x1b, 0x00, 0x00, 0, 0, 0, 0, 0 };


            // With null Channels, only the fixed first three bytes are set and the rest stay 0, so
            // mode, mask, timers and the no-reset flag all go out as zero.
            if (Channels != null)
            {
                if (Channels.ContainsKey(MeasurementChannels.Rectified_Voltage))
                {
                    bDMA_en |= 0x01;
                }
                if (Channels.ContainsKey(MeasurementChannels.ILoop))
                {
                    bDMA_en |= 0x02;
                }
                if (Channels.ContainsKey(MeasurementChannels.Vinv))
                {
                    bDMA_en |= 0x08;
                }
                // Mode is cut to one byte, so values above 255 lose their high bits.
                dma_en[3] = (byte)Mode;
                dma_en[4] = bDMA_en;
                // The timers are filled only when at least one channel is enabled. Otherwise they
                // stay 0.
                if(bDMA_en>0)
                {
                    dma_en[5] = (byte)TimerAftDMAStrt;
                    // Each timer takes two bytes, low byte first. For example, the default 60 is
                    // sent as 3C 00. Only the low 16 bits of each timer reach the packet.
                    dma_en[6] = (byte)((TimerAftDMAStrt >> 8) & 0xffff);
                    dma_en[7] = (byte)TimerAftDMAStp;
                    dma_en[8] = (byte)((TimerAftDMAStp >> 8) & 0xffff);
                }
                // Byte 9 is 1 only when no reset is wanted. The default true leaves it at 0.
                if (!isResetReq)
                    dma_en[9] = 1;
            }
            
            // Returns the write result. The log line shows the mask as a decimal number.
            returnVal = m_objCommonAPILib.WriteReg(dma_en, String.Format("MPP TPT: DMAEnableConfig(): DMA Enable : {0}, Mode : {1} TimerAftDMAStrt : {2}, TimerAftDMAStp : {3}, IsDMAReset : {4}", bDMA_en, Mode, TimerAftDMAStrt,TimerAftDMAStp, isResetReq));

            return returnVal;
        }

        /// <summary>
        /// Exerciser Ping Control - C3 TPT
        /// </summary>
        public bool ExerciserPingControl(byte ping_start_Stop)
        {
            // The byte is sent as given. The log calls only 1 "Start", and any other value is
            // logged as "Stop".
            byte[] ping_control = new byte[] { 0x01,0x03, 0x03, ping_start_Stop }; // selection - digi ping; Operation - Start / Stop
            bool returnVal = m_objCommonAPILib.WriteReg(ping_control, MethodBase.GetCurrentMethod().Name + " -> 9_17_2: Digital Ping " + ((ping_start_Stop == 1) ? "Start" : "Stop") + " - C3 TPT");
            return returnVal;
        }

        /// <summary>
        /// Analog Ping Control - C3 TPT
        /// </summary>
        public bool AnalogPingControl(byte ping_start_Stop)
        {
            // Same layout as the digital ping, but with selector 0x07 in place of 0x03.
            byte[] ping_control = new byte[] { 0x01, 0x3, 0x07, ping_start_Stop}; 
            bool returnVal = m_objCommonAPILib.WriteReg(ping_control, MethodBase.GetCurrentMethod().Name + " -> 9_17_15: Analog Ping " + ((ping_start_Stop == 1) ? "Start" : "Stop") + " - MPP TPT");
            return returnVal;
        }


        /// <summary>
        /// Configure Max Power SDF
        /// </summary>
        public bool ConfigMaxPowerSDF(ComplianceTestEnum testENUM)
        {
            return false;
        }

        /// <summary>
        /// update the coil type in logger for MPP_TPT
        /// </summary>
        public bool UpdateCoilTypeMPP_TPT(int coilID, CoilType coilType)
        {
            return false;
        }
        /// <summary>
        /// Enable Assertion
        /// </summary>
        public bool EnableAssertion(bool enableAssertion)
        {
            return false;
        }
        /// <summary>
        /// Enable RMS Assertion
        /// </summary>
        public bool EnableRMSAssertion(bool enableRmsAssertion)
        {
            return false;
        }

        /// <summary>
        /// Tuning clamp configuration
        /// </summary>
        public bool Tuning_clamp_configAPI(TuningSelectionMode tuningEnableDisable, TuningValConfig tuningValue, ConfigFlowChange flowChange)
        {
            return false;
        }

        public bool Load_Synthetic_File(bool isLoad)
        {
            return false;            
        }

        public bool Set_BufferSize_62K()
        {
            return false;
        }

        public bool Write_BufferSize_1K()
        {
            return false;
        }

        public bool Send_Synthetic_Data_To_FW(uint msg_id, uint bytes_current_chunk, ulong total_size, List<byte> payload)
        {
            return false;
        }

        public bool Start_Synthetic_File_Processing(int status)
        {
            return false;
        }

        public bool Get_Synthetic_File_Process_Status()
        {
            return false;
        }

        public bool DMA_Reset()
        {
            return false;
        }

        public bool PrxModeConfig(PRxMode mode)
        {
            return false;
        }

        public bool PrxOffsetConfig(int offset1, int offset2)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PrxOffsetConfig, offset1, offset2);
        }

        public bool PrxParametersConfig(int enable_disable, int ttvPrints, int rawAdcRegVal)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PrxParametersConfig, enable_disable, ttvPrints, rawAdcRegVal);
        }

        public bool PrxCEPowerAssertion(int enable_disable)
        {
            return false;
        }

        public bool StartTestCase_V201(SectionID_V201 sectionID, int testId, int subtestId)
        {
            // Payload is header 01 04 00, then section, test id (one byte), one zero byte, and the
            // subtest id as 16 bits, low byte first.
            List<byte> payloadList = new List<byte>() { 0x01, 0x04, 0x00 /*operation sub-message*/ };
            payloadList.Add((byte)sectionID);
            // Test ids above 255 keep only their low byte.
            payloadList.Add((byte)testId);            
            payloadList.Add(0x00);
            payloadList.Add((byte)subtestId);
            payloadList.Add((byte)(subtestId >> 8));

            bool returnVal = m_objCommonAPILib.WriteReg(payloadList.ToArray(), MethodBase.GetCurrentMethod().Name ?? "");
            return returnVal;
        }

        public bool ConfigureTterminateAndTping(int terminate_ms = 7, int tPing_ms=68)
        {
            List<byte> payloadList = new List<byte>() { 0x01, 0x03, 0xA1 /*operation sub-message*/ };
            // terminate_ms is one byte, so values above 255 wrap.
            payloadList.Add((byte)terminate_ms);
            // tPing goes high byte first, the opposite order to the other multi-byte fields. For
            // example, the default 68 is sent as 00 44.
            payloadList.Add((byte)(tPing_ms >> 8));
            payloadList.Add((byte)(tPing_ms & 0xFF));

            bool returnVal = m_objCommonAPILib.WriteReg(payloadList.ToArray(), MethodBase.GetCurrentMethod().Name ?? "");
            return returnVal;
        }

        public bool PTMCIDConfiguration(List<uint> ptmcs)
        {
            // Only the first 100 IDs are kept, so the count fits in one byte. A null list throws
            // before anything is sent.
            ptmcs = ptmcs.Take(100).ToList(); //max PTMC to be configured is 100
            List<byte> payloadList = new List<byte>() { 0x05, 0x01, 0x03 /*operation sub-message*/ };
            // The count is taken after the cap, so it always matches the number of pairs that
            // follow. An empty list sends just the count 0.
            payloadList.Add((byte)ptmcs.Count);
            foreach (uint ptmcID in ptmcs)
            {
                // Each ID keeps only its low 16 bits, low byte first. For example, 3 IDs make 3 +
                // 1 + 6 = 10 bytes.
                payloadList.Add((byte)ptmcID);
                payloadList.Add((byte)(ptmcID >> 8));
            }          
            bool returnVal = m_objCommonAPILib.WriteReg(payloadList.ToArray(), MethodBase.GetCurrentMethod().Name ?? "");
            return returnVal;
        }

        public bool ResetAuthConfig()
        {
            return false;
        }
        /// <summary>
        /// ThresholdSetting
        /// </summary>
        public bool ThresholdSetting(bool enableThreshold, uint voltageVal, bool negativeVal = false)
        {
            return false;
        }

        public bool ConfigCloakDetPingRetryCnt()
        {
            return false;
        }

        public bool ConfigTDetectTimer(int timerINms)
        {
            return false;
        }

        public bool ConfigCloakEnterExitInSec(int timerInMin)
        {
            return false;
        }

        public bool ConfigTimeForCalibrationPoints(int calibPoints, int totalTimeoutInSec)
        {
            return false;
        }

        public bool PowerModeSelection(PowerModeSelection powerMode)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.PowerModeSelection, powerMode);
        }

        public bool PutGainLinearization(bool isGainEnabled)
        {
            return false;
        }

        public bool PutPowerModeConfig(byte Byte4)
        {
            return false;
        }

        public bool PutModeXCAP(byte[] byte4_16)
        {
            return false;

        }
        public bool PutdPlossDelayed(bool isenabed)
        {
            return false;

        }

        public bool PutSendMSSsuccess(bool isenabled)
        {
            return false;

        }

        /// <summary>
        /// PutPingVoltageSet
        /// </summary>
        /// <returns></returns>
        public bool PutPingVoltageSet(double voltage)
        {
            return false;
        }

        public bool PutDPLossOffsetConfig(int offset, Control control)
        {
            return false;
        }

        /// <summary>
        /// CountConfiguration
        /// </summary>
        public bool CountConfiguration(int value)
        {
            return false;
        }

        /// <summary>
        /// C3EPPTPTCountConfiguration
        /// </summary>
        public bool C3EPPTPTCountConfiguration(double value)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.C3EPPTPTCountConfiguration, value);
        }

        /// <summary>
        /// PutCloakEntryReason_TPT
        /// </summary>
        public bool PutCloakEntryReason_TPT(CloakReason cloakRsn)
        {
            return false;
        }

        /// <summary>
        /// Cloak Send Exit TPT
        /// </summary>
        /// <returns></returns>
        public bool PutCloakExit_TPT()
        {
            return false;
        }
        /// <summary>
        /// PutMatedQParamCfg
        /// </summary>
        public bool PutMatedQParamCfg(double A0Config, double A1Config, double A2Config, double FrequencyConfig, double QConfig, double qOpenAir)
        {
            return false;
        }
        /// <summary>
        /// Dual Ping 
        /// </summary>
        public bool DualPingStart()
        {
            return false;
        }
        /// <summary>
        /// FWSwitchConfiguration
        /// </summary>
        public bool FWSwitchConfiguration(DutProfile dutProfile)
        {
            return false;
        }
        /// <summary>
        /// FWProfileStatusRead
        /// </summary>
        public bool FWProfileStatusRead(DutProfile expecteddutProfile)
        {
            return false;
        }

        /// <summary>
        /// Configures Power Mode Type, minimum inverter voltage set-point and maximum inverter voltage set-point
        /// </summary>
        /// <param name="modeType">0 = Power Mode Type1 (simple reserve voltage),
        /// 1 = Power Mode Type 2 (Inv Potential Voltage update based on ADC))
        /// 2nd bit set: Inverter Potential Voltage corresponds to input power (leg input power)</param>
        public bool PutPowerModeType(int modeType, int vMin, int vMax)
        {
            return false;
        }
        /// <summary>
        /// PutMaxCtxIndex
        /// </summary>
        public bool PutMaxCtxIndex(byte ctxIndexConfig)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutVinverterIncDec
        /// </summary>
        public bool PutVinverterIncDec(int vRed, int vInc)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutOCPmaximumLimit
        /// </summary>
        public bool PutOCPmaximumLimit(int positivePeak, int negativePeak, int raiseCycle, int fallCycle)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutLoadpowerConfiguration
        /// </summary>
        public bool PutLoadpowerConfiguration(int negoLoadPower, int potentialLoadPower)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutPowerFlow
        /// </summary>
        public bool PutPowerFlow(byte enableDisable)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutEnableVCTXDataOnComplianceTest
        /// </summary>
        public bool PutEnableVCTXDataOnComplianceTest(bool enableVCTXDataOnComplianceTest)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutInverterVoltageChange
        /// </summary>
        public bool PutInverterVoltageChange(int inverterVolt, int holdTime)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutPowerThrottleTimeoutTimer
        /// </summary>
        public bool PutPowerThrottleTimeoutTimer(int timerValue)
        {
            bool returnVal = false;
            return returnVal;
        }

        /// <summary>
        /// Configures Current Attach, Calibration State as well as controller mode
        /// </summary>
        ///<param name="attach">0 - Free flow, 
        /// 1 - Assert in ReceivePingState if Current attach is not received,
        /// 2 - Transition to SendPowerState if Current attach is not received
        /// 
        /// <param name="state">0 - Free flow calibration, 
        /// 1 - Configure Calibration state
        /// 2 - Configure calibration state and exit calibration state
        /// 3 - Reconfigure calibration state with configured params
        /// 
        /// <param name="mode">0 - Configure C2 stages 
        /// 1 - Configure C3 stages
        public bool V2_SetModeAndState_Calib(byte attach, byte state, byte mode)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.V2_SetModeAndState_Calib, attach, state, mode);
        }

        /// <summary>
        /// Configures Current Attach, Calibration ID and Calibration Current for C2 Stages
        /// </summary>
        /// <param name="ceValue">0 - Calibration Id 0(CE0), 1 - 128 Calibration Id 1(CE1), 2 - 360/derived 
        /// </param>
        /// <param name="ceType">0 - User configured CE, 
        /// 1 - Standard values CE (Dynamically get the CE values for 128 and 360)
        /// </param>
        /// <param name="currentConfig">0 - User configured current values, 
        /// 1 - Default values for CE and current </param>
        /// <param name="currentInHex">Current in Hex</param>
        public bool V2_SetCEHandlingAndCurrentConfig_Calib(byte ceValue, byte ceType, byte currentConfig, ushort currentInHex)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.V2_SetCEHandlingAndCurrentConfig_Calib, ceValue, ceType, currentConfig, currentInHex);
        }

        /// <summary>
        /// PutPingTypeSelection
        /// </summary>
        public bool PutPingTypeSelection(int pwmOnOff, int kHZValue)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutopenLoopConfig
        /// </summary>
        public bool PutopenLoopConfig(int openLoop, int delay)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutppsVoltage
        /// </summary>
        public bool PutppsVoltage(int voltageConfig, int voltage_128, int voltage_360)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutPhaseShiftConfig
        /// </summary>
        public bool PutPhaseShiftConfig(double phaseValue, bool opertionCheck)
        {
            bool returnVal = false;


            return returnVal;
        }
        /// <summary>
        /// PutLoopImpedenceConfig
        /// </summary>
        public bool PutLoopImpedenceConfig(int loopImpedence)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// PutAnalogPingConfig
        /// </summary>
        public bool PutAnalogPingConfig(int tStarup_us, int tDischarge1_us, int tBias_ns, int tDischarge2_us, int tPing_ns, int tReponse_us)
        {
            bool returnVal = false;
            return returnVal;
        }
        /// <summary>
        /// MPPPowerProfileSelectionConfig
        /// </summary>
        public bool MPPPowerProfileSelectionConfig()
        {
            return false;
        }

        public bool OpenLoopConfiguration_C3TPT(int enDisable, int modeConfig, int powerFlow, int dataCapture, int tWindow, int tOffset, int loopPwrData)
        {
            return ObjCommonAPILib.SendCommand(TesterCommand.OpenLoopConfiguration_C3TPT, enDisable, modeConfig, powerFlow, dataCapture, tWindow, tOffset, loopPwrData);
        }

        public bool PutFreqPhaseDutyCtrl(int freqPhaseDutyMode, double modeConfigVale)
        {
            return false;
        }

        public bool PutStepSizeConfiguration(int openloopConfig)
        {
            return false;
        }

        /// <summary>
        /// PPSVolatge50W
        /// </summary>
        public bool PPSVolatge50W(int config, int voltage)
        {
            return false;
        }

        /// <summary>
        /// FreqModeConfig_50W
        /// </summary>
        public bool FreqModeConfig50W(byte ping, byte freq, byte mode, double deadDelay, byte pingType, byte dutyCycle)
        {
            return false;
        }

        /// <summary>
        /// PhaseShiftConfig_50W
        /// </summary>
        public bool PhaseShiftConfig50W(double phaseShiftStepCount, byte voltageConfig)
        {
            return false;
        }

        /// <summary>
        /// TuningConfig_50W
        /// </summary>
        public bool TuningConfig50W(byte ctxConfig, byte ctxvalueConfig, byte ctxChange)
        {
            return false;
        }
        /// <summary>
        /// DigitalPingConfig_50W
        /// </summary>
        public bool DigitalPingConfig50W(byte pingEnableDisable)
        {
            return false;
        }

        /// <summary>
        /// PutCloakPingLevel
        /// </summary>
        public bool PutCloakPingLevel(int cloakPingVoltage)
        {
            return false;
        }
        /// <summary>
        /// PutInverterMaxVoltage
        /// </summary>
        /// <param name="inverterMaxVoltage"></param>
        /// <returns></returns>
        public bool PutInverterMaxVoltage(int inverterMaxVoltage)
        {
            return false;
        }
        /// <summary>
        /// PutADCAsserRegisterConfig
        /// </summary>
        /// <param name="isenable"></param>
        /// <param name="byteValue"></param>
        /// <param name="receivedPower"></param>
        /// <returns></returns>
        public bool PutADCAsserRegisterConfig(TriggerType isenable, ADC_asset_byte_data byteValue, int receivedPower)
        {
            return false;
        }



    }
}
