using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// This class provides the construction of 1 byte data payload of DataStreamResponse message.
    /// 
    /// Use verified member functions to encode each data onto respective parameters.
    /// Member functions shall be encoded/called as required by user application.
    /// 
    /// </summary>
    public class DataStreamResponse
    {
        /// <summary>
        /// One-byte payload; each call to Add_B0_Type replaces it.
        /// </summary>
        private byte[] m_DataStreamResponseObj;

        public byte[] GetDataStreamResponsePayload { get { return m_DataStreamResponseObj; } }
        public DataStreamResponse()
        {
            // B0.
            m_DataStreamResponseObj = new byte[1];
        }

        public bool Add_B0_Type(uint iByte0_Type)
        {
            // Keeps only the low 8 bits, so 0x105 is stored as 0x05.
            m_DataStreamResponseObj[0] = (byte)iByte0_Type;
            return true;
        }

        public void ClearPayloadData()
        {
            // B0.
            m_DataStreamResponseObj = new byte[1];
        }
    }
}
