/*
 * Declares the shared constants the framework uses for hardware set-up, host and licence state,
 * interrupt bits, failure reasons, measurement display fields, MPP report fields and
 * coil-modulation selections. The enums hold no logic. Several attach a
 * System.ComponentModel.Description string, and the licence enum also a ColorCode string, so a
 * display label travels with each value instead of living in a separate table. Some enums number
 * their members implicitly and then switch to explicit values, and two are laid out as bit values.
 * The numeric value, not the declaration order, is therefore what any stored or compared number
 * refers to.
 */
namespace AppFrameWork
{ 
    /// <summary>
    /// Members count up implicitly from Tx_Group_1_C = 1 to EyeDig = 12, and NONE is pinned at 15.
    /// That leaves 0, 13 and 14 without a name, so a cast from one of those numbers gives a value
    /// that Enum.IsDefined rejects and that ToString prints as a bare number.
    /// </summary>
    public enum HSADCUserDat
    {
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
        /// Pinned at 15 rather than following EyeDig. New members added after EyeDig take 13 and 14
        /// implicitly, and a third one would reach 15 and share NONE's value.
        /// </summary>
        NONE = 15,
    }
    /// <summary>
    /// Implicit values are Min 0, Mid 1, Max 2 and NONE 3. Because Min is 0, it is also the value
    /// of a field of this type that was never assigned.
    /// </summary>
    public enum HSADCVcVltLev
    {
        Min,
        Mid,
        Max,
        NONE
    }
    /// <summary>
    /// The five implicit members take 0 to 4, and the explicit ones carry on from LOAD_CELL = 5 to
    /// TPR_Short_Ctrl_Board = 12. This gives one unbroken run 0..12 with NONE in the middle, so a
    /// loop over that range passes through NONE.
    /// </summary>
    public enum HW_PheripheralSet
    {
        Set_Null,
        Set_Load,
        Short_Command,
        Set_RLoad,
        /// <summary>
        /// NONE takes 4 implicitly and LOAD_CELL is written as 5 right after it. Adding a member
        /// before NONE would push NONE to 5, giving it the same value as LOAD_CELL.
        /// </summary>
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
    /// Only READY, BUSY and ERROR take implicit values, 0, 1 and 2. The rest are fixed explicitly
    /// and out of order: CONFIGSTATE 4, RUNSTATE 5, Available 13, InProgress 14, Completed 15,
    /// TRANSFERPOWER 22, Waiting 25. Numbers such as 3, 6 to 12 or 16 have no member, sorting by
    /// value differs from declaration order, and default(HostState) is READY.
    /// </summary>
    public enum HostState
    {
        READY,
        BUSY,
        /// <summary>
        /// ERROR is the last implicitly numbered member, at 2. A member inserted right after it
        /// would take 3, which no member uses now; a second one would take 4 and collide with
        /// CONFIGSTATE.
        /// </summary>
        ERROR
        , InProgress = 14
        , TRANSFERPOWER = 22
        , RUNSTATE = 5
        , CONFIGSTATE = 4
        , Waiting = 25
        , Available = 13
        , Completed = 15
    }
    /// <summary>
    /// Default, Static and Not_Set take 0, 1 and 2 implicitly, and LocalHost is fixed at 3, so 0..3
    /// has no gaps. A zero-initialised field holds Default, not Not_Set.
    /// </summary>
    public enum IPConfigType
    {
        Default,
        Static,
        Not_Set
        , LocalHost = 3
    }


    
    /// <summary>
    /// Each member's value equals the number its name spells, from zero = 0 to five = 5. A cast to
    /// int therefore gives a zero-based position, and any number above 5 lies outside the enum.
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
    /// Each member is a distinct single bit, from bit 0 (0x1) to bit 18 (0x40000), so several can
    /// be ORed into one status word and tested one at a time with a bitwise AND. For example,
    /// Intr_ObjectDetected | Intr_ASKMod_MessageDone is 0x11, and (0x11 &amp; 0x10) != 0 shows the
    /// message-done bit is set. The type has no [Flags] attribute, so ToString on a combined value
    /// prints the number rather than member names.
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
        /// Bit 14 sits between the Timer2 bit (13) and the Timer3 bit (15). The timer bits
        /// therefore do not form one contiguous field and cannot be pulled out with a single shift
        /// and mask.
        /// </summary>
        Intr_MPkt_Tx_Done = 0x00004000,
        Intr_FPGA_Timer3_Done = 0x00008000,
        Intr_FPGA_Timer4_Done = 0x00010000,
        /// <summary>
        /// Connected (bit 17) and Disconnected (bit 18) are separate bits. A status word can hold
        /// both at once, so each has to be tested on its own.
        /// </summary>
        Intr_Coil_Connected = 0x00020000,
        Intr_Coil_Disconnected = 0x00040000,

    }

