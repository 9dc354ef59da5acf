using System;
using static System.Math;

namespace PacketModuleLib
{
    /// <summary>
    /// This class provides the construction of variable length data payload of AuxiliaryDataTransport message.
    /// 
    /// Use verified member functions to encode each data onto respective parameters.
    /// Member functions shall be encoded/called as required by user application.
    /// 
    /// </summary>
    public class AuxiliaryDataTransport
    {
        /// <summary>
        /// Starts empty, so the payload has zero length until Add_Datalist runs.
        /// </summary>
        private byte[] m_AuxiliaryDataTransportPacketObj;

        public byte[] GetAuxiliaryDataTransportPayload { get { return m_AuxiliaryDataTransportPacketObj; } }

        public AuxiliaryDataTransport()
        {
            m_AuxiliaryDataTransportPacketObj = new byte[0];
        }        

        /// <summary>
        /// Stores bytes least significant first: 0x030201 with bCnt 3 gives {01, 02, 03}. bCnt
        /// above 8 repeats the shifted value (shift counts on long wrap modulo 64), and a negative
        /// bCnt throws from the array allocation.
        /// </summary>
        public bool Add_Datalist(long iByte_B0_Bn_Data, int bCnt)
        {
            // Min Length (From PN): 0 byte, Max Length 255 Bytes.
            m_AuxiliaryDataTransportPacketObj = new byte[bCnt];

            for (int b = 0; b < bCnt; b++)
            {
                if (b == 0)
                {                    
                    uint _byte = (uint)iByte_B0_Bn_Data & 0xFF;

                    // Added to packet payload.
                    m_AuxiliaryDataTransportPacketObj[b] = (byte)_byte;
                }
                else
                {
                    // The long is shifted before the uint cast, so bytes above bit 31 are kept;
                    // the b == 0 branch gives the same result as this one.
                    uint _byte = (uint)(iByte_B0_Bn_Data >> (8 * b)) & 0xFF;

                    // Added to packet payload.
                    m_AuxiliaryDataTransportPacketObj[b] = (byte)_byte;
                }
            }
            return true;
        }
        public void ClearPayloadData()
        {
            m_AuxiliaryDataTransportPacketObj = new byte[0];
        }
    }
}
