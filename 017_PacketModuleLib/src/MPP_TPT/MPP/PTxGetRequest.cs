/*
 * Builds a two-byte payload for header 0x2E: a full reserved byte, then byte 1 split into three
 * reserved bits and a five-bit parameter. The two byte-1 setters OR into shared bits, so clear the
 * object before refilling it.
 */
namespace PacketModuleLib.MPP_TPT.MPP
{
    public class PTxGetRequest
    {
        private byte[] m_PTxGETRequestPacketObj;
        public byte Header;

        public byte[] GetPTxGetRequestPayload
        {
            get { return m_PTxGETRequestPacketObj; }
        }

        public PTxGetRequest()
        {
            Header = 0x2E;
            m_PTxGETRequestPacketObj = new byte[2];
        }

        public bool AddReservedB0(uint reservedByte)
        {
            // Assigns byte 0 directly, so no clear is needed for it.
            m_PTxGETRequestPacketObj[0] = (byte)(reservedByte & 0xFF);
            return true;
        }

        public bool AddReservedB1(uint reservedByte)
        {
            // Keeps three bits and moves them to bits 5-7; input 7 contributes 0xE0.
            m_PTxGETRequestPacketObj[1] = (byte)(m_PTxGETRequestPacketObj[1] | (((reservedByte & 0x07) << 5) & 0xFF));
            return true;
        }

        public bool AddParameterValue(uint paramVal)
        {
            // Five-bit parameter in bits 0-4: 0x25 keeps 0x05. Combined with reserved 7 this gives
            // 0xE5.
            m_PTxGETRequestPacketObj[1] = (byte)(m_PTxGETRequestPacketObj[1] | (paramVal & 0x1F));
            return true;
        }

        public void ClearPayloadData()
        {
            m_PTxGETRequestPacketObj = new byte[2];
        }
    }
}
