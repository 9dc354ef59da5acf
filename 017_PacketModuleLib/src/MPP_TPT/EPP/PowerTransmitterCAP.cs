/*
 * Builds a 3-byte capability payload with header 0x31. Bytes 0 and 1 each hold a 6-bit power value
 * under two reserved bits. Byte 2 packs six single-purpose fields. Every setter ORs into the
 * public array, so call order is free but values accumulate until `ClearPayloadData`.
 */
using AppFrameWork;

namespace PacketModuleLib.MPP_TPT.EPP
{
    public class PowerTransmitterCAP
    {
        public byte Header;
        public byte[] m_PowerTransmitterCAPObj = new byte[3];

        public PowerTransmitterCAP()
        {
            Header = 0x31;
            m_PowerTransmitterCAPObj = new byte[3];
        }

        /// <summary>
        /// Keeps bits 5–0. For example, 0x45 stores 0x05 and drops bit 6.
        /// </summary>
        public bool Add_B0_b0_5_NegotiableLoadPower(uint iByte0_Bit5_0)
        {
            m_PowerTransmitterCAPObj[0] |= (byte)(iByte0_Bit5_0 & 0x3F);
            return true;
        }

        /// <summary>
        /// Places two reserved bits in bits 7–6, above the 6-bit negotiable value.
        /// </summary>
        public bool Add_B0_b7_6_Reserved(uint iByte0_Bit7_6)
        {
            m_PowerTransmitterCAPObj[0] |= (byte)((iByte0_Bit7_6 & 0x03) << 6);
            return true;
        }

        /// <summary>
        /// Byte 1 mirrors byte 0: bits 5–0 hold the value and bits 7–6 are reserved.
        /// </summary>
        public bool Add_B1_b0_5_PotentialLoadPower(uint iByte1_Bit5_0)
        {
            m_PowerTransmitterCAPObj[1] |= (byte)(iByte1_Bit5_0 & 0x3F);
            return true;
        }

        public bool Add_B1_b7_6_Reserved(uint iByte1_Bit7_6)
        {
            m_PowerTransmitterCAPObj[1] |= (byte)((iByte1_Bit7_6 & 0x03) << 6);
            return true;
        }

        /// <summary>
        /// NRS occupies bit 0 of byte 2.
        /// </summary>
        public bool Add_B2_0_NRS(uint iByte2_Bit_0)
        {
            m_PowerTransmitterCAPObj[2] |= (byte)(iByte2_Bit_0 & 0x01);
            return true;
        }

        /// <summary>
        /// WPID occupies bit 1 of byte 2.
        /// </summary>
        public bool Add_B2_1_WPID(uint iByte2_Bit_1)
        {
            m_PowerTransmitterCAPObj[2] |= (byte)((iByte2_Bit_1 & 0x01) << 1);
            return true;
        }

        /// <summary>
        /// Masks to 3 bits and shifts by 2, so bits 4–2 are filled. For example, buffer size 5
        /// becomes 0x14.
        /// </summary>
        public bool Add_B2_2_3_BufferSize(uint iByte2_Bit_2_4)
        {
            m_PowerTransmitterCAPObj[2] |= (byte)((iByte2_Bit_2_4 & 0x07) << 2);
            return true;
        }

        /// <summary>
        /// OB occupies bit 5, directly above the buffer-size field.
        /// </summary>
        public bool Add_B2_5_OB(uint iByte2_Bit_5)
        {
            m_PowerTransmitterCAPObj[2] |= (byte)((iByte2_Bit_5 & 0x01) << 5);
            return true;
        }

        /// <summary>
        /// AR occupies bit 6.
        /// </summary>
        public bool Add_B2_6_AR(uint iByte2_Bit_6)
        {
            m_PowerTransmitterCAPObj[2] |= (byte)((iByte2_Bit_6 & 0x01) << 6);
            return true;
        }

        /// <summary>
        /// Dup occupies bit 7, the top bit of byte 2.
        /// </summary>
        public bool Add_B2_7_Dup(uint iByte2_Bit_7)
        {
            m_PowerTransmitterCAPObj[2] |= (byte)((iByte2_Bit_7 & 0x01) << 7);
            return true;
        }

        public void ClearPayloadData()
        {
            m_PowerTransmitterCAPObj = new byte[3];
        }
    }
}
