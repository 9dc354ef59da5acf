using System;

namespace PacketModuleLib.MPP_TPT.MPP_V2_2
{
    /// <summary>
    /// Holds a one-byte payload for header 0x14.
    /// </summary>
    public class Calibration_Capture_Response
    {
        public byte Header;

        /// <summary>
        /// it will hold the data
        /// </summary>
        public byte[] CalibrationCapture = new byte[1];


        /// <summary>
        /// Default Constructor
        /// </summary>
        public Calibration_Capture_Response()
        {
            Header = 0x14;
            CalibrationCapture = new Byte[1];
        }

        /// <summary>
        /// Reserved
        /// </summary>
        /// <param name="iByte_Bit3_7"></param>
        /// <returns></returns>
        public bool Add_B0_b3_7_Reserved(uint iByte_Bit3_7)
        {
            iByte_Bit3_7 = (iByte_Bit3_7 & 0x1F) << 3;
            CalibrationCapture[0] = (Byte)(CalibrationCapture[0] | iByte_Bit3_7);
            return true;
        }

        /// <summary>
        /// Status of Caliration Capture
        /// </summary>
        /// <param name="iByte_Bit0_2"></param>
        /// <returns></returns>
        public bool Add_B0_b0_2_Status(uint iByte_Bit0_2)
        {
            // Unlike the reserved setter, this assigns instead of ORing. Calling it after
            // Add_B0_b3_7_Reserved wipes those bits, so the status has to be set first.
            CalibrationCapture[0] = (Byte)((iByte_Bit0_2 & 0x07));
            return true;
        }

        /// <summary>
        ///  Clears the payload data
        /// </summary>
        public void ClearPayloadData()
        {
            CalibrationCapture = new Byte[1];
        }
    }
}
