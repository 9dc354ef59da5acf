/*
 * Keeps a one-byte payload whose only setter assigns the whole byte. ClearPayloadData resets it by
 * allocating a new zeroed array.
 */
using System;
using static System.Math;

namespace PacketModuleLib
{   
    public class RenegotiatePacket
    {
        private byte[] m_RenegotiatePacketObj;

        public byte[] GetRenegotiatePacketPayload { get { return m_RenegotiatePacketObj; } }

        // Constructor. Function to seed the required object with given values.
        public RenegotiatePacket()
        {
            // B1.
            m_RenegotiatePacketObj = new byte[1];
        }
        /// <summary>
        /// The cast drops all but the low eight bits, so 0x105 becomes 0x05.
        /// </summary>
        public bool Add_B0_Reserved(uint iByte_0_Reserved)
        {
            m_RenegotiatePacketObj[0] = (byte)iByte_0_Reserved;
            return true;
        }

        public void ClearPayloadData()
        {
            m_RenegotiatePacketObj = new byte[1];
        }
    }
}
