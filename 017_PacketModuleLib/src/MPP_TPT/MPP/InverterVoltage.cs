namespace PacketModuleLib.MPP_TPT.MPP
{
    /// <summary>
    /// Builds a three-byte payload for header 0x3F: a selector byte, two reserved bits, and a
    /// 14-bit value in bytes 1-2. Byte 1 is ORed by two setters, so reuse requires
    /// ClearPayloadData.
    /// </summary>
    public class InverterVoltage
    {
        private byte[] m_INVPacketObj;
        public byte Header;

        public byte[] GetInvPayload
        {
            get { return m_INVPacketObj; }
        }

        public InverterVoltage()
        {
            Header = 0x3F;
            m_INVPacketObj = new byte[3];
        }

        public bool AddSelector(uint i_Bytes0_Selector)
        {
            // Overwrites byte 0 outright with the low eight bits.
            m_INVPacketObj[0] = (byte)(i_Bytes0_Selector & 0xFF);
            return true;
        }

        public bool AddReservedB1(uint reservedByte)
        {
            // Two reserved bits occupy bits 6-7 of byte 1; input 3 ORs in 0xC0.
            m_INVPacketObj[1] = (byte)(m_INVPacketObj[1] | (((reservedByte & 0x03) << 6) & 0xFF));
            return true;
        }

        public bool AddVinvValue(uint vinvValue)
        {
            // A 14-bit value: bits 8-13 fill the low six bits of byte 1 and bits 0-7 go to byte 2.
            // 0x1234 gives 0x12 and 0x34. Anything above 0x3FFF loses its top bits.
            m_INVPacketObj[1] = (byte)(m_INVPacketObj[1] | ((vinvValue >> 8) & 0x3F));
            m_INVPacketObj[2] = (byte)(vinvValue & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_INVPacketObj = new byte[3];
        }
    }
}
