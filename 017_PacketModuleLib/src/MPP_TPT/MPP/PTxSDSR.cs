/*
 * Builds a three-byte payload for header 0x3F. Byte 0 is a selector. Byte 1 holds a reserved
 * nibble over a stream number, and byte 2 holds six reserved bits over a two-bit type. Byte 1 and
 * byte 2 are each shared by two OR-based setters, so call ClearPayloadData before reuse.
 */
namespace PacketModuleLib.MPP_TPT.MPP
{
    public class PTxSDSR
    {
        private byte[] m_SDSRPacketObj;
        public byte Header;
        public byte[] GetSDSRPayload => m_SDSRPacketObj;

        public PTxSDSR()
        {
            Header = 0x3F;
            m_SDSRPacketObj = new byte[3];
        }

        public bool AddSelector(uint selectorVal)
        {
            // Assignment, so this byte is overwritten on every call.
            m_SDSRPacketObj[0] = (byte)(selectorVal & 0xFF);
            return true;
        }

        public bool AddB1Reserved(uint reservedVal)
        {
            // Reserved nibble shifted into bits 4-7; it never touches the stream number bits.
            m_SDSRPacketObj[1] = (byte)(m_SDSRPacketObj[1] | (((reservedVal & 0x0F) << 4) & 0xFF));
            return true;
        }

        public bool AddStreamNo(uint streamNoVal)
        {
            // Stream number in bits 0-3; 0x13 keeps 0x3.
            m_SDSRPacketObj[1] = (byte)(m_SDSRPacketObj[1] | (streamNoVal & 0x0F));
            return true;
        }

        public bool AddB2Reserved(uint reservedVal)
        {
            // Six bits moved to bits 2-7; input 0x3F gives 0xFC.
            m_SDSRPacketObj[2] = (byte)(m_SDSRPacketObj[2] | (((reservedVal & 0x3F) << 2) & 0xFF));
            return true;
        }

        public bool AddTypeValue(uint typeVal)
        {
            // Two-bit type in bits 0-1; with all reserved bits set, type 2 makes byte 2 0xFE.
            m_SDSRPacketObj[2] = (byte)(m_SDSRPacketObj[2] | (typeVal & 0x03));
            return true;
        }

        public void ClearPayloadData()
        {
            m_SDSRPacketObj = new byte[3];
        }
    }
}
