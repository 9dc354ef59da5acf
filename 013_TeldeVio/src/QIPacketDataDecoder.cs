/*
 * Decodes the raw bytes in each QIMsg.PktByteList into QIMsgElement entries, one per field, and
 * appends them to that message's iMsgElements. QIMessageDecoder picks a decode method by msgType.
 * Each decode method checks the byte count, then takes fields out of the payload bytes from index
 * 1 on with shifts and masks, recording the bit range and a readable description for each.
 * Decoding keeps state: the instance field MaximumPowerValue and static flags on QIHelper are
 * written by some packets and read by later ones. Messages must therefore pass through one
 * instance in arrival order for power values to scale correctly.
 */
using TeldeVio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TeldeVio


{
    /// <summary>
    /// Carries one piece of state between packets, MaximumPowerValue, so a whole session's packets
    /// should go through one instance in order; a fresh instance starts again from the 5.0 default.
    /// </summary>
    public class QIPacketDataDecoder
    {
        /// <summary>
        /// Maximum power in watts, used to scale the 8-bit received, rectified and 24-bit power
        /// readings. It starts at 5.0 and is overwritten by ConfigurationPacketDecode and by a
        /// Specific Request whose request code is 0x04.
        /// </summary>
        double MaximumPowerValue = 5.0;
        /// <summary>
        /// Sets the power scale to the same 5.0 default as the field initializer, so a new decoder
        /// has no configuration carried in.
        /// </summary>
        public QIPacketDataDecoder()
        {
            MaximumPowerValue = 5.0;
        }
        /// <summary>
        /// Decodes the messages in index order, so a configuration packet earlier in the list sets
        /// the scale for power packets after it. A matched type appends to the message's existing
        /// iMsgElements, so decoding the same list twice duplicates every element. A msgType with
        /// no branch leaves that message untouched.
        /// </summary>
        public void QIMessageDecoder(List<QIMsg> qIMsgs)
        {


            // Only each message's iMsgElements is changed, never the list itself, so a plain index
            // loop over Count is enough.
            for (int i = 0; i < qIMsgs.Count; i++)
            {
                if (qIMsgs[i].msgType == MsgType.Signal_Strength)
                {
                    qIMsgs[i].iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs[i]));
                }

                else if (qIMsgs[i].msgType == MsgType.End_Power_Transfer)
                {
                    qIMsgs[i].iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs[i]));
                    
                }
                else if (qIMsgs[i].msgType == MsgType.Control_Error)
                {
                    qIMsgs[i].iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs[i]));

                }
                else if (qIMsgs[i].msgType == MsgType.Charge_Status)
                {
                    qIMsgs[i].iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs[i]));


                }
                else if (qIMsgs[i].msgType == MsgType.Power_Control_Hold_off)
                {
                    qIMsgs[i].iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs[i]));

                }
                else if (qIMsgs[i].msgType == MsgType.Configuration)
                {
                    qIMsgs[i].iMsgElements.AddRange(ConfigurationPacketDecode(qIMsgs[i]));



                }
                else if (qIMsgs[i].msgType == MsgType._8_bit_Received_Power)
                {
                    qIMsgs[i].iMsgElements.AddRange(EightbitReceivedPowerPacketDecode(qIMsgs[i]));
                }
                else if (qIMsgs[i].msgType == MsgType.Rectified_Power)
                {
                    qIMsgs[i].iMsgElements.AddRange(EightbitRectifiedPowerPacketDecode(qIMsgs[i]));
                }
                else if (qIMsgs[i].msgType == MsgType.Identification)
                {
                    qIMsgs[i].iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs[i]));

                }
                else if (qIMsgs[i].msgType == MsgType.Proprietary_0xE2 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0xC4 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0xA4 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0x84 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0x78 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0x68 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0x58 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0x48 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0x38 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0x29 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0x28 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0x19 ||
                    qIMsgs[i].msgType == MsgType.Proprietary_0x18

                    )
                {
                    // These thirteen header types share one decoder that lists the bytes without
                    // interpreting a payload layout.
                    qIMsgs[i].iMsgElements.AddRange(ProprietaryPackets(qIMsgs[i]));
                }
                else if (qIMsgs[i].msgType == MsgType.WPID_LSB ||
                     qIMsgs[i].msgType == MsgType.WPID_MSB
                   )
                {
                    // Both WPID types go to the same decoder, which reads the same three-byte
                    // layout whichever half the header names.
                    qIMsgs[i].iMsgElements.AddRange(WPIDDecode(qIMsgs[i]));

                }
                else if (qIMsgs[i].msgType == MsgType.Extended_Identification)
                {

                    qIMsgs[i].iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs[i]));

                }
                else if (qIMsgs[i].msgType == MsgType.General_Request)
                {
                    qIMsgs[i].iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs[i]));



                }
                else if (qIMsgs[i].msgType == MsgType.Specific_Request)
                {
                    qIMsgs[i].iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs[i]));
                }
                else if (qIMsgs[i].msgType == MsgType._24_bit_Received_Power)
                {
                    qIMsgs[i].iMsgElements.AddRange(TwentyFourBitReceivedPowerPacketDecode(qIMsgs[i]));
                }
                else if (qIMsgs[i].msgType == MsgType.Renegotiate)
                {
                    qIMsgs[i].iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs[i]));
                }
                else if (qIMsgs[i].msgType == MsgType.FOD_Status)
                {
                    qIMsgs[i].iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs[i]));

                }
                else if (qIMsgs[i].msgType == MsgType.Power_Transmitter_Capability)
                {
                    qIMsgs[i].iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs[i]));
                }
                else if (qIMsgs[i].msgType == MsgType.Power_Transmitter_Data_Not_Available)
                {
                    qIMsgs[i].iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs[i]));
                }
                else if (qIMsgs[i].msgType == MsgType.Power_Transmitter_Identification)
                {
                    qIMsgs[i].iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs[i]));
                }




            }

        }
        /// <summary>
        /// Handles a single message with the same type-to-decoder mapping as the list overload. It
        /// suits messages that arrive one at a time, provided the same instance is reused so
        /// MaximumPowerValue and the QIHelper flags carry over between calls.
        /// </summary>
        public void QIMessageDecoder(QIMsg qIMsgs)
        {


 
                if (qIMsgs.msgType == MsgType.Signal_Strength)
                {
                    qIMsgs.iMsgElements.AddRange(SignalStrengthPacketDecode(qIMsgs));
                }

                else if (qIMsgs.msgType == MsgType.End_Power_Transfer)
                {
                    qIMsgs.iMsgElements.AddRange(EndPowerTransferPacketDecode(qIMsgs));

                }
                else if (qIMsgs.msgType == MsgType.Control_Error)
                {
                    qIMsgs.iMsgElements.AddRange(ControlErrorPacketDecode(qIMsgs));

                }
                else if (qIMsgs.msgType == MsgType.Charge_Status)
                {
                    qIMsgs.iMsgElements.AddRange(ChargeStatusPacketDecode(qIMsgs));


                }
                else if (qIMsgs.msgType == MsgType.Power_Control_Hold_off)
                {
                    qIMsgs.iMsgElements.AddRange(PowerControlHoldoffPacketDecode(qIMsgs));

                }
                else if (qIMsgs.msgType == MsgType.Configuration)
                {
                    qIMsgs.iMsgElements.AddRange(ConfigurationPacketDecode(qIMsgs));



                }
                else if (qIMsgs.msgType == MsgType._8_bit_Received_Power)
                {
                    qIMsgs.iMsgElements.AddRange(EightbitReceivedPowerPacketDecode(qIMsgs));
                }
                else if (qIMsgs.msgType == MsgType.Rectified_Power)
                {
                    qIMsgs.iMsgElements.AddRange(EightbitRectifiedPowerPacketDecode(qIMsgs));
                }
                else if (qIMsgs.msgType == MsgType.Identification)
                {
                    qIMsgs.iMsgElements.AddRange(IdentificationPacketDecode(qIMsgs));

                }
                else if (qIMsgs.msgType == MsgType.Proprietary_0xE2 ||
                    qIMsgs.msgType == MsgType.Proprietary_0xC4 ||
                    qIMsgs.msgType == MsgType.Proprietary_0xA4 ||
                    qIMsgs.msgType == MsgType.Proprietary_0x84 ||
                    qIMsgs.msgType == MsgType.Proprietary_0x78 ||
                    qIMsgs.msgType == MsgType.Proprietary_0x68 ||
                    qIMsgs.msgType == MsgType.Proprietary_0x58 ||
                    qIMsgs.msgType == MsgType.Proprietary_0x48 ||
                    qIMsgs.msgType == MsgType.Proprietary_0x38 ||
                    qIMsgs.msgType == MsgType.Proprietary_0x29 ||
                    qIMsgs.msgType == MsgType.Proprietary_0x28 ||
                    qIMsgs.msgType == MsgType.Proprietary_0x19 ||
                    qIMsgs.msgType == MsgType.Proprietary_0x18

                    )
                {
                    qIMsgs.iMsgElements.AddRange(ProprietaryPackets(qIMsgs));
                }

                else if (qIMsgs.msgType == MsgType.WPID_MSB ||
                     qIMsgs.msgType == MsgType.WPID_LSB
                    )
                {
                    qIMsgs.iMsgElements.AddRange(WPIDDecode(qIMsgs));

                }
                else if (qIMsgs.msgType == MsgType.Extended_Identification)
                {

                    qIMsgs.iMsgElements.AddRange(ExtendedIdentificationPacketDecode(qIMsgs));

                }
                else if (qIMsgs.msgType == MsgType.General_Request)
                {
                    qIMsgs.iMsgElements.AddRange(GeneralRequestPacketDecode(qIMsgs));



                }
                else if (qIMsgs.msgType == MsgType.Specific_Request)
                {
                    qIMsgs.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsgs));
                }
                else if (qIMsgs.msgType == MsgType._24_bit_Received_Power)
                {
                    qIMsgs.iMsgElements.AddRange(TwentyFourBitReceivedPowerPacketDecode(qIMsgs));
                }
                else if (qIMsgs.msgType == MsgType.Renegotiate)
                {
                    qIMsgs.iMsgElements.AddRange(RenegotiatePacketDecode(qIMsgs));
                }
                else if (qIMsgs.msgType == MsgType.FOD_Status)
                {
                    qIMsgs.iMsgElements.AddRange(FODStatusPacketDecode(qIMsgs));

                }
                else if (qIMsgs.msgType == MsgType.Power_Transmitter_Capability)
                {
                    qIMsgs.iMsgElements.AddRange(PowerTransmitterCapabilityPacketDecode(qIMsgs));
                }
                else if (qIMsgs.msgType == MsgType.Power_Transmitter_Data_Not_Available)
                {
                    qIMsgs.iMsgElements.AddRange(PowerTransmitterDataNotAvailablePacketDecode(qIMsgs));
                }
                else if (qIMsgs.msgType == MsgType.Power_Transmitter_Identification)
                {
                    qIMsgs.iMsgElements.AddRange(PowerTransferIdentificationPacketDecode(qIMsgs));
                }

        }


        /// <summary>
        /// Reads payload byte 1 as an unsigned strength from 0 to 255 and returns a single element.
        /// Packets with fewer than two bytes yield an empty list. Byte index 1 is labelled
        /// ByteInd.B0, the same labelling the fixed-layout decoders below use for the first byte
        /// after index 0.
        /// </summary>
        public List<QIMsgElement> SignalStrengthPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();


            if (qIMsg.PktByteList.Count > 1)
            {
                string iBitRepresentation = "[7:0]";
                Byte iMsgValue = qIMsg.PktByteList[1];
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Signal_Strength_value, iMsgValue, iMsgValue, "Signal Strength Value:" + iMsgValue.ToString(), ByteInd.B0, iBitRepresentation));

            }

            return iMsgElements;
        }
        /// <summary>
        /// Turns the one-byte code into a reason text. Codes 0x07, 0x09 and anything above 0x0C all
        /// read "Reserved". For example, 0x03 gives "Over Temperature" and 0x0C gives "Re-ping".
        /// </summary>
        public List<QIMsgElement> EndPowerTransferPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            string iBitRepresentation = "[7:0]";
            if (qIMsg.PktByteList.Count > 1)
            {
                Byte iMsgValue = qIMsg.PktByteList[1];
                // The text starts empty and exactly one branch of the chain appends to it, so the
                // description is never left empty.
                string iDescription = "";

                if (iMsgValue == 0x00)
                    iDescription += "unknown";
                else if (iMsgValue == 0x01)
                    iDescription += "Charge Complete";
                else if (iMsgValue == 0x02)
                    iDescription += "Internal fault";
                else if (iMsgValue == 0x03)
                    iDescription += "Over Temperature";
                else if (iMsgValue == 0x04)
                    iDescription += "Over Voltage";
                else if (iMsgValue == 0x05)
                    iDescription += "Over Current";
                else if (iMsgValue == 0x06)
                    iDescription += "Battery Failure";
                else if (iMsgValue == 0x07)
                    iDescription += "Reserved";
                else if (iMsgValue == 0x08)
                    iDescription += "No Response";
                else if (iMsgValue == 0x09)
                    iDescription += "Reserved";
                else if (iMsgValue == 0x0A)
                    iDescription += "Negotiation Failure";
                else if (iMsgValue == 0x0B)
                    iDescription += "Restart Power Transfer";
                else if (iMsgValue == 0x0C)
                    iDescription += "Re-ping";
                else
                    iDescription += "Reserved";

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.End_Power_Transfer_Code, iMsgValue, iMsgValue, iDescription, ByteInd.B0, iBitRepresentation));

            }

            return iMsgElements;
        }
        /// <summary>
        /// The byte is passed through QIHelper.ConvertTwosComplementByteToInteger, so the raw and
        /// decoded slots both carry that int result rather than the unsigned byte.
        /// </summary>
        public List<QIMsgElement> ControlErrorPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();


            if (qIMsg.PktByteList.Count > 1)
            {
                string iBitRepresentation = "[7:0]";
                int iMsgValue = QIHelper.ConvertTwosComplementByteToInteger(qIMsg.PktByteList[1]);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Control_Error_Value, iMsgValue, iMsgValue, "Control Error Value:" + iMsgValue.ToString(), ByteInd.B0, iBitRepresentation));

            }

            return iMsgElements;
        }
        /// <summary>
        /// Shows the byte in hex without zero padding: 0x64 prints "Charge Status Value: 0x64" and
        /// 0x05 prints "0x5". The value 0xFF replaces the whole text with "Charge Status: Unknown".
        /// </summary>
        public List<QIMsgElement> ChargeStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 1)

            {
                String iMsgDecoded = "";
                string iBitRepresentation = "[7:0]";
                Byte iMsgValue = qIMsg.PktByteList[1];
                iMsgDecoded = "Charge Status Value: 0x" + iMsgValue.ToString("X");
                if (iMsgValue == 0xFF)
                    iMsgDecoded = "Charge Status: Unknown";

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Charger_Status_Value, iMsgValue, iMsgValue, iMsgDecoded, ByteInd.B0, iBitRepresentation));
            }

            return iMsgElements;
        }
        /// <summary>
        /// The byte is shown as milliseconds with no scaling, so the time ranges from 0 to 255.
        /// </summary>
        public List<QIMsgElement> PowerControlHoldoffPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            if (qIMsg.PktByteList.Count > 1)
            {
                string iBitRepresentation = "[7:0]";
                Byte iMsgValue = qIMsg.PktByteList[1];

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Control_Hold_Off_Time, iMsgValue, iMsgValue, "Power Control Hold-off Time: " + iMsgValue.ToString() + " milli seconds", ByteInd.B0, iBitRepresentation));


            }

            return iMsgElements;
        }
        /// <summary>
        /// Needs at least six bytes, index 0 plus five payload bytes, and splits the five into bit
        /// fields. It also recomputes the shared MaximumPowerValue that later power packets scale
        /// against. Shorter packets return an empty list and leave the previous scale in place.
        /// </summary>
        public List<QIMsgElement> ConfigurationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();


            if (qIMsg.PktByteList.Count > 5)
            { //byte0

                string iBitRepresentation = "[7:6]";
                Byte iMsgValue = qIMsg.PktByteList[1];
                // The power class is the top two bits of the first payload byte, so it is 0 to 3.
                Byte iPowerClass = (Byte)((iMsgValue >> 6) & 3);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Class, iPowerClass, iPowerClass, "Power Class: " + iPowerClass.ToString(), ByteInd.B0, iBitRepresentation));

                Byte iMaxPowerValue = (Byte)(iMsgValue & 0x3F);
                iBitRepresentation = "[5:0]";
                // Maximum power = (low six bits / 2) × 10^class, rounded to two decimals. Byte
                // 0x0A gives class 0 and field 10, so 5 W; byte 0x4A gives class 1 and field 10,
                // so 50 W. This replaces any value set earlier by a Specific Request.
                MaximumPowerValue = Math.Round(((double)iMaxPowerValue / 2) * Math.Pow(10, (double)iPowerClass), 2);
                // The raw six-bit field and the computed watts are both passed, so consumers can
                // use either.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Power_Value, iMaxPowerValue, MaximumPowerValue, "Maximum Power Value: " + MaximumPowerValue.ToString() + "W", ByteInd.B0, iBitRepresentation));

                //byte1

                iBitRepresentation = "[7:0]";
                iMsgValue = qIMsg.PktByteList[2];
                // Payload byte 2 is recorded whole as reserved and is not split.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, iMsgValue, iMsgValue, "Reserved", ByteInd.B1, iBitRepresentation));


                //byte2
                iBitRepresentation = "[7:7]";
                iMsgValue = qIMsg.PktByteList[3];
                // PROP is bit 7 of byte 3. The two branches below only choose between the texts
                // "0x00" and "0x01".
                Byte iProp = (Byte)((iMsgValue >> 7) & 1);

                string iMsgDecoded = "";

                if (iProp == 0)
                    iMsgDecoded = "PROP: 0x00";
                else
                    iMsgDecoded = "PROP: 0x01";


                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Prop, iProp, iProp, iMsgDecoded, ByteInd.B2, iBitRepresentation));
                iBitRepresentation = "[6:4]";
                // Bits 6 to 4 are masked with 0x7, so this reserved field is 0 to 7.
                Byte iReserved = (Byte)((iMsgValue >> 4) & 0x7);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, iReserved, iReserved, "Reserved", ByteInd.B2, iBitRepresentation));
                iBitRepresentation = "[3:3]";
                Byte iZero = (Byte)((iMsgValue >> 3) & 1);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Zero, iZero, iZero, "ZERO", ByteInd.B2, iBitRepresentation));
                iBitRepresentation = "[2:0]";
                // Count is the low three bits, so it ranges from 0 to 7.
                Byte iCount = (Byte)((iMsgValue) & 7);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Count, iCount, iCount, "Count: " + iCount.ToString(), ByteInd.B2, iBitRepresentation));

                //byte3
                iBitRepresentation = "[7:3]";
                iMsgValue = qIMsg.PktByteList[4];
                // Window size is bits 7 to 3 in 4 ms units, and the offset is the low three bits,
                // also in 4 ms units. Byte 0x42 gives a size field of 8, shown as 32 mSecs, and an
                // offset field of 2, shown as 8 mSecs.
                Byte iWindowSize = (byte)((iMsgValue >> 3) & 0x1F);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Window_Size, iWindowSize, iWindowSize * 4, "Window size:" + (iWindowSize * 4).ToString() + " mSecs", ByteInd.B3, iBitRepresentation));


                iBitRepresentation = "[2:0]";
                Byte iWindowOffset = (Byte)(iMsgValue & 0x7);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Window_Offset, iWindowOffset, iWindowOffset * 4, "Window Offset:" + (iWindowOffset * 4).ToString() + " mSecs", ByteInd.B3, iBitRepresentation));


                //byte4
                iBitRepresentation = "[7:7]";
                iMsgValue = qIMsg.PktByteList[5];
                // NEG is bit 7 of the last payload byte. iMsgDecoded is reused here, and each
                // if/else overwrites it fully before it is added.
                Byte iNeg = (Byte)((iMsgValue >> 7) & 1);

                if (iNeg == 0)
                    iMsgDecoded = "NEG: Disabled";
                else
                    iMsgDecoded = "NEG: Enabled";

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Neg, iNeg, iNeg, iMsgDecoded, ByteInd.B4, iBitRepresentation));

                iBitRepresentation = "[6:6]";
                // Polarity is bit 6; 0 reads positive and 1 negative.
                Byte iPolarity = (Byte)((iMsgValue >> 6) & 1);
                if (iPolarity == 0)
                    iMsgDecoded = "Polarity: Positive";
                else
                    iMsgDecoded = "Poliraty: Negative.";


                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Polarity, iPolarity, iPolarity, iMsgDecoded, ByteInd.B4, iBitRepresentation));

                iBitRepresentation = "[5:4]";
                // Depth is bits 5 to 4, giving 0 to 3.
                Byte iDepth = (Byte)((iMsgValue >> 4) & 0x3);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Depth, iDepth, iDepth, "Depth: " + iDepth.ToString(), ByteInd.B4, iBitRepresentation));

                iBitRepresentation = "[3:0]";
                // The low nibble is recorded as reserved, reusing the iReserved variable from byte
                // 3.
                iReserved = (Byte)((iMsgValue) & 0xF);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, iReserved, iReserved, "Reserved", ByteInd.B4, iBitRepresentation));
            }

            return iMsgElements;
        }
        /// <summary>
        /// Scales the byte as a fraction of 128 of MaximumPowerValue, rounded to three decimals.
        /// With the default 5.0, a byte of 64 gives 64/128 × 5 = 2.5 W, and 32 gives 1.25 W.
        /// </summary>
        public List<QIMsgElement> EightbitReceivedPowerPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();


            if (qIMsg.PktByteList.Count > 1)
            {
                string iBitRepresentation = "[7:0]";
                Byte iMsgValue = qIMsg.PktByteList[1];

                double iPowerValue = Math.Round((iMsgValue / 128.0) * MaximumPowerValue, 3);
                // QIHelper.QI_Spec_Version is static and set by IdentificationPacketDecode. For
                // V_1_0 the byte is reported as a percent with the raw value in both slots; for
                // any other version it is reported in watts from the computed value.
                if (QIHelper.QI_Spec_Version == QISpecVersion.V_1_0)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, iMsgValue, iMsgValue, "Received Power Value: " + iMsgValue.ToString() + "%", ByteInd.B0, iBitRepresentation));
                else
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, iMsgValue, iPowerValue, "Received Power Value: " + iPowerValue.ToString() + "W", ByteInd.B0, iBitRepresentation));

                // Marks calibration as done whenever a payload byte is present, whichever version
                // branch was taken.
                QIHelper.IsCalibrationPhaseCompleted = true;
            }


            return iMsgElements;
        }
        /// <summary>
        /// Uses the same scaling and version switch as the 8-bit received power decoder, labelled
        /// as rectified power. With MaximumPowerValue 50, a byte of 128 gives 50 W.
        /// </summary>
        public List<QIMsgElement> EightbitRectifiedPowerPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 1)
            {
                string iBitRepresentation = "[7:0]";
                Byte iMsgValue = qIMsg.PktByteList[1];
                double iPowerValue = Math.Round((iMsgValue / 128.0) * MaximumPowerValue, 3);
                if (QIHelper.QI_Spec_Version == QISpecVersion.V_1_0)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Rectified_Power_Value, iMsgValue, iMsgValue, "Rectified Power Value: " + iMsgValue.ToString() + "%", ByteInd.B0, iBitRepresentation));
                else
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Rectified_Power_Value, iMsgValue, iPowerValue, "Rectified Power Value: " + iPowerValue.ToString() + "W", ByteInd.B0, iBitRepresentation));

                QIHelper.IsCalibrationPhaseCompleted = true;
            }



            return iMsgElements;
        }
        /// <summary>
        /// Needs eight bytes. Besides producing elements, it sets the static
        /// QIHelper.QI_Spec_Version, which decides whether later 8-bit power packets show percent
        /// or watts.
        /// </summary>
        public List<QIMsgElement> IdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            string iBitRepresentation = "[7:4]";
            if (qIMsg.PktByteList.Count > 7)
            {
                Byte iMsgValue = qIMsg.PktByteList[1];
                //byte0
                Byte iMajorVersion = (byte)((iMsgValue >> 4) & 0xF);

                // The major version is the high nibble of payload byte 1 and is only reported; the
                // spec version choice below uses the minor nibble alone.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Major_Version, iMajorVersion, iMajorVersion, "Major Version: " + iMajorVersion.ToString(), ByteInd.B0, iBitRepresentation));
                iBitRepresentation = "[3:0]";
                Byte iMinorVersion = (byte)((iMsgValue) & 0xF);


                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Minor_Version, iMinorVersion, iMinorVersion, "Minor Version: " + iMinorVersion.ToString(), ByteInd.B0, iBitRepresentation));

                // Minor versions 0 to 3 map to V_1_0 through V_1_3, and any other minor value
                // leaves the previous setting unchanged. For example, byte 0x12 gives major 1 and
                // minor 2, so V_1_2.
                if (iMinorVersion == 0)
                    QIHelper.QI_Spec_Version = QISpecVersion.V_1_0;
                else if (iMinorVersion == 1)
                    QIHelper.QI_Spec_Version = QISpecVersion.V_1_1;
                else if (iMinorVersion == 2)
                    QIHelper.QI_Spec_Version = QISpecVersion.V_1_2;
                else if (iMinorVersion == 3)
                    QIHelper.QI_Spec_Version = QISpecVersion.V_1_3;


                // This comparison relies on the declaration order of QISpecVersion. V_1_0 and
                // V_1_1 mark calibration done immediately; for V_1_2 and later the flag is left
                // for a power packet to set.
                if (QIHelper.QI_Spec_Version < QISpecVersion.V_1_2)
                {
                     QIHelper.IsCalibrationPhaseCompleted = true;
                }
               
              




                iBitRepresentation = "[7:0]";

                //byte1 and 2
                iMsgValue = (byte)qIMsg.PktByteList[2];

                // Bytes 2 and 3 combine big-endian into a 16-bit code, printed zero-padded to four
                // hex digits. For example, 0x00 and 0x2A give "0x002A".
                uint iManfCode = ((((uint)iMsgValue) << 8) | qIMsg.PktByteList[3]);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Manufacturer_Code, iManfCode, iManfCode, "Manufacturer Code : 0x" + iManfCode.ToString("X").ToUpper().PadLeft(4, '0'), ByteInd.B1_B2, iBitRepresentation));

                //Byte3

                iBitRepresentation = "[7:7]";
                iMsgValue = (byte)qIMsg.PktByteList[4];
                // Bit 7 of byte 4 is Ext, and its low seven bits become the top bits of the basic
                // device identifier.
                byte iExt = (byte)((iMsgValue >> 7) & 1);
                byte iBasedDeviceId = (byte)(iMsgValue & 0x7f);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Ext, iExt, iExt, "Ext: " + iExt.ToString(), ByteInd.B3_B6, iBitRepresentation));



                // Basic_Device_identifier bytes 4 to 7 of Packet
                byte iBasedDeviceId_B1 = 0x00;
                // These start at zero and are all overwritten below before use.
                byte iBasedDeviceId_B2 = 0x00;
                byte iBasedDeviceId_B3 = 0x00;
                byte iBasedDeviceId_B4 = 0x00;
                iBitRepresentation = "[6:0]";
                iBasedDeviceId_B1 = iBasedDeviceId;
                iBasedDeviceId_B2 = qIMsg.PktByteList[5];
                iBasedDeviceId_B3 = qIMsg.PktByteList[6];
                iBasedDeviceId_B4 = qIMsg.PktByteList[7];

                // Builds the identifier big-endian from the seven low bits of byte 4 and bytes 5
                // to 7, reusing the iManfCode variable. Bytes 0x81, 0x00, 0x00, 0x05 give Ext 1
                // and identifier 0x1000005, printed without padding.
                iManfCode = (((((uint)iBasedDeviceId_B1) << 24) |
                (((uint)iBasedDeviceId_B2) << 16) |
                (((uint)iBasedDeviceId_B3) << 8) |
                (((uint)iBasedDeviceId_B4))));

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Basic_Device_identifier, iManfCode, iManfCode, "Basic Device Identifier: 0x" + iManfCode.ToString("X"), ByteInd.B3_B6, iBitRepresentation));
            }

            return iMsgElements;
        }
        /// <summary>
        /// Lists byte index 0 as the header, then every byte from index 1 up to but not including
        /// the last, so the final byte never appears. With no length check, an empty PktByteList
        /// makes the List indexer throw ArgumentOutOfRangeException. A two-byte list yields only
        /// the header element.
        /// </summary>
        public List<QIMsgElement> ProprietaryPackets(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            string iBitRepresentation = "[7:0]";


            iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_byte, qIMsg.PktByteList[0], qIMsg.PktByteList[0], "Proprietary_byte: 0x" + qIMsg.PktByteList[0].ToString("X").ToUpper(), ByteInd.NONE, iBitRepresentation));

            for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
            {
                // The ByteInd label is the list index cast directly, unlike the fixed-layout
                // decoders, which name B0 for index 1.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_Payload, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "Proprietary_Payload: 0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)(i), iBitRepresentation));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Needs four bytes. Bytes 1 to 3 combine big-endian into a 24-bit identifier, so 0x01,
        /// 0x02, 0x03 give "WPID: 0x10203", since ToString("X") does not pad. The CRC element is
        /// added only when the packet has at least six bytes.
        /// </summary>
        public List<QIMsgElement> WPIDDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 3)
            {
                string iBitRepresentation = "[7:0]";
                Byte iMsgValue1 = qIMsg.PktByteList[1];
                Byte iMsgValue2 = qIMsg.PktByteList[2];
                Byte iMsgValue3 = qIMsg.PktByteList[3];
                uint iMsgValue = (uint)(((iMsgValue1) << 16) | ((iMsgValue2) << 8) | (iMsgValue3));

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.WPID, iMsgValue, iMsgValue, "WPID: 0x" + iMsgValue.ToString("X").ToUpper(), ByteInd.B0_B2, iBitRepresentation));

                ////byte4to5 value

                if (qIMsg.PktByteList.Count > 5)
                {
                    Byte iCRCValue1 = qIMsg.PktByteList[4];
                    Byte iCRCValue2 = qIMsg.PktByteList[5];


                    // Bytes 4 and 5 combine big-endian into a 16-bit value: 0x12 and 0x34 give
                    // 0x1234.
                    uint iCRC = (uint)(((iCRCValue1) << 8) | (iCRCValue2));
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.CRC, iCRC, iCRC, "CRC: 0x" + iCRC.ToString("X").ToUpper(), ByteInd.B3_B4, iBitRepresentation));
                }
            }

            return iMsgElements;
        }
        /// <summary>
        /// Needs more than eight bytes. Each byte from index 1 up to but not including the last
        /// becomes its own element. Values up to 0xF get a manual zero pad, so 0x5 prints "0x05"
        /// and 0xAB prints "0xAB".
        /// </summary>
        public List<QIMsgElement> ExtendedIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            string iBitRepresentation = "[7:0]";
            if (qIMsg.PktByteList.Count > 8)
            {
                for (int i = 1; i < qIMsg.PktByteList.Count - 1; i++)
                {
                    if (qIMsg.PktByteList[i] <= 0xF)
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Extended_Device_Identifier, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "0x0" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, iBitRepresentation));
                    else
                        iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Extended_Device_Identifier, qIMsg.PktByteList[i], qIMsg.PktByteList[i], "0x" + qIMsg.PktByteList[i].ToString("X").ToUpper(), (ByteInd)i, iBitRepresentation));
                }
            }
            return iMsgElements;
        }
        /// <summary>
        /// The requested byte is reported in decimal and is not mapped to a name.
        /// </summary>
        public List<QIMsgElement> GeneralRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 1)
            {
                string iBitRepresentation = "[7:0]";
                Byte iMsgValue = qIMsg.PktByteList[1];
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, iMsgValue, iMsgValue, "Request: " + iMsgValue.ToString(), ByteInd.B0, iBitRepresentation));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Needs three bytes: the request code at index 1 and its parameter at index 2. The first
        /// element names the code: 0 to 4 by the SpecificRequest enum name, 0x05 to 0xEF as
        /// reserved, and 0xF0 to 0xFF as proprietary. These ranges cover every byte, so exactly one
        /// naming element is always added. The elements for the parameter then depend on the code.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            string iBitRepresentation = "[7:0]";
            if (qIMsg.PktByteList.Count > 2)
            {
                Byte iMsgValue = qIMsg.PktByteList[1];
                Byte ReqValue = qIMsg.PktByteList[2];

                if (iMsgValue >= 0x00 && iMsgValue <= 0x04)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, iMsgValue, iMsgValue, ((SpecificRequest)iMsgValue).ToString(), ByteInd.B0, iBitRepresentation));
                else if (iMsgValue >= 0x05 && iMsgValue <= 0xEF)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, iMsgValue, iMsgValue, "Reserved", ByteInd.B0, iBitRepresentation));
                else if (iMsgValue >= 0xF0 && iMsgValue <= 0xFF)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, iMsgValue, iMsgValue, "Proprietary".ToString(), ByteInd.B0, iBitRepresentation));




                // For request code 0, the parameter byte is reported as a change count.
                if (iMsgValue == 0x00)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Change_Count, ReqValue, ReqValue, "Change Count :" + ReqValue.ToString(), ByteInd.B1, iBitRepresentation));
                else if (iMsgValue == 0x01)
                {
                    // Request 1 splits the parameter into two reserved bits and a six-bit power
                    // field.
                    iBitRepresentation = "[7:6]";

                    byte Bit7to6 = (byte)((ReqValue >> 6) & 0x3);

                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, Bit7to6, Bit7to6, "Reserved", ByteInd.B1, iBitRepresentation));
                    iBitRepresentation = "[5:0]";
                    Byte Bits5To0 = (Byte)(ReqValue & 0x3F);

                    // Guaranteed power is in half-watt steps. A parameter of 0x14 (20) gives 10,
                    // which "#0.##" prints as "10", and 0x15 prints "10.5".
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Guaranteed_Power_Value, Bits5To0, Bits5To0 * 0.5, "Guaranteed Power Value: " + (Bits5To0 * 0.5).ToString("#0.##"), ByteInd.B1, iBitRepresentation));


                }
                else if (iMsgValue == 0x02)
                {
                    // Request 2 reports the parameter byte unchanged as a packet header value in
                    // decimal.
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Packet_Header, ReqValue, ReqValue, "Received Power Packet Header: " + ReqValue.ToString(), ByteInd.B1, iBitRepresentation));
                }


                else if (iMsgValue == 0x03)
                {
                    // Request 3 splits the parameter into reserved bits 7 to 3, polarity bit 2 and
                    // depth bits 1 to 0, reusing val7to3 for all three fields.
                    iBitRepresentation = "[7:3]";
                    Byte val7to3 = (Byte)((ReqValue >> 3) & 0x1F);

                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7to3, val7to3, "Reserved", ByteInd.B1, iBitRepresentation));

                    val7to3 = (Byte)((ReqValue >> 2) & 0x1);
                    String iMsgDecoded = "";

                    if (val7to3 == 0)
                        iMsgDecoded = "Polarity: Positive";
                    else
                        iMsgDecoded = "Polarity: Negative";

                    iBitRepresentation = "[2:2]";

                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Polarity, val7to3, val7to3, iMsgDecoded, ByteInd.B1, iBitRepresentation));

                    val7to3 = (Byte)((ReqValue) & 0x3);
                    iBitRepresentation = "[1:0]";

                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Depth, val7to3, val7to3, "Depth: " + val7to3.ToString(), ByteInd.B1, iBitRepresentation));

                }
                else if (iMsgValue == 0x04)
                {
                    // Request 4 splits the parameter into two reserved bits and a six-bit maximum
                    // power field.
                    iBitRepresentation = "[7:6]";

                    Byte val7to3 = (Byte)((ReqValue >> 6) & 0x3);
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, val7to3, val7to3, "Reserved", ByteInd.B1, iBitRepresentation));

                    val7to3 = (Byte)(ReqValue & 0x3F);
                    iBitRepresentation = "[5:0]";
                    // Request 4 also overwrites the shared MaximumPowerValue in half-watt steps
                    // with no power-class multiplier. A parameter of 0x0B gives 5.5 W, and later
                    // 8-bit and 24-bit power packets scale against it.
                    MaximumPowerValue = Math.Round(val7to3 * 0.5, 2);
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Maximum_Power_Value, val7to3, val7to3 * 0.5, " Maximum power value: " + (val7to3 * 0.5).ToString("#0.##"), ByteInd.B1, iBitRepresentation));
                }
                else if (iMsgValue >= 0x05 && iMsgValue <= 0xEF)
                {
                    // Codes 0x05 to 0xEF record the parameter byte as reserved without
                    // interpreting it.
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, ReqValue, ReqValue, " Reserved ", ByteInd.B1, iBitRepresentation));
                }
                else if (iMsgValue >= 0xf0 && iMsgValue <= 0xff)
                {
                    // Codes 0xF0 to 0xFF report the parameter byte in decimal, with no hex prefix.
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Proprietary_byte, ReqValue, ReqValue, "Proprietary: " + ReqValue.ToString(), ByteInd.B1, iBitRepresentation));
                }
            }


            return iMsgElements;
        }
        /// <summary>
        /// Clears QIHelper.IsRenegotiationPhaseCompleted before the length check, so even a
        /// header-only packet changes that state.
        /// </summary>
        public List<QIMsgElement> RenegotiatePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();
            QIHelper.IsRenegotiationPhaseCompleted = false;

            if (qIMsg.PktByteList.Count > 1)
            {
                string iBitRepresentation = "[7:0]";

                Byte iMsgValue = qIMsg.PktByteList[1];

                // The single payload byte is stored under the Request kind and shown in decimal.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Request, iMsgValue, iMsgValue, "Reserved: " + iMsgValue.ToString(), ByteInd.B0, iBitRepresentation));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Needs three bytes. In the mode bits 1 to 0, only 0 is named through FODModeFieldValues;
        /// 1 to 3 read "Reserved". The byte at index 2 is shown as a plain decimal quality factor.
        /// </summary>
        public List<QIMsgElement> FODStatusPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 2)
            {

                string iBitRepresentation = "[7:2]";

                Byte iMsgValue = qIMsg.PktByteList[1];

                Byte Bit7to2 = (Byte)((iMsgValue >> 2) & 0x3F);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, Bit7to2, Bit7to2, "Reserved", ByteInd.B0, iBitRepresentation));

                Byte BitsMode = (Byte)(iMsgValue & 0x3);
                iBitRepresentation = "[1:0]";
                if (BitsMode == 0x00)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Mode, BitsMode, BitsMode, "Mode:" + ((FODModeFieldValues)BitsMode).ToString(), ByteInd.B0, iBitRepresentation));
                else
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Mode, BitsMode, BitsMode, "Reserved", ByteInd.B0, iBitRepresentation));

                iBitRepresentation = "[7:0]";

                iMsgValue = qIMsg.PktByteList[2];

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reference_Quality_Factor_Value, iMsgValue, iMsgValue, "Reference quality factor: " + iMsgValue.ToString(), ByteInd.B1, iBitRepresentation));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Needs four bytes. The low three bits of byte 1 select the mode, and modes 0 and 4 mark
        /// calibration as done in QIHelper.
        /// </summary>
        public List<QIMsgElement> TwentyFourBitReceivedPowerPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 3)
            {
                string iBitRepresentation = "[7:3]";

                Byte BitField = qIMsg.PktByteList[1];
                Byte RsvdValue = (Byte)((BitField >> 3) & 0x1F);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, RsvdValue, RsvdValue, "Reserved", ByteInd.B0, iBitRepresentation));


                Byte ModeValue = (Byte)(BitField & 0x7);
                iBitRepresentation = "[2:0]";

                if (ModeValue == 0x05 || ModeValue == 0x06 || ModeValue == 0x07)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Mode, RsvdValue, RsvdValue, "Reserved", ByteInd.B0, iBitRepresentation));
                else
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Mode, ModeValue, ModeValue, "Mode: :" + ((ModeFieldValues)ModeValue).ToString(), ByteInd.B0, iBitRepresentation));

                if (ModeValue == 0x00 || ModeValue == 0x04)
                {
                    QIHelper.IsCalibrationPhaseCompleted = true;

                }




                iBitRepresentation = "[7:0]";

                Byte iMsgValue1 = qIMsg.PktByteList[2];
                Byte iMsgValue2 = qIMsg.PktByteList[3];
                // Bytes 2 and 3 combine big-endian into a 16-bit reading from 0 to 65535.
                uint iMsgValue = (uint)((((uint)iMsgValue1) << 8) | (iMsgValue2));

                // The scale is capped at 15 W in a local copy, so the shared MaximumPowerValue
                // itself is not changed.
                double iMaximumPowerValue = MaximumPowerValue;
                if (MaximumPowerValue > 15.0)
                    iMaximumPowerValue = 15.0;

                // The reading is taken as a fraction of 32768 of the capped scale, rounded to
                // three decimals. A reading of 0x4000 (16384) with MaximumPowerValue 50 uses the
                // 15 W cap and gives 7.5 W; with the default 5.0 it gives 2.5 W.
                double iReceivedPowerValue = Math.Round((double)iMsgValue / 32768 * iMaximumPowerValue, 3);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Received_Power_Value, iMsgValue, iReceivedPowerValue, "Received Power Value: " + iReceivedPowerValue.ToString(), ByteInd.B1_B2, iBitRepresentation));
            }

            return iMsgElements;
        }
        /// <summary>
        /// Needs two bytes; the single payload byte is recorded as reserved.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterDataNotAvailablePacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 1)
            {

                string iBitRepresentation = "[7:0]";

                Byte iMsgValue = qIMsg.PktByteList[1];

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, iMsgValue, iMsgValue, " Reserved ", ByteInd.B0, iBitRepresentation));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Needs four bytes. It reports the version nibbles and a 16-bit manufacturer code from
        /// bytes 2 and 3. Unlike IdentificationPacketDecode, it leaves QIHelper.QI_Spec_Version
        /// unchanged and does not pad the hex code.
        /// </summary>
        public List<QIMsgElement> PowerTransferIdentificationPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 3)
            {
                string iBitRepresentation = "[7:4]";

                Byte iMsgValue = qIMsg.PktByteList[1];
                Byte iMajor = (byte)((iMsgValue >> 4) & 0xF);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Major_Version, iMajor, iMajor, "Major Version: " + iMajor.ToString(), ByteInd.B0, iBitRepresentation));
                iBitRepresentation = "[3:0]";
                Byte iMinor = (byte)((iMsgValue) & 0xF);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Minor_Version, iMinor, iMinor, "Minor Version: " + iMinor.ToString(), ByteInd.B0, iBitRepresentation));


                //PXTManfByte 1 & 2

                iMsgValue = (byte)qIMsg.PktByteList[2];
                iBitRepresentation = "[7:0]";
                uint iManfCode = (((((uint)iMsgValue) << 8) | (qIMsg.PktByteList[3])));

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Manufacturer_Code, iManfCode, iManfCode, "Manufacturer Code: 0x" + iManfCode.ToString("X").ToUpper(), ByteInd.B1_B2, iBitRepresentation));
            }

            return iMsgElements;
        }
        /// <summary>
        /// Needs four bytes. Every field is reported as its raw bit value with no conversion to
        /// watts, and MaximumPowerValue is not touched. Byte 1 carries class and guaranteed power,
        /// byte 2 carries potential power, and byte 3 carries two one-bit flags.
        /// </summary>
        public List<QIMsgElement> PowerTransmitterCapabilityPacketDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qIMsg.PktByteList.Count > 3)
            {

                string iBitRepresentation = "[7:6]";
                //PCVByte0
                Byte iMsgValue = qIMsg.PktByteList[1];
                Byte iPowerClass = (byte)((iMsgValue >> 6) & 0x3);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Class, iPowerClass, iPowerClass, "Power Class " + iPowerClass.ToString(), ByteInd.B0, iBitRepresentation));
                iBitRepresentation = "[5:0]";
                Byte iGuaranteedPower = (byte)((iMsgValue) & 0x3F);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Guaranteed_Power_Value, iGuaranteedPower, iGuaranteedPower, "Guaranteed Power Value: " + iGuaranteedPower.ToString(), ByteInd.B0, iBitRepresentation));


                //PCVByte1
                iBitRepresentation = "[7:6]";
                iMsgValue = qIMsg.PktByteList[2];
                Byte iReserved = (byte)((iMsgValue >> 6) & 0x3);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, iReserved, iReserved, " Reserved " + iReserved.ToString(), ByteInd.B1, iBitRepresentation));

                iBitRepresentation = "[5:0]";
                // This reads the same byte again as above, so the value does not change.
                iMsgValue = qIMsg.PktByteList[2];
                Byte iPotentialPower = (byte)((iMsgValue) & 0x3F);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Potential_Power_Value, iPotentialPower, iPotentialPower, "Potential Power Value: " + iPotentialPower.ToString(), ByteInd.B1, iBitRepresentation));

                //PCVByte2

                iBitRepresentation = "[7:2]";
                iMsgValue = qIMsg.PktByteList[3];
                iReserved = (byte)((iMsgValue >> 2) & 0x3F);

                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Reserved, iReserved, iReserved, " Reserved ", ByteInd.B2, iBitRepresentation));



                iBitRepresentation = "[1:1]";
                iMsgValue = qIMsg.PktByteList[3];
                // Bit 1 of byte 3 is a single flag, so its hex text is only "0x0" or "0x1".
                Byte iWPID = (byte)((iMsgValue >> 1) & 1);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.WPID, iWPID, iWPID, "WPID: 0x" + iWPID.ToString("X").ToUpper(), ByteInd.B2, iBitRepresentation));


                iBitRepresentation = "[0:0]";
                iMsgValue = qIMsg.PktByteList[3];
                // Bit 0 of byte 3 is reported as 0 or 1 in decimal.
                Byte iNotResSens = (byte)((iMsgValue) & 1);
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Not_Res_Sens, iNotResSens, iNotResSens, "Not Response: " + iNotResSens.ToString(), ByteInd.B2, iBitRepresentation));
            }

            return iMsgElements;
        }
    }
}
