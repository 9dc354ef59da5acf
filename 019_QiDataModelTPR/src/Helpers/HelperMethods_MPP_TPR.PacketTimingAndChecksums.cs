/*
 * Reworks the timing and checksums of Qi packet lists and builds payload byte arrays from grid
 * field values. Filter_PT_Pkts_List walks a received packet list span by span between General
 * Request packets (header 3). It lowers the Time of each closing GRQ packet by an airtime estimate
 * built from GetPktduration and each packet's own Time and preamble count. GetProprietaryPayload
 * and GetReservedPayload turn hex strings held in QiPacketField entries into byte arrays. For the
 * BERT scenario, UpdateRepMsgIndex numbers repeated message types across the phases of a
 * QiControllerInfoModel, while UpdateChecksumValue and UpdateChecksumvalue store XOR checksums
 * seeded with the message type byte.
 */
using AppFrameWork;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_MPP_TPR
    {

        #region Filtering the RP Response
        /// <summary>
        /// Method to Filter the Packets as per the GRQ Indexes
        /// </summary>
        /// <param name="PT_list"></param>
        /// <returns></returns>
        public List<QiPacket> Filter_PT_Pkts_List(List<QiPacket> PT_list)
        {
            // Header value that marks a General Request packet; every stretch of packets between
            // two such packets is treated as one request and its response.
            const int GRQ_Header = 3;

            //List to get the Error data
            List<QiPacket> data = PT_list.FindAll(x => x.Header != GRQ_Header);
            // The span pass runs only with at least two packets and at least one non-GRQ packet;
            // otherwise only the leading trim further down can change any Time.
            if (PT_list.Count > 1)
            {
                if (data.Count > 0)
                {
                    // Start position for the next GRQ search; it moves to the closing GRQ of each
                    // span, so that packet also opens the next span.
                    int Last_Found_Index = 0;
                    // The foreach only limits how many passes run; each pass reads PT_list by
                    // index and ends with break once no later GRQ is found.
                    foreach (QiPacket item in PT_list)
                    {
                        int GRQ_Indx = PT_list.FindIndex(Last_Found_Index, x => x.Header == GRQ_Header);

                        if (GRQ_Indx < PT_list.Count)
                        {
                            // FindIndex returns -1 when there is no later GRQ, which falls into
                            // the else branch and leaves the loop.
                            int Next_GRQ_Indx = PT_list.FindIndex(GRQ_Indx + 1, x => x.Header == GRQ_Header);
                            if (Next_GRQ_Indx > 0)
                            {
                                // A difference of 1 means two adjacent GRQ packets with nothing
                                // between them, so no Time is changed and the search simply moves
                                // on.
                                int End_Count = Next_GRQ_Indx - GRQ_Indx;
                                if (End_Count > 1)
                                {
                                    if (Next_GRQ_Indx < PT_list.Count)
                                    {
                                        // The range holds both GRQ packets: for a GRQ at index 2
                                        // and the next at 5 it covers indexes 2 to 5, four
                                        // packets, and the loop below visits only the two in the
                                        // middle. GetRange copies references, so changing Time on
                                        // its last element changes that packet inside PT_list.
                                        List<QiPacket> RPonse_List = PT_list.GetRange(GRQ_Indx, Next_GRQ_Indx - GRQ_Indx + 1);
                                        if (RPonse_List.Count > 0)
                                        {
                                            // Running estimate of the time used before the closing
                                            // GRQ, starting from a fixed 52.25 offset.
                                            double sumtime = 52.25;
                                            // The first response packet adds only its duration;
                                            // every later one also adds its own Time minus half
                                            // its PreambleCount. With durations d1 and d2, and a
                                            // second packet of Time 20 and PreambleCount 10, the
                                            // estimate is 52.25 + d1 + 20 - 5 + d2.
                                            for (int i = 1; i < RPonse_List.Count - 1; i++)
                                            {
                                                if (i > 1)
                                                    sumtime = sumtime + RPonse_List[i].Time - (RPonse_List[i].PreambleCount * 0.5);
                                                sumtime = sumtime + GetPktduration((MsgType)RPonse_List[i].Header);
                                            }

                                            // The closing GRQ keeps Time minus the estimate only
                                            // when that stays positive; otherwise it is set to 6.
                                            // For example, Time 100 with an estimate of 120
                                            // becomes 6.
                                            if (RPonse_List.Last().Time - sumtime > 0)
                                                RPonse_List.Last().Time = RPonse_List.Last().Time - sumtime;
                                            else
                                                RPonse_List.Last().Time = 6;


                                        }
                                        // The next span starts its search at this closing GRQ.
                                        Last_Found_Index = Next_GRQ_Indx;
                                    }
                                }
                                else
                                {
                                    Last_Found_Index = Next_GRQ_Indx;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                    }
                }
            }

            //Triming the GQP at begning from Second Call
            if (!(PT_list.First().Header == GRQ_Header))
            {
                // Reached only for a non-empty list, since First() above throws
                // InvalidOperationException on an empty one. Packets before the first GRQ are
                // summed with the same rule as a span, and the total is subtracted from that GRQ
                // with no lower bound, so its Time can drop to zero or below.
                double sumtime = 52.25;
                // With no GRQ in the list, FindIndex gives -1, the loop does not run and Find
                // below returns null, so nothing changes.
                int firstGRQIndex = PT_list.FindIndex(0, x => x.Header == GRQ_Header);
                for (int i = 0; i < firstGRQIndex; i++)
                {
                    if (i > 0)
                        sumtime = sumtime + PT_list[i].Time - (PT_list[i].PreambleCount * 0.5);
                    sumtime = sumtime + GetPktduration((MsgType)PT_list[i].Header);
                }

                // Find returns the same first GRQ packet that firstGRQIndex points to.
                QiPacket pkt = PT_list.Find(x => x.Header == GRQ_Header);
                if (pkt != null)
                    pkt.Time = pkt.Time - sumtime;
            }
            // The same list instance is returned; every Time change was made in place on its
            // packets.
            return PT_list;
        }


        /// <summary>
        /// Method to Get the duration of the Packet as per the GRQ Indexes
        /// </summary>
        /// <param name="imsg"></param>
        /// <returns></returns>
        public double GetPktduration(MsgType imsg)
        {
            // Only one branch adds to the sum, so a message type with no matching branch gives a
            // duration of 0.
            double inptime = 0;
            // Lengths are read from a new QIProtocolTimeParams on each call; the result is
            // whatever value its matching field holds.
            QIProtocolTimeParams QiParamObj = new QIProtocolTimeParams();

            //Signal Strength Packet
            if (imsg == MsgType.Signal_Strength)
                inptime = inptime + QiParamObj.SS_Pkt_length;
            //End of Power Transfer Packet
            else if (imsg == MsgType.End_Power_Transfer)
                inptime = inptime + QiParamObj.EPT_Pkt_length;
            //Received Power 8 bit Packet
            else if (imsg == MsgType.RECEIVED_POWER_8_BIT_VALUE)
                inptime = inptime + QiParamObj.RP8_Pkt_length;
            //Charge Status Packet
            else if (imsg == MsgType.Charge_Status)
                inptime = inptime + QiParamObj.CHS_Pkt_length;
            //GRQ Packet
            else if (imsg == MsgType.General_Request)
                inptime = inptime + QiParamObj.GRQ_Pkt_length;
            //Negotiation Packet
            else if (imsg == MsgType.Renegotiate)
                inptime = inptime + QiParamObj.NEGO_Pkt_length;
            //Send Reduced RP Packet
            else if (imsg == MsgType.SEND_REDUCED_RP)
                inptime = inptime + QiParamObj.SRQ_Pkt_length;
            //FOD Status Packet
            else if (imsg == MsgType.FOD_Status)
                inptime = inptime + QiParamObj.FOD_Pkt_length;
            //Received Power Packet
            else if (imsg == MsgType.RECEIVED_POWER_16_BIT_VALUE)
                inptime = inptime + QiParamObj.RP24_Pkt_length;
            //WPID MSB Packet
            else if (imsg == MsgType.WPT_MAJOR_VERSION)
                inptime = inptime + QiParamObj.WPID_MSB_Pkt_length;
            //WPID LSB Packet
            else if (imsg == MsgType.WPT_MINOR_VERSION)
                inptime = inptime + QiParamObj.WPID_LSB_Pkt_length;
            //Extended Identification Packet
            else if (imsg == MsgType.Extended_Identification) //129
                inptime = inptime + QiParamObj.XID_Pkt_length;
            //Identification Packet
            else if (imsg == MsgType.Identification) //113
                inptime = inptime + QiParamObj.ID_Pkt_length;
            //Configuration Packet
            else if (imsg == MsgType.Configuration) //81
                inptime = inptime + QiParamObj.CFG_Pkt_length;
            //Power Control Hold-off Packet
            else if (imsg == MsgType.Power_Control_Hold_off) //6
                inptime = inptime + QiParamObj.PCH_Pkt_length;
            //Conditional Echo Packet
            else if (imsg == MsgType.CONDITIONAL_ECHO) //3
                inptime = inptime + QiParamObj.CE_Pkt_length;
            //Control Message
            else if (imsg == MsgType.SET_CONTROL)
                inptime = inptime + QiParamObj.Prop_18_Pkt_length;
            //Control Message
            else if (imsg == MsgType.GET_CONTROL)
                inptime = inptime + QiParamObj.Prop_19_Pkt_length;
            //QC 
            else if (imsg == MsgType.QUIET_CURRENT)
                inptime = inptime + QiParamObj.Prop_28_Pkt_length;
            //RQCoil Offset
            else if (imsg == MsgType.RQCOIL_OFFSET)
                inptime = inptime + QiParamObj.Prop_29_Pkt_length;
            //Discharge Count
            else if (imsg == MsgType.DISCHRG_COUNT)
                inptime = inptime + QiParamObj.Prop_38_Pkt_length;
            //Set Control 2
            else if (imsg == MsgType.EXTENDED_SET_CONTROL)
                inptime = inptime + QiParamObj.Prop_48_Pkt_length;
            //Get Control 2
            else if (imsg == MsgType.EXTENDED_GET_CONTROL)
                inptime = inptime + QiParamObj.Prop_58_Pkt_length;
            //Enable Control
            else if (imsg == MsgType.ENABLE_PROTECTION)
                inptime = inptime + QiParamObj.Prop_68_Pkt_length;
            //Queistic Operating
            else if (imsg == MsgType.QUIETIC_OPERATING)
                inptime = inptime + QiParamObj.Prop_78_Pkt_length;
            //OptionalConfig WPT 1.3.4
            else if (imsg == MsgType.OPTIONAL_CONFIG_WPT_1_3_4)
                inptime = inptime + QiParamObj.Prop_84_Pkt_length;
            //OptionalConfigWPT1.5
            else if (imsg == MsgType.OPTIONAL_CONFIG_WPT_1_5)
                inptime = inptime + QiParamObj.Prop_A4_Pkt_length;
            //Proprietary C4
            else if (imsg == MsgType.PROP_C4)
                inptime = inptime + QiParamObj.Prop_C4_Pkt_length;
            //Internal Fault
            else if (imsg == MsgType.INTERNAL_FAULT)
                inptime = inptime + QiParamObj.Prop_E2_Pkt_length;

            // Filter_PT_Pkts_List adds this value directly to packet Time values when it builds
            // its estimates.
            return inptime;

        }

        #endregion

        #region ItemSrc

        /// <summary>
        /// Method to Get the Proprietary mode value from the Grid
        /// </summary>
        /// <param name="fieldList"></param>
        /// <returns></returns>
        public byte[] GetProprietaryPayload(List<QiPacketField> fieldList)
        {
            byte[] payData = new byte[0];
            // The array length equals the number of ProprietaryMode fields, so a list without such
            // fields gives an empty array.
            var ElementCount = fieldList.Count((QiPacketField element) => element.FieldEnumName == FieldEnumName.ProprietaryMode);

            payData = new byte[ElementCount];
            int payIndex = 0;
            for (int i = 0; i < fieldList.Count; i++)
            {
                // Bytes are written in the order the matching fields appear in the list, and other
                // fields are skipped.
                if (fieldList[i].FieldEnumName == FieldEnumName.ProprietaryMode)
                {
                    // SelectedValue is parsed as hex, so "1A" becomes 26. The byte cast keeps only
                    // the low 8 bits, so "1FF" becomes 0xFF. Text that is not hex makes
                    // Convert.ToUInt32 throw FormatException.
                    uint iq = Convert.ToUInt32(fieldList[i].SelectedValue, 16);
                    payData[payIndex++] = (byte)iq;
                }
            }
            return payData;
        }

        /// <summary>
        /// Method to Get the Reserved Payload Value from the Grid
        /// </summary>
        /// <param name="msgTypEnum"></param>
        /// <param name="fieldList"></param>
        /// <returns></returns>
        public byte[] GetReservedPayload(MsgType msgTypEnum, List<QiPacketField> fieldList)
        {
            byte[] payloadData = new byte[0];

            // The size depends only on the message type: 21 bytes for optional configurations 1 to
            // 4, 22 for the bootstrap certificate, and 0 for any other type, which returns an
            // empty array without reading fieldList.
            if (msgTypEnum == MsgType.OPTIONAL_CONFIGURATION_1)
            {
                payloadData = new byte[21];
            }
            else if (msgTypEnum == MsgType.OPTIONAL_CONFIGURATION_2)
            {
                payloadData = new byte[21];
            }
            else if (msgTypEnum == MsgType.OPTIONAL_CONFIGURATION_3)
            {
                payloadData = new byte[21];
            }
            else if (msgTypEnum == MsgType.OPTIONAL_CONFIGURATION_4)
            {
                payloadData = new byte[21];
            }
            else if (msgTypEnum == MsgType.BOOTSTRAP_CERTIFICATE)
            {
                payloadData = new byte[22];
            }

            // Fields are read by position, not by name: byte i comes from fieldList[i]. The list
            // must therefore hold at least as many entries as the payload size, for example 22 for
            // a bootstrap certificate, or indexing throws ArgumentOutOfRangeException.
            for (int i = 0; i < payloadData.Length; i++)
            {
                // Uses the same hex parse and low-byte truncation as GetProprietaryPayload.
                uint iq = Convert.ToUInt32(fieldList[i].SelectedValue, 16);
                payloadData[i] = (byte)iq;
            }

            return payloadData;
        }

        #endregion


        #region BERT Scenario Methods

        /// <summary>
        /// Method to Update the Repeat message Index
        /// </summary>
        /// <param name="qiPacketInfo"></param>
        public void UpdateRepMsgIndex(QiControllerInfoModel qiPacketInfo)
        {
            // For each packet, the code inside the parentheses of PacketStrength is read as the
            // four characters after '('. "Configuration (0x51)" gives "0x51", which Convert.ToByte
            // with base 16 accepts as 81. So the text needs at least four characters after the
            // bracket.
            for (int i = 0; i < qiPacketInfo.ConfigPhase.Count; i++)
            {
                int startIndex = qiPacketInfo.ConfigPhase[i].PacketStrength.IndexOf('(');
                string subData = qiPacketInfo.ConfigPhase[i].PacketStrength.Substring(startIndex + 1, 4);
                byte bMsgTypEnum = Convert.ToByte(subData, 16);
                UpdateMessageType(qiPacketInfo.ConfigPhase[i], bMsgTypEnum);
            }

            for (int i = 0; i < qiPacketInfo.NegotiationPhase.Count; i++)
            {
                int startIndex = qiPacketInfo.NegotiationPhase[i].PacketStrength.IndexOf('(');
                string subData = qiPacketInfo.NegotiationPhase[i].PacketStrength.Substring(startIndex + 1, 4);
                byte bMsgTypEnum = Convert.ToByte(subData, 16);
                UpdateMessageType(qiPacketInfo.NegotiationPhase[i], bMsgTypEnum);
            }

            for (int i = 0; i < qiPacketInfo.PowerTxPhase.Count; i++)
            {
                int startIndex = qiPacketInfo.PowerTxPhase[i].PacketStrength.IndexOf('(');
                string subData = qiPacketInfo.PowerTxPhase[i].PacketStrength.Substring(startIndex + 1, 4);
                byte bMsgTypEnum = Convert.ToByte(subData, 16);
                UpdateMessageType(qiPacketInfo.PowerTxPhase[i], bMsgTypEnum);
            }


            // The phases are merged in the order Config, PowerTx, Negotiation, which differs from
            // the parsing order above. This merge order decides which occurrence of a repeated
            // type is numbered 0.
            List<QiPacketInfoModel> qiPacketInfoModelList = new List<QiPacketInfoModel>();

            for (int i = 0; i < qiPacketInfo.ConfigPhase.Count; i++)
            {
                qiPacketInfoModelList.Add(qiPacketInfo.ConfigPhase[i]);
            }

            for (int i = 0; i < qiPacketInfo.PowerTxPhase.Count; i++)
            {
                qiPacketInfoModelList.Add(qiPacketInfo.PowerTxPhase[i]);
            }

            for (int i = 0; i < qiPacketInfo.NegotiationPhase.Count; i++)
            {
                qiPacketInfoModelList.Add(qiPacketInfo.NegotiationPhase[i]);
            }

            // Each packet whose index is still 0 keeps 0, and every later packet of the same
            // msgType gets 1, 2 and so on. Types A, B, A, A give 0, 0, 1, 2. The later A packets
            // then hold nonzero indexes, so they are skipped as starting points.
            int lastRepMsgIndex = 0;
            for (int i = 0; i < qiPacketInfoModelList.Count; i++)
            {
                // The counter restarts for each starting packet, so numbering counts only packets
                // of that starting packet's type.
                lastRepMsgIndex = 0;
                var item = qiPacketInfoModelList[i];
                if (item.repetmsgindex == 0)
                {
                    item.repetmsgindex = lastRepMsgIndex;

                    for (int j = i + 1; j < qiPacketInfoModelList.Count; j++)
                    {
                        if (item.msgType == qiPacketInfoModelList[j].msgType)
                        {
                            ++lastRepMsgIndex;
                            qiPacketInfoModelList[j].repetmsgindex = lastRepMsgIndex;
                        }

                    }
                }
            }

            //Runtime
            for (int i = 0; i < qiPacketInfo.RunTime.Count; i++)
            {
                // RunTime packets are parsed with the same bracket rule before their own numbering
                // pass.
                int startIndex = qiPacketInfo.RunTime[i].PacketStrength.IndexOf('(');
                string subData = qiPacketInfo.RunTime[i].PacketStrength.Substring(startIndex + 1, 4);
                byte bMsgTypEnum = Convert.ToByte(subData, 16);
                UpdateMessageType(qiPacketInfo.RunTime[i], bMsgTypEnum);
            }

            // RunTime is numbered on its own, so its indexes start again at 0 regardless of the
            // three merged phases.
            lastRepMsgIndex = 0;
            for (int i = 0; i < qiPacketInfo.RunTime.Count; i++)
            {
                lastRepMsgIndex = 0;
                var item = qiPacketInfo.RunTime[i];
                if (item.repetmsgindex == 0)
                {
                    item.repetmsgindex = lastRepMsgIndex;

                    for (int j = i + 1; j < qiPacketInfo.RunTime.Count; j++)
                    {
                        if (item.msgType == qiPacketInfo.RunTime[j].msgType)
                        {
                            ++lastRepMsgIndex;
                            qiPacketInfo.RunTime[j].repetmsgindex = lastRepMsgIndex;
                        }

                    }
                }
            }
        }


        /// <summary>
        /// Method to Update the Checksum recalculation for BERT
        /// </summary>
        /// <param name="qiPacketInfo"></param>
        public void UpdateChecksumValue(QiControllerInfoModel qiPacketInfo)
        {
            // Each packet's checksum is its message type byte XORed with every payload byte. Type
            // 0x51 with payload 0x01, 0x02 gives 0x51^0x01=0x50, then 0x50^0x02=0x52.
            byte msgTypByte = 0x00;
            byte chksumByte = msgTypByte;
            byte[] payLoadData = new byte[0];
            //ConfigPhase
            for (int i = 0; i < qiPacketInfo.ConfigPhase.Count; i++)
            {
                msgTypByte = (byte)qiPacketInfo.ConfigPhase[i].msgType;
                chksumByte = msgTypByte;
                payLoadData = new byte[0];
                // A packet with no selected payload entries keeps an empty payload, so its
                // checksum is just the message type byte.
                if (qiPacketInfo.ConfigPhase[i].SelectedPacketsPayLoadList.Count > 0)
                    payLoadData = GetPayLoadByteArray(qiPacketInfo.ConfigPhase[i]);

                for (int j = 0; j < payLoadData.Length; j++)
                {
                    chksumByte = (byte)(chksumByte ^ payLoadData[j]);
                }
                qiPacketInfo.ConfigPhase[i].Checksum_Value = chksumByte;
            }

            //NegotiationPhase
            msgTypByte = 0x00;
            // Each phase uses the same calculation. This reset does not affect the result, because
            // every packet sets chksumByte afresh from its own type.
            chksumByte = msgTypByte;
            payLoadData = new byte[0];
            for (int i = 0; i < qiPacketInfo.NegotiationPhase.Count; i++)
            {
                msgTypByte = (byte)qiPacketInfo.NegotiationPhase[i].msgType;
                chksumByte = msgTypByte;
                payLoadData = new byte[0];
                if (qiPacketInfo.NegotiationPhase[i].SelectedPacketsPayLoadList.Count > 0)
                    payLoadData = GetPayLoadByteArray(qiPacketInfo.NegotiationPhase[i]);

                for (int j = 0; j < payLoadData.Length; j++)
                {
                    chksumByte = (byte)(chksumByte ^ payLoadData[j]);
                }
                qiPacketInfo.NegotiationPhase[i].Checksum_Value = chksumByte;
            }
            //PowerTxPhase
            msgTypByte = 0x00;
            chksumByte = msgTypByte;
            payLoadData = new byte[0];

            for (int i = 0; i < qiPacketInfo.PowerTxPhase.Count; i++)
            {
                msgTypByte = (byte)qiPacketInfo.PowerTxPhase[i].msgType;
                chksumByte = msgTypByte;
                payLoadData = new byte[0];
                if (qiPacketInfo.PowerTxPhase[i].SelectedPacketsPayLoadList.Count > 0)
                    payLoadData = GetPayLoadByteArray(qiPacketInfo.PowerTxPhase[i]);

                for (int j = 0; j < payLoadData.Length; j++)
                {
                    chksumByte = (byte)(chksumByte ^ payLoadData[j]);
                }
                qiPacketInfo.PowerTxPhase[i].Checksum_Value = chksumByte;
            }

            //RunTime
            msgTypByte = 0x00;
            chksumByte = msgTypByte;
            payLoadData = new byte[0];

            // RunTime packets get their checksums under the same rule as the other phases.
            for (int i = 0; i < qiPacketInfo.RunTime.Count; i++)
            {
                msgTypByte = (byte)qiPacketInfo.RunTime[i].msgType;
                chksumByte = msgTypByte;
                payLoadData = new byte[0];
                if (qiPacketInfo.RunTime[i].SelectedPacketsPayLoadList.Count > 0)
                    payLoadData = GetPayLoadByteArray(qiPacketInfo.RunTime[i]);
                for (int j = 0; j < payLoadData.Length; j++)
                {
                    chksumByte = (byte)(chksumByte ^ payLoadData[j]);
                }
                qiPacketInfo.RunTime[i].Checksum_Value = chksumByte;
            }
        }

        /// <summary>
        /// Method to Update the check some value in the Packtes in the list
        /// </summary>
        /// <param name="qiPacket"></param>
        public void UpdateChecksumvalue(QiPacket qiPacket)
        {
            // Header is cast to byte first, so only its low 8 bits seed the checksum.
            int startValue = (byte)qiPacket.Header;
            int checkSum = startValue;

            for (int i = 0; i < qiPacket.payload.Count; i++)
            {
                // Each payload entry is XORed in, so an empty payload leaves the checksum equal to
                // the header byte.
                checkSum = checkSum ^ qiPacket.payload[i];
            }

            // The cast keeps the low 8 bits of the int accumulator, which changes the value only
            // when payload entries exceed one byte.
            qiPacket.Chucksumvalue = (byte)checkSum;
        }

        #endregion BERT Scenario Methods
    }
}
