namespace PacketModuleLib.MPP_TPT
{
    /// <summary>
    /// Section 6.3.4.5.2 PowerLossAccountingParametersTPT packet.
    /// Optional MPP packet used to send calibration factors to the receiver for the purpose of improved PTU accuracy. 
    /// It is sent in the PeriodicDataStreams data stream.
    /// </summary>
    public class PowerLossAccountingParametersTPT
    {
        /// <summary>
        /// Five-byte payload: byte 0, a 16-bit field in bytes 1-2, and a 16-bit field in bytes 3-4.
        /// </summary>
        private byte[] m_PowerLossAccountingParametersPacketObj;
        public byte Header;

        public PowerLossAccountingParametersTPT()
        {
            // The constructor sets both the header and a zeroed payload.
            this.Header = 0x5F;
            this.m_PowerLossAccountingParametersPacketObj = new byte[5];
        }
        
        /// <summary>
        /// Returns the live array, not a copy.
        /// </summary>
        public byte[] GetPowerLossAccountingParametersPacketPayload
        {
            get { return m_PowerLossAccountingParametersPacketObj; }
        }

        /// <summary>
        /// The byte cast keeps only the low eight bits, so 0x1FF gives 0xFF.
        /// </summary>
        public bool Add_B0_Reserved(uint iByte0)
        {
            this.m_PowerLossAccountingParametersPacketObj[0] = (byte)(iByte0 >> 0);
            return true;
        }

        /// <summary>
        /// Big-endian 16-bit value. For example, 0xABCD gives byte 1 = 0xAB and byte 2 = 0xCD. Bits
        /// above 15 are dropped.
        /// </summary>
        public bool Add_B1_B2_G_coil_RX(uint iByte1_2)
        {
            this.m_PowerLossAccountingParametersPacketObj[1] = (byte)((iByte1_2 >> 8) & 0xFF);
            this.m_PowerLossAccountingParametersPacketObj[2] = (byte)((iByte1_2 >> 0) & 0xFF);
            return true;
        }

        /// <summary>
        /// Big-endian and assigned, with the same layout as bytes 1-2.
        /// </summary>
        public bool Add_B3_B4_Reserved(uint iByte1_2)
        {
            this.m_PowerLossAccountingParametersPacketObj[3] = (byte)((iByte1_2 >> 8) & 0xFF);
            this.m_PowerLossAccountingParametersPacketObj[4] = (byte)((iByte1_2 >> 0) & 0xFF);
            return true;
        }

        /// <summary>
        /// To Clear Payload Data
        /// </summary>
        public void ClearPayloadData()
        {
            // A fresh zero array. Earlier references from the getter keep the old data.
            this.m_PowerLossAccountingParametersPacketObj = new byte[5];
        }
    }
}
