/*
 * Declares the shared enumerations the framework uses: hardware connection state, service-request
 * packet codes, application modules and running modes, extended test-case identifiers, ADC asset
 * sizes and control codes, waveform buffer, data and unit types, ASN.1 tag classes, and
 * authentication message, status and packet types. None of them holds state or runs logic; their
 * numbers matter wherever values are cast, stored or parsed. Several enums begin with a small
 * block of values and then append members with explicit numbers or as aliases of earlier members.
 * One number can therefore carry several names, and Enum.ToString on it is not guaranteed to
 * return any particular one.
 */
namespace AppFrameWork
{
    /// <summary>
    /// Connected takes 0 and is therefore what an unassigned field of this type holds. DISCONNECTED
    /// is an alias of Disconnected (2), so comparisons treat the two as one value. Disconnect is a
    /// separate value, 3.
    /// </summary>
    public enum C3HWConnStatus
    {
        Connected,
        /// <summary>
        /// Not_Connected gets 1 from its position. Inserting a member above it would shift this
        /// number and change the meaning of any values already stored.
        /// </summary>
        Not_Connected
        , Disconnected = 2
        , DISCONNECTED = Disconnected
        , Disconnect = 3
    }


    /// <summary>
    /// How to detect the attach or detach
    /// </summary>
    public enum AttachDetachSelection
    {
        /// <summary>
        /// By measuring the rectified voltage level
        /// </summary>
        RectifiedVoltageMethod,

        /// <summary>
        /// Using the detachmeter
        /// </summary>
        HardwareMethod,

        /// <summary>
        /// Using the Variomicro's CoilVoltageDetachEvent;
        /// </summary>
        CoilVoltageMethod
        , UseXconManual = 3
    }


    /// <summary>
    /// Different Type of Packets
    /// </summary>
    public enum C3_SRQ
    {
        /// <summary>
        /// Enable Only
        /// </summary>
        [PacketShortForm("SRQ/en")]
        [System.ComponentModel.Description("SRQ")]
        en = 0, 
                /// <summary>
                /// General packet
                /// </summary>
        [PacketShortForm("SRQ/gp")]
        [System.ComponentModel.Description("SRQ")]
        gp = 1, 
                /// <summary>
                /// Test packet
                /// </summary>
        [PacketShortForm("SRQ/rpr")]
        [System.ComponentModel.Description("SRQ")]
        rpr = 2, 

        /// <summary>
        /// FSK Static ping
        /// </summary>
        [PacketShortForm("SRQ/fsk")]
        [System.ComponentModel.Description("SRQ")]
        fsk = 3,

        /// <summary>
        /// Used for PPDE
        /// </summary>
        [PacketShortForm("SRQ/rp")]
        [System.ComponentModel.Description("SRQ")]
        rp = 4,

        /// <summary>
        /// WPC Code
        /// </summary>
        [PacketShortForm("SRQ/rep")]
        [System.ComponentModel.Description("SRQ")]
        rep = 5,

        /// <summary>
        /// Only for MPP operation
        /// </summary>
        [PacketShortForm("SRQ/rcs")]
        [System.ComponentModel.Description("SRQ")]
        rcs = 6,
        /// <summary>
        /// pch is the last of the contiguous codes 0 to 7 and, unlike its neighbours, has no
        /// summary. Every member here carries both attributes. The short forms differ for 0 to 7,
        /// but all F0 to FF members share "SRQ/prop", and Description is "SRQ" for 0 to 7 and
        /// "SRQ/prop" above. Neither attribute can tell the F-codes apart, so only the number can.
        /// Values 8 to 0xEF have no name, and FA to FF are written in decimal, which is the same as
        /// 0xFA to 0xFF.
        /// </summary>
        [PacketShortForm("SRQ/pch")]
        [System.ComponentModel.Description("SRQ")]
        pch = 7,

        /// <summary>
        /// Turtle SKU 0
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F0 = 0xf0,
        /// <summary>
        /// For MPP only
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F1 = 0xf1,
        /// <summary>
        /// DEDE 10 Sec ping
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F2 = 0xf2,
        /// <summary>
        /// Standbye
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F3 = 0xf3,
        /// <summary>
        /// Turtle 
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F4 = 0xf4,
        /// <summary>
        /// Turtle
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F5 = 0xf5,
        /// <summary>
        /// MPP Auth
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F6 = 0xf6,
        /// <summary>
        /// MPP PPE
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F7 = 0xf7,
        /// <summary>
        /// STAR
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F8 = 0xf8,
        /// <summary>
        /// Work around for full power
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F9 = 0xf9,
        /// <summary>
        /// Reserved 16
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FA = 250,
        /// <summary>
        /// Reserved 20
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FB = 251,
        /// <summary>
        /// Reserved 21
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FC = 252,
        /// <summary>
        /// Reserved 22
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FD = 253,
        /// <summary>
        /// Reserved 23
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FE = 254,
        /// <summary>
        /// Reserved 24
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FF = 255
    }

    /// <summary>
    /// Application Module from MPP and C3 variants
    /// </summary>
    public enum AppModule
    {
        /// <summary>
        /// C3_TPR through NONE take 0 to 6 from their positions, so C3_TPR is the default value of
        /// this enum. The test-data loader's C3_TPR checks therefore also match a mode that was
        /// never set.
        /// </summary>
        C3_TPR,
        C3_TPT,
        /// <summary>
        /// MPP_TPR is 2. The test-data loader reads its TPT table only in this mode.
        /// </summary>
        MPP_TPR,
        /// <summary>
        /// MPP_TPT is 3. The test-data loader uses it to enable the proprietary table and, together
        /// with QI specification mode, to switch its hardware type to C3.
        /// </summary>
        MPP_TPT,
        Calibration_TPR,
        Calibration_TPT,
        /// <summary>
        /// NONE is 6 and is a different value from NotDefined (136). Code that checks for "no
        /// module" has to test both if both can occur.
        /// </summary>
        NONE,
        /// <summary>
        /// From here on every member has an explicit value. These members can be reordered without
        /// changing any number, unlike the first seven, which depend on their positions.
        /// </summary>
        MPP = 7,
        /// <summary>
        /// mpp is an alias of MPP (7). ToString on that value may return either name, and the
        /// test-data loader turns AppMode.ToString() into a hardware type, so it receives whichever
        /// name is returned.
        /// </summary>
        mpp = MPP,
        AOP_C3_TPR = 8,
        DLR2 = 9,
        TX = 10,
        tuning = 11,
        /// <summary>
        /// TPT is 12, and tpt on the next line is an alias for the same number. Parsing either
        /// spelling gives 12, with or without case-insensitive parsing.
        /// </summary>
        TPT = 12,
        tpt = TPT,
        /// <summary>
        /// QI_TPT (13) and QITPT (36) are distinct values, not aliases. A comparison against one
        /// does not match the other, and QI_TPR (14) and QITPR (38) differ in the same way.
        /// </summary>
        QI_TPT = 13,
        QI_TPR = 14,
        QI_MPP = 15,
        GRLC3Rx = 16,
        BRIVATRAQiV2 = 17,
        GRLC3QiV2 = 18,
        GRLC3Tx = 19,
        Exerciser = 20,
        ShortFixture = 21,
        TPR = 22,
        WPT = 23,
        QI = 24,
        Admin = 25,
        Tester_MFG = 26,
        Diagnosis = 27,
        Production = 28,
        InVitroPlaque = 29,
        InVitro = 30,
        InVivoDensiometer = 31,
        Users = 32,
        PPG = 33,
        Vendor = 34,
        QI_2_0 = 35,
        QITPT = 36,
        QITX = 37,
        QITPR = 38,
        TPRMPP = 39,
        XCE = 40,
        QIPro = 41,
        HWTest = 42,
        CalibrationGUI = 43,
        RPP = 44,
        RDL = 45,
        MppRx = 46,
        Engineering = 47,
        ProductionTest = 48,
        /// <summary>
        /// Compliance is 49, while Complience further down is 129. Enum.Parse with exact case picks
        /// whichever name is spelled, so the two strings give different modules.
        /// </summary>
        Compliance = 49,
        Certification = 50,
        QC_CMD_MODE_QI_SIGNAL_ANALYZER = 51,
        Api = 52,
        TPT_EK = 53,
        MPP_EK = 54,
        UTFT = 55,
        UTFR = 56,
        FOD = 57,
        Live = 58,
        PreProdMode = 59,
        RFTest = 60,
        WPCtester = 61,
        ACTester = 62,
        CorrectionCoilCharacterization = 63,
        PowerExerciser = 64,
        UserDefined = 65,
        EffMultipleTX = 66,
        Manual = 67,
        CustomMode = 68,
        TESTER_QI_1_4 = 69,
        Auto = 70,
        /// <summary>
        /// QIMPP (71) and MPPQI (72) are separate adjacent values and not aliases.
        /// </summary>
        QIMPP = 71,
        MPPQI = 72,
        TPP = 73,
        MPP_Plug = 74,
        /// <summary>
        /// A C# identifier cannot start with a digit, so this member carries a leading underscore;
        /// parsing the text "313" would not yield it by name.
        /// </summary>
        _313 = 75,
        APX_TestbedMode = 76,
        APX_ModularUI = 77,
        MPPmaster = 78,
        BSU = 79,
        RX = 80,
        QIRunTime = 81,
        MultiProtocolPowerTransfer = 82,
        BASIC = 83,
        TPR_TX = 84,
        CriteriaTest = 85,
        MultiPurposePlatform = 86,
        Single_Capture = 87,
        WPCPMA = 88,
        QIEMD = 89,
        ThermalTestbed = 90,
        TestAssist = 91,
        CoilRipple = 92,
        MPP_MOD = 93,
        MPP_Sync_FW = 94,
        Binaries_Check_Of_Product_Package = 95,
        ReceiverModule = 96,
        TesterMultiProtocol = 97,
        Test_Tx_Limit = 98,
        TestFramework = 99,
        MPP_39x = 100,
        MPP_Review = 101,
        Static = 102,
        CHRGFULLDUPLEX = 103,
        MPPTPTMode = 104,
        PD20_TPT = 105,
        CLI = 106,
        C3Qi = 107,
        EvaluationBoard = 108,
        QiGRLTPT = 109,
        QiGRLTPR = 110,
        QiGRLTPRx = 111,
        BPPTx = 112,
        BBDT = 113,
        MPPTx = 114,
        GBDT = 115,
        QI_PTX_BACKUPANALYSIS = 116,
        QI_PTX_STATIC = 117,
        QI_PRX_ANALYSIS1 = 118,
        QIxx = 119,
        QIxx_TPT = 120,
        QIx_TPR = 121,
        PRxTest = 122,
        BSUTest = 123,
        MPP_PT = 124,
        BD = 125,
        MPP_BD = 126,
        Automation = 127,
        Source = 128,
        Complience = 129,
        Simple = 130,
        TPRLite = 131,
        TPT_EXE = 132,
        TPTLite = 133,
        /// <summary>
        /// BPP (134) and EPP (135) are module values. They are unrelated to the power-profile enums
        /// of the same names, so casting between those enums by number would not match names.
        /// </summary>
        BPP = 134,
        EPP = 135,
        /// <summary>
        /// NotDefined is a separate "unknown" value from NONE (6). Nothing here makes one stand for
        /// the other.
        /// </summary>
        NotDefined = 136,
        MOI = 137,
        PTx = 138,
        BPP_BPT = 139,
        DataResultsModel = 140,
        TPTORTPR = 141,
        MPP_or_C4 = 142,
        GENERAL_TPT = 143,
        GENERAL_TPR = 144,
        GENERAL_TPR_0_7_6 = 145,
        FULL = 146,
        MP = 147,
        ProtocolTesting = 148,
        EpttITT = 149,
        USBPD2_0 = 150,
        USBPD3_0 = 151,
        T1 = 152,
        WPTTV = 153,
        /// <summary>
        /// Every number from 0 to 154 has exactly one primary name here, with mpp and tpt as the
        /// only aliases. A new member with the next free number would take 155; the trailing comma
        /// is allowed by C#.
        /// </summary>
        SETTINGS = 154,
    }

