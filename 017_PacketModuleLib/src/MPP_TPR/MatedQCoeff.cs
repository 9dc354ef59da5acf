/*
 * Builds a 13-byte payload by writing caller-supplied values into fixed byte positions, most
 * significant byte first. Each add method owns its own bytes, so the methods can be called in any
 * order. The getter hands out the live array.
 */
using System;

namespace PacketModuleLib.MPP_TPR
{
    public class MatedQCoeff
    {
        private Byte[] m_MatedQCoeffObj;

        public Byte[] GetmstedQCoeffayload
        {
            get
            {
                return m_MatedQCoeffObj;
            }
        }

        public MatedQCoeff()
        {
            m_MatedQCoeffObj = new Byte[13];
        }

       /// <summary>
       /// The cast keeps only the low 8 bits, so 0x1FF is stored as 0xFF.
       /// </summary>
       public bool add_B0_Reserved(UInt32 i_Byte0_Reserved)
        {
            m_MatedQCoeffObj[0] = (byte)(i_Byte0_Reserved);
            return true;
        }

        /// <summary>
        /// For a negative argument the low 16 bits of its two's-complement form are kept, so -2
        /// gives the bytes 0xFF, 0xFE.
        /// </summary>
        public bool add_B1_B2_g0(int i_g0)
        {
            m_MatedQCoeffObj[1] = (byte)((i_g0 >> 8) & 0xFF);
            m_MatedQCoeffObj[2] = (byte)(i_g0 & 0xFF);
            return true;
        }

        public bool add_B3_B4_g1(int i_Byte3_4_g1)
        {
            m_MatedQCoeffObj[3] = (byte)((i_Byte3_4_g1 >> 8) & 0xFF);
            m_MatedQCoeffObj[4] = (byte)(i_Byte3_4_g1 & 0xFF);
            return true;
        }

        public bool add_B5_B6_d0(int i_Byte5_6_d0)
        {
            m_MatedQCoeffObj[5] = (byte)((i_Byte5_6_d0 >> 8) & 0xFF);
            m_MatedQCoeffObj[6] = (byte)(i_Byte5_6_d0 & 0xFF);
            return true;
        }

        /// <summary>
        /// Spreads the low 48 bits across bytes 7 through 12, and bits above bit 47 are dropped.
        /// </summary>
        public bool add_reserved_B7_8_9_10_11_12_g2(UInt64 i_Reserved_Byte7_8_9_10_11_12)
        {
            m_MatedQCoeffObj[7] = (byte)((i_Reserved_Byte7_8_9_10_11_12 >> 40) & 0xFF);
            m_MatedQCoeffObj[8] = (byte)((i_Reserved_Byte7_8_9_10_11_12 >> 32) & 0xFF);
            m_MatedQCoeffObj[9] = (byte)((i_Reserved_Byte7_8_9_10_11_12 >> 24) & 0xFF);
            m_MatedQCoeffObj[10] = (byte)((i_Reserved_Byte7_8_9_10_11_12 >> 16) & 0xFF);
            m_MatedQCoeffObj[11] = (byte)((i_Reserved_Byte7_8_9_10_11_12 >> 08) & 0xFF);
            m_MatedQCoeffObj[12] = (byte)((i_Reserved_Byte7_8_9_10_11_12 >> 00) & 0xFF);
            return true;
        }

        /// <summary>
        /// A fresh array replaces the old one, so an array taken earlier from the getter keeps its
        /// old contents.
        /// </summary>
        public void ClearPayloadData()
        {
            m_MatedQCoeffObj = new Byte[13];
        }
    }
}
