using DevComponents.DotNetBar;
using HDF5DotNet;
using System;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace AppFrameWork
{
    /// <summary>
    /// Message header values for the charger/device link. Several headers share a base name with a
    /// _1.._N suffix because one message kind has a separate header byte per payload length.
    /// </summary>
    public enum MsgHeaderEnum_V_1_3
    {
        SignalStrength = 0x01,
        EndPowerTransfer = 0x02,
        ControlError = 0x03,
        ReceivedPower_8_Bit = 0x04,
        ChargeStatus = 0x05,
        PowerControlHoldOff = 0x06,
        GeneralRequest = 0x07,
        Renegotiate = 0x09,
        DataStreamResponse = 0x15,
        /// <summary>
        /// Even/Odd pairs differ by one in the low bit (0x16/0x17, 0x26/0x27 and so on), so a
        /// header's parity decides which of the pair a received byte maps to.
        /// </summary>
        AuxiliaryDataTransport_Even_1 = 0x16,
        AuxiliaryDataTransport_Odd = 0x17,
        /// <summary>
        /// The Proprietary names carry the header byte and a group number as written; renaming them
        /// changes what logs and reports print, because enum names are used as labels.
        /// </summary>
        Proprietary_0x18_1 = 0x18,
        Proprietary_0x19_1 = 0x19,
        SpecificRequest = 0x20,
        FODStatus = 0x22,
        AuxiliaryDataControl = 0x25,
        AuxiliaryDataTransport_Even_2 = 0x26,
        AuxiliaryDataTransport_Odd_2 = 0x27,
        Proprietary_0x28_2 = 0x28,
        Proprietary_0x29_2 = 0x29,
        /// <summary>
        /// ReceivedPower_8_Bit and ReceivedPower_24_Bit are separate headers (0x04 and 0x31), so a
        /// decoder has to pick the received-power layout by header, not by name.
        /// </summary>
        ReceivedPower_24_Bit = 0x31,
        AuxiliaryDataTransport_Even_3 = 0x36,
        AuxiliaryDataTransport_Odd_3 = 0x37,
        Proprietary_0x38_3 = 0x38,
        AuxiliaryDataTransport_Even_4 = 0x46,
        AuxiliaryDataTransport_Odd_4 = 0x47,
        Proprietary_0x48_4 = 0x48,
        Configuration = 0x51,
        WirelessPowerID_MSB = 0x54,
        WirelessPowerID_LSB = 0x55,
        AuxiliaryDataTransport_Even_5 = 0x56,
        AuxiliaryDataTransport_Odd_5 = 0x57,
        Proprietary_0x58_5 = 0x58,
        AuxiliaryDataTransport_Even_6 = 0x66,
        AuxiliaryDataTransport_Odd_6 = 0x67,
        Proprietary_0x68_6 = 0x68,
        Identification = 0x71,
        AuxiliaryDataTransport_Even_7 = 0x76,
        AuxiliaryDataTransport_Odd_7 = 0x77,
        Proprietary_0x78_7 = 0x78,
        ExtendedIdentification = 0x81,
        Proprietary_0x84_8 = 0x84,
        Proprietary_0xA4_12 = 0xA4,
        Proprietary_0xC4_16 = 0xC4,
        Proprietary_0xE2_20 = 0xE2
    }

    /// <summary>
    /// Every member has the same Description "MSS"; only PacketShortForm tells the statuses apart,
    /// so code that labels these by Description alone shows the same text for all four.
    /// </summary>
    public enum Mode_SelectStatus
    {
        [Description("MSS")]
        [PacketShortForm("MSS/success")]
        success = 0,
        [Description("MSS")]
        [PacketShortForm("MSS/pending")]
        pending = 1,
        [Description("MSS")]
        [PacketShortForm("MSS/fail")]
        fail = 2,
        [Description("MSS")]
        [PacketShortForm("MSS/busy")]
        busy = 3,
    }

    /// <summary>
    /// Values are bit flags. The capacitor entries each use one bit from 0x1 to 0x80. The resistor
    /// entries all carry 0x40000 plus one bit from 0x100 to 0x20000, so testing (value &amp;
    /// 0x40000) separates the two families. For example, _33ohms = 0x40100 = 0x40000 | 0x100.
    /// </summary>
    public enum Modulation
    {
        _22nf = 0x1,
        _10nf = 0x2,
        _100nf = 0x4,
        _47nf = 0x8,
        _4_7nf = 0x10,
        _2_2nf = 0x20,
        _1nf = 0x40,
        _0_4nf = 0x80,
        /// <summary>
        /// Masking a resistor value with 0xFF gives zero, so no resistor flag ever collides with a
        /// capacitor flag.
        /// </summary>
        _33ohms = 0x40100,
        _10ohms = 0x40200,
        _82ohms = 0x40400,
        _100ohms = 0x40800,
        _330ohms = 0x41000,
        _60ohms = 0x42000,
        _68ohms = 0x44000,
        _22ohms = 0x48000,
        _47ohms = 0x50000,
        _220ohms = 0x60000,
    }

    public enum ModeConfiguration
    {
        [Description("Full Mode")]
        FullMode = 0,
        [Description("Half Mode")]
        HalfMode = 1
    }

    /// <summary>
    /// The numeric values run 0..80 with no gaps and the Description text is what reports and
    /// screens show. Inserting a member in the middle renumbers every later one and breaks any
    /// stored numeric value.
    /// </summary>
    public enum MeasurmentType
    {
        [Description("V_rect_ping1")] Vrect_Ping1 = 0,
        [Description("V_rect_pingx")] Vrect_Pingx = 1,
        [Description("f_op")] f_op = 2,
        [Description("V_rect_ping360")] Vrect_Ping360 = 3,
        [Description("t_ramp")] t_ramp = 4,

        [Description("V_rect_ping128_HPM")] Vrect_ping128_HPM = 5,
        [Description("V_rect_peak")] Vrect_Peak = 6,
        [Description("Kest_err")] Kest_err = 7,
        [Description("P_rect")] Prect = 8,
        [Description("V_rect")] Vrect = 9,

        [Description("I_rect")] Irect = 10,
        [Description("t_xce_stable")] txce_stable = 11,
        [Description("z_max_gain")] zmax_gain = 12,
        [Description("V_rect_max")] Vrect_max = 13,
        [Description("V_rect_final_0")] Vrectfinal0 = 14,

        [Description("V_rect_final_1")] Vrectfinal1 = 15,
        [Description("V_rect_final_2")] Vrectfinal2 = 16,
        [Description("abs_F_TOL")] abs_FTOL = 17,
        /// <summary>
        /// Member and Description use the Greek letter Δ. Files and reports that hold these names
        /// need an encoding that keeps non-ASCII characters.
        /// </summary>
        [Description("ΔF_max")] ΔFmax = 18,
        [Description("ΔF_min")] ΔFmin = 19,

        [Description("G1_range")] G1_range = 20,
        [Description("G2_range")] G2_range = 21,
        [Description("ΔV_Inverter")] Vinverter_delta_VINV2_VINV1 = 22,
        [Description("Current_Peak")] Peak_Current = 23,
        [Description("P_Received_Max")] PReceived_Max = 24,

        [Description("P_Received_Min")] PReceived_Min = 25,
        [Description("P_rect_0")] Prect0 = 26,
        [Description("P_rect_1")] Prect1 = 27,
        [Description("P_rect_2")] Prect2 = 28,
        [Description("P_rect_3")] Prect3 = 29,

        [Description("t_modecomplete")] t_modecomplete = 30,
        [Description("t_ept_modechange")] t_ept_modechange = 31,
        [Description("XCE_data_packet_count")] XCE_data_packet_count = 32,
        [Description("RP8_average")] RP8average = 33,

        [Description("V_rect_1")] Vrect1 = 34,
        [Description("V_rect_2")] Vrect2 = 35,
        [Description("t_reping")] treping = 36,
        [Description("t_nopower")] tnopower = 37,
        [Description("t_terminate")] tterminate = 38,

        [Description("t_response")] tresponse = 39,
        [Description("t_xce_timeout")] txce_timeout = 40,
        [Description("t_pla_timeout")] tpla_timeout = 41,
        [Description("DPL")] DPL = 42,
        [Description("t_dactive")] tdactive = 43,

        [Description("t_cloakdetect")] tcloakdetect = 44,
        [Description("t_cloak")] tcloak = 45,
        [Description("t_detect")] tdetect = 46,
        [Description("t_dts")] tdts = 47,
        [Description("T_FO")] TFO = 48,

        [Description("P_rect_avg")] Prect_avg = 49,
        [Description("t_xce_interval")] txce_interval = 50,
        /// <summary>
        /// Descriptions joined with "_+_" label one measurement that covers two timings added
        /// together, not two separate measurements.
        /// </summary>
        [Description("t_negtransitiontimeout_+_t_terminate")] tnegtran_timeout_tterminate = 51,
        [Description("t_renegotiate_+_t_terminate")] trenegotiate_tterminate = 52,
        [Description("V_rect_drop")] Vrect_drop = 53,

        [Description("Voltage_Load")] Load_Voltage = 54,
        [Description("CPL")] CPL = 55,
        [Description("t_capupdate")] tcapupdate = 56,
        [Description("U_ro")] Uro = 57,
        [Description("Error")] Error = 58,

        [Description("t_cloaktimeout_+_t_terminate")] tcloaktimeout_tterminate = 59,
        [Description("t_certReady")] tcertReady = 60,
        [Description("V_rect_128_HPM_1")] Vrect_128_HPM_1 = 61,
        [Description("V_rect_128_HPM_2")] Vrect_128_HPM_2 = 62,
        [Description("V_rect_128_HPM_3")] Vrect_128_HPM_3 = 63,

        [Description("V_rect_ref_0")] Vrect_ref_0 = 64,
        [Description("V_rect_ref_1")] Vrect_ref_1 = 65,
        [Description("V_rect_ref_2")] Vrect_ref_2 = 66,
        [Description("U_ro1 - U_ro2")] Uro1_Uro2 = 67,
        [Description("U_ro3 - U_ro4")] Uro3_Uro4 = 68,

        [Description("t_xce_timeout_+_t_terminate")] txce_timeout_tterminate = 69,
        [Description("V_rect_Initial")] VrectInitial = 70,
        [Description("V_rect_Min")] VrectMin = 71,
        [Description("t_nextping")] tnextping = 72,
        [Description("V_rect_target_1")] Vrect_target_1 = 73,

        [Description("V_rect_target_2")] Vrect_target_2 = 74,
        [Description("ΔV_rect_1")] ΔVrect_1 = 75,
        [Description("ΔV_rect_2")] ΔVrect_2 = 76,
        [Description("t_restart_after_illegal")] t_restart_after_illegal = 77,
        [Description("t_CAL_OP_PROC")] t_CAL_OP_PROC = 78,

        [Description("t_terminate_t1")] t_terminate_t1 = 79,

        /// <summary>
        /// None is the last value (80); new measurement kinds placed after it would sort and number
        /// past the "no measurement" marker.
        /// </summary>
        [Description("None")] None = 80
    }

    /// <summary>
    /// Numeric values 0..3 pick the scope acquisition source; the ordering matters only where these
    /// values are stored or sent as numbers.
    /// </summary>
    public enum ModeOfRunningScope
    {
        Automation = 0,
        Manual = 1,
        DmaData = 2,
        CoilFullsampleData = 3
    }

    /// <summary>
    /// Mode_reserved is 0x03 and sits after Mode_4 in the source, so the declaration order is not
    /// the numeric order. Enumerating by value puts Mode_reserved before Mode_4.
    /// </summary>
    public enum ModeFieldValues
    {
        Mode_0 = 0x00,
        Mode_1 = 0x01,
        Mode_2 = 0x02,
        Mode_4 = 0x04,
        Mode_reserved = 0x03
    }

    /// <summary>
    /// The Description strings are display labels and keep their spelling as written, so matching
    /// against them must use the same text.
    /// </summary>
    public enum ModeType
    {
        [Description("Continues Mode")] Continues_mode = 0x00,
        [Description("Nominal mode")] Nominal_mode = 0x01,
        [Description("Light mode")] Light_mode = 0x02,
        [Description("High Power mode")] High_Power_mode = 0x03,
    }

    public enum ModulationType
    {
        CapacitiveModulation = 1,
        RealModulation = 2,
    }

    /// <summary>
    /// Values start at 1, so a zero-initialised ModeSelection field holds no named member.
    /// </summary>
    public enum ModeSelection
    {
        Tester_Mode_QI_BPP = 0x01,
        Tester_Mode_QI_MPP = 0x02,
        Tester_Mode_QI_EPP = 0x03
    }

    /// <summary>
    /// Members after FSKMessage take no explicit value and continue from 2. TPT_Detected is
    /// therefore 3 and None is 8, and inserting a member before them shifts all of these numbers.
    /// </summary>
    public enum MsgCategory
    {
        UNKNOWN = 0,
        ASKMessage = 1,
        FSKMessage = 2,
        TPT_Detected,
        TPT_Removed,
        FW_Assertion,
        BLE,
        NFC,
        None
    }

    /// <summary>
    /// Values below 2001 are grouped apart from values from 2001 upward. The lower range has gaps
    /// (45 and 46 are not used), and so does the upper one (2077, 2178..2187 and 2213 are not
    /// used). New members should take a value that is not already in use, because stored or sent
    /// values are matched by number.
    /// </summary>
    public enum MsgDecodedEnum
    {
        Power_Class = 0,
        Reserved = 1,
        Prop = 2,
        Zero = 3,
        Count = 4,
        Window_Size = 5,
        Window_Offset = 6,
        Neg = 7,
        Polarity = 8,
        Depth = 9,
        Signal_Strength_value = 10,
        /// <summary>
        /// Description, where present, replaces the member name as the shown label. Members without
        /// one are shown by their identifier as written.
        /// </summary>
        [Description("End Power Transfer Code")]
        End_Power_Transfer_Code = 11,
        Control_Error_Value = 12,
        Received_Power_Value = 13,
        Charger_Status_Value = 14,
        Power_Control_Hold_Off_Time = 15,
        Major_Version = 16,
        Minor_Version = 17,
        Manufacturer_Code = 18,
        Basic_Device_identifier = 19,
        WPID = 20,
        CRC = 21,
        /// <summary>
        /// CRC and CheckSum are two separate decoded fields with their own values (21 and 22).
        /// </summary>
        CheckSum= 22,
        Extended_Device_Identifier = 23,
        Mode = 24,
        Request = 25,
        Request_Parameter = 26,
        Change_Count = 27,
        Guaranteed_Power_Value = 28,
        Received_Power_Packet_Header = 29,
        Maximum_Power_Value = 30,
        Reference_Quality_Factor_Value = 31,
        Re_ping_time = 32,
        Potential_Power_Value = 33,
        Not_Res_Sens = 34,
        Ext = 35,
        Proprietary_byte = 36,
        Estimated_Received_Power_Value = 37,
        Type = 38,
        Data = 39,
        OutofBand = 40,
        Authentication = 41,
        Dup = 42,
        buffer = 43,
        Reference_Power_Value = 44,
        FOD_support_data =47,
        Proprietary_Payload =48,
        parameter = 49,
        Reference_Power = 50,
        Requested_Load_Power = 51,
        Digests = 52,
        Certificate = 53,
        Challenge_Auth = 54,
        /// <summary>
        /// Error (55) and Error_Code (82) are separate fields, and the same goes for Certificate
        /// (53) and Certificate_Chain_Segment (70). Each gets its own label in logs.
        /// </summary>
        Error = 55,
        Get_Digests = 56,
        Get_Certificate = 57,
        Challenge = 58,
        Authentication_Protocol_Version = 59,
        Slot_Mask = 60,
        OffsetA8 = 61,
        LengthA8 = 62,
        Slot_Number = 63,
        Offset70 = 64,
        Length70 = 65,
        Nonce = 66,
        Slots_Populated_Mask = 67,
        Slots_Returned_Mask = 68,
        Digests_Returned = 69,
        Certificate_Chain_Segment = 70,
        Length = 71,
        Root_Certificate_Hash = 72,
        Manufacturer_CA_Certificate = 73,
        Product_Unit_CA_Certificate = 74,
        Maximum_Authentication_Protocol_Version = 75,
        Certificate_Chain_Hash_LSB = 76,
        Signature_r_Value = 77,
        Signature_s_Value = 78,
        Prefix = 79,
        Certificate_Chain_Hash = 80,
        Challenge_Request = 81,
        Error_Code = 82,
        Error_Data = 83,
        poll = 84,
        Rectified_Power_Value = 85,
        Version = 86,
        serialNumber = 87,
        signature = 88,
        issuer = 89,
        validity_notBefore = 90,
        validity_notAfter = 91,
        subject_attribute1 = 92,
        subject_attribute2 = 93,
        subject_attribute3 = 94,
        subjectPublic_KeyInfo_algorithm = 95,
        subjectPublic_KeyInfo_subject_PublicKey = 96,
        Extension_1 = 97,
        Extensions_1_critical = 98,
        Extensions_1_extnValue = 99,
        subject = 100,
        Extensions_1_extnValue_cA = 101,
        Extensions_1_extnValue_path_LenConstraint = 102,
        Extension_2 = 103,
        Extensions_2_critical = 104,
        Extensions_2_extnValue = 105,
        PPDE_Available = 106,
        FWC_Support = 107,
        Power_Transfer_Mode =108,
        ChargeStop_Value =109,
        MSG1 = 110,
        MSG0 = 111,
        Public_Key_Request =112,
        Chip_Public_Key =113,
        Padding =114,
        Status_Word =115,
        Key_Verify_Request =116,
        TPS = 117,
        TDE = 118,
        TDS = 119,
        NCYCLES = 120,
        signature_algorithm = 121,
        subjectPublic_KeyInfo_algorithm1 = 122,
        signature_Value = 123,
        /// <summary>
        /// From here on values start at 2001, so code that treats the field value as an index into
        /// an array sized for the lower range would go out of bounds.
        /// </summary>
        Selector = 2001,
        Value = 2002,
        Reason = 2003,
        Frequency_Selector = 2004,
        Chime = 2005,
        Load_Power_low = 2006,
        Load_Power_High = 2007,
        Cloak_Ping_Delay_Value_Low = 2008,
        Cloak_Ping_Delay_Value_High = 2009,
        Cloak_Delay = 2010,
        Cloak_Detect_Ping_Value = 2011,
        Profile = 2012,
        Streams_Bitmask = 2013,
        Stream_Number = 2014,
        Report_ID = 2015,
        Report_Data = 2016,
        Random_Identifier = 2017,
        VRECT = 2018,
        PRECT = 2019,
        Counter = 2020,
        /// <summary>
        /// Descriptions use Greek letters and commas. Exports that split on commas must quote these
        /// labels.
        /// </summary>
        [Description("αFM")]
        Alpha_FM = 2021,
        [Description("αFM,DC")]
        Alpha_FM_DC = 2022,
        [Description("gcoil,t")]
        g_coil_T = 2023,
        g_coil_R = 2024,
        XID_Selector = 2025,
        Restricted = 2026,
        Family_Collection = 2027,
        Preferred_Frequency = 2028,
        Freq_Mask = 2029,
        Alpha0_Rx = 2030,
        Alpha1_Rx = 2031,
        Alpha_k_Rx = 2032,
        Battery = 2033,
        Tether = 2034,
        MinimumChargingPowerLevel = 2035,
        MPP_Ref_Design = 2036,
        Concurrent_Data_Streams = 2037,
        DataStream_BufferSize = 2038,
        NFC_Tag = 2039,
        Dual_Role = 2040,
        Status = 2041,
        Max = 2042,
        Vinv = 2043,
        Estimated_K_Value = 2044,
        LLE = 2045,
        Reference_Design = 2046,
        Device_Identifier = 2047,
        Potential_Load_Power = 2048,
        Negotiable_Load_Power = 2049,
        Power_Limit_Reason = 2050,
        Buffer_Size = 2051,
        PRMC = 2052,
        Reserved_0 = 2053,
        Reserved_1 = 2054,
        Reserved_2 = 2055,
        Payload = 2056,
        ID = 2057,
        Reserved_B3_B4 = 2058,
        Ptx_Error_status = 2059,
        Implementation_Specific = 2060,
        Live_Voltage = 2061,
        Configured_Voltage = 2062,
        Start_Time_For_XCEStabilization = 2063,
        AC_Current = 2064,
        DC_Current = 2065,
        PCircuit_Loss = 2066,
        PCoil_Loss = 2067,
        Pfm_Loss = 2068,
        DC_Voltage = 2069,
        MPLA_Tx_Power = 2070,
        PFO_Limit_Below_10W = 2071,
        PFO_Limit_Above_10W = 2072,
        Configured_Response_In_128_Seq = 2073,
        Configured_Response_In_360_Seq = 2074,
        U1_Positive_Peak_Value = 2075,
        U1_Negative_Peak_Value = 2076,
        /// <summary>
        /// U2_Positive_Peak_Value is 2078, skipping 2077, so values are not consecutive here.
        /// </summary>
        U2_Positive_Peak_Value = 2078,
        U2_Negative_Peak_Value = 2079,
        QMeasuredVal = 2080,
        Kest_Value = 2081,
        DMA3_Channels_Enbled = 2082,
        Tuning_Config = 2083,
        Clamp_Config = 2084,
        FPDI_Frequency = 2085,
        FPDI_Duty = 2086,
        FPDI_InverterVoltage = 2087,
        FPDI_Phase = 2088,
        PWM_Frequency = 2089,
        PWM_Duty = 2090,
        PWM_Inverter_Dead_Delay = 2091,
        PWM_Bridge_Mode = 2092,
        Kest_Vctx_Value = 2093,
        Kest_Vin_Value = 2094,
        XCEStabilizationRange = 2095,
        CRx_status = 2096,
        sub_test_id = 2097,
        test_halt_reason = 2098,
        Modulation_type = 2099,
        FSK_Cycle_Details = 2100,
        FSK_Depth = 2101,
        FSK_Polarity = 2102,
        ChecksumInversion = 2103,
        ParityInversion = 2104,
        Mfg_Rsvd = 2105,
        PRxRemoveCount = 2106,
        CurrentCount = 2107,
        Slot_Index = 2108,
        Dither_Freq = 2109,
        Dither_RegVal = 2110,
        Dither_EnDis = 2111,
        Dither_Pattern = 2112,
        shutdown_reason = 2113,
        test_status = 2114,
        Negotiable_Load_Timer_Value = 2115,
        IRECT = 2116,
        pOffset = 2117,
        CoilLoss = 2118,
        Circuitloss = 2119,
        ShortFixture_commandType = 2120,
        ShortFixture_commandStat = 2121,
        PeakCurrent = 2122,
        StatusByte = 2123,
        InstatntCurr = 2124,
        active_frequency = 2125,
        Calib_Count = 2126,
        RMS_Count = 2127,
        Op_Freq = 2128,
        PwrEstimated = 2129,
        PwrLossEstimated = 2130,
        OffSetConfigured = 2131,
        InverterPwr = 2132,
        PFO = 2133,
        ON_OFF = 2134,
        AC_Voltage = 2135,
        FSKCycleStartStop = 2136,
        FSKCycleConfiguredValue = 2137,
        ResonantFreq = 2138,
        Delta_Q_Value = 2139,
        Mated_Q_def = 2140,
        Mated_F_def = 2141,
        Test_Timeout = 2142,
        Proportional = 2143,
        Integral = 2144,
        SumPID = 2145,
        Offset1 = 2146,
        Offset2 = 2147,
        SubExecutionPhase = 2148,
        SubDeadDelay = 2149,
        DeadDelayValue = 2150,
        PFO_Sign = 2151,
        APP = 2152,
        UID = 2153,
        Resume = 2154,
        Response = 2155,
        Parameter_A = 2156,
        Parameter_B = 2157,
        clear = 2158,
        calib_point_index = 2159,
        Operation = 2160,
        calib_mode = 2161,
        cal = 2162,
        [Description("g(PLA2)_coil,t")]
        g_coil_T_pla2 = 2163,
        [Description("Alpha_FM_ITX, PLA2")]
        Alpha_FM_ITX_pla2 = 2164,
        [Description("Alpha_FM_IRECT, PLA2")]
        Alpha_FM_Irect_Pla2 = 2165,
        [Description("Alpha_FM_VRECT, PLA2")]
        Alpha_FM_Vrect_Pla2 = 2166,
        [Description("g(PLA2)_coil,r")]
        g_coil_R_pla2 = 2167,
        g_alphaFM_Irect_Pla2 = 2168,
        g_alphaFM_Vrect_Pla2 = 2169,
        Pla_ID = 2170,
        AlphaValue = 2171,
        BetaValue = 2172,
        DeltaPLossValue = 2173,
        MainMode = 2174,
        AuxMode = 2175,
        Active_Main_Mode = 2176,
        Active_Aux = 2177,
        /// <summary>
        /// NPM_Aux jumps to 2188 after Active_Aux at 2177, leaving 2178..2187 unused.
        /// </summary>
        NPM_Aux  = 2188,
        NPM = 2189,
        HPM_Aux  = 2190,
        HPM = 2191,
        LPM = 2192,
        MuteStatus = 2193,
        MutePacketInfo = 2194,
        VinGainValue = 2195,
        PhaseGainValue = 2196,
        g0 = 2197,
        g1 = 2198,
        d0 = 2199,
        Foreign_Object = 2200,
        Active_Mode = 2201,
        Request_Status = 2202,
        Invalid = 2203,
        dPLossAlpha = 2204,
        dPLossBeta = 2205,
        Cloak = 2206,
        MessageID = 2207,
        Protocol_Version = 2208,
        Maximum_Cooling_Level = 2209,
        Current_Cooling_Level = 2210,
        Cooling_Level = 2211,
        Info = 2212,
        /// <summary>
        /// Preference is 2214 and 2213 is unused.
        /// </summary>
        Preference = 2214,
        CPM  = 2215,
        CPM_Aux  = 2216,
        CPMVoltage_Ref0  = 2217,
        CPMVoltage_Ref1  = 2218,
        LPMVoltage_Ref0  = 2219,

        LPMVoltage_Ref1  = 2220,
        NPMVoltage_Ref0  = 2221,
        NPMVoltage_Ref1  = 2222,
        HPMVoltage_Ref0  = 2223,
        HPMVoltage_Ref1  = 2224,
        Continuous_Power_Mode = 2225,
        Low_Power_Mode = 2226,
        Nominal_Power_Mode = 2227,
        High_Power_Mode = 2228,

        PingType = 2229,
        Method = 2230,
        G_NPM_CO = 2231,
        G_HPM_CO = 2232,
        G_CPM_CO = 2233,
        G_SCALE  = 2234,
        G_TARGET = 2235,
        Mated_R_def = 2236,
        Parameter_1 = 2237,
        Parameter_2 = 2238,
        Parameter_3 = 2239,
        Parameter_4 = 2240,
        CE_Calculation_Method = 2241,
        PowerModePingType = 2242,
        Invalid_Execution = 2243,
        Offset_1 = 2244,
        Offset_2 = 2245,
        Cloak_Entry_Reason = 2246,
        Cloak_Exit_Type = 2247,
        Temperature_Status = 2248,
        Max_FOTemperature = 2249,
        FO_Temperature = 2250,
        timer = 2251,
        Offset_3 = 2252,
        FOD_Status = 2253,
        Gcal = 2254,
        Gain = 2255,
        Impedance = 2256,
        SRC = 2257,
        Aux = 2258,
        TriggerValue_1 = 2259,
        TriggerValue_2 = 2260,
        TriggerValue_3 = 2261,
        Target_Voltage = 2262,
        Rectified_Voltage = 2263,
        voltage = 2264,
        vrect_control = 2265,
        regulation_Info = 2266,
        attach_irq = 2267,
        detach_irq = 2268,
        Pps_irq = 2269,
        askdec_start_irq = 2270,
        askdec_done_irq = 2271,
        askdec_err_irq = 2272,
        askdec_pre_irq = 2273,
        fskenc_start_irq = 2274,
        fskenc_done_irq = 2275,
        fskenc_rdone_irq = 2276,
        fskenc_dpre_irq = 2277,
        fskenc_err_irq = 2278,
        tmr0_irq = 2279,
        tmr1_irq = 2280,
        tmr2_irq = 2281,
        tmr3_irq = 2282,
        tmr4_irq = 2283,
        ocp_raise_irq = 2284,
        ocp_fall_irq = 2285,
        hs_irq = 2286,
        DPloss_PFO_limit = 2287,
        Preamble_Count = 2288,
        Ping_Count = 2289,
        Frequency_FPGA_count_value = 2290,
        VcTx_Positive_Peak_Raw_Count_value = 2291,
        VcTx_Negative_Peak_Raw_Count_value = 2292,
        Coil_Current_Positive_Peak_Raw_Count_value = 2293,
        Coil_Current_Negative_Peak_Raw_Count_value = 2294,
        Total_Bytes_of_Data = 2295,
        ADC_trigger_Type = 2296,
        Rectified_Power = 2297,
        /// <summary>
        /// NONE (2298) is the highest value and is spelled differently from the None members of
        /// other enums here, so look-ups by name must match case.
        /// </summary>
        NONE = 2298
    }
}
