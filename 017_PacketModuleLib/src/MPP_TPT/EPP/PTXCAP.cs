/*
 * Builds a 3-byte payload with header 0x32. Byte 1 holds reserved bits 7–4, a TPS bit 3, a TDE bit
 * 2 and a 2-bit TDS field in bits 1–0. Bytes 0 and 2 are reserved. Every setter ORs, so values
 * accumulate until `ClearPayloadData` replaces the public array.
 */
using AppFrameWork;

namespace PacketModuleLib.MPP_TPT.EPP
{
    public class PTXCAP
    {
        public byte Header;
        public byte[] m_PowerTransmitterXCAPObj = new byte[3];

        public PTXCAP()
        {
            Header = 0x32;
            m_PowerTransmitterXCAPObj = new byte[3];
        }

        public bool AddReservedB0(uint reservedByte0)
        {
            // OR rather than assignment, so calling twice with different values merges their bits.
            m_PowerTransmitterXCAPObj[0] |= (byte)(reservedByte0 & 0xFF);
            return true;
        }

        public bool AddReservedB1(uint reservedByte1)
        {
            // Masks to 4 bits and shifts into bits 7–4, leaving room for the TPS, TDE and TDS
            // fields below.
            m_PowerTransmitterXCAPObj[1] |= (byte)((reservedByte1 & 0x0F) << 4);
            return true;
        }

        public bool AddTPSValue(uint tpsValue)
        {
            m_PowerTransmitterXCAPObj[1] |= (byte)((tpsValue & 0x01) << 3);
            return true;
        }

        public bool AddTDEValue(uint tdeValue)
        {
            m_PowerTransmitterXCAPObj[1] |= (byte)((tdeValue & 0x01) << 2);
            return true;
        }

        public bool AddTDSValue(uint tdsValue)
        {
            // Masks to 2 bits in bits 1–0. For example, 3 sets both bits and 4 adds nothing.
            m_PowerTransmitterXCAPObj[1] |= (byte)(tdsValue & 0x03);
            return true;
        }

        public bool AddReservedB2(uint reservedByte2)
        {
            m_PowerTransmitterXCAPObj[2] |= (byte)(reservedByte2 & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            m_PowerTransmitterXCAPObj = new byte[3];
        }
    }
}
