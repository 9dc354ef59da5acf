/*
 * Holds process-wide state for compliance test runs: flags, counters, per-mode test-case lists,
 * report paths, timing values and fixed lookup tables of message types. Every member is static, so
 * all callers share the same values, and no locking is shown around them. The initializers run
 * once, when CommonHelper is first used. PositionFilter and objHelperComm call into AppController
 * and QIAPIEngine at that moment, so a failure there surfaces as a TypeInitializationException on
 * any later access. ResultsKeeperInfo bundles the paths and test objects stored in resultsKeeper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel.Models;

namespace QiDataResultsModel
{
    public partial class CommonHelper
    {
        #region DataMembers

        
        /// <summary>
        /// Created during type initialization and shared by every caller because it is static.
        /// </summary>
        private static GRLplotHandler m_brivatraPlotcontrol = new GRLplotHandler();
        /// <summary>
        /// The public flags below are plain mutable static fields. A value set by one caller is
        /// what every other caller reads next, and each default holds until the first assignment.
        /// </summary>
        public static bool Enable_Popup = false;

        public static bool IsSkip_testCase = false;

        public static bool IsCfgSkipTest = false;
        public static bool ForceStoptestCase = false;
        public static bool IsTestcaseEnteredValidation = false;
        public static bool IsTestStopOrTestHaltRec = false;
        public static bool IsTestcasesavin = false;
        public static bool DigitalPingMaxRetry = false;

        /// <summary>
        /// Unlike the neighbouring flags this one starts true, so code that only checks it behaves
        /// as enabled until something clears it.
        /// </summary>
        public static bool IsReportSave = true;

        /// <summary>
        /// All of these counters start at zero and are never reset here. Any reset or recount has
        /// to assign them explicitly before a new tally.
        /// </summary>
        public static int TotalTestCaseCount = 0;
        public static int TotalTestCaseCountV13 = 0;
        public static int TotalTestCaseCountV133 = 0;
        public static int TotalTestCaseCountPpdeV11 = 0;
        public static int TotalTestCaseCountPpdeV2_0 = 0;
        public static int TotalTestCaseCountTechDevops = 0;
        public static int TotalTestCaseCountMPP = 0;

        public static int TotalTestCaseCountV20 = 0;
        public static int TotalTestCaseCountV21 = 0;
        public static int TotalTestCaseCountV22 = 0;
        public static int TotalTestCaseCountV230 = 0;
        public static int TotalTestCaseCountV200 = 0;

        public static int TotalTestCaseCount_SenttoUI = 0;

        public static int TotalMOITestCaseCountWithoutCoil = 0;

        public static int TotalTestCaseCountMPPWithoutFilter = 0;


        /// <summary>
        /// This field has no initializer, so it starts at the language default of false.
        /// </summary>
        public static bool IsApplicationStarted;
        public static bool IsAppStart_SelectedCoilFilter = false;
        public static bool FirmwareDataUpdating = false;
        /// <summary>
        /// Starts empty, while PositionFilter below is filled immediately.
        /// </summary>
        public static List<string> CoilFilter = new List<string>();
        /// <summary>
        /// Evaluated once, in textual order with the other initializers, while the type
        /// initializes. ToList makes a separate List, so adding to or removing from it does not
        /// change the sequence the query returned.
        /// </summary>
        public static List<string> PositionFilter = AppController.DatabaseQueriedData.GetCoilPositionsList().ToList();

        public static string strDUTname = "";
        /// <summary>
        /// RunCount starts at 1 while CurrentRepeatCount and RepeatCount start at 0.
        /// </summary>
        public static int RunCount = 1;
        public static int CurrentRepeatCount = 0;
        public static int RepeatCount = 0;

        public static string CurrentReportFilePath = "";

        /// <summary>
        /// Every entry is a ResultsKeeperInfo whose fields start non-null, but the list itself
        /// grows only through callers.
        /// </summary>
        public static List<ResultsKeeperInfo> resultsKeeper = new List<ResultsKeeperInfo>();


        /// <summary>
        /// DateTime.Now is captured when the type initializes, not when a test starts. Until
        /// reassigned, both values equal that initialization moment in local time.
        /// </summary>
        public static DateTime TestStartTime = DateTime.Now;
        public static DateTime TestStopTime = DateTime.Now;

        public static List<string> Eye_All_CrossPoints = new List<string>();
        static int Delay = 100;


        /// <summary>
        /// Like TestStartTime, these hold the type-initialization time until a caller assigns them.
        /// </summary>
        public static DateTime executionStartTime = DateTime.Now;
        public static DateTime executionStopTime = DateTime.Now;

        public static int EYE_DIAG_WIDTH = 600;
        public static int EYE_DIAG_HEIGHT = 400;

        //All Testcases which have registered to Execution.
        public static List<TestCaseDetails> AllSelectedTestCases = new List<TestCaseDetails>();


        public static List<TestCaseDetails> SelectedTestCaseList = new List<TestCaseDetails>();


        #region [QI 1.24]
        /// <summary>
        /// Each list is its own instance and starts empty. Filling one version's list leaves the
        /// others untouched.
        /// </summary>
        public static List<TestCaseDetails> TestCaseListv124 = new List<TestCaseDetails>();
        public static List<TestCaseDetails> TestCaseListv1_3 = new List<TestCaseDetails>();
        public static List<TestCaseDetails> TestCaseListv1_3_3 = new List<TestCaseDetails>();
        public static List<TestCaseDetails> TestCaseListPpdev1_1 = new List<TestCaseDetails>();
        public static List<TestCaseDetails> TestCaseListPpdev2_0 = new List<TestCaseDetails>();
        public static List<TestCaseDetails> TestCaseListTechDevelopments = new List<TestCaseDetails>();
        public static List<TestCaseDetails> TestCaseListMPP = new List<TestCaseDetails>();
        public static List<TestCaseDetails> TestCaseListV200 = new List<TestCaseDetails>();

        public static List<TestCaseDetails> TestCaseListV20 = new List<TestCaseDetails>();
        public static List<TestCaseDetails> TestCaseListV22 = new List<TestCaseDetails>();
        public static List<TestCaseDetails> TestCaseListV21 = new List<TestCaseDetails>();
        /// <summary>
        /// Holds WaveformCaptureTest until a caller assigns another value.
        /// </summary>
        public static ComplianceTestEnum PresentExecuTestEnum = ComplianceTestEnum.WaveformCaptureTest;



        public static List<string> debugLog_TestStartTime = new List<string>();


        #endregion

        /// <summary>
        /// Both dictionaries start empty. Reading a QIAppMode that was never added through the
        /// indexer throws KeyNotFoundException, so lookups before population need TryGetValue or
        /// ContainsKey.
        /// </summary>
        public static Dictionary<QIAppMode, List<TestCaseDetails>> AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>();

        public static Dictionary<QIAppMode, List<TestCaseDetails>> AllAvailableTestList = new Dictionary<QIAppMode, List<TestCaseDetails>>() { };
         
        public static TestResultSummaryModel TestResultSummary = new TestResultSummaryModel();
        public static TestExecutedDataBackup TestResultsBackUpData = new TestExecutedDataBackup();
        public static bool IsThermomuxEnableReq = true;
        public static bool isTestConfigExecution = false;
        public static bool IsProjFileloaded = false;
        public static string TestBackUpDataPath = "";
        public static bool clearTestResultsForLoadTrace = false;
        public static string JsonReportName = "";
        public static string offlineFileName = "";
        public static string OfflineValidationStatus = "";

        public static bool isESDFSignatureVerified = false;
        public static bool isWPCESDFLoaded = false;
        public static string LoadedESDFData = string.Empty;
        public static string SignedESDFFilePath = string.Empty;
        public static PotentialPower potentialPower = PotentialPower.NONE;
        public static double PotentialPowerValue = 5;
        public static double NegotiablePowerValue = 0.0;

        /// <summary>
        /// Starts empty rather than null, so Count is 0 before any bytes are added.
        /// </summary>
        public static List<byte> NonceData = new List<byte>();

        public static List<uint> PRMCcode = new List<uint>();
        public static List<uint> PTMCcode = new List<uint>();
        public static uint BdiValue = 808530483;
        public static TransmitterType transmitterType = TransmitterType.BpNPb;

        /// <summary>
        /// Unlike most lists here, these two start as null and must be checked before use.
        /// </summary>
        public static TestCaseDetails TestObj_Waveform = null;
        public static List<TestCaseDetails> TestObj_Waveform_Lst = null;
        public static ReportImage reportImage = new ReportImage();

        public static CoilType PrevCoilType = CoilType.None;
        /// <summary>
        /// Starts with every listed coil type mapped to false. CoilType.None and any other unlisted
        /// value are absent, so the indexer throws KeyNotFoundException for them unless they are
        /// added first.
        /// </summary>
        public static Dictionary<CoilType, bool> PopUpRequired = new Dictionary<CoilType, bool>()
        {
            { CoilType.PtuFoDCoil, false },
            { CoilType.PtuOtpCoil, false },
            { CoilType.PrmCheck, false },
            { CoilType.PtmCheck, false },
            { CoilType.CommonCoil, false },
            { CoilType.BpKpCar, false },
            { CoilType.BpKpOpCoil, false },
            { CoilType.NonBpKpType3, false },
            { CoilType.NonBpKpType7, false },
            { CoilType.NonBpKpType8, false },
            { CoilType.NonBpKpGtRestTest, false },
            { CoilType.NonBpKpGtExcersiser, false },
            { CoilType.NonBpKpType3_MPP, false },
            { CoilType.NonBpKpType4_MPP, false },
            { CoilType.StandardNonBpKpPtuOtp, false },
            { CoilType.AutomotiveNonBpKpPtu, false },
            { CoilType.StandardNonBpKpPtuOtpGa, false },
            { CoilType.AutomotiveNonBpKpPtuGa, false },
            { CoilType.StandardNonBpKpPtuOtpMpp, false },
            { CoilType.AutomotiveNonBpKpPtuMpp, false },
            { CoilType.AmbientTechDevPtu,false },
            { CoilType.StandardPpdePtu,false},
            { CoilType.AutomotivePpdePtu,false},
            { CoilType.StandardPpdePtuMpp,false},
            { CoilType.AutomotivePpdePtuMpp,false},
            { CoilType.PpdeAutomotiveMHrp,false},
        };

        /// <summary>
        /// The fully qualified name selects the FirmwareProgressBar type from the Models namespace.
        /// One instance is shared by all callers.
        /// </summary>
        public static QiDataResultsModel.Models.FirmwareProgressBar fWProgBar =
            new QiDataResultsModel.Models.FirmwareProgressBar();

        /// <summary>
        /// No initializer, so both start null until a caller assigns sorted lists.
        /// </summary>
        public static List<TestCaseDetails> sortedTestcasesWrtCoil;
        public static List<TestCaseDetails> sortedTestcasesWrtPosition;
        public static string PrevPosition = "";
        public static string PreviousreportPath = "";
        public static string Spinner = "";
        public static int PrevRun = 1;
        /// <summary>
        /// Enum.GetNames returns the member names ordered by their underlying values. readonly only
        /// stops the field from being reassigned, and the list contents can still be changed.
        /// </summary>
        public static readonly List<string> allComplianceTests = Enum.GetNames(typeof(ComplianceTestEnum)).ToList();

        /// <summary>
        /// Membership checks with List.Contains use ordinal, case-sensitive string comparison and
        /// scan linearly. A name differing only in case, such as "load_step", is not matched.
        /// </summary>
        public static readonly List<string> mppTprSplTestCases = new List<string>{
            "MPP_FullMode_DP1_V3" ,
            "MPP_FullMode_DP2_V3",
            "K_Estimation_V3",
            "Guaranteed_Load_Power_0_0_V3",
            "Guaranteed_Load_Power_2_2_V3",
            "Guaranteed_Load_Power_5W_4_3_V3",
            "FOD_Throttling_or_Power_disconnection_test_0_0_V3",
            "FOD_Throttling_or_Power_disconnection_test_2_2_V3",
            "K_Estimation_V3",
            "Load_Step",
            "Load_Dump",
            "RestrictedtoFullMode_withoutInterupt",
            "RestrictedtoFullMode_withInterupt",
            "Cloaking"
        };

        /// <summary>
        /// Holds a single name, so Contains matches only the exact string "MPP_FullMode".
        /// </summary>
        public static readonly List<string> mppTptSplTestCases = new List<string> { "MPP_FullMode" };

        /// <summary>
        /// Lists the proprietary message types as values. UiPropToMsgTypeMap below maps UI
        /// description strings back to these types.
        /// </summary>
        public static readonly List<MsgType> allPropMsgTypes = new List<MsgType>
        {
            MsgType.Prop1,
            MsgType.Prop2,
            MsgType.Proprietary_0x38,
            MsgType.Proprietary_0x48,
            MsgType.Proprietary_0x58,
            MsgType.Prop6_7,
            MsgType.Proprietary_0x84,
            MsgType.Proprietary_0x8F,
            MsgType.Prop10,
            MsgType.Prop11,
            MsgType.Prop_8_4,
            MsgType.Prop_AD,
            MsgType.Prop_C4,
            MsgType.Prop_E2
        };

        /// <summary>
        /// Keys come from GetEnumDescription. The collection initializer calls Add, so two members
        /// returning the same description would throw ArgumentException during type initialization
        /// and make CommonHelper unusable.
        /// </summary>
        public static readonly Dictionary<string, MsgType> UiPropToMsgTypeMap = new Dictionary<string, MsgType>
        {
            { MsgType.Prop1.GetEnumDescription(), MsgType.Prop1 },
            { MsgType.Prop2.GetEnumDescription(), MsgType.Prop2 },
            { MsgType.Proprietary_0x38.GetEnumDescription(), MsgType.Proprietary_0x38 },
            { MsgType.Proprietary_0x48.GetEnumDescription(), MsgType.Proprietary_0x48 },
            { MsgType.Proprietary_0x58.GetEnumDescription(), MsgType.Proprietary_0x58 },
            { MsgType.Prop6_7.GetEnumDescription(), MsgType.Prop6_7 },
            { MsgType.Proprietary_0x84.GetEnumDescription(), MsgType.Proprietary_0x84 },
            { MsgType.Proprietary_0x8F.GetEnumDescription(), MsgType.Proprietary_0x8F },
            { MsgType.Prop10.GetEnumDescription(), MsgType.Prop10 },
            { MsgType.Prop11.GetEnumDescription(), MsgType.Prop11 },
            { MsgType.Prop_AD.GetEnumDescription(), MsgType.Prop_AD },
            { MsgType.Prop_C4.GetEnumDescription(), MsgType.Prop_C4 },
            { MsgType.Prop_E2.GetEnumDescription(), MsgType.Prop_E2 }
        };


        /// <summary>
        /// Each entry pairs the description key with the packet-type byte written in the member
        /// name and the MsgType itself. For example, Proprietary_0x3F maps to byte 0x3f (63). Keys
        /// must be distinct for the same reason as in UiPropToMsgTypeMap.
        /// </summary>
        public static readonly Dictionary<string, (byte pktType, MsgType msgType)> CompleteGRQPropMap = 
            new Dictionary<string, (byte pktType, MsgType msgType)>
        {
            { MsgType.Proprietary_0x1E.GetEnumDescription(), (0x1e, MsgType.Proprietary_0x1E) },
            { MsgType.Proprietary_0x1F.GetEnumDescription(), (0x1f, MsgType.Proprietary_0x1F) },
            { MsgType.Proprietary_0x2E.GetEnumDescription(), (0x2e, MsgType.Proprietary_0x2E) },
            { MsgType.Proprietary_0x2F.GetEnumDescription(), (0x2f, MsgType.Proprietary_0x2F) },
            { MsgType.Proprietary_0x3F.GetEnumDescription(), (0x3f, MsgType.Proprietary_0x3F) },
            { MsgType.Proprietary_0x4F.GetEnumDescription(), (0x4f, MsgType.Proprietary_0x4F) },
            { MsgType.Proprietary_0x5F.GetEnumDescription(), (0x5f, MsgType.Proprietary_0x5F) },
            { MsgType.Proprietary_0x6F.GetEnumDescription(), (0x6f, MsgType.Proprietary_0x6F) },
            { MsgType.Proprietary_0x7F.GetEnumDescription(), (0x7f, MsgType.Proprietary_0x7F) },
            { MsgType.Proprietary_0x8F.GetEnumDescription(), (0x8f, MsgType.Proprietary_0x8F) }
        };

        /// <summary>
        /// Like the message lists that follow, this is a readonly reference to a mutable List.
        /// Contains checks on it are linear scans.
        /// </summary>
        public static readonly List<MsgType> allReservedMessageList = new List<MsgType>
        {
           MsgType.ReservedPacket_E4,
           MsgType.ReservedPacket_E5,
           MsgType.ReservedPacket_E6,
           MsgType.ReservedPacket_E7,
           MsgType.ReservedPacket_E8,
           MsgType.ReservedPacket_E9,
           MsgType.ReservedPacket_EA,
           MsgType.ReservedPacket_EB,
           MsgType.ReservedPacket_FC_ReservedInstanceSetupRsp,
           MsgType.ReservedPacket_FD,
           MsgType.ReservedPacket_EE,
           MsgType.ReservedPacket_EF,
           MsgType.ReservedPacket_F0,
           MsgType.ReservedPacket_F1,
           MsgType.ReservedPacket_F2,
           MsgType.Reserved_1A,
           MsgType.Reserved_1B,
           MsgType.Reserved_1C,
           MsgType.Reserved_1D,
           MsgType.Reserved_1E,
           MsgType.Reserved_1F,
        };

        /// <summary>
        /// Holds the ADT mode request, response and error-report types together with the Prop6,
        /// Prop7 and PTU FOD types.
        /// </summary>
        public static readonly List<MsgType> allADTpackets= new List<MsgType>
        {
            MsgType.ADT_Mode0_Req,
            MsgType.ADT_Mode0_Rsp,
            MsgType.ADT_Mode1_Req,
            MsgType.ADT_Mode1_Rsp,
            MsgType.ADT_Mode2_Req,
            MsgType.ADT_Mode2_Rsp,
            MsgType.ADT_Mode3_Req,
            MsgType.ADT_Mode3_Rsp,
            MsgType.ADT_Mode4_Req,
            MsgType.ADT_Mode4_Rsp,
            MsgType.ADT_Mode5_Req,
            MsgType.ADT_Mode5_Rsp,
            MsgType.ADT_Mode6_Error_Rpt,
            MsgType.ADT_Mode7_Error_Rpt,
            MsgType.Prop7_Rsp,
            MsgType.Prop6_Req,
            MsgType.PTU_FOD_REQ,
            MsgType.PTU_FOD_Rsp
        };
        /// <summary>
        /// Pairs a request and a response for each S_ADT mode from 0 through 5, twelve entries in
        /// all.
        /// </summary>
        public static readonly List<MsgType> allSADTPackets = new List<MsgType>
        {
            MsgType.S_ADT_Mode0_Req,
            MsgType.S_ADT_Mode0_Rsp,
            MsgType.S_ADT_Mode1_Req,
            MsgType.S_ADT_Mode1_Rsp,
            MsgType.S_ADT_Mode2_Req,
            MsgType.S_ADT_Mode2_Rsp,
            MsgType.S_ADT_Mode3_Req,
            MsgType.S_ADT_Mode3_Rsp,
            MsgType.S_ADT_Mode4_Req,
            MsgType.S_ADT_Mode4_Rsp,
            MsgType.S_ADT_Mode5_Req,
            MsgType.S_ADT_Mode5_Rsp
        };

        /// <summary>
        /// Groups the error-report message types so a single Contains call can classify a message
        /// as an error report.
        /// </summary>
        public static readonly List<MsgType> ErrorMessages = new List<MsgType>
        {
           MsgType.Prop_BB_RECTIFIER_CTRL_ERR_RPT,
           MsgType.Prop_BF_RECTIFIER_CTRL_ERR_RPT,
           MsgType.ADT_Mode6_ERR_RPT_TO_TX,
           MsgType.ADT_Mode7_ERR_RPT_TO_TX,
           MsgType.REV_ERR_RPT_TO_TX,
           MsgType.FOD_THROTTLE_TIME_EXPIRED_ERR_RPT,
           MsgType.PRU_CTRL_ERR_RPT_TO_TX
        };

        /// <summary>
        /// Unlike allComplianceTests this field is not readonly, so a caller can replace the whole
        /// list.
        /// </summary>
        public static List<string> allQiAppmodes = Enum.GetNames(typeof(QIAppMode)).ToList();

        #region New Telemetry Handling
        /// <summary>
        /// Uses the default ordinal, case-sensitive string comparer, and Add on an existing name
        /// returns false instead of adding a second entry.
        /// </summary>
        public static HashSet<string> testNotRequiredSet = new HashSet<string>();
        public static bool IsInformationModeCountUpdateRequired;
        #endregion

        #endregion

        public static List<TestCaseDetails> queryedTestList = new List<TestCaseDetails>();


        /// <summary>
        /// Obtained once, at type initialization, and shared through this field by every caller.
        /// </summary>
        public static QIAPIEngine objHelperComm = QIAPIEngine.GetQIAPIEngine();

        public static string ReplaceTestName = "";

        /// <summary>
        /// A custom .NET format string: 'T' is a literal, fff gives milliseconds, and zzz gives the
        /// signed hours:minutes UTC offset such as +05:30.
        /// </summary>
        public static string RFC3339Format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";

        #region Helper Methods

        /// <summary>
        /// The members carry no explicit values, so they number from 0: FSK_Error is 0, ACK is 1,
        /// and so on up to ATN at 5.
        /// </summary>
        public enum PacketMnemonicNAType
        {
            FSK_Error,
            ACK,
            NAK,
            ND,
            MPP_ACK,
            ATN
        }

        /// <summary>
        /// A HashSet gives constant-time membership checks. Being private, it is reachable only
        /// from CommonHelper's own members.
        /// </summary>
        private static readonly HashSet<MsgType> ParamBasedMsgTypes = new HashSet<MsgType>()
        {
            MsgType.S_ADT_ParamBased,
            MsgType.AckParamBased,
            MsgType.AlertParamBased,
            MsgType.RecmdFomtParamBased,
            MsgType.Prop7_Req,
            MsgType.MPP_ACK,
            MsgType.Prop_FC
        };
        /// <summary>
        /// Description attributes hold the display text. Mode 3 has no member, so casting 3 yields
        /// an unnamed value.
        /// </summary>
        public enum RP_Mode
        {
            [Description("EN-Mode 0")]
            Mode_0 = 0,
            [Description("EN-Mode 1")]
            Mode_1 = 1,
            [Description("EN-Mode 2")]
            Mode_2 = 2,
            [Description("EN-Mode 4")]
            Mode_4 = 4,
            /// <summary>
            /// -1 lies outside the numbered modes, so it cannot collide with any of them.
            /// </summary>
            [Description("Disabled")]
            Disbaled =-1,
            /// <summary>
            /// NONE shares the underlying value 0 with Mode_0. The two compare equal, and casting 0
            /// gives a value equal to both.
            /// </summary>
            NONE =0
        };
        #endregion
    }
    /// <summary>
    /// Each instance records one set of paths, test details and test information. Every field
    /// starts non-null, so readers see empty strings and fresh objects rather than null until a
    /// caller assigns them.
    /// </summary>
    public class ResultsKeeperInfo
    {
        public string updatedPath = "";
        public TestCaseDetails updatedTestCaseDetails = new TestCaseDetails();

        public string currentFilePath = "";

        public string individualTestFolderPath = "";

        public Testinformation QiTestinfo = new Testinformation();
    }
}
