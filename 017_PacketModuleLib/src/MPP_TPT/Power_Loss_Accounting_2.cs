using System;

namespace PacketModuleLib.MPP_TPT
{
    /// <summary>
    /// Section 6.3.4.6.5 PowerLossParameters_2 packet
    /// Optional MPP packet used to send calibration factors to the receiver for the purpose of improved PTU accuracy.
    /// It is sent in the PeriodicDataStreams data stream.
    /// </summary>
    public class Power_Loss_Accounting_2
    {
        /// <summary>
        /// Packet Header
        /// </summary>
        public byte Header;

        /// <summary>
        /// Prepared Packet
        /// </summary>
        public byte[] Pla_2 = new byte[9];

        /// <summary>
        /// Nine-byte payload. Bytes 3 and 6 are each shared between seven reserved bits and bit 16
        /// of an alpha value.
        /// </summary>
        public Power_Loss_Accounting_2()
        {
            Header = 0x88;
             this.Pla_2 = new byte[9];
        }

       /// <summary>
       /// Add reserved bits into byte 0
       /// </summary>
       /// <param name="iByte_Bit0_7">Reserved</param>
       /// <returns></returns>
        public bool Add_B0_b0_7_Reserved(uint iByte_Bit0_7)
        {
        // Assigns the whole byte, keeping the low eight bits of the value.
        this.Pla_2[0]= (byte)(iByte_Bit0_7 & 0xFF);
        return true;
        }

        /// <summary>
        /// Add b1 -b2 -g_coil_Rx_pla2
        /// </summary>
        /// <param name="iByte_1_2">Mfg dependent</param>
        /// <returns></returns>
        public bool Add_B1_B2_2_gb_coil_Rx_pla2(uint iByte_1_2)
        {
            // Big-endian 16-bit value across bytes 1-2, assigned. For example, 0x1234 gives byte 1
            // = 0x12 and byte 2 = 0x34.
            this.Pla_2[1] = (byte)((iByte_1_2 >> 8) & 0xff);
            this.Pla_2[2] = (byte)((iByte_1_2 >> 0) & 0xff);
            return true;
        }

        /// <summary>
        /// Add Reserved bits 1-7 into Byte 3
        /// </summary>
        /// <param name="iByte_Bit1_7">Reserved</param>
        /// <returns></returns>
        public bool Add_B3_b1_7_Reserved(uint iByte_Bit1_7)
        {
            // Seven bits are moved to bits 1-7 of byte 3, leaving bit 0 for the top bit of the
            // alpha IRECT value.
            iByte_Bit1_7 = (iByte_Bit1_7 & 0x7F) << 1;
            this.Pla_2[3] = (byte)(this.Pla_2[3] | iByte_Bit1_7);
            return true;
        }

        /// <summary>
        /// Add g_aHpha_Irect_pla2 into Byte 3- bit0-byte 4  , byte 5 
        /// </summary>
        /// <param name="iByte_3_5">The αFM,IRECT  is the air gap impedance measurement constant. 
        /// It is a multiplication factor that is used to calculate the PTx value for the IIP_M air gap power.
        /// </param>
        /// <returns></returns>
        public bool Add_B3_bo_B5_g_alphaFM_Irect_Pla2(uint iByte_3_5)
        {
            // 17-bit field. Bit 16 goes to bit 0 of byte 3, bits 8-15 to byte 4, and bits 0-7 to
            // byte 5. For example, 0x1ABCD gives byte 3 |= 1, byte 4 = 0xAB and byte 5 = 0xCD.
            // Bits above 16 are dropped.
            uint iByte_0_2 = (iByte_3_5 >> 16) & 0x01;
            // ORed so the reserved bits 1-7 are kept. Bytes 4 and 5 are assigned.
            this.Pla_2[3] = (byte)(this.Pla_2[3] | iByte_0_2);
            this.Pla_2[4] = (byte)((iByte_3_5 >> 8) & 0xff);
            this.Pla_2[5] = (byte)((iByte_3_5 >> 0) & 0xff);
            return true;   
        }

        /// <summary>
        /// Add Reserved bits 1-7 into Byte 6
        /// </summary>
        /// <param name="iByte_Bit1_7">Reserved</param>
        /// <returns></returns>
        public bool Add_B6_b1_7_Reserved(uint iByte_Bit1_7)
        {
            // Seven bits go to bits 1-7 of byte 6. Bit 0 is kept for the alpha VRECT value.
            iByte_Bit1_7 = (iByte_Bit1_7 & 0x7F) << 1;
            this.Pla_2[6] = (byte)(this.Pla_2[6] | iByte_Bit1_7);
            return true;
        }

        /// <summary>
        /// Add B6 b0 -B8-g_alphaFM_Vrect_Pla2
        /// </summary>
        /// <param name="iByte_6_8">The αFM,VRECT  is the air gap impedance measurement constant. 
        /// It is a multiplication factor that is used to calculate the PTx value for the IIP_M air gap power. 
        /// </param>
        /// <returns></returns>
        public bool Add_B6_bo_B8_g_alphaFM_Vrect_Pla2(uint iByte_6_8)
        {
            // The same 17-bit split as alpha IRECT, into byte 6 bit 0 and bytes 7-8. For example,
            // 0x10001 gives byte 6 |= 1, byte 7 = 0x00 and byte 8 = 0x01.
            uint iByte_0_2 = (iByte_6_8 >> 16) & 0x01;
            this.Pla_2[6] = (byte)(this.Pla_2[6] | iByte_0_2);
            this.Pla_2[7] = (byte)((iByte_6_8 >> 8) & 0xff);
            this.Pla_2[8] = (byte)((iByte_6_8 >> 0) & 0xff);
            return true;
        }

        /// <summary>
        /// To Clear Payload Data
        /// </summary>
        public void ClearPayloadData()
        {
            // A new zeroed array. The public field now refers to it, but copies of the old
            // reference do not.
            this.Pla_2 = new byte[9];
        }
    }
}
