// Field ids and field kinds of the packet editor (exerciser/custom mode). HelperMethods_TPR and
// HelperMethods_MPP_TPR build the editable fields of a packet (QiPacketField.FieldEnumName / FieldType)
// with one set of names and read the edited fields back into payload bytes with another, so every
// field enum here shares one numbering: a packet field has the same number under each of its names
// (ComboBoxFieldEnumName.MajorVersionBits7_4 = Field.B0_MajorVersion_ID = IDPacketFieldNames.Major_Version).
// Numbers that the parsers compare or the builders set as literals keep their values (Reserved 1,
// Pol 8, Depth 9, Request 25, Parameter 49, Frequency Selector 2004, ...).
// Field kinds (QiPacketField.FieldType) follow the literal kinds the builders use: 1 hex text box,
// 2 combo box, 4 decimal text box; 3 check box, 5 read-only and 6 text-or-combo are the other kinds.
namespace QiDataModelTPR.Helpers
{
    /// <summary>
    /// Parameter 49 and Request 25 are the same numbers that
    /// SimultaneousAuxilaryDataControlFieldNames, PacketFields and Field give their Parameter and
    /// Request members. A field read under this enum therefore matches theirs after a cast through
    /// int.
    /// </summary>
    public enum AuxiliaryDataControlFieldNames
    {
        Parameter = 49,
        Request = 25,
    }

    /// <summary>
    /// Datalist takes 3050, the number Field.B0_PayloadData also carries.
    /// </summary>
    public enum AuxiliaryDataTransportFieldNames
    {
        Datalist = 3050,
    }

    /// <summary>
    /// CAL_CAPTURE_Operation shares 3045 with CAL_OP_Operation. PLA_Prect,
    /// CAL_CAPTURE_ReceivedPower and PLA_Vrect share 3055, 3061 and 3073 with the
    /// power-loss-accounting enums, so a captured field matches under either name.
    /// </summary>
    public enum CAL_CAPTURE_FieldNames
    {
        CAL_CAPTURE_CalPointIndex = 3014,
        CAL_CAPTURE_Operation = 3045,
        CAL_CAPTURE_ReceivedPower = 3061,
        PLA_Prect = 3055,
        PLA_Vrect = 3073,
    }

    /// <summary>
    /// CAL_ENTER_Mode reuses 3040, the Mode number of FieldEnum, MsgFieldEnum and
    /// _24bitReceivedPowerPacketFieldNames.
    /// </summary>
    public enum CAL_ENTER_FieldNames
    {
        CAL_ENTER_Mode = 3040,
        CAL_ENTER_Resume = 3067,
    }

    public enum CAL_EXIT_FieldNames
    {
        CAL_EXIT_Clear = 3016,
    }

    public enum CAL_OP_FieldNames
    {
        CAL_OP_Operation = 3045,
    }

    /// <summary>
    /// Reserved 1, Pol 8, Depth 9 and Maximum_Power 30 are literal numbers. The others equal the
    /// ComboBoxFieldEnumName members of the same field, for example Static_Packet_Length and
    /// Power_Class, which are both 3053. The same configuration field is thus found whichever of
    /// the two enums a builder or parser uses.
    /// </summary>
    public enum CFGPacketFieldNames
    {
        AI = 3000,
        Count = 3020,
        Depth = 9,
        Maximum_Power = 30,
        Neg = 3042,
        OB = 3044,
        Pol = 8,
        Prop = 3058,
        Reserved = 1,
        Static_Packet_Length = 3053,
        Window_Offset = 3074,
        Window_Size = 3075,
        Zero = 3078,
    }

    /// <summary>
    /// BufferSize, Dup and Reference equal FieldEnumType.BUFFER_SIZE, DUP and REFERENCE_POWER
    /// (3013, 3025, 3062).
    /// </summary>
    public enum CFGPacketFieldNames_MPP
    {
        BufferSize = 3013,
        Dup = 3025,
        Reference = 3062,
    }

