/*
 * Holds a two-byte payload for header 0x2F, filled from one integer split high byte first.
 */
namespace PacketModuleLib.MPP_TPT.MPP
{
    public class EnabledDataStream_TPT
    {
        private byte[] m_EDSPacketObj;
        public byte Header;

        public byte[] GetEnabledDataStreamsPayload
        {
            get { return m_EDSPacketObj; }
        }

        public EnabledDataStream_TPT()
        {
            Header = 0x2F;
            m_EDSPacketObj = new byte[2];
        }

        public bool Add_B0_B1_EnableDataStreams(uint iBit_EDS)
        {
            // Bits 8-15 go to byte 0 and bits above 15 are dropped: 0x10105 stores 0x01, 0x05.
            m_EDSPacketObj[0] = (byte)((iBit_EDS >> 8) & 0xFF);
            m_EDSPacketObj[1] = (byte)(iBit_EDS & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            // A new array replaces the old one, so references taken earlier keep stale data.
            m_EDSPacketObj = new byte[2];
        }
    }
}
