/*
 * Builds a two-byte payload for header 0x23. Each byte is six reserved bits over a two-bit field:
 * status in byte 0 and an error code in byte 1. All four setters OR into their byte.
 */
namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    public class Mode_Select_Status
    {
        public byte Header;
        public byte[] MSS = new byte[2];

        public Mode_Select_Status()
        {
            Header = 0x23;
            MSS = new byte[2];
        }

        public bool Add_B0_b2_7_Reserved(uint iByte_Bit2_7)
        {
            iByte_Bit2_7 &= 0x3F; // 6 bits (0x3F = 0b00111111)
            // Moves the reserved bits to positions 2-7; 0x3F gives 0xFC.
            iByte_Bit2_7 <<= 2;
            MSS[0] = (byte)(MSS[0] | iByte_Bit2_7);
            return true;
        }

        public bool Add_B0_b0_1_Status(uint iByte_Bit0_1)
        {
            iByte_Bit0_1 &= 0x03; // 2 bits (0x03 = 0b00000011)
            // Status 1 with no reserved bits leaves byte 0 at 0x01.
            MSS[0] = (byte)(MSS[0] | iByte_Bit0_1);
            return true;
        }


        public bool Add_B1_b2_7_Reserved(uint iByte_Bit2_7)
        {
            iByte_Bit2_7 &= 0x3F; // 6 bits (0x3F)
            iByte_Bit2_7 <<= 2;
            MSS[1] = (byte)(MSS[1] | iByte_Bit2_7);
            return true;
        }

        public bool Add_B1_b0_1_ErrCode(uint iByte_Bit0_1)
        {
            iByte_Bit0_1 &= 0x03; // 2 bits (0x03)
            // Input 6 (0b110) keeps 0b10, so byte 1 gets 0x02.
            MSS[1] = (byte)(MSS[1] | iByte_Bit0_1);
            return true;
        }

        public void ClearPayloadData()
        {
            // Allocates fresh storage; a previously fetched MSS array keeps its old bytes.
            MSS = new byte[2];
        }
    }
}
