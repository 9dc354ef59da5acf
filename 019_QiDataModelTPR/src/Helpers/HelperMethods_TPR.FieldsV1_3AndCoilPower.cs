/*
 * Builds lists of QiPacketField descriptors that describe, field by field, the Specific Request
 * (0x20), FOD Status (0x22) and Received Power (0x31) packets, and looks up per-coil default
 * values. Each builder creates every field with its name, bit-position label, range, units and
 * shared packet name, then fills the selected value or combo entry from its argument. The Specific
 * Request builder always returns the same eleven field objects, but it reorders them and clears
 * isValid on the fields the chosen request does not use. Packet and mode labels in the 0x31
 * builder depend on the global QIHelper.CustomVer setting. The coil-type lookups return strings,
 * and coil types they do not list fall through to an empty string or "0".
 */
using System;
using System.Collections.Generic;
using LordeLix;
using QiDataResultsModel;
using PacketModuleLib;
using QiDataResultsModel.Models;
using TelbeTix;
using AppFrameWork;
using WelriNo;
using System.Windows.Forms;
using System.Dynamic;
using System.Runtime.CompilerServices;


namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {       

        /// <summary>
        /// Returns the Request field followed by ten payload fields for the chosen request type,
        /// with Request_Param seeding the value-carrying fields. The fields that the request uses
        /// come first and keep their default isValid, and the rest are set invalid and appended
        /// after them. For example, Re_ping_delay yields Request, Re-ping Delay Value,
        /// Reserved(B1-b7:6), and then eight invalid fields.
        /// </summary>
        public List<QiPacketField> UpdateSpecificRequestPayload_TechDevops(SpecificRequestField_1_3 fieldEnum, string Request_Param)
        {
            // Result list; its order is the display and encoding order the caller receives, so the
            // branch at the end decides which fields lead.
            List<QiPacketField> einSpecificReqField = new List<QiPacketField>();

            #region Data Population - specific Quest
            #region Request
            // Combo field for the request byte; its selected text and index are set below from
            // fieldEnum rather than from a numeric value.
            QiPacketField Request = new QiPacketField();
            Request.FieldName = "Request";
            Request.FieldDisplayString = "Request(B0-b7:0)";
            Request.FieldType = fieldType.ComboBox;
            Request.DefaultValue = "";
            Request.Units = "";
            Request.MinValue = "0";
            Request.MaxValue = "255";
            Request.Multipliers = "";
            // Positions matter: SelectedComboBoxEntryIndex below is the string form of an entry's
            // position here, so "Reserved(0x08-0xEF)" is index 8 and "Proprietary(0xF0)" through
            // "Proprietary(0xFF)" are indexes 9 through 24. Inserting or removing an entry shifts
            // every later index set in the chain below.
            Request.ComboBoxEntries = new List<String> { "End Negotiation(0x00)", "Guaranteed Load Power(0x01)", "Received Power reporting(0x02)", "FSK configuration(0x03)", "Reference Power(0x04)", "Re-ping delay(0x05)", "Recalibration support(0x06)", "FFSK configuration(0x07)", "Reserved(0x08-0xEF)", "Proprietary(0xF0)", "Proprietary(0xF1)", "Proprietary(0xF2)", "Proprietary(0xF3)", "Proprietary(0xF4)", "Proprietary(0xF5)", "Proprietary(0xF6)", "Proprietary(0xF7)", "Proprietary(0xF8)", "Proprietary(0xF9)", "Proprietary(0xFA)", "Proprietary(0xFB)", "Proprietary(0xFC)", "Proprietary(0xFD)", "Proprietary(0xFE)", "Proprietary(0xFF)" };
            Request.FieldEnumName = QiFieldEnums.FieldEnum.SrqRequestEnum;
            Request.ElementId = 0;
            Request.SelectedValue = "";
            Request.PacketName = "Specific Request (0x20)";
            // Every field built for this packet carries the same FieldLength of 9 and the same
            // PacketName, so a change here must be repeated on each field in the method.
            Request.FieldLength = 9;
            // Exact matches for the eight named requests come first. A fieldEnum that matches no
            // branch leaves SelectedComboBox and SelectedComboBoxEntryIndex unassigned.
            if (fieldEnum == SpecificRequestField_1_3.End_Negotiation)
            {
                Request.SelectedComboBox = "End Negotiation(0x00)";
                Request.SelectedComboBoxEntryIndex = "0";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Guaranteed_Load_Power)
            {
                Request.SelectedComboBox = "Guaranteed Load Power(0x01)";
                Request.SelectedComboBoxEntryIndex = "1";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Received_Power_reporting)
            {
                Request.SelectedComboBox = "Received Power reporting(0x02)";
                Request.SelectedComboBoxEntryIndex = "2";
            }
            else if (fieldEnum == SpecificRequestField_1_3.FSK_configuration)
            {
                Request.SelectedComboBox = "FSK configuration(0x03)";
                Request.SelectedComboBoxEntryIndex = "3";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Reference_Power)
            {
                Request.SelectedComboBox = "Reference Power(0x04)";
                Request.SelectedComboBoxEntryIndex = "4";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Re_ping_delay)
            {
                Request.SelectedComboBox = "Re-ping delay(0x05)";
                Request.SelectedComboBoxEntryIndex = "5";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Recalibration_support)
            {
                Request.SelectedComboBox = "Recalibration support(0x06)";
                Request.SelectedComboBoxEntryIndex = "6";
            }
            else if (fieldEnum == SpecificRequestField_1_3.FFSK_Configuration)
            {
                Request.SelectedComboBox = "FFSK configuration(0x07)";
                Request.SelectedComboBoxEntryIndex = "7";            
            }
            else if (fieldEnum >= SpecificRequestField_1_3.Reserved && fieldEnum <= SpecificRequestField_1_3.Proprietary1_Start)
            {
                // The range test depends on enum ordering: every value from Reserved through
                // Proprietary1_Start inclusive collapses onto the single Reserved entry at index
                // 8.
                Request.SelectedComboBox = "Reserved(0x08-0xEF)";
                Request.SelectedComboBoxEntryIndex = "8";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary2_Start)
            {
                // From here each ProprietaryN_Start maps one-to-one onto the next entry.
                // Proprietary2_Start gives 0xF0 at index 9, Proprietary5_Start gives 0xF3 at index
                // 12, and so on up to Proprietary17_Start at index 24.
                Request.SelectedComboBox = "Proprietary(0xF0)";
                Request.SelectedComboBoxEntryIndex = "9";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary3_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xF1)";
                Request.SelectedComboBoxEntryIndex = "10";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary4_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xF2)";
                Request.SelectedComboBoxEntryIndex = "11";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary5_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xF3)";
                Request.SelectedComboBoxEntryIndex = "12";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary6_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xF4)";
                Request.SelectedComboBoxEntryIndex = "13";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary7_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xF5)";
                Request.SelectedComboBoxEntryIndex = "14";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary8_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xF6)";
                Request.SelectedComboBoxEntryIndex = "15";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary9_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xF7)";
                Request.SelectedComboBoxEntryIndex = "16";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary10_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xF8)";
                Request.SelectedComboBoxEntryIndex = "17";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary11_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xF9)";
                Request.SelectedComboBoxEntryIndex = "18";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary12_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xFA)";
                Request.SelectedComboBoxEntryIndex = "19";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary13_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xFB)";
                Request.SelectedComboBoxEntryIndex = "20";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary14_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xFC)";
                Request.SelectedComboBoxEntryIndex = "21";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary15_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xFD)";
                Request.SelectedComboBoxEntryIndex = "22";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary16_Start)
            {
                Request.SelectedComboBox = "Proprietary(0xFE)";
                Request.SelectedComboBoxEntryIndex = "23";
            }
            else if (fieldEnum == SpecificRequestField_1_3.Proprietary17_Start)
            {
                // Last entry of the list; index 24 equals ComboBoxEntries.Count - 1, so any value
                // past this is not reachable through this chain.
                Request.SelectedComboBox = "Proprietary(0xFF)";
                Request.SelectedComboBoxEntryIndex = "24";
            }
            #endregion Request
            // The Request field is added before any branch runs, so it is always element 0 of the
            // returned list regardless of the request type.
            einSpecificReqField.Add(Request);
            #region Parameter
            // Generic one-byte parameter covering all of B1; it is the only valid payload field
            // for End Negotiation and for every request handled by the final else branch.
            QiPacketField Parameter = new QiPacketField();
            Parameter.FieldName = "Parameter";
            Parameter.FieldDisplayString = "Parameter(B1-b7:0)";
            Parameter.FieldType = fieldType.NumericTextBox;
            // Default and selected values both take Request_Param, so the caller's parameter
            // appears in whichever value-carrying field the request keeps valid; an empty
            // Request_Param leaves these fields empty.
            Parameter.DefaultValue = Request_Param;
            Parameter.Units = "";
            Parameter.MinValue = "0";
            Parameter.MaxValue = "255";
            Parameter.Multipliers = "";
            Parameter.ComboBoxEntries = new List<String>();
            Parameter.FieldEnumName = QiFieldEnums.FieldEnum.SrqParameterEnum;
            Parameter.ElementId = 0;
            Parameter.SelectedValue = Request_Param;
            Parameter.PacketName = "Specific Request (0x20)";
            Parameter.FieldLength = 9;
            Parameter.SelectedComboBox = "";
            #endregion Parameter
            #region Pol
            // Single-bit field, hence the 0 to 1 range; it stays valid only for FSK and FFSK
            // configuration.
            QiPacketField Pol = new QiPacketField();
            Pol.FieldName = "Pol";
            Pol.FieldDisplayString = "Pol(B1-b2)";
            Pol.FieldType = fieldType.NumericTextBox;
            Pol.DefaultValue = "0";
            Pol.Units = "";
            Pol.MinValue = "0";
            Pol.MaxValue = "1";
            Pol.Multipliers = "";
            Pol.ComboBoxEntries = new List<String>();
            Pol.FieldEnumName = QiFieldEnums.FieldEnum.Zero_or_One;
            Pol.ElementId = 0;
            Pol.SelectedValue = "0";
            Pol.PacketName = "Specific Request (0x20)";
            Pol.FieldLength = 9;
            Pol.SelectedComboBox = "";
            #endregion Pol
            #region Depth
            // Two-bit field labelled b1:0, so 0 to 3 covers every value; it shares the FSK and
            // FFSK layouts with Pol.
            QiPacketField Depth = new QiPacketField();
            Depth.FieldName = "Depth";
            Depth.FieldDisplayString = "Depth(B1-b1:0)";
            Depth.FieldType = fieldType.NumericTextBox;
            Depth.DefaultValue = "0";
            Depth.Units = "";
            Depth.MinValue = "0";
            Depth.MaxValue = "3";
            Depth.Multipliers = "";
            Depth.ComboBoxEntries = new List<String>();
            Depth.FieldEnumName = QiFieldEnums.FieldEnum.CommonDepthEnum;
            Depth.ElementId = 0;
            Depth.SelectedValue = "0";
            Depth.PacketName = "Specific Request (0x20)";
            Depth.FieldLength = 9;
            Depth.SelectedComboBox = "";
            #endregion Depth
            #region Requested_Load_Power
            // Six-bit power value labelled b5:0; its 0 to 63 range is 2^6 - 1. It receives
            // Request_Param and stays valid only for Guaranteed Load Power.
            QiPacketField Requested_Load_Power = new QiPacketField();
            Requested_Load_Power.FieldName = "Requested Load Power";
            Requested_Load_Power.FieldDisplayString = "Requested Load Power(B1-b5:0)";
            Requested_Load_Power.FieldType = fieldType.NumericTextBox;
            Requested_Load_Power.DefaultValue = Request_Param;
            Requested_Load_Power.Units = "hex";
            Requested_Load_Power.MinValue = "0";
            Requested_Load_Power.MaxValue = "63";
            Requested_Load_Power.Multipliers = "";
            Requested_Load_Power.ComboBoxEntries = new List<String>();
            Requested_Load_Power.FieldEnumName = QiFieldEnums.FieldEnum.SrqParameterRev1_3;
            Requested_Load_Power.ElementId = 0;
            Requested_Load_Power.SelectedValue = Request_Param;
            Requested_Load_Power.PacketName = "Specific Request (0x20)";
            Requested_Load_Power.FieldLength = 9;
            Requested_Load_Power.SelectedComboBox = "";
            #endregion Requested_Load_Power

            #region Reserved
            // Reserved field for the top two bits of B1 (b7:6), giving the 0 to 3 range; it
            // accompanies the six-bit payloads of Guaranteed Load Power, Re-ping delay and
            // Reference Power, and stays valid for FFSK configuration.
            QiPacketField Reserved = new QiPacketField();
            Reserved.FieldName = "Reserved";
            Reserved.FieldDisplayString = "Reserved(B1-b7:6)";
            Reserved.FieldType = fieldType.NumericTextBox;
            Reserved.DefaultValue = "0";
            Reserved.Units = "hex";
            Reserved.MinValue = "0";
            Reserved.MaxValue = "3";
            Reserved.Multipliers = "";
            Reserved.ComboBoxEntries = new List<String>();
            Reserved.FieldEnumName = QiFieldEnums.FieldEnum.CommonReservedEnum;
            Reserved.ElementId = 0;
            Reserved.SelectedValue = "0";
            Reserved.PacketName = "Specific Request (0x20)";
            Reserved.FieldLength = 9;
            Reserved.SelectedComboBox = "";
            // Marks the field as reserved content so consumers that check isReservedPkt can tell
            // it apart from data-carrying fields with the same "Reserved" name.
            Reserved.isReservedPkt = true;
            #endregion Reserved

            #region Reserved2Bits
            // Full-byte reserved field (b7:0, 0 to 255); it is the only payload field left valid
            // for Recalibration support.
            QiPacketField Reserved2Bits = new QiPacketField();
            Reserved2Bits.FieldName = "Reserved";
            Reserved2Bits.FieldDisplayString = "Reserved(B1-b7:0)";
            Reserved2Bits.FieldType = fieldType.NumericTextBox;
            Reserved2Bits.DefaultValue = "0";
            Reserved2Bits.Units = "hex";
            Reserved2Bits.MinValue = "0";
            Reserved2Bits.MaxValue = "255";
            Reserved2Bits.Multipliers = "";
            Reserved2Bits.ComboBoxEntries = new List<String>();
            Reserved2Bits.FieldEnumName = QiFieldEnums.FieldEnum.CommonReservedEnum;
            Reserved2Bits.ElementId = 0;
            Reserved2Bits.SelectedValue = "0";
            Reserved2Bits.PacketName = "Specific Request (0x20)";
            Reserved2Bits.FieldLength = 9;
            Reserved2Bits.SelectedComboBox = "";
            Reserved2Bits.isReservedPkt = true;
            #endregion Reserved2Bits
            #region Reserved3Bits
            // Reserved field labelled b7:3 that sits before Pol and Depth in the FSK configuration
            // layout.
            QiPacketField Reserved3Bits = new QiPacketField();
            Reserved3Bits.FieldName = "Reserved";
            Reserved3Bits.FieldDisplayString = "Reserved(B1-b7:3)";
            Reserved3Bits.FieldType = fieldType.NumericTextBox;
            Reserved3Bits.DefaultValue = "0";
            Reserved3Bits.Units = "hex";
            Reserved3Bits.MinValue = "0";
            Reserved3Bits.MaxValue = "255";
            Reserved3Bits.Multipliers = "";
            Reserved3Bits.ComboBoxEntries = new List<String>();
            Reserved3Bits.FieldEnumName = QiFieldEnums.FieldEnum.CommonReservedEnum;
            Reserved3Bits.ElementId = 0;
            Reserved3Bits.SelectedValue = "0";
            Reserved3Bits.PacketName = "Specific Request (0x20)";
            Reserved3Bits.FieldLength = 9;
            Reserved3Bits.SelectedComboBox = "";
            Reserved3Bits.isReservedPkt = true;
            #endregion Reserved3Bits
            #region Re-ping Delay Value
            // Six-bit delay value (0 to 63) seeded from Request_Param; valid only for Re-ping
            // delay.
            QiPacketField RepingDelayValue = new QiPacketField();
            RepingDelayValue.FieldName = "Re-ping Delay Value";
            RepingDelayValue.FieldDisplayString = "Re-ping Delay Value(B1-b5:0)";
            RepingDelayValue.FieldType = fieldType.NumericTextBox;
            RepingDelayValue.DefaultValue = Request_Param;
            RepingDelayValue.Units = "";
            RepingDelayValue.MinValue = "0";
            RepingDelayValue.MaxValue = "63";
            RepingDelayValue.Multipliers = "";
            RepingDelayValue.ComboBoxEntries = new List<String>();
            RepingDelayValue.FieldEnumName = QiFieldEnums.FieldEnum.Reping_Delay_Value_Enum;
            RepingDelayValue.ElementId = 0;
            RepingDelayValue.SelectedValue = Request_Param;
            RepingDelayValue.PacketName = "Specific Request (0x20)";
            RepingDelayValue.FieldLength = 9;
            RepingDelayValue.SelectedComboBox = "";
            #endregion Re-ping Delay Value
            #region New_Reference_Power
            // Six-bit reference power (0 to 63) seeded from Request_Param; valid only for
            // Reference Power.
            QiPacketField New_Reference_Power = new QiPacketField();
            New_Reference_Power.FieldName = "New Reference Power";
            New_Reference_Power.FieldDisplayString = "New Reference Power(B1-b5:0)";
            New_Reference_Power.FieldType = fieldType.NumericTextBox;
            New_Reference_Power.DefaultValue = Request_Param;
            New_Reference_Power.Units = "";
            New_Reference_Power.MinValue = "0";
            New_Reference_Power.MaxValue = "63";
            New_Reference_Power.Multipliers = "";
            New_Reference_Power.ComboBoxEntries = new List<String>();
            New_Reference_Power.FieldEnumName = QiFieldEnums.FieldEnum.New_Reference_Power_Enum;
            New_Reference_Power.ElementId = 0;
            New_Reference_Power.SelectedValue = Request_Param;
            New_Reference_Power.PacketName = "Specific Request (0x20)";
            New_Reference_Power.FieldLength = 9;
            New_Reference_Power.SelectedComboBox = "";
            #endregion New_Reference_Power
            #region NCycles
            // Field whose value is picked from four cycle counts rather than typed, so min and max
            // are left empty.
            QiPacketField NCycles = new QiPacketField();
            NCycles.FieldName = "NCycles";
            NCycles.FieldDisplayString = "NCycles(B1-b5:3)";
            NCycles.FieldType = fieldType.NumericTextBox;
            NCycles.DefaultValue = "";
            NCycles.Units = "";
            NCycles.MinValue = "";
            NCycles.MaxValue = "";
            NCycles.Multipliers = "";
            // Four choices, in the order 512, 256, 128, 64; the selection below starts on the
            // first of them.
            NCycles.ComboBoxEntries = new List<String>() { "512", "256", "128", "64" };
            NCycles.FieldEnumName = QiFieldEnums.FieldEnum.RecalibrationEnum;
            NCycles.ElementId = 0;
            // SelectedValue "0" pairs with SelectedComboBox "512", the entry at position 0 of the
            // list above.
            NCycles.SelectedValue = "0";
            NCycles.PacketName = "Specific Request (0x20)";
            NCycles.FieldLength = 9;
            NCycles.SelectedComboBox = "512";
            #endregion NCycles

            #endregion
            // Switching between the bits according to the packet ,Each specific Request versions has different values for BITMAP
            if (fieldEnum == SpecificRequestField_1_3.End_Negotiation)
            {
                // End Negotiation keeps only the generic Parameter byte valid and places it
                // directly after Request.
                einSpecificReqField.Add(Parameter);
                #region Setting isValid=False for All packet parameters  
                // Each of the nine other payload fields is cleared so it is still present in the
                // list but marked as not part of this request.
                Pol.isValid = false;
                Depth.isValid = false;
                Requested_Load_Power.isValid = false;                
                Reserved.isValid = false;
                Reserved2Bits.isValid = false;
                Reserved3Bits.isValid = false;
                RepingDelayValue.isValid = false;
                New_Reference_Power.isValid = false;
                NCycles.isValid = false;
                #endregion
                // The invalid fields follow the valid one, keeping the list at eleven entries.
                einSpecificReqField.Add(Pol);
                einSpecificReqField.Add(Depth);
                einSpecificReqField.Add(Requested_Load_Power);
                einSpecificReqField.Add(Reserved);
                einSpecificReqField.Add(Reserved2Bits);
                einSpecificReqField.Add(Reserved3Bits);
                einSpecificReqField.Add(RepingDelayValue);
                einSpecificReqField.Add(New_Reference_Power);
                einSpecificReqField.Add(NCycles);
            }
            else if (fieldEnum == SpecificRequestField_1_3.FSK_configuration)
            {
                // FSK configuration keeps Reserved(b7:3), Pol and Depth valid, in that order, as
                // the leading payload fields.
                einSpecificReqField.Add(Reserved3Bits);
                einSpecificReqField.Add(Pol);
                einSpecificReqField.Add(Depth);

                #region Setting isValid=False for All packet parameters         
                Parameter.isValid = false;               
                Requested_Load_Power.isValid = false;                
                Reserved.isValid = false;
                Reserved2Bits.isValid = false;
                RepingDelayValue.isValid = false;
                New_Reference_Power.isValid = false;
                NCycles.isValid = false;
                #endregion               

                // The seven fields cleared above are appended after the valid FSK fields.
                einSpecificReqField.Add(Parameter);
                einSpecificReqField.Add(Requested_Load_Power);
                einSpecificReqField.Add(Reserved);
                einSpecificReqField.Add(Reserved2Bits);
                einSpecificReqField.Add(RepingDelayValue);
                einSpecificReqField.Add(New_Reference_Power);
                einSpecificReqField.Add(NCycles);
            }
            else if (fieldEnum == SpecificRequestField_1_3.Guaranteed_Load_Power)
            {
                // Guaranteed Load Power leads with Reserved(b7:6) then the six-bit Requested Load
                // Power, and all other payload fields are cleared.
                einSpecificReqField.Add(Reserved);
                einSpecificReqField.Add(Requested_Load_Power);
                #region Setting isValid=False for All packet parameters                   
                Reserved3Bits.isValid = false;
                Pol.isValid = false;
                Parameter.isValid = false;              
                Reserved2Bits.isValid = false;
                RepingDelayValue.isValid = false;
                New_Reference_Power.isValid = false;                
                Depth.isValid = false;
                NCycles.isValid = false;
                #endregion
                // Eight invalid fields follow; NCycles is last here as in most branches.
                einSpecificReqField.Add(Depth);
                einSpecificReqField.Add(Reserved2Bits);
                einSpecificReqField.Add(RepingDelayValue);
                einSpecificReqField.Add(New_Reference_Power);
                einSpecificReqField.Add(Reserved3Bits);
                einSpecificReqField.Add(Pol);
                einSpecificReqField.Add(Parameter);
                einSpecificReqField.Add(NCycles);
            }
            else if (fieldEnum == SpecificRequestField_1_3.Recalibration_support)
            {
                // Recalibration support keeps only the full-byte Reserved2Bits field valid and
                // clears the other nine.
                einSpecificReqField.Add(Reserved2Bits);
                #region Setting isValid=False for All packet parameters                
                Reserved.isValid = false;
                Requested_Load_Power.isValid = false;                
                Reserved3Bits.isValid = false;
                Pol.isValid = false;
                Parameter.isValid = false;
                RepingDelayValue.isValid = false;
                New_Reference_Power.isValid = false;                
                Depth.isValid = false;
                NCycles.isValid = false;
                #endregion
                einSpecificReqField.Add(Depth);
                einSpecificReqField.Add(RepingDelayValue);
                einSpecificReqField.Add(New_Reference_Power);
                einSpecificReqField.Add(Reserved3Bits);
                einSpecificReqField.Add(Pol);
                einSpecificReqField.Add(Parameter);
                einSpecificReqField.Add(Reserved);
                einSpecificReqField.Add(Requested_Load_Power);
                einSpecificReqField.Add(NCycles);
            }
            else if (fieldEnum == SpecificRequestField_1_3.Re_ping_delay)
            {
                // Re-ping delay leads with the six-bit delay value, then Reserved(b7:6), matching
                // a byte split of b5:0 plus b7:6.
                einSpecificReqField.Add(RepingDelayValue);
                einSpecificReqField.Add(Reserved);
                
                #region Setting isValid=False for All packet parameters                
                Depth.isValid = false;
                Reserved2Bits.isValid = false;
                New_Reference_Power.isValid = false;
                Reserved3Bits.isValid = false;
                Pol.isValid = false;
                Parameter.isValid = false;                
                Requested_Load_Power.isValid = false;
                NCycles.isValid = false;
                #endregion
                
                einSpecificReqField.Add(Depth);
                einSpecificReqField.Add(Reserved2Bits);
                einSpecificReqField.Add(New_Reference_Power);                
                einSpecificReqField.Add(Reserved3Bits);
                einSpecificReqField.Add(Pol);
                einSpecificReqField.Add(Parameter);               
                einSpecificReqField.Add(Requested_Load_Power);
                einSpecificReqField.Add(NCycles);
            }
            else if (fieldEnum == SpecificRequestField_1_3.Reference_Power)
            {
                // Reference Power uses the same two-field layout as Re-ping delay, with New
                // Reference Power in the b5:0 slot.
                einSpecificReqField.Add(New_Reference_Power);
                einSpecificReqField.Add(Reserved);
                #region Setting isValid=False for All packet parameters                
                Depth.isValid = false;
                Reserved2Bits.isValid = false;
                RepingDelayValue.isValid = false;
                Reserved3Bits.isValid = false;
                Pol.isValid = false;
                Parameter.isValid = false;                
                Requested_Load_Power.isValid = false;
                NCycles.isValid = false;
                #endregion
                
                einSpecificReqField.Add(Depth);
                einSpecificReqField.Add(Reserved2Bits);
                einSpecificReqField.Add(RepingDelayValue);                
                einSpecificReqField.Add(Reserved3Bits);
                einSpecificReqField.Add(Pol);
                einSpecificReqField.Add(Parameter);               
                einSpecificReqField.Add(Requested_Load_Power);
                einSpecificReqField.Add(NCycles);
            }
            else if (fieldEnum == SpecificRequestField_1_3.FFSK_Configuration)
            {
                // FFSK configuration keeps four fields valid: Reserved(b7:6), Pol, Depth and
                // NCycles, in that order.
                einSpecificReqField.Add(Reserved);
                einSpecificReqField.Add(Pol);
                einSpecificReqField.Add(Depth);
                einSpecificReqField.Add(NCycles);

                #region Setting isValid=False for All packet parameters      
                // NCycles, Reserved, Pol and Depth are not cleared here, so they keep their
                // default isValid while the other six are marked invalid.
                Parameter.isValid = false;                
                Reserved2Bits.isValid = false;
                RepingDelayValue.isValid = false;
                New_Reference_Power.isValid = false;     
                Requested_Load_Power.isValid = false;               
                Reserved3Bits.isValid = false;
                #endregion


                einSpecificReqField.Add(Parameter);
                einSpecificReqField.Add(Requested_Load_Power);
                einSpecificReqField.Add(Reserved2Bits);
                einSpecificReqField.Add(RepingDelayValue);
                einSpecificReqField.Add(New_Reference_Power);
                einSpecificReqField.Add(Reserved3Bits);
            }
            else
            {
                // Covers Received Power reporting and every reserved or proprietary request, and
                // also any value the earlier tests did not match; all of these carry only the
                // generic Parameter byte.
                einSpecificReqField.Add(Parameter);
                #region Setting isValid=False for All packet parameters  
                Depth.isValid = false;
                Reserved.isValid = false;
                RepingDelayValue.isValid = false;
                New_Reference_Power.isValid = false;
                Pol.isValid = false;
                Requested_Load_Power.isValid = false;
                Reserved3Bits.isValid = false;
                Reserved2Bits.isValid = false;
                NCycles.isValid = false;
                #endregion
                einSpecificReqField.Add(Depth);
                einSpecificReqField.Add(Reserved2Bits);
                einSpecificReqField.Add(RepingDelayValue);
                einSpecificReqField.Add(Reserved3Bits);
                einSpecificReqField.Add(Pol);
                einSpecificReqField.Add(Requested_Load_Power);
                einSpecificReqField.Add(New_Reference_Power);
                einSpecificReqField.Add(Reserved);
                einSpecificReqField.Add(NCycles);
            }

            // In every branch the list holds Request plus the same ten payload objects, so callers
            // always receive eleven fields and can tell used from unused ones only through isValid
            // and position.
            return einSpecificReqField;
        }

        /// <summary>
        /// Returns the three fields of the FOD Status packet; selectedCombInd is the combo index as
        /// a string and chooses both the Type label and which coil value fills the data byte.
        /// </summary>
        public List<QiPacketField> UpdateFODStatusPacket_1_3(String selectedCombInd)
        {
            List<QiPacketField> lstField = new List<QiPacketField>();
            QiPacketField Type = new QiPacketField();

            Type.FieldName = "Type";
            Type.FieldDisplayString = "Type(B0-b1:0)";
            Type.FieldType = fieldType.ReadOnly;
            Type.DefaultValue = "";
            Type.Units = "";
            Type.MinValue = "";
            Type.MaxValue = "";
            Type.Multipliers = "";
            // Two entries, so only "0" and "1" correspond to a listed type.
            Type.ComboBoxEntries = new List<string> { "FOD/qf - Reference Quality Factor(0x00)", "FOD/rf - Reference Resonance Frequency(0x01)" };
            Type.FieldEnumName = QiFieldEnums.FieldEnum.FODStatusRev1_3;
            Type.ElementId = 0;
            Type.SelectedValue = "";
            Type.PacketName = "FOD Status (0x22)";
            Type.FieldLength = 2;
            // The index is stored as passed, even when it is neither "0" nor "1".
            Type.SelectedComboBoxEntryIndex = selectedCombInd;

            // Only "0" and "1" set a selected label; any other string leaves SelectedComboBox
            // unassigned while the index above still holds that string.
            if (selectedCombInd == "0")
                Type.SelectedComboBox = "FOD/qf - Reference Quality Factor(0x00)";
            else if (selectedCombInd == "1")
                Type.SelectedComboBox = "FOD/rf - Reference Resonance Frequency(0x01)";

            lstField.Add(Type);

            QiPacketField Reserved = new QiPacketField();
            Reserved.FieldName = "Reserved";
            Reserved.FieldDisplayString = "Reserved(B0-b7:2)";
            Reserved.FieldType = fieldType.ReadOnly;
            Reserved.DefaultValue = "0";
            Reserved.Units = "hex";
            Reserved.MinValue = "0";
            // Six reserved bits (b7:2), so the range is 0 to 2^6 - 1 = 63.
            Reserved.MaxValue = "63";
            Reserved.Multipliers = "";
            Reserved.ComboBoxEntries = new List<string>();
            Reserved.FieldEnumName = QiFieldEnums.FieldEnum.CommonReservedEnum;
            Reserved.ElementId = 0;
            Reserved.SelectedValue = "0";
            Reserved.PacketName = "FOD Status (0x22)";
            Reserved.FieldLength = 2;
            Reserved.SelectedComboBox = string.Empty;
            lstField.Add(Reserved);

            QiPacketField FODSupportData = new QiPacketField();
            FODSupportData.FieldName = "FOD Suppor Data";
            FODSupportData.FieldDisplayString = "FOD Suppor Data(B1-b7:0)";
            FODSupportData.FieldType = fieldType.ReadOnly;
            // The default always comes from updateCoilQFactor, even when the resonance-frequency
            // type is selected, so that method runs once or twice per call.
            FODSupportData.DefaultValue = updateCoilQFactor();
            FODSupportData.Units = "";
            FODSupportData.MinValue = "0";
            FODSupportData.MaxValue = "255";
            FODSupportData.Multipliers = "";
            FODSupportData.ComboBoxEntries = new List<string>();
            FODSupportData.FieldEnumName = QiFieldEnums.FieldEnum.FODSupportData;
            FODSupportData.ElementId = 0;
            // The selected value follows the type: updateCoilQFactor for "0",
            // updateCoilResonenseFreq for "1", and none for any other index.
            if (selectedCombInd == "0")
                FODSupportData.SelectedValue = updateCoilQFactor();
            else if (selectedCombInd == "1")
                FODSupportData.SelectedValue = updateCoilResonenseFreq();

            FODSupportData.PacketName = "FOD Status (0x22)";
            FODSupportData.FieldLength = 2;
            FODSupportData.SelectedComboBox = string.Empty;
            lstField.Add(FODSupportData);
            
            // Always three fields in the order Type, Reserved, FOD Support Data.
            return lstField;
        }

        /// <summary>
        /// Returns the three read-only fields of the 0x31 received-power packet for a calibration
        /// step; ComboBoxInd 1 or 2 picks the first or second calibration mode, and the current
        /// QIHelper.CustomVer picks the labels.
        /// </summary>
        public List<QiPacketField> Update24BitRpInCalibPhase(int ComboBoxInd)
        {
            List<QiPacketField> lstField = new List<QiPacketField>();
            QiPacketField Reserved = new QiPacketField();
            Reserved.FieldName = "Reserved";
            Reserved.FieldDisplayString = "Reserved(B0-b7:3)";
            Reserved.FieldType = fieldType.ReadOnly;
            Reserved.DefaultValue = "0";
            Reserved.Units = "hex";
            Reserved.MinValue = "0";
            Reserved.MaxValue = "31";
            Reserved.Multipliers = "";
            Reserved.ComboBoxEntries = new List<string>();
            Reserved.FieldEnumName = QiFieldEnums.FieldEnum.CommonReservedEnum;
            Reserved.ElementId = 0;
            Reserved.SelectedValue = "0";
            // White mode uses the "24-bit Received Power Packet" name; every other CustomVer value
            // uses "Received Power-(0x31)". The same test repeats for each field, so all three
            // carry one name.
            if (QIHelper.CustomVer == CustomModeVersion.White)
                Reserved.PacketName = "24-bit Received Power Packet (0x31)";
            else
                Reserved.PacketName = "Received Power-(0x31)";
            Reserved.FieldLength = 2;
            Reserved.SelectedComboBox = string.Empty;
            lstField.Add(Reserved);

            #region Mode
            QiPacketField Mode = new QiPacketField();
            Mode.FieldName = "Mode";
            Mode.FieldDisplayString = "Mode(B0-b2:0)";
            Mode.FieldType = fieldType.ReadOnly;
            Mode.DefaultValue = "";
            Mode.Units = "";
            Mode.MinValue = "";
            Mode.MaxValue = "";
            Mode.Multipliers = "";
            // Mode entries are defined only for White and Yellow; for any other version
            // ComboBoxEntries is not assigned here, although the packet name and selection still
            // use the non-White branch.
            if (QIHelper.CustomVer == CustomModeVersion.White)
            {
                Mode.ComboBoxEntries = new List<String> { "Normal value, Response Requested(0x00)",
                                                     "Light Load Calibration value, Response Requested(0x01)",
                                                     "Connected Load Calibration value, Response Requested(0x02)",
                                                     "Reserved(0x03)","Normal value, No Response expected(0x04)"
                                                    };
            }
            else if (QIHelper.CustomVer == CustomModeVersion.Yellow)
            {
                Mode.ComboBoxEntries = new List<String> { "Normal value(0x00)",
                                                     "First calibration data point(0x01)",
                                                     "Additional calibration data point(0x02)",
                                                     "Reserved(0x03)","Normal value but suppress the Response Pattern(0x04)"
                                                    };
            }

            Mode.FieldEnumName = QiFieldEnums.FieldEnum.Rev1_0_24BitMode;
            Mode.ElementId = 0;
            Mode.SelectedValue = "";
            if (QIHelper.CustomVer == CustomModeVersion.White)
                Mode.PacketName = "24-bit Received Power Packet (0x31)";
            else
                Mode.PacketName = "Received Power-(0x31)";
            Mode.FieldLength = 2;
            // In both label sets, position 1 and 2 are the calibration entries, so ComboBoxInd
            // maps directly onto the entry index; any other value, including 0, leaves the
            // selection unassigned.
            if (QIHelper.CustomVer == CustomModeVersion.White)
            {
                if (ComboBoxInd == 1)
                {
                    Mode.SelectedComboBox = "Light Load Calibration value, Response Requested(0x01)";
                    Mode.SelectedComboBoxEntryIndex = "1";
                }
                else if (ComboBoxInd == 2)
                {
                    Mode.SelectedComboBox = "Connected Load Calibration value, Response Requested(0x02)";
                    Mode.SelectedComboBoxEntryIndex = "2";
                }
            }
            else
            {
                // Non-White versions pick the Yellow labels by the same 1 and 2 indexes, even when
                // ComboBoxEntries holds no list.
                if (ComboBoxInd == 1)
                {
                    Mode.SelectedComboBox = "First calibration data point(0x01)";
                    Mode.SelectedComboBoxEntryIndex = "1";
                }
                else if (ComboBoxInd == 2)
                {
                    Mode.SelectedComboBox = "Additional calibration data point(0x02)";
                    Mode.SelectedComboBoxEntryIndex = "2";
                }

            }
            lstField.Add(Mode);
            #endregion 

            #region Received Power Packet
            QiPacketField ReceivedPowerPacket = new QiPacketField();
            // Name and label switch with the version while the byte span stays B1-B2 in both
            // cases.
            if (QIHelper.CustomVer == CustomModeVersion.White)
            {
                ReceivedPowerPacket.FieldName = "Received Power Packet";
                ReceivedPowerPacket.FieldDisplayString = "Received Power Packet(B1-B2)";
            }
            else
            {
                ReceivedPowerPacket.FieldName = "Estimated Received Power Value";
                ReceivedPowerPacket.FieldDisplayString = "Estimated Received Power Value(B1-B2)";
            }
            ReceivedPowerPacket.FieldType = fieldType.ReadOnly;
            ReceivedPowerPacket.DefaultValue = "0";
            ReceivedPowerPacket.Units = "hex";
            ReceivedPowerPacket.MinValue = "0";
            // Two full bytes, so 0 to 65535 is 2^16 - 1.
            ReceivedPowerPacket.MaxValue = "65535";
            ReceivedPowerPacket.Multipliers = "";
            ReceivedPowerPacket.ComboBoxEntries = new List<string>();
            // The field enum also follows the version, so code that reads this field by
            // FieldEnumName must look for Mode0ReceivedPowerValue in White mode and
            // EstimatedReceivedPowerValue otherwise.
            if (QIHelper.CustomVer == CustomModeVersion.White)
                ReceivedPowerPacket.FieldEnumName = QiFieldEnums.FieldEnum.Mode0ReceivedPowerValue;
            else
                ReceivedPowerPacket.FieldEnumName = QiFieldEnums.FieldEnum.EstimatedReceivedPowerValue;
            
            ReceivedPowerPacket.ElementId = 0;
            ReceivedPowerPacket.SelectedValue = "0";
            if (QIHelper.CustomVer == CustomModeVersion.White)
                ReceivedPowerPacket.PacketName = "24-bit Received Power Packet (0x31)";
            else
                ReceivedPowerPacket.PacketName = "Received Power-(0x31)";
            ReceivedPowerPacket.FieldLength = 2;
            ReceivedPowerPacket.SelectedComboBox = "";
            lstField.Add(ReceivedPowerPacket);
            #endregion
          
            // Always three fields in the order Reserved, Mode, received-power value.
            return lstField;
        }

        /// <summary>
        /// Maps a coil type to its guaranteed-power string for the Specific Request payload; coil
        /// types not listed return an empty string.
        /// </summary>
        public String Get_SRQ_GPValue(CoilType enCoiltyp)
        {
            String strGpValue = "";
            // STP122312EZ002_VER1_1 is not in this group, so it returns "" here although
            // Get_SRQ_MPValue returns "30" for it.
            if ((enCoiltyp == CoilType.STP122312EZ002) || (enCoiltyp == CoilType.WALTON_RXCOIL_22615) || (enCoiltyp == CoilType.WALTON_RXCOIL_2060QI) || (enCoiltyp == CoilType.EXPRESS_112028))
                strGpValue = "30";
            else if (enCoiltyp == CoilType.QCOIL)
                strGpValue = "24";
            else if (enCoiltyp == CoilType.SM240702H || enCoiltyp == CoilType.SM240703H)
                strGpValue = "10";
            else if (enCoiltyp == CoilType.AC_PISTON)
                strGpValue = "16"; //HardCoded since GP and MP same for Pisotn Coil
            // The result is text, so callers that parse it must handle the empty string returned
            // for unlisted coils.
            return strGpValue;
        }

        /// <summary>
        /// Same coil-to-string mapping as Get_SRQ_GPValue, with STP122312EZ002_VER1_1 added to the
        /// "30" group; unlisted coils return an empty string.
        /// </summary>
        public String Get_SRQ_MPValue(CoilType enCoiltyp)
        {
            String strMpValue = "";
            // An else-if chain, so the first matching group decides the value; each coil type
            // appears in only one group.
            if ((enCoiltyp == CoilType.STP122312EZ002) || (enCoiltyp == CoilType.WALTON_RXCOIL_22615) || (enCoiltyp == CoilType.WALTON_RXCOIL_2060QI) || (enCoiltyp == CoilType.STP122312EZ002_VER1_1) || (enCoiltyp == CoilType.EXPRESS_112028))
                strMpValue = "30";
            else if (enCoiltyp == CoilType.SM240702H || enCoiltyp == CoilType.SM240703H)
                strMpValue = "10";
            else if (enCoiltyp == CoilType.QCOIL)
                strMpValue = "24";
            else if (enCoiltyp == CoilType.AC_PISTON)
                strMpValue = "16"; //HardCoded since GP and MP same for Pisotn Coil
            return strMpValue;
        }

        /// <summary>
        /// Supplies per-coil light-load and full-load default strings through out parameters;
        /// unlisted coils, such as STP122312EZ002_VER1_1, get "0" for both.
        /// </summary>
        public void GetDefault_Light_Full_LoadValues(CoilType enCoil, out String LightLoad, out String FullLoad)
        {
            // Both outputs are assigned before any test, which satisfies the out-parameter rule
            // and gives the fallback for coils not listed below.
            LightLoad = "0";
            FullLoad = "0";

            // Separate if statements rather than else-if; since each test checks equality with one
            // coil value, at most one block runs and overwrites the "0" defaults.
            if (enCoil == CoilType.AC_PISTON)
            {
                LightLoad = "84";
                FullLoad = "4.2";
            }
            if (enCoil == CoilType.STP122312EZ002)
            {
                LightLoad = "96";
                FullLoad = "9.6";
            }
            if (enCoil == CoilType.QCOIL)
            {
                LightLoad = "120";
                FullLoad = "12";
            }
            if (enCoil == CoilType.SM240702H)
            {
                LightLoad = "32";
                FullLoad = "8.7";
            }
            if (enCoil == CoilType.WALTON_RXCOIL_22615)
            {
                LightLoad = "100";
                FullLoad = "9.6";
            }
            if (enCoil == CoilType.EXPRESS_112028)
            {
                LightLoad = "100";
                FullLoad = "5.4";
            }
            if (enCoil == CoilType.WALTON_RXCOIL_2060QI)
            {
                LightLoad = "96";
                FullLoad = "9.6";
            }
            // FullLoad strings may hold decimals, such as "4.2" and "9.6", while LightLoad values
            // here are whole numbers, so callers should parse both as decimal values rather than
            // integers.
            if (enCoil == CoilType.SM240703H)
            {
                LightLoad = "100";
                FullLoad = "5";
            }
        }
    }
}
