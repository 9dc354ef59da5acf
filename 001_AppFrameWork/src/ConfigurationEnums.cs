using System.ComponentModel;
using AppFrameWork;

namespace AppFrameWork
{
    /// <summary>
    /// Values are stored and compared as plain integers, so existing numbers must stay fixed when
    /// members are added.
    /// </summary>
    public enum ControllerConfigEnum
    {
        Access_SD_Card = 0,
        Disable_SD_Card = 1,
        FW_FPGA_FullReset = 2
        , Custom_2 = 3
    }

    public enum FrameworkStyle
    {
        DockStyle = 0,
        FormStyle = 1
    }


    /// <summary>
    /// This enum contains the power supply channels used to configure controller
    /// </summary>
    public enum ConfigEloadChannels
    {
        /// <summary>
        /// Non-zero members match the numeric channel ids the controller configuration uses, so
        /// None is the only value that maps to no channel.
        /// </summary>
        None = 0,

        /// <summary>
        /// Consists of Power Supply - Voltage Setting
        /// </summary>
        Voltage = 202,

        /// <summary>
        /// Consists of Power Supply - Current Setting
        /// </summary>
        Current = 203
    }

    /// <summary>
    /// Each Description is the text shown in the combo box and used to match entries, so renaming a
    /// member is safe but changing its Description changes the match.
    /// </summary>
    public enum ESDFComboBoxEntries
    {

        None = 0,
        [Description("ExtendedProtocol")] ExtendedProtocol = 1,
        [Description("PROP1e")] PROP1e = 2,
        [Description("PROP1o")] PROP1o = 3,
        [Description("PROP2e")] PROP2e = 4,
        [Description("PROP2o")] PROP2o = 5,
        [Description("PROP3")] PROP3 = 6,
        [Description("PROP4")] PROP4 = 7,
        [Description("PROP5")] PROP5 = 8,
        [Description("PROP6")] PROP6 = 9,
        [Description("PROP7")] PROP7 = 10,
        [Description("PROP8")] PROP8 = 11,
        [Description("PROP9")] PROP9 = 12,
        [Description("PROP12")] PROP12 = 13,
        [Description("PROP16")] PROP16 = 14,
        [Description("PROP20")] PROP20 = 15,
        [Description("Generic")] Generic = 16,
        [Description("ThermallyConstrained")] ThermallyConstrained = 17,
        [Description("InsufficientPower")] InsufficientPower = 18,
        [Description("CoexMitigation")] CoexMitigation = 19,
        [Description("CoexMitigation")]
        COEXMITIGATION = CoexMitigation,
        [Description("EndOfCharge")] EndOfCharge = 20,
        [Description("EndOfCharge")]
        EndofCharge = EndOfCharge,
        [Description("EndOfCharge")]
        endCharge = EndOfCharge,
        [Description("Forced")] Forced = 21,
        [Description("PTxInitiated")] PTxInitiated = 22,
        [Description("ForeignObjectDetection")] ForeignObjectDetection = 23,
        [Description("Charge Status")] ChargeStatus = 24,
        [Description("LPM")] LPM = 25,
        [Description("NPM")] NPM = 26,
        [Description("HPM")] HPM = 27,
        [Description("CPM")] CPM = 28,
        /// <summary>
        /// Members cannot be named with a leading digit, so the digit values keep their text in
        /// Description and use word names.
        /// </summary>
        [Description("0")] Zero = 29,
        [Description("1")] One = 30,
        [Description("2")] Two = 31,
        [Description("3")] Three = 32,
        /// <summary>
        /// The hex entries keep the literal text in Description, while the numbers behind them are
        /// plain list positions and not the hex values.
        /// </summary>
        [Description("0xF0")] _0xF0 = 33,
        [Description("0xF1")] _0xF1 = 34,
        [Description("0xF2")] _0xF2 = 35,
        [Description("0xF3")] _0xF3 = 36,
        [Description("0xF4")] _0xF4 = 37,
        [Description("0xF5")] _0xF5 = 38,
        [Description("0xF6")] _0xF6 = 39,
        [Description("0xF7")] _0xF7 = 40,
        [Description("0xF8")] _0xF8 = 41,
        [Description("0xF9")] _0xF9 = 42,
        [Description("0xFA")] _0xFA = 43,
        [Description("0xFB")] _0xFB = 44,
        [Description("0xFC")] _0xFC = 45,
        [Description("0xFD")] _0xFD = 46,
        [Description("0xFE")] _0xFE = 47,
        [Description("0xFF")] _0xFF = 48,
        [Description("XCAP")] XCAP = 49
        , EPP = 50
        , GRQ_Supported = 51
        , ExtendedTesterCapabilities = 52
        , No = 53
        , BPPOnly = 54
        , Yes = 55
        , YES = Yes
        , Support_Ptmc_Pool = 56
        , GenericConstant = 57
        , ThermallyConstraintsent = 58
        , OptionalGetReqMandatory = 59
        , True = 60
        , PerturbationValmedex = 61
        , Communication = 62
        , genericCheck = 63
        , thermalCheck = 64
        , InsuffPowCheck = 65
        , COEX_MitigationCheck = 66
        , supportsHighPowerModeSupport = 67
        , mppSupport = 68
        , Extended = 69

    }

