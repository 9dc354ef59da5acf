/*
 * Assembles a nine-byte payload, sent with a Header fixed at 0x8F, from one bit field per setter
 * and exposes it through GetECAPPayload. Most setters mask their argument to the field width,
 * shift it into place and OR it into the byte, so bits set earlier stay set. Others overwrite a
 * whole byte. Because of that mix, the byte 0 selector has to be written before the byte 0
 * reserved nibble. Zeroing fields before reusing the object needs ClearPayloadData.
 */
namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    /// <summary>
    /// Extracts the power transmitter capabilities packet
    /// </summary>
    public class ECAP_TPT
    {
        #region Declarations of variables and respective getters
        /// <summary>
        /// Backing store written by every setter; ClearPayloadData replaces it rather than zeroing
        /// it.
        /// </summary>
        private byte[] m_PowerTransmitterCapabilitiesObj;
        public byte Header;
        /// <summary>
        /// Returns the live array rather than a copy, so later setter calls show through it. After
        /// ClearPayloadData, a reference obtained earlier still points at the old array.
        /// </summary>
        public byte[] GetECAPPayload
        {
            get
            {
                return m_PowerTransmitterCapabilitiesObj;
            }
        }
        #endregion

        /// <summary>
        /// Defaults constructor
        /// </summary>
        public ECAP_TPT()
        {
            // The nine-byte size fixes the valid indices 0-8 that the setters write.
            Header = 0x8F;
            m_PowerTransmitterCapabilitiesObj = new byte[9];

        }


        #region Method

        /// <summary>
        /// Byte-1 is 7-4 Selector and Byte-1 is 3-0 Reserved for ECAP
        /// </summary>
        /// <param name="i_Bytes1_7_4_Selector"></param>
        /// <returns></returns>
        public bool add_B0_7_4_Selector(uint i_Bytes1_7_4_Selector)
        {
            // Assigns the whole byte, wiping any bits 0-3 already set by add_B0_3_0_Reserved. For
            // example, 0xA gives 0xA0 regardless of prior content.
            m_PowerTransmitterCapabilitiesObj[0] = (byte)((i_Bytes1_7_4_Selector & 0xF) << 4);
            return true;
        }
        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="i_Bytes1_3_0_reserved"></param>
        /// <returns></returns>
        public bool add_B0_3_0_Reserved(uint i_Bytes1_3_0_reserved)
        {
            // ORs into the low nibble, so it must follow add_B0_7_4_Selector for its bits to
            // survive.
            m_PowerTransmitterCapabilitiesObj[0] = (byte)(m_PowerTransmitterCapabilitiesObj[0] | (i_Bytes1_3_0_reserved & 0x0F));
            return true;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iBit_0_7_Reserved"></param>
        /// <returns></returns>
        public bool add_B1_0_7_Reserved(uint iBit_0_7_Reserved)
        {
            iBit_0_7_Reserved = (0xff) & iBit_0_7_Reserved;
            m_PowerTransmitterCapabilitiesObj[1] = (byte)(m_PowerTransmitterCapabilitiesObj[1] | iBit_0_7_Reserved);
            return true;
        }

        /// <summary>
        /// Potential Load Power (Byte-3)
        /// </summary>
        /// <param name="iBit_potential_load_Power"></param>
        /// <returns></returns>
        public bool add_B2_potentialloadpower(uint iBit_potential_load_Power)
        {
            // Overwrites byte 2 with the low eight bits of the argument; 0x1FF stores 0xFF.
            m_PowerTransmitterCapabilitiesObj[2] = (byte)((0xff) & iBit_potential_load_Power);
            return true;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iBit_0_7_Reserved"></param>
        /// <returns></returns>
        public bool add_B3_0_7_Reserved(uint iBit_0_7_Reserved)
        {
            // Unlike the byte 2 and byte 4 setters, this one ORs, so repeated calls accumulate
            // bits.
            iBit_0_7_Reserved = (0xff) & iBit_0_7_Reserved;
            m_PowerTransmitterCapabilitiesObj[3] = (byte)(m_PowerTransmitterCapabilitiesObj[3] | iBit_0_7_Reserved);
            return true;
        }

        /// <summary>
        /// Negotiable load power
        /// </summary>
        /// <param name="iBit_Negotiable_load_Power"></param>
        /// <returns></returns>
        public bool add_B4_NegotiableloadPower(uint iBit_Negotiable_load_Power)
        {
            // Same overwrite rule as byte 2: 300 (0x12C) is stored as 0x2C.
            m_PowerTransmitterCapabilitiesObj[4] = (byte)(0xFF & iBit_Negotiable_load_Power);
            return true;
        }

        /// <summary>
        /// Power limit reason
        /// </summary>
        /// <param name="iBit_0_3_PowerlimitReason"></param>
        /// <returns></returns>
        public bool add_B5_0_3_PowerLimitReaseon(uint iBit_0_3_PowerlimitReason)
        {
            // Byte 5 is shared by four setters covering bits 0-3, 4-5, 6 and 7. All of them OR, so
            // they may be called in any order. Example: reason 0x5 plus CAL 1 gives 0x45.
            iBit_0_3_PowerlimitReason = (0x0F) & iBit_0_3_PowerlimitReason;
            m_PowerTransmitterCapabilitiesObj[5] = (byte)(m_PowerTransmitterCapabilitiesObj[5] | iBit_0_3_PowerlimitReason);
            return true;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iBit_4_5_Reserved"></param>
        /// <returns></returns>
        public bool add_B5_4_5_Reserved(uint iBit_4_5_Reserved)
        {
            iBit_4_5_Reserved = (0x03) & iBit_4_5_Reserved;
            iBit_4_5_Reserved = iBit_4_5_Reserved << 4;
            m_PowerTransmitterCapabilitiesObj[5] = (byte)(m_PowerTransmitterCapabilitiesObj[5] | iBit_4_5_Reserved);
            return true;
        }

        /// <summary>
        /// Calibration  TRUE--1,FALSE--0
        /// </summary>
        /// <param name="iBit_6_Cal"></param>
        /// <returns></returns>
        public bool add_B5_b6_CAL(uint iBit_6_Cal)
        {
            // Only bit 0 of the argument counts: 2 masks to 0 and leaves bit 6 clear.
            iBit_6_Cal = (0x01) & iBit_6_Cal;
            iBit_6_Cal = iBit_6_Cal << 6;
            m_PowerTransmitterCapabilitiesObj[5] = (byte)(m_PowerTransmitterCapabilitiesObj[5] | iBit_6_Cal);
            return true;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iBit_7_Cal"></param>
        /// <returns></returns>
        public bool add_B5_b7_Reserved(uint iBit_7_Cal)
        {
            iBit_7_Cal = (0x01) & iBit_7_Cal;
            iBit_7_Cal = iBit_7_Cal << 7;
            m_PowerTransmitterCapabilitiesObj[5] = (byte)(m_PowerTransmitterCapabilitiesObj[5] | iBit_7_Cal);
            return true;
        }

        /// <summary>
        /// Concurrent Data streams(Byte-6)
        /// </summary>
        /// <param name="iBit_0_2_concurrent_Data_streams"></param>
        /// <returns></returns>
        public bool add_B6_0_2_ConcurrentDataStreams(uint iBit_0_2_concurrent_Data_streams)
        {
            // Byte 6 gathers streams in bits 0-2, buffer size in bits 3-5, reserved in bit 6 and
            // SRC in bit 7, each ORed in independently.
            iBit_0_2_concurrent_Data_streams = (0x07) & iBit_0_2_concurrent_Data_streams;
            m_PowerTransmitterCapabilitiesObj[6] = (byte)(m_PowerTransmitterCapabilitiesObj[6] | iBit_0_2_concurrent_Data_streams);
            return true;
        }

        /// <summary>
        /// Buffer size
        /// </summary>
        /// <param name="iBit_3_5_Buffer_Size"></param>
        /// <returns></returns>
        public bool add_B6_3_5_Buffer_size(uint iBit_3_5_Buffer_Size)
        {
            // Example: size 5 shifts to 0x28, so together with 2 streams byte 6 becomes 0x2A.
            iBit_3_5_Buffer_Size = (0x07) & iBit_3_5_Buffer_Size;
            iBit_3_5_Buffer_Size = iBit_3_5_Buffer_Size << 3;
            m_PowerTransmitterCapabilitiesObj[6] = (byte)(m_PowerTransmitterCapabilitiesObj[6] | iBit_3_5_Buffer_Size);
            return true;
        }
        /// <summary>
        /// SRC
        /// </summary>
        /// <param name="iBit_7_SRC"></param>
        /// <returns></returns>
        public bool add_B6_7_SRC(uint iBit_7_SRC)
        {
            iBit_7_SRC = (0x01) & iBit_7_SRC;
            iBit_7_SRC = iBit_7_SRC << 7;
            m_PowerTransmitterCapabilitiesObj[6] = (byte)(m_PowerTransmitterCapabilitiesObj[6] | iBit_7_SRC);
            return true;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iBit_6_Reserved"></param>
        /// <returns></returns>
        public bool add_B6_6_Reserved(uint iBit_6_Reserved)
        {
            iBit_6_Reserved = (0x01) & iBit_6_Reserved;
            iBit_6_Reserved = iBit_6_Reserved << 6;
            m_PowerTransmitterCapabilitiesObj[6] = (byte)(m_PowerTransmitterCapabilitiesObj[6] | iBit_6_Reserved);
            return true;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte1_2"></param>
        /// <returns></returns>
        public bool Add_B7_B8_Reserved(uint iByte1_2)
        {
            // Writes a 16-bit value high byte first into bytes 7 and 8, overwriting both; 0xABCD
            // gives 0xAB, 0xCD.
            m_PowerTransmitterCapabilitiesObj[7] = (byte)((iByte1_2 >> 8) & 0xff);
            m_PowerTransmitterCapabilitiesObj[8] = (byte)(iByte1_2 & 0xff);
            return true;
        }

        /// <summary>
        /// CLears the payload data
        /// </summary>
        public void ClearPayloadData()
        {
            // A freshly allocated array starts zeroed, which is what resets every OR-based field.
            m_PowerTransmitterCapabilitiesObj = new byte[9];
        }
        #endregion

    }
}