    /// <summary>
    /// None is 0 and is the default. TestCaseMode (1) and Testcase (4) are distinct values, not
    /// aliases, so code comparing against one does not match the other.
    /// </summary>
    public enum AppRunningMode
    {
        None = 0,
        TestCaseMode = 1,
        ExerciserMode = 2,
        /// <summary>
        /// From Testcase on, the explicit values continue 4 to 9 without gaps, so every number from
        /// 0 to 9 names exactly one mode.
        /// </summary>
        SyntheticMode = 3
        , Testcase = 4
        , ValidationTestCycle = 5
        , ProductionTestCycle = 6
        , T3_Exerciser = 7
        , Simulation = 8
        , Offline = 9
    }
    
    /// <summary>
    /// Defines editorials used for additional algorithms
    /// </summary>
    public enum AdditionalTestcasesEnum_V_1_3 : long
    {
        /// <summary>
        /// The EPT_ codes run from 0x200 to 0x20F, but 0x207 and 0x209 have no member. Casting
        /// either number gives an unnamed value whose ToString is just the number.
        /// </summary>
        EPT_NULL   = 0x200,
        EPT_CC     = 0x201,
        EPT_IF     = 0x202,
        EPT_OT     = 0x203,
        EPT_OV     = 0x204,
        EPT_OC     = 0x205,
        EPT_BF     = 0x206,
        EPT_NR     = 0x208,
        EPT_AN     = 0x20A,
        EPT_RST    = 0x20B,
        EPT_REP    = 0x20C,
        EPT_NFC    = 0x20D,
        EPT_PTX_NFC = 0x20E,
        EPT_RANDOM = 0x20F,
        /// <summary>
        /// Leading zeros do not change the value: ADC is 0x25 (37), and ADC_END is 0x2000 (8192).
        /// </summary>
        ADC        = 0x00000025,
        ADC_END    = 0x00002000,
        ADC_AUTH   = 0x00201020,
        ADC_RST    = 0x00202800,
        ADC_PROP   = 0x00002510,
        /// <summary>
        /// CHS (5) and GRQ (7) share the range 1 to 15 with later members such as the header-byte
        /// and feature codes. C# accepts a duplicate value silently and simply creates an alias, so
        /// new small values must be kept unique by hand.
        /// </summary>
        CHS        = 0x00000005,
        GRQ        = 0x00000007,
        /// <summary>
        /// SRQ (0x20) and FOD (0x22) are one apart in value with 0x21 left unnamed.
        /// </summary>
        SRQ        = 0x20,
        FOD        = 0x22,
        /// <summary>
        /// WPID_HI and WPID_LO are adjacent values, 0x54 and 0x55.
        /// </summary>
        WPID_HI    = 0x54,
        WPID_LO    = 0x55,
        XID        = 0x81,
        /// <summary>
        /// PROP_8, PROP_12 and PROP_16 are 0x84, 0xA4 and 0xC4. PROP_20 (0xE2) and Reserved1 to
        /// Reserved5 (0xE4 to 0xE8) follow with 0xE3 unnamed.
        /// </summary>
        PROP_8     = 0x84,
        PROP_12    = 0xA4,
        PROP_16    = 0xC4,
        PROP_20    = 0xE2,
        Reserved1  = 0xE4,
        Reserved2  = 0xE5,
        Reserved3  = 0xE6,
        Reserved4  = 0xE7,
        Reserved5  = 0xE8,
        RP         = 0x00000031,
        ADT_1e     = 0x00000016,
        DSR        = 0x00000015,
        // C3 specific
        Illegal_CE = 0x364,
        /// <summary>
        /// The Illegal_ members from here on have explicit, unrelated values, so their order in the
        /// list has no effect on their numbers.
        /// </summary>
        Illegal_RP8 = 0x463,
        Illegal_CHS = 0x552,
        Illegal_PCH = 0x60A,
        Illegal_GRQ_CAP = 0x731,
        Illegal_SRQ_GP = 0x20010C,
        Illegal_NEGO = 0x900,
        Illegal_FOD_RF = 0x2201,
        Illegal_FOD_QF = 0x220039,
        Illegal_DSR_ACK = 0x15FF,
        Illegal_ADC_AUTH = 0x251010,
        Illegal_SRQ_RPR = 0x200277,
        Illegal_SIG = 0x1E2,
        Illegal_ADT_1e = 0x1622,
        Illegal_RP = 0x31007463,
        Illegal_ADT_1o = 0x1711,
        Illegal_ADT_2e = 0x262244,
        Illegal_ADT_2o = 0x271133,
        Illegal_ADT_3e = 0x36224466,
        Illegal_ADT_3o = 0x37113355,
        /// <summary>
        /// From here, values exceed the 32-bit range: Illegal_ADT_4e is 301222618760, above
        /// int.MaxValue (2147483647). This is why the enum's underlying type is long, and an
        /// unchecked cast of such a value to int keeps only its low 32 bits.
        /// </summary>
        Illegal_ADT_4e = 301222618760L,
        Illegal_ADT_4o = 305231254903L,
        Illegal_ADT_5e = 94705176447010L,
        Illegal_ADT_5o = 95731387299737L,
        Illegal_ADT_6e = 28748124797805124L,
        Illegal_ADT_6o = 29010834776103185L,
        /// <summary>
        /// Illegal_ADT_7e (8512441452844958822) is below long.MaxValue (9223372036854775807), so it
        /// still fits the signed underlying type.
        /// </summary>
        Illegal_ADT_7e = 8512441452844958822L,
        Illegal_ADT_7o = 8579695207289262387L,
        Illegal_PROP_1e = 0x1822,
        Illegal_PROP_1o = 0x1911,
        Illegal_PROP_2e = 0x282244,
        Illegal_PROP_2o = 0x291133,
        Illegal_PROP_3 = 0x38113355,
        Illegal_PROP_4 = 309812553352L,
        Illegal_PROP_5 = 96830611473493L,
        Illegal_PROP_6 = 29292236164584806L,
        Illegal_PROP_7 = 8651733962740557431L,
        Illegal_WPID_HI = 92511693525958L,
        Illegal_WPID_LO = 93611205153734L,
        Illegal_CFG_BP = 89103391532032L,
        /// <summary>
        /// The members after this one are appended with leading commas and explicit values. NONE
        /// and its alias None have a nonzero value, so default(AdditionalTestcasesEnum_V_1_3) is 0,
        /// which is TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_003, not NONE. Some members are aliases
        /// defined by name, such as SPECIFIC_REQUEST = SpecificRequest. C# also resolves forward
        /// references like that one, where the target is declared further down.
        /// </summary>
        Illegal_ID = 8147857310771983172L
        , TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_003 = 0x0
        , TEST_PTX_CPX_POW_S11_DTL_026 = 0x7811223344556678
        , TEST_PTX_CPX_POW_S11_DTL_027 = 0x7811223344556679
        , XID_SENT = 0x7811223344556775
        , PTX_Missing_Certificate = 0x781122334455675b
        , DSR_Optional_fld_0xFF = 0x781122334455667a
        , Zero_Reserved_Fld = 0x781122334455667b
        , _0X00000015 = 0x781122334455667e
        , EPT_Control_oc = 0x7811223344556680
        , IF_FEATURE = 0xd
        , ILLEGAL_ILLEGAL_GRQ_REQ_TO_TERMINATE_SESSIONS = 0x781122334455675d
        , Valid_RP1_Received_in_PowerTransfer_Packet = 0x781122334455680d
        , EPT_Control_bf = 0x7811223344556681
        , EPT_Control_nr = 0x7811223344556682
        , ReservedUserDatain12thByte_UsrDefDataRqPkt_0x52V2 = 0x7811223344556867
        , TPR_PRx_CPx_SECTION07_EPT_010 = 0x78112233445567a8
        , EPT_PWR_SUBCODE_00 = 0x9
        , LOWEST_FREQ = 0x78112233445567b5
        , OT_FEATURE = 0xa
        , WPID_HI_PKT_TEST_NEG = 0x78112233445567c5
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_006 = 0x781122334455668a
        , TD_8_4_3_Specific_Command_32 = 0x781122334455671b
        , ID_PACKET_MANDATORY = 0x78112233445567e1
        , TimeOutPkt_PingPeriodFailure_1 = 0x7811223344556849
        , WideBand120K = 0x78112233445566a5
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_009 = 0x781122334455668d
        , _1_BaseIdentificationResend = 0x7811223344556848
        , Tester_sent_notsupportedFullorReducedQes_1361 = 0x781122334455682d
        , CPX_NEG_S08_WID_005 = 0x78112233445566f0
        , CFGPh_InvalidrequestspecificReadrequestphaseIllegalPacket = 0x7811223344556760
        , RecivedPowerModeReqat5WAnalog = 0x781122334455685b
        , ILLEGAL_ILLEGAL_DISPARITY_REQ_TO_TERMINATE_SESSIONS = 0x781122334455675f
        , Add_Decode_SRQ_Reping_use = 0x7811223344556702
        , Verify_Power_Control_Hold_off_PCH_rev_1_5 = 0x781122334455668f
        , WPID_LO_Message_Timing_V_1_3_3 = 0x781122334455678b
        , Neg_Phase_S7_ILL_015 = 0x78112233445567b2
        , TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_028 = 0x7811223344556694
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_007 = 0x78112233445566d2
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_029 = 0x78112233445566c6
        , Test_PTx_Configuration_S5_Illegal2_in_InPowerTransfer = 0x78112233445566b4
        , Negotiation_WPID_hi_lo_Req_Ack = 0x78112233445567c7
        , CFG_PTx_Illegal_2 = 0x78112233445566b2
        , TestCase_PPP_8_1_2 = 0x7811223344556696
        , NGTSTNTHRD = 0x7811223344556823
        , _Output20msFLastContractViolationDetected = 0x781122334455673a
        , TestCase_PR_P_16_8_1_2 = 0x7811223344556698
        , MP_2 = 0x7811223344556739
        , CAPABILITIES_FEATURE = 0xc
        , FODrp19cpx_ChargeCompletePacket = 0x781122334455669a
        , FODrp19cpx_Reason_MaxPowerPacketReceived = 0x781122334455669b
        , CalibMessageCategory = 0x7811223344556741
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_005 = 0x78112233445566bc
        , Voltage_Droop = 0x78112233445567ab
        , Unsolicited_Srr_Rpr = 0x781122334455669f
        , IdenResposeInRes_Ack = 0x781122334455684c
        , ILL_4_11_12_13_24_VC2 = 0x78112233445566c1
        , ILL_15 = 0x78112233445566c2
        , PTx_XPT_ID = 0x78112233445567e5
        , TESTCASES_TD8_3_3_PTX_S07_EPT_2_1_11 = 0x78112233445566f9
        , TESTCASES_TD8_3_3_PTX_S07_EPT_2_1_10 = 0x78112233445566f8
        , Poll_1_min_0_5_GP = 0x7811223344556704
        , PTx_T_term_nPRU_Rqst_Lx_0x139 = 0x78112233445566a6
        , SRQ_GP_REQUEST = 0x7811223344556780
        , PartnerResource = 0x78112233445566a7
        , CPX_MultiplePingsAfter = 0x78112233445566ab
        , CPX_GenericReq = 0x78112233445566b0
        , EPT_PTx_NFC_RESERVED_CODE = 0x7811223344556733
        , CPX_GenericRes = 0x78112233445566b1
        , ILLEGAL_DSR_AFTER_CFG021 = 0x7811223344556799
        , TEST_PTX_CPX_POW_S11_DTL_024 = 0x78112233445567e7
        , ILLEGAL_ADT_AFTER_CFG021 = 0x7811223344556798
        , BPP_S07_ILL_Super = 0x781122334455677a
        , Input_Power_Event_Type = 0x78112233445566b5
        , ILL_8_VC2 = 0x78112233445566c0
        , PTx_DIC_Not_Mgnd_Frq_Point_0x125 = 0x78112233445566b7
        , NGTSTNTHRDSTOP = 0x7811223344556824
        , PRx_Reserved226 = 0x78112233445566cc
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_006 = 0x78112233445566bd
        , ILL_10 = 0x78112233445566be
        , TestCase_PR_P_12_8_1_2 = 0x7811223344556697
        , ILL_5_16_24_25_RFU = 0x78112233445566c3
        , Ill_Pkts_XID_60 = 0x78112233445566ca
        , PRx_Reserved196 = 0x78112233445566cb
        , AdditionalTPRQuickEPT = 0x78112233445567e2
        , ALLTestCaseInAXis = 0x7811223344556814
        , Smartrng = 0x7811223344556813
        , VNDR_SPCFC = 0x781122334455681e
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_004 = 0x78112233445566cf
        , TEST_PTX_CPX_NEG_S07_SQX_015 = 0x781122334455670a
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_005 = 0x78112233445566d0
        , BadControlRequest_QID = 0x7811223344556856
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_007 = 0x781122334455668b
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006 = 0x78112233445566d1
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_003 = 0x78112233445566ba
        , TD_8_2_12_IllTP_10 = 0x78112233445566a2
        , ILL_4_11_12_13_24 = 0x78112233445566bf
        , CNFGRTN_RQST_PP_CPBLTS = 0x7811223344556828
        , _0C4IllegalPacketStartingWithHeaderBytePB = 0x3
        , Test_PTx_Configuration_S5_Illegal3_in_InPowerTransfer = 0x78112233445566b3
        , ILLEGAL_N_PACKETS = 0x78112233445566d3
        , HV_A23_ADC_54_55_56_57 = 0x78112233445566d4
        , PingFrequeny_H522KHZ = 0x7811223344556729
        , Illegal_EPT_Error_Code__Over_Current = 0x78112233445567a4
        , Ext_Less_than_2 = 0x78112233445566d5
        , BCID_SIZE_REQUEST_TLV = 0x7811223344556796
        , SPECIFIC_REQUEST = SpecificRequest
        , Test_PTx_Configuration_S5_Illegal_in_InPowerTransfer = Test_PTx_Configuration_S5_Illegal3_in_InPowerTransfer
        , Freq_of_Modulation = 0x7811223344556738
        , AV_9_1_28 = 0x781122334455669d
        , WPID_HiWord_Test = 0x78112233445566d7
        , TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_002 = 0x78112233445566da
        , TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_004 = 0x78112233445566db
        , CPX_ILL_PACKET_FORMAT_5 = 0x78112233445566dc
        , eILL_Received_power_16012 = 0x78112233445566e3
        , CPX_ILL_PACKET_FORMAT_7 = 0x78112233445566de
        , TD_8_2_12_IllTP_9 = 0x78112233445566a1
        , eGetFSK = 0x7811223344556740
        , WT_CC_CV_Trans_SYNC_Denial = 0x7811223344556759
        , SRQErr_Transmit_error = 0x78112233445566e0
        , SignalStrIllegal = 0x7811223344556758
        , Guraranteed_power_srqgp = 0x78112233445566ea
        , GenericPayload_Scenario1 = 0x781122334455667c
        , WPID_reserved_lo = 0x7811223344556784
        , SrqPropPktRequest = 0x781122334455670c
        , QiFODError = 0x78112233445566e1
        , QI_PROP_DATA = 0x781122334455679e
        , BSUT_Sends_ADC_Transmit_Error = 0x78112233445566e2
        , AttemptSpecificRequestRePingResponseOnBpp = 0x7811223344556710
        , ILL_PWR_Control_1e = 0x78112233445566a8
        , Tester_Sends_Legacy_Alert_Packets = 0x78112233445567cb
        , TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001 = 0x78112233445566e7
        , Verify_Data_Stream_Response_DSR_packet_rev_1_6 = 0x7811223344556692
        , uWPIDdata = 0x78112233445566ee
        , Messagebadchecksum = 0x7811223344556841
        , QI_VPT_SRQ_PROP_DATA = 0x7811223344556709
        , WPID_lo_filter_ID_Skipping = 0x78112233445566ef
        , CPX_Payld_ADC = 0x78112233445567dd
        , READ_BACK_SINGLE_POWER_LIMIT = 0x7811223344556720
        , Silln_ReservDataCapability_DummySSPPP00003e00 = 0x78112233445566c4
        , framingerror_1122 = 0x781122334455682c
        , V_1_3_2_ENUM_EPT_BF = 0x7811223344556724
        , ProhibitProgressionToPowerTransferPhase = 0x1
        , WPID_lo_Illegal_Packet = 0x78112233445566a4
        , EnableSLPT = 0x78112233445566f4
        , WPID_hi_Illegal_Packet = 0x78112233445566a3
        , TAS_Rs = 0x78112233445566fa
        , TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_027 = 0x7811223344556693
        , TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_034 = 0x781122334455670e
        , Cancel = 0x7811223344556851
        , OID_Defined_Noncat_PTx_Proprietary_Packet = 0x78112233445567eb
        , ILLPacket = 0x78112233445566aa
        , SRQ_rpr = 0x7811223344556703
        , TESTCASES_TD8_3_3_PTX_S07_EPT_2_1_9 = 0x78112233445566f7
        , DataModifier = 0x78112233445566f3
        , SpecificRequest = 0x78112233445566ec
        , EI_TDebug_Srq_rpr = 0x7811223344556705
        , PTx_CPx_SC_EPT_nr = 0x7811223344556728
        , EnumDecode = 0x7811223344556707
        , WPID_LO_PKT_TEST_NEG = 0x78112233445567c6
        , SRQPropflags = 0x7811223344556708
        , ExtPoweronackcorrupted = 0x7811223344556844
        , TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_035 = 0x781122334455670f
        , TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_004_L1 = 0x7811223344556717
        , Execute_EPT_Stop_Power_Packet = 0x78112233445567f6
        , PROP_FF_C4 = 0x781122334455671d
        , BSH_negotiation_illegal_values = 0x78112233445566fb
        , PROP_FF_E2 = 0x781122334455671e
        , _2_7_4_11_1 = 0x7811223344556781
        , DPING = 0x781122334455671f
        , Ill_Pkts_PropTx_8 = 0x78112233445566c9
        , ADT_1eDataPkt_Invalid = 0x781122334455678f
        , RP_S7SQX5 = 0x78112233445567b9
        , CFG_S04_ILL_005 = 0x781122334455677c
        , ONLY_PMU_BIT_SELECTED = 0x7811223344556726
        , PTx_CPx_SC_EPT = 0x7811223344556727
        , TAS_Qrect_N = 0x78112233445566f5
        , Verify_Negotiation_NEGO_packet_rev_1_6 = 0x7811223344556691
        , TD_8_4_8_TEST_PTX_CPX_POW_S11_REP_003 = 0x781122334455672e
        , _8_4_7_POWER_POINT_S11_REP_002 = 0x781122334455672d
        , MP_TX_COM_MOD_TC1_Frequency_Modulation = 0x78112233445567fd
        , UnknownForeignObjectRejectionData = 0x7811223344556730
        , FODProtPktENa = 0x7811223344556792
        , Undefinedaaaaaaaabit = 0x781122334455683e
        , USER_FSK_SAMPLED = 0x7811223344556736
        , _49_EndPowerTransfer_Invalid_DataLength_17ByteV2 = 0x781122334455686d
        , TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_022 = 0x78112233445566e5
        , TEST_PTX_CPX_PNG_S01_ILL_003 = 0x78112233445567cf
        , PowerControlReptecoil = 0x78112233445566fd
        , Proprietary_signal_strength = 0x7811223344556756
        , BSUT_ALLOW_ILLEGAL_PACKETS = 0x781122334455678d
        , TEST_PTX_CPX_POW_S13_RPX = 0x7811223344556712
        , TEST_PTX_CPX_PNG_S01_ILL_005 = 0x78112233445567d1
        , SRQ_FSK = 0x7811223344556742
        , S13_RP1_TD8_4_30 = 0x7811223344556744
        , Verify_General_Request_GRQ_Added_rev_1_6 = 0x7811223344556690
        , FSK = 0x781122334455674f
        , SRQFSKTestStart = 0x7811223344556747
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_030 = 0x78112233445566c7
        , PTX_CPX_CFG_S03_ILL_009 = 0x781122334455676d
        , PRODUCT_TYPE_OTHER = 0x781122334455672b
        , TD_8_4_42_TEST_PTX_CPX_POW_S15_TIM_001 = 0x7811223344556749
        , ePTxCxPwDemRpD0ResWaitTimeXmitAgain = 0x781122334455672f
        , _99_ID_Invalid_ind_tid_iddummy_17_times_V2 = 0x7811223344556866
        , SS_Sensitivity = 0x781122334455674a
        , BPP_NEG_S7_ILL_015 = 0x78112233445566ff
        , TD_5_2_1 = 0x781122334455673f
        , SRQ_Fsk_Supported = 0x781122334455674b
        , EPT = 0x7811223344556778
        , qi_TD_8_3_9_CPX_SQX_018 = 0x781122334455670b
        , NFCIP_1_Mode_Not_Configured_F1_F2_F3 = 0x781122334455674e
        , SendUsingUPM = 0x7811223344556745
        , Guaranteedpowerclassbitset_Badchecksum = 0x7811223344556846
        , PTx_MP_TC4c = 0x7811223344556743
        , RecivedPowerModeDocNotsigned = 0x781122334455685c
        , CPX_NoOtherPrimary = 0x78112233445566ac
        , NONE = 0x7811223344556750
        , TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_025 = 0x78112233445566b6
        , None = NONE
        , XID_REQUEST = 0x7811223344556752
        , ILLEGAL_PACKETS_CONFIGURATION_PHASE_1342 = 0x7811223344556770
        , _0A4IllegalPacketStartingWithHeaderBytePB = 0x4
        , IllegalCFGPacketTermination_Enum = 0x7811223344556757
        , Proprietary_12_subtest = 0x7811223344556769
        , Protocol_Test = 0x781122334455675a
        , Data_Packet_Transmission_Abnormalites_Illegal_Packets_GRQ = 0x781122334455679d
        , EPT_NFC_PCKT = 0x78112233445567aa
        , LoadStep_for_IIC_GTE2W = 0x78112233445567f5
        , PPGD = 0x7811223344556762
        , QI_PTx_CPx_CFG_S02_ILL_030 = 0x7811223344556766
        , TEST_PTX_CPX_CFG_S03_ILL_008 = 0x781122334455676c
        , TESTCFG03XID001_FLAGBYTE = 0x78112233445566d9
        , TEST_PTX_CPX_NEG_S07_ILL_002 = 0x78112233445567ad
        , _135_InvalidReservedFSK_2_tid_laid_count3_V2 = 0x781122334455686f
        , ADC_Authentication_ALERT_packet_001 = 0x7811223344556716
        , ILLEGAL_PACKETS_CONFIGURATION_PHASE_1341 = 0x781122334455676f
        , FSK_Measurement_Configuration = 0x781122334455673b
        , TD_8_2_12_IllTP_8 = 0x78112233445566a0
        , NFCObjectProtectionCfg = 0x7811223344556732
        , DSR_PollingPkt = 0x7811223344556790
        , D063TriggeringSdSRQData = 0x78112233445567bd
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_004 = 0x78112233445566bb
        , PTX_CPX_NEG_S07_EPT_CODE_003 = 0x78112233445567a1
        , CFG_PTx_Legal = 0x78112233445566af
        , Sec_13p4_TXPowerSrcCap_NoAdditionalOption = 0x781122334455680e
        , received255Wpidpacketthownindqiv1_2_35_847 = 0x7811223344556832
        , CE_SENT = 0xf
        , RUN_TC_USING_SRQ_PROP = 0x78112233445567ba
        , KSEND = 0x7811223344556777
        , SignalStrengthDatInvalidSign = 0x7811223344556855
        , BLE = 0x781122334455674c
        , SRQCapability = 0x7811223344556809
        , TEST_PTX_CPX_NEG_S07_RES_001 = 0x78112233445567b3
        , ReceivedaReservedWPIDhostnondefined_1889 = 0x7811223344556838
        , MainTestLine = 0x781122334455680b
        , GRQMessageData = 0x78112233445567ca
        , EXTDD_SECOND_BYT = 0x781122334455681b
        , TPR_PRx_CPx_SECTION07_EPT_08 = 0x78112233445567a6
        , InadequateAppPowerclassbitsetbadchecksum = 0x7811223344556847
        , WPID_HI_Message_Timing_V_1_3_3 = 0x781122334455678a
        , SelDriveModeSpecVer = 0x7811223344556850
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_028 = 0x78112233445566c5
        , Frequency_Shift_Keying = 0x7811223344556800
        , Adt_ADCDataPkt = 0x781122334455678e
        , SRQgpPktENa = 0x7811223344556791
        , PROPRIETARY_16_REQUEST = 0x7811223344556755
        , QI_FOREIGN_OBJECT_PRESENT = 0x781122334455679f
        , TEST_PTX_CPX_CFG_S03_ILL_007 = 0x781122334455676b
        , Wireless_Power_Mode = 0x781122334455678c
        , Proprietary_8_subtest = 0x7811223344556768
        , WPC_ADC_AUTH_COUNT = 0x7811223344556714
        , PowerClass0 = 0x7811223344556812
        , Illegal_FSI = 0x78112233445566fe
        , CPX_Payld_FOD = 0x78112233445567dc
        , BCH_negotiation_illegal_values = 0x78112233445566fc
        , RP_S7SQX3 = 0x78112233445567b7
        , SRQFSK_Checks = 0x7811223344556808
        , SpecialStatus = 0x7811223344556852
        , S02_ILL_021 = 0x7811223344556763
        , InvalidSignalStrengthPackets = 0x78112233445566b9
        , MA_MPS_Present = 0x7811223344556711
        , RPR_AdvancedFODPower_GC2_Alignment_As_2 = 0x78112233445567b6
        , TX_COMM_MOD_Tc3_rpr_SRQ = 0x781122334455673d
        , DEVIATION_OF_F_OP = 0x781122334455673c
        , PTX_CPX_NEG_S07_EPT_CODE_002 = 0x78112233445567a0
        , CPX_T_terminate = 0x78112233445566ad
        , Tester_Hostcontroller_send2Reserveddatapkt72andpkt80 = 0x7811223344556836
        , PPGC = 0x7811223344556761
        , _0X00000900 = 0x781122334455667f
        , Power_Transfer_Phase_optional_Communications_Negotiation_Phase_optional_Requests_RPReq_Post_Power_Transfer_Request_TX_options_Request_type = 0x781122334455680f
        , Send_Illegl_DataStreamResponseinNE = 0x78112233445567b0
        , Illegal_EPT_Error_Code__BI_Error_under_test_5VCC5W = 0x78112233445567a5
        , P = 0x781122334455672a
        , TD_7255FrequencyModulation = 0x781122334455673e
        , TPR_PRx_CPx_SECTION07_EPT_09 = 0x78112233445567a7
        , DigitalPingFrequencybadchecksum = 0x7811223344556843
        , POWER_CTRL_HOLD_OFF = 0x7811223344556861
        , CriteriaforPositionReport = 0x78112233445567c3
        , WPID_S07_14_4 = 0x7811223344556751
        , Test_Function = 0x781122334455675c
        , WrappedProp_Match_PPP = 0x781122334455684d
        , FOD_Power3_POINT3 = 0x78112233445567b4
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_004 = 0x78112233445567d7
        , BadWirelesspowercontrolRequest_QID = 0x7811223344556859
        , FSK_MODULATION_TESTCASE = 0x78112233445567fc
        , CFG_NEGOTIATION = 0x7811223344556862
        , Specific_Request___Prop = 0x78112233445567bb
        , BPP_S08_ILL_Super = 0x7811223344556779
        , ECS = 0x7811223344556853
        , EPT_NULL_DATA_PKT = 0x78112233445567f8
        , TPR_TC_00068_191_Proprietary_0x28_few_msgs_PTperiod_notification_ACK_and_response = 0x78112233445567e8
        , BW526_100k_149k_C7 = 0x7811223344556731
        , ConfigurationInforesendpresentBitset = 0x781122334455683c
        , CommandListPtr_Verify_Frequecy_shift_keying_packet = 0x7811223344556804
        , PRC_VAL_ATN_SRQ = 0x78112233445567c0
        , payload_FOD_6 = 0x7811223344556700
        , CPX_Payld_SRQ = 0x78112233445567db
        , CPX_POW_SXF_EPT_002 = 0x78112233445567e3
        , Trans_prop_0x1N = 0x781122334455684b
        , Test_PTx_Neg_S07_ILL_008 = 0x78112233445567b1
        , RD_PWR_SPLY_PP_CPBLTS = 0x7811223344556827
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_005 = 0x78112233445567d8
        , RPP_SRQRP = 0x78112233445567c4
        , SRQ_0x20_attach = 0x7811223344556788
        , TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_023 = 0x7811223344556718
        , PRTCTD_PPTY_DTA = 0x7811223344556820
        , Tester_senthidingreserveWPIDs = 0x7811223344556834
        , Negotiation_WPID_hi_Req_Ack = 0x78112233445567c8
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_013 = 0x78112233445567da
        , QI_PTx_CPx_CFG_S02_ILL_028 = 0x7811223344556764
        , SRQ_Prop_1 = 0x78112233445567cd
        , LGCY_PRPTRY = 0x7811223344556821
        , IllegalPkt_ConfigPhase = 0x7811223344556786
        , Data_Packet_Transmission_Abnormalites_Illegal_Packets_C3 = 0x781122334455679b
        , TEST_PTX_CPX_POW_S13_RPX_001 = 0x78112233445567f3
        , SRC_0xFF28 = 0x781122334455671a
        , TEST_PTX_CPX_PNG_S01_ILL_007 = 0x78112233445567d3
        , TEST_PTX_CPX_POW_S11_DTL_023 = 0x78112233445567e6
        , _31_PingMessageDataLengthBasedOnID_InvalidDataLength_NotMachingWithExpectedLength_48V2 = 0x7811223344556869
        , WPID_TxParameters = 0x78112233445566e9
        , Power_XID_AdHocMode = 0x7811223344556785
        , Qesincorrecttowardstowrds_833 = 0x7811223344556833
        , ILLEGAL_CFG021_AFTER_CFG021 = 0x781122334455679a
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_006 = 0x78112233445567d9
        , FSK_Parameter = 0x78112233445567fe
        , _0E2IllegalPacketStartingWithHeaderBytePB = 0x2
        , unrecognisedderatingmode_5630 = 0x7811223344556831
        , Illegal_EPT_Error_Code__Reserved_for_Future_Purpose = 0x78112233445567a3
        , NEG_Spec_specific_Header_fields = 0x78112233445567bc
        , TPC_CFG_CLASS_5 = 0x78112233445567de
        , TPC_CFG_CLASS_26 = 0x78112233445567df
        , TPC_PMC_WPID_LO = 0x78112233445567e0
        , ILL_TA_29_IDHi = 0x7811223344556773
        , TEST_PTX_CPX_CFG_S03_ILL_021 = 0x7811223344556771
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_008 = 0x781122334455668c
        , EXT_VNDR_SPFC_LENGTH = 0x781122334455681f
        , CPX_POW_SXF_EPT_003 = 0x78112233445567e4
        , Data_Packet_Transmission_Abnormalites_Illegal_Packets_SRQ = 0x781122334455679c
        , Proprietary20 = 0xe
        , BSUT_to_EPP_Proprietary_Packet_0XE2 = 0x78112233445567f0
        , TEST_PTX_CPX_PNG_S01_ILL_004 = 0x78112233445567d0
        , EPT_IF_DATA_PKT = 0x78112233445567f9
        , TEST_PTX_CPX_POW_SXF_EPT_003 = 0x7811223344556722
        , FODrp19cpx_ReceivedPowerPacket = 0x7811223344556699
        , TAS_Vrect_Max_W = 0x78112233445566f6
        , CFG_PTx_Illegal_1 = 0x78112233445566ae
        , Tester_Received_Communication_Error_511 = 0x781122334455682b
        , GRQ_0x1F_attach = 0x7811223344556787
        , DataRequestPacketIn16thByte_NegFailureRspPktReserved5_V2 = 0x7811223344556870
        , CommandwithpayloadlengthFFh = 0x7811223344556839
        , ALL_PLUS = 0x78112233445567ef
        , CFG_S04_ILL_004 = 0x781122334455677b
        , NO_PMU_BIT_SELECTED = 0x7811223344556725
        , TEST_PTX_CPX_CFG_S03_ILL_3 = 0x781122334455676e
        , POWER_CTRL_STATUS = 0x7811223344556864
        , TPR_TC_00067_191_Proprietary_0x29_few_msgs_PTperiod_notification_ACK_and_response = 0x78112233445567e9
        , CPX_NEG_S08_GPX_002 = 0x78112233445566eb
        , POWER_TRANSFER = 0x78112233445567fa
        , RenegotiationErrorHandlingInPTrnMgmtMdte = 0x78112233445567fb
        , FodReqRfu = 0x781122334455670d
        , BadControlError_QID = 0x7811223344556857
        , CX_NEG_WPID_HI_bi_illegal_reserved = 0x78112233445567bf
        , MP_TX_COM_MOD_TC1d_Frequency_Modulation = 0x78112233445567ff
        , SRQfskTPR = 0x7811223344556801
        , PROPRIETARY_12_REQUEST = 0x7811223344556754
        , FSK_Parameter_Measurement = 0x7811223344556802
        , RegularPrCommand_255_precount_3_ModulationConfigPacket16_0x15f = 0x781122334455686b
        , FSK_Timing_Characteristics = 0x7811223344556807
        , CAP_SW_DISABLED = 0x7811223344556811
        , ALL = 0x78112233445567ee
        , S11_OPT_019 = 0x781122334455680c
        , Unidentified_XID_subtest = 0x7811223344556767
        , PTX_CPX_NEG_S07_EPT_CODE_004 = 0x78112233445567a2
        , BCID_VERIFY_CORRECT_FC_REQTEST = 0x7811223344556797
        , ExtendedIdentification_CFG = 0x78112233445566e6
        , TEST_PTX_CPX_PNG_S01_ILL_002 = 0x78112233445567ce
        , ReqPermMode = 0x781122334455684f
        , SendingRecievingFSK = 0x7811223344556737
        , ILL_TA_28_CFG = 0x7811223344556772
        , TEST_PTX_CPX_CFG_S03_ILL_030 = 0x7811223344556774
        , TEST_PTX_CPX_POW_SXF_EPT_002 = 0x7811223344556721
        , TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_021 = 0x78112233445566e4
        , SGNL_STRNGHT_RQST = 0x7811223344556819
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_001 = 0x78112233445567d4
        , ILLEGAL_ILLEGAL_NEGO_REQ_TO_TERMINATE_SESSIONS = 0x781122334455675e
        , TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_002 = 0x78112233445566e8
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_005 = 0x7811223344556689
        , IllegalRPPModeReqat5WAnalog = 0x781122334455685a
        , FODFilterCheck = 0x7811223344556748
        , CPX_NEG_S08_WID_006 = 0x78112233445566f1
        , PTX_CPX_CFG_S03_ILL_028 = 0x78112233445566d6
        , CFG_S04_ILL_006 = 0x781122334455677d
        , END_OF_PRPRTRY = 0x7811223344556818
        , TC1fFrequencyModulation = 0x7811223344556735
        , SLCT_INVLD_ID = 0x7811223344556816
        , SPCL_SUPRT_ERR = 0x7811223344556817
        , TestingGRQdataheldinNULL = 0x78112233445567c9
        , QI_PTx_CPx_CFG_S02_ILL_029 = 0x7811223344556765
        , EXTDD_FIRST_BYT = 0x781122334455681a
        , corrupt_FOx = 0x78112233445567be
        , TEST_PTX_CPX_CFG_S05_ILL_021 = 0x7811223344556794
        , CHRG_STATUS = 0x7811223344556860
        , CANCEL_FEATURE = 0xb
        , EXTDD_THIRD_BYT = 0x781122334455681c
        , NGTSTN_THRD_VRFY_RQST = 0x7811223344556822
        , CFG_S04_ILL_007 = 0x781122334455677e
        , Execute_EPT_Adjust_Power_Packets = 0x78112233445567f7
        , NEGO_after_SRQ = 0x78112233445567af
        , WPID_LoWord_Test = 0x78112233445566d8
        , FSK_Packets = 0x7811223344556803
        , RD_CNFG_RQRD_PWR = 0x7811223344556826
        , TEST_PTX_CPX_POW_S11_OPT = 0x7811223344556734
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_003 = 0x78112233445567d6
        , DataStructurelenWPInWPIDqrydiffedindiffver_of_qiv1_3 = 0x7811223344556835
        , TEST_PTX_CPX_PNG_S01_ILL_006 = 0x78112233445567d2
        , WPIDPktENa = 0x7811223344556793
        , InvalidsupportedQestypeexceeded3WPID_1545 = 0x781122334455682e
        , Vehicle_In_Reset_Level_Demonstration = 0x7811223344556706
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_002 = 0x78112233445566cd
        , TEST_PTX_CPX_CFG_S05_ILL_022 = 0x7811223344556795
        , DeviceVRect_mv = 0x7811223344556701
        , WrappedProp_MisMatch_PPP = 0x781122334455684e
        , Force_FSK = 0x781122334455674d
        , receivedareserved839UidFrom125to35_1840 = 0x781122334455682f
        , ReceivedProprietarycodeidentification_2303 = 0x7811223344556830
        , TEST_PTX_CPX_CFG_S03_ILL_006 = 0x781122334455676a
        , PTx_sent_allowedQs_after_receiving_255Wpidpackets = 0x7811223344556837
        , comandwithanyofthereservedeventcodesin_indqiv1_3 = 0x781122334455683a
        , Send_SS_EN_Inloop = 0x78112233445567f2
        , RevisionNumBadchecksum = 0x781122334455683b
        , FODrp19cpx_Reason_PowerTransferContractSpecificLimitReached = 0x781122334455669c
        , TEST_PC_TX_SRQ_S08_RCS_3_3_1 = 0x78112233445567c2
        , _2_7_4_12 = 0x7811223344556782
        , EXTDD_PRPTR_CSTM_INDC = 0x781122334455681d
        , DigitalPingdurationmBadchecksum = 0x781122334455683f
        , chargestatusaBitset = 0x7811223344556840
        , ErroranInvalidoperatingPoint__481 = 0x781122334455682a
        , TD_8_4_3_Specific_Command_33 = 0x781122334455671c
        , AVPtoBSU_420Khz = 0x7811223344556806
        , CPX_ILL_PACKET_FORMAT_8 = 0x78112233445566df
        , TestCase_XID_8_1_2 = 0x7811223344556695
        , WindowSizebadchecksum = 0x7811223344556842
        , Control_error_packets_received_from_QP_power_phase = 0x78112233445566b8
        , EPT_REP_PCKT = 0x78112233445567a9
        , PT_ENERGY_MSG_PRIORITY = 0x78112233445567c1
        , CNFM_CFG_PROP_SUPPORT = 0x7811223344556815
        , ATC_REQUESTED_PHASE_TIME = 0x7811223344556810
        , TEST_PTX_CPX_NEG_S07_ILL_003 = 0x78112233445567ae
        , _6_BulkPowerMsgBadchecksum = 0x781122334455683d
        , TD_8_4_48_SRQ_2_SEQUENCE = 0x781122334455672c
        , RD_CNFG_RSPNS_PRD = 0x7811223344556825
        , ILL_Data_DSR_Poll = 0x78112233445566a9
        , AddTestcase_Decode_GRQnull_TPX_PTX = 0x78112233445566f2
        , ExtendWindowparameterbadchecksum = 0x7811223344556845
        , SRC_0xFF19 = 0x7811223344556719
        , TX_PROP_PACKET_84_SENDS = 0x78112233445567ed
        , ReplacementOfRPPacket_S13 = 0x7811223344556713
        , RP_S7SQX4 = 0x78112233445567b8
        , DSR_GP_DATA = 0x7811223344556863
        , ChangeReqCapSpecificNP = 0x781122334455684a
        , READ_BACK_END_PACKET = 0x7811223344556715
        , SS2_illegal = 0x78112233445567ac
        , RestartPower_Before_Pmc_Ext_Min_255 = 0x78112233445567f4
        , MessageIllegalInandSStrength = 0x7811223344556854
        , DSR_PAYLOAD_FF = 0x781122334455677f
        , BadWirelessPowerControlError_QID = 0x7811223344556858
        , RecivedPowerMode_SIG_Corrup_FC_31 = 0x781122334455685d
        , RecivedPowerMode_PKT_DAT_SEQ_Over8 = 0x781122334455685e
        , ReservedPrCommand_0x900V2 = 0x781122334455686a
        , OID_Defined_Proprietary_Packet = 0x78112233445567ea
        , Extended_Power_Transfer = 0x78112233445567cc
        , SIG_STRENGTH = 0x781122334455685f
        , _0X00000016 = 0x781122334455667d
        , uspecific = 0x78112233445566ed
        , SET_DEFNEG_SRQEN_REP = 0x78112233445567f1
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_010 = 0x781122334455668e
        , TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_001 = 0x7811223344556746
        , CFG_CAP = 0x7811223344556865
        , CNFM_PP_CFG = 0x7811223344556829
        , V_1_3_2_ENUM_EPT_OC = 0x7811223344556723
        , PROPRIETARY_8_REQUEST = 0x7811223344556753
        , EPTflags = 0x781122334455669e
        , TX_PROP_PACKET_78_RECIV_RESPON = 0x78112233445567ec
        , WPID_reserved_hi = 0x7811223344556783
        , EndPowerTransfer_ReservedInvalidReasonCode_0x0AV2 = 0x7811223344556868
        , CPX_ILL_PACKET_FORMAT_6 = 0x78112233445566dd
        , RegularPrCommand_1_precount_3_startofnegotiationphaseV2 = 0x781122334455686c
        , MP_TX_COM_MOD_TC4a_frequency_modulation_1_4 = 0x7811223344556805
        , _018IllegalPacketStartingWithHeaderBytePB = 0x6
        , FOD_0x22_attach = 0x7811223344556789
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_002 = 0x78112233445567d5
        , RegularPrCommand_2_precount_3_startofnegotiationphaseV2 = 0x781122334455686e
        , _55_CC_Invalid_Length_More_than_7BytesV2 = 0x7811223344556871
        , _55_CC_Invalid_Length_Less_than_7BytesV2 = 0x7811223344556872
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_003 = 0x78112233445566ce
        , _015IllegalPacketStartingWithHeaderByte = 0x8
        , Ill_Pkts_XID_2 = 0x78112233445566c8
    }
    
