/*
 * Packs three 11-bit values into a six-byte payload carrying a Header fixed at 0x61, each value
 * split across a byte pair. The value's top three bits go into bits 0-2 of the even byte, and its
 * low eight bits fill the following odd byte. Bits 3-7 of each even byte belong to a separate
 * reserved setter. Both setters for a pair OR into the even byte, so they can be called in either
 * order, while the odd byte is overwritten each time.
 */
using System;

namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    public class Gain_Measurement_Parameters
    {
        public byte Header;

        public byte[] GainMeasurementParameter = new byte[6];

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Gain_Measurement_Parameters()
        {
            Header = 0x61;
            GainMeasurementParameter = new byte[6];
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte_Bit3_7"></param>
        /// <returns></returns>
        public bool Add_B0_b3_7_Reserved(uint iByte_Bit3_7)
        {
            // Example: 0x1F fills bits 3-7 as 0xF8, leaving bits 0-2 free for the high bits from
            // Add_B1_B0_G_NPM_CO.
            iByte_Bit3_7 = (iByte_Bit3_7 & 0x1F) << 3;
            GainMeasurementParameter[0] = (Byte)(GainMeasurementParameter[0] | iByte_Bit3_7);
            return true;
        }

        /// <summary>
        /// Gain NPM CO
        /// </summary>
        /// <param name="iByte_G_NPM_CO"></param>
        /// <returns></returns>
        public bool Add_B1_B0_G_NPM_CO(uint iByte_G_NPM_CO)
        {
            // Example: 0x5A3 gives 0x05 for the shared byte 0 and 0xA3 for byte 1. Bits above 11
            // are masked off, so 0xFA3 yields 0x07 and 0xA3.
            Byte temp_2_8 = (Byte)((iByte_G_NPM_CO >> 8) & 0x7);
            Byte temp_9_16 = (Byte)(iByte_G_NPM_CO & 0xFF);
            GainMeasurementParameter[0] = (Byte)(GainMeasurementParameter[0] | temp_2_8);
            GainMeasurementParameter[1] = temp_9_16;
            return true;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte_Bit3_7"></param>
        /// <returns></returns>
        public bool Add_B2_b3_7_Reserved(uint iByte_Bit3_7)
        {
            iByte_Bit3_7 = (iByte_Bit3_7 & 0x1F) << 3;
            GainMeasurementParameter[2] = (Byte)(GainMeasurementParameter[2] | iByte_Bit3_7);
            return true;
        }

        /// <summary>
        /// Gain HPM CO
        /// </summary>
        /// <param name="iByte_G_HPM_CO"></param>
        /// <returns></returns>
        public bool Add_B3_B2_G_HPM_CO(uint iByte_G_HPM_CO)
        {
            // Same split as the byte 0/1 pair, targeting bytes 2 and 3.
            Byte temp_2_8 = (Byte)((iByte_G_HPM_CO >> 8) & 0x7);
            Byte temp_9_16 = (Byte)(iByte_G_HPM_CO & 0xFF);
            GainMeasurementParameter[2] = (Byte)(GainMeasurementParameter[2] | temp_2_8);
            GainMeasurementParameter[3] = temp_9_16;
            return true;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte_Bit3_7"></param>
        /// <returns></returns>
        public bool Add_B4_b3_7_Reserved(uint iByte_Bit3_7)
        {
            iByte_Bit3_7 = (iByte_Bit3_7 & 0x1F) << 3;
            GainMeasurementParameter[4] = (Byte)(GainMeasurementParameter[4] | iByte_Bit3_7);
            return true;
        }

        /// <summary>
        /// Gain CPM CO
        /// </summary>
        /// <param name="iByte_G_CPM_CO"></param>
        /// <returns></returns>
        public bool Add_B5_B4_G_CPM_CO(uint iByte_G_CPM_CO)
        {
            Byte temp_2_8 = (Byte)((iByte_G_CPM_CO >> 8) & 0x7);
            Byte temp_9_16 = (Byte)(iByte_G_CPM_CO & 0xFF);
            GainMeasurementParameter[4] = (Byte)(GainMeasurementParameter[4] | temp_2_8);
            GainMeasurementParameter[5] = temp_9_16;
            return true;
        }

        /// <summary>
        /// CLears the payload data
        /// </summary>
        public void ClearPayloadData()
        {
            // A new array zeroes all six bytes, which is the only way to undo bits ORed into the
            // even bytes.
            GainMeasurementParameter = new byte[6];
        }
    }
}