    /// <summary>
    /// Failure reasons are numbered implicitly from None = 0 to Illegal_Packet_No_Detach = 35, and
    /// E_CONNECT_DIRECT_EXTERNAL_POWER_ERROR = 36 continues the run without a gap. Every member
    /// except that last one carries a Description string that can be read as its message. A
    /// Description lookup on the last one finds no attribute, so the caller has to fall back to
    /// something else, such as the member name.
    /// </summary>
    public enum Invalid_Execution
    {
        /// <summary>
        /// None is the zero value, so a field of this type that was never assigned reads as None,
        /// whose Description is the unknown-reason text.
        /// </summary>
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
        /// <summary>
        /// Its explicit 36 follows directly on the implicit 35 before it. Inserting a member
        /// anywhere above would shift Illegal_Packet_No_Detach onto 36 as well, and two names would
        /// share one value.
        /// </summary>
        E_CONNECT_DIRECT_EXTERNAL_POWER_ERROR = 36,
    }

    /// <summary>
    /// Every member has an explicit value from 0 to 6, a Description label and a ColorCode
    /// attribute holding a six-digit hex colour string. DEMO, EVAL and DEMO_DEVELOPER share one
    /// colour, so the colour alone cannot tell those three apart; the value or Description has to
    /// be used. Because the values are explicit, members can be reordered without changing any
    /// stored number.
    /// </summary>
    public enum LicenseType 
    {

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
    /// Ohm and mA take 0 and 1 implicitly, and mW = 2 and Ohms = 3 continue the run. Ohm (0) and
    /// Ohms (3) are separate values, so a check against one does not match the other. The first two
    /// values line up with LoadDuringPowerTransferPhaseUnit, so a cast between the two enums keeps
    /// Ohm and mA, while mW and Ohms have no counterpart there.
    /// </summary>
    public enum LoadDuringPingPhaseUnit
    {
        Ohm,
        mA
        , mW = 2
        , Ohms = 3

    }

    /// <summary>
    /// Holds only Ohm = 0 and mA = 1, the same numbers as the first two members of the ping-phase
    /// unit enum.
    /// </summary>
    public enum LoadDuringPowerTransferPhaseUnit
    {
        Ohm,
        mA
    }

    /// <summary>
    /// Seven fields numbered 0 (Timestamp) to 6 (Ctx_Cclamp) in declaration order. Each Description
    /// is a label with its unit in brackets (seconds, degrees, amperes, volts, watts, nanofarads).
    /// Reordering the members changes their numbers, because none is assigned explicitly.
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
    /// Two explicit values, CRX_174 = 0 and CRX_710 = 1. Being 0, CRX_174 is the default for an
    /// unset field.
    /// </summary>
    public enum MPLA2_Co_Efficient_Config_Control
    {
        CRX_174 = 0,
        CRX_710 = 1
    }

    /// <summary>
    /// Beta0, Beta1 and Beta2 take 0, 1 and 2 implicitly, so each value matches the digit in its
    /// name.
    /// </summary>
    public enum MPLA2_Co_Efficient_Config_Data
    {
        Beta0,
        Beta1,
        Beta2
    }

    /// <summary>
    /// DM is -1, FD is 0 and QD is 1, so an unset field reads as FD, not DM. Any use of the value
    /// as an array index or an unsigned number has to handle DM's negative value separately.
    /// </summary>
    public enum MPLA2_Co_Efficient_Config_DriveStrength
    {
        DM = -1,
        FD = 0,
        QD = 1
    }

    /// <summary>
    /// Positive is 0 and Negative is 1, and a third member Beta2 takes 2. Beta2 has the same name
    /// and value as Beta2 in MPLA2_Co_Efficient_Config_Data, but the two are different types, so
    /// comparing them needs a cast to int.
    /// </summary>
    public enum MPLA2_Co_Efficient_Config_Sign
    {
        Positive,
        Negative,
        Beta2
    }