    public enum Control
    {
        [Description("Enable")]
        Enable = 1,
        [Description("Disable")]
        Disable = 0
        , NOCHANGE = 2

    }

    /// <summary>
    /// Lower enum values mean more cycles, so 0 selects 512 cycles and 3 selects 64.
    /// </summary>
    public enum CycleConfiguration
    {
        [Description("512 Cycles")]
        _512Cycles = 0,
        [Description("256 Cycles")]
        _256Cycles = 1,
        [Description("128 Cycles")]
        _128Cycles = 2,
        [Description("64 Cycles")]
        _64Cycles = 3
        , Disable = 4
    }

    /// <summary>
    /// No explicit values are given, so each member's number is its position; inserting in the
    /// middle renumbers everything after it.
    /// </summary>
    public enum ConfigurationItem
    {
        RPOffsetValue,
        Maximum_Power_Value,
        Guaranteed_Power_Value,
        Enable_Qf_Valfrom_UI,
        QF_Value,
        RF_Value,
        PlotEyeDiagram,
        CoilModulation_128kHz,
        CoilModulation_360kHz,
        Enable_DMA1,
        Enable_DebugSubsample,
        DMA_Subsample,
        Enable_PacketLog,
        MPP_C3Based_board_Offset,
        PLAP_Enable,
        PLAP_AlphaFM,
        PLAP_AlphaFMDC,
        PLAP_Gcoil,
        TestCaseRetryCount,
        TestExecutionTimeout,
        DisplayAssertionRawdata,
        CoilOffsetFromJsonFile,
        enableEyeDebugCSV,
        enableCoilpktopkValue,
        enableInternalMeasurements,
        AttachVolt_in_mV,
        DetachVolt_in_mV,
        SeqInitiateThresholdVolt_in_mV,

        Enable_MPPTPR_FE_REV1_ModulationConfig,
        DebugFSKCyles,
        Enable_Debug_DMA,
        Disable_loadPowCheckin_ECAP,
        EnableForcedPCH,
        IsTestJigSetup,
        SSValueOfflineValidate,

        EnableForcedMode,
        Enable_MeasurementDatalogging,

