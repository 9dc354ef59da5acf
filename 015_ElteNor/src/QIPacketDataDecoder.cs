/*
 * Turns raw wireless power packets into lists of labelled fields for display. Each QIMsg's byte
 * list is handed to a decoder picked from its msgType, and the decoder's QIMsgElement entries are
 * appended to the message's iMsgElements. Index 0 of PktByteList is the header, so every decoder
 * reads its payload from index 1 onward; all but ProprietaryPackets first check the length and
 * return an empty list when the packet is too short. The instance keeps one piece of state,
 * MaximumPowerValue, which Configuration and Specific Request packets set and the 8-bit and 24-bit
 * power decoders use for scaling, so decode order matters. Some decoders also change the spec
 * version and phase flags held statically in QIHelper.
 */
using System.Collections.Generic;
using System;
using AppFrameWork;
using static ElteNor.QIHelper;

namespace ElteNor
{
    /// <summary>
    /// A stateful decoder: share one instance across a whole packet stream, so the maximum power
    /// learned from an earlier packet scales the power packets that follow it.
    /// </summary>
    public class QIPacketDataDecoder
    {
        /// <summary>
        /// Read as watts, as the power decoders print their scaled results with a W suffix.
        /// ConfigurationPacketDecode and SpecificRequestPacketDecode (request 0x04) overwrite it.
        /// The rectified, 8-bit and 24-bit power decoders read it, so a power packet decoded before
        /// either of those scales against the 5 W start value.
        /// </summary>
        private double MaximumPowerValue = 5;     // value received from configuration packet
        public QIPacketDataDecoder()
        {
            // Each new instance starts from the 5 W default, so no scaling state carries over from
            // another decoder.
            MaximumPowerValue = 5;     // default value if not received from configuration packet
        }

