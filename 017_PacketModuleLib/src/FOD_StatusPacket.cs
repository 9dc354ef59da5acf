using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// This class provides the construction of 2 byte data payload of FOD_StatusPacket message.
    /// 
    /// Use verified member functions to encode each data onto respective parameters.
    /// Member functions shall be encoded/called as required by user application.
    /// Ref: PN Ext Arch - V13_Release_Candidate_1.0 pdf.
    /// 
    /// </summary>
    public class FOD_StatusPacket
    {
        /// <summary>
        /// Two bytes: byte 0 has type in bits 0..1 and reserved in bits 2..7; byte 1 holds the
        /// support data.
        /// </summary>
        private byte[] m_FOD_StatusPacketObj;

        public byte[] GetFOD_StatusPacketPayload { get { return m_FOD_StatusPacketObj; } }

        public FOD_StatusPacket()
        {
            // B1...B2.
            m_FOD_StatusPacketObj = new byte[2];
        }
        
        /// <summary>
        /// Only the low two bits are kept, so 5 encodes as 1. This ORs, so clear first before
        /// changing the type.
        /// </summary>
        public bool Add_B0_Type(uint iBit_0_1_Mode)
        {
            iBit_0_1_Mode = iBit_0_1_Mode & 0x03;  // 2 LSB

            // Adding Mode.
            uint _header = m_FOD_StatusPacketObj[0];
            _header = _header | iBit_0_1_Mode;

            // Added to packet payload.
            m_FOD_StatusPacketObj[0] = (byte)_header;
            return true;
        }

        public bool Add_B0_Reserved(uint iBit_2_7_Reserved)
        {
            // 2,3,4,5,6_7 bit.
            iBit_2_7_Reserved = iBit_2_7_Reserved & 0x3F;  // 6 LSB
            // Six bits shifted to 2..7: 0x3F becomes 0xFC.
            iBit_2_7_Reserved = iBit_2_7_Reserved << 2;

            // Adding Reserved.
            uint _header = m_FOD_StatusPacketObj[0];
            _header = _header | iBit_2_7_Reserved;

            // Added to packet payload.
            m_FOD_StatusPacketObj[0] = (byte)_header;
            return true;
        }

        /// <summary>
        /// Overwrites byte 1 with the low 8 bits of the argument.
        /// </summary>
        public bool Add_B1_FODSupportData(uint iByte_1_ReferenceQualityFactorValue)
        {
            m_FOD_StatusPacketObj[1] = (byte)(iByte_1_ReferenceQualityFactorValue);

            return true;
        }

        /// <summary>
        /// Use to clear existing Packet data
        /// </summary>
        /// <returns>returns void</returns>
        public void ClearPayloadData()
        {
            // B1...B2.
            m_FOD_StatusPacketObj = new byte[2];
        }
    }
}
