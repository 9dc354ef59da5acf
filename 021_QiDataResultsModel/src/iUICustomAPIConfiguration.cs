/*
 * Declares the contract a UI layer uses to configure and query an exerciser back end. Get-prefixed
 * members return models, lists or scalars, and Put-prefixed members pass models, flags or numbers
 * in. Many operations come as pairs of a plain member and a variant suffixed MPP, TPT or MPP_TPT,
 * and the two take or return different model types for the same kind of data. The interface sets
 * no required order of calls between its members.
 */
namespace QiDataResultsModel
{
    /// <summary>
    /// An implementing class must supply every member, including each overload, or be declared
    /// abstract.
    /// </summary>
    public interface iUICustomAPIConfiguration
    {
        /// <summary>
        /// Despite the Get prefix this returns void, so nothing reaches the caller through a return
        /// value.
        /// </summary>
        void GetQiDefaultValues();

        /// <summary>
        /// Returns a flat list of QiPacketInfoModel, while the TPT counterpart below returns
        /// QiTptPacketInfoModel items.
        /// </summary>
        System.Collections.Generic.List<Models.QiPacketInfoModel> GetDefaultQiPackets();

        System.Collections.Generic.List<Models.QiTptPacketInfoModel> GetDefaultQiPacketsTPT();

        /// <summary>
        /// The MPP form keys each packet list by a string, so one call yields several named lists.
        /// Looking up an absent key follows the usual Dictionary rules: TryGetValue returns false,
        /// and the indexer throws KeyNotFoundException.
        /// </summary>
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Models.QiPacketInfoModel>> GetDefaultQiPackets_MPP();

        /// <summary>
        /// Returns a single MppTprModel, not the dictionary form above.
        /// </summary>
        UIModels.MppTprModel GetDefaultPacketsMppTprModel();

        System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Models.QiTptPacketInfoModel>> GetDefaultQiPackets_MPPTPT();

        UIModels.MppTptModel GetDefaultPacketsMppTptModel();

        /// <summary>
        /// Takes AppFrameWork.QiPacket objects, which is a different type from the Models packet
        /// types the getters above return.
        /// </summary>
        void PutRunTimePacket(System.Collections.Generic.List<AppFrameWork.QiPacket> qi);

        void PutInterruptConfiguration(bool isEnable);

        void PutRunTimePacketConfiguration(Models.QiControllerInfoModel qiPacketInfo);

        QiDataResultsModel.Models.SignalStrengthModel Getreadsignalstrength();

        bool GetStopReadingSignalstrength();

        /// <summary>
        /// Freq is passed as a string, not a number, and GetModulatorValues and
        /// GetModulatorValues_MPP take the same string form.
        /// </summary>
        void PutModulatorValues(Models.ModulatorModel modulator, string Freq);

        void PutTemperatureSelectionMode(bool isEnabled);

        void PutLoadRamp(Models.LoadRampModel loadRamp);

        void PutDCLoad_Congfiguration(UIModels.DCLoad_ConfigData dc_Data);

        void PutTuningCap(UIModels.TunningCapData tuningCap_Data);

        void PutSetLoadValues(Models.SetLoadValues setLoad);

        /// <summary>
        /// Takes the same RxCoilModel type as PutRxCoil and PutLoadedConfigurationFile, so one
        /// model instance can be passed to all three.
        /// </summary>
        void PutSetVoltageValues(Models.RxCoilModel rxCoil);

        void PutRxCoil(Models.RxCoilModel rxCoil);

        void PutTxCoil(Models.TxCoilModel txCoil);

        void PutTxCoilMPP(Models.TxCoilModel txCoil);

        /// <summary>
        /// The channel list defaults to null, so a caller may omit it, and the implementation then
        /// receives null. PutStartExerciserMPP has the same default.
        /// </summary>
        void PutStartExerciser(System.Collections.Generic.List<AppFrameWork.MeasurementChannels> listOfMeasurementChannel = null);

        void PutStartExerciserMPP(System.Collections.Generic.List<AppFrameWork.MeasurementChannels> listOfMeasurementChannel = null);

        /// <summary>
        /// Stopping returns a string, while starting returns void.
        /// </summary>
        string GetStopExerciser();

        string GetStopExerciserMPP();

        void PutQiPacketInformation(Models.QiControllerInfoModel qiPacketInfo);

        /// <summary>
        /// Overloaded on parameter type: this form takes QiControllerInfoModel and the next takes
        /// QiTptControllerInfoModel. The compiler picks one by the static type of the argument.
        /// </summary>
        void PutSelectedRowQiPacketInformation(Models.QiControllerInfoModel qiPacketInfo);

        void PutSelectedRowQiPacketInformation(Models.QiTptControllerInfoModel qiPacketInfo);

