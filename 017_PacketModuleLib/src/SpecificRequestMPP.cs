/*
 * Builds a two-byte request. Byte 0 holds a request code, assigned whole, and byte 1 holds one of
 * many parameter layouts depending on that code. Each layout has its own setters: some assign byte
 * 1 and erase what was there, while others OR their bits in and erase nothing. This class offers
 * no way to reset the array, so when an object is reused, a layout's assigning setter (or
 * Add_B1_Parameter) must run before its ORing setters. Setters that go through
 * GetSpecificRequestMPPPayload write the same array as the field, because the property returns the
 * field itself.
 */
namespace PacketModuleLib
{
    public class SpecificRequestMPP
    {
        byte[] m_SpecificRequestMPPPacketObj;
        public byte[] GetSpecificRequestMPPPayload
        {
            get
            {
                return m_SpecificRequestMPPPacketObj;
            }
        }

        int ChimeSelection=0;

        public SpecificRequestMPP()
        {         
            m_SpecificRequestMPPPacketObj = new byte[2];         
        }

        public bool Add_B0_Request(uint iByte_0_Request)
        {
                m_SpecificRequestMPPPacketObj[0] = (byte)iByte_0_Request;           
            return true;
        }

        public bool Add_B1_Parameter(uint iByte_1_RequestParameter)
        {           
                m_SpecificRequestMPPPacketObj[1] = (byte)iByte_1_RequestParameter; 
            return true;
        }
        public bool Add_B1_FSKParam_Reserved(uint iByte_3_7_Reserved)
        {
            // Fills bits 7..3. Like the other FSK setters, it only ORs, so the three build byte 1
            // correctly only from a zeroed start: reserved 0, polarity 1 and depth 2 give 0x06.
            iByte_3_7_Reserved = (iByte_3_7_Reserved & 0x1F) << 3;
            uint iTemp = m_SpecificRequestMPPPacketObj[1];
            iTemp = iTemp | iByte_3_7_Reserved;
            m_SpecificRequestMPPPacketObj[1] = (byte)iTemp;
            return true;
        }
        public bool Add_B1_FSKParam_Pol(uint iByte_2_Pol)
        {
            iByte_2_Pol = (iByte_2_Pol & 0x01) << 2;
            uint iTemp = m_SpecificRequestMPPPacketObj[1];
            iTemp = iTemp | iByte_2_Pol;
            m_SpecificRequestMPPPacketObj[1] = (byte)iTemp;
            return true;
        }
        public bool Add_B1_Depth(uint iByte_0_1_Depth)
        {
            iByte_0_1_Depth = iByte_0_1_Depth & 0x03;
            uint iTemp = m_SpecificRequestMPPPacketObj[1];
            iTemp = iTemp | iByte_0_1_Depth;
            m_SpecificRequestMPPPacketObj[1] = (byte)iTemp;
            return true;
        }
        public bool Add_B1_RequestedLoadPower(uint iByte_0_5_GuarPowVal)
        {
            // Six bits in 5..0; Add_B1_referncePower_Reserved fills bits 7..6, so 1 and 0x20 give
            // 0x60.
            iByte_0_5_GuarPowVal = iByte_0_5_GuarPowVal & 0x3F;
            uint iTemp = m_SpecificRequestMPPPacketObj[1];
            iTemp = iTemp | iByte_0_5_GuarPowVal;
            m_SpecificRequestMPPPacketObj[1] = (byte)iTemp;
            return true;
        }
        public bool Add_B1_referncePower_Reserved(uint iByte_6_7)
        {
            iByte_6_7 = (iByte_6_7 & 0x03) << 6;
            uint iTemp = m_SpecificRequestMPPPacketObj[1];
            iTemp = iTemp | iByte_6_7;
            m_SpecificRequestMPPPacketObj[1] = (byte)iTemp;
            return true;
        }
        public bool Add_B1_Recalib_Reserved(uint iByte_Res)
        {
            // Assigns the whole byte, which also clears any bits left by earlier ORing setters.
            m_SpecificRequestMPPPacketObj[1] = (byte)iByte_Res;
            return true;
        }
        public bool Add_B1_Re_ping_Delayval(uint iByte_0_5_RePingDelVal)
        {
            // The re-ping delay uses the same 6-bit/2-bit split as the load power field, with
            // Add_B1_RePing_Reserved supplying bits 7..6.
            iByte_0_5_RePingDelVal = iByte_0_5_RePingDelVal & 0x3F;
            uint iTemp = m_SpecificRequestMPPPacketObj[1];
            iTemp = iTemp | iByte_0_5_RePingDelVal;
            m_SpecificRequestMPPPacketObj[1] = (byte)iTemp;
            return true;
        }
        public bool Add_B1_RePing_Reserved(uint iByte_Res)
        {
            iByte_Res = (iByte_Res & 0x03) << 6;
            uint iTemp = m_SpecificRequestMPPPacketObj[1];
            iTemp = iTemp | iByte_Res;
            m_SpecificRequestMPPPacketObj[1] = (byte)iTemp;
            return true;
        }
        public bool Add_B1_RefPower_New_RefPower(uint iByte_0_5_RefPower)
        {
            // Same split again, paired with Add_B1_ReferncePow_Reserved for bits 7..6.
            iByte_0_5_RefPower = iByte_0_5_RefPower & 0x3F;
            uint iTemp = m_SpecificRequestMPPPacketObj[1];
            iTemp = iTemp | iByte_0_5_RefPower;
            m_SpecificRequestMPPPacketObj[1] = (byte)iTemp;
            return true;
        }
        public bool Add_B1_ReferncePow_Reserved(uint iByte_Res)
        {
            iByte_Res = (iByte_Res & 0x03) << 6;
            uint iTemp = m_SpecificRequestMPPPacketObj[1];
            iTemp = iTemp | iByte_Res;
            m_SpecificRequestMPPPacketObj[1] = (byte)iTemp;
            return true;
        }
        public bool Add_B1_Freqsel_Reserved(uint iByte1_7_2_Reserved)
        {
            // Assigns bits 7..2 and zeroes the rest.
            GetSpecificRequestMPPPayload[1] = (byte)((iByte1_7_2_Reserved & 0x3F) << 2);
            return true;
        }
        public bool Add_B1_Freqsel_FreqSelector(uint iByte1_1_0_FreqSel)
        {
            // Also assigns the whole byte, so it erases the bits from Add_B1_Freqsel_Reserved;
            // whichever of the pair runs last decides byte 1.
            GetSpecificRequestMPPPayload[1] = (byte)(iByte1_1_0_FreqSel & 0x03);
            return true;
        }
        public bool Add_B1_egpl_LoadPower(uint iByte1_LowByte)
        {
            // The egpl and egph setters each assign all of byte 1, so the later call replaces the
            // earlier one.
            GetSpecificRequestMPPPayload[1] = (byte)(iByte1_LowByte);
            return true;
        }
        public bool Add_B1_egph_LoadPower(uint iByte1_HighByte)
        {
            GetSpecificRequestMPPPayload[1] = (byte)(iByte1_HighByte);
            return true;
        }
        public bool Add_B1_cloakl_CloakPingDelayValue(uint iByte1_LowByte)
        {
            // Assigns byte 1. The cloakh setters below instead OR into it: the reserved value into
            // bits 7..2 and the delay's high part into bits 1..0.
            GetSpecificRequestMPPPayload[1] = (byte)(iByte1_LowByte);
            return true;
        }
        public bool Add_B1_cloakh_Reserved(uint iByte1_Reserved)
        {
            GetSpecificRequestMPPPayload[1] = (byte)(GetSpecificRequestMPPPayload[1] | ((iByte1_Reserved & 0x3F) << 2));
            return true;
        }
        public bool Add_B1_cloakh_CloakPingDelayValue(uint iByte1_HighByte)
        {
            GetSpecificRequestMPPPayload[1] = (byte)(GetSpecificRequestMPPPayload[1] | ((iByte1_HighByte & 0x03)));
            return true;
        }
        public bool Add_B1_pcp_Reserved(uint iByte1_Reserved)
        {
            // Seven bits in 7..1 are assigned; Add_B1_pcp_Profile then ORs bit 0, so reserved 0
            // and profile 1 give 0x01.
            GetSpecificRequestMPPPayload[1] = (byte)((iByte1_Reserved & 0x7F) << 1);
            return true;
        }
        public bool Add_B1_pcp_Profile(uint iByte1_Profile)
        {
            GetSpecificRequestMPPPayload[1] = (byte)(GetSpecificRequestMPPPayload[1] | ((iByte1_Profile & 0x01)));
            return true;
        }
        public bool Add_B1_detect_Reserved(uint iByte1_Reserved)
        {
            // The high nibble is assigned, then Add_B1_detect_CloakDetectPingValue ORs the low
            // nibble: 0 and 9 give 0x09.
            GetSpecificRequestMPPPayload[1] = (byte)((iByte1_Reserved & 0x0F) << 4);
            return true;
        }
        public bool Add_B1_detect_CloakDetectPingValue(uint iByte1_CloakDetectPingValue)
        {
            GetSpecificRequestMPPPayload[1] = (byte)(GetSpecificRequestMPPPayload[1] | ((iByte1_CloakDetectPingValue & 0x0F)));
            return true;
        }

