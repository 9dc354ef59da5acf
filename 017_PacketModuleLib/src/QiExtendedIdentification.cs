/*
 * Packs an eight-byte payload. Bytes 0 and 4..7 are assigned whole. Byte 1 gets a flag in bit 7
 * and a 7-bit field below it. Bytes 2..3 hold a 4-bit field in the high nibble of byte 2, followed
 * by a 12-bit value. In each shared byte the assigning setter clears the byte, so it runs before
 * the setter that ORs.
 */
namespace PacketModuleLib
{
    public class QiExtendedIdentification
    {
        byte[] m_XIDPacketObj;

        public byte[] GetXIDPayload
        {
            get
            {
                return m_XIDPacketObj;
            }
        }
        public QiExtendedIdentification()
        {          
            m_XIDPacketObj = new byte[8];             
        }

        public bool Add_B0_XID_Selector(uint i_Byte0_Selector)
        {         
                m_XIDPacketObj[0] = (byte)i_Byte0_Selector;           
            return true;
        }
        public bool Add_B1_XID_Restricted(uint i_Byte1_7_7_Restricted)
        {           
                // Assigns byte 1, so Add_B1_XID_MfgReserved must follow for its bits to be kept.
                m_XIDPacketObj[1] = (byte)((i_Byte1_7_7_Restricted & 0x01) << 7);          
            return true;
        }
        public bool Add_B1_XID_MfgReserved(uint i_Byte1_2_Mfg_Reserved)
        {          
                m_XIDPacketObj[1] =(byte)( m_XIDPacketObj[1] | (i_Byte1_2_Mfg_Reserved & 0x7F));           
            return true;
        }
        public bool Add_B2_XID_MfgReserved(uint i_Byte2_Mfg_Reserved)
        {           
                m_XIDPacketObj[2] = (byte)((i_Byte2_Mfg_Reserved & 0x0F) << 4);          
            return true;
        }

        public bool Add_B2_3_0_XID_Vrect(uint i_Byte2_3_0_Vrect)
        {
            // Bits 11..8 of the value go into the low nibble of byte 2 and bits 7..0 into byte 3:
            // 0xABC gives byte 2 |= 0x0A and byte 3 = 0xBC.
            m_XIDPacketObj[2] = (byte)(m_XIDPacketObj[2] | ((i_Byte2_3_0_Vrect >> 8) & 0x0F));
            m_XIDPacketObj[3] = (byte)(i_Byte2_3_0_Vrect & 0xFF);
            return true;
        }

        public bool Add_B4_XID_Alpha0Rx(uint i_Byte4_Alpha0Rx)
        {
            m_XIDPacketObj[4] = (byte)(i_Byte4_Alpha0Rx & 0xFF);
            return true;
        }

        public bool Add_B5_XID_Alpha1Rx(uint i_Byte5_Alpha1Rx)
        {
            m_XIDPacketObj[5] = (byte)(i_Byte5_Alpha1Rx & 0xFF);
            return true;
        }

        public bool Add_B6_XID_AlphaKthRx(uint i_Byte6_AlphaKthRx)
        {
            m_XIDPacketObj[6] = (byte)(i_Byte6_AlphaKthRx & 0xFF);
            return true;
        }
        public bool Add_B7_XID_MfgReserved(uint i_Byte7_Reserved)
        {
                m_XIDPacketObj[7] = (byte)(i_Byte7_Reserved & 0xFF);      
            return true;
        }
        public void ClearPayloadData()
        {
            m_XIDPacketObj = new byte[8];
        }
    }
}
