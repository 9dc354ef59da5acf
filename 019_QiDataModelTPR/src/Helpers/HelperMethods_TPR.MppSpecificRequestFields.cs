/*
 * Builds the editable field list for the Specific Request (0x20) packet from a chosen request type
 * and a few caller values. A Request combobox field goes in first, and then twenty candidate
 * sub-fields are each created with a display label, a range and a starting value, all of them on
 * every call whether or not the chosen request uses them. A second if-chain on the same request
 * enum then decides which candidates are left alone and which get isValid = false, and it fixes
 * the order in which they are appended after the Request field. Nothing is kept between calls:
 * each call returns a new list of new field objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {
        /// <summary>
        /// fieldEnum drives two separate if-chains: the first picks the Request combobox entry and
        /// the second picks which sub-fields stay usable and in what order they are appended.
        /// Request_Param is one string reused as the starting value of many fields, so it must
        /// parse as an int unless it is "" (see the Load Power fields). A null value passes the !=
        /// "" test and reaches int.Parse. SelectFreq and SelectProfile are combobox positions for
        /// the frequency and profile fields. A new request type has to be added to both chains and
        /// to the Request entry list.
        /// </summary>
        public List<QiDataResultsModel.Models.QiPacketField> UpdateSpecificRequestPayload_MPP(AppFrameWork.SpecificRequestField_MPP fieldEnum, string Request_Param = "0", int SelectFreq = 0, int Chime = 0, int chimeParam = 0, int SelectProfile = 0)
        {
            // The list order is exactly the order of the Add calls below, so moving one Add moves
            // where that field appears. The Request field is added first on every path, so it
            // always sits at index 0 of the result.
            List<QiDataResultsModel.Models.QiPacketField> newPkt = new List<QiDataResultsModel.Models.QiPacketField>();

            #region Packet Field Request Field Configure
            // The Request field is a combobox whose selection is stored as label text plus a list
            // position. Its DefaultValue and SelectedValue stay "" because the chosen request
            // lives in SelectedComboBox and SelectedComboBoxEntryIndex instead.
            QiDataResultsModel.Models.QiPacketField pkt4 = new QiDataResultsModel.Models.QiPacketField();

            pkt4.FieldName = "Request";
            pkt4.FieldDisplayString = "Request(B0-b7:0)";
            pkt4.FieldType = 2; //combobox request field
            pkt4.DefaultValue = "";
            pkt4.Units = "";
            // The 0–255 range covers one full byte for the request code, while the actual choice
            // is made through the entries below.
            pkt4.MinValue = "0";
            pkt4.MaxValue = "255";
            pkt4.Multipliers = "";
            // A field's SelectedComboBoxEntryIndex is its position in this list, not the hex code
            // in the label. For example, "SRQ/freqsel (0xF0)" is at position 7 because the seven
            // entries 0x00–0x06 take positions 0–6, and "SRQ/PLA (0xA0)" is last at position 20
            // even though 0xA0 is smaller than 0xF0. Inserting or removing an entry shifts every
            // later hard-coded index in the chain below.
            pkt4.ComboBoxEntries = new List<string>() { "End Negotiation(0x00)",
                                                        "Guaranteed Load Power(0x01)",
                                                        "Received Power reporting(0x02)",
                                                        "FSK configuration(0x03)",
                                                        "Reference Power(0x04)",
                                                        "Re-ping delay(0x05)",
                                                        "Recalibration support(0x06)",
                                                        "SRQ/freqsel (0xF0)",
                                                        "Reserved (0xF1)",
                                                        "SRQ/chime (0xF2)",
                                                        "SRQ/egpl (0xF3)",
                                                        "SRQ/egph (0xF4)",
                                                        "SRQ/cloakl (0xF5)",
                                                        "SRQ/pcp (0xF6)",
                                                        "SRQ/cloakh (0xF7)",
                                                        "SRQ/detect (0xF8)",
                                                        "Reserved (0xF9)",
                                                        "Reserved (0xFA)",
                                                        "Reserved (0xFB)",
                                                        "Reserved (0xFC)",
                                                        "SRQ/PLA (0xA0)"
                                                    };
            // Combobox fields take their FieldEnumName from TransactionFields_MPP_enum_combobox,
            // and text fields take it from TransactionFields_MPP. The Frequency Selector and
            // Profile comboboxes follow the same split.
            pkt4.FieldEnumName = (int)TransactionFields_MPP_enum_combobox.Request;
            pkt4.ElementId = 0;
            pkt4.SelectedValue = "";
            pkt4.PacketName = "Specific Request (0x20)";
            // FieldLength here is the number of combobox entries, which is 21 for this list. It is
            // not a bit width like the hard-coded 9 on the other fields. Adding or removing an
            // entry changes it.
            pkt4.FieldLength = pkt4.ComboBoxEntries.Count();

            // This chain only sets the Request field's selection, and each label string must match
            // its entry in ComboBoxEntries character for character. An enum value that matches no
            // branch here leaves SelectedComboBox and SelectedComboBoxEntryIndex unassigned on
            // pkt4.
            if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.End_Negotiation)
            {
                pkt4.SelectedComboBox = "End Negotiation(0x00)";
                pkt4.SelectedComboBoxEntryIndex = "0";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.Guaranteed_Load_Power)
            {
                pkt4.SelectedComboBox = "Guaranteed Load Power(0x01)";
                pkt4.SelectedComboBoxEntryIndex = "1";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.Received_Power_reporting)
            {
                pkt4.SelectedComboBox = "Received Power reporting(0x02)";
                pkt4.SelectedComboBoxEntryIndex = "2";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SELECTED_FREQUENCY_CONFIGURATION)
            {
                // The enum name SELECTED_FREQUENCY_CONFIGURATION maps to the "FSK
                // configuration(0x03)" entry at position 3. The only link between that name and
                // that label is this branch.
                pkt4.SelectedComboBox = "FSK configuration(0x03)";
                pkt4.SelectedComboBoxEntryIndex = "3";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.Re_ping_delay)
            {
                // Position 4, the "Reference Power(0x04)" entry, is skipped, so Re-ping delay is
                // at position 5, which here matches its hex code.
                pkt4.SelectedComboBox = "Re-ping delay(0x05)";
                pkt4.SelectedComboBoxEntryIndex = "5";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.Recalibration_support)
            {
                pkt4.SelectedComboBox = "Recalibration support(0x06)";
                pkt4.SelectedComboBoxEntryIndex = "6";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_FREQSEL)
            {
                // From this branch on, list position and hex code no longer match. Code 0xF0 is at
                // position 7, and each later SRQ or Reserved entry counts up by one from there.
                pkt4.SelectedComboBox = "SRQ/freqsel (0xF0)";
                pkt4.SelectedComboBoxEntryIndex = "7";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.RESERVED_EF)
            {
                // RESERVED_EF is used as it stands. It selects the "Reserved (0xF1)" entry, which
                // is at position 8.
                pkt4.SelectedComboBox = "Reserved (0xF1)";
                pkt4.SelectedComboBoxEntryIndex = "8";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_CHIME)
            {
                pkt4.SelectedComboBox = "SRQ/chime (0xF2)";
                pkt4.SelectedComboBoxEntryIndex = "9";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_EGPL)
            {
                pkt4.SelectedComboBox = "SRQ/egpl (0xF3)";
                pkt4.SelectedComboBoxEntryIndex = "10";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_EGPH)
            {
                pkt4.SelectedComboBox = "SRQ/egph (0xF4)";
                pkt4.SelectedComboBoxEntryIndex = "11";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_CLOAKL)
            {
                pkt4.SelectedComboBox = "SRQ/cloakl (0xF5)";
                pkt4.SelectedComboBoxEntryIndex = "12";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_PCP)
            {
                pkt4.SelectedComboBox = "SRQ/pcp (0xF6)";
                pkt4.SelectedComboBoxEntryIndex = "13";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_CLOAKH)
            {
                pkt4.SelectedComboBox = "SRQ/cloakh (0xF7)";
                pkt4.SelectedComboBoxEntryIndex = "14";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_DETECT)
            {
                pkt4.SelectedComboBox = "SRQ/detect (0xF8)";
                pkt4.SelectedComboBoxEntryIndex = "15";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.RESERVED_F9)
            {
                pkt4.SelectedComboBox = "Reserved (0xF9)";
                pkt4.SelectedComboBoxEntryIndex = "16";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.RESERVED_FA)
            {
                pkt4.SelectedComboBox = "Reserved (0xFA)";
                pkt4.SelectedComboBoxEntryIndex = "17";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.RESERVED_FB)
            {
                pkt4.SelectedComboBox = "Reserved (0xFB)";
                pkt4.SelectedComboBoxEntryIndex = "18";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.RESERVED_FC)
            {
                // RESERVED_FC is at position 19, the last of the 0xF entries, just before the PLA
                // entry.
                pkt4.SelectedComboBox = "Reserved (0xFC)";
                pkt4.SelectedComboBoxEntryIndex = "19";
            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_PLA)
            {
                // Position 20 is the highest valid index, because the list holds 21 entries
                // (positions 0–20).
                pkt4.SelectedComboBox = "SRQ/PLA (0xA0)";
                pkt4.SelectedComboBoxEntryIndex = "20";
            }
          


            // The Request field is added before the branch-dependent section, so it comes ahead of
            // every sub-field. Its isValid is never assigned in this method.
            newPkt.Add(pkt4);
            #endregion

            #region Packet Field Request_Parameter Field Configure
            // Parameter is a generic one-byte text field with range 0–255. It uses Request_Param
            // for both its default and its current value, so a caller's "0" shows as 0 in both.
            QiDataResultsModel.Models.QiPacketField pkt5 = new QiDataResultsModel.Models.QiPacketField();
            pkt5.FieldName = "Parameter";
            pkt5.FieldDisplayString = "Parameter(B1-b7:0)";
            pkt5.FieldType = 1; // text box Field
            pkt5.DefaultValue = Request_Param;
            pkt5.Units = "";
            pkt5.MinValue = "0";
            pkt5.MaxValue = "255";
            pkt5.Multipliers = "";
            pkt5.ComboBoxEntries = new List<string>();
            pkt5.FieldEnumName = (int)TransactionFields_MPP.Parameter;
            pkt5.ElementId = 0;
            pkt5.SelectedValue = Request_Param;
            pkt5.PacketName = "Specific Request (0x20)";
            pkt5.FieldLength = 9; //hard-code
            pkt5.SelectedComboBox = "";
            #endregion

            #region Packet Field Pol Field Configure

            // Pol is a single-bit field, which is why its range is 0–1. It is left valid only on
            // the SELECTED_FREQUENCY_CONFIGURATION path, between the five-bit reserved field and
            // Depth.
            QiDataResultsModel.Models.QiPacketField pkt6 = new QiDataResultsModel.Models.QiPacketField();
            pkt6.FieldName = "Pol";
            pkt6.FieldDisplayString = "Pol(B1-b2)";
            pkt6.FieldType = 1; // text box Field
            pkt6.DefaultValue = "0";
            pkt6.Units = "";
            pkt6.MinValue = "0";
            pkt6.MaxValue = "1";
            pkt6.Multipliers = "";
            pkt6.ComboBoxEntries = new List<string>();
            pkt6.FieldEnumName = (int)TransactionFields_MPP.Pol;
            pkt6.ElementId = 0;
            pkt6.SelectedValue = "0";
            pkt6.PacketName = "Specific Request (0x20)";
            pkt6.FieldLength = 9; //hard-code
            pkt6.SelectedComboBox = "";

            #endregion

            #region Packet Field Depth Field Configure
            // Depth covers two bits, so its range is 0–3 (2^2 − 1). Like Pol, it is used only on
            // the SELECTED_FREQUENCY_CONFIGURATION path.
            QiDataResultsModel.Models.QiPacketField pkt7 = new QiDataResultsModel.Models.QiPacketField();
            pkt7.FieldName = "Depth";
            pkt7.FieldDisplayString = "Depth(B1-b1:0)";
            pkt7.FieldType = 1; // text box Field
            pkt7.DefaultValue = "0";
            pkt7.Units = "";
            pkt7.MinValue = "0";
            pkt7.MaxValue = "3";
            pkt7.Multipliers = "";
            pkt7.ComboBoxEntries = new List<string>();
            pkt7.FieldEnumName = (int)TransactionFields_MPP.Depth;
            pkt7.ElementId = 0;
            pkt7.SelectedValue = "0";
            pkt7.PacketName = "Specific Request (0x20)";
            pkt7.FieldLength = 9; //hard-code
            pkt7.SelectedComboBox = "";

            #endregion

            #region Packet Field Requested Load Power Field Configure
            // Requested Load Power covers six bits, so its range is 0–63. It stays valid only for
            // Guaranteed_Load_Power. It takes Request_Param directly: "40" fits, while "64" is
            // above MaxValue, and nothing in this method rejects it.
            QiDataResultsModel.Models.QiPacketField pkt8 = new QiDataResultsModel.Models.QiPacketField();
            pkt8.FieldName = "Requested Load Power";
            pkt8.FieldDisplayString = "Requested Load Power(B1-b5:0)";
            pkt8.FieldType = 1; // text box Field
            pkt8.DefaultValue = Request_Param;
            pkt8.Units = "";
            pkt8.MinValue = "0";
            pkt8.MaxValue = "63";
            pkt8.Multipliers = "";
            pkt8.ComboBoxEntries = new List<string>();
            pkt8.FieldEnumName = (int)TransactionFields_MPP.RequestedLoadPower;
            pkt8.ElementId = 0;
            pkt8.SelectedValue = Request_Param;
            pkt8.PacketName = "Specific Request (0x20)";
            pkt8.FieldLength = 9; //hard-code
            pkt8.SelectedComboBox = "";
            #endregion
            #region Packet Field Reserved Field (b6:7) Configure
            // This two-bit reserved field (range 0–3) sits above a six-bit value: 2 + 6 = 8 bits.
            // It is left valid on the Guaranteed_Load_Power, Re_ping_delay and NEW_REFERENCE_POWER
            // paths.
            QiDataResultsModel.Models.QiPacketField pkt9 = new QiDataResultsModel.Models.QiPacketField();
            pkt9.FieldName = "Reserved";
            pkt9.FieldDisplayString = "Reserved(B1-b7:6)";
            pkt9.FieldType = 1; // text box Field
            pkt9.DefaultValue = "0";
            pkt9.Units = "";
            pkt9.MinValue = "0";
            pkt9.MaxValue = "3";
            pkt9.Multipliers = "";
            pkt9.ComboBoxEntries = new List<string>();
            // Every reserved field built here (pkt9, pkt10, pkt11, pkt14, pkt20 and pkt27) uses
            // the same FieldEnumName, Reserved_b6b3. Looking up a field by FieldEnumName alone can
            // therefore match any of them; FieldDisplayString is what tells them apart.
            pkt9.FieldEnumName = (int)TransactionFields_MPP.Reserved_b6b3;
            pkt9.ElementId = 0;
            pkt9.SelectedValue = "0";
            pkt9.PacketName = "Specific Request (0x20)";
            pkt9.FieldLength = 9; //hard-code
            pkt9.SelectedComboBox = "";
            // isReservedPkt = true marks this entry as a reserved field, as opposed to the data
            // fields that carry caller values.
            pkt9.isReservedPkt = true;
            #endregion

            #region Packet Field Reserved Byte Field Configure
            // This whole-byte reserved field has range 0–255, or eight bits. It is the only field
            // left valid on the Recalibration_support path.
            QiDataResultsModel.Models.QiPacketField pkt10 = new QiDataResultsModel.Models.QiPacketField();
            pkt10.FieldName = "Reserved";
            pkt10.FieldDisplayString = "Reserved(B1-b7:0)";
            pkt10.FieldType = 1; // text box Field
            pkt10.DefaultValue = "0";
            pkt10.Units = "";
            pkt10.MinValue = "0";
            pkt10.MaxValue = "255";
            pkt10.Multipliers = "";
            pkt10.ComboBoxEntries = new List<string>();
            pkt10.FieldEnumName = (int)TransactionFields_MPP.Reserved_b6b3;
            pkt10.ElementId = 0;
            pkt10.SelectedValue = "0";
            pkt10.PacketName = "Specific Request (0x20)";
            pkt10.FieldLength = 9; //hard-code
            pkt10.SelectedComboBox = "";
            pkt10.isReservedPkt = true;
            #endregion

            #region Packet Field Reserved Field (b6:3) Configure
            // This reserved field spans the top bits labelled b7:3. On the
            // SELECTED_FREQUENCY_CONFIGURATION path it is appended first, ahead of Pol (b2) and
            // Depth (b1:0), so the three labels run from high bits to low.
            QiDataResultsModel.Models.QiPacketField pkt11 = new QiDataResultsModel.Models.QiPacketField();
            pkt11.FieldName = "Reserved";
            pkt11.FieldDisplayString = "Reserved(B1-b7:3)";
            pkt11.FieldType = 1; // text box Field
            pkt11.DefaultValue = "0";
            pkt11.Units = "";
            pkt11.MinValue = "0";
            pkt11.MaxValue = "255";
            pkt11.Multipliers = "";
            pkt11.ComboBoxEntries = new List<string>();
            pkt11.FieldEnumName = (int)TransactionFields_MPP.Reserved_b6b3;
            pkt11.ElementId = 0;
            pkt11.SelectedValue = "0";
            pkt11.PacketName = "Specific Request (0x20)";
            pkt11.FieldLength = 9; //hard-code
            pkt11.SelectedComboBox = "";
            pkt11.isReservedPkt = true;
            #endregion

            #region Packet Field Reping Delay Field Configure
            // The re-ping delay value covers six bits (range 0–63) and starts from Request_Param.
            // On the Re_ping_delay path it is appended before the two-bit reserved field pkt9.
            QiDataResultsModel.Models.QiPacketField pkt12 = new QiDataResultsModel.Models.QiPacketField();
            pkt12.FieldName = "Re-ping Delay Value";
            pkt12.FieldDisplayString = "Re-ping Delay Value(B1-b5:0)";
            pkt12.FieldType = 1; // text box Field
            pkt12.DefaultValue = Request_Param;
            pkt12.Units = "";
            pkt12.MinValue = "0";
            pkt12.MaxValue = "63";
            pkt12.Multipliers = "";
            pkt12.ComboBoxEntries = new List<string>();
            pkt12.FieldEnumName = (int)TransactionFields_MPP.RepingDelay_Value;
            pkt12.ElementId = 0;
            pkt12.SelectedValue = Request_Param;
            pkt12.PacketName = "Specific Request (0x20)";
            pkt12.FieldLength = 9; //hard-code
            pkt12.SelectedComboBox = "";
            #endregion

            #region Packet Field New Reference Power Field Configure
            // New Reference Power has the same six-bit range and Request_Param start as the
            // re-ping value. It is left valid only on the NEW_REFERENCE_POWER path, again together
            // with pkt9.
            QiDataResultsModel.Models.QiPacketField pkt13 = new QiDataResultsModel.Models.QiPacketField();
            pkt13.FieldName = "New Reference Power";
            pkt13.FieldDisplayString = "New Reference Power(B1-b5:0)";
            pkt13.FieldType = 1; // text box Field
            pkt13.DefaultValue = Request_Param;
            pkt13.Units = "";
            pkt13.MinValue = "0";
            pkt13.MaxValue = "63";
            pkt13.Multipliers = "";
            pkt13.ComboBoxEntries = new List<string>();
            pkt13.FieldEnumName = (int)TransactionFields_MPP.New_ReferencePower;
            pkt13.ElementId = 0;
            pkt13.SelectedValue = Request_Param;
            pkt13.PacketName = "Specific Request (0x20)";
            pkt13.FieldLength = 9; //hard-code
            pkt13.SelectedComboBox = "";
            #endregion

            #region Packet Field Reserved Field (b7:2) Configure
            // This six-bit reserved field (range 0–63) fills the space above a two-bit value: 6 +
            // 2 = 8. It is left valid on three paths: SRQ_FREQSEL (above the frequency selector),
            // SRQ_CLOAKH (above the cloak high bits) and SRQ_PLA (above the PLA ID). It is one
            // object per call, so on any single call only one of those paths uses it.
            QiDataResultsModel.Models.QiPacketField pkt14 = new QiDataResultsModel.Models.QiPacketField();
            pkt14.FieldName = "Reserved";
            pkt14.FieldDisplayString = "Reserved (B1-b7:2)";
            pkt14.FieldType = 1; // text box Field
            pkt14.DefaultValue = "0";
            pkt14.Units = "";
            pkt14.MinValue = "0";
            pkt14.MaxValue = "63";
            pkt14.Multipliers = "";
            pkt14.ComboBoxEntries = new List<string>();
            pkt14.FieldEnumName = (int)TransactionFields_MPP.Reserved_b6b3;
            pkt14.ElementId = 0;
            pkt14.SelectedValue = "0";
            pkt14.PacketName = "Specific Request (0x20)";
            pkt14.FieldLength = 9; //hard-code
            pkt14.SelectedComboBox = "";
            pkt14.isReservedPkt = true;
            #endregion

            #region Packet Field Frequency Selector Field Configure
            // The frequency selector is a combobox, so Units, MinValue, MaxValue and Multipliers
            // are null here rather than the "" used on most other fields. Code that reads these
            // properties has to accept both.
            QiDataResultsModel.Models.QiPacketField pkt15 = new QiDataResultsModel.Models.QiPacketField();
            pkt15.FieldName = "Frequency Selector";
            pkt15.FieldDisplayString = "Frequency Selector (B1-b1:0)";
            pkt15.FieldType = 2; //combobox request field
            pkt15.DefaultValue = "0";
            pkt15.Units = null;
            pkt15.MinValue = null;
            pkt15.MaxValue = null;
            pkt15.Multipliers = null;
            // Four entries at positions 0–3 match the two-bit range the label gives for this
            // field.
            pkt15.ComboBoxEntries = new List<string>()
                                       {"128 kHz",
                                       "360 kHz",
                                       "Reserved (0x02)",
                                       "Reserved (0x03)",
                                       };
            pkt15.FieldEnumName = (int)TransactionFields_MPP_enum_combobox.Freq_Selector;
            pkt15.ElementId = 0;
            // SelectedValue comes from Request_Param, while the visible choice comes from
            // SelectFreq. The two are independent inputs, so they can disagree.
            pkt15.SelectedValue = Request_Param;
            pkt15.PacketName = "Specific Request (0x20)";
            pkt15.FieldLength = 9; //hard-code
            // The index text is set from SelectFreq before the switch, whatever its value.
            // SelectFreq = 5 yields index "5" but no SelectedComboBox, because the switch has no
            // case for it.
            pkt15.SelectedComboBoxEntryIndex = SelectFreq.ToString();
            // The switch maps positions 0–3 to their label text. For example, SelectFreq = 1 gives
            // index "1" and label "360 kHz".
            switch (SelectFreq)
            {
                case 0:
                    pkt15.SelectedComboBox = "128 kHz";
                    break;
                case 1:
                    pkt15.SelectedComboBox = "360 kHz";
                    break;
                case 2:
                    pkt15.SelectedComboBox = "Reserved (0x02)";
                    break;
                case 3:
                    pkt15.SelectedComboBox = "Reserved (0x03)";
                    break;


            }
            #endregion

            #region Packet Field Load Power (Low Byte) Field Configure
            // Load Power Low Byte is a full-byte text field. It is left valid only on the SRQ_EGPL
            // path.
            QiDataResultsModel.Models.QiPacketField pkt16 = new QiDataResultsModel.Models.QiPacketField();
            pkt16.FieldName = "Load Power (Low Byte)";
            pkt16.FieldDisplayString = "Load Power Low Byte (B1-b7:0)";
            pkt16.FieldType = 1; // text box Field
            // The starting value is Request_Param multiplied by 10: "5" becomes "50". An empty
            // string skips the parse and stays "". Non-numeric text makes int.Parse throw
            // FormatException, and null passes the != "" test and makes int.Parse throw
            // ArgumentNullException. The result is not clamped, so "26" gives "260", which is
            // above MaxValue 255. A very large input such as "300000000" can exceed int range when
            // multiplied, unless the build checks arithmetic overflow.
            if (Request_Param != "") { pkt16.DefaultValue = (int.Parse(Request_Param) * 10).ToString(); }
            else { pkt16.DefaultValue = Request_Param; }
            pkt16.Units = null;
            pkt16.MinValue = "0";
            pkt16.MaxValue = "255";
            pkt16.Multipliers = "";
            pkt16.ComboBoxEntries = new List<string>();
            pkt16.FieldEnumName = (int)TransactionFields_MPP.LoadPowerLow_Byte;
            pkt16.ElementId = 0;
            // The same computation is repeated for SelectedValue, so the default and current
            // values start out equal. A change to one formula has to be made to the other as well.
            if (Request_Param != "") { pkt16.SelectedValue = (int.Parse(Request_Param) * 10).ToString(); }
            else { pkt16.SelectedValue = Request_Param; }
            pkt16.PacketName = "Specific Request (0x20)";
            pkt16.FieldLength = 9; //hard-code
            pkt16.SelectedComboBox = "";
            #endregion

            #region Packet Field Load Power (High Byte) Field Configure
            // The high-byte field builds exactly the same ×10 string as the low-byte field:
            // Request_Param "5" gives "50" in both. It is left valid only on the SRQ_EGPH path.
            QiDataResultsModel.Models.QiPacketField pkt17 = new QiDataResultsModel.Models.QiPacketField();
            pkt17.FieldName = "Load Power (High Byte)";
            pkt17.FieldDisplayString = "Load Power High Byte (B1-b7:0)";
            pkt17.FieldType = 1; // text box Field
            if (Request_Param != "") { pkt17.DefaultValue = (int.Parse(Request_Param) * 10).ToString(); }
            else { pkt17.DefaultValue = Request_Param; }
            pkt17.Units = null;
            pkt17.MinValue = "0";
            pkt17.MaxValue = "255";
            pkt17.Multipliers = "";
            pkt17.ComboBoxEntries = new List<string>();
            pkt17.FieldEnumName = (int)TransactionFields_MPP.LoadPowerHigh_Byte;
            pkt17.ElementId = 0;
            if (Request_Param != "") { pkt17.SelectedValue = (int.Parse(Request_Param) * 10).ToString(); }
            else { pkt17.SelectedValue = Request_Param; }
            pkt17.PacketName = "Specific Request (0x20)";
            pkt17.FieldLength = 9; //hard-code
            pkt17.SelectedComboBox = "";
            #endregion

            #region Packet Field Cloak Delay Low_Byte Field Configure
            // The cloak ping delay low byte is a plain full-byte field (0–255) that starts from
            // Request_Param. It is left valid only on the SRQ_CLOAKL path.
            QiDataResultsModel.Models.QiPacketField pkt18 = new QiDataResultsModel.Models.QiPacketField();
            pkt18.FieldName = "Cloak ping delay value (Low Byte)";
            pkt18.FieldDisplayString = "Cloak ping delay value (B1-b7:0)";
            pkt18.FieldType = 1; // text box Field
            pkt18.DefaultValue = Request_Param;
            pkt18.Units = "";
            pkt18.MinValue = "0";
            pkt18.MaxValue = "255";
            pkt18.Multipliers = "";
            pkt18.ComboBoxEntries = new List<string>();
            pkt18.FieldEnumName = (int)TransactionFields_MPP.CloakDelay_Low_Byte;
            pkt18.ElementId = 0;
            pkt18.SelectedValue = Request_Param;
            pkt18.PacketName = "Specific Request (0x20)";
            pkt18.FieldLength = 9; //hard-code
            pkt18.SelectedComboBox = "";
            #endregion

            #region Packet Field Cloak Delay Value High_Byte Field Configure
            // The cloak delay high part covers two bits (range 0–3). On the SRQ_CLOAKH path it
            // follows the six-bit reserved field pkt14: 6 + 2 = 8 bits.
            QiDataResultsModel.Models.QiPacketField pkt19 = new QiDataResultsModel.Models.QiPacketField();
            pkt19.FieldName = "Cloak Delay (High Byte)";
            pkt19.FieldDisplayString = "Cloak Delay (B1-b1:0)";
            pkt19.FieldType = 1; // text box Field
            pkt19.DefaultValue = Request_Param;
            pkt19.Units = null;
            pkt19.MinValue = "0";
            pkt19.MaxValue = "3";
            pkt19.Multipliers = "";
            pkt19.ComboBoxEntries = new List<string>();
            pkt19.FieldEnumName = (int)TransactionFields_MPP.CloakDelay_High_Byte;
            pkt19.ElementId = 0;
            pkt19.SelectedValue = Request_Param;
            pkt19.PacketName = "Specific Request (0x20)";
            pkt19.FieldLength = 9; //hard-code
            pkt19.SelectedComboBox = "";
            #endregion

            #region Packet Field Reserved Cloak (b0) Configure
            // This reserved field spans seven bits, labelled b7:1, so its range is 0–127. On the
            // SRQ_PCP path it is paired with the one-bit Profile field: 7 + 1 = 8.
            QiDataResultsModel.Models.QiPacketField pkt20 = new QiDataResultsModel.Models.QiPacketField();
            pkt20.FieldName = "Reserved";
            pkt20.FieldDisplayString = "Reserved (B1-b7:1)";
            pkt20.FieldType = 1; // text box Field
            pkt20.DefaultValue = "0";
            pkt20.Units = "";
            pkt20.MinValue = "0";
            pkt20.MaxValue = "127";
            pkt20.Multipliers = "";
            pkt20.ComboBoxEntries = new List<string>();
            pkt20.FieldEnumName = (int)TransactionFields_MPP.Reserved_b6b3;
            pkt20.ElementId = 0;
            pkt20.SelectedValue = "0";
            pkt20.PacketName = "Specific Request (0x20)";
            pkt20.FieldLength = 9; //hard-code
            pkt20.SelectedComboBox = "";
            pkt20.isReservedPkt = true;
            #endregion

            #region Packet Field Profile Field Configure
            // Profile is a two-entry combobox. Its position comes from SelectProfile, and its
            // SelectedValue, like the frequency selector's, comes from Request_Param.
            QiDataResultsModel.Models.QiPacketField pkt21 = new QiDataResultsModel.Models.QiPacketField();
            pkt21.FieldName = "Profile";
            pkt21.FieldDisplayString = "Profile (B0-b0:0)";
            pkt21.FieldType = 2; // combobox Field
            pkt21.DefaultValue = "0";
            pkt21.Units = "";
            pkt21.MinValue = "";
            pkt21.MaxValue = "";
            pkt21.Multipliers = "";
            pkt21.ComboBoxEntries = new List<string>() { "Default profile selected", "Low-K power profile" };
            pkt21.FieldEnumName = (int)TransactionFields_MPP_enum_combobox.Profile;
            pkt21.ElementId = 0;
            pkt21.SelectedValue = Request_Param;
            pkt21.PacketName = "Specific Request (0x20)";
            pkt21.FieldLength = 9; //hard-code
            // The index text is written before the switch, so a SelectProfile outside 0–1 still
            // sets the index but leaves SelectedComboBox unassigned.
            pkt21.SelectedComboBoxEntryIndex = SelectProfile.ToString();

            // A SelectProfile of 0 selects "Default profile selected", and 1 selects "Low-K power
            // profile".
            switch (SelectProfile)
            {
                case 0:
                    pkt21.SelectedComboBox = "Default profile selected";
                    break;
                case 1:
                    pkt21.SelectedComboBox = "Low-K power profile";
                    break;

            }
            #endregion

            #region Packet Field Reserved Cloak (b3:4) Configure
            // This four-bit reserved field, labelled b7:4, has range 0–15. It is built between
            // pkt21 and pkt22, and on the SRQ_DETECT path it comes before the four-bit detect
            // value: 4 + 4 = 8.
            QiDataResultsModel.Models.QiPacketField pkt27 = new QiDataResultsModel.Models.QiPacketField();
            pkt27.FieldName = "Reserved";
            pkt27.FieldDisplayString = "Reserved (B1-b7:4)";
            pkt27.FieldType = 1; // text box Field
            pkt27.DefaultValue = "0";
            pkt27.Units = "";
            pkt27.MinValue = "0";
            pkt27.MaxValue = "15";
            pkt27.Multipliers = "";
            pkt27.ComboBoxEntries = new List<string>();
            pkt27.FieldEnumName = (int)TransactionFields_MPP.Reserved_b6b3;
            pkt27.ElementId = 0;
            pkt27.SelectedValue = "0";
            pkt27.PacketName = "Specific Request (0x20)";
            pkt27.FieldLength = 9; //hard-code
            pkt27.SelectedComboBox = "";
            pkt27.isReservedPkt = true;
            #endregion

            #region Packet Field Cloak Detect Value Field Configure
            // DefaultValue is fixed at "0", but SelectedValue takes Request_Param, so the two
            // differ whenever the caller passes a non-zero parameter. This field is left valid
            // only on the SRQ_DETECT path.
            QiDataResultsModel.Models.QiPacketField pkt22 = new QiDataResultsModel.Models.QiPacketField();
            pkt22.FieldName = "Cloak Detect Ping Value";
            pkt22.FieldDisplayString = "Cloak Detect Ping Value (B1-b3:0)";
            pkt22.FieldType = 1; // text box Field
            pkt22.DefaultValue = "0";
            pkt22.Units = "";
            pkt22.MinValue = "0";
            pkt22.MaxValue = "15";
            pkt22.Multipliers = "";
            pkt22.ComboBoxEntries = new List<string>();
            pkt22.FieldEnumName = (int)TransactionFields_MPP.CloakDetect_PingPeriod;
            pkt22.ElementId = 0;
            pkt22.SelectedValue = Request_Param;
            pkt22.PacketName = "Specific Request (0x20)";
            pkt22.FieldLength = 9; //hard-code
            pkt22.SelectedComboBox = "";
            pkt22.isReservedPkt = true;
            #endregion

            #region Packet Field PLA ID Local Enum Field Configure
            // The PLA ID covers two bits (range 0–3). Its current value is set to "2" while its
            // default is "0", and neither depends on Request_Param. It is left valid only on the
            // SRQ_PLA path.
            QiDataResultsModel.Models.QiPacketField pkt23 = new QiDataResultsModel.Models.QiPacketField();
            pkt23.FieldName = "PLA ID";
            pkt23.FieldDisplayString = "PLA_ID (B1-b1:0)";
            pkt23.FieldType = 1; // text box Field
            pkt23.DefaultValue = "0";
            pkt23.Units = null;
            pkt23.MinValue = "0";
            pkt23.MaxValue = "3";
            pkt23.Multipliers = null;
            pkt23.ComboBoxEntries = new List<string>();
            pkt23.FieldEnumName = (int)TransactionFields_MPP.PlaIndex;
            pkt23.ElementId = 0;
            pkt23.SelectedValue = "2";
            pkt23.PacketName = "Specific Request (0x20)";
            pkt23.FieldLength = 9; //hard-code
            pkt23.SelectedComboBox = "";
            pkt23.isReservedPkt = true;
            #endregion

            #region Enable/Disable PacketFields based on Transaction field Selected in text/combobox

            // Every branch follows the same pattern. The fields the request uses are added first
            // and are not touched, so they sit right after the Request field and keep whatever
            // isValid a new QiPacketField has. The rest get isValid = false and are appended
            // behind them. Because the list holds references to these objects, setting isValid
            // before or after the Add has the same effect; only the order of the Add calls changes
            // the result.
            if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.End_Negotiation)
            {

                // End negotiation keeps only the one-byte Parameter field, so with pkt4 at index
                // 0, Parameter sits at index 1.
                newPkt.Add(pkt5);

                pkt6.isValid = false;
                pkt7.isValid = false;
                pkt8.isValid = false;
                pkt9.isValid = false;
                pkt10.isValid = false;
                pkt11.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt6);
                newPkt.Add(pkt7);
                newPkt.Add(pkt8);
                newPkt.Add(pkt9);
                newPkt.Add(pkt10);
                newPkt.Add(pkt11);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);


            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SELECTED_FREQUENCY_CONFIGURATION)
            {
                // This path keeps three fields whose labels run b7:3, b2 and b1:0: 5 + 1 + 2 = 8
                // bits. Parameter, which leads on other paths, moves down into the invalid group.
                newPkt.Add(pkt11);
                newPkt.Add(pkt6);
                newPkt.Add(pkt7);

                pkt5.isValid = false;
                pkt8.isValid = false;
                pkt9.isValid = false;
                pkt10.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt5);
                newPkt.Add(pkt8);
                newPkt.Add(pkt9);
                newPkt.Add(pkt10);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);


            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.Guaranteed_Load_Power)
            {
                // The reserved top two bits come before the six-bit Requested Load Power: b7:6,
                // then b5:0.
                newPkt.Add(pkt9);
                newPkt.Add(pkt8);

                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt5.isValid = false;
                pkt10.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt7.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt7);
                newPkt.Add(pkt10);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt11);
                newPkt.Add(pkt6);
                newPkt.Add(pkt5);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);

            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.Recalibration_support)
            {
                // Recalibration uses a single all-reserved byte, so pkt10 is the only field left
                // valid. The two-bit reserved field pkt9 and Requested Load Power are invalidated
                // here, unlike on the Guaranteed_Load_Power path.
                newPkt.Add(pkt10);
                pkt9.isValid = false;
                pkt8.isValid = false;

                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt5.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt7.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt7);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt11);
                newPkt.Add(pkt6);
                newPkt.Add(pkt5);
                newPkt.Add(pkt9);
                newPkt.Add(pkt8);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);

            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.Re_ping_delay)
            {
                // The six-bit re-ping value is appended before the two-bit reserved field, which
                // is the reverse of the Guaranteed_Load_Power order. Code that reads fields by
                // position sees a different sequence on each path.
                newPkt.Add(pkt12);
                newPkt.Add(pkt9);
                pkt7.isValid = false;
                pkt10.isValid = false;
                pkt13.isValid = false;
                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt5.isValid = false;
                pkt8.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt7);
                newPkt.Add(pkt10);
                newPkt.Add(pkt13);
                newPkt.Add(pkt11);
                newPkt.Add(pkt6);
                newPkt.Add(pkt5);
                newPkt.Add(pkt8);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);

            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.NEW_REFERENCE_POWER)
            {
                // NEW_REFERENCE_POWER is tested only in this second chain. It keeps New Reference
                // Power followed by the same two-bit reserved field pkt9, in the same order as the
                // re-ping path.
                newPkt.Add(pkt13);
                newPkt.Add(pkt9);
                pkt7.isValid = false;
                pkt10.isValid = false;
                pkt12.isValid = false;
                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt5.isValid = false;
                pkt8.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt7);
                newPkt.Add(pkt10);
                newPkt.Add(pkt12);
                newPkt.Add(pkt11);
                newPkt.Add(pkt6);
                newPkt.Add(pkt5);
                newPkt.Add(pkt8);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);

            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_FREQSEL)
            {
                // SRQ_FREQSEL keeps the six-bit reserved field ahead of the two-bit frequency
                // selector, so the selection made through SelectFreq is the live data on this
                // path.
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);

                pkt5.isValid = false;
                pkt7.isValid = false;
                pkt8.isValid = false;
                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt9.isValid = false;
                pkt10.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt5);
                newPkt.Add(pkt6);
                newPkt.Add(pkt7);
                newPkt.Add(pkt8);
                newPkt.Add(pkt9);
                newPkt.Add(pkt10);
                newPkt.Add(pkt11);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);

            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_EGPL)
            {
                // SRQ_EGPL keeps only the Load Power low-byte field, whose value is the ×10 form
                // of Request_Param.
                newPkt.Add(pkt16);
                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt7.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt5.isValid = false;
                pkt9.isValid = false;
                pkt10.isValid = false;
                pkt8.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt5);
                newPkt.Add(pkt6);
                newPkt.Add(pkt7);
                newPkt.Add(pkt8);
                newPkt.Add(pkt9);
                newPkt.Add(pkt10);
                newPkt.Add(pkt11);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);

            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_EGPH)
            {
                // SRQ_EGPH keeps only the high-byte field. Its starting value is the same ×10
                // string as the low byte's, which is now in the invalid group.
                newPkt.Add(pkt17);
                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt7.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt5.isValid = false;
                pkt9.isValid = false;
                pkt10.isValid = false;
                pkt8.isValid = false;
                pkt16.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt5);
                newPkt.Add(pkt6);
                newPkt.Add(pkt7);
                newPkt.Add(pkt8);
                newPkt.Add(pkt9);
                newPkt.Add(pkt10);
                newPkt.Add(pkt11);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);

            }

            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_CLOAKL)
            {

                // SRQ_CLOAKL keeps only the full-byte cloak ping delay low field.
                newPkt.Add(pkt18);


                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt7.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt5.isValid = false;
                pkt9.isValid = false;
                pkt10.isValid = false;
                pkt8.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt5);
                newPkt.Add(pkt6);
                newPkt.Add(pkt7);
                newPkt.Add(pkt8);
                newPkt.Add(pkt9);
                newPkt.Add(pkt10);
                newPkt.Add(pkt11);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);

            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_PCP)
            {
                // SRQ_PCP keeps the seven-bit reserved field and then Profile, so the choice made
                // through SelectProfile is used only on this path.
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);

                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt7.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt5.isValid = false;
                pkt9.isValid = false;
                pkt10.isValid = false;
                pkt8.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt5);
                newPkt.Add(pkt6);
                newPkt.Add(pkt7);
                newPkt.Add(pkt8);
                newPkt.Add(pkt9);
                newPkt.Add(pkt10);
                newPkt.Add(pkt11);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);


            }

            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_CLOAKH)
            {
                // SRQ_CLOAKH reuses the six-bit reserved field pkt14 from the frequency and PLA
                // paths, followed by the two-bit cloak delay high part.
                newPkt.Add(pkt14);
                newPkt.Add(pkt19);


                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt7.isValid = false;
                pkt15.isValid = false;
                pkt5.isValid = false;
                pkt9.isValid = false;
                pkt10.isValid = false;
                pkt8.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt23.isValid = false;

                newPkt.Add(pkt5);
                newPkt.Add(pkt6);
                newPkt.Add(pkt7);
                newPkt.Add(pkt8);
                newPkt.Add(pkt9);
                newPkt.Add(pkt10);
                newPkt.Add(pkt11);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);
                newPkt.Add(pkt23);

            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_DETECT)
            {
                // SRQ_DETECT keeps the four-bit reserved field and then the four-bit detect value.
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);

                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt7.isValid = false;
                pkt14.isValid = false;
                pkt15.isValid = false;
                pkt5.isValid = false;
                pkt9.isValid = false;
                pkt10.isValid = false;
                pkt8.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt23.isValid = false;
                pkt19.isValid = false;

                newPkt.Add(pkt5);
                newPkt.Add(pkt6);
                newPkt.Add(pkt7);
                newPkt.Add(pkt8);
                newPkt.Add(pkt9);
                newPkt.Add(pkt10);
                newPkt.Add(pkt11);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt23);

            }
            else if (fieldEnum == AppFrameWork.SpecificRequestField_MPP.SRQ_PLA)
            {
                // SRQ_PLA keeps the six-bit reserved field and then the two-bit PLA ID, whose
                // current value is fixed at "2".
                newPkt.Add(pkt14);
                newPkt.Add(pkt23);
                pkt11.isValid = false;
                pkt6.isValid = false;
                pkt12.isValid = false;
                pkt13.isValid = false;
                pkt7.isValid = false;
                pkt15.isValid = false;
                pkt5.isValid = false;
                pkt9.isValid = false;
                pkt10.isValid = false;
                pkt8.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;
                pkt19.isValid = false;

                // On this path pkt22 and pkt27 are appended ahead of Parameter, so the invalid
                // group's order differs from that of the other SRQ paths.
                newPkt.Add(pkt22);
                newPkt.Add(pkt27);
                newPkt.Add(pkt5);
                newPkt.Add(pkt6);
                newPkt.Add(pkt7);
                newPkt.Add(pkt8);
                newPkt.Add(pkt9);
                newPkt.Add(pkt10);
                newPkt.Add(pkt11);
                newPkt.Add(pkt12);
                newPkt.Add(pkt13);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);

            }
            else
            {
                // Received_Power_reporting, which the second chain never tests, and any other
                // unmatched value all land here. Like End_Negotiation, this path keeps only the
                // Parameter field.
                newPkt.Add(pkt5);

                pkt7.isValid = false;
                pkt14.isValid = false;
                pkt11.isValid = false;
                pkt10.isValid = false;
                pkt6.isValid = false;
                pkt8.isValid = false;
                pkt12.isValid = false;
                pkt9.isValid = false;
                pkt13.isValid = false;
                pkt15.isValid = false;
                pkt16.isValid = false;
                pkt17.isValid = false;
                pkt18.isValid = false;
                pkt19.isValid = false;
                pkt20.isValid = false;
                pkt21.isValid = false;
                pkt27.isValid = false;
                pkt22.isValid = false;

                // The invalid fields are appended in a different order than on the End_Negotiation
                // path, so even two paths with the same valid field give different positions after
                // index 1.
                newPkt.Add(pkt7);
                newPkt.Add(pkt10);
                newPkt.Add(pkt12);
                newPkt.Add(pkt11);
                newPkt.Add(pkt6);
                newPkt.Add(pkt8);
                newPkt.Add(pkt13);
                newPkt.Add(pkt9);
                newPkt.Add(pkt14);
                newPkt.Add(pkt15);
                newPkt.Add(pkt16);
                newPkt.Add(pkt17);
                newPkt.Add(pkt18);
                newPkt.Add(pkt19);
                newPkt.Add(pkt20);
                newPkt.Add(pkt21);
                newPkt.Add(pkt27);
                newPkt.Add(pkt22);

            }



            #endregion

            // Where a field ends up depends on fieldEnum. For example, Parameter is at index 1 for
            // End_Negotiation but at index 4 for SELECTED_FREQUENCY_CONFIGURATION (after Request,
            // pkt11, Pol and Depth). Callers that need the active fields should therefore check
            // isValid rather than positions.
            return newPkt;
        }


    }
}
