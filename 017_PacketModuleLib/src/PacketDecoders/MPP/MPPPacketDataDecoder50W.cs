/*
 * Decodes MPP packets for the 50 W layout into QIMsgElement lists. MPP_MessageDecoder checks the
 * direction flag and message type. It decodes the PTx Extended Capabilities packet itself and
 * hands every other packet to the V22 decoder, passing the V21 and V20 decoders along. The
 * capabilities decoder turns bytes 1 through 9 of PktByteList into one element per bit field, and
 * MPP_MessageDecoder appends that list to the message's iMsgElements. Results live only on the
 * QIMsg passed in; the class holds no state.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace PacketModuleLib.PacketDecoders.MPP
{
    public  class MPPPacketDataDecoder50W
    {

        /// <summary>
        /// Results are appended to qIMsg.iMsgElements, not returned. Every path not handled here
        /// calls mPPPacketDataDecoderV22, so callers must pass a non-null V22 decoder. The V21 and
        /// V20 decoders are only forwarded and are never called directly here.
        /// </summary>
        public void MPP_MessageDecoder(QIMsg qIMsg, bool IsPTxPkt = false, MPPPacketDataDecoderV22 mPPPacketDataDecoderV22 = null, MPPPacketDataDecoderV21 mPPPacketDataDecoderV21 = null, MPPPacketDataDecoder mPPPacketDataDecoderV20 = null)
        {
            if (!IsPTxPkt)
            {
                switch (qIMsg.msgType)
                {

                    default:
                        mPPPacketDataDecoderV22.MPP_MessageDecoder(qIMsg, IsPTxPkt, mPPPacketDataDecoderV21, mPPPacketDataDecoderV20);
                        break;
                }
            }
            else
            {
                switch (qIMsg.msgType)
                {
                    // Only the PTx Extended Capabilities packet is decoded in this class, using
                    // the two-byte load power layout below, so it never reaches the V22 decoder.
                    case MsgType.PKT_EPP_TX_EXT_CAPS_PTx:
                        qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(qIMsg));
                        break;
                    default:
                        mPPPacketDataDecoderV22.MPP_MessageDecoder(qIMsg, IsPTxPkt, mPPPacketDataDecoderV21, mPPPacketDataDecoderV20);
                        break;
                }
            }
        }
       
        /// <summary>
        /// Adds one element per field, each tagged with a MsgDecodedEnum value, the numeric field,
        /// a label, a ByteInd position and a bit-range string. Only indexes 1 through 9 are read,
        /// so index 0 is never decoded here.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(QIMsg qi_Msg)
        {
            var column = new List<QIMsgElement>();
            // Count must be at least 10 so that index 9 exists; shorter packets yield an empty
            // list rather than an out-of-range exception.
            if (qi_Msg.PktByteList.Count > 9)
            {

                // Mask and Bits are reused for every field below, and each field reassigns both
                // before use, so these first values never reach an element.
                byte Mask = 0;
                string Bits = "[7:4]";
                //B1
                byte dataByte = qi_Msg.PktByteList[1];


                //B1
                Mask = 0xf0; // selector, eppTxCaps_SelectorValue
                Bits = "[7:4]";
                // The selector is the high nibble of B1: for B1 = 0x35 the mask gives 0x30 and the
                // shift gives 3.
                byte val = (byte)(((((byte)(dataByte & Mask)) >> 4) & 0x0ff));
                // eppTxCaps_Selector
                column.Add(new QIMsgElement(MsgDecodedEnum.EPP_TX_EXT_CAPS_SELECTOR, (int)val, val, "Selector: " + val, ByteInd.B01, Bits));

                Mask = 0x0f;// reserved, eppTxCaps_Rsvd
                Bits = "[3:0]";
                val = (byte)(((byte)(dataByte & Mask)));
                // eppTxCaps_Rsvd
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_3_RESERVED, (int)val, val, "Reserved: " + val, ByteInd.B01, Bits));



                //B2
                 val = qi_Msg.PktByteList[2];

                Mask = 0xff; // potential load power, eppTxCaps_PotLoadPwr
                Bits = "[7:0]";                
                // Potential load power is big-endian across B2 and B3 in units of 0.1 W: B2 = 0x01
                // and B3 = 0xF4 give 0x01F4 = 500, shown as 50 W.
                uint val2 = (uint)(((((uint)(val & Mask)) << 8) & 0x0ffff));
                //B3
                val = qi_Msg.PktByteList[3];
                val2 = val2 | (uint)((((uint)(val & Mask)) & 0x0ff));

                // potential load power
                column.Add(new QIMsgElement(MsgDecodedEnum.POTENTIAL_LOAD_POWER, (int)val2, val2 * (.1), "Potential Load Power value: " + (val2 * (.1)) + "W", ByteInd.B23, Bits));

                //B4
                val = qi_Msg.PktByteList[4];

                // negotianble load power, eppTxCaps_NegLoadPwr
                Mask = 0xff;
                Bits = "[7:0]";
                // Negotiable load power uses the same big-endian 0.1 W encoding from B4 and B5, so
                // it can reach 65535, or 6553.5 W.
                uint val3 = (ushort)(((((ushort)(val & Mask)) << 8) & 0x0ffff));

                //B5
                val = qi_Msg.PktByteList[5];
                val3 = val3 | (ushort)((((ushort)(val & Mask)) & 0x0ff));

               
                // negotiable load power,
                column.Add(new QIMsgElement(MsgDecodedEnum.NEGOTIABLE_LOAD_POWER, (int)val3, val3 * (.1), "Negotiable Load Power value: " + (val3 * (.1)) + "W", ByteInd.B45, Bits));



                //B6
                dataByte = qi_Msg.PktByteList[6];
                Mask = 0x80;
                Bits = "[7:7]";

                // eppTxCaps_Reserved
                val = (byte)((byte)(((byte)(dataByte & Mask)) >> 7) & 0x01);
                // B6 holds a reserved bit 7, CAL at bit 6, reserved bits 5:4 and the 4-bit limit
                // reason in bits 3:0.
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_6_RESVD, (int)val, val, "Reserved: " + val, ByteInd.B06, Bits));

                //B6[6]
                Mask = 0x40;
                Bits = "[6:6]";
                // cal, eppTxCaps_Cal
                val = (byte)((byte)(((byte)(dataByte & Mask)) >> 6) & 0x01);

                // Only 0 and 1 can reach these branches, because the 0x40 mask and the shift leave
                // a single bit.
                string Caldef = "CAL: ";
                if (val == 0) { Caldef += "PTx does not support Calibration"; }
                else if (val == 1) { Caldef += "PTx supports Calibration"; }

                column.Add(new QIMsgElement(MsgDecodedEnum.CAL, (int)val, val, Caldef, ByteInd.B06, Bits));                

                //B6[5:4]
                Mask = 0x30;
                Bits = "[5:4]";
                // eppTxCaps_Reserved
                val = (byte)((byte)(((byte)(dataByte & Mask)) >> 4) & 0x03);
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_6_RESVD, (int)val, val, "Reserved: " + val, ByteInd.B06, Bits));


                // eppTxCaps_PwrLimtRsn
                Mask = 0xf;
                Bits = "[3:0]";
                val = (byte)((byte)(((byte)(dataByte & Mask))) & 0x0f);
                // The mask keeps val within 0..15, and the chain below labels every one of those
                // values, so a reason is always appended; codes 1, 9 and 11 through 15 read as
                // Reserved.
                string PhmRsn = "Power limit reason: ";
                if (val == 0) PhmRsn += "No Limit";
                else if (val == 1) PhmRsn += "Reserved";
                else if (val == 2) PhmRsn += "Foriegn object presence";
                else if (val == 3) PhmRsn += "Brown-out protection";
                else if (val == 4) PhmRsn += "Over temperature";
                else if (val == 5) PhmRsn += "Maximum Inverter Voltage Reached";
                else if (val == 6) PhmRsn += "Over current";
                else if (val == 7) PhmRsn += "Maximum available power";
                else if (val == 8) PhmRsn += "Active Power Modes";
                else if (val == 9) PhmRsn += "Reserved";
                else if (val == 10) PhmRsn += "Calibration requirement not met";
                else if (val >= 11 && val <= 15) PhmRsn += "Reserved";
                column.Add(new QIMsgElement(MsgDecodedEnum.PWR_LIMIT_RSN, (int)val, val, PhmRsn, ByteInd.B06, Bits));

                //B7
                dataByte = qi_Msg.PktByteList[7];

                // src, eppTxCaps_SRC
                Mask = 0x80;  //1000 0000
                Bits = "[7:7]";
                // SRC is the top bit of B7, shown as a raw 0 or 1.
                val = (byte)((byte)(((byte)(dataByte & Mask)) >> 7) & 0x01);
                column.Add(new QIMsgElement(MsgDecodedEnum.EPPTXCAPS_SRC, (int)val, val, "SRC: " + val, ByteInd.B07, Bits));

                // eppTxCaps_Reserved
                Mask = 0x40;
                Bits = "[6:6]";
                val = (byte)((byte)(((byte)(dataByte & Mask)) >> 6) & 0x01);
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_7_RESVD, (int)val, val, "Reserved: " + val, ByteInd.B07, Bits));

                // eppTxCaps_BufSz
                Mask = 0x38;
                Bits = "[5:3]";
                val = (byte)((byte)(((byte)(dataByte & Mask)) >> 3) & 0x07);
                // The buffer size is stored as an exponent: the displayed size is 16 times 2 to
                // the power of the 3-bit code, so 0 shows 16 and 7 shows 2048, while the element
                // keeps the code.
                column.Add(new QIMsgElement(MsgDecodedEnum.EPPTXCAPS_BUFSZ, (int)val, val, "Buffer Size: " + (16 * Math.Pow(2, val)), ByteInd.B07, Bits));

                // eppTxCaps_NumDataStrm
                Mask = 0x07;
                Bits = "[2:0]";
                val = (byte)((byte)(((byte)(dataByte & Mask))) & 0x07);
                column.Add(new QIMsgElement(MsgDecodedEnum.EPPTXCAPS_NUMBERDATASTREAM, (int)val, val, "Concurrent Data Streams: " + val, ByteInd.B07, Bits));

                //B8
                Mask = 0xff; //eppTxCaps_RsvdHi
                val = qi_Msg.PktByteList[8];
                Bits = "[7:0]";
                // B8 and B9 form one big-endian 16-bit reserved value, so 0x12 and 0x34 give
                // 0x1234 = 4660.
                val2 = (ushort)(((((ushort)(val & Mask)) << 8) & 0x0ff00));
                //B9
                val = qi_Msg.PktByteList[9];
                val2 = (ushort)(val2 | (((ushort)(val & Mask)) & 0x0ff));
                // eppTxCaps_Reserved
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_39to40_RESERVED_HIGH, (int)val2, val2, "Reserved: " + val2, ByteInd.B41, Bits));

            }
            // The list is returned even when empty, so AddRange in MPP_MessageDecoder adds nothing
            // for short packets.
            return column;
        }
    }
}
