using System;

namespace PacketModuleLib.MPP_TPT
{
    /// <summary>
    /// Section 6.3.4.2.4 ECAP_TPT packet
    /// The ECAPs are defined in the main packet set documentation.
    /// </summary>
    public class ECAP_TPT
    {
        /// <summary>
        /// Prepared Packet
        /// </summary>
        private byte[] m_PowerTransmitterCapabilitiesObj;
        
        /// <summary>
        /// ECapHeader
        /// </summary>
        public byte Header;

        /// <summary>
        /// The payload is nine zero bytes. Every setter ORs into this, except the selector setter
        /// and the byte 7-8 setter, which assign.
        /// </summary>
        public ECAP_TPT()
        {
            Header = 0x8F;
            this.m_PowerTransmitterCapabilitiesObj = new byte[9];

        }

        /// <summary>
        /// Get Prepared Payload
        /// </summary>
        public byte[] GetECAPPayload
        {
            // Returns the live array, not a copy. Later setter calls show up through a reference
            // taken earlier, but ClearPayloadData swaps in a new array.
            get { return m_PowerTransmitterCapabilitiesObj; }
        }

        /// <summary>
        /// Adds Byte_0_Bit_7_4 value to Preapaird ECAP_TPT packet packet.
        /// </summary>
        /// <param name="i_Bytes1_7_4_Selector">
        /// =0: Sender does not support safety and control data protocol 
        /// = 1: Sender supports safety and control data protocol –Legacy Protocol Version
        /// = 2–7: Reserved
        /// </param>
        /// <returns></returns>
        public bool add_B0_7_4_Selector(uint i_Bytes1_7_4_Selector)
        {
            // Assigns the whole of byte 0 and clears the low nibble. Call this before
            // add_B0_3_0_Reserved, or the reserved bits are lost. The value is cut to three bits,
            // so 5 gives 0x50.
            this.m_PowerTransmitterCapabilitiesObj[0] = (byte)((i_Bytes1_7_4_Selector & 0x07) << 4);
            return true;
        }

        /// <summary>
        /// Add 0_b3_0_reserved
        /// </summary>
        /// <param name="i_Bytes1_3_0_reserved">Reserved</param>
        /// <returns></returns>
        public bool add_B0_3_0_Reserved(uint i_Bytes1_3_0_reserved)
        {
            // ORs into the low nibble and keeps the selector that add_B0_7_4_Selector placed in
            // the high nibble.
            this.m_PowerTransmitterCapabilitiesObj[0] = (byte)(this.m_PowerTransmitterCapabilitiesObj[0] | (byte)(i_Bytes1_3_0_reserved & 0x0F));
            return true;
        }

        /// <summary>
        /// Byte 1 bit 2-7, Reserved
        /// </summary>
        /// <param name="iBit_2_7_Reserved">
        /// Reserved Shall be set to 0.
        /// </param>
        /// <returns></returns>
        public bool add_B1_2_7_Reserved(uint iBit_2_7_Reserved)
        {
            // Three bits of the value are moved up to bits 2-4 of byte 1. Bits 0-1 hold the top of
            // PotentialLoadPower.
            iBit_2_7_Reserved = (iBit_2_7_Reserved & 0x07) << 2;
            this.m_PowerTransmitterCapabilitiesObj[1] = (byte)(this.m_PowerTransmitterCapabilitiesObj[1] | iBit_2_7_Reserved);
            return true;
        }