        void PutSelectedRowQiPacketInformationMPP(Models.QiControllerInfoModel qiPacketInfo);

        void PutCurrentRowQiPacketInformation(Models.QiPacketInfoModel qiPacketInfo);

        void PutCurrentRowQiPacketInformation_MPP(Models.QiPacketInfoModel qiPacketInfo);

        Models.LoadRampTemperatureReadingsModel GetLoadRampTemperatureReadings();

        Models.RxCoilRectifiedReadingsModel GetRxCoilRectifiedReadings();

        Models.ModulatorModel GetModulatorValues(string Freq);

        Models.ModulatorModel GetModulatorValues_MPP(string Freq);

        Models.SetLoadValues GetSetLoadValues();

        /// <summary>
        /// Returns void, while GetLoadRamp below returns a LoadRampModel and takes a flag saying
        /// whether the call comes from an exerciser reset.
        /// </summary>
        void GetLoadRampStop();

        Models.LoadRampModel GetLoadRamp(bool isFromResetExerciser);

        Models.TxCoilModel GetTxCoil();

        /// <summary>
        /// This member and GetCtxCapValues both take isPageRefreshed, so the caller states whether
        /// the request follows a page refresh.
        /// </summary>
        Models.RxCoilModel GetRxCoilValues(bool isPageRefreshed);

        UIModels.TunningCapData GetCtxCapValues(bool isPageRefreshed);

        void SetDigitalPing(Models.DigitalPingModel enable);

        void ForceDetach();

        void SetRectfiedVoltage(Models.RxCoilRectifiedReadingsModel dVoltage);

        double GetReceivedPowerValue();

        double GetCurrentLoadValue();

        System.Collections.Generic.List<string> GetControllerSettings();

        void PutControllerSettings(string SelectedControllerSetting);

        /// <summary>
        /// Unlike the two exerciser start members, the channel list here has no default and must be
        /// passed.
        /// </summary>
        void PuttStartCapture(System.Collections.Generic.List<AppFrameWork.MeasurementChannels> listOfMeasurementChannel);

        void PutIgnoreAttachDetachmessages(bool IsIgnore);

        void PutEnableOnlySSmessages(bool IsIgnore);

        void PutReferencePowerCalibratorConfiguration(Models.ReferenceCalibratorConfig rfdata);

        void PutReferencePowerCalibratorFreqData(Models.ReferenceCalibratorFrequencyData rfdata);

        void PutReferenceProtocolConfig(bool IsEnable);

        void GetReferenceRPPTeraTermUpdate();

        /// <summary>
        /// loadValue and the IsCRMode flag are separate arguments, so the caller states the mode
        /// alongside the number in the same call.
        /// </summary>
        void PutSetELoad(double loadValue, bool IsCRMode);

        void PutLoadedConfigurationFile(Models.RxCoilModel rxCoil);

        void PutWriteCustomBytes(Models.CustomBytes Rawbyte);

        /// <summary>
        /// Takes the selected trigger setting as a string. GetTriggerMsg and GetTriggerMsg_MPP_TPR
        /// return lists of strings.
        /// </summary>
        void TriggerMsg(string selectedTriggerSetting);

        System.Collections.Generic.List<string> GetTriggerMsg();

        System.Collections.Generic.List<string> GetTriggerMsg_MPP_TPR();

        System.Collections.Generic.List<string> GetPPValues();

        System.Collections.Generic.List<string> GetPPValues_MPP();

        void PutPPValues(string Selected_PP_Val);

        void PutLoadConfigurationFileData(string fName);

        void PutValidatorJSONFileName(string fName);

        void PutSelectedControllerSettingsTestCase(string selectedTestCase);

        void PutStopCustomTestCaseExecution(string selectedTestCase);

        System.Collections.Generic.List<string> GetContollerSettingsTestCase();

        void PutPhaseSetting(Models.PhaseSettings phaseSettingVal);

        Models.PhaseSettings GetDefaultPhaseSettings();

        void PutTPTPhaseSetting(Models.TPTPhaseSettings phaseSettingVal);

        Models.TPTPhaseSettings GetDefaultTPTPhaseSettings();

        /// <summary>
        /// Both coil fetches return int, not double.
        /// </summary>
        int GetFetchCoilQ();

        int GetFetchCoilRf();

        void PutSelectedQiSpecMode(string SpecMode);

        /// <summary>
        /// The MPP form passes a QiSpecModeResponse model both ways, where the plain form uses a
        /// string.
        /// </summary>
        void PutSelectedQiSpecMode_MPP(Models.QiSpecModeResponse rquest);

        string GetSelectedQiSpecMode();

        Models.QiSpecModeResponse GetSelectedQiSpecMode_MPP();

        System.Collections.Generic.List<string> GetJsonFileVersionInfo();

