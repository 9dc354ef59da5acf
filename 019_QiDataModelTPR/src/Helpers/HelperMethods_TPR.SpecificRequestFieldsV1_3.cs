/*
 * Builds the field list that describes one Specific Request (0x20) packet for a chosen request
 * kind, as QiPacketField records. The single method first makes the Request field, an enum field
 * whose combo entries list the request codes, and marks the chosen entry. It then makes every
 * candidate field of the parameter byte B1, each a fresh object. A switch on the same request kind
 * sets their order and flags the unused ones with isValid = false. The caller's Request_Param
 * string goes into each value field, so it takes effect only where that field stays valid.
 */
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel.Models;
using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {
        /// <summary>
        /// Returns a new list on each call and keeps no state between calls. fieldEnum picks both
        /// the highlighted Request entry and the layout of byte B1. Request_Param is copied in as a
        /// string; nothing here parses it or checks it against the MinValue and MaxValue limits set
        /// below. Most kinds yield ten entries: Request, the fields that apply, then the rest
        /// flagged invalid. Power_Control_Hold_Off yields nine.
        /// </summary>
        public List<QiPacketField> UpdateSpecificRequestPayload_1_3(SpecificRequestField_1_3 fieldEnum, string Request_Param)
        {
            // Filled in a fixed order. The Request field is added before the switch, so index 0 of
            // the result is always the Request field.
            List<QiPacketField> specificRequestPayload = new List<QiPacketField>();
            // The Request field covers byte B0 (bits 7:0), hence the 0 to 255 limits.
            // ComboBoxEntries holds 24 items: the eight codes 0x00 to 0x07, then the sixteen codes
            // 0xF0 to 0xFF; codes 0x08 to 0xEF have no entry. The chain below refers to this list
            // by position, so inserting or reordering an entry means updating every
            // SelectedComboBoxEntryIndex there.
            QiPacketField request = new QiPacketField
            {
                FieldName = "Request",
                FieldDisplayString = "Request(B0-b7:0)",
                FieldType = (int)FieldTypeEnum.enum_type,
                DefaultValue = "",
                Units = "",
                MinValue = "0",
                MaxValue = "255",
                Multipliers = "",
                ComboBoxEntries = new List<string> {
                    "End Negotiation(0x00)", "Guaranteed Load Power(0x01)", "Received Power reporting(0x02)", "FSK configuration(0x03)",
                    "Reference Power(0x04)", "Re-ping delay(0x05)", "Recalibration support(0x06)", "Power control hold-off(0x07)",
                    "Proprietary(0xF0)", "Proprietary(0xF1)", "Proprietary(0xF2)", "Proprietary(0xF3)",
                    "Proprietary(0xF4)", "Proprietary(0xF5)", "Proprietary(0xF6)", "Proprietary(0xF7)",
                    "Proprietary(0xF8)", "Proprietary(0xF9)", "Proprietary(0xFA)", "Proprietary(0xFB)",
                    "Proprietary(0xFC)", "Proprietary(0xFD)", "Proprietary(0xFE)", "Proprietary(0xFF)"
                },
                FieldEnumName = (int)PacketFields.Request,
                ElementId = 0,
                SelectedValue = "",
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
            };
            // Maps the request kind to an entry text and that entry's position in ComboBoxEntries.
            // The index is the list position as a string, not the request code. A kind that
            // matches no branch leaves both properties as the object's defaults, and the field is
            // still added to the list.
            if (fieldEnum == SpecificRequestField_1_3.End_Negotiation)
            {
                request.SelectedComboBox = "End Negotiation(0x00)";
                request.SelectedComboBoxEntryIndex = "0";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Guaranteed_Load_Power)
            {
                request.SelectedComboBox = "Guaranteed Load Power(0x01)";
                request.SelectedComboBoxEntryIndex = "1";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Received_Power_reporting)
            {
                request.SelectedComboBox = "Received Power reporting(0x02)";
                request.SelectedComboBoxEntryIndex = "2";
            }
            else if (fieldEnum == SpecificRequestField_1_3.FSK_configuration)
            {
                request.SelectedComboBox = "FSK configuration(0x03)";
                request.SelectedComboBoxEntryIndex = "3";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Reference_Power)
            {
                request.SelectedComboBox = "Reference Power(0x04)";
                request.SelectedComboBoxEntryIndex = "4";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Re_ping_delay)
            {
                request.SelectedComboBox = "Re-ping delay(0x05)";
                request.SelectedComboBoxEntryIndex = "5";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Recalibration_support)
            {
                request.SelectedComboBox = "Recalibration support(0x06)";
                request.SelectedComboBoxEntryIndex = "6";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Power_Control_Hold_Off)
            {
                // The text is copied exactly as it appears in ComboBoxEntries, including the
                // lowercase "control hold-off" that differs from the enum name.
                request.SelectedComboBox = "Power control hold-off(0x07)";
                request.SelectedComboBoxEntryIndex = "7";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_F0)
            {
                // First proprietary entry: the index steps from 7 to 8 while the code jumps from
                // 0x07 to 0xF0, because Proprietary(0xF0) is the ninth item after the eight codes
                // 0x00 to 0x07.
                request.SelectedComboBox = "Proprietary(0xF0)";
                request.SelectedComboBoxEntryIndex = "8";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_F1)
            {
                request.SelectedComboBox = "Proprietary(0xF1)";
                request.SelectedComboBoxEntryIndex = "9";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_F2)
            {
                request.SelectedComboBox = "Proprietary(0xF2)";
                request.SelectedComboBoxEntryIndex = "10";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_F3)
            {
                request.SelectedComboBox = "Proprietary(0xF3)";
                request.SelectedComboBoxEntryIndex = "11";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_F4)
            {
                request.SelectedComboBox = "Proprietary(0xF4)";
                request.SelectedComboBoxEntryIndex = "12";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_F5)
            {
                request.SelectedComboBox = "Proprietary(0xF5)";
                request.SelectedComboBoxEntryIndex = "13";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_F6)
            {
                request.SelectedComboBox = "Proprietary(0xF6)";
                request.SelectedComboBoxEntryIndex = "14";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_F7)
            {
                request.SelectedComboBox = "Proprietary(0xF7)";
                request.SelectedComboBoxEntryIndex = "15";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_F8)
            {
                request.SelectedComboBox = "Proprietary(0xF8)";
                request.SelectedComboBoxEntryIndex = "16";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_F9)
            {
                request.SelectedComboBox = "Proprietary(0xF9)";
                request.SelectedComboBoxEntryIndex = "17";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_FA)
            {
                request.SelectedComboBox = "Proprietary(0xFA)";
                request.SelectedComboBoxEntryIndex = "18";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_FB)
            {
                request.SelectedComboBox = "Proprietary(0xFB)";
                request.SelectedComboBoxEntryIndex = "19";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_FC)
            {
                request.SelectedComboBox = "Proprietary(0xFC)";
                request.SelectedComboBoxEntryIndex = "20";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_FD)
            {
                request.SelectedComboBox = "Proprietary(0xFD)";
                request.SelectedComboBoxEntryIndex = "21";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_FE)
            {
                request.SelectedComboBox = "Proprietary(0xFE)";
                request.SelectedComboBoxEntryIndex = "22";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary_FF)
            {
                // Last entry; 23 is the highest position in the 24-item list.
                request.SelectedComboBox = "Proprietary(0xFF)";
                request.SelectedComboBoxEntryIndex = "23";
            }
            // Added before the switch, so the Request field leads the list in every case,
            // including a kind that matched no branch above.
            specificRequestPayload.Add(request);

            // Whole parameter byte B1 (bits 7:0, 0 to 255), holding the caller's value as both
            // default and selection. It stays valid for End_Negotiation and for every kind that
            // falls to the default case; every other layout marks it invalid.
            QiPacketField param = new QiPacketField
            {
                FieldName = "Parameter",
                FieldDisplayString = "Parameter(B1-b7:0)",
                FieldType = (int)FieldTypeEnum.hex_type,
                DefaultValue = Request_Param,
                Units = "",
                MinValue = "0",
                MaxValue = "255",
                Multipliers = "",
                ComboBoxEntries = new List<string>(),
                FieldEnumName = (int)PacketFields.Parameter,
                ElementId = 0,
                SelectedValue = Request_Param,
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
                SelectedComboBox = ""
            };
            // Fields from Parameter (B1) 
            QiPacketField pol = new QiPacketField
            {
                FieldName = "Pol",
                FieldDisplayString = "Pol(B1-b2)",
                FieldType = (int)FieldTypeEnum.hex_type,
                DefaultValue = "0",
                Units = "",
                MinValue = "0",
                MaxValue = "1",
                Multipliers = "",
                ComboBoxEntries = new List<string>(),
                FieldEnumName = (int)PacketFields.Pol,
                ElementId = 0,
                SelectedValue = "0",
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
                SelectedComboBox = ""
            };
            // Depth occupies bits 1:0 of B1, and two bits give the 0 to 3 range. Only the
            // FSK_configuration layout leaves it valid. There it sits next to Pol (bit 2, 0 to 1)
            // and the reserved bits 7:3, so the three fields cover the byte: 5 + 1 + 2 = 8 bits.
            QiPacketField depth = new QiPacketField
            {
                FieldName = "Depth",
                FieldDisplayString = "Depth(B1-b1:0)",
                FieldType = (int)FieldTypeEnum.hex_type,
                DefaultValue = "0",
                Units = "",
                MinValue = "0",
                MaxValue = "3",
                Multipliers = "",
                ComboBoxEntries = new List<string>(),
                FieldEnumName = (int)PacketFields.Depth,
                ElementId = 0,
                SelectedValue = "0",
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
                SelectedComboBox = ""
            };
            // Six-bit value in bits 5:0, so its maximum is 2^6 - 1 = 63. It takes the caller's
            // value. Only Guaranteed_Load_Power uses it, paired with the reserved bits 7:6 (0 to
            // 3) to fill the byte. Its Units is "hex", unlike the other six-bit value fields.
            QiPacketField reqLoadPwr = new QiPacketField
            {
                FieldName = "Requested Load Power",
                FieldDisplayString = "Requested Load Power(B1-b5:0)",
                FieldType = (int)FieldTypeEnum.hex_type,
                DefaultValue = Request_Param,
                Units = "hex",
                MinValue = "0",
                MaxValue = "63",
                Multipliers = "",
                ComboBoxEntries = new List<string>(),
                FieldEnumName = (int)PacketFields.Requested_Load_Power,
                ElementId = 0,
                SelectedValue = Request_Param,
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
                SelectedComboBox = ""
            };

            // Reserved Fields
            QiPacketField rsvB1B67 = new QiPacketField
            {
                FieldName = "Reserved",
                FieldDisplayString = "Reserved(B1-b7:6)",
                FieldType = (int)FieldTypeEnum.hex_type,
                DefaultValue = "0",
                Units = "hex",
                MinValue = "0",
                MaxValue = "3",
                Multipliers = "",
                ComboBoxEntries = new List<string>(),
                FieldEnumName = (int)PacketFields.Reserved,
                ElementId = 0,
                SelectedValue = "0",
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
                SelectedComboBox = "",
                isReservedPkt = true
            };

            // Whole-byte reserved field for B1, flagged isReservedPkt like the other two reserved
            // fields. It stays valid only for Recalibration_support, where it is the sole field
            // after Request, so that layout carries no caller value in any valid field.
            QiPacketField rsvB1B76 = new QiPacketField
            {
                FieldName = "Reserved",
                FieldDisplayString = "Reserved(B1-b7:0)",
                FieldType = (int)FieldTypeEnum.hex_type,
                DefaultValue = "0",
                Units = "hex",
                MinValue = "0",
                MaxValue = "255",
                Multipliers = "",
                ComboBoxEntries = new List<string>(),
                FieldEnumName = (int)PacketFields.Reserved,
                ElementId = 0,
                SelectedValue = "0",
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
                SelectedComboBox = "",
                isReservedPkt = true
            };

            // Reserved bits 7:3 of B1. This field is valid only in the FSK_configuration layout,
            // where it is added first, ahead of Pol and Depth.
            QiPacketField rsvB1B73 = new QiPacketField
            {
                FieldName = "Reserved",
                FieldDisplayString = "Reserved(B1-b7:3)",
                FieldType = (int)FieldTypeEnum.hex_type,
                DefaultValue = "0",
                Units = "hex",
                MinValue = "0",
                MaxValue = "255",
                Multipliers = "",
                ComboBoxEntries = new List<string>(),
                FieldEnumName = (int)PacketFields.Reserved,
                ElementId = 0,
                SelectedValue = "0",
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
                SelectedComboBox = "",
                isReservedPkt = true
            };

            // Six-bit delay value in bits 5:0 (0 to 63) that takes the caller's value. It is valid
            // only for Re_ping_delay, where it is followed by the reserved bits 7:6.
            QiPacketField repingDelayVal = new QiPacketField
            {
                FieldName = "Re-ping Delay Value",
                FieldDisplayString = "Re-ping Delay Value(B1-b5:0)",
                FieldType = (int)FieldTypeEnum.hex_type,
                DefaultValue = Request_Param,
                Units = "",
                MinValue = "0",
                MaxValue = "63",
                Multipliers = "",
                ComboBoxEntries = new List<string>(),
                FieldEnumName = (int)PacketFields.Reping_Delay_Value,
                ElementId = 0,
                SelectedValue = Request_Param,
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
                SelectedComboBox = ""
            };
            // Same six-bit shape as the delay value, and used only by Reference_Power together
            // with the reserved bits 7:6. The Power_Control_Hold_Off layout leaves this field out
            // of the list entirely rather than adding it as invalid.
            QiPacketField newRefPwr = new QiPacketField
            {
                FieldName = "New Reference Power",
                FieldDisplayString = "New Reference Power(B1-b5:0)",
                FieldType = (int)FieldTypeEnum.hex_type,
                DefaultValue = Request_Param,
                Units = "",
                MinValue = "0",
                MaxValue = "63",
                Multipliers = "",
                ComboBoxEntries = new List<string>(),
                FieldEnumName = (int)PacketFields.New_Reference_Power,
                ElementId = 0,
                SelectedValue = Request_Param,
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
                SelectedComboBox = ""
            };

            // Unlike the other value fields, its DefaultValue is a fixed "5" while its
            // SelectedValue is the caller's value, so the two can differ. Its limits are 0 to 100,
            // and its display string names no bit range. It is added only in the
            // Power_Control_Hold_Off case and appears in no other layout, not even as an invalid
            // entry.
            QiPacketField pwrCtrlHoldOffTime = new QiPacketField
            {
                FieldName = "Power control hold-off time",
                FieldDisplayString = "Power control hold-off time",
                FieldType = (int)FieldTypeEnum.hex_type,
                DefaultValue = "5",
                Units = "",
                MinValue = "0",
                MaxValue = "100",
                Multipliers = "",
                ComboBoxEntries = new List<string>(),
                FieldEnumName = (int)PacketFields.Power_Control_HoldOff_Time,
                ElementId = 0,
                SelectedValue = Request_Param,
                PacketName = "Specific Request (0x20)",
                FieldLength = 9,
                SelectedComboBox = ""
            };

            // Each case first adds the fields that make up byte B1 for that kind and leaves their
            // isValid as constructed. It then clears isValid on the remaining fields and appends
            // them afterwards. Unused fields stay in the list instead of being dropped, so most
            // layouts have the same ten entries. Field order differs from case to case, so apart
            // from index 0 no field has a fixed position.
            switch (fieldEnum)
            {
                // End_Negotiation keeps the whole-byte Parameter valid with the caller's value and
                // appends the eight bit-level fields as invalid; the hold-off field is left out.
                // For example, with Request_Param "0", entry 1 is Parameter with SelectedValue
                // "0", and entries 2 to 9 are invalid.
                case SpecificRequestField_1_3.End_Negotiation:
                    specificRequestPayload.Add(param);
                    // Every flag is set before the Add call for its field; the order of the Add
                    // calls alone decides the list order.
                    pol.isValid = false;
                    depth.isValid = false;
                    reqLoadPwr.isValid = false;
                    rsvB1B67.isValid = false;
                    rsvB1B76.isValid = false;
                    rsvB1B73.isValid = false;
                    repingDelayVal.isValid = false;
                    newRefPwr.isValid = false;
                    specificRequestPayload.Add(pol);
                    specificRequestPayload.Add(depth);
                    specificRequestPayload.Add(reqLoadPwr);
                    specificRequestPayload.Add(rsvB1B67);
                    specificRequestPayload.Add(rsvB1B76);
                    specificRequestPayload.Add(rsvB1B73);
                    specificRequestPayload.Add(repingDelayVal);
                    specificRequestPayload.Add(newRefPwr);
                    break;
                // FSK_configuration splits B1 into the reserved bits 7:3, Pol and Depth. All three
                // keep the fixed "0" values they were built with, so Request_Param reaches only
                // invalid entries in this layout.
                case SpecificRequestField_1_3.FSK_configuration:
                    specificRequestPayload.Add(rsvB1B73);
                    specificRequestPayload.Add(pol);
                    specificRequestPayload.Add(depth);
                    param.isValid = false;
                    reqLoadPwr.isValid = false;
                    rsvB1B67.isValid = false;
                    rsvB1B76.isValid = false;
                    repingDelayVal.isValid = false;
                    newRefPwr.isValid = false;
                    specificRequestPayload.Add(param);
                    specificRequestPayload.Add(reqLoadPwr);
                    specificRequestPayload.Add(rsvB1B67);
                    specificRequestPayload.Add(rsvB1B76);
                    specificRequestPayload.Add(repingDelayVal);
                    specificRequestPayload.Add(newRefPwr);
                    break;
                // Guaranteed_Load_Power puts the reserved bits 7:6 first, then the six-bit
                // Requested Load Power. For example, Request_Param "20" appears as that field's
                // DefaultValue and SelectedValue. The Parameter field, which also holds "20", is
                // marked invalid.
                case SpecificRequestField_1_3.Guaranteed_Load_Power:
                    specificRequestPayload.Add(rsvB1B67);
                    specificRequestPayload.Add(reqLoadPwr);
                    rsvB1B73.isValid = false;
                    pol.isValid = false;
                    param.isValid = false;
                    rsvB1B76.isValid = false;
                    repingDelayVal.isValid = false;
                    depth.isValid = false;
                    newRefPwr.isValid = false;
                    specificRequestPayload.Add(depth);
                    specificRequestPayload.Add(rsvB1B76);
                    specificRequestPayload.Add(repingDelayVal);
                    specificRequestPayload.Add(newRefPwr);
                    specificRequestPayload.Add(rsvB1B73);
                    specificRequestPayload.Add(pol);
                    specificRequestPayload.Add(param);
                    break;
                // Recalibration_support has a single valid field, the whole-byte reserved B1. The
                // other eight are appended as invalid, including every field that holds the
                // caller's value.
                case SpecificRequestField_1_3.Recalibration_support:
                    specificRequestPayload.Add(rsvB1B76);
                    rsvB1B67.isValid = false;
                    reqLoadPwr.isValid = false;
                    rsvB1B73.isValid = false;
                    pol.isValid = false;
                    param.isValid = false;
                    repingDelayVal.isValid = false;
                    newRefPwr.isValid = false;
                    depth.isValid = false;
                    specificRequestPayload.Add(depth);
                    specificRequestPayload.Add(repingDelayVal);
                    specificRequestPayload.Add(newRefPwr);
                    specificRequestPayload.Add(rsvB1B73);
                    specificRequestPayload.Add(pol);
                    specificRequestPayload.Add(param);
                    specificRequestPayload.Add(rsvB1B67);
                    specificRequestPayload.Add(reqLoadPwr);
                    break;
                // Re_ping_delay lists the six-bit delay value before the reserved bits 7:6. This
                // is the opposite of Guaranteed_Load_Power, where the reserved field comes first.
                case SpecificRequestField_1_3.Re_ping_delay:
                    specificRequestPayload.Add(repingDelayVal);
                    specificRequestPayload.Add(rsvB1B67);
                    depth.isValid = false;
                    rsvB1B76.isValid = false;
                    newRefPwr.isValid = false;
                    rsvB1B73.isValid = false;
                    pol.isValid = false;
                    param.isValid = false;
                    reqLoadPwr.isValid = false;
                    specificRequestPayload.Add(depth);
                    specificRequestPayload.Add(rsvB1B76);
                    specificRequestPayload.Add(newRefPwr);
                    specificRequestPayload.Add(rsvB1B73);
                    specificRequestPayload.Add(pol);
                    specificRequestPayload.Add(param);
                    specificRequestPayload.Add(reqLoadPwr);
                    break;
                // Power_Control_Hold_Off is the only case that adds pwrCtrlHoldOffTime and the
                // only one that adds eight fields instead of nine. newRefPwr and rsvB1B67 are
                // neither flagged nor added here.
                case SpecificRequestField_1_3.Power_Control_Hold_Off:
                    specificRequestPayload.Add(pwrCtrlHoldOffTime);
                    depth.isValid = false;
                    rsvB1B76.isValid = false;
                    repingDelayVal.isValid = false;
                    rsvB1B73.isValid = false;
                    pol.isValid = false;
                    param.isValid = false;
                    reqLoadPwr.isValid = false;
                    specificRequestPayload.Add(depth);
                    specificRequestPayload.Add(rsvB1B76);
                    specificRequestPayload.Add(repingDelayVal);
                    specificRequestPayload.Add(rsvB1B73);
                    specificRequestPayload.Add(pol);
                    specificRequestPayload.Add(param);
                    specificRequestPayload.Add(reqLoadPwr);
                    break;
                // Reference_Power matches the Re_ping_delay layout with newRefPwr in place of the
                // delay value: the six-bit field first, then the reserved bits 7:6, then seven
                // invalid fields.
                case SpecificRequestField_1_3.Reference_Power:
                    specificRequestPayload.Add(newRefPwr);
                    specificRequestPayload.Add(rsvB1B67);
                    reqLoadPwr.isValid = false;
                    pol.isValid = false;
                    repingDelayVal.isValid = false;
                    depth.isValid = false;
                    rsvB1B76.isValid = false;
                    rsvB1B73.isValid = false;
                    param.isValid = false;
                    specificRequestPayload.Add(depth);
                    specificRequestPayload.Add(rsvB1B76);
                    specificRequestPayload.Add(repingDelayVal);
                    specificRequestPayload.Add(rsvB1B73);
                    specificRequestPayload.Add(pol);
                    specificRequestPayload.Add(param);
                    specificRequestPayload.Add(reqLoadPwr);
                    break;
                // Reached by Received_Power_reporting, by every proprietary kind and by any value
                // that matched no branch of the selection chain. These kinds get the same valid
                // field and the same eight invalid fields as End_Negotiation, only in a different
                // order.
                default:
                    specificRequestPayload.Add(param);
                    depth.isValid = false;
                    rsvB1B76.isValid = false;
                    repingDelayVal.isValid = false;
                    rsvB1B73.isValid = false;
                    pol.isValid = false;
                    reqLoadPwr.isValid = false;
                    newRefPwr.isValid = false;
                    rsvB1B67.isValid = false;
                    specificRequestPayload.Add(depth);
                    specificRequestPayload.Add(rsvB1B76);
                    specificRequestPayload.Add(repingDelayVal);
                    specificRequestPayload.Add(rsvB1B73);
                    specificRequestPayload.Add(pol);
                    specificRequestPayload.Add(reqLoadPwr);
                    specificRequestPayload.Add(newRefPwr);
                    specificRequestPayload.Add(rsvB1B67);
                    break;
            }
            // The list holds the field objects configured above. Each call builds new ones, so
            // changes a caller makes to them do not carry into later calls.
            return specificRequestPayload;
        }
    }
}