    public enum ChargeStatusPacketFieldNames
    {
        Charge_Status_Value = 3015,
    }

    /// <summary>
    /// Cloak_Reserved is the common reserved number 1, so any comparison against a Reserved member
    /// elsewhere in this namespace also matches it.
    /// </summary>
    public enum CloakFieldNames
    {
        Cloak_Reason = 3017,
        Cloak_Reserved = 1,
    }

    /// <summary>
    /// Power_Class 3053 equals Field.B0_00, and Identification_Info_Packet 3028 equals
    /// IDPacketFieldNames.BITB3_Ext and Field.B3_Bit7_Ext_ID. MajorVersionBits7_4 and
    /// MinorVersionBits3_0 keep the literal 16 and 17.
    /// </summary>
    public enum ComboBoxFieldEnumName
    {
        AI = 3000,
        Count = 3020,
        Depth = 9,
        Dup = 3025,
        Identification_Info_Packet = 3028,
        MajorVersionBits7_4 = 16,
        Maximum_Power_Value = 30,
        MinorVersionBits3_0 = 17,
        Neg = 3042,
        OB = 3044,
        PROP = 3058,
        Polarity = 8,
        Power_Class = 3053,
        Reference_Power = 3062,
        Window_Offset = 3074,
        Window_Size = 3075,
        Zero = 3078,
    }

    public enum ControlErrorPacketFieldNames
    {
        Control_Error_Value = 3019,
    }

    public enum DataStreamResponseFieldNames
    {
        Type = 3024,
    }

    public enum EnabledDataStreamsFieldNames
    {
        Enable_Data_Streams = 3026,
    }

    /// <summary>
    /// End_Power_Transfer_Code 11 equals Field.B0_EndPowerTransferCode and
    /// QIEnumName.EndPowerTransferContributor.
    /// </summary>
    public enum EndPowerTransferPacketFieldNames
    {
        End_Power_Transfer_Code = 11,
    }

    public enum ExtendedIdentificationPacketFieldNames
    {
        Extender_Device_Identifier = 3029,
    }

    /// <summary>
    /// XPRC_MFG_Reserved 3038 is the number of IDPacketFieldNames.Mfg_Reserved_B5_B6 and
    /// QiExtendedIdentificationFieldNames.XID_MfgRsvd. XPRC_Reserved is the common reserved 1.
    /// </summary>
    public enum ExtendedPowerReceiverCapabilitiesPacketFieldNames
    {
        XPRC_Concurrent_Data_Streams = 3018,
        XPRC_Data_Stream_Buffer_Size = 3023,
        XPRC_MCPL = 3037,
        XPRC_MFG_Reserved = 3038,
        XPRC_Reserved = 1,
    }

    public enum FODStatusPacketFieldNames
    {
        FOD_Support_Data = 3030,
        Reserved = 1,
        Type = 3031,
    }

    /// <summary>
    /// Same three members and numbers as FODStatusPacketFieldNames, so the two enums convert into
    /// each other through int without changing meaning.
    /// </summary>
    public enum FODStatusPacketFieldNames_MPP
    {
        FOD_Support_Data = 3030,
        Reserved = 1,
        Type = 3031,
    }