    /// <summary>
    /// Each value is the size divided by 1024: for example, _4096_bytes is 4, and 4 × 1024 = 4096.
    /// There is no member with value 0, so the default of this enum is an unnamed value.
    /// </summary>
    public enum ADC_asset_byte_data
    {
        /// <summary>
        /// Reading the DescriptionAttribute gives the display text, here "1024 bytes", rather than
        /// the member name.
        /// </summary>
        [System.ComponentModel.Description("1024 bytes")]
        _1024_bytes = 1,

        [System.ComponentModel.Description("2048 bytes")]
        _2048_bytes = 2,

        [System.ComponentModel.Description("4096 bytes")]
        _4096_bytes = 4,

        [System.ComponentModel.Description("8192 bytes")]
        _8192_bytes = 8,
        /// <summary>
        /// SINGLE_BYTE_DATA (9) breaks the size pattern, since 9 × 1024 is not one of the listed
        /// sizes. It also has no Description attribute, unlike the four size members.
        /// </summary>
        SINGLE_BYTE_DATA = 9,

    }

    /// <summary>
    /// Controle bit definition for ADC
    /// </summary>
    public enum ADCDataControl
    {
        /// <summary>
        /// Reserved is 1 while End is 0, so End is this enum's default value.
        /// </summary>
        Reserved = 0x01,
        End = 0x00,
        Auth = 0x02,
        Rst = 0x05,
        /// <summary>
        /// Prop is 0x10, that is 16.
        /// </summary>
        Prop = 0x10,
        /// <summary>
        /// None (0xFF) is the largest member that fits in a byte. The extension members after it
        /// start at 0x100, so (byte)securityKeyhandshake wraps to 0, the same byte as End.
        /// </summary>
        None = 0xff
        , securityKeyhandshake = 0x100
        , securityKey = 0x101
        , security31 = 0x102
        , NONEandBusy = 0x8
        , others = 0x103
        , IDSequence = 0x7
        , MFR = 0x6
        , PROPRIETARY_MIN = 0x4
        , PROPRIETARY_MAX = 0x3
        , NONEandReady = 0x109
        , ADT_Data_Only = 0x10a
        , ADC_PTx_Response = 0x10b
        , Management = 0x10c
        , ADC_Response = 0x10d
        , unknown = 0x10e
        , eDataControl_Vrect = 0x10f
        , ADT = 0x110
        , Decode_Authentication = 0x111
        , noApplication = 0x112
        , FOD = 0x113
        , Propritary = 0x114
    }

