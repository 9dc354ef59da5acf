using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// This class provides the construction of 5 byte data payload of Configuration message for V1.3 software.
    /// 
    /// Use verified member functions to encode each data onto respective parameters.
    /// Member functions shall be encoded/called as required by user application.
    /// 
    /// Ref (V1.3 - Document: User manual) - Layout - RPxxx - Note 1-4.
    /// </summary>
    public class ConfigurationPacketV1_3
    {
        /// <summary>
        /// Same five-byte shape as ConfigurationPacket, but byte 2 and byte 4 split into different
        /// fields, and every setter here ORs, including the byte 0 one.
        /// </summary>
        private byte[] m_ConfigurationPacketObj;

        public byte[] GetConfigurationPacketPayload { get { return m_ConfigurationPacketObj; } }
        public ConfigurationPacketV1_3()
        {
            // B0...B4.
            m_ConfigurationPacketObj = new byte[5];
        }
        /// <summary>
        /// Unlike ConfigurationPacket.Add_B0_MaximumPower, this ORs, so the bits in 6..7 survive
        /// and the two byte 0 setters can run in either order.
        /// </summary>
        public bool Add_B0_Reference(uint iBit_0_5_ReferencePowerValue)
        {
            // 6 bits - 0,1,2,3,4 and 5.
            m_ConfigurationPacketObj[0] = (byte)(m_ConfigurationPacketObj[0] | ((iBit_0_5_ReferencePowerValue) & 0x3F));

            return true;
        }

        /// <summary>
        /// The value is a 2-bit power class placed in bits 6 and 7: 1 gives 0x40.
        /// </summary>
        public bool Add_B0_00(uint iBit_6_7_PowerClass)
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

        /// <summary>
        /// Full overwrite of byte 1; the low 8 bits of the argument.
        /// </summary>
        public bool Add_B1_Reserved(uint iByte1_Reserved)
        {
            byte index_1 = 0;

            // Byte [1]
            index_1 = (byte)(iByte1_Reserved); // LSB
            m_ConfigurationPacketObj[1] = index_1;

            return true;
        }

        /// <summary>
        /// Byte 2 layout here: count in bits 0..2, zero in bit 3, OB in bit 4, reserved in bit 5,
        /// AI in bit 6, zero in bit 7.
        /// </summary>
        public bool Add_B2_Count(uint iBit_0_2_Count)
        {          
            iBit_0_2_Count = iBit_0_2_Count & 0x07;  // 3 LSB

            // Adding Count.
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

        public bool Add_B2_OB(uint iBit_OB)
        {            
            iBit_OB = iBit_OB & 0x01; // 1 LSB. 
            iBit_OB = iBit_OB << 4;

            // Adding OB.
            uint _header = m_ConfigurationPacketObj[2];
            _header = _header | iBit_OB;

            // Added to packet payload.
            m_ConfigurationPacketObj[2] = (byte)_header;
            return true;
        }

        /// <summary>
        /// Only a single bit (bit 5), unlike the three-bit reserved field in ConfigurationPacket.
        /// </summary>
        public bool Add_B2_Reserved(uint iBit_Reserved)
        {
            // 5 bit.
            iBit_Reserved = iBit_Reserved & 0x01;  // 1 LSB
            iBit_Reserved = iBit_Reserved << 5;

            // Adding Reserved.
            uint _header = m_ConfigurationPacketObj[2];
            _header = _header | iBit_Reserved;

            // Added to packet payload.
            m_ConfigurationPacketObj[2] = (byte)_header;
            return true;
        }

        public bool Add_B2_AI(uint iBit_Ai)
        {
            iBit_Ai = iBit_Ai & 0x01;  // 1 LSB
            iBit_Ai = iBit_Ai << 6;

            // Adding AI.
            uint _header = m_ConfigurationPacketObj[2];
            _header = _header | iBit_Ai;

            // Added to packet payload.
            m_ConfigurationPacketObj[2] = (byte)_header;
            return true;
        }

        /// <summary>
        /// Bit 7 of byte 2; the bit-3 zero field is set separately by Add_B2_Zero.
        /// </summary>
        public bool Add_B2_Zero_bit7(uint iBit_Zero)
        {
            iBit_Zero = iBit_Zero & 0x01;  // 1 LSB
            iBit_Zero = iBit_Zero << 7; // Last bit. 

            // Adding Zero.
            uint _header = m_ConfigurationPacketObj[2];
            _header = _header | iBit_Zero;

            // Added to packet payload.
            m_ConfigurationPacketObj[2] = (byte)_header;
            return true;
        }

        /// <summary>
        /// The value is divided by 4 and then masked to 3 bits: 8 gives 2, and 3 gives 0.
        /// </summary>
        public bool Add_B3_WindowOffset(uint iBit_0_2_WindowOffset)
        {   
            // For 5W - it is implicit. 0,1,2
            iBit_0_2_WindowOffset = iBit_0_2_WindowOffset / 4;
            iBit_0_2_WindowOffset = iBit_0_2_WindowOffset & 0x07;  // 3 LSB

            // Adding Window offset.
            uint _header = m_ConfigurationPacketObj[3];
            _header = _header | iBit_0_2_WindowOffset;

            // Added to packet payload.
            m_ConfigurationPacketObj[3] = (byte)_header;
            return true;
        }

        /// <summary>
        /// Divide by 4, keep 5 bits, shift to 3..7: 20 gives 5, stored as 0x28.
        /// </summary>
        public bool Add_B3_WindowSize(uint iBit_3_7_WindowSize)
        {   
            // For 5W - it is implicit. 3,4,5,6,7
            iBit_3_7_WindowSize = iBit_3_7_WindowSize / 4;
            iBit_3_7_WindowSize = iBit_3_7_WindowSize & 0x1F;  // 5 LSB
            iBit_3_7_WindowSize = iBit_3_7_WindowSize << 3;

            // Adding Window size.
            uint _header = m_ConfigurationPacketObj[3];
            _header = _header | iBit_3_7_WindowSize;

            // Added to packet payload.
            m_ConfigurationPacketObj[3] = (byte)_header;
            return true;
        }

        /// <summary>
        /// Byte 4 layout here: dup in bit 0, buffer size in bits 1..3, depth in bits 4..5, pol in
        /// bit 6, neg in bit 7.
        /// </summary>
        public bool Add_B4_Dup(uint iBit_0_Dup)
        {
            // 0 bit.
            iBit_0_Dup = iBit_0_Dup & 0x1; // 1 LSB.

            // Adding Dup.
            uint _header = m_ConfigurationPacketObj[4];
            _header = _header | iBit_0_Dup;

            // Added to packet payload.
            m_ConfigurationPacketObj[4] = (byte)_header;
            return true;
        }

        /// <summary>
        /// Buffer size 5 becomes 0x0A; values above 7 wrap.
        /// </summary>
        public bool Add_B4_BufferSize(uint iBit_1_3_Buffersize)
        {
            // 1, 2 and 3 bit.            
            iBit_1_3_Buffersize = iBit_1_3_Buffersize & 0x07;  // 3 LSB
            iBit_1_3_Buffersize = iBit_1_3_Buffersize << 1;

            // Adding Buffer size.
            uint _header = m_ConfigurationPacketObj[4];
            _header = _header | iBit_1_3_Buffersize;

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
