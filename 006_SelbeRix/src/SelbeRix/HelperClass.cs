/*
 * Defines plain data holders that carry tester connection details, license rows, packet field
 * definitions, decoded packet trees, per-phase packet lists and debug or calibrator settings
 * between other parts of the program. None of these types has behavior beyond its constructor:
 * each constructor only gives every field a starting value so that readers find empty strings,
 * zeros, placeholder text or empty lists rather than unset references. Data moves from a
 * CClinePacket into a QIMessages by field copy, and HeaderElement nests in itself to form a tree
 * that both packet types point to.
 */
using System;
using System.Collections.Generic;


namespace SelbeRix
{
    class HelperClass
    {
    }
    /// <summary>
    /// With no access modifier this top-level class is internal, so only code in the same assembly
    /// can use it, unlike the public types around it.
    /// </summary>
    class C3AddressModel
    {
        public String IPAddress;
        public bool IsActive;

        public C3AddressModel(String ipAddress, bool isActive)
        {
            this.IPAddress = ipAddress;
            this.IsActive = isActive;

        }

    }
    public class LicenseInfo
    {
        public String ModuleName;
        public String ModuleStatus;
        public String LicenseBackgroundColor;

        /// <summary>
        /// Stores the three strings exactly as passed; the third argument is kept under the field
        /// name LicenseBackgroundColor, and nothing here checks its format.
        /// </summary>
        public LicenseInfo(String moduleName, String moduleStatus, String colorCode)
        {
            this.ModuleName = moduleName;
            this.ModuleStatus = moduleStatus;
            this.LicenseBackgroundColor = colorCode;
        }
    }
    public class ConnectionSetupInfo
    {
        public bool DefaultIpConfig;
        public string FirmwareVersion;
        public List<LicenseInfo> LicenseInfo;
        public string PortInfo;
        public string SerialNumber;
        public String TesterIpAddress;
        public String TesterStatus;
        public String CalibrationStartDate;
        public String CalibrationEndDate;

        /// <summary>
        /// Every instance starts in a placeholder state: status "Disconnected", "NA" for firmware,
        /// serial, port and both calibration dates, a fixed default tester address, and
        /// DefaultIpConfig set to true alongside that address.
        /// </summary>
        public ConnectionSetupInfo()
        {
            TesterStatus = "Disconnected";
            this.DefaultIpConfig = true;
            FirmwareVersion = "NA";
            SerialNumber = "NA";
            TesterIpAddress = "192.168.255.1";
            PortInfo = "NA";
            // The license list starts empty rather than null, so callers can enumerate or add to
            // it straight after construction.
            LicenseInfo = new List<LicenseInfo>();
            CalibrationStartDate = "NA";
            CalibrationEndDate = "NA";
          
        }


    }
    public class RxCoilRectifiedReadingsModel
    {

        public double RxPower;
        public double RectifiedCurrent;
        public double RectifiedVoltage;

        /// <summary>
        /// All three readings start at zero, so a model that was never filled shows 0 rather than
        /// an error value.
        /// </summary>
        public RxCoilRectifiedReadingsModel()
        {
            this.RxPower = 0;
            this.RectifiedCurrent = 0;
            this.RectifiedVoltage = 0;
        }
    }
    public class TxCoilModel
    {
        public bool BppSelected;
        public TxCoilModel()
        {
            // A new model starts with BppSelected true, so the default choice is already on before
            // any caller changes it.
            this.BppSelected = true;
        }

    }
    public class DigitalPingModel
    {
        public bool EnableDigitalPing;
        public DigitalPingModel()
        {
            this.EnableDigitalPing = false;
        }

    }
    public class SetLoadValues
    {
        /// <summary>
        /// These initializers are the only defaults, since the class declares no constructor; both
        /// loads start at zero.
        /// </summary>
        public double InitialLoad = 0;
        public double Load = 0;
    }
    public class HeaderElement
    {
        /// <summary>
        /// The field initializers and the constructor set the same empty strings, so both paths
        /// give identical starting values.
        /// </summary>
        public string sBitIndex = "";
        public string sFieldType = "";
        public string sRawData = "";
        public string sDecodedValue = "";
        public string sDescription = "";
        /// <summary>
        /// The initializer gives null, but the constructor replaces it with an empty list, so any
        /// node made with new HeaderElement() can take child nodes at once; each child is itself a
        /// HeaderElement, which makes the type a tree of any depth.
        /// </summary>
        public List<HeaderElement> Childelement = null;
        public HeaderElement()
        {
            this.sBitIndex = "";
            this.sFieldType = "";
            this.sRawData = "";
            this.sDecodedValue = "";
            this.sDescription = "";
            this.Childelement = new List<HeaderElement>();
        }
    }
    public class QIMessages
    {
        public string Description;
        public HeaderElement Header_Payload;
        public int Index;
        public bool IsTesterPkt;
        public string PktType;
        public double StartTime;
        public double StopTime;
        public string Value;

