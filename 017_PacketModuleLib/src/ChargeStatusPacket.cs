using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// This class provides the construction of 1 byte data payload of ChargeStatus message.
    /// 
    /// Use verified member functions to encode each data onto respective parameters.
    /// Member functions shall be encoded/called as required by user application.
    /// 
    /// </summary>
    public class ChargeStatusPacket
    {
        /// <summary>
        /// One-byte payload; each Add_B0_ChargeStatusValue call replaces the previous value.
        /// </summary>
        private byte[] m_ChargeStatusPacketObj;

        public byte[] GetChargeStatusPayload { get { return m_ChargeStatusPacketObj; } }
        public ChargeStatusPacket()
        {
            // B0.
            m_ChargeStatusPacketObj = new byte[1];
        }
        
        public bool Add_B0_ChargeStatusValue(uint iByte0_ChargeStatusValue)
        {
            byte index_0 = 0;                    
            
            // Adding charge status to Payload.            
            index_0 = (byte)(iByte0_ChargeStatusValue); // LSB
            m_ChargeStatusPacketObj[0] = index_0;
            
            return true;
        }

        /// <summary>
        /// Use to clear existing Packet data
        /// </summary>
        /// <returns>returns void</returns>
        public void ClearPayloadData()
        {
            // B0.
            m_ChargeStatusPacketObj = new byte[1];
        }

    }
}