        EnableCoilVoltLogIntoCSV,
        MPLA_shortFixture_Offset,
        RPCB,
        EnableETPLOffsets,
        Offset1,
        Offset2,
        DisplayBPP_TTVAssertions,
        MPLA_Offset,
        Moving_Coil_load_1_5_5,
        Enable_R_D_assersions,
        Enable_FW_FGPA_assersions,
        AttachVolt_in_mV_MPP,
        DetachVolt_in_mV_MPP,
        Display124_QuavilorMOI,
        IsFRAMRev3CheckReq,
        Ambient_Temp_Tolerance,
        OpenLoopRPPDecode,
        IsCrossingThresholdMethodRequired,
        Enable_CalibLibrary_DebugLog,
        Enable_Impedance_Chart,
        DebugMode = 57,
        Always_Save_Charts_in_Reports = 58,
        EnableChannelFiltering = 59,
        IsEnableCoilVoltageCalculation = 60,
        QI_BPP_MODIFIED = 61,
        QI_LOG_PATH = 62,
        EnableAPPNegowithLatestFGSupport = 63,
        ForceModeEnable = 64,
        MppPowerTxCoilModulation = 65,
        Custom128CoilModVal = 66,
        Custom360CoilModVal = 67,
        LEGACY_DECODE_OF_MEASURED_RX_IOUT = 68,
        PlugFest_2 = 69,
        VelocityTweakComplianceMPP = 70,
        FSKPlotCaptureDebugMode = 71,
        EnableScreenshotEvaluation = 72,
        EnableWLCValidation = 73,
        MPP_TPR_OCP_Load = 74,
        LogCoilChannelData = 75,
        Demodulation = 76,
        UseExternal_Alignment_Switch = 77,
        XconPosnMaxVal = 78,
        XconPosnMinVal = 79,
        PingThreshold = 80,
        S20XPosnMax = 81,
        S20XPosnMin = 82,
        MppPCHEnabled = 83,
        CloakVoltageAsPerVrectRecommendation = 84,
        TempSensorInsideDUTEnable = 85,
        LogPacket = 86,
        eIgnoreNonComplianceToDma3 = 87,
        eTestTimeoutValOnCC_strt30s = 88,
        eTestSubSampleOnCC30s = 89,
        eShowCoilADCDMA2SampleInLog = 90,
        ePaktLogging = 91,
        EnableQI_1_3_Mode = 92,
        EnableShowPotentialPower = 93,
        StoreSignalCapturedFromOscope = 94,
        UseSignalCaptureFile = 95,
        ReferenceDeviceEnable = 96,
        WriteFSKSigData = 97,
        RTD_QIPKTTime = 98,
        Domino_DebugModeOn = 99,
        USERTPRCURRENTLOAD = 100,
        UPTx_InternalLoadSetting = 101,
        Load_Wattage = 102,
        DebugInfoType_5 = 103,
        ASK_EyeYthMethod = 104,
        IsMicroprobesSetup = 105,
        ChargeOverheadPercentage = 106,
        MaxPowerOverheadPercentage = 107,
        CurveMethodYthPermanentlyEnable = 108,
    }

    /// <summary>
    /// The immediate flow is 1 and the protocol flow is 0, so a zero-initialised field defaults to
    /// protocol flow.
    /// </summary>
    public enum ConfigFlowChange
    {
        [Description("Change immediately")]
        InstanceFlow = 1,
        [Description("Change as per protocol")]
        ProtocalFlow = 0,
        FreqFlow = 2,
    }

