/*
 * Builds a three-byte payload for header 0x34. Byte 0 carries a three-bit reason, four reserved
 * bits and a one-bit response. Byte 1 carries a reserved bit over a seven-bit parameter A, and
 * byte 2 carries parameter B. Every setter but the byte 2 one ORs into its byte, so call
 * ClearPayloadData between packets. The field initializer's array is replaced by the constructor's
 * own allocation.
 */
namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    public class Enter_Calibration_Response
    {
        public byte Header;
        public byte[] StartCalibration = new byte[3];

        public Enter_Calibration_Response()
        {
            Header = 0x34;
            StartCalibration = new byte[3];
        }

        public bool Add_B0_b5_7_Reason(uint iByte_Bit5_7)
        {
            // Reason goes to bits 5-7; reason 5 with response 1 makes byte 0 0xA1.
            iByte_Bit5_7 &= 0x07;
            iByte_Bit5_7 <<= 5;
            StartCalibration[0] = (byte)(StartCalibration[0] | iByte_Bit5_7);
            return true;
        }

        public bool Add_B0_b1_4_Reserved(uint iByte_Bit1_4)
        {
            // Four bits moved to bits 1-4, between reason and response; 0xF contributes 0x1E.
            iByte_Bit1_4 &= 0x0F;
            iByte_Bit1_4 <<= 1;
            StartCalibration[0] = (byte)(StartCalibration[0] | iByte_Bit1_4);
            return true;
        }

        public bool Add_B0_b0_Response(uint iByte_Bit0)
        {
            // Only bit 0 is kept, so any odd input sets it.
            iByte_Bit0 &= 0x01;
            StartCalibration[0] = (byte)(StartCalibration[0] | iByte_Bit0);
            return true;
        }

        public bool Add_B1_b7_Reserved(uint iByte_Bit7)
        {
            // A single bit in bit 7 of byte 1, above parameter A.
            iByte_Bit7 &= 0x01;
            iByte_Bit7 <<= 7;
            StartCalibration[1] = (byte)(StartCalibration[1] | iByte_Bit7);
            return true;
        }

        public bool Add_B1_b0_6_ParameterA(uint iByte_Bit0_6)
        {
            // Seven-bit field in bits 0-6; 0x85 keeps 0x05.
            iByte_Bit0_6 &= 0x7F;
            StartCalibration[1] = (byte)(StartCalibration[1] | iByte_Bit0_6);
            return true;
        }

        public bool Add_B2_b0_7_ParameterB(uint iByte_0_7)
        {
            // Assigns, so byte 2 takes the last value given.
            StartCalibration[2] = (byte)(iByte_0_7 & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            StartCalibration = new byte[3];
        }


    }
}
