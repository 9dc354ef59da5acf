using System;

namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    /// <summary>
    /// Holds a one-byte payload for header 0x01. Bits 5 to 7 are info, 2 to 4 are reserved and 0 to
    /// 1 are error. All three setters OR, so their order does not matter.
    /// </summary>
    public class Error_Status_TPT
    {
        public byte Header;

        /// <summary>
        /// it will hold the data
        /// </summary>
        public byte[] ErrorStsPayload = new byte[1];

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Error_Status_TPT()
        {
            Header = 0x01;
            ErrorStsPayload = new Byte[1];
        }

        /// <summary>
        /// Info
        /// </summary>
        /// <param name="iByte_Bit5_7"></param>
        /// <returns></returns>
        public bool Add_B0_b5_7_Info(uint iByte_Bit5_7)
        {
            // << binds tighter than |, so the masked value is shifted before it is ORed in. For
            // example, 0x7 gives 0xE0.
            ErrorStsPayload[0] = (Byte)(ErrorStsPayload[0]
                | (iByte_Bit5_7 & 0x07) << 5);
            return true;
        }


        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte_Bit2_4"></param>
        /// <returns></returns>
        public bool Add_B0_b2_4_Reserved(uint iByte_Bit2_4)
        {
            ErrorStsPayload[0] = (Byte)(ErrorStsPayload[0]
                | (iByte_Bit2_4 & 0x07) << 2);
            return true;
        }


        /// <summary>
        /// Error
        /// </summary>
        /// <param name="iByte_Bit0_1"></param>
        /// <returns></returns>
        public bool Add_B0_b0_1_Error(uint iByte_Bit0_1)
        {
            ErrorStsPayload[0] = (Byte)(ErrorStsPayload[0] | (iByte_Bit0_1 & 0x03));
            return true;
        }

        /// <summary>
        ///  Clears the payload data
        /// </summary>
        public void ClearPayloadData()
        {
            ErrorStsPayload = new Byte[1];
        }


    }
}
