/*
 * Names property keys as enum constants in two blocks. CS_LicenseList through
 * EnableDecode_DMA3_Data take implicit values 0 to 115 in declared order. Every member after them
 * has an explicit number of 117 or more, so the two blocks never share a value. The explicit block
 * is unsorted, and a few of its members are aliases that reuse another member's value, some
 * referring forward to a member declared later, which C# allows inside an enum while the
 * references form no cycle. Enum.GetValues returns the members sorted by value, not in this
 * declared order.
 */
namespace AppFrameWork
{
    public enum PropertyItem
    {
        /// <summary>
        /// CS_LicenseList is 0 and therefore also default(PropertyItem), the value an unset field
        /// or a failed Enum.TryParse leaves behind.
        /// </summary>
        CS_LicenseList,
        CS_C3IpAddress,
        CS_C3PortNumber,
        /// <summary>
        /// CS_TesterStatus is 3 and C3TesterStatus further down is 23; they are separate keys, not
        /// aliases.
        /// </summary>
        CS_TesterStatus,
        CS_FirmwareVersion,
        CS_SerialNumber,
        CS_IPConfigType,
        CS_IPAddressHistory,
        RG_ReportSaveLocation,
        /// <summary>
        /// RG_Manufacturer (9), REPORT_DUT_MANUFACTURER (28) and DUTmanufacturer (131) in the
        /// explicit block are three separate values. Handling written for one name does not reach
        /// the others, because only members written as Name = OtherName share a value.
        /// </summary>
        RG_Manufacturer,
        RG_Model_Number,
        /// <summary>
        /// RG_Serial_Number (11), REPORT_DUT_SERIAL_NUM (30) and DUT_SerialNumber (53) are likewise
        /// three distinct values.
        /// </summary>
        RG_Serial_Number,
        RG_Test_Lab,
        RG_Test_Engineer,
        /// <summary>
        /// RG_Remarks (14), REPORT_TEST_REMARKS (33) and DUTRemarks (133) are distinct. DUTRemarks
        /// is declared far from DUTmodel (132) and TesterName (134) but sits between them by value.
        /// </summary>
        RG_Remarks,
        RG_LabLocation,
        /// <summary>
        /// RG_LabManager (16), RG_Lab_PhNo (17) and RG_Lab_Email (18) are separate from
        /// TesterManager (136), TesterPhoneNumber (138) and TesterEmail (137) in the explicit
        /// block.
        /// </summary>
        RG_LabManager,
        RG_Lab_PhNo,
        RG_Lab_Email,
        /// <summary>
        /// TC_QI_Configuration is 19 because its place in the implicit block is its value, so
        /// moving or removing any member above it changes the number.
        /// </summary>
        TC_QI_Configuration,
        TC_MOI_Certification,
        P_TemperatureValues,
        /// <summary>
        /// C3_CalibrationData (22), C3_CalibrationDueData (24) and IsValidCalibrationData (46) are
        /// separate keys, as are LastCalibrationDate (222) and CoilCalibrationDate (336) in the
        /// explicit block.
        /// </summary>
        C3_CalibrationData,
        C3TesterStatus,
        C3_CalibrationDueData,
        SOURCETYPE,
        LANE0_FILE,
        CC_LINE_CHANNEL,
        /// <summary>
        /// The REPORT_ keys run from 28 to 33 in this order; a member inserted among them renumbers
        /// the ones after it.
        /// </summary>
        REPORT_DUT_MANUFACTURER,
        REPORT_DUT_MODEL_NUM,
        REPORT_DUT_SERIAL_NUM,
        REPORT_TEST_LAB,
        REPORT_TEST_ENGINEER,
        REPORT_TEST_REMARKS,
        UUT_TYPE,
        PROP_NOISEFLOOR_SELECTION,
        PROP_NOISEFLOOR_VALUE,
        ETHERNET_BUFFER_SIZE,
        /// <summary>
        /// DEBUG_LOG_READ_COMMAND is 38. The DEBUG_LOG_ members of this block are not contiguous,
        /// since others such as DEBUG_LOG_RTDM_DATA_COIL (44) and DEBUG_LOG_CC_LINE_DATA (49) sit
        /// further down.
        /// </summary>
        DEBUG_LOG_READ_COMMAND,
        DEBUG_LOG_WRITE_COMMAND,
        DEBUG_LOG_RAW_LSADC_DATA,
        DEBUG_LOG_READ_COMMAND_QIPACKETS,
        COIL_Subsample,
        RECTIFIED_Subsample,
        DEBUG_LOG_RTDM_DATA_COIL,
        DEBUG_LOG_RTDM_DATA_RECT,
        IsValidCalibrationData,
        DEBUG_RTDM_SELFDIAGNOSIS,
        DEBUG_LOG_RTDM_DATA,
        DEBUG_LOG_CC_LINE_DATA,
        WRITE_TIME_DELAY,
        READ_TIME_DELAY,
        STREAM_BUFFER_SIZE,
        DUT_SerialNumber,
        /// <summary>
        /// CUSTOM_MODE_ENABLE is 54; CUSTOM_MODE_VER in the explicit block is 290.
        /// </summary>
        CUSTOM_MODE_ENABLE,
        ELoadandPPSVersion,
        DEBUG_PLOT_DATA_TO_BROWSER,
        DEBUG_SIGNALSTRENGTH_VALUE,
        ENABLE_POPUP,
        BPP_124,
        Enable_Load_CC_Mode,
        /// <summary>
        /// ShortFixtureFWVersion (61) is separate from ShortFWversion (117) and
        /// READ_SHORT_FIXTURE_FW_VERSION (170) in the explicit block.
        /// </summary>
        ShortFixtureFWVersion,
        FOD_RPP_Disable,
        FOD_RPP_Start,
        FOD_RPP_Start_Positive_Negative,
        FOD_RPP_Stop,
        FOD_RPP_Stop_Positive_Negative,
        Enable_CustomMode_Retry,
        Enable_Masked_Packets,
        Enable_Delta_P,
        Enable_LoadinPTphase,
        Skip_Validation,
        InvalidTimeStampLogCompleteData,
        Enable_LossTable,
        Enable_Maximum_Power,
        Enable_Guaranteed_Power,
        Enable_AuthenticationMsg_Log,
        Enable_Calibration_Assertions,
        Enable_UnitTest_Data,
        Disable_CalibrationPhase_Timeout,
        Enable_AutoCoilDetect,
        Enable_256CyclesFopAssertion,
        Disable_DebugSWdispaly,
        Eye_DataCapture_Size_InMB,
        UnknownPacketToBeDisplayed,
        /// <summary>
        /// Report_History is 85; UploadHistory in the explicit block is a separate 449.
        /// </summary>
        Report_History,
        /// <summary>
        /// EnableDebugLog (86) has no alias; DEBUG_LOG (158) and IsEnableDebugLogger (295) in the
        /// explicit block are different values.
        /// </summary>
        EnableDebugLog,
        /// <summary>
        /// ShowDMA3Control is 87; ShowDMXControl is a separate member with 119.
        /// </summary>
        ShowDMA3Control,
        EnableEyeDataDebugLog,
        /// <summary>
        /// EnableRMSAssertion (89) and Enable_RMSAssertioninCSV (113) are distinct values.
        /// </summary>
        EnableRMSAssertion,
        EnableFWAssertions,
        EnableOfflineVal_ReportGen,
        AddASKErrorPkt,
        /// <summary>
        /// EnableOCP is 93; EnableOCPp in the explicit block is a separate member with value 334.
        /// </summary>
        EnableOCP,
        Enable_TTV_Additinal_TestCases,
        WriteCompleteChannelData,
        WriteSpecificPacketData,
        MovingAvergeInBit,
        AdminOfflineCtrl_EYE,
        StreamerDelayInSec,
        /// <summary>
        /// ReqConfigChannels (100) and ReqConfigChannels_ForceStop (101) are adjacent only because
        /// of their declared order here.
        /// </summary>
        ReqConfigChannels,
        ReqConfigChannels_ForceStop,
        /// <summary>
        /// PlotDataLogs (102), Enable_Plot_CSV_Log (129) and EnablePlotLogs (173) are three
        /// distinct values.
        /// </summary>
        PlotDataLogs,
        /// <summary>
        /// ExerciserModeReatinedValues (103) does not share a value with ExerciserRetainValue
        /// (175), RetainValues (269) or ExerciserRetainedVar (452). None of these is an alias of
        /// another, so the exact member name matters.
        /// </summary>
        ExerciserModeReatinedValues,
        EnableDMAFullDataMode,
        WriteDMACSVData,
        PRxLoadLimitTolInPercentage,
        Enable_NegLoadPower_Tolerance,
        EnableNewLoadModulationApproach,
        OptimumTimerLimitInSec,
        DisplayMPPTPT_TTVAssertions,
        SaveNonComplianceResults,
        Enable_DataDecodingForCalibration,
        Enable_RMSAssertioninCSV,
        EnableVCTXonComplianceTest,
        /// <summary>
        /// EnableDecode_DMA3_Data is 115, the last implicit value. Inserting one member above
        /// raises it to 116, and inserting two raises it to 117, the value of ShortFWversion, so
        /// the two names would become aliases of one value and numbers already persisted would
        /// shift. In the explicit block that follows, MessageBoxResponse is written as an alias of
        /// C3_BB_FW_VERSION (169) before that member is declared. MACAddress (207), QIAppMode (288)
        /// and isCsvReq (323, differing from IsCsvReq only in letter case) are aliases too, and
        /// Enum.ToString may return either name of such a pair.
        /// </summary>
        EnableDecode_DMA3_Data
        , LCDDisplayPSUnSignPSSStatus = 256
        , MessageBoxResponse = C3_BB_FW_VERSION
        , ShortFWversion = 117
        , BMCSerial = 118
        , ShowDMXControl = 119
        , TGUDisplayReceivedPowerStatus = 257
        , AWGFrequencyChange_DitherMode = 415
        , Enable_Plot_CSV_Log = 129
        , LatestRunPath = 130
        , DUTmanufacturer = 131
        , DUTmodel = 132
        , TesterName = 134
        , TestLabName = 135
        , TesterManager = 136
        , TesterPhoneNumber = 138
        , CommunicateFodErrorTimeSeperate = 366
        , CSVToolMode = 140
        , MPPTPTFileTest = 141
        , EnablePingRetryCounter = 423
        , IsQITMcalibrationDecodeEnabled = 142
        , DebugFwDebug = 143
        , AppMode = 144
        , GRL_MPP_FW_VER = 214
        , TemperatureByThermomul = 192
        , DEBUG_LOG = 158
        , DisableCQbit = 393
        , DUTRemarks = 133
        , EXERCISER_CFG_WRITE_CONFIRM = 159
        , C3_DATA_AVAILABILE = 164
        , ThermistorPlacementOutsideDUTEnable = 270
        , C3_BB_FW_VERSION = 169
        , READ_SHORT_FIXTURE_FW_VERSION = 170
        , QiModeWorking = 171
        , CaptureSignalCaptureFile = 172
        , isAuthentication = 174
        , EnablePlotLogs = 173
        , ExerciserRetainValue = 175
        , bIsUseOscillationswing = 176
        , CMD_DEVELOPER_MODE = 181
        , EnableFODLoadControl = 182
        , IsEnableDebugLogger = 295
        , Max_Temperature = 184
        , SKIP_CURRENT_TEST = 185
        , CommunicationMode = 186
        , FreqControlCardEnabled = 187
        , ELOAD_HW_VERSION = 218
        , Calib_ADCEnableAssertion = 416
        , ETs_QiConfigFile = 188
        , AnalogPingDetailsLogging = 191
        , EnableDmaxMode = 189
        , EnableFODEloadControl = 190
        , DisableFODTestCases = 193
        , FODTestLoadControl = 194
        , FODStepLoadControl = 195
        , CDUpDwnConvertionlowerLimit = 426
        , FWIsDebugMode = 196
        , ReadGUIDropdownItem = 197
        , FODLoadControlEnabled = 198
        , IS_THERMOMUX_ENABLED = 199
        , TemperatureStreamEnable = 200
        , BOARD_FWMODE = 205
        , MAC_Address = 207
        , MACAddress = MAC_Address
        , Unpopulated_Slot_Number = 208
        , LICENSE_MSG = 209
        , LICENSE_TYPE = 210
        , SWITCH_ON_OFF = 212
        , GRL_MPP_SHORT_VER = 213
        , BOARD_HW_VERSION = 215
        , BOARD_FW_VERSION = 216
        , ELOAD_FW_VERSION = 217
        , BOARD_SITE_CONNECTED = 219
        , ThermalCutOffTemp = 221
        , LastCalibrationDate = 222
        , Temp_Downsample8_PoolSuccess = 262
        , TesterEmail = 137
        , _TGU_TPR_16bit_ID_ReceivedPower_Enabled = 253
        , currentQIAppmode = 223
        , ThermistorSettings = 224
        , ADC_TRACE_STATUS = 225
        , HALLIs_AlignPad = 226
        , ConfigureRemovalOfCoilpositingCheckCMD972IND1 = 227
        , CALIBRATION_EXCEPTION_HANDLING_UNABLETOCALIBRATE = 228
        , FODResistanceApproch = 413
        , CALIBRATION_EXCEPTION_HANDLING_CIRCUIT_LOSS = 229
        , CALIBRATION_EXCEPTION_HANDLING_OPERATIONFREQUENCY = 230
        , CALIBRATION_EXCEPTION_HANDLING_MALFUNCTIONDETECTED = 231
        , CALIBRATION_EXCEPTION_HANDLING_PARAMETEERMISMATCHTIMEOUT = 233
        , CALIBRATION_TIMEOUT_SUPRESSION = 234
        , INTF_STATE_TIMEOUT = 235
        , TotalColiSlot = 236
        , CrrTotalSlot = 238
        , TGUFirmWareVersion = 239
        , TGUFirmWareFileRole = 240
        , EPTTypeC2CEnabled = 241
        , EPTTypeF2FEnabled = 242
        , BootLoaderSwitchFR3R4Status = 243
        , RectVoltDoubleMeasurement = 244
        , SoVersion = 245
        , CheckParamErrorConditions = 246
        , _TGU_TPR_16bit_ID_ReceivedPowerPulse_Count = 247
        , ApplyPRMC256Cycles = 248
        , UpMethodConvertWaveform = 425
        , CheckParam10Setting = 249
        , Neg_ReceivePower_FilterByInputPower = 250
        , LCDValueUnsigned_LCD_Status = 251
        , _TGU_TPR_16bit_ID_Enabled = 252
        , _TGU_TPR_16bit_ID_Temperature_Enabled = 254
        , TGUKeepBackLightEnabled = 255
        , EnableSlaveSwitchAPIsForMPP = 260
        , CoilChnl_Downsample2000_PoolSuccess = 261
        , RTD_DATACOLLECTION_STARTED = 263
        , FloatResultmeasurement = 264
        , SaveExerciserReferenceFiles = 267
        , REP_InProgressAndTimerControl = 268
        , TempSensorInsideTxCoilEnable = 271
        , TempSensorInsideDUTEnable = 272
        , TempSensorAlwaysONInsideDUTEnable = 273
        , TempSensorAlwaysONInsideTxCoilEnable = 274
        , APIValidation = 330
        , ThermistorPlacementInsideDUTEnable = 275
        , TempSensorOutsideDUTEnable = 276
        , AssertionMsgEnableFopXCycleCount = 277
        , TestCase_ReRun = 278
        , OvercoilCurrentTrigSettingChangeEvent = 362
        , EnableSelfLearning = 279
        , Connection_Sharing_ForQIBTTester = 281
        , BSUTinRetentionMode = 282
        , UncoupledCoilsEnabled = 283
        , ActiveOSVersion = 342
        , OverCoilCurrentQFactorSettingswitch = 360
        , Only_ThermomuxDevMode = 284
        , RetainValues = 269
        , TotalFramSlot = 237
        , CleanfoodPower = 286
        , SelectedThermoChannels = 287
        , QI_APP_MODE = 288
        , QIAppMode = QI_APP_MODE
        , DEMO_TEST = 289
        , CUSTOM_MODE_VER = 290
        , OPERATION_MODE = 292
        , ASK_SignalAnalyzer_EnableTuningMode = 294
        , SaveCSVLogData = 296
        , isCommonChkReq = 297
        , TMeasured_To_Excel = 332
        , IsCaptureTrace = 299
        , KeepTheGrlEyeInfoTraceFileAfterTest = 300
        , Boarnum = 302
        , CoilCalibrationDate = 336
        , SaveUnitTestCaseFiles = 265
        , RP_Offset = 312
        , FWHost_SaveToFile = 320
        , tpt_sent_digital_ping = 321
        , StoreReferenceData = 322
        , IsCsvReq = 323
        , RPP_CALIBRATION_TIMEOUT = 232
        , isCsvReq = IsCsvReq
        , ApproachToValidatePacketData = 324
        , IsCsvRequired = 325
        , ReportQiSpecAssertions = 326
        , SA_CSV_dataReq = 327
        , CSV = 328
        , TrgRegulationSettingswitch = 402
        , DevMode = 329
        , qaModeTest = 331
        , dOscillationswing = 177
        , EnableOCPp = 334
        , PTM_PPS_Version = 335
        , CurrentTestCase = 339
        , HWPPSVersion = 341
        , BootOSVersion = 343
        , BootLoaderVersion = 344
        , UIVersion = 345
        , PTMCCode = 346
        , DutVersionFile = 347
        , HardwareVersion = 348
        , TurnOffTPRpowerAfterTestcase = 280
        , AutomationSWL = 350
        , C3_ServerLicense = 351
        , SupportedPowerProfile = 352
        , C3_SupportedCTProfile = 353
        , ThermoMuxChannelState = 354
        , SoftwareTriggerRegulation = 359
        , IntegratedPSUPT = 355
        , QI_Tester_To_Tester = 412
        , AutomationSWBPP = 356
        , AutomationFWBPP = 357
        , AutomationHWBPP = 358
        , OvercoilCurrentSettingChangeEvent = 361
        , ForcedPDGFrequencySelectionChange = 385
        , OvercoilCurrentQfactorSettingswitch = 363
        , OvercoilCurrentQSettingsChangedEvent = 364
        , OvercoilCurrentQfactorTrigSettingswitch = 365
        , CommunicateFodErrorMaxTS = 367
        , CommuncateFodErrorCtxCsumSeperate = 368
        , DisableSignalSpecTransmitterBitov = 369
        , EnableTargetedChargeGoalndError = 370
        , rppCalibVersion = 371
        , Temp_Coolingstepforceful = 183
        , DisableTargetedChargeGoalndError = 372
        , showPropertyValue = 373
        , OvercoilCurrentQTrigSettingsChangedEvent = 374
        , FODResistanceSelectionChange = 375
        , FODResistanceTrigSelectionChange = 376
        , RandomResSelectionChangeEvent = 377
        , RandomResTrigSelectionChangeEvent = 378
        , Calib_FODResistance_Loadswitch = 379
        , Calib_K_FOD_QIFullLoadSwitchChange = 380
        , EnableFirmwarecheck = 381
        , EnableDither = 382
        , EnableDither128kHz = 383
        , ASK_SignalAnalyzer_Dialog_MovingAverage = 293
        , EnableDither360kHz = 384
        , ForcedPDGFrequencyTrigSelectionChange = 386
        , DisableL1_DitherCal = 387
        , DisableL1_NonDitherCal = 388
        , DisableCPDitherCal = 389
        , UnitTestCaseList = 266
        , DisableCoilPresentshort = 390
        , EnableWPT_ModelSub = 392
        , UseCommonCTSB = 394
        , CommonCTSB_Value = 395
        , CommonCTSB_ValueList = 396
        , FullLoadResistanceApproch = 398
        , PROTOCOL_REVISION = 180
        , EnableLivingness = 399
        , Calib_RandomResAssertion = 400
        , Calib_K_DetectionAssertion = 401
        , TrgRegulationSettingswitch_FinalPS = 403
        , AttachReferenceDataforPlot = 404
        , AttachPowerCapturePlot = 405
        , MPP_ServerLicense = 406
        , TGUBslSwitchStatus = 258
        , PlotTextSizeKey = 407
        , IsPE_DualEPP = 408
        , ForcedPDGFrequencyAfterNTP = 391
        , PingFrequencyNFCOffset = 410
        , RestartTester = 411
        , AutomationMode = 179
        , ExpectedTimeForPowerStablization = 409
        , SpecificCTSBitOpen = 414
        , FPGAVersion = 349
        , EnableSignalSpecJunkWakeMode = 417
        , RestartTesterAfterCloakConsecDetections = 418
        , TGU48VSwitchStatus = 259
        , Calib_RandomResApproch = 419
        , Calib_RPPBitsAssertion = 420
        , EnableDeltaHT_NTP_Softthermal = 421
        , AWGFrequencyChange = 422
        , TestCaseDescSkip = 178
        , PrxOffsetConfig = 424
        , TPTReportOpenStatus = 427
        , UseHW_C3_forMPP = 301
        , IsInformationMode = 451
        , EnableMCEditMode = 429
        , Create_Reference_Data_File = 431
        , IsV2 = 432
        , RequestCsv = 433
        , LoadModulationUsingFPGATPT = 434
        , SpecificCTSBitClose = 397
        , WantCoilCurrentVoltageSS_SS = 435
        , load_modlock = 436
        , LICENSE_LEVEL = 211
        , TErrOFFVal1 = 437
        , CSVLogFolderPath = 438
        , en_intopt_phase = 439
        , CurrentTestID = 340
        , Is_LS_MPP = 440
        , SaveCurrentMeasure = 441
        , ENABLE_LOGGER_FEATURE = 442
        , GFOPointsCount = 443
        , TestLabLocation = 139
        , HiddePacketinHTML = 447
        , BundleSelectedAppMode = 448
        , UploadHistory = 449
        , ReadControllerAppmode = 450
        , ExerciserRetainedVar = 452
        , IsPktoffsetSaved = 453
    }
}