        /// <summary>
        /// Add PotentialLoadPower
        /// Byte 1, Bit 0-1, Byte 2, Bit 0-7
        /// </summary>
        /// <param name="iBit_potential_load_Power">
        /// The PTx potential maximum load power is defined as 0.5 × the product of the actual current and actual voltage limit settings.
        /// If the PTx has set the current limit well below the nominal required for the maximum voltage limit, then the PotentialLoadPower reflects the lower value.
        /// </param>
        /// <returns></returns>
        public bool addB1_B2_potentialloadpower(uint iBit_potential_load_Power)
        {
            // The field is 10 bits wide. Bits 8-9 go into bits 0-1 of byte 1 and the low eight
            // bits fill byte 2. For example, 0x2A5 sets byte 1 |= 0x02 and byte 2 = 0xA5. Bits
            // above 9 are dropped.
            this.m_PowerTransmitterCapabilitiesObj[1] = (byte)(this.m_PowerTransmitterCapabilitiesObj[1] | (byte)((iBit_potential_load_Power >> 8) & 0x03));
            // Byte 2 is overwritten, so only the last call's low byte remains.
            this.m_PowerTransmitterCapabilitiesObj[2] = (byte)(iBit_potential_load_Power & 0xFF);
            return true;
        }

        /// <summary>
        /// Byte 3 bit 2-7, Reserved
        /// </summary>
        /// <param name="iBit_2_7_Reserved">
        /// Reserved Shall be set to 0.
        /// </param>
        /// <returns></returns>
        public bool add_B3_2_7_Reserved(uint iBit_2_7_Reserved)
        {
            // Same packing as the byte 1 reserved setter. The bits land at positions 2-4, above
            // the two high bits of NegotiableLoadPower.
            iBit_2_7_Reserved = (iBit_2_7_Reserved & 0x07) << 2;
            this.m_PowerTransmitterCapabilitiesObj[3] = (byte)(this.m_PowerTransmitterCapabilitiesObj[3] | iBit_2_7_Reserved);
            return true;
        }

        /// <summary>
        /// Add Negotiable Load Power
        /// Byte 3, Bit 0-1, Byte 4, Bit 0-7
        /// </summary>
        /// <param name="iBit_Negotiable_load_Power">
        /// The PTx negotiable maximum load power is defined as 0.5 × the product of the actual current and actual voltage limit settings.
        /// If the PTx has set the current limit well below the nominal required for the maximum voltage limit, then the NegotiableLoadPower reflects the lower value.
        /// </param>
        /// <returns></returns>
        public bool addB3_B4_NegotiableloadPower(uint iBit_Negotiable_load_Power)
        {
            // The same 10-bit split as PotentialLoadPower, into bits 0-1 of byte 3 and all of byte
            // 4. For example, 0x3FF gives 0x03 and 0xFF.
            this.m_PowerTransmitterCapabilitiesObj[3] = (byte)(this.m_PowerTransmitterCapabilitiesObj[3] | (byte)((iBit_Negotiable_load_Power >> 8) & 0x03));
            this.m_PowerTransmitterCapabilitiesObj[4] = (byte)(iBit_Negotiable_load_Power & 0xFF);
            return true;
        }

        /// <summary>
        /// Byte 5 bit 0-3, PowerLimitReason
        /// </summary>
        /// <param name="iBit_0_3_PowerlimitReason">
        /// 0: no specific reason or limitation
        /// 1: maximum power delivery duration reached
        /// 2: system temperature reached
        /// 3: coil temperature reached
        /// 4: energy storage temperature reached
        /// 5: battery temperature reached
        /// 6–15:reserved
        /// </param>
        /// <returns></returns>
        public bool add_B5_0_3_PowerLimitReaseon(uint iBit_0_3_PowerlimitReason)
        {
            // Cut to four bits, so 16 becomes 0 and reason codes stay in the range 0-15.
            iBit_0_3_PowerlimitReason = iBit_0_3_PowerlimitReason & 0x0F;
            this.m_PowerTransmitterCapabilitiesObj[5] = (byte)(this.m_PowerTransmitterCapabilitiesObj[5] | iBit_0_3_PowerlimitReason);
            return true;
        }

