using System;

namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    /// <summary>
    /// Holds a one-byte payload for header 0x0A. Bit 0 is the reason and bits 1 to 7 are reserved.
    /// Both setters OR, so they can be called in either order.
    /// </summary>
    public class End_Power_Transfer_Request
    {
        public byte Header;

        /// <summary>
        /// it will hold the data
        /// </summary>
        public byte[] EPTR = new byte[1];

        /// <summary>
        /// Default Constructor
        /// </summary>
        public End_Power_Transfer_Request()
        {
            Header = 0x0A;
            EPTR = new Byte[1];
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte_Bit1_7"></param>
        /// <returns></returns>
        public bool Add_B0_b1_7_Reserved(uint iByte_Bit1_7)
        {
            iByte_Bit1_7 = (iByte_Bit1_7 & 0x7F) << 1;
            EPTR[0] = (Byte)(EPTR[0] | iByte_Bit1_7);
            return true;
        }
        /// <summary>
        /// EPTR Reason
        /// </summary>
        /// <param name="iByte_Bit0"></param>
        /// <returns></returns>
        public bool Add_B0_b0_Reason(uint iByte_Bit0)
        {
            // & binds tighter than |, so only bit 0 of the input is ORed in.
            EPTR[0] = (Byte)(EPTR[0] | iByte_Bit0 & 0x01);
            return true;
        }
        /// <summary>
        /// CLears the payload data
        /// </summary>
        public void ClearPayloadData()
        {
            EPTR = new Byte[1];
        }
    }
}
