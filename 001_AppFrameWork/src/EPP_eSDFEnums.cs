namespace AppFrameWork
{
    /// <summary>
    /// This enum is used to rep the offline support only for element in eSDF
    /// </summary>
    public enum ESDFElement
    {
        [JsonPath(new string[] { @"SchemaVersion" })]
        SchemaVersion = 0,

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

        [JsonPath(new string[] { @"DutInfo.SerialNumber" })]
        SerialNumber,

        [JsonPath(new string[] { @"DutInfo.PowerProfile" })]
        PowerProfile,

        [JsonPath(new string[] { "DutInfo.SpecificationSupported" })]
        SpecificationSupported,

        /// <summary>
        /// Two paths are given so the same element is read from the PTx or the PRx section,
        /// whichever the file has.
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
        /// The key starts with a digit, so the member name gets a leading underscore.
        /// </summary>
        [JsonPath(new string[] { "DutInfo.PTx.128HPMDigitalPingSupport" })]
        _128HPMDigitalPingSupport,

        [JsonPath(new string[] { "DutInfo.PTx.5VoltInputVoltageSupport" })]
        _5VoltInputVoltageSupport,

        [JsonPath(new string[] { "DutInfo.PTx.9VoltInputVoltageSupport" })]
        _9VoltInputVoltageSupport,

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
        /// Members from here have no JsonPath, so path lookups on them find no attribute.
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

        FiveVoltInputVoltageSupport,
        NineVoltInputVoltageSupport,
        HPMDigitalPingSupport128,
        DeltaPlossSupport,
        PTxSupportsDeltaPloss,
        PRxSupportsDeltaPloss,
        PRxSupportedSRQRequests,
        _128HMPPingSupport,
        ManufacturerCode,                   
        SupportedSpecification,     
        _128HPMPingSupport,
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
        APPMode = 88,
        TRANSMITTER_TYPE = 89,
        SUPPORTED_SRQ_PROPERTIES = 90,
        SUPPORTED_PROPERTIES = 91,
        SUPPORTED_PTX_PROPERTIES = 92,
        THERMISTOR_SELECTION_VECTOR = 93,
        SelectQICompatibilityMode = 94,
        SelectDUTProfile = 95,
        Qi1_0FuncEnDis = 96,
        QITestSuiteTclAuthAPImodel = 97,
        AuthenticationSupported = 98,
        PTMC = 99,
        GET_PTx_CAPABILITIES__ADVT__AUTHENTICATION_PROTOCOL_SUPPORT = 100,
        PopulatedSlots = 101,
        AuthSupport_Query = 102,
        PTx_Authentication = 103,
        AuthenticationSupportFlag = 104,
        MPP_BSUT_Support_Authentication = 105,
        TP_39_PTX_CONFIG = 106,
        getDeviceAuthenticationEnabled = 107,
        QI_AUTHENTICATION_SUPPORT = 108,
        UseQiAuthentication = 109,
        Signature_Verification_Flag = 110,
        AuthenticationProviderSupport = 111,
        AuthSupport = 112,
        MaximumPtxMultiPowerTransferPower = 113,
        IsPTxDUTSupportsAuthentication = 114,
        Unique_PTx_Identifier = 115,
        PRODUCT_POTENTIAL_POWER_360KHZ_W = 116,
        PRODUCT_NEGOTIABLE_POWER_360KHZ_W = 117,
        QI_EPP_PC15W = 118,
        ESDF1_testMode = 119,
        AUTHEN_SUPPORTED = 120,
        Support25W = 121,
        SupportsTpsObjProtection = 122,
        NFCEnabledReadProtection = 123,
        NFCObjectProtectionSupport_131 = 124,
        NFCSupport = 125,
        EXTENDED_PWR_CLASS_0_2_WPID = 126,
        WPID_SUPP = 127,
        TransmitterDesign = 128,
        QIv1_2_4_support = 129,
        WPID = 130,
        PTx_Supports_Authentication = 131,
        Ext_PTx_Authentication_Supported = 132,
        PTX_SUPPORTS_AUTHENTICATION = 133,
        MANUFACTURERCODE_SDF = 134,
        BSUT_AuthenticationSupport = 135,
        IsAuthenticationSupported = 136,
        AvailableCoils = 137,
        BasicElement_AuthenticationProtocolSupport = 138,
        Dut_SupportsAuthentication = 139,
        IS_PTX_AUTHENTICATION_SUPPORTED = 140,
        AUTHENTICATION = 141,
        BSUT_Qi_handling_authentication_as_master = 142,
        Base_AuthenticationDuration = 143,
        EPP7_AuthenticationSupport = 144,
        qi_auth_support = 145,
        TX_MANUFACTURER = 146,
        DeviceSupportsAuthentication = 147,
        E_SDF_DEVICE_SUPPORT_AUTH = 148,
        CertificatesBeingSentPTx = 149,
        PTMCValue = 150,
        MOBILE_DEVICE = 151,
        InductivePowerSupport = 152,
        PTx_Manufacturer_Code = 153,
        PRX_Enable = 154,
        OPERATING_MODES_AND_FEATURE_SUPPORTED = 155,
        ESDF_RETRY_VLAUES = 156,
        PRx_Detect_Ping_EPP = 157,
        PRx_Can_Initiate_Cloak_EPP = 158,
        PRx_Power_Transitions_More_Power = 159,
        DUT_Tx_Runs_In_High_Power = 160,
        PRX_Gain_Linearity_EPP = 161,
        DUT_TX_DPLOSS = 162,
        PRx_Send_SRQ_Versel_EPP = 163,
        LPM_Support = 164,
        PRMC = 165,
        ID_x_PktSupportIndicator = 166,
        SecretKeyNegotiationSupport = 167,
        FCFsupport = 168,
        OutOfBandComm = 169,
        BiDirectionalComm = 170,
        ConfigPCHSupport = 171,
        PRx_Supports_PROP_Data_Packets = 172,
        ELEMENT_PRX_DATA_STRUCT_SUPPA = 173,
        POWER_TRANSFER_AUTHENTICATION_SUPPORTED = 174,
        IsAuthSupport = 175,
        Authentication_not_supported_by_PRx_self_declaration_form = 176,
        Authentication_Support_PTx = 177,
        PRx_Authentication_Supported = 178,
        WPT_AUTH_RECEIVER = 179,
        WIRELESS_POWER_ID = 180,
        PRxSupportsWirelessPowerID = 181,
        MultiPacketIndicator = 182,
        PointerPacketIndicator = 183,
        ExtendedWirelessPowerClass = 184,
        PRMC_Code = 185,
        Extended_protocol_supported = 186,
        QiApplicationMode = 187,
        PTC_PRMC = 188,
        FWTypeIDStr = 189,
        FWSerialNumberStr = 190,
        MFGIDStr = 191,
        EightFourteen = 192,
        DigitalPing_Cert = 193,
        Manufacturer_Name = 194,
        Iprx_Charge_Ctrl_Support = 195,
        Maximum_Power = 196,
        _15_8_8_CloakInitiateCode_PRx = 197,
        Mpp_Cloak_RetryCount = 198,
        DUT_Type = 199,
        ManufacturerId = 200,
        OutofBandSupport = 201,
        SimultIncommingandOutgoingPowerSupport = 202,
        PeriodicCommunicationsHandshake = 203,
        Supports_Authentication = 204,
        ChargeStatus = 205,
        BrandName = 206,
        ModelNumber = 207,
        SupportedPowerMode = 208,
        SupportedProps = 209,
        UnPopulatedSlotNoList = 210,
        SupportedOptionalGetReq = 211,
        PTx_Init_Cloak_Support = 212,
        Increased_Cover_Thinkness = 213,
        HPMCpabilities = 214,
        Support_5V_Input_Voltage = 215,
        Support_9V_Input_Voltage = 216,
        EPT_PotentialLoadPower = 217,
        SupportedTestModes = 218,
        MPP_Guranteed_Power = 219,
        DigitalPingSupport = 220,
        VIOSupport = 221,
        XidPacketSupport = 222,
        PchPacketSupport = 223,
        Normal_Cloak_Retry_Count = 224,
        strPN = 225,
        uiDevMajFwVer = 226,
        DevMajHwVer = 227,
        MaxModeForSignalStr = 228,
        ii_PotLdPwr = 229,
        PtxUsbPwerSup = 230,
        hw_Sup_Op_Protocol = 231,
        ETS_Sup_GRQ_Request = 232,
        authRequired = 233,
        wpidRequired = 234,
        ETS_Sup_Unnptd_slt_number = 235,
        ETS_Sup_PRX_Prop_Data_Pkts = 236,
        mfg_Sup_Prp_Data_ProPktId_PRX = 237,
        hw_Sup_Prop_Data_Pkts = 238,
        ETS_Sup_ADC_PropDataPackets = 239,
        GetReqIdsSupport = 240,
        shallSupportCloakOrNotforPTU = 241,
        shallSupportUnIdPrefix = 242,
        shallSupportIncrCoverThickness = 243,
        hw_Sup_Full_Rsnce = 244,
        mfg_Sup_5vInpVolt = 245,
        mfg_Sup_9vInpVolt = 246,
        hw_Sup_DPLoss_Calib = 247,
        E_15_currentMode = 248,
        E_9_SupportAuthentication = 249,
        E_32_OutOfBand = 250,
        E_33_supportDuplex = 251,
        E_34_supportNegotiated = 252,
        E_10_SupportWPID = 253,
        E_12_MgmtProtocolGetPackets = 254,
        E_35_SupportXIDDataPacket = 255,
        E_36_SupportPCHDataPacket = 256,
        E_11_Optionalprotocol = 257,
        E_37_GuaranteePowerLoad = 258,
        E_38_supportRestricted = 259,
        E_39_SupportRestrictedToMode = 260,
        E_40_SupportCloakTest = 261,
        E_41_CloakTestReason = 262,
        E_42_CloakRetryCount = 263,
        E_43_DetectPingReason = 264,
        E_13_OptionalGetAPIRequest = 265,
        E_44_SRQVersionSelect = 266,
        E_14_DPlossCalibration = 267,
        ImplementedSRQRQPROP = 268,
        TC_PROP_NRS_USplLslNFCVendorIDpID = 269,
        TC_ESDF_USPLN_USBpowerplus2_1 = 270,
        TC_ESDF_USPLN_USBpowerplus2_2 = 271,
        TC_ESDF_USPLN_USBpowerplus2_3 = 272,
        TC_PROP_TESTINGproperties_PTX = 273,
        TC_PROP_SUPPORTED_POWER_PROFILE_QI_2_x = 274,
        ApplicationMode = 275,
        CoilDeviceType = 276,
        PerturbationValmedex = 277,
        TPTPerturbation = 278,
        QIAppMode = 279,
        ESDF_ProfileEPP_Support = 280,
        ESDF_Potential_PowerLoss_EP = 281,
        ESDF_Potential_PowerLoss = 282,
        PropDataPackets = 283,
        PropDataPacketTPT = 284,
        EmptySlotNumberPropData = 285,
        is_2_5W_Supply_Needed = 286,
        is_NFC_Support_Needed = 287,
        is_Non_Qi_Object_Dection_Needed = 288,
        is_ExtendedProtocol_Support_Needed = 289,
        is_Remove_Cloak_Support_Needed = 290,
        is_Remove_Cloak_Exit_Support_Needed = 291,
        EPL_Cap_Val = 292,
        PCH_S_checkBox = 293,
        PCH_S_init_checkBox = 294,
        PCH_S_initReason_checkBox = 295,
        restrictedToFullModeSupport = 296,
        prop_DisIDPacket = 297,
        loopCloseGainControl_PRx = 298,
        supportsHighPowerModeCheckbox = 299,
        eppSupport_Q15 = 300,
        isPCH = 301,
        isOutofBand = 302,
        simultaneousInOutSupport = 303,
        IdxSupported_TPT = 304,
        PRx_WPIDSupport = 305,
        RxSPackets = 306,
        PS_NFC_Detection_Prot = 307,
        PS_GRQ_xCAP_Support = 308,
        PS_Protocol_Supported = 309,
    }
    /// <summary>
    /// This enum is used to represent app is going to PTx mode or PRx mode
    /// </summary>
    public enum ESDFFieldMode
    {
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
        /// Values start at 1, so zero is not a valid revision.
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
        /// Values form a three-bit set: volt 1, current 2, power 4 in effect, so voltAndCurrent is
        /// 4 by name but not by bit sum.
        /// </summary>
        none = 0,
        None = none,
        NONE = none,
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
        /// Program is 0 and Boot is 1, matching the mode byte the controller reports; NONE is -1
        /// for no reading.
        /// </summary>
        NONE = -1,
        Boot = 0x01,
        Program = 0x00
        , UNKNOWN = 0x2
        , SSBLMODE = 0x3
    }


}