    public enum DebugModeType
    {
        DEBUG = 0,
        Debug = DEBUG,
        debug = DEBUG,
        DebugMsg = DEBUG,
        _DEBUG = DEBUG,
        eDebug = DEBUG,
        STATUS = 1
        , Error = 2
        , ERROR = Error
        , ERR = Error
        , Errors = Error
        , error = Error
        , eError = Error
        , DebugModeType_Error = Error
        , Debug_ERR = Error
        , ErrorMsg = Error
        , DebugModeError = Error
        , ERROR_MODE = Error
        , DebugError = Error
        , DEBUG_ERROR = Error
        , ErrMsg = Error
        , eErrorMsg = Error
        , Error_Type = Error
        , _Error = Error
        , _ERROR = Error
        , DEBUG_MODE_ERROR = Error
        , Err = Error
        , ERRORS = Error
        , DEBUG1 = 3
        , ERRLOG = 4
        , DevLive = 5
        , Engine = 6
        , WarnMode = 7
        , Warning = WarnMode
        , warning = WarnMode
        , WARNING = WarnMode
        , Warn = WarnMode
        , DebugMode_Warning = WarnMode
        , Standard = 8
        , Enable = 9
        , enable = Enable
        , Verbose = 10
        , VERBOSE = Verbose
        , Normal = 11
        , NORMAL = Normal
        , Info = 12
        , Information = Info
        , DebugMsgInfo = Info
        , Informational = Info
        , INFO = Info
        , INFORMATION = Info
        , DebugInfo = Info
        , RealTime = 13
        , Core = 14
        , Detail = 15
        , eDebugDetail = Detail
        , Critical = 16
        , CRITICAL = Critical
        , Exception = 17
        , EXCEPTION = Exception
        , ExceptionMode = Exception
        , ExceptionType = Exception
        , ExceptionMsg = Exception
        , DebugException = Exception
        , Inf = 18
        , DFUI = 19
        , Trace = 20
        , TRACE = Trace
        , trace = Trace
        , FATAL_ERROR = 21
        , TIMESTAMPD_WITH_MSG = 22
        , V0 = 23
        , V1 = 24
        , Error_Developer_Logging = 25
        , Info_Developer_Logging = 26
        , Progress = 27
        , DebugLogger = 28
        , Logger = DebugLogger
        , debugLogger = DebugLogger
        , CommonError = 29
        , LogFile = 30
        , FileLog = LogFile
        , All = 31
        , ALL = All
        , Debug_all = All
        , MsgBox = 32
        , DLOG_ERROR = 33
        , ErrorLog = 34
        , Error_Log = ErrorLog
        , LOG_ERROR = ErrorLog
        , LogError = ErrorLog
        , ERROR_LOG = ErrorLog
        , Development = 35
        , Compliance_DEBUG_LOG = 36
        , FATAL = 37
        , Fatal = FATAL
        , INTERNAL = 38
        , Internal = INTERNAL
        , Current = 39
        , Tester = 40
        , ApplicationLevel = 41
        , Devpt = 42
        , DEVELOPEMENT = 43
        , FILE_ONLY = 44
        , Release = 45
        , RELEASE = Release
        , Prints = 46
        , FAILURE = 47
        , FAIL = FAILURE
        , AppDebug = 48
        , App = AppDebug
        , Client = 49
        , Supplemental = 50
        , FUNCTIONALFLOW = 51
        , VERBOSE_ERROR = 52
        , LOGGER_ERROR = 53
        , _LOGGER_ERROR = LOGGER_ERROR
        , FWintTrace = 54
        , DebugMode = 55
        , DEBUG_MODE = DebugMode
        , Always = 56
        , ALWAYS = Always
        , Writeall = 57
        , GUI = 58
        , AbortBenchOnError = 59
        , DebugDisplay = 60
        , BrivatraDebug = 61
        , DebugMessage = 62
        , Message = DebugMessage
        , DEBUG_MESSAGE = DebugMessage
        , MESSAGE = DebugMessage
        , ErrorLogging = 63
        , ERROR_LOGGING = ErrorLogging
        , General = 64
        , File = 65
        , FILE_DEBUG = File
        , FileDebug = File
        , HostAPI = 66
        , UserDefined = 67
        , GRL_TRACE = 68
        , LogInfo = 69
        , CONSOLE = 70
        , ConsoleMode = CONSOLE
        , Console = CONSOLE
        , SystemError = 71
        , DEBUG_LOG_EXCEPTION_MSGS = 72
        , StackTrace = 73
        , None = 74
        , NONE = None
        , Log = 75
        , LOG = Log
        , LOG_MODE = Log
        , GeneralException = 76
        , InfoTrace = 77
        , Summary = 78
        , AllLogs_MajorInfo = 79
        , A4WPCcompiance = 80
        , FULL = 81
        , Full = FULL
        , ASYNC = 82
        , DETAILED = 83
        , Detailed = DETAILED
        , ERRORMODE = 84
        , ExceptionError = 85
        , ErrorException = ExceptionError
        , ApplicationDebug = 86
        , HostProcess = 87
        , DLT = 88
        , eTestCaseReport = 89
        , SYSTEM_DEBUG_OUTPUT = 90
        , ComplianceSubtest = 91
        , Operations = 92
        , L1_Error = 93
        , StatusWindow = 94
        , AGENT = 95
        , RelDebug = 96
        , MESSAGE_MONITOR = 97
        , LOGVIEWERANDGRLLOG = 98
        , Testing = 99
        , InterfaceInfo = 100
        , Recordings = 101
        , ExceptionLogging = 102
        , HardError = 103
        , ON = 104
        , ERR_FOUND = 105
        , Developer = 106
        , DEVELOPER = Developer
        , ExecutionTrace = 107
        , RECALLS = 108
        , AppTrace = 109
        , Defered = 110
        , FW_DEBUG_ERROR = 111
        , TraceData = 112
        , IOLibs = 113
        , FINEST = 114
        , User = 115
        , UserMode = User
        , UserDebug = User
        , HOST = 116
        , HOST_MODE = HOST
        , Host = HOST
        , ReportModeFile_ExceptionDetails = 117
        , Advanced = 118
        , CriticalError = 119
        , Relay_Errors = 120
        , ErrorOnly = 121
        , ACTION_MODE = 122
        , OFF = 123
        , MEDIUM = 124
        , Medium = MEDIUM
        , LogAndDisplay = 125
        , Log_and_Display = LogAndDisplay
        , IPCLogger = 126
        , QiDataAnalysis = 127
        , IsExceptionMode = 128
        , LOGANDDEBUGWINDOW = 129
        , MSGModeTestCase = 130
        , TestCase = MSGModeTestCase
        , LOGGER_EXCPT = 131
        , iError = 132
        , Excep_and_Err_Case = 133
        , External = 134
        , writetodisc = 135
        , ERROR_REPORTING = 136
        , m_SystemLogs = 137
        , LogAndCom = 138
        , Compliance = 139
        , Informationw = 140
        , AUTO = 141
        , UserInDebugMode = 142
        , QITestResult = 143
        , AppSupportFile = 144
        , Inline = 145
        , LogUIMsgs = 146
        , LogMsgBox = 147
        , FileLogger = 148
        , PacketHandlers = 149
        , MAIN = 150
        , Protocol = 151
        , AlertMessage = 152
        , Technical = 153
        , Default = 154
        , DebugModeType_Default = Default
        , BothLoggers = 155
        , Printing = 156
        , ExceptionHandling = 157
        , NormalLog = 158
        , Any = 159
        , _ExceptionOnly = 160
        , eExceptionOnly = _ExceptionOnly
        , DMODE_FILE = 161
        , MsgLog_All_Errors = 162
        , Comp_debug = 163
        , file_output_only_detailederror = 164
        , ConsoleStream = 165
        , FWToolkit = 166
        , Stack = 167
        , MethodCall = 168
        , Extented = 169
        , MSGModeCommonHardware = 170
        , Execution = 171
        , MIX = 172
        , LOGTOALL = 173
        , Compliance_Error_Log = 174
        , Serial = 175
        , Diagnostics = 176
        , TestCaseHelper = 177
        , PCT_C = 178
        , crashlog = 179
        , ErrorLevel = 180
        , ErrorMessages = 181
        , Mode3 = 182
        , L1 = 183
        , Admin = 184
        , Customized = 185
        , eTestProgress = 186
        , System = 187
        , Network = 188
        , Expert_Mode = 189
        , STDOUT = 190
        , _DetailString = 191
        , Iteration = 192
        , StdErrorLevel_0 = 193
        , ToFile = 194
        , Assert = 195
        , DebugAssert = Assert
        , Verb = 196
        , AllDebugMessages = 197
        , MESSAGES = 198
        , CatchException = 199
        , eExceptionOccurred = 200
        , ErrorMessage = 201
        , Execptions = 202
        , IntegratedDebug = 203
        , ELog = 204
        , SEGWISE = 205
        , QIControl = 206
        , TEST = 207
        , Test_Debug = TEST
        , Test = TEST
        , MandatoryLogs = 208
        , Runtime = 209
        , AssertandContinue = 210
        , QIDebugLog = 211
        , Report = 212
        , ApplyLog = 213
        , Result = 214
        , Live = 215
        , UI_Only = 216
        , E_Exception = 217
        , Both = 218
        , Scheduler = 219
        , Error_0 = 220
        , CommError = 221
        , QI_DEBUG_ERROR = 222
        , TestExecution = 223
        , QiIndTest_Run = 224
        , Err_Exc = 225
        , __DevMsg1 = 226
        , PTx = 227
        , OPERATIONAL = 228
        , LOG_EXCEPTION = 229
        , ExceptionLog = LOG_EXCEPTION
        , LogExceptionDebug = LOG_EXCEPTION
        , Selective = 230
        , FWApp = 231
        , FWHost = 232
        , Function = 233
        , ErrorMessageLogger = 234
        , TC = 235
        , Interim = 236
        , forced = 237
        , DEBUG_WARNINGS_ERRORS = 238
        , Enabled = 239
        , ENABLED = Enabled
        , DB_Host2Fw = 240
        , ConsoleWindow = 241
        , FiDebug = 242
        , ReportError = 243
        , DSB = 244
        , L = 245
        , Liveview = 246
        , EnableLogging = 247
        , NO_DEBUG = 248
        , LogAlways = 249
        , AppFWErrors = 250
        , LogOnly = 251
        , BACKGROUND = 252
        , ErrorLevelException = 253
        , TestCaseExecTrail = 254
        , Synchronous = 255
        , FH = 256
        , RunTime = 257
        , DynamicLog = 258
        , Minimum = 259
        , STACKTRACE = 260
        , WriteDebugInfo = 261
        , D_Exception = 262
        , Process = 263
        , PROCESS = Process
        , AppDebugger = 264
        , ConsoleAndFile = 265
        , LOG_ENABLED = 266
        , datacollector_run = 267
        , HostDebugLog = 268
        , Dump = 269
        , ExceptionMessage = 270
        , FieldDebug = 271
        , DevDebug = 272
        , LogVerbose = 273
        , ErrorMBox = 274
        , User_Interaction = 275
        , FILELOGGER = 276
        , appLog = 277
        , APP_LOG = appLog
        , DatagramsPerRowFile = 278
        , AppLogFile = 279
        , DispAndLog = 280
        , IDP = 281
        , QiException = 282
        , ErrorInfo = 283
        , SingleLine = 284
        , MultiLine = 285
        , Direct = 286
        , DebugMode_Print = 287
        , Print = DebugMode_Print
        , Informative = 288
        , Screen = 289
        , LOGGER_NORMAL = 290
        , UNIT_MODE = 291
        , MPPDebugging = 292
        , Payload = 293
        , iDebug = 294
        , RESULTS = 295
        , Error_With_StackTrace = 296
        , Comment = 297
        , ConsoleWrite = 298
        , ShowErrorMsgBox = 299
        , MinimumDbg = 300
        , ModuleDebugMode = 301
        , Production = 302
        , Run = 303
        , Manual = 304
        , DBG_SYSTEM_INFORMATION = 305
        , BUG_REPORT = 306
        , Aggregate = 307
        , ViewMode = 308
        , messageModeNone = 309
        , OutPut = 310
        , Customer = 311
        , DelegateError = 312
        , AppError = 313
        , TraceException = 314
        , ErrorScr = 315
        , ErrorTrace = 316
    }

