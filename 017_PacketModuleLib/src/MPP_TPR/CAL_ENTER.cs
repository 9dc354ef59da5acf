/*
 * Builds the 2-byte calibration-enter payload: a resume flag in bit 0 of byte 0 and a mode flag in
 * bit 0 of byte 1, with the upper 7 bits of each byte reserved. In each byte the reserved setter
 * assigns the whole byte, so it must be called before the flag setter.
 */
namespace PacketModuleLib.MPP_TPR
{
    public class CAL_ENTER
    {
        private byte[] m_CALENTERPacketObj;
        public byte[] GetCALENTERPacketPayload => m_CALENTERPacketObj;

        public CAL_ENTER()
        {
            m_CALENTERPacketObj = new byte[2];
        }

        /// <summary>
        /// Assigns byte 0 outright, which clears a resume bit set earlier.
        /// </summary>
        public bool add_B0_CALENTER_Reserved(uint iBit_1_7_Reserved)
        {
            m_CALENTERPacketObj[0] = (byte)((iBit_1_7_Reserved & 0x7F) << 1);
            return true;
        }

        public bool add_B0_CALENTER_Resume(uint iBit_0_Resume)
        {
            m_CALENTERPacketObj[0] |= (byte)(iBit_0_Resume & 0x01);
            return true;
        }

        /// <summary>
        /// Assigns byte 1 outright, which clears a mode bit set earlier.
        /// </summary>
        public bool add_B1_CALENTER_Reserved(uint iBit_1_7_Reserved)
        {
            m_CALENTERPacketObj[1] = (byte)((iBit_1_7_Reserved & 0x7F) << 1);
            return true;
        }

        public bool add_B1_CALENTER_Mode(uint iBit_0_Mode)
        {
            m_CALENTERPacketObj[1] |= (byte)(iBit_0_Mode & 0x01);
            return true;
        }

        public void ClearPayloadData()
        {
            m_CALENTERPacketObj = new byte[2];
        }
    }
}
