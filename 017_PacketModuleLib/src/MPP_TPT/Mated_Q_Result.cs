/*
 * Holds a four-byte payload after the fixed 0x40 header: byte 0 packs a 2-bit value under six
 * upper bits, and bytes 1-3 carry a 24-bit value.
 */
namespace PacketModuleLib.MPP_TPT
{
    public class Mated_Q_Result
    {
        public byte Header;
        public byte[] GetMatedQResult=new byte[4]; //B0 : 0-1 bits = Foreign Object Detected; 2-7 Resrvd

        public Mated_Q_Result()
        {
            Header = 0x40;//It is fixed one byte header (0x40)
            GetMatedQResult = new byte[4];
        }


        #region "GeteSetMated_Q_Result"
        public bool Add_B0_b2_7_Reserved(uint iByte_Bit4_2)
        {
            // Assigns the whole of byte 0, so it must run before the bits 0-1 setter, which ORs
            // in.
            GetMatedQResult[0] = (byte)((iByte_Bit4_2 & 0x3F)<<2);
            return true;
        }

        public bool Add_B0_b0_1_ForeignObj(uint iByte_Bit0_1)
        {
            //Set the value
            GetMatedQResult[0] |= (byte)(iByte_Bit0_1 & 0x3);
            return true;
        }

        public bool Add_B1_3_Reserved(uint iByte_1_3)
        {
            // Writes the low 24 bits high byte first, dropping bits 24-31; 0x123456 gives 12 34
            // 56.
            GetMatedQResult[1] = (byte)((iByte_1_3 >>16) & 0xFF);
            GetMatedQResult[2] = (byte)((iByte_1_3 >> 8) & 0xFF);
            GetMatedQResult[3] = (byte)((iByte_1_3 ) & 0xFF);
            return true;
        }

        #endregion
        
        public void ClearPayloadData()
        {
            GetMatedQResult = new byte[4];
        }

    }



}
