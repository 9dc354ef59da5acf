/*
 * Decodes MPP packets into QIMsgElement lists that are appended to each message's iMsgElements.
 * MPP_MessageDecoder routes by direction and message type. It decodes the PRx Specific Request
 * packet and the PTx Extended Identification and Extended Capabilities packets here, and sends
 * every other type to the V20 decoder. Each decode method checks the packet length first, reads
 * fixed indexes of PktByteList and returns an empty list when the packet is too short. The
 * Specific Request decoder reads DecodeHelper's app mode, and on a protocol version selection it
 * assigns DecodeHelper.DecodedSpecmode, the one shared value this file writes.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;


namespace PacketModuleLib.PacketDecoders.MPP
{
    public class MPPPacketDataDecoderV21
    {
        /// <summary>
        /// Routing follows the same direction-then-type pattern as the 50 W decoder.
        /// mPPPacketDataDecoderV20 must be non-null whenever a message type falls to a default
        /// branch.
        /// </summary>
        public void MPP_MessageDecoder(QIMsg qIMsg, bool IsPTxPkt = false, MPPPacketDataDecoder mPPPacketDataDecoderV20 = null)
        {
            if (!IsPTxPkt)
            {
                switch (qIMsg.msgType)
                {
                    case MsgType.PKT_SPEC_REQ_PRX:
                        qIMsg.iMsgElements.AddRange(SpecificRequestPacketDecode(qIMsg));
                        break;
                    default:
                        mPPPacketDataDecoderV20.MPP_MessageDecoder(qIMsg, IsPTxPkt);
                        break;
                }
            }
            else
            {
                switch (qIMsg.msgType)
                {
                    case MsgType.PKT_EPP_TX_IDENT_PTx:
                        qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_Identification_PTx_Decode(qIMsg));
                        break;
                    // This Extended Capabilities decoder reads single-byte load power fields,
                    // unlike the two-byte layout in MPPPacketDataDecoder50W.
                    case MsgType.PKT_EPP_TX_EXT_CAPS_PTx:
                        qIMsg.iMsgElements.AddRange(ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(qIMsg));
                        break;
                    default:
                        mPPPacketDataDecoderV20.MPP_MessageDecoder(qIMsg, IsPTxPkt);
                        break;

                }
            }
        }
        /// <summary>
        /// B1 holds the request parameter id and B2 its value. The id picks one branch, which adds
        /// a name element for B1 and usually one or two elements decoding B2. No id value matches
        /// more than one branch, so the order of the tests does not change the result.
        /// </summary>
        public List<QIMsgElement> SpecificRequestPacketDecode(QIMsg qIMsg)
        {
            var column = new List<QIMsgElement>();
            string Bits = "[7:0]";
            string DefinedBits = "";
            // At least three bytes are needed so that index 2 exists; otherwise the list stays
            // empty.
            if (qIMsg.PktByteList.Count > 2)
            {
                byte val = qIMsg.PktByteList[1];
                byte val2 = qIMsg.PktByteList[2];
                // Reserved ids 0xF1 and 0xF9 through 0xFC get only the B1 element; B2 is not
                // decoded for them.
                if ((val >= 0xF9 && val <= 0xFC) || val == 0xF1)
                {
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "Reserved ", ByteInd.B01, Bits));
                }
                else if (val == 0xF0)//Frequency Selection
                {

                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "Frequency Selection", ByteInd.B01, Bits));
                    DefinedBits = "[7:2]";
                    // B2 bits 7:2 are reserved and bits 1:0 select the frequency.
                    byte val3 = (byte)((val2 >> 2) & 0x3F);
                    column.Add(new QIMsgElement(MsgDecodedEnum.BIT0_7_RESERVED, val3, val3, "Reserved: " + val3, ByteInd.B02, DefinedBits));
                    DefinedBits = "[1:0]";
                    val3 = (byte)((val2 >> 0) & 0x3);
                    string freqSel = "";
                    // Only selector 1 maps to 360 kHz; 0, 2 and 3 are labelled Reserved.
                    if (val3 == (byte)1)
                        freqSel = "360 kHz";
                    else if (val3 == 0 || val3 == 2 || val3 == 3)
                        freqSel = "Reserved";
                    else
                        freqSel = "Unknown";
                    column.Add(new QIMsgElement(MsgDecodedEnum.FREQUENCY_SELECTION, val3, val3, "Frequency Selector:" + freqSel, ByteInd.B02, DefinedBits));
                }
                else if (val == 0xF3)//Extended Power Level Selection
                {
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "Extended Power Level Selection", ByteInd.B01, Bits));
                    DefinedBits = "[7:0]";
                    // Load power is B2 in units of 0.1 W, so 0x64 = 100 shows as 10 W, and one
                    // byte can express at most 25.5 W.
                    column.Add(new QIMsgElement(MsgDecodedEnum.LOAD_POWER_VALUE, val2, val2 * 0.1, "Load Power: " + (val2 * 0.1) + "W", ByteInd.B02, DefinedBits));
                }
                else if (val == 0xF5) //Cloak Ping Delay Low
                {
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "Cloak Ping Delay Low", ByteInd.B01, Bits));
                    DefinedBits = "[7:0]";
                    // Cloak ping delay low is B2 in 0.1 s steps, so 25 reads as 2.5 S.
                    column.Add(new QIMsgElement(MsgDecodedEnum.CLOAK_PING_DELAY, val2, val2 * 0.1, "Cloak Ping Delay: " + (val2 * 0.1) + " S", ByteInd.B02, DefinedBits));
                }
                else if (val == 0xF6) //Power Control Profile
                {
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "Power Control Profile", ByteInd.B01, Bits));
                    DefinedBits = "[7:1]";
                    byte val3 = (byte)((val2 >> 1) & (0x7F));
                    column.Add(new QIMsgElement(MsgDecodedEnum.BIT0_7_RESERVED, val3, val3, "Reserved", ByteInd.B02, DefinedBits));
                    DefinedBits = "[0:0]";
                    val3 = (byte)((val2 >> 0) & (0x1));
                    string val4 = "Unknown";
                    if (val3 == 0)
                        val4 = "Default Profile Selected";
                    else if (val3 == 1)
                        val4 = "Low-K power profile";
                    // The label starts with the raw bit, so 1 shows as "1-Low-K power profile".
                    column.Add(new QIMsgElement(MsgDecodedEnum.POWER_CONTROL_PROFILE, val3, val3, String.Format("{0}-", val3) + val4, ByteInd.B02, DefinedBits));
                }
                else if (val == 0xF7)//Cloak Ping Delay High
                {
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "Cloak Ping Delay High", ByteInd.B01, Bits));
                    DefinedBits = "[7:2]";
                    byte val3 = (byte)((val2 >> 2) & 0x3F);
                    column.Add(new QIMsgElement(MsgDecodedEnum.BIT0_7_RESERVED, val3, val3, "Reserved", ByteInd.B02, DefinedBits));
                    DefinedBits = "[1:0]";
                    val3 = (byte)((val2 >> 0) & 0x3);
                    // Cloak ping delay high keeps only B2 bits 1:0, a code of 0 to 3 scaled in 0.1
                    // s steps; bits 7:2 went to the reserved element above.
                    column.Add(new QIMsgElement(MsgDecodedEnum.CLOAK_DATA_DELAY, val3, val3 * 0.1, "Cloak Delay: " + (val3 * 0.1) + "S", ByteInd.B02, DefinedBits));
                }
                else if (val == 0xF8)//Cloak Ping Interval
                {
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "Cloak Detect Ping Interval", ByteInd.B01, Bits));
                    DefinedBits = "[7:4]";
                    byte val3 = (byte)((val2 >> 4) & 0x0F);
                    column.Add(new QIMsgElement(MsgDecodedEnum.BIT0_7_RESERVED, val3, val3, "Reserved", ByteInd.B02, DefinedBits));
                    DefinedBits = "[3:0]";
                    val3 = (byte)((val2 >> 0) & 0x0F);
                    // The cloak detect ping interval is the low nibble of B2 in 0.1 s steps: B2 =
                    // 0x35 keeps 5 and shows 0.5 S, while the high nibble 3 goes to the reserved
                    // element.
                    column.Add(new QIMsgElement(MsgDecodedEnum.CLOAK_PING_INTERVAL, val3, val3 * 0.1, "Cloak Detect Ping Value: " + (val3 * 0.1) + "S", ByteInd.B02, DefinedBits));
                }
                else if (val >= 0xe0 && val <= 0xEF)
                {
                    // Ids 0xE0 through 0xEF are proprietary, and B2 is passed through unscaled.
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "Proprietary parameter", ByteInd.B01, Bits));
                    DefinedBits = "[7:0]";
                    column.Add(new QIMsgElement(MsgDecodedEnum.PROPRIETARY_IMPLEMENTATION_SPEC, val2, val2, "Implementation Specification: " + val2, ByteInd.B02, DefinedBits));
                }
                else if (val == 0 || val == 5)
                {
                    string val3 = "";
                    // Ids 0 and 5 share one layout; only the B1 label differs, and B2 stays raw.
                    if (val == 0)
                        val3 = "End negotiation";
                    else
                        val3 = "Re-ping delay";
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, val3, ByteInd.B01, Bits));
                    DefinedBits = "[7:0]";
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAM_VAL, val2, val2, "Parameter: " + val2, ByteInd.B02, DefinedBits));
                }
                else if (val == 7)
                {
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "power control hold-off", ByteInd.B01, Bits));
                    DefinedBits = "[7:0]";
                    // The hold-off time is B2 taken directly as milliseconds, 0 to 255.
                    column.Add(new QIMsgElement(MsgDecodedEnum.PWR_CTRL_HOLD_OFF_TIME, val2, val2, "power control hold-off Time: " + val2 + " ms", ByteInd.B02, DefinedBits));
                }
                else if ((DecodeHelper.DecodedAppmode == QIAppMode.MPP_BIDIRECTIONAL_PRX || DecodeHelper.DecodedAppmode == QIAppMode.MPP_BIDIRECTIONAL_PTX) && val == 167)
                {
                    // Id 167 is recognised only while the decoded app mode is bidirectional PRx or
                    // PTx; in any other mode it falls through to Unknown.
                    DefinedBits = "[7:0]";
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "Protocol Version selection", ByteInd.B01, DefinedBits));
                    DefinedBits = "[7:4]";
                    byte val3 = (byte)((val2 >> 4) & 0x0F);
                    // B2 splits into a major version in the high nibble and a minor version in the
                    // low nibble, so 0x21 gives major 2, minor 1.
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPEC_REQ_PROT_VER_MAJOR, val3, val3, string.Format("Major Version: {0}", val3), ByteInd.B02, DefinedBits));
                    DefinedBits = "[3:0]";
                    val3 = (byte)((val2 >> 0) & 0x0F);
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPEC_REQ_PROT_VER_MINOR, val3, val3, string.Format("Minor Version: {0}", val3), ByteInd.B02, DefinedBits));
                    // Once the nibbles are decoded, the spec mode in DecodeHelper is recomputed.
                    // The only argument is the current app mode; the decoded version numbers are
                    // not passed.
                    DecodeHelper.DecodedSpecmode = AppController.UpdateQiSpecVersionWrtCert(DecodeHelper.DecodedAppmode);

                }
                else
                {
                    // Any other id, such as 0xF2, 0xF4 or 167 outside bidirectional modes, is
                    // labelled Unknown, and B2 is shown as a raw parameter.
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAMTER, val, val, "Unknown", ByteInd.B01, Bits));
                    column.Add(new QIMsgElement(MsgDecodedEnum.SPECIFIC_REQUEST_PARAM_VAL, val2, val2, "Parameter: " + val2, ByteInd.B02, DefinedBits));
                }
            }
            return column;
        }
        /// <summary>
        /// Needs at least ten bytes and reads B1 through B9. Fields are packed big-endian across
        /// byte boundaries, so the device id and the manufacturer field each span parts of several
        /// bytes.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerTransmitter_Identification_PTx_Decode(QIMsg qi_Msg)
        {
            var column = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {
                byte val = qi_Msg.PktByteList[1];
                string DefinedBits = "[7:4]";
                // B1 splits into selector bits 7:4, reserved bits 3:2, APP at bit 1 and UID at bit
                // 0.
                byte val2 = (byte)((val >> 4) & 0x0f);
                column.Add(new QIMsgElement(MsgDecodedEnum.EPP_TX_EXT_CAPS_SELECTOR, val2, val2, String.Format("Selector: {0}", val2), ByteInd.B01, DefinedBits));
                DefinedBits = "[3:2]";
                val2 = (byte)((val >> 2) & 0x03);
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_3_RESERVED, val2, val2, "Reserved: " + val2, ByteInd.B01, DefinedBits));
                DefinedBits = "[1:1]";
                val2 = (byte)((val >> 1) & 0x01);
                column.Add(new QIMsgElement(MsgDecodedEnum.EPP_TX_EXT_APP, val2, val2, "APP: " + val2, ByteInd.B01, DefinedBits));
                DefinedBits = "[0:0]";
                val2 = (byte)((val >> 0) & 0x01);
                column.Add(new QIMsgElement(MsgDecodedEnum.EPP_TX_EXT_UID, val2, val2, "UID: " + val2, ByteInd.B01, DefinedBits));
                DefinedBits = "[7:0]";

                // B2, B3 and B4 form one 24-bit big-endian reserved value. Each byte is promoted
                // to int before shifting, so the 16-bit shift keeps its bits.
                uint val3 = (uint)(qi_Msg.PktByteList[2] << 16 | qi_Msg.PktByteList[3] << 8 | qi_Msg.PktByteList[4]);
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_39to40_RESERVED_HIGH, (int)val3, val3, "Reserved: " + val3, ByteInd.B234, DefinedBits));
                DefinedBits = "[7:7]";
                val = qi_Msg.PktByteList[5];
                val2 = (byte)((val >> 7) & 0x01);
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_67_RESERVED_HIGH, val2, val2, "Reserved: " + val2, ByteInd.B05, DefinedBits));

                DefinedBits = "[6:0] + B5[7:0] + B6[7:3]";
                val2 = (byte)((val >> 0) & 0x7f);
                byte Bits_0_4143_Dev_ID_62 = (byte)((byte)(qi_Msg.PktByteList[7] >> 3) & (0x1f));
                // The device id is 20 bits: B5 bits 6:0 are the top 7, all of B6 the middle 8, and
                // B7 bits 7:3 the low 5. For B5 = 0x01, B6 = 0x02 and B7 = 0x18, 1 << 13 = 8192, 2
                // << 5 = 64 and 0x18 >> 3 = 3, for a total of 8259.
                uint Dev_Id = (uint)((uint)val2 << 13 | (uint)qi_Msg.PktByteList[6] << 5 | Bits_0_4143_Dev_ID_62);
                column.Add(new QIMsgElement(MsgDecodedEnum.EPP_TX_EXT_DEVICE_ID, (int)Dev_Id, Dev_Id, "Device Identifier: " + Dev_Id, "B4-B6[7:3]", DefinedBits));

                DefinedBits = "[7:0]";
                byte Bits_0_4749_62 = (byte)((byte)(qi_Msg.PktByteList[7]) & (7));
                // The remaining 19 bits, B7 bits 2:0 followed by B8 and B9, form the manufacturer
                // value; with B7 = 0x18 its top three bits are 0.
                uint Manufacturer_Reserved = (uint)((uint)Bits_0_4749_62 << 16 | (uint)((uint)qi_Msg.PktByteList[8] << 8 | qi_Msg.PktByteList[9]));
                column.Add(new QIMsgElement(MsgDecodedEnum.EPP_TX_EXT_MFG_RSVD, (int)Manufacturer_Reserved, Manufacturer_Reserved,
                                                "Mfg Rsvd: " + Manufacturer_Reserved, "B6[2:0]-B8", DefinedBits));
            }
            return column;
        }
        /// <summary>
        /// Covers the same bytes as the 50 W decoder with a different layout. B2 and B4 are whole
        /// reserved bytes, the load powers are the single bytes B3 and B5, and B6 and B7 carry
        /// fewer flag bits.
        /// </summary>
        public List<QIMsgElement> ExtendedPowerTransmitter_ExtendedCaps_PTx_Decode(QIMsg qi_Msg)
        {
            var column = new List<QIMsgElement>();
            if (qi_Msg.PktByteList.Count > 9)
            {

                byte Mask = 0;
                string Bits = "[7:4]";
                //B1
                byte dataByte = qi_Msg.PktByteList[1];


                //B1
                Mask = 0xf0; // selector, eppTxCaps_SelectorValue
                Bits = "[7:4]";
                byte val = (byte)(((((byte)(dataByte & Mask)) >> 4) & 0x0ff));
                // eppTxCaps_Selector
                column.Add(new QIMsgElement(MsgDecodedEnum.EPP_TX_EXT_CAPS_SELECTOR, (int)val, val, "Selector: " + val, ByteInd.B01, Bits));

                Mask = 0x0f;// reserved, eppTxCaps_Rsvd
                Bits = "[3:0]";
                val = (byte)(((byte)(dataByte & Mask)));
                // eppTxCaps_Rsvd
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_3_RESERVED, (int)val, val, "Reserved: " + val, ByteInd.B01, Bits));

                // B2
                val = qi_Msg.PktByteList[2];

                // reserved,eppTxCaps_Rsvd
                Mask = 0xff;
                Bits = "[7:0]";
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_3_RESERVED, (int)val, val, "Reserved: " + val, ByteInd.B02, Bits));

                //B3
                val = qi_Msg.PktByteList[3];

                // potential load power, eppTxCaps_PotLoadPwr
                Mask = 0xff;
                // Potential load power is B3 alone in 0.1 W units, so 0x96 = 150 reads 15 W; the
                // element is still tagged ByteInd.B23.
                Bits = "[7:0]";

                // potential load power
                column.Add(new QIMsgElement(MsgDecodedEnum.POTENTIAL_LOAD_POWER, (int)val, val * (.1), "Potential Load Power value: " + (val * (.1)) + "W", ByteInd.B23, Bits));

                //B4
                val = qi_Msg.PktByteList[4];

                // reserved, eppTxCaps_Rsvd
                Mask = 0xff;
                Bits = "[7:0]";
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_3_RESERVED, (int)val, val, "Reserved: " + val, ByteInd.B04, Bits));

                // negotianble load power, eppTxCaps_NegLoadPwr
                Mask = 0xff;
                // Negotiable load power is B5 alone with the same 0.1 W scale, so the byte width
                // caps it at 25.5 W.
                Bits = "[7:0]";
                //B5
                val = qi_Msg.PktByteList[5];

               
                // negotiable load power,
                column.Add(new QIMsgElement(MsgDecodedEnum.NEGOTIABLE_LOAD_POWER, (int)val, val * (.1), "Negotiable Load Power value: " + (val * (.1)) + "W", ByteInd.B45, Bits));



                //B6
                dataByte = qi_Msg.PktByteList[6];
                Mask = 0xf0;
                Bits = "[7:4]";

                // eppTxCaps_Reserved
                val = (byte)((byte)(((byte)(dataByte & Mask)) >> 4) & 0x0f);
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_6_RESVD, (int)val, val, "Reserved: " + val, ByteInd.B06, Bits));



                // eppTxCaps_PwrLimtRsn
                Mask = 0x0f;
                Bits = "[3:0]";
                val = (byte)((byte)(((byte)(dataByte & Mask))) & 0x0f);
                // Only codes 0, 2, 3, 4, 6 and 7 name a reason; 1, 5 and 8 through 15 read
                // Reserved, and the 4-bit mask keeps val within that range.
                string PhmRsn = "Power Limit Reason: ";
                if (val == 0) PhmRsn += "No limit, potential load power is equal to negotiable load power";
                else if (val == 1) PhmRsn += "Reserved";
                else if (val == 2) PhmRsn += "Foriegn object presence";
                else if (val == 3) PhmRsn += "Brown-out protection";
                else if (val == 4) PhmRsn += "Over temperature";
                else if (val == 5) PhmRsn += "Reserved";
                else if (val == 6) PhmRsn += "Over current";
                else if (val == 7) PhmRsn += "Maximum available power";
                else if (val >= 8 && val <= 15) PhmRsn += "Reserved";
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_4_6_PWR_LIMIT_RSN, (int)val, val, PhmRsn, ByteInd.B06, Bits));

                //B7
                dataByte = qi_Msg.PktByteList[7];

                // eppTxCaps_Reserved
                Mask = 0xc0;  //1100 0000
                Bits = "[7:6]";
                // B7 bits 7:6 form a single reserved field here, where the 50 W layout puts SRC at
                // bit 7.
                val = (byte)((byte)(((byte)(dataByte & Mask)) >> 6) & 0x03);
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_7_RESVD, (int)val, val, "Reserved: " + val, ByteInd.B07, Bits));

                // eppTxCaps_BufSz
                Mask = 0x38;
                Bits = "[5:3]";
                val = (byte)((byte)(((byte)(dataByte & Mask)) >> 3) & 0x07);
                // The buffer size is shown as 16 times 2 to the power of the 3-bit code, as in the
                // 50 W decoder, so code 4 shows 256.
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
                // B8 and B9 form a 16-bit big-endian reserved value, tagged ByteInd.B41 as in the
                // 50 W decoder.
                uint val2 = (ushort)(((((ushort)(val & Mask)) << 8) & 0x0ff00));
                //B9
                val = qi_Msg.PktByteList[9];
                val2 = (ushort)(val2 | (((ushort)(val & Mask)) & 0x0ff));
                // eppTxCaps_Reserved
                column.Add(new QIMsgElement(MsgDecodedEnum.BITS_0_39to40_RESERVED_HIGH, (int)val2, val2, "Reserved: " + val2, ByteInd.B41, Bits));

            }
            // The list is empty when the packet is shorter than ten bytes.
            return column;
        }
    }
}