    /// <summary>
    /// This enum is internal, so it is visible only within this assembly, unlike the three waveform
    /// enums below. Its values 0 to 6 line up with the data-type enum that follows, so a numeric
    /// cast keeps the matching position.
    /// </summary>
    internal enum AgilentBufferType
    {
        /// <summary>
        /// UnKnown is 0 and therefore the default of this type.
        /// </summary>
        UnKnown = 0,

        Normal_32_Bit = 1,

        Maximum_Float_Data = 2,

        Minimum_Float_Data = 3,

        Time_Float_Data = 4,

        Counts_32_Bit_Float_Data = 5,

        /// <summary>
        /// Digital_UnSigned_8_Bit is 6, the same number as DATA_LOGIC in the data-type enum.
        /// </summary>
        Digital_UnSigned_8_Bit = 6,
    }

    /// <summary>
    /// Uses the same numbers 0 to 6 as the buffer-type enum above. For example, Normal_32_Bit and
    /// DATA_NORMAL are both 1, and Counts_32_Bit_Float_Data and DATA_COUNTS are both 5.
    /// </summary>
    public enum AgilentDataType
    {
        DATA_UNKNOWN = 0,

        DATA_NORMAL = 1,

        DATA_MAX = 2,

        DATA_MIN = 3,

        DATA_TIME = 4,

