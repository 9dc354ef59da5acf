/*
 * Declares the enumerations the framework uses to name controller actions, UI layouts, load
 * channels, eSDF combo-box entries, configuration keys, debug categories, data-stream responses,
 * end-power-transfer codes, edge types and connection states. None of them holds logic. Other code
 * turns members into integers, casts integers back, or reads their Description and
 * EPTCodeShortForm attributes for display or short-form text. Several enums give one number many
 * names, and some initialisers refer to members declared further down, which C# allows inside an
 * enum. Converting a number with several names back to text may return any of those names, so code
 * should compare values, not names.
 */
using System.ComponentModel;
using AppFrameWork;

namespace AppFrameWork
{
    /// <summary>
    /// Each member is numbered explicitly, so reordering the declarations does not change the
    /// integer a member stands for.
    /// </summary>
    public enum ControllerConfigEnum
    {
        Access_SD_Card = 0,
        Disable_SD_Card = 1,
        FW_FPGA_FullReset = 2
    }

    /// <summary>
    /// DockStyle is 0, so a zero-initialised field of this type, or a value missing during
    /// deserialisation, selects the dock layout rather than FormStyle.
    /// </summary>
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
        /// None is 0, the value an unassigned field holds. The two channel codes 202 and 203 are
        /// not contiguous with it, so casting any integer from 1 to 201 gives an unnamed value, not
        /// None.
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
    /// Members up to XCAP carry a Description attribute holding their display text. That text
    /// differs from the member name where the name could not be a C# identifier, such as Zero shown
    /// as "0" and _0xF0 shown as "0xF0", or where it contains a space, as ChargeStatus shown as
    /// "Charge Status". Members from EPP onward have no Description.
    /// </summary>
    public enum ESDFComboBoxEntries
    {

        /// <summary>
        /// None is 0. The entries whose text is a digit come much later, so (ESDFComboBoxEntries)0
        /// is None, not Zero (29), and code must map displayed digits through the Description text.
        /// </summary>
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
        [Description("EndOfCharge")] EndOfCharge = 20,
        [Description("Forced")] Forced = 21,
        [Description("PTxInitiated")] PTxInitiated = 22,
        [Description("ForeignObjectDetection")] ForeignObjectDetection = 23,
        [Description("Charge Status")] ChargeStatus = 24,
        [Description("LPM")] LPM = 25,
        [Description("NPM")] NPM = 26,
        [Description("HPM")] HPM = 27,
        [Description("CPM")] CPM = 28,
        /// <summary>
        /// A C# identifier cannot start with a digit, hence Zero to Three and the leading
        /// underscore on _0xF0 to _0xFF. A lookup from the shown text back to a member must compare
        /// against the Description string, not the member name.
        /// </summary>
        [Description("0")] Zero = 29,
        [Description("1")] One = 30,
        [Description("2")] Two = 31,
        [Description("3")] Three = 32,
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
        /// <summary>
        /// XCAP (49) is the last entry with a Description. The following entries are numbered 50 to
        /// 69, and YES is a second name for Yes (55), so YES == Yes is true and converting 55 to
        /// text may give either spelling.
        /// </summary>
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

    /// <summary>
    /// Inside namespace AppFrameWork the simple name Control binds to this enum before
    /// System.Windows.Forms.Control, because types of the enclosing namespace are found before
    /// types imported by using directives. UserInput.Component is therefore of this type. Enable is
    /// 1 and Disable is 0, so the declaration order is the reverse of the numeric order. NOCHANGE
    /// is 2 and has no Description.
    /// </summary>
    public enum Control
    {
        [Description("Enable")]
        Enable = 1,
        [Description("Disable")]
        Disable = 0
        , NOCHANGE = 2

    }

    /// <summary>
    /// Larger cycle counts get smaller numbers: 512 cycles is 0 and 64 cycles is 3. Disable is 4
    /// and has no Description. FSK_CYCLES numbers the same counts from 1 (Cycle_512 = 1), so
    /// casting directly between the two enums shifts each count by one position.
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
    /// Keys of configuration items. The first 57 members are numbered implicitly from RPOffsetValue
    /// = 0 to Enable_Impedance_Chart = 56, and the explicit run continues at 57. For example,
    /// Enable_DMA1 is 9 and PLAP_Enable is 14.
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
        /// <summary>
        /// The explicit value 57 lines up with the implicit count above. Inserting a member
        /// anywhere before this line would move Enable_Impedance_Chart to 57 and give two keys the
        /// same number, so new keys belong at the end with an explicit value.
        /// </summary>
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
        CLOCK_RECOVERY_REF = 109,
    }

