namespace PacketModuleLib
{
    public class EndOfPower
    {
        byte[] m_EndOfPowerPacketObj;
        public byte[] GetEndOfpowerPayload
        {
            get { return m_EndOfPowerPacketObj; }

        }
        public EndOfPower()
        {
            m_EndOfPowerPacketObj = new byte[1];
        }

        //This function construct B0 end of power packet selector
        public bool Add_B0_EndOfPower_Selector(uint iBit_7_4_Selector)
        {
            // Only the low 4 bits are kept and moved to bits 7..4, so a selector of 0x1A is stored
            // as 0xA0.
            uint iLocalVar = (iBit_7_4_Selector & 0X0F) << 4;
            uint iByte0 = m_EndOfPowerPacketObj[0]; //Reading byte0 of end of power object
            // The value is ORed in, so calling this twice without clearing keeps bits from both
            // calls.
            m_EndOfPowerPacketObj[0] = (byte)(iByte0 | iLocalVar); // Locally updated and stored into object
            return true;
        }

        //This function construct B0 end of power reason
        public bool Add_B0_EndOfPower_Reason(uint iBit_3_0_Reason)
        {
            // Only bits 3..0 are kept and ORed into byte 0, leaving the selector bits unchanged.
            iBit_3_0_Reason = iBit_3_0_Reason & 0X0F;
            m_EndOfPowerPacketObj[0] = (byte)(m_EndOfPowerPacketObj[0] | iBit_3_0_Reason); // Locally updated and stored into object
            return true;
        }

        //This method is used to clear all the buffered raw packet data
        public void ClearPayloadData()
        {
            // Replacing the array leaves any array already taken from the getter with its old
            // contents.
            m_EndOfPowerPacketObj = new byte[1];
        }
    }
}
