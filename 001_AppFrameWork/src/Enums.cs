using RENRAVELCommonClass;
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

        /// <summary>
        /// PERCENTAGE
        /// </summary>
        PERCENTAGE = 1,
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
    };

    public enum ResponseType
    {
        None,

        Normal_Response,

        Data_Response,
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
    }

    public enum RetainedProps
    {
        IsNegLoadPower = 0,
    };

    public enum Runtime_Config
    {
        None,
        Once,
        Continuous,
        Stop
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
        PingDetectSupport = 1,
        AuthSupport = 2,
        RestrictedToMPPFullModeSupport = 3,
        OtherMPPTest = 4,
        PRxSupportsKEST_COEFF = 5,
        GainLinearizationSupport = 6,
        DeltaPlossSupport = 7,
        SRQSupported = 8,
        SupportedPowerModes = 9,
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
    }

    public enum SectionID_PPDE_2_0
    {
        zaldeTec_ProtocolTests = 1,
    }

    /// <summary>
    /// The order here is not the same as in SectionID: Power_Transfer_Phase is 3 and
    /// Negotiation_Phase is 4, so the integer values of the two enums cannot be swapped for one
    /// another.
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
        Proprietary_FF = 0xFF
    }

    /// <summary>
    /// Unlike the MPP list, every code from 0xF0 to 0xFF here is a proprietary request.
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
    }

    /// <summary>
    /// The 0xF0 to 0xF8 codes are given MPP meanings here and clash with the proprietary codes in
    /// SpecificRequestField_1_3, so a byte has to be decoded with the table that matches the active
    /// spec.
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
    };

    public enum SupportedProtocols
    {
        [Description("ExtendedProtocol")]
        ExtendedProtocol = 0x0000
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

    }

    public enum TestCaseDependencyFieldName
    {
        [Description("PFOValue")]
        PFOValue,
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
    };

    public enum TestDependencyFields
    {
        MaximumGainPosition,
        MaximumGainPosition_25W,
        X_F0_Max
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