        /// <summary>
        /// Copies eight fields from pkt; Channel, SOPType, XaxisLocation and IsFWTestermessage are
        /// not carried over. A null pkt throws NullReferenceException on the first read.
        /// </summary>
        public QIMessages(CClinePacket pkt)
        {
            this.Description = pkt.Description;
            // HeaderElement is a class, so this copies the reference, not the tree: changes to the
            // header nodes afterward are seen through both the packet and this message.
            this.Header_Payload = pkt.Header_Payload;
            this.Index = pkt.Index;
            this.IsTesterPkt = pkt.IsTesterPkt;
            this.PktType = pkt.PktType;
            this.StartTime = pkt.StartTime;
            this.StopTime = pkt.StopTime;
            this.Value = pkt.Value;


        }

    }
    public class CClinePacket
    {
        public int Channel = 0;
        public string Description = "";
        public HeaderElement Header_Payload;
        public int Index = 0;
        public bool IsTesterPkt = false;
        public string PktType = "";
        public string SOPType = "";
        public double StartTime = 0;
        public double StopTime = 0;
        public double XaxisLocation = 0;
        public bool IsFWTestermessage = false;
        public string Value = "";

        /// <summary>
        /// Only Header_Payload needs setting here because every other field has an initializer;
        /// creating the header keeps Header_Payload non-null for readers such as the QIMessages
        /// constructor.
        /// </summary>
        public CClinePacket()
        {
            Header_Payload = new HeaderElement();
        }
    }
    public class StatusModel
    {
        public HostState AppState;
        public EthernetConnectionState ConnectionState;

        /// <summary>
        /// Holds the two state values exactly as given, with no check or conversion.
        /// </summary>
        public StatusModel(HostState appState, EthernetConnectionState connectionState)
        {
            this.AppState = appState;
            this.ConnectionState = connectionState;
        }
    }



    public class RxCoilModel
    {

        public string CoilType;
        public double ThresholdVolatge;
        public double CoilVolatge;

        /// <summary>
        /// CoilType starts as an empty string and both voltages at zero.
        /// </summary>
        public RxCoilModel()
        {
            this.CoilType = "";
            this.ThresholdVolatge = 0;
            this.CoilVolatge = 0;
        }
    }
    public class QiPacketInfoModel
    {
        public string PacketStrength;
        public string PacketPhase;
        public double T_Start;
        public double T_Interval;
        public bool IsRowSelected;

        public double PreambleCount;

        /// <summary>
        /// This field and IsRowSelected are the only ones the constructor leaves alone; phasetype
        /// keeps this initializer value and IsRowSelected keeps the language default of false.
        /// </summary>
        public PhaseType phasetype = PhaseType.IDandConfigurationPhase;
        public double T_Silent;
        public double T_Recevied;
        public double T_Control;
        public double T_ResponseTimeOut;
        public double T_Received_Mode1;
        public double T_Received_Mode2;
        public double T_Charge;
        public bool CorruptCheckSum;
        public double T_Wake;
        public double PacketCount;
        public string PayLoad;
        public int Id;
        public int repetmsgindex;
        public int Checksum_Value;
        public int EachPacketTypeLength;
        /// <summary>
        /// Holds QiPacketField entries for this packet; the constructor makes it an empty list, so
        /// it is never null on a fresh object.
        /// </summary>
        public List<QiPacketField> SelectedPacketsPayLoadList;

        public bool IsLoopingEnabled;
        public bool insertPacketAfterRP_CE;
        public double loopingtIntervalTime;
        public string StartOfPTphaseLoopPacket;
        /// <summary>
        /// Resets every timing value, counter and index to zero, every text field to an empty
        /// string and every flag to false, so a new packet row carries no leftover data.
        /// </summary>
        public QiPacketInfoModel()
        {
            this.PacketStrength = "";
            this.PacketPhase = "";
            this.T_Start = 0;
            this.T_Silent = 0;
            this.T_Interval = 0;
            this.T_Wake = 0;
            this.PreambleCount = 0;
            this.CorruptCheckSum = false;
            this.PacketCount = 0;
            this.PayLoad = "";
            this.Id = 0;
            this.T_Recevied = 0;
            this.T_Control = 0;
            this.T_ResponseTimeOut = 0;
            this.T_Received_Mode1 = 0;
            this.T_Received_Mode2 = 0;
            this.T_Charge = 0;
            this.repetmsgindex = 0;
            this.Checksum_Value = 0;
            this.EachPacketTypeLength = 0;
            this.SelectedPacketsPayLoadList = new List<QiPacketField>();
            this.IsLoopingEnabled = false;
            this.insertPacketAfterRP_CE = false;
            this.loopingtIntervalTime = 0;
            StartOfPTphaseLoopPacket = "";
        }
    }

