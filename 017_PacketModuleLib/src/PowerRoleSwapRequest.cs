/*
 * Builds a one-byte payload from a 4-bit selector in the high nibble and a 4-bit parameter in the
 * low nibble. Both are ORed in, so the byte must be cleared before the object is reused.
 */
namespace PacketModuleLib
{
    public class PowerRoleSwapRequest
    {
        byte[] m_SwrPacketObj;

       public byte[] GetSwrPayload
        {
            get
            {
                return m_SwrPacketObj;
            }
        }
        public PowerRoleSwapRequest()
        {          
            m_SwrPacketObj = new byte[1];           
        }

        public bool Add_B0_SWR_Selector(uint iBit_7_4_Selector)
        {
            iBit_7_4_Selector = (iBit_7_4_Selector & 0x0F) << 4;
             ushort usTemp = m_SwrPacketObj[0];
            // Example: selector 3 and parameter 1 give 0x31, in either order.
            m_SwrPacketObj[0] = (byte)(usTemp | iBit_7_4_Selector);           
            return true;
        }

        public bool Add_B0_SWR_Parameter(uint iBit_3_0_Parameter)
        {
            iBit_3_0_Parameter = iBit_3_0_Parameter & 0x0F;
            m_SwrPacketObj[0] = (byte)(m_SwrPacketObj[0] | iBit_3_0_Parameter);          
            return true;
        }
        public void ClearPayloadData()
        {
            m_SwrPacketObj = new byte[1];
        }
    }
}
