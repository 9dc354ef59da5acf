/*
 * Builds a transport payload whose first byte carries a reserved nibble and a stream number and
 * whose remaining bytes carry data. The constructor fixes the length from the message type: one
 * header byte plus one to five data bytes for the 1- to 5-byte get and set types, and seven bytes
 * for any other type. An add method that writes past the end of the chosen array throws
 * IndexOutOfRangeException, so a 1-byte type accepts only Add_B1_PayLoad after the header.
 */
using System;
using AppFrameWork;

namespace PacketModuleLib.MPP_TPR
{
    public class SimultaneousAuxiliaryDataTransport
    {
        private Byte[] mSimultaneousAuxiliaryDataTransport;

        public Byte[] GetSimultaneousAuxiliaryDataTransportPayload
        {
            get { return mSimultaneousAuxiliaryDataTransport; }
        }
       
        public SimultaneousAuxiliaryDataTransport(MsgType msgType)
        {
            if(msgType == MsgType.GetSimultaneousAuxDataTransport1Byte || msgType == MsgType.SetSimultaneousAuxDataTransport1Byte)
                mSimultaneousAuxiliaryDataTransport = new Byte[2];
            else if (msgType == MsgType.GetSimultaneousAuxDataTransport2Byte || msgType == MsgType.SetSimultaneousAuxDataTransport2Byte)
                mSimultaneousAuxiliaryDataTransport = new Byte[3];
            else if (msgType == MsgType.GetSimultaneousAuxDataTransport3Byte || msgType == MsgType.SetSimultaneousAuxDataTransport3Byte)
                mSimultaneousAuxiliaryDataTransport = new Byte[4];
            else if (msgType == MsgType.GetSimultaneousAuxDataTransport4Byte || msgType == MsgType.SetSimultaneousAuxDataTransport4Byte)
                mSimultaneousAuxiliaryDataTransport = new Byte[5];
            else if (msgType == MsgType.GetSimultaneousAuxDataTransport5Byte || msgType == MsgType.SetSimultaneousAuxDataTransport5Byte)
                mSimultaneousAuxiliaryDataTransport = new Byte[6];
            else
                mSimultaneousAuxiliaryDataTransport = new Byte[7];
        }

        /// <summary>
        /// Places the low four bits of the argument in the high nibble and overwrites the whole
        /// byte, so this must run before Add_B0_streamNumber or the stream number is lost.
        /// </summary>
        public  bool Add_B0_Reserved(UInt32 iByte0)
        {
               mSimultaneousAuxiliaryDataTransport[0] =(byte)((iByte0 << 4) & 0xF0); 
               return true;
        }

        /// <summary>
        /// ORs the stream number into byte 0 without masking it. With reserved 0 and stream 3, the
        /// byte is 0x03.
        /// </summary>
        public bool Add_B0_streamNumber(UInt16 iByte0)
        {
            mSimultaneousAuxiliaryDataTransport[0] = (byte)(mSimultaneousAuxiliaryDataTransport[0] | iByte0);
            return true;
        }

        public bool Add_B1_PayLoad(UInt32 iByte1)
        {
            mSimultaneousAuxiliaryDataTransport[1] = (byte)(iByte1 & 0xFF);;
            return true;
        }

        public bool Add_B2_PayLoad(UInt32 iByte2)
        {
            mSimultaneousAuxiliaryDataTransport[2] = (byte)(iByte2 & 0xFF);
            return true;
        }

        public bool Add_B3_PayLoad(UInt32 iByte3)
        {
            mSimultaneousAuxiliaryDataTransport[3] = (byte)(iByte3 & 0xFF);
            return true;
        }

        public bool Add_B4_PayLoad(UInt32 iByte4)
        {
            mSimultaneousAuxiliaryDataTransport[4] = (byte)(iByte4 & 0xFF);
            return true;
        }

        public bool Add_B5_PayLoad(UInt32 iByte5)
        {
            mSimultaneousAuxiliaryDataTransport[5] = (byte)(iByte5 & 0xFF);
            return true;
        }

        public bool Add_B6_PayLoad(UInt32 iByte6)
        {
            mSimultaneousAuxiliaryDataTransport[6] = (byte)(iByte6 & 0xFF);
            return true;
        }





        /// <summary>
        /// Reallocates at the current length, so the size chosen by the constructor survives a
        /// clear.
        /// </summary>
        public void ClearPayloadData()
        {
            mSimultaneousAuxiliaryDataTransport = new Byte[mSimultaneousAuxiliaryDataTransport.Length];
        }



    }
}