    /// <summary>
    /// Display fields are numbered implicitly from POWERMODE = 0 to EFFICIENCY = 24, then NONE =
    /// 25, and FALLBACK is fixed at 26 so the run stays unbroken. Every member up to EFFICIENCY has
    /// a Description label; NONE and FALLBACK have none, so a label lookup for them finds no
    /// attribute. Adding a member before NONE would push NONE onto 26, the same value as FALLBACK.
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
    /// Selections are built from bit positions: bits 0 to 5 for the capacitor entries, bits 8 to 11
    /// for the resistor entries and bit 16 for ASK_DC_Mod, so single selections can be ORed
    /// together. Some members are already combinations of these bits. The type has no [Flags]
    /// attribute, so ToString on a combination that matches no member prints its number.
    /// </summary>
    public enum MPP_Coil_Modulation
    {
        [System.ComponentModel.Description("4.7nF")]
        _4_7NF = (1 << 0),
        /// <summary>
        /// The value 5 is (1 &lt;&lt; 2) | (1 &lt;&lt; 0), the same bits as _2_2NF | _4_7NF. A
        /// bitwise test for either of those two also succeeds on _6_8NF, so telling them apart
        /// needs an exact comparison.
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
        /// 0x10 + 0x05 is 0x15 = 21, bits 4, 2 and 0, which equals _18nF | _2_2NF | _4_7NF. Here +
        /// gives the same result as | only because the two operands share no bits.
        /// </summary>
        [System.ComponentModel.Description("Mod_24_9nF")]
        Mod_24_9nF = 0x10 + 0x05,
        /// <summary>
        /// Bits 11, 10 and 9 give 3584, equal to _270R | _991R | _470R, so this value overlaps all
        /// three single-resistor members.
        /// </summary>
        [System.ComponentModel.Description("Mod_150_Ohm")]
        Mod_150_Ohm = (1 << 11) | (1 << 10) | (1 << 9),
        /// <summary>
        /// These four are decimals just above bit 16: 65537 = 0x10001, 65538 = 0x10002, 65539 =
        /// 0x10003, 65540 = 0x10004. Each has the ASK_DC_Mod bit set plus low bits shared with
        /// _4_7NF, _33nF or _2_2NF. A bitwise test for ASK_DC_Mod or those capacitor bits therefore
        /// also succeeds on them, and only an exact comparison tells them apart.
        /// </summary>
        Percent_75 = 65537,
        Voltage_18V = 65538,
        _128Khz_8Khz_FSK = 65539,
        _360Khz_50_FSK = 65540,
    }

