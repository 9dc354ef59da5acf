using System;

namespace PacketModuleLib.MPP_TPT
{
    /// <summary>
    /// Section 6.3.4.3.3 EnabledDataStream_TPT packet
    /// The EnabledDataStreams packet is an MPP packet its purpose in AddendumC is to specify the enabled concurrent data streams. 
    /// The format of this packet is the same as in HPP Section 6.3.4.4, see Table 6.3.4-4.
    /// </summary>
    public class EnabledDataStream_TPT
    {
        /// <summary>
        /// Prepared Packet
        /// </summary>
        private byte[] m_EDSPacketObj;

        /// <summary>
        /// ECapHeader
        /// </summary>
        public byte Header;

        /// <summary>
        /// Two-byte payload, zero-filled at the start.
        /// </summary>
        public EnabledDataStream_TPT()
        {
            Header = 0x2F;
            this.m_EDSPacketObj = new byte[2];
        }

        /// <summary>
        /// Get Prepared Payload
        /// </summary>
        public byte[] GetEnabledDataStreamsPayload
        {
            // Exposes the live array. ClearPayloadData replaces it, so fetch it again after
            // clearing.
            get { return m_EDSPacketObj; }
        }

        /// <summary>
        /// Byte 0 – 1: Enabled data streams
        /// </summary>
        /// <param name="iBit_EDS">
        /// 0 = Associated Extension Only (default)
        /// 1 = Enhanced Keypad
        /// 2 = Flash Ram Loader
        /// 3 = Power loss Accounting 3
        /// 4 = Area Detect
        /// 5 – 15: Reserved
        /// </param>
        /// <returns></returns>
        public bool Add_B0_B1_EnableDataStreams(uint iBit_EDS)
        {
            // The 16-bit value is written big-endian across both bytes, so 0x0004 gives byte 0 =
            // 0x00 and byte 1 = 0x04. Higher bits are dropped.
            this.m_EDSPacketObj[0] = (byte)((iBit_EDS >> 8) & 0xFF);
            // Both bytes are assigned, so each call replaces the previous value completely.
            this.m_EDSPacketObj[1] = (byte)((iBit_EDS >> 0) & 0xFF);
            return true;
        }

        /// <summary>
        /// To Clear Payload Data
        /// </summary>
        public void ClearPayloadData()
        {
            this.m_EDSPacketObj = new byte[2];
        }
    }
}
