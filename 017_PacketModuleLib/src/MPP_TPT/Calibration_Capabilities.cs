using System;

namespace PacketModuleLib.MPP_TPT
{
    /// <summary>
    /// Section 6.3.4.7.1 Calibration Capabilities packet.
    /// This packet is 4 bytes and is an MPP-specific packet that is sent in response to the GetECAP packet.
    /// This packet records what types of calibration information may be requested by an MPR by
    /// using the StartCalibrationpacket.
    /// </summary>
    public class Calibration_Capabilities
    {
        /// <summary>
        /// Fixed header byte that identifies this packet. It is kept apart from the four payload
        /// bytes.
        /// </summary>
        public byte Header;
        public byte[] Calibrationcapabilities = new byte[4];

        /// <summary>
        /// The initializer already allocates the payload, so the constructor only fixes the header
        /// and starts from an all-zero payload.
        /// </summary>
        public Calibration_Capabilities()
        {
            Header = 0x43;
            this.Calibrationcapabilities = new byte[4];
        }

        /// <summary>
        /// Adds Reserved bits 3-7 into Byte 0
        /// </summary>
        /// <param name="iByte_Bit3_7">Reserved</param>
        /// <returns></returns>
        public bool Add_B0_b3_7_Reserved(uint iByte_Bit3_7)
        {
            // Keeps the low five bits of the value and moves them into bits 3-7. For example, 0x1F
            // becomes 0xF8.
            iByte_Bit3_7 = (iByte_Bit3_7 & 0x1f) << 3;
            // ORs into byte 0 so the Status bits are kept. Bits can only be set here, so calling
            // this twice gives the union of both values.
            this.Calibrationcapabilities[0] = (byte)(this.Calibrationcapabilities[0] | iByte_Bit3_7);
            return true;
        }

        /// <summary>
        /// Adds Status into Byte 0
        /// </summary>
        /// <param name="iByte_Bit0_2">=0: Calibration capabilities are correct 
        /// =1: One or more calibration capability are incorrect
        /// =2-7: Reserved for reason codes
        /// </param>
        /// <returns></returns>
        public bool Add_B0_b0_2_Status(uint iByte_Bit0_2)
        {
            // Only the low three bits are used, so 9 becomes 1. The value is ORed in, so bits left
            // from an earlier call stay set until the payload is cleared.
            this.Calibrationcapabilities[0] = (byte)(this.Calibrationcapabilities[0] | (iByte_Bit0_2 & 0x7));
            return true;
        }

        /// <summary>
        /// Adds Reserved bits 1-7 into Byte 1
        /// </summary>
        /// <param name="iByte_Bit1_7">Reserved</param>
        /// <returns></returns>
        public bool Add_B1_b1_7_Reserved(uint iByte_Bit1_7)
        {
            // Keeps seven bits and moves them above bit 0, so the CalMO flag is left untouched.
            iByte_Bit1_7 = (iByte_Bit1_7 & 0x7f) << 1;
            this.Calibrationcapabilities[1] = (byte)(this.Calibrationcapabilities[1] | iByte_Bit1_7);
            return true;
        }

        /// <summary>
        /// Add calibration of MO, 0 = Support for Calibration of MO not indicated 
        /// 1 = Support for Calibration of MO indicated
        /// Memory location = byte 1 bit 0
        /// </summary>
        /// <param name="iByte_Bit0"></param>
        /// <returns></returns>
        public bool Add_B1_b0_0_CalMO(uint iByte_Bit0)
        {
            // Only bit 0 is taken from the value, so 2 has no effect and 3 sets the flag.
            this.Calibrationcapabilities[1] = (byte)(this.Calibrationcapabilities[1] | (iByte_Bit0 & 0x1));
            return true;
        }

        /// <summary>
        /// Byte 2-3: Reserved
        /// </summary>
        /// <param name="iByte_2_3">Reserved</param>
        /// <returns></returns>
        public bool Add_B2_3_Reserved(uint iByte_2_3)
        {
            // Stored big-endian: the higher byte goes first. For example, 0x1234 gives byte 2 =
            // 0x12 and byte 3 = 0x34. Bits above 15 are dropped, and both bytes are overwritten
            // rather than ORed.
            this.Calibrationcapabilities[2] = (byte)((iByte_2_3 >> 8) & 0xff);
            this.Calibrationcapabilities[3] = (byte)((iByte_2_3 >> 0) & 0xff);
            return true;
        }

        /// <summary>
        /// To Clear Payload Data
        /// </summary>
        public void ClearPayloadData()
        {
            // Replaces the array instead of zeroing it. A reference taken from the field before
            // this call still holds the old bytes.
            this.Calibrationcapabilities = new byte[4];
        }
    }
}
