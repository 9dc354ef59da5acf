/*
 * Builds a five-byte payload for header 0x5A. Bytes 0-2 are packed from small bit fields, and each
 * of those setters ORs its masked, shifted value into the byte. Bytes 3-4 are one 16-bit reserved
 * value stored high byte first. The OR setters cannot clear a bit once set, so an object reused
 * across packets needs ClearPayloadData first. The bit positions in each byte do not overlap, so
 * within one packet the setters can be called in any order.
 */
namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    public class Mode_Cap
    {
        public byte Header;
        public byte[] MC = new byte[5];

        public Mode_Cap()
        {
            Header = 0x5A;
            MC = new byte[5];
        }

        public bool Add_B0_b5_7_Reserved(uint iByte_Bit5_7)
        {
            // Three bits to positions 5-7; 7 gives 0xE0.
            iByte_Bit5_7 &= 0x07;
            iByte_Bit5_7 <<= 5;
            MC[0] = (byte)(MC[0] | iByte_Bit5_7);
            return true;
        }

        public bool Add_B0_b3_4_ActiveMainMode(uint iByte_Bit3_4)
        {
            // Two-bit main mode in bits 3-4; main mode 2 with ActiveAux 1 makes byte 0 0x11.
            iByte_Bit3_4 &= 0x03;
            iByte_Bit3_4 <<= 3;
            MC[0] = (byte)(MC[0] | iByte_Bit3_4);
            return true;
        }

        public bool Add_B0_b1_2_Reserved(uint iByte_Bit1_2)
        {
            // Fills bits 1-2, the only gap between the main mode and bit 0.
            iByte_Bit1_2 &= 0x03;
            iByte_Bit1_2 <<= 1;
            MC[0] = (byte)(MC[0] | iByte_Bit1_2);
            return true;
        }

        public bool Add_B0_b0_ActiveAux(uint iByte_Bit0)
        {
            // Keeps only the lowest input bit, so 2 sets nothing and 3 sets bit 0.
            iByte_Bit0 &= 0x01;
            MC[0] = (byte)(MC[0] | iByte_Bit0);
            return true;
        }

        // --- B1 Added Methods ---

        public bool Add_B1_b6_7_Reserved(uint iByte_Bit6_7)
        {
            // Byte 1 is laid out as reserved bits 6-7, NPM_Aux bit 5, NPM bit 4, reserved bits
            // 2-3, CPM_AUX bit 1 and CPM bit 0.
            iByte_Bit6_7 &= 0x03;
            iByte_Bit6_7 <<= 6;
            MC[1] = (byte)(MC[1] | iByte_Bit6_7);
            return true;
        }

        public bool Add_B1_b5_NPM_Aux(uint iByte_Bit5)
        {
            iByte_Bit5 &= 0x01;
            iByte_Bit5 <<= 5;
            // Setting NPM_Aux and NPM together gives 0x30.
            MC[1] = (byte)(MC[1] | iByte_Bit5);
            return true;
        }

        public bool Add_B1_b4_NPM(uint iByte_Bit4)
        {
            iByte_Bit4 &= 0x01;
            iByte_Bit4 <<= 4;
            MC[1] = (byte)(MC[1] | iByte_Bit4);
            return true;
        }

        public bool Add_B1_b2_3_Reserved(uint iByte_Bit2_3)
        {
            iByte_Bit2_3 &= 0x03;
            iByte_Bit2_3 <<= 2;
            MC[1] = (byte)(MC[1] | iByte_Bit2_3);
            return true;
        }

        public bool Add_B1_b1_CPM_AUX(uint iByte_Bit1)
        {
            iByte_Bit1 &= 0x01;
            // CPM_AUX and CPM together give 0x03.
            iByte_Bit1 <<= 1;
            MC[1] = (byte)(MC[1] | iByte_Bit1);
            return true;
        }

        public bool Add_B1_b0_CPM(uint iByte_Bit0)
        {
            iByte_Bit0 &= 0x01;
            MC[1] = (byte)(MC[1] | iByte_Bit0);
            return true;
        }

        // --- B2 Added Methods ---

        public bool Add_B2_b6_7_Reserved(uint iByte_Bit6_7)
        {
            // Byte 2 is laid out as reserved bits 6-7, HPM_Aux bit 5, HPM bit 4, reserved bits 1-3
            // and LLPM bit 0.
            iByte_Bit6_7 &= 0x03;
            iByte_Bit6_7 <<= 6;
            MC[2] = (byte)(MC[2] | iByte_Bit6_7);
            return true;
        }
        public bool Add_B2_b5_HPM_Aux(uint iByte_Bit5)
        {
            iByte_Bit5 &= 0x01;
            iByte_Bit5 <<= 5;
            MC[2] = (byte)(MC[2] | iByte_Bit5);
            return true;
        }

        public bool Add_B2_b4_HPM(uint iByte_Bit4)
        {
            iByte_Bit4 &= 0x01;
            iByte_Bit4 <<= 4;
            MC[2] = (byte)(MC[2] | iByte_Bit4);
            return true;
        }

        public bool Add_B2_b1_3_Reserved(uint iByte_Bit1_3)
        {
            // Three reserved bits at positions 1-3; 7 gives 0x0E.
            iByte_Bit1_3 &= 0x07;
            iByte_Bit1_3 <<= 1;
            MC[2] = (byte)(MC[2] | iByte_Bit1_3);
            return true;
        }

        public bool Add_B2_b0_LLPM(uint iByte_Bit0)
        {
            iByte_Bit0 &= 0x01;
            // LLPM takes bit 0; with HPM it makes byte 2 0x11.
            MC[2] = (byte)(MC[2] | iByte_Bit0);
            return true;
        }
        // --- B3,B4 Added Methods ---

        public bool Add_B3_Reserved(uint iByte_3_4)
        {
            // Assigns both bytes from the low 16 bits: 0x1234 gives 0x12 then 0x34.
            MC[3] = (byte)((iByte_3_4 >> 8) & 0xFF);
            MC[4] = (byte)(iByte_3_4 & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            MC = new byte[5];
        }
    }
}