        DATA_COUNTS = 5,

        DATA_LOGIC = 6,
    }

    /// <summary>
    /// UNKNOWN is 0, and the six named kinds take 1 to 6, so an unset value reads as UNKNOWN.
    /// </summary>
    public enum AgilentWavefromType
    {
        UNKNOWN = 0,

        NORMAL = 1,

        PEAK_DETECT = 2,

        AVERAGE = 3,

        HORZ_HISTOGRAM = 4,

        VERT_HISTOGRAM = 5,

        LOGIC = 6,
    }

    /// <summary>
    /// Units run from 0 to 5, with UNKNOWN at 0 as the default.
    /// </summary>
    public enum AgilentWfmUnits
    {
        UNKNOWN = 0,

        VOLT = 1,

        SECOND = 2,

        CONSTANT = 3,

        AMP = 4,

        DECIBEL = 5,
    }

    /// <summary>
    /// In the ASN.1 identifier octet, the class occupies the top two bits: UNIVERSAL 0x00,
    /// APPLICATION 0x40, CONTEXT_SPECIFIC 0x80 and PRIVATE 0xC0. The byte underlying type lets
    /// these values combine directly with tag bytes.
    /// </summary>
    public enum Asn1Class: byte
    {
        UNIVERSAL        = 0x00,
        /// <summary>
        /// CONSTRUCTED (0x20) is the constructed/primitive bit rather than a class. It is ORed onto
        /// a class, so CONTEXT_SPECIFIC | CONSTRUCTED gives 0xA0.
        /// </summary>
        CONSTRUCTED      = 0x20,
        APPLICATION      = 0x40,
        CONTEXT_SPECIFIC = 0x80,
        /// <summary>
        /// PRIVATE sets both class bits, so masking an identifier byte with 0xC0 always yields one
        /// of the four class values in this enum.
        /// </summary>
        PRIVATE          = 0xc0
    }

