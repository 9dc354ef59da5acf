/*
 * Builds a one-byte payload. The reserved setter overwrites the byte with a 5-bit value in bits
 * 7..3, and the reason setter ORs a 3-bit value into bits 2..0, so the reserved setter must run
 * first.
 */
namespace PacketModuleLib
{
    public class Cloak
    {
        byte[] m_EndOfPowerPacketObj;

        public byte[] GetEndOfpowerPayload
        {
            get
            {
                return m_EndOfPowerPacketObj;
            }
        }
        public Cloak()
        {          
            m_EndOfPowerPacketObj = new byte[1];            
        }

        public bool Add_B0_Cloak_Reserved(uint iBit_7_3_Reserved)
        {
            m_EndOfPowerPacketObj[0] = (byte)(((iBit_7_3_Reserved) & 0x1f) << 3);
            return true;
        }

        public bool Add_B0_Cloak_Reason(uint iBit_2_0_Reason)
        {
            iBit_2_0_Reason = iBit_2_0_Reason & 0x7;
            // Example: reserved 0 then reason 5 gives 0x05.
            m_EndOfPowerPacketObj[0] = (byte)(m_EndOfPowerPacketObj[0] | iBit_2_0_Reason);
            return true;
        }
        public void ClearPayloadData()
        {
            m_EndOfPowerPacketObj = new byte[1];
        }
    }
}
