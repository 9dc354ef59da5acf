using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelbeRix
{
      //--------------------------------------------------
        //***********---Enum---*****************
        //---------------------------------------------------
    public enum UrlAppMode
    {
        /// <summary>
        /// Member names are used verbatim as URL path segments, so renaming any of them changes the
        /// endpoint called.
        /// </summary>
        App=0,
        ConnectionSetup,
        TestConfiguration,
        ReportsGeneration,
        CustomAPIConfiguration_C3TPR,
        Results,
        Plot
    }

    /// <summary>
    /// Returned as int by the controller methods. Only Connection_Success and
    /// Controller_Connection_Error are produced by the client code.
    /// </summary>
    [Serializable]
    public enum Error
    {
        Connection_Success = 0,
        Controller_Connection_Error = 1,
        Error_in_Reading_Calibration_Data = 2,
        Error_In_QC3_Mode = 3,
        Over_Current_Error = 4,
        Unknown_Error=100,
        NONE = 101
    }

    public enum EthernetConnectionState
    {
        CONNECTED = 0,
        DISCONNECTED = 1,
    };

    public enum HostState
    {
        READY = 0,
        BUSY = 1,
        ERROR = 2
    }

    public enum PhaseType
    {
        IDandConfigurationPhase,
        PowerTransferPhase,
        Runtimemessage
    }

    /// <summary>
    /// Numbering starts at 1, so default(ValidatorCoilType) is 0 and matches no member. The coil
    /// name string sent to the service is ToString() of these members, including the mixed-case
    /// TPR_THERmAL_15W.
    /// </summary>
    public enum ValidatorCoilType
    {
        TPR_1A =1,
        TPR_1B,
        TPR_1C,
        TPR_1D,
        TPR_1E,
        TPR_1F,
        TPR_2,
        TPR_3,
        TPR_4,
        TPR_5,
        TPR_6,
        TPR_7,
        TPR_MP1A,
        TPR_MP1B,
        TPR_MP1C,
        TPR_MP2,
        TPR_MP3,
        TPR_THERMAL_5W,
        TPR_THERmAL_15W,
        Unknown
       
    }

    /// <summary>
    /// Serialized as integers by default. Values 4 to 10 are unused; the temperature channels are
    /// fixed at 11 and 12.
    /// </summary>
    public enum MeasurementChannels
    {
        [Description("Coil Voltage")]
        Coil_Voltage,
        [Description("Coil Current")]
        Coil_Current,
        [Description("Rectified Voltage")]
        Rectified_Voltage_UP,
        [Description("Rectified Current")]
        Rectified_Current_UP,
        [Description("Ambient Temperature")]
        Temperature_Channel1 = 11,
        [Description("Coil Temperature")]
        Temperature_Channel2 = 12,
        NONE = 20
    };

    /// <summary>
    /// SetELoad only distinguishes CC_Mode; every other member, including Disable, is sent as CR.
    /// </summary>
    public enum EloadMode
    {
        CC_Mode,
        CR_Mode,
        CP_Mode,
        CV_Mode,
        Disable,
        Others
    }

    /// <summary>
    /// How the value of a QiPacketField is entered and checked. Sent as its number in
    /// QiPacketField.FieldType.
    /// </summary>
    public enum FieldTypeEnum
    {
        decimal_RANGECheck,
        bool_OperationBinary
    }

    /// <summary>
    /// Which payload field a QiPacketField holds. Sent as its number in QiPacketField.FieldEnumName.
    /// </summary>
    public enum FieldNameEnum
    {
        Signal_Strength_value,
        MajorVersion,
        MinorVersion,
        ManufacturerCode,
        Ext,
        BasicDevice,
        Power_Class,
        ZeroChoice,
        ReservedHEX,
        CountChoice,
        Window_Size,
        Window_Offset,
        Neg,
        Polarity,
        Depth,
        ReferenceLowPower,
        ReservedAI,
        OB,
        BufferSize,
        Dup,
        Sig_Strength_State
    }

        //--------------------------------------------------
        //***********---Model---*****************
        //---------------------------------------------------

#if OLD_WIRE_FORMAT // the older lowercase wire format; HelperClass.cs holds the copies of these classes that build
        public class StatusModel
	    {
		    /// <summary>
		    /// Lower-case names match the service's JSON keys. Newtonsoft matching is
		    /// case-insensitive on read, but the casing does matter for what is written.
		    /// </summary>
		    public string controllerstatus { get; set; }
		    public string iscontrollerbusy { get; set; }
		    public int testresult { get; set; }
		    public string portname { get; set; }
		    public int portstatus{ get; set; }
		    public string ipaddress { get; set; }
		    public int ipaddressstate { get; set; }
		    public int iscaptureenabled { get; set; }
            public double receivedpower { get; set; }
            /// <summary>
            /// IsIdchanged and InitialIDInfo are public fields rather than properties. Newtonsoft
            /// still serializes them.
            /// </summary>
            public bool IsIdchanged ;
            public QIPhaseIDInfo InitialIDInfo;
            public int LastOperationResult { get; set; }
	    }
#endif

        public class QIPhaseIDInfo
        {
          public int VIN { get; set; }
          public int VOUT { get; set; }
          public int IMAX { get; set; }
         public int PRU_Static { get; set; }
         public int M1 { get; set; }
         public int M2 { get; set; }
         public int M3 { get; set; }
         public int M4 { get; set; }
        }

#if OLD_WIRE_FORMAT
    public class CClinePacket
    {
        public int fwversion { get; set; }
        public int heading { get; set; }
        public int index { get; set; }
        public int line { get; set; }
        public int packettype { get; set; }
        public int reserved { get; set; }
        /// <summary>
        /// Selects which list a packet goes to: true means an FW tester message, false means a QI
        /// message.
        /// </summary>
        public bool IsFWTestermessage { get; set; }
        public string phasename { get; set; }
        public List<MessageBeans> messageBeans { get; set; }

        /// <summary>
        /// The list is created up front so a packet whose JSON omits messageBeans still has an
        /// empty list instead of null.
        /// </summary>
        public CClinePacket()
        {
            messageBeans = new List<MessageBeans>();
        }
    }
#endif

    public class MessageBeans
    {
        public double message { get; set; }
        public int requestedPower { get; set; }
        public int rectifiedPower { get; set; }
    }

    public class DigitalToAnalogOutput
    {
        public bool enable { get; set; }
        public int input { get; set; }
    }

    public class QIC3PMysqlResult
    {
        public string testcase { get; set; }
        public string validationmessage { get; set; }
        public int seqnum { get; set; }
        public int startindex { get; set; }
        public int endindex { get; set; }
        public int status { get; set; }
    }

    public class EthernetScanResult
    {
        public int connectionstate { get; set; }
        public string connectedipaddress { get; set; }
        public List<string> reachedipaddress { get; set; }

    };

    public class ImportSignalResult
    {
        public int result { get; set; }
        public string inputParam { get; set; }
        public List<string> ImportSignalDetect { get; set; }
    }

#if OLD_WIRE_FORMAT
    public class RxCoilModel
    {
        /// <summary>
        /// The property name, spelling included, is the JSON key the service expects for the coil
        /// voltage.
        /// </summary>
        public double CoilVolatge { get; set; }
        public string CoilType { get; set; }
    }

    public class TxCoilModel
    {
        public bool BppSelected { get; set; }
    }
#endif

    public class DevicebMetrics
    {
        public int ID { get; set; }
        public int ManufacturerCode { get; set; }
        public double ExchangedPower { get; set; }
        public int InputVoltage { get; set; }
        public int InputCurrent { get; set; }
        public int OutputVoltage { get; set; }
        public int OutputCurrent { get; set; }
        public int RectifiedVoltage { get; set; }
        public int RectifiedCurrent { get; set; }
    }

    public class Coilbhasedcontrollerparam
    {
        public DevicebMetrics pTelemetrics { get; set; }
        
    }

#if OLD_WIRE_FORMAT
    public class SignalStrengthModel
    {
        public int signalstrength { get; set; }
    }

    [Serializable]
    public class DigitalPingModel
    {
        public bool EnableDigitalPing { get; set; }
    }

    [Serializable]
    public class RxCoilRectifiedReadingsModel
    {
        public double RectifiedCurrent { get; set; }
        public double RectifiedVoltage { get; set; }
    }

    [Serializable]
    public class ReferenceCalibratorConfig
    {
        public int DeadTime { get; set; }
        public int DeadTime1 { get; set; }
        public bool IsHalfBridge { get; set; }
        
        public bool IsPWMReload { get; set; }
        public bool IsPWMStart { get; set; }
    }

    [Serializable]
    public class ReferenceCalibratorFrequencyData
    {
        public double DutyCycle { get; set; }
        public double PWM_Freq { get; set; }
    }
#endif

    [Serializable]
    public class DebugSetupSettingsInfo
    {
        public bool IsEnableDebugPara { get; set; }

    }

#if OLD_WIRE_FORMAT
    [Serializable]
    public class UpdateDebugData
    {
        public List<string> IdList { get; set; }
        public List<string> DataList { get; set; }
    }
#endif

    [Serializable]
    public class QiStatusModel
    {
        public string ControllerStatus { get; set; }
        public string TestResult { get; set; }
        public string PortName { get; set; }
        public int IsDeviceAttahced { get; set; }
        public int IPaddress { get; set; }
        public int IsCaptureEnabled { get; set; }
        public double ReceivedPower { get; set; }
        public int LastOperationResult { get; set; }

    }

#if OLD_WIRE_FORMAT
    public class C3AddressModel
    {
        public string IPAddress { get; set; }
    }

    [Serializable]
    public class ConnectionSetupInfo
    {
        public bool IsAPIModeOnly { get; set; }
        public bool IsDigitalPingEnabled { get; set; }
    }

    /// <summary>
    /// phasetype is used only on the client side, to sort packets into ConfigPhase or PowerTxPhase,
    /// but it is still serialized with each entry.
    /// </summary>
    [Serializable]
    public class QiPacketInfoModel
    {
        public string Message { get; set; }
        public double Bits { get; set; }
        public string Process { get; set; }
        public PhaseType phasetype { get; set; }
    }

    public partial class QIMessages
    {
        public int RowNumber { get; set; }
        public double Bits { get; set; }
        public string Process { get; set; }
        public string PacketType { get; set; }
        public string MessageType { get; set; }
        public string MessageInstnace { get; set; }
        public string ID { get; set; }
        public double ExchangedPower { get; set; }
        public int Vin { get; set; }
        public int Iin { get; set; }
        public int Vout { get; set; }
        public int Iout { get; set; }
        public int RectifiedVoltage { get; set; }
        public int PeakvoltageHistory { get; set; }
        
    }

    [Serializable]
    public class QiControllerInfoModel
    {
        public List<QiPacketInfoModel> ConfigPhase { get; set; }
        public List<QiPacketInfoModel> PowerTxPhase { get; set; }
        public List<QiPacketInfoModel> RunTime { get; set; }

        /// <summary>
        /// All three lists start empty so the send methods can Add without null checks. Unused
        /// phases are sent as [] rather than null.
        /// </summary>
        public QiControllerInfoModel()
        {
            ConfigPhase = new List<QiPacketInfoModel>();
            PowerTxPhase = new List<QiPacketInfoModel>();
            RunTime = new List<QiPacketInfoModel>();
        }
    }

    [Serializable]
    public class CustomBytes
    {
        public List<byte> ControllerBytes { get; set; }
        /// <summary>
        /// Created empty so WriteDatatoController can AddRange directly. A List&lt;byte&gt; is
        /// serialized as a JSON number array, not as base64.
        /// </summary>
        public CustomBytes()
        {
            ControllerBytes = new List<byte>();
        }
    }
#endif
}
