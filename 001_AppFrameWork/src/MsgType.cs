/*
 * Assigns a fixed integer to every message kind the program names, and attaches metadata to many
 * of them through attributes read elsewhere: a short form, a System.ComponentModel description, a
 * length figure and sometimes a header byte. The values fall into bands: small values up to 0xFF,
 * values with an 0xFF, 0xAA or 0xBB high byte, a 0x0FE1–0x1080 run carrying only descriptions and
 * lengths, and sequential values from 0xF000000 upward, mostly without attributes. Many names are
 * aliases that equal another member and so share its value. The type holds no state and runs no
 * code; Json.NET turns its values into names when it writes them.
 */
using System;


namespace AppFrameWork
{
    /// <summary>
    /// Json.NET's StringEnumConverter makes MsgType values go to and from JSON as member names
    /// rather than numbers; NA is written as "N/A" because of its EnumMember attribute. Names that
    /// share one value, such as Attach, attach and ATTACH, are the same value once converted. A
    /// value written under one alias may therefore come back under another alias's name, although
    /// it still compares equal. The underlying type is the default int; the largest value declared,
    /// 0xf00f101, fits well within it.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum MsgType
    {
        // 0x00 is undefined.
        // 0x01 is Signal Strength
        [PacketShortForm("NONE")]
        [System.ComponentModel.Description("NONE")]
        [MessageLength(0)]
        NONE = 0x00,

        /// <summary>
        /// The MessageLength figures in this band grow in steps of 5.5 per size class, starting at
        /// 21.75 for the one-byte class. For example, 0x20 moves up one class to 27.25, and 0x31
        /// moves up two classes to 32.75. The PROP/n short forms further down follow the same rule:
        /// PROP/12 at 0xA4 is 21.75 + 11 × 5.5 = 82.25, and PROP/16 at 0xC4 is 21.75 + 15 × 5.5 =
        /// 104.25. A new sized member should keep to this rule, or lookups on the length will
        /// disagree with its neighbours.
        /// </summary>
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        Signal_Strength = 0x01,
        // 0x02 is End Power Transfer
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        End_Power_Transfer = 0x02,
        // 0x03 is Control Error
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        Control_Error = 0x03,
        // 0x04 is 8-Bit Received Power
        [PacketShortForm("RP8")]
        [System.ComponentModel.Description("8 bit Received Power")]
        [MessageLength(21.75)]
        _8_bit_Received_Power = 0x04,
        // 0x05 is Charge Status
        [PacketShortForm("CHS")]
        [System.ComponentModel.Description("Charge Status")]
        [MessageLength(21.75)]
        Charge_Status = 0x05,
        // 0x06 is Power control hold-off packet
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        Power_Control_Hold_off = 0x06,
        // ox07 is General Request
        [System.ComponentModel.Description("General Request")]
        [MessageLength(21.75)]
        [PacketShortForm("GRQ")]
        General_Request = 0x07,
        // 0x08 is undefined.
        // 0x09 is LPP/HPP + requested change (To provide an entity that MAY have a PLIM, 
        // that allows the Qi system to operate in the LPP when feasible, 
        // and then renegotiate for HPP when desired.)
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        Renegotiate = 0x09,
        // 0x18 -- PROP
        [PacketShortForm("PROP/1e")]
        [System.ComponentModel.Description("PROP/1e")]
        [MessageLength(21.75)]
        Proprietary_0x18 = 0x18,
        // 0x19 -- PROP
        [PacketShortForm("PROP/1o")]
        [System.ComponentModel.Description("PROP/1o")]
        [MessageLength(21.75)]
        Proprietary_0x19 = 0x19,
        //0x20
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        Specific_Request = 0x20,
        //0x22
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        FOD_Status = 0x22,
        // 0x28 -- PROP
        [PacketShortForm("PROP/2e")]
        [System.ComponentModel.Description("PROP/2e")]
        [MessageLength(27.25)]
        Proprietary_0x28 = 0x28,
        // 0x29 -- PROP
        [PacketShortForm("PROP/2o")]
        [System.ComponentModel.Description("PROP/2o")]
        [MessageLength(27.25)]
        Proprietary_0x29 = 0x29,
        // 0x31 is 24-bit Received Power
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("24 bit Received Power")]
        [MessageLength(32.75)]
        _24_bit_Received_Power = 0x31,
        // 0x38 -- PROP
        [PacketShortForm("PROP/3")]
        [System.ComponentModel.Description("PROP/3")]
        [MessageLength(32.75)]
        Proprietary_0x38 = 0x38,
        // 0x48 -- PROP
        [PacketShortForm("PROP/4")]
        [System.ComponentModel.Description("PROP/4")]
        [MessageLength(38.25)]
        Proprietary_0x48 = 0x48,
        // 0x51 is Configuration
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        Configuration = 0x51,
        // 0x54 is WPID (MSB)
        [PacketShortForm("WPID")]
        [System.ComponentModel.Description("WPID(0x54)")]
        [MessageLength(43.75)]
        WPID_MSB = 0x54,
        // 0x55 is WPID (LSB)
        [PacketShortForm("WPID")]
        [System.ComponentModel.Description("WPID(0x55)")]
        [MessageLength(43.75)]
        WPID_LSB = 0x55,
        // 0x58 -- PROP
        [PacketShortForm("PROP/5")]
        [System.ComponentModel.Description("PROP/5")]
        [MessageLength(43.75)]
        Proprietary_0x58 = 0x58,
        // 0x68 -- PROP
        [PacketShortForm("PROP/6")]
        [System.ComponentModel.Description("PROP/6")]
        [MessageLength(49.25)]
        Proprietary_0x68 = 0x68,
        // 0x71 is Identification
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        Identification = 0x71,
        // 0x78 -- PROP
        [PacketShortForm("PROP/7")]
        [System.ComponentModel.Description("PROP/7")]
        [MessageLength(54.75)]
        Proprietary_0x78 = 0x78,
        // 0x81 is eXtended Identification
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        Extended_Identification = 0x81,
        // 0x84 -- PROP
        [PacketShortForm("PROP/8")]
        [System.ComponentModel.Description("PROP/8")]
        [MessageLength(60.25)]
        Proprietary_0x84 = 0x84,
        // 0x86 -- PROP
        [PacketShortForm("PROP/8")]
        [System.ComponentModel.Description("Proprietary(0x86)")]
        [MessageLength(60.25)]
        Proprietary_0x86 = 0x86,
        // 0xA4 -- PROP
        [PacketShortForm("PROP/12")]
        [System.ComponentModel.Description("PROP/12")]
        [MessageLength(82.25)]
        Proprietary_0xA4 = 0xA4,
        // 0xC4 -- PROP
        [PacketShortForm("PROP/16")]
        [System.ComponentModel.Description("PROP/16")]
        [MessageLength(104.25)]
        Proprietary_0xC4 = 0xC4,
        // 0xE2 -- PROP
        [PacketShortForm("PROP/20")]
        [System.ComponentModel.Description("PROP/20")]
        [MessageLength(126.25)]
        Proprietary_0xE2 = 0xE2,
        // 0xFF1E -- PROP
        [PacketShortForm("PROP/1e")]
        [System.ComponentModel.Description("PROP/1e")]
        [MessageLength(21.75)]
        Proprietary_0x1E = 0xFF1E,
        // 0xFF1F -- PROP
        [PacketShortForm("PROP/1o")]
        [System.ComponentModel.Description("PROP/1o")]
        [MessageLength(21.75)]
        Proprietary_0x1F = 0xFF1F,
        // 0x2E -- PROP
        [PacketShortForm("PROP/2e")]
        [System.ComponentModel.Description("PROP/2e")]
        [MessageLength(27.25)]
        Proprietary_0x2E = 0xFF2E,
        // 0x2F -- PROP
        [PacketShortForm("PROP/2o")]
        [System.ComponentModel.Description("PROP/2o")]
        [MessageLength(27.25)]
        Proprietary_0x2F = 0xFF2F,
        // 0x3F -- PROP
        [PacketShortForm("PROP/3")]
        [System.ComponentModel.Description("PROP/3")]
        [MessageLength(32.75)]
        Proprietary_0x3F = 0xFF3F,
        // 0x4F -- PROP
        [PacketShortForm("PROP/4")]
        [System.ComponentModel.Description("PROP/4")]
        [MessageLength(38.25)]
        Proprietary_0x4F = 0xFF4F,
        // 0x5F -- PROP
        [PacketShortForm("PROP/5")]
        [System.ComponentModel.Description("PROP/5")]
        [MessageLength(43.75)]
        Proprietary_0x5F = 0xFF5F,
        // 0x6F -- PROP
        [PacketShortForm("PROP/6")]
        [System.ComponentModel.Description("PROP/6")]
        [MessageLength(49.25)]
        Proprietary_0x6F = 0xFF6F,
        // 0x7F -- PROP
        [PacketShortForm("PROP/7")]
        [System.ComponentModel.Description("PROP/7")]
        [MessageLength(54.75)]
        Proprietary_0x7F = 0xFF7F,
        // 0x8F -- PROP
        [PacketShortForm("PROP/9")]
        [System.ComponentModel.Description("PROP/9")]
        [MessageLength(60.25)]
        Proprietary_0x8F = 0xFF8F,
        // 0xFF00 PTx Data Not Aavailable
        [PacketShortForm("NULL")]
        [System.ComponentModel.Description("Power Transmitter Data Not Available")]
        [MessageLength(21.75)]
        Power_Transmitter_Data_Not_Available = 0xFF00,
        // 0xFF30 PTx Identification
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Power Transmitter Identification")]
        [MessageLength(32.75)]
        Power_Transmitter_Identification = 0xFF30,
        // 0xFF31 PTx Capability
        [PacketShortForm("CAP")]
        [System.ComponentModel.Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        Power_Transmitter_Capability = 0xFF31,
        // 0xFF02 USER ID pkt - CAN TX
        [PacketShortForm("PP TX")]
        [System.ComponentModel.Description("PP TX")]
        [MessageLength(0)]
        PP_TX = 0xFF02,
        // 0xFFF1 Tx Type
        [PacketShortForm("TX Type")]
        [System.ComponentModel.Description("Tx Type")]
        [MessageLength(0)]
        Tx_Type = 0xFFF1,
        // 0xFF01 USER ID pkt - BLE
        [PacketShortForm("PP ID")]
        [System.ComponentModel.Description("PP ID")]
        [MessageLength(0)]
        PP_ID = 0xFF01,
        // 0xFF0A PP_SET pkt - BLE 
        [PacketShortForm("PP SET")]
        [System.ComponentModel.Description("PP SET")]
        [MessageLength(0)]
        PP_SET = 0xFF0A,
        // 0xFF05
        [PacketShortForm("Charge stop")]
        [System.ComponentModel.Description("Charge stop")]
        [MessageLength(0)]
        Charge_stop = 0xFF05,
        // 0xBB03 
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error")]
        [MessageLength(0)]
        FSK_Error = 0xBB03,
        // 0xBBC1
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 01")]
        [MessageLength(0)]
        FSK_Error_01 = 0xBBC1,
        // 0xBBC2
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 02")]
        [MessageLength(0)]
        FSK_Error_02 = 0xBBC2,
        // 0xBBC3
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 04")]
        [MessageLength(0)]
        FSK_Error_04 = 0xBBC3,
        // 0xBBC4
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 08")]
        [MessageLength(0)]
        FSK_Error_08 = 0xBBC4,
        // 0xBBC5
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 10")]
        [MessageLength(0)]
        FSK_Error_10 = 0xBBC5,
        // 0xBBC6
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 20")]
        [MessageLength(0)]
        FSK_Error_20 = 0xBBC6,
        // 0xBBC7
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 40")]
        [MessageLength(0)]
        FSK_Error_40 = 0xBBC7,
        // 0xBBC8
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 80")]
        [MessageLength(0)]
        FSK_Error_80 = 0xBBC8,
        // 0xAAE7
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        ACK = 0xAAE7,
        // 0xAAE8
        [PacketShortForm("NAK")]
        [System.ComponentModel.Description("NAK")]
        [MessageLength(0)]
        NAK = 0xAAE8,
        // 0xAAE9
        [PacketShortForm("ND")]
        [System.ComponentModel.Description("ND")]
        [MessageLength(0)]
        ND = 0xAAE9,
        // 0xAAF0
        [PacketShortForm("MPP ACK")]
        [System.ComponentModel.Description("MPP ACK")]
        [MessageLength(0)]
        MPP_ACK = 0xAAF0,
        // 0xAAF1
        [PacketShortForm("APP")]
        [System.ComponentModel.Description("APP")]
        [MessageLength(0)]
        APP = 0xAAF1,
        // 0xAAF2
        [PacketShortForm("SGC")]
        [System.ComponentModel.Description("SGC")]
        [MessageLength(0)]
        SGC = 0xAAF2,
        // 0xAAF3
        [PacketShortForm("DDSSS")]
        [System.ComponentModel.Description("DDSSS")]
        [MessageLength(0)]
        DDSSS = 0xAAF3,
        // 0xAAFF
        [PacketShortForm("ATN")]
        [System.ComponentModel.Description("ATN")]
        [MessageLength(0)]
        ATN = 0xAAFF,
        // 0xAAAA0 Reserved
        [PacketShortForm("Reserved")]
        [System.ComponentModel.Description("Reserved")]
        Reserved = 0xAAAA0,
        // 0xAAAA1 Reserved Response
        [PacketShortForm("Reserved_Response_1")]
        [System.ComponentModel.Description("Reserved Response1")]
        Reserved_Response_1 = 0xAAAA1,
        // 0xAAAA2 Reserved Response
        [PacketShortForm("Reserved_Response_2")]
        [System.ComponentModel.Description("Reserved Response2")]
        Reserved_Response_2 = 0xAAAA2,
        // 0xAAAA3 Re-Ping pkt MPP ADD
        [PacketShortForm("Reping")]
        [System.ComponentModel.Description("RePing Time")]
        [MessageLength(0)]
        Re_Ping_time = 0xAAAA3,
        /// <summary>
        /// Starts the run from 0x0FE1 to 0x1080. Every member in it has MessageLength(0) and a
        /// Description but no PacketShortForm, so a lookup of the short form finds nothing here.
        /// Some descriptions differ from the member names: MPP_FOD is described as "Power Offset"
        /// and Load_Ramp_End as "Load Set Done". Text taken from the description therefore does not
        /// always match the name. Not every value in the range is used: 0x0FE9, 0x0FEE, 0x1000 and
        /// 0x103C have no member.
        /// </summary>
        [System.ComponentModel.Description("Ping Detected")]
        [MessageLength(0)]
        Ping_Detected = 0x0FE1,
        // 0F E2
        [System.ComponentModel.Description("Shutdown")]
        [MessageLength(0)]
        Shutdown = 0x0FE2,
        // 0F E3
        [System.ComponentModel.Description("GroupCmdTimingPkt")]
        [MessageLength(0)]
        GroupCmdTimingPkt = 0x0FE3,
        // 0F E4
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        Unknown = 0x0FE4,
        // 0FE5   Assertion Test Sequence	Result of full test run
        [System.ComponentModel.Description("Assertion Test Sequence")]
        [MessageLength(0)]
        Assertion_Test_Sequence = 0x0FE5,
        // 0FE6			Test Execution State	Busy/Idle
        [System.ComponentModel.Description("Test Execution State")]
        [MessageLength(0)]
        Test_Execution_State = 0x0FE6,
        // 0FE7	ScopeTrigger		
        [System.ComponentModel.Description("ScopeTrigger")]
        [MessageLength(0)]
        Scope_Trigger = 0x0FE7,
        // 0FE8			Interrupt Message
        [System.ComponentModel.Description("Interrupt Message")]
        [MessageLength(0)]
        Interrupt_Message = 0x0FE8,
        // 0fea
        [System.ComponentModel.Description("Test Status")]
        [MessageLength(0)]
        Test_Status = 0x0FEA,
        // 0feb 
        [System.ComponentModel.Description("Test Execution")]
        [MessageLength(0)]
        Test_Execution = 0x0FEB,
        // 0fec			HW Peripheral Control		
        [System.ComponentModel.Description("HW Peripheral Control")]
        [MessageLength(0)]
        HW_Peripheral_Control = 0x0FEC,
        // 0fed	Frequency in kHz		
        [System.ComponentModel.Description("F OperatingFrequency")]
        [MessageLength(0)]
        F_OperatingFrequency = 0x0FED,
        // OFEF	Ambient Temperature sensor reading		
        [System.ComponentModel.Description("Amb Temperature")]
        [MessageLength(0)]
        Amb_Temperature = 0x0FEF,
        // 0FF0	Ambient Temperature Fault		
        [System.ComponentModel.Description("Amb Fault")]
        [MessageLength(0)]
        Amb_Fault = 0x0FF0,
        // 0ff1	Coil Temperarture		
        [System.ComponentModel.Description("Coil Temperature")]
        [MessageLength(0)]
        Coil_Temperature = 0x0FF1,
        // ff2	Coli Temperature Fault		
        [System.ComponentModel.Description("Coil Fault")]
        [MessageLength(0)]
        Coil_Fault = 0x0FF2,
        // 0ff3	HW-SS Info: HW-SS Info: Rectified voltage and Current value	
        [System.ComponentModel.Description("Signal Strength Rectified Voltage")]
        [MessageLength(0)]
        Signal_Strength_Rectified_Voltage = 0x0FF3,
        // 0ff4	Sig Strength beat tiem count (512-7FF)		
        [System.ComponentModel.Description("Signal Strength Value")]
        [MessageLength(0)]
        Signal_Strength_Value = 0x0FF4,
        // 0ff5	FOD TC Numbe, Pwr values metal,FOD	
        [System.ComponentModel.Description("FOD Test Case Info")]
        [MessageLength(0)]
        FOD_Test_Case_Info = 0x0FF5,
        //0FF6	Authentication Execution status	
        [System.ComponentModel.Description("Authentication status")]
        [MessageLength(0)]
        Authentication_status = 0x0FF6,
        // Result of the ADC Trigger threshold status
        //0FF7 //ADC Trigger threshold status
        [System.ComponentModel.Description("Threshold status")]
        [MessageLength(0)]
        Threshold_status = 0x0FF7,
        // 0FF8		Rectifed voltage and current values	
        [System.ComponentModel.Description("Rectified Voltage Current")]
        [MessageLength(0)]
        Rectified_Volt_Current = 0x0FF8,
        // 0FF9 Rectified & received power values
        [System.ComponentModel.Description("Rectified Pwr Received Pwr")]
        [MessageLength(0)]
        Rectified_Pwr_Received_Pwr = 0x0FF9,
        // 0FFa	MPp Calibration Configuration	
        [System.ComponentModel.Description("calibration Info")]
        [MessageLength(0)]
        calibration_Info = 0x0FFA,
        //0FFB // Voltage regulation config + sample count
        [System.ComponentModel.Description("Voltage regulation")]
        [MessageLength(0)]
        Voltage_regulation = 0x0FFB,
        //0FFC  // loss value config
        [System.ComponentModel.Description("Loss Value")]
        [MessageLength(0)]
        Loss_Value = 0x0FFC,
        //0FFD  // Adjustment Loss Mode config
        [System.ComponentModel.Description("Adjustment loss")]
        [MessageLength(0)]
        Adjustment_Loss = 0x0FFD,
        //0FFE  // CE In Range Config
        [System.ComponentModel.Description("CE InRange")]
        [MessageLength(0)]
        CE_InRange = 0x0FFE,
        /// <summary>
        /// Described as "Load Set Done", not by its own name. Its value 0x0fff ends the 0x0FE1 run,
        /// and the next member starts at 0x1001, so 0x1000 has no member. Load_Ramp_Endpacket
        /// further down is a separate member with the value 0xf000059, not an alias of this one.
        /// The two therefore compare unequal.
        /// </summary>
        [System.ComponentModel.Description("Load Set Done")]
        [MessageLength(0)]
        Load_Ramp_End = 0x0fff,
        // 1001	Power Offset	
        [System.ComponentModel.Description("Power Offset")]
        [MessageLength(0)]
        MPP_FOD = 0x1001,
        //1002	MPP XCEV Time out	// MPP XCEV Ideal
        [System.ComponentModel.Description("MPP XCEV Ideal")]
        [MessageLength(0)]
        MPP_XCEV_Ideal = 0x1002,
        //1003	MPP Parity Invert	
        [System.ComponentModel.Description("MPP Parity Invert")]
        [MessageLength(0)]
        MPP_Parity_Invert = 0x1003,
        //1004	MPP Cloak Entry	
        [System.ComponentModel.Description("MPP Cloak Enter")]
        [MessageLength(0)]
        MPP_Cloak_Enter = 0x1004,
        //1005	MPP Cloak Exit	
        [System.ComponentModel.Description("MPP Cloak Exit")]
        [MessageLength(0)]
        MPP_Cloak_Exit = 0x1005,
        //1006	MPP Checksum Invert	
        [System.ComponentModel.Description("MPP_Checksum_Invert")]
        [MessageLength(0)]
        MPP_Checksum_Invert = 0x1006,
        //1007	MPP FCLK	
        [System.ComponentModel.Description("MPP_FCLK")]
        [MessageLength(0)]
        MPP_FCLK = 0x1007,
        //1008	Fop DutyCycle	
        [System.ComponentModel.Description("Fop_DutyCycle")]
        [MessageLength(0)]
        Fop_DutyCycle = 0x1008,
        //1009	Coil Voltage Peak to Peak	
        [System.ComponentModel.Description("CoilVoltpkpk")]
        [MessageLength(0)]
        CoilVoltpkpk = 0x1009,
        //100A	FWLog	
        [System.ComponentModel.Description("FWLog")]
        [MessageLength(0)]
        FWLog = 0x100a,
        //100B	DiodeMode_Info	
        [System.ComponentModel.Description("DiodeMode_Info")]
        [MessageLength(0)]
        DiodeMode_Info = 0x100b,
        //100C	Eload_Status	
        [System.ComponentModel.Description("Eload_Status")]
        [MessageLength(0)]
        Eload_Status = 0x100c,
        //100D	MPLA Loss Values	
        [System.ComponentModel.Description("MPLA_Loss_Values")]
        [MessageLength(0)]
        MPLA_Loss_Values = 0x100d,
        //100E	Error code	
        [System.ComponentModel.Description("Error")]
        [MessageLength(0)]
        QDef_Error = 0x100e,
        //1011	Execution count no	
        [System.ComponentModel.Description("Execution\u00A0count\u00A0no")]
        [MessageLength(0)]
        Execution_count_no = 0x1011,
        //1012	MPLA AC DC Current	
        [System.ComponentModel.Description("MPLA AC DC Current")]
        [MessageLength(0)]
        MPLA_AC_DC_Current = 0x1012,
        //1013	MPLA Losses	
        [System.ComponentModel.Description("MPLA Losses")]
        [MessageLength(0)]
        MPLA_Losses = 0x1013,
        //1014	MPLA Vin Ppt	
        [System.ComponentModel.Description("MPLA Vin Ppt")]
        [MessageLength(0)]
        MPLA_Vin_Ppt = 0x1014,
        //1015	MPLA PFO Offset	
        [System.ComponentModel.Description("MPLA PFO Offset")]
        [MessageLength(0)]
        MPLA_PFO_Offset = 0x1015,
        //1016	RMS Data	
        [System.ComponentModel.Description("RMS Data")]
        [MessageLength(0)]
        RMS_Data = 0x1016,
        //1017 MPP XCE Stabilized
        [System.ComponentModel.Description("MPP XCE Stabilized")]
        [MessageLength(0)]
        MPP_XCE_Stabilized = 0x1017,
        //1018 Voltage Change
        [System.ComponentModel.Description("Voltage Change")]
        [MessageLength(0)]
        Voltage_Change = 0x1018,
        //1019 MPP XCE Stabilized Timeout
        [System.ComponentModel.Description("MPP XCE Stabilized Timeout")]
        [MessageLength(0)]
        MPP_XCE_Stabilized_Timeout = 0x1019,
        //101A Force Response Change
        [System.ComponentModel.Description("Force Response Change")]
        [MessageLength(0)]
        Force_Response_Change = 0x101A,
        //101B Phy Mode Enable
        [System.ComponentModel.Description("Phy Mode Enable")]
        [MessageLength(0)]
        Phy_Mode_Enable = 0x101B,
        //101C Phy Mode Disable
        [System.ComponentModel.Description("Phy Mode Disable")]
        [MessageLength(0)]
        Phy_Mode_Disable = 0x101C,
        //101D CTx and Cclamp
        [System.ComponentModel.Description("Ctx_Cclamp")]
        [MessageLength(0)]
        Ctx_Cclamp = 0x101D,
        //101E FPDI
        [System.ComponentModel.Description("FPDI")]
        [MessageLength(0)]
        FPDI = 0x101E,
        //101F PWM
        [System.ComponentModel.Description("PWM")]
        [MessageLength(0)]
        PWM_Config = 0x101f,
        //1020	    //Qdef-first-set-value, Qdef-first-value-captured, Qdef-2nd-set-value, Qdef-2nd-value-captured, Qdef-Count
        [System.ComponentModel.Description("First Set Value")]
        [MessageLength(0)]
        Qdef_First_Set_Value = 0x1020,
        //1021	Q-measured Value, Resistance
        [System.ComponentModel.Description("Q-Measured Value")]
        [MessageLength(0)]
        QMeasured = 0x1021,
        //1022	K_est
        [System.ComponentModel.Description("K_est")]
        [MessageLength(0)]
        K_est = 0x1022,
        //1023	K-est second set value
        [System.ComponentModel.Description("K-est second set value")]
        [MessageLength(0)]
        Kest_First_Set_Value = 0x1023,
        //1024	Eye plot channel details
        [System.ComponentModel.Description("Eye Plot Channel Details")]
        [MessageLength(0)]
        Eye_Plot_Channel_Details = 0x1024,
        //1025	Channel being throtted
        [System.ComponentModel.Description("Throttling Power Stopped")]
        [MessageLength(0)]
        Throttling_Power_Stopped = 0x1025,
        //1026	Other channel who gets the power
        [System.ComponentModel.Description("Throttling Power Started")]
        [MessageLength(0)]
        Throttling_Power_Started = 0x1026,
        //1027	CRx status
        [System.ComponentModel.Description("CRx Status")]
        [MessageLength(0)]
        CRx_Status = 0x1027,
        //1028	Modulation Type
        [System.ComponentModel.Description("Modulation Type")]
        [MessageLength(0)]
        Modulation_Type = 0x1028,
        //1029	FSK cycle depth and polarity
        [System.ComponentModel.Description("FSK cycle depth and polarity")]
        [MessageLength(0)]
        FSKCycle_Depth_And_Polarity = 0x1029,
        //102A	Parity and checksum inversion
        [System.ComponentModel.Description("Parity and checksum inversion")]
        [MessageLength(0)]
        Parity_And_Checksum_Inversion = 0x102a,
        //102B	FW Info
        [System.ComponentModel.Description("FW Info")]
        [MessageLength(0)]
        FWInfo = 0x102b,
        //102C RMS Assertion
        [System.ComponentModel.Description("RMS Assertion")]
        [MessageLength(0)]
        RMSAssertion = 0x102c,
        //102D	Remove PRx
        [System.ComponentModel.Description("Remove_PRx")]
        [MessageLength(0)]
        Remove_PRx = 0x102d,
        //102E	Cloak Ping detected at standby	
        [System.ComponentModel.Description("Cloak Ping Detach")]
        [MessageLength(0)]
        Cloak_Ping_Detach = 0x102E,
        //102F	Cloak Ping attach
        [System.ComponentModel.Description("Cloak Ping Attach")]
        [MessageLength(0)]
        Cloak_Ping_Attach = 0x102F,
        //1030	Cloak Detect Ping detach	
        [System.ComponentModel.Description("Cloak Detect Ping Detected")]
        [MessageLength(0)]
        Cloak_Detect_Ping_Detach = 0x1030,
        //1031	Cloak Detect Ping Attach 
        [System.ComponentModel.Description("Cloak Detect Ping Attach")]
        [MessageLength(0)]
        Cloak_Detect_Ping_Attach = 0x1031,
        //1032	User Notify None	
        [PacketShortForm("User Notify None")]
        [System.ComponentModel.Description("User Notify None")]
        [MessageLength(0)]
        User_Notify_None = 0x1032,
        //1033	User Notify Cloak Entry 
        [PacketShortForm("User Notify Cloak Entry")]
        [System.ComponentModel.Description("User Notify Cloak Entry")]
        [MessageLength(0)]
        User_Notify_Cloak_Entry = 0x1033,
        //1034	User Notify Cloak Exit	
        [PacketShortForm("User Notify Cloak Exit")]
        [System.ComponentModel.Description("User Notify Cloak Exit")]
        [MessageLength(0)]
        User_Notify_Cloak_Exit = 0x1034,
        //1035	User Notify EDS Request 1	
        [PacketShortForm("User Notify EDS Request 1")]
        [System.ComponentModel.Description("User Notify EDS Request 1")]
        [MessageLength(0)]
        User_Notify_EDS_Request_1 = 0x1035,
        //1036	User Notify EDS Request 2	
        [PacketShortForm("User Notify EDS Request 2")]
        [System.ComponentModel.Description("User Notify EDS Request 2")]
        [MessageLength(0)]
        User_Notify_EDS_Request_2 = 0x1036,
        //1037	Reached OC detect
        [System.ComponentModel.Description("Reached OC")]
        [MessageLength(0)]
        Reached_OC = 0x1037,
        //1038 Dither
        [System.ComponentModel.Description("Dither")]
        [MessageLength(0)]
        Dither = 0x1038,
        //1039  Hardware OVP Enabled
        [System.ComponentModel.Description("Hardware OVP Enabled")]
        [MessageLength(0)]
        Hardware_OVP_Enabled = 0x1039,
        //103A	Estimated Transmitted Power Value
        [System.ComponentModel.Description("Estimated Transmitted Power Value")]
        [MessageLength(0)]
        Estimated_Transmitted_Power_Value = 0x103A,
        //103B	MPP Timeout
        [System.ComponentModel.Description("MPP Test Timeout")]
        [MessageLength(0)]
        MPP_Test_Timeout = 0x103B,
        //103D	Get_Request Assertion
        [System.ComponentModel.Description("Get_Request Assertion")]
        [MessageLength(0)]
        Assertion_Get_Request = 0x103D,
        //103E Negotiable Load Timeout Assertion
        [System.ComponentModel.Description("Negotiable Load Timeout Assertion")]
        [MessageLength(0)]
        MPP_Negotiable_Load_Timeout = 0x103E,
        //103F  Short Fixture Status 
        [System.ComponentModel.Description("Short Fixture Status")]
        [MessageLength(0)]
        Short_Fixture_Status = 0x103F,
        //1040 MPP XCE Ideal Timeout
        [System.ComponentModel.Description("MPP XCEV Ideal Timeout")]
        [MessageLength(0)]
        MPP_XCEV_Ideal_Timeout = 0x1040,
        //MPP Runtime Info	
        [System.ComponentModel.Description("MPP Runtime Info")]
        [MessageLength(0)]
        MPP_Runtime_Info = 0x1041,
        //0x1042 Insert count
        [System.ComponentModel.Description("Insert Count")]
        [MessageLength(0)]
        Insert_Count = 0x1042,
        //0x1043 Calib RMS Count
        [System.ComponentModel.Description("Calib RMS Count")]
        [MessageLength(0)]
        Calib_RMS_Count = 0x1043,
        // Freq dutycycle
        [System.ComponentModel.Description("Frequency DutyCycle")]
        [MessageLength(0)]
        Assertion_Freq_DutyCycle = 0x1044,
        //0x1045 - Miscellanious assertion
        [System.ComponentModel.Description("Miscellanious")]
        [MessageLength(0)]
        Miscellanious = 0x1045,
        //0x1046 FSK Cycle Config
        [System.ComponentModel.Description("FSK Cycle Configuration")]
        [MessageLength(0)]
        FSK_Cycle_Configuration = 0x1046,
        //0x1047 Resonant Freq
        [System.ComponentModel.Description("Resonant frequency peak values")]
        [MessageLength(0)]
        Resonant_frequency_peak_values = 0x1047,
        //0x1048 SW Trigger for Resonant Freq
        [System.ComponentModel.Description("Resonant frequency value")]
        [MessageLength(0)]
        Resonant_frequency = 0x1048,
        //0x1049 Alpha - DeltaQ, Alpha - TimeStep
        [System.ComponentModel.Description("Delta Q")]
        [MessageLength(0)]
        Delta_Q = 0x1049,
        //0x104A Mated Q Assertion
        [System.ComponentModel.Description("Mated Q")]
        [MessageLength(0)]
        Mated_Q = 0x104A,
        //0x104B Depth Polarity config
        [System.ComponentModel.Description("Depth_Pol")]
        [MessageLength(0)]
        Depth_Pol = 0x104B,
        //0x104C Phase info and count
        [System.ComponentModel.Description("Phase_Info")]
        [MessageLength(0)]
        Phase_Info = 0x104C,
        //0x104D Dead Delay Config
        [System.ComponentModel.Description("Dead Delay")]
        [MessageLength(0)]
        DeadDelay = 0x104D,
        //0x104E Alpha and beta 
        [System.ComponentModel.Description("Alpha and Beta Value")]
        [MessageLength(0)]
        Alpha_Beta = 0x104E,
        //0x104F DP Loss
        [System.ComponentModel.Description("Delta P Loss")]
        [MessageLength(0)]
        DeltaPLoss = 0x104F,
        //0x1050 DP Loss Mask cycles
        [System.ComponentModel.Description("Mask start and stop")]
        [MessageLength(0)]
        MaskStartStop = 0x1050,
        //0x1051 Phase and Gain value
        [System.ComponentModel.Description("Phase and Voltage Gain")]
        [MessageLength(0)]
        Phase_Voltage_Gain = 0x1051,
        //0x1052 User Action Pass/Fail
        [System.ComponentModel.Description("User Action status")]
        [MessageLength(0)]
        User_Action_status = 0x1052,
        //0x1053 MPP Eload timeout
        [System.ComponentModel.Description("MPP Eload Timeout")]
        [MessageLength(0)]
        MPP_Eload_Timeout = 0x1053,
        //0x1054 XID Vrect
        [System.ComponentModel.Description("XID Vrect")]
        [MessageLength(0)]
        XID_Vrect = 0x1054,
        //0x1055 Parallel Circuit info.
        [System.ComponentModel.Description("Parallel Circuit")]
        [MessageLength(0)]
        Parallel_Circuit = 0x1055,
        //0x1056 Power Mode Status
        [System.ComponentModel.Description("Power Mode Status")]
        [MessageLength(0)]
        Power_Mode_Status = 0x1056,
        //0x1057 DP Loss Load
        [System.ComponentModel.Description("DP Loss Load Status")]
        [MessageLength(0)]
        DP_Loss_Load_Status = 0x1057,
        //0x1058 Load off loss error.
        [System.ComponentModel.Description("DP Loss Error Status")]
        [MessageLength(0)]
        DP_Loss_Error_Status = 0x1058,
        //0x1059 CRx switching status.
        [System.ComponentModel.Description("CRx switching status")]
        [MessageLength(0)]
        CRx_switching_status = 0x1059,
        //0x1060 CRx Desired Power
        [System.ComponentModel.Description("CRx Desired Power")]
        [MessageLength(0)]
        CRx_Desired_Power = 0x1060,
        //0x1061 CRx Switching Cap.
        [System.ComponentModel.Description("CRx Switching Cap")]
        [MessageLength(0)]
        CRx_Switching_Cap = 0x1061,
        //0x1062 CRx Switching Cap Low
        [System.ComponentModel.Description("CRx Switching Cap Low")]
        [MessageLength(0)]
        CRx_Switching_Cap_Low = 0x1062,
        //0x1063 CRx Switching Cap High
        [System.ComponentModel.Description("CRx Switching Cap High")]
        [MessageLength(0)]
        CRx_Switching_Cap_High = 0x1063,
        //0x1064 DPLoss status during switching.
        [System.ComponentModel.Description("DP Loss Status")]
        [MessageLength(0)]
        DP_Loss_Status = 0x1064,
        //0x1065 Execution start
        [System.ComponentModel.Description("Execution start")]
        [MessageLength(0)]
        Execution_start = 0x1065,
        //0x1066 PFM Losses
        [System.ComponentModel.Description("PFM Losses")]
        [MessageLength(0)]
        PFM_Losses = 0x1066,
        //0x1067 Mated Q Result
        [System.ComponentModel.Description("Mated Q Result")]
        [MessageLength(0)]
        MatedQ_Result = 0x1067,
        //0x1068 Mode and Ping Test
        [System.ComponentModel.Description("Mode and Ping type")]
        [MessageLength(0)]
        Mode_PingType = 0x1068,
        //0x1069 Mated Q Status
        [System.ComponentModel.Description("MatedQ Status")]
        [MessageLength(0)]
        MatedQ_Status = 0x1069,
        //0x106A QMeasured Log Value
        [System.ComponentModel.Description("Q-Measured log Value")]
        [MessageLength(0)]
        QMeasured_log = 0x106A,
        //0x106B FMeasured_log	
        [System.ComponentModel.Description("Resonant frequency log value")]
        [MessageLength(0)]
        FMeasured_log = 0x106B,
        //0x106C    //Q-def Value, Resistance		
        [System.ComponentModel.Description("Q-deflection Value")]
        [MessageLength(0)]
        Qdeflection_Value = 0x106C,
        //0x106D     //Resonant Freq definition		
        [System.ComponentModel.Description("F-deflection Value")]
        [MessageLength(0)]
        Fdeflection_Value = 0x106D,
        //0x106E Temperature related information	
        [System.ComponentModel.Description("MPP Temperature Info")]
        [MessageLength(0)]
        MPP_Temperature_Info = 0x106E,
        //106F TA Calib Start Timeout
        [System.ComponentModel.Description("TA CalibStart Timeout")]
        [MessageLength(0)]
        TA_CalibStart_Timeout = 0x106F,
        //1070 TA Calib Complete Timeout.
        [System.ComponentModel.Description("TA CalibComplete Timeout")]
        [MessageLength(0)]
        TA_CalibComplete_Timeout = 0x1070,
        //1071 MPP Gain Measurement
        [System.ComponentModel.Description("MPP GainMeasurement")]
        [MessageLength(0)]
        MPP_GainMeasurement = 0x1071,
        //1072 Power Assertion
        [System.ComponentModel.Description("Power")]
        [MessageLength(0)]
        Power = 0x1072,
        //1073 Active Power Mode
        [System.ComponentModel.Description("Active Power Mode")]
        [MessageLength(0)]
        Active_Power_Mode = 0x1073,
        //1074 Gain and Impedance
        [System.ComponentModel.Description("Gain and Impedance")]
        [MessageLength(0)]
        Gain_and_Impedance = 0x1074,
        //1075	User Action
        [System.ComponentModel.Description("User Action")]
        [MessageLength(0)]
        User_Action = 0x1075,
        //1076	sw-trigger-assertions
        [System.ComponentModel.Description("Sw trigger assersions")]
        [MessageLength(0)]
        Sw_Trigger_assersions = 0x1076,
        //1077	Vrect VTarget.
        [System.ComponentModel.Description("Vrect VTarget")]
        [MessageLength(0)]
        Vrect_VTarget = 0x1077,
        //1078	Interrupt Assertion	
        [System.ComponentModel.Description("Interrupt Assertion")]
        [MessageLength(0)]
        Interrupt_Assertion = 0x1078,
        //1079 Connect Irect Jumper
        [System.ComponentModel.Description("Connect Irect Jumper")]
        [MessageLength(0)]
        Connect_Irect_Jumper = 0x1079,
        //107A TA Preamble Count
        [System.ComponentModel.Description("TA Preamble Count Config")]
        [MessageLength(0)]
        TA_Preamble_Count_Config = 0x107A,
        //107B Subtone,Frequency Count
        [System.ComponentModel.Description("Ping and Frequency count Assertion")]
        [MessageLength(0)]
        Sub_FrequencyCnt = 0x107B,
        //107C Vctx peak Values
        [System.ComponentModel.Description("Vctx Peak Values Assertion")]
        [MessageLength(0)]
        Sub_VcTxPeakValues = 0x107C,
        //107D Coil Current Peak Values
        [System.ComponentModel.Description("Coil Current Peak Values Assertion")]
        [MessageLength(0)]
        Sub_CoilCurrentPeakValues = 0x107D,
        //107E  Repeat Count
        [System.ComponentModel.Description("TC Repeat Count")]
        [MessageLength(0)]
        TC_Repeat_Count = 0x107E,
        // 107F ADC Coil Data Assertion
        [System.ComponentModel.Description("ADC Coil Data Assertion")]
        [MessageLength(0)]
        ADC_Coil_Data_Assrn = 0x107F,
        //1080 ADC PHy trigger assertion
        [System.ComponentModel.Description("AC ADC PHY Trigger Assertion")]
        [MessageLength(0)]
        ADC_ASRN_Config = 0x1080,


        // 0x15	Data Stream Response
        [PacketShortForm("DSR")]
        [System.ComponentModel.Description("DSR")]
        [MessageLength(21.75)]
        Data_Stream_Response = 0x15,
        // 0x16 -- ADT
        [PacketShortForm("ADT/1e")]
        [System.ComponentModel.Description("ADT/1e")]
        [MessageLength(21.75)]
        Auxiliary_Data_Transport_1_Even = 0x16,
        // 0x17 -- ADT
        [PacketShortForm("ADT/1o")]
        [System.ComponentModel.Description("ADT/1o")]
        [MessageLength(21.75)]
        Auxiliary_Data_Transport_1_Odd = 0x17,
        //0x25
        [PacketShortForm("ADC")]
        [System.ComponentModel.Description("ADC")]
        [MessageLength(27.25)]
        Auxiliary_Data_Control = 0x25,
        // 0x26 -- ADT
        [PacketShortForm("ADT/2e")]
        [System.ComponentModel.Description("ADT/2e")]
        [MessageLength(27.25)]
        Auxiliary_Data_Transport_2_Even = 0x26,
        // 0x27 -- ADT
        [PacketShortForm("ADT/2o")]
        [System.ComponentModel.Description("ADT/2o")]
        [MessageLength(27.25)]
        Auxiliary_Data_Transport_2_Odd = 0x27,
        //FC31 16bit received power	
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("16 bit Received Power")]
        [MessageLength(32.75)]
        _16_bit_Received_Power = 0xFC31,
        //FC04	    Rectified power 8bit	
        [PacketShortForm("RE")]
        [System.ComponentModel.Description("Rectified Power")]
        [MessageLength(21.75)]
        Rectified_Power = 0xFC04,
        // 0x36 -- ADT
        [PacketShortForm("ADT/3e")]
        [System.ComponentModel.Description("ADT/3e")]
        [MessageLength(32.75)]
        Auxiliary_Data_Transport_3_Even = 0x36,
        // 0x37 -- ADT
        [PacketShortForm("ADT/3o")]
        [System.ComponentModel.Description("ADT/3o")]
        [MessageLength(32.75)]
        Auxiliary_Data_Transport_3_Odd = 0x37,
        // 0x46 -- ADT
        [PacketShortForm("ADT/4e")]
        [System.ComponentModel.Description("ADT/4e")]
        [MessageLength(38.25)]
        Auxiliary_Data_Transport_4_Even = 0x46,
        // 0x47 -- ADT
        [PacketShortForm("ADT/4o")]
        [System.ComponentModel.Description("ADT/4o")]
        [MessageLength(38.25)]
        Auxiliary_Data_Transport_4_Odd = 0x47,
        // 0x56	-- ADT
        [PacketShortForm("ADT/5e")]
        [System.ComponentModel.Description("ADT/5e")]
        [MessageLength(43.75)]
        Auxiliary_Data_Transport_5_Even = 0x56,
        // 0x57	-- ADT
        [PacketShortForm("ADT/5o")]
        [System.ComponentModel.Description("ADT/5o")]
        [MessageLength(43.75)]
        Auxiliary_Data_Transport_5_Odd = 0x57,
        // 0x66	-- ADT
        [PacketShortForm("ADT/6e")]
        [System.ComponentModel.Description("ADT/6e")]
        [MessageLength(49.25)]
        Auxiliary_Data_Transport_6_Even = 0x66,
        // 0x67 -- ADT
        [PacketShortForm("ADT/6o")]
        [System.ComponentModel.Description("ADT/6o")]
        [MessageLength(49.25)]
        Auxiliary_Data_Transport_6_Odd = 0x67,
        // 0x76	-- ADT
        [PacketShortForm("ADT/7e")]
        [System.ComponentModel.Description("ADT/7e")]
        [MessageLength(54.75)]
        Auxiliary_Data_Transport_7_Even = 0x76,
        // 0x77 -- ADT		
        [PacketShortForm("ADT/7o")]
        [System.ComponentModel.Description("ADT/7o")]
        [MessageLength(54.75)]
        Auxiliary_Data_Transport_7_Odd = 0x77,
        // 0x98	-- ADT
        [PacketShortForm("ADT/11e")]
        [System.ComponentModel.Description("ADT/11e")]
        [MessageLength(76.75)]
        Auxiliary_Data_Transport_11_Even = 0x98,
        // 0x99 -- ADT
        [PacketShortForm("ADT/11o")]
        [System.ComponentModel.Description("ADT/11o")]
        [MessageLength(76.75)]
        Auxiliary_Data_Transport_11_Odd = 0x99,
        // 0xA6	-- ADT
        [PacketShortForm("ADT/12e")]
        [System.ComponentModel.Description("ADT/12e")]
        [MessageLength(82.25)]
        Auxiliary_Data_Transport_12_Even = 0xA6,
        // 0xA7 -- ADT
        [PacketShortForm("ADT/12o")]
        [System.ComponentModel.Description("ADT/12o")]
        [MessageLength(82.25)]
        Auxiliary_Data_Transport_12_Odd = 0xA7,
        // 0xB8 -- ADT
        [PacketShortForm("ADT/15e")]
        [System.ComponentModel.Description("ADT/15e")]
        [MessageLength(98.75)]
        Auxiliary_Data_Transport_15_Even = 0xB8,
        // 0xB9 -- ADT
        [PacketShortForm("ADT/15o")]
        [System.ComponentModel.Description("ADT/15o")]
        [MessageLength(98.75)]
        Auxiliary_Data_Transport_15_Odd = 0xB9,
        // 0xE0	-- ADT
        [PacketShortForm("ADT/19e")]
        [System.ComponentModel.Description("ADT/19e")]
        [MessageLength(120.75)]
        Auxiliary_Data_Transport_19_Even = 0xE0,
        // 0xE1 -- ADT
        [PacketShortForm("ADT/19o")]
        [System.ComponentModel.Description("ADT/19o")]
        [MessageLength(120.75)]
        Auxiliary_Data_Transport_19_Odd = 0xE1,
        // 0xEC	-- ADT
        [PacketShortForm("ADT/23e")]
        [System.ComponentModel.Description("ADT/23e")]
        [MessageLength(142.75)]
        Auxiliary_Data_Transport_23_Even = 0xEC,
        // 0xED -- ADT
        [PacketShortForm("ADT/23o")]
        [System.ComponentModel.Description("ADT/23o")]
        [MessageLength(142.75)]
        Auxiliary_Data_Transport_23_Odd = 0xED,
        // 0xFC	-- ADT
        [PacketShortForm("ADT/27e")]
        [System.ComponentModel.Description("ADT/27e")]
        [MessageLength(164.75)]
        Auxiliary_Data_Transport_27_Even = 0xFC,
        // 0xFD -- ADT
        [PacketShortForm("ADT/27o")]
        [System.ComponentModel.Description("ADT/27o")]
        [MessageLength(164.75)]
        Auxiliary_Data_Transport_27_Odd = 0xFD,
        // 0x1A	Reserved
        [PacketShortForm("Reserved1A")]
        [System.ComponentModel.Description("Reserved1A")]
        [MessageLength(21.75)]
        Reserved_1A = 0x1A,
        // 0x1B	Reserved
        [PacketShortForm("Reserved1B")]
        [System.ComponentModel.Description("Reserved1B")]
        [MessageLength(21.75)]
        Reserved_1B = 0x1B,
        // 0x1C	Reserved
        [PacketShortForm("Reserved1C")]
        [System.ComponentModel.Description("Reserved1C")]
        [MessageLength(21.75)]
        Reserved_1C = 0x1C,
        // 0x1D	Reserved
        [PacketShortForm("Reserved1D")]
        [System.ComponentModel.Description("Reserved1D")]
        [MessageLength(21.75)]
        Reserved_1D = 0x1D,
        // 0x1E	Reserved
        [PacketShortForm("Reserved1E")]
        [System.ComponentModel.Description("Reserved1E")]
        [MessageLength(21.75)]
        Reserved_1E = 0x1E,
        // 0x1F	Reserved
        [PacketShortForm("Reserved1F")]
        [System.ComponentModel.Description("Reserved1F")]
        [MessageLength(21.75)]
        Reserved_1F = 0x1F,
        // 0xE4	Reserved
        [PacketShortForm("Reserved1")]
        [System.ComponentModel.Description("Reserved1")]
        [MessageLength(131.75)]
        Reserved_1 = 0xE4,
        // 0xE5	Reserved
        [PacketShortForm("Reserved2")]
        [System.ComponentModel.Description("Reserved2")]
        [MessageLength(131.75)]
        Reserved_2 = 0xE5,
        // 0xE6	Reserved
        [PacketShortForm("Reserved3")]
        [System.ComponentModel.Description("Reserved3")]
        [MessageLength(131.75)]
        Reserved_3 = 0xE6,
        // 0xE7	Reserved
        [PacketShortForm("Reserved4")]
        [System.ComponentModel.Description("Reserved4")]
        [MessageLength(131.75)]
        Reserved_4 = 0xE7,
        // 0xE8	Reserved
        [PacketShortForm("Reserved5")]
        [System.ComponentModel.Description("Reserved5")]
        [MessageLength(137.25)]
        Reserved_5 = 0xE8,
        // 0xE9	Reserved
        [PacketShortForm("Reserved6")]
        [System.ComponentModel.Description("Reserved6")]
        [MessageLength(137.25)]
        Reserved_6 = 0xE9,
        // 0xEA	Reserved
        [PacketShortForm("Reserved7")]
        [System.ComponentModel.Description("Reserved7")]
        [MessageLength(137.25)]
        Reserved_7 = 0xEA,
        // 0xEB	Reserved
        [PacketShortForm("Reserved8")]
        [System.ComponentModel.Description("Reserved8")]
        [MessageLength(137.25)]
        Reserved_8 = 0xEB,
        // 0xFFEC Reserved
        [PacketShortForm("Reserved9")]
        [System.ComponentModel.Description("Reserved9")]
        [MessageLength(104.25)]
        Reserved_9 = 0xFFEC,  // Reserved
        // 0xFFED Reserved
        [PacketShortForm("Reserved10")]
        [System.ComponentModel.Description("Reserved10")]
        [MessageLength(104.25)]
        Reserved_10 = 0xFFED, // Reserved
        // 0xEE Reserved
        [PacketShortForm("Reserved11")]
        [System.ComponentModel.Description("Reserved11")]
        [MessageLength(142.75)]
        Reserved_11 = 0xEE,
        // 0xEF Reserved
        [PacketShortForm("Reserved12")]
        [System.ComponentModel.Description("Reserved12")]
        [MessageLength(142.75)]
        Reserved_12 = 0xEF,
        // 0xF0 Reserved
        [PacketShortForm("Reserved13")]
        [System.ComponentModel.Description("Reserved13")]
        [MessageLength(148.25)]
        Reserved_13 = 0xF0,
        // 0xF1 Reserved
        [PacketShortForm("Reserved14")]
        [System.ComponentModel.Description("Reserved14")]
        [MessageLength(148.25)]
        Reserved_14 = 0xF1,
        // 0xF2 Reserved
        [PacketShortForm("Reserved15")]
        [System.ComponentModel.Description("Reserved15")]
        [MessageLength(148.25)]
        Reserved_15 = 0xF2,


        // Proprietary Packets code
        //0xFF32 PPX Extended Capability
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        Power_Transmitter_Extended_Capability = 0xFF32,
        //0xFF1800 Cloak pkt -CAN RX
        [PacketShortForm("CLOAK")]
        [System.ComponentModel.Description("Cloak")]
        [MessageLength(0)]
        Cloak = 0xFF1800,
        //0xFF1801 PRS Request pkt -CAN RX
        [PacketShortForm("PRS")]
        [System.ComponentModel.Description("Power Role Swap")]
        [MessageLength(0)]
        Power_Role_Swap_Request = 0xFF1801,
        //0xFF19 — XCE pkt
        [PacketShortForm("XCE")]
        [System.ComponentModel.Description("Extended Control Error")]
        [MessageLength(21.75)]
        Extended_Control_Error = 0xFF19,
        //0xFF2800 — GET packet
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        Get_Request = 0xFF2800,
        //0xFF29 — EDS packet
        [PacketShortForm("EDS")]
        [System.ComponentModel.Description("Enabled Data Streams")]
        [MessageLength(0)]
        Enabled_Data_Streams = 0xFF29,
        //0xFF3800 — SDSR
        [PacketShortForm("SDSR")]
        [System.ComponentModel.Description("SDSR")]
        [MessageLength(0)]
        Simultaneous_Data_Stream_Response = 0xFF3800,
        //0xFF38FF — Ping pkt
        [PacketShortForm("PING")]
        [System.ComponentModel.Description("Ping")]
        [MessageLength(0)]
        Ping = 0xFF38FF,
        //0xFF4800 — SADC —
        [PacketShortForm("SADC")]
        [System.ComponentModel.Description("SADC")]
        [MessageLength(0)]
        Simultaneous_Auxilory_Data_Control = 0xFF4800,
        //0xFF5800 — Report pkt
        [PacketShortForm("REPORT")]
        [System.ComponentModel.Description("Report")]
        [MessageLength(0)]
        Report = 0xFF5800,
        //0xFF5F00 — Report_ pkt
        [PacketShortForm("Report_")]
        [System.ComponentModel.Description("Report_")]
        [MessageLength(0)]
        Report_ = 0xFF5F00,
        //0xFF5801 — PLA pkt
        [PacketShortForm("PLA")]
        [System.ComponentModel.Description("Power Loss Accounting")]
        [MessageLength(0)]
        Power_Loss_Accounting = 0xFF5801,
        //0xFF68 — PLA-Extended
        [PacketShortForm("PLAE")]
        [System.ComponentModel.Description("Power Loss Accounting Extended")]
        [MessageLength(0)]
        Power_Loss_Accounting_Extended = 0xFF68,
        //0xFF8600 - PLA-parameters Extended
        [PacketShortForm("PLAP")]
        [System.ComponentModel.Description("Power Loss Accounting Parameters Extended")]
        [MessageLength(0)]
        Power_Loss_Accounting_Parameters_Extended = 0xFF8600,
        //0xFF7800 - PLA-parameters
        [PacketShortForm("PLAP")]
        [System.ComponentModel.Description("Power Loss Accounting Parameters")]
        [MessageLength(0)]
        Power_Loss_Accounting_Parameters = 0xFF7800,
        //0xFF81FE eXtended Identification Pkt (XID)
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(0)]
        MPP_Extended_Identification = 0xFF81FE,
        //0xFF8400 External Power Receiver Capabilities (ECAP)
        [PacketShortForm("ECAP")]
        [System.ComponentModel.Description("Extended Power Receiver Capabilities")]
        [MessageLength(0)]
        Extended_Power_Receiver_Capabilities = 0xFF8400,
        //0xFF2600 - Simultaneous Auxiliary Data Transport 1 even
        [PacketShortForm("SADT/1e")]
        [System.ComponentModel.Description("SADT/1e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_1_even = 0xFF2600,
        // 0xFF2700----Simultaneous Auxiliary Data Transport 1 odd
        [PacketShortForm("SADT/1o")]
        [System.ComponentModel.Description("SADT/1o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_1_odd = 0xFF2700,
        // 0xFF3600----Simultaneous Auxiliary Data Transport 2 even
        [PacketShortForm("SADT/2e")]
        [System.ComponentModel.Description("SADT/2e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_2_even = 0xFF3600,
        // 0xFF3700 - Simultaneous Auxiliary Data Transport 2 odd
        [PacketShortForm("SADT/2o")]
        [System.ComponentModel.Description("SADT/2o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_2_odd = 0xFF3700,
        // 0xFF4600----Simultaneous Auxiliary Data Transport 3 even
        [PacketShortForm("SADT/3e")]
        [System.ComponentModel.Description("SADT/3e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_3_even = 0xFF4600,
        // 0xFF4700--Simultaneous Auxiliary Data Transport 3 odd
        [PacketShortForm("SADT/3o")]
        [System.ComponentModel.Description("SADT/3o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_3_odd = 0xFF4700,
        // 0xFF5600 --Simultaneous Auxiliary Data Transport 4 even
        [PacketShortForm("SADT/4e")]
        [System.ComponentModel.Description("SADT/4e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_4_even = 0xFF5600,
        // 0xFF5700 ---Simultaneous Auxiliary Data Transport 4 odd
        [PacketShortForm("SADT/4o")]
        [System.ComponentModel.Description("SADT/4o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_4_odd = 0xFF5700,
        // 0xFF6600 --Simultaneous Auxiliary Data Transport 5 even
        [PacketShortForm("SADT/5e")]
        [System.ComponentModel.Description("SADT/5e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_5_even = 0xFF6600,
        // 0xFF6700--Simultaneous Auxiliary Data Transport 5 odd
        [PacketShortForm("SADT/5o")]
        [System.ComponentModel.Description("SADT/5o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_5_odd = 0xFF6700,
        // 0xFF7600 ---Simultaneous Auxiliary Data Transport 6 even
        [PacketShortForm("SADT/6e")]
        [System.ComponentModel.Description("SADT/6e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_6_even = 0xFF7600,
        // 0xFF7700 ---Simultaneous Auxiliary Data Transport 6 odd
        [PacketShortForm("SADT/6o")]
        [System.ComponentModel.Description("SADT/6o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_6_odd = 0xFF7700,
        //0xFF1E03- RCS – Regulation Control Status
        [PacketShortForm("RCS")]
        [System.ComponentModel.Description("Regulation Control Status")]
        [MessageLength(0)]
        Regulation_Control_Status = 0xFF1E03,
        //0xFF1E04 --  VCS – Voltage Control Status
        [PacketShortForm("VCS")]
        [System.ComponentModel.Description("Voltage Control Status")]
        [MessageLength(0)]
        Voltage_Control_Status = 0xFF1E04,
        //0xFF3F00 -- INV – Inverter Voltage PPX
        [PacketShortForm("INV")]
        [System.ComponentModel.Description("Inverter Voltage")]
        [MessageLength(0)]
        Inverter_Voltage = 0xFF3F00,
        //0xFF3F02 -- KEST – Estimated K
        [PacketShortForm("KEST")]
        [System.ComponentModel.Description("Estimated K")]
        [MessageLength(0)]
        Estimated_K = 0xFF3F02,
        //0xFF0100 -- ERR – PTx Error status
        [PacketShortForm("ERR")]
        [System.ComponentModel.Description("PTx Error status")]
        [MessageLength(0)]
        PTx_Error_status = 0xFF0100,
        //0xFF3FFF - Pong Pkt
        [PacketShortForm("Pong")]
        [System.ComponentModel.Description("Pong")]
        [MessageLength(0)]
        Pong = 0xFF3FFF,
        // ---extended identification when adding new pkt will get conflict(
        //0xFF8F00 -- XID -–Extended Power Transmitter Identification
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Power Transmitter Identification")]
        [MessageLength(0)]
        Extended_Power_Transmitter_Identification = 0xFF8F00,
        //0xFF8F10 -- ECAP – Power Transmitter Extended Capabilities
        [PacketShortForm("ECAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capabilities")]
        [MessageLength(0)]
        Extended_Power_Transmitter_Extended_Capabilities = 0xFF8F10,
        //0xFF1A - MPPPRx_Prop 1A
        [PacketShortForm("PROP/1a")]
        [System.ComponentModel.Description("MPP PRX Proprietary 1A")]
        [MessageLength(0)]
        MPP_PRx_Prop_1A = 0xFF1A,
        //0xFF1B - MPPPRx_Prop 1B
        [PacketShortForm("PROP/1b")]
        [System.ComponentModel.Description("MPP PRX Proprietary 1B")]
        [MessageLength(0)]
        MPP_PRx_Prop_1B = 0xFF1B,
        //0xFF2A - MPPPRx_Prop 2A
        [PacketShortForm("PROP/2a")]
        [System.ComponentModel.Description("MPP PRX Proprietary 2A")]
        [MessageLength(0)]
        MPP_PRx_Prop_2A = 0xFF2A,
        //0xFF2B - MPPPRx_Prop 2B
        [PacketShortForm("PROP/2b")]
        [System.ComponentModel.Description("MPP PRX Proprietary 2B")]
        [MessageLength(0)]
        MPP_PRx_Prop_2B = 0xFF2B,
        //0xFF39 - MPPPRx_Prop 39
        [PacketShortForm("PROP/39")]
        [System.ComponentModel.Description("MPP PRX Proprietary 39")]
        [MessageLength(0)]
        MPP_PRx_Prop_39 = 0xFF39,
        //0xFF49 - MPPPRx_Prop 49
        [PacketShortForm("PROP/49")]
        [System.ComponentModel.Description("MPP PRX Proprietary 49")]
        [MessageLength(0)]
        MPP_PRx_Prop_49 = 0xFF49,
        //0xFF59 - MPPPRx_Prop 59
        [PacketShortForm("PROP/59")]
        [System.ComponentModel.Description("MPP PRX Proprietary 59")]
        [MessageLength(0)]
        MPP_PRx_Prop_59 = 0xFF59,
        //0x79 - MPPPRx_Prop 79
        [PacketShortForm("PROP/79")]
        [System.ComponentModel.Description("MPP PRX Proprietary 79")]
        [MessageLength(0)]
        MPP_PRx_Prop_79 = 0x79,
        //0x85 - MPPPRx_Prop 85
        [PacketShortForm("PROP/85")]
        [System.ComponentModel.Description("MPP PRX Proprietary 85")]
        [MessageLength(0)]
        MPP_PRx_Prop_85 = 0x85,

        // These ID are already supported

        [PacketShortForm("MATEDQ-COEFF")]
        [System.ComponentModel.Description("Mated-Q Coefficients")]
        [Header(0xA8)]//MPP_Request
        [MessageLength(0)]
        Mated_Q_Coefficients = 0xFFA8,
        /// <summary>
        /// Here the enum value and the Header byte are the same, 0x2C. Where two members carry the
        /// same Header byte, one of them keeps the raw byte as its value and the other gets an 0xFF
        /// prefix. For example, CAL_OP = 0x23 and Mode_Select_Status = 0xff23 both carry
        /// Header(0x23), and Power_Loss_Accounting_2 = 0x88 and
        /// Power_Loss_Accounting_Parameters_PTx_2 = 0xFF88 both carry Header(0x88). Giving both the
        /// same value would make them aliases of one member, and they could no longer be told
        /// apart.
        /// </summary>
        [PacketShortForm("CAL_ENTER")]
        [System.ComponentModel.Description("Enter Calibration")]
        [Header(0x2C)]
        [MessageLength(0)]
        CAL_ENTER = 0x2C,

        /// <summary>
        /// The value 0x2D sits alongside MPP_PTx_Prop_2D = 0xFF2D, and the two stay distinct only
        /// because of the prefix. When even the prefixed value is taken, a wider one is used.
        /// Header 0x1B appears as Reserved_1B = 0x1B and MPP_PRx_Prop_1B = 0xFF1B, so CAL_Op_Rsp
        /// takes 0xFFFF1B. Before adding a member with a Header, check both the raw and the
        /// 0xFF-prefixed values against the existing members.
        /// </summary>
        [PacketShortForm("CAL_EXIT")]
        [System.ComponentModel.Description("Exit Calibration")]
        [Header(0x2D)]
        [MessageLength(0)]
        CAL_EXIT = 0x2D,

        // 0x96	Calibration Capture
        [PacketShortForm("CAL_CAPTURE")]
        [System.ComponentModel.Description("Calibration Capture")]
        [Header(0x96)]
        [MessageLength(0)]
        CAL_Capture = 0x96,

        // 0x23	Specific Reguest Operation
        [PacketShortForm("CAL_OP")]
        [System.ComponentModel.Description("Calibration Operation")]
        [Header(0x23)]
        [MessageLength(0)]
        CAL_OP = 0x23,

        // 0x88	Power loss accounting 2
        [PacketShortForm("PLA_2")]
        [System.ComponentModel.Description("Power Loss Accounting 2")]
        [Header(0x88)]
        [MessageLength(0)]
        Power_Loss_Accounting_2 = 0x88,

        // 0x90	Power loss accounting parameters 2
        [PacketShortForm("PLAP_2")]
        [System.ComponentModel.Description("Power Loss Accounting parameters 2")]
        [Header(0x90)]
        [MessageLength(0)]
        Power_Loss_Accounting_parameters_2 = 0x90,


        // 0x13 MSR Mode select request
        [PacketShortForm("MSR")]
        [System.ComponentModel.Description("Mode Select Request")]
        [Header(0x13)]
        [MessageLength(0)]
        Mode_Select_Request = 0x13,


        // 0x50	KEST coefficients
        [PacketShortForm("KEST-COEFF")]
        [System.ComponentModel.Description("KEST Coefficients")]
        [Header(0x50)]
        [MessageLength(0)]
        KEST_Coefficients = 0x50,
        //0xFF1C MPPPTx_Prop 1C
        [PacketShortForm("PROP/1c")]
        [System.ComponentModel.Description("MPP PTx Proprietary 1C")]
        [MessageLength(0)]
        MPP_PTx_Prop_1C = 0xFF1C,
        //0xFF1D MPPPTx_Prop 1D
        [PacketShortForm("PROP/1d")]
        [System.ComponentModel.Description("MPP PTx Proprietary 1D")]
        [MessageLength(0)]
        MPP_PTX_Prop_1D = 0xFF1D,
        //0xFF2C MPPPTx_Prop 2C
        [PacketShortForm("PROP/2c")]
        [System.ComponentModel.Description("MPP PTx Proprietary 2C")]
        [MessageLength(0)]
        MPP_PTx_Prop_2C = 0xFF2C,
        //0xFF2D MPPPTx_Prop 2D
        [PacketShortForm("PROP/2d")]
        [System.ComponentModel.Description("MPP PTx Proprietary 2D")]
        [MessageLength(0)]
        MPP_PTx_Prop_2D = 0xFF2D,
        //0xFF3E MPPPTx_Prop 3E
        [PacketShortForm("PROP/3e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 3E")]
        [MessageLength(0)]
        MPP_PTx_Prop_3E = 0xFF3E,
        //0xFF4E MPPPTx_Prop 4E
        [PacketShortForm("PROP/4e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 4E")]
        [MessageLength(0)]
        MPP_PTx_Prop_4E = 0xFF4E,
        //0xFF5E MPPPTx_Prop 5E
        [PacketShortForm("PROP/5e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 5E")]
        [MessageLength(0)]
        MPP_PTx_Prop_5E = 0xFF5E,
        //0xFF8E MPPPTx_Prop 8E
        [PacketShortForm("PROP/8e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 8E")]
        [MessageLength(0)]
        MPP_PTx_Prop_8E = 0xFF8E,

        // 0x40	Mated-Q result
        [PacketShortForm("MATEDQ_RES")]
        [System.ComponentModel.Description("Mated-Q Result")]
        [Header(0x40)]// MPP_Response
        [MessageLength(0)]
        Mated_Q_Result = 0xFF40,

        //0x34	Enter Calibration Response
        [PacketShortForm("CAL_ENTER_RSP")]
        [System.ComponentModel.Description("Enter Calibration Response")]
        [Header(0x34)]
        [MessageLength(0)]
        CAL_ENTER_RSP = 0x34,

        // 0x14	Calibration Capture Response
        [PacketShortForm("CAL_CAPTURE_RSP")]
        [System.ComponentModel.Description("Calibration Capture Response")]
        [Header(0x14)]
        [MessageLength(0)]
        CAL_Capture_Rsp = 0x14,

        // 0x1B	Specific Request Response
        [PacketShortForm("CAL_OP_RSP")]
        [System.ComponentModel.Description("Calibration Operation Response")]
        [Header(0x1B)]
        [MessageLength(0)]
        CAL_Op_Rsp = 0xFFFF1B,

        // 0x43	Calibration capabilities
        [PacketShortForm("CAL_CAP")]
        [System.ComponentModel.Description("Calibration Capabilities")]
        [Header(0x43)]
        [MessageLength(0)]
        CAL_Cap = 0x43,


        // 0x88	Power loss accounting parameters 2
        [PacketShortForm("PLAP_2")]
        [System.ComponentModel.Description("Power Loss Accounting 2 Parameters")]
        [Header(0x88)]
        [MessageLength(0)]
        Power_Loss_Accounting_Parameters_PTx_2 = 0xFF88,

        // 0x23	Mode select status
        [PacketShortForm("MSS")]
        [System.ComponentModel.Description("Mode Select Status")]
        [Header(0x23)]
        [MessageLength(0)]
        Mode_Select_Status = 0xff23,

        // 0x5A	Power mode capabilities
        [PacketShortForm("MODECAP")]
        [System.ComponentModel.Description("Power Mode Capabilities")]
        [Header(0x5a)]
        [MessageLength(0)]
        Power_Mode_Capabilities = 0x5a,

        // 0x0A	End power transfer request
        [PacketShortForm("EPTR")]
        [System.ComponentModel.Description("End Power Transfer Request")]
        [Header(0x0A)]
        [MessageLength(0)]
        End_Power_Transfer_Request = 0x0A,

        // 0x54	Calibration parameter
        [PacketShortForm("dPCAL_PARAM")]
        [System.ComponentModel.Description("Calibration Parameter")]
        [Header(0x54)]
        [MessageLength(0)]
        DPCAL_Param = 0xFF54,

        // 0x61	Gain measurement parameters
        [PacketShortForm("GMP")]
        [System.ComponentModel.Description("Gain Measurement Parameters")]
        [Header(0x61)]
        [MessageLength(0)]
        Gain_Measurement_Parameters = 0x61,

        // 0xA0	Power mode extended capabilities
        [PacketShortForm("MODEXCAP")]
        [System.ComponentModel.Description("Power Mode Extended Capabilities")]
        [Header(0xa0)]
        [MessageLength(0)]
        Power_Mode_Extended_Capabilities = 0xa0,

        // 0xFF13	Mode selection notification
        [PacketShortForm("MSN")]
        [System.ComponentModel.Description("Mode Selection Notification")]
        [Header(0x13)]
        [MessageLength(0)]
        Mode_Selection_Notification = 0xff13,

        // 0xF000000	ASK Error Packet
        [PacketShortForm("ASK Error")]
        [System.ComponentModel.Description("ASK Error")]
        [MessageLength(0)]
        ASK_Error = 0xF000000,

        // 0xF000001	ASK Payload Error Packet
        [PacketShortForm("ASK Payload Error")]
        [System.ComponentModel.Description("ASK Payload Error")]
        [MessageLength(0)]
        ASK_Payload_Error = 0xF000001,

        // 0xF000002	ASK Transmission Terminated Packet
        [PacketShortForm("ASK Transmission Terminated")]
        [System.ComponentModel.Description("ASK Transmission Terminated")]
        [MessageLength(0)]
        ASK_Transmission_Terminated = 0xF000002,



        //0xF000003 -- QiPrx_ACRMS_curr_volt
        [System.ComponentModel.Description("QiPrx AC RMS Current Voltage")]
        [MessageLength(0)]
        QiPrx_AC_RMS_Current_Voltage = 0xF000003,
        //0xF000004 -- QiPrx_Powerloss_PwrInv
        [System.ComponentModel.Description("QiPrx Power Loss and Inverter Power")]
        [MessageLength(0)]
        QiPrx_PowerLoss_InverterPower = 0xF000004,
        //0xF000005 -- QiPrx_Invcurr_volt
        [System.ComponentModel.Description("QiPrx Inverter Current Voltage")]
        [MessageLength(0)]
        QiPrx_Inverter_Current_Voltage = 0xF000005,
        //0xF000006 -- QiPrx_PFO_InvPwr
        [System.ComponentModel.Description("QiPrx PFO Inverter Power")]
        [MessageLength(0)]
        QiPrx_PFO_InvPwr = 0xF000006,
        //0xF000007 -- Qi_Eye_On_Off
        [System.ComponentModel.Description("Qi Eye On-Off")]
        [MessageLength(0)]
        Qi_Eye_On_Off = 0xF000007,
        //0xF000008 -- QiPrx_Freq_ACRMSCur_RawData
        [System.ComponentModel.Description("QiPrx Freq AC RMS Current Reg Raw Data")]
        [MessageLength(0)]
        QiPrx_Freq_ACRMSCur_RawData = 0xF000008,
        //0xF000009 -- PID 
        [System.ComponentModel.Description("PID")]
        [MessageLength(0)]
        PID = 0xF000009,
        //0xF00000A -- PowerLoss_Offset
        [System.ComponentModel.Description("PowerLoss and Offset")]
        [MessageLength(0)]
        PowerLoss_Offset = 0xF00000A,
        // 0xF00000B -- FSK DEPTH
        [System.ComponentModel.Description("FSK Depth")]
        [MessageLength(0)]
        FSK_Depth_Polarity = 0xF00000B,
        // 0xF00000C -- FSK CYCLE
        [System.ComponentModel.Description("FSK Cycle")]
        [MessageLength(0)]
        FSK_Cycle = 0xF00000C,
        // 0xF00000D
        [System.Runtime.Serialization.EnumMember(Value = "N/A")]
        [System.ComponentModel.Description("N/A")]
        [MessageLength(0)]
        NA = 0xF00000D
        , FSKDATA = 0xf00000e
        , MPLAPacket = 0xf00000f
        , PowerMeasurement = 0xf000010
        , PowerDemand = 0xf000011
        , PacketTimeStamp = 0xf000012
        , PowerMeasurement1 = 0xf000013
        , MPLATimestamp = 0xf000014
        , OpenLoopMeasurement = 0xf000015
        , VRectRipple = 0xf000016
        , MPLA2Packet = 0xf000017
        , MPLA2 = MPLA2Packet
        , Packettimestamp = 0xf000018
        , Packetendtimestamp = 0xf000019
        , DataBlock_measurement = 0xf00001a
        , Packetendtimestamp2 = 0xf00001b
        , MSG_ASK = 0xf00001c
        , ASK = MSG_ASK
        , MSG_CSEPCH_RMS = 0xf00001d
        , MSG_PCH_RMS = 0xf00001e
        , TestExecutionRequest = 0xf00001f
        , SystemActionRequest = 0xf000020
        , VoutCharactList = 0xf000021
        , NTCTestLogData = 0xf000022
        , TestLogData = 0xf000023
        , ControllerAssert = 0xf000024
        , ErrorMessage = 0xf000025
        , WarningMessage = 0xf000026
        , CaptureTestStateData = 0xf000027
        , EepromReadWriteResponse = 0xf000028
        , TestStartRequest = 0xf000029
        , TestStopRequest = 0xf00002a
        , StartPointBLETC = 0xf00002b
        , StopPointBLETC = 0xf00002c
        , TXCapturePerStep = 0xf00002d
        , TXCapturePerStepNTC = 0xf00002e
        , SocInitiateMeasureWriteStep1 = 0xf00002f
        , WriteStep1Attachcnt = 0xf000030
        , CapturePerTestId = 0xf000031
        , PassivePingTestSummary = 0xf000032
        , Image1Step = 0xf000033
        , SaveChannelLog = 0xf000034
        , NegativeRecoveryStart = 0xf000035
        , ResetCurrentTestEvaluation = 0xf000036
        , ZeroCrossingPeakChecking = 0xf000037
        , StartActiveTestStep = 0xf000038
        , PostConditionsNTC = 0xf000039
        , MsgFromMPP = 0xf00003a
        , GUIButton4EoC = 0xf00003b
        , GUIButton4Iloop = 0xf00003c
        , GUIButton4Lpp = 0xf00003d
        , GUIButton4Li = 0xf00003e
        , CE_Error_Handling = 0xf00003f
        , WriteRTXCorrectedImage = 0xf000040
        , RefreshDRP = 0xf000041
        , ResetRp = 0xf000042
        , attach = 0xf000043
        , Attach = attach
        , ATTACH = attach
        , Detach = 0xf000044
        , detach = Detach
        , Detach_packet = Detach
        , DETACH = Detach
        , DetachPacket = Detach
        , FSK_BMC_ERROR = 0xf000045
        , FSK_SOP_ERROR = 0xf000046
        , FSK_PARITY_ERROR = 0xf000047
        , FSK_EOP_ERROR = 0xf000048
        , FSK_CHECKSUM_ERROR = 0xf000049
        , FSK_BYTEORDER_ERROR = 0xf00004a
        , SysStatus = 0xf00004b
        , eTestCaseStopTimeStamp = SysStatus
        , TestExeSteps = 0xf00004c
        , E_Load = 0xf00004d
        , SMPS_PSUPY = 0xf00004e
        , QILoopPhaseShift = 0xf00004f
        , UnitOfUnitTracking = 0xf000050
        , Auth = 0xf000051
        , Auth_Pkt = Auth
        , Auth_Msg = Auth
        , FaultCondition = 0xf000052
        , Rectifi_VI_Value = 0xf000053
        , Rectifi_Power = 0xf000054
        , CalibrationStatus = 0xf000055
        , VoltageAdjust = 0xf000056
        , TX_Rx_PowerLoss = 0xf000057
        , TX_Rx_PowerLoss_Packet = TX_Rx_PowerLoss
        , IRQ_ILIM = 0xf000058
        , Load_Ramp_Endpacket = 0xf000059
        , StateInfo_FOD = 0xf00005a
        , StateInfo_XCEVIdeal = 0xf00005b
        , StateInfo_ParityInvert = 0xf00005c
        , StateInfo_CloakEnter = 0xf00005d
        , StateInfo_CloakExit = 0xf00005e
        , StateInfo_CheckSumInvert = 0xf00005f
        , StateInfo_FCLK = 0xf000060
        , TestData = 0xf000061
        , OPP_CAP = 0xf000062
        , TX_Analog_Temp = 0xf000063
        , Rx_Tx_PowerLoss_Packet = 0xf000064
        , ActualFrequency = 0xf000065
        , ChecksumFlag = 0xf000066
        , InterruptAssertionValue = 0xf000067
        , QscopeTrigger_StatusPAcket = 0xf000068
        , packestCountValueResp = 0xf000069
        , PP_CHARGE_STOP = 0xf00006a
        , Proprietary0 = 0xf00006c
        , ProprietaryPacket0 = Proprietary0
        , ProprietaryPacket1 = Proprietary1
        , Proprietary2 = 0xf00006e
        , ProprietaryPacket2 = Proprietary2
        , Proprietary_3 = 0x65
        , Proprietary3 = Proprietary_3
        , ProprietaryPacket3 = Proprietary_3
        , CustomProprietary1 = 0xf000070
        , CustomProprietary0 = 0xf000071
        , CustomProprietary4 = 0xf000072
        , CustomProprietary3 = 0xf000073
        , CustomProprietary2 = 0xf000074
        , CustomWPID = 0xf000075
        , DataS_request_message_from_Mobile = 0xf000076
        , DataS_request_message_from_Mobile_ACK = 0xf000077
        , Auxillary_Data_Transport_Client = 0xf000078
        , Auxillary_Data_Transport_Client_ACK = 0xf000079
        , Auxillary_Data_Transport_TX = 0xf00007a
        , Auxillary_Data_Transport_TX_ACK = 0xf00007b
        , ADT_Server_descriptor = 0xf00007c
        , ADT_Server_descriptor_ACK = 0xf00007d
        , ADT_Request_digests = 0xf00007e
        , ADT_Request_digests_ACK = 0xf00007f
        , ADT_Client_descriptor = 0xf000080
        , ADT_Client_descriptor_ACK = 0xf000081
        , ADT_Read = 0xf000082
        , ADT_Read_ACK = 0xf000083
        , ADT_Control = 0xf000084
        , ADTResponse = 0xf000085
        , ADT_Response = ADTResponse
        , Proprietary1 = 0xf00006d
        , P_XID = 0xf000086
        , P_SRQ = 0xf000087
        , P_GRQ = 0xf000088
        , P_EDS = 0xf000089
        , P_SDSR = 0xf00008a
        , P_Ping = 0xf00008b
        , P_SADC = 0xf00008c
        , P_PLA_E = 0xf00008d
        , P_EXID = 0xf00008e
        , P_PowerReceiver = 0xf00008f
        , P_Aux_Setup_Response_09 = 0xf000090
        , P_Aux_Setup_Request_09 = 0xf000091
        , P_Aux_Setup_Response_0A = 0xf000092
        , P_Aux_Setup_Request_0A = 0xf000093
        , P_Aux_Setup_Response_0B = 0xf000094
        , P_Aux_Setup_Request_0B = 0xf000095
        , P_Aux_Setup_Response_0C = 0xf000096
        , P_Aux_Setup_Request_0C = 0xf000097
        , P_Aux_Setup_Response_0D = 0xf000098
        , P_Aux_Setup_Request_0D = 0xf000099
        , P_Aux_Setup_Response_0E = 0xf00009a
        , P_Aux_Setup_Request_0E = 0xf00009b
        , T_EndPower = 0xf00009c
        , T_ChargeStatus = 0xf00009e
        , T_GRQ = 0xf00009f
        , T_EDS = 0xf0000a0
        , T_KEST = 0xf0000a1
        , T_Pong = 0xf0000a2
        , T_SADC = 0xf0000a3
        , END_POWER = 0xf0000a4
        , EndOfPower = END_POWER
        , EndPower = END_POWER
        , EndPowerPkt = END_POWER
        , EnableDataStreams = 0xf0000a5
        , PowerReceiverCapabilities = 0xf0000a6
        , PTx_RegulationControlStatus = 0xf0000a7
        , PTx_VoltageControlStatus = 0xf0000a8
        , PTx_InvertorVoltage = 0xf0000a9
        , PTx_EstimatedK = 0xf0000aa
        , PTx_Report = 0xf0000ab
        , ExtendedPowerTransmitter_ExtendedCaps = 0xf0000ac
        , PowerLossAccounting_Params = 0xf0000ad
        , EightbitRectifiedPower = 0xf0000af
        , ProprietaryOneByte = 0xf0000b0
        , ProprietaryByte = 0xf0000b1
        , Proprietary_4 = 0x6b
        , Proprietary4 = Proprietary_4
        , ProprietaryPacket4 = Proprietary_4
        , Proprietary5 = 0xf0000b3
        , DynamicPowerManagement6 = 0xf0000b7
        , PROPRIETARY_5 = Proprietary5
        , ProprietaryPacket5 = Proprietary5
        , PROPRIETARY_TYPE_6 = 0xf0000b4
        , Proprietary6 = PROPRIETARY_TYPE_6
        , ProprietaryPacket6 = PROPRIETARY_TYPE_6
        , DynamicPowerManagement4 = 0xf0000b5
        , DynamicPowerManagement5 = 0xf0000b6
        , End_power = END_POWER
        , DynamicPowerManagement7 = 0xf0000b8
        , WPID73 = 0xf0000b9
        , WPID72 = 0xf0000ba
        , PT_Capability_Packet = 0xf0000bc
        , PTCapability = PT_Capability_Packet
        , PTCapabilityMsg = PT_Capability_Packet
        , PTDataNotAvailable = 0xf0000bd
        , PowerTransferIdentification = 0xf0000be
        , PowerTransferIdentificationPacket = PowerTransferIdentification
        , PT_IDENT = PowerTransferIdentification
        , SquareBraces_Parameter = 0xf0000bf
        , PowerControlHoldoffPacket = 0xf0000c0
        , ReceivedPowerEightBits = 0xf0000c1
        , Ascending_Power_Control_Loop = 0xf0000c2
        , Shut_Down_WPT_and_Power_Bank = 0xf0000c3
        , Transporter_ON_and_Battery_Charging = 0xf0000c4
        , Power_Transmitter_In_Control_Mode = 0xf0000c5
        , Transmit_Reactive_Power = 0xf0000c6
        , Termination_of_Power_Transmission = 0xf0000c7
        , Monitoring_of_Power_Receivers_Depended_Power_Usage = 0xf0000c8
        , Transition_to_External_Power_Amplifier = 0xf0000c9
        , Descending_Power_Control_Loop = 0xf0000ca
        , Remove_Power_From_Power_Receivers_For_Discharging = 0xf0000cb
        , Transporter_Off_and_Light_Sleep = 0xf0000cc
        , Slow_CP_Based_FOD_No_Longer_Operable = 0xf0000cd
        , PTx_Receives_Authentication_on_Behalf_of_PRx = 0xf0000ce
        , walletpower_identifier = 0xf0000cf
        , ReceivedPowerFloatingPointBits = 0xf0000d0
        , SysInfo = 0xf0000d1
        , SPPData = 0xf0000d2
        , ALERT = 0xf0000d3
        , Alert = ALERT
        , HallData = 0xf0000d4
        , HALLData = HallData
        , CoilId = 0xf0000d5
        , HallArray = 0xf0000d6
        , TempData = 0xf0000d7
        , Proximity = 0xf0000d8
        , Temperature = 0xf0000d9
        , AdaptiveContext = 0xf0000da
        , GenericAccessoryData = 0xf0000db
        , MSGCustMpp_Random_Gen_3 = 0xf000230
        , AccessoryID = 0xf0000dc
        , XClassData = 0xf0000dd
        , AuxiliaryData_1 = 0xf0000de
        , AuxiliaryData_2 = 0xf0000df
        , AuxiliaryData_3 = 0xf0000e0
        , AuxiliaryData_4 = 0xf0000e1
        , AuxiliaryData_5 = 0xf0000e2
        , Auxiliary_Data_Transport_control = 0xf0000e3
        , MfrReserved_1_Min = 0xf0000e4
        , MfrReserved_Max = 0xf0000e5
        , MfrReserved_Min = 0xf0000e6
        , MfrReserved_2_Max = 0xf0000e7
        , MfrReserved_2_Min = 0xf0000e8
        , MfrReserved_1_Max = 0xf0000e9
        , MfrReserved_4_Min = 0xf0000ea
        , MfrReserved_3_Max = 0xf0000eb
        , MfrReserved_3_Min = 0xf0000ec
        , MfrReserved_5_Max = 0xf0000ed
        , MfrReserved_5_Min = 0xf0000ee
        , MfrReserved_4_Max = 0xf0000ef
        , MfrReserved_7_Min = 0xf0000f0
        , MfrReserved_6_Max = 0xf0000f1
        , MfrReserved_6_Min = 0xf0000f2
        , Reserveddata_2 = 0xf0000f3
        , Reserveddata_1 = 0xf0000f4
        , MfrReserved_7_Max = 0xf0000f5
        , Reserveddata = 0xf0000f6
        , Reserveddata_4 = 0xf0000f7
        , Reserveddata_3 = 0xf0000f8
        , XID_Req_08 = 0xf0000f9
        , XID_Req_0F = 0xf0000fa
        , XID_Req_0E = 0xf0000fb
        , XID_Req_0D = 0xf0000fc
        , XID_Req_0C = 0xf0000fd
        , XID_Req_0B = 0xf0000fe
        , XID_Req_0A = 0xf0000ff
        , XID_Req_09 = 0xf000100
        , XID_Req_16 = 0xf000101
        , XID_Req_15 = 0xf000102
        , XID_Req_14 = 0xf000103
        , XID_Req_13 = 0xf000104
        , XID_Req_12 = 0xf000105
        , XID_Req_11 = 0xf000106
        , XID_Req_10 = 0xf000107
        , XRP_Res_1F = 0xf000108
        , XRP_Res_1E = 0xf000109
        , XRP_Res_1D = 0xf00010a
        , XRP_Res_1C = 0xf00010b
        , XRP_Res_1B = 0xf00010c
        , XRP_Res_1A = 0xf00010d
        , MPPNDevOP_ReportQ2_Offset = 0xf00010e
        , MPPNDevOP_ReportQ2_MP = 0xf00010f
        , MPP_REPORTQ2_OFFSET = 0xf000110
        , MPP_REPORTQ2_MP = 0xf000111
        , MPP_ReportQ2_Offset_V2 = 0xf000112
        , MPP_ReportQ2_MP_V2 = 0xf000113
        , SetSimultaneousAuxDataTransport1Byte = 0xf000114
        , GetSimultaneousAuxDataTransport1Byte = 0xf000115
        , SetSimultaneousAuxDataTransport2Byte = 0xf000116
        , GetSimultaneousAuxDataTransport2Byte = 0xf000117
        , SetSimultaneousAuxDataTransport3Byte = 0xf000118
        , GetSimultaneousAuxDataTransport3Byte = 0xf000119
        , SetSimultaneousAuxDataTransport4Byte = 0xf00011a
        , SetSimultaneousAuxDataTransport5Byte = 0xf00011c
        , GetSimultaneousAuxDataTransport5Byte = 0xf00011d
        , ADT_1 = 0xf00011e
        , ADTStop_1 = 0xf00011f
        , ADT_2 = 0xf000120
        , ADTStop_2 = 0xf000121
        , ADT3 = 0xf000122
        , ADT_3 = ADT3
        , ADTStop_3 = 0xf000123
        , ADT_4 = 0xf000124
        , ADTStop_4 = 0xf000125
        , ADT_5 = 0xf000126
        , ADTStop_5 = 0xf000127
        , ADT_6 = 0xf000128
        , ADTStop_6 = 0xf000129
        , ADT_7 = 0xf00012a
        , ADTStop_7 = 0xf00012b
        , ADT_11 = 0xf00012c
        , ADTStop_11 = 0xf00012d
        , ADT_15 = 0xf00012e
        , ADTStop_15 = 0xf00012f
        , ADT_19 = 0xf000130
        , ADTStop_19 = 0xf000131
        , ADT_23 = 0xf000132
        , ADTStop_23 = 0xf000133
        , ADT_27 = 0xf000134
        , ADTStop_27 = 0xf000135
        , FSK_SEND_CMD_Msg = 0xf000136
        , FSK_SEND_RSP_Msg = 0xf000137
        , ASK_SEND_CMD_Msg = 0xf000138
        , ASK_SEND_RSP_Msg = 0xf000139
        , APP_SEND_CMD_Msg = 0xf00013a
        , TC_SEND_CMD_Msg = 0xf00013b
        , DCAT_SEND_CMD_Msg = 0xf00013c
        , PIN_SEND_CMD_Msg = 0xf00013d
        , FSK_RX_Response = 0xf00013e
        , FSK_RX_Notification = 0xf00013f
        , ASK_RX_Response = 0xf000140
        , ASK_RX_Notification = 0xf000141
        , APP_RX_Response = 0xf000142
        , TC_RX_Response = 0xf000143
        , DCAT_RX_Response = 0xf000144
        , PIN_RX_Response = 0xf000145
        , PIN_RX_Notification = 0xf000146
        , HW_RX_Response = 0xf000147
        , SADT_PTx_Short_Msg = 0xf000148
        , SADT_PRx_Short_Msg = 0xf000149
        , SADT_PTx_Medium_Msg = 0xf00014a
        , SADT_PRx_Medium_Msg = 0xf00014b
        , SADT_PTx_Long_Msg = 0xf00014c
        , SADT_PRx_Long_Msg = 0xf00014d
        , SADT_PTx_Extended_Msg = 0xf00014e
        , SADT_PRx_Extended_Msg = 0xf00014f
        , SADT_PTx_64_Msg = 0xf000150
        , SADT_PRx_64_Msg = 0xf000151
        , SADT_PTx_128_Msg = 0xf000152
        , SADT_PRx_128_Msg = 0xf000153
        , ADT_Oxa7 = 0xf0001b7
        , GPH0 = 0xf000154
        , XDS = 0xf000155
        , GPH3 = 0xf000156
        , PLAReport1 = 0xf000157
        , XID2 = 0xf000158
        , XID3 = 0xf000159
        , PLAReport0 = 0xf00015a
        , HIDControlGoticks = 0xf00015b
        , HIDControlData = 0xf00015c
        , PLAReport2 = 0xf00015d
        , HIDRelativePointer = 0xf00015e
        , HIDKeyboardGoticks = 0xf00015f
        , WPID54 = 0xf0001a3
        , HIDKeyboardData = 0xf000160
        , HIDAbsoluteGoticks = 0xf000161
        , HIDAbsolutePointer = 0xf000162
        , HIDRelativeGoticks = 0xf000163
        , ADT = 0x49
        , ADTGoticks = 0xf000165
        , PRxProp2A = 0xf000166
        , PRx_REQUEST = 0xf00129b
        , PRxProp1B = 0xf000167
        , PRxProp1A = 0xf000168
        , PRxProp49 = 0xf000169
        , PRxProp39 = 0xf00016a
        , GPH11 = 0xf00016c
        , PRxProp79 = 0xf00016d
        , PRxProp59 = 0xf00016e
        , CSR = 0x7e
        , IOV = 0xf000170
        , GPH7 = 0xf000172
        , XID4 = 0xf000173
        , XI5 = 0xf000174
        , GPH08 = 0xf000175
        , PROP_HEPP = 0xf000176
        , PROP_EPPGoticks = 0xf000177
        , PROP_EPP = 0xf000178
        , PROP_IPPGoticks = 0xf000179
        , PROP_IPP = 0xf00017a
        , PROP_HEPPGoticks = 0xf00017b
        , GPHDepE = 0xf00017c
        , PROP_SPP = 0xf00017d
        , PKT_EPP_TX_EXT_CAPS_PTx = 0xf00017e
        , PKT_SPEC_REQ_PRX = 0xf00017f
        , PKT_EPP_TX_IDENT_PTx = 0xf000180
        , CAL_Enter_req = 0xf000181
        , CAL_Exit_req = 0xf000182
        , CAL_Capture_req = 0xf000183
        , CAL_Op_req = 0xf000184
        , CAL_OP_REQUEST = CAL_Op_req
        , Auth_Request = 0xf000185
        , AUTH_REQ = Auth_Request
        , Auth_Response = 0xf000186
        , Cooling_req = 0xf000187
        , Cooling_rsp = 0xf000188
        , Unknow_Cooling_req = 0xf000189
        , Unknow_Cooling_rsp = 0xf00018a
        , Cloak_MPPTPR = 0xf00018b
        , ExtendedPowerTransmitter_ExtendedCaps_PTx = 0xf00018c
        , PLAP_2_FSK = 0xf00018d
        , Mode_Select_Stat = 0xf00018e
        , Gain_Parameters = 0xf00018f
        , Auth_Request_FSK = 0xf000190
        , Auth_Response_FSK = 0xf000191
        , Cooling_req_FSK = 0xf000192
        , Cooling_rsp_FSK = 0xf000193
        , Unknow_Cooling_req_FSK = 0xf000194
        , Unknow_Cooling_rsp_FSK = 0xf000195
        , Error_Stat = 0xf000196
        , PRU_MPP_REQUEST_CAL_ENTER = 0xf000197
        , PTx_MPP_REPORT_MPP_DATA = 0xf000198
        , PRx_MPP_MSG_MPP_STATUS = 0xf000199
        , EPTValue = 0xf00019a
        , ControlErrorValue = 0xf00019b
        , ChargeStatusValue = 0xf00019c
        , ReceivedPowerPacket = 0xf00019d
        , ReceivedPower = ReceivedPowerPacket
        , Received_Power = ReceivedPowerPacket
        , RECEIVED_POWER = ReceivedPowerPacket
        , Received_Power_Packet = ReceivedPowerPacket
        , ReceivedPwr = ReceivedPowerPacket
        , ReceivedPowerPkt = ReceivedPowerPacket
        , RECEIVED_POWER_PACKET = ReceivedPowerPacket
        , MSG_ReceivedPowerPkt = ReceivedPowerPacket
        , Proprietary_Ox24 = 0xf00019e
        , Proprietary_OX38 = 0xf00019f
        , Proprietary_OX28 = 0xf0001a0
        , Proprietary_OX48 = 0xf0001a1
        , WPID55 = 0xf0001a2
        , Ext_Identification = 0xf0001a4
        , Ext_ID = Ext_Identification
        , EXT_ID = Ext_Identification
        , ExtIdentification = Ext_Identification
        , EXT_IDENT = Ext_Identification
        , Ext_Identification_Packet = Ext_Identification
        , ReceivedPowerEight = 0xf0001a5
        , RENEGOTIATION__REQUEST = 0xf0001a6
        , RenegotiateRequest = RENEGOTIATION__REQUEST
        , Renegotiation_Request = RENEGOTIATION__REQUEST
        , RenegotiationRequest = RENEGOTIATION__REQUEST
        , RENEG_REQ = RENEGOTIATION__REQUEST
        , ADT_Ox27 = 0xf0001a7
        , ADT_Ox26 = 0xf0001a8
        , ADT_Ox17 = 0xf0001a9
        , Data_Stream_Request = 0xf0001aa
        , ADT_Ox36 = 0xf0001ac
        , ADT_Ox57 = 0xf0001ad
        , ADT_Ox56 = 0xf0001ae
        , ADT_Ox47 = 0xf0001af
        , ADT_Ox46 = 0xf0001b0
        , ADT_Ox77 = 0xf0001b1
        , ADT_Ox76 = 0xf0001b2
        , ADT_Ox67 = 0xf0001b3
        , ADT_Ox66 = 0xf0001b4
        , ADT_OxFD = 0xf0001b5
        , ADT_OxFC = 0xf0001b6
        , ADT_Oxa6 = 0xf0001b8
        , Reserved_Ox45 = 0xf0001b9
        , Reserved_Ox44 = 0xf0001ba
        , Reserved_Ox35 = 0xf0001bb
        , Reserved_Ox34 = 0xf0001bc
        , Reserved_Ox55 = 0xf0001bd
        , Reserved_Ox54 = 0xf0001be
        , Reserved_Ox53 = 0xf0001bf
        , Reserved_Ox6F = 0xf0001c1
        , Reserved_Ox6E = 0xf0001c2
        , Reserved_OxFF2C = 0xf0001c4
        , Reserved_Ox72 = 0xf0001c5
        , Reserved_0x71 = 0xf0001c6
        , Reserved_Ox52 = 0xf0001c0
        , Reserved_Ox70 = 0xf0001c7
        , Reserved_0x1A = 0xf0001c8
        , Reserved_OxAAAA = 0xf0001c9
        , Reserved_0x0B = 0xf0001ca
        , Reserved_0x1B = 0xf0001cb
        , Reserved_0x0A = 0xf0001cc
        , Reserved_0x0F = 0xf0001cd
        , Reserved_0x1F = 0xf0001ce
        , RESPONSE_OPERATING = 0xf0001cf
        , EDSRequestPacket = 0xf0001d0
        , PrimaryLifetimeAlignmentPacket = 0xf0001d1
        , PrimaryLifetimeAlignmentPacket2 = 0xf0001d2
        , Signal = 0xf0001d3
        , SIGNAL_PACKET = Signal
        , ExtendedCapabilityPacket = 0xf0001d4
        , ExtendedCapability = ExtendedCapabilityPacket
        , ExtendedCapabilityMsg = ExtendedCapabilityPacket
        , PrimaryCellPowerLevelAdvertisementPacket = 0xf0001d5
        , Communication_Frequency = 0xf0001d6
        , Received_PowerA = 0xf0001d7
        , NegotiatePowerTransmission = 0xf0001d8
        , CustomRpPackets = 0xf0001d9
        , Rppingconfiguration = 0xf0001da
        , MSG_SRQ_POSTNEG_TPR_128kHz = 0xf0001db
        , MSG_SRQ_POSTNEG_TPR_133kHz = 0xf0001dc
        , MSG_SRQ_POSTNEG_TPR_140 = 0xf0001dd
        , MSG_BRQ_CrossCheck_TPR = 0xf0001de
        , MSG_SRQ_TPR_128kHz = 0xf0001df
        , PRU_SYNC_PULSE = 0x9b
        , MSG_SRQ_POSTNEG_TPR = 0xf0001e1
        , MSG_SRQ_TPR = 0xf0001e2
        , MSG_TPR_Prop_SRQ = 0xf0001e3
        , EXT = 0xf0001e4
        , GRQRP = 0xf0001e5
        , PTCSO = 0xf0001e6
        , PRE = 0xf0001e7
        , VAL = 0xf0001e8
        , DAT = 0xf0001e9
        , TXID = 0xf0001ea
        , RXID = 0xf0001eb
        , SRQRP = 0xf0001ec
        , PWC = 0xf0001ed
        , RPT = 0xf0001ee
        , RPT_MSG = RPT
        , ALARM = 0xf0001ef
        , CTL = 0xf0001f0
        , USERMESSAGE = 0xf0001f1
        , SSERR = 0xf0001f2
        , PIN = 0xf0001f3
        , CHK = 0xf0001f4
        , HIUVCTRL = 0xf0001f5
        , ILIM = 0xf0001f6
        , IDPACKET = 0xf00036a
        , ILIMABN = 0xf0001f7
        , PER = 0xf0001f8
        , TSD = 0xf0001f9
        , PPRAV = 0xf0001fa
        , INTCONF = 0xf0001fb
        , OPTIONAL_CONFIG_WPT_1_5 = 0xf000283
        , ENABLE_PROTECTION = 0xf000280
        , REPCONF = 0xf0001fc
        , UsePing = 0xf0001fd
        , UsePing2 = 0xf0001fe
        , CHS_Start = 0xf0001ff
        , CHS_Stop = 0xf000200
        , PRU_PT_CloakData = 0xf000316
        , FOD_Start = 0xf000201
        , FOD_Stop = 0xf000202
        , RPT_Start = 0xf000203
        , RPT_Count = 0xf000204
        , RPT_Stop = 0xf000205
        , UseCount = 0xf000206
        , GetConfiguration = 0xf000207
        , Stop = 0xf000208
        , eMsgStop = Stop
        , Idle = 0xf000209
        , AFP_Start = 0xf00020a
        , AFP_Count = 0xf00020b
        , AFP_Stop = 0xf00020c
        , Renegotiation_Start = 0xf00020d
        , Renegotiation_Stop = 0xf00020e
        , genralRequest = 0xf00020f
        , RecievedPower = 0xf000210
        , MSGCustMpp_Readcap_PT = 0xf000211
        , MSGCustMpp_Readcap_PI = 0xf000212
        , MSGCustMpp_ReadCap_Req = 0xf000213
        , MSGCustMpp_Get_PLUS = 0xf000214
        , MSGCustMpp_Control_PDL_Read = 0xf000215
        , MSGCustMpp_Control_PDL_Update = 0xf000216
        , MSGCustMpp_Authenticate_1 = 0xf000217
        , MSGCustMpp_Control_ID_PDL_read_req = 0xf000218
        , MSGCustMpp_Auth_Cert_1 = 0xf000219
        , MSGCustMpp_Control_Profile_PDL_read = 0xf00021a
        , MSGCustMpp_Req_18 = 0xf00021b
        , MSGCustMpp_SECC_Req_FF = 0xf00021c
        , MSGCustMpp_SECC_Req = 0xf00021d
        , MSGCustMpp_ReadCap_Req_26 = 0xf00021e
        , MSGCustMpp_ReadCap_Req_27 = 0xf00021f
        , MSGCustMpp_ReadCap_Req_36 = 0xf000220
        , MSGCustMpp_ReadCap_Req_37 = 0xf000221
        , MSGCustMpp_ReadCap_Req_46 = 0xf000222
        , MSGCustMpp_ReadCap_Req_47 = 0xf000223
        , MSGCustMpp_ReadCap_Req_56 = 0xf000224
        , MSGCustMpp_ReadCap_Req_57 = 0xf000225
        , MSGCustMpp_ReadCap_Req_66 = 0xf000226
        , MSGCustMpp_ReadCap_Req_67 = 0xf000227
        , PRP = 0xf0002de
        , Reserved_OxFF2D = 0xf0001c3
        , MSGCustMpp_ReadCap_Req_76 = 0xf000228
        , MSGCustMpp_ReadCap_Req_77 = 0xf000229
        , MSGCustMpp_Authenticate_2 = 0xf00022a
        , MSGCustMpp_Authenticate_3 = 0xf00022b
        , MSGCustMpp_Auth_Cert_2 = 0xf00022c
        , MSGCustMpp_Auth_Cert_3 = 0xf00022d
        , MSGCustMpp_Random_Gen_1 = 0xf00022e
        , SignalPacket = Signal
        , MSGCustMpp_Random_Gen_2 = 0xf00022f
        , MSGCustMpp_NewPowerRequest = 0xf000231
        , MSGCustMpp_Control_Profile_PDL_read_value = 0xf000232
        , MSGCustMpp_STA_Req = 0xf000233
        , Proprietary226 = 0xf00029c
        , MessageLibrary_Version = 0xf000234
        , AlignmentAssessment = 0xf000235
        , MSGCustMpp_Power_Mode_Transition = 0xf000236
        , ProprietaryHeader_23 = 0xf000237
        , Wireless_Power_ID_Packets_Part_Two = 0xf000238
        , Wireless_Power_ID_Packets = 0xf000239
        , nn_bit_Proprietary = 0xf00023a
        , n48_bit_Proprietary = 0xf00023b
        , n40_bit_Proprietary = 0xf00023c
        , n32_bit_Proprietary = 0xf00023d
        , Recieved_Power = RecievedPower
        , n24_bit_Proprietary = 0xf00023e
        , n16_bit_Proprietary = 0xf00023f
        , n8_bit_Proprietary = 0xf000240
        , _48_bit_Proprietary = 0xf000241
        , _40_bit_Proprietary = 0xf000242
        , _32_bit_Proprietary = 0xf000243
        , _16_bit_Proprietary = 0xf000245
        , _8_bit_Proprietary = 0xf000246
        , ADT_17 = 0xf000247
        , ADT_16 = 0xf000248
        , ADT_26 = 0xf000249
        , ADT_37 = 0xf00024a
        , ADT_36 = 0xf00024b
        , ADT_47 = 0xf00024c
        , ADT_46 = 0xf00024d
        , ADT_57 = 0xf00024e
        , ADT_56 = 0xf00024f
        , ADT_67 = 0xf000250
        , ADT_66 = 0xf000251
        , ADT_77 = 0xf000252
        , ADT_76 = 0xf000253
        , Control_Error_vPower = 0xf000254
        , Simultaneous_Auxiliary_Data_Control_Request = 0xf000255
        , Report_Request = 0xf000256
        , Power_Loss_Accounting_AP = 0xf000257
        , QiExtended_Identificationnew = 0xf000258
        , QiExtended_Power_Reciever_Capabilities = 0xf000259
        , Control_Error_vFC = 0xf00025a
        , MPP_Proprietary_85 = 0xf00025b
        , MPP_Proprietary_79 = 0xf00025c
        , MPP_Proprietary_1B = 0xf00025d
        , MPP_Proprietary_2A = 0xf00025e
        , MPP_Proprietary_2B = 0xf00025f
        , MPP_Proprietary_39 = 0xf000260
        , MPP_Proprietary_49 = 0xf000261
        , MPP_Proprietary_59 = 0xf000262
        , MPP_Proprietary_1A = 0xf000263
        , PTx_MatedQCoeff_comms = 0xf000264
        , PTx_PLAP_2 = 0xf000265
        , PTx_PLA_2 = 0xf000266
        , SADT_36 = 0xf000267
        , SADT_26 = 0xf000268
        , SADT_56 = 0xf000269
        , SADT_46 = 0xf00026a
        , SADT_76 = 0xf00026b
        , SADT_66 = 0xf00026c
        , SADT_37 = 0xf00026d
        , SADT_27 = 0xf00026e
        , SADT_57 = 0xf00026f
        , SADT_47 = 0xf000270
        , SADT_77 = 0xf000271
        , SADT_67 = 0xf000272
        , RECEIVED_POWER_8_BIT_VALUE = 0xf000273
        , SEND_REDUCED_RP = 0xf000274
        , RECEIVED_POWER_16_BIT_VALUE = 0xf000275
        , WPT_MAJOR_VERSION = 0xf000276
        , WPT_MINOR_VERSION = 0xf000277
        , CONDITIONAL_ECHO = 0xf000278
        , GET_CONTROL = 0xf00027a
        , SET_CONTROL = 0xf000279
        , QUIET_CURRENT = 0xf00027b
        , RQCOIL_OFFSET = 0xf00027c
        , DISCHRG_COUNT = 0xf00027d
        , EXTENDED_SET_CONTROL = 0xf00027e
        , EXTENDED_GET_CONTROL = 0xf00027f
        , QUIETIC_OPERATING = 0xf000281
        , OPTIONAL_CONFIG_WPT_1_3_4 = 0xf000282
        , [System.ComponentModel.Description("PROP/C4")] PROP_C4 = 0xf000284
        , [System.ComponentModel.Description("PROP/C4")] Prop_C4 = PROP_C4
        , INTERNAL_FAULT = 0xf000285
        , OPTIONAL_CONFIGURATION_1 = 0xf000286
        , AuxiliaryDataTransport166 = 0xf0002b6
        , OPTIONAL_CONFIGURATION_2 = 0xf000287
        , OPTIONAL_CONFIGURATION_3 = 0xf000288
        , OPTIONAL_CONFIGURATION_4 = 0xf000289
        , BOOTSTRAP_CERTIFICATE = 0xf00028a
        , GROUPID = 0xf00028b
        , PLAPX = 0xf00028c
        , PRxProp2B = 0xf00016b
        , MSG_PLAPX = PLAPX
        , NEGOTIATE_CONTROL_ERROR = 0xf00028d
        , WPID_RetrieveResponse = 0xf00028e
        , WPID_StoreCommandResponse = 0xf00028f
        , Proprietary24 = 0xf000290
        , Proprietary25 = 0xf000291
        , PROPRIETARY_40 = 0xf000292
        , Proprietary40 = PROPRIETARY_40
        , PROPRIETARY_41 = 0xf000293
        , Proprietary41 = PROPRIETARY_41
        , Proprietary56 = 0xf000294
        , Proprietary72 = 0xf000295
        , Proprietary88 = 0xf000296
        , Proprietary104 = 0xf000297
        , Proprietary120 = 0xf000298
        , Proprietary132 = 0xf000299
        , Proprietary164 = 0xf00029a
        , Proprietary196 = 0xf00029b
        , ADT_Ox37 = 0xf0001ab
        , RESERVED_228 = 0xf4
        , Reserved228 = RESERVED_228
        , Reserved_228 = RESERVED_228
        , Reserved229 = 0xf00029e
        , Reserved_229 = Reserved229
        , Reserved230 = 0xf00029f
        , Reserved231 = 0xf0002a0
        , Reserved232 = 0xf0002a1
        , Reserved26 = 0xf0002a2
        , Reserved27 = 0xf0002a3
        , Reserved28 = 0xf0002a4
        , Reserved29 = 0xf0002a5
        , Reserved30 = 0xf0002a6
        , Reserved31 = 0xf0002a7
        , AuxiliaryDataTransport23 = 0xf0002a8
        , AuxiliaryDataTransport22 = 0xf0002a9
        , EKEST = 0xf000171
        , AuxiliaryDataTransport39 = 0xf0002aa
        , AuxiliaryDataTransport38 = 0xf0002ab
        , AuxiliaryDataTransport55 = 0xf0002ac
        , AuxiliaryDataTransport54 = 0xf0002ad
        , AuxiliaryDataTransport71 = 0xf0002ae
        , AuxiliaryDataTransport70 = 0xf0002af
        , AuxiliaryDataTransport87 = 0xf0002b0
        , AuxiliaryDataTransport86 = 0xf0002b1
        , AuxiliaryDataTransport103 = 0xf0002b2
        , AuxiliaryDataTransport102 = 0xf0002b3
        , AuxiliaryDataTransport119 = 0xf0002b4
        , AuxiliaryDataTransport118 = 0xf0002b5
        , AuxiliaryDataTransport167 = 0xf0002b7
        , AuxiliaryDataTransport252 = 0xf0002b8
        , AuxiliaryDataTransport253 = 0xf0002b9
        , ReceivedPower8 = 0xf0002ba
        , eReceivedPowerPkt8 = ReceivedPower8
        , RECEIVED_POWER_8 = ReceivedPower8
        , Nego1 = 0xf0002bb
        , ReceivedPower24 = 0xf0002bc
        , PowerControlHold = 0xf0002bd
        , ePowerControlHold = PowerControlHold
        , Power_Control_Hold = PowerControlHold
        , Prop_18 = 0xf0002be
        , Prop_19 = 0xf0002bf
        , Prop_28 = 0xf0002c0
        , Prop_29 = 0xf0002c1
        , Prop_38 = 0xf0002c2
        , PROP_48 = 0xf0002c3
        , Prop_48 = PROP_48
        , PROP_58 = 0xf0002c4
        , Prop_58 = PROP_58
        , Prop_68 = 0xf0002c5
        , Prop_78 = 0xf0002c6
        , Prop_84 = 0xf0002c7
        , Prop_A4 = 0xf0002c8
        , [System.ComponentModel.Description("PROP/E2")] Prop_E2 = 0xf0002c9
        , [System.ComponentModel.Description("PROP/E2")] PROP_E2 = Prop_E2
        , Prop_E4 = 0xf0002ca
        , Prop_E5 = 0xf0002cb
        , Prop_E6 = 0xf0002cc
        , Prop_E7 = 0xf0002cd
        , Prop_E8 = 0xf0002ce
        , Prop_1F = 0xf0002cf
        , IdentificationInfo = 0xf0002d0
        , IdentificationInformation = IdentificationInfo
        , PowerControlHoldOffpkt = 0xf0002d1
        , MatedQ25W = 0xf0002d2
        , SIG_STR = 0xf0002d3
        , Sig_str = SIG_STR
        , sig_str = SIG_STR
        , MSG_SIG_STR = SIG_STR
        , SigStr = SIG_STR
        , IDEN = 0xf0002d4
        , GENREQ = 0xf0002d5
        , SPECIFICREQ = 0xf0002d6
        , CTL_error_packet = 0xf0002d7
        , SPP_COMMUNICATIONS_ERROR_retransmit_requested = 0xf000427
        , GetSimultaneousAuxDataTransport4Byte = 0xf00011b
        , CTL_ERROR = CTL_error_packet
        , CTL_ERR = CTL_error_packet
        , CtlError = CTL_error_packet
        , _24_bit_Proprietary = 0xf000244
        , PT_IDENT_V1P3 = 0xf0002d9
        , KESTREADCAPSRESP = 0xf0002db
        , PT_CAPABILITIES = 0xf0002dc
        , NEGOTIATION_360000kHz = 0xf0002dd
        , Reply = 0xf0002df
        , REPLY = Reply
        , Control_primitive_transmission = 0xf0002e0
        , GetM1000 = 0xf0002e1
        , QIMSG_TYPE_DATA_REQ = 0xf0002e2
        , CommTestADTs = 0xf000564
        , QIMSG_TYPE_CONFIGURE = 0xf0002e3
        , QIMSG_TYPE_IDENTIFICATION = 0xf0002e4
        , QIMSG_TYPE_XID = 0xf0002e5
        , QIMSG_TYPE_GET_REQ = 0xf0002e6
        , QIMSG_TYPE_SET_REQ = 0xf0002e7
        , QIMSG_TYPE_DATA_RESP = 0xf0002e8
        , QIMSG_TYPE_ALLOW_HP_ACCESS = 0xf0002e9
        , QIMSG_TYPE_XCAP = 0xf0002ea
        , QIMSG_TYPE_PLAPX = 0xf0002eb
        , QIMSG_TYPE_XCE = 0xf0002ec
        , RFPowerRequest = 0xf0006a9
        , QIMSG_TYPE_Power_Transmitter_Control = 0xf0002ed
        , MsgStart = 0xf0002ee
        , START = MsgStart
        , QI_CFG = 0xf0002ef
        , QI_Config = QI_CFG
        , QI_Identification = 0xf0002f0
        , QI_ID = QI_Identification
        , qi_msg_ID = QI_Identification
        , QI_IDENTIFICATION = QI_Identification
        , qi_pkt_XID = 0xf0002f1
        , QI_XID = qi_pkt_XID
        , QI_GRQ = 0xf0002f2
        , QI_SRQ = 0xf0002f3
        , GCOILRX = 0xf0002da
        , QI_ACK = 0xf0002f4
        , QiACK = QI_ACK
        , QiAck = QI_ACK
        , QI_NEG = 0xf0002f5
        , qi_msg_NEGO = QI_NEG
        , QI_RESIDUAL = 0xf0002f6
        , QI_PCH = 0xf0002f7
        , QI_NULL = 0xf0002f8
        , QI_XCAP = 0xf0002f9
        , QI_PLAP = 0xf0002fa
        , QI_XCE = 0xf0002fb
        , QI_PLAX = 0xf0002fc
        , NAK1b = 0xf0002fd
        , DET = 0xf0002fe
        , MSG_DET = DET
        , PLA_Max = 0xf0002ff
        , TEA = 0xf000300
        , NCR = 0xf000301
        , NCN = 0xf000302
        , PLAX = 0xf000303
        , TxAveraging = 0xf000304
        , PWR_LOAD_ADJUST_3 = 0xf000305
        , MSG_DSSRQ = 0xf000306
        , MSG_PLR = 0xf000307
        , MSG_CMD = 0xf000308
        , CMD = MSG_CMD
        , Load_Change_ = 0xf000309
        , LOAD_CHANGE = Load_Change_
        , LOAD_END = 0x7c
        , Load_end = LOAD_END
        , Load_End = LOAD_END
        , AckNak = 0xf00030b
        , Configuration_16 = 0xf00044c
        , ALL_QIbinaries_RECEIVED = 0xf00030f
        , SRQ_DETECT_PACKET = 0xf000310
        , VOUT_REGULATION_ENABLE = 0xf000311
        , MPP_Ext_ID = 0xf000312
        , eMPP_ExtIdentificationPacket = MPP_Ext_ID
        , MPP_ExtIdentificationPkt = MPP_Ext_ID
        , Recefs = 0xf000313
        , EPT_RST = 0xf000314
        , ept_rst = EPT_RST
        , EPT_rst = EPT_RST
        , MPP_PT_360KHz_SysConfig = 0xf000315
        , Uro = 0xf000368
        , PT_115kHz_SS_1 = 0xf000317
        , MPP_PT_DetachInd = 0xf000318
        , PT_Power_Control_Error_Packet = 0xf00031a
        , MPP_BINARY_360KHZ = 0xf00031b
        , MPP_BINARY_PT_EOP = 0xf00031c
        , MSGTYPE_QIANY_FROM_RX = 0xf00031d
        , MSGTYPE_RXSIGNAL_SRQSENT = 0xf00031e
        , MSGTYPE_RXSIGNAL_EOT = 0xf00031f
        , MSGTYPE_QIANY_TO_TX = 0xf000320
        , SIGNAL_STRENGH = 0xf0005ec
        , CLOAK_SRQ = 0xf000322
        , DATA_SRQ = 0xf000323
        , CLOAK_EPT = 0xf000324
        , DATA_EPT = 0xf000325
        , BPP_PKT5 = 0xf000326
        , SI_PKT1 = 0xf000327
        , SRQ_COEX_TS_MSG = 0xf000328
        , OperFreqPing = 0xf0006ff
        , SRQ_EOP_MSG = 0xf000329
        , PCH_RENEGOTIATE_TOP = 0xf00032a
        , PCH_TIMEOUT_TX_CPX_ERROR = 0xf00032b
        , MPP_BINARY_660KHZ = 0xf00032c
        , MPP_BINARY_SRQ = 0xf00032d
        , MPP_BINARY_EOP = 0xf00032e
        , MPP_BINARY_SS = 0xf00032f
        , QppMsg = 0xf000330
        , QI_REMOVED = 0xf000332
        , Negotiate_Request = NegoReq
        , NEG_REQUEST = NegoReq
        , Negotiation_Request = NegoReq
        , PTMulti_PPTMod = 0xf000334
        , FOP = 0xf00054b
        , FreqSweep = 0xf000335
        , Ready = 0xf000336
        , READY = Ready
        , Illegal = 0x5d
        , IllegalPacket = Illegal
        , illegal_packet = Illegal
        , Illegal_Packet = Illegal
        , Receive_FS = 0xf000338
        , IllegalPacket1 = 0xf000339
        , IllegalSendFSpackt2 = 0xf00033a
        , Q_CLOAKxx = 0xf00033c
        , Q_UNRECPxx = 0xf00033d
        , Q_CLOAKSTOP = 0xf00033e
        , Q_MPTxID = 0xf00033f
        , Q_ATNxxxxx = 0xf000340
        , Q_CLOAKSTART = 0xf000341
        , MSG_SS_360 = 0xf000342
        , MSG_SS_TEST_EXT = 0xf000343
        , ERROR_NOT_SUPPORTED = 0xf00054e
        , MSG_SS_FIRST = 0xf000344
        , MSG_SS_XCE = 0xf000345
        , MSG_SS_EOP = 0xf000346
        , Extended_TPP = 0xf000464
        , EXTENDED_XACT_1 = 0xf00045f
        , Qualitative_UFOMessage = 0xf000347
        , Quantitative_UFOMessage = 0xf000348
        , SpecificRequest_0x20 = 0xf0003a4
        , WS_SS_PTMeasurements = 0xf000349
        , BSU_MPP_FMODOUT_Specified = 0xf00034a
        , Data = DATA
        , PTX_SRQ = 0xf00034c
        , QiMatchConfigPassWithByte_1 = 0xf00034e
        , QiMatchConfigPass = 0xf00034f
        , Cnum = 0xf000351
        , ReceivedPower_P1 = 0xf000352
        , PTX_DecodedMsg6 = 0xf000353
        , MODMore = 0xf000354
        , ID_0_MOD_PTx = 0xf000355
        , ID_0_ADTT_PTx = 0xf000356
        , PT_360KHZ_START = 0xf000358
        , MPPPingInvalid = 0xf000359
        , MPPACKTimingAchr = 0xf00035a
        , MPPACKNoParity = 0xf00035b
        , MPPPing = 0xf00035c
        , eMPP_IdentificationPacket = MPP_IDENTIFICATION
        , SPOquery = 0xf0004a8
        , OperatingPoint = 0xf00035d
        , ExtndSignStrgth = 0xf00035e
        , Get_ASKPckt_360KHZ = 0xf00035f
        , DigitalPing = Digital_Ping
        , Load_Ramp_Control_Request = 0xf000360
        , ASK_Demod_Select = 0xf000361
        , ENDPT = 0xf000362
        , ASK_Encode_Select = 0xf000363
        , QI_MPP_Indication = 0xf000371
        , ILL_pkt_7e = 0xf00082f
        , EPTS = 0xf000364
        , CommandPacket = 0xf000365
        , Command = CommandPacket
        , Stable_Power = 0xf000546
        , MSG_COMMAND = CommandPacket
        , xcevIdeal = 0xf000366
        , XIdPkt = 0xf000367
        , XIdentification = XIdPkt
        , MPP_Cfg = 0xf000369
        , mpp_config = MPP_Cfg
        , MPPConfiguration = MPP_Cfg
        , MPP_ConfigurationPacket = MPP_Cfg
        , ExtTestADTc = 0xf000567
        , SD = 0xf00036b
        , Assertion = 0xf00036c
        , ReceiverStatus = ReceiverStatusPkt
        , ASSERTION_MSG = Assertion
        , OperatingFrequency = 0xf00037a
        , DIGITAL_PING = Digital_Ping
        , QI_Extended_Identification = 0xf00036f
        , QI_RemovedPowerSignal = 0xf000370
        , QI_Serial_Number_MPPRestrictedMode = 0xf000372
        , QI_MPP_ACK = 0xf000373
        , QI_128K_Ping = 0xf000374
        , MPP_128K_PCH = 0xf000375
        , ShutdownPckt = 0xf000377
        , PingPckt = 0xf000378
        , CFG_Mask = 0xf000379
        , Operating_Frequency = OperatingFrequency
        , MultiPayLoad = 0xf00037b
        , DATA = 0xf00037c
        , DataPkt = DATA
        , DATA_PACKET = DATA
        , Data_Pkt = DATA
        , _48Bit_Proprietary4_Packet = 0xf0005e1
        , DataPacket = DATA
        , Data_Packet = DATA
        , DATA_PKT = DATA
        , Ping_AssMsg = 0xf00037d
        , SIG_CLD = 0xf00037f
        , GCOIL_REQUEST = 0xf000382
        , MSG_LOADEND = 0xf000383
        , LOADMODULATION = 0xf000384
        , MSG__End = END
        , End_of_packet = END
        , Long_Proprietary = 0xf000403
        , Set_Sys_Op_Param = 0xf000386
        , Get_Sys_Op_Param = 0xf000387
        , ERRORPACKETRECEIVEDINVALIDCRC = 0xf00080e
        , EloadEnd = 0xf000388
        , LoadMotify = 0xf000389
        , Data_TX_Phase = 0xf00038a
        , EPP_PRX_VALIDATION_PACKET = 0x7b
        , RENEGOITATION_ST_LOAD_PWR_VP = 0x7a
        , TargetLoadPowerModulationMSG = 0xf00038d
        , SetTargetLoad = 0xf00038e
        , ETSIObjectDetectionStatusMSG = 0xf00038f
        , DataReceivedNAK = 0xf000390
        , DataReceivedACK = 0xf000391
        , ANY_Mask = 0xf000392
        , PLAPPN = 0xf000393
        , Digital_Ping = 0xf00036e
        , Power_ControlMsgs = 0xf0003e9
        , PLAFence = 0xf000394
        , PLAPPP = 0xf000395
        , PRMpingDu = 0xf000396
        , SSPPHeader = 0xf000397
        , MSG_RECEIVED_POWER_EPP_ALT = 0xf000623
        , NEG_REQ = NegoReq
        , Assersion_MSTXLOADEND = 0xf000398
        , BC_LD_Shutdown = 0xf000399
        , PowerLevelAdvertise = 0xf00039a
        , EPT_req_MPP = 0xf00039b
        , MsgTyp_ID_PACKET = 0xf00039c
        , NFC_PERIOD = 0xf00039e
        , MSGPWR_TX_ACK = 0xf0003a0
        , MsgTyp_PT_PACKET = 0xf0003a1
        , MsgTyp_GET_ID_PACKET = 0xf0003a2
        , PowerTransfer360kHzOperatingFrequency = 0xf0003a3
        , ReprimandCode_0x03 = 0xf0003a5
        , ACK_Code_0x02 = 0xf0003a6
        , NoResponse_0x01 = 0xf0003a7
        , Config_0x05 = 0xf0003a8
        , FodStatus_0x06 = 0xf0003a9
        , AFS = 0xf0003f5
        , EPT_0x09 = 0xf0003aa
        , ControlErr_0x15 = 0xf0003ab
        , ControlErrX_0xFFB4 = 0xf0003ac
        , ControlErrE_0xFF84 = 0xf0003ad
        , Neg_PP_0x50 = 0xf0003ae
        , SGNSTR = 0xf000633
        , VendorSpecificXIDPacket = 0xf0004ee
        , MPP_PP_0x70 = 0xf0003af
        , ID_DATA_MPP_0x81 = 0xf0003b0
        , MPP_PTXP_0xFF47 = 0xf0003b1
        , GSM_PACKET = 0xf00030d
        , DOCA_WPC_appcode_0xFF41 = 0xf0003b2
        , Power_Profile_Negotiation_0x03 = 0xf0003b3
        , MPP_Capability_0xFF81 = 0xf0003b4
        , UndefinedMessage = 0xf0003b5
        , PTchBasedPings = 0xf0003b6
        , APig = 0xf0003b7
        , EPTCdRsn = 0xf0003b8
        , PRoff = 0xf0003b9
        , PTx_0xFF19 = 0xf0003ba
        , PRMan = 0xf0003bb
        , PRMfmt = 0xf0003bc
        , PRMloss = 0xf0003bf
        , PRMsiss = 0xf0003c0
        , PTidf = 0xf0003c1
        , SsrqenMessage = 0xf0003c3
        , PowerControlRSS = 0xf0003c4
        , AnalogRenegotiation = 0xf0003c5
        , GetResp_XCAP = 0xf0003c6
        , Set = 0xf0003c7
        , OptioPowerValueSetAck = 0xf0003c8
        , Get_XIdentification = 0xf0003c9
        , GetResp = 0xf0003ca
        , SetRespAck = 0xf0003cb
        , ID_32 = 0xf0003cc
        , SRQ_32 = 0xf0003cd
        , AnalogPing_FoD_Identification = 0xf0003ce
        , ExtendedAnalogPing_FoD_Identification = 0xf0003cf
        , ControlByte = 0xf0003d0
        , ETPV_Packet = 0xf001373
        , AckBytePTX = 0xf0003d1
        , AckBitPTX = 0xf0003d2
        , MPPpulseSeq = 0xf0003d3
        , SetResourceQuery = 0xf0003d4
        , MPPfskResponse = 0xf0003d5
        , RECP_Fragment = 0xf0003d6
        , AnalogPing = 0xf0003d7
        , AnalogPingPhase = AnalogPing
        , AnalogPingFrequencyMeasurement = 0xf0003d8
        , GetGeneral = 0xf0003d9
        , MsgTyp_XID_PACKET = 0xf00039d
        , PRU_Data = 0xf0003da
        , MsgTyp_PTx_REQUEST = 0xf00039f
        , MPP_NegotiationRequest = 0xf0003db
        , XIDreq_4583 = 0xf0003dc
        , ExtendedCapabilities = 0xf0003dd
        , GENERIC_8BIT_W = 0xf0003de
        , PLAPX_ADVERTISED_RESTRICTED_PEAK = 0xf0003df
        , QI_Extd_Identification = 0xf0003e0
        , GET_PLAPX = 0xf0003e1
        , MSG_GET_PLAPX = GET_PLAPX
        , EndNegotiation = 0xf0003e2
        , SetRequest = 0xf0003e3
        , ACKResponse = ACK_RESPONSE_PACKET
        , Indctr_EPP_Not_Detached = 0xf0007e0
        , ACK_RESPONSE = ACK_RESPONSE_PACKET
        , SRQ_rep = 0xf00081b
        , msg_type_ack_response = ACK_RESPONSE_PACKET
        , MPP_FSK_REQ = 0xf0003e6
        , FreqSelect = 0xf0003e7
        , Autonomous = 0xf000331
        , PCP_pkt = 0xf0003e8
        , ID_71 = 0xf0003ea
        , Extended_Identification_1FF01E = 0xf0003eb
        , EPT_1FF301 = 0xf0003ec
        , SET_FreqSel_20 = 0xf0003ed
        , PTx_Response_ACK_18 = 0xf0003ee
        , EPT_02 = 0xf0003ef
        , ECAP_FF01 = 0xf0003f0
        , MSG_EX_IDENTIFICATION = 0xf0003f1
        , MSG_SYSTEM_COMMAND = 0xf0003f2
        , MSG_STATUS_QUERY = 0xf0003f3
        , MSG_REQ_ACK = 0xf0003f4
        , ReqAck = MSG_REQ_ACK
        , FreqAssert = 0xf0003f6
        , Mpp_Demod_FSK_Bits = 0xf0003f7
        , Set_Power = 0xf0003f8
        , Power_Transfer_Start = 0xf000505
        , eMsgStandardCompliant = 0xf0003f9
        , ePropPacketVersion = 0xf0003fa
        , eMsgShutdownIndicator = 0xf0003fb
        , ePropPacketRevision = 0xf0003fe
        , PTx_DigitalPing = PTx_Digital_Ping
        , CEPD_Temperature_Event = 0xf000400
        , PRU_Static = 0x8f
        , PRUStatic = PRU_Static
        , MSG_ID_ILLEGAL_PKT_38 = 0xf000404
        , PROPRIETARY_24_11001000 = 0xf00071d
        , MSG_ID_SHUTDOWN = 0xf000405
        , MSG_ID_POWER_TRANS_DESC = 0xf000406
        , MSG_ID_DIGITAL_PING = 0xf000407
        , MSG_ID_ILLEGAL_PKT_26 = 0xf000408
        , MSG_ID_PING = 0xf000409
        , MSG_ID_UNILATERAL_ID = 0xf00040a
        , Parameter_Reset = 0xf00040b
        , XID_PingFreq = 0xf00040c
        , Power_Transfer = 0xf00040d
        , PowerTransferPacket = Power_Transfer
        , FSK_To_BSUT = 0xf000705
        , PT = Power_Transfer
        , POWER_TRANSFER = Power_Transfer
        , T_StartPacket = 0xf00070a
        , PowerTransfer = Power_Transfer
        , Power_Transfer_Packet = Power_Transfer
        , SigStrength = 0xf00040e
        , Sig_Strength = SigStrength
        , SigStrengthPkt = SigStrength
        , MSG_SIG_STRENGTH = SigStrength
        , CE_ID = 0xf00040f
        , Illegal_Data_Pkt_d72_all_0_mppRD1_3 = 0xf000411
        , Shutdown_0xfe2_mppRD1_3 = 0xf000412
        , Reping_0xff19_mppRD1_3 = 0xf000413
        , Illegal_Data_Pkt_d56_all_0_mppRD1_3 = 0xf000415
        , SRQ_FREQ_SEL_16 = 0xf000417
        , IllegalPktX51 = 0xf000418
        , ENDPOWERTRANSFER_4066 = 0xf000419
        , REPING_4065 = 0xf00041b
        , IllegalPkt_81 = 0xf00041d
        , Initiate = 0xf00041e
        , SRQ_FreqSel = 0xf00041f
        , Fixed_Identification = 0xf000420
        , eMsgPropPMCompliance = 0xf000422
        , MPP_RESPONSE_TIMEOUT = 0xf000423
        , Rx_to_Tx_Data = 0xf000424
        , SPP_COMMUNICATIONS_ERROR = 0xf000425
        , P_TX_INPUT_POWER = 0xf000426
        , Tx_configuration = 0xf000428
        , IN_BAND_COMMUNICATION = 0xf000429
        , Renegotiate_Reason = 0xf00042a
        , DSID = 0xf00042b
        , CPGetReq = 0xf00042c
        , CPAck = 0xf00042d
        , CPtRPond = 0xf00042e
        , GRQ_MPRU = 0xf0006a3
        , PROT_MSG_SIMPLE_REQ_FROM_PRIM = 0xf000435
        , RP_CONFIGURATION_PKT = 0xf000501
        , CPtRPonlegacy = 0xf000430
        , CPtPING = 0xf000431
        , CPtBEACONMIN = 0xf000433
        , PROT_MSG_SIMPLE_GET_REQ = 0xf000436
        , PROT_MSG_SIMPLE_GET_RESP_WORD = 0xf000439
        , PROT_MSG_SIMPLE_GET_RESP_QWORD = 0xf00043a
        , PROT_MSG_PT_MSG_FROM_PRIM = 0xf00043b
        , MPP_SPP_TELEM_FOD_CLBR_POWER = 0xf00043c
        , MPP_SPP_TELEM_PTX_NEG_MSG = 0xf00043d
        , MPP_SPP_TELEM_PTX_CPX_MSG = 0xf00043f
        , MPP_PTX_CLIENT_REQ = 0xf000440
        , MPP_SPP_TELEM_PTX_STATUS_MSG = 0xf000441
        , MPP_SPP_TELEM_PTX_CPX_ADTNL_SGNL_QLTY_FCTRS = 0xf000442
        , MPP_PowerTransfer = 0xf000443
        , QI_VAL_ACK_RESPONSE_NCS = 0xf00083d
        , MPP_POWER_TRANSFER_MSG = MPP_PowerTransfer
        , MPP_Power_Transfer = MPP_PowerTransfer
        , CEV = 0xf000444
        , LPT = 0xf000445
        , MPP_ECAP = 0xf000446
        , NEG_RESP = 0xf00055e
        , MPP_Ecap = MPP_ECAP
        , MPP_XID = 0xf000447
        , XCE4 = 0xf000457
        , TPR = 0xf000448
        , TPR_ECAP = 0xf000449
        , FSKPattern_0 = 0xf00044a
        , InvalidPkt = Invalid
        , MPP_ECAPFSK = 0xf00044b
        , Identification_1 = 0xf00044d
        , ID1 = Identification_1
        , Power_Control_Hold_off_6 = 0xf00044e
        , CE_3 = 0xf00044f
        , EPT_RST_2 = 0xf000450
        , Replay_d7 = 0xf000451
        , MPP_TX_XCE = 0xf000452
        , MPP_TX_VRECT_SET = 0xf000453
        , MPP_TX_END_POWER_TRANSFER = 0xf000454
        , Xdpkt = 0xf000455
        , Idpkt_Msg = 0xf000456
        , Idpkt = Idpkt_Msg
        , XCE4098 = 0xf000458
        , XCE4160 = 0xf000459
        , ReceivedPowerXC = 0xf00045a
        , Eload_Assertion = 0xf00064f
        , EnvOpMsgPKT = 0xf00045b
        , XCE_VIDEAL_NOT_MET = 0xf00045d
        , STR8095_RS485_ON = 0xf00045e
        , HDR_POWER_TRANSMITTER_ID = 0xf000460
        , CFPBC = 0xf000461
        , Extended_TPP_Rx_Status = 0xf000462
        , FC = 0xf00036d
        , TPP_Support_Response = 0xf000463
        , HEADERIP = 0xf00052c
        , ReceivedPowercontrolLimit = 0xf000465
        , VRECT_TPR = 0xf000466
        , Qi_Digital_Ping = 0xf000467
        , ASSERTION = Assertion
        , PTX_Load_Modulation = 0xf000469
        , Qi_Received_Power = 0xf00046b
        , Received_Power_OL = 0xf00046c
        , ReceivedPowerCloakEn = 0xf00046d
        , IdReportProp = 0xf00046e
        , OperatingFreq = 0xf000470
        , ADT7_AUX_DATA_x3 = 0xf00073d
        , PNR = 0xf000471
        , RX_READY = 0xf000472
        , LI_QX = 0xf000473
        , POWER_CAP = 0xf000474
        , MtpMsgCloakRequest = 0xf000476
        , COILHIGHVALUE_RESP = 0xf000554
        , FW_CloakExit = 0xf000477
        , MtpMsgControlError = 0xf000479
        , MtpMsgData = 0xf00047a
        , MtpMsgCalibrationIBegin = 0xf00047b
        , PingFreqPkt = 0xf00047c
        , MPP_LDScan = 0xf00047d
        , NEG_RESP_4TH_SET = 0xf000561
        , PRxAckResponsePkt = 0xf00047f
        , QHidErrIinsfpwrCloak = 0xf000480
        , QHidExtndrpt = 0xf000481
        , GetPtxXid = 0xf000482
        , GetPtxXid_Response = 0xf000483
        , RP5 = 0xf00074c
        , QHidErrRxnoCloak = 0xf000484
        , QHidAlgoNull = 0xf000485
        , CommTestADTtp = 0xf000565
        , BSUT_Power = 0xf000486
        , ExtendedDataStreamPkt = 0xf000487
        , xDataSet = 0xf000488
        , S_ADT = 0xf000489
        , S_DS_REQ = 0xf00048a
        , XCE_VideLESS_0X21 = 0xf00048b
        , CHALLENGE = 0xf00048c
        , XCP = 0xf00048d
        , CEPP = 0xf00048f
        , ABORT = 0xf000490
        , MSG_EPP = 0xf000491
        , EPP = MSG_EPP
        , SDR = 0xf000492
        , _360K_Communications_Mode_Command = 0xf000493
        , _353K_MPP_Communications_Mode = 0xf000494
        , auxiliary_power_needs_off = 0xf000495
        , XCE_Duty_Cycle = 0xf000496
        , ConfigurationPacket1 = Configuration_packet1
        , _Control_ACK = 0xf00049a
        , _8_octet_SADT_for_Class_0_TX_Power_measurement = 0xf00049b
        , _12_octet_SADT_for_TX_FOD_Calibration = 0xf00049d
        , _20_octet_SADT_for_New_Device_Description = 0xf00049e
        , PRx_Data_from_S_ADT = 0xf00049f
        , CEP = 0xf0004a1
        , MSG_CEP = CEP
        , MSG_XPP = 0xf0004a2
        , AUX_DATA_1E = 0xf0007d6
        , XPP = MSG_XPP
        , RRP = 0xf0004a3
        , AckAttach3_64 = 0xf000846
        , _32_octet_SADT_for_System_Configuration = 0xf00049c
        , ASSERT_XCE_IDEAL_PASSED = 0xf0004a6
        , MtpMsgsPBidsInfo = 0xf000475
        , NegativeAcknowledgement = 0xf0004b1
        , NAK_PLA = 0xf0004a7
        , GPP = 0xf0004a9
        , CTRERR = 0xf000632
        , PRACK = 0xf0004aa
        , _8_octet_SADT_for_device_ID_reporting_uses_this_msg_ID = 0xf000498
        , BLE_PACKET = 0xf0004ab
        , ASSERTION_80MS = 0xf0004ac
        , ASSERT_String = 0xf0004a4
        , PPP = 0xf0004ad
        , ReceivedPowerHold = 0xf0004ae
        , FodLowPowerLimit = 0xf0004af
        , receivedpowerpacket = 0xf000681
        , Controlled_Stable_reached = 0xf0004b0
        , QI_ASSERTION_OBJ = 0xf0004bc
        , Config_Phase_Acknowledgement = 0xf0004b2
        , Reneg_Incomplete = 0xf0004b3
        , Reneg_Complete = 0xf0004b4
        , MPP_VOLTAGE_CONTROL_ERROR = 0xf0004b5
        , MPP_Pla = 0xde
        , StartTransmitting_7 = 0xf0005ce
        , MPP_PLA_PACKET = MPP_Pla
        , eMsgControlCommandEnd = 0xf0004b7
        , ASRegulationControl = 0xf0004b8
        , ENTER_END_PWR_TRANSFER = 0xf00068b
        , EPTPacketIdPower = 0xf0004b9
        , PowerLevelAdvertisement = 0xf0004bb
        , QI_MSG330000 = 0xf0004bd
        , QI_MSG_DETACH = 0xf0004be
        , VRectFixedAssert = 0xf0004eb
        , QI_MSG_PLA = 0xf0004bf
        , REPS = 0xf0004c1
        , MAX_POWER = 0xf0004c2
        , Challenge = CHALLENGE
        , GET_OR_RESPONSE = 0xf0004c3
        , VALUE_RESPONSE = 0xf0004c4
        , Config_PktFromMsP_128KHz = 0xf0004c5
        , Configuration_PacketwithError1 = 0xf0004c6
        , MPP = 0xf0004c7
        , Q_SIGxxxx = 0xf00033b
        , PROP_RECEIVED_SPEC_PARAMS = 0xf0004f5
        , MPP_Packet = MPP
        , ENDPOWERTRANSFERPacket = 0xf0004c9
        , MSG_ENDPOWERTRANSFER = ENDPOWERTRANSFERPacket
        , _9_byte_Authentication_Request_with_CRC16_Hi_res = 0xf000497
        , MSG_POWERCONTROLHOLD = 0xf0004ca
        , Eval_Analog_Metrics = 0xf0005ca
        , PTx_SRQFREQ_Sel = 0xf0004cb
        , PTx_Dig_Ping = 0xf0004cc
        , PTx_Shutdown = 0xf0004cd
        , PTx_Data = 0xf0004ce
        , PTx_Digital_Ping_Response = 0xf0004cf
        , PTx_SRQ_Illegal = 0xf0004d0
        , PRx_ReqCNSUpdate = 0xf0004d1
        , AckResponseMsg = ACK_RESPONSE_PACKET
        , PTx_Illegal_Data = 0xf0004d2
        , SetSignalShutdownCommand = 0xf0004d3
        , UNSUPPORTED = 0xf0004d5
        , ASTerminationPacket = 0xf0004ba
        , RST = 0xf0004d7
        , Notification_Packet = 0xf0004d8
        , MPP_ACK_FSK = 0xf0003e5
        , PowerReceiverDataPacket = 0xf0004d9
        , Extended_Configuration_ID_Packet = 0xf0004da
        , Data_Write = 0xf0004dc
        , Data_Write_DELAY = 0xf0004dd
        , Data_Read_DELAY = 0xf0004de
        , Extended_DATA_READ_DELAY = 0xf0004df
        , BasePowerSignal = 0xf0004e0
        , SET_CONFIGURATION_PACKET = 0xf00030e
        , PingSignal = 0xf0004e1
        , ProprietaryConfigurationPacket = 0xf0004e2
        , ExtendedCapabilityResponse = 0xf0004e5
        , PrimaryLoadAlignReport = 0xf0004e6
        , SpecificCoil = 0xf0004e7
        , FSK_Packet = 0xf0004e8
        , tst_mpp = 0xf0004e9
        , mpp_eot = 0xf0004ea
        , CEidealAssert = 0xf0004ec
        , st_mpp = 0xf0004ed
        , MPPSER_0xFE2 = 0xf0004ef
        , MPPSER_0xFE1 = 0xf0004f0
        , MPPSER_0x12C8 = 0xf0004f1
        , SSP_PROP_360KHzPingFreq_PTx = 0xf0004f2
        , ASSERT_CPT_EVENT = 0xf0004f3
        , PROP_IDEAL_XCE_EVENT = 0xf0004f4
        , PROP_RECEIVED_SPEC_PARAMS_ACK = 0xf0004f6
        , ASSERT_APPLY_REMOVE_OFFSET = 0xf0004f8
        , PRC_ERR = 0xf0004f9
        , PowerTransferPhaseControlTransfer = 0xf0004fb
        , ACK_DSR = 0xf0004fc
        , RP_CONTROL_ERROR_PKT = 0xf0004fd
        , eRampEnd = 0xf0004ff
        , eFixedLoad = 0xf000500
        , ic = 0xf000502
        , Load_ModulationMsg = 0xf000503
        , StopPower = 0xf000504
        , PowerTransferStart = Power_Transfer_Start
        , PMC_Write = 0xf000580
        , MPP_IDENT_PKT = MPP_IDENTIFICATION
        , Mpp_ReP1 = 0xf000507
        , MPP_Reping = 0xf000508
        , MPP_PTX_LOAD_RAMP_END = 0xf000509
        , MPP_FWASSERTION_XCEPKT_SENT_IDEAL = 0xf00050a
        , MPP_FWASSERTION_OPERATING_FREQ = 0xf00050b
        , MPP_PTx_CE_MPP_FSKPkt = 0xf00050c
        , CE_Assertion = 0xf00050d
        , Power_Signal_on = 0xf00050e
        , PTx_Analog_Ping = 0xf000402
        , Power_Signal_Off = 0xf00050f
        , RPP_LoadRampEnd = 0xf000510
        , MPP_XceIdealAssertion = 0xf000511
        , MSGTYPE_ADPPROBEDET = 0xf000321
        , SRQ_EN = 0xf000512
        , SRQFreqSel = SRQ_FreqSel
        , SRQ_en = SRQ_EN
        , XCE_65305 = 0xf000514
        , CLE_43751 = 0xf000516
        , SpecificCommandResponse = 0xf000517
        , ConfigExtended = 0xf000518
        , CPOP_Mask = 0xf00037e
        , LoadModulationPacket_FSK = 0xf000519
        , RampMsg = 0xf00051a
        , ExtPackMod_2 = 0xf00051b
        , Control = 0xf00051c
        , control = Control
        , Control_Msg = Control
        , ControlMsg = Control
        , CONTROL = Control
        , MPPPowerLevel = 0xf00051d
        , Specific = 0xf00051e
        , PTXTestControl = 0xf00051f
        , ReNegotiatingPowerContracts = 0xf000520
        , Specific1 = 0xf000521
        , PowerLossAuthentication = 0xf000522
        , NAK_0A = 0xf000735
        , BPP_AllCaps = 0xf000523
        , DSR_POLL = 0xf000524
        , DSR_Poll = DSR_POLL
        , DSR_POLL_PKT = DSR_POLL
        , MSG_PRU_ASS__XCE_3000 = 0xf000525
        , MSG_PRU_ASS__LL_RAMP_COMPLATE = 0xf000526
        , MSG_IDAC_XCE_PACKET = 0xf000527
        , MSG_ILLFORMED = 0xf0004c8
        , BPP_GRL_INTERNAL_OPERATING_POINT = 0xf000528
        , XPC = 0xf000529
        , PP_FIRST_BYTE_IN_FIXED_LENGTH_PACKETS = 0xf00052b
        , Qilast41 = 0xf000def
        , MSG_PRU_ASS__XCE_4100 = 0xf00052d
        , CEPMSG = 0xf00052e
        , FOP_NORMAL = 0xf00052f
        , FrequencyHopRequest = 0xf000531
        , GetResponse = 0xf000532
        , ExtendedControl = 0xf000533
        , CRT = 0xf000534
        , XIDStable = 0xf000535
        , PP32 = 0xf000536
        , Duratn = 0xf000537
        , RP_2 = 0xf000538
        , RP2 = RP_2
        , Operating_frequency = OperatingFrequency
        , RamU = 0xf00053a
        , XCE_I = 0xf00053b
        , MSG_TARGETVALUE = 0xf00053c
        , MPPRAMP_FINISHED = 0xf0004a5
        , XIDE = 0xf00053d
        , XCE_v_IDEAL = 0xf00053f
        , TestStop = 0xf000540
        , Request_to_renegotiate_the_power_contract = 0xf000541
        , Subscript_MPP_Offset_Values = 0xf000542
        , Execution_Count = 0xf000543
        , PingFreq = PingFreqPkt
        , ifod = 0xf000544
        , Extended_ifod = 0xf000545
        , Test_Comm_Mode_0_Major = 0xf000548
        , vrect = 0xf000549
        , VRECT = vrect
        , Vrect = vrect
        , COIL_CONDITION = 0xf00054a
        , ReceivedSignalStrengthPkt_66 = 0xf0005d1
        , ERROR_INVALID_RPP = 0xf00054c
        , ERROR_TIMEOUT = 0xf00054d
        , ERROR_UNKNOWN = 0xf00054f
        , ERROR_UNEXPECTED = 0xf000550
        , ERROR_OUT_OF_RANGE = 0xf000551
        , AR = 0xf000552
        , MFGCAPABILITY_RESP = 0xf000553
        , FODTAGOFF_RESP = 0xf000555
        , COILLOFFSET_RESP = 0xf000556
        , CROSSCUR_RESP = 0xf000557
        , eMsgStopDigitalPing = 0xf0003fc
        , QI_EXE_COUNT = 0xf00058d
        , COILOWVALUE_RESP = 0xf000558
        , SPP_RESP_3RDSET = 0xf000559
        , SPP_RESP = 0xf00055a
        , SPP_RESP_2NDSET = 0xf00055b
        , FOD2_RPP_Power = 0xf000591
        , ECHO = 0xf00055c
        , NEG_RESP_3RD_SET = 0xf00055d
        , eMsgLocationIndependentPing = 0xf0003fd
        , NEG_RESP_2ND_SET = 0xf00055f
        , NEG_RESP_GPPm = 0xf000560
        , XCT = 0xf000562
        , HP_Packet = 0xf0005c3
        , Invalid = 0xf000563
        , MsgInvalidMsg = Invalid
        , INVALID = Invalid
        , InvalidMsg = Invalid
        , ExtTestADTpc = 0xf000566
        , CapTestADTs = 0xf000568
        , CapTestADTp = 0xf000569
        , RCC_ADT1 = 0xf00056a
        , RCC_ADT30 = 0xf00056b
        , OCM_dut_Cooling = 0xf00056c
        , OCM_Receiver_Cooling = 0xf00056d
        , Generic_Packet1 = 0xf00056e
        , POWER_CONTROL = 0xf000570
        , Power_Control = POWER_CONTROL
        , PowerControlPacket = POWER_CONTROL
        , PowerControl = POWER_CONTROL
        , PowerTransferRequest = 0xf000571
        , PowerCommand = 0xf000572
        , PTXid = 0xf000573
        , CHALLENGE_AUTH_Response = 0xf000a4d
        , XsquiggleXY = 0xf000574
        , XsquiggleX = 0xf000575
        , QC_128K_MSBP_MSG = 0xf000576
        , QC_AUTH_MSG_RESPONSE_NACK = 0xf000577
        , QC_AUTH_MSG_RESPONSE_ACK = 0xf000578
        , QC_ASSERTION_EXEC_COUNT = 0xf000579
        , DSR_REQ = 0xf00057a
        , PTX_STATIC = 0xf00057b
        , SSA_Ping = 0xf00057c
        , WRITE = 0xf00057d
        , MPP_GPP_Write = 0xf00057e
        , READ = 0xf00057f
        , MPP_Enable = 0xf000581
        , PMC_Write_Register = 0xf000582
        , PMC_Write_Register2 = 0xf000583
        , Assertion_Dploss_Status = 0xf000584
        , ECAP_Load_Power_Parameters_A = 0xf000585
        , Detach_Event = 0xf000586
        , Assertion_Volt_Op_Peak_To_Peak = 0xf000587
        , Ping_Analog = 0xf000588
        , Assertion_FOP = 0xf000589
        , Assertion_RxCommErrCount = 0xf00058a
        , VALIDATION_XceIdelTOEntry = 0xf00058b
        , VALIDATION_XceEntry = 0xf00058c
        , VALIDATION_txSendData = 0xf00058e
        , Empty = 0xf00058f
        , MPHS_End = 0xf00053e
        , EMPTY_PACKET = Empty
        , empty = Empty
        , ADT_ILLEGAL_WPID_HI = 0xf0007bc
        , MsgEmpty = Empty
        , PTX_INVERTER_VOLTAGE = 0xf000590
        , MSG_CLASS_GENERAL_DATA_TYPE = 0xf000592
        , GENERAL_REQUEST_ACK = 0xf000593
        , RPP_MPP_UROpPeakPeakAssertion = 0xf000513
        , MPP_LowPow_SRMC_MP = 0xf000594
        , QI_SETGETPRIVMSG_RES = 0xf000596
        , _128KPT_SEL = 0xf000597
        , vrect_rising_power = 0xf000547
        , _128KPT_PROP_SEL = 0xf000598
        , Qi_S_REQ = 0xf00046a
        , XCE_IdealState = 0xf00048e
        , TERM = 0xf0006a8
        , _128KPT_TYPE_A_SEL = 0xf000599
        , PFman = 0xf0003c2
        , _128KPT_TYPE_B_SEL = 0xf00059a
        , MsgControl = Control
        , RP_XCE_RESPONSE_PACKET = 0xf0004fe
        , _128KPT_TYPE_C_SEL = 0xf00059b
        , _128KPT_TYPE_D_SEL = 0xf00059c
        , _128KPT_TYPE_E_SEL = 0xf00059d
        , _128KPT_TYPE_F_SEL = 0xf00059e
        , _8_octet_SADT_for_device_ID_reporting_response = 0xf000499
        , qiMsgFOD = 0xf0006b4
        , _360KHz_MSG = 0xf00059f
        , COMMON_IDENT = 0xf0005a0
        , MPP_IDENTIFICATION = 0xf000506
        , COMMON_CONFIG = 0xf0005a1
        , AC_MEASUREMENT = 0xf0005a2
        , HOLD_OFF = 0xf0005a3
        , GP_1 = 0xf0005a4
        , GP_2 = 0xf0005a5
        , GP_3 = 0xf0005a6
        , M_A4WP_TRANSMITTER_ID_RECEIVED = 0xf0005c9
        , COMMON_PROP_61 = 0xf0005a7
        , COMMON_PROP_71 = 0xf0005a8
        , COMMON_PROP_7A = 0xf0005a9
        , _128KPT_SPECIFIC = 0xf0005aa
        , IDP = 0xf0005ab
        , BST = 0xf00080a
        , SIL = 0xf0005ac
        , PNU = 0xf0005ad
        , PLA_1 = 0xf0005ae
        , PRU_STAT = 0xf0005af
        , Configuration_packet1 = 0xf0005b0
        , CFG_0x51 = 0xf00072c
        , _CFG_1_ = Configuration_packet1
        , SpecificRequestPacketPower5W = 0xf0005b1
        , SpecificRequestPacketPower15W = 0xf0005b2
        , GeneralRequestPowerTransferCapability = 0xf0005b3
        , SpecificRequestPacketPing = 0xf0005b4
        , MsgType_FODstatus = 0xf0005b5
        , FSK_Response = 0xf0005b6
        , FSK_RESPONSE = FSK_Response
        , Certificate = 0xf0005b7
        , C_RPP = 0xf0005b8
        , C_Ping = 0xf0005b9
        , Proprietary = 0x7d
        , ProprietaryPacket = Proprietary
        , MSG_PROPRIETARY = Proprietary
        , Power_Receiver_MsgStatus_Packet = 0xf0005bb
        , PCHO = 0xf0005bc
        , STOP_SHORT = 0xf0005be
        , STOP_Large = 0xf0005bf
        , PowerCE = 0xf0005c0
        , RP0CheckForPowerChange = 0xf0005c1
        , M_SSAGMT_OP = 0xf0005c2
        , BaseGSR = 0xf0005c4
        , Base_Reserved_0 = 0xf0005c5
        , M_A4WP_DIGITAL_PING_SENT = 0xf0005c7
        , M_SINGLE_SAMPLE_RECTIFIED_VOLTAGE = 0xf0005c8
        , Eval_Ping_Active = 0xf0005cb
        , OscillatorOutputFrequency = 0xf0005cc
        , Eval_Ping_Digital = 0xf0005cd
        , RCPCRQ = 0xf000637
        , DigitalPing_65 = 0xf0005cf
        , ReceivedPowerPkt_1 = 0xf0005d0
        , EnableDigitalPingPacket = 0xf0005d2
        , RemoveDigitalPingPacket = 0xf0005d3
        , Frequency = 0xf0005d4
        , TX_DSR = 0xf00069c
        , ComBlock = 0xf0005d6
        , ProprietaryPacketpingterm1Ext = 0xf0005d7
        , ProprietaryPacket28 = 0xf0005d8
        , ProprietaryPacketpingterm2Ext = 0xf0005d9
        , EOT = 0xf0005da
        , srd = 0xf0005db
        , Prop0x18 = 0x5e
        , Proprietary20 = Proprietary_20
        , PROP_0x18 = Prop0x18
        , _11Bit_Preamble = 0xf0005dd
        , ChargeStatusScopeSensitiveData = 0xf0005de
        , _80Bit_Proprietary6_Packet = 0xf0005df
        , PROP_DATA_6 = 0xf00073c
        , _64Bit_Proprietary5_Packet = 0xf0005e0
        , ConfigurationPhaseTX = 0xf001300
        , _32Bit_Proprietary3_Packet = 0xf0005e2
        , _8Bit_Proprietary1_Packet = 0xf0005e4
        , RectificationPacket = 0xf0005e5
        , ADT_conditional_access_ADTPkt_1_odd = 0xf00073f
        , SRQFreq_sel_mppRD1_3 = 0xf000410
        , ProprietaryPacketUCD = 0xf0005e6
        , ProprietaryPacketiDt = 0xf0005e7
        , _FF0 = 0xf0005e8
        , _FF1 = 0xf0005e9
        , Ping_State = 0xf0005ea
        , CROSSED_THE_LINE_PING = 0xf0005eb
        , Re_Ping_Pkt_d26_mppRD1_3 = 0xf000414
        , CHARGE_HOLD = 0xf0005ed
        , SSHeader = 0xf0005ee
        , IdentificationHeader = 0xf0005ef
        , IDHeader = IdentificationHeader
        , Configuration_0H = 0xf0005f0
        , ControlHeader = 0xf0005f1
        , ACSignalEnd = 0xf0005f2
        , Grp_0xFF30 = 0xf0005f3
        , Grp_0xFF00 = 0xf0005f5
        , Grp_0xAAE7 = 0xf0005f6
        , Grp_0xAAE8 = 0xf0005f7
        , Grp_0xAAE9 = 0xf0005f8
        , Grp_0x07 = 0xf0005f9
        , SRQ_data_gp = 0xf0006a5
        , PROT_MSG_SIMPLE_GET_RESP_BYTE = 0xf000438
        , Grp_0x20 = 0xf0005fa
        , Grp_0x22 = 0xf0005fb
        , PCTMessage = 0xf0005fc
        , PowerLoss = 0xf0006ad
        , Grp_0x0FE2 = 0xf0005fd
        , ASK_SERIES = 0xf0005fe
        , FSK_SERIES = 0xf0005ff
        , WPID_4_mA = 0xf000600
        , WPID_100_mA = 0xf000601
        , WPID_10_mA = 0xf000603
        , WPID_SET_BRIDGE_FULL = 0xf000604
        , RMMessage = 0xf000605
        , ndefWPID = 0xf000607
        , ssdWPID = 0xf000608
        , Mutual_Detection = 0xf000609
        , BstPowerSignal = 0xf00060a
        , CommandSSE = 0xf0005d5
        , ConfigHeader = 0xf00060b
        , RPHeader = 0xf00060c
        , BstStatus = 0xf00060d
        , Vendor_Specific24 = 0xf00060e
        , Vendor_Specific25 = 0xf00060f
        , Vendor_Specific40 = 0xf000610
        , Vendor_Specific41 = 0xf000611
        , _16Bit_Proprietary2_Packet = 0xf0005e3
        , Vendor_Specific56 = 0xf000612
        , Vendor_Specific72 = 0xf000613
        , Vendor_Specific88 = 0xf000614
        , Vendor_Specific104 = 0xf000615
        , Vendor_Specific120 = 0xf000616
        , Vendor_Specific132 = 0xf000617
        , Vendor_Specific164 = 0xf000618
        , Vendor_Specific196 = 0xf000619
        , Vendor_Specific226 = 0xf00061a
        , ProprietaryHeader = 0xf00061b
        , EPP_16 = 0xf00061c
        , ACK_OR_ATN_MSG = 0xf00061d
        , ControlErrorMessageHeader = 0xf00061e
        , HostDetachMsg = 0xf00061f
        , ConfigurationMessageHeader = 0xf000620
        , SignalStrengthMessageHeader = 0xf000621
        , HostDigitalPingMsg = 0xf000622
        , MSG_RECEIVED_POWER_EPP = 0xf000624
        , MSG_RECEIVED_POWER_8BIT_ALT = 0xf000625
        , NegoReq = 0xf000333
        , RECEIVED_POWER_8BIT = MSG_RECEIVED_POWER_8BIT
        , SignalStrenghth = 0xf000627
        , PropertyResponse = 0xf000628
        , BiState = 0xf000629
        , RTC = 0xf00062a
        , PowerBuffer = 0xf00062b
        , MPP_PowerControl_15W = 0xf000b64
        , SuccessCounts = 0xf00062c
        , SIGNAL_STRENTH_PACKET = 0xf00062d
        , SignalStrenth = SIGNAL_STRENTH_PACKET
        , TPR_WAKE_ACK_PACKET = 0xf00062e
        , TPR_CAPABILITY_CONFIRMATION_PACKET = 0xf00062f
        , CONFIGURATION_WINDOW_MSG = 0xf000630
        , TPR_EPT_POWER_LOSS = 0xf000631
        , EXTID = 0xf000634
        , LST = 0xf000635
        , RCPC = 0xf000638
        , Control_Error_3 = 0xf000639
        , EnHanceLongEPP = 0xf00063a
        , PropriertaryEndpower = 0xf00063b
        , Long = 0xf00063c
        , EPP4_ExtendedID = 0xf00063d
        , SIG_STRENGTH_1 = 0xf00063e
        , PROP_CFG_81 = 0xf00063f
        , PROP_ID_113 = 0xf000640
        , END_POW_TRANSFER_2 = 0xf000641
        , PROP_DETECTED = 0xf000642
        , RENEG_9 = 0xf000643
        , Specific_Request_10705 = 0xf000644
        , WPID_lo = WPID_LO
        , DATA_3 = 0xf000645
        , RECEIVED_POWER_49 = 0xf000646
        , PROP_CfgLoad_36 = 0xf000647
        , CC = 0xf000648
        , CcMsg = CC
        , NegPowerPacket = 0xf000649
        , _71 = 0xf00070d
        , CCwithRect = 0xf00064a
        , UnDefinedAssersion = 0xf00064c
        , Extended = 0xf00064e
        , GetXID = 0xf000651
        , GetXid = GetXID
        , SetCap = 0xf000652
        , QiSimpTxData = 0xf000653
        , QI_CONTROL_ERROR = 0xf000654
        , QI_Control_Error = QI_CONTROL_ERROR
        , QI_PropRect_Power = 0xf000655
        , ASSERTION_ADD = 0xf000657
        , Fault = 0xf000659
        , QI_EPT = 0xf00065a
        , rx24 = 0xf00065b
        , Communication = COMMUNICATION
        , IdentificationErrorPckt = 0xf000376
        , CHARGE_CONTROL = 0xf00065d
        , TIMEDOUT = 0xf00065e
        , Configuration_Query = 0xf000606
        , ESTABLISH_COMM = 0xf00065f
        , Transmitter = 0xf000660
        , ReceivedPowerTransferPhaseBeginningLoadTransitionStepResponse = 0xf000661
        , Configuration_Pkt_Id = 0xf000662
        , ConfigurationIdentificationPkt = Configuration_Pkt_Id
        , qiMsg = 0xf000664
        , QiMsg = qiMsg
        , msg_Qi = qiMsg
        , QiPacket = qiMsg
        , SEND_FOD_RESPONSE = 0xf00030c
        , iReceive = 0xf000665
        , EloadChange = 0xf000666
        , Adapt = 0xf000667
        , TxInfoPkt = 0xf000668
        , TxInfoMsg = TxInfoPkt
        , RxFODMsg = 0xf000669
        , EXT_BSUT_FOD_REPORT_0x4E = 0xf00066a
        , MsgType_PowerTransmitterStatus = 0xf00066b
        , AssertMsg = 0xf00066c
        , Assert = AssertMsg
        , RxHi = 0xf00066d
        , TxQIPhaseControl = 0xf00066e
        , IDLE_Status = 0xf00066f
        , PowerLoadStepStatus = 0xf000670
        , TX_CL_SET_EPP_DIG_PING = 0xf000671
        , QiCTrl = 0xf000672
        , EPT_FOD = 0xf000673
        , EPT_Fod = EPT_FOD
        , END_POWER_TRANFER = 0xf000674
        , USER_MSG = 0xf000675
        , ELOAD_RESULT = 0xf000676
        , BPP_EPP_POWER_SIGNAL = 0xf000677
        , SIG_STRNGTH = 0xf000678
        , PT_CAPABILITIES_V1P3 = 0xf0002d8
        , SigStrngthPkt = SIG_STRNGTH
        , RemoveConn = 0xf000679
        , KeepAlive = 0xf00067a
        , TPR_ACP9_FOD_Status = 0xf00067b
        , TestResponse_ACK_SIGNAL_STRENGTH = 0xf00067d
        , ctrlerror_nak = 0xf00067f
        , NegotiationEndPacket = 0xf000680
        , rpp = 0xf000682
        , CPtBEACONMAX = 0xf00042f
        , RP2_8PP = 0xf000683
        , Bsut = BSUT
        , TPRDataPacket3 = 0xf000686
        , EDpReceived = 0xf000687
        , CPtBEACONMEDIUM = 0xf000434
        , COMM_RP = 0xf000688
        , PTx_PID = 0xf000689
        , PTx_PPM = 0xf00068a
        , POWER_TERMINATION = 0xf00068c
        , ACKPkt2 = 0xf00068f
        , ACK_2 = ACKPkt2
        , QiMatchConfigPassWithByte_0 = 0xf000350
        , STOP_ND = 0xf0005bd
        , V_1_3_PropDefinedPkt2 = 0xf000691
        , COM_1 = 0xf000692
        , OSQISR = 0xf00084b
        , COM_3 = 0xf000694
        , MOC_4 = 0xf000695
        , PTasComDetect = 0xf000696
        , ADT_7_ODD = 0x62
        , TDMM_LoadTestRend = 0xf00034b
        , ADT_7_EVEN = 0x63
        , ADT_6_ODD = 0x64
        , TX_ADT_1_ODD = 0xf00069a
        , M_A4WP_AC_MEASUREMENT_STARTED = 0xf0005c6
        , COIL_VOLTAGE_STOP = 0xf00069b
        , TX_NEGO = 0xf00069d
        , TX_GENERAL_REQUEST = 0xf00069e
        , ADT_FFh = 0xf00069f
        , DSR_PollFFh = 0xf0006a0
        , NEGO_FFh = 0xf0006a1
        , GRQ_EN = 0xf0006a2
        , SRQ_DATA_EN = 0xf0006a4
        , _FWPowerRemoved = 0xf000dda
        , SRQ_DATA_GP = SRQ_data_gp
        , GRQ_MPRA = 0xf0006a6
        , DCDC_Request = 0xf0006a7
        , term = TERM
        , Term = TERM
        , RFcurrentLimit = 0xf0006aa
        , StrengthParameter = 0xf0006ac
        , MSG_RECEIVED_POWER_8BIT = 0xf000626
        , Power_Loss = PowerLoss
        , MSG_FOD_RESPONSE_PACKET = 0xf0006ae
        , FOD_Response = MSG_FOD_RESPONSE_PACKET
        , MSG_FOD_RESPONSE = MSG_FOD_RESPONSE_PACKET
        , QI_FO_Type = 0xf0006af
        , None_commonQi_msg = 0xf0006b0
        , Power_Spec_Report = 0xf0006b1
        , CEPMessage = 0xf0006b2
        , QiRPevent = 0xf0006b3
        , QiFOD = qiMsgFOD
        , SSP_PROP_330KHzPingFreq_PTx = 0xf0004f7
        , QI_FOD = qiMsgFOD
        , QIPtkChrStatusTxMsg = 0xf0006b5
        , PowerTransmission_END_POWER_TRANSFER_ERR_FOD = 0xf00067c
        , QIIdTxMsg = 0xf0006b6
        , QIIdTxMsg_RP = 0xf0006b7
        , CED = 0xf0006b8
        , DataPkt_NegotiationPhase = 0xf0006b9
        , NAK_CommunicationError = 0xf0006ba
        , QMN_EPT_SYSTEM_ERROR = 0xf000658
        , ACK_ReceivedCommunication = 0xf0006bb
        , StatusPkt_TX_Unpowered = 0xf0006bc
        , eFSK = FSK_Packet
        , AckReceiveOnly = 0xf0006bd
        , qiMsgEndPowerTransfer = 0xf0006be
        , qiMsgNegotiationControl = 0xf0006bf
        , QiFODStatusPacket = 0xf0006c0
        , QiFODStatus = QiFODStatusPacket
        , QI_FOD_STATUS = QiFODStatusPacket
        , QiCableLoss = 0xf0006c1
        , FODstatusPacket = MsgType_FODstatus
        , QiNak = 0xf0006c2
        , qi_msg_NAK = QiNak
        , RP3 = 0xf0006c3
        , RP_3 = RP3
        , FOD_33 = 0xf0006c4
        , RP_X_42 = 0xf0006c5
        , Rx_ReceivedPower = 0xf0006c6
        , CP_FOD_Status_Packet = 0xf0006c7
        , Neg_Control_Error_Assertion = 0xf0006c8
        , PT_Coil_Identification_Packet = 0xf0006c9
        , Detach_1k_DSR_MSG_3KBits = 0xf00076a
        , Power_Transmitter_Data_Packet = 0xf0006ca
        , Stop_Digial_Ping_Response = 0xf0006cb
        , CommandResponse = 0xf0006cc
        , FODdetection = 0xf0006cd
        , RPP_Ctrl_Status = 0xf0006ce
        , QI_POWER_TRANSFER = 0xf0006cf
        , Eload_Setting = 0xf0006d0
        , ReceivedPowerTransferCommand = 0xf0006d1
        , Pkt_COMMAND_ECHO = 0xf0006d2
        , Ctrl = 0xf00064b
        , DataContinue = 0xf0006d3
        , eQIDataMsg04 = 0xf0006d4
        , ELOAD_STATUS_APDU = 0xf0006d5
        , QI_ND_DIGITALPING = 0xf0006d6
        , MPP_Long_Bidirection_Packet = 0xf0006d7
        , PROP_PE_DENSFREQPOWER = 0xf000656
        , SourceMsg = 0xf000650
        , StartDPT = 0xf0006d8
        , WPID_hi = WPID_HI
        , Cloaded = 0xf0006d9
        , RXSSSTAT = 0xf0006da
        , Phase = 0xf0006db
        , COMMUNICATION = 0xf00065c
        , TPRDataPacket4 = 0xf000685
        , Stable_FOD_Packet = 0xf0006fb
        , FOD_walkin_1n8 = 0xf0006dc
        , PCH_CE = 0xf000759
        , Proprietary7 = PROPRIETARY_TYPE_7
        , sendTestSignal = 0xf0006dd
        , sendFOD_NAK = 0xf0006de
        , COMM_ERROR = 0xf0006df
        , sendIdentification = 0xf0006e0
        , AUX_DATA_1O = 0xf0007d9
        , QIdigitalPing = 0xf0006e2
        , QIdigitalPingException = 0xf0006e3
        , QIchargeStatus = 0xf0006e4
        , SupportedMsgs = 0xf0006ab
        , ReceivedMessage = 0xf0006e5
        , PP = 0xf0006e6
        , PPMsg = PP
        , OtherMsgs = 0xf00068d
        , RamP = 0xf000539
        , FoEnabled = 0xf0006e7
        , DigitalPingResponse = 0xf0006e8
        , Digital_Ping_Response = DigitalPingResponse
        , QI_PEAK_COIL_POWER = 0xf0006ea
        , QI_RX_NAK = 0xf0006eb
        , QI_PROTOCOL_VERSION = 0xf0006ec
        , COM_FWAssertSts = 0xf000693
        , QI_SIGNAL_STRENGTH = 0xf0006ed
        , QI_RESERVED = 0xf0006ee
        , QI_PARAMETER_CONFIG = 0xf0006ef
        , instance_283 = 0xf0006f0
        , SessionParametersNegotiation = 0xf0006f1
        , ReceiverStatusPkt = 0xf0006f2
        , CmblMsgPkt = 0xf0006f3
        , SpecificationRevisionResponseExtended = 0xf0006f4
        , NegotiatedPowerPacket = 0xf0006f5
        , AveragePackets = 0xf0006f6
        , GetFWStatusMessage = 0xf0006f7
        , SRQ_new_phone = 0xf000817
        , FOD_NegotiationDecodedFO_Specific = 0xf0006f8
        , ELoadChange = 0xf0006f9
        , AssertLoadModulation = 0xf0006fa
        , OFF_Ping = 0xf0004d4
        , XCF_PACKET = 0xf0004c0
        , Generic_Packet2 = 0xf00056f
        , RP_TYPE_3 = RP3
        , BIST = 0xf0006fc
        , SRQ_gp = 0xf000819
        , DataSignalStrength = 0xf0006fd
        , PowerSignalFrequency = 0xf0006fe
        , FSK_ASK_MODULATION = 0xf000700
        , DATA_MODULATION = 0xf000701
        , FSKCommSig = 0xf000702
        , Wpc5_0_5Hz_Wpt = 0xf0011d1
        , FSK_From_BSUT = 0xf000703
        , FSKOperatingFreqMsg = 0xf000704
        , AperiodicTransmitterDataMessageV3 = 0xf000706
        , PingfrequencyV3 = 0xf000707
        , PROP = 0xf000381
        , IdCfgPacket = 0xf000708
        , IdentAndConfig = IdCfgPacket
        , PTx_Digital_Ping = 0xf0003ff
        , NEG_PHASE_RES = 0xf000357
        , FreqPkt = 0xf000709
        , F_OperaptingPacketFSK = 0xf00070b
        , EPPoperatingFreqincase2 = 0xf00070c
        , _72 = 0xf00070e
        , IllegalPkt_71 = 0xf00041c
        , CEData = 0xf00070f
        , BC_LD_ReInititate = 0xf000421
        , NegoStart_FF19 = 0xf00041a
        , TPRpropdatanopreamble = 0xf00034d
        , VendorTPREPP_Resistance = 0xf000710
        , ControlError_4 = 0xf000711
        , EPP_246 = 0xf000712
        , PCC = 0xf000713
        , MSG_DATA = DATA
        , VOUT = 0xf000714
        , FWAssertion = 0xf000715
        , NAK_2 = NAKPkt2
        , LOAD_REPLY = 0xf000716
        , EPP_MSG_SS = 0xf000717
        , EPP_MSG_CE = 0xf000718
        , EPP_MSG_PSS_CTRL = 0xf000719
        , SIG_STRGTH_COMM_ERR_PHSE_4066 = 0xf00071b
        , DIG_PING_MSG_3 = 0xf00071c
        , MaxHoldOffTime = 0xf00071e
        , TurnOnProcedureFinish = 0xf000720
        , WiPowerCommand = 0xf000721
        , DisplayRequest = 0xf000722
        , PC = 0xf000723
        , XDC = 0xf00052a
        , Not_Specified = 0xf000724
        , PPP_Control_Error = 0xf000725
        , STAT = 0xf000726
        , Transfer_Error = 0xf0006e9
        , Power_Control_ACK = 0xf000727
        , AnyMsgtype = 0xf000728
        , Power_Control_Ampere = 0xf000729
        , CPC = 0xf00046f
        , PTX_TPC_Ping = 0xf000468
        , Actuator_Close_Pulse_Train = 0xf00072a
        , Actuator_Close_Pulse = 0xf00072b
        , Configuration_0x51 = CFG_0x51
        , QI_CONFIGURABLE_EXTENDED = 0xf000827
        , StopReq_Nego = 0xf00072d
        , Type40 = 0xf00072e
        , PTx_PROT_ERROR_RX = 0xf000663
        , QI_TESTER_STATUS = 0xf000829
        , Type10Packet1 = 0xf00072f
        , PropietaryPacket = 0xb3
        , propietary = PropietaryPacket
        , voltage = 0xf000731
        , Proprietary_20 = 0xff
        , ProprietaryPkt20 = Proprietary_20
        , Collision = 0xf000733
        , Get_Op_Fq = 0xf0004d6
        , RPP_1 = 0xf000734
        , NoAuthentication = 0xf0007f9
        , ACK_00 = 0xf000736
        , FRAGMENT_08 = 0xf000737
        , Timeout = 0xf000738
        , TXPACKET = 0xf000739
        , ADT2_AUX_DATA_X2 = 0xf00073a
        , ADT6_AUX_DATA_y2 = 0xf00073b
        , ADT7_AUX_DATA_y3 = 0xf00073e
        , Proprietary_2_MSPkt = 0xf000740
        , rp_RPI_Pkt = 0xf000741
        , ADT_conditional_access_ADTPkt_3_even = 0xf000742
        , ADT_conditional_access_ADTPkt_3_odd = 0xf000743
        , ADT_4_Even = 0xf000744
        , OutofIdentificationPhase = 0xf00071f
        , ADT_4_Odd = 0xf000745
        , WPID_HI = 0xf000746
        , MSG_WPID_HI = WPID_HI
        , WPID_LO = 0xf000747
        , MSG_WPID_LO = WPID_LO
        , Proprietary_7 = PROPRIETARY_TYPE_7
        , ProprietaryPacket7 = PROPRIETARY_TYPE_7
        , PROPRIETARY_TYPE_8 = 0xf000749
        , Proprietary8 = PROPRIETARY_TYPE_8
        , Proprietary_8 = PROPRIETARY_TYPE_8
        , PROPRIETARY_8 = PROPRIETARY_TYPE_8
        , Proprietary_12 = 0xf00074a
        , Proprietary12 = Proprietary_12
        , Qi_ID = QI_Identification
        , Proprietary_16 = 0xfe
        , Proprietary16 = Proprietary_16
        , ProprietaryPkt16 = Proprietary_16
        , Proprietary1odd = 0xf00074e
        , RP45_CPX = 0xf00074f
        , RP19_CPX = 0xf000750
        , PING_FREQ = PingFreqPkt
        , T_RegulationControlStatus = 0xf00009d
        , Receiver = 0xf000752
        , PRMcap = 0xf0003bd
        , NEGOTIATE_Guaentee = 0xf000754
        , msg_type_request = 0xf000755
        , Request = msg_type_request
        , SRQ_FSK = 0xf00081a
        , REQ = msg_type_request
        , RequestMsg = msg_type_request
        , SpecificReqProp = 0xf000756
        , PTData = 0xf000757
        , PCH_TYPE_C = 0x6e
        , PRU_CFG = 0xf00075b
        , SPT = 0xf00075c
        , Interface_Cfg = 0xf00075d
        , EOI = 0xf00075e
        , SRR = 0xf00075f
        , NAKPkt2 = 0xf000690
        , TPP = 0xf000760
        , OpVoltage = 0xf000762
        , Power_Down_Pulses = 0xf000763
        , RP_zero = 0xf000764
        , RP_RP_WITH_PAYLOAD_1 = 0xf000765
        , CFG_RP_CFG = 0xf000766
        , RP4 = 0xf000767
        , RP_4 = RP4
        , ADCAuth = 0xf000768
        , Power_transmission_mode_control_MSG = 0xf000769
        , Detach_1k_DSR_MSG = 0xf00076b
        , Schedule_information_MSG = 0xf00076c
        , TX_COILVTG = 0xf00076d
        , COMBINED_CHARGE_STATUS_AND_POWER_CONTROL_HOLD_OFF = 0xf00076e
        , ADC_Authentication = 0xf00076f
        , QI_BEACON = 0xf000770
        , RPP_416_mA = 0xf000515
        , BLE_DISCONNECT = 0xf000771
        , SRQ_counter_ping_ack = 0xf000815
        , COIL_OFF_Internal = 0xf000772
        , AuxilliaryData_1e = 0xf000773
        , Standard1a = 0xf000774
        , Proprietary_Ext_1e = 0xf000775
        , Proprietary_Ext_1o = 0xf000776
        , TYPE_20_SRQ_DATA_RECORD = 0xf000777
        , Read_PRU_Dynamic_Values_Req = 0xf000778
        , TYPE_22_FOD_STATUS = 0xf000779
        , TYPE_25_AUTH_DATA_RECORD = 0xf00077a
        , TYPE_26_AUTH_DATA_TRANSPORT = 0xf00077b
        , AuxilDataTransport = 0xf00077c
        , Qi40 = 0xf00077d
        , Unmodulated = 0xf00077e
        , Qi41 = 0xf00077f
        , Qi64561 = 0xf000780
        , ptuData = 0xf000781
        , ADT_3_odd_section_id = 0x82
        , assertionMsg_id = 0xf000783
        , ADT_4_even_section_id = 0x87
        , ADT_4_odd_section_id = 0xb0
        , ProprietaryIDd_4 = 0xb1
        , SRQ_fsk = SRQ_FSK
        , FreqDetPkt = 0xf000789
        , ACK_RESPONSE_PACKET = 0xf0003e4
        , BasicControl = 0xf00064d
        , Set_Power_Profile = 0x5b
        , QI_INVALID_PACKET = 0xf00078d
        , Load_Release = 0x5c
        , QI_REQUEST_PROP = 0x6c
        , Request_Configuration = 0x6d
        , RequestConfiguration = Request_Configuration
        , qi_pkt_PropRx = 0xf000791
        , AssertionMsg_LinkReestablished = 0xf000792
        , AssertionMsg_LinkTerminated = 0xf000793
        , qi_pkt_PropTx = 0xf000794
        , qi_pkt_Prop12 = 0xf000795
        , VcoilAssertion = 0xf000796
        , QIPowerControlMsg = 0xf000797
        , M4066 = 0xf000798
        , M113 = 0xf000799
        , M81 = 0xf00079a
        , CONFIGURATION_59 = 0xf00079b
        , IDENTIFICATIONIM_18 = 0xf00079c
        , TPRDiscoveryReq = 0xf00079d
        , TPRD_Config = 0xf00079e
        , TPRDQueryResponse = 0xf00079f
        , PRU_EID = 0xf0007a0
        , AssertedVrect = 0xf0007a1
        , Tx_EPT = 0xf0007a2
        , TX_EPT = Tx_EPT
        , C_ReceivedPower = 0xf0007a3
        , WPID_y = 0xf00078b
        , NEGO_Illegal_Pkt = 0xf0007a4
        , TPRD_Illegal_Pkt = 0xf0007a5
        , Illegal_ADT_1e_DATA = 0xb4
        , V2VIDMsg = 0xf0007a7
        , END = 0xf000385
        , COIL_VOLTAGE_DROP = 0xf0007a8
        , STATE_TRANSITION_EVENT_BSUT_RELEASE = 0xf0007a9
        , Illegal_ADT_1o_DATA = 0xb5
        , Illegal_Full_RestartReqMsg_PropOneEData = 0xb6
        , QUALIFIER = 0xf0007ac
        , ID_4_5 = 0xf0007ad
        , VcoilValue = 0xf0007ae
        , ADTE_PKTS_RESPECTIVE = 0xf0007af
        , PTIA = 0xf0007b0
        , ADTI_PKTS_RESPECTIVE = 0xf0007b1
        , PROPI_PKTS_RESPECTIVE = 0xf0007b2
        , ICN_CFG_DI_PACKET_4E = 0xb7
        , ADEPT_4PP_4E = 0xf0007b4
        , RES_IDENT = 0xf0007b5
        , FODetectionFailure = 0xf0007b6
        , ADT_4M_1 = 0xf0007b7
        , ICN_CFG_DI_PACKET_4O = 0xba
        , PP_PTX_CPX_MISC_GET_REQ = 0xf00043e
        , ADEPT_4PP_4O = 0xf0007b9
        , RES_DATA_SHORT_RX = 0xf0007bb
        , ADT0_PING_COIL_DEACTIVE = 0xf0007bd
        , ADT_ILLEGAL_WPID_LO = 0xf0007bf
        , ADT_ILLEGAL_ADT_CONFIG = 0xf0007c0
        , Proprietary1even = 0xf00074d
        , I_PTx_CPx = 0xf0007c1
        , Ack_PTx_CPx = 0xf0007c2
        , PTx = 0xf0007c3
        , T_ADT_T_e = 0xf0007c4
        , MT_SUP_PE_PTX_CPX_CFG_S03 = 0xf0007c6
        , MT_SUP_PS_S04 = 0xf0007c7
        , MT_802 = 0xf0007c8
        , Ping_CE = 0xf000758
        , Restrict = 0xf0007c9
        , FALL_VOLTAGE_BELOW_LOWER_THRESHOLD = 0xf0007ca
        , WPID_SET_BRIDGE_HALF = 0xf000602
        , QUIET = 0xf000761
        , REQUEST = msg_type_request
        , A13_OutOfRange_PowerTransmissionDisablingCompatibilityIndicator = 0xf0007cb
        , COIL_A_VOLTAGE = 0xf0007cc
        , QIA_START_OF_DETECT = 0xf0007cd
        , WPCC_COIL = 0xf0007ce
        , CoilCurrentZero = 0xf0007cf
        , PRU_PROP_TYPE129 = 0xf0007d0
        , CONTROL_ERROR_PACKET2 = 0xf0007d1
        , SIGNAL_STRENGTH_1 = 0xf0007d2
        , TEMPORARY_REJECT_PACKET113 = 0xf0007d3
        , CFPCXR = 0xf000636
        , EXTENDED_PAYLOAD_TECH1_2 = 0xf0007d4
        , PROPRIETARY_TYPE_7 = 0xf000748
        , REPORT_POWER_8 = 0xf0007d5
        , IL_MSGS = 0xf0007d7
        , STAT_MET_P1 = 0xf0007d8
        , MOB = 0xf0007da
        , DEACTIVATE = 0xf0007db
        , UA_REM = 0xf0007dc
        , TriggerADTsignalpackettype2o = 0x9f
        , Beacon_Message = 0xf0007de
        , NotifyMsg_CoilA_Power_Loss = 0xf0007df
        , Padding_message = 0xf0007e1
        , TriggerADTsignalpackettype3e = 0xa2
        , TriggerADTsignalPackettype3o = 0xa1
        , COMPLIANCE_QI2PS_CONFIGURATION_EXTENDED = 0xf0007e4
        , COMPLIANCE_QI2PS_CONFIGURATION = 0xf0007e5
        , COMPLIANCE_QI2PS_DESPECIFIC_LEGACY = 0xf0007e6
        , COMPLIANCE_QI2PS_DESPECIFIC = 0xf0007e7
        , COIL_DETACHED_STATUS_RESP = 0xf0007e8
        , ICN_DLI_DETACH_PROP4 = 0xbb
        , POLLING = 0xf0007e9
        , QIdelaymsg = 0xf0007be
        , PTU_COIL_VOLTAGE_ON = 0xf0007ea
        , ANT_Data_Transfer_CFG = 0xa5
        , _20_byte_SADT_for_Energy_collection_window = 0xf0004a0
        , RenegotiationComplete = Reneg_Complete
        , ANT_Data_Transfer_CFG_type2 = 0xa8
        , EXTENDED_IDENTIFICATION_CFG = 0xf0007ed
        , CPQ = 0xf0007ee
        , IDN = 0xf0007ef
        , mNONE = 0xf0007f0
        , mEXTENDED_Y1 = 0xf0007f2
        , mEXTENDED_Y2 = 0xf0007f3
        , ErrEvent = 0xf000753
        , SPPINGFRAME = 0xf000751
        , sCMD_RPR = 0xf0007f4
        , sNACK_RPR = 0xf0007f5
        , NotSupported = 0xf0007f8
        , POWER_CURTAILMENT_REQUEST = 0xf0007fa
        , GUARANTEED_POWER = 0xf0007fc
        , PT_NEG_OVER = 0xf0007fe
        , baserp_8 = 0xf0007ff
        , SRQ_PING_RPR = 0xf000800
        , CLR_EN = 0xf000801
        , SRQ_ACK_CON_RSP = 0xf000802
        , SRQ_PROP_DATA = 0xf000803
        , MSG_SRQ_PROP_DATA_PACKET = SRQ_PROP_DATA
        , InvalidCRCPacket = 0xf000804
        , ReceivedPowerReport = 0xf000805
        , NRPP = 0xf000806
        , TxFSKDone = 0xf000478
        , STOPPP = 0xf000807
        , NINITPP = 0xf000808
        , Unresolved = 0xf000809
        , A_UUID_type = 0x83
        , WPID_x = 0xf00078a
        , rpr = 0xf00080b
        , mCTL = 0xf0007f6
        , FixedIDParameter = 0xf0007f7
        , Rpr = rpr
        , RPR = rpr
        , WPIDlo = 0xf00080c
        , AcknowledgeRenegotiation = 0xf0007fd
        , POWER_CURTAILMENT_BROADCAST = 0xf0007fb
        , DYNADOPF_Mask = 0xf000380
        , SSTATUSLO = 0xf00080d
        , CONFIGURATION_DATA = 0xf00080f
        , COIL_POWER_PTC_CAPABILITIES = 0xf000810
        , CSRP = 0xf000811
        , PT2PR_MSG_SRQ = 0xf000812
        , PT2PR_MSG_GRQ = 0xf000813
        , SRQ_rp = 0xf000814
        , mCFG = 0xf0007f1
        , SRQ_Cpeak_Ack = 0xf000816
        , SRQ_data_acknack = 0xf000818
        , SRQ_GP_Pkt = SRQ_gp
        , SRQ_GP_Packet = SRQ_gp
        , SRQ_GP = SRQ_gp
        , BSUT = 0xf000684
        , MSG_SRQ_FSK = SRQ_FSK
        , PropDefinedPkt = 0xf00068e
        , PowerTerminate = 0xf00081c
        , coilvtgsw = 0xf00081d
        , CTRL_UNKNOWN_0xAAEF = 0xf00124a
        , QiPMU_Packet = 0xf00081e
        , PkA = 0xf00081f
        , Gen_Purp = 0xf000820
        , CFG_PckComm = 0xf000821
        , Data_Read = 0xf0004db
        , COILVTG = 0xf000822
        , VID_Pkt = 0xf000823
        , PTx_ADT_1o_data_pkt = 0xf000824
        , Results = 0xf000825
        , PTx_SRQ_gp_pkt = 0xf000826
        , QI_CONFIGURABLE = 0xf000828
        , ReceivedPowerOrSlowPingPhyInterfaceIndReceived = 0xf000319
        , QI_END_OF_STATUS = 0xf00082a
        , ADDITIONAL_TESTCASES = 0xf00082b
        , PTx_ADT_2e_data_pkt = 0xf00082c
        , Power_Removal = 0xf00082d
        , PowerRemoval = Power_Removal
        , Coil_Voltage_Removal = 0xf00082e
        , BSUT_ID = 0xf000830
        , CoilVoltage = 0xf000831
        , COIL_VOLTAGE = CoilVoltage
        , Coil_Voltage = CoilVoltage
        , PWR_CTRL_81 = 0xf000832
        , QIPowerControlHoldoff = 0xf0006e1
        , CFG_32 = 0xf000833
        , ILL_pkt_7o = 0xf000834
        , CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_3_0x3E = 0x4f
        , MP2A_LARGE_ASYNC = 0xf000836
        , CPX_T_DATA_OPERATING_SPACE_FREQ_3D = 0xf000837
        , BrivatraDecodedMsgs_id = 0xf000784
        , CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_2_0x27 = 0x52
        , QI_VAL_SPECIFIC_REQUEST_P = 0xf000839
        , FurtherIdentification = 0xf001440
        , DPKT_PING_FREQ = 0xf00045c
        , Illegal_Data_Pkt_d38_all_0_mppRD1_3 = 0xf000416
        , QI_VAL_SPECIFIC_REQUEST_GP = 0xf00083a
        , DigestsSrvcSpcfcMode11 = 0xf000dcf
        , QI_VAL_SRQ_RESP_ACK_ACTION_TERMINATE = 0xf00083b
        , QI_VAL_SRQ_RESP_RESPONSE_TERM_NO_SERVICE = 0xf00083c
        , NEACK = 0xf001150
        , Any_Fsk_Packet = 0xf0012f9
        , QI_VAL_RESPONSE_TERMINATE_NCS = 0xf00083e
        , mEXTENDED_Y5 = 0xf00083f
        , sACK_RPR = 0xf000840
        , sEOT = 0xf000841
        , SRP = 0xf000842
        , ConfigurationAcknowledgement = Config_Phase_Acknowledgement
        , SRPunsupported = 0xf000843
        , SRPxERR = 0xf000844
        , MPP_RECFG = 0xf0013dc
        , SRPvERR = 0xf000845
        , RenegotiationInProcessAckAttach3_64 = 0xf000847
        , NAK3_64 = 0xf000848
        , PROT_MSG_SIMPLE_GET_RESP = 0xf000437
        , SpecificNotSup = 0xf000849
        , NotSupp = 0xf00084a
        , Extended_Capabilities = ExtendedCapabilities
        , QI_VAL_CFG_EXT_POWER_TXCAP = 0xf00084c
        , ASSEMBLED_FWM = 0xf00084d
        , AT_CX_BYTE_COLLECTION = 0xf00084e
        , DTC = 0xf000850
        , Spec_Req_fsk = 0xf000851
        , CFG_ep = 0xf000852
        , CFG__ep = CFG_ep
        , MSG_PROP_END_POWER_TX = 0xf0010d0
        , CFG_WAK_Authenticated = 0xf000853
        , CFG_rr = 0xf000854
        , CFG_WAK_Not_Authenticated = 0xf000856
        , AIAG_Command = 0xf000857
        , ADCTYPE = 0xf000e73
        , Resolver_Specific = 0xf000858
        , Acknowledgement = 0xf000859
        , NoResponse = 0xf00085a
        , ResponseTimeout = 0xf00085b
        , InvalidResponse = 0xf00085c
        , invalid_response = InvalidResponse
        , MT_804 = 0xf0007c5
        , CFG_EP = CFG_ep
        , SRQ_PROPRIETARY = 0xf00085d
        , GENERAL_SEC_A2_motion_detected = 0xf000855
        , PARAMETER_FOR_CURRENT_SET = 0xf00085e
        , ACK_SUCCESS_EXTENDED_STATUS_VOLATILE_MEMORY_WRITTEN = 0xf00085f
        , NACK_NONSPECIFIC_NOT_ALLOWED = 0xf000860
        , NACK_NONSPECIFIC_MEMORY_FAILURE = 0xf000861
        , NACK_EXTENDED_STATUS_VOLATILE_MEMORY_WRITTEN = 0xf000862
        , COIL_CHANGED_FOLLOWOPERATE = 0xf000865
        , FXPWR_mode_20Bytes = 0xf000fa2
        , EPP_RP = 0xf000a86
        , MT_DSR_WPT_PING_RESTART_Y_7_ND_0 = 0xf00127c
        , dt_p2h_srq = 0xf000f96
        , NO_RSP = 0xf000867
        , GetPrxChrgStatus = 0xf0013ec
        , SRQ_DATA = 0xf000868
        , Negotiation_8_2_Carry_PT = 0xf000f84
        , SrqData = SRQ_DATA
        , PROP_DATA = 0xf000869
        , TPT_SRQ_PROP_DATA = 0xf00086a
        , PRMNC = 0xf000f76
        , TPT_PwrRmvl_EstablishmentAbort = 0xf00086d
        , ADT_RP6 = 0xf00130c
        , SRQFSK = 0xf00114f
        , TPT_Link_EstablishmentFailure = 0xf00086f
        , TPT_FOD_DATA = 0xf000870
        , Proprietary_1o = 0xf000871
        , Proprietary_2e = 0xf000872
        , Proprietary2e = Proprietary_2e
        , ProprietaryPacket2e = Proprietary_2e
        , PRx_Cfg_Response_23 = 0xf000873
        , PRx_DataDLSS2o = 0xf000874
        , PRx_R2o_NAK_27 = 0xf000876
        , PRx_R2o_ACK_26 = 0xf000877
        , VoltageAssertion = 0xf001041
        , PTx_ResponseRequest = 0xf000878
        , SendRequestData = 0xf00135b
        , TXProprietaryHeader = 0xf00087a
        , RX_CONFIGURATION = RXCfg
        , RxConfig = RXCfg
        , RXAcknowledgement = 0xf00087c
        , DIE_SRQ_05 = 0xf001357
        , BusyHeader = 0xf00087d
        , eopHeader = 0xf00087f
        , TXProprietaryHeader1 = 0xf000880
        , Prop_0x68 = 0xf000882
        , RECEIVED_RECTIFIEDPOWER = 0xf000e88
        , PowerIn = 0xf000ae5
        , NAK_Invalid_Msg_Type = 0xf000884
        , DAT_0xAF = 0xf000f51
        , PROP_0x78 = 0xf000886
        , Negotiation_View = 0xf000e9f
        , Prop_0x78 = PROP_0x78
        , Proprietary_Data_32_SupplierID = 0xf000887
        , ProprietaryPacket2d = 0xf00147b
        , Capabilities_poll_Action_ep_81 = 0xf000888
        , UnSupported_Data_Negative_Ack_AF = 0xf000889
        , DigitalPingFull = 0xf001235
        , Proprietary_Data_Acknowledgement_E1 = 0xf00088a
        , Event_Notification_Response_61 = 0xf00088c
        , FOD_DataCollected = 0xf0010c5
        , QI_DATA = 0xf000e3a
        , Capabilities_poll_Action_ep_Ecosystem_0x20 = 0xf00088d
        , CFG_Ext1 = 0xf00088e
        , Nack_NoResp = 0xf00088f
        , Nack_LT4ms = 0xf000890
        , Nack_GT4ms = 0xf000891
        , Nack_5msto1s = 0xf000892
        , FullMatch = 0xf000893
        , MSG_RP_4_64561 = 0xf000895
        , DownMessageAck = 0xf0008e9
        , QIFW_MSG_ASSERT_FIELD_DET_PING = 0xf000899
        , ADT_Mode4_Req = 0xf0014ac
        , QIMSG_POL_SIGNAL_END = 0xf00089b
        , UTP = 0xf00089c
        , CommandExt = 0xf00089d
        , NegotiationStart = 0xf0012ea
        , POWERPROFILE = 0xf0008ec
        , ADC_authenticationdata = 0xf00089e
        , ADC_authenticationcontrol = 0xf00089f
        , Status = 0xf0008a0
        , T_PING_FRAME_MSG = 0xf0008a2
        , PRU_DAC_SET_CNTR_REQ = 0xf0012dc
        , T_OR_MSG_Config = 0xf0008a4
        , AttnCloak = 0xf0012d0
        , T_PING_MSG = 0xf0008a5
        , ADT1o_2e = 0xf0008a7
        , ADT2e_2e = 0xf0008a8
        , _3_ = 0xf0008aa
        , _0x36_ = 0xf0008ab
        , ADT4eResponse = 0xf0008ad
        , QI_EVT = 0xf0008ae
        , Msg_Ack_03 = 0xf0008af
        , QI_POWR_Entry = 0xf0008b1
        , AckReceived = 0xf0008b3
        , ReceivedPowerDataPacket_MPP = 0xf0008b6
        , NoResponsePacket_ACK_NAK = 0xf0008b7
        , FWAssertMsg = 0xf000de3
        , RefPingReq_AE = 0xf0008ba
        , RefPingRes = 0xf0008bb
        , SSPP = 0xf0008bc
        , CCIDPCI = 0xf00118a
        , qIEndPowerTransfer_03 = 0xf000c28
        , RP_Validation = 0xf0012fe
        , ResponsePattern = 0xf0010c0
        , ReceivedPwrState = 0xf0008bf
        , TypedepPacket = 0xf0008c0
        , RP_0 = 0xf0008c1
        , KeyInformationOperatingPoint = 0xf001389
        , RP0 = RP_0
        , Miscellaneous = 0xf00138e
        , MSG_RP_0 = RP_0
        , RP_TYPE_0 = RP_0
        , M_Auth_Assertion = 0xf0012b5
        , NEGOTIATED_FSK_INFO_2 = 0xf00141b
        , DPINGRESPONSE = 0xf000ade
        , ExtendedWindowparameters = 0xf0011c9
        , PTxMatedQResultResponse = 0xf000d58
        , RP0_packet = RP_0
        , ADT_2O_OLD_MSG = 0x93
        , DataReq = 0xf000c46
        , SetParameter_0 = 0xf0008c3
        , ChargeStatus_3 = 0xf0008c4
        , SetParameter_1 = 0xf0008c6
        , kAppPropDevData = 0xf0008c7
        , CoilVoltageMeasurement = 0xf000efa
        , QI_MSG_PROP_DATA = 0xf000ee8
        , kApp_Prop_Respons = 0xf0008c9
        , kFODDetectMsg = 0xf0008ca
        , ReceiverAuth = 0xf0008cc
        , TransmitterAuth = 0xf0008cd
        , EPP_PTCx_ADT_5 = 0xf0008ce
        , EPP_PTCx_ADT_4 = 0xf0008d0
        , Cfgstat = 0xf00114c
        , Default = 0xf0012e4
        , GetCertificateResp = 0xf0010aa
        , EPP_PTRx_ADT_3 = 0xf0008d3
        , EPP_PTCx_ADT_2 = 0xf0008d4
        , EPP_PTCx_ADT_1 = 0xf0008d6
        , EPP_PTRx_ADT_1 = 0xf0008d7
        , PER_TRx_ADT = 0xf0008d9
        , PTRx_ADT = 0xf0008db
        , One_byte_command_64561 = 0xf00108e
        , PT2TR_ACK = 0xf0008dc
        , ADT_Even_6 = 0xf00109a
        , EPP_PTRx_ADT_0 = 0xf0008dd
        , ADC_END = 0xf0008de
        , ADC_Authentication_ALERT = 0xf0008e1
        , _191_12 = 0xf0008e2
        , Goodbye = 0xf0008e3
        , SRQ_UEVENT = 0xf0008e4
        , CommandComplete = 0xf0008e5
        , ADC_Rst_Ack = 0xf0008e6
        , VEND_SPEC_MSG_xFF4F = 0xf001455
        , LP_RECTIFIERVOLTAGE_ROCTEST = 0xf000bb5
        , ADC_Prop_Ack = 0xf0008e7
        , DownMessageNackInvalid = 0xf0008e8
        , ADC_RESERVED = 0xf0008eb
        , Q_NEGOTIATION_TIMEOUT = 0xf000f70
        , SS_PwrDwn = 0xf0009cc
        , M_ccp = 0xf000cf9
        , COMMID = 0xf0008ed
        , FC_ACK = 0xf0008f0
        , Next_ping_Response = 0xf0012f7
        , AC_MISSING = 0xf0008f1
        , DISCOVERY_RSP = 0xf000a0b
        , ADT_Mode6_Error_Rpt = 0xf0014b0
        , LD_ACK = 0xf0008f2
        , ATR = 0xf0008f4
        , DPPatPck = 0xf001291
        , Prw_12 = 0xf000f60
        , PTX_NEGO = 0xf00128f
        , PING_DET = 0xf00125b
        , NAK_Unrecognized_Msg = 0xf0008f5
        , NAK_Unexpected_Msg = 0xf0008f6
        , AMD_2h = 0xf0008f7
        , NAK1 = 0xf0008f8
        , MSG_ID_SAR_FSK_ATN = 0xf000bc7
        , PROPRIETARY_78 = 0xf00104b
        , BC1 = 0xf0008f9
        , MsgPTx_Termination = 0xf000df5
        , PP_ADTO = 0xf0008fc
        , RLQ = 0xf0008ff
        , RLQ_STR = 0xf000900
        , RLQ_STRNG = 0xf000902
        , MT_FREE_P_STR_76 = 0xdc
        , MT_FREE_PB = 0xf000904
        , FSK_O_REJECT = 0xf000906
        , FSK_D_REJECT = 0xf000907
        , FSK_D_13 = 0xf000909
        , Removal_Of_Power_Signal = 0xf001059
        , MT_COMM_CERT = 0xf00090a
        , MT_FREE_P_DC_77 = 0xdd
        , PROP_1n = 0xf00090c
        , Pwr_Tr = 0xf0012f0
        , RPROP = 0xf00090d
        , PowerTransmitterDataPacket_GP = 0xf000b0f
        , RP_RESP = 0xf00090e
        , PROP_0x28 = 0xc
        , CHARACTERISTIC_INFORMATION = 0xf000912
        , COILDET_PROP_0x68 = 0xf000913
        , ATN_RESPONSE_PRC_ERR = 0xf0004fa
        , PROPRIETARY_68 = 0xf00104a
        , PROP_PROT_RESP_TYPE2 = 0xf000915
        , PROP_PROT_RESP_TYPE4 = 0xf000916
        , PROP_PROT_RESP_TYPE1 = 0xf000917
        , LDR_FROM_PRU = 0xf000ed6
        , COMMAND_PACKET_0x84 = 0xf000919
        , PTX_CPX = 0xf001039
        , REQUEST_PACKET_0x3f = 0xf00091a
        , COMMAND_PACKET_0xA4 = 0xf00091b
        , PP_SELECT_POWER_CLASS = 0xf00112c
        , Proprietary_C4_0_Respons = 0xf00091d
        , MT_COMM_FSK_ANA_PING_ID_0_ND = 0xf001283
        , Prop_C4_1 = 0xf00091e
        , MSG_PWR_REMOVED = PowerRemoved
        , EHHO_Start = 0xf000921
        , PROP_40 = 0xf0009da
        , DPTDataPacket_ADT_SET0_Last = 0xf000926
        , MT_DSR_WPT_CONVERTER_SETTING_Y_15_PROP_LOOP3k = 0xf001287
        , DPTDataPacket_ADT_SET0_Chunked = 0xf000928
        , DPTDataPacket_ADT_SET1 = 0xf000929
        , DPTDataPacket_ADT_SET1_Last = 0xf00092a
        , DPTDataPacket_ADT_SET1_Chunked = 0xf00092c
        , DPTDataPacket_ADT_SET2 = 0xf00092d
        , DPTDataPacket_ADT_SET2_Last = 0xf00092e
        , DPTDataPacket_ADT_SET2_Last_Chunked = 0xf00092f
        , XCE_CAL = 0xf000d34
        , DPTDataPacket_ADT_SET2_Chunked = 0xf000930
        , Proprietary_C4_1_Response = 0xf00091c
        , Rx_Idle = 0xf000ef2
        , Connection_Layer___Identification_Response__mV_3_ = 0xf000933
        , Any = 0xf000934
        , MSG_ANY = Any
        , MSG_COMMUNICATION_START = 0xf000935
        , ADT1_ANALOG_DATA_TABLE = 0xf000936
        , ADT1_IDT_ANALOG_DATA_TABLE = 0xf000937
        , ADT2_ANALOG_DATA_TABLE = 0xf000938
        , ADT2_IDT_ANALOG_DATA_TABLE = 0xf000939
        , EHHO_2 = 0xf000924
        , SIG_STR_23 = 0xf001348
        , ADT3_ANALOG_DATA_TABLE = 0xf00093a
        , PSTHLL_StatusFactorPacket = 0xf001368
        , ADT3_IDT_ANALOG_DATA_TABLE = 0xf00093b
        , USER_DEF_IDR_14 = 0xf000a61
        , ADT4_ANALOG_DATA_TABLE = 0xf00093c
        , ADT4_IDT_ANALOG_DATA_TABLE = 0xf00093d
        , ADT5_ANALOG_DATA_TABLE = 0xf00093e
        , RSP = 0xf000dbf
        , EPP_GET_DIGESTS = 0xf000a5a
        , ADT5_IDT_ANALOG_DATA_TABLE = 0xf00093f
        , ADT6_ANALOG_DATA_TABLE = 0xf000940
        , RP32 = 0xf00134e
        , ADT7_ANALOG_DATA_TABLE = 0xf000942
        , ADT7_IDT_ANALOG_DATA_TABLE = 0xf000943
        , FSK_DATA_PACKET = 0xf000945
        , FSK_DATA = FSK_DATA_PACKET
        , NOTDEF = 0xf000946
        , EndPwrTrsfSlot = 0xf000dd3
        , Temperature_Info = 0xf000d93
        , Other = 0xf000947
        , PRx_R2o_RTR_28 = 0xf000875
        , CHR = 0xf000949
        , QUERY = Query
        , EOP = 0xf00094b
        , All = 0xf00094c
        , msg_type_stream_data = 0xf000d9b
        , ALL = All
        , AllMsg = All
        , AllMsgType = All
        , POWER_TX_OFF = 0xf00094d
        , FW_VERIFY_OP_MODE = 0xf000952
        , QualA = 0xf001431
        , qi_msg_SRQ_FSK = 0xf000953
        , RPId = 0xf000955
        , SRQOrFSKId = 0xf000956
        , opt226 = 0xf00104f
        , NEGOCOId = 0xf000957
        , PowerTrasContractEstablished = 0xf000958
        , ACKId = 0xf000959
        , ADT_ACK = 0xf000b3f
        , PostPwrTransferPhaseRes = 0xf000f87
        , Acknowledgment = 0xf00105a
        , New_Config_Supported = 0xf000f7c
        , AckReceivedFromRx = 0xf0008b2
        , EPT_ACK_WAIT_LONG = 0xf000da0
        , ackId = ACKId
        , EndPowerTransferConfiguration = 0xf000b5e
        , PPM_CE = 0xf001038
        , DataPackets = 0xf00095c
        , Tnak02 = 0xf00095e
        , Trcv02 = 0xf00095f
        , BeaconPackets = 0xf000960
        , IDReq_BSUT_id_header = 0xf000e0d
        , SRQ_FSK_DATA_PACKET = 0xf000961
        , APP_CE_OP3 = 0xf000ff3
        , NegotiationResponse = NEGO_RESPONSE_PACKET
        , NEG_RESPONSE = NEGO_RESPONSE_PACKET
        , PRMaxRtn = 0xf0003be
        , ACK_ATN_DATA_PACKET = 0xf000963
        , ACK_DATA_PACKET = 0xf000964
        , MPP_Spec_ReservedFA = 0xf000bfd
        , S_ADT_4 = 0xf000bf9
        , Sys_ModeTransit_PowTrans_NBBPP = 0xf0013ba
        , FAPP_CMD = 0xf000a45
        , NAK_RESPONSE_PACKET = 0xf000965
        , BPP_lr = 0xf001157
        , CED2 = 0xf000bef
        , Power_Detach = 0xf000d39
        , DurningPowerTransfer = 0xf000c54
        , CPF = 0xf000d7f
        , QUERY_ID = 0xf000a6d
        , EN_NAK = 0xf000968
        , BSUT_DATA_PKT = 0xf000969
        , WrongEPT_EPTrstZeroReason = 0xf000c2c
        , AdcAppliedSignalMeasurement = 0xf000a6f
        , SSTResponse = 0xf0008ac
        , BASEPWRMODE = 0xf00096b
        , PWT = 0xf0010cf
        , RX_EPT = 0x89
        , RX_ID_PACKET = 0xf00096d
        , CPLastTxPing = 0xf000432
        , TX_TEXT = 0xf00096f
        , EPT_PACKET_PTX = 0xf000971
        , READ_STATUS_PTX = 0xf000973
        , BSC_HOST_CANCEL_CMD = 0xf000974
        , Assert_tCE = 0xf0004e4
        , Ready_For_Power_Transfer = 0xf000975
        , LDC = 0xf000976
        , Negotiate_NAK_Request = 0xf000a3d
        , START_WPC_PROT = 0xf000979
        , PowerTransferMode = 0xf00097b
        , xcvideal = 0xf000c91
        , OD = 0xf00097e
        , CCD = 0xf00097f
        , P134 = 0xf0008bd
        , NAK_Invalid_Msg_Content = 0xf000885
        , END_OF_DATA_TRANSACTION = 0xf000980
        , BsutDetach = 0xf000981
        , ILLhi = 0xf000982
        , MCD = 0xf000983
        , ILLlo = 0xf000984
        , ILLEGAL_PTx_TO_PTx_ID = 0x6f
        , BUSY = 0xf000f77
        , T_TERMINATE = 0xf000986
        , ReplyPosAck = 0xf000f67
        , Terminationpkt = 0xf000987
        , ILLEGAL_PTx_TO_PTx_XID = 0x70
        , _QUERY_TYPE_EPP = 0xf0010e7
        , Coil_Voltage_Droop = 0xf000989
        , msgIllegal_6B = 0xf00098a
        , msgtReadingLInkAccessControlConfigure = 0xf00098b
        , Cfg_ExtExtPacket = 0x72
        , Cfg_ControlError = 0xf00098e
        , Ext_ExtPacket = 0xf00098f
        , Comm_Ping = 0xf000991
        , PingFrame = 0xf000b45
        , PTx_Asserted_COILPWR_Capability = 0xf000b71
        , msgRp_127D = 0xf000992
        , Illegal_54H = 0x74
        , RX_STATUS = Rx_Status
        , CE_03H = 0xf000994
        , SADT_RESPONSE = 0xf001231
        , MSG_01H = 0xf000995
        , CFG_51H = 0xf000996
        , VarMgr_Pkt_CC_DHP = 0xf001199
        , Illegal_55H = 0x73
        , SRQ_R2 = 0xf000d6b
        , End_Power_Transfer_0x6a = 0xf000999
        , VoltageReading = 0xf00099a
        , BPP_Packet = 0xf00099b
        , WhdrVIiloutMsg = 0xf00103e
        , BPP = BPP_Packet
        , ADT_Packet_control_point_6o = 0xf00099c
        , PROP_0x19 = 0xf00099d
        , PROP_0x38 = 0xe
        , P0x48 = 0xf0009a0
        , P0x58 = 0xf0009a1
        , Alt_Rep = 0xf0009a2
        , BSUT_Modulation_Band_Characteristics_Response_Message_fe = 0xf000b2d
        , Alt_Rep_Ack_GrQiStrp = 0xf0009a3
        , EndNegotitation = 0xf0009a4
        , RecPkts = 0xf0009a5
        , SendPkts = 0xf0009a7
        , SSP = 0xf0009a9
        , AuthenticationMsg = Authentication
        , PACKET = 0xf000ee1
        , PKT_TYPE_AUTHENTICATION = Authentication
        , DIEGEST = 0xf0009ab
        , USER_DEF_IDR_44 = 0xf000a67
        , Get_Certificate = 0xf0009ad
        , Get_Challenge_Auth = 0xf0009ae
        , Proprietary_Authentication_Response = 0xf0009af
        , Get_Proprietary_Authentication_Response = 0xf0009b0
        , Get_Challenge = 0xf0009b2
        , Proprietary_Authentication_Init = 0xf0009b3
        , PTX = 0xf0009d5
        , Digests_PeriodicXID_Wireless_Power_Transfer_2 = 0xf0010f4
        , TPT_Request = 0xf001269
        , Get_Proprietary_Authentication_Init = 0xf0009b4
        , PTx_Assertion_Voltage = 0xf000b72
        , Get_Authentication_Error = 0xf0009b6
        , Ping_short = 0xf0009b7
        , NUL = 0xf000dd4
        , Digest = 0xf0009b8
        , C_flow_Short = 0xf0009bb
        , Power_Transfer_short = 0xf0009bc
        , NeDataMppNegCommon = 0xf000bd5
        , Request_Authentication = 0xf00109e
        , Power_Transfer_longest = 0xf0009bf
        , Power_Transfer_longest_short = 0xf0009c0
        , Rx_Status = 0xf0009c1
        , Rx_Status_short = 0xf0009c2
        , eCommiOP = 0xf0009c3
        , AdditionalControlRequestinBPP = 0xf0009c6
        , ACK_42_201 = 0xf0009c7
        , NAK_01 = 0xf0009c8
        , NAK_00 = 0xf0009c9
        , NAK_02 = 0xf0009ca
        , AbortSequence = 0xf000ed1
        , NFC_EPP_REQUEST = 0xf0009d0
        , MSG_IDT_Req = 0xf0009d2
        , CLOAK_INTERRUPT_OFF = 0xf0014dd
        , GenericRequest = 0xf0009ce
        , NoTrigger = 0xf000a02
        , QMESSAGE7 = 0xf0009cf
        , NotAcknowledge = Not_Acknowledge_packet
        , COIL_STATUS_3 = 0xf0009d4
        , FODStatPkt = 0xf000e6a
        , PROTECTION_EVENT = 0xf000a11
        , PCT = 0xf0009d6
        , PNG = 0xf0009d8
        , MPP_RP0 = 0xf0009d9
        , SIA = 0xf0009db
        , PROP_41 = 0xf0009dc
        , PROP_56 = 0xf0009dd
        , ControlMsg_20Bytes = 0xf000fa0
        , Resonant_Freq_Phase_RP0 = 0xf0009de
        , UserDefined_4 = 0xf0009df
        , RP_3_CE = 0xf000b28
        , Voltmatch_Started = 0xf000b60
        , Beacon = 0xf0009e0
        , UserDefined_6 = 0xf0009e2
        , PRU_Product_Data = 0xf0009e3
        , CCD_GP = 0xf0009e4
        , AckOD = 0xf000fca
        , SPP = 0xf0009e5
        , SPP_Pkt = SPP
        , IDp = 0xf0009e6
        , CommunicationsPhase = 0xf0009e7
        , Communications = CommunicationsPhase
        , COMMUNICATION_MODULATION_RESPONSE = 0xf0009e8
        , SPECIFIC_REQUEST_SPECIFIC_RESPONSE = 0xf0009e9
        , e_e = 0xf000f1e
        , SEND_CONFIGURATION_MESSAGE = 0xf0009ea
        , _1_0_start_up_valid = 0xf0009eb
        , _1_2_identification_rpr = 0xf0009ec
        , msg_S16_BaseExtendedIdentificationQuitAck = 0xf000f9e
        , _1_3_configuration = 0xf0009ed
        , SSP_Msg_Others_Packet_Stream = 0xf0009ee
        , Nego_Complete = Negotiation_Complete_Packet
        , SRQ_control_variable_change = 0xf0009f0
        , ID_Info_Packet_S2P = 0xf0009f1
        , FSK_parameter_support_data_packet = 0xf0009f2
        , QiSpecificDataPacket = 0xf000ef5
        , Digital = 0xf0009f4
        , CONN_TEMPERATURE = 0xf0009f5
        , COMPLIANCE_DATA_TEKSCOPE = 0xf0009f6
        , RP_ACK = 0xf0009f7
        , COMPLIANCE_DATA_TVERTER = 0xf0009f8
        , SpecificRequirement = 0xf0009fb
        , RP1 = 0xf0009fc
        , RP_1 = RP1
        , CCOM = 0xf000a00
        , Switch_to_Digital_Ping = 0xf00101c
        , MSG_RP1b = 0xf0009fd
        , MSG_RPE = 0xf0009fe
        , COMM_DECODED = 0xf0009ff
        , LitePing = 0xf000a03
        , QI_GETMSG = 0xf000595
        , Data_Packet_FSKTransmit_Window_In_Send = 0xf000a05
        , CRq = 0xf000a06
        , CRR = 0xf000a07
        , e_19 = 0xf000f1f
        , RenewPowerPTX = 0xf000ce1
        , NoChange = 0xf000a08
        , SReq = 0xf000a09
        , ERROR_RSP = 0xf000a0a
        , CONFIG_RSP = 0xf000a0c
        , SpecificRequestDataPacketfromIUToverBTLEso_ID32 = 0xf000de2
        , PHY_CONFIG = 0xf000a0d
        , ProprietaryMsg_ReverseDir = 0xf000a0e
        , SysInfo_XcAP_Catalog = 0xf000a0f
        , GeneralRequestData = 0xf000a10
        , MsgType_Data_NAK_PCH = 0xf000a22
        , pTxExtendedCapabilities = 0xf000a12
        , POLFODDetectionStatus = 0xf0009c5
        , DACK = 0xf000a14
        , Sequence = 0xf000a15
        , SRQ_data_sc = 0xf000a16
        , PropCMD_22 = 0xf0010d6
        , NAKReceived = 0xf001372
        , SRQ_data_rep = 0xf000a17
        , SRQ_data_fsk = 0xf000a18
        , EXT_CAP = 0xf0011ca
        , msgCapabilityResponse = CapabilityResponse
        , kSRQ_General_Packet = 0xf000a1a
        , kGPCmd_Test_LowPower = 0xf000a1b
        , kGPCmd_Test_Replay = 0xf000a1c
        , CommMngrExtPkt1 = 0xf0011c4
        , kGPCmd_Test_Ping = 0xf000a1d
        , kGPCmd_Test_FSK = 0xf000a1e
        , RPP_4_7_4 = 0xf000a1f
        , comUnknownMsg = 0xf000d4e
        , qHBPE2 = 0xf000d47
        , CurrentMsgType = 0xf000a20
        , CurrentPhase_MsgType = CurrentMsgType
        , GENERAL_PC = 0xf00094e
        , Power_Control_Error = 0xd7
        , MPP_Response_ACK_Handshake_Pattern = 0xf000b7d
        , MsgType_Data_NAK_CH = 0xf000a24
        , MsgType_Data_ACK_CH = 0xf000a25
        , Rpa = 0xf0009f9
        , CR = CR_MSG
        , MsgType_Data_ACK_PCH = 0xf000a26
        , ACKD = 0xf000a27
        , Out_SRQpacket = 0xf000a28
        , In_Ack = 0xf000a29
        , Data_PTT = 0xf001214
        , In_AkhPrime = 0xf000a2c
        , In_Nak = 0xf000a2d
        , In_Mps = 0xf000a2e
        , ReqControlInfo = 0xf000a2f
        , ReqData = 0xf000a30
        , REQUEST_DATA = ReqData
        , AccessCtrl = 0xf000a31
        , COMMOUT = 0xf000a32
        , COMMINPROP_ACK = 0xf000a33
        , Ex1_XId_Pkt = 0xf0012ed
        , IDH = 0xf000a87
        , COMMIN = 0xf000a34
        , DATAOUT = 0xf000a35
        , PowerTransferContract_xFF09 = 0xf0013c8
        , MSG_CFG_EXECUTION_PACKET = 0xf000863
        , Poll_Request = 0xf000a36
        , Power_Signal = POWER_SIGNAL
        , GET_UUID = 0xf000c47
        , IMPROVED_POWER_TRANSFER = 0xf000d27
        , CHALLENGE_AUTH_Request = 0xf000a4c
        , PING__REQUEST = 0xf000a38
        , ERROR_Response = 0xf000a50
        , Fixed_PackegeType = 0xf000e00
        , MSG_FSK_RESPONSE_PATTERN = 0xf000a39
        , MSGTYPE_CE = 0xf000cb6
        , ACKTransitiontostrongerPowerSource = 0xf000a3a
        , RPP_PWR_CTRL_GET = 0xf000ca9
        , Start_Nego = 0xf000a3b
        , Start_Negotiation = Start_Nego
        , FSK_Configuration_Packet = 0xf000a3e
        , CTRL_EPT = 0xf000a3f
        , CTRL_CFG = 0xf000a40
        , STA_CURRENT = 0xf000a41
        , Ntag_CFG = 0xf000f06
        , STA_SEP = 0xf000a43
        , PTU = 0xf000a44
        , DIGESTS_Response = 0xf000a46
        , CertificateResponse = 0xf000a47
        , qIPowerReception_FF3F = 0xf000c29
        , DIGESTS_Request = 0xf000a48
        , CERTIFICATE_Request = 0xf000a49
        , CHALLENGE_Response = 0xf000a4b
        , AttachPing_DetachCommandFound = 0xf000ef3
        , GET_DIGESTS = 0xf000a4e
        , ERROR_Request = 0xf000a4f
        , MPP_GET_DIGETS = 0xf000a52
        , MPP_DIGETS = 0xf000a53
        , SF = 0xf000b33
        , SRMPP_GET_DIGESTS = 0xf000a54
        , SRMPP_DIGEST = 0xf000a55
        , FPP_GET_DIGETS = 0xf000a56
        , Java_DIGESTS = 0xf000a59
        , EPP_DIGESTS = 0xf000a5b
        , power_transmitter_certificate = 0xf000a5c
        , COM = 0xf000a5d
        , Online_Status = 0xf000a5e
        , USER_DEF_IDR_13 = 0xf000a62
        , USER_DEF_IDR_23 = 0xf000a64
        , USER_DEF_IDR_34 = 0xf000a65
        , USER_DEF_IDR_33 = 0xf000a66
        , TX_ADC = 0xf00144e
        , USER_DEF_IDR_53 = 0xf000a6a
        , QIMsgPwr01 = 0xf00144c
        , POWER_TRANSMISSION = 0xf000948
        , USER_DEF_IDR_64 = 0xf000a6c
        , BASIC_ID = 0xf000a6e
        , TPx_SS_LS_State_Req = 0xf000a70
        , PTH05_ADC = 0xf000a71
        , RP_1BYTE = 0xf00146f
        , Negotiable_Rx = 0xf000b9b
        , FW_Error = 0xf000e61
        , AuthidentificationMsg = 0xf000a72
        , ELOAD_POWER = 0xf000c31
        , PTH16730112_0100_ADC = 0xf000a73
        , APPPowerProfileAvailable = 0xf000a75
        , GrlIdPingStats = 0xf000a76
        , AckFreqFailure = 0xf000a77
        , SADT4_1 = 0xf00122b
        , EpacketFreqFail = 0xf000a78
        , PrepPingReadyStatus = 0xf000a79
        , RenegoAckData = 0xf000a7a
        , PTM = 0xf000a7b
        , PRM = 0xf000a7c
        , Transmitter_0x18 = 0xf000a7d
        , EXTIDENT = 0xf000e99
        , Transmitter_0x19 = 0xf000a7e
        , Transmitter_0x28 = 0xf000a7f
        , Transmitter_0x48 = 0xf000a82
        , Transmitter_0x58 = 0xf000a83
        , Transmitter_0x68 = 0xf000a84
        , Transmitter_0x78 = 0xf000a85
        , DAT8SL = 0xf000a88
        , UserDefined_5 = 0xf0009e1
        , DTO = 0xf000a8a
        , ADL = 0xf000a8b
        , RSP_ADT_QUERY_ACK = 0xf000a8d
        , CMD_ADT_DENY_REQ = 0xf000a8e
        , CMD_ADT_LOCK_REQ = 0xf000a90
        , RSP_ADT_LOCK_ACK = 0xf000a91
        , CMD_ADT_WRITE_REQ = 0xf000a92
        , CMD_ADT_UNLOCK_REQ = 0xf000a94
        , RSP_ADT_UNLOCK_ACK = 0xf000a95
        , EndPwrTx = 0xf000ae8
        , CMD_ADT_ERASE_REQ = 0xf000a96
        , RSP_ADT_ERASE_ACK = 0xf000a97
        , CMD_ADT_STATUS_REQ = 0xf000a98
        , RSP_ADT_STATUS_ACK = 0xf000a99
        , MsgType_ADT_V1E = 0xf000a9d
        , MsgType_ADT_V1D = 0xf000a9e
        , MsgType_ADT_V1C = 0xf000a9f
        , MsgType_ADT_V1B = 0xf000aa0
        , MsgType_ADT_V19 = 0xf000aa2
        , MsgType_ADT_V17 = 0xf000aa4
        , CCH_DIGEST10 = 0xf001100
        , ProprietaryPacket3e = 0xf00147c
        , MsgType_ADT_V15 = 0xf000aa6
        , MsgType_ADT_V14 = 0xf000aa7
        , MsgType_ADT_V13 = 0xf000aa8
        , SADT = 0xf000d1a
        , FWAssersion_ExecutionCnt = 0xf000aad
        , DR_PTX_XID = 0xf000d10
        , PTC = 0xf000aae
        , Ptc = PTC
        , ExtendedHeader = 0xf000aaf
        , AFT = 0xf000ab1
        , SBZ = 0xf000ab2
        , RAD = 0xf000ab5
        , PRC = 0xf000ab8
        , Detach_FFFD = 0xf000ab9
        , GET_19 = 0xf000abb
        , EPT_13 = 0xf000abc
        , Attach_FFFC = 0xf000abf
        , PTxECAP = 0xf000c42
        , SBH = 0xf000ac0
        , FAR_Field_Power_Reduction = 0xf000ce8
        , NAT = 0xf000ac1
        , ReservedForFutureVersion = 0xf000ac2
        , MsgType_ADT_V11 = 0xf000a9c
        , ATT_30 = 0xf000ac7
        , EXT_UNSIGN_BYT = 0xf000ac9
        , rectifiedVoltage_C3_TPR = 0xf000acc
        , zLoadMag_C3_TPR = 0xf000acd
        , measurement_C3_TPR = 0xf000ace
        , pingTargetDone_C3_TPR = 0xf000ad0
        , TransmitterManufacturerInformationResponse_TPR = 0xf000ad1
        , SetBias_TPR = 0xf000ad3
        , eLoad_C3_TPR = 0xf000ad5
        , FrequencyHopped = 0xf000ad7
        , ADT_e = 0xf000e27
        , RequestSpecificConfiguration = 0xf000ad8
        , E2ESETUPRESP = 0xf000ad9
        , CTRLREQ = 0xf000ada
        , PPBS_Message = 0xf000adb
        , PP_Message = 0xf000adc
        , EVT_NOTIFICATION = 0xf000add
        , QI_SIG = 0xf000ae3
        , PTCtrl = 0xf000e0b
        , MsgCoilVoltageError = 0xf000df4
        , GSXXXX = 0xf000ae7
        , ASK_CLOAK2 = 0xf0012c9
        , END_POWER_TX = EndPwrTx
        , MPPACK_FSK_Preamble = 0xf000ce6
        , TriggerTestCaseFilter = 0xf000aeb
        , QIMsg32F1_V1_3_RP_1 = 0xf00116d
        , ProtocolGaps = 0xf000aec
        , End_Of_Charge = 0xf001022
        , DISPLAY_MESSAGE = 0xf0009a8
        , Data_PTX_slide_dock = 0xf000d69
        , COMM_XCE = 0xf000aee
        , PowerTransferControl = 0xf000af0
        , MsgID_SSP = 0xf0011ed
        , SRQ_Control_NAK = 0xf000d70
        , ReservedPacket_FD = 0xf00149e
        , CoilVtgDrop = 0xf00102b
        , EPP_PTCx_ADT_3 = 0xf0008d2
        , POWER_TRANSFER_CONTROL = PowerTransferControl
        , MsgType_ADT_V1A = 0xf000aa1
        , CMD_ADT_READ_REQ = 0xf000a9b
        , POWER_CONTROL_CONTROL = 0xf000af1
        , QI_APP = 0xf000af2
        , noSupport = 0xf000af3
        , PTX_CPX_DET_SetReq = 0xf000af4
        , isPresent_C3_TPR = 0xf000acb
        , PTX_CPX_DATA_MsgInitialisation = 0xf000af5
        , PTX_CPX_DATA_RFU_2 = 0xf000af9
        , Power_Transfer_Control_ID = 0xf000afb
        , CtrlErrPkt = 0xf000afc
        , CtrlError = CtrlErrPkt
        , MSG_CTRL_ERR = CtrlErrPkt
        , Authentication = 0xf0009aa
        , CtrlErr = CtrlErrPkt
        , QI_PROP = 0xf000afd
        , QI_PROP_PPEX = 0xf000afe
        , QI_PROP_PPID = 0xf000aff
        , PRU_PTX_SET_CFG_REQ = 0xf0012d3
        , SSD = 0xf000eda
        , QI_PROP_PPSET = 0xf000b00
        , LV_RCVR = 0xf000b01
        , PPDE = 0xf000b02
        , Sys_ModeTransit_PowTrans_zero_NBBPP = 0xf0013bc
        , Coil_Vtg_Removed = 0xf000eef
        , TimestampStatus = 0xf000b04
        , MSG_CAPABILITY = 0xf000b05
        , CEofSig = 0xf000b06
        , PPDE_PPID = 0xf00120f
        , TC1_Step_Current = 0xf000b07
        , ERR__Signal_Strength = 0xf000b09
        , DATA_LOG_I_Error_Status_CP = 0xf000ec5
        , RESPONSE_COMM_ERROR = 0xf000b0a
        , CoControlError = 0xf000b0b
        , Ignored = 0xf0008f3
        , PingACK = 0xf000ad6
        , ReceivedMsg = 0xf000b0d
        , ReceivedPkt = ReceivedMsg
        , ReservedPacket_E6 = 0xf001497
        , ReceivedPkt3 = 0xf000b0e
        , current_message_with_2_octet = 0xf000b12
        , FFSK_MSG = 0xf000b13
        , CA_DIGESTS_REQ = 0xf000b14
        , ADConfigStatus = 0xf000b15
        , ADC_INDICATION = 0xf000b16
        , AUTH_FC = 0xf000b17
        , PTX_XID = 0xf000b18
        , FSK_F_13 = 0xf000908
        , MPPControlError = 0xf000b19
        , USER_DEF_IDR_04 = 0xf000a5f
        , MPP_CONTROL_ERROR_PKT = MPPControlError
        , GPIO_8 = 0xf000b1a
        , EREV = 0xf000b1b
        , MPPPowerTransferRestrictedConfiguration = 0xf000b1c
        , ReceivedPowerTransferError = 0xf000b1d
        , TestStep100 = 0xf000b1e
        , Query = 0xf00094a
        , TestMPPFSKAfterCEV = 0xf000b1f
        , ADC7_IDT_ANALOG_DATA_COLLECT = 0xf000944
        , LFDPP = 0xf000b20
        , PTC_CFG = 0xf000fb4
        , SignalPingMsg = 0xf000aea
        , PC_V2 = 0xf000b23
        , F_OP_M_V2 = 0xf000b24
        , foreignobjectstatuspacket = 0xf00067e
        , CCH_DIGEST4 = 0xf0010fa
        , F_OP_T_V2 = 0xf000b26
        , RP_9_LOAD = 0xf000b27
        , PRU_PTX_GET_REQ = 0xf0012d2
        , RP_6_DETECT = 0xf000b29
        , A5_A51000 = 0xf000d30
        , QI_SRQ_Request = 0xf000b2a
        , QI_NAK1 = 0xf000b2b
        , DestroystreamID3 = 0xf000b0c
        , Auxiliary_Data_Transport_5o = 0x75
        , BSUTInfo = 0xf000b2e
        , SRQ_GP_Response_Message_20 = 0xf000b30
        , Auxiliary_Data_Transport_6e = 0xac
        , END_PT_IC_Hdr = 0xf00111e
        , RP_CDh = 0xf000b32
        , AS = 0xf000b34
        , _0x27_ = 0xf0008a9
        , HOST_ENDPACKET = 0xf001290
        , ADVERTISEMENT = Advertisement
        , TESTER_STATUS_MSG = 0xf00096a
        , FW_ASSERTION_EVENT = 0xf001294
        , QIP_Msg_associated_with_this_phase = 0xf000b35
        , CEPLUS = 0xf000b36
        , _118E = 0xf000b37
        , XID1 = 0xf001292
        , _119E = 0xf000b38
        , _129E = 0xf000b3a
        , _164E = 0xf000b3c
        , AirTestResult = 0xf000b3e
        , AirTestResult_Odd = 0xf000b40
        , Digests_ExtendedID_Wireless_Power_Transfer_1 = 0xf0010ef
        , GETM = 0xf000b41
        , GET_x80 = 0xf000b42
        , CAL_RSP = 0xf000b43
        , DATA_ACK = 0xf000b44
        , UNDEF = 0xf000b46
        , IPP_SDP__UHBX_DATA_PKT = 0xf000b47
        , CLOAK_DATA_PKT = 0xf000b48
        , ASSER_CLOK_EXIT = 0xf000b49
        , LP_DATA_PKT = 0xf000b4a
        , IPP_SDP__SHUTDOWN = 0xf000b4b
        , MSG_RESET_WITH_ROUTING = 0xf000b4c
        , ASSER_BEFORERST = 0xf000b4d
        , PPM_STR = 0xf000b4e
        , ASSER_128KHZ = 0xf000b4f
        , CPX_DATA_PKT = 0xf000b50
        , NEGO_DATA_PKT = 0xf000b51
        , _Neg_Data = NEGO_DATA_PKT
        , RPP__CFG = 0xf000b52
        , MSG_TYPE_RPP_CONFIG = RPP__CFG
        , IPP_SDP__IDENT = 0xf000b53
        , NegotiationRequestPacket_1_0 = 0xf000f7f
        , msgTypeRP0 = RP_0
        , NAK_Rx = 0xf000b99
        , UHBX_DATA_PKT = 0xf000b54
        , IPP__CKD_BL = 0xf000b55
        , UHBX_REC_UHB_DATA_PKT = 0xf000b56
        , UHB_DATA_PKT = 0xf000b57
        , ID_3 = ID3
        , AckFromRx = 0xf0008b4
        , RPP__DAT = 0xf000b59
        , IPP_SDP__SETUP = 0xf000b5a
        , IPP__CKD = 0xf000b5b
        , ID_REPORT = 0xf000d29
        , GeneralRequest_PTxID = 0xf000b5c
        , InValid = 0xf000b5d
        , FW_MPLA_AC_DC_Current = 0xf0012ae
        , MSG_RESP_COMMON_911_REQUEST = 0xf000f3f
        , General_Request_DataControl = 0xf000b61
        , DataControl_ChoiceOneHot = 0xf000b62
        , Mode_Entry = 0xf000b65
        , Mode_Exit = 0xf000b66
        , EndPowerTransfer_803 = 0xf000ebb
        , Multi_Power_Slot_NFC_device = 0xf000b67
        , Press_Signal = 0xf000b68
        , Idnetification_Packet = 0xf000b6a
        , MPP_FOD_Status = 0xf000b6b
        , TPPConfigurationPkt = 0xf000b6c
        , qIResponseCode_AB07 = 0xf000c27
        , qIConfiguration_FF23 = 0xf000c25
        , Configuration_DataInRsp = 0xf000b6d
        , PTx_ControlError = 0xf000b6f
        , MPP_PTx = 0xf000b73
        , RPPING_RX_POWER_CONTROL_MIX_MODE_SUPPORT_CHANGE_NOTIFICATION = 0xf0012a4
        , PRECTPPR_OFFSET = 0xf000b75
        , XCE_VALUES = 0xf000b76
        , OID_PLAP = 0xf000b77
        , SDT_2e = 0xf000ac8
        , All_others = 0xf000ac6
        , XC_VECV2U16 = 0xf000b78
        , MPP_AUTH_CHALLENGE_PKT = 0xf0013b8
        , MPPFABEncodedInImpp = 0xf000b7a
        , PropCntlError = 0xf001208
        , Prw_6 = 0xf000f59
        , MPPFA9EncodedInImpp = 0xf000b7b
        , MsgID_UPT = 0xf0011f0
        , PING_PHASE_OR_NEGOTIATION_PHASE = 0xf001077
        , MPP_MPPDescriptor = 0xf000ce3
        , Power_Transfer_long = 0xf0009bd
        , PP_ADTE = 0xf0008fb
        , Digest_short = 0xf0009b9
        , ShutdownEOP = 0xf000b7e
        , DigitalPingResponseDataPacket = 0xf000b7f
        , CPS2SPPRDPkt = 0xf000b80
        , EXTPLT360_SS = 0xf000b81
        , MPP_Nak = MPPNak
        , MsgTCompflag = 0xf000b82
        , SSC = 0xf000b83
        , PTx_Assertion_Pulse_Frequency = 0xf000b84
        , PTx_Assertion_DPCalError = 0xf000b85
        , PTx_Assertion_TFOHotTemp = 0xf000b86
        , XCEIdeal = 0xf000b89
        , XCE_IDEAL = XCEIdeal
        , XCE_Idle = XCEIdeal
        , XCE_NoVRectMax = 0xf003a00
        , ADT_RP3 = 0xf001309
        , QUIETL = 0xf000b8a
        , ObservedInvVolt_Foregin_Object = 0xf000b8b
        , SRQ_PLA = 0xf000d1f
        , A = 0xf000b8c
        , XIDFull640mW = 0xf0012e3
        , QiCalibrationInfoEnd = 0xf000b8d
        , AuthRespFSK_Coil1 = 0xf000b8f
        , OPFrequency = 0xf000ea4
        , PrUnitary_1 = 0xf000b90
        , msgTypeRenegotiateCap = 0xf00146a
        , PTxIdentificationExtendedPacket_1 = 0xf000b91
        , RPPControl = 0xf000b92
        , e_type_IllegalPacketTest_Proprietary = 0xf000dfa
        , CTRL_IDEAL_SETTING = 0xf000b74
        , RX = 0xf000978
        , ACK_Tx = 0xf000b94
        , AlertMessage_Rx = 0xf000b95
        , SpecRevision = 0xf000a13
        , AlertMessage_Tx = 0xf000b96
        , EPT_Rx = 0xf000b97
        , MsgType_qi_Paketmode = 0xf000aab
        , PRU_WPST_150 = 0xf0014e6
        , DEND = 0xf001067
        , EPT_Tx = 0xf000b98
        , iMsgtype_OEM = 0xf001407
        , Requested_Power = PacketType_Requested_Power
        , Negotiable_Tx = 0xf000b9c
        , GetRequestPTable = 0xf0012e5
        , MSGTYPE_EPT_0000_1000 = 0xf000ba4
        , None_Rx = 0xf000b9d
        , MSGTYPE_EPT_0000_0110 = 0xf000ba1
        , PNC = 0xf000ab7
        , MSGTYPE_EPT_0000_1110 = 0xf000ba6
        , MSGTYPE_EPT_0001_0111 = 0xf000ba7
        , MSGTYPE_EPT_0001_0110 = 0xf000ba8
        , MSGTYPE_EPT_0001_1001 = 0xf000ba9
        , MSGTYPE_EPT_0001_1111 = 0xf000bab
        , MSGTYPE_EPT_0001_1110 = 0xf000bac
        , MSGTYPE_TRAINING_DRSS = 0xf000bad
        , StartMPPEntryRequest = 0xf000530
        , PRx_ACK = 0xf001436
        , MSGTYPE_DIGEST_REQ = 0xf000bae
        , VOut = 0xf000baf
        , SPC_PROPRIETARY_SERVICE_REQUEST = 0xf000bb1
        , LP_COIL_FERTOD = 0xf000bb2
        , POWER_TRANSMITTING_STARTING = 0xf000bb3
        , SPC_PROPRIETARY_CHARGE_STATUS = 0xf000bb4
        , MSG_TYPE_C_HOST_ASK_RECV_EPT = 0xf0013d2
        , MSG_ID_POWER_SIGNAL = 0xf000bb6
        , MSG_ID_SAR_8bit = 0xf000bb8
        , FODDetectedPacket = 0xf000bb9
        , CFG_X_MPP = 0xf000c1c
        , GET64_MANDATORY = 0xf000c1f
        , ParallelPowerReductionPacket = 0xf000bbb
        , ParallelPowerControlPacket = 0xf000bbc
        , PRUChangeParametersPacket = 0xf000bbd
        , PTxGetPTXXIDPacket = 0xf000bbe
        , ProprietaryAck = 0xf00108a
        , ActivePowerTransferRequestPacket = 0xf000bbf
        , InAssertionStatePacket = 0xf000bc1
        , FSKPingPacket = 0xf000bc2
        , AssertionLine = 0xf00132f
        , id_msg_ab08 = 0xf000c07
        , RI_DTX_RefOperatingFrequency = 0xf000bc4
        , MSG_ID_SAR_RELEASE = 0xf000bc5
        , SystemAlertNotification = 0xf0010ac
        , MSG_ID_SAR_FSK_31 = 0xf000bc6
        , MSG_ID_SET_CONFIG_RESPONSE = 0xf000bc9
        , MSG_ID_SAR_DSD = 0xf000bca
        , ASSERTION_RXPOWERSIGNAL = 0xf000a42
        , MSG_ID_SET_CONFIG_RESPONSE_w_optional_args = 0xf000bcb
        , _PowerRemoved = PowerRemoved
        , Challenge_Auth = 0xf0009b1
        , MSG_ID_PT_IND = 0xf000bcc
        , AssertionMode = 0xf0012b8
        , EPP_PTRx_ADT_4 = 0xf0008d1
        , SendDataBlockReady = 0xf001267
        , EOP_FlagByte = 0xf000bcf
        , PTX_Confirm_Removal = 0xf000bd0
        , PINGReq_Response = 0xf000bd1
        , CONFIGSTART_Data_none = 0xf000bd2
        , NeAdDataMppNeg2 = 0xf000bd3
        , LoadRampComplete = 0xf000bd4
        , Ping_Response_Ack = 0xf000bd6
        , CloakFlag = 0xf000bd7
        , MppNegMsgIn = 0xf000bd9
        , MppNegMsgOut = 0xf000bda
        , id_msg_XCE = 0xf000bdc
        , id_assertion_xcevIdeal = 0xf000bdd
        , id_assertion_ctChksumInverted = 0xf000bde
        , id_msg_0fe2 = 0xf000bdf
        , negconfigpacket = 0xf000be0
        , ldoenablepacket = 0xf000be1
        , xceidentify = 0xf000be2
        , MPPNak = 0xf000be4
        , MPP_NAK = MPPNak
        , MPPRTR = 0xf000be6
        , MPPNeg = 0xf000be7
        , NCAE = 0xf000bea
        , ATN_POLL = 0xf000beb
        , Prop_Def_PLA2 = 0xf000d5e
        , DIGPING = 0xf000ede
        , RESPONSE = 0xf000bec
        , FODHWResponsePacket_ACK = 0xf0010df
        , QMsg = 0xf0008be
        , PTxInitiatedGetReq = 0xf000d57
        , PROP_PROT_RESP_TYPE3 = 0xf000918
        , NEG_PKT_TP = 0xf0010cb
        , RPTH = 0xf000bed
        , MPP_RPP = 0xf000bf0
        , MPP_Ramp_End = 0xf000bf1
        , MPP_V_Ideal = 0xf000bf2
        , EPRP = 0xf000f40
        , ADE = 0xf000bf4
        , SDSRACK = 0xf000bf5
        , S_ADT_1 = 0xf000bf6
        , RLQ_STRQ = 0xf000901
        , S_ADT_2 = 0xf000bf7
        , S_ADT_3 = 0xf000bf8
        , S_ADT_5 = 0xf000bfa
        , PTx_STATIC_XC = 0xf000bfc
        , FOD_CollMeas = 0xf000bfe
        , MPP_DATA_360kHz = 0xf000bff
        , Chg_Status = 0xf000c00
        , CPP = 0xf000c01
        , CI = 0xf00144a
        , PLAReply = 0xf000c03
        , MPPPpDynamicOffsetA = 0xf000c04
        , id_msg091e = 0xf000c06
        , msg_typeRxExpectedPower = 0xf000dbe
        , id_msg_ab07 = 0xf000c08
        , id_msg_0001 = 0xf000c09
        , DigestsSrvcSpcfcMode3 = 0xf000dc7
        , Dynamic_Control = 0xf000c0a
        , PDET = 0xf000d18
        , Neg_Ack = 0xf000c0c
        , opt164 = 0xf00104d
        , MPP_Xhlf = 0xf000c0d
        , ABB = 0xf0012c0
        , ePropRect = 0xf000e95
        , MT_ADPC_INFO_RESP = 0xf000905
        , FWMSGWAITTIME = 0xf000c0f
        , XIDrx = 0xf000c10
        , TaskBoardIA = 0xf000c11
        , PLA_MPP = 0xf000c13
        , MPP_EXT_IDNFCN_PKT = 0xf000c15
        , MPP_IDEAL_XCE = 0xf000c16
        , MPP_IDEAL_REGULATED_NEG = 0xf000c17
        , MPPCMD = 0xf000be8
        , MPP_ASSERT_FREQ_VALUES = 0xf000c19
        , SRQ_MPP = 0xf000c1a
        , ACK_MPP = 0xf000c1e
        , Set_StatusRequest = 0xf000c20
        , ACK_SROL = 0xf000c21
        , GetStatus = 0xf000c22
        , EXIT_CLOAK = 0xf0012da
        , CalEnterResponse = 0xf000d5b
        , ReadCoil = 0xf000c24
        , qISpecificRequest_0020 = 0xf000c26
        , MPP_ACK_Response = 0xf000c48
        , qIConfigurationPacket_FF24 = 0xf000c2a
        , Wrong_EPT_EPTrst = 0xf000c2b
        , Wrong_EPT_EPTpsWrongByte3BMaxP = 0xf000c2d
        , GetHostIdentification = 0xf000c2e
        , XGET_REQUEST = 0xf000c2f
        , XDATA = 0xf000c30
        , XERR_ABORT = 0xf000c32
        , MPP_GetXid = 0xf000c33
        , PTX_ID = 0xf000c35
        , XID_Extended_ID = 0xf000c36
        , QUALIFICATION_CONTINUE = 0xf0013af
        , GenericRequestMsg = GenericRequest
        , C_flow = 0xf0009ba
        , SRQ_NegotiationComplete = 0xf000c38
        , MPP_OpCmd_ECAP = 0xf000c39
        , PTx_Nak = 0xf000c3c
        , SetFrequency = 0xf000c3e
        , EPTRequest = 0xf000c3f
        , GetECAP = 0xf000c41
        , Stop_AUP = 0xf00121c
        , CommandsMsgType__Extended_ID = 0xf001085
        , PmaProtocolExe_MsgStatus = 0xf0011cd
        , COM_PROTVERSION = 0xf000c43
        , EPT_rep = 0xf000c44
        , CAP_LOW_DURING_DET_PING = 0xf0013aa
        , qIDataPacket_FF30 = 0xf000c4b
        , ATN_RSP_44 = 0xf001343
        , qIFODFSK_AB10 = 0xf000c4d
        , MPP_RX_MSG = 0xf000c4f
        , FOD_NAK = 0xf0010da
        , MPP_GET_REQUEST = 0xf000c50
        , MPP_TX_MSG2 = 0xf000c51
        , RO_NAK = 0xf0010c3
        , XTPS = 0xf000c52
        , CommunicationsAssertionInformation = 0xf000c53
        , Digests_Wireless_Power_Transfer_3 = 0xf0010eb
        , FODandShortCircuitAssertionInformation = 0xf000c56
        , PowerTransferControls = 0xf000c57
        , _PROP_118 = 0xf001047
        , NegotiationControls = 0xf000c58
        , CFGAck1 = 0xf000c5a
        , ChargeCtrlErr = 0xf001353
        , CFGAck2 = 0xf000c5b
        , AirInterface = 0xf000a01
        , GetErrorStatus = 0xf000c5d
        , ReShutdwnPing = 0xf000c5e
        , QI_MSG_FORWARD_ACTIVE = 0xf000c5f
        , AssertPowerRequirements = 0xf00141e
        , QI_MSG_REVERSE_POWER_LIMIT = 0xf000c60
        , Illegal_Packet_0x18 = 0xf000e11
        , ContractedMinimumPower = 0xf0012fb
        , ABS_GAIN_UPDATE = 0xf000c61
        , PING_START = 0xf000c62
        , ASSERTION_PP_STATE = 0xf000c63
        , ASSERTION_SS_PING = 0xf000c64
        , ASSERTION_MPRESP_PING = 0xf000c65
        , P140StaticMode = 0xf000c66
        , EPT_LitePing = 0xf000c68
        , ReceivedPowerPacket_0 = 0xf001163
        , EPT_FSK = 0xf000c69
        , ReservedTypeFF = 0xf000894
        , StatusResponse = 0xf000c23
        , V_EPT_LoadRamp = 0xf000c6b
        , configurationcontrol = 0xf000c6d
        , FWasst_load_ramp_end_mA = 0xf000c6f
        , XPTERR = 0xf000c70
        , XCEMessage = 0xf000c71
        , ConfigurationMessage = 0xf000c72
        , EndPowerTransferMessage = 0xf000c73
        , MPP_STRUCUTURE_SINGLE_PACKET = 0xf000c74
        , MPP_SID_Defenition = 0xf000c75
        , XCE_Transmit3weight = 0xf000c76
        , LBT_IdAndConfiguration = 0xf000c77
        , Assersion_XCE_IDEALIZED = 0xf000c79
        , CEPsusxcevId = 0xf000c7a
        , RecPwr = 0xf000c7c
        , REQ_SIG = 0xf0012b7
        , plaId = 0xf000c7d
        , aciId = 0xf000c7e
        , ADT_Odd_6 = 0xf00109b
        , PowerBasedAlignmentData = 0xf000c80
        , PLA_timeout = 0xf000c83
        , CEPid = 0xf000c85
        , ex_SilencePeriod = 0xf000c86
        , ex_ReduceApplieddelPwr = 0xf000c87
        , ExtendedConfigurationMessage = 0xf000c88
        , CHGRQ = 0xf001151
        , uS_CE = 0xf000c8a
        , extnd_XID = 0xf000c8b
        , Extnded_ID_PRU = 0xf000c8c
        , REQ_xCPx_CAP_PTU = 0xf000c8d
        , uS_PTU_Pwr_Trfr = 0xf000c8e
        , DigitalSignal_Ping = 0xf00145c
        , prg_PTU = 0xf000c8f
        , mpp_LDR_end = 0xf000c90
        , Rx_Fod_Status = 0xf000eb7
        , uS_REQ_STOP = 0xf000c92
        , ID_PACKET_EXTENTION = 0xf000c93
        , STARTPOWERTRANSFER = 0xf000c94
        , LOAD_RAMP_REQUEST = 0xf000c95
        , PROP_CLASS_HDR = 0xf000c96
        , REN_PACKET = 0xf000c97
        , ECAP_REN = 0xf000c98
        , XID_ECAP_REN = 0xf000c99
        , ConfigurationMode = 0xf00097c
        , x03_ID = 0xf001081
        , ECAP_RESPONSE = 0xf000c9a
        , PLAP_RESPONSE = 0xf000c9b
        , PROP_ERROR_CAPABILITIES = 0xf000c9c
        , Extract_vload1_success = 0xf000c9d
        , XCE_vload_ideal_and_vrect_min_level1 = 0xf000c9e
        , PropridatyTestEvent = 0xf000ca0
        , AST_PTX_PS_REMOVED = 0xf000ca2
        , RPP_PWR_CTRL_PCH = 0xf000ca4
        , AST_PTX_LOAD_RAMP_START = 0xf000ca5
        , AST_PTX_POW_STABLE_DET = 0xf000ca6
        , PC_0x51 = 0xf000f50
        , RPP_CRTL_PNEG = 0xf000ca7
        , QPP_CTRL_ECAP = 0xf000ca8
        , ADT_Rx = 0xf000b9f
        , MPP_RESTRICTED_PT = 0xf000cab
        , AST_ON_URO_10mV = 0xf000cac
        , SetLoadPLAInfo = 0xf000cae
        , Get_MSG_Digest_Request_MPP_40_34 = 0xf001107
        , StartTestCaseMsgEnt_Ack_MsgType = 0xf000cb0
        , AdditionalData_ChgCapLim_17 = 0xf000e1a
        , MPP_MSG_PWM_COMMAND_0110 = 0xf000cb1
        , PLA_ACK = 0xf000cb3
        , PLA_NAK = 0xf000cb4
        , MSGTYPE_PPT = 0xf000cb5
        , MSGTYPE_DETACH = 0xf000cb7
        , ASSERTION_MSGTYPE_INITIALIZE = 0xf000cb8
        , ASSERTION_MSGTYPE_LOADRAMP_END = 0xf000cb9
        , ASSERTION_MSGTYPE_VIDEAL = 0xf000cba
        , BPP_IID = 0xf000d2b
        , MSGTYPE_PLA = 0xf000cbb
        , xceV = 0xf000c7b
        , AllMsgs = 0xf001017
        , MPPIdentificationandConfigurationConfirmationMessage = 0xf000cbd
        , PropRequestMessage = 0xf000cbe
        , MPP_ADVT = 0xf000cc0
        , CAS = 0xf000d32
        , StateXferAck = 0xf0012cc
        , NeAdDataMppNeg3 = 0xf000bdb
        , EPR_RENEGOTIATE_REQUEST = 0xf000cc1
        , MPP_NEGO_END = 0xf000cc2
        , TXValidReceivedPowerMsg = 0xf000cc3
        , PTx_Confirmation = 0xf000cc4
        , Cloak_Response = 0xf000cc5
        , DCCF_SET_REQ = 0xf0012d9
        , PTX_PLACED = 0xf000cc7
        , Test_Response_AtnId = 0xf000cc9
        , CTRL_UPDATE_TOKEN = 0xf000cca
        , RECTIFIER_PARMS_PTU = 0xf000ccb
        , RCPN = 0xf000ccc
        , DigestsSrvcSpcfcMode4 = 0xf000dc6
        , CTRL_TAP_PN = 0xf000cce
        , ctrl_clkRateRef = 0xf000cd1
        , BPP_Power_Control_Hold_Off = 0xf000c3a
        , ACK_FOD = 0xf000cd2
        , EPT_Renegotiate = 0xf000cd3
        , GetX = 0xf000cd5
        , WHATWEREYOUDOING = 0xf000cd6
        , Prop_BF_RECTIFIER_CTRL_ERR_RPT = 0xf0014c3
        , PseudoXID = 0xf000cd7
        , ARQ = 0xf000cd8
        , RPT_Depth = 0xf000cd9
        , S_Reping = 0xf000cda
        , CFG_EP_1 = 0xf000866
        , S_IDReq = 0xf000cdb
        , ID_HDR = 0xf000cdc
        , RPFskAck = 0xf001149
        , XID_Selector = 0xf000cdd
        , CPX_POW_S11_OPT_002 = 0xf000fb8
        , MPP_ACKFSK = 0xf000ce0
        , PTX_INFO = 0xf000ce2
        , NearField_Power_Reduction = 0xf000ce5
        , EPT_Complete_128kHz = 0xf000ce7
        , ePTx_XCE = 0xf000ce9
        , eID_2p = 0xf000ceb
        , ePCH_x = 0xf000ced
        , ADT_Odd_1 = 0xf001091
        , PhaseSummary_QC = 0xf000cee
        , ID0 = 0xf000aed
        , EpcMessage = 0xf000cef
        , PowerSignalRemoved = 0xf000cf0
        , MsgType_ADT_V10 = 0xf000aaa
        , SRQ_EpptSpecific = 0xf0014de
        , Power_Signal_Removed = PowerSignalRemoved
        , AckParamBased = 0xf0014ca
        , DigitalPing360kHz = 0xf000cf1
        , FSKMPPLoadRampEnd = 0xf000cf2
        , xCEV_ideal = 0xf000cf3
        , M_CE = 0xf000cf4
        , M_fdp_identificationPAcket = 0xf000cf6
        , M_ssdp_Mpp_Mpp_ReceiverRemovePowerSignalRestart = 0xf000cf7
        , M_SRP = 0xf000cf8
        , M_fod_Mpp_FODGoodResultPacket = 0xf000cfa
        , SingleModeExtendedIdentificationPkt = 0xf000cfb
        , SingleModeIDenticationPkt = 0xf000cfc
        , RCE = 0xf000cfd
        , CommandConfiguration = 0xf000f18
        , LoadRampStart = 0xf000cfe
        , XpwrChangeSuccess = 0xf000cff
        , REG = 0xf000d00
        , ExtendedCalibrationPkt = 0xf000d01
        , GRQ_PTX_ID = 0xf000cbf
        , EPP_ECAP = 0xf000d02
        , ADT_Tx = 0xf000ba0
        , EPP_PLAP = 0xf000d03
        , HeloPkt = 0xf000d04
        , PTH = 0xf00101b
        , UROPTX = 0xf000d05
        , QI_Command = QI_COMMAND
        , eMPP_chargeStatusPacket = 0xf000d07
        , eMPP_powerReceiverControlDataPacket = 0xf000d08
        , ACK_497 = 0xf000d85
        , eMPP_Fsk360_Packet = 0xf000d0a
        , PRx = 0xf000d0b
        , MPP_CommunicationsAndControl = 0xf000d0e
        , UEA = 0xf000ab0
        , DR_GET_PTX_XID = 0xf000d0f
        , Test_Setup = 0xf000d11
        , PLA_2_Power_Level_Change_Request = 0xf000d12
        , PCAL = 0xf000d14
        , MPP_XCE_Idle = 0xf000d15
        , EPP_ReservedSet_ID8a = 0xf000d16
        , assersion_CE_XCE_EXT_POWER_RAMP_END = 0xf000c78
        , EPP_RESERVED = 0xf000d17
        , SRQRES = 0xf000f86
        , SADTq = 0xf000d19
        , SCoolAq = 0xf000d1b
        , SCoolAS = 0xf000d1c
        , HSDTq = 0xf000d1d
        , Transmitter_0x38 = 0xf000a81
        , An_ACK = 0xf000d20
        , An_DATA = 0xf000d22
        , SDSR_ACK = 0xf0013c7
        , RETURNDATA = 0xf000ce4
        , BIST_REPORT_HPM_FOD_CXP_ESA = 0xf000d24
        , HPM_ESA = 0xf000d25
        , PROPRIETARY_MSGS = 0xf000d26
        , QIG_PT_PROP = 0xf000d28
        , QiCalibrationInfoStart = 0xf000b8e
        , BPP_ST = 0xf000d2a
        , MSGTYPE_EPT = 0xf000cbc
        , RPP_ASSERTION_VALIDATION_TX_MATCHING_MEASUREMENTS = 0xf0012a6
        , Transmitter_0x29 = 0xf000a80
        , NOT_SET = 0xf000d2c
        , RSP_ADT_DENY_ACK = 0xf000a8f
        , PowerModeChangeRequest = 0xf000d2f
        , ADT_CE = 0xf0008fd
        , Data_Fault = 0xf000d31
        , MSG_END_OF_USB_CHARGING_SESSION = 0xf00115c
        , XCEFirmwareAssertionID = 0xf0012a7
        , Ping_End = 0xf000d36
        , Service_Request = ServiceReq
        , ADT_2chw = 0xf000fd9
        , ServiceRequest = ServiceReq
        , XCE_3_0 = 0xf000d38
        , CommandatedLoad_Applied = 0xf000d3a
        , QiPowerControlChargeStatus = 0xf000d3b
        , PTX_CPX_DATA_MsgDataReq = 0xf000af7
        , FREQUENCY_3_7 = 0xf000eae
        , Acknowledge = 0xf000d3c
        , DigitalSpecificData_Control = 0xf000d3d
        , Get_ModeXcap_Request = 0xf000d3e
        , Change_State_Request = 0xf000d3f
        , QHidSrqsnegn = 0xf00047e
        , MsgID_PwrStaticb = 0xf0011f9
        , XCE_Event = 0xf000d40
        , comTRNSFR_ReqComPhaseEntryMSG = 0xf000d41
        , comTRNSFR_VSetInCloakKFreqPingMSG = 0xf000d42
        , CloakEntryPacket = 0xf000d43
        , MSG_ASK_PING_CLOAK_ACK = 0xf000d44
        , FSK_SYNC_PING_MESSAGE = 0xf000d45
        , MSG_ASK_PING_CLOAK = 0xf000d46
        , qSSPP = 0xf000d48
        , Get_PtxMaxPwrDissipationThreshold = 0xf000d4a
        , Get_Q_AccuratePingDC = 0xf000d4b
        , Get_PtxStatus = 0xf000d4c
        , comPRU_STATUSMSG = 0xf000d4d
        , FW_GainMeasurement_v2_2_1 = 0xf000d81
        , PowerControlRuntimeDataReportRPP2 = 0xf0013fb
        , comDATA = 0xf000d4f
        , ReportedFreqOPPacket = 0xf000d50
        , UNDF = 0xf000d51
        , ENDP = 0xf000d52
        , MPP_CAL_ENTER_CMD = 0xf000d53
        , PPPCM_CONFIRMED = 0xf000d89
        , MPP_CAL_ENTER_RSP = 0xf000d54
        , MPP_360_ID = 0xf000d56
        , CalibrationControl = 0xf000d59
        , PRxOthers = 0xf000d5a
        , PropSet_Def_NoSig = 0xf000d5c
        , PropSet_Def = 0xf000d5d
        , RXNegotiationResponse = 0xf00087e
        , DataRejected = 0xf000d60
        , PowerControlStart = 0xf000d61
        , Crx = 0xf000d62
        , XCEEntry = 0xf000d63
        , CONTROL_ERROR_CODE = 0xf000d64
        , OTHER_TPREFPACKET = 0xf000d66
        , MP_NAK = 0xf000d67
        , _120_Illegal6 = 0xf000e33
        , TPP_x_Sig = 0xf000d68
        , SSQ = 0xf000d6a
        , SRQ_Control_ACK = 0xf000d6f
        , VEND_SPEC_MSG_xFF7F = 0xf001458
        , USER_DEF_IDR_63 = 0xf000a6b
        , SRQ_Control_ND = 0xf000d71
        , SRQ_DMP_Version_Selection = 0xf000d72
        , PTxPLA_2Parameters = 0xf000d73
        , AcknowledgeSignalStrengthPacket = 0xf000d74
        , ProprietaryXceCommandMessage = 0xf000d76
        , ID_PRMC = 0xf000d77
        , PING360kHz = 0xf000d78
        , PLA_0RC1FSK = 0xf000d79
        , Packet16Bytes = 0xf000d7a
        , Next_Cntrl_Err_Pkt = 0xf000d7b
        , ActtoCmdtoDetect = 0xf000d7c
        , _WPC_EPT = 0xf000d7d
        , PRU_ALERT = 0xf000d80
        , PCH_160 = 0xf000d82
        , FW_XCE_To_Ideal_v2_3 = 0xf000d83
        , COMM_PING = Comm_Ping
        , ACK_495B = 0xf000d86
        , ProprietaryPacket2o = Proprietary2o
        , VERIFY_PWR_CTRL_STABALISES = 0xf000d88
        , POWERING_PROPAGATION_CONFIRMED = 0xf000d8b
        , MSG_ID_MODECAP = 0xf000d8f
        , PropAppData = 0xf000f44
        , MSG_ID_GET_REQ = 0xf000d90
        , pteAciId = 0xf000c7f
        , MSG_ID_RSP_REQ = 0xf000d91
        , MSG_ID_CAL_COMMIT_REQ = 0xf000d92
        , NegotiatedPowerLevelAlert_NeitherXNorY = 0xf000d94
        , AcknowledgeAttention = 0xf000d95
        , MsgType_ADT_V18 = 0xf000aa3
        , Offset = 0xf000d96
        , CFG_DOD_PRECT_PT = 0xf000d97
        , SCP_2_PACKET = 0xf000d98
        , CFG_Temp_RTD_TYPE = 0xf000d99
        , QI_PKT_NOT_KNOWN_UNDEFINED = 0xf00119d
        , msg_type_data_stream_control = 0xf000d9a
        , SDF = 0xf001253
        , msg_type_capabilities = 0xf000d9d
        , MsgType_ADT_V16 = 0xf000aa5
        , Capabilities = msg_type_capabilities
        , qi_fw_RP_MODULATION_RESPONSE = 0xf000954
        , DataX_Config = 0xf000cd4
        , msg_type_Extended1 = 0xf000d9e
        , msg_type_cloaked_power_transfer_end = 0xf000da2
        , VoltageDropTriggerPacket = 0xf000da5
        , SSTRENGTH = 0x91
        , PRUCompatibleMode = 0xf000da7
        , ACKMSGID = 0xf000da8
        , NAKMSGID = 0xf000da9
        , MPPMSGID = 0xf000daa
        , GetErr = 0xf000dab
        , ERRMSGID = 0xf000dac
        , RXSTAT = 0xf000dae
        , MPP_GeneralRequestResponsePacket = 0xf000daf
        , MPP_NegotiationPowerPacket = 0xf000db0
        , PRUDynamic = 0x8e
        , AdEx = 0x8d
        , PRUAuthenticateResponse = 0xf000db5
        , GenProprietary = 0x8c
        , msg_type_stream_data_cont = 0xf000d9c
        , ADT_Mode6_ERR_RPT_TO_TX = 0xf0014c4
        , SIC = 0xf0013a6
        , PTXReset = 0xf000db7
        , GetSSTRENGTH = 0x8b
        , DigPingControl = 0x8a
        , IdReq = 0xf000dbb
        , IdentificationRequest = IdReq
        , ID_Request = IdReq
        , UserPlacedPtxconfirmation = 0xf000c1b
        , msg_typeRxPmaximumPowerPMax = 0xf000dbd
        , PingFrequency_Response = 0xf000977
        , None_Tx = 0xf000b9e
        , FOD_THROTTLE_TIME_EXPIRED_ERR_RPT = 0xf0014c7
        , CAL_ENTER_RSP_V2 = 0xf000dc0
        , AttachDetachCondition_BPP = 0xf00133a
        , PowerTransmitterSignalingState = 0xf000dc1
        , PID_UpdateMeasurement = 0xf000dc2
        , IDFull640mW = 0xf0012e2
        , CCD_SENT = 0xf000dc3
        , DigestsSrvcSpcfcMode2 = 0xf000dc4
        , DigestsSrvcSpcfcMode1 = 0xf000dc5
        , RenegRqst = 0xf000c84
        , MppFODInfo = 0xf000caf
        , DigestsSrvcSpcfcMode6 = 0xf000dc8
        , DigestsSrvcSpcfcMode5 = 0xf000dc9
        , DigestsSrvcSpcfcMode8 = 0xf000dca
        , DigestsSrvcSpcfcMode7 = 0xf000dcb
        , GRQ_d = 0xf000e7d
        , MPP_SystemRequestResponses = 0xf000d0d
        , DigestsSrvcSpcfcMode10 = 0xf000dcc
        , DigestsSrvcSpcfcMode12 = 0xf000dce
        , DigestsSrvcSpcfcMode13 = 0xf000dd0
        , ePOL = 0xf000dd2
        , ADT_Packet_control_point_6e = 0xf000998
        , Power_Txm_Sync = 0xf000dd5
        , Unk = 0xf000dd6
        , AssersionMsg = Assersion
        , Setup_Phase = 0xf000dd7
        , EOCPT = 0xf000dd8
        , _GeneralRequest_CAP_Data = 0xf000dd9
        , CFGMPP1 = 0xf000c5c
        , _Disparity_Data = 0xf000ddb
        , _Additional_Config_Data_1_Even = 0xf000ddc
        , Java_GET_DIGESTS = 0xf000a58
        , AuxDataTransport001o_ID23 = 0xf000ddd
        , EndPowerTransfer5ms_ID4105 = 0xf000dde
        , IRO = 0xf0010c4
        , ASKmpp1_0EpgAskPacket = 0xf001244
        , ProprietaryPackettypesfromIUToverPerndantUART1e_ID24 = 0xf000de0
        , ProprietaryPackettypesfromIUToverPerndantUART1o_ID25 = 0xf000de1
        , DIGESTS = 0xf000a51
        , Type_000_32MSG = 0xf000de4
        , StopCharging_12 = 0xf0010d4
        , AuxDatTran = 0xf000de5
        , AuxDat2tran = 0xf000de6
        , PropEven = 0xae
        , PropOdd = 0xaf
        , XCE_SS = 0xf000c55
        , ADT3_Even = 0xd9
        , ADT_03_Odd_Transport = 0x8
        , Proprietary_03 = 0xda
        , ADT_04_Even_Transport = 0x5f
        , qFOPQ8 = 0xf000d49
        , ADT_04_Odd_Transport = 0x60
        , QiIllegalPkt72 = 0xb2
        , Qi65 = 0xf000df0
        , QiIllegalPkt84 = 0xf000df2
        , QiIllegalPkt85 = 0xf000df3
        , T_EPT_MSG = 0xf0008a3
        , PRU_PTX_SET_REQ = 0xf0012d7
        , MsgPropPrTx_Type5 = 0xf7
        , PTX_DUT_LOADS_POWER_GUARANTEE_since_PTX_DUT_SUPPORTS_GUARANTEED_POWER = 0xf000d8c
        , e_type_IllegalPacketTest_Am = 0xf000df7
        , e_type_Dll_Command_Response = 0xf000df8
        , e_type_Detach = 0xf000df9
        , _119_Illegal5 = 0xf000e2e
        , e_type_IllegalPacketTest_Am2 = 0xf000dfb
        , MP_TX_COM_MsgType_836D = 0xf001146
        , e_type_IllegalPacketTest_Am2_Odd = 0xf000dfc
        , Framework_012_Assertion_50ms = 0xf000dfd
        , PFC = 0xf000ab6
        , VALIDMSG = 0xf000e39
        , PTI = 0xf000ab3
        , TPSDetect = 0xf000950
        , PowerControl_Reset_Packet = 0xf000dfe
        , XX_XX = 0xf000ad4
        , UnidentifiedXID = 0xf000dff
        , ATN_RSP_36 = 0xf001345
        , COIL_A_PW_CHR = 0xf001349
        , ASSERTION_S2P_LOW = 0xf000e02
        , DETACHING_REGISTRATION = 0xf000e03
        , BSUT_CONFIGURATION_DATA = 0xf000e05
        , Configurationdata = 0xf000e06
        , EHHO_End = 0xf000922
        , TXST = 0xf000e07
        , FODPingRespPKt = 0xf000e09
        , DigPingRes = 0xf000e0a
        , ID_PKT_GER_CPX = 0xf000e0c
        , DPTDataPacket_ADT_SET1_Last_Chunked = 0xf00092b
        , Slug_Measure = 0xf000e10
        , Reserved00 = 0xf000f4d
        , Authentication_Request_auth_0 = 0xfa
        , CFG_negotiated_power_level = 0xf000f57
        , Reset = 0xf000e17
        , CHS_V1_2_Charge_Status_Data_Packet = 0xf000ef8
        , DeltaTempOffset15_MPP = 0xf00136f
        , ReservedMessage_2o = 0xf000e19
        , PLA_WTXO = 0xf0012a1
        , FW_TestConfig = 0xf0011a5
        , AdditionalData_ChgCapLim_18 = 0xf000e1b
        , MSG_ADT_REQ_IDENT = 0xf000e1d
        , NotifyFull = 0xf000e1e
        , BREAK_REASON = 0xf000e22
        , IDHi = 0xf000e23
        , FOD_PING_PKT = 0xf000e3b
        , ExtCapsError = 0xf0013ee
        , ADT_o = 0xf000e28
        , ASC_ACP_Stop_Asserted = 0xf000e2b
        , BPP_Detach_Detected = 0xf000e2c
        , QPP_CTRL_PLAP = 0xf000caa
        , DECODED_DATA = 0xf001172
        , Proprietary76 = 0x9c
        , _113_Attach = 0xf000e2f
        , MSG_PLAP_PRX = 0xf00129c
        , _4066_SetTempCoilCurrent = 0xf000e32
        , _132_Illegal8 = 0xf000e34
        , _164_Illegal12 = 0xf000e35
        , QIDT_PING = 0xf000e36
        , DD_CE = 0xf000e38
        , SRQGP = 0xf000e3c
        , VOUT_OUT_OF_COIL = 0xf000e3d
        , Detached = 0xf000e40
        , BW_DetachII = 0xf000e41
        , UT_Detach = 0xf000e42
        , _3t = 0xf000e43
        , _3u = 0xf000e44
        , host2powerTx_ADTo = 0xb
        , FSK_IdleRising = 0xf000e46
        , FSK_Idle_ND_RISING = 0xf000e47
        , RECEIVE_POWER = 0xf000e91
        , host2powerTx_ADToN = 0xfb
        , power2hostTx_XID = 0xf000e49
        , PhaseTransition = 0xf000e4b
        , PCHPA = 0xf000e4c
        , StartBit = 0xf000e4d
        , ERROR_NoPrintingCPX = 0xf000e50
        , Ctrl_12 = 0xf000e51
        , Ctrl_05 = 0xf000e52
        , Transmit_Orthogonal_Pulse = 0xf000ef9
        , qIIdentificationPacket_0600 = 0xf000c49
        , NG = 0xf000e54
        , ConfigurationPowerControl = 0xf000e55
        , CoilControlID = 0xf000e56
        , CmdControlId = 0xf000e57
        , WPID_HI_IEC = 0xf000e58
        , Deactivation_EPT = 0xf001042
        , Authentication_Error = 0xf0009b5
        , T_Neg_ADT_OR_MSG_ADT = 0xf0008a1
        , CFG_IEC = 0xf000e59
        , Coil_Voltage_Response = 0xf000e5a
        , InTx_BASE = 0xf000e5b
        , Cfg_Info = 0xf001326
        , WPID_LO_IEC = 0xf000e5c
        , AM_IEC = 0xf000e5d
        , B1IllegalRegisterPkt = 0xf000e5e
        , B1Configuration = 0xf000e5f
        , VRC2_Coil_Voltage = 0xf000e60
        , Type_ADCData = 0xf000e62
        , Vtg_Termination_Request = 0xf000e63
        , Pwr_Tx_End = 0xf000e64
        , e_DataPkts_Invalid = 0xf000e65
        , ADT_Mode3_Rsp = 0xf0014ab
        , Type_DSRDetails = 0xf000e66
        , two_octet_message = 0xf000b11
        , SRQgpPkt = 0xf000e67
        , ConfigServicePkt = 0xf000e68
        , TerminationCoilFault = 0xf000e69
        , Disc = 0xf000e6d
        , UPDTTYPE_UNDEFINED = 0xf000e6e
        , PWRLOSS_ILLEGALPACKETS = 0xf000e6f
        , CCH_DIGEST7 = 0xf0010fd
        , CFGTYPE = 0xf000e70
        , COILVTG_RANGE = 0xf000e71
        , COILTR_ENABLE = 0xf000e74
        , EN_ACK_ATN = 0xf000966
        , DSR_Modulation = 0xf000e75
        , NEGO_Modulation = 0xf000e76
        , NACK = 0xf000e77
        , Nack = NACK
        , NEGO_d = 0xf000e79
        , MSG_RESPONSE_PARAMETERS = 0xf001186
        , RespChargeStatus = 0xf0013eb
        , CFG_d = 0xf000e7a
        , DataRP2 = 0xf000eb1
        , LPP_ex = 0xf000e7b
        , TPR_RX_51_ACK = 0xf000e7e
        , MSG_INTERACTION_BIT_MASK = 0xf000e7f
        , PeakToPeak = 0xf000e80
        , ACE_Measured_Load = 0xf000e82
        , xCE_idealComparator = 0xf000c6c
        , ENHANCEDCONFIG = 0xf000e84
        , Assersion = 0xf000e85
        , QIVout = 0xf000e86
        , APPLY_RESISTIVELOAD = 0xf000e89
        , RXACCal = 0xf000e8a
        , EPTCOILFHOD = 0xf000e8c
        , EPT_RO = 0xf000e8d
        , EPT_CC = 0xf000e8e
        , CalibrationPkt = 0xf001060
        , LdStep = 0xf000e90
        , ReceivePower = RECEIVE_POWER
        , OUT_POW = 0xf000e93
        , REC = 0xf000e94
        , HEADER = 0xf000e97
        , AssertLoad = 0xf000e98
        , CONFIG_EXTENDED_CAPABILITIES = 0xf000e9b
        , COMMUNICATIONS_LOW_PRIORITY_REQUEST = 0xf000e9c
        , msg_SetLoadMod = 0xf000e9d
        , Proprietary_19 = 0xf000f4f
        , Test_Frequency = 0xf000ea0
        , LowVoltageStart = 0xf000ea1
        , AllOtherFoD = 0xf000ea2
        , DigitalPingStart = 0xf000ea3
        , NotDefinedResponse = 0xf00105c
        , ADT_RP14 = 0xf001314
        , CTRL_ACK_0xAA = 0xf00124d
        , DigitalPingStop = 0xf000ea6
        , PowerTransferContract = 0xf000ea7
        , PowermessageMultipingtype1 = 0xf000ea8
        , PowerTransmitterSignalvalue = 0xf000eaa
        , MsgStopTiming = 0xf000cd0
        , OTHER_EXIT_PACKUPDATEDMSG = 0xf000d65
        , MPP_GetRequest = MPP_GET_REQUEST
        , FW2 = 0xf000d6e
        , V_Rectifier = 0xf000ead
        , EN_ACK = 0xf000967
        , MP_TX_COM_MsgType_ABDB = 0xf001147
        , XPowerControl = 0xf001251
        , ATR_af7f = 0xf001064
        , EAPResponse_SERIAL_NUMBER = 0xf0010a8
        , ADT6_IDT_ANALOG_DATA_TABLE = 0xf000941
        , PHASE_OR_POWERUP = 0xf000eb0
        , QueryRequest = 0xf000eb2
        , CC_XX = 0xf000eb3
        , SRQ_Ping_Device = 0xf000eb4
        , CDR_0 = 0xf000eb5
        , A3 = 0xf000eb6
        , Attention = 0xf000a3c
        , deactivate_d1_config_packet = 0xf00097a
        , Start_Power_Transfer_ACK = 0xf000eb8
        , FOD_Status_NAK = 0xf000eb9
        , QI_POWER_TRANSFER_STATUS = 0xf000eba
        , ReceivedTestScript = 0xf000ebd
        , DataStream_Comm = 0xf000ebe
        , POWER_HANDOVER = 0xf000ebf
        , MsgsRcvd = 0xf000ec2
        , QPP_CTRL_XID = 0xf000ca1
        , Ping_NRST = 0xf000ec3
        , ProprietaryPacket4e = 0xf00147d
        , DIG_PING_RESPONSE = 0xf000ec6
        , CEPT = 0xf000ec7
        , Pulse = 0xf00097d
        , Proprietary_C4_0 = 0xf00091f
        , Evt_Idt_Begin_Power_Transfer = 0xf000ec9
        , Evt_Pkt_Bst_Code = 0xf000eca
        , Evt_Pkt_Bst_Non_TI_PTx_SS = 0xf000ecb
        , Res_ST = 0xf001177
        , E26_QI_PRM_LAST_POWERCONTROL_MSG_RECEIVED = 0xf000ecd
        , E32_QI_POWER_NEGOTIATION_START = 0xf000ece
        , IdentificationMessage = 0xf000ecf
        , Tnak03 = 0xf00095d
        , HandoverRequest = 0xf000ed0
        , RX_NEGOTIATION_COMPLETE = 0xf0008e0
        , CMND = 0xf001012
        , AbortSequence_FOD = 0xf000ed3
        , DIG_PMB = 0xf000ed4
        , LDR_STATUS = 0xf000ed5
        , Data_QDP = 0xf001213
        , abortPsmsgType = 0xf000ed8
        , FW_OP_MODE_STATUS = 0xf000e72
        , PTm = 0xf000ed9
        , CurrentLastUpdated = 0xf000edb
        , IREQPacket = 0xf00095a
        , SCOMS = 0xf000edc
        , COMM = 0xf0008df
        , ASER = 0xf000ee0
        , DataReceived = 0xf000ee3
        , GRQ_28 = 0xf000ee5
        , XCAP_65330 = 0xf000ee6
        , iMsg = 0xf000ee7
        , QI_MSG_CFG_EXTENDED = 0xf000ee9
        , QI_MSG_CMD_STOP = 0xf000eea
        , QI_MSG_CMD_NAK = 0xf000eeb
        , QI_MSG_CMD_ACK = 0xf000eec
        , QI_MSG_CMD_PING = 0xf000eed
        , PTx_Power_Removed = 0xf000ef0
        , COIL = 0xf000ef1
        , Idle_Row9_Byte2 = 0xf000ef4
        , FoDPrTPacket = 0xf000ef6
        , CoilVoltage_Detach = 0xf000ef7
        , DataPktsProRxSrc_1_0 = 0xf000fbe
        , SRQ_Global_Packet_SRQ_X1 = 0xf000efb
        , PCH_Power_Control_Hold_Off_Packet = 0xf000efc
        , MsgAuxiliaryControl = 0xf000efd
        , PowerHasAttached = 0xf000efe
        , MsgAuxiliaryData = 0xf000eff
        , ILL_PKT2o = 0xf000f00
        , gp = 0xf000f01
        , GP = gp
        , AssersionMessage = 0xf0009d3
        , PWE = 0xf000970
        , MSG_GP = gp
        , Start_Config = 0xf00126d
        , ILL_PKT3e = 0xf000f02
        , EPGassertionPingShort = 0xf001246
        , KO = 0xf000f03
        , Ntag_DataTransport = 0xf000f04
        , Ntag_A1_Fop_Switch = 0xf000f05
        , ControlPackets = 0xf00095b
        , ReceiveSignalStrengthAmbSignal = 0xf00135c
        , Fixed_Power_Control_Hold_off = 0xf0014cf
        , Ntag_SRQ = 0xf000f07
        , WPT = 0xf000f08
        , T_ADT_5e_MSG = 0xf0008a6
        , Handoff = 0xf000f09
        , MT_DSR_WPT_CONVERTER_SETTING_Y_18_PROP_LOOP4k = 0xf001288
        , EXT_WPC_ID_1 = 0xf00096e
        , RemovePower = 0xf000f0a
        , Illegal6E = 0xf
        , illegalType_6e = Illegal6E
        , TPT_CFG_EP = 0xf00086b
        , Undefined_0x00 = 0xf000f0c
        , NAK_Tx = 0xf000b9a
        , CFG_PACKET_Chirp = 0xf000f0d
        , None_1009 = 0xf000f0e
        , Tag_0x51 = 0xf000f0f
        , None_20 = 0xf000f10
        , illegalType_6o = 0xf000f11
        , MSG_TYPE_LPP_HANDOVER_END = 0xf000f12
        , MsgID_Control_Error = 0xf0011eb
        , MSG_ASSERSION_COIL2VOLTAGE_DECREASE = 0xf000f13
        , MSG_CATEGORY_ASSERTION = 0xf000f14
        , MSG_TYPE_AUX_DATA_TRANSPORT = 0x53
        , Motion = 0xf000f16
        , ASS = 0xf000f17
        , XEOP = 0xf0012ce
        , Xpacket = 0x59
        , SPP8 = 0xf000f1a
        , PP8 = 0xf000f1b
        , LD_ON_STATUS = 0xf0008ef
        , Rsrvd_DIGITAL_PING = 0xf000f1c
        , kAppPropCpRW = 0xf0008cb
        , e_1B = 0xf000f1d
        , RESPONSE_ACK = 0xf000f20
        , RESPONSE_NAK = 0xf000f21
        , RESPONSE_PT = 0xf000f22
        , PPM_INIT = 0xf000d87
        , SProprWithEP = 0xf000f24
        , EPP_PTRx_ADT_2 = 0xf0008d5
        , SProNoPr = 0xf000f26
        , SProprNoEP = 0xf000f27
        , CTL_PCC = 0xf0008ee
        , gc = 0xf000f28
        , gd = 0xf000f29
        , Get_MSG_Digest_Request_MPP_68_34 = 0xf00110a
        , CommunicationsandControl = 0xf00132a
        , rd = 0xf000f2a
        , RealQAByte = 0xf001182
        , cd = 0xf000f2b
        , CD = cd
        , DataUp = 0xf000f2c
        , P_EPinfo = 0xf000f2d
        , PowerTransferRestoreCanceled = 0xf000f2f
        , PowerTransferRestoreNotAllowed = 0xf000f31
        , type1WPT_ApplicationPkt = 0xf000f32
        , type1WPT_Id_Packet = 0xf000f33
        , type1WPT_ConfigurationPkt = 0xf000f34
        , Serial_type_message_2 = 0xf001087
        , type1WPT_ServiceRequest_ACKPacket = 0xf000f35
        , CalPkt = CalibrationPkt
        , Test = 0xf000f38
        , NegotiableNack = 0xf000f39
        , ChargerAbort = 0xf000f3a
        , MSG_TX_REQ = 0xf000f3b
        , MSG_RESP_SRQ_CMD_IDENTIFICATION = 0xf000f3c
        , MSG_RESP_COMMON_921_RESPONSE = 0xf000f3d
        , MSG_RESP_COMMON_912_RESPONSE = 0xf000f3e
        , NEGNXDR = 0xf000f41
        , ACKPROMO = 0xf000f42
        , ACKPRIM = 0xf000f43
        , FREQUENCY_7_7 = 0xf000eaf
        , LTPConfigOrEnableQI = 0xf000f45
        , Power_Transfer_long_short = 0xf0009be
        , SpecificRequestProprietaryACK = 0xf000f46
        , SpecificRequestProprietaryNACK = 0xf000f47
        , SpecificRequestProprietaryError = 0xf000f48
        , SpecificRequestError = 0xf000f49
        , Foreign_Object_Detection = 0xf000f4a
        , MSG_TYPE_KEST_VCTX_VIN = 0xf0013d4
        , Command_Status_With_TID = 0xf000ffa
        , ForeignObjectDetection = Foreign_Object_Detection
        , EndRenegotiation = 0xf000f4b
        , AckNakRx = 0xf000f4c
        , DCP_EOP_Cloak = 0xf000bce
        , Proprietary_18 = 0xf000f4e
        , REG_0x36 = 0xf000f53
        , VloadDataStart = 0xf000b08
        , REG_0x10 = 0xf000f54
        , PROP_0x29 = 0xd
        , PROP_0x48 = 0xd8
        , ACK_SUCCESS = 0xf000f58
        , Continue_Pulse_or_Failure = 0xf000f5a
        , ReceivedControlErrorProp = 0xf000ffe
        , ADT_RP5 = 0xf00130b
        , APP_CE_OP1 = 0xf000ff4
        , Not_Acknowledge_packet = 0xf000f5b
        , Foreign_object_detected_packet = 0xf000f5c
        , Optional_configuration_packet_or_Transition = 0xf000f5d
        , EndofCommunicationPacket = 0xf001130
        , CFGep = 0xf000f61
        , PTXCMD7 = 0xf000f63
        , QiCmdToSetSection = 0xf000f65
        , AuthenticationData = 0xf001317
        , BlId = 0xf000f66
        , CmdPosAck2 = 0xf000f68
        , ReplyPosAck2 = 0xf000f69
        , V_EPT_Mand_Signal_ON_OFF = 0xf000c6a
        , CmdPosAck = 0xf000f6a
        , MSG_AYT = 0xf000f6b
        , Q_FOREIGN_OBJECT_DETECTION = 0xf000f6e
        , Q_NEGOTIATION_WARNING = 0xf000f71
        , Q_NEGOTIATION_ERROR = 0xf000f72
        , Q_SPECIFIC_REQUEST = 0xf000f73
        , Q_GENERAL_REQUEST = 0xf000f74
        , Start_Rx = 0xf000f75
        , CloakPhaseBegin = 0xf001242
        , QiRep = 0xf000f78
        , Start_DC_Load_Mod_Pkt = 0xf000f79
        , Undefined_Pkt_Id = 0xf000f7a
        , Extended_Identification_Pkt_Id = 0xf000f7b
        , ID3 = 0xf0008b5
        , MPP_SystemRequests = 0xf000d0c
        , DataPacket_1_0 = 0xf000f7d
        , CommandResponsePacket_1_0 = 0xf000f7e
        , MPP_HI_NEGO_RTR = 0xf000be5
        , SpecificRequestPacket_1_0 = 0xf000f80
        , AssertionTable = 0xf001249
        , type1WPT_ServiceRequest_RenegotiatePacket = 0xf000f36
        , CommandRejectPacket_1_0 = 0xf000f81
        , Negotiation_8_Error = 0xf000f82
        , Negotiation_8_7 = 0xf000f83
        , SetELoadCmdMsg = 0xf000ed7
        , Negotiation_8_1_Caps = 0xf000f85
        , Data_WPID_Hi = 0xf000f88
        , SRQ_RT_REQ = 0xf000f89
        , In_AckSpecified = 0xf000a2b
        , ExtendedXID = 0xf000c3d
        , RPx_Config_Data = 0xf000f8a
        , Specific_Application_Data = 0xf000f8b
        , Data_WPID_Lo = 0xf000f8c
        , Negotiation_WPID_hi_lo_Req_Ack = 0xf000f8d
        , Negotiation_User_Select_Req_Chg_WPID_lo_WAck = 0xf000f8e
        , Negotiation_WPID_hi_Req_Ack = 0xf000f90
        , SRQ_RPR = 0xf000f91
        , SrqRpr = SRQ_RPR
        , SR = 0xf000f92
        , SRMsg = SR
        , QPPMessage = 0xf000f93
        , PowerTxIDPacket = 0xf000f94
        , DeviceDataResponsePacket = 0xf000f95
        , QI_MSG_FOREIGN_OBJECT_PRESENT = 0xf000eee
        , dt_h2p_cmd_acknak = 0xf000f97
        , dt_h2p_cmd_2048bit_respdata = 0xf000f98
        , dt_h2p_cmd_digresp = 0xf000f9a
        , E_MSGTYPE_UNKNOWN = 0xf000f9b
        , Grp_0xFF31 = 0xf0005f4
        , msg_S16_BaseExtendedIdentificationGotoAck = 0xf000f9c
        , msg_S16_BaseExtendedIdentificationNAck = 0xf000f9d
        , msg_S16_SecondExtendedIdentificationAck = 0xf000f9f
        , NAK_43752 = 0xf000fa1
        , USER_DEF_IDR_24 = 0xf000a63
        , MPP_MODECAP = 0xf000d55
        , HSDT = 0xf000d1e
        , CustomMsg = 0xf000fa3
        , PowerControlErrorResponse = 0xf000fa4
        , PowerControlReceivedPacket = 0xf000fa5
        , ProtocolErrorReceivedPacket = 0xf000fa6
        , FirstCharTimeout = 0xf000fa7
        , Auxdata2e = 0xf000fa8
        , Auxdata2o = 0xf000fa9
        , msg_TPconfiguration_packet = 0xf000dbc
        , Proprietary2o = 0xf000faa
        , Auxdata3e = 0xf000fab
        , Auxdata3o = 0xf000fac
        , ReservedPacket_F0 = 0xf0014a1
        , AuxChanData_4e = 0x69
        , PRP_5 = 0xf000faf
        , PRP_6 = 0xf000fb0
        , ProprietaryPacketwithHeader = 0xf000fb1
        , ACDC_EstablishPT = 0xf000fb3
        , RPo = 0xf000fb5
        , AssertionPacket2 = 0xf000e81
        , CPX_POW_S11_OPT_003 = 0x94
        , CPX_POW_S11_OPT_003_RP = 0xf000fb7
        , COMTestCE_Start = 0xf000fb9
        , CPX_POW_S11_OPT_004 = 0x95
        , CPX_POW_S11_OPT_004_RP = 0xf000fbb
        , RPPackets = 0xf000fbd
        , CPX_POW_S11_OPT_010 = 0x97
        , ChargeServiceStop = 0xf000e3e
        , ReceivedPowerHold_822 = 0xf000ebc
        , ASR = 0xf000e8b
        , PropPrgmd = 0x9a
        , DevRepInd = 0xf000fc3
        , IDPrgmd = 0xf000fc4
        , RPP_0 = 0xf000fc6
        , Proprietary_0xE6 = 0xf000fc7
        , POWER_CTRL = 0xf00127a
        , RSP_ADT_READ_ACK = 0xf000a9a
        , ExtSync = 0xf000fc8
        , AckODa = 0xf000fc9
        , E20_QI_PRM_PING = 0xf000ecc
        , ErrChk = 0xf0009a6
        , SIMPLE_CE = 0xf000fcb
        , CR_MSG = 0xf000fcc
        , DID_MSG = 0xf000fcd
        , GROUP_ADT_1e = 0xf000fce
        , PT_RP = 0xf000fcf
        , GROUP_CE_01 = 0xf000fd0
        , GROUP_FOD_01 = 0xf000fd1
        , GROUP_PACK = 0xf000fd2
        , GROUP_FOD_04 = 0xf000fd3
        , P0x29 = 0xf00099e
        , GROUP_FOD_05 = 0xf000fd4
        , GROUP_ADT_1o = 0xf000fd6
        , ADT_2ch = 0xf000fd7
        , MSGTYPE_EPT_0000_0111 = 0xf000ba2
        , ADT_2p = 0xf000fd8
        , ADD_2oa = 0xf000fda
        , ADT_3210 = 0xf000fdb
        , ACK_0000 = 0xf000fdc
        , SELECT_PACKET_PTX = 0xf000972
        , ERR_0000 = 0xf000fdd
        , S_ADT_Mode3_Rsp = 0xf0014bd
        , NAK_0000 = 0xf000fde
        , NAK_0001 = 0xf000fdf
        , EndPowerTransferPacket_ID4066 = 0xf000ddf
        , CCC = 0xf000fe0
        , ADTFive_erp_Packet = 0xf8
        , LRPDataLayer_PacketResponse_Erp_Packet = 0xf000fe3
        , COM_PROP_PLUS = 0xf00100e
        , ContinueACKDataLayer_Packet = 0xf000fe4
        , ContinueACKDataLayer_Packet_alt = 0xf000fe5
        , ContinueNACKDataLayer_Packet = 0xf000fe6
        , COMPLETE = 0xf000fbf
        , ContinueNACKDataLayer_AltPkt = 0xf000fe7
        , ADTFive_ero_Packet = 0xf9
        , iChange_Encoding = 0xf000fea
        , iDigital_RP_Packet = 0xf000feb
        , SetEload = 0xf001364
        , iCall_Sign_Response = 0xf000fed
        , iProceed_Connection_Err_Response = 0xf000fee
        , iACK = 0xf000fef
        , eXID_2p = 0xf000cea
        , ADT_71 = 0xf000ff1
        , APP_CE_OP2 = 0xf000ff5
        , APP_CE_OP0 = 0xf000ff6
        , CC_OK = 0xf000ccd
        , Command_Status_0x03 = 0xf000ff8
        , RX_Power_QSIAssertionPacket_2 = 0xf001370
        , Command_Status_NAK = 0xf000ffb
        , QIFW_CURRENT_COMM_STATE_MESSAGE = 0xf000897
        , Command_Status_NAK_Ignored = 0xf000ffc
        , Proprietary_Only_0x29 = 0xf000ffd
        , qIExtendedIdentificationPacket_0FF6 = 0xf000c4a
        , SetECPrimitive = 0xf000fff
        , MPP_FSK_Pattern = 0xf000c89
        , CommAck_HSmessage = 0xf001000
        , CommAckMsg = 0xf001001
        , Sys_Streamer_Info = 0xf0013bf
        , NAK_HSmessage = 0xf001002
        , DSR_ACK = 0xf000e0f
        , ReceivedProprietary3WirePacket = 0xf001003
        , MSG_PROP_RP_BA = 0xf001004
        , MSG_DECODED_DHCP_S_VIOCONFIG = 0xf001005
        , MSG_RESPONSE_ACK_GINFO = 0xf001006
        , _120E = 0xf000b39
        , AuxChanData_4o = 0x6a
        , MSG_RESPONSE_ACK_PROP = 0xf001007
        , MSG_RESPONSE_NACK_PROP = 0xf001008
        , MSG_RESPONSE_RETRY_PDATA = 0xf001009
        , FWasst_Timeout = 0xf000c6e
        , MSG_PROP_RP_BE = 0xf00100a
        , IPP = 0xf00100c
        , current_message_with_1_octet = 0xf000b10
        , AVP = 0xf00100d
        , Prop_Reply = 0xf00100f
        , ReservedMessage_2e = 0xf000e18
        , MSG_ID_SAR_Mapped = 0xf000bc8
        , SPROP = 0xf00090f
        , SSPing = 0xf001011
        , COIL_VTG = 0xf001013
        , CERTIFICATE_Response = CertificateResponse
        , SentMsg = 0xf001016
        , SentMessage = 0xf001018
        , AssertionFwMSG = 0xf001019
        , AllPckts = 0xf00101a
        , LPP_DET = 0xf00101e
        , AFC = 0xf00101f
        , DCP_SRQ = 0xf000bcd
        , BSUTCoilvoltage = 0xf001020
        , PropChange = 0xf001021
        , Phase_Summary = 0xf001023
        , xEnd_Of_Charge = 0xf001024
        , SinglePkt_General_Request = 0x92
        , Specific_Request_packet_first_data_byte = 0xf001026
        , CONNECT_ = 0xf001027
        , ACK_Rx = 0xf000b93
        , SrqFskt = 0xf00114a
        , ILL = 0xf001029
        , Terminate = 0xf00102a
        , PROPRECT = 0xf000e96
        , Start_Modulation = 0xf00102c
        , Data_QTP = 0xf001212
        , Digests_PeriodicXID_Wireless_Power_Transfer_3 = 0xf0010f5
        , ID_List = 0xf00102f
        , RefPwrCnfg = 0xf001030
        , PXDa = 0xf000e4a
        , srqrep = 0xf00115b
        , COMStopMsg = 0xf001031
        , BRCHGvoltage = 0xf001032
        , BPP_BCH_Selection = 0xf001033
        , ADTmsg2E = 0x4a
        , FCPwrtxrepkt = 0xf001035
        , ADTmsg2O = 0x4b
        , USER_DEF_IDR_54 = 0xf000a69
        , NCAF = 0xf000be9
        , Get_MSG_Digest_Request_MPP_75_34 = 0xf00110b
        , ADTPdu_3o = 0x4c
        , FWGenByteValMsg = 0xf00103c
        , FWGenericPdu = 0xf00103d
        , START_POWER_TRANSFER = 0xf000ec0
        , Start_Power_Transfer = START_POWER_TRANSFER
        , Monitor_Vin_Vout_Current = 0xf003a01
        , Prop7_Req = 0xf0014cd
        , PropDsrRemoval = 0xf0013e4
        , CFGpkt = 0xf00103f
        , Power2Status = 0xf001043
        , Power_Transfer_Type = Power_Transfer
        , Illegal6E_2 = 0x4d
        , Start_Stop = 0xf00102d
        , EndOfChargeExtRemoval = 0xf001046
        , QI_ANALOACQTNPLGPM_PING = 0xf000ae2
        , PROP_0x58 = 0xf001049
        , RECEIVED = ReceivedMsg
        , RMAlert = 0xf00086c
        , MPP_PROP_RCVD_PWR_PKT = 0xf000c18
        , opt196 = 0xf00104e
        , PowerTransferRestoreStart = 0xf000f2e
        , _1_Ping = 0xf000e30
        , EPR = 0xf001050
        , SRQ_iD_ACK = 0xf001052
        , En = 0xf001053
        , RPx = 0xf001054
        , RET = 0xf001055
        , DataNone = 0xf001056
        , ReceivedPowerPacket_24bit = 0xf001057
        , ALL_AUTHFMSG = 0xf001058
        , RequestAuthenticationSignature = 0xf00105b
        , SIG_DC = 0xf000f6d
        , QI_CTL_RRX = 0xf000ae0
        , type1WPT_ServiceRequest_NACKPacket = 0xf000f37
        , PwrCntrlHold = 0xf00105d
        , AdjustableDetectionCycle = 0x9d
        , WpidLoDataPkt = 0xf000e6c
        , RPP_Symbol_33 = 0x9e
        , SendPing = 0xf000d2d
        , PrentationOfCapabilies = 0xf001061
        , StartTime_TPrimeTX = 0xf001062
        , ReceivedPwr360KHz = 0xf001321
        , Comp_ID_Packet = 0xf001065
        , UndefinedForGlobalUse = 0xf001066
        , XCE_67554 = 0xf001390
        , TPR_NEGOTIATED_POWER_CONTRACT_ADT_4E = 0x7f
        , FODStatus_EPOffNACK = 0xf0010db
        , ADT_Even_3 = 0xf001094
        , ITX_QVALUE_MEASURED_INTERNALLY = 0xf001069
        , PreamblePing = 0xf00106a
        , TPR_GENERAL_POWER_CONTRACT_ADT_4O = 0x80
        , MSG_ADT_6el = 0xf00106c
        , MSG_ADT_6eo = 0xf00106d
        , RP_Packet_64561 = 0xf00106e
        , RP_64561 = RP_Packet_64561
        , CR_EndCCPowerTransfer = 0xf00106f
        , ConfigurationComplete = 0xf001070
        , PPWithComPacket = 0xf000bc3
        , CE_PowerControl = 0xf001071
        , LOST_POWER_SIGNAL = 0xf000e92
        , CEP_Negotiation = 0xf001072
        , PropRP = 0xf001073
        , unspecified_Error = 0xf001074
        , HI_RESOLUTION_RECEIVED_POWER_PACKET_RPP = 0xf001075
        , NEGOTIOATION_PHASE_ACK = 0xf001076
        , ePingAfterPinterrupt = 0xf000cec
        , MSG_ID_DSR = 0xf000bb7
        , ADT_0x2e = 0xf001079
        , ACK_4 = 0xf00107a
        , ADT_0x2o = 0xf00107b
        , PLATOP_PROP = 0xa3
        , CE_PARAMETER = 0xf00107d
        , MT_DSR_WPT_EPT_5_MENDATORY_BFTO_DETECTION_7_ND_0_Y_WPT_VERSION_7_6_Y_EPT_FIELD_5_4_3_MENDATORY = 0xf001284
        , RP_PARAMETER = 0xf00107e
        , ExtPropPacket_PPTX = 0xf00121d
        , PLATOP_PACKET = 0xa9
        , xB0_AuthDevETDesiredResponse = 0xaa
        , EPR_MISSING_CAPABILITY = 0xf000cc6
        , x3F_RandomDevById = 0xf001082
        , xB1_AuthDevO1DesiredResponse = 0xab
        , DFU_ADT_6e = 0xf001084
        , MsgUnAssigned = 0xf001088
        , MsgDataTransferPower = 0xf001089
        , IDHeaderQFactorResponse = 0xf00108b
        , MsgRpShortDataAck = 0xf00108c
        , RenegotiationReqResp = 0xf00108f
        , Negotiation_Complete_Packet = 0xf0009ef
        , VEND_SPEC_MSG_xFF3F = 0xf001454
        , MT_DSR_WPT_CONVERTER_SETTING_Y_23_PROP_LOOP51k = 0xf001289
        , ADT_Even_2 = 0xf001092
        , ADT_Odd_2 = 0xf001093
        , ADT_Odd_3 = 0xf001095
        , ADT_Even_4 = 0xf001096
        , ADT_Odd_4 = 0xf001097
        , ADT_Even_5 = 0xf001098
        , Latch_Packet = 0xf0012f4
        , ADT_Odd_5 = 0xf001099
        , ARR = 0xf000fe1
        , ADT_Even_7 = 0xf00109c
        , Comm = COMM
        , PTX_ADT = 0xf00109f
        , Poll_DataStrength_Request = 0x4e
        , EAPResponse_AUTHENTICATE = 0xf0010a1
        , eExtCoilActionRespMsg = 0xf000b22
        , EAPResponse_CERTIFICATE = 0xf0010a2
        , EAPResponse_DIGESTS = 0xf0010a3
        , EAPResponse_PACKET_ERROR = 0xf0010a4
        , NegoPing = 0xf000951
        , EAPResponse_PRIVATE_KEY_OPERATION = 0xf0010a5
        , EAPResponse_SECRET = 0xf0010a6
        , DCT_11 = 0xf000abd
        , EAPResponse_NotificationInstruction = 0xf0010a9
        , CD_Monitoring = 0xf000fc5
        , GetDigestsResp = 0xf0010ab
        , NAK_Incorrect_CRC = 0xf000883
        , ADCauth = 0xf001336
        , StartupMessage = 0xf0010ad
        , Tester_QMessages = 0xf0010ae
        , Poll = 0xf0010af
        , Received_Idle_State = 0xf0010b0
        , Advertisement = 0xf0010b1
        , ApplicationTriggerMsg = 0xf0010b3
        , NullPowerPhaseStart = 0xf0010b4
        , PowerTransmitterSignal = 0xf0010b5
        , TPT_TPR_POWER_PACKET_NFC = 0xf0010b6
        , BSUT_Entered_Calibration = 0xf001154
        , PTX_POWER_CFG_SIG_STRENGTH_PACKET = 0xf0010b7
        , QiEPT_CHARGE_COMPLETE = 0xf0010b8
        , message_type_81 = 0xf0010b9
        , AssertionMessage = 0xf000c40
        , AssetionMessage = AssertionMessage
        , SIG_QUALITY = 0xf0010ba
        , DP = 0xf0010bb
        , S_ADT_Mode1_Rsp = 0xf0014b9
        , DataPkt_SpecReq = 0xf0010bc
        , DataPkt_Specreq_ClearConditional = 0xf0010bd
        , PER_TCx_ADT = 0xf0008d8
        , RC = 0xf0010be
        , FSKModDepthResults = 0xf0010bf
        , Response_Pattern = ResponsePattern
        , RO_AC = 0xf0010c1
        , CoilPwr_VPeak = 0xf000b5f
        , NCK_FFF5 = 0xf000ac4
        , RO_NR = 0xf0010c2
        , Fld_PktX = 0xf0012f1
        , RP_230 = 0xf5
        , Prw_7 = 0xf000f5e
        , DETECT_RP_ACK = 0xf0010c6
        , SRP_PKT_TP = 0xf0010c7
        , ACQ_PKT_TP = 0xf0010c8
        , CTR_PKT_TP = 0xf0010c9
        , S_ADT_Mode0_Rsp = 0xf0014b7
        , PTCx_ADT = 0xf0008da
        , REN_PKT_TP = 0xf0010ca
        , CE_PKT_TP = 0xf0010cc
        , SSID = 0xf0010cd
        , Configuration_DataControl = 0xf000b63
        , TT = 0xf0010ce
        , MsgID_CAPABILITY_PKT = 0xf0010d1
        , ACK_FFF4 = 0xf000ac5
        , PROP_TEST_START_PKT = 0xf0010d2
        , Mode_Control_Packet = 0xf0012fa
        , outgoing_TEST_COMMAND_PKT = 0xf0010d3
        , CFWTESTCASE = 0xf0010d5
        , CfgChange_3 = 0xf0010d7
        , SSK_SIGNAL_STR = 0xf0010d9
        , TPR_DIGITAL_PING = 0xf0010dc
        , FODHWResponsePacket_NAK = 0xf0010dd
        , QiDynamicNAKPacket = 0xf0010e0
        , QiPowerSignalPacket = 0xf0010e1
        , _7 = 0xf000ee4
        , QiDynamicACKPacket = 0xf0010e2
        , Control_ERRMSG = 0xf0010e3
        , Actual_Operating_Freq = 0xf0010e4
        , AdcMag = 0xf0010e5
        , Select_Msg = 0xf0010e6
        , Out_RPpacket = 0xf000a2a
        , Digests_Power_Transfer_3 = 0xf0010ea
        , Digests_Wireless_Power_Transfer_4 = 0xf0010ec
        , Digests_Wireless_Power_Transfer_4_With_Authentication = 0xf0010ed
        , Digests_ExtendedID_Wireless_Power_Transfer_2 = 0xf0010f0
        , Digests_ExtendedID_Wireless_Power_Transfer_3 = 0xf0010f1
        , Digests_ExtendedID_Wireless_Power_Transfer_4 = 0xf0010f2
        , Outofrange_voltage = 0xf000e16
        , Device_Selection = 0xf0010f6
        , CCH_DIGEST1 = 0xf0010f7
        , CCH_DIGEST2 = 0xf0010f8
        , CCH_DIGEST3 = 0xf0010f9
        , CCH_DIGEST5 = 0xf0010fb
        , CCH_DIGEST6 = 0xf0010fc
        , CCH_DIGEST8 = 0xf0010fe
        , CCH_DIGEST9 = 0xf0010ff
        , CCH_DIGEST11 = 0xf001101
        , DPTDataPacket_ADT_SET0_Last_Chunked = 0xf000927
        , CCH_DIGEST13 = 0xf001103
        , DataLinkEstablishedPt = 0xf001105
        , Get_MSG_DIGEST_REQUEST_MPP_34 = 0xf001106
        , Get_MSGDigestRequest_MPP_51_34 = 0xf001108
        , DataRequest = DataReq
        , ConfigDebugMsg = 0xf001036
        , Get_MSGDigest_Request_MPP_58_34 = 0xf001109
        , Get_MSG_Digest_Request_MPP_86_34 = 0xf00110c
        , DebugMsg = 0xf0012fc
        , Get_MSG_Digest_Request_MPP_93_34 = 0xf00110d
        , Get_MSG_Digest_Request_MPP_110_34 = 0xf00110f
        , Get_MSG_Digest_Request_MPP_120_34 = 0xf001110
        , Get_MSG_Digest_Request_MPP_127_34 = 0xf001111
        , PowerLossAccounting_PLA = 0xf001404
        , Get_MSG_DIGEST_REQUEST_ExtMPP_34 = 0xf001112
        , ADT_RP = 0xf0008fe
        , Get_MSGDigestRequest_ExtMPP_00_34 = 0xf001113
        , RX_IDT = 0xf001114
        , TX_ID = 0xf001115
        , Service = 0xf001116
        , CHALLENGE_Request = 0xf000a4a
        , MeasuredDataTprOne = 0xf001117
        , CE_Complex_Error_3 = 0xf001119
        , AcknowledgeInvalidChecksum = 0xf000d75
        , UNKNOWN_STATE_MESSAGE = 0xf001145
        , _PROP_103 = 0xf001045
        , Set_Power_Control_Limit_3 = 0xf00111a
        , Notify = 0xf000e25
        , ID_PRU_Static_Data_3 = 0xf00111b
        , RPUniqueAck = 0xf00111c
        , RPFlashingStart = 0xf00111d
        , End_of_message_MSG = 0xf00111f
        , QIMSG_NONE = 0xf00089a
        , ReceivedPowerAdvancePacket = 0xf001338
        , DigitalPingMsg_MsgNumber = 0xf001120
        , CMD_ADT_QUERY_REQ = 0xf000a8c
        , IfoRequestMsg_MsgNumber = 0xf001121
        , MeasureFopMsg_MsgNumber = 0xf001122
        , PingPwrTraGntMsg_MsgNumber = 0xf001123
        , qIModulationControl_51 = 0xf000c4c
        , MeasureRectVoltageMsg_MsgNumber = 0xf001124
        , RCVD_DIGITAL_PING = 0xf001125
        , DPING = 0xf000adf
        , SN = 0xf000e53
        , RECTIFIED_VOLTAGE = 0xf001127
        , DET_0f = 0xf000abe
        , GET_CHALLENGE = Get_Challenge
        , CLR_DIGITAL_PING = 0xf001128
        , OPTX_Data_Packet = 0xdf
        , PP_TYPE_A_DIGITALPING = 0xf001129
        , DEBUG_OPERATING_FREQUENCY = 0xf00112a
        , Fault_criteria_accept_KT = 0xf00098c
        , VoltageAndOperatingFrequency_QI13 = 0xf00112d
        , DigitalPingDataHandling = 0xf00112e
        , Negotiation_User_Select_Req_Chg_WPID_hi_WAck = 0xf000f8f
        , DigitalPingFSKParms = 0xf00112f
        , Configure_0_Packet = 0xf001131
        , QI_BPP_POWER_PACKET_0 = 0xf001133
        , QI_CI = 0xf000ae4
        , NO_MSG = 0xf001134
        , NAV_COM_SRQ_1 = 0xf001135
        , NAV_COM_RPR_1 = 0xf001137
        , SRQ_or_fsk = 0xf001138
        , SRQ_or_rpr = 0xf001139
        , COM_fsk = 0xf00113a
        , TestStart_GA9x51 = 0xf00113b
        , Sig_SignalStrength = 0xf000990
        , _132E = 0xf000b3b
        , ProprietaryMessage = 0xf00113d
        , SAP = 0xf00113e
        , SRQrp = 0xf00113f
        , CFG_CFG = 0xf001141
        , PTx_Ack = 0xf000c3b
        , CFGfld = 0xf001142
        , RPrp = 0xf001143
        , SPECIFIC_REQUEST_GUI = 0xf001144
        , SRQPriceInfo = 0xf001148
        , CertFail = 0xf00114b
        , _FF71 = 0xf00114d
        , _FF93 = 0xf00114e
        , M_MPP_ExtendedIndentificationPacket = 0xf000cf5
        , srqfsk = SRQFSK
        , Startup = 0xf000cad
        , EOC = 0xf001152
        , Proprietary_Only_0x28 = 0xf000ff7
        , EPT_id = 0xf001155
        , EPT_sr = 0xf001156
        , QI_WPT_CPX_NEGOTIATIONS = 0xf001158
        , QI_WPT_CPX_ACK_OK = 0xf001159
        , ADT_Even_1 = 0xf001090
        , EndOfData = 0xf000e4e
        , get_data_request = 0xf0013a2
        , individualMsg = 0xf00115d
        , I_Ping = 0xf00115e
        , Signal_Identification_Response = 0xf001160
        , ATXOnOFF_Data_Packet = 0xe3
        , Offset_Data_Packet = 0xf3
        , EPPSS = 0xf000e9a
        , ReceivedPowerPacket_2by = 0xf001164
        , PPP_PTHL = 0xf000cb2
        , ReceivedPowerPacket_3 = 0xf001165
        , ReceivedPowerPacket_4 = 0xf001166
        , Prop_0x20_Packet = 0xf001167
        , RCVD = ReceivedMsg
        , MLT_FREQ_CFG = 0xf0012db
        , CommRequestPacket = 0xf001169
        , RP_231 = 0xf6
        , QIMsg32B2_V1_0_SRQ = 0xf00116b
        , QIMsg281F_V1_0_RejectAttachRP = 0xf00116e
        , QIMsg3F4E_V1_0_RejectAttachRP = 0xf00116f
        , QIMsg287A_V1_1_RejectAttachRP = 0xf001170
        , QIMsg3F51_V1_1_RejectAttachRP = 0xf001171
        , SRQ_Extd = 0xf001173
        , Res_ACK = 0xf001174
        , PT_NEG = 0xf0009cd
        , OperatingFrequence = 0xf000eab
        , MT_DSR_WPT_CONVERTER_SETTING_Y_14_PROP_LOOP2k = 0xf001286
        , GET_CERTIFICATE = Get_Certificate
        , Zeros = 0xf00071a
        , P_NegotiationCanceled = 0xf000f30
        , Res_ACK_OR_NAK = 0xf001176
        , ST = 0xf000910
        , Res_ATN = 0xf001178
        , SSQ_ACK = 0xf001179
        , iVent_Pressure_Response = 0xf000fec
        , Special_Pkt = 0xf0009f3
        , SelEvntAppr = 0xf00117a
        , DSR_PP = 0xf001422
        , SK = 0xf00143a
        , GPC = 0xf00117b
        , RP_8BIT = 0xf00117c
        , NegotiationsState = 0xf00117d
        , Proprietary_4_Data = 0xad
        , PRUAuthenticate = 0xf000db4
        , GenericPkt = 0xf00117e
        , RXCfg = 0xf00087b
        , PowerOut = 0xf000ae6
        , loopExceeded_C3_TPR = 0xf000aca
        , AST_PTX_PING_START = 0xf000ca3
        , RESERVED_RP = 0xf00117f
        , BSDL = 0xf001180
        , id_msg_5b90 = 0xf000c05
        , GP_RgltrRqst = 0xf00143c
        , Special = Special_Pkt
        , ReceivedPowerPacketPRU1 = 0xf001181
        , ASK_w_XCEtoCloseLoop_360k = 0xf00140c
        , SpecSpecificMeasurement = 0xf001183
        , RenegotiationResponseNEW = 0xf001184
        , VMC_MEAS = 0xf001187
        , VMC = 0xf001188
        , Not_Known = 0xf001189
        , PTx_ILLEGAL_PKT = 0xf000e08
        , CCDPTC = 0xf00118b
        , measDone_C3_TPR = 0xf000acf
        , CONFG = 0xf00118c
        , PTID = 0xf00118d
        , NEGFSK = 0xf001153
        , SendASKRC = 0xf000c67
        , AVAILABLE_RESPONSE = 0xf00118e
        , SPECIFIC_REQUEST_EN = 0xf00118f
        , NEG_ACKNOWLEDGMENT = 0xf001190
        , SRQ_PCH_Data_Packet = 0xf001191
        , NEGO_RESPONSE_PACKET = 0xf000962
        , RX_REC_PWR = 0xf001192
        , PJC = 0xf000ab4
        , _0xFC31 = 0xf001193
        , RX_REC_PWR_LOW_POWER = 0xf001194
        , PacketType_Authentication_Request = 0xf000e15
        , Renegotiation_NAK = 0xf001195
        , Epp_Rec_Pwr_Neg = 0xf001196
        , F5 = 0xf001197
        , B8 = 0xf001198
        , MSG_POWER_PD_RP = 0xf00119a
        , CE_Trem = 0xf00119b
        , CoilVoltageStats = 0xf00119e
        , CheckForIDDatapck_01_ID_msg = 0xf0011a0
        , ExtendedPowerControl_05_EPC_msg = 0xf0011a1
        , ExtendedPowerCapability_50_EPP_msg = 0xf0011a2
        , SE = 0xf0011a3
        , qF_Packet = 0xf00135e
        , Sent_Received_PLA = 0xf000c0b
        , FW_TestStatus = 0xf0011a4
        , AliasRejection_Prop = 0xf001010
        , CoilVoltage_MinMax_pkpk = 0xf0011a6
        , ShutdownQuorum = 0xf0011a7
        , Reserved_22 = 0xd6
        , ID_E_C__ID_E_C__End_of_Charge_Packet = 0xf000ec4
        , Reserved_23 = 0xd5
        , Reserved_24 = 0xd4
        , Reserved_25 = 0xd3
        , Not_defined_38 = 0xd2
        , Not_defined_39 = 0xd1
        , Not_defined_40 = 0xd0
        , CTX_CC_Clamp = 0xf001365
        , Not_defined_41 = 0xcf
        , Not_defined_54 = 0xce
        , Not_defined_55 = 0xcd
        , Inquire = 0xf00101d
        , Not_defined_56 = 0xcc
        , Not_defined_70 = 0xcb
        , Reserved_71 = 0xca
        , SPC_PROPRIETARY_NEGOTIATION_360 = 0xf000bb0
        , Not_defined_72 = 0xc9
        , Reserved_86 = 0xc8
        , REPORT_PRxID = 0xf00139f
        , RPPX_DAT = 0xf000b58
        , An_MODECAP = 0xf000d23
        , HostControllerFTM_Extended_Command = 0xc7
        , HostControllerSTM_Extended_Command = 0xc6
        , Reserved_102 = 0xc5
        , Reserved_103 = 0xc3
        , Reserved_104 = 0xc2
        , Reserved_118 = 0xc1
        , Data_RP0_RP1 = 0xf000a23
        , DataStandRequest = 0xf001305
        , Reserved_119 = 0xc0
        , EPP_43753 = 0xf001351
        , Reserved_120 = 0xbf
        , Reserved_132 = 0xbe
        , Reserved_164 = 0xbd
        , Reserved_226 = 0xbc
        , ADT_72 = 0xf000ff2
        , SetStateDetached = 0xf0009d7
        , FwAssrtCalRxData = 0xf0011c2
        , FwAssrtPktRx = 0xf0011c3
        , CoilPowerPkt1 = 0xf0011c5
        , CoilPowerPkt2 = 0xf0011c6
        , SRQ_d = 0xf000e7c
        , ConfigurationReceived = 0xf000e4f
        , RxEPPParameter = 0xf0011cb
        , CpmSrqPkt = 0x21
        , PmaPtxConfig_Wpt = 0xf0011ce
        , ErorResponsepktType = 0xf000c9f
        , PmaPtxConfig_UserDefWpc = 0xf0011cf
        , BC = 0xf0008fa
        , CoilDummy_Pulse = 0xf0011d0
        , Wpc87_5Hz_Wpt = 0x45
        , Wpc31MHz_Wpt = 0x44
        , Wpc32MHz_Wpt = 0x42
        , RESPONSE_FT = 0xf000f23
        , Wpc33MHz_Wpt = 0x41
        , Wpc33P5MHz_Wpt = 0x40
        , NAK_1 = NAK1
        , Wpc42d5kHz_Wpt = 0x3f
        , EAPResponse_SECRET_ALTERNATIVE_LOCATION = 0xf0010a7
        , Wpc43kHz_Wpt = 0x3e
        , PowerRemoved = 0xf000920
        , FwAssrtTestDbgDat7 = 0xf0011c7
        , Wpc43k5Hz_Wpt = 0x3d
        , Q_DEMOD_ACK = 0xf000e24
        , Wpc44kHz_Wpt = 0x3c
        , P9Wpt = 0xf0011db
        , Wpc55kHz_Wpt = 0x3b
        , Wpc55k5Hz_Wpt = 0x3a
        , PtReportingPacket = 0xf000bd8
        , Wpc56kHz_Wpt = 0x39
        , Wpc70kHz_Wpt = 0x35
        , Wpc71kHz_Wpt = 0x32
        , WPT_Link_Entry_Request = 0xf000e2a
        , WpcE61kHz_Wpt = 0x30
        , WpcE61k5Hz_Wpt = 0x2f
        , WpcE62kHz_Wpt = 0x2e
        , WpcE66kHz_Wpt = 0x2b
        , WpcE66k5Hz_Wpt = 0x2a
        , An_NAK = 0xf000d21
        , WpcE67kHz_Wpt = 0x24
        , Function_Support = 0xf0014e7
        , WpcE71kHz_Wpt = 0x12
        , WpcE71k5Hz_Wpt = 0x11
        , WpcE72kHz_Wpt = 0x10
        , MsgID_ID = 0xf0011ec
        , MsgID_Cal1 = 0xf0011ee
        , MsgID_EPPsharingmod = 0xf0011ef
        , MsgID_PropSpecPktID = 0xf0011f1
        , MsgID_PropProtLastPkt = 0xf0011f2
        , MsgID_GPP = 0xf0011f3
        , MsgID_GPP2 = 0xf0011f4
        , MsgID_PropPower_Transfer = 0xf0011f5
        , MsgID_EPT = 0xf0011f6
        , MsgID_PPT = 0xf0011f7
        , MsgID_PwrStatica = 0xf0011f8
        , MsgID_PwrDynamice = 0xf0011fa
        , MsgID_PwrDynamicf = 0xf0011fb
        , MsgID_PwrDynamicg = 0xf0011fc
        , MsgID_WPID = 0xf0011fd
        , srqgp = SRQGP
        , MsgID_RPP = 0xf0011ff
        , MsgID_PwrPropA = 0xf001200
        , EHHO_1 = 0xf000923
        , MsgID_PwrPropB = 0xf001201
        , MsgID_PwrPropF = 0xf001202
        , MsgID_PwrPropG = 0xf001203
        , MsgID_PressurSource_Advertisement = 0xf001204
        , MsgID_USB_Power_Transfer = 0xf001205
        , REV_ERR_RPT_TO_TX = 0xf0014c6
        , EPT_ChargeStatus_CHS_0x05 = 0xf001466
        , Msg_ACK_FF = 0xf0008b0
        , MsgID_DeviceLoadMismatch = 0xf001206
        , ASK_Cloak = AskCloak
        , ASKserviceReq = 0xf001243
        , FPP_DIGETS = 0xf000a57
        , MsgID_Enclosed_Multi_Coils = 0xf001207
        , QI_PROPRIETARY = 0xf001209
        , QIPPDE = 0xf00120a
        , QICNTL = 0xf00120b
        , DigestsSrvcSpcfcMode9 = 0xf000dcd
        , QIPPDE_Respon = 0xf00120c
        , kNegotiatedDigitalPingPing = 0xf0008c8
        , Ping_4 = 0xf0008c5
        , CCE = 0xf00120d
        , AskCloak = 0xf001240
        , PDE = 0xf001210
        , Data_Hlafword2 = 0xf001211
        , TransmitPowerIdentificationPacket = 0xf0008b9
        , WaitACK = 0xf0008b8
        , ADT_Mode0_Req = 0xf0014a4
        , Data_PDT = 0xf001215
        , STAT_TAP_PN = 0xf000ccf
        , Data_FOD = 0xf001216
        , Test_Response = 0xf000cc8
        , DSR_data = 0xf000e0e
        , Prop_02_01 = 0xf001217
        , SADT1 = 0xf001228
        , Prop_02_00 = 0xf001218
        , Prop_05_00 = 0xf00121a
        , DigitalAnalogReset = 0xf00121b
        , MsgID_RPA = 0xf0011fe
        , PTx_Control = 0xf001078
        , Digests_PeriodicXID_Wireless_Power_Transfer_1 = 0xf0010f3
        , SRQ_iD = 0xf001051
        , ControlMessage = 0xf00121f
        , PF0_RXCONFIG = 0xf001220
        , SADT3_1 = 0xf001221
        , SADT2_1 = 0xf001222
        , SADT0_1 = 0xf001224
        , SADT4 = 0xf001225
        , SADT3 = 0xf001226
        , SADT0 = 0xf001229
        , VEND_SPEC_MSG_xFF6F = 0xf001457
        , SADT5_1 = 0xf00122a
        , SADT5 = 0xf00122c
        , XCE_RESPONSE = 0xf00122d
        , SACA_RESPONSE = 0xf00122e
        , SDSR_RESPONSE = 0xf00122f
        , POWER_SIGNAL = 0xf000d33
        , ACCESS_RESPONSE = 0xf001230
        , CDPX_RESPONSE = 0xf001232
        , T_PING_RESPONSE_PGSR1 = 0xf001233
        , T_STAR = 0xf001234
        , PropReport = 0xf0013cd
        , DigitalPingExtended = 0xf001236
        , IdPktnDynamicConfig = 0xf001237
        , QiIllegalPkt81 = 0xf000df1
        , XidPktnDynamicConfigTsk = 0xf001238
        , Transfer = 0xf001239
        , MSG_ID_CAL_ENTER_REQ = 0xf000d8e
        , ReadRequest = 0xf00123a
        , PlaxRequest = 0xf00123c
        , LIDiagMessage = 0xf00123d
        , XidResp = 0xf00123f
        , ASK_CLOAK = AskCloak
        , Att = 0xf001241
        , ASKmpp1_0EpgAckPacket = 0xf001245
        , EPGassertionCloakPingAttachTime = 0xf001247
        , CTRL_UNKNOWN_0xAAEE = 0xf001248
        , PT_PHASE_TRANS = 0xf0010d8
        , CTRL_PACKET_0xFF0200 = 0xf00124b
        , CTRL_PACKET_0xFF0201 = 0xf00124c
        , OPERATING_TIME = 0xf001126
        , Q = QMsg
        , ProprietaryPacket1e = 0xf001480
        , PRX_NO_PING_CLOAK = 0xf00124e
        , WPC = 0xf000edd
        , _0x000004 = 0xf00142c
        , Req_dig = 0xf00124f
        , DCATransmitterReportHeader = 0xf001250
        , AuthenticationPRxRequestHeader = 0xf001252
        , SDF_Packet = SDF
        , DSRAuth = 0xf001254
        , PTX_CPX_DATA_EOBNotification = 0xf000af8
        , PowerControlHold_4114 = 0xf001420
        , END_POWER_TRANSFER_ReconfigurePowerTransmittingPhase = 0xf000d8a
        , TPT_Link_EstablishmentAbort = 0xf00086e
        , ReceiveSpecificAcknowledgement = 0xf00135d
        , Feature = 0xf001255
        , QI_PKT_OBSOLETE_LEGACY_POWER_TRANSFER = 0xf00119f
        , ActiveDevEngageType = 0xf001256
        , AppDevAuthStatus = 0xf001257
        , PowerStatisticsType = 0xf001258
        , ATN_Response = 0xf001259
        , Start_Stop_DATA_Protocol_Status = 0xf00125d
        , ADC_25 = 0xf00125f
        , ADT_FD = 0xf001260
        , ADT_FC = 0xf001261
        , ADT_A7 = 0xf001262
        , ADT_A6 = 0xf001263
        , SendXIDir = 0xf001264
        , AttentionControl = 0xf001265
        , SendADCdata = 0xf001266
        , TPT_Command = 0xf001268
        , EvtSysStatStp = 0xf00126a
        , DataID = 0xf00126b
        , DataEN = 0xf00126c
        , Application = 0xf000c82
        , Rx_DecodeExtendedIdentificationInfo = 0xf00126e
        , M_ID = 0xf00126f
        , SDSR_PACK = 0xf0013b9
        , SetNegMode_ACK = 0xf001270
        , NegModeDetachICA_PTn_4066 = 0xf001271
        , DC_PING_PING_V2 = 0xf001272
        , NegModeDetach_PTn = 0xf001273
        , NegModeDetach_PTn_4137 = 0xf001274
        , SetNegMode_FSK_Receiver = 0xf001275
        , FC_Assert_Pot_128kHz = 0xf001276
        , Ping_Phase_Completed = 0xf001277
        , COMMS_CTRL = 0xf001278
        , ServiceReq = 0xf000d37
        , MISC = 0xf00127b
        , ADT_RP13 = 0xf001313
        , PowerTxObject = 0xf000cde
        , Prop_0A_96 = 0xf001219
        , MT_DSR_WPT_NEGOTIATION_Y_7_ND_0 = 0xf00127d
        , MT_DSR_SUTYPE_Y_4_ROLES_Y_5_MAX_CMU_Y_PLA_Y_HALL_Y_COMMSPWR_7_ND_0 = 0xf00127e
        , StartXmit = 0xf00125a
        , MT_DSR_WPT_EXTENDED_EPP_CAPABILITY_EDS_Y_4_MLS_2_MIS_7_ND_0 = 0xf00127f
        , MT_DSR_WPT_REQUEST_TO_TERMINATE_Y_CONFIGURATION_N_GET_PROP_W4091_L5_9_ND_0 = 0xf001280
        , Start_Stop_DATA_Protocol_Control = 0xf00125e
        , MT_SDF_GET_TIME = 0xf001281
        , FAIL = 0xf001140
        , MT_SDF_EXTENDED_CONTROL_ERROR_17_ND = 0xf001282
        , MT_DSR_WPT_CONVERTER_SETTING_Y_13_PROP_LOOP1k = 0xf001285
        , Detachment = 0xf000e3f
        , MSGTYPE_EPT_0000_1111 = 0xf000ba5
        , MT_DSR_WPT_CONVERTER_SETTING_Y_28_PROP_LOOP61k = 0xf00128a
        , PLAPRequest = 0xf0012eb
        , MT_DSR_WPT_CONVERTER_SETTING_Y_46_PROP_LOOP7k = 0xf00128b
        , MT_DSR_WPT_CONVERTER_SETTING_Y_86_PROP_LOOP8k = 0xf00128c
        , DynamicLoadModulation = 0xf000eac
        , MT_ATN = 0xf00128d
        , DPTDataPacket_ADT_SET3_Chunked = 0xf000932
        , MSGTYPE_EPT_0000_1001 = 0xf000ba3
        , RECEIVED_POWER_8TH = 0xf001293
        , MPP_Pattern = 0xf001295
        , MSGTYPE_EPT_0001_1000 = 0xf000baa
        , PRx_REMOVED_POWER_PKT = 0xf001296
        , Phase_Id_Packet_Response = 0xf001297
        , BXM = 0xf001298
        , PRMBL_DIGPING_SRC = 0xf001299
        , PRMBL_BISTAT_SINK = 0xf00129a
        , EPTPacketZeroGrant = 0xf0010de
        , _196E = 0xf000b3d
        , MSG_QUIETLPAT = 0xf00129d
        , CE_ACK = 0xf00129e
        , Precovery = 0xf00129f
        , Est = 0xf0012a2
        , Firmware_Revision = 0xf0014e8
        , RPP_ASSERTION_GENERAL_QOPENMEAS = 0xf0012a3
        , RPP_ASSERTION_QUALIFICATION_RX_CALIBRATION_COEFFICIENTS_MEASUREMENTS = 0xf0012a5
        , PowerSettle = 0xf000c12
        , CPI_FROM_PRX = 0xf0012a8
        , PWR_TFR_PHASE = 0xf0012a9
        , XCEDriverAssertionID = 0xf0012aa
        , F2PPacket = 0xf0012ab
        , CEP_XCE_Packet = 0xf0012ac
        , PRX_PLA_Packet = 0xf0012ad
        , InitializationRequired = 0xf000bba
        , NEGOTIABLE_LOAD_APPLIED_ASSERTION = 0xf0012af
        , PTxReportPacketwithEXID = 0xf000bc0
        , V3_Packet = 0xf0012b0
        , QIEPT_MPTPT_SIGNAL = 0xf0012b1
        , QIEPT_MPTPT_SRQ = 0xf0012b2
        , SNoPr = 0xf000f25
        , QIEPT_MPTPT_REQ_BACK_PWR = 0xf0012b3
        , QIEPT_MPTPT_PLA = 0xf0012b4
        , QIEPT_MPTPT_IDEN = 0xf0012b6
        , FwAssrtPtxFault = 0xf0011c8
        , TxModulationFreq = 0xf0012b9
        , AllocatedReceivedPower = 0xf0012ba
        , ExtendedConfigurationAltPowerCapabilities = 0xf0012bb
        , ReceivedSignalStrengthPacket = 0xf0012bc
        , CustomPingDiscriminator = 0xf0012bd
        , XCE_STABILIZED_TIMEOUT = 0xf0012be
        , EACP = 0xf0012bf
        , XID_002_0 = 0xf0012c1
        , EPP_EDS_VENDOR = 0xf0012c2
        , ASP_ATN = 0xf0012c3
        , PRX_RESP_TO_PING_REQ = 0xf0012c4
        , RPP_Cloak = 0xf0012c5
        , ASK_Cloak_Ack = 0xf0012c6
        , ID_SIG = 0xf0012c7
        , PROP1_ATTACH = 0xf0012c8
        , PROP1_ATTACH_2 = 0xf0012cb
        , Get_Diegest = 0xf0009ac
        , DEF = 0xf0012cd
        , AckCloak = 0xf0012cf
        , assertMsgsType = 0xf000e87
        , PRU_PRX_REPORT = 0xf0012d1
        , SVC = 0xf000bee
        , AFE_CRC_READ = 0xf0012d4
        , ID_128FREQ_CFG = 0xf0012d6
        , PRU_PRX_SET_REQ = 0xf0012d8
        , MSG_RECEIVE_POWER = RECEIVE_POWER
        , PRU_PTX_CAP_RESP = 0xf0012dd
        , PRU_PTX_EXT_CAP_RESP = 0xf0012de
        , DataPow640mW = 0xf0012df
        , SystemState = 0xf0012e0
        , ConfigCap640mW = 0xf0012e1
        , SetRQ = 0xf0012e6
        , CmdACK610mW = 0xf0012e7
        , CmdNAK610mW = 0xf0012e8
        , PP0_360mW = 0xf0012e9
        , Base_Id_Pkt = 0xf0012ec
        , Wpc70k5Hz_Wpt = 0x33
        , CapMppAck_Pkt = 0xf0012ee
        , SNP_Pkt = 0xf0012ef
        , RenegotiationResponse = 0xf000da3
        , Req_FSK_Packet = 0xf0012f2
        , Modulation_Start = 0xf0012f3
        , RPR_3 = 0xf001136
        , Next_ping = 0xf0012f5
        , Any_Ask_Packet = 0xf0012f6
        , Ext_Configuration = 0xf0012f8
        , PTx_Assertion_ControlStabilized = 0xf000b87
        , PacketType_Requested_Power = 0xf000e13
        , PPDE_PPTX = 0xf00120e
        , ACDC_Est_PKT = 0xf000fb2
        , SRQ_verSel = 0xf000d6c
        , CaliInfo = 0xf0012fd
        , RES_AllowedPowerLevel_1p2To6p5W = 0xf000fd5
        , AbortRequest = 0xf0012ff
        , ForeignObjectDebug = 0xf001301
        , ReceivedStrengthResponse = 0xf001302
        , GP_SMP_M_d = 0xf000e78
        , CHO = 0xf001303
        , InducedAttachTone = 0xf001304
        , Identification_View = 0xf000e9e
        , CPX_POW_S11_OPT_010_RP = 0xf000fc1
        , ADT_RP1 = 0xf001307
        , EXTPLT360_PT = 0xf000b88
        , ADT_RP2 = 0xf001308
        , PROP_PROT_RESP_TYPE9 = 0xf000914
        , Vendor_Specific = 0xf001381
        , ADT_RP4 = 0xf00130a
        , ODSP_TO_CPP_NOTIFICATION = 0xf00084f
        , ADT_RP7 = 0xf00130d
        , ADT_RP8 = 0xf00130e
        , ADT_RP9 = 0xf00130f
        , ADT_RP10 = 0xf001310
        , ADT_RP11 = 0xf001311
        , ADT_RP12 = 0xf001312
        , PTx_PowerCap = 0xf001315
        , ExtendedS3F4 = 0xf001316
        , AuthenticationDigest = 0xf001318
        , ReceivedPowerLevel2 = 0xf001319
        , SendConfiguration = 0xf00131a
        , IdentificationAck = 0xf00131b
        , CellPhoneManuIndication = 0xf00131c
        , ACKforGET_XID = 0xf00131d
        , ACKforGET_PLA2 = 0xf00131e
        , ACKforGET_PLA = 0xf00131f
        , RPPingButXIDOrPLA = 0xf001320
        , VoltageChangeIndication = 0xf001322
        , EndPower_Extra4 = 0xf001323
        , EndPower_Extra2 = 0xf001324
        , PowerModeExtCapabilities = 0xf000d2e
        , USER_DEF_IDR_43 = 0xf000a68
        , CCSID = 0xf001325
        , sigstrength = 0xf001327
        , Standard_Identification = 0xf001328
        , F_OP_V2 = 0xf000b25
        , Msg = 0xf00132b
        , RSP_ADT_WRITE_ACK = 0xf000a93
        , ADT_Odd_7 = 0xf00109d
        , EPP_ID = 0xf000da1
        , RenogotiateRequestPkt = 0xf00132c
        , XCE_CALRSP = 0xf000d35
        , USER_DEF_IDR_03 = 0xf000a60
        , Assert_SIG_0009 = 0xf00132d
        , CoilVoltagePKPK = 0xf00132e
        , PRx_ControlStatus = 0xf001330
        , IDT = 0xf000dad
        , Request_Authentication_Response_AC = 0xf001331
        , PROP_9E = 0xf001332
        , SRQgp = SRQgpPkt
        , GET_CHALLENGE_AUTH = Get_Challenge_Auth
        , ChainSum = 0xf001333
        , VEND_SPEC_MSG_xFF5F = 0xf001456
        , CertificateChunk = 0xf001334
        , DigSig_SignedMeasurements = 0xf001335
        , ReceivedPowerAdvancePacket_CEPT = 0xf001337
        , DataPacketRetransmitFailure = 0xf001339
        , Get_MSG_Digest_Request_MPP_103_34 = 0xf00110e
        , PRx_ChargeStatus = 0xf00133c
        , CAT = 0xf00133d
        , CommNak = 0xf00133e
        , SrQEn = 0xf00133f
        , SSReq = 0xf001340
        , QI_RP = 0xf000ae1
        , Received_Power_Packet_RP = 0xf001341
        , ReceivedPower_RP = Received_Power_Packet_RP
        , CE_NEGOTIATE = 0xf001342
        , ATN_RSP_35 = 0xf001344
        , StartUpConfigMsg = 0xf000ae9
        , GENERAL_DPR_53 = 0xf001346
        , REN_52 = 0xf001347
        , PTx_Capabilities = 0xf00134a
        , FSK_Parameters = 0xf00113c
        , DSRP = 0xf00134b
        , AckMssg = 0xf00134d
        , BPP_43752 = 0xf00134f
        , BPP_43775 = 0xf001350
        , NewRequestedPower = 0xf001306
        , ChargeCtrlErrExt = 0xf001352
        , Rp8_Strength = 0xf001354
        , PTx_End_Power_Transfer = 0xf000e26
        , ChargeCtrlMode = 0xf001355
        , srqen = 0xf00115a
        , OPTIONAL_CONFIGURATION = 0xf000c1d
        , AFC_ND_108 = 0xf001356
        , DIE_05_CloseTollerance = 0xf001358
        , MPP_REPORT = 0xf00125c
        , Pointer = 0xf00135f
        , DIE_05 = 0xf001359
        , SendInformationDown = 0xf00135a
        , QIMsg20B6_V1_0_ACK = 0xf00116c
        , PFD = 0xf001360
        , EPR_AC1_5_ENA = 0xf001361
        , SSPtupMode1 = 0xf001362
        , RP8_Received_power_Packet = 0xf00133b
        , DTH = 0xf000a89
        , SSMode1 = 0xf001363
        , RX_Power_ControlErrorPacket = 0xf001366
        , Rx_Power_Packet = 0xf001367
        , PTHP_StatusPacket = 0xf001369
        , CE_rem = 0xf00136a
        , CustomRectifiedPower = 0xf00136b
        , RptAverageLoadPw = 0xf00136c
        , RX_Power_ProxCPExtendedPacket = 0xf00136d
        , RX_Power_QSIAssertionPacket = 0xf00136e
        , DeltaTempOffset_MPP = 0xf001371
        , Not_Regulated = 0xf0010e8
        , DPTDataPacket_ADT_SET3 = 0xf000931
        , STARTUP_STATUS_MSG = 0xf000864
        , MAC_REG_ACTIVE_LOAD_CHARACTERIZATION_PROCE1 = 0xf001374
        , ReservedPacket_EE = 0xf00149f
        , TRequestIDsendID = 0xf000e83
        , MAC_PRU_CONTROL = 0xf001375
        , MPP_ENGINEERING = 0xf001376
        , MPP_TRANSFER = 0xf001377
        , MP_STATUS = 0xf001378
        , PT_230B = 0xf001379
        , Command_Status_ACK = 0xf000ff9
        , ND_230C = 0xf00137a
        , Digests_Wireless_Power_Transfer_5_With_Authentication = 0xf0010ee
        , MPP_LoadStep_Bx = 0xf00137b
        , CommandPayload = 0xf000e8f
        , MPP_CE_EPT_MAG_MPP_IN_RESTHYST = 0xf00137c
        , CEP_CMD = 0xf00137d
        , PROP_MAX_POWER_MPLA2 = 0xf00137e
        , PROP_MPLA2 = 0xf00137f
        , AMD = 0xf001380
        , IDENTIFICATION_DATA = 0xf000e04
        , Assertion_FORCE_RESPONSE_CHANGE = 0xf001382
        , MPP_ADC_END = 0xf000a74
        , RPP_ACK = 0xf001383
        , ProprietaryPacket1o = Proprietary_1o
        , Assertion_FOBLOCK = 0xf001384
        , CCH_DIGEST14 = 0xf001104
        , Assertion_FO_ERROR_MGMT = 0xf001385
        , ReceivedPowerControlLoopReplyFromPowerReceiver = 0xf001386
        , CapabilityResponse = 0xf000a19
        , ReceivedPowerControlLoopAlignmentForNonDUT = 0xf001387
        , ReceivedPowerControlLoopAlignmentFromPowerReceiver = 0xf001388
        , GP_TX_Proprietary_1 = 0xf001118
        , ExtCapacity = 0xf00138a
        , GetXXXX = 0xf00138b
        , PowerLossAlgorithm = 0xf00138c
        , PTstableData = 0xf00138d
        , TRT_Report_Request = 0xf00138f
        , POWER_CONTRACT_ESTABLISHED = 0xf000fbc
        , EPT2_65280 = 0xf001391
        , FSK_Cloak = 0xf001392
        , REPORT_PRX_MEAUSRED_OUT_POWER_IN_MW = 0xf001394
        , MsgAdRequest = 0xf00108d
        , REPORT_MEAUSRED_OUT_POWER = 0xf001395
        , REPORT_CLOAK = 0xf001396
        , REPORT_PRX_ID = 0xf001397
        , PtTxXID = 0xf001398
        , MPP_TestResponse = 0xf000da4
        , GetID = 0xf00139a
        , Ext_PTx_Extended_ID_Response = 0xf00139b
        , Report_ID = 0xf00139c
        , POWERTRANSFERPHASE_ASSERT = 0xf00139d
        , CLOAK_ASSERTION = 0xf00139e
        , GETXID = 0xf0013a0
        , qi_msg_invalid_response = 0xf0013a1
        , EndofLoadStepRamping = 0xf0004e3
        , qi_msg_ATN = 0xf0013a3
        , qi_msg_report = 0xf0013a4
        , RES235 = 0xf000ac3
        , VoltageRegulated = 0xf000ea5
        , XID_LONG = 0xf0013a7
        , MPP_PTX_XID = 0xf000c34
        , ASK_CLK_USERPROPRIATE_INLINE = 0xf0013a8
        , DETECT_PING_ANALOG = 0xf0013a9
        , ASK_CONTROL = 0xf0013ab
        , XPowerTransferPhaseEntered = 0xf000c59
        , QCOM_EXT_ID = 0xf0013ac
        , IdentificationMode_MPP = 0xf0013ad
        , SRQ_FreqSelection = 0xf000c37
        , MPP_INIT = 0xf0013ae
        , REG_0x37 = 0xf000f52
        , PTU_STATIC_RX_CAP = 0xf0013b0
        , MSG_PTXNFC = 0xf0009d1
        , PROP_DSR_POLL_Q_18_0 = 0xf0013b1
        , Sys_ModeTransit_PowTrans = 0xf0013bb
        , SADC_2_0_6_Extended = 0xf0013b2
        , Intlv_SADT_2_0_0 = 0xf0013b3
        , ShortRPP = 0xf0013b4
        , QIMSG_1_0_RP = 0xf000898
        , SDF_DEF_PKT = 0xf0013b5
        , MsgType_ADT_V12 = 0xf000aa9
        , EXTENDED_PWR_TXFER_STATUS_PKT = 0xf0013b6
        , SDF_ATTEN_PKT = 0xf0013b7
        , XCE_ID = 0xf000d9f
        , QIMSG_1_0_RP8 = 0xf000896
        , Sys_ModeTransit_PowTrans_zero = 0xf0013bd
        , QI_COMMAND = 0xf000e01
        , COMM_XCF = 0xf000aef
        , Sys_Streamer_Info_NBBPP = 0xf0013be
        , Sys_ModeTransit_PowTrans_session_switch = 0xf0013c1
        , Sys_ModeTransit_PowTrans_idle_NBBPP = 0xf0013c2
        , CS_XID = 0xf000cdf
        , Sys_ModeTransit_PowTrans_idle = 0xf0013c3
        , Sys_Streamer_Debug_NBBPP = 0xf0013c4
        , Sys_Streamer_Debug = 0xf0013c5
        , SADC_AUTH = 0xf0013c6
        , ATN_PRx2PTx_65361 = 0xf0013c9
        , ConfigureNAKPacket = 0xf001132
        , DynamicMessage = 0xf00123e
        , DSR_Poll_S2P_21 = 0xf0013ca
        , SAP_XmtrDataPhase_FF7F = 0xf0013cb
        , SS_DSR_PRx2PTx_FF81 = 0xf0013cc
        , Power_Levels_Accepted__PLA_ = 0xf0013ce
        , Assertions = 0xf0013cf
        , PlapxRequest = 0xf00123b
        , PT_Pwr = 0xf0013d0
        , XidReq = 0xf0013d1
        , MSG_TYPE_RPP_KEST = 0xf0013d3
        , CFG_NAK = 0xf0013d5
        , Power_Transfer_Phase_Entry = 0xf001028
        , SPT_Configuration_Packet = 0xf0013d6
        , SPP_SawtoothSwitching128To156_Packet = 0xf0013d7
        , SPP_Control_Error_Packet = 0xf0013d8
        , AST_MPP_OperatingFrequencyRemoved = 0xf0013da
        , EPT_reply = 0xf0013db
        , DigestsSrvcSpcfcRlyExt = 0xf000dd1
        , Enable_Power = 0xf00103a
        , FSK_Ping360 = 0xf0013dd
        , _WPC_ExecutionStart = 0xf000d7e
        , PrxPropBpSuc = 0xf0013de
        , PrxPropBpFail = 0xf0013df
        , PrxPropCepSuc = 0xf0013e0
        , PrxPropCepFail = 0xf0013e1
        , MPP_Offset = 0xf000d13
        , eMPP_powerTransmitterConfigurationPacket = 0xf000d09
        , PropDsrChange = 0xf0013e2
        , PropDsrRenegotiation = 0xf0013e3
        , PropPtPropDinternalignored = 0xf0013e5
        , ExtCtrlError = 0xf0013e6
        , CFG_1_6 = 0xf0010b2
        , XidUsage = 0xf000e37
        , MFI = 0xf0013e7
        , InterfaceECoilRef = 0xf0013e8
        , ExtControlError = 0xf0013e9
        , WPIDmiPkt = 0xf000e6b
        , RespPRxStatus = 0xf0013ea
        , AST_PRX_CTRL_ERR = 0xf0013a5
        , RespGetType = 0xf0013ed
        , F357_ID = 0xf0013ef
        , Reserved_0xFC31 = 0xf001175
        , F357_CONFIGURATION = 0xf0013f0
        , Q_ACKNOWLEDGEMENT = 0xf000f6f
        , F357_NEGOTIATION = 0xf0013f1
        , F357_ACK = 0xf0013f2
        , F357_PATTERN = 0xf0013f3
        , STOP_TRANSFER_FSK = 0xf0013f4
        , CoilEfficiency = 0xf0013f5
        , SingleByteReceivePower = 0xf0013f6
        , ExtPropPacket = 0xf00121e
        , ExtendedIDReply = 0xf0013f7
        , GTI_1a = 0xf000aba
        , QI_Config_Response_51 = 0xf000b2f
        , MPPXceIdeal = 0xf000c02
        , xceIdentityPkt = 0xf000be3
        , ConfigRestrictedMode = 0xf0013f8
        , flow025 = 0xf0013f9
        , Authentication_Response = 0xf0013fa
        , PowerLimitApplied = 0xf0013fc
        , MPLA_AC_DC_Current_Assertion = 0xf0013fd
        , PLA__2048 = 0xf0013fe
        , FCP_RGL = 0xf001279
        , CAT_None = 0xf0013ff
        , CAT_SS_MPP_PLA = 0xf001400
        , CAT_SS_MPP_NAK = 0xf001401
        , CAT_SS_MPP_Control_Error = 0xf001402
        , CAT_SS_MPP_ACK = 0xf001403
        , AssertionNumberDetected = 0xf001405
        , MPP_0xFF75 = 0xf001406
        , MsgType_FWAssersion_SS_Value = 0xf000aac
        , MPP_0xFF71 = 0xf001408
        , MPP_0xC000 = 0xf001409
        , Topology_Dynamic_Sw_Reg = 0xf00140b
        , SelectionRequestConfigurationID = 0xf00140d
        , JoinRequest_PT_to_PTU = 0xf00140e
        , PropPowerLevelAdvertisement = 0xf00140f
        , CALStartRequest = 0xf001410
        , EPP_xdScrq = 0xf000bfb
        , CALCaptureReport = 0xf001412
        , CalControlState = 0xf001413
        , FOD_PRx_DATA_7 = 0xf001414
        , FO_DETECTED_1057 = 0xf001415
        , PRU_PTx_Static_DynamicNegotiationPhase = 0xf001416
        , PRU_PRx_PID = 0xf001417
        , XCE_STABILIZED = 0xf001418
        , VRECT_VOLT_SET_POINT_VV_VI_VP = 0xf001419
        , PP_GAIN_IMPEDANCE = 0xf00141a
        , Com_PROP = 0xf00100b
        , Extended_Control_End_Power_Transfer = 0xf00140a
        , PWTX = 0xf001014
        , ATR_af59 = 0xf001063
        , ASSERTION_KEST = 0xf00141c
        , CALEndRequest = 0xf001411
        , ASSERTION_VIN_VCTX = 0xf00141d
        , PROPRIETARY_84 = 0xf00104c
        , Power_Txstatus = 0xf00141f
        , eMPP_powerTransmitterSignalStrengthPacket = 0xf000d06
        , PTXCMD3 = 0xf000f62
        , noErr = 0xf001421
        , Com_Control_Error = 0xf001423
        , xInternalControlInformation = 0xf001424
        , FOD_Statistics = 0xf001425
        , _0x000000 = 0xf001426
        , _0x00AAE8 = 0xf001427
        , _0x00AAE9 = 0xf001428
        , _0x00AAFF = 0xf001429
        , _0x0AAAA1 = 0xf00142a
        , _0x0AAAA2 = 0xf00142b
        , _0x000003 = 0xf00142d
        , _0x000005 = 0xf00142e
        , SystemStart = 0xf000ee2
        , Prop_Tx_Identification = 0xf00142f
        , ReceivedPowerSeg8 = 0xf001329
        , Event_Notification_Request_41 = 0xf00088b
        , PTXProprietary = 0xf000db3
        , RS = 0xf001430
        , ASS_DigPingSent = 0xf001432
        , ASS_DigPingEnd = 0xf001433
        , PTx_RectifiedPowerPacket = 0xf001434
        , PTx_EN = 0xf001435
        , CommunicationTerminated = 0xf001048
        , PCH_Protocol_Error_AssertionMsg = 0xf001437
        , MPPEOPEncodedInImpp = 0xf000b79
        , RESERVED_0x00 = 0xf001438
        , PTN_PowerTransfer_NotificationMsg = 0xf001439
        , CHS_8070 = 0xf00143b
        , ILL_CFG_Phase_Sent = 0xf000e29
        , _4105_assert_set = 0xf000e31
        , DP_Ack = 0xf00143d
        , DP_Nak = 0xf00143e
        , PTCAP = 0xf00143f
        , SignaltoRXOn = 0xf001441
        , AST_MPP_128kHzOperatingFrequencyAssertion = 0xf0013d9
        , ParameterFromIdentification = 0xf001442
        , PayloadNGMRequestReply = 0xf001443
        , C3T_Message = 0xf000edf
        , POWER_TRANSMITTER_MAX_POWER = 0xf000ec1
        , PTx_CAP_25w = 0xf001444
        , PRU_ACK = 0xf001445
        , PTX_RPREQ_RP = 0xf001446
        , PRU_RPSTAT = 0xf001447
        , SRQS = 0xf001448
        , NRT = 0xf001449
        , OTHER = Other
        , ANY_RX = 0xf00144b
        , DPTDataPacket_ADT_SET0 = 0xf000925
        , QIMsgPwr02 = 0xf00144d
        , QIMsgPwr21 = 0xf00144f
        , VEND_SPEC_MSG_xFF1E = 0xf001450
        , VEND_SPEC_MSG_xFF1F = 0xf001451
        , VEND_SPEC_MSG_xFF2E = 0xf001452
        , VEND_SPEC_MSG_xFF2F = 0xf001453
        , AC = 0xf001459
        , ReceivedPowerDataPacket = 0xf00145a
        , RXACK = 0xf00145b
        , RP8_AskList = 0xf00145d
        , Control_Error_0x03 = 0xf00145e
        , RP4756_Extended = 0xf00145f
        , EPT_DigitalPingResponse_CE_0x03 = 0xf001460
        , EPT_EndPowerTransfer_0x02 = 0xf001461
        , CEDuringPowerTransferPhase_0xF0F1 = 0xf001462
        , PTx_AuthenticationInit_AUT_0x15 = 0xf001463
        , Prw_8 = 0xf000f5f
        , ACK_0x01 = 0xf001465
        , EPP_PTRx_ADT_5 = 0xf0008cf
        , AcknowledgeAdditionalInformation_CR_0x08 = 0xf001468
        , MSG_NEGRES = 0xf000f6c
        , UNSPECIFIED = 0xf001469
        , PTX_CPX_DATA_MsgReject = 0xf000af6
        , msgCapabilityAck = 0xf00146b
        , msgCapabilityNak = 0xf00146c
        , QUAVILOR_SID_01_Packet = 0xf000afa
        , TransmitterPowerCapability = 0xf00146d
        , CHS_5BYTE = 0xf00146e
        , LoadRamp = 0xf000c81
        , PowermessageMultipingtype2 = 0xf000ea9
        , CRX_ATN = 0xf001470
        , PRU_PRX_DATA = 0xf0012d5
        , CET = 0xf001471
        , INCORRECT_PACKET = 0xf001472
        , IdendtificationPkt = 0xf001473
        , ExpandedIdentificationPkt = 0xf001474
        , NOTYPE = 0xf001475
        , RP_8_RAW_PWR_DATA = 0xf001476
        , PRx_Identification = 0xf001477
        , DEBUG_DEMODULATION_FREQUENCY = 0xf00112b
        , ProprietaryPacket1c = 0xf001478
        , ProprietaryPacket1d = 0xf001479
        , ProprietaryPacket2c = 0xf00147a
        , ProprietaryPacket5e = 0xf00147e
        , ProprietaryPacket8e = 0xf00147f
        , ProprietaryPacket9 = 0xf001481
        , DataResponse = 0xf001482
        , RP16 = 0xf001483
        , [System.ComponentModel.Description("PROP/1")] Prop1 = 0xf001484
        , PTx_PowerTransferStatus = 0xf000879
        , [System.ComponentModel.Description("PROP/2")] Prop2 = 0xf001485
        , [System.ComponentModel.Description("PROP/6_7")] Prop6_7 = 0xf001486
        , MPP_Default_Response = 0xf000b7c
        , [System.ComponentModel.Description("PROP/10")] Prop10 = 0xf001487
        , [System.ComponentModel.Description("PROP/11")] Prop11 = 0xf001488
        , Prop_8_4 = 0xf001489
        , [System.ComponentModel.Description("PROP/AD")] Prop_AD = 0xf00148a
        , SADT2 = 0xf001227
        , SADT1_1 = 0xf001223
        , REQUEST_POWER = 0xdb
        , PPTPROP1_ATTACH = 0xf0012ca
        , UnExpected_MSG = 0xf000ec8
        , Invalid_Checksum_Packet = 0xf000b6e
        , CFGFB = 0xf00119c
        , ReservedPacket_E4 = 0xf001495
        , ReservedPacket_E5 = 0xf001496
        , CapPckt = 0xf00134c
        , ReservedPacket_E7 = 0xf001498
        , ReservedPacket_E8 = 0xf001499
        , NegoPXIDPacket = 0xf000c45
        , dt_h2p_cmd_digresp_2 = 0xf000f99
        , ReservedPacket_E9 = 0xf00149a
        , ReservedPacket_EA = 0xf00149b
        , PowerTransfer_FreqModulationPkt_1 = 0xf0009fa
        , MPP_AcknowledgePacket = 0xf000dba
        , ReservedPacket_EB = 0xf00149c
        , ReservedPacket_FC_ReservedInstanceSetupRsp = 0xf00149d
        , ReservedPacket_EF = 0xf0014a0
        , ProprietaryData = 0xf000b03
        , ReservedPacket_F1 = 0xf0014a2
        , ReservedPacket_F2 = 0xf0014a3
        , ADT_Mode0_Rsp = 0xf0014a5
        , ADT_Mode1_Req = 0xf0014a6
        , Start_Service = 0xf001185
        , ADT_Mode1_Rsp = 0xf0014a7
        , ADT_Mode2_Req = 0xf0014a8
        , ADT_Mode2_Rsp = 0xf0014a9
        , ADT_Mode3_Req = 0xf0014aa
        , ADT_Mode4_Rsp = 0xf0014ad
        , ADT_Mode5_Req = 0xf0014ae
        , ADT_Mode5_Rsp = 0xf0014af
        , ADT_Mode7_Error_Rpt = 0xf0014b1
        , Prop7_Rsp = 0xf0014b2
        , Deactivation_f = 0xf001040
        , Prop6_Req = 0xf0014b3
        , PTU_FOD_REQ = 0xf0014b4
        , PTx_SwitchDownCommand = 0xf000b70
        , PTU_FOD_Rsp = 0xf0014b5
        , MSM_ServiceRequest = 0xf000b69
        , S_ADT_Mode0_Req = 0xf0014b6
        , S_ADT_Mode1_Req = 0xf0014b8
        , S_ADT_Mode2_Req = 0xf0014ba
        , S_ADT_Mode2_Rsp = 0xf0014bb
        , S_ADT_Mode3_Req = 0xf0014bc
        , SRC_ID_INFORMATIONPACKET = 0xf00128e
        , S_ADT_Mode4_Req = 0xf0014be
        , S_ADT_Mode4_Rsp = 0xf0014bf
        , HW_Prentdet = 0xf0012a0
        , DigitalPingResponse_RP_0x04 = 0xf001467
        , S_ADT_Mode5_Req = 0xf0014c0
        , S_ADT_Mode5_Rsp = 0xf0014c1
        , NAK_0x00 = 0xf001464
        , SRQ_prc_dac = 0xf000d6d
        , DFU_ADT_6o = 0xf001086
        , Prop_BB_RECTIFIER_CTRL_ERR_RPT = 0xf0014c2
        , PTXCMD0 = 0xf000f64
        , MPP_TX_MSG = 0xf000c4e
        , ADT_Mode7_ERR_RPT_TO_TX = 0xf0014c5
        , eUnlimitedSleep = 0xf0009c4
        , TXSelfTestCmd = 0xf00094f
        , PRU_CTRL_ERR_RPT_TO_TX = 0xf0014c8
        , CCH_DIGEST12 = 0xf001102
        , S_ADT_ParamBased = 0xf0014c9
        , PTxCPxPowerControlData = 0xf0009cb
        , AlertParamBased = 0xf0014cb
        , PTx_PLA_Power_Transfer_Contract_Payload = 0xf001399
        , MPP_Atn = 0xf000c0e
        , Digests_Power_Transfer_2 = 0xf0010e9
        , PropGet_Def = 0xf000d5f
        , RecmdFomtParamBased = 0xf0014cc
        , Sys_ModeTransit_PowTrans_session_switch_NBBPP = 0xf0013c0
        , Qi_Capabilities = 0xf000e12
        , Rqst = 0xf000a04
        , PRx_Poll = 0xf001393
        , Prop_FC = 0xf0014ce
        , EojSrqManualContinuePODMsg = 0xf000ed2
        , qControl_C3_TPR = 0xf000ad2
        , NOT_0_ACK = 0xf000c14
        , Emergency_Stop = 0xf00102e
        , Extended_ID_start_time = 0xf0014d0
        , Optional_information = 0xf0014d1
        , RxID = RXID
        , PowerTransmitterSignalStrength = 0xf0014d7
        , CloakReasonMppSpecifc = 0xf0014d8
        , GetPTxInfo = 0xf0014d9
        , PRL = 0xf000d8d
        , eFWStatusMsg = 0xf000b21
        , XID_PTx = 0xf0014da
        , ID_Cap = 0xf0014db
        , OpTest = 0xf0014dc
        , SED = 0xf000bf3
        , GRQCAPDataPckt = 0xf0014df
        , WirelessPowerIDData0 = 0xf0014e0
        , WirelessPowerIDData1 = 0xf0014e1
        , _0x000051 = 0xf0014e2
        , FW_XCE_To_Ideal_v2_2 = 0xf000d84
        , PRU_SRQRPD_SRQ_en = 0xf0014e3
        , PRX_GRQ_CAP = 0xf0014e4
        , PRX_WPID_150 = 0xf0014e5
        , PTX_Identification = PTX_ID
        , Unknown_Message = UndefinedMessage
        , Firmware_Checksum = 0xf0014e9
        , COEX = 0xf0014ea
        , PTX_Model_Info = 0xf0014eb
        , FOD_DPLOSS_ACCY = 0xf0014ec
        , DisableProtoMessage = 0xf0014ed
        , XCE_Ideal = XCEIdeal
        , CALIBRATION_COMAND = 0xf00f100
        , RpTData = 0xf00f101
        , MPP_NegoPhase_EOLXCE = 0xf003001
        , QUIETL_PLA_XCE_IDEAL = 0xf003002
        , QUIETM_PLA_XCE_IDEAL = 0xf003003
        , TPR_PeakCurrentMeasured = 0xf003004
        , Phase_CFG = 0xf003005
        , PowerXferPhase = 0xf003006
        , TEST_CTRL_STABILIZED = 0xf003007
        , TEST_SET_PRTC = 0xf003008
        , App_base_pwr_msg = 0xf003009
        , CentroidLoadState_msg = 0xf00300a
        , Chrg_status_msg = 0xf00300b
        , LoadRamping = 0xf00300c
        , MSG_CALC_ASSESMENT_DATA = 0xf00300d
        , QI_ASSERTION_IDEAL_POWER_TRANSFER = 0xf00300e
        , QI_ASSERTION_PWR_CONSISTENCY_CHECK = 0xf00300f
        , IdealVoltageMsg = 0xf003010
        , eCurrentBlockMsgs = 0xf003011
        , eQIVersionMsg = 0xf003012
        , PTX_POWERIDEAL = 0xf003013
        , ASSERTION_CE2RXPOWER_VREGBOOST_IDEAL = 0xf003014
        , ASSERTION_SOURCE_TO_RX_POWER_FULL = 0xf003015
        , MPP_FOD_PacketReceived = 0xf003016
        , MPP_FOD_VoltageData = 0xf003017
        , Iout_Zero_877 = 0xf003018
        , IDEAL_OP = 0xf003019
        , LoadStepEnd = 0xf00301a
        , MPPFSKMsgReceived = 0xf00301b
        , PrxMsgReceivedEnd = 0xf00301c
        , eMPP_CEIdealAssertion = 0xf00301d
        , eMPP_FOPackets = 0xf00301e
        , xlost = 0xf00301f
        , ExportCarrierFrequency = 0xf003020
        , Rx_IloadasInstructed = 0xf003021
        , XCEV_SentReceived = 0xf003022
        , MPP_LOAD_END = 0xf003023
        , MPP_MODULATION_SET_K_OFFSET = 0xf003024
        , Protocol_RxVoltageStable = 0xf003025
        , FOD_0 = 0xf003026
        , AssertVoltageReg = 0xf003027
        , XCEValidationings = 0xf003028
        , V2_S5_FOP = 0xf003029
        , RSP_ADT = 0xf0014ee
        , Power_Tx_Identification = PTX_ID
        , PwrTxIdentification = PTX_ID
        , AMSG_COIL_VTG = 0xf00302c
        , APP_TX2_GEN_PIN_REQUEST_START = 0xf00302d
        , A_6DVtgRespAssertion = 0xf00302e
        , ApplSoftLimitReached = 0xf00302f
        , Assertion_BSC_Change_Zero = 0xf003030
        , AverageFilteredVRECT = 0xf003031
        , BSUTPowerStatus = 0xf003032
        , BSUTcoilpowerremoved = 0xf003033
        , C3MsgID_EloadValueInd = 0xf003034
        , CoilCurrRMS_AssertHigh = 0xf003035
        , CoilVoltageCaptureStart = 0xf003036
        , CoilVoltageCollapsed = 0xf003037
        , CoilVoltageValidation = 0xf003038
        , EmptyLoad = 0xf003039
        , FWRemovalVoltageCoilCurrent = 0xf00303a
        , I_DCP_COIL_VOLTAGE_OFF = 0xf00303b
        , I_EPP_REMOVE_POWER = 0xf00303c
        , MSG_REQ_VTGCOIL_DEBUG = 0xf00303d
        , NomPwrExit_assertion = 0xf00303e
        , PACKET_ADT_ILLEGAL_MSG = 0xf00303f
        , PACKET_ADT_ILLEGAL_MSG_1 = 0xf003040
        , PACKET_CFG = 0xf003041
        , PKR_START = 0xf003042
        , PowerdetachTarget = 0xf003043
        , QCFG_Start = 0xf003044
        , ShutdownEnd = 0xf003045
        , StackPacket = 0xf003046
        , SystemStatus_Idle_ST15 = 0xf003047
        , T_SIGNAL_0884E = 0xf003048
        , TestAssertionIncluded = 0xf003049
        , TestExecutionStart = 0xf00304a
        , TurnOfCoilVtgForXms_1001 = 0xf00304b
        , Unknown_Packet_From_PTx = 0xf00304c
        , Unprompted_CoilVtg_HIGH = 0xf00304d
        , VoltageRegulation = 0xf00304e
        , VoltageRegulationMode = 0xf00304f
        , Voltage_Request = 0xf003050
        , Vrect_Change = 0xf003051
        , WAIT = 0xf003052
        , coilTVMeasurement1 = 0xf003053
        , PowerRemoved_Msg = PowerRemoved
        , FAShutdown_Msg = 0xf003055
        , ACTUAL_COIL_VOLTAGE_V = CoilVoltage
        , MSG_CoilVoltage = CoilVoltage
        , COIL_VTG_STATUS_UPDATE = CoilVoltage
        , AVR_COIL_VOLTAGE = CoilVoltage
        , AVR_DETACHED = BsutDetach
        , Adi_Open_Coil_Detected = BsutDetach
        , DIGITALPING_ILLEGALCONFIG = 0xf003056
        , OutOfRegulationPhase = 0xf003057
        , COIL_VOLTAGE_LOW = 0xf003058
        , InhibitCoil = 0xf003059
        , InductiveCoilVoltageTestPoint1MeasurementThreshold = 0xf00305a
        , SigStrengthStabalizedVtg = 0xf00305b
        , ASTID_VOLTAGE_ADJUSTMENT_BEGIN = 0xf00305c
        , eFWMsg_TriggerCapturedPkt = 0xf00305d
        , APPSPWR = 0xf00305e
        , ASSERTDETECTED = 0xf00305f
        , PHY_L_COIL1_VTG = CoilVoltage
        , _0xAB07 = 0xAB07
        , ASSR_UNPOWERED_TO_DETACH = 0xf003060
        , ASSSERS_HIGH = 0xf003061
        , BsutCoilPeaks = 0xf003062
        , COIL_CHANGE_QI_COMPLETE = 0xf003063
        , CoilTerminationDetctMsg = 0xf003064
        , CommandCE_SST = 0xf003065
        , CommandSST = 0xf003066
        , FW_LOG_COIL_VOLT_DET_ASSERTED = 0xf003067
        , FWcoilPowerState = 0xf003068
        , FWtoApp_CoilVoltage_Start = 0xf003069
        , MSG_PD_ON = 0xf00306a
        , MSG_RX_CFG = 0xf00306b
        , MSG_SENT = 0xf00306c
        , MSG_TPR_PD_ON = 0xf00306d
        , Mod_Coil_Ass = 0xf00306e
        , ModeSetDetachMsg = 0xf00306f
        , OFF_AC = 0xf003070
        , PHY_L_POWER_DETECTED = 0xf003071
        , PTAPacket = 0xf003072
        , Power_off = 0xf003073
        , QI_IDComplete = 0xf003074
        , QI_MSG_LOAD_STEP = 0xf003075
        , StartVRectReg = 0xf003076
        , Termination = 0xf003077
        , VCELL2 = 0xf003078
        , VCELL2_501 = 0xf003079
        , VS_5___Pulse_Magnet_Test_W1 = 0xf00307a
        , V_Coil_Up = 0xf00307b
        , powersignalmissing = 0xf00307c
        , DEVTP_VALIDATE = 0xf00307d
        , CheckRPTifDataSTF = 0xf00307e
        , INCOMPLETE = 0xf00307f
        , RP_DSR = 0xf003080
        , CoilVtgUpdatefmFWVal2 = 0xf003a03
        , FWProtocolAbsence = 0xf003a04
        , AstMSG_CoilVoltageCheckPeriod = 0xf003b01
        , CFG_FWImageInstall = 0xf003a02
    };
}
