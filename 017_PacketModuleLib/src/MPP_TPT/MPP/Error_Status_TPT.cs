/*
 * Builds a one-byte error-status payload with header 0x01: six reserved bits above a 2-bit error
 * code. Both setters OR, so order is free.
 */
using AppFrameWork;

namespace PacketModuleLib.MPP_TPT.MPP
{
    public class Error_Status_TPT
    {
        public byte Header;
        public byte[] ErrorStatusPayload = new byte[1];

        public Error_Status_TPT()
        {
            Header = 0x01;
            ErrorStatusPayload = new byte[1];
        }

        public bool Add_B0_b2_7_Reserved(uint iByte_Bit2_7)
        {
            ErrorStatusPayload[0] |= (byte)((iByte_Bit2_7 & 0x3F) << 2);
            return true;
        }

        /// <summary>
        /// Keeps 2 bits. For example, 3 sets bits 1–0, and 4 adds nothing.
        /// </summary>
        public bool Add_B0_b0_1_Error(uint iByte_Bit0_1)
        {
            ErrorStatusPayload[0] |= (byte)(iByte_Bit0_1 & 0x03);
            return true;
        }

        public void ClearPayloadData()
        {
            ErrorStatusPayload = new byte[1];
        }
    }
}
