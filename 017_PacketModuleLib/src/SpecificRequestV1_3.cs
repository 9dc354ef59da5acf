/*
 * Builds a two-byte request payload in which byte 0 holds the request code and byte 1 holds a
 * parameter built from bit fields. Each field setter for byte 1 masks its argument to the field
 * width, shifts it into place and ORs it into byte 1, so several setters combine into one byte.
 * The setters that write byte 1 whole replace anything combined before them. The payload starts
 * zeroed in the constructor and is read back through the getter. Every setter returns true.
 */
namespace PacketModuleLib
{
    public class SpecificRequestV1_3
    {
        /// <summary>
        /// Two bytes, zeroed on construction. The class has no clear method, so bits ORed into byte
        /// 1 stay until a whole-byte setter overwrites it or a new instance is made.
        /// </summary>
        private byte[] m_SpecificRequestPacketObj;
        /// <summary>
        /// Returns the array itself rather than a copy, so later setter calls and any writes by the
        /// caller show through the same reference.
        /// </summary>
        public byte[] GetSpecificRequestPacketPayload
        {
            get
            {
                return m_SpecificRequestPacketObj;
            }
        }
        public SpecificRequestV1_3()
        {
            m_SpecificRequestPacketObj = new byte[2];
        }
        /// <summary>
        /// Only the low 8 bits of the argument survive the cast, so 0x1A3 is stored as 0xA3.
        /// </summary>
        public bool Add_B0_Request(uint iByte_0_Request)
        {
            bool fnRetStatus = false;

            m_SpecificRequestPacketObj[0] = (byte)iByte_0_Request;
            fnRetStatus = true;
            return fnRetStatus;
        }
        /// <summary>
        /// Overwrites all of byte 1 and discards bits placed by the field setters, so it has to run
        /// before them, not after.
        /// </summary>
        public bool Add_B1_Parameter(uint iByte_1_RequestParameter)
        {
            bool fnRetStatus = false;

            m_SpecificRequestPacketObj[1] = (byte)iByte_1_RequestParameter;
            fnRetStatus = true;
            return fnRetStatus;
        }

