using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// This class provides the construction of 2 byte data payload of AuxiliaryDataControl message.
    /// 
    /// Use verified member functions to encode each data onto respective parameters.
    /// Member functions shall be encoded/called as required by user application.
    /// 
    /// </summary>
    public class AuxiliaryDataControl
    {
        /// <summary>
        /// Byte 0 holds the request in bits 3..7 and parameter bits 10..8 in bits 0..2; byte 1
        /// holds parameter bits 7..0.
        /// </summary>
        private byte[] m_AuxiliaryDataControlPacketObj;

        public byte[] GetAuxiliaryDataControlPayload { get { return m_AuxiliaryDataControlPacketObj; } }

        public AuxiliaryDataControl()
        {
            // B1...B2.
            m_AuxiliaryDataControlPacketObj = new byte[2];
        }
        public bool Add_B0_Request(uint iBit_Req)
        {         
            // 3,4,5,6_7 bit.
            iBit_Req = iBit_Req & 0x1F;  // 5 LSB
            // Bits 3..7 only, so this never collides with the three parameter bits that
            // Add_B0_B1_Parameter ORs into byte 0.
            iBit_Req = iBit_Req << 3;

            // Adding Request type.
            uint _header = m_AuxiliaryDataControlPacketObj[0];
            _header = _header | iBit_Req;

            // Added to packet payload.
            m_AuxiliaryDataControlPacketObj[0] = (byte)_header;
            return true;
        }

        /// <summary>
        /// An 11-bit parameter: 0x5AB gives byte 1 = 0xAB and byte 0 bits 0..2 = 5. Byte 1 is
        /// overwritten, but byte 0 is ORed, so repeating the call accumulates bits in byte 0.
        /// </summary>
        public bool Add_B0_B1_Parameter(uint iBit_Param)
        {   
            // Bit Shuffling
            // B_L -> B_L&0FF (7..0) -> B1
            // B_H -> B_H&007 (10..8) -> B0
            byte byte0 = (byte)(iBit_Param & 0xFF);
            m_AuxiliaryDataControlPacketObj[1] = byte0;

            byte byte1 = (byte)((iBit_Param >> 8) & 0x7);            
            m_AuxiliaryDataControlPacketObj[0] = (byte)(m_AuxiliaryDataControlPacketObj[0] | byte1);
            return true;
        }

        // PAYLOAD LENGHT OF 2 BYTES.
        /// <summary>
        /// Use to clear existing Packet data
        /// </summary>
        /// <returns>returns void</returns>
        public void ClearPayloadData()
        {
            // B1...B2.
            m_AuxiliaryDataControlPacketObj = new byte[2];
        }

    }
}
