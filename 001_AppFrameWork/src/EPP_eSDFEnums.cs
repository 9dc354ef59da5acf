/*
 * Names the eSDF elements the application reads or sets, plus small enums for the DUT role,
 * protocol revision, measurement mode, connection errors and boot mode. ESDFElement members with a
 * JsonPath attribute give one or more dotted paths into the eSDF JSON. Where two are given, they
 * are the PTx and PRx locations of the same element. Element values serve as keys elsewhere:
 * Controller.SetValue compares RefFields.ComboBoxKey with SerialNumber, and RefFields.Mode and
 * DataField.Mode are typed as ESDFFieldMode.
 */
namespace AppFrameWork
{
    /// <summary>
    /// This enum is used to rep the offline support only for element in eSDF
    /// </summary>
    public enum ESDFElement
    {
        /// <summary>
        /// SchemaVersion is fixed at 0 and the following members count up from it, ending at
        /// _128HPMPingSupport = 68, just before the explicit PTx_Support = 69. Inserting a member
        /// in that run would push the last one onto 69 and give two names the same value.
        /// </summary>
        [JsonPath(new string[] { @"SchemaVersion" })]
        SchemaVersion = 0,

        /// <summary>
        /// Member names and JSON keys can differ. ApplicantName reads DutInfo.BrandName and QIID
        /// reads DutInfo.QiId, so matching against JSON must use the attribute text.
        /// </summary>
        [JsonPath(new string[] { @"DutInfo.BrandName" })]
        ApplicantName,

        [JsonPath(new string[] { @"DutInfo.MemberCode" })]
        MemberCode,

        [JsonPath(new string[] { @"DutInfo.ProductName" })]
        ProductName,

        [JsonPath(new string[] { @"DutInfo.PartNumber" })]
        PartNumber,
        
        [JsonPath(new string[] { @"DutInfo.QiId" })]
        QIID,

        /// <summary>
        /// SerialNumber is 6. Controller.SetValue singles it out and writes a Base64 string of the
        /// original serial-number bytes instead of an empty string.
        /// </summary>
        [JsonPath(new string[] { @"DutInfo.SerialNumber" })]
        SerialNumber,

        [JsonPath(new string[] { @"DutInfo.PowerProfile" })]
        PowerProfile,

        [JsonPath(new string[] { "DutInfo.SpecificationSupported" })]
        SpecificationSupported,

        /// <summary>
        /// The two paths are the PTx and PRx locations of the same element. Members up to
        /// SupportedPowerModes follow this two-path pattern.
        /// </summary>
        [JsonPath(new string[] { "DutInfo.PTx.AuthenticationSupport", "DutInfo.PRx.AuthenticationSupport" })]
        AuthenticationSupport,
        
        [JsonPath(new string[] { "DutInfo.PTx.WPIDSupport", "DutInfo.PRx.WPIDSupport" })]
        WPIDSupport,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedOptionalProtocols", "DutInfo.PRx.SupportedOptionalProtocols" })]
        SupportedOptionalProtocols,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedPTxPROPDataPackets", "DutInfo.PRx.SupportedPTxPROPDataPackets" })]
        SupportedPTxPROPDataPackets,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedOptionalGetRequests", "DutInfo.PRx.SupportedOptionalGetRequests" })]
        SupportedOptionalGetRequests,

        [JsonPath(new string[] { "DutInfo.PTx.DPLOSSCalibrationSupport", "DutInfo.PRx.DPLOSSCalibrationSupport" })]
        DPLOSSCalibrationSupport,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedPowerModes", "DutInfo.PRx.SupportedPowerModes" })]
        SupportedPowerModes,

        /// <summary>
        /// From here to MagneticCoverType each element has one path, under either DutInfo.PTx or
        /// DutInfo.PRx.
        /// </summary>
        [JsonPath(new string[] { "DutInfo.PTx.PotentialLoadPower" })]
        PotentialLoadPower,

        [JsonPath(new string[] { "DutInfo.PTx.PTxDesign" })]
        PTxDesign,

