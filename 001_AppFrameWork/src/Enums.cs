/*
 * Declares the integer-backed enumerations and one class of string constants that name application
 * modes, specification versions, test sections, request codes, test actions, statuses and result
 * tables; nothing here executes. Each member is identified by its underlying integer. C# assigns
 * that integer by counting on from the previous member when no value is written. Some members also
 * carry Description or DefaultValue attributes from System.ComponentModel, or SpecVerValue and
 * PacketShortForm attributes, which can be read back through reflection. Most enums start with
 * counted members and then switch to explicit numbers, often written out of numeric order. Many
 * give one integer several names as aliases, so inserting, reordering or renaming members can
 * change stored meanings.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;

namespace AppFrameWork
{
    /// <summary>
    /// The first 39 members, PROTOCOL_DECODE (0) through MPP_V2_3_1 (38), are numbered by position,
    /// and each carries a DefaultValue number and a Description text. From NONE on, every value is
    /// written out and no attribute is attached, apart from the four members at 294 to 297. A
    /// reflection lookup of Description or DefaultValue on any other later member therefore finds
    /// no attribute at all.
    /// </summary>
    public enum QIAppMode
    {
        /// <summary>
        /// PROTOCOL_DECODE is pinned at 0, so default(QIAppMode), and any field of this type left
        /// unassigned, reads as this member rather than as NONE.
        /// </summary>
        [DefaultValue(1.0), Description("")]
        PROTOCOL_DECODE = 0,
        /// <summary>
        /// The DefaultValue number is shared. V_1_2_4 and the three V1.2.4 profile members after it
        /// (values 3 to 5) all carry 1.2, as do some later members. Mapping a DefaultValue back to
        /// a single member is therefore not one-to-one; only the integer and the Description text
        /// tell them apart.
        /// </summary>
        [DefaultValue(1.2), Description("V_1.2.4")]
        V_1_2_4,
        /// <summary>
        /// V_1_3 (2) and the V1.3 combinations at 6 to 12 carry DefaultValue 1.3, the same number
        /// as V_1_3_3 (13) and the V1.3.3 combinations at 16 to 22. That number alone cannot
        /// separate 1.3 modes from 1.3.3 modes. The Description does, for example "BPP Only V1.3"
        /// against "BPP Only V1.3.3".
        /// </summary>
        [DefaultValue(1.3), Description("V_1.3")]
        V_1_3,
        [DefaultValue(1.2), Description("BPP Only V1.2.4")]
        BPP_V1_2_4,
        [DefaultValue(1.2), Description("EPP Only V1.2.4")]
        EPP_V1_2_4,
        [DefaultValue(1.2), Description("BPP and EPP V1.2.4")]
        BPP_and_EPP_V1_2_4,
        [DefaultValue(1.3), Description("BPP Only V1.3")]
        BPP_V1_3,
        [DefaultValue(1.3), Description("EPP Only V1.3")]
        EPP_V1_3,
        [DefaultValue(1.3), Description("BPP and EPP V1.3")]
        BPP_and_EPP_V1_3,
        [DefaultValue(1.3), Description("BPP and EPP-5 V1.3")]
        BPP_and_EPP5_V1_3,
        [DefaultValue(1.3), Description("EPP and EPP-5 V1.3")]
        EPP_and_EPP5_V1_3,
        [DefaultValue(1.3), Description("EPP-5 Only V1.3")]
        EPP5_V1_3,
        [DefaultValue(1.3), Description("BPP EPP and EPP-5 V1.3")]
        BPP_EPP_EPP5_V1_3,
        /// <summary>
        /// V_1_3_3 takes 13, between the V1.3 combinations (6 to 12) and the V1.3.3 combinations
        /// (16 to 22), with two other modes at 14 and 15. Members of one specification line
        /// therefore do not occupy one contiguous numeric range.
        /// </summary>
        [DefaultValue(1.3), Description("V_1.3.3")]
        V_1_3_3,
        [DefaultValue(1.2), Description("Quavilor PPDE V1.1")]
        Quavilor_PPDE,
        [DefaultValue(1.3), Description("Quavilor PPDE V2.0")]
        Quavilor_PPDE_2_0,
        [DefaultValue(1.3), Description("BPP Only V1.3.3")]
        BPP_V1_3_3,
        [DefaultValue(1.3), Description("EPP Only V1.3.3")]
        EPP_V1_3_3,
        [DefaultValue(1.3), Description("BPP and EPP V1.3.3")]
        BPP_and_EPP_V1_3_3,
        [DefaultValue(1.3), Description("BPP and EPP-5 V1.3.3")]
        BPP_and_EPP5_V1_3_3,
        [DefaultValue(1.3), Description("EPP and EPP-5 V1.3.3")]
        EPP_and_EPP5_V1_3_3,
        [DefaultValue(1.3), Description("EPP-5 Only V1.3.3")]
        EPP5_V1_3_3,
        [DefaultValue(1.3), Description("BPP EPP and EPP-5 V1.3.3")]
        BPP_EPP_EPP5_V1_3_3,
        /// <summary>
        /// From here, the MPP-named members carry bare version text while the V_-named members
        /// carry the same numbers with a V_ prefix. For example, MPP_V2_1 is 28 with "2.1.0" and
        /// V_2_1 is 30 with "V_2.1.0". DefaultValue drops the third part, so MPP_V2_2 ("2.2.0") and
        /// MPP_V2_2_1 ("2.2.1") both carry 2.2.
        /// </summary>
        [DefaultValue(2.0), Description("2.0.1")]
        MPP,
        /// <summary>
        /// Unlike its neighbours, this member's Description is a label rather than a dotted number.
        /// Its only numeric tag is DefaultValue 2.0, the same as MPP and V_2_0_1 carry.
        /// </summary>
        [DefaultValue(2.0), Description("Technology Development")]
        Technology_Development,
        [DefaultValue(2.0), Description("V_2.0.1")]
        V_2_0_1,
        [DefaultValue(2.0), Description("BPP_V_2.0.1")]
        BPP_V_2_0_1,
        [DefaultValue(2.0), Description("EPP_V_2.0.1")]
        EPP_V_2_0_1,
        [DefaultValue(2.1), Description("2.1.0")]
        MPP_V2_1,
        [DefaultValue(2.2), Description("2.2.0")]
        MPP_V2_2,
        [DefaultValue(2.1), Description("V_2.1.0")]
        V_2_1,
        /// <summary>
        /// Numeric order of these members does not follow the dotted numbers in their names.
        /// V_2_0_0 is 31, which is greater than both V_2_1 (30) and V_2_0_1 (25). Comparing
        /// QIAppMode values with &lt; or &gt; therefore does not rank them by specification.
        /// </summary>
        [DefaultValue(2.0), Description("V_2.0.0")]
        V_2_0_0,
        [DefaultValue(2.2), Description("V_2.2.0")]
        V_2_2,
        [DefaultValue(2.2), Description("V_2.2.1")]
        V_2_2_1,
        [DefaultValue(2.2), Description("2.2.1")]
        MPP_V2_2_1,
        [DefaultValue(2.3), Description("V_2.3.0")]
        V_2_3_0,
        [DefaultValue(2.3), Description("2.3.0")]
        MPP_V2_3_0,
        [DefaultValue(2.3), Description("V_2.3.1")]
        V_2_3_1,
        [DefaultValue(2.3), Description("2.3.1")]
        MPP_V2_3_1,
        /// <summary>
        /// NONE reaches 39 by counting on from MPP_V2_3_1 and has no attributes. The explicit 40 on
        /// the next line equals NONE + 1 only while exactly 39 members precede NONE. Inserting one
        /// member anywhere above would make NONE 40, turning it into a second name for Qi_v2_4's
        /// value.
        /// </summary>
        NONE,
        /// <summary>
        /// From this member down, every value is written out, so moving lines changes no numbers. A
        /// new member needs an unused integer chosen by hand, because C# accepts a repeated number
        /// silently and treats the new name as an alias of the old one.
        /// </summary>
        Qi_v2_4 = 40,
        MPP_PRE_CONTRACT = 41,
        MPP_POST_CONTRACT = 42,
        BPP25Watts = 43,
        EPP25Watts = 44,
        WLC = 45,
        APP_DC_CHARGING = 46,
        UIMODE = 47,
        TechDevops = 48,
        PP = 49,
        PP_QUAVILOR = 50,
        EPTDueToNFCTagDectect = 51,
        Readconfigrationpacket = 52,
        profile_ptx_external_nfc = 53,
        profile_base = 54,
        profile_1_3 = 55,
        V13_HIGH_ACCURACY = 56,
        Quavilor_V_1_1 = 57,
        Quavilor_V_2_0 = 58,
        BSUT_MPP = 59,
        e_1Watt = 60,
        MPPTxNFC = 61,
        MPP_BIDIRECTIONAL_PTX = 62,
        MPP_BIDIRECTIONAL_PRX = 63,
        WBC_WCP = 64,
        WBC_WPC6 = 65,
        CUSTOM_MPP_1_05_MATRIX_MODE = 66,
        CUSTOM_MPP_2_05_MULTI_COIL_MODE = 67,
        Phy = 68,
        /// <summary>
        /// Version-like names in the explicit block carry unrelated numbers. V_2_3 is 69 while
        /// V_2_3_0 is 35 and V_2_3_1 is 37; Qi_1_5 is 233 and Qi_1_4 is 234. A specification cannot
        /// be read off the integer.
        /// </summary>
        V_2_3 = 69,
        MPPMode_Ver19 = 70,
        MPPMode_Ver20 = 71,
        MPPMode_Ver14 = 72,
        MPPMode_Ver11 = 73,
        DC_DC = 74,
        Power_Transfer = 75,
        TPPR1_3 = 76,
        TPP1_2_4 = 77,
        TPPR1_3_3 = 78,
        TPTR2_0_0 = 79,
        TPTR2_0_1 = 80,
        TPTR2_1 = 81,
        TPT = 82,
        TD = 83,
        TPT_2_3_1 = 84,
        NON_POWERANDENGINE = 85,
        PTx_Custom_MP_2_05_1_16W_18W = 86,
        PTx_Custom_MP_1_47_Fixed = 87,
        WPC_1_3_WP_AE_UNCALIBRATED = 88,
        WPC_1_3_WP = 89,
        QI_EXT = 90,
        QI_PC_BC = 91,
        CertificationMode_980WPC_TPR_CEM_BPP = 92,
        CertificationMode_TRXPartial_BPP_TPRwith_Wv1p3 = 93,
        TESTER_QI_MPP = 94,
        TESTER_QI_1_4 = 95,
        Normal_Mode = 96,
        ExtdPowerProfile = 97,
        QI_MODE = 98,
        MP_Extended_22QI = 99,
        BPP_17 = 100,
        BPPLG = 101,
        MPPLG = 102,
        EPPLG = 103,
        MPPHSELG = 104,
        MPP_2_0 = 105,
        TPR_2_1 = 106,
        CPX_National = 107,
        CPX_DRX_National = 108,
        WPC = 109,
        KEY_O_LOW_POWER_COIL_PWRTX_1_3_FW_EXPORT = 110,
        WPCTesting = 111,
        Type4SingleMode = 112,
        EPP = 113,
        LPP = 114,
        EPP5_MLM_PLM = 115,
        EPP5_MODE = 116,
        TPR_FU = 117,
        QI_FU = 118,
        TD_1_3_2_BETA = 119,
        RP = 120,
        TPR_V2_0_ETH = 121,
        TPR_V2_0 = 122,
        QI_V1_3_2_RC_A1 = 123,
        QI_V1_3_2_RC_A0 = 124,
        MP_dualF = 125,
        MP_AFD_D1 = 126,
        SP_dualF = 127,
        QIMode_1_0_Ext = 128,
        QIMode_1_0_Baseline = 129,
        QIMode_1_3_Ext = 130,
        PtxStack_2_0_Ext = 131,
        PtxStack_2_0 = 132,
        QIN1_4 = 133,
        QIN1_3_0_0 = 134,
        EPP25 = 135,
        QI_1_3_V_Integrated_PTXonlyv1_3_v1_v6_v7 = 136,
        QI_1_3_V_Integrated = 137,
        QI_AppMode_9 = 138,
        QI_AppMode_5_4 = 139,
        EPP_30W_BPP_15W_COMBO_CPX_0 = 140,
        EPP_30W_Internal = 141,
        WPC_1_3_2_iOS_Collaborative = 142,
        WPC_1_3_iOS_Collaborative = 143,
        PTX_CPX_WithFeedbackSIT_1_3_GAT = 144,
        PTX_CPX_WithoutFeedbackSIT_Wo_PowEstAlgo_1_3_GAT = 145,
        QIAppCombo = 146,
        QIAppInductiveOnly = 147,
        QI_L2_EPP = 148,
        QI_L2 = 149,
        PiumaWPC = 150,
        Piuma = 151,
        PTx_MPC = 152,
        PTx_CPC = 153,
        eLegacyAuth = 154,
        eLegacy = 155,
        Wbc_minus_minus = 156,
        Wbc = 157,
        WPC15_LowPower = 158,
        MOTO_LowPower = 159,
        CalibrationSA = 160,
        Calibration = 161,
        Sector_Erase = 162,
        Authenticated_Firmware_Load = 163,
        Ethernet_1_3 = 164,
        USB_QI_2_0_5 = 165,
        QI_MULTI_PORT_AUTO_APP_MODE = 166,
        QI_INTEROP_APP_MODE = 167,
        MPP_Adapter_FFEE = 168,
        MPP_Adapter = 169,
        MPPMR2_0 = 170,
        MPPMR1_2 = 171,
        EPP_Authenticator = 172,
        EPP5_Authenticator = 173,
        System_15HJV = 174,
        System_15HJ = 175,
        MULTIMPP_Night = 176,
        MULTIMPP = 177,
        TPR_MPP_Ethernet = 178,
        TPR_MPP = 179,
        guidAppQiPowerTransmitter = 180,
        guidAppQiInductionPP2 = 181,
        EPPx_PTx = 182,
        EPPx_TPR = 183,
        WPC150mWToHighPowerTRX = 184,
        WPC150mWToDisabledTRX = 185,
        INBANDANDOUTBAND = 186,
        INBAND = 187,
        ReferenceTransmitter = 188,
        Tuning = 189,
        WLCSE = 190,
        EPP_TRANSFORM_WLC = 191,
        TPR_30W_BPP_ANTMFI = 192,
        NE_TPR_15W = 193,
        Perf_EEOption = 194,
        Perf_BPPFixed = 195,
        TPR = 196,
        EPP25_Module_3_Combo_25W = 197,
        EPP11_Module_3_Combo_A11 = 198,
        MP2_50W = 199,
        MP2_36W = 200,
        CPX = 201,
        CPT = 202,
        COMPATIBILITY_MODE = 203,
        ENHANCED = 204,
        TPT_PTx_CPX_POWERED_MODE_USB = 205,
        TPT_PTx_CPX_POWERED_MODE = 206,
        EPP_TRx_P2_3A_Demo = 207,
        EPP_TRx_P2 = 208,
        e_FC1_5 = 209,
        e_FC2_5 = 210,
        MPP_2_1 = 211,
        MPP_2_1_2 = 212,
        MPP_2_1_3 = 213,
        Multi_DeviceOperation = 214,
        QUAVILOR_DUT_EVALUETION = 215,
        Custom_Mode = 216,
        EPP_1_3_1 = 217,
        /// <summary>
        /// EPP_1_3_5_x is 219 though written between EPP_1_3_1 (217) and EPP_1_3_3 (218).
        /// Enum.GetValues returns values sorted by number, so it yields 217, 218, 219 rather than
        /// the written order.
        /// </summary>
        EPP_1_3_5_x = 219,
        EPP_1_3_3 = 218,
        EPP_PPP_1_3_4_0 = 220,
        EPP_PPP_1_3_4_1 = 221,
        CoilLevelInterOperability = 222,
        Exerciser_Mode = 223,
        EPP_PPP_1_3_4_X = 224,
        QUAVILOR_PPDE_V1_1_MPP = 225,
        E = 226,
        Res_TXBackwardCompatible = 227,
        Res_NegotiableEPT = 228,
        Res_BackwardCompatible = 229,
        Res_Rented = 230,
        Res_EPP = 231,
        ReportingAndSSVCheckFrom231 = 232,
        Qi_1_5 = 233,
        Qi_1_4 = 234,
        BasePowerTransfer_133 = 235,
        QIVersion_1_3 = 236,
        GreenPTU = 237,
        M1_Configuration = 238,
        MinClickInductive = 239,
        SIMULATOR = 240,
        QIALLMSG = 241,
        QI_CONTROLLER = 242,
        WPTQIWEBRWP = 243,
        WPTQIWEBWITH_Optional = 244,
        WPTQIWEBWITH_Optional_With_Proprietary = 245,
        WPTQIWEBWITHOUT_Optional = 246,
        WPTQIWEBWITHOUT_Optional_With_Proprietary = 247,
        WPTQIWEBWITH_Optional_Without_Proprietary = 248,
        WPTQI15RTXINBLWITHOPTPROP = 249,
        WPTQI15RTXINWITH = 250,
        WPTQI_WIRELESSRX_MD = 251,
        WPTQI_WIRELESSRX_MD_NO_PROPRIETARY = 252,
        WPTQI_WIRELESSRX_MD_REQUEST_WITH_SUFF = 253,
        WPTQI_WIRELESSRX_MD_REQUEST_WITH_PROPRIETARY = 254,
        WPTQISENSINGOFINB = 255,
        WPTQISENSINGOFINBWITHPROP = 256,
        WPTQISENSINGOFINBWITHPROPANDFOUR = 257,
        WPTQISENSINGOFINBWITHLOADANDFIVE = 258,
        WPTQIWEBRWP_NO_PROPRIETARY = 259,
        Test_Reduced_Power_Packet_And_Charge_Complete = 260,
        WPTQISENSINGOFINBWITHLOADANDFOUR = 261,
        WPTQISENSINGOFINBWITHLOADANDFOUR_NRP = 262,
        MPP_25W = 263,
        AUTHENTICATION_25W = 264,
        MPP_15W = 265,
        EPP_15W = 266,
        EPP_V2_0 = 267,
        Custom = 268,
        eModeEER = 269,
        eModeWER = 270,
        WPC2720_v23 = 271,
        /// <summary>
        /// The numbering skips 272 to 277 before this member and 279 to 280 after it. Casting one
        /// of those integers to QIAppMode still succeeds but gives a value with no name.
        /// Enum.IsDefined reports it as false, and ToString prints the bare number.
        /// </summary>
        Tx_WPCV2_0_DataModel = 278,
        Tx_WPCV2_4 = 281,
        Tx_WPCV2_3 = 282,
        Tx_MPP = 283,
        Tx_MPP_DataModel = 284,
        Tx_WPCV2_5 = 285,
        Tx_WPCV2_6 = 286,
        Tx_WPCV1_0 = 287,
        Tx_WPCV1_2_4 = 288,
        Tx_WPCV1_1 = 289,
        /// <summary>
        /// Description attributes reappear here without DefaultValue on these four members. For
        /// them, a Description lookup returns text while a DefaultValue lookup finds nothing.
        /// </summary>
        [Description("FOD 2.0 PA")]
        FOD_2_0_PA = 294,
        [Description("FOD 2.0 CA")]
        FOD_2_0_CA = 295,
        [Description("FOD 1.3")]
        FOD_1_3 = 296,
        [Description("Thermomux Stand Alone")]
        ThermomuxStandAlone = 297,
        ThermomuxLab = 304,
        ThermomuxStandAloneZ4 = 305,
        MOI_V_3_0 = 308,
        MPP_INSTDISTANCE = 309,
        QI_INBAND = 310,
        QI_OUTBAND = 311,
        COIL_MAPPING_MODE = 312,
        SM = 313,
        /// <summary>
        /// MODULE_TEST (315) is written before SVA (314), and Prog_Sleep (318) before ViGIL (317).
        /// The values still cover 313 to 319 without a gap; only the written order differs from the
        /// numeric order.
        /// </summary>
        MODULE_TEST = 315,
        SVA = 314,
        AA200 = 316,
        Prog_Sleep = 318,
        ViGIL = 317,
        MVA = 319,
        Home_Train = 320,
        Common_Disp_Comp = 321,
        QC6 = 322,
        HWPICTPR = 323,
        Display_Comp = 324,
        PanelVisionCalib = 325,
        TPCalibrationCheck = 326,
        QI_VALIDATION = 327,
        Setup_Calib = 328,
        System_Readback_Report = 329,
        System_Validation = 330,
        Module_Readback_Report = 331,
        Dose_Check = 332,
        SetupConcentration = 333,
        DIM_Calibration = 334,
        RC_Calibration = 335,
        PA_Calibration = 336,
        SERVICE = 337,
        QC_Logging = 338,
        REVIEW_MODE = 339,
        SystemReadback = 340,
        AA200_RZ_PROG = 341,
        ENGINEERING = 342,
        AppMode_ICCWPP = 343,
        AppMode_WPP_15W = 344,
        AppMode_WPP_5W = 345,
        Standard = 346,
        Metrics = 347,
        Rec_WatchAndSave_mode = 348,
        Ethernet = 349,
        QI12_DUT_HOST = 350,
        QI11_DUT_HOST = 351,
        QI10_DUT = 352,
        ICR_MPP = 353,
        /// <summary>
        /// Auto is 354 here. Equally named members of other enums in this file hold unrelated
        /// numbers, for example TestAction.Auto at 599, and a value of one enum type needs an
        /// explicit cast to become the other.
        /// </summary>
        Auto = 354,
        PTX_20 = 355,
        NativeValmedexMPP_USB = 356,
        MPPNOTALUSB = 357,
        EPP15W_8POINTS = 358,
        EPP15W_7POINTS = 359,
        MODE_3_27_MAX_POWER = 360,
        Version_2_2_1 = 361,
        QI_1_0_A_SYSTEM = 362,
        QI_PTx_CPx_API_V_1_3_3 = 363,
        E_WPT = 364,
        COMPRESSORTPR = 365,
        ReservedMPP3__CertModePC1_FD_MPP3__PC1 = 366,
        PRx_CertModePRx_FOD = 367,
        MPP_Communication_Only = 368,
        CloakPingPTx = 369,
        CloakPingPRx = 370,
        GRL = 371,
        PwrBudget_LowerLimitCert = 372,
        PwrBudget_LowerUpperLimitCert = 373,
        QI_HW130_MPP_Supporting_BPP = 374,
        QI_HW130_Primary_MPP_15W = 380,
        QI_HW130_Primary_MPP_25W = 381,
        QI_HW130_Secondary_MPP_15W = 382,
        QI_HW130_Secondary_MPP_25W = 383,
        QI_HW130_FOD_Calibration = 384,
        Mode1 = 385,
        Mode2 = 386,
        Certification25W = 387,
        BpmMp2 = 388,
        BpmMp3 = 389,
        EppAppV13 = 390,
        BppAppV13 = 391,
        EppApp = 392,
        /// <summary>
        /// The PD20 members step by uneven amounts: 394, 397, 400, 401, 402, 403. This leaves 395,
        /// 396, 398 and 399 unnamed, and 393, after EppApp at 392, is unnamed as well.
        /// </summary>
        PD20_facedtoface = 394,
        PD20_colinear = 397,
        PD20_colinear_uncoupled = 400,
        PD20_overlapping = 401,
        PD20_power_reduction = 402,
        PD20_AP_PE = 403,
        MPP_Post_Cert_Short_PA = 404,
        MPP_Post_Cert_Test_RCV = 405,
        MP3_MPPTx_QiExtProt = 406,
        MP2_MPPTx_QiDefaultProt = 407,
        MP1_MPPTx_QiExtProt = 408,
        MP3_MPPTx_QiDefaultProt = 409,
        C3BppPlus = 410,
        C3EppPlus = 411,
        C3EppPlus5 = 412,
        C3Mpp = 413,
        /// <summary>
        /// C3Fod1_3 jumps to 417 from C3Mpp at 413. BPP follows at 418 and LC360kHz at 420, so 414
        /// to 416 and 419 carry no name.
        /// </summary>
        C3Fod1_3 = 417,
        BPP = 418,
        LC360kHz = 420,
        BPP_HIGH_POWER = 421,
        QI_v1_2 = 422,
        QI_v2_3 = 423,
        Ver1_3_3_ENH = 424,
        Ver1_2_4 = 425,
        Ver1_4_1 = 426,
        Ver1_3_3_SimplifiedINCL = 427,
        Ver1_3_3_BPP0 = 428,
        WPT_MP_PROTOCOL = 429,
        ProPlus_Mode = 430,
        TPT_25W_BPP_v2_2_COIL_SHIELD = 431,
        TPT_25W_BPP_v2_2 = 432,
        MPP_ALIGNMENT_ALIGNED_TEST_TPP = 433,
        MPP_UNLOADED_TEST_TPP = 434,
        MPP_L_D_TEST_TPP = 435,
        NoPower = 436,
        T2 = 437,
        T1 = 438,
        P5 = 439,
        P2 = 440,
        EELoading = 441,
        TPP = 442,
        TPP_V13 = 443,
        TPP_PPDE_V11 = 444,
        TPP_PPDE_V20 = 445,
        TPP_V133 = 446,
        TPT_KPI = 447,
        TPP_PPW_V20 = 448,
        TPP_PPW_V21 = 449,
        NA = 450,
        ExtendedCSC14A16QuavilorExt_1_1_0_WiFiDD_1_0_1 = 451,
        SimpleNoQicomQi12 = 452,
        SimpleNoQiComQi13 = 453,
        ExtendedQi133QiComQuavilorExt_1_1_0 = 454,
        ExtendedQi133QuavilorExt_1_1_0 = 455,
        Qi133QiComQuavilorExt_2_0 = 456,
        Qi200 = 457,
        Qi200QuavilorExt_1_1_0 = 458,
        Qi21 = 459,
        Qi221 = 460,
        Qi_Spec_1_2_4_WiFiDD_1_0_1 = 461,
        Qi200QuavilorExt_2_0 = 462,
        Qi133QuavilorExt_2_1_WiFiDD_1_0_1 = 463,
        ExtendedQi221QuavilorExt_2_1 = 464,
        Qi221WiFiDD_1_0_1 = 465,
        MATRIX_TPT_V1_1_5W = 466,
        MATRIX_TPT_V1_0_5W = 467,
        MATRIX_TPT_V1_1_10W = 468,
        MATRIX_TPR_V1_1_15W = 469,
        MATRIX_TPR_V1_1_5W = 470,
        MATRIX_TPR_V1_0_5W = 471,
        MATRIX_TPR_V1_1_10W = 472,
        BPP_EPP_EXE_TPR_V1_1_5W = 473,
        BPP_EPP_EXE_TPR_V1_1_15W = 474,
        TPT_EXE_BPP_5W = 475,
        PMA_BPP_TPT = 476,
        MPP_TPT_EXE_5W = 477,
        MPP_5W_PWRTX_EXE_BPP = 478,
        MPP_TPT_EXE_5W_PWR_TX = 479,
        ONLINE_EPP_BPP_TPT = 480,
        EPP_TPT_EXE = 481,
        BPP_EPP_TPT_EXE_10W = 482,
        Inspection_Inband_BPP_A11WP_v1_3_WorkingSystem = 483,
        BPP_v2_0_SPEC_Testing_Sample = 484,
        Inspection_CTS_MPP_v1_1_3_WorkingSystem = 485,
        Inspection_CTS_MPP_v1_1_1_PreComplianceTesting_Method_2 = 486,
        RunModeTP = 487,
        MPP_20P0 = 488,
        MPP_2P1 = 489,
        MPP_2P2P1 = 490,
        MPP_2P3P1 = 491,
        BPP_1P3P3 = 492,
        BPP_20P0 = 493,
        BPP_2P1P0 = 494,
        BPP_2P2P1 = 495,
        BPP_2P3P1 = 496,
        BPP_2P0P0 = 497,
        Qi_v3_0_BPP_and_EPP = 498,
        Qi_v2_0_Low_and_Midpower = 499,
        /// <summary>
        /// Despite its name, QIAppMode_INVALID is an ordinary value, 500, in the middle of the
        /// explicit range. Nothing in the enum makes it a fallback, and the default of the type
        /// remains PROTOCOL_DECODE at 0.
        /// </summary>
        QIAppMode_INVALID = 500,
        QIAppMode_BPP = 501,
        QIAppMode_EPP10W = 502,
        QIAppMode_EPP15WFull = 503,
        QIAppMode_EPP15WLite = 504,
        QIAppMode_EPP15W = 505,
        QIAppMode_Google_Pixel_Protocol_Extensions = 506,
        QIAppMode_Quavilor_Protocol_Extensions = 507,
        QIAppMode_Power_10W = 508,
        QIAppMode_Quavilor_Power_Profile_2 = 509,
        QIAppMode_A10_5W = 510,
        QIAppMode_Quavilor_Extended_Power = 511,
        QIAPPMODE_EXTPPV4 = 512,
        QIAppMode_EPP15WALIGNMATDEMO = 513,
        Epp_Ext3 = 514,
        Epp_Ext1 = 515,
        Epp5W_Q15 = 516,
        /// <summary>
        /// The number in each QiAppMode_ name is not its value. QiAppMode_1 is 517, QiAppMode_13 is
        /// 518, QiAppMode_29 is 522 and QiAppMode_23 is 523, so the names cannot be turned into
        /// values by arithmetic.
        /// </summary>
        QiAppMode_1 = 517,
        QiAppMode_13 = 518,
        QiAppMode_14 = 519,
        QiAppMode_15 = 520,
        QiAppMode_25 = 521,
        QiAppMode_29 = 522,
        QiAppMode_23 = 523,
        QiAppMode_28 = 524,
        QiAppMode_24 = 525,
        QiAppMode_26 = 526,
        /// <summary>
        /// QiAppMode_27, at 527, is the largest value in QIAppMode. Integers from 0 to 527 are
        /// scattered with gaps, so lying in that range does not make a number a named mode;
        /// Enum.IsDefined answers that.
        /// </summary>
        QiAppMode_27 = 527,
    };
    /// <summary>
    /// The first eleven members count 0 to 11. MPP is pinned at 8, so 7 has no name. The counted
    /// members up to V_2_3 carry a Description and a SpecVerValue whose number differs from the
    /// integer: V_2_0 is 4 but tagged 0x20, and V_1_3 is 3 but tagged 0x13. A plain cast therefore
    /// yields the enum position, not the tag.
    /// </summary>
    public enum QISpecVersion
    {
        /// <summary>
        /// V_1_0 is 0, so default(QISpecVersion) reads as version 1.0 rather than None (11) or
        /// QI_SPEC_NONE (73).
        /// </summary>
        [Description("1.0"), SpecVerValue(0x01)]
        V_1_0,
        [Description("1.1"), SpecVerValue(0x11)]
        V_1_1,
        [Description("1.2"), SpecVerValue(0x12)]
        V_1_2_4,
        [Description("1.3"), SpecVerValue(0x13)]
        V_1_3,
        /// <summary>
        /// V_2_0 (4) is also reached through the aliases V2_0 and QI_2_0 declared far below. By
        /// contrast, V_2_0_0 (52), Ver_2_0_0 (53), ValueV2_0_0 (57) and version_2_0_0 (59) are four
        /// distinct values; v_2_0_0 and v2_0_0 are both aliases of V_2_0_0.
        /// </summary>
        [Description("2.0"), SpecVerValue(0x20)]
        V_2_0,
        [Description("2.1"), SpecVerValue(0x21)]
        V_2_1,
        /// <summary>
        /// Authentication (6) and MPP (8) sit inside the counted run with tags 0x06 and 0x08. The
        /// underlying order is therefore not a version order: V_2_2 (9) comes after MPP.
        /// </summary>
        [Description("Authentication"), SpecVerValue(0x06)]
        Authentication,
        /// <summary>
        /// The explicit 8 restarts counting, so V_2_2 becomes 9, V_2_3 10 and None 11. Removing
        /// this initializer would make MPP 7, V_2_2 8, V_2_3 9 and None 10.
        /// </summary>
        [Description("MPP"), SpecVerValue(0x08)]
        MPP = 8,
        /// <summary>
        /// Similar names further down are separate values, not aliases of this member. V_2_2 is 9,
        /// while V2_2_1 and its alias V_2_2_1 are 64, SpecVer_2_2_1 is 72 and v_2_2_3 is 67.
        /// Likewise, V_1_2_4 is 2 but Qi_Spec_1_2_4 is 74.
        /// </summary>
        [Description("2.2"), SpecVerValue(0x22)]
        V_2_2,
        /// <summary>
        /// V_2_3 is the last member with attributes in the counted run. Further down, only QI_2_1,
        /// V2_0 and QI_2_0 carry attributes, and they repeat those of V_2_1 and V_2_0, the members
        /// they alias. Both names of values 5 and 4 therefore have identical Description and
        /// SpecVerValue metadata.
        /// </summary>
        [Description("2.3"), SpecVerValue(0x23)]
        V_2_3,
        /// <summary>
        /// None takes 11. The members after it, written with leading commas, use explicit numbers
        /// that cover 12 through 75 exactly once each, so every further name is either a new value
        /// in that range or an alias. The aliases split into two families one apart.
        /// QiVersion_1_3_3, VERSION_1_3_3, QIVersion1_3_3 and Version1_3_3 equal _1_3_3 (32).
        /// _V_1_3_3, QI_V_1_3_3, v1_3_3 and V1_3_3 equal V_1_3_3 (33).
        /// </summary>
        None
        , V_1_3_0 = 51
        , SpecVer_2_3_1 = 71
        , QI_EXTENDED = 75
        , QiVersion_1_3_3 = _1_3_3
        , QI_WPC_v2_3 = 69
        , v2_3_0 = 54
        , Ver_2_0_0 = 53
        , Qi_1p3 = 27
        , V_2_0_1 = 58
        , E_22 = 63
        , eQi_130 = 48
        , v_2_0_0 = V_2_0_0
        , failedQI13 = 66
        , _V_1_3_3 = V_1_3_3
        , TPR1_2 = 30
        , V_1_3_3 = 33
        , VERSION_1_4 = 56
        , V1_00_0_WPC_Basic = 17
        , V15 = 15
        , V2_0_2 = 61
        , V_2_2_1 = V2_2_1
        , QIv1_3_3 = 38
        , ANY = 65
        , [Description("2.1"), SpecVerValue(0x21)] QI_2_1 = V_2_1
        , e_1_3 = 24
        , QI_Spec_vFourth = 23
        , Typical = 34
        , V_1_2_1 = 37
        , SpecVer_2_2_1 = 72
        , QI_Spec_V1_3_3 = 36
        , V1_3_3_ALL = 44
        , ValueV2_0_0 = 57
        , QI_V_1_3_3 = V_1_3_3
        , eQiCertification_V_1_3_3 = 49
        , v_2_2_3 = 67
        , V1_2_1_MP_TX_Power_Neg_and_Renegotiation = 19
        , qI_v2_0 = 55
        , Qi_Spec_1_2_4 = 74
        , V14 = 14
        , V_2_0_0_PRU1 = 62
        , VERSION_1_3_3 = _1_3_3
        , Power_Transfer_Phase_Message_Responsiveness_in_BPP_Renegotiation = 46
        , V0_00_0_Calibration = 16
        , Qi_MPP_1p4 = 28
        , V_2_3_1 = 68
        , QISpec_1_3_3 = 43
        , TPR1_3 = 31
        , [Description("2.0"), SpecVerValue(0x20)] V2_0 = V_2_0
        , EPP = 29
        , v1_3_3 = V_1_3_3
        , QI_Spec_vSecond = 21
        , SpecEppV_1_3_3 = 40
        , QI_SPEC_NONE = 73
        , Qi_1p1 = 26
        , QI_TEST_SPEC_V1_4_MOCK = 45
        , V_1v3CPS = 42
        , V2_2_1 = 64
        , V_2_0_0 = 52
        , QISpecV_110 = 41
        , WPC_11 = 12
        , v2_0_0 = V_2_0_0
        , V1_2_0_MP_A11_Extended = 18
        , QI_Spec_vThird = 22
        , V1_3_3 = V_1_3_3
        , v1_4 = 25
        , QIVersion1_3_3 = _1_3_3
        , v1_2_20_Candidate_3 = 50
        , QI_WPC_v2_1 = 70
        , Version1_3_3 = _1_3_3
        , FIVE = 35
        , _1_3_3 = 32
        , V12 = QI_V12
        , QI_WPC_v1_3_3 = 47
        , QI_Spec_vFirst = 20
        , version_2_0_0 = 59
        , v2_4 = 60
        , [Description("2.0"), SpecVerValue(0x20)] QI_2_0 = V_2_0
        , QI_V12 = 13
        , TPP = 39
    };

    /// <summary>
    /// Two positional values, 0 and 1. Index0 is the default of an unassigned field.
    /// </summary>
    public enum QIValidationIndex
    {
        Index0,
        Index1_OriginalList
    }

    /// <summary>
    /// Each Description holds a short label, such as QM1, Fs or Q-measured value, that differs from
    /// the member name. Text from ToString and text from the Description never match for these
    /// members. Values run 0 to 18 in declaration order.
    /// </summary>
    public enum QandFfieldTPT25W
    {
        [Description("QM1")]
        Method1,

        /// <summary>
        /// ResonantFrequency sits second at 1, which makes Method2 equal 2 rather than 1 and moves
        /// every later member one place up. Moving or removing this line renumbers the sixteen
        /// members below it.
        /// </summary>
        [Description("Fs")]
        ResonantFrequency,

        [Description("QM2")]
        Method2,

        [Description("QM3")]
        Method3,

        [Description("QM4")]
        Method4,

        [Description("Q1")]
        Q1,

        [Description("Q2")]
        Q2,

        [Description("Q3")]
        Q3,

        [Description("Q4")]
        Q4,

        [Description("Q-measured_log value")]
        QMeasured_log_value,

        [Description("Q-deflection value")]
        Qdeflection_value,

        [Description("F-deflection value")]
        Fdeflection_value,

        [Description("Q-measured value")]
        QMeasured_value,

        [Description("F-measured value")]
        F_measured_value,

        [Description("Mated_Q_def value")]
        Mated_Q_def_value,

        [Description("Mated_f_def value")]
        Mated_f_def_value,

        [Description("Mated_R_def value")]
        Mated_R_def_value,

        [Description("Threshold_Delta_Q value")]
        Threshold_Delta_Q_value,

        [Description("Delta_Q value")]
        Delta_Q_value
    }

    /// <summary>
    /// Values 0, 1, 2 and 4 all share the Description RP and differ only in their PacketShortForm
    /// text. No member has 3. Without a [Flags] attribute, ToString on a combined value such as
    /// RP_1 | RP_2 prints the number 3.
    /// </summary>
    public enum RP16
    {
        [PacketShortForm("RP/0"), Description("RP")]
        RP_0 = 0x00,

        [PacketShortForm("RP/1"), Description("RP")]
        RP_1 = 0x01,

        [PacketShortForm("RP/2"), Description("RP")]
        RP_2 = 0x02,

        [PacketShortForm("RP/4"), Description("RP")]
        RP_4 = 0x04
    }

    /// <summary>
    /// Mode_0 to Mode_4 take 0 to 4 with matching Descriptions, and NONE reaches 5 by counting. The
    /// explicit members fill 6 to 15 without a gap, so 0 through 15 each have exactly one name and
    /// every value fits in four bits.
    /// </summary>
    public enum RP_Mode
    {
        [Description("Mode 0")]
        Mode_0 = 0,

        [Description("Mode 1")]
        Mode_1,

        [Description("Mode 2")]
        Mode_2,

        [Description("Mode 3")]
        Mode_3,

        [Description("Mode 4")]
        Mode_4,
        /// <summary>
        /// NONE is 5 only through counting, and the explicit 6 after it relies on that. Adding a
        /// mode above NONE would make NONE 6, a second name for Request's value.
        /// </summary>
        NONE
        , Request = 6
        , FastMode = 7
        , CertificationRequest = 8
        , HighEfficientMode = 9
        , ExtendedFastMode = 10
        , ReqPowerMode0 = 11
        , ReqPowerMode1 = 12
        , ReqPowerMode2 = 13
        , Reqpowermode4 = 14
        , UnKnown = 15
    }

    /// <summary>
    /// RefType shares names and the values 0 and 1 with ReferenceType. eRTCUSTOM (2) exists only
    /// here, so casting it to ReferenceType yields an unnamed 2.
    /// </summary>
    public enum RefType
    {
        /// <summary>
        /// ABSOLUTE
        /// </summary>
        ABSOLUTE = 0,

        /// <summary>
        /// PERCENTAGE
        /// </summary>
        PERCENTAGE = 1,
        eRTCUSTOM = 2,
    };

    /// <summary>
    /// ReferenceType is the two-valued counterpart of RefType. C# enums of different types do not
    /// convert implicitly, so moving between the two requires an explicit cast.
    /// </summary>
    public enum ReferenceType
    {
        /// <summary>
        /// ABSOLUTE
        /// </summary>
        ABSOLUTE = 0,

        /// <summary>
        /// PERCENTAGE
        /// </summary>
        PERCENTAGE = 1,
    };

    /// <summary>
    /// PDF is 0 and therefore what an unassigned ReportFormat field holds.
    /// </summary>
    public enum ReportFormat
    {
        PDF = 0,

        HTML = 1,
    };

    /// <summary>
    /// Every value is set by hand, in no numeric order, and none is 0, so
    /// default(ResistiveswitchLoad) is unnamed and Enum.IsDefined returns false for it. Values
    /// cannot be stepped through by adding one. Enum.GetValues returns them sorted, starting at
    /// BasicRL10 (10) and ending at BasicRL3 (2400).
    /// </summary>
    public enum ResistiveswitchLoad
    {
        BasicRL2 =255,
        BasicRL3 =2400,
        ASK_RCM_10R = 32,
        ASK_RCM_100R = 100,
        ASK_RCM_47R = 42,
        ASK_RCM_220R = 127,
        BasicRL16 = 16,
        BasicRL3R5 = 35,
        BasicRL820 = 820,
        BasicRL8R7 = 87,
        BasicRL10 =10,
        BasicRL2200UF = 2200,
        Qfactor_180 = 180,
    };

    /// <summary>
    /// None through No take 0 to 7 by counting. The explicit members then fill 8 to 14, each once,
    /// plus the alias Button_1. BUTTONCANCEL is 8, not Cancel's 2. BUTTON2 (14), Botton2 (13) and
    /// Botton1 (12) are separate values, so names that look alike do not identify the same button.
    /// </summary>
    public enum ResponseButton
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
        User1 = 10,
        BUTTON2 = 14,
        BUTTONCANCEL = 8,
        Button1 = 9,
        Botton2 = 13,
        /// <summary>
        /// Button_1 is a second name for Button1 (9), declared after it. Botton1 is 12 and is not
        /// related to either.
        /// </summary>
        Button_1 = Button1,
        User2 = 11,
        Botton1 = 12,
    };

    /// <summary>
    /// Values run 0 to 3 in order. TEST_PACKET_RESPONSE_NONE is 3 and differs from None, which is 0
    /// and the default.
    /// </summary>
    public enum ResponseType
    {
        None,

        Normal_Response,

        Data_Response,
        TEST_PACKET_RESPONSE_NONE = 3,
    };

    /// <summary>
    /// STRING at 0 through CUSTOM_PROGRESSBAR at 11 are positional. Reordering any of these lines
    /// renumbers the members below it.
    /// </summary>
    public enum ResultsTableField
    {
        STRING,
        PASS_FAIL_ICON,
        INT,
        DOUBLE,
        BOOL,
        BYTE,
        INT16,
        SUB_TABLE,
        CUSTOM_BUTTON,
        CUSTOM_CHECKBOX,
        CUSTOM_COMBOBOX,
        CUSTOM_PROGRESSBAR,
        /// <summary>
        /// Index is pinned at 12, the next number after counting. A member appended just above it
        /// would also get 12 and silently become an alias of Index.
        /// </summary>
        Index = 12,
    }

    /// <summary>
    /// All three values are written out, so reordering these lines does not change what each
    /// integer names.
    /// </summary>
    public enum RetainedProps
    {
        IsNegLoadPower = 0,
        NegoLoadValue = 1,
        DownloadGProjIsChecked = 2,
    };

    /// <summary>
    /// None to Stop count 0 to 3, and CfgNONE is fixed at 4. An unassigned field holds None.
    /// Inserting a member above Stop would make Stop 4, a second name for CfgNONE's value.
    /// </summary>
    public enum Runtime_Config
    {
        None,
        Once,
        Continuous,
        Stop
        , CfgNONE = 4
    }

    /// <summary>
    /// Values 0 to 4 are consecutive, and Reserved is 7. Casting 5 or 6 to this type yields values
    /// with no name.
    /// </summary>
    public enum SADCDataControl
    {
        Reset_all_in_out_data_transport = 0,
        Reset_all_in_out_data_transport_Stream_specific = 1,
        Close_and_abort_data_transport = 2,
        Close_and_complete_data_transport = 3,
        open_data_transport = 4,
        Reserved = 7,
    }

    /// <summary>
    /// None is 0, so an unassigned trigger is None. The three trigger points count 1 to 3 after it.
    /// </summary>
    public enum SCOPE_TRIGGER
    {
        None = 0,
        End_Of_ASK,
        Start_Of_FSK,
        End_Of_FSK,
    }

    /// <summary>
    /// All values are explicit, and together they cover 0 through 40 exactly once, though written
    /// out of order after SupportedPowerModes (9); CAPS_PRX at 10 and PRx at 11 appear far below. A
    /// new member needs 41 or more, because any number up to 40 would make it an alias of an
    /// existing one.
    /// </summary>
    public enum SDFSupportType
    {
        CloakSupport = 0,
        PingDetectSupport = 1,
        AuthSupport = 2,
        RestrictedToMPPFullModeSupport = 3,
        OtherMPPTest = 4,
        PRxSupportsKEST_COEFF = 5,
        GainLinearizationSupport = 6,
        DeltaPlossSupport = 7,
        SRQSupported = 8,
        SupportedPowerModes = 9,
        /// <summary>
        /// PRxGainLinearity (26) and GainLinearizationSupport (6) are different values. So are
        /// AuthSupport (2), AUTH_CCEDS (13), AuthenticationSupport (20) and DEVICE_AUTHENTICATION
        /// (35).
        /// </summary>
        PRxGainLinearity = 26,
        PRx = 11,
        LowPowerMode = 29,
        /// <summary>
        /// Cloak-named members spread over eight distinct values: CloakSupport 0, Cloak_Eds 15,
        /// CLOAK_bit_5 18, this member 19, PRxinitiatesCloak 22, CLOAK_AND_DETECT_PING 30,
        /// CLOAK_IN_EDS 37 and CLOAK_1 38.
        /// </summary>
        CLOAK_SUPPORT_INDICATION = 19,
        Extended_Data_Stream = 36,
        PrxPowerTransition = 23,
        AUTH_CCEDS = 13,
        PowerStream = 33,
        AuthenticationSupport = 20,
        PowerTransmitter = 34,
        CPX_GET_PRxResponseTime = 17,
        Other_MPP = 16,
        Cloak_Eds = 15,
        DEVICE_AUTHENTICATION = 35,
        PRxGetRequestPktsSupport = 24,
        Supported = 14,
        DPLOSS = 27,
        SADT = 39,
        CLOAK_bit_5 = 18,
        CLOAK_IN_EDS = 37,
        PrxSRQSupport = 28,
        Support = 12,
        PRxDetectPing = 21,
        EDS = 32,
        PRXHighPowerMode = 25,
        CLOAK_1 = 38,
        CAPS_PRX = 10,
        CLOAK_AND_DETECT_PING = 30,
        TPT = 31,
        PRxinitiatesCloak = 22,
        Restricted = 40,
    }

    /// <summary>
    /// ACK is 0 and is the default; the three others count 1 to 3.
    /// </summary>
    public enum SDSR_Response
    {
        ACK,
        Unexpected,
        Error_Busy,
        Error_CRC,
    }

    /// <summary>
    /// No member is 0, so default(STREAMER_BUFFER_SIZE) has no name. Each size member's value
    /// equals the number in its name; for example, DMA_Mem_Size16k is 16.
    /// </summary>
    public enum STREAMER_BUFFER_SIZE
    {
        DMA_Mem_Size1k = 1,
        DMA_Mem_Size8k = 8,
        DMA_Mem_Size16k = 16,
        DMA_Mem_Size32k = 32,
        DMA_Mem_Size62k = 62,
        /// <summary>
        /// MAX is 63, one above the largest size member, DMA_Mem_Size62k (62).
        /// </summary>
        MAX = 63,
    };

    /// <summary>
    /// Numbering starts at 1 so that 0 is not a section; every later member counts up by one from
    /// Mechanical, making Valmedex 17.
    /// </summary>
    public enum SectionID
    {
        Mechanical = 1,
        Thermal,
        UserInterface,
        Disconnected_Load,
        Connected_Load,
        Load_Modulation,
        Ping_Phase,
        Configuration_Phase,
        Negotiation_Phase,
        Power_Transfer_Phase,
        Authentication,
        Pre_Power_Transfer,
        In_Power_Transfer,
        NFC,
        FastFSK,
        /// <summary>
        /// Reserved holds 16 in the counted run. Inserting even one member above it would push the
        /// last counted member to 18, equal to Section_6_2_18. Inserting two would reach 19, the
        /// value of Section_8 and its aliases.
        /// </summary>
        Reserved,
        Valmedex,
        /// <summary>
        /// Counting ends at 17. From here, each member is either an explicit number or an alias,
        /// written in no numeric order, so neighbouring lines say nothing about neighbouring
        /// values. This member is 487.
        /// </summary>
        Reserved_OverAllCompliance = 487,
        /// <summary>
        /// _8, SECTION_8 and Section8 all name Section_8, which the next line sets to 19; C# lets a
        /// member refer to one declared later. Sect8 (109), Sec_8 with its alias Sec8 (122), and
        /// QiSection_8 (224) are separate values.
        /// </summary>
        _8 = Section_8,
        Section_8 = 19,
        SECTION_8 = Section_8,
        Section8 = Section_8,
        /// <summary>
        /// Spelled-out numbers carry unrelated values. SECTION_SEVEN is 23, while Section7,
        /// Section_7 and SECTION_7 are all 95, and sec7 is 349.
        /// </summary>
        SECTION_SEVEN = 23,
        B = 24,
        /// <summary>
        /// ALL is 25, SecionIDAll is 21 and SEC_All is 284. These are three unrelated values, and
        /// none is made from other members.
        /// </summary>
        ALL = 25,
        A = 27,
        CHARGING = 312,
        SectionA = A,
        SectionID_7 = 96,
        Section_6_2_18 = 18,
        B1_2_NoSecID = 48,
        _6_3_1 = 75,
        _2 = Section2,
        SEC_6_1_2 = 79,
        Reference_1_14 = 28,
        Empty = 41,
        Sec_6_Rx = 73,
        Section2 = 30,
        Section_15_5_1_1 = 32,
        PRI_CPX_COMMANDS = 157,
        _10_1_1_Long_And_Short_Pings = 36,
        X_X__450W_LUT_2_X__MPP = 37,
        Section_10_1_9_FOD = 38,
        ChargingSectionA = 313,
        B12 = 39,
        eSec_11 = 234,
        section_B3 = 278,
        Section13 = 40,
        FOD = 52,
        TD_10_2_4_MP_TX_PREF_FOD_MP_TC6a = 60,
        /// <summary>
        /// DEFAULT and its alias Default are 225, not 0. default(SectionID) yields 0, which no
        /// member names, so the member called Default and the language default differ.
        /// </summary>
        DEFAULT = 225,
        SECTION_11 = 42,
        /// <summary>
        /// SECTION_11 (42) also answers to Section11, Section_11 and _11. SEC_11 and SEC11 alias
        /// eSec_11 (234), and S11 with its alias SECTION_S11 is 90, so three distinct values carry
        /// section-11 names.
        /// </summary>
        Section11 = SECTION_11,
        Data_comm = 70,
        MA12 = 50,
        Section_B_2_2_2_FO_detection_and_evaluation = 43,
        RF_Exerciser = 46,
        P1_1_1 = 289,
        Section6 = 51,
        ILLEGALPACKETSECTIONID = 221,
        MP_TX_PREF_FOD = 53,
        BaseBackegroundTPR = 54,
        Extended_Power_Profile_DC_Driver_Test = 56,
        Base = 59,
        Bplus_Tx_FOD_Operate_FOReact_Tc1a = 62,
        Section_10_2_8 = 63,
        Transmitter = 219,
        Section_12 = 31,
        Section_11_6_1_4 = 65,
        TD_8_4_5 = 220,
        SectionID_5 = 67,
        PHASE_TIMING = 71,
        MP3 = 55,
        PTX_In_Power_Transfer = 108,
        Section_E = 78,
        Coil_Selection_Correct_Coil_Top = 547,
        _Section_I_1_Constraints_MP = 29,
        Section_10_2_FOD = 47,
        ID_Specific_2_0 = 255,
        _5_W_Power_Stage = 80,
        Sec_9 = SEC9,
        STANDARD = 81,
        Section_4 = SECTION_4,
        _15 = Section15,
        NotAvailable_N_A = 142,
        Section_5_3 = 66,
        TPRGuaranteedPower = 82,
        /// <summary>
        /// Members named as words for numbers do not hold those numbers: three is 391, One is 462,
        /// Eight is 187 and Seventeen is 538.
        /// </summary>
        three = 391,
        Configuration_Real_Power = 325,
        Section_5_2 = 64,
        Sec8 = Sec_8,
        di = 84,
        Enter_Power_Trans = 85,
        _15_4 = 86,
        A_Coil = 115,
        Type_A = 74,
        sec_9 = SEC9,
        BSection1_5W_EPP = 347,
        POS_11_MS = 140,
        _6_2_15_Section = 76,
        TPR_4_CPX_PNG_SXF = 91,
        Section_Load_Modulation_Tests = 376,
        Sect8 = 109,
        Section_A6 = 68,
        CompliancePowerTransfer = 93,
        eCPx = 125,
        qiSectionUnknown = 516,
        PowerPhaseInserts = 438,
        Proprietary = 97,
        EMI_Test = 202,
        OperationalData = 98,
        Pwr_Control = 153,
        PowerTransmitter = 101,
        TD_8_X = 58,
        section14 = 373,
        B4toB11 = 100,
        _8_2 = 103,
        NotSpecified = 104,
        _10W_Profile1 = 72,
        Frequency_Modulation_2_0_0 = 498,
        Cfg_AT5_S02 = 117,
        SEC_5_3_6 = 26,
        SECID59 = 106,
        Primary = 77,
        SEC_5_3_2 = 150,
        GRQ = 143,
        SectionID7 = SectionID_7,
        Subsection_8_4_2 = 170,
        PTX_V_1_3 = 169,
        Section_C = C,
        UI_INTERACTION_INSTRUCTIONS = 120,
        T_STRTUP_Auto = 121,
        H20Test = 512,
        CPX_POW_S11 = 451,
        ILLUMINATORS = 94,
        Sec_8 = 122,
        D_81_Illegal_Packets_Type_a_and_other_MPP_reserved_packets = 223,
        Section7 = 95,
        V1_3_Section8_Illegal = 114,
        CPX = 176,
        PTx_CPx_NEG = 147,
        CFG_S03 = 123,
        SECTION_BTP_Power_Transfer_Phase = 204,
        /// <summary>
        /// CPx aliases eCPx (125), while CPX is 176. The names differ only in letter case, so a
        /// name lookup that ignores case finds two values for the same text.
        /// </summary>
        CPx = eCPx,
        PTX = PTX_SECTION,
        ID9 = 162,
        /// <summary>
        /// None aliases NONE, which is 132, so SectionID.None is not the zero value of the type.
        /// </summary>
        None = NONE,
        PTx_CPx = 110,
        PTXQi = 126,
        _6_NegotiationPhase = 378,
        eATSCsectionPTx = 131,
        FullPower = FULL_POWER,
        SID_10 = 179,
        Section_7 = Section7,
        AUTHENTICATION_STAGE_COMMAND = 293,
        SECTION_10_1_BASE_POWER_DEMODULATOR_TEST = 35,
        AF_QI_2_flash_section_MN = 133,
        S08 = 135,
        /// <summary>
        /// SECTION_9 is 144, with aliases Section9, section9 and Section_9. SEC9 is 145, with
        /// aliases Sec_9, sec_9 and SEC_9. Names that differ only in spelling therefore fall on
        /// adjacent but different values.
        /// </summary>
        Section9 = SECTION_9,
        SECTION_9 = 144,
        _8_4_3_TEST_PTX_CPX_POW_S11 = 190,
        section9 = SECTION_9,
        POWER_SIGNAL_11 = 168,
        Active_Area_Section_AA1 = 148,
        _6_1_1_Test_3b_Power_Signal_Characteristics = 69,
        IllBits = 107,
        COMPLIANCE_POWER_TRANSFER_PHASE = CompliancePowerTransfer,
        SECTION_1 = 246,
        Sec8_4 = 171,
        NegPhase_Sec09 = 152,
        STD_Power_Transfer__Active = 155,
        V1o3o2o9_P32_6p2p4p13 = 159,
        BP_Closed = 160,
        _11_Monitoring_Power_Transmitters = 214,
        A4 = 324,
        _5_Number__Power_Transfer_Phase_S03_ = 210,
        Section_vii_B_1 = 165,
        SEC_11 = eSec_11,
        S04 = 130,
        Physical_Layer = 257,
        /// <summary>
        /// Section_10 (167) has the aliases Section10 and SECTION_10. SEC10 (196) has SEC_10 and
        /// Sec_10, and SID_10 (179) has SID10. These are three separate values.
        /// </summary>
        Section10 = Section_10,
        SEC_10 = SEC10,
        NegCurrentLimit_Tpr = 156,
        Section_10 = 167,
        S13_Analog_Hardware_Compatibility_Conditional = 172,
        PowerTransferPhaseTimings = 185,
        Section8542 = 173,
        SEC9 = 145,
        Section_13 = Section13,
        Section_4_5_14_1_1 = 207,
        Section1_TD_8_2_1 = 128,
        PROTOCOL = 99,
        Input_voltage = 177,
        SECTION_7 = Section7,
        SID10 = SID_10,
        Sect8_4_2_1_1_Power_Transfer_Control = 182,
        Communication = 89,
        S_8_4_33 = 183,
        NULLTIME = 146,
        PTxCxPair = 124,
        EXT_OBJ_PROT = 243,
        PE3_1_3_2 = 127,
        EXT1_EPP5 = 139,
        Q_Identification = 193,
        SectionID_9 = ID9,
        CFG_ILL_S3 = 322,
        SEC10 = 196,
        EPT_PowerTransferTiming = 244,
        Section5 = Section_5,
        BASIC = 49,
        SECTION_10 = Section_10,
        CPX_POW_V1_3 = 195,
        UNKNOWN = 136,
        Sec_10 = SEC10,
        A9 = 186,
        ID_PR7_S06_DTL_004 = 197,
        NEGATIVE = 134,
        Compliance_POR = 199,
        Section_5 = 83,
        TEST_CASE_TPR_11 = 92,
        FOD_PPL = 200,
        POWER_TRANSFER_CONTRACT = 201,
        S11_EXTRANEOUS_TRANSPORTS = 154,
        QA_ADDITIONAL_TC_V_1_3 = 178,
        PowerTransmissionPhaseSection = 191,
        Eight = 187,
        Common = 166,
        PTCx_CPCx = 116,
        TPR_MFG_Power_Signaling_Subsection = 495,
        PRx_DEC_RNG_S07 = 211,
        SIS = 206,
        QiSection_8 = 224,
        ResetSlot1 = 406,
        Sec_8_4_44 = 208,
        SignalStrengthTests = 209,
        QWSP_SECTION2 = 141,
        MULTIPLE_COIL_COMMAND = 151,
        Optional_18 = 245,
        Section8_4_11 = 203,
        PRUTDataLogSec = 189,
        PTx_CPx_POWER_S11_EPT_an = 215,
        S11_RNG_004 = 212,
        SECTION_E = Section_E,
        Section_9 = SECTION_9,
        MOST_RECENT_POLL_START_TIME = 205,
        POL_SEC_PMC = 217,
        QINegoControl = 222,
        ComplianceTestingPowerControl = 164,
        SECTION_10_Protections = 228,
        NA = 218,
        NotApplicable = NA,
        SECTION_S11 = S11,
        _8_3_9 = 237,
        QI_POWR_8_4_24 = 175,
        On_Ch_Stats = 194,
        IGNORE_8_3_4 = 242,
        _6 = Section6,
        Default = DEFAULT,
        SECTION_4 = 216,
        SectionID_10_1_2 = 33,
        _8_4_1_Alternative_Power_Transfer_Protocols = 198,
        WIRELESS_CHARGING = 213,
        OPT_009_PTX_CPX_S11 = 229,
        TX_CAP_POWER_TRANSFER_SECTION = 184,
        ExtraTestCases = 254,
        ADC_Response = 192,
        ID_TESTINGSERVICE_CONTROL_SEQ = 231,
        s9_1_6_3_5_1 = 161,
        RFO_1_SECTION = 57,
        section_4 = SECTION_4,
        SECTIONFODMPTX = 34,
        TEST_PTX_CPX_PNG_S01 = 238,
        E13_TIM_001 = 236,
        BSUT_V_1_2 = 233,
        FODSection = FOD,
        TPT_2_9 = 227,
        /// <summary>
        /// control (20) and its alias Control name the same value. A case-insensitive lookup here
        /// is therefore unambiguous, unlike CPx and CPX.
        /// </summary>
        control = 20,
        A11 = 235,
        SEC_CPX_NEG = 149,
        IdentificationConfiguration = 298,
        S11 = 90,
        SEC11 = eSec_11,
        SECTIONID_14 = 240,
        SECTION_D = 496,
        Section_9_3 = SECTION_9_3,
        APS = 247,
        Section_13_Timing = 467,
        ID_V2_High_Power_Area_5 = 508,
        QI1_3_3_PING_PHASE = 427,
        _05_Power_Transfer_Phase = 365,
        _7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation = 249,
        V_1_3_3_PTx_CPx_Negotiation = 393,
        FrequencyDetune_0x06 = 507,
        NONE = 132,
        SECTIONq = 263,
        PTX_CPX_NEG8_WPID_Tests = 419,
        SECTION_10_9 = 529,
        SECTION_1_3_3 = 465,
        S11_TPR_PT_Extended_PT_Indications = 443,
        Cat3_2 = 481,
        DCN = 416,
        TX1 = 340,
        _0_Common_test_procedures_ = 260,
        SEC_All = 284,
        TC_10 = 436,
        Section_5_3_1 = 268,
        Illegal = 307,
        Section_13_1 = 464,
        COM_Mod = 506,
        /// <summary>
        /// Illegal is 307, and Illegal_Packet aliases it. ILLEGALPACKETSECTIONID (221), ILLTest
        /// (429) and Auth_Resp_Illegal (331) are values of their own.
        /// </summary>
        Illegal_Packet = Illegal,
        Section_4A = 343,
        S07_AnalogPing = 274,
        AuthSection = 468,
        CFG1_TPR_Transmitter_Block_Tests = 309,
        Unspecified = 351,
        Defaultsect = 426,
        Specification_2_0 = 511,
        SEC_9 = SEC9,
        TestSetup = 361,
        sTID_PTx_BPP_POW_S11 = 448,
        Sec_2_6_X_Terminate = 385,
        SectionIPTMainPhaseID = 369,
        _7_10 = 473,
        OPD = 272,
        ECP_VMC_SENT_DATA_SECTIONID = 543,
        TX_ANALOG_MODULATION_INFORMATION = 250,
        OpenLoop_Mod = 502,
        TESTER_INTERACTIVE_TEST = 180,
        Section5_8 = 336,
        RKE = 158,
        Authentication_mode = 279,
        SECTION_9_6_9 = 283,
        calibration_qi11 = 252,
        EPP_Timing = 544,
        I = 371,
        ChargingRange1W_12W = 287,
        _1_1 = 288,
        ProtoV6BSUT = 466,
        par_10 = 273,
        Section_T_1_1_7 = 292,
        SUP_Power_Transfer = 230,
        SectionID_V201_Configuration_Tests = 551,
        TRANSMITT_ONLY = 87,
        SID_11 = 437,
        /// <summary>
        /// Section15 is 350 and is also reached through _15 and Section_15. Section_15_5_1_1 is a
        /// separate value, 32.
        /// </summary>
        Section15 = 350,
        _9_1_5 = 358,
        TestMode = 317,
        SID_TEST_COMPLIANCE_TEST = 266,
        section_1_0 = 463,
        Section_5_1_SPP_Establishment_Tx = 360,
        SID_PTX_CPX_POW_S13_TIM_019 = 522,
        ptu_neg = 414,
        Section_1413_2 = 302,
        TD_7255FrequencyModulation = 253,
        OPT = 433,
        Section_10_4 = 381,
        V_1_2_Test_Point_1F = 475,
        APPENDIX_J = 308,
        _8_2_3_3_3_1_2_ = 329,
        Sec0_7__PingIdOnly = 430,
        HIDDEN_SECTION_ID = 314,
        _4_1_PT_Power_Transfer = 276,
        PCH_req_a_Sta_and_sWPT_Samp = 490,
        Load_Step_Response_Test = 345,
        a1_2r = 407,
        Section_3 = SECTION_3,
        Section2_3_2_3A = 306,
        BASE_1_3_3_1_3_3_1_3_3_10 = 366,
        Protocol_PTU_SentdataIllegalPackets = 454,
        QI_1_3_Sp6 = 521,
        TX3_2_Pre_Power_Transfer_BPP = 479,
        S07 = 472,
        S7 = 388,
        _4_3_2 = 528,
        /// <summary>
        /// PTx is 327, and _PTx aliases it, while PTX aliases PTX_SECTION at 188. The case-only
        /// difference between PTx and PTX separates two values.
        /// </summary>
        PTx = 327,
        S03_01_ILL_PACKETS_IN_CFG_PHASE = 315,
        V1_3_3 = 415,
        S53_EPP_MODE_CFG_PTx = 541,
        SectionID_6 = 256,
        ID_8 = 111,
        PTX_CPX_03_03_02_01 = 470,
        Sec1Rsrvd1 = 410,
        GLOBAL_SEQ = 294,
        RequirementTest = 311,
        COIL_BASE_0x009 = 330,
        Section_3_6_4_PingResponseAnalysis_V_1_3 = 337,
        TxParameter_3_6_1_2_Embedded_NFC = 377,
        _S2 = 305,
        V12_PhaseTest_MID = 456,
        Perf_Data = 45,
        BreakIdentification = 318,
        COMMUNICATIONS = 339,
        Active_substrate_only = 346,
        Sec6_3_1_WirelessPowerTransfer = 362,
        Section7_Negotiation = 389,
        ANNEXD_PTx = 446,
        FULL_POWER = 295,
        Auth_Resp_Illegal = 331,
        ID_Configuration = IdentificationConfiguration,
        PowerTransfer_10 = 519,
        PTX_CPX_POW = 269,
        SecOne = 251,
        ILLTest = 429,
        PROP = 326,
        Section_4_1_Wireless_Power_Transfer_Signal = 354,
        NEGOTIATION_PROTOCOL = 412,
        Poll_Phase = 545,
        Section16_3_5 = 374,
        QI_7_1_EPP_BPP_Session_Initialization = 297,
        OPTIONAL = 526,
        SectionID_V201_Connected_Load_Tests = 552,
        PTx_CPC = 118,
        TPR_Power_Transfer_Phase = 352,
        E_1_3_14_POL_PTx_Pulse = 424,
        HPP19 = 281,
        S03_CFG_PTx = 540,
        ID008 = 334,
        CL_9_2_3_selectingCoils = 453,
        /// <summary>
        /// Invalid is an ordinary value, 477, as are UNKNOWN (136) and qiSectionUnknown (516). None
        /// of them is 0, so an unassigned SectionID matches none of them.
        /// </summary>
        Invalid = 477,
        ERT_WPT = 514,
        PTx_Tests = 181,
        S07_RES = 398,
        S13 = S_13,
        Phase_Configurations_Power_Transfer_Phase = 444,
        CONNECTED_SECTION = 348,
        Sec_8_3_3 = 259,
        PTXAuthChanllge = 488,
        Power_Transmitter_Compliance = 461,
        Tx_15mm_PARAMS_SECTION_WITHOUT_TEMPERATURE_SENSING_NO_FOD = 530,
        O = 363,
        INPUTPOWERTRANSFERTEST = 367,
        A11_S3_9 = 518,
        Null_Section__Not_Start_Reference = 364,
        TD_1_1_2_Section1314 = 290,
        Section_2_6_5 = 323,
        CPX_ILL_SId = 428,
        QI_V_1_3_TPR = 548,
        C = 119,
        ID_V1_High_Power_Area_20 = 493,
        Section_15 = Section15,
        PROP_TESTER = 291,
        A5 = 387,
        XFSTU = 413,
        ILLEGALPKTS_SEC9 = 390,
        for939a = 277,
        S08_WPID = 418,
        PTX_CPX_NEG = 286,
        SEC9_3 = 392,
        PL1 = 386,
        Foreign_Object_Detection = 546,
        S7_x_IllegalPackets = 394,
        Section00 = 112,
        S17 = 397,
        PTM = 471,
        S_13 = 271,
        SPEC_SECTION_9 = 423,
        _7_2_1 = 248,
        U29 = 262,
        Speccompliances = 505,
        _3_ADT__Authentication_Msg = 439,
        EPT_Plan_B_reports = 384,
        SEC_8_2 = 105,
        SEC_v_2_0 = 525,
        _21 = 319,
        _8_1_Qi_Command_Application_specific_Details_Bitwise_list_for_Command_0x38_SRQ_or_Request = 402,
        CPx_Sec_9 = 422,
        QI_Test_v_1_4 = 452,
        GROUP5_SEC8_NORMAL_COIL_PLACEMENT = 403,
        WPT_1_3_3_Base_Negotiation = 411,
        QA_S11 = 267,
        _13_753 = 492,
        SECTIONID_0_1_3 = 445,
        ContractPhase = 102,
        Section03 = 88,
        SID12 = 478,
        SEC_4_3_2 = 515,
        BSL_Test_Cases = 232,
        PTx1 = 409,
        FIRMWARE_UPDATE = 335,
        EPP_6 = 333,
        POWER_S11_EPT = 447,
        Sec6_2_RP_7_1 = 357,
        TestStartAPX = 282,
        DataStreamwithoutTarget = 442,
        Seventeen = 538,
        _7_2_A_ = 261,
        POLICE = 486,
        NegativeTests = 523,
        COMPLIANCE_TESTCASES_5W_COIL = 304,
        V_2_0 = 501,
        S7_SQX = 405,
        RCBSUTS05 = 332,
        B_Power_Transfer_Phase_Packets = 441,
        S11_test_mode_control = 440,
        SEC_04_SEND_IDENTIFICATION_PACKET = 321,
        Messaging = 542,
        RAC = 503,
        SECTION_3 = 258,
        NEG_S07_RPR = 399,
        _2_1 = 356,
        Section_14 = section14,
        S4 = 129,
        SubClause_3_13_8_2 = 372,
        TestProcedureSectionID = 338,
        _4_8_4 = 455,
        S13_Power_Transfer_Phase = 520,
        AUTO = 265,
        Protection_Assertion = 239,
        BUTTON_COIL = 435,
        sPOWTRANS = 174,
        V_Section = 138,
        QI_LPP_TEST = 375,
        RPT_NEG_S07_SQX = 401,
        SectionID7_20_1 = 474,
        _11 = SECTION_11,
        FOD_CONFORMANCE = 434,
        TC_12 = 476,
        PTx_Full_Load_Perf__FOD__Sec_13 = 301,
        EPP_CPX = 270,
        Digital_Ping_null = 275,
        Annex_C4_4_3 = 316,
        Proximity = 517,
        eMP = 480,
        REGULATOR = 408,
        FSKCommunications = 482,
        POW = 458,
        S5_PTMC_Null_Coil = 484,
        _1_0_V_2_0_Mandatory_Tests = 483,
        One = 462,
        Disconnected_Load_Tests = 353,
        SEC_3_3_5_5_CLOSE_PROXIMITY = 264,
        TPR_5_43_Negotiation_Phase_Semantics_23 = 417,
        SECTSRM = 491,
        EPP_3A_Output_Power = 494,
        TX_COMMUNICATION_SUBTEST_SECTION = 497,
        Additional_beyond_WPC_v_1_3_Requirements = 500,
        Section02 = 113,
        Section_11 = SECTION_11,
        PTX_SECTION = 188,
        Control = control,
        section_G3 = 457,
        SectionID_6_2_1 = 431,
        GRQPktMsgData = 421,
        Section_7_9 = 383,
        PARALLEL_COIL_SECTION = 341,
        QI_TEST_VALIDATION = 380,
        PRE_PWR_XFER = 489,
        Optional_4 = 499,
        _A23_FOREIGN_OBJECT_DETECTION_MEASUREMENT = 368,
        FC2COM_COM_GEN_NEG_8 = 395,
        _PTx = PTx,
        Configuration_and_Measurement = 328,
        Section2_2_9 = 536,
        SQX = 163,
        POW_S15 = 469,
        TX75 = 226,
        _9_2_1_3_1__Connected__Load = 531,
        Section_4A_Monitor_Interface = 344,
        _11_3 = 460,
        SecionIDAll = 21,
        AFA35UltraAFA35UltraReducedPower5W_StaticPosition = 382,
        PTX_CPM_RNG_S07 = 524,
        RPT_NEG_S07_FW_FOD = 400,
        EPP = 44,
        NR_CPX_SUBPART3 = 137,
        Section_7_2 = 527,
        MainATF = 485,
        VERSION_0 = 296,
        BPP5 = 342,
        Read_Only_and_write_Allowed = 299,
        S01 = 300,
        iTestComplianceSettings = 285,
        PowerSignalCharacteristics = 355,
        ABSTRACT_LOAD_POWER = 532,
        S09 = 533,
        SingleDevSingleCoil = 404,
        ID_D_1 = 303,
        Section_Previous_Power_Transfer_Tests = 359,
        _10c = 449,
        POWER_EXCHANGE = 22,
        _14_0 = 379,
        SECTION_9_0 = 396,
        QI_APP_133_PTx_APx_Content_Chain = 280,
        Alignment = 509,
        C4_3_1_1_3_2_8 = 549,
        VII = 425,
        e15mV_ExtendedRange = 535,
        _9_2_3_1 = 534,
        Sec_8_APTx = 320,
        Section_8_2_2_1 = 537,
        Primary_Phase_power_transfer_phase = 450,
        AuthenticationTestsTPR = 539,
        PLA = 432,
        CURRENT_V2_0_0 = 513,
        SectionID_03 = 504,
        sec7 = 349,
        NEGOT_S09 = 420,
        I_CFG = 310,
        FOD_TEST = 370,
        DesignControlParameters = 550,
        Power_Transfer_Phase_Tests = 459,
        SectionIDMPP = 61,
        SECTION_9_3 = 241,
        QiCompliance_v_2_0 = 510,
        /// <summary>
        /// ProximityPowerClass9, at 553, is the largest SectionID value. Numbers up to it are not
        /// all named, so Enum.IsDefined, not a range check, tells whether a stored integer is a
        /// section.
        /// </summary>
        ProximityPowerClass9 = 553,
    }

    /// <summary>
    /// Numbering starts at 1, so 0 is unnamed. The first five members count 1 to 5, and the
    /// explicit members continue 6 to 15 in order, giving one name for each value from 1 to 15.
    /// </summary>
    public enum SectionID_PPDE_1_0
    {
        quavilorPpdeV110FrequencyModulation = 1,
        quavilorPpdeV110SystemControlRequirement,
        quavilorPpdeV110FodDetection,
        quavilorPpdeV110OverVoltageProtection,
        quavilorPpdeV110ThermalPerformance,
        /// <summary>
        /// The explicit 6 equals what counting would give here. Inserting a member among the first
        /// five would push the fifth to 6, making it a second name for
        /// Frequency_Modulation_COM_MOD_Depth.
        /// </summary>
        Frequency_Modulation_COM_MOD_Depth = 6,
        PCONTROL = 7,
        Sec_5_non_digital_ping = 8,
        Tx_Generic = 9,
        FOD_Testing = 10,
        Section_Sup_2_7_2 = 11,
        Section7and8 = 12,
        ePin1_11 = 13,
        PPDE_10_MTPR = 14,
        PPDE_Phase_Active_Load_Control = 15,
    }

    /// <summary>
    /// Every value is written out, 1 to 12 in declaration order, and 0 has no name.
    /// </summary>
    public enum SectionID_PPDE_2_0
    {
        zaldeTec_ProtocolTests = 1,
        SID_01_PowerSourceCapabilities = 2,
        Section_5_12 = 3,
        Sec_10_0_3 = 4,
        TX = 5,
        PP_TX_AUTH_3_0 = 6,
        ADC_Data_Packets_Check = 7,
        Authentication = 8,
        Section10_108 = 9,
        BSUT_ERRORCHECK_POWERERROR_TC2 = 10,
        TD_10_1_TO_10_2_CAPABILITIES_NEGOTIATION_PHASE = 11,
        PPDE = 12,
    }

    /// <summary>
    /// The first eight members count 1 to 8. Explicit values up to 85 then follow, written out of
    /// order. As with the other section enums, no member is 0.
    /// </summary>
    public enum SectionID_V201
    {
        Ping_Phase = 1,
        Configuration_Phase,
        Power_Transfer_Phase,
        Negotiation_Phase,
        ConnectedAndDisconnected,
        LoadModulation,
        PrePowerAndInPower,
        FrequencyShifyKeys,
        S2_Negotiation = 9,
        S11_Power_Transfer = 10,
        COMM_TESTS = 12,
        POWER_TRANSFER_PACKET_CONTROLLER = 13,
        /// <summary>
        /// ForeignObjectDetectionPowerLossMethod is 56, though written between 13 and 14. The run
        /// from 9 to 16 continues around it, with S_11 supplying 11 further down.
        /// </summary>
        ForeignObjectDetectionPowerLossMethod = 56,
        FullPowerTransferPhase = 14,
        SectionIDSSK = 15,
        BPP_MPP = 16,
        REQUIREMENTSECTION_8 = 18,
        REQUIREMENTSECTION_7 = 19,
        ID_7 = 20,
        BPP_MPPPowerPropagation = 21,
        PRX_CPX_PNG = 22,
        TestSpecific = 23,
        PhaseII = 24,
        SECTION_ID_POWER_TRANSFER = 25,
        BPP_PowerTransferPhase = 26,
        BPP = 54,
        SECTION_COMMUN_INTERFACE = 31,
        /// <summary>
        /// BPPPowerTransferPhase is an alias of BPP_PowerTransferPhase (26). BPP alone is 54 and
        /// BPPorMPP is 27.
        /// </summary>
        BPPPowerTransferPhase = BPP_PowerTransferPhase,
        BPPorMPP = 27,
        QEN_PT_MIN = 75,
        MPPCalibrationData_SectionID_V201 = 28,
        CommunicationandControlphase = 29,
        /// <summary>
        /// V201Section_11 refers to Section_11, declared lower down as 32. S_11 is 11 and
        /// S11_Power_Transfer is 10, so three section-11 names hold three values.
        /// </summary>
        V201Section_11 = Section_11,
        FNPT = 33,
        SEC_4_4 = 34,
        PowerTranferSection = 35,
        COMPLIANCE_TR = 36,
        Section_8_3_15 = 37,
        NegotiationPhase_Method1_and_2 = 38,
        Section_8_3_Negotiation_Phase = 40,
        PTPWPhase_Sec_3 = 30,
        EPPNEG = 41,
        EPP = 42,
        NGO = 43,
        BPPNegotiationPhase = 45,
        DisplayPortalAlert_Method_1_and_2 = 46,
        Section_4 = 65,
        testMode_V201 = 51,
        _6 = 48,
        Section_7_2 = 72,
        MasterIdentificationSection = 49,
        InPowerTransfer = 60,
        S_11 = 11,
        SearchDevicePower_Section = 50,
        secPhysicalLayer = 79,
        CEP_EPT = 52,
        CPX_NEG = 84,
        CFG_MESSAGES = 53,
        PING_FROM_PING_PHASE = 67,
        Section_11 = 32,
        _7_0_CE_PACKET_QUALIFICATION_FOLLOWING_ALIGNMENT = 61,
        Connected_Load = 55,
        Power_Transfer_Phase_Requests = 58,
        Negotiation_Phase_Supported_Requests_Section_7_2_3_1 = 39,
        SIDTPT_DETAILED = 59,
        MANUFACTURERSECTION = 17,
        PRX_CPX_NEG_SUST = 62,
        MPP = 63,
        PT_NP_PROT_9_1_1 = 64,
        Compliance_Test_EPP_Sec3_8_3_X = 44,
        CPX_BASE_BPX_NEG_S10_PRC__VALI_REQ_ERR = 66,
        FrequencyShiftKeying = 57,
        Section3_Power_Transfer_Phase = 68,
        Compliance_Section = 69,
        ConfigPhase_Idx = 47,
        POWER_TRANSFER_MUTUAL_EXIT = 70,
        PowerTransferPhaseTests = 71,
        SectionID_11_5_1_4_PTx_to_PRx_Pow_Negotiation_Tests = 73,
        S1_3_2_Section11_3 = 76,
        Power_Transfer_Messaging__Test_S11 = 77,
        Section_Tier1 = 78,
        POWER_TRANSFER_PHASE_1_3 = 80,
        PT_MP_EN_3_5_3 = 81,
        PDX_PRX_CFG = 82,
        CNF_Chk_Pwr_Trans = 83,
        CONFIGURATION_PHASE_Tests = 85,
    }

    /// <summary>
    /// SINGLE is 0 and the default, and CONTINUOUS and STOP count 1 and 2. Runtime_Config uses
    /// similar words at other numbers (Once 1, Continuous 2, Stop 3), so casting one enum to the
    /// other by value changes the meaning.
    /// </summary>
    public enum SequenceState
    {
        SINGLE = 0,
        CONTINUOUS,
        STOP
    }

    /// <summary>
    /// ZOOM_IN is 0, and NONE comes last at 9. An unassigned SignalActivity therefore reads as
    /// ZOOM_IN, not NONE.
    /// </summary>
    public enum SignalActivity
    {
        ZOOM_IN = 0,
        ZOOM_OUT,
        PAN,
        FIT,
        UNDO,
        MOVE,
        SCREEN_SHOT,
        UpdateMarkerH,
        UpdateMarkerV,
        NONE,
    }

    /// <summary>
    /// End_Negotiation to Recalibration_support (0 to 6), rpr (7), Reserved1 (0xEF), Proprietary0
    /// (0xF0) and Proprietary1 (0xFF) fit in one byte. None and every later member sit at 0x100 or
    /// above. From 257 to 301, each integer is used once except 297, which has no name.
    /// </summary>
    public enum SpecificRequest
    {
        End_Negotiation = 0,
        Guaranteed_Power = 1,
        Received_Power_Packet = 2,
        FSK_Parameters = 3,
        Maximum_Power = 4,
        Reping_delay = 5,
        Recalibration_support = 6,
        /// <summary>
        /// Reserved1 is 239. Values 8 to 238 have no member.
        /// </summary>
        Reserved1 = 0xEF,
        Proprietary0 = 0xF0,
        Proprietary1 = 0xFF,
        /// <summary>
        /// None is 256, one past the byte range, so it differs from every request code below it. An
        /// unchecked cast to byte keeps only the low eight bits. None would become 0,
        /// End_Negotiation's value, and FreqRequest (263) would become 7, rpr's value.
        /// </summary>
        None = 0x100,
        ReportLocalFODThresholdTemperatures = 257,
        FullPower = 259,
        CenterTaped = 260,
        AveRxPowerPkt = 258,
        LineVoltage = 261,
        BridgeVoltage = 262,
        Data_Packet_FSKTransmit_Window_In_Send = 287,
        FreqRequest = 263,
        DeActivateGenericQ = 264,
        DeActivateSpecificQ = 265,
        MaximumSRQ = 266,
        Empty = 267,
        TXIDP5 = 269,
        eSR_AppDataMsg = 284,
        Fulldata = 270,
        PicoBNCPin1 = 268,
        Algorithm = 271,
        /// <summary>
        /// The member named _1 is 295, not 1; Guaranteed_Power holds 1.
        /// </summary>
        _1 = 295,
        FourPPPreambleDelay = 272,
        FSKPulse = 273,
        QiSendsNext_DebugInfoRequest = 296,
        BitrateLDO = 274,
        CV_Cfg_RPP = 275,
        TxTestId_Frequency_Modulation = 276,
        fsk = 277,
        FSK_parameter_support = 278,
        RPP = 279,
        /// <summary>
        /// Despite its name, _0x100 is 280 (0x118). None is the member at 0x100.
        /// </summary>
        _0x100 = 280,
        SRQTXmodulation = 281,
        LOWER_LIMIT = 282,
        Continue = 283,
        PingGT_CAPTURE_PING_PACKET_ONLY = 286,
        PP_TX0 = 288,
        SRQ_NA = 289,
        DMAA = 290,
        ACK_MODE = 291,
        DSM_START_STOP_RECORDING = 292,
        End_Power_Transfer = 285,
        MPP_and_PT_NPSTA_PTO_and_PerUserBeforeSRQ = 293,
        N_A = 294,
        /// <summary>
        /// rpr fills 7, the slot after Recalibration_support, although it is declared among the
        /// values above 256.
        /// </summary>
        rpr = 7,
        N0_REQ = 298,
        DMA3_4x90 = 299,
        ContinuousAnyMsg = 300,
        _Service_FSK_TimingCharacterstics = 301,
    }

    /// <summary>
    /// This enum has two parallel ranges. Members with a two-digit hex suffix hold the code itself:
    /// 0 to 5, 0xEF, and every value from 0xF0 to 0xFF. The members after Proprietary_FF hold 0x100
    /// to 0x122, each once, plus aliases. End_Negotiation_00 is 0, but End_Negotiation is 0x104,
    /// and EndNegotiation aliases the latter.
    /// </summary>
    public enum SpecificRequestField
    {
        End_Negotiation_00 = 0,
        Guaranteed_Power_01 = 1,
        Received_Power_Packet_Type_02 = 2,
        FSK_parameters_03 = 3,
        Maximum_Power_04 = 4,
        Reserved_05 = 5,
        /// <summary>
        /// Reserved_EF is 0xEF; values 6 to 0xEE have no member.
        /// </summary>
        Reserved_EF = 0xEF,
        Proprietary_F0 = 0xF0,
        Proprietary_F1 = 0xF1,
        Proprietary_F2 = 0xF2,
        Proprietary_F3 = 0xF3,
        Proprietary_F4 = 0xF4,
        Proprietary_F5 = 0xF5,
        Proprietary_F6 = 0xF6,
        Proprietary_F7 = 0xF7,
        Proprietary_F8 = 0xF8,
        Proprietary_F9 = 0xF9,
        Proprietary_FA = 0xFA,
        Proprietary_FB = 0xFB,
        Proprietary_FC = 0xFC,
        Proprietary_FD = 0xFD,
        Proprietary_FE = 0xFE,
        /// <summary>
        /// In the upper range, each proprietary code maps to 0x10a plus its offset from 0xF0.
        /// Proprietary_0XF0 is 0x10a, Proprietary_0XF5 is 0x10f and Proprietary_0XFF is 0x119, and
        /// the F1 entry is spelled Proprietary_0XCF1 at 0x10b. Subtracting 0x100 does not give the
        /// lower code: End_Negotiation is 0x104, and 0x104 minus 0x100 is 4, Maximum_Power_04's
        /// code.
        /// </summary>
        Proprietary_FF = 0xFF
        , CP_MASK = 0x121
        , MinimumPower = 0x101
        , Req_GP = 0x11a
        , FSK_Parameters = 0x106
        , MaximumPower = Maximum_Power
        , Maximum_Power = 0x107
        , Proprietary_0XFC = 0x116
        , CalibrationPacketMask = 0x103
        , Proprietary_0XFE = 0x118
        , GP_MASK = 0x11f
        , Proprietary_0XF2 = 0x10c
        , Reserved = 0x11e
        , Proprietary_0XF6 = 0x110
        , Proprietary_0XF9 = 0x113
        , Reserved_0XEF = 0x109
        , Proprietary_0XF5 = 0x10f
        , Proprietary_0XF8 = 0x112
        , Req_MP = 0x11b
        , EndNegotiation = End_Negotiation
        , Req_DP_7475_7717 = 0x11d
        , Proprietary_0XFB = 0x115
        , Proprietary_0XFF = 0x119
        , Proprietary_0XF4 = 0x10e
        , Proprietary_0XFA = 0x114
        , Proprietary_0XCF1 = 0x10b
        , Guaranteed_Power = GuaranteedPower
        , Reserved_0X05 = 0x108
        , GuaranteedPower = 0x102
        , End_Negotiation = 0x104
        , PingResponseDelay = 0x100
        , Proprietary_0XFD = 0x117
        , Signal_strength = 0x11c
        , ReceivedPowerPacketType = Received_Power_Packet_Type
        , PWR_CNTL_CAPABILIY = 0x122
        , MP_MASK = 0x120
        , FSKParameters = FSK_Parameters
        , Proprietary_0XF7 = 0x111
        , Received_Power_Packet_Type = 0x105
        , Proprietary_0XF0 = 0x10a
        , Proprietary_0XF3 = 0x10d
    }

    /// <summary>
    /// Codes 0 to 7 and 0xF0 to 0xFF keep their own numbers, and the remaining members fill 8 to
    /// 0x12 and 0x10b to 0x12e. Names with 0x in the suffix hold the code (Proprietary_0xF5 is
    /// 0xF5). Names without it hold a value above 0x100 (Proprietary_F5 is 0x113), so the two
    /// spellings are not interchangeable.
    /// </summary>
    public enum SpecificRequestField_1_3
    {
        End_Negotiation = 0,
        Guaranteed_Load_Power = 1,
        Received_Power_reporting = 2,
        FSK_configuration = 3,
        Reference_Power = 4,
        Re_ping_delay = 5,
        Recalibration_support = 6,
        Power_Control_Hold_Off = 7,
        Proprietary_0xF0 = 0xF0,
        Proprietary_0xF1 = 0xF1,
        Proprietary_0xF2 = 0xF2,
        Proprietary_0xF3 = 0xF3,
        Proprietary_0xF4 = 0xF4,
        Proprietary_0xF5 = 0xF5,
        Proprietary_0xF6 = 0xF6,
        Proprietary_0xF7 = 0xF7,
        Proprietary_0xF8 = 0xF8,
        Proprietary_0xF9 = 0xF9,
        Proprietary_0xFA = 0xFA,
        Proprietary_0xFB = 0xFB,
        Proprietary_0xFC = 0xFC,
        Proprietary_0xFD = 0xFD,
        Proprietary_0xFE = 0xFE,
        Proprietary_0xFF = 0xFF,
        /// <summary>
        /// The suffix-only names run Proprietary_F0 0x10f, F1 0x110, F2 0x111, then F4 0x112 and
        /// one more per step up to FF at 0x11d. Proprietary_F3 is a second name for 0x110, so FB is
        /// 0x119.
        /// </summary>
        Proprietary_FB = 0x119,
        FFSK_Configuration = 0x11e,
        /// <summary>
        /// The ProprietaryN_Start values span 0x11f to 0x12e. Proprietary1_Start and
        /// Proprietary3_Start share 0x11f, and Proprietary2_Start is 0x120. From Proprietary4_Start
        /// (0x121) each N adds one, so Proprietary12_Start is 0x129 and Proprietary17_Start is
        /// 0x12e.
        /// </summary>
        Proprietary12_Start = 0x129,
        MinimumPower = 0x10c,
        /// <summary>
        /// Reserved is 0x12 (18) and closes the low run from 8 to 0x12. That run is made of the
        /// SRQ_ members (8 to 0xe), Proprietary255 (0xf), Proprietary (0x10), XPv1_3 (0x11) and
        /// this member.
        /// </summary>
        Reserved = 0x12,
        SRQ_GP = 0xd,
        Proprietary_F3 = Proprietary_F1,
        Proprietary13_Start = 0x12a,
        Proprietary5_Start = 0x122,
        SRQ_RCS = 0x8,
        Proprietary1_Start = 0x11f,
        SRQ_REP = 0x9,
        Proprietary7_Start = 0x124,
        XPv1_3 = 0x11,
        Proprietary4_Start = 0x121,
        Proprietary_FD = 0x11b,
        Proprietary9_Start = 0x126,
        PingResponseDelay = 0x10d,
        Proprietary_F9 = 0x117,
        Proprietary2_Start = 0x120,
        SRQ_RPH = 0xc,
        Proprietary3_Start = Proprietary1_Start,
        Proprietary_F5 = 0x113,
        Proprietary_FC = 0x11a,
        /// <summary>
        /// Proprietary255 is 15, not 255; the code 255 belongs to Proprietary_0xFF.
        /// </summary>
        Proprietary255 = 0xf,
        SRQ_FOD = 0xb,
        Proprietary_F8 = 0x116,
        Proprietary8_Start = 0x125,
        SRQ_PTx = 0xa,
        Proprietary16_Start = 0x12d,
        Proprietary_F6 = 0x114,
        Proprietary_FF = 0x11d,
        Proprietary11_Start = 0x128,
        Proprietary_F0 = 0x10f,
        Proprietary_FE = 0x11c,
        Proprietary10_Start = 0x127,
        Proprietary17_Start = 0x12e,
        Proprietary_F1 = 0x110,
        Proprietary14_Start = 0x12b,
        Proprietary_F2 = 0x111,
        Proprietary_F4 = 0x112,
        CalibrationPacketMask = 0x10e,
        Proprietary_FA = 0x118,
        Proprietary_F7 = 0x115,
        Proprietary15_Start = 0x12c,
        SRQ_EN = 0xe,
        Proprietary = 0x10,
        GuaranteedPower = 0x10b,
        Proprietary6_Start = 0x123,
    }

    /// <summary>
    /// Codes 0 to 6 and 0xF0 to 0xF8 come first with their own numbers. The later members fill 0xF9
    /// to 0x125 once each, so 0xF0 through 0x125 is covered without a gap.
    /// Specific_Request_PLA_ID_0xA0 stands alone at 0xA0.
    /// </summary>
    public enum SpecificRequestField_MPP
    {
        End_Negotiation = 0,
        Guaranteed_Load_Power = 1,
        Received_Power_reporting = 2,
        FSK_configuration = 3,
        Reference_Power = 4,
        Re_ping_delay = 5,
        Recalibration_support = 6,
        Frequency_Selection_0xF0 = 0xF0,
        Reserved_F1 = 0xF1,
        Chime_Decision_0xF2 = 0xF2,
        Power_Level_Low_0xF3 = 0xF3,
        Power_Level_High_0xF4 = 0xF4,
        Cloak_Ping_Delay_Low_0xF5 = 0xF5,
        Power_Control_Profile_0xF6 = 0xF6,
        Cloak_Ping_Delay_High_0xF7 = 0xF7,
        Cloak_Detect_Ping_Delay_0xF8 = 0xF8,
        //MPP specific request
        Specific_Request_PLA_ID_0xA0 = 0xA0,
        /// <summary>
        /// This member and those from 0xf9 to 0xfe take the byte codes above
        /// Cloak_Detect_Ping_Delay_0xF8, so they fit in one byte. Req_MoreInfo at 0x100 and all
        /// larger values do not.
        /// </summary>
        Req_Power_Devliery_Parameters = 0xff,
        Req_MPP_Power_Transfer_limit = 0x101,
        SRQPreAuthenticationStarted = 0x106,
        SRQ_PLA = 0x124,
        EnableEnergyDetection = 0xfb,
        Req_FOD_Parameters_Part1 = 0xfe,
        /// <summary>
        /// Where an SRQ_ name has an SR-prefixed counterpart, it sits 0xe above it. For example,
        /// SRCloakH is 0x110 and SRQ_CLOAKH is 0x11e, SRPcp is 0x10f and SRQ_PCP is 0x11d,
        /// FrequencySel is 0x109 and SRQ_FREQSEL is 0x117, and SRCloakDetect is 0x111 and
        /// SRQ_DETECT is 0x11f.
        /// </summary>
        SRQ_CLOAKH = 0x11e,
        SRQ_PCP = 0x11d,
        SRChime = 0x10b,
        Req_MPP_SSR_Cofiguration = 0x102,
        SRQAuthenticationStarted = 0x107,
        SELECTED_FREQUENCY_CONFIGURATION = 0x116,
        SRQNegotiationStarted = 0x105,
        EnableType4Operation = 0xfa,
        SRQ_DETECT = 0x11f,
        SRCloakH = 0x110,
        SRQFodStarted = 0x103,
        NEW_REFERENCE_POWER = 0x125,
        SysOpEdsEnable = 0xfd,
        SRQ_EGPL = 0x11a,
        Req_MoreInfo = 0x100,
        SRReservedFor249 = 0x112,
        NCPSkipEnable = 0xfc,
        SRQ_CHIME = 0x119,
        SRQAFPStarted = 0x104,
        EnablePccTypeoneFlag = 0xf9,
        SRQParameterValueChanged = 0x108,
        SRReserved = 0x10a,
        SRReservedFor251 = 0x114,
        SRCloakDetect = 0x111,
        SRPcp = 0x10f,
        /// <summary>
        /// The suffixes of RESERVED_F9 to RESERVED_FC are not their values; those members are 0x120
        /// to 0x123. The codes 0xF9 to 0xFC belong to EnablePccTypeoneFlag, EnableType4Operation,
        /// EnableEnergyDetection and NCPSkipEnable, and RESERVED_EF is 0x118.
        /// </summary>
        RESERVED_F9 = 0x120,
        RESERVED_FC = 0x123,
        RESERVED_FA = 0x121,
        SRReservedFor250 = 0x113,
        FrequencySel = 0x109,
        SREGPH = 0x10d,
        SRQ_FREQSEL = 0x117,
        SRReservedFor252 = 0x115,
        RESERVED_EF = 0x118,
        SREGPL = 0x10c,
        SRQ_CLOAKL = 0x11c,
        SRQ_EGPH = 0x11b,
        RESERVED_FB = 0x122,
        SRCloakL = 0x10e,
    }

    /// <summary>
    /// Complete is 0, so an unassigned Status reads as Complete. Completed is a different value, 3,
    /// and None sits at 2 between InComplete and Completed.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// pass
        /// </summary>
        Complete = 0,

        /// <summary>
        /// in complete
        /// </summary>
        InComplete,

        None
        , Completed = 3
    };

    /// <summary>
    /// Success is 0, so default(StatusCode) is Success. NONE counts on to 2, and START and STOP are
    /// fixed at 3 and 4. Inserting a member before NONE would make NONE 3, a second name for START.
    /// </summary>
    public enum StatusCode
    {
        /// <summary>
        /// Success 0
        /// </summary>
        Success = 0,

        /// <summary>
        /// Failure 1
        /// </summary>
        Failure = 1,

        NONE
        , START = 3
        , STOP = 4
    };

    /// <summary>
    /// Updates to be done on the user interface.
    /// </summary>
    public enum StatusUpdateEnum
    {
        /// <summary>
        /// Values count from Rectified_Voltage at 0 to SignalStrengthValue at 5 in declaration
        /// order. They are positional, so reordering lines renumbers them.
        /// </summary>
        Rectified_Voltage = 0,

        Rectified_Current,

        Coil_Temperature,

        Ambient_Temperature,

        /// <summary>
        /// Status testing
        /// </summary>
        Status,

        /// <summary>
        /// Status Paramameter value
        /// </summary>
        SignalStrengthValue,
    };

    /// <summary>
    /// Generic is pinned to 0x00, and the others count 1 to 4. Each Description repeats the member
    /// name.
    /// </summary>
    public enum SupportedCloakReasons
    {
        [Description("Generic")]
        Generic = 0x00,

        [Description("ThermallyConstrained")]
        ThermallyConstrained,

        [Description("InsufficientPower")]
        InsufficientPower,

        [Description("CoexMitigation")]
        CoexMitigation,

        [Description("EndOfCharge")]
        EndOfCharge
    }

    /// <summary>
    /// One member at 0, which is also the default of the type.
    /// </summary>
    public enum SupportedGetRequests
    {
        [Description("ChargeStatus")]
        Charge_Status = 0x00
    };

    /// <summary>
    /// Values follow declaration order, PROP1c at 0 up to PROP9 at 21, so the number in a name is
    /// not its position; PROP9 comes after PROP20. Lettered packets have a slash in their
    /// Description (PROP/1c), while bare numbers do not (PROP3).
    /// </summary>
    public enum SupportedPROPDataPackets
    {
        [Description("PROP/1c")]
        PROP1c,

        [Description("PROP/1d")]
        PROP1d,

        [Description("PROP/1e")]
        PROP1e,

        [Description("PROP/1o")]
        PROP1o,

        [Description("PROP/2c")]
        PROP2c,

        [Description("PROP/2d")]
        PROP2d,

        [Description("PROP/2e")]
        PROP2e,

        [Description("PROP/2o")]
        PROP2o,

        [Description("PROP3")]
        PROP3,

        [Description("PROP/3e")]
        PROP3e,

        [Description("PROP4")]
        PROP4,

        [Description("PROP/4e")]
        PROP4e,

        [Description("PROP5")]
        PROP5,

        [Description("PROP/5e")]
        PROP5e,

        [Description("PROP6")]
        PROP6,

        [Description("PROP7")]
        PROP7,

        [Description("PROP8")]
        PROP8,

        [Description("PROP/8e")]
        PROP8e,

        [Description("PROP12")]
        PROP12,

        [Description("PROP16")]
        PROP16,

        [Description("PROP20")]
        PROP20,

        /// <summary>
        /// PROP9 counts to 21, and Bit7_9PowerTransmitterdatapackets is fixed at 22 right after it.
        /// A packet added below PROP9 would also get 22 and become an alias.
        /// </summary>
        [Description("PROP9")]
        PROP9
        , Bit7_9PowerTransmitterdatapackets = 22
    }

    /// <summary>
    /// Single member LPM at 0, the default.
    /// </summary>
    public enum SupportedPowerModes
    {
        [Description("LPM")]
        LPM
    }

    /// <summary>
    /// Combined names are not bit combinations. EPP is 1 and EPP5 is 2, yet EPP_EPP5 is 4, while
    /// EPP | EPP5 gives 3, which is BPP_EPP. Each combination is its own number, and the values run
    /// from 0 to 129 with no gap.
    /// </summary>
    public enum SupportedPowerProfile
    {
        /// <summary>
        /// NONE and BPP are both 0. A profile value of 0 cannot tell which was meant, ToString may
        /// print either name, and default(SupportedPowerProfile) is that same 0.
        /// </summary>
        NONE = 0,
        BPP = 0,
        EPP = 1,
        EPP5 = 2,
        BPP_EPP = 3,
        EPP_EPP5 = 4,
        BPP_EPP5 = 5,
        BPP_EPP_EPP5 = 6,
        MPP = 7,
        EPP_MPP = 8,
        BPP_EPP_MPP = 9,
        MCPE = 10,
        MPP_MCPM_MCPE = 11,
        MPP_MCPE = 12,
        APP = 13,
        MPP_APP = 14,
        MPP15_MPP25 = 15,
        MPP15 = 16,
        MPP25 = 17,
        APP15 = 18,
        APP25 = 19,
        APP15_APP25 = 20,
        MPP15_APP15 = 21,
        MPP25_APP25 = 22,
        MPP15_MPP25_APP15_APP25 = 23,
        APP15_MPP25 = 24,
        EPP_MPP_MCPE = 25,
        BPP_EPP_MPP_MCPE_MCPM = 26,
        EPP_EPP5_MPP = 27,
        EPP5_MPP = 28,
        BPP_EPP5_MPP = 29,
        BPP_EPP_MPP_MCPE_MCPM_MPP15_MPP25 = 30,
        BPP_EPP_EPP5_MPP = 31,
        BPP_EPP_MPP_APP_MPP15_MPP25_APP15_APP25 = 32,
        BPP_EPP_EPP5_MPP_MPP15_MPP25_APP_APP15_APP25 = 33,
        EPP_MPP_MPP15_MPP25_APP_APP15_APP25 = 34,
        EPP_EPP5_MPP_MPP15_MPP25_APP_APP15_APP25 = 35,
        EPP5_MPP_MPP15_MPP25_APP_APP15_APP25 = 36,
        BPP_EPP5_MPP_MPP15_MPP25_APP_APP15_APP25 = 37,
        BPP_EPP_EPP5_MPP_APP = 38,
        EPP_MPP_APP = 39,
        EPP_EPP5_MPP_APP = 40,
        EPP5_MPP_APP = 41,
        BPP_EPP5_MPP_APP = 42,
        BPP_MPP_APP = 43,
        BPP_MPP_MPP15_MPP25_APP_APP15_APP25 = 44,
        MPP15_MPP25_MCPE = 45,
        MPP15_MPP25_MCPM_MCPE = 46,
        MPP25_MCPE_MCPM = 47,
        MPP_MPP15_MPP25 = 48,
        MPP_MPP15_MPP25_MCPE = 49,
        MPP_MPP15_MPP25_MCPM_MCPE = 50,
        EPP_MPP_MPP15_MPP25 = 51,
        EPP_MPP_MCPE_MPP15_MPP25 = 52,
        APP_APP15_APP25 = 53,
        BPP_EPP_MCPE_MCPM_MPP15_MPP25 = 54,
        EPP_MPP15_MPP25 = 55,
        EPP_MCPE_MPP15_MPP25 = 56,
        BPP_EPP_EPP5_MPP15_MPP25_APP15_APP25 = 57,
        EPP_MPP15_MPP25_APP15_APP25 = 58,
        EPP_EPP5_MPP15_MPP25_APP15_APP25 = 59,
        EPP5_MPP15_MPP25_APP15_APP25 = 60,
        BPP_EPP5_MPP15_MPP25_APP15_APP25 = 61,
        BPP_MPP15_MPP25_APP15_APP25 = 62,
        EPP_MPP_MCPE_MCPM_MPP15_MPP25 = 63,
        BPP_EPP_MPP_MCPE_MPP15_MPP25 = 64,
        EPP_MPP_MCPE_MCPM = 65,
        BPP_EPP_MPP_MCPE = 66,
        EPP_MCPE_MCPM_MPP15_MPP25 = 67,
        BPP_EPP_MCPE_MPP15_MPP25 = 68,
        Not_Implemented = 69,
        BPP_EPP_MPP15_MPP25 = 70,
        Extendedp = 71,
        Profile5W2 = 72,
        Profile15W = 73,
        Profile5W = 74,
        Profile2W = 75,
        Profile3W = 76,
        Profile4W = 77,
        MPP_15W_PWR = 78,
        /// <summary>
        /// MPP_15W is an alias of MPP_15W_PWR (78). MPP_15W_MPP (120) and MPP_15W_NonPWR (124) are
        /// different values despite the shared prefix.
        /// </summary>
        MPP_15W = MPP_15W_PWR,
        Profile2W5W = 79,
        Profile25W = 80,
        Profile30W = 81,
        MPP_10W = 82,
        MPP_7W5 = 83,
        MPP_5W = 84,
        Profile70W = 85,
        Profile50W = 86,
        MPP_HPP2_5W = 87,
        MPP_OTPS_5W = 88,
        MPP_LowV_5W = 89,
        MPP_HiVrip_5W = 90,
        MPP_HiS_5W = 91,
        MPP_LoS_5W = 92,
        Xirvik5W = 93,
        BPP_A11_eSIM = 94,
        BPP_A11_LP = 95,
        Common = 96,
        EPP_A11_PL = 97,
        EPP_5W = 98,
        WAU = 99,
        BPP_5W = 100,
        WAO = 101,
        EPP_15W = 102,
        EPP_30W = 103,
        EPP_7_5W = 104,
        EPP_15W_1_9 = 105,
        EPP_45W = 106,
        EPP_60W = 107,
        EPP_7_5W_MSC = 108,
        EPP_15W_MSC = 109,
        EPP_30W_MSC = 110,
        EPP_45W_MSC = 111,
        EPP_60W_MSC = 112,
        EPP_7_5W_AirFuel = 113,
        EPP_15W_AirFuel = 114,
        EPP_30W_AirFuel = 115,
        EPP_45W_AirFuel = 116,
        EPP_60W_AirFuel = 117,
        MPP_25W = 118,
        MPP_25W_9_2_3_1 = 119,
        MPP_15W_MPP = 120,
        MPP_8_3EC0_0 = 121,
        MPP_8_3EC1_300 = 122,
        MPP_8_3EC0_5F0 = 123,
        MPP_15W_NonPWR = 124,
        MPP_8_3EB_0 = 125,
        MPP_8_E8_9F = 126,
        MPP_8_3E5A_0 = 127,
        MPP_8_3EC1_0 = 128,
        T1_NONQ1_PROFILE = 129,
    };

    /// <summary>
    /// ExtendedProtocol is 0 and DPA is 1, both explicit.
    /// </summary>
    public enum SupportedProtocols
    {
        [Description("ExtendedProtocol")]
        ExtendedProtocol = 0x0000
        , DPA = 0x1
    }

    /// <summary>
    /// Values 0 to 3 are explicit and follow the order of the dotted numbers in the Descriptions.
    /// Version_1_2_4, at 0, is the default.
    /// </summary>
    public enum SupportedSpecification
    {
        [Description("1.2.4")]
        Version_1_2_4 = 0,

        [Description("1.3.3")]
        Version_1_3_3 = 1,

        [Description("2.0.0")]
        Version_2_0_0 = 2,

        [Description("2.1.0")]
        Version_2_1_0 = 3,
    };

    /// <summary>
    /// Values are positions 0 to 15, while names and Descriptions show the codes 0xF0 to 0xFF. A
    /// member's code is its value plus 0xF0; for example, _0xF5 is 5, and 5 + 0xF0 = 0xF5. The
    /// leading underscore is needed because a C# identifier cannot start with a digit.
    /// </summary>
    public enum SupportedSRQ_PROPDataPackets
    {
        [Description("0xF0")]
        _0xF0,

        [Description("0xF1")]
        _0xF1,

        [Description("0xF2")]
        _0xF2,

        [Description("0xF3")]
        _0xF3,

        [Description("0xF4")]
        _0xF4,

        [Description("0xF5")]
        _0xF5,

        [Description("0xF6")]
        _0xF6,

        [Description("0xF7")]
        _0xF7,

        [Description("0xF8")]
        _0xF8,

        [Description("0xF9")]
        _0xF9,

        [Description("0xFA")]
        _0xFA,

        [Description("0xFB")]
        _0xFB,

        [Description("0xFC")]
        _0xFC,

        [Description("0xFD")]
        _0xFD,

        [Description("0xFE")]
        _0xFE,

        [Description("0xFF")]
        _0xFF
    }

    /// <summary>
    /// Single member verSel at 0.
    /// </summary>
    public enum SupportedSpecificRequests
    {
        [Description("verSel")]
        verSel = 0x00
    }

    /// <summary>
    /// OFF is 0 and ON is 1, so an unassigned field reads as OFF.
    /// </summary>
    public enum SwitchState
    {
        OFF = 0,
        ON = 1,
    }

    /// <summary>
    /// The table names are const strings, so they can appear in switch labels and attribute
    /// arguments. A const is copied into each assembly that reads it when that assembly is built,
    /// so a changed string reaches another assembly only after that assembly is rebuilt.
    /// </summary>
    public static class TABLE_NAMES
    {
        public const string PACKET_LIST = "PacketList";

        public const string PACKET_DETAILS = "PacketDetails";

        public const string TEST_RESULTS_CONS = "TestResults";

        /// <summary>
        /// Despite FILE in its name, the value is a table name like its neighbours.
        /// </summary>
        public const string EYE_DIAGRAM_FILE = "EyeDiagramImageTable";
        public const string TEST_DATA = "TestData";

        //PropertyListAfterTestRun
        public const string PROP_TABLE_TestExec = "PropertyListAfterTestRun";

        //BPP PropertyListAfterTestRun
        public const string BSUTPROP_TABLE_TestExec = "BSUTPropertyListAfterTestRun";

        public const string TESTER_CONFIG_TABLE = "TesterConfigurationTableAfterTestRun";

        /// <summary>
        /// Table name for test packets.
        /// </summary>
        public const string TEST_RESULT_PKTS = "TestResultPkts";
    };

    /// <summary>
    /// Null is 0 and the default. Members count through NONE at 22, and after that every value is
    /// explicit, mostly in rising order up to 1362. Many values have several names: Start (35) is
    /// also StartTest, TestStart, START, START_TEST, eStart, start and others, and ToString on 35
    /// may print any of them. A formatted name is therefore not a stable key, and related names
    /// such as StartTestCase (83), START_TESTCASE (387), TestCaseStart (705) and STARTTESTCASE
    /// (720) are four separate values.
    /// </summary>
    public enum TestAction
    {
        /// <summary>
        /// Null test
        /// </summary>
        Null = 0x00,

        /// <summary>
        /// If coil is place on BS
        /// </summary>
        Coil_Place_On_Base_Station,

        /// <summary>
        /// If coil is remove from BS
        /// </summary>
        Coil_Remove_From_Base_Station,

        /// <summary>
        /// If FOD is place on BS
        /// </summary>
        FOD_Place_On_Base_Station,

        /// <summary>
        /// IF FOD is remove from BS
        /// </summary>
        FOD_Remove_On_Base_Station,

        /// <summary>
        /// If 5 W power is supply to BS
        /// </summary>
        Supply_2_5W_On_Base_Station,

        /// <summary>
        /// COil and FOD are placed simultaneously on BS
        /// </summary>
        Coil_FOD_Place_Simultaneously_on_BS,

        /// <summary>
        /// COil and FOD are removed simultaneously on BS
        /// </summary>
        Coil_FOD_Remove_Simultaneously_on_BS,

        /// <summary>
        /// Adjust TPR position to increase rectified voltage
        /// </summary>
        TPR_Position_Adjust_to_Incr_V_rect,

        /// <summary>
        /// Rectified Voltage is at maximum for FOM Post TPR
        /// </summary>
        Is_Rectified_Voltage_At_Maximum,

        /// <summary>
        /// Fault Condition status reset
        /// </summary>
        Reset_Fault_Condition,

        /// <summary>
        /// Authentication status
        /// </summary>
        Authentication_status,

        /// <summary>
        /// Increase z by 1mm
        /// </summary>
        Increase_z_By_1mm,

        /// <summary>
        /// PTX Initiate cloack entry
        /// </summary>
        PTx_Initiate_Cloak_Entry,

        /// <summary>
        /// PTX Initiate cloak Exit
        /// </summary>
        PTx_Initiate_Cloak_Exit,

        /// <summary>
        /// Place the coil on the other transmitter.
        /// </summary>
        Place_Coil_on_Other_Transmitter,

        /// <summary>
        /// Slide the TPR coil on another PTx to a strong coupling position.
        /// </summary>
        Slide_TPR_Coil_On_the_PTx,

        /// <summary>
        /// Stops sliding the TPR coil.
        /// </summary>
        Stop_Sliding_TPR_Coil,

        /// <summary>
        /// Enable the 'Active alignment at re-ping' function on the PTx.
        /// </summary>
        Enable_Active_alignment_function,

        /// <summary>
        /// Raise TPR coil by 0.5 mm
        /// </summary>
        Increase_radial_position_0_5mm,

        /// <summary>
        /// Power off and power on the primary device.
        /// </summary>
        PowerOff_PowerOn_PTx,

        /// <summary>
        /// Counting continues through this line and the next, so NONE is 22 and the explicit list
        /// starts at Undefined (23), with OpflexCaseChanged (25) written before PowerOnDut (24).
        /// Spelling variants are often different values, not aliases. RemoveCoil and six aliases
        /// are 27, but REMOVECOIL is 898, coilRemove is 466 and coilremove is 1265. PlaceCoil and
        /// placeCoil are 81, but Placecoil and PLACECOIL are 100, and POWER_UP aliases PowerUp (43)
        /// while POWERUP is 1106.
        /// </summary>
        ND,

        /// <summary>
        /// None
        /// </summary>
        NONE
        , Undefined = 23
        , OpflexCaseChanged = 25
        , PowerOnDut = 24
        , QIPROCESSCOMPLETED = 26
        , RemoveCoil = 27
        , Remove_Coil = RemoveCoil
        , Remove_COIL = RemoveCoil
        , Remove_TestCoil = RemoveCoil
        , REMOVE_COIL = RemoveCoil
        , REMOVE_COIL_ACTION = RemoveCoil
        , ACTION_REMOVE_COIL = RemoveCoil
        , AlignCoil = 28
        , UserEvent = 29
        , ScriptDefinedUI = 30
        , ScriptDefinedMppPlacements = 31
        , Moving_in = 32
        , Moving_out = 33
        , GeneralMessage = 34
        , Start = 35
        , StartTest = Start
        , TestStart = Start
        , START = Start
        , StartAction = Start
        , START_PHASE = Start
        , START_TEST = Start
        , TEST_START = Start
        , Start_Test = Start
        , Test_Start = Start
        , eStart = Start
        , start = Start
        , TEST_ACTION_START = Start
        , StartPacket = Start
        , REMOVE_RX = 36
        , PLACE_RX = 37
        , CLICKED_NO = 38
        , CLICKED_YES = 39
        , PowerOn = 40
        , PwrOn = PowerOn
        , Power_ON = PowerOn
        , POWER_ON = PowerOn
        , PowerON = PowerOn
        , Waitfor_sec = 41
        , POWER_DOWN = 42
        , PowerUp = 43
        , POWER_UP = PowerUp
        , CoilSel = 44
        , SearchObject = 45
        , ResetAndWaitForAttach = 46
        , PLACE_TARGET = 47
        , PlaceTarget = PLACE_TARGET
        , Wait = 48
        , WAIT = Wait
        , INSTRUCTION = 49
        , R_RemovalWait = 50
        , R_Placement_Verification = 51
        , Remove = 52
        , REMOVE = Remove
        , TestAction_Remove = Remove
        , remove = Remove
        , TEST = 53
        , PlacePCdOnCoil = 54
        , PlacePCToCoil = 55
        , Place = 56
        , PLACE = Place
        , place = Place
        , TestAction_Place = Place
        , POWER_TX_UPDATE = 57
        , COIL_DETACH = 58
        , PTX_CPX_Cloak = 59
        , PTX_Absent = 60
        , LPP = 61
        , Placement_Action = 62
        , PLACEMENT = Placement_Action
        , Placement = Placement_Action
        , Test_Placement = Placement_Action
        , Place_Dev_On_Coil = 63
        , BPP_PTx_Setup_required = 64
        , LiftFromPad = 65
        , Cycle = 66
        , Ping = 67
        , PING_ACTION = Ping
        , STP = 68
        , Place_TX_SCPC_COIL = 69
        , RM = 70
        , MV = 71
        , Latch = 72
        , LoadaTPD = 73
        , PlaceUnderCoil = 74
        , TEST_RUNNING = 75
        , FULL_POWER_TRANSFER = 76
        , CONNECT_BSUT = 77
        , Place_BSUT = 78
        , PLACE_BSUT = Place_BSUT
        , ePlaceBSUT = Place_BSUT
        , RemoveAllDevice = 79
        , ApplyInitialLoad = 80
        , PlaceCoil = 81
        , PlaceTestCoil = PlaceCoil
        , Place_Coil = PlaceCoil
        , PLACE_COIL = PlaceCoil
        , ACTION_PLACE_COIL = PlaceCoil
        , Place_coil = PlaceCoil
        , placeCoil = PlaceCoil
        , TEST_ACTION_PLACE_COIL = PlaceCoil
        , PlaceCustomerCoil = 82
        , StartTestCase = 83
        , Start_TestCase = StartTestCase
        , StartTestCase_action = StartTestCase
        , START_TEST_CASE = StartTestCase
        , Start_Test_Case = StartTestCase
        , Apply_Loading = 84
        , DetachFromCharger = 85
        , PlaceOnCharger = 86
        , PlacePTx = 87
        , PlaceTestPTx = PlacePTx
        , RemoveTestPTx = 88
        , APPLY_BSUT_COIL = 89
        , APPLY_LOAD_COIL = 90
        , RemovePTL = 91
        , DisplayCoilMessage = 92
        , VERIFY_TEST_SETUP = 93
        , CapturingMsg = 94
        , MoveOnFromDetectionPhase = 95
        , ptInitialization = 96
        , CLOSE = 97
        , Close = CLOSE
        , CheckDut = 98
        , PowerUp360KHz = 99
        , PLACECOIL = 100
        , Placecoil = PLACECOIL
        , fw_EnterBaseline = 101
        , fw_Place = 102
        , Attach = 103
        , TestActionAttach = Attach
        , PTxTestInit = 104
        , UserAction = 105
        , User_Action = UserAction
        , Place_Dongle = 106
        , Remove_Dongle = 107
        , Plcae = 108
        , ACTION_DETECT_REMOVAL = 109
        , DETECT = 110
        , ACTION_DETECT = DETECT
        , Detect = DETECT
        , eDetect = DETECT
        , COMM_ANALOG = 111
        , ACTIVATE = 112
        , Activate = ACTIVATE
        , Replace_DUT = 113
        , Locate_BPP = 114
        , ld_CHKPhase = 115
        , ld_OPth = 116
        , Modulation_Start = 117
        , Placement_On_Modulator = 118
        , Apply = 119
        , Polling_Disabled = 120
        , Polling_Enabled = 121
        , WAITFORDEVICE = 122
        , PLACEPRM = 123
        , UserTouchAction_NONE = 124
        , UserTouchAction_LOADDATAMESH = 125
        , Connect = 126
        , connect = Connect
        , RemoveObject = 127
        , Remove_Object = RemoveObject
        , Place_Object = 128
        , Place_PTx_Coil = 129
        , ChangeFrequncy = 130
        , Configuration_360 = 131
        , Power_Transferring = 132
        , REMOVE_TXCOIL = 133
        , INSERT_TXCOIL = 134
        , AddRemove = 135
        , AddBack = 136
        , SETUP = 137
        , TestActionSetup = SETUP
        , Convey_CLientreadytoTest_action_Pol = 138
        , TuneInDUT = 139
        , ConfirmPowerSignal = 140
        , CoilRemoved = 141
        , CoilPlaced = 142
        , COIL_PLACED = CoilPlaced
        , Remove_Load = 143
        , REMOVE_LOAD = Remove_Load
        , ApplyLoad = 144
        , Apply_Load = ApplyLoad
        , APPLY_LOAD = ApplyLoad
        , Comm = 145
        , PTx90IDTPwr = 146
        , STOP_TEST_CASE = 147
        , PLACE_UP_NRTH = 148
        , PLACE_UP_CNTR = 149
        , PTx_ON = 150
        , RX_PRU_Base = 151
        , StopPowerTransfer = 152
        , Stop_PowerTransfer = StopPowerTransfer
        , RemovePRU = 153
        , PlacePRU = 154
        , Anchor_Ping = 155
        , Repower = 156
        , Ignore_FOD = 157
        , Wait_Until_End_WPCPingDuration = 158
        , stopTransmitter = 159
        , startTransmitter = 160
        , STOP_DP_S = 161
        , START_DP_S = 162
        , XFER_DATA_PKT_TEST = 163
        , eLoadOn = 164
        , LOAD_ON = eLoadOn
        , LoadOn = eLoadOn
        , ePlaceCorrectProduct = 165
        , put = 166
        , PUT = put
        , Put = put
        , Place_Device_On_Testing_Platform = 167
        , Place_Device_On_Charging_Spot = 168
        , Place_Valid_COIL = 169
        , Place_PRC_OnRPP = 170
        , APPTEST_START = 171
        , APPTEST_NEXT = 172
        , BlackBoxPowerOn = 173
        , SendPing = 174
        , ADD_LOAD = 175
        , PlacePRUnitOnCoilA1 = 176
        , RemovePRUnit = 177
        , Place_PRU_Coil_1 = 178
        , Place_PRU_Coil_2 = 179
        , PowerRemove = 180
        , CoilIn = 181
        , PERFORM_LOAD_STEP = 182
        , INITIATE_PING = 183
        , TearDown_query = 184
        , power_on_query = 185
        , STAT_RESET = 186
        , Set = 187
        , SET = Set
        , Record = 188
        , UserRemovesObjectFromPad = 189
        , UserPlacesObjectOnCharger = 190
        , Exit_MPP = 191
        , RemoveDUT = 192
        , CodingTest = 193
        , Lower_FOCoil = 194
        , Insert_Spacer = 195
        , TA_SEND_PACKET = 196
        , TA_ADVANCE_PHASE = 197
        , coilDetection_CommuncationsEstd = 198
        , CoilDetection = 199
        , Place_Extended = 200
        , Load = 201
        , Negotiation = 202
        , Negotiation_Phase = Negotiation
        , Negotiate = Negotiation
        , PowerSignal_BeforePower = 203
        , ContInterPowerOnOff = 204
        , ContInterPowerOn = 205
        , RemoveCoilFromCharger = 206
        , ChargeCoilWith = 207
        , RemoveRec = 208
        , PlaceRec = 209
        , PlacePhone = 210
        , Place_Phone = PlacePhone
        , PlaceUTX_PhaseRectifier = 211
        , PTX_Available = 212
        , PowerLink1_Test_Mode = 213
        , REMOVE_RX_DEVICE = 214
        , PLACE_RX_DEVICE_ON_TX = 215
        , ReducePower = 216
        , MaximisePower = 217
        , PlaceDUT = 218
        , Place_DUT = PlaceDUT
        , ClickButton = 219
        , SetCouplingCoilA11 = 220
        , StartPowerTransfer = 221
        , START_POWERTRANSFER = StartPowerTransfer
        , START_POWER_TRANSFER = StartPowerTransfer
        , Start_PowerTransferPhase = StartPowerTransfer
        , Start_power_transfer = StartPowerTransfer
        , Start_Power_Transfer = StartPowerTransfer
        , Start_PowerTransfer = StartPowerTransfer
        , INSERT_COIL_BY_HAND = 222
        , PLACE_TESTER_CPX = 223
        , Communication = 224
        , CommunicationPhase = Communication
        , Power_transfer_Phase = 225
        , PowerTransferPhase = Power_transfer_Phase
        , PowerTransfer = Power_transfer_Phase
        , MaintainPower_PowerTransfer = 226
        , StartCharging_PowerTransfer = 227
        , PlaceDevice_MPP = 228
        , RemoveDevice_MPP = 229
        , Vout = 230
        , StartIPC = 231
        , Activate_OFF = 232
        , Activate_ON = 233
        , Loading = 234
        , MovePTU = 235
        , ConfigureDUT = 236
        , InsertCoil = 237
        , Insert_TestCoil = InsertCoil
        , INSERT_COIL = InsertCoil
        , CapturePoll = 238
        , StatrtProcess = 239
        , EnterDigitalPing = 240
        , PutDevice = 241
        , Remove_Or_PlaceDevice = 242
        , Place_Device = 243
        , PlaceDevice = Place_Device
        , Place_TestDevice = Place_Device
        , PLACE_DEVICE = Place_Device
        , WARMRESET = 244
        , RemovePTU = 245
        , REMOVE_PTU = RemovePTU
        , NEW_LOAD = 246
        , RAMPUP = 247
        , vrect_ping = 248
        , DisplaceCoil = 249
        , StopCharging = 250
        , StartCharing = 251
        , CHECK_MP_PTX_Present = 252
        , Turn_ON_Power_Transmitter = 253
        , RunTest = 254
        , TestRun = RunTest
        , Run = RunTest
        , TEST_RUN = RunTest
        , AdjustCoil = 255
        , Adjust_Coil = AdjustCoil
        , Adjust_Coil_Action = AdjustCoil
        , Adjust_coil = AdjustCoil
        , ADJUST_COIL = AdjustCoil
        , PositionDUT = 256
        , AdjustBSUT = 257
        , ADJUST_BSUT = AdjustBSUT
        , Stop = 258
        , STOP = Stop
        , STOP_PHASE = Stop
        , STOP_TEST = Stop
        , StopTest = Stop
        , TestStop = Stop
        , Test_Stop = Stop
        , eStop = Stop
        , stop = Stop
        , Message_Prompt = 259
        , Power_Adapter_on = 260
        , STARTPOLLING = 261
        , LEAVEPOLLING = 262
        , Act_monitor = 263
        , Act_PlaceCoil = 264
        , PROCEED = 265
        , Spacing = 266
        , Pause = 267
        , pause = Pause
        , SetupCommunication = 268
        , ECA_ChannelConfiguration = 269
        , VerifyRPPS_and_SetPower = 270
        , REPEAT = 271
        , Pol = 272
        , MODIFY_COIL = 273
        , ENTER_POWER_TRANSFER_PHASE = 274
        , ApplySingnal = 275
        , RemovalSingnal = 276
        , ACTION_INITIATE_DIG_PING = 277
        , Monitor_scope = 278
        , pickup_coil_check = 279
        , CC = 280
        , REMPOW = 281
        , LoadFODPing = 282
        , RemoveFODPing_ApplyFSKPings = 283
        , UserIgnorePkt = 284
        , PolledPkt = 285
        , TestEnd = 286
        , EndTest = TestEnd
        , Continue = 287
        , ContinueTest = Continue
        , CONTINUE = Continue
        , CertificationMsg = 288
        , EstablishCommunication = 289
        , STD_PING = 290
        , PlaceBSUTOnTestStand = 291
        , ContinuestimulusUntilResultObtained = 292
        , discontinue_power = 293
        , align_to_new_position = 294
        , COIL_CHANGED = 295
        , COIL_ADJUSTED = 296
        , Place_Ctrl_Off = 297
        , CoilForDetach = 298
        , PlaceOrRemove = 299
        , Click = 300
        , Move = 301
        , move = Move
        , MOVE = Move
        , DigitalPingComplete = 302
        , SetMaxRx = 303
        , LoadApply = 304
        , Insert_RX_on_TPR7 = 305
        , StartPowerTransferMode = 306
        , PowerBSUT = 307
        , MP1C_ReActivationConditionsRectified_Voltage_Vrect = 308
        , Analog_Ping = 309
        , AnalogPing = Analog_Ping
        , Apply_Power = 310
        , ApplyPower = Apply_Power
        , START_NEXT_PING = 311
        , ApplyLoadOn_BSUT = 312
        , TRIGGER_WPT_WAIT_FOR_STARTSIGNAL = 313
        , TRIGGER_WPT_START_SIGNAL = 314
        , Removal = 315
        , Removal_Action = Removal
        , Test_Removal = Removal
        , Move_Coil_To_New_Position = 316
        , USER_VERIFY = 317
        , USER_CONNECT = 318
        , CommunicationEstablished = 319
        , USBPower_UnSupported = 320
        , WAKEUP_REQUEST = 321
        , PRESENT_IN_ZONE = 322
        , Wait_upto_1Min = 323
        , AcquireQIHardwareHandshake = 324
        , ReleaseQIHardwareHandshake = 325
        , RESTART = 326
        , EN_ACTION = 327
        , AddCoil = 328
        , Add_Coil = AddCoil
        , SetFODQF = 329
        , StartMpoleAnalog = 330
        , RemoveTPR_1A = 331
        , PlaceTPR_1A_1mmfromTx = 332
        , TURN_OFF = 333
        , TURN_ON_SUPPLY = 334
        , BUTTON_PRESS_SW1_MOMETARY = 335
        , PowerControl = 336
        , StartPower = 337
        , Start_Power = StartPower
        , BSSTATUS = 338
        , CONTROL_ERROR_PACKET = 339
        , Disconnect = 340
        , WBC10StartPing = 341
        , WBC10StartIdentificationConfigurationV1_3 = 342
        , INTERACTION_REGULAR_PING = 343
        , INTERACTION_FOREIGN_OBJ_PING = 344
        , LoadRemoval = 345
        , Load_Removal = LoadRemoval
        , Load_Application = 346
        , Vr_Change_to_7_5Volt = 347
        , Place_BSUT_D_CoilSet_Away_From_Tester = 348
        , Align = 349
        , Drop = 350
        , Check_Period = 351
        , ApplyCoil = 352
        , APPLY_COIL = ApplyCoil
        , Varify_Operating_Point = 353
        , Initialize = 354
        , DoPing = 355
        , MoveCoil = 356
        , MOVE_COIL = MoveCoil
        , Move_Coil = MoveCoil
        , ForeignObject_Removed = 357
        , Place_BSUT_On_Top_of_Coil = 358
        , WaitForUser = 359
        , Capture_Status_Msgs = 360
        , Submit = 361
        , ConfirmPlacement = 362
        , RightClickOn = 363
        , LeftClickOn = 364
        , OrientingData = 365
        , Orienting = 366
        , STOP_WPC = 367
        , START_WPC = 368
        , Power = 369
        , TPR_UI_EstablishCommunicationWithBSUT = 370
        , TPR_UI_DrawLoad_16ohms = 371
        , RegulateVRAt = 372
        , ReducetheCoupling = 373
        , IncrementtheCoupling = 374
        , TransToCommPhaseViaMove = 375
        , TransToFullWattPower = 376
        , Insert = 377
        , StartPwrTx = 378
        , StopPwrTx = 379
        , Digital_Ping = 380
        , DigitalPing = Digital_Ping
        , Digital_ping = Digital_Ping
        , Cs_MTP_Removal = 381
        , NoLoad = 382
        , FullLoad = 383
        , ContinuousPulse = 384
        , TestCaseStop = 385
        , Detach = 386
        , DETACH = Detach
        , START_TESTCASE = 387
        , StartTestcase = START_TESTCASE
        , END_TESTCASE = 388
        , PROMPT = 389
        , Prompt = PROMPT
        , INSERT_INTO_ORIENTATION_SLIDER = 390
        , REMOVE_INTO_ORIENTATION_SLIDER = 391
        , Place_RX_On_TX_Below_Corner = 392
        , Lift_RX_From_corner_of_the_TX = 393
        , SetupMode = 394
        , Connection_Established = 395
        , LowPower_Disabled = 396
        , ValidPacketSent = 397
        , ILLRSP = 398
        , START_POWERTX = 399
        , WaitForPingPhase = 400
        , StartPowerTranfer = 401
        , PowerDeActive = 402
        , PowerActive = 403
        , Continue_HS = 404
        , PowerCoil = 405
        , MovetoValidPosition = 406
        , AlertSystem = 407
        , PlaceCoilsOnTop = 408
        , RemoveCoilsFromTop = 409
        , START_XMIT = 410
        , WPC_Stop = 411
        , Action = 412
        , INTIATE_QI = 413
        , RepositionCoil = 414
        , PLACE_RESTING_ON_CHARGER = 415
        , REMOVE_RESTING_FROM_CHARGER = 416
        , ResetPowerTransfer = 417
        , ResumePowerTransfer = 418
        , DISPLAY = 419
        , Display = DISPLAY
        , RemoveTX = 420
        , Remove_TX = RemoveTX
        , RemoveTx = RemoveTX
        , TryStartTest = 421
        , ActionId_1 = 422
        , ActionId_0 = 423
        , red = 424
        , green = 425
        , TD_8_2_2_INITIATE_WPT_WITH_DEMO_CFG_0 = 426
        , TD_8_2_2_TRIGGER_ILLEGAL_PACKET = 427
        , SetupStart = 428
        , SetupEnd = 429
        , ExecutingTest = 430
        , FinishedScanning = 431
        , Address = 432
        , IgnoreContinue = 433
        , Ignore = 434
        , WaitStart = 435
        , ReadyStart = 436
        , StartPolling = 437
        , START_POLLING = StartPolling
        , TEST_START_POLLING = StartPolling
        , Change_to_rpp_5watts = 438
        , CoilOut = 439
        , Enable_PowerTransfer = 440
        , VerifyAC = 441
        , ADJUST_COIL_POSITION = 442
        , OPEN_PTX = 443
        , Reset = 444
        , RESET = Reset
        , PositionCoil = 445
        , MoveCloser = 446
        , MoveAway = 447
        , MOVE_AWAY = MoveAway
        , eShiftRightOutofRange = 448
        , eShiftLeftOutofRange = 449
        , beginTest = 450
        , TestBegin = beginTest
        , DetachTag = 451
        , Tag_Alignment = 452
        , AdjustPRUToCPx = 453
        , AdjustCPxToPrU = 454
        , CONFIGURATION = 455
        , ACTIVATION = 456
        , Invalidate = 457
        , BSUT_Adjust = 458
        , Enable_evaluation = 459
        , ACTION_CPX = 460
        , ACTION_PTX = 461
        , PTX = ACTION_PTX
        , PTXMsg = ACTION_PTX
        , eCLICK_START_TEST = 462
        , eCLICK_DONE = 463
        , clear = 464
        , Ok_Pressed = 465
        , coilRemove = 466
        , Coil_Remove = coilRemove
        , coilAttached = 467
        , Present = 468
        , Adjust = 469
        , WaitForstart = 470
        , ResetBoard = 471
        , PlacedOnCoil = 472
        , Placed_On_Coil = PlacedOnCoil
        , PowerTransfer_and_ChangeCoil = 473
        , PowerTransferOnly = 474
        , Load_Starting_Point = 475
        , Adjust_Coil_To_Pass = 476
        , EnterNegPhase = 477
        , EnterNegotiation = EnterNegPhase
        , PerformNegtestCase = 478
        , MessageDisplay = 479
        , START_TXN = 480
        , MouseClick = 481
        , Alert = 482
        , REPLACE = 483
        , Replace = REPLACE
        , Enable_NearField_RX_Coil_StartLogging = 484
        , Instruct_UserTo_Move_NearField_Coil = 485
        , COUPLE_COIL = 486
        , ColInsertAndWaitForSetupConfig = 487
        , ColRemoveAndWaitForNegStart = 488
        , ConfigureUserMsg = 489
        , ActivateCoilnStartDUT = 490
        , Tester_Place_Coil = 491
        , Tester_Remove_Coil = 492
        , MOVE_TO = 493
        , DisableRunningTestPing = 494
        , EnableRunningTestPing = 495
        , Sendqf = 496
        , Sendced = 497
        , PowerInterrupt = 498
        , Lock = 499
        , Unlock = 500
        , BSS_INCONFIG = 501
        , TakeAction = 502
        , SendTestCoil = 503
        , UPDATE = 504
        , NEXT = 505
        , Next = NEXT
        , Take_Coil_Action = 506
        , NeedThisCoil = 507
        , TEST_DONE = 508
        , TestDone = TEST_DONE
        , SendID = 509
        , Start_polling_TxPTX_CPX = 510
        , Resonance_Burst = 511
        , Approval = 512
        , Trigger = 513
        , STD_CHARGING = 514
        , ILLEGAL_PACKET = 515
        , STATUS_IDLE = 516
        , COIL_ON = 517
        , TEST_COIL_ON = COIL_ON
        , CoilOn = COIL_ON
        , PlaceSecConfiguredForStdPwrRxForPrimConfiguredForTestCoil = 518
        , PlacePrimConfiguredForStdPwrTxForSecConfiguredForRefCoil = 519
        , MANUAL_EXTRACTION = 520
        , MANUAL_PLACEMENT = 521
        , WaitForCoilData = 522
        , WaitForTestCaseCompletion = 523
        , Decode = 524
        , TX_POWER_ON = 525
        , COIL_SELECTION_TESTCOIL = 526
        , CoilTapped = 527
        , SetCoilInPlace = 528
        , WaitForCoil = 529
        , Plugin_Tester = 530
        , Integrity_Coil = 531
        , CHANGE_COIL = 532
        , ChangeCoil = CHANGE_COIL
        , _ChangePhaseCoil = CHANGE_COIL
        , SetLoad = 533
        , TEST_COIL_OFF = 534
        , Coil_OFF = TEST_COIL_OFF
        , POWERSELECTION_Action = 535
        , BL_Action = 536
        , STEPINTO = 537
        , STEPOUT = 538
        , COIL_MOVE = 539
        , TestCoilMove = COIL_MOVE
        , TAKE_SNAPSHOT = 540
        , CoilPlacement = 541
        , Coil_Placement = CoilPlacement
        , COIL_PLACEMENT = CoilPlacement
        , CoilMovement = 542
        , StatusCheck = 543
        , statusCheck = StatusCheck
        , CallWithOUTValidation = 544
        , CallWithValidation = 545
        , BTRemovecoil = 546
        , AppPing = 547
        , QiComplianceVerification = 548
        , PLACEANDREMOVE = 549
        , BackToDefaultCoil = 550
        , Adjustcoil = 551
        , ADJUST_FIXTURE = 552
        , SEND_ADT = 553
        , START_DLD = 554
        , MovetoNoISign_LTxOff = 555
        , MovetoNISign_LTxOn = 556
        , SetupVerification = 557
        , CoilRemoval = 558
        , VOUT_2VDC = 559
        , VOUT_5VDC = 560
        , EnableMsgLogging = 561
        , AdjustPositionAndCoil = 562
        , Remove_Place = 563
        , WaitForBSUT_to_Detect_Placement = 564
        , PlaceBSUT_ON_PTU = 565
        , RequestTester = 566
        , Setup_Test_Monitor_ChargeStatus = 567
        , User_Prompt_Data_Tx = 568
        , STOPPAGE = 569
        , RETURN = 570
        , MonitorTesterValues = 571
        , MonitorSourceValues = 572
        , SelectCoil = 573
        , TestAction_SelectCoil = SelectCoil
        , TestAction_CommunicationsIsOk = 574
        , Messaging = 575
        , Comm_Check = 576
        , Last_Minute_Instructions = 577
        , PowerOnMaintain = 578
        , StartComm = 579
        , START_TEST_PLAY = 580
        , PTX_ON_COIL = 581
        , Initiate = 582
        , Response = 583
        , Power_On_P20_Reset = 584
        , Align_RX_with_TX_Center = 585
        , ResetCoil = 586
        , PLACE_ON_COIL = 587
        , Press_EPOWTEST = 588
        , POWER_OFF = 589
        , PowerOff = POWER_OFF
        , PowerOFF = POWER_OFF
        , CONTRACT_INITIATION = 590
        , LOAD_ADD = 591
        , ChargeBegin = 592
        , Inserted = 593
        , OnTop = 594
        , StartMonitoring = 595
        , Place_Coil_DUT = 596
        , PING_TA_USERCONFIRMATION = 597
        , START_FWUPDATE_SUCCESS_PASS_RESP = 598
        , Auto = 599
        , OnPowerDetects = 600
        , PLACE_CPX_COIL_PMC = 601
        , RESET_CPX_COIL_PMC = 602
        , Yellow_StrongPing = 603
        , Blue_CollectResult = 604
        , PowerSignal = 605
        , MinimizeQIApplication = 606
        , MaximizeQIApplication = 607
        , RESTORE_BSUT_LOAD = 608
        , NO_SHUTDOWN = 609
        , Remove_Power = 610
        , REMOVE_POWER = Remove_Power
        , RemovePower = Remove_Power
        , Remove_Device = 611
        , REMOVE_DEVICE = Remove_Device
        , ADJUST_COIL_STOP_POLLING_ACTION = 612
        , ADJUST_COIL_START_POLLING_ACTION = 613
        , ViewReport = 614
        , Coil_Adjust = 615
        , TEXTS = 616
        , VALIDATEPACKETS = 617
        , REPLACEMENT = 618
        , TUI_WPC_START_POWER_TRANSFER = 619
        , RemovePositive = 620
        , positive = 621
        , Wait_for_DUT_Control = 622
        , Place_Unit_At_Test_Position = 623
        , CHALLANGE_FIRST_START = 624
        , PENotRemove = 625
        , PEApply = 626
        , RemoveUUT = 627
        , PlaceUUT = 628
        , eTX_BSUT_Reply_Power_Packets = 629
        , eRX_BSUT_Send_Power_packets = 630
        , PlaceAssemblyonFreee = 631
        , PlaceAssemblyDevice = 632
        , PlaceCoil_BSUT = 633
        , ObservingMessages = 634
        , SendPower = 635
        , OnlySendPIng = 636
        , POL_PING = 637
        , Power_TX = 638
        , PowerTx = Power_TX
        , Talking = 639
        , Listening = 640
        , Wait_CounterpacketsfromBSUT_during_PWRPhase = 641
        , Ping_BSUT = 642
        , Pinging = 643
        , STARTTEST = 644
        , ENDTEST = 645
        , REMOVE_BSUT = 646
        , eRemoveBSUT = REMOVE_BSUT
        , RemoveBSUT = REMOVE_BSUT
        , Remove_BSUT = REMOVE_BSUT
        , UPDATE_BSUT = 647
        , GetReadyForTest = 648
        , _MonitoringLog_SignalData = 649
        , Replace_Remove = 650
        , ContinueTestcase = 651
        , ADD = 652
        , Add = ADD
        , StartEPTPhase = 653
        , StartCalibrationPhase = 654
        , REMOVE_ALL_COILS = 655
        , SET_COIL = 656
        , High_Current = 657
        , Low_Current = 658
        , Applied = 659
        , Removed = 660
        , INTERACTION_PlaceCoilFirstTime = 661
        , INTERACTION_CoilReturned = 662
        , Send_FSK_Long_Packets = 663
        , Shutdown = 664
        , Startup = 665
        , Restore = 666
        , STARTTASK = 667
        , STOPTASK = 668
        , StandAlone = 669
        , STAND_ALONE = StandAlone
        , BPP_To_PPChange = 670
        , PopUp = 671
        , PlacePTU = 672
        , Enquire = 673
        , MandatoryFieldCheck = 674
        , CheckActiveInserter = 675
        , Power_on_BSS = 676
        , final_test = 677
        , Swap_Coil_For_Correct_Documents = 678
        , TA_2 = 679
        , TA_1 = 680
        , TA_29 = 681
        , APPLYPOWER = 682
        , VERIFYTESTCASE = 683
        , RemovebyForce = 684
        , FreePlacement = 685
        , DUT_ON_COIL = 686
        , ChangeANGtoOPD = 687
        , WaituntilPinginNegotiation = 688
        , Startfsk = 689
        , TEST_ACTION_SETUP_TEST_INIT = 690
        , TEST_ACTION_SETUP_COIL_SEL_INIT = 691
        , ContinueToException = 692
        , Please_Connect_New_Bluetooth_Load_and_place_on_WPC = 693
        , Please_Place_Test_Probe = 694
        , APPLY_BACK = 695
        , UD_OUT_USER = 696
        , UD_IN_USER = 697
        , ManuallyPlaceCoil = 698
        , MoveFODAwayFromCoil = 699
        , Remove_Add = 700
        , TurnOnTestCoil = 701
        , TurnOnPad = 702
        , StartTx = 703
        , StartTX = StartTx
        , StopTx = 704
        , StopTX = StopTx
        , TestCaseStart = 705
        , TestCaseDone = 706
        , ENABLE_COLLECT = 707
        , PERFORM_PING = 708
        , SendAllowPower = 709
        , StartEnergyTransfer = 710
        , OFF = 711
        , ON = 712
        , RemotePower = 713
        , StartTestConditionsMsg = 714
        , REMOVE_START_TEST = 715
        , SelectFWRev = 716
        , OUT_OF_COIL = 717
        , INTO_COIL = 718
        , FW_Starts_Power_Transfer = 719
        , STARTTESTCASE = 720
        , DeviceDisconnected = 721
        , ConnectionLoss = 722
        , ConnectTheTestFixture = 723
        , MateTheTestFixtureToDUT = 724
        , ExecuteNext = 725
        , ExecuteProceed = 726
        , Update_Vout = 727
        , UpdateLoad = 728
        , Update_Load = UpdateLoad
        , wait_for_phase_change = 729
        , Change_OP_SP = 730
        , Pass_Part = 731
        , Provide_Power = 732
        , Apply_10Ohm_load = 733
        , AssertPP_Set_and_SwitchLoad_to_1A = 734
        , Apply_5V = 735
        , Party_Approved = 736
        , Apply_Full_Coil = 737
        , Adjust_Coil_With_Communication = 738
        , Place_the_DUT_on_the_coil = 739
        , TesterON = 740
        , DigestsInit = 741
        , TestRun_Start = 742
        , TestRun_Stop = 743
        , RiseMargin2AllVoltage = 744
        , WaitforPowerTxInApplicationMode = 745
        , Wait_in_PTU_Authentication = 746
        , DELAY = 747
        , ApplyPRUTestLoad = 748
        , PLACEHOLDER = 749
        , POWER_START = 750
        , POWER_STOP = 751
        , TestInit = 752
        , Monitor = 753
        , TestMonitor = Monitor
        , Attach_coil = 754
        , Verify_RTdataReceival = 755
        , Remove_DUT_From = 756
        , Place_DUT_At = 757
        , ADJUST_COIL_AWAY = 758
        , ADJUST_COIL_CORRECTLY = 759
        , LoadModel = 760
        , PleaseStartTest = 761
        , verifyMessage = 762
        , Remove_Rx_Skip_Ping = 763
        , Adjust_Rx_In_Tx = 764
        , AUTO_PLACEMENT_OUT_OF_QI_BASE = 765
        , AUTO_PLACEMENT_ON_QI_BASE = 766
        , startapis = 767
        , ApplyCOMMTXOnly = 768
        , ApplySKFWithoutM0TM1 = 769
        , Trigger_UserAction = 770
        , Remove_UserAction = 771
        , PutTx = 772
        , RetractPtx = 773
        , DeploySUT = 774
        , InActive = 775
        , Active = 776
        , initiate_data_transaction = 777
        , send_msg_2_PTx = 778
        , jamprd = 779
        , jampap = 780
        , CouplingPhaseAct = 781
        , PowerTranferAct = 782
        , WPC_Place = 783
        , ForeignObjectCoil_Place = 784
        , ConnectPtx = 785
        , TPR_Pre_Packet_Configuration = 786
        , PRU_Motion_Removal = 787
        , SetTestMode = 788
        , Coil_Attach = 789
        , Removing = 790
        , Enuming = 791
        , MaximizeLoad = 792
        , RemovePhone = 793
        , ChangePTx = 794
        , PolAction_PlaceTopTXOn = 795
        , PolAction_CoilswapToTopTXbtmRX = 796
        , POP = 797
        , RemoveReplace = 798
        , TryAigainIfFail = 799
        , Ok = 800
        , Passed = Ok
        , USER_INTERACTION_TYPE_START_POWER_TRANSFER = 801
        , USER_INTERACTION_TYPE_IPDET_REMOVED = 802
        , LoadRampUp = 803
        , Apply_Target_Load = 804
        , EtsdfUpdate = 805
        , SetLoad_Change_Freq = 806
        , EXEC = 807
        , In_Power = 808
        , FOD = 809
        , StopCoilMovement = 810
        , OFFLINE = 811
        , Offline = OFFLINE
        , ONLINE = 812
        , Online = ONLINE
        , Get_Fo = 813
        , InterfaceErrors = 814
        , Turnoff_power_transfer = 815
        , PlaceCoils = 816
        , RemoveCoils = 817
        , Coil_Place = 818
        , TurnOnPower = 819
        , TurnOnRxrOrClearException = 820
        , UPDATE_OPF_FREQ = 821
        , REMOVE_PTX = 822
        , ExitInitialization = 823
        , GuidedFlowCommand = 824
        , LoadPlacement = 825
        , StartMPPvalidation = 826
        , DisplayMessage = 827
        , WaitVerification = 828
        , ApplySettings = 829
        , TryNewSettins = 830
        , TestcaseSuccessPopup = 831
        , TestSetupReady = 832
        , Activate_coil = 833
        , Deactivate_coil = 834
        , PLACE_ON = 835
        , Take_OFF_Reciever = 836
        , Place_Reciever_on_TPR = 837
        , Move_Reciever_to_Next_Position = 838
        , TurnON = 839
        , TurnOn = TurnON
        , MPPPTxNegotiation = 840
        , Adjust_Voltage = 841
        , ActivatePowerTransfer = 842
        , ActivatePositioning = 843
        , SendSSPandPol = 844
        , ColdPing = 845
        , WarmPing = 846
        , PlayVideo = 847
        , DisconnectCoil = 848
        , ConnectCoil = 849
        , A3_Detach = 850
        , A2_Attach = 851
        , PowerOffPTU1 = 852
        , PowerOnPTU1 = 853
        , PTx_Invalid2D = 854
        , Calibration_InductiveCoilId = 855
        , QPP = 856
        , Select_DUT = 857
        , Pad2Drive = 858
        , Pad1Drive = 859
        , ChargingStart = 860
        , ManualSlide = 861
        , Placement_TPR = 862
        , IncrementIPower = 863
        , Manual = 864
        , Move_TPRSlideAlongXAxis = 865
        , Function = 866
        , UserInput = 867
        , NativeTesting = 868
        , Remove_Unit = 869
        , Place_Unit = 870
        , MFGSelect = 871
        , PrimarySelect = 872
        , Move_TCAParkedMovingCoilIC = 873
        , Move_TCForCommsMovingCoilI = 874
        , AC_Disconnect = 875
        , AC_Connect = 876
        , PS_ON = 877
        , PRx_Placement = 878
        , eRemoveDetect = 879
        , BOTH_RETURN = 880
        , POL_START = 881
        , LoadedSigalStrength = 882
        , SendControlErrorPacketFFFFFFFF = 883
        , StopWPCModeandCommunication = 884
        , ApplyFieldAndWPCModeandCommunication = 885
        , StartWPC_PTMCharacterization = 886
        , StartWPC_RestrictedToFull = 887
        , TA_DoNothing = 888
        , TA_AddToPad = 889
        , UserAction_WPCQiPowerOff = 890
        , UserAction_WPCQiPowerOn = 891
        , Stopping = 892
        , Place_u_on_T = 893
        , Place_RX_on_T = 894
        , NFC_Tag = 895
        , SetPowerLossConfiguration = 896
        , PlaceOrlift_ploss = 897
        , REMOVECOIL = 898
        , StartPart1 = 899
        , StartPart2 = 900
        , SetCoupling = 901
        , PTX_Click_Takeback_Button = 902
        , PTX_Remove_TakeBackButton = 903
        , StimulusON = 904
        , PTX_PowerON = 905
        , PTXPowerOnMsg = PTX_PowerON
        , PingPhaseComplete = 906
        , UserRemoveCoil = 907
        , UserRePlaceCoil = 908
        , ConfigureCoil = 909
        , DetectPing = 910
        , RemovePing = 911
        , DISPLAY_USER_MESG = 912
        , DetectPTx = 913
        , MateCoil = 914
        , MATE_PTX_P9530_TPR_SENSOR_COIL = 915
        , MATE_P9530_PORT_PRIMARY = 916
        , Mating = 917
        , TxMated = 918
        , PowerEfficiency = 919
        , PowerRx = 920
        , Mated = 921
        , Ref_Position_Change = 922
        , Coil_Change = 923
        , SetPlatformFODCoil = 924
        , RestPlatform_Mate_DUT = 925
        , ACTION_2 = 926
        , ACTION_1 = 927
        , ReducePowerAndIdle = 928
        , MatePosSet1 = 929
        , PrePower = 930
        , PowerHandover = 931
        , ChargeStatus = 932
        , WaitUntilNonNegNotify = 933
        , Increase = 934
        , DeMate = 935
        , MateTest = 936
        , Mate = MateTest
        , remove5w = 937
        , Rem = 938
        , UpdateCouplingCoil = 939
        , UpdateTestCoil = 940
        , GiveCloakExit = 941
        , Launch = 942
        , READY_FOR_BPP_SIGNAL = 943
        , TEST_SYSTEM_READY = 944
        , PlaceDUTonStand_test50 = 945
        , DUTstartedCharging = 946
        , Establish_Load_PowTransfer = 947
        , Establish_Load_Initial = 948
        , RemovePowerSource = 949
        , ApplyPowerSource = 950
        , PowerTranfer = 951
        , Identification = 952
        , NoResponseCheck = 953
        , STARTPOL = 954
        , RemoveFake = 955
        , Mate_PTx_to_TPR = 956
        , Confirm_PTx_Mated = 957
        , BPP_Mating = 958
        , EPP_MUT_COIL_PLACEMENT_INDUCE_FD = 959
        , Adjust_PTxToGetIntoPower_Transfer_Phase = 960
        , START_1 = 961
        , EXIT_2 = 962
        , Polling = 963
        , Power_Cycle = 964
        , Place_Valid_PRU = 965
        , STOP_POLLING = 966
        , WaitForBlank = 967
        , PlaceOnPowerUnit = 968
        , TEST_ACTION_STOP_BSUT = 969
        , TEST_ACTION_START_BSUT = 970
        , CollectAllUpdates = 971
        , ValidateAllProtocolData = 972
        , ADJUST_REMOVE = 973
        , ADJUST_POWER = 974
        , TimerStart = 975
        , TimerEnd = 976
        , PlacetheDevice = 977
        , Insertion = 978
        , Connection = 979
        , Measure = 980
        , Stop_TX_Power = 981
        , Start_TX_Power = 982
        , Adjust_Account = 983
        , Place_P_S_Coil_For_Comm_withOutIsValidSetup = 984
        , Cycle_Power = 985
        , ADD_BSUT = 986
        , GetMeasurements = 987
        , NPT = 988
        , TES = 989
        , SetupCoilDistance = 990
        , MoveSetup = 991
        , STARTLPP = 992
        , CONTINUETEST = 993
        , QI_POWERUP = 994
        , QI_ADD_BSS = 995
        , Power_Off_PTx = 996
        , Power_On_PTx = 997
        , PlaceComplaintDevice = 998
        , PTx_Act = 999
        , CPx_Act = 1000
        , QiCoilPresnt = 1001
        , QiCoilPresntOK = 1002
        , PlaceCoilOnPTX = 1003
        , RemoveCoilFromPTX = 1004
        , CaptureData = 1005
        , CoilReset = 1006
        , DetachBSUT = 1007
        , BreakPolling = 1008
        , BSUT_Out_of_PTx_base = 1009
        , BSUT_IN_PTx_base = 1010
        , Tester_Waits = 1011
        , PrintCoilPathLoss = 1012
        , EnsureCoilPlacementOnDVT = 1013
        , UserMessageInformation = 1014
        , StartButton = 1015
        , INSERT_BSUT = 1016
        , MOVE_COIL_INTO_POSITON = 1017
        , CoilPlacementIdeal = 1018
        , Vh_Coil_Placement = 1019
        , StopCharging_V_1_3 = 1020
        , StartCharging_V_1_3 = 1021
        , WaitingForDetection = 1022
        , ProceedWithSubtest = 1023
        , RegulateVr = 1024
        , SetTPRLoad = 1025
        , REGULATE = 1026
        , STARTRECORD = 1027
        , PUIEstablishConn = 1028
        , PUILoadson = 1029
        , UserInteractions_Msgs = 1030
        , TestExecute = 1031
        , ExecuteTest = TestExecute
        , TestActionExecute = TestExecute
        , started = 1032
        , Coilreplaced = 1033
        , PlaceEUT = 1034
        , Briefcheck = 1035
        , SetAssignedLoad_V1p3 = 1036
        , TriggerRemove_and_Replace = 1037
        , Connected_WPCPRMP1A_Rcvr = 1038
        , Adjust_the_Tx_over_Rcvr_to_get_PP = 1039
        , INITIALIZE_LOAD = 1040
        , CONFIGURE_TPR_FOR_POWER_TRANSFER = 1041
        , DetachPRU = 1042
        , Min_Coil_Pronto = 1043
        , Max_Coil_Pronto = 1044
        , TestCase = 1045
        , PerformAction = 1046
        , Perform = PerformAction
        , GatherMsgs = 1047
        , Custom_2 = 1048
        , Custom_1 = 1049
        , VerifyDMA = 1050
        , SEND = 1051
        , RECEIVE = 1052
        , No_Action = 1053
        , R = 1054
        , P = 1055
        , Configure_tdc_full_duty_cycle_Early = 1056
        , AutoUnTilt_PowerOff = 1057
        , Tilt = 1058
        , OnTable = 1059
        , OnPad = 1060
        , ObjectPlacement = 1061
        , PLACE_ON_COIL1 = 1062
        , REMOVE_FROM_COIL1 = 1063
        , QiInitialpositioning = 1064
        , QiPositioning = 1065
        , TransmitBPP = 1066
        , RunIn = 1067
        , TestSetup_StepsToCheck = 1068
        , MessageAssertion_CheckForFWMessages = 1069
        , RESTART_CHARGE = 1070
        , COIL_ON_CENTER = 1071
        , M_BSStop = 1072
        , BSStart = 1073
        , BSSHalt_SRQ = 1074
        , Pu_Apply_Docking_COIL = 1075
        , Pu_Remove_Docking_COIL = 1076
        , TX_BEGIN = 1077
        , TX_END = 1078
        , Remove_From_Pad = 1079
        , Place_To_Proceed_ = 1080
        , placeBlackBox = 1081
        , placeCoilBack = 1082
        , WPT_Stop = 1083
        , WPT = 1084
        , Capabilities = 1085
        , SendPackets = 1086
        , FPT = 1087
        , BPT = 1088
        , RemoveCoupling = 1089
        , StopQiCharging = 1090
        , StartQiCharging = 1091
        , CONNECT_SYSTEM_POWER_SOURCE = 1092
        , CONNECT_COIL_FOR_APPLICABLE_POWER_PROFILE = 1093
        , PU = 1094
        , AC = 1095
        , FIDPlacement = 1096
        , Movephone_primaryalignment = 1097
        , ReplaceCoil = 1098
        , RunTestOnEPP = 1099
        , MovePTxToActiveArea = 1100
        , MoveToPPXActiveArea = 1101
        , PTx_AdjustCoil = 1102
        , Disable_PowerTransfer = 1103
        , INCOIL = 1104
        , POWERDOWN = 1105
        , POWERUP = 1106
        , AdjustCurrent = 1107
        , StartClbrtn_Alt_Coil = 1108
        , PlaceBSUT_Wth_ActiveAlt = 1109
        , ONLY_START_TEST = 1110
        , ONLY_WAIT_TO_DETECT = 1111
        , CTRLX = 1112
        , ShowTextDialog = 1113
        , PositionSecondary = 1114
        , BreakCoilContact = 1115
        , Unselect = 1116
        , Select = 1117
        , DC_Present = 1118
        , RemoveActiveCoil = 1119
        , WaitForNewCoil = 1120
        , WaitForCoilCentered = 1121
        , ST_RESET_Coil = 1122
        , MSG_DETECTION_START = 1123
        , TESTER_SENDS_SRQ_DATA_PACKET = 1124
        , Ptx_Send_NEG_SRQ = 1125
        , Ptx_Send_NEG_GRQs = 1126
        , TRANSMITTER_STARTED = 1127
        , TESTER_STARTED = 1128
        , PUTInCoil = 1129
        , RemoveFromCoil = 1130
        , Enable = 1131
        , Place_Tx_Ping = 1132
        , Remove_Tx_Ping = 1133
        , DigitalPingPowerLoop = 1134
        , DigitalPingSignalStrenth = 1135
        , Initiate_Removal_Failure_Test = 1136
        , Initiate_Power_Transfer = 1137
        , ConfigForPowerTx = 1138
        , MilliwattPower = 1139
        , Enable_Disable_EPT = 1140
        , EPT = 1141
        , Power_Reduce_10percentPowTransit = 1142
        , EPT_ID_CONF = 1143
        , LPT_ITX_OVRHT_NC = 1144
        , PlaceLargeCoil = 1145
        , Start_AssessmentStart_32K = 1146
        , UserInput_CoilTemp = 1147
        , DeviceDetectionStart = 1148
        , Adjust_Coil_for_Coupling = 1149
        , LARGE_COIL_DEVICE = 1150
        , UI_PTX_CPX_POW_S11_OPT_005 = 1151
        , Nodisturb = 1152
        , SetPowerLevel = 1153
        , RemoveOp = 1154
        , Remove_User_Adjust = 1155
        , Continue_User_Adjust = 1156
        , SetTPPStarted = 1157
        , SetCommTPPHandoff = 1158
        , PlacePSU = 1159
        , ResetBSult = 1160
        , Embed = 1161
        , PauseRx = 1162
        , WaitTestMonitoring = 1163
        , ClickStartButton = 1164
        , BringCoilInProximity = 1165
        , InsertLoadForBsut = 1166
        , Move_coil_Away_from_proxbrd = 1167
        , Move_test_coil_to_9mm_Proximity_bd = 1168
        , AfterCoilPositioning = 1169
        , TestScenario = 1170
        , CommunicationStart = 1171
        , APiRequest = 1172
        , MoveTesterCoilOnWPC = 1173
        , REMOVEANDPLACEBACKCOIL = 1174
        , Remove_BSS_with_BSUT_Placement_On_Vertical_Support = 1175
        , Adjust_Coils_to_Nominal_Position = 1176
        , SetPowerLoad = 1177
        , ReComm = 1178
        , Plood_on = 1179
        , DigPing = 1180
        , Normal_PT = 1181
        , UserAttached = 1182
        , e_PLACEACENTER = 1183
        , e_REMOVE = 1184
        , DetectStart = 1185
        , SetupConfigured = 1186
        , Coil = 1187
        , testcase = 1188
        , NFCTagDetected = 1189
        , DataRetreived = 1190
        , Configure = 1191
        , PostPlacement = 1192
        , FOD_VERIFICATION = 1193
        , WaitforApiAction = 1194
        , AUTH_FAIL = 1195
        , AUTH_PASS = 1196
        , REMOVE_COIL_STANDOFF_FROM_SLAB_AND_PLACE_ON_SPIRIT_LEVEL = 1197
        , PLACE_COIL_NO_STANDOFF_ON_CENTER_OF_CHARGING_PAD = 1198
        , TEST_SETUP_POLLING = 1199
        , UpdateCoupling = 1200
        , Item_2 = 1201
        , Item_1 = 1202
        , Pre = 1203
        , Post = 1204
        , UnPol = 1205
        , CommunicationsV_1_3 = 1206
        , OnLoad = 1207
        , TESTING = 1208
        , TestingMsg = TESTING
        , TestActionInLoop = 1209
        , PerformNegPing = 1210
        , TxCoilSwitch = 1211
        , TxPresent = 1212
        , Place_Adjust_Coil = 1213
        , Remove_Adjust_Coil = 1214
        , ApplySourceVTGDefault = 1215
        , PlacePrimRX = 1216
        , SET_DISTANCE_3_5_MM = 1217
        , PLACE_SPECIFIC_RP_INTHE_CENTER = 1218
        , VERIFY_AND_RUN = 1219
        , Place_Compatible_CoilType = 1220
        , DigPingPing = 1221
        , Go = 1222
        , NEGODONE = 1223
        , Power_Off_Power_on = 1224
        , Adjust_Coil_PosOVP = 1225
        , PowerOn_Readyforcommunication = 1226
        , AdjustMUT = 1227
        , APPLY_FC_WEAK_COUPLING = 1228
        , RESTORE_COUPLING_AFTER_WEAK_COUPLING = 1229
        , Reject_PT = 1230
        , RESTART_POWER_TRANSFER = 1231
        , ESTABLISH_PRM_COIL = 1232
        , Pol_UserInteractions_Instructions = 1233
        , Pol_UserInteractions_CoilPlaced = 1234
        , Remove_Reconfigure_Coil = 1235
        , UP = 1236
        , DOWN = 1237
        , SAVE_START_OBSERVATION = 1238
        , SAVE_END_OBSERVATION = 1239
        , Modify_CVR = 1240
        , Adjust_on_Coil = 1241
        , CAPTURE = 1242
        , StartNegotiation = 1243
        , Start_Charging = 1244
        , PTM = 1245
        , ACTION_START_CAPTURE = 1246
        , ACTION_PING_DEVICE = 1247
        , USER_CONFIRMATION = 1248
        , COIL_SET = 1249
        , PLACEBSUTONCOLI = 1250
        , LASTTESTABLECOIL = 1251
        , Align_New = 1252
        , TPR_New = 1253
        , Deasserting = 1254
        , Asserting = 1255
        , Issue_Attach_Coil_2 = 1256
        , Issue_PlaceDevice = 1257
        , PlaceInTestPos = 1258
        , ActionCoilPrompt = 1259
        , ActionOKP = 1260
        , LPMode = 1261
        , StartPing = 1262
        , UserActionMessage = 1263
        , WorldWideReset = 1264
        , coilremove = 1265
        , coiladd = 1266
        , TestIntailization = 1267
        , ForceInsertion = 1268
        , DRV_ON = 1269
        , INT_MID = 1270
        , UserActions = 1271
        , Coil_Selection_Event = 1272
        , StartDetection = 1273
        , Identification_ConfigurationPhase_QCOM = 1274
        , PowerTransferPhase_QCOM = 1275
        , BSUT_Initiated_PingMode = 1276
        , TST_StatesTransition = 1277
        , REDUCE_LOAD = 1278
        , INCREASE_LOAD = 1279
        , START_PPMD_TEST = 1280
        , BEACON_REQUEST = 1281
        , WaitforCommandResponse = 1282
        , FirstEntry = 1283
        , Wait_For_PT_nod = 1284
        , Wait_For_PTU_msg = 1285
        , WaitingforMSG = 1286
        , QIPItest = 1287
        , CollectMeasurement = 1288
        , Other = 1289
        , StartTesting = 1290
        , StopTesting = 1291
        , NoUserIntervention_ExitLPEMode = 1292
        , CoilObjectRestyle = 1293
        , waitForValidMessage = 1294
        , Check_if_PT = 1295
        , Start_Binary_Messages = 1296
        , ACTION_QI_WPT_POL_SET_SPEC_POL_COIL_VALUES = 1297
        , ACTION_QI_WPT_POL_SEND_MSG_MONITOR = 1298
        , ExpectedMessage = 1299
        , PopulateSelectCoil = 1300
        , USER_ADJUST_COIL = 1301
        , PLACE_TXCOIL = 1302
        , Test_Setup_Prompt = 1303
        , Reset_Prompt = 1304
        , StopCalAndPolu = 1305
        , Insert_Valid_Tx = 1306
        , Insert_Valid_Us = 1307
        , DisableControllerPowerSupplies = 1308
        , EnableControllerPowerSupplies = 1309
        , ConfigureTester = 1310
        , Start_Wpt = 1311
        , BRING_SOURCE_COIL = 1312
        , RemoveAndPlaceUnit = 1313
        , AdjustingPosition = 1314
        , LoadNewTestCase = 1315
        , PrepareForTest = 1316
        , DisconnectLoad = 1317
        , SetupProntoAndStartTest = 1318
        , POLLONCE = 1319
        , POLL = 1320
        , UserInputs = 1321
        , ADJUST_DISTNACE_TO_ACHIEVE_POWER_TRANSFER = 1322
        , Action_1_1 = 1323
        , Action_3 = 1324
        , PowerUpBSUT = 1325
        , Rest_BSUT = 1326
        , StopDetect = 1327
        , StartDetect = 1328
        , COMEXIT = 1329
        , PINGSENT = 1330
        , A6SPowerup = 1331
        , resume = 1332
        , StartReadingData = 1333
        , Intervention = 1334
        , move_over_center = 1335
        , move_center_to_end = 1336
        , TestAttempt = 1337
        , EnablePtx = 1338
        , DisablePtx = 1339
        , Place_In_GND_Placement = 1340
        , Align_Pow_Solution = 1341
        , PlaceTxTestCoilsACCE = 1342
        , Start_data_pkts = 1343
        , RemoveandReposition = 1344
        , ReplacewithParallelTest = 1345
        , Coildetach = 1346
        , Coilattach = 1347
        , SetupRequired = 1348
        , DetachPTU = 1349
        , ENTER_AIRGAP_WITHOUT_COIL_DIALOGBOX = 1350
        , ENTER_AIRGAP_WITH_COIL_DIALOGBOX = 1351
        , OperatingPhase = 1352
        , Engage = 1353
        , ChangeConfig = 1354
        , SendPingAndSearchPower = 1355
        , WaitForIdealMode = 1356
        , SetCoilPosition = 1357
        , SetVoltage = 1358
        , SET_TX_VTG = 1359
        , Switch_Load = 1360
        , LoadSwitchTOAngle = 1361
        , Pol_CoilVerification_X = 1362
    };

    /// <summary>
    /// The first 25 members count 0 to 24. The explicit members, though written out of order, cover
    /// 25 to 58 once each, so every value from 0 to 58 has exactly one name. A member added before
    /// NOTALINFO would push it to 25, a second name for TestGroupAltForm's value.
    /// </summary>
    public enum TestCaseAttributes
    {
        ID,
        TEST_NAME,
        TEST_DESCRIPTION,
        HW_TYPE,
        CTS_VERSION,
        POWER_PROFILE,
        COIL_TYPE,
        CHAPTER_NAME,
        PARENT_TESTCASE,
        REQUIRED_DMA,
        COIL_POSITION,
        FOD_POSITION,
        RFO_POSITION,
        MCPE_COIL_POSITION,
        MCPM_COIL_POSITION,
        APP_COIL_POSITION,
        SUBTESTCASE_ID,
        IS_SS_ENABLED_TEST,
        TESTTAGS,
        TESTSTOP_IF_NOPING,
        TESTCASE_ID,
        TC_SHORT_NAME,
        SUPPORTED_POWERMODE,
        RFO_POSITION_C3_TPR,
        NOTALINFO,
        Position = 43,
        FOD_QUERY = 50,
        string_id = 28,
        DocumentCrossRefIDForV3 = 48,
        SequenceNumber = 58,
        Title = 54,
        StresscheckType = 53,
        LilTestListLabel = 35,
        ExecutionPosition = 32,
        Instructions_Other_MsgBoxButtons = 51,
        ShortTestName = 31,
        TestCaseNumber = 38,
        /// <summary>
        /// SubtestID (44), SubTestID (36) and SUBTESTCASE_ID (16) differ only in spelling but are
        /// three values. A name lookup that ignores case cannot separate SubtestID from SubTestID.
        /// </summary>
        SubtestID = 44,
        Dependency = 37,
        TestCaseDescFromSpec = 26,
        UsedRFOList = 49,
        SubTestID = 36,
        T_SpecVersion = 45,
        TestNotificationCase = 52,
        PriCellType = 29,
        MPP_CLOAK_POWDC = 46,
        fullname = 27,
        TCData = 47,
        TestGroupAltForm = 25,
        HandOffPhase_ReportedPowerControl = 30,
        TestType = 41,
        DBLabel = 33,
        CoilPositionFields = 55,
        TAG_CoilType_Imp = 56,
        lstParameters = 39,
        /// <summary>
        /// PowerMode (40), MPP_PowerMode (34) and SUPPORTED_POWERMODE (22) are distinct, as are ID
        /// (0) and TESTCASE_ID (20).
        /// </summary>
        PowerMode = 40,
        NameAndToolTip = 57,
        SubTest = 42,
        MPP_PowerMode = 34,

    }

    /// <summary>
    /// PFOValue counts to 0 and is the only member with a Description. PFO and the two PFO_ members
    /// are explicit at 1 to 3.
    /// </summary>
    public enum TestCaseDependencyFieldName
    {
        [Description("PFOValue")]
        PFOValue,
        PFO = 1,
        PFO_LOSS_AVG = 2,
        PFO_For_Food_Vol_Calibration = 3,
    }

    /// <summary>
    /// _128kHz and _360kHz are 0 and 1, with their frequency text in the Description because an
    /// identifier cannot begin with a digit. FreQ and QI_TEST_CCC are pinned at 2 and 3 right after
    /// them.
    /// </summary>
    public enum TestCycle
    {
        [Description("128kHz")]
        _128kHz,

        [Description("360kHz")]
        _360kHz,
        FreQ = 2,
        QI_TEST_CCC = 3,
    };

    /// <summary>
    /// The first three members count 0 to 2, and the rest continue explicitly from 3 to 8.
    /// MAX_GAIN_POSITION (7) is not MaximumGainPosition (0). X_F0_Max (2), x_FO_Max (5) and x_FO
    /// (8) are separate values; the first is written with a zero, the others with a letter O.
    /// </summary>
    public enum TestDependencyFields
    {
        MaximumGainPosition,
        MaximumGainPosition_25W,
        X_F0_Max
        , vrectMax = 3
        , vrectMax07W = 4
        , x_FO_Max = 5
        , MPP_Max_Gain_Sweep_Procedure_50KHZ = 6
        , MAX_GAIN_POSITION = 7
        , x_FO = 8
    }

    /// <summary>
    /// running status
    /// </summary>
    public enum TestDescriptionStatus
    {
        /// <summary>
        /// 0
        /// </summary>
        INC,

        /// <summary>
        /// 1
        /// </summary>
        FAIL,
        /// <summary>
        /// After INC (0) and FAIL (1), the values are explicit from 2 to 8. Numeric order mixes
        /// outcomes: FAIL is 1, PASS is 6 and ERROR is 8, so range comparisons do not group
        /// results. An unassigned status reads as INC.
        /// </summary>
        FailText = 2,
        UNC = 3,
        NRP = 4,
        INF = 5,
        PASS = 6,
        INCONC = 7,
        ERROR = 8,
    };

    /// <summary>
    /// Test Group.
    /// </summary>
    [Serializable]
    public enum TestGroup
    {
        /// <summary>
        /// Groups count 0 to 10, NONE follows at 11, and the explicit members run 12 to 37 without
        /// a gap, so each value up to 37 has one name. Adding a group above NONE would make NONE
        /// 12, a second name for TPR's value.
        /// </summary>
        BASE_STATION_TEST_CASES,
        V_1_3_TEST_CASES,
        V_1_3_3_TEST_CASES,
        TechnologyDevelopment,
        MPP_TEST_CASES,
        MultipleCondition,
        V_2_0_0_TEST_CASES,
        V_2_0_1_TEST_CASES,
        V_2_1_TEST_CASES,
        V_2_2_TEST_CASES,
        V_2_3_1_TEST_CASES,
        /// <summary>
        /// Similar names here are distinct groups. MPP_TEST_CASES is 4 and MPP_Category is 23;
        /// MultipleCondition is 5, Multi_Condition is 24 and CommonMultiCondition is 35.
        /// </summary>
        NONE
        , TPR = 12
        , Exerciser = 13
        , SPP = 14
        , BPP_Category = 15
        , EPP_Category = 16
        , WPC_3_Four_Coil_EPP = 17
        , EPP_LLC_Category = 18
        , EPP_MSC_Category = 19
        , OtherCompliance = 20
        , Category_9 = 21
        , FOD_Calibration = 22
        , MPP_Category = 23
        , Multi_Condition = 24
        , BPP_P3 = 25
        , GroupingCoilLight = 26
        , BasicContinuedFunctionality = 27
        , Nongrouping = 28
        , GroupingMoi = 29
        , TX_faceToface = 30
        , TX_colinear = 31
        , TX_colinear_uncoupled = 32
        , TX_overlapping_coils = 33
        , TX_power_reduction = 34
        , CommonMultiCondition = 35
        , EnvironmentalTests = 36
        , COILPROCESS = 37
    };
}
