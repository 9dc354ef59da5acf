using AppFrameWork;
using System;

namespace PacketModuleLib.MPP_TPT.MPP
{
    /// <summary>
    /// Transport packet whose header and array size depend on the message type. Byte 0 carries the
    /// stream number, and the remaining bytes are payload.
    /// </summary>
    public class SimultaneousAuxiliaryDataTransport_PTx
    {
        private byte[] mSimultaneousAuxiliaryDataTransport;
        public byte Header;

        public byte[] GetSimultaneousAuxiliaryDataTransportPayload
        {
            get { return mSimultaneousAuxiliaryDataTransport; }
        }

        public SimultaneousAuxiliaryDataTransport_PTx(MsgType msgType)
        {
            // PTx-bound types use even low nibble 6 headers and PRx-bound types use 7. The upper
            // nibble grows with the packet size.
            switch (msgType)
            {
                case MsgType.SADT_PTx_Short_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[2]; // PTx to PRx short packet, 1 payload data byte
                    Header = 0x26;
                    break;
                case MsgType.SADT_PRx_Short_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[2]; // PRx to PTx short packet, 1 payload data byte
                    Header = 0x27;
                    break;
                case MsgType.SADT_PTx_Medium_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[3]; // PTx to PRx medium length packet, 2 payload data bytes
                    Header = 0x36;
                    break;
                case MsgType.SADT_PRx_Medium_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[3]; // PRx to PTx medium length packet, 2 payload data bytes
                    Header = 0x37;
                    break;
                case MsgType.SADT_PTx_Long_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[4]; // PTx to PRx long packet, 3 payload data bytes
                    Header = 0x46;
                    break;
                case MsgType.SADT_PRx_Long_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[4]; // PRx to PTx long packet, 3 payload data bytes
                    Header = 0x47;
                    break;
                case MsgType.SADT_PTx_Extended_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[5]; // PTx to PRx extended length packet, 4 payload data bytes
                    Header = 0x56;
                    break;
                case MsgType.SADT_PRx_Extended_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[5]; // PRx to PTx extended length packet, 4 payload data bytes
                    Header = 0x57;
                    break;
                case MsgType.SADT_PTx_64_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[6]; // Packet with a 64 byte payload that PTx sends to PRx
                    Header = 0x66;
                    break;
                case MsgType.SADT_PRx_64_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[6]; // Packet with a 64 byte payload that PRx sends to PTx
                    Header = 0x67;
                    break;
                case MsgType.SADT_PTx_128_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[7]; // Packet with a 128 byte payload that PTx sends to PRx
                    Header = 0x76;
                    break;
                case MsgType.SADT_PRx_128_Msg:
                    mSimultaneousAuxiliaryDataTransport = new byte[7]; // Packet with a 128 byte payload that PRx sends to PTx
                    Header = 0x77;
                    break;
                // Unlisted types get the largest array and header 0, so all setters succeed but
                // the header is not valid.
                default:
                    mSimultaneousAuxiliaryDataTransport = new byte[7];
                    Header = 0x00;
                    break;
            }
        }

        public bool Add_B0_Reserved(uint iByte0)
        {
            // Upper nibble of byte 0 is reserved; the stream number shares the byte in the low
            // nibble.
            mSimultaneousAuxiliaryDataTransport[0] = (byte)(mSimultaneousAuxiliaryDataTransport[0] | ((iByte0 & 0x0F) << 4));
            return true;
        }

        public bool Add_B0_streamNumber(uint iByte0)
        {
            mSimultaneousAuxiliaryDataTransport[0] = (byte)(mSimultaneousAuxiliaryDataTransport[0] | (iByte0 & 0x0F));
            return true;
        }

        public bool Add_B1_PayLoad(uint iByte1)
        {
            // Each payload setter returns false when the array chosen by the message type is too
            // short. For example, a short packet (2 bytes) rejects B2 and beyond.
            if (mSimultaneousAuxiliaryDataTransport.Length > 1)
            {
                mSimultaneousAuxiliaryDataTransport[1] = (byte)(iByte1 & 0xFF);
                return true;
            }

            return false;
        }

        public bool Add_B2_PayLoad(uint iByte2)
        {
            if (mSimultaneousAuxiliaryDataTransport.Length > 2)
            {
                mSimultaneousAuxiliaryDataTransport[2] = (byte)(iByte2 & 0xFF);
                return true;
            }

            return false;
        }

        public bool Add_B3_PayLoad(uint iByte3)
        {
            if (mSimultaneousAuxiliaryDataTransport.Length > 3)
            {
                mSimultaneousAuxiliaryDataTransport[3] = (byte)(iByte3 & 0xFF);
                return true;
            }

            return false;
        }

        public bool Add_B4_PayLoad(uint iByte4)
        {
            if (mSimultaneousAuxiliaryDataTransport.Length > 4)
            {
                mSimultaneousAuxiliaryDataTransport[4] = (byte)(iByte4 & 0xFF);
                return true;
            }

            return false;
        }

        public bool Add_B5_PayLoad(uint iByte5)
        {
            if (mSimultaneousAuxiliaryDataTransport.Length > 5)
            {
                mSimultaneousAuxiliaryDataTransport[5] = (byte)(iByte5 & 0xFF);
                return true;
            }

            return false;
        }

        public bool Add_B6_PayLoad(uint iByte6)
        {
            if (mSimultaneousAuxiliaryDataTransport.Length > 6)
            {
                mSimultaneousAuxiliaryDataTransport[6] = (byte)(iByte6 & 0xFF);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Zeros in place so the size chosen by the constructor is kept. Existing references see
        /// the cleared bytes.
        /// </summary>
        public void ClearPayloadData()
        {
            Array.Clear(mSimultaneousAuxiliaryDataTransport, 0, mSimultaneousAuxiliaryDataTransport.Length);
        }
    }
}
