/*
 * Builds the editable field list for a Specific Request (0x20) packet from a chosen request kind
 * and one parameter string. UpdateSpecificRequestPayload first creates the one-byte Request
 * selector and marks which of its 23 combo entries is chosen. It then appends seven byte-1 fields
 * whose order and isValid flags depend on the request kind. Guaranteed_Power, FSK_Parameters and
 * Maximum_Power each put their own byte-1 fields first, and every other kind puts the whole-byte
 * Request Parameter first. Each call allocates a new list and new field objects and keeps no state
 * between calls, so no field object is shared between two returned lists.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_MPP_TPR
    {
        /// <summary>
        /// Returns eight fields in every case: the Request field at index 0, then seven fields
        /// describing byte 1. fieldEnum chooses the selected combo entry and the order of the
        /// byte-1 fields. Request_Param is copied as text into the default and selected value of
        /// every non-reserved byte-1 field, while the reserved fields get "0". Example:
        /// Maximum_Power with "12" gives Request ("Maximum Power(0x04)", index "4"), Maximum Power
        /// Value "12", Reserved(B1-b7:6) "0", Guranteed Power Value "12", Depth "12", Polarity
        /// "12", Reserved(B1-b7:3) "0", Request Parameter "12".
        /// </summary>
        public List<QiPacketField> UpdateSpecificRequestPayload(SpecificRequestField fieldEnum, string Request_Param)
        {
            // Fields are appended in the order of the Add calls below, which is why each branch
            // writes out its fields in a different sequence rather than sharing one block.
            List<QiPacketField> specificDataFields;
            specificDataFields = new List<QiPacketField>();
            // The Request field is built the same way for every fieldEnum except for its two
            // selection properties, which the if/else chain below fills in.
            QiPacketField requestField = new QiPacketField();
            requestField.FieldName = "Request";
            // The parenthesised text reads as byte 0, bits 7 to 0, in the same notation the byte-1
            // fields use, such as "B1-b5:0" for bits 5 to 0 of byte 1.
            requestField.FieldDisplayString = "Request(B0-b7:0)";
            // This is the only field built with FieldType 2 and a non-empty ComboBoxEntries list;
            // every byte-1 field uses FieldType 1 with an empty list.
            requestField.FieldType = 2;
            requestField.DefaultValue = "";
            requestField.Units = "";
            // MinValue and MaxValue are held as strings; "0" to "255" spans every value an 8-bit
            // field can hold, matching b7:0 in the display string.
            requestField.MinValue = "0";
            requestField.MaxValue = "255";
            requestField.Multipliers = "";
            // A label's position in this list, not the hex code in its text, is what
            // SelectedComboBoxEntryIndex records below. The codes run in order only up to 0x05,
            // then the list jumps to a single Reserved(0xEF) entry and then 0xF0 through 0xFF.
            // Inserting or reordering an entry shifts every index string set in the chain below.
            requestField.ComboBoxEntries = new List<string>() { "End Negotiation(0x00)","Guaranteed Power(0x01)",
                    "Received Power Packet Type(0x02)"
                   ,"FSK parameters(0x03)","Maximum Power(0x04)"
                   ,"Reserved(0x05)","Reserved(0xEF)"
                   ,"Proprietary(0xF0)"
                   ,"Proprietary(0xF1)"
                   ,"Proprietary(0xF2)"
                   ,"Proprietary(0xF3)"
                   ,"Proprietary(0xF4)"
                   ,"Proprietary(0xF5)"
                   ,"Proprietary(0xF6)"
                   ,"Proprietary(0xF7)"
                    ,"Proprietary(0xF8)"
                   ,"Proprietary(0xF9)"
                   ,"Proprietary(0xFA)"
                   ,"Proprietary(0xFB)"
                   ,"Proprietary(0xFC)"
                   ,"Proprietary(0xFD)"
                   ,"Proprietary(0xFE)"
                   ,"Proprietary(0xFF)" };
            // Each kind of field keeps one FieldEnumName across all four branches: 25 for Request,
            // 28 for Guranteed Power Value, 26 for Request Parameter, 30 for Maximum Power Value,
            // 9 for Depth, 8 for Polarity and 1 for both Reserved fields.
            requestField.FieldEnumName = 25;
            requestField.ElementId = 0;
            // SelectedValue stays empty on this field; this method records the choice only in
            // SelectedComboBox and SelectedComboBoxEntryIndex.
            requestField.SelectedValue = "";
            // The concatenation yields "Specific Request (0x20)", and the same string is assigned
            // to every field in the returned list.
            requestField.PacketName = "Specific Request (" + "0x20" + ")";
            // The Request field is the only one with FieldLength 1; every byte-1 field below is
            // given 7.
            requestField.FieldLength = 1;
            // Each branch sets the label and its index as a matching pair. If fieldEnum matches
            // none of the listed values, neither property is set here and both keep whatever
            // QiPacketField starts with, while the byte-1 fields still come from the final else
            // branch.
            if (fieldEnum == SpecificRequestField.End_Negotiation)
            {
                requestField.SelectedComboBox = "End Negotiation(0x00)";

                // The index is stored as a string holding the entry's zero-based position in
                // ComboBoxEntries; "End Negotiation(0x00)" is entry 0.
                requestField.SelectedComboBoxEntryIndex = "0";

            }
            else if (fieldEnum == SpecificRequestField.Guaranteed_Power)
            {
                // Guaranteed_Power is one of three values that also get a dedicated branch for the
                // byte-1 fields further down.
                requestField.SelectedComboBox = "Guaranteed Power(0x01)";

                requestField.SelectedComboBoxEntryIndex = "1";
            }
            else if (fieldEnum == SpecificRequestField.Received_Power_Packet_Type)
            {
                // Received_Power_Packet_Type has no byte-1 branch of its own, so its remaining
                // fields come from the final else branch with Request Parameter first.
                requestField.SelectedComboBox = "Received Power Packet Type(0x02)";

                requestField.SelectedComboBoxEntryIndex = "2";
            }
            else if (fieldEnum == SpecificRequestField.FSK_Parameters)
            {
                // The label matches the ComboBoxEntries text character for character, including
                // the lower-case p in parameters.
                requestField.SelectedComboBox = "FSK parameters(0x03)";
                requestField.SelectedComboBoxEntryIndex = "3";

            }
            else if (fieldEnum == SpecificRequestField.Maximum_Power)
            {
                // The same fieldEnum value later selects the Maximum_Power branch for the byte-1
                // fields.
                requestField.SelectedComboBox = "Maximum Power(0x04)";
                requestField.SelectedComboBoxEntryIndex = "4";


            }
            else if (fieldEnum == SpecificRequestField.Reserved_0X05)
            {
                // Up to this entry the index equals the hex code in the label, 5 for 0x05.
                requestField.SelectedComboBox = "Reserved(0x05)";
                requestField.SelectedComboBoxEntryIndex = "5";

            }

            else if (fieldEnum == SpecificRequestField.Reserved_0XEF)
            {
                // From this entry on the index no longer equals the code: Reserved(0xEF) is entry
                // 6, not 239.
                requestField.SelectedComboBox = "Reserved(0xEF)";
                requestField.SelectedComboBoxEntryIndex = "6";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XF0)
            {
                // Proprietary(0xF0) is entry 7, so each proprietary index is its code minus 0xF0
                // plus 7; for 0xF4 that is 4 + 7 = 11.
                requestField.SelectedComboBox = "Proprietary(0xF0)";
                requestField.SelectedComboBoxEntryIndex = "7";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XCF1)
            {
                // The enum member is Proprietary_0XCF1, and it selects the Proprietary(0xF1) label
                // at entry 8.
                requestField.SelectedComboBox = "Proprietary(0xF1)";

                requestField.SelectedComboBoxEntryIndex = "8";
            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XF2)
            {
                requestField.SelectedComboBox = "Proprietary(0xF2)";
                requestField.SelectedComboBoxEntryIndex = "9";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XF3)
            {
                requestField.SelectedComboBox = "Proprietary(0xF3)";
                requestField.SelectedComboBoxEntryIndex = "10";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XF4)
            {
                requestField.SelectedComboBox = "Proprietary(0xF4)";
                requestField.SelectedComboBoxEntryIndex = "11";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XF5)
            {
                requestField.SelectedComboBox = "Proprietary(0xF5)";
                requestField.SelectedComboBoxEntryIndex = "12";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XF6)
            {
                requestField.SelectedComboBox = "Proprietary(0xF6)";
                requestField.SelectedComboBoxEntryIndex = "13";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XF7)
            {
                requestField.SelectedComboBox = "Proprietary(0xF7)";
                requestField.SelectedComboBoxEntryIndex = "14";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XF8)
            {
                requestField.SelectedComboBox = "Proprietary(0xF8)";
                requestField.SelectedComboBoxEntryIndex = "15";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XF9)
            {
                requestField.SelectedComboBox = "Proprietary(0xF9)";
                requestField.SelectedComboBoxEntryIndex = "16";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XFA)
            {
                requestField.SelectedComboBox = "Proprietary(0xFA)";
                requestField.SelectedComboBoxEntryIndex = "17";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XFB)
            {
                requestField.SelectedComboBox = "Proprietary(0xFB)";
                requestField.SelectedComboBoxEntryIndex = "18";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XFC)
            {
                requestField.SelectedComboBox = "Proprietary(0xFC)";
                requestField.SelectedComboBoxEntryIndex = "19";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XFD)
            {
                requestField.SelectedComboBox = "Proprietary(0xFD)";
                requestField.SelectedComboBoxEntryIndex = "20";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_0XFE)
            {
                requestField.SelectedComboBox = "Proprietary(0xFE)";
                requestField.SelectedComboBoxEntryIndex = "21";

            }

            else if (fieldEnum == SpecificRequestField.Proprietary_0XFF)
            {
                requestField.SelectedComboBox = "Proprietary(0xFF)";
                // Proprietary(0xFF) is the last of the 23 entries, index 22, which is 0x0F + 7.
                requestField.SelectedComboBoxEntryIndex = "22";
            }

            // The Request field is added before any branch runs, so it sits at index 0 of the
            // result whatever fieldEnum is.
            specificDataFields.Add(requestField);
            // For Guaranteed_Power the Guranteed Power Value in bits 5 to 0 and the Reserved bits
            // 7 to 6 come first and get no isValid assignment; the other five byte-1 fields follow
            // with isValid set to false.
            if (fieldEnum == SpecificRequestField.Guaranteed_Power)
            {
                // This field is built with the same values in all four branches, except that only
                // this branch leaves isValid unassigned.
                QiPacketField guranteedPowerValue = new QiPacketField();
                guranteedPowerValue.FieldName = "Guranteed Power Value";
                guranteedPowerValue.FieldDisplayString = "Guranteed Power Value(B1-b5:0)";
                guranteedPowerValue.FieldType = 1;
                // Request_Param is copied as-is into both DefaultValue and SelectedValue; it is
                // not parsed or compared with MinValue and MaxValue in this method.
                guranteedPowerValue.DefaultValue = Request_Param;
                guranteedPowerValue.Units = "";
                guranteedPowerValue.MinValue = "0";
                guranteedPowerValue.MaxValue = "255";
                guranteedPowerValue.Multipliers = "";
                guranteedPowerValue.ComboBoxEntries = new List<string>();
                guranteedPowerValue.FieldEnumName = 28;
                guranteedPowerValue.ElementId = 0;
                guranteedPowerValue.SelectedValue = Request_Param;
                guranteedPowerValue.PacketName = "Specific Request (" + "0x20" + ")";
                guranteedPowerValue.FieldLength = 7;
                // Guranteed Power Value is the only byte-1 field whose SelectedComboBox is "0"
                // rather than an empty string, and it has that value in every branch.
                guranteedPowerValue.SelectedComboBox = "0";
                specificDataFields.Add(guranteedPowerValue);
                // This Reserved field covers bits 7 to 6 per its display string, so MaxValue is
                // "3", the largest two-bit value; its default and selected values are fixed at "0"
                // instead of Request_Param.
                QiPacketField Reserved = new QiPacketField();
                Reserved.FieldName = "Reserved";
                Reserved.FieldDisplayString = "Reserved(B1-b7:6)";
                Reserved.FieldType = 1;
                Reserved.DefaultValue = "0";
                Reserved.Units = "hex";
                Reserved.MinValue = "0";
                Reserved.MaxValue = "3";
                Reserved.Multipliers = "";
                Reserved.ComboBoxEntries = new List<string>();
                Reserved.FieldEnumName = 1;
                Reserved.ElementId = 0;
                Reserved.SelectedValue = "0";
                Reserved.PacketName = "Specific Request (" + "0x20" + ")";
                Reserved.FieldLength = 7;
                Reserved.SelectedComboBox = "";
                // isReservedPkt is set on both Reserved fields in every branch and on no other
                // field.
                Reserved.isReservedPkt = true;
                specificDataFields.Add(Reserved);



                // From here on each field in this branch is explicitly marked isValid = false,
                // which sets them apart from the two fields above that are left unmarked.
                QiPacketField requestValue = new QiPacketField();
                requestValue.FieldName = "Request Parameter";
                requestValue.FieldDisplayString = "Request Parameter(B1-b7:0)";
                requestValue.FieldType = 1;
                requestValue.DefaultValue = Request_Param;
                requestValue.Units = "";
                requestValue.MinValue = "0";
                requestValue.MaxValue = "255";
                requestValue.Multipliers = "";
                requestValue.ComboBoxEntries = new List<string>();
                requestValue.FieldEnumName = 26;
                requestValue.ElementId = 0;
                requestValue.SelectedValue = Request_Param;
                requestValue.PacketName = "Specific Request (" + "0x20" + ")";
                requestValue.FieldLength = 7;
                requestValue.SelectedComboBox = "";
                requestValue.isValid = false;
                specificDataFields.Add(requestValue);
                // Depth, Polarity and the second Reserved field describe bits 1 to 0, bit 2 and
                // bits 7 to 3 of byte 1; the same trio leads the FSK_Parameters branch. Depth and
                // Polarity take Request_Param, while the Reserved one stays "0".
                QiPacketField depth = new QiPacketField();
                depth.FieldName = "Depth";
                depth.FieldDisplayString = "Depth(B1-b1:0)";
                depth.FieldType = 1;
                depth.DefaultValue = Request_Param;
                depth.Units = "";
                depth.MinValue = "0";
                depth.MaxValue = "255";
                depth.Multipliers = "";
                depth.ComboBoxEntries = new List<string>();
                depth.FieldEnumName = 9;
                depth.ElementId = 0;
                depth.SelectedValue = Request_Param;
                depth.PacketName = "Specific Request (" + "0x20" + ")";
                depth.FieldLength = 7;
                depth.SelectedComboBox = "";
                depth.isValid = false;
                specificDataFields.Add(depth);
                // Polarity covers a single bit per its display string, yet it is given the same
                // "0" to "255" range strings as the wider fields.
                QiPacketField polarity = new QiPacketField();
                polarity.FieldName = "Polarity";
                polarity.FieldDisplayString = "Polarity(B1-b2)";
                polarity.FieldType = 1;
                polarity.DefaultValue = Request_Param;
                polarity.Units = "";
                polarity.MinValue = "0";
                polarity.MaxValue = "255";
                polarity.Multipliers = "";
                polarity.ComboBoxEntries = new List<string>();
                polarity.FieldEnumName = 8;
                polarity.ElementId = 0;
                polarity.SelectedValue = Request_Param;
                polarity.PacketName = "Specific Request (" + "0x20" + ")";
                polarity.FieldLength = 7;
                polarity.SelectedComboBox = "";
                polarity.isValid = false;
                specificDataFields.Add(polarity);
                // Both Reserved fields share FieldName "Reserved" and FieldEnumName 1, so only
                // FieldDisplayString and MaxValue tell them apart.
                QiPacketField reserved2 = new QiPacketField();
                reserved2.FieldName = "Reserved";
                reserved2.FieldDisplayString = "Reserved(B1-b7:3)";
                reserved2.FieldType = 1;
                reserved2.DefaultValue = "0";
                reserved2.Units = "hex";
                reserved2.MinValue = "0";
                reserved2.MaxValue = "255";
                reserved2.Multipliers = "";
                reserved2.ComboBoxEntries = new List<string>();
                reserved2.FieldEnumName = 1;
                reserved2.ElementId = 0;
                reserved2.SelectedValue = "0";
                reserved2.PacketName = "Specific Request (" + "0x20" + ")";
                reserved2.FieldLength = 7;
                reserved2.SelectedComboBox = "";
                reserved2.isValid = false;
                reserved2.isReservedPkt = true;
                specificDataFields.Add(reserved2);



                // The variable requestValue2 holds the Maximum Power Value field, which comes last
                // in this branch.
                QiPacketField requestValue2 = new QiPacketField();
                requestValue2.FieldName = "Maximum Power Value";
                requestValue2.FieldDisplayString = "Maximum Power Value(B1-b5:0)";
                requestValue2.FieldType = 1;
                requestValue2.DefaultValue = (Request_Param);
                requestValue2.Units = "";
                requestValue2.MinValue = "0";
                requestValue2.MaxValue = "255";
                requestValue2.Multipliers = "";
                requestValue2.ComboBoxEntries = new List<string>();
                requestValue2.FieldEnumName = 30;
                requestValue2.ElementId = 0;
                requestValue2.SelectedValue = Request_Param;
                requestValue2.PacketName = "Specific Request (" + "0x20" + ")";
                requestValue2.FieldLength = 7;
                requestValue2.SelectedComboBox = "";
                requestValue2.isValid = false;
                specificDataFields.Add(requestValue2);
            }

            else if (fieldEnum == SpecificRequestField.FSK_Parameters)
            {
                // For FSK_Parameters the Depth, Polarity and bits 7 to 3 Reserved fields lead and
                // get no isValid assignment; the four that follow are set to isValid = false.
                QiPacketField depth = new QiPacketField();
                depth.FieldName = "Depth";
                depth.FieldDisplayString = "Depth(B1-b1:0)";
                depth.FieldType = 1;
                depth.DefaultValue = Request_Param;
                depth.Units = "";
                depth.MinValue = "0";
                depth.MaxValue = "255";
                depth.Multipliers = "";
                depth.ComboBoxEntries = new List<string>();
                depth.FieldEnumName = 9;
                depth.ElementId = 0;
                depth.SelectedValue = Request_Param;
                depth.PacketName = "Specific Request (" + "0x20" + ")";
                depth.FieldLength = 7;
                depth.SelectedComboBox = "";
                specificDataFields.Add(depth);
                QiPacketField polarity = new QiPacketField();
                polarity.FieldName = "Polarity";
                polarity.FieldDisplayString = "Polarity(B1-b2)";
                polarity.FieldType = 1;
                polarity.DefaultValue = Request_Param;
                polarity.Units = "";
                polarity.MinValue = "0";
                polarity.MaxValue = "255";
                polarity.Multipliers = "";
                polarity.ComboBoxEntries = new List<string>();
                polarity.FieldEnumName = 8;
                polarity.ElementId = 0;
                polarity.SelectedValue = Request_Param;
                polarity.PacketName = "Specific Request (" + "0x20" + ")";
                polarity.FieldLength = 7;
                polarity.SelectedComboBox = "";
                specificDataFields.Add(polarity);
                QiPacketField reserved2 = new QiPacketField();
                reserved2.FieldName = "Reserved";
                reserved2.FieldDisplayString = "Reserved(B1-b7:3)";
                reserved2.FieldType = 1;
                reserved2.DefaultValue = "0";
                reserved2.Units = "hex";
                reserved2.MinValue = "0";
                reserved2.MaxValue = "255";
                reserved2.Multipliers = "";
                reserved2.ComboBoxEntries = new List<string>();
                reserved2.FieldEnumName = 1;
                reserved2.ElementId = 0;
                reserved2.SelectedValue = "0";
                reserved2.PacketName = "Specific Request (" + "0x20" + ")";
                reserved2.FieldLength = 7;
                reserved2.SelectedComboBox = "";
                reserved2.isReservedPkt = true;
                specificDataFields.Add(reserved2);



                // Maximum Power Value, the bits 7 to 6 Reserved field, Guranteed Power Value and
                // Request Parameter follow in that order, each explicitly marked invalid.
                QiPacketField requestValue2 = new QiPacketField();
                requestValue2.FieldName = "Maximum Power Value";
                requestValue2.FieldDisplayString = "Maximum Power Value(B1-b5:0)";
                requestValue2.FieldType = 1;
                requestValue2.DefaultValue = (Request_Param);
                requestValue2.Units = "";
                requestValue2.MinValue = "0";
                requestValue2.MaxValue = "255";
                requestValue2.Multipliers = "";
                requestValue2.ComboBoxEntries = new List<string>();
                requestValue2.FieldEnumName = 30;
                requestValue2.ElementId = 0;
                requestValue2.SelectedValue = Request_Param;
                requestValue2.PacketName = "Specific Request (" + "0x20" + ")";
                requestValue2.FieldLength = 7;
                requestValue2.SelectedComboBox = "";
                requestValue2.isValid = false;
                specificDataFields.Add(requestValue2);

                // Here the bits 7 to 6 Reserved field carries both isValid = false and
                // isReservedPkt = true.
                QiPacketField reserved = new QiPacketField();
                reserved.FieldName = "Reserved";
                reserved.FieldDisplayString = "Reserved(B1-b7:6)";
                reserved.FieldType = 1;
                reserved.DefaultValue = "0";
                reserved.Units = "hex";
                reserved.MinValue = "0";
                reserved.MaxValue = "3";
                reserved.Multipliers = "";
                reserved.ComboBoxEntries = new List<string>();
                reserved.FieldEnumName = 1;
                reserved.ElementId = 0;
                reserved.SelectedValue = "0";
                reserved.PacketName = "Specific Request (" + "0x20" + ")";
                reserved.FieldLength = 7;
                reserved.SelectedComboBox = "";
                reserved.isValid = false;
                reserved.isReservedPkt = true;
                specificDataFields.Add(reserved);


                QiPacketField guranteedPowerValue = new QiPacketField();
                guranteedPowerValue.FieldName = "Guranteed Power Value";
                guranteedPowerValue.FieldDisplayString = "Guranteed Power Value(B1-b5:0)";
                guranteedPowerValue.FieldType = 1;
                guranteedPowerValue.DefaultValue = Request_Param;
                guranteedPowerValue.Units = "";
                guranteedPowerValue.MinValue = "0";
                guranteedPowerValue.MaxValue = "255";
                guranteedPowerValue.Multipliers = "";
                guranteedPowerValue.ComboBoxEntries = new List<string>();
                guranteedPowerValue.FieldEnumName = 28;
                guranteedPowerValue.ElementId = 0;
                guranteedPowerValue.SelectedValue = Request_Param;
                guranteedPowerValue.PacketName = "Specific Request (" + "0x20" + ")";
                guranteedPowerValue.FieldLength = 7;
                guranteedPowerValue.SelectedComboBox = "0";
                guranteedPowerValue.isValid = false;
                specificDataFields.Add(guranteedPowerValue);

                // Request Parameter comes last in this branch, giving eight fields in total
                // together with the Request field.
                QiPacketField requestValue = new QiPacketField();
                requestValue.FieldName = "Request Parameter";
                requestValue.FieldDisplayString = "Request Parameter(B1-b7:0)";
                requestValue.FieldType = 1;
                requestValue.DefaultValue = Request_Param;
                requestValue.Units = "";
                requestValue.MinValue = "0";
                requestValue.MaxValue = "255";
                requestValue.Multipliers = "";
                requestValue.ComboBoxEntries = new List<string>();
                requestValue.FieldEnumName = 26;
                requestValue.ElementId = 0;
                requestValue.SelectedValue = Request_Param;
                requestValue.PacketName = "Specific Request (" + "0x20" + ")";
                requestValue.FieldLength = 7;
                requestValue.SelectedComboBox = "";
                requestValue.isValid = false;
                specificDataFields.Add(requestValue);

            }
            else if (fieldEnum == SpecificRequestField.Maximum_Power)
            {
                // For Maximum_Power the Maximum Power Value in bits 5 to 0 and the bits 7 to 6
                // Reserved field lead without an isValid assignment, the same pairing
                // Guaranteed_Power uses for its own bits 5 to 0 field.
                QiPacketField requestValue2 = new QiPacketField();
                requestValue2.FieldName = "Maximum Power Value";
                requestValue2.FieldDisplayString = "Maximum Power Value(B1-b5:0)";
                requestValue2.FieldType = 1;
                requestValue2.DefaultValue = (Request_Param);
                requestValue2.Units = "";
                requestValue2.MinValue = "0";
                requestValue2.MaxValue = "255";
                requestValue2.Multipliers = "";
                requestValue2.ComboBoxEntries = new List<string>();
                requestValue2.FieldEnumName = 30;
                requestValue2.ElementId = 0;
                requestValue2.SelectedValue = Request_Param;
                requestValue2.PacketName = "Specific Request (" + "0x20" + ")";
                requestValue2.FieldLength = 7;
                requestValue2.SelectedComboBox = "";
                specificDataFields.Add(requestValue2);


                QiPacketField reserved = new QiPacketField();
                reserved.FieldName = "Reserved";
                reserved.FieldDisplayString = "Reserved(B1-b7:6)";
                reserved.FieldType = 1;
                reserved.DefaultValue = "0";
                reserved.Units = "hex";
                reserved.MinValue = "0";
                reserved.MaxValue = "3";
                reserved.Multipliers = "";
                reserved.ComboBoxEntries = new List<string>();
                reserved.FieldEnumName = 1;
                reserved.ElementId = 0;
                reserved.SelectedValue = "0";
                reserved.PacketName = "Specific Request (" + "0x20" + ")";
                reserved.FieldLength = 7;
                reserved.SelectedComboBox = "";
                reserved.isReservedPkt = true;
                specificDataFields.Add(reserved);


                // The remaining five fields follow with isValid = false, in the order Guranteed
                // Power Value, Depth, Polarity, bits 7 to 3 Reserved, Request Parameter.
                QiPacketField guranteedPowerValue = new QiPacketField();
                guranteedPowerValue.FieldName = "Guranteed Power Value";
                guranteedPowerValue.FieldDisplayString = "Guranteed Power Value(B1-b5:0)";
                guranteedPowerValue.FieldType = 1;
                guranteedPowerValue.DefaultValue = Request_Param;
                guranteedPowerValue.Units = "";
                guranteedPowerValue.MinValue = "0";
                guranteedPowerValue.MaxValue = "255";
                guranteedPowerValue.Multipliers = "";
                guranteedPowerValue.ComboBoxEntries = new List<string>();
                guranteedPowerValue.FieldEnumName = 28;
                guranteedPowerValue.ElementId = 0;
                guranteedPowerValue.SelectedValue = Request_Param;
                guranteedPowerValue.PacketName = "Specific Request (" + "0x20" + ")";
                guranteedPowerValue.FieldLength = 7;
                guranteedPowerValue.SelectedComboBox = "0";
                guranteedPowerValue.isValid = false;
                specificDataFields.Add(guranteedPowerValue);

                QiPacketField depth = new QiPacketField();
                depth.FieldName = "Depth";
                depth.FieldDisplayString = "Depth(B1-b1:0)";
                depth.FieldType = 1;
                depth.DefaultValue = Request_Param;
                depth.Units = "";
                depth.MinValue = "0";
                depth.MaxValue = "255";
                depth.Multipliers = "";
                depth.ComboBoxEntries = new List<string>();
                depth.FieldEnumName = 9;
                depth.ElementId = 0;
                depth.SelectedValue = Request_Param;
                depth.PacketName = "Specific Request (" + "0x20" + ")";
                depth.FieldLength = 7;
                depth.SelectedComboBox = "";
                depth.isValid = false;
                specificDataFields.Add(depth);
                QiPacketField polarity = new QiPacketField();
                polarity.FieldName = "Polarity";
                polarity.FieldDisplayString = "Polarity(B1-b2)";
                polarity.FieldType = 1;
                polarity.DefaultValue = Request_Param;
                polarity.Units = "";
                polarity.MinValue = "0";
                polarity.MaxValue = "255";
                polarity.Multipliers = "";
                polarity.ComboBoxEntries = new List<string>();
                polarity.FieldEnumName = 8;
                polarity.ElementId = 0;
                polarity.SelectedValue = Request_Param;
                polarity.PacketName = "Specific Request (" + "0x20" + ")";
                polarity.FieldLength = 7;
                polarity.SelectedComboBox = "";
                polarity.isValid = false;
                specificDataFields.Add(polarity);
                QiPacketField reserved2 = new QiPacketField();
                reserved2.FieldName = "Reserved";
                reserved2.FieldDisplayString = "Reserved(B1-b7:3)";
                reserved2.FieldType = 1;
                reserved2.DefaultValue = "0";
                reserved2.Units = "hex";
                reserved2.MinValue = "0";
                reserved2.MaxValue = "255";
                reserved2.Multipliers = "";
                reserved2.ComboBoxEntries = new List<string>();
                reserved2.FieldEnumName = 1;
                reserved2.ElementId = 0;
                reserved2.SelectedValue = "0";
                reserved2.PacketName = "Specific Request (" + "0x20" + ")";
                reserved2.FieldLength = 7;
                reserved2.SelectedComboBox = "";
                reserved2.isValid = false;
                reserved2.isReservedPkt = true;
                specificDataFields.Add(reserved2);




                QiPacketField requestValue = new QiPacketField();
                requestValue.FieldName = "Request Parameter";
                requestValue.FieldDisplayString = "Request Parameter(B1-b7:0)";
                requestValue.FieldType = 1;
                requestValue.DefaultValue = Request_Param;
                requestValue.Units = "";
                requestValue.MinValue = "0";
                requestValue.MaxValue = "255";
                requestValue.Multipliers = "";
                requestValue.ComboBoxEntries = new List<string>();
                requestValue.FieldEnumName = 26;
                requestValue.ElementId = 0;
                requestValue.SelectedValue = Request_Param;
                requestValue.PacketName = "Specific Request (" + "0x20" + ")";
                requestValue.FieldLength = 7;
                requestValue.SelectedComboBox = "";
                requestValue.isValid = false;
                specificDataFields.Add(requestValue);
            }
            else
            {
                // Every other fieldEnum lands here, including End_Negotiation,
                // Received_Power_Packet_Type, the two reserved codes, the proprietary codes and
                // any value the chain above did not match. The whole-byte Request Parameter (bits
                // 7 to 0) leads without an isValid assignment, and the other six follow marked
                // invalid.
                QiPacketField requestValue = new QiPacketField();
                requestValue.FieldName = "Request Parameter";
                requestValue.FieldDisplayString = "Request Parameter(B1-b7:0)";
                requestValue.FieldType = 1;
                requestValue.DefaultValue = Request_Param;
                requestValue.Units = "";
                requestValue.MinValue = "0";
                requestValue.MaxValue = "255";
                requestValue.Multipliers = "";
                requestValue.ComboBoxEntries = new List<string>();
                requestValue.FieldEnumName = 26;
                requestValue.ElementId = 0;
                requestValue.SelectedValue = Request_Param;
                requestValue.PacketName = "Specific Request (" + "0x20" + ")";
                requestValue.FieldLength = 7;
                requestValue.SelectedComboBox = "";
                specificDataFields.Add(requestValue);

                // Guranteed Power Value comes second here, directly after Request Parameter, a
                // position it holds in no other branch.
                QiPacketField guranteedPowerValue = new QiPacketField();
                guranteedPowerValue.FieldName = "Guranteed Power Value";
                guranteedPowerValue.FieldDisplayString = "Guranteed Power Value(B1-b5:0)";
                guranteedPowerValue.FieldType = 1;
                guranteedPowerValue.DefaultValue = Request_Param;
                guranteedPowerValue.Units = "";
                guranteedPowerValue.MinValue = "0";
                guranteedPowerValue.MaxValue = "255";
                guranteedPowerValue.Multipliers = "";
                guranteedPowerValue.ComboBoxEntries = new List<string>();
                guranteedPowerValue.FieldEnumName = 28;
                guranteedPowerValue.ElementId = 0;
                guranteedPowerValue.SelectedValue = Request_Param;
                guranteedPowerValue.PacketName = "Specific Request (" + "0x20" + ")";
                guranteedPowerValue.FieldLength = 7;
                guranteedPowerValue.SelectedComboBox = "0";
                guranteedPowerValue.isValid = false;
                specificDataFields.Add(guranteedPowerValue);

                // The bits 7 to 6 Reserved field again stays at "0" with MaxValue "3", as in every
                // branch.
                QiPacketField reserved = new QiPacketField();
                reserved.FieldName = "Reserved";
                reserved.FieldDisplayString = "Reserved(B1-b7:6)";
                reserved.FieldType = 1;
                reserved.DefaultValue = "0";
                reserved.Units = "hex";
                reserved.MinValue = "0";
                reserved.MaxValue = "3";
                reserved.Multipliers = "";
                reserved.ComboBoxEntries = new List<string>();
                reserved.FieldEnumName = 1;
                reserved.ElementId = 0;
                reserved.SelectedValue = "0";
                reserved.PacketName = "Specific Request (" + "0x20" + ")";
                reserved.FieldLength = 7;
                reserved.SelectedComboBox = "";
                reserved.isValid = false;
                reserved.isReservedPkt = true;
                specificDataFields.Add(reserved);

                QiPacketField depth = new QiPacketField();
                depth.FieldName = "Depth";
                depth.FieldDisplayString = "Depth(B1-b1:0)";
                depth.FieldType = 1;
                depth.DefaultValue = Request_Param;
                depth.Units = "";
                depth.MinValue = "0";
                depth.MaxValue = "255";
                depth.Multipliers = "";
                depth.ComboBoxEntries = new List<string>();
                depth.FieldEnumName = 9;
                depth.ElementId = 0;
                depth.SelectedValue = Request_Param;
                depth.PacketName = "Specific Request (" + "0x20" + ")";
                depth.FieldLength = 7;
                depth.SelectedComboBox = "";
                depth.isValid = false;
                specificDataFields.Add(depth);
                QiPacketField polarity = new QiPacketField();
                polarity.FieldName = "Polarity";
                polarity.FieldDisplayString = "Polarity(B1-b2)";
                polarity.FieldType = 1;
                polarity.DefaultValue = Request_Param;
                polarity.Units = "";
                polarity.MinValue = "0";
                polarity.MaxValue = "255";
                polarity.Multipliers = "";
                polarity.ComboBoxEntries = new List<string>();
                polarity.FieldEnumName = 8;
                polarity.ElementId = 0;
                polarity.SelectedValue = Request_Param;
                polarity.PacketName = "Specific Request (" + "0x20" + ")";
                polarity.FieldLength = 7;
                polarity.SelectedComboBox = "";
                polarity.isValid = false;
                specificDataFields.Add(polarity);
                QiPacketField reserved2 = new QiPacketField();
                reserved2.FieldName = "Reserved";
                reserved2.FieldDisplayString = "Reserved(B1-b7:3)";
                reserved2.FieldType = 1;
                reserved2.DefaultValue = "0";
                reserved2.Units = "hex";
                reserved2.MinValue = "0";
                reserved2.MaxValue = "255";
                reserved2.Multipliers = "";
                reserved2.ComboBoxEntries = new List<string>();
                reserved2.FieldEnumName = 1;
                reserved2.ElementId = 0;
                reserved2.SelectedValue = "0";
                reserved2.PacketName = "Specific Request (" + "0x20" + ")";
                reserved2.FieldLength = 7;
                reserved2.SelectedComboBox = "";
                reserved2.isValid = false;
                reserved2.isReservedPkt = true;
                specificDataFields.Add(reserved2);



                // Maximum Power Value closes the list, giving eight entries as in every other
                // branch.
                QiPacketField requestValue2 = new QiPacketField();
                requestValue2.FieldName = "Maximum Power Value";
                requestValue2.FieldDisplayString = "Maximum Power Value(B1-b5:0)";
                requestValue2.FieldType = 1;
                requestValue2.DefaultValue = (Request_Param);
                requestValue2.Units = "";
                requestValue2.MinValue = "0";
                requestValue2.MaxValue = "255";
                requestValue2.Multipliers = "";
                requestValue2.ComboBoxEntries = new List<string>();
                requestValue2.FieldEnumName = 30;
                requestValue2.ElementId = 0;
                requestValue2.SelectedValue = Request_Param;
                requestValue2.PacketName = "Specific Request (" + "0x20" + ")";
                requestValue2.FieldLength = 7;
                requestValue2.SelectedComboBox = "";
                requestValue2.isValid = false;
                specificDataFields.Add(requestValue2);
            }
            // With Guaranteed_Power and "30" the list holds Request ("Guaranteed Power(0x01)",
            // index "1"), Guranteed Power Value "30", Reserved(B1-b7:6) "0", then Request
            // Parameter, Depth and Polarity at "30", Reserved(B1-b7:3) "0" and Maximum Power Value
            // "30", the last five marked invalid.
            return specificDataFields;
        }
    }
}