    /// <summary>
    /// The first block holds single-byte codes up to PROP (0xFF); the later members start above the
    /// byte range. Several of those later members are aliases defined by name, some of them forward
    /// references. For example, ChallengeResp = Challenge_Resp resolves to 0x104.
    /// </summary>
    public enum AuthenticationMsgType{
        Reserved               = 0x00,
        DIGESTS                = 0x01,
        CERTIFICATE            = 0x02,
        CHALLENGE_AUTH         = 0x03,
        /// <summary>
        /// ERROR is 7 and GET_DIGESTS is 9, leaving 0x04 to 0x06 and 0x08 without a name in this
        /// block.
        /// </summary>
        ERROR                  = 0x07,
        GET_DIGESTS            = 0x09,
        GET_CERTIFICATE        = 0x0a,
        CHALLENGE              = 0x0b,
        /// <summary>
        /// KEY_REQUEST to VERIFY_RESPONSE occupy 0xF1 to 0xF4 consecutively.
        /// </summary>
        KEY_REQUEST            = 0xf1,
        KEY_RESPONSE           = 0xf2,
        VERIFY_REQUEST         = 0xf3,
        VERIFY_RESPONSE        = 0xf4,
        /// <summary>
        /// PROP (0xFF) is the largest value that fits in a byte.
        /// </summary>
        PROP                   = 0xff,
        /// <summary>
        /// NONE is 0xFF + 0x01 = 0x100, the first value above the byte range. A cast to byte
        /// therefore wraps it to 0x00, the same byte as Reserved.
        /// </summary>
        NONE                   = 0xff + 0x01
        , start = 0x101
        , Default_Comms = 0x109
        , QCPE_CERTIFICATE_SEQUENCE = 0x10d
        , CERT_Response = 0x115
        , CertificateList = 0x112
        , ChallengeResp = Challenge_Resp
        , Pass_Fop_Msg = 0x107
        , Fail_Fop_Msg = 0x108
        , QCPE_CHALLENGE_SEQUENCE = 0x10e
        , CHALLENGE_RESPONSE = ChallengeResponseMsg
        , V1mAuthenticationChallenge = 0x110
        , GetCert = 0x102
        , CertMsg = Cert
        , Challenge_response = ChallengeResponseMsg
        , Challenge_Response_with_challenge_first = 0x116
        , GET_DIGESTS_9 = 0x165
        , AC7Challenge = 0x12a
        , LF_Msg = 0x12c
        , Authentication_Init_Request = 0x161
        , CertificateResponseMsg = 0x111
        , LowPowerMode = 0x12d
        , GET_DIG_DATA = 0x12e
        , Challenge_Resp = 0x104
        , Challenge_Auth_Res = 0x11f
        , Challenge_Response_with_open_flow = 0x114
        , CertificateResponse = CertificateResponseMsg
        , Challenge_Auth_Response = 0x170
        , Get_Result = 0x177
        , GET_CERTIFICATE_Request = Get_Certificate_Request
        , Cert_Resp = 0x16a
        , Ping_Req = 0x11c
        , Digest = 0x106
        , Message_242 = 0x143
        , Authentication_PING_Requested = 0x178
        , ERROR_Response = 0x139
        , CERTIFICATE_RESPONSE = CertificateResponseMsg
        , Get_Digest_Request = 0x120
        , iInitAuthenticationRequestPRU = 0x153
        , GetDigestsMsgs = 0x126
        , CHALLENGE_AUTH_RESP = 0x172
        , Authentication_Completion_Request = 0x162
        , AUTH_DATA_RESP = 0x180
        , NoKey = 0x10b
        , Auth_Key_Response = 0x184
        , AC5Challenge = 0x129
        , SET_DIGEST = 0x125
        , SNDN_AUTH_CHALLENGE = 0x15c
        , _0x002__RESPONSE = 0x14b
        , GET_CERT = GetCert
        , GET_DIGEST = 0x117
        , Cert = 0x105
        , PowerControlHold_Off = 0x12b
        , Final_Request = 0x181
        , DIGEST = Digest
        , CERTIFICATES = 0x132
        , RESP_ERROR = 0x136
        , AUTH_ERROR = 0x14e
        , CertificateSignature = 0x128
        , CertificateSubsetResponse = 0x141
        , Result = 0x176
        , GotHash = 0x13b
        , CertificateChainMessage = 0x158
        , Authentication_PING_REQUEST = Ping_Req
        , Get_Digest = GET_DIGEST
        , ADC_Request = 0x10a
        , Send_Challenge = 0x175
        , QCPE_CHALLENGE_AUTH_SEQUENCE = 0x10f
        , Ping_Res = 0x11b
        , AUTH_DATA = 0x17f
        , AUTH_ACQ = 0x17d
        , GetCertificateMsgs = 0x122
        , REG_CHALLENGE = 0x13a
        , CRT = 0x16d
        , CDMsgCertRead = 0x151
        , _0x40__GET_CERTIFICATE = 0x149
        , AUTH_GET_CERTIFICATE = 0x14f
        , Challenge_Req = 0x11e
        , Get_Certificate_Request = 0x118
        , CertificateStrings = 0x14d
        , AUTH_GET_CERT_RESP = 0x150
        , MSG_MESSAGE_ACK = 0x134
        , REQ_GET_DIGESTS = 0x137
        , Capabilities = 0x171
        , Certificate_Auth = 0x15e
        , Error_RS = 0x147
        , Get_Certificate_command = 0x15b
        , CertificateMessage = 0x13d
        , REQ_GET_CERTIFICATE = 0x135
        , _0x011__CHALLENGE = 0x148
        , AUTH_RESP_MSG2 = 0x15a
        , QCPE_GET_CERTIFICATE_SEQUENCE = 0x10c
        , CERTIFICATE_CHAIN = 0x16b
        , DIGESTS_11 = 0x164
        , Challenge_Auth_Responses = 0x163
        , CertificationResp_0 = 0x16c
        , GET_DIGEST_Request = Get_Digest_Request
        , DIGESTS_REQ = 0x145
        , Auth_Req = 0x11a
        , AUTH_CHALLENGE = 0x144
        , DigestsResponseMsg = 0x127
        , AUTH_ACQ_RESP = 0x17e
        , GetCertDigest = 0x103
        , Challenge_Auth_Response_NRG = 0x16f
        , SET_CERTIFICATE_CTL = 0x173
        , CHALLENGE_7 = 0x169
        , CERTIFICATE_GET = 0x156
        , FinalAuthRequest = 0x186
        , CTL = 0x174
        , GetChallengeMsgs = 0x123
        , qiDigestsResponse = 0x160
        , Key_Resp_Quavilor_PPDE_2_0 = 0x188
        , MSG_CERTIFICATES = CERTIFICATES
        , DIG_DATA = 0x12f
        , CHALLENGE_RESPONSE_12 = 0x168
        , CHALLENGE_Request = Challenge_Req
        , AuthenticationResponse = 0x142
        , CertificateSubset = 0x140
        , Auth_Key_Request = 0x183
        , Certificate_Res = 0x11d
        , qiDigestRequest = 0x15f
        , AuthMsg_Cert_1266 = 0x17b
        , SEND_CERTIFICATE = 0x133
        , SNDN_AUTH_CERTIFICATE = 0x159
        , CERTIFICATES_RESP = 0x146
        , CertificateLength = 0x13e
        , ContentDownload = 0x17c
        , GET_DIGCERT_RESPONSE = 0x138
        , ChallengeResponseMsg = 0x124
        , _0x007__ERROR = 0x14a
        , DIGEST_GET = 0x157
        , Auth_Final_Authentication_Request = 0x185
        , iChlRsp = 0x155
        , DeviceCertificate = 0x189
        , Capabilities_Response = 0x16e
        , Authentication_PING = 0x17a
        , FinalAuthResponse = 0x187
        , iPRUDigest = 0x154
        , PKCERT = 0x131
        , CERT_CHAIN = 0x113
        , GET_CERTIFICATES_8 = 0x167
        , CertificateLengthResponse = 0x13f
        , Certificate_Response = CertificateResponseMsg
        , Authsig = 0x121
        , CertificateChain = CERTIFICATE_CHAIN
        , SNDN_AUTH_CHALLENGE_ERROR = 0x15d
        , CERTIFICATES_10 = 0x166
        , iChlRspAuth = 0x152
        , PRODUCT_UNIT_CERTIFICATE = 0x14c
        , Final_Response = 0x182
        , Authentication_PING_Response = 0x179
        , Challenge_EQ0 = 0x119
        , GET_PKCERT = 0x130
        , AUTH_MSG_INVALID = 0x13c
    }

