/*
 * Holds a one-byte payload that Add_B0_RequestPowerTransmitterDataPacket overwrites and that
 * ClearPayloadData resets by allocating a new zeroed array.
 */
using System;
using static System.Math;

namespace PacketModuleLib
{
    public class GeneralRequestPacket
    {
        private byte[] m_GeneralRequestPacketObj;

        public byte[] GetGeneralRequestPacketPayload { get { return m_GeneralRequestPacketObj; } }
        public GeneralRequestPacket()
        {
            // B0...B0.
            m_GeneralRequestPacketObj = new byte[1];
        }

        /// <summary>
        /// The cast keeps only the low eight bits, so 0x1FF is stored as 0xFF. Repeated calls
        /// replace the byte rather than combining values.
        /// </summary>
        public bool Add_B0_RequestPowerTransmitterDataPacket(uint iByte_0_RPT)
        {
                // B_L -> B_L&0FF (7..0) -> B0
                byte byte0 = (byte)iByte_0_RPT;
                m_GeneralRequestPacketObj[0] = byte0;
                
                return true;            
        }

        public void ClearPayloadData()
        {
            // B0...B0.
            m_GeneralRequestPacketObj = new byte[1];
        }
    }
}
