/*
 * Builds the one-byte payload following the fixed 0x1b header: a 3-bit status in bits 0-2 and a
 * 5-bit value in bits 3-7.
 */
namespace PacketModuleLib.MPP_TPT
{ 
    public class Calibration_Operation_Response
    {
        public byte Header;
        public byte[] CalibrationOperation = new byte[1]; //B0 : 0-2 bits = Status; 3-7 Resrvd

        public Calibration_Operation_Response()
        {
            Header = 0x1b;//It is fixed one byte header (0x1b)
            CalibrationOperation = new byte[1];
        }


        #region "GeteSetCalibration_Operation_Response"
        public bool Add_B0_b3_7_Reserved(uint iByte_Bit3_7)
        {
            // Masks to five bits and ORs into bits 3-7, keeping the status; 3 adds 0x18.
            iByte_Bit3_7 = ((iByte_Bit3_7 & 0x1f) << 3); CalibrationOperation[0] |= (byte)iByte_Bit3_7;
            return true;
        }

        public bool Add_B0_b0_2_Status(uint iByte_Bit0_2)
        {
            // Overwrites the whole byte, so call it before the bits 3-7 setter.
            CalibrationOperation[0] = (byte)(iByte_Bit0_2 & 0x7);
            return true;
        }
        #endregion

        public void ClearPayloadData()
        {
            CalibrationOperation = new byte[1];
        }

    }



}
