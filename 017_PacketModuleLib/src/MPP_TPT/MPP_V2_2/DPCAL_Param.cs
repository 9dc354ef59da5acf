/*
 * Packs a five-byte calibration payload with a Header fixed at 84 decimal. Byte 0 holds a one-bit
 * flag in bit 0 and a 7-bit reserved field in bits 1-7, and bytes 1-2 and 3-4 each hold a 16-bit
 * value written high byte first. The byte 0 setters OR into place while the 16-bit setters
 * overwrite, so only ClearPayloadData resets byte 0.
 */
using System;

namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    public class DPCAL_Param
    {
        public byte Header;

        public byte[] Calibration_Parameter = new byte[5];

        /// <summary>
        /// Default Constructor
        /// </summary>
        public DPCAL_Param()
        {
            Header = 84;
            Calibration_Parameter = new byte[5];
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte_Bit1_7"></param>
        /// <returns></returns>
        public bool Add_B0_b1_7_Reserved(uint iByte_Bit1_7)
        {
            iByte_Bit1_7 = (iByte_Bit1_7 & 0x7F) << 1;
            Calibration_Parameter[0] = (Byte)(Calibration_Parameter[0] | iByte_Bit1_7);
            return true;
        }
        /// <summary>
        /// Unavailable
        /// </summary>
        /// <param name="iByte_Bit0"></param>
        /// <returns></returns>
        public bool Add_B0_b0_Unavailable(uint iByte_Bit0)
        {
            // & binds tighter than |, so only bit 0 of the argument is ORed in; an argument of 3
            // sets just 0x01.
            Calibration_Parameter[0] = (Byte)(Calibration_Parameter[0] | iByte_Bit0 & 0x01);
            return true;
        }

        /// <summary>
        /// Alpha
        /// </summary>
        /// <param name="iByte_1_2"></param>
        /// <returns></returns>
        public bool Add_B1_2_dPLossAlpha(uint iByte_1_2)
        {
            // Example: 0x0102 stores 0x01 then 0x02; bits above 16 are discarded.
            Calibration_Parameter[1] = (Byte)(iByte_1_2 >> 8 & 0xFF);
            Calibration_Parameter[2] = (Byte)(iByte_1_2 & 0xFF);
            return true;
        }

        /// <summary>
        /// Beta
        /// </summary>
        /// <param name="iByte_3_4"></param>
        /// <returns></returns>
        public bool Add_B3_4_dPLossBeta(uint iByte_3_4)
        {
            Calibration_Parameter[3] = (Byte)(iByte_3_4 >> 8 & 0xFF);
            Calibration_Parameter[4] = (Byte)(iByte_3_4 & 0xFF);
            return true;
        }
        /// <summary>
        /// CLears the payload data
        /// </summary>
        public void ClearPayloadData()
        {
            Calibration_Parameter = new byte[5];
        }


    }
}
