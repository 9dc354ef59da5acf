/*
 * Defines the data model of a test report that Newtonsoft.Json turns into JSON, plus a reduced
 * report type, tester and device descriptions, per-test results and two small formatting
 * extensions. A TestReport nests the lab, execution, tool, device, signature and per-test objects,
 * most of them created up front so a fresh report already has each section. Attributes supply JSON
 * key names that C# identifiers cannot carry and drop members from output when they are null.
 * TestToolInformation fills itself from the host's property bag when constructed, so the host must
 * be set up before a report is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Globalization;



namespace AppFrameWork
{
    /// <summary>
    /// Sections with initializers appear as empty objects in a new report, while SchemaVersion,
    /// TestingScope and VendorSpecificInformation start null and, through NullValueHandling.Ignore,
    /// are left out of the JSON until assigned.
    /// </summary>
    public class TestReport
    {
        [JsonProperty("SchemaVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string SchemaVersion { get; set; }

        [JsonProperty("TestLab", NullValueHandling = NullValueHandling.Ignore)]
        public TestLabInformation TestLab { get; set; } = new TestLabInformation();

        [JsonProperty("TestExecutionDetails", NullValueHandling = NullValueHandling.Ignore)]
        public TestExecutionInformation TestExecutionDetails { get; set; } = new TestExecutionInformation();

        [JsonProperty("ReportRemark", NullValueHandling = NullValueHandling.Ignore)]
        public string ReportRemark { get; set; } = "";

        [JsonProperty("TestToolInfo", NullValueHandling = NullValueHandling.Ignore)]
        public TestToolInformation TestToolInfo { get; set; } = new TestToolInformation();

        [JsonProperty("DutInfo", NullValueHandling = NullValueHandling.Ignore)]
        public DUTInformation DutInfo { get; set; } = new DUTInformation();

        [JsonProperty("TestingScope", NullValueHandling = NullValueHandling.Ignore)]
        public Testinformation[] TestingScope { get; set; }

        [JsonProperty("DigitalSignatureInfo", NullValueHandling = NullValueHandling.Ignore)]
        public DigitalSignature DigitalSignatureInfo { get; set; } = new DigitalSignature();

        [JsonProperty("DigitalSignatureInfoESDF", NullValueHandling = NullValueHandling.Ignore)]
        public DigitalSignatureESDF DigitalSignatureInfoESDF { get; set; } = new DigitalSignatureESDF();

        [JsonProperty("VendorSpecificInformation", NullValueHandling = NullValueHandling.Ignore)]
        public string VendorSpecificInformation { get; set; }

    }

    /// <summary>
    /// Reduced report with only schema version, device data and the ESDF signature; with no
    /// attributes, property names become the keys and null members follow the serializer's
    /// settings.
    /// </summary>
    public class ESDFReport
    {
        public string SchemaVersion { get; set; }

        public DUTInformation DutInfo { get; set; }

        public DigitalSignatureESDF DigitalSignatureInfoESDF { get; set; }
    }

    /// <summary>
    /// Every lab field starts as an empty string, so the section serializes with "" values rather
    /// than nulls.
    /// </summary>
    public class TestLabInformation
    {
        public string LabName { get; set; } = "";

        public string LabLocation { get; set; } = "";

        public string LabManager { get; set; } = "";

        public string TestEngineer { get; set; } = "";

        public string EMail { get; set; } = "";

        public string Remarks { get; set; } = "";


    }

    /// <summary>
    /// Counters start at zero and TestScope at an empty array, so an unfilled section serializes as
    /// zeros and [] rather than nulls.
    /// </summary>
    public class TestExecutionInformation
    {
        public string ProjectId { get; set; } = "";

        public int ReportSequence { get; set; } = 0;

        public string[] TestScope { get; set; } = new string[] { };

        public string TestResult { get; set; } = "";

        public int Passed { get; set; } = 0;

        public int Failed { get; set; } = 0;

        public int Inconclusive { get; set; } = 0;

        public int NotRun { get; set; } = 0;

        public string CreationTime { get; set; } = "";

        public string SpecVersion { get; set; } = "";

        public string ESDFPublicKey { get; set; } = "";
    }

    /// <summary>
    /// Property initializers run before the constructor body, so the host values are read each time
    /// an instance is created, not when it is serialized.
    /// </summary>
    public class TestToolInformation
    {

        /// <summary>
        /// Fixed manufacturer string written into every report.
        /// </summary>
        public string TestToolManufacturer { get; set; } = "JalviRia";

        public string ModelName { get; set; } = FWAppObj.FWHost.UIAppmodeDisplayName;

        public string SerialNumber { get; set; }

        public string LastCalibrationDate { get; set; }

        public Boolean IsCalibrated { get; set; }

        public string SoftwareVersion { get; set; } = FWAppObj.FWHost.SWVersion;

        public string FirmwareVersion { get; set; } = FWAppObj.FWHost.FWversion;

        public string HardwareVersion { get; set; }

        public TestToolInformation()
        {
            double eLoadValue = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ELoadandPPSVersion);
            // The format "#.0" always shows one decimal and drops a leading zero, e.g. 2.5 gives
            // "E-2.5", 3 gives "E-3.0" and 0.5 gives "E-.5".
            HardwareVersion = "E-" + eLoadValue.ToString("#.0");
            SerialNumber = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_SerialNumber);
            string calibrationDate = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationData);
            // Only an exact yyyy-MM-dd value is accepted and written back in the same layout; any
            // other text is kept as it is with " (YYYY-MM-DD)" appended.
            if (DateTime.TryParseExact(calibrationDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime caldate))
                LastCalibrationDate = caldate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            else
                LastCalibrationDate = calibrationDate + " (YYYY-MM-DD)";

            string calibrationDue = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationDueData);
            // The due date must match the current culture's long date pattern; only today's date
            // part is compared, so the tool counts as calibrated through the due day itself, and
            // an unparsable value counts as not calibrated.
            if (DateTime.TryParseExact(calibrationDue, "D", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dueDate))
            {
                DateTime dateNow = DateTime.Now.Date;
                if (dateNow > dueDate)
                    IsCalibrated = false;
                else
                    IsCalibrated = true;
            }
            else
            {
                IsCalibrated = false;
            }
        }
    }

    /// <summary>
    /// Both PTx and PRx are created up front, so each device section is written unless a caller
    /// sets it to null.
    /// </summary>
    public class DUTInformation
    {
        public string DutType { get; set; }

        public string BrandName { get; set; }

        public string MemberCode { get; set; }

        public string ProductName { get; set; }

        public string PartNumber { get; set; }

        public string QiId { get; set; }

        public string SerialNumber { get; set; }

        public string PowerProfile { get; set; }

        public string SpecificationSupported { get; set; }


        [JsonProperty("PTx", NullValueHandling = NullValueHandling.Ignore)]
        public BaseStation PTx { get; set; } = new BaseStation();

        [JsonProperty("PRx", NullValueHandling = NullValueHandling.Ignore)]
        public MobileDevice PRx { get; set; } = new MobileDevice();

    }

    /// <summary>
    /// Non-nullable flags and numbers are always written, as false or 0 when unset; only members
    /// marked NullValueHandling.Ignore disappear when null.
    /// </summary>
    public class BaseStation
    {
        public Boolean WPIDSupport { get; set; }


        public double PotentialLoadPower { get; set; }


        public Boolean AuthenticationSupport { get; set; }


        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string PTxDesign { get; set; }


        public Boolean USBPowerSupplySupport { get; set; }


        public Boolean NFCTagProtectionSupport { get; set; }


        public string[] SupportedOptionalProtocols { get; set; }


        public int[] UnpopulatedSlotNumbers { get; set; }


        public string[] SupportedPRxPROPDataPackets { get; set; }

        /// <summary>
        /// These keys contain '/', which C# names cannot, so the attribute supplies the JSON name.
        /// </summary>
        [JsonProperty("SupportedSRQ/PROPDataPackets")]
        public string[] SupportedSRQPROPDataPackets { get; set; }

        [JsonProperty("SupportedADC/PROPDataPackets")]
        public string[] SupportedADCPROPDataPackets { get; set; }

        [JsonProperty("SupportedPTxPROPDataPackets")]
        public string[] SupportedPTxPROPDataPackets { get; set; }


        public string[] SupportedOptionalGetRequests { get; set; }


        public Boolean PTxInitiatedCloakSupport { get; set; }


        public Boolean UniqueIdentifierSupport { get; set; }

        public Boolean IncreasedCoverThickness { get; set; }

        /// <summary>
        /// C# names cannot start with a digit, so the underscore-prefixed property is written under
        /// the digit-first key.
        /// </summary>
        [JsonProperty("128HPMDigitalPingSupport")]
        public Boolean _128HPMDigitalPingSupport { get; set; }

        public bool DPLOSSCalibrationSupport { get; set; }

        public String SupportedPowerModes { get; set; }

        [JsonProperty("5VoltInputVoltageSupport")]
        public Boolean _5VoltInputVoltageSupport { get; set; }

        [JsonProperty("9VoltInputVoltageSupport")]
        public Boolean _9VoltInputVoltageSupport { get; set; }

        public string[] SupportedOptionalGRQRequests { get; set; }

        /// <summary>
        /// Nullable so the key is left out of the JSON rather than written as 0.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? PotentialLoadPowerEP { get; set; }

    }

    public class MobileDevice
    {
        public Boolean AuthenticationSupport { get; set; }


        public Boolean OBSupport { get; set; }


        public Boolean DupSupport { get; set; }


        public Boolean NegotiationSupport { get; set; }


        public Boolean WPIDSupport { get; set; }


        public string[] SupportedPTxPROPDataPackets { get; set; }


        public Boolean XIDDataPacketSupport { get; set; }

        public Boolean PCHDataPacketSupport { get; set; }


        public string[] SupportedOptionalProtocols { get; set; }


        public double GuaranteedLoadPower { get; set; }


        public Boolean RestrictedModeSupport { get; set; }

        public Boolean RestrictedToFullMode { get; set; }


        public Boolean CloakSupport { get; set; }


        public string[] SupportedCloakReasons { get; set; }


        public int CloakRetryCount { get; set; }


        public Boolean DetectPingSupport { get; set; }


        public string[] SupportedOptionalGetRequests { get; set; }


        public Boolean SRQVerSelSupport { get; set; }

        public bool DPLOSSCalibrationSupport { get; set; }

        public String SupportedPowerModes { get; set; }

        public String MagneticCoverType { get; set; }
    }

    public class Measurement
    {

        public string MeasurementName { get; set; }


        public string TimeStamp { get; set; }


        public double Value { get; set; }


        public string BaseUnit { get; set; }

        public string Prefix { get; set; }

    }

    public class PlotData
    {
        public string Title { get; set; }


        public string MeasurementName { get; set; }


        public string StartTime { get; set; }


        public double SampleInterval { get; set; }


        public double[] TimeStamp { get; set; }


        public string BaseUnit { get; set; }

        public string Prefix { get; set; }


        public double[] Value { get; set; }

    }

    public class ProtocolTrace
    {
        public string TimeStamp { get; set; }

        /// <summary>
        /// Written as the enum member's name instead of its number.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public OriginOfPacketEnum OriginOfPacket { get; set; }


        public string PacketType { get; set; }


        public string PacketMnemonic { get; set; }


        public string PacketDescription { get; set; }


        public double PacketDuration { get; set; }

        public int[] RawData { get; set; }

    }

    public class Testinformation
    {
        public string TestId { get; set; }


        public string TestName { get; set; }


        public string[] AppliedNOTALs { get; set; }


        public string TestStartTime { get; set; }


        public string TestEndTime { get; set; }


        public string TestResult { get; set; }


        public string ManufacturerCode { get; set; }


        public Boolean IsAmbientTemperatureMeasured { get; set; }

        /// <summary>
        /// Backing field for AmbientTemperature; it keeps its value even while the flag is false.
        /// </summary>
        private double? _ambientTemperature;
        [JsonProperty("AmbientTemperature", NullValueHandling = NullValueHandling.Ignore)]
        public double? AmbientTemperature
        {
            // Returns null unless the flag is set, and NullValueHandling.Ignore then omits the
            // key; e.g. flag false with 23.5 stored writes no AmbientTemperature key, while
            // setting the flag later brings the value back.
            get
            {
                if (IsAmbientTemperatureMeasured)
                {
                    return _ambientTemperature;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                _ambientTemperature = value;
            }
        }

        /// <summary>
        /// A new configuration and an empty measurements array are created for each test; PlotData,
        /// TestLogs and DigitalSignatureInfo start null.
        /// </summary>
        public ToolConfiguration TesterConfiguration { get; set; } = new ToolConfiguration();


        public Measurement[] Measurements { get; set; } = new Measurement[] { };

        public PlotData[] PlotData { get; set; }

        public ProtocolTrace[] TestLogs { get; set; }

        public string Remarks { get; set; }

        public string VendorSpecificTestInformation { get; set; }

        public DigitalSignature DigitalSignatureInfo { get; set; }

    }

    public class ToolConfiguration
    {

        public string CoilUsed { get; set; }


        public double TargetVoltage { get; set; }


        public double LoadDuringPingPhase { get; set; }


        public string LoadDuringPingPhaseUnit { get; set; }


        /// <summary>
        /// ASKModulation and QfValue are nullable so they are dropped from the JSON when unset; the
        /// other settings are always written.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? ASKModulation { get; set; }


        public int ReceivedPowerWindowsSize { get; set; }


        public int ReceivedPowerWindowsOffset { get; set; }


        public int PowerControlHoldOff { get; set; }


        public string FSKPolarity { get; set; }


        public int FSKDepth { get; set; }


        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double? QfValue { get; set; }


        public double PotentialPowerValue { get; set; }

        public double RPOffsetValue { get; set; }

        public double RePingDelay { get; set; }
    }

    public class DigitalSignature
    {

        public string EncryptedHash256Bits { get; set; }

        public string TestToolPublicKey { get; set; }
    }
    /// <summary>
    /// Unlike DigitalSignature, every field starts as an empty string, so the section is written
    /// with "" values until it is filled.
    /// </summary>
    public class DigitalSignatureESDF
    {

        [JsonProperty("EncryptedHash256Bits")]
        public string EncryptedHash256Bits { get; set; } = string.Empty;

        [JsonProperty("ESDFPublicKey")]
        public string ESDFPublicKey { get; set; } = string.Empty;

        [JsonProperty("TimeStamp")]
        public string TimeStamp { get; set; } = string.Empty;
    }

    /// <summary>
    /// All three fields start empty, so a new summary never holds null text.
    /// </summary>
    public class subTestResultsSummary
    {
        public string subTestResult { get; set; } = "";
        public string subTestTitle { get; set; } = "";
        public string subTestDescription { get; set; } = "";
    }

    /// <summary>
    /// Holds a start and an end index, both 0 on creation.
    /// </summary>
    public class UndoInfo
    {
        public long StartIndex;
        public long EndIndex;

        public UndoInfo()
        {
            StartIndex = 0;
            EndIndex = 0;
        }
    }

    public static class Extension
    {
        /// <summary>
        /// Formats at most Count bytes as uppercase hex with a "0x" prefix, no zero padding and a
        /// trailing space after each; e.g. bytes 5 and 171 with Count 5 give "0x5 0xAB ". A Count
        /// of zero or below gives "", and any exception, such as from a null list, is swallowed and
        /// the text built so far is returned.
        /// </summary>
        public static string ConvertToString(this List<byte> ByteLst, int Count)
        {
            string s = "";
            try
            {
                int SetCount = Count;
                // Count is clamped to the list length so indexing stays in range.
                if (ByteLst.Count < SetCount) SetCount = ByteLst.Count;
                for (int i = 0; i < SetCount; ++i)
                {
                    s = s + "0x" + ByteLst[i].ToString("X") + " ";
                }
            }
            catch (Exception)
            {
            }
            return s;
        }

        public static string ToTimeStringWithMilliseconds(this DateTime dateTime)
        {
            // 24-hour clock with millisecond precision, e.g. 14:05:09.042; in a custom format ':'
            // is replaced by the current culture's time separator.
            return dateTime.ToString("HH:mm:ss.fff");
        }
    }
}
