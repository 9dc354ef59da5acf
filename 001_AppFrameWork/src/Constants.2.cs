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
        , LOAD_CELL = 5
        , RLOAD_BOX = 6
        , APEC_Task = 7
        , Short_Fixture = 8
        , ELOAD = 9
        , Short = 10
        , CEE = 11
        , TPR_Short_Ctrl_Board = 12
    }
    /// <summary>
    /// READY is 0, so an unassigned HostState reads as READY, not ERROR.
    /// </summary>
    public enum HostState
    {
        READY,
        BUSY,
        ERROR
        , Busy = BUSY
        , Error = ERROR
        , Ready = READY
        , Idle = 3
        , CONFIGSTATE = 4
        , RUNSTATE = 5
        , TEST_EXECUTING = 6
        , IDLE_READY = 7
        , Executing = 8
        , Running = 9
        , RUNNING = Running
        , NotRunning = 10
        , Stopped = 11
        , In_Test = 12
        , Available = 13
        , InProgress = 14
        , Completed = 15
        , STANDBY = 16
        , Standby = STANDBY
        , TESTEXEC = 17
        , Tx = 18
        , FREE = 19
        , IsIdle = 20
        , IsBusy = 21
        , TRANSFERPOWER = 22
        , RUN = 23
        , HOME = 24
        , Waiting = 25
        , ReadyToConf = 26
        , TestExecInProg = 27
        , TestCaseRunning = 28
    }
    /// <summary>
    /// Not_Set is the last member (2), not the default; a zero value means Default.
    /// </summary>
    public enum IPConfigType
    {
        Default,
        Static,
        Not_Set
        , LocalHost = 3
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
        E_CONNECT_DIRECT_EXTERNAL_POWER_ERROR = 36,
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
        , mW = 2
        , Ohms = 3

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
        , FALLBACK = 26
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
        _128Khz_8Khz_FSK = 65537,
        _360Khz_50_FSK = 65538,
        Voltage_18V = 65539,
        Percent_75 = 65540,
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
        [System.ComponentModel.Description("PLAX Response (ACK/NAK)")]
        PLAX_response = PLAX_Response,
        [System.ComponentModel.Description("ID_128k_major_ver")]
        ID_128k_MajorVer = ID_128k_major_ver,
        [System.ComponentModel.Description("ID_128k_minor_ver")]
        ID_128k_MinorVer = ID_128k_minor_ver,
        [System.ComponentModel.Description("SRQ/rep (Re-ping delay Value)")]
        REP_SRQ = SRQ_rep,
        Fullmode_DP1_Ping_Duration = 83,
        Fullmode_Duty_start = 84,
        Fullmode_128kHz_Phase_Start_Frequency = 85,
        Fullmode_DP1_Signal_Strength = 86,
        Fullmode_Digitalping_Duration = 87,
        Fullmode_Digitalping_Frequency = 88,
        Full_Mode_128kHz_Retuning_Detected = 89,
        ID_CFG_phase_start_DutyCycle = 90,
        ID_Mfg_Code = 91,
        BasicID = 92,
        PrimaryPingFrequency = 93,
        Trip_Point = 94,
        Anti_Tamper = 95,
        Enhanced_Retune_Available = 96,
        Base_ID_Protocol = 97,
        Power_Class = 98,
        Power_Class2 = 99,
        DigitalPingCode = 100,
        ID_CFG_phase_start_Duration = 101,
        ID_CFG_phase_start_Frequency = 102,
        ID_CFG_phase_stop_Duration = 103,
        ProprietoryNote = 104,
        ACK_response_for_freqSel = 105,
        Reping_Delay = 106,
        ACK_response_for_rep = 107,
        ACK_response_for_en = 108,
        RectifierDutyChange = 109,
        DP1_363kHz_Signal_Strength = 110,
        Repping_timing = 111,
        DP1_363kHz_Ping_Duration = 112,
        DP1_339kHz_Ping_Frequency = 113,
        Digital_Ping_Operating_Frequency = 114,
        ID_CFG_363kHz_Ping_phase_start_Duration = 115,
        Fullmode_DP1_MFGCode_Response = 116,
        Trip_Point_399 = 117,
        Anti_Tamper_399 = 118,
        Enhanced_Retune_Available_399 = 119,
        Base_ID_Protocol_399 = 120,
        Power_Class_399 = 121,
        Power_Class2_399 = 122,
        DigitalPingCode_399 = 123,
        HP_Access_for_Digital_Ping = 124,
        XCAP_response = 125,
        NegPhase_363kHz_GetResponseOf_XCAP_PLAPavail = 126,
        PLAPX_response = 127,
        PLAPX_DislayPotLoad = 128,
        PLAPX_DislayNeg_Load = 129,
        _363kHz_Neg_SRQ_rp = 130,
        Predicted_Power_Loss_Qual_Method_363kHz = 131,
        egpl_363kHz_Neg_SRQ_egpl = 132,
        neg363_SRQ_en_response = 133,
        PLAX_1C_response = 134,
        Plugfest2_363kHz_PTX_out_Potential = 135,
        Plugfest2_363kHz_PRX_out_Potential = 136,
        Plugfest2_363kHz_PRX_out_Regulated = 137,
        Plugfest2_358kHz_PTX_out_Potential = 138,
        Plugfest2_358kHz_PRX_out_Potential = 139,
        Plugfest2_358kHz_PRX_out_Regulated = 140,
        Plugfest2_157kHz_PTX_out_Potential = 141,
        Plugfest2_157kHz_PRX_out_Potential = 142,
        Plugfest2_157kHz_PRX_out_Regulated = 143,
        Plugfest2_139kHz_PTX_out_Potential = 144,
        Plugfest2_139kHz_PRX_out_Potential = 145,
        Plugfest2_139kHz_PRX_out_Regulated = 146,
        Plugfest2_121kHz_PTX_out_Potential = 147,
        Plugfest2_121kHz_PRX_out_Potential = 148,
        Plugfest2_121kHz_PRX_out_Regulated = 149,
        Plugfest2_383kHz_PTX_out_Potential = 150,
        Plugfest2_383kHz_PRX_out_Potential = 151,
        Plugfest2_383kHz_PRX_out_Regulated = 152,
        Plugfest2_403kHz_PTX_out_Potential = 153,
        Plugfest2_403kHz_PRX_out_Potential = 154,
        Plugfest2_403kHz_PRX_out_Regulated = 155,
        Ping_128_First_rectifiedVoltage = 156,
        StartPhase_Duty = 157,
        Start_Op_Freq = 158,
        StartReportvalue87H = 159,
        Ping_128_Second_rectifiedVoltage = 160,
        End_Op_Freq = 161,
        DP2PktReceived = 162,
        ConfirmtPhaseACK_For_ID_PKT_Duty = 163,
        ConfPhase_ID_MinVersion = 164,
        ConfPhase_ID_MajVersion = 165,
        ConfPhase_ID_ExtID = 166,
        ConfPhase_XID_VoutMax = 167,
        ConfPhase_XID_VoutMin = 168,
        ConfPhase_XID_IoutMax = 169,
        ConfPhase_XID_PotPwr = 170,
        ConfPhase_XID_NegPwr = 171,
        ConfPhase_XID_CoilCoilId = 172,
        ConfRectifiedVoltage_128_Start = 173,
        ConfFrequency_128_Start = 174,
        ConfRectifiedVoltage_128_End = 175,
        ConfPhase_XID_MaskAck = 176,
        ConfPhase_SRQ_VRect_Ack = 177,
        ConfPhase_SRQ_Reping_Delay = 178,
        ConfPhase_SRQ_VRep_Ack = 179,
        ConfPhase_SRQ_En_Ack = 180,
        PT_Phase_Power_Out_Power = 181,
        First_Nego_Phase_ID_PktReceived = 182,
        First_Nego_Phase_RepiState = 183,
        First_Nego_Phase_Ping360_RectifiedVoltage = 184,
        First_Nego_Phase_Ping360_Op_Freq = 185,
        Conf_360_Op_Freq = 186,
        Second_Neg_Phase_Conf_time_360_RectifiedVoltage = 187,
        Second_Neg_Phase_Conf_time_360_conf_ack = 188,
        Second_Neg_Phase_Conf_time_360_XID_Voutmax = 189,
        Second_Neg_Phase_Conf_time_360_XID_Voutmin = 190,
        Second_Neg_Phase_Conf_time_360_XID_IoutMax = 191,
        Second_Neg_Phase_Conf_time_360_XID_PpMax = 192,
        Second_Neg_Phase_Conf_time_360_XID_P_Neg = 193,
        Conf_Phase_XID_360_CoilID = 194,
        Conf_Phase_PCH_360_SSP_Nego = 195,
        Second_Nego_Phase_cap_request_Ack_write_max = 196,
        Second_Nego_Phase_GetRequest_PLAP_Value = 197,
        Second_Nego_Phase_GetRequest_Ack_PLAP = 198,
        Second_Nego_Phase_GetRequest_Ack_MIN_POW = 199,
        Second_Nego_Phase_GetRequest_Ack_MAX_POW = 200,
        Second_Nego_Phase_SRQ_RP_Ack = 201,
        Second_Nego_Phase_SRQ_EGPL_Value = 202,
        Second_Nego_Phase_SRQ_EGPL_Ack = 203,
        Second_Nego_Phase_SRQ_EN_Ack = 204,
        PT_phase_360_XC_E_Ack = 205,
        PT_phase_360_XC_PLAX_Ack = 206,
        Conf_Phase_PCH_360_Active_Current = 207,
        Conf_Phase_PCH_360_Active_Current_Scale = 208,
        Conf_Phase_PCH_360_Active_Current_V2 = 209,
        Conf_Phase_PCH_360_PDNC = 210,
        Conf_Phase_PCH_360_PDNC_Scale = 211,
        Conf_Phase_PCH_360_CP = 212,
        Conf_Phase_PCH_360_Tabt = 213,
        Conf_Phase_PCH_360_Tsol = 214,
        Conf_Phase_PCH_360_Tpgp = 215,
        Conf_Phase_PCH_360_Tabt_2 = 216,
        Conf_Phase_PCH_360_Tsol_2 = 217,
        Conf_Phase_PCH_360_Tpgp_2 = 218,
        Conf_Phase_PCH_360_VHL_Max = 219,
        Conf_Phase_PCH_360_VHL_Min = 220,
        Conf_Phase_PCH_360_AxisA = 221,
        Conf_Phase_PCH_360_AxisA_2 = 222,
        Conf_Phase_PCH_360_AxisB = 223,
        Conf_Phase_PCH_360_AxisB_2 = 224,
        Conf_Phase_PCH_360_RPP_Act = 225,
        Conf_Phase_PCH_360_RPP_Act_2 = 226,
        Conf_Phase_PCH_360_RPP_Act_3 = 227,
        Item53 = 228,
        Item54 = 229,
        Item55 = 230,
        Item60 = 231,
        Item61 = 232,
        Item62 = 233,
        Item63 = 234,
        Item64 = 235,
        Item65 = 236,
        Item66 = 237,
        Item52 = 238,
        Item51 = 239,
        Item56 = 240,
        Item57 = 241,
        Item58 = 242,
        Item59 = 243,
        Item67 = 244,
        Item68 = 245,
        Item69 = 246,
        Item70 = 247,
        Item71 = 248,
        Item72 = 249,
        Item73 = 250,
        TestMaxLoadPowerorRPP_5W = 251,
        TestMaxLoadPowerorRPP_10W = 252,
        TestMaxLoadPowerorRPP_15W = 253,
        Test_Detach_FOD_Throttling_116_5W = 254,
        Test_Detach_FOD_Throttling_116_10W = 255,
        Test_Detach_FOD_Throttling_148_15W = 256,
        Test_Detach_FOD_Throttling_414_5W = 257,
        Test_Detach_FOD_Throttling_414_10W = 258,
        Test_Detach_FOD_Throttling_622_10W = 259,
        Test_Detach_FOD_Throttling_622_15W = 260,
        Test_Detach_PLAResponse_5W = 261,
        Test_Detach_XCEResponse_5W = 262,
        Test_Detach_FOD_414_5W = 263,
        Test_Detach_FOD_414_10W = 264,
        Test_Detach_FOD_622_10W = 265,
        Test_Detach_FOD_622_15W = 266,
        Test_Detach_FOD_195_15W = 267,
        Test_Detach_FOD_245_15W = 268,
        Test_Detach_FOD_310_15W = 269,
        Test_Detach_FOD_385_15W = 270,
        Test_Detach_FOD_128_20W = 271,
        Test_Detach_FOD_206_20W = 272,
        Test_Detach_FOD_262_20W = 273,
        MPP_FOD_Throttling_Power_Disconnection_GP_5_pass_fail = 274,
        MPP_FOD_Throttling_Power_Disconnection_GP_10_pass_fail = 275,
        MPP_FOD_Throttling_Power_Disconnection_GP_15_pass_fail = 276,
        MPP_FOD_throttle_detach_NAK_GP_5 = 277,
        MPP_FOD_throttle_detach_NAK_GP_10 = 278,
        MPP_FOD_throttle_detach_NAK_GP_15 = 279,
        MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_pass_fail = 280,
        MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_GP_10_pass_fail = 281,
        MPP_FOD_Throttling_Power_Disconnection_readytoPLAXresponse_pass_fail = 282,
        MPP_FOD_Throttling_Power_Disconnection_Phase_parameters_overshoot_pass_fail = 283,
        MPP_FOD_Throttling_Power_Disconnection_number_of_PT_phase_FOD_events_pass_fail = 284,
        MPP_FOD_Throttling_Power_PT_Phase_FOD_count_Load_Sense = 285,
        MPP_Default_Load_Guaranteed_Power = 286,
        MPP_Default_Load_Guaranteed_Power_validation = 287,
        MPP_FOD_Throttling_Power_Disconnection_Default_load_pass_fail = 288,
        MPP_PT_Phase_FOD_count_Load_Sense_3 = 289,
        MPP_PT_Phase_FOD_count_GP_5 = 290,
        MPP_PT_Phase_FOD_count_GP_10 = 291,
        MPP_PT_Phase_FOD_count_GP_15 = 292,
        MPP_FOD_Throttling_Power_Disconnection_readytoPLAX_GP_10 = 293,
        MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_GP_5 = 294,
        MPP_FOD_offset_PLAX_ACK_Response_GP_15 = 295,
        MPP_FOD_Throttling_Power_Disconnection_overshoot_GP_15 = 296,
        RXGuPowLoad5_360 = 297,
        RXGuPowLoad10_360 = 298,
        RXGuPowLoad15_400 = 299,
        PLAX_Unexpect116mW_5 = 300,
        PLAX_Unexpect116mW_10 = 301,
        PLAX_Unexpect148mW_15 = 302,
        PLAX_Unexpect414mW_5 = 303,
        PLAX_Unexpect414mW_10 = 304,
        PLAX_Unexpect622mW_10 = 305,
        PLAX_Unexpect622mW_15 = 306,
        ValidRspResult_360_400 = 307,
        ValidRsp_Result_Tx = 308,
        CEValueResult_360 = 309,
        CEValueResult_400 = 310,
        RoundTripTime_360 = 311,
        RXGuPowLoad5_400 = 312,
        RXGuPowLoad10_400 = 313,
        RXGuPowLoad15_360 = 314,
        FODOffset116mW = 315,
        FODOffset148mW = 316,
        FODOffset414mW = 317,
        FODOffset622mW = 318,
        FODOffsetResult = 319,
        Dat_PLArem_gppm0_0 = 320,
        Dat_PLArem_gppm0_5 = 321,
        Dat_PLArem_gppm1_0 = 322,
        Res_PLAX_gppm0_0 = 323,
        Res_XCE_gppm0_0 = 324,
        Dat_PLArem_gppm2_2 = 325,
        Dat_PLArem_gppm2_7 = 326,
        Dat_PLArem_gppm3_4 = 327,
        Dat_PLArem_gppm0_0_min = 328,
        Dat_PLArem_gppm0_5_min = 329,
        Dat_PLArem_gppm1_0_min = 330,
        Dat_PLArem_gppm2_2_min = 331,
        Dat_PLArem_gppm2_7_min = 332,
        Dat_PLArem_gppm3_4_min = 333,
        Dat_PLArem_gppm0_0_max = 334,
        Dat_PLArem_gppm0_5_max = 335,
        Dat_PLArem_gppm1_0_max = 336,
        Dat_PLArem_gppm2_2_max = 337,
        Dat_PLArem_gppm2_7_max = 338,
        Dat_PLArem_gppm3_4_max = 339,
        Dat_PLArem_gppm1_8 = 340,
        Dat_PLArem_gppm9_0 = 341,
        Dat_PLArem_gppm6_0 = 342,
        S = 343,
        T = 344,
        U = 345,
        X = 346,
        W = 347,
        Y = 348,
        Z = 349,
        AA = 350,
        AB = 351,
        AC = 352,
        AD = 353,
        AE = 354,
        AF = 355,
        AG = 356,
        AH = 357,
        AI = 358,
        AJ = 359,
        AK = 360,
        AL = 361,
        AM = 362,
        AN = 363,
        AO = 364,
        AP = 365,
        Plugfest2PowerCalc16W = 366,
        PLA_ResponseMessageType = 367,
        XCE_ResponseMessageType = 368,
        Plugfest2nPong1 = 369,
        Plugfest2nRout1 = 370,
        Plugfest2nPong2 = 371,
        Plugfest2nOnAirRX = 372,
        Plugfest2nInternalRX = 373,
        Plugfest2nTX = 374,
        Plugfest2ND100 = 375,
        Plugfest2ND80 = 376,
        Plugfest2ND20 = 377,
        Plugfest2ND10 = 378,
        Plugfest2ND5 = 379,
        Plugfest2ND2 = 380,
        Plugfest2TTx100 = 381,
        Plugfest2TTx80 = 382,
        Plugfest2TTx20 = 383,
        Plugfest2TTx10 = 384,
        Plugfest2TTx5 = 385,
        Plugfest2TTx2 = 386,
        Plugfest2TRx100 = 387,
        Plugfest2TRx80 = 388,
        MEASURED_PRECT = 389,
        ResponseForPLA = 390,
        ResponseForXCE = 391,
        Cloaking_Test = 392,
        Cloaking_T_Enter_S = 393,
        Cloaking_T_Complete_mS = 394,
        LoadDump_V = 395,
        LoadDump_PTx_P = 396,
        Load_Step_V = 397,
        RestrictedtoFullMode_withInterupt = 398,
        RestrictedtoFullMode_withoutInterupt = 399,
        F_CFG_NEID_CHECK = 400,
        F_CFG_NEIC_CHECK = 401,
        F_CFG_NEI_DATALENGTH_CHECK = 402,
        F_CFG_CFGCMD_EMASK_DECODED = 403,
        CFG_CFGCMD_CHECK = 404,
        CFG_CFGLEN_CHECK = 405,
        CFG_CFGDATA_CHECK = 406,
        EXT_CFGCMD_CHECK = 407,
        EXT_CFGLEN_CHECK = 408,
        EXT_CFG_CHECK = 409,
        CFG_CPM_CHECK = 410,
        CFG_CTX_CHECK = 411,
        CFG_STEP_CHECK = 412,
        F_CFG_VIN_START = 413,
        CFG_VIN_STOP = 414,
        F_CFG_ACK_NAK_CHECK = 415,
        NEGO_FREQSEL_SRQ_RES = 416,
        NEGO_REPING_DELAY_VAL = 417,
        NEGO_REPING_SRQ_RES = 418,
        F_NEGO_EN_SRQ_RES = 419,
        REPING_DELAY_COUNT = 420,
        PT_REPING_NEGO = 421,
        REPING_VIN = 422,
        NEGO_VIN = 423,
        NEGO_ECD_PKT = 424,
        NEGO_EXT_CFG_CMD = 425,
        NEGO_EXT_CFG_LENGTH = 426,
        NEGO_EXT_CFG = 427,
        NEGO_CFG_MPP = 428,
        NEGO_CFG_TX_POWER = 429,
        NEGO_CFG_MPP_STEP = 430,
        NEGO_CG_PWR_CHECK = 431,
        NEGO_XCA_FLOW = 432,
        REPING_TRACKING_TIME = 433,
        NEGO_PLAPX_RENG_RES = 434,
        NEighegg_PWR_VAL = 435,
        MPP_POTENTIAL16_PWR = 436,
        NEGO_SRQ_RP_RES = 437,
        NEGO_LASTPLAP_SRQ_RES = 438,
        NEGO_En_SRQ_RES = 439,
        PT_XCE_RES = 440,
        PT_PLAX_RES = 441,
        PT_PLAX_GUAR_PWR = 442,
        CE_VRECT = 443,
        X_ID_Res = 444,
        Freq_128k = 445,
        ID_128k_Pass = 446,
        ID_128k_MfrCode = 447,
        X_CFG_RES = 448,
        ID_128k_CPM = 449,
        ID_128k_CTX = 450,
        ID_128k_ELN = 451,
        XID_128k_Tag44 = 452,
        XID_128k_Tag45 = 453,
        XID_128k_Tag46 = 454,
        XID_128k_Tag48 = 455,
        XID_128k_Tag49 = 456,
        XID_128k_Tag4A = 457,
        CFG_VRECT = 458,
        CFG_Freq = 459,
        CFG_VRECT_Direct = 460,
        PT = 461,
        CFG = 462,
        CLEARANCE_FORCED = 463,
        REP_SRQ_RESP = 464,
        NEG = 465,
        ID_360k_Pass = 466,
        PT_REP = 467,
        PT_RES_VRECT = 468,
        CONF_IDCFG = 469,
        DP1 = 470,
        CONF_IDCFG_RES_VRECT = 471,
        HST_RES_ID_CFG_NOTPRESENT = 472,
        HST_RES_XID_Tag44_VERMIN_QX0 = 473,
        HST_RES_XID_Tag45_VERMAJ_QX1 = 474,
        HST_RES_XID_Tag46_CHAR_Qos = 475,
        HST_RES_XID_Tag48_IDMAXPOW_RX0 = 476,
        HST_RES_XID_Tag49_LDAEST_RX1 = 477,
        HST_RES_XID_Tag4A_EXTAVAIL_RX2 = 478,
        HOST_RES_PCH_FFS = 479,
        NEG_RES_XCAP = 480,
        HST_RES_GETREQPWRAVL_PLAP = 481,
        HST_RES_REP_PLAPREQ = 482,
        HST_RES_GETREQXCAP_PLPMAX = 483,
        HST_RES_GETREQXCAP_NEGPLD = 484,
        REP_SRQ_RP_360K = 485,
        HST_RES_SRQ_EGPL = 486,
        HOST_RES_SRQ_APT = 487,
        HOST_RES_SRQ_NEG = 488,
        PingVloadT300 = 489,
        DutyCycleEstimate = 490,
        PingFreq128kHz = 491,
        ExtSignalResponse = 492,
        BPP_CFG_Mpp_Ver = 493,
        Guaranteed_Power = 494,
        Max_Power = 495,
        DutyCycleOperating = 496,
        ConfigByte = 497,
        CapabilityByte = 498,
        ExtendedID = 499,
        XIDbasePowerClass = 500,
        XIDbaseManufacturerID = 501,
        GpcountXIDresponse = 502,
        BPP_DeviceType = 503,
        HwVerXID = 504,
        SwVerXID = 505,
        StartCfgVloadT500 = 506,
        Conf1Freq128kHz = 507,
        StopCfgVloadT10 = 508,
        CapMppAckIn = 509,
        BPP_SrqSfqAck = 510,
        NegoRepingDelay = 511,
        BPP_SrqRepAck = 512,
        SrqEnAck = 513,
        Reping = 514,
        DeltaReping = 515,
        PingVloadT600 = 516,
        DP1_360kHz = 517,
        Conf1_360kHz = 518,
        CfgVload_360kHz = 519,
        CapMppAck_360kHz = 520,
        XIDbasePowerClass_360kHz = 521,
        XIDbaseManufacturerID_360kHz = 522,
        GpcountXIDresponse_360kHz = 523,
        DeviceType_360kHz = 524,
        HwVerXID_360kHz = 525,
        SwVerXID_360kHz = 526,
        PCH = 527,
        XCAPAck = 528,
        MnOpFreq = 529,
        PLAPXAck = 530,
        MnPP = 531,
        MnNP = 532,
        SrqRpAck = 533,
        SrqEgplAck = 534,
        SrqMnmfAck = 535,
        SrqEnMfAck = 536,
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
