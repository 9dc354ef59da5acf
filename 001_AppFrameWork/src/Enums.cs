using System;
using System.ComponentModel;
using System.Security.Cryptography;

namespace AppFrameWork
{
    /// <summary>
    /// Members take their values from list position, starting at PROTOCOL_DECODE = 0, so inserting
    /// a member anywhere shifts every later value and changes any stored or persisted integers.
    /// </summary>
    public enum QIAppMode
    {
        /// <summary>
        /// DefaultValue holds the major.minor spec level used to group modes, e.g. every V1.3.3
        /// mode is 1.3; Description is display text. Several members share the same DefaultValue,
        /// so that value alone does not pick out a mode.
        /// </summary>
        [DefaultValue(1.0), Description("")]
        PROTOCOL_DECODE = 0,
        [DefaultValue(1.2), Description("V_1.2.4")]
        V_1_2_4,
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
        [DefaultValue(2.0), Description("2.0.1")]
        MPP,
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
        /// NONE comes last with no explicit value, so its number rises each time a mode is added
        /// before it.
        /// </summary>
        NONE,
        Qi_v2_4 = 40,
        MPP_PRE_CONTRACT = 41,
        MPP_POST_CONTRACT = 42,
        BPP25Watts = 43,
        EPP25Watts = 44,
        WLC = 45,
        APP_DC_CHARGING = 46,
        TechDevops = 47,
        PP = 48,
        PP_QUAVILOR = 49,
        EPTDueToNFCTagDectect = 50,
        Readconfigrationpacket = 51,
        profile_ptx_external_nfc = 52,
        profile_base = 53,
        profile_1_3 = 54,
        UIMODE = 55,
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
        EPP_1_3_5_x = 218,
        EPP_1_3_3 = 219,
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
        Tx = 272,
        Tx_WPCV1_3_DataModel = 273,
        Tx_WPCV1_5 = 274,
        Tx_PpdeWPC1_1 = 275,
        Tx_PpdeWPC2_0 = 276,
        UserDefinedPower = 277,
        Tx_WPCV2_0_DataModel = 278,
        Tx_WPCV2_1 = 279,
        Tx_WPCV2_2 = 280,
        Tx_WPCV2_4 = 281,
        Tx_WPCV2_3 = 282,
        Tx_MPP = 283,
        Tx_MPP_DataModel = 284,
        Tx_WPCV2_5 = 285,
        Tx_WPCV2_6 = 286,
        Tx_WPCV1_0 = 287,
        Tx_WPCV1_2_4 = 288,
        Tx_WPCV1_1 = 289,
        Tx_WPCV1_3_MFI = 290,
        Tx_WPCV1_3_NFC = 291,
        Tx_WPCV1_5_MFI = 292,
        Tx_WPCV1_5_NFC = 293,
        FOD_2_0_PA = 294,
        FOD_2_0_CA = 295,
        FOD_1_3 = 296,
        ThermomuxStandAlone = 297,
        MOI_ORIGINAL = 298,
        MOI_V_1_3 = 299,
        MOI_V_1_4_EXT_TN = 300,
        MOI_V_2_0_PA = 301,
        MOI_V_2_0_CA = 302,
        MOI_V_2_1 = 303,
        ThermomuxLab = 304,
        ThermomuxStandAloneZ4 = 305,
        PPDE_V_1_0 = 306,
        PPDE_V_2_0 = 307,
        MOI_V_3_0 = 308,
        MPP_INSTDISTANCE = 309,
        QI_INBAND = 310,
        QI_OUTBAND = 311,
        COIL_MAPPING_MODE = 312,
        SM = 313,
        MODULE_TEST = 314,
        SVA = 315,
        AA200 = 316,
        Prog_Sleep = 317,
        ViGIL = 318,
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
        AppMode_WPP_5W = 344,
        AppMode_WPP_15W = 345,
        Standard = 346,
        Metrics = 347,
        Rec_WatchAndSave_mode = 348,
        Ethernet = 349,
        QI12_DUT_HOST = 350,
        QI11_DUT_HOST = 351,
        QI10_DUT = 352,
        ICR_MPP = 353,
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
        QI_HW130_New = 375,
        QI_HW130_New_EPP_1_8 = 376,
        QI_HW130_New_EPP_1_9 = 377,
        QI_HW130_New_EPP_1_9_msc_25W_Under = 378,
        QI_HW130_AirFuel_Supporting_EPP_1_9_v1_14 = 379,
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
        MPP_V2_0_bpp_epp_embedded_pds = 393,
        PD20_facedtoface = 394,
        PD20_facedtoface_AS = 395,
        PD20_facedtoface_customweak = 396,
        PD20_colinear = 397,
        PD20_colinear_AS = 398,
        PD20_colinear_customweak = 399,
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
        V_20 = 414,
        EPP_V20 = 415,
        V_NTT = 416,
        C3Fod1_3 = 417,
        BPP = 418,
        BPP_V20 = 419,
        LC360kHz = 420,
        BPP_HIGH_POWER = 421,
        QI_v2_3 = 422,
        Ver1_3_3_ENH = 423,
        Ver1_2_4 = 424,
        Ver1_4_1 = 425,
        Ver1_3_3_SimplifiedINCL = 426,
        Ver1_3_3_BPP0 = 427,
        WPT_MP_PROTOCOL = 428,
        ProPlus_Mode = 429,
        TPT_25W_BPP_v2_2_COIL_SHIELD = 430,
        TPT_25W_BPP_v2_2 = 431,
        MPP_ALIGNMENT_ALIGNED_TEST_TPP = 432,
        MPP_UNLOADED_TEST_TPP = 433,
        MPP_L_D_TEST_TPP = 434,
        NoPower = 435,
        T2 = 436,
        T1 = 437,
        P5 = 438,
        P2 = 439,
        EELoading = 440,
        TPP = 441,
        TPP_V13 = 442,
        TPP_PPDE_V11 = 443,
        TPP_PPDE_V20 = 444,
        TPP_V133 = 445,
        TPT_KPI = 446,
        TPP_PPW_V20 = 447,
        TPP_PPW_V21 = 448,
        NA = 449,
        ExtendedCSC14A16QuavilorExt_1_1_0_WiFiDD_1_0_1 = 450,
        SimpleNoQicomQi12 = 451,
        SimpleNoQiComQi13 = 452,
        ExtendedQi133QiComQuavilorExt_1_1_0 = 453,
        ExtendedQi133QuavilorExt_1_1_0 = 454,
        Qi133QiComQuavilorExt_2_0 = 455,
        Qi200 = 456,
        Qi200QuavilorExt_1_1_0 = 457,
        Qi21 = 458,
        Qi221 = 459,
        Qi_Spec_1_2_4_WiFiDD_1_0_1 = 460,
        Qi200QuavilorExt_2_0 = 461,
        Qi133QuavilorExt_2_1_WiFiDD_1_0_1 = 462,
        ExtendedQi221QuavilorExt_2_1 = 463,
        Qi221WiFiDD_1_0_1 = 464,
        MATRIX_TPT_V1_1_5W = 465,
        MATRIX_TPT_V1_0_5W = 466,
        MATRIX_TPT_V1_1_10W = 467,
        MATRIX_TPR_V1_1_15W = 468,
        MATRIX_TPR_V1_1_5W = 469,
        MATRIX_TPR_V1_0_5W = 470,
        MATRIX_TPR_V1_1_10W = 471,
        BPP_EPP_EXE_TPR_V1_1_5W = 472,
        BPP_EPP_EXE_TPR_V1_1_15W = 473,
        TPT_EXE_BPP_5W = 474,
        PMA_BPP_TPT = 475,
        MPP_TPT_EXE_5W = 476,
        MPP_5W_PWRTX_EXE_BPP = 477,
        MPP_TPT_EXE_5W_PWR_TX = 478,
        ONLINE_EPP_BPP_TPT = 479,
        EPP_TPT_EXE = 480,
        BPP_EPP_TPT_EXE_10W = 481,
        Inspection_Inband_BPP_A11WP_v1_3_WorkingSystem = 482,
        BPP_v2_0_SPEC_Testing_Sample = 483,
        Inspection_CTS_MPP_v1_1_3_WorkingSystem = 484,
        Inspection_CTS_MPP_v1_1_1_PreComplianceTesting_Method_2 = 485,
        RunModeTP = 486,
        MPP_20P0 = 487,
        MPP_2P1 = 488,
        MPP_2P2P1 = 489,
        MPP_2P3P1 = 490,
        BPP_1P3P3 = 491,
        BPP_20P0 = 492,
        BPP_2P1P0 = 493,
        BPP_2P2P1 = 494,
        BPP_2P3P1 = 495,
        BPP_2P0P0 = 496,
        Qi_v3_0_BPP_and_EPP = 497,
        Qi_v2_0_Low_and_Midpower = 498,
        QIAppMode_INVALID = 499,
        QIAppMode_BPP = 500,
        QIAppMode_EPP10W = 501,
        QIAppMode_EPP15WFull = 502,
        QIAppMode_EPP15WLite = 503,
        QIAppMode_EPP15W = 504,
        QIAppMode_Google_Pixel_Protocol_Extensions = 505,
        QIAppMode_Quavilor_Protocol_Extensions = 506,
        QIAppMode_Power_10W = 507,
        QIAppMode_Quavilor_Power_Profile_2 = 508,
        QIAppMode_A10_5W = 509,
        QIAppMode_Quavilor_Extended_Power = 510,
        QIAPPMODE_EXTPPV4 = 511,
        QIAppMode_EPP15WALIGNMATDEMO = 512,
        Epp_Ext3 = 513,
        Epp_Ext1 = 514,
        Epp5W_Q15 = 515,
        QiAppMode_1 = 516,
        QiAppMode_13 = 517,
        QiAppMode_14 = 518,
        QiAppMode_15 = 519,
        QiAppMode_25 = 520,
        QiAppMode_29 = 521,
        QiAppMode_23 = 522,
        QiAppMode_28 = 523,
        QiAppMode_24 = 524,
        QiAppMode_26 = 525,
        QiAppMode_27 = 526,
    };
    public enum QISpecVersion
    {
        /// <summary>
        /// The enum value is the position in the list, while SpecVerValue holds the byte that
        /// appears in packets, e.g. V_2_1 has enum value 5 but SpecVerValue 0x21.
        /// </summary>
        [Description("1.0"), SpecVerValue(0x01)]
        V_1_0,
        [Description("1.1"), SpecVerValue(0x11)]
        V_1_1,
        [Description("1.2"), SpecVerValue(0x12)]
        V_1_2_4,
        [Description("1.3"), SpecVerValue(0x13)]
        V_1_3,
        [Description("2.0"), SpecVerValue(0x20)]
        V_2_0,
        [Description("2.1"), SpecVerValue(0x21)]
        V_2_1,
        [Description("Authentication"), SpecVerValue(0x06)]
        Authentication,
        [Description("MPP"), SpecVerValue(0x08)]
        MPP = 8,
        [Description("2.2"), SpecVerValue(0x22)]
        V_2_2,
        [Description("2.3"), SpecVerValue(0x23)]
        V_2_3,
        None
        , [Description("1.3"), SpecVerValue(0x13)] V13 = V_1_3
        , [Description("1.3"), SpecVerValue(0x13)] VERSION1_3 = V_1_3
        , [Description("1.3"), SpecVerValue(0x13)] v13 = V_1_3
        , [Description("1.3"), SpecVerValue(0x13)] v1_3 = V_1_3
        , [Description("1.3"), SpecVerValue(0x13)] QI_v1_3 = V_1_3
        , [Description("2.0"), SpecVerValue(0x20)] V2_0 = V_2_0
        , [Description("1.3"), SpecVerValue(0x13)] V1_3 = V_1_3
        , [Description("1.1"), SpecVerValue(0x11)] v11 = V_1_1
        , [Description("1.3"), SpecVerValue(0x13)] v_1_3 = V_1_3
        , Null = None
        , [Description("1.3"), SpecVerValue(0x13)] _1_3 = V_1_3
        , [Description("1.3"), SpecVerValue(0x13)] QI_V_1_3 = V_1_3
        , [Description("1.2"), SpecVerValue(0x12)] QI_2_1 = V_1_2_4
        , [Description("2.0"), SpecVerValue(0x20)] QI_2_0 = V_2_0
        , [Description("1.0"), SpecVerValue(0x01)] V1_0 = V_1_0
        , WPC_11 = 12
        , QI_V12 = 13
        , V12 = QI_V12
        , V14 = 14
        , V15 = 15
        , V0_00_0_Calibration = 16
        , V1_00_0_WPC_Basic = 17
        , V1_2_0_MP_A11_Extended = 18
        , V1_2_1_MP_TX_Power_Neg_and_Renegotiation = 19
        , QI_Spec_vFirst = 20
        , QI_Spec_vSecond = 21
        , QI_Spec_vThird = 22
        , QI_Spec_vFourth = 23
        , e_1_3 = 24
        , v1_4 = 25
        , Qi_1p1 = 26
        , Qi_1p3 = 27
        , Qi_MPP_1p4 = 28
        , EPP = 29
        , TPR1_2 = 30
        , TPR1_3 = 31
        , _1_3_3 = 32
        , Version1_3_3 = _1_3_3
        , VERSION_1_3_3 = _1_3_3
        , QiVersion_1_3_3 = _1_3_3
        , QIVersion1_3_3 = _1_3_3
        , V_1_3_3 = 33
        , _V_1_3_3 = V_1_3_3
        , v1_3_3 = V_1_3_3
        , V1_3_3 = V_1_3_3
        , QI_V_1_3_3 = V_1_3_3
        , Typical = 34
        , FIVE = 35
        , QI_Spec_V1_3_3 = 36
        , V_1_2_1 = 37
        , QIv1_3_3 = 38
        , TPP = 39
        , SpecEppV_1_3_3 = 40
        , QISpecV_110 = 41
        , V_1v3CPS = 42
        , QISpec_1_3_3 = 43
        , V1_3_3_ALL = 44
        , QI_TEST_SPEC_V1_4_MOCK = 45
        , Power_Transfer_Phase_Message_Responsiveness_in_BPP_Renegotiation = 46
        , QI_WPC_v1_3_3 = 47
        , eQi_130 = 48
        , eQiCertification_V_1_3_3 = 49
        , v1_2_20_Candidate_3 = 50
        , V_1_3_0 = 51
        , V_2_0_0 = 52
        , v_2_0_0 = V_2_0_0
        , v2_0_0 = V_2_0_0
        , Ver_2_0_0 = 53
        , v2_3_0 = 54
        , qI_v2_0 = 55
        , VERSION_1_4 = 56
        , ValueV2_0_0 = 57
        , V_2_0_1 = 58
        , version_2_0_0 = 59
        , v2_4 = 60
        , V2_0_2 = 61
        , V_2_0_0_PRU1 = 62
        , E_22 = 63
        , V2_2_1 = 64
        , V_2_2_1 = V2_2_1
        , ANY = 65
        , failedQI13 = 66
        , v_2_2_3 = 67
        , V_2_3_1 = 68
        , QI_WPC_v2_3 = 69
        , QI_WPC_v2_1 = 70
        , SpecVer_2_3_1 = 71
        , SpecVer_2_2_1 = 72
        , QI_SPEC_NONE = 73
        , Qi_Spec_1_2_4 = 74
        , QI_EXTENDED = 75
    };