        public bool Add_B1_Reserved_SRQ_PLA(uint iByte1_Reserved_SRQPLA)
        {
            // Assigns bits 7..2; Add_B1_SRQPLA_ID then ORs a 2-bit ID into bits 1..0.
            GetSpecificRequestMPPPayload[1] = (byte)((iByte1_Reserved_SRQPLA & 0x3F) << 2);
            return true;
        }
        public bool Add_B1_SRQPLA_ID(uint iByte1_SRQPLA_ID)
        {
            GetSpecificRequestMPPPayload[1] = (byte)(GetSpecificRequestMPPPayload[1] | ((iByte1_SRQPLA_ID & 0x03)));
            return true;
        }
        public bool Add_B1_SRQ_MajorVersion(uint iByte1_SRQ_MajorVersion)
        {
            // Assigns the high nibble, so it runs before Add_B1_SRQ_MinorVersion: 2 and 1 give
            // 0x21.
            GetSpecificRequestMPPPayload[1] = (byte)((iByte1_SRQ_MajorVersion & 0x0F) << 4);
            return true;
        }
        public bool Add_B1_SRQ_MinorVersion(uint iByte1_SRQ_MinorVersion)
        {
            GetSpecificRequestMPPPayload[1] = (byte)(GetSpecificRequestMPPPayload[1] | ((iByte1_SRQ_MinorVersion & 0x0F)));
            return true;
        }
        public bool Add_B1_SRQ_xceMethod(uint iByte1_SRQ_Method)
        {
            // Only ORs bits 1..0 and has no assigning partner here, so any other bits already in
            // byte 1 remain.
            GetSpecificRequestMPPPayload[1] = (byte)(GetSpecificRequestMPPPayload[1] | ((iByte1_SRQ_Method & 0x03)));
            return true;
        }
        public bool Add_B1_SRQ_xceGain_GSCALE(uint iByte1_SRQ_xceGain_GSCALE)
        {
            // Assigns bits 7..5; Add_B1_SRQ_xceGain_GTARGET then ORs bits 4..0, so GSCALE 1 and
            // GTARGET 3 give 0x23.
            GetSpecificRequestMPPPayload[1] = (byte)((iByte1_SRQ_xceGain_GSCALE & 0x07) << 5);
            return true;
        }
        public bool Add_B1_SRQ_xceGain_GTARGET(uint iByte1_SRQ_xceGain_GTARGET)
        {
            GetSpecificRequestMPPPayload[1] = (byte)(GetSpecificRequestMPPPayload[1] | ((iByte1_SRQ_xceGain_GTARGET & 0x1F)));
            return true;
        }
    }
}
