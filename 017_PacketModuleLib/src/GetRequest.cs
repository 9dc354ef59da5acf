/*
 * Builds a two-byte payload. Byte 0 is assigned whole, and byte 1 is composed by ORing a 3-bit
 * value into bits 7..5 and a 5-bit value into bits 4..0.
 */
namespace PacketModuleLib
{
    public class GetRequest
    {
        byte[] m_GetRequestPacketObj;

        public byte[] GetRequestPayload
        {
            get
            {
                return m_GetRequestPacketObj;
            }
        }
        public GetRequest()
        {            
            m_GetRequestPacketObj = new byte[2];           
        }

        public bool Add_B0_GetRequest_Reserved(uint iBit_7_0_Reserved)
        {
            m_GetRequestPacketObj[0] = (byte)(iBit_7_0_Reserved);
            return true;
        }

        public bool Add_B1_GetRequest_Reserved(uint iBit_7_5_Reserved)
        {
             iBit_7_5_Reserved = (iBit_7_5_Reserved & 0x07) << 5;
             // Both byte 1 setters only OR, so byte 1 must start at zero (a new object or
             // ClearPayloadData) to hold just the latest fields; 1 and 0x12 give 0x32.
             m_GetRequestPacketObj[1] =(byte)( m_GetRequestPacketObj[1] |(byte)iBit_7_5_Reserved);
            return true;
        }

        public bool Add_B1_GetRequest_Parameter(uint iBit_4_0_Parameter)
        {
            iBit_4_0_Parameter = iBit_4_0_Parameter & 0x1f;
            m_GetRequestPacketObj[1] = (byte)(m_GetRequestPacketObj[1] | iBit_4_0_Parameter);
            return true;
        }
        public void ClearPayloadData()
        {
            m_GetRequestPacketObj = new byte[2];
        }
    }
}
