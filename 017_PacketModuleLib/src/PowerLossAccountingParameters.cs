/*
 * Builds a seven-byte payload of one whole byte followed by three 16-bit values, each stored
 * big-endian in its own byte pair (1..2, 3..4, 5..6). Every setter assigns, so they can run in any
 * order and a repeat call replaces the earlier value.
 */
namespace PacketModuleLib
{
    public class PowerLossAccountingParameters
    {
        byte[] m_PowerLossAccountingParametersPacketObj;

        public byte[] GetPowerLossAccountingParametersPacketPayload
        {
            get
            {
                return m_PowerLossAccountingParametersPacketObj;
            }
        }
        public PowerLossAccountingParameters()
        {         
            m_PowerLossAccountingParametersPacketObj = new byte[7];           
        }

        public bool Add_B0_Reserved(uint iByte0)
        {
            m_PowerLossAccountingParametersPacketObj[0] = (byte)(iByte0);
            return true;
        }

        public bool Add_Alpha_FM(uint iByte1_2)
        {
            // 0x1234 gives 0x12 in byte 1 and 0x34 in byte 2; bits above 16 are dropped.
            m_PowerLossAccountingParametersPacketObj[1] =(byte)((iByte1_2 >> 8) & 0xFF);
            m_PowerLossAccountingParametersPacketObj[2] = (byte)(iByte1_2 & 0xFF);
            return true;
        }

        public bool Add_Alpha_FM_DC(uint iByte3_4)
        {
            m_PowerLossAccountingParametersPacketObj[3] = (byte)((iByte3_4 >> 8) & 0xFF);
            m_PowerLossAccountingParametersPacketObj[4] = (byte)(iByte3_4 & 0xFF);
            return true;
        }

        public bool Add_G_coil_TX(uint iByte5_6)
        {
            m_PowerLossAccountingParametersPacketObj[5] = (byte)((iByte5_6 >> 8) & 0xFF);
            m_PowerLossAccountingParametersPacketObj[6] = (byte)(iByte5_6 & 0xFF);
            return true;
        }
        public void ClearPayloadData()
        {
            // The getter returns this field itself, so a caller holding the old array keeps its
            // bytes after this call.
            m_PowerLossAccountingParametersPacketObj = new byte[7];
        }
    }
}