    /// <summary>
    /// Several names share one number here: three each for 8, 25, 49 and 3027, and two each for 9,
    /// 30, 3030, 3031 and 3054. Members with equal values compare equal, and Enum.ToString or
    /// Enum.GetName on such a value may return any of its names. Code should compare values, not
    /// name strings.
    /// </summary>
    public enum Field
    {
        B0_00 = 3053,
        B0_B1_Parameter = 49,
        B0_B2_WPID = 3077,
        B0_ChargeStatusValue = 3015,
        B0_ControlErrorValue = 3019,
        B0_EndPowerTransferCode = 11,
        B0_EstimatedReceivedPowerValue = 3027,
        B0_ExtenderDeviceIdentifier = 3029,
        B0_MajorVersion_ID = 16,
        B0_MaximumPower = 30,
        B0_MinorVersion_ID = 17,
        B0_Mode = 3040,
        B0_PayloadData = 3050,
        B0_PowerControlHoldOffTime = 3054,
        B0_PowerHoldOffControl = 3054,
        B0_Reference = 3062,
        B0_Request = 25,
        B0_RequestPowerTransmitterDataPacket = 25,
        B0_Request_v1_3 = 25,
        B0_SigalStrengthValue = 3070,
        B0_Type = 3031,
        B0_Type_DSR = 3024,
        B1B2_ManufactureCode_ID = 3036,
        B1_B2_EstimatedReceivedPowerValue = 3027,
        B1_FODSupportData = 3030,
        B1_GuranteedPowerValue = 28,
        B1_Parameter = 49,
        B2_AI = 3000,
        B2_Count = 3020,
        B2_OB = 3044,
        B2_Prop = 3058,
        B2_Zero = 3078,
        B3B4_CRC = 3021,
        B3_Bit7_Ext_ID = 3028,
        B3_WindowOffset = 3074,
        B3_WindowSize = 3075,
        B3_to_B6_BasicDeviceIdentifier_ID = 3011,
        B4_BufferSize = 3013,
        B4_Depth = 9,
        B4_Dup = 3025,
        B4_Neg = 3042,
        B4_Pol = 8,
        Depth = 9,
        FFSKParam_Ncycles = 3041,
        FSKParam_Pol = 8,
        FSKParam_Polarity = 8,
        MaximumPower = 30,
        Parameter = 49,
        Undefined_Reserved = 1,
        _1_3_B0_B2_EstimatedReceivedPowerValue = 3027,
        _1_3_New_RefPower = 50,
        _1_3_RePing_delayval = 32,
        _1_3_RequestedLoadPower = 51,
        _1_4_B0_PTx_TypeApplication = 3031,
        _1_4_B1_FOD_SupportData = 3030,
    }

    /// <summary>
    /// Unlike the enums, these are const int, so they compare with int field ids without a cast and
    /// work as case labels in a switch on int. QiFieldEnums.FieldEnum is a separate nested class
    /// with the same simple name. Code in this namespace outside QiFieldEnums gets this one.
    /// </summary>
    public static class FieldEnum
    {
        public const int Mode = 3040;
        /// <summary>
        /// Reference_Quality_FacVal 3063 equals MsgFieldEnum.FOD_ReferenceQualityFactorValue.
        /// </summary>
        public const int Reference_Quality_FacVal = 3063;
        public const int Request = 25;
        public const int Reserved = 1;
    }

    public static class FieldEnumName
    {
        public const int ProprietaryMode = 3059;
    }

    /// <summary>
    /// One constant per field id, repeating numbers the enums use. For example, SELECTOR 3069 is
    /// the selector field of PingFieldNames, KEST_COEFF_FieldNames, ReportFiledNames,
    /// PowerLossAccountingFieldNames and QiExtendedIdentificationFieldNames.
    /// </summary>
    public static class FieldEnumType
    {
        public const int AI = 3000;
        public const int ALPHA_0 = 3001;
        public const int ALPHA_1 = 3002;
        public const int ALPHA_FM = 3003;
        public const int ALPHA_FM_DC = 3004;
        public const int ALPHA_KTH = 3008;
        public const int BASIC_DEVICE_ID = 3011;
        public const int BATTERY = 3012;
        public const int BUFFER_SIZE = 3013;
        public const int CONCURRENT_DATA_STREAM = 3018;
        public const int CONTROL_ERROR_VALUE = 3019;
        public const int COUNT = 3020;
        public const int DATA_STREAM_BUFER_SIZE = 3023;
        public const int DEPTH = 9;
        public const int DUP = 3025;
        public const int EDS_STREAMSBITMASK = 3026;
        public const int EXT = 3028;
        public const int G_COIL_TX = 3034;
        public const int MAJOR_VERSION = 16;
        public const int MANUFACTURE_CODE = 3036;
        public const int MAXIMUM_POWER_VALUE = 30;
        public const int MIMIMUM_CHARGING_POWER = 3039;
        public const int MINOR_VERSION = 17;
        public const int NEG = 3042;
        public const int NFC_TAG = 3043;
        public const int OB = 3044;
        public const int POLARITY = 8;
        public const int POWER_CLASS = 3053;
        public const int POWER_CNTRL_HOLD_OFF_TIME = 3054;
        public const int PREFERRED_FREQUENCY = 3057;
        public const int PROP = 3058;
        public const int RANDOM_ID = 3060;
        public const int REFERENCE_POWER = 3062;
        public const int RESERVED = 1;
        public const int RESTRICTED = 3066;
        public const int SELECTOR = 3069;
        public const int SIGNAL_STRENGTH_VALUE = 3070;
        public const int TETHERED = 3072;
        public const int VRECT = 3073;
        public const int WINDOW_OFFSET = 3074;
        public const int WINDOW_SIZE = 3075;
        public const int ZERO = 3078;
    }