    /// <summary>
    /// There is no member with value 0, so default(Auth_Status) is an unnamed value. PASS (0xC) has
    /// the aliases AUTH_SUCCESS, Success, Pass and AuthSuccess, and Fail (0xD) has FAILURE and
    /// Failed, so ToString on those values may return any of these names.
    /// </summary>
    public enum Auth_Status {
        /// <summary>
        /// Valid (1) is a different value from Validated (9), OKPASS (0xB),
        /// Authentication_Successful (0xE) and Authentiation_Passed (0x11). A check for PASS or
        /// Valid does not match any of the others.
        /// </summary>
        Valid = 0x01,
        Not_Valid = 0x02,
        ChainLinkingError = 0x03,
        /// <summary>
        /// Null is an ordinary value, 4, and has nothing to do with a null reference.
        /// </summary>
        Null = 0x04
        , In_Cache_HashMatch = 0x5
        , In_Cache_HashNotMatch = 0x6
        , None_In_Cache = 0x7
        , AUTH_SIGNATURE_VERIFICATION_ERROR = 0x8
        , Validated = 0x9
        , Happened = 0xa
        , OKPASS = 0xb
        , PASS = 0xc
        , AUTH_SUCCESS = PASS
        , Success = PASS
        , Pass = PASS
        , AuthSuccess = PASS
        , Fail = 0xd
        , FAILURE = Fail
        , Failed = Fail
        , Authentication_Successful = 0xe
        , Error = 0xf
        , STATUS_INVALID_CERT = 0x10
        , Authentiation_Passed = 0x11
        , AuthYES_Signature = 0x12
    }

