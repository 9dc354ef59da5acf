/*
 * Builds the editable field lists that describe PTx packet payloads, and turns an edited field
 * list back into payload bytes plus a header byte. Each UpdatePtx* method returns a new list of
 * PtxPacketField entries, and each entry carries its display text, hex range limits, default and
 * selected values, a field-type tag and an owning packet label. GetPayLoadByteArray takes a packet
 * model holding such a list and picks a packet object by its trimmed PacketStrength label. It
 * appends that object's header to the caller's SubHeader list and passes the list to a private
 * Get*PayloadData method, which parses each SelectedValue and routes it to a packet setter by
 * FieldEnumName, and for reserved fields by FieldDisplayString text. The enum tags and display
 * strings set by the builders must therefore stay identical to the branches in those methods, and
 * the class keeps no state of its own beyond the shared FWAppObj host and QIHelper flags it reads.
 */
using System;
using System.Collections.Generic;
using ElteNor;
using System.Linq;
using AppFrameWork;
using PacketModuleLib.MPP_TPT.MPP_V2_2;
using PacketModuleLib.MPP_TPT._50W;
using PacketModuleLib.MPP_TPT;
using PacketModuleLib.MPP_TPT.MPP;
using PacketModuleLib.MPP_TPT.EPP;
using System.Globalization;
using System.Reflection;

