using System.ComponentModel;
using AppFrameWork;

namespace AppFrameWork
{
    /// <summary>
    /// Values are stored and compared as plain integers, so existing numbers must stay fixed when
    /// members are added.
    /// </summary>
    public enum ControllerConfigEnum
    {
        Access_SD_Card = 0,
        Disable_SD_Card = 1,
        FW_FPGA_FullReset = 2
    }

    public enum FrameworkStyle
    {
        DockStyle = 0,
        FormStyle = 1
    }


    /// <summary>
    /// This enum contains the power supply channels used to configure controller
    /// </summary>
    public enum ConfigEloadChannels
    {
        /// <summary>
        /// Non-zero members match the numeric channel ids the controller configuration uses, so
        /// None is the only value that maps to no channel.
        /// </summary>
        None = 0,

        /// <summary>
        /// Consists of Power Supply - Voltage Setting
        /// </summary>
        Voltage = 202,

        /// <summary>
        /// Consists of Power Supply - Current Setting
        /// </summary>
        Current = 203
    }

    /// <summary>
    /// Each Description is the text shown in the combo box and used to match entries, so renaming a
    /// member is safe but changing its Description changes the match.
    /// </summary>
    public enum ESDFComboBoxEntries
    {

        None = 0,
        [Description("ExtendedProtocol")] ExtendedProtocol = 1,
        [Description("PROP1e")] PROP1e = 2,
        [Description("PROP1o")] PROP1o = 3,
        [Description("PROP2e")] PROP2e = 4,
        [Description("PROP2o")] PROP2o = 5,
        [Description("PROP3")] PROP3 = 6,
        [Description("PROP4")] PROP4 = 7,
        [Description("PROP5")] PROP5 = 8,
        [Description("PROP6")] PROP6 = 9,
        [Description("PROP7")] PROP7 = 10,
        [Description("PROP8")] PROP8 = 11,
        [Description("PROP9")] PROP9 = 12,
        [Description("PROP12")] PROP12 = 13,
        [Description("PROP16")] PROP16 = 14,
        [Description("PROP20")] PROP20 = 15,
        [Description("Generic")] Generic = 16,
        [Description("ThermallyConstrained")] ThermallyConstrained = 17,
        [Description("InsufficientPower")] InsufficientPower = 18,
        [Description("CoexMitigation")] CoexMitigation = 19,
        [Description("EndOfCharge")] EndOfCharge = 20,
        [Description("Forced")] Forced = 21,
        [Description("PTxInitiated")] PTxInitiated = 22,
        [Description("ForeignObjectDetection")] ForeignObjectDetection = 23,
        [Description("Charge Status")] ChargeStatus = 24,
        [Description("LPM")] LPM = 25,
        [Description("NPM")] NPM = 26,
        [Description("HPM")] HPM = 27,
        [Description("CPM")] CPM = 28,
        /// <summary>
        /// Members cannot be named with a leading digit, so the digit values keep their text in
        /// Description and use word names.
        /// </summary>
        [Description("0")] Zero = 29,
        [Description("1")] One = 30,
        [Description("2")] Two = 31,
        [Description("3")] Three = 32,
        /// <summary>
        /// The hex entries keep the literal text in Description, while the numbers behind them are
        /// plain list positions and not the hex values.
        /// </summary>
        [Description("0xF0")] _0xF0 = 33,
        [Description("0xF1")] _0xF1 = 34,
        [Description("0xF2")] _0xF2 = 35,
        [Description("0xF3")] _0xF3 = 36,
        [Description("0xF4")] _0xF4 = 37,
        [Description("0xF5")] _0xF5 = 38,
        [Description("0xF6")] _0xF6 = 39,
        [Description("0xF7")] _0xF7 = 40,
        [Description("0xF8")] _0xF8 = 41,
        [Description("0xF9")] _0xF9 = 42,
        [Description("0xFA")] _0xFA = 43,
        [Description("0xFB")] _0xFB = 44,
        [Description("0xFC")] _0xFC = 45,
        [Description("0xFD")] _0xFD = 46,
        [Description("0xFE")] _0xFE = 47,
        [Description("0xFF")] _0xFF = 48,
        [Description("XCAP")] XCAP = 49

    }

