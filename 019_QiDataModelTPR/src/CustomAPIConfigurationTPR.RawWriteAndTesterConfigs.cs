/*
 * Turns text of hex byte commands into raw register writes and carries the TPR tester's
 * configuration setters. The interface's WriteFwAPIRawData splits the text into lines, and
 * CheckValidInputAndSendToBE parses each line into bytes and writes them through the tester's
 * common API library. Most setters are empty or return false. The rest copy fields from their
 * model into ints and call the matching method on the testerAPI member's ObjTesterAPI, or on
 * controller objects reached through ModuleHelperTPR.
 */
using System;
using AppFrameWork;
using TelroTraTPR;
using TelroTra;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace QiDataModelTPR
{
    public partial class CustomAPIConfigurationTPR : iUICustomAPIConfiguration
    {
        /// <summary>
        /// Explicit interface implementation, so it runs only when called through an
        /// iUICustomAPIConfiguration reference. A call through a CustomAPIConfigurationTPR
        /// reference reaches the public WriteFwAPIRawData below, which hands the work to
        /// CommonHelper instead.
        /// </summary>
        void iUICustomAPIConfiguration.WriteFwAPIRawData(ExerFwAPIWrite apiRawData)
        {
            // The try wraps the whole loop, so the first line that fails to parse is logged and
            // every line after it is skipped.
            try
            {
                string input1 = apiRawData.apiRawData.ToString();
                // Splitting on '\n' alone leaves a trailing '\r' on CRLF text, which the Trim in
                // the helper removes. A blank line becomes an empty token, which Convert.ToByte
                // rejects with an exception.
                string[] eachdata = input1.Split('\n');
                foreach (var item in eachdata)
                {
                    CheckValidInputAndSendToBE(item);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Errors, MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Handles one line of the form "bytes[;count]" and writes those bytes count times,
        /// defaulting to once.
        /// </summary>
        private void CheckValidInputAndSendToBE(string eachInputCmds)
        {
            string tempSendData = eachInputCmds;
            string inputData = tempSendData.Trim();
            int endNumberOfTimes = 1;

            // A suffix after ';' is a repeat count, so "0A 1B;3" writes two bytes three times. If
            // the suffix is not an integer, TryParse sets endNumberOfTimes to 0 and the loop below
            // writes nothing.
            if (inputData.Contains(';'))
            {
                int.TryParse(inputData.Split(';')[1], out endNumberOfTimes);

                inputData = inputData.Split(';')[0];
            }

            string[] FWSendByteArray = null;
            byte[] writeFwAPIRawDataArray;

            // ", " is tested before " " so that "0A, 1B" splits on commas with spaces trimmed.
            // Splitting it on spaces would leave "0A," and fail hex parsing.
            if (inputData.Contains(", "))
            {
                FWSendByteArray = inputData.Split(',');

                for (int i = 0; i < FWSendByteArray.Length; i++)
                {
                    FWSendByteArray[i] = FWSendByteArray[i].Trim();
                }
            }
            else if (inputData.Contains(" "))
            {
                // Repeated spaces yield empty tokens here, and those throw when parsed below.
                FWSendByteArray = inputData.Split(' ');
            }
            else if (inputData.Contains(","))
            {
                // Covers comma lists without spaces, such as "0A,1B".
                FWSendByteArray = inputData.Split(',');
            }
            else
            {
                // No separator means the whole line is one byte value, such as "FF".
                FWSendByteArray = new string[] { inputData };
            }

            writeFwAPIRawDataArray = new byte[1024];
            // Each token is read as base 16, so "1B" becomes 27. A token above FF throws
            // OverflowException and a non-hex token throws FormatException, and either one ends up
            // in the caller's catch.
            writeFwAPIRawDataArray = FWSendByteArray.Select(s => Convert.ToByte(s, 16)).ToArray();

            for (int i = 0; i < endNumberOfTimes; i++)
            {
                // ToArray passes a fresh copy of the bytes on every repetition.
                ModuleHelperTPR.m_controllerHelper.C3Controller.ObjTesterAPI.ObjCommonAPILib.WriteReg(writeFwAPIRawDataArray.ToArray(), "WriteFwAPIRawData");
            }
        }

        public void ResetAuthConfig()
        {
        }

        public void PutTuningandClamp(ConfigTuningClamp_DataModel configTuningClamp)
        {
        }

        public void Put_CloakEntryReasonConfig(string cloakRsn)
        {
        }

        public void Put_CloakExitTypeConfig()
        {
        }

        public void PutMatedQParams(MatedQConig matedQConig)
        {
        }

        /// <summary>
        /// Returns null, so callers must handle a missing packet list.
        /// </summary>
        public List<QiTptPacketInfoModel> GetDefaultQiPacketsTPT()
        {
           return null;
        }

        public void WriteFwAPIRawData(ExerFwAPIWrite apiRawData)
        {
            CommonHelper.WriteFwAPIRawData(apiRawData);
        }

        public void PutCalibrationConfig(CalibPointsConfig calibPointsConfig)
        {
        }

        public void PutPowerModeConfig(SupportedPowerModesConfig powerModeConfig)
        {
        }

        public void PutModeXCAP(ModeXCAPConfig modeConfig)
        {
        }

        public void PutTuningSelectionMode(string selectionMode)
        {
        }

        public void PutGainLinerization(GainConfig gainEpsilonConfig)
        {
        }

        public void PutdPlossDelayedCommit(bool isenabled)
        {
        }

        public void PutMSSsuccess(bool isenabled)
        {
        }

        public void PutPowerModeType(PowerModeType modeTypeConfig)
        {
        }

        public void PutMaxCtxIndex(CtxIndex ctxIndexConfig)
        {
        }

        public void PutVinverterConfig(VinverterValue vInverterConfig)
        {
        }

        public void PutOCPmaximumLimit(OCPMaximumlimit peakfields)
        {
        }

        public void PutLoadpowerConfiguration(LoadPowerConfig powerConfig)
        {
        }

        public void PutPowerFlow(PowerFlow enableDisable)
        {
        }

        public void PutPingVoltageSet(double voltage)
        {
        }

        public void PutDPLossOffsetConfiguration(dPLossOffsetConfig offset)
        {
        }

        public void PutInverterVoltageChange(int inverterVolt, int holdTime)
        {
        }

        public void PutPowerThrottleTimeoutTimer(int timreValue)
        {
        }

        public void PutPingTypeSelection(PingTypeSelection isenabled)
        {
        }

        public void PutopenLoopConfig(AssopenLoopConfig openLoop)
        {
        }

        public void PutppsVoltage(PPSSetVoltage setPPSVoltage)
        {
        }

        public void PutLoopImpedenceConfig(LoopImpedenceconfig moSfetONOFF)
        {
        }

        /// <summary>
        /// The result is whatever the tester call reports for the syncRectifier value.
        /// </summary>
        public bool PutSyncRecitifer(SyncRectifierConfig syncRectifierConfig)
        {
            int synchRec = syncRectifierConfig.syncRectifier;
            return testerAPI.ObjTesterAPI.PutSyncRecitifer(synchRec);
        }

        public bool PutCRXSelectionConfig(CrxSelectionConfig crxSelectionConfig)
        {
            int crxConfig = crxSelectionConfig.crxConfig;
            int tunningSelection = crxSelectionConfig.tuningmode;

            // Passes the CRX configuration and tuning mode to the tester as two separate ints.
            return testerAPI.ObjTesterAPI.PutCRXSelectionConfig(crxConfig, tunningSelection);
        }

        public bool PutopenLoopConfig_TPR(AssertionMeasure_TPR assertionMeasure_TPR)
        {
            int configAssertion = assertionMeasure_TPR.configAssertion;
            return testerAPI.ObjTesterAPI.PutopenLoopConfig_TPR(configAssertion);
        }

        /// <summary>
        /// Does nothing and reports failure to the caller with false. The stubs below behave the
        /// same way.
        /// </summary>
        public bool PutAnalogPingConfig(AnalogPingTimingConfig analogPingTimingConfig)
        {
            return false;
        }

        public bool OpenLoopConfiguration_C3TPT(OpenloopConfig openloopConfig)
        {
            return false;
        }

        public bool PutFreqPhaseDutyCtrl(FrequencyPhaseDuty frequencyPhaseDuty)
        {
            return false;
        }

        public bool PutStepSizeConfiguration(StepControlConfig openloopConfig)
        {
            return false;
        }

        public bool PutCoilTypeSelectionforOpenLoop(SelectCoilType selectCoilType)
        {
            return false;
        }
        
        public void PutDisableEload(DisableEload resistLoad)
        {
            // A plain cast from int to enum does not check the range, so a value with no named
            // member goes through unchanged.
            TelroTra.SysData.ResLoadSel sel = (TelroTra.SysData.ResLoadSel)resistLoad.resistiveLoad;
            // Reaches the tester through the TPR engine's stream-server object rather than through
            // testerAPI.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.m_StrmSrv.m_objTester.m_CommonAPIcontroller.DisableResistiveLoadSelection(sel);
        }

        public void PutPowerAssertion_C3TPR(PowerAssertion_C3TPR enableDisable)
        {
            int enableDisableConfig = enableDisable.enableDisable;
            testerAPI.ObjTesterAPI.PutPowerAssertion_C3TPR(enableDisableConfig);
        }

        /// <summary>
        /// rpWithCE is passed to the tester as its enable flag, together with the window size.
        /// </summary>
        public void PutDirectPTPhase_C3TPR(DirectPTPhase directPTPhase)
        {
            int isEnable = directPTPhase.rpWithCE;
            int windowSize = directPTPhase.windowSize;

            testerAPI.ObjTesterAPI.PutDirectPTPhase_C3TPR(isEnable, windowSize);
        }
        public void PutMaskFSKInterrupt_C3TPR(PutMaskFSKInterrupt_C3TPR enableDisable)
        {
            int enableDisableConfig = enableDisable.enableDisable_FSK;
            testerAPI.ObjTesterAPI.PutMaskFSKInterrupt_C3TPR(enableDisableConfig);
        }
        public void PutProtocolDisable(PutProtocolDisable IsEnable)
        {
            bool isFlagSet = false;
            // Only exactly 1 enables the reference protocol. Any other value, including 2, leaves
            // the flag false.
            if (IsEnable.enableDisProtocol == 1)
                isFlagSet = true;

            testerAPI.ObjTesterAPI.ObjCommonAPILib.ReferenceProtocolConfig(isFlagSet);
        }

        //50W - specific
        public bool PutppsVoltage50W(PPSVoltageConfig model)
        {
            // Like the 50W setters after it, this one does nothing and returns false.
            return false;
        }

        public bool PutFreqModeConfig50W(FreqModeConfig model)
        {
            return false;
        }

        public bool PutPhaseShiftConfig50W(PhaseShiftConfig model)
        {
            return false;
        }

        public bool PutTuningConfig50W(TuningConfig tuningConfig)
        {
            return false;
        }

        public bool PutDigitalPingEnableDisable50W(PingEnableDisable pingEnableDisable)
        {
            return false;
        }

        public bool PutCloakPingLevel(int cloakPingVoltage)
        {
            return false;
        }

        public bool PutInverterMaxVoltage(int inverterMaxVoltage)
        {
            return false;
        }

        public bool PutADCAsserRegisterConfig(ADCassertionRegister config)
        {
            return false;
        }
    }
}
