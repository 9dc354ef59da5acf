/*
 * Declares enumerations used across the program for protocol message headers, decoded field names,
 * load and instrument settings, interrupt bits and error codes. There is no executable code here,
 * only named constants. MsgHeaderEnum_V_1_3 and MsgType give the same numbers to matching one-byte
 * message headers, so a header byte cast to either type names the same message. MsgType also
 * attaches a Description text and a MessageLength number to each member, and these can be read
 * back through reflection. Several types depend on explicit values with gaps, sentinels or values
 * outside a byte, so reordering or inserting members can change what stored or transmitted numbers
 * mean.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using AppFrameWork;
namespace TeldeVio
{
    #region QiEnums

    /// <summary>
    /// A two-state switch. Disable is 0, so a default-initialised field of this type reads as
    /// Disable.
    /// </summary>
    public enum CalibPath
    {
        Disable = 0,
        Enable = 1
    }

    /// <summary>
    /// Values 0–2 match the digit in each name, so an integer gain number converts to this type by
    /// a direct cast.
    /// </summary>
    public enum ClaibChannelPath
    {
        Gain0 = 0,
        Gain1 = 1,
        Gain2 = 2
    }

    /// <summary>
    /// Each value is the header number the member names. The Proprietary names carry the header in
    /// hex; for example, Proprietary_0x48_4 is 72 because 0x48 is 72. Members are not listed in
    /// value order, and the auxiliary-data entries at the end fall between earlier ones numerically
    /// (22 sits between 9 and 24). As a result, Enum.GetValues returns them in a different order
    /// than the source.
    /// </summary>
    public enum MsgHeaderEnum_V_1_3
    {
        SignalStrength = 1,
        EndPowerTransfer = 2,
        ControlError = 3,
        ReceivedPower_8_Bit = 4,
        ChargeStatus = 5,
        PowerControlHoldOff = 6,
        GeneralRequest = 7,
        Renegotiate = 9,
        Proprietary_0x18_1 = 24,
        Proprietary_0x19_1 = 25,
        SpecificRequest = 32,
        FODStatus = 34,
        Proprietary_0x28_2 = 40,
        Proprietary_0x29_2 = 41,
        ReceivedPower_24_Bit = 49,
        Proprietary_0x38_3 = 56,
        Proprietary_0x48_4 = 72,
        Configuration = 81,
        WirelessPowerID_MSB = 84,
        WirelessPowerID_LSB = 85,
        Proprietary_0x58_5 = 88,
        Proprietary_0x68_6 = 104,
        Identification = 113,
        Proprietary_0x78_7 = 120,
        ExtendedIdentification = 129,
        Proprietary_0x84_8 = 132,
        Proprietary_0xA4_12 = 164,
        Proprietary_0xC4_16 = 196,
        Proprietary_0xE2_20 = 226,
        AuxiliaryDataTransport_Even_1 = 22,
        AuxiliaryDataTransport_Odd = 23,     
        AuxiliaryDataControl = 37,
        AuxiliaryDataTransport_Even_2 = 38,
        AuxiliaryDataTransport_Odd_2 = 39,
        AuxiliaryDataTransport_Even_3 = 54,
        AuxiliaryDataTransport_Odd_3 = 55,
        AuxiliaryDataTransport_Even_4 = 70,
        AuxiliaryDataTransport_Odd_4 = 71,    
        AuxiliaryDataTransport_Even_5 = 86,
        AuxiliaryDataTransport_Odd_5 = 87,      
        AuxiliaryDataTransport_Even_6 = 102,
        AuxiliaryDataTransport_Odd_6 = 103,     
        AuxiliaryDataTransport_Even_7 = 118,
        AuxiliaryDataTransport_Odd_7 = 119,
        /// <summary>
        /// This member is listed last but has a low value. It shares 21 with
        /// MsgType.Data_Stream_Response.
        /// </summary>
        DataStreamResponse = 21
    }

    /// <summary>
    /// Members take implicit sequential values, so each number depends on the member's position in
    /// the list.
    /// </summary>
    public enum MsgDecodedEnum
    {
        Power_Class,
        Reserved,
        Prop,
        Zero,
        Count,
        Window_Size,
        Window_Offset,
        Neg,
        Polarity,
        Depth,
        Signal_Strength_value,
        End_Power_Transfer_Code,
        Control_Error_Value,
        Received_Power_Value,
        Charger_Status_Value,
        Power_Control_Hold_Off_Time,
        Major_Version,
        Minor_Version,
        Manufacturer_Code,
        Basic_Device_identifier,
        WPID,
        CRC,
        CheckSum,
        Extended_Device_Identifier,
        Mode,
        Request,
        Request_Parameter,
        Change_Count,
        Guaranteed_Power_Value,
        Received_Power_Packet_Header,
        Maximum_Power_Value,
        Reference_Quality_Factor_Value,
        Re_ping_time,
        Potential_Power_Value,
        Not_Res_Sens,
        Ext,
        Proprietary_byte,
        Estimated_Received_Power_Value,
        /// <summary>
        /// Type and Data share one line but are separate members, with values 38 and 39.
        /// </summary>
        Type, Data,
        OutofBand,
        Authentication,
        Dup,
        buffer,
        Reference_Power_Value,
        /// <summary>
        /// Reference_Power_Value is 44, so the explicit 47 leaves 45 and 46 unnamed, and every
        /// member after this line counts on from 48. Up to two members can be inserted above this
        /// line without a clash; a third would take 47 and duplicate FOD_support_data. Inserting a
        /// member below this line shifts every later value.
        /// </summary>
        FOD_support_data = 47,
        Proprietary_Payload,
        parameter,
        Reference_Power,
        Requested_Load_Power,
        Digests,
        Certificate,
        Challenge_Auth,
        Error,
        Get_Digests,
        Get_Certificate,
        Challenge,
        Authentication_Protocol_Version,
        Slot_Mask,
        OffsetA8,
        LengthA8,
        Slot_Number,
        Offset70,
        Length70,
        Nonce,
        Slots_Populated_Mask,
        Slots_Returned_Mask,
        Digests_Returned,
        Certificate_Chain_Segment,
        Length,
        Root_Certificate_Hash,
        Manufacturer_CA_Certificate,
        Product_Unit_CA_Certificate,
        Maximum_Authentication_Protocol_Version,
        Certificate_Chain_Hash_LSB,
        Signature_r_Value,
        Signature_s_Value,
        Prefix,
        Certificate_Chain_Hash,
        Challenge_Request,
        Error_Code,
        Error_Data,
        poll,
        Rectified_Power_Value,
        Version,
        serialNumber,
        signature,
        issuer,
        validity_notBefore,
        validity_notAfter,
        subject_attribute1,
        subject_attribute2,
        subject_attribute3,
        subjectPublic_KeyInfo_algorithm,
        subjectPublic_KeyInfo_subject_PublicKey,
        Extension_1,
        Extensions_1_critical,
        Extensions_1_extnValue,
        subject,
        Extensions_1_extnValue_cA,
        Extensions_1_extnValue_path_LenConstraint,
        Extension_2,
        Extensions_2_critical,
        Extensions_2_extnValue,
        PPDE_Available,
        FWC_Support,
        Power_Transfer_Mode,
        ChargeStop_Value,
        MSG1,
        MSG0,
        Public_Key_Request,
        Chip_Public_Key,
        Padding,
        Status_Word,
        Key_Verify_Request,
        TPS,
        TDE,
        TDS,
        NCYCLES,
        signature_algorithm,
        subjectPublic_KeyInfo_algorithm1,
        signature_Value,
        /// <summary>
        /// NONE is the last member, so its value is one past the highest field and moves whenever a
        /// member is added before it.
        /// </summary>
        NONE
    }

    /// <summary>
    /// Values 1 through 242 match one-byte headers, as in MsgHeaderEnum_V_1_3. The larger values
    /// (0xFE1 upward, 0xFC04, 0xFC31, 0x33A6 upward, 0xFF00 upward and 0x10000) cannot be a single
    /// header byte, so they never collide with a header value. Most of these larger members carry
    /// MessageLength 0.
    /// </summary>
    [Serializable]
   
    public enum MsgType
    {
        /// <summary>
        /// MessageLength follows bands of 16 header values, rising by 5.5 per band. Headers 1–31
        /// carry 21.75, 32–47 carry 27.25, 48–63 carry 32.75, 64–79 carry 38.25, 80–95 carry 43.75,
        /// 96–111 carry 49.25, 112–127 carry 54.75 and 128–143 carry 60.25. The one-byte ADT
        /// members further down follow the same bands.
        /// </summary>
        [Description("Signal strength")]
        [MessageLength(21.75)]
        Signal_Strength = 1,

        [Description("End Power Transfer")]
        [MessageLength(21.75)]
        End_Power_Transfer = 2,

        [Description("Control Error")]
        [MessageLength(21.75)]
        Control_Error = 3,

        [Description("8 bit Received Power")]
        [MessageLength(21.75)]
        _8_bit_Received_Power = 4,

        [Description("Charge Status")]
        [MessageLength(21.75)]
        Charge_Status = 5,

        [Description("Power control hold off")]
        [MessageLength(21.75)]
        Power_Control_Hold_off = 6,

        [Description("General Request")]
        [MessageLength(21.75)]
        General_Request = 7,

        [Description("Renegotiate")]
        [MessageLength(21.75)]
        Renegotiate = 9,

        [Description("Proprietary(0x18)")]
        [MessageLength(21.75)]
        Proprietary_0x18 = 24,

        [Description("Proprietary(0x19)")]
        [MessageLength(21.75)]
        Proprietary_0x19 = 25,

        [Description("Specific Request")]
        [MessageLength(27.25)]
        Specific_Request = 32,

        [Description("FOD Status")]
        [MessageLength(27.25)]
        FOD_Status = 34,
     
        [Description("Proprietary(0x28)")]
        [MessageLength(27.25)]
        Proprietary_0x28 = 40,

        [Description("Proprietary(0x29)")]
        [MessageLength(27.25)]
        Proprietary_0x29 = 41,

        [Description("24 bit Received Power")]
        [MessageLength(32.75)]
        _24_bit_Received_Power = 49,

        [Description("Proprietary(0x38)")]
        [MessageLength(32.75)]
        Proprietary_0x38 = 56,

        [Description("Proprietary(0x48)")]
        [MessageLength(38.25)]
        Proprietary_0x48 = 72,

        [Description("Configuration")]
        [MessageLength(43.75)]
        Configuration = 81,

        [Description("WPID(0x54)")]
         [MessageLength(43.75)]
        WPID_MSB = 84,

        [Description("WPID(0x55)")]
        [MessageLength(43.75)]
        WPID_LSB = 85,

        [Description("Proprietary(0x58)")]
        [MessageLength(43.75)]
        Proprietary_0x58 = 88,

        [Description("Proprietary(0x68)")]
        [MessageLength(49.25)]
        Proprietary_0x68 = 104,

        [Description("Identification")]
        [MessageLength(54.75)]
        Identification = 113,
          
        [Description("Proprietary(0x78)")]
        [MessageLength(54.75)]
        Proprietary_0x78 = 120,

        [Description("Extended Identification")]
        [MessageLength(60.25)]
        Extended_Identification = 129,

        [Description("Proprietary(0x84)")]
        [MessageLength(60.25)]
        Proprietary_0x84 = 132,

        /// <summary>
        /// From here the band step no longer applies. Header 132 carries 60.25, but 164 carries
        /// 82.25, 196 carries 104.25 and 226 carries 126.25, each 22 above the previous one.
        /// </summary>
        [Description("Proprietary(0xA4)")]
        [MessageLength(82.25)]
        Proprietary_0xA4 = 164,

        [Description("Proprietary(0xC4)")]
        [MessageLength(104.25)]
        Proprietary_0xC4 = 196,

        [Description("Proprietary(0xE2)")]
        [MessageLength(126.25)]
        Proprietary_0xE2 = 226,



        /// <summary>
        /// This value is outside the one-byte range. Like the transmitter identification and
        /// capability members below it, it still carries a nonzero MessageLength.
        /// </summary>
        [Description("Power Transmitter Data Not Available")]
        [MessageLength(21.75)]
        Power_Transmitter_Data_Not_Available = 0xFF00,

        [Description("Power Transmitter Identification")]
        [MessageLength(32.75)]
        Power_Transmitter_Identification = 0xFF30,

        [Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        Power_Transmitter_Capability = 0xFF31,

        /// <summary>
        /// Every member from here down to CE_InRange carries MessageLength 0.
        /// </summary>
        [Description("FSK Error")]
        [MessageLength(0)]
        FSK_Error = 0xFF03,

        [Description("PP_TX")]
        [MessageLength(0)]
        PP_TX = 0xFF02,

        [Description("Tx_Type")]
        [MessageLength(0)]
        Tx_Type = 0xFFF1,

        [Description("PP_ID")]
        [MessageLength(0)]
        PP_ID = 0xFF01,

        [Description("PP_SET")]
        [MessageLength(0)]
        PP_SET = 0xFF0A,

        [Description("Charge_stop")]
        [MessageLength(0)]
        Charge_stop = 0xFF05,

        /// <summary>
        /// The values count up by one from 0xFFC1 to 0xFFC6 and do not follow the suffix in each
        /// name, so do not derive a value from the suffix.
        /// </summary>
        [Description("FSK Error 01")]
        [MessageLength(0)]
        FSK_Error_01 = 0xFFC1,

        [Description("FSK Error 02")]
        [MessageLength(0)]
        FSK_Error_02 = 0xFFC2,

        [Description("FSK Error 04")]
        [MessageLength(0)]
        FSK_Error_04 = 0xFFC3,

        [Description("FSK Error 08")]
        [MessageLength(0)]
        FSK_Error_08 = 0xFFC4,

        [Description("FSK Error 10")]
        [MessageLength(0)]
        FSK_Error_10 = 0xFFC5,

        [Description("FSK Error 20")]
        [MessageLength(0)]
        FSK_Error_20 = 0xFFC6,

        [Description("ACK")]
        [MessageLength(0)]
        ACK = 0xFFE7,

        [Description("NAK")]
        [MessageLength(0)]
        NAK = 0xFFE8,

        [Description("ND")]
        [MessageLength(0)]
        ND = 0xFFE9,

        [Description("ATN")]
        [MessageLength(0)]
        ATN = 0xFFFF,

        /// <summary>
        /// At 0x10000 this is the only value above 16 bits, so it does not fit in a ushort or a
        /// two-byte field.
        /// </summary>
        [Description("Re_Ping_time")]
        [MessageLength(0)]
        Re_Ping_time = 0x10000, 

        /// <summary>
        /// This block counts up by one from 0xFE1 to 0xFFE but skips 0xFE9 and 0xFEE.
        /// </summary>
        [Description("Ping Detected")]
        [MessageLength(0)]
        Ping_Detected = 0xFE1,

        [Description("Shutdown")]
        [MessageLength(0)]
        Shutdown = 0xFE2,

        [Description("GroupCmdTimingPkt")]
        [MessageLength(0)]
        GroupCmdTimingPkt = 0xFE3,

        [Description("Unknown")]
        [MessageLength(0)]
        Unknown = 0xFE4,

        [Description("Assertion_Test_Sequence")]
        [MessageLength(0)]
        Assertion_Test_Sequence = 0xFE5,

        [Description("Test_Execution_State")]
        [MessageLength(0)]
        Test_Execution_State = 0xFE6,

        [Description("Scope_Trigger")]
        [MessageLength(0)]
        Scope_Trigger = 0xFE7,

        [Description("Interrupt_Message")]
        [MessageLength(0)]
        Interrupt_Message = 0xFE8,

        [Description("Test_Status")]
        [MessageLength(0)]
        Test_Status = 0xFEA,

        [Description("Test_Execution")]
        [MessageLength(0)]
        Test_Execution = 0xFEB,

        [Description("HW_Peripheral_Control")]
        [MessageLength(0)]
        HW_Peripheral_Control = 0xFEC,

        [Description("F_OperatingFrequency")]
        [MessageLength(0)]
        F_OperatingFrequency = 0xFED,

        [Description("Amb_Temperature")]
        [MessageLength(0)]
        Amb_Temperature = 0xFEF,

        /// <summary>
        /// This value is 0xFF0 (4080), which is distinct from 0xFF00 (65280), the value of
        /// Power_Transmitter_Data_Not_Available.
        /// </summary>
        [Description("Amb_Fault")]
        [MessageLength(0)]
        Amb_Fault = 0xFF0,

        [Description("Coil_Temperature")]
        [MessageLength(0)]
        Coil_Temperature = 0xFF1,

        [Description("Coil_Fault")]
        [MessageLength(0)]
        Coil_Fault = 0xFF2,

        [Description("Signal_Strength_Rectified_Voltage")]
        [MessageLength(0)]
        Signal_Strength_Rectified_Voltage = 0xFF3,

        [Description("Signal_Strength_Value")]
        [MessageLength(0)]
        Signal_Strength_Value = 0xFF4,

        [Description("FOD_Test_Case_Info")]
        [MessageLength(0)]
        FOD_Test_Case_Info = 0xFF5,

        [Description("Authentication_status")]
        [MessageLength(0)]
        Authentication_status = 0xFF6,

        [Description("Threshold_status")]
        [MessageLength(0)]
        Threshold_status = 0xFF7,

        [Description("Rectified_Voltage_Current")]
        [MessageLength(0)]
        Rectified_Volt_Current = 0xFF8,

        [Description("Rectified_Pwr_Received_Pwr")]
        [MessageLength(0)]
        Rectified_Pwr_Received_Pwr = 0xFF9,

        [Description("calibration_Info")]
        [MessageLength(0)]
        calibration_Info = 0xFFA,

        [Description("Voltage_regulation")]
        [MessageLength(0)]
        Voltage_regulation = 0xFFB,

        [Description("Loss_Value")]
        [MessageLength(0)]
        Loss_Value = 0xFFC,

        [Description("Adjustment loss")]
        [MessageLength(0)]
        Adjustment_Loss = 0xFFD,

        [Description("CE InRange")]
        [MessageLength(0)]
        CE_InRange = 0xFFE,



        /// <summary>
        /// The DSR and ADT members reuse the one-byte header values from MsgHeaderEnum_V_1_3 (21,
        /// 22, 23, 37 and so on) and follow the same length bands.
        /// </summary>
        [Description("DSR")]
        [MessageLength(21.75)]
        Data_Stream_Response = 21,

        [Description("ADT/1e")]
        [MessageLength(21.75)]
        Auxiliary_Data_Transport_1_Even = 22,

        [Description("ADT/1o")]
        [MessageLength(21.75)]
        Auxiliary_Data_Transport_1_Odd = 23,

        [Description("ADC")]
        [MessageLength(27.25)]
        Auxiliary_Data_Control = 37,

        [Description("ADT/2e")]
        [MessageLength(27.25)]
        Auxiliary_Data_Transport_2_Even = 38,

        [Description("ADT/2o")]
        [MessageLength(27.25)]
        Auxiliary_Data_Transport_2_Odd = 39,

        /// <summary>
        /// This value and 0xFC04 are not one-byte headers. Their low bytes are 0x31 and 0x04, the
        /// same as _24_bit_Received_Power (49) and _8_bit_Received_Power (4), and each carries the
        /// same MessageLength as its counterpart.
        /// </summary>
        [Description("16 bit Received Power")]
        [MessageLength(32.75)]
        _16_bit_Received_Power = 0xFC31,

        [Description("Rectified Power")]
        [MessageLength(21.75)]
        Rectified_Power = 0xFC04,

        [Description("ADT/3e")]
        [MessageLength(32.75)]
        Auxiliary_Data_Transport_3_Even = 54,

        [Description("ADT/3o")]
        [MessageLength(32.75)]
        Auxiliary_Data_Transport_3_Odd = 55,

        [Description("ADT/4e")]
        [MessageLength(38.25)]
        Auxiliary_Data_Transport_4_Even = 70,

        [Description("ADT/4o")]
        [MessageLength(38.25)]
        Auxiliary_Data_Transport_4_Odd = 71,

        [Description("ADT/5e")]
        [MessageLength(43.75)]
        Auxiliary_Data_Transport_5_Even = 86,

        [Description("ADT/5o")]
        [MessageLength(43.75)]
        Auxiliary_Data_Transport_5_Odd = 87,

        [Description("ADT/6e")]
        [MessageLength(49.25)]
        Auxiliary_Data_Transport_6_Even = 102,

        [Description("ADT/6o")]
        [MessageLength(49.25)]
        Auxiliary_Data_Transport_6_Odd = 103,

        [Description("ADT/7e")]
        [MessageLength(54.75)]
        Auxiliary_Data_Transport_7_Even = 118,

        [Description("ADT/7o")]
        [MessageLength(54.75)]
        Auxiliary_Data_Transport_7_Odd = 119,
        /// <summary>
        /// These ADT members use two-byte values with MessageLength 0. As with the one-byte ADT
        /// pairs (22 and 23), each even and odd pair differs by one.
        /// </summary>
        [Description("ADT/12e")]
        [MessageLength(0)]
        Auxiliary_Data_Transport_12_Even = 0x33A6,
        [Description("ADT/12o")]
        [MessageLength(0)]
        Auxiliary_Data_Transport_12_Odd = 0x33A7,
        [Description("ADT/21e")]
        [MessageLength(0)]
        Auxiliary_Data_Transport_21_Even = 0x33E6,
        [Description("ADT/21o")]
        [MessageLength(0)]
        Auxiliary_Data_Transport_21_Odd = 0x33E7,
        [Description("ADT/27e")]
        [MessageLength(0)]
        Auxiliary_Data_Transport_27_Even = 0x33FC,
        [Description("ADT/27o")]
        [MessageLength(0)]
        Auxiliary_Data_Transport_27_Odd = 0x33FD,

        /// <summary>
        /// Reserved_1A through Reserved_1F fill header values 26–31, so every value from 21 to 31
        /// has a member.
        /// </summary>
        [Description("Reserved_1A")]
        [MessageLength(21.75)]
        Reserved_1A = 26,

        [Description("Reserved_1B")]
        [MessageLength(21.75)]
        Reserved_1B = 27,

        [Description("Reserved_1C")]
        [MessageLength(21.75)]
        Reserved_1C = 28,

        [Description("Reserved_1D")]
        [MessageLength(21.75)]
        Reserved_1D = 29,

        [Description("Reserved_1E")]
        [MessageLength(21.75)]
        Reserved_1E = 30,

        [Description("Reserved_1F")]
        [MessageLength(21.75)]
        Reserved_1F = 31,

        /// <summary>
        /// Reserved_1 through Reserved_15 cover values 228–242 in groups of four that share one
        /// MessageLength. The length rises by 5.5 per group (131.75, 137.25, 142.75, 148.25), and
        /// the last group has only three members.
        /// </summary>
        [Description("Reserved_1")]
        [MessageLength(131.75)]
        Reserved_1 = 228,

        [Description("Reserved_2")]
        [MessageLength(131.75)]
        Reserved_2 = 229,

        [Description("Reserved_3")]
        [MessageLength(131.75)]
        Reserved_3 = 230,

        [Description("Reserved_4")]
        [MessageLength(131.75)]
        Reserved_4 = 231,

        [Description("Reserved_5")]
        [MessageLength(137.25)]
        Reserved_5 = 232,

        [Description("Reserved_6")]
        [MessageLength(137.25)]
        Reserved_6 = 233,


        [Description("Reserved_7")]
        [MessageLength(137.25)]
        Reserved_7 = 234,

        [Description("Reserved_8")]
        [MessageLength(137.25)]
        Reserved_8 = 235,

        [Description("Reserved_9")]
        [MessageLength(142.75)]
        Reserved_9 = 236,

        [Description("Reserved_10")]
        [MessageLength(142.75)]
        Reserved_10 = 237,

        [Description("Reserved_11")]
        [MessageLength(142.75)]
        Reserved_11 = 238,

        [Description("Reserved_12")]
        [MessageLength(142.75)]
        Reserved_12 = 239,

        [Description("Reserved_13")]
        [MessageLength(148.25)]
        Reserved_13 = 240,

        [Description("Reserved_14")]
        [MessageLength(148.25)]
        Reserved_14 = 241,

        [Description("Reserved_15")]
        [MessageLength(148.25)]
        Reserved_15 = 242,

        [Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        Power_Transmitter_Extended_Capability = 0xFF32,

        /// <summary>
        /// This sentinel follows Power_Transmitter_Extended_Capability (0xFF32). It has no
        /// Description or MessageLength attribute, so reading either attribute for it finds none.
        /// </summary>
        NONE = 0xFF33
    }

    /// <summary>
    /// Reserved is 256, outside 0–255, so no received byte converts to it by cast. NAK is 0, so a
    /// default-initialised value reads as NAK.
    /// </summary>
    public enum DSR_Response
    {
        NAK = 0,
        POLL = 51,
        ND = 85,
        ACK = 255,

        Reserved = 256
    }

    /// <summary>
    /// Only 0 has a specific meaning; 1 stands for every other mode here.
    /// </summary>
    public enum FODModeFieldValues
    {
        Power_Receiver_is_powered_off = 0,
        Reserved = 1
    }

    /// <summary>
    /// PT_Identification (0x30), PT_Capability (0x31) and DataNotAvailable (0) match the low bytes
    /// of MsgType.Power_Transmitter_Identification (0xFF30), Power_Transmitter_Capability (0xFF31)
    /// and Power_Transmitter_Data_Not_Available (0xFF00). None, at 0x90, sits one past the highest
    /// proprietary code.
    /// </summary>
    public enum GeneralRequest
    {
        DataNotAvailable = 0,
        Proprietary_0x1E = 0x1E,
        Proprietary_0x1F = 0X1F,
        Proprietary_0x2E = 0x2E,
        Proprietary_0x2F = 0x2F,
        PT_Identification = 0x30,
        PT_Capability = 0x31,
        Proprietary_0x3F = 0x3F,
        Proprietary_0x4F = 0x4F,
        Proprietary_0x5F = 0x5F,
        Proprietary_0x6F = 0x6F,
        Proprietary_0x7F = 0x7F,
        Proprietary_0x8F = 0x8F,
        None = 0x90,
    }

    /// <summary>
    /// Mode_reserved has value 3 but is declared last, so Enum.GetValues returns it between Mode_2
    /// and Mode_4.
    /// </summary>
    public enum ModeFieldValues
    {
        Mode_0 = 0,
        Mode_1 = 1,
        Mode_2 = 2,
        Mode_4 = 4,
        Mode_reserved = 3
    }

    /// <summary>
    /// Values 7 and 9 have no member. Casting either number gives an unnamed value whose ToString
    /// is just the number.
    /// </summary>
    public enum EPT_Field
    {
        EPT_NULL = 0,
        EPT_CC = 1,
        EPT_IF = 2,
        EPT_OT = 3,
        EPT_OV = 4,
        EPT_OC = 5,
        EPT_BF = 6,
        EPT_NR = 8,
        EPT_AN = 10,
        EPT_RST = 11,
        EPT_REP = 12,
        EPT_NFC = 13,
        EPT_PTX_NFC = 14,
        EPT_RANDOM = 15
    }

    /// <summary>
    /// Values run 0 through 10 with no gaps, so each member is a valid index into a list of at
    /// least 11 entries. Appending a member at 11 leaves every existing index unchanged.
    /// </summary>
    public enum FinalListIndex
    {
        VOLTAGE = 0,
        SETCURRENT = 1,
        OBCURRENT = 2,
        IRVOLTAGESET = 3,
        IRCURRENTSET = 4,
        PA_CURRENT = 5,
        PB_CURRENT = 6,
        PA_VOLTAGE = 7,
        PB_VOLTAGE = 8,
        PA_PB_VOLTAGE = 9,
        IMP_DIFF = 10,
    }

    /// <summary>
    /// Each member is a single bit, from 0x1 through 0x40000 (19 bits), so several interrupts can
    /// be combined with bitwise OR. For example, ObjectDetected combined with MPkt_Tx_Done gives
    /// 0x4001. The type has no Flags attribute, so ToString on a combined value prints the bare
    /// number, 16385.
    /// </summary>
    public enum Interrupt_Assertion
    {
        Intr_ObjectDetected = 0x001,
        Intr_ObjectRemoved = 0x002,
        Intr_ASKMod_PreambleDone = 0x004,
        Intr_ASKMod_HeaderDone = 0x008,
        Intr_ASKMod_MessageDone = 0x010,
        Intr_ASKMod_TX_Done = 0x020,
        Intr_FSK_DeMod_Start = 0x040,
        Intr_FSK_DeMod_Response_Receive = 0x080,
        Intr_FSK_DeMod_Data_Receive = 0x100,
        Intr_FSK_DeMod_RX_Error = 0x200,
        Intr_FSK_DeMod_Receiver_Response_Timeout = 0x400,
        Intr_FPGA_Timer0_Done = 0x800,
        Intr_FPGA_Timer1_Done = 0x1000,
        Intr_FPGA_Timer2_Done = 0x2000,
        Intr_MPkt_Tx_Done = 0x4000,
        Intr_FPGA_Timer3_Done = 0x8000,
        Intr_FPGA_Timer4_Done = 0x10000,
        Intr_Coil_Connected = 0x20000,
        Intr_Coil_Disconnected = 0x40000
    }

    /// <summary>
    /// Members take implicit values 0–4. Set_Null is 0 and is therefore the default.
    /// </summary>
    public enum HW_PheripheralSet
    {
        Set_Null,
        Set_Load,
        Set_Coil_Select,
        Set_RLoad,
        NONE
    }

    #endregion

    #region EnumCommon

    /// <summary>
    /// Value 1 has no member, and NONE is 7.
    /// </summary>
    public enum EventType
    {
        Null = 0,
        Test_ID = 2,
        SubState_ID = 3,
        Step_No = 4,
        Progress = 5,
        User_Action = 6,
        NONE = 7
    }

    /// <summary>
    /// The seven units take 0–6, and None follows at 7.
    /// </summary>
    public enum Measurement_Unit
    {
        Hz = 0,
        Ohm = 1,
        Volt = 2,
        Amps = 3,
        Second = 4,
        Watt = 5,
        degreeCelsius = 6,
        None = 7
    }

    #endregion

    #region EnumCyclops

    /// <summary>
    /// UNKNOWN is 0, so an uninitialised category reads as UNKNOWN.
    /// </summary>
    [Serializable]
    public enum MsgCategory
    {
        UNKNOWN = 0,
        ASKMessage = 1,
        FSKMessage = 2,
        TPT_Detected = 3,
        TPT_Removed = 4,
        FW_Assertion = 5,
        BLE = 6,
        NFC = 7
    }

    #endregion

    #region Enum QIDemo

    /// <summary>
    /// On is 0, so a zero-initialised field of this type reads as On, not Off.
    /// </summary>
    public enum Eload
    {
        On = 0,
        Off = 1

    }

    /// <summary>
    /// The four load modes take 0–3. Disable and Others sit after them at 4 and 5.
    /// </summary>
    public enum EloadMode
    {
        CC_Mode = 0,
        CR_Mode = 1,
        CP_Mode = 2,
        CV_Mode = 3,
        Disable = 4,
        Others = 5
    }

    /// <summary>
    /// Each AVG channel is exactly 4 above its instantaneous counterpart (LoadVoltage 0 and
    /// LoadVoltageAVG 4, BaseBoardLoadCurrent 3 and BaseBoardLoadCurrentAVG 7). NONE is -1, so the
    /// default value 0 is LoadVoltage, not NONE.
    /// </summary>
    public enum EloadChannels
    {
        NONE = -1,
        LoadVoltage = 0,
        LoadCurrent = 1,
        BaseboardLoadVoltage = 2,
        BaseBoardLoadCurrent = 3,
        LoadVoltageAVG = 4,
        LoadCurrentAVG = 5,
        BaseboardLoadVoltageAVG = 6,
        BaseBoardLoadCurrentAVG = 7
    }

    /// <summary>
    /// No member has value 0, so a default-initialised value of this type names neither Inc nor
    /// Dec.
    /// </summary>
    public enum EloadCurrent
    {
        Inc = 1,
        Dec = 2
    }

    #endregion

    #region Enum CyclopsGUI_Config
    
     /// <summary>
     /// Members take implicit values 0–2. None has no Description, unlike the two actions.
     /// </summary>
     public enum ControllerSettings
    {
        [Description("Power Cycle Controller")]
        PowerCycleC3,
        [Description("Reset Controller")]
        ResetFirmware,
        None
    }

    /// <summary>
    /// Default is 0, so an unset mode reads as Default.
    /// </summary>
    public enum CustomChucksumMode
    {
        Default,
        CustomChucksumValue,
        ChucksumInversion,
        ChucksumValuetoZero,
    }

    /// <summary>
    /// The value order is the inverse of the cycle count: the count equals 512 shifted right by the
    /// value. For example, _128Cycles is 2, and 512 &gt;&gt; 2 gives 128.
    /// </summary>
    public enum CycleConfiguration
    {
        [Description("512 Cycles")]
        _512Cycles = 0,

        [Description("256 Cycles")]
        _256Cycles = 1,

        [Description("128 Cycles")]
        _128Cycles = 2,

        [Description("64 Cycles")]
        _64Cycles = 3
    }

    /// <summary>
    /// NONE is 0, so each single-byte member's value is one more than its byte number: B0 is 1 and
    /// B24 is 25.
    /// </summary>
    public enum ByteInd
    {
        NONE = 0, B0, B1, B2, B3, B4, B5, B6, B7, B8, B9, B10, B11, B12, B13, B14, B15, B16, B17, B18, B19, B20, B21, B22, B23, B24,
        /// <summary>
        /// The range members continue from 26 in declaration order, not in byte order; B1_B4 is 27
        /// and B0_B2 is 31.
        /// </summary>
        B1_B2,
        B1_B4,
        B1_B3,
        B2_B3,
        B3_B6,
        B0_B2,
        B3_B4,
        B3_B5,
        B0_B7,
        B0_B1,
        B4_B5,
        B4_B6,
        B5_B6,
        B6_B7,
        B6_B8,
        B7_B8,
    }

    /// <summary>
    /// Connection_Success is 0, so a default value reads as success. Values 5–99 have no member,
    /// and Unknown_Error starts at 100.
    /// </summary>
    [Serializable]
    public enum Error
    {
        Connection_Success = 0,
        Controller_Connection_Error = 1,
        Error_in_Reading_Calibration_Data = 2,
        Error_In_QC3_Mode = 3,
        Over_Current_Error = 4,
        Unknown_Error = 100,
        NONE = 101
    }

    /// <summary>
    /// Default is 0, and the three clock options count up from 1 as the rate named in each member
    /// decreases.
    /// </summary>
    public enum LSADC_SPI_CLOCK
    {
        Default=0,
        CLK_48MHZ_2p5MSPS=1,
        CLK_25MHZ_1p50MSPS=2,
        CLK_12MHZ_0p75MSPS=3,
    }

    /// <summary>
    /// Members take values 0–2, with StaticPackets at 0 as the default.
    /// </summary>
    public enum CustomPhaseType
    {
        StaticPackets = 0,
        DynamicPackets = 1,
        RuntimePackets = 2
    }

    #endregion
 }
