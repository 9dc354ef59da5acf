/*
 * Builds the list of field descriptors for the payload of the Specific Request packet (0x20), for
 * one chosen request type. Each call creates new objects and uses only its parameters and locals,
 * so there is no shared state. One enumeration descriptor covers the request byte, and its
 * selected entry is picked from the request type. Nineteen candidate descriptors for the second
 * byte are then built from the Request_Param text and the SelectFreq and SelectProfile indexes. A
 * branch on the request type first appends the candidates that apply, then sets isValid to false
 * on all the others and appends them after. Every path returns twenty descriptors, with the
 * request descriptor first.
 */
using AppFrameWork;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_MPP_TPR
    {
        /// <summary>
        /// fieldEnum drives two separate choices: the combo entry selected on the request
        /// descriptor, and which second-byte candidates escape the isValid = false marking.
        /// Request_Param, SelectFreq and SelectProfile only supply values. Request_Param is text
        /// and is copied unchanged into most value fields. The two load power descriptors also
        /// parse it as an integer and scale it. Because every candidate is built before the branch,
        /// that parse runs for every request type.
        /// </summary>
        public List<QiPacketField> UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP fieldEnum, String Request_Param="0", int SelectFreq=0, int Chime=0, int chimeParam=0, int SelectProfile=0)
        {
            // The list is filled in a fixed pattern: the request descriptor, then the fields that
            // apply to the chosen request, then every remaining candidate marked invalid. Callers
            // get all descriptors, not just the relevant ones, so filtering has to use isValid and
            // not list length.
            List<QiPacketField> sRFieldsList = new List<QiPacketField>();
            QiPacketField SRRequest = new QiPacketField();
            SRRequest.FieldName = "Request";
            // Display strings name a byte and a bit range. The Min and Max values set below match
            // the width of that range. Here b7:0 spans all eight bits of B0, giving 0 to 255. On
            // B1, b5:0 is six bits and gets 63, and b1:0 is two bits and gets 3.
            SRRequest.FieldDisplayString = "Request(B0-b7:0)";
            // Marks this descriptor as a combo selection rather than a raw number. Its choice is
            // carried by SelectedComboBox and SelectedComboBoxEntryIndex, and SelectedValue is
            // left empty.
            SRRequest.FieldType = QiPacketFieldType.fieldType_Enumeration_MPP;
            SRRequest.DefaultValue = "";
            SRRequest.Units = "";
            SRRequest.MinValue = "0";
            SRRequest.MaxValue = "255";
            SRRequest.Multipliers = "";
            // Twenty entries. Each entry's position in this list is the index written into
            // SelectedComboBoxEntryIndex by the chain below. The position is not the hex code in
            // the label: "SRQ/freqsel (0xF0)" sits at position 7, not 0xF0. Inserting, removing or
            // reordering entries means updating both the index strings and the label text in every
            // branch of that chain.
            SRRequest.ComboBoxEntries = new List<string>
                                        {"End Negotiation(0x00)","Guaranteed Load Power(0x01)","Received Power reporting(0x02)","FSK configuration(0x03)",
                                          "Reference Power(0x04)","Re-ping delay(0x05)","Recalibration support(0x06)","SRQ/freqsel (0xF0)",
                                          "Reserved (0xF1)","SRQ/chime (0xF2)","SRQ/egpl (0xF3)","SRQ/egph (0xF4)","SRQ/cloakl (0xF5)",
                                        "SRQ/pcp (0xF6)","SRQ/cloakh (0xF7)","SRQ/detect (0xF8)","Reserved (0xF9)",
                                        "Reserved (0xFA)","Reserved (0xFB)","Reserved (0xFC)"};

            // Each request type is told apart by its selected entry, not by a separate enum name.
            // Every request descriptor carries this same FieldEnumName.
            SRRequest.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqRequest;
            // ElementId 0, PacketName "Specific Request (0x20)" and FieldLength 9 are set the same
            // way on every descriptor this method creates, request byte and all nineteen
            // candidates alike.
            SRRequest.ElementId = 0;
            SRRequest.SelectedValue = "";
            SRRequest.PacketName = "Specific Request (0x20)";
            SRRequest.FieldLength = 9;

            // Sets the selected label and index from the request type. The two values must stay
            // consistent with ComboBoxEntries: for example SRChime selects "SRQ/chime (0xF2)" at
            // position 9. A fieldEnum value not tested in this chain leaves SelectedComboBox and
            // SelectedComboBoxEntryIndex with whatever QiPacketField holds by default.
            if (fieldEnum == SpecificRequestField_MPP.End_Negotiation)
            {
                SRRequest.SelectedComboBox = "End Negotiation(0x00)";
                SRRequest.SelectedComboBoxEntryIndex = "0";
            }
            else if (fieldEnum == SpecificRequestField_MPP.Guaranteed_Load_Power)
            {
                SRRequest.SelectedComboBox = "Guaranteed Load Power(0x01)";
                SRRequest.SelectedComboBoxEntryIndex = "1";
            }
            else if (fieldEnum == SpecificRequestField_MPP.Received_Power_reporting)
            {
                SRRequest.SelectedComboBox = "Received Power reporting(0x02)";
                SRRequest.SelectedComboBoxEntryIndex = "2";
            }
            else if (fieldEnum == SpecificRequestField_MPP.FSK_configuration)
            {
                SRRequest.SelectedComboBox = "FSK configuration(0x03)";
                SRRequest.SelectedComboBoxEntryIndex = "3";
            }
            else if (fieldEnum == SpecificRequestField_MPP.Reference_Power)
            {
                SRRequest.SelectedComboBox = "Reference Power(0x04)";
                SRRequest.SelectedComboBoxEntryIndex = "4";
            }
            else if (fieldEnum == SpecificRequestField_MPP.Re_ping_delay)
            {
                SRRequest.SelectedComboBox = "Re-ping delay(0x05)";
                SRRequest.SelectedComboBoxEntryIndex = "5";
            }
            else if (fieldEnum == SpecificRequestField_MPP.Recalibration_support)
            {
                SRRequest.SelectedComboBox = "Recalibration support(0x06)";
                SRRequest.SelectedComboBoxEntryIndex = "6";
            }
            else if (fieldEnum == SpecificRequestField_MPP.FrequencySel)
            {
                // This is where the labels jump from the 0x00–0x06 codes to the 0xF0 range. The
                // index keeps counting by one, so it becomes 7 even though the label reads 0xF0.
                SRRequest.SelectedComboBox = "SRQ/freqsel (0xF0)";
                SRRequest.SelectedComboBoxEntryIndex = "7";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SRReserved)
            {
                SRRequest.SelectedComboBox = "Reserved (0xF1)";
                SRRequest.SelectedComboBoxEntryIndex = "8";
            }

            else if (fieldEnum == SpecificRequestField_MPP.SRChime)
            {
                SRRequest.SelectedComboBox = "SRQ/chime (0xF2)";
                SRRequest.SelectedComboBoxEntryIndex = "9";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SREGPL)
            {
                SRRequest.SelectedComboBox = "SRQ/egpl (0xF3)";
                SRRequest.SelectedComboBoxEntryIndex = "10";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SREGPH)
            {
                SRRequest.SelectedComboBox = "SRQ/egph (0xF4)";
                SRRequest.SelectedComboBoxEntryIndex = "11";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SRCloakL)
            {
                SRRequest.SelectedComboBox = "SRQ/cloakl (0xF5)";
                SRRequest.SelectedComboBoxEntryIndex = "12";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SRPcp)
            {
                SRRequest.SelectedComboBox = "SRQ/pcp (0xF6)";
                SRRequest.SelectedComboBoxEntryIndex = "13";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SRCloakH)
            {
                SRRequest.SelectedComboBox = "SRQ/cloakh (0xF7)";
                SRRequest.SelectedComboBoxEntryIndex = "14";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SRCloakDetect)
            {
                SRRequest.SelectedComboBox = "SRQ/detect (0xF8)";
                SRRequest.SelectedComboBoxEntryIndex = "15";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SRReservedFor249)
            {
                SRRequest.SelectedComboBox = "Reserved (0xF9)";
                SRRequest.SelectedComboBoxEntryIndex = "16";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SRReservedFor250)
            {
                SRRequest.SelectedComboBox = "Reserved (0xFA)";
                SRRequest.SelectedComboBoxEntryIndex = "17";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SRReservedFor251)
            {
                SRRequest.SelectedComboBox = "Reserved (0xFB)";
                SRRequest.SelectedComboBoxEntryIndex = "18";
            }
            else if (fieldEnum == SpecificRequestField_MPP.SRReservedFor252)
            {
                SRRequest.SelectedComboBox = "Reserved (0xFC)";
                SRRequest.SelectedComboBoxEntryIndex = "19";
            }

            // Added before any payload branch runs, so the request descriptor is always element
            // zero of the returned list, whichever request type is chosen.
            sRFieldsList.Add(SRRequest);

            {
                // Generic whole-byte parameter for B1. Both DefaultValue and SelectedValue take
                // Request_Param unchanged, for example "0" when the caller passes nothing. It is
                // the only unmarked candidate for End_Negotiation and for every request type
                // handled by the final else.
                QiPacketField SRParameterForAll = new QiPacketField();
                SRParameterForAll.FieldName = "Parameter";
                SRParameterForAll.FieldDisplayString = "Parameter(B1-b7:0)";
                SRParameterForAll.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRParameterForAll.DefaultValue = Request_Param;
                SRParameterForAll.Units = "";
                SRParameterForAll.MinValue = "0";
                SRParameterForAll.MaxValue = "255";
                SRParameterForAll.Multipliers = "";
                SRParameterForAll.ComboBoxEntries = new List<string>();
                SRParameterForAll.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqParameter;
                SRParameterForAll.ElementId = 0;
                SRParameterForAll.SelectedValue = Request_Param;
                SRParameterForAll.PacketName = "Specific Request (0x20)";
                SRParameterForAll.FieldLength = 9;
                SRParameterForAll.SelectedComboBox = "";

                // One-bit field at B1 bit 2, with range 0 to 1. It is left unmarked only for
                // FSK_configuration, where it sits between the five reserved upper bits and the
                // two Depth bits.
                QiPacketField SRPol = new QiPacketField();
                SRPol.FieldName = "Pol";
                SRPol.FieldDisplayString = "Pol(B1-b2)";
                SRPol.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRPol.DefaultValue = "0";
                SRPol.Units = "";
                SRPol.MinValue = "0";
                SRPol.MaxValue = "1";
                SRPol.Multipliers = "";
                SRPol.ComboBoxEntries = new List<string> { };
                SRPol.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqPol;
                SRPol.ElementId = 0;
                SRPol.SelectedValue = "0";
                SRPol.PacketName = "Specific Request (0x20)";
                SRPol.FieldLength = 9;
                SRPol.SelectedComboBox = "";

                // Two-bit field at B1 bits 1:0, with range 0 to 3. It is left unmarked only for
                // FSK_configuration.
                QiPacketField SRDepth = new QiPacketField();
                SRDepth.FieldName = "Depth";
                SRDepth.FieldDisplayString = "Depth(B1-b1:0)";
                SRDepth.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRDepth.DefaultValue = "0";
                SRDepth.Units = "";
                SRDepth.MinValue = "0";
                SRDepth.MaxValue = "3";
                SRDepth.Multipliers = "";
                SRDepth.ComboBoxEntries = new List<string> { };
                SRDepth.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqDepth;
                SRDepth.ElementId = 0;
                SRDepth.SelectedValue = "0";
                SRDepth.PacketName = "Specific Request (0x20)";
                SRDepth.FieldLength = 9;
                SRDepth.SelectedComboBox = "";



                // Six-bit value at B1 bits 5:0, with range 0 to 63, taken from Request_Param.
                // Guaranteed_Load_Power pairs it with SRReserved, whose bits 7:6 fill the rest of
                // the byte: 2 + 6 = 8 bits.
                QiPacketField SRRequestedLPwr = new QiPacketField();
                SRRequestedLPwr.FieldName = "Requested Load Power";
                SRRequestedLPwr.FieldDisplayString = "Requested Load Power(B1-b5:0)";
                SRRequestedLPwr.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRRequestedLPwr.DefaultValue = Request_Param;
                SRRequestedLPwr.Units = "hex";
                SRRequestedLPwr.MinValue = "0";
                SRRequestedLPwr.MaxValue = "63";
                SRRequestedLPwr.Multipliers = "";
                SRRequestedLPwr.ComboBoxEntries = new List<string> { };
                SRRequestedLPwr.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqRequestedLPwr;
                SRRequestedLPwr.ElementId = 0;
                SRRequestedLPwr.SelectedValue = Request_Param;
                SRRequestedLPwr.PacketName = "Specific Request (0x20)";
                SRRequestedLPwr.FieldLength = 9;
                SRRequestedLPwr.SelectedComboBox = "";



                //reserved packets
                QiPacketField SRReserved = new QiPacketField();
                // Upper two bits of B1, bits 7:6, range 0 to 3, always zero. It is the reserved
                // partner for each of the three six-bit values in bits 5:0: requested load power,
                // re-ping delay and new reference power. isReservedPkt flags it as reserved
                // padding rather than a user value.
                SRReserved.FieldName = "Reserved";
                SRReserved.FieldDisplayString = "Reserved(B1-b7:6)";
                SRReserved.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRReserved.DefaultValue = "0";
                SRReserved.Units = "hex";
                SRReserved.MinValue = "0";
                SRReserved.MaxValue = "3";
                SRReserved.Multipliers = "";
                SRReserved.ComboBoxEntries = new List<string> { };
                SRReserved.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqReserved;
                SRReserved.ElementId = 0;
                SRReserved.SelectedValue = "0";
                SRReserved.PacketName = "Specific Request (0x20)";
                SRReserved.FieldLength = 9;
                SRReserved.SelectedComboBox = "";
                SRReserved.isReservedPkt = true;


                //For 2nd Byte
                QiPacketField SRReserved1 = new QiPacketField();
                // Reserved descriptor covering all of B1. It is the only unmarked candidate for
                // Recalibration_support, so that request's second byte is all reserved zero.
                SRReserved1.FieldName = "Reserved";
                SRReserved1.FieldDisplayString = "Reserved(B1-b7:0)";
                SRReserved1.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRReserved1.DefaultValue = "0";
                SRReserved1.Units = "hex";
                SRReserved1.MinValue = "0";
                SRReserved1.MaxValue = "255";
                SRReserved1.Multipliers = "";
                SRReserved1.ComboBoxEntries = new List<string> { };
                SRReserved1.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqReserved;
                SRReserved1.ElementId = 0;
                SRReserved1.SelectedValue = "0";
                SRReserved1.PacketName = "Specific Request (0x20)";
                SRReserved1.FieldLength = 9;
                SRReserved1.SelectedComboBox = "";
                SRReserved1.isReservedPkt = true;

                // Reserved bits 7:3 of B1, five bits, defaulting to zero. FSK_configuration pairs
                // it with SRPol at bit 2 and SRDepth at bits 1:0, so the three ranges add up to 5
                // + 1 + 2 = 8 bits. Its MaxValue is 255 here, not the five-bit limit 31.
                QiPacketField SRResFromB5B3 = new QiPacketField();
                SRResFromB5B3.FieldName = "Reserved";
                SRResFromB5B3.FieldDisplayString = "Reserved(B1-b7:3)";
                SRResFromB5B3.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRResFromB5B3.DefaultValue = "0";
                SRResFromB5B3.Units = "hex";
                SRResFromB5B3.MinValue = "0";
                SRResFromB5B3.MaxValue = "255";
                SRResFromB5B3.Multipliers = "";
                SRResFromB5B3.ComboBoxEntries = new List<string> { };
                SRResFromB5B3.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqReserved;
                SRResFromB5B3.ElementId = 0;
                SRResFromB5B3.SelectedValue = "0";
                SRResFromB5B3.PacketName = "Specific Request (0x20)";
                SRResFromB5B3.FieldLength = 9;
                SRResFromB5B3.SelectedComboBox = "";
                SRResFromB5B3.isReservedPkt = true;

                //RP REPING 
                QiPacketField SRRepingDelay = new QiPacketField();
                // Six-bit value at B1 bits 5:0, range 0 to 63, taken from Request_Param. It is
                // used with SRReserved for Re_ping_delay.
                SRRepingDelay.FieldName = "Re-ping Delay Value";
                SRRepingDelay.FieldDisplayString = "Re-ping Delay Value(B1-b5:0)";
                SRRepingDelay.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRRepingDelay.DefaultValue = Request_Param;
                SRRepingDelay.Units = "";
                SRRepingDelay.MinValue = "0";
                SRRepingDelay.MaxValue = "63";
                SRRepingDelay.Multipliers = "";
                SRRepingDelay.ComboBoxEntries = new List<string> { };
                SRRepingDelay.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqRepingDelay;
                SRRepingDelay.ElementId = 0;
                SRRepingDelay.SelectedValue = Request_Param;
                SRRepingDelay.PacketName = "Specific Request (0x20)";
                SRRepingDelay.FieldLength = 9;
                SRRepingDelay.SelectedComboBox = "";

                //REFERENCE POWER
                QiPacketField SRReferencePower = new QiPacketField();
                // Six-bit value at B1 bits 5:0, range 0 to 63, taken from Request_Param. It is
                // used with SRReserved for Reference_Power.
                SRReferencePower.FieldName = "New Reference Power";
                SRReferencePower.FieldDisplayString = "New Reference Power(B1-b5:0)";
                SRReferencePower.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRReferencePower.DefaultValue = Request_Param;
                SRReferencePower.Units = "";
                SRReferencePower.MinValue = "0";
                SRReferencePower.MaxValue = "63";
                SRReferencePower.Multipliers = "";
                SRReferencePower.ComboBoxEntries = new List<string> { };
                SRReferencePower.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqReferencePower;
                SRReferencePower.ElementId = 0;
                SRReferencePower.SelectedValue = Request_Param;
                SRReferencePower.PacketName = "Specific Request (0x20)";
                SRReferencePower.FieldLength = 9;
                SRReferencePower.SelectedComboBox = "";


                

                // Reserved bits 7:2 of B1, six bits, range 0 to 63. It fills the space above a
                // two-bit value in bits 1:0. FrequencySel pairs it with sRFreqSelector and
                // SRCloakH pairs it with SRCloakDelayHighByte; in both cases 6 + 2 = 8 bits.
                QiPacketField SRReserved2B1B7_2 = new QiPacketField();
                SRReserved2B1B7_2.FieldName = "Reserved";
                SRReserved2B1B7_2.FieldDisplayString = "Reserved (B1-b7:2)";
                SRReserved2B1B7_2.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRReserved2B1B7_2.DefaultValue = "0";
                SRReserved2B1B7_2.Units = "";
                SRReserved2B1B7_2.MinValue = "0";
                SRReserved2B1B7_2.MaxValue = "63";
                SRReserved2B1B7_2.Multipliers = "";
                SRReserved2B1B7_2.ComboBoxEntries = new List<string> { };
                SRReserved2B1B7_2.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqReserved;
                SRReserved2B1B7_2.ElementId = 0;
                SRReserved2B1B7_2.SelectedValue = "0";
                SRReserved2B1B7_2.PacketName = "Specific Request (0x20)";
                SRReserved2B1B7_2.FieldLength = 9;
                SRReserved2B1B7_2.SelectedComboBox = "";
                SRReserved2B1B7_2.isReservedPkt = true;


                // Two-bit combo selection at B1 bits 1:0. Its entries are ordered so their
                // positions 0 to 3 are the two-bit codes. Units, MinValue, MaxValue and
                // Multipliers are null here rather than empty strings, unlike most other
                // descriptors in this method.
                QiPacketField sRFreqSelector = new QiPacketField();
                sRFreqSelector.FieldName = "Frequency Selector";
                sRFreqSelector.FieldDisplayString = "Frequency Selector (B1-b1:0)";
                sRFreqSelector.FieldType = QiPacketFieldType.fieldType_Enumeration_MPP;
                sRFreqSelector.DefaultValue = "0";
                sRFreqSelector.Units = null;
                sRFreqSelector.MinValue = null;
                sRFreqSelector.MaxValue = null;
                sRFreqSelector.Multipliers = null;
                sRFreqSelector.ComboBoxEntries = new List<string> { "128 kHz", "360 kHz", "Reserved (0x02)", "Reserved (0x03)" };
                sRFreqSelector.FieldEnumName = QiPacketFieldEnum.FieldEnum_OPFrequencySelector;
                sRFreqSelector.ElementId = 0;
                // SelectedValue follows Request_Param, while the chosen entry comes from
                // SelectFreq. The two inputs are independent, so a caller wanting them to agree
                // has to pass matching values.
                sRFreqSelector.SelectedValue = Request_Param;
                sRFreqSelector.PacketName = "Specific Request (0x20)";
                sRFreqSelector.FieldLength = 9;
                // The index string is taken directly from SelectFreq, but a label is set only for
                // 0 to 3. For example, SelectFreq 4 yields index "4" with SelectedComboBox left at
                // its default, which points past the four entries.
                sRFreqSelector.SelectedComboBoxEntryIndex = SelectFreq.ToString();
                // frontend data is based on enum id so index are fixed

                if (SelectFreq == 0)
                {
                    sRFreqSelector.SelectedComboBox = "128 kHz";
                }
                else if (SelectFreq == 1)
                {
                    sRFreqSelector.SelectedComboBox = "360 kHz";

                }

                else if (SelectFreq == 2)
                {
                    sRFreqSelector.SelectedComboBox = "Reserved (0x02)";

                }
                else if (SelectFreq == 3)
                {
                    sRFreqSelector.SelectedComboBox = "Reserved (0x03)";

                }


                
                // Whole-byte load power value tied to SREGPL. It is the only unmarked candidate
                // for that request type. Units is null and MaxValue is 255.
                QiPacketField SRLoadPowerLowByte = new QiPacketField();
                SRLoadPowerLowByte.FieldName = "Load Power (Low Byte)";
                SRLoadPowerLowByte.FieldDisplayString = "Load Power Low Byte (B1-b7:0)";
                SRLoadPowerLowByte.FieldType = QiPacketFieldType.fieldType_RawValue;
                
                
                // Request_Param is parsed as a base-ten integer and multiplied by ten before being
                // stored back as text. For example, "5" becomes "50", and the default "0" stays
                // "0". Int32.Parse throws on null or non-numeric text. Because all candidates are
                // built before the branch, such input fails the whole call even for request types
                // that never use this field.
                SRLoadPowerLowByte.DefaultValue = (Int32.Parse(Request_Param) * 10).ToString();
                SRLoadPowerLowByte.Units = null;
                SRLoadPowerLowByte.MinValue = "0";
                SRLoadPowerLowByte.MaxValue = "255";
                SRLoadPowerLowByte.Multipliers = "";
                SRLoadPowerLowByte.ComboBoxEntries = new List<string> { };
                SRLoadPowerLowByte.FieldEnumName = QiPacketFieldEnum.FieldEnum_LoadPowerCloakLow;
                SRLoadPowerLowByte.ElementId = 0;
                SRLoadPowerLowByte.SelectedValue = (Int32.Parse(Request_Param) * 10).ToString();
                SRLoadPowerLowByte.PacketName = "Specific Request (0x20)";
                SRLoadPowerLowByte.FieldLength = 9;
                SRLoadPowerLowByte.SelectedComboBox = "";
               

                // Whole-byte load power value tied to SREGPH. It uses the same scaling as the low
                // byte, so both descriptors receive identical text: Request_Param "12" gives "120"
                // in each. No split into low and high parts happens here.
                QiPacketField SRLoadPowerHighByte = new QiPacketField();
                SRLoadPowerHighByte.FieldName = "Load Power (High Byte)";
                SRLoadPowerHighByte.FieldDisplayString = "Load Power High Byte (B1-b7:0)";
                SRLoadPowerHighByte.FieldType = QiPacketFieldType.fieldType_RawValue;
               
                SRLoadPowerHighByte.DefaultValue = (Int32.Parse(Request_Param) * 10).ToString();
                SRLoadPowerHighByte.Units = null;
                SRLoadPowerHighByte.MinValue = "0";
                SRLoadPowerHighByte.MaxValue = "255";
                SRLoadPowerHighByte.Multipliers = "";
                SRLoadPowerHighByte.ComboBoxEntries = new List<string> { };
                SRLoadPowerHighByte.FieldEnumName = QiPacketFieldEnum.FieldEnum_LoadPowerCloakHigh;
                SRLoadPowerHighByte.ElementId = 0;
                // Parsed and scaled a second time here, in the same way as DefaultValue, so a
                // non-numeric Request_Param throws at this descriptor's DefaultValue before this
                // line is reached.
                SRLoadPowerHighByte.SelectedValue = (Int32.Parse(Request_Param) * 10).ToString();

                SRLoadPowerHighByte.PacketName = "Specific Request (0x20)";
                SRLoadPowerHighByte.FieldLength = 9;
                SRLoadPowerHighByte.SelectedComboBox = "";


                // Whole-byte cloak ping delay value for SRCloakL, copied from Request_Param
                // without scaling. MaxValue is written as hex text "FF" with Units "hex". The
                // other raw descriptors in this method also carry hex notation when Units is "hex"
                // and decimal otherwise, but not consistently: SRReserved has MaxValue "3" with
                // Units "hex".
                QiPacketField SRCloadPingDelayVlaueLB = new QiPacketField();
                SRCloadPingDelayVlaueLB.FieldName = "Cloak ping delay value (Low Byte)";
                SRCloadPingDelayVlaueLB.FieldDisplayString = "Cloak ping delay value (B1-b7:0)";
                SRCloadPingDelayVlaueLB.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRCloadPingDelayVlaueLB.DefaultValue = Request_Param;
                SRCloadPingDelayVlaueLB.Units = "hex";
                SRCloadPingDelayVlaueLB.MinValue = "0";
                SRCloadPingDelayVlaueLB.MaxValue = "FF";
                SRCloadPingDelayVlaueLB.Multipliers = "";
                SRCloadPingDelayVlaueLB.ComboBoxEntries = new List<string> { };
                SRCloadPingDelayVlaueLB.FieldEnumName = QiPacketFieldEnum.FieldEnum_LPCloakLowByte_SRReq;
                SRCloadPingDelayVlaueLB.ElementId = 0;
                SRCloadPingDelayVlaueLB.SelectedValue = Request_Param;
                SRCloadPingDelayVlaueLB.PacketName = "Specific Request (0x20)";
                SRCloadPingDelayVlaueLB.FieldLength = 9;
                SRCloadPingDelayVlaueLB.SelectedComboBox = "";


                // Two-bit value at B1 bits 1:0, range 0 to 3, copied from Request_Param. It is
                // used by SRCloakH together with SRReserved2B1B7_2 above it. Its FieldName says
                // "High Byte", but the range it is given is only two bits wide.
                QiPacketField SRCloakDelayHighByte = new QiPacketField();
                SRCloakDelayHighByte.FieldName = "Cloak Delay (High Byte)";
                SRCloakDelayHighByte.FieldDisplayString = "Cloak Delay (B1-b1:0)";
                SRCloakDelayHighByte.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRCloakDelayHighByte.DefaultValue = Request_Param;
                SRCloakDelayHighByte.Units = null;
                SRCloakDelayHighByte.MinValue = "0";
                SRCloakDelayHighByte.MaxValue = "3";
                SRCloakDelayHighByte.Multipliers = "";
                SRCloakDelayHighByte.ComboBoxEntries = new List<string> { };
                SRCloakDelayHighByte.FieldEnumName = QiPacketFieldEnum.FieldEnum_LPCloakPingDelay_HighByte;
                SRCloakDelayHighByte.ElementId = 0;
                SRCloakDelayHighByte.SelectedValue = Request_Param;
                SRCloakDelayHighByte.PacketName = "Specific Request (0x20)";
                SRCloakDelayHighByte.FieldLength = 9;
                SRCloakDelayHighByte.SelectedComboBox = "";


                // for new cloak pkts
                QiPacketField SRCloakB1_7 = new QiPacketField();
                // Reserved field with MaxValue hex "7F", seven bits, defaulting to zero. It is
                // left unmarked only for SRPcp, where it precedes the profile selector SRCloakDF.
                // Its display string is identical to the one on SRCloakB1_B2_5, so the two are
                // told apart by MaxValue and by which branch leaves them unmarked.
                SRCloakB1_7.FieldName = "Reserved";
                SRCloakB1_7.FieldDisplayString = "Reserved (B1-b7:1)";
                SRCloakB1_7.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRCloakB1_7.DefaultValue = "0";
                SRCloakB1_7.Units = "hex";
                SRCloakB1_7.MinValue = "0";
                SRCloakB1_7.MaxValue = "7F";
                SRCloakB1_7.Multipliers = "";
                SRCloakB1_7.ComboBoxEntries = new List<string> { };
                SRCloakB1_7.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqReserved;
                SRCloakB1_7.ElementId = 0;
                SRCloakB1_7.SelectedValue = "0";
                SRCloakB1_7.PacketName = "Specific Request (0x20)";
                SRCloakB1_7.FieldLength = 9;
                SRCloakB1_7.SelectedComboBox = "";
                SRCloakB1_7.isReservedPkt = true;


                // Profile selector for SRPcp. It shares FieldName, FieldDisplayString and
                // FieldEnumName with sRFreqSelector, so those values alone do not tell the two
                // apart. Its two entries and its position in the list do. Unlike sRFreqSelector,
                // its Units, MinValue and MaxValue are empty strings rather than null.
                QiPacketField SRCloakDF = new QiPacketField();
                SRCloakDF.FieldName = "Frequency Selector";
                SRCloakDF.FieldDisplayString = "Frequency Selector (B1-b1:0)";
                SRCloakDF.FieldType = QiPacketFieldType.fieldType_Enumeration_MPP;
                SRCloakDF.DefaultValue = "0";
                SRCloakDF.Units = "";
                SRCloakDF.MinValue = "";
                SRCloakDF.MaxValue = "";
                SRCloakDF.Multipliers = "";
                SRCloakDF.ComboBoxEntries = new List<string> { "Default profile selected", "Low-K power profile" };
                SRCloakDF.FieldEnumName = QiPacketFieldEnum.FieldEnum_OPFrequencySelector;
                SRCloakDF.ElementId = 0;
                // SelectedValue comes from Request_Param, while the chosen entry comes from
                // SelectProfile, just as for the frequency selector.
                SRCloakDF.SelectedValue = Request_Param;
                SRCloakDF.PacketName = "Specific Request (0x20)";
                SRCloakDF.FieldLength = 9;
                // The index string is taken from SelectProfile, but only 0 and 1 get a label. Any
                // other value, such as 2, leaves index "2" with no matching entry and
                // SelectedComboBox at its default.
                SRCloakDF.SelectedComboBoxEntryIndex = SelectProfile.ToString();

                if (SelectProfile == 0)
                {
                    SRCloakDF.SelectedComboBox = "Default profile selected";
                }
                else if (SelectProfile == 1)
                {
                    SRCloakDF.SelectedComboBox = "Low-K power profile";
                }

                // Reserved field with MaxValue hex "0F", four bits, defaulting to zero. It is left
                // unmarked only for SRCloakDetect, where it precedes SRCloakDetectPingValue.
                QiPacketField SRCloakB1_B2_5 = new QiPacketField();
                SRCloakB1_B2_5.FieldName = "Reserved";
                SRCloakB1_B2_5.FieldDisplayString = "Reserved (B1-b7:1)";
                SRCloakB1_B2_5.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRCloakB1_B2_5.DefaultValue = "0";
                SRCloakB1_B2_5.Units = "hex";
                SRCloakB1_B2_5.MinValue = "0";
                SRCloakB1_B2_5.MaxValue = "0F";
                SRCloakB1_B2_5.Multipliers = "";
                SRCloakB1_B2_5.ComboBoxEntries = new List<string> { };
                SRCloakB1_B2_5.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqReserved;
                SRCloakB1_B2_5.ElementId = 0;
                SRCloakB1_B2_5.SelectedValue = "0";
                SRCloakB1_B2_5.PacketName = "Specific Request (0x20)";
                SRCloakB1_B2_5.FieldLength = 9;
                SRCloakB1_B2_5.SelectedComboBox = "";
                SRCloakB1_B2_5.isReservedPkt = true;


                // Four-bit value at B1 bits 3:0, with MaxValue hex "0F". DefaultValue stays "0",
                // while SelectedValue follows Request_Param. isReservedPkt is set to true on it
                // even though it carries a user value, so code reading that flag treats it like
                // the reserved fields.
                QiPacketField SRCloakDetectPingValue = new QiPacketField();
                SRCloakDetectPingValue.FieldName = "Cloak Detect Ping Value";
                SRCloakDetectPingValue.FieldDisplayString = "Cloak Detect Ping Value (B1-b3:0)";
                SRCloakDetectPingValue.FieldType = QiPacketFieldType.fieldType_RawValue;
                SRCloakDetectPingValue.DefaultValue = "0";
                SRCloakDetectPingValue.Units = "hex";
                SRCloakDetectPingValue.MinValue = "0";
                SRCloakDetectPingValue.MaxValue = "0F";
                SRCloakDetectPingValue.Multipliers = "";
                SRCloakDetectPingValue.ComboBoxEntries = new List<string> { };
                SRCloakDetectPingValue.FieldEnumName = QiPacketFieldEnum.FieldEnum_SReqCloakDetectPingValue;
                SRCloakDetectPingValue.ElementId = 0;
                SRCloakDetectPingValue.SelectedValue = Request_Param;
                SRCloakDetectPingValue.PacketName = "Specific Request (0x20)";
                SRCloakDetectPingValue.FieldLength = 9;
                SRCloakDetectPingValue.SelectedComboBox = "";
                SRCloakDetectPingValue.isReservedPkt = true;

                // Each branch follows one pattern. It appends the descriptors that form B1 for
                // this request, leaves them unmarked, sets isValid to false on every other
                // candidate, and appends those too. Checked branch by branch, each one appends all
                // nineteen candidates once, so the count stays twenty. Only the order and which
                // fields escape the invalid marking differ between branches.
                if (fieldEnum == SpecificRequestField_MPP.End_Negotiation)
                {
                    // For End_Negotiation the parameter byte is described as one whole-byte value,
                    // SRParameterForAll, appended ahead of the invalid candidates.
                    sRFieldsList.Add(SRParameterForAll);
                    SRPol.isValid = false; SRDepth.isValid = false; SRRequestedLPwr.isValid = false;
                    SRReserved.isValid = false; SRReserved1.isValid = false; SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false; SRRepingDelay.isValid = false;
                    SRReferencePower.isValid = false;SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false; 

                    // The invalid candidates still go into the list, in a fixed order. The order
                    // of these trailing entries differs from branch to branch, so nothing should
                    // rely on a candidate's position beyond the unmarked ones at the front.
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                }
                else if (fieldEnum == SpecificRequestField_MPP.Guaranteed_Load_Power)
                {

                    
                    // Reserved bits 7:6 first, then the six-bit requested load power: the two
                    // unmarked descriptors that together describe B1 for this request.
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRRequestedLPwr);
                    // Some candidates are assigned false more than once in this and later
                    // branches. The repeats have no further effect, since the value is simply
                    // written again.
                    SRResFromB5B3.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false; 
                    SRParameterForAll.isValid = false;
          
                    SRReserved1.isValid = false; SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false; SRRepingDelay.isValid = false;
                    SRReferencePower.isValid = false;SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false;


                    // Seventeen invalid candidates follow the two unmarked ones, in an order
                    // specific to this branch.
                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);
                }        
                else if (fieldEnum == SpecificRequestField_MPP.FSK_configuration)
                {
                    // For FSK configuration, B1 is described high bits to low: five reserved bits
                    // 7:3, the polarity bit 2, then depth bits 1:0. These three stay unmarked, and
                    // the other sixteen candidates are marked invalid and appended after them.
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRDepth);


                    SRRepingDelay.isValid = false;
                    SRReferencePower.isValid = false;
                    SRParameterForAll.isValid = false;
                    SRRequestedLPwr.isValid = false;
                    SRReserved.isValid = false; SRReserved1.isValid = false; 
                    SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false;

                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                }
                else if (fieldEnum == SpecificRequestField_MPP.Re_ping_delay)
                {

                    // The re-ping delay value in bits 5:0 comes first, followed by the reserved
                    // bits 7:6. So here the unmarked pair appears low bits first, unlike
                    // Guaranteed_Load_Power, which appends SRReserved before its value.
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReserved);
                    SRParameterForAll.isValid = false;
                    SRRequestedLPwr.isValid = false;
                    SRReserved1.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRReferencePower.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;
                    SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false;

                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);


                }
                else if (fieldEnum == SpecificRequestField_MPP.Recalibration_support)
                {

                    // For Recalibration_support only the whole-byte reserved descriptor is left
                    // unmarked. The parameter byte carries no user value, and all eighteen other
                    // candidates are marked invalid, SRRepingDelay included.
                    sRFieldsList.Add(SRReserved1);
                    SRParameterForAll.isValid = false;
                    SRRequestedLPwr.isValid = false;
                    SRReserved.isValid = false;  
                    SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRReferencePower.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;
                    SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false; SRRepingDelay.isValid = false;

                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                }

                else if (fieldEnum == SpecificRequestField_MPP.Reference_Power)
                {

                    // New reference power in bits 5:0, then reserved bits 7:6. This is the same
                    // layout and order as Re_ping_delay, with a different value descriptor.
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRReserved);
                    SRParameterForAll.isValid = false;
                    SRRequestedLPwr.isValid = false;
                    SRReserved1.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;                 
                    SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false; SRRepingDelay.isValid = false;

                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);
                }
                else if (fieldEnum == SpecificRequestField_MPP.FrequencySel)
                {

                    // Reserved bits 7:2, then the two-bit frequency selector in bits 1:0. Its
                    // selected entry was already fixed from SelectFreq when the descriptor was
                    // built.
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    SRParameterForAll.isValid = false;
                    SRRequestedLPwr.isValid = false;
                    SRReserved.isValid = false; SRReserved1.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;
                    SRReferencePower.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false; SRRepingDelay.isValid = false;

                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                }

                else if (fieldEnum == SpecificRequestField_MPP.SREGPL)
                {
                    // For SREGPL the single unmarked descriptor is the whole-byte load power low
                    // value, which holds Request_Param scaled by ten. Every other candidate,
                    // including the high-byte twin, is marked invalid.
                    sRFieldsList.Add(SRLoadPowerLowByte);

                    SRRequestedLPwr.isValid = false;
                    SRReserved.isValid = false; SRReserved1.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;
                    SRReferencePower.isValid = false;
                    SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRParameterForAll.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false; SRRepingDelay.isValid = false;

                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                }

                else if (fieldEnum == SpecificRequestField_MPP.SREGPH)
                {
                    // For SREGPH the single unmarked descriptor is the whole-byte load power high
                    // value. The low-byte descriptor is marked invalid even though it holds the
                    // same scaled text.
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    SRParameterForAll.isValid = false;                  
                                     
                    SRReserved.isValid = false; SRReserved1.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;
                    SRReferencePower.isValid = false;
                    SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRRequestedLPwr.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false; SRRepingDelay.isValid = false;

                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                }

                else if (fieldEnum == SpecificRequestField_MPP.SRCloakL)
                {
                    // For SRCloakL the single unmarked descriptor is the whole-byte cloak ping
                    // delay value, copied from Request_Param without scaling.
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    SRParameterForAll.isValid = false;
                       

                    SRReserved.isValid = false; SRReserved1.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;
                    SRReferencePower.isValid = false;
                    SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRRequestedLPwr.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false; SRRepingDelay.isValid = false;

                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                }
                else if (fieldEnum == SpecificRequestField_MPP.SRPcp)
                {
                    // For SRPcp, the seven-bit reserved field and then the profile selector stay
                    // unmarked. The selector's chosen entry comes from SelectProfile, not from
                    // Request_Param.
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);


                    SRParameterForAll.isValid = false;


                    SRReserved.isValid = false; SRReserved1.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;
                    SRReferencePower.isValid = false;
                    SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRRequestedLPwr.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false; SRRepingDelay.isValid = false;

                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                }
                else if (fieldEnum == SpecificRequestField_MPP.SRCloakH)
                {
                    // For SRCloakH, reserved bits 7:2 and then the two-bit cloak delay in bits 1:0
                    // stay unmarked. This mirrors the FrequencySel layout, with the delay value in
                    // place of the frequency selector.
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    SRParameterForAll.isValid = false;


                    SRReserved.isValid = false; SRReserved1.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;
                    SRReferencePower.isValid = false;
                    sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakB1_B2_5.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRRequestedLPwr.isValid = false;
                    SRCloakDetectPingValue.isValid = false; SRRepingDelay.isValid = false;

                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                }
                else if (fieldEnum == SpecificRequestField_MPP.SRCloakDetect)
                {
                    // For SRCloakDetect, the four-bit reserved field and then the four-bit detect
                    // ping value stay unmarked. The ping value carries Request_Param as its
                    // SelectedValue.
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                    SRParameterForAll.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;
                    SRRequestedLPwr.isValid = false;
                    SRReserved.isValid = false; SRReserved1.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRRepingDelay.isValid = false;
                    SRReferencePower.isValid = false;
                    SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false;

                    sRFieldsList.Add(SRParameterForAll);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);

                }

                else
                {
                    // This branch catches every request type not tested above. Among the types the
                    // request descriptor handles, these are Received_Power_reporting, SRReserved,
                    // SRChime and SRReservedFor249 to SRReservedFor252. All of them get B1
                    // described as the single whole-byte SRParameterForAll holding Request_Param,
                    // with the other eighteen candidates marked invalid.
                    sRFieldsList.Add(SRParameterForAll);
                    SRReferencePower.isValid = false;
                    SRPol.isValid = false; SRDepth.isValid = false;
                    SRRequestedLPwr.isValid = false;
                    SRReserved.isValid = false; SRReserved1.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRResFromB5B3.isValid = false;
                    SRReferencePower.isValid = false;
                    SRReserved2B1B7_2.isValid = false; sRFreqSelector.isValid = false;
                    SRLoadPowerLowByte.isValid = false; SRLoadPowerHighByte.isValid = false; SRCloadPingDelayVlaueLB.isValid = false;
                    SRCloakDelayHighByte.isValid = false; SRCloakB1_7.isValid = false; SRCloakDF.isValid = false; SRCloakB1_B2_5.isValid = false;
                    SRCloakDetectPingValue.isValid = false; SRRepingDelay.isValid = false;
                    sRFieldsList.Add(SRDepth);
                    sRFieldsList.Add(SRReserved1);
                    sRFieldsList.Add(SRRepingDelay);
                    sRFieldsList.Add(SRResFromB5B3);
                    sRFieldsList.Add(SRPol);
                    sRFieldsList.Add(SRRequestedLPwr);
                    sRFieldsList.Add(SRReferencePower);
                    sRFieldsList.Add(SRReserved);
                    sRFieldsList.Add(SRReserved2B1B7_2);
                    sRFieldsList.Add(sRFreqSelector);
                    sRFieldsList.Add(SRLoadPowerLowByte);
                    sRFieldsList.Add(SRLoadPowerHighByte);
                    sRFieldsList.Add(SRCloadPingDelayVlaueLB);
                    sRFieldsList.Add(SRCloakDelayHighByte);
                    sRFieldsList.Add(SRCloakB1_7);
                    sRFieldsList.Add(SRCloakDF);
                    sRFieldsList.Add(SRCloakB1_B2_5);
                    sRFieldsList.Add(SRCloakDetectPingValue);

                }
            }






            // The returned list always holds twenty descriptors. The request descriptor comes
            // first, then the unmarked ones for this request, then the invalid rest. Each call
            // returns new descriptor objects, so callers can edit them without affecting later
            // calls.
            return sRFieldsList;
        }
    }
}
