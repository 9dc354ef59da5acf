using System;

namespace PacketModuleLib.MPP_TPT
{
    /// <summary>
    /// Section 6.3.4.7.3 Calibration Capture Response packet.
    /// This MPP-specific packet is 1 byte and is sent in response to the CalibrationCapture packet.
    /// </summary>
    public class Calibration_Capture_Response
    {
        /// <summary>
        /// Fixed header byte for this packet. The payload is a single byte.
        /// </summary>
        public byte Header;
        public byte[] CalibrationCapture = new byte[1];

        public Calibration_Capture_Response()
        {
            // Every payload byte starts at zero. The setters below only build on that.
            Header = 0x14;
            this.CalibrationCapture = new byte[1];
        }

        /// <summary>
        /// Adds Reserved bits into Byte 0
        /// </summary>
        /// <param name="iByte_Bit3_7">Reserved</param>
        /// <returns></returns>
        public bool Add_B0_b3_7_Reserved(uint iByte_Bit3_7)
        {
            // Moves five bits into bits 3-7. Call this after Add_B0_b0_2_Status, because that
            // setter overwrites the whole byte.
            iByte_Bit3_7 = (iByte_Bit3_7 & 0x1f) << 3;
            CalibrationCapture[0] = (byte)(CalibrationCapture[0] | iByte_Bit3_7);
            return true;
        }

        /// <summary>
        /// Adds Status into Byte 0
        /// </summary>
        /// <param name="iByte_Bit0_2">Reason code Reserved codes = 2 ... 7</param>
        /// <returns></returns>
        public bool Add_B0_b0_2_Status(uint iByte_Bit0_2)
        {
            // Assigns instead of ORing, so any reserved bits set earlier are lost. Only bits 0-2
            // of the value survive.
            CalibrationCapture[0] = (byte)(iByte_Bit0_2 & 0x7);
            return true;
        }

        /// <summary>
        /// To Clear Payload Data
        /// </summary>
        public void ClearPayloadData()
        {
            // The new array drops all earlier setter results. Old references to the payload keep
            // their contents.
            this.CalibrationCapture = new byte[1];
        }
    }
}