        /// <summary>
        /// Decodes a batch in list order. Order matters because a Configuration packet earlier in
        /// the list changes the scaling of power packets after it. A message whose type matches no
        /// branch is left untouched.
        /// </summary>
        public void QIMessageDecoder(List<QIMsg> qIMsgs)
        {
            for (int i = 0; i < qIMsgs.Count; i++)
            {
                // AddRange appends and never clears, so decoding the same message twice leaves
                // duplicate elements in iMsgElements. The first matching branch wins and the chain
                // stops there.
                if (qIMsgs[i].msgType == MsgType.Signal_Strength) qIMsgs[i].iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.End_Power_Transfer) qIMsgs[i].iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Control_Error) qIMsgs[i].iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs[i]));

                else if (qIMsgs[i].msgType == MsgType.Charge_Status) qIMsgs[i].iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Power_Control_Hold_off) qIMsgs[i].iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Configuration) qIMsgs[i].iMsgElements.AddRange(ConfigurationPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType._8_bit_Received_Power) qIMsgs[i].iMsgElements.AddRange(EightbitReceivedPowerPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.EightbitRectifiedPower) qIMsgs[i].iMsgElements.AddRange(EightbitRectifiedPowerPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Identification) qIMsgs[i].iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs[i]));
                else if ((qIMsgs[i].msgType == MsgType.DynamicPowerManagement7) || (qIMsgs[i].msgType == MsgType.DynamicPowerManagement6) || (qIMsgs[i].msgType == MsgType.DynamicPowerManagement5) || (qIMsgs[i].msgType == MsgType.DynamicPowerManagement4) || (qIMsgs[i].msgType == MsgType.Proprietary6) || (qIMsgs[i].msgType == MsgType.Proprietary5) || (qIMsgs[i].msgType == MsgType.Proprietary4) || (qIMsgs[i].msgType == MsgType.Proprietary3) || (qIMsgs[i].msgType == MsgType.Proprietary2) || (qIMsgs[i].msgType == MsgType.Proprietary1) || (qIMsgs[i].msgType == MsgType.Proprietary0) || (qIMsgs[i].msgType == MsgType.ProprietaryByte) || (qIMsgs[i].msgType == MsgType.ProprietaryOneByte)) qIMsgs[i].iMsgElements.AddRange(ProprietaryPackets(qIMsgs[i]));
                else if ((qIMsgs[i].msgType == MsgType.WPID73) || (qIMsgs[i].msgType == MsgType.WPID72)) qIMsgs[i].iMsgElements.AddRange(WPIDDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Extended_Identification) qIMsgs[i].iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.General_Request) qIMsgs[i].iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Specific_Request) qIMsgs[i].iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType._24_bit_Received_Power) qIMsgs[i].iMsgElements.AddRange(TwentyFourBitReceivedPowerPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.Renegotiate) qIMsgs[i].iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.FOD_Status) qIMsgs[i].iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs[i]));

                else if (qIMsgs[i].msgType == MsgType.PTCapability) qIMsgs[i].iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.PTDataNotAvailable) qIMsgs[i].iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs[i]));
                else if (qIMsgs[i].msgType == MsgType.PowerTransferIdentification) qIMsgs[i].iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs[i]));

            }
        }

        /// <summary>
        /// Same dispatch as the list overload, for one message. Any branch added to one overload
        /// has to be added to the other, or the two entry points will decode different sets of
        /// types.
        /// </summary>
        public void QIMessageDecoder(QIMsg qIMsgs)
        {
            if (qIMsgs.msgType == MsgType.Signal_Strength) qIMsgs.iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.End_Power_Transfer) qIMsgs.iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Control_Error) qIMsgs.iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs));

            else if (qIMsgs.msgType == MsgType.Charge_Status) qIMsgs.iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Power_Control_Hold_off) qIMsgs.iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Configuration) qIMsgs.iMsgElements.AddRange(ConfigurationPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType._8_bit_Received_Power) qIMsgs.iMsgElements.AddRange(EightbitReceivedPowerPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.EightbitRectifiedPower) qIMsgs.iMsgElements.AddRange(EightbitRectifiedPowerPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Identification) qIMsgs.iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs));
            else if ((qIMsgs.msgType == MsgType.DynamicPowerManagement7) || (qIMsgs.msgType == MsgType.DynamicPowerManagement6) || (qIMsgs.msgType == MsgType.DynamicPowerManagement5) || (qIMsgs.msgType == MsgType.DynamicPowerManagement4) || (qIMsgs.msgType == MsgType.Proprietary6) || (qIMsgs.msgType == MsgType.Proprietary5) || (qIMsgs.msgType == MsgType.Proprietary4) || (qIMsgs.msgType == MsgType.Proprietary3) || (qIMsgs.msgType == MsgType.Proprietary2) || (qIMsgs.msgType == MsgType.Proprietary1) || (qIMsgs.msgType == MsgType.Proprietary0) || (qIMsgs.msgType == MsgType.ProprietaryByte) || (qIMsgs.msgType == MsgType.ProprietaryOneByte)) qIMsgs.iMsgElements.AddRange(ProprietaryPackets(qIMsgs));
            else if ((qIMsgs.msgType == MsgType.WPID72) || (qIMsgs.msgType == MsgType.WPID73)) qIMsgs.iMsgElements.AddRange(WPIDDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Extended_Identification) qIMsgs.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.General_Request) qIMsgs.iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Specific_Request) qIMsgs.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType._24_bit_Received_Power) qIMsgs.iMsgElements.AddRange(TwentyFourBitReceivedPowerPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Renegotiate) qIMsgs.iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.FOD_Status) qIMsgs.iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs));

            else if (qIMsgs.msgType == MsgType.PTCapability) qIMsgs.iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.PTDataNotAvailable) qIMsgs.iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.PowerTransferIdentification) qIMsgs.iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs));

        }
        #region core packets

        #region Not integrated packets
        /// <summary>
        /// Reports byte 1 as a raw unsigned value from 0 to 255, with no scaling.
        /// </summary>
        public List<QIMsgElement> SignalStrengthPacketDecode(QIMsg qIMsg)
        {
            // Every decoder builds a fresh list, so the caller owns the returned elements and
            // nothing is kept in this instance.
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            // Count > 1 means the header plus at least one payload byte. A header-only packet
            // yields an empty list rather than an exception.
            if (qIMsg.PktByteList.Count > 1)            // Checking for min number of expected bytes
            {

                // Bit-range label stored with the element; "[7:0]" marks a field that spans the
                // whole byte.
                string byteArray = "[7:0]";
                byte byte_u8_SignalStrengthvalue = qIMsg.PktByteList[1];
                // The raw value and the scaled value are the same number here, because signal
                // strength is not converted.
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Signal_Strength_value, byte_u8_SignalStrengthvalue, byte_u8_SignalStrengthvalue, "Signal Strength Value:" + byte_u8_SignalStrengthvalue.ToString(), ByteInd.B1, byteArray));
            }
            return decodedMsgElements;
        }
        /// <summary>
        /// Maps the reason code in byte 1 to text. Codes 7, 9 and anything above 12 all read
        /// "Reserved", so different raw values can share one description. The raw byte is still
        /// kept on the element so they remain distinguishable.
        /// </summary>
        public List<QIMsgElement> EndPowerTransferPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            string byteArray = "[7:0]";
            if (qIMsg.PktByteList.Count > 1)
            {
                byte byte_u8_End_PowerTransferOctetValue = qIMsg.PktByteList[1];

                string EndPowerTransferOctetDescription = "";
                // A chain of equality tests on the code. For example, 0x0A gives "Negotiation
                // Failure" and 0x0D falls through to the final else and gives "Reserved".
                if (byte_u8_End_PowerTransferOctetValue == 0) EndPowerTransferOctetDescription += "unknown";
                else if (byte_u8_End_PowerTransferOctetValue == 1) EndPowerTransferOctetDescription += "Charge Complete";
                else if (byte_u8_End_PowerTransferOctetValue == 2) EndPowerTransferOctetDescription += "Internal fault";
                else if (byte_u8_End_PowerTransferOctetValue == 3) EndPowerTransferOctetDescription += "Over Temperature";
                else if (byte_u8_End_PowerTransferOctetValue == 4) EndPowerTransferOctetDescription += "Over Voltage";
                else if (byte_u8_End_PowerTransferOctetValue == 5) EndPowerTransferOctetDescription += "Over Current";
                else if (byte_u8_End_PowerTransferOctetValue == 6) EndPowerTransferOctetDescription += "Battery Failure";
                else if (byte_u8_End_PowerTransferOctetValue == 7) EndPowerTransferOctetDescription += "Reserved";
                else if (byte_u8_End_PowerTransferOctetValue == 8) EndPowerTransferOctetDescription += "No Response";
                else if (byte_u8_End_PowerTransferOctetValue == 9) EndPowerTransferOctetDescription += "Reserved";
                else if (byte_u8_End_PowerTransferOctetValue == 10) EndPowerTransferOctetDescription += "Negotiation Failure";
                else if (byte_u8_End_PowerTransferOctetValue == 11) EndPowerTransferOctetDescription += "Restart Power Transfer";
                else if (byte_u8_End_PowerTransferOctetValue == 12) EndPowerTransferOctetDescription += "Re-ping";
                else EndPowerTransferOctetDescription += "Reserved";

                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EndPowerTransferOctetvalue, byte_u8_End_PowerTransferOctetValue, byte_u8_End_PowerTransferOctetValue, EndPowerTransferOctetDescription, ByteInd.B1, byteArray));
            }

            return decodedMsgElements;
        }

        /// <summary>
        /// Byte 1 is passed through the QIHelper conversion before it is stored, so the element
        /// carries an int rather than the raw byte. That int serves as both the raw and the scaled
        /// value.
        /// </summary>
        public List<QIMsgElement> ControlErrorPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string byteArray = "[7:0]";
                // The converted int, not the original byte, is stored in both value slots and
                // printed in the description.
                int int_u8_ControlErrorvalue = ConvertTwosComplementByteToInteger(qIMsg.PktByteList[1]);

                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Control_Error_Value, int_u8_ControlErrorvalue, int_u8_ControlErrorvalue, "Control Error Value:" + int_u8_ControlErrorvalue.ToString(), ByteInd.B1, byteArray));
            }
            return decodedMsgElements;
        }
        /// <summary>
        /// Byte 1 is shown in hex, and the value 0xFF is treated as a sentinel.
        /// </summary>
        public List<QIMsgElement> ChargeStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string byteArray = "[7:0]";
                byte byte_u8_ChargeStatusvalue = qIMsg.PktByteList[1];
                // ToString("X") does not pad, so 0x05 prints as "0x5" and 0x32 prints as "0x32".
                string chargestatusdesp = "Charge Status Value: 0x" + byte_u8_ChargeStatusvalue.ToString("X");
                // 0xFF replaces the hex text entirely; the element still carries 255 as its value.
                if (byte_u8_ChargeStatusvalue == 0xff)
                {
                    chargestatusdesp = "Charge Status: Unknown";
                }
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ChargeStatusvalue, byte_u8_ChargeStatusvalue, byte_u8_ChargeStatusvalue, chargestatusdesp, ByteInd.B1, byteArray));
            }
            return decodedMsgElements;
        }
        /// <summary>
        /// The hold-off time is byte 1 taken directly as milliseconds, from 0 to 255, with no
        /// scaling.
        /// </summary>
        public List<QIMsgElement> PowerControlHoldoffPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string byteArray = "[7:0]";
                byte byte_u8_HOFTimevalue = qIMsg.PktByteList[1];

                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.HoldoffTimevalue, byte_u8_HOFTimevalue, byte_u8_HOFTimevalue, "Power Control Hold-off Time: " + byte_u8_HOFTimevalue.ToString() + " milli seconds", ByteInd.B1, byteArray));
            }

            return decodedMsgElements;
        }
        /// <summary>
        /// Splits a six-byte configuration packet into bit fields on bytes 1 to 5. It is the only
        /// decoder here that sets MaximumPowerValue from a power class and exponent. Later power
        /// packets on this instance therefore scale against the value it computes.
        /// </summary>
        public List<QIMsgElement> ConfigurationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            // Count > 5 is required because byte 5 is the last byte read. A shorter packet
            // produces no elements and leaves MaximumPowerValue unchanged.
            if (qIMsg.PktByteList.Count > 5)                // Checking for min number of expected bytes
            {

                // The one variable byte_u8_powerClass is reused for bytes 1, 3, 4 and 5 below, so
                // each block's comment names the byte it reads.
                string byteArray = "[7:6]";
                byte byte_u8_powerClass = qIMsg.PktByteList[1];
                // The top two bits of byte 1 form the power class, from 0 to 3. It is also used as
                // the power-of-ten exponent in the maximum power calculation.
                byte powerclassvalue = (byte)((byte_u8_powerClass & 0xc0) >> 6);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PowerClassvalue, powerclassvalue, powerclassvalue, "Power Class: " + powerclassvalue.ToString(), ByteInd.B1, byteArray));

                //decode maximum power value
                byte byte_Maximumpowervalue = (byte)(byte_u8_powerClass & 0x3f);
                byteArray = "[5:0]";
                // Worked example: byte 1 = 0x4A gives class 1 and the low six bits 10, so 10 / 2.0
                // * 10^1 = 50 W. With class 0, the range is 0 to 31.5 W in 0.5 W steps. Dividing
                // by 2.0 keeps the half-watt step instead of truncating through integer division.
                MaximumPowerValue = Math.Round((byte_Maximumpowervalue / 2.0 * Math.Pow(10, powerclassvalue)), 2);
                // The element keeps the raw six-bit field and the computed watts separately; the
                // description shows the watts.
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Power_Value, byte_Maximumpowervalue, MaximumPowerValue, "Maximum Power Value: " + MaximumPowerValue.ToString() + "W", ByteInd.B1, byteArray));

                // byte 2 of the configuration packet
                byteArray = "[7:0]";
                // The whole of byte 2 is reported as one reserved field.
                byte_u8_powerClass = qIMsg.PktByteList[2];
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, byte_u8_powerClass, byte_u8_powerClass, "Reserved", ByteInd.B2, byteArray));

                //byte 3 of the configuration packet
                byteArray = "[7:7]";
                byte_u8_powerClass = qIMsg.PktByteList[3];
                // Bit 7 of byte 3 is turned into fixed text ("PROP: 0x00" or "PROP: 0x01") rather
                // than formatted from the value.
                byte bit_propvalue = (byte)((byte_u8_powerClass & 0x80) >> 7);
                string prospecificvalue = "";
                if (bit_propvalue == 0x00)
                {
                    prospecificvalue = "PROP: 0x00";
                }
                else
                {
                    prospecificvalue = "PROP: 0x01";
                }
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Prospecificvalue, bit_propvalue, bit_propvalue, prospecificvalue, ByteInd.B3, byteArray));

                //bits 6:4 reserved
                byteArray = "[6:4]";
                // Bits 6 to 4 are masked with 0x70 and shifted down by 4, so they are reported in
                // the range 0 to 7.
                byte reservedbits = (byte)((byte_u8_powerClass & 0x70) >> 4);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, reservedbits, reservedbits, "Reserved", ByteInd.B3, byteArray));

                // Bit 3: ZERO
                byteArray = "[3:3]";
                // The ZERO bit is reported as it stands, whether it reads 0 or 1; the decoder does
                // not enforce it.
                byte zerobit = (byte)((byte_u8_powerClass & 0x08) >> 3);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ZeroBits, zerobit, zerobit, "ZERO", ByteInd.B3, byteArray));

                // Bits 2:0 Count
                byteArray = "[2:0]";
                // The low three bits of byte 3 give a count from 0 to 7.
                byte countbits = (byte)(byte_u8_powerClass & 0x07);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.CountBits, countbits, countbits, "Count: " + countbits.ToString(), ByteInd.B3, byteArray));

                //byte 4 of the configuration packet
                byteArray = "[7:3]";
                byte_u8_powerClass = qIMsg.PktByteList[4];
                // The window size is the top five bits of byte 4, counted in 4 ms units. For
                // example, byte 4 = 0x2B gives 5, which is shown as 20 mSecs.
                byte windowsize = (byte)((byte_u8_powerClass & 0xF8) >> 3);
                // The raw field goes in the second argument and the value multiplied by 4 in the
                // third, so consumers can read either one.
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Windowsizevalue, windowsize, (windowsize * 4), "Window size:" + (windowsize * 4).ToString() + " mSecs", ByteInd.B4, byteArray));

                //byte 4 bits 2:0
                byteArray = "[2:0]";
                // The same variable is reused for the offset in the low three bits. For 0x2B that
                // is 3, shown as 12 mSecs.
                windowsize = (byte)((byte_u8_powerClass) & 0x07);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Window_Offset, windowsize, (windowsize * 4), "Window Offset:" + (windowsize * 4).ToString() + " mSecs", ByteInd.B4, byteArray));


                //byte 5
                byteArray = "[7:7]";
                // Byte 5 holds the NEG, polarity and depth fields together with four reserved
                // bits.
                byte_u8_powerClass = qIMsg.PktByteList[5];
                byte bit_negvalue = (byte)((byte_u8_powerClass & 0x80) >> 7);
                string negvalstr = "";
                if (bit_negvalue == 0x00)
                {
                    negvalstr = "NEG: Disabled";
                }
                else
                {
                    negvalstr = "NEG: Enabled";
                }
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Negvalue, bit_negvalue, bit_negvalue, negvalstr, ByteInd.B5, byteArray));

                // Despite its name, bit1value holds bit 6 here, then bits 5:4, then bits 3:0
                // further down.
                byte bit1value = (byte)((byte_u8_powerClass & 0x40) >> 6);
                byteArray = "[6:6]";
                string bit6_s = "";
                if (bit1value == 0x00)
                    bit6_s = "Polarity: Positive";
                else
                    bit6_s = "Poliraty: Negative.";
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Bit1PolarityValue, bit1value, bit1value, bit6_s, ByteInd.B5, byteArray));


                // Depth is two bits, from 0 to 3, reported unscaled.
                bit1value = (byte)((byte_u8_powerClass & 0x30) >> 4);
                byteArray = "[5:4]";

                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DepthvalueBit2, bit1value, bit1value,
                    "Depth: " + bit1value.ToString(), ByteInd.B5, byteArray));

                byteArray = "[3:0]";

                // The low nibble of byte 5 is reported as a reserved field.
                bit1value = (byte)((byte_u8_powerClass & 0x0F));
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, bit1value, bit1value, "Reserved", ByteInd.B5, byteArray));
            }
            return decodedMsgElements;
        }
        /// <summary>
        /// Scales byte 1 against the last known maximum power: value / 128 * MaximumPowerValue,
        /// rounded to 3 places. For example, 64 with the 5 W default gives 2.5 W, and 255 gives
        /// 9.961 W, so values above 128 come out higher than the maximum.
        /// </summary>
        public List<QIMsgElement> EightbitReceivedPowerPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)                // Checking for min number of expected bytes
            {

                string byteArray = "[7:0]";
                byte eightbitrp = qIMsg.PktByteList[1];
                // Dividing by 128.0 forces floating-point division; with integer 128, every byte
                // below 128 would round down to 0.
                double EigtBitRecdValue = Math.Round(((eightbitrp) / 128.0) * MaximumPowerValue, 3);

                // When the helper's spec version is the calibration version, the raw byte is
                // reported as a percentage and the scaled watt value is computed but not used.
                if (QI_Spec_VersionTPT == QISpecVersion.V0_00_0_Calibration)
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, eightbitrp, eightbitrp, "Received Power Value: " + eightbitrp.ToString() + "%", ByteInd.B1, byteArray));
                else
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, eightbitrp, EigtBitRecdValue, "Received Power Value: " + EigtBitRecdValue.ToString() + "W", ByteInd.B1, byteArray));
                // Set after every decoded packet of this type, whichever branch ran. A header-only
                // packet leaves the flag unchanged.
                IsCalibrationPhaseCompleted = true;
            }
            return decodedMsgElements;
        }
        #endregion



        /// <summary>
        /// Same scaling as the 8-bit received power decoder: 128 maps to MaximumPowerValue, with
        /// the same percentage branch in the calibration version and the same side effect on the
        /// calibration flag.
        /// </summary>
        public List<QIMsgElement> EightbitRectifiedPowerPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)                // Checking for min number of expected bytes
            {
                string byteArray = "[7:0]";
                byte eightbitrp = qIMsg.PktByteList[1];
                // For example, 32 with MaximumPowerValue 50 gives 32 / 128 * 50 = 12.5 W.
                double calculatedvalue = Math.Round(((eightbitrp) / 128.0) * MaximumPowerValue, 3);

                if (QI_Spec_VersionTPT == QISpecVersion.V0_00_0_Calibration)
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Rectified_Power_Value, eightbitrp, eightbitrp, "Rectified Power Value: " + eightbitrp.ToString() + "%", ByteInd.B1, byteArray));
                else
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Rectified_Power_Value, eightbitrp, calculatedvalue, "Rectified Power Value: " + calculatedvalue.ToString() + "W", ByteInd.B1, byteArray));
                IsCalibrationPhaseCompleted = true;
            }
            return decodedMsgElements;
        }
        /// <summary>
        /// Reads an eight-byte identification packet: the version, a 16-bit manufacturer code and a
        /// 32-bit basic device identifier. The minor version also sets the helper's spec version,
        /// which later changes how the 8-bit power packets are reported.
        /// </summary>
        public List<QIMsgElement> IdentificationPacketDecode(QIMsg qIMsg)
        {

            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();

            string byteArray = "[7:4]";
            // Byte 7 is the last byte read, so Count must be at least 8.
            if (qIMsg.PktByteList.Count > 7)                // Checking for min number of expected bytes
            {
                // first byte version code
                byte byte_u8_vsn = qIMsg.PktByteList[1];

                byte majorversion = (byte)((byte_u8_vsn & 0xf0) >> 4);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Major_Version, majorversion, majorversion, "Major Version: " + majorversion.ToString(), ByteInd.B1, byteArray));

                byteArray = "[3:0]";

                byte minorvsersion = (byte)((byte_u8_vsn & 0x0f));
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Minor_Version, minorvsersion, minorvsersion, "Minor Version: " + minorvsersion.ToString(), ByteInd.B1, byteArray));
                // Only minor versions 0 to 3 change the spec version. Any other value leaves
                // QI_Spec_VersionTPT as it was, and the major version is never considered.
                if (minorvsersion == 0x00)
                    QI_Spec_VersionTPT = QISpecVersion.V0_00_0_Calibration;
                else if (minorvsersion == 0x01)
                    QI_Spec_VersionTPT = QISpecVersion.V1_00_0_WPC_Basic;
                else if (minorvsersion == 0x02)
                    QI_Spec_VersionTPT = QISpecVersion.V1_2_0_MP_A11_Extended;
                else if (minorvsersion == 0x03)
                    QI_Spec_VersionTPT = QISpecVersion.V1_2_1_MP_TX_Power_Neg_and_Renegotiation;

                // Compares the numeric values of the enum members. Any version ordered before
                // V1_2_0_MP_A11_Extended marks calibration as done at once, so those devices never
                // wait for a power packet to set the flag. This also runs when the minor version
                // matched no branch, using the earlier version.
                if (((int)QI_Spec_VersionTPT) < (int)QISpecVersion.V1_2_0_MP_A11_Extended)
                    QIHelper.IsCalibrationPhaseCompleted = true;

                // second and third bytes are the manufacture code
                byteArray = "[7:0]";
                byte_u8_vsn = qIMsg.PktByteList[2];
                // Big-endian assembly: byte 2 is the high byte. For example, 0x05 and 0x0A give
                // 0x050A.
                UInt32 MCode = ((UInt32)byte_u8_vsn) << 8;
                byte_u8_vsn = qIMsg.PktByteList[3];
                MCode |= byte_u8_vsn;
                // PadLeft(4, '0') keeps four hex digits, so 0x050A prints as "050A" rather than
                // "50A". The element is tagged ByteInd.Byte26 instead of a single byte index
                // because the field spans two bytes.
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ManufactureCode, (int)MCode, MCode, "Manufacturer Code : 0x" + MCode.ToString("X").ToUpper().PadLeft(4, '0'), ByteInd.Byte26, byteArray));

                // Four, five six seven bytes is the basic device identifier

                byte_u8_vsn = qIMsg.PktByteList[4];
                // The shift leaves only bit 7 of byte 4, so extnd is always 0 or 1.
                byte extnd = (byte)(byte_u8_vsn >> 7);            // First bit is Ext thats why we need to check
                byte encrd = (byte)(byte_u8_vsn & 0x7F);          // Remaining 7 bits asignt o encrd as per Basic Device Identifier programming guide section 5.1
                byteArray = "[7:7]";
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Extended, extnd, extnd, "Ext: " + extnd.ToString(), ByteInd.Byte30, byteArray));

                byteArray = "[6:0]";
                byte u8_d1 = qIMsg.PktByteList[5];
                byte u8_d0 = qIMsg.PktByteList[6];
                byte u8_errc = qIMsg.PktByteList[7];
                // The seven remaining bits of byte 4 become the top byte of a 32-bit identifier,
                // followed by bytes 5, 6 and 7. For example, 0x81, 0x23, 0x45, 0x67 gives Ext 1
                // and identifier 0x01234567, and bit 31 is always clear.
                UInt32 incDevId = ((UInt32)encrd) << 24;
                incDevId |= (((UInt32)u8_d1) << 16);
                incDevId |= (((UInt32)u8_d0) << 8);
                incDevId |= u8_errc;
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Basic_Device_identifier, (int)incDevId, incDevId, "Basic Device Identifier: 0x" + incDevId.ToString("X"), ByteInd.Byte30, byteArray));

            }
            return decodedMsgElements;
        }
        /// <summary>
        /// Dumps proprietary and dynamic power packets byte by byte without interpreting them. Byte
        /// 0, the header, is read without a length check, so the list must hold at least one byte.
        /// </summary>
        public List<QIMsgElement> ProprietaryPackets(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            string byteArray = "[7:0]";

            decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PropetaryByte, qIMsg.PktByteList[0], qIMsg.PktByteList[0], "Proprietary_byte: 0x" + qIMsg.PktByteList[0].ToString("X").ToUpper(), ByteInd.B0, byteArray));
            // The loop runs from index 1 up to Count - 2, so the last byte of the list is not
            // reported. A two-byte packet therefore yields only the header element.
            for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
            {
                // Casting the loop index to ByteInd ties each element's position to the enum's
                // numeric values, so the enum has to number its members to match byte offsets.
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PropetaryByteGuided, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Proprietary_Payload: 0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, byteArray));
            }
            return decodedMsgElements;
        }
        /// <summary>
        /// Builds a 24-bit WPID value from bytes 1 to 3 and, when at least six bytes are present, a
        /// 16-bit value from bytes 4 and 5 that is shown under the CRC label.
        /// </summary>
        public List<QIMsgElement> WPIDDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)
            {
                string byteArray = "[7:0]";
                byte byte_u8_databit = qIMsg.PktByteList[1];
                byte nibDbits = qIMsg.PktByteList[2];
                byte instcnt = qIMsg.PktByteList[3];
                // The shifts put byte 1 highest. For example, 0x01, 0x02, 0x03 gives 0x010203.
                // ToString("X") drops leading zeros, so 0x00 0x12 0x34 prints as "1234".
                UInt32 wpidvalue = (UInt32)byte_u8_databit << 16 | (UInt32)nibDbits << 8 | instcnt;
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.WPIDvalue, (int)wpidvalue, wpidvalue, "WPID: 0x" + wpidvalue.ToString("X").ToUpper(), ByteInd.Byte31, byteArray));

                // Five bytes give the WPID element only, and the CRC element is simply left out.
                if (qIMsg.PktByteList.Count > 5)
                {
                    byte byte_u8_CRC = qIMsg.PktByteList[4];
                    // Byte 4 becomes the high byte of the CRC and byte 5 the low byte.
                    UInt32 crc = (UInt32)byte_u8_CRC << 8;
                    byte_u8_CRC = qIMsg.PktByteList[5];
                    crc |= byte_u8_CRC;

                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.CRCvalue, (int)crc, crc, "CRC: 0x" + crc.ToString("X").ToUpper(), ByteInd.Byte32, byteArray));
                }


            }
            return decodedMsgElements;
        }
        /// <summary>
        /// Lists each payload byte as a two-digit hex string. Count &gt; 8 means at least nine
        /// bytes, and as in ProprietaryPackets the loop stops before the last byte of the list.
        /// </summary>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 8)                // Checking for min number of expected bytes
            {
                string byteArray = "[7:0]";
                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    // Manual zero padding: 0x0A prints as "0x0A" and 0x1F as "0x1F". This produces
                    // the same result as ToString("X2").
                    if (qIMsg.PktByteList[i] <= 0x0F)
                        decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Extendedfeatures, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "0x0" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, byteArray));
                    else
                        decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Extendedfeatures, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, byteArray));
                }
            }
            return decodedMsgElements;
        }
        /// <summary>
        /// Reports the requested packet type in byte 1 as a decimal number, without mapping it to a
        /// name.
        /// </summary>
        public List<QIMsgElement> GeneralRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 1)                // Checking for min number of expected bytes
            {

                string byteArray = "[7:0]";
                byte byte_u8_Requestvalue = qIMsg.PktByteList[1];

                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Requestvalue, byte_u8_Requestvalue, byte_u8_Requestvalue, "Request: " + byte_u8_Requestvalue.ToString(), ByteInd.B1, byteArray));

            }
            return decodedMsgElements;
        }
        /// <summary>
        /// Decodes byte 1 as a request type and byte 2 as its parameter, which is interpreted
        /// differently for each request type. Request 0x04 also overwrites MaximumPowerValue, so it
        /// changes the scaling of later power packets just as a Configuration packet does.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            string byteArray = "[7:0]";
            // Both the request byte and the parameter byte are required, so Count must be at least
            // 3.
            if (qIMsg.PktByteList.Count > 2)                // Checking for min number of expected bytes
            {
                byte byte_u8_Requestvalue = qIMsg.PktByteList[1];
                byte byte_u8_ReqestObjectivevalue = qIMsg.PktByteList[2];
                // Values 0 to 4 are named by casting to the SpecificRequest enum; its member names
                // become the description text. The three ranges together cover every byte value,
                // so exactly one request element is always added.
                if (byte_u8_Requestvalue <= 0x04)
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Requestvalue, byte_u8_Requestvalue, byte_u8_Requestvalue, ((SpecificRequest)byte_u8_Requestvalue).ToString(), ByteInd.B1, byteArray));

                else if ((byte_u8_Requestvalue >= 0x05) && (byte_u8_Requestvalue <= 0xEF))
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Requestvalue, byte_u8_Requestvalue, byte_u8_Requestvalue, "Reserved", ByteInd.B1, byteArray));
                else if ((byte_u8_Requestvalue >= 0xF0) && (byte_u8_Requestvalue <= 0xFF))
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Requestvalue, byte_u8_Requestvalue, byte_u8_Requestvalue, "Proprietary".ToString(), ByteInd.B1, byteArray));

                // A second chain decodes byte 2 according to the request type already classified
                // above, so each packet gives one request element followed by one or more
                // parameter elements.
                if (byte_u8_Requestvalue == 0x00)
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ReqObjvalue, byte_u8_ReqestObjectivevalue, byte_u8_ReqestObjectivevalue, "Change Count :" + byte_u8_ReqestObjectivevalue.ToString(), ByteInd.B2, byteArray));
                else if (byte_u8_Requestvalue == 0x01)
                {
                    // GuaranteedPowerValue in QI title is incorrect, EPP Permanant does not support it
                    byteArray = "[7:6]";
                    byte byte_u8_KBLReq = (byte)((byte_u8_ReqestObjectivevalue & 0xc0) >> 6);
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, byte_u8_KBLReq, byte_u8_KBLReq, "Reserved", ByteInd.B2, byteArray));

                    byteArray = "[5:0]";
                    // The low six bits are in half-watt units. For example, 0x14 = 20 gives 10,
                    // and "#0.##" prints it as "10", while 21 prints as "10.5".
                    byte_u8_KBLReq = (byte)((byte_u8_ReqestObjectivevalue & 0x3F));
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Guaranteed_Power_Value, byte_u8_KBLReq, byte_u8_KBLReq * 0.5, "Guaranteed Power Value: " + (byte_u8_KBLReq * 0.5).ToString("#0.##"), ByteInd.B2, byteArray));
                }
                else if (byte_u8_Requestvalue == 0x02)
                {
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ReceivedPowerPackHeader, byte_u8_ReqestObjectivevalue, byte_u8_ReqestObjectivevalue, "Received Power Packet Header: " + byte_u8_ReqestObjectivevalue.ToString(), ByteInd.B2, byteArray));
                }
                else if (byte_u8_Requestvalue == 0x03)
                {
                    byteArray = "[7:3]";
                    // For request 0x03, byte 2 holds five reserved bits, a polarity bit at bit 2
                    // and a two-bit depth, the same field set as configuration byte 5.
                    byte Po = (byte)((byte_u8_ReqestObjectivevalue & 0xF8) >> 3);
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, Po, Po, "Reserved", ByteInd.B2, byteArray));

                    byte polarityvalue = (byte)((byte_u8_ReqestObjectivevalue & 0x04) >> 2);
                    string valstr = "";
                    if (polarityvalue == 0x00)
                        valstr = "Polarity: Positive";
                    else
                        valstr = "Polarity: Negative";
                    byteArray = "[2:2]";
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Bit1PolarityValue, polarityvalue, polarityvalue, valstr, ByteInd.B2, byteArray));

                    byteArray = "[1:0]";
                    byte b = (byte)((byte_u8_ReqestObjectivevalue & 0x03));
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.DepthvalueBit2, b, b, "Depth: " + b.ToString(), ByteInd.B2, byteArray));

                }
                else if (byte_u8_Requestvalue == 0x04)
                {

                    byteArray = "[7:6]";
                    byte byte_u8_GP = (byte)((byte_u8_ReqestObjectivevalue & 0xC0) >> 6);

                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, byte_u8_GP, byte_u8_GP, "Reserved", ByteInd.B2, byteArray));

                    byteArray = "[5:0]";
                    // The top two bits are reported as reserved and then discarded. Only the low
                    // six bits give the new maximum power.
                    byte_u8_GP = (byte)((byte_u8_ReqestObjectivevalue & 0x3F));

                    // Unlike the configuration packet, this uses no power-class exponent: 0x15 =
                    // 21 gives 10.5 W, from 0 to 31.5 W. Later 8-bit and 24-bit power packets
                    // scale against this value.
                    MaximumPowerValue = Math.Round((byte_u8_GP / 2.0), 2);
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Power_Value, byte_u8_GP, byte_u8_GP * 0.5, " Maximum power value: " + (byte_u8_GP * 0.5).ToString("#0.##"), ByteInd.B2, byteArray));

                }
                else if ((byte_u8_Requestvalue >= 0x05) && (byte_u8_Requestvalue <= 0xEF))
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, byte_u8_ReqestObjectivevalue, byte_u8_ReqestObjectivevalue, " Reserved ", ByteInd.B2, byteArray));
                else if ((byte_u8_Requestvalue >= 0xF0) && (byte_u8_Requestvalue <= 0xFF))
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PropetaryByte, byte_u8_ReqestObjectivevalue, byte_u8_ReqestObjectivevalue, "Proprietary: " + byte_u8_ReqestObjectivevalue.ToString(), ByteInd.B2, byteArray));

            }
            return decodedMsgElements;
        }

        /// <summary>
        /// Starts a renegotiation by clearing the helper's completion flag, then reports byte 1 as
        /// a single field.
        /// </summary>
        public List<QIMsgElement> RenegotiatePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            // The flag is cleared before the length check, so a header-only Renegotiate packet
            // still clears it even though no elements are returned.
            QIHelper.IsRenegotiationPhaseCompleted = false;
            if (qIMsg.PktByteList.Count > 1)                // Checking for min number of expected bytes
            {

                string byteArray = "[7:0]";
                byte byte_u8_Renegvalue = qIMsg.PktByteList[1];
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Requestvalue, byte_u8_Renegvalue, byte_u8_Renegvalue, "Reserved: " + byte_u8_Renegvalue.ToString(), ByteInd.B1, byteArray));
            }
            return decodedMsgElements;
        }

        /// <summary>
        /// Splits byte 1 into six reserved bits and a two-bit mode, and reports byte 2 as the
        /// reference quality factor. Both bytes are required, so Count must be at least 3.
        /// </summary>
        public List<QIMsgElement> FODStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 2)                // Checking for min number of expected bytes
            {

                string byteArray = "[7:2]";
                byte byte_u8_FODMSGValue = qIMsg.PktByteList[1];
                byte FODVAL = (byte)((byte_u8_FODMSGValue & 0xFC) >> 2);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, FODVAL, FODVAL, "Reserved", ByteInd.B1, byteArray));

                byteArray = "[1:0]";
                byte modval = (byte)((byte_u8_FODMSGValue) & 0x03);
                // Only mode 0 is looked up in FODModeFieldValues; modes 1 to 3 are labelled
                // "Reserved" but still carry their raw value.
                if (modval == 0x00)
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FODModevalue, modval, modval, "Mode:" + ((FODModeFieldValues)modval).ToString(), ByteInd.B1, byteArray));
                else
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FODModevalue, modval, modval, "Reserved", ByteInd.B1, byteArray));

                //swithcing to 2nd byte
                byteArray = "[7:0]";
                byte_u8_FODMSGValue = qIMsg.PktByteList[2];
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Refqvalue, byte_u8_FODMSGValue, byte_u8_FODMSGValue, "Reference quality factor: " + byte_u8_FODMSGValue.ToString(), ByteInd.B2, byteArray));
            }
            return decodedMsgElements;
        }

        /// <summary>
        /// Reads a mode from byte 1 and a 16-bit power value from bytes 2 and 3, scaled so that
        /// 32768 equals the maximum power capped at 15 W. Modes 0 and 4 also mark calibration as
        /// complete in the helper.
        /// </summary>
        public List<QIMsgElement> TwentyFourBitReceivedPowerPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)                // Checking for min number of expected bytes
            {

                string byteArray = "[7:3]";
                byte byte_u8_ChargeStatusvalue = qIMsg.PktByteList[1];
                byte b1 = (byte)(((byte_u8_ChargeStatusvalue) & 0xf8) >> 3);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, b1, b1, "Reserved", ByteInd.B1, byteArray));

                byteArray = "[2:0]";
                byte modvalue = (byte)((byte_u8_ChargeStatusvalue) & 0x07);
                // Modes 5 to 7 are labelled "Reserved"; modes 0 to 4 are named by casting to
                // ModeFieldValues.
                if (modvalue == 0x05 || modvalue == 0x06 || modvalue == 0x07)
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EPPModevalue, b1, b1, "Reserved", ByteInd.B1, byteArray));
                else
                    decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.EPPModevalue, modvalue, modvalue, "Mode: :" + ((ModeFieldValues)modvalue).ToString(), ByteInd.B1, byteArray));
                // This flag is checked on the raw mode, not on the label chosen above, and it is
                // only ever set to true here, never cleared.
                if (modvalue == 0x00 || modvalue == 0x04)
                    QIHelper.IsCalibrationPhaseCompleted = true;

                byteArray = "[7:0]";
                byte_u8_ChargeStatusvalue = qIMsg.PktByteList[2];
                // Bytes 2 and 3 form a 16-bit value with byte 2 as the high byte, from 0 to 65535.
                UInt32 receivedpow = (UInt32)byte_u8_ChargeStatusvalue << 8;
                byte_u8_ChargeStatusvalue = qIMsg.PktByteList[3];
                receivedpow |= byte_u8_ChargeStatusvalue;

                double basepow = MaximumPowerValue;
                // The cap means a 50 W configuration scales as 15 W here, while the 8-bit decoders
                // use the full 50 W.
                if (basepow > 15.0)
                    basepow = 15.0;
                    // Worked example: 0x4000 = 16384 with the 5 W default gives 16384 / 32768 * 5
                    // = 2.5 W, and with a 50 W maximum it gives 7.5 W. Raw values above 32768 come
                    // out higher than the base power.
                    double MeasReceivePow = Math.Round((receivedpow) / 32768.0 * (basepow), 3);

                // The raw 16-bit value and the watt value are stored separately. The description
                // has no unit suffix, unlike the 8-bit decoders.
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, (int)receivedpow, MeasReceivePow, "Received Power Value: " + MeasReceivePow.ToString(), ByteInd.Byte26, byteArray));
                
        }
            return decodedMsgElements;
        }
        #endregion

        #region HV_Charging_Packets

        /// <summary>
        /// The whole of byte 1 is reported as one reserved field; nothing else in the packet is
        /// decoded.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterDataNotAvailablePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 1)                // Checking for min number of expected bytes
            {

                string byteArray = "[7:0]";
                byte ptcap = qIMsg.PktByteList[1];

                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, ptcap, ptcap, " Reserved ", ByteInd.B1, byteArray));
            }

            return decodedMsgElements;

        }
        /// <summary>
        /// Reads the version nibbles and a 16-bit manufacturer code. Unlike
        /// IdentificationPacketDecode, it does not change the helper's spec version or calibration
        /// flag, and it needs only four bytes.
        /// </summary>
        public List<QIMsgElement> PowerTransferIdentificationPacketDecode(QIMsg qIMsg)
        {

            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 3)                // Checking for min number of expected bytes
            {
                // first byte version code
                string byteArray = "[7:4]";
                byte byte_u8_vsn = qIMsg.PktByteList[1];

                byte major_vsn = (byte)((byte_u8_vsn & 0xf0) >> 4);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Major_Version, major_vsn, major_vsn, "Major Version: " + major_vsn.ToString(), ByteInd.B1, byteArray));

                byteArray = "[3:0]";
                byte minorvsersion = (byte)((byte_u8_vsn & 0x0f));
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Minor_Version, minorvsersion, minorvsersion, "Minor Version: " + minorvsersion.ToString(), ByteInd.B1, byteArray));

                // second and third bytes are the manufacture code
                byteArray = "[7:0]";
                byte_u8_vsn = qIMsg.PktByteList[2];
                // Same big-endian assembly as the identification packet, but without PadLeft, so
                // 0x050A prints as "0x50A" here.
                UInt32 MCode = ((UInt32)byte_u8_vsn) << 8;
                byte_u8_vsn = qIMsg.PktByteList[3];
                MCode |= byte_u8_vsn;
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ManufactureCode, (int)MCode, MCode, "Manufacturer Code: 0x" + MCode.ToString("X").ToUpper(), ByteInd.Byte26, byteArray));

            }

            return decodedMsgElements;

        }
        /// <summary>
        /// Decodes three capability bytes: the power class and a six-bit value from byte 1, a
        /// reserved pair and a six-bit potential value from byte 2, and three fields from byte 3.
        /// Nothing is scaled, so the six-bit fields appear as their raw numbers. MaximumPowerValue
        /// is left unchanged.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterCapabilityPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> decodedMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 3)                // Checking for min number of expected bytes
            {

                string byteArray = "[7:6]";
                byte powtrans = qIMsg.PktByteList[1];

                // The top two bits form the power class, from 0 to 3. The same byte is re-read
                // below for its low six bits.
                byte powertrans = (byte)((powtrans & 0xc0) >> 6);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PowerClassvalue, powertrans, powertrans, "Power Class " + powertrans.ToString(), ByteInd.B1, byteArray));

                byteArray = "[5:0]";

                powtrans = qIMsg.PktByteList[1];

                byte KBLreq = (byte)((powtrans & 0x3F));
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Guaranteed_Power_Value, KBLreq, KBLreq, "Guaranteed Power Value: " + KBLreq.ToString(), ByteInd.B1, byteArray));


                powtrans = qIMsg.PktByteList[2];

                byteArray = "[7:6]";

                KBLreq = (byte)((powtrans & 0xC0) >> 6);

                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, KBLreq, KBLreq, " Reserved " + KBLreq.ToString(), ByteInd.B2, byteArray));

                powtrans = qIMsg.PktByteList[2];

                byteArray = "[5:0]";

                // The low six bits of byte 2 are reported as the potential power value, unscaled.
                KBLreq = (byte)((powtrans & 0x3F));


                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Potvalue, KBLreq, KBLreq, "Potential Power Value: " + KBLreq.ToString(), ByteInd.B2, byteArray));


                powtrans = qIMsg.PktByteList[3];
                // Byte 3 keeps its top six bits as reserved and uses bits 1 and 0 as single-bit
                // flags.
                KBLreq = (byte)((powtrans & 0xFC) >> 2);

                byteArray = "[7:2]";

                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reservedbits, KBLreq, KBLreq, " Reserved ", ByteInd.B3, byteArray));

                powtrans = qIMsg.PktByteList[3];

                byteArray = "[1:1]";

                // Bit 1 is reported under the WPIDvalue element type but holds only 0 or 1, so it
                // prints as "WPID: 0x0" or "WPID: 0x1".
                KBLreq = (byte)((powtrans & 0x02) >> 1);
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.WPIDvalue, KBLreq, KBLreq, "WPID: 0x" + KBLreq.ToString("X").ToUpper(), ByteInd.B3, byteArray));

                powtrans = qIMsg.PktByteList[3];

                byteArray = "[0:0]";

                // Bit 0 is reported as a plain 0 or 1 with no text mapping.
                KBLreq = (byte)((powtrans & 0x01));
                decodedMsgElements.Add(new QIMsgElement(MsgDecodedEnum.NotRespvalue, KBLreq, KBLreq, "Not Response: " + KBLreq.ToString(), ByteInd.B3, byteArray));

            }

            return decodedMsgElements;


        }
        #endregion
    }
}