    public class QiPacketField
    {
        public string FieldName;
        public string FieldDisplayString;
        public FieldNameEnum FieldEnumName;
        public FieldTypeEnum FieldType;
        public string DefaultValue;
        public string Units;
        /// <summary>
        /// Limits, defaults and multipliers are kept as strings, not numbers, so any numeric use
        /// must convert them first.
        /// </summary>
        public string MinValue;
        public string MaxValue;
        public string Multipliers;
        public string SelectedComboBox;
        /// <summary>
        /// The selected combo-box index is also stored as a string, starting empty, rather than as
        /// an int.
        /// </summary>
        public string SelectedComboBoxEntryIndex;
        public int ElementId;
        public int FieldLength;
        public string PacketName;
        public string SelectedValue;
        public string PacketValue;
        public bool IsPktAddedToTheList;
        public List<string> ComboBoxEntries;
        public bool IsValid;
        public bool isReservedPkt;
        public QiPacketField()
        {
            this.FieldName = "";
            // Assigning 0 to an enum field gives that enum's default value, whether or not the
            // enum names a member for zero.
            this.FieldEnumName = 0;
            this.FieldDisplayString = "";
            this.FieldType = 0;
            this.DefaultValue = "";
            this.Units = "";
            this.MinValue = "";
            this.MaxValue = "";
            this.Multipliers = "";
            this.SelectedComboBox = "";
            this.SelectedComboBoxEntryIndex = "";
            this.ElementId = 0;
            this.FieldLength = 0;
            this.PacketName = "";
            this.PacketValue = "";
            this.IsPktAddedToTheList = false;
            this.SelectedValue = "";
            this.IsValid = false;
            // The combo-box entry list starts empty rather than null, so it can be filled or
            // enumerated right after construction.
            this.ComboBoxEntries = new List<string>();
            this.isReservedPkt = false;
        }

    }
    public class SignalStrengthModel
    {
        public double SignalStrengthValue = 0;
        public double SignalStrengthVoltage = 0;

        public SignalStrengthModel()
        {
            this.SignalStrengthValue = 0;
            this.SignalStrengthVoltage = 0;
        }
    }

    public class QiControllerInfoModel
    {

        public List<QiPacketInfoModel> ConfigPhase;
        public List<QiPacketInfoModel> PowerTxPhase;
        public List<QiPacketInfoModel> negotiationPhase;
        public List<QiPacketInfoModel> calibrationPhase;
        public List<QiPacketInfoModel> RunTime;

        /// <summary>
        /// All five phase lists start empty, so a caller can add packets to any phase without first
        /// checking for null.
        /// </summary>
        public QiControllerInfoModel()
        {

            this.ConfigPhase = new List<QiPacketInfoModel>();
            this.PowerTxPhase = new List<QiPacketInfoModel>();
            this.negotiationPhase = new List<QiPacketInfoModel>();
            this.calibrationPhase = new List<QiPacketInfoModel>();
            this.RunTime = new List<QiPacketInfoModel>();
        }

    }
    public class UpdateDebugData
    {

        public bool DebugSignalStrength = false;
        public bool WritetoFW = false;
        public bool ReadFromFw = false;
        public bool ReadQIpacketsDatafromFW = false;
        public bool ReadADCDatafromFW = false;
        public bool packetDecodeRawdata = false;
        public bool CoilChunkingRawData = false;
        public bool RectifiedChuckingRawData = false;
        /// <summary>
        /// All eight debug switches start off, once through the initializers and again through this
        /// constructor.
        /// </summary>
        public UpdateDebugData()
        {
            this.DebugSignalStrength = false;
            this.WritetoFW = false;
            this.ReadFromFw = false;
            this.ReadQIpacketsDatafromFW = false;
            this.ReadADCDatafromFW = false;
            this.packetDecodeRawdata = false;
            this.CoilChunkingRawData = false;
            this.RectifiedChuckingRawData = false;
        }
    }
    public class ReferenceCalibratorFrequencyData
    {
        public double DutyCycle = 0;
        public double PWM_Freq = 0;

        /// <summary>
        /// Both values start at zero, both from the initializers and again in the constructor.
        /// </summary>
        public ReferenceCalibratorFrequencyData()
        {
            this.DutyCycle = 0;
            this.PWM_Freq = 0;
        }
    }
    public class ReferenceCalibratorConfig
    {
        public int DeadTime = 0;
        public int DeadTime1 = 0;
        public bool IsHalfBridge = false;
        public bool IsPWMStart = false;
        public bool IsPWMReload = false;
        /// <summary>
        /// Both dead-time values start at zero and all three flags at false.
        /// </summary>
        public ReferenceCalibratorConfig()
        {
            this.DeadTime = 0;
            this.DeadTime1 = 0;
            this.IsHalfBridge = false;
            this.IsPWMStart = false;
            this.IsPWMReload = false;
        }
    }
    public class CustomBytes
    {
        /// <summary>
        /// The initializer gives null, but the constructor always replaces it with an empty byte
        /// list, so a constructed object's list is ready for Add.
        /// </summary>
        public List<byte> ControllerBytes = null;
        public CustomBytes()
        {
            ControllerBytes = new List<byte> { };
        }
    }
}
