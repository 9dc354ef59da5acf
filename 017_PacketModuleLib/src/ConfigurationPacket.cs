/*
 * Builds a five-byte payload in which each Add method masks one field, shifts it to its bit
 * position and ORs it into its byte, so fields sharing a byte can be set in any order, with one
 * exception in byte 0. The bytes live in one array that the getter hands out by reference. Because
 * fields are only ORed in, a set bit stays set until ClearPayloadData swaps in a fresh zeroed
 * array. Every Add method returns true whatever its input.
 */
using System;
using static System.Math;

namespace PacketModuleLib
{
    public class ConfigurationPacket
    {
        /// <summary>
        /// Five bytes, index 0 to 4. They start at zero, and ClearPayloadData replaces the array
        /// rather than zeroing it in place.
        /// </summary>
        private byte[] m_ConfigurationPacketObj;

        /// <summary>
        /// Returns the live array, so later Add calls show up in a reference already taken. A
        /// reference taken before ClearPayloadData keeps the old bytes.
        /// </summary>
        public byte[] GetConfigurationPacketPayload { get { return m_ConfigurationPacketObj; } }
        public ConfigurationPacket()
        {
            // B0...B4.
            m_ConfigurationPacketObj = new byte[5];
        }
        /// <summary>
        /// Assigns byte 0 outright instead of ORing, so bits 6 and 7 set earlier by
        /// Add_B0_PowerClass are wiped; call this one first. Only the low six bits are kept: 70
        /// (0x46) becomes 6.
        /// </summary>
        public bool Add_B0_MaximumPower(uint iBit_0_5_MaximumPowerValue)
        {
            // 6 bits -> 0 - 63 is uint to decimal.
            m_ConfigurationPacketObj[0] = (byte)(iBit_0_5_MaximumPowerValue & 0x3F);

            return true;
        }

        /// <summary>
        /// Keeps two bits and shifts them by 6, so class 2 becomes 0x80, ORed over the power value
        /// already in byte 0.
        /// </summary>
        public bool Add_B0_PowerClass(uint iBit_6_7_PowerClass)
        {
            // 6,7 bit.           
            iBit_6_7_PowerClass = iBit_6_7_PowerClass & 0x03;  // 2 LSB
            iBit_6_7_PowerClass = iBit_6_7_PowerClass << 6; // Last two bits. 

            // Adding power class.
            uint _header = m_ConfigurationPacketObj[0];
            _header = _header | iBit_6_7_PowerClass;

            // Added to packet payload.
            m_ConfigurationPacketObj[0] = (byte)_header;
            return true;
        }

        public bool Add_B1_Reserved(uint iByte1_Reserved)
        {
            byte index_1 = 0;
            
            index_1 = (byte)(iByte1_Reserved); // LSB
            m_ConfigurationPacketObj[1] = index_1;

            return true;
        }

        /// <summary>
        /// Count sits in bits 0 to 2 of byte 2, which it shares with the Zero, Reserved and Prop
        /// fields below. An input of 9 is masked to 1.
        /// </summary>
        public bool Add_B2_Count(uint iBit_0_2_Count)
        {         
            iBit_0_2_Count = iBit_0_2_Count & 0x07;  // 3 LSB

            // Adding count.
            uint _header = m_ConfigurationPacketObj[2];
            _header = _header | iBit_0_2_Count;

            // Added to packet payload.
            m_ConfigurationPacketObj[2] = (byte)_header;
            return true;
        }

        public bool Add_B2_Zero(uint iBit_3_Zero)
        {
            iBit_3_Zero = iBit_3_Zero & 0x01; // 1 LSB. 
            iBit_3_Zero = iBit_3_Zero << 3;

            // Adding Zero.
            uint _header = m_ConfigurationPacketObj[2];
            _header = _header | iBit_3_Zero;

            // Added to packet payload.
            m_ConfigurationPacketObj[2] = (byte)_header;
            return true;
        }

        public bool Add_B2_Reserved(uint iBit_4_6_Reserved)
        {
            // 4,5,6 bit.
            iBit_4_6_Reserved = iBit_4_6_Reserved & 0x07;  // 3 LSB
            iBit_4_6_Reserved = iBit_4_6_Reserved << 4;

            // Adding reserved.
            uint _header = m_ConfigurationPacketObj[2];
            _header = _header | iBit_4_6_Reserved;

            // Added to packet payload.
            m_ConfigurationPacketObj[2] = (byte)_header;
            return true;
        }

