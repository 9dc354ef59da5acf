/*
 * Stores one byte of hold-off time in a single-byte payload. The setter overwrites it, and
 * ClearPayloadData swaps in a zeroed array.
 */
using System;
using static System.Math;

namespace PacketModuleLib
{
    public class PowerControlHoldOffPacket
    {
        private byte[] m_PowerControlHoldOffPacketObj;

        public byte[] GetPowerControlHoldOffPacketPayload { get { return m_PowerControlHoldOffPacketObj; } }
        public PowerControlHoldOffPacket()
        {
            // B0...B0.
            m_PowerControlHoldOffPacketObj = new byte[1];
        }

        /// <summary>
        /// The uint is cut to its low eight bits, so 300 is stored as 44 (300 - 256).
        /// </summary>
        public bool Add_B0_PowerControlHoldOffTime(uint iByte0_PowerControlHoldOffTime)
        {
            byte index_0 = 0;                    
            
            // Adding 8bit Powercontrol time to Payload.            
            index_0 = (byte)(iByte0_PowerControlHoldOffTime); // LSB
            m_PowerControlHoldOffPacketObj[0] = index_0;

            return true;
        }

        public void ClearPayloadData()
        {
            m_PowerControlHoldOffPacketObj = new byte[1];
        }
    }
}