    public enum QIValidationIndex
    {
        Index0,
        Index1_OriginalList
    }

    public enum QandFfieldTPT25W
    {
        [Description("QM1")]
        Method1,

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

    public enum RP16
    {
        /// <summary>
        /// Each value matches the number in its short form, e.g. RP_4 is 0x04 and its short form is
        /// "RP/4"; 3 is not defined.
        /// </summary>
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
    /// NONE follows Mode_4 and so has the value 5.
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
    /// RefType and ReferenceType have the same members and values, so a value cast from one to the
    /// other keeps its meaning.
    /// </summary>
    public enum RefType
    {
        /// <summary>
        /// ABSOLUTE
        /// </summary>
        ABSOLUTE = 0,
        absolute = ABSOLUTE,

        /// <summary>
        /// PERCENTAGE
        /// </summary>
        PERCENTAGE = 1,
        eRTCUSTOM = 2,
    };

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

    public enum ReportFormat
    {
        PDF = 0,

        HTML = 1,
    };

    public enum ResistiveswitchLoad
    {
        /// <summary>
        /// Enum values here do not follow the order of the names, e.g. ASK_RCM_47R is 42 and
        /// ASK_RCM_220R is 127, so the name cannot be used to work out the value that gets sent.
        /// </summary>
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
        CANCEL = Cancel,
        Ok = OK,
        eOk = OK,
        YES = Yes,
        BUTTONCANCEL = 8,
        Button1 = 9,
        Button_1 = Button1,
        User1 = 10,
        User2 = 11,
        Botton1 = 12,
        Botton2 = 13,
        BUTTON2 = 14,
    };

    public enum ResponseType
    {
        None,

        Normal_Response,

        Data_Response,
        TEST_PACKET_RESPONSE_NONE = 3,
    };

    /// <summary>
    /// The value is the list position, so STRING is 0 and also the default for an unset field.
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
        Int = INT,
        String = STRING,
        Index = 12,
    }

    public enum RetainedProps
    {
        IsNegLoadPower = 0,
        NegoLoadValue = 1,
        DownloadGProjIsChecked = 2,
    };

    public enum Runtime_Config
    {
        None,
        Once,
        Continuous,
        Stop
        , CfgNONE = 4
    }

    public enum SADCDataControl
    {
        Reset_all_in_out_data_transport = 0,
        Reset_all_in_out_data_transport_Stream_specific = 1,
        Close_and_abort_data_transport = 2,
        Close_and_complete_data_transport = 3,
        open_data_transport = 4,
        /// <summary>
        /// Values 5 and 6 are not defined, so casting those integers gives a value that matches no
        /// member.
        /// </summary>
        Reserved = 7,
    }

    public enum SCOPE_TRIGGER
    {
        SCOPE_TRIGGER_NONE = None,
        None = 0,
        End_Of_ASK,
        Start_Of_FSK,
        End_Of_FSK,
    }

    /// <summary>
    /// These values are set explicitly from 0 to 9 with no gaps, so adding a support type does not
    /// shift the existing ones.
    /// </summary>
    public enum SDFSupportType
    {
        CloakSupport = 0,
        CLOAK_PHASE = CloakSupport,
        CLOAK_SUPPORT = CloakSupport,
        CLOAK = CloakSupport,
        PingDetectSupport = 1,
        AuthSupport = 2,
        AUTH = AuthSupport,
        Auth = AuthSupport,
        RestrictedToMPPFullModeSupport = 3,
        OtherMPPTest = 4,
        PRxSupportsKEST_COEFF = 5,
        GainLinearizationSupport = 6,
        DeltaPlossSupport = 7,
        SRQSupported = 8,
        SupportedPowerModes = 9,
        CAPS_PRX = 10,
        PRx = 11,
        Support = 12,
        AUTH_CCEDS = 13,
        Supported = 14,
        Cloak_Eds = 15,
        Other_MPP = 16,
        CPX_GET_PRxResponseTime = 17,
        CLOAK_bit_5 = 18,
        CLOAK_SUPPORT_INDICATION = 19,
        AuthenticationSupport = 20,
        PRxDetectPing = 21,
        PRxinitiatesCloak = 22,
        PrxPowerTransition = 23,
        PRxGetRequestPktsSupport = 24,
        PRXHighPowerMode = 25,
        PRxGainLinearity = 26,
        DPLOSS = 27,
        PrxSRQSupport = 28,
        LowPowerMode = 29,
        CLOAK_AND_DETECT_PING = 30,
        TPT = 31,
        EDS = 32,
        PowerStream = 33,
        PowerTransmitter = 34,
        DEVICE_AUTHENTICATION = 35,
        Extended_Data_Stream = 36,
        CLOAK_IN_EDS = 37,
        CLOAK_1 = 38,
        SADT = 39,
        Restricted = 40,
    }

    public enum SDSR_Response
    {
        ACK,
        Unexpected,
        Error_Busy,
        Error_CRC,
    }

