/*
 * Packs a nine-byte capability payload for header 0x8F from bit fields set by separate setters.
 * The getter returns the live array, so callers see later writes until ClearPayloadData swaps in a
 * new zeroed array. The setters for bytes 2, 4, 7 and 8 assign whole bytes. The others OR into the
 * existing byte, so repeated calls merge bits rather than replace them. Byte 0 is the one place
 * where order matters.
 */
namespace PacketModuleLib.MPP_TPT.MPP
{
    public class ECAP_TPT
    {
        private byte[] m_PowerTransmitterCapabilitiesObj;
        public byte Header;

        public byte[] GetECAPPayload
        {
            get { return m_PowerTransmitterCapabilitiesObj; }
        }

        public ECAP_TPT()
        {
            Header = 0x8F;
            m_PowerTransmitterCapabilitiesObj = new byte[9];
        }

        public bool add_B0_7_4_Selector(uint i_Bytes1_7_4_Selector)
        {
            // Assigns the whole of byte 0, wiping any low nibble already set, so call this before
            // add_B0_3_0_Reserved. Selector 0x2 gives 0x20.
            m_PowerTransmitterCapabilitiesObj[0] = (byte)((i_Bytes1_7_4_Selector & 0x0F) << 4);
            return true;
        }

        public bool add_B0_3_0_Reserved(uint i_Bytes1_3_0_reserved)
        {
            // ORs into the low nibble kept by the selector write; selector 2 then 5 yields 0x25.
            m_PowerTransmitterCapabilitiesObj[0] = (byte)(m_PowerTransmitterCapabilitiesObj[0] | (i_Bytes1_3_0_reserved & 0x0F));
            return true;
        }

        public bool add_B1_0_7_Reserved(uint iBit_0_7_Reserved)
        {
            iBit_0_7_Reserved &= 0xFF;

            // The 0xFF mask keeps the OR within one byte; bits already set in byte 1 stay set.
            m_PowerTransmitterCapabilitiesObj[1] = (byte)(m_PowerTransmitterCapabilitiesObj[1] | iBit_0_7_Reserved);
            return true;
        }

        public bool add_B2_potentialloadpower(uint iBit_potential_load_Power)
        {
            // Direct assignment: 300 (0x12C) truncates to 0x2C.
            m_PowerTransmitterCapabilitiesObj[2] = (byte)(iBit_potential_load_Power & 0xFF);
            return true;
        }

        public bool add_B3_Reserved(uint iBit_2_7_Reserved)
        {
            iBit_2_7_Reserved &= 0xFF;

            // Same OR pattern as byte 1, over all eight bits of byte 3.
            m_PowerTransmitterCapabilitiesObj[3] = (byte)(m_PowerTransmitterCapabilitiesObj[3] | iBit_2_7_Reserved);
            return true;
        }

        public bool add_B4_NegotiableloadPower(uint iBit_Negotiable_load_Power)
        {
            // Assigns, so only the last call counts; only the low eight bits are kept.
            m_PowerTransmitterCapabilitiesObj[4] = (byte)(iBit_Negotiable_load_Power & 0xFF);
            return true;
        }

        public bool add_B5_0_3_PowerLimitReaseon(uint iBit_0_3_PowerlimitReason)
        {
            iBit_0_3_PowerlimitReason &= 0x0F;

            // Fills bits 0-3 of byte 5 and leaves bits 4-7 to add_B5_4_7_Reserved.
            m_PowerTransmitterCapabilitiesObj[5] = (byte)(m_PowerTransmitterCapabilitiesObj[5] | iBit_0_3_PowerlimitReason);
            return true;
        }

        public bool add_B5_4_7_Reserved(uint iBit_4_7_Reserved)
        {
            // The mask keeps three bits, so after the shift this can set only bits 4-6; input 0xF
            // gives 0x70.
            iBit_4_7_Reserved &= 0x07;
            iBit_4_7_Reserved <<= 4;
            m_PowerTransmitterCapabilitiesObj[5] = (byte)(m_PowerTransmitterCapabilitiesObj[5] | iBit_4_7_Reserved);
            return true;
        }

        public bool add_B6_0_2_ConcurrentDataStreams(uint iBit_0_2_concurrent_Data_streams)
        {
            iBit_0_2_concurrent_Data_streams &= 0x07;

            // Three-bit field in bits 0-2 of byte 6; 9 (0b1001) keeps 0b001.
            m_PowerTransmitterCapabilitiesObj[6] = (byte)(m_PowerTransmitterCapabilitiesObj[6] | iBit_0_2_concurrent_Data_streams);
            return true;
        }

        public bool add_B6_3_5_Buffer_size(uint iBit_3_5_Buffer_Size)
        {
            iBit_3_5_Buffer_Size &= 0x07;
            // Shifted into bits 3-5; buffer size 5 ORs in 0x28.
            iBit_3_5_Buffer_Size <<= 3;

            m_PowerTransmitterCapabilitiesObj[6] = (byte)(m_PowerTransmitterCapabilitiesObj[6] | iBit_3_5_Buffer_Size);
            return true;
        }

        public bool add_B6_6_7_Reserved(uint iBit_7_6_Reserved)
        {
            iBit_7_6_Reserved &= 0x07;
            // Input 7 gives 0x1C0 after the shift; the byte cast keeps 0xC0, so only bits 6-7
            // reach the payload.
            iBit_7_6_Reserved <<= 6;

            m_PowerTransmitterCapabilitiesObj[6] = (byte)(m_PowerTransmitterCapabilitiesObj[6] | iBit_7_6_Reserved);
            return true;
        }

        public bool Add_B7_B8_Reserved(uint iByte1_2)
        {
            // Big-endian split of the low 16 bits: 0x1234 gives byte 7 = 0x12 and byte 8 = 0x34.
            m_PowerTransmitterCapabilitiesObj[7] = (byte)((iByte1_2 >> 8) & 0xFF);
            m_PowerTransmitterCapabilitiesObj[8] = (byte)(iByte1_2 & 0xFF);
            return true;
        }

        /// <summary>
        /// Allocates a new array instead of zeroing, so earlier getter results are not cleared.
        /// </summary>
        public void ClearPayloadData()
        {
            m_PowerTransmitterCapabilitiesObj = new byte[9];
        }
    }
}
