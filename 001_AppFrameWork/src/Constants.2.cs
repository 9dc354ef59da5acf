namespace AppFrameWork
{ 
    /// <summary>
    /// Numbering starts at 1, so Tx_Group_1_C through EyeDig take the values 1 to 12 in declaration
    /// order; inserting or reordering members shifts every later value.
    /// </summary>
    public enum HSADCUserDat
    {
        /// <summary>
        /// Explicit 1 keeps zero free, so a default-initialised HSADCUserDat matches no named
        /// member.
        /// </summary>
        Tx_Group_1_C = 1,
        Tx_Group_2_C,
        Tx_Group_3_C,
        Tx_Group_1_SRC,
        Tx_Group_2_SRC,
        Tx_Group_1_SNK,
        Tx_Group_3_SNK,
        BusIdle_Noise,
        Alt_0_1,
        Cont_Zer,
        BitRate,
        EyeDig,
        /// <summary>
        /// NONE is pinned to 15 rather than following EyeDig (12), so values 13 and 14 are unused
        /// and adding members after EyeDig cannot collide with NONE until 15 is reached.
        /// </summary>
        NONE = 15,
    }
    /// <summary>
    /// Members are implicit 0 to 3, with NONE last; casts from stored integers depend on this
    /// order.
    /// </summary>
    public enum HSADCVcVltLev
    {
        Min,
        Mid,
        Max,
        NONE
    }
    /// <summary>
    /// Set_Null is 0, so a default value of this type means Set_Null rather than NONE.
    /// </summary>
    public enum HW_PheripheralSet
    {
        Set_Null,
        Set_Load,
        Short_Command,
        Set_RLoad,
        NONE
    }
    /// <summary>
    /// READY is 0, so an unassigned HostState reads as READY, not ERROR.
    /// </summary>
    public enum HostState
    {
        READY,
        BUSY,
        ERROR
    }
    /// <summary>
    /// Not_Set is the last member (2), not the default; a zero value means Default.
    /// </summary>
    public enum IPConfigType
    {
        Default,
        Static,
        Not_Set
    }


    
    /// <summary>
    /// Members map names to the integers 0 to 5 in order, so zero casts to 0 and five to 5.
    /// </summary>
    public enum Index
    {
        zero,
        one,
        two,
        three,
        four, 
        five
    }

    /// <summary>
    /// Each member is a distinct single bit, so several assertions can be combined with bitwise OR
    /// in one value and tested with AND; the type has no Flags attribute, so ToString on a combined
    /// value prints a number rather than names.
    /// </summary>
    public enum Interrupt_Assertion
    {
        Intr_ObjectDetected = 0x00000001,
        Intr_ObjectRemoved = 0x00000002,
        Intr_ASKMod_PreambleDone = 0x00000004,
        Intr_ASKMod_HeaderDone = 0x00000008,
        Intr_ASKMod_MessageDone = 0x00000010,
        Intr_ASKMod_TX_Done = 0x00000020,
        Intr_FSK_DeMod_Start = 0x00000040,
        Intr_FSK_DeMod_Response_Receive = 0x00000080,
        Intr_FSK_DeMod_Data_Receive = 0x00000100,
        Intr_FSK_DeMod_RX_Error = 0x00000200,
        Intr_FSK_DeMod_Receiver_Response_Timeout = 0x00000400,
        Intr_FPGA_Timer0_Done = 0x00000800,
        Intr_FPGA_Timer1_Done = 0x00001000,
        Intr_FPGA_Timer2_Done = 0x00002000,
        /// <summary>
        /// Intr_MPkt_Tx_Done (0x4000) sits between Timer2 and Timer3, so the timer bits are not
        /// contiguous; do not compute a timer bit from its timer number.
        /// </summary>
        Intr_MPkt_Tx_Done = 0x00004000,
        Intr_FPGA_Timer3_Done = 0x00008000,
        Intr_FPGA_Timer4_Done = 0x00010000,
        Intr_Coil_Connected = 0x00020000,
        Intr_Coil_Disconnected = 0x00040000,

    }

    /// <summary>
    /// Each member carries a Description text for display; None is the zero value and is shown as
    /// "Unknown", so an unset failure reason reads as unknown.
    /// </summary>
    public enum Invalid_Execution
    {
        [System.ComponentModel.Description("Unknown")]
        None,
        [System.ComponentModel.Description("None of the power mode supports 25W")]
        NoModeSupports_25W,
        [System.ComponentModel.Description("Nego load after calibration is < 25W")]
        NegLoadAfterCalib_Less_Than_25W,
        [System.ComponentModel.Description("<2 Power mode available")]
        LessThanTwoPowerModeAvailable,
        [System.ComponentModel.Description("None of the power mode supports 15W")]
        NoneOfTheModeSupports_15W,
        [System.ComponentModel.Description("Nego load after Calibration is < 15W")]
        NegLoadAfterCalib_Less_Than_15W,
        [System.ComponentModel.Description("Negotiable load < 15W")]
        NegotiableLoad_Less_Than_15W,
        [System.ComponentModel.Description("Negotiated load does not match the requested potential power")]
        NegLoad_notmatch_requestpotentialpower,
        [System.ComponentModel.Description("Negotiable load > requested potential power")]
        Negload_greaterthan_requestpotentialpower,
        [System.ComponentModel.Description("Test timeout")]
        TestTimeout,
        [System.ComponentModel.Description("DPLoss parameter mismatch")]
        DPLossParameterMismatch,
        [System.ComponentModel.Description("Renegotiation not Found")]
        Renegotiation_not_Found,
        [System.ComponentModel.Description("GL not supported")]
        GL_not_supported,
        [System.ComponentModel.Description("Negotiated load lesser than requested potential power")]
        NegLoad_Lesserthan_RequestedPower,
        [System.ComponentModel.Description("Gain measurement timeout")]
        Gain_measurement_timeout,
        [System.ComponentModel.Description("Authentication timeout")]
        Auth_timeout,
        [System.ComponentModel.Description("Authentication failure")]
        Auth_failure,
        [System.ComponentModel.Description("Expected power level not reached")]
        expectedPower_not_reached,
        /// <summary>
        /// Values follow declaration order, so new reasons should be appended at the end to keep
        /// existing stored or compared values unchanged.
        /// </summary>
        [System.ComponentModel.Description("Potential power less than 25W")]
        Pot_Pow_lessthan25W ,
        [System.ComponentModel.Description("NAK response not found for PLA_2")]
        PLA2_Nak_resp_Not_found,
        [System.ComponentModel.Description("Calibration not supported by PTx")]
        calib_Not_suppBy_Ptx,
        [System.ComponentModel.Description("Calibration load timeout")]
        calib_Load_timeout,
        [System.ComponentModel.Description("Invalid prototype")]
        invalid_Prototype,
        [System.ComponentModel.Description("Power mode not supported")]
        powerModeNotsupp,
        [System.ComponentModel.Description("Calibration XCE Ideal timeout")]
        CalibrationXCEIdealTimeOut,
        [System.ComponentModel.Description("Negotiable load greater than expected power")]
        NegLoadGreaterthanExpectedPower,
        [System.ComponentModel.Description("Calibration FOD refresh limit")]
        CalibFOD_RefreshLimit,
        [System.ComponentModel.Description("Unexpected Response")]
        Unexpected_Response,
        [System.ComponentModel.Description("RCS Status Not Equal Max Voltage")]
        RCS_Status_Not_Equal_Max_Voltage,
        [System.ComponentModel.Description("Max Iteration Limit reached")]
        Max_Iteration_Limit_reached,
        [System.ComponentModel.Description("No Response For Inverter Packet")]
        No_Response_For_Inverter_Packet,
        [System.ComponentModel.Description("Configuration NAK Error Status Limit Reached")]
        CFG_Nak_Error_Status_Limit_reached,
        [System.ComponentModel.Description("Irect Jumper Not Connected")]
        Irect_Jumper_Not_Connected,
        [System.ComponentModel.Description("Negotiable Load power is less than Test Requirement Power")]
        Negotiable_Load_power_is_less_than_Test_Requirement_Power,
        [System.ComponentModel.Description("Potential Power greater than 15W")]
        Potential_Power_greater_than_15W,
        [System.ComponentModel.Description("Detach not observed after Illegal packet")]
        Illegal_Packet_No_Detach,
    }

    /// <summary>
    /// Values are explicit, 0 to 6, so reordering the members does not change any stored licence
    /// value. Each member pairs a ColorCode hex colour with a Description text.
    /// </summary>
    public enum LicenseType 
    {

        /// <summary>
        /// DEMO, EVAL and DEMO_DEVELOPER share the colour #ffe000, so colour alone cannot tell
        /// these three apart.
        /// </summary>
        [ColorCode("#ffe000")]
        [System.ComponentModel.Description("Demo License Activated")]
        DEMO = 0,

        [ColorCode("#ffe000")]
        [System.ComponentModel.Description("Evaluation License Activated")]
        EVAL = 1,

        [ColorCode("#8dc63f")]
        [System.ComponentModel.Description("Permanent License Activated")]
        ACTIVE = 2,

        [ColorCode("#a9a9a9")]
        [System.ComponentModel.Description("Not Activated - Contact BRIVATRA Support")]
        NOT_AVAILABLE = 3,

        [ColorCode("#ffe000")]
        [System.ComponentModel.Description("Developer Demo License Activated")]
        DEMO_DEVELOPER = 4,

        [ColorCode("#adc7fc")]
        [System.ComponentModel.Description("Developer Permanent License Activated")]
        PERM_DEVELOPER = 5,

        [ColorCode("#fcadb6")]
        [System.ComponentModel.Description("Not-Issued")]
        NOT_ISSUED = 6,
    }

    
    /// <summary>
    /// Ohm is 0, so an unset unit for the ping-phase load defaults to Ohm.
    /// </summary>
    public enum LoadDuringPingPhaseUnit
    {
        Ohm,
        mA

    }

    public enum LoadDuringPowerTransferPhaseUnit
    {
        Ohm,
        mA
    }

    /// <summary>
    /// Description texts carry the column heading and unit; member order is the column order,
    /// Timestamp first.
    /// </summary>
    public enum MPLA2TPT25W
    {
        [System.ComponentModel.Description("Timestamp [Sec]")]
        Timestamp,
        [System.ComponentModel.Description("Phase [deg]")]
        Phase,
        [System.ComponentModel.Description("AC Current [A]")]
        Itxrms,
        [System.ComponentModel.Description("Inverter Current [A]")]
        Iinv,
        [System.ComponentModel.Description("Inverter Voltage [V]")]
        InverterVoltage,
        [System.ComponentModel.Description("Tx Power [W]")]
        TxPower,
        [System.ComponentModel.Description("Ctx_Cclamp [nf]")]
        Ctx_Cclamp
    }

    /// <summary>
    /// Explicit values 0 and 1 keep the two control settings stable if members are added.
    /// </summary>
    public enum MPLA2_Co_Efficient_Config_Control
    {
        CRX_174 = 0,
        CRX_710 = 1
    }

    public enum MPLA2_Co_Efficient_Config_Data
    {
        Beta0,
        Beta1,
        Beta2
    }

    /// <summary>
    /// DM is -1, so FD, the zero value, is the default drive strength.
    /// </summary>
    public enum MPLA2_Co_Efficient_Config_DriveStrength
    {
        DM = -1,
        FD = 0,
        QD = 1
    }

    /// <summary>
    /// Beta2 here is the value 2 and is a separate member from Beta2 in
    /// MPLA2_Co_Efficient_Config_Data; the two are not interchangeable without a cast.
    /// </summary>
    public enum MPLA2_Co_Efficient_Config_Sign
    {
        Positive,
        Negative,
        Beta2
    }

    /// <summary>
    /// Description texts are the display labels; NONE is last, has no Description and ends the
    /// sequence.
    /// </summary>
    public enum MPLATPTPowerFieldGUI
    {
        [System.ComponentModel.Description("Power Mode")]
        POWERMODE,
        [System.ComponentModel.Description("Aux")]
        AUX,
        [System.ComponentModel.Description("Tuning Value")]
        CTX, 
        [System.ComponentModel.Description("Kest-value")]
        K, 
        [System.ComponentModel.Description("Fm Loss")]
        PFM, 
        [System.ComponentModel.Description("Circuit loss")]
        PCIRCUIT,
        [System.ComponentModel.Description("Coil loss")]
        PCOIL, 
        [System.ComponentModel.Description("Vin*Iin")]
        PINV, 
        [System.ComponentModel.Description("Inverter Voltage")]
        VIN,
        [System.ComponentModel.Description("Inverter Current")]
        IIN,
        [System.ComponentModel.Description("Frequency")]
        FREQUENCY,
        [System.ComponentModel.Description("Duty")]
        DUTY,
        [System.ComponentModel.Description("Phase")]
        PHASE,
        [System.ComponentModel.Description("Tx Power")]
        PPT,
        [System.ComponentModel.Description("PFO")]
        PFO,
        [System.ComponentModel.Description("Delta Power Loss")]
        DPLoss,
        [System.ComponentModel.Description("Received power")]
        PPR,
        [System.ComponentModel.Description("Rectified power")]
        PRECT,
        [System.ComponentModel.Description("Negotiable Load Power")]
        PLNEG,
        [System.ComponentModel.Description("Rectified Voltage")]
        VRECT,
        [System.ComponentModel.Description("Rectified Current")]
        IRECT,
        [System.ComponentModel.Description("Signal strength value")]
        SSV,
        [System.ComponentModel.Description("XCE")]
        XCE,
        [System.ComponentModel.Description("CE")]
        CE,
        [System.ComponentModel.Description("Efficiency")]
        EFFICIENCY,
        NONE
    }
    /// <summary>
    /// Values are bit masks, so several settings can be combined with OR; some members are
    /// themselves combinations of others.
    /// </summary>
    public enum MPP_Coil_Modulation
    {
        [System.ComponentModel.Description("4.7nF")]
        _4_7NF = (1 << 0),
        /// <summary>
        /// _6_8NF is bits 2 and 0 (value 5), the same bits as _2_2NF OR _4_7NF, so a mask holding
        /// both of those also equals _6_8NF.
        /// </summary>
        [System.ComponentModel.Description("6.8nF")]
        _6_8NF = (1 << 2) | (1 << 0),
        [System.ComponentModel.Description("33nF")]
        _33nF = (1 << 1),
        [System.ComponentModel.Description("2.2nF")]
        _2_2NF = (1 << 2),
        [System.ComponentModel.Description("3.3nF")]
        _3_3nF = (1 << 3),
        [System.ComponentModel.Description("18nF")]
        _18nF = (1 << 4),
        [System.ComponentModel.Description("8.2nF")]
        _8_2nF = (1 << 5),
        [System.ComponentModel.Description("220ohms")]
        _220R = (1 << 8),
        [System.ComponentModel.Description("470ohms")]
        _470R = (1 << 9),
        [System.ComponentModel.Description("991ohms")]
        _991R = (1 << 10),
        [System.ComponentModel.Description("270ohms")]
        _270R = (1 << 11),
        [System.ComponentModel.Description("ASK_DC_Mod")]
        ASK_DC_Mod = (1 << 16),
        /// <summary>
        /// Mod_24_9nF is 0x10 + 0x05 = 21, the bits of _18nF, _2_2NF and _4_7NF together, so an
        /// enum lookup of 21 returns this name, not the three.
        /// </summary>
        [System.ComponentModel.Description("Mod_24_9nF")]
        Mod_24_9nF = 0x10 + 0x05,
        /// <summary>
        /// Mod_150_Ohm is bits 11, 10 and 9 (value 3584), the OR of _270R, _991R and _470R.
        /// </summary>
        [System.ComponentModel.Description("Mod_150_Ohm")]
        Mod_150_Ohm = (1 << 11) | (1 << 10) | (1 << 9),
    }

    /// <summary>
    /// Start and Stop bracket the data fields and have no Description; report fields are the
    /// members strictly between them, in declaration order.
    /// </summary>
    public enum MPP_ReportDataFields
    {
        Start,
        /// <summary>
        /// Members are implicit, so each field's value is its position after Start; inserting a
        /// field shifts all later values and the report order.
        /// </summary>
        [System.ComponentModel.Description("DP1_128k_Vrect")]
        DP1_128k_Vrect,
        [System.ComponentModel.Description("DP1_128k_freq (kHz)")]
        DP1_128k_freq,
        [System.ComponentModel.Description("DP1_128k_ASK (SIG? Y/N)")]
        DP1_128k_ASK,
        [System.ComponentModel.Description("DP2_128k_Vrect")]
        DP2_128k_Vrect,
        [System.ComponentModel.Description("DP2_128k_freq")]
        DP2_128k_freq,
        [System.ComponentModel.Description("DP2_128k_ASK (SIG? Y/N)")]
        DP2_128k_ASK,
        [System.ComponentModel.Description("ID_128k_major_ver")]
        ID_128k_major_ver,
        [System.ComponentModel.Description("ID_128k_minor_ver")]
        ID_128k_minor_ver,
        [System.ComponentModel.Description("ID_128K_EXT")]
        ID_128K_EXT,
        [System.ComponentModel.Description("Conf1_128k_start_Vrect")]
        Conf1_128k_start_Vrect,
        [System.ComponentModel.Description("Conf1_128k_start_phase_duty_estimate")]
        Conf1_128k_start_phase_duty_estimate,
        [System.ComponentModel.Description("Conf1_128k_freq")]
        Conf1_128k_freq,
        [System.ComponentModel.Description("Conf1_128k_final_Vrect")]
        Conf1_128k_final_Vrect,
        [System.ComponentModel.Description("Conf1_128k_final_phase_duty_estimate")]
        Conf1_128k_final_phase_duty_estimate,
        [System.ComponentModel.Description("XID_128k_RESTRICTED")]
        XID_128k_RESTRICTED,
        [System.ComponentModel.Description("XID_128k_PREF_FREQ")]
        XID_128k_PREF_FREQ,
        [System.ComponentModel.Description("XID_128k_VRECT")]
        XID_128k_VRECT,
        [System.ComponentModel.Description("XID_128k_A0_RX")]
        XID_128k_A0_RX,
        [System.ComponentModel.Description("XID_128k_A1_RX")]
        XID_128k_A1_RX,
        [System.ComponentModel.Description("XID_128k_KTH_RX")]
        XID_128k_KTH_RX,
        [System.ComponentModel.Description("MPP-ACK Pattern (Receive Pattern? Y/N)")]
        MPP_ACK_Pattern,
        [System.ComponentModel.Description("SRQ/freqsel  Response(ACK/NAK)")]
        SRQ_freqsel_Response,
        [System.ComponentModel.Description("SRQ/rep Response (ACK/NAK)")]
        SRQ_rep_Response,
        [System.ComponentModel.Description("SRQ/rep (Re-ping delay Value)")]
        SRQ_rep,
        /// <summary>
        /// SRQ_en_Response and SRQ_en_Response_360 have the same Description text, so a lookup by
        /// text alone returns the first match.
        /// </summary>
        [System.ComponentModel.Description("SRQ/en Response (ACK/NAK)")]
        SRQ_en_Response,
        [System.ComponentModel.Description("EPT/rep  (Shutdown? Y/N)")]
        EPT_rep,
        [System.ComponentModel.Description("re-ping time")]
        re_ping_time,
        [System.ComponentModel.Description("DP1_360k_Vrect")]
        DP1_360k_Vrect,
        [System.ComponentModel.Description("DP1_360k_freq")]
        DP1_360k_freq,
        [System.ComponentModel.Description("DP1_360k_ASK (SIG? Y/N)")]
        DP1_360k_ASK,
        [System.ComponentModel.Description("Conf1_360k_Vrect")]
        Conf1_360k_Vrect,
        [System.ComponentModel.Description("Conf1_360k_freq")]
        Conf1_360k_freq,
        [System.ComponentModel.Description("XID_360k_RESTRICTED")]
        XID_360k_RESTRICTED,
        [System.ComponentModel.Description("XID_360k_PREF_FREQ")]
        XID_360k_PREF_FREQ,
        [System.ComponentModel.Description("XID_360k_VRECT")]
        XID_360k_VRECT,
        [System.ComponentModel.Description("XID_360k_A0_RX")]
        XID_360k_A0_RX,
        [System.ComponentModel.Description("XID_360k_A1_RX")]
        XID_360k_A1_RX,
        [System.ComponentModel.Description("XID_360k_KTH_RX")]
        XID_360k_KTH_RX,
        [System.ComponentModel.Description("PCH_360k (sent from PRx Y/N)")]
        PCH_360k,
        /// <summary>
        /// MPP_ACK_Pattern_360 is separate from MPP_ACK_Pattern but shares most of its Description
        /// text.
        /// </summary>
        [System.ComponentModel.Description("MPP-ACK Pattern")]
        MPP_ACK_Pattern_360,
        [System.ComponentModel.Description("MPP PRx Cap (ACK/NAK)")]
        MPP_PRx_Cap,
        [System.ComponentModel.Description("PLAP_G_COIL_R")]
        PLAP_G_COIL_R,
        [System.ComponentModel.Description("Receive Power Gain Response (ACK/NAK)")]
        Receive_Power_Gain_Response,
        [System.ComponentModel.Description("XCAP_Potential_Load_Power")]
        XCAP_Potential_Load_Power,
        [System.ComponentModel.Description("XCAP_Negotiable_Load_Power")]
        XCAP_Negotiable_Load_Power,
        [System.ComponentModel.Description("SRQ/rp  Response(ACK/NAK)")]
        SRQ_rp_Response,
        [System.ComponentModel.Description("SRQ/egpl Response (ACK/NAK)")]
        SRQ_egpl_Response,
        [System.ComponentModel.Description("SRQ/egph Response (ACK/NAK)")]
        SRQ_egph_Response,
        [System.ComponentModel.Description("SRQ/en Response (ACK/NAK)")]
        SRQ_en_Response_360,
        [System.ComponentModel.Description("Guaranteed Load Power_5W")]
        Guaranteed_Load_Power_5W,
        [System.ComponentModel.Description("XCE Response (ACK/NAK)")]
        XCE_Response,
        [System.ComponentModel.Description("PLAX Response (ACK/NAK)")]
        PLAX_Response,
        [System.ComponentModel.Description("Guaranteed Load Power_5W @(r z)=(0 0)mm")]
        Guaranteed_Load_Power_5W_0_0,
        [System.ComponentModel.Description("Guaranteed Load Power_10W@(r z)=(0 0)mm")]
        Guaranteed_Load_Power_10W_0_0,
        [System.ComponentModel.Description("Guaranteed Load Power_15W @(r z)=(0 0)mm")]
        Guaranteed_Load_Power_15W_0_0,
        [System.ComponentModel.Description("Guaranteed Load Power_5W @(r z)=(2 2)mm")]
        Guaranteed_Load_Power_5W_2_2,
        [System.ComponentModel.Description("Guaranteed Load Power_10W @(r z)=(2 2)mm")]
        Guaranteed_Load_Power_10W_2_2,
        [System.ComponentModel.Description("Guaranteed Load Power_15W @(r z)=(2 2)mm")]
        Guaranteed_Load_Power_15W_2_2,
        [System.ComponentModel.Description("Guaranteed Load Power_5W @(r z)=(4 3)mm")]
        Guaranteed_Load_Power_5W_4_3,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@5W and Ppr'=Ppr-116mW (0 0)")]
        FOD_5W_PPr_116W_0_0,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@10W and Ppr'=Ppr-116mW (0 0)")]
        FOD_10W_PPr_116W_0_0,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@15W and Ppr'=Ppr-148mW (0 0)")]
        FOD_15W_PPr_148W_0_0,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@5W and Ppr'=Ppr-414mW (0 0)")]
        FOD_5W_PPr_414W_0_0,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@10W and Ppr'=Ppr-414mW (0 0)")]
        FOD_10W_PPr_414W_0_0,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@10W and Ppr'=Ppr-622mW (0 0)")]
        FOD_10W_PPr_622W_0_0,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@15W and Ppr'=Ppr-622mW (0 0)")]
        FOD_15W_PPr_622W_0_0,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@5W and Ppr'=Ppr-116mW (2 2)")]
        FOD_5W_PPr_116W_2_2,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@10W and Ppr'=Ppr-116mW (2 2)")]
        FOD_10W_PPr_116W_2_2,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@15W and Ppr'=Ppr-148mW (2 2)")]
        FOD_15W_PPr_148W_2_2,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@5W and Ppr'=Ppr-414mW (2 2)")]
        FOD_5W_PPr_414W_2_2,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@10W and Ppr'=Ppr-414mW (2 2)")]
        FOD_10W_PPr_414W_2_2,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@10W and Ppr'=Ppr-622mW (2 2)")]
        FOD_10W_PPr_622W_2_2,
        [System.ComponentModel.Description("Throttling or Power disconnection during PRx@15W and Ppr'=Ppr-622mW (2 2)")]
        FOD_15W_PPr_622W_2_2,
        [System.ComponentModel.Description("Restricted to Full MPP transition with interrupt")]
        Restricted_to_Full_MPP_transition_with_interrupt,
        [System.ComponentModel.Description("Restricted to Full MPP transition without interrupt")]
        Restricted_to_Full_MPP_transition_without_interrupt,
        [System.ComponentModel.Description("Load Step")]
        Load_Step,
        [System.ComponentModel.Description("Load Dump")]
        Load_Dump,
        [System.ComponentModel.Description("OVP")]
        OVP,
        [System.ComponentModel.Description("PRx EOP/cloak")]
        PRx_EOP_cloak,
        [System.ComponentModel.Description("Cloak duration (tcloak)")]
        Cloak_duration,
        [System.ComponentModel.Description("Detect ping duration (tcloakdetect)")]
        Detect_ping_duration,
        Stop,
    }
  
    /// <summary>
    /// Values start at 1, so a default zero ImpedanceCoilType matches no named coil.
    /// </summary>
    public enum ImpedanceCoilType
    {
        [System.ComponentModel.Description("LI-Coil")]
        LI_Coil = 1,
        [System.ComponentModel.Description("S-RRC")]
        S_RRC = 2,
        [System.ComponentModel.Description("Thin-BG")]
        Thin_BG = 3,
    }

}
