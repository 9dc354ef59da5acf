/*
 * Assembles a seven-byte identification payload. Byte 0 holds two version nibbles, and bytes 1 and
 * 2 hold a 16-bit code, high byte first. Bytes 3 to 6 hold a 31-bit identifier, high byte first,
 * with bit 7 of byte 3 kept for a separate flag. Methods that share a byte OR their bits in, so
 * they work in any order but cannot clear a bit; ClearPayloadData starts over with a zeroed array.
 */
using System;
using static System.Math;

namespace PacketModuleLib
{
    public class IdentificationPacket
    {        
        private byte[] m_IdentificationPacketObj;

        public byte[] GetIdentificationPayload { get { return m_IdentificationPacketObj; } }
        public IdentificationPacket()
        {   
            // B0...B6.
            m_IdentificationPacketObj = new byte[7];
        }        
        public bool Add_B0_MinorVersion_ID(uint iBit_0_3_MinorVersion)
        {
            // 0,1,2,3 bit.
            iBit_0_3_MinorVersion = iBit_0_3_MinorVersion & 0x0F; // 4 LSB
            
            // Adding MId.
            uint _header = m_IdentificationPacketObj[0];
            _header = _header | iBit_0_3_MinorVersion;

            // Added to packet payload.
            m_IdentificationPacketObj[0] = (byte)_header;
            return true;
        }
        
        /// <summary>
        /// The major version goes to the high nibble, so major 2 with minor 5 gives byte 0 = 0x25.
        /// </summary>
        public bool Add_B0_MajorVersion_ID(uint iBit_4_7_MajorVersion)
        {   
            // 4,5,6_7 bit.
            iBit_4_7_MajorVersion = iBit_4_7_MajorVersion & 0x0F;  // 4 LSB, MSB clear.
            iBit_4_7_MajorVersion = iBit_4_7_MajorVersion << 4;
            
            // Adding MId.
            uint _header = m_IdentificationPacketObj[0];
            _header = _header | iBit_4_7_MajorVersion;

            // Added to packet payload.
            m_IdentificationPacketObj[0] = (byte)_header;
            return true;
        }
        
        /// <summary>
        /// A big-endian split that assigns bytes 1 and 2 outright: 0x1234 stores 0x12, then 0x34.
        /// Bits above 15 are dropped.
        /// </summary>
        public bool Add_B1_B2_ManufactureCode_ID(uint iByte_1_2_ManufactureCode)
        {
                uint byte1 = (iByte_1_2_ManufactureCode >> 8) & 0xFF;
                uint byte0 = (iByte_1_2_ManufactureCode) & 0xFF;
                
                m_IdentificationPacketObj[1] = (byte)(byte1);
                m_IdentificationPacketObj[2] = (byte)(byte0);  

            return true;
        }

        /// <summary>
        /// Only bit 0 of the input survives the shift and the 0x80 mask, so 1 and 3 both set the
        /// flag and 2 does not.
        /// </summary>
        public bool Add_B3_Bit7_Ext_ID(uint iByte_3_Ext)
        {
            // Ext flag -> bit 7 of B3.
            uint _byte = (iByte_3_Ext << 7) & 0x80;

            // Added to packet payload.
            m_IdentificationPacketObj[3] = (byte)(m_IdentificationPacketObj[3] | _byte);

            return true;
        }

        public bool Add_B3_to_B6_BasicDeviceIdentifier_ID(uint iByte_3_6_BasicDeviceIdentifier)
        {
                // The top byte is masked to 7 bits and ORed in, so it cannot disturb the Ext flag.
                // For example, 0x81020304 puts 0x01 into byte 3 and 0x02, 0x03, 0x04 into bytes 4
                // to 6.
                uint byte3 = (iByte_3_6_BasicDeviceIdentifier >> 24) & 0x7F;
                uint byte2 = (iByte_3_6_BasicDeviceIdentifier >> 16) & 0xFF;
                uint byte1 = (iByte_3_6_BasicDeviceIdentifier >> 8) & 0xFF;
                uint byte0 = (iByte_3_6_BasicDeviceIdentifier) & 0xFF;

            m_IdentificationPacketObj[3] = (byte)(m_IdentificationPacketObj[3] | byte3);
            m_IdentificationPacketObj[4] = (byte)(byte2);
            m_IdentificationPacketObj[5] = (byte)(byte1);
            m_IdentificationPacketObj[6] = (byte)(byte0);
            
            return true;
        }

        /// <summary>
        /// Use to clear existing Packet data
        /// </summary>
        /// <returns>returns void</returns>
        public void ClearPayloadData()
        {
            // B0...B6.
            m_IdentificationPacketObj = new byte[7];
        }
    }
}
