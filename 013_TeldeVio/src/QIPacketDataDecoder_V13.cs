/*
 * Turns raw Qi v1.3 packets into lists of labelled fields for display. QIMessageDecoder_V13 reads
 * each message's msgType and appends the output of one per-type decode method to that message's
 * iMsgElements. Each decode method first checks that PktByteList is long enough, then slices bytes
 * into bit fields, pairing each value with a bit-range string such as "[7:4]" and a byte position.
 * The instance fields MaximumPowerValue and IsMaxPowerUpdatedFromCFG carry state between packets:
 * the Configuration packet and the Specific Request reference-power case write them, and both
 * received-power decoders read them. Several decoders also read or set static QIHelper state such
 * as the spec version, app mode, ADC state and calibration flags, so the order in which packets
 * are decoded changes the results.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeldeVio
{
    /// <summary>
    /// Keeps the maximum-power state for one stream of packets. A new instance starts again at 5 W
    /// with the config flag cleared, so packets must go through the same instance for a
    /// Configuration or reference-power packet to affect how later received-power packets are
    /// scaled.
    /// </summary>
    public class QIPacketDataDecoder_V13
    {
        /// <summary>
        /// Scale in watts for received-power packets. It starts at 5 and is replaced by the
        /// Configuration packet's power field or by a Specific Request reference power (type 4).
        /// ReceivedPowerSixteen can also pick a value from rectified power while
        /// IsMaxPowerUpdatedFromCFG is still false.
        /// </summary>
        public double MaximumPowerValue = 5;
        /// <summary>
        /// True once MaximumPowerValue has been set from a packet or by the rectified-power guess.
        /// ReceivedPowerSixteen makes its guess only while this is false. Nothing in this class
        /// sets it back to false after construction, so the guess runs at most once per instance
        /// unless a caller clears the field.
        /// </summary>
        public bool IsMaxPowerUpdatedFromCFG = false;
        /// <summary>
        /// Sets both power fields to their starting values and creates the RectifeidData holder, so
        /// rectifeiddata is not null when ReceivedPowerSixteen first reads it unless a caller
        /// replaces it.
        /// </summary>
        public QIPacketDataDecoder_V13()
        {
            MaximumPowerValue = 5;
            IsMaxPowerUpdatedFromCFG = false;
            rectifeiddata = new RectifeidData();
        }
        /// <summary>
        /// Source of the rectified power that ReceivedPowerSixteen uses to guess the maximum power.
        /// Only RectifedPower is read here, and nothing in this class writes it, so its value comes
        /// from whoever holds the decoder.
        /// </summary>
        public RectifeidData rectifeiddata;
        #region QI V1.3 Message Packet Decoder function

        /// <summary>
        /// Decodes each message in list order. Fields are appended to iMsgElements, not swapped in,
        /// so decoding the same message twice leaves two copies of every field. Order matters
        /// within the list: an Identification packet sets the spec version, and a Configuration
        /// packet sets MaximumPowerValue, before later power packets in the same list are scaled.
        /// </summary>
        public void QIMessageDecoder_V13(List<QIMsg> qIMsgs)
        {
            // Indexing by position keeps the list itself unchanged. Only each message's element
            // list grows.
            for (int i = 0; i < qIMsgs.Count; i++)
            {
                // Any msgType not named in a case, including values added to MsgType later,
                // reaches default and gets no elements.
                switch (qIMsgs[i].msgType)
                {
                    // Each case passes the whole message, header byte included, to its decoder.
                    // Payload fields start at PktByteList index 1.
                    case MsgType.Signal_Strength:
                        qIMsgs[i].iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.End_Power_Transfer:
                        qIMsgs[i].iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.Control_Error:
                        qIMsgs[i].iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.Charge_Status:
                        qIMsgs[i].iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.Power_Control_Hold_off:
                        qIMsgs[i].iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.Configuration:
                        qIMsgs[i].iMsgElements.AddRange(ConfigurationPacketDecode_V13(qIMsgs[i]));
                        break;
                    // The 8-bit power decoder depends on QIHelper.QI_Spec_Version and
                    // MaximumPowerValue, so its output changes with the packets decoded before it.
                    case MsgType._8_bit_Received_Power:
                        qIMsgs[i].iMsgElements.AddRange(ReceivedPowerEight(qIMsgs[i]));
                        break;
                    case MsgType.Identification:
                        qIMsgs[i].iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs[i]));
                        break;
                    // Both WPID halves go to one decoder, which reads the same byte layout
                    // whichever half arrived.
                    case MsgType.WPID_LSB:
                    case MsgType.WPID_MSB:
                        qIMsgs[i].iMsgElements.AddRange(WPIDDecode(qIMsgs[i]));
                        break;
                    case MsgType.Extended_Identification:
                        qIMsgs[i].iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.General_Request:
                        qIMsgs[i].iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.Specific_Request:
                        qIMsgs[i].iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs[i]));
                        break;
                    // The 16-bit power decoder may set MaximumPowerValue from rectified power the
                    // first time it runs, if no packet has set it yet.
                    case MsgType._16_bit_Received_Power:
                        qIMsgs[i].iMsgElements.AddRange(ReceivedPowerSixteen(qIMsgs[i]));
                        break;
                    case MsgType.Renegotiate:
                        qIMsgs[i].iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.FOD_Status:
                        qIMsgs[i].iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.Power_Transmitter_Capability:
                        qIMsgs[i].iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.Power_Transmitter_Data_Not_Available:
                        qIMsgs[i].iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs[i]));
                        break;
                    case MsgType.Power_Transmitter_Identification:
                        qIMsgs[i].iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs[i]));
                        break;
                    // All listed proprietary headers share one generic dump of the header byte and
                    // payload bytes.
                    case MsgType.Proprietary_0xE2:
                    case MsgType.Proprietary_0xC4:
                    case MsgType.Proprietary_0xA4:
                    case MsgType.Proprietary_0x84:
                    case MsgType.Proprietary_0x78:
                    case MsgType.Proprietary_0x68:
                    case MsgType.Proprietary_0x58:
                    case MsgType.Proprietary_0x48:
                    case MsgType.Proprietary_0x38:
                    case MsgType.Proprietary_0x29:
                    case MsgType.Proprietary_0x28:
                    case MsgType.Proprietary_0x19:
                    case MsgType.Proprietary_0x18:
                        qIMsgs[i].iMsgElements.AddRange(ProprietaryPackets(qIMsgs[i]));
                        break;
                    // All ADT variants share one decoder. The layout inside depends on
                    // QIHelper.ADCData, not on which ADT header arrived or whether it is even or
                    // odd.
                    case MsgType.Auxiliary_Data_Transport_1_Even:
                    case MsgType.Auxiliary_Data_Transport_1_Odd:
                    case MsgType.Auxiliary_Data_Transport_2_Even:
                    case MsgType.Auxiliary_Data_Transport_2_Odd:
                    case MsgType.Auxiliary_Data_Transport_3_Even:
                    case MsgType.Auxiliary_Data_Transport_3_Odd:
                    case MsgType.Auxiliary_Data_Transport_4_Even:
                    case MsgType.Auxiliary_Data_Transport_4_Odd:
                    case MsgType.Auxiliary_Data_Transport_5_Even:
                    case MsgType.Auxiliary_Data_Transport_5_Odd:
                    case MsgType.Auxiliary_Data_Transport_6_Even:
                    case MsgType.Auxiliary_Data_Transport_6_Odd:
                    case MsgType.Auxiliary_Data_Transport_7_Even:
                    case MsgType.Auxiliary_Data_Transport_7_Odd:
                    case MsgType.Auxiliary_Data_Transport_12_Even:
                    case MsgType.Auxiliary_Data_Transport_12_Odd:
                    case MsgType.Auxiliary_Data_Transport_21_Even:
                    case MsgType.Auxiliary_Data_Transport_21_Odd:
                    case MsgType.Auxiliary_Data_Transport_27_Even:
                    case MsgType.Auxiliary_Data_Transport_27_Odd:
                        qIMsgs[i].iMsgElements.AddRange(Auxiliary_Data_Transport(qIMsgs[i]));
                        break;
                    case MsgType.Auxiliary_Data_Control:
                        qIMsgs[i].iMsgElements.AddRange(Auxiliary_Data_control(qIMsgs[i]));
                        break;
                    case MsgType.Data_Stream_Response:
                        qIMsgs[i].iMsgElements.AddRange(Data_Stream_response(qIMsgs[i]));
                        break;
                    // Reserved headers are dumped byte by byte, with no meaning given to any
                    // field.
                    case MsgType.Reserved_1:
                    case MsgType.Reserved_2:
                    case MsgType.Reserved_3:
                    case MsgType.Reserved_4:
                    case MsgType.Reserved_5:
                    case MsgType.Reserved_6:
                    case MsgType.Reserved_7:
                    case MsgType.Reserved_8:
                    case MsgType.Reserved_9:
                    case MsgType.Reserved_10:
                    case MsgType.Reserved_11:
                    case MsgType.Reserved_12:
                    case MsgType.Reserved_13:
                    case MsgType.Reserved_14:
                    case MsgType.Reserved_15:
                    case MsgType.Reserved_1A:
                    case MsgType.Reserved_1B:
                    case MsgType.Reserved_1C:
                    case MsgType.Reserved_1D:
                    case MsgType.Reserved_1E:
                    case MsgType.Reserved_1F:
                        qIMsgs[i].iMsgElements.AddRange(ReservedDataPacket(qIMsgs[i]));
                        break;
                    // Unknown messages are dumped with the same byte range as reserved ones, but
                    // with a different label.
                    case MsgType.Unknown:
                        qIMsgs[i].iMsgElements.AddRange(UnknownPacket(qIMsgs[i]));
                        break;
                    case MsgType.Power_Transmitter_Extended_Capability:
                        qIMsgs[i].iMsgElements.AddRange(PowerTransmitterExtendedCapabilityPacketDecode(qIMsgs[i]));
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Same dispatch as the list overload, for a single message. The two switch blocks are
        /// separate copies, so a MsgType added to only one of them decodes in one path and silently
        /// yields nothing in the other.
        /// </summary>
        public void QIMessageDecoder_V13(QIMsg qIMsgs)
        {
            switch (qIMsgs.msgType)
            {
                case MsgType.Signal_Strength:
                    qIMsgs.iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs));
                    break;
                case MsgType.End_Power_Transfer:
                    qIMsgs.iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs));
                    break;
                case MsgType.Control_Error:
                    qIMsgs.iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs));
                    break;
                case MsgType.Charge_Status:
                    qIMsgs.iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs));
                    break;
                case MsgType.Power_Control_Hold_off:
                    qIMsgs.iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs));
                    break;
                case MsgType.Configuration:
                    qIMsgs.iMsgElements.AddRange(ConfigurationPacketDecode_V13(qIMsgs));
                    break;
                case MsgType._8_bit_Received_Power:
                    qIMsgs.iMsgElements.AddRange(ReceivedPowerEight(qIMsgs));
                    break;
                case MsgType.Identification:
                    qIMsgs.iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs));
                    break;
                case MsgType.WPID_MSB:
                case MsgType.WPID_LSB:
                    qIMsgs.iMsgElements.AddRange(WPIDDecode(qIMsgs));
                    break;
                case MsgType.Extended_Identification:
                    qIMsgs.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs));
                    break;
                case MsgType.General_Request:
                    qIMsgs.iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs));
                    break;
                case MsgType.Specific_Request:
                    qIMsgs.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs));
                    break;
                case MsgType._16_bit_Received_Power:
                    qIMsgs.iMsgElements.AddRange(ReceivedPowerSixteen(qIMsgs));
                    break;
                case MsgType.Renegotiate:
                    qIMsgs.iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs));
                    break;
                case MsgType.FOD_Status:
                    qIMsgs.iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs));
                    break;
                case MsgType.Power_Transmitter_Capability:
                    qIMsgs.iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs));
                    break;
                case MsgType.Power_Transmitter_Data_Not_Available:
                    qIMsgs.iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs));
                    break;
                case MsgType.Power_Transmitter_Identification:
                    qIMsgs.iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs));
                    break;
                case MsgType.Proprietary_0xE2:
                case MsgType.Proprietary_0xC4:
                case MsgType.Proprietary_0xA4:
                case MsgType.Proprietary_0x84:
                case MsgType.Proprietary_0x78:
                case MsgType.Proprietary_0x68:
                case MsgType.Proprietary_0x58:
                case MsgType.Proprietary_0x48:
                case MsgType.Proprietary_0x38:
                case MsgType.Proprietary_0x29:
                case MsgType.Proprietary_0x28:
                case MsgType.Proprietary_0x19:
                case MsgType.Proprietary_0x18:
                    qIMsgs.iMsgElements.AddRange(ProprietaryPackets(qIMsgs));
                    break;
                case MsgType.Auxiliary_Data_Transport_1_Even:
                case MsgType.Auxiliary_Data_Transport_1_Odd:
                case MsgType.Auxiliary_Data_Transport_2_Even:
                case MsgType.Auxiliary_Data_Transport_2_Odd:
                case MsgType.Auxiliary_Data_Transport_3_Even:
                case MsgType.Auxiliary_Data_Transport_3_Odd:
                case MsgType.Auxiliary_Data_Transport_4_Even:
                case MsgType.Auxiliary_Data_Transport_4_Odd:
                case MsgType.Auxiliary_Data_Transport_5_Even:
                case MsgType.Auxiliary_Data_Transport_5_Odd:
                case MsgType.Auxiliary_Data_Transport_6_Even:
                case MsgType.Auxiliary_Data_Transport_6_Odd:
                case MsgType.Auxiliary_Data_Transport_7_Even:
                case MsgType.Auxiliary_Data_Transport_7_Odd:
                case MsgType.Auxiliary_Data_Transport_12_Even:
                case MsgType.Auxiliary_Data_Transport_12_Odd:
                case MsgType.Auxiliary_Data_Transport_21_Even:
                case MsgType.Auxiliary_Data_Transport_21_Odd:
                case MsgType.Auxiliary_Data_Transport_27_Even:
                case MsgType.Auxiliary_Data_Transport_27_Odd:
                    qIMsgs.iMsgElements.AddRange(Auxiliary_Data_Transport(qIMsgs));
                    break;
                case MsgType.Auxiliary_Data_Control:
                    qIMsgs.iMsgElements.AddRange(Auxiliary_Data_control(qIMsgs));
                    break;
                case MsgType.Data_Stream_Response:
                    qIMsgs.iMsgElements.AddRange(Data_Stream_response(qIMsgs));
                    break;
                case MsgType.Reserved_1:
                case MsgType.Reserved_2:
                case MsgType.Reserved_3:
                case MsgType.Reserved_4:
                case MsgType.Reserved_5:
                case MsgType.Reserved_6:
                case MsgType.Reserved_7:
                case MsgType.Reserved_8:
                case MsgType.Reserved_9:
                case MsgType.Reserved_10:
                case MsgType.Reserved_11:
                case MsgType.Reserved_12:
                case MsgType.Reserved_13:
                case MsgType.Reserved_14:
                case MsgType.Reserved_15:
                case MsgType.Reserved_1A:
                case MsgType.Reserved_1B:
                case MsgType.Reserved_1C:
                case MsgType.Reserved_1D:
                case MsgType.Reserved_1E:
                case MsgType.Reserved_1F:
                    qIMsgs.iMsgElements.AddRange(ReservedDataPacket(qIMsgs));
                    break;
                case MsgType.Unknown:
                    qIMsgs.iMsgElements.AddRange(UnknownPacket(qIMsgs));
                    break;
                case MsgType.Power_Transmitter_Extended_Capability:
                    qIMsgs.iMsgElements.AddRange(PowerTransmitterExtendedCapabilityPacketDecode(qIMsgs));
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region QI V1.3 All message packet decode

        /// <summary>
        /// Decodes an Auxiliary Data Transport payload. When QIHelper.ADCData is Auth, byte 1
        /// splits into an authentication protocol version nibble and a message-type nibble. Some
        /// message types then decode one to four more header bytes, and h tracks the first index
        /// not yet decoded. Every byte from h up to the one before the last is then emitted as
        /// plain Data. In any other ADC state h stays 1 and the whole payload becomes raw data.
        /// </summary>
        public List<QIMsgElement> Auxiliary_Data_Transport(QIMsg qIMsg)
        {
            // This message transports data provided by the AD Sink of the Receiver to the AD Sink of the Transmitter
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            // A packet holding only its header byte yields an empty list.
            if (qIMsg.PktByteList.Count > 1)
            {
                int hiBit, loBit;
                string abitString = "[7:0]";
                // h is the start index for the raw data loop at the end. Each Auth branch moves it
                // past the header bytes it has already decoded, so no byte is shown both as a
                // field and as raw data.
                int h = 1;
                // ADCData is only read here. Auxiliary_Data_control in this class labels requests
                // but does not write it, so Auth decoding happens only if ADCData was set to Auth
                // outside this class.
                if (QIHelper.ADCData == ADCDataControl.Auth)
                {
                    // For  Auth control state AD header Should be displayed as [7:4],[3:0] and Rest Can be 8bit format
                    abitString = "[7:4]";
                    // Byte 1 is consumed by the two nibbles below, so raw data now starts at index
                    // 2.
                    h = 2;
                    // The upper nibble of byte 1 is the protocol version. For 0x13 this gives
                    // version 1, and the lower nibble 3 selects Challenge_Auth.
                    int Auth_Protocol = ((qIMsg.PktByteList[1] >> 4) & 0x0f);
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication_Protocol_Version, Auth_Protocol, (double)Auth_Protocol, "Auth Protocol Ver:" + Auth_Protocol.ToString(), ByteInd.B0, abitString));
                    abitString = "[3:0]";
                    Auth_Protocol = (qIMsg.PktByteList[1] & 0x0f);
                    // The lower nibble selects the auth message. Values 0, 4 to 6, 8 and 12 to 15
                    // are labelled Reserved and decode nothing more. Values 1, 2, 3, 7, 9, 10 and
                    // 11 each get their own label, and all of these except 2 may read further
                    // header bytes.
                    if (Auth_Protocol == 0x00 || ((Auth_Protocol >= 0x04 && Auth_Protocol <= 0x06) || Auth_Protocol == 0x08 || (Auth_Protocol >= 0x0C && Auth_Protocol <= 0x0F)))
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, Auth_Protocol, (double)Auth_Protocol, "Reserved", ByteInd.B0, abitString));
                    else if (Auth_Protocol == 0x01)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Digests, Auth_Protocol, (double)Auth_Protocol, "Digests", ByteInd.B0, abitString));
                        // Slot Value Not Populated are Not Have length value hence we are adding If(QI Packet Length Grater than 2 means it has Slot_Populated_Mask and Slots_Returned_Mask)
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            abitString = "[7:4]";
                            h = 3;
                            // 0xA3 would give populated mask 0xA (slots 1 and 3 set) and returned
                            // mask 0x3.
                            int Slots_Populated = ((qIMsg.PktByteList[2] >> 4) & 0x0f);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Slots_Populated_Mask, Slots_Populated, (double)Slots_Populated, "Slots_Populated_Mask: " + Slots_Populated.ToString(), ByteInd.B1, abitString));
                            abitString = "[3:0]";
                            int Slots_Returned = (qIMsg.PktByteList[2] & 0x0f);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Slots_Returned_Mask, Slots_Returned, (double)Slots_Returned, "Slots_Returned_Mask:" + Slots_Returned.ToString(), ByteInd.B1, abitString));
                        }
                    }
                    else if (Auth_Protocol == 0x02)
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Certificate, Auth_Protocol, (double)Auth_Protocol, "Certificate", ByteInd.B0, abitString));
                    else if (Auth_Protocol == 0x03)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Challenge_Auth, Auth_Protocol, (double)Auth_Protocol, "Challenge_Auth", ByteInd.B0, abitString));
                        // Challenge_Auth needs at least 4 bytes. Byte 2 gives the maximum protocol
                        // version (upper nibble) and the populated-slot mask (lower nibble), and
                        // byte 3 the low byte of the certificate chain hash. h becomes 4. With
                        // only 3 bytes just the label is added and h stays 2, and the raw loop (i
                        // < 2) then skips byte 2 entirely.
                        if (qIMsg.PktByteList.Count > 3)
                        {
                            abitString = "[7:4]";
                            h = 4;
                            int MaxSupportedAuthProtocolInChallangeAuth = ((qIMsg.PktByteList[2] >> 4) & 0x0f);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Authentication_Protocol_Version, MaxSupportedAuthProtocolInChallangeAuth, (double)MaxSupportedAuthProtocolInChallangeAuth, "Maximum_Authentication_Protocol_Version: " + MaxSupportedAuthProtocolInChallangeAuth.ToString(), ByteInd.B1, abitString));
                            abitString = "[3:0]";
                            int Slots_Populated = (qIMsg.PktByteList[2] & 0x0f);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Slots_Populated_Mask, Slots_Populated, (double)Slots_Populated, "Slots_Populated_Mask:" + Slots_Populated.ToString(), ByteInd.B1, abitString));
                            abitString = "[7:0]";
                            // The same int variable is reused to carry the hash byte. The element
                            // label distinguishes the two values.
                            MaxSupportedAuthProtocolInChallangeAuth = qIMsg.PktByteList[3];
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Certificate_Chain_Hash_LSB, MaxSupportedAuthProtocolInChallangeAuth, (double)MaxSupportedAuthProtocolInChallangeAuth, "Certificate_Chain_Hash_LSB: " + MaxSupportedAuthProtocolInChallangeAuth.ToString(), ByteInd.B2, abitString));
                        }
                    }
                    else if (Auth_Protocol == 0x07)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Error, Auth_Protocol, (double)Auth_Protocol, "Error", ByteInd.B0, abitString));
                        // Error needs at least 4 bytes. Byte 2 is the error code and byte 3 the
                        // error data, each a full byte, and h becomes 4 so neither is repeated as
                        // raw data.
                        if (qIMsg.PktByteList.Count > 3)
                        {
                            abitString = "[7:0]";
                            h = 4;
                            int ErrorCode = qIMsg.PktByteList[2];
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Error_Code, ErrorCode, (double)ErrorCode, "Error_Code: " + ErrorCode.ToString(), ByteInd.B1, abitString));
                            int ErrorData = qIMsg.PktByteList[3];
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Error_Data, ErrorData, (double)ErrorData, "Error_Data:" + ErrorData.ToString(), ByteInd.B1, abitString));
                        }
                    }
                    else if (Auth_Protocol == 0x09)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Get_Digests, Auth_Protocol, (double)Auth_Protocol, "Get_Digests", ByteInd.B0, abitString));
                        // Get_Digests: byte 2's upper nibble is reserved and its lower nibble is
                        // the slot mask. A 3-byte packet sets h to 3 and leaves no raw bytes.
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            abitString = "[7:4]";
                            h = 3;
                            int Reserved = ((qIMsg.PktByteList[2] >> 4) & 0x0f);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, Reserved, (double)Reserved, "Reserved", ByteInd.B1, abitString));
                            abitString = "[3:0]";
                            int Slot_Mask = (qIMsg.PktByteList[2] & 0x0f);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Slot_Mask, Slot_Mask, (double)Slot_Mask, "Slot Mask:" + Slot_Mask.ToString(), ByteInd.B1, abitString));
                        }
                    }
                    else if (Auth_Protocol == 0x0A)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Get_Certificate, Auth_Protocol, (double)Auth_Protocol, "Get_Certificate", ByteInd.B0, abitString));
                        // Get_Certificate needs at least 5 bytes. Byte 2 packs a 3-bit offset, a
                        // 3-bit length and a 2-bit slot: 0xA5 (101 001 01) gives OffsetA8 5,
                        // LengthA8 1 and slot 1. Bytes 3 and 4 carry Offset70 and Length70 as
                        // whole bytes, and h becomes 5.
                        if (qIMsg.PktByteList.Count > 4)
                        {
                            h = 5;
                            abitString = "[7:5]";
                            int CertificateGetter = ((qIMsg.PktByteList[2] >> 5) & 0x07);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.OffsetA8, CertificateGetter, (double)CertificateGetter, "OffsetA8:" + CertificateGetter.ToString(), ByteInd.B1, abitString));
                            abitString = "[4:2]";
                            CertificateGetter = ((qIMsg.PktByteList[2] >> 2) & 0x07);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.LengthA8, CertificateGetter, (double)CertificateGetter, "LengthA8: " + CertificateGetter.ToString(), ByteInd.B1, abitString));
                            abitString = "[1:0]";
                            CertificateGetter = (qIMsg.PktByteList[2] & 0x03);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Slot_Number, CertificateGetter, (double)CertificateGetter, "Slot No : " + CertificateGetter.ToString(), ByteInd.B1, abitString));
                            abitString = "[7:0]";
                            CertificateGetter = (qIMsg.PktByteList[3]);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Offset70, CertificateGetter, (double)CertificateGetter, "Offset70: " + CertificateGetter.ToString(), ByteInd.B2, abitString));
                            CertificateGetter = (qIMsg.PktByteList[4]);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Length70, CertificateGetter, (double)CertificateGetter, "Length70: " + CertificateGetter.ToString(), ByteInd.B3, abitString));
                        }
                    }
                    else if (Auth_Protocol == 0x0B)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Challenge, Auth_Protocol, (double)Auth_Protocol, "Challenge", ByteInd.B0, abitString));
                        // Challenge: byte 2's upper six bits are reserved and its low two bits
                        // give the slot, so 0x02 gives slot 2 and 0xFE also gives slot 2.
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            h = 3;
                            abitString = "[7:2]";
                            int ChallengeParameter = ((qIMsg.PktByteList[2] >> 2) & 0x3f);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, ChallengeParameter, (double)ChallengeParameter, "Reserved", ByteInd.B1, abitString));
                            abitString = "[1:0]";
                            ChallengeParameter = (qIMsg.PktByteList[2] & 0x03);
                            qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Slot_Number, ChallengeParameter, (double)ChallengeParameter, "Slot_Number: " + ChallengeParameter.ToString(), ByteInd.B1, abitString));
                        }
                    }
                }
                // The remaining bytes from h up to, but not including, the last one become Data
                // elements. Each element is tagged with its list index cast to ByteInd; C# allows
                // that cast even where i has no named ByteInd member. Example: a 6-byte packet
                // outside Auth emits bytes 1 to 4.
                abitString = "[7:0]";
                for (int i = h; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Data, (int)qIMsg.PktByteList[i], qIMsg.PktByteList[i], "ADT Data : " + qIMsg.PktByteList[i].ToString(), (ByteInd)i, abitString));
                }
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 3 bytes. The top five bits of byte 1 name the request, and its low three
        /// bits join byte 2 to form an 11-bit parameter. Example: 0x12, 0x34 gives request 2 (Auth)
        /// and parameter (0x2 &lt;&lt; 8) | 0x34 = 0x234 = 564. The decoded request is only
        /// labelled here; it is not stored in QIHelper.ADCData.
        /// </summary>
        public List<QIMsgElement> Auxiliary_Data_control(QIMsg qIMsg)
        {
            // This message controls the flow control.
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string ADCControlData = "[7:3]";
                byte dataToDecode = qIMsg.PktByteList[1]; byte decodedData;
                decodedData = (byte)((dataToDecode >> 3) & 0x1F);
                // Request codes 0, 2 and 5 map to End, Auth and Rst, and 16 to 31 map to Prop.
                // Every other value in 0 to 31 is Reserved. The label is the ADCDataControl member
                // name.
                if (decodedData == 0)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedData, decodedData, ADCDataControl.End.ToString(), ByteInd.B0, ADCControlData));
                else if (decodedData == 2)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedData, decodedData, ADCDataControl.Auth.ToString(), ByteInd.B0, ADCControlData));
                else if (decodedData == 5)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedData, decodedData, ADCDataControl.Rst.ToString(), ByteInd.B0, ADCControlData));
                else if (decodedData >= 16 && decodedData <= 31)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedData, decodedData, ADCDataControl.Prop.ToString(), ByteInd.B0, ADCControlData));
                else
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedData, decodedData, ADCDataControl.Reserved.ToString(), ByteInd.B0, ADCControlData));




                ADCControlData = "[2:0]";
                byte MSB = (byte)((dataToDecode & 0x07));
                dataToDecode = qIMsg.PktByteList[2];
                byte LSB = dataToDecode;
                // Bits [2:0] of byte 1 are the high part and all of byte 2 the low part, so the
                // parameter ranges from 0 to 2047. The element records the range "[2:0]" and
                // position B0_B1, since it spans both bytes.
                int ParamRequested = ((MSB << 8) | LSB);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request_Parameter, ParamRequested, (double)ParamRequested, "Parameter", ByteInd.B0_B1, ADCControlData));

            }
            return qIMsgElements;
        }

        /// <summary>
        /// Byte 1 is shown in hex without padding. 0xFF gets the no-battery label, and every other
        /// value is shown as is, so 100 shows as "0x64" and 5 as "0x5".
        /// </summary>
        public List<QIMsgElement> ChargeStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                byte Value = qIMsg.PktByteList[1];
                string toDisplayIndicatorType = "Charge Status Value : 0x" + Value.ToString("X");
                if (Value == 0xFF)
                    toDisplayIndicatorType = "Charge Status : load does not contain battery";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Charger_Status_Value, (int)Value, Value, toDisplayIndicatorType, ByteInd.B0, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 6 bytes and decodes bytes 1 to 5 into power, flag, count, window and
        /// buffer fields. Side effect: it overwrites MaximumPowerValue and sets
        /// IsMaxPowerUpdatedFromCFG, which changes how this instance scales all later
        /// received-power packets.
        /// </summary>
        public List<QIMsgElement> ConfigurationPacketDecode_V13(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string abitString = "[7:6]";
                byte Data_Recv = qIMsg.PktByteList[1];
                byte DecodedValue = (byte)((Data_Recv >> 6) & 0x03);
                Data_Recv = (byte)(Data_Recv & 0x3F);
                // The flag is set here, so from now on ReceivedPowerSixteen skips its
                // rectified-power guess and uses the packet's value.
                IsMaxPowerUpdatedFromCFG = true;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Class, (int)DecodedValue, DecodedValue, "Power Class :" + DecodedValue.ToString(), ByteInd.B0, abitString));

                abitString = "[5:0]";
                // Maximum power is (bits [5:0] / 2) × 10^class, rounded to two places. For byte 1
                // = 0x0A, class is 0 and the result is 10/2 × 1 = 5 W. For 0x4A, class is 1 and
                // the result is 5 × 10 = 50 W. The element keeps the raw 6-bit number as its int
                // value and the watts as its double.
                MaximumPowerValue = Math.Round(((double)Data_Recv / 2) * Math.Pow(10, DecodedValue), 2);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Power_Value, (int)Data_Recv, (double)MaximumPowerValue, "Maximum Power Value :" + MaximumPowerValue.ToString() + "W", ByteInd.B0, abitString));

                abitString = "[7:0]";
                Data_Recv = qIMsg.PktByteList[2];
                // Byte 2 is emitted whole as a reserved field, and its value is still recorded.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)Data_Recv, Data_Recv, "Reserved", ByteInd.B1, abitString));

                // Byte 3 holds single-bit fields in bits 7 to 3 and a 3-bit count in bits 2 to 0.
                // Each bit is emitted even when it is zero, so this packet always adds the same
                // number of elements.
                abitString = "[7:7]";
                Data_Recv = qIMsg.PktByteList[3];
                DecodedValue = (byte)((Data_Recv >> 7) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Zero, (int)DecodedValue, DecodedValue, "ZERO", ByteInd.B2, abitString));

                abitString = "[6:6]";
                DecodedValue = (byte)((Data_Recv >> 6) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication, (int)DecodedValue, DecodedValue, "Authentication", ByteInd.B2, abitString));

                abitString = "[5:5]";
                DecodedValue = (byte)((Data_Recv >> 5) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)DecodedValue, DecodedValue, "Reserved", ByteInd.B2, abitString));

                abitString = "[4:4]";
                DecodedValue = (byte)((Data_Recv >> 4) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.OutofBand, (int)DecodedValue, DecodedValue, "OutofBand", ByteInd.B2, abitString));

                abitString = "[3:3]";
                DecodedValue = (byte)((Data_Recv >> 3) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Zero, (int)DecodedValue, DecodedValue, "ZERO", ByteInd.B2, abitString));

                abitString = "[2:0]";
                DecodedValue = (byte)((Data_Recv) & 0x07);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Count, (int)DecodedValue, DecodedValue, "Count: " + DecodedValue.ToString(), ByteInd.B2, abitString));

                // Byte 4's upper five bits give the window size and its low three bits the window
                // offset.
                abitString = "[7:3]";
                Data_Recv = qIMsg.PktByteList[4];
                DecodedValue = (byte)((Data_Recv >> 3) & 0x1F);
                // Window size and offset are in 4 ms units. Byte 4 = 0x2B (00101 011) gives size 5
                // × 4 = 20 ms and offset 3 × 4 = 12 ms. The int value keeps the raw code and the
                // double value keeps the milliseconds.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Window_Size, DecodedValue, DecodedValue * 4, "Window size :" + (DecodedValue * 4).ToString() + "mSecs", ByteInd.B3, abitString));

                abitString = "[2:0]";
                DecodedValue = (byte)((Data_Recv) & 0x07);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Window_Offset, DecodedValue, DecodedValue * 4, "Window Offset :" + (DecodedValue * 4).ToString() + "mSecs", ByteInd.B2, abitString));

                // Byte 5 carries NEG in bit 7, polarity in bit 6, depth in bits 5 to 4, a buffer
                // code in bits 3 to 1 and Dup in bit 0.
                abitString = "[7:7]";
                Data_Recv = qIMsg.PktByteList[5];
                DecodedValue = (byte)((Data_Recv >> 7) & 0x01);
                string toDisplayIndicatorType = "";
                if (DecodedValue == 0)
                    toDisplayIndicatorType = "NEG: Disabled";
                else
                    toDisplayIndicatorType = "NEG: Enabled";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Neg, (int)DecodedValue, DecodedValue, toDisplayIndicatorType, ByteInd.B4, abitString));

                abitString = "[6:6]";
                DecodedValue = (byte)((Data_Recv >> 6) & 0x01);
                if (DecodedValue == 0)
                    toDisplayIndicatorType = "Polarity: Positive";
                else
                    toDisplayIndicatorType = "Polarity: Negative";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Polarity, (int)DecodedValue, DecodedValue, toDisplayIndicatorType, ByteInd.B4, abitString));

                abitString = "[5:4]";
                DecodedValue = (byte)((Data_Recv >> 4) & 0x03);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Depth, (int)DecodedValue, DecodedValue, "Depth: " + DecodedValue.ToString(), ByteInd.B4, abitString));

                // The buffer field keeps the raw 3-bit code and a fixed label; no size is derived
                // here, whereas the capability decoder shows 16 × 2^n.
                abitString = "[3:1]";
                DecodedValue = (byte)((Data_Recv >> 1) & 0x07);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.buffer, (int)DecodedValue, DecodedValue, "Buffer Size", ByteInd.B4, abitString));

                abitString = "[0:0]";
                DecodedValue = (byte)((Data_Recv) & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Dup, (int)DecodedValue, DecodedValue, "Dup", ByteInd.B4, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Decodes the signed control error in byte 1. Before the length check, it sets
        /// QIHelper.IsCalibrationPhaseCompleted when the offline test ID equals one particular test
        /// ID, so that flag can change even for a header-only packet.
        /// </summary>
        public List<QIMsgElement> ControlErrorPacketDecode(QIMsg qIMsg)
        {
            //Tuning/CE check point reached
            if (QIHelper.CurrentTestIDForOfflineLoading == "TD_8_3_1_TEST_PTX_CPX_NEG_S07_QUASALIA_001")
            {
                QIHelper.IsCalibrationPhaseCompleted = true;
            }
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                // Byte 1 goes through QIHelper.ConvertTwosComplementByteToInteger. The helper's
                // result, not the raw byte, is stored as both the int and the double value and
                // shown in the label.
                int Value = QIHelper.ConvertTwosComplementByteToInteger(qIMsg.PktByteList[1]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Control_Error_Value, Value, Value, "Control Error Value : " + Value.ToString(), ByteInd.B0, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Byte 1 maps 0x00, 0x33, 0x55 and 0xFF to the DSR_Response names NAK, POLL, ND and ACK.
        /// Any other byte is labelled Reserved, and the raw byte is kept as the value in every
        /// case.
        /// </summary>
        public List<QIMsgElement> Data_Stream_response(QIMsg qIMsg)
        {
            /* PTx responds with RP /6 packet*/
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = dataToDecode;
                if (decodedValue == 0)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Type, (int)decodedValue, decodedValue, DSR_Response.NAK.ToString(), ByteInd.B0, abitString));
                else if (decodedValue == 0x33)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Type, (int)decodedValue, decodedValue, DSR_Response.POLL.ToString(), ByteInd.B0, abitString));
                else if (decodedValue == 0x55)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Type, (int)decodedValue, decodedValue, DSR_Response.ND.ToString(), ByteInd.B0, abitString));
                else if (decodedValue == 0xFF)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Type, (int)decodedValue, decodedValue, DSR_Response.ACK.ToString(), ByteInd.B0, abitString));
                else qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Type, (int)decodedValue, decodedValue, DSR_Response.Reserved.ToString(), ByteInd.B0, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Byte 1 is a reason code. Codes 0 to 13 have fixed labels, with 7 and 9 labelled
        /// Reserved. Code 14 depends on the app mode, and 15 to 255 are Reserved. The label strings
        /// start empty and have exactly one text appended.
        /// </summary>
        public List<QIMsgElement> EndPowerTransferPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = dataToDecode;
                string toDisplayIndicatorType = "";
                if (decodedValue == 0) toDisplayIndicatorType += "EPT null";
                else if (decodedValue == 1) toDisplayIndicatorType += "Charge Complete";
                else if (decodedValue == 2) toDisplayIndicatorType += "Internal fault";
                else if (decodedValue == 3) toDisplayIndicatorType += "Over Temperature";
                else if (decodedValue == 4) toDisplayIndicatorType += "Over Voltage";
                else if (decodedValue == 5) toDisplayIndicatorType += "Over Current";
                else if (decodedValue == 6) toDisplayIndicatorType += "Battery Failure";
                else if (decodedValue == 7) toDisplayIndicatorType += "Reserved";
                else if (decodedValue == 8) toDisplayIndicatorType += "No Response";
                else if (decodedValue == 9) toDisplayIndicatorType += "Reserved";
                else if (decodedValue == 10) toDisplayIndicatorType += "Abort Negotiation";
                else if (decodedValue == 11) toDisplayIndicatorType += "Restart Power Transfer";
                else if (decodedValue == 12) toDisplayIndicatorType += "Re-ping";
                else if (decodedValue == 13) toDisplayIndicatorType += "EPT RFID/NFC";
                else if (decodedValue == 14)
                {
                    // Code 14 gets a name only when QIHelper.QIAppmode is PTx15_NFC. In every
                    // other mode it reads Reserved, so the same byte decodes differently across
                    // modes.
                    if (QIHelper.QIAppmode == QIAppMode.PTx15_NFC)
                        toDisplayIndicatorType += "EPT ptxnfc";
                    else
                        toDisplayIndicatorType += "Reserved";
                }
                else toDisplayIndicatorType += "Reserved";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.End_Power_Transfer_Code, (int)decodedValue, decodedValue, toDisplayIndicatorType, ByteInd.B0, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 9 bytes. Each byte from index 1 up to the one before the last is emitted
        /// as its own two-digit hex element. With exactly 9 bytes that covers bytes 1 to 7, and
        /// longer packets emit more elements.
        /// </summary>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                byte eID1, eID2, eID3, eID4, eID5, eID6, eID7, eID8;
                eID1 = qIMsg.PktByteList[1];
                eID2 = qIMsg.PktByteList[2];
                eID3 = qIMsg.PktByteList[3];
                eID4 = qIMsg.PktByteList[4];
                eID5 = qIMsg.PktByteList[5];
                eID6 = qIMsg.PktByteList[6];
                eID7 = qIMsg.PktByteList[7];
                eID8 = qIMsg.PktByteList[8];
                string abitString = "[7:0]";

                // To create 64-bit value from 8 byte values, use the bit-shifting
                Int64 eID = (Int64)eID1 << 56 | (Int64)eID2 << 48 | (Int64)eID3 << 40 | (Int64)eID4 << 32 | (Int64)eID5 << 24 | (Int64)eID6 << 16 | (Int64)eID7 << 8 | eID8;
                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    // Bytes up to 0x0F get a leading zero added by hand, so every label has two
                    // hex digits: 0x0A shows as "0x0A" and 0xA0 as "0xA0".
                    if (qIMsg.PktByteList[i] <= 15)
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Extended_Device_Identifier, (int)qIMsg.PktByteList[i], qIMsg.PktByteList[i], "0x0" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, abitString));
                    else
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Extended_Device_Identifier, (int)qIMsg.PktByteList[i], qIMsg.PktByteList[i], "0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, abitString));
                }
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 3 bytes. Byte 1's bits [1:0] give the FOD type and its upper six bits are
        /// reserved. Byte 2 is the FOD support data, appended in decimal straight after the label
        /// text.
        /// </summary>
        public List<QIMsgElement> FODStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string abitString = "[7:2]";
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = (byte)((dataToDecode >> 2) & 0x3F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue, decodedValue, "Reserved", ByteInd.B0, abitString));

                abitString = "[1:0]";
                decodedValue = (byte)(dataToDecode & 0x03);
                // The type is shown as its number (0 to 3), with no name attached.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Type, decodedValue, decodedValue, "Type : " + decodedValue.ToString(), ByteInd.B0, abitString));

                abitString = "[7:0]";
                dataToDecode = qIMsg.PktByteList[2];
                decodedValue = dataToDecode;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FOD_support_data, (int)decodedValue, decodedValue, "FOD Support data" + decodedValue.ToString(), ByteInd.B1, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Byte 1 is shown in decimal as the requested packet value, with no name lookup.
        /// </summary>
        public List<QIMsgElement> GeneralRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = dataToDecode;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, decodedValue, decodedValue, "Request : " + decodedValue.ToString(), ByteInd.B0, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 8 bytes. Besides decoding the version, manufacturer code and device
        /// identifier, it writes two QIHelper statics: the spec version, taken from the minor
        /// version, and the calibration flag, depending on the offline coil type.
        /// ReceivedPowerEight reads that spec version, so decoding this packet first changes how
        /// later 8-bit power packets are labelled.
        /// </summary>
        public List<QIMsgElement> IdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 7)
            {
                string abitString = "[7:4]";
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = (byte)((dataToDecode >> 4) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Major_Version, decodedValue, decodedValue, "Major version :" + decodedValue.ToString(), ByteInd.B0, abitString));

                abitString = "[3:0]";
                decodedValue = (byte)((dataToDecode) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Minor_Version, decodedValue, decodedValue, "Minor version : " + decodedValue.ToString(), ByteInd.B0, abitString));

                // Minor versions 0 to 3 select V_1_0 to V_1_3. Any other minor version leaves the
                // previous QI_Spec_Version in place, and the major version plays no part in the
                // choice.
                if (decodedValue == 0)
                {
                    QIHelper.QI_Spec_Version = QISpecVersion.V_1_0;
                }
                else if (decodedValue == 1)
                {
                    QIHelper.QI_Spec_Version = QISpecVersion.V_1_1;
                }
                else if (decodedValue == 2)
                {
                    QIHelper.QI_Spec_Version = QISpecVersion.V_1_2;
                }
                else if (decodedValue == 3)
                {
                    QIHelper.QI_Spec_Version = QISpecVersion.V_1_3;
                }

                //To handle Offline qi packet update Loading Calibration phase completed based on coil type

                if (
                      !(((QIHelper.CoiltypeOfflinepacketupdate >= CoilType.P1035_24_R3) && (QIHelper.CoiltypeOfflinepacketupdate < CoilType.P1035_12_R40)) ||
                      QIHelper.CoiltypeOfflinepacketupdate > CoilType.P1035_5_R40) || QIHelper.CoiltypeOfflinepacketupdate == CoilType.PID_69)
                {
                    // Reached when, in CoilType enum order, the offline coil type is outside the
                    // range from P1035_24_R3 up to but not including P1035_12_R40 and is not above
                    // P1035_5_R40, or when it equals PID_69. Any other coil type leaves the flag
                    // as it was.
                    QIHelper.IsCalibrationPhaseCompleted = true;
                }
                abitString = "[7:0]";
                dataToDecode = qIMsg.PktByteList[2];
                // The manufacturer code is bytes 2 and 3 in big-endian order, shown as four hex
                // digits: 0x00, 0x2F gives "0x002F".
                UInt32 ManufacturerCode = (UInt32)(dataToDecode << 8) | (qIMsg.PktByteList[3]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Manufacturer_Code, (int)ManufacturerCode, (double)ManufacturerCode, "Manufacturer Code : 0x" + ManufacturerCode.ToString("X").ToUpper().PadLeft(4, '0'), ByteInd.B1_B2, abitString));

                abitString = "[7:7]";
                dataToDecode = qIMsg.PktByteList[4];
                // Byte 4 bit 7 is the Ext flag. Its low seven bits become the top byte of the
                // basic device identifier.
                byte decodedEXT = (byte)((dataToDecode >> 7) & 0x01);
                byte decodedBDI0 = (byte)((dataToDecode) & 0x7F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Ext, (int)decodedEXT, decodedEXT, "Ext : " + decodedEXT.ToString(), ByteInd.B3_B6, abitString));

                abitString = "[6:0]";
                byte decodedBDI1 = qIMsg.PktByteList[5];
                byte decodedBDI2 = qIMsg.PktByteList[6];
                byte decodedBDI3 = qIMsg.PktByteList[7];
                // The basic device identifier is 31 bits: the low seven bits of byte 4 followed by
                // bytes 5 to 7. For 0x81, 0x02, 0x03, 0x04 this gives Ext 1 and 0x01020304. The
                // masked top bit keeps the int cast non-negative, and the hex label has no
                // leading-zero padding.
                UInt32 BasicDeviceIdentifier = (UInt32)((decodedBDI0 << 24) | (decodedBDI1 << 16) | (decodedBDI2 << 8) | decodedBDI3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Basic_Device_identifier, (int)BasicDeviceIdentifier, (double)BasicDeviceIdentifier, "Basic Device Identifier: 0x" + string.Format("{0:X}", BasicDeviceIdentifier), ByteInd.B3_B6, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Byte 1 is shown directly as milliseconds, with no scaling or offset.
        /// </summary>
        public List<QIMsgElement> PowerControlHoldoffPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = dataToDecode;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Control_Hold_Off_Time, (int)decodedValue, decodedValue, "Power Control Hold-off Time : " + decodedValue.ToString() + " milli seconds", ByteInd.B0, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Unlike the other decoders this has no length check. Byte 0, the header, is always
        /// emitted as Proprietary_byte with no byte position, so PktByteList needs at least one
        /// byte or the indexer throws. Payload bytes from index 1 up to the one before the last
        /// follow in unpadded hex.
        /// </summary>
        public List<QIMsgElement> ProprietaryPackets(QIMsg qIMsg)
        {
            List<QIMsgElement> qiMsgElements = new List<QIMsgElement>();
            string abitString = "[7:0]";
            qiMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_byte, (int)qIMsg.PktByteList[0], qIMsg.PktByteList[0], "Proprietary_byte: 0x" + qIMsg.PktByteList[0].ToString("X").ToUpper(), ByteInd.NONE, abitString));
            for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
            {
                qiMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_Payload, (int)qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Proprietary_Payload: 0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, abitString));
            }
            return qiMsgElements;
        }

        /// <summary>
        /// Scales byte 1 as value/128 of MaximumPowerValue, rounded to two places. For example, 64
        /// with a 5 W maximum gives 2.5 W, and 128 gives the full maximum. Under spec V_1_0 the
        /// element keeps the raw byte as its double value with a percent label. In every case it
        /// marks the calibration phase complete.
        /// </summary>
        public List<QIMsgElement> ReceivedPowerEight(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                byte dataToDecode = qIMsg.PktByteList[1];
                double Decodedvalue = 0;
                // The spec version is the one set by the last Identification packet decoded, or
                // whatever QIHelper held before that.
                if (QIHelper.QI_Spec_Version == QISpecVersion.V_1_0)
                {
                    Decodedvalue = (Math.Round(((double)dataToDecode / 128) * MaximumPowerValue, 2));
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, (int)dataToDecode, dataToDecode, "Received Power Value : " + dataToDecode.ToString() + "%", ByteInd.B0, abitString));
                }
                else
                {
                    Decodedvalue = (Math.Round(((double)dataToDecode / 128) * MaximumPowerValue, 2));
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, (int)dataToDecode, Decodedvalue, "Received Power Value : " + Decodedvalue.ToString() + "W", ByteInd.B0, abitString));

                }
                // Set by every 8-bit power packet that has a payload, whatever the spec version.
                QIHelper.IsCalibrationPhaseCompleted = true;
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 4 bytes. Byte 1's low three bits give the RP mode. Bytes 2 and 3 form a
        /// 16-bit value, scaled as value/32768 of the maximum power, with the maximum capped at 15
        /// W.
        /// </summary>
        public List<QIMsgElement> ReceivedPowerSixteen(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string abitString = "[7:3]";
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = (byte)((dataToDecode >> 3) & 0x1F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue, decodedValue, "Reserved", ByteInd.B0, abitString));

                decodedValue = (byte)((dataToDecode) & 0x07);
                abitString = "[2:0]";
                // Modes 0 to 4 get RP/n labels and 5 to 7 are Reserved. The upper five bits of
                // byte 1 were already emitted as reserved.
                if (decodedValue == 0)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Mode, decodedValue, decodedValue, "RP/0 : ", ByteInd.B0, abitString));
                else if (decodedValue == 1)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Mode, decodedValue, decodedValue, "RP/1 : ", ByteInd.B0, abitString));
                else if (decodedValue == 2)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Mode, decodedValue, decodedValue, "RP/2 : ", ByteInd.B0, abitString));
                else if (decodedValue == 3)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Mode, decodedValue, decodedValue, "RP/3 : ", ByteInd.B0, abitString));
                else if (decodedValue == 4)
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Mode, decodedValue, decodedValue, "RP/4 : ", ByteInd.B0, abitString));
                else
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Mode, decodedValue, decodedValue, "Reserved", ByteInd.B0, abitString));

                // Only modes 0 and 4 mark calibration complete. The other modes leave the flag as
                // it was.
                if (decodedValue == 0 || decodedValue == 4)
                    QIHelper.IsCalibrationPhaseCompleted = true;
                abitString = "[7:0]";
                dataToDecode = qIMsg.PktByteList[2];
                // Big-endian: 0x40, 0x00 gives 16384 and 0xFF, 0xFF gives 65535.
                UInt32 ReceivedPowerValue = ((UInt32)(dataToDecode << 8) | qIMsg.PktByteList[3]);
                // If no packet has set the maximum yet, it is guessed once from
                // rectifeiddata.RectifedPower, with all bounds exclusive: below 6.5 gives 5,
                // between 7 and 8.5 gives 8, between 11 and 12.5 gives 12, and above 14 gives 15.
                // Values in the gaps, such as 6.8 or 13, leave MaximumPowerValue unchanged, yet
                // the flag is still set, so no later packet retries the guess.
                if (!IsMaxPowerUpdatedFromCFG)
                {
                    IsMaxPowerUpdatedFromCFG = true;
                    if (rectifeiddata.RectifedPower < 6.5)
                        MaximumPowerValue = 5;
                    else if (rectifeiddata.RectifedPower > 7 && rectifeiddata.RectifedPower < 8.5)
                        MaximumPowerValue = 8;
                    else if (rectifeiddata.RectifedPower > 11 && rectifeiddata.RectifedPower < 12.5)
                        MaximumPowerValue = 12;
                    else if (rectifeiddata.RectifedPower > 14)
                        MaximumPowerValue = 15;
                }
                // The cap applies only to this calculation. MaximumPowerValue itself keeps, say,
                // 50 W from a Configuration packet, while here that counts as 15.
                double Max_Supp_P = MaximumPowerValue;
                if (Max_Supp_P > 15)
                    Max_Supp_P = 15;

                //16bit unit decoder

                double Decodedvalue = (Math.Round(((double)ReceivedPowerValue / 32768) * Max_Supp_P, 3));
                // Example: 16384 with a 5 W maximum gives 16384/32768 × 5 = 2.5. With a 50 W
                // maximum capped to 15 it gives 7.5. The result is rounded to three places, and
                // the label carries no unit.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, (int)ReceivedPowerValue, Decodedvalue, "Estimated Received Power Value : " + Decodedvalue.ToString(), ByteInd.B1_B2, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Clears QIHelper.IsRenegotiationPhaseCompleted before the length check, so even a
        /// header-only packet resets it. Byte 1 is shown as is under a Reserved label.
        /// </summary>
        public List<QIMsgElement> RenegotiatePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            QIHelper.IsRenegotiationPhaseCompleted = false;
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = dataToDecode;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedValue, decodedValue, "Reserved :" + decodedValue.ToString(), ByteInd.B0, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Byte 1 is shown in decimal, unscaled, as both the int and the double value.
        /// </summary>
        public List<QIMsgElement> SignalStrengthPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                byte Data_Rec = qIMsg.PktByteList[1];
                int decodedValue = Data_Rec;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Signal_Strength_value, (int)decodedValue, decodedValue, "Signal Strength Value : " + decodedValue.ToString(), ByteInd.B0, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 3 bytes. Byte 1 is the request type and byte 2 its parameter, and both
        /// are read up front for every type. Decoding depends on QIHelper.QIAppmode: PTx and
        /// PTx15_NFC name types 0 to 6, PTx15 names 0 to 7, and any other mode adds no elements at
        /// all.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = dataToDecode;
                byte decodedValuebit0 = (byte)(qIMsg.PktByteList[2]);
                string ADCControlData = "[7:0]";

                if (QIHelper.QIAppmode == QIAppMode.PTx || QIHelper.QIAppmode == QIAppMode.PTx15_NFC)
                {

                    // Named types take their label from casting the byte to
                    // SpecificRequestField_1_3. Types 7 to 239 are Reserved and 240 to 255
                    // Proprietary. The parameter byte is then decoded according to the type.
                    if (decodedValue <= 6)
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedValue, decodedValue, ((SpecificRequestField_1_3)decodedValue).ToString(), ByteInd.B0, ADCControlData));
                    else if (decodedValue >= 7 && decodedValue <= 239)
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedValue, decodedValue, "Reserved", ByteInd.B0, ADCControlData));
                    else if (decodedValue >= 240 && decodedValue <= 255)
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedValue, decodedValue, "Proprietary".ToString(), ByteInd.B0, ADCControlData));

                    if (decodedValue == 0)
                    {
                        // Type 0 shows byte 2 whole, in decimal.
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Change_Count, (int)decodedValuebit0, decodedValuebit0, "SRQ/en : " + decodedValuebit0.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 1)
                    {
                        // Type 1: guaranteed power is bits [5:0] × 0.5 W, so 0x0A gives 5 W. The
                        // top two bits are reserved, and the "#0.##" format drops trailing zeros.
                        ADCControlData = "[7:6]";
                        byte decodedValue1 = (byte)((decodedValuebit0 >> 6) & 0x03);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue1, decodedValue1, "Reserved", ByteInd.B1, ADCControlData));

                        ADCControlData = "[5:0]";
                        decodedValue1 = (byte)((decodedValuebit0) & 0x3F);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Guaranteed_Power_Value, (int)decodedValue1, decodedValue1 * 0.5, "Guaranteed Power Value : " + (decodedValue1 * 0.5).ToString("#0.##"), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 2)
                    {
                        ADCControlData = "[7:0]";
                        // Type 2 shows byte 2 whole as the requested received-power header value.
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Packet_Header, (int)decodedValuebit0, decodedValuebit0, "Received Power Packet Header : " + decodedValuebit0.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 3)
                    {
                        // Type 3: bit 2 is polarity, where 0 is Default and 1 Reserved. Bits [1:0]
                        // are depth, and the upper five bits are reserved.
                        ADCControlData = "[7:3]";
                        byte decodedValue1 = (byte)((decodedValuebit0 >> 3) & 0x1F);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue1, decodedValue1, "Reserved", ByteInd.B1, ADCControlData));

                        ADCControlData = "[2:2]";
                        decodedValue1 = (byte)((decodedValuebit0 >> 2) & 0x01);
                        string toDisplayIndicatorType = "";
                        if (decodedValue1 == 0)
                            toDisplayIndicatorType = "Polarity : Default";
                        else
                            toDisplayIndicatorType = "Polarity : Reserved";
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Polarity, decodedValue1, decodedValue1, toDisplayIndicatorType, ByteInd.B1, ADCControlData));

                        ADCControlData = "[1:0]";
                        decodedValue1 = (byte)((decodedValuebit0) & 0x03);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Depth, decodedValue1, decodedValue1, "Depth : " + decodedValue1.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 4)
                    {
                        // Type 4 sets a new reference power of bits [5:0] × 0.5 W, so 0x14 gives
                        // 10 W. Unlike the other types, it writes this into MaximumPowerValue and
                        // sets IsMaxPowerUpdatedFromCFG, so later received-power packets scale
                        // against it.
                        ADCControlData = "[7:6]";
                        byte decodedValue1 = (byte)((decodedValuebit0 >> 6) & 0x03);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue1, decodedValue1, "Reserved", ByteInd.B1, ADCControlData));

                        ADCControlData = "[5:0]";
                        decodedValue1 = (byte)((decodedValuebit0) & 0x3F);
                        MaximumPowerValue = (Math.Round(decodedValue1 * 0.5, 2));
                        IsMaxPowerUpdatedFromCFG = true;
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reference_Power_Value, (int)decodedValue1, decodedValue1 * 0.5, " New Reference power value is :" + (decodedValue1 * 0.5).ToString("#0.##"), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 5)
                    {
                        // Type 5: the re-ping code is in bits [5:0], and the label also shows code
                        // × 0.2, so 25 gives 5. The element's double value is the raw code, not
                        // the product.
                        ADCControlData = "[7:6]";
                        byte decodedValue1 = (byte)((decodedValuebit0 >> 6) & 0x03);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue1, decodedValue1, "Reserved", ByteInd.B1, ADCControlData));

                        ADCControlData = "[5:0]";
                        decodedValue1 = (byte)((decodedValuebit0) & 0x3F);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Re_ping_time, decodedValue1, (int)decodedValue1, "SRQ/Re-Ping value : " + decodedValue1.ToString("#0.##") + "T_reping : " + (decodedValue1 * 0.2).ToString("#0.##"), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 6)
                    {
                        // Type 6 shows byte 2 whole under an SRQ/RCS label, stored with the
                        // Reserved field kind.
                        ADCControlData = "[7:0]";
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValuebit0, decodedValuebit0, " SRQ/RCS : " + decodedValuebit0.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue > 6 && decodedValue < 240)
                    {
                        ADCControlData = "[7:0]";
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValuebit0, decodedValuebit0, "Reserved : " + decodedValuebit0.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if ((decodedValue >= 240) && (decodedValue <= 255))
                    {
                        ADCControlData = "[7:0]";
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_byte, (int)decodedValuebit0, decodedValuebit0, "Proprietary : " + decodedValuebit0.ToString(), ByteInd.B1, ADCControlData));
                    }
                }
                else if (QIHelper.QIAppmode == QIAppMode.PTx15)
                {
                    // PTx15 adds type 7 to the named range, so only 8 to 239 are Reserved here.
                    if (decodedValue <= 7)
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedValue, decodedValue, ((SpecificRequestField_1_3)decodedValue).ToString(), ByteInd.B0, ADCControlData));
                    else if (decodedValue >= 8 && decodedValue <= 239)
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedValue, decodedValue, "Reserved", ByteInd.B0, ADCControlData));
                    else if (decodedValue >= 240 && decodedValue <= 255)
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, (int)decodedValue, decodedValue, "Proprietary".ToString(), ByteInd.B0, ADCControlData));

                    if (decodedValue == 0)
                    {
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Change_Count, (int)decodedValuebit0, decodedValuebit0, "SRQ/en : " + decodedValuebit0.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 1)
                    {
                        ADCControlData = "[7:6]";
                        byte decodedValue1 = (byte)((decodedValuebit0 >> 6) & 0x03);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue1, decodedValue1, "Reserved", ByteInd.B1, ADCControlData));

                        ADCControlData = "[5:0]";
                        decodedValue1 = (byte)((decodedValuebit0) & 0x3F);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Guaranteed_Power_Value, (int)decodedValue1, decodedValue1 * 0.5, "Guaranteed Power Value : " + (decodedValue1 * 0.5).ToString("#0.##"), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 2)
                    {
                        ADCControlData = "[7:0]";
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Packet_Header, (int)decodedValuebit0, decodedValuebit0, "Received Power Packet Header : " + decodedValuebit0.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 3)
                    {
                        ADCControlData = "[7:3]";
                        byte decodedValue1 = (byte)((decodedValuebit0 >> 3) & 0x1F);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue1, decodedValue1, "Reserved", ByteInd.B1, ADCControlData));

                        ADCControlData = "[2:2]";
                        decodedValue1 = (byte)((decodedValuebit0 >> 2) & 0x01);
                        string toDisplayIndicatorType = "";
                        if (decodedValue1 == 0)
                            toDisplayIndicatorType = "Polarity : Default";
                        else
                            toDisplayIndicatorType = "Polarity : Reserved";
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Polarity, decodedValue1, decodedValue1, toDisplayIndicatorType, ByteInd.B1, ADCControlData));

                        ADCControlData = "[1:0]";
                        decodedValue1 = (byte)((decodedValuebit0) & 0x03);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Depth, decodedValue1, decodedValue1, "Depth : " + decodedValue1.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 4)
                    {
                        ADCControlData = "[7:6]";
                        byte decodedValue1 = (byte)((decodedValuebit0 >> 6) & 0x03);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, decodedValue1, decodedValue1, "Reserved", ByteInd.B1, ADCControlData));

                        ADCControlData = "[5:0]";
                        decodedValue1 = (byte)((decodedValuebit0) & 0x3F);
                        // Same side effect on the reference power as in the PTx branch:
                        // MaximumPowerValue and its flag are overwritten.
                        MaximumPowerValue = (Math.Round(decodedValue1 * 0.5, 2));
                        IsMaxPowerUpdatedFromCFG = true;
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reference_Power_Value, (int)decodedValue1, decodedValue1 * 0.5, " New Reference power value is :" + (decodedValue1 * 0.5).ToString("#0.##"), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 5)
                    {
                        ADCControlData = "[7:6]";
                        byte decodedValue1 = (byte)((decodedValuebit0 >> 6) & 0x03);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, decodedValue1, decodedValue1, "Reserved", ByteInd.B1, ADCControlData));

                        ADCControlData = "[5:0]";
                        decodedValue1 = (byte)((decodedValuebit0) & 0x3F);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Re_ping_time, decodedValue1, (int)decodedValue1, "SRQ/Re-Ping value : " + decodedValue1.ToString("#0.##") + "T_reping : " + (decodedValue1 * 0.2).ToString("#0.##"), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 6)
                    {
                        ADCControlData = "[7:0]";
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValuebit0, decodedValuebit0, " SRQ/RCS : " + decodedValuebit0.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue == 7)
                    {
                        // Type 7 (PTx15 only): bits [5:3] choose NCYCLES, with codes 0 to 3 shown
                        // as 512, 256, 128 and 64 and codes 4 to 7 as the raw code. Bit 2 is
                        // polarity and bits [1:0] depth, as in type 3, and the top two bits are
                        // reserved.
                        ADCControlData = "[7:6]";
                        byte decodedValue1 = (byte)((decodedValuebit0 >> 6) & 0x03);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue1, decodedValue1, "Reserved", ByteInd.B1, ADCControlData));

                        ADCControlData = "[5:3]";
                        decodedValue1 = (byte)((decodedValuebit0 >> 3) & 0x07);
                        string toDisplayIndicatorType = "";
                        if (decodedValue1 == 0)
                            toDisplayIndicatorType = "512";
                        else if (decodedValue1 == 1)
                            toDisplayIndicatorType = "256";
                        else if (decodedValue1 == 2)
                            toDisplayIndicatorType = "128";
                        else if (decodedValue1 == 3)
                            toDisplayIndicatorType = "64";
                        else
                            toDisplayIndicatorType = decodedValue1.ToString();
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NCYCLES, (int)decodedValue1, decodedValue1, "NCYCLES : " + toDisplayIndicatorType, ByteInd.B1, ADCControlData));

                        ADCControlData = "[2:2]";
                        decodedValue1 = (byte)((decodedValuebit0 >> 2) & 0x01);
                        toDisplayIndicatorType = "";
                        if (decodedValue1 == 0)
                            toDisplayIndicatorType = "Polarity : Default";
                        else
                            toDisplayIndicatorType = "Polarity : Reserved";
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Polarity, decodedValue1, decodedValue1, toDisplayIndicatorType, ByteInd.B1, ADCControlData));

                        ADCControlData = "[1:0]";
                        decodedValue1 = (byte)((decodedValuebit0) & 0x03);
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Depth, decodedValue1, decodedValue1, "Depth : " + decodedValue1.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if (decodedValue > 8 && decodedValue < 240)
                    {
                        ADCControlData = "[7:0]";
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValuebit0, decodedValuebit0, "Reserved : " + decodedValuebit0.ToString(), ByteInd.B1, ADCControlData));
                    }
                    else if ((decodedValue >= 240) && (decodedValue <= 255))
                    {
                        ADCControlData = "[7:0]";
                        qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_byte, (int)decodedValuebit0, decodedValuebit0, "Proprietary : " + decodedValuebit0.ToString(), ByteInd.B1, ADCControlData));
                    }
                }

            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 6 bytes. Bytes 1 to 3 form a 24-bit WPID and bytes 4 and 5 a 16-bit CRC,
        /// both big-endian and shown in unpadded hex: 0x12, 0x34, 0x56 gives 0x123456, and 0xAB,
        /// 0xCD gives 0xABCD. The CRC is only displayed; nothing here compares it against the WPID.
        /// </summary>
        public List<QIMsgElement> WPIDDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string abitString = "[7:0]";
                byte WPID1, WPID2, WPID3, CRC1, CRC2;
                WPID1 = qIMsg.PktByteList[1];
                WPID2 = qIMsg.PktByteList[2];
                WPID3 = qIMsg.PktByteList[3];
                UInt32 WPID = (UInt32)(WPID1 << 16 | WPID2 << 8 | WPID3);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.WPID, (int)WPID, (double)WPID, "WPID : 0x" + WPID.ToString("X"), ByteInd.B0_B2, abitString));
                CRC1 = qIMsg.PktByteList[4];
                CRC2 = qIMsg.PktByteList[5];
                UInt32 CRC = (UInt32)(CRC1 << 8 | CRC2);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.CRC, (int)CRC, (double)CRC, "CRC: 0x" + CRC.ToString("X"), ByteInd.B3_B4, abitString));

            }
            return qIMsgElements;
        }

        /// <summary>
        /// Labels bytes from index 1 up to the one before the last as reserved data, in decimal.
        /// Both branches return the same list, which is empty for packets of one byte or less.
        /// </summary>
        public List<QIMsgElement> ReservedDataPacket(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Reserved Data : " + qIMsg.PktByteList[i].ToString(), (ByteInd)i, abitString));
                }
                return qIMsgElements;
            }
            else
            {
                return qIMsgElements;
            }
        }

        /// <summary>
        /// Same byte range as ReservedDataPacket. Each element keeps its own byte as its value and
        /// position, while the label text carries byte 0.
        /// </summary>
        public List<QIMsgElement> UnknownPacket(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string abitString = "[7:0]";
                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Unknown Data : " + qIMsg.PktByteList[0].ToString(), (ByteInd)i, abitString));
                }
                return qIMsgElements;
            }
            else
            {
                return qIMsgElements;
            }
        }

        /// <summary>
        /// Byte 1 is emitted whole under a Reserved label, with its value kept.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterDataNotAvailablePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {

                string abitString = "[7:0]";
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = dataToDecode;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue, decodedValue, " Reserved ", ByteInd.B0, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 4 bytes: version nibbles in byte 1 and a big-endian manufacturer code in
        /// bytes 2 and 3. Unlike the receiver Identification decoder, the code is shown in decimal
        /// (0x00, 0x2F shows 47), and no QIHelper state changes.
        /// </summary>
        public List<QIMsgElement> PowerTransferIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                // decode version value
                string abitString = "[7:4]";
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = (byte)((dataToDecode >> 4) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Major_Version, (int)decodedValue, decodedValue, "Major Version : " + decodedValue.ToString(), ByteInd.B0, abitString));

                abitString = "[3:0]";
                decodedValue = (byte)((dataToDecode) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Minor_Version, (int)decodedValue, decodedValue, "Minor Version : " + decodedValue.ToString(), ByteInd.B0, abitString));

                abitString = "[7:0]";
                dataToDecode = qIMsg.PktByteList[2];
                UInt32 ManufacturerCode = (UInt32)((dataToDecode) << 8) | (qIMsg.PktByteList[3]);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Manufacturer_Code, (int)ManufacturerCode, ManufacturerCode, "Manufacturer Code : " + ManufacturerCode.ToString(), ByteInd.B1_B2, abitString));
            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 4 bytes. Bytes 1 and 2 each carry a 2-bit field and a 6-bit power code,
        /// shown raw without the 0.5 W scaling used by Specific Request. Byte 3 carries five
        /// single-bit flags and a 3-bit buffer code.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterCapabilityPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string abitString = "[7:6]";
                byte dataToDecode = qIMsg.PktByteList[1];
                // The top two bits of byte 1 are stored as Power_Class, but the label text says
                // Reserved.
                byte decodedValue = (byte)((dataToDecode >> 6) & 0x03);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Class, (int)decodedValue, decodedValue, "Reserved" + decodedValue.ToString(), ByteInd.B0, abitString));

                decodedValue = (byte)(dataToDecode & 0x3F);
                abitString = "[5:0]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Guaranteed_Power_Value, (int)decodedValue, decodedValue, "Negotiable Load Power : " + decodedValue.ToString(), ByteInd.B0, abitString));

                abitString = "[7:6]";
                dataToDecode = qIMsg.PktByteList[2];
                decodedValue = (byte)((dataToDecode >> 6) & 0x03);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue, decodedValue, " Reserved " + decodedValue.ToString(), ByteInd.B1, abitString));

                abitString = "[5:0]";
                decodedValue = (byte)((dataToDecode) & 0x3F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Potential_Power_Value, (int)decodedValue, decodedValue, "Potential Load Power : " + decodedValue.ToString(), ByteInd.B1, abitString));

                abitString = "[7:7]";
                dataToDecode = qIMsg.PktByteList[3];
                decodedValue = (byte)(dataToDecode >> 7 & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Dup, (int)decodedValue, decodedValue, "DUP : " + decodedValue.ToString(), ByteInd.B2, abitString));

                abitString = "[6:6]";
                decodedValue = (byte)(dataToDecode >> 6 & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Authentication, (int)decodedValue, decodedValue, "AR : " + decodedValue.ToString(), ByteInd.B2, abitString));

                abitString = "[5:5]";
                decodedValue = (byte)(dataToDecode >> 5 & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.OutofBand, (int)decodedValue, decodedValue, "OB : " + decodedValue.ToString(), ByteInd.B2, abitString));

                abitString = "[4:2]";
                decodedValue = (byte)(dataToDecode >> 2 & 0x07);
                // Buffer code n is shown as 16 × 2^n: 0 gives 16, 3 gives 128 and 7 gives 2048.
                // The stored value stays the raw code.
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.buffer, decodedValue, decodedValue, "Buffer size : " + (16 * (int)Math.Pow(2, decodedValue)).ToString(), ByteInd.B2, abitString));

                abitString = "[1:1]";
                decodedValue = (byte)(dataToDecode >> 1 & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.WPID, (int)decodedValue, decodedValue, "WPID :" + decodedValue.ToString(), ByteInd.B2, abitString));

                abitString = "[0:0]";
                decodedValue = (byte)(dataToDecode & 0x01);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Not_Res_Sens, decodedValue, decodedValue, " NRS : " + decodedValue.ToString(), ByteInd.B2, abitString));

            }
            return qIMsgElements;
        }

        /// <summary>
        /// Needs at least 4 bytes. Bytes 1 and 3 are wholly reserved. Byte 2 holds a reserved
        /// nibble followed by the TPS bit, the TDE bit and a 2-bit TDS field.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterExtendedCapabilityPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                byte dataToDecode = qIMsg.PktByteList[1];
                byte decodedValue = dataToDecode;
                string abitString = "[7:0]";
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue, decodedValue, "Reserved", ByteInd.B0, abitString));
                abitString = "[7:4]";
                dataToDecode = qIMsg.PktByteList[2];
                decodedValue = (byte)((dataToDecode >> 4) & 0x0F);
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue, decodedValue, "Reserved", ByteInd.B1, abitString));
                abitString = "[3:3]";
                decodedValue = (byte)((dataToDecode >> 3) & 0x01);
                string supporttype = "";
                // A single masked bit can only be 0 or 1, so one of the two labels is always
                // chosen.
                if (decodedValue == 1)
                {
                    supporttype = "Supported";
                }
                else if (decodedValue == 0)
                {
                    supporttype = "Not Supported";
                }
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.TPS, (int)decodedValue, decodedValue, "TPS(" + supporttype + "):" + decodedValue.ToString(), ByteInd.B1, abitString));

                abitString = "[2:2]";
                decodedValue = (byte)((dataToDecode >> 2) & 0x01);
                supporttype = "";
                if (decodedValue == 1)
                {
                    supporttype = "Executed";
                }
                else if (decodedValue == 0)
                {
                    supporttype = "Not Executed";
                }
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.TDE, (int)decodedValue, decodedValue, "TDE(" + supporttype + "):" + decodedValue.ToString(), ByteInd.B1, abitString));

                abitString = "[1:0]";
                decodedValue = (byte)((dataToDecode) & 0x03);
                supporttype = "";
                // TDS values 0 to 2 name the tag count detected, and 3 is Reserved.
                if (decodedValue == 0)
                {
                    supporttype = "No tag detected";
                }
                else if (decodedValue == 1)
                {
                    supporttype = "Single tag detected";
                }
                else if (decodedValue == 2)
                {
                    supporttype = "Multi tags detected";
                }
                else
                {
                    supporttype = "Reserved";
                }
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.TDS, (int)decodedValue, decodedValue, "TDS(" + supporttype + "):" + decodedValue.ToString(), ByteInd.B1, abitString));

                abitString = "[7:0]";
                dataToDecode = qIMsg.PktByteList[3];
                decodedValue = dataToDecode;
                qIMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, (int)decodedValue, decodedValue, "Reserved", ByteInd.B2, abitString));

            }
            return qIMsgElements;
        }
        #endregion
    }
}