    /// <summary>
    /// ProtocalFlow is 0, so it is the value of an unset field even though InstanceFlow is declared
    /// first. FreqFlow (2) carries no Description.
    /// </summary>
    public enum ConfigFlowChange
    {
        [Description("Change immediately")]
        InstanceFlow = 1,
        [Description("Change as per protocol")]
        ProtocalFlow = 0,
        FreqFlow = 2,
    }

    /// <summary>
    /// Debug and log categories numbered 0 to 320, with many aliases. For example, ERR, ERROR,
    /// Errors and DEBUG_ERROR all equal Error (2), and Warning, WARNING and Warn all equal WarnMode
    /// (7). A test such as mode == DebugModeType.ERR is the same test as mode ==
    /// DebugModeType.Error. A switch cannot list two aliases of one value as separate case labels,
    /// because the compiler rejects duplicate case constants.
    /// </summary>
    public enum DebugModeType
    {
        /// <summary>
        /// DEBUG is 0 and so is the default value. None is 75, so an unset DebugModeType field
        /// means DEBUG, not None.
        /// </summary>
        DEBUG = 0,
        /// <summary>
        /// STATUS is 1. The block of aliases for Error follows, and the next new number is DEBUG1 =
        /// 3.
        /// </summary>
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
        , Technical = 18
        , Inf = 19
        , DFUI = 20
        , Trace = 21
        , TRACE = Trace
        , trace = Trace
        , FATAL_ERROR = 22
        , TIMESTAMPD_WITH_MSG = 23
        , V0 = 24
        , V1 = 25
        , Error_Developer_Logging = 26
        , Info_Developer_Logging = 27
        , Progress = 28
        , DebugLogger = 29
        , Logger = DebugLogger
        , debugLogger = DebugLogger
        , CommonError = 30
        , FileLog = 31
        , All = 32
        , ALL = All
        , Debug_all = All
        , MsgBox = 33
        , DLOG_ERROR = 34
        , ErrorLog = 35
        , Error_Log = ErrorLog
        , ERROR_LOG = ErrorLog
        , Development = 36
        , Compliance_DEBUG_LOG = 37
        , FATAL = 38
        , Fatal = FATAL
        , INTERNAL = 39
        , Internal = INTERNAL
        , Current = 40
        , Tester = 41
        , ApplicationLevel = 42
        , Devpt = 43
        , DEVELOPEMENT = 44
        , FILE_ONLY = 45
        , Release = 46
        , RELEASE = Release
        , Prints = 47
        , FAILURE = 48
        , FAIL = FAILURE
        , AppDebug = 49
        , App = AppDebug
        , Client = 50
        , Supplemental = 51
        , FUNCTIONALFLOW = 52
        , VERBOSE_ERROR = 53
        , LOGGER_ERROR = 54
        , _LOGGER_ERROR = LOGGER_ERROR
        , FWintTrace = 55
        , DebugMode = 56
        , DEBUG_MODE = DebugMode
        , Always = 57
        , ALWAYS = Always
        , Writeall = 58
        , GUI = 59
        , AbortBenchOnError = 60
        , DebugDisplay = 61
        , BrivatraDebug = 62
        , DebugMessage = 63
        , Message = DebugMessage
        , DEBUG_MESSAGE = DebugMessage
        , MESSAGE = DebugMessage
        , ErrorLogging = 64
        , ERROR_LOGGING = ErrorLogging
        , General = 65
        , File = 66
        , FILE_DEBUG = File
        , FileDebug = File
        , HostAPI = 67
        , UserDefined = 68
        , GRL_TRACE = 69
        , LogInfo = 70
        , CONSOLE = 71
        , ConsoleMode = CONSOLE
        , Console = CONSOLE
        , SystemError = 72
        , DEBUG_LOG_EXCEPTION_MSGS = 73
        , StackTrace = 74
        , None = 75
        , NONE = None
        , Log = 76
        , LOG = Log
        , LOG_MODE = Log
        , GeneralException = 77
        , InfoTrace = 78
        , Summary = 79
        , AllLogs_MajorInfo = 80
        , A4WPCcompiance = 81
        , FULL = 82
        , Full = FULL
        , ASYNC = 83
        , DETAILED = 84
        , Detailed = DETAILED
        , ERRORMODE = 85
        , ExceptionError = 86
        , ApplicationDebug = 87
        , HostProcess = 88
        , DLT = 89
        , eTestCaseReport = 90
        , SYSTEM_DEBUG_OUTPUT = 91
        , ComplianceSubtest = 92
        , Operations = 93
        , L1_Error = 94
        , StatusWindow = 95
        , AGENT = 96
        , RelDebug = 97
        , MESSAGE_MONITOR = 98
        , LOGVIEWERANDGRLLOG = 99
        , Testing = 100
        , InterfaceInfo = 101
        , Recordings = 102
        , ExceptionLogging = 103
        , HardError = 104
        , ON = 105
        , ERR_FOUND = 106
        , Developer = 107
        , DEVELOPER = Developer
        , ExecutionTrace = 108
        , LOG_ERROR = 109
        , LogError = LOG_ERROR
        , RECALLS = 110
        , AppTrace = 111
        , Defered = 112
        , FW_DEBUG_ERROR = 113
        , TraceData = 114
        , IOLibs = 115
        , FINEST = 116
        , User = 117
        , UserMode = User
        , UserDebug = User
        , HOST = 118
        , HOST_MODE = HOST
        , Host = HOST
        , ReportModeFile_ExceptionDetails = 119
        , Advanced = 120
        , CriticalError = 121
        , Relay_Errors = 122
        , ErrorOnly = 123
        , ACTION_MODE = 124
        , OFF = 125
        , MEDIUM = 126
        , Medium = MEDIUM
        , LogAndDisplay = 127
        , Log_and_Display = LogAndDisplay
        , IPCLogger = 128
        , QiDataAnalysis = 129
        , IsExceptionMode = 130
        , LOGANDDEBUGWINDOW = 131
        , MSGModeTestCase = 132
        , TestCase = MSGModeTestCase
        , LOGGER_EXCPT = 133
        , iError = 134
        , Excep_and_Err_Case = 135
        , External = 136
        , writetodisc = 137
        , ERROR_REPORTING = 138
        , m_SystemLogs = 139
        , LogAndCom = 140
        , Compliance = 141
        , Informationw = 142
        , AUTO = 143
        , UserInDebugMode = 144
        , QITestResult = 145
        , AppSupportFile = 146
        , Inline = 147
        , LogUIMsgs = 148
        , LogMsgBox = 149
        , FileLogger = 150
        , PacketHandlers = 151
        , MAIN = 152
        , Protocol = 153
        , AlertMessage = 154
        , Default = 155
        , DebugModeType_Default = Default
        , BothLoggers = 156
        , Printing = 157
        , ExceptionHandling = 158
        , NormalLog = 159
        , Any = 160
        , _ExceptionOnly = 161
        , eExceptionOnly = _ExceptionOnly
        , DMODE_FILE = 162
        , MsgLog_All_Errors = 163
        , Comp_debug = 164
        , file_output_only_detailederror = 165
        , ConsoleStream = 166
        , FWToolkit = 167
        , Stack = 168
        , MethodCall = 169
        , Extented = 170
        , MSGModeCommonHardware = 171
        , Execution = 172
        , MIX = 173
        , LOGTOALL = 174
        , Compliance_Error_Log = 175
        , Serial = 176
        , Diagnostics = 177
        , TestCaseHelper = 178
        , PCT_C = 179
        , crashlog = 180
        , ErrorLevel = 181
        , ErrorMessages = 182
        , Mode3 = 183
        , L1 = 184
        , Admin = 185
        , Customized = 186
        , eTestProgress = 187
        , System = 188
        , Network = 189
        , Expert_Mode = 190
        , STDOUT = 191
        , _DetailString = 192
        , Iteration = 193
        , StdErrorLevel_0 = 194
        , ToFile = 195
        , Assert = 196
        , DebugAssert = Assert
        , Verb = 197
        , AllDebugMessages = 198
        , MESSAGES = 199
        , CatchException = 200
        , eExceptionOccurred = 201
        , ErrorMessage = 202
        , Execptions = 203
        , IntegratedDebug = 204
        , ELog = 205
        , SEGWISE = 206
        , QIControl = 207
        , TEST = 208
        , Test_Debug = TEST
        , Test = TEST
        , MandatoryLogs = 209
        , Runtime = 210
        , AssertandContinue = 211
        , QIDebugLog = 212
        , Report = 213
        , ApplyLog = 214
        , Result = 215
        , Live = 216
        , UI_Only = 217
        , E_Exception = 218
        , Both = 219
        , Scheduler = 220
        , Error_0 = 221
        , CommError = 222
        , QI_DEBUG_ERROR = 223
        , TestExecution = 224
        , QiIndTest_Run = 225
        , Err_Exc = 226
        , __DevMsg1 = 227
        , PTx = 228
        , OPERATIONAL = 229
        , ExceptionLog = 230
        , Selective = 231
        , FWApp = 232
        , FWHost = 233
        , Function = 234
        , ErrorMessageLogger = 235
        , TC = 236
        , LogFile = 237
        , Interim = 238
        , forced = 239
        , DEBUG_WARNINGS_ERRORS = 240
        , Enabled = 241
        , ENABLED = Enabled
        , DB_Host2Fw = 242
        , ConsoleWindow = 243
        , LOG_EXCEPTION = 244
        , LogExceptionDebug = LOG_EXCEPTION
        , FiDebug = 245
        , ReportError = 246
        , DSB = 247
        , ErrorException = 248
        , L = 249
        , Liveview = 250
        , EnableLogging = 251
        , NO_DEBUG = 252
        , LogAlways = 253
        , AppFWErrors = 254
        , LogOnly = 255
        , BACKGROUND = 256
        , ErrorLevelException = 257
        , TestCaseExecTrail = 258
        , Synchronous = 259
        , FH = 260
        , RunTime = 261
        , DynamicLog = 262
        , Minimum = 263
        , STACKTRACE = 264
        , WriteDebugInfo = 265
        , D_Exception = 266
        , Process = 267
        , PROCESS = Process
        , AppDebugger = 268
        , ConsoleAndFile = 269
        , LOG_ENABLED = 270
        , datacollector_run = 271
        , HostDebugLog = 272
        , Dump = 273
        , ExceptionMessage = 274
        , FieldDebug = 275
        , DevDebug = 276
        , LogVerbose = 277
        , ErrorMBox = 278
        , User_Interaction = 279
        , FILELOGGER = 280
        , appLog = 281
        , APP_LOG = appLog
        , DatagramsPerRowFile = 282
        , AppLogFile = 283
        , DispAndLog = 284
        , IDP = 285
        , QiException = 286
        , ErrorInfo = 287
        , SingleLine = 288
        , MultiLine = 289
        , Direct = 290
        , DebugMode_Print = 291
        , Print = DebugMode_Print
        , Informative = 292
        , Screen = 293
        , LOGGER_NORMAL = 294
        , UNIT_MODE = 295
        , MPPDebugging = 296
        , Payload = 297
        , iDebug = 298
        , RESULTS = 299
        , Error_With_StackTrace = 300
        , Comment = 301
        , ConsoleWrite = 302
        , ShowErrorMsgBox = 303
        , MinimumDbg = 304
        , ModuleDebugMode = 305
        , Production = 306
        , Run = 307
        , Manual = 308
        , DBG_SYSTEM_INFORMATION = 309
        , BUG_REPORT = 310
        , Aggregate = 311
        , ViewMode = 312
        , messageModeNone = 313
        , OutPut = 314
        , Customer = 315
        , DelegateError = 316
        , AppError = 317
        , TraceException = 318
        , ErrorScr = 319
        , ErrorTrace = 320
    }

