/*
 * Builds a four-byte payload. Byte 0 has a 5-bit field in bits 7..3 and a 3-bit request in bits
 * 2..0, byte 1 has two nibbles, and bytes 2..3 hold a 16-bit parameter, big-endian. In bytes 0 and
 * 1 the high-bit setter assigns and the low-bit setter ORs, so the high-bit setter runs first.
 */
namespace PacketModuleLib
{
    public class SimultaneousAuxilaryDataControl
    {
        byte[] m_SADCPacketObj;

        public byte[] GetSADCPacketPayload
        {
            get
            {
                return m_SADCPacketObj;
            }
        }
        public SimultaneousAuxilaryDataControl()
        {
           m_SADCPacketObj = new byte[4];            
        }

        public bool Add_B0_SADC_Reserved(uint iByte0_7_4_Reserved)
        {
           m_SADCPacketObj[0] = (byte)(((iByte0_7_4_Reserved) & 0x1F) << 3);
            return true;
        }

        public bool Add_B0_2_0_SADC_Request(uint iByte1_2_0_Request)
        {
            m_SADCPacketObj[0] = (byte)(m_SADCPacketObj[0] | (byte)((iByte1_2_0_Request) & 0x07));
            return true;
        }

        public bool Add_B1_7_4_SADC_Reserved(uint iByte1_Reserved)
        {
           m_SADCPacketObj[1] = (byte)(((iByte1_Reserved) & 0x0F) << 4);          
            return true;
        }

        public bool Add_B1_3_0_SADC_StreamNumber(uint iByte1_StreamNumber)
        {
           m_SADCPacketObj[1] =(byte)(m_SADCPacketObj[1] | (byte)((iByte1_StreamNumber) & 0x0F)); 
            return true;
        }

        public bool Add_B2_B3_SADC_Parameter(uint iByte2_Parameter)
        {
           // The byte casts keep only bits 15..8 and 7..0, so 0x12345 stores 0x23, 0x45.
           m_SADCPacketObj[2] = (byte)(iByte2_Parameter >> 8);
           m_SADCPacketObj[3] = (byte)(iByte2_Parameter);
            return true;
        }
        public void ClearPayloadData()
        {           
            m_SADCPacketObj = new byte[4];
        }
    }
}
