/*
 * Decodes the payload bytes of received packets into lists of QIMsgElement records, each holding a
 * decoded-field tag, a raw value, a scaled value, a display string, a ByteInd position and a
 * bit-range label. Both MPP_MessageDecoder overloads test msgType against a first-match chain,
 * sometimes by its integer value, and append the chosen decoder's list to the message's
 * iMsgElements. Each decoder first checks PktByteList.Count against the bytes it reads and returns
 * an empty list when the packet is too short. The instance field MaximumPowerValue is written by
 * Configuration and SRQ/PTx decoding and read by both received-power decoders, so the order in
 * which one instance sees packets changes their scaled output. Several decoders also read or set
 * static QIHelper and PacketDataManager state, which links their results to packets decoded
 * earlier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using ElteNor;
using System.Windows.Forms;

namespace ElteNor.MPP
{
    public class NonMPPPacketDataDecoder
    {
        /// <summary>
        /// Reference power used to scale received-power packets. Its default of 5 holds until
        /// ConfigurationPacketDecode_V13 replaces it with a value derived from power class and
        /// maximum power, or an SRQ/PTx request replaces it with half its six-bit parameter.
        /// ReceivedPowerEight multiplies by it directly and ReceivedPowerSixteen caps it at 15
        /// first. Because it lives on the instance and persists between calls, a separate decoder
        /// instance starts again at 5.
        /// </summary>
        double MaximumPowerValue = 5;
        /// <summary>
        /// Sets the same default of 5 as the field initializer, so a fresh decoder scales received
        /// power against 5 until a Configuration or SRQ/PTx packet has been decoded on it.
        /// </summary>
        public NonMPPPacketDataDecoder()
        {
            MaximumPowerValue = 5;
        }

        /// <summary>
        /// Decodes each message of the list in index order through the same dispatch chain as the
        /// single-message overload. Because every message goes through this one instance, a
        /// Configuration packet earlier in the list changes how later received-power packets are
        /// scaled. Results are added with AddRange, so decoding a message that already holds
        /// elements adds a second set rather than replacing the first. An empty list leaves nothing
        /// changed.
        /// </summary>
        public void MPP_MessageDecoder(List<QIMsg> qIMsgs)
        {
            for (int i = 0; i < qIMsgs.Count; i++)
            {
                // The first matching branch wins and later branches are not tested. Some types are
                // matched through an int cast of msgType instead of a MsgType member. A message
                // whose type matches no branch keeps its iMsgElements unchanged, without an error.
                if (qIMsgs[i].msgType == MsgType.Signal_Strength)
                    qIMsgs[i].iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.End_Power_Transfer)
                    qIMsgs[i].iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Control_Error)
                    qIMsgs[i].iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Charge_Status)
                    qIMsgs[i].iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Power_Control_Hold_off)
                    qIMsgs[i].iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Configuration)
                    qIMsgs[i].iMsgElements.AddRange(ConfigurationPacketDecode_V13(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType._8_bit_Received_Power)
                    qIMsgs[i].iMsgElements.AddRange(ReceivedPowerEight(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Identification)
                    qIMsgs[i].iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Proprietary0 || qIMsgs[i].msgType == MsgType.Proprietary1 || qIMsgs[i].msgType == MsgType.Proprietary2
                    || qIMsgs[i].msgType == MsgType.Proprietary3 || qIMsgs[i].msgType == MsgType.CustomProprietary0 || qIMsgs[i].msgType == MsgType.CustomProprietary1
                    || qIMsgs[i].msgType == MsgType.CustomProprietary2 || qIMsgs[i].msgType == MsgType.CustomProprietary3 || qIMsgs[i].msgType == MsgType.CustomProprietary4
                    || (int)qIMsgs[i].msgType == 0x84 || (int)qIMsgs[i].msgType == 0xA4 || (int)qIMsgs[i].msgType == 0xC4
                    || (int)qIMsgs[i].msgType == 0xE2)
                    qIMsgs[i].iMsgElements.AddRange(ProprietaryPackets(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.WPID_MSB || qIMsgs[i].msgType == MsgType.CustomWPID)
                    qIMsgs[i].iMsgElements.AddRange(WPIDDecode(qIMsgs[i]));
                else if ((int)qIMsgs[i].msgType == 0x81)
                    qIMsgs[i].iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.General_Request)
                    qIMsgs[i].iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Specific_Request)
                    qIMsgs[i].iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs[i]));
                else if ((int)qIMsgs[i].msgType == 0xFC31)
                    qIMsgs[i].iMsgElements.AddRange(ReceivedPowerSixteen(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Renegotiate)
                    qIMsgs[i].iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.FOD_Status)
                    qIMsgs[i].iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs[i]));
                else if ((int)qIMsgs[i].msgType == 0xFF31)
                    qIMsgs[i].iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs[i]));
                else if ((int)qIMsgs[i].msgType == 0xFF00)
                    qIMsgs[i].iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs[i]));
                else if ((int)qIMsgs[i].msgType == 0xFF30)
                    qIMsgs[i].iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.DataS_request_message_from_Mobile
                    || qIMsgs[i].msgType == MsgType.DataS_request_message_from_Mobile_ACK
                    || qIMsgs[i].msgType == MsgType.Auxillary_Data_Transport_Client
                    || qIMsgs[i].msgType == MsgType.Auxillary_Data_Transport_Client_ACK
                    || qIMsgs[i].msgType == MsgType.Auxillary_Data_Transport_TX
                    || qIMsgs[i].msgType == MsgType.Auxillary_Data_Transport_TX_ACK
                    || qIMsgs[i].msgType == MsgType.ADT_Server_descriptor
                    || qIMsgs[i].msgType == MsgType.ADT_Server_descriptor_ACK
                    || qIMsgs[i].msgType == MsgType.ADT_Request_digests
                    || qIMsgs[i].msgType == MsgType.ADT_Request_digests_ACK
                    || qIMsgs[i].msgType == MsgType.ADT_Client_descriptor
                    || qIMsgs[i].msgType == MsgType.ADT_Client_descriptor_ACK
                    || qIMsgs[i].msgType == MsgType.ADT_Read
                    || qIMsgs[i].msgType == MsgType.ADT_Read_ACK)
                    qIMsgs[i].iMsgElements.AddRange(Auxilary_Data_Transport(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.ADT_Control)
                    qIMsgs[i].iMsgElements.AddRange(Auxilary_Data_control(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.ADT_Response)
                    qIMsgs[i].iMsgElements.AddRange(Data_Stream_response(qIMsgs[i]));
                else if ((int)qIMsgs[i].msgType == 0xE4
                    || (int)qIMsgs[i].msgType == 0xE5
                    || (int)qIMsgs[i].msgType == 0xE6
                    || (int)qIMsgs[i].msgType == 0xE7
                    || (int)qIMsgs[i].msgType == 0xE8
                    || (int)qIMsgs[i].msgType == 0xE9
                    || (int)qIMsgs[i].msgType == 0xEA
                    || (int)qIMsgs[i].msgType == 0xEB
                    || (int)qIMsgs[i].msgType == 0xEC
                    || (int)qIMsgs[i].msgType == 0xED
                    || (int)qIMsgs[i].msgType == 0xEE
                    || (int)qIMsgs[i].msgType == 0xEF
                    || (int)qIMsgs[i].msgType == 0xF0
                    || (int)qIMsgs[i].msgType == 0xF1
                    || (int)qIMsgs[i].msgType == 0xF2)
                    qIMsgs[i].iMsgElements.AddRange(ReservedDataPacket(qIMsgs[i]));
                else if ((int)qIMsgs[i].msgType == 0xFE4)
                    qIMsgs[i].iMsgElements.AddRange(UnknownPacket(qIMsgs[i]));
                else if ((int)qIMsgs[i].msgType == 0xFF32)
                    qIMsgs[i].iMsgElements.AddRange(PowerTransmitterExtendedCapabilityPacketDecode(qIMsgs[i]));

            }
        }

        /// <summary>
        /// Runs the same dispatch chain as the list overload on one message, with the same branches
        /// in the same order. Any branch added, removed or reordered in one overload needs the same
        /// change here to keep both overloads giving the same elements for the same packet.
        /// </summary>
        public void MPP_MessageDecoder(QIMsg qIMsgs)
        {
                if (qIMsgs.msgType == MsgType.Signal_Strength)
                    qIMsgs.iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs));
                else if (qIMsgs.msgType == MsgType.End_Power_Transfer)
                    qIMsgs.iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs));
                else if (qIMsgs.msgType == MsgType.Control_Error)
                    qIMsgs.iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs));
                else if (qIMsgs.msgType == MsgType.Charge_Status)
                    qIMsgs.iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs));
                else if (qIMsgs.msgType == MsgType.Power_Control_Hold_off)
                    qIMsgs.iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs));
                else if (qIMsgs.msgType == MsgType.Configuration)
                    qIMsgs.iMsgElements.AddRange(ConfigurationPacketDecode_V13(qIMsgs));
                else if (qIMsgs.msgType == MsgType._8_bit_Received_Power)
                    qIMsgs.iMsgElements.AddRange(ReceivedPowerEight(qIMsgs));
                else if (qIMsgs.msgType == MsgType.Identification)
                    qIMsgs.iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs));
                else if (qIMsgs.msgType == MsgType.Proprietary0 || qIMsgs.msgType == MsgType.Proprietary1 || qIMsgs.msgType == MsgType.Proprietary2
                    || qIMsgs.msgType == MsgType.Proprietary3 || qIMsgs.msgType == MsgType.CustomProprietary0 || qIMsgs.msgType == MsgType.CustomProprietary1
                    || qIMsgs.msgType == MsgType.CustomProprietary2 || qIMsgs.msgType == MsgType.CustomProprietary3 || qIMsgs.msgType == MsgType.CustomProprietary4
                    || (int)qIMsgs.msgType == 0x84 || (int)qIMsgs.msgType == 0xA4 || (int)qIMsgs.msgType == 0xC4
                    || (int)qIMsgs.msgType == 0xE2)
                    qIMsgs.iMsgElements.AddRange(ProprietaryPackets(qIMsgs));
                else if (qIMsgs.msgType == MsgType.WPID_MSB || qIMsgs.msgType == MsgType.CustomWPID)
                    qIMsgs.iMsgElements.AddRange(WPIDDecode(qIMsgs));
                else if ((int)qIMsgs.msgType == 0x81)
                    qIMsgs.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs));
                else if (qIMsgs.msgType == MsgType.General_Request)
                    qIMsgs.iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs));
                else if (qIMsgs.msgType == MsgType.Specific_Request)
                    qIMsgs.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs));
                else if ((int)qIMsgs.msgType == 0xFC31)
                    qIMsgs.iMsgElements.AddRange(ReceivedPowerSixteen(qIMsgs));
                else if (qIMsgs.msgType == MsgType.Renegotiate)
                    qIMsgs.iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs));
                else if (qIMsgs.msgType == MsgType.FOD_Status)
                    qIMsgs.iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs));
                else if ((int)qIMsgs.msgType == 0xFF31)
                    qIMsgs.iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs));
                else if ((int)qIMsgs.msgType == 0xFF00)
                    qIMsgs.iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs));
                else if ((int)qIMsgs.msgType == 0xFF30)
                    qIMsgs.iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs));
                else if (qIMsgs.msgType == MsgType.DataS_request_message_from_Mobile
                    || qIMsgs.msgType == MsgType.DataS_request_message_from_Mobile_ACK
                    || qIMsgs.msgType == MsgType.Auxillary_Data_Transport_Client
                    || qIMsgs.msgType == MsgType.Auxillary_Data_Transport_Client_ACK
                    || qIMsgs.msgType == MsgType.Auxillary_Data_Transport_TX
                    || qIMsgs.msgType == MsgType.Auxillary_Data_Transport_TX_ACK
                    || qIMsgs.msgType == MsgType.ADT_Server_descriptor
                    || qIMsgs.msgType == MsgType.ADT_Server_descriptor_ACK
                    || qIMsgs.msgType == MsgType.ADT_Request_digests
                    || qIMsgs.msgType == MsgType.ADT_Request_digests_ACK
                    || qIMsgs.msgType == MsgType.ADT_Client_descriptor
                    || qIMsgs.msgType == MsgType.ADT_Client_descriptor_ACK
                    || qIMsgs.msgType == MsgType.ADT_Read
                    || qIMsgs.msgType == MsgType.ADT_Read_ACK)
                    qIMsgs.iMsgElements.AddRange(Auxilary_Data_Transport(qIMsgs));
                else if (qIMsgs.msgType == MsgType.ADT_Control)
                    qIMsgs.iMsgElements.AddRange(Auxilary_Data_control(qIMsgs));
                else if (qIMsgs.msgType == MsgType.ADT_Response)
                    qIMsgs.iMsgElements.AddRange(Data_Stream_response(qIMsgs));
                else if ((int)qIMsgs.msgType == 0xE4
                    || (int)qIMsgs.msgType == 0xE5
                    || (int)qIMsgs.msgType == 0xE6
                    || (int)qIMsgs.msgType == 0xE7
                    || (int)qIMsgs.msgType == 0xE8
                    || (int)qIMsgs.msgType == 0xE9
                    || (int)qIMsgs.msgType == 0xEA
                    || (int)qIMsgs.msgType == 0xEB
                    || (int)qIMsgs.msgType == 0xEC
                    || (int)qIMsgs.msgType == 0xED
                    || (int)qIMsgs.msgType == 0xEE
                    || (int)qIMsgs.msgType == 0xEF
                    || (int)qIMsgs.msgType == 0xF0
                    || (int)qIMsgs.msgType == 0xF1
                    || (int)qIMsgs.msgType == 0xF2)
                    qIMsgs.iMsgElements.AddRange(ReservedDataPacket(qIMsgs));
                else if ((int)qIMsgs.msgType == 0xFE4)
                    qIMsgs.iMsgElements.AddRange(UnknownPacket(qIMsgs));
                else if ((int)qIMsgs.msgType == 0xFF32)
                    qIMsgs.iMsgElements.AddRange(PowerTransmitterExtendedCapabilityPacketDecode(qIMsgs));       
        }
        /// <summary>
        /// Turns an auxiliary data transport packet into elements. When static QIHelper.ADCData
        /// equals ADCDataControl.IDSequence, byte 1 and possibly bytes 2 to 4 are first decoded as
        /// authentication header fields chosen by the low nibble of byte 1. After that, every byte
        /// from start_index up to but not including the last one is emitted as raw ADT data. With
        /// any other ADCData value the header step is skipped and the raw loop starts at byte 1.
        /// </summary>
        public List<QIMsgElement> Auxilary_Data_Transport(QIMsg qIMsg)
        {

            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            // A packet of one byte or fewer produces an empty list, because both the header fields
            // and the raw loop need at least byte 1.
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                // start_index marks the first byte the raw loop may emit. Each authentication
                // branch advances it past the bytes it has decoded, so those bytes are not emitted
                // a second time as ADT data.
                int start_index = 1;
                #region
                // The same bytes decode differently depending on the static ADCData value at call
                // time, so the result depends on what has set that value before this packet
                // arrives.
                if (QIHelper.ADCData == ADCDataControl.IDSequence)
                {
                    bits = "[7:4]";
                    start_index = 2;
                    // The high nibble of byte 1 is the protocol version and the low nibble, read
                    // next, selects the authentication kind. For example byte 1 = 0x13 gives
                    // version 1 and option 3.
                    int curValue = ((qIMsg.PktByteList[1] >> 4) & 0x0F);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.AuthProtocolVersion, curValue, curValue, "Auth Protocol Ver:" + curValue.ToString(), ByteInd.OneByte, bits));

                    bits = "[3:0]";
                    byte AuthOption = Convert.ToByte(qIMsg.PktByteList[1] & 0x0F);
                    // The named reserved options and every option from 12 to 15 produce one
                    // Reserved element and no further fields, with start_index left at 2 so the
                    // raw loop picks up from byte 2.
                    if (AuthOption == (byte)ADCAuthInformation.NA || AuthOption == (byte)ADCAuthInformation.Reserved1 
                        || AuthOption == (byte)ADCAuthInformation.Reserved2 || AuthOption == (byte)ADCAuthInformation.Reserved3 
                        || AuthOption == (byte)ADCAuthInformation.Reserved4 
                        ||(AuthOption >= 12 && AuthOption <=0x0F))
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, AuthOption, AuthOption, "Reserved", ByteInd.OneByte, bits));
                    else if (AuthOption == (byte)ADCAuthInformation.digest)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Auth_digest_request, AuthOption, AuthOption, "Digests", ByteInd.OneByte, bits));
                        // Digest slot masks are decoded only when byte 2 exists. Its high nibble
                        // gives the populated mask and its low nibble the returned mask, and
                        // start_index moves to 3.
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            bits = "[7:4]";
                            start_index = 3;
                            int curValue2 = ((qIMsg.PktByteList[2] >> 4) & 0x0F);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message2, curValue2, curValue2, "Slots_Populated_Mask: " + curValue2.ToString(), ByteInd.TwoByte, bits));
                            bits = "[3:0]";
                            int curValue3 = (qIMsg.PktByteList[2] & 0x0F);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message3, curValue3, curValue3, "Slots_Returned_Mask:" + curValue3.ToString(), ByteInd.TwoByte, bits));
                        }

                    }
                    else if (AuthOption == (byte)ADCAuthInformation.Certificate)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Auth_Certificate, AuthOption, AuthOption, "Certificate", ByteInd.OneByte, bits));
                    }
                    else if (AuthOption == (byte)ADCAuthInformation.Challenge_Auth)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Auth_Challenge_Auth, AuthOption, AuthOption, "Challenge_Auth", ByteInd.OneByte, bits));
                        // These fields are decoded only when at least four bytes exist. Byte 2
                        // supplies both nibble fields and byte 3 the hash byte, and start_index
                        // moves to 4.
                        if (qIMsg.PktByteList.Count > 3)
                        {
                            bits = "[7:4]";
                            start_index = 4;
                            int curValue3 = ((qIMsg.PktByteList[2] >> 4) & 0x0F);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message5, curValue3, curValue3, "Maximum_Authentication_Protocol_Version: " + curValue3.ToString(), ByteInd.TwoByte, bits));
                            bits = "[3:0]";
                            int curValue2 = (qIMsg.PktByteList[2] & 0x0F);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message2, curValue2, curValue2, "Slots_Populated_Mask:" + curValue2.ToString(), ByteInd.TwoByte, bits));
                            bits = "[7:0]";
                            curValue3 = (qIMsg.PktByteList[3]);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message6, curValue3, curValue3, "Certificate_Chain_Hash_LSB: " + curValue3.ToString(), ByteInd.ThreeByte, bits));
                        }

                    }
                    else if (AuthOption == (byte)ADCAuthInformation.ERROR)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Auth_Error, AuthOption, AuthOption, "Error", ByteInd.OneByte, bits));
                        // Error code and error data come from bytes 2 and 3 as whole bytes, only
                        // when both exist, and start_index moves to 4.
                        if (qIMsg.PktByteList.Count > 3)
                        {
                            bits = "[7:0]";
                            start_index = 4;
                            int curValue2 = (qIMsg.PktByteList[2]);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message8, curValue2, curValue2, "Error_Code: " + curValue2.ToString(), ByteInd.TwoByte, bits));
                            int curValue3 = (qIMsg.PktByteList[3]);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message9, curValue3, curValue3, "Error_Data:" + curValue3.ToString(), ByteInd.TwoByte, bits));
                        }

                    }
                    else if (AuthOption == (byte)ADCAuthInformation.Get_Digests)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Auth_Get_Digests, AuthOption, AuthOption, "Get_Digests", ByteInd.OneByte, bits));
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            bits = "[7:4]";
                            start_index = 3;
                            int curValue2 = ((qIMsg.PktByteList[2] >> 4) & 0x0F);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, curValue2, curValue2, "Reserved", ByteInd.TwoByte, bits));
                            bits = "[3:0]";
                            int curValue3 = (qIMsg.PktByteList[2] & 0x0F);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message10, curValue3, curValue3, "Slot Mask:" + curValue3.ToString(), ByteInd.TwoByte, bits));
                        }
                    }
                    else if (AuthOption == (byte)ADCAuthInformation.Get_Certificate)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Auth_Get_Certificate, AuthOption, AuthOption, "Get_Certificate", ByteInd.OneByte, bits));
                        // Needs five bytes. Byte 2 is split into three, three and two bits: for
                        // example 0xA7 (1010 0111) gives an offset high part of 5, a length high
                        // part of 1 and slot 3. Bytes 3 and 4 supply the low offset and length
                        // bytes, and start_index moves to 5.
                        if (qIMsg.PktByteList.Count > 4)
                        {
                            start_index = 5;
                            bits = "[7:5]";
                            int curValue2 = ((qIMsg.PktByteList[2] >> 5) & 0x07);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message11, curValue2, curValue2, "OffsetA8:" + curValue2.ToString(), ByteInd.TwoByte, bits));
                            bits = "[4:2]";
                            curValue2 = ((qIMsg.PktByteList[2] >> 2) & 0x07);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message12, curValue2, curValue2, "LengthA8: " + curValue2.ToString(), ByteInd.TwoByte, bits));
                            bits = "[1:0]";
                            curValue2 = (qIMsg.PktByteList[2] & 0x03);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message13, curValue2, curValue2, "Slot No : " + curValue2.ToString(), ByteInd.TwoByte, bits));
                            bits = "[7:0]";
                            curValue2 = (qIMsg.PktByteList[3]);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message14, curValue2, curValue2, "Offset70: " + curValue2.ToString(), ByteInd.ThreeByte, bits));
                            curValue2 = (qIMsg.PktByteList[4]);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message15, curValue2, curValue2, "Length70: " + curValue2.ToString(), ByteInd.FourByte, bits));
                        }
                    }
                    else if (AuthOption == (byte)ADCAuthInformation.Challenge)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Auth_challange, AuthOption, AuthOption, "Challenge", ByteInd.OneByte, bits));
                        // When byte 2 exists, its top six bits are reported as reserved and its
                        // low two bits as the slot number, and start_index moves to 3.
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            start_index = 3;
                            bits = "[7:2]";
                            int curValue2 = ((qIMsg.PktByteList[2] >> 2) & 0x3F);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, curValue2, curValue2, "Reserved", ByteInd.TwoByte, bits));
                            bits = "[1:0]";
                            curValue2 = (qIMsg.PktByteList[2] & 0x03);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Message13, curValue2, curValue2, "Slot_Number: " + curValue2.ToString(), ByteInd.TwoByte, bits));
                        }

                    }
                }
                #endregion
                // The authentication branches leave bits at other ranges, so it is reset before
                // the raw loop labels whole bytes.
                bits = "[7:0]";
                // The loop stops one byte short of the end, so the last byte is never emitted. For
                // example Count 6 with no authentication header emits bytes 1 to 4. Each element's
                // position is the byte index cast to ByteInd.
                for (int i = start_index; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Auxilary_Data_Transport, qIMsg.PktByteList[i], qIMsg.PktByteList[i],
                         "ADT Data : " + qIMsg.PktByteList[i].ToString(), (ByteInd)i, bits));
                }

            }
            return qIMsgElements;
        }
        /// <summary>
        /// Decodes an auxiliary data control packet. Bits 7:3 of byte 1 pick a control value that
        /// is labelled with an ADCDataControl name. When byte 2 exists, bits 2:0 of byte 1 are
        /// joined with byte 2 into an 11-bit parameter.
        /// </summary>
        public List<QIMsgElement> Auxilary_Data_control(QIMsg qIMsg)
        {

            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:3]";
                byte MSB = qIMsg.PktByteList[1];
                // For example byte 1 = 0x2D (0010 1101) gives control value 5 and low bits 5.
                byte curValue = (byte)((MSB >> 3) & 0x1F);
                // Named values get their own names. A value inside the proprietary range is
                // labelled with the PROPRIETARY_MIN name whatever its exact value, while the raw
                // number stays in the element. Anything else is labelled NONEandReady.
                if (curValue == (byte)ADCDataControl.NONEandBusy)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.RequestVal, curValue, curValue, ADCDataControl.NONEandBusy.ToString(), ByteInd.OneByte, bits));
                else if (curValue == (byte)ADCDataControl.IDSequence)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.RequestVal, curValue, curValue, ADCDataControl.IDSequence.ToString(), ByteInd.OneByte, bits));
                else if (curValue == (byte)ADCDataControl.MFR)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.RequestVal, curValue, curValue, ADCDataControl.MFR.ToString(), ByteInd.OneByte, bits));
                else if (curValue >= (byte)ADCDataControl.PROPRIETARY_MIN && curValue <= (byte)ADCDataControl.PROPRIETARY_MAX)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.RequestVal, curValue, curValue, ADCDataControl.PROPRIETARY_MIN.ToString(), ByteInd.OneByte, bits));
                else
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.RequestVal, curValue, curValue, ADCDataControl.NONEandReady.ToString(), ByteInd.OneByte, bits));

                // The low three bits are saved here because MSB is reused for byte 2 just below.
                byte LSB = (byte)(MSB & 0x07);
                bits = "[2:0]";
                if (qIMsg.PktByteList.Count > 2)
                {
                    MSB = qIMsg.PktByteList[2];
                    // Byte 2 is read only when present. For example, low bits 0x5 and byte 2
                    // 0x20 give 0x520, which is 1312.
                    int curValue1 = ((LSB << 8) | MSB);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.AuxilaryDataControlParam, curValue1, curValue1, "Parameter", ByteInd.ThreeFiveBytes, bits));
                }

            }
            return qIMsgElements;
        }
        /// <summary>
        /// Reports byte 1 as the charge status. The value 255 gets a fixed text saying the load has
        /// no battery; any other value is shown in hex without padding, so 5 becomes "0x5" and 100
        /// becomes "0x64".
        /// </summary>
        public List<QIMsgElement> ChargeStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                byte curValue = qIMsg.PktByteList[1];
                string msg = "Charge Status Value : 0x" + curValue.ToString("X");
                if (curValue == 255)
                    msg = "Charge Status : load does not contain battery";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ChargeStatus, curValue, curValue, msg, ByteInd.OneByte, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Decodes a configuration packet of at least six bytes, reading bytes 1 to 5 through
        /// ByteInd positions. As a side effect it replaces MaximumPowerValue, which changes how
        /// every later received-power packet on this instance is scaled. A shorter packet returns
        /// an empty list and leaves MaximumPowerValue unchanged.
        /// </summary>
        public List<QIMsgElement> ConfigurationPacketDecode_V13(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 5)
            {
                string bits = "[7:6]";

                /* MSB Starts here*/
                byte MSB = qIMsg.PktByteList[(int)ByteInd.OneByte];
                // The top two bits of byte 1 are the power class and act as a power-of-ten
                // exponent in the computation below.
                byte PowerClass = (byte)((MSB >> 6) & 0x03);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_class1, PowerClass, PowerClass, "Power Class :" + PowerClass.ToString(), ByteInd.OneByte, bits));

                bits = "[5:0]";
                byte Present_Max_Power = (byte)(MSB & 0x3F);
                // Maximum power is value / 2 × 10^class, rounded to two places. For example byte 1
                // = 0x4A gives class 1 and value 10, so 10 / 2 × 10 = 50 W. Class 0 with value 10
                // gives 5 W, the same as the default.
                MaximumPowerValue = Math.Round(Present_Max_Power / 2.0 * Math.Pow(10, PowerClass), 2);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Val, Present_Max_Power, MaximumPowerValue,
                     "Maximum Power Value :" + MaximumPowerValue.ToString() + "W",
                    ByteInd.OneByte, bits));

                bits = "[7:0]";

                /*Second byte Starts here*/
                MSB = qIMsg.PktByteList[(int)ByteInd.TwoByte];
                // Byte 2 is reported whole as reserved without being split into fields.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, MSB, MSB, "Reserved", ByteInd.TwoByte, bits));

                /*Third Byte Starts Here*/
                bits = "[7:7]";
                // Byte 3 holds single-bit flags in bits 7 to 3 and a three-bit count in bits 2:0,
                // each emitted as its own element.
                MSB = qIMsg.PktByteList[(int)ByteInd.ThreeByte];
                byte ZERO = (byte)((MSB >> 7) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Zero, ZERO, ZERO, "ZERO", ByteInd.ThreeByte, bits));
                bits = "[6:6]";
                byte Authentication = (byte)((MSB >> 6) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication, Authentication, Authentication, "Authentication", ByteInd.ThreeByte, bits));
                bits = "[5:5]";
                byte Reserved1 = (byte)((MSB >> 5) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, Reserved1, Reserved1, "Reserved", ByteInd.ThreeByte, bits));


                bits = "[4:4]";
                byte OutofBand = (byte)((MSB >> 4) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.OutofBand, OutofBand, OutofBand, "OutofBand", ByteInd.ThreeByte, bits));

                bits = "[3:3]";
                byte ZERO2 = (byte)((MSB >> 3) & 0x01);

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Zero, ZERO2, ZERO2, "ZERO", ByteInd.ThreeByte, bits));

                bits = "[2:0]";
                byte Count = (byte)(MSB & 0x07);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Count, Count, Count, "Count: " + Count.ToString(), ByteInd.ThreeByte, bits));

                /*FourthByte Starts Here*/
                bits = "[7:3]";

                MSB = qIMsg.PktByteList[(int)ByteInd.FourByte];

                // Window size and offset are counts of 4 ms steps, and the scaled value holds
                // milliseconds. For example byte 4 = 0x42 gives size 8 (32 ms) and offset 2 (8
                // ms).
                byte WindowSize = (byte)((MSB >> 3) & 0x1F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Window_Size, WindowSize, WindowSize * 4, "Window size :" + (WindowSize * 4) + "mSecs",
                    ByteInd.FourByte, bits));

                bits = "[2:0]";
                byte WindowOffset = (byte)(MSB & 0x07);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Window_Offset, WindowOffset, WindowOffset * 4, "Window Offset :" + (WindowOffset * 4) + "mSecs",
                    ByteInd.ThreeByte, bits));


                bits = "[7:7]";
                /*Fifth Byte Starts Here*/

                MSB = qIMsg.PktByteList[(int)ByteInd.FiveByte];
                // Bit 7 of byte 5 is shown as NEG enabled when set and disabled when clear. The
                // rest of byte 5 holds polarity, depth, buffer size and the dup bit.
                byte NEG = (byte)((MSB >> 7) & 0x01);
                string negstatus = "";

                if (NEG == 0)
                    negstatus = "NEG: Disabled";
                else
                    negstatus = "NEG: Enabled";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Neg, NEG, NEG, negstatus, ByteInd.FiveByte, bits));

                bits = "[6:6]";
                byte Polarity = (byte)((MSB >> 6) & 0x01);
                string polarity;
                if (Polarity == 0)

                    polarity = "Polarity: Positive";
                else
                    polarity = "Polarity: Negative";

                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Foreign_Object_Detection_Polarity, Polarity, Polarity, polarity, ByteInd.FiveByte, bits));

                bits = "[5:4]";
                byte Depth = (byte)((MSB >> 4) & 0x03);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Depth, Depth, Depth, "Depth: " + Depth.ToString(), ByteInd.FiveByte, bits));

                bits = "[3:1]";
                // The buffer size is kept as its raw three-bit code here, while the transmitter
                // capability decoder turns the same kind of field into 16 × 2^n for display.
                byte BufferSize = (byte)((MSB >> 1) & 0x07);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Buffer_Size, BufferSize, BufferSize, "Buffer Size", ByteInd.FiveByte, bits));

                bits = "[0:0]";
                byte Dup = (byte)(MSB & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Dup, Dup, Dup, "Dup", ByteInd.FiveByte, bits));

            }
            return qIMsgElements;
        }
        /// <summary>
        /// Byte 1 goes through StaticHelpers.ConvertTwosComplementByteToInteger instead of being
        /// used as an unsigned byte, so the raw and scaled fields and the text all carry the
        /// converted integer.
        /// </summary>
        public List<QIMsgElement> ControlErrorPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                int ControlErrorValue = StaticHelpers.ConvertTwosComplementByteToInteger(qIMsg.PktByteList[1]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Control_Error_Value, ControlErrorValue, ControlErrorValue, "Control Error Value : " + ControlErrorValue.ToString(), ByteInd.OneByte, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Maps byte 1 to a DSR_Response label; any unmatched value is labelled Unknown while the
        /// raw byte is kept. It also writes the message's MsgDesc from an enum cast of the same
        /// byte.
        /// </summary>
        public List<QIMsgElement> Data_Stream_response(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                byte curValue = qIMsg.PktByteList[1];
                if (curValue == (byte)DSR_Response.NAK)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DataStreamResponse, curValue, curValue, DSR_Response.NAK.ToString(), ByteInd.OneByte, bits));
                else if (curValue == (byte)DSR_Response.NAK_Retransmission_Request)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DataStreamResponse, curValue, curValue, DSR_Response.NAK_Retransmission_Request.ToString(), ByteInd.OneByte, bits));
                else if (curValue == (byte)DSR_Response.ACK)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DataStreamResponse, curValue, curValue, DSR_Response.ACK.ToString(), ByteInd.OneByte, bits));
                else if (curValue == (byte)DSR_Response.Busy)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DataStreamResponse, curValue, curValue, DSR_Response.Busy.ToString(), ByteInd.OneByte, bits));
                else
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DataStreamResponse, curValue, curValue, DSR_Response.Unknown.ToString(), ByteInd.OneByte, bits));

                // Enum.ToString on a value with no defined member returns its digits, so for an
                // unmatched byte MsgDesc holds a number while the element text says Unknown.
                qIMsg.MsgDesc = ((DSR_Response)curValue).ToString();
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Turns the reason code in byte 1 into text. Codes 0 to 13 have fixed texts, with 7 and 9
        /// marked reserved. Code 14 depends on the application mode, and every code above 14 is
        /// reserved. Msg starts empty and exactly one branch appends to it.
        /// </summary>
        public List<QIMsgElement> EndPowerTransferPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                byte curValue = qIMsg.PktByteList[1];
                #region
                string Msg = "";
                if (curValue == 0)
                    Msg += "EPT null";
                else if (curValue == 1)
                    Msg += "Charge Complete";
                else if (curValue == 2)
                    Msg += "Internal fault";
                else if (curValue == 3)
                    Msg += "Over Temperature";
                else if (curValue == 4)
                    Msg += "Over Voltage";
                else if (curValue == 5)
                    Msg += "Over Current";
                else if (curValue == 6)
                    Msg += "Battery Failure";
                else if (curValue == 7)
                    Msg += "Reserved";
                else if (curValue == 8)
                    Msg += "No Response";
                else if (curValue == 9)
                    Msg += "Reserved";
                else if (curValue == 10)
                    Msg += "Abort Negotiation";
                else if (curValue == 11)
                    Msg += "Restart Power Transfer";
                else if (curValue == 12)
                    Msg += "Re-ping";
                else if (curValue == 13)
                    Msg += "EPT RFID/NFC";
                else if ((curValue == 14))
                {
                    // Code 14 is shown as the NFC-tag reason only while QIHelper.QIAppmodeTPT is
                    // EPTDueToNFCTagDectect, and as reserved in any other mode.
                    if (QIHelper.QIAppmodeTPT == QIAppMode.EPTDueToNFCTagDectect)
                        Msg += "EPT ptxnfc";
                    else
                        Msg += "Reserved";
                }
                else
                    Msg += "Reserved";
                #endregion
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndPowerTransferValue, curValue, curValue, Msg, ByteInd.OneByte, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Requires more than eight bytes, then emits every byte from index 1 up to but not
        /// including the last as a two-digit hex UniqueIdentifier element. A packet of eight bytes
        /// or fewer returns an empty list.
        /// </summary>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                string bits = "[7:0]";

                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    // ToString("X") gives a single digit for values up to 0x0F, so the extra "0"
                    // keeps every byte two digits wide: 0x0A shows as "0x0A" and 0xAB as "0xAB".
                    if (qIMsg.PktByteList[i] <= 0x0f)
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.UniqueIdentifier, qIMsg.PktByteList[i], qIMsg.PktByteList[i],
                            "0x0" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, bits));
                    else
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.UniqueIdentifier, qIMsg.PktByteList[i], qIMsg.PktByteList[i],
                            "0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, bits));
                }
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Needs three bytes. Bits 1:0 of byte 1 give the type, bits 7:2 are reported as reserved,
        /// and byte 2 is support data. The support-data text is joined without a separator, so 32
        /// shows as "FOD Support data32".
        /// </summary>
        public List<QIMsgElement> FODStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string bits = "[7:2]";
                byte MSB = qIMsg.PktByteList[1];
                byte MSB2_Bits_7_to_2 = (byte)((MSB >> 2) & 0x3F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, MSB2_Bits_7_to_2, MSB2_Bits_7_to_2, "Reserved", ByteInd.OneByte, bits));

                bits = "[1:0]";
                byte MSB2_Bits_1_to_0 = (byte)(MSB & 0x03);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FODType, MSB2_Bits_1_to_0, MSB2_Bits_1_to_0, "Type : " + MSB2_Bits_1_to_0.ToString(), ByteInd.OneByte, bits));

                bits = "[7:0]";
                MSB = qIMsg.PktByteList[2];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FOD_support_data, MSB, MSB, "FOD Support data" + MSB.ToString(), ByteInd.TwoByte, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Reports byte 1 of a general request as a decimal request value without mapping it to a
        /// name.
        /// </summary>
        public List<QIMsgElement> GeneralRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                byte curValue = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.RequestVal, curValue, curValue, "Request : " + curValue.ToString(), ByteInd.OneByte, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Decodes an identification packet of at least eight bytes. Besides emitting elements, it
        /// can set the static spec version that ReceivedPowerEight reads, and it can mark the
        /// calibration phase completed depending on the offline coil type. A shorter packet changes
        /// no static state.
        /// </summary>
        public List<QIMsgElement> IdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 7)
            {
                string bits = "[7:4]";

                byte MSB = qIMsg.PktByteList[1];
                byte MajorVersion = (byte)((MSB >> 4) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.MajorVer, MajorVersion, MajorVersion, "Major version :" + MajorVersion.ToString(), ByteInd.OneByte, bits));

                bits = "[3:0]";
                byte MinorVersion = (byte)(MSB & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.MinorVer, MinorVersion, MinorVersion, "Minor version : " + MinorVersion.ToString(), ByteInd.OneByte, bits));
                // Minor versions 0 to 3 select a spec version. Any other minor version leaves the
                // previous QI_Spec_VersionTPT in place, so received-power display follows
                // whichever version was set before.
                if (MinorVersion == 0)
                    QIHelper.QI_Spec_VersionTPT = QISpecVersion.V12;
                if (MinorVersion == 1)
                    QIHelper.QI_Spec_VersionTPT = QISpecVersion.V_1_3;
                if (MinorVersion == 2)
                    QIHelper.QI_Spec_VersionTPT = QISpecVersion.V14;
                if (MinorVersion == 3)
                    QIHelper.QI_Spec_VersionTPT = QISpecVersion.V15;

                // The flag is set when the coil type is at or below RXTYPE_PMA, inside the guide
                // range from BEGIN to END inclusive, or equal to PC_TYPE. It is only ever set to
                // true here, never cleared. The test compares CoilType values as integers, so it
                // relies on the numeric order of those members.
                if (!((int)FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate > (int)CoilType.RXTYPE_PMA && ((int)FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate < (int)CoilType.RXTYPE_GUIDETRANSTYPE_BEGIN ||
                   (int)FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate > (int)CoilType.RXTYPE_GUIDETRANSTYPE_END)) || FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate==CoilType.PC_TYPE)
                    QIHelper.IsCalibrationPhaseCompleted = true;
                bits = "[7:0]";
                MSB = qIMsg.PktByteList[2];
                // The manufacturer code is big-endian from bytes 2 and 3, and PadLeft keeps four
                // hex digits. For example 0x00 then 0x2A shows as "0x002A".
                uint curValue = ((uint)MSB << 8 | qIMsg.PktByteList[3]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ManufactureCode, (int)curValue, curValue, "Manufacturer Code : 0x" + curValue.ToString("X").PadLeft(4, '0'), ByteInd.TwentySix, bits));

                /*5th and 6th byte started here*/
                bits = "[7:7]";
                byte MSB2 = qIMsg.PktByteList[4];
                // Bit 7 of byte 4 is the Ext flag. The remaining seven bits become the top of the
                // device identifier built below.
                byte Ext = (byte)((MSB2 >> 7) & 0x01);
                byte MSB2_Bits_6_to_0 = (byte)(MSB2 & 0x7F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Ext, Ext, Ext, "Ext : " + Ext.ToString(), ByteInd.ThirtyByte, bits));

                bits = "[6:0]";
                byte MSB2_mid1 = qIMsg.PktByteList[5];
                byte MSB2_mid2 = qIMsg.PktByteList[6];
                byte LSB2 = qIMsg.PktByteList[7];
                // For example bytes 4 to 7 = 0x81 0x02 0x03 0x04 give Ext 1 and identifier
                // 0x01020304. Because bit 7 is masked off, the value is at most 0x7FFFFFFF, so the
                // int cast cannot go negative.
                curValue = ((uint)MSB2_Bits_6_to_0 << 24 | (uint)MSB2_mid1 << 16 | (uint)MSB2_mid2 << 8 | LSB2);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Basic_Device_identifier, (int)curValue, curValue, "Basic Device Identifier: 0x" + curValue.ToString("X"), ByteInd.ThirtyByte, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Shows byte 1 directly as the hold-off time in milliseconds, with no scaling.
        /// </summary>
        public List<QIMsgElement> PowerControlHoldoffPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                byte curValue = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PowerControlHoldoffValue, curValue,
                     curValue, "Power Control Hold-off Time : " + curValue.ToString() + " milli seconds", ByteInd.OneByte, bits));
            }
            return qIMsgElements;

        }
        /// <summary>
        /// Unlike the other decoders it has no length check and emits byte 0 itself as a
        /// Proprietary_Data element, so PktByteList must hold at least one byte. The loop then
        /// emits bytes 1 up to but not including the last as payload in uppercase hex.
        /// </summary>
        public List<QIMsgElement> ProprietaryPackets(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            String bits = "[7:0]";
            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_Data, qIMsg.PktByteList[0], qIMsg.PktByteList[0], "Proprietary_byte: 0x" + qIMsg.PktByteList[0].ToString("X").ToUpper(), ByteInd.Zero, bits));
            for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
            {
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_Payload, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Proprietary_Payload: 0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Scales byte 1 as a fraction of 128 of MaximumPowerValue, rounded to two places. For
        /// example 64 with the default 5 gives 2.5 W. When the spec version is V12, the element
        /// keeps the raw byte and shows it with a percent sign. Otherwise the scaled value shows in
        /// watts.
        /// </summary>
        public List<QIMsgElement> ReceivedPowerEight(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            double ReceivedPowerValue = 0;
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                byte curValue = qIMsg.PktByteList[1];
                // QI_Spec_VersionTPT is static and set by IdentificationPacketDecode, so the
                // display form depends on the identification packet seen before this one.
                if (QIHelper.QI_Spec_VersionTPT == QISpecVersion.V12)
                {
                    ReceivedPowerValue = Math.Round((curValue / 128.0) * MaximumPowerValue, 2);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, curValue, curValue, "Received Power Value : " + curValue.ToString() + "%", ByteInd.OneByte, bits));
                }
                else
                {
                    ReceivedPowerValue = Math.Round((curValue / 128.0) * MaximumPowerValue, 2);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, curValue, ReceivedPowerValue, "Received Power Value : " + ReceivedPowerValue.ToString() + "W", ByteInd.OneByte, bits));
                }
                // Marks calibration completed for every received-power packet with a payload byte,
                // whatever the spec version.
                QIHelper.IsCalibrationPhaseCompleted = true;
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Needs four bytes. Bits 2:0 of byte 1 give an operating-mode code labelled RP/0 to RP/4,
        /// and any other code is labelled reserved. Bytes 2 and 3 form a big-endian 16-bit value
        /// scaled against the capped maximum power.
        /// </summary>
        public List<QIMsgElement> ReceivedPowerSixteen(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string bits = "[7:3]";
                byte MSB = qIMsg.PktByteList[1];
                byte MSB1_Bits_7_to_3 = (byte)((MSB >> 3) & 0x1F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, MSB1_Bits_7_to_3, MSB1_Bits_7_to_3, "Reserved", ByteInd.OneByte, bits));

                byte MSB1_Bits_2_to_0 = (byte)(MSB & 0x07);

                bits = "[2:0]";
                if (MSB1_Bits_2_to_0 == (byte)ADC_Operating_mode_STATUS.RP0)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Adc_Operating_mode_Status, MSB1_Bits_2_to_0, MSB1_Bits_2_to_0, "RP/0 : ", ByteInd.OneByte, bits));
                else if (MSB1_Bits_2_to_0 == (byte)ADC_Operating_mode_STATUS.RP1)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Adc_Operating_mode_Status, MSB1_Bits_2_to_0, MSB1_Bits_2_to_0, "RP/1 : ", ByteInd.OneByte, bits));
                else if (MSB1_Bits_2_to_0 == (byte)ADC_Operating_mode_STATUS.RP2)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Adc_Operating_mode_Status, MSB1_Bits_2_to_0, MSB1_Bits_2_to_0, "RP/2 : ", ByteInd.OneByte, bits));
                else if (MSB1_Bits_2_to_0 == (byte)ADC_Operating_mode_STATUS.RP3)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Adc_Operating_mode_Status, MSB1_Bits_2_to_0, MSB1_Bits_2_to_0, "RP/3 : ", ByteInd.OneByte, bits));
                else if (MSB1_Bits_2_to_0 == (byte)ADC_Operating_mode_STATUS.RP4)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Adc_Operating_mode_Status, MSB1_Bits_2_to_0, MSB1_Bits_2_to_0, "RP/4 : ", ByteInd.OneByte, bits));
                else
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Adc_Operating_mode_Status, MSB1_Bits_2_to_0, MSB1_Bits_2_to_0, "Reserved", ByteInd.OneByte, bits));

                // Only modes RP0 and RP4 mark the calibration phase completed. The other modes
                // leave the flag as it was.
                if ((MSB1_Bits_2_to_0 == (byte)ADC_Operating_mode_STATUS.RP0) || (MSB1_Bits_2_to_0 == (byte)ADC_Operating_mode_STATUS.RP4))
                    QIHelper.IsCalibrationPhaseCompleted = true;

                bits = "[7:0]";
                MSB = qIMsg.PktByteList[2];
                uint curValue = ((uint)MSB << 8 | qIMsg.PktByteList[3]);

                // The reference is limited to 15 W, so a configured 50 W still scales as 15.
                double maxPower = MaximumPowerValue;
                if (maxPower > 15)
                    maxPower = 15;

                // value / 32768 × reference, rounded to three places. For example 0x4000 (16384)
                // gives 7.5 when the reference is capped at 15, or 2.5 with the default 5.
                double ReceivedPowerValue = Math.Round((curValue / 32768.0) * maxPower, 3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, (int)curValue,
                     ReceivedPowerValue, "Estimated Received Power Value : " + ReceivedPowerValue.ToString(), ByteInd.TwentySix, bits));
            }
            return qIMsgElements;

        }
        /// <summary>
        /// Clears the static renegotiation-completed flag before any length check, so even a
        /// one-byte packet resets it. It also clears the restricted-mode flag when the application
        /// mode is Readconfigrationpacket. When byte 1 exists, it is emitted as a reserved request
        /// value.
        /// </summary>
        public List<QIMsgElement> RenegotiatePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            QIHelper.IsRenegotiationPhaseCompleted = false;
            if (QIHelper.QIAppmodeTPT == QIAppMode.Readconfigrationpacket)
                QIHelper.isMPPRestrictedmode = false;

            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                byte curValue = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.RequestVal, curValue,
                     curValue, "Reserved :" + curValue.ToString(), ByteInd.OneByte, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Reports byte 1 as the signal strength in decimal, without scaling.
        /// </summary>
        public List<QIMsgElement> SignalStrengthPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                byte curValue = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Signal_Strength_value, curValue, curValue, "Signal Strength Value : " + curValue.ToString(), ByteInd.OneByte, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Needs three bytes: byte 1 selects the request kind and byte 2 carries its parameter. The
        /// first chain labels the kind, with named values in the SRQ_EN to SRQ_RCS range, 0x07 to
        /// 0xEF as reserved and 0xF0 to 0xFF as proprietary; a value in none of these ranges gets
        /// no label element. The second chain decodes byte 2 according to the kind, and two kinds
        /// also change state.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                byte MSB = qIMsg.PktByteList[1];
                byte LSB = qIMsg.PktByteList[2];
                string bits = "[7:0]";
                if (MSB >= (byte)SpecificRequestField_1_3.SRQ_EN && MSB <= (byte)SpecificRequestField_1_3.SRQ_RCS)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SRQInformationField, MSB, MSB,
                        ((SpecificRequestField_1_3)MSB).ToString(), ByteInd.OneByte, bits));
                else if (MSB > 0x06 && MSB <= 0xEF)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SRQInformationField, MSB, MSB, "Reserved", ByteInd.OneByte, bits));
                else if (MSB >= 0xF0 && MSB <= 0xFF)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SRQInformationField, MSB, MSB, "Proprietary", ByteInd.OneByte, bits));

                if (MSB == (byte)SpecificRequestField_1_3.SRQ_EN)
                {
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SRQParameterValue, LSB, LSB, "SRQ/en : " + LSB.ToString(), ByteInd.TwoByte, bits));
                    // Any SRQ/en request marks the MPP negotiation phase completed in static
                    // state, whatever parameter byte it carries.
                    QIHelper.isMPPNegPhaseCompleted = true;
                }
                else if (MSB == (byte)SpecificRequestField_1_3.SRQ_GP)
                {
                    bits = "[7:6]";
                    byte reserved1 = (byte)((LSB >> 6) & 0x03);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved1, reserved1, "Reserved", ByteInd.TwoByte, bits));
                    bits = "[5:0]";
                    // The low six bits count half units. For example 0x1E (30) gives 15, and the
                    // "#0.##" format drops trailing zeros so it shows as "15".
                    byte Guaranteed_Power = (byte)((LSB) & 0x3F);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Guaranteed_Power_Value, Guaranteed_Power, Guaranteed_Power * 0.5, "Guaranteed Power Value : " + (Guaranteed_Power * 0.5).ToString("#0.##"), ByteInd.TwoByte, bits));
                }
                else if (MSB == (byte)SpecificRequestField_1_3.SRQ_RPH)
                {
                    bits = "[7:0]";
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Packet_Header, LSB, LSB, "Received Power Packet Header : " + LSB.ToString(), ByteInd.TwoByte, bits));
                }
                else if (MSB == (byte)SpecificRequestField_1_3.SRQ_FOD)
                {
                    bits = "[7:3]";
                    byte reserved1 = (byte)((LSB >> 3) & 0x01F);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved1, reserved1, "Reserved", ByteInd.TwoByte, bits));

                    bits = "[2:2]";
                    byte FOD_Detect_Polarity = (byte)((LSB >> 2) & 0x01);
                    string msg;
                    if (FOD_Detect_Polarity == 0)
                        msg = "Polarity : Default";
                    else
                        msg = "Polarity : Reserved";

                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Foreign_Object_Detection_Polarity, FOD_Detect_Polarity, FOD_Detect_Polarity, msg, ByteInd.TwoByte, bits));

                    bits = "[1:0]";
                    byte FOD_depth = (byte)((LSB) & 0x03);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Depth, FOD_depth, FOD_depth, "Depth : " + FOD_depth.ToString(), ByteInd.TwoByte, bits));
                }
                else if (MSB == (byte)SpecificRequestField_1_3.SRQ_PTx)
                {
                    bits = "[7:6]";
                    byte reserved1 = (byte)((LSB >> 6) & 0x03);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved1, reserved1, "Reserved", ByteInd.TwoByte, bits));

                    bits = "[5:0]";
                    byte new_Reference_Power = (byte)((LSB) & 0x3F);
                    // Replaces MaximumPowerValue with half the six-bit value, so every later
                    // received-power packet on this instance scales against it. For example 0x14
                    // (20) sets it to 10.
                    MaximumPowerValue = Math.Round(new_Reference_Power * 0.5, 2);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NewReferencePower, new_Reference_Power, new_Reference_Power * 0.5,
                         " New Reference power value is :" + (new_Reference_Power * 0.5).ToString("#0.##"), ByteInd.TwoByte, bits));
                }
                else if (MSB == (byte)SpecificRequestField_1_3.SRQ_REP)
                {
                    bits = "[7:6]";
                    byte reserved1 = (byte)((LSB >> 6) & 0x03);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved1, reserved1, "Reserved", ByteInd.TwoByte, bits));

                    bits = "[5:0]";
                    byte New_Re_Ping_value = (byte)((LSB) & 0x3F);
                    // The text shows the raw value and value × 0.2 joined without a separator. For
                    // example 10 gives "10" followed by "T_reping : 2".
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SRQ_RE_Ping_value, New_Re_Ping_value, New_Re_Ping_value, "SRQ/Re-Ping value : " + New_Re_Ping_value.ToString("#0.##") + "T_reping : " + (New_Re_Ping_value * 0.2).ToString("#0.##"), ByteInd.TwoByte, bits));
                }
                else if (MSB == (byte)SpecificRequestField_1_3.SRQ_RCS)
                {
                    bits = "[7:0]";
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, LSB,
                        LSB, " SRQ/RCS : " + LSB.ToString(), ByteInd.TwoByte, bits));
                }
                else if ((MSB > 0x07) && (MSB < 0xEF))
                {
                    bits = "[7:0]";
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, LSB, LSB, "Reserved : " + LSB.ToString(), ByteInd.TwoByte, bits));
                }
                else if (MSB >= 0xF0 && MSB <= 0xFF)
                {
                    bits = "[7:0]";
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_Data, LSB, LSB, "Proprietary : " + LSB.ToString(), ByteInd.TwoByte, bits));
                }
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Needs four bytes. Bytes 1 to 3 form a big-endian 24-bit WPID, so 0x12 0x34 0x56 gives
        /// 0x123456. When six or more bytes exist, bytes 4 and 5 form a 16-bit CRC field element as
        /// well.
        /// </summary>
        public List<QIMsgElement> WPIDDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                /*0x28*/
                string bits = "[7:0]";
                byte MSB1_Bits_7_to_0 = qIMsg.PktByteList[1];
                byte MSB2_Bits_7_to_0 = qIMsg.PktByteList[2];
                byte LSB_Bits_7_to_0 = qIMsg.PktByteList[3];
                uint curValue = ((uint)MSB1_Bits_7_to_0 << 16 | (uint)MSB2_Bits_7_to_0 << 8 | LSB_Bits_7_to_0);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.WPID, (int)curValue, curValue, "WPID : 0x" + curValue.ToString("X"), ByteInd.ThirtyOne, bits));

                /*0x29*/

                if (qIMsg.PktByteList.Count > 5)
                {
                    byte LSB_Bits_7_to_0_1 = qIMsg.PktByteList[4];
                    byte LSB_Bits_7_to_0_2 = qIMsg.PktByteList[5];
                    curValue = ((uint)LSB_Bits_7_to_0_1 << 8 | LSB_Bits_7_to_0_2);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.CRCField, (int)curValue, curValue, "CRC: 0x" + curValue.ToString("X"), ByteInd.ThirtyTwo, bits));
                }
            }
            return qIMsgElements;

        }
        /// <summary>
        /// Emits every byte from index 1 up to but not including the last as reserved data in
        /// decimal. Both return paths hand back the same list, which is empty for a packet of one
        /// byte or fewer.
        /// </summary>
        public List<QIMsgElement> ReservedDataPacket(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, qIMsg.PktByteList[i], qIMsg.PktByteList[i],
                                                      "Reserved Data : " + qIMsg.PktByteList[i].ToString(), (ByteInd)i, bits));
                }
                return qIMsgElements;
            }
            else
                return qIMsgElements;
        }
        /// <summary>
        /// Works like ReservedDataPacket, emitting bytes 1 up to but not including the last, but
        /// labels them as unknown data.
        /// </summary>
        public List<QIMsgElement> UnknownPacket(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, qIMsg.PktByteList[i], qIMsg.PktByteList[i],
                                                       "Unknown Data : " + qIMsg.PktByteList[i].ToString(), (ByteInd)i, bits));
                }
                return qIMsgElements;
            }
            else
                return qIMsgElements;
        }
        /// <summary>
        /// Emits byte 1 as one reserved element and ignores any later bytes.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterDataNotAvailablePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string bits = "[7:0]";
                byte curValue = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, curValue, curValue, " Reserved ", ByteInd.OneByte, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Needs four bytes. Byte 1 gives the major and minor version nibbles. Bytes 2 and 3 form a
        /// big-endian manufacturer code shown in decimal, unlike the hex shown by
        /// IdentificationPacketDecode: 0x01 0x00 shows as "256". It changes no static state.
        /// </summary>
        public List<QIMsgElement> PowerTransferIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string bits = "[7:4]";
                byte MSB1_Bits_7_to_4 = qIMsg.PktByteList[1];
                byte MSB1_Bits_7_to_4_Value = (byte)((MSB1_Bits_7_to_4 >> 4) & 0x0f);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.MajorVer, MSB1_Bits_7_to_4_Value, MSB1_Bits_7_to_4_Value, "Major Version : " + MSB1_Bits_7_to_4_Value.ToString(), ByteInd.OneByte, bits));

                bits = "[3:0]";
                byte MSB1_Bits_3_to_0 = (byte)(MSB1_Bits_7_to_4 & 0x0f);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.MinorVer, MSB1_Bits_3_to_0, MSB1_Bits_3_to_0, "Minor Version : " + MSB1_Bits_3_to_0.ToString(), ByteInd.OneByte, bits));

                bits = "[7:0]";
                MSB1_Bits_7_to_4 = qIMsg.PktByteList[2];
                uint curValue = ((uint)MSB1_Bits_7_to_4 << 8 | qIMsg.PktByteList[3]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ManufactureCode, (int)curValue,
                     curValue, "Manufacturer Code : " + curValue.ToString(), ByteInd.TwentySix, bits));
            }
            return qIMsgElements;

        }
        /// <summary>
        /// Needs four bytes. Bytes 1 and 2 each hold two reserved bits and a six-bit raw power
        /// value. Byte 3 packs the dup, AR and OB flags, a three-bit buffer size code, a WPID
        /// support bit and an NRS bit.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterCapabilityPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {

                string bits = "[7:6]";
                byte MSB1_bits_7_to_6 = qIMsg.PktByteList[1];
                byte reserved1 = (byte)((MSB1_bits_7_to_6 >> 6) & 0x03);
                // The top two bits of byte 1 are tagged Power_class1 but labelled reserved in the
                // text.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_class1, reserved1, reserved1, "Reserved" + reserved1.ToString(), ByteInd.OneByte, bits));
                bits = "[5:0]";
                MSB1_bits_7_to_6 = qIMsg.PktByteList[1];
                byte MSB1_bits_Value = (byte)(MSB1_bits_7_to_6 & 0x3F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Guaranteed_Power_Value, MSB1_bits_Value, MSB1_bits_Value, "Negotiable Load Power : " + MSB1_bits_Value.ToString(), ByteInd.OneByte, bits));

                bits = "[7:6]";
                byte MSB2_bits_7_to_6 = qIMsg.PktByteList[2];
                byte reserved2 = (byte)((MSB2_bits_7_to_6 >> 6) & 0x03);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, reserved2, reserved2, " Reserved " + reserved2.ToString(), ByteInd.TwoByte, bits));
                bits = "[5:0]";
                MSB2_bits_7_to_6 = qIMsg.PktByteList[2];
                byte MSB2_bits_Value = (byte)(MSB2_bits_7_to_6 & 0x3F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Potential_Load_Power, MSB2_bits_Value, MSB2_bits_Value, "Potential Load Power : " + MSB2_bits_Value.ToString(), ByteInd.TwoByte, bits));

                bits = "[7:7]";
                byte MSB3_bits_7 = qIMsg.PktByteList[3];
                byte DUP = (byte)((MSB3_bits_7 >> 7) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Dup, DUP, DUP, "DUP : " + DUP.ToString(), ByteInd.ThreeByte, bits));

                bits = "[6:6]";
                byte AR = (byte)((MSB3_bits_7 >> 6) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication, AR, AR, "AR : " + AR.ToString(), ByteInd.ThreeByte, bits));

                bits = "[5:5]";
                byte OB_ = (byte)((MSB3_bits_7 >> 5) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.OutofBand, OB_, OB_, "OB : " + OB_.ToString(), ByteInd.ThreeByte, bits));

                bits = "[4:2]";
                byte Buffer_Size_ = (byte)((MSB3_bits_7 >> 2) & 0x07);
                // The element keeps the raw three-bit code while the text shows 16 × 2^code. For
                // example code 3 shows 128 and code 0 shows 16.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Buffer_Size, Buffer_Size_, Buffer_Size_, "Buffer size : " + (16 * (int)Math.Pow(2, Buffer_Size_)).ToString(), ByteInd.ThreeByte, bits));

                bits = "[1:1]";
                byte WPIDSUP = (byte)((MSB3_bits_7 >> 1) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.WPID, WPIDSUP, WPIDSUP, "WPID :" + WPIDSUP.ToString(), ByteInd.ThreeByte, bits));

                bits = "[0:0]";
                byte NRS = (byte)(MSB3_bits_7 & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NRS, NRS, NRS, " NRS : " + NRS.ToString(), ByteInd.ThreeByte, bits));
            }
            return qIMsgElements;
        }
        /// <summary>
        /// Needs four bytes. Bytes 1 and 3 are emitted whole as reserved, and byte 2 is split into
        /// a reserved high nibble and the TPS, TDE and TDS fields.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterExtendedCapabilityPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string bits = "[7:0]";
                byte MSB1_bits_7_to_6 = qIMsg.PktByteList[1];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, MSB1_bits_7_to_6, MSB1_bits_7_to_6, "Reserved", ByteInd.OneByte, bits));

                bits = "[7:4]";
                byte MSB1_bits_7_to_6_1 = qIMsg.PktByteList[2];
                byte MSB2_bits_7_to_4 = (byte)((MSB1_bits_7_to_6_1 >> 4) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, MSB2_bits_7_to_4, MSB2_bits_7_to_4, "Reserved", ByteInd.TwoByte, bits));

                bits = "[3:3]";
                MSB1_bits_7_to_6_1 = qIMsg.PktByteList[2];
                byte MSB2_bits_3_1 = (byte)((MSB1_bits_7_to_6_1 >> 3) & 0x01);
                string Msg = "";
                // A single bit is always 0 or 1, so one of the two labels always replaces the
                // empty starting text.
                if (MSB2_bits_3_1 == 1)
                    Msg = "Supported";
                else if (MSB2_bits_3_1 == 0)
                    Msg = "Not Supported";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.TPS_Bits,
                    MSB2_bits_3_1, MSB2_bits_3_1, "TPS(" + Msg + "):" + MSB2_bits_3_1.ToString(), ByteInd.TwoByte, bits));

                bits = "[2:2]";
                MSB1_bits_7_to_6_1 = qIMsg.PktByteList[2];
                byte MSB2_bits_3_2 = (byte)((MSB1_bits_7_to_6_1 >> 2) & 0x01);
                Msg = "";
                if (MSB2_bits_3_2 == 1)
                    Msg = "Executed";
                else if (MSB2_bits_3_2 == 0)
                    Msg = "Not Executed";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.TDE_Bits,
                    MSB2_bits_3_2, MSB2_bits_3_2, "TDE(" + Msg + "):" + MSB2_bits_3_2.ToString(), ByteInd.TwoByte, bits));

                bits = "[1:0]";
                MSB1_bits_7_to_6_1 = qIMsg.PktByteList[2];
                byte MSB2_bits_1_0 = (byte)(MSB1_bits_7_to_6_1 & 0x03);
                Msg = "";
                // The two-bit tag detection field maps 0 to 2 to no, single and multiple tags, and
                // 3 to reserved.
                if (MSB2_bits_1_0 == 0)
                    Msg = "No tag detected";
                else if (MSB2_bits_1_0 == 1)
                    Msg = "Single tag detected";
                else if (MSB2_bits_1_0 == 2)
                    Msg = "Multi tags detected";
                else
                    Msg = "Reserved";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.TDS_Bits,
                    MSB2_bits_1_0, MSB2_bits_1_0, "TDS(" + Msg + "):" + MSB2_bits_1_0.ToString(), ByteInd.TwoByte, bits));

                bits = "[7:0]";
                MSB1_bits_7_to_6_1 = qIMsg.PktByteList[3];
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, MSB1_bits_7_to_6_1, MSB1_bits_7_to_6_1, "Reserved", ByteInd.ThreeByte, bits));
            }
            return qIMsgElements;
        }

    }
}
