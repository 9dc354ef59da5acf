using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// This class provides the construction of 1 byte data payload of ControlErrorPacket message.
    /// 
    /// Use verified member functions to encode each data onto respective parameters.
    /// Member functions shall be encoded/called as required by user application.
    /// 
    /// </summary>
    public class ControlErrorPacket
    {
        /// <summary>
        /// Single-byte payload holding a signed value.
        /// </summary>
        private byte[] m_ControlErrorPacketObj;

        public byte[] GetControlErrorPacketPayload { get { return m_ControlErrorPacketObj; } }
        public ControlErrorPacket()
        {
            // B0...B0.
            m_ControlErrorPacketObj = new byte[1];
        }

        /// <summary>
        /// Casting an int to byte keeps the low 8 bits, so -1 becomes 0xFF (two's complement) and
        /// 200 becomes 0xC8; values outside -128..255 wrap.
        /// </summary>
        public bool Add_B0_ControlErrorValue(int iByte0_ControlErrorValue)
        {
            m_ControlErrorPacketObj[0] = (byte)iByte0_ControlErrorValue;
            return true;
        }

        public void ClearPayloadData()
        {
            // B0...B0.
            m_ControlErrorPacketObj = new byte[1];
        }
    }
}
