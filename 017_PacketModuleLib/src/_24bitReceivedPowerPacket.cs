using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// This class provides the construction of 3 byte data payload of 24bitReceivedPowerPacket message.
    /// 
    /// Use verified member functions to encode each data onto respective parameters.
    /// Member functions shall be encoded/called as required by user application.
    /// 
    /// </summary>
    public class _24bitReceivedPowerPacket
    {
        /// <summary>
        /// Every Add_ method ORs bits into the current bytes, so values only accumulate; call
        /// ClearPayloadData before re-encoding a field with a new value.
        /// </summary>
        private byte[] m_24BitReceivedPowerPacketObj;

        /// <summary>
        /// Returns the live array, not a copy; the caller's changes show up in later reads and
        /// later Add_ calls modify what the caller already holds.
        /// </summary>
        public byte[] GetReceivedPowerPayload { get { return m_24BitReceivedPowerPacketObj; } }
        public _24bitReceivedPowerPacket()
        {
            // B1...B3.
            m_24BitReceivedPowerPacketObj = new byte[3];
        }

        public bool Add_B0_Mode(uint iBit_0_2_Mode)
        {
            // 0,1,2 bit.
            iBit_0_2_Mode = iBit_0_2_Mode & (0x07);  // 3 LSB

            // Taking PN Count 3(a) from V1.3.0.
            // If mode is not known (Bits 0...2 of header field are set to 100b through 111b)
            // The packet recipient shall accept this packet as a valid message, and
            // use the remaining four bits are ignored.
            // If this message is not understood by the recipiend, the message shall be silently ignored.

            // Adding Mode.
            uint _header = m_24BitReceivedPowerPacketObj[0];
            // OR keeps bits 3..7 set by Add_B0_Reserved, so the two methods can run in either
            // order.
            _header = _header | iBit_0_2_Mode;

            // Added to packet payload.
            m_24BitReceivedPowerPacketObj[0] = (byte)_header;
            return true;
        }
        public bool Add_B0_Reserved(uint iBit_3_7_Reserved)
        {
            // 3,4,5,6_7 bit.
            iBit_3_7_Reserved = iBit_3_7_Reserved & 0x1F;  // 5 LSB
            // Only the low 5 bits are kept, so 0x1F becomes 0xF8 after the shift and 0x20 becomes
            // 0.
            iBit_3_7_Reserved = iBit_3_7_Reserved << 3;

            // Adding Reserved.
            uint _header = m_24BitReceivedPowerPacketObj[0];
            _header = _header | iBit_3_7_Reserved;

            // Added to packet payload.
            m_24BitReceivedPowerPacketObj[0] = (byte)_header;
            return true;
        }

        /// <summary>
        /// Big-endian: 0x1234 gives byte 1 = 0x12 and byte 2 = 0x34. Bits above 15 are dropped, and
        /// both bytes are overwritten rather than ORed.
        /// </summary>
        public bool Add_B1_B2_EstimatedReceivedPowerValue(uint iByte_1_2_ReceivedPowerValue)
        {            
            uint byte1 = (iByte_1_2_ReceivedPowerValue >> 8) & 0xFF;
            uint byte0 = (iByte_1_2_ReceivedPowerValue) & 0xFF;

            m_24BitReceivedPowerPacketObj[1] = (byte)(byte1);
            m_24BitReceivedPowerPacketObj[2] = (byte)(byte0);            
            
            return true;
        }

        /// <summary>
        /// Use to clear existing Packet data
        /// </summary>
        /// <returns>returns void</returns>
        public void ClearPayloadData()
        {
            // B1...B3.
            m_24BitReceivedPowerPacketObj = new byte[3];
        }
    }
}