    public enum STREAMER_BUFFER_SIZE
    {
        DMA_Mem_Size1k = 1,
        DMA_Mem_Size8k = 8,
        DMA_Mem_Size16k = 16,
        DMA_Mem_Size32k = 32,
        /// <summary>
        /// The value is the buffer size in kilobytes, e.g. DMA_Mem_Size32k is 32.
        /// </summary>
        DMA_Mem_Size62k = 62,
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
        Reserved,
        Valmedex,
        Negotiation = Negotiation_Phase,
        PowerTransfer = Power_Transfer_Phase,
        Ping = Ping_Phase,
        Power_Transfer = Power_Transfer_Phase,
        CFG = Configuration_Phase,
        NegotiationPhase = Negotiation_Phase,
        NEG_SECTION = Negotiation_Phase,
        CONFIGURATION_PHASE = Configuration_Phase,
        eNegotiation = Negotiation_Phase,
        NEG = Negotiation_Phase,
        POWER_TRANSFER = Power_Transfer_Phase,
        AUTHENTICATION = Authentication,
        ConfigurationPhase = Configuration_Phase,
        Config = Configuration_Phase,
        Cfg_Phase = Configuration_Phase,
        POWER_TRANSFER_PHASE = Power_Transfer_Phase,
        InPowerTransfer = In_Power_Transfer,
        NEGOTIATION_PHASE = Negotiation_Phase,
        PingPhase = Ping_Phase,
        PT = Power_Transfer_Phase,
        PowerTransferPhase = Power_Transfer_Phase,
        Power_transfer_phase = Power_Transfer_Phase,
        PrePowerTransfer = Pre_Power_Transfer,
        Cfg = Configuration_Phase,
        Config_Phase = Configuration_Phase,
        Configuration = Configuration_Phase,
        NEGOTIATION = Negotiation_Phase,
        NEGOTIATIONPHASE = Negotiation_Phase,
        NegPhaseSection = Negotiation_Phase,
        PingPhaseSection = Ping_Phase,
        Section_6_2_18 = 18,
        Section_8 = 19,
        _8 = Section_8,
        SECTION_8 = Section_8,
        Section8 = Section_8,
        control = 20,
        Control = control,
        SecionIDAll = 21,
        POWER_EXCHANGE = 22,
        SECTION_SEVEN = 23,
        B = 24,
        ALL = 25,
        SEC_5_3_6 = 26,
        A = 27,
        SectionA = A,
        Reference_1_14 = 28,
        _Section_I_1_Constraints_MP = 29,
        Section2 = 30,
        _2 = Section2,
        Section_12 = 31,
        Section_15_5_1_1 = 32,
        SectionID_10_1_2 = 33,
        SECTIONFODMPTX = 34,
        SECTION_10_1_BASE_POWER_DEMODULATOR_TEST = 35,
        _10_1_1_Long_And_Short_Pings = 36,
        X_X__450W_LUT_2_X__MPP = 37,
        Section_10_1_9_FOD = 38,
        B12 = 39,
        Section13 = 40,
        Section_13 = Section13,
        Empty = 41,
        SECTION_11 = 42,
        Section11 = SECTION_11,
        Section_11 = SECTION_11,
        _11 = SECTION_11,
        Section_B_2_2_2_FO_detection_and_evaluation = 43,
        EPP = 44,
        Perf_Data = 45,
        RF_Exerciser = 46,
        Section_10_2_FOD = 47,
        B1_2_NoSecID = 48,
        BASIC = 49,
        MA12 = 50,
        Section6 = 51,
        _6 = Section6,
        FOD = 52,
        FODSection = FOD,
        MP_TX_PREF_FOD = 53,
        BaseBackegroundTPR = 54,
        MP3 = 55,
        Extended_Power_Profile_DC_Driver_Test = 56,
        RFO_1_SECTION = 57,
        TD_8_X = 58,
        Base = 59,
        TD_10_2_4_MP_TX_PREF_FOD_MP_TC6a = 60,
        SectionIDMPP = 61,
        Bplus_Tx_FOD_Operate_FOReact_Tc1a = 62,
        Section_10_2_8 = 63,
        Section_5_2 = 64,
        Section_11_6_1_4 = 65,
        Section_5_3 = 66,
        SectionID_5 = 67,
        Section_A6 = 68,
        _6_1_1_Test_3b_Power_Signal_Characteristics = 69,
        Data_comm = 70,
        PHASE_TIMING = 71,
        _10W_Profile1 = 72,
        Sec_6_Rx = 73,
        Type_A = 74,
        _6_3_1 = 75,
        _6_2_15_Section = 76,
        Primary = 77,
        Section_E = 78,
        SECTION_E = Section_E,
        SEC_6_1_2 = 79,
        _5_W_Power_Stage = 80,
        STANDARD = 81,
        TPRGuaranteedPower = 82,
        Section_5 = 83,
        Section5 = Section_5,
        di = 84,
        Enter_Power_Trans = 85,
        _15_4 = 86,
        TRANSMITT_ONLY = 87,
        Section03 = 88,
        Communication = 89,
        S11 = 90,
        SECTION_S11 = S11,
        TPR_4_CPX_PNG_SXF = 91,
        TEST_CASE_TPR_11 = 92,
        CompliancePowerTransfer = 93,
        COMPLIANCE_POWER_TRANSFER_PHASE = CompliancePowerTransfer,
        ILLUMINATORS = 94,
        Section7 = 95,
        Section_7 = Section7,
        SECTION_7 = Section7,
        SectionID_7 = 96,
        SectionID7 = SectionID_7,
        Proprietary = 97,
        OperationalData = 98,
        PROTOCOL = 99,
        B4toB11 = 100,
        PowerTransmitter = 101,
        ContractPhase = 102,
        _8_2 = 103,
        NotSpecified = 104,
        SEC_8_2 = 105,
        SECID59 = 106,
        IllBits = 107,
        PTX_In_Power_Transfer = 108,
        Sect8 = 109,
        PTx_CPx = 110,
        ID_8 = 111,
        Section00 = 112,
        Section02 = 113,
        V1_3_Section8_Illegal = 114,
        A_Coil = 115,
        PTCx_CPCx = 116,
        Cfg_AT5_S02 = 117,
        PTx_CPC = 118,
        C = 119,
        Section_C = C,
        UI_INTERACTION_INSTRUCTIONS = 120,
        T_STRTUP_Auto = 121,
        Sec_8 = 122,
        Sec8 = Sec_8,
        CFG_S03 = 123,
        PTxCxPair = 124,
        eCPx = 125,
        CPx = eCPx,
        PTXQi = 126,
        PE3_1_3_2 = 127,
        Section1_TD_8_2_1 = 128,
        S4 = 129,
        S04 = 130,
        eATSCsectionPTx = 131,
        NONE = 132,
        None = NONE,
        AF_QI_2_flash_section_MN = 133,
        NEGATIVE = 134,
        S08 = 135,
        UNKNOWN = 136,
        NR_CPX_SUBPART3 = 137,
        V_Section = 138,
        EXT1_EPP5 = 139,
        POS_11_MS = 140,
        QWSP_SECTION2 = 141,
        NotAvailable_N_A = 142,
        GRQ = 143,
        SECTION_9 = 144,
        Section9 = SECTION_9,
        Section_9 = SECTION_9,
        section9 = SECTION_9,
        SEC9 = 145,
        sec_9 = SEC9,
        Sec_9 = SEC9,
        SEC_9 = SEC9,
        NULLTIME = 146,
        PTx_CPx_NEG = 147,
        Active_Area_Section_AA1 = 148,
        SEC_CPX_NEG = 149,
        SEC_5_3_2 = 150,
        MULTIPLE_COIL_COMMAND = 151,
        NegPhase_Sec09 = 152,
        Pwr_Control = 153,
        S11_EXTRANEOUS_TRANSPORTS = 154,
        STD_Power_Transfer__Active = 155,
        NegCurrentLimit_Tpr = 156,
        PRI_CPX_COMMANDS = 157,
        RKE = 158,
        V1o3o2o9_P32_6p2p4p13 = 159,
        BP_Closed = 160,
        s9_1_6_3_5_1 = 161,
        ID9 = 162,
        SectionID_9 = ID9,
        SQX = 163,
        ComplianceTestingPowerControl = 164,
        Section_vii_B_1 = 165,
        Common = 166,
        Section_10 = 167,
        SECTION_10 = Section_10,
        Section10 = Section_10,
        POWER_SIGNAL_11 = 168,
        PTX_V_1_3 = 169,
        Subsection_8_4_2 = 170,
        Sec8_4 = 171,
        S13_Analog_Hardware_Compatibility_Conditional = 172,
        Section8542 = 173,
        sPOWTRANS = 174,
        QI_POWR_8_4_24 = 175,
        CPX = 176,
        Input_voltage = 177,
        QA_ADDITIONAL_TC_V_1_3 = 178,
        SID_10 = 179,
        SID10 = SID_10,
        TESTER_INTERACTIVE_TEST = 180,
        PTx_Tests = 181,
        Sect8_4_2_1_1_Power_Transfer_Control = 182,
        S_8_4_33 = 183,
        TX_CAP_POWER_TRANSFER_SECTION = 184,
        PowerTransferPhaseTimings = 185,
        A9 = 186,
        Eight = 187,
        PTX_SECTION = 188,
        PTX = PTX_SECTION,
        PRUTDataLogSec = 189,
        _8_4_3_TEST_PTX_CPX_POW_S11 = 190,
        PowerTransmissionPhaseSection = 191,
        ADC_Response = 192,
        Q_Identification = 193,
        On_Ch_Stats = 194,
        CPX_POW_V1_3 = 195,
        SEC10 = 196,
        SEC_10 = SEC10,
        Sec_10 = SEC10,
        ID_PR7_S06_DTL_004 = 197,
        _8_4_1_Alternative_Power_Transfer_Protocols = 198,
        Compliance_POR = 199,
        FOD_PPL = 200,
        POWER_TRANSFER_CONTRACT = 201,
        EMI_Test = 202,
        Section8_4_11 = 203,
        SECTION_BTP_Power_Transfer_Phase = 204,
        MOST_RECENT_POLL_START_TIME = 205,
        SIS = 206,
        Section_4_5_14_1_1 = 207,
        Sec_8_4_44 = 208,
        SignalStrengthTests = 209,
        _5_Number__Power_Transfer_Phase_S03_ = 210,
        PRx_DEC_RNG_S07 = 211,
        S11_RNG_004 = 212,
        WIRELESS_CHARGING = 213,
        _11_Monitoring_Power_Transmitters = 214,
        PTx_CPx_POWER_S11_EPT_an = 215,
        SECTION_4 = 216,
        section_4 = SECTION_4,
        Section_4 = SECTION_4,
        POL_SEC_PMC = 217,
        NA = 218,
        NotApplicable = NA,
        Transmitter = 219,
        TD_8_4_5 = 220,
        ILLEGALPACKETSECTIONID = 221,
        QINegoControl = 222,
        D_81_Illegal_Packets_Type_a_and_other_MPP_reserved_packets = 223,
        QiSection_8 = 224,
        DEFAULT = 225,
        Default = DEFAULT,
        TX75 = 226,
        TPT_2_9 = 227,
        SECTION_10_Protections = 228,
        OPT_009_PTX_CPX_S11 = 229,
        SUP_Power_Transfer = 230,
        ID_TESTINGSERVICE_CONTROL_SEQ = 231,
        BSL_Test_Cases = 232,
        BSUT_V_1_2 = 233,
        eSec_11 = 234,
        SEC_11 = eSec_11,
        SEC11 = eSec_11,
        A11 = 235,
        E13_TIM_001 = 236,
        _8_3_9 = 237,
        TEST_PTX_CPX_PNG_S01 = 238,
        Protection_Assertion = 239,
        SECTIONID_14 = 240,
        SECTION_9_3 = 241,
        Section_9_3 = SECTION_9_3,
        IGNORE_8_3_4 = 242,
        EXT_OBJ_PROT = 243,
        EPT_PowerTransferTiming = 244,
        Optional_18 = 245,
        SECTION_1 = 246,
        APS = 247,
        _7_2_1 = 248,
        _7_2_2_MP_TX_COM_MOD_TC1a_Frequency_Modulation = 249,
        TX_ANALOG_MODULATION_INFORMATION = 250,
        SecOne = 251,
        calibration_qi11 = 252,
        TD_7255FrequencyModulation = 253,
        ExtraTestCases = 254,
        ID_Specific_2_0 = 255,
        SectionID_6 = 256,
        Physical_Layer = 257,
        SECTION_3 = 258,
        Section_3 = SECTION_3,
        Sec_8_3_3 = 259,
        _0_Common_test_procedures_ = 260,
        _7_2_A_ = 261,
        U29 = 262,
        SECTIONq = 263,
        SEC_3_3_5_5_CLOSE_PROXIMITY = 264,
        AUTO = 265,
        SID_TEST_COMPLIANCE_TEST = 266,
        QA_S11 = 267,
        Section_5_3_1 = 268,
        PTX_CPX_POW = 269,
        EPP_CPX = 270,
        S_13 = 271,
        S13 = S_13,
        OPD = 272,
        par_10 = 273,
        S07_AnalogPing = 274,
        Digital_Ping_null = 275,
        _4_1_PT_Power_Transfer = 276,
        for939a = 277,
        section_B3 = 278,
        Authentication_mode = 279,
        QI_APP_133_PTx_APx_Content_Chain = 280,
        HPP19 = 281,
        TestStartAPX = 282,
        SECTION_9_6_9 = 283,
        SEC_All = 284,
        iTestComplianceSettings = 285,
        PTX_CPX_NEG = 286,
        ChargingRange1W_12W = 287,
        _1_1 = 288,
        P1_1_1 = 289,
        TD_1_1_2_Section1314 = 290,
        PROP_TESTER = 291,
        Section_T_1_1_7 = 292,
        AUTHENTICATION_STAGE_COMMAND = 293,
        GLOBAL_SEQ = 294,
        FULL_POWER = 295,
        FullPower = FULL_POWER,
        VERSION_0 = 296,
        QI_7_1_EPP_BPP_Session_Initialization = 297,
        IdentificationConfiguration = 298,
        ID_Configuration = IdentificationConfiguration,
        Read_Only_and_write_Allowed = 299,
        S01 = 300,
        PTx_Full_Load_Perf__FOD__Sec_13 = 301,
        Section_1413_2 = 302,
        ID_D_1 = 303,
        COMPLIANCE_TESTCASES_5W_COIL = 304,
        _S2 = 305,
        Section2_3_2_3A = 306,
        Illegal = 307,
        Illegal_Packet = Illegal,
        APPENDIX_J = 308,
        CFG1_TPR_Transmitter_Block_Tests = 309,
        I_CFG = 310,
        RequirementTest = 311,
        CHARGING = 312,
        ChargingSectionA = 313,
        HIDDEN_SECTION_ID = 314,
        S03_01_ILL_PACKETS_IN_CFG_PHASE = 315,
        Annex_C4_4_3 = 316,
        TestMode = 317,
        BreakIdentification = 318,
        _21 = 319,
        Sec_8_APTx = 320,
        SEC_04_SEND_IDENTIFICATION_PACKET = 321,
        CFG_ILL_S3 = 322,
        Section_2_6_5 = 323,
        A4 = 324,
        Section_4A = A4,
        Configuration_Real_Power = 325,
        PROP = 326,
        PTx = 327,
        _PTx = PTx,
        Configuration_and_Measurement = 328,
        _8_2_3_3_3_1_2_ = 329,
        COIL_BASE_0x009 = 330,
        Auth_Resp_Illegal = 331,
        RCBSUTS05 = 332,
        EPP_6 = 333,
        ID008 = 334,
        FIRMWARE_UPDATE = 335,
        Section5_8 = 336,
        Section_3_6_4_PingResponseAnalysis_V_1_3 = 337,
        TestProcedureSectionID = 338,
        COMMUNICATIONS = 339,
        TX1 = 340,
        PARALLEL_COIL_SECTION = 341,
        BPP5 = 342,
        Section_4A_Monitor_Interface = 343,
        Load_Step_Response_Test = 344,
        Active_substrate_only = 345,
        BSection1_5W_EPP = 346,
        CONNECTED_SECTION = 347,
        sec7 = 348,
        Section15 = 349,
        _15 = Section15,
        Section_15 = Section15,
        Unspecified = 350,
        TPR_Power_Transfer_Phase = 351,
        Disconnected_Load_Tests = 352,
        Section_4_1_Wireless_Power_Transfer_Signal = 353,
        PowerSignalCharacteristics = 354,
        _2_1 = 355,
        Sec6_2_RP_7_1 = 356,
        _9_1_5 = 357,
        Section_Previous_Power_Transfer_Tests = 358,
        Section_5_1_SPP_Establishment_Tx = 359,
        TestSetup = 360,
        Sec6_3_1_WirelessPowerTransfer = 361,
        O = 362,
        Null_Section__Not_Start_Reference = 363,
        _05_Power_Transfer_Phase = 364,
        BASE_1_3_3_1_3_3_1_3_3_10 = 365,
        INPUTPOWERTRANSFERTEST = 366,
        _A23_FOREIGN_OBJECT_DETECTION_MEASUREMENT = 367,
        SectionIPTMainPhaseID = 368,
        FOD_TEST = 369,
        I = 370,
        SubClause_3_13_8_2 = 371,
        section14 = 372,
        Section_14 = section14,
        Section16_3_5 = 373,
        QI_LPP_TEST = 374,
        Section_Load_Modulation_Tests = 375,
        TxParameter_3_6_1_2_Embedded_NFC = 376,
        _6_NegotiationPhase = 377,
        _14_0 = 378,
        QI_TEST_VALIDATION = 379,
        Section_10_4 = 380,
        AFA35UltraAFA35UltraReducedPower5W_StaticPosition = 381,
        Section_7_9 = 382,
        EPT_Plan_B_reports = 383,
        Sec_2_6_X_Terminate = 384,
        PL1 = 385,
        A5 = 386,
        S7 = 387,
        Section7_Negotiation = 388,
        ILLEGALPKTS_SEC9 = 389,
        three = 390,
        SEC9_3 = 391,
        V_1_3_3_PTx_CPx_Negotiation = 392,
        S7_x_IllegalPackets = 393,
        FC2COM_COM_GEN_NEG_8 = 394,
        SECTION_9_0 = 395,
        S17 = 396,
        S07_RES = 397,
        NEG_S07_RPR = 398,
        RPT_NEG_S07_FW_FOD = 399,
        RPT_NEG_S07_SQX = 400,
        _8_1_Qi_Command_Application_specific_Details_Bitwise_list_for_Command_0x38_SRQ_or_Request = 401,
        GROUP5_SEC8_NORMAL_COIL_PLACEMENT = 402,
        SingleDevSingleCoil = 403,
        S7_SQX = 404,
        ResetSlot1 = 405,
        a1_2r = 406,
        REGULATOR = 407,
        PTx1 = 408,
        Sec1Rsrvd1 = 409,
        WPT_1_3_3_Base_Negotiation = 410,
        NEGOTIATION_PROTOCOL = 411,
        XFSTU = 412,
        ptu_neg = 413,
        V1_3_3 = 414,
        DCN = 415,
        TPR_5_43_Negotiation_Phase_Semantics_23 = 416,
        S08_WPID = 417,
        PTX_CPX_NEG8_WPID_Tests = 418,
        NEGOT_S09 = 419,
        GRQPktMsgData = 420,
        CPx_Sec_9 = 421,
        SPEC_SECTION_9 = 422,
        E_1_3_14_POL_PTx_Pulse = 423,
        VII = 424,
        Defaultsect = 425,
        QI1_3_3_PING_PHASE = 426,
        CPX_ILL_SId = 427,
        ILLTest = 428,
        Sec0_7__PingIdOnly = 429,
        SectionID_6_2_1 = 430,
        PLA = 431,
        OPT = 432,
        FOD_CONFORMANCE = 433,
        BUTTON_COIL = 434,
        TC_10 = 435,
        SID_11 = 436,
        PowerPhaseInserts = 437,
        _3_ADT__Authentication_Msg = 438,
        S11_test_mode_control = 439,
        B_Power_Transfer_Phase_Packets = 440,
        DataStreamwithoutTarget = 441,
        S11_TPR_PT_Extended_PT_Indications = 442,
        Phase_Configurations_Power_Transfer_Phase = 443,
        SECTIONID_0_1_3 = 444,
        ANNEXD_PTx = 445,
        POWER_S11_EPT = 446,
        sTID_PTx_BPP_POW_S11 = 447,
        _10c = 448,
        Primary_Phase_power_transfer_phase = 449,
        CPX_POW_S11 = 450,
        QI_Test_v_1_4 = 451,
        CL_9_2_3_selectingCoils = 452,
        Protocol_PTU_SentdataIllegalPackets = 453,
        _4_8_4 = 454,
        V12_PhaseTest_MID = 455,
        section_G3 = 456,
        POW = 457,
        Power_Transfer_Phase_Tests = 458,
        _11_3 = 459,
        Power_Transmitter_Compliance = 460,
        One = 461,
        section_1_0 = 462,
        Section_13_1 = 463,
        SECTION_1_3_3 = 464,
        ProtoV6BSUT = 465,
        Section_13_Timing = 466,
        AuthSection = 467,
        POW_S15 = 468,
        PTX_CPX_03_03_02_01 = 469,
        PTM = 470,
        S07 = 471,
        _7_10 = 472,
        SectionID7_20_1 = 473,
        V_1_2_Test_Point_1F = 474,
        TC_12 = 475,
        Invalid = 476,
        SID12 = 477,
        TX3_2_Pre_Power_Transfer_BPP = 478,
        eMP = 479,
        Cat3_2 = 480,
        FSKCommunications = 481,
        _1_0_V_2_0_Mandatory_Tests = 482,
        S5_PTMC_Null_Coil = 483,
        MainATF = 484,
        POLICE = 485,
        Reserved_OverAllCompliance = 486,
        PTXAuthChanllge = 487,
        PRE_PWR_XFER = 488,
        PCH_req_a_Sta_and_sWPT_Samp = 489,
        SECTSRM = 490,
        _13_753 = 491,
        ID_V1_High_Power_Area_20 = 492,
        EPP_3A_Output_Power = 493,
        TPR_MFG_Power_Signaling_Subsection = 494,
        SECTION_D = 495,
        TX_COMMUNICATION_SUBTEST_SECTION = 496,
        Frequency_Modulation_2_0_0 = 497,
        Optional_4 = 498,
        Additional_beyond_WPC_v_1_3_Requirements = 499,
        V_2_0 = 500,
        OpenLoop_Mod = 501,
        RAC = 502,
        SectionID_03 = 503,
        Speccompliances = 504,
        COM_Mod = 505,
        FrequencyDetune_0x06 = 506,
        ID_V2_High_Power_Area_5 = 507,
        Alignment = 508,
        QiCompliance_v_2_0 = 509,
        Specification_2_0 = 510,
        H20Test = 511,
        CURRENT_V2_0_0 = 512,
        ERT_WPT = 513,
        SEC_4_3_2 = 514,
        qiSectionUnknown = 515,
        Proximity = 516,
        A11_S3_9 = 517,
        PowerTransfer_10 = 518,
        S13_Power_Transfer_Phase = 519,
        QI_1_3_Sp6 = 520,
        SID_PTX_CPX_POW_S13_TIM_019 = 521,
        NegativeTests = 522,
        PTX_CPM_RNG_S07 = 523,
        SEC_v_2_0 = 524,
        OPTIONAL = 525,
        Section_7_2 = 526,
        _4_3_2 = 527,
        SECTION_10_9 = 528,
        Tx_15mm_PARAMS_SECTION_WITHOUT_TEMPERATURE_SENSING_NO_FOD = 529,
        _9_2_1_3_1__Connected__Load = 530,
        ABSTRACT_LOAD_POWER = 531,
        S09 = 532,
        _9_2_3_1 = 533,
        e15mV_ExtendedRange = 534,
        Section2_2_9 = 535,
        Section_8_2_2_1 = 536,
        Seventeen = 537,
        AuthenticationTestsTPR = 538,
        S03_CFG_PTx = 539,
        S53_EPP_MODE_CFG_PTx = 540,
        Messaging = 541,
        ECP_VMC_SENT_DATA_SECTIONID = 542,
        EPP_Timing = 543,
        Poll_Phase = 544,
        Foreign_Object_Detection = 545,
        Coil_Selection_Correct_Coil_Top = 546,
        QI_V_1_3_TPR = 547,
        C4_3_1_1_3_2_8 = 548,
        DesignControlParameters = 549,
        SectionID_V201_Configuration_Tests = 550,
        SectionID_V201_Connected_Load_Tests = 551,
    }

