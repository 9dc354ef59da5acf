/*
 * Builds a 3-byte identification payload with header 0x30: minor and major version nibbles in byte
 * 0, and a 16-bit manufacturer code in bytes 1–2.
 */
using AppFrameWork;

namespace PacketModuleLib.MPP_TPT.EPP
{
    public class PowerTransmitterIdentification
    {
        public byte Header;
        public byte[] m_PowerTransmitterIdentificatioObj = new byte[3];

        public PowerTransmitterIdentification()
        {
            Header = 0x30;
            m_PowerTransmitterIdentificatioObj = new byte[3];
        }

        /// <summary>
        /// Minor version goes in bits 3–0 and major version in bits 7–4, both ORed. For example,
        /// major 2 and minor 1 give 0x21.
        /// </summary>
        public bool Add_B0_b0_3_MinorVersion(uint iByte0_Bit3_0)
        {
            m_PowerTransmitterIdentificatioObj[0] |= (byte)(iByte0_Bit3_0 & 0x0F);
            return true;
        }

        public bool Add_B0_b7_4_MajorVersion(uint iByte0_Bit7_4)
        {
            m_PowerTransmitterIdentificatioObj[0] |= (byte)((iByte0_Bit7_4 & 0x0F) << 4);
            return true;
        }

        /// <summary>
        /// Overwrites bytes 1–2 most significant byte first. For example, 0x1234 gives 0x12 then
        /// 0x34.
        /// </summary>
        public bool Add_B1_2_ManufactureCode(uint iByte_1_2)
        {
            m_PowerTransmitterIdentificatioObj[1] = (byte)((iByte_1_2 >> 8) & 0xFF);
            m_PowerTransmitterIdentificatioObj[2] = (byte)(iByte_1_2 & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_PowerTransmitterIdentificatioObj = new byte[3];
        }
    }
}
