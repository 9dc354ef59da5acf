using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using MessageBox = System.Windows.Forms.MessageBox;
using AppFrameWork;
using System.Web.UI.WebControls;

namespace AppFrameWork
{
    /// <summary>
    /// Callers pass a flag telling the handler whether a re-run should be triggered after stopping.
    /// </summary>
    public delegate void DelegateForceStopEvents(bool IsInvokeRer);

    public delegate void DelegateUpdateFrmFromImage(int iMsgIndex);

    #region SerialPortCommunication
    /// <summary>
    /// RefEnumList starts as an empty list, so callers can add to it without a null check.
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
    /// The returned object is a shallow copy; dataType is a string, so a copy shares no mutable
    /// state.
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
    /// CRC is held separately from Field so the checksum can be written or checked apart from the
    /// field list.
    /// </summary>
    public class StructureType
    {
        public string Header;
        public ByteOrder_Type ByteOrder;
        public UInt32 CRC;
        public List<DataField> Field;
    }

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
    /// SelectedValue and CheckedStatus are nullable so that "not chosen" can be told apart from
    /// zero.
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
    /// Getter and setter delegates let one record read and write an eSDF field without reflection
    /// at each call.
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
        /// pComboBoxMode is accepted but not stored, so only pMode sets Mode.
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
    /// Only SSBL has an explicit value; OCP follows as 2.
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
        /// None takes the next value, 2.
        /// </summary>
        None
    }

    /// <summary>
    /// NONE is -1 so it cannot clash with the success or failure codes reported to the hex viewer.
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
    /// On is 0 and Off is 1, the reverse of EnableDisable, so the two enums must not be cast into
    /// each other.
    /// </summary>
    public enum Eload
    {
        On = 0,
        Off = 1
    }

    public enum EloadMode
    {
        CC_Mode = 0,
        CR_Mode = 1,
        CP_Mode = 2,
        CV_Mode = 3,
        Custom_CC_Mode = 4,
        Disable = 5,
        Others=6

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
        /// Both fields set to 1500 are aliases; ToString on 1500 returns only one of their names.
        /// </summary>
        BPP_25W_LPM = 2500,
        // for 15W
        MPP_15W_LPM = 1500,     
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
        /// 13.5 times 4800 over 10000 gives 6.48, stored as 648.
        /// </summary>
        _238kHz13_5 = 648,  // 13.5Wx4800/10000
        /// <summary>
        /// 13.5 times 10000 over 14648 gives about 9.22, stored as 922.
        /// </summary>
        _243kHz13_5 = 922,  // 13.5Wx10000/14648
        /// <summary>
        /// 13.5 times 4800 over 9648 gives about 6.72, stored as 672.
        /// </summary>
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
        /// Value 1 is not used, so events start at 2.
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
    }

    /// <summary>
    /// This enum specifies the errors
    /// </summary>
    public enum ErrorConstantEnum
    {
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

        public DEBUG_DesignATE(ESDFFieldMode role, DEPTH_FIELD Type, Action<byte[]> set)
        {
            RoleMode = role;
            Field = Type;
            Setpoint = set;
        }
        //To provide copy instance
        public object Clone()
        {
            // The shallow copy shares the Setpoint delegate with the source.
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
            // A null help list becomes an empty array, so readers can enumerate HelpMessages
            // without a null check.
            if (HelpMessages == null)
                this.HelpMessages = new string[] { };
            else
                this.HelpMessages = HelpMessages;

            this.PacketShortForm = PacketShortForm;
        }
        //To provide copy instance
        public object Clone()
        {
            // Clone copies the SamplePower reference, so changing the list changes both copies.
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

        public DataStreamResponse(string Name, DataStreamResponseType Type, Action<DataStreamResponseType> SetDataStreamResponse)
        {
            this.Name = Name;
            this.ResponseType = Type;
            this.SetDataStreamResponse = SetDataStreamResponse;
        }
        //To provide copy instance
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
    /// <summary>
    /// This is an enum specifies the hashing value for the provided packet
    /// </summary>
    public enum CustomChucksumMode
    {
        Default = 0, // CHS will not be modified
        CustomChucksumValue, // CHS will be set with value
        ChucksumInversion, //Inverts the CHS value
        ChucksumValuetoZero,  //Sets the Chucksum value to zero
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
        Not_Started = 0,
        In_Progress = 1,
        Completed_Failed = 2,
        Completed_Success = 3
    }
    /// <summary>
    /// This enum is used to represent firmware assert test case
    /// </summary>
    public enum FWAsserMOI
    {
        MPP_TPT = 2,
        C3_TPT,
        None
    }
    /// <summary>
    /// This enum is used to represent DUT profle
    /// </summary>
    public enum DutProfile
    {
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
    }
    /// <summary>
    /// This enum is used to represent custom mode version
    /// </summary>
    public enum CustomModeVersion
    {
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

    }
    /// <summary>
    /// This enum is used to represent custom ping type
    /// </summary>
    public enum CustomModePingType
    {
        /// <summary>
        /// Numbering starts at 1, so a zero-initialised field holds no named ping type.
        /// </summary>
        [Description("Digital Ping")]
        Digital_Ping = 1,
        [Description("Analog Ping")]
        Analog_Ping,
        [Description("Digital and Analog Ping")]
        Digital_and_Analog,

    }
    public enum FileSource
    {
        [Description("External File")]
        ExternalFile = 0,
        [Description("TPT File")]
        TPTFile = 1,

    }
    
    /// <summary>
    /// Values are not in declaration order; the numbers are what the controller command uses.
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
    }

    public enum GetStatusOperation
    {
        FW_Update_Status = 0,
        FW_File_CheckSum = 1,
        SSBL_Version = 2,
        Mode_selection = 3,
        ShortFixture_Version = 4
    }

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
    }

    public enum CustomPhaseType
    {
        StaticPackets = 0,
        DynamicPackets = 1,
        RuntimePackets = 2
    }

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
    /// Values 0x01, 0x08 and 0x0E are not listed, so those request bytes have no short form.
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
    /// All members share the Description "DSR", so lookups by Description cannot tell them apart;
    /// the short form can.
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
    /// The first six members take 0 to 5 by position, followed by the explicit reserved 6 and 7, so
    /// each value matches a bit number.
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
    /// pmc is listed out of numeric order; enum values, not declaration order, decide parsing.
    /// </summary>
    public enum End_Power_Transfer
    {
        [PacketShortForm("EPT/nul")]
        [Description("EPT")]
        nul = 0x00,
        [PacketShortForm("EPT/cc")]
        [Description("EPT")]
        cc = 0x01,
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
        /// NONE follows VPD and takes 7.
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
        REMOTE = 0,
        LOCAL = 1
    }
    /// <summary>
    /// BRIVATRAWfmType is an enum used to represent waveform type for GUI application
    /// </summary>
    public enum BRIVATRAWfmType
    {
        AdcWaveForm = 0,
        ScopeWaveForm,
        QDWaveForm
    }
}