    /// <summary>
    /// Numbering starts at 1 here too, in line with SectionID.
    /// </summary>
    public enum SectionID_PPDE_1_0
    {
        quavilorPpdeV110FrequencyModulation = 1,
        quavilorPpdeV110SystemControlRequirement,
        quavilorPpdeV110FodDetection,
        quavilorPpdeV110OverVoltageProtection,
        quavilorPpdeV110ThermalPerformance,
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
    /// The order here is not the same as in SectionID: Power_Transfer_Phase is 3 and
    /// Negotiation_Phase is 4, so the integer values of the two enums cannot be swapped for one
    /// another.
    /// </summary>
    public enum SectionID_V201
    {
        PING_PHASE = Ping_Phase,
        Ping_Phase = 1,
        Configuration_Phase,
        Power_Transfer_Phase,
        Negotiation_Phase,
        ConnectedAndDisconnected,
        LoadModulation,
        PrePowerAndInPower,
        FrequencyShifyKeys,
        PowerTransferPhase = Power_Transfer_Phase,
        PowerTransfer = Power_Transfer_Phase,
        Power_Transfer = Power_Transfer_Phase,
        Negotiation = Negotiation_Phase,
        configuration = Configuration_Phase,
        powertransfer = Power_Transfer_Phase,
        PowerTransferSection = Power_Transfer_Phase,
        CFG = Configuration_Phase,
        Configuration = Configuration_Phase,
        NEGO = Negotiation_Phase,
        Load_modulation = LoadModulation,
        NegoPhase = Negotiation_Phase,
        PT = Power_Transfer_Phase,
        S2_Negotiation = 9,
        S11_Power_Transfer = 10,
        S_11 = 11,
        COMM_TESTS = 12,
        POWER_TRANSFER_PACKET_CONTROLLER = 13,
        FullPowerTransferPhase = 14,
        SectionIDSSK = 15,
        BPP_MPP = 16,
        MANUFACTURERSECTION = 17,
        REQUIREMENTSECTION_8 = 18,
        REQUIREMENTSECTION_7 = 19,
        ID_7 = 20,
        BPP_MPPPowerPropagation = 21,
        PRX_CPX_PNG = 22,
        TestSpecific = 23,
        PhaseII = 24,
        SECTION_ID_POWER_TRANSFER = 25,
        BPP_PowerTransferPhase = 26,
        BPPPowerTransferPhase = BPP_PowerTransferPhase,
        BPPorMPP = 27,
        MPPCalibrationData_SectionID_V201 = 28,
        CommunicationandControlphase = 29,
        PTPWPhase_Sec_3 = 30,
        SECTION_COMMUN_INTERFACE = 31,
        Section_11 = 32,
        V201Section_11 = Section_11,
        FNPT = 33,
        SEC_4_4 = 34,
        PowerTranferSection = 35,
        COMPLIANCE_TR = 36,
        Section_8_3_15 = 37,
        NegotiationPhase_Method1_and_2 = 38,
        Negotiation_Phase_Supported_Requests_Section_7_2_3_1 = 39,
        Section_8_3_Negotiation_Phase = 40,
        EPPNEG = 41,
        EPP = 42,
        NGO = 43,
        Compliance_Test_EPP_Sec3_8_3_X = 44,
        BPPNegotiationPhase = 45,
        DisplayPortalAlert_Method_1_and_2 = 46,
        ConfigPhase_Idx = 47,
        _6 = 48,
        MasterIdentificationSection = 49,
        SearchDevicePower_Section = 50,
        testMode_V201 = 51,
        CEP_EPT = 52,
        CFG_MESSAGES = 53,
        BPP = 54,
        Connected_Load = 55,
        ForeignObjectDetectionPowerLossMethod = 56,
        FrequencyShiftKeying = 57,
        Power_Transfer_Phase_Requests = 58,
        SIDTPT_DETAILED = 59,
        InPowerTransfer = 60,
        _7_0_CE_PACKET_QUALIFICATION_FOLLOWING_ALIGNMENT = 61,
        PRX_CPX_NEG_SUST = 62,
        MPP = 63,
        PT_NP_PROT_9_1_1 = 64,
        Section_4 = 65,
        CPX_BASE_BPX_NEG_S10_PRC__VALI_REQ_ERR = 66,
        PING_FROM_PING_PHASE = 67,
        Section3_Power_Transfer_Phase = 68,
        Compliance_Section = 69,
        POWER_TRANSFER_MUTUAL_EXIT = 70,
        PowerTransferPhaseTests = 71,
        Section_7_2 = 72,
        SectionID_11_5_1_4_PTx_to_PRx_Pow_Negotiation_Tests = 73,
        _3 = 74,
        QEN_PT_MIN = 75,
        S1_3_2_Section11_3 = 76,
        Power_Transfer_Messaging__Test_S11 = 77,
        Section_Tier1 = 78,
        secPhysicalLayer = 79,
        POWER_TRANSFER_PHASE_1_3 = 80,
        PT_MP_EN_3_5_3 = 81,
        PDX_PRX_CFG = 82,
        CNF_Chk_Pwr_Trans = 83,
        CPX_NEG = 84,
        CONFIGURATION_PHASE_Tests = 85,
    }

    public enum SequenceState
    {
        SINGLE = 0,
        CONTINUOUS,
        STOP
    }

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
    /// Values up to 6 follow the field codes. None is 0x100, outside the byte range, so it can
    /// never match a received byte.
    /// </summary>
    public enum SpecificRequest
    {
        End_Negotiation = 0,
        Guaranteed_Power = 1,
        Received_Power_Packet = 2,
        FSK_Parameters = 3,
        FSKParameters = FSK_Parameters,
        Maximum_Power = 4,
        Reping_delay = 5,
        Recalibration_support = 6,
        /// <summary>
        /// Reserved1, Proprietary0 and Proprietary1 are set explicitly to byte codes; nothing lies
        /// between 0xF0 and 0xFF.
        /// </summary>
        Reserved1 = 0xEF,
        Proprietary0 = 0xF0,
        Proprietary1 = 0xFF,
        None = 0x100,
        NONE = None,
        ReportLocalFODThresholdTemperatures = 257,
        AveRxPowerPkt = 258,
        FullPower = 259,
        CenterTaped = 260,
        LineVoltage = 261,
        BridgeVoltage = 262,
        FreqRequest = 263,
        DeActivateGenericQ = 264,
        DeActivateSpecificQ = 265,
        MaximumSRQ = 266,
        Empty = 267,
        PicoBNCPin1 = 268,
        TXIDP5 = 269,
        Fulldata = 270,
        Algorithm = 271,
        FourPPPreambleDelay = 272,
        FSKPulse = 273,
        BitrateLDO = 274,
        CV_Cfg_RPP = 275,
        TxTestId_Frequency_Modulation = 276,
        fsk = 277,
        FSK_parameter_support = 278,
        RPP = 279,
        _0x100 = 280,
        SRQTXmodulation = 281,
        LOWER_LIMIT = 282,
        Continue = 283,
        eSR_AppDataMsg = 284,
        End_Power_Transfer = 285,
        PingGT_CAPTURE_PING_PACKET_ONLY = 286,
        Data_Packet_FSKTransmit_Window_In_Send = 287,
        PP_TX0 = 288,
        SRQ_NA = 289,
        DMAA = 290,
        ACK_MODE = 291,
        DSM_START_STOP_RECORDING = 292,
        MPP_and_PT_NPSTA_PTO_and_PerUserBeforeSRQ = 293,
        N_A = 294,
        _1 = 295,
        QiSendsNext_DebugInfoRequest = 296,
        rpr = 7,
        N0_REQ = 298,
        DMA3_4x90 = 299,
        ContinuousAnyMsg = 300,
        _Service_FSK_TimingCharacterstics = 301,
    }

    /// <summary>
    /// In this older table 5 is Reserved_05, while SpecificRequest and SpecificRequestField_1_3 use
    /// 5 for re-ping delay.
    /// </summary>
    public enum SpecificRequestField
    {
        End_Negotiation_00 = 0,
        Guaranteed_Power_01 = 1,
        Received_Power_Packet_Type_02 = 2,
        FSK_parameters_03 = 3,
        Maximum_Power_04 = 4,
        Reserved_05 = 5,
        Reserved_EF = 0xEF,
        ReservedEF = Reserved_EF,
        Proprietary_F0 = 0xF0,
        ProprietaryF0 = Proprietary_F0,
        Proprietary_F1 = 0xF1,
        ProprietaryF1 = Proprietary_F1,
        Proprietary_F2 = 0xF2,
        ProprietaryF2 = Proprietary_F2,
        Proprietary_F3 = 0xF3,
        ProprietaryF3 = Proprietary_F3,
        Proprietary_F4 = 0xF4,
        ProprietaryF4 = Proprietary_F4,
        Proprietary_F5 = 0xF5,
        ProprietaryF5 = Proprietary_F5,
        Proprietary_F6 = 0xF6,
        ProprietaryF6 = Proprietary_F6,
        Proprietary_F7 = 0xF7,
        ProprietaryF7 = Proprietary_F7,
        Proprietary_F8 = 0xF8,
        ProprietaryF8 = Proprietary_F8,
        Proprietary_F9 = 0xF9,
        ProprietaryF9 = Proprietary_F9,
        Proprietary_FA = 0xFA,
        ProprietaryFA = Proprietary_FA,
        Proprietary_FB = 0xFB,
        ProprietaryFB = Proprietary_FB,
        Proprietary_FC = 0xFC,
        ProprietaryFC = Proprietary_FC,
        Proprietary_FD = 0xFD,
        ProprietaryFD = Proprietary_FD,
        Proprietary_FE = 0xFE,
        ProprietaryFE = Proprietary_FE,
        ProprietaryFF = Proprietary_FF,
        Proprietary_FF = 0xFF
        , PingResponseDelay = 0x100
        , MinimumPower = 0x101
        , GuaranteedPower = 0x102
        , Guaranteed_Power = GuaranteedPower
        , CalibrationPacketMask = 0x103
        , End_Negotiation = 0x104
        , EndNegotiation = End_Negotiation
        , Received_Power_Packet_Type = 0x105
        , ReceivedPowerPacketType = Received_Power_Packet_Type
        , FSK_Parameters = 0x106
        , FSKParameters = FSK_Parameters
        , Maximum_Power = 0x107
        , MaximumPower = Maximum_Power
        , Reserved_0X05 = 0x108
        , Reserved_0XEF = 0x109
        , Proprietary_0XF0 = 0x10a
        , Proprietary_0XCF1 = 0x10b
        , Proprietary_0XF2 = 0x10c
        , Proprietary_0XF3 = 0x10d
        , Proprietary_0XF4 = 0x10e
        , Proprietary_0XF5 = 0x10f
        , Proprietary_0XF6 = 0x110
        , Proprietary_0XF7 = 0x111
        , Proprietary_0XF8 = 0x112
        , Proprietary_0XF9 = 0x113
        , Proprietary_0XFA = 0x114
        , Proprietary_0XFB = 0x115
        , Proprietary_0XFC = 0x116
        , Proprietary_0XFD = 0x117
        , Proprietary_0XFE = 0x118
        , Proprietary_0XFF = 0x119
        , Req_GP = 0x11a
        , Req_MP = 0x11b
        , Signal_strength = 0x11c
        , Req_DP_7475_7717 = 0x11d
        , Reserved = 0x11e
        , GP_MASK = 0x11f
        , MP_MASK = 0x120
        , CP_MASK = 0x121
        , PWR_CNTL_CAPABILIY = 0x122
    }

