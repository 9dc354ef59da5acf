/*
 * Holds a two-byte payload set from a single value, high byte first: 0x1234 becomes 0x12, 0x34,
 * and bits above 16 are dropped.
 */
namespace PacketModuleLib
{
    public class EnabledDataStreams
    {
        byte[] m_EDSPacketObj;

        public byte[] GetEnabledDataStreamsPayload
        {
            get
            {
                return m_EDSPacketObj;
            }
        }

        public EnabledDataStreams()
        {       
            m_EDSPacketObj = new byte[2];           
        }

        public bool Add_B0_B1_EnableDataStreams(uint iBit_EDS)
        {
            m_EDSPacketObj[0] = (byte)((iBit_EDS >> 8) & 0xFF);
            m_EDSPacketObj[1] = (byte)(iBit_EDS & 0xFF);
          
            return true;
        }

        /// <summary>
        /// This swaps in a new zeroed array, so any array the getter handed out earlier keeps its
        /// old bytes.
        /// </summary>
        public void ClearPayloadData()
        { 
            m_EDSPacketObj = new byte[2];
        }
    }
}
