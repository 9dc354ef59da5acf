/*
 * Turns the single payload byte of four message types into labelled elements that are appended to
 * the message's own element list, and also holds rectified voltage, current and power values.
 * QIMessageDecoder picks one of four decoders by msgType. Each decoder builds a fresh list and
 * reads only PktByteList[1], and only when the packet has at least two bytes. Messages of any
 * other type, and shorter packets, leave iMsgElements unchanged.
 */
namespace ElteNor
{
    using System;
    using System.Collections.Generic;
    using AppFrameWork;

    public class RectifeidData
    {

        public double RectifeidVoltage = 0.0;
        public double RectifiedCurrent = 0.0;
        public double RectifedPower = 0.0;

        /// <summary>
        /// Sets the same zeros the field initializers already set, so every new instance starts
        /// with all three values at 0.0.
        /// </summary>
        public RectifeidData()
        {
            RectifeidVoltage = 0.0;
            RectifiedCurrent = 0.0;
            RectifedPower = 0.0;
        }
    }

    public class QIPacketDataDecoder_Quavilor_PPDE
    {

        public QIPacketDataDecoder_Quavilor_PPDE()
        {
        }

        /// <summary>
        /// Results are appended rather than replacing what is there, so decoding the same message
        /// twice adds its elements twice. qIMsgs and its iMsgElements list must be non-null. A type
        /// that matches none of the four branches adds nothing.
        /// </summary>
        public void QIMessageDecoder(QIMsg qIMsgs)
        {
            if (qIMsgs.msgType == MsgType.PP_TX)
                qIMsgs.iMsgElements.AddRange(PP_TXDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.PP_ID)
                qIMsgs.iMsgElements.AddRange(PP_IDDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.PP_SET)
                qIMsgs.iMsgElements.AddRange(PP_SETDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.PP_CHARGE_STOP)
                qIMsgs.iMsgElements.AddRange(ChargeStop_Decode(qIMsgs));
        }

        // 11.50 PPDE Available
        public List<QIMsgElement> PP_TXDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            // Count > 1 makes index 1 valid. Byte 0 is never read here, so a one-byte or empty
            // packet returns an empty list.
            if (qIMsg.PktByteList.Count > 1)
            {
                string Valbits;
                UInt32 PPDEAvailbit;

                // "[7:0]" marks the element as covering bits 7 down to 0, the whole byte.
                Valbits = "[7:0]";

                // The byte is reported unchanged. For example, a byte of 1 gives the text "PPDE
                // Available:1", with both the signed and unsigned values set to 1.
                PPDEAvailbit = qIMsg.PktByteList[1];
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PPDE_Avail, (Int32)PPDEAvailbit, PPDEAvailbit, "PPDE Available:" + PPDEAvailbit.ToString(), ByteInd.ByteInd3, Valbits));
            }

            return iMsgElements;
        }

        
        // 11.52 Received Identification Packet 
        public List<QIMsgElement> PP_IDDecode(QIMsg qiMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qiMsg.PktByteList.Count > 1)
            {
                string Valbits;
                UInt32 IDValue;

                Valbits = "[7:0]";

                IDValue = qiMsg.PktByteList[1];
                // 0xA1 and 0xB0 share one label. Any other byte except 0xE1 still produces an
                // element labelled Unknown Type, so a long enough packet always yields exactly one
                // element.
                if (IDValue == 0xA1 || IDValue == 0xB0)
                { iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FsaTest, (Int32)IDValue, IDValue, "FWC 2.0 Support", ByteInd.ByteInd3, Valbits)); }
                else if (IDValue == 0xE1)
                { iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FsaTest, (Int32)IDValue, IDValue, "FWC 1.0 Support", ByteInd.ByteInd3, Valbits)); }
                else
                { iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FsaTest, (Int32)IDValue, IDValue, "Unknown Type", ByteInd.ByteInd3, Valbits)); }
            }

            return iMsgElements;
        }

        // 11G.36 Received Seting packet
        public List<QIMsgElement> PP_SETDecode(QIMsg qiMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qiMsg.PktByteList.Count > 1)
            {
                string Valbits;
                UInt32 SetValue;

                Valbits = "[7:0]";

                SetValue = qiMsg.PktByteList[1];
                // Only 0x4B and 0x96 get a named label. Every other value falls through to Unknown
                // Type, so exactly one element is added.
                if ( SetValue == 0x4B )
                    { iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SetDecode, (Int32)SetValue, SetValue, "Start Power Transfer FWC 1.0", ByteInd.ByteInd3, Valbits)); }
                else if ( SetValue == 0x96 )
                    { iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SetDecode, (Int32)SetValue, SetValue, "Start Power Transfer FWC 2.0", ByteInd.ByteInd3, Valbits)); }
                else
                { iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.SetDecode, (Int32)SetValue, SetValue, "Unknown Type", ByteInd.ByteInd3, Valbits)); }
            }

            return iMsgElements;
        }


        // 11.57 Reason for Charge Stop Upon Detection of a Communication State Error 
        public List<QIMsgElement> ChargeStop_Decode(QIMsg qiMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qiMsg.PktByteList.Count > 1)
            {
                string Valbits;
                UInt32 StopReason;

                Valbits = "[7:0]";

                StopReason = qiMsg.PktByteList[1];
                // The three known codes each get their own label, and any other byte is kept as
                // Unknown Type with its raw value, so it is not lost.
                if (StopReason == 0x12)
                { iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PPDEStop, (Int32)StopReason, StopReason, "Over Temperature Protection", ByteInd.ByteInd3, Valbits)); }
                else if (StopReason == 0x13)
                { iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PPDEStop, (Int32)StopReason, StopReason, "Over Current Protection", ByteInd.ByteInd3, Valbits)); }
                else if (StopReason == 0x21)
                { iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PPDEStop, (Int32)StopReason, StopReason, "FOD", ByteInd.ByteInd3, Valbits)); }
                else
                { iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PPDEStop, (Int32)StopReason, StopReason, "Unknown Type", ByteInd.ByteInd3, Valbits)); }
            }
            return iMsgElements;
        }

    }
}
