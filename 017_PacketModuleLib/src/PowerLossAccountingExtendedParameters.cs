namespace PacketModuleLib
{
    public class PowerLossAccountingExtendedParameters
    {
        private byte[] m_PlapxPacketObj;
        public byte[] GetPlapxPayload
        {
            get { return m_PlapxPacketObj; }

        }

        /// <summary>
        /// The buffer is eight bytes but only bytes 0 to 6 are ever written, so byte 7 stays zero.
        /// </summary>
        public PowerLossAccountingExtendedParameters()
        {
            m_PlapxPacketObj = new byte[8];
        }

        //This function construct B0 PLAPx packet Reserved
        public bool Add_B0_PLAPx_Reserved(uint iByte_0_Reserved)
        {
            // Only the low 8 bits of the argument are kept.
            m_PlapxPacketObj[0] = (byte)(iByte_0_Reserved & 0XFF);
            return true;
        }

        //This function construct B1_2 for alpha FM
        public bool Add_B1_2_PLAPx_Alpha_FM(uint iByte1_2_Alpha_FM)
        {
            // Big-endian; bits above 16 are dropped, so 0x1ABCD is stored as 0xAB, 0xCD.
            m_PlapxPacketObj[1] = (byte)(iByte1_2_Alpha_FM >> 8 & 0xFF);
            m_PlapxPacketObj[2] = (byte)(iByte1_2_Alpha_FM & 0xFF);
            return true;
        }

        //This function construct B3_4 for alpha FM DC
        public bool Add_B3_4_PLAPX_Alpha_FM_DC(uint iByte3_4_Alpha_FM_DC)
        {
            m_PlapxPacketObj[3] = (byte)(iByte3_4_Alpha_FM_DC >> 8 & 0xFF);
            m_PlapxPacketObj[4] = (byte)(iByte3_4_Alpha_FM_DC & 0xFF);
            return true;
        }

        //This function construct B5_6 for g coil Tx
        public bool Add_B5_6_PLAPX_g_coil_Tx(uint iByte5_6_g_coil_Tx)
        {
            m_PlapxPacketObj[5] = (byte)(iByte5_6_g_coil_Tx >> 8 & 0xFF);
            m_PlapxPacketObj[6] = (byte)(iByte5_6_g_coil_Tx & 0xFF);
            return true;
        }

        //This method is used to clear all the buffered raw packet data
        public void ClearPayloadData()
        {
            // A new array is created, so arrays already returned by GetPlapxPayload keep their old
            // contents.
            m_PlapxPacketObj = new byte[8];
        }

    }
}
