/*
 * Packs a 64-bit identifier into an eight-byte array, most significant byte first, so the payload
 * reads in big-endian order. Each call to Add_ExtenderDeviceIdentifier overwrites all eight bytes,
 * and ClearPayloadData replaces the array with a zeroed one.
 */
using System;
using static System.Math;

namespace PacketModuleLib
{
    public class ExtendedIdentificationPacket
    {
        private byte[] m_ExtendedIdentificationPacketObj;

        public byte[] GetExtendedIdentificationPacketPayload { get { return m_ExtendedIdentificationPacketObj; } }
        public ExtendedIdentificationPacket()
        {
            // Byte-B0 length. (Byte: 1 to 8), (Bit: 8 to 64)
            m_ExtendedIdentificationPacketObj = new byte[8];
        }

        /// <summary>
        /// Each byte is cut out with a shift and an 0xFF mask, then stored at the reversed index:
        /// 0x0102030405060708 yields 01 02 03 04 05 06 07 08 from index 0 to 7. A negative value
        /// gives its two's-complement bytes, because the mask removes the sign bits that the shift
        /// copies in.
        /// </summary>
        public bool Add_ExtenderDeviceIdentifier(long iByte_0_7_ExtendedDeviceIdentifier, bool is_1_3_Enabled)
        {
            // Reverse order count to avoid byte swap.
            long byte0 = iByte_0_7_ExtendedDeviceIdentifier & 0xFF;              // 7-0 → byte[7]
            long byte1 = (iByte_0_7_ExtendedDeviceIdentifier >> 8) & 0xFF;  // 15-8 → byte[6]
            long byte2 = (iByte_0_7_ExtendedDeviceIdentifier >> 16) & 0xFF;  // 23-16 → byte[5]
            long byte3 = (iByte_0_7_ExtendedDeviceIdentifier >> 24) & 0xFF;  // 31-24 → byte[4]
            long byte4 = (iByte_0_7_ExtendedDeviceIdentifier >> 32) & 0xFF;  // 39-32 → byte[3]
            long byte5 = (iByte_0_7_ExtendedDeviceIdentifier >> 40) & 0xFF;  // 47-40 → byte[2]
            long byte6 = (iByte_0_7_ExtendedDeviceIdentifier >> 48) & 0xFF;  // 55-48 → byte[1]
            long byte7 = (iByte_0_7_ExtendedDeviceIdentifier >> 56) & 0xFF;  // 63-56 → byte[0]

            m_ExtendedIdentificationPacketObj[0] = (byte)byte7;
            m_ExtendedIdentificationPacketObj[1] = (byte)byte6;
            m_ExtendedIdentificationPacketObj[2] = (byte)byte5;
            m_ExtendedIdentificationPacketObj[3] = (byte)byte4;
            m_ExtendedIdentificationPacketObj[4] = (byte)byte3;
            m_ExtendedIdentificationPacketObj[5] = (byte)byte2;
            m_ExtendedIdentificationPacketObj[6] = (byte)byte1;
            m_ExtendedIdentificationPacketObj[7] = (byte)byte0;
            return true; 
        }

        public void ClearPayloadData()
        {
            m_ExtendedIdentificationPacketObj = new byte[8];
        }
    }
}
