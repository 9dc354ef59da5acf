/*
 * Builds a four-byte payload, paired with a Header byte fixed at 0x43, by OR-ing caller values
 * into bit ranges. Byte 0 takes a 3-bit status in bits 0-2 and a 5-bit reserved field in bits 3-7.
 * Byte 1 takes a single bit in bit 0 and a 7-bit reserved field above it. Bytes 2-3 take a 16-bit
 * value stored high byte first. Inputs are masked to their field width, so oversized values lose
 * high bits instead of spilling into neighbouring fields. Bits ORed into bytes 0 and 1 can only be
 * zeroed again by ClearPayloadData.
 */
using System;

namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    public class Calibration_Capabilities
    {
        public byte Header;

        public byte[] Calibrationcapabilities = new byte[4];

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Calibration_Capabilities()
        {
            Header = 0x43;
            Calibrationcapabilities = new byte[4];

        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte_Bit3_7"></param>
        /// <returns></returns>
        public bool Add_B0_b3_7_Reserved(uint iByte_Bit3_7)
        {
            // Example: 0x1F becomes 0xF8 and fills bits 3-7 only, while 0x20 masks to 0 and sets
            // nothing.
            iByte_Bit3_7 = (iByte_Bit3_7 & 0x1F) << 3;
            Calibrationcapabilities[0] = (Byte)(Calibrationcapabilities[0] | iByte_Bit3_7);
            return true;
        }

        /// <summary>
        /// Calibration status 
        /// </summary>
        /// <param name="iByte_Bit0_2"></param>
        /// <returns></returns>
        public bool Add_B0_b0_2_Status(uint iByte_Bit0_2)
        {
            Calibrationcapabilities[0] = (Byte)(Calibrationcapabilities[0] | (iByte_Bit0_2 & 0x07));
            return true;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte_Bit1_7"></param>
        /// <returns></returns>
        public bool Add_B1_b1_7_Reserved(uint iByte_Bit1_7)
        {
            iByte_Bit1_7 = (iByte_Bit1_7 & 0x7F) << 1;
            Calibrationcapabilities[1] = (Byte)(Calibrationcapabilities[1] | iByte_Bit1_7);
            return true;
        }

        /// <summary>
        /// CalMO
        /// </summary>
        /// <param name="iByte_Bit0"></param>
        /// <returns></returns>
        public bool Add_B1_b0_0_CalMO(uint iByte_Bit0)
        {
            Calibrationcapabilities[1] = (Byte)(Calibrationcapabilities[1] | (iByte_Bit0 & 0x01));
            return true;
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte_2_3"></param>
        /// <returns></returns>
        public bool Add_B2_3_Reserved(uint iByte_2_3)
        {
            // This setter assigns rather than ORs, so a second call replaces both bytes. 0x1234
            // gives [2]=0x12 and [3]=0x34, and bits above 16 are dropped.
            Calibrationcapabilities[2] = (Byte)((iByte_2_3 >> 8) & 0xFF);
            Calibrationcapabilities[3] = (Byte)(iByte_2_3 & 0xFF);
            return true;
        }
        /// <summary>
        /// CLears the payload data
        /// </summary>
        public void ClearPayloadData()
        {
            Calibrationcapabilities = new byte[4];
        }
    }
}