        [JsonPath(new string[] { "DutInfo.PTx.USBPowerSupplySupport" })]
        USBPowerSupplySupport,

        [JsonPath(new string[] { "DutInfo.PTx.NFCTagProtectionSupport" })]
        NFCTagProtectionSupport,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedOptionalGRQRequests" })]
        SupportedOptionalGRQRequests,

        [JsonPath(new string[] { "DutInfo.PTx.PotentialLoadPowerEP" })]
        PotentialLoadPowerEP,

        [JsonPath(new string[] { "DutInfo.PTx.UnpopulatedSlotNumbers" })]
        UnpopulatedSlotNumbers,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedPRxPROPDataPackets" })]
        SupportedPRxPROPDataPackets,

        /// <summary>
        /// The JSON key contains '/', which a C# identifier cannot, so the member name uses '_'
        /// instead. Only the attribute holds the real key.
        /// </summary>
        [JsonPath(new string[] { "DutInfo.PTx.SupportedSRQ/PROPDataPackets" })]
        SupportedSRQ_PROPDataPackets,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedADC/PROPDataPackets" })]
        SupportedADC_PROPDataPackets,

        [JsonPath(new string[] { "DutInfo.PTx.PTxInitiatedCloakSupport" })]
        PTxInitiatedCloakSupport,

        [JsonPath(new string[] { "DutInfo.PTx.UniqueIdentifierSupport" })]
        UniqueIdentifierSupport,

        [JsonPath(new string[] { "DutInfo.PTx.IncreasedCoverThickness" })]
        IncreasedCoverThickness,

        /// <summary>
        /// Keys that begin with a digit get a leading underscore in the member name, so the key
        /// "128HPMDigitalPingSupport" becomes _128HPMDigitalPingSupport.
        /// </summary>
        [JsonPath(new string[] { "DutInfo.PTx.128HPMDigitalPingSupport" })]
        _128HPMDigitalPingSupport,

        [JsonPath(new string[] { "DutInfo.PTx.5VoltInputVoltageSupport" })]
        _5VoltInputVoltageSupport,

        [JsonPath(new string[] { "DutInfo.PTx.9VoltInputVoltageSupport" })]
        _9VoltInputVoltageSupport,

        /// <summary>
        /// The elements from here to MagneticCoverType (45) exist only under DutInfo.PRx.
        /// </summary>
        [JsonPath(new string[] { "DutInfo.PRx.OBSupport" })]
        OBSupport,

        [JsonPath(new string[] { "DutInfo.PRx.DupSupport" })]
        DupSupport,

        [JsonPath(new string[] { "DutInfo.PRx.NegotiationSupport" })]
        NegotiationSupport,

        [JsonPath(new string[] { "DutInfo.PRx.XIDDataPacketSupport" })]
        XIDDataPacketSupport,

        [JsonPath(new string[] { "DutInfo.PRx.PCHDataPacketSupport" })]
        PCHDataPacketSupport,

        [JsonPath(new string[] { "DutInfo.PRx.GuaranteedLoadPower" })]
        GuaranteedLoadPower,

        [JsonPath(new string[] { "DutInfo.PRx.RestrictedModeSupport" })]
        RestrictedModeSupport,

        [JsonPath(new string[] { "DutInfo.PRx.RestrictedToFullMode" })]
        RestrictedToFullMode,

        [JsonPath(new string[] { "DutInfo.PRx.CloakSupport" })]
        CloakSupport,

        [JsonPath(new string[] { "DutInfo.PRx.SupportedCloakReasons" })]
        SupportedCloakReasons,

        [JsonPath(new string[] { "DutInfo.PRx.CloakRetryCount" })]
        CloakRetryCount,

        [JsonPath(new string[] { "DutInfo.PRx.DetectPingSupport" })]
        DetectPingSupport,

        [JsonPath(new string[] { "DutInfo.PRx.SRQVerSelSupport" })]
        SRQVerSelSupport,

        [JsonPath(new string[] { "DutInfo.PRx.MagneticCoverType" })]
        MagneticCoverType,