    public enum GeneralRequestPacketFieldNames
    {
        Request = 25,
    }

    /// <summary>
    /// Parameter is 0 here, the same number RequiredFields_TPR.GPP_GUIGet_Parameter carries.
    /// Reserved keeps the common 1.
    /// </summary>
    public enum GetRequestFieldNames
    {
        Parameter = 0,
        Reserved = 1,
    }

    /// <summary>
    /// Major_Version and Minor_Version keep the literal 16 and 17 that ComboBoxFieldEnumName and
    /// Field also use. Basic_Device_Identifier 3011 equals IDPacketFieldNames_MPP's member.
    /// </summary>
    public enum IDPacketFieldNames
    {
        BITB3_Ext = 3028,
        Basic_Device_Identifier = 3011,
        Major_Version = 16,
        Manufacturer_Code = 3036,
        Mfg_Reserved_B5_B6 = 3038,
        Minor_Version = 17,
    }

    public enum IDPacketFieldNames_MPP
    {
        Basic_Device_Identifier = 3011,
    }

    /// <summary>
    /// The four coefficient parameters take the consecutive numbers 3046 to 3049. The selector
    /// reuses the shared 3069.
    /// </summary>
    public enum KEST_COEFF_FieldNames
    {
        KEST_COEFF_Parameter1 = 3046,
        KEST_COEFF_Parameter2 = 3047,
        KEST_COEFF_Parameter3 = 3048,
        KEST_COEFF_Parameter4 = 3049,
        KEST_COEFF_Selector = 3069,
    }

    public enum MatedQCoeffFieldNames
    {
        Mstd_QCOEFF_D0 = 3022,
        Mstd_QCOEFF_G0 = 3032,
        Mstd_QCOEFF_G1 = 3033,
    }

    public enum ModeSelectRequestFiledNames
    {
        MSR_AuxMode = 3010,
        MSR_MainMode = 3035,
        MSR_Preference = 3056,
    }

    /// <summary>
    /// Same values as the FieldEnum class (3040, 3063, 1, 25) under FOD-prefixed names, so either
    /// set can be used against the same field ids.
    /// </summary>
    public static class MsgFieldEnum
    {
        public const int FOD_Mode = 3040;
        public const int FOD_ReferenceQualityFactorValue = 3063;
        public const int FOD_Reserved = 1;
        public const int Request = 25;
    }

    /// <summary>
    /// PLAP_2_GBcoil 3034 is the G-coil number also used by
    /// PowerLossAccountingParametersFieldNames.G_coil_TX and FieldEnumType.G_COIL_TX.
    /// </summary>
    public enum PLAP_2FieldNames
    {
        PLAP_2_AlphaFM_Irect = 3005,
        PLAP_2_AlphaFM_Itx = 3006,
        PLAP_2_AlphaFM_Vrect = 3007,
        PLAP_2_GBcoil = 3034,
    }