    public enum Control
    {
        [Description("Enable")]
        Enable = 1,
        [Description("Disable")]
        Disable = 0

    }

    /// <summary>
    /// Lower enum values mean more cycles, so 0 selects 512 cycles and 3 selects 64.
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
    /// No explicit values are given, so each member's number is its position; inserting in the
    /// middle renumbers everything after it.
    /// </summary>
    public enum ConfigurationItem
    {
        RPOffsetValue,
        Maximum_Power_Value,
        Guaranteed_Power_Value,
        Enable_Qf_Valfrom_UI,
        QF_Value,
        RF_Value,
        PlotEyeDiagram,
        CoilModulation_128kHz,
        CoilModulation_360kHz,
        Enable_DMA1,
        Enable_DebugSubsample,
        DMA_Subsample,
        Enable_PacketLog,
        MPP_C3Based_board_Offset,
        PLAP_Enable,
        PLAP_AlphaFM,
        PLAP_AlphaFMDC,
        PLAP_Gcoil,
        TestCaseRetryCount,
        TestExecutionTimeout,
        DisplayAssertionRawdata,
        CoilOffsetFromJsonFile,
        enableEyeDebugCSV,
        enableCoilpktopkValue,
        enableInternalMeasurements,
        AttachVolt_in_mV,
        DetachVolt_in_mV,
        SeqInitiateThresholdVolt_in_mV,

        Enable_MPPTPR_FE_REV1_ModulationConfig,
        DebugFSKCyles,
        Enable_Debug_DMA,
        Disable_loadPowCheckin_ECAP,
        EnableForcedPCH,
        IsTestJigSetup,
        SSValueOfflineValidate,

        EnableForcedMode,
        Enable_MeasurementDatalogging,

        EnableCoilVoltLogIntoCSV,
        MPLA_shortFixture_Offset,
        RPCB,
        EnableETPLOffsets,
        Offset1,
        Offset2,
        DisplayBPP_TTVAssertions,
        MPLA_Offset,
        Moving_Coil_load_1_5_5,
        Enable_R_D_assersions,
        Enable_FW_FGPA_assersions,
        AttachVolt_in_mV_MPP,
        DetachVolt_in_mV_MPP,
        Display124_QuavilorMOI,
        IsFRAMRev3CheckReq,
        Ambient_Temp_Tolerance,
        OpenLoopRPPDecode,
        IsCrossingThresholdMethodRequired,
        Enable_CalibLibrary_DebugLog,
        Enable_Impedance_Chart,
    }

    /// <summary>
    /// The immediate flow is 1 and the protocol flow is 0, so a zero-initialised field defaults to
    /// protocol flow.
    /// </summary>
    public enum ConfigFlowChange
    {
        [Description("Change immediately")]
        InstanceFlow = 1,
        [Description("Change as per protocol")]
        ProtocalFlow = 0,
    }

    public enum DebugModeType
    {
        DEBUG = 0,
        STATUS = 1
    }

    public enum DEPTH_FIELD
    {
        None = 0,
        Zero = 1,
        One = 2,
        Two = 3,
        Three = 4
    }

    /// <summary>
    /// These values match the DataStreamResponseType byte codes; Reserved is 256 so it can never
    /// collide with a one-byte code.
    /// </summary>
    public enum DSR_Response
    {
        NAK = 0x00,
        POLL = 0x33,
        ND = 0x55,
        ACK = 0xFF,
        Reserved = 256
    }

    public enum DigitalPingEnableDisable
    {
        [Description("Ping Stop")]
        Disable = 0,
        [Description("Ping Start")]
        Enable = 1
    }

    /// <summary>
    /// Description text carries the field value and its effect, so the UI shows both together.
    /// </summary>
    public enum DutyCycle50W
    {
        [Description("0 - remains in 25%")]
        Low = 0,
        [Description("1 - 25% to 50% in low ping mode")]
        High = 1
    }

