/*
 * Builds the editable field list for a Specific Request (0x20) packet from a chosen request type
 * and one parameter string. A single method creates a combo-box field for the request code and
 * preselects the entry that matches the request type. It then appends seven hex text-box fields
 * for the second byte, each with a name, a bit-range label, limits and an enum tag. Every call
 * creates new objects, and nothing is kept between calls. The branch taken decides which
 * second-byte fields come first and stay unmarked; the rest are flagged with isValid = false.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel.Models;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    { 

        /// <summary>
        /// Returns eight QiPacketField entries on every path: the Request field first, then seven
        /// second-byte fields whose order depends on fieldEnum. Request_Param is copied as text
        /// into DefaultValue and SelectedValue of every non-reserved second-byte field. It is never
        /// parsed, range-checked or tested for null here, so whatever string arrives, an empty one
        /// included, is passed on unchanged. The Reserved fields ignore it and always get "0".
        /// </summary>
        public List<QiPacketField> UpdateSpecificRequestPayload(SpecificRequestField fieldEnum, string Request_Param)
        {
            // temp collects the fields in Add order, which is the order callers receive. Moving an
            // Add call moves that field's position in the result.
            List<QiPacketField> temp = new List<QiPacketField>();  
            //Request
            QiPacketField RequestPacket = new QiPacketField();
            // FieldName is the plain label, and FieldDisplayString adds the byte and bit span
            // after it. Here B0-b7:0 covers all eight bits of the first byte; the later fields use
            // B1 with narrower spans such as b5:0.
            RequestPacket.FieldName = "Request";
            RequestPacket.FieldDisplayString = "Request(B0-b7:0)";
            // As a ComboBox, this field's value comes from ComboBoxEntries rather than typed text.
            // Every other field this method builds is a HexTextBox instead.
            RequestPacket.FieldType = FieldType.ComboBox;
            // The Request field starts with empty DefaultValue and Units; its chosen value is
            // carried by the combo-box selection properties set further down.
            RequestPacket.DefaultValue = "";
            RequestPacket.Units = "";
            // 0 to 255 bounds a single byte, which fits the one-byte FieldLength assigned below.
            RequestPacket.MinValue = "0";
            RequestPacket.MaxValue = "255";
            RequestPacket.Multipliers = "";
            // There are twenty-three entries, at positions 0 to 22. The selection branches below
            // store these exact strings and their positions, so inserting, removing or reordering
            // an entry means updating every branch's SelectedComboBox and
            // SelectedComboBoxEntryIndex. Only codes 0x00 to 0x05, 0xEF and 0xF0 to 0xFF are
            // offered; nothing between 0x06 and 0xEE has an entry.
            RequestPacket.ComboBoxEntries = (new List<string>() { "End Negotiation(0x00)", "Guaranteed Power(0x01)", "Received Power Packet Type(0x02)", "FSK parameters(0x03)", "Maximum Power(0x04)", "Reserved(0x05)",               
                "Reserved(0xEF)", "Proprietary(0xF0)", "Proprietary(0xF1)", "Proprietary(0xF2)", "Proprietary(0xF3)", "Proprietary(0xF4)", "Proprietary(0xF5)", "Proprietary(0xF6)",
                "Proprietary(0xF7)", "Proprietary(0xF8)", "Proprietary(0xF9)", "Proprietary(0xFA)", "Proprietary(0xFB)", "Proprietary(0xFC)", "Proprietary(0xFD)", "Proprietary(0xFE)", "Proprietary(0xFF)" });
            // FieldEnumName holds an enum member cast to int as the field's tag. This field uses
            // Spec_Request.Request; the second-byte fields draw their tags from Spec_Request,
            // Spec_Request_F2, SRG and RPPF.
            RequestPacket.FieldEnumName = ((int)Spec_Request.Request);
            // ElementId is 0 on every field this method creates, so it does not tell the fields
            // apart.
            RequestPacket.ElementId = 0;
            // SelectedValue stays empty for the combo box, since the selection is recorded through
            // SelectedComboBox and SelectedComboBoxEntryIndex.
            RequestPacket.SelectedValue = "";
            // Every field returned carries this same PacketName text, so a rename has to be made
            // in all thirty-one places where it is assigned.
            RequestPacket.PacketName = "Specific Request (0x20)";
            // FieldLength is 1 only on this field; every second-byte field below uses 7.
            RequestPacket.FieldLength = 1;

            // Maps fieldEnum to the matching entry text and its zero-based position in
            // ComboBoxEntries, with the position kept as a string. For example,
            // SpecificRequestField.FSKParameters selects "FSK parameters(0x03)" with index "3".
            // The chain has no final else, so a value that no branch matches leaves both
            // properties unassigned by this method.
            if (fieldEnum == SpecificRequestField.EndNegotiation)
            {
                // The text must equal an entry in ComboBoxEntries character for character,
                // including the hex code in parentheses.
                RequestPacket.SelectedComboBox = "End Negotiation(0x00)";
                RequestPacket.SelectedComboBoxEntryIndex = "0";
            }
            else if (fieldEnum == SpecificRequestField.GuaranteedPower)
            {
                RequestPacket.SelectedComboBox = "Guaranteed Power(0x01)";
                RequestPacket.SelectedComboBoxEntryIndex = "1";

            }
            else if (fieldEnum == SpecificRequestField.ReceivedPowerPacketType)
            {
                RequestPacket.SelectedComboBox = "Received Power Packet Type(0x02)";
                RequestPacket.SelectedComboBoxEntryIndex = "2";

            }
            else if (fieldEnum == SpecificRequestField.FSKParameters)
            {
                RequestPacket.SelectedComboBox = "FSK parameters(0x03)";
                RequestPacket.SelectedComboBoxEntryIndex = "3";

            }
            else if (fieldEnum == SpecificRequestField.MaximumPower)
            {
                RequestPacket.SelectedComboBox = "Maximum Power(0x04)";
                RequestPacket.SelectedComboBoxEntryIndex = "4";

            }
            else if (fieldEnum == SpecificRequestField.Reserved)
            {
                // 0x05 is the last code whose position in the list equals its code value.
                RequestPacket.SelectedComboBox = "Reserved(0x05)";
                RequestPacket.SelectedComboBoxEntryIndex = "5";

            }
            else if (fieldEnum == SpecificRequestField.Reserved_EF)
            {
                // Reserved_EF takes index 6, directly after 0x05, because the list skips 0x06 to
                // 0xEE. The index is a list position, not the request code.
                RequestPacket.SelectedComboBox = "Reserved(0xEF)";
                RequestPacket.SelectedComboBoxEntryIndex = "6";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_F0)
            {
                // The proprietary codes run on consecutively, so index = code − 0xF0 + 7. That
                // gives 0xF0 → 7 and 0xFF → 15 + 7 = 22.
                RequestPacket.SelectedComboBox = "Proprietary(0xF0)";
                RequestPacket.SelectedComboBoxEntryIndex = "7";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_F1)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xF1)";
                RequestPacket.SelectedComboBoxEntryIndex = "8";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_F2)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xF2)";
                RequestPacket.SelectedComboBoxEntryIndex = "9";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_F3)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xF3)";
                RequestPacket.SelectedComboBoxEntryIndex = "10";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_F4)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xF4)";
                RequestPacket.SelectedComboBoxEntryIndex = "11";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_F5)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xF5)";
                RequestPacket.SelectedComboBoxEntryIndex = "12";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_F6)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xF6)";
                RequestPacket.SelectedComboBoxEntryIndex = "13";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_F7)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xF7)";
                RequestPacket.SelectedComboBoxEntryIndex = "14";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_F8)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xF8)";
                RequestPacket.SelectedComboBoxEntryIndex = "15";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_F9)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xF9)";
                RequestPacket.SelectedComboBoxEntryIndex = "16";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_FA)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xFA)";
                RequestPacket.SelectedComboBoxEntryIndex = "17";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_FB)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xFB)";
                RequestPacket.SelectedComboBoxEntryIndex = "18";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_FC)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xFC)";
                RequestPacket.SelectedComboBoxEntryIndex = "19";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_FD)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xFD)";
                RequestPacket.SelectedComboBoxEntryIndex = "20";

            }
            else if (fieldEnum == SpecificRequestField.Proprietary_FE)
            {
                RequestPacket.SelectedComboBox = "Proprietary(0xFE)";
                RequestPacket.SelectedComboBoxEntryIndex = "21";
            }
            else if (fieldEnum == SpecificRequestField.Proprietary_FF)
            {
                // 0xFF is the final entry; its index 22 is the entry count 23 minus one.
                RequestPacket.SelectedComboBox = "Proprietary(0xFF)";
                RequestPacket.SelectedComboBoxEntryIndex = "22";
            }

            // The Request field is added before any branch runs, so it is the first element
            // whatever fieldEnum is.
            temp.Add(RequestPacket);

            // Exactly one of the four branches below runs. Each adds the same seven second-byte
            // fields in a different order: Guaranteed Power Value, two Reserved fields, Request
            // Parameter, Depth, Polarity and Maximum Power Value. The fields that form the chosen
            // request's layout come first and get no isValid assignment; all the others are set to
            // isValid = false. Here Guaranteed Power Value (b5:0) and Reserved (b7:6) lead, and
            // their 6 + 2 bits span the whole byte.
            if (fieldEnum == SpecificRequestField.GuaranteedPower)
            {
                //Guranteed Power Value
                QiPacketField GuranteedPowerPacket = new QiPacketField();
                // All four branches use the text "Guranteed Power Value" for FieldName and
                // FieldDisplayString. Anything that matches fields by name has to use exactly this
                // text.
                GuranteedPowerPacket.FieldName = "Guranteed Power Value";
                GuranteedPowerPacket.FieldDisplayString = "Guranteed Power Value(B1-b5:0)";
                GuranteedPowerPacket.FieldType = FieldType.HexTextBox;
                // DefaultValue and SelectedValue both take Request_Param, so the text box opens
                // showing the caller's parameter string.
                GuranteedPowerPacket.DefaultValue = Request_Param;
                GuranteedPowerPacket.Units = "";
                GuranteedPowerPacket.MinValue = "0";
                GuranteedPowerPacket.MaxValue = "255";
                GuranteedPowerPacket.Multipliers = "";
                // Text-box fields get a new empty ComboBoxEntries list rather than none at all.
                GuranteedPowerPacket.ComboBoxEntries = new List<string>();
                // This field is tagged from Spec_Request, the same enum as the Request field.
                // Request Parameter is tagged from Spec_Request_F2, and Depth and Polarity from
                // SRG.
                GuranteedPowerPacket.FieldEnumName = ((int)Spec_Request.GuranteedPowerValue);
                GuranteedPowerPacket.ElementId = 0;
                GuranteedPowerPacket.SelectedValue = Request_Param;
                GuranteedPowerPacket.PacketName = "Specific Request (0x20)";
                GuranteedPowerPacket.FieldLength = 7;
                // SelectedComboBox is "0" on every Guaranteed Power Value field, while the other
                // text-box fields use an empty string.
                GuranteedPowerPacket.SelectedComboBox = "0";
                temp.Add(GuranteedPowerPacket);

                //Reserved
                QiPacketField ReservedPacket = new QiPacketField();
                // Each branch builds two Reserved fields with the same FieldName and the same tag,
                // RPPF.Reserved. They differ only in FieldDisplayString (b7:6 or b7:3), MaxValue
                // (3 or 255) and whether isValid is assigned.
                ReservedPacket.FieldName = "Reserved";
                ReservedPacket.FieldDisplayString = "Reserved(B1-b7:6)";
                ReservedPacket.FieldType = FieldType.HexTextBox;
                // Reserved fields always start at "0" in both DefaultValue and SelectedValue, and
                // only they carry Units "hex".
                ReservedPacket.DefaultValue = "0";
                ReservedPacket.Units = "hex";
                ReservedPacket.MinValue = "0";
                // 3 is the largest value two bits can hold (binary 11), which fits the b7:6 span.
                ReservedPacket.MaxValue = "3";
                ReservedPacket.Multipliers = "";
                ReservedPacket.ComboBoxEntries = new List<string>();
                ReservedPacket.FieldEnumName = ((int)RPPF.Reserved);
                ReservedPacket.ElementId = 0;
                ReservedPacket.SelectedValue = "0";
                ReservedPacket.PacketName = "Specific Request (0x20)";
                ReservedPacket.FieldLength = 7;
                ReservedPacket.SelectedComboBox = "";
                // isReservedPkt is set on all eight Reserved fields across the four branches and
                // on no other kind of field.
                ReservedPacket.isReservedPkt = true;  /*To get rid of reserved/proprietary warning*/
                temp.Add(ReservedPacket);

                //Request Parameter
                QiPacketField RequestParameterPacket = new QiPacketField();
                RequestParameterPacket.FieldName = "Request Parameter";
                RequestParameterPacket.FieldDisplayString = "Request Parameter(B1-b7:0)";
                RequestParameterPacket.FieldType = FieldType.HexTextBox;
                // Request Parameter also shows Request_Param. Because every non-reserved field
                // gets the same string, a single parameter value appears in all of them at once.
                RequestParameterPacket.DefaultValue = Request_Param;
                RequestParameterPacket.Units = "";
                RequestParameterPacket.MinValue = "0";
                RequestParameterPacket.MaxValue = "255";
                RequestParameterPacket.Multipliers = "";
                RequestParameterPacket.ComboBoxEntries = new List<string>();
                // Request Parameter is the only field tagged from Spec_Request_F2.
                RequestParameterPacket.FieldEnumName = ((int)Spec_Request_F2.RequestParameter);
                RequestParameterPacket.ElementId = 0;
                RequestParameterPacket.SelectedValue = Request_Param;
                RequestParameterPacket.PacketName = "Specific Request (0x20)";
                RequestParameterPacket.FieldLength = 7;
                RequestParameterPacket.SelectedComboBox = "";
                // isValid = false marks this field as outside the Guaranteed Power layout. Depth,
                // Polarity, the b7:3 Reserved field and Maximum Power Value below are marked the
                // same way.
                RequestParameterPacket.isValid = false;
                temp.Add(RequestParameterPacket);

                //Depth
                QiPacketField DepthPacket = new QiPacketField();
                DepthPacket.FieldName = "Depth";
                // Depth covers bits 1:0 and Polarity bit 2. Together with the b7:3 Reserved field
                // they lead the list only in the FSK parameters branch.
                DepthPacket.FieldDisplayString = "Depth(B1-b1:0)";
                DepthPacket.FieldType = FieldType.HexTextBox;
                DepthPacket.DefaultValue = Request_Param;
                DepthPacket.Units = "";
                DepthPacket.MinValue = "0";
                DepthPacket.MaxValue = "255";
                DepthPacket.Multipliers = "";
                DepthPacket.ComboBoxEntries = new List<string>();
                // Depth and Polarity take their tags from SRG in every branch.
                DepthPacket.FieldEnumName = ((int)SRG.Depth);
                DepthPacket.ElementId = 0;
                DepthPacket.SelectedValue = Request_Param;
                DepthPacket.PacketName = "Specific Request (0x20)";
                DepthPacket.FieldLength = 7;
                DepthPacket.SelectedComboBox = "";
                DepthPacket.isValid = false;
                temp.Add(DepthPacket);

                //Polarity
                QiPacketField PolarityPacket = new QiPacketField();
                PolarityPacket.FieldName = "Polarity";
                PolarityPacket.FieldDisplayString = "Polarity(B1-b2)";
                PolarityPacket.FieldType = FieldType.HexTextBox;
                PolarityPacket.DefaultValue = Request_Param;
                PolarityPacket.Units = "";
                PolarityPacket.MinValue = "0";
                PolarityPacket.MaxValue = "255";
                PolarityPacket.Multipliers = "";
                PolarityPacket.ComboBoxEntries = new List<string>();
                PolarityPacket.FieldEnumName = ((int)SRG.Polarity);
                PolarityPacket.ElementId = 0;
                PolarityPacket.SelectedValue = Request_Param;
                PolarityPacket.PacketName = "Specific Request (0x20)";
                PolarityPacket.FieldLength = 7;
                PolarityPacket.SelectedComboBox = "";
                PolarityPacket.isValid = false;
                temp.Add(PolarityPacket);

                //Reserved
                QiPacketField ReservedPacket1 = new QiPacketField();
                ReservedPacket1.FieldName = "Reserved";
                // This second Reserved field spans b7:3, and its MaxValue is 255 rather than the 3
                // used for the b7:6 field.
                ReservedPacket1.FieldDisplayString = "Reserved(B1-b7:3)";
                ReservedPacket1.FieldType = FieldType.HexTextBox;
                ReservedPacket1.DefaultValue = "0";
                ReservedPacket1.Units = "hex";
                ReservedPacket1.MinValue = "0";
                // Its 0 to 255 limits are the same ones the non-reserved text boxes use.
                ReservedPacket1.MaxValue = "255";
                ReservedPacket1.Multipliers = "";
                ReservedPacket1.ComboBoxEntries = new List<string>();
                ReservedPacket1.FieldEnumName = ((int)RPPF.Reserved);
                ReservedPacket1.ElementId = 0;
                ReservedPacket1.SelectedValue = "0";
                ReservedPacket1.PacketName = "Specific Request (0x20)";
                ReservedPacket1.FieldLength = 7;
                ReservedPacket1.SelectedComboBox = "";
                ReservedPacket1.isValid = false;
                ReservedPacket1.isReservedPkt = true;  /*To get rid of reserved/proprietary warning*/
                temp.Add(ReservedPacket1);

                //Maximum Power Value
                QiPacketField MaximumPowerValuePacket = new QiPacketField();
                // Maximum Power Value has the same b5:0 span as Guaranteed Power Value. It is the
                // last field in this branch, so it is element eight of the result.
                MaximumPowerValuePacket.FieldName = "Maximum Power Value";
                MaximumPowerValuePacket.FieldDisplayString = "Maximum Power Value(B1-b5:0)";
                MaximumPowerValuePacket.FieldType = FieldType.HexTextBox;
                MaximumPowerValuePacket.DefaultValue = Request_Param;
                MaximumPowerValuePacket.Units = "";
                MaximumPowerValuePacket.MinValue = "0";
                MaximumPowerValuePacket.MaxValue = "255";
                MaximumPowerValuePacket.Multipliers = "";
                MaximumPowerValuePacket.ComboBoxEntries = new List<string>();
                // Its tag comes from Spec_Request.MaximuPowerValue, the same enum as Request and
                // Guaranteed Power Value.
                MaximumPowerValuePacket.FieldEnumName = ((int)Spec_Request.MaximuPowerValue);
                MaximumPowerValuePacket.ElementId = 0;
                MaximumPowerValuePacket.SelectedValue = Request_Param;
                MaximumPowerValuePacket.PacketName = "Specific Request (0x20)";
                MaximumPowerValuePacket.FieldLength = 7;
                MaximumPowerValuePacket.SelectedComboBox = "";
                MaximumPowerValuePacket.isValid = false;
                temp.Add(MaximumPowerValuePacket);

            }

            else if (fieldEnum == SpecificRequestField.FSKParameters)
            {
                //Depth
                QiPacketField DepthPacket1 = new QiPacketField();
                // FSK parameters branch: Depth (b1:0), Polarity (b2) and Reserved (b7:3) lead with
                // no isValid assignment, and their 2 + 1 + 5 bits make up the byte. The four
                // fields after them are set to isValid = false.
                DepthPacket1.FieldName = "Depth";
                DepthPacket1.FieldDisplayString = "Depth(B1-b1:0)";
                DepthPacket1.FieldType = FieldType.HexTextBox;
                // As in every branch, Depth shows Request_Param as both default and selected
                // value.
                DepthPacket1.DefaultValue = Request_Param;
                DepthPacket1.Units = "";
                DepthPacket1.MinValue = "0";
                DepthPacket1.MaxValue = "255";
                DepthPacket1.Multipliers = "";
                DepthPacket1.ComboBoxEntries = new List<string>();
                DepthPacket1.FieldEnumName = ((int)SRG.Depth);
                DepthPacket1.ElementId = 0;
                DepthPacket1.SelectedValue = Request_Param;
                DepthPacket1.PacketName = "Specific Request (0x20)";
                DepthPacket1.FieldLength = 7;
                DepthPacket1.SelectedComboBox = "";
                temp.Add(DepthPacket1);

                // Polarity follows Depth directly. It is part of the FSK layout, so it gets no
                // isValid assignment.
                QiPacketField PolarityPacket1 = new QiPacketField();
                PolarityPacket1.FieldName = "Polarity";
                PolarityPacket1.FieldDisplayString = "Polarity(B1-b2)";
                PolarityPacket1.FieldType = FieldType.HexTextBox;
                PolarityPacket1.DefaultValue = Request_Param;
                PolarityPacket1.Units = "";
                PolarityPacket1.MinValue = "0";
                PolarityPacket1.MaxValue = "255";
                PolarityPacket1.Multipliers = "";
                PolarityPacket1.ComboBoxEntries = new List<string>();
                PolarityPacket1.FieldEnumName = ((int)SRG.Polarity);
                PolarityPacket1.ElementId = 0;
                PolarityPacket1.SelectedValue = Request_Param;
                PolarityPacket1.PacketName = "Specific Request (0x20)";
                PolarityPacket1.FieldLength = 7;
                PolarityPacket1.SelectedComboBox = "";
                temp.Add(PolarityPacket1);



                //Reserved
                QiPacketField ReservedPacket3 = new QiPacketField();
                // Reserved b7:3 completes the FSK layout and, like the two fields before it, is
                // not marked invalid. It still gets isReservedPkt.
                ReservedPacket3.FieldName = "Reserved";
                ReservedPacket3.FieldDisplayString = "Reserved(B1-b7:3)";
                ReservedPacket3.FieldType = FieldType.HexTextBox;
                ReservedPacket3.DefaultValue = "0";
                ReservedPacket3.Units = "hex";
                ReservedPacket3.MinValue = "0";
                ReservedPacket3.MaxValue = "255";
                ReservedPacket3.Multipliers = "";
                ReservedPacket3.ComboBoxEntries = new List<string>();
                ReservedPacket3.FieldEnumName = ((int)RPPF.Reserved);
                ReservedPacket3.ElementId = 0;
                ReservedPacket3.SelectedValue = "0";
                ReservedPacket3.PacketName = "Specific Request (0x20)";
                ReservedPacket3.FieldLength = 7;
                ReservedPacket3.SelectedComboBox = "";
                ReservedPacket3.isReservedPkt = true;  /*To get rid of reserved/proprietary warning*/
                temp.Add(ReservedPacket3);

                //Maximum Power Value
                QiPacketField MaximumPowerValuePacket1 = new QiPacketField();
                // From Maximum Power Value onward, every field in this branch is flagged isValid =
                // false.
                MaximumPowerValuePacket1.FieldName = "Maximum Power Value";
                MaximumPowerValuePacket1.FieldDisplayString = "Maximum Power Value(B1-b5:0)";
                MaximumPowerValuePacket1.FieldType = FieldType.HexTextBox;
                MaximumPowerValuePacket1.DefaultValue = Request_Param;
                MaximumPowerValuePacket1.Units = "";
                MaximumPowerValuePacket1.MinValue = "0";
                MaximumPowerValuePacket1.MaxValue = "255";
                MaximumPowerValuePacket1.Multipliers = "";
                MaximumPowerValuePacket1.ComboBoxEntries = new List<string>();
                // The tag matches the other Maximum Power Value fields, so all four branches give
                // the same field the same FieldEnumName.
                MaximumPowerValuePacket1.FieldEnumName = ((int)Spec_Request.MaximuPowerValue);
                MaximumPowerValuePacket1.ElementId = 0;
                MaximumPowerValuePacket1.SelectedValue = Request_Param;
                MaximumPowerValuePacket1.PacketName = "Specific Request (0x20)";
                MaximumPowerValuePacket1.FieldLength = 7;
                MaximumPowerValuePacket1.SelectedComboBox = "";
                MaximumPowerValuePacket1.isValid = false;
                temp.Add(MaximumPowerValuePacket1);

                //Reserved
                QiPacketField ReservedPacket4 = new QiPacketField();
                ReservedPacket4.FieldName = "Reserved";
                // Reserved b7:6 belongs to the power layouts, not the FSK one, so here it carries
                // both isReservedPkt and isValid = false.
                ReservedPacket4.FieldDisplayString = "Reserved(B1-b7:6)";
                ReservedPacket4.FieldType = FieldType.HexTextBox;
                ReservedPacket4.DefaultValue = "0";
                ReservedPacket4.Units = "hex";
                ReservedPacket4.MinValue = "0";
                ReservedPacket4.MaxValue = "3";
                ReservedPacket4.Multipliers = "";
                ReservedPacket4.ComboBoxEntries = new List<string>();
                ReservedPacket4.FieldEnumName = ((int)RPPF.Reserved);
                ReservedPacket4.ElementId = 0;
                ReservedPacket4.SelectedValue = "0";
                ReservedPacket4.PacketName = "Specific Request (0x20)";
                ReservedPacket4.FieldLength = 7;
                ReservedPacket4.SelectedComboBox = "";
                ReservedPacket4.isReservedPkt = true;  /*To get rid of reserved/proprietary warning*/
                // In this branch, isValid is assigned after isReservedPkt; the two properties are
                // set independently.
                ReservedPacket4.isValid = false;
                temp.Add(ReservedPacket4);

                //Guranteed Power Value
                QiPacketField GuranteedPowerPacket1 = new QiPacketField();
                GuranteedPowerPacket1.FieldName = "Guranteed Power Value";
                GuranteedPowerPacket1.FieldDisplayString = "Guranteed Power Value(B1-b5:0)";
                GuranteedPowerPacket1.FieldType = FieldType.HexTextBox;
                GuranteedPowerPacket1.DefaultValue = Request_Param;
                GuranteedPowerPacket1.Units = "";
                GuranteedPowerPacket1.MinValue = "0";
                GuranteedPowerPacket1.MaxValue = "255";
                GuranteedPowerPacket1.Multipliers = "";
                GuranteedPowerPacket1.ComboBoxEntries = new List<string>();
                GuranteedPowerPacket1.FieldEnumName = ((int)Spec_Request.GuranteedPowerValue);
                GuranteedPowerPacket1.ElementId = 0;
                GuranteedPowerPacket1.SelectedValue = Request_Param;
                GuranteedPowerPacket1.PacketName = "Specific Request (0x20)";
                GuranteedPowerPacket1.FieldLength = 7;
                // SelectedComboBox is "0" here too, the same as on the Guaranteed Power Value
                // field in the other branches.
                GuranteedPowerPacket1.SelectedComboBox = "0";
                GuranteedPowerPacket1.isValid = false;
                temp.Add(GuranteedPowerPacket1);

                //Request Parameter
                QiPacketField RequestParameterPacket1 = new QiPacketField();
                RequestParameterPacket1.FieldName = "Request Parameter";
                RequestParameterPacket1.FieldDisplayString = "Request Parameter(B1-b7:0)";
                RequestParameterPacket1.FieldType = FieldType.HexTextBox;
                RequestParameterPacket1.DefaultValue = Request_Param;
                RequestParameterPacket1.Units = "";
                RequestParameterPacket1.MinValue = "0";
                RequestParameterPacket1.MaxValue = "255";
                RequestParameterPacket1.Multipliers = "";
                RequestParameterPacket1.ComboBoxEntries = new List<string>();
                // Request Parameter comes last in the FSK branch and is flagged invalid like the
                // three fields before it.
                RequestParameterPacket1.FieldEnumName = ((int)Spec_Request_F2.RequestParameter);
                RequestParameterPacket1.ElementId = 0;
                RequestParameterPacket1.SelectedValue = Request_Param;
                RequestParameterPacket1.PacketName = "Specific Request (0x20)";
                RequestParameterPacket1.FieldLength = 7;
                RequestParameterPacket1.SelectedComboBox = "";
                RequestParameterPacket1.isValid = false;
                temp.Add(RequestParameterPacket1);
            }

            else if (fieldEnum == SpecificRequestField.MaximumPower)
            {
                //Maximum Power Value
                QiPacketField MaximumPowerValuePacket2 = new QiPacketField();
                // Maximum Power branch: Maximum Power Value (b5:0) and Reserved (b7:6) lead with
                // no isValid assignment, mirroring the Guaranteed Power layout so that 6 + 2 bits
                // cover the byte. The five fields after them are flagged isValid = false.
                MaximumPowerValuePacket2.FieldName = "Maximum Power Value";
                MaximumPowerValuePacket2.FieldDisplayString = "Maximum Power Value(B1-b5:0)";
                MaximumPowerValuePacket2.FieldType = FieldType.HexTextBox;
                // Like the other fields in the layout, the leading power value shows Request_Param
                // as both default and selected value.
                MaximumPowerValuePacket2.DefaultValue = Request_Param;
                MaximumPowerValuePacket2.Units = "";
                MaximumPowerValuePacket2.MinValue = "0";
                MaximumPowerValuePacket2.MaxValue = "255";
                MaximumPowerValuePacket2.Multipliers = "";
                MaximumPowerValuePacket2.ComboBoxEntries = new List<string>();
                MaximumPowerValuePacket2.FieldEnumName = ((int)Spec_Request.MaximuPowerValue);
                MaximumPowerValuePacket2.ElementId = 0;
                MaximumPowerValuePacket2.SelectedValue = Request_Param;
                MaximumPowerValuePacket2.PacketName = "Specific Request (0x20)";
                MaximumPowerValuePacket2.FieldLength = 7;
                MaximumPowerValuePacket2.SelectedComboBox = "";
                temp.Add(MaximumPowerValuePacket2);

                //Reserved
                QiPacketField ReservedPacket5 = new QiPacketField();
                // This b7:6 Reserved field is part of the leading pair, so it gets isReservedPkt
                // but no isValid assignment.
                ReservedPacket5.FieldName = "Reserved";
                ReservedPacket5.FieldDisplayString = "Reserved(B1-b7:6)";
                ReservedPacket5.FieldType = FieldType.HexTextBox;
                ReservedPacket5.DefaultValue = "0";
                ReservedPacket5.Units = "hex";
                ReservedPacket5.MinValue = "0";
                ReservedPacket5.MaxValue = "3";
                ReservedPacket5.Multipliers = "";
                ReservedPacket5.ComboBoxEntries = new List<string>();
                ReservedPacket5.FieldEnumName = ((int)RPPF.Reserved);
                ReservedPacket5.ElementId = 0;
                ReservedPacket5.SelectedValue = "0";
                ReservedPacket5.PacketName = "Specific Request (0x20)";
                ReservedPacket5.FieldLength = 7;
                ReservedPacket5.SelectedComboBox = "";
                ReservedPacket5.isReservedPkt = true;  /*To get rid of reserved/proprietary warning*/
                temp.Add(ReservedPacket5);

                //Guranteed Power Value
                QiPacketField GuranteedPowerPacket2 = new QiPacketField();
                // Guaranteed Power Value is outside this layout and is flagged invalid below, even
                // though it has the same b5:0 span as the leading field.
                GuranteedPowerPacket2.FieldName = "Guranteed Power Value";
                GuranteedPowerPacket2.FieldDisplayString = "Guranteed Power Value(B1-b5:0)";
                GuranteedPowerPacket2.FieldType = FieldType.HexTextBox;
                GuranteedPowerPacket2.DefaultValue = Request_Param;
                GuranteedPowerPacket2.Units = "";
                GuranteedPowerPacket2.MinValue = "0";
                GuranteedPowerPacket2.MaxValue = "255";
                GuranteedPowerPacket2.Multipliers = "";
                GuranteedPowerPacket2.ComboBoxEntries = new List<string>();
                GuranteedPowerPacket2.FieldEnumName = ((int)Spec_Request.GuranteedPowerValue);
                GuranteedPowerPacket2.ElementId = 0;
                GuranteedPowerPacket2.SelectedValue = Request_Param;
                GuranteedPowerPacket2.PacketName = "Specific Request (0x20)";
                GuranteedPowerPacket2.FieldLength = 7;
                GuranteedPowerPacket2.SelectedComboBox = "0";
                GuranteedPowerPacket2.isValid = false;
                temp.Add(GuranteedPowerPacket2);

                //Depth
                QiPacketField DepthPacket2 = new QiPacketField();
                DepthPacket2.FieldName = "Depth";
                DepthPacket2.FieldDisplayString = "Depth(B1-b1:0)";
                DepthPacket2.FieldType = FieldType.HexTextBox;
                DepthPacket2.DefaultValue = Request_Param;
                DepthPacket2.Units = "";
                DepthPacket2.MinValue = "0";
                DepthPacket2.MaxValue = "255";
                DepthPacket2.Multipliers = "";
                DepthPacket2.ComboBoxEntries = new List<string>();
                DepthPacket2.FieldEnumName = ((int)SRG.Depth);
                DepthPacket2.ElementId = 0;
                DepthPacket2.SelectedValue = Request_Param;
                DepthPacket2.PacketName = "Specific Request (0x20)";
                DepthPacket2.FieldLength = 7;
                DepthPacket2.SelectedComboBox = "";
                // Depth is outside the Maximum Power layout and is flagged invalid.
                DepthPacket2.isValid = false;
                temp.Add(DepthPacket2);

                //Polarity
                QiPacketField PolarityPacket2 = new QiPacketField();
                PolarityPacket2.FieldName = "Polarity";
                PolarityPacket2.FieldDisplayString = "Polarity(B1-b2)";
                PolarityPacket2.FieldType = FieldType.HexTextBox;
                PolarityPacket2.DefaultValue = Request_Param;
                PolarityPacket2.Units = "";
                PolarityPacket2.MinValue = "0";
                PolarityPacket2.MaxValue = "255";
                PolarityPacket2.Multipliers = "";
                PolarityPacket2.ComboBoxEntries = new List<string>();
                PolarityPacket2.FieldEnumName = ((int)SRG.Polarity);
                PolarityPacket2.ElementId = 0;
                PolarityPacket2.SelectedValue = Request_Param;
                PolarityPacket2.PacketName = "Specific Request (0x20)";
                PolarityPacket2.FieldLength = 7;
                PolarityPacket2.SelectedComboBox = "";
                PolarityPacket2.isValid = false;
                temp.Add(PolarityPacket2);

                //Reserved
                QiPacketField ReservedPacket6 = new QiPacketField();
                // In this branch the b7:3 Reserved field is not part of the layout, so it carries
                // both isValid = false and isReservedPkt.
                ReservedPacket6.FieldName = "Reserved";
                ReservedPacket6.FieldDisplayString = "Reserved(B1-b7:3)";
                ReservedPacket6.FieldType = FieldType.HexTextBox;
                ReservedPacket6.DefaultValue = "0";
                ReservedPacket6.Units = "hex";
                ReservedPacket6.MinValue = "0";
                ReservedPacket6.MaxValue = "255";
                ReservedPacket6.Multipliers = "";
                ReservedPacket6.ComboBoxEntries = new List<string>();
                ReservedPacket6.FieldEnumName = ((int)RPPF.Reserved);
                ReservedPacket6.ElementId = 0;
                ReservedPacket6.SelectedValue = "0";
                ReservedPacket6.PacketName = "Specific Request (0x20)";
                ReservedPacket6.FieldLength = 7;
                ReservedPacket6.SelectedComboBox = "";
                ReservedPacket6.isValid = false;
                ReservedPacket6.isReservedPkt = true;  /*To get rid of reserved/proprietary warning*/
                temp.Add(ReservedPacket6);


                //Request Parameter
                QiPacketField RequestParameterPacket2 = new QiPacketField();
                // Request Parameter closes this branch's list and is flagged like the other fields
                // outside the layout.
                RequestParameterPacket2.FieldName = "Request Parameter";
                RequestParameterPacket2.FieldDisplayString = "Request Parameter(B1-b7:0)";
                RequestParameterPacket2.FieldType = FieldType.HexTextBox;
                RequestParameterPacket2.DefaultValue = Request_Param;
                RequestParameterPacket2.Units = "";
                RequestParameterPacket2.MinValue = "0";
                RequestParameterPacket2.MaxValue = "255";
                RequestParameterPacket2.Multipliers = "";
                RequestParameterPacket2.ComboBoxEntries = new List<string>();
                RequestParameterPacket2.FieldEnumName = ((int)Spec_Request_F2.RequestParameter);
                RequestParameterPacket2.ElementId = 0;
                RequestParameterPacket2.SelectedValue = Request_Param;
                RequestParameterPacket2.PacketName = "Specific Request (0x20)";
                RequestParameterPacket2.FieldLength = 7;
                RequestParameterPacket2.SelectedComboBox = "";
                RequestParameterPacket2.isValid = false;
                temp.Add(RequestParameterPacket2);
            }
            else
            {

                //Request Parameter
                QiPacketField RequestParameterPacket4 = new QiPacketField();
                // Default branch. It runs for every fieldEnum other than GuaranteedPower,
                // FSKParameters and MaximumPower: EndNegotiation, ReceivedPowerPacketType,
                // Reserved, Reserved_EF, the Proprietary codes and any value not listed above.
                // Request Parameter (b7:0) fills the whole byte alone, so it leads and is the only
                // field here with no isValid assignment. The other six are flagged false.
                RequestParameterPacket4.FieldName = "Request Parameter";
                RequestParameterPacket4.FieldDisplayString = "Request Parameter(B1-b7:0)";
                RequestParameterPacket4.FieldType = FieldType.HexTextBox;
                // Request Parameter shows the caller's Request_Param, and here it is the field the
                // layout uses for the whole byte.
                RequestParameterPacket4.DefaultValue = Request_Param;
                RequestParameterPacket4.Units = "";
                RequestParameterPacket4.MinValue = "0";
                RequestParameterPacket4.MaxValue = "255";
                RequestParameterPacket4.Multipliers = "";
                RequestParameterPacket4.ComboBoxEntries = new List<string>();
                RequestParameterPacket4.FieldEnumName = ((int)Spec_Request_F2.RequestParameter);
                RequestParameterPacket4.ElementId = 0;
                RequestParameterPacket4.SelectedValue = Request_Param;
                RequestParameterPacket4.PacketName = "Specific Request (0x20)";
                RequestParameterPacket4.FieldLength = 7;
                RequestParameterPacket4.SelectedComboBox = "";
                // Request Parameter is added right after the Request field, so it is element two
                // of the result on this path.
                temp.Add(RequestParameterPacket4);

                //Guranteed Power Value
                QiPacketField GuranteedPowerPacket4 = new QiPacketField();
                GuranteedPowerPacket4.FieldName = "Guranteed Power Value";
                GuranteedPowerPacket4.FieldDisplayString = "Guranteed Power Value(B1-b5:0)";
                GuranteedPowerPacket4.FieldType = FieldType.HexTextBox;
                GuranteedPowerPacket4.DefaultValue = Request_Param;
                GuranteedPowerPacket4.Units = "";
                GuranteedPowerPacket4.MinValue = "0";
                GuranteedPowerPacket4.MaxValue = "255";
                GuranteedPowerPacket4.Multipliers = "";
                GuranteedPowerPacket4.ComboBoxEntries = new List<string>();
                GuranteedPowerPacket4.FieldEnumName = ((int)Spec_Request.GuranteedPowerValue);
                GuranteedPowerPacket4.ElementId = 0;
                GuranteedPowerPacket4.SelectedValue = Request_Param;
                GuranteedPowerPacket4.PacketName = "Specific Request (0x20)";
                GuranteedPowerPacket4.FieldLength = 7;
                // SelectedComboBox "0" is kept on this field here as well.
                GuranteedPowerPacket4.SelectedComboBox = "0";
                GuranteedPowerPacket4.isValid = false;
                temp.Add(GuranteedPowerPacket4);

                //Reserved
                QiPacketField ReservedPacket8 = new QiPacketField();
                // Both Reserved fields in this branch carry isValid = false as well as
                // isReservedPkt.
                ReservedPacket8.FieldName = "Reserved";
                ReservedPacket8.FieldDisplayString = "Reserved(B1-b7:6)";
                ReservedPacket8.FieldType = FieldType.HexTextBox;
                ReservedPacket8.DefaultValue = "0";
                ReservedPacket8.Units = "hex";
                ReservedPacket8.MinValue = "0";
                ReservedPacket8.MaxValue = "3";
                ReservedPacket8.Multipliers = "";
                ReservedPacket8.ComboBoxEntries = new List<string>();
                ReservedPacket8.FieldEnumName = ((int)RPPF.Reserved);
                ReservedPacket8.ElementId = 0;
                ReservedPacket8.SelectedValue = "0";
                ReservedPacket8.PacketName = "Specific Request (0x20)";
                ReservedPacket8.FieldLength = 7;
                ReservedPacket8.SelectedComboBox = "";
                ReservedPacket8.isValid = false;
                ReservedPacket8.isReservedPkt = true;  /*To get rid of reserved/proprietary warning*/
                // The b7:6 Reserved field comes before Depth and Polarity in this branch, an order
                // no other branch uses.
                temp.Add(ReservedPacket8);

                //Depth
                QiPacketField DepthPacket3 = new QiPacketField();
                DepthPacket3.FieldName = "Depth";
                DepthPacket3.FieldDisplayString = "Depth(B1-b1:0)";
                DepthPacket3.FieldType = FieldType.HexTextBox;
                DepthPacket3.DefaultValue = Request_Param;
                DepthPacket3.Units = "";
                DepthPacket3.MinValue = "0";
                DepthPacket3.MaxValue = "255";
                DepthPacket3.Multipliers = "";
                DepthPacket3.ComboBoxEntries = new List<string>();
                DepthPacket3.FieldEnumName = ((int)SRG.Depth);
                DepthPacket3.ElementId = 0;
                DepthPacket3.SelectedValue = Request_Param;
                DepthPacket3.PacketName = "Specific Request (0x20)";
                DepthPacket3.FieldLength = 7;
                DepthPacket3.SelectedComboBox = "";
                DepthPacket3.isValid = false;
                // Depth and Polarity are outside the default layout and are flagged invalid.
                temp.Add(DepthPacket3);

                //Polarity
                QiPacketField PolarityPacket3 = new QiPacketField();
                PolarityPacket3.FieldName = "Polarity";
                PolarityPacket3.FieldDisplayString = "Polarity(B1-b2)";
                PolarityPacket3.FieldType = FieldType.HexTextBox;
                PolarityPacket3.DefaultValue = Request_Param;
                PolarityPacket3.Units = "";
                PolarityPacket3.MinValue = "0";
                PolarityPacket3.MaxValue = "255";
                PolarityPacket3.Multipliers = "";
                PolarityPacket3.ComboBoxEntries = new List<string>();
                PolarityPacket3.FieldEnumName = ((int)SRG.Polarity);
                PolarityPacket3.ElementId = 0;
                PolarityPacket3.SelectedValue = Request_Param;
                PolarityPacket3.PacketName = "Specific Request (0x20)";
                PolarityPacket3.FieldLength = 7;
                PolarityPacket3.SelectedComboBox = "";
                PolarityPacket3.isValid = false;
                // Polarity is followed by the b7:3 Reserved field and then Maximum Power Value,
                // which completes the seven fields of this branch.
                temp.Add(PolarityPacket3);

                //Reserved
                QiPacketField ReservedPacket7 = new QiPacketField();
                ReservedPacket7.FieldName = "Reserved";
                ReservedPacket7.FieldDisplayString = "Reserved(B1-b7:3)";
                ReservedPacket7.FieldType = FieldType.HexTextBox;
                ReservedPacket7.DefaultValue = "0";
                ReservedPacket7.Units = "hex";
                ReservedPacket7.MinValue = "0";
                ReservedPacket7.MaxValue = "255";
                ReservedPacket7.Multipliers = "";
                ReservedPacket7.ComboBoxEntries = new List<string>();
                ReservedPacket7.FieldEnumName = ((int)RPPF.Reserved);
                ReservedPacket7.ElementId = 0;
                ReservedPacket7.SelectedValue = "0";
                ReservedPacket7.PacketName = "Specific Request (0x20)";
                ReservedPacket7.FieldLength = 7;
                ReservedPacket7.SelectedComboBox = "";
                ReservedPacket7.isReservedPkt = true;  /*To get rid of reserved/proprietary warning*/
                ReservedPacket7.isValid = false;
                temp.Add(ReservedPacket7);

                //Maximum Power Value
                QiPacketField MaximumPowerValuePacket3 = new QiPacketField();
                // Maximum Power Value is the last field added on this path, so it is the eighth
                // element of the result.
                MaximumPowerValuePacket3.FieldName = "Maximum Power Value";
                MaximumPowerValuePacket3.FieldDisplayString = "Maximum Power Value(B1-b5:0)";
                MaximumPowerValuePacket3.FieldType = FieldType.HexTextBox;
                MaximumPowerValuePacket3.DefaultValue = Request_Param;
                MaximumPowerValuePacket3.Units = "";
                MaximumPowerValuePacket3.MinValue = "0";
                MaximumPowerValuePacket3.MaxValue = "255";
                MaximumPowerValuePacket3.Multipliers = "";
                MaximumPowerValuePacket3.ComboBoxEntries = new List<string>();
                MaximumPowerValuePacket3.FieldEnumName = ((int)Spec_Request.MaximuPowerValue);
                MaximumPowerValuePacket3.ElementId = 0;
                MaximumPowerValuePacket3.SelectedValue = Request_Param;
                MaximumPowerValuePacket3.PacketName = "Specific Request (0x20)";
                MaximumPowerValuePacket3.FieldLength = 7;
                MaximumPowerValuePacket3.SelectedComboBox = "";
                MaximumPowerValuePacket3.isValid = false;
                temp.Add(MaximumPowerValuePacket3);
            }

            // The list always holds eight fields: Request plus the seven added by whichever branch
            // ran. Each call returns a new list, and nothing in this method keeps a reference to
            // it.
            return temp;
        }

    }
}
