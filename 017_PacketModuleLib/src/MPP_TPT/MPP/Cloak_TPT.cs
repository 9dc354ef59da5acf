/*
 * Builds a one-byte payload for header 0x1E from two nibbles: a selector in bits 4-7 and a reason
 * in bits 0-3. Both setters OR into the byte, so call ClearPayloadData before reusing an object.
 */
namespace PacketModuleLib.MPP_TPT.MPP
{
    public class Cloak_TPT
    {
        public byte Header;
        public byte[] CloakPayload = new byte[1];

        public Cloak_TPT()
        {
            Header = 0x1E; //00011110
            CloakPayload = new byte[1]; // Initialize with length 1
        }

        public bool Add_B0_b4_7_Selector(uint iByte_Bit4_7)
        {
            // Masking before the shift keeps the selector out of the reason nibble; selector 3
            // with reason 5 gives 0x35.
            iByte_Bit4_7 &= 0x0F;
            iByte_Bit4_7 <<= 4;
            CloakPayload[0] = (byte)(CloakPayload[0] | iByte_Bit4_7);
            return true;
        }

        public bool Add_B0_b0_3_Reason(uint iByte_Bit0_3)
        {
            iByte_Bit0_3 &= 0x0F;
            // ORing means a second call without clearing merges bits; reason 1 then 2 leaves 0x03.
            CloakPayload[0] = (byte)(CloakPayload[0] | iByte_Bit0_3);
            return true;
        }

        public void ClearPayloadData()
        {
            CloakPayload = new byte[1];
        }
    }
}
