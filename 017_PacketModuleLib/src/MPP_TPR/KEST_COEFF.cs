/*
 * Builds a 5-byte payload: a selector bit under 7 reserved bits in byte 0, followed by four
 * one-byte parameters. Each setter masks its input to the width of its field.
 */
namespace PacketModuleLib.MPP_TPR
{
    public class KEST_COEFF
    {
        private byte[] m_KestCoeffPacketObj;
        public byte[] GetKestCoeffPacketObj => m_KestCoeffPacketObj;

        public KEST_COEFF()
        {
            m_KestCoeffPacketObj = new byte[5];
        }

        /// <summary>
        /// Assigns byte 0 outright, so it must precede `AddB0_b0_Selector` or the selector is
        /// cleared.
        /// </summary>
        public bool AddB0_b7_b1_Reserved(uint bB_b7_b1_Reserved)
        {
            m_KestCoeffPacketObj[0] = (byte)((bB_b7_b1_Reserved & 0x7F) << 1);
            return true;
        }

        public bool AddB0_b0_Selector(uint b0_Selector)
        {
            m_KestCoeffPacketObj[0] |= (byte)(b0_Selector & 0x01);
            return true;
        }

        /// <summary>
        /// Each parameter setter keeps only the low 8 bits and overwrites its byte. For example,
        /// 0x1FF is stored as 0xFF.
        /// </summary>
        public bool AddB1_Parameter_1(uint B1_Parameter_1)
        {
            m_KestCoeffPacketObj[1] = (byte)(B1_Parameter_1 & 0xFF);
            return true;
        }

        public bool AddB2_Parameter_2(uint B2_Parameter_2)
        {
            m_KestCoeffPacketObj[2] = (byte)(B2_Parameter_2 & 0xFF);
            return true;
        }

        public bool AddB3_Parameter_3(uint B3_Parameter_3)
        {
            m_KestCoeffPacketObj[3] = (byte)(B3_Parameter_3 & 0xFF);
            return true;
        }

        public bool AddB4_Parameter_4(uint B4_Parameter_4)
        {
            m_KestCoeffPacketObj[4] = (byte)(B4_Parameter_4 & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_KestCoeffPacketObj = new byte[5];
        }
    }
}