    /// <summary>
    /// Each value is one higher than the number in its name, with Zero = 1 and Three = 4, which
    /// leaves 0 for None. A depth read as a plain integer therefore needs one added before it is
    /// cast to this enum.
    /// </summary>
    public enum DEPTH_FIELD
    {
        None = 0,
        Zero = 1,
        One = 2,
        Two = 3,
        Three = 4
    }

    /// <summary>
    /// NAK, POLL, ND and ACK hold the one-byte values 0x00, 0x33, 0x55 and 0xFF, the same values
    /// DataStreamResponseType uses. Reserved (256) and the members from Unknown (0x103) to
    /// DC_INT_COMPLETE (0x112) lie above 0xFF, so casting a single received byte can never produce
    /// them.
    /// </summary>
    public enum DSR_Response
    {
        NAK = 0x00,
        POLL = 0x33,
        ND = 0x55,
        ACK = 0xFF,
        Reserved = 256
        , NAK_Retransmission_Request = 0x2
        , Busy = 0x1
        , Unknown = 0x103
        , Recieved_Request = 0x5
        , Requested_Packet_Type_Not_Supported = 0x4
        , Request_Rejected = 0x3
        , RejectRetry = 0x8
        , RejectNo_Trai = 0x7
        , AcceptRetry = 0x6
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