    /// <summary>
    /// Values start at 1, so there is no zero member. 3 to 6 and 8 to 9 are unnamed; from Null
    /// (0x0B) the numbering continues without gaps up to 0x21.
    /// </summary>
    public enum Auth_Pkt_Type {
        Certificate_Chain       = 0x01,
        Challenge_Auth          = 0x02,
        Digest                  = 0x07,
        Verify_Signature        = 0x0a,
        /// <summary>
        /// After Null, each appended member takes the next number, from Start (0xC) to
        /// ChalResp_Sign (0x21). A new member inserted among them would need its own free value.
        /// </summary>
        Null                    = 0x0b
        , Start = 0xc
        , end = 0xd
        , Resp = 0xe
        , req = 0xf
        , Tx_Challenge_Response = 0x10
        , ChallengeRes = 0x11
        , CHALLNG_AUTHSIG = 0x12
        , _128 = 0x13
        , Signature = 0x14
        , Cert_chlg_Rsp = 0x15
        , DisplaySignature = 0x16
        , FWAUTH_GEN_AUTH_STATUS = 0x17
        , CERT_CHAIN = 0x18
        , Challenge_Auth_Response = 0x19
        , ChallangeFirst_AUTH = 0x1a
        , ChallengeResp = 0x1b
        , AUTH_DATA_RESPONSE = 0x1c
        , Request_PwrTransferCap = 0x1d
        , DERans = 0x1e
        , Signatute = 0x1f
        , AuthResponse = 0x20
        , ChalResp_Sign = 0x21
    }

    /// <summary>
    /// NO_LOCK is 0, so it is the default for an unset field, and Shared is 1.
    /// </summary>
    public enum AccessMode
    {
        NO_LOCK    = 0x00
        , Shared = 0x1
    }

    /// <summary>
    /// _710nF is 0 and is the default. The leading underscores are needed because a C# identifier
    /// cannot start with a digit.
    /// </summary>
    public enum CRx_Status
    {
        _710nF = 0,
        _174nF = 1
    }
}//namespace AppFrameWork
