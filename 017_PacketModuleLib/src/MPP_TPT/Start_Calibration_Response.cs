using System;

namespace PacketModuleLib.MPP_TPT
{
    /// <summary>
    /// Section 6.3.4.7.2 Start Calibration Response packet.
    /// This MPP-specific packet is 3 byte and is sent in response to the Start Calibration packet.
    /// If the Reason in the Start Calibration Response packet is non-zero then the response is a failure and the Response value is 0.
    /// </summary>
    public class Start_Calibration_Response
    {
        public byte Header;
        public byte[] StartCalibration = new byte[3];

        /// <summary>
        /// Three zero bytes. Byte 0 packs Reason, reserved bits and Response, and byte 1 packs a
        /// reserved bit with Parameter A.
        /// </summary>
        public Start_Calibration_Response()
        {
            Header = 0x34;
            this.StartCalibration = new byte[3];
        }

        /// <summary>
        /// Adds Reason into Byte 0
        /// </summary>
        /// <param name="iByte_Bit5_7">
        /// Reason Code
        /// 01-07 Reserved
        /// </param>
        /// <returns></returns>
        public bool Add_B0_b5_7_Reason(uint iByte_Bit5_7)
        {
            // Three bits go to bits 5-7. For example, 3 becomes 0x60. It is ORed, so the reserved
            // and Response bits are kept.
            iByte_Bit5_7 = (iByte_Bit5_7 & 0x7) << 5;
            StartCalibration[0] = (byte)(StartCalibration[0] | iByte_Bit5_7);
            return true;
        }

        /// <summary>
        /// Add Reserved Bit 1-4 into Byte 0
        /// </summary>
        /// <param name="iByte_Bit1_4">Reserved</param>
        /// <returns></returns>
        public bool Add_B0_b1_4_Reserved(uint iByte_Bit1_4)
        {
            // Four bits go to bits 1-4, between Response and Reason. For example, 0xF becomes
            // 0x1E.
            iByte_Bit1_4 = (iByte_Bit1_4 & 0xf)<<1;
            StartCalibration[0] = (byte)(StartCalibration[0] | iByte_Bit1_4);
            return true;
        }

        
        /// <summary>
        /// Adds Response into Byte 0
        /// </summary>
        /// <param name="iByte_Bit0"> 
        /// 0 = Start Calibration request failed
        /// 1 = Start Calibration request succeeded </param>
        /// <returns></returns>
        public bool Add_B0_b0_Response(uint iByte_Bit0)
        {
            // Only bit 0 is used. The packet summary pairs a non-zero Reason with a Response of 0,
            // but this setter does not enforce it.
            StartCalibration[0] = (byte)(StartCalibration[0] | (iByte_Bit0 & 0x1));
            return true;
        }

        /// <summary>
        /// Adds Reserved bits 7 into Byte 1
        /// </summary>
        /// <param name="iByte_Bit7">Reserved</param>
        /// <returns></returns>
        public bool Add_B1_b7_Reserved(uint iByte_Bit7)
        {
            // Only bit 0 of the value is used. It is moved to bit 7, above the seven bits of
            // Parameter A.
            iByte_Bit7 = (iByte_Bit7 & 0x1) << 7;
            StartCalibration[1] = (byte)(StartCalibration[1] | iByte_Bit7);
            return true;
        }

        /// <summary>
        /// Adds Parameter A into Byte 1
        /// </summary>
        /// <param name="iByte_Bit0_6">“A” parameter Manufacturer Defined.</param>
        /// <returns></returns>
        public bool Add_B1_b0_6_ParameterA(uint iByte_Bit0_6)
        {
            // Cut to seven bits, so 0x80 becomes 0 and bit 7 is left to the reserved setter.
            iByte_Bit0_6 = iByte_Bit0_6 & 0x7F;
            StartCalibration[1] = (byte)(StartCalibration[1] | iByte_Bit0_6);
            return true;
        }

        /// <summary>
        /// Adds B2_Bit0_7 into B2 Parameter B also. same as above bit 0 - 7
        /// </summary>
        /// <param name="iByte_0_7">“B” parameter Manufacturer Defined.</param>
        /// <returns></returns>
        public bool Add_B2_b0_7_ParameterB(uint iByte_0_7)
        {
            // Assigns all of byte 2, keeping the low eight bits.
            StartCalibration[2] = (byte)(iByte_0_7 & 0xFF);
            return true;
        }

          /// <summary>
          /// To Clear Payload Data
          /// </summary>
        public void ClearPayloadData()
        {
            // A new zeroed array for the public field. Old references keep their bytes.
            this.StartCalibration = new byte[3];
        }
    }
}
