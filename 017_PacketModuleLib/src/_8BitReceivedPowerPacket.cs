using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// This class provides the construction of 1 byte data payload of 8bitReceivedPowerPacket message.
    /// 
    /// Use verified member functions to encode each data onto respective parameters.
    /// Member functions shall be encoded/called as required by user application.
    /// 
    /// </summary>
    public class _8BitReceivedPowerPacket
    {
        /// <summary>
        /// Holds one byte; Add_B0_EstimatedReceivedPowerValue overwrites it on every call.
        /// </summary>
        private byte[] m_8BitReceivedPowerPacketObj;

        public byte[] GetReceivedPowerPayload { get { return m_8BitReceivedPowerPacketObj; } }

        public _8BitReceivedPowerPacket()
        {
            // B0.
            m_8BitReceivedPowerPacketObj = new byte[1];
        }
        
        public bool Add_B0_EstimatedReceivedPowerValue(uint iByte0_ReceivedPowerValue)
        {
            byte index_0 = 0;                    
            
            // Adding 8bit received power value to Payload.            
            index_0 = (byte)(iByte0_ReceivedPowerValue); // LSB

            m_8BitReceivedPowerPacketObj[0] = index_0;
            return true;
        }

        /// <summary>
        /// Use to clear existing Packet data
        /// </summary>
        /// <returns>returns void</returns>
        public void ClearPayloadData()
        {
            // B0.
            m_8BitReceivedPowerPacketObj = new byte[1];
        }


    }
}
