/*
 * Builds a three-byte payload. Byte 0 is assigned whole. Byte 1 takes a high nibble (assigned) and
 * a stream number in the low nibble (ORed). Byte 2 takes a value shifted into bits 7..2 (assigned)
 * and a type ORed in below it.
 */
namespace PacketModuleLib
{
    public class SimultaneousDataStreamResponse
    {
        byte[] m_SDSRPacketObj;

        public byte[] GetSDSRPacketPayload
        {
            get
            {
                return m_SDSRPacketObj;
            }
        }
        public SimultaneousDataStreamResponse()
        {            
            m_SDSRPacketObj = new byte[3];   
        }

        public bool Add_B0_SDSR_Reserved(uint iByte0_Reserved)
        {           
                m_SDSRPacketObj[0] = (byte)(iByte0_Reserved);
           
            return true;
        }

        public bool Add_B1_7_4_SDSR_Reserved(uint iByte1_7_4_Reserved)
        {
              m_SDSRPacketObj[1] = (byte)(((iByte1_7_4_Reserved) & 0x0F) << 4);         
            return true;
        }

        public bool Add_B1_3_0_SDSR_StreamNumber(uint iByte1_3_0_StreamNumber)
        {
           m_SDSRPacketObj[1] = (byte)(m_SDSRPacketObj[1] | (byte)((iByte1_3_0_StreamNumber) & 0x0F));
            return true;
        }

        public bool Add_B2_SDSR_Reserved(uint iByte2_7_2_Reserved)
        {
            // The value is not masked; the byte cast drops bits shifted past bit 7, so 0x3F gives
            // 0xFC.
            m_SDSRPacketObj[2] = (byte)(iByte2_7_2_Reserved << 2);        
           
            return true;
        }
        public bool Add_B2_SDSR_Type(uint iByte2_Type)
        {
            // The whole low byte is ORed with no mask, so type values above 3 also set bits in
            // 7..2.
            m_SDSRPacketObj[2] = (byte)(m_SDSRPacketObj[2] | (byte)iByte2_Type); 
            return true;
        }
        public void ClearPayloadData()
        {
            m_SDSRPacketObj = new byte[3];
        }

    }
}