    /// <summary>
    /// Unlike the MPP list, every code from 0xF0 to 0xFF here is a proprietary request.
    /// </summary>
    public enum SpecificRequestField_1_3
    {
        End_Negotiation = 0,
        EndNegotiation = End_Negotiation,
        Guaranteed_Load_Power = 1,
        GuaranteedLoadPower = Guaranteed_Load_Power,
        Received_Power_reporting = 2,
        ReceivedPowerReporting = Received_Power_reporting,
        Received_Power_Reporting = Received_Power_reporting,
        FSK_configuration = 3,
        FSKconfiguration = FSK_configuration,
        FSK_Configuration = FSK_configuration,
        Reference_Power = 4,
        ReferencePower = Reference_Power,
        Re_ping_delay = 5,
        Repingdelay = Re_ping_delay,
        Reping_Delay = Re_ping_delay,
        Recalibration_support = 6,
        Recalibrationsupport = Recalibration_support,
        Recalibration_Support = Recalibration_support,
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
        SRQ_RCS = 0xf,
        SRQ_EN = 0xb,
        SRQ_GP = 0xd,
        SRQ_RPH = 0x11,
        SRQ_FOD = 0xc,
        SRQ_PTx = 0xe,
        SRQ_REP = 0x10,
        XPv1_3 = 0x12,
        Reserved = 0xa,
        Proprietary255 = 0x9,
        Proprietary = 0x8,
        GuaranteedPower = 0x10b,
        MinimumPower = 0x10c,
        PingResponseDelay = 0x10d,
        CalibrationPacketMask = 0x10e,
        Proprietary_F0 = 0x10f,
        Proprietary_F1 = 0x110,
        Proprietary_F3 = Proprietary_F1,
        Proprietary_F2 = 0x111,
        Proprietary_F4 = 0x112,
        Proprietary_F5 = 0x113,
        Proprietary_F6 = 0x114,
        Proprietary_F7 = 0x115,
        Proprietary_F8 = 0x116,
        Proprietary_F9 = 0x117,
        Proprietary_FA = 0x118,
        Proprietary_FB = 0x119,
        Proprietary_FC = 0x11a,
        Proprietary_FD = 0x11b,
        Proprietary_FE = 0x11c,
        Proprietary_FF = 0x11d,
        FFSK_Configuration = 0x11e,
        Proprietary1_Start = 0x11f,
        Proprietary3_Start = Proprietary1_Start,
        Proprietary2_Start = 0x120,
        Proprietary4_Start = 0x121,
        Proprietary5_Start = 0x122,
        Proprietary6_Start = 0x123,
        Proprietary7_Start = 0x124,
        Proprietary8_Start = 0x125,
        Proprietary9_Start = 0x126,
        Proprietary10_Start = 0x127,
        Proprietary11_Start = 0x128,
        Proprietary12_Start = 0x129,
        Proprietary13_Start = 0x12a,
        Proprietary14_Start = 0x12b,
        Proprietary15_Start = 0x12c,
        Proprietary16_Start = 0x12d,
        Proprietary17_Start = 0x12e,
    }

    /// <summary>
    /// The 0xF0 to 0xF8 codes are given MPP meanings here and clash with the proprietary codes in
    /// SpecificRequestField_1_3, so a byte has to be decoded with the table that matches the active
    /// spec.
    /// </summary>
    public enum SpecificRequestField_MPP
    {
        End_Negotiation = 0,
        EndNegotiation = End_Negotiation,
        END_NEGOTIATION = End_Negotiation,
        Guaranteed_Load_Power = 1,
        GuaranteedLoadPower = Guaranteed_Load_Power,
        GUARANTEED_LOAD_POWER = Guaranteed_Load_Power,
        Received_Power_reporting = 2,
        ReceivedPowerReporting = Received_Power_reporting,
        RECEIVED_POWER_REPORTING = Received_Power_reporting,
        FSK_configuration = 3,
        FSKConfiguration = FSK_configuration,
        Reference_Power = 4,
        ReferencePower = Reference_Power,
        Re_ping_delay = 5,
        RepingDelay = Re_ping_delay,
        RE_PING_DELAY = Re_ping_delay,
        Recalibration_support = 6,
        RecalibrationSupport = Recalibration_support,
        RECALIBRATION_SUPPORT = Recalibration_support,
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
        EnablePccTypeoneFlag = 0xf9,
        EnableType4Operation = 0xfa,
        EnableEnergyDetection = 0xfb,
        NCPSkipEnable = 0xfc,
        SysOpEdsEnable = 0xfd,
        Req_FOD_Parameters_Part1 = 0xfe,
        Req_Power_Devliery_Parameters = 0xff,
        Req_MoreInfo = 0x100,
        Req_MPP_Power_Transfer_limit = 0x101,
        Req_MPP_SSR_Cofiguration = 0x102,
        SRQFodStarted = 0x103,
        SRQAFPStarted = 0x104,
        SRQNegotiationStarted = 0x105,
        SRQPreAuthenticationStarted = 0x106,
        SRQAuthenticationStarted = 0x107,
        SRQParameterValueChanged = 0x108,
        FrequencySel = 0x109,
        SRReserved = 0x10a,
        SRChime = 0x10b,
        SREGPL = 0x10c,
        SREGPH = 0x10d,
        SRCloakL = 0x10e,
        SRPcp = 0x10f,
        SRCloakH = 0x110,
        SRCloakDetect = 0x111,
        SRReservedFor249 = 0x112,
        SRReservedFor250 = 0x113,
        SRReservedFor251 = 0x114,
        SRReservedFor252 = 0x115,
        SELECTED_FREQUENCY_CONFIGURATION = 0x116,
        SRQ_FREQSEL = 0x117,
        RESERVED_EF = 0x118,
        SRQ_CHIME = 0x119,
        SRQ_EGPL = 0x11a,
        SRQ_EGPH = 0x11b,
        SRQ_CLOAKL = 0x11c,
        SRQ_PCP = 0x11d,
        SRQ_CLOAKH = 0x11e,
        SRQ_DETECT = 0x11f,
        RESERVED_F9 = 0x120,
        RESERVED_FA = 0x121,
        RESERVED_FB = 0x122,
        RESERVED_FC = 0x123,
        SRQ_PLA = 0x124,
        NEW_REFERENCE_POWER = 0x125,
    }

    /// <summary>
    /// Complete is 0, so a Status field left at its default reads as Complete.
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

    public enum SupportedGetRequests
    {
        [Description("ChargeStatus")]
        Charge_Status = 0x00
    };

    /// <summary>
    /// The enum value is the list position, so PROP9, placed last, has a higher value than PROP20.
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

        [Description("PROP9")]
        PROP9
        , [Description("PROP/1e")] PROP_1E = PROP1e
        , [Description("PROP/1o")] PROP_1O = PROP1o
        , [Description("PROP/2e")] PROP_2E = PROP2e
        , Bit7_9PowerTransmitterdatapackets = 22
    }

    public enum SupportedPowerModes
    {
        [Description("LPM")]
        LPM
    }

    public enum SupportedPowerProfile
    {
        /// <summary>
        /// NONE and BPP share the value 0, so converting 0 back to this enum or calling ToString on
        /// it cannot tell them apart, and a switch cannot have separate cases for both.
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

    public enum SupportedProtocols
    {
        [Description("ExtendedProtocol")]
        ExtendedProtocol = 0x0000
        , DPA = 0x1
    }

    /// <summary>
    /// Values are set explicitly and follow release order, so comparing the values also compares
    /// the versions.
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
    /// Member names need a leading underscore because a name cannot start with a digit; Description
    /// holds the code as text, and the enum value is the position from 0, not the code, e.g. _0xF0
    /// is 0.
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

    public enum SupportedSpecificRequests
    {
        [Description("verSel")]
        verSel = 0x00
    }

    /// <summary>
    /// OFF is 0, so a SwitchState left at its default reads as OFF.
    /// </summary>
    public enum SwitchState
    {
        OFF = 0,
        Switch_Off = OFF,
        ON = 1,
    }

    /// <summary>
    /// These strings are table names that report and data code look up by exact text, so renaming
    /// one breaks any lookup that uses the old name.
    /// </summary>
    public static class TABLE_NAMES
    {
        public const string PACKET_LIST = "PacketList";

        public const string PACKET_DETAILS = "PacketDetails";

        public const string TEST_RESULTS_CONS = "TestResults";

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
    /// Null is 0 and every later action counts up by one, so an action added in the middle
    /// renumbers all the ones after it.
    /// </summary>
    public enum TestAction
    {
        /// <summary>
        /// Null test
        /// </summary>
        NullTest = Null,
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

        ND,

