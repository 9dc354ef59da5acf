/*
 * Fills a 10-byte payload with big-endian fields. Byte 7 is shared between a reserved field and
 * the top of a 19-bit value, so the two methods that touch it OR into it rather than overwrite it.
 */
using System;

namespace PacketModuleLib.MPP_TPR
{
    public class PLAP_2
    {
        private Byte[] m_PLAPPacketObj;

        public Byte[] GetPLAPPacketPayload
        {
            get
            {
                return m_PLAPPacketObj;
            }

        }

        public PLAP_2()
        {
            m_PLAPPacketObj = new Byte[10];
        }

        public bool add_B0_Reserved(UInt32 i_Byte0_Reserved)
        {
            m_PLAPPacketObj[0] = (Byte)(i_Byte0_Reserved & 0xFF);
            return true;
        }

        /// <summary>
        /// Only the low 16 bits of the argument are stored, high byte first.
        /// </summary>
        public bool add_B1_B2_gb_Coil_TX_PLA2(UInt32 i_Byte1_B2_gb_coil_RX_PLA2)
        {
            m_PLAPPacketObj[1] = (Byte)((i_Byte1_B2_gb_coil_RX_PLA2 >> 8) & 0xFF);
            m_PLAPPacketObj[2] = (Byte)(i_Byte1_B2_gb_coil_RX_PLA2 & 0xFF);
            return true;
        }

        public bool add_B3_B4_AlphaFM_ITX_PLA2(int i_Byte3_B4_AlphaFM_ITX_PLA2)
        {
            m_PLAPPacketObj[3] = (byte)((i_Byte3_B4_AlphaFM_ITX_PLA2 >> 8) & 0xFF);
            m_PLAPPacketObj[4] = (byte)(i_Byte3_B4_AlphaFM_ITX_PLA2 & 0xFF);
            return true;
        }

        public bool add_B5_B6_AlphaFM_IRECT_PLA2(int i_Byte5_B6_AlphaFM_IRECT_PLA2)
        {
            m_PLAPPacketObj[5] = (byte)((i_Byte5_B6_AlphaFM_IRECT_PLA2 >> 8) & 0xFF);
            m_PLAPPacketObj[6] = (byte)(i_Byte5_B6_AlphaFM_IRECT_PLA2 & 0xFF);
            return true;
        }

        /// <summary>
        /// Splits a 19-bit value: bits 18-16 go into the low three bits of byte 7, bits 15-8 into
        /// byte 8 and bits 7-0 into byte 9. Example: 0x12345 ORs 0x01 into byte 7 and writes 0x23
        /// and 0x45.
        /// </summary>
        public bool add_B7_AlphaFM_VRECT_PLA2(int iB7_Bit_0_2_AlphaFM_VRECT_PLA2)
        {
            Byte lByteObj_3 = (Byte)((iB7_Bit_0_2_AlphaFM_VRECT_PLA2 >> 16) & 0x7);
            Byte lByteObj_1 = (Byte)((iB7_Bit_0_2_AlphaFM_VRECT_PLA2 >> 8) & 0xFF);
            Byte lByteObj_2 = (Byte)((iB7_Bit_0_2_AlphaFM_VRECT_PLA2 & 0xFF));
            m_PLAPPacketObj[7] = (byte)(m_PLAPPacketObj[7] | lByteObj_3);
            m_PLAPPacketObj[8] = lByteObj_1;
            m_PLAPPacketObj[9] = lByteObj_2;
            return true;
        }

        /// <summary>
        /// The value is masked to five bits and shifted into bits 7-3 of byte 7, which leaves the
        /// low three bits from add_B7_AlphaFM_VRECT_PLA2 intact. For example, 0x1F becomes 0xF8.
        /// </summary>
        public bool add_B7_Reserved(UInt32 i_B7_Bit_3_7_Reserved)
        {
            UInt32 lByteObj = i_B7_Bit_3_7_Reserved & 0x1F;
            UInt32 lByteObjectFinal = m_PLAPPacketObj[7];
            lByteObjectFinal = (lByteObj << 3 | lByteObjectFinal);
            m_PLAPPacketObj[7] = (byte)(lByteObjectFinal);
            return true;
        }

        public void ClearpayloadData()
        {
            m_PLAPPacketObj = new Byte[10];
        }

    }
    
}