    /// <summary>
    /// Report fields come in two blocks. Start = 0 is followed by 81 described fields numbered 1 to
    /// 81 in declaration order, then Stop = 82, so the test Start &lt; field &lt; Stop selects
    /// exactly the described block. Every member after Stop has an explicit value from 83 to 537,
    /// listed out of numeric order and without a Description.
    /// </summary>
    public enum MPP_ReportDataFields
    {
        /// <summary>
        /// Start and Stop carry no Description and bound the described block of fields.
        /// </summary>
        Start,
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
        [System.ComponentModel.Description("SRQ/en Response (ACK/NAK)")]
        SRQ_en_Response,
        [System.ComponentModel.Description("EPT/rep  (Shutdown? Y/N)")]
        EPT_rep,
        [System.ComponentModel.Description("re-ping time")]
        re_ping_time,
        /// <summary>
        /// The 360k fields run from DP1_360k_Vrect = 28 to PCH_360k = 39, each one higher than the
        /// last. They are distinct values from their 128k counterparts above.
        /// </summary>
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
        /// <summary>
        /// Its Description text is identical to SRQ_en_Response's. Mapping a label back to a member
        /// is ambiguous for these two, so the member or its value has to be used instead.
        /// </summary>
        [System.ComponentModel.Description("SRQ/en Response (ACK/NAK)")]
        SRQ_en_Response_360,
        [System.ComponentModel.Description("Guaranteed Load Power_5W")]
        Guaranteed_Load_Power_5W,
        [System.ComponentModel.Description("XCE Response (ACK/NAK)")]
        XCE_Response,
        [System.ComponentModel.Description("PLAX Response (ACK/NAK)")]
        PLAX_Response,
        /// <summary>
        /// The _0_0, _2_2 and _4_3 suffixes match the (r z) positions in mm given in each
        /// Description, for example _2_2 with (2 2).
        /// </summary>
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
        /// <summary>
        /// In this group each Description gives the load in W, the power step in mW and the
        /// position (0 0) or (2 2). The member name carries the same three figures, for example 5W,
        /// 116 and _0_0 for this first entry.
        /// </summary>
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
        /// <summary>
        /// Counting one up from DP1_128k_Vrect = 1, this member is 74, and Detect_ping_duration,
        /// the last described field, is 81.
        /// </summary>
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
        /// <summary>
        /// Stop takes 82 implicitly, and the explicit values below start at 83. Adding a described
        /// field above Stop would move Stop onto 83, the same value as Fullmode_DP1_Ping_Duration.
        /// </summary>
        Stop,
        /// <summary>
        /// From here on every value is written out, so moving lines within this block leaves the
        /// numbers unchanged. Declaration order says nothing about value: this 198 is followed by
        /// 139 on the next member.
        /// </summary>
        Second_Nego_Phase_GetRequest_Ack_PLAP = 198,
        Plugfest2_358kHz_PRX_out_Potential = 139,
        Dat_PLArem_gppm6_0 = 342,
        AL = 361,
        XIDbaseManufacturerID_360kHz = 523,
        FODOffsetResult = 319,
        Conf_360_Op_Freq = 186,
        AO = 364,
        Plugfest2ND100 = 375,
        Conf_Phase_PCH_360_Tsol_2 = 217,
        Dat_PLArem_gppm2_7 = 326,
        StartReportvalue87H = 159,
        NEGO_LASTPLAP_SRQ_RES = 438,
        /// <summary>
        /// The ItemNN values do not follow their suffixes: Item69 is 246, while Item51 is 239 and
        /// Item53 is 228. The suffix cannot be used to work out the value.
        /// </summary>
        Item69 = 246,
        Power_Class2_399 = 122,
        MPP_FOD_Throttling_Power_Disconnection_GP_10_pass_fail = 275,
        NEGO_XCA_FLOW = 432,
        Load_Step_V = 397,
        NEG_RES_XCAP = 481,
        EXT_CFGLEN_CHECK = 408,
        Item59 = 243,
        ConfRectifiedVoltage_128_End = 175,
        XIDbasePowerClass_360kHz = 522,
        Full_Mode_128kHz_Retuning_Detected = 89,
        Fullmode_DP1_MFGCode_Response = 116,
        S = 343,
        XID_128k_Tag4A = 457,
        BasicID = 92,
        PrimaryPingFrequency = 93,
        Fullmode_DP1_Ping_Duration = 83,
        ACK_response_for_rep = 107,
        Ping_128_Second_rectifiedVoltage = 160,
        Plugfest2ND80 = 376,
        HST_RES_XID_Tag45_VERMAJ_QX1 = 475,
        ConfPhase_XID_IoutMax = 169,
        Plugfest2_157kHz_PRX_out_Regulated = 143,
        Plugfest2ND20 = 377,
        Conf_Phase_PCH_360_AxisA = 221,
        PLAX_Unexpect148mW_15 = 302,
        F_CFG_NEI_DATALENGTH_CHECK = 402,
        PLAX_Unexpect622mW_15 = 306,
        Fullmode_128kHz_Phase_Start_Frequency = 85,
        PT_RES_VRECT = 469,
        CFG_Freq = 459,
        Conf_Phase_PCH_360_CP = 212,
        NEGO_REPING_DELAY_VAL = 417,
        Plugfest2_383kHz_PRX_out_Potential = 151,
        MPP_FOD_offset_PLAX_ACK_Response_GP_15 = 295,
        Item53 = 228,
        ConfirmtPhaseACK_For_ID_PKT_Duty = 163,
        BPP_CFG_Mpp_Ver = 494,
        Power_Class = 98,
        SrqRpAck = 534,
        Dat_PLArem_gppm1_0_min = 330,
        MPP_PT_Phase_FOD_count_GP_10 = 291,
        Item66 = 237,
        Plugfest2_139kHz_PRX_out_Regulated = 146,
        CFG_CFGDATA_CHECK = 406,
        Item62 = 233,
        HwVerXID = 505,
        MPP_FOD_Throttling_Power_Disconnection_Phase_parameters_overshoot_pass_fail = 283,
        ID_128k_CPM = 449,
        HST_RES_XID_Tag49_LDAEST_RX1 = 478,
        MPP_FOD_Throttling_Power_PT_Phase_FOD_count_Load_Sense = 285,
        PT_PLAX_RES = 441,
        Base_ID_Protocol_399 = 120,
        AF = 355,
        Conf_Phase_PCH_360_Tabt = 213,
        F_CFG_NEID_CHECK = 400,
        Item64 = 235,
        Conf_Phase_PCH_360_SSP_Nego = 195,
        Enhanced_Retune_Available = 96,
        MPP_PT_Phase_FOD_count_Load_Sense_3 = 289,
        PingVloadT600 = 517,
        ID_CFG_phase_start_Duration = 101,
        Plugfest2TRx80 = 388,
        PT = 461,
        BPP_DeviceType = 504,
        NEGO_En_SRQ_RES = 439,
        Predicted_Power_Loss_Qual_Method_363kHz = 131,
        XIDbasePowerClass = 501,
        HOST_RES_SRQ_APT = 488,
        Dat_PLArem_gppm0_5_min = 329,
        CapabilityByte = 499,
        PingFreq128kHz = 492,
        DP2PktReceived = 162,
        REP_SRQ = 464,
        Item58 = 242,
        RestrictedtoFullMode_withInterupt = 398,
        MPP_FOD_Throttling_Power_Disconnection_overshoot_GP_15 = 296,
        RXGuPowLoad5_360 = 297,
        MPP_Default_Load_Guaranteed_Power = 286,
        AJ = 359,
        GpcountXIDresponse_360kHz = 524,
        RXGuPowLoad15_400 = 299,
        REPING_DELAY_COUNT = 420,
        Conf_Phase_PCH_360_RPP_Act = 225,
        Cloaking_T_Complete_mS = 394,
        MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_GP_10_pass_fail = 281,
        Conf_Phase_PCH_360_Tsol = 214,
        ID_CFG_363kHz_Ping_phase_start_Duration = 115,
        Freq_128k = 445,
        PLAX_1C_response = 134,
        HST_RES_XID_Tag4A_EXTAVAIL_RX2 = 479,
        Conf_Phase_PCH_360_PDNC = 210,
        PLAX_Unexpect414mW_10 = 304,
        Item60 = 231,
        HOST_RES_SRQ_NEG = 489,
        MPP_POTENTIAL16_PWR = 436,
        Conf_Phase_PCH_360_PDNC_Scale = 211,
        Plugfest2_403kHz_PRX_out_Regulated = 155,
        DP1_360kHz = 518,
        Plugfest2_139kHz_PRX_out_Potential = 145,
        FODOffset622mW = 318,
        AA = 350,
        ID_CFG_phase_stop_Duration = 103,
        Plugfest2_383kHz_PTX_out_Potential = 150,
        Plugfest2TTx2 = 386,
        Res_PLAX_gppm0_0 = 323,
        U = 345,
        Conf_Phase_PCH_360_VHL_Max = 219,
        Conf_Phase_PCH_360_Tpgp = 215,
        Conf_Phase_XID_360_CoilID = 194,
        Test_Detach_FOD_Throttling_622_10W = 259,
        ConfPhase_ID_MajVersion = 165,
        AI = 358,
        Test_Detach_FOD_245_15W = 268,
        DeviceType_360kHz = 525,
        Item70 = 247,
        First_Nego_Phase_Ping360_RectifiedVoltage = 184,
        ProprietoryNote = 104,
        ID_128k_CTX = 450,
        ConfPhase_XID_NegPwr = 171,
        Second_Neg_Phase_Conf_time_360_XID_P_Neg = 193,
        CFG_CPM_CHECK = 410,
        Second_Nego_Phase_cap_request_Ack_write_max = 196,
        CFG_CFGCMD_CHECK = 404,
        Test_Detach_FOD_262_20W = 273,
        First_Nego_Phase_Ping360_Op_Freq = 185,
        MPP_FOD_Throttling_Power_Disconnection_readytoPLAX_GP_10 = 293,
        Conf1_360kHz = 519,
        End_Op_Freq = 161,
        ConfPhase_SRQ_En_Ack = 180,
        Item72 = 249,
        ValidRsp_Result_Tx = 308,
        LoadDump_PTx_P = 396,
        NEGO_SRQ_RP_RES = 437,
        REP_SRQ_RESP = 465,
        CFG_VIN_STOP = 414,
        First_Nego_Phase_RepiState = 183,
        MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_pass_fail = 280,
        Cloaking_Test = 392,
        FODOffset148mW = 316,
        Dat_PLArem_gppm0_0_max = 334,
        NEighegg_PWR_VAL = 435,
        F_CFG_NEIC_CHECK = 401,
        Plugfest2TTx10 = 384,
        NEGO_CFG_MPP = 428,
        X = 346,
        PLA_ResponseMessageType = 367,
        Conf_Phase_PCH_360_RPP_Act_3 = 227,
        Item56 = 240,
        ResponseForPLA = 390,
        ID_360k_Pass = 467,
        CFG_VRECT = 458,
        Second_Nego_Phase_SRQ_EGPL_Ack = 203,
        CEValueResult_360 = 309,
        TestMaxLoadPowerorRPP_5W = 251,
        CFG_VRECT_Direct = 460,
        ID_CFG_phase_start_DutyCycle = 90,
        Plugfest2_157kHz_PRX_out_Potential = 142,
        F_CFG_CFGCMD_EMASK_DECODED = 403,
        Item73 = 250,
        ConfPhase_SRQ_VRep_Ack = 179,
        PCH = 528,
        Fullmode_Digitalping_Duration = 87,
        CONF_IDCFG = 470,
        Conf_Phase_PCH_360_Active_Current_Scale = 208,
        Test_Detach_FOD_Throttling_622_15W = 260,
        DP1_363kHz_Signal_Strength = 110,
        PLAPX_DislayPotLoad = 128,
        Dat_PLArem_gppm2_2_max = 337,
        Fullmode_DP1_Signal_Strength = 86,
        MnPP = 532,
        XCAP_response = 125,
        Test_Detach_FOD_385_15W = 270,
        Plugfest2_363kHz_PTX_out_Potential = 135,
        Test_Detach_FOD_128_20W = 271,
        RXGuPowLoad10_400 = 313,
        HP_Access_for_Digital_Ping = 124,
        Base_ID_Protocol = 97,
        DeltaReping = 516,
        XCE_ResponseMessageType = 368,
        BPP_SrqRepAck = 513,
        AB = 351,
        Conf1Freq128kHz = 508,
        Plugfest2nPong2 = 371,
        NEGO_CFG_TX_POWER = 429,
        AE = 354,
        HST_RES_GETREQXCAP_PLPMAX = 484,
        NEGO_EXT_CFG_CMD = 425,
        Test_Detach_FOD_Throttling_414_10W = 258,
        HOST_RES_PCH_FFS = 480,
        RXGuPowLoad15_360 = 314,
        PLAPX_DislayNeg_Load = 129,
        Item51 = 239,
        Conf_Phase_PCH_360_Tpgp_2 = 218,
        ID_128k_ELN = 451,
        Item52 = 238,
        Y = 348,
        Second_Nego_Phase_GetRequest_Ack_MAX_POW = 200,
        Repping_timing = 111,
        Dat_PLArem_gppm3_4 = 327,
        CLEARANCE_FORCED = 463,
        PLAX_Unexpect622mW_10 = 305,
        StartPhase_Duty = 157,
        Plugfest2TRx100 = 387,
        Test_Detach_FOD_622_15W = 266,
        Dat_PLArem_gppm9_0 = 341,
        AH = 357,
        MPP_FOD_Throttling_Power_Disconnection_PLA_Timeout_GP_5 = 294,
        Plugfest2nTX = 374,
        Second_Nego_Phase_GetRequest_PLAP_Value = 197,
        Dat_PLArem_gppm0_0_min = 328,
        ConfRectifiedVoltage_128_Start = 173,
        Test_Detach_FOD_414_10W = 264,
        Second_Neg_Phase_Conf_time_360_XID_IoutMax = 191,
        NEGO_PLAPX_RENG_RES = 434,
        HST_RES_SRQ_EGPL = 487,
        MPP_FOD_Throttling_Power_Disconnection_Default_load_pass_fail = 288,
        CfgVload_360kHz = 520,
        Test_Detach_PLAResponse_5W = 261,
        DP1 = 471,
        SrqEnAck = 514,
        Test_Detach_FOD_195_15W = 267,
        Item67 = 244,
        Plugfest2_383kHz_PRX_out_Regulated = 152,
        Trip_Point_399 = 117,
        MnOpFreq = 530,
        ConfPhase_SRQ_Reping_Delay = 178,
        Plugfest2nRout1 = 370,
        DigitalPingCode = 100,
        Dat_PLArem_gppm1_8 = 340,
        Plugfest2nPong1 = 369,
        F_NEGO_EN_SRQ_RES = 419,
        Plugfest2ND10 = 378,
        DutyCycleOperating = 497,
        REPING_TRACKING_TIME = 433,
        Conf_Phase_PCH_360_Active_Current = 207,
        Second_Neg_Phase_Conf_time_360_XID_Voutmax = 189,
        ID_128k_Pass = 446,
        Dat_PLArem_gppm1_0 = 322,
        Power_Class_399 = 121,
        Reping = 515,
        REP_SRQ_RP_360K = 486,
        Second_Nego_Phase_GetRequest_Ack_MIN_POW = 199,
        Conf_Phase_PCH_360_AxisB = 223,
        PT_REPING_NEGO = 421,
        Digital_Ping_Operating_Frequency = 114,
        Dat_PLArem_gppm2_7_min = 332,
        Enhanced_Retune_Available_399 = 119,
        PT_XCE_RES = 440,
        Plugfest2_157kHz_PTX_out_Potential = 141,
        CFG_CTX_CHECK = 411,
        MPP_FOD_throttle_detach_NAK_GP_5 = 277,
        CapMppAck_360kHz = 521,
        EXT_CFG_CHECK = 409,
        Guaranteed_Power = 495,
        neg363_SRQ_en_response = 133,
        NEGO_EXT_CFG = 427,
        PLAPXAck = 531,
        HST_RES_ID_CFG_NOTPRESENT = 473,
        T = 344,
        ID_128k_MfrCode = 447,
        PLAX_Unexpect116mW_10 = 301,
        Second_Neg_Phase_Conf_time_360_XID_Voutmin = 190,
        Ping_128_First_rectifiedVoltage = 156,
        XID_128k_Tag46 = 454,
        Item61 = 232,
        Item65 = 236,
        GpcountXIDresponse = 503,
        DutyCycleEstimate = 491,
        XID_128k_Tag44 = 452,
        HST_RES_GETREQPWRAVL_PLAP = 482,
        NEGO_CG_PWR_CHECK = 431,
        Dat_PLArem_gppm0_0 = 320,
        X_ID_Res = 444,
        First_Nego_Phase_ID_PktReceived = 182,
        RXGuPowLoad10_360 = 298,
        MnNP = 533,
        XCAPAck = 529,
        MPP_PT_Phase_FOD_count_GP_5 = 290,
        CE_VRECT = 443,
        NEGO_FREQSEL_SRQ_RES = 416,
        BPP_SrqSfqAck = 511,
        Test_Detach_FOD_Throttling_116_5W = 254,
        Max_Power = 496,
        NEGO_ECD_PKT = 424,
        Plugfest2_363kHz_PRX_out_Potential = 136,
        Plugfest2ND2 = 380,
        PT_Phase_Power_Out_Power = 181,
        ConfPhase_XID_PotPwr = 170,
        CONF_IDCFG_RES_VRECT = 472,
        Test_Detach_FOD_622_10W = 265,
        FODOffset116mW = 315,
        XID_128k_Tag45 = 453,
        Plugfest2nOnAirRX = 372,
        MPP_FOD_Throttling_Power_Disconnection_GP_15_pass_fail = 276,
        MPP_FOD_throttle_detach_NAK_GP_15 = 279,
        EXT_CFGCMD_CHECK = 407,
        ConfPhase_ID_MinVersion = 164,
        Second_Neg_Phase_Conf_time_360_XID_PpMax = 192,
        Dat_PLArem_gppm3_4_min = 333,
        ID_Mfg_Code = 91,
        REPING_VIN = 422,
        Plugfest2PowerCalc16W = 366,
        Conf_Phase_PCH_360_VHL_Min = 220,
        XID_128k_Tag49 = 456,
        ID_CFG_phase_start_Frequency = 102,
        Fullmode_Digitalping_Frequency = 88,
        AG = 356,
        RestrictedtoFullMode_withoutInterupt = 399,
        ExtSignalResponse = 493,
        Item63 = 234,
        DigitalPingCode_399 = 123,
        PT_PLAX_GUAR_PWR = 442,
        SwVerXID = 506,
        CEValueResult_400 = 310,
        MPP_FOD_throttle_detach_NAK_GP_10 = 278,
        ValidRspResult_360_400 = 307,
        ACK_response_for_freqSel = 105,
        RXGuPowLoad5_400 = 312,
        AC = 352,
        Plugfest2_403kHz_PTX_out_Potential = 153,
        SrqEnMfAck = 537,
        AP = 365,
        ConfPhase_XID_MaskAck = 176,
        Plugfest2TTx80 = 382,
        Second_Neg_Phase_Conf_time_360_RectifiedVoltage = 187,
        Plugfest2_139kHz_PTX_out_Potential = 144,
        Conf_Phase_PCH_360_AxisB_2 = 224,
        DP1_363kHz_Ping_Duration = 112,
        PLAX_Unexpect414mW_5 = 303,
        DP1_339kHz_Ping_Frequency = 113,
        Second_Nego_Phase_SRQ_EN_Ack = 204,
        HST_RES_GETREQXCAP_NEGPLD = 485,
        Item57 = 241,
        Item68 = 245,
        CFG = 462,
        Fullmode_Duty_start = 84,
        Anti_Tamper = 95,
        NegoRepingDelay = 512,
        Plugfest2_358kHz_PRX_out_Regulated = 140,
        Anti_Tamper_399 = 118,
        ConfPhase_XID_VoutMin = 168,
        PingVloadT300 = 490,
        TestMaxLoadPowerorRPP_10W = 252,
        AD = 353,
        Second_Neg_Phase_Conf_time_360_conf_ack = 188,
        Second_Nego_Phase_SRQ_RP_Ack = 201,
        Z = 349,
        ExtendedID = 500,
        ConfPhase_ID_ExtID = 166,
        PT_REP = 468,
        Test_Detach_FOD_Throttling_414_5W = 257,
        Start_Op_Freq = 158,
        Plugfest2ND5 = 379,
        PT_phase_360_XC_E_Ack = 205,
        PLAX_Unexpect116mW_5 = 300,
        Plugfest2_121kHz_PRX_out_Potential = 148,
        ConfigByte = 498,
        Test_Detach_FOD_Throttling_148_15W = 256,
        _363kHz_Neg_SRQ_rp = 130,
        LoadDump_V = 395,
        Reping_Delay = 106,
        AM = 362,
        SwVerXID_360kHz = 527,
        Plugfest2nInternalRX = 373,
        MPP_FOD_Throttling_Power_Disconnection_number_of_PT_phase_FOD_events_pass_fail = 284,
        Test_Detach_XCEResponse_5W = 262,
        ACK_response_for_en = 108,
        TestMaxLoadPowerorRPP_15W = 253,
        Test_Detach_FOD_310_15W = 269,
        ResponseForXCE = 391,
        SrqEgplAck = 535,
        Cloaking_T_Enter_S = 393,
        Plugfest2_358kHz_PTX_out_Potential = 138,
        MPP_FOD_Throttling_Power_Disconnection_GP_5_pass_fail = 274,
        Trip_Point = 94,
        Conf_Phase_PCH_360_Tabt_2 = 216,
        Res_XCE_gppm0_0 = 324,
        PT_phase_360_XC_PLAX_Ack = 206,
        MPP_PT_Phase_FOD_count_GP_15 = 292,
        HST_RES_XID_Tag44_VERMIN_QX0 = 474,
        Plugfest2TTx20 = 383,
        Plugfest2_363kHz_PRX_out_Regulated = 137,
        F_CFG_VIN_START = 413,
        Dat_PLArem_gppm1_0_max = 336,
        Conf_Phase_PCH_360_AxisA_2 = 222,
        NEGO_CFG_MPP_STEP = 430,
        Plugfest2TTx5 = 385,
        Power_Class2 = 99,
        AK = 360,
        HST_RES_XID_Tag48_IDMAXPOW_RX0 = 477,
        Plugfest2TTx100 = 381,
        XIDbaseManufacturerID = 502,
        StartCfgVloadT500 = 507,
        Conf_Phase_PCH_360_Active_Current_V2 = 209,
        PLAPX_response = 127,
        CFG_CFGLEN_CHECK = 405,
        StopCfgVloadT10 = 509,
        Item54 = 229,
        MEASURED_PRECT = 389,
        Test_Detach_FOD_414_5W = 263,
        Plugfest2_121kHz_PTX_out_Potential = 147,
        X_CFG_RES = 448,
        Test_Detach_FOD_Throttling_116_10W = 255,
        NEGO_REPING_SRQ_RES = 418,
        Dat_PLArem_gppm2_7_max = 338,
        Dat_PLArem_gppm0_5_max = 335,
        Plugfest2_121kHz_PRX_out_Regulated = 149,
        SrqMnmfAck = 536,
        MPP_FOD_Throttling_Power_Disconnection_readytoPLAXresponse_pass_fail = 282,
        ConfPhase_XID_VoutMax = 167,
        W = 347,
        Test_Detach_FOD_206_20W = 272,
        MPP_Default_Load_Guaranteed_Power_validation = 287,
        ConfPhase_XID_CoilCoilId = 172,
        Item55 = 230,
        CapMppAckIn = 510,
        NEGO_EXT_CFG_LENGTH = 426,
        Dat_PLArem_gppm2_2 = 325,
        RectifierDutyChange = 109,
        ConfFrequency_128_Start = 174,
        RoundTripTime_360 = 311,
        Plugfest2_403kHz_PRX_out_Potential = 154,
        HST_RES_REP_PLAPREQ = 483,
        NegPhase_363kHz_GetResponseOf_XCAP_PLAPavail = 126,
        egpl_363kHz_Neg_SRQ_egpl = 132,
        AN = 363,
        F_CFG_ACK_NAK_CHECK = 415,
        NEG = 466,
        ConfPhase_SRQ_VRect_Ack = 177,
        HwVerXID_360kHz = 526,
        Second_Nego_Phase_SRQ_EGPL_Value = 202,
        FODOffset414mW = 317,
        CFG_STEP_CHECK = 412,
        Dat_PLArem_gppm0_5 = 321,
        HST_RES_XID_Tag46_CHAR_Qos = 476,
        Item71 = 248,
        Conf_Phase_PCH_360_RPP_Act_2 = 226,
        Dat_PLArem_gppm2_2_min = 331,
        NEGO_VIN = 423,
        XID_128k_Tag48 = 455,
        Dat_PLArem_gppm3_4_max = 339,
    }
  
    /// <summary>
    /// Values start at 1 (LI_Coil) and run to 3 (Thin_BG), with no zero member.
    /// default(ImpedanceCoilType) is therefore 0, which names no coil type, so an unset field reads
    /// as an undefined value rather than as LI_Coil.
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
