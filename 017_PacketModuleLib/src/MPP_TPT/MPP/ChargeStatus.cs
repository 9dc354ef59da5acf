/*
 * Holds the one-byte payload for header 0x1F; Add_B0_ChargeStatusValue stores the low eight bits
 * of its argument, and the getter returns the current array.
 */
namespace PacketModuleLib.MPP_TPT.MPP
{
    public class ChargeStatus
    {
        private byte[] m_CHSPacketObj;
        public byte Header;

        public byte[] GetCHSPayload
        {
            get { return m_CHSPacketObj; }
        }

        public ChargeStatus()
        {
            Header = 0x1F;
            m_CHSPacketObj = new byte[1];
        }

        public bool Add_B0_ChargeStatusValue(uint iBit_EDS)
        {
            // Assigns rather than ORs, so each call replaces the previous value; 0x1A5 stores
            // 0xA5.
            m_CHSPacketObj[0] = (byte)(iBit_EDS & 0xFF);
            return true;
        }

        /// <summary>
        /// Replaces the array, so an array fetched earlier through the getter keeps its old
        /// contents.
        /// </summary>
        public void ClearPayloadData()
        {
            m_CHSPacketObj = new byte[1];
        }
    }
}