    public enum DEPTH_FIELD
    {
        None = 0,
        DEPTH_NONE = None,
        Zero = 1,
        One = 2,
        Two = 3,
        Three = 4
    }

    /// <summary>
    /// These values match the DataStreamResponseType byte codes; Reserved is 256 so it can never
    /// collide with a one-byte code.
    /// </summary>
    public enum DSR_Response
    {
        NAK = 0x00,
        POLL = 0x33,
        ND = 0x55,
        DSR_ND = ND,
        nd = ND,
        ACK = 0xFF,
        ack = ACK,
        Reserved = 256
        , NAK_Retransmission_Request = 0x3
        , Busy = 0x2
        , Unknown = 0x103
        , Recieved_Request = 0x4
        , Requested_Packet_Type_Not_Supported = 0x8
        , Request_Rejected = 0x7
        , RejectRetry = 0x6
        , RejectNo_Trai = 0x5
        , AcceptRetry = 0x1
        , Accept = 0x10a
        , DSR_23 = 0x10b
        , DSR_33 = 0x10c
        , DSR_FF = 0x10d
        , DSR_100 = 0x10e
        , appropriate_response = 0x10f
        , DSRwND = 0x110
        , TO_DSR_ND = 0x111
        , DC_INT_COMPLETE = 0x112
    }

