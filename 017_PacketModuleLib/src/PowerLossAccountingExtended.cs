namespace PacketModuleLib
{
    public class PowerLossAccountingExtended
    {
        byte[] m_PlaxPacketObj;
        public byte[] GetPlaxPayload
        {
            get { return m_PlaxPacketObj; }

        }

        /// <summary>
        /// The payload is six bytes, received power, Prect and Vrect, two bytes each and
        /// big-endian.
        /// </summary>
        public PowerLossAccountingExtended()
        {
            m_PlaxPacketObj = new byte[6];
        }

        //This function construct PLAX packet pwr rcvd
        public bool Add_B0_1_PLAX_ReceivedPower(uint iByte0_1_ReceivedPower)
        {
            // The value is stored big-endian; only the low 16 bits are kept, so 0x12345 is stored
            // as 0x23, 0x45.
            m_PlaxPacketObj[0] = (byte)(iByte0_1_ReceivedPower >> 8 & 0xFF); //copy MSB of Power rcvd
            m_PlaxPacketObj[1] = (byte)(iByte0_1_ReceivedPower & 0xFF); //copy LSB of Power rcvd
            return true;
        }

        //This function construct PLAX packet Prect
        public bool Add_B2_3_PLAX_Prect(uint iByte2_3_Prect)
        {
            m_PlaxPacketObj[2] = (byte)(iByte2_3_Prect >> 8 & 0xFF); //copy MSB of Prect
            m_PlaxPacketObj[3] = (byte)(iByte2_3_Prect & 0xFF); //copy LSB of Prect
            return true;
        }

        //This function construct PLAX packet Vrect
        public bool Add_B4_5_PLAX_Vrect(uint iByte4_5_Vrect)
        {
            m_PlaxPacketObj[4] = (byte)(iByte4_5_Vrect >> 8 & 0xFF); //copy MSB of Vrect
            m_PlaxPacketObj[5] = (byte)(iByte4_5_Vrect & 0xFF); //copy LSB of Vrect
            return true;
        }
        //This method is used to clear all the buffered raw packet data
        public void ClearPayloadData()
        {
            // Callers holding the old array from GetPlaxPayload do not see it cleared.
            m_PlaxPacketObj = new byte[6];
        }

    }
}
