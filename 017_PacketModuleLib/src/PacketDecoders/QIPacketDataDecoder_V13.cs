/*
 * Turns raw packet byte lists into labelled field elements. A dispatcher picks one decoder per
 * message type, and each decoder slices the bytes into bit fields. For each field it builds a
 * QIMsgElement holding the raw value, a scaled value, display text, byte position and bit-range
 * string, and returns the list for the dispatcher to append to the message. Most decoders read
 * payload from index 1 onward, and those that loop over payload stop one short of the last byte.
 * The configuration and specific-request decoders set MaximumPowerValue, IsMaxPowerUpdatedFromCFG
 * and AppController.MaxPowerInfo, which the received-power decoders later read to scale readings
 * into watts, so packets must be decoded in arrival order. Other decoders read and write static
 * flags on DecodeHelper and FWAppObj.FWHost, and auxiliary data is split into authentication
 * fields only when DecodeHelper.DecodedADCData is already Auth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PacketModuleLib.HistogramModules;
using AppFrameWork;
 
namespace PacketModuleLib.PacketDecoders
{
    /// <summary>
    /// One instance carries the power scale from packet to packet, so all packets of one stream
    /// must pass through the same instance, and separate streams need separate instances to keep
    /// their settings apart.
    /// </summary>
    public class QIPacketDataDecoder_V13
    {
        public RectifeidData rectifeiddata;
        /// <summary>
        /// Current maximum power scale in watts used by the received-power decoders. It starts at 5
        /// and is written by ConfigurationPacketDecode_V13, by SpecificRequestPacketDecode code
        /// 0x04, by ReceivedPowerEight outside v13 mode and by ReceivedPowerSixteen, so its value
        /// depends on which packets came before.
        /// </summary>
        public double MaximumPowerValue=5;
        /// <summary>
        /// Becomes true once the scale comes from a configuration packet, an SRQ 0x04 request or
        /// ReceivedPowerSixteen's coil-type default. While it is false, ReceivedPowerSixteen
        /// applies that default.
        /// </summary>
        public bool IsMaxPowerUpdatedFromCFG = false;
        /// <summary>
        /// Estimated duration of one bit, recomputed by SignalStrengthPacketDecode from the timing
        /// of each signal strength packet that has a payload byte.
        /// </summary>
        public double timePerbit = 0.5e-3;
        /// <summary>
        /// Coil type that ReceivedPowerSixteen maps to a default maximum power. Left at
        /// CoilType.NULL it maps to 5 W, and no method in this class assigns it.
        /// </summary>
        public CoilType coiltype = CoilType.NULL;

        /// <summary>
        /// Re-applies the same defaults as the field initializers and allocates rectifeiddata. A
        /// new instance therefore starts with a 5 W scale and with the coil-type default in
        /// ReceivedPowerSixteen still pending.
        /// </summary>
        public  QIPacketDataDecoder_V13()
        {
            
            MaximumPowerValue = 5;
            IsMaxPowerUpdatedFromCFG = false;
            rectifeiddata = new RectifeidData();
        }
        /// <summary>
        /// Decodes every message in the list in index order, appending its decoded fields to that
        /// message's iMsgElements. Order matters because later decoders read the power scale and
        /// flags that earlier ones set.
        /// </summary>
        public void QIMessageDecoder_V13(List<QIMsg> qIMsgs)
        {
            for (int imsgs=0; imsgs < qIMsgs.Count; imsgs++)
            {
                // The chain is first-match-wins and has no final else, so a msgType not listed
                // here leaves iMsgElements untouched. Every branch appends with AddRange rather
                // than replacing, so decoding the same QIMsg twice duplicates its elements. A
                // decoder that finds PktByteList too short returns an empty list, so nothing is
                // appended.
                if (qIMsgs[imsgs].msgType == MsgType.SignalStrengthValue)
                    qIMsgs[imsgs].iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs[imsgs]));       //  0x01
                else if (qIMsgs[imsgs].msgType == MsgType.EPTValue)
                    qIMsgs[imsgs].iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs[imsgs]));     //0x02
                else if (qIMsgs[imsgs].msgType == MsgType.ControlErrorValue)
                    qIMsgs[imsgs].iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs[imsgs]));     //  0x03
                else if (qIMsgs[imsgs].msgType == MsgType.ChargeStatusValue)
                    qIMsgs[imsgs].iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs[imsgs]));     //  0x05
                else if (qIMsgs[imsgs].msgType == MsgType.PowerControlHoldoff)
                    qIMsgs[imsgs].iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs[imsgs]));     //0x06
                else if (qIMsgs[imsgs].msgType == MsgType.Configuration)
                    qIMsgs[imsgs].iMsgElements.AddRange(ConfigurationPacketDecode_V13(qIMsgs[imsgs]));     //  0x51
                else if (qIMsgs[imsgs].msgType == MsgType.ReceivedPower)
                    qIMsgs[imsgs].iMsgElements.AddRange(ReceivedPowerEight(qIMsgs[imsgs]));     //  0x04
                else if (qIMsgs[imsgs].msgType == MsgType.Identification)
                    qIMsgs[imsgs].iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs[imsgs]));     //  0x71
                else if (qIMsgs[imsgs].msgType == MsgType.Proprietary_Ox24 || qIMsgs[imsgs].msgType == MsgType.Proprietary_OX28 || qIMsgs[imsgs].msgType == MsgType.Proprietary_OX38 ||
                    qIMsgs[imsgs].msgType == MsgType.Proprietary_OX48 || qIMsgs[imsgs].msgType == MsgType.Proprietary_0x78 || qIMsgs[imsgs].msgType == MsgType.Proprietary_0x68 ||
                    qIMsgs[imsgs].msgType == MsgType.Proprietary_0x58 || qIMsgs[imsgs].msgType == MsgType.Proprietary_0x48 || qIMsgs[imsgs].msgType == MsgType.Proprietary_0x38 || (qIMsgs[imsgs].msgType == MsgType.Proprietary_0x29) || (qIMsgs[imsgs].msgType == MsgType.Proprietary_0x28) || (qIMsgs[imsgs].msgType == MsgType.Proprietary_0x19)
                    || (qIMsgs[imsgs].msgType == MsgType.Proprietary_0x18))
                    qIMsgs[imsgs].iMsgElements.AddRange(ProprietaryPackets(qIMsgs[imsgs]));     // x19 x18 //x24-x29//x38// x48// x58//x68//x78
                else if (qIMsgs[imsgs].msgType == MsgType.WPID55 || qIMsgs[imsgs].msgType == MsgType.WPID54)
                    qIMsgs[imsgs].iMsgElements.AddRange(WPIDDecode(qIMsgs[imsgs]));     //  0x55 //0x54
                else if (qIMsgs[imsgs].msgType == MsgType.Ext_Identification)
                    qIMsgs[imsgs].iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs[imsgs]));     //  0x81
                else if (qIMsgs[imsgs].msgType == MsgType.GeneralRequest)
                    qIMsgs[imsgs].iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs[imsgs]));     //  0x07
                else if (qIMsgs[imsgs].msgType == MsgType.SpecificRequest)
                    qIMsgs[imsgs].iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs[imsgs]));     //  0x20
                else if (qIMsgs[imsgs].msgType == MsgType.ReceivedPowerEight)
                    qIMsgs[imsgs].iMsgElements.AddRange(ReceivedPowerSixteen(qIMsgs[imsgs]));     //  0xfc31
                else if (qIMsgs[imsgs].msgType == MsgType.RenegotiateRequest)
                    qIMsgs[imsgs].iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs[imsgs]));     //  0x09
                else if (qIMsgs[imsgs].msgType == MsgType.FODStatus)
                    qIMsgs[imsgs].iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs[imsgs]));  // 0x22
                else if (qIMsgs[imsgs].msgType == MsgType.PowerTransmitterCapability)
                    qIMsgs[imsgs].iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs[imsgs]));       //0xFF31
                else if (qIMsgs[imsgs].msgType == MsgType.PowerTransmitterDataNotAvailable)
                    qIMsgs[imsgs].iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs[imsgs]));       //0xFF00
                else if (qIMsgs[imsgs].msgType == MsgType.PowerTransferIdentification)
                    qIMsgs[imsgs].iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs[imsgs]));       // 0xFF30
                else if (qIMsgs[imsgs].msgType == MsgType.Data_Stream_Request || qIMsgs[imsgs].msgType == MsgType.ADT_Ox17 || qIMsgs[imsgs].msgType == MsgType.ADT_Ox26 || qIMsgs[imsgs].msgType == MsgType.ADT_Ox27 ||
                    qIMsgs[imsgs].msgType == MsgType.ADT_Ox36 || qIMsgs[imsgs].msgType == MsgType.ADT_Ox37 ||
                    qIMsgs[imsgs].msgType == MsgType.ADT_Ox46 || qIMsgs[imsgs].msgType == MsgType.ADT_Ox47 || qIMsgs[imsgs].msgType == MsgType.ADT_Ox56 || qIMsgs[imsgs].msgType == MsgType.ADT_Ox57 ||
                    qIMsgs[imsgs].msgType == MsgType.ADT_Ox66 || qIMsgs[imsgs].msgType == MsgType.ADT_Ox67 || qIMsgs[imsgs].msgType == MsgType.ADT_Ox76 || qIMsgs[imsgs].msgType == MsgType.ADT_Ox77 ||
                    qIMsgs[imsgs].msgType == MsgType.ADT_Oxa6 || qIMsgs[imsgs].msgType == MsgType.ADT_Oxa7 || qIMsgs[imsgs].msgType == MsgType.ADT_OxFC || qIMsgs[imsgs].msgType == MsgType.ADT_OxFD)
                    qIMsgs[imsgs].iMsgElements.AddRange(Auxiliary_Data_Transport(qIMsgs[imsgs]));         //0x16 0x17 0x26 0x27 0x36 0x37 0x46 0x47 0x56 0x57 0x66 0x67 0x76 0x77 0xa6 0xa7 0xfc 0xfd
                else if (qIMsgs[imsgs].msgType == MsgType.Auxiliary_Data_control)
                    qIMsgs[imsgs].iMsgElements.AddRange(Auxiliary_Data_control(qIMsgs[imsgs]));         //0x25
                else if (qIMsgs[imsgs].msgType == MsgType.Data_Stream_response)
                    qIMsgs[imsgs].iMsgElements.AddRange(Data_Stream_response(qIMsgs[imsgs]));         //0x15
                else if (qIMsgs[imsgs].msgType == MsgType.Reserved_Ox34 || qIMsgs[imsgs].msgType == MsgType.Reserved_Ox35 || qIMsgs[imsgs].msgType == MsgType.Reserved_Ox44 || qIMsgs[imsgs].msgType == MsgType.Reserved_Ox45 ||
                    qIMsgs[imsgs].msgType == MsgType.Reserved_Ox52 || qIMsgs[imsgs].msgType == MsgType.Reserved_Ox53 || qIMsgs[imsgs].msgType == MsgType.Reserved_Ox54 || qIMsgs[imsgs].msgType == MsgType.Reserved_Ox55 ||
                    qIMsgs[imsgs].msgType == MsgType.Reserved_OxFF2C || qIMsgs[imsgs].msgType == MsgType.Reserved_OxFF2D || qIMsgs[imsgs].msgType == MsgType.Reserved_Ox6E || qIMsgs[imsgs].msgType == MsgType.Reserved_Ox6F ||
                    qIMsgs[imsgs].msgType == MsgType.Reserved_Ox70 || qIMsgs[imsgs].msgType == MsgType.Reserved_0x71 || qIMsgs[imsgs].msgType == MsgType.Reserved_Ox72 ||
                    qIMsgs[imsgs].msgType == MsgType.Reserved_OxAAAA || qIMsgs[imsgs].msgType == MsgType.Reserved_0x1A ||
                    qIMsgs[imsgs].msgType == MsgType.Reserved_0x0A || qIMsgs[imsgs].msgType == MsgType.Reserved_0x1B || qIMsgs[imsgs].msgType == MsgType.Reserved_0x0B ||
                    qIMsgs[imsgs].msgType == MsgType.Reserved_0x1F || (qIMsgs[imsgs].msgType == MsgType.Reserved_0x0F))
                    qIMsgs[imsgs].iMsgElements.AddRange(ReservedDataPacket(qIMsgs[imsgs]));//0x1A 0x0A 0x1B 0x0B 0x1F 0x0F,0x34 0x35 0x44 0x45 0x52 0x53 0x54 0x55
                //0xFF2C 0xFF2D 0x6E 0x6F 0x70 0x71 0x72 0xAAAA
                else if (qIMsgs[imsgs].msgType == MsgType.Unknown)
                    qIMsgs[imsgs].iMsgElements.AddRange(UnknownPacket(qIMsgs[imsgs]));         //0xFE4
                else if (qIMsgs[imsgs].msgType == MsgType.PowerTransmitterExtendedCapability)
                    qIMsgs[imsgs].iMsgElements.AddRange(PowerTransmitterExtendedCapabilityPacketDecode(qIMsgs[imsgs]));    //0xFF32
            }

        }
        /// <summary>
        /// Single-message form of the dispatcher, with the same branch order and the same decoder
        /// for each msgType as the list overload. Calling it once per packet as packets arrive
        /// keeps the power-scale state updated in stream order.
        /// </summary>
        public void QIMessageDecoder_V13(QIMsg qIMsgs)
        {
            if (qIMsgs.msgType == MsgType.SignalStrengthValue)
                qIMsgs.iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs));       //  0x01
            else if (qIMsgs.msgType == MsgType.EPTValue)
                qIMsgs.iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs));     //0x02
            else if (qIMsgs.msgType == MsgType.ControlErrorValue)
                qIMsgs.iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs));     //  0x03
            else if (qIMsgs.msgType == MsgType.ChargeStatusValue)
                qIMsgs.iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs));     //  0x05
            else if (qIMsgs.msgType == MsgType.PowerControlHoldoff)
                qIMsgs.iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs));     //0x06
            else if (qIMsgs.msgType == MsgType.Configuration)
                qIMsgs.iMsgElements.AddRange(ConfigurationPacketDecode_V13(qIMsgs));     //  0x51
            else if (qIMsgs.msgType == MsgType.ReceivedPower)
                qIMsgs.iMsgElements.AddRange(ReceivedPowerEight(qIMsgs));     //  0x04
            else if (qIMsgs.msgType == MsgType.Identification)
            {
                qIMsgs.iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs));     //  0x71
            }
            else if (qIMsgs.msgType == MsgType.Proprietary_OX28 || qIMsgs.msgType == MsgType.Proprietary_OX38 ||
                qIMsgs.msgType == MsgType.Proprietary_OX48 || qIMsgs.msgType == MsgType.Proprietary_0x78 || qIMsgs.msgType == MsgType.Proprietary_0x68 ||
                qIMsgs.msgType == MsgType.Proprietary_0x58 || qIMsgs.msgType == MsgType.Proprietary_0x48 || qIMsgs.msgType == MsgType.Proprietary_0x38 || (qIMsgs.msgType == MsgType.Proprietary_0x29) || (qIMsgs.msgType == MsgType.Proprietary_0x28) || (qIMsgs.msgType == MsgType.Proprietary_0x19) 
                || (qIMsgs.msgType == MsgType.Proprietary_0x18) || qIMsgs.msgType == MsgType.Proprietary_Ox24)
                qIMsgs.iMsgElements.AddRange(ProprietaryPackets(qIMsgs));     // x19 x18 //x24-x29//x38// x48// x58//x68//x78
            else if (qIMsgs.msgType == MsgType.WPID54 || qIMsgs.msgType == MsgType.WPID55)
                qIMsgs.iMsgElements.AddRange(WPIDDecode(qIMsgs));     //  0x54 //0x55
            else if (qIMsgs.msgType == MsgType.Ext_Identification)
                qIMsgs.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs));     //  0x81
            else if (qIMsgs.msgType == MsgType.GeneralRequest)
                qIMsgs.iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs));     //  0x07
            else if (qIMsgs.msgType == MsgType.SpecificRequest)
                qIMsgs.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs));     //  0x20
            else if (qIMsgs.msgType == MsgType.ReceivedPowerEight)
                qIMsgs.iMsgElements.AddRange(ReceivedPowerSixteen(qIMsgs));     //  0xfc31
            else if (qIMsgs.msgType == MsgType.RenegotiateRequest)
                qIMsgs.iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs));     //  0x09
            else if (qIMsgs.msgType == MsgType.FODStatus)
                qIMsgs.iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs));  // 0x22
            else if (qIMsgs.msgType == MsgType.PowerTransmitterCapability)
                qIMsgs.iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs));       //0xFF31
            else if (qIMsgs.msgType == MsgType.PowerTransmitterDataNotAvailable)
                qIMsgs.iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs));       //0xFF00
            else if (qIMsgs.msgType == MsgType.PowerTransferIdentification)
                qIMsgs.iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs));       // 0xFF30
            else if (qIMsgs.msgType == MsgType.Data_Stream_Request || qIMsgs.msgType == MsgType.ADT_Ox17 || qIMsgs.msgType == MsgType.ADT_Ox26 || qIMsgs.msgType == MsgType.ADT_Ox27 ||
                qIMsgs.msgType == MsgType.ADT_Ox36 || qIMsgs.msgType == MsgType.ADT_Ox37 ||
                qIMsgs.msgType == MsgType.ADT_Ox46 || qIMsgs.msgType == MsgType.ADT_Ox47 || qIMsgs.msgType == MsgType.ADT_Ox56 || qIMsgs.msgType == MsgType.ADT_Ox57 ||
                qIMsgs.msgType == MsgType.ADT_Ox66 || qIMsgs.msgType == MsgType.ADT_Ox67 || qIMsgs.msgType == MsgType.ADT_Ox76 || qIMsgs.msgType == MsgType.ADT_Ox77 ||
                qIMsgs.msgType == MsgType.ADT_Oxa6 || qIMsgs.msgType == MsgType.ADT_Oxa7 || qIMsgs.msgType == MsgType.ADT_OxFC || qIMsgs.msgType == MsgType.ADT_OxFD)
                    qIMsgs.iMsgElements.AddRange(Auxiliary_Data_Transport(qIMsgs));         //0x16 0x17 0x26 0x27 0x36 0x37 0x46 0x47 0x56 0x57 0x66 0x67 0x76 0x77 0xa6 0xa7 0xfc 0xfd
            else if (qIMsgs.msgType == MsgType.Auxiliary_Data_control)
                qIMsgs.iMsgElements.AddRange(Auxiliary_Data_control(qIMsgs));         //0x25
            else if (qIMsgs.msgType == MsgType.Data_Stream_response)
                qIMsgs.iMsgElements.AddRange(Data_Stream_response(qIMsgs));         //0x15
            else if (qIMsgs.msgType == MsgType.Reserved_Ox34 || qIMsgs.msgType == MsgType.Reserved_Ox35 || qIMsgs.msgType == MsgType.Reserved_Ox44 || qIMsgs.msgType == MsgType.Reserved_Ox45 ||
                qIMsgs.msgType == MsgType.Reserved_Ox52 || qIMsgs.msgType == MsgType.Reserved_Ox53 || qIMsgs.msgType == MsgType.Reserved_Ox54 || qIMsgs.msgType == MsgType.Reserved_Ox55 ||
                qIMsgs.msgType == MsgType.Reserved_OxFF2C || qIMsgs.msgType == MsgType.Reserved_OxFF2D || qIMsgs.msgType == MsgType.Reserved_Ox6E || qIMsgs.msgType == MsgType.Reserved_Ox6F ||
                qIMsgs.msgType == MsgType.Reserved_Ox70 || qIMsgs.msgType == MsgType.Reserved_0x71 || qIMsgs.msgType == MsgType.Reserved_Ox72 ||
                qIMsgs.msgType == MsgType.Reserved_OxAAAA || qIMsgs.msgType == MsgType.Reserved_0x1A || qIMsgs.msgType == MsgType.Reserved_0x1F ||
                qIMsgs.msgType == MsgType.Reserved_0x0A || qIMsgs.msgType == MsgType.Reserved_0x1B || qIMsgs.msgType == MsgType.Reserved_0x0B || qIMsgs.msgType == MsgType.Reserved_0x0F)
                    qIMsgs.iMsgElements.AddRange(ReservedDataPacket(qIMsgs));//0x1A 0x0A 0x1B 0x0B 0x1F 0x0F,0x34 0x35 0x44 0x45 0x52 0x53 0x54 0x55
                                                                             //0xFF2C 0xFF2D 0x6E 0x6F 0x70 0x71 0x72 0xAAAA
            else if (qIMsgs.msgType == MsgType.Unknown)
                qIMsgs.iMsgElements.AddRange(UnknownPacket(qIMsgs));         //0xFE4
            else if (qIMsgs.msgType == MsgType.PowerTransmitterExtendedCapability)
                qIMsgs.iMsgElements.AddRange(PowerTransmitterExtendedCapabilityPacketDecode(qIMsgs));    //0xFF32
        }

        /// <summary>
        /// Decodes an auxiliary data transport packet. Without authentication context, every byte
        /// from index 1 up to the second-to-last is emitted as an ADT element. When
        /// DecodeHelper.DecodedADCData is Auth, byte 1 and, depending on the message ID, bytes 2 to
        /// 4 are first split into authentication header fields, and index is moved past them so the
        /// closing loop reports only the remaining payload.
        /// </summary>
        public List<QIMsgElement> Auxiliary_Data_Transport(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            // Needs byte 1; a list with one byte or none returns an empty result.
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                // index is the first byte the closing loop reports as raw ADT data. The Auth path
                // sets it to 2, and each branch that consumes extra header bytes raises it to 3, 4
                // or 5. If a branch's length check fails, index stays at 2 and those bytes appear
                // as plain ADT data instead.
                int index = 1;
                // The layout choice rests on DecodeHelper.DecodedADCData, which is held outside
                // this packet. For any value other than Auth, byte 1 is reported as ADT data like
                // the rest of the payload.
                if (DecodeHelper.DecodedADCData == ADCDataControl.Auth)
                {
                    qiOperatingRange = "[7:4]";
                    index = 2;
                    // The high nibble of byte 1 is the protocol version and the low nibble is the
                    // message ID tested next. For example, 0x23 gives version 2 and message ID 3.
                    byte dataByte = (byte)((qIMsg.PktByteList[1] >> 4) & (0x0f));
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Auth_Pro_Ver, dataByte, dataByte, "Auth Protocol Ver:" + dataByte, ByteInd.B1_07, qiOperatingRange));
                    qiOperatingRange = "[3:0]";
                    dataByte = (byte)((qIMsg.PktByteList[1]) & (0x0f));
                    // IDs 0, 4 to 6, 8, and any value from AutdhMessageID.Resrved up to 15 are
                    // tested first and reported as Reserved, so an ID in these ranges never
                    // reaches the named branches below.
                    if (dataByte == 0 || (dataByte >= 4 && dataByte <= 6) || dataByte == 8 || (dataByte >= (byte)AutdhMessageID.Resrved && dataByte <= 15))
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Reserved, dataByte, dataByte, "Reserved", ByteInd.B1_07, qiOperatingRange));

                    else if (dataByte == (byte)AutdhMessageID.Digests)
                    {
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Digest, dataByte, dataByte, "Digests", ByteInd.B1_07, qiOperatingRange));
                        // Needs byte 2: its high nibble is the populated-slot mask and its low
                        // nibble the returned-slot mask. For example, 0x31 gives populated 3 and
                        // returned 1, and raw ADT output then starts at byte 3.
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            qiOperatingRange = "[7:4]";
                            index = 3;
                            dataByte = (byte)((qIMsg.PktByteList[2] >> 4) & (0x0f));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Slote_Populated_Mask, dataByte, dataByte, "Slots_Populated_Mask: " + dataByte, ByteInd.B2_15, qiOperatingRange));
                            qiOperatingRange = "[3:0]";
                            byte dataByte2 = (byte)((qIMsg.PktByteList[2]) & (0x0f));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Slote_Returned_Mask, dataByte2, dataByte2, "Slots_Returned_Mask:" + dataByte2, ByteInd.B2_15, qiOperatingRange));
                        }

                    }
                    else if (dataByte == (byte)AutdhMessageID.Certificate)
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Certificate, dataByte, dataByte, "Certificate", ByteInd.B1_07, qiOperatingRange));
                    else if (dataByte == (byte)AutdhMessageID.Challenge_Auth)
                    {
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Challenge_Auth, dataByte, dataByte, "Challenge_Auth", ByteInd.B1_07, qiOperatingRange));
                        // Waits for byte 3 before reading bytes 2 and 3 together. Byte 2 splits
                        // into maximum protocol version (high nibble) and populated-slot mask (low
                        // nibble), byte 3 is taken whole as the hash LSB, and raw output resumes
                        // at byte 4. With only byte 2 present, none of this is decoded and byte 2
                        // goes out as ADT data.
                        if (qIMsg.PktByteList.Count > 3)
                        {
                            qiOperatingRange = "[7:4]";
                            index = 4;
                            byte dataByte2 = (byte)((qIMsg.PktByteList[2] >> 4) & (0x0f));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Auth_Pro_Ver, dataByte2, dataByte2, "Maximum_Authentication_Protocol_Version: " + dataByte2, ByteInd.B2_15, qiOperatingRange));
                            qiOperatingRange = "[3:0]";
                            dataByte2 = (byte)((qIMsg.PktByteList[2]) & (0x0f));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Slote_Populated_Mask, dataByte2, dataByte2, "Slots_Populated_Mask:" + dataByte2, ByteInd.B2_15, qiOperatingRange));
                            qiOperatingRange = "[7:0]";
                            dataByte2 = (byte)((qIMsg.PktByteList[3]));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Certi_Chain_Digests_LSB, dataByte2, dataByte2, "Certificate_Chain_Hash_LSB: " + dataByte2, ByteInd.B3_23, qiOperatingRange));
                        }
                    }
                    else if (dataByte == (byte)AutdhMessageID.Error)
                    {
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Error, dataByte, dataByte, "Error", ByteInd.B1_07, qiOperatingRange));
                        // Once byte 3 exists, bytes 2 and 3 are reported whole as error code and
                        // error data. Otherwise only the ID is emitted, and any byte 2 falls
                        // through to the raw loop.
                        if (qIMsg.PktByteList.Count > 3)
                        {
                            qiOperatingRange = "[7:0]";
                            index = 4;
                            byte dataByte2 = (byte)((qIMsg.PktByteList[2]));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Error_Code, dataByte2, dataByte2, "Error_Code: " + dataByte2, ByteInd.B2_15, qiOperatingRange));
                            byte dataByte3 = (byte)((qIMsg.PktByteList[3]));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Error_Data, dataByte3, dataByte3, "Error_Data:" + dataByte3, ByteInd.B2_15, qiOperatingRange));
                        }
                    }
                    else if (dataByte == (byte)AutdhMessageID.Get_Digests)
                    {
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Get_Digest, dataByte, dataByte, "Get_Digests", ByteInd.B1_07, qiOperatingRange));
                        // The high nibble of byte 2 is reported as Reserved and the low nibble as
                        // the slot mask, so 0x05 gives mask 5.
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            qiOperatingRange = "[7:4]";
                            index = 3;
                            byte dataByte3 = (byte)((qIMsg.PktByteList[2] >> 4) & (0x0f));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Reserved, dataByte3, dataByte3, "Reserved", ByteInd.B2_15, qiOperatingRange));
                            qiOperatingRange = "[3:0]";
                            dataByte3 = (byte)((qIMsg.PktByteList[2]) & (0x0f));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.SlotMask, dataByte3, dataByte3, "Slot Mask:" + dataByte3, ByteInd.B2_15, qiOperatingRange));
                        }
                    }
                    else if (dataByte == (byte)AutdhMessageID.Get_Certificate)
                    {
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Get_Certificate, dataByte, dataByte, "Get_Certificate", ByteInd.B1_07, qiOperatingRange));
                        // Needs bytes 2 to 4. Byte 2 packs a 3-bit offset, a 3-bit length and a
                        // 2-bit slot, so 0xA6 (1010 0110) yields OffsetA8 5, LengthA8 1 and slot
                        // 2. Bytes 3 and 4 are emitted whole as the low offset and length parts,
                        // and raw output starts at byte 5.
                        if (qIMsg.PktByteList.Count > 4)
                        {
                            index = 5;
                            qiOperatingRange = "[7:5]";
                            byte dataByte3 = (byte)((qIMsg.PktByteList[2] >> 5) & (0x07));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.OffsetA8, dataByte3, dataByte3, "OffsetA8:" + dataByte3, ByteInd.B2_15, qiOperatingRange));
                            qiOperatingRange = "[4:2]";
                            dataByte3 = (byte)((qIMsg.PktByteList[2] >> 2) & (0x07));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.LengthA8, dataByte3, dataByte3, "LengthA8: " + dataByte3, ByteInd.B2_15, qiOperatingRange));
                            qiOperatingRange = "[1:0]";
                            dataByte3 = (byte)((qIMsg.PktByteList[2]) & (0x03));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.SlotNo, dataByte3, dataByte3, "Slot No : " + dataByte3, ByteInd.B2_15, qiOperatingRange));
                            qiOperatingRange = "[7:0]";
                            dataByte3 = (byte)((qIMsg.PktByteList[3]));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.OffsetD7, dataByte3, dataByte3, "Offset70: " + dataByte3, ByteInd.B3_23, qiOperatingRange));
                            dataByte3 = (byte)((qIMsg.PktByteList[4]));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.LengthD7, dataByte3, dataByte3, "Length70: " + dataByte3, ByteInd.B4_31, qiOperatingRange));
                        }
                    }
                    else if (dataByte == (byte)AutdhMessageID.Challenge)
                    {
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Challenge, dataByte, dataByte, "Challenge", ByteInd.B1_07, qiOperatingRange));
                        // The top six bits of byte 2 are reported as Reserved and its low two bits
                        // as the slot number, so 0x02 gives slot 2; raw output starts at byte 3.
                        if (qIMsg.PktByteList.Count > 2)
                        {
                            index = 3;
                            qiOperatingRange = "[7:2]";
                            byte dataByte3 = (byte)((qIMsg.PktByteList[2] >> 2) & (0x3f));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Reserved, dataByte3, dataByte3, "Reserved", ByteInd.B2_15, qiOperatingRange));
                            qiOperatingRange = "[1:0]";
                            dataByte3 = (byte)((qIMsg.PktByteList[2]) & (0x03));
                            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.SlotNo, dataByte3, dataByte3, "Slot_Number: " + dataByte3, ByteInd.B2_15, qiOperatingRange));
                        }
                    }

                }
                qiOperatingRange = "[7:0]";
                // The upper bound is Count - 1, so the last byte of PktByteList is never reported.
                // Each remaining byte becomes an ADT element tagged with its index cast to
                // ByteInd. If index already equals Count - 1, nothing is added, as with a two-byte
                // packet on the non-Auth path.
                for (int pkByt = index; pkByt < qIMsg.PktByteList.Count - 1; pkByt++)
                {
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.ADT, qIMsg.PktByteList[pkByt], qIMsg.PktByteList[pkByt], "ADT Data : " + qIMsg.PktByteList[pkByt], (ByteInd)pkByt, qiOperatingRange));
                }
            }
            return qIMsges;
        }

        /// <summary>
        /// Needs bytes 1 and 2. The top five bits of byte 1 select the application name shown, and
        /// its low three bits join byte 2 to form an 11-bit parameter. Only text is produced: this
        /// method does not change DecodeHelper.DecodedADCData, which Auxiliary_Data_Transport
        /// checks.
        /// </summary>
        public List<QIMsgElement> Auxiliary_Data_control(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string qiOperatingRange = "[7:3]";
                byte dataByte = qIMsg.PktByteList[1];
                // The 0x1f mask keeps the code in 0 to 31. Code 0 maps to noApplication, 2 to
                // Auth, 5 to FOD, 16 through 31 to Propritary, and 1, 3, 4 and 6 to 15 to
                // Reserved.
                byte dataByteADC = (byte)((dataByte >> 3) & 0x1f);
                if (dataByteADC == 0)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.ADTN, dataByteADC, dataByteADC, ADCDataControl.noApplication.ToString(), ByteInd.B1_07, qiOperatingRange));
                else if (dataByteADC == 2)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.ADTN, dataByteADC, dataByteADC, ADCDataControl.Auth.ToString(), ByteInd.B1_07, qiOperatingRange));
                else if (dataByteADC == 5)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.ADTN, dataByteADC, dataByteADC, ADCDataControl.FOD.ToString(), ByteInd.B1_07, qiOperatingRange));
                else if (dataByteADC >= 16 && dataByteADC <= 31)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.ADTN, dataByteADC, dataByteADC, ADCDataControl.Propritary.ToString(), ByteInd.B1_07, qiOperatingRange));
                else
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.ADTN, dataByteADC, dataByteADC, ADCDataControl.Reserved.ToString(), ByteInd.B1_07, qiOperatingRange));
                byte dataByte2 = (byte)(dataByte & 0x07);
                qiOperatingRange = "B0[2:0] + B1[7:0]";
                dataByte = qIMsg.PktByteList[2];
                // Shift binds tighter than |, so the parameter is (low three bits of byte 1) * 256
                // + byte 2, ranging from 0 to 2047. For byte 1 0x13, the code is 2 (Auth) and the
                // high bits are 3; with byte 2 0x20 the parameter is 768 + 32 = 800. This field
                // spans two bytes, so it uses the overload that takes a position string.
                int parameter = dataByte2 << 8 | dataByte;
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.ADT_Control_Parameter, parameter, parameter, "Parameter", "B0[2:0] - B1[7:0]", qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Reports byte 1 as the charge status. Only 0xFF gets a text saying the load has no
        /// battery; every other value, including those above 100, is shown as the plain number.
        /// </summary>
        public List<QIMsgElement> ChargeStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte = qIMsg.PktByteList[1];
                string dataString = "Charge Status Value: " + dataByte;

                if (dataByte == 0xff)
                    dataString = "Charge Status : load does not contain battery";
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_0E, dataByte, dataByte, dataString, ByteInd.B1_07, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Decodes a configuration packet and sets the power scale used by later received-power
        /// packets. Byte 1 gives the power class and reference power, byte 3 flag bits and a count,
        /// byte 4 the window size and offset in 4 ms steps, and byte 5 the FSK settings. Besides
        /// returning elements, it writes MaximumPowerValue, IsMaxPowerUpdatedFromCFG,
        /// AppController.MaxPowerInfo.MaxPowerCFG and FWAppObj.FWHost.Twindow_offset.
        /// </summary>
        public List<QIMsgElement> ConfigurationPacketDecode_V13(QIMsg qIMsg)
        {
            // Both resets run before the length check. So a configuration packet of five bytes or
            // fewer still clears the window offset to 0 and resets MaxPowerInfo, yet leaves
            // MaximumPowerValue and IsMaxPowerUpdatedFromCFG unchanged.
            FWAppObj.FWHost.Twindow_offset = 0;
            AppController.MaxPowerInfo.Reset();
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string qiOperatingRange = "[7:6]";
                byte dataByte = qIMsg.PktByteList[1];
                byte dataByte1 = (byte)((dataByte >> 6) & 0x03);
                // Marks the scale as set by configuration. Unless QI_BPP_MODIFIED is true, this
                // stops ReceivedPowerSixteen from replacing the scale with its coil-type default.
                IsMaxPowerUpdatedFromCFG = true;
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_00, dataByte1, dataByte1, "Power Class :" + dataByte1, ByteInd.B1_07, qiOperatingRange));
                byte dataByte2 = (byte)(dataByte & 0x3f);
                qiOperatingRange = "[5:0]";
                // Reference power is the six-bit value halved, multiplied by 10 to the power of
                // the power class, and rounded to two decimals. Byte 1 0x0A gives class 0 and 10 /
                // 2 * 1 = 5 W, while 0x4A gives class 1 and 5 * 10 = 50 W. The element keeps the
                // raw six bits as its first value and the watts as its second.
                MaximumPowerValue = Math.Round((dataByte2 / 2.0) * (Math.Pow(10, dataByte1)),2);
                // Stored as the configuration maximum. ReceivedPowerEight and ReceivedPowerSixteen
                // fall back to it whenever negotiation has not completed or the SRQ reference
                // power was not acknowledged.
                AppController.MaxPowerInfo.MaxPowerCFG = MaximumPowerValue;
                String dataString = "Reference Power:";
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_1E, dataByte2, MaximumPowerValue, dataString + (MaximumPowerValue.ToString())+"W", ByteInd.B1_07, qiOperatingRange));
                qiOperatingRange = "[7:0]";
                dataByte = qIMsg.PktByteList[2];
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, dataByte, dataByte, "Reserved", ByteInd.B2_15, qiOperatingRange));
                // Byte 3 is reported bit by bit: bits 7 and 3 as ZERO, bit 6 as authentication,
                // bit 5 as reserved, bit 4 as out-of-band, and bits 2 to 0 as a count. Each
                // element carries the extracted bit value unchanged.
                qiOperatingRange = "[7:7]";
                dataByte = qIMsg.PktByteList[3];
                dataByte2 = (byte)((dataByte >> 7) & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_03, dataByte2, dataByte2, "ZERO", ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[6:6]";
                dataByte2 = (byte)((dataByte >> 6) & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Authentication, dataByte2, dataByte2, "Authentication", ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[5:5]";
                dataByte2 = (byte)((dataByte >> 5) & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, dataByte2, dataByte2, "Reserved", ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[4:4]";
                dataByte2 = (byte)((dataByte >> 4) & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.OOB_bit, dataByte2, dataByte2, "OutofBand", ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[3:3]";
                dataByte2 = (byte)((dataByte >> 3) & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_03, dataByte2, dataByte2, "ZERO", ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[2:0]";
                dataByte2 = (byte)(dataByte & 0x07);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.COUNT, dataByte2, dataByte2, "Count: " + dataByte2, ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[7:3]";
                dataByte = qIMsg.PktByteList[4];
                dataByte2 = (byte)((dataByte >> 3) & 0x1f);
                // Window size and offset are both counted in 4 ms units, and their sum accumulates
                // into Twindow_offset, which was reset to 0 above. Byte 4 0x2B (0010 1011) gives
                // size 5 * 4 = 20 ms and offset 3 * 4 = 12 ms, leaving Twindow_offset at 32.
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Window_size, dataByte2, dataByte2 * 4, "Window size :" + ((int)(dataByte2 * 4)) + "mSecs", ByteInd.B4_31, qiOperatingRange));
                FWAppObj.FWHost.Twindow_offset += (dataByte2 * 4);
                qiOperatingRange = "[2:0]";
                dataByte2 = (byte)(dataByte & 0x07);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.DataModulation_Windowoffset, dataByte2, dataByte2 * 4, "Window Offset :" + ((int)(dataByte2 * 4)) + "mSecs", ByteInd.B3_23, qiOperatingRange));
                FWAppObj.FWHost.Twindow_offset += (dataByte2 * 4);
                qiOperatingRange = "[7:7]";
                dataByte = qIMsg.PktByteList[5];
                dataByte2 = (byte)((dataByte >> 7) & 0x01);
                string dataString2 = "";
                // Bit 7 of byte 5 picks the NEG text and bit 6 the polarity text. Depth, buffer
                // size and dup are reported as raw bit values with no conversion.
                if (dataByte2 == 0)
                    dataString2 = "NEG: Disabled";
                else
                    dataString2 = "NEG: Enabled";
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.FSK_NEG, dataByte2, dataByte2, dataString2, ByteInd.B5_39, qiOperatingRange));
                qiOperatingRange = "[6:6]";
                dataByte2 = (byte)((dataByte >> 6) & 0x01);
                if (dataByte2 == 0)
                    dataString2 = "Polarity: Positive";
                else
                    dataString2 = "Polarity: Negative";
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.FSK_Polarity, dataByte2, dataByte2, dataString2, ByteInd.B5_39, qiOperatingRange));
                qiOperatingRange = "[5:4]";
                dataByte2 = (byte)((dataByte >> 4) & 0x03);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.FSK_Depth, dataByte2, dataByte2, "Depth: " + dataByte2, ByteInd.B5_39, qiOperatingRange));
                qiOperatingRange = "[3:1]";
                dataByte2 = (byte)((dataByte >> 1) & 0x07);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.FSK__Buffersize, dataByte2, dataByte2, "Buffer Size", ByteInd.B5_39, qiOperatingRange));
                qiOperatingRange = "[0:0]";
                dataByte2 = (byte)(dataByte & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.FSK_Dup, dataByte2, dataByte2, "Dup", ByteInd.B5_39, qiOperatingRange));

            }
            return qIMsges;
        }
        /// <summary>
        /// Reports byte 1 as the control error value after converting it with
        /// StaticHelpers.ConvertTwosComplementByteToInteger. Both element values and the text carry
        /// that helper's integer rather than the 0 to 255 byte.
        /// </summary>
        public List<QIMsgElement> ControlErrorPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                int dataInt = StaticHelpers.ConvertTwosComplementByteToInteger(qIMsg.PktByteList[1]);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.CTRL, dataInt, dataInt, "Control Error Value : " + dataInt, ByteInd.B1_07, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Compares byte 1 against the RejectRetry, RejectNo_Trai and AcceptRetry enum values to
        /// choose a DSR_Response label. 0xFF is matched as a literal and labelled Accept, and any
        /// other byte is labelled Unknown; the element keeps the raw byte whatever the label.
        /// </summary>
        public List<QIMsgElement> Data_Stream_response(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte = qIMsg.PktByteList[1];
                if (dataByte == (byte)DSR_Response.RejectRetry)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.NegResp, dataByte, dataByte, DSR_Response.RejectRetry.ToString(), ByteInd.B1_07, qiOperatingRange));
                else if (dataByte == (byte)DSR_Response.RejectNo_Trai)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.NegResp, dataByte, dataByte, DSR_Response.RejectNo_Trai.ToString(), ByteInd.B1_07, qiOperatingRange));
                else if (dataByte == (byte)DSR_Response.AcceptRetry)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.NegResp, dataByte, dataByte, DSR_Response.AcceptRetry.ToString(), ByteInd.B1_07, qiOperatingRange));
                else if (dataByte == 0xff)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.NegResp, dataByte, dataByte, DSR_Response.Accept.ToString(), ByteInd.B1_07, qiOperatingRange));
                else
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.NegResp, dataByte, dataByte, DSR_Response.Unknown.ToString(), ByteInd.B1_07, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Translates the end-power-transfer code in byte 1 into text. Codes 7, 9 and everything
        /// above 14 read Reserved, and the raw code is kept as the element value.
        /// </summary>
        public List<QIMsgElement> EndPowerTransferPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte = qIMsg.PktByteList[1];
                string dataString = "";
                if (dataByte == 0)
                    dataString += "EPT null";
                else if (dataByte == 1)
                    dataString += "Charge Complete";
                else if (dataByte == 2)
                    dataString += "Internal fault";
                else if (dataByte == 3)
                    dataString += "Over Temperature";
                else if (dataByte == 4)
                    dataString += "Over Voltage";
                else if (dataByte == 5)
                    dataString += "Over Current";
                else if (dataByte == 6)
                    dataString += "Battery Failure";
                else if (dataByte == 7)
                    dataString += "Reserved";
                else if (dataByte == 8)
                    dataString += "No Response";
                else if (dataByte == 9)
                    dataString += "Reserved";
                else if (dataByte == 10)
                    dataString += "Abort Negotiation";
                else if (dataByte == 11)
                    dataString += "Restart Power Transfer";
                else if (dataByte == 12)
                    dataString += "Re-ping";
                else if (dataByte == 13)
                    dataString += "EPT RFID/NFC";
                else if (dataByte == 14)
                {
                    // Code 14 is the only code whose text depends on state. It reads EPT ptxnfc
                    // only when DecodeHelper.DecodedAppmode is WBC_WCP at decode time, and
                    // Reserved otherwise.
                    if (DecodeHelper.DecodedAppmode == QIAppMode.WBC_WCP)
                        dataString += "EPT ptxnfc";
                    else
                        dataString += "Reserved";
                }
                else
                    dataString += "Reserved";
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_0B, dataByte, dataByte, dataString, ByteInd.B1_07, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Requires bytes 1 to 8 and emits one hex element per byte from index 1 up to the
        /// second-to-last, so a packet longer than nine bytes also lists its extra bytes.
        /// </summary>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)
            {
                byte dataByte1, dataByte2, dataByte3, dataByte4, dataByte5, dataByte6, dataByte7, dataByte8;
                dataByte1 = qIMsg.PktByteList[1];
                dataByte2 = qIMsg.PktByteList[2];
                dataByte3 = qIMsg.PktByteList[3];
                dataByte4 = qIMsg.PktByteList[4];
                dataByte5 = qIMsg.PktByteList[5];
                dataByte6 = qIMsg.PktByteList[6];
                dataByte7 = qIMsg.PktByteList[7];
                dataByte8 = qIMsg.PktByteList[8];
                string qiOperatingRange = "[7:0]";
                long dataInt = ((long)dataByte1 << 56) | ((long)dataByte2 << 48) | ((long)dataByte3 << 40) | ((long)dataByte4 << 32) | ((long)dataByte5 << 24) | ((long)dataByte6 << 16) | ((long)dataByte7 << 8) | dataByte8;
                for (int pkByt = 1; pkByt < qIMsg.PktByteList.Count - 1; pkByt++)
                {

                    // ToString("X") drops the leading zero, so values 0 to 15 get an explicit
                    // "0x0" prefix to keep two hex digits. For example, 10 becomes 0x0A and 31
                    // becomes 0x1F.
                    if (qIMsg.PktByteList[pkByt] <= 15)
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_17, qIMsg.PktByteList[pkByt], qIMsg.PktByteList[pkByt], "0x0" + qIMsg.PktByteList[pkByt].ToString("X").ToUpper(), (ByteInd)pkByt, qiOperatingRange));
                    else
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_17, qIMsg.PktByteList[pkByt], qIMsg.PktByteList[pkByt], "0x" + qIMsg.PktByteList[pkByt].ToString("X").ToUpper(), (ByteInd)pkByt, qiOperatingRange));
						
                }
            }
            return qIMsges;
        }
        /// <summary>
        /// Needs bytes 1 and 2. The low two bits of byte 1 give the type, and byte 2 is the support
        /// data. The value is converted only in Engineering or ProductionTest app mode and only for
        /// type 1; otherwise the raw byte is reported with no unit.
        /// </summary>
        public List<QIMsgElement> FODStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                string qiOperatingRange = "[7:2]";
                byte dataByte = qIMsg.PktByteList[1];
                byte dataByte2 = (byte)((dataByte >> 2) & 0x3f);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Reserved, dataByte2, dataByte2, "Reserved", ByteInd.B1_07, qiOperatingRange));
                qiOperatingRange = "[1:0]";
                byte dataByte3 = (byte)(dataByte & 0x03);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_26, dataByte3, dataByte3, "Type : " + dataByte3, ByteInd.B1_07, qiOperatingRange));
                qiOperatingRange = "[7:0]";
                dataByte = qIMsg.PktByteList[2];
                double FodPwr = dataByte;
                string dataString = "FOD Support data: " + FodPwr.ToString("0.##") + " ";
                if (FWAppObj.FWHost.AppMode == AppModule.Engineering || FWAppObj.FWHost.AppMode == AppModule.ProductionTest)
                {
                    switch (dataByte3)
                    {
                        case 1://kHz
                            // For type 1 the byte is offset by 72 and halved to give kHz, covering
                            // 36 to 163.5 kHz. For example, byte 100 gives (100 + 72) / 2 = 86
                            // kHz.
                            FodPwr = (FodPwr + 72) * (1 / 2.0);
                            dataString = "FOD Support data: " + FodPwr.ToString("0.##") + " kHz";
                            break;
                    }
                }
                // The first value stays the raw byte and the second is FodPwr, which equals the
                // raw byte whenever no conversion applied.
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_2F, dataByte, FodPwr, dataString, ByteInd.B2_15, qiOperatingRange));
            }
            return qIMsges;
        }

        /// <summary>
        /// Reports byte 1 unchanged as the requested packet header.
        /// </summary>
        public List<QIMsgElement> GeneralRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte = qIMsg.PktByteList[1];
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_19, dataByte, dataByte, "Request : " + dataByte, ByteInd.B1_07, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Needs bytes 1 to 7. Byte 1 holds the major and minor version nibbles, and bytes 2 and 3
        /// the manufacturer code. The top bit of byte 4 is the extension flag; its low seven bits
        /// start the 31-bit basic device identifier, which bytes 5 to 7 complete. It also refreshes
        /// DecodeHelper.DecodedSpecmode, which ReceivedPowerEight checks, and may set
        /// DecodeHelper.DecodedIsCalibPhaseDone.
        /// </summary>
        public List<QIMsgElement> IdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 7)
            {
                string qiOperatingRange = "[7:4]";
                byte dataByte = qIMsg.PktByteList[1];
                byte dataByte2 = (byte)((dataByte >> 4) & 0x0f);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_10, dataByte2, dataByte2, "Major version :" + dataByte2, ByteInd.B1_07, qiOperatingRange));
                byte majorVersion = dataByte2;
                qiOperatingRange = "[3:0]";
                dataByte2 = (byte)(dataByte & 0x0f);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_11, dataByte2, dataByte2, "Minor version : " + dataByte2, ByteInd.B1_07, qiOperatingRange));
                byte minorVersion = dataByte2;
                String specVersion = String.Format("{0}.{1}", majorVersion, minorVersion);
                // The spec mode is recomputed from DecodeHelper.DecodedAppmode through
                // AppController.UpdateQiSpecVersionWrtCert on every identification packet. The
                // version nibbles just decoded are not passed in.
                DecodeHelper.DecodedSpecmode = AppController.UpdateQiSpecVersionWrtCert(DecodeHelper.DecodedAppmode);
                if (FWAppObj.FWHost.AppMode == AppModule.Certification || FWAppObj.FWHost.AppMode == AppModule.Compliance)
                {
                    // Applies only in Certification or Compliance mode, and the test relies on the
                    // declaration order of CoilType. The calibration flag is set when
                    // CoiltypeOfflinepacketupdate orders at or below CoilType.WCP, lies within
                    // TYPE_AA4_36x74 through TYPE_A11 inclusive, or equals TYPE_1. Other app modes
                    // leave the flag alone here.
                    if (!(FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate > CoilType.WCP && (FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate < CoilType.TYPE_AA4_36x74 || FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate > CoilType.TYPE_A11)) ||
                    FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate == CoilType.TYPE_1)
                        DecodeHelper.DecodedIsCalibPhaseDone = true;
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.ProductionTest|| FWAppObj.FWHost.AppMode == AppModule.Engineering)
                {
                }
                qiOperatingRange = "[7:0] - [7:0]";
                dataByte = qIMsg.PktByteList[2];
                // Bytes 2 and 3 form a big-endian 16-bit manufacturer code, printed as four
                // uppercase hex digits; 0x00 and 0x2A give 0x002A.
                uint dataInt = ((uint)dataByte << 8) | qIMsg.PktByteList[3];
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Mcode, (int)dataInt, dataInt, "Manufacturer Code : 0x" + dataInt.ToString("X").ToUpper().PadLeft(4, '0'),
                    "B1[7:0] - B2[7:0]", qiOperatingRange));
                qiOperatingRange = "[7:7]";
                dataByte = qIMsg.PktByteList[4];
                dataByte2 = (byte)((dataByte >> 7) & 0x01);
                // The extension flag is bit 7 of byte 4, and masking it off leaves the top seven
                // bits of the device identifier.
                byte dataByte8 = (byte)(dataByte & 0x7f);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Ext_Indicator, dataByte2, dataByte2, "Ext : " + dataByte2, ByteInd.B30_242, qiOperatingRange));
                qiOperatingRange = "[6:0] + [7:0]";
                byte dataByte3 = qIMsg.PktByteList[5];
                byte dataByte4 = qIMsg.PktByteList[6];
                byte dataByte5 = qIMsg.PktByteList[7];
                // Places the seven bits from byte 4 above bytes 5, 6 and 7. Byte 4 0x81 (flag 1)
                // with 0x02, 0x03 and 0x04 gives 0x01020304. The 0x7f mask keeps the result below
                // 2^31, so the cast to int stays positive.
                dataInt = ((uint)dataByte8 << 24) | ((uint)dataByte3 << 16) | ((uint)dataByte4 << 8) | dataByte5;
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.BasicdeviceID, (int)dataInt, dataInt, "Basic Device Identifier: 0x" + dataInt.ToString("X"), "B3[6:0] - B6[7:0]", qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Reports byte 1 as the hold-off time in milliseconds, with no scaling.
        /// </summary>
        public List<QIMsgElement> PowerControlHoldoffPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte = qIMsg.PktByteList[1];
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_0F, dataByte, dataByte, "Power Control Hold-off Time : " + dataByte + " milli seconds", ByteInd.B1_07, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// To decode  0x24 to 0x28 by displaying "Proprietary_byte" 
        /// Also displaying from Second byte to last second byte 
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <returns> </returns>
        public List<QIMsgElement> ProprietaryPackets(QIMsg qIMsg)
        {
            // Unlike the other decoders, this one has no length check and reads PktByteList[0]
            // first. An empty list therefore throws ArgumentOutOfRangeException, and a one-byte
            // list yields only the header element.
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            string qiOperatingRange = "[7:0]";
            qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_24, qIMsg.PktByteList[0], qIMsg.PktByteList[0], "Proprietary_byte: 0x" + qIMsg.PktByteList[0].ToString("X").ToUpper(), ByteInd.B0_00, qiOperatingRange));
            // Payload runs from index 1 to the second-to-last byte, each element tagged with its
            // index cast to ByteInd, so a two-byte packet reports only the header.
            for (int pkByt = 1; pkByt < qIMsg.PktByteList.Count - 1; pkByt++)
            {
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_Payload, qIMsg.PktByteList[pkByt], qIMsg.PktByteList[pkByt], "Proprietary_Payload: 0x" + qIMsg.PktByteList[pkByt].ToString("X").ToUpper(), (ByteInd)pkByt, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Decodes the 8-bit received power reading against the current maximum power. The result
        /// depends on DecodeHelper.DecodedSpecmode and on state left by earlier configuration and
        /// specific-request packets. Any packet that has byte 1 sets
        /// DecodeHelper.DecodedIsCalibPhaseDone.
        /// </summary>
        public List<QIMsgElement> ReceivedPowerEight(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte = qIMsg.PktByteList[1];
				double MaxidVal = 0;
                // In v13 spec mode the element shows byte 1 as a percentage and carries the raw
                // byte as both values. MaximumPowerValue is used as it stands, without a refresh.
                if(DecodeHelper.DecodedSpecmode == QISpecVersion.v13)
				{
					MaxidVal = Math.Round(((double)dataByte/128)*MaximumPowerValue,3);
					qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_0D, dataByte, dataByte, "Received Power Value : " + dataByte.ToString() + "%", ByteInd.B1_07, qiOperatingRange));
				}
				else
				{
					// Outside v13, the scale is refreshed from MaxPowerInfo. The SRQ reference
					// power is used only when negotiation has completed and the SRQ was
					// acknowledged; otherwise the configuration value is used. This overwrites any
					// coil-type default ReceivedPowerSixteen stored earlier.
					MaximumPowerValue = AppController.MaxPowerInfo.IsNegotiationCompleted && AppController.MaxPowerInfo.IsSRQRPAcknowleged
                        ? AppController.MaxPowerInfo.MaxPowerSRQ : AppController.MaxPowerInfo.MaxPowerCFG;
					// When the QI_BPP_MODIFIED configuration item is true, the scale is forced to
					// 5 W regardless of negotiation. The dynamic cast means the returned object is
					// tested at run time and must evaluate as a boolean.
					if ((dynamic)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.QI_BPP_MODIFIED, false))
					{
						MaximumPowerValue = 5;
					}
					// Watts are byte / 128 times the scale, rounded to three decimals. Byte 64
					// with a 5 W scale gives 2.5 W, and 255 gives 9.961 W, so readings can reach
					// nearly twice the scale.
					MaxidVal = Math.Round(((double)dataByte/128)*MaximumPowerValue,3);
					qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_0D, dataByte, MaxidVal, "Received Power Value : " + MaxidVal.ToString() + "W", ByteInd.B1_07, qiOperatingRange));
					
				}
                DecodeHelper.DecodedIsCalibPhaseDone = true;
            }
            return qIMsges;
        }
        /// <summary>
        /// Decodes the 16-bit received power packet. The low three bits of byte 1 select the mode,
        /// and bytes 2 and 3 hold the reading, which is scaled against a maximum power capped at 15
        /// W. It also refreshes MaximumPowerValue and may apply a coil-type default.
        /// </summary>
        public List<QIMsgElement> ReceivedPowerSixteen(QIMsg qIMsg)
        {

            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string qiOperatingRange = "[7:3]";
                byte dataByte = qIMsg.PktByteList[1];
                byte dataByte2 = (byte)((dataByte >> 3) & 0x1f);

                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_Reserved_1, dataByte2, dataByte2, "Reserved", ByteInd.B1_07, qiOperatingRange));

                byte dataByte3 = (byte)(dataByte & 0x07);

                qiOperatingRange = "[2:0]";
                // Modes 0 to 4 read RP/0 to RP/4, and modes 5 to 7 read Reserved.
                if (dataByte3 == 0)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.XP, dataByte3, dataByte3, "RP/0", ByteInd.B1_07, qiOperatingRange));
                else if (dataByte3 == 1)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.XP, dataByte3, dataByte3, "RP/1", ByteInd.B1_07, qiOperatingRange));
                else if (dataByte3 == 2)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.XP, dataByte3, dataByte3, "RP/2", ByteInd.B1_07, qiOperatingRange));
                else if (dataByte3 == 3)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.XP, dataByte3, dataByte3, "RP/3", ByteInd.B1_07, qiOperatingRange));
                else if (dataByte3 == 4)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.XP, dataByte3, dataByte3, "RP/4", ByteInd.B1_07, qiOperatingRange));
                else
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.XP, dataByte3, dataByte3, "Reserved", ByteInd.B1_07, qiOperatingRange));

                // Only modes 0 and 4 mark the calibration phase done; the other modes leave
                // DecodeHelper.DecodedIsCalibPhaseDone unchanged.
                if (dataByte3 == 0 || dataByte3 == 4)
                    DecodeHelper.DecodedIsCalibPhaseDone = true;
                qiOperatingRange = "[7:0]";
                dataByte = qIMsg.PktByteList[2];
                // Bytes 2 and 3 form a big-endian unsigned reading from 0 to 65535.
                uint dataInt = ((uint)dataByte << 8) | qIMsg.PktByteList[3];//Appended Byt1[7];To get 16 Bit Value
                // Makes the same SRQ-or-configuration choice as ReceivedPowerEight, on every call,
                // before the coil-type check below.
                MaximumPowerValue = AppController.MaxPowerInfo.IsNegotiationCompleted && AppController.MaxPowerInfo.IsSRQRPAcknowleged
                        ? AppController.MaxPowerInfo.MaxPowerSRQ : AppController.MaxPowerInfo.MaxPowerCFG;
                dynamic IsMaxCfgUpdated = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.QI_BPP_MODIFIED, false);
                // The coil-type default applies while the scale is not yet marked as set, or
                // whenever QI_BPP_MODIFIED is true. Because the flag is set here, and
                // configuration and SRQ 0x04 also set it, the default is otherwise skipped once
                // any of those has run. The default is 8 W for TYPE_15x15, 12 W for TYPE_27x45, 15
                // W for the four listed larger coils, and 5 W for any other coil, including the
                // initial CoilType.NULL.
                if (!IsMaxPowerUpdatedFromCFG || IsMaxCfgUpdated)
                {
                    IsMaxPowerUpdatedFromCFG = true;
                    if (coiltype == CoilType.TYPE_15x15 )
                    {
                        MaximumPowerValue = 8;
                    }
                    else if (coiltype == CoilType.TYPE_27x45)
                    {
                        MaximumPowerValue = 12;
                    }
                    else if (coiltype == CoilType.TYPE_30x54 || coiltype == CoilType.TYPE_40x100 || coiltype == CoilType.TYPE_WEOC_4863 || coiltype == CoilType.TYPE_MP_A2)
                    {
                        MaximumPowerValue = 15;
                    }
                    else
                    {
                        MaximumPowerValue = 5;
                    }

                }

                    double pwr = MaximumPowerValue;
                    // The 15 W cap applies to this reading only. MaximumPowerValue itself keeps
                    // any larger value, such as 50 W from a class-1 configuration.
                    if (pwr > 15)
                        pwr = 15;

                    // Watts are reading / 32768 times the capped scale, rounded to three decimals.
                    // 0x4000 (16384) with a 15 W scale gives 7.5 W, and the largest reading,
                    // 65535, gives just under twice the scale.
                    double powertemp = Math.Round(((double)dataInt / 32768) * pwr, 3);//(2^15=32768);
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_0D, (int)dataInt, powertemp, "Estimated Received Power Value: " + powertemp + "W", ByteInd.B26_1A, qiOperatingRange));

                

            }
            return qIMsges;
        }
        /// <summary>
        /// Before any length check, this clears DecodeHelper.DecodedIsReNegPhaseDone and may clear
        /// DecodedisMPPRestrictedmode, so even a packet without byte 1 changes that state. When
        /// byte 1 is present, it is reported as a reserved value.
        /// </summary>
        public List<QIMsgElement> RenegotiatePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            DecodeHelper.DecodedIsReNegPhaseDone = false;

            // The restricted-mode flag is cleared only when StaticHelpers.VerifyMPPCertification
            // returns true for these arguments, of which DecodeHelper.DecodedAppmode is the only
            // one that varies. Otherwise the flag keeps its value.
            if (StaticHelpers.VerifyMPPCertification(DutProfile.EPP, DecodeHelper.DecodedAppmode, DutProfile.EPP, QIAppMode.WBC_WPC6, CoilType.NULL, CoilType.NULL, MagneticCoverType.NULL))
                DecodeHelper.DecodedisMPPRestrictedmode = false;
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte = qIMsg.PktByteList[1];
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_19, dataByte, dataByte, "Reserved :" + dataByte, ByteInd.B1_07, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Reports byte 1 as signal strength and, as a side effect, re-estimates timePerbit from
        /// the packet's timing.
        /// </summary>
        public List<QIMsgElement> SignalStrengthPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte = qIMsg.PktByteList[1];
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.SST, dataByte, dataByte, "Signal Strength Value : " + dataByte, ByteInd.B1_07, qiOperatingRange));
                // Divides the packet duration by the preamble count plus 32.5 further bit times.
                // With PreambleCount 11 the divisor is 43.5, and a duration of 0.02175 gives
                // 0.0005, the field's starting value. A stop time earlier than the start time
                // yields a negative result.
                timePerbit = ((qIMsg.dStopTime - qIMsg.dStartTime) / (qIMsg.PreambleCount + 11 + 11 + 10.5));
            }
            return qIMsges;
        }
        /// <summary>
        /// Needs bytes 1 and 2. Byte 1 is the request code and is labelled first; byte 2 is then
        /// decoded according to that code. Code 0x04 has a lasting effect: it replaces
        /// MaximumPowerValue and AppController.MaxPowerInfo.MaxPowerSRQ and marks the scale as set,
        /// which later received-power packets rely on.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {

            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)
            {
                byte dataByte1 = qIMsg.PktByteList[1];
                byte dataByte2 = qIMsg.PktByteList[2];
                string qiOperatingRange = "[7:0]";
                // Codes 0 to 6 take their SpecificRequestField_1_3 names. Codes within the enum's
                // Reserved to XPv1_3 range or its Proprietary to Proprietary255 range get generic
                // labels. A code outside both ranges gets no label element, though its value
                // element below is still added.
                if (dataByte1 <= 0x06)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, dataByte1, dataByte1, ((SpecificRequestField_1_3)dataByte1).ToString(), ByteInd.B1_07, qiOperatingRange));
                else if (dataByte1 >= (byte)SpecificRequestField_1_3.Reserved && dataByte1 <= (byte)SpecificRequestField_1_3.XPv1_3)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, dataByte1, dataByte1, "Reserved", ByteInd.B1_07, qiOperatingRange));
                else if (dataByte1 >= (byte)SpecificRequestField_1_3.Proprietary && dataByte1 <= (byte)SpecificRequestField_1_3.Proprietary255)
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, dataByte1, dataByte1, "Proprietary".ToString(), ByteInd.B1_07, qiOperatingRange));
                if (dataByte1 == 0x00)
                {
                    // Code 0 only sets DecodeHelper.isSrqEnLogged through forceBppIfNoSrq, then
                    // reports byte 2 unchanged.
                    forceBppIfNoSrq();
                    qiOperatingRange = "[7:0]";
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_02, dataByte2, dataByte2, "SRQ/en : " + dataByte2, ByteInd.B2_15, qiOperatingRange));
                }
                else if (dataByte1 == 0x01)
                {
                    qiOperatingRange = "[7:6]";
                    byte temp = (byte)((dataByte2 >> 6) & 0x03);
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, temp, temp, "Reserved", ByteInd.B2_15, qiOperatingRange));
                    qiOperatingRange = "[5:0]";
                    temp = (byte)(dataByte2 & 0x3f);                   
                    // The low six bits of byte 2 count half-watts, so 0x0A gives 5 W and the
                    // maximum, 63, gives 31.5 W. This value is only displayed; it does not change
                    // MaximumPowerValue.
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.XP_POWER, temp, temp * (0.5), "Guaranteed Power Value: " + (temp * (0.5)) + "W", ByteInd.B2_15, qiOperatingRange));
                }

                else if (dataByte1 == 0x02)
                {
                    qiOperatingRange = "[7:0]";
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_06, dataByte2, dataByte2, "Received Power Packet Header : " + dataByte2, ByteInd.B2_15, qiOperatingRange));

                }
                else if (dataByte1 == 0x03)
                {
                    qiOperatingRange = "[7:3]";
                    byte temp = (byte)((dataByte2 >> 3) & 0x1f);
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, temp, temp, "Reserved", ByteInd.B2_15, qiOperatingRange));
                    qiOperatingRange = "[2:2]";
                    temp = (byte)((dataByte2 >> 2) & 0x01);
                    string dataStr = "";
                    if (temp == 0)
                        dataStr = "Polarity : Default";
                    else
                        dataStr = "Polarity : Reserved";
                        // This Add runs for both polarity values; only the text differs.
                        qIMsges.Add(new QIMsgElement(MsgDecodedEnum.FSK_Polarity, temp, temp, dataStr, ByteInd.B2_15, qiOperatingRange));
                    qiOperatingRange = "[1:0]";
                    temp = (byte)(dataByte2 & 0x03);
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.FSK_Depth, temp, temp, "Depth : " + temp, ByteInd.B2_15, qiOperatingRange));

                }
                else if (dataByte1 == 0x04)
                {
                    qiOperatingRange = "[7:6]";
                    byte temp = (byte)((dataByte2 >> 6) & 0x03);
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, temp, temp, "Reserved", ByteInd.B2_15, qiOperatingRange));

                    qiOperatingRange = "[5:0]";
                    temp = (byte)(dataByte2 & 0x3f);
                    // Uses the same half-watt encoding as code 0x01, but stores the result: 0x1E
                    // (30) makes MaximumPowerValue and MaxPowerSRQ 15 W. The received-power
                    // decoders use MaxPowerSRQ once negotiation has completed and the SRQ is
                    // acknowledged. Unless QI_BPP_MODIFIED is true, the flag set here also stops
                    // the coil-type default in ReceivedPowerSixteen.
                    MaximumPowerValue = Math.Round(temp * (0.5),2);
                    AppController.MaxPowerInfo.MaxPowerSRQ = MaximumPowerValue;
                    IsMaxPowerUpdatedFromCFG = true;
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.New_ref_pwr, temp, (temp * (0.5)), "New Reference power value is :" + (temp * (0.5)) + "W", ByteInd.B2_15, qiOperatingRange));

                }
                else if (dataByte1 == 0x05)
                {
                    qiOperatingRange = "[7:6]";
                    byte temp = (byte)((dataByte2 >> 6) & 0x03);
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, temp, temp, "Reserved", ByteInd.B2_15, qiOperatingRange));

                    qiOperatingRange = "[5:0]";
                    temp = (byte)(dataByte2 & 0x3f);
                    // The six-bit value is shown raw and as a time in 0.2 s steps, so 10 gives a
                    // T_reping of 2 s.
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Sourcereping, temp, Convert.ToDouble(temp), "SRQ/Re-Ping value : " + temp.ToString("#0.##") + "T_reping : " + (temp * 0.2).ToString("#0.##") + "s", ByteInd.B2_15, qiOperatingRange));

                }
                else if (dataByte1 == 0x06) // added RCS for V1_3
                {
                    qiOperatingRange = "[7:0]";
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, dataByte2, dataByte2, " SRQ/RCS : " + dataByte2, ByteInd.B2_15, qiOperatingRange));

                }
                else if (dataByte1 > 0x06 && dataByte1 < 0xF0)
                {
                    qiOperatingRange = "[7:0]";
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_01, dataByte2, dataByte2, "Reserved : " + dataByte2, ByteInd.B2_15, qiOperatingRange));

                }
                else if (dataByte1 >= 0xF0 && dataByte1 <= 0xFF)
                {
                    qiOperatingRange = "[7:0]";
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_24, dataByte2, dataByte2, "Proprietary : " + dataByte2, ByteInd.B2_15, qiOperatingRange));

                }
            }
            return qIMsges;
        }
        /// <summary>
        /// Only sets DecodeHelper.isSrqEnLogged to true; nothing in this class reads or clears it.
        /// </summary>
        private void forceBppIfNoSrq()
        {
            DecodeHelper.isSrqEnLogged = true;
        }
        /// <summary>
        /// Needs bytes 1 to 5. Bytes 1 to 3 form a 24-bit big-endian identifier and bytes 4 and 5 a
        /// 16-bit CRC, both shown in hex without leading zeros; bytes 0x12, 0x34 and 0x56 give WPID
        /// 0x123456. The CRC is displayed but not checked.
        /// </summary>
        public List<QIMsgElement> WPIDDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 5)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte1 = qIMsg.PktByteList[1];
                byte dataByte2 = qIMsg.PktByteList[2];
                byte dataByte3 = qIMsg.PktByteList[3];

                uint dataInt = ((((uint)dataByte1 << 8) | dataByte2) << 8) | dataByte3;
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.WPID, (int)dataInt, dataInt, "WPID : 0x" + dataInt.ToString("X"), ByteInd.B31_1E, qiOperatingRange));

                dataByte1 = qIMsg.PktByteList[4];
                dataByte2 = qIMsg.PktByteList[5];
                dataInt = ((uint)dataByte1 << 8) | dataByte2;
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.CRC16, (int)dataInt, dataInt, "CRC: 0x" + dataInt.ToString("X"), ByteInd.B32_1F, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Lists bytes 1 through the second-to-last as reserved data in decimal. A two-byte packet
        /// passes the length check but yields an empty list, as does anything shorter.
        /// </summary>
        public List<QIMsgElement> ReservedDataPacket(QIMsg qIMsg)
        {

            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";

                for (int pkByt = 1; pkByt < qIMsg.PktByteList.Count - 1; pkByt++)
                {
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_Reserved_1, qIMsg.PktByteList[pkByt], qIMsg.PktByteList[pkByt], "Reserved Data : " + qIMsg.PktByteList[pkByt], (ByteInd)pkByt, qiOperatingRange));
                }
                return qIMsges;
            }
            else
                return qIMsges;
        }
        /// <summary>
        /// Walks the bytes and handles length the same way as ReservedDataPacket, tagging each
        /// payload byte with MsgDecodedEnum.Reserved.
        /// </summary>
        public List<QIMsgElement> UnknownPacket(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";

                for (int pkByt = 1; pkByt < qIMsg.PktByteList.Count - 1; pkByt++)
                {
                    qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Reserved, qIMsg.PktByteList[pkByt], qIMsg.PktByteList[pkByt], "Unknown Data : " + qIMsg.PktByteList[0], (ByteInd)pkByt, qiOperatingRange));
                }
                return qIMsges;
            }
            else
                return qIMsges;
        }
        /// <summary>
        /// Reports byte 1 as a reserved value and reads no further bytes.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterDataNotAvailablePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte = qIMsg.PktByteList[1];
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_Reserved_1, dataByte, dataByte, " Reserved ", ByteInd.B1_07, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Needs bytes 1 to 3. Byte 1 holds the major and minor version nibbles, and bytes 2 and 3
        /// a big-endian manufacturer code printed here in decimal, so 0x00 and 0x2A give 42.
        /// </summary>
        public List<QIMsgElement> PowerTransferIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string qiOperatingRange = "[7:4]";
                byte dataByte = qIMsg.PktByteList[1];
                byte dataByte2 = (byte)((dataByte >> 4) & 0x0f);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_10, dataByte2, dataByte2, "Major Version : " + dataByte2, ByteInd.B1_07, qiOperatingRange));
                qiOperatingRange = "[3:0]";
                dataByte2 = (byte)(dataByte & 0x0f);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_11, dataByte2, dataByte2, "Minor Version : " + dataByte2, ByteInd.B1_07, qiOperatingRange));
                qiOperatingRange = "[7:0]";
                dataByte = qIMsg.PktByteList[2];
                uint dataInt = ((uint)dataByte << 8) | qIMsg.PktByteList[3];
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.Mcode, (int)dataInt, dataInt, "Manufacturer Code : " + dataInt, ByteInd.B26_1A, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Needs bytes 1 to 3. Bytes 1 and 2 each carry two reserved bits above a six-bit power in
        /// half-watts, so 0x14 gives 10 W. Byte 3 is a set of single-bit flags around a three-bit
        /// buffer-size code.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterCapabilityPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string qiOperatingRange = "[7:6]";
                byte dataByte2, dataByte;
                dataByte = qIMsg.PktByteList[1];
                dataByte2 = (byte)((dataByte >> 6) & 0x03);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_00, dataByte2, dataByte2, "Reserved" + dataByte2, ByteInd.B1_07, qiOperatingRange));
                qiOperatingRange = "[5:0]";
                dataByte = qIMsg.PktByteList[1];
                dataByte2 = (byte)(dataByte & 0x3f);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.XP_POWER, dataByte2, dataByte2 * 0.5, "Negotiable Load Power :  " + (dataByte2 * 0.5) + "W", ByteInd.B1_07, qiOperatingRange));
                qiOperatingRange = "[7:6]";
                dataByte = qIMsg.PktByteList[2];
                dataByte2 = (byte)((dataByte >> 6) & 0x03);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_Reserved_1, dataByte2, dataByte2, " Reserved " + dataByte2, ByteInd.B2_15, qiOperatingRange));
                qiOperatingRange = "[5:0]";
                dataByte = qIMsg.PktByteList[2];
                dataByte2 = (byte)(dataByte & 0x3f);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_21, dataByte2, dataByte2 * 0.5, "Potential Load Power :  " + (dataByte2 * 0.5) + "W", ByteInd.B2_15, qiOperatingRange));
                qiOperatingRange = "[7:7]";
                dataByte = qIMsg.PktByteList[3];
                dataByte2 = (byte)((dataByte >> 7) & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.duP_bit, dataByte2, dataByte2, "DUP : " + dataByte2, ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[6:6]";
                dataByte2 = (byte)((dataByte >> 6) & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.ar_bit, dataByte2, dataByte2, "AR : " + dataByte2, ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[5:5]";
                dataByte2 = (byte)((dataByte >> 5) & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.OOB_bit, dataByte2, dataByte2, "OB : " + dataByte2, ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[4:2]";
                dataByte2 = (byte)((dataByte >> 2) & 0x07);
                // Buffer size is 16 times 2 to the power of the code: code 0 gives 16, code 3
                // gives 128 and code 7 gives 2048. The element keeps the raw code, and only the
                // text shows the size.
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.BuffSize, dataByte2, dataByte2, "Buffer size : " + (16 * (int)Math.Pow(2, dataByte2)), ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[1:1]";
                dataByte2 = (byte)((dataByte >> 1) & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.WPID, dataByte2, dataByte2, "WPID :" + dataByte2, ByteInd.B3_23, qiOperatingRange));
                qiOperatingRange = "[0:0]";
                dataByte2 = (byte)(dataByte & 0x01);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.NRS, dataByte2, dataByte2, " NRS : " + dataByte2, ByteInd.B3_23, qiOperatingRange));
            }
            return qIMsges;
        }
        /// <summary>
        /// Needs bytes 1 to 3. Bytes 1 and 3 and the top nibble of byte 2 are reported as reserved.
        /// The low bits of byte 2 give the TPS bit, the TDE bit and a two-bit TDS code.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterExtendedCapabilityPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> qIMsges = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string qiOperatingRange = "[7:0]";
                byte dataByte2, dataByte;
                dataByte = qIMsg.PktByteList[1];
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_Reserved_1, dataByte, dataByte, "Reserved", ByteInd.B1_07, qiOperatingRange));
                qiOperatingRange = "[7:4]";
                dataByte = qIMsg.PktByteList[2];
                dataByte2 = (byte)((dataByte >> 4) & 0x0f);
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_Reserved_1, dataByte2, dataByte2, "Reserved", ByteInd.B2_15, qiOperatingRange));
                qiOperatingRange = "[3:3]";
                dataByte = qIMsg.PktByteList[2];
                dataByte2 = (byte)((dataByte >> 3) & 0x01);
                String tpssupport = "";
                // When the bit matches neither TPS constant, the label stays empty and the text
                // reads like TPS():1; the TDE field below behaves the same way.
                if (dataByte2 == (TPS.isSupported))
                {
                    tpssupport = "Supported";
                }
                else if (dataByte2 == (TPS.isNotSupported))
                {
                    tpssupport = "Not Supported";
                }
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.TPS, dataByte2, dataByte2, "TPS(" + tpssupport + "):" + dataByte2, ByteInd.B2_15, qiOperatingRange));
                qiOperatingRange = "[2:2]";
                dataByte = qIMsg.PktByteList[2];
                dataByte2 = (byte)((dataByte >> 2) & 0x01);
                String tdeExecution = "";
                if (dataByte2 == (TDE.isExecuted))
                {
                    tdeExecution = "Executed";
                }
                else if (dataByte2 == (TDE.isNotExecuted))
                {
                    tdeExecution = "Not Executed";
                }
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.TDE, dataByte2, dataByte2, "TDE(" + tdeExecution + "):" + dataByte2, ByteInd.B2_15, qiOperatingRange));
                qiOperatingRange = "[1:0]";
                dataByte = qIMsg.PktByteList[2];
                dataByte2 = (byte)(dataByte & 0x03);
                string tdsStatus = "";
                // TDS codes that match the three TDE_programming values get their names, and the
                // remaining code of the four reads Reserved.
                if (dataByte2 == (int)TDE_programming.NoTagDetected)
                {
                    tdsStatus = "No tag detected";
                }
                else if (dataByte2 == (int)TDE_programming.SingleTagDetected)
                {
                    tdsStatus = "Single tag detected";
                }
                else if (dataByte2 == (int)TDE_programming.MultiTagsDetected)
                {
                    tdsStatus = "Multi tags detected";
                }
                else
                {
                    tdsStatus = "Reserved";
                }
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.TDS, dataByte2, dataByte2, "TDS(" + tdsStatus + "):" + dataByte2, ByteInd.B2_15, qiOperatingRange));
                qiOperatingRange = "[7:0]";
                dataByte = qIMsg.PktByteList[3];
                qIMsges.Add(new QIMsgElement(MsgDecodedEnum.MsgType_Reserved_1, dataByte, dataByte, "Reserved", ByteInd.B3_23, qiOperatingRange));
            }
            return qIMsges;
        }
    }
}
