/*
 * Builds the 2-byte auxiliary-data-control payload with a fixed header. A 5-bit request sits in
 * the top of byte 0, and an 11-bit parameter spans the low 3 bits of byte 0 and all of byte 1.
 * Both setters OR into the array, so a reused instance needs `ClearPayloadData` before new values.
 */
using AppFrameWork;

namespace PacketModuleLib.MPP_TPT.EPP
{
    public class AuxiliaryDataControl_PTx
    {
        private byte[] mAuxiliaryDataControl;
        private readonly int packetSize = 2;
        public byte Header;

        public byte[] GetAuxiliaryDataControlPayload => mAuxiliaryDataControl;

        public AuxiliaryDataControl_PTx()
        {
            Header = 0x25;
            mAuxiliaryDataControl = new byte[packetSize];
        }

        public bool AddRequestField(uint iByte)
        {
            // Masks to 5 bits and shifts into bits 7–3. For example, 0x1F becomes 0xF8.
            mAuxiliaryDataControl[0] |= (byte)((iByte & 0x1F) << 3);
            return true;
        }

        public bool AddParameterField(uint iByte)
        {
            // Bits 10–8 of the parameter go into bits 2–0 of byte 0, and bits 7–0 go into byte 1.
            // For example, 0x5A3 gives byte 0 |= 0x05 and byte 1 |= 0xA3.
            mAuxiliaryDataControl[0] |= (byte)((iByte >> 8) & 0x07);
            mAuxiliaryDataControl[1] |= (byte)(iByte & 0xFF);
            return true;
        }

        public void ClearPayloadData()
        {
            mAuxiliaryDataControl = new byte[packetSize];
        }
    }
}