        System.Collections.Generic.List<string> GetJsonFileVersionInfo_MPP();

        void PutControllErrorInvert();

        void PutAutoCoilDetection(bool isAutoCoilDetectionEnabled);

        void PutCustomMode(bool IsCustomMode);

        void PutTPTCoilConfiguration(UIModels.TptCoilConfiguration tptCoilConfig);

        void PutInverterConfiguration(UIModels.InverterConfiguration invConfig);

        void PutPfoOffsetConfiguration(UIModels.PfoOffsetConfig pfooffset);

        void PutCloakingFeature(UIModels.CloakConfig isEnableClk);

        UIModels.PRxDetailsModel GetPRxDetailsModelInfo(string specMode);

        void PutCalibrationConfiguration(Models.CalibrationConfiguration Qiconfig);

        /// <summary>
        /// Second overload of PutQiPacketInformation: it takes a TPT controller model plus a Freq
        /// string, while the first overload takes only a QiControllerInfoModel.
        /// </summary>
        void PutQiPacketInformation(Models.QiTptControllerInfoModel qiPacketInfo, string Freq);

        void PutResetFWExerciser();

        void PutModifiedPacketSequence(System.Collections.Generic.List<Models.QiControllerInfoModel> qiPacketInfo);

        /// <summary>
        /// PutTPRPacketInformation_MPP is overloaded: this form takes one packet model and a Freq
        /// string, and the later form takes a whole MppTprModel.
        /// </summary>
        void PutTPRPacketInformation_MPP(Models.MPPPacketInfoModel qiPacketInfo, string Freq);

        /// <summary>
        /// The TPT variant takes an extra mode string after Freq. Its later overload takes a whole
        /// MppTptModel instead.
        /// </summary>
        void PutTPTPacketInformation_MPP(Models.MPP_TPT_PacketInfoModel qiPacketInfo, string Freq, string mode);

        void PutTPRPacketInformation_MPP(UIModels.MppTprModel mppTprModel);

        void PutPRECTOffSetRunTimePacketConfiguration(UIModels.PrectOffset prectOffset);

        UIModels.PrectOffset GetPRECTOffSetRunTimePacketConfiguration();

        void PutTPTPacketInformation_MPP(UIModels.MppTptModel mppTptModel);

        void PutphaseShiftValue(int phaseShift);

        /// <summary>
        /// One member covers both start and stop, chosen by isStartExerciser, and the DMA3 channel
        /// configuration is passed in either case.
        /// </summary>
        void PutStartStopDMA3Control(bool isStartExerciser, UIModels.DMA3ChannelConfig dMA3Channels);

        /// <summary>
        /// Takes an ASP.NET Core IFormFile upload, which ties this contract to that framework's
        /// HTTP types. It returns a string, and the enableAuth flag is passed with the file.
        /// </summary>
        string LoadAuthFile(Microsoft.AspNetCore.Http.IFormFile WaveformFile, bool enableAuth);

        void ResetAuthConfig();

        void PutTuningandClamp(UIModels.ConfigTuningClamp_DataModel configTuningClamp);
        void WriteFwAPIRawData(UIModels.ExerFwAPIWrite apiRawData);
        /// <summary>
        /// Put_CloakEntryReasonConfig is overloaded on int and string. Put_CloakExitTypeConfig has
        /// an int form and a parameterless form.
        /// </summary>
        void Put_CloakEntryReasonConfig(int cloakRsn);
        void Put_CloakExitTypeConfig(int exitType);
        void Put_CloakEntryReasonConfig(string cloakRsn);
        void Put_CloakExitTypeConfig();
        void Put_CloakIllegalPacketConfig(string msg);
        void PutPRxCloakSupport(bool cloakSupp);
        string Get_MPP_Supp_PowerStatus();
        void PutMatedQParams(UIModels.MatedQConig matedQConig);
        void AutoNegotiableLoad(bool isenabled);
        void PutGainLinearization(bool Isenabled);
        void PutDeltaPLoss(bool Isenabled, int calibPointIndex);
        /// <summary>
        /// The two flags are independent, so one call can set the 128 and 360 options in any
        /// combination.
        /// </summary>
        void AutoUpdate_SRQ_EndNeg_Cnt_MPP(bool enable128, bool enable360);
        void PutVoltageLoop(bool isenabled);
        /// <summary>
        /// Returns an ExerciserRetainValueModel. It is the only member here with a Return prefix.
        /// </summary>
        UIModels.ExerciserRetainValueModel ReturnRetailedExerciserProps();
        void PutCalibrationConfig(UIModels.CalibPointsConfig calibPointsConfig);
        void PutPowerModeConfig(UIModels.SupportedPowerModesConfig powerModeConfig);