    /// <summary>
    /// PLA_2_Irect 2116 lies among the 2000-range numbers of the MPP transaction fields. The other
    /// three share 3055, 3061 and 3073 with the power-loss-accounting and CAL_CAPTURE enums.
    /// </summary>
    public enum PLA_2_FieldNames
    {
        PLA_2_Irect = 2116,
        PLA_2_PRECT = 3055,
        PLA_2_RecievedPower = 3061,
        PLA_2_Vrect = 3073,
    }

    /// <summary>
    /// The literal numbers a builder sets directly, plus 3054. TransactionFields_MPP and
    /// RequiredFields_TPR give the same fields the same numbers (50, 51, 32, 8, 9, 49, 25, 1).
    /// </summary>
    public enum PacketFields
    {
        Depth = 9,
        New_Reference_Power = 50,
        Parameter = 49,
        Pol = 8,
        Power_Control_HoldOff_Time = 3054,
        Reping_Delay_Value = 32,
        Request = 25,
        Requested_Load_Power = 51,
        Reserved = 1,
    }

    /// <summary>
    /// Ping_Counter 3051 and Ping_Data 3052 appear only here. Ping_Selector reuses 3069.
    /// </summary>
    public enum PingFieldNames
    {
        Ping_Counter = 3051,
        Ping_Data = 3052,
        Ping_Selector = 3069,
    }

    public enum PowerControlHoldOffPacketFieldNames
    {
        Power_ControlHoldoffTIme = 3054,
    }

    public enum PowerLossAccountingFieldNames
    {
        PLA_Prect = 3055,
        PLA_Selector = 3069,
        Received_Power = 3061,
        Reserved = 1,
    }

    public enum PowerLossAccountingParametersFieldNames
    {
        Alpha_FM = 3003,
        Alpha_FM_DC = 3004,
        G_coil_TX = 3034,
        Reserved = 1,
    }

    public enum QIEnumName
    {
        EndPowerTransferContributor = 11,
    }

    /// <summary>
    /// XID_Alpha_0_RX, XID_Alpha_1_Rx and XID_Alpha_Kth_RX share 3001, 3002 and 3008 with
    /// FieldEnumType.ALPHA_0, ALPHA_1 and ALPHA_KTH. They also share them with
    /// TextInputPopupNames.ShuntVCRA, ShuntVCRB and ShuntVCRC.
    /// </summary>
    public enum QiExtendedIdentificationFieldNames
    {
        XID_AP = 3009,
        XID_Alpha_0_RX = 3001,
        XID_Alpha_1_Rx = 3002,
        XID_Alpha_Kth_RX = 3008,
        XID_MfgRsvd = 3038,
        XID_Restricted = 3066,
        XID_Selector = 3069,
    }

    /// <summary>
    /// The 2004 to 2011 members match TransactionFields_MPP and its combo-box enum: load power low
    /// 2006 and high 2007, cloak delay low 2008 and high 2010, cloak detect ping 2011, frequency
    /// selector 2004. The rest are the literal request numbers.
    /// </summary>
    public static class QiPacketFieldEnum
    {
        public const int FieldEnum_LPCloakLowByte_SRReq = 2008;
        public const int FieldEnum_LPCloakPingDelay_HighByte = 2010;
        public const int FieldEnum_LoadPowerCloakHigh = 2007;
        public const int FieldEnum_LoadPowerCloakLow = 2006;
        public const int FieldEnum_OPFrequencySelector = 2004;
        public const int FieldEnum_SReqCloakDetectPingValue = 2011;
        public const int FieldEnum_SReqDepth = 9;
        public const int FieldEnum_SReqParameter = 49;
        public const int FieldEnum_SReqPol = 8;
        public const int FieldEnum_SReqReferencePower = 50;
        public const int FieldEnum_SReqRepingDelay = 32;
        public const int FieldEnum_SReqRequest = 25;
        public const int FieldEnum_SReqRequestedLPwr = 51;
        public const int FieldEnum_SReqReserved = 1;
    }

