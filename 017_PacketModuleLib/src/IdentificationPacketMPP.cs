/*
 * Packs a seven-byte identification payload. Byte 0 holds a major version in bits 7..4 and a minor
 * version in bits 3..0. Bytes 1..2 hold a 16-bit code, big-endian. Bytes 3..6 hold either one
 * 31-bit identifier, or a shorter identifier in bytes 3..5 followed by a manufacturer field in the
 * low bits of byte 5 and in byte 6. Bit 7 of byte 3 is a separate flag. Setters OR into bytes 0, 3
 * and 5, so those bytes start clear only after construction or ClearPayloadData.
 */
namespace PacketModuleLib
{
    public class IdentificationPacketMPP
    {
        byte[] m_IdentificationPacketObj;

        public byte[] GetIdentificationPayload
        {
            get
            {
                return m_IdentificationPacketObj;
            }
        }
        public IdentificationPacketMPP()
        {
            m_IdentificationPacketObj = new byte[7];
        }

        public bool Add_B0_MinorVersion_ID(uint iBit_0_3_MinorVersion)
        {
            iBit_0_3_MinorVersion = iBit_0_3_MinorVersion &  0x0F;
            uint iVersionCode = m_IdentificationPacketObj[0];
            // ORing lets minor and major be set in either order: major 2 and minor 1 give 0x21.
            iVersionCode = iVersionCode | iBit_0_3_MinorVersion;
            m_IdentificationPacketObj[0] =(byte)iVersionCode;
            return true;
        }
        public bool Add_B0_MajorVersion_ID(uint iBit_4_7_MajorVersion)
        {
            iBit_4_7_MajorVersion = (iBit_4_7_MajorVersion & 0x0F) << 4;
            uint iVersionCode = m_IdentificationPacketObj[0];
            iVersionCode = iVersionCode | iBit_4_7_MajorVersion;
            m_IdentificationPacketObj[0] = (byte)iVersionCode;
            return true;
        }
        public bool Add_B1_B2_ManufactureCode_ID(uint iByte_1_2_ManufactureCode)
        {
            uint iByte_1_2_ManufactureCodeMSB = (iByte_1_2_ManufactureCode >> 8) & 0xFF;
            uint iByte_1_2_ManufactureCodeLSB = (iByte_1_2_ManufactureCode) & 0xFF;
            m_IdentificationPacketObj[1] = (byte)iByte_1_2_ManufactureCodeMSB;
            m_IdentificationPacketObj[2] = (byte)iByte_1_2_ManufactureCodeLSB;
            return true;
        }
        public bool Add_B3_Bit7_Ext_ID(uint iByte_3_Ext)
        {
            // Only bit 0 of the argument survives. It moves to bit 7, which the identifier setters
            // leave clear by masking byte 3 to 0x7F.
            uint iByte_3_ExtLSB = (iByte_3_Ext << 7) & 0x80;
            m_IdentificationPacketObj[3] = (byte)(m_IdentificationPacketObj[3] | iByte_3_ExtLSB);
            return true;
        }
        public bool Add_B3_to_B6_BasicDeviceIdentifier_ID(uint iByte_3_6_BasicDeviceIdentifier)
        {
            uint Byte_3_BasicDeviceIdentifier = (iByte_3_6_BasicDeviceIdentifier >> 24) & 0x7F;
            uint Byte_4_BasicDeviceIdentifier = (iByte_3_6_BasicDeviceIdentifier >> 16) & 0xFF;
            uint Byte_5_BasicDeviceIdentifier = (iByte_3_6_BasicDeviceIdentifier >> 8) & 0xFF;
            uint Byte_6_BasicDeviceIdentifier = (iByte_3_6_BasicDeviceIdentifier) & 0xFF;
            // Byte 3 is ORed to keep the flag in bit 7, while bytes 4..6 are assigned and replace
            // what was there.
            m_IdentificationPacketObj[3] = (byte)(m_IdentificationPacketObj[3] | Byte_3_BasicDeviceIdentifier);
            m_IdentificationPacketObj[4] = (byte)Byte_4_BasicDeviceIdentifier;
            m_IdentificationPacketObj[5] = (byte)Byte_5_BasicDeviceIdentifier;
            m_IdentificationPacketObj[6] = (byte)Byte_6_BasicDeviceIdentifier;
            return true;
        }
        public bool Add_B3_to_B5_BasicDeviceIdentifier_ID(uint iByte_3_5_BasicDeviceIdentifier)
        {
            // The shift by 3 aligns the identifier so its lowest bit sits at bit 3 of byte 5,
            // leaving bits 2..0 free; 0x1FFFFF gives 0x7F, 0xFF, 0xF8 in bytes 3..5.
            iByte_3_5_BasicDeviceIdentifier = iByte_3_5_BasicDeviceIdentifier << 3;
            uint Byte_3_BasicDeviceIdentifier = (iByte_3_5_BasicDeviceIdentifier >> 16) & 127;
            uint Byte_4_BasicDeviceIdentifier = (iByte_3_5_BasicDeviceIdentifier >> 8) & 255;
            uint Byte_5_BasicDeviceIdentifier = (byte)(iByte_3_5_BasicDeviceIdentifier);
            m_IdentificationPacketObj[3] = (byte)(m_IdentificationPacketObj[3] | Byte_3_BasicDeviceIdentifier);
            m_IdentificationPacketObj[4] = (byte)Byte_4_BasicDeviceIdentifier;
            m_IdentificationPacketObj[5] = (byte)Byte_5_BasicDeviceIdentifier;
            return true;
        }
        public bool Add_B5_to_B6_MfgRsvd(uint iByte_5_6_MfgRsvd)
        {
            uint Byte_5_Mfg_Rsvd = (iByte_5_6_MfgRsvd >> 8) & 7;
            uint Byte_6_Mfg_Rsvd = (iByte_5_6_MfgRsvd ) & 0xFF;
            // Three bits are ORed into byte 5 below the identifier, so this runs after
            // Add_B3_to_B5_BasicDeviceIdentifier_ID, whose assignment of byte 5 would otherwise
            // wipe them.
            m_IdentificationPacketObj[5] = (byte)(m_IdentificationPacketObj[5] | Byte_5_Mfg_Rsvd);
            m_IdentificationPacketObj[6] = (byte)Byte_6_Mfg_Rsvd;
            return true;
        }
        public void ClearPayloadData()
        {
            m_IdentificationPacketObj = new byte[7];
        }
    }
}
