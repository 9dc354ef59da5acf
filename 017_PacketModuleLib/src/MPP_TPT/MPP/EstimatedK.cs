/*
 * Builds a three-byte payload for header 0x3F: a selector byte, a reserved nibble, and a 12-bit
 * value spread over bytes 1 and 2. Byte 1 is shared by two OR-based setters, so clear the object
 * between uses.
 */
namespace PacketModuleLib.MPP_TPT.MPP
{
    public class EstimatedK
    {
        private byte[] m_KESTPacketObj;
        public byte Header;

        public byte[] GetKestPayload
        {
            get { return m_KESTPacketObj; }
        }

        public EstimatedK()
        {
            Header = 0x3F;
            m_KESTPacketObj = new byte[3];
        }

        public bool Add_B0_Selector(uint i_Bytes0_Selector)
        {
            // Assigns, so this byte does not need clearing first.
            m_KESTPacketObj[0] = (byte)(i_Bytes0_Selector & 0xFF);
            return true;
        }

        public bool Add_B1_Rsvd(uint i_Bytes1_Rsvd)
        {
            // The reserved value lands in bits 4-7 of byte 1, clear of the value's high nibble.
            m_KESTPacketObj[1] = (byte)(m_KESTPacketObj[1] | ((i_Bytes1_Rsvd & 0x0F) << 4));
            return true;
        }

        public bool AddEstimatedKValue(uint i_Bytes1_5_0_Kest)
        {
            // Takes bits 8-11 into the low nibble of byte 1 and bits 0-7 into byte 2. 0xABC gives
            // byte 1 |= 0x0A and byte 2 = 0xBC. Bits above 11 are dropped.
            m_KESTPacketObj[1] = (byte)(m_KESTPacketObj[1] | ((i_Bytes1_5_0_Kest >> 8) & 0x0F));
            m_KESTPacketObj[2] = (byte)(i_Bytes1_5_0_Kest & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_KESTPacketObj = new byte[3];
        }
    }
}
