/*
 * Builds the editable field descriptions for two packets, FOD Status (0x22) and General Request
 * (0x07). Each method creates a new list of QiPacketField objects, fills every label, range and
 * selection property from its string arguments, and returns the list. The methods keep no instance
 * state, so they can be called in any order. The FOD Status list holds Mode, Reserved and
 * Reference Quality Factor Value, in that order. The General Request list holds one field whose
 * label depends on QIHelper.CustomVer when the call is made.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using QiDataResultsModel.Models;

using LordeLix;
using static LordeLix.QIHelper;
using static ElteNor.QIHelper;
using AppFrameWork;

namespace QiDataModelTPR.Helpers
{ 
    public partial class HelperMethods_MPP_TPR
    {


        /// <summary>
        /// All three arguments arrive as strings. Reserved_SelectedValue and Ref_Qual_Fac_Value are
        /// stored without parsing or range checks.
        /// </summary>
        public List<QiPacketField> UpdateFODStatusPayload(string Mode_SelectedComboBoxInd, string Reserved_SelectedValue, string Ref_Qual_Fac_Value)
        {
            // A new list is made on each call, so the caller owns the result and changes to it
            // don't affect later calls.
            List<QiPacketField> QiPacketFields = new List<QiPacketField>();

            //////Packet Data ///////////////////////////////////////////
            QiPacketField qiPacketField_Mode = new QiPacketField();

            /////////////////
            // Mode /////////
            /////////////////
            qiPacketField_Mode.FieldName = "Mode";
            qiPacketField_Mode.FieldDisplayString = "Mode(B0-b1:0)";
            qiPacketField_Mode.FieldType = 2; // combobox
            qiPacketField_Mode.DefaultValue = "";
            qiPacketField_Mode.Units = "";
            qiPacketField_Mode.MinValue = "";
            qiPacketField_Mode.MaxValue = "";
            qiPacketField_Mode.Multipliers = "";
            // The order of these entries matches the index strings tested below: index "0" is the
            // first entry and index "1" is the second.
            qiPacketField_Mode.ComboBoxEntries = new List<string> { "The Power Receiver is Powered off(0x00)", "Reserved(0x01)" };
            qiPacketField_Mode.FieldEnumName = FieldEnum.Mode;
            qiPacketField_Mode.ElementId = 0;
            qiPacketField_Mode.SelectedValue = "";
            qiPacketField_Mode.PacketName = "FOD Status (0x22)";
            qiPacketField_Mode.FieldLength = 2;
            qiPacketField_Mode.SelectedComboBoxEntryIndex = Mode_SelectedComboBoxInd;

            // Only "0" and "1" are matched. Any other index, including null, skips both branches,
            // so SelectedComboBox is not assigned by this method. For example, "1" selects
            // "Reserved(0x01)", which must match the second ComboBoxEntries item exactly.
            if (Mode_SelectedComboBoxInd == "0")
            {
                qiPacketField_Mode.SelectedComboBox = "The Power Receiver is Powered off(0x00)";

            }
            else if (Mode_SelectedComboBoxInd == "1")
            {
                qiPacketField_Mode.SelectedComboBox = "Reserved(0x01)";
            }

            // The order of the Add calls sets the field order in the returned list: Mode first,
            // then Reserved, then the quality factor value.
            QiPacketFields.Add(qiPacketField_Mode);

            /////////////////
            //// Reserved ///
            /////////////////
            QiPacketField qiPacketField_Reserved = new QiPacketField();
            qiPacketField_Reserved.FieldName = "Reserved";
            qiPacketField_Reserved.FieldDisplayString = "Reserved(B0-b7:2)";
            qiPacketField_Reserved.FieldType = 4; // textbox
            // The same argument fills DefaultValue and SelectedValue, so the default shown for
            // this field always equals the value passed in.
            qiPacketField_Reserved.DefaultValue = Reserved_SelectedValue;
            qiPacketField_Reserved.Units = "";
            // The limits are kept as strings; this method never compares Reserved_SelectedValue
            // against them.
            qiPacketField_Reserved.MinValue = "0";
            qiPacketField_Reserved.MaxValue = "64";
            qiPacketField_Reserved.Multipliers = "";
            qiPacketField_Reserved.ComboBoxEntries = new List<string>();
            qiPacketField_Reserved.FieldEnumName = FieldEnum.Reserved;
            qiPacketField_Reserved.ElementId = 0;
            qiPacketField_Reserved.SelectedValue = Reserved_SelectedValue;
            qiPacketField_Reserved.PacketName = "FOD Status (0x22)";
            qiPacketField_Reserved.FieldLength = 2;
            qiPacketField_Reserved.SelectedComboBox = "";
            // Among the three FOD Status fields, only this one is marked with isReservedPkt.
            qiPacketField_Reserved.isReservedPkt = true;
            QiPacketFields.Add(qiPacketField_Reserved);



            /////////////////
            // Reference Quality Factor Value /////////
            /////////////////
            QiPacketField qiPacketField_Ref_Qual_Fac_Value = new QiPacketField();
            qiPacketField_Ref_Qual_Fac_Value.FieldName = "Reference Quality Factor Value";
            qiPacketField_Ref_Qual_Fac_Value.FieldDisplayString = "Reference Quality Factor Value(B1-b7:0)";
            qiPacketField_Ref_Qual_Fac_Value.FieldType = 4; // textbox
            // As with Reserved, the caller's value becomes both the default and the current
            // selection.
            qiPacketField_Ref_Qual_Fac_Value.DefaultValue = Ref_Qual_Fac_Value;
            qiPacketField_Ref_Qual_Fac_Value.Units = "";
            qiPacketField_Ref_Qual_Fac_Value.MinValue = "0";
            // "255" is the largest value one byte can hold, matching the B1 bit range in the
            // display string.
            qiPacketField_Ref_Qual_Fac_Value.MaxValue = "255";
            qiPacketField_Ref_Qual_Fac_Value.Multipliers = "";
            qiPacketField_Ref_Qual_Fac_Value.ComboBoxEntries = new List<string>();
            qiPacketField_Ref_Qual_Fac_Value.FieldEnumName = FieldEnum.Reference_Quality_FacVal;
            qiPacketField_Ref_Qual_Fac_Value.ElementId = 0;
            qiPacketField_Ref_Qual_Fac_Value.SelectedValue = Ref_Qual_Fac_Value;
            qiPacketField_Ref_Qual_Fac_Value.PacketName = "FOD Status (0x22)";
            qiPacketField_Ref_Qual_Fac_Value.FieldLength = 2;
            qiPacketField_Ref_Qual_Fac_Value.SelectedComboBox = "";
            QiPacketFields.Add(qiPacketField_Ref_Qual_Fac_Value);


            return QiPacketFields;
        }

        /// <summary>
        /// Returns a one-element list that holds only the Request field.
        /// </summary>
        public List<QiPacketField> UpdateGenralRequestPayload(string Request_SelectedValue)
        {
            List<QiPacketField> QiPacketFields = new List<QiPacketField>();

            //////Packet Data ///////////////////////////////////////////
            QiPacketField qiPacketField_Req = new QiPacketField();

            /////////////////
            // Request /////////
            /////////////////
            if (QIHelper.CustomVer == CustomModeVersion.TPR)
            {
                qiPacketField_Req.FieldName = "Requested Power Transmitter Data Packet";
            }
            else
            {
                qiPacketField_Req.FieldName = "Request";  // - tpr change 

            }
            if (QIHelper.CustomVer == CustomModeVersion.TPR)
            {
                qiPacketField_Req.FieldDisplayString = "Requested Power Transmitter Data Packet(B0-b7:0)";
            }
            else
            {

                qiPacketField_Req.FieldDisplayString = "Request(B0-b7:0)";// - tpr change 
            }
            qiPacketField_Req.FieldType = 4; // textbox
            qiPacketField_Req.DefaultValue = Request_SelectedValue;
            // Among the fields built in this document, this is the only one whose Units is "hex";
            // the Min and Max limits are still the strings "0" and "255".
            qiPacketField_Req.Units = "hex";
            qiPacketField_Req.MinValue = "0";
            qiPacketField_Req.MaxValue = "255";
            qiPacketField_Req.Multipliers = "";
            qiPacketField_Req.ComboBoxEntries = new List<string>();
            qiPacketField_Req.FieldEnumName = FieldEnum.Request;
            qiPacketField_Req.ElementId = 0;
            // Request_SelectedValue fills both DefaultValue and SelectedValue, the same pattern as
            // the FOD Status fields.
            qiPacketField_Req.SelectedValue = Request_SelectedValue;
            qiPacketField_Req.PacketName = "General Request (0x07)";
            qiPacketField_Req.FieldLength = 0;
            qiPacketField_Req.SelectedComboBox = "";
            QiPacketFields.Add(qiPacketField_Req);

            return QiPacketFields;
        }
    }


}