namespace WelvoTra.UIHelperFiles.Helper
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of calls. Every method either builds a
    /// new list or works only on its arguments and on shared host objects such as FWAppObj.FWHost
    /// and QIHelper.
    /// </summary>
    public class HelperMethods_MPP_TPT
    {
        public HelperMethods_MPP_TPT() { }

        #region XID

        /// <summary>
        /// Returns six XID fields in wire order. Each has FieldLength 6, PacketName "XID (0x8F)"
        /// and the caller's PRx packet name. Compared with UpdatePtxPayloadData_XID, byte 0 here
        /// has one four-bit reserved entry below the selector, where that method has a two-bit
        /// reserved field followed by APP and UID bits. The selector is fixed at 0 and marked not
        /// editable.
        /// </summary>
        public List<QiDataResultsModel.Models.PtxPacketField> UpdatePtxPayloadData_XID_201(string refPrxPacketName)
        {
            // A new list is made on every call, so callers may edit the returned fields without
            // touching other lists. The order of the Add calls below is the order the fields
            // appear in.
            List<QiDataResultsModel.Models.PtxPacketField> PacketFieldsList = new List<QiDataResultsModel.Models.PtxPacketField>() { };

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Selector = new QiDataResultsModel.Models.PtxPacketField();
            // FieldName is the short label, and FieldDisplayString adds the position as
            // "(Bbyte-bhigh:low)". For reserved fields, the payload methods match that exact
            // position text to find the right setter.
            element_PrxPktData_Selector.FieldName = "Selector";
            element_PrxPktData_Selector.FieldDisplayString = "Selector (B0-b7:4)";
            element_PrxPktData_Selector.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Selector.DefaultValue = "0";
            element_PrxPktData_Selector.Units = "hex";
            element_PrxPktData_Selector.MinValue = "0";
            // Bits b7..b4 are four bits, so the largest hex value they hold is 0x0F.
            element_PrxPktData_Selector.MaxValue = "0F";
            element_PrxPktData_Selector.Multipliers = "";
            element_PrxPktData_Selector.ComboBoxEntries = new List<string>() { };
            // FieldEnumName stores the enum as a plain int. GetXIDPayloadData compares it against
            // the same XIDFieldType members to decide which setter receives the parsed value.
            element_PrxPktData_Selector.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.B0_7_4_Selector;
            element_PrxPktData_Selector.ElementId = 0;
            // The payload methods in this class parse SelectedValue, not DefaultValue, so
            // SelectedValue is the value that ends up in the packet bytes.
            element_PrxPktData_Selector.SelectedValue = "0";
            element_PrxPktData_Selector.PacketName = "XID (0x8F)";
            element_PrxPktData_Selector.FieldLength = 6;
            element_PrxPktData_Selector.editable = false;//Not Editable
            element_PrxPktData_Selector.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Selector);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B0_b3_0 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B0_b3_0.FieldName = "Reserved";
            element_PrxPktData_Reserved_B0_b3_0.FieldDisplayString = "Reserved (B0-b3:0)";
            element_PrxPktData_Reserved_B0_b3_0.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B0_b3_0.DefaultValue = "0";
            element_PrxPktData_Reserved_B0_b3_0.Units = "hex";
            element_PrxPktData_Reserved_B0_b3_0.MinValue = "0";
            // Bits b3..b0 of byte 0 give four bits, so the maximum is 0x0F, the same as the
            // selector above it.
            element_PrxPktData_Reserved_B0_b3_0.MaxValue = "0F";
            element_PrxPktData_Reserved_B0_b3_0.Multipliers = "";
            element_PrxPktData_Reserved_B0_b3_0.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B0_b3_0.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.Reserved;
            element_PrxPktData_Reserved_B0_b3_0.ElementId = 0;
            element_PrxPktData_Reserved_B0_b3_0.SelectedValue = "0";
            element_PrxPktData_Reserved_B0_b3_0.PacketName = "XID (0x8F)";
            element_PrxPktData_Reserved_B0_b3_0.FieldLength = 6;
            element_PrxPktData_Reserved_B0_b3_0.editable = true;//Editable
            element_PrxPktData_Reserved_B0_b3_0.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B0_b3_0);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B1_B3 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B1_B3.FieldName = "Reserved";
            element_PrxPktData_Reserved_B1_B3.FieldDisplayString = "Reserved (B1-B3)";
            element_PrxPktData_Reserved_B1_B3.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B1_B3.DefaultValue = "0";
            element_PrxPktData_Reserved_B1_B3.Units = "hex";
            element_PrxPktData_Reserved_B1_B3.MinValue = "0";
            // Bytes B1 to B3 are three whole bytes, or 24 bits, so the maximum is 0xFFFFFF.
            element_PrxPktData_Reserved_B1_B3.MaxValue = "FFFFFF";
            element_PrxPktData_Reserved_B1_B3.Multipliers = "";
            element_PrxPktData_Reserved_B1_B3.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B1_B3.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.Reserved;
            element_PrxPktData_Reserved_B1_B3.ElementId = 0;
            element_PrxPktData_Reserved_B1_B3.SelectedValue = "0";
            element_PrxPktData_Reserved_B1_B3.PacketName = "XID (0x8F)";
            element_PrxPktData_Reserved_B1_B3.FieldLength = 6;
            element_PrxPktData_Reserved_B1_B3.editable = true;
            element_PrxPktData_Reserved_B1_B3.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B1_B3);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B4_b7_7 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B4_b7_7.FieldName = "Reserved";
            element_PrxPktData_Reserved_B4_b7_7.FieldDisplayString = "Reserved (B4-b7:7)";
            element_PrxPktData_Reserved_B4_b7_7.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B4_b7_7.DefaultValue = "0";
            element_PrxPktData_Reserved_B4_b7_7.Units = "hex";
            element_PrxPktData_Reserved_B4_b7_7.MinValue = "0";
            // Only bit 7 of byte 4 is covered, so the value range is 0 to 1.
            element_PrxPktData_Reserved_B4_b7_7.MaxValue = "1";
            element_PrxPktData_Reserved_B4_b7_7.Multipliers = "";
            element_PrxPktData_Reserved_B4_b7_7.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B4_b7_7.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.Reserved;
            element_PrxPktData_Reserved_B4_b7_7.ElementId = 0;
            element_PrxPktData_Reserved_B4_b7_7.SelectedValue = "0";
            element_PrxPktData_Reserved_B4_b7_7.PacketName = "XID (0x8F)";
            element_PrxPktData_Reserved_B4_b7_7.FieldLength = 6;
            element_PrxPktData_Reserved_B4_b7_7.editable = true;
            element_PrxPktData_Reserved_B4_b7_7.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B4_b7_7);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Device_Identifier = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Device_Identifier.FieldName = "Device Identifier";
            // The identifier spans bits 6..0 of B4, all of B5 and bits 7..3 of B6. That is 7 + 8 +
            // 5 = 20 bits, which gives the 0xFFFFF maximum on the MaxValue line.
            element_PrxPktData_Device_Identifier.FieldDisplayString = "Device Identifier (B4-b6:0 B6-b7:3)";
            element_PrxPktData_Device_Identifier.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Device_Identifier.DefaultValue = "0";
            element_PrxPktData_Device_Identifier.Units = "hex";
            element_PrxPktData_Device_Identifier.MinValue = "0";
            element_PrxPktData_Device_Identifier.MaxValue = "FFFFF";
            element_PrxPktData_Device_Identifier.Multipliers = "";
            element_PrxPktData_Device_Identifier.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Device_Identifier.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.B4_5_6_Device_Identifier;
            element_PrxPktData_Device_Identifier.ElementId = 0;
            // DefaultValue stays "0" but SelectedValue is "7FFF8". Because payload building reads
            // SelectedValue, this preset value is what gets encoded unless the user changes it.
            element_PrxPktData_Device_Identifier.SelectedValue = "7FFF8";
            element_PrxPktData_Device_Identifier.PacketName = "XID (0x8F)";
            element_PrxPktData_Device_Identifier.FieldLength = 6;
            element_PrxPktData_Device_Identifier.editable = true;
            element_PrxPktData_Device_Identifier.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Device_Identifier);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B6_b2_0_B8_b7_0 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.FieldName = "Reserved";
            // This reserved field joins the low three bits of B6 with the whole of B7 and B8 into
            // a single entry.
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.FieldDisplayString = "Reserved (B6-b2:0 B8-b7:0)";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.DefaultValue = "0";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.Units = "hex";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.MinValue = "0";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.MaxValue = "3FFFF";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.Multipliers = "";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.Reserved;
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.ElementId = 0;
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.SelectedValue = "0";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.PacketName = "XID (0x8F)";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.FieldLength = 6;
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.editable = true;
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B6_b2_0_B8_b7_0);
            // The list is returned without any check that it is complete; the caller owns it from
            // here.
            return PacketFieldsList;
        }
        /// <summary>
        /// Returns the ten ECAP fields used with FieldLength 12. The selector is preset to 1 and
        /// not editable. Its reserved display strings ("Reserved (B0-b3:0)", "(B1-b7:0)",
        /// "(B3-b7:0)", "(B5-b7:4)", "(B6-b7:6)", "(B7-B8)") are exactly the texts
        /// GetECAPPayloadData tests with Contains. This variant has no CAL or SRC entry.
        /// </summary>
        public List<QiDataResultsModel.Models.PtxPacketField> UpdatePtxPayloadData_ECAP_201(string refPrxPacketName)
        {
            List<QiDataResultsModel.Models.PtxPacketField> PacketFieldsList = new List<QiDataResultsModel.Models.PtxPacketField>() { };

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Selector = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Selector.FieldName = "Selector";
            element_PrxPktData_Selector.FieldDisplayString = "Selector (B0-b7:4)";
            element_PrxPktData_Selector.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            // The ECAP selector is preset to 1 in both DefaultValue and SelectedValue, where the
            // XID selector uses 0. Both builders share the "0x8F" in their packet label.
            element_PrxPktData_Selector.DefaultValue = "1";
            element_PrxPktData_Selector.Units = "hex";
            element_PrxPktData_Selector.MinValue = "0";
            element_PrxPktData_Selector.MaxValue = "0F";
            element_PrxPktData_Selector.Multipliers = "";
            element_PrxPktData_Selector.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Selector.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B7_4_Selector;
            element_PrxPktData_Selector.ElementId = 0;
            element_PrxPktData_Selector.SelectedValue = "1";
            element_PrxPktData_Selector.PacketName = "ECAP (0x8F)";
            element_PrxPktData_Selector.FieldLength = 12;
            element_PrxPktData_Selector.editable = false;
            element_PrxPktData_Selector.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Selector);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B0_b3_0 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B0_b3_0.FieldName = "Reserved";
            element_PrxPktData_Reserved_B0_b3_0.FieldDisplayString = "Reserved (B0-b3:0)";
            element_PrxPktData_Reserved_B0_b3_0.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B0_b3_0.DefaultValue = "0";
            element_PrxPktData_Reserved_B0_b3_0.Units = "hex";
            element_PrxPktData_Reserved_B0_b3_0.MinValue = "0";
            element_PrxPktData_Reserved_B0_b3_0.MaxValue = "0F";
            element_PrxPktData_Reserved_B0_b3_0.Multipliers = "";
            element_PrxPktData_Reserved_B0_b3_0.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B0_b3_0.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_Reserved_B0_b3_0.ElementId = 0;
            element_PrxPktData_Reserved_B0_b3_0.SelectedValue = "0";
            element_PrxPktData_Reserved_B0_b3_0.PacketName = "ECAP (0x8F)";
            element_PrxPktData_Reserved_B0_b3_0.FieldLength = 12;
            element_PrxPktData_Reserved_B0_b3_0.editable = true;
            element_PrxPktData_Reserved_B0_b3_0.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B0_b3_0);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B1_0_7 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B1_0_7.FieldName = "Reserved";
            // A whole-byte reserved field covering B1, so the range is 0 to 0xFF.
            element_PrxPktData_Reserved_B1_0_7.FieldDisplayString = "Reserved (B1-b7:0)";
            element_PrxPktData_Reserved_B1_0_7.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B1_0_7.DefaultValue = "0";
            element_PrxPktData_Reserved_B1_0_7.Units = "hex";
            element_PrxPktData_Reserved_B1_0_7.MinValue = "0";
            element_PrxPktData_Reserved_B1_0_7.MaxValue = "FF";
            element_PrxPktData_Reserved_B1_0_7.Multipliers = "";
            element_PrxPktData_Reserved_B1_0_7.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B1_0_7.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_Reserved_B1_0_7.ElementId = 0;
            element_PrxPktData_Reserved_B1_0_7.SelectedValue = "0";
            element_PrxPktData_Reserved_B1_0_7.PacketName = "ECAP (0x8F)";
            element_PrxPktData_Reserved_B1_0_7.FieldLength = 12;
            element_PrxPktData_Reserved_B1_0_7.editable = true;
            element_PrxPktData_Reserved_B1_0_7.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B1_0_7);

            // Potential load power fills all of byte 2. Its SelectedValue "FA" is parsed as hex to
            // 250 before add_B2_potentialloadpower receives it.
            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_PotentialLoadPower = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_PotentialLoadPower.FieldName = "Potential Load Power";
            element_PrxPktData_PotentialLoadPower.FieldDisplayString = "Potential Load Power (B2-b7:0)";
            element_PrxPktData_PotentialLoadPower.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_PotentialLoadPower.DefaultValue = "0";
            element_PrxPktData_PotentialLoadPower.Units = "hex";
            element_PrxPktData_PotentialLoadPower.MinValue = "0";
            element_PrxPktData_PotentialLoadPower.MaxValue = "FF";
            element_PrxPktData_PotentialLoadPower.Multipliers = "";
            element_PrxPktData_PotentialLoadPower.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_PotentialLoadPower.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B2_PotentialLoadPower;
            element_PrxPktData_PotentialLoadPower.ElementId = 0;
            element_PrxPktData_PotentialLoadPower.SelectedValue = "FA";
            element_PrxPktData_PotentialLoadPower.PacketName = "ECAP (0x8F)";
            element_PrxPktData_PotentialLoadPower.FieldLength = 12;
            element_PrxPktData_PotentialLoadPower.editable = true;
            element_PrxPktData_PotentialLoadPower.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_PotentialLoadPower);

            // Despite the variable name, this entry is the reserved byte B3. It is tagged
            // ECAPFieldType.Reserved, and its display text "Reserved (B3-b7:0)" routes it to
            // add_B3_Reserved.
            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B3_NegotiableLoadPower = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B3_NegotiableLoadPower.FieldName = "Reserved";
            element_PrxPktData_B3_NegotiableLoadPower.FieldDisplayString = "Reserved (B3-b7:0)";
            element_PrxPktData_B3_NegotiableLoadPower.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B3_NegotiableLoadPower.DefaultValue = "0";
            element_PrxPktData_B3_NegotiableLoadPower.Units = "hex";
            element_PrxPktData_B3_NegotiableLoadPower.MinValue = "0";
            element_PrxPktData_B3_NegotiableLoadPower.MaxValue = "FF";
            element_PrxPktData_B3_NegotiableLoadPower.Multipliers = "";
            element_PrxPktData_B3_NegotiableLoadPower.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B3_NegotiableLoadPower.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_B3_NegotiableLoadPower.ElementId = 0;
            element_PrxPktData_B3_NegotiableLoadPower.SelectedValue = "0";
            element_PrxPktData_B3_NegotiableLoadPower.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B3_NegotiableLoadPower.FieldLength = 12;
            element_PrxPktData_B3_NegotiableLoadPower.editable = true;
            element_PrxPktData_B3_NegotiableLoadPower.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B3_NegotiableLoadPower);

            // This entry is the negotiable load power byte at B4, tagged B4_NegotiableloadPower.
            // It is preset like the potential load power field, with "FA" parsed as hex to 250.
            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B3_Reserved = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B3_Reserved.FieldName = "Negotiable Load Power";
            element_PrxPktData_B3_Reserved.FieldDisplayString = "Negotiable Load Power (B4-b7:0)";
            element_PrxPktData_B3_Reserved.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B3_Reserved.DefaultValue = "0";
            element_PrxPktData_B3_Reserved.Units = "hex";
            element_PrxPktData_B3_Reserved.MinValue = "0";
            element_PrxPktData_B3_Reserved.MaxValue = "FF";
            element_PrxPktData_B3_Reserved.Multipliers = "";
            element_PrxPktData_B3_Reserved.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B3_Reserved.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B4_NegotiableloadPower;
            element_PrxPktData_B3_Reserved.ElementId = 0;
            element_PrxPktData_B3_Reserved.SelectedValue = "FA";
            element_PrxPktData_B3_Reserved.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B3_Reserved.FieldLength = 12;
            element_PrxPktData_B3_Reserved.editable = true;
            element_PrxPktData_B3_Reserved.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B3_Reserved);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B5_Reserved = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B5_Reserved.FieldName = "Reserved";
            // Covers the upper nibble of B5. The lower nibble b3:0 belongs to the power limit
            // reason field that follows.
            element_PrxPktData_B5_Reserved.FieldDisplayString = "Reserved (B5-b7:4)";
            element_PrxPktData_B5_Reserved.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B5_Reserved.DefaultValue = "0";
            element_PrxPktData_B5_Reserved.Units = "hex";
            element_PrxPktData_B5_Reserved.MinValue = "0";
            element_PrxPktData_B5_Reserved.MaxValue = "0F";
            element_PrxPktData_B5_Reserved.Multipliers = "";
            element_PrxPktData_B5_Reserved.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B5_Reserved.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_B5_Reserved.ElementId = 0;
            element_PrxPktData_B5_Reserved.SelectedValue = "0";
            element_PrxPktData_B5_Reserved.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B5_Reserved.FieldLength = 12;
            element_PrxPktData_B5_Reserved.editable = true;
            element_PrxPktData_B5_Reserved.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B5_Reserved);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B5_PowerLimitReason = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B5_PowerLimitReason.FieldName = "Power Limit Reason";
            // Four bits b3..b0 give a 0 to 0xF range. The field is routed by its
            // B5_3_0_PowerLimitReason tag, not by its display text.
            element_PrxPktData_B5_PowerLimitReason.FieldDisplayString = "Power Limit Reason (B5-b3:0)";
            element_PrxPktData_B5_PowerLimitReason.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B5_PowerLimitReason.DefaultValue = "0";
            element_PrxPktData_B5_PowerLimitReason.Units = "hex";
            element_PrxPktData_B5_PowerLimitReason.MinValue = "0";
            element_PrxPktData_B5_PowerLimitReason.MaxValue = "F";
            element_PrxPktData_B5_PowerLimitReason.Multipliers = "";
            element_PrxPktData_B5_PowerLimitReason.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B5_PowerLimitReason.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B5_3_0_PowerLimitReason;
            element_PrxPktData_B5_PowerLimitReason.ElementId = 0;
            element_PrxPktData_B5_PowerLimitReason.SelectedValue = "0";
            element_PrxPktData_B5_PowerLimitReason.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B5_PowerLimitReason.FieldLength = 12;
            element_PrxPktData_B5_PowerLimitReason.editable = true;
            element_PrxPktData_B5_PowerLimitReason.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B5_PowerLimitReason);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B6_reserved_7_6 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B6_reserved_7_6.FieldName = "Reserved";
            // The top two bits of B6 give a 0 to 3 range. Together with buffer size (b5:3) and
            // concurrent streams (b2:0) below, they fill the whole byte.
            element_PrxPktData_B6_reserved_7_6.FieldDisplayString = "Reserved (B6-b7:6)";
            element_PrxPktData_B6_reserved_7_6.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B6_reserved_7_6.DefaultValue = "0";
            element_PrxPktData_B6_reserved_7_6.Units = "hex";
            element_PrxPktData_B6_reserved_7_6.MinValue = "0";
            element_PrxPktData_B6_reserved_7_6.MaxValue = "3";
            element_PrxPktData_B6_reserved_7_6.Multipliers = "";
            element_PrxPktData_B6_reserved_7_6.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B6_reserved_7_6.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_B6_reserved_7_6.ElementId = 0;
            element_PrxPktData_B6_reserved_7_6.SelectedValue = "0";
            element_PrxPktData_B6_reserved_7_6.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B6_reserved_7_6.FieldLength = 12;
            element_PrxPktData_B6_reserved_7_6.editable = true;
            element_PrxPktData_B6_reserved_7_6.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B6_reserved_7_6);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B6_bufferSize = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B6_bufferSize.FieldName = "Buffer Size";
            // Three bits b5..b3 give a maximum of 7. The value is passed unshifted to
            // add_B6_3_5_Buffer_size, which places it at its bit position.
            element_PrxPktData_B6_bufferSize.FieldDisplayString = "Buffer Size (B6-b5:3)";
            element_PrxPktData_B6_bufferSize.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B6_bufferSize.DefaultValue = "0";
            element_PrxPktData_B6_bufferSize.Units = "hex";
            element_PrxPktData_B6_bufferSize.MinValue = "0";
            element_PrxPktData_B6_bufferSize.MaxValue = "7";
            element_PrxPktData_B6_bufferSize.Multipliers = "";
            element_PrxPktData_B6_bufferSize.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B6_bufferSize.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B6_3_5_Buffer_size;
            element_PrxPktData_B6_bufferSize.ElementId = 0;
            element_PrxPktData_B6_bufferSize.SelectedValue = "01"; // 0bxxx001xx
            element_PrxPktData_B6_bufferSize.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B6_bufferSize.FieldLength = 12;
            element_PrxPktData_B6_bufferSize.editable = true;
            element_PrxPktData_B6_bufferSize.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B6_bufferSize);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B6_concurrentDataStreams = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B6_concurrentDataStreams.FieldName = "Concurrent Data Streams";
            // Three bits b2..b0 give a 0 to 7 range.
            element_PrxPktData_B6_concurrentDataStreams.FieldDisplayString = "Concurrent Data Streams (B6-b2:0)";
            element_PrxPktData_B6_concurrentDataStreams.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B6_concurrentDataStreams.DefaultValue = "0";
            element_PrxPktData_B6_concurrentDataStreams.Units = "hex";
            element_PrxPktData_B6_concurrentDataStreams.MinValue = "0";
            element_PrxPktData_B6_concurrentDataStreams.MaxValue = "7";
            element_PrxPktData_B6_concurrentDataStreams.Multipliers = "";
            element_PrxPktData_B6_concurrentDataStreams.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B6_concurrentDataStreams.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B6_0_2_ConcurrentDataStreams;
            element_PrxPktData_B6_concurrentDataStreams.ElementId = 0;
            // The leading zero is harmless: "01" parses as hex to 1.
            element_PrxPktData_B6_concurrentDataStreams.SelectedValue = "01";
            element_PrxPktData_B6_concurrentDataStreams.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B6_concurrentDataStreams.FieldLength = 12;
            element_PrxPktData_B6_concurrentDataStreams.editable = true;
            element_PrxPktData_B6_concurrentDataStreams.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B6_concurrentDataStreams);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B7_B8_Reserved = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B7_B8_Reserved.FieldName = "Reserved";
            // Two whole reserved bytes, or 16 bits, give the 0xFFFF maximum.
            element_PrxPktData_B7_B8_Reserved.FieldDisplayString = "Reserved (B7-B8)";
            element_PrxPktData_B7_B8_Reserved.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B7_B8_Reserved.DefaultValue = "0";
            element_PrxPktData_B7_B8_Reserved.Units = "hex";
            element_PrxPktData_B7_B8_Reserved.MinValue = "0";
            element_PrxPktData_B7_B8_Reserved.MaxValue = "FFFF";
            element_PrxPktData_B7_B8_Reserved.Multipliers = "";
            element_PrxPktData_B7_B8_Reserved.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B7_B8_Reserved.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_B7_B8_Reserved.ElementId = 0;
            element_PrxPktData_B7_B8_Reserved.SelectedValue = "0";
            element_PrxPktData_B7_B8_Reserved.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B7_B8_Reserved.FieldLength = 12;
            element_PrxPktData_B7_B8_Reserved.editable = true;
            element_PrxPktData_B7_B8_Reserved.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B7_B8_Reserved);
            return PacketFieldsList;
        }
        /// <summary>
        /// Returns the eight XID fields in wire order, each with FieldLength 6. Byte 0 is split
        /// into a 4-bit selector, 2 reserved bits, an APP bit and a UID bit, 8 bits in all. Its
        /// reserved display strings match the four Contains tests in GetXIDPayloadData.
        /// </summary>
        public List<QiDataResultsModel.Models.PtxPacketField> UpdatePtxPayloadData_XID(string refPrxPacketName)
        {
            List<QiDataResultsModel.Models.PtxPacketField> PacketFieldsList = new List<QiDataResultsModel.Models.PtxPacketField>() { };

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Selector = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Selector.FieldName = "Selector";
            element_PrxPktData_Selector.FieldDisplayString = "Selector (B0-b7:4)";
            element_PrxPktData_Selector.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Selector.DefaultValue = "0";
            element_PrxPktData_Selector.Units = "hex";
            element_PrxPktData_Selector.MinValue = "0";
            element_PrxPktData_Selector.MaxValue = "0F";
            element_PrxPktData_Selector.Multipliers = "";
            element_PrxPktData_Selector.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Selector.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.B0_7_4_Selector;
            element_PrxPktData_Selector.ElementId = 0;
            element_PrxPktData_Selector.SelectedValue = "0";
            element_PrxPktData_Selector.PacketName = "XID (0x8F)";
            element_PrxPktData_Selector.FieldLength = 6;
            element_PrxPktData_Selector.editable = false;//Not Editable
            element_PrxPktData_Selector.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Selector);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B0_b3_2 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B0_b3_2.FieldName = "Reserved";
            // Bits b3..b2 are two bits, so the maximum is 3. The display text "Reserved (B0-b3:2)"
            // routes this entry to add_B0_b2_3_Reserved.
            element_PrxPktData_Reserved_B0_b3_2.FieldDisplayString = "Reserved (B0-b3:2)";
            element_PrxPktData_Reserved_B0_b3_2.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B0_b3_2.DefaultValue = "0";
            element_PrxPktData_Reserved_B0_b3_2.Units = "hex";
            element_PrxPktData_Reserved_B0_b3_2.MinValue = "0";
            element_PrxPktData_Reserved_B0_b3_2.MaxValue = "3";
            element_PrxPktData_Reserved_B0_b3_2.Multipliers = "";
            element_PrxPktData_Reserved_B0_b3_2.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B0_b3_2.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.Reserved;
            element_PrxPktData_Reserved_B0_b3_2.ElementId = 0;
            element_PrxPktData_Reserved_B0_b3_2.SelectedValue = "0";
            element_PrxPktData_Reserved_B0_b3_2.PacketName = "XID (0x8F)";
            element_PrxPktData_Reserved_B0_b3_2.FieldLength = 6;
            element_PrxPktData_Reserved_B0_b3_2.editable = true;//Editable
            element_PrxPktData_Reserved_B0_b3_2.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B0_b3_2);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_APP_b0_b2 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_APP_b0_b2.FieldName = "APP";
            // APP is the single bit b1 of byte 0, routed by its B0_1_APP tag.
            element_PrxPktData_APP_b0_b2.FieldDisplayString = "APP (B0-b1:1)";
            element_PrxPktData_APP_b0_b2.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_APP_b0_b2.DefaultValue = "0";
            element_PrxPktData_APP_b0_b2.Units = "hex";
            element_PrxPktData_APP_b0_b2.MinValue = "0";
            element_PrxPktData_APP_b0_b2.MaxValue = "1";
            element_PrxPktData_APP_b0_b2.Multipliers = "";
            element_PrxPktData_APP_b0_b2.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_APP_b0_b2.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.B0_1_APP;
            element_PrxPktData_APP_b0_b2.ElementId = 0;
            element_PrxPktData_APP_b0_b2.SelectedValue = "0";
            element_PrxPktData_APP_b0_b2.PacketName = "XID (0x8F)";
            element_PrxPktData_APP_b0_b2.FieldLength = 6;
            element_PrxPktData_APP_b0_b2.editable = true;
            element_PrxPktData_APP_b0_b2.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_APP_b0_b2);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_UID_b0_b0 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_UID_b0_b0.FieldName = "UID";
            // UID is the lowest bit of byte 0, routed by its B0_0_UID tag to add_B0_b0_UID.
            element_PrxPktData_UID_b0_b0.FieldDisplayString = "UID (B0-b0:0)";
            element_PrxPktData_UID_b0_b0.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_UID_b0_b0.DefaultValue = "0";
            element_PrxPktData_UID_b0_b0.Units = "hex";
            element_PrxPktData_UID_b0_b0.MinValue = "0";
            element_PrxPktData_UID_b0_b0.MaxValue = "1";
            element_PrxPktData_UID_b0_b0.Multipliers = "";
            element_PrxPktData_UID_b0_b0.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_UID_b0_b0.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.B0_0_UID;
            element_PrxPktData_UID_b0_b0.ElementId = 0;
            element_PrxPktData_UID_b0_b0.SelectedValue = "0";
            element_PrxPktData_UID_b0_b0.PacketName = "XID (0x8F)";
            element_PrxPktData_UID_b0_b0.FieldLength = 6;
            element_PrxPktData_UID_b0_b0.editable = true;
            element_PrxPktData_UID_b0_b0.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_UID_b0_b0);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B1_B3 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B1_B3.FieldName = "Reserved";
            // This is the same three-byte reserved block as in the other XID builder; its text
            // routes it to add_B1_3_Reserved.
            element_PrxPktData_Reserved_B1_B3.FieldDisplayString = "Reserved (B1-B3)";
            element_PrxPktData_Reserved_B1_B3.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B1_B3.DefaultValue = "0";
            element_PrxPktData_Reserved_B1_B3.Units = "hex";
            element_PrxPktData_Reserved_B1_B3.MinValue = "0";
            element_PrxPktData_Reserved_B1_B3.MaxValue = "FFFFFF";
            element_PrxPktData_Reserved_B1_B3.Multipliers = "";
            element_PrxPktData_Reserved_B1_B3.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B1_B3.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.Reserved;
            element_PrxPktData_Reserved_B1_B3.ElementId = 0;
            element_PrxPktData_Reserved_B1_B3.SelectedValue = "0";
            element_PrxPktData_Reserved_B1_B3.PacketName = "XID (0x8F)";
            element_PrxPktData_Reserved_B1_B3.FieldLength = 6;
            element_PrxPktData_Reserved_B1_B3.editable = true;
            element_PrxPktData_Reserved_B1_B3.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B1_B3);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B4_b7_7 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B4_b7_7.FieldName = "Reserved";
            element_PrxPktData_Reserved_B4_b7_7.FieldDisplayString = "Reserved (B4-b7:7)";
            element_PrxPktData_Reserved_B4_b7_7.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B4_b7_7.DefaultValue = "0";
            element_PrxPktData_Reserved_B4_b7_7.Units = "hex";
            element_PrxPktData_Reserved_B4_b7_7.MinValue = "0";
            element_PrxPktData_Reserved_B4_b7_7.MaxValue = "1";
            element_PrxPktData_Reserved_B4_b7_7.Multipliers = "";
            element_PrxPktData_Reserved_B4_b7_7.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B4_b7_7.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.Reserved;
            element_PrxPktData_Reserved_B4_b7_7.ElementId = 0;
            element_PrxPktData_Reserved_B4_b7_7.SelectedValue = "0";
            element_PrxPktData_Reserved_B4_b7_7.PacketName = "XID (0x8F)";
            element_PrxPktData_Reserved_B4_b7_7.FieldLength = 6;
            element_PrxPktData_Reserved_B4_b7_7.editable = true;
            element_PrxPktData_Reserved_B4_b7_7.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B4_b7_7);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Device_Identifier = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Device_Identifier.FieldName = "Device Identifier";
            // Same 20-bit layout and the same "7FFF8" preset as the other XID builder: 7 bits of
            // B4, all 8 of B5 and 5 bits of B6.
            element_PrxPktData_Device_Identifier.FieldDisplayString = "Device Identifier (B4-b6:0 B6-b7:3)";
            element_PrxPktData_Device_Identifier.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Device_Identifier.DefaultValue = "0";
            element_PrxPktData_Device_Identifier.Units = "hex";
            element_PrxPktData_Device_Identifier.MinValue = "0";
            element_PrxPktData_Device_Identifier.MaxValue = "FFFFF";
            element_PrxPktData_Device_Identifier.Multipliers = "";
            element_PrxPktData_Device_Identifier.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Device_Identifier.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.B4_5_6_Device_Identifier;
            element_PrxPktData_Device_Identifier.ElementId = 0;
            element_PrxPktData_Device_Identifier.SelectedValue = "7FFF8";
            element_PrxPktData_Device_Identifier.PacketName = "XID (0x8F)";
            element_PrxPktData_Device_Identifier.FieldLength = 6;
            element_PrxPktData_Device_Identifier.editable = true;
            element_PrxPktData_Device_Identifier.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Device_Identifier);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B6_b2_0_B8_b7_0 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.FieldName = "Reserved";
            // Three bits of B6 plus all of B7 and B8 make 3 + 8 + 8 = 19 bits, which gives the
            // 0x7FFFF maximum. GetXIDPayloadData sends this entry to add_B6_8_Mfg_Rsvd.
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.FieldDisplayString = "Reserved (B6-b2:0 B8-b7:0)";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.DefaultValue = "0";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.Units = "hex";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.MinValue = "0";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.MaxValue = "7FFFF";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.Multipliers = "";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.FieldEnumName = (int)QiDataResultsModel.Models.XIDFieldType.Reserved;
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.ElementId = 0;
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.SelectedValue = "0";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.PacketName = "XID (0x8F)";
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.FieldLength = 6;
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.editable = true;
            element_PrxPktData_Reserved_B6_b2_0_B8_b7_0.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B6_b2_0_B8_b7_0);
            return PacketFieldsList;
        }
        /// <summary>
        /// Returns the fifteen ECAP fields used with FieldLength 15. Compared with
        /// UpdatePtxPayloadData_ECAP_201, byte 5 adds a CAL bit and byte 6 adds an SRC bit. Its
        /// reserved strings ("B5-b7:7", "B5-b5:4", "B6-b6:6") are the ones tested in
        /// GetECAP25WPayloadData and GetECAP50WPayloadData, and those two methods also have
        /// branches for the Cal and SRC tags.
        /// </summary>
        public List<QiDataResultsModel.Models.PtxPacketField> UpdatePtxPayloadData_ECAP(string refPrxPacketName)
        {
            List<QiDataResultsModel.Models.PtxPacketField> PacketFieldsList = new List<QiDataResultsModel.Models.PtxPacketField>() { };

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Selector = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Selector.FieldName = "Selector";
            element_PrxPktData_Selector.FieldDisplayString = "Selector (B0-b7:4)";
            element_PrxPktData_Selector.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Selector.DefaultValue = "1";
            element_PrxPktData_Selector.Units = "hex";
            element_PrxPktData_Selector.MinValue = "0";
            element_PrxPktData_Selector.MaxValue = "0F";
            element_PrxPktData_Selector.Multipliers = "";
            element_PrxPktData_Selector.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Selector.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B7_4_Selector;
            element_PrxPktData_Selector.ElementId = 0;
            element_PrxPktData_Selector.SelectedValue = "1";
            element_PrxPktData_Selector.PacketName = "ECAP (0x8F)";
            // Every field of this variant carries FieldLength 15, where the ten-field variant
            // above uses 12.
            element_PrxPktData_Selector.FieldLength = 15;
            element_PrxPktData_Selector.editable = false;
            element_PrxPktData_Selector.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Selector);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B0_b3_0 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B0_b3_0.FieldName = "Reserved";
            element_PrxPktData_Reserved_B0_b3_0.FieldDisplayString = "Reserved (B0-b3:0)";
            element_PrxPktData_Reserved_B0_b3_0.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B0_b3_0.DefaultValue = "0";
            element_PrxPktData_Reserved_B0_b3_0.Units = "hex";
            element_PrxPktData_Reserved_B0_b3_0.MinValue = "0";
            element_PrxPktData_Reserved_B0_b3_0.MaxValue = "0F";
            element_PrxPktData_Reserved_B0_b3_0.Multipliers = "";
            element_PrxPktData_Reserved_B0_b3_0.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B0_b3_0.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_Reserved_B0_b3_0.ElementId = 0;
            element_PrxPktData_Reserved_B0_b3_0.SelectedValue = "0";
            element_PrxPktData_Reserved_B0_b3_0.PacketName = "ECAP (0x8F)";
            element_PrxPktData_Reserved_B0_b3_0.FieldLength = 15;
            element_PrxPktData_Reserved_B0_b3_0.editable = true;
            element_PrxPktData_Reserved_B0_b3_0.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B0_b3_0);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B1_0_7 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B1_0_7.FieldName = "Reserved";
            element_PrxPktData_Reserved_B1_0_7.FieldDisplayString = "Reserved (B1-b7:0)";
            element_PrxPktData_Reserved_B1_0_7.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B1_0_7.DefaultValue = "0";
            element_PrxPktData_Reserved_B1_0_7.Units = "hex";
            element_PrxPktData_Reserved_B1_0_7.MinValue = "0";
            element_PrxPktData_Reserved_B1_0_7.MaxValue = "FF";
            element_PrxPktData_Reserved_B1_0_7.Multipliers = "";
            element_PrxPktData_Reserved_B1_0_7.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B1_0_7.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_Reserved_B1_0_7.ElementId = 0;
            element_PrxPktData_Reserved_B1_0_7.SelectedValue = "0";
            element_PrxPktData_Reserved_B1_0_7.PacketName = "ECAP (0x8F)";
            element_PrxPktData_Reserved_B1_0_7.FieldLength = 15;
            element_PrxPktData_Reserved_B1_0_7.editable = true;
            element_PrxPktData_Reserved_B1_0_7.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B1_0_7);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_PotentialLoadPower = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_PotentialLoadPower.FieldName = "Potential Load Power";
            element_PrxPktData_PotentialLoadPower.FieldDisplayString = "Potential Load Power (B2-b7:0)";
            element_PrxPktData_PotentialLoadPower.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_PotentialLoadPower.DefaultValue = "0";
            element_PrxPktData_PotentialLoadPower.Units = "hex";
            element_PrxPktData_PotentialLoadPower.MinValue = "0";
            element_PrxPktData_PotentialLoadPower.MaxValue = "FF";
            element_PrxPktData_PotentialLoadPower.Multipliers = "";
            element_PrxPktData_PotentialLoadPower.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_PotentialLoadPower.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B2_PotentialLoadPower;
            element_PrxPktData_PotentialLoadPower.ElementId = 0;
            element_PrxPktData_PotentialLoadPower.SelectedValue = "FA";
            element_PrxPktData_PotentialLoadPower.PacketName = "ECAP (0x8F)";
            element_PrxPktData_PotentialLoadPower.FieldLength = 15;
            element_PrxPktData_PotentialLoadPower.editable = true;
            element_PrxPktData_PotentialLoadPower.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_PotentialLoadPower);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B3_NegotiableLoadPower = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B3_NegotiableLoadPower.FieldName = "Reserved";
            // As in the ten-field builder, this entry is reserved byte B3 whatever its variable
            // name says, and its text picks the B3 reserved setter.
            element_PrxPktData_B3_NegotiableLoadPower.FieldDisplayString = "Reserved (B3-b7:0)";
            element_PrxPktData_B3_NegotiableLoadPower.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B3_NegotiableLoadPower.DefaultValue = "0";
            element_PrxPktData_B3_NegotiableLoadPower.Units = "hex";
            element_PrxPktData_B3_NegotiableLoadPower.MinValue = "0";
            element_PrxPktData_B3_NegotiableLoadPower.MaxValue = "FF";
            element_PrxPktData_B3_NegotiableLoadPower.Multipliers = "";
            element_PrxPktData_B3_NegotiableLoadPower.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B3_NegotiableLoadPower.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_B3_NegotiableLoadPower.ElementId = 0;
            element_PrxPktData_B3_NegotiableLoadPower.SelectedValue = "0";
            element_PrxPktData_B3_NegotiableLoadPower.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B3_NegotiableLoadPower.FieldLength = 15;
            element_PrxPktData_B3_NegotiableLoadPower.editable = true;
            element_PrxPktData_B3_NegotiableLoadPower.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B3_NegotiableLoadPower);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B3_Reserved = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B3_Reserved.FieldName = "Negotiable Load Power";
            // This entry carries the negotiable load power at B4, preset to hex "FA" (250).
            element_PrxPktData_B3_Reserved.FieldDisplayString = "Negotiable Load Power (B4-b7:0)";
            element_PrxPktData_B3_Reserved.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B3_Reserved.DefaultValue = "0";
            element_PrxPktData_B3_Reserved.Units = "hex";
            element_PrxPktData_B3_Reserved.MinValue = "0";
            element_PrxPktData_B3_Reserved.MaxValue = "FF";
            element_PrxPktData_B3_Reserved.Multipliers = "";
            element_PrxPktData_B3_Reserved.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B3_Reserved.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B4_NegotiableloadPower;
            element_PrxPktData_B3_Reserved.ElementId = 0;
            element_PrxPktData_B3_Reserved.SelectedValue = "FA";
            element_PrxPktData_B3_Reserved.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B3_Reserved.FieldLength = 15;
            element_PrxPktData_B3_Reserved.editable = true;
            element_PrxPktData_B3_Reserved.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B3_Reserved);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B5_reserved_7 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B5_reserved_7.FieldName = "Reserved";
            // Only bit 7 of B5 is reserved here, because bit 6 is now the CAL flag.
            element_PrxPktData_B5_reserved_7.FieldDisplayString = "Reserved (B5-b7:7)";
            element_PrxPktData_B5_reserved_7.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B5_reserved_7.DefaultValue = "0";
            element_PrxPktData_B5_reserved_7.Units = "hex";
            element_PrxPktData_B5_reserved_7.MinValue = "0";
            element_PrxPktData_B5_reserved_7.MaxValue = "1";
            element_PrxPktData_B5_reserved_7.Multipliers = "";
            element_PrxPktData_B5_reserved_7.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B5_reserved_7.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_B5_reserved_7.ElementId = 0;
            element_PrxPktData_B5_reserved_7.SelectedValue = "0";
            element_PrxPktData_B5_reserved_7.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B5_reserved_7.FieldLength = 15;
            element_PrxPktData_B5_reserved_7.editable = true;
            element_PrxPktData_B5_reserved_7.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B5_reserved_7);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B5_CAL = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B5_CAL.FieldName = "CAL";
            // CAL is one bit, b6 of byte 5. The payload methods route it by the ECAPFieldType.Cal
            // tag to add_B5_b6_CAL, never by its display text.
            element_PrxPktData_B5_CAL.FieldDisplayString = "CAL (B5-b6:6)";
            element_PrxPktData_B5_CAL.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B5_CAL.DefaultValue = "0";
            element_PrxPktData_B5_CAL.Units = "hex";
            element_PrxPktData_B5_CAL.MinValue = "0";
            element_PrxPktData_B5_CAL.MaxValue = "1";
            element_PrxPktData_B5_CAL.Multipliers = "";
            element_PrxPktData_B5_CAL.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B5_CAL.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Cal;
            element_PrxPktData_B5_CAL.ElementId = 0;
            element_PrxPktData_B5_CAL.SelectedValue = "0";
            element_PrxPktData_B5_CAL.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B5_CAL.FieldLength = 15;
            element_PrxPktData_B5_CAL.editable = true;
            element_PrxPktData_B5_CAL.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B5_CAL);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B5_reserved = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B5_reserved.FieldName = "Reserved";
            // Bits b5..b4 of B5 give a 0 to 3 range. Together with b7, CAL at b6 and the reason
            // nibble, they fill all eight bits of the byte.
            element_PrxPktData_B5_reserved.FieldDisplayString = "Reserved (B5-b5:4)";
            element_PrxPktData_B5_reserved.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B5_reserved.DefaultValue = "0";
            element_PrxPktData_B5_reserved.Units = "hex";
            element_PrxPktData_B5_reserved.MinValue = "0";
            element_PrxPktData_B5_reserved.MaxValue = "3";
            element_PrxPktData_B5_reserved.Multipliers = "";
            element_PrxPktData_B5_reserved.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B5_reserved.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_B5_reserved.ElementId = 0;
            element_PrxPktData_B5_reserved.SelectedValue = "0";
            element_PrxPktData_B5_reserved.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B5_reserved.FieldLength = 15;
            element_PrxPktData_B5_reserved.editable = true;
            element_PrxPktData_B5_reserved.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B5_reserved);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B5_PowerLimitReason = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B5_PowerLimitReason.FieldName = "Power Limit Reason";
            // The power limit reason keeps the low nibble of B5 in both ECAP variants.
            element_PrxPktData_B5_PowerLimitReason.FieldDisplayString = "Power Limit Reason (B5-b3:0)";
            element_PrxPktData_B5_PowerLimitReason.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B5_PowerLimitReason.DefaultValue = "0";
            element_PrxPktData_B5_PowerLimitReason.Units = "hex";
            element_PrxPktData_B5_PowerLimitReason.MinValue = "0";
            element_PrxPktData_B5_PowerLimitReason.MaxValue = "F";
            element_PrxPktData_B5_PowerLimitReason.Multipliers = "";
            element_PrxPktData_B5_PowerLimitReason.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B5_PowerLimitReason.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B5_3_0_PowerLimitReason;
            element_PrxPktData_B5_PowerLimitReason.ElementId = 0;
            element_PrxPktData_B5_PowerLimitReason.SelectedValue = "0";
            element_PrxPktData_B5_PowerLimitReason.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B5_PowerLimitReason.FieldLength = 15;
            element_PrxPktData_B5_PowerLimitReason.editable = true;
            element_PrxPktData_B5_PowerLimitReason.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B5_PowerLimitReason);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B6_SRC = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B6_SRC.FieldName = "SRC";
            // SRC is the top bit of B6, routed by the ECAPFieldType.SRC tag to add_B6_7_SRC.
            element_PrxPktData_B6_SRC.FieldDisplayString = "SRC (B6-b7:7)";
            element_PrxPktData_B6_SRC.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B6_SRC.DefaultValue = "0";
            element_PrxPktData_B6_SRC.Units = "hex";
            element_PrxPktData_B6_SRC.MinValue = "0";
            element_PrxPktData_B6_SRC.MaxValue = "1";
            element_PrxPktData_B6_SRC.Multipliers = "";
            element_PrxPktData_B6_SRC.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B6_SRC.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.SRC;
            element_PrxPktData_B6_SRC.ElementId = 0;
            element_PrxPktData_B6_SRC.SelectedValue = "0";
            element_PrxPktData_B6_SRC.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B6_SRC.FieldLength = 15;
            element_PrxPktData_B6_SRC.editable = true;
            element_PrxPktData_B6_SRC.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B6_SRC);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B6_reserved_6 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B6_reserved_6.FieldName = "Reserved";
            // With SRC taking bit 7, only bit 6 of B6 is reserved. This replaces the two-bit
            // reserved field of the ten-field variant.
            element_PrxPktData_B6_reserved_6.FieldDisplayString = "Reserved (B6-b6:6)";
            element_PrxPktData_B6_reserved_6.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B6_reserved_6.DefaultValue = "0";
            element_PrxPktData_B6_reserved_6.Units = "hex";
            element_PrxPktData_B6_reserved_6.MinValue = "0";
            element_PrxPktData_B6_reserved_6.MaxValue = "1";
            element_PrxPktData_B6_reserved_6.Multipliers = "";
            element_PrxPktData_B6_reserved_6.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B6_reserved_6.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_B6_reserved_6.ElementId = 0;
            element_PrxPktData_B6_reserved_6.SelectedValue = "0";
            element_PrxPktData_B6_reserved_6.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B6_reserved_6.FieldLength = 15;
            element_PrxPktData_B6_reserved_6.editable = true;
            element_PrxPktData_B6_reserved_6.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B6_reserved_6);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B6_bufferSize = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B6_bufferSize.FieldName = "Buffer Size";
            // Same three-bit slot as the other variant, but preset to 3 instead of 1, as the
            // trailing bit pattern notes.
            element_PrxPktData_B6_bufferSize.FieldDisplayString = "Buffer Size (B6-b5:3)";
            element_PrxPktData_B6_bufferSize.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B6_bufferSize.DefaultValue = "0";
            element_PrxPktData_B6_bufferSize.Units = "hex";
            element_PrxPktData_B6_bufferSize.MinValue = "0";
            element_PrxPktData_B6_bufferSize.MaxValue = "7";
            element_PrxPktData_B6_bufferSize.Multipliers = "";
            element_PrxPktData_B6_bufferSize.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B6_bufferSize.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B6_3_5_Buffer_size;
            element_PrxPktData_B6_bufferSize.ElementId = 0;
            element_PrxPktData_B6_bufferSize.SelectedValue = "3";// 0bxxx011xx
            element_PrxPktData_B6_bufferSize.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B6_bufferSize.FieldLength = 15;
            element_PrxPktData_B6_bufferSize.editable = true;
            element_PrxPktData_B6_bufferSize.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B6_bufferSize);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B6_concurrentDataStreams = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B6_concurrentDataStreams.FieldName = "Concurrent Data Streams";
            element_PrxPktData_B6_concurrentDataStreams.FieldDisplayString = "Concurrent Data Streams (B6-b2:0)";
            element_PrxPktData_B6_concurrentDataStreams.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B6_concurrentDataStreams.DefaultValue = "0";
            element_PrxPktData_B6_concurrentDataStreams.Units = "hex";
            element_PrxPktData_B6_concurrentDataStreams.MinValue = "0";
            element_PrxPktData_B6_concurrentDataStreams.MaxValue = "7";
            element_PrxPktData_B6_concurrentDataStreams.Multipliers = "";
            element_PrxPktData_B6_concurrentDataStreams.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B6_concurrentDataStreams.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.B6_0_2_ConcurrentDataStreams;
            element_PrxPktData_B6_concurrentDataStreams.ElementId = 0;
            // Preset to 1 stream; the range stays 0 to 7 because the field is three bits wide.
            element_PrxPktData_B6_concurrentDataStreams.SelectedValue = "1";
            element_PrxPktData_B6_concurrentDataStreams.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B6_concurrentDataStreams.FieldLength = 15;
            element_PrxPktData_B6_concurrentDataStreams.editable = true;
            element_PrxPktData_B6_concurrentDataStreams.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B6_concurrentDataStreams);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B7_B8_Reserved = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B7_B8_Reserved.FieldName = "Reserved";
            // Same closing 16-bit reserved block as in the ten-field ECAP, matched by the text
            // "Reserved (B7-B8)".
            element_PrxPktData_B7_B8_Reserved.FieldDisplayString = "Reserved (B7-B8)";
            element_PrxPktData_B7_B8_Reserved.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_B7_B8_Reserved.DefaultValue = "0";
            element_PrxPktData_B7_B8_Reserved.Units = "hex";
            element_PrxPktData_B7_B8_Reserved.MinValue = "0";
            element_PrxPktData_B7_B8_Reserved.MaxValue = "FFFF";
            element_PrxPktData_B7_B8_Reserved.Multipliers = "";
            element_PrxPktData_B7_B8_Reserved.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_B7_B8_Reserved.FieldEnumName = (int)QiDataResultsModel.Models.ECAPFieldType.Reserved;
            element_PrxPktData_B7_B8_Reserved.ElementId = 0;
            element_PrxPktData_B7_B8_Reserved.SelectedValue = "0";
            element_PrxPktData_B7_B8_Reserved.PacketName = "ECAP (0x8F)";
            element_PrxPktData_B7_B8_Reserved.FieldLength = 15;
            element_PrxPktData_B7_B8_Reserved.editable = true;
            element_PrxPktData_B7_B8_Reserved.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B7_B8_Reserved);
            return PacketFieldsList;
        }
        #endregion

        #region PLAP
        /// <summary>
        /// Returns the three PLAP fields, each with FieldLength 3. Unlike the other builders, it
        /// reads a live value from the runtime data manager, so the list reflects that value at the
        /// moment of the call only.
        /// </summary>
        public List<QiDataResultsModel.Models.PtxPacketField> UpdatePtxPayloadData_PLAP(string refPrxPacketName)
        {
            List<QiDataResultsModel.Models.PtxPacketField> PacketFieldsList = new List<QiDataResultsModel.Models.PtxPacketField>() { };
            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_PLAP_Reserved = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_PLAP_Reserved.FieldName = "Reserved";
            // A whole reserved byte at B0, matched by GetPLAPayloadData through the text "Reserved
            // (B0-b7:0)".
            element_PrxPktData_PLAP_Reserved.FieldDisplayString = "Reserved (B0-b7:0)";
            element_PrxPktData_PLAP_Reserved.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_PLAP_Reserved.DefaultValue = "0";
            element_PrxPktData_PLAP_Reserved.Units = "hex";
            element_PrxPktData_PLAP_Reserved.MinValue = "0";
            element_PrxPktData_PLAP_Reserved.MaxValue = "FF";
            element_PrxPktData_PLAP_Reserved.Multipliers = "";
            element_PrxPktData_PLAP_Reserved.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_PLAP_Reserved.FieldEnumName = (int)QiDataResultsModel.Models.PLAPFieldType.Reserved;
            element_PrxPktData_PLAP_Reserved.ElementId = 0;
            element_PrxPktData_PLAP_Reserved.SelectedValue = "0";
            element_PrxPktData_PLAP_Reserved.PacketName = "PLAP (0x5F)";
            element_PrxPktData_PLAP_Reserved.FieldLength = 3;
            element_PrxPktData_PLAP_Reserved.editable = true;
            element_PrxPktData_PLAP_Reserved.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_PLAP_Reserved);
            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_gcoil_R = new QiDataResultsModel.Models.PtxPacketField();
            // Read once from the shared RTDataManager. The field below stores a string copy, so
            // later changes to the manager do not reach an already built list.
            var value = FWAppObj.FWHost.RTDataManager.MPLA_Coil_Params_tpt_PLAP;
            element_PrxPktData_gcoil_R.FieldName = "g_coil_R";
            element_PrxPktData_gcoil_R.FieldDisplayString = "g_coil_R (B1-B2)";
            element_PrxPktData_gcoil_R.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_gcoil_R.DefaultValue = "0";
            element_PrxPktData_gcoil_R.Units = "hex";
            element_PrxPktData_gcoil_R.MinValue = "0";
            // The coil value takes two bytes, B1 and B2, so its hex range is 0 to 0xFFFF.
            element_PrxPktData_gcoil_R.MaxValue = "FFFF";
            element_PrxPktData_gcoil_R.Multipliers = "";
            element_PrxPktData_gcoil_R.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_gcoil_R.FieldEnumName = (int)QiDataResultsModel.Models.PLAPFieldType.B1_B2_gcoilRX;
            element_PrxPktData_gcoil_R.ElementId = 0;
            // A stored -1 becomes "0". Any other value is written as uppercase hex without a
            // prefix: for example, 300 becomes "12C", which GetPLAPayloadData parses back to 300.
            element_PrxPktData_gcoil_R.SelectedValue = value == -1 ? "0" : value.ToString("X");
            element_PrxPktData_gcoil_R.PacketName = "PLAP (0x5F)";
            element_PrxPktData_gcoil_R.FieldLength = 3;
            element_PrxPktData_gcoil_R.editable = true;
            element_PrxPktData_gcoil_R.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_gcoil_R);
            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_PLAP_Res3_4 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_PLAP_Res3_4.FieldName = "Reserved";
            // The two reserved bytes B3 and B4 are routed through this exact text to
            // Add_B3_B4_Reserved.
            element_PrxPktData_PLAP_Res3_4.FieldDisplayString = "Reserved (B3-B4)";
            element_PrxPktData_PLAP_Res3_4.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_PLAP_Res3_4.DefaultValue = "0";
            element_PrxPktData_PLAP_Res3_4.Units = "hex";
            element_PrxPktData_PLAP_Res3_4.MinValue = "0";
            element_PrxPktData_PLAP_Res3_4.MaxValue = "FFFF";
            element_PrxPktData_PLAP_Res3_4.Multipliers = "";
            element_PrxPktData_PLAP_Res3_4.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_PLAP_Res3_4.FieldEnumName = (int)QiDataResultsModel.Models.PLAPFieldType.Reserved;
            element_PrxPktData_PLAP_Res3_4.ElementId = 0;
            element_PrxPktData_PLAP_Res3_4.SelectedValue = "0";
            element_PrxPktData_PLAP_Res3_4.PacketName = "PLAP (0x5F)";
            element_PrxPktData_PLAP_Res3_4.FieldLength = 3;
            element_PrxPktData_PLAP_Res3_4.editable = true;
            element_PrxPktData_PLAP_Res3_4.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_PLAP_Res3_4);
            return PacketFieldsList;
        }
        #endregion

        #region EDS
        /// <summary>
        /// Returns a one-field EDS list. The field is a 16-bit stream bitmask over B0 and B1,
        /// preset to 0.
        /// </summary>
        public List<QiDataResultsModel.Models.PtxPacketField> UpdatePtxPayloadData_EDS(string refPrxPacketName)
        {
            List<QiDataResultsModel.Models.PtxPacketField> PacketFieldsList = new List<QiDataResultsModel.Models.PtxPacketField>() { };
            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_EnableDataStream = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_EnableDataStream.FieldName = "Streams Bitmask";
            element_PrxPktData_EnableDataStream.FieldDisplayString = "Streams Bitmask (B0-B1)";
            element_PrxPktData_EnableDataStream.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_EnableDataStream.DefaultValue = "0";
            element_PrxPktData_EnableDataStream.Units = "hex";
            element_PrxPktData_EnableDataStream.MinValue = "0";
            // Two bytes give 16 bits, hence the 0xFFFF maximum. Each bit of the mask is one
            // position in the value handed to Add_B0_B1_EnableDataStreams.
            element_PrxPktData_EnableDataStream.MaxValue = "FFFF";
            element_PrxPktData_EnableDataStream.Multipliers = "";
            element_PrxPktData_EnableDataStream.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_EnableDataStream.FieldEnumName = (int)QiDataResultsModel.Models.EDSFieldType.EnableDataStreamsField;
            element_PrxPktData_EnableDataStream.ElementId = 0;
            element_PrxPktData_EnableDataStream.SelectedValue = "0";
            element_PrxPktData_EnableDataStream.PacketName = "EDS (0x2F)";
            element_PrxPktData_EnableDataStream.FieldLength = 1;
            element_PrxPktData_EnableDataStream.editable = true;
            element_PrxPktData_EnableDataStream.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_EnableDataStream);
            return PacketFieldsList;
        }
        #endregion

        #region MATEDQ RESULT
        /// <summary>
        /// Returns the three Mated Q Result fields. SelectedParameter picks which combo box entry
        /// the foreign object field starts on; 0 to 3 map to the four entries in order.
        /// </summary>
        public List<QiDataResultsModel.Models.PtxPacketField> UpdatePtxMatedQResult(string refPrxPacketName, int SelectedParameter)
        {
            List<QiDataResultsModel.Models.PtxPacketField> PacketFieldsList = new List<QiDataResultsModel.Models.PtxPacketField>() { };

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B0_b7_2 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B0_b7_2.FieldName = "Reserved";
            element_PrxPktData_Reserved_B0_b7_2.FieldDisplayString = "Reserved (B0-b7:2)";
            element_PrxPktData_Reserved_B0_b7_2.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B0_b7_2.DefaultValue = "0";
            element_PrxPktData_Reserved_B0_b7_2.Units = "hex";
            element_PrxPktData_Reserved_B0_b7_2.MinValue = "0";
            // Bits b7..b2 are six reserved bits, so the maximum is 0x3F.
            element_PrxPktData_Reserved_B0_b7_2.MaxValue = "3F";
            element_PrxPktData_Reserved_B0_b7_2.Multipliers = "";
            element_PrxPktData_Reserved_B0_b7_2.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Reserved_B0_b7_2.FieldEnumName = (int)QiDataResultsModel.Models.MatedQFieldType.ReservedB0;
            element_PrxPktData_Reserved_B0_b7_2.ElementId = 0;
            element_PrxPktData_Reserved_B0_b7_2.SelectedValue = "0";
            element_PrxPktData_Reserved_B0_b7_2.PacketName = "Mated Q Result (0x40)";
            element_PrxPktData_Reserved_B0_b7_2.FieldLength = 6;
            element_PrxPktData_Reserved_B0_b7_2.editable = true;
            element_PrxPktData_Reserved_B0_b7_2.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B0_b7_2);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_B0_b1_0 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_B0_b1_0.FieldName = "Foreign Object";
            element_PrxPktData_B0_b1_0.FieldDisplayString = "Foreign Object (B0-b1:0)";
            // This field is a combo box, so its numeric Units, MinValue and MaxValue are left
            // empty. Its choice is carried by the combo entry index and text set below.
            element_PrxPktData_B0_b1_0.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            element_PrxPktData_B0_b1_0.DefaultValue = "";
            element_PrxPktData_B0_b1_0.Units = "";
            element_PrxPktData_B0_b1_0.MinValue = "";
            element_PrxPktData_B0_b1_0.MaxValue = "";
            element_PrxPktData_B0_b1_0.Multipliers = "";
            // Each entry's position equals the code in its own text: index 0 ends "(0x00)" and
            // index 3 ends "(0x03)". Any reordering must keep the SelectedParameter switch below
            // in step.
            element_PrxPktData_B0_b1_0.ComboBoxEntries = new List<string>() { "Not able to compute (Missing Coefficients) (0x00)", "No Foreign Object (0x01)", "Foreign Object Detected (0x02)", "Inconclusive (0x03)" };
            element_PrxPktData_B0_b1_0.FieldEnumName = (int)QiDataResultsModel.Models.MatedQFieldType.B0_0_ForeignObject;
            // This is the only field in the class given ElementId 1; every other builder uses 0.
            element_PrxPktData_B0_b1_0.ElementId = 1;
            element_PrxPktData_B0_b1_0.SelectedValue = "";
            element_PrxPktData_B0_b1_0.PacketName = "Mated Q Result (0x40)";
            // The index is stored as a decimal string, for example a SelectedParameter of 2 gives
            // "2".
            element_PrxPktData_B0_b1_0.SelectedComboBoxEntryIndex = SelectedParameter.ToString();
            // Only 0 to 3 set SelectedComboBox. Any other number, for example 5, still writes "5"
            // into SelectedComboBoxEntryIndex but leaves SelectedComboBox at its prior value.
            switch (SelectedParameter)
            {
                case 0:
                    element_PrxPktData_B0_b1_0.SelectedComboBox = "Not able to compute (Missing Coefficients) (0x00)";
                    break;
                case 1:
                    element_PrxPktData_B0_b1_0.SelectedComboBox = "No Foreign Object (0x01)";
                    break;
                case 2:
                    element_PrxPktData_B0_b1_0.SelectedComboBox = "Foreign Object Detected (0x02)";
                    break;
                case 3:
                    element_PrxPktData_B0_b1_0.SelectedComboBox = "Inconclusive (0x03)";
                    break;
            }
            element_PrxPktData_B0_b1_0.FieldLength = 3;
            element_PrxPktData_B0_b1_0.editable = true;
            element_PrxPktData_B0_b1_0.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_B0_b1_0);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Reserved_B1_B3 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Reserved_B1_B3.FieldName = "Reserved";
            element_PrxPktData_Reserved_B1_B3.FieldDisplayString = "Reserved (B1-B3)";
            element_PrxPktData_Reserved_B1_B3.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_Reserved_B1_B3.DefaultValue = "0";
            element_PrxPktData_Reserved_B1_B3.Units = "hex";
            element_PrxPktData_Reserved_B1_B3.MinValue = "0";
            element_PrxPktData_Reserved_B1_B3.MaxValue = "FFFFFF";
            element_PrxPktData_Reserved_B1_B3.Multipliers = "";
            element_PrxPktData_Reserved_B1_B3.ComboBoxEntries = new List<string>() { };
            // This shares the ReservedB0 tag with the first reserved field.
            // GetMatedQResultPayloadData tells the two apart only by the "Reserved (B1-B3)" text.
            element_PrxPktData_Reserved_B1_B3.FieldEnumName = (int)QiDataResultsModel.Models.MatedQFieldType.ReservedB0;
            element_PrxPktData_Reserved_B1_B3.ElementId = 0;
            element_PrxPktData_Reserved_B1_B3.SelectedValue = "0";
            element_PrxPktData_Reserved_B1_B3.PacketName = "Mated Q Result (0x40)";
            element_PrxPktData_Reserved_B1_B3.FieldLength = 6;
            element_PrxPktData_Reserved_B1_B3.editable = true;
            element_PrxPktData_Reserved_B1_B3.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Reserved_B1_B3);

            return PacketFieldsList;
        }
        #endregion

        #region OTHER METHHODS
        /// <summary>
        /// Builds the payload bytes for one PTx packet and appends that packet's header to
        /// SubHeader. The trimmed PacketStrength label chooses the packet type. Known labels add
        /// exactly one header entry; unknown labels add none, log an error and return an empty
        /// array. An exception anywhere is logged, and the method returns whatever payload had been
        /// assigned by then.
        /// </summary>
        public byte[] GetPayLoadByteArray(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, List<byte> SubHeader)
        {
            // Starts as an empty array and is passed into each builder. If the packet's field list
            // is empty, the builders return it unchanged, so the caller gets zero bytes.
            byte[] retPayload = new byte[] { };
            try
            {
                // Trim removes only leading and trailing whitespace. The match below is exact and
                // case-sensitive, so the label text must equal a case string character for
                // character. A null PacketStrength throws here and is caught below.
                string packetStrength = qiPacketInfo.PacketStrength.Trim();
                // Several labels share a hex code, such as INV, KEST, SDSR and PROP/3 at 0x3F, or
                // XID, ECAP and PROP/9 at 0x8F. The full label text, not the code, selects the
                // case.
                switch (packetStrength)
                {
                    #region MPP TPT PACKETS

                    #region MODE SELECT STATUS
                    case "MSS (0x23)":
                        // Each case follows the same order: create the packet object, append its
                        // header, build the payload from the field list, then clear the object's
                        // payload data after the bytes have been taken.
                        var obj_MSS = new Mode_Select_Status();
                        // The header is appended before the payload is built. If the builder
                        // throws, SubHeader already holds this header while the returned payload
                        // is still the empty array.
                        SubHeader.Add(obj_MSS.Header);
                        retPayload = GetMSSPayloadData(qiPacketInfo, retPayload, obj_MSS);
                        // ClearPayloadData runs only after retPayload holds the result, so the
                        // returned bytes come from the filled object.
                        obj_MSS.ClearPayloadData();
                        break;
                    #endregion
                    #region ENABLE DATA STREAM
                    case "EDS (0x2F)":
                        // The type is named with its full MPP namespace because several imported
                        // namespaces hold packet types of similar names. The same pattern picks
                        // between the ECAP and error-status variants below.
                        var obj_EDS = new PacketModuleLib.MPP_TPT.MPP.EnabledDataStream_TPT();
                        SubHeader.Add(obj_EDS.Header);
                        retPayload = GetEDSPayloadData(qiPacketInfo, retPayload, obj_EDS);
                        obj_EDS.ClearPayloadData();
                        break;
                    #endregion
                    #region CALIBRATION START
                    case "CAL_ENTER_RSP (0x34)":
                        // Calibration-enter response fields are read with ConversionBasedOnUnit,
                        // so each value is parsed as hex or decimal according to its Units.
                        var obj_CAL_ENTER_RSP = new Enter_Calibration_Response();
                        SubHeader.Add(obj_CAL_ENTER_RSP.Header);
                        retPayload = GetCALEnterRspPayloadData(qiPacketInfo, retPayload, obj_CAL_ENTER_RSP);
                        obj_CAL_ENTER_RSP.ClearPayloadData();
                        break;
                    #endregion
                    #region CALIBRATION CAPTURE
                    case "CAL_CAPTURE_RSP (0x14)":
                        // The capture response comes from the MPP_V2_2 namespace; its builder
                        // accepts one reserved range and a status field.
                        var obj_CAL_CAP_RSP = new PacketModuleLib.MPP_TPT.MPP_V2_2.Calibration_Capture_Response();
                        SubHeader.Add(obj_CAL_CAP_RSP.Header);
                        retPayload = GetCALCaptureRspPayloadData(qiPacketInfo, retPayload, obj_CAL_CAP_RSP);
                        obj_CAL_CAP_RSP.ClearPayloadData();
                        break;
                    #endregion
                    #region CLOAK
                    case "CLOAK (0x1E)":
                        // Cloak values are always parsed as hex, whatever their Units, because
                        // GetCloakPayloadData uses NumberStyles.HexNumber directly.
                        var obj_Cloak = new Cloak_TPT();
                        SubHeader.Add(obj_Cloak.Header);
                        retPayload = GetCloakPayloadData(qiPacketInfo, retPayload, obj_Cloak);
                        obj_Cloak.ClearPayloadData();
                        break;
                    #endregion
                    #region POWER TRANSMITTER ID
                    case "ID (0x30)":
                        // The identification packet takes major version, minor version and
                        // manufacturer code, the three fields built by UpdatePtxPayloadData_PT_ID.
                        var obj_PT_ID = new PowerTransmitterIdentification();
                        SubHeader.Add(obj_PT_ID.Header);
                        retPayload = GetPowerTransmitterIDPayloadData(qiPacketInfo, retPayload, obj_PT_ID);
                        obj_PT_ID.ClearPayloadData();
                        break;
                    #endregion
                    #region POWER TRANSMITTER CAP
                    case "CAP (0x31)":
                        // Pairs with UpdatePtxPayloadData_PT_CAP: the builder routes the ten
                        // capability fields by their PrxPacketFieldType tags.
                        var obj_PT_Cap = new PowerTransmitterCAP();
                        SubHeader.Add(obj_PT_Cap.Header);
                        retPayload = GetPowerTransmitterCAPPayloadData(qiPacketInfo, retPayload, obj_PT_Cap);
                        obj_PT_Cap.ClearPayloadData();
                        break;
                    #endregion

                    #region Power Transmitter XCAP
                    case "XCAP (0x32)":
                        // The XCAP builder handles three reserved ranges plus TPS, TDE and TDS
                        // values.
                        var obj_PT_XCap = new PTXCAP();
                        SubHeader.Add(obj_PT_XCap.Header);
                        retPayload = GetPowerTransmitterXCAPPayloadData(qiPacketInfo, retPayload, obj_PT_XCap);
                        obj_PT_XCap.ClearPayloadData();
                        break;
                    #endregion

                    #region CALIBRATION OPERATION
                    case "CAL_OP_RSP (0x1B)":
                        // Calibration operation response, built from a status field and one
                        // reserved range.
                        var obj_CAL_OP_RSP = new Calibration_Operation_Response();
                        SubHeader.Add(obj_CAL_OP_RSP.Header);
                        retPayload = GetCALOpRspPayloadData(qiPacketInfo, retPayload, obj_CAL_OP_RSP);
                        obj_CAL_OP_RSP.ClearPayloadData();
                        break;
                    #endregion
                    #region END POWER TRANSFER
                    case "EPTR (0x0A)":
                        // End power transfer request from the MPP_V2_2 namespace, with one reason
                        // bit and a seven-bit reserved range.
                        var obj_EPTR = new End_Power_Transfer_Request();
                        SubHeader.Add(obj_EPTR.Header);
                        retPayload = GetEPTRPayloadData(qiPacketInfo, retPayload, obj_EPTR);
                        obj_EPTR.ClearPayloadData();
                        break;
                    #endregion
                    #region MAIN STREAM ON
                    case "MSN (0x13)":
                        // MSN carries a main-mode value plus two reserved ranges in byte 0.
                        var obj_MSN = new MSN();
                        SubHeader.Add(obj_MSN.Header);
                        retPayload = GetMSNPayloadData(qiPacketInfo, retPayload, obj_MSN);
                        obj_MSN.ClearPayloadData();
                        break;
                    #endregion
                    #region GET REQUEST
                    case "GET (0x2E)":
                        // GET request: a parameter value plus reserved bits in B0 and B1.
                        var obj_GET = new PTxGetRequest();
                        SubHeader.Add(obj_GET.Header);
                        retPayload = GetPTxGetRequestPayloadData(qiPacketInfo, retPayload, obj_GET);
                        obj_GET.ClearPayloadData();
                        break;
                    #endregion
                    #region NULL
                    case "NULL (0x00)":
                        // The NULL packet has only a reserved byte; any other field is logged as a
                        // payload error.
                        var obj_Null = new DataNotAvailable();
                        SubHeader.Add(obj_Null.Header);
                        retPayload = GetNullPayloadData(qiPacketInfo, retPayload, obj_Null);
                        obj_Null.ClearPayloadData();
                        break;
                    #endregion
                    #region XID
                    case "XID (0x8F)":
                        // Fed by the field lists of the XID builders; its reserved fields are told
                        // apart by their display text.
                        var obj_XID = new PacketModuleLib.MPP_TPT.MPP.XID_TPT();
                        SubHeader.Add(obj_XID.Header);
                        retPayload = GetXIDPayloadData(qiPacketInfo, retPayload, obj_XID);
                        obj_XID.ClearPayloadData();
                        break;
                    #endregion
                    #region INV
                    case "INV (0x3F)":
                        // Inverter voltage, built from a selector, a reserved range in B1 and the
                        // Vinv value.
                        var obj_INV = new InverterVoltage();
                        SubHeader.Add(obj_INV.Header);
                        retPayload = GetINVPayloadData(qiPacketInfo, retPayload, obj_INV);
                        obj_INV.ClearPayloadData();
                        break;
                    #endregion
                    #region PLAP
                    case "PLAP (0x5F)":
                        // Pairs with UpdatePtxPayloadData_PLAP, including the g_coil_R value
                        // copied from the runtime data manager.
                        var obj_PLAP = new PacketModuleLib.MPP_TPT.MPP.PowerLossAccountingParametersTPT();
                        SubHeader.Add(obj_PLAP.Header);
                        retPayload = GetPLAPayloadData(qiPacketInfo, retPayload, obj_PLAP);
                        obj_PLAP.ClearPayloadData();
                        break;
                    #endregion
                    #region ECAP
                    case "ECAP (0x8F)":
                        // Three ECAP variants exist, each with its own packet type and builder.
                        // The 50W flag is tested first, so it wins even when the certification
                        // mode is one of the 25W v2.2 modes.
                        if (QIHelper.TPT50WConfigControl)
                        {
                            var obj_ECAP_50 = new PacketModuleLib.MPP_TPT._50W.ECAP_TPT();
                            SubHeader.Add(obj_ECAP_50.Header);
                            retPayload = GetECAP50WPayloadData(qiPacketInfo, retPayload, obj_ECAP_50);
                            obj_ECAP_50.ClearPayloadData();
                        }
                        else if (QIHelper.CustomModeCertification == QIAppMode.TPT_25W_BPP_v2_2 || QIHelper.CustomModeCertification == QIAppMode.TPT_25W_BPP_v2_2_COIL_SHIELD)
                        {
                            // Either of the two 25W v2.2 modes, coil shield or not, selects the
                            // MPP_V2_2 variant, whose builder also handles the CAL and SRC fields.
                            var obj_ECAP_25 = new PacketModuleLib.MPP_TPT.MPP_V2_2.ECAP_TPT();
                            SubHeader.Add(obj_ECAP_25.Header);
                            retPayload = GetECAP25WPayloadData(qiPacketInfo, retPayload, obj_ECAP_25);
                            obj_ECAP_25.ClearPayloadData();
                        }
                        else
                        {
                            // Any other mode falls back to the MPP ECAP, whose builder reads all
                            // values as hex and has no CAL or SRC branch.
                            var obj_ECAP = new PacketModuleLib.MPP_TPT.MPP.ECAP_TPT();
                            SubHeader.Add(obj_ECAP.Header);
                            retPayload = GetECAPPayloadData(qiPacketInfo, retPayload, obj_ECAP);
                            obj_ECAP.ClearPayloadData();
                        }
                        break;
                    #endregion

                    #region RCS
                    case "RCS (0x1E)":
                        // Regulation control status, built from a selector and a four-bit status.
                        // The label text, not the 0x1E code it shares with CLOAK, picks this case.
                        var obj_RCS = new RegulationCtrlStatus();
                        SubHeader.Add(obj_RCS.Header);
                        retPayload = GetRCSPayloadData(qiPacketInfo, retPayload, obj_RCS);
                        obj_RCS.ClearPayloadData();
                        break;
                    #endregion

                    #region CHS
                    case "CHS (0x1F)":
                        // Charge status, a single field; any other tag is logged as a payload
                        // error.
                        var obj_CHS = new ChargeStatus();
                        SubHeader.Add(obj_CHS.Header);
                        retPayload = GetCHSPayloadData(qiPacketInfo, retPayload, obj_CHS);
                        obj_CHS.ClearPayloadData();
                        break;
                    #endregion

                    #region KEST
                    case "KEST (0x3F)":
                        // Estimated K, built from a selector, a reserved range in B1 and the K
                        // value.
                        var obj_KEST = new EstimatedK();
                        SubHeader.Add(obj_KEST.Header);
                        retPayload = GetKESTPayloadData(qiPacketInfo, retPayload, obj_KEST);
                        obj_KEST.ClearPayloadData();
                        break;
                    #endregion

                    #region ERROR STATUS
                    case "ERR (0x01)":
                        // Unlike ECAP, the error status choice ignores the 50W flag and depends
                        // only on the two 25W v2.2 modes.
                        if (QIHelper.CustomModeCertification == QIAppMode.TPT_25W_BPP_v2_2 || QIHelper.CustomModeCertification == QIAppMode.TPT_25W_BPP_v2_2_COIL_SHIELD)
                        {
                            var obj_Error_Status_25 = new PacketModuleLib.MPP_TPT.MPP_V2_2.Error_Status_TPT();
                            SubHeader.Add(obj_Error_Status_25.Header);
                            retPayload = GetErrorStatus25WPayloadData(qiPacketInfo, retPayload, obj_Error_Status_25);
                            obj_Error_Status_25.ClearPayloadData();
                        }
                        else
                        {
                            // The fallback error status builder parses every value as hex and has
                            // no additional-information field.
                            var obj_Error_Status = new PacketModuleLib.MPP_TPT.MPP.Error_Status_TPT();
                            SubHeader.Add(obj_Error_Status.Header);
                            retPayload = GetErrorStatusPayloadData(qiPacketInfo, retPayload, obj_Error_Status);
                            obj_Error_Status.ClearPayloadData();
                        }
                        break;
                    #endregion

                    #region MODE CAP
                    case "MODECAP (0x5A)":
                        // Mode capability packet; its builder handles seven reserved ranges and
                        // nine mode flags.
                        var obj_MC = new PacketModuleLib.MPP_TPT.MPP_V2_2.Mode_Cap();
                        SubHeader.Add(obj_MC.Header);
                        retPayload = GetMCPayloadData(qiPacketInfo, retPayload, obj_MC);
                        obj_MC.ClearPayloadData();
                        break;
                    #endregion

                    #region MODE_X_Cap (0xA0)
                    case "MODEXCAP (0xA0)":
                        // Mode-X capability packet; its builder maps twelve single-byte fields, B0
                        // to B11, and has no reserved branch.
                        var obj_MXC = new PacketModuleLib.MPP_TPT.MPP_V2_2.ModeX_Cap();
                        SubHeader.Add(obj_MXC.Header);
                        retPayload = GetMXCPayloadData(qiPacketInfo, retPayload, obj_MXC);
                        obj_MXC.ClearPayloadData();
                        break;
                    #endregion

                    #region MATEDQ RESULT
                    case "MATEDQ_RES (0x40)":
                        // Mated Q Result, built from the foreign object field and two reserved
                        // ranges sharing one tag.
                        var obj_MQResult = new PacketModuleLib.MPP_TPT.Mated_Q_Result();
                        SubHeader.Add(obj_MQResult.Header);
                        retPayload = GetMatedQResultPayloadData(qiPacketInfo, retPayload, obj_MQResult);
                        obj_MQResult.ClearPayloadData();
                        break;
                    #endregion

                    #region PLAP_2 (0x88)
                    case "PLAP_2 (0x88)":
                        // PLAP_2 takes a coil value in B1-B2 and reserved ranges in B0 and B3-B8.
                        var obj_PLA2 = new PacketModuleLib.MPP_TPT.MPP_V2_2.Power_Loss_Accounting_2_Parameters();
                        SubHeader.Add(obj_PLA2.Header);
                        retPayload = GetPlap2PayloadData(qiPacketInfo, retPayload, obj_PLA2);
                        obj_PLA2.ClearPayloadData();
                        break;
                    #endregion

                    #region Gain_Measurement_Parameters (0x61)
                    case "GMP (0x61)":
                        // Gain measurement parameters: three coefficient fields plus three
                        // reserved ranges.
                        var obj_GMP = new PacketModuleLib.MPP_TPT.MPP_V2_2.Gain_Measurement_Parameters();
                        SubHeader.Add(obj_GMP.Header);
                        retPayload = Get_Gain_Measurement_Parameters_PayloadData(qiPacketInfo, retPayload, obj_GMP);
                        obj_GMP.ClearPayloadData();
                        break;
                    #endregion

                    #region Calibration_Capabilities (0x43)
                    case "CAL_CAP (0x43)":
                        // Calibration capabilities: status, CalMO bit and three reserved ranges.
                        var obj_CalCap = new PacketModuleLib.MPP_TPT.MPP_V2_2.Calibration_Capabilities();
                        SubHeader.Add(obj_CalCap.Header);
                        retPayload = GetCALCapPayloadData(qiPacketInfo, retPayload, obj_CalCap);
                        obj_CalCap.ClearPayloadData();
                        break;
                    #endregion

                    #region dP Cal Parameters (0x54)
                    case "DPCAL_PARAM (0x54)":
                        // dP calibration parameters: an unavailable bit, alpha in B1-B2, beta in
                        // B3-B4 and a reserved range.
                        var obj_DPCAL = new PacketModuleLib.MPP_TPT.MPP_V2_2.DPCAL_Param();
                        SubHeader.Add(obj_DPCAL.Header);
                        retPayload = GetDPCALPayloadData(qiPacketInfo, retPayload, obj_DPCAL);
                        obj_DPCAL.ClearPayloadData();
                        break;
                    #endregion
                    #region DATA_STREAM_DESCRIPTION_REQUEST
                    case "SDSR (0x3F)":
                        // Stream description request: selector, stream number, type and two
                        // reserved ranges.
                        var obj_sdsr = new PTxSDSR();
                        SubHeader.Add(obj_sdsr.Header);
                        retPayload = GetSDSRPayloadData(qiPacketInfo, retPayload, obj_sdsr);
                        obj_sdsr.ClearPayloadData();
                        break;
                    #endregion
                    #region SADC - SIMULTANEOUS AUXILLARY DATA CONTROL
                    case "SADC (0x4F)":
                        // Simultaneous auxiliary data control: request, stream number and
                        // parameter, plus two reserved ranges tagged ReservedB0.
                        var obj_sadc = new SimultaneousAuxilaryDataControl_PTX();
                        SubHeader.Add(obj_sadc.Header);
                        retPayload = GetSADCPayloadData(qiPacketInfo, retPayload, obj_sadc);
                        obj_sadc.ClearPayloadData();
                        break;
                    #endregion
                    #region SADT - SIMULTANEOUS AUXILLARY DATA TRANSPORT
                    case "SADT/1e (0x26)":
                        // The twelve SADT labels, 1 to 6 each in even and odd forms, share one
                        // builder. Only the MsgType given to the constructor differs, and it
                        // decides the header the object reports.
                        var obj_sadt_1e = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_1_even);
                        SubHeader.Add(obj_sadt_1e.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_1e);
                        obj_sadt_1e.ClearPayloadData();
                        break;
                    case "SADT/1o (0x27)":
                        var obj_sadt_1o = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_1_odd);
                        SubHeader.Add(obj_sadt_1o.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_1o);
                        obj_sadt_1o.ClearPayloadData();
                        break;
                    case "SADT/2e (0x36)":
                        var obj_sadt_2e = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_2_even);
                        SubHeader.Add(obj_sadt_2e.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_2e);
                        obj_sadt_2e.ClearPayloadData();
                        break;
                    case "SADT/2o (0x37)":
                        var obj_sadt_2o = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_2_odd);
                        SubHeader.Add(obj_sadt_2o.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_2o);
                        obj_sadt_2o.ClearPayloadData();
                        break;
                    case "SADT/3e (0x46)":
                        var obj_sadt_3e = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_3_even);
                        SubHeader.Add(obj_sadt_3e.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_3e);
                        obj_sadt_3e.ClearPayloadData();
                        break;
                    case "SADT/3o (0x47)":
                        var obj_sadt_3o = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_3_odd);
                        SubHeader.Add(obj_sadt_3o.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_3o);
                        obj_sadt_3o.ClearPayloadData();
                        break;
                    case "SADT/4e (0x56)":
                        var obj_sadt_4e = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_4_even);
                        SubHeader.Add(obj_sadt_4e.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_4e);
                        obj_sadt_4e.ClearPayloadData();
                        break;
                    case "SADT/4o (0x57)":
                        var obj_sadt_4o = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_4_odd);
                        SubHeader.Add(obj_sadt_4o.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_4o);
                        obj_sadt_4o.ClearPayloadData();
                        break;
                    case "SADT/5e (0x66)":
                        var obj_sadt_5e = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_5_even);
                        SubHeader.Add(obj_sadt_5e.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_5e);
                        obj_sadt_5e.ClearPayloadData();
                        break;
                    case "SADT/5o (0x67)":
                        var obj_sadt_5o = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_5_odd);
                        SubHeader.Add(obj_sadt_5o.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_5o);
                        obj_sadt_5o.ClearPayloadData();
                        break;
                    case "SADT/6e (0x76)":
                        var obj_sadt_6e = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_6_even);
                        SubHeader.Add(obj_sadt_6e.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_6e);
                        obj_sadt_6e.ClearPayloadData();
                        break;
                    case "SADT/6o (0x77)":
                        var obj_sadt_6o = new SimultaneousAuxiliaryDataTransport_PTx(MsgType.Simultaneous_Auxiliary_Data_Transport_6_odd);
                        SubHeader.Add(obj_sadt_6o.Header);
                        retPayload = GetSADTPayloadsData(qiPacketInfo, retPayload, obj_sadt_6o);
                        obj_sadt_6o.ClearPayloadData();
                        break;
                    #endregion
                    #endregion

                    #region MPP PACKETS

                    #region ADC - AUXILLARY DATA CONTROL
                    case "ADC (0x25)":
                        // Auxiliary data control: request and parameter fields only.
                        var obj_adc = new AuxiliaryDataControl_PTx();
                        SubHeader.Add(obj_adc.Header);
                        retPayload = GetADCPayloadData(qiPacketInfo, retPayload, obj_adc);
                        obj_adc.ClearPayloadData();
                        break;
                    #endregion
                    #region ADT - AUXILLARY DATA TRANSPORT
                    case "ADT/1e (0x16)":
                        // The 24 ADT labels, sizes 1 to 7, 11, 15, 19, 23 and 27, each in even and
                        // odd forms, share GetADTPayloadsData. The MsgType passed in sets the
                        // packet variant and its header.
                        var obj_adt1e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_1_Even);
                        SubHeader.Add(obj_adt1e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt1e);
                        obj_adt1e.ClearPayloadData();
                        break;
                    case "ADT/1o (0x17)":
                        var obj_adt1o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_1_Odd);
                        SubHeader.Add(obj_adt1o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt1o);
                        obj_adt1o.ClearPayloadData();
                        break;
                    case "ADT/2e (0x26)":
                        var obj_adt2e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_2_Even);
                        SubHeader.Add(obj_adt2e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt2e);
                        obj_adt2e.ClearPayloadData();
                        break;
                    case "ADT/2o (0x27)":
                        var obj_adt2o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_2_Odd);
                        SubHeader.Add(obj_adt2o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt2o);
                        obj_adt2o.ClearPayloadData();
                        break;
                    case "ADT/3e (0x36)":
                        var obj_adt3e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_3_Even);
                        SubHeader.Add(obj_adt3e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt3e);
                        obj_adt3e.ClearPayloadData();
                        break;
                    case "ADT/3o (0x37)":
                        var obj_adt3o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_3_Odd);
                        SubHeader.Add(obj_adt3o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt3o);
                        obj_adt3o.ClearPayloadData();
                        break;
                    case "ADT/4e (0x46)":
                        var obj_adt4e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_4_Even);
                        SubHeader.Add(obj_adt4e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt4e);
                        obj_adt4e.ClearPayloadData();
                        break;
                    case "ADT/4o (0x47)":
                        var obj_adt4o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_4_Odd);
                        SubHeader.Add(obj_adt4o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt4o);
                        obj_adt4o.ClearPayloadData();
                        break;
                    case "ADT/5e (0x56)":
                        var obj_adt5e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_5_Even);
                        SubHeader.Add(obj_adt5e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt5e);
                        obj_adt5e.ClearPayloadData();
                        break;
                    case "ADT/5o (0x57)":
                        var obj_adt5o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_5_Odd);
                        SubHeader.Add(obj_adt5o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt5o);
                        obj_adt5o.ClearPayloadData();
                        break;
                    case "ADT/6e (0x66)":
                        var obj_adt6e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_6_Even);
                        SubHeader.Add(obj_adt6e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt6e);
                        obj_adt6e.ClearPayloadData();
                        break;
                    case "ADT/6o (0x67)":
                        var obj_adt6o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_6_Odd);
                        SubHeader.Add(obj_adt6o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt6o);
                        obj_adt6o.ClearPayloadData();
                        break;
                    case "ADT/7e (0x76)":
                        var obj_adt7e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_7_Even);
                        SubHeader.Add(obj_adt7e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt7e);
                        obj_adt7e.ClearPayloadData();
                        break;
                    case "ADT/7o (0x77)":
                        var obj_adt7o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_7_Odd);
                        SubHeader.Add(obj_adt7o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt7o);
                        obj_adt7o.ClearPayloadData();
                        break;
                    case "ADT/11e (0x98)":
                        var obj_adt11e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_11_Even);
                        SubHeader.Add(obj_adt11e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt11e);
                        obj_adt11e.ClearPayloadData();
                        break;
                    case "ADT/11o (0x99)":
                        var obj_adt11o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_11_Odd);
                        SubHeader.Add(obj_adt11o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt11o);
                        obj_adt11o.ClearPayloadData();
                        break;
                    case "ADT/15e (0xB8)":
                        var obj_adt15e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_15_Even);
                        SubHeader.Add(obj_adt15e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt15e);
                        obj_adt15e.ClearPayloadData();
                        break;
                    case "ADT/15o (0xB9)":
                        var obj_adt15o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_15_Odd);
                        SubHeader.Add(obj_adt15o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt15o);
                        obj_adt15o.ClearPayloadData();
                        break;
                    case "ADT/19e (0xE0)":
                        var obj_adt19e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_19_Even);
                        SubHeader.Add(obj_adt19e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt19e);
                        obj_adt19e.ClearPayloadData();
                        break;
                    case "ADT/19o (0xE1)":
                        var obj_adt19o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_19_Odd);
                        SubHeader.Add(obj_adt19o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt19o);
                        obj_adt19o.ClearPayloadData();
                        break;
                    case "ADT/23e (0xEC)":
                        var obj_adt23e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_23_Even);
                        SubHeader.Add(obj_adt23e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt23e);
                        obj_adt23e.ClearPayloadData();
                        break;
                    case "ADT/23o (0xED)":
                        var obj_adt23o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_23_Odd);
                        SubHeader.Add(obj_adt23o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt23o);
                        obj_adt23o.ClearPayloadData();
                        break;
                    case "ADT/27e (0xFC)":
                        var obj_adt27e = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_27_Even);
                        SubHeader.Add(obj_adt27e.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt27e);
                        obj_adt27e.ClearPayloadData();
                        break;
                    case "ADT/27o (0xFD)":
                        var obj_adt27o = new AuxiliaryDataTransport_PTx(MsgType.Auxiliary_Data_Transport_27_Odd);
                        SubHeader.Add(obj_adt27o.Header);
                        retPayload = GetADTPayloadsData(qiPacketInfo, retPayload, obj_adt27o);
                        obj_adt27o.ClearPayloadData();
                        break;
                    #endregion
                    #endregion

                    #region MPP Proprietary Packet
                    case "PROP/1c (0x1C)":
                        // Proprietary packets have no packet object. The header comes from a
                        // ProprietaryPkt lookup keyed by MsgType, the payload is built straight
                        // from the field list, and there is nothing to clear afterwards.
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket1c));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/1d (0x1D)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket1d));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/2c (0x2C)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket2c));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/2d (0x2D)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket2d));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/3e (0x3E)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket3e));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/4e (0x4E)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket4e));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/5e (0x5E)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket5e));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/8e (0x8E)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket8e));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/1e (0x1E)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket1e));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/1o (0x1F)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket1o));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/2e (0x2E)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket2e));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/2o (0x2F)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket2o));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/3 (0x3F)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket3));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/4 (0x4F)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket4));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/5 (0x5F)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket5));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/6 (0x6F)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket6));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/7 (0x7F)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket7));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case "PROP/9 (0x8F)":
                        SubHeader.Add(ProprietaryPkt.GetValueOrDefault(MsgType.ProprietaryPacket9));
                        retPayload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    #endregion

                    // Unknown labels leave SubHeader untouched and return the empty array. The log
                    // shows the untrimmed PacketStrength so stray whitespace can be seen.
                    default:
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " Unexpected Data response pattern Detected: " + qiPacketInfo.PacketStrength);
                        break;
                }
            }
            catch (Exception ex)
            {
                // retPayload is assigned only when a builder returns. An exception inside a
                // builder therefore leaves the empty array, while an exception in ClearPayloadData
                // leaves the bytes already built.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retPayload;
        }
        #endregion

        #region Packet Payload Methods

        /// <summary>
        /// Parses the SelectedValue of field i as a uint. The field's Units choose the base: "hex"
        /// in any letter case means base 16, and anything else means decimal. Failed parses and
        /// exceptions both yield 0, so a bad entry becomes a zero field rather than an error.
        /// </summary>
        private static uint ConversionBasedOnUnit(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, int i)
        {
            uint val = 0;
            try
            {
                // The decimal parse always runs first. NumberStyles.Integer allows surrounding
                // whitespace and a leading sign, and the null provider means the current culture
                // is used.
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.Integer, null, out val);
                // ToLower makes "HEX" and "Hex" match. A null Units gives null through the
                // null-conditional chain, the comparison is false, and the decimal result stands.
                if (qiPacketInfo.SelectedPacketsPayLoadList[i]?.Units?.ToLower() == "hex")
                {
                    // Overwrites the decimal result. For example, "10" gives 16 here instead of
                    // 10, and "1F" fails the decimal parse but gives 31 here.
                    parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out val);
                }
            }
            catch (Exception ex)
            {
                // An index outside the list lands here, and the method returns 0 for that field.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return val;
        }

        /// <summary>
        /// Fills the MPP ECAP object from the ten-field list built by
        /// UpdatePtxPayloadData_ECAP_201. Every value is parsed as hex whatever its Units. The tag
        /// picks the setter, and for reserved fields the display text picks it.
        /// </summary>
        private byte[] GetECAPPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.ECAP_TPT obj_Ecap)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                // NumberStyles.HexNumber accepts digits only, with no "0x" prefix. A failed parse
                // leaves val at 0 and the ignored status means that 0 is still passed on, so
                // "0x1F" sends 0.
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);

                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B7_4_Selector)
                {
                    obj_Ecap.add_B0_7_4_Selector(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.Reserved)
                {
                    // Contains, not equality, is used, so the position text only has to appear
                    // somewhere in the display string. It must keep exactly this spacing and case.
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b3:0)"))
                    {
                        obj_Ecap.add_B0_3_0_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:0)"))
                    {
                        obj_Ecap.add_B1_0_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B3-b7:0)"))
                    {
                        obj_Ecap.add_B3_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B5-b7:4)"))
                    {
                        obj_Ecap.add_B5_4_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B6-b7:6)"))
                    {
                        obj_Ecap.add_B6_6_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B7-B8)"))
                    {
                        obj_Ecap.Add_B7_B8_Reserved(val);
                    }
                    else
                    {
                        // A reserved field whose position text matches none of the branches is
                        // logged as a reserved-field error. Its value is dropped, and the loop
                        // goes on with the next field.
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B2_PotentialLoadPower)
                {
                    obj_Ecap.add_B2_potentialloadpower(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B4_NegotiableloadPower)
                {
                    obj_Ecap.add_B4_NegotiableloadPower(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B5_3_0_PowerLimitReason)
                {
                    obj_Ecap.add_B5_0_3_PowerLimitReaseon(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B6_3_5_Buffer_size)
                {
                    obj_Ecap.add_B6_3_5_Buffer_size(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B6_0_2_ConcurrentDataStreams)
                {
                    obj_Ecap.add_B6_0_2_ConcurrentDataStreams(val);
                }
                else
                {
                    // A tag that this packet does not know is logged as a payload-field error, and
                    // the field is skipped.
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                // The payload is re-read after every field, so the value returned is the one read
                // after the last field. Fields never given leave whatever the packet object holds
                // for them.
                retPayload = obj_Ecap.GetECAPPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the PLAP object from the three fields built by UpdatePtxPayloadData_PLAP, parsing
        /// every value as hex. The two reserved ranges are told apart by their B0 and B3-B4 display
        /// text.
        /// </summary>
        private byte[] GetPLAPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.PowerLossAccountingParametersTPT Obj_PLAP)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PLAPFieldType.Reserved)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:0)"))
                    {
                        Obj_PLAP.Add_B0_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B3-B4)"))
                    {
                        Obj_PLAP.Add_B3_B4_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PLAPFieldType.B1_B2_gcoilRX)
                {
                    // The coil value goes in as parsed, for example "12C" as 300; placing it in
                    // B1-B2 is up to Add_B1_B2_G_coil_RX.
                    Obj_PLAP.Add_B1_B2_G_coil_RX(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_PLAP.GetPowerLossAccountingParametersPacketPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the MPP XID object from the eight fields of UpdatePtxPayloadData_XID, parsing
        /// every value as hex. Selector, APP, UID and device identifier go by tag, and the four
        /// reserved ranges go by display text.
        /// </summary>
        private byte[] GetXIDPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.XID_TPT Obj_XID)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.XIDFieldType.B0_7_4_Selector)
                {
                    Obj_XID.add_B0_b4_7_Selector(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.XIDFieldType.Reserved)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b3:2)"))
                    {
                        Obj_XID.add_B0_b2_3_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-B3)"))
                    {
                        Obj_XID.add_B1_3_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B4-b7:7)"))
                    {
                        Obj_XID.add_B4_b7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B6-b2:0 B8-b7:0)"))
                    {
                        // The 19-bit reserved block spanning B6 to B8 is passed whole, for example
                        // "7FFFF" as 524287, and add_B6_8_Mfg_Rsvd receives it in one call.
                        Obj_XID.add_B6_8_Mfg_Rsvd(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.XIDFieldType.B0_1_APP)
                {
                    Obj_XID.add_B0_b1_APP(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.XIDFieldType.B0_0_UID)
                {
                    Obj_XID.add_B0_b0_UID(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.XIDFieldType.B4_5_6_Device_Identifier)
                {
                    // The 20-bit identifier arrives as one number, for example the preset "7FFF8"
                    // parsed as 524280. Splitting it over B4 to B6 is left to the setter.
                    Obj_XID.add_B4_5_6_Device_Identifier(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_XID.GetXIDPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the EDS object from its single bitmask field, parsed as hex, so "FFFF" sets all
        /// sixteen stream bits.
        /// </summary>
        private byte[] GetEDSPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.EnabledDataStream_TPT Obj_EDS)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.EDSFieldType.EnableDataStreamsField)
                {
                    Obj_EDS.Add_B0_B1_EnableDataStreams(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_EDS.GetEnabledDataStreamsPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the Cloak object from a selector and a reason field, both parsed as hex; there is
        /// no reserved branch.
        /// </summary>
        private byte[] GetCloakPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.Cloak_TPT obj_Cloak)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.CloakFieldType.B0_b4_7_Selector)
                {
                    obj_Cloak.Add_B0_b4_7_Selector(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.CloakFieldType.B0_b0_3_Reason)
                {
                    obj_Cloak.Add_B0_b0_3_Reason(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_Cloak.CloakPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the MPP error status object: error data by tag and the B0 b7:2 reserved range by
        /// display text. Values are always parsed as hex.
        /// </summary>
        private byte[] GetErrorStatusPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.Error_Status_TPT obj_Error_Status)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                // The constant is on the left of the comparison here; the test is the same int
                // equality as in the other methods.
                if ((int)QiDataResultsModel.Models.ErrorStatusFieldType.B0_B0_1_ErrorData == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_Error_Status.Add_B0_b0_1_Error(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ErrorStatusFieldType.Reserved)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:2)"))
                    {
                        obj_Error_Status.Add_B0_b2_7_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_Error_Status.ErrorStatusPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the identification object from major version, minor version and manufacturer code,
        /// all parsed as hex. For example, the builder's default "10E" becomes 270. The parameter
        /// name aside, the object is a PowerTransmitterIdentification.
        /// </summary>
        private byte[] GetPowerTransmitterIDPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.EPP.PowerTransmitterIdentification Obj_MQResult)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B0_b0_3_Minor_Version)
                {
                    Obj_MQResult.Add_B0_b0_3_MinorVersion(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B0_b7_4_Major_Version)
                {
                    Obj_MQResult.Add_B0_b7_4_MajorVersion(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B1_2_Manufacture_Code)
                {
                    Obj_MQResult.Add_B1_2_ManufactureCode(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                // The result is read from the object's m_PowerTransmitterIdentificatioObj member
                // after each field.
                retPayload = Obj_MQResult.m_PowerTransmitterIdentificatioObj;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the capability object. The load powers and the six B2 flags and fields go by tag,
        /// and two reserved ranges go by display text. Every value is parsed as hex, so the
        /// builder's default "1E" becomes 30.
        /// </summary>
        private byte[] GetPowerTransmitterCAPPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.EPP.PowerTransmitterCAP Obj_MQResult)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B0_b0_5_Negotiable_Load_Power)
                {
                    Obj_MQResult.Add_B0_b0_5_NegotiableLoadPower(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B1_b0_5_Potential_Load_Power)
                {
                    Obj_MQResult.Add_B1_b0_5_PotentialLoadPower(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.Reserved)
                {
                    // Only the texts "Reserved (B0-b7:6)" and "Reserved (B1-b7:6)" are recognised;
                    // any other reserved text goes to the reserved-field error log.
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:6)"))
                        Obj_MQResult.Add_B0_b7_6_Reserved(val);
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:6)"))
                        Obj_MQResult.Add_B1_b7_6_Reserved(val);
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_0_NRS)
                {
                    Obj_MQResult.Add_B2_0_NRS(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_1_WPID)
                {
                    Obj_MQResult.Add_B2_1_WPID(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_2_3_Buffer_Size)
                {
                    Obj_MQResult.Add_B2_2_3_BufferSize(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_5_OB)
                {
                    Obj_MQResult.Add_B2_5_OB(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_6_AR)
                {
                    Obj_MQResult.Add_B2_6_AR(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_7_Dup)
                {
                    Obj_MQResult.Add_B2_7_Dup(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_MQResult.m_PowerTransmitterCAPObj;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the XCAP object. Three reserved bytes or ranges are picked by display text, and
        /// the TPS, TDE and TDS values by tag. Every value is parsed as hex.
        /// </summary>
        private byte[] GetPowerTransmitterXCAPPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.EPP.PTXCAP Obj_PTxcap)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.Reserved)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:0)"))
                        Obj_PTxcap.AddReservedB0(val);
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:4)"))
                        Obj_PTxcap.AddReservedB1(val);
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B2-b7:0)"))
                        Obj_PTxcap.AddReservedB2(val);
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.TPS_Value)
                {
                    Obj_PTxcap.AddTPSValue(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.TDE_Value)
                {
                    Obj_PTxcap.AddTDEValue(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.PrxPacketFieldType.TDS_Value)
                {
                    Obj_PTxcap.AddTDSValue(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_PTxcap.m_PowerTransmitterXCAPObj;
            }
            return retPayload;
        }

        /// <summary>
        /// The NULL payload is a single reserved byte. Any other reserved text or field tag is
        /// logged and skipped.
        /// </summary>
        private byte[] GetNullPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.EPP.DataNotAvailable Obj_Null)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.NullFieldType.Reserved)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:0)"))
                        Obj_Null.Add_B0_Reserved(val);
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_Null.GetNullPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Charge status has one field. Its hex value goes to Add_B0_ChargeStatusValue, for example
        /// "64" as 100.
        /// </summary>
        private byte[] GetCHSPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.ChargeStatus Obj_CHS)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.CHSFieldType.ChargeStatusValue)
                {
                    Obj_CHS.Add_B0_ChargeStatusValue(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_CHS.GetCHSPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Regulation control status maps a selector and a status nibble, both parsed as hex.
        /// </summary>
        private byte[] GetRCSPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.RegulationCtrlStatus Obj_RCS)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.RCSFieldType.B7_4_Selector)
                {
                    Obj_RCS.Add_B0_7_4_Selector(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.RCSFieldType.B0_3_0_RegulationCtrlStatus)
                {
                    Obj_RCS.Add_B0_3_0_Status(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_RCS.GetRCSPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Estimated K maps a selector, the K value and one reserved range tagged Reserved_B1 and
        /// matched on "Reserved (B1-b7:4)".
        /// </summary>
        private byte[] GetKESTPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.EstimatedK Obj_KEST)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.KESTFieldType.B0_selector_Value)
                {
                    Obj_KEST.Add_B0_Selector(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.KESTFieldType.Reserved_B1)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:4)"))
                        Obj_KEST.Add_B1_Rsvd(val);
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.KESTFieldType.ESTIMATED_K)
                {
                    Obj_KEST.AddEstimatedKValue(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_KEST.GetKestPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Inverter voltage maps a selector, the Vinv value and one reserved range in B1 b7:6, all
        /// parsed as hex.
        /// </summary>
        private byte[] GetINVPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.InverterVoltage Obj_INV)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.INVFieldType.Selector_Value)
                {
                    Obj_INV.AddSelector(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.INVFieldType.Reserved_B1)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:6)"))
                        Obj_INV.AddReservedB1(val);
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.INVFieldType.Vinv)
                {
                    Obj_INV.AddVinvValue(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_INV.GetInvPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// The stream description request maps selector, stream number and type by tag, and two
        /// reserved ranges, B1 b7:4 and B2 b7:2, by display text.
        /// </summary>
        private byte[] GetSDSRPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.PTxSDSR Obj_sdsr)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SDSRFieldType.Selector_Value)
                {
                    Obj_sdsr.AddSelector(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SDSRFieldType.Reserved)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:4)"))
                        Obj_sdsr.AddB1Reserved(val);
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B2-b7:2)"))
                        Obj_sdsr.AddB2Reserved(val);
                    else
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SDSRFieldType.StreamNo)
                {
                    Obj_sdsr.AddStreamNo(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SDSRFieldType.Type)
                {
                    Obj_sdsr.AddTypeValue(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_sdsr.GetSDSRPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// SADC uses the ReservedB0 tag for both reserved ranges, so only the display text tells
        /// the B0 b7:3 range from the B1 b7:4 range. Request, stream number and parameter go by
        /// tag.
        /// </summary>
        private byte[] GetSADCPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.SimultaneousAuxilaryDataControl_PTX Obj_sadc)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SADCFieldType.ReservedB0)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:3)"))
                        Obj_sadc.Add_B0_SADC_Reserved(val);
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:4)"))
                        Obj_sadc.Add_B1_7_4_SADC_Reserved(val);
                    else
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SADCFieldType.SADCRequest)
                {
                    Obj_sadc.Add_B0_2_0_SADC_Request(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SADCFieldType.StreamNumber)
                {
                    Obj_sadc.Add_B1_3_0_SADC_StreamNumber(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SADCFieldType.Parameter)
                {
                    Obj_sadc.Add_B2_B3_SADC_Parameter(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_sadc.GetSADCPacketPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills a SADT object. Reserved and stream-number fields go by tag, and the data bytes
        /// come from fields tagged PayLoadB1 taken in list order. Values follow their Units through
        /// ConversionBasedOnUnit, so hex and decimal entries can be mixed.
        /// </summary>
        private byte[] GetSADTPayloadsData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.SimultaneousAuxiliaryDataTransport_PTx objSADT)
        {

            // Counts which data byte comes next, starting at 1 for B1.
            int count = 1;
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SADTFieldType.Reserved)
                {
                    objSADT.Add_B0_Reserved(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SADTFieldType.StreamNo)
                {
                    objSADT.Add_B0_streamNumber(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.SADTFieldType.PayLoadB1)
                {
                    // Only the first six PayLoadB1 fields are used. A seventh or later one is
                    // skipped without a log entry, and count stops at 7.
                    if (count <= 6)
                    {
                        // Every data field carries the same PayLoadB1 tag, so its place in the
                        // list decides its byte: the first goes to B1, the third to B3.
                        if (count == 1)
                            objSADT.Add_B1_PayLoad(val);
                        else if (count == 2)
                            objSADT.Add_B2_PayLoad(val);
                        else if (count == 3)
                            objSADT.Add_B3_PayLoad(val);
                        else if (count == 4)
                            objSADT.Add_B4_PayLoad(val);
                        else if (count == 5)
                            objSADT.Add_B5_PayLoad(val);
                        else if (count == 6)
                            objSADT.Add_B6_PayLoad(val);
                        // Advances only after a byte was stored. Reserved or stream-number fields
                        // between data fields therefore do not shift the byte numbering.
                        count += 1;
                    }
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                // Read after every field, so an empty list returns the array passed in, and a
                // partly filled list returns what the object holds so far.
                retPayload = objSADT.GetSimultaneousAuxiliaryDataTransportPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Builds the proprietary payload straight from the field list, one byte per ReservedField
        /// entry. For example, fields "1A" and "2B" give { 0x1A, 0x2B }. Fields with any other tag
        /// are logged and add no byte.
        /// </summary>
        private byte[] GetProprietaryPayload(List<QiDataResultsModel.Models.PtxPacketField> fieldList)
        {
            // This empty array is replaced on the next line, so the returned length always equals
            // the number of reserved fields, including zero.
            byte[] payload = new byte[] { };
            //Get Reserved Count
            var size_val = fieldList.Count(element => element.FieldEnumName == (int)QiDataResultsModel.Models.PropFieldType.ReservedField);
            // The array is sized by counting the reserved fields first, so no resizing happens
            // while it is being filled.
            payload = new byte[size_val];
            for (int i = 0; i < fieldList.Count; i++)
            {
                // Bytes are placed by list index i, so the nth field fills byte n when every field
                // is reserved.
                if (fieldList[i].FieldEnumName == (int)QiDataResultsModel.Models.PropFieldType.ReservedField)
                {
                    // Convert.ToUInt32 with base 16 throws on text that is not hex instead of
                    // returning 0. There is no local catch, so the exception reaches
                    // GetPayLoadByteArray's handler after the header has been added.
                    UInt32 temp_Val = Convert.ToUInt32(fieldList[i].SelectedValue, 16);
                    // The cast keeps only the low 8 bits, so "1FF" is stored as 0xFF.
                    payload[i] = (byte)temp_Val;
                }
                else
                {
                    // StaticHelpers is given null here, so the log names the method without
                    // exception details.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(null) + "CUSTOM MODE ERROR: Missing Reserved field in Proprietary packet payload");
                }
            }
            return payload;
        }

        /// <summary>
        /// Fills an ADT object from fields tagged NumberField, in list order. Each value follows
        /// its Units. Unlike most builders, this one has its own try/catch, so an exception is
        /// logged and the payload read after the last completed field is returned.
        /// </summary>
        private byte[] GetADTPayloadsData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.EPP.AuxiliaryDataTransport_PTx objADT)
        {
            try
            {
                // A 1-based position handed to AddADTPayload with each value.
                int numberCount = 1;
                for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                {
                    uint val = ConversionBasedOnUnit(qiPacketInfo, i);

                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ADTFieldType.NumberField)
                    {
                        // At most 27 values are taken, matching the largest ADT label; later
                        // NumberField entries are skipped without a log entry.
                        if (numberCount <= 27)
                        {
                            // The object gets both the value and its 1-based position, for example
                            // the third number field goes in as position 3.
                            objADT.AddADTPayload(val, numberCount);
                            numberCount = numberCount + 1;
                        }
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                    }
                    retPayload = objADT.GetAuxiliaryDataTransportPayload;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return retPayload;
        }

        /// <summary>
        /// ADC maps a request and a parameter field, both parsed as hex; it has no reserved branch.
        /// </summary>
        private byte[] GetADCPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.EPP.AuxiliaryDataControl_PTx Obj_adc)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                bool parseStatus_val = uint.TryParse(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, NumberStyles.HexNumber, null, out var val);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ADCFieldType.Request)
                {
                    Obj_adc.AddRequestField(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ADCFieldType.Parameter)
                {
                    Obj_adc.AddParameterField(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_adc.GetAuxiliaryDataControlPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the V2.2 error status object. Unlike GetErrorStatusPayloadData, values follow
        /// their Units, the reserved range is B0 b4:2 and bits 7:5 carry additional information.
        /// </summary>
        private byte[] GetErrorStatus25WPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.Error_Status_TPT obj_Error_Sts_25W)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if ((int)QiDataResultsModel.Models.ErrorStatusFieldType.B0_B0_1_ErrorData == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_Error_Sts_25W.Add_B0_b0_1_Error(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ErrorStatusFieldType.Reserved)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b4:2)"))
                    {
                        obj_Error_Sts_25W.Add_B0_b2_4_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ErrorStatusFieldType.B0_5_7_Additional_Information)
                {
                    obj_Error_Sts_25W.Add_B0_b5_7_Info(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_Error_Sts_25W.ErrorStsPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the V2.2 ECAP object from the fifteen-field list of UpdatePtxPayloadData_ECAP,
        /// with values following their Units. Seven reserved ranges are matched by text, and CAL
        /// and SRC each have a tag branch.
        /// </summary>
        private byte[] GetECAP25WPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.ECAP_TPT obj_Ecap)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B7_4_Selector)
                {
                    obj_Ecap.add_B0_7_4_Selector(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.Reserved)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b3:0)"))
                    {
                        obj_Ecap.add_B0_3_0_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:0)"))
                    {
                        obj_Ecap.add_B1_0_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B3-b7:0)"))
                    {
                        obj_Ecap.add_B3_0_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B5-b5:4)"))
                    {
                        // The two-bit reserved range in B5 sits between CAL at b6 and the power
                        // limit reason nibble.
                        obj_Ecap.add_B5_4_5_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B5-b7:7)"))
                    {
                        obj_Ecap.add_B5_b7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B6-b6:6)"))
                    {
                        obj_Ecap.add_B6_6_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B7-B8)"))
                    {
                        obj_Ecap.Add_B7_B8_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                    }
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B2_PotentialLoadPower)
                {
                    obj_Ecap.add_B2_potentialloadpower(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B4_NegotiableloadPower)
                {
                    obj_Ecap.add_B4_NegotiableloadPower(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B5_3_0_PowerLimitReason)
                {
                    obj_Ecap.add_B5_0_3_PowerLimitReaseon(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.Cal)
                {
                    // CAL is routed by tag, so its display text may change without affecting this
                    // mapping.
                    obj_Ecap.add_B5_b6_CAL(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B6_3_5_Buffer_size)
                {
                    obj_Ecap.add_B6_3_5_Buffer_size(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B6_0_2_ConcurrentDataStreams)
                {
                    obj_Ecap.add_B6_0_2_ConcurrentDataStreams(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.SRC)
                {
                    // SRC, the top bit of B6, is routed by its ECAPFieldType.SRC tag.
                    obj_Ecap.add_B6_7_SRC(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_Ecap.GetECAPPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the Mated Q Result object. The foreign object field goes by tag; the two reserved
        /// ranges share ReservedB0 and are split by their B0 b7:2 and B1-B3 display text.
        /// </summary>
        private byte[] GetMatedQResultPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.Mated_Q_Result Obj_MQResult)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                // The foreign object field has no Units, so ConversionBasedOnUnit parses its
                // SelectedValue as decimal.
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.MatedQFieldType.B0_0_ForeignObject)
                {
                    Obj_MQResult.Add_B0_b0_1_ForeignObj(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.MatedQFieldType.ReservedB0)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:2)"))
                    {
                        Obj_MQResult.Add_B0_b2_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-B3)"))
                    {
                        Obj_MQResult.Add_B1_3_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = Obj_MQResult.GetMatedQResult;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the calibration-enter response: reason bits 7:5, response bit 0, parameter A in B1
        /// bits 6:0, parameter B as all of B2, and two reserved ranges. Values follow their Units.
        /// </summary>
        private byte[] GetCALEnterRspPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.Enter_Calibration_Response obj_CalStartRsp)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if ((int)QiDataResultsModel.Models.CALStartType.B0_5_7_Reason == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_CalStartRsp.Add_B0_b5_7_Reason(val);
                }
                else if ((int)QiDataResultsModel.Models.CALStartType.B0_0_Response == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_CalStartRsp.Add_B0_b0_Response(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.CALStartType.Reserved)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b4:1)"))
                    {
                        obj_CalStartRsp.Add_B0_b1_4_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:7)"))
                    {
                        obj_CalStartRsp.Add_B1_b7_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.CALStartType.B1_0_6_ParameterA == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_CalStartRsp.Add_B1_b0_6_ParameterA(val);
                }
                else if ((int)QiDataResultsModel.Models.CALStartType.B2_0_7_ParameterB == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_CalStartRsp.Add_B2_b0_7_ParameterB(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_CalStartRsp.StartCalibration;
            }
            return retPayload;
        }

        /// <summary>
        /// The capture response has only a three-bit status and the B0 b7:3 reserved range.
        /// </summary>
        private byte[] GetCALCaptureRspPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.Calibration_Capture_Response obj_CalCaptureRsp)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if ((int)QiDataResultsModel.Models.CALCaptureType.Reserved == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:3)"))
                    {
                        obj_CalCaptureRsp.Add_B0_b3_7_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.CALCaptureType.B0_0_2_Status == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_CalCaptureRsp.Add_B0_b0_2_Status(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_CalCaptureRsp.CalibrationCapture;
            }
            return retPayload;
        }

        /// <summary>
        /// The operation response has the same shape as the capture response, with a B0 status and
        /// a B0 b7:3 reserved range, but it goes to a different packet object.
        /// </summary>
        private byte[] GetCALOpRspPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.Calibration_Operation_Response obj_CalOpRsp)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if ((int)QiDataResultsModel.Models.CALOperationType.Reserved == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:3)"))
                    {
                        obj_CalOpRsp.Add_B0_b3_7_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.CALOperationType.B0_0_2_Status == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_CalOpRsp.Add_B0_b0_2_Status(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_CalOpRsp.CalibrationOperation;
            }
            return retPayload;
        }

        /// <summary>
        /// Calibration capabilities map the B0 status and the CalMO bit by tag, and the reserved
        /// ranges B0 b7:3, B1 b7:1 and B2-B3 by display text.
        /// </summary>
        private byte[] GetCALCapPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.Calibration_Capabilities obj_CalCap)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if ((int)QiDataResultsModel.Models.CALCapType.Reserved == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:3)"))
                    {
                        obj_CalCap.Add_B0_b3_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:1)"))
                    {
                        obj_CalCap.Add_B1_b1_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B2-B3)"))
                    {
                        obj_CalCap.Add_B2_3_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.CALCapType.B0_0_2_Status == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_CalCap.Add_B0_b0_2_Status(val);
                }
                else if ((int)QiDataResultsModel.Models.CALCapType.B1_0_CalMO == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_CalCap.Add_B1_b0_0_CalMO(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_CalCap.Calibrationcapabilities;
            }
            return retPayload;
        }

        /// <summary>
        /// PLAP_2 maps the coil value in B1-B2 by tag and the reserved B0 byte and B3-B8 block by
        /// display text. Values follow their Units.
        /// </summary>
        private byte[] GetPlap2PayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.Power_Loss_Accounting_2_Parameters obj_PLA2)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if ((int)QiDataResultsModel.Models.PLA2Type.Reserved == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:0)"))
                    {
                        obj_PLA2.Add_B0_b0_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B3-B8)"))
                    {
                        obj_PLA2.Add_B3_B8_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.PLA2Type.B1_B2_2_gb_coil_Rx_pla2 == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_PLA2.Add_B1_B2_2_gb_coil_Rx_pla2(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_PLA2.Pla_2;
            }
            return retPayload;
        }

        /// <summary>
        /// Mode select status maps a two-bit status in B0 and a two-bit error code in B1, each with
        /// reserved bits 7:2 of its byte.
        /// </summary>
        private byte[] GetMSSPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.Mode_Select_Status obj_MSS)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if ((int)QiDataResultsModel.Models.MSS_Type.Reserved == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:2)"))
                    {
                        obj_MSS.Add_B0_b2_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:2)"))
                    {
                        obj_MSS.Add_B1_b2_7_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.MSS_Type.B0_b0_1_MSS_Status == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MSS.Add_B0_b0_1_Status(val);
                }
                else if ((int)QiDataResultsModel.Models.MSS_Type.B1_b0_1_Error_Code == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MSS.Add_B1_b0_1_ErrCode(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_MSS.MSS;
            }
            return retPayload;
        }

        /// <summary>
        /// Mode capability spreads flags over three bytes. B0 holds the active main mode and active
        /// aux, B1 the NPM and CPM flags with their aux forms, and B2 the HPM, HPM aux and LLPM
        /// flags. Seven reserved ranges, matched by text, fill the gaps.
        /// </summary>
        private byte[] GetMCPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.Mode_Cap obj_MC)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);

                if ((int)QiDataResultsModel.Models.MC_Type.Reserved == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:5)"))
                    {
                        obj_MC.Add_B0_b5_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b2:1)"))
                    {
                        obj_MC.Add_B0_b1_2_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:6)"))
                    {
                        obj_MC.Add_B1_b6_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b3:2)"))
                    {
                        obj_MC.Add_B1_b2_3_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B2-b7:6)"))
                    {
                        obj_MC.Add_B2_b6_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B2-b3:1)"))
                    {
                        obj_MC.Add_B2_b1_3_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B3-B4)"))
                    {
                        // "Reserved (B3-B4)" is a two-byte block, yet it is handed to
                        // Add_B3_Reserved.
                        obj_MC.Add_B3_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.MC_Type.B0_b3_4_Active_main_mode == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MC.Add_B0_b3_4_ActiveMainMode(val);
                }
                else if ((int)QiDataResultsModel.Models.MC_Type.B0_b0_Active_Aux == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MC.Add_B0_b0_ActiveAux(val);
                }
                else if ((int)QiDataResultsModel.Models.MC_Type.B1_b5_NPM_Aux == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MC.Add_B1_b5_NPM_Aux(val);
                }
                else if ((int)QiDataResultsModel.Models.MC_Type.B1_b4_NPM == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MC.Add_B1_b4_NPM(val);
                }
                else if ((int)QiDataResultsModel.Models.MC_Type.B1_b1_CPM_Aux == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MC.Add_B1_b1_CPM_AUX(val);
                }
                else if ((int)QiDataResultsModel.Models.MC_Type.B1_b0_CPM == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MC.Add_B1_b0_CPM(val);
                }
                else if ((int)QiDataResultsModel.Models.MC_Type.B2_b5_HPM_Aux == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MC.Add_B2_b5_HPM_Aux(val);
                }
                else if ((int)QiDataResultsModel.Models.MC_Type.B2_b4_HPM == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MC.Add_B2_b4_HPM(val);
                }
                else if ((int)QiDataResultsModel.Models.MC_Type.B2_b0_LLPM == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MC.Add_B2_b0_LLPM(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_MC.MC;
            }
            return retPayload;
        }

        /// <summary>
        /// End power transfer request maps one reason bit and the seven reserved bits above it.
        /// </summary>
        private byte[] GetEPTRPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.End_Power_Transfer_Request obj_EPTR)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if ((int)QiDataResultsModel.Models.EPTR_Type.Reserved == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:1)"))
                    {
                        obj_EPTR.Add_B0_b1_7_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.EPTR_Type.B0_0_Reason == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_EPTR.Add_B0_b0_Reason(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_EPTR.EPTR;
            }
            return retPayload;
        }

        /// <summary>
        /// MSN maps the main mode in bits 4:3 of B0 by tag, and the reserved bits above and below
        /// it by display text.
        /// </summary>
        private byte[] GetMSNPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.MSN obj_MSN)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if ((int)QiDataResultsModel.Models.MSN_Type.Reserved == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:5)"))
                    {
                        obj_MSN.Add_B0_b5_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b2:0)"))
                    {
                        obj_MSN.Add_B0_b0_2_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.MSN_Type.B0_b3_4_main_mode == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MSN.AddMainModeVal(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_MSN.MSNObj;
            }
            return retPayload;
        }

        /// <summary>
        /// GET request maps the parameter value by tag; the reserved B0 byte and B1 b7:5 bits share
        /// ReservedB0 and are split by display text.
        /// </summary>
        private byte[] GetPTxGetRequestPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP.PTxGetRequest obj_PTxGetRequest)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);

                if ((int)QiDataResultsModel.Models.PTxGetReqMP_Type.ReservedB0 == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:0)"))
                    {
                        obj_PTxGetRequest.AddReservedB0(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-b7:5)"))
                    {
                        obj_PTxGetRequest.AddReservedB1(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.PTxGetReqMP_Type.ParameterVal == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_PTxGetRequest.AddParameterValue(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_PTxGetRequest.GetPTxGetRequestPayload;
            }
            return retPayload;
        }

        /// <summary>
        /// dP calibration maps the unavailable bit, alpha in B1-B2 and beta in B3-B4 by tag, and
        /// bits 7:1 of B0 as reserved.
        /// </summary>
        private byte[] GetDPCALPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.DPCAL_Param obj_DPCAL)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if ((int)QiDataResultsModel.Models.dPCalParamType.Reserved == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:1)"))
                    {
                        obj_DPCAL.Add_B0_b1_7_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.dPCalParamType.B0_0_Unavailable == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_DPCAL.Add_B0_b0_Unavailable(val);
                }
                else if ((int)QiDataResultsModel.Models.dPCalParamType.B1_2_dP_Loss_Alpha == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_DPCAL.Add_B1_2_dPLossAlpha(val);
                }
                else if ((int)QiDataResultsModel.Models.dPCalParamType.B3_4_dP_Loss_Beta == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_DPCAL.Add_B3_4_dPLossBeta(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_DPCAL.Calibration_Parameter;
            }
            return retPayload;
        }

        /// <summary>
        /// Mode-X capability maps twelve whole-byte fields, B0 to B11, one setter each; any other
        /// tag, reserved ones included, is logged as a payload error.
        /// </summary>
        private byte[] GetMXCPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.ModeX_Cap obj_MXC)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);

                if ((int)QiDataResultsModel.Models.MXC_Type.B0_b7_0_CPMVoltageRef0 == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B0_b7_0_CPMVoltageRef0(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B1_b7_0_CPMVoltageRef1 == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B1_b7_0_CPMVoltageRef1(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B2_b7_0_Continuous_Power_Mode == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B2_b7_0_Continuous_Power_Mode(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B3_b7_0_LPMVoltageRef0 == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B3_b7_0_LPMVoltageRef0(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B4_b7_0_LPMVoltageRef1 == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B4_b7_0_LPMVoltageRef1(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B5_b7_0_Low_Power_Mode == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B5_b7_0_Low_Power_Mode(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B6_b7_0_NPMVoltageRef0 == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B6_b7_0_NPMVoltageRef0(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B7_b7_0_NPMVoltageRef1 == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B7_b7_0_NPMVoltageRef1(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B8_b7_0_Nominal_Power_Mode == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B8_b7_0_Nominal_Power_Mode(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B9_b7_0_HPMVoltageRef0 == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B9_b7_0_HPMVoltageRef0(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B10_b7_0_HPMVoltageRef1 == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B10_b7_0_HPMVoltageRef1(val);
                }
                else if ((int)QiDataResultsModel.Models.MXC_Type.B11_b7_0_High_Voltage_Power_Mode == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_MXC.Add_B11_b7_0_High_Power_Mode(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_MXC.MXC;
            }
            return retPayload;
        }

        /// <summary>
        /// Gain measurement parameters hold three coefficients, each over two bytes (B1-B0, B3-B2,
        /// B5-B4), and reserved bits 7:3 of B0, B2 and B4.
        /// </summary>
        private byte[] Get_Gain_Measurement_Parameters_PayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT.MPP_V2_2.Gain_Measurement_Parameters obj_GMP)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);

                if ((int)QiDataResultsModel.Models.GainCalParamType.Reserved == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b7:3)"))
                    {
                        obj_GMP.Add_B0_b3_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B2-b7:3)"))
                    {
                        obj_GMP.Add_B2_b3_7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B4-b7:3)"))
                    {
                        obj_GMP.Add_B4_b3_7_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if ((int)QiDataResultsModel.Models.GainCalParamType.B1_B0_G_NPM_CO == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_GMP.Add_B1_B0_G_NPM_CO(val);
                }
                else if ((int)QiDataResultsModel.Models.GainCalParamType.B3_B2_G_HPM_CO == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_GMP.Add_B3_B2_G_HPM_CO(val);
                }
                else if ((int)QiDataResultsModel.Models.GainCalParamType.B5_B4_G_CPM_CO == qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName)
                {
                    obj_GMP.Add_B5_B4_G_CPM_CO(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_GMP.GainMeasurementParameter;
            }
            return retPayload;
        }

        /// <summary>
        /// Fills the 50W ECAP object with the same tag branches as the V2.2 variant, CAL and SRC
        /// included. Only five reserved texts are recognised; any other reserved text goes to the
        /// reserved-field error log.
        /// </summary>
        private byte[] GetECAP50WPayloadData(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, byte[] retPayload, PacketModuleLib.MPP_TPT._50W.ECAP_TPT obj_Ecap)
        {
            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
            {
                uint val = ConversionBasedOnUnit(qiPacketInfo, i);
                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B7_4_Selector)
                {
                    obj_Ecap.add_B0_7_4_Selector(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.Reserved)
                {
                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B0-b3:0)"))
                    {
                        obj_Ecap.add_B0_3_0_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B5-b5:4)"))
                    {
                        obj_Ecap.add_B5_4_5_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B5-b7:7)"))
                    {
                        obj_Ecap.add_B5_b7_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B6-b6:6)"))
                    {
                        obj_Ecap.add_B6_6_Reserved(val);
                    }
                    else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B7-B8)"))
                    {
                        obj_Ecap.Add_B7_B8_Reserved(val);
                    }
                    else
                    {
                        UpdateErrorMsgonMissingFields(qiPacketInfo, true);
                    }
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B2_PotentialLoadPower)
                {
                    obj_Ecap.add_B2_potentialloadpower(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B4_NegotiableloadPower)
                {
                    obj_Ecap.add_B4_NegotiableloadPower(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B5_3_0_PowerLimitReason)
                {
                    obj_Ecap.add_B5_0_3_PowerLimitReaseon(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.Cal)
                {
                    obj_Ecap.add_B5_b6_CAL(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B6_3_5_Buffer_size)
                {
                    obj_Ecap.add_B6_3_5_Buffer_size(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.B6_0_2_ConcurrentDataStreams)
                {
                    obj_Ecap.add_B6_0_2_ConcurrentDataStreams(val);
                }
                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiDataResultsModel.Models.ECAPFieldType.SRC)
                {
                    obj_Ecap.add_B6_7_SRC(val);
                }
                else
                {
                    UpdateErrorMsgonMissingFields(qiPacketInfo, false);
                }
                retPayload = obj_Ecap.GetECAPPayload;
            }
            return retPayload;
        }

        #region General Payload
        /// <summary>
        /// Public so other callers can log the same message. For example, isReserved true with a
        /// packet label of "XID (0x8F)" logs "CUSTOM MODE ERROR: Reserved fields are not set
        /// correctly for PTx: XID (0x8F) packet, PRx: " followed by the PRx name. It only logs; the
        /// payload is built on without that field.
        /// </summary>
        public void UpdateErrorMsgonMissingFields(QiDataResultsModel.Models.QiTptPacketInfoModel qiPacketInfo, bool isReserved = false)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"CUSTOM MODE ERROR: {(isReserved ? "Reserved" : "Payload")} fields are not set correctly for PTx: {qiPacketInfo.PacketStrength} packet, PRx: {qiPacketInfo.PrxPacketName}");
        }
        #endregion

        #endregion
        #region TESTED PACKETS PTX
        #region PT ID

        /// <summary>
        /// Returns three identification fields, each with FieldLength 3 and PacketName "ID (0x30)".
        /// The major and minor version share byte 0 and the manufacturer code fills B1-B2.
        /// </summary>
        public List<QiDataResultsModel.Models.PtxPacketField> UpdatePtxPayloadData_PT_ID(string refPrxPacketName)
        {
            List<QiDataResultsModel.Models.PtxPacketField> PacketFieldsList = new List<QiDataResultsModel.Models.PtxPacketField>() { };
            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_MAJ_VER = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_MAJ_VER.FieldName = "Major Version";
            element_PrxPktData_MAJ_VER.FieldDisplayString = "Major Version (B0-b7:4)";
            // Typed as a combo box yet given no entries, so the value is carried by SelectedValue
            // with a 0 to 0x0F range like a numeric field.
            element_PrxPktData_MAJ_VER.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            element_PrxPktData_MAJ_VER.DefaultValue = "2";
            element_PrxPktData_MAJ_VER.Units = "hex";
            element_PrxPktData_MAJ_VER.MinValue = "0";
            element_PrxPktData_MAJ_VER.MaxValue = "0F";
            element_PrxPktData_MAJ_VER.Multipliers = "";
            element_PrxPktData_MAJ_VER.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_MAJ_VER.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B0_b7_4_Major_Version;
            element_PrxPktData_MAJ_VER.ElementId = 0;
            // The preset "2" parses as hex to 2, so the high nibble of B0 carries version 2 unless
            // edited.
            element_PrxPktData_MAJ_VER.SelectedValue = "2";
            element_PrxPktData_MAJ_VER.PacketName = "ID (0x30)";
            element_PrxPktData_MAJ_VER.FieldLength = 3;
            element_PrxPktData_MAJ_VER.editable = true;
            element_PrxPktData_MAJ_VER.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_MAJ_VER);


            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_MIN_VER = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_MIN_VER.FieldName = "Minor Version";
            element_PrxPktData_MIN_VER.FieldDisplayString = "Minor Version (B0-b3:0)";
            element_PrxPktData_MIN_VER.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            element_PrxPktData_MIN_VER.DefaultValue = "0";
            element_PrxPktData_MIN_VER.Units = "hex";
            element_PrxPktData_MIN_VER.MinValue = "0";
            // The minor version takes the low nibble of B0, so its range is 0 to 0x0F, the same as
            // the major version.
            element_PrxPktData_MIN_VER.MaxValue = "0F";
            element_PrxPktData_MIN_VER.Multipliers = "";
            element_PrxPktData_MIN_VER.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_MIN_VER.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B0_b0_3_Minor_Version;
            element_PrxPktData_MIN_VER.ElementId = 0;
            element_PrxPktData_MIN_VER.SelectedValue = "0";
            element_PrxPktData_MIN_VER.PacketName = "ID (0x30)";
            element_PrxPktData_MIN_VER.FieldLength = 3;
            element_PrxPktData_MIN_VER.editable = true;
            element_PrxPktData_MIN_VER.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_MIN_VER);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_MAN_CODE = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_MAN_CODE.FieldName = "Manufacturer Code";
            element_PrxPktData_MAN_CODE.FieldDisplayString = "Manufacturer Code (B1-B2)";
            element_PrxPktData_MAN_CODE.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            // Preset to "10E" in both DefaultValue and SelectedValue;
            // GetPowerTransmitterIDPayloadData parses it as hex, giving 270.
            element_PrxPktData_MAN_CODE.DefaultValue = "10E";
            element_PrxPktData_MAN_CODE.Units = "hex";
            element_PrxPktData_MAN_CODE.MinValue = "0";
            element_PrxPktData_MAN_CODE.MaxValue = "FFFF";
            element_PrxPktData_MAN_CODE.Multipliers = "";
            element_PrxPktData_MAN_CODE.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_MAN_CODE.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B1_2_Manufacture_Code;
            element_PrxPktData_MAN_CODE.ElementId = 0;
            element_PrxPktData_MAN_CODE.SelectedValue = "10E";
            element_PrxPktData_MAN_CODE.PacketName = "ID (0x30)";
            element_PrxPktData_MAN_CODE.FieldLength = 3;
            element_PrxPktData_MAN_CODE.editable = true;
            element_PrxPktData_MAN_CODE.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_MAN_CODE);

            return PacketFieldsList;
        }
        #endregion
        #region PT CAP

        /// <summary>
        /// Returns ten capability fields, each with FieldLength 10 and PacketName "CAP (0x31)".
        /// Byte 0 holds two reserved bits above a six-bit negotiable load power, and byte 1 repeats
        /// that layout for potential load power. Byte 2 packs Dup at b7, AR at b6, OB at b5, a
        /// three-bit buffer size at b4:2, WPID at b1 and NRS at b0.
        /// </summary>
        public List<QiDataResultsModel.Models.PtxPacketField> UpdatePtxPayloadData_PT_CAP(string refPrxPacketName)
        {
            List<QiDataResultsModel.Models.PtxPacketField> PacketFieldsList = new List<QiDataResultsModel.Models.PtxPacketField>() { };

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Rsvd_0 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Rsvd_0.FieldName = "Reserved";
            element_PrxPktData_Rsvd_0.FieldDisplayString = "Reserved(B0 - b7:6)";
            element_PrxPktData_Rsvd_0.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            element_PrxPktData_Rsvd_0.DefaultValue = "0";
            element_PrxPktData_Rsvd_0.Units = "hex";
            element_PrxPktData_Rsvd_0.MinValue = "0";
            element_PrxPktData_Rsvd_0.MaxValue = "3";
            element_PrxPktData_Rsvd_0.Multipliers = "";
            element_PrxPktData_Rsvd_0.ComboBoxEntries = new List<string>() { };
            // Both reserved fields of this packet use the single PrxPacketFieldType.Reserved tag,
            // so only their display text lets GetPowerTransmitterCAPPayloadData tell them apart.
            element_PrxPktData_Rsvd_0.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.Reserved;
            element_PrxPktData_Rsvd_0.ElementId = 0;
            element_PrxPktData_Rsvd_0.SelectedValue = "0";
            element_PrxPktData_Rsvd_0.PacketName = "CAP (0x31)";
            element_PrxPktData_Rsvd_0.FieldLength = 10;
            element_PrxPktData_Rsvd_0.editable = true;
            element_PrxPktData_Rsvd_0.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Rsvd_0);


            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_NLP = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_NLP.FieldName = "Negotiable Load Power";
            element_PrxPktData_NLP.FieldDisplayString = "Negotiable Load Power (B0-b5:b0)";
            element_PrxPktData_NLP.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            element_PrxPktData_NLP.DefaultValue = "1E";
            element_PrxPktData_NLP.Units = "hex";
            element_PrxPktData_NLP.MinValue = "0";
            // Six bits b5..b0 give the 0x3F maximum. The preset "1E" parses as hex to 30.
            element_PrxPktData_NLP.MaxValue = "3F";
            element_PrxPktData_NLP.Multipliers = "";
            element_PrxPktData_NLP.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_NLP.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B0_b0_5_Negotiable_Load_Power;
            element_PrxPktData_NLP.ElementId = 0;
            element_PrxPktData_NLP.SelectedValue = "1E";
            element_PrxPktData_NLP.PacketName = "CAP (0x31)";
            element_PrxPktData_NLP.FieldLength = 10;
            element_PrxPktData_NLP.editable = true;
            element_PrxPktData_NLP.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_NLP);


            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Rsvd_2 = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Rsvd_2.FieldName = "Reserved";
            element_PrxPktData_Rsvd_2.FieldDisplayString = "Reserved (B1-b7:6)";
            element_PrxPktData_Rsvd_2.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            element_PrxPktData_Rsvd_2.DefaultValue = "0";
            element_PrxPktData_Rsvd_2.Units = "hex";
            element_PrxPktData_Rsvd_2.MinValue = "0";
            element_PrxPktData_Rsvd_2.MaxValue = "3";
            element_PrxPktData_Rsvd_2.Multipliers = "";
            element_PrxPktData_Rsvd_2.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Rsvd_2.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.Reserved;
            element_PrxPktData_Rsvd_2.ElementId = 0;
            element_PrxPktData_Rsvd_2.SelectedValue = "0";
            element_PrxPktData_Rsvd_2.PacketName = "CAP (0x31)";
            element_PrxPktData_Rsvd_2.FieldLength = 10;
            element_PrxPktData_Rsvd_2.editable = true;
            element_PrxPktData_Rsvd_2.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Rsvd_2);


            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_PLP = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_PLP.FieldName = "Potential Load Power";
            // The same six-bit layout as the negotiable load power, one byte later, preset to
            // "1E", which is 30.
            element_PrxPktData_PLP.FieldDisplayString = "Potential Load Power (B1-b5:b0)";
            element_PrxPktData_PLP.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            element_PrxPktData_PLP.DefaultValue = "1E";
            element_PrxPktData_PLP.Units = "hex";
            element_PrxPktData_PLP.MinValue = "0";
            element_PrxPktData_PLP.MaxValue = "3F";
            element_PrxPktData_PLP.Multipliers = "";
            element_PrxPktData_PLP.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_PLP.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B1_b0_5_Potential_Load_Power;
            element_PrxPktData_PLP.ElementId = 0;
            element_PrxPktData_PLP.SelectedValue = "1E";
            element_PrxPktData_PLP.PacketName = "CAP (0x31)";
            element_PrxPktData_PLP.FieldLength = 10;
            element_PrxPktData_PLP.editable = true;
            element_PrxPktData_PLP.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_PLP);

            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_Dup = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_Dup.FieldName = "Dup";
            element_PrxPktData_Dup.FieldDisplayString = "Dup (B2-b7:7)";
            element_PrxPktData_Dup.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            element_PrxPktData_Dup.DefaultValue = "0";
            element_PrxPktData_Dup.Units = "hex";
            element_PrxPktData_Dup.MinValue = "0";
            // Dup is the single top bit of byte 2, so it ranges from 0 to 1.
            element_PrxPktData_Dup.MaxValue = "1";
            element_PrxPktData_Dup.Multipliers = "";
            element_PrxPktData_Dup.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_Dup.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_7_Dup;
            element_PrxPktData_Dup.ElementId = 0;
            element_PrxPktData_Dup.SelectedValue = "0";
            element_PrxPktData_Dup.PacketName = "CAP (0x31)";
            element_PrxPktData_Dup.FieldLength = 10;
            element_PrxPktData_Dup.editable = true;
            element_PrxPktData_Dup.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_Dup);


            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_AR = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_AR.FieldName = "AR";
            element_PrxPktData_AR.FieldDisplayString = "AR(B2-b6:6)";
            element_PrxPktData_AR.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            // "01" parses as hex to 1, so AR starts set while the other one-bit flags start at 0.
            element_PrxPktData_AR.DefaultValue = "01";
            element_PrxPktData_AR.Units = "hex";
            element_PrxPktData_AR.MinValue = "0";
            element_PrxPktData_AR.MaxValue = "1";
            element_PrxPktData_AR.Multipliers = "";
            element_PrxPktData_AR.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_AR.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_6_AR;
            element_PrxPktData_AR.ElementId = 0;
            element_PrxPktData_AR.SelectedValue = "01";
            element_PrxPktData_AR.PacketName = "CAP (0x31)";
            element_PrxPktData_AR.FieldLength = 10;
            element_PrxPktData_AR.editable = true;
            element_PrxPktData_AR.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_AR);


            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_OB = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_OB.FieldName = "OB";
            element_PrxPktData_OB.FieldDisplayString = "OB(B2-b5:5)";
            element_PrxPktData_OB.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.NumericTextOnly;
            element_PrxPktData_OB.DefaultValue = "0";
            element_PrxPktData_OB.Units = "hex";
            element_PrxPktData_OB.MinValue = "0";
            element_PrxPktData_OB.MaxValue = "1";
            element_PrxPktData_OB.Multipliers = "";
            element_PrxPktData_OB.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_OB.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_5_OB;
            element_PrxPktData_OB.ElementId = 0;
            element_PrxPktData_OB.SelectedValue = "0";
            element_PrxPktData_OB.PacketName = "CAP (0x31)";
            element_PrxPktData_OB.FieldLength = 10;
            element_PrxPktData_OB.editable = true;
            element_PrxPktData_OB.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_OB);


            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_BS = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_BS.FieldName = "Buffer Size";
            element_PrxPktData_BS.FieldDisplayString = "Buffer Size(B2-b4:2)";
            element_PrxPktData_BS.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            // "07" parses to 7, the largest value three bits b4..b2 can hold.
            element_PrxPktData_BS.DefaultValue = "07";
            element_PrxPktData_BS.Units = "hex";
            element_PrxPktData_BS.MinValue = "0";
            element_PrxPktData_BS.MaxValue = "7";
            element_PrxPktData_BS.Multipliers = "";
            element_PrxPktData_BS.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_BS.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_2_3_Buffer_Size;
            element_PrxPktData_BS.ElementId = 0;
            element_PrxPktData_BS.SelectedValue = "07";
            element_PrxPktData_BS.PacketName = "CAP (0x31)";
            element_PrxPktData_BS.FieldLength = 10;
            element_PrxPktData_BS.editable = true;
            element_PrxPktData_BS.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_BS);


            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_WPID = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_WPID.FieldName = "WPID";
            // WPID sits at b1, between the buffer size and NRS.
            element_PrxPktData_WPID.FieldDisplayString = "WPID(B2-b1:1)";
            element_PrxPktData_WPID.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            element_PrxPktData_WPID.DefaultValue = "0";
            element_PrxPktData_WPID.Units = "hex";
            element_PrxPktData_WPID.MinValue = "0";
            element_PrxPktData_WPID.MaxValue = "1";
            element_PrxPktData_WPID.Multipliers = "";
            element_PrxPktData_WPID.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_WPID.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_1_WPID;
            element_PrxPktData_WPID.ElementId = 0;
            element_PrxPktData_WPID.SelectedValue = "0";
            element_PrxPktData_WPID.PacketName = "CAP (0x31)";
            element_PrxPktData_WPID.FieldLength = 10;
            element_PrxPktData_WPID.editable = true;
            element_PrxPktData_WPID.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_WPID);


            QiDataResultsModel.Models.PtxPacketField element_PrxPktData_NRS = new QiDataResultsModel.Models.PtxPacketField();
            element_PrxPktData_NRS.FieldName = "NRS";
            // NRS is bit 0 of byte 2, the last of the eight bits packed into that byte.
            element_PrxPktData_NRS.FieldDisplayString = "NRS(B2-b0:0)";
            element_PrxPktData_NRS.FieldType = (int)QiDataResultsModel.Models.PtxFieldType.ComboBox;
            element_PrxPktData_NRS.DefaultValue = "0";
            element_PrxPktData_NRS.Units = "hex";
            element_PrxPktData_NRS.MinValue = "0";
            element_PrxPktData_NRS.MaxValue = "1";
            element_PrxPktData_NRS.Multipliers = "";
            element_PrxPktData_NRS.ComboBoxEntries = new List<string>() { };
            element_PrxPktData_NRS.FieldEnumName = (int)QiDataResultsModel.Models.PrxPacketFieldType.B2_0_NRS;
            element_PrxPktData_NRS.ElementId = 0;
            element_PrxPktData_NRS.SelectedValue = "0";
            element_PrxPktData_NRS.PacketName = "CAP (0x31)";
            element_PrxPktData_NRS.FieldLength = 10;
            element_PrxPktData_NRS.editable = true;
            element_PrxPktData_NRS.refPrxPktName = refPrxPacketName;
            PacketFieldsList.Add(element_PrxPktData_NRS);

            return PacketFieldsList;
        }
        #endregion
        #endregion
    }
}