        /// <summary>
        /// Places the low 5 bits at bits 3-7, so an argument of 3 becomes 0x18. Shares byte 1 with
        /// Add_B1_FSKParam_Pol (bit 2) and Add_B1_Depth (bits 0-1): passing 0, 1 and 2 to the three
        /// leaves byte 1 as 0x06.
        /// </summary>
        public bool Add_B1_FSKParam_Reserved(uint iByte_3_7_Reserved)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            // The mask is applied before the shift so the shifted value stays within bits 3-7 and
            // the byte cast drops nothing.
            iByte_3_7_Reserved = (iByte_3_7_Reserved & 0x1F) << 3;
            // OR only adds bits. Calling this with 1 and then with 2 leaves 3 in the field, not 2,
            // because earlier bits are never cleared.
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_3_7_Reserved);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        public bool Add_B1_FSKParam_Pol(uint iByte_2_Pol)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_2_Pol = (iByte_2_Pol & 0x1) << 2;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_2_Pol);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        /// <summary>
        /// Depth takes bits 0-1 with no shift, so 6 is masked down to 2.
        /// </summary>
        public bool Add_B1_Depth(uint iByte_0_1_Depth)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_0_1_Depth = (iByte_0_1_Depth) & 0x3;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_0_1_Depth);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        /// <summary>
        /// The _201 setters split byte 1 differently from the plain FSK ones: bits 5-7 here, the
        /// cycle count at bits 3-4, polarity at bit 2 and depth at bits 0-1. Mixing the two layouts
        /// on one instance ORs overlapping fields together.
        /// </summary>
        public bool Add_B1_FSKParam_Reserved_201(uint iByte_5_7_Reserved)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_5_7_Reserved = (iByte_5_7_Reserved & 0x7) << 5;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_5_7_Reserved);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        /// <summary>
        /// Two-bit field at bits 3-4: 3 gives 0x18, while 4 is masked to 0 and sets nothing.
        /// </summary>
        public bool Add_B1_FSKParam_NCycle_201(uint iByte_3_4_NCycle)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_3_4_NCycle = (iByte_3_4_NCycle & 0x3) << 3;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_3_4_NCycle);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        public bool Add_B1_FSKParam_Pol_201(uint iByte_2_Pol)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_2_Pol = (iByte_2_Pol & 0x1) << 2;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_2_Pol);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        public bool Add_B1_Depth_201(uint iByte_0_1_Depth)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_0_1_Depth = (iByte_0_1_Depth) & 0x3;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_0_1_Depth);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        /// <summary>
        /// Six-bit value at bits 0-5, so at most 63, and 64 masks to 0. Add_B1_GP_Reserved fills
        /// the remaining bits 6-7.
        /// </summary>
        public bool Add_B1_RequestedLoadPower(uint iByte_0_5_GuarPowVal)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_0_5_GuarPowVal = (iByte_0_5_GuarPowVal) & 0x3F;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_0_5_GuarPowVal);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        public bool Add_B1_GP_Reserved(uint iByte_6_7)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_6_7 = (iByte_6_7 & 0x3) << 6;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_6_7);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        /// <summary>
        /// Like Add_B1_Parameter, this replaces byte 1 entirely with the low 8 bits of the
        /// argument.
        /// </summary>
        public bool Add_B1_Recalib_Reserved(uint iByte_Res)
        {
            bool fnRetStatus = false;
            m_SpecificRequestPacketObj[1] = (byte)iByte_Res;
            fnRetStatus = true;
            return fnRetStatus;
        }

        /// <summary>
        /// Bits 0-5, paired with Add_B1_RePing_Reserved at bits 6-7. A delay of 10 with a reserved
        /// value of 1 gives 0x0A | 0x40 = 0x4A.
        /// </summary>
        public bool Add_B1_Re_ping_Delayval(uint iByte_0_5_RePingDelVal)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_0_5_RePingDelVal = (iByte_0_5_RePingDelVal) & 0x3F;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_0_5_RePingDelVal);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        public bool Add_B1_RePing_Reserved(uint iByte_Res)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_Res = (iByte_Res & 0x3) << 6;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_Res);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }


        /// <summary>
        /// Same 6-bit and 2-bit split as the re-ping pair, with Add_B1_ReferncePow_Reserved
        /// supplying bits 6-7.
        /// </summary>
        public bool Add_B1_RefPower_New_RefPower(uint iByte_0_5_RefPower)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_0_5_RefPower = (iByte_0_5_RefPower) & 0x3F;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_0_5_RefPower);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        public bool Add_B1_ReferncePow_Reserved(uint iByte_Res)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_Res = (iByte_Res & 0x3) << 6;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_Res);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }

        /// <summary>
        /// Bits 6-7. Together with Add_B1_FFSKParam_Ncycles at bits 3-5, this pair leaves bits 0-2
        /// untouched.
        /// </summary>
        public bool Add_B1_FFSKParam_Reserved(uint iByte_6_7_Reserved)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_6_7_Reserved = (iByte_6_7_Reserved & 0x3) << 6;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_6_7_Reserved);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        /// <summary>
        /// Three-bit count at bits 3-5: 5 becomes 0x28, and 8 masks to 0.
        /// </summary>
        public bool Add_B1_FFSKParam_Ncycles(uint iByte_3_5_Ncycles)
        {
            bool fnRetStatus = false;
            uint uiTempVar;
            iByte_3_5_Ncycles = (iByte_3_5_Ncycles & 0x7) << 3;
            uiTempVar = m_SpecificRequestPacketObj[1] | (iByte_3_5_Ncycles);
            m_SpecificRequestPacketObj[1] = (byte)uiTempVar;
            fnRetStatus = true;
            return fnRetStatus;
        }
        /// <summary>
        /// Writes the whole of byte 1, so any field bits set earlier are lost.
        /// </summary>
        public bool Add_B1_PCHParam(uint iByte_7_0_pch)
        {
            bool fnRetStatus = false;
            m_SpecificRequestPacketObj[1] = (byte)iByte_7_0_pch;
            fnRetStatus = true;
            return fnRetStatus;
        }
    }
}
