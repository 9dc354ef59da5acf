/*
 * Packs five bit fields into a single byte: preference in bits 7-6, a reserved bit 5, main mode in
 * bits 4-3, reserved bits 2-1 and aux in bit 0. Each method masks its value to the field width,
 * shifts it into place and ORs it in, so the calls can come in any order.
 */
using System;

namespace PacketModuleLib.MPP_TPR
{
    public class ModeSelectRequest
    {
       private Byte[] m_ModeSelectRequestPacketObj;

        public Byte[] GetModeSelectRequestPacketPayload
        {
            get
            {
                return m_ModeSelectRequestPacketObj;
            }
        }

        public ModeSelectRequest()
        {
            m_ModeSelectRequestPacketObj = new Byte[1];
        }

        /// <summary>
        /// Because each field is ORed in, setting a field twice merges both values, and only
        /// ClearPayloadData lowers bits again. Example: preference 2, main mode 1 and aux 1 give
        /// 0x80 | 0x08 | 0x01 = 0x89.
        /// </summary>
        public bool Add_B0_MSR_Preference(UInt32 iBit_7_6_Preference)
        {
            iBit_7_6_Preference = ((iBit_7_6_Preference & 0x3) << 6);
            m_ModeSelectRequestPacketObj[0] = (byte)(m_ModeSelectRequestPacketObj[0] |iBit_7_6_Preference);
            return true;
        }

        public bool Add_B0_MSR_Reserved(UInt32 iBit_5_Reserved)
        {
            iBit_5_Reserved = ((iBit_5_Reserved & 0x1) << 5);
            m_ModeSelectRequestPacketObj[0] = (byte)(m_ModeSelectRequestPacketObj[0] | iBit_5_Reserved);
            return true;
        }

        public bool Add_B0_MSR_MainMode(UInt32 iBit_4_3_MainMode)
        {
            iBit_4_3_MainMode = ((iBit_4_3_MainMode & 0x3) << 3);
            m_ModeSelectRequestPacketObj[0] = (byte) (m_ModeSelectRequestPacketObj[0] | iBit_4_3_MainMode);
            return true;
        }

        public bool Add_B0_MSR_Reserved_b2_1(UInt32 iBit_2_1Reserved)
        {
            iBit_2_1Reserved = ((iBit_2_1Reserved & 0x3) << 1);
            m_ModeSelectRequestPacketObj[0] = (byte) (m_ModeSelectRequestPacketObj[0] | iBit_2_1Reserved);
            return true;

        }

        public bool Add_B0_MSR_AuxMode(UInt32 iBit_0_Aux)
        {
            iBit_0_Aux = (iBit_0_Aux & 0x1);
            m_ModeSelectRequestPacketObj[0] = (byte) (m_ModeSelectRequestPacketObj[0] | iBit_0_Aux);
            return true;
        }

        public void ClearPayloadData()
        {
            m_ModeSelectRequestPacketObj = new Byte[1];
        }

    }
}
