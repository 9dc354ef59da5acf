/*
 * Fills a nine-byte payload for header 0x88 by whole-byte assignments. Byte 0 is a reserved byte,
 * bytes 1-2 a 16-bit value high byte first, and bytes 3-8 come from a single integer.
 */
namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    public class Power_Loss_Accounting_2_Parameters
    {
        public byte Header;
        public byte[] Pla_2 = new byte[9];


        public Power_Loss_Accounting_2_Parameters()
        {
            Header = 0x88;
            Pla_2 = new byte[9];
        }


        public bool Add_B0_b0_7_Reserved(uint iByte_Bit0_7)
        {
            Pla_2[0] = (byte)(iByte_Bit0_7 & 0xFF);
            return true;
        }


        public bool Add_B1_B2_2_gb_coil_Rx_pla2(uint iByte_1_2)
        {
            // Big-endian split of the low 16 bits: 0x1234 gives 0x12 and 0x34.
            Pla_2[1] = (byte)((iByte_1_2 >> 8) & 0xFF);
            Pla_2[2] = (byte)(iByte_1_2 & 0xFF);
            return true;
        }

        public bool Add_B3_B8_Reserved(uint iByte_Bit0_7)
        {
            // Bytes 3-4 take the low 16 bits and bytes 5-8 the whole 32 bits, each high byte
            // first. 0x11223344 fills bytes 3-8 with 33 44 11 22 33 44.
            Pla_2[3] = (byte)((iByte_Bit0_7 >> 8) & 0xFF);
            Pla_2[4] = (byte)(iByte_Bit0_7 & 0xFF);
            Pla_2[5] = (byte)((iByte_Bit0_7 >> 24) & 0xFF);
            Pla_2[6] = (byte)((iByte_Bit0_7 >> 16) & 0xFF);
            Pla_2[7] = (byte)((iByte_Bit0_7 >> 8) & 0xFF);
            Pla_2[8] = (byte)(iByte_Bit0_7 & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            Pla_2 = new byte[9];
        }
    }
}