        /// <summary>
        /// GRQ_xcapSupport (46) and every member after it carry no JsonPath attribute, so a lookup
        /// that reads the attribute finds none for them.
        /// </summary>
        GRQ_xcapSupport,

        GainLinearizationSupport,

        PTxInitiatedCloakExitSupport,

        Setup_PowerSupply,

        PRxSupportsKEST_COEFF,
        PRxSupportsLPM,

        PRxSupportedPowerModes,

        SupportedGRQ_PROPDataPackets,

        SupportedPROPDataPackets,

        SupportedProtocols,

        SupportedGetRequests,

        PM_Preference,

        /// <summary>
        /// FiveVoltInputVoltageSupport (58) and _5VoltInputVoltageSupport (30) are separate members
        /// with different values, as are NineVoltInputVoltageSupport (59) and
        /// _9VoltInputVoltageSupport (31).
        /// </summary>
        FiveVoltInputVoltageSupport,
        NineVoltInputVoltageSupport,
        HPMDigitalPingSupport128,
        DeltaPlossSupport,
        PTxSupportsDeltaPloss,
        PRxSupportsDeltaPloss,
        PRxSupportedSRQRequests,
        /// <summary>
        /// _128HMPPingSupport (65), _128HPMPingSupport (68), HPMDigitalPingSupport128 (60) and
        /// _128HPMDigitalPingSupport (29) are four distinct values. Only the last of them has a
        /// JsonPath.
        /// </summary>
        _128HMPPingSupport,
        ManufacturerCode,                   
        SupportedSpecification,     
        _128HPMPingSupport,
        /// <summary>
        /// Explicit numbering starts here and runs to 324 with gaps. For example, 104, 195, 206 and
        /// 214 have no member, so the values cannot be walked by counting up.
        /// </summary>
        PTx_Support = 69,
        QITestAppSelect = 70,
        DutProfile = 71,
        QI_2p0_Potential_Raw_Power_W_15 = 72,
        AUTH_AND_ENCRYPTION_SUPPORTED = 73,
        ACTIVE_TX_COIL_SLOTS_AFTER_REMOVAL = 74,
        unpopulatedSlots = 75,
        extendedProtocol = 76,
        transmitter = 77,
        supportsNfc = 78,
        grqSupport = 79,
        currentQISpecification = 80,
        dutManufacturerCode = 81,
        guaranteedPower = 82,
        TesterEXTCapabilities = 83,
        PsaConfigurationMode = 84,
        ESDF_OpList = 85,
        ESDF_ASRList = 86,
        ESDF_ADCList = 87,
        APP_MODE = 88,
        DUT_PROFILE = 89,
        TRANSMITTER_TYPE = 90,
        GUARANTEED_POWER = 91,
        SUPPORTED_SRQ_PROPERTIES = 92,
        SUPPORTED_PROPERTIES = 93,
        SUPPORTED_PTX_PROPERTIES = 94,
        THERMISTOR_SELECTION_VECTOR = 95,
        UNPOPULATED_SLOTS = 96,
        SelectQICompatibilityMode = 97,
        SelectDUTProfile = 98,
        Qi1_0FuncEnDis = 99,
        QITestSuiteTclAuthAPImodel = 100,
        AuthenticationSupported = 101,
        PTMC = 102,
        GET_PTx_CAPABILITIES__ADVT__AUTHENTICATION_PROTOCOL_SUPPORT = 103,
        PopulatedSlots = 105,
        AuthSupport_Query = 106,
        PTx_Authentication = 107,
        AuthenticationSupportFlag = 108,
        MPP_BSUT_Support_Authentication = 109,
        TP_39_PTX_CONFIG = 110,
        getDeviceAuthenticationEnabled = 111,
        QI_AUTHENTICATION_SUPPORT = 112,
        UseQiAuthentication = 113,
        Signature_Verification_Flag = 114,
        AuthenticationProviderSupport = 115,
        AuthSupport = 116,
        AppMode = 117,
        MaximumPtxMultiPowerTransferPower = 118,
        IsPTxDUTSupportsAuthentication = 119,
        Unique_PTx_Identifier = 120,
        APPMode = 121,
        PRODUCT_POTENTIAL_POWER_360KHZ_W = 122,
        PRODUCT_NEGOTIABLE_POWER_360KHZ_W = 123,
        QI_EPP_PC15W = 124,
        ESDF1_testMode = 125,
        AUTHEN_SUPPORTED = 126,
        Support25W = 127,
        SupportsTpsObjProtection = 128,
        NFCEnabledReadProtection = 129,
        NFCObjectProtectionSupport_131 = 130,
        NFCSupport = 131,
        EXTENDED_PWR_CLASS_0_2_WPID = 132,
        WPID_SUPP = 133,
        TransmitterDesign = 134,
        QIv1_2_4_support = 135,
        WPID = 136,
        PTx_Supports_Authentication = 137,
        Ext_PTx_Authentication_Supported = 138,
        PTX_SUPPORTS_AUTHENTICATION = 139,
        MANUFACTURERCODE_SDF = 140,
        BSUT_AuthenticationSupport = 141,
        IsAuthenticationSupported = 142,
        AvailableCoils = 143,
        BasicElement_AuthenticationProtocolSupport = 144,
        Dut_SupportsAuthentication = 145,
        IS_PTX_AUTHENTICATION_SUPPORTED = 146,
        AUTHENTICATION = 147,
        BSUT_Qi_handling_authentication_as_master = 148,
        Base_AuthenticationDuration = 149,
        EPP7_AuthenticationSupport = 150,
        qi_auth_support = 151,
        TX_MANUFACTURER = 152,
        Authentication = 153,
        DeviceSupportsAuthentication = 154,
        E_SDF_DEVICE_SUPPORT_AUTH = 155,
        CertificatesBeingSentPTx = 156,
        PTMCValue = 157,
        MOBILE_DEVICE = 158,
        InductivePowerSupport = 159,
        PTx_Manufacturer_Code = 160,
        PRX_Enable = 161,
        OPERATING_MODES_AND_FEATURE_SUPPORTED = 162,
        ESDF_RETRY_VLAUES = 163,
        DUT_Profile = 164,
        PRx_Detect_Ping_EPP = 165,
        PRx_Can_Initiate_Cloak_EPP = 166,
        PRx_Power_Transitions_More_Power = 167,
        DUT_Tx_Runs_In_High_Power = 168,
        PRX_Gain_Linearity_EPP = 169,
        DUT_TX_DPLOSS = 170,
        PRx_Send_SRQ_Versel_EPP = 171,
        LPM_Support = 172,
        PRMC = 173,
        ID_x_PktSupportIndicator = 174,
        SecretKeyNegotiationSupport = 175,
        FCFsupport = 176,
        OutOfBandComm = 177,
        BiDirectionalComm = 178,
        ConfigPCHSupport = 179,
        PRx_Supports_PROP_Data_Packets = 180,
        ELEMENT_PRX_DATA_STRUCT_SUPPA = 181,
        POWER_TRANSFER_AUTHENTICATION_SUPPORTED = 182,
        IsAuthSupport = 183,
        Authentication_not_supported_by_PRx_self_declaration_form = 184,
        Authentication_Support_PTx = 185,
        PRx_Authentication_Supported = 186,
        WPT_AUTH_RECEIVER = 187,
        WIRELESS_POWER_ID = 188,
        PRxSupportsWirelessPowerID = 189,
        MultiPacketIndicator = 190,
        PointerPacketIndicator = 191,
        ExtendedWirelessPowerClass = 192,
        PRMC_Code = 193,
        Extended_protocol_supported = 194,
        PTC_PRMC = 196,
        FWTypeIDStr = 197,
        FWSerialNumberStr = 198,
        MFGIDStr = 199,
        EightFourteen = 200,
        DigitalPing_Cert = 201,
        Manufacturer_Name = 202,
        Iprx_Charge_Ctrl_Support = 203,
        Maximum_Power = 204,
        _15_8_8_CloakInitiateCode_PRx = 205,
        Mpp_Cloak_RetryCount = 207,
        DUT_Type = 208,
        ManufacturerId = 209,
        OutofBandSupport = 210,
        SimultIncommingandOutgoingPowerSupport = 211,
        PeriodicCommunicationsHandshake = 212,
        Supports_Authentication = 213,
        ChargeStatus = 215,
        BrandName = 216,
        ModelNumber = 217,
        ManufacturerName = 218,
        SupportedPowerMode = 219,
        SupportedProps = 220,
        UnPopulatedSlotNoList = 221,
        SupportedOptionalGetReq = 222,
        PTx_Init_Cloak_Support = 223,
        Increased_Cover_Thinkness = 224,
        HPMCpabilities = 225,
        Support_5V_Input_Voltage = 226,
        Support_9V_Input_Voltage = 227,
        EPT_PotentialLoadPower = 228,
        SupportedTestModes = 229,
        MPP_Guranteed_Power = 230,
        DigitalPingSupport = 231,
        VIOSupport = 232,
        XidPacketSupport = 233,
        PchPacketSupport = 234,
        Normal_Cloak_Retry_Count = 235,
        strPN = 236,
        uiDevMajFwVer = 237,
        DevMajHwVer = 238,
        MaxModeForSignalStr = 239,
        ii_PotLdPwr = 240,
        PtxUsbPwerSup = 241,
        hw_Sup_Op_Protocol = 242,
        ETS_Sup_GRQ_Request = 243,
        authRequired = 244,
        wpidRequired = 245,
        ETS_Sup_Unnptd_slt_number = 246,
        ETS_Sup_PRX_Prop_Data_Pkts = 247,
        mfg_Sup_Prp_Data_ProPktId_PRX = 248,
        hw_Sup_Prop_Data_Pkts = 249,
        ETS_Sup_ADC_PropDataPackets = 250,
        GetReqIdsSupport = 251,
        shallSupportCloakOrNotforPTU = 252,
        shallSupportUnIdPrefix = 253,
        shallSupportIncrCoverThickness = 254,
        hw_Sup_Full_Rsnce = 255,
        mfg_Sup_5vInpVolt = 256,
        mfg_Sup_9vInpVolt = 257,
        hw_Sup_DPLoss_Calib = 258,
        E_15_currentMode = 259,
        E_9_SupportAuthentication = 260,
        E_32_OutOfBand = 261,
        E_33_supportDuplex = 262,
        E_34_supportNegotiated = 263,
        E_10_SupportWPID = 264,
        E_12_MgmtProtocolGetPackets = 265,
        E_35_SupportXIDDataPacket = 266,
        E_36_SupportPCHDataPacket = 267,
        E_11_Optionalprotocol = 268,
        E_37_GuaranteePowerLoad = 269,
        E_38_supportRestricted = 270,
        E_39_SupportRestrictedToMode = 271,
        E_40_SupportCloakTest = 272,
        E_41_CloakTestReason = 273,
        E_42_CloakRetryCount = 274,
        E_43_DetectPingReason = 275,
        E_13_OptionalGetAPIRequest = 276,
        E_44_SRQVersionSelect = 277,
        E_14_DPlossCalibration = 278,
        ImplementedSRQRQPROP = 279,
        TC_PROP_NRS_USplLslNFCVendorIDpID = 280,
        TC_ESDF_USPLN_USBpowerplus2_1 = 281,
        TC_ESDF_USPLN_USBpowerplus2_2 = 282,
        TC_ESDF_USPLN_USBpowerplus2_3 = 283,
        ExtendedProtocol = 284,
        TC_PROP_TESTINGproperties_PTX = 285,
        TC_PROP_SUPPORTED_POWER_PROFILE_QI_2_x = 286,
        ApplicationMode = 287,
        CoilDeviceType = 288,
        PerturbationValmedex = 289,
        TPTPerturbation = 290,
        QIAppMode = 291,
        ESDF_ProfileEPP_Support = 292,
        ESDF_Potential_PowerLoss_EP = 293,
        ESDF_Potential_PowerLoss = 294,
        PropDataPackets = 295,
        PropDataPacketTPT = 296,
        EmptySlotNumberPropData = 297,
        is_2_5W_Supply_Needed = 298,
        is_NFC_Support_Needed = 299,
        is_Non_Qi_Object_Dection_Needed = 300,
        is_ExtendedProtocol_Support_Needed = 301,
        is_Remove_Cloak_Support_Needed = 302,
        is_Remove_Cloak_Exit_Support_Needed = 303,
        EPL_Cap_Val = 304,
        prmcCode = 305,
        PCH_S_checkBox = 306,
        PCH_S_init_checkBox = 307,
        PCH_S_initReason_checkBox = 308,
        authSupport = 309,
        restrictedToFullModeSupport = 310,
        prop_DisIDPacket = 311,
        loopCloseGainControl_PRx = 312,
        supportsHighPowerModeCheckbox = 313,
        eppSupport_Q15 = 314,
        isPCH = 315,
        isOutofBand = 316,
        simultaneousInOutSupport = 317,
        pchSupport = 318,
        IdxSupported_TPT = 319,
        PRx_WPIDSupport = 320,
        RxSPackets = 321,
        PS_NFC_Detection_Prot = 322,
        PS_GRQ_xCAP_Support = 323,
        PS_Protocol_Supported = 324,
    }
    /// <summary>
    /// This enum is used to represent app is going to PTx mode or PRx mode
    /// </summary>
    public enum ESDFFieldMode
    {
        /// <summary>
        /// PTx is 0, the default of an unset field. A RefFields or DataField whose Mode was never
        /// assigned therefore counts as PTx, not None (2).
        /// </summary>
        PTx,
        PRx,
        None
    }
    /// <summary>
    /// This enum is used to represent WPC Revision "<"1.3"
    /// </summary>
    public enum WPCRevision
    {
        /// <summary>
        /// Numbering starts at 1. A default WPCRevision field holds 0, which has no name.
        /// </summary>
        Default = 1, // 1.2.4 and 1.2.4.1
        Legacy = 2 //Quavilor
    }
    /// <summary>
    /// Eload mode is used to represent the analoge mode for different version
    /// </summary>
    public enum ElectricalMetrics
    {
        /// <summary>
        /// Values 0 to 7 are plain codes, not bit flags. voltAndCurrent is 4, not VoltOnly |
        /// currentOnly; that combination is 3, which is powerOnly.
        /// </summary>
        none = 0,
        VoltOnly =1,
        currentOnly = 2,
        powerOnly = 3,
        voltAndCurrent = 4,
        voltAndpower = 5,
        currentAndPower = 6,
        voltCurrentAndPower = 7
        , All = 8
        , Vrect = 9
        , Current = 10
        , Power = 11
        , RX_IOUT = 12
        , TransmitWindowStability = 13
        , KiDelta_power = 14
    }
    /// <summary>
    /// Error is used to represent the error for error information
    /// </summary>
    public enum Error
    {
        /// <summary>
        /// Connection_Success is 0 and is the default. Codes 1 to 4 are specific failures, while
        /// Unknown_Error (100) and NONE (101) sit apart from them.
        /// </summary>
        Connection_Success = 0x00,
        Controller_Connection_Error = 0x01,
        Error_in_Reading_Calibration_Data = 0x02,
        Error_In_QC3_Mode = 0x03,
        Over_Current_Error = 0x04,
        Unknown_Error = 100,
        NONE = 101
    }

    public enum Get_Mode
    {
        /// <summary>
        /// NONE is -1, so a zero-initialised field reads as Program (0), not NONE. Boot is 1 even
        /// though it is declared before Program.
        /// </summary>
        NONE = -1,
        Boot = 0x01,
        Program = 0x00
        , UNKNOWN = 0x2
        , SSBLMODE = 0x3
    }


}
