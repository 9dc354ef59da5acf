/*
 * Builds a four-byte payload for header 0x4F. Byte 0 holds five reserved bits over a three-bit
 * request, byte 1 a reserved nibble over a stream number, and bytes 2-3 a 16-bit parameter, high
 * byte first. The byte 0 and byte 1 setters OR in, so they need a clear before reuse.
 */
namespace PacketModuleLib.MPP_TPT.MPP
{
    public class SimultaneousAuxilaryDataControl_PTX
    {
        private byte[] m_SADCPacketObj;
        public byte Header;

        public byte[] GetSADCPacketPayload
        {
            get { return m_SADCPacketObj; }
        }

        public SimultaneousAuxilaryDataControl_PTX()
        {
            Header = 0x4F;
            m_SADCPacketObj = new byte[4];
        }

        public bool Add_B0_SADC_Reserved(uint iByte0_7_3_Reserved)
        {
            // Five bits shifted to bits 3-7; 0x1F gives 0xF8.
            m_SADCPacketObj[0] = (byte)(m_SADCPacketObj[0] | ((iByte0_7_3_Reserved & 0x1F) << 3));
            return true;
        }

        public bool Add_B0_2_0_SADC_Request(uint iByte1_2_0_Request)
        {
            // Request in bits 0-2; 5 with reserved 0 leaves 0x05.
            m_SADCPacketObj[0] = (byte)(m_SADCPacketObj[0] | ((byte)(iByte1_2_0_Request & 0x07)));
            return true;
        }

        public bool Add_B1_7_4_SADC_Reserved(uint iByte1_Reserved)
        {
            // Reserved nibble shifted to bits 4-7.
            m_SADCPacketObj[1] = (byte)(m_SADCPacketObj[1] | ((iByte1_Reserved & 0x0F) << 4));
            return true;
        }

        public bool Add_B1_3_0_SADC_StreamNumber(uint iByte1_StreamNumber)
        {
            // Stream number in bits 0-3; 0x12 keeps 0x2.
            m_SADCPacketObj[1] = (byte)(m_SADCPacketObj[1] | ((byte)(iByte1_StreamNumber & 0x0F)));
            return true;
        }

        public bool Add_B2_B3_SADC_Parameter(uint iByte2_Parameter)
        {
            // The byte cast alone limits this to bits 8-15: 0x12345 stores 0x23 here and 0x45 in
            // byte 3.
            m_SADCPacketObj[2] = (byte)(iByte2_Parameter >> 8);
            m_SADCPacketObj[3] = (byte)(iByte2_Parameter & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_SADCPacketObj = new byte[4];
        }
    }
}
