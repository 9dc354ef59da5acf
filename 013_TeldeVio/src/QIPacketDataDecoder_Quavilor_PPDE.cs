/*
 * Turns one packet's second byte into labeled decode elements chosen by message type.
 * QIMessageDecoder picks one of four decoders by msgType. It appends that decoder's result to the
 * message's own iMsgElements list. Each decoder reads only index 1 of PktByteList and builds a
 * fresh list of at most one element. Shorter packets yield an empty list.
 */
using System;
using System.Collections.Generic;

namespace TeldeVio
{
    class QIPacketDataDecoder_Quavilor_PPDE
    {

        public QIPacketDataDecoder_Quavilor_PPDE()
        {
        }

        /// <summary>
        /// Mutates the passed message in place. A msgType outside the four handled cases leaves
        /// iMsgElements untouched, and calling it twice appends duplicate elements.
        /// </summary>
        public void QIMessageDecoder(QIMsg qIMsgs)
        {
            if (qIMsgs.msgType == MsgType.PP_TX)
                qIMsgs.iMsgElements.AddRange(PP_TXDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.PP_ID)
                qIMsgs.iMsgElements.AddRange(PP_IDDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.PP_SET)
                qIMsgs.iMsgElements.AddRange(PP_SETDecode(qIMsgs));
            else if (qIMsgs.msgType == MsgType.Charge_stop)
                qIMsgs.iMsgElements.AddRange(ChargeStop_Decode(qIMsgs));

        }




        /// <summary>
        /// Reports byte 1 as a raw number with no lookup table, so any value from 0 to 255 is
        /// accepted as is.
        /// </summary>
        public List<QIMsgElement> PP_TXDecode(QIMsg qIMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            // A packet of zero or one byte has no index 1, so this guard returns an empty list
            // instead of throwing.
            if (qIMsg.PktByteList.Count > 1)
            {
                string bitMapInfo = "[7:0]";
                byte PPDB_Pact = qIMsg.PktByteList[1];
                // The same byte is passed as both value arguments, and ByteInd.B1 with "[7:0]"
                // marks the whole of byte 1 as the source.
                iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.PPDE_Available, PPDB_Pact, PPDB_Pact, "PPDE Available:" + PPDB_Pact.ToString(), ByteInd.B1, bitMapInfo));
            }
            return iMsgElements;
        }

        /// <summary>
        /// Every byte value produces an element. For example, PktByteList [x, 0xB0] gives one
        /// FWC_Support element labeled "FWC 2.0 Support".
        /// </summary>
        public List<QIMsgElement> PP_IDDecode(QIMsg qiMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qiMsg.PktByteList.Count > 1)
            {
                string bitMapInfo = "[7:0]";
                byte xid_type = qiMsg.PktByteList[1];

                if (xid_type == 0xA1 || xid_type == 0xB0)//FWC 2.0
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FWC_Support, xid_type, xid_type, "FWC 2.0 Support", ByteInd.B1, bitMapInfo));
                else if (xid_type == 0xE1) //FWC 1.0
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FWC_Support, xid_type, xid_type, "FWC 1.0 Support", ByteInd.B1, bitMapInfo));
                else
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.FWC_Support, xid_type, xid_type, "Unknown Type", ByteInd.B1, bitMapInfo));
            }
            return iMsgElements;
        }
        /// <summary>
        /// Mirrors PP_IDDecode but tags results as Power_Transfer_Mode, and only 0x4B and 0x96 get
        /// specific labels.
        /// </summary>
        public List<QIMsgElement> PP_SETDecode(QIMsg qiMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qiMsg.PktByteList.Count > 1)
            {
                string bitMapInfo = "[7:0]";
                byte set_type = qiMsg.PktByteList[1];

                if (set_type == 0x4B) //FWC 1.0
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Transfer_Mode, set_type, set_type, "Start Power Transfer FWC 1.0", ByteInd.B1, bitMapInfo));
                else if (set_type == 0x96)//FWC 2.0
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Transfer_Mode, set_type, set_type, "Start Power Transfer FWC 2.0", ByteInd.B1, bitMapInfo));
                else
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.Power_Transfer_Mode, set_type, set_type, "Unknown Type", ByteInd.B1, bitMapInfo));
            }
            return iMsgElements;
        }

        /// <summary>
        /// Byte 1 is a stop code checked against three known values. Anything else, such as 0x00,
        /// still yields a ChargeStop_Value element labeled "Unknown Type".
        /// </summary>
        public List<QIMsgElement> ChargeStop_Decode(QIMsg qiMsg)
        {
            List<QIMsgElement> iMsgElements = new List<QIMsgElement>();

            if (qiMsg.PktByteList.Count > 1)
            {
                string bitMapInfo = "[7:0]";
                
                byte stop_value = qiMsg.PktByteList[1];

                if (stop_value == 0x12)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ChargeStop_Value, stop_value, stop_value, "Over Temperature Protection", ByteInd.B1, bitMapInfo));
                else if (stop_value == 0x13)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ChargeStop_Value, stop_value, stop_value, "Over Current Protection", ByteInd.B1, bitMapInfo));
                else if (stop_value == 0x21)
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ChargeStop_Value, stop_value, stop_value, "FOD", ByteInd.B1, bitMapInfo));
                else
                    iMsgElements.Add(new QIMsgElement(MsgDecodedEnum.ChargeStop_Value, stop_value, stop_value, "Unknown Type", ByteInd.B1, bitMapInfo));
            }
            return iMsgElements;
        }




    }
}
