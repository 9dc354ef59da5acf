/*
 * Builds a one-field description of the End Power Transfer code payload, and fixed Qi packet lists
 * for the ping, negotiation and power-transfer phases. Each sequence builder picks its packets by
 * an exact match on a frequency string: "128", "360" or anything else. Each builder creates fresh
 * QiPacket objects, sets Phase_Type, packetInd and payload, and returns them in list order, so the
 * builders share no state. The EPT field and the coefficient lookup read global state at call
 * time: the decoded app mode from DecodeHelper, and the host's coefficients_TPR25W dictionary. The
 * private helpers log exceptions to the host debug logger and return 0 or false instead of
 * rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel.Models;
using AppFrameWork;
using System.Windows.Forms;
using LordeLix;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {
        /// <summary>
        /// Returns a list holding exactly one field descriptor, with the combo entry for EptType
        /// preselected. Matching is exact and case-sensitive, so "0x0a", "0x11" or "1" hit no case.
        /// Those leave SelectedComboBox and SelectedComboBoxEntryIndex at whatever the two earlier
        /// assignments and the QiPacketField constructor gave them.
        /// </summary>
        public List<QiPacketField> UpdatePayloadData_EPT(string EptType = "0x00")
        {
            List<QiPacketField> payloadDataGrid = new List<QiPacketField>();
            QiPacketField PayloadData = new QiPacketField();
            PayloadData.FieldName = "End Power Transfer Code";
            PayloadData.FieldDisplayString = "End Power Transfer Code (B0-b7:0)";
            PayloadData.FieldType = QIFieldType.Both;
            PayloadData.DefaultValue = "";
            PayloadData.Units = "";
            PayloadData.MinValue = "";
            PayloadData.MaxValue = "";
            PayloadData.Multipliers = "";
            // Each case below stores the entry position as a decimal string equal to the code. For
            // example, "0x0A" gives "10", which is where "Aborted Negotiation(0x0A)" sits in this
            // list. Inserting or reordering entries here breaks that pairing for every later case.
            PayloadData.ComboBoxEntries = new List<string>()
               {
                   "Unknown(0x00)","Charge Complete(0x01)","Internal Fault(0x02)","Over Temperature(0x03)",
                   "Over Voltage(0x04)","Over Current(0x05)","Battery Failure(0x06)","Reserved(0x07)","No Response(0x08)",
                   "Reserved(0x09)","Aborted Negotiation(0x0A)","Restart Power Transfer(0x0B)","Re-ping(0x0C)","RFID/NFC(0x0D)",
                   "Ptxnfc(0x0E)","PTx Initiated EPT for ΔPloss recalibration(0x0F)","Power mode change(0x10)"
               };
            PayloadData.FieldEnumName = (int)QIEnumName.EndPowerTransferContributor;
            PayloadData.ElementId = 0;
            PayloadData.SelectedValue = "";
            PayloadData.PacketName = "End Power Transfer (0x02)";
            PayloadData.FieldLength = 0;
            switch (EptType)
            {
                case "0x00":
                    PayloadData.SelectedComboBox = "Unknown(0x00)";
                    PayloadData.SelectedComboBoxEntryIndex = "0";
                    break;
                case "0x01":
                    PayloadData.SelectedComboBox = "Charge Complete(0x01)";
                    PayloadData.SelectedComboBoxEntryIndex = "1";
                    break;
                case "0x02":
                    PayloadData.SelectedComboBox = "Internal Fault(0x02)";
                    PayloadData.SelectedComboBoxEntryIndex = "2";
                    break;
                case "0x03":
                    PayloadData.SelectedComboBox = "Over Temperature(0x03)";
                    PayloadData.SelectedComboBoxEntryIndex = "3";
                    break;
                case "0x04":
                    PayloadData.SelectedComboBox = "Over Voltage(0x04)";
                    PayloadData.SelectedComboBoxEntryIndex = "4";
                    break;
                case "0x05":
                    PayloadData.SelectedComboBox = "Over Current(0x05)";
                    PayloadData.SelectedComboBoxEntryIndex = "5";
                    break;
                case "0x06":
                    PayloadData.SelectedComboBox = "Battery Failure(0x06)";
                    PayloadData.SelectedComboBoxEntryIndex = "6";
                    break;
                case "0x07":
                    PayloadData.SelectedComboBox = "Reserved(0x07)";
                    PayloadData.SelectedComboBoxEntryIndex = "7";
                    break;
                case "0x08":
                    PayloadData.SelectedComboBox = "No Response(0x08)";
                    PayloadData.SelectedComboBoxEntryIndex = "8";
                    break;
                case "0x09":
                    PayloadData.SelectedComboBox = "Reserved(0x09)";
                    PayloadData.SelectedComboBoxEntryIndex = "9";
                    break;
                case "0x0A":
                    PayloadData.SelectedComboBox = "Aborted Negotiation(0x0A)";
                    PayloadData.SelectedComboBoxEntryIndex = "10";
                    break;
                case "0x0B":
                    PayloadData.SelectedComboBox = "Restart Power Transfer(0x0B)";
                    PayloadData.SelectedComboBoxEntryIndex = "11";
                    break;
                case "0x0C":
                    PayloadData.SelectedComboBox = "Re-ping(0x0C)";
                    PayloadData.SelectedComboBoxEntryIndex = "12";
                    break;
                case "0x0D":
                    PayloadData.SelectedComboBox = "RFID/NFC(0x0D)";
                    PayloadData.SelectedComboBoxEntryIndex = "13";
                    break;
                case "0x0E":
                    PayloadData.SelectedComboBox = "Ptxnfc(0x0E)";
                    PayloadData.SelectedComboBoxEntryIndex = "14";
                    break;
                case "0x0F":
                    // For codes 0x0F and 0x10, the shown text depends on the decoded app mode,
                    // read from the static DecodeHelper at the moment of the call. Only QI_PC_BC
                    // and QI_EXT get the full label; other modes get the plain text "Reserved".
                    // The index stays 15 either way.
                    if (AppFrameWork.DecodeHelper.DecodedAppmode == QIAppMode.QI_PC_BC || AppFrameWork.DecodeHelper.DecodedAppmode == QIAppMode.QI_EXT)
                    {
                        PayloadData.SelectedComboBox = "PTx Initiated EPT for ΔPloss recalibration(0x0F)";
                        PayloadData.SelectedComboBoxEntryIndex = "15";
                    }
                    else
                    {
                        PayloadData.SelectedComboBox = "Reserved";
                        PayloadData.SelectedComboBoxEntryIndex = "15";
                    }
                    break;
                case "0x10":
                    // Same app-mode check as for 0x0F. The index stays "16" whichever branch runs,
                    // so only the selected text changes.
                    if (AppFrameWork.DecodeHelper.DecodedAppmode == QIAppMode.QI_PC_BC || AppFrameWork.DecodeHelper.DecodedAppmode == QIAppMode.QI_EXT)
                    { 
                         PayloadData.SelectedComboBox = "Power mode change(0x10)";
                         PayloadData.SelectedComboBoxEntryIndex = "16";
                    }
                    else
                    {
                        PayloadData.SelectedComboBox = "Reserved";
                        PayloadData.SelectedComboBoxEntryIndex = "16";
                    }
                    break;
            }
            payloadDataGrid.Add(PayloadData);
            return payloadDataGrid;
        }

        /// <summary>
        /// Ping-phase packets, in order. With "360" the list has five packets: ack, ID, XID with
        /// last byte 20, the MPP ack, and EXT with packetInd 4 and last byte 0x00. Any other string
        /// except "128", including null, gives four packets: ack, ID, XID with last byte 0x11, and
        /// EXT. The coil argument does not change the result.
        /// </summary>
        public List<QiPacket> GetMppIdSequence(CoilType coil, string Freq)
        {
            List<QiPacket> _Packets = new List<QiPacket>();
            // "128" yields an empty list, so the caller receives no ping-phase packets at all for
            // that frequency.
            if (Freq == "128") return _Packets;
            QiPacket packAck_DID = new QiPacket(40, 0x00, 0x01, 0x01);
            packAck_DID.Phase_Type = Phase_Type.Ping_Phase;
            _Packets.Add(packAck_DID);

            QiPacket packID = new QiPacket(15, 0x00, 0x71, 0x01);
            packID.Phase_Type = Phase_Type.Ping_Phase;
            packID.packetInd = 0;

            // Fixed seven-byte payload, identical for every frequency that reaches this point.
            packID.payload = new List<byte>() { 0x20, 0x00, 0x5A, 0x8C, 0x1C, 0xD8, 0x6F };

            _Packets.Add(packID);

            QiPacket packXID = new QiPacket(15, 0x00, 0x81, 0x01);
            packXID.Phase_Type = Phase_Type.Ping_Phase;
            packXID.packetInd = 0;

            packXID.payload = new List<byte>() { 0xFE, 0x00, 0x00, 0x00, 0x64, 0x64, 0x64, 0x11 };

            if (Freq == "360")
            {
                // Overwrites index 7, the last of the eight payload bytes, changing 0x11 to
                // decimal 20 (0x14).
                packXID.payload[7] = 20;
            }

            _Packets.Add(packXID);

            QiPacket packMPPAck = new QiPacket(15, 0x00, 0x06, 0x01);
            packMPPAck.Phase_Type = Phase_Type.Ping_Phase;
            packMPPAck.packetInd = 0;

            packMPPAck.payload = new List<byte>() { 0x14 };
            // The packet is built for every frequency, but it enters the list only for "360".
            // There it sits between XID and EXT.
            if (Freq == "360") _Packets.Add(packMPPAck);


            QiPacket packEXT = new QiPacket(15, 0x00, 0x51, 0x01);
            packEXT.Phase_Type = Phase_Type.Ping_Phase;
            packEXT.packetInd = 0;

            packEXT.payload = new List<byte>() { 0x0A, 0x00, 0x01, 0x44, 0x50 };
            if (Freq == "360")
            {
                // The whole payload is replaced rather than edited. Compared with the default,
                // only the last byte differs (0x50 becomes 0x00), and packetInd moves from 0 to 4.
                packEXT.packetInd = 4;
                packEXT.payload = new List<byte>() { 0x0A, 0x00, 0x01, 0x44, 0x00 };
            }
          
            _Packets.Add(packEXT);


           
            return _Packets;

        }

        /// <summary>
        /// Negotiation-phase packets. Any frequency other than "360" gives four packets; "360"
        /// gives nine. Within each branch, packetInd counts up from 0 separately for each value of
        /// the third constructor argument, so a packet added with an existing third argument would
        /// take the next number.
        /// </summary>
        public List<QiPacket> GetMppNegSequence(CoilType coil, string Freq)
        {
            List<QiPacket> _Packets = new List<QiPacket>();

            // Null or "128" also land in this four-packet branch, because only the exact string
            // "360" selects the other one.
            if (Freq != "360")
            {
                QiPacket AckTypeOBJ = new QiPacket(15, 0x00, 0x28, 0x01);
                AckTypeOBJ.packetInd = 0;
                AckTypeOBJ.Phase_Type = Phase_Type.Negotiation_phase;

                AckTypeOBJ.payload = new List<byte>()
                {
                    0x00,0x00
                };
                _Packets.Add(AckTypeOBJ);

                // The three 0x20 packets that follow are numbered 0, 1 and 2 in list order.
                QiPacket packGC = new QiPacket(15, 0x00, 0x20, 0x01);
                packGC.packetInd = 0;
                packGC.Phase_Type = Phase_Type.Negotiation_phase;

                packGC.payload = new List<byte>()
                {
                    0xF0,0x01
                };
                _Packets.Add(packGC);


                QiPacket packPTMT = new QiPacket(15, 0x00, 0x20, 0x01);
                packPTMT.packetInd = 1;
                packPTMT.Phase_Type = Phase_Type.Negotiation_phase;

                packPTMT.payload = new List<byte>()
                {
                    0x5,0x0c
                };
                _Packets.Add(packPTMT);

                QiPacket packFCCDATA = new QiPacket(15, 0x00, 0x20, 0x01);
                packFCCDATA.packetInd = 2;
                packFCCDATA.Phase_Type = Phase_Type.Negotiation_phase;

                packFCCDATA.payload = new List<byte>()
                {
                    0x00,0x00
                };

                _Packets.Add(packFCCDATA);
            }
            else
            {
                #region BPP

                // Same leading packet as the other branch, with third argument 0x28 and payload
                // 0x00,0x00. It is followed by three more 0x28 packets numbered 1 to 3.
                QiPacket AckTypeOBJ = new QiPacket(15, 0x00, 0x28, 0x01);
                AckTypeOBJ.packetInd = 0;
                AckTypeOBJ.Phase_Type = Phase_Type.Negotiation_phase;

                AckTypeOBJ.payload = new List<byte>()
                {
                    0x00,0x00
                };
                _Packets.Add(AckTypeOBJ);

                // Eight-byte payload under third argument 0x84, with its own packetInd 0 because
                // no other 0x84 packet is in the list.
                QiPacket packGC = new QiPacket(15, 0x00, 0x84, 0x01);
                packGC.packetInd = 0;
                packGC.Phase_Type = Phase_Type.Negotiation_phase;

                packGC.payload = new List<byte>()
                {
                    0x00, 0x00, 0x00, 0xc0, 0x00, 0x4c, 0x00, 0x17
                };
                _Packets.Add(packGC);

                QiPacket packPt = new QiPacket(15, 0x00, 0x28, 0x01);
                packPt.packetInd = 1;
                packPt.Phase_Type = Phase_Type.Negotiation_phase;

                packPt.payload = new List<byte>()
                {
                    0x00,0x04
                };
                _Packets.Add(packPt);

                QiPacket packNeg = new QiPacket(15, 0x00, 0x28, 0x01);
                packNeg.packetInd = 2;
                packNeg.Phase_Type = Phase_Type.Negotiation_phase;

                packNeg.payload = new List<byte>()
                {
                    0x00,0x03
                };
                _Packets.Add(packNeg);


                QiPacket packPTNeg = new QiPacket(15, 0x00, 0x28, 0x01);
                packPTNeg.packetInd = 3;
                packPTNeg.Phase_Type = Phase_Type.Negotiation_phase;

                packPTNeg.payload = new List<byte>()
                {
                    0x00,0x07
                };

                _Packets.Add(packPTNeg);


                // Seven-byte payload under third argument 0x78, again numbered 0 as the only
                // packet of its kind.
                QiPacket packNewPt = new QiPacket(15, 0x00, 0x78, 0x01);
                packNewPt.packetInd = 0;
                packNewPt.Phase_Type = Phase_Type.Negotiation_phase;

                packNewPt.payload = new List<byte>()
                {
                    0x00, 0x00, 0x1A, 0x01, 0x98, 0x27, 0x10
                };
                _Packets.Add(packNewPt);

                QiPacket packPID = new QiPacket(15, 0x00, 0x29, 0x01);
                packPID.packetInd = 0;
                packPID.Phase_Type = Phase_Type.Negotiation_phase;

                packPID.payload = new List<byte>()
                {
                    0x00,0x00
                };


                // These three 0x20 packets close the list with packetInd 0, 1 and 2, following the
                // same per-argument numbering as the other branch.
                QiPacket packAlignCp = new QiPacket(15, 0x00, 0x20, 0x01);
                packAlignCp.packetInd = 0;
                packAlignCp.Phase_Type = Phase_Type.Negotiation_phase;

                packAlignCp.payload = new List<byte>()
                {
                    0x04,0x1e
                };
                _Packets.Add(packAlignCp);

                QiPacket packAlignNcp = new QiPacket(15, 0x00, 0x20, 0x01);
                packAlignNcp.packetInd = 1;
                packAlignNcp.Phase_Type = Phase_Type.Negotiation_phase;

                packAlignNcp.payload = new List<byte>()
                {
                    0xF3,0x96
                };
                _Packets.Add(packAlignNcp);

                QiPacket packAlignNcs = new QiPacket(15, 0x00, 0x20, 0x01);
                packAlignNcs.packetInd = 2;
                packAlignNcs.Phase_Type = Phase_Type.Negotiation_phase;

                packAlignNcs.payload = new List<byte>()
                {
                    0x00,0x02
                };
                _Packets.Add(packAlignNcs);

                #endregion
            }

            return _Packets;
        }
        /// <summary>
        /// Returns exactly one power-transfer packet. Frequencies other than "360" get third
        /// argument 0x02 with the single payload byte 12. "360" gets first argument 250 instead of
        /// 15, third argument 0x19 and payload 0x00.
        /// </summary>
        public List<QiPacket> GetMppPtSequence(CoilType coil, string Freq)
        {
            List<QiPacket> _Packets = new List<QiPacket>();
            if (Freq != "360")
            {
                
                QiPacket packPTu10Bpp = new QiPacket(15, 0x00, 0x02, 0x01);
                packPTu10Bpp.packetInd = 0;
                packPTu10Bpp.Phase_Type = Phase_Type.Power_transfer_Phase;

                packPTu10Bpp.payload = new List<byte>()
                                {
                                    12
                                };
                _Packets.Add(packPTu10Bpp);
            }
            else
            {
                QiPacket packPT = new QiPacket(250, 0x00, 0x19, 0x01);
                packPT.packetInd = 0;
                packPT.Phase_Type = Phase_Type.Power_transfer_Phase;

                packPT.payload = new List<byte>()
                {
                    0x00
                };

                _Packets.Add(packPT);

            }
            return _Packets;
        }
        /// <summary>
        /// Looks up a TPR25W coefficient in the host's shared dictionary. The value is read only
        /// when the dictionary holds exactly six entries; otherwise val stays null and the switch
        /// falls back to defaults. For example, a five-entry dictionary holding Mated_Q_g1 = 30
        /// still returns Default_Mated_Q_g1, not 30.
        /// </summary>
        private int GetDatafromDict(CoefficientData_TPR25W selectedVal)
        {
            int returnVal = 0;
            int? val = null;
            try
            {
                if (FWAppObj.FWHost.RTDataManager.coefficients_TPR25W.Count == 6)/*Make sure each time to Wipe out all coefficients before computing. This avoids unwanted value usage while connecting between different PRUs*/
                {
                   // A missing key leaves val null even when the count check passes, so that
                   // coefficient also gets its default.
                   if(FWAppObj.FWHost.RTDataManager.coefficients_TPR25W?.TryGetValue(selectedVal, out int value )==true)
                    {
                        val = value;
                    }
                }
                // Only four coefficients have named fallbacks. A null val for any of them resolves
                // to the matching Default_ member.
                switch (selectedVal)
                {
                    case CoefficientData_TPR25W.Mated_Q_g1:
                        returnVal = val ?? Default_Mated_Q_g1;
                        break;
                    case CoefficientData_TPR25W.Alpha_FM_ITX:
                        returnVal = val ?? Default_Alpha_FM_ITX;
                        break;
                    case CoefficientData_TPR25W.Alpha_FM_IRECT:
                        returnVal = val ?? Default_Alpha_FM_IRECT;
                        break;
                    case CoefficientData_TPR25W.Alpha_FM_VRECT:

                        returnVal = val ?? Default_Alpha_FM_VRECT;
                        break;
                    default:
                        // Coefficients without a named default return the stored value, or 0 when
                        // nothing was read.
                        returnVal = val.GetValueOrDefault();
                        break;
                }
            }
            catch (Exception exp)
            {
                // Any exception, including from reading the host objects, is logged with the
                // method name. The method then returns 0 rather than the coefficient's default, so
                // callers cannot tell a failure from a stored zero.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "HelperMethods_TPR :Method GetDatafromDict()" + exp?.ToString());

                return 0;
            }
            return returnVal;

        }

        #region private Helper Method

        /// <summary>
        /// Reads the coil type currently selected in the static QIHelper.SelectedcoilTypeinFW, not
        /// a parameter, and checks it against the fixed EppSupportedCoils set. Any exception is
        /// logged and reported as false, the same answer as an unsupported coil.
        /// </summary>
        private bool IsEPPCoilSupported()
        {
            try
            {
                return EppSupportedCoils.Contains(QIHelper.SelectedcoilTypeinFW);
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "HelperMethods_TPR :Method IsEPPCoilSupported()" + exp?.ToString());
                return false;
            }

        }


        #endregion
        /// <summary>
        /// This hash set is used when PRU supports EPP configurations. It holds the coils that support EPP.
        /// </summary>
        private static readonly HashSet<CoilType> EppSupportedCoils = new HashSet<CoilType>
        {
                CoilType.EPP_13_8_AF_270,
                CoilType.EPP_15_DF_360,
                CoilType.EPP_20_EF_360,
                CoilType.EPP_37_AF_470,
                CoilType.EPP_42,
                CoilType.Classic_Powermat_RX_Coil,
                CoilType.JAE_RX_Receiver,
                CoilType.EPP_MPP_BPP

        };
    }
}
