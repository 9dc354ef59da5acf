namespace AppFrameWork
{
    /// <summary>
    /// Connection state of the C3 hardware.
    /// </summary>
    public enum C3HWConnStatus
    {
        Connected,
        Not_Connected
        , CONNECTED = Connected
        , NotConnected = Not_Connected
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
        /// Carries the same SRQ short form and description as the codes above; only the value
        /// differs.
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
        /// The member names are compared as text with HWType through ParseEnumFromDB, so renaming
        /// one breaks the hardware lookup.
        /// </summary>
        C3_TPR,
        C3_TPT,
        MPP_TPR,
        MPP_TPT,
        Calibration_TPR,
        Calibration_TPT,
        /// <summary>
        /// NONE comes last, so it is not the default (0) value. A zero-initialised AppModule is
        /// C3_TPR.
        /// </summary>
        NONE,
        None = NONE,
        mpptpt = MPP_TPT,
        MPP = 7,
        mpp = MPP,
        AOP_C3_TPR = 8,
        DLR2 = 9,
        TX = 10,
        tuning = 11,
        TPT = 12,
        tpt = TPT,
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
        QIMPP = 71,
        MPPQI = 72,
        TPP = 73,
        MPP_Plug = 74,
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
        BPP = 134,
        EPP = 135,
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
        SETTINGS = 154,
    }

    /// <summary>
    /// None = 0 makes a default-initialised value mean that no mode is running.
    /// </summary>
    public enum AppRunningMode
    {
        None = 0,
        TestCaseMode = 1,
        TestCase = TestCaseMode,
        ExerciserMode = 2,
        Exerciser = ExerciserMode,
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
        /// The underlying type is long because several members below do not fit in an int.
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
        /// These values share one enum with the EPT codes above, so a new member must not reuse any
        /// existing value, or the two names become aliases.
        /// </summary>
        ADC        = 0x00000025,
        ADC_END    = 0x00002000,
        ADC_AUTH   = 0x00201020,
        ADC_Auth = ADC_AUTH,
        ADC_RST    = 0x00202800,
        ADC_PROP   = 0x00002510,
        CHS        = 0x00000005,
        GRQ        = 0x00000007,
        SRQ        = 0x20,
        FOD        = 0x22,
        WPID_HI    = 0x54,
        WPID_LO    = 0x55,
        XID        = 0x81,
        PROP_8     = 0x84,
        PROP_12    = 0xA4,
        PROP_16    = 0xC4,
        PROP_20    = 0xE2,
        Reserved1  = 0xE4,
        RESERVED = Reserved1,
        Reserved2  = 0xE5,
        Reserved3  = 0xE6,
        Reserved4  = 0xE7,
        Reserved5  = 0xE8,
        RP         = 0x00000031,
        RP1 = RP,
        ADT_1e     = 0x00000016,
        DSR        = 0x00000015,
        // C3 specific
        Illegal_CE = 0x364,
        Illegal_RP8 = 0x463,
        Illegal_CHS = 0x552,
        Illegal_PCH = 0x60A,
        Illegal_GRQ_CAP = 0x731,
        Illegal_SRQ_GP = 0x20010C,
        Illegal_NEGO = 0x900,
        ILLEGAL_NEGO_PKT = Illegal_NEGO,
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
        Illegal_ADT_4e = 301222618760L,
        Illegal_ADT_4o = 305231254903L,
        Illegal_ADT_5e = 94705176447010L,
        Illegal_ADT_5o = 95731387299737L,
        Illegal_ADT_6e = 28748124797805124L,
        Illegal_ADT_6o = 29010834776103185L,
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
        WPID_hi_Illegal_Packet = Illegal_WPID_HI,
        Illegal_WPID_LO = 93611205153734L,
        WPID_lo_Illegal_Packet = Illegal_WPID_LO,
        Illegal_CFG_BP = 89103391532032L,
        Illegal_ID = 8147857310771983172L
        , TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_003 = 0x0
        , TEST_PTX_CPX_POW_S11_DTL_026 = 0x7811223344556678
        , TEST_PTX_CPX_POW_S11_DTL_027 = 0x7811223344556679
        , DSR_Optional_fld_0xFF = 0x781122334455667a
        , Zero_Reserved_Fld = 0x781122334455667b
        , GenericPayload_Scenario1 = 0x781122334455667c
        , _0X00000016 = 0x781122334455667d
        , _0X00000015 = 0x781122334455667e
        , _0X00000900 = 0x781122334455667f
        , EPT_Control_oc = 0x7811223344556680
        , EPT_Control_bf = 0x7811223344556681
        , EPT_Control_nr = 0x7811223344556682
        , Proprietary20 = 0x7811223344556683
        , CANCEL_FEATURE = 0x7811223344556684
        , EPT_PWR_SUBCODE_00 = 0x7811223344556685
        , CAPABILITIES_FEATURE = 0x7811223344556686
        , IF_FEATURE = 0x7811223344556687
        , OT_FEATURE = 0x7811223344556688
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_005 = 0x7811223344556689
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_006 = 0x781122334455668a
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_007 = 0x781122334455668b
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_008 = 0x781122334455668c
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_009 = 0x781122334455668d
        , QITC_TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_010 = 0x781122334455668e
        , Verify_Power_Control_Hold_off_PCH_rev_1_5 = 0x781122334455668f
        , Verify_General_Request_GRQ_Added_rev_1_6 = 0x7811223344556690
        , Verify_Negotiation_NEGO_packet_rev_1_6 = 0x7811223344556691
        , Verify_Data_Stream_Response_DSR_packet_rev_1_6 = 0x7811223344556692
        , TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_027 = 0x7811223344556693
        , TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_028 = 0x7811223344556694
        , TestCase_XID_8_1_2 = 0x7811223344556695
        , TestCase_PPP_8_1_2 = 0x7811223344556696
        , TestCase_PR_P_12_8_1_2 = 0x7811223344556697
        , TestCase_PR_P_16_8_1_2 = 0x7811223344556698
        , FODrp19cpx_ReceivedPowerPacket = 0x7811223344556699
        , FODrp19cpx_ChargeCompletePacket = 0x781122334455669a
        , FODrp19cpx_Reason_MaxPowerPacketReceived = 0x781122334455669b
        , FODrp19cpx_Reason_PowerTransferContractSpecificLimitReached = 0x781122334455669c
        , AV_9_1_28 = 0x781122334455669d
        , EPTflags = 0x781122334455669e
        , Unsolicited_Srr_Rpr = 0x781122334455669f
        , TD_8_2_12_IllTP_8 = 0x78112233445566a0
        , TD_8_2_12_IllTP_9 = 0x78112233445566a1
        , TD_8_2_12_IllTP_10 = 0x78112233445566a2
        , WideBand120K = 0x78112233445566a3
        , PTx_T_term_nPRU_Rqst_Lx_0x139 = 0x78112233445566a4
        , PartnerResource = 0x78112233445566a5
        , ILL_PWR_Control_1e = 0x78112233445566a6
        , ILL_Data_DSR_Poll = 0x78112233445566a7
        , ILLPacket = 0x78112233445566a8
        , CPX_T_terminate = 0x78112233445566a9
        , CFG_PTx_Legal = 0x78112233445566aa
        , CPX_MultiplePingsAfter = 0x78112233445566ab
        , CPX_NoOtherPrimary = 0x78112233445566ac
        , CFG_PTx_Illegal_1 = 0x78112233445566ad
        , CPX_GenericReq = 0x78112233445566ae
        , CPX_GenericRes = 0x78112233445566af
        , CFG_PTx_Illegal_2 = 0x78112233445566b0
        , Test_PTx_Configuration_S5_Illegal3_in_InPowerTransfer = 0x78112233445566b1
        , Test_PTx_Configuration_S5_Illegal_in_InPowerTransfer = Test_PTx_Configuration_S5_Illegal3_in_InPowerTransfer
        , Test_PTx_Configuration_S5_Illegal2_in_InPowerTransfer = 0x78112233445566b2
        , Input_Power_Event_Type = 0x78112233445566b3
        , TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_025 = 0x78112233445566b4
        , PTx_DIC_Not_Mgnd_Frq_Point_0x125 = 0x78112233445566b5
        , Control_error_packets_received_from_QP_power_phase = 0x78112233445566b6
        , InvalidSignalStrengthPackets = 0x78112233445566b7
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_003 = 0x78112233445566b8
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_004 = 0x78112233445566b9
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_005 = 0x78112233445566ba
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_006 = 0x78112233445566bb
        , ILL_10 = 0x78112233445566bc
        , ILL_4_11_12_13_24 = 0x78112233445566bd
        , ILL_8_VC2 = 0x78112233445566be
        , ILL_4_11_12_13_24_VC2 = 0x78112233445566bf
        , ILL_15 = 0x78112233445566c0
        , ILL_5_16_24_25_RFU = 0x78112233445566c1
        , Silln_ReservDataCapability_DummySSPPP00003e00 = 0x78112233445566c2
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_028 = 0x78112233445566c3
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_029 = 0x78112233445566c4
        , TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_030 = 0x78112233445566c5
        , Ill_Pkts_XID_2 = 0x78112233445566c6
        , Ill_Pkts_PropTx_8 = 0x78112233445566c7
        , Ill_Pkts_XID_60 = 0x78112233445566c8
        , PRx_Reserved196 = 0x78112233445566c9
        , PRx_Reserved226 = 0x78112233445566ca
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_002 = 0x78112233445566cb
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_003 = 0x78112233445566cc
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_004 = 0x78112233445566cd
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_005 = 0x78112233445566ce
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_006 = 0x78112233445566cf
        , TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_007 = 0x78112233445566d0
        , ILLEGAL_N_PACKETS = 0x78112233445566d1
        , HV_A23_ADC_54_55_56_57 = 0x78112233445566d2
        , Ext_Less_than_2 = 0x78112233445566d3
        , PTX_CPX_CFG_S03_ILL_028 = 0x78112233445566d4
        , WPID_HiWord_Test = 0x78112233445566d5
        , WPID_LoWord_Test = 0x78112233445566d6
        , TESTCFG03XID001_FLAGBYTE = 0x78112233445566d7
        , TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_002 = 0x78112233445566d8
        , TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_004 = 0x78112233445566d9
        , CPX_ILL_PACKET_FORMAT_5 = 0x78112233445566da
        , CPX_ILL_PACKET_FORMAT_6 = 0x78112233445566db
        , CPX_ILL_PACKET_FORMAT_7 = 0x78112233445566dc
        , CPX_ILL_PACKET_FORMAT_8 = 0x78112233445566dd
        , SRQErr_Transmit_error = 0x78112233445566de
        , QiFODError = 0x78112233445566df
        , BSUT_Sends_ADC_Transmit_Error = 0x78112233445566e0
        , eILL_Received_power_16012 = 0x78112233445566e1
        , TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_021 = 0x78112233445566e2
        , TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_022 = 0x78112233445566e3
        , ExtendedIdentification_CFG = 0x78112233445566e4
        , TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001 = 0x78112233445566e5
        , TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_002 = 0x78112233445566e6
        , WPID_TxParameters = 0x78112233445566e7
        , Guraranteed_power_srqgp = 0x78112233445566e8
        , CPX_NEG_S08_GPX_002 = 0x78112233445566e9
        , SpecificRequest = 0x78112233445566ea
        , SPECIFIC_REQUEST = SpecificRequest
        , uspecific = 0x78112233445566eb
        , uWPIDdata = 0x78112233445566ec
        , WPID_lo_filter_ID_Skipping = 0x78112233445566ed
        , CPX_NEG_S08_WID_005 = 0x78112233445566ee
        , CPX_NEG_S08_WID_006 = 0x78112233445566ef
        , AddTestcase_Decode_GRQnull_TPX_PTX = 0x78112233445566f0
        , DataModifier = 0x78112233445566f1
        , EnableSLPT = 0x78112233445566f2
        , TAS_Qrect_N = 0x78112233445566f3
        , TAS_Vrect_Max_W = 0x78112233445566f4
        , TESTCASES_TD8_3_3_PTX_S07_EPT_2_1_9 = 0x78112233445566f5
        , TESTCASES_TD8_3_3_PTX_S07_EPT_2_1_10 = 0x78112233445566f6
        , TESTCASES_TD8_3_3_PTX_S07_EPT_2_1_11 = 0x78112233445566f7
        , TAS_Rs = 0x78112233445566f8
        , BSH_negotiation_illegal_values = 0x78112233445566f9
        , BCH_negotiation_illegal_values = 0x78112233445566fa
        , PowerControlReptecoil = 0x78112233445566fb
        , Illegal_FSI = 0x78112233445566fc
        , BPP_NEG_S7_ILL_015 = 0x78112233445566fd
        , payload_FOD_6 = 0x78112233445566fe
        , DeviceVRect_mv = 0x78112233445566ff
        , Add_Decode_SRQ_Reping_use = 0x7811223344556700
        , SRQ_rpr = 0x7811223344556701
        , Poll_1_min_0_5_GP = 0x7811223344556702
        , EI_TDebug_Srq_rpr = 0x7811223344556703
        , Vehicle_In_Reset_Level_Demonstration = 0x7811223344556704
        , EnumDecode = 0x7811223344556705
        , SRQPropflags = 0x7811223344556706
        , QI_VPT_SRQ_PROP_DATA = 0x7811223344556707
        , TEST_PTX_CPX_NEG_S07_SQX_015 = 0x7811223344556708
        , qi_TD_8_3_9_CPX_SQX_018 = 0x7811223344556709
        , SrqPropPktRequest = 0x781122334455670a
        , FodReqRfu = 0x781122334455670b
        , TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_034 = 0x781122334455670c
        , TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_035 = 0x781122334455670d
        , AttemptSpecificRequestRePingResponseOnBpp = 0x781122334455670e
        , MA_MPS_Present = 0x781122334455670f
        , TEST_PTX_CPX_POW_S13_RPX = 0x7811223344556710
        , ReplacementOfRPPacket_S13 = 0x7811223344556711
        , WPC_ADC_AUTH_COUNT = 0x7811223344556712
        , READ_BACK_END_PACKET = 0x7811223344556713
        , ADC_Authentication_ALERT_packet_001 = 0x7811223344556714
        , TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_004_L1 = 0x7811223344556715
        , TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_023 = 0x7811223344556716
        , SRC_0xFF19 = 0x7811223344556717
        , SRC_0xFF28 = 0x7811223344556718
        , TD_8_4_3_Specific_Command_32 = 0x7811223344556719
        , TD_8_4_3_Specific_Command_33 = 0x781122334455671a
        , PROP_FF_C4 = 0x781122334455671b
        , PROP_FF_E2 = 0x781122334455671c
        , DPING = 0x781122334455671d
        , READ_BACK_SINGLE_POWER_LIMIT = 0x781122334455671e
        , TEST_PTX_CPX_POW_SXF_EPT_002 = 0x781122334455671f
        , TEST_PTX_CPX_POW_SXF_EPT_003 = 0x7811223344556720
        , V_1_3_2_ENUM_EPT_OC = 0x7811223344556721
        , V_1_3_2_ENUM_EPT_BF = 0x7811223344556722
        , NO_PMU_BIT_SELECTED = 0x7811223344556723
        , ONLY_PMU_BIT_SELECTED = 0x7811223344556724
        , PTx_CPx_SC_EPT = 0x7811223344556725
        , PTx_CPx_SC_EPT_nr = 0x7811223344556726
        , PingFrequeny_H522KHZ = 0x7811223344556727
        , P = 0x7811223344556728
        , PRODUCT_TYPE_OTHER = 0x7811223344556729
        , TD_8_4_48_SRQ_2_SEQUENCE = 0x781122334455672a
        , _8_4_7_POWER_POINT_S11_REP_002 = 0x781122334455672b
        , TD_8_4_8_TEST_PTX_CPX_POW_S11_REP_003 = 0x781122334455672c
        , ePTxCxPwDemRpD0ResWaitTimeXmitAgain = 0x781122334455672d
        , UnknownForeignObjectRejectionData = 0x781122334455672e
        , BW526_100k_149k_C7 = 0x781122334455672f
        , NFCObjectProtectionCfg = 0x7811223344556730
        , EPT_PTx_NFC_RESERVED_CODE = 0x7811223344556731
        , TEST_PTX_CPX_POW_S11_OPT = 0x7811223344556732
        , TC1fFrequencyModulation = 0x7811223344556733
        , USER_FSK_SAMPLED = 0x7811223344556734
        , SendingRecievingFSK = 0x7811223344556735
        , Freq_of_Modulation = 0x7811223344556736
        , MP_2 = 0x7811223344556737
        , _Output20msFLastContractViolationDetected = 0x7811223344556738
        , FSK_Measurement_Configuration = 0x7811223344556739
        , DEVIATION_OF_F_OP = 0x781122334455673a
        , TX_COMM_MOD_Tc3_rpr_SRQ = 0x781122334455673b
        , TD_7255FrequencyModulation = 0x781122334455673c
        , TD_5_2_1 = 0x781122334455673d
        , eGetFSK = 0x781122334455673e
        , CalibMessageCategory = 0x781122334455673f
        , SRQ_FSK = 0x7811223344556740
        , PTx_MP_TC4c = 0x7811223344556741
        , S13_RP1_TD8_4_30 = 0x7811223344556742
        , SendUsingUPM = 0x7811223344556743
        , TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_001 = 0x7811223344556744
        , SRQFSKTestStart = 0x7811223344556745
        , FODFilterCheck = 0x7811223344556746
        , TD_8_4_42_TEST_PTX_CPX_POW_S15_TIM_001 = 0x7811223344556747
        , SS_Sensitivity = 0x7811223344556748
        , SRQ_Fsk_Supported = 0x7811223344556749
        , BLE = 0x781122334455674a
        , Force_FSK = 0x781122334455674b
        , NFCIP_1_Mode_Not_Configured_F1_F2_F3 = 0x781122334455674c
        , FSK = 0x781122334455674d
        , NONE = 0x781122334455674e
        , None = NONE
        , WPID_S07_14_4 = 0x781122334455674f
        , XID_REQUEST = 0x7811223344556750
        , PROPRIETARY_8_REQUEST = 0x7811223344556751
        , PROPRIETARY_12_REQUEST = 0x7811223344556752
        , PROPRIETARY_16_REQUEST = 0x7811223344556753
        , Proprietary_signal_strength = 0x7811223344556754
        , IllegalCFGPacketTermination_Enum = 0x7811223344556755
        , SignalStrIllegal = 0x7811223344556756
        , WT_CC_CV_Trans_SYNC_Denial = 0x7811223344556757
        , Protocol_Test = 0x7811223344556758
        , PTX_Missing_Certificate = 0x7811223344556759
        , Test_Function = 0x781122334455675a
        , ILLEGAL_ILLEGAL_GRQ_REQ_TO_TERMINATE_SESSIONS = 0x781122334455675b
        , ILLEGAL_ILLEGAL_NEGO_REQ_TO_TERMINATE_SESSIONS = 0x781122334455675c
        , ILLEGAL_ILLEGAL_DISPARITY_REQ_TO_TERMINATE_SESSIONS = 0x781122334455675d
        , CFGPh_InvalidrequestspecificReadrequestphaseIllegalPacket = 0x781122334455675e
        , PPGC = 0x781122334455675f
        , PPGD = 0x7811223344556760
        , S02_ILL_021 = 0x7811223344556761
        , QI_PTx_CPx_CFG_S02_ILL_028 = 0x7811223344556762
        , QI_PTx_CPx_CFG_S02_ILL_029 = 0x7811223344556763
        , QI_PTx_CPx_CFG_S02_ILL_030 = 0x7811223344556764
        , Unidentified_XID_subtest = 0x7811223344556765
        , Proprietary_8_subtest = 0x7811223344556766
        , Proprietary_12_subtest = 0x7811223344556767
        , TEST_PTX_CPX_CFG_S03_ILL_006 = 0x7811223344556768
        , TEST_PTX_CPX_CFG_S03_ILL_007 = 0x7811223344556769
        , TEST_PTX_CPX_CFG_S03_ILL_008 = 0x781122334455676a
        , PTX_CPX_CFG_S03_ILL_009 = 0x781122334455676b
        , TEST_PTX_CPX_CFG_S03_ILL_3 = 0x781122334455676c
        , ILLEGAL_PACKETS_CONFIGURATION_PHASE_1341 = 0x781122334455676d
        , ILLEGAL_PACKETS_CONFIGURATION_PHASE_1342 = 0x781122334455676e
        , TEST_PTX_CPX_CFG_S03_ILL_021 = 0x781122334455676f
        , ILL_TA_28_CFG = 0x7811223344556770
        , ILL_TA_29_IDHi = 0x7811223344556771
        , TEST_PTX_CPX_CFG_S03_ILL_030 = 0x7811223344556772
        , XID_SENT = 0x7811223344556773
        , CE_SENT = 0x7811223344556774
        , KSEND = 0x7811223344556775
        , EPT = 0x7811223344556776
        , BPP_S08_ILL_Super = 0x7811223344556777
        , BPP_S07_ILL_Super = 0x7811223344556778
        , CFG_S04_ILL_004 = 0x7811223344556779
        , CFG_S04_ILL_005 = 0x781122334455677a
        , CFG_S04_ILL_006 = 0x781122334455677b
        , CFG_S04_ILL_007 = 0x781122334455677c
        , DSR_PAYLOAD_FF = 0x781122334455677d
        , SRQ_GP_REQUEST = 0x781122334455677e
        , _2_7_4_11_1 = 0x781122334455677f
        , _2_7_4_12 = 0x7811223344556780
        , WPID_reserved_hi = 0x7811223344556781
        , WPID_reserved_lo = 0x7811223344556782
        , Power_XID_AdHocMode = 0x7811223344556783
        , IllegalPkt_ConfigPhase = 0x7811223344556784
        , GRQ_0x1F_attach = 0x7811223344556785
        , SRQ_0x20_attach = 0x7811223344556786
        , FOD_0x22_attach = 0x7811223344556787
        , WPID_HI_Message_Timing_V_1_3_3 = 0x7811223344556788
        , WPID_LO_Message_Timing_V_1_3_3 = 0x7811223344556789
        , Wireless_Power_Mode = 0x781122334455678a
        , BSUT_ALLOW_ILLEGAL_PACKETS = 0x781122334455678b
        , Adt_ADCDataPkt = 0x781122334455678c
        , ADT_1eDataPkt_Invalid = 0x781122334455678d
        , DSR_PollingPkt = 0x781122334455678e
        , SRQgpPktENa = 0x781122334455678f
        , FODProtPktENa = 0x7811223344556790
        , WPIDPktENa = 0x7811223344556791
        , TEST_PTX_CPX_CFG_S05_ILL_021 = 0x7811223344556792
        , TEST_PTX_CPX_CFG_S05_ILL_022 = 0x7811223344556793
        , BCID_SIZE_REQUEST_TLV = 0x7811223344556794
        , BCID_VERIFY_CORRECT_FC_REQTEST = 0x7811223344556795
        , ILLEGAL_ADT_AFTER_CFG021 = 0x7811223344556796
        , ILLEGAL_DSR_AFTER_CFG021 = 0x7811223344556797
        , ILLEGAL_CFG021_AFTER_CFG021 = 0x7811223344556798
        , Data_Packet_Transmission_Abnormalites_Illegal_Packets_C3 = 0x7811223344556799
        , Data_Packet_Transmission_Abnormalites_Illegal_Packets_SRQ = 0x781122334455679a
        , Data_Packet_Transmission_Abnormalites_Illegal_Packets_GRQ = 0x781122334455679b
        , QI_PROP_DATA = 0x781122334455679c
        , QI_FOREIGN_OBJECT_PRESENT = 0x781122334455679d
        , PTX_CPX_NEG_S07_EPT_CODE_002 = 0x781122334455679e
        , PTX_CPX_NEG_S07_EPT_CODE_003 = 0x781122334455679f
        , PTX_CPX_NEG_S07_EPT_CODE_004 = 0x78112233445567a0
        , Illegal_EPT_Error_Code__Reserved_for_Future_Purpose = 0x78112233445567a1
        , Illegal_EPT_Error_Code__Over_Current = 0x78112233445567a2
        , Illegal_EPT_Error_Code__BI_Error_under_test_5VCC5W = 0x78112233445567a3
        , TPR_PRx_CPx_SECTION07_EPT_08 = 0x78112233445567a4
        , TPR_PRx_CPx_SECTION07_EPT_09 = 0x78112233445567a5
        , TPR_PRx_CPx_SECTION07_EPT_010 = 0x78112233445567a6
        , EPT_REP_PCKT = 0x78112233445567a7
        , EPT_NFC_PCKT = 0x78112233445567a8
        , Voltage_Droop = 0x78112233445567a9
        , SS2_illegal = 0x78112233445567aa
        , TEST_PTX_CPX_NEG_S07_ILL_002 = 0x78112233445567ab
        , TEST_PTX_CPX_NEG_S07_ILL_003 = 0x78112233445567ac
        , NEGO_after_SRQ = 0x78112233445567ad
        , Send_Illegl_DataStreamResponseinNE = 0x78112233445567ae
        , Test_PTx_Neg_S07_ILL_008 = 0x78112233445567af
        , Neg_Phase_S7_ILL_015 = 0x78112233445567b0
        , TEST_PTX_CPX_NEG_S07_RES_001 = 0x78112233445567b1
        , FOD_Power3_POINT3 = 0x78112233445567b2
        , LOWEST_FREQ = 0x78112233445567b3
        , RPR_AdvancedFODPower_GC2_Alignment_As_2 = 0x78112233445567b4
        , RP_S7SQX3 = 0x78112233445567b5
        , RP_S7SQX4 = 0x78112233445567b6
        , RP_S7SQX5 = 0x78112233445567b7
        , RUN_TC_USING_SRQ_PROP = 0x78112233445567b8
        , Specific_Request___Prop = 0x78112233445567b9
        , NEG_Spec_specific_Header_fields = 0x78112233445567ba
        , D063TriggeringSdSRQData = 0x78112233445567bb
        , corrupt_FOx = 0x78112233445567bc
        , CX_NEG_WPID_HI_bi_illegal_reserved = 0x78112233445567bd
        , PRC_VAL_ATN_SRQ = 0x78112233445567be
        , PT_ENERGY_MSG_PRIORITY = 0x78112233445567bf
        , TEST_PC_TX_SRQ_S08_RCS_3_3_1 = 0x78112233445567c0
        , CriteriaforPositionReport = 0x78112233445567c1
        , RPP_SRQRP = 0x78112233445567c2
        , WPID_HI_PKT_TEST_NEG = 0x78112233445567c3
        , WPID_LO_PKT_TEST_NEG = 0x78112233445567c4
        , Negotiation_WPID_hi_lo_Req_Ack = 0x78112233445567c5
        , Negotiation_WPID_hi_Req_Ack = 0x78112233445567c6
        , TestingGRQdataheldinNULL = 0x78112233445567c7
        , GRQMessageData = 0x78112233445567c8
        , Tester_Sends_Legacy_Alert_Packets = 0x78112233445567c9
        , Extended_Power_Transfer = 0x78112233445567ca
        , SRQ_Prop_1 = 0x78112233445567cb
        , TEST_PTX_CPX_PNG_S01_ILL_002 = 0x78112233445567cc
        , TEST_PTX_CPX_PNG_S01_ILL_003 = 0x78112233445567cd
        , TEST_PTX_CPX_PNG_S01_ILL_004 = 0x78112233445567ce
        , TEST_PTX_CPX_PNG_S01_ILL_005 = 0x78112233445567cf
        , TEST_PTX_CPX_PNG_S01_ILL_006 = 0x78112233445567d0
        , TEST_PTX_CPX_PNG_S01_ILL_007 = 0x78112233445567d1
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_001 = 0x78112233445567d2
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_002 = 0x78112233445567d3
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_003 = 0x78112233445567d4
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_004 = 0x78112233445567d5
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_005 = 0x78112233445567d6
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_006 = 0x78112233445567d7
        , AdditionalTestcasesEnum_V_1_3_TEST_PTX_CPX_PNG_S01_EPT_013 = 0x78112233445567d8
        , CPX_Payld_SRQ = 0x78112233445567d9
        , CPX_Payld_FOD = 0x78112233445567da
        , CPX_Payld_ADC = 0x78112233445567db
        , TPC_CFG_CLASS_5 = 0x78112233445567dc
        , TPC_CFG_CLASS_26 = 0x78112233445567dd
        , TPC_PMC_WPID_LO = 0x78112233445567de
        , ID_PACKET_MANDATORY = 0x78112233445567df
        , AdditionalTPRQuickEPT = 0x78112233445567e0
        , CPX_POW_SXF_EPT_002 = 0x78112233445567e1
        , CPX_POW_SXF_EPT_003 = 0x78112233445567e2
        , PTx_XPT_ID = 0x78112233445567e3
        , TEST_PTX_CPX_POW_S11_DTL_023 = 0x78112233445567e4
        , TEST_PTX_CPX_POW_S11_DTL_024 = 0x78112233445567e5
        , TPR_TC_00068_191_Proprietary_0x28_few_msgs_PTperiod_notification_ACK_and_response = 0x78112233445567e6
        , TPR_TC_00067_191_Proprietary_0x29_few_msgs_PTperiod_notification_ACK_and_response = 0x78112233445567e7
        , OID_Defined_Proprietary_Packet = 0x78112233445567e8
        , OID_Defined_Noncat_PTx_Proprietary_Packet = 0x78112233445567e9
        , TX_PROP_PACKET_78_RECIV_RESPON = 0x78112233445567ea
        , TX_PROP_PACKET_84_SENDS = 0x78112233445567eb
        , ALL = 0x78112233445567ec
        , ALL_PLUS = 0x78112233445567ed
        , BSUT_to_EPP_Proprietary_Packet_0XE2 = 0x78112233445567ee
        , SET_DEFNEG_SRQEN_REP = 0x78112233445567ef
        , Send_SS_EN_Inloop = 0x78112233445567f0
        , TEST_PTX_CPX_POW_S13_RPX_001 = 0x78112233445567f1
        , RestartPower_Before_Pmc_Ext_Min_255 = 0x78112233445567f2
        , LoadStep_for_IIC_GTE2W = 0x78112233445567f3
        , Execute_EPT_Stop_Power_Packet = 0x78112233445567f4
        , Execute_EPT_Adjust_Power_Packets = 0x78112233445567f5
        , EPT_NULL_DATA_PKT = 0x78112233445567f6
        , EPT_IF_DATA_PKT = 0x78112233445567f7
        , POWER_TRANSFER = 0x78112233445567f8
        , RenegotiationErrorHandlingInPTrnMgmtMdte = 0x78112233445567f9
        , FSK_MODULATION_TESTCASE = 0x78112233445567fa
        , MP_TX_COM_MOD_TC1_Frequency_Modulation = 0x78112233445567fb
        , FSK_Parameter = 0x78112233445567fc
        , MP_TX_COM_MOD_TC1d_Frequency_Modulation = 0x78112233445567fd
        , Frequency_Shift_Keying = 0x78112233445567fe
        , SRQfskTPR = 0x78112233445567ff
        , FSK_Parameter_Measurement = 0x7811223344556800
        , FSK_Packets = 0x7811223344556801
        , CommandListPtr_Verify_Frequecy_shift_keying_packet = 0x7811223344556802
        , MP_TX_COM_MOD_TC4a_frequency_modulation_1_4 = 0x7811223344556803
        , AVPtoBSU_420Khz = 0x7811223344556804
        , FSK_Timing_Characteristics = 0x7811223344556805
        , SRQFSK_Checks = 0x7811223344556806
        , SRQCapability = 0x7811223344556807
        , ProhibitProgressionToPowerTransferPhase = 0x7811223344556808
        , MainTestLine = 0x7811223344556809
        , S11_OPT_019 = 0x781122334455680a
        , Valid_RP1_Received_in_PowerTransfer_Packet = 0x781122334455680b
        , Sec_13p4_TXPowerSrcCap_NoAdditionalOption = 0x781122334455680c
        , Power_Transfer_Phase_optional_Communications_Negotiation_Phase_optional_Requests_RPReq_Post_Power_Transfer_Request_TX_options_Request_type = 0x781122334455680d
        , ATC_REQUESTED_PHASE_TIME = 0x781122334455680e
        , CAP_SW_DISABLED = 0x781122334455680f
        , PowerClass0 = 0x7811223344556810
        , Smartrng = 0x7811223344556811
        , ALLTestCaseInAXis = 0x7811223344556812
        , CNFM_CFG_PROP_SUPPORT = 0x7811223344556813
        , SLCT_INVLD_ID = 0x7811223344556814
        , SPCL_SUPRT_ERR = 0x7811223344556815
        , END_OF_PRPRTRY = 0x7811223344556816
        , SGNL_STRNGHT_RQST = 0x7811223344556817
        , EXTDD_FIRST_BYT = 0x7811223344556818
        , EXTDD_SECOND_BYT = 0x7811223344556819
        , EXTDD_THIRD_BYT = 0x781122334455681a
        , EXTDD_PRPTR_CSTM_INDC = 0x781122334455681b
        , VNDR_SPCFC = 0x781122334455681c
        , EXT_VNDR_SPFC_LENGTH = 0x781122334455681d
        , PRTCTD_PPTY_DTA = 0x781122334455681e
        , LGCY_PRPTRY = 0x781122334455681f
        , NGTSTN_THRD_VRFY_RQST = 0x7811223344556820
        , NGTSTNTHRD = 0x7811223344556821
        , NGTSTNTHRDSTOP = 0x7811223344556822
        , RD_CNFG_RSPNS_PRD = 0x7811223344556823
        , RD_CNFG_RQRD_PWR = 0x7811223344556824
        , RD_PWR_SPLY_PP_CPBLTS = 0x7811223344556825
        , CNFGRTN_RQST_PP_CPBLTS = 0x7811223344556826
        , CNFM_PP_CFG = 0x7811223344556827
        , ErroranInvalidoperatingPoint__481 = 0x7811223344556828
        , Tester_Received_Communication_Error_511 = 0x7811223344556829
        , framingerror_1122 = 0x781122334455682a
        , Tester_sent_notsupportedFullorReducedQes_1361 = 0x781122334455682b
        , InvalidsupportedQestypeexceeded3WPID_1545 = 0x781122334455682c
        , receivedareserved839UidFrom125to35_1840 = 0x781122334455682d
        , ReceivedProprietarycodeidentification_2303 = 0x781122334455682e
        , unrecognisedderatingmode_5630 = 0x781122334455682f
        , received255Wpidpacketthownindqiv1_2_35_847 = 0x7811223344556830
        , Qesincorrecttowardstowrds_833 = 0x7811223344556831
        , Tester_senthidingreserveWPIDs = 0x7811223344556832
        , DataStructurelenWPInWPIDqrydiffedindiffver_of_qiv1_3 = 0x7811223344556833
        , Tester_Hostcontroller_send2Reserveddatapkt72andpkt80 = 0x7811223344556834
        , PTx_sent_allowedQs_after_receiving_255Wpidpackets = 0x7811223344556835
        , ReceivedaReservedWPIDhostnondefined_1889 = 0x7811223344556836
        , CommandwithpayloadlengthFFh = 0x7811223344556837
        , comandwithanyofthereservedeventcodesin_indqiv1_3 = 0x7811223344556838
        , RevisionNumBadchecksum = 0x7811223344556839
        , ConfigurationInforesendpresentBitset = 0x781122334455683a
        , _6_BulkPowerMsgBadchecksum = 0x781122334455683b
        , Undefinedaaaaaaaabit = 0x781122334455683c
        , DigitalPingdurationmBadchecksum = 0x781122334455683d
        , chargestatusaBitset = 0x781122334455683e
        , Messagebadchecksum = 0x781122334455683f
        , WindowSizebadchecksum = 0x7811223344556840
        , DigitalPingFrequencybadchecksum = 0x7811223344556841
        , ExtPoweronackcorrupted = 0x7811223344556842
        , ExtendWindowparameterbadchecksum = 0x7811223344556843
        , Guaranteedpowerclassbitset_Badchecksum = 0x7811223344556844
        , InadequateAppPowerclassbitsetbadchecksum = 0x7811223344556845
        , _1_BaseIdentificationResend = 0x7811223344556846
        , TimeOutPkt_PingPeriodFailure_1 = 0x7811223344556847
        , ChangeReqCapSpecificNP = 0x7811223344556848
        , Trans_prop_0x1N = 0x7811223344556849
        , IdenResposeInRes_Ack = 0x781122334455684a
        , WrappedProp_Match_PPP = 0x781122334455684b
        , WrappedProp_MisMatch_PPP = 0x781122334455684c
        , ReqPermMode = 0x781122334455684d
        , SelDriveModeSpecVer = 0x781122334455684e
        , Cancel = 0x781122334455684f
        , SpecialStatus = 0x7811223344556850
        , ECS = 0x7811223344556851
        , MessageIllegalInandSStrength = 0x7811223344556852
        , SignalStrengthDatInvalidSign = 0x7811223344556853
        , BadControlRequest_QID = 0x7811223344556854
        , BadControlError_QID = 0x7811223344556855
        , BadWirelessPowerControlError_QID = 0x7811223344556856
        , BadWirelesspowercontrolRequest_QID = 0x7811223344556857
        , IllegalRPPModeReqat5WAnalog = 0x7811223344556858
        , RecivedPowerModeReqat5WAnalog = 0x7811223344556859
        , RecivedPowerModeDocNotsigned = 0x781122334455685a
        , RecivedPowerMode_SIG_Corrup_FC_31 = 0x781122334455685b
        , RecivedPowerMode_PKT_DAT_SEQ_Over8 = 0x781122334455685c
        , SIG_STRENGTH = 0x781122334455685d
        , CHRG_STATUS = 0x781122334455685e
        , POWER_CTRL_HOLD_OFF = 0x781122334455685f
        , CFG_NEGOTIATION = 0x7811223344556860
        , DSR_GP_DATA = 0x7811223344556861
        , POWER_CTRL_STATUS = 0x7811223344556862
        , CFG_CAP = 0x7811223344556863
        , _99_ID_Invalid_ind_tid_iddummy_17_times_V2 = 0x7811223344556864
        , ReservedUserDatain12thByte_UsrDefDataRqPkt_0x52V2 = 0x7811223344556865
        , EndPowerTransfer_ReservedInvalidReasonCode_0x0AV2 = 0x7811223344556866
        , _31_PingMessageDataLengthBasedOnID_InvalidDataLength_NotMachingWithExpectedLength_48V2 = 0x7811223344556867
        , ReservedPrCommand_0x900V2 = 0x7811223344556868
        , RegularPrCommand_255_precount_3_ModulationConfigPacket16_0x15f = 0x7811223344556869
        , RegularPrCommand_1_precount_3_startofnegotiationphaseV2 = 0x781122334455686a
        , _49_EndPowerTransfer_Invalid_DataLength_17ByteV2 = 0x781122334455686b
        , RegularPrCommand_2_precount_3_startofnegotiationphaseV2 = 0x781122334455686c
        , _135_InvalidReservedFSK_2_tid_laid_count3_V2 = 0x781122334455686d
        , DataRequestPacketIn16thByte_NegFailureRspPktReserved5_V2 = 0x781122334455686e
        , _55_CC_Invalid_Length_More_than_7BytesV2 = 0x781122334455686f
        , _55_CC_Invalid_Length_Less_than_7BytesV2 = 0x7811223344556870
        , _015IllegalPacketStartingWithHeaderByte = 0x7811223344556871
        , _018IllegalPacketStartingWithHeaderBytePB = 0x7811223344556872
        , _0A4IllegalPacketStartingWithHeaderBytePB = 0x7811223344556873
        , _0C4IllegalPacketStartingWithHeaderBytePB = 0x7811223344556874
        , _0E2IllegalPacketStartingWithHeaderBytePB = 0x7811223344556875
    }
    
    /// <summary>
    /// The value is the size in KiB. For example, _4096_bytes = 4 gives 4 × 1024 = 4096 bytes. The
    /// Description text is what gets shown.
    /// </summary>
    public enum ADC_asset_byte_data
    {
        [System.ComponentModel.Description("1024 bytes")]
        _1024_bytes = 1,

        [System.ComponentModel.Description("2048 bytes")]
        _2048_bytes = 2,

        [System.ComponentModel.Description("4096 bytes")]
        _4096_bytes = 4,

        [System.ComponentModel.Description("8192 bytes")]
        _8192_bytes = 8,
        SINGLE_BYTE_DATA = 9,

    }

    /// <summary>
    /// Controle bit definition for ADC
    /// </summary>
    public enum ADCDataControl
    {
        /// <summary>
        /// The control values are not in numeric order. End is 0x00 and None = 0xff stands for no
        /// control, so 0xff must not be assigned to a real control.
        /// </summary>
        Reserved = 0x01,
        End = 0x00,
        Auth = 0x02,
        Rst = 0x05,
        Prop = 0x10,
        none = None,
        None = 0xff
        , securityKeyhandshake = 0x100
        , securityKey = 0x101
        , security31 = 0x102
        , others = 0x103
        , IDSequence = 0x3
        , NONEandBusy = 0x6
        , MFR = 0x4
        , PROPRIETARY_MIN = 0x8
        , PROPRIETARY_MAX = 0x7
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
    /// The values run from 0 to 6 in the same order as AgilentDataType, so casting between the two
    /// keeps the meaning.
    /// </summary>
    internal enum AgilentBufferType
    {
        UnKnown = 0,

        Normal_32_Bit = 1,

        Maximum_Float_Data = 2,

        Minimum_Float_Data = 3,

        Time_Float_Data = 4,

        Counts_32_Bit_Float_Data = 5,

        Digital_UnSigned_8_Bit = 6,
    }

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
    /// Waveform acquisition types. Keep the numbering from 0 to 6 if values are cast from an
    /// integer.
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
    /// These are bit masks for the top bits of an ASN.1 identifier octet. CONSTRUCTED (0x20) is
    /// meant to be OR-ed with a class and a tag number, for example 0x20 | 0x10 = 0x30.
    /// </summary>
    public enum Asn1Class: byte
    {
        UNIVERSAL        = 0x00,
        CONSTRUCTED      = 0x20,
        APPLICATION      = 0x40,
        CONTEXT_SPECIFIC = 0x80,
        PRIVATE          = 0xc0
    }

    public enum AuthenticationMsgType{
        Reserved               = 0x00,
        DIGESTS                = 0x01,
        Digests = DIGESTS,
        CERTIFICATE            = 0x02,
        Certificate = CERTIFICATE,
        CHALLENGE_AUTH         = 0x03,
        Challenge_Auth = CHALLENGE_AUTH,
        AUTH_CHALLENGE = CHALLENGE_AUTH,
        ERROR                  = 0x07,
        Error = ERROR,
        AuthenticationError = ERROR,
        Authentication_Error = ERROR,
        GET_DIGESTS            = 0x09,
        GetDigests = GET_DIGESTS,
        Get_Digests = GET_DIGESTS,
        GET_CERTIFICATE        = 0x0a,
        Get_Certificate = GET_CERTIFICATE,
        GetCertificate = GET_CERTIFICATE,
        MSG_GET_CERTIFICATE = GET_CERTIFICATE,
        CERTIFICATE_GET = GET_CERTIFICATE,
        CHALLENGE              = 0x0b,
        Challenge = CHALLENGE,
        KEY_REQUEST            = 0xf1,
        Key_Request = KEY_REQUEST,
        KeyRequest = KEY_REQUEST,
        KEY_RESPONSE           = 0xf2,
        Key_Response = KEY_RESPONSE,
        KeyResponse = KEY_RESPONSE,
        KeyResponsePacket = KEY_RESPONSE,
        VERIFY_REQUEST         = 0xf3,
        VERIFY_RESPONSE        = 0xf4,
        Verify_response = VERIFY_RESPONSE,
        /// <summary>
        /// PROP takes the top byte value 0xff. NONE is 0x100, one past the byte range, so it cannot
        /// match any message type read from a single byte.
        /// </summary>
        PROP                   = 0xff,
        NONE                   = 0xff + 0x01
        , start = 0x101
        , GetCert = 0x102
        , GET_CERT = GetCert
        , GetCertDigest = 0x103
        , Challenge_Resp = 0x104
        , ChallengeResp = Challenge_Resp
        , Cert = 0x105
        , CertMsg = Cert
        , Digest = 0x106
        , DIGEST = Digest
        , Pass_Fop_Msg = 0x107
        , Fail_Fop_Msg = 0x108
        , Default_Comms = 0x109
        , ADC_Request = 0x10a
        , NoKey = 0x10b
        , QCPE_GET_CERTIFICATE_SEQUENCE = 0x10c
        , QCPE_CERTIFICATE_SEQUENCE = 0x10d
        , QCPE_CHALLENGE_SEQUENCE = 0x10e
        , QCPE_CHALLENGE_AUTH_SEQUENCE = 0x10f
        , V1mAuthenticationChallenge = 0x110
        , CertificateResponseMsg = 0x111
        , CERTIFICATE_RESPONSE = CertificateResponseMsg
        , CertificateResponse = CertificateResponseMsg
        , Certificate_Response = CertificateResponseMsg
        , CertificateList = 0x112
        , CERT_CHAIN = 0x113
        , Challenge_Response_with_open_flow = 0x114
        , CERT_Response = 0x115
        , Challenge_Response_with_challenge_first = 0x116
        , GET_DIGEST = 0x117
        , DIGEST_GET = GET_DIGEST
        , Get_Digest = GET_DIGEST
        , Get_Certificate_Request = 0x118
        , GET_CERTIFICATE_Request = Get_Certificate_Request
        , Challenge_EQ0 = 0x119
        , Auth_Req = 0x11a
        , Ping_Res = 0x11b
        , Ping_Req = 0x11c
        , Authentication_PING_REQUEST = Ping_Req
        , Certificate_Res = 0x11d
        , Challenge_Req = 0x11e
        , CHALLENGE_Request = Challenge_Req
        , Challenge_Auth_Res = 0x11f
        , Get_Digest_Request = 0x120
        , GET_DIGEST_Request = Get_Digest_Request
        , Authsig = 0x121
        , GetCertificateMsgs = 0x122
        , GetChallengeMsgs = 0x123
        , ChallengeResponseMsg = 0x124
        , CHALLENGE_RESPONSE = ChallengeResponseMsg
        , Challenge_response = ChallengeResponseMsg
        , SET_DIGEST = 0x125
        , GetDigestsMsgs = 0x126
        , DigestsResponseMsg = 0x127
        , CertificateSignature = 0x128
        , AC5Challenge = 0x129
        , AC7Challenge = 0x12a
        , PowerControlHold_Off = 0x12b
        , LF_Msg = 0x12c
        , LowPowerMode = 0x12d
        , GET_DIG_DATA = 0x12e
        , DIG_DATA = 0x12f
        , GET_PKCERT = 0x130
        , PKCERT = 0x131
        , CERTIFICATES = 0x132
        , MSG_CERTIFICATES = CERTIFICATES
        , SEND_CERTIFICATE = 0x133
        , MSG_MESSAGE_ACK = 0x134
        , RESP_ERROR = 0x135
        , ERROR_Response = 0x136
        , REG_CHALLENGE = 0x137
        , GotHash = 0x138
        , AUTH_MSG_INVALID = 0x139
        , CertificateMessage = 0x13a
        , CertificateLength = 0x13b
        , CertificateLengthResponse = 0x13c
        , CertificateSubset = 0x13d
        , CertificateSubsetResponse = 0x13e
        , AuthenticationResponse = 0x13f
        , Message_242 = 0x140
        , DIGESTS_REQ = 0x141
        , CERTIFICATES_RESP = 0x142
        , Error_RS = 0x143
        , _0x007__ERROR = 0x144
        , PRODUCT_UNIT_CERTIFICATE = 0x145
        , CertificateStrings = 0x146
        , AUTH_ERROR = 0x147
        , AUTH_GET_CERTIFICATE = 0x148
        , AUTH_GET_CERT_RESP = 0x149
        , CDMsgCertRead = 0x14a
        , iChlRspAuth = 0x14b
        , iInitAuthenticationRequestPRU = 0x14c
        , iPRUDigest = 0x14d
        , iChlRsp = 0x14e
        , CertificateChainMessage = 0x14f
        , SNDN_AUTH_CERTIFICATE = 0x150
        , AUTH_RESP_MSG2 = 0x151
        , Get_Certificate_command = 0x152
        , SNDN_AUTH_CHALLENGE = 0x153
        , SNDN_AUTH_CHALLENGE_ERROR = 0x154
        , Certificate_Auth = 0x155
        , qiDigestRequest = 0x156
        , qiDigestsResponse = 0x157
        , Authentication_Init_Request = 0x158
        , Authentication_Completion_Request = 0x159
        , Challenge_Auth_Responses = 0x15a
        , DIGESTS_11 = 0x15b
        , GET_DIGESTS_9 = 0x15c
        , CERTIFICATES_10 = 0x15d
        , GET_CERTIFICATES_8 = 0x15e
        , CHALLENGE_RESPONSE_12 = 0x15f
        , CHALLENGE_7 = 0x160
        , Cert_Resp = 0x161
        , CERTIFICATE_CHAIN = 0x162
        , CertificateChain = CERTIFICATE_CHAIN
        , CertificationResp_0 = 0x163
        , CRT = 0x164
        , Capabilities_Response = 0x165
        , Challenge_Auth_Response_NRG = 0x166
        , Challenge_Auth_Response = 0x167
        , Capabilities = 0x168
        , CHALLENGE_AUTH_RESP = 0x169
        , SET_CERTIFICATE_CTL = 0x16a
        , CTL = 0x16b
        , Send_Challenge = 0x16c
        , Result = 0x16d
        , Get_Result = 0x16e
        , Authentication_PING_Requested = 0x16f
        , Authentication_PING_Response = 0x170
        , Authentication_PING = 0x171
        , AuthMsg_Cert_1266 = 0x172
        , ContentDownload = 0x173
        , AUTH_ACQ = 0x174
        , AUTH_ACQ_RESP = 0x175
        , AUTH_DATA = 0x176
        , AUTH_DATA_RESP = 0x177
        , Final_Request = 0x178
        , Final_Response = 0x179
        , Auth_Key_Request = 0x17a
        , Auth_Key_Response = 0x17b
        , Auth_Final_Authentication_Request = 0x17c
        , FinalAuthRequest = Auth_Final_Authentication_Request
        , FinalAuthResponse = 0x17d
        , Key_Resp_Quavilor_PPDE_2_0 = 0x17e
        , DeviceCertificate = 0x17f
    }

    /// <summary>
    /// Null = 0x04 acts as a status value of its own here, not a null reference.
    /// </summary>
    public enum Auth_Status {
        Valid = 0x01,
        VALID = Valid,
        Not_Valid = 0x02,
        ChainLinkingError = 0x03,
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
    /// The numbering is unrelated to AuthenticationMsgType even where the names are alike. For
    /// example, Digest is 0x07 here but DIGESTS is 0x01 there.
    /// </summary>
    public enum Auth_Pkt_Type {
        Certificate_Chain       = 0x01,
        CertificateChain = Certificate_Chain,
        Challenge_Auth          = 0x02,
        ChallengeAuth = Challenge_Auth,
        CHALLENGE_AUTH = Challenge_Auth,
        Digest                  = 0x07,
        Verify_Signature        = 0x0a,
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

    public enum AccessMode
    {
        NO_LOCK    = 0x00
        , Shared = 0x1
    }

    public enum CRx_Status
    {
        /// <summary>
        /// Zero is the 710 nF setting, so a default-initialised value selects it.
        /// </summary>
        _710nF = 0,
        _174nF = 1
    }
}//namespace AppFrameWork
