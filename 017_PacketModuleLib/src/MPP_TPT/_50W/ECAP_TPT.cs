/*
 * Builds a 9-byte capability payload with header 0x8F. Byte 0 carries a selector and reserved
 * nibble. Bytes 1–4 carry two 16-bit power values. Bytes 5 and 6 each pack four bit fields, and
 * bytes 7–8 are reserved. Only byte 0's selector setter assigns its byte; the byte 5 and byte 6
 * setters OR, so they accumulate until `ClearPayloadData`.
 */
namespace PacketModuleLib.MPP_TPT._50W
{
    public class ECAP_TPT
    {
        private byte[] m_PowerTransmitterCapabilitiesObj;
        public byte Header = 0x8F;

        public byte[] GetECAPPayload => m_PowerTransmitterCapabilitiesObj;

        public ECAP_TPT()
        {
            Header = 0x8F;
            m_PowerTransmitterCapabilitiesObj = new byte[9];
        }

        /// <summary>
        /// Assigns byte 0 outright, so call it before `add_B0_3_0_Reserved` or the reserved nibble
        /// is lost.
        /// </summary>
        public bool add_B0_7_4_Selector(uint i_Bytes1_7_4_Selector)
        {
            m_PowerTransmitterCapabilitiesObj[0] = (byte)((i_Bytes1_7_4_Selector & 0x0F) << 4);
            return true;
        }

        public bool add_B0_3_0_Reserved(uint i_Bytes1_3_0_reserved)
        {
            m_PowerTransmitterCapabilitiesObj[0] |= (byte)(i_Bytes1_3_0_reserved & 0x0F);
            return true;
        }

        /// <summary>
        /// Potential load power goes into bytes 1–2, most significant byte first. For example,
        /// 0x0190 gives 0x01 then 0x90.
        /// </summary>
        public bool add_B2_potentialloadpower(uint iBit_potential_load_Power)
        {
            m_PowerTransmitterCapabilitiesObj[1] = (byte)((iBit_potential_load_Power >> 8) & 0xFF);
            m_PowerTransmitterCapabilitiesObj[2] = (byte)(iBit_potential_load_Power & 0xFF);
            return true;
        }

        /// <summary>
        /// Negotiable load power goes into bytes 3–4 in the same order, overwriting them.
        /// </summary>
        public bool add_B4_NegotiableloadPower(uint iBit_Negotiable_load_Power)
        {
            m_PowerTransmitterCapabilitiesObj[3] = (byte)((iBit_Negotiable_load_Power >> 8) & 0xFF);
            m_PowerTransmitterCapabilitiesObj[4] = (byte)(iBit_Negotiable_load_Power & 0xFF);
            return true;
        }

        /// <summary>
        /// Byte 5 layout: power-limit reason in bits 3–0, reserved bits 5–4, CAL bit 6, reserved
        /// bit 7.
        /// </summary>
        public bool add_B5_0_3_PowerLimitReaseon(uint iBit_0_3_PowerlimitReason)
        {
            iBit_0_3_PowerlimitReason &= 0x0F;
            m_PowerTransmitterCapabilitiesObj[5] |= (byte)iBit_0_3_PowerlimitReason;
            return true;
        }

        public bool add_B5_4_5_Reserved(uint iBit_4_5_Reserved)
        {
            // Masks to 2 bits and shifts into bits 5–4. For example, 3 becomes 0x30.
            iBit_4_5_Reserved = (iBit_4_5_Reserved & 0x03) << 4;
            m_PowerTransmitterCapabilitiesObj[5] |= (byte)iBit_4_5_Reserved;
            return true;
        }

        public bool add_B5_b6_CAL(uint iBit_6_Cal)
        {
            // Only the low bit counts, so any odd value sets bit 6 (0x40).
            iBit_6_Cal = (iBit_6_Cal & 0x01) << 6;
            m_PowerTransmitterCapabilitiesObj[5] |= (byte)iBit_6_Cal;
            return true;
        }

        public bool add_B5_b7_Reserved(uint iBit_7_Cal)
        {
            // Only the low bit counts, so any odd value sets bit 7 (0x80).
            iBit_7_Cal = (iBit_7_Cal & 0x01) << 7;
            m_PowerTransmitterCapabilitiesObj[5] |= (byte)iBit_7_Cal;
            return true;
        }

        /// <summary>
        /// Byte 6 layout: concurrent data streams in bits 2–0, buffer size in bits 5–3, reserved
        /// bit 6, SRC bit 7.
        /// </summary>
        public bool add_B6_0_2_ConcurrentDataStreams(uint iBit_0_2_concurrent_Data_streams)
        {
            iBit_0_2_concurrent_Data_streams &= 0x07;
            m_PowerTransmitterCapabilitiesObj[6] |= (byte)iBit_0_2_concurrent_Data_streams;
            return true;
        }

        public bool add_B6_3_5_Buffer_size(uint iBit_3_5_Buffer_Size)
        {
            // Masks to 3 bits and shifts by 3. For example, buffer size 5 becomes 0x28.
            iBit_3_5_Buffer_Size = (iBit_3_5_Buffer_Size & 0x07) << 3;
            m_PowerTransmitterCapabilitiesObj[6] |= (byte)iBit_3_5_Buffer_Size;
            return true;
        }

        public bool add_B6_7_SRC(uint iBit_7_SRC)
        {
            iBit_7_SRC = (iBit_7_SRC & 0x01) << 7;
            m_PowerTransmitterCapabilitiesObj[6] |= (byte)iBit_7_SRC;
            return true;
        }

        public bool add_B6_6_Reserved(uint iBit_6_Reserved)
        {
            iBit_6_Reserved = (iBit_6_Reserved & 0x01) << 6;
            m_PowerTransmitterCapabilitiesObj[6] |= (byte)iBit_6_Reserved;
            return true;
        }

        /// <summary>
        /// Writes a 16-bit value into bytes 7–8, most significant byte first, overwriting both.
        /// </summary>
        public bool Add_B7_B8_Reserved(uint iByte1_2)
        {
            m_PowerTransmitterCapabilitiesObj[7] = (byte)((iByte1_2 >> 8) & 0xFF);
            m_PowerTransmitterCapabilitiesObj[8] = (byte)(iByte1_2 & 0xFF);
            return true;
        }

        /// <summary>
        /// Allocates a new array, so a payload reference taken earlier still holds the old bytes.
        /// </summary>
        public void ClearPayloadData()
        {
            m_PowerTransmitterCapabilitiesObj = new byte[9];
        }
    }
}