        /// <summary>
        /// None
        /// </summary>
        NONE
        , None = NONE
        , Undefined = 23
        , OpflexCaseChanged = 24
        , PowerOnDut = 25
        , QIPROCESSCOMPLETED = 26
        , RemoveCoil = 27
        , Remove_Coil = RemoveCoil
        , Remove_COIL = RemoveCoil
        , Remove_TestCoil = RemoveCoil
        , coilRemove = RemoveCoil
        , REMOVE_COIL = RemoveCoil
        , REMOVE_COIL_ACTION = RemoveCoil
        , Coil_Remove = RemoveCoil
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
        , Coil_Place = PlaceCoil
        , placeCoil = PlaceCoil
        , TEST_ACTION_PLACE_COIL = PlaceCoil
        , PlaceCustomerCoil = 82
        , TestCaseStart = 83
        , Start_TestCase = TestCaseStart
        , StartTestCase_action = TestCaseStart
        , START_TEST_CASE = TestCaseStart
        , Start_Test_Case = TestCaseStart
        , StartTestCase = TestCaseStart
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
        , Remove_Add = 135
        , AddRemove = Remove_Add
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
        , LoadApply = ApplyLoad
        , APPLY_LOAD = ApplyLoad
        , Comm = 145
        , PTx90IDTPwr = 146
        , TestCaseStop = 147
        , STOP_TEST_CASE = TestCaseStop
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
        , OnLoad = 164
        , eLoadOn = OnLoad
        , LOAD_ON = OnLoad
        , LoadOn = OnLoad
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
        , LOAD_ADD = ADD_LOAD
        , PlacePRUnitOnCoilA1 = 176
        , RemovePRUnit = 177
        , Place_PRU_Coil_1 = 178
        , Place_PRU_Coil_2 = 179
        , Remove_Power = 180
        , PowerRemove = Remove_Power
        , REMOVE_POWER = Remove_Power
        , RemovePower = Remove_Power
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
        , Coil_Adjust = AdjustCoil
        , PositionDUT = 256
        , BSUT_Adjust = 257
        , AdjustBSUT = BSUT_Adjust
        , ADJUST_BSUT = BSUT_Adjust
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
        , Insert_RX_on_TPR7 = 304
        , StartPowerTransferMode = 305
        , PowerBSUT = 306
        , MP1C_ReActivationConditionsRectified_Voltage_Vrect = 307
        , Analog_Ping = 308
        , AnalogPing = Analog_Ping
        , Apply_Power = 309
        , ApplyPower = Apply_Power
        , START_NEXT_PING = 310
        , ApplyLoadOn_BSUT = 311
        , TRIGGER_WPT_WAIT_FOR_STARTSIGNAL = 312
        , TRIGGER_WPT_START_SIGNAL = 313
        , Removal = 314
        , Removal_Action = Removal
        , Test_Removal = Removal
        , Move_Coil_To_New_Position = 315
        , USER_VERIFY = 316
        , USER_CONNECT = 317
        , CommunicationEstablished = 318
        , USBPower_UnSupported = 319
        , WAKEUP_REQUEST = 320
        , PRESENT_IN_ZONE = 321
        , Wait_upto_1Min = 322
        , AcquireQIHardwareHandshake = 323
        , ReleaseQIHardwareHandshake = 324
        , RESTART = 325
        , EN_ACTION = 326
        , AddCoil = 327
        , Add_Coil = AddCoil
        , SetFODQF = 328
        , StartMpoleAnalog = 329
        , RemoveTPR_1A = 330
        , PlaceTPR_1A_1mmfromTx = 331
        , TURN_OFF = 332
        , TURN_ON_SUPPLY = 333
        , BUTTON_PRESS_SW1_MOMETARY = 334
        , PowerControl = 335
        , StartPower = 336
        , POWER_START = StartPower
        , Start_Power = StartPower
        , BSSTATUS = 337
        , CONTROL_ERROR_PACKET = 338
        , Disconnect = 339
        , WBC10StartPing = 340
        , WBC10StartIdentificationConfigurationV1_3 = 341
        , INTERACTION_REGULAR_PING = 342
        , INTERACTION_FOREIGN_OBJ_PING = 343
        , LoadRemoval = 344
        , Load_Removal = LoadRemoval
        , Load_Application = 345
        , Vr_Change_to_7_5Volt = 346
        , Place_BSUT_D_CoilSet_Away_From_Tester = 347
        , Align = 348
        , Drop = 349
        , Check_Period = 350
        , ApplyCoil = 351
        , APPLY_COIL = ApplyCoil
        , Varify_Operating_Point = 352
        , Initialize = 353
        , DoPing = 354
        , MoveCoil = 355
        , MOVE_COIL = MoveCoil
        , COIL_MOVE = MoveCoil
        , TestCoilMove = MoveCoil
        , Move_Coil = MoveCoil
        , ForeignObject_Removed = 356
        , Place_BSUT_On_Top_of_Coil = 357
        , WaitForUser = 358
        , Capture_Status_Msgs = 359
        , Submit = 360
        , ConfirmPlacement = 361
        , RightClickOn = 362
        , LeftClickOn = 363
        , OrientingData = 364
        , Orienting = 365
        , STOP_WPC = 366
        , WPC_Stop = STOP_WPC
        , START_WPC = 367
        , Power = 368
        , TPR_UI_EstablishCommunicationWithBSUT = 369
        , TPR_UI_DrawLoad_16ohms = 370
        , RegulateVRAt = 371
        , ReducetheCoupling = 372
        , IncrementtheCoupling = 373
        , TransToCommPhaseViaMove = 374
        , TransToFullWattPower = 375
        , Insert = 376
        , Start_TX_Power = 377
        , StartPwrTx = Start_TX_Power
        , Stop_TX_Power = 378
        , StopPwrTx = Stop_TX_Power
        , Digital_Ping = 379
        , DigitalPing = Digital_Ping
        , Digital_ping = Digital_Ping
        , Cs_MTP_Removal = 380
        , NoLoad = 381
        , FullLoad = 382
        , ContinuousPulse = 383
        , Detach = 384
        , DETACH = Detach
        , START_TESTCASE = 385
        , StartTestcase = START_TESTCASE
        , END_TESTCASE = 386
        , PROMPT = 387
        , Prompt = PROMPT
        , INSERT_INTO_ORIENTATION_SLIDER = 388
        , REMOVE_INTO_ORIENTATION_SLIDER = 389
        , Place_RX_On_TX_Below_Corner = 390
        , Lift_RX_From_corner_of_the_TX = 391
        , SetupMode = 392
        , Connection_Established = 393
        , LowPower_Disabled = 394
        , ValidPacketSent = 395
        , ILLRSP = 396
        , START_POWERTX = 397
        , WaitForPingPhase = 398
        , StartPowerTranfer = 399
        , PowerDeActive = 400
        , PowerActive = 401
        , Continue_HS = 402
        , PowerCoil = 403
        , MovetoValidPosition = 404
        , AlertSystem = 405
        , PlaceCoilsOnTop = 406
        , RemoveCoilsFromTop = 407
        , START_XMIT = 408
        , Action = 409
        , INTIATE_QI = 410
        , RepositionCoil = 411
        , PLACE_RESTING_ON_CHARGER = 412
        , REMOVE_RESTING_FROM_CHARGER = 413
        , ResetPowerTransfer = 414
        , ResumePowerTransfer = 415
        , DISPLAY = 416
        , Display = DISPLAY
        , RemoveTX = 417
        , Remove_TX = RemoveTX
        , RemoveTx = RemoveTX
        , TryStartTest = 418
        , ActionId_1 = 419
        , ActionId_0 = 420
        , red = 421
        , green = 422
        , TD_8_2_2_INITIATE_WPT_WITH_DEMO_CFG_0 = 423
        , TD_8_2_2_TRIGGER_ILLEGAL_PACKET = 424
        , SetupStart = 425
        , SetupEnd = 426
        , ExecutingTest = 427
        , FinishedScanning = 428
        , Address = 429
        , IgnoreContinue = 430
        , Ignore = 431
        , WaitStart = 432
        , ReadyStart = 433
        , StartPolling = 434
        , START_POLLING = StartPolling
        , TEST_START_POLLING = StartPolling
        , Change_to_rpp_5watts = 435
        , CoilOut = 436
        , OUT_OF_COIL = CoilOut
        , Enable_PowerTransfer = 437
        , VerifyAC = 438
        , ADJUST_COIL_POSITION = 439
        , AdjustPositionAndCoil = ADJUST_COIL_POSITION
        , OPEN_PTX = 440
        , Reset = 441
        , RESET = Reset
        , PositionCoil = 442
        , MoveCloser = 443
        , MoveAway = 444
        , MOVE_AWAY = MoveAway
        , eShiftRightOutofRange = 445
        , eShiftLeftOutofRange = 446
        , beginTest = 447
        , TestBegin = beginTest
        , DetachTag = 448
        , Tag_Alignment = 449
        , AdjustPRUToCPx = 450
        , AdjustCPxToPrU = 451
        , CONFIGURATION = 452
        , ACTIVATION = 453
        , Invalidate = 454
        , Enable_evaluation = 455
        , ACTION_CPX = 456
        , ACTION_PTX = 457
        , PTX = ACTION_PTX
        , PTXMsg = ACTION_PTX
        , eCLICK_START_TEST = 458
        , eCLICK_DONE = 459
        , clear = 460
        , Ok_Pressed = 461
        , coilAttached = 462
        , Present = 463
        , Adjust = 464
        , WaitForstart = 465
        , ResetBoard = 466
        , PlacedOnCoil = 467
        , Placed_On_Coil = PlacedOnCoil
        , PowerTransfer_and_ChangeCoil = 468
        , PowerTransferOnly = 469
        , Load_Starting_Point = 470
        , Adjust_Coil_To_Pass = 471
        , EnterNegPhase = 472
        , EnterNegotiation = EnterNegPhase
        , PerformNegtestCase = 473
        , MessageDisplay = 474
        , DisplayMessage = MessageDisplay
        , START_TXN = 475
        , MouseClick = 476
        , Alert = 477
        , REPLACE = 478
        , Replace = REPLACE
        , Enable_NearField_RX_Coil_StartLogging = 479
        , Instruct_UserTo_Move_NearField_Coil = 480
        , COUPLE_COIL = 481
        , ColInsertAndWaitForSetupConfig = 482
        , ColRemoveAndWaitForNegStart = 483
        , ConfigureUserMsg = 484
        , ActivateCoilnStartDUT = 485
        , Tester_Place_Coil = 486
        , Tester_Remove_Coil = 487
        , MOVE_TO = 488
        , DisableRunningTestPing = 489
        , EnableRunningTestPing = 490
        , Sendqf = 491
        , Sendced = 492
        , PowerInterrupt = 493
        , Lock = 494
        , Unlock = 495
        , BSS_INCONFIG = 496
        , TakeAction = 497
        , SendTestCoil = 498
        , UPDATE = 499
        , NEXT = 500
        , Next = NEXT
        , Take_Coil_Action = 501
        , NeedThisCoil = 502
        , TEST_DONE = 503
        , TestDone = TEST_DONE
        , SendID = 504
        , Start_polling_TxPTX_CPX = 505
        , Resonance_Burst = 506
        , Approval = 507
        , Trigger = 508
        , STD_CHARGING = 509
        , ILLEGAL_PACKET = 510
        , STATUS_IDLE = 511
        , COIL_ON = 512
        , TEST_COIL_ON = COIL_ON
        , CoilOn = COIL_ON
        , PlaceSecConfiguredForStdPwrRxForPrimConfiguredForTestCoil = 513
        , PlacePrimConfiguredForStdPwrTxForSecConfiguredForRefCoil = 514
        , MANUAL_EXTRACTION = 515
        , MANUAL_PLACEMENT = 516
        , WaitForCoilData = 517
        , WaitForTestCaseCompletion = 518
        , Decode = 519
        , TX_POWER_ON = 520
        , COIL_SELECTION_TESTCOIL = 521
        , CoilTapped = 522
        , SetCoilInPlace = 523
        , WaitForCoil = 524
        , Plugin_Tester = 525
        , Integrity_Coil = 526
        , CHANGE_COIL = 527
        , ChangeCoil = CHANGE_COIL
        , _ChangePhaseCoil = CHANGE_COIL
        , Coil_Change = CHANGE_COIL
        , SetLoad = 528
        , TEST_COIL_OFF = 529
        , Coil_OFF = TEST_COIL_OFF
        , POWERSELECTION_Action = 530
        , BL_Action = 531
        , STEPINTO = 532
        , STEPOUT = 533
        , TAKE_SNAPSHOT = 534
        , CoilPlacement = 535
        , Coil_Placement = CoilPlacement
        , COIL_PLACEMENT = CoilPlacement
        , CoilMovement = 536
        , StatusCheck = 537
        , statusCheck = StatusCheck
        , CallWithOUTValidation = 538
        , CallWithValidation = 539
        , BTRemovecoil = 540
        , AppPing = 541
        , QiComplianceVerification = 542
        , PLACEANDREMOVE = 543
        , BackToDefaultCoil = 544
        , Adjustcoil = 545
        , ADJUST_FIXTURE = 546
        , SEND_ADT = 547
        , START_DLD = 548
        , MovetoNoISign_LTxOff = 549
        , MovetoNISign_LTxOn = 550
        , SetupVerification = 551
        , CoilRemoval = 552
        , VOUT_2VDC = 553
        , VOUT_5VDC = 554
        , EnableMsgLogging = 555
        , Remove_Place = 556
        , WaitForBSUT_to_Detect_Placement = 557
        , PlaceBSUT_ON_PTU = 558
        , RequestTester = 559
        , Setup_Test_Monitor_ChargeStatus = 560
        , User_Prompt_Data_Tx = 561
        , STOPPAGE = 562
        , RETURN = 563
        , MonitorTesterValues = 564
        , MonitorSourceValues = 565
        , SelectCoil = 566
        , TestAction_SelectCoil = SelectCoil
        , TestAction_CommunicationsIsOk = 567
        , Messaging = 568
        , Comm_Check = 569
        , Last_Minute_Instructions = 570
        , PowerOnMaintain = 571
        , StartComm = 572
        , START_TEST_PLAY = 573
        , PTX_ON_COIL = 574
        , Initiate = 575
        , Response = 576
        , Power_On_P20_Reset = 577
        , Align_RX_with_TX_Center = 578
        , ResetCoil = 579
        , CoilReset = ResetCoil
        , PLACE_ON_COIL = 580
        , Press_EPOWTEST = 581
        , POWER_OFF = 582
        , PowerOff = POWER_OFF
        , PowerOFF = POWER_OFF
        , CONTRACT_INITIATION = 583
        , ChargeBegin = 584
        , Inserted = 585
        , OnTop = 586
        , StartMonitoring = 587
        , Place_Coil_DUT = 588
        , PING_TA_USERCONFIRMATION = 589
        , START_FWUPDATE_SUCCESS_PASS_RESP = 590
        , Auto = 591
        , OnPowerDetects = 592
        , PLACE_CPX_COIL_PMC = 593
        , RESET_CPX_COIL_PMC = 594
        , Yellow_StrongPing = 595
        , Blue_CollectResult = 596
        , PowerSignal = 597
        , MinimizeQIApplication = 598
        , MaximizeQIApplication = 599
        , RESTORE_BSUT_LOAD = 600
        , NO_SHUTDOWN = 601
        , Remove_Device = 602
        , REMOVE_DEVICE = Remove_Device
        , ADJUST_COIL_STOP_POLLING_ACTION = 603
        , ADJUST_COIL_START_POLLING_ACTION = 604
        , ViewReport = 605
        , TEXTS = 606
        , VALIDATEPACKETS = 607
        , REPLACEMENT = 608
        , TUI_WPC_START_POWER_TRANSFER = 609
        , RemovePositive = 610
        , positive = 611
        , Wait_for_DUT_Control = 612
        , Place_Unit_At_Test_Position = 613
        , CHALLANGE_FIRST_START = 614
        , PENotRemove = 615
        , PEApply = 616
        , RemoveUUT = 617
        , PlaceUUT = 618
        , eTX_BSUT_Reply_Power_Packets = 619
        , eRX_BSUT_Send_Power_packets = 620
        , PlaceAssemblyonFreee = 621
        , PlaceAssemblyDevice = 622
        , PlaceCoil_BSUT = 623
        , ObservingMessages = 624
        , SendPower = 625
        , OnlySendPIng = 626
        , POL_PING = 627
        , Power_TX = 628
        , PowerTx = Power_TX
        , Talking = 629
        , Listening = 630
        , Wait_CounterpacketsfromBSUT_during_PWRPhase = 631
        , Ping_BSUT = 632
        , Pinging = 633
        , STARTTEST = 634
        , ENDTEST = 635
        , REMOVE_BSUT = 636
        , eRemoveBSUT = REMOVE_BSUT
        , RemoveBSUT = REMOVE_BSUT
        , Remove_BSUT = REMOVE_BSUT
        , UPDATE_BSUT = 637
        , GetReadyForTest = 638
        , _MonitoringLog_SignalData = 639
        , Replace_Remove = 640
        , RemoveReplace = Replace_Remove
        , ContinueTestcase = 641
        , ADD = 642
        , Add = ADD
        , StartEPTPhase = 643
        , StartCalibrationPhase = 644
        , REMOVE_ALL_COILS = 645
        , SET_COIL = 646
        , COIL_SET = SET_COIL
        , High_Current = 647
        , Low_Current = 648
        , Applied = 649
        , Removed = 650
        , INTERACTION_PlaceCoilFirstTime = 651
        , INTERACTION_CoilReturned = 652
        , Send_FSK_Long_Packets = 653
        , Shutdown = 654
        , Startup = 655
        , Restore = 656
        , STARTTASK = 657
        , STOPTASK = 658
        , StandAlone = 659
        , STAND_ALONE = StandAlone
        , BPP_To_PPChange = 660
        , PopUp = 661
        , PlacePTU = 662
        , Enquire = 663
        , MandatoryFieldCheck = 664
        , CheckActiveInserter = 665
        , Power_on_BSS = 666
        , final_test = 667
        , Swap_Coil_For_Correct_Documents = 668
        , TA_2 = 669
        , TA_1 = 670
        , TA_29 = 671
        , APPLYPOWER = 672
        , VERIFYTESTCASE = 673
        , RemovebyForce = 674
        , FreePlacement = 675
        , DUT_ON_COIL = 676
        , ChangeANGtoOPD = 677
        , WaituntilPinginNegotiation = 678
        , Startfsk = 679
        , TEST_ACTION_SETUP_TEST_INIT = 680
        , TEST_ACTION_SETUP_COIL_SEL_INIT = 681
        , ContinueToException = 682
        , Please_Connect_New_Bluetooth_Load_and_place_on_WPC = 683
        , Please_Place_Test_Probe = 684
        , APPLY_BACK = 685
        , UD_OUT_USER = 686
        , UD_IN_USER = 687
        , ManuallyPlaceCoil = 688
        , MoveFODAwayFromCoil = 689
        , TurnOnTestCoil = 690
        , TurnOnPad = 691
        , StartTx = 692
        , StartTX = StartTx
        , StopTx = 693
        , StopTX = StopTx
        , TestCaseDone = 694
        , ENABLE_COLLECT = 695
        , PERFORM_PING = 696
        , SendAllowPower = 697
        , StartEnergyTransfer = 698
        , OFF = 699
        , ON = 700
        , RemotePower = 701
        , StartTestConditionsMsg = 702
        , REMOVE_START_TEST = 703
        , SelectFWRev = 704
        , INTO_COIL = 705
        , FW_Starts_Power_Transfer = 706
        , ConnectTheTestFixture = 707
        , MateTheTestFixtureToDUT = 708
        , ExecuteNext = 709
        , ExecuteProceed = 710
        , Update_Vout = 711
        , UpdateLoad = 712
        , Update_Load = UpdateLoad
        , wait_for_phase_change = 713
        , Change_OP_SP = 714
        , Pass_Part = 715
        , Provide_Power = 716
        , Apply_10Ohm_load = 717
        , AssertPP_Set_and_SwitchLoad_to_1A = 718
        , Apply_5V = 719
        , Party_Approved = 720
        , Apply_Full_Coil = 721
        , Adjust_Coil_With_Communication = 722
        , Place_the_DUT_on_the_coil = 723
        , TesterON = 724
        , DigestsInit = 725
        , TestRun_Start = 726
        , TestRun_Stop = 727
        , RiseMargin2AllVoltage = 728
        , WaitforPowerTxInApplicationMode = 729
        , Wait_in_PTU_Authentication = 730
        , DELAY = 731
        , ApplyPRUTestLoad = 732
        , PLACEHOLDER = 733
        , POWER_STOP = 734
        , TestInit = 735
        , Monitor = 736
        , TestMonitor = Monitor
        , Attach_coil = 737
        , Coil_Attach = Attach_coil
        , Verify_RTdataReceival = 738
        , Remove_DUT_From = 739
        , Place_DUT_At = 740
        , ADJUST_COIL_AWAY = 741
        , ADJUST_COIL_CORRECTLY = 742
        , LoadModel = 743
        , PleaseStartTest = 744
        , verifyMessage = 745
        , Remove_Rx_Skip_Ping = 746
        , Adjust_Rx_In_Tx = 747
        , AUTO_PLACEMENT_OUT_OF_QI_BASE = 748
        , AUTO_PLACEMENT_ON_QI_BASE = 749
        , startapis = 750
        , ApplyCOMMTXOnly = 751
        , ApplySKFWithoutM0TM1 = 752
        , Trigger_UserAction = 753
        , Remove_UserAction = 754
        , PutTx = 755
        , RetractPtx = 756
        , DeploySUT = 757
        , InActive = 758
        , Active = 759
        , initiate_data_transaction = 760
        , send_msg_2_PTx = 761
        , jamprd = 762
        , jampap = 763
        , CouplingPhaseAct = 764
        , PowerTranferAct = 765
        , WPC_Place = 766
        , ForeignObjectCoil_Place = 767
        , ConnectPtx = 768
        , TPR_Pre_Packet_Configuration = 769
        , PRU_Motion_Removal = 770
        , SetTestMode = 771
        , Removing = 772
        , Enuming = 773
        , MaximizeLoad = 774
        , RemovePhone = 775
        , ChangePTx = 776
        , PolAction_PlaceTopTXOn = 777
        , PolAction_CoilswapToTopTXbtmRX = 778
        , POP = 779
        , TryAigainIfFail = 780
        , Ok = 781
        , Passed = Ok
        , USER_INTERACTION_TYPE_START_POWER_TRANSFER = 782
        , USER_INTERACTION_TYPE_IPDET_REMOVED = 783
        , LoadRampUp = 784
        , Apply_Target_Load = 785
        , EtsdfUpdate = 786
        , SetLoad_Change_Freq = 787
        , EXEC = 788
        , In_Power = 789
        , FOD = 790
        , StopCoilMovement = 791
        , OFFLINE = 792
        , Offline = OFFLINE
        , ONLINE = 793
        , Online = ONLINE
        , Get_Fo = 794
        , InterfaceErrors = 795
        , Turnoff_power_transfer = 796
        , PlaceCoils = 797
        , RemoveCoils = 798
        , TurnOnPower = 799
        , TurnOnRxrOrClearException = 800
        , UPDATE_OPF_FREQ = 801
        , REMOVE_PTX = 802
        , ExitInitialization = 803
        , GuidedFlowCommand = 804
        , LoadPlacement = 805
        , StartMPPvalidation = 806
        , WaitVerification = 807
        , ApplySettings = 808
        , TryNewSettins = 809
        , TestcaseSuccessPopup = 810
        , TestSetupReady = 811
        , Activate_coil = 812
        , Deactivate_coil = 813
        , PLACE_ON = 814
        , Take_OFF_Reciever = 815
        , Place_Reciever_on_TPR = 816
        , Move_Reciever_to_Next_Position = 817
        , TurnON = 818
        , TurnOn = TurnON
        , MPPPTxNegotiation = 819
        , Adjust_Voltage = 820
        , ActivatePowerTransfer = 821
        , ActivatePositioning = 822
        , SendSSPandPol = 823
        , ColdPing = 824
        , WarmPing = 825
        , PlayVideo = 826
        , DisconnectCoil = 827
        , ConnectCoil = 828
        , A3_Detach = 829
        , A2_Attach = 830
        , PowerOffPTU1 = 831
        , PowerOnPTU1 = 832
        , PTx_Invalid2D = 833
        , Calibration_InductiveCoilId = 834
        , QPP = 835
        , Select_DUT = 836
        , Pad2Drive = 837
        , Pad1Drive = 838
        , Start_Charging = 839
        , ChargingStart = Start_Charging
        , ManualSlide = 840
        , Placement_TPR = 841
        , IncrementIPower = 842
        , Manual = 843
        , Move_TPRSlideAlongXAxis = 844
        , Function = 845
        , UserInput = 846
        , NativeTesting = 847
        , Remove_Unit = 848
        , Place_Unit = 849
        , MFGSelect = 850
        , PrimarySelect = 851
        , Move_TCAParkedMovingCoilIC = 852
        , Move_TCForCommsMovingCoilI = 853
        , AC_Disconnect = 854
        , AC_Connect = 855
        , PS_ON = 856
        , PRx_Placement = 857
        , eRemoveDetect = 858
        , BOTH_RETURN = 859
        , POL_START = 860
        , LoadedSigalStrength = 861
        , SendControlErrorPacketFFFFFFFF = 862
        , StopWPCModeandCommunication = 863
        , ApplyFieldAndWPCModeandCommunication = 864
        , StartWPC_PTMCharacterization = 865
        , StartWPC_RestrictedToFull = 866
        , TA_DoNothing = 867
        , TA_AddToPad = 868
        , UserAction_WPCQiPowerOff = 869
        , UserAction_WPCQiPowerOn = 870
        , Stopping = 871
        , Place_u_on_T = 872
        , Place_RX_on_T = 873
        , NFC_Tag = 874
        , SetPowerLossConfiguration = 875
        , PlaceOrlift_ploss = 876
        , REMOVECOIL = 877
        , StartPart1 = 878
        , StartPart2 = 879
        , SetCoupling = 880
        , PTX_Click_Takeback_Button = 881
        , PTX_Remove_TakeBackButton = 882
        , StimulusON = 883
        , PTX_PowerON = 884
        , PTXPowerOnMsg = PTX_PowerON
        , PingPhaseComplete = 885
        , UserRemoveCoil = 886
        , UserRePlaceCoil = 887
        , ConfigureCoil = 888
        , DetectPing = 889
        , RemovePing = 890
        , DISPLAY_USER_MESG = 891
        , DetectPTx = 892
        , MateCoil = 893
        , MATE_PTX_P9530_TPR_SENSOR_COIL = 894
        , MATE_P9530_PORT_PRIMARY = 895
        , Mating = 896
        , TxMated = 897
        , PowerEfficiency = 898
        , PowerRx = 899
        , Mated = 900
        , Ref_Position_Change = 901
        , SetPlatformFODCoil = 902
        , RestPlatform_Mate_DUT = 903
        , ACTION_2 = 904
        , ACTION_1 = 905
        , ReducePowerAndIdle = 906
        , MatePosSet1 = 907
        , PrePower = 908
        , PowerHandover = 909
        , ChargeStatus = 910
        , WaitUntilNonNegNotify = 911
        , Increase = 912
        , DeMate = 913
        , MateTest = 914
        , Mate = MateTest
        , remove5w = 915
        , Rem = 916
        , UpdateCouplingCoil = 917
        , UpdateTestCoil = 918
        , GiveCloakExit = 919
        , Launch = 920
        , READY_FOR_BPP_SIGNAL = 921
        , TEST_SYSTEM_READY = 922
        , PlaceDUTonStand_test50 = 923
        , DUTstartedCharging = 924
        , Establish_Load_PowTransfer = 925
        , Establish_Load_Initial = 926
        , RemovePowerSource = 927
        , ApplyPowerSource = 928
        , PowerTranfer = 929
        , Identification = 930
        , NoResponseCheck = 931
        , STARTPOL = 932
        , RemoveFake = 933
        , Mate_PTx_to_TPR = 934
        , Confirm_PTx_Mated = 935
        , BPP_Mating = 936
        , EPP_MUT_COIL_PLACEMENT_INDUCE_FD = 937
        , Adjust_PTxToGetIntoPower_Transfer_Phase = 938
        , START_1 = 939
        , EXIT_2 = 940
        , Polling = 941
        , Power_Cycle = 942
        , Cycle_Power = Power_Cycle
        , Place_Valid_PRU = 943
        , STOP_POLLING = 944
        , WaitForBlank = 945
        , PlaceOnPowerUnit = 946
        , TEST_ACTION_STOP_BSUT = 947
        , TEST_ACTION_START_BSUT = 948
        , CollectAllUpdates = 949
        , ValidateAllProtocolData = 950
        , ADJUST_REMOVE = 951
        , ADJUST_POWER = 952
        , TimerStart = 953
        , TimerEnd = 954
        , PlacetheDevice = 955
        , Insertion = 956
        , Connection = 957
        , Measure = 958
        , Adjust_Account = 959
        , Place_P_S_Coil_For_Comm_withOutIsValidSetup = 960
        , ADD_BSUT = 961
        , GetMeasurements = 962
        , NPT = 963
        , TES = 964
        , SetupCoilDistance = 965
        , MoveSetup = 966
        , STARTLPP = 967
        , CONTINUETEST = 968
        , QI_POWERUP = 969
        , QI_ADD_BSS = 970
        , Power_Off_PTx = 971
        , Power_On_PTx = 972
        , PlaceComplaintDevice = 973
        , PTx_Act = 974
        , CPx_Act = 975
        , QiCoilPresnt = 976
        , QiCoilPresntOK = 977
        , PlaceCoilOnPTX = 978
        , RemoveCoilFromPTX = 979
        , CaptureData = 980
        , DetachBSUT = 981
        , BreakPolling = 982
        , BSUT_Out_of_PTx_base = 983
        , BSUT_IN_PTx_base = 984
        , Tester_Waits = 985
        , PrintCoilPathLoss = 986
        , EnsureCoilPlacementOnDVT = 987
        , UserMessageInformation = 988
        , StartButton = 989
        , INSERT_BSUT = 990
        , MOVE_COIL_INTO_POSITON = 991
        , CoilPlacementIdeal = 992
        , Vh_Coil_Placement = 993
        , StopCharging_V_1_3 = 994
        , StartCharging_V_1_3 = 995
        , WaitingForDetection = 996
        , ProceedWithSubtest = 997
        , RegulateVr = 998
        , SetTPRLoad = 999
        , REGULATE = 1000
        , STARTRECORD = 1001
        , PUIEstablishConn = 1002
        , PUILoadson = 1003
        , UserInteractions_Msgs = 1004
        , TestExecute = 1005
        , ExecuteTest = TestExecute
        , TestActionExecute = TestExecute
        , started = 1006
        , Coilreplaced = 1007
        , PlaceEUT = 1008
        , Briefcheck = 1009
        , SetAssignedLoad_V1p3 = 1010
        , TriggerRemove_and_Replace = 1011
        , Connected_WPCPRMP1A_Rcvr = 1012
        , Adjust_the_Tx_over_Rcvr_to_get_PP = 1013
        , INITIALIZE_LOAD = 1014
        , CONFIGURE_TPR_FOR_POWER_TRANSFER = 1015
        , DetachPRU = 1016
        , Min_Coil_Pronto = 1017
        , Max_Coil_Pronto = 1018
        , TestCase = 1019
        , PerformAction = 1020
        , Perform = PerformAction
        , GatherMsgs = 1021
        , Custom_2 = 1022
        , Custom_1 = 1023
        , VerifyDMA = 1024
        , SEND = 1025
        , RECEIVE = 1026
        , No_Action = 1027
        , R = 1028
        , P = 1029
        , Configure_tdc_full_duty_cycle_Early = 1030
        , AutoUnTilt_PowerOff = 1031
        , Tilt = 1032
        , OnTable = 1033
        , OnPad = 1034
        , ObjectPlacement = 1035
        , PLACE_ON_COIL1 = 1036
        , REMOVE_FROM_COIL1 = 1037
        , QiInitialpositioning = 1038
        , QiPositioning = 1039
        , TransmitBPP = 1040
        , RunIn = 1041
        , TestSetup_StepsToCheck = 1042
        , MessageAssertion_CheckForFWMessages = 1043
        , RESTART_CHARGE = 1044
        , COIL_ON_CENTER = 1045
        , M_BSStop = 1046
        , BSStart = 1047
        , BSSHalt_SRQ = 1048
        , Pu_Apply_Docking_COIL = 1049
        , Pu_Remove_Docking_COIL = 1050
        , TX_BEGIN = 1051
        , TX_END = 1052
        , Remove_From_Pad = 1053
        , Place_To_Proceed_ = 1054
        , placeBlackBox = 1055
        , placeCoilBack = 1056
        , WPT_Stop = 1057
        , WPT = 1058
        , Capabilities = 1059
        , SendPackets = 1060
        , FPT = 1061
        , BPT = 1062
        , RemoveCoupling = 1063
        , StopQiCharging = 1064
        , StartQiCharging = 1065
        , CONNECT_SYSTEM_POWER_SOURCE = 1066
        , CONNECT_COIL_FOR_APPLICABLE_POWER_PROFILE = 1067
        , PU = 1068
        , AC = 1069
        , FIDPlacement = 1070
        , Movephone_primaryalignment = 1071
        , ReplaceCoil = 1072
        , RunTestOnEPP = 1073
        , MovePTxToActiveArea = 1074
        , MoveToPPXActiveArea = 1075
        , PTx_AdjustCoil = 1076
        , Disable_PowerTransfer = 1077
        , INCOIL = 1078
        , POWERDOWN = 1079
        , POWERUP = 1080
        , AdjustCurrent = 1081
        , StartClbrtn_Alt_Coil = 1082
        , PlaceBSUT_Wth_ActiveAlt = 1083
        , ONLY_START_TEST = 1084
        , ONLY_WAIT_TO_DETECT = 1085
        , CTRLX = 1086
        , ShowTextDialog = 1087
        , PositionSecondary = 1088
        , BreakCoilContact = 1089
        , Unselect = 1090
        , Select = 1091
        , DC_Present = 1092
        , RemoveActiveCoil = 1093
        , WaitForNewCoil = 1094
        , WaitForCoilCentered = 1095
        , ST_RESET_Coil = 1096
        , MSG_DETECTION_START = 1097
        , StartDetection = MSG_DETECTION_START
        , TESTER_SENDS_SRQ_DATA_PACKET = 1098
        , Ptx_Send_NEG_SRQ = 1099
        , Ptx_Send_NEG_GRQs = 1100
        , TRANSMITTER_STARTED = 1101
        , TESTER_STARTED = 1102
        , PUTInCoil = 1103
        , RemoveFromCoil = 1104
        , Enable = 1105
        , Place_Tx_Ping = 1106
        , Remove_Tx_Ping = 1107
        , DigitalPingPowerLoop = 1108
        , DigitalPingSignalStrenth = 1109
        , Initiate_Removal_Failure_Test = 1110
        , Initiate_Power_Transfer = 1111
        , ConfigForPowerTx = 1112
        , MilliwattPower = 1113
        , Enable_Disable_EPT = 1114
        , EPT = 1115
        , Power_Reduce_10percentPowTransit = 1116
        , EPT_ID_CONF = 1117
        , LPT_ITX_OVRHT_NC = 1118
        , PlaceLargeCoil = 1119
        , Start_AssessmentStart_32K = 1120
        , UserInput_CoilTemp = 1121
        , DeviceDetectionStart = 1122
        , Adjust_Coil_for_Coupling = 1123
        , LARGE_COIL_DEVICE = 1124
        , UI_PTX_CPX_POW_S11_OPT_005 = 1125
        , Nodisturb = 1126
        , SetPowerLevel = 1127
        , RemoveOp = 1128
        , Remove_User_Adjust = 1129
        , Continue_User_Adjust = 1130
        , SetTPPStarted = 1131
        , SetCommTPPHandoff = 1132
        , PlacePSU = 1133
        , ResetBSult = 1134
        , Embed = 1135
        , PauseRx = 1136
        , WaitTestMonitoring = 1137
        , ClickStartButton = 1138
        , BringCoilInProximity = 1139
        , InsertLoadForBsut = 1140
        , Move_coil_Away_from_proxbrd = 1141
        , Move_test_coil_to_9mm_Proximity_bd = 1142
        , AfterCoilPositioning = 1143
        , TestScenario = 1144
        , CommunicationStart = 1145
        , APiRequest = 1146
        , MoveTesterCoilOnWPC = 1147
        , REMOVEANDPLACEBACKCOIL = 1148
        , Remove_BSS_with_BSUT_Placement_On_Vertical_Support = 1149
        , Adjust_Coils_to_Nominal_Position = 1150
        , SetPowerLoad = 1151
        , ReComm = 1152
        , Plood_on = 1153
        , DigPing = 1154
        , Normal_PT = 1155
        , UserAttached = 1156
        , e_PLACEACENTER = 1157
        , e_REMOVE = 1158
        , DetectStart = 1159
        , StartDetect = DetectStart
        , SetupConfigured = 1160
        , Coil = 1161
        , testcase = 1162
        , NFCTagDetected = 1163
        , DataRetreived = 1164
        , Configure = 1165
        , PostPlacement = 1166
        , FOD_VERIFICATION = 1167
        , WaitforApiAction = 1168
        , AUTH_FAIL = 1169
        , AUTH_PASS = 1170
        , REMOVE_COIL_STANDOFF_FROM_SLAB_AND_PLACE_ON_SPIRIT_LEVEL = 1171
        , PLACE_COIL_NO_STANDOFF_ON_CENTER_OF_CHARGING_PAD = 1172
        , TEST_SETUP_POLLING = 1173
        , UpdateCoupling = 1174
        , Item_2 = 1175
        , Item_1 = 1176
        , Pre = 1177
        , Post = 1178
        , UnPol = 1179
        , CommunicationsV_1_3 = 1180
        , TESTING = 1181
        , TestingMsg = TESTING
        , TestActionInLoop = 1182
        , PerformNegPing = 1183
        , TxCoilSwitch = 1184
        , TxPresent = 1185
        , Place_Adjust_Coil = 1186
        , Remove_Adjust_Coil = 1187
        , ApplySourceVTGDefault = 1188
        , PlacePrimRX = 1189
        , SET_DISTANCE_3_5_MM = 1190
        , PLACE_SPECIFIC_RP_INTHE_CENTER = 1191
        , VERIFY_AND_RUN = 1192
        , Place_Compatible_CoilType = 1193
        , DigPingPing = 1194
        , Go = 1195
        , NEGODONE = 1196
        , Power_Off_Power_on = 1197
        , Adjust_Coil_PosOVP = 1198
        , PowerOn_Readyforcommunication = 1199
        , AdjustMUT = 1200
        , APPLY_FC_WEAK_COUPLING = 1201
        , RESTORE_COUPLING_AFTER_WEAK_COUPLING = 1202
        , Reject_PT = 1203
        , RESTART_POWER_TRANSFER = 1204
        , ESTABLISH_PRM_COIL = 1205
        , Pol_UserInteractions_Instructions = 1206
        , Pol_UserInteractions_CoilPlaced = 1207
        , Remove_Reconfigure_Coil = 1208
        , UP = 1209
        , DOWN = 1210
        , SAVE_START_OBSERVATION = 1211
        , SAVE_END_OBSERVATION = 1212
        , Modify_CVR = 1213
        , Adjust_on_Coil = 1214
        , CAPTURE = 1215
        , StartNegotiation = 1216
        , PTM = 1217
        , ACTION_START_CAPTURE = 1218
        , ACTION_PING_DEVICE = 1219
        , USER_CONFIRMATION = 1220
        , PLACEBSUTONCOLI = 1221
        , LASTTESTABLECOIL = 1222
        , Align_New = 1223
        , TPR_New = 1224
        , Deasserting = 1225
        , Asserting = 1226
        , Issue_Attach_Coil_2 = 1227
        , Issue_PlaceDevice = 1228
        , PlaceInTestPos = 1229
        , ActionCoilPrompt = 1230
        , ActionOKP = 1231
        , LPMode = 1232
        , StartPing = 1233
        , UserActionMessage = 1234
        , WorldWideReset = 1235
        , coilremove = 1236
        , coiladd = 1237
        , TestIntailization = 1238
        , ForceInsertion = 1239
        , DRV_ON = 1240
        , INT_MID = 1241
        , UserActions = 1242
        , Coil_Selection_Event = 1243
        , Identification_ConfigurationPhase_QCOM = 1244
        , PowerTransferPhase_QCOM = 1245
        , BSUT_Initiated_PingMode = 1246
        , TST_StatesTransition = 1247
        , REDUCE_LOAD = 1248
        , INCREASE_LOAD = 1249
        , START_PPMD_TEST = 1250
        , BEACON_REQUEST = 1251
        , WaitforCommandResponse = 1252
        , FirstEntry = 1253
        , Wait_For_PT_nod = 1254
        , Wait_For_PTU_msg = 1255
        , WaitingforMSG = 1256
        , QIPItest = 1257
        , CollectMeasurement = 1258
        , Other = 1259
        , StartTesting = 1260
        , StopTesting = 1261
        , NoUserIntervention_ExitLPEMode = 1262
        , CoilObjectRestyle = 1263
        , waitForValidMessage = 1264
        , Check_if_PT = 1265
        , Start_Binary_Messages = 1266
        , ACTION_QI_WPT_POL_SET_SPEC_POL_COIL_VALUES = 1267
        , ACTION_QI_WPT_POL_SEND_MSG_MONITOR = 1268
        , ExpectedMessage = 1269
        , PopulateSelectCoil = 1270
        , USER_ADJUST_COIL = 1271
        , STARTTESTCASE = 1272
        , PLACE_TXCOIL = 1273
        , Test_Setup_Prompt = 1274
        , Reset_Prompt = 1275
        , StopCalAndPolu = 1276
        , Insert_Valid_Tx = 1277
        , Insert_Valid_Us = 1278
        , DisableControllerPowerSupplies = 1279
        , EnableControllerPowerSupplies = 1280
        , ConfigureTester = 1281
        , Start_Wpt = 1282
        , BRING_SOURCE_COIL = 1283
        , RemoveAndPlaceUnit = 1284
        , AdjustingPosition = 1285
        , LoadNewTestCase = 1286
        , PrepareForTest = 1287
        , DisconnectLoad = 1288
        , SetupProntoAndStartTest = 1289
        , POLLONCE = 1290
        , POLL = 1291
        , UserInputs = 1292
        , ADJUST_DISTNACE_TO_ACHIEVE_POWER_TRANSFER = 1293
        , Action_1_1 = 1294
        , Action_3 = 1295
        , PowerUpBSUT = 1296
        , Rest_BSUT = 1297
        , StopDetect = 1298
        , COMEXIT = 1299
        , PINGSENT = 1300
        , A6SPowerup = 1301
        , resume = 1302
        , StartReadingData = 1303
        , Intervention = 1304
        , move_over_center = 1305
        , move_center_to_end = 1306
        , TestAttempt = 1307
        , EnablePtx = 1308
        , DisablePtx = 1309
        , Place_In_GND_Placement = 1310
        , Align_Pow_Solution = 1311
        , PlaceTxTestCoilsACCE = 1312
        , Start_data_pkts = 1313
        , RemoveandReposition = 1314
        , ReplacewithParallelTest = 1315
        , Coildetach = 1316
        , Coilattach = 1317
        , SetupRequired = 1318
        , DetachPTU = 1319
        , ENTER_AIRGAP_WITHOUT_COIL_DIALOGBOX = 1320
        , ENTER_AIRGAP_WITH_COIL_DIALOGBOX = 1321
        , OperatingPhase = 1322
        , Engage = 1323
        , ChangeConfig = 1324
        , SendPingAndSearchPower = 1325
        , WaitForIdealMode = 1326
        , SetCoilPosition = 1327
        , SetVoltage = 1328
        , SET_TX_VTG = 1329
        , Switch_Load = 1330
        , LoadSwitchTOAngle = 1331
        , Pol_CoilVerification_X = 1332
    };

