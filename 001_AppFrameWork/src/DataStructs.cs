namespace AppFrameWork
{
    /// <summary>
    /// Connection state of the C3 hardware.
    /// </summary>
    public enum C3HWConnStatus
    {
        Connected,
        Not_Connected
    }


    /// <summary>
    /// How to detect the attach or detach
    /// </summary>
    public enum AttachDetachSelection
    {
        /// <summary>
        /// By measuring the rectified voltage level
        /// </summary>
        RectifiedVoltageMethod,

        /// <summary>
        /// Using the detachmeter
        /// </summary>
        HardwareMethod,

        /// <summary>
        /// Using the Variomicro's CoilVoltageDetachEvent;
        /// </summary>
        CoilVoltageMethod
    }


    /// <summary>
    /// Different Type of Packets
    /// </summary>
    public enum C3_SRQ
    {
        /// <summary>
        /// Enable Only
        /// </summary>
        [PacketShortForm("SRQ/en")]
        [System.ComponentModel.Description("SRQ")]
        en = 0, 
                /// <summary>
                /// General packet
                /// </summary>
        [PacketShortForm("SRQ/gp")]
        [System.ComponentModel.Description("SRQ")]
        gp = 1, 
                /// <summary>
                /// Test packet
                /// </summary>
        [PacketShortForm("SRQ/rpr")]
        [System.ComponentModel.Description("SRQ")]
        rpr = 2, 

        /// <summary>
        /// FSK Static ping
        /// </summary>
        [PacketShortForm("SRQ/fsk")]
        [System.ComponentModel.Description("SRQ")]
        fsk = 3,

        /// <summary>
        /// Used for PPDE
        /// </summary>
        [PacketShortForm("SRQ/rp")]
        [System.ComponentModel.Description("SRQ")]
        rp = 4,

        /// <summary>
        /// WPC Code
        /// </summary>
        [PacketShortForm("SRQ/rep")]
        [System.ComponentModel.Description("SRQ")]
        rep = 5,

        /// <summary>
        /// Only for MPP operation
        /// </summary>
        [PacketShortForm("SRQ/rcs")]
        [System.ComponentModel.Description("SRQ")]
        rcs = 6,
        /// <summary>
        /// Carries the same SRQ short form and description as the codes above; only the value
        /// differs.
        /// </summary>
        [PacketShortForm("SRQ/pch")]
        [System.ComponentModel.Description("SRQ")]
        pch = 7,

        /// <summary>
        /// Turtle SKU 0
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F0 = 0xf0,
        /// <summary>
        /// For MPP only
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F1 = 0xf1,
        /// <summary>
        /// DEDE 10 Sec ping
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F2 = 0xf2,
        /// <summary>
        /// Standbye
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F3 = 0xf3,
        /// <summary>
        /// Turtle 
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F4 = 0xf4,
        /// <summary>
        /// Turtle
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F5 = 0xf5,
        /// <summary>
        /// MPP Auth
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F6 = 0xf6,
        /// <summary>
        /// MPP PPE
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F7 = 0xf7,
        /// <summary>
        /// STAR
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F8 = 0xf8,
        /// <summary>
        /// Work around for full power
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        F9 = 0xf9,
        /// <summary>
        /// Reserved 16
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FA = 250,
        /// <summary>
        /// Reserved 20
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FB = 251,
        /// <summary>
        /// Reserved 21
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FC = 252,
        /// <summary>
        /// Reserved 22
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FD = 253,
        /// <summary>
        /// Reserved 23
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FE = 254,
        /// <summary>
        /// Reserved 24
        /// </summary>
        [PacketShortForm("SRQ/prop")]
        [System.ComponentModel.Description("SRQ/prop")]
        FF = 255
    }

    /// <summary>
    /// Application Module from MPP and C3 variants
    /// </summary>
    public enum AppModule
    {
        /// <summary>
        /// The member names are compared as text with HWType through ParseEnumFromDB, so renaming
        /// one breaks the hardware lookup.
        /// </summary>
        C3_TPR,
        C3_TPT,
        MPP_TPR,
        MPP_TPT,
        Calibration_TPR,
        Calibration_TPT,
        /// <summary>
        /// NONE comes last, so it is not the default (0) value. A zero-initialised AppModule is
        /// C3_TPR.
        /// </summary>
        NONE,
    }

    /// <summary>
    /// None = 0 makes a default-initialised value mean that no mode is running.
    /// </summary>
    public enum AppRunningMode
    {
        None = 0,
        TestCaseMode = 1,
        ExerciserMode = 2,
        SyntheticMode = 3
    }
    
    /// <summary>
    /// Defines editorials used for additional algorithms
    /// </summary>
    public enum AdditionalTestcasesEnum_V_1_3 : long
    {
        /// <summary>
        /// The underlying type is long because several members below do not fit in an int.
        /// </summary>
        EPT_NULL   = 0x200,
        EPT_CC     = 0x201,
        EPT_IF     = 0x202,
        EPT_OT     = 0x203,
        EPT_OV     = 0x204,
        EPT_OC     = 0x205,
        EPT_BF     = 0x206,
        EPT_NR     = 0x208,
        EPT_AN     = 0x20A,
        EPT_RST    = 0x20B,
        EPT_REP    = 0x20C,
        EPT_NFC    = 0x20D,
        EPT_PTX_NFC = 0x20E,
        EPT_RANDOM = 0x20F,
        /// <summary>
        /// These values share one enum with the EPT codes above, so a new member must not reuse any
        /// existing value, or the two names become aliases.
        /// </summary>
        ADC        = 0x00000025,
        ADC_END    = 0x00002000,
        ADC_AUTH   = 0x00201020,
        ADC_RST    = 0x00202800,
        ADC_PROP   = 0x00002510,
        CHS        = 0x00000005,
        GRQ        = 0x00000007,
        SRQ        = 0x20,
        FOD        = 0x22,
        WPID_HI    = 0x54,
        WPID_LO    = 0x55,
        XID        = 0x81,
        PROP_8     = 0x84,
        PROP_12    = 0xA4,
        PROP_16    = 0xC4,
        PROP_20    = 0xE2,
        Reserved1  = 0xE4,
        Reserved2  = 0xE5,
        Reserved3  = 0xE6,
        Reserved4  = 0xE7,
        Reserved5  = 0xE8,
        RP         = 0x00000031,
        ADT_1e     = 0x00000016,
        DSR        = 0x00000015,
        // C3 specific
        Illegal_CE = 0x364,
        Illegal_RP8 = 0x463,
        Illegal_CHS = 0x552,
        Illegal_PCH = 0x60A,
        Illegal_GRQ_CAP = 0x731,
        Illegal_SRQ_GP = 0x20010C,
        Illegal_NEGO = 0x900,
        Illegal_FOD_RF = 0x2201,
        Illegal_FOD_QF = 0x220039,
        Illegal_DSR_ACK = 0x15FF,
        Illegal_ADC_AUTH = 0x251010,
        Illegal_SRQ_RPR = 0x200277,
        Illegal_SIG = 0x1E2,
        Illegal_ADT_1e = 0x1622,
        Illegal_RP = 0x31007463,
        Illegal_ADT_1o = 0x1711,
        Illegal_ADT_2e = 0x262244,
        Illegal_ADT_2o = 0x271133,
        Illegal_ADT_3e = 0x36224466,
        Illegal_ADT_3o = 0x37113355,
        Illegal_ADT_4e = 301222618760L,
        Illegal_ADT_4o = 305231254903L,
        Illegal_ADT_5e = 94705176447010L,
        Illegal_ADT_5o = 95731387299737L,
        Illegal_ADT_6e = 28748124797805124L,
        Illegal_ADT_6o = 29010834776103185L,
        Illegal_ADT_7e = 8512441452844958822L,
        Illegal_ADT_7o = 8579695207289262387L,
        Illegal_PROP_1e = 0x1822,
        Illegal_PROP_1o = 0x1911,
        Illegal_PROP_2e = 0x282244,
        Illegal_PROP_2o = 0x291133,
        Illegal_PROP_3 = 0x38113355,
        Illegal_PROP_4 = 309812553352L,
        Illegal_PROP_5 = 96830611473493L,
        Illegal_PROP_6 = 29292236164584806L,
        Illegal_PROP_7 = 8651733962740557431L,
        Illegal_WPID_HI = 92511693525958L,
        Illegal_WPID_LO = 93611205153734L,
        Illegal_CFG_BP = 89103391532032L,
        Illegal_ID = 8147857310771983172L
    }
    
    /// <summary>
    /// The value is the size in KiB. For example, _4096_bytes = 4 gives 4 × 1024 = 4096 bytes. The
    /// Description text is what gets shown.
    /// </summary>
    public enum ADC_asset_byte_data
    {
        [System.ComponentModel.Description("1024 bytes")]
        _1024_bytes = 1,

        [System.ComponentModel.Description("2048 bytes")]
        _2048_bytes = 2,

        [System.ComponentModel.Description("4096 bytes")]
        _4096_bytes = 4,

        [System.ComponentModel.Description("8192 bytes")]
        _8192_bytes = 8,

    }

    /// <summary>
    /// Controle bit definition for ADC
    /// </summary>
    public enum ADCDataControl
    {
        /// <summary>
        /// The control values are not in numeric order. End is 0x00 and None = 0xff stands for no
        /// control, so 0xff must not be assigned to a real control.
        /// </summary>
        Reserved = 0x01,
        End = 0x00,
        Auth = 0x02,
        Rst = 0x05,
        Prop = 0x10,
        None = 0xff
    }

    /// <summary>
    /// The values run from 0 to 6 in the same order as AgilentDataType, so casting between the two
    /// keeps the meaning.
    /// </summary>
    internal enum AgilentBufferType
    {
        UnKnown = 0,

        Normal_32_Bit = 1,

        Maximum_Float_Data = 2,

        Minimum_Float_Data = 3,

        Time_Float_Data = 4,

        Counts_32_Bit_Float_Data = 5,

        Digital_UnSigned_8_Bit = 6,
    }

    public enum AgilentDataType
    {
        DATA_UNKNOWN = 0,

        DATA_NORMAL = 1,

        DATA_MAX = 2,

        DATA_MIN = 3,

        DATA_TIME = 4,

        DATA_COUNTS = 5,

        DATA_LOGIC = 6,
    }

    /// <summary>
    /// Waveform acquisition types. Keep the numbering from 0 to 6 if values are cast from an
    /// integer.
    /// </summary>
    public enum AgilentWavefromType
    {
        UNKNOWN = 0,

        NORMAL = 1,

        PEAK_DETECT = 2,

        AVERAGE = 3,

        HORZ_HISTOGRAM = 4,

        VERT_HISTOGRAM = 5,

        LOGIC = 6,
    }

    public enum AgilentWfmUnits
    {
        UNKNOWN = 0,

        VOLT = 1,

        SECOND = 2,

        CONSTANT = 3,

        AMP = 4,

        DECIBEL = 5,
    }

    /// <summary>
    /// These are bit masks for the top bits of an ASN.1 identifier octet. CONSTRUCTED (0x20) is
    /// meant to be OR-ed with a class and a tag number, for example 0x20 | 0x10 = 0x30.
    /// </summary>
    public enum Asn1Class: byte
    {
        UNIVERSAL        = 0x00,
        CONSTRUCTED      = 0x20,
        APPLICATION      = 0x40,
        CONTEXT_SPECIFIC = 0x80,
        PRIVATE          = 0xc0
    }

    public enum AuthenticationMsgType{
        Reserved               = 0x00,
        DIGESTS                = 0x01,
        CERTIFICATE            = 0x02,
        CHALLENGE_AUTH         = 0x03,
        ERROR                  = 0x07,
        GET_DIGESTS            = 0x09,
        GET_CERTIFICATE        = 0x0a,
        CHALLENGE              = 0x0b,
        KEY_REQUEST            = 0xf1,
        KEY_RESPONSE           = 0xf2,
        VERIFY_REQUEST         = 0xf3,
        VERIFY_RESPONSE        = 0xf4,
        /// <summary>
        /// PROP takes the top byte value 0xff. NONE is 0x100, one past the byte range, so it cannot
        /// match any message type read from a single byte.
        /// </summary>
        PROP                   = 0xff,
        NONE                   = 0xff + 0x01
    }

    /// <summary>
    /// Null = 0x04 acts as a status value of its own here, not a null reference.
    /// </summary>
    public enum Auth_Status {
        Valid = 0x01,
        Not_Valid = 0x02,
        ChainLinkingError = 0x03,
        Null = 0x04
    }

    /// <summary>
    /// The numbering is unrelated to AuthenticationMsgType even where the names are alike. For
    /// example, Digest is 0x07 here but DIGESTS is 0x01 there.
    /// </summary>
    public enum Auth_Pkt_Type {
        Certificate_Chain       = 0x01,
        Challenge_Auth          = 0x02,
        Digest                  = 0x07,
        Verify_Signature        = 0x0a,
        Null                    = 0x0b
    }

    public enum AccessMode
    {
        NO_LOCK    = 0x00
    }

    public enum CRx_Status
    {
        /// <summary>
        /// Zero is the 710 nF setting, so a default-initialised value selects it.
        /// </summary>
        _710nF = 0,
        _174nF = 1
    }
}//namespace AppFrameWork