    /// <summary>
    /// The stored values are 0 and 1. The Description supplies the text shown for them, "Ping Stop"
    /// and "Ping Start".
    /// </summary>
    public enum DigitalPingEnableDisable
    {
        [Description("Ping Stop")]
        Disable = 0,
        [Description("Ping Start")]
        Enable = 1
    }

    /// <summary>
    /// Low (0) and High (1) carry Descriptions that spell out the bit value and its effect on the
    /// duty cycle.
    /// </summary>
    public enum DutyCycle50W
    {
        [Description("0 - remains in 25%")]
        Low = 0,
        [Description("1 - 25% to 50% in low ping mode")]
        High = 1
    }

    /// <summary>
    /// Each code carries a long Description and an EPTCodeShortForm tag such as "EPT/cc". Codes
    /// 0x07 and 0x09 have no member, so casting those bytes gives an unnamed value.
    /// End_Power_Transfer uses the same numbers up to 0x0F, plus 0x10, under shorter member names.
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
    /// Uses the same numbers as EPT_Code up to 0x0E. Here 0x0F is named EPT_RANDOM, while EPT_Code
    /// calls 0x0F Ept_Recalibration, and 0x10 and 0x11 have no member.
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

    /// <summary>
    /// NO_EDGE is 0 and is the default. The values run from 0 to 8: RISING 1, FALLING 2, BOTH 3,
    /// eRiseEdge 4, eFallEdge 5, eRiseAndFallEdge 6, Undefined 7, any 8. rise and RISE are 4, fall
    /// and FALL are 5, and unknown is 7. RISING (1) and rise (4) are therefore different values.
    /// </summary>
    public enum EdgeType
    {
        NO_EDGE = 0,
        RISING = 1,
        FALLING = 2,
        BOTH = 3
        , fall = eFallEdge
        , any = 8
        , rise = eRiseEdge
        , RISE = eRiseEdge
        , unknown = Undefined
        , FALL = eFallEdge
        , Undefined = 7
        , eFallEdge = 5
        , eRiseEdge = 4
        , eRiseAndFallEdge = 6
    }

