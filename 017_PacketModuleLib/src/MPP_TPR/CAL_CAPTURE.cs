/*
 * Builds a 10-byte calibration-capture payload one field at a time. Each `add_` method packs a
 * caller value into fixed bits of the array, masking off anything wider than the field. Byte 0 and
 * byte 1 each have one setter that assigns the whole byte and one that ORs into it, so the
 * assigning setter must run first. The getter hands out the live array, and `ClearpayloadData`
 * swaps in a fresh one.
 */
namespace PacketModuleLib.MPP_TPR
{
    public class CAL_CAPTURE
    {
        private byte[] m_CALCAPTUREPacketObj;
        public byte[] GetCALCAPTUREPacketPayload => m_CALCAPTUREPacketObj;

        public CAL_CAPTURE()
        {
            m_CALCAPTUREPacketObj = new byte[10];
        }

        /// <summary>
        /// Assigning byte 0 wipes any index already written, so call this before
        /// `add_B0_CalPointIndex`.
        /// </summary>
        public bool add_B0_Resrved(uint iBit_7_Resrved)
        {
            m_CALCAPTUREPacketObj[0] = (byte)((iBit_7_Resrved & 0x01) << 7);
            return true;
        }

        public bool add_B0_CalPointIndex(uint iBit_0_6_CalPointIndex)
        {
            // ORs in the low 7 bits, so the index cannot reach bit 7. For example, 0x85 becomes
            // 0x05.
            m_CALCAPTUREPacketObj[0] |= (byte)(iBit_0_6_CalPointIndex & 0x7F);
            return true;
        }

        /// <summary>
        /// Assigning byte 1 wipes any operation already written, so call this before
        /// `add_B1_Operation`.
        /// </summary>
        public bool add_B1_Reserved(uint iBit_2_7_Reserved)
        {
            m_CALCAPTUREPacketObj[1] = (byte)((iBit_2_7_Reserved & 0x3F) << 2);
            return true;
        }

        public bool add_B1_Operation(uint iBit_0_1_Operation)
        {
            m_CALCAPTUREPacketObj[1] |= (byte)(iBit_0_1_Operation & 0x03);
            return true;
        }

        /// <summary>
        /// Stores the 16-bit value most significant byte first. For example, 0x1234 gives byte 2 =
        /// 0x12 and byte 3 = 0x34. Higher bits are dropped.
        /// </summary>
        public bool add_B2_B3_ReceivedPower(uint iByte_2_3_Received_Power)
        {
            m_CALCAPTUREPacketObj[2] = (byte)((iByte_2_3_Received_Power >> 8) & 0xFF);
            m_CALCAPTUREPacketObj[3] = (byte)(iByte_2_3_Received_Power & 0xFF);
            return true;
        }

        public bool add_B4_B5_Prect(uint iByte_4_5_Prect)
        {
            m_CALCAPTUREPacketObj[4] = (byte)((iByte_4_5_Prect >> 8) & 0xFF);
            m_CALCAPTUREPacketObj[5] = (byte)(iByte_4_5_Prect & 0xFF);
            return true;
        }

        public bool add_B6_B7_Vrect(uint iByte_6_7_Vrect)
        {
            m_CALCAPTUREPacketObj[6] = (byte)((iByte_6_7_Vrect >> 8) & 0xFF);
            m_CALCAPTUREPacketObj[7] = (byte)(iByte_6_7_Vrect & 0xFF);
            return true;
        }

        /// <summary>
        /// Splits a 12-bit value: bits 11–8 are ORed into the low nibble of byte 8, and bits 7–0
        /// overwrite byte 9. For example, 0x0ABC gives byte 8 |= 0x0A and byte 9 = 0xBC.
        /// </summary>
        public bool add_B8_B9_Irect(uint iByte_8_9_Irect)
        {
            uint vol = (iByte_8_9_Irect >> 8) & 0x0F;
            uint curr = iByte_8_9_Irect & 0xFF;
            uint byte8 = m_CALCAPTUREPacketObj[8];
            byte8 |= (byte)vol;
            m_CALCAPTUREPacketObj[8] = (byte)byte8;
            m_CALCAPTUREPacketObj[9] = (byte)curr;
            return true;
        }

        /// <summary>
        /// ORs into the high nibble of byte 8, so it can run before or after `add_B8_B9_Irect`.
        /// Repeated calls accumulate bits until the payload is cleared.
        /// </summary>
        public bool add_B8_Reserved(uint iByte_8_bit_4_7_Reserved)
        {
            uint reserved = ((iByte_8_bit_4_7_Reserved & 0x0F) << 4);
            uint byte8 = m_CALCAPTUREPacketObj[8];
            byte8 = reserved | byte8;
            m_CALCAPTUREPacketObj[8] = (byte)byte8;
            return true;
        }

        /// <summary>
        /// Allocates a new array, so a payload reference obtained earlier keeps its old bytes.
        /// </summary>
        public void ClearpayloadData()
        {
            m_CALCAPTUREPacketObj = new byte[10];
        }
    }
}
