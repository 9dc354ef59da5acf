/*
 * Builds the editable field lists for four Qi packet payloads: Specific Request (0x20), FOD Status
 * (0x22), the 0x31 received-power packet used during calibration, and GET (0x28). Each public
 * method creates new QiPacketField objects and fills their name, bit-span display string, range,
 * combo-box entries and selection from its argument. It adds them to a new list in a fixed order
 * and returns that list. The methods keep no state of their own; they only read
 * LordeLix.QIHelper.CustomVer and call updateCoilQFactor and updateCoilResonenseFreq. Each display
 * string names a byte and bit span, and MaxValue matches that span's width in most fields.
 */
using AppFrameWork;
using TelbeTix;
using LordeLix;
using Newtonsoft.Json;
using PacketModuleLib;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.Helpers
{
    /// <summary>
    /// HelperMethods_MPP_TPR - Handles UI field generation and packet updates for MPP TPR.
    /// </summary>
    public partial class HelperMethods_MPP_TPR
    {
        /// <summary>
        /// UpdateSpecificRequestPayload_1_3
        /// </summary>
        public List<QiPacketField> UpdateSpecificRequestPayload_1_3(AppFrameWork.SpecificRequestField_1_3 fieldEnum, string Request_Param)
        {
            // Builds the Specific Request (0x20) payload: the Request selector first, then the
            // nine payload-byte fields, in an order chosen by fieldEnum. Request_Param seeds both
            // DefaultValue and SelectedValue of Parameter, Requested Load Power, Re-ping Delay
            // Value and New Reference Power, so whichever of those stays valid carries the
            // caller's value. The returned list has ten entries for every fieldEnum value, matched
            // or not.
            List<QiPacketField> SpecificFieldPacket = new List<QiPacketField>();
            // The braces after each constructor are a plain statement block, not an object
            // initializer; the assignments below run one at a time on the object already created.
            QiPacketField field_Request = new QiPacketField();
            {
                field_Request.FieldName = "Request";
                field_Request.FieldDisplayString = "Request(B0-b7:0)";
                // The type is Button, but ComboBoxEntries and a selection are still filled, so
                // this field carries the full list of request codes with the current one marked.
                field_Request.FieldType = (int)QiMessageType.Button;
                field_Request.DefaultValue = "";
                field_Request.Units = "";
                field_Request.MinValue = "0";
                // 255 is the largest value one byte (b7:0) can hold.
                field_Request.MaxValue = "255";
                field_Request.Multipliers = "";
                // The position of each entry equals the SelectedComboBoxEntryIndex set below.
                // Codes 0x00 to 0x06 sit at positions 0 to 6, and proprietary codes 0xF0 to 0xFF
                // sit at positions 7 to 22. Adding or reordering entries requires the same change
                // in the if/else chain.
                field_Request.ComboBoxEntries = new List<string>() { "End Negotiation(0x00)", "Guaranteed Load Power(0x01)", "Received Power reporting(0x02)", "FSK configuration(0x03)", "Reference Power(0x04)", "Re-ping delay(0x05)",
                "Recalibration support(0x06)", "Proprietary(0xF0)", "Proprietary(0xF1)", "Proprietary(0xF2)", "Proprietary(0xF3)", "Proprietary(0xF4)", "Proprietary(0xF5)", "Proprietary(0xF6)", "Proprietary(0xF7)", "Proprietary(0xF8)",
                "Proprietary(0xF9)", "Proprietary(0xFA)", "Proprietary(0xFB)", "Proprietary(0xFC)", "Proprietary(0xFD)", "Proprietary(0xFE)", "Proprietary(0xFF)"};
                field_Request.FieldEnumName = (int)RequiredFields_TPR.Specific1_3_Request;
                field_Request.ElementId = 0; // not a valid element
                field_Request.SelectedValue = "";
                field_Request.PacketName = "Specific Request (0x20)";
                // FieldLength is 9 on every field built for this packet; FOD Status and the 0x31
                // packet use 2 and GET uses 3, one shared value per packet.
                field_Request.FieldLength = 9;
                // Maps fieldEnum to both the label and its list position. The seven named branches
                // compare enum members; the proprietary branches compare the integer value, so
                // (int)fieldEnum == 0xF4 selects "Proprietary(0xF4)" at index 11 (0xF4 − 0xF0 +
                // 7). When nothing matches, SelectedComboBox and SelectedComboBoxEntryIndex are
                // left unassigned.
                if (fieldEnum == SpecificRequestField_1_3.End_Negotiation)
                {
                    field_Request.SelectedComboBox = "End Negotiation(0x00)";
                    field_Request.SelectedComboBoxEntryIndex = "0";
                }
                else if (fieldEnum == SpecificRequestField_1_3.Guaranteed_Load_Power)
                {
                    field_Request.SelectedComboBox = "Guaranteed Load Power(0x01)";
                    field_Request.SelectedComboBoxEntryIndex = "1";
                }
                else if (fieldEnum == SpecificRequestField_1_3.Received_Power_reporting)
                {
                    field_Request.SelectedComboBox = "Received Power reporting(0x02)";
                    field_Request.SelectedComboBoxEntryIndex = "2";
                }
                else if (fieldEnum == SpecificRequestField_1_3.FSK_configuration)
                {
                    field_Request.SelectedComboBox = "FSK configuration(0x03)";
                    field_Request.SelectedComboBoxEntryIndex = "3";
                }
                else if (fieldEnum == SpecificRequestField_1_3.Reference_Power)
                {
                    field_Request.SelectedComboBox = "Reference Power(0x04)";
                    field_Request.SelectedComboBoxEntryIndex = "4";
                }
                else if (fieldEnum == SpecificRequestField_1_3.Re_ping_delay)
                {
                    field_Request.SelectedComboBox = "Re-ping delay(0x05)";
                    field_Request.SelectedComboBoxEntryIndex = "5";
                }
                else if (fieldEnum == SpecificRequestField_1_3.Recalibration_support)
                {
                    field_Request.SelectedComboBox = "Recalibration support(0x06)";
                    field_Request.SelectedComboBoxEntryIndex = "6";
                }
                else if ((int)fieldEnum == 0xF0)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xF0)";
                    field_Request.SelectedComboBoxEntryIndex = "7";
                }
                else if ((int)fieldEnum == 0xF1)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xF1)";
                    field_Request.SelectedComboBoxEntryIndex = "8";
                }
                else if ((int)fieldEnum == 0xF2)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xF2)";
                    field_Request.SelectedComboBoxEntryIndex = "9";
                }
                else if ((int)fieldEnum == 0xF3)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xF3)";
                    field_Request.SelectedComboBoxEntryIndex = "10";
                }
                else if ((int)fieldEnum == 0xF4)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xF4)";
                    field_Request.SelectedComboBoxEntryIndex = "11";
                }
                else if ((int)fieldEnum == 0xF5)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xF5)";
                    field_Request.SelectedComboBoxEntryIndex = "12";
                }
                else if ((int)fieldEnum == 0xF6)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xF6)";
                    field_Request.SelectedComboBoxEntryIndex = "13";
                }
                else if ((int)fieldEnum == 0xF7)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xF7)";
                    field_Request.SelectedComboBoxEntryIndex = "14";
                }
                else if ((int)fieldEnum == 0xF8)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xF8)";
                    field_Request.SelectedComboBoxEntryIndex = "15";
                }
                else if ((int)fieldEnum == 0xF9)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xF9)";
                    field_Request.SelectedComboBoxEntryIndex = "16";
                }
                else if ((int)fieldEnum == 0xFA)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xFA)";
                    field_Request.SelectedComboBoxEntryIndex = "17";
                }
                else if ((int)fieldEnum == 0xFB)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xFB)";
                    field_Request.SelectedComboBoxEntryIndex = "18";
                }
                else if ((int)fieldEnum == 0xFC)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xFC)";
                    field_Request.SelectedComboBoxEntryIndex = "19";
                }
                else if ((int)fieldEnum == 0xFD)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xFD)";
                    field_Request.SelectedComboBoxEntryIndex = "20";
                }
                else if ((int)fieldEnum == 0xFE)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xFE)";
                    field_Request.SelectedComboBoxEntryIndex = "21";
                }
                else if ((int)fieldEnum == 0xFF)
                {
                    field_Request.SelectedComboBox = "Proprietary(0xFF)";
                    field_Request.SelectedComboBoxEntryIndex = "22";
                }
            }
            // Request is added before any branching, so it is at position 0 in every returned
            // list.
            SpecificFieldPacket.Add(field_Request);
            // Parameter spans all of byte B1 (0 to 255). It is the only payload field kept valid
            // for End Negotiation and for everything handled by the final else branch.
            QiPacketField field_Parameter = new QiPacketField();
            {
                field_Parameter.FieldName = "Parameter";
                field_Parameter.FieldDisplayString = "Parameter(B1-b7:0)";
                field_Parameter.FieldType = (int)QiMessageType.TextBox;
                // Request_Param is stored as given, with no range check against MinValue and
                // MaxValue here.
                field_Parameter.DefaultValue = Request_Param;
                field_Parameter.Units = "";
                field_Parameter.MinValue = "0";
                field_Parameter.MaxValue = "255";
                field_Parameter.Multipliers = "";
                field_Parameter.ComboBoxEntries = new List<string>();
                field_Parameter.FieldEnumName = (int)RequiredFields_TPR.Specific1_3_Parameter;
                field_Parameter.ElementId = 0; // not a valid element
                field_Parameter.SelectedValue = Request_Param;
                field_Parameter.PacketName = "Specific Request (0x20)";
                field_Parameter.FieldLength = 9;
                field_Parameter.SelectedComboBox = "";
            }
            // Pol is the single bit b2, hence the range 0 to 1. It is one of the three fields kept
            // valid for FSK configuration.
            QiPacketField field_status_Pol = new QiPacketField();
            {
                field_status_Pol.FieldName = "Pol";
                field_status_Pol.FieldDisplayString = "Pol(B1-b2)";
                field_status_Pol.FieldType = (int)QiMessageType.TextBox;
                field_status_Pol.DefaultValue = "0";
                field_status_Pol.Units = "";
                field_status_Pol.MinValue = "0";
                field_status_Pol.MaxValue = "1";
                field_status_Pol.Multipliers = "";
                field_status_Pol.ComboBoxEntries = new List<string>();
                field_status_Pol.FieldEnumName = (int)RequiredFields_TPR.Specific1_3ReceivedPower_Pol;
                field_status_Pol.ElementId = 0; // not a valid element
                field_status_Pol.SelectedValue = "0";
                field_status_Pol.PacketName = "Specific Request (0x20)";
                field_status_Pol.FieldLength = 9;
                field_status_Pol.SelectedComboBox = "";
            }
            // Depth covers b1:0, two bits, so the maximum is 3.
            QiPacketField field_status_Depth = new QiPacketField();
            {
                field_status_Depth.FieldName = "Depth";
                field_status_Depth.FieldDisplayString = "Depth(B1-b1:0)";
                field_status_Depth.FieldType = (int)QiMessageType.TextBox;
                field_status_Depth.DefaultValue = "0";
                field_status_Depth.Units = "";
                field_status_Depth.MinValue = "0";
                field_status_Depth.MaxValue = "3";
                field_status_Depth.Multipliers = "";
                field_status_Depth.ComboBoxEntries = new List<string>();
                field_status_Depth.FieldEnumName = (int)RequiredFields_TPR.Specific1_3ReceivedPower_Depth;
                field_status_Depth.ElementId = 0; // not a valid element
                field_status_Depth.SelectedValue = "0";
                field_status_Depth.PacketName = "Specific Request (0x20)";
                field_status_Depth.FieldLength = 9;
                field_status_Depth.SelectedComboBox = "";
            }
            // Requested Load Power covers b5:0; 63 is the largest six-bit value. It stays valid
            // only for Guaranteed Load Power.
            QiPacketField field_status_ReqLoadPower = new QiPacketField();
            {
                field_status_ReqLoadPower.FieldName = "Requested Load Power";
                field_status_ReqLoadPower.FieldDisplayString = "Requested Load Power(B1-b5:0)";
                field_status_ReqLoadPower.FieldType = (int)QiMessageType.TextBox;
                field_status_ReqLoadPower.DefaultValue = Request_Param;
                field_status_ReqLoadPower.Units = "hex";
                field_status_ReqLoadPower.MinValue = "0";
                field_status_ReqLoadPower.MaxValue = "63";
                field_status_ReqLoadPower.Multipliers = "";
                field_status_ReqLoadPower.ComboBoxEntries = new List<string>();
                field_status_ReqLoadPower.FieldEnumName = (int)RequiredFields_TPR.Specific1_3GuaranteedLoadPower_RequestedLoad;
                field_status_ReqLoadPower.ElementId = 0; // not a valid element
                field_status_ReqLoadPower.SelectedValue = Request_Param;
                field_status_ReqLoadPower.PacketName = "Specific Request (0x20)";
                field_status_ReqLoadPower.FieldLength = 9;
                field_status_ReqLoadPower.SelectedComboBox = "";
            }
            // Reserved bits b7:6 (two bits, maximum 3) above the six-bit value fields. Guaranteed
            // Load Power, Re-ping delay and Reference Power each keep it valid alongside their own
            // value field.
            QiPacketField field_reserved = new QiPacketField();
            {
                field_reserved.FieldName = "Reserved";
                field_reserved.FieldDisplayString = "Reserved(B1-b7:6)";
                field_reserved.FieldType = (int)QiMessageType.TextBox;
                field_reserved.DefaultValue = "0";
                field_reserved.Units = "hex";
                field_reserved.MinValue = "0";
                field_reserved.MaxValue = "3";
                field_reserved.Multipliers = "";
                field_reserved.ComboBoxEntries = new List<string>();
                field_reserved.FieldEnumName = (int)RequiredFields_TPR.Reserved;
                field_reserved.ElementId = 0; // not a valid element
                field_reserved.SelectedValue = "0";
                field_reserved.PacketName = "Specific Request (0x20)";
                field_reserved.FieldLength = 9;
                field_reserved.SelectedComboBox = "";
                // isReservedPkt is set on the three reserved fields of this packet and on no other
                // field here.
                field_reserved.isReservedPkt = true;
            }

            // A reserved field covering all of B1 (b7:0). Only Recalibration support keeps it
            // valid, so that request has no data field of its own.
            QiPacketField field_status_ReqLoadPower_reserved = new QiPacketField();
            {
                field_status_ReqLoadPower_reserved.FieldName = "Reserved";
                field_status_ReqLoadPower_reserved.FieldDisplayString = "Reserved(B1-b7:0)";
                field_status_ReqLoadPower_reserved.FieldType = (int)QiMessageType.TextBox;
                field_status_ReqLoadPower_reserved.DefaultValue = "0";
                field_status_ReqLoadPower_reserved.Units = "hex";
                field_status_ReqLoadPower_reserved.MinValue = "0";
                field_status_ReqLoadPower_reserved.MaxValue = "255";
                field_status_ReqLoadPower_reserved.Multipliers = "";
                field_status_ReqLoadPower_reserved.ComboBoxEntries = new List<string>();
                field_status_ReqLoadPower_reserved.FieldEnumName = (int)RequiredFields_TPR.Reserved;
                field_status_ReqLoadPower_reserved.ElementId = 0; // not a valid element
                field_status_ReqLoadPower_reserved.SelectedValue = "0";
                field_status_ReqLoadPower_reserved.PacketName = "Specific Request (0x20)";
                field_status_ReqLoadPower_reserved.FieldLength = 9;
                field_status_ReqLoadPower_reserved.SelectedComboBox = "";
                field_status_ReqLoadPower_reserved.isReservedPkt = true;
            }

            // Reserved bits b7:3 sit above Pol and Depth. For FSK configuration these three fill
            // the byte: 5 + 1 + 2 = 8 bits.
            QiPacketField field_status_Repingdelay_reserved = new QiPacketField();
            {
                field_status_Repingdelay_reserved.FieldName = "Reserved";
                field_status_Repingdelay_reserved.FieldDisplayString = "Reserved(B1-b7:3)";
                field_status_Repingdelay_reserved.FieldType = (int)QiMessageType.TextBox;
                field_status_Repingdelay_reserved.DefaultValue = "0";
                field_status_Repingdelay_reserved.Units = "hex";
                field_status_Repingdelay_reserved.MinValue = "0";
                field_status_Repingdelay_reserved.MaxValue = "255";
                field_status_Repingdelay_reserved.Multipliers = "";
                field_status_Repingdelay_reserved.ComboBoxEntries = new List<string>();
                field_status_Repingdelay_reserved.FieldEnumName = (int)RequiredFields_TPR.Reserved;
                field_status_Repingdelay_reserved.ElementId = 0; // not a valid element
                field_status_Repingdelay_reserved.SelectedValue = "0";
                field_status_Repingdelay_reserved.PacketName = "Specific Request (0x20)";
                field_status_Repingdelay_reserved.FieldLength = 9;
                field_status_Repingdelay_reserved.SelectedComboBox = "";
                field_status_Repingdelay_reserved.isReservedPkt = true;
            }

            // This variable holds the Re-ping Delay Value field (b5:0, 0 to 63), which stays valid
            // only for Re-ping delay.
            QiPacketField field_status_ReqLoadPower_ReqLoad = new QiPacketField();
            {
                field_status_ReqLoadPower_ReqLoad.FieldName = "Re-ping Delay Value";
                field_status_ReqLoadPower_ReqLoad.FieldDisplayString = "Re-ping Delay Value(B1-b5:0)";
                field_status_ReqLoadPower_ReqLoad.FieldType = (int)QiMessageType.TextBox;
                field_status_ReqLoadPower_ReqLoad.DefaultValue = Request_Param;
                field_status_ReqLoadPower_ReqLoad.Units = "";
                field_status_ReqLoadPower_ReqLoad.MinValue = "0";
                field_status_ReqLoadPower_ReqLoad.MaxValue = "63";
                field_status_ReqLoadPower_ReqLoad.Multipliers = "";
                field_status_ReqLoadPower_ReqLoad.ComboBoxEntries = new List<string>();
                field_status_ReqLoadPower_ReqLoad.FieldEnumName = (int)RequiredFields_TPR.Specific1_3_RepingDelayPower;
                field_status_ReqLoadPower_ReqLoad.ElementId = 0; // not a valid element
                field_status_ReqLoadPower_ReqLoad.SelectedValue = Request_Param;
                field_status_ReqLoadPower_ReqLoad.PacketName = "Specific Request (0x20)";
                field_status_ReqLoadPower_ReqLoad.FieldLength = 9;
                field_status_ReqLoadPower_ReqLoad.SelectedComboBox = "";
            }

            // New Reference Power, b5:0 with range 0 to 63, stays valid only for Reference Power.
            QiPacketField field_status_ReferenceLoad = new QiPacketField();
            {
                field_status_ReferenceLoad.FieldName = "New Reference Power";
                field_status_ReferenceLoad.FieldDisplayString = "New Reference Power(B1-b5:0)";
                field_status_ReferenceLoad.FieldType = (int)QiMessageType.TextBox;
                field_status_ReferenceLoad.DefaultValue = Request_Param;
                field_status_ReferenceLoad.Units = "";
                field_status_ReferenceLoad.MinValue = "0";
                field_status_ReferenceLoad.MaxValue = "63";
                field_status_ReferenceLoad.Multipliers = "";
                field_status_ReferenceLoad.ComboBoxEntries = new List<string>();
                field_status_ReferenceLoad.FieldEnumName = (int)RequiredFields_TPR.Specific1_3ReferencePower;
                field_status_ReferenceLoad.ElementId = 0; // not a valid element
                field_status_ReferenceLoad.SelectedValue = Request_Param;
                field_status_ReferenceLoad.PacketName = "Specific Request (0x20)";
                field_status_ReferenceLoad.FieldLength = 9;
                field_status_ReferenceLoad.SelectedComboBox = "";
            }

            // Each branch first adds the fields the chosen request uses, leaving their isValid
            // untouched. It then sets isValid to false on every other field and appends those too.
            // Every branch adds all nine payload fields, so consumers see a fixed set and must
            // filter on isValid rather than on presence or count. The flag is always set before
            // the Add, so it is in place whether the list holds the object or a copy.
            if (fieldEnum == SpecificRequestField_1_3.End_Negotiation)
            {
                SpecificFieldPacket.Add(field_Parameter);
                field_status_Pol.isValid = false;
                field_status_Depth.isValid = false;
                field_status_ReqLoadPower.isValid = false;
                field_reserved.isValid = false;
                field_status_ReqLoadPower_reserved.isValid = false;
                field_status_Repingdelay_reserved.isValid = false;
                field_status_ReqLoadPower_ReqLoad.isValid = false;
                field_status_ReferenceLoad.isValid = false;
                SpecificFieldPacket.Add(field_status_Pol);
                SpecificFieldPacket.Add(field_status_Depth);
                SpecificFieldPacket.Add(field_status_ReqLoadPower);
                SpecificFieldPacket.Add(field_reserved);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_reserved);
                SpecificFieldPacket.Add(field_status_Repingdelay_reserved);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_ReqLoad);
                SpecificFieldPacket.Add(field_status_ReferenceLoad);
            }
            else if (fieldEnum == SpecificRequestField_1_3.FSK_configuration)
            {
                SpecificFieldPacket.Add(field_status_Repingdelay_reserved);
                SpecificFieldPacket.Add(field_status_Pol);
                SpecificFieldPacket.Add(field_status_Depth);
                field_Parameter.isValid = false;
                field_status_ReqLoadPower.isValid = false;
                field_reserved.isValid = false;
                field_status_ReqLoadPower_reserved.isValid = false; 
                field_status_ReqLoadPower_ReqLoad.isValid = false;
                field_status_ReferenceLoad.isValid = false;
                SpecificFieldPacket.Add(field_Parameter);
                SpecificFieldPacket.Add(field_status_ReqLoadPower);
                SpecificFieldPacket.Add(field_reserved);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_reserved);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_ReqLoad);
                SpecificFieldPacket.Add(field_status_ReferenceLoad);
            }
            else if (fieldEnum == SpecificRequestField_1_3.Guaranteed_Load_Power)
            {
                SpecificFieldPacket.Add(field_reserved);
                SpecificFieldPacket.Add(field_status_ReqLoadPower);
                field_status_Repingdelay_reserved.isValid = false;
                field_status_Pol.isValid = false;
                field_Parameter.isValid = false;
                field_status_ReqLoadPower_reserved.isValid = false;
                field_status_ReqLoadPower_ReqLoad.isValid = false;
                field_status_ReferenceLoad.isValid = false;
                field_status_Depth.isValid = false;
                SpecificFieldPacket.Add(field_status_Depth);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_reserved);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_ReqLoad);
                SpecificFieldPacket.Add(field_status_ReferenceLoad);
                SpecificFieldPacket.Add(field_status_Repingdelay_reserved);
                SpecificFieldPacket.Add(field_status_Pol);
                SpecificFieldPacket.Add(field_Parameter);
            }
            else if (fieldEnum == SpecificRequestField_1_3.Recalibration_support)
            {
                SpecificFieldPacket.Add(field_status_ReqLoadPower_reserved);
                field_reserved.isValid = false;
                field_status_ReqLoadPower.isValid = false;
                field_status_Repingdelay_reserved.isValid = false;
                field_status_Pol.isValid = false;
                field_Parameter.isValid = false;
                field_status_ReqLoadPower_ReqLoad.isValid = false;
                field_status_ReferenceLoad.isValid = false;
                field_status_Depth.isValid = false;
                SpecificFieldPacket.Add(field_status_Depth);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_ReqLoad);
                SpecificFieldPacket.Add(field_status_ReferenceLoad);
                SpecificFieldPacket.Add(field_status_Repingdelay_reserved);
                SpecificFieldPacket.Add(field_status_Pol);
                SpecificFieldPacket.Add(field_Parameter);
                SpecificFieldPacket.Add(field_reserved);
                SpecificFieldPacket.Add(field_status_ReqLoadPower);
            }
            else if (fieldEnum == SpecificRequestField_1_3.Re_ping_delay)
            {
                SpecificFieldPacket.Add(field_status_ReqLoadPower_ReqLoad);
                SpecificFieldPacket.Add(field_reserved);
                field_status_Depth.isValid = false;
                field_status_ReqLoadPower_reserved.isValid = false;
                field_status_ReferenceLoad.isValid = false;
                field_status_Repingdelay_reserved.isValid = false;
                field_status_Pol.isValid = false;
                field_Parameter.isValid = false;
                field_status_ReqLoadPower.isValid = false;
                SpecificFieldPacket.Add(field_status_Depth);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_reserved);
                SpecificFieldPacket.Add(field_status_ReferenceLoad);
                SpecificFieldPacket.Add(field_status_Repingdelay_reserved);
                SpecificFieldPacket.Add(field_status_Pol);
                SpecificFieldPacket.Add(field_Parameter);
                SpecificFieldPacket.Add(field_status_ReqLoadPower);
            }
            else if (fieldEnum == SpecificRequestField_1_3.Reference_Power)
            {
                SpecificFieldPacket.Add(field_status_ReferenceLoad);
                SpecificFieldPacket.Add(field_reserved);
                field_status_Depth.isValid = false;
                field_status_ReqLoadPower_reserved.isValid = false;
                field_status_ReqLoadPower_ReqLoad.isValid = false;
                field_status_Repingdelay_reserved.isValid = false;
                field_status_Pol.isValid = false;
                field_Parameter.isValid = false;
                field_status_ReqLoadPower.isValid = false;
                SpecificFieldPacket.Add(field_status_Depth);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_reserved);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_ReqLoad);
                SpecificFieldPacket.Add(field_status_Repingdelay_reserved);
                SpecificFieldPacket.Add(field_status_Pol);
                SpecificFieldPacket.Add(field_Parameter);
                SpecificFieldPacket.Add(field_status_ReqLoadPower);
            }
            else
            {
                SpecificFieldPacket.Add(field_Parameter);
                field_status_Depth.isValid = false;
                field_status_ReqLoadPower_reserved.isValid = false;
                field_status_ReqLoadPower_ReqLoad.isValid = false;
                field_status_Repingdelay_reserved.isValid = false;
                field_status_Pol.isValid = false;
                field_status_ReqLoadPower.isValid = false;
                field_status_ReferenceLoad.isValid = false;
                field_reserved.isValid = false;
                SpecificFieldPacket.Add(field_status_Depth);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_reserved);
                SpecificFieldPacket.Add(field_status_ReqLoadPower_ReqLoad);
                SpecificFieldPacket.Add(field_status_Repingdelay_reserved);
                SpecificFieldPacket.Add(field_status_Pol);
                SpecificFieldPacket.Add(field_status_ReqLoadPower);
                SpecificFieldPacket.Add(field_status_ReferenceLoad);
                SpecificFieldPacket.Add(field_reserved);
            }

            return SpecificFieldPacket;
        }
        /// <summary>
        /// UpdateFODStatusPacket_1_3
        /// </summary>
        public List<QiPacketField> UpdateFODStatusPacket_1_3(string selectedCombInd)
        {
            // Builds the FOD Status (0x22) payload as three fields in fixed order: Type, Reserved
            // and the support-data value. selectedCombInd is a string index, and only "0" and "1"
            // are recognised. "0" chooses quality-factor data and "1" chooses resonance-frequency
            // data.
            List<QiPacketField> FODStatusPacket = new List<QiPacketField>();
            QiPacketField field_type = new QiPacketField();
            {
                field_type.FieldName = "Type";
                field_type.FieldDisplayString = "Type(B0-b1:0)";
                field_type.FieldType = (int)QiMessageType.ComboBox;
                field_type.DefaultValue = "";
                field_type.Units = "";
                field_type.MinValue = "";
                field_type.MaxValue = "";
                field_type.Multipliers = "";
                // Two entries; positions 0 and 1 match the strings "0" and "1" tested below.
                field_type.ComboBoxEntries = new List<string>() { "FOD/qf - Reference Quality Factor(0x00)", "FOD/rf - Reference Resonance Frequency(0x01)" };
                field_type.FieldEnumName = (int)RequiredFields_TPR.GPP_GUI_FOD_Status_Packet_Type;
                field_type.ElementId = 0; // not a valid element
                field_type.SelectedValue = "";
                field_type.PacketName = "FOD Status (0x22)";
                field_type.FieldLength = 2;
                // The raw string is stored as the index even when it is neither "0" nor "1". In
                // that case SelectedComboBox stays unassigned.
                field_type.SelectedComboBoxEntryIndex = selectedCombInd;
                if (selectedCombInd == "0")
                field_type.SelectedComboBox = "FOD/qf - Reference Quality Factor(0x00)";
                else if (selectedCombInd == "1")
                    field_type.SelectedComboBox = "FOD/rf - Reference Resonance Frequency(0x01)";
            }

            QiPacketField field_status_Reserved = new QiPacketField();
            {
                field_status_Reserved.FieldName = "Reserved";
                field_status_Reserved.FieldDisplayString = "Reserved(B0-b7:2)";
                field_status_Reserved.FieldType = (int)QiMessageType.ComboBox;
                field_status_Reserved.DefaultValue = "0";
                field_status_Reserved.Units = "hex";
                field_status_Reserved.MinValue = "0";
                // Reserved bits b7:2 are six bits, so the maximum is 63.
                field_status_Reserved.MaxValue = "63";
                field_status_Reserved.Multipliers = "";
                field_status_Reserved.ComboBoxEntries = new List<string>();
                field_status_Reserved.FieldEnumName = (int)RequiredFields_TPR.Reserved;
                field_status_Reserved.ElementId = 0; // not a valid element
                field_status_Reserved.SelectedValue = "0";
                field_status_Reserved.PacketName = "FOD Status (0x22)";
                field_status_Reserved.FieldLength = 2;
                field_status_Reserved.SelectedComboBox = "";
            }
            QiPacketField field_FODStatus = new QiPacketField();
            {
                field_FODStatus.FieldName = "FOD Suppor Data";
                field_FODStatus.FieldDisplayString = "FOD Suppor Data(B1-b7:0)";
                field_FODStatus.FieldType = (int)QiMessageType.ComboBox;
                // DefaultValue always comes from updateCoilQFactor, whatever type is chosen.
                // SelectedValue below follows the chosen type instead.
                field_FODStatus.DefaultValue = updateCoilQFactor();
                field_FODStatus.Units = "";
                field_FODStatus.MinValue = "0";
                field_FODStatus.MaxValue = "255";
                field_FODStatus.Multipliers = "";
                field_FODStatus.ComboBoxEntries = new List<string>();
                field_FODStatus.FieldEnumName = (int)RequiredFields_TPR.GPP_GUI_Ping_Status_Packet_HPxHVp;
                field_FODStatus.ElementId = 0; // not a valid element
                // "0" takes SelectedValue from updateCoilQFactor and "1" from
                // updateCoilResonenseFreq; any other string leaves SelectedValue unassigned. Each
                // branch calls the helper again rather than reusing the DefaultValue result.
                if (selectedCombInd == "0")
                    field_FODStatus.SelectedValue = updateCoilQFactor();
                else if (selectedCombInd == "1")
                    field_FODStatus.SelectedValue = updateCoilResonenseFreq();
                field_FODStatus.PacketName = "FOD Status (0x22)";
                field_FODStatus.FieldLength = 2;
                field_FODStatus.SelectedComboBox = "";
            }
            // Type (b1:0) and Reserved (b7:2) share byte B0, and the support data fills B1, so the
            // list follows byte order.
            FODStatusPacket.Add(field_type);
            FODStatusPacket.Add(field_status_Reserved);
            FODStatusPacket.Add(field_FODStatus);
            return FODStatusPacket;
        }
        /// <summary>
        /// Builds the three-field 0x31 received-power payload used during calibration. Field names,
        /// Mode entries and the value field's enum depend on LordeLix.QIHelper.CustomVer, which is
        /// read again at each check, so it must not change during the call. ComboBoxInd picks the
        /// Mode selection: 1 and 2 map to the two calibration entries, and any other value leaves
        /// the selection unset.
        /// </summary>
        public List<QiPacketField> Update24BitRpInCalibPhase(int ComboBoxInd)
        {
            List<QiPacketField> Field24BitRpInPacket = new List<QiPacketField>();
            QiPacketField field_reserved = new QiPacketField();
            {
                field_reserved.FieldName = "Reserved";
                field_reserved.FieldDisplayString = "Reserved(B0-b7:3)";
                field_reserved.FieldType = (int)QiMessageType.ComboBox;
                field_reserved.DefaultValue = "0";
                field_reserved.Units = "hex";
                field_reserved.MinValue = "0";
                // Reserved b7:3 spans five bits; 31 is the largest five-bit value.
                field_reserved.MaxValue = "31";
                field_reserved.Multipliers = "";
                field_reserved.ComboBoxEntries = new List<string>();
                field_reserved.FieldEnumName = (int)RequiredFields_TPR.Reserved;
                field_reserved.ElementId = 0; // not a valid element
                field_reserved.SelectedValue = "0";
                // Spec uses the name "24-bit Received Power Packet (0x31)", and every other
                // CustomVer value uses "Received Power-(0x31)". The same test is repeated for each
                // field, so all three carry one packet name.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.Spec)
                    field_reserved.PacketName = "24-bit Received Power Packet (0x31)";
                else
                    field_reserved.PacketName = "Received Power-(0x31)";
                field_reserved.FieldLength = 2;
                field_reserved.SelectedComboBox = "";
            }
            QiPacketField field_status_ppm = new QiPacketField();
            {
                field_status_ppm.FieldName = "Mode";
                field_status_ppm.FieldDisplayString = "Mode(B0-b2:0)";
                field_status_ppm.FieldType = (int)QiMessageType.ComboBox;
                field_status_ppm.DefaultValue = "";
                field_status_ppm.Units = "";
                field_status_ppm.MinValue = "";
                field_status_ppm.MaxValue = "";
                field_status_ppm.Multipliers = "";
                // Both entry lists have five items at matching positions for codes 0x00 to 0x04,
                // so one index points at the same code under either mode. If CustomVer is neither
                // Spec nor Custom, ComboBoxEntries is not assigned here.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.Spec)
                {
                    field_status_ppm.ComboBoxEntries = new List<string>() { "Normal value, Response Requested(0x00)", "Light Load Calibration value, Response Requested(0x01)", "Connected Load Calibration value, Response Requested(0x02)", "Reserved(0x03)", "Normal value, No Response expected(0x04)" };
                }
                else if(LordeLix.QIHelper.CustomVer == CustomModeVersion.Custom)
                { 
                    field_status_ppm.ComboBoxEntries = new List<string>() { "Normal value(0x00)", "First calibration data point(0x01)", "Additional calibration data point(0x02)", "Reserved(0x03)", "Normal value but suppress the Response Pattern(0x04)" };
                
                }
                field_status_ppm.FieldEnumName = (int)RequiredFields_TPR.Specific1_3ReceivedPower_status_ppm;
                field_status_ppm.ElementId = 0; // not a valid element
                field_status_ppm.SelectedValue = "";
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.Spec)
                    field_status_ppm.PacketName = "24-bit Received Power Packet (0x31)";
                else
                    field_status_ppm.PacketName = "Received Power-(0x31)";
                field_status_ppm.FieldLength = 2;
                // Only ComboBoxInd 1 and 2 set a selection; 0, 3, 4 or any other value leaves
                // SelectedComboBox and its index unset. The else branch covers every non-Spec
                // value, including those for which no entry list was assigned above.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.Spec)
                {
                    if (ComboBoxInd == 1)
                    {
                        field_status_ppm.SelectedComboBox = "Light Load Calibration value, Response Requested(0x01)";
                        field_status_ppm.SelectedComboBoxEntryIndex = "1";
                    }
                    else if (ComboBoxInd == 2)
                    {
                        field_status_ppm.SelectedComboBox = "Connected Load Calibration value, Response Requested(0x02)";
                        field_status_ppm.SelectedComboBoxEntryIndex = "2";
                    }
                }
                else
                {
                    if (ComboBoxInd == 1)
                    {
                        field_status_ppm.SelectedComboBox = "First calibration data point(0x01)";
                        field_status_ppm.SelectedComboBoxEntryIndex = "1";
                    }
                    else if (ComboBoxInd == 2)
                    {
                        field_status_ppm.SelectedComboBox = "Additional calibration data point(0x02)";
                        field_status_ppm.SelectedComboBoxEntryIndex = "2";
                    }
                }
            }
            QiPacketField field_status_RP = new QiPacketField();
            {
                // Under Spec the value field is named as the received power packet; otherwise it
                // is named as an estimated received power value.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.Spec)
                {
                    field_status_RP.FieldName = "Received Power Packet";
                    field_status_RP.FieldDisplayString = "Received Power Packet(B1-B2)";
                }
                else
                {
                    field_status_RP.FieldName = "Estimated Received Power Value";
                    field_status_RP.FieldDisplayString = "Estimated Received Power Value(B1-B2)";
                }

                field_status_RP.FieldType = (int)QiMessageType.ComboBox;
                field_status_RP.DefaultValue = "0";
                field_status_RP.Units = "hex";
                field_status_RP.MinValue = "0";
                // The value spans bytes B1 to B2, two bytes, hence 65535 (0xFFFF).
                field_status_RP.MaxValue = "65535";
                field_status_RP.Multipliers = "";
                field_status_RP.ComboBoxEntries = new List<string>();
                // The enum tag follows the mode: MPP_GetReceivedPower under Spec,
                // MPP_GetEstimatedPowerPwr otherwise.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.Spec)
                    field_status_RP.FieldEnumName = (int)RequiredFields_TPR.MPP_GetReceivedPower;
                else
                    field_status_RP.FieldEnumName = (int)RequiredFields_TPR.MPP_GetEstimatedPowerPwr;
                field_status_RP.ElementId = 0; // not a valid element
                field_status_RP.SelectedValue = "0";
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.Spec)
                    field_status_RP.PacketName = "24-bit Received Power Packet (0x31)";
                else
                    field_status_RP.PacketName = "Received Power-(0x31)";
                field_status_RP.FieldLength = 2;
                field_status_RP.SelectedComboBox = "";
            }
            // The order is Reserved, Mode, value field; Reserved (b7:3) and Mode (b2:0) together
            // fill byte B0.
            Field24BitRpInPacket.Add(field_reserved);
            Field24BitRpInPacket.Add(field_status_ppm);
            Field24BitRpInPacket.Add(field_status_RP);
            return Field24BitRpInPacket;
        }
        /// <summary>
        /// Builds the GET (0x28) payload as four fields: Selector, Reserved, a Parameter selector,
        /// and a second Parameter field for the range 0x09 to 0x1F. Both Parameter fields are
        /// always added and share FieldName, display string and FieldEnumName. Callers must tell
        /// them apart by FieldType or position.
        /// </summary>
        public List<QiPacketField> UpdateGetRequestPayload(int SelectedParameter)
        {
            List<QiPacketField> GetRequestParampayload = new List<QiPacketField>();
            QiPacketField field_Selector = new QiPacketField();
            {
                field_Selector.FieldName = "Selector";
                field_Selector.FieldDisplayString = "Selector (B0-b7:0)";
                field_Selector.FieldType = (int)QiMessageType.ComboBox;
                field_Selector.DefaultValue = "0";
                field_Selector.Units = "hex";
                field_Selector.MinValue = "0";
                // These limits are hex strings ("FF" is 255) with Units "hex". The other builders
                // in this file write their limits as decimal strings.
                field_Selector.MaxValue = "FF";
                field_Selector.Multipliers = "";
                field_Selector.ComboBoxEntries = new List<string>();
                field_Selector.FieldEnumName = (int)RequiredFields_TPR.GPP_DigitalPingResponse_SignalStrength;
                field_Selector.ElementId = 0; // not a valid element
                field_Selector.SelectedValue = "0";
                field_Selector.PacketName = "GET (0x28)";
                field_Selector.FieldLength = 3;
                field_Selector.SelectedComboBox = "";
            }

            QiPacketField field_Reserved = new QiPacketField();
            {
                field_Reserved.FieldName = "Reserved";
                field_Reserved.FieldDisplayString = "Reserved (B1-b7:5)";
                field_Reserved.FieldType = (int)QiMessageType.ComboBox;
                field_Reserved.DefaultValue = "0";
                field_Reserved.Units = "";
                field_Reserved.MinValue = "0";
                // Reserved b7:5 is three bits, so the maximum is 7.
                field_Reserved.MaxValue = "7";
                field_Reserved.Multipliers = "";
                field_Reserved.ComboBoxEntries = new List<string>();
                field_Reserved.FieldEnumName = (int)RequiredFields_TPR.Reserved;
                field_Reserved.ElementId = 0; // not a valid element
                field_Reserved.SelectedValue = "0";
                field_Reserved.PacketName = "GET (0x28)";
                field_Reserved.FieldLength = 3;
                field_Reserved.SelectedComboBox = "";
            }

            QiPacketField field_Parameter = new QiPacketField();
            {
                field_Parameter.FieldName = "Parameter";
                field_Parameter.FieldDisplayString = "Parameter (B1-b4:0)";
                field_Parameter.FieldType = (int)QiMessageType.Button;
                field_Parameter.DefaultValue = "";
                field_Parameter.Units = "";
                field_Parameter.MinValue = "";
                field_Parameter.MaxValue = "";
                field_Parameter.Multipliers = "";
                // Ten entries: codes 0x00 to 0x08 at positions 0 to 8, plus one catch-all at
                // position 9 for 0x09 to 0x1F.
                field_Parameter.ComboBoxEntries = new List<string>() { "PTx Extended Identification (0x00)", "Reserved (0x01)", "PTx Inverter Voltage (0x02)",
                    "PTx Power Loss Accounting Parameters (0x03)", "PTx Extended Capabilities (0x04)", "PTx Regulation Control Status (0x05)", "PTx Charge Status (0x06)",
                    "PTx Estimated K (0x07)", "PTx Chime Support Parameter v1 (0x08)", "Reserved (0x09 - 0x1F)" };
                field_Parameter.FieldEnumName = (int)RequiredFields_TPR.GPP_GUIGet_Parameter;
                // ElementId is 1 only on this field; every other field built here uses 0.
                field_Parameter.ElementId = 1;
                field_Parameter.SelectedValue = "";
                field_Parameter.PacketName = "GET (0x28)";
                // The index is the raw SelectedParameter, not clamped. With SelectedParameter 12
                // the index is "12", while the label falls to the default "Reserved (0x09 - 0x1F)"
                // at position 9. Negative values also take the default label.
                field_Parameter.SelectedComboBoxEntryIndex = SelectedParameter.ToString();
                // Cases 0 to 8 match the list positions one to one.
                switch (SelectedParameter)
                {
                    case 0:
                        field_Parameter.SelectedComboBox = "PTx Extended Identification (0x00)";
                        break;
                    case 1:
                        field_Parameter.SelectedComboBox = "Reserved (0x01)";
                        break;
                    case 2:
                        field_Parameter.SelectedComboBox = "PTx Inverter Voltage (0x02)";
                        break;
                    case 3:
                        field_Parameter.SelectedComboBox = "PTx Power Loss Accounting Parameters (0x03)";
                        break;
                    case 4:
                        field_Parameter.SelectedComboBox = "PTx Extended Capabilities (0x04)";
                        break;
                    case 5:
                        field_Parameter.SelectedComboBox = "PTx Regulation Control Status (0x05)";
                        break;
                    case 6:
                        field_Parameter.SelectedComboBox = "PTx Charge Status (0x06)";
                        break;
                    case 7:
                        field_Parameter.SelectedComboBox = "PTx Estimated K (0x07)";
                        break;
                    case 8:
                        field_Parameter.SelectedComboBox = "PTx Chime Support Parameter v1 (0x08)";
                        break;
                    default:
                        field_Parameter.SelectedComboBox = "Reserved (0x09 - 0x1F)";
                        break;
                }
                field_Parameter.FieldLength = 3;
            }

            // Carries a free parameter value for the 0x09 to 0x1F range. 0x1F is 31, the top of
            // the five-bit b4:0 span, and both default and selection start at 9, the bottom of the
            // range.
            QiPacketField field_Parameter9to1F = new QiPacketField();
            {
                field_Parameter9to1F.FieldName = "Parameter";
                field_Parameter9to1F.FieldDisplayString = "Parameter (B1-b4:0)";
                field_Parameter9to1F.FieldType = (int)QiMessageType.ComboBox;
                field_Parameter9to1F.DefaultValue = "9";
                field_Parameter9to1F.Units = "hex";
                field_Parameter9to1F.MinValue = "9";
                field_Parameter9to1F.MaxValue = "1F";
                field_Parameter9to1F.Multipliers = "";
                field_Parameter9to1F.ComboBoxEntries = new List<string>();
                field_Parameter9to1F.FieldEnumName = (int)RequiredFields_TPR.GPP_GUIGet_Parameter;
                field_Parameter9to1F.ElementId = 0; // not a valid element
                field_Parameter9to1F.SelectedValue = "9";
                field_Parameter9to1F.PacketName = "GET (0x28)";
                field_Parameter9to1F.SelectedComboBox = "";
                field_Parameter9to1F.FieldLength = 3;
            }
            // The order is fixed: Selector, Reserved, Parameter, Parameter9to1F. Both Parameter
            // fields are present whatever SelectedParameter is, and neither is marked invalid
            // here.
            GetRequestParampayload.Add(field_Selector);
            GetRequestParampayload.Add(field_Reserved);
            GetRequestParampayload.Add(field_Parameter);
            GetRequestParampayload.Add(field_Parameter9to1F);
            return GetRequestParampayload;
        }
    }
}
