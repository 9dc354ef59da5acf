/*
 * Turns rows of a Qi packet grid into lists of tester packets and sends them to the tester at run
 * time. It also reads back temperatures, rectified readings and the modulator setting. Each Put
 * method parses the header byte from the PacketStrength text and picks which timing field seeds
 * the QiPacket. It then fills the payload from text or from selected fields, applies preamble and
 * checksum overrides, and makes sure a PRU sync pulse packet ends the sequence with a gap that
 * fits a 250 budget before calling RunTimePacketConfiguration. The TPR and MPP variants differ in
 * helper class, in how msgType is set, in the timing field used for other types and in the sync
 * header (enum value versus literal 0x19). The MPP variants call
 * disableAutoUpdateDuringRunTimeSRQEndNego only after msgType is set, because it reads that field.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR.Helpers;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace QiDataModelTPR
{
    public partial class CustomAPIConfigurationTPR : iUICustomAPIConfiguration
    {
        /// <summary>
        /// Sends every RunTime row of a controller grid as one packet sequence. Packets are built
        /// in row order, then split into segments that end at a PRU sync pulse, and each segment's
        /// sync gap is worked out to fit the 250 budget. The sequence is sent only if at least one
        /// pass succeeded and no segment overflowed. An empty RunTime builds no packets and sends
        /// nothing.
        /// </summary>
        public void PutSelectedRowQiPacketInformation(QiControllerInfoModel qiPacketInfo)
        {
            // Custom mode is switched on only when the flag says it is off, and it is in place
            // before RunTimePacketConfiguration is called at the end.
            if (QIHelper.EnabledCustomMode == false) testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();

            List<QiPacket> list_msg = new List<QiPacket>();
            // One helper instance handles payload assembly, checksum update and packet durations
            // for every row and segment.
            HelperMethods_TPR helperMethods_MPP = new HelperMethods_TPR();

            for (int m = 0; m < qiPacketInfo.RunTime.Count; m++)
            {
                int b;
                // The header byte comes from the four characters after the first '('. For "Foo
                // (0x19)" this gives "0x19", which Convert.ToByte with base 16 accepts with its
                // prefix and turns into 0x19. Without a '(' IndexOf returns -1 and parsing starts
                // at index 0. Fewer than four characters after it throws
                // ArgumentOutOfRangeException, and a value over 0xFF throws OverflowException.
                b = qiPacketInfo.RunTime[m].PacketStrength.IndexOf('(');

                string send_strength = qiPacketInfo.RunTime[m].PacketStrength.Substring(b + 1, 4);

                byte send_strengthbyte = System.Convert.ToByte(send_strength, 16);
                // The row's msgType is overwritten with the raw header byte, so the type tests
                // below, and any later reader of the row, see the parsed value.
                qiPacketInfo.RunTime[m].msgType = (MsgType)send_strengthbyte;

                QiPacket qiPacket = null;
                int pktcnt = 0;
                // Zero or negative counts stay 0. The (byte) casts below keep only the low eight
                // bits, so a count of 300 becomes 44.
                if (qiPacketInfo.RunTime[m].PacketCount > 0) pktcnt = (int)qiPacketInfo.RunTime[m].PacketCount;
                // The timing field that seeds the packet depends on the type: these
                // post-negotiation SRQ types use T_Interval, the request types in the next branch
                // use T_Recevied, and every other type uses T_Start.
                if (qiPacketInfo.RunTime[m].msgType == MsgType.MSG_SRQ_POSTNEG_TPR_140 || qiPacketInfo.RunTime[m].msgType == MsgType.MSG_SRQ_POSTNEG_TPR_133kHz || qiPacketInfo.RunTime[m].msgType == MsgType.MSG_SRQ_POSTNEG_TPR_128kHz)
                {
                    qiPacket = new QiPacket(qiPacketInfo.RunTime[m].T_Interval, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.RunTime[m].Checksum_Value);
                }
                else if (qiPacketInfo.RunTime[m].msgType == MsgType.Specific_Request || qiPacketInfo.RunTime[m].msgType == MsgType.MSG_SRQ_TPR_128kHz || qiPacketInfo.RunTime[m].msgType == MsgType.MSG_BRQ_CrossCheck_TPR)
                {
                    qiPacket = new QiPacket(qiPacketInfo.RunTime[m].T_Recevied, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.RunTime[m].Checksum_Value);
                }
                else
                {
                    qiPacket = new QiPacket(qiPacketInfo.RunTime[m].T_Start, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.RunTime[m].Checksum_Value);
                }
                // packetInd carries the row's repeat index into the packet.
                qiPacket.packetInd = qiPacketInfo.RunTime[m].repetmsgindex;

                // A non-empty PayLoad text takes precedence, and the field list is read only when
                // the text equals "". A null PayLoad also takes this first branch, because null !=
                // "".
                if (qiPacketInfo.RunTime[m].PayLoad != "") // first consider text
                {

                    List<byte> temp = StaticHelpers.String2ByteList(qiPacketInfo.RunTime[m].PayLoad);
                    for (int i = 0; i < temp.Count; i++)
                        qiPacket.payload.Add(temp[i]);


                }
                else if (qiPacketInfo.RunTime[m].SelectedPacketsPayLoadList.Count > 0) // TPR
                {
                    // The helper assembles bytes from the row's selected payload fields. A null or
                    // empty result leaves the packet's payload as it was.
                    byte[] array = helperMethods_MPP.GetPayLoadByteArray(qiPacketInfo.RunTime[m]);  // consider individual fields.
                    if (array != null && array.Length > 0)
                    {
                        qiPacket.payload.AddRange(array);
                    }
                }
            


                // A preamble count of 11 is left alone, so only other values override the packet's
                // own PreambleCount.
                if (qiPacketInfo.RunTime[m].PreambleCount != 11) // default value we won't be updating.
                    qiPacket.PreambleCount = (byte)qiPacketInfo.RunTime[m].PreambleCount;
                if (qiPacketInfo.RunTime[m].CorruptCheckSum == true)
                {
                    // The checksum is switched to a fixed value and pushed off by 0x0F. The byte
                    // cast wraps the sum, so 0xF5 + 0x0F = 0x104 becomes 0x04.
                    helperMethods_MPP.UpdateChecksumValue(qiPacketInfo);
                    qiPacket.ChucksumMode = CustomChucksumMode.UseAssignedFixedValue; // Custom mode
                    qiPacket.Chucksumvalue = (byte)(qiPacket.Chucksumvalue + 0x0F);
                }
                list_msg.Add(qiPacket);


            }

            // isresponse_received turns true once any segment gets a valid gap or a pass finds no
            // segment. isAutupdate_run_stoped turns true on any overflow. Both are read only after
            // the loop, so one overflowing segment blocks the send of the whole sequence.
            bool isresponse_received = false;
            bool isAutupdate_run_stoped = false;
            // index holds the sync pulse position within the current segment, or -1 when the
            // segment has none.
            int index = -1;
            if (list_msg?.Count == list_msg.Count)
            {

                int star_index = 0;
                bool isnotAutoUpdate = false;
                // The outer loop walks every packet and advances j through the inner loop, so
                // each segment is handled once, with or without a sync pulse.
                List<QiPacket> pkt = list_msg?.FindAll(x => x.Header == (byte)MsgType.PRU_SYNC_PULSE);
                // Example with [A, B] and no sync pulse: the inner loop takes A and B (j ends at
                // 1) and a sync pulse S is appended. Because list_msg has grown, the outer loop
                // reaches S at j = 2, where S alone forms no segment. For [S, A, B, S2], the
                // leading S is skipped, A, B and S2 form one segment, and j moves to S2.
                for (int j = 0; j < list_msg?.Count; j++)
                {

                    List<QiPacket> pkt_list = new List<QiPacket>();
                    // A sync pulse joins pkt_list only after at least one other packet, so when a
                    // segment has a sync pulse it is always the segment's last element, and
                    // leading pulses are left out.
                    for (int i = j; i < list_msg?.Count; i++)
                    {
                        j = i;
                        if (list_msg[i].Header != (byte)MsgType.PRU_SYNC_PULSE)
                        {
                            pkt_list.Add(list_msg[i]);
                        }
                        else if (pkt_list?.Count > 0)
                        {
                            pkt_list.Add(list_msg[i]);
                            j = i;
                            break;
                        }
                    }
                    if (pkt_list?.Count > 0)
                    {
                        // star_index is a running count of packets across segments.
                        star_index += pkt_list.Count;
                        index = pkt_list.FindIndex(x => x.Header == (byte)MsgType.PRU_SYNC_PULSE);
                        if (index < 0)
                            isnotAutoUpdate = true;
                        if (isnotAutoUpdate)
                        {
                            // Segment airtime: the first packet adds only its duration, and each
                            // later packet adds its duration plus its Time minus half its
                            // PreambleCount. For example, durations 10 and 12, second Time 20 and
                            // preamble 11 give 10 + 12 + 20 - 5.5 = 36.5.
                            double tintr_time = 0;
                            for (int k = 0; k < pkt_list.Count; k++)
                            {
                                if (k == 0)
                                    tintr_time += helperMethods_MPP.GetPktduration((MsgType)pkt_list[k].Header);
                                else
                                {
                                    tintr_time += helperMethods_MPP.GetPktduration((MsgType)pkt_list[k].Header) + pkt_list[k].Time - pkt_list[k].PreambleCount * 0.5;
                                }
                            }
                            // The gap left for the sync pulse is 250 minus the sync pulse length,
                            // the media init timeout and the airtime. With a length of 5, a
                            // timeout of 20 and an airtime of 36.5 this gives 188.5.
                            double max_intrp = 250 - (EnumHelper.GetMsgLengthfromEnum(MsgType.PRU_SYNC_PULSE) + GlobalParams.QiMediaInitTimeoutInms + tintr_time);
                            // A gap below MinT_IntrpInms shows a message and sets the stop flag,
                            // which holds back the send for the whole sequence.
                            if (max_intrp < GlobalParams.MinT_IntrpInms)
                            {
                                FWAppObj.FWHost.ShowMessage("Send instant packet sequence is crossing T_interval, sequence will not be sent.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                isAutupdate_run_stoped = true;
                                max_intrp = GlobalParams.MinT_IntrpInms;
                            }
                            else
                            {
                                isresponse_received = true;
                                // The new sync pulse goes at the end of list_msg, not into
                                // pkt_list, so it ends the sequence and is then visited by the
                                // outer loop.
                                QiPacket packet = new QiPacket(max_intrp, 0, (byte)MsgType.PRU_SYNC_PULSE);
                                list_msg.Add(packet);
                            }
                        }
                        else
                        {
                            if (index == 0) // Its the first packet, after this no need to add PRU Sync pulse packet.
                            {
                                isresponse_received = true;
                            }
                            else  // caluclate and update the T_Intr of the last packet in this sequence before starying of PRU Sync pulse sent packet
                            {
                                List<QiPacket> previouspkt = new List<QiPacket>();
                                // Only the packets before the sync pulse count toward airtime. The
                                // sync pulse's own Time is the value that gets rewritten.
                                previouspkt = pkt_list.GetRange(0, index);

                                double d = 0;
                                for (int i = 0; i < previouspkt.Count; i++)
                                {
                                    if (i == 0)
                                        d += helperMethods_MPP.GetPktduration((MsgType)previouspkt[i].Header);
                                    else
                                    {
                                        d += helperMethods_MPP.GetPktduration((MsgType)previouspkt[i].Header) + previouspkt[i].Time - previouspkt[i].PreambleCount * 0.5;
                                    }
                                }

                                // Same budget as for a segment without a sync pulse, but here the
                                // result replaces the existing sync pulse's Time in place rather
                                // than adding a new packet.
                                double max_intrp = 250 - (EnumHelper.GetMsgLengthfromEnum(MsgType.PRU_SYNC_PULSE) + GlobalParams.QiMediaInitTimeoutInms + d);
                                if (max_intrp < GlobalParams.MinT_IntrpInms)
                                {
                                    FWAppObj.FWHost.ShowMessage("Send instant packet sequence is crossing T_interval, sequence will not be sent.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                    isAutupdate_run_stoped = true;
                                    max_intrp = GlobalParams.MinT_IntrpInms;
                                }
                                else
                                {
                                    isresponse_received = true;
                                    // The computed gap is written into the Time of this
                                    // segment's sync pulse.
                                    pkt_list[index].Time = max_intrp;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A pass that collects nothing, such as one over only a trailing sync
                        // pulse, counts as a success.
                        isresponse_received = true;
                    }
                }
            }
            // Sends only when some pass succeeded and none overflowed. The list sent includes any
            // appended sync pulse and any rewritten sync Time.
            if (isresponse_received && !isAutupdate_run_stoped)
            {
                if (list_msg?.Count > 0)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.RunTimePacketConfiguration(true, list_msg, QIHelper.CustomEnableRetryControl);
                }
            }
        }

        /// <summary>
        /// MPP variant of the controller send. It uses HelperMethods_MPP_TPR, matches the sync
        /// header as the literal 0x19, sets msgType through UpdateMessageType, seeds other types
        /// with runtime_Keystart, and checks autoupdate once every row has its type.
        /// </summary>
        public void PutSelectedRowQiPacketInformationMPP(QiControllerInfoModel qiPacketInfo)
        {
            if (QIHelper.EnabledCustomMode == false) testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();

            List<QiPacket> list_msg = new List<QiPacket>();
            HelperMethods_MPP_TPR helperMethods_MPP = new HelperMethods_MPP_TPR();

            for (int m = 0; m < qiPacketInfo.RunTime.Count; m++)
            {
                int b;
                b = qiPacketInfo.RunTime[m].PacketStrength.IndexOf('(');

                string send_strength = qiPacketInfo.RunTime[m].PacketStrength.Substring(b + 1, 4);

                byte send_strengthbyte = System.Convert.ToByte(send_strength, 16);

                // UpdateMessageType receives the parsed header byte. The type tests below depend
                // on what it writes into the row's msgType.
                helperMethods_MPP.UpdateMessageType(qiPacketInfo.RunTime[m], Convert.ToByte(send_strength, 16));

                QiPacket qiPacket = null;
                int pktcnt = 0;
                if (qiPacketInfo.RunTime[m].PacketCount > 0) pktcnt = (int)qiPacketInfo.RunTime[m].PacketCount;
                // The MPP post-negotiation ID is cast from MSG_ID so it can be compared with
                // MsgType values.
                if (qiPacketInfo.RunTime[m].msgType == (MsgType)MSG_ID.MSG_MPP_SRQ_POSTNEG || qiPacketInfo.RunTime[m].msgType == MsgType.MSG_SRQ_POSTNEG_TPR)
                {
                    qiPacket = new QiPacket(qiPacketInfo.RunTime[m].T_Interval, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.RunTime[m].Checksum_Value);
                }
                else if (qiPacketInfo.RunTime[m].msgType == MsgType.Specific_Request || qiPacketInfo.RunTime[m].msgType == MsgType.MSG_SRQ_TPR ||qiPacketInfo.RunTime[m].msgType == MsgType.MSG_BRQ_CrossCheck_TPR)
                {
                    qiPacket = new QiPacket(qiPacketInfo.RunTime[m].T_Recevied, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.RunTime[m].Checksum_Value);
                }
                else
                {
                    // runtime_Keystart seeds every packet whose type matches neither branch above.
                    qiPacket = new QiPacket(qiPacketInfo.RunTime[m].runtime_Keystart, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.RunTime[m].Checksum_Value);
                }
                qiPacket.packetInd = qiPacketInfo.RunTime[m].repetmsgindex;

                if (qiPacketInfo.RunTime[m].PayLoad != "") // first consider text
                {

                    List<byte> temp = StaticHelpers.String2ByteList(qiPacketInfo.RunTime[m].PayLoad);
                    for (int i = 0; i < temp.Count; i++)
                        qiPacket.payload.Add(temp[i]);


                }
                else if (qiPacketInfo.RunTime[m].SelectedPacketsPayLoadList.Count > 0) // TPR
                {
                    byte[] array = helperMethods_MPP.GetPayLoadByteArray(qiPacketInfo.RunTime[m]);  // consider individual fields.
                    if (array != null && array.Length > 0)
                    {
                        qiPacket.payload.AddRange(array);
                    }
                }
                if (qiPacketInfo.RunTime[m].PreambleCount != 11) // default value we won't be updating.
                    qiPacket.PreambleCount = (byte)qiPacketInfo.RunTime[m].PreambleCount;
                if (qiPacketInfo.RunTime[m].CorruptCheckSum == true)
                {
                    // As in the non-MPP path, the helper gets the whole controller model, then the
                    // checksum is fixed and offset by 0x0F with byte wraparound.
                    helperMethods_MPP.UpdateChecksumValue(qiPacketInfo);
                    qiPacket.ChucksumMode = CustomChucksumMode.UseAssignedFixedValue; // Custom mode
                    qiPacket.Chucksumvalue = (byte)(qiPacket.Chucksumvalue + 0x0F);
                }
                list_msg.Add(qiPacket);


            }
            // Runs after the loop, so every row's msgType has already been set by
            // UpdateMessageType when the check reads it.
            disableAutoUpdateDuringRunTimeSRQEndNego(qiPacketInfo);

            bool isresponse_received = false;
            bool isAutupdate_run_stoped = false;
            int index = -1;
            if (list_msg?.Count == list_msg.Count)
            {

                int star_index = 0;
                bool isnotAutoUpdate = false;
                // The segments are walked as in PutSelectedRowQiPacketInformation, with a header
                // of 0x19 marking a sync pulse.
                for (int j = 0; j < list_msg?.Count; j++)
                {

                    List<QiPacket> pkt_list = new List<QiPacket>();
                    for (int i = j; i < list_msg?.Count; i++)
                    {
                        j = i;
                        if (list_msg[i].Header != 0x19)
                        {
                            pkt_list.Add(list_msg[i]);
                        }
                        else if (pkt_list?.Count > 0)
                        {
                            pkt_list.Add(list_msg[i]);
                            break;
                        }
                    }
                    if (pkt_list?.Count > 0)
                    {
                        star_index += pkt_list.Count;
                        index = pkt_list.FindIndex(x => x.Header == 0x19); // 0x19 is PRU sync pulse byte value.
                        if (index < 0) isnotAutoUpdate = true;
                        if (isnotAutoUpdate)
                        {
                            double tintr_time = 0;
                            for (int k = 0; k < pkt_list.Count; k++)
                            {
                                if (k == 0)
                                    tintr_time += helperMethods_MPP.GetPktduration((MsgType)pkt_list[k].Header);
                                else
                                {
                                    tintr_time += helperMethods_MPP.GetPktduration((MsgType)pkt_list[k].Header) + pkt_list[k].Time - pkt_list[k].PreambleCount * 0.5;
                                }
                            }
                            // Same budget: 250 minus sync pulse length, init timeout and segment
                            // airtime, compared against MinT_IntrpInms.
                            double max_intrp = 250 - (EnumHelper.GetMsgLengthfromEnum(MsgType.PRU_SYNC_PULSE) + GlobalParams.QiMediaInitTimeoutInms + tintr_time);
                            if (max_intrp < GlobalParams.MinT_IntrpInms)
                            {
                                FWAppObj.FWHost.ShowMessage("Send instant packet sequence is crossing T_interval, sequence will not be sent.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                max_intrp = GlobalParams.MinT_IntrpInms;
                                isAutupdate_run_stoped = true;
                            }
                            else
                            {
                                isresponse_received = true;
                                // The appended sync pulse carries the literal 0x19 header, which
                                // matches the test used when segments are formed.
                                QiPacket packet = new QiPacket(max_intrp, 0, 0x19);
                                list_msg.Add(packet);
                            }

                        }
                        else
                        {
                            if (index == 0) // Its the first packet, after this no need to add PRU Sync pulse packet.
                            {
                                isresponse_received = true;
                            }
                            else  // caluclate and update the T_Intr of the last packet in this sequence before starying of PRU Sync pulse sent packet
                            {

                                List<QiPacket> previouspkt = new List<QiPacket>();
                                previouspkt = pkt_list.GetRange(0, index);

                                double d = 0;
                                for (int i = 0; i < previouspkt.Count; i++)
                                {
                                    if (i == 0)
                                        d += helperMethods_MPP.GetPktduration((MsgType)previouspkt[i].Header);
                                    else
                                    {
                                        d += helperMethods_MPP.GetPktduration((MsgType)previouspkt[i].Header) + previouspkt[i].Time - previouspkt[i].PreambleCount * 0.5;
                                    }
                                }

                                double max_intrp = 250 - (EnumHelper.GetMsgLengthfromEnum(MsgType.PRU_SYNC_PULSE) + GlobalParams.QiMediaInitTimeoutInms + d);
                                if (max_intrp < GlobalParams.MinT_IntrpInms)
                                {
                                    FWAppObj.FWHost.ShowMessage("Send instant packet sequence is crossing T_interval, sequence will not be sent.", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                    max_intrp = GlobalParams.MinT_IntrpInms;
                                    isAutupdate_run_stoped = true;
                                }
                                else
                                {
                                    isresponse_received = true;
                                    // This is the same rewrite of the segment sync pulse's gap
                                    // as in the non-MPP path.
                                    pkt_list[index].Time = max_intrp;
                                }
                            }
                        }
                    }
                    else
                    {
                        isresponse_received = true;
                    }
                }
            }
            // Same send rule: at least one successful pass and no overflow.
            if (isresponse_received && !isAutupdate_run_stoped)
            {
                if (list_msg?.Count > 0)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.RunTimePacketConfiguration(true, list_msg, QIHelper.CustomEnableRetryControl);
                }
            }
        }

        /// <summary>
        /// Sends a single row as a two-packet sequence: the built packet followed by a sync pulse.
        /// The gap is computed once and no minimum-gap check is made on it.
        /// </summary>
        public void PutCurrentRowQiPacketInformation(QiPacketInfoModel qiPacketInfo)
        {
            List<QiPacket> list_msg = new List<QiPacket>();
            HelperMethods_TPR helperMethods_MPP = new HelperMethods_TPR();

            int b;
            b = qiPacketInfo.PacketStrength.IndexOf('(');

            string send_strength = qiPacketInfo.PacketStrength.Substring(b + 1, 4);

            byte send_strengthbyte = System.Convert.ToByte(send_strength, 16);
            qiPacketInfo.msgType = (MsgType)send_strengthbyte;
            QiPacket qiPacket = null;
            int pktcnt = 0;
            if (qiPacketInfo.PacketCount > 0) pktcnt = (int)qiPacketInfo.PacketCount;
            // Here MSG_SRQ_POSTNEG_TPR also takes T_Interval, and MSG_SRQ_TPR joins the types
            // seeded with T_Recevied.
            if (qiPacketInfo.msgType == MsgType.MSG_SRQ_POSTNEG_TPR_140 || qiPacketInfo.msgType == MsgType.MSG_SRQ_POSTNEG_TPR_133kHz || qiPacketInfo.msgType == MsgType.MSG_SRQ_POSTNEG_TPR || qiPacketInfo.msgType == MsgType.MSG_SRQ_POSTNEG_TPR_128kHz)
            {
                qiPacket = new QiPacket(qiPacketInfo.T_Interval, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.Checksum_Value);
            }
            else if (qiPacketInfo.msgType == MsgType.MSG_BRQ_CrossCheck_TPR ||  qiPacketInfo.msgType == MsgType.MSG_SRQ_TPR || qiPacketInfo.msgType == MsgType.MSG_SRQ_TPR_128kHz || qiPacketInfo.msgType == MsgType.Specific_Request)
            {
                qiPacket = new QiPacket(qiPacketInfo.T_Recevied, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.Checksum_Value);
            }
            else
            {
                qiPacket = new QiPacket(qiPacketInfo.T_Start, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.Checksum_Value);
            }

            qiPacket.packetInd = qiPacketInfo.repetmsgindex;

            if (qiPacketInfo.PayLoad != "")
            {
                List<byte> temp = StaticHelpers.String2ByteList(qiPacketInfo.PayLoad);
                for (int i = 0; i < temp.Count; i++)
                    qiPacket.payload.Add(temp[i]);
            }
            else if (qiPacketInfo.SelectedPacketsPayLoadList.Count > 0) // TPR
            {
                byte[] array = helperMethods_MPP.GetPayLoadByteArray(qiPacketInfo);  // consider individual fields.
                if (array != null && array.Length > 0)
                {
                    qiPacket.payload.AddRange(array);
                }
            }

            if (qiPacketInfo.PreambleCount != 11) // default value we won't be updating.
                qiPacket.PreambleCount = (byte)qiPacketInfo.PreambleCount;
            if (qiPacketInfo.CorruptCheckSum == true)
            {
                // Here the checksum helper receives the packet itself rather than the row model.
                helperMethods_MPP.UpdateChecksumvalue(qiPacket);
                qiPacket.ChucksumMode = CustomChucksumMode.UseAssignedFixedValue; // Custom mode
                qiPacket.Chucksumvalue = (byte)(qiPacket.Chucksumvalue + 0x0F);
            }
            list_msg.Add(qiPacket);
            // list_msg holds exactly one packet at this point, so a sync pulse is always appended.
            // The gap is 250 minus the length of MSG_SRQ_POSTNEG_TPR, the init timeout and the
            // packet's duration. For example, 6, 20 and 14 give 210.
            if (list_msg?.Count == 1)
            {
                double max_intrp = 250 - (EnumHelper.GetMsgLengthfromEnum(MsgType.MSG_SRQ_POSTNEG_TPR) + GlobalParams.QiMediaInitTimeoutInms
                    + helperMethods_MPP.GetPktduration((MsgType)list_msg.First().Header));
                QiPacket packet = new QiPacket(max_intrp, 0, (byte)MsgType.PRU_SYNC_PULSE);
                list_msg.Add(packet);
            }
            if (list_msg?.Count > 0)
            {
                testerAPI.ObjTesterAPI.ObjCommonAPILib.RunTimePacketConfiguration(true, list_msg, QIHelper.CustomEnableRetryControl);
            }
        }

        /// <summary>
        /// MPP single-row send: msgType comes from UpdateMessageType, other types use
        /// runtime_Keystart, and the sync pulse uses the literal 0x19 header.
        /// </summary>
        public void PutCurrentRowQiPacketInformation_MPP(QiPacketInfoModel qiPacketInfo)
        {
            List<QiPacket> list_msg = new List<QiPacket>();
            HelperMethods_MPP_TPR helperMethods_MPP = new HelperMethods_MPP_TPR();

            int b;
            b = qiPacketInfo.PacketStrength.IndexOf('(');

            string send_strength = qiPacketInfo.PacketStrength.Substring(b + 1, 4);

            byte send_strengthbyte = System.Convert.ToByte(send_strength, 16);

            helperMethods_MPP.UpdateMessageType(qiPacketInfo, Convert.ToByte(send_strength, 16));

            // Called after UpdateMessageType, so the check sees the updated msgType, and before
            // the packet is built.
            disableAutoUpdateDuringRunTimeSRQEndNego(qiPacketInfo);
            QiPacket qiPacket = null;
            int pktcnt = 0;
            if (qiPacketInfo.PacketCount > 0) pktcnt = (int)qiPacketInfo.PacketCount;
            if (
                qiPacketInfo.msgType == (MsgType)MSG_ID.MSG_MPP_SRQ_POSTNEG || qiPacketInfo.msgType == MsgType.MSG_SRQ_POSTNEG_TPR
                )
            {
                qiPacket = new QiPacket(qiPacketInfo.T_Interval, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.Checksum_Value);
            }
            else if (qiPacketInfo.msgType == MsgType.Specific_Request || qiPacketInfo.msgType == MsgType.MSG_SRQ_TPR || qiPacketInfo.msgType == MsgType.MSG_BRQ_CrossCheck_TPR)
            {
                qiPacket = new QiPacket(qiPacketInfo.T_Recevied, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.Checksum_Value);
            }
            else
            {
                qiPacket = new QiPacket(qiPacketInfo.runtime_Keystart, (byte)pktcnt, send_strengthbyte, (byte)qiPacketInfo.Checksum_Value);
            }

            qiPacket.packetInd = qiPacketInfo.repetmsgindex;

            if (qiPacketInfo.PayLoad != "")
            {
                List<byte> temp = StaticHelpers.String2ByteList(qiPacketInfo.PayLoad);
                for (int i = 0; i < temp.Count; i++)
                    qiPacket.payload.Add(temp[i]);
            }
            else if (qiPacketInfo.SelectedPacketsPayLoadList.Count > 0) // TPR
            {
                byte[] array = helperMethods_MPP.GetPayLoadByteArray(qiPacketInfo);  // consider individual fields.
                if (array != null && array.Length > 0)
                {
                    qiPacket.payload.AddRange(array);
                }
            }

            if (qiPacketInfo.PreambleCount != 11) // default value we won't be updating.
                qiPacket.PreambleCount = (byte)qiPacketInfo.PreambleCount;
            if (qiPacketInfo.CorruptCheckSum == true)
            {
                helperMethods_MPP.UpdateChecksumvalue(qiPacket);
                qiPacket.ChucksumMode = CustomChucksumMode.UseAssignedFixedValue; // Custom mode
                qiPacket.Chucksumvalue = (byte)(qiPacket.Chucksumvalue + 0x0F);
            }
            list_msg.Add(qiPacket);
            if (list_msg?.Count == 1)
            {
                // The budget here uses the length of the MPP post-negotiation SRQ message in place
                // of MSG_SRQ_POSTNEG_TPR.
                double max_intrp = 250 - (EnumHelper.GetMsgLengthfromEnum((MsgType)(MSG_ID.MSG_MPP_SRQ_POSTNEG))
                    + GlobalParams.QiMediaInitTimeoutInms
                    + helperMethods_MPP.GetPktduration((MsgType)list_msg.First().Header));
                QiPacket packet = new QiPacket(max_intrp, 0, 0x19); // PRU sync pulse administers the communication window.uses (byte)0x19 PRU sync pulse byte value.
                list_msg.Add(packet);
            }
            if (list_msg?.Count > 0)
            {
                testerAPI.ObjTesterAPI.ObjCommonAPILib.RunTimePacketConfiguration(true, list_msg, QIHelper.CustomEnableRetryControl);
            }
        }

        /// <summary>
        /// Turns off the SRQ end-negotiation autoupdate when a proprietary SRQ row has a non-empty
        /// value in a field of type MSG_TPR_Prop_SRQ. It passes the current enable flag and false.
        /// Only fields of that type reach SelectedValue.Equals, and a null SelectedValue among them
        /// would throw NullReferenceException.
        /// </summary>
        public void disableAutoUpdateDuringRunTimeSRQEndNego(QiPacketInfoModel qiPacketInfo)
        {
            //if somebody comment out and increases exisitng parameter then autoupdate should be disabled.
            //If existing paramter are reduced and non existing paramter are added , cmds needs to be sent
            if (qiPacketInfo.msgType == MsgType.MSG_TPR_Prop_SRQ)
            {
                if (qiPacketInfo.SelectedPacketsPayLoadList.Find(x => x.FieldEnumName == FieldType.MSG_TPR_Prop_SRQ && !x.SelectedValue.Equals("")) != null)
                    testerAPI.ObjTesterAPI.AutoUpdate_SRQ_EndNeg_Cnt_MPP(LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled_TPR_128kHz, false);
            }
        }
        /// <summary>
        /// Controller overload: one qualifying row anywhere in RunTime is enough, and the call is
        /// made once no matter how many rows qualify.
        /// </summary>
        public void disableAutoUpdateDuringRunTimeSRQEndNego(QiControllerInfoModel qiPacketInfo)
        {
            //if somebody comment out and increases exisitng parameter then autoupdate should be disabled.
            //If existing paramter are reduced and non existing paramter are added , cmds needs to be sent
            if (qiPacketInfo.RunTime.Any(x => x.msgType == MsgType.MSG_TPR_Prop_SRQ && x.SelectedPacketsPayLoadList.Find(y => y.FieldEnumName == FieldType.MSG_TPR_Prop_SRQ && !y.SelectedValue.Equals("")) != null))
            {
                testerAPI.ObjTesterAPI.AutoUpdate_SRQ_EndNeg_Cnt_MPP(LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled_TPR_128kHz, false);
            }
        }

        /// <summary>
        /// Copies the ambient and coil temperatures held by PacketDataManager, rounded to two
        /// decimals with Math.Round's default midpoint-to-even rule.
        /// </summary>
        public LoadRampTemperatureReadingsModel GetLoadRampTemperatureReadings()
        {
            LoadRampTemperatureReadingsModel loadRampTemperatureReadingsModel = new LoadRampTemperatureReadingsModel();
            loadRampTemperatureReadingsModel.AmbientTempInLoad = Math.Round(FWAppObj.FWHost.PacketDataManager._AMbTemp, 2);
            loadRampTemperatureReadingsModel.CoilTempInLoad = Math.Round(FWAppObj.FWHost.PacketDataManager._Coiltemp, 2);
            return loadRampTemperatureReadingsModel;
        }

        /// <summary>
        /// Reads rectified voltage and current together in one LSADC register read and derives the
        /// received power from them.
        /// </summary>
        public RxCoilRectifiedReadingsModel GetRxCoilRectifiedReadings()
        {
            RxCoilRectifiedReadingsModel rxCoilRectifiedReadingsModel = new RxCoilRectifiedReadingsModel();

            QIAPIEngine QIengine = QIAPIEngine.GetQIAPIEngine();

            List<LSADC_DataRead> ReadChLSADC = QIengine.m_CommonAPIcontroller.ReadLSADCregisters(new List<MeasurementChannels> { MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current });

            // A null or empty read returns the model with none of its readings set.
            if (ReadChLSADC?.Count > 0)
            {
                LSADC_DataRead VoltageValue = ReadChLSADC.Find(x => x.m_Channel == MeasurementChannels.Rectified_Voltage);
                LSADC_DataRead CurrentValue = ReadChLSADC.Find(x => x.m_Channel == MeasurementChannels.Rectified_Current);

                // A channel missing from the read leaves that reading at the model's initial
                // value.
                if (VoltageValue != null)
                    rxCoilRectifiedReadingsModel.RectifiedVoltage = Math.Round(VoltageValue.dValue, 4);

                if (CurrentValue != null)
                    rxCoilRectifiedReadingsModel.RectifiedCurrent = Math.Round(CurrentValue.dValue, 4);

                // Power is the product of the already rounded values, rounded again. For example,
                // 5.1234 V × 0.5 A = 2.5617. It is computed even when one channel was missing.
                rxCoilRectifiedReadingsModel.RxPower = Math.Round(rxCoilRectifiedReadingsModel.RectifiedVoltage * rxCoilRectifiedReadingsModel.RectifiedCurrent, 4);
            }
            return rxCoilRectifiedReadingsModel;
        }

        /// <summary>
        /// Picks the modulation label from the coil type selected in firmware. Coil types not
        /// listed leave CoilModulation unset. DC_DC mode ignores the coil type and also sets
        /// CoilModulation_360.
        /// </summary>
        public ModulatorModel GetModulatorValues(string Freq)
        {
            ModulatorModel modulatorModel = new ModulatorModel();

            if (QIHelper.QIAppmode != QIAppMode.DC_DC)
            {
                if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_RC)
                {
                    modulatorModel.CoilModulation = "22nF";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Mini_L_RC)
                {
                    modulatorModel.CoilModulation = "33ohms";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_Mopa_E)
                {
                    modulatorModel.CoilModulation = "10nF";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_Mopa_R)
                {
                    modulatorModel.CoilModulation = "10nF";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_RC1)
                {
                    modulatorModel.CoilModulation = "22nF";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_WPR_019)
                {
                    modulatorModel.CoilModulation = "82ohms";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_BPR_019)
                {
                    modulatorModel.CoilModulation = "22nF";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_BPR_009)
                {
                    modulatorModel.CoilModulation = "33ohms";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_BPR_01112)
                {
                    modulatorModel.CoilModulation = "33ohms";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_BPR_Mutualblue)
                {
                    modulatorModel.CoilModulation = "33ohms";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_PP5)
                {
                    modulatorModel.CoilModulation = "22nF";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Mini_L_WPT_001219)
                {
                    modulatorModel.CoilModulation = "33ohms";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_WPT_001219)
                {
                    modulatorModel.CoilModulation = "22nF";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_PP3)
                {
                    modulatorModel.CoilModulation = "60ohms";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Mini_L_WPT_001219_R2)
                {
                    modulatorModel.CoilModulation = "22nF";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_BPR_018)
                {
                    modulatorModel.CoilModulation = "60ohms";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_EPC_WPR)
                {
                    modulatorModel.CoilModulation = "60ohms";
                }
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.Coil_L_PP7_174kHzPRU)
                {
                    modulatorModel.CoilModulation = "22nF";
                }
            }
            else
            {
                modulatorModel.CoilModulation = "33nF";
                modulatorModel.CoilModulation_360 = "ASK_DC_Mod";
            }
            return modulatorModel;
        }
    }
}
