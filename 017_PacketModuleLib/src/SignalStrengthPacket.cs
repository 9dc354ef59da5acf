/*
 * Wraps a single byte of signal strength that the setter overwrites and that ClearPayloadData
 * zeroes by replacing the array.
 */
using System;
using static System.Math;

namespace PacketModuleLib
{
    public class SignalStrengthPacket
    {
        private byte[] m_SignalStrengthPacketObj;

        public byte[] GetSignalStrengthPacketPayload { get { return m_SignalStrengthPacketObj; } }
        public SignalStrengthPacket()
        {
            // B0...B0.
            m_SignalStrengthPacketObj = new byte[1];
        }

        /// <summary>
        /// Inputs above 255 wrap, so 256 is stored as 0.
        /// </summary>
        public bool Add_B0_SigalStrengthValue(uint iByte_0_SSV)
        {
            m_SignalStrengthPacketObj[0] = (byte)iByte_0_SSV;
            return true;
        }

        public void ClearPayloadData()
        {
            m_SignalStrengthPacketObj = new byte[1];
        }
    }
}