    public enum DigitalPingEnableDisable
    {
        [Description("Ping Stop")]
        Disable = 0,
        [Description("Ping Start")]
        Enable = 1
    }

    /// <summary>
    /// Description text carries the field value and its effect, so the UI shows both together.
    /// </summary>
    public enum DutyCycle50W
    {
        [Description("0 - remains in 25%")]
        Low = 0,
        [Description("1 - 25% to 50% in low ping mode")]
        High = 1
    }

    /// <summary>
    /// Code 0x07 and 0x09 are not listed, so casting those bytes gives an unnamed enum value with
    /// no Description.
    /// </summary>
    public enum EPT_Code
    {
        [Description("Nul")]
        [EPTCodeShortForm("EPT/nul")]
        Ept_Null = 0x00,
        [Description("Charge Complete")]
        [EPTCodeShortForm("EPT/cc")]
        Ept_ChargeComplete = 0x01,
        [Description("Internal fault")]
        [EPTCodeShortForm("EPT/if")]
        Ept_InternalFault = 0x02,
        [Description("Over temperature")]
        [EPTCodeShortForm("EPT/ot")]
        Ept_OverTemperature = 0x03,
        [Description("Over voltage")]
        [EPTCodeShortForm("EPT/ov")]
        Ept_OverVoltage = 0x04,
        [Description("Over current")]
        [EPTCodeShortForm("EPT/oc")]
        Ept_OverCurrent = 0x05,
        [Description("Battery failure")]
        [EPTCodeShortForm("EPT/bf")]
        Ept_BatteryFailure = 0x06,
        [Description("No response")]
        [EPTCodeShortForm("EPT/nr")]
        Ept_NoResponse = 0x08,
        [Description("Aborted negotiation")]
        [EPTCodeShortForm("EPT/an")]
        Ept_AbortNegotiation = 0x0A,
        [Description("Restart Power transfer")]
        [EPTCodeShortForm("EPT/rst")]
        Ept_Restart = 0x0B,
        [Description("Reping")]
        [EPTCodeShortForm("EPT/rep")]
        Ept_Reping = 0x0C,
        [Description("RFID/NFC")]
        [EPTCodeShortForm("EPT/nfc")]
        Ept_Nfc = 0x0D,
        [Description("NFC for further information")]
        [EPTCodeShortForm("EPT/ptxnfc")]
        Ept_PtxNfc = 0x0E,
        [Description("Recalibration")]
        [EPTCodeShortForm("EPT/rcl")]
        Ept_Recalibration = 0x0F,
        [Description("Power mode change")]
        [EPTCodeShortForm("EPT/pmc")]
        Ept_PowerModeChange = 0x10,
        [Description("Reserved")]
        [EPTCodeShortForm("EPT/reserved")]
        Ept_Reserved = 0x11
    }

