using System;
using System.Linq;

namespace PacketModuleLib.MPP_TPT
{
    /// <summary>
    /// Section 6.3.4.1.x 
    /// The xID packet is an MPP-specific ECAP packet sent in response to the GetXID packet. 
    /// It is needed for backwards compatibility.
    /// </summary>
    public class XID_TPT
    {
        
        /// <summary>
        /// This packet uses the same header value as ECAP_TPT.
        /// </summary>
        public byte Header;
        /// <summary>
        /// Nine bytes: selector and reserved bits in byte 0, reserved bytes 1-3, then the Device
        /// Identifier and Mfg_xID_Rsvd packed across bytes 4-8.
        /// </summary>
        public byte[] GetXIDPayload = new byte[9];

        public XID_TPT()
        {
            this.Header = 0x8F;
            this.GetXIDPayload = new byte[9];
        }

        /// <summary>
        /// Byte 0: First 4 bits : 
        /// = 0: xID definition is Qi 1.1 or later 
        ///=1: xID definition is legacy 1.0
        ///=2–15: Reserved
        /// </summary>
        /// <param name="iByte_Bit4_7">=0: xID definition is Qi 1.1 or later 
        ///=1: xID definition is legacy 1.0 
        ///=2–15: Reserved</param>
        /// <returns></returns>
        public bool add_B0_b4_7_Selector(uint iByte_Bit4_7)
        {
            // Assigns byte 0 and clears the low nibble. Call this before add_B0_b0_3_Reserved. For
            // example, 1 becomes 0x10.
            GetXIDPayload[0] = (byte)((iByte_Bit4_7 & 0x0F) << 4);
            return true;
        }

        /// <summary>
        /// Byte 0 Last 4 bits: Reserved
        /// 0= Reserved
        /// </summary>
        /// <param name="iByte_Bit0_3">Reserved</param>
        /// <returns></returns>
        public bool add_B0_b0_3_Reserved(uint iByte_Bit0_3)
        {
            // In C#, & binds tighter than |, so the value is masked to four bits before it is ORed
            // in.
            GetXIDPayload[0] = (byte)(GetXIDPayload[0] | iByte_Bit0_3 & 0x0F);
            return true;
        }

        /// <summary>
        /// Byte 1 - 3 : Reserved
        /// </summary>
        /// <param name="iByte_1_3">Reserved Shall be set to 0</param>
        /// <returns></returns>
        public bool add_B1_3_Reserved(uint iByte_1_3)
        {
            // Three bytes are written big-endian and assigned. For example, 0x010203 gives bytes
            // 1-3 = 01, 02, 03. Bits above 23 are dropped.
            GetXIDPayload[1] = (byte)((iByte_1_3 >> 16) & 0xff);
            GetXIDPayload[2] = (byte)((iByte_1_3 >> 8) & 0xff);
            GetXIDPayload[3] = (byte)((iByte_1_3 >> 0) & 0xff);
            return true;
        }

        /// <summary>
        /// Byte 4 - First Bit : Reserved
        /// </summary>
        /// <param name="ibyte_b7">Reserved Shall be set to 0.</param>
        /// <returns></returns>
        public bool add_B4_b7_Reserved(uint ibyte_b7)
        {
            // The shift binds tighter than &, so the masked bit lands in bit 7 of byte 4.
            GetXIDPayload[4] = (byte)(GetXIDPayload[4] | (ibyte_b7 & 0x01) << 7);
            return true;
        }

        /// <summary>
        /// Add B4 Bit 1 -B6 bit -15: Device Identifier
        /// </summary>
        /// <param name="ibyte_b4_b5_b6_deviceidentifier">
        /// Device Identifier from any unused PPID block.
        /// Per-unit, 16-bit assigned value, created from any unused PPID block, using the company ASCII identifier value sent in the xID packet 
        /// The PPID manufacturer (where the first byte is the company’s ASCII uppercase identifier and the second byte is 0). 
        /// If the device is not assigned a DeviceIdentifier value, then the NULL value is 0.
        /// </param>
        /// <returns></returns>
        public bool add_B4_5_6_Device_Identifier(uint ibyte_b4_b5_b6_deviceidentifier)
        {
            // The identifier is split across three bytes. Value bits 13-19 go to the low seven
            // bits of byte 4. For example, 0xABCD gives byte 4 |= 0x05, byte 5 = 0x5E and byte 6
            // |= 0x68.
            GetXIDPayload[4] = (byte)(GetXIDPayload[4] | (ibyte_b4_b5_b6_deviceidentifier >> 13) & 0x7F);
            // Value bits 5-12 fill byte 5, which is assigned.
            GetXIDPayload[5] = (byte)((ibyte_b4_b5_b6_deviceidentifier >> 5) & 0xff);
            // The low five bits go to bits 3-7 of byte 6. They are ORed so the Mfg_xID_Rsvd bits
            // 0-2 are kept.
            GetXIDPayload[6] = (byte)(GetXIDPayload[6] | ((ibyte_b4_b5_b6_deviceidentifier & 0x1f) << 3));
            return true;
        }


        /// <summary>
        /// Byte 6 : bit: 2-15: Mfg_xID_Rsvd
        /// 0,000,000: Not Specified (Device can be any specific mfg ID)
        /// 1,000,000: Legacy device
        /// Other: defined as the Manufacturer_xID_Reserved value of the only currently assigned ID block for each manufacturer.
        /// </summary>
        /// <param name="iBit_Mfg_Rsvd">0,000,000: Not Specified (Device can be any specific mfg ID) 
        /// 1,000,000: Legacy device Other: defined as the Manufacturer_xID_Reserved value of the only currently assigned ID block for each manufacturer.
        /// </param>
        /// <returns></returns>
        public bool add_B6_8_Mfg_Rsvd(uint iBit_Mfg_Rsvd)
        {
            // Value bits 16-18 go to bits 0-2 of byte 6, below the Device Identifier bits. Bits
            // 0-15 fill bytes 7-8 big-endian.
            GetXIDPayload[6] = (byte)(GetXIDPayload[6] | ((iBit_Mfg_Rsvd >> 16) & 0x07));
            GetXIDPayload[7] = (byte)((iBit_Mfg_Rsvd >> 8) & 0xff);
            GetXIDPayload[8] = (byte)((iBit_Mfg_Rsvd >> 0) & 0xff);  
            return true;
        }

        /// <summary>
        /// To Clear Payload Data
        /// </summary>
        public void ClearPayloadData()
        {
            // A new zeroed array. References to the previous payload keep its bytes.
            this.GetXIDPayload = new byte[9];
        }
    }
    
}
