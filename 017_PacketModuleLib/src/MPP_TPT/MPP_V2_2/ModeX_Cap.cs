/*
 * Builds a twelve-byte payload for header 0xA0 as four groups of three bytes, in the method names'
 * order: CPM, LPM, NPM and HPM. Each group is two voltage reference bytes followed by a mode byte.
 * Every setter assigns a whole byte, so call order does not matter, repeated calls overwrite, and
 * values above 0xFF keep only the low eight bits. ClearPayloadData swaps in a new zeroed array
 * rather than zeroing the old one.
 */
namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    public class ModeX_Cap
    {
        public byte Header;
        public byte[] MXC = new byte[12];

        public ModeX_Cap()
        {
            Header = 0xA0;
            MXC = new byte[12];
        }

        public bool Add_B0_b7_0_CPMVoltageRef0(uint iByte_Bit_7_0)
        {
            // Byte 0 opens the CPM group; 0x1FF stores 0xFF.
            MXC[0] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        public bool Add_B1_b7_0_CPMVoltageRef1(uint iByte_Bit_7_0)
        {
            MXC[1] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        public bool Add_B2_b7_0_Continuous_Power_Mode(uint iByte_Bit_7_0)
        {
            MXC[2] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        /// <summary>
        /// Byte 3 opens the LPM group.
        /// </summary>
        public bool Add_B3_b7_0_LPMVoltageRef0(uint iByte_Bit_7_0)
        {
            MXC[3] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        public bool Add_B4_b7_0_LPMVoltageRef1(uint iByte_Bit_7_0)
        {
            MXC[4] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        public bool Add_B5_b7_0_Low_Power_Mode(uint iByte_Bit_7_0)
        {
            MXC[5] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        /// <summary>
        /// Byte 6 opens the NPM group.
        /// </summary>
        public bool Add_B6_b7_0_NPMVoltageRef0(uint iByte_Bit_7_0)
        {
            MXC[6] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        public bool Add_B7_b7_0_NPMVoltageRef1(uint iByte_Bit_7_0)
        {
            MXC[7] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        public bool Add_B8_b7_0_Nominal_Power_Mode(uint iByte_Bit_7_0)
        {
            MXC[8] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        /// <summary>
        /// Byte 9 opens the HPM group; bytes 10 and 11 complete it.
        /// </summary>
        public bool Add_B9_b7_0_HPMVoltageRef0(uint iByte_Bit_7_0)
        {
            MXC[9] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        public bool Add_B10_b7_0_HPMVoltageRef1(uint iByte_Bit_7_0)
        {
            MXC[10] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }

        public bool Add_B11_b7_0_High_Power_Mode(uint iByte_Bit_7_0)
        {
            MXC[11] = (byte)(iByte_Bit_7_0 & 0xFF);
            return true;
        }


        public void ClearPayloadData()
        {
            MXC = new byte[12];
        }
    }
}
