/*
 * Builds a one-byte payload, with header 0x00, whose single byte is reserved and set whole by
 * `Add_B0_Reserved`.
 */
using AppFrameWork;

namespace PacketModuleLib.MPP_TPT.EPP
{
    public class DataNotAvailable
    {
        private byte[] m_NullPacketObj;
        public byte Header;

        public byte[] GetNullPayload => m_NullPacketObj;

        public DataNotAvailable()
        {
            Header = 0x00;
            m_NullPacketObj = new byte[1];
        }

        /// <summary>
        /// Overwrites the byte with the low 8 bits of the value.
        /// </summary>
        public bool Add_B0_Reserved(uint reservedByte)
        {
            m_NullPacketObj[0] = (byte)(reservedByte & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_NullPacketObj = new byte[1];
        }
    }
}
