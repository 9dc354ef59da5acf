using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// Byte 0 holds the request and byte 1 the parameter. The B1 setters cover overlapping bit
    /// layouts, so use only the group that matches the request.
    /// </summary>
    public class SpecificRequestPacket
    {
        private byte[] m_SpecificRequestPacketObj;

        public byte[] GetSpecificRequestPacketPayload { get { return m_SpecificRequestPacketObj; } }
        public SpecificRequestPacket()
        {
            // B0...B1.
            m_SpecificRequestPacketObj = new byte[2];
        }

        public bool Add_B0_Request(uint iByte_0_Request)
        {
            m_SpecificRequestPacketObj[0] = (byte)iByte_0_Request;
            return true;
        }

        /// <summary>
        /// Overwrites all of byte 1, discarding bits set by the other B1 setters; call it alone or
        /// before them.
        /// </summary>
        public bool Add_B1_Parameter(uint iByte_1_RequestParameter)
        {
            // B_L -> B_L&0FF (7..0) -> B1
            m_SpecificRequestPacketObj[1] = (byte)(iByte_1_RequestParameter);
            return true;
        }

        // The parameter value is a composite of multiple data points for the specified packet.
        // This changes per request. The pcoket catagorised by the packet RPn.
        // FOD (RP162, RP166) - Complex non byte alinged since definition allows "Don't care" definition.
        // Ref: RPxxx Message Identity List_V1.4.5.9-3
        public bool Add_B1_FSKParam_Reserved(uint iByte_3_7_Reserved)
        {
            // 3,4,5,6_7 bit.
            iByte_3_7_Reserved = iByte_3_7_Reserved & 0x1F;  // 5 LSB
            // Bits 3..7; combined with polarity in bit 2 and depth in bits 0..1, this fills byte
            // 1.
            iByte_3_7_Reserved = iByte_3_7_Reserved << 3;

            uint _req_para = m_SpecificRequestPacketObj[1];
            _req_para = _req_para | iByte_3_7_Reserved;

            // Added to packet payload.
            m_SpecificRequestPacketObj[1] = (byte)_req_para;

            return true;
        }

        public bool Add_B1_FSKParam_Polarity(uint iByte_2_Polarity)
        {
            // 2 bit.
            iByte_2_Polarity = iByte_2_Polarity & 0x01;   // 0000_0001
            iByte_2_Polarity = iByte_2_Polarity << 2;

            uint _req_para = m_SpecificRequestPacketObj[1];
            _req_para = _req_para | iByte_2_Polarity;

            // Added to packet payload.
            m_SpecificRequestPacketObj[1] = (byte)_req_para;

            return true;
        }

        /// <summary>
        /// No shift: depth sits in bits 0..1, so 3 gives 0x03.
        /// </summary>
        public bool Add_B1_Depth(uint iByte_0_1_Depth)
        {
            // 0,1 bit.
            iByte_0_1_Depth = iByte_0_1_Depth & 0x03;    //0000_0011
                                                                 // Adding Depth.
            uint _req_para = m_SpecificRequestPacketObj[1];
            _req_para = _req_para | iByte_0_1_Depth;

            // Added to packet payload.
            m_SpecificRequestPacketObj[1] = (byte)_req_para;

            return true;
        }

        /// <summary>
        /// Bits 0..5 pair with Add_B1_GP_Reserved in bits 6..7; 70 wraps to 6.
        /// </summary>
        public bool Add_B1_GuranteedPowerValue(uint iByte_0_5_GuarPowVal)
        {
            iByte_0_5_GuarPowVal = iByte_0_5_GuarPowVal & 0x3F;

            uint _req_para = m_SpecificRequestPacketObj[1];
            _req_para = _req_para | iByte_0_5_GuarPowVal;

            // Added to packet payload.
            m_SpecificRequestPacketObj[1] = (byte)_req_para;

            return true;
        }

        public bool Add_B1_GP_Reserved(uint iByte_6_7)
        {
            //6,7 bit.
            iByte_6_7 = iByte_6_7 & 0x3;   // 0000_0011
            iByte_6_7 = iByte_6_7 << 6;

            uint _req_para = m_SpecificRequestPacketObj[1];
            _req_para = _req_para | iByte_6_7;

            // Added to packet payload.
            m_SpecificRequestPacketObj[1] = (byte)_req_para;

            return true;
        }

        /// <summary>
        /// Same packing as Add_B1_GuranteedPowerValue: low six bits ORed into byte 1.
        /// </summary>
        public bool Add_B1_MaximumPower(uint iByte_0_5_GuarPowVal)
        {
            iByte_0_5_GuarPowVal = iByte_0_5_GuarPowVal & 0x3F;

            uint _req_para = m_SpecificRequestPacketObj[1];
            _req_para = _req_para | iByte_0_5_GuarPowVal;

            // Added to packet payload.
            m_SpecificRequestPacketObj[1] = (byte)_req_para;

            return true;
        }

        public bool Add_B1_MP_Reserved(uint iByte_6_7)
        {
            //6,7 bit.
            iByte_6_7 = iByte_6_7 & 0x3;   // 0000_0011
            // Reserved value 2 becomes 0x80.
            iByte_6_7 = iByte_6_7 << 6;

            uint _req_para = m_SpecificRequestPacketObj[1];
            _req_para = _req_para | iByte_6_7;

            // Added to packet payload.
            m_SpecificRequestPacketObj[1] = (byte)_req_para;

            return true;
        }


        public void ClearPayloadData()
        {
            m_SpecificRequestPacketObj = new byte[2];
        }
    }
}
