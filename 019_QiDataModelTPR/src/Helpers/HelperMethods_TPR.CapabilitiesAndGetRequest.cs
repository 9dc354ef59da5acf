/*
 * Converts Qi capability records between the GetDutCap shape and GetCapabilitiesModel, compares
 * two GetCapabilitiesModel instances, and builds the editable field list for a GET (0x28) packet
 * payload. The two mapping methods and the comparer each handle the same sixteen capability
 * members. The payload builder returns three QiPacketField entries in order: a reserved byte, a
 * reserved upper part of the second byte, and a Parameter dropdown. The dropdown's entries and
 * selected text both depend on DecodeHelper.DecodedAppmode, so the result reflects that shared
 * mode at the moment of the call.
 */
using System.Collections.Generic;
using QiDataResultsModel.Models;
using System.Xml.Serialization;
using TelroTraTPR;
using AppFrameWork;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {
        /// <summary>
        /// Returns true only when both arguments are non-null and every one of the sixteen listed
        /// members is equal under !=. Any null argument gives false, including two nulls.
        /// </summary>
        public   bool Compare_GetCaps_DefaultValues(GetCapabilitiesModel obj1, GetCapabilitiesModel obj2)
        {
            // Starts at false so the null case falls straight through to the return without any
            // member checks.
            bool match = false;
            // Both references must be non-null before any member is read; otherwise the first
            // access would throw a NullReferenceException.
            if ((obj1 != null) && (obj2 != null))
            {
               // Assumes a match, then any differing member clears the flag. Every check still
               // runs after a mismatch, but the result stays false.
               match = true;
                if (obj1.AI != obj2.AI)
                    match = false;
                if (obj1.DupSupport != obj2.DupSupport)
                      match = false;
                if (obj1.ManufacturerCode != obj2.ManufacturerCode)
                    match = false;
                if (obj1.GuaranteedPower != obj2.GuaranteedPower)
                    match = false;
                if (obj1.MajorVersion != obj2.MajorVersion)
                    match = false;
                if (obj1.NRS != obj2.NRS)
                    match = false;
                if (obj1.MinorVersion != obj2.MinorVersion)
                    match = false;
                if (obj1.bsutName != obj2.bsutName)
                    match = false;
                if (obj1.BufferSize != obj2.BufferSize)
                    match = false;
                if (obj1.OB != obj2.OB)
                    match = false;
                if (obj1.PotentialPower != obj2.PotentialPower)
                    match = false;
                if (obj1.Wpid != obj2.Wpid)
                    match = false;
                if (obj1.concurrentDataStreams != obj2.concurrentDataStreams)
                    match = false;
                if (obj1.g_coil_Rx != obj2.g_coil_Rx)
                    match = false;
                if (obj1.estimatedK != obj2.estimatedK)
                    match = false;
                if (obj1.negotiablePower != obj2.negotiablePower)
                    match = false;
            }
            // Is false for a null input or any difference, and true only when all sixteen checks
            // passed.
            return match;
        }
        /// <summary>
        /// Builds a new GetCapabilitiesModel from a GetDutCap by copying the same sixteen members,
        /// renaming the camel-case source names where they differ (majorVersion to MajorVersion,
        /// wpid to Wpid, and so on). A null getCaps throws on the first read.
        /// </summary>
        public GetCapabilitiesModel GetDutModelFromCap(GetDutCap getCaps)
        {
            // A fresh instance is returned on each call, so callers can change the result without
            // touching getCaps.
            GetCapabilitiesModel getCapsModel = new GetCapabilitiesModel();
            getCapsModel.AI = getCaps.AI;
            getCapsModel.bsutName = getCaps.bsutName;
            getCapsModel.MajorVersion = getCaps.majorVersion;
            getCapsModel.MinorVersion = getCaps.minorVersion;
            getCapsModel.ManufacturerCode = getCaps.manufacturerCode;
            getCapsModel.GuaranteedPower = getCaps.guaranteedPower;
            getCapsModel.PotentialPower = getCaps.potentialPower;
            getCapsModel.Wpid = getCaps.wpid;
            getCapsModel.OB = getCaps.OB;
            getCapsModel.DupSupport = getCaps.dupSupport;
            getCapsModel.BufferSize = getCaps.BufferSize;
            getCapsModel.NRS = getCaps.NRS;
            getCapsModel.concurrentDataStreams = getCaps.concurrentDataStreams;
            getCapsModel.g_coil_Rx = getCaps.g_coil_Rx;
            getCapsModel.estimatedK = getCaps.estimatedK;
            getCapsModel.negotiablePower = getCaps.negotiablePower;

            return getCapsModel;
        }
        /// <summary>
        /// Performs the reverse of GetDutModelFromCap, copying the same sixteen members back into a
        /// new GetDutCap. A model passed through both methods therefore keeps those members
        /// unchanged.
        /// </summary>
        public GetDutCap GetDutCaplFromModel(GetCapabilitiesModel getCapsModel)
        {
            // A new target object is created on each call; getCapsModel is only read.
            GetDutCap getCaps = new GetDutCap();

            getCaps.AI = getCapsModel.AI;
            getCaps.bsutName = getCapsModel.bsutName;
            getCaps.majorVersion = getCapsModel.MajorVersion;
            getCaps.minorVersion = getCapsModel.MinorVersion;
            getCaps.manufacturerCode = getCapsModel.ManufacturerCode;
            getCaps.guaranteedPower = getCapsModel.GuaranteedPower;
            getCaps.potentialPower = getCapsModel.PotentialPower;
            getCaps.wpid = getCapsModel.Wpid;
            getCaps.OB = getCapsModel.OB;
            getCaps.dupSupport = getCapsModel.DupSupport;
            getCaps.BufferSize = getCapsModel.BufferSize;
            getCaps.NRS = getCapsModel.NRS;
            getCaps.concurrentDataStreams = getCapsModel.concurrentDataStreams;
            getCaps.g_coil_Rx = getCapsModel.g_coil_Rx;
            getCaps.estimatedK = getCapsModel.estimatedK;
            getCaps.negotiablePower = getCapsModel.negotiablePower;

            return getCaps;
        }
        /// <summary>
        /// Builds the GET (0x28) payload description as three fields: B0 reserved, B1 bits 7:5
        /// reserved, and B1 bits 4:0 as a Parameter dropdown. SelectedParameter chooses which
        /// dropdown entry is preselected. Values that match no case, including negative ones, fall
        /// to the mode's reserved-range entry.
        /// </summary>
        public List<QiPacketField> UpdateGetRequestPayload(int SelectedParameter)
        {
            // Fields are appended in byte and bit order, so the list order follows the display
            // strings B0, B1-b7:5 and B1-b4:0.
            List<QiPacketField> dataList = new List<QiPacketField>();
            // The whole first byte is reserved and fixed at 0, with its allowed range set to the
            // full byte span 0 to 255.
            QiPacketField reserveParameter0 = new QiPacketField();
            reserveParameter0.FieldName = "Reserved";
            reserveParameter0.FieldDisplayString = "Reserved (B0-b7:0)";
            reserveParameter0.FieldType = (int)QIFieldType.t_QIPacketFieldTypes.QI_BYTE_STRING;
            reserveParameter0.DefaultValue = "0";
            reserveParameter0.Units = "";
            reserveParameter0.MinValue = "0";
            reserveParameter0.MaxValue = "255";
            reserveParameter0.Multipliers = "";
            reserveParameter0.ComboBoxEntries = new List<string>();
            reserveParameter0.FieldEnumName = 1;
            reserveParameter0.ElementId = 0;
            reserveParameter0.SelectedValue = "0";
            reserveParameter0.PacketName = "GET (0x28)";
            // Both reserved fields use FieldLength 3, while the Parameter field uses 2.
            reserveParameter0.FieldLength = 3;
            reserveParameter0.SelectedComboBox = "";
            dataList.Add(reserveParameter0);
            //B1-b7:5  Reserved
            QiPacketField reserveParameter1 = new QiPacketField();
            reserveParameter1.FieldName = "Reserved";
            reserveParameter1.FieldDisplayString = "Reserved (B1-b7:5)";
            reserveParameter1.FieldType = (int)QIFieldType.t_QIPacketFieldTypes.QI_BYTE_STRING;
            reserveParameter1.DefaultValue = "0";
            reserveParameter1.Units = "";
            reserveParameter1.MinValue = "0";
            // Only three bits (b7 to b5) belong to this field, so its maximum is 7 rather than
            // 255.
            reserveParameter1.MaxValue = "7";
            reserveParameter1.Multipliers = "";
            reserveParameter1.ComboBoxEntries = new List<string>();
            reserveParameter1.FieldEnumName = 1;
            reserveParameter1.ElementId = 0;
            reserveParameter1.SelectedValue = "0";
            reserveParameter1.PacketName = "GET (0x28)";
            reserveParameter1.FieldLength = 3;
            reserveParameter1.SelectedComboBox = "";
            dataList.Add(reserveParameter1);

            //Parameter
            QiPacketField ParameterList = new QiPacketField();

            // Both WPC 1.3 WP modes, the plain one and the AE-uncalibrated one, get the longer
            // parameter list. Any other mode gets the shorter one.
            if ((DecodeHelper.DecodedAppmode == QIAppMode.WPC_1_3_WP)|| (DecodeHelper.DecodedAppmode == QIAppMode.WPC_1_3_WP_AE_UNCALIBRATED))
            {
                // This list has nineteen entries, with indices 0 through 18, and the final entry
                // groups 0x12 to 0x1F. The switch in the WP branch below relies on this order:
                // index N is parameter N for 0 to 17.
                ParameterList.ComboBoxEntries = new List<string>()
                    {
                        "PTx Extended Identification (0x00)",
                        "Reserved (0x01)",
                        "PTx Inverter Voltage (0x02)",
                        "PTx Power Loss Accounting Parameters (0x03)",
                        "PTx Extended Capabilities (0x04)",
                        "PTx Regulation Control Status (0x05)",
                        "PTx Charge Status (0x06)",
                        "PTx Estimated K (0x07)",
                        "Reserved (0x08)",
                        "PTx Error Status (0x09)",
                        "PTx Power Modes Capabilities (0x0A)",
                        "PTx Power Modes Extended Capabilities (0x0B)",
                        "PTx MatedQ Result (0x0C)",
                        "PTx PLA_2 Parameters/Coefficients(0xD)",
                        "Reserved (0xE)",
                        "PTx Gain Measurement Parameters (0xF)",
                        "PTx Calibration Capabilities (0x10)",
                        "PTx DPLOSS Calibration Parameters (\u237A and \u03B2) (0x11)",
                        "Reserved (0x12 - 0x1F)"
                    };
            }
            else
            {

                // This shorter list has twelve entries. Indices 0 to 9 are parameters 0x00 to
                // 0x09, index 10 is the MatedQ entry for 0x0C, and index 11 groups 0x0A to 0x1F as
                // reserved.
                ParameterList.ComboBoxEntries = new List<string>()
                    {
                        "PTx Extended Identification (0x00)",
                        "Reserved (0x01)",
                        "PTx Inverter Voltage (0x02)",
                        "PTx Power Loss Accounting Parameters (0x03)",
                        "PTx Extended Capabilities (0x04)",
                        "PTx Regulation Control Status (0x05)",
                        "PTx Charge Status (0x06)",
                        "PTx Estimated K (0x07)",
                        "Reserved (0x08)",
                        "PTx Error Status (0x09)",                        
                        "MatedQ Result (0x0C)",
                        "Reserved (0x0A - 0x1F)"
                    };
            }
            
            // Unlike the reserved fields, which use FieldEnumName 1, this field is tagged with the
            // PTX_PARAMETERS enum value from t_QiPacketAppParameters.
            ParameterList.FieldEnumName = (int)TelroTraTPR.t_QiPacketAppParameters.PTX_PARAMETERS;
            ParameterList.ElementId = 0;
            ParameterList.SelectedValue = "";
            ParameterList.PacketName = "GET (0x28)";
            // The field type is a dropdown, so the value comes from ComboBoxEntries and the
            // selection fields set below. That is why DefaultValue, MinValue and MaxValue are left
            // empty.
            ParameterList.FieldType = (int)QIFieldType.t_QIPacketFieldTypes.QI_ENUM_DROPDOWN;
            ParameterList.DefaultValue = "";
            ParameterList.Units = "";
            ParameterList.MinValue = "";
            ParameterList.MaxValue = "";
            ParameterList.Multipliers = "";
            ParameterList.FieldName = "Parameter";
            ParameterList.FieldDisplayString = "Parameter (B1-b4:0)";

            // Repeats the mode test used for the entry list so the selected text is taken from the
            // same family of labels as the list just assigned.
            if ((DecodeHelper.DecodedAppmode == QIAppMode.WPC_1_3_WP) || (DecodeHelper.DecodedAppmode == QIAppMode.WPC_1_3_WP_AE_UNCALIBRATED))
            {
                // Sets a provisional index from SelectedParameter. Every case below, including
                // default, overwrites it, so in WP modes the index always ends between "0" and
                // "18".
                ParameterList.SelectedComboBoxEntryIndex = SelectedParameter.ToString();
                // Each case 0 to 17 sets the text and a matching index. For example,
                // SelectedParameter 16 gives "PTx Calibration Capabilities (0x10)" with index
                // "16".
                switch (SelectedParameter)
                {
                    case 0:
                        ParameterList.SelectedComboBox = "PTx Extended Identification (0x00)";
                        ParameterList.SelectedComboBoxEntryIndex = "0";
                        break;
                    case 1:
                        ParameterList.SelectedComboBox = "Reserved (0x01)";
                        ParameterList.SelectedComboBoxEntryIndex = "1";
                        break;
                    case 2:
                        ParameterList.SelectedComboBox = "PTx Inverter Voltage (0x02)";
                        ParameterList.SelectedComboBoxEntryIndex = "2";
                        break;
                    case 3:
                        ParameterList.SelectedComboBox = "PTx Power Loss Accounting Parameters (0x03)";
                        ParameterList.SelectedComboBoxEntryIndex = "3";
                        break;
                    case 4:
                        ParameterList.SelectedComboBox = "PTx Extended Capabilities (0x04)";
                        ParameterList.SelectedComboBoxEntryIndex = "4";
                        break;
                    case 5:
                        ParameterList.SelectedComboBox = "PTx Regulation Control Status (0x05)";
                        ParameterList.SelectedComboBoxEntryIndex = "5";
                        break;
                    case 6:
                        ParameterList.SelectedComboBox = "PTx Charge Status (0x06)";
                        ParameterList.SelectedComboBoxEntryIndex = "6";
                        break;
                    case 7:
                        ParameterList.SelectedComboBox = "PTx Estimated K (0x07)";
                        ParameterList.SelectedComboBoxEntryIndex = "7";
                        break;
                    case 8:
                        ParameterList.SelectedComboBox = "Reserved (0x08)";
                        ParameterList.SelectedComboBoxEntryIndex = "8";
                        break;
                    case 9:
                        ParameterList.SelectedComboBox = "PTx Error Status (0x09)";
                        ParameterList.SelectedComboBoxEntryIndex = "9";
                        break;
                    case 10:
                        ParameterList.SelectedComboBox = "PTx Power Modes Capabilities (0x0A)";
                        ParameterList.SelectedComboBoxEntryIndex = "10";
                        break;
                    case 11:
                        ParameterList.SelectedComboBox = "PTx Power Modes Extended Capabilities (0x0B)";
                        ParameterList.SelectedComboBoxEntryIndex = "11";
                        break;
                    case 12:
                        ParameterList.SelectedComboBox = "PTx MatedQ Results (0x0C)";
                        ParameterList.SelectedComboBoxEntryIndex = "12";
                        break;
                    case 13:
                        ParameterList.SelectedComboBox = "PTx PLA_2 Parameters/Coefficients(0x0D)";
                        ParameterList.SelectedComboBoxEntryIndex = "13";
                        break;
                    case 14:
                        ParameterList.SelectedComboBox = "Reserved (0x0E)";
                        ParameterList.SelectedComboBoxEntryIndex = "14";
                        break;
                    case 15:
                        ParameterList.SelectedComboBox = "PTx Gain Measurement Parameters (0x0F)";
                        ParameterList.SelectedComboBoxEntryIndex = "15";
                        break;
                    case 16:
                        ParameterList.SelectedComboBox = "PTx Calibration Capabilities (0x10)";
                        ParameterList.SelectedComboBoxEntryIndex = "16";
                        break;
                    case 17:
                        ParameterList.SelectedComboBox = "PTx DPLOSS Calibration Parameters (\u237A and \u03B2) (0x11)";
                        ParameterList.SelectedComboBoxEntryIndex = "17";
                        break;
                    // Values of 18 or more, and negative values, select the grouped reserved
                    // entry. For example, 25 gives "Reserved (0x12 - 0x1F)" with index "18", the
                    // last list position.
                    default:
                        ParameterList.SelectedComboBox = "Reserved (0x12 - 0x1F)";
                        ParameterList.SelectedComboBoxEntryIndex = "18";
                        break;
                }
            }
            else
            {
                // In the other modes no case resets the index, so it stays the decimal text of
                // SelectedParameter whichever text is chosen.
                ParameterList.SelectedComboBoxEntryIndex = SelectedParameter.ToString();
                // Cases 0 to 9 select the label of the same number. Other values reach case 12 or
                // the default.
                switch (SelectedParameter)
                {
                    case 0:
                        ParameterList.SelectedComboBox = "PTx Extended Identification (0x00)";
                        break;
                    case 1:
                        ParameterList.SelectedComboBox = "Reserved (0x01)";
                        break;
                    case 2:
                        ParameterList.SelectedComboBox = "PTx Inverter Voltage (0x02)";
                        break;
                    case 3:
                        ParameterList.SelectedComboBox = "PTx Power Loss Accounting Parameters (0x03)";
                        break;
                    case 4:
                        ParameterList.SelectedComboBox = "PTx Extended Capabilities (0x04)";
                        break;
                    case 5:
                        ParameterList.SelectedComboBox = "PTx Regulation Control Status (0x05)";
                        break;
                    case 6:
                        ParameterList.SelectedComboBox = "PTx Charge Status (0x06)";
                        break;
                    case 7:
                        ParameterList.SelectedComboBox = "PTx Estimated K (0x07)";
                        break;
                    case 8:
                        ParameterList.SelectedComboBox = "Reserved (0x08)";
                        break;
                    case 9:
                        ParameterList.SelectedComboBox = "PTx Error Status (0x09)";
                        break;                    
                    // Parameter 12 selects the MatedQ label, while the index keeps "12" from the
                    // assignment above.
                    case 12:
                        ParameterList.SelectedComboBox = "MatedQ Result (0x0C)";
                        break;
                    // Values 10, 11, 13 and up, and negatives, get the reserved-range text. For
                    // example, 10 gives "Reserved (0x0A - 0x1F)" with index "10".
                    default:
                        ParameterList.SelectedComboBox = "Reserved (0x0A - 0x1F)";
                        break;
                }
            }
            
            // The Parameter field is added last, after both reserved fields.
            ParameterList.FieldLength = 2;
            dataList.Add(ParameterList);

            // The caller receives a new list on each call, always holding exactly these three
            // fields.
            return dataList;
        }
    }
}
