using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// This class provides the construction of 1 byte data payload of EndPowerTransfer message.
    /// 
    /// Use verified member functions to encode each data onto respective parameters.
    /// Member functions shall be encoded/called as required by user application.
    /// 
    /// </summary>
    public class EndPowerTransferPacket
    {
        /// <summary>
        /// One-byte payload holding the end code.
        /// </summary>
        private byte[] m_EndPowerTransferPacketObj;

        public byte[] GetEndPowerTransferPacketPayload { get { return m_EndPowerTransferPacketObj; } }
        public EndPowerTransferPacket()
        {
            // Byte-B0 length.
            m_EndPowerTransferPacketObj = new byte[1];
        }

        public bool Add_B0_EndPowerTransferCode(uint i_Byte0_EndPowerTransferCode)
        {
            // Overwrites the byte; bits above 7 of the code are dropped, so 257 is stored as 1.
            m_EndPowerTransferPacketObj[0] = (byte)i_Byte0_EndPowerTransferCode;
            return true;
        }

        public void ClearPayloadData()
        {
            m_EndPowerTransferPacketObj = new byte[1];
        }
    }
}
