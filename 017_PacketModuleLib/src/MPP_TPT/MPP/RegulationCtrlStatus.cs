/*
 * Builds a one-byte payload for header 0x1E with a selector nibble over a status nibble. Both are
 * ORed in, so reuse needs ClearPayloadData.
 */
namespace PacketModuleLib.MPP_TPT.MPP
{
    public class RegulationCtrlStatus
    {
        private byte[] m_RCSPacketObj;
        public byte Header;

        public byte[] GetRCSPayload
        {
            get { return m_RCSPacketObj; }
        }

        public RegulationCtrlStatus()
        {
            Header = 0x1E;
            m_RCSPacketObj = new byte[1];
        }

        public bool Add_B0_7_4_Selector(uint i_Bytes1_7_4_Selector)
        {
            // Selector goes to bits 4-7; selector 2 with status 5 gives 0x25.
            m_RCSPacketObj[0] = (byte)(m_RCSPacketObj[0] | ((i_Bytes1_7_4_Selector & 0x0F) << 4));
            return true;
        }

        public bool Add_B0_3_0_Status(uint i_Bytes1_3_0_status)
        {
            // Status fills bits 0-3; values above 15 keep only the low nibble.
            m_RCSPacketObj[0] = (byte)(m_RCSPacketObj[0] | (i_Bytes1_3_0_status & 0x0F));
            return true;
        }

        public void ClearPayloadData()
        {
            // Replaces the array rather than zeroing it in place.
            m_RCSPacketObj = new byte[1];
        }
    }
}
