/*
 * Adjusts packet timing and computes per-packet metadata for Qi protocol packet lists and phase
 * models. Filter_PT_Pkts_List walks a packet list that is divided by Control_Error packets. It
 * uses GetPktduration for each packet's nominal length and subtracts the time taken by the packets
 * between two Control_Error packets from the closing one's Time, with a separate pass for the
 * packets before the first Control_Error. The payload helpers turn hex strings from field lists
 * into byte arrays. UpdateRepMsgIndex derives each phase packet's message type from its
 * PacketStrength text and numbers repeats of the same type, and the checksum methods XOR the type
 * or header byte with every payload byte.
 */
using AppFrameWork;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {
        /// <summary>
        /// Works in place on PT_list and returns the same list object. For each run of
        /// non-Control_Error packets enclosed by two Control_Error packets, the closing
        /// Control_Error's Time loses a fixed 52.25 plus the nominal durations and the Time gaps of
        /// the enclosed packets.
        /// </summary>
        public List<QiPacket> Filter_PT_Pkts_List(List<QiPacket> PT_list)
        {
            List<QiPacket> RecvPktsOnly;
            // Windows between Control_Error packets are only searched for when the list has at
            // least two packets and at least one of them is not a Control_Error.
            if (PT_list.Count > 1)
            {
                RecvPktsOnly = PT_list.FindAll(x => (x.Header != (byte)MsgType.Control_Error));
                if (RecvPktsOnly.Count > 0)
                {
                    // startindex is where the next search for an opening Control_Error begins; it
                    // moves to the closing packet of each window, so that packet also opens the
                    // next window.
                    int startindex = 0;
                    // The foreach only bounds the number of windows processed by the list length;
                    // node itself is not read.
                    foreach (QiPacket node in PT_list)
                    {
                        int StartOfList = PT_list.FindIndex(startindex, (x => x.Header == (byte)MsgType.Control_Error));
                        if (StartOfList < PT_list.Count)
                        {
                            int EndofList = PT_list.FindIndex(StartOfList + 1, (x => x.Header == (byte)MsgType.Control_Error));
                            // A result of -1 means no closing Control_Error remains after the
                            // opening one, so the scan ends.
                            if (EndofList > 0)
                            {
                                int Count = EndofList - StartOfList;
                                // A difference of 1 means two adjacent Control_Error packets with
                                // nothing between them, and the search moves on to the second one.
                                if (Count > 1)
                                {
                                    if (EndofList < PT_list.Count)
                                    {
                                        // The range holds both bounding Control_Error packets plus
                                        // the packets between them, so the loop below runs from
                                        // index 1 to Count - 2 to visit only the enclosed packets.
                                        List<QiPacket> PktList = PT_list.GetRange(StartOfList, Count + 1);
                                        if (PktList.Count > 0)
                                        {
                                            // Accumulated span for this window. Example: [CE, SS,
                                            // RP8 with Time 20 and PreambleCount 4, CE] gives
                                            // 52.25 + duration(SS) + (20 - 4 * 0.5) +
                                            // duration(RP8), which is 70.25 plus both durations.
                                            // If subtracting this would leave the closing packet's
                                            // Time at zero or less, its Time is set to 6 instead.
                                            double portion = 52.25;

                                            // Calculate PT period
                                            for (int i = 1; i < PktList.Count - 1; i++)
                                            {
                                                if (i > 1) //skip the first preamble since part of the configuration phase unless it IPT
                                                    portion += PktList[i].Time - (PktList[i].PreambleCount * 0.5);

                                                // Every enclosed packet adds its nominal length, and
                                                // GetPktduration returns 0 for types it does not
                                                // list.
                                                portion += GetPktduration((MsgType)PktList[i].Header);
                                            }

                                            // Check for incorrect time of the closing packet
                                            if ((PktList.Last().Time - portion) > 0)
                                                PktList.Last().Time = PktList.Last().Time - portion;
                                            else
                                                PktList.Last().Time = 6;
                                        }
                                        // startindex only moves when a window was found, so the
                                        // next pass starts at this window's closing Control_Error.
                                        startindex = EndofList;
                                    }
                                }
                                else
                                    startindex = EndofList;
                            }
                            else
                                break;
                        }
                    }
                }
            }
            // Calculate PT period for IPT
            if (PT_list.First().Header != (byte)MsgType.Control_Error)
            {
                // Packets before the first Control_Error get the same treatment, except that the
                // first of them contributes only its duration and not its Time.
                double portionIPT = 52.25;
                // If the list holds no Control_Error, this is -1, the loop is skipped and node
                // below is null, so nothing changes.
                int IPT_endofList = PT_list.FindIndex(0, (x => x.Header == (byte)MsgType.Control_Error));
                for (int i = 0; i < IPT_endofList; i++)
                {
                    if (i > 0)
                        portionIPT += PT_list[i].Time - (PT_list[i].PreambleCount * 0.5);
                    portionIPT += GetPktduration((MsgType)PT_list[i].Header);
                }
                // Find returns the first Control_Error, the same packet found at IPT_endofList;
                // its Time is reduced without the lower bound of 6 used in the loop above.
                QiPacket node = PT_list.Find(x => x.Header == (byte)MsgType.Control_Error);
                if (node != null)
                    node.Time = node.Time - portionIPT;
            }

            return PT_list;
        }
        /// <summary>
        /// Maps a message type to its packet length from a new QIProtocolTimeParams instance
        /// created on each call. Types not listed here, including the Prop_E4 to Prop_E8 types
        /// handled by GetReservedPayload, return 0.
        /// </summary>
        public double GetPktduration(AppFrameWork.MsgType imsg)
        {
            double duration = 0;
            QIProtocolTimeParams QIParams = new QIProtocolTimeParams();
            // Calculate for SS
            if (imsg == MsgType.Signal_Strength)
                duration += QIParams.SS_Pkt_length;
            // Calculate for EPT
            else if (imsg == MsgType.EndPower)
                duration += QIParams.EPT_Pkt_length;
            // Calculate for RP8
            else if (imsg == MsgType.ReceivedPower8)
                duration += QIParams.RP8_Pkt_length;
            // Calculate for CHS
            else if (imsg == MsgType.Charge_Status)
                duration += QIParams.CHS_Pkt_length;
            // Calculate for GRQ
            else if (imsg == MsgType.General_Request)
                duration += QIParams.GRQ_Pkt_length;
            // Calculate for NEGO
            else if (imsg == MsgType.Nego1)
                duration += QIParams.NEGO_Pkt_length;
            // Calculate for SRQ
            else if (imsg == MsgType.Specific_Request)
                duration += QIParams.SRQ_Pkt_length;
            // Calculate for FOD
            else if (imsg == MsgType.FOD_Status)
                duration += QIParams.FOD_Pkt_length;
            // Calculate for RP24
            else if (imsg == MsgType.ReceivedPower24)
                duration += QIParams.RP24_Pkt_length;
            // Calculate for WPID_MSB
            else if (imsg == MsgType.WPID_MSB)
                duration += QIParams.WPID_MSB_Pkt_length;
            // Calculate for WPID_LSB
            else if (imsg == MsgType.WPID_LSB)
                duration += QIParams.WPID_LSB_Pkt_length;
            // Calculate for XID
            else if (imsg == MsgType.Extended_Identification)
                duration += QIParams.XID_Pkt_length;
            // Calculate for ID
            else if (imsg == MsgType.Identification)
                duration += QIParams.ID_Pkt_length;
            // Calculate for CFG
            else if (imsg == MsgType.Configuration)
                duration += QIParams.CFG_Pkt_length;
            // Calculate for PCH
            else if (imsg == MsgType.PowerControlHold)
                duration += QIParams.PCH_Pkt_length;
            // Calculate for CE
            else if (imsg == MsgType.Control_Error)
                duration += QIParams.CE_Pkt_length;
            // Calculate for Prop_18
            else if (imsg == MsgType.Prop_18)
                duration += QIParams.Prop_18_Pkt_length;
            // Calculate for Prop_19
            else if (imsg == MsgType.Prop_19)
                duration += QIParams.Prop_19_Pkt_length;
            // Calculate for Prop_28
            else if (imsg == MsgType.Prop_28)
                duration += QIParams.Prop_28_Pkt_length;
            // Calculate for Prop_29
            else if (imsg == MsgType.Prop_29)
                duration += QIParams.Prop_29_Pkt_length;
            // Calculate for Prop_38
            else if (imsg == MsgType.Prop_38)
                duration += QIParams.Prop_38_Pkt_length;
            // Calculate for Prop_48
            else if (imsg == MsgType.Prop_48)
                duration += QIParams.Prop_48_Pkt_length;
            // Calculate for Prop_58
            else if (imsg == MsgType.Prop_58)
                duration += QIParams.Prop_58_Pkt_length;
            // Calculate for Prop_68
            else if (imsg == MsgType.Prop_68)
                duration += QIParams.Prop_68_Pkt_length;
            // Calculate for Prop_78
            else if (imsg == MsgType.Prop_78)
                duration += QIParams.Prop_78_Pkt_length;
            // Calculate for Prop_84
            else if (imsg == MsgType.Prop_84)
                duration += QIParams.Prop_84_Pkt_length;
            // Calculate for Prop_A4
            else if (imsg == MsgType.Prop_A4)
                duration += QIParams.Prop_A4_Pkt_length;
            // Calculate for Prop_C4
            else if (imsg == MsgType.Prop_C4)
                duration += QIParams.Prop_C4_Pkt_length;
            // Calculate for Prop_E2
            else if (imsg == MsgType.Prop_E2)
                duration += QIParams.Prop_E2_Pkt_length;
            return duration;
        }
        /// <summary>
        /// Builds a payload from only the fields whose FieldEnumName is 1, in list order. The array
        /// is sized by first counting those fields, so position never runs past its end.
        /// </summary>
        public byte[] GetProprietaryPayload(List<QiPacketField> fieldList)
        {
            byte[] payload = new byte[0];

            int byteindex = fieldList.Count(element => element.FieldEnumName == 1);
            payload = new byte[byteindex];
            int position = 0;
            for (int i = 0; i < fieldList.Count; i++)
            {
                if (fieldList[i].FieldEnumName == 1)
                {
                    // SelectedValue is read as hex and only its low byte is kept: "1A3" parses to
                    // 0x1A3 and is stored as 0xA3. A string that is not valid hex makes Convert
                    // throw a FormatException.
                    UInt32 num = Convert.ToUInt32(fieldList[i].SelectedValue, 16);
                    payload[position++] = (byte)num;
                }
            }
            return payload;
        }
        /// <summary>
        /// Only the listed types get a payload: 21 bytes for Prop_E4 to Prop_E7, 22 bytes for
        /// Prop_E8, and 1 byte for the MPP and other grouped types. Any other type returns an empty
        /// array.
        /// </summary>
        public byte[] GetReservedPayload(MsgType msgTypEnum, List<QiPacketField> fieldList)
        {
            byte[] DataArr = new byte[0];
            if (msgTypEnum == MsgType.Prop_E4)
                DataArr = new byte[21];
            else if (msgTypEnum == MsgType.Prop_E5)
                DataArr = new byte[21];
            else if (msgTypEnum == MsgType.Prop_E6)
                DataArr = new byte[21];
            else if (msgTypEnum == MsgType.Prop_E7)
                DataArr = new byte[21];
            else if (msgTypEnum == MsgType.Prop_E8)
                DataArr = new byte[22];
            else if (msgTypEnum == MsgType.MPP_PRx_Prop_1A ||
                msgTypEnum == MsgType.MPP_PRx_Prop_1B ||
                msgTypEnum == MsgType.MPP_PTx_Prop_1C ||
                msgTypEnum == MsgType.MPP_PTX_Prop_1D ||
                msgTypEnum == MsgType.Proprietary_0x18 ||
                msgTypEnum == MsgType.Prop_1F)
                DataArr = new byte[1];
            // Unlike GetProprietaryPayload, fields are taken by position regardless of
            // FieldEnumName. fieldList therefore needs at least DataArr.Length entries, or
            // indexing throws ArgumentOutOfRangeException.
            for (int i = 0; i < DataArr.Length; i++)
            {
                UInt32 num = Convert.ToUInt32(fieldList[i].SelectedValue, 16);
                DataArr[i] = (byte)num;
            }
            return DataArr;
        }
        /// <summary>
        /// Sets msgType on every packet of the four phases, which UpdateChecksumValue later reads.
        /// It also numbers repeated types: the first packet of a type gets repetmsgindex 0, and
        /// later packets of that type get 1, 2, 3 in order. Config, PowerTx and Negotiation packets
        /// are numbered as one sequence, and RunTime packets are numbered separately.
        /// </summary>
        public void UpdateRepMsgIndex(QiControllerInfoModel qiPacketInfo)
        {
            for (int i = 0; i < qiPacketInfo.ConfigPhase.Count; i++)
            {
                int first_print_bracket = qiPacketInfo.ConfigPhase[i].PacketStrength.IndexOf('(');
                // The four characters after the first '(' are parsed as hex, and Convert.ToByte
                // accepts a 0x prefix, so "(0x05)" yields "0x05" and type 5. If the string has no
                // '(', IndexOf returns -1 and parsing starts at its first character.
                string sub = qiPacketInfo.ConfigPhase[i].PacketStrength.Substring(first_print_bracket + 1, 4);
                byte num = Convert.ToByte(sub, 16);
                qiPacketInfo.ConfigPhase[i].msgType = (MsgType)num;
            }
            for (int i = 0; i < qiPacketInfo.NegotiationPhase.Count; i++)
            {
                int first_print_bracket = qiPacketInfo.NegotiationPhase[i].PacketStrength.IndexOf('(');
                string sub = qiPacketInfo.NegotiationPhase[i].PacketStrength.Substring(first_print_bracket + 1, 4);
                byte num = Convert.ToByte(sub, 16);
                qiPacketInfo.NegotiationPhase[i].msgType = (MsgType)num;
            }
            for (int i = 0; i < qiPacketInfo.PowerTxPhase.Count; i++)
            {
                int first_print_bracket = qiPacketInfo.PowerTxPhase[i].PacketStrength.IndexOf('(');
                string sub = qiPacketInfo.PowerTxPhase[i].PacketStrength.Substring(first_print_bracket + 1, 4);
                byte num = Convert.ToByte(sub, 16);
                qiPacketInfo.PowerTxPhase[i].msgType = (MsgType)num;
            }

            // Packets are combined in Config, PowerTx, Negotiation order, which decides which
            // packet of a type counts as the first and how later ones are numbered. The list holds
            // the same objects as the phases, so the indices land on the phase packets.
            List<QiPacketInfoModel> combinedPackets = new List<QiPacketInfoModel>();
            for (int i = 0; i < qiPacketInfo.ConfigPhase.Count; i++)
            {
                combinedPackets.Add(qiPacketInfo.ConfigPhase[i]);
            }
            for (int i = 0; i < qiPacketInfo.PowerTxPhase.Count; i++)
            {
                combinedPackets.Add(qiPacketInfo.PowerTxPhase[i]);
            }
            for (int i = 0; i < qiPacketInfo.NegotiationPhase.Count; i++)
            {
                combinedPackets.Add(qiPacketInfo.NegotiationPhase[i]);
            }

            int k = 0;

            for (int i = 0; i < combinedPackets.Count; i++)
            {
                k = 0;
                QiPacketInfoModel pkt = combinedPackets[i];

                // Packets already numbered by an earlier packet of their type hold a nonzero index
                // and are skipped. Example: types A, B, A, A give indices 0, 0, 1, 2; at i = 2 and
                // i = 3 the A packets already hold 1 and 2. A packet that enters with a nonzero
                // index from an earlier call is not used as a first packet either.
                if (pkt.repetmsgindex == 0)
                {
                    pkt.repetmsgindex = k;

                    for (int j = i + 1; j < combinedPackets.Count; j++)
                    {
                        if (pkt.msgType == combinedPackets[j].msgType)
                        {
                            k = k + 1;
                            combinedPackets[j].repetmsgindex = k;
                        }
                    }
                }
            }

            // RunTime packets get their type the same way, but the loop below numbers them only
            // among themselves.
            for (int i = 0; i < qiPacketInfo.RunTime.Count; i++)
            {
                int first_print_bracket = qiPacketInfo.RunTime[i].PacketStrength.IndexOf('(');
                string sub = qiPacketInfo.RunTime[i].PacketStrength.Substring(first_print_bracket + 1, 4);
                byte num = Convert.ToByte(sub, 16);
                qiPacketInfo.RunTime[i].msgType = (MsgType)num;
            }

            int j1 = 0;

            for (int i = 0; i < qiPacketInfo.RunTime.Count; i++)
            {
                j1 = 0;
                QiPacketInfoModel pkt = qiPacketInfo.RunTime[i];

                if (pkt.repetmsgindex == 0)
                {
                    pkt.repetmsgindex = j1;

                    for (int j = i + 1; j < qiPacketInfo.RunTime.Count; j++)
                    {
                        if (pkt.msgType == qiPacketInfo.RunTime[j].msgType)
                        {
                            j1 = j1 + 1;
                            qiPacketInfo.RunTime[j].repetmsgindex = j1;
                        }
                    }
                }
            }


        }
        /// <summary>
        /// For each packet of the four phases, the checksum is the message type byte XORed with
        /// every byte from GetPayLoadByteArray. Packets with an empty SelectedPacketsPayLoadList
        /// keep only the type byte. Example: type 0x05 with payload 10 03 gives 0x05 ^ 0x10 = 0x15,
        /// then 0x15 ^ 0x03 = 0x16.
        /// </summary>
        public void UpdateChecksumValue(QiControllerInfoModel qiPacketInfo)
        {
            byte j = 0;
            byte k = j;
            byte[] PayloadArr = new byte[0];

            for (int i = 0; i < qiPacketInfo.ConfigPhase.Count; i++)
            {
                j = (byte)qiPacketInfo.ConfigPhase[i].msgType;
                // k restarts at each packet's own type byte, so no checksum carries over from the
                // previous packet.
                k = j;
                // PayloadArr is emptied for each packet and filled only when a payload list is
                // present.
                PayloadArr = new byte[0];
                if (qiPacketInfo.ConfigPhase[i].SelectedPacketsPayLoadList.Count > 0)
                    PayloadArr = GetPayLoadByteArray(qiPacketInfo.ConfigPhase[i]);
                for (int checksum = 0; checksum < PayloadArr.Length; checksum++)
                {
                    k = (byte)(k ^ PayloadArr[checksum]);
                }
                qiPacketInfo.ConfigPhase[i].Checksum_Value = k;
            }
            j = 0;
            k = j;
            PayloadArr = new byte[0];
            for (int i = 0; i < qiPacketInfo.NegotiationPhase.Count; i++)
            {
                j = (byte)qiPacketInfo.NegotiationPhase[i].msgType;
                k = j;
                PayloadArr = new byte[0];
                if (qiPacketInfo.NegotiationPhase[i].SelectedPacketsPayLoadList.Count > 0)
                    PayloadArr = GetPayLoadByteArray(qiPacketInfo.NegotiationPhase[i]);
                for (int checksum = 0; checksum < PayloadArr.Length; checksum++)
                {
                    k = (byte)(k ^ PayloadArr[checksum]);
                }
                qiPacketInfo.NegotiationPhase[i].Checksum_Value = k;
            }
            j = 0;
            k = j;
            PayloadArr = new byte[0];
            for (int i = 0; i < qiPacketInfo.PowerTxPhase.Count; i++)
            {
                j = (byte)qiPacketInfo.PowerTxPhase[i].msgType;
                k = j;
                PayloadArr = new byte[0];
                if (qiPacketInfo.PowerTxPhase[i].SelectedPacketsPayLoadList.Count > 0)
                    PayloadArr = GetPayLoadByteArray(qiPacketInfo.PowerTxPhase[i]);
                for (int checksum = 0; checksum < PayloadArr.Length; checksum++)
                {
                    k = (byte)(k ^ PayloadArr[checksum]);
                }
                qiPacketInfo.PowerTxPhase[i].Checksum_Value = k;
            }
            j = 0;
            k = j;
            PayloadArr = new byte[0];
            for (int i = 0; i < qiPacketInfo.RunTime.Count; i++)
            {
                j = (byte)qiPacketInfo.RunTime[i].msgType;
                k = j;
                PayloadArr = new byte[0];
                if (qiPacketInfo.RunTime[i].SelectedPacketsPayLoadList.Count > 0)
                    PayloadArr = GetPayLoadByteArray(qiPacketInfo.RunTime[i]);
                for (int checksum = 0; checksum < PayloadArr.Length; checksum++)
                {
                    k = (byte)(k ^ PayloadArr[checksum]);
                }
                qiPacketInfo.RunTime[i].Checksum_Value = k;
            }
        }
        /// <summary>
        /// Applies the same XOR checksum to a single QiPacket, built from Header and its payload
        /// list and stored in Chucksumvalue. An empty payload leaves the checksum equal to the
        /// header byte.
        /// </summary>
        public void UpdateChecksumvalue(QiPacket qiPacket)
        {
            int headerValue = (byte)qiPacket.Header;
            int CheckValue = headerValue;
            for (int i = 0; i < qiPacket.payload.Count; i++)
            {
                // Casting to byte at every step keeps CheckValue within 0 to 255.
                CheckValue = (byte)(CheckValue ^ qiPacket.payload[i]);
            }
            qiPacket.Chucksumvalue = (byte)CheckValue;
        }
    }
}
