/*
 * Holds fixed values and lookup lists shared by the MPP test code: timeouts and delays, numeric
 * limits, expected message-field sets, packet-type lists, and several lists of ComplianceTestEnum
 * cases that mark which tests need or skip a given step. Every member is static, so callers read
 * it through the class name and never need an instance. The const members are fixed when callers
 * are compiled. The static fields, including every list, are ordinary mutable fields that any code
 * in the process can change, and every later reader then sees the change. Several case lists
 * overlap, so adding or removing a test case means checking each list in turn.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development
{
    /// <summary>
    /// Only static members are declared, and C# lets static members be reached only through the
    /// type name, so an instance made with the public constructor carries no state and affects
    /// nothing.
    /// </summary>
    public class Constants_MPP_TPT
    {
        /// <summary>
        /// The empty constructor adds nothing; no member depends on an instance having been created
        /// first.
        /// </summary>
        public Constants_MPP_TPT() { }

        /// <summary>
        /// Declared static rather than const, so 720 can be reassigned at run time, and the new
        /// value is seen by every reader after the change; 720 seconds is 12 minutes.
        /// </summary>
        public static int TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC = 720;


        /// <summary>
        /// A const double is copied into each caller at compile time, so changing 12.6 here reaches
        /// other assemblies only after they are rebuilt, and unlike the static fields it cannot be
        /// changed at run time.
        /// </summary>
        public const double RE_PING_DELAY_IN_SEC = 12.6;
        /// <summary>
        /// Plain integer 1; a comparison against it matches only that exact subtest number.
        /// </summary>
        public const int MPP_TEST_SUBTEST_1 = 1;
        /// <summary>
        /// The two frequency labels are plain text, so matching against them under default string
        /// equality needs exactly these spellings, including case.
        /// </summary>
        public const string _128kHz = "128kHz";
        public const string _360kHz = "360kHz";
        /// <summary>
        /// As a const string, every reference yields identical wording, so editing it here changes
        /// the text wherever it is reported once callers are rebuilt.
        /// </summary>
        public const string FailureMsg_EmptyValidationHelper = "Could not capture complete messages, Verify the setup and rerun";
        /// <summary>
        /// Holds 220, the same number as MagEyeAmplitude_P1_P2, but the two are separate constants,
        /// so changing one leaves the other at 220.
        /// </summary>
        public const double mag_amplitude_difference_194 = 220;
        /// <summary>
        /// Independent of mag_amplitude_difference_194; the two difference limits, 300 and 220, are
        /// not derived from each other.
        /// </summary>
        public const double EyeAmplitudeDifference = 300;
        /// <summary>
        /// The P1_P2 and P3_P4 limits come in pairs, with magnitude eye amplitude 220 against 160
        /// and magnitude SNR 19 against 16, so the P1_P2 value is the larger in each pair.
        /// </summary>
        public const double MagEyeAmplitude_P1_P2 = 220;
        public const double MagEyeAmplitude_P3_P4 = 160;
        /// <summary>
        /// The phase limits each have a single value, with no P1_P2 and P3_P4 split like the
        /// magnitude limits.
        /// </summary>
        public const double PhaseEyeAmplitude = 3;
        public const double PhaseSNR = 17;
        /// <summary>
        /// Together with the upper value this gives a window of 1920 to 2080, which is 2000 plus or
        /// minus 80, or plus or minus 4 percent of its midpoint; the names do not state a unit.
        /// </summary>
        public const double lower_clock_frequency = 1920;
        public const double upper_clock_frequency = 2080;
        /// <summary>
        /// At 13 this is lower than both MagSNR_P1_P2 (19) and MagSNR_P3_P4 (16), and it is set on
        /// its own rather than derived from either.
        /// </summary>
        public const double mag_SNR_194 = 13;
        public const double MagSNR_P1_P2 = 19;
        public const double MagSNR_P3_P4 = 16;
        /// <summary>
        /// Twelve message types in interleaved order, each base type followed by its _1 form
        /// (SADT0, SADT0_1, SADT1, and so on). The list is exactly the union of the two half-lists
        /// below: element k of the even list sits at index 2k, and element k of the odd list at
        /// index 2k+1. A new SADT type therefore belongs both here and in the matching half-list to
        /// keep the three consistent.
        /// </summary>
        public static List<MsgType> SADTMessagesList = new List<MsgType> { MsgType.SADT0, MsgType.SADT0_1, MsgType.SADT1, MsgType.SADT1_1, MsgType.SADT2, MsgType.SADT2_1, MsgType.SADT3, MsgType.SADT3_1, MsgType.SADT4, 
                                                                                MsgType.SADT4_1, MsgType.SADT5, MsgType.SADT5_1 };

        /// <summary>
        /// The six base types SADT0 to SADT5, found at indices 0, 2, 4, 6, 8 and 10 of
        /// SADTMessagesList.
        /// </summary>
        public static List<MsgType> SADTEvenMessagesList = new List<MsgType> { MsgType.SADT0, MsgType.SADT1, MsgType.SADT2, MsgType.SADT3, MsgType.SADT4, MsgType.SADT5 };
        /// <summary>
        /// The six _1 variants, found at indices 1, 3, 5, 7, 9 and 11 of SADTMessagesList; position
        /// k here pairs with position k of the even list, SADTk with SADTk_1.
        /// </summary>
        public static List<MsgType> SADTOddMessagesList = new List<MsgType> { MsgType.SADT0_1, MsgType.SADT1_1, MsgType.SADT2_1, MsgType.SADT3_1, MsgType.SADT4_1, MsgType.SADT5_1 };

        //MPP

        public static List<QIMsgElement> SADCAuthOpenExpMsgEle = new List<QIMsgElement>()
        {
            new QIMsgElement(MsgDecodedEnum.T_PING_RESPONSE ,    1                                                ,  1 , "", ByteInd.B2, "[3:0]"),
            new QIMsgElement(MsgDecodedEnum.AUTHENTICATION_STATUS    , 4,                            4 , "", ByteInd.B1, "[2:0]"),
        };

        /// <summary>
        /// Same shape as the list above it: the T_PING_RESPONSE element with 1 on ByteInd.B2 and
        /// [3:0] is shared, and only the AUTHENTICATION_STATUS value differs, 3 here against 4 in
        /// SADCAuthOpenExpMsgEle. In every element of these expected-message lists the two numeric
        /// arguments are equal and the string argument before the ByteInd is empty.
        /// </summary>
        public static List<QIMsgElement> SADCAuthCloseCompDataExpMsgEle = new List<QIMsgElement>()
        {
            new QIMsgElement(MsgDecodedEnum.T_PING_RESPONSE ,    1                                                ,  1 , "", ByteInd.B2, "[3:0]"),
            new QIMsgElement(MsgDecodedEnum.AUTHENTICATION_STATUS    , 3,                            3 , "", ByteInd.B1, "[2:0]"),
        };
        /// <summary>
        /// The four SDSR lists share the T_PING_RESPONSE element and differ only in the
        /// AUTH_CHALLENGE_RESPONSE_PGSR0 value on ByteInd.B3 with field [1:0]: 0 here, 3 for
        /// ERR_CRC, 1 for Unexpected and 2 for ErroBusy. Between them they use each value from 0 to
        /// 3 once.
        /// </summary>
        public static List<QIMsgElement> SDSRAuthACKExpMsgEle = new List<QIMsgElement>()
        {
            new QIMsgElement(MsgDecodedEnum.T_PING_RESPONSE ,    1                                                ,1 , "", ByteInd.B2, "[3:0]"),
            new QIMsgElement(MsgDecodedEnum.AUTH_CHALLENGE_RESPONSE_PGSR0    , 0,                          0 , "", ByteInd.B3, "[1:0]"),
        };

        /// <summary>
        /// Expects 3 in the PGSR0 field; the four SDSR values must stay distinct, or two of these
        /// expectations could no longer be told apart.
        /// </summary>
        public static List<QIMsgElement> SDSRAuthERR_CRCExpMsgEle = new List<QIMsgElement>()
        {
            new QIMsgElement(MsgDecodedEnum.T_PING_RESPONSE ,    1                                                ,1 , "", ByteInd.B2, "[3:0]"),
            new QIMsgElement(MsgDecodedEnum.AUTH_CHALLENGE_RESPONSE_PGSR0    , 3,                      3 , "", ByteInd.B3, "[1:0]"),
        };

        /// <summary>
        /// Expects 1 in the PGSR0 field, with the same byte and field as its three siblings.
        /// </summary>
        public static List<QIMsgElement> SDSRAuthUnexpectedExpMsgEle = new List<QIMsgElement>()
        {
            new QIMsgElement(MsgDecodedEnum.T_PING_RESPONSE ,    1                                                ,1 , "", ByteInd.B2, "[3:0]"),
            new QIMsgElement(MsgDecodedEnum.AUTH_CHALLENGE_RESPONSE_PGSR0    , 1,                        1 , "", ByteInd.B3, "[1:0]"),
        };

        /// <summary>
        /// Expects 2 in the PGSR0 field, with the same byte and field as its three siblings.
        /// </summary>
        public static List<QIMsgElement> SDSRAuthErroBusyExpMsgEle = new List<QIMsgElement>()
        {
            new QIMsgElement(MsgDecodedEnum.T_PING_RESPONSE ,    1                                                ,1 , "", ByteInd.B2, "[3:0]"),
            new QIMsgElement(MsgDecodedEnum.AUTH_CHALLENGE_RESPONSE_PGSR0    , 2,                       2 , "", ByteInd.B3, "[1:0]"),
        };

        //MPP
        public static List<MsgType> neg_allowed_packets = new List<MsgType> { MsgType.Ping, MsgType.CDPX_RESPONSE, MsgType.SADT_RESPONSE, MsgType.ACCESS_RESPONSE, MsgType.SDSR_RESPONSE, MsgType.SACA_RESPONSE, MsgType.XCE_RESPONSE };

        /// <summary>
        /// Holds only T_STAR, T_PING_RESPONSE_PGSR1 and Identification; none of the types in
        /// neg_allowed_packets appear here.
        /// </summary>
        public static List<MsgType> PTphasePkts = new List<MsgType> { MsgType.T_STAR, MsgType.T_PING_RESPONSE_PGSR1, MsgType.Identification };

        /// <summary>
        /// Group names are plain strings. The last, MPP_PRX_PHY_ASK_MOD, is also the leading text
        /// of the first two, so a prefix or substring match against it would accept all three,
        /// while an equality match accepts only itself.
        /// </summary>
        public static List<String> MppTestGroups = new List<String> { "MPP_PRX_PHY_ASK_MOD_L1", "MPP_PRX_PHY_ASK_MOD_L2", "MPP_PRX_PHY_ASK_MOD" };

        /// <summary>
        /// Seventy-six cases in runs of ascending suffix: _1314 to _1341, _1352 to _1371, _1438,
        /// then _1440 to _1456 and _1504 to _1513. Its first 66 entries, up to _1456, also open
        /// IsExternalLoadReq, but the ten ASK_MOD_L3 cases ending _1504 to _1513 do not appear
        /// there. No member named here appears in any of the three not-applicable lists below.
        /// </summary>
        public static List<ComplianceTestEnum> isNegLoadCheckReqCase = new List<ComplianceTestEnum> {
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_1314,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T1_1315,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T4_1316,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T5_1317,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T7_1318,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_EXT_LOAD_1319,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_1320,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T1_1321,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T4_1322,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T5_1323,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T7_1324,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_PROGRESSIVE_Power_Reduction_T1_T2_1325,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_PROGRESSIVE_Power_Reduction_T4_T5_1326,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_PROGRESSIVE_Power_Reduction_T6_T7_1327,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_FOD1_1328,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_FOD2_1329,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_FOD3_1330,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_Power_Reduction_Threshold_1331,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_Shutdown_Threshold_1332,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_Shutdown_Threshold_STOP_FREQ_1333,
            ComplianceTestEnum.TdCase_MPP_11_2_3_1_PRX_OCP_Foreign_Object_Detection_1334,
            ComplianceTestEnum.TdCase_MPP_11_2_3_2_PRX_OCP_Precise_Mode_1335,
            ComplianceTestEnum.TdCase_MPP_11_2_3_5_PRX_OCP_BM3_exception_1336,
            ComplianceTestEnum.TdCase_MPP_11_2_3_6_PRX_OCP_BM2_exception_1337,
            ComplianceTestEnum.TdCase_MPP_11_2_3_7_PRX_OCP_SS3_exception_1338,
            ComplianceTestEnum.TdCase_MPP_11_2_3_9_PRX_OCP_SS2_exception_1339,
            ComplianceTestEnum.TdCase_MPP_PRX_OCP_EXT_MIN_1340,
            ComplianceTestEnum.TdCase_MPP_11_2_4_1_PRX_OVP_FOD_1341,
            ComplianceTestEnum.TdCase_MPP_18_00_PRX_ASK_MODULATION_TESTING_STMP_L2_Caps_1352,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD__S030_I002_SMP_1353,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_S030_I002_L1_SMP_1354,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD__S030_I004_SMP_1355,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_S030_I004_L1_SMP_1356,
            ComplianceTestEnum.TdCase_MPP_18_03_PRX_STMP_L3_CAPS_1357,
            ComplianceTestEnum.TdCase_MPP_18_05_DEPTH_MODULATION_POWEROFF_END_1358,
            ComplianceTestEnum.TdCase_MPP_DEPTH_MODULATION_S030_I002_L1_1359,
            ComplianceTestEnum.TdCase_MPP_Test_Case_DEPTH_MODULATION_TIMING_S030_I002_L1_SMP_1360,
            ComplianceTestEnum.TdCase_MPP_18_07_AMPLITUDE_MODULATION_S030_I003_END_1361,
            ComplianceTestEnum.TdCase_MPP_AMPLITUDE_MODULATION_S030_I003_SMP_1362,
            ComplianceTestEnum.TdCase_MPP_Test_Case_SMP_18_08_DEPTH_MODULATION_TIMING_S030_I003_1363,
            ComplianceTestEnum.TdCase_MPP_18_08_DEPTH_MODULATION_TIMING_S030_I003_END_1364,
            ComplianceTestEnum.TdCase_MPP_21_00_PRX_ASK_MODULATION_TESTING_Implicit_Caps_1365,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD__S030_I005_SMP_1366,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_S030_I005_SMP_1367,
            ComplianceTestEnum.TdCase_MPP_21_03_PRX_STMP_IMPLICIT_CAPS_1368,
            ComplianceTestEnum.TdCase_MPP_21_05_DEPTH_MODULATION_POWEROFF_1369,
            ComplianceTestEnum.TdCase_MPP_21_06_PRX_DEPTH_MODULATION_TIMING_IMPLICIT_CAPS_1370,
            ComplianceTestEnum.TdCase_MPP_21_08_AMPLITUDE_MODULATION_S030_I008_SMP_1371,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I008_SMP_1438,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I008_SMP_1440,
            ComplianceTestEnum.TdCase_MPP_22_00_PRX_ASK_MODULATION_TESTING_Explicit_Caps_1441,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD__S030_I010_SMP_1442,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_S030_I010_SMP_1443,
            ComplianceTestEnum.TdCase_MPP_22_03_PRX_STMP_EXPLICIT_CAPS_L3_1444,
            ComplianceTestEnum.TdCase_MPP_22_05_DEPTH_MODULATION_POWEROFF_START_1445,
            ComplianceTestEnum.TdCase_MPP_22_06_DEPTH_TIMING_S030_I009_1446,
            ComplianceTestEnum.TdCase_MPP_22_08_AMPLITUDE_MODULATION_S030_I010_1447,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I010_SMP_1448,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I010_SMP_1449,
            ComplianceTestEnum.Test_Case_MPP_22_09_DEPTH_MODULATION_TIMING_S030_I010_1450,
            ComplianceTestEnum.TdCase_MPP_Test_Case_SMP_18_09_DEPTH_MODULATION_TIMING_S030_I005_1451,
            ComplianceTestEnum.TdCase_MPP_18_09_DEPTH_MODULATION_TIMING_S030_I005_START_1452,
            ComplianceTestEnum.TdCase_MPP_18_11_AMPLITUDE_MODULATION_S030_I006_START_1453,
            ComplianceTestEnum.TdCase_MPP_18_11_AMPLITUDE_MODULATION_S030_I006_SMP_1454,
            ComplianceTestEnum.TdCase_MPP_Test_Case_SMP_18_12_DEPTH_MODULATION_TIMING_S030_I006_1455,
            ComplianceTestEnum.TdCase_MPP_18_12_DEPTH_MODULATION_TIMING_S030_I006_START_1456,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I003_SMP_1504,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I003_SMP_1505,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I004_SMP_1506,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I004_SMP_1507,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I005_SMP_1508,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I005_SMP_1509,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I006_SMP_1510,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I006_SMP_1511,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I009_SMP_1512,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I009_SMP_1513
        };


        /// <summary>
        /// Twenty-one cases, every one of which also appears in
        /// CasesNotApplicableforNegLoadMaxCheck. That list holds five more: _1342, _1343, _1372,
        /// _1374 and _1376.
        /// </summary>
        public static List<ComplianceTestEnum> CasesNotApplicableforDeviceIDPkt = new List<ComplianceTestEnum> {

            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_1308,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T1_1309,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T4_1310,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T5_1311,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T7_1312,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_EXT_LOAD_1313,
            ComplianceTestEnum.TdCase_MPP_11_2_3_9_PRX_OCP_SS2_exception_1344,
            ComplianceTestEnum.TdCase_MPP_11_2_3_10_PRX_OCP_MP_FD_1345,
            ComplianceTestEnum.TdCase_MPP_11_2_3_11_PRX_OCP_MP_PM_1346,
            ComplianceTestEnum.TdCase_MPP_11_2_4_2_PRX_OVP_EXT_LOAD_1347,
            ComplianceTestEnum.TdCase_MPP_18_12_DEPTH_MODULATION_TIMING_S030_I006_START_1373,
            ComplianceTestEnum.TdCase_MPP_18_16_1_INTEGRATED_MPP_PRX_LPPTE_pre_charge_to_Power_Transfer_MP_TE_1375,
            ComplianceTestEnum.TdCase_MPP_21_06_PRX_DEPTH_MODULATION_TIMING_IMPLICIT_CAPS_1379,
            ComplianceTestEnum.TdCase_MPP_21_08_AMPLITUDE_MODULATION_S030_I008_SMP_1381,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I008_SMP_1382,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I008_SMP_1383,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I003_SMP_1433,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I003_SMP_1434,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I004_SMP_1435,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I004_SMP_1436,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I005_SMP_1437
        };

        /// <summary>
        /// The same test names recur with different suffixes, such as OCP_MP_FD with _1342 and
        /// _1345 and OCP_MP_PM with _1343 and _1346. Each suffix is a separate enum member, so both
        /// must be listed to cover both. The out-of-order entries, _1343 before _1342, make no
        /// difference to a List.Contains test.
        /// </summary>
        public static List<ComplianceTestEnum> CasesNotApplicableforNegLoadMaxCheck = new List<ComplianceTestEnum> {

            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_1308,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T1_1309,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T4_1310,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T5_1311,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T7_1312,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_EXT_LOAD_1313,
            ComplianceTestEnum.TdCase_MPP_11_2_3_11_PRX_OCP_MP_PM_1343,
            ComplianceTestEnum.TdCase_MPP_11_2_3_10_PRX_OCP_MP_FD_1342,
            ComplianceTestEnum.TdCase_MPP_11_2_3_9_PRX_OCP_SS2_exception_1344,
            ComplianceTestEnum.TdCase_MPP_11_2_3_10_PRX_OCP_MP_FD_1345,
            ComplianceTestEnum.TdCase_MPP_11_2_3_11_PRX_OCP_MP_PM_1346,
            ComplianceTestEnum.TdCase_MPP_11_2_4_2_PRX_OVP_EXT_LOAD_1347,
            ComplianceTestEnum.TdCase_MPP_18_11_AMPLITUDE_MODULATION_S030_I006_SMP_1372,
            ComplianceTestEnum.TdCase_MPP_18_12_DEPTH_MODULATION_TIMING_S030_I006_START_1373,
            ComplianceTestEnum.TdCase_MPP_Test_Case_SMP_18_12_DEPTH_MODULATION_TIMING_S030_I006_1374,
            ComplianceTestEnum.TdCase_MPP_18_16_1_INTEGRATED_MPP_PRX_LPPTE_pre_charge_to_Power_Transfer_MP_TE_1375,
            ComplianceTestEnum.TdCase_PRX_LPPTE_07_MPP_Tight_FOD_with_Mag_Cover_1376,
            ComplianceTestEnum.TdCase_MPP_21_06_PRX_DEPTH_MODULATION_TIMING_IMPLICIT_CAPS_1379,
            ComplianceTestEnum.TdCase_MPP_21_08_AMPLITUDE_MODULATION_S030_I008_SMP_1381,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I008_SMP_1382,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I008_SMP_1383,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I003_SMP_1433,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I003_SMP_1434,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I004_SMP_1435,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I004_SMP_1436,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I005_SMP_1437
        };

        /// <summary>
        /// Only four cases, one of which, the ASK_MOD_L3 S030_I003 case ending _1433, is also in
        /// both of the not-applicable lists above.
        /// </summary>
        public static List<ComplianceTestEnum> CasesNotApplicableforOptimumCoilPos = new List<ComplianceTestEnum> {

            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I003_SMP_1433,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_LOADING_Certifcate_p1_1547,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_1307,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_EXT_LOAD_1459
        };

        /// <summary>
        /// Static rather than const, so it can change at run time. Unlike
        /// TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC, its name gives no unit, so check how
        /// callers use 1200 before comparing the two.
        /// </summary>
        public static int TEST_CASE_WAIT_TIME_CLOAK_PRx_Initiated = 1200;

        /// <summary>
        /// Starts with the same 66 cases as isNegLoadCheckReqCase, _1314 through _1456, then adds
        /// further OCP, OVP, loading, FOD, thermal, SS4 and SS5 cases. Suffixes are not unique
        /// across members: here _1504 to _1513 are PTx, loading and P2P cases, while the members
        /// with those suffixes in isNegLoadCheckReqCase are ASK_MOD_L3 cases. Cases must therefore
        /// be matched by full member, not by number.
        /// </summary>
        public static List<ComplianceTestEnum> IsExternalLoadReq = new List<ComplianceTestEnum> {

            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_1314,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T1_1315,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T4_1316,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T5_1317,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T7_1318,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_EXT_LOAD_1319,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_1320,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T1_1321,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T4_1322,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T5_1323,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HARD_SHUTDOWN_VTHERM_Functional_Limit_T7_1324,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_PROGRESSIVE_Power_Reduction_T1_T2_1325,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_PROGRESSIVE_Power_Reduction_T4_T5_1326,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_PROGRESSIVE_Power_Reduction_T6_T7_1327,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_FOD1_1328,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_FOD2_1329,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_FOD3_1330,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_Power_Reduction_Threshold_1331,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_Shutdown_Threshold_1332,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_Shutdown_Threshold_STOP_FREQ_1333,
            ComplianceTestEnum.TdCase_MPP_11_2_3_1_PRX_OCP_Foreign_Object_Detection_1334,
            ComplianceTestEnum.TdCase_MPP_11_2_3_2_PRX_OCP_Precise_Mode_1335,
            ComplianceTestEnum.TdCase_MPP_11_2_3_5_PRX_OCP_BM3_exception_1336,
            ComplianceTestEnum.TdCase_MPP_11_2_3_6_PRX_OCP_BM2_exception_1337,
            ComplianceTestEnum.TdCase_MPP_11_2_3_7_PRX_OCP_SS3_exception_1338,
            ComplianceTestEnum.TdCase_MPP_11_2_3_9_PRX_OCP_SS2_exception_1339,
            ComplianceTestEnum.TdCase_MPP_PRX_OCP_EXT_MIN_1340,
            ComplianceTestEnum.TdCase_MPP_11_2_4_1_PRX_OVP_FOD_1341,
            ComplianceTestEnum.TdCase_MPP_18_00_PRX_ASK_MODULATION_TESTING_STMP_L2_Caps_1352,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD__S030_I002_SMP_1353,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_S030_I002_L1_SMP_1354,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD__S030_I004_SMP_1355,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_S030_I004_L1_SMP_1356,
            ComplianceTestEnum.TdCase_MPP_18_03_PRX_STMP_L3_CAPS_1357,
            ComplianceTestEnum.TdCase_MPP_18_05_DEPTH_MODULATION_POWEROFF_END_1358,
            ComplianceTestEnum.TdCase_MPP_DEPTH_MODULATION_S030_I002_L1_1359,
            ComplianceTestEnum.TdCase_MPP_Test_Case_DEPTH_MODULATION_TIMING_S030_I002_L1_SMP_1360,
            ComplianceTestEnum.TdCase_MPP_18_07_AMPLITUDE_MODULATION_S030_I003_END_1361,
            ComplianceTestEnum.TdCase_MPP_AMPLITUDE_MODULATION_S030_I003_SMP_1362,
            ComplianceTestEnum.TdCase_MPP_Test_Case_SMP_18_08_DEPTH_MODULATION_TIMING_S030_I003_1363,
            ComplianceTestEnum.TdCase_MPP_18_08_DEPTH_MODULATION_TIMING_S030_I003_END_1364,
            ComplianceTestEnum.TdCase_MPP_21_00_PRX_ASK_MODULATION_TESTING_Implicit_Caps_1365,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD__S030_I005_SMP_1366,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_S030_I005_SMP_1367,
            ComplianceTestEnum.TdCase_MPP_21_03_PRX_STMP_IMPLICIT_CAPS_1368,
            ComplianceTestEnum.TdCase_MPP_21_05_DEPTH_MODULATION_POWEROFF_1369,
            ComplianceTestEnum.TdCase_MPP_21_06_PRX_DEPTH_MODULATION_TIMING_IMPLICIT_CAPS_1370,
            ComplianceTestEnum.TdCase_MPP_21_08_AMPLITUDE_MODULATION_S030_I008_SMP_1371,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I008_SMP_1438,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I008_SMP_1440,
            ComplianceTestEnum.TdCase_MPP_22_00_PRX_ASK_MODULATION_TESTING_Explicit_Caps_1441,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD__S030_I010_SMP_1442,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_S030_I010_SMP_1443,
            ComplianceTestEnum.TdCase_MPP_22_03_PRX_STMP_EXPLICIT_CAPS_L3_1444,
            ComplianceTestEnum.TdCase_MPP_22_05_DEPTH_MODULATION_POWEROFF_START_1445,
            ComplianceTestEnum.TdCase_MPP_22_06_DEPTH_TIMING_S030_I009_1446,
            ComplianceTestEnum.TdCase_MPP_22_08_AMPLITUDE_MODULATION_S030_I010_1447,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I010_SMP_1448,
            ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I010_SMP_1449,
            ComplianceTestEnum.Test_Case_MPP_22_09_DEPTH_MODULATION_TIMING_S030_I010_1450,
            ComplianceTestEnum.TdCase_MPP_Test_Case_SMP_18_09_DEPTH_MODULATION_TIMING_S030_I005_1451,
            ComplianceTestEnum.TdCase_MPP_18_09_DEPTH_MODULATION_TIMING_S030_I005_START_1452,
            ComplianceTestEnum.TdCase_MPP_18_11_AMPLITUDE_MODULATION_S030_I006_START_1453,
            ComplianceTestEnum.TdCase_MPP_18_11_AMPLITUDE_MODULATION_S030_I006_SMP_1454,
            ComplianceTestEnum.TdCase_MPP_Test_Case_SMP_18_12_DEPTH_MODULATION_TIMING_S030_I006_1455,
            ComplianceTestEnum.TdCase_MPP_18_12_DEPTH_MODULATION_TIMING_S030_I006_START_1456,
            ComplianceTestEnum.TdCase_MPP_11_2_3_9_PRX_OCP_SS2_exception_1457,
            ComplianceTestEnum.TdCase_MPP_11_2_4_1_PRX_OVP_FOD_1458,
            ComplianceTestEnum.TdCase_MPP_9305_PRX_QE1_N10_SP_1524,
            ComplianceTestEnum.TdCase_MPP_9334_PRX_QE1_P2_N11_FP_Rx1_1525,
            ComplianceTestEnum.TdCase_MPP_9334_PRX_QE1_P2_N11_FP_Rx2_1526,
            ComplianceTestEnum.TdCase_MPP_9334_PRX_QE1_P2_N11_FP_Rx3_1527,
            ComplianceTestEnum.TdCase_MPP_9342_PRX_QE1_N24_SP_1528,
            ComplianceTestEnum.TdCase_MPP_9349_PRX_QE1_16_2_1_14_SP_1529,
            ComplianceTestEnum.TdCase_MPP_9351_PRX_QE1_P07_N15_SP_1530,
            ComplianceTestEnum.TdCase_MPP_9348_PRX_QE1_16_2_1_13_SP_1531,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_PING_WATCHDOG_ERROR_1470,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_PING_WATCHDOG_ERROR_T2_with_CDPX_1471,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_Tight_FOD_without_Mag_Cover_1472,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_Tight_FOD_with_Mag_Cover_1473,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_LOADING_WATCHDOG_ERROR_Disable_FOD_L3_1474,
            ComplianceTestEnum.TdCase_PRX_PTx_LoadingCharacteristics_01_LowerLimit_100_percent_1475,
            ComplianceTestEnum.TdCase_PRX_PTx_LoadingCharacteristics_02_LowerLimit_50_percent_1476,
            ComplianceTestEnum.TdCase_PRX_PTx_LoadingCharacteristics_03_LowerLimit_75_percent_1477,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_FOD_Disabled_Loading_WDT_1478,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_LOADING_FOD_Limits_Custom_Load_1479,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_WATCHDOG_ERROR_During_Data_transfer_1480,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_ICOIL_ERROR_1481,
            ComplianceTestEnum.TdCase_MPP_PRX_PRx_Negotiated_Power_Limit_1482,
            ComplianceTestEnum.TdCase_TD_8_13_1_MPP_PRX_P2P_SS3_EXT_PM_1483,
            ComplianceTestEnum.TdCase_TD_8_13_2_MPP_PRX_P2P_SS3_FD_FP_1484,
            ComplianceTestEnum.TdCase_TD_8_13_6_MPP_FP_MP_SS2_Brd4_EXT_PM_Rigid_1485,
            ComplianceTestEnum.TdCase_TD_8_13_8_MPP_P2P_SS2_Sbrd_Flex_EXT_PM_1486,
            ComplianceTestEnum.TdCase_TD_8_14_MPP_SS3_NotMaintain_ACK_Pulse_1487,
            ComplianceTestEnum.TdCase_TD_8_18_MPP_EXT_PM_ACTIVE_STBY_to_PE_Loss_Detection_1488,
            ComplianceTestEnum.TdCase_TD_8_18_MPP_SS3_ACTIVE_STBY_to_PE_Loss_Detection_WORST_1489,
            ComplianceTestEnum.TdCase_TD_8_19_MPP_EXT_PM_Power_Transfer_to_PE_Loss_Detection_1490,
            ComplianceTestEnum.TdCase_TD_8_19_MPP_SS3_Power_Transfer_to_PE_Loss_Detection_WORST_1491,
            ComplianceTestEnum.TdCase_MPP_8_24_SS3_NoRating_Stop_Charging_1492,
            ComplianceTestEnum.TdCase_MPP_8_3_8_5_PRX_MP_Power_Transfer_Artifact_FD_1493,
            ComplianceTestEnum.TdCase_MPP_8_4_8_6_PRX_MP_Power_Transfer_Artifact_FD_with_cover_1494,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_Load_Artifact_FP_1495,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_Load_Artifact_FP_with_coverm_SS3_Brd4_Rigid_1496,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_Load_Artifact_FP_with_cover_SS3_Brd6_Flex_1497,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_LOADING_Certifcate_p1_SS3_1498,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_LOADING_Certifcate_p2_SS3_Brd4_Rigid_1499,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_LOADING_Certifcate_p2_SS3_Brd4_FLEX_1500,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_LOADING_Certifcate_p2_SS3_Brd6_Rigid_1501,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_Tight_FOD_without_Mag_Cover_1504,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_Tight_FOD_with_Mag_Cover_1505,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_LOADING_FOD_Limits_with_Gen_IPx2p5W_External_Load_1506,
            ComplianceTestEnum.TdCase_MPP_PRx_MP_Loading_Characteristics_1507,
            ComplianceTestEnum.TdCase_MPP_Loading_Characteristics_Graph_1508,
            ComplianceTestEnum.TdCase_MPP_PRx3_26W_NPL_with_Gen_IPx2p5W_External_Load_1509,
            ComplianceTestEnum.TdCase_MPP_P2P_Alignment_p1_1510,
            ComplianceTestEnum.TdCase_MPP_P2P_Alignment_p2_1511,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_LOADING_with_NTC_pkts_p1_1512,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_LOADING_with_NTC_pkts_p2_SS3_1513,
            ComplianceTestEnum.TdCase_TD_9_13_3_MPP_PRX_SS2_STOP_CHARGE_ERROR_1502,
            ComplianceTestEnum.TdCase_MPP_11_2_3_6_PRX_OCP_BM2_exception_1522,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_HYSTERESIS_1523,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_Multiple_optimum_coil_First_fit_1532,
            ComplianceTestEnum.TdCase_MPP_PRX_THERM_Multiple_optimum_coil_Best_fit_1533,
            ComplianceTestEnum.TdCase_MPP_11_2_3_3_PRX_OCP_Normal_Mode_1534,
            ComplianceTestEnum.TdCase_MPP_11_2_3_4_PRX_OCP_Extremly_Slow_Mode_1535,
            ComplianceTestEnum.TdCase_MPP_PRx5_OCP_MaximumTotalRMSCurrent_NPL_1536,
            ComplianceTestEnum.TdCase_MPP_PRx_LPPTE_1537,
            ComplianceTestEnum.TdCase_MPP_PTX_Cloak_1538,
            ComplianceTestEnum.TdCase_MPP_PTX_Certificate_1539,
            ComplianceTestEnum.TdCase_MPP_PRx_SS4_NonApproved_1540,
            ComplianceTestEnum.TdCase_MPP_PTx_SS4_NonApproved_1541,
            ComplianceTestEnum.TdCase_MPP_PRx_SS5_NonApproved_1542,
            ComplianceTestEnum.TdCase_MPP_PTx_SS5_NonApproved_1558,
            ComplianceTestEnum.TdCase_MPP_PRx_SS4_Vendor_1559,
            ComplianceTestEnum.TdCase_MPP_PTx_SS4_Vendor_1560,
            ComplianceTestEnum.TdCase_MPP_PRx_SS5_Vendor_1561,
            ComplianceTestEnum.TdCase_MPP_PTx_SS5_Vendor_1543,
            ComplianceTestEnum.TdCase_MPP_PRx_SS5_Neg_Power_Limit_1544
        };

        /// <summary>
        /// Six cases, each ending _Repeat or _repeat; because the spelling differs in case, any
        /// text match on member names needs to ignore case to find all six.
        /// </summary>
        public static List<ComplianceTestEnum> RepeatedTestcases = new List<ComplianceTestEnum>
        {
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_PING_WATCHDOG_ERROR_Repeat,
            ComplianceTestEnum.TdCase_MPP_19_05_Signal_Strength_Indicator_Repeat,
            ComplianceTestEnum.TdCase_MPP_18_14_SIGNAL_STRENGTH_INDICATOR_repeat,
            ComplianceTestEnum.TdCase_MPP_18_11_AMPLITUDE_MODULATION_S030_I006_SMP_Repeat,
            ComplianceTestEnum.TdCase_MPP_Test_Case_SMP_18_12_DEPTH_MODULATION_TIMING_S030_I006_Repeat,
            ComplianceTestEnum.TdCase_MPP_PRX_PTx_ICOIL_ERROR_Repeat
        };

        /// <summary>
        /// Eight cases forming four pairs, an ASK_MOD and a PROT_ASK_MOD member for each of
        /// S030_I010, I006, I005 and I004.
        /// </summary>
        public static List<ComplianceTestEnum> popRequiredFor1mmCases = new List<ComplianceTestEnum>{ ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I010_SMP_Repeat_L3,
                                                                                                     ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I010_SMP_Repeat_L3,
                                                                                                     ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I006_SMP_Repeat_L3,
                                                                                                     ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I006_SMP_Repeat_L3,
                                                                                                     ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I005_SMP_Repeat_L3,
                                                                                                     ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I005_SMP_Repeat_L3,
                                                                                                     ComplianceTestEnum.TdCase_MPP_PRX_PHY_ASK_MOD_L3_S030_I004_SMP_Repeat_L3,
                                                                                                     ComplianceTestEnum.TdCase_MPP_PRX_PHY_PROT_ASK_MOD_L3_S030_I004_SMP_Repeat };

        //XCE
        public const double XCE_RESPONSE_TIMEOUT_IN_SEC = 0.021;
        /// <summary>
        /// With the upper limit below, this bounds a window from 0.019 to 0.064 seconds, that is 19
        /// to 64 ms; both values are in seconds, as the names say, not milliseconds.
        /// </summary>
        public const double twake_lower_limit_sec = 0.019;
        public const double twake_upper_limit_sec = 0.064;
        /// <summary>
        /// 0.015 seconds is 15 ms; this is a lower bound only, with no matching maximum declared
        /// beside it.
        /// </summary>
        public const double tresponse_timeout_minimum_sec = 0.015;

        /// <summary>
        /// Milliwatt limits, symmetric about zero so negative values fall inside. SPEC6 is plus or
        /// minus 155 averaged and 200 otherwise, and SPEC7 is plus or minus 240 averaged and 285
        /// otherwise. In both, the non-averaged bound is 45 wider than the averaged one (200 - 155
        /// = 285 - 240 = 45). Being int, each converts to double without loss when compared with a
        /// double reading.
        /// </summary>
        public const int PRxMPLASPEC6_PFO_Avg_Min_mW = -155;
        public const int PRxMPLASPEC6_PFO_Avg_Max_mW = 155;
        public const int PRxMPLASPEC7_PFO_Avg_Min_mW = -240;
        public const int PRxMPLASPEC7_PFO_Avg_Max_mW = 240;
        public const int PRxMPLASPEC6_PFO_Min_mW = -200;
        public const int PRxMPLASPEC6_PFO_Max_mW = 200;
        public const int PRxMPLASPEC7_PFO_Min_mW = -285;
        public const int PRxMPLASPEC7_PFO_Max_mW = 285;

        /// <summary>
        /// Case identifiers held as strings rather than ComplianceTestEnum values, so they match
        /// only by exact text, and a renamed case is not caught by the compiler.
        /// </summary>
        public static List<string> MPPV21EnabledCases = new List<string>
        {
            "TD_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS" ,
              "TD_4_1_CMAG001_01_Magnetic_Cover_Presence_Check",
            "TD_10_1_1_MPP_PRX_CPX_CFG_S02_IDX_002"
        };

        /// <summary>
        /// The name gives no unit; as a const, 0.6 is fixed into callers at compile time.
        /// </summary>
        public const double tptxcloaktimeout = 0.6;
    }
}
