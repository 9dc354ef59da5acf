/*
 * Builds the editable field descriptors for two Qi packet payloads, FOD Status (0x22) and General
 * Request (0x07), from values the caller passes in as strings. Each public method creates a new
 * list, fills one QiPacketField per payload field in byte and bit order, and returns it. The
 * General Request field name depends on the shared QIHelper.CustomVer setting. A private helper
 * reads three coil parameters from the shared RTDataManager.
 */
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel.Models;
using System.ComponentModel;
using System.Windows.Forms;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {

        /// <summary>
        /// Each output is set to 0 first, so the caller gets zeros unless the coil parameter
        /// collection holds exactly three entries. Any other count, including an empty collection,
        /// skips the lookups.
        /// </summary>
        private static void GetPLAP_alpha_params(out int alphaFm, out int alphaFmDC, out int gCoilTx)
        {
            alphaFm = 0;
            alphaFmDC = 0;
            gCoilTx = 0;


            if (FWAppObj.FWHost.RTDataManager.MPLA_Coil_Params_tpr_PLAP.Count == 3)
            {
                FWAppObj.FWHost.RTDataManager.MPLA_Coil_Params_tpr_PLAP.TryGetValue(MsgDecodedEnum.MPLA_PLAP_alpha_FM, out alphaFm);
                FWAppObj.FWHost.RTDataManager.MPLA_Coil_Params_tpr_PLAP.TryGetValue(MsgDecodedEnum.MPLA_PLAP_alpha_FMDC, out alphaFmDC);
                FWAppObj.FWHost.RTDataManager.MPLA_Coil_Params_tpr_PLAP.TryGetValue(MsgDecodedEnum.MPLA_PLAP_G_coilTx, out gCoilTx);
            }

        }

        /// <summary>
        /// Function to update FOD status packet World version.
        /// </summary>
        public List<QiPacketField> UpdateFODStatusPayload(string Mode_SelectedComboBoxInd, string Reserved_SelectedValue, string Ref_Qual_Fac_Value)
        {
            // Fields are added in payload order (Mode in byte 0 bits 1:0, Reserved in byte 0 bits
            // 7:2, then the reference quality factor in byte 1), so list position follows the
            // packet layout.
            List<QiPacketField> packet = new List<QiPacketField>();

            #region First Data Entry

            QiPacketField qipacket_1 = new QiPacketField();
            qipacket_1.FieldName = "Mode";
            qipacket_1.FieldDisplayString = "Mode(B0-b1:0)";
            // This field uses type 2 together with ComboBoxEntries, while the numeric fields below
            // use type 4 with MinValue and MaxValue ranges.
            qipacket_1.FieldType = 2;
            qipacket_1.DefaultValue = "";
            qipacket_1.Units = "";
            qipacket_1.MinValue = "";
            qipacket_1.MaxValue = "";
            qipacket_1.Multipliers = "";
            qipacket_1.ComboBoxEntries = new List<string>() { "The Power Receiver is Powered off(0x00)", "Reserved(0x01)" };
            qipacket_1.FieldEnumName = MsgFieldEnum.FOD_Mode;
            qipacket_1.ElementId = 0;
            qipacket_1.SelectedValue = "";
            qipacket_1.PacketName = "FOD Status (0x22)";
            qipacket_1.FieldLength = 2;
            // The raw index string is stored as given. Only "0" and "1" also set the matching
            // combo text; any other input, such as "2" or "", leaves SelectedComboBox unset.
            qipacket_1.SelectedComboBoxEntryIndex = Mode_SelectedComboBoxInd;
            if (Mode_SelectedComboBoxInd == "0")
                qipacket_1.SelectedComboBox = "The Power Receiver is Powered off(0x00)";
            else if (Mode_SelectedComboBoxInd == "1")
                qipacket_1.SelectedComboBox = "Reserved(0x01)";
            packet.Add(qipacket_1);
            #endregion

            #region Second Data Entry

            QiPacketField qipacket_2 = new QiPacketField();
            qipacket_2.FieldName = "Reserved";
            qipacket_2.FieldDisplayString = "Reserved(B0-b7:2)";
            // Reserved is a numeric field whose range is carried as the strings "0" to "64". The
            // caller's value serves as both the default and the current selection.
            qipacket_2.FieldType = 4;
            qipacket_2.DefaultValue = Reserved_SelectedValue;
            qipacket_2.Units = "";
            qipacket_2.MinValue = "0";
            qipacket_2.MaxValue = "64";
            qipacket_2.Multipliers = "";
            qipacket_2.ComboBoxEntries = new List<string>();  
            qipacket_2.FieldEnumName = MsgFieldEnum.FOD_Reserved;
            qipacket_2.ElementId = 0;
            qipacket_2.SelectedValue = Reserved_SelectedValue;
            qipacket_2.PacketName = "FOD Status (0x22)";
            qipacket_2.FieldLength = 2;
            qipacket_2.SelectedComboBox = "";
            // Of the fields built in this file, only this one sets isReservedPkt to true.
            qipacket_2.isReservedPkt = true;
            packet.Add(qipacket_2);

            #endregion

            #region Third Data Entry

            QiPacketField qipacket_3 = new QiPacketField();
            qipacket_3.FieldName = "Reference Quality Factor Value";
            qipacket_3.FieldDisplayString = "Reference Quality Factor Value(B1-b7:0)";
            qipacket_3.FieldType = 4;
            // Here too the caller's string is both default and selected value. Nothing in this
            // method checks it against the 0 to 255 range; the range is only recorded on the
            // field.
            qipacket_3.DefaultValue = Ref_Qual_Fac_Value;
            qipacket_3.Units = "";
            qipacket_3.MinValue = "0";
            qipacket_3.MaxValue = "255";
            qipacket_3.Multipliers = "";
            qipacket_3.ComboBoxEntries = new List<string>();
            qipacket_3.FieldEnumName = MsgFieldEnum.FOD_ReferenceQualityFactorValue;
            qipacket_3.ElementId = 0;
            qipacket_3.SelectedValue = Ref_Qual_Fac_Value;
            qipacket_3.PacketName = "FOD Status (0x22)";
            qipacket_3.FieldLength = 2;
            qipacket_3.SelectedComboBox = "";
            packet.Add(qipacket_3);

            #endregion



            return packet;
        }

        /// <summary>
        /// Function to update General Request(0x07) packet World version.
        /// </summary>

        public List<QiPacketField> UpdateGenralRequestPayload(string Request_SelectedValue)
        {
            List<QiPacketField> packet = new List<QiPacketField>();

            #region Reserved Data

            QiPacketField qipacket = new QiPacketField();
            // The three custom modes AnyPowerReceiver_Anomalies, Anomalies_Ver_14 and PIFA get the
            // longer field name. The same test is repeated for the display string, so changing one
            // condition without the other would mismatch the name and its label.
            if (QIHelper.CustomVer == CustomModeVersion.AnyPowerReceiver_Anomalies || QIHelper.CustomVer == CustomModeVersion.Anomalies_Ver_14||QIHelper.CustomVer == CustomModeVersion.PIFA)
                qipacket.FieldName = "Requested Power Transmitter Data Packet";
            else
                qipacket.FieldName = "Request";

            if (QIHelper.CustomVer == CustomModeVersion.AnyPowerReceiver_Anomalies || QIHelper.CustomVer == CustomModeVersion.Anomalies_Ver_14||QIHelper.CustomVer == CustomModeVersion.PIFA)
                qipacket.FieldDisplayString = "Requested Power Transmitter Data Packet(B0-b7:0)";
            else
                qipacket.FieldDisplayString = "Request(B0-b7:0)";

            qipacket.FieldType = 4;
            qipacket.DefaultValue = Request_SelectedValue;
            // This field differs from the FOD fields in two ways: Units is "hex" and FieldLength
            // is 0 rather than 2. The value still passes through unchanged as both default and
            // selection.
            qipacket.Units = "hex";
            qipacket.MinValue = "0";
            qipacket.MaxValue = "255";
            qipacket.Multipliers = "";
            qipacket.ComboBoxEntries = new List<string>();
            qipacket.FieldEnumName = MsgFieldEnum.Request;
            qipacket.ElementId = 0;
            qipacket.SelectedValue = Request_SelectedValue;
            qipacket.PacketName = "General Request (0x07)";
            qipacket.FieldLength = 0;
            qipacket.SelectedComboBox = "";
            packet.Add(qipacket);

            #endregion


            // The returned list always holds exactly one field, whichever custom mode is active.
            return packet;
        }

    }


}
