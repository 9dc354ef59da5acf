using System;


namespace AppFrameWork
{
    /// <summary>
    /// Every member has an explicit value, so the order of members here does not affect any value.
    /// Because StringEnumConverter writes members by name, renaming a member changes the JSON that
    /// is produced and read back, even though its numeric value stays the same. NA is the one
    /// member written as "N/A", because its EnumMember value overrides the name. Values reach
    /// 0xF00000D, which is above 16 bits but still fits the default int. Short forms repeat across
    /// members, for example "WPID", "ID", "XID", "PLAP", "PROP/8" and "FSK Error", so a short form
    /// cannot be mapped back to a single member. Where a Header is given and differs from the
    /// value, as with 0xA8 on 0xFFA8, the enum value keeps members distinct when they share a
    /// header byte on the wire. For example, 0x23 is the header of both CAL_OP (0x23) and
    /// Mode_Select_Status (0xFF23).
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
        /// Nonzero MessageLength values rise in steps of 5.5 from 21.75: 21.75, 27.25, 32.75, 38.25
        /// and so on. So a member two steps up is 21.75 + 2 × 5.5 = 32.75. Members with a length of
        /// 0 carry no length of their own to decode by.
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
        [MessageLength(60.75)]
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
        /// From here to 0x1080, members have no PacketShortForm, so code that reads the short form
        /// must handle it being absent. All of these members have a length of 0.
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
        /// The Description "Load Set Done" differs from the member name, and JSON carries the name
        /// Load_Ramp_End, not the description.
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
        [MessageLength(21.75)]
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
        /// Here the Header equals the enum value (0x2C). Keep the two equal if the value changes,
        /// or the header byte and the enum will disagree.
        /// </summary>
        [PacketShortForm("CAL_ENTER")]
        [System.ComponentModel.Description("Enter Calibration")]
        [Header(0x2C)]
        [MessageLength(0)]
        CAL_ENTER = 0x2C,

        /// <summary>
        /// As with CAL_ENTER, the Header and the value are both 0x2D and should be changed
        /// together.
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
    };
}