        /// <summary>
        /// Byte 5, bit 4-7, Reserved
        /// </summary>
        /// <param name="iBit_4_7_Reserved">
        /// Reserved Shall be set to 0.
        /// </param>
        /// <returns></returns>
        public bool add_B5_4_7_Reserved(uint iBit_4_7_Reserved)
        {
            // Three bits of the value are moved to bits 4-6, above the PowerLimitReason nibble.
            iBit_4_7_Reserved = (iBit_4_7_Reserved & 0x07) << 4;
            this.m_PowerTransmitterCapabilitiesObj[5] = (byte)(this.m_PowerTransmitterCapabilitiesObj[5] | iBit_4_7_Reserved);
            return true;
        }

        /// <summary>
        /// Add bo-3_concurrentdatastreams into Byte 6, Bits 0,1,2 
        /// </summary>
        /// <param name="iBit_0_2_concurrent_Data_streams">
        /// Support for concurrent data streams. 
        /// =0: Not supported (default). Must have a simple packet communication architecture 
        /// =1 thru 7: Supported (support includes sending and receiving concurrent data streams).
        /// </param>
        /// <returns></returns>
        public bool add_B6_0_2_ConcurrentDataStreams(uint iBit_0_2_concurrent_Data_streams)
        {
            // Cut to three bits (0-7). The result is ORed into the low bits of byte 6, next to the
            // buffer size field.
            iBit_0_2_concurrent_Data_streams = (iBit_0_2_concurrent_Data_streams & 0x07);
            this.m_PowerTransmitterCapabilitiesObj[6] = (byte)(this.m_PowerTransmitterCapabilitiesObj[6] | iBit_0_2_concurrent_Data_streams);
            return true;
        }

        /// <summary>
        /// Byte 6 bit 3-5, Buffer size
        /// </summary>
        /// <param name="iBit_3_5_Buffer_Size">
        /// Buffer size.
        /// </param>
        /// <returns></returns>
        public bool add_B6_3_5_Buffer_size(uint iBit_3_5_Buffer_Size)
        {
            // Three bits are moved to bits 3-5. For example, 5 becomes 0x28.
            iBit_3_5_Buffer_Size = (iBit_3_5_Buffer_Size & 0x07) << 3;
            this.m_PowerTransmitterCapabilitiesObj[6] = (byte)(this.m_PowerTransmitterCapabilitiesObj[6] | iBit_3_5_Buffer_Size);
            return true;
        }

        /// <summary>
        /// Byte 6 bit 6-7, Reserved
        /// </summary>
        /// <param name="iBit_7_6_Reserved">
        /// Reserved Shall be set to 0.
        /// </param>
        /// <returns></returns>
        public bool add_B6_6_7_Reserved(uint iBit_7_6_Reserved)
        {
            // After the shift, bit 2 of the value would reach bit 8. The byte cast drops it, so
            // only value bits 0-1 reach bits 6-7.
            iBit_7_6_Reserved = (iBit_7_6_Reserved & 0x07) << 6;
            this.m_PowerTransmitterCapabilitiesObj[6] = (byte)(this.m_PowerTransmitterCapabilitiesObj[6] | iBit_7_6_Reserved);
            return true;
        }
        
        /// <summary>
        /// Byte 7-8 Reserved
        /// </summary>
        /// <param name="iByte1_2">
        /// Reserved Shall be set to 0.
        /// </param>
        /// <returns></returns>
        public bool Add_B7_B8_Reserved(uint iByte1_2)
        {
            // Stored big-endian and assigned, not ORed. For example, 0x0102 gives byte 7 = 0x01
            // and byte 8 = 0x02.
            this.m_PowerTransmitterCapabilitiesObj[7] = (byte)((iByte1_2 >> 8) & 0xff);
            this.m_PowerTransmitterCapabilitiesObj[8] = (byte)((iByte1_2 >> 0) & 0xff);
            return true;
        }

        /// <summary>
        /// To Clear Payload Data
        /// </summary>
        public void ClearPayloadData()
        {
            // A new zeroed array. References returned earlier by GetECAPPayload still point to the
            // old one.
            this.m_PowerTransmitterCapabilitiesObj = new byte[9];
        }
    }
}
