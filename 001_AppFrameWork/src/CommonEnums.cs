using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Numeric values are not contiguous and the declaration order does not follow them, so persist
    /// or compare results by value or name, never by position or range.
    /// </summary>
    public enum TestResult
    {
        /// <summary>
        /// Description text is the display form; look-ups by description must match these strings
        /// exactly, including case and spacing.
        /// </summary>
        [Description("Fail")]
        FAIL = 0,
        [Description("INCOMPLETE")]
        INCOMPLETE = 1,
        [Description("SKIPPED ")]
        SKIPPED = 2,
        [Description("Pass")]
        PASS = 4,
        [Description("RUNNING")]
        RUNNING = 6,
        [Description("RESERVED")]
        RESERVED = 7,
        [Description("NotRun")]
        NOT_RUN = 9,
        [Description("Inconclusive")]
        INCONCLUSIVE = 11,
        [Description("NOT EXECUTED")]
        NOT_EXECUTED = 8,
        [Description("NA")]
        NA = 5
    }

    /// <summary>
    /// Values 0 to 9 are fixed, so a new status needs a new number rather than a reuse.
    /// </summary>
    public enum TestStatus
    {
        Test_Null = 0,
        Test_Started = 1,
        Test_Running = 2,
        Test_Halt = 3,
        Test_End = 4,
        Test_Stop=5,
        DUT_Disconnected=6,
        Execution_Started=7,
        Test_Restart = 8,
        NONE = 9
    }

    /// <summary>
    /// A separate Mode enum with the same member names exists in the iHelper namespace; code that
    /// imports both namespaces must qualify the name.
    /// </summary>
    public enum Mode
    {
        // Production Mode
        [Description("Production")]
        Production = 0,

        // QT Mode
        [Description("QT")]
        QT = 1,
      
    }

    public enum TestMode
    {
        [Description("Magnitude")]
        Magnitude,
        [Description("Phase")]
        Phase,
        [Description("Both")]
        Both
    }
    /// <summary>
    /// The numeric part of each name and description ties the member to a specification clause;
    /// keep the two in step when renaming.
    /// </summary>
    public enum TestType
    {
        [Description("4.14.Eye test")]
        EyeTest_4_14=0,
        [Description("4.15.Real test")]
        RealTest_4_15=1
    }
    public enum TestValidationPriority
    {
        TYPE1_DEFAULT,
        TYPE2,
        NONE
    }
    /// <summary>
    /// Unknown has an empty description while None displays "Unknown", so text built from
    /// descriptions differs between the two.
    /// </summary>
    public enum TestHalt_Reason
    {
        [Description("")]
        Unknown,
        [Description("Invalid Load")]
        Invalid_load,
        [Description("Over current")]
        Over_Current,
        [Description("Over Voltage")]
        Over_Voltage,
        [Description("Invalid Authentication")]
        Invalid_Auth,
        [Description("Signal strength deviation")]
        SSV_Deviation,
        [Description("Unexpected detach")]
        Unexpected_Detach,
        [Description("Invalid execution")]
        Invalid_Execution,
        [Description("Calibration failure")]
        Calibration_Failure,
        [Description("FO detect")]
        Foreign_object_detect,
        [Description("Power mode request failed")]
        PM_Request_fail,
        [Description("Invalid test ID")]
        Invalid_test_ID,
        [Description("Protocol error")]
        Protocol_Error,
        [Description("DPloss Protocol error")]
        DPloss_Protocol_Error,
        [Description("Test execution Stopped")]
        User_Stoppped,
        [Description("Test execution Skipped")]
        User_Skipped,
        [Description("Eload Timeout")]
        EloadTimeOut,

        [Description("No Foreign object detected")]
        No_FO_Deetcted,

        [Description("Potential load < Expected power")]
        PotLoad_Lessthan_ExpectedPow,
        [Description("Authentication Protocol error")]
        Authentication_Protocol_Error,
        [Description("Unknown")]
        None
    }
    /// <summary>
    /// Members have implicit values in declaration order, so inserting one shifts every later
    /// value.
    /// </summary>
    public enum Units
    {
        GIGA,
        MEGA,
        KILO,
        BASE_UNIT,
        SECONDS,
        VOLTS,
        MILLI,
        MICRO,
        NANO,
        PICO,
        FEMTO,
        THROUGPUT,
        AMPERE,
        WATT

    }
    /// <summary>
    /// On is 1 and Off is 0, so the value can be cast directly to or from a bit or an integer flag.
    /// </summary>
    public enum TurnOnOff
    {
        On = 1,
        Off = 0
    }
    /// <summary>
    /// Each description is the chapter title shown to the user, and Category is left empty for
    /// every member.
    /// </summary>
    public enum TestGroup
    {
        [Description("Mechanical tests")]
        [Category("")]
        CTS_Mechanical_Tests,

        [Description("Thermal tests")]
        [Category("")]
        CTS_Thermal_Tests,

        [Description("Disconnected Load tests")]
        [Category("")]
        CTS_Disconnected_Load_Tests,

        [Description("Connected Load tests")]
        [Category("")]
        CTS_Connected_Load_Tests,

        [Description("Load modulation tests")]
        [Category("")]
        CTS_Load_Modulation_Tests,

        [Description("Frequency-shift keying tests")]
        [Category("")]
        CTS_Frequency_Shift_Keying_Tests,

        [Description("Ping phase tests")]
        [Category("")]
        CTS_Ping_Phase_Tests,

        [Description("Configuration phase tests")]
        [Category("")]
        CTS_Configuration_Phase_Tests,

        [Description("Negotiation phase tests")]
        [Category("")]
        CTS_Negotiation_Phase_Tests,

        [Description("Power transfer phase tests")]
        [Category("")]
        CTS_Power_Transfer_Phase_Tests,

        [Description("Standby")]
        [Category("")]
        CTS_Standby_Tests,

        [Description("Authentication tests")]
        [Category("")]
        CTS_Authentication_Tests,
       
        [Description("Pre-power transfer tests")]
        [Category("")]
        CTS_Pre_Power_Transfer_Tests,

        [Description("In-power transfer tests")]
        [Category("")]
        CTS_In_Power_Transfer_Tests,

        [Description("Additional Tests")]
        [Category("")]
        CTS_Additional_Tests
    }

    public enum EndcommandType
    {
        System,
        Manual
    }
    public enum PingRequestType
    {
        NONE,
        TEXT,
        MAGNITUDE,
        PHASE
    }
    public enum TestCaseOrderType
    {
        NONE,
        XCE_TEST,
        NON_XCE_TEST
    }
    public enum CommandLineSwitch
    {
        NONE,
        SINGLEMODE
    }
    public enum SlewConfiguration
    {
        NONE,
        Minimum_Slew_Time,
        Slew_Time_10ms,
        Slew_Time_20ms,
        Slew_Time_50ms
    }
    public enum ElLoadGUI
    {
        CONSTANT_CURRENT_LOAD,
        CONSTANT_RESISTANCE_LOAD,
        CONSTANT_POWER_LOAD,
    }
    /// <summary>
    /// Members are named by chapter number; member TD_9_1 does not appear, so the sequence jumps
    /// from TD_8_4 to TD_9_2.
    /// </summary>
    public enum V13_CTS_TestGroup
    {
        [Description("Mechanical tests")]
        [Category("")]
        TD_5_1,

        [Description("Thermal tests")]
        [Category("")]
        TD_5_2,

        [Description("Disconnected Load tests")]
        [Category("")]
        TD_6_1,

        [Description("Connected Load tests")]
        [Category("")]
        TD_6_2,

        [Description("Load modulation tests")]
        [Category("")]
        TD_7_1,

        [Description("Frequency-shift keying tests")]
        [Category("")]
        TD_7_2,

        [Description("Ping phase tests")]
        [Category("")]
        TD_8_1,

        [Description("Configuration phase tests")]
        [Category("")]
        TD_8_2,

        [Description("Negotiation phase tests")]
        [Category("")]
        TD_8_3,

        [Description("Power transfer phase tests")]
        [Category("")]
        TD_8_4,

        [Description("Authentication tests")]
        [Category("")]
        TD_9_2,

        [Description("Pre-power transfer tests")]
        [Category("")]
        TD_10_1,

        [Description("In-power transfer tests")]
        [Category("")]
        TD_10_2,

        [Description("Additional Tests")]
        [Category("")]
        AdditionalTests
    }

    /// <summary>
    /// This is a subset of V13_CTS_TestGroup with the same member names but its own implicit
    /// values, so the two cannot be cast into each other by number.
    /// </summary>
    public enum V201_TestChapater_TPT
    {
        [Description("Disconnected Load tests")]
        TD_6_1,

        [Description("Connected Load tests")]
        TD_6_2,

        [Description("Load modulation tests")]
        TD_7_1,

        [Description("Frequency-Shift Keying tests")]
        TD_7_2,

        [Description("Ping phase tests")]
        TD_8_1,

        [Description("Configuration phase tests")]
        TD_8_2,

        [Description("Negotiation phase tests")]
        TD_8_3,

        [Description("Power transfer phase tests")]
        TD_8_4,

        [Description("Pre-power transfer tests")]
        TD_10_1,

        [Description("In-power transfer tests")]
        TD_10_2,
    }
    /// <summary>
    /// Descriptions give the frequency span in kHz; the member name carries the same bounds.
    /// </summary>
    public enum OpFreqRange
    {
        [Description("360 - 680 kHz")]
        Range_360_to_680,
        [Description("120 - 168 kHz")]
        Range_120_to_168,
        [Description("110 - 205 kHz")]
        Range_110_to_205,
        [Description("79 - 158 kHz")]
        Range_79_to_158,
        [Description("87 - 175 kHz")]
        Range_87_to_175,
        [Description("103 - 205 kHz")]
        Range_103_to_205,
        [Description("64 - 128 kHz")]
        Range_64_to_128,
        [Description("59 - 117 kHz")]
        Range_59_to_117,
    }
    /// <summary>
    /// Descriptions include the unit in brackets and serve as column headers.
    /// </summary>
    public enum XCEWindowField
    {
        [Description("Timestamp [Sec]")]
        Timestamp,
        [Description("XCE Value")]
        XCE,
        [Description("Frequency [kHz]")]
        Frequency,
        [Description("Duty [%]")]
        Duty,
        [Description("Phase [deg]")]
        Phase,
        [Description("Inverter Voltage [V]")]
        InverterVoltage,
        [Description("Voltage gain [V]")]
        VoltageGain,
        [Description("Phase gain [deg]")]
        PhaseGain
    }
    /// <summary>
    /// Values start at 1, so a default of 0 matches no member.
    /// </summary>
    public enum fclk
    {
        fclk_1_9 = 1,
        fclk_2_1,
        fclk_2,
        fclk_1_92,
        fclk_2_08
    }
    /// <summary>
    /// Implicit values start at undefined as 0; inserting a member renumbers every later reason.
    /// </summary>
    public enum shutdownReason
    {
        undefined,
        exerciser_stop,
        ocp_event,
        test_end,
        test_halt,
        next_subtest,
        test_id_invalid,
        test_invalid_seq,
        test_negpwr_tout,
        test_xid_restbit,
        test_CE_recvd,
        test_EOP_recvd,
        protocol_error,
        negphase_fail,
        dev_id_mismatch,
        spec_ver_mismatch,
        no_xid,
        tnext_timeout,
        CE_timeout,
        tnegotiate_timeout,
        tXCEtimeout_timeout,
        PLA_timeout,
        recv_pwr_invalid,
        recv_pch_range_out,
        recv_EPT,
        tx_Optimum_Coil_Position,
        tx_detach_Nack_For_SRQ_en,
        tx_detach_Negtransitiontimeout,
        tPowerTimeout,
        Tx_detach_Mode_Mismatch,
        tx_detach_tFod_timeout,
        tx_detach_tcalibrated,
        tx_detach_tcalibtimeout,
        tx_detach_NegPhasetimeout,
        tx_detach_tRenegotiate,
        tx_detach_tThrottleTimeout,
        Over_Power_Detach
    }
}