        void PutModeXCAP(UIModels.ModeXCAPConfig modeConfig);

        void PutTuningSelectionMode(string selectionMode);

        /// <summary>
        /// This differs by one letter from PutGainLinearization above, which takes a bool. This one
        /// takes a GainConfig model, and the two are separate members.
        /// </summary>
        void PutGainLinerization(UIModels.GainConfig gainEpsilonConfig);

        void PutdPlossDelayedCommit(bool isenabled);

        void PutMSSsuccess(bool isenabled);

        void PutPowerModeType(UIModels.PowerModeType modeTypeConfig);

        void PutMaxCtxIndex(UIModels.CtxIndex ctxIndexConfig);

        void PutVinverterConfig(UIModels.VinverterValue vInverterConfig);

        void PutOCPmaximumLimit(UIModels.OCPMaximumlimit peakfields);

        void PutLoadpowerConfiguration(UIModels.LoadPowerConfig powerConfig);

        void PutPowerFlow(UIModels.PowerFlow enableDisable);

        void PutControlPowerMode(bool Isenabled);

        void PutCRXSwitching(bool Isenabled);

        void PutModeSelectRequest(bool Isenabled, int modeSelectRequest);

        void PutCalibpoints(UIModels.TPR_25W.CalibPointsConfigurationModel objCalibPoint);

        void PutPingVoltageSet(double voltage);

        void PutDPLossOffsetConfiguration(UIModels.dPLossOffsetConfig offset);

        void ConfigureTemperature(double Ambient_temperature, double FO_Temperature);

        void PutInverterVoltageChange(int inverterVolt, int holdTime);

        void PutPowerThrottleTimeoutTimer(int timerValue);

        void UserDef_PowerControl(int PowerControl);

        void Enable_Disable_LoopControl(bool isEnable);

        void EnableUserDefinedAuthentication(bool isEnable);

        void Enable_CRx_Switching_During_Cloak(bool isEnable);

        void PutPingTypeSelection(UIModels.PingTypeSelection pingTypeselection);

        void PutopenLoopConfig(UIModels.AssopenLoopConfig openLoop);

        void PutppsVoltage(UIModels.PPSSetVoltage setPPSVoltage);

        void PutLoopImpedenceConfig(UIModels.LoopImpedenceconfig moSfetONOFF);


        /// <summary>
        /// From here most setters return bool instead of void. The exceptions are PutDisableEload
        /// through PutProtocolDisable, which return void.
        /// </summary>
        bool PutSyncRecitifer(UIModels.SyncRectifierConfig syncRectifierConfig);


        bool PutCRXSelectionConfig(UIModels.CrxSelectionConfig crxSelectionConfig);

        bool PutopenLoopConfig_TPR(UIModels.AssertionMeasure_TPR assertionMeasure_TPR);

        bool PutAnalogPingConfig(UIModels.AnalogPingTimingConfig analogPingTimingConfig);

        bool OpenLoopConfiguration_C3TPT(UIModels.OpenloopConfig openloopConfig);

        bool PutFreqPhaseDutyCtrl(UIModels.FrequencyPhaseDuty openloopConfig);

        bool PutStepSizeConfiguration(UIModels.StepControlConfig openloopConfig);


        bool PutCoilTypeSelectionforOpenLoop(UIModels.SelectCoilType selectCoilType);

        void PutDisableEload(Models.DisableEload resistiveLoad);

        void PutPowerAssertion_C3TPR(Models.PowerAssertion_C3TPR enableDisable);

        void PutDirectPTPhase_C3TPR(Models.DirectPTPhase directPTPhase);

        /// <summary>
        /// The parameter type has the same name as the method and lives in Models. The same holds
        /// for PutProtocolDisable below.
        /// </summary>
        void PutMaskFSKInterrupt_C3TPR(Models.PutMaskFSKInterrupt_C3TPR enableDisable);

        void PutProtocolDisable(Models.PutProtocolDisable IsEnable);

        bool PutppsVoltage50W(UIModels.PPSVoltageConfig ppsVoltageConfig);

        bool PutFreqModeConfig50W(UIModels.FreqModeConfig freqModeConfig);

        bool PutPhaseShiftConfig50W(UIModels.PhaseShiftConfig phaseShiftConfig);

        bool PutTuningConfig50W(UIModels.TuningConfig tuningConfig);

        bool PutDigitalPingEnableDisable50W(UIModels.PingEnableDisable pingEnableDisable);

        /// <summary>
        /// Takes a plain int and returns bool, as does PutInverterMaxVoltage.
        /// </summary>
        bool PutCloakPingLevel(int cloakPingVoltage);

        bool PutInverterMaxVoltage(int inverterMaxVoltage);
        bool PutADCAsserRegisterConfig(UIModels.ADCassertionRegister config);
    }
}
