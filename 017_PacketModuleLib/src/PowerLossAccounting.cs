/*
 * Builds a six-byte payload. Byte 0 takes a 3-bit selector in bits 7..5 and a 5-bit value ORed
 * into bits 4..0. Two 16-bit values are then stored big-endian in bytes 1..2 and 3..4.
 */
namespace PacketModuleLib
{
    public class PowerLossAccounting
    {
        byte[] m_PlaxPacketObj;

        public byte[] GetPlaxPayload
        {
            get
            {
                return m_PlaxPacketObj;
            }
        }
        public PowerLossAccounting()
        {         
            m_PlaxPacketObj = new byte[6];          
        }

        public bool Add_B0_7_5_PLA_Selector(uint iByte0_7_5_Selector)
        {
            // Assigns byte 0 and clears earlier bits, so it must precede Add_B0_4_0_PLA_Reserved;
            // selector 2 with reserved 0 gives 0x40.
            m_PlaxPacketObj[0] = (byte)((iByte0_7_5_Selector & 7) << 5);   
            return true;
        }

        public bool Add_B0_4_0_PLA_Reserved(uint iByte0_4_0_Reserved)
        {          
            m_PlaxPacketObj[0] = (byte)(m_PlaxPacketObj[0] | (iByte0_4_0_Reserved & 0x1f));
            return true;
        }

        public bool Add_B1_2_PLA_ReceivedPower(uint iByte1_2_ReceivedPower)
        {
            m_PlaxPacketObj[1] =(byte)( (iByte1_2_ReceivedPower >> 8) & 0xFF);
            m_PlaxPacketObj[2] = (byte)((iByte1_2_ReceivedPower) & 0xFF);
            return true;
        }

        public bool Add_B2_3_PLA_Prect(uint iByte3_4_Prect)
        {
            // Writes bytes 3 and 4; no setter here touches byte 5, so it stays zero.
            m_PlaxPacketObj[3] = (byte)((iByte3_4_Prect >> 8)& 0xFF);
            m_PlaxPacketObj[4] = (byte)((iByte3_4_Prect) & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_PlaxPacketObj = new byte[6];
        }
    }
}