    /// <summary>
    /// RPPF and RenegotiatePacketFieldNames carry only the common reserved field.
    /// </summary>
    public enum RPPF
    {
        Reserved = 1,
    }

    public enum RenegotiatePacketFieldNames
    {
        Reserved = 1,
    }

    /// <summary>
    /// Report_Random_Identifier 3060 equals FieldEnumType.RANDOM_ID and
    /// TextInputPopupNames.RANDOM_IDENTIFIER.
    /// </summary>
    public enum ReportFiledNames
    {
        Report_Data = 3064,
        Report_ID = 3065,
        Report_Random_Identifier = 3060,
        Report_Selector = 3069,
        Reserved = 1,
    }

    /// <summary>
    /// Each member repeats the number of the field it stands for elsewhere.
    /// MPP_GetEstimatedPowerPwr and MPP_GetReceivedPower are both 3027 and therefore equal, and
    /// Specific1_3ReceivedPower_status_ppm is the Mode number 3040.
    /// </summary>
    public enum RequiredFields_TPR
    {
        GPP_DigitalPingResponse_SignalStrength = 3069,
        GPP_GUIGet_Parameter = 0,
        GPP_GUI_FOD_Status_Packet_Type = 3031,
        GPP_GUI_Ping_Status_Packet_HPxHVp = 3030,
        MPP_GetEstimatedPowerPwr = 3027,
        MPP_GetReceivedPower = 3027,
        Reserved = 1,
        Specific1_3GuaranteedLoadPower_RequestedLoad = 51,
        Specific1_3ReceivedPower_Depth = 9,
        Specific1_3ReceivedPower_Pol = 8,
        Specific1_3ReceivedPower_status_ppm = 3040,
        Specific1_3ReferencePower = 50,
        Specific1_3_Parameter = 49,
        Specific1_3_RepingDelayPower = 32,
        Specific1_3_Request = 25,
    }

    /// <summary>
    /// Depth 9 and Polarity 8 are the same numbers as PacketFields.Depth and Pol.
    /// </summary>
    public enum SRG
    {
        Depth = 9,
        Polarity = 8,
    }

    public enum SignalStrengthPacketFieldNames
    {
        Signal_Strength_Value = 3070,
    }

    public enum SimultaneousAuxilaryDataControlFieldNames
    {
        Parameter = 49,
        Request = 25,
        Reserved = 1,
    }

    /// <summary>
    /// StreamNumber 3071 appears only here. Type 3024 equals DataStreamResponseFieldNames.Type and
    /// Field.B0_Type_DSR.
    /// </summary>
    public enum SimultaneousDataStreamResponseFieldNames
    {
        Reserved = 1,
        StreamNumber = 3071,
        Type = 3024,
    }

    /// <summary>
    /// GuranteedPowerValue 28 and MaximuPowerValue 30 match Field.B1_GuranteedPowerValue and
    /// Field.MaximumPower.
    /// </summary>
    public enum Spec_Request
    {
        GuranteedPowerValue = 28,
        MaximuPowerValue = 30,
        Request = 25,
    }

    /// <summary>
    /// RequestParameter 26 appears in no other enum here.
    /// </summary>
    public enum Spec_Request_F2
    {
        RequestParameter = 26,
    }

    public enum SpecificRequestPacketFieldNames
    {
        FSK_Param_Polarity = 8,
        Guranteed_Power_Value = 28,
        Parameter = 49,
        Request = 25,
    }

    public enum SpecificRequestPacketFieldNames_MPP
    {
        Request = 25,
    }

