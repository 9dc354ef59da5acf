/*
 * Builds an eight-byte payload one field at a time. The whole-byte setters (bytes 0, 4 and 7) and
 * the two-byte setter for bytes 1..2 assign. The setters for bytes 3, 5 and 6 OR their bits into
 * what is already there. ORed bits are never cleared, so ClearPayloadData must run before a
 * payload is rebuilt. The getter returns the live array rather than a copy.
 */
namespace PacketModuleLib
{
    public class ExtendedPowerReceiverCapabilitiesPacket
    {
        byte[] m_PowerReceiverCapabilitiesObj;

        public byte[] GetECAPPayload
        {
            get
            {
                return m_PowerReceiverCapabilitiesObj;
            }
        }
        public ExtendedPowerReceiverCapabilitiesPacket()
        {      
            m_PowerReceiverCapabilitiesObj = new byte[8];               
        }
        public bool add_B0_Reserved(uint i_Byte0_Reserved)
        {
            m_PowerReceiverCapabilitiesObj[0] = (byte)i_Byte0_Reserved;
            return true;
        }
        public bool add_B1_B2_Reserved(uint i_Byte1_2_Reserved)
        {
            // Big-endian: 0x0102 stores 0x01 in byte 1 and 0x02 in byte 2.
            m_PowerReceiverCapabilitiesObj[1] = (byte)((i_Byte1_2_Reserved >> 8) & 0xFF);
            m_PowerReceiverCapabilitiesObj[2] = (byte)(i_Byte1_2_Reserved & 0xFF);
            return true;
        }
        public bool add_Reserved_B3_7_4(uint i_Byte3_Reserved)
        {
            // The value is not masked before the shift; the byte cast keeps only its low four
            // bits, in bits 7..4, so 0x1F becomes 0xF0.
            m_PowerReceiverCapabilitiesObj[3] = (byte)(m_PowerReceiverCapabilitiesObj[3] | (i_Byte3_Reserved << 4));
            return true;
        }
        public bool add_MinimumChargingPowerLevel_B3_0_3(uint i_Byte3_minimumChargingPowerLevel)
        {
            m_PowerReceiverCapabilitiesObj[3] = (byte)(m_PowerReceiverCapabilitiesObj[3] | (i_Byte3_minimumChargingPowerLevel & 0x0F));
            return true;
        }
        public bool add_ReservedB4_B_0_7(uint iByte4_reserved)
        {
            m_PowerReceiverCapabilitiesObj[4] = (byte)iByte4_reserved;
            return true;
        }
        public bool add_B5_ConcurrentDataStreams(uint i_Byte5_7_5_ConcurrentDataStreams)
        {
            // Shift binds tighter than OR, so the masked 3-bit value lands in bits 7..5; 5 gives
            // 0xA0.
            m_PowerReceiverCapabilitiesObj[5] = (byte)(m_PowerReceiverCapabilitiesObj[5] | (i_Byte5_7_5_ConcurrentDataStreams & 0x07) << 5);
            return true;
        }
        public bool add_B5_DataStreamBufferSize(uint i_Byte5_4_2_DataStreamBufferSize)
        {
            // Bits 4..2: a value of 3 ORs in 0x0C.
            m_PowerReceiverCapabilitiesObj[5] = (byte)(m_PowerReceiverCapabilitiesObj[5] | (i_Byte5_4_2_DataStreamBufferSize & 0x07) << 2);
            return true;
        }
        public bool add_B5_1_0_Reserved(uint i_Byte5_1_0_Reserved)
        {
            m_PowerReceiverCapabilitiesObj[5] = (byte)(m_PowerReceiverCapabilitiesObj[5] | (i_Byte5_1_0_Reserved & 0x03));
            return true;
        }
        public bool add_B6_Reserved(uint i_Byte6_7_0_Reserved)
        {
            // ORs the whole low byte, so any bits already in byte 6 remain.
            m_PowerReceiverCapabilitiesObj[6] = (byte)(m_PowerReceiverCapabilitiesObj[6] | (byte)i_Byte6_7_0_Reserved);
            return true;
        }
        public bool add_B7_Mfg_Reserved(uint i_byte7_reserved)
        {
            m_PowerReceiverCapabilitiesObj[7] = (byte)i_byte7_reserved;
            return true;
        }
        public void ClearPayloadData()
        {
            m_PowerReceiverCapabilitiesObj = new byte[8];
        }
    }
}