    /// <summary>
    /// Code 0x07 and 0x09 are not listed, so casting those bytes gives an unnamed enum value with
    /// no Description.
    /// </summary>
    public enum EPT_Code
    {
        [Description("Nul")]
        [EPTCodeShortForm("EPT/nul")]
        Ept_Null = 0x00,
        [Description("Charge Complete")]
        [EPTCodeShortForm("EPT/cc")]
        Ept_ChargeComplete = 0x01,
        [Description("Internal fault")]
        [EPTCodeShortForm("EPT/if")]
        Ept_InternalFault = 0x02,
        [Description("Over temperature")]
        [EPTCodeShortForm("EPT/ot")]
        Ept_OverTemperature = 0x03,
        [Description("Over voltage")]
        [EPTCodeShortForm("EPT/ov")]
        Ept_OverVoltage = 0x04,
        [Description("Over current")]
        [EPTCodeShortForm("EPT/oc")]
        Ept_OverCurrent = 0x05,
        [Description("Battery failure")]
        [EPTCodeShortForm("EPT/bf")]
        Ept_BatteryFailure = 0x06,
        [Description("No response")]
        [EPTCodeShortForm("EPT/nr")]
        Ept_NoResponse = 0x08,
        [Description("Aborted negotiation")]
        [EPTCodeShortForm("EPT/an")]
        Ept_AbortNegotiation = 0x0A,
        [Description("Restart Power transfer")]
        [EPTCodeShortForm("EPT/rst")]
        Ept_Restart = 0x0B,
        [Description("Reping")]
        [EPTCodeShortForm("EPT/rep")]
        Ept_Reping = 0x0C,
        [Description("RFID/NFC")]
        [EPTCodeShortForm("EPT/nfc")]
        Ept_Nfc = 0x0D,
        [Description("NFC for further information")]
        [EPTCodeShortForm("EPT/ptxnfc")]
        Ept_PtxNfc = 0x0E,
        [Description("Recalibration")]
        [EPTCodeShortForm("EPT/rcl")]
        Ept_Recalibration = 0x0F,
        [Description("Power mode change")]
        [EPTCodeShortForm("EPT/pmc")]
        Ept_PowerModeChange = 0x10,
        [Description("Reserved")]
        [EPTCodeShortForm("EPT/reserved")]
        Ept_Reserved = 0x11
    }

    /// <summary>
    /// This list stops at 0x0F, which is named random here, while EPT_Code continues to 0x10 and
    /// 0x11.
    /// </summary>
    public enum EPT_Field
    {
        EPT_NULL = 0x00,
        EPT_CC = 0x01,
        EPT_IF = 0x02,
        EPT_OT = 0x03,
        EPT_OV = 0x04,
        EPT_OC = 0x05,
        EPT_BF = 0x06,
        EPT_NR = 0x08,
        EPT_AN = 0x0A,
        EPT_RST = 0x0B,
        EPT_REP = 0x0C,
        EPT_NFC = 0x0D,
        EPT_PTX_NFC = 0x0E,
        EPT_RANDOM = 0x0F
    }

    public enum EdgeType
    {
        NO_EDGE = 0,
        RISING = 1,
        FALLING = 2,
        BOTH = 3
    }

    public enum EnDis_VoltageLoop
    {
        Disable = 0,
        Enable = 1
    }

    public enum EnableDisable
    {
        [Description("Enable")]
        Enable = 1,
        [Description("Disable")]
        Disable = 0
    }

    /// <summary>
    /// Values step by two, so casting any odd integer or 6 gives an unnamed value.
    /// </summary>
    public enum Enum_RMS_Config
    {
        RMS_Disable = 0,
        RMS_Loop = 2,
        RMS_Assertion = 4
    }

    public enum EthernetConnectionState
    {
        CONNECTED = 0,
        DISCONNECTED = 1
    }

    public enum FODModeFieldValues
    {
        Power_Receiver_is_powered_off = 0,
        Reserved = 1
    }
}