    /// <summary>
    /// Same numbers as EnableDisable, but the two are distinct types, so a value of one needs an
    /// explicit cast to become the other.
    /// </summary>
    public enum EnDis_VoltageLoop
    {
        Disable = 0,
        Enable = 1
    }

    /// <summary>
    /// Enable is declared first but is 1. Disable (0) is the default of an unset field.
    /// </summary>
    public enum EnableDisable
    {
        [Description("Enable")]
        Enable = 1,
        [Description("Disable")]
        Disable = 0
    }

    /// <summary>
    /// Only the even values 0, 2 and 4 are named. An odd integer cast to this type is unnamed and
    /// matches none of the members.
    /// </summary>
    public enum Enum_RMS_Config
    {
        RMS_Disable = 0,
        RMS_Loop = 2,
        RMS_Assertion = 4
    }

    /// <summary>
    /// CONNECTED is 0, so a zero-initialised field reads as connected, not as DISCONNECTED or
    /// NoConnection. The remaining states use 1 to 7 in no particular declaration order, for
    /// example Open = 2 and Closed = 7.
    /// </summary>
    public enum EthernetConnectionState
    {
        CONNECTED = 0,
        DISCONNECTED = 1
        , NoConnection = 4
        , Open = 2
        , Closed = 7
        , NOT_CONNECTED = 6
        , Error = 5
        , Off = 3
    }

    /// <summary>
    /// Power_Receiver_is_powered_off is 0 and is the default. Any other value is named Reserved
    /// only when it is exactly 1.
    /// </summary>
    public enum FODModeFieldValues
    {
        Power_Receiver_is_powered_off = 0,
        Reserved = 1
    }
}
