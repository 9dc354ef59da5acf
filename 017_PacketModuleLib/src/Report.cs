/*
 * Packs a five-byte payload. Byte 0 is built from a selector in bits 7..5 (assigned), then a 3-bit
 * field in bits 4..2 and an ID in bits 1..0 (both ORed). Bytes 1..4 take one of two layouts. The
 * first is one 32-bit value, big-endian. The second is a flag in bit 7 of byte 1, a 21-bit
 * identifier, and an 11-bit field in the low bits of byte 3 and in byte 4. Mixing the two layouts
 * overwrites bytes.
 */
namespace PacketModuleLib
{
    public class Report
    {
        byte[] m_ReportPacketObj;

        public byte[] GetReportPayload
        {
            get
            {
                return m_ReportPacketObj;
            }
        }
        public Report()
        {           
            m_ReportPacketObj = new byte[5];            
        }

        public bool Add_B0_7_5_Report_Selector(uint iByte0_7_5_Selector)
        {
            // Assigns, so it runs first; selector 5, field 0 and ID 2 give 0xA2.
            m_ReportPacketObj[0] = (byte)((iByte0_7_5_Selector & 7) << 5);   
            return true;
        }

        public bool Add_B0_4_2_Report_Reserved(uint iByte0_4_2_Reserved)
        {
              m_ReportPacketObj[0] = (byte)(m_ReportPacketObj[0] | ((iByte0_4_2_Reserved & 7) << 2));            
            return true;
        }

        public bool Add_B0_1_0_Report_ReportID(uint iByte0_1_0_ReportID)
        {
               m_ReportPacketObj[0] = (byte)(m_ReportPacketObj[0] |( iByte0_1_0_ReportID & 3));
            return true;
        }

        public bool Add_B1_B4_Report_ReportData(uint iByte1_4_ReportData)
        {         
            m_ReportPacketObj[1] = (byte)((iByte1_4_ReportData >> 24) & 0xFF);
            m_ReportPacketObj[2] = (byte)((iByte1_4_ReportData >> 16) & 0xFF);
            m_ReportPacketObj[3] = (byte)((iByte1_4_ReportData >> 8) & 0xFF);
            m_ReportPacketObj[4] = (byte)(iByte1_4_ReportData & 0xFF);
            return true;
        }

        public bool Add_B1_7_7_Report_Reserved(uint iByte1_7_Reserved)
        {           
           m_ReportPacketObj[1] = (byte)((iByte1_7_Reserved & 1) << 7); 
            return true;
        }

        public bool Add_B1_B3_Report_RandomIdentifier(uint iByte1_RandomIdentifier)
        {        
          
            // The shift by 3 leaves bits 2..0 of byte 3 for Add_B3_B4_MfgRsvd; a value of 1 yields
            // byte 3 = 0x08. Byte 1 is ORed so that the bit 7 set by Add_B1_7_7_Report_Reserved,
            // which must run first, survives.
            iByte1_RandomIdentifier = iByte1_RandomIdentifier << 3;
            uint iByte_1_RandomIdentifierMSB = (iByte1_RandomIdentifier >> 16) & 127;
            uint iByte_2_RandomIdentifierMSB = (iByte1_RandomIdentifier >> 8) & 255;
            uint iByte_3_RandomIdentifierMSB = (byte)(iByte1_RandomIdentifier);
            m_ReportPacketObj[1] = (byte)(m_ReportPacketObj[1] | iByte_1_RandomIdentifierMSB);
            m_ReportPacketObj[2] = (byte)iByte_2_RandomIdentifierMSB;
            m_ReportPacketObj[3] = (byte)iByte_3_RandomIdentifierMSB;
            return true;
        }
        public bool Add_B3_B4_MfgRsvd(uint iByte_3_4_MfgRsvd)
        {
            uint Byte_3_Mfg_Rsvd = (iByte_3_4_MfgRsvd >> 8) & 7;
            uint Byte_4_Mfg_Rsvd = (iByte_3_4_MfgRsvd) & 0xFF;
            m_ReportPacketObj[3] = (byte)(m_ReportPacketObj[3] | Byte_3_Mfg_Rsvd);
            m_ReportPacketObj[4] = (byte)Byte_4_Mfg_Rsvd;
            return true;
        }

        public void ClearPayloadData()
        {
            m_ReportPacketObj = new byte[5];
        }
    }
}
