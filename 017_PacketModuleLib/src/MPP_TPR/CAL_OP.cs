/*
 * Builds the 2-byte calibration-operation payload. Byte 0 holds a reserved bit 7, a 2-bit
 * operation in bits 6–5 and reserved bits 4–0, all merged with OR. Byte 1 is assigned whole.
 */
namespace PacketModuleLib.MPP_TPR
{
    public class CAL_OP
    {
        private byte[] m_CALOPPacketObj;
        public byte[] GetCALOPPacketPayload => m_CALOPPacketObj;

        public CAL_OP()
        {
            m_CALOPPacketObj = new byte[2];
        }

        public bool add_B0_Reserved(uint iBit_7_Reserved)
        {
            // All three byte-0 setters only OR, so call order does not matter. Values do
            // accumulate, though: setting the operation twice ORs both codes together unless
            // `ClearPayloadData` runs in between.
            iBit_7_Reserved = (byte)((iBit_7_Reserved & 0x01) << 7);
            m_CALOPPacketObj[0] |= (byte)iBit_7_Reserved;
            return true;
        }

        public bool add_B0_Operation(uint iBit_6_5_Operation)
        {
            // Masks to 2 bits and shifts into bits 6–5. For example, operation 2 becomes 0x40 and
            // operation 3 becomes 0x60.
            iBit_6_5_Operation = (byte)((iBit_6_5_Operation & 0x03) << 5);
            m_CALOPPacketObj[0] |= (byte)iBit_6_5_Operation;
            return true;
        }

        public bool add_B0_b4_0_Reserved(uint iBit_4_0_Reserved)
        {
            iBit_4_0_Reserved = (byte)(iBit_4_0_Reserved & 0x1F);
            m_CALOPPacketObj[0] |= (byte)iBit_4_0_Reserved;
            return true;
        }

        public bool add_B1_Reserved(uint iBit_7_0_Reserved)
        {
            m_CALOPPacketObj[1] = (byte)(iBit_7_0_Reserved & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_CALOPPacketObj = new byte[2];
        }
    }
}
