/*
 * Builds a 5-byte payload with header 0x5F: a reserved byte 0, a 16-bit G_coil_RX value in bytes
 * 1–2, and a 16-bit reserved value in bytes 3–4. All setters assign, so each call replaces what
 * was there.
 */
using AppFrameWork;

namespace PacketModuleLib.MPP_TPT.MPP
{
    public class PowerLossAccountingParametersTPT
    {
        private byte[] m_PowerLossAccountingParametersPacketObj;
        public byte Header = 0x5F;
        public byte[] GetPowerLossAccountingParametersPacketPayload => m_PowerLossAccountingParametersPacketObj;

        public PowerLossAccountingParametersTPT()
        {
            Header = 0x5F;
            m_PowerLossAccountingParametersPacketObj = new byte[5];
        }

        public bool Add_B0_Reserved(uint iByte0)
        {
            // The byte cast keeps the low 8 bits. For example, 0x1AB stores 0xAB.
            m_PowerLossAccountingParametersPacketObj[0] = (byte)iByte0;
            return true;
        }

        /// <summary>
        /// Most significant byte first. For example, 0x0102 gives byte 1 = 0x01 and byte 2 = 0x02.
        /// </summary>
        public bool Add_B1_B2_G_coil_RX(uint iByte1_2)
        {
            m_PowerLossAccountingParametersPacketObj[1] = (byte)((iByte1_2 >> 8) & 0xFF);
            m_PowerLossAccountingParametersPacketObj[2] = (byte)(iByte1_2 & 0xFF);
            return true;
        }

        /// <summary>
        /// Same split as the G_coil_RX field, written to bytes 3–4.
        /// </summary>
        public bool Add_B3_B4_Reserved(uint iByte1_2)
        {
            m_PowerLossAccountingParametersPacketObj[3] = (byte)((iByte1_2 >> 8) & 0xFF);
            m_PowerLossAccountingParametersPacketObj[4] = (byte)(iByte1_2 & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_PowerLossAccountingParametersPacketObj = new byte[5];
        }
    }
}