    /// <summary>
    /// G_COIL_TX and POWER_LOSS_G_COIL_25W are both 3034 and compare equal. ShuntVCRA, ShuntVCRB
    /// and ShuntVCRC take the alpha numbers 3001, 3002 and 3008.
    /// </summary>
    public enum TextInputPopupNames
    {
        ALPHA_FM = 3003,
        ALPHA_FM_DC = 3004,
        ALPHA_FM_IRECT = 3005,
        ALPHA_FM_ITX = 3006,
        ALPHA_FM_VRECT = 3007,
        AuxModeRequest = 3010,
        BASIC_DEVICE_IDENTIFIER = 3011,
        BufferSize = 3013,
        CONCURRENT_DATA_STREAMS = 3018,
        Control_Error_Value = 3019,
        D0 = 3022,
        DATA_STREAM_BUFFER_SIZE = 3023,
        G0 = 3032,
        G1 = 3033,
        G_COIL_TX = 3034,
        MAIN_MODE = 3035,
        MFG_CODE = 3036,
        MFG_RSVD = 3038,
        MINIMUM_CHARGING_POWER_LEVEL = 3039,
        POWER_CONTROL_HOLD_OFF = 3054,
        POWER_LOSS_G_COIL_25W = 3034,
        PREFERENCE = 3056,
        QI_Signal_Strength_Value = 3070,
        RANDOM_IDENTIFIER = 3060,
        Reserved = 1,
        Restricted = 3066,
        STREAM_RESERVED_BITMASK = 3026,
        Selector = 3069,
        ShuntVCRA = 3001,
        ShuntVCRB = 3002,
        ShuntVCRC = 3008,
        VRECT_MIN = 3073,
    }

    /// <summary>
    /// PlaIndex 2170 appears only here. Reserved_b6b3 is the common reserved 1, and the 2006 to
    /// 2011 members equal QiPacketFieldEnum's cloak and load-power constants.
    /// </summary>
    public enum TransactionFields_MPP
    {
        CloakDelay_High_Byte = 2010,
        CloakDelay_Low_Byte = 2008,
        CloakDetect_PingPeriod = 2011,
        Depth = 9,
        LoadPowerHigh_Byte = 2007,
        LoadPowerLow_Byte = 2006,
        New_ReferencePower = 50,
        Parameter = 49,
        PlaIndex = 2170,
        Pol = 8,
        RepingDelay_Value = 32,
        RequestedLoadPower = 51,
        Reserved_b6b3 = 1,
    }

    /// <summary>
    /// Profile 2012 appears only here. Freq_Selector 2004 equals
    /// QiPacketFieldEnum.FieldEnum_OPFrequencySelector.
    /// </summary>
    public enum TransactionFields_MPP_enum_combobox
    {
        Freq_Selector = 2004,
        Profile = 2012,
        Request = 25,
    }

    /// <summary>
    /// CRC 3021 equals Field.B3B4_CRC. Wireless_Power_ID 3076 appears only here.
    /// </summary>
    public enum WirelessPowerIDPacketsFieldNames
    {
        CRC = 3021,
        Wireless_Power_ID = 3076,
    }

    /// <summary>
    /// The same estimated-received-power number 3027 as the 8-bit variant, plus the shared Mode
    /// 3040 and Reserved 1.
    /// </summary>
    public enum _24bitReceivedPowerPacketFieldNames
    {
        Estimated_Received_Power_Value = 3027,
        Mode = 3040,
        Reserved = 1,
    }

    public enum _24bitReceivedPowerPacketFieldNames_MPP
    {
        /// <summary>
        /// Estimated_Power_Loss reuses 3027, the estimated-received-power number of the other
        /// received-power enums.
        /// </summary>
        Estimated_Power_Loss = 3027,
    }

    public enum _8bitReceivedPowerPacketFieldNames
    {
        Estimated_Received_Power_Value = 3027,
    }

    // Data stream response types (the byte the DSR packet carries).
    public enum DataStreamResponseTypeFieldNames
    {
        /// <summary>
        /// These are payload byte values, not field ids, and they overlap the field numbering: 0x33
        /// is 51, the same number as Requested_Load_Power. They should only be compared with the
        /// DSR type byte.
        /// </summary>
        Authentication_Data = 0x33,
        Serial_Number = 0x55,
        Aux_Data_MutiData = 0xFF,
    }

