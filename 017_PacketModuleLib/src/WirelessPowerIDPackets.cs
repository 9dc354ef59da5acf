/*
 * Packs a five-byte payload: a 24-bit value into bytes 0-2 and a 16-bit value into bytes 3-4, each
 * most significant byte first. The two setters touch separate bytes, so they can be called in
 * either order. ClearPayloadData resets the payload by swapping in a fresh zeroed array.
 */
namespace PacketModuleLib  
{
    public class WirelessPowerIDPackets
    {
        private byte[] m_WirelessPoweIDrPacketObj;
        public byte[] GetWPIDPayload
        {
            get
            {
                return m_WirelessPoweIDrPacketObj;
            }
        }
        public WirelessPowerIDPackets()
        {
            m_WirelessPoweIDrPacketObj = new byte[5];
        }

        /// <summary>
        /// Bits above 23 are dropped, so 0x12345678 writes 0x34, 0x56 and 0x78.
        /// </summary>
        public bool Add_B0_B2_WPID(uint iByte_0_2)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            uiTempVar = (iByte_0_2 >> 16) & 0xFF;
            m_WirelessPoweIDrPacketObj[0] = (byte)uiTempVar;
            uiTempVar = (iByte_0_2 >> 8) & 0xFF;
            m_WirelessPoweIDrPacketObj[1] = (byte)uiTempVar;
            uiTempVar = (iByte_0_2 >> 0) & 0xFF;
            m_WirelessPoweIDrPacketObj[2] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        /// <summary>
        /// Only the low 16 bits are kept, high byte first: 0xABCD puts 0xAB at index 3 and 0xCD at
        /// index 4.
        /// </summary>
        public bool Add_B3_B4_CRC(uint iByte_3_4)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            uiTempVar = (iByte_3_4 >> 8) & 0xFF;
            m_WirelessPoweIDrPacketObj[3] = (byte)uiTempVar;
            uiTempVar = (iByte_3_4 >> 0) & 0xFF;
            m_WirelessPoweIDrPacketObj[4] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        /// <summary>
        /// Allocates a new array instead of zeroing in place, so an array obtained earlier from
        /// GetWPIDPayload keeps its old bytes.
        /// </summary>
        public void ClearPayloadData()
        {
            m_WirelessPoweIDrPacketObj = new byte[5];
        }
    }
}
