namespace ElteNor
{
    /// <summary>
    /// Message type of an authentication data packet: the low nibble of its first payload byte
    /// (responses 1-7, requests 9-11; the rest is reserved).
    /// </summary>
    public enum ADCAuthInformation
    {
        NA = 0x0,
        digest = 0x1,
        Certificate = 0x2,
        Challenge_Auth = 0x3,
        Reserved1 = 0x4,
        Reserved2 = 0x5,
        Reserved3 = 0x6,
        ERROR = 0x7,
        Reserved4 = 0x8,
        Get_Digests = 0x9,
        Get_Certificate = 0xA,
        Challenge = 0xB
    }

    /// <summary>
    /// ADC operating mode status, bits [2:0]: RP/0 to RP/4.
    /// </summary>
    public enum ADC_Operating_mode_STATUS
    {
        RP0 = 0,
        RP1 = 1,
        RP2 = 2,
        RP3 = 3,
        RP4 = 4
    }

    /// <summary>
    /// First byte of an MPP specific request (values as in SpecificRequestField_MPP); the bytes
    /// between the Qi requests and the MPP ones are reserved.
    /// </summary>
    public enum PktBytHDefFields
    {
        Reserved_Start = 0x07,
        Reserved_End = 0xEF,
        Selected_Frequency_Value_Reqst = 0xF0,
        Load_Power_Field = 0xF3,
        Extended_Load_Power = 0xF4,
        Cloak_Ping_Delay = 0xF5,
        Power_Profile_Param = 0xF6,
        Cloak_Delay_Response = 0xF7,
        Cloak_Detect_Ping = 0xF8
    }

    public static class DefaultSafeColour
    {
        /// <summary>Number format of decoded values: at most two decimals.</summary>
        public const string CutOffFormate = "#0.##";
    }
}