    public static class QiFieldEnums
    {
        /// <summary>
        /// Zero_or_One 8 and RecalibrationEnum 3041 equal Pol and Field.FFSKParam_Ncycles.
        /// Rev1_0_24BitMode 3068 appears nowhere else in this file.
        /// </summary>
        public static class FieldEnum
        {
            public const int CommonDepthEnum = 9;
            public const int CommonReservedEnum = 1;
            public const int EstimatedReceivedPowerValue = 3027;
            public const int FODStatusRev1_3 = 3031;
            public const int FODSupportData = 3030;
            public const int Mode0ReceivedPowerValue = 3027;
            public const int New_Reference_Power_Enum = 50;
            public const int RecalibrationEnum = 3041;
            public const int Reping_Delay_Value_Enum = 32;
            public const int Rev1_0_24BitMode = 3068;
            public const int SrqParameterEnum = 49;
            public const int SrqParameterRev1_3 = 51;
            public const int SrqRequestEnum = 25;
            public const int Zero_or_One = 8;
        }
    }

    // Field kinds.
    public static class FieldType
    {
        /// <summary>
        /// COMBO_BOX and ComboBox are both 2. MSG_TPR_Prop_SRQ 2999 is not one of the field kinds 1
        /// to 6.
        /// </summary>
        public const int HexTextBox = 1;
        public const int COMBO_BOX = 2;
        public const int ComboBox = 2;
        public const int CHECK_BOX = 3;
        public const int TEXT_FIELD = 4;
        public const int MSG_TPR_Prop_SRQ = 2999;
    }

    /// <summary>
    /// fieldType differs from FieldType only in case. C# treats them as two separate classes; this
    /// one holds kinds 2, 4 and 5.
    /// </summary>
    public static class fieldType
    {
        public const int ComboBox = 2;
        public const int NumericTextBox = 4;
        public const int ReadOnly = 5;
    }

    /// <summary>
    /// Two names each for kinds 1 and 2, matching the hex text box and combo box kinds.
    /// </summary>
    public static class QiPacketFieldType
    {
        public const int HexTextBox = 1;
        public const int fieldType_RawValue = 1;
        public const int HexComboBox = 2;
        public const int fieldType_Enumeration_MPP = 2;
    }

    /// <summary>
    /// The same 1 and 2 as the hex text box and combo box kinds.
    /// </summary>
    public enum FieldTypeEnum
    {
        hex_type = 1,
        enum_type = 2,
    }

    public enum QiMessageType
    {
        /// <summary>
        /// ComboBox and TextBox are both 1, so they compare equal, cannot both be case labels of
        /// one switch, and ToString may return either name.
        /// </summary>
        ComboBox = 1,
        TextBox = 1,
        Button = 2,
    }

    public static class QIFieldType
    {
        /// <summary>
        /// Kind 6, the text-or-combo field.
        /// </summary>
        public const int Both = 6;

        public enum t_QIPacketFieldTypes
        {
            /// <summary>
            /// QI_BYTE_STRING 1 and QI_ENUM_DROPDOWN 2 line up with the hex text box and combo box
            /// kinds.
            /// </summary>
            QI_BYTE_STRING = 1,
            QI_ENUM_DROPDOWN = 2,
        }
    }
}

namespace AppFrameWork
{
    public enum CommonPacketFieldNames
    {
        /// <summary>
        /// The common reserved number 1, shared with every Reserved member of
        /// QiDataModelTPR.Helpers.
        /// </summary>
        Reserved = 1,
    }

    public enum FCD_FormFields
    {
        /// <summary>
        /// 2 and 4 are the combo box and decimal text box field kinds.
        /// </summary>
        PacketComboBox = 2,
        QI15_TextInput_DcTestNumeric = 4,
    }
}
