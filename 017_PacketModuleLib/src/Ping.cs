/*
 * Holds a three-byte payload in which each setter assigns one whole byte, keeping only the low
 * eight bits of its argument (0x1234 stores 0x34). The setters can run in any order, and a repeat
 * call overwrites the earlier value.
 */
namespace PacketModuleLib
{
    public class Ping
    {
        byte[] m_PingPacketObj;

        public byte[] GetPingPayload
        {
            get
            {
                return m_PingPacketObj;
            }
        }
        public Ping()
        {               
            m_PingPacketObj = new byte[3];            
        }

        public bool Add_B0_Ping_Selector(uint iBit_7_0_Selector)
        {
                m_PingPacketObj[0] = (byte)(iBit_7_0_Selector);          
            return true;
        }
        public bool Add_B1_Ping_Counter(uint iBit_7_0_Counter)
        {
            m_PingPacketObj[1] = (byte)(iBit_7_0_Counter);            
            return true;
        }
        public bool Add_B2_Ping_Data(uint iBit_7_0_Data)
        {
                m_PingPacketObj[2] = (byte)(iBit_7_0_Data);           
            return true;
        }

        public void ClearPayloadData()
        {
            // New zeroed array; arrays returned earlier by the getter are left untouched.
            m_PingPacketObj = new byte[3];
        }
    }
}
