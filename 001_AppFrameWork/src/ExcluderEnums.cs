/*
 * Declares enumerations for message targets, addressing and control codes, GPIO numbers, channel
 * checks, assertion and thermal message kinds, detach events and a few UI choices. Most members
 * carry explicit numeric codes, so their values do not depend on order. A few are bit-flag types
 * whose members can be combined with bitwise OR.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum MessageTarget
    {
        DUT,

        TX,

        RX,

        None
    }

    public enum AddressMode
    {
        PING = 0x01,
        STANDALONE = 0x02,
        MULTIPLE = 0x03
    }

    /// <summary>
    /// None and rReset are both 0x00, so ToString on 0 may print either name. HardwareSW is 0x01,
    /// RampRead 0x03, rConfiguring 0x04 and StartMeasure 0x08.
    /// </summary>
    public enum ControlAction
    {
        None = 0x00,
        RampRead = 0x03,
        StartMeasure = 0x08,
        HardwareSW = 0x01,
        rConfiguring = 0x04,
        rReset = 0x00
    }

    public enum ExcluderGPIO
    {
        TxDetect_GPIO = 1,
        TXIREGVALID_GPIO = 27,
        VrecD1D2_GPIO = 28,
        P5V_TURN_ON_GPIO = 34,
        TxON_TX1 = 35,
        TxON_TX2 = 36,
        FSK_control = 46,
        C16Client_ON_GPIO = 40
    }

    /// <summary>
    /// invalidChannel is 1 and the rest follow as 2 to 4. No member is 0, so an unset channel value
    /// has no name.
    /// </summary>
    public enum ExcluderChannel
    {
        invalidChannel = 1,
        correctChannel,
        currentChannel,
        wrongChannel
    }

    public enum AssersionType
    {
        Invalid,
        Power,
        Custom_Ping,
        CSA
        , XCE_Idle = 4
        , XCE_NoVRectMax = 5
        , DEVTP_VALIDATE = 6
        , V2_S5_FOP = 7
    }

    /// <summary>
    /// Codes are written in hexadecimal. Several, such as COOLING_INFO at 0xFF01, need 16 bits,
    /// while NONE, the GET and SET requests and ERROR_RESPONSE fit in one byte.
    /// </summary>
    public enum ThermalMessageType
    {
        NONE = 0x00,
        GET_COOLING_INFO = 0x01,
        SET_COOLING_PARAM = 0x02,
        RSP_COOLING_PARAM = 0xFF02,
        COOLING_INFO = 0xFF01,
        ERROR_RESPONSE = 0x0E
        , COOLING_PARA_RSP = 0xff03
        , COOLING_PARAM = 0xff04
        , SADT_HSDT_PTx = 0xff05
    }

    [System.Flags]
    public enum ErrorEvents
    {
        None = 0x00,
        tRxFreqHistTimeout = 0x01
    }

    public enum DetachEvents
    {
        spontaneousDetach,
        denDynamicTemp,
        den30sTimeout,
        denFOD,
        denTemperature,
        denCurrent,
        denVoltage,
        denPowerLoss,
        tThrottleTimeout,
        denSSDeviation,
        txCMDEnd
    }

    public enum TuningSelectionMode
    {
        [Description("Auto")]
        Auto,

        [Description("Manual")]
        Manual
        , ReferenceCalibrator_Tuning_Manual = 2
    }

    public enum VoltageConfiguraiton
    {
        [Description("Increase Voltage")]
        IncreaseVoltage = 1,

        [Description("Decrease Voltage")]
        DecreaseVoltage = 2
    }

    // Media stream data types encapsulated in Enumerator class targets UWP platforms
    [System.Flags]
    public enum MediaEraType
    {
        // Camera capture frames enumerator
        [Description("Camera Capture Frames")]
        VideoRecord,

        // Photo enumerator
        [Description("Photo")]
        Photo
    }

    /// <summary>
    /// Observer is 0 and RS is 1. Under Flags, a zero value formats as Observer, and
    /// HasFlag(OscType.Observer) returns true for every value, because a zero flag is always
    /// contained.
    /// </summary>
    [System.Flags]
    public enum OscType
    {
        // Observer 
        [Description("Observer Test")]
        Observer,

        // Rohde Schwarz
        [Description("Rohde Schwarz Test")]
        RS
    }

    /// <summary>
    /// To identify the power source is PloaDtaOrTxcalib or PlugDTA
    /// </summary>
    public enum eTXSource
    {
        [Description("PloaDtaOrTxcalib")]
        PloaDtaOrTxcalib,

        [Description("PlugDTA")]
        PlugDTA
    }

    /// <summary>
    /// params used for InterFace Sniffer data store
    /// </summary>
    public enum InterFace
    {
        OpenWebSocket,
        CloseWebSocket,
        RunLoopSignalStrengthRefresh,
        SnifferData
    }

    public enum ParaIo
    {
        OutVoltage,
        OutCurrent,
        InCurrent
    }

    public enum ParamPconTx
    {
        p_mon,
        p_rect,
        p_loss
    }

    public enum TxType
    {
        TX_RECT_POWER = 0,
        OP_FREQ,
        PK_D1,
        DC_CURR_NEG,
        TX_AmbientTemp,
        TX_FromStartTemp,
        TX_ReportTemp
        , EPP5_TX = 7
    }
}