        public bool Add_B2_Prop(uint iBit_7_Prop)
        {
            iBit_7_Prop = iBit_7_Prop & 0x01;  // 1 LSB. 
            iBit_7_Prop = iBit_7_Prop << 7; // Last bit. 

            // Adding Prop.
            uint _header = m_ConfigurationPacketObj[2];
            _header = _header | iBit_7_Prop;

            // Added to packet payload.
            m_ConfigurationPacketObj[2] = (byte)_header;
            return true;
        }

        /// <summary>
        /// The input is divided by 4 before masking, and the division truncates: 10 gives 2.
        /// Anything from 32 up wraps, since 32 / 4 = 8 masks to 0.
        /// </summary>
        public bool Add_B3_WindowOffset(uint iBit_0_2_WindowOffset)
        {   
            // For 5W - it is implicit. 0,1,2
            iBit_0_2_WindowOffset = iBit_0_2_WindowOffset / 4;
            iBit_0_2_WindowOffset = iBit_0_2_WindowOffset & 0x07;  // 3 LSB

            uint _header = m_ConfigurationPacketObj[3];
            _header = _header | iBit_0_2_WindowOffset;

            // Added to packet payload.
            m_ConfigurationPacketObj[3] = (byte)_header;
            return true;
        }

        /// <summary>
        /// Uses the same divide-by-4 as the offset, then keeps five bits and shifts them by 3: 20
        /// gives 5, stored as 0x28. Offset and size do not overlap, so offset 8 with size 20 makes
        /// byte 3 = 0x2A.
        /// </summary>
        public bool Add_B3_WindowSize(uint iBit_3_7_WindowSize)
        {  
            // For 5W - it is implicit. 3,4,5,6,7
            iBit_3_7_WindowSize = iBit_3_7_WindowSize / 4;
            iBit_3_7_WindowSize = iBit_3_7_WindowSize & 0x1F;  // 5 LSB
            iBit_3_7_WindowSize = iBit_3_7_WindowSize << 3;

            uint _header = m_ConfigurationPacketObj[3];
            _header = _header | iBit_3_7_WindowSize;

            // Added to packet payload.
            m_ConfigurationPacketObj[3] = (byte)_header;
            return true;
        }

        /// <summary>
        /// Byte 4 holds Reserved in bits 0 to 3, Depth in bits 4 and 5, Pol in bit 6 and Neg in bit
        /// 7. Each setter masks and shifts into its own slot, so they can be called in any order.
        /// </summary>
        public bool Add_B4_Reserved(uint iBit_0_3_Reserved)
        {
            // 0,1,2,3 bit.
            iBit_0_3_Reserved = iBit_0_3_Reserved & 0x0F; // 4 bits. 

            // Adding Reserved.
            uint _header = m_ConfigurationPacketObj[4];
            _header = _header | iBit_0_3_Reserved;

            // Added to packet payload.
            m_ConfigurationPacketObj[4] = (byte)_header;
            return true;
        }

        public bool Add_B4_Depth(uint iBit_4_5_Depth)
        {
            // 4,5 bit.
            iBit_4_5_Depth = iBit_4_5_Depth & 0x03;  // 2 LSB
            iBit_4_5_Depth = iBit_4_5_Depth << 4;

            // Adding Depth.
            uint _header = m_ConfigurationPacketObj[4];
            _header = _header | iBit_4_5_Depth;

            // Added to packet payload.
            m_ConfigurationPacketObj[4] = (byte)_header;
            return true;
        }

        public bool Add_B4_Pol(uint iBit_6_Pol)
        {
            // 6 bit.
            iBit_6_Pol = iBit_6_Pol & 0x01;  // 1 LSB
            iBit_6_Pol = iBit_6_Pol << 6;

            // Adding Pol.
            uint _header = m_ConfigurationPacketObj[4];
            _header = _header | iBit_6_Pol;

            // Added to packet payload.
            m_ConfigurationPacketObj[4] = (byte)_header;
            return true;
        }

        public bool Add_B4_Neg(uint iBit_7_Neg)
        {
            // 7 bit.
            iBit_7_Neg = iBit_7_Neg & 0x01;  // 1 LSB
            iBit_7_Neg = iBit_7_Neg << 7;

            // Adding Neg.
            uint _header = m_ConfigurationPacketObj[4];
            _header = _header | iBit_7_Neg;

            // Added to packet payload.
            m_ConfigurationPacketObj[4] = (byte)_header;
            return true;
        }

        // PAYLOAD LENGHT OF 5 BYTES.
        public void ClearPayloadData()
        {
            // B0...B4.
            m_ConfigurationPacketObj = new byte[5];
        }

    }
}
