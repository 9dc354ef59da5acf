/*
 * Declares the plain data holders, delegates and enums shared by controller and UI code. These
 * cover serial-port and plot records, the eSDF structure and field types, and UserInput and
 * RefFields, which tie a UI entry to an eSDF element through getter and setter delegates. Packet
 * descriptors for custom phases, data-stream responses and checksum handling sit alongside many
 * code enums. The classes only store constructor arguments, and each Clone method is a
 * MemberwiseClone, so arrays, lists and delegates are shared between a clone and its source.
 * Several enums give one value more than one name or refer to members declared later, which C#
 * resolves within the enum.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows.Forms;
using MessageBox = System.Windows.Forms.MessageBox;
using AppFrameWork;
using System.Web.UI.WebControls;

namespace AppFrameWork
{
    /// <summary>
    /// A handler signature for force-stop notifications, carrying a single flag.
    /// </summary>
    public delegate void DelegateForceStopEvents(bool IsInvokeRer);

    /// <summary>
    /// A handler signature that passes a message index as an int.
    /// </summary>
    public delegate void DelegateUpdateFrmFromImage(int iMsgIndex);

    #region SerialPortCommunication
    /// <summary>
    /// RefEnumList starts as an empty list, so reading it gives no null unless null is assigned.
    /// EnumObjList has no initialiser and stays null until set.
    /// </summary>
    public class COMM_PORT_OBJ
    {
        public int id { get; set; }
        public string Header { get; set; }
        public List<object> EnumObjList { get; set; }
        List<string[]> _RefEnumList = new List<string[]> { };
        public List<string[]> RefEnumList
        {
            get { return _RefEnumList; }
            set { _RefEnumList = value; }
        }

    }

    /// <summary>
    /// Clone returns a shallow copy. Both axes are doubles and dataType is an immutable string, so
    /// the copy does not change when the original does.
    /// </summary>
    public class PlotObject
    {
        public double xAxis { get; set; }
        public double yAxis { get; set; }
        public string dataType { get; set; }

        //To provide copy instance
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    #endregion

    #region STRUCTURE_TYPE
    /// <summary>
    /// CRC here is a plain UInt32, unlike ConfigurationData.CRC, which is nullable. In
    /// TrimMessageBeforeShow a null ConfigurationData.CRC means the CRC is computed from the text.
    /// </summary>
    public class StructureType
    {
        public string Header;
        public ByteOrder_Type ByteOrder;
        public UInt32 CRC;
        public List<DataField> Field;
    }

    /// <summary>
    /// Mode is PTx (0) until assigned, and each array member is null until set.
    /// Controller.UpdateDataInBuffer reads arrays with these same names from its runtime fields.
    /// </summary>
    public class DataField
    {
        public string Name;
        public ESDFFieldMode Mode;
        public UInt32 UInt;
        public int Int;
        public byte[] Bytes;
        public uint[] UInt32_CollectedData;
        public int[] Int32_CollectedData;
        public byte[] Byte_CollectedData;
    }
    /// <summary>
    /// SelectedValue and CheckedStatus are nullable, so "nothing chosen" is null rather than 0.
    /// Component is typed as this namespace's Control enum (Enable, Disable, NOCHANGE), not a
    /// Windows Forms control, because types in the enclosing namespace are found before imported
    /// ones.
    /// </summary>
    public class UserInput
    {
        public RefFields Key;
        public string StrValue;
        public List<string> EnumValues;
        public uint? SelectedValue;
        public int? CheckedStatus;
        public Control Component;
        public int Len { get; set; }

    }
    /// <summary>
    /// Ties one eSDF element (ComboBoxKey) and its combo-box entry (ComboBoxEntrie) to delegates
    /// that read and write the value. Controller.SetValue reads the CopyPath attribute of
    /// ComboBoxEntrie and compares ComboBoxKey with ESDFElement.SerialNumber. Mode defaults to PTx
    /// when unset.
    /// </summary>
    public class RefFields
    {
        public ESDFComboBoxEntries ComboBoxEntrie;
        public ESDFElement ComboBoxKey;
        public Func<object> GetMethod;
        public Func<string> GetReference;
        public Action<object, object> SetMethod;
        public Func<object, object[]> SetMethodWithRef;
        public bool HideInProvMode;
        public ESDFFieldMode Mode;
        public string Name;
        public bool ReadOnly;
        public ByteOrder_Type SubByteOrder;
        public int? SubLength;
        public int? SubStartAddress;
        public bool UseEnumAsHexValue;
        public int[] SubCSV_Details;
        /// <summary>
        /// Assigns the members in one call. ReadOnly is not among them and keeps its existing
        /// value. pSubCSV_Details and pSetMethodWithRef are optional and default to null.
        /// </summary>
        public void SetRefereceFields(string pName,
            bool pHideInProvMode,
            ESDFFieldMode pMode,
            ESDFFieldMode pComboBoxMode,
            ESDFComboBoxEntries pComboBoxEntrie,
            ESDFElement pComboBoxKey,
            Func<object> pGetMethod,
            Func<string> pGetReference,
            Action<object, object> pSetMethod,
            int? pSubLength,
            int? pSubStartAddress,
            bool pUseEnumAsHexValue,
            ByteOrder_Type pSubByteOrder, int[] pSubCSV_Details = null, Func<object, object[]> pSetMethodWithRef = null)
        {
            this.Name = pName;
            this.HideInProvMode = pHideInProvMode;
            this.Mode = pMode;
            this.ComboBoxEntrie = pComboBoxEntrie;
            this.ComboBoxKey = pComboBoxKey;
            this.GetMethod = pGetMethod;
            this.GetReference = pGetReference;
            this.SetMethod = pSetMethod;
            this.SubLength = pSubLength;
            this.SubStartAddress = pSubStartAddress;
            this.UseEnumAsHexValue = pUseEnumAsHexValue;
            this.SubByteOrder = pSubByteOrder;
            this.SubCSV_Details = pSubCSV_Details;
            this.SetMethodWithRef = pSetMethodWithRef;
        }
    }
    #endregion
    /// <summary>
    /// SSBL is 1 and OCP is 2. 0 has no name, so a CONFIG deserialised from JSON without FW_Type
    /// keeps the unnamed value 0.
    /// </summary>
    public enum FWtype
    {
        SSBL = 1,
        OCP
    }


    #region ControllerSettings

    /// <summary>
    /// All controller settings are defined here
    /// </summary>
    public enum ControllerSettings
    {
        /// <summary>
        /// This will turn-off the SSBL communication
        /// </summary>
        [Description("Power Cycle Controller")]
        PowerCycleC3 = 0,
        /// <summary>
        /// Reset controller pins
        /// </summary>
        [Description("Reset Controller")]
        ResetFirmware = 1,

        /// <summary>
        /// None follows ResetFirmware without an initialiser and is therefore 2. It has no
        /// Description.
        /// </summary>
        None
    }

    /// <summary>
    /// NONE is -1 and 0 has no name, so a default Fw_Status is neither Success, Fail nor NONE.
    /// </summary>
    public enum Fw_Status
    {
        NONE = -1,
        /// <summary>
        /// This value is used to indicate success to hexviewer
        /// </summary>
        Success = 1,
        /// <summary>
        /// This value is used to indicate failure to hexviewer
        /// </summary>
        Fail = 2
    }

    /// <summary>
    /// On is 0 and Off is 1, so a zero-initialised Eload field reads as On.
    /// </summary>
    public enum Eload
    {
        On = 0,
        Off = 1
        , EL1 = 2
        , EL2 = 3
        , Current = 4
        , Disable = 5
        , Input = 6
        , VIN = 7
        , Eload_1 = 8
        , LightLoad = 9
    }

    /// <summary>
    /// The first seven members are 0 to 6. The rest are numbered explicitly in no order, and names
    /// such as Constant_Power, CurrentMode, Power, CCM and None are aliases of members declared
    /// later: ConstantPower 41, Current 15, PowerMode 9, MODE_CCM 22 and eNone 25. Because None is
    /// 25, a default EloadMode is CC_Mode (0).
    /// </summary>
    public enum EloadMode
    {
        CC_Mode = 0,
        CR_Mode = 1,
        CP_Mode = 2,
        CV_Mode = 3,
        Custom_CC_Mode = 4,
        Disable = 5,
        Others=6
        , Constant_Power = ConstantPower
        , ConstantVoltage = 61
        , NPT = 77
        , eload_2A_5W = 48
        , Ramp = 19
        , ExternalControl = 56
        , CurrentMode = Current
        , CF = 67
        , EPTLoad = 89
        , Constant_Impedance = 90
        , Constant_Current = 10
        , ApplyLoad = 30
        , OpenLoop = 110
        , mA = 24
        , isResistLoad = 100
        , EloadMode = 66
        , UserDefined = 50
        , Close = 109
        , Power = PowerMode
        , Current = 15
        , NVM = 44
        , CCM = MODE_CCM
        , ConstantCurrent = Constant_Current
        , EloadSettingValue = 17
        , EloadMode1_Constant_power = 63
        , EnumValidateBeforeSpecificMessage = 31
        , INT = 27
        , FIXED = Fixed
        , constant = Constant
        , Manual = 59
        , Regulation = 97
        , Static = STATIC
        , Ohms = 84
        , LoadMode_Extended = 18
        , Pulse = 104
        , AppliedVr = 102
        , EloadMode_EppModulate = 49
        , Constant = 78
        , None = eNone
        , Constant_Ohm_Mode = 111
        , LoadMode_CCIIN = 13
        , OHM = 105
        , hardload = 95
        , _NA_ = 118
        , MeasuredLoadinOhms = 37
        , Actual = 16
        , Off = OFF
        , Eload_Power = PowerMode
        , FODTestMode = 86
        , Current_1X = 93
        , ConstantPower = 41
        , Set_Exact_Irect = 21
        , Greater = 35
        , WriteRead = 117
        , ResistiveConstantResistance = 94
        , eRegulateILIM = 96
        , Active_load = 106
        , EloadResistance = eResistance
        , RESISTIVE = Resistive
        , ERROR = 108
        , PowerMode = 9
        , Loadwatts = 101
        , Auto = 68
        , Volt = 60
        , Fixed = 14
        , STATIC = 7
        , Step1TO1ohms = 107
        , SINK = 81
        , ResistanceMode = eResistance
        , Manuala = 115
        , VisaOn = 52
        , CurrentConstant = 47
        , Constant_load = 26
        , StartTimePriority = 40
        , Max_Power = 53
        , Continuous = 57
        , LoadModulation = 20
        , Load = 73
        , Resistive = 8
        , Resistive_mA = 91
        , eConstantCurrent = Constant_Current
        , CTRL_ERROR = 83
        , ManualMode = Manual
        , eNone = 25
        , ACSFloodLoad = 45
        , Reduced = 64
        , ConstantImpedenceValue = 23
        , Detach = 62
        , SEND_PTX_PWR = 87
        , QiApplication = 54
        , Incremental = 92
        , Steptocheck = 72
        , Resistor = 38
        , LoadMode_CR = 12
        , Step_Current = 79
        , Step = 55
        , VRECT = 113
        , OFF = 51
        , Load_Reduction = 114
        , ChargerOff = 46
        , ResistiveMode = Resistive
        , LOAD_8 = 99
        , Actual_load = 29
        , TheDesignated_EPP_LOAD = 74
        , eConstantResistance = 11
        , gtoff = 98
        , RealLoad = 69
        , MODE_CCM = 22
        , eLoadMode_Current = 85
        , LoadRinging = 36
        , SinglePulse = 75
        , OhmsincreasingMode = 103
        , MustBeOnLoad = 32
        , eSetandSuccess = 116
        , load_Op = 71
        , CC_CV = 82
        , Resistance = eResistance
        , eResistance = 42
        , ExternalEload = 33
        , DEBUG_MODE = 43
        , BLOCK_LOAD = 58
        , eMA = 28
        , Rectifier_Regulation = 70
        , PowerTransfer = 88
        , Optimum = 65
        , ResistiveLoad = 76
        , DataOutsideAllowedRange = 112
        , Exact = 34
        , ABOVE = 39
        , FixedQI = 80

    }

    /// <summary>
    /// This enum is used to represent Quavilor refence power
    /// </summary>
    public enum PowerStates
    {
        /// <summary>
        /// Load Power = 0
        /// </summary>
        MIN = 0,
        /// <summary>
        /// Load Power = 3.89W
        /// </summary>
        LPM = 389,
        /// <summary>
        /// Load Power = 4.56W
        /// </summary>
        NPM = 456,
        /// <summary>
        /// Load Power = 6.0W * 456/2000
        /// </summary>
        LPM6_0 = 271,
        /// <summary>
        /// Load Power = 9W
        /// </summary>
        BPP_9W_LPM = 900,
        // for 15W
        BPP_15W_LPM = 1500,
        /// <summary>
        /// For members whose comments give a formula, the value is hundredths of a watt. LPM 389 is
        /// 3.89 W, and MPP15_0 is 15 × 456 / 2000 = 3.42 W, stored as 342.
        /// </summary>
        BPP_25W_LPM = 2500,
        // for 15W
        MPP_15W_LPM = 1500,     
        /// <summary>
        /// Several names share one value. BPP_15W_LPM, MPP_15W_LPM and MPP_15W_NPM are all 1500,
        /// and NPM, MPP_NPM, TechDev, MPCPE and MPCPM are all 456. Converting such a value back to
        /// a name may return any of them.
        /// </summary>
        MPP_15W_NPM = 1500,
        /// <summary>
        /// Load Power = 20.2W * 456/2024
        /// </summary>
        _113KHz_20_2_2 = 4550,
        /// <summary>
        /// Load Power = 7.5W * 456/2000
        /// </summary>
        MPP7_5 = 171,
        /// <summary>
        /// Load Power = 15W * 456/2000
        /// </summary>
        MPP15_0 = 342,
        /// <summary>
        /// Load Power = 25.5W * 456/2000
        /// </summary>
        MPP25_5 = 581,
        /// <summary>
        /// Load Power = 15.88W * 456/2000
        /// </summary>
        _128kHz15_88 = 362,
        /// <summary>
        /// Load Power = 13.5W * 456/2000
        /// </summary>
        _113kHz13_5 = 308,
        /// <summary>
        /// Load Power = 5.7W * 456/2000
        /// </summary>
        _113KHz5_7 = 130,
        /// <summary>
        /// Load Power = 29.88W * 456/2000
        /// </summary>
        _113kHz29_88 = 680,

        /// <summary>
        /// MPP15 and MPP15_0 are both 342. MPP25 is 570 rather than MPP25_5's 581, and it shares
        /// 570 with _113kHz_P21.
        /// </summary>
        MPP_NPM = 456,
        MPP6 = 272,
        MPP7_95 = 181,

        MPP15 = 342,
        MPP25 = 570,
        TechDev = 456,
        MPP_iC3 = 100,
        MPCPE = 456,
        MPCPM = 456,
        /// <summary>
        /// Per the inline formulas: 13.5 × 4800 / 10000 = 6.48 gives 648, 13.5 × 10000 / 14648 ≈
        /// 9.216 gives 922, and 13.5 × 4800 / 9648 ≈ 6.716 gives 672. Each is hundredths of a watt
        /// rounded to the nearest unit.
        /// </summary>
        _238kHz13_5 = 648,  // 13.5Wx4800/10000
        _243kHz13_5 = 922,  // 13.5Wx10000/14648
        _299kHz13_5 = 672,  // 13.5Wx4800/9648
        _128kHz_P35 = 792,
        _113kHz_15_N04 = 730,
        _113kHz_15_N43 = 692,
        _113kHz_15_N11 = 666,
        _113kHz_N32 = 596,
        _113kHz_N10 = 562,
        _113kHz_P10 = 484,
        _113kHz_P21 = 570,
        _113kHz_P32 = 596,
        _113kHz_P30 = 590,
        _113kHz_P07 = 536,
        /// <summary>
        /// _113kHz_P07 and _113kHz_N07 are both 536, and _113kHz_N32 and _113kHz_P32 are both 596,
        /// so the sign in these names cannot be recovered from the value.
        /// </summary>
        _113kHz_N07 = 536

    }
    #endregion

    #region EventConstantsToPropagate
    /// <summary>
    /// This enum specifies the event identifier to corresponding event
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Null is 0 and 1 has no member. NONE is 7, a value distinct from Null.
        /// </summary>
        Null = 0,
        /// <summary>
        /// updates test id number
        /// </summary>
        Test_ID = 2,
        /// <summary>
        /// updates the sub state id number
        /// </summary>
        SubState_ID = 3,
        /// <summary>
        /// updates the step number
        /// </summary>
        Step_No = 4,
        /// <summary>
        /// updates the progress 
        /// </summary>
        Progress = 5,
        /// <summary>
        /// updates the user action
        /// </summary>
        User_Action = 6,
        NONE = 7
        , Load_Ramp_Complete = 8
        , XCE_IDEAL = 9
        , MppDetection = 10
    }

    /// <summary>
    /// This enum specifies the errors
    /// </summary>
    public enum ErrorConstantEnum
    {
        /// <summary>
        /// Six codes numbered 0 to 5 in pairs: each even value is a SignalStream error and the next
        /// odd value the PacketStream error of the same source.
        /// </summary>
        CriticalError_FPSignalStream = 0,
        CriticalError_FPPacketStream = 1,
        CriticalError_FWSignalStream = 2,
        CriticalError_FWPacketStream = 3,
        CriticalError_SWSignalStream = 4,
        CriticalError_SWPacketStream = 5

    }
    #endregion
    /// <summary>
    /// DEBUG_DesignATE fields and set point are used for WPC debug packets
    /// </summary>
    public class DEBUG_DesignATE
    {
        public ESDFFieldMode RoleMode;
        public DEPTH_FIELD Field;
        public Action<byte[]> Setpoint;

        /// <summary>
        /// Stores the role, depth field and callback as given, with no null checks.
        /// </summary>
        public DEBUG_DesignATE(ESDFFieldMode role, DEPTH_FIELD Type, Action<byte[]> set)
        {
            RoleMode = role;
            Field = Type;
            Setpoint = set;
        }
        //To provide copy instance
        public object Clone()
        {
            // Shallow copy: the clone shares the Setpoint delegate with the original.
            return this.MemberwiseClone();
        }
    }
    /// <summary>
    /// CustomPhase is used to store {static-dynamic-runtime}packet information
    /// </summary>
    public class CustomPhase
    {
        public Action<int, List<double>, int> Set_RP_Functionality;
        public Func<int> Get_RP_Functionality;
        public Action<byte[], Reference> Set_Packet;
        public Func<byte[], int?> GetPowerLimit;
        public List<double> SamplePower;
        public CustomPhaseType PhaseType;
        public string PacketName;
        /// <summary>
        /// Theses are the help strings which indicates the user what are the configuration the user needs to follow
        /// </summary>
        public string[] HelpMessages;
        public int Period; //In ms
        public string PacketShortForm;

        /// <summary>
        /// Stores the arguments as given. Only HelpMessages is normalised: a null becomes an empty
        /// array, so callers can loop over it without a check.
        /// </summary>
        public CustomPhase(string PacketName, 
            CustomPhaseType Type,
            Func<int> get_rp_functionality,
            Action<int, List<double>, int> set_rp_functionality,
            Action<byte[], Reference> set_packet,
            Func<byte[], int?> getPowerLimit,
            List<double> SamplePower,
            int Period,
            string[] HelpMessages,
            string PacketShortForm)
        {
            this.PacketName = PacketName;
            this.PhaseType = Type;
            this.Get_RP_Functionality = get_rp_functionality;
            this.Set_RP_Functionality = set_rp_functionality;
            this.Set_Packet = set_packet;
            this.GetPowerLimit = getPowerLimit;
            this.SamplePower = SamplePower;
            this.Period = Period;
            if (HelpMessages == null)
                this.HelpMessages = new string[] { };
            else
                this.HelpMessages = HelpMessages;

            this.PacketShortForm = PacketShortForm;
        }
        //To provide copy instance
        public object Clone()
        {
            // Shallow copy: SamplePower and HelpMessages are the same list and array in both
            // objects, so adding a sample through one shows in the other. Give a clone new
            // instances before changing them.
            return this.MemberwiseClone();
        }
    }
    /// <summary>
    /// DataStreamResponse is used to store dataStreamReponse packet information
    /// </summary>
    public class DataStreamResponse
    {
        public Action<DataStreamResponseType> SetDataStreamResponse;
        public DataStreamResponseType ResponseType;
        public string Name;

        /// <summary>
        /// ResponseType takes the one-byte DSR codes of DataStreamResponseType, such as ack = 0xFF.
        /// </summary>
        public DataStreamResponse(string Name, DataStreamResponseType Type, Action<DataStreamResponseType> SetDataStreamResponse)
        {
            this.Name = Name;
            this.ResponseType = Type;
            this.SetDataStreamResponse = SetDataStreamResponse;
        }
        //To provide copy instance
        public object Clone()
        {
            // Shallow copy: the clone shares the SetDataStreamResponse delegate.
            return this.MemberwiseClone();
        }
    }
    /// <summary>
    /// This is an enum specifies the hashing value for the provided packet
    /// </summary>
    public enum CustomChucksumMode
    {
        /// <summary>
        /// The first four members are numbered implicitly 0 to 3, which joins up with the explicit
        /// 4 to 7 that follow.
        /// </summary>
        Default = 0, // CHS will not be modified
        CustomChucksumValue, // CHS will be set with value
        ChucksumInversion, //Inverts the CHS value
        ChucksumValuetoZero,  //Sets the Chucksum value to zero
        UseCustomChucksumValue = 4,
        UserDefined = 5,
        collectcustomrplsg = 6,
        UseAssignedFixedValue = 7,
    }
    /// <summary>
    /// Packet information supported by controller (C3)
    /// </summary>
    public class CustomPacketInformation
    {
        public Action<byte[], Reference> SetPacket;
        public CustomChucksumMode ChucksumMode;
        public int? ChucksumValue;
        public string Name;
        public string PacketShortForm;


        /// <summary>
        /// ChucksumValue is nullable and stored as given, null included. The constructor does not
        /// check it against ChucksumMode.
        /// </summary>
        public CustomPacketInformation(string Name, Action<byte[], Reference> SetPacket,
            CustomChucksumMode ChucksumMode, int? ChucksumValue, string PacketShortForm)
        {
            this.Name = Name;
            this.SetPacket = SetPacket;
            this.ChucksumMode = ChucksumMode;
            this.ChucksumValue = ChucksumValue;
            this.PacketShortForm = PacketShortForm;
        }
        //To provide copy instance
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
    /// <summary>
    /// This enum is used to represent firmware update status
    /// </summary>
    public enum FWUpdateStatus
    {
        /// <summary>
        /// Two groups of states share the enum, 0 to 3 and 4 to 7. NONE is an alias of None (7), so
        /// both names compare equal.
        /// </summary>
        Not_Started = 0,
        In_Progress = 1,
        Completed_Failed = 2,
        Completed_Success = 3
        , Running = 4
        , Success = 5
        , Failed = 6
        , None = 7
        , NONE = None
    }
    /// <summary>
    /// This enum is used to represent firmware assert test case
    /// </summary>
    public enum FWAsserMOI
    {
        /// <summary>
        /// Starts at 2, so C3_TPT is 3 and None is 4. The values 0 and 1 have no name.
        /// </summary>
        MPP_TPT = 2,
        C3_TPT,
        None
    }
    /// <summary>
    /// This enum is used to represent DUT profle
    /// </summary>
    public enum DutProfile
    {
        /// <summary>
        /// Descriptions hold the display names, such as MCPE shown as "MCP-E". The implicit run
        /// ends at NONE = 11, and every later member is numbered explicitly. Aliases such as
        /// ExtendedPower, _15W_, BaseProfile and QI_EPP point at other members.
        /// </summary>
        [Description("BPP")]
        BPP = 0,
        [Description("EPP5")]
        EPP5,
        [Description("EPP")]
        EPP,
        [Description("MPP")]
        MPP,
        [Description("APP")]
        APP,
        [Description("MCP-E")]
        MCPE,
        [Description("MCP-M")]
        MCPM,
        [Description("MPP15")]
        MPP15,
        [Description("MPP25")]
        MPP25,
        [Description("APP15")]
        APP15,
        [Description("APP25")]
        APP25,
        [Description("None")]
        NONE
        , DUT_NONE1 = 32
        , QiEPP = 51
        , EPP_WO_COMM_PTx = 92
        , Extended_Power = 47
        , ExtendedPower = Extended_Power
        , WAX = 147
        , Capripower = 105
        , MOB = 96
        , EPP5_EPP10 = 76
        , PRx_V1_3 = 152
        , ProFile_MPP_EPT25W__EPP = 12
        , ePP_PTx_MP = 103
        , EXTENEDED_POWER_PROFILE = 79
        , TPTB1 = 151
        , MPPTx = 167
        , Bare = 142
        , L1_PT_HPP = 55
        , BrivatraDut_PDU = 168
        , PTX15WBPP = 82
        , PRMC_Profile = 28
        , Resonant_MPP = 173
        , UPP_TX = 59
        , EPP5_BSUT = 85
        , flipkart_I_Band = 178
        , PT_MP = 70
        , QiExtended = 45
        , MPP_EPT = 108
        , PMA_BPP = 171
        , BSUT_Profile_MP_Ax4W = 65
        , Full_MPP_Profile = 19
        , _15W_ = Profile15W
        , ExtendedProfile_15W = 78
        , Profile15W = 114
        , WAW = 150
        , Medium_Power = 97
        , TX = 160
        , Power_1_0_MPP = 69
        , Basic_Power = 72
        , TransmitterBPP = 169
        , epp_15 = 181
        , EPP_5W_ONLY_TX = 94
        , MPP_ENC_CPM = 112
        , WLC = 15
        , Power30W = 184
        , MP = 43
        , DMB16 = 20
        , CTX_FINGERPRINT_L = 175
        , HEAT_TX = 95
        , Standard_Power_Profile = 128
        , TV = 121
        , EPPKP = 48
        , Profile50W = 122
        , PC = 117
        , Baseline = 37
        , QI_RESPONDER = 104
        , DUTPROFILE_PPDE = 125
        , Basic1_4 = 134
        , Baseline_BSUT = 38
        , WPCMultiCoilTx = 57
        , PROPRIETARY_PROFILE = 80
        , BaseProfile = Base
        , EXT_Powered_RX = 84
        , Power15W = 46
        , PRx = 93
        , qi_spec = 18
        , Profile_BPP_PTx_5W_9VDC = 164
        , MPP_QUAVILOR_CDMA = 140
        , BSUT_Medium_Power = 39
        , Power25W = 183
        , EXTENDED_POWER_PROFILE = Extended_Power
        , Wireless_Source = 42
        , EPP_5W = 23
        , Power50W = 185
        , RXHP_DelGT = 158
        , EPP10 = 77
        , MLTx = 62
        , PTx_EPPLT5W = 75
        , CL_iPhone = 179
        , RPM3 = 25
        , WPCSingleCoilTx = 58
        , MP3_MP4 = 54
        , RXHP = 156
        , DUT_0A_DATA_5W = 31
        , Extended = 34
        , Unknown = 17
        , BPP_Gen_I_II = 90
        , WAA = 148
        , EPP5_COMM_Resonance = 91
        , MP1_MP2 = 53
        , UMPD = 138
        , WPCP141PowerProfile = 163
        , NO_EPP = 22
        , MP1B = 64
        , PRX15W = 86
        , SourceType = 154
        , PTx_EPPGT5W = 74
        , GloryTwenty = 41
        , HP_XTest = 177
        , WPC = 16
        , MPP_WPC_v1_0_Predefined_xwlbw601 = 172
        , PTU = 27
        , EPP55_Direct_Connect_Foreign_Object_Detection = 88
        , OTHER = 170
        , ExtendedProfile = Extended
        , BASE_DUT_PROFILE = Base
        , Power5W = 182
        , BasePowerProfile = Base_Power_Profile
        , ALLPOWERPROFILE = 186
        , Base_Profile = Base
        , BPPBSUT = 36
        , Relative = 123
        , MP1 = 61
        , Profile5W = 120
        , EPP_MATRIX_L = 176
        , MP2 = 50
        , MP_NonEPP = 99
        , Base_Power_Profile = 68
        , Base_Power_Profile_BPP = 44
        , WAV = 149
        , ProFile_MPP_BPT5W__BPP = 13
        , MPTx = 63
        , DUT_1_DATA_5W = 33
        , Profile2W5W = 118
        , CertificationReference = 137
        , QI_EPP = QiEPP
        , Extender = 66
        , QiPowerTransmitterPrimaryProfile = 67
        , NON_EPP = 126
        , EPP_7W = 135
        , DUT = 24
        , _25W_ = 113
        , UNKNOWN = Unknown
        , BPPU = 71
        , Standard = 127
        , EPP_2_0_0 = 52
        , MPP_UNENC_KDET_EXLD = 110
        , Booster = 49
        , pb = 40
        , C1_ACF = 26
        , MppSpec = 136
        , RXHP_DelU = 157
        , PWR_Profile_15W_or_greater = 81
        , Profile30W = 119
        , E_MP_TX_PLUS = 100
        , Resonant_MPP_VAMP = 174
        , MP_MPPTx = 161
        , eMP_PTx = 102
        , Neg_Profile = 29
        , MPP_UNENC = 107
        , MPPP = 162
        , ExtPhone = 116
        , Profile5W2 = 115
        , Custom = 124
        , KitchenV1_3_V2 = 89
        , PTx5w = 165
        , wpcHC2 = 30
        , MPP_ENC_CPM_EPT = 111
        , TestCase3_6_1 = 133
        , E_MP_TX_CARRGEN = 101
        , EPP5_Solutions_and_Accessories = 87
        , Others = 141
        , RXLP = 155
        , MPP_CPPE = 139
        , CL_Quavilor = 180
        , MPP_ENC = 109
        , MPP_TPT = 14
        , PTX5W = 83
        , MPP_BPP = 106
        , Base = 35
        , BPP_EPP_BASE_TX = 60
        , Profile_BPP_PTx_5W_BC = 166
        , Medium = 73
        , ThreeWConsumerProducer = 56
        , eDutProfileEpp1 = 129
        , EPP_TX = 98
        , RXHP_DelQF = 159
        , Power0 = 21
    }
    /// <summary>
    /// This enum is used to represent custom mode version
    /// </summary>
    public enum CustomModeVersion
    {
        /// <summary>
        /// The implicit values 0 to 17 end at V_2_3_1 = 17, which meets the explicit
        /// Custom_V16_Version = 18. Description text uses dots, such as V_1_3_3 shown as "V_1.3.3",
        /// and MPCPE shown as "MCP-E".
        /// </summary>
        [Description("V_1.2.4")]
        V_1_2_4 = 0,
        [Description("V_1.3")]
        V_1_3,
        [Description("V_1.3.3")]
        V_1_3_3,
        [Description("Technology Development")]
        Technology_Development,
        [Description("MPP")]
        MPP,
        [Description("APP")]
        APP,
        [Description("MPP15")]
        MPP15,
        [Description("MPP25")]
        MPP25,
        [Description("MCP-E")]
        MPCPE,
        [Description("MCP-M")]
        MPCPM,
        [Description("V_2.0.1")]
        V_2_0_1,
        [Description("BPP")]
        BPP,
        [Description("EPP")]
        EPP,
        [Description("V_2.1")]
        V_2_1,
        [Description("V_2.0.0")]
        V_2_0_0,
        [Description("APP15")]
        APP15,
        [Description("APP25")]
        APP25,
        [Description("V_2.3.1")]
        V_2_3_1,
        /// <summary>
        /// From 18 onward the values are explicit and have gaps; for example 22 and 29 to 32 have
        /// no member.
        /// </summary>
        Custom_V16_Version = 18,
        V_2_2_15W_25W_BPPPS = 19,
        V_2_1_App = 20,
        V_2_2_15W_BPPPS = 21,
        Customrev1x = 23,
        Custom_156 = 24,
        Custom_19 = 25,
        Custom_219 = 26,
        Custom_172 = 27,
        Custom_227 = 28,
        MPP_PRx = 33,
        MPE_PRx = 34,
        V_1_2_1 = 40,
        V_1_2_2 = 41,
        V_1_3_0_Ver = 42,
        V_1_3_1 = 43,
        V1_3_0_WPC3Baseline = 44,
        V1_3_1_FastWPC3 = 45,
        V1_3_1_ExtendedV3 = 46,
        V1_3_1_ExtendedMPP = 47,
        TPR = 48,
        None = 49,
        Standard = 50,
        Custom1_0 = 51,
        QEARLY = 52,
        QBASIC = 53,
        Spec = 54,
        Custom = 55,
        INTEROP = 56,
        Default = 57,
        v1_2 = 58,
        v1_4 = 59,
        h1_5 = 60,
        v2 = 61,
        vZenrelin = 62,
        v2_5 = 63,
        MPPCustomv4P0_1 = 64,
        MPPCustomv4P0_4 = 65,
        WPCCert_v1p4 = 66,
        MPPCustomv3P0_2 = 67,
        MPPCustomv3P0_6 = 68,
        WPCCert_v1p2 = 69,
        MPPCustomv3P0_1_A2 = 70,
        MFC6113 = 71,
        PIFA = 72,
        Anomalies_Ver_14 = 73,
        AnyPowerReceiver_Anomalies = 74,
        White = 75,
        Yellow = 76,
        CSTM_V0 = 77,
        CSTM_V1 = 78,
        CTSVERSION_1_3 = 79,
        CTSVERSION_1_2 = 80,
        BPP_and_EPP_v11 = 81,
        Low_and_Midpower_v7 = 82,

    }
    /// <summary>
    /// This enum is used to represent custom ping type
    /// </summary>
    public enum CustomModePingType
    {
        [Description("Digital Ping")]
        Digital_Ping = 1,
        [Description("Analog Ping")]
        Analog_Ping,
        [Description("Digital and Analog Ping")]
        Digital_and_Analog,
        /// <summary>
        /// The first three members run 1 to 3 implicitly, and PHASE_SHIFT is fixed at 4 with no
        /// Description.
        /// </summary>
        PHASE_SHIFT = 4,

    }
    public enum FileSource
    {
        /// <summary>
        /// ExternalFile is 0 and is the default. The two members without Descriptions continue at 2
        /// and 3.
        /// </summary>
        [Description("External File")]
        ExternalFile = 0,
        [Description("TPT File")]
        TPTFile = 1,
        ExternalSourcesCapture = 2,
        LOCAL_LOOP = 3,

    }
    
    /// <summary>
    /// Values are not in declaration order. SSBLVersion is 5 but is listed before Flash_Erase (3)
    /// and Firmware_Update (4).
    /// </summary>
    public enum Firmware_Mode_Selection
    {
        Mode_selection = 1,
        Reset = 2,
        SSBLVersion = 5,
        Flash_Erase = 3,
        Firmware_Update = 4,
        Fw_File_Sum = 6,
        ShortFixtureVersion = 7,
        ESBL = 8,
        SMFW_C1 = 9,
    }

    /// <summary>
    /// Numbering starts at 0 here, unlike Firmware_Mode_Selection, so the same operation gets
    /// different numbers in the two enums: Mode_selection is 1 there and 3 here.
    /// </summary>
    public enum GetStatusOperation
    {
        FW_Update_Status = 0,
        FW_File_CheckSum = 1,
        SSBL_Version = 2,
        Mode_selection = 3,
        ShortFixture_Version = 4
        , FW_MODE = 5
    }

    /// <summary>
    /// Values up to 0x8F are the codes their names state. From None = 0x90 onward the members are
    /// one apart up to _FSK_Request = 0xC3. The member named _0x90 is 0xAC; the value 0x90 belongs
    /// to None.
    /// </summary>
    public enum GeneralRequest
    {
        DataNotAvailable = 0x00,
        Proprietary_0x1E = 0x1E,
        Proprietary_0x1F = 0x1F,
        Proprietary_0x2E = 0x2E,
        Proprietary_0x2F = 0x2F,
        PT_Identification = 0x30,
        PT_Capability = 0x31,
        Proprietary_0x3F = 0x3F,
        Proprietary_0x4F = 0x4F,
        Proprietary_0x5F = 0x5F,
        Proprietary_0x6F = 0x6F,
        Proprietary_0x7F = 0x7F,
        Proprietary_0x8F = 0x8F,
        None = 0x90
        , PingRequest = 0x91
        , GetRequest = 0x92
        , OperatingFrequency = 0x93
        , RectifiedPower = 0x94
        , RectifiedVoltage = 0x95
        , DieTemperature = 0x96
        , ClearError = 0x97
        , LoadRelease = 0x98
        , ClearErrorAndLinkStatus = 0x99
        , TrigOff = 0x9a
        , FixedFrequency = 0x9b
        , IgnoreSecondCooldown = 0x9c
        , ClearErrorHandleMode = 0x9d
        , SwitchingFrequency = 0x9e
        , ActivateGenericQ = 0x9f
        , Empty = 0xa0
        , All = 0xa1
        , TXID_Request = 0xa2
        , StartTestCase = 0xa3
        , BistDataRcvPwrMax = 0xa4
        , Tx_ServiceProfile = 0xa5
        , FOD_PARM_MULTICOIL_ID = 0xa6
        , GetFWUpdateResponse = 0xa7
        , SRQ_FSK = 0xa8
        , REQ = 0xa9
        , Extended_identification = 0xaa
        , SSTAT = 0xab
        , _0x90 = 0xac
        , Srq_X = 0xad
        , SIG_STRENGTH_PKT = 0xae
        , Wait = 0xaf
        , eGR_AllDecodedMsgs = 0xb0
        , CounterReport = 0xb1
        , PingGT = 0xb2
        , CommunicationsAndControl = 0xb3
        , ID = 0xb4
        , GRQ_NA = 0xb5
        , DMA = 0xb6
        , COMMON = 0xb7
        , EPP = 0xb8
        , End_Of_Phase = 0xb9
        , DATA_STREAMER_OPERATION_X0 = 0xba
        , STP_dataTrigCondFromPTONowTillFirstSTA = 0xbb
        , N_A = 0xbc
        , _3 = 0xbd
        , Message_Received = 0xbe
        , SRQ = 0xbf
        , RP_Based_Power_Control = 0xc0
        , General_4x90 = 0xc1
        , TRIGGER_REQ = 0xc2
        , _FSK_Request = 0xc3
    }

    /// <summary>
    /// PhaseType in CustomPhase takes these values, numbered 0 to 2.
    /// </summary>
    public enum CustomPhaseType
    {
        StaticPackets = 0,
        DynamicPackets = 1,
        RuntimePackets = 2
    }

    /// <summary>
    /// The counts are numbered from 1 here (Cycle_512 = 1), while CycleConfiguration numbers the
    /// same counts from 0 (_512Cycles = 0). Convert between the two by name, not by casting.
    /// </summary>
    public enum FSK_CYCLES
    {
        None = 0,
        Cycle_512,
        Cycle_256,
        Cycle_128,
        Cycles_64
    }

    public enum FOMessageType
    {
        None,
        LateralOffset
    }

    /// <summary>
    /// DMA_ALL is 0, and the combinations 4 to 7 are separate codes, not bit masks. DMA1_DMA2 is 4,
    /// not DMA1 | DMA2; that combination is 3, which is DMA3.
    /// </summary>
    public enum DmaReqForTestCase
    {
        DMA_ALL=   0,
        DMA1 = 1,
        DMA2 = 2,
        DMA3 = 3,
        DMA1_DMA2 = 4,
        DMA1_DMA2_DMA3 = 5,
        DMA2_DMA3 = 6,
        DMA1_DMA3 = 7
    }

   

    /// <summary>
    /// Each value is the request code and the PacketShortForm attribute its short tag. The codes
    /// 0x01, 0x08 and 0x0E have no member.
    /// </summary>
    public enum GetRequestParam
    {
        [PacketShortForm("GET/xid")]
        XID = 0x00,
        [PacketShortForm("GET/inv")]
        INV = 0x02,
        [PacketShortForm("GET/plap")]
        PLAP = 0x03,
        [PacketShortForm("GET/ecap")]
        ECAP = 0x04,
        [PacketShortForm("GET/rcs")]
        RCS = 0x05,
        [PacketShortForm("GET/chs")]
        CHS = 0x06,
        [PacketShortForm("GET/kest")]
        KEST = 0x07,
        [PacketShortForm("GET/err")]
        ERR = 0x09,
        [PacketShortForm("GET/modecap")]
        MODECAP = 0x0A,
        [PacketShortForm("GET/modexcap")]
        MODEXCAP = 0x0B,
        [PacketShortForm("GET/matedq_res")]
        MatedQ = 0x0C,
        [PacketShortForm("GET/plap_2")]
        PLAP_2 = 0x0d,
        [PacketShortForm("GET/gmp")]
        GMP = 0x0f,
        [PacketShortForm("GET/cal_cap")]
        CAL_CAP = 0x10,
        [PacketShortForm("GET/dpcal_param")]
        DPCAL_PARAM = 0x11
    }
    /// <summary>
    /// The values equal DSR_Response's NAK, POLL, ND and ACK. Every member shares the Description
    /// "DSR", so only the PacketShortForm tag tells them apart.
    /// </summary>
    public enum DataStreamResponseType
    {
        [PacketShortForm("DSR/nak")]
        [Description("DSR")]
        nak = 00,
        [PacketShortForm("DSR/poll")]
        [Description("DSR")]
        poll = 0x33,
        [PacketShortForm("DSR/nd")]
        [Description("DSR")]
        nd = 0x55,
        [PacketShortForm("DSR/ack")]
        [Description("DSR")]
        ack = 0xFF
    }

    public enum String_EPT
    {
        EPT,
        nul,
        OV,
        OT,
        OC,
        OCP,
        OD,
    }

    /// <summary>
    /// Both members share the Description "FOD"; PacketShortForm separates qf (0) from rf (1).
    /// </summary>
    public enum FOD
    {
        [PacketShortForm("FOD/qf")]
        [Description("FOD")]
        qf = 0x00,
        [PacketShortForm("FOD/rf")]
        [Description("FOD")]
        rf = 0x01,
    }

    /// <summary>
    /// The six named members take 0 to 5 implicitly, then Reserved_6 and Reserved_7 are fixed at 6
    /// and 7, giving eight values in all.
    /// </summary>
    public enum LPM_Mode_Bit
    {
        AC,
        LPMHP,
        LPMHPA,
        DIM,
        PIM,
        PDM,
        Reserved_6 = 6,
        Reserved_7 = 7,
    }

    /// <summary>
    /// Numbered implicitly from FILE = 0 to I_RECT5 = 18. Inserting a member shifts every later
    /// value.
    /// </summary>
    public enum WPC_Debug
    {
        FILE,
        TEST_CASES_RESULTS,
        DEBUG,
        FP_CONSOLE,
        LDO_OUT,
        VRECT,
        PTX_IIN,
        FO_IIN,
        LOAD_POWER,
        VCTX,
        V_COIL,
        I_COIL,
        I_RMS,
        V_ITX,
        ADC_COIL_VOLTAGE_0_PING,
        COIL_CURRENT_AT_0_PING,
        POWER_PKT,
        V_RECT5,
        I_RECT5
    }

    /// <summary>
    /// The same codes as EPT_Code, without Reserved (0x11), under short names. pmc (0x10) is listed
    /// before an (0x0A), which does not affect the values. Every Description is "EPT", so only
    /// PacketShortForm distinguishes the members.
    /// </summary>
    public enum End_Power_Transfer
    {
        [PacketShortForm("EPT/nul")]
        [Description("EPT")]
        nul = 0x00,
        [PacketShortForm("EPT/cc")]
        [Description("EPT")]
        cc = 0x01,
        /// <summary>
        /// if is a C# keyword and cannot be a member name, hence i_f for code 0x02.
        /// </summary>
        [PacketShortForm("EPT/if")]
        [Description("EPT")]
        i_f = 0x02,
        [PacketShortForm("EPT/ot")]
        [Description("EPT")]
        ot = 0x03,
        [PacketShortForm("EPT/ov")]
        [Description("EPT")]
        ov = 0x04,
        [PacketShortForm("EPT/oc")]
        [Description("EPT")]
        oc = 0x05,
        [PacketShortForm("EPT/bf")]
        [Description("EPT")]
        bf = 0x06,
        [PacketShortForm("EPT/nr")]
        [Description("EPT")]
        nr = 0x08,
        [PacketShortForm("EPT/pmc")]
        [Description("EPT")]
        pmc = 0x10,
        [PacketShortForm("EPT/an")]
        [Description("EPT")]
        an = 0x0A,
        [PacketShortForm("EPT/rst")]
        [Description("EPT")]
        rst = 0x0B,
        [PacketShortForm("EPT/rep")]
        [Description("EPT")]
        rep = 0x0C,
        [PacketShortForm("EPT/nfc")]
        [Description("EPT")]
        nfc = 0x0D,
        [PacketShortForm("EPT/ptxnfc")]
        [Description("EPT")]
        ptxnfc = 0x0E,
        [PacketShortForm("EPT/rcl")]
        [Description("EPT")]
        rcl = 0x0F,
    }

    /// <summary>
    /// This enum is is used to represent board DUT type 
    /// </summary>
    public enum HSADCDUTType
    {
        /// <summary>
        /// NONE follows VPD = 6 without an initialiser and is therefore 7.
        /// </summary>
        Cons = 0,
        Prov = 1,
        DRP = 2,
        PC = 3,
        CP = 4,
        Cable = 5,
        VPD = 6,
        NONE,
    }

    /// <summary>
    /// FSMeasurement is an enum specifies the filed structure for measurements
    /// </summary>
    public enum FsMeasurementDigitalPing
    {
        /// <summary>
        /// Description holds the text shown for each measurement, units included, such as "I_RMS
        /// (mA)" for I_RMS.
        /// </summary>
        [Description("Ping Count")]
        Ping_count = 0,
        [Description("Ping Frequency")]
        Ping_frequency = 1,
        [Description("I_RMS (mA)")]
        I_RMS = 2    
    }
    /// <summary>
    /// Field structure for measurements
    /// </summary>
    public enum FsMeasurementAnalogPing
    {
        /// <summary>
        /// Values 0 to 9 follow declaration order, and each Description holds the display text.
        /// </summary>
        [Description("Ping Count")]
        Ping_count = 0,
        [Description("Q-measured value")]
        QMeasured_value = 1,
        [Description("F-measured value")]
        F_measured_value = 2,
        [Description("Ping Frequency")]
        Ping_frequency = 3,
        [Description("VCTx +ve Peak value")]
        VCTx_Positive_Peak_value = 4,
        [Description("VCTx -ve Peak value")]
        VCTx_Negative_Peak_value = 5,
        [Description("Coil current +ve Peak value")]
        Coil_current_Positive_Peak_value = 6,
        [Description("Coil current -ve Peak value")]
        Coil_current_Negative_Peak_value = 7,
        [Description("VCTx peak to peak value")]
        VCTx_peak_to_peak_value = 8,
        [Description("Coil current peak to peak value")]
        Coil_current_Peak_to_peak_value = 9
    }
    /// <summary>
    /// BRIVATRAAppState is used to represent app for GUI
    /// </summary>
    public enum BRIVATRAAppState
    {
        /// <summary>
        /// REMOTE is 0, so an unset field reads as REMOTE.
        /// </summary>
        REMOTE = 0,
        LOCAL = 1
    }
    /// <summary>
    /// BRIVATRAWfmType is an enum used to represent waveform type for GUI application
    /// </summary>
    public enum BRIVATRAWfmType
    {
        /// <summary>
        /// AdcWaveForm, ScopeWaveForm and QDWaveForm are 0 to 2 implicitly, and the explicit
        /// SpectrumWaveForm = 3 and CoreWaveForm = 4 continue the same run.
        /// </summary>
        AdcWaveForm = 0,
        ScopeWaveForm,
        QDWaveForm
        , SpectrumWaveForm = 3
        , CoreWaveForm = 4
    }
}