    /// <summary>
    /// This list stops at 0x0F, which is named random here, while EPT_Code continues to 0x10 and
    /// 0x11.
    /// </summary>
    public enum EPT_Field
    {
        EPT_NULL = 0x00,
        EPT_CC = 0x01,
        EPT_IF = 0x02,
        EPT_OT = 0x03,
        EPT_OV = 0x04,
        EPT_OC = 0x05,
        EPT_BF = 0x06,
        EPT_NR = 0x08,
        EPT_AN = 0x0A,
        EPT_RST = 0x0B,
        EPT_REP = 0x0C,
        EPT_NFC = 0x0D,
        EPT_PTX_NFC = 0x0E,
        EPT_RANDOM = 0x0F
    }

    public enum EdgeType
    {
        NO_EDGE = 0,
        eNoEdge = NO_EDGE,
        RISING = 1,
        Rising = RISING,
        FALLING = 2,
        Falling = FALLING,
        BOTH = 3
        , eRiseEdge = 4
        , RISE = eRiseEdge
        , rise = eRiseEdge
        , eFallEdge = 5
        , FALL = eFallEdge
        , fall = eFallEdge
        , eRiseAndFallEdge = 6
        , Undefined = 7
        , unknown = Undefined
        , any = 8
    }

    public enum EnDis_VoltageLoop
    {
        Disable = 0,
        Enable = 1
    }

    public enum EnableDisable
    {
        [Description("Enable")]
        Enable = 1,
        [Description("Disable")]
        Disable = 0
    }

    /// <summary>
    /// Values step by two, so casting any odd integer or 6 gives an unnamed value.
    /// </summary>
    public enum Enum_RMS_Config
    {
        RMS_Disable = 0,
        RMS_Loop = 2,
        RMS_Assertion = 4
    }

    public enum EthernetConnectionState
    {
        CONNECTED = 0,
        Disconnected = DISCONNECTED,
        Connected = CONNECTED,
        DISCONNECTED = 1
        , Open = 2
        , Off = 3
        , NoConnection = 4
        , Error = 5
        , NOT_CONNECTED = 6
        , Closed = 7
    }

    public enum FODModeFieldValues
    {
        Power_Receiver_is_powered_off = 0,
        Reserved = 1
    }
}
