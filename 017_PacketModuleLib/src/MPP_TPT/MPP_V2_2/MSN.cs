/*
 * Builds a one-byte payload for header 0x13: reserved bits 5-7, a two-bit main mode in bits 3-4
 * and reserved bits 0-2. All three setters OR into the same byte.
 */
namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    public class MSN
    {
        public byte Header;
        public byte[] MSNObj = new byte[1];

        public MSN()
        {
            Header = 0x13;
            MSNObj = new byte[1];
        }

        public bool Add_B0_b5_7_Reserved(uint iByte_Bit5_7)
        {
            iByte_Bit5_7 &= 0x07;
            iByte_Bit5_7 <<= 5;
            // Three bits to positions 5-7; input 7 gives 0xE0.
            MSNObj[0] = (byte)(MSNObj[0] | iByte_Bit5_7);
            return true;
        }

        public bool AddMainModeVal(uint mainModeValue)
        {
            // Mode is masked to two bits then shifted to bits 3-4: mode 2 gives 0x10 and mode 6
            // also gives 0x10.
            MSNObj[0] = (byte)(MSNObj[0] | ((mainModeValue & 0x3) << 3));
            return true;
        }

        public bool Add_B0_b0_2_Reserved(uint iByte_Bit0_2)
        {
            iByte_Bit0_2 &= 0x07;
            // Fills bits 0-2 under the mode field.
            MSNObj[0] = (byte)(MSNObj[0] | iByte_Bit0_2);
            return true;
        }

        public void ClearPayloadData()
        {
            MSNObj = new byte[1];
        }
    }
}