    /// <summary>
    /// The value is the list position from ID = 0, so attributes stored as integers depend on this
    /// order.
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
        Description = TEST_DESCRIPTION,
        TestID = ID,
        NameOfTest = TEST_NAME,
        CoilType = COIL_TYPE,
        TestCoilType = COIL_TYPE,
        RFOPosition = RFO_POSITION,
        TestCaseName = TEST_NAME,
        TestCaseID = TESTCASE_ID,
        CoilPosition = COIL_POSITION,
        Name = TEST_NAME,
        TestGroupAltForm = 25,
        TestCaseDescFromSpec = 26,
        fullname = 27,
        string_id = 28,
        PriCellType = 29,
        HandOffPhase_ReportedPowerControl = 30,
        ShortTestName = 31,
        ExecutionPosition = 32,
        DBLabel = 33,
        MPP_PowerMode = 34,
        LilTestListLabel = 35,
        SubTestID = 36,
        Dependency = 37,
        TestCaseNumber = 38,
        lstParameters = 39,
        PowerMode = 40,
        TestType = 41,
        SubTest = 42,
        Position = 43,
        SubtestID = 44,
        T_SpecVersion = 45,
        MPP_CLOAK_POWDC = 46,
        TCData = 47,
        DocumentCrossRefIDForV3 = 48,
        UsedRFOList = 49,
        FOD_QUERY = 50,
        Instructions_Other_MsgBoxButtons = 51,
        TestNotificationCase = 52,
        StresscheckType = 53,
        Title = 54,
        CoilPositionFields = 55,
        TAG_CoilType_Imp = 56,
        NameAndToolTip = 57,
        SequenceNumber = 58,

    }

    public enum TestCaseDependencyFieldName
    {
        [Description("PFOValue")]
        PFOValue,
        PFO = 1,
        PFO_LOSS_AVG = 2,
        PFO_For_Food_Vol_Calibration = 3,
    }

    /// <summary>
    /// Enum names cannot start with a digit, so the frequency names carry a leading underscore and
    /// Description holds the text to show.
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
        Fail = FAIL,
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
        NONE
    };
}
