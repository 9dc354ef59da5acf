/*
 * Fills a 9-byte payload with big-endian fields. In byte 7, the low half holds the top nibble of
 * one 12-bit value and the high half holds a reserved nibble.
 */
using System;

namespace PacketModuleLib.MPP_TPR
{
    public class PLA_2
    {
        private Byte[] m_PLAPacketObj;
        public Byte[] GetPLAPacketPayload
        {
            get
            {
                return m_PLAPacketObj;
            }
        }
       
        public PLA_2()
        {
            m_PLAPacketObj = new Byte[9];
        }

        public bool add_B0_Reserved(UInt32 i_Byte0_Reserved)
        {
            m_PLAPacketObj[0] = (Byte)(i_Byte0_Reserved & 0xFF);
            return true;
        }

        /// <summary>
        /// Only the low 16 bits are stored, high byte first, and the PRECT and VRECT methods below
        /// work the same way.
        /// </summary>
        public bool add_B1_B2_ReceivedPower(UInt32 i_Byte1_B2_ReceivedPower)
        {
            m_PLAPacketObj[1] = (Byte)((i_Byte1_B2_ReceivedPower >> 8) & 0xFF);
            m_PLAPacketObj[2] = (Byte)(i_Byte1_B2_ReceivedPower & 0xFF);
            return true;
        }

        public bool add_B3_B4_PRECT(UInt32 i_Byte3_B4_PRECT)
        {
            m_PLAPacketObj[3] = (Byte)((i_Byte3_B4_PRECT >> 8) & 0xFF);
            m_PLAPacketObj[4] = (Byte)(i_Byte3_B4_PRECT & 0xFF);
            return true;
        }

        public bool add_B5_B6_VRECT(UInt32 i_Byte5_B6_VRECT)
        {
            m_PLAPacketObj[5] = (Byte)((i_Byte5_B6_VRECT >> 8) & 0xFF);
            m_PLAPacketObj[6] = (Byte)(i_Byte5_B6_VRECT & 0xFF);
            return true;
        }

        /// <summary>
        /// Bits 11-8 are ORed into the low nibble of byte 7 and bits 7-0 go to byte 8. For example,
        /// 0xABC gives 0x0A in byte 7 and 0xBC in byte 8, and bits above bit 11 are dropped.
        /// </summary>
        public bool add_B7_B8_IRECT(UInt32 i_Byte7_B8_IRECT)
        {
            Byte lByteObj_3 = (Byte)((i_Byte7_B8_IRECT >> 8) & 0xF);
            Byte lByteObj_2 = (Byte)((i_Byte7_B8_IRECT & 0xFF));
            m_PLAPacketObj[7] = (byte)(m_PLAPacketObj[7] | lByteObj_3);
            m_PLAPacketObj[8] = lByteObj_2;
            return true;
        }

        /// <summary>
        /// ORs the value, masked to four bits, into the high nibble of byte 7, so this call may
        /// come before or after add_B7_B8_IRECT.
        /// </summary>
        public bool add_B7_Reserved(UInt32 i_Byte7_bit4_7_Reserved)
        {
            UInt32 lByteObj = i_Byte7_bit4_7_Reserved & 0xF;
            UInt32 lByteObj_2 = m_PLAPacketObj[7];
            lByteObj_2 = (lByteObj << 4 | lByteObj_2);
            m_PLAPacketObj[7] = (byte)(lByteObj_2);
            return true;
        }

        public void ClearpayloadData()
        {
            m_PLAPacketObj = new Byte[9];
        }

    }
}
