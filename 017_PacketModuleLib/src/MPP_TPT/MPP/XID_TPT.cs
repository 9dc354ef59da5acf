/*
 * Builds a 9-byte payload with header 0x8F. Several fields share bytes: byte 0 holds four fields,
 * byte 4 holds a reserved bit plus the top of the device identifier, and byte 6 holds the bottom
 * of the identifier plus the top of the manufacturer-reserved value. The setters for the shared
 * parts OR, so values accumulate until `ClearPayloadData`.
 */
using AppFrameWork;

namespace PacketModuleLib.MPP_TPT.MPP
{
    public class XID_TPT
    {
        public byte Header;
        public byte[] GetXIDPayload = new byte[9];

        public XID_TPT()
        {
            Header = 0x8F;
            GetXIDPayload = new byte[9];
        }

        /// <summary>
        /// Byte 0 layout: selector in bits 7–4, reserved bits 3–2, APP bit 1, UID bit 0.
        /// </summary>
        public bool add_B0_b4_7_Selector(uint iByte_Bit4_7)
        {
            GetXIDPayload[0] |= (byte)((iByte_Bit4_7 & 0x0F) << 4);
            return true;
        }

        public bool add_B0_b2_3_Reserved(uint iByte_Bit2_3)
        {
            GetXIDPayload[0] |= (byte)((iByte_Bit2_3 & 0x03) << 2);
            return true;
        }

        public bool add_B0_b1_APP(uint iByte_Bit1)
        {
            GetXIDPayload[0] |= (byte)((iByte_Bit1 & 0x01) << 1);
            return true;
        }

        public bool add_B0_b0_UID(uint iByte_Bit0)
        {
            GetXIDPayload[0] |= (byte)(iByte_Bit0 & 0x01);
            return true;
        }

        /// <summary>
        /// Writes a 24-bit value most significant byte first across bytes 1–3, overwriting them.
        /// </summary>
        public bool add_B1_3_Reserved(uint iByte_1_3)
        {
            GetXIDPayload[1] = (byte)((iByte_1_3 >> 16) & 0xFF);
            GetXIDPayload[2] = (byte)((iByte_1_3 >> 8) & 0xFF);
            GetXIDPayload[3] = (byte)(iByte_1_3 & 0xFF);
            return true;
        }

        public bool add_B4_b7_Reserved(uint ibyte_b7)
        {
            GetXIDPayload[4] |= (byte)((ibyte_b7 & 0x01) << 7);
            return true;
        }

        /// <summary>
        /// Splits a 20-bit identifier: bits 19–13 go into byte 4 bits 6–0, bits 12–5 into byte 5,
        /// and bits 4–0 into byte 6 bits 7–3. For example, 0xABCDE gives byte 4 |= 0x55, byte 5 =
        /// 0xE6 and byte 6 |= 0xF0.
        /// </summary>
        public bool add_B4_5_6_Device_Identifier(uint ibyte_b4_b5_b6_deviceidentifier)
        {
            GetXIDPayload[4] |= (byte)((ibyte_b4_b5_b6_deviceidentifier >> 13) & 0x7F);
            GetXIDPayload[5] = (byte)((ibyte_b4_b5_b6_deviceidentifier >> 5) & 0xFF);
            GetXIDPayload[6] |= (byte)(((ibyte_b4_b5_b6_deviceidentifier & 0x1F) << 3));
            return true;
        }

        /// <summary>
        /// Bits 18–16 are ORed into byte 6 bits 2–0, below the identifier's low bits, and bytes 7–8
        /// are overwritten with bits 15–0.
        /// </summary>
        public bool add_B6_8_Mfg_Rsvd(uint iBit_Mfg_Rsvd)
        {
            GetXIDPayload[6] |= (byte)((iBit_Mfg_Rsvd >> 16) & 0x07);
            GetXIDPayload[7] = (byte)((iBit_Mfg_Rsvd >> 8) & 0xFF);
            GetXIDPayload[8] = (byte)(iBit_Mfg_Rsvd & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            GetXIDPayload = new byte[9];
        }
    }
}
