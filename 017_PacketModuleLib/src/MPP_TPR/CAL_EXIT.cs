/*
 * Builds the 2-byte calibration-exit payload: a clear flag in bit 0 of byte 0 beneath 7 reserved
 * bits, and a fully reserved byte 1.
 */
namespace PacketModuleLib.MPP_TPR
{
    public class CAL_EXIT
    {
        private byte[] m_CALEXITPacketObj;
        public byte[] GetCALEXITPacketPayload => m_CALEXITPacketObj;

        public CAL_EXIT()
        {
            m_CALEXITPacketObj = new byte[2];
        }

        /// <summary>
        /// Assigns byte 0 outright, so call it before `add_B0_CALEXIT_Clear` or that bit is lost.
        /// </summary>
        public bool add_B0_CALEXIT_Reserved(uint iBit_1_7_Reserved)
        {
            m_CALEXITPacketObj[0] = (byte)((iBit_1_7_Reserved & 0x7F) << 1);
            return true;
        }

        public bool add_B0_CALEXIT_Clear(uint iBit_0_Clear)
        {
            m_CALEXITPacketObj[0] |= (byte)(iBit_0_Clear & 0x01);
            return true;
        }

        /// <summary>
        /// Takes all 8 bits of the value as-is; higher bits are dropped.
        /// </summary>
        public bool add_B1_CALEXIT_Reserved(uint iBit_0_7_Reserved)
        {
            m_CALEXITPacketObj[1] = (byte)(iBit_0_7_Reserved & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_CALEXITPacketObj = new byte[2];
        }
    }
}
