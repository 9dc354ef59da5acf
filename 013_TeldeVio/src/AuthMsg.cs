/*
 * Holds one authentication message under decoding: its type, raw payload bytes, the decoded
 * elements that the helper appends, the related QIMsg packets and start and stop times. The two
 * getters filter those packets into ASK and FSK lists.
 */
using System.Collections.Generic;
namespace TeldeVio
{
    public class AuthMsg
    {
        public AuthenticationMsgType AuthMsgType = AuthenticationMsgType.NONE;
        public int index = 0;
        public List<QIMsg> QiMsgs = null;
        public List<byte> Payload = null;
        public List<QIMsgElement> msgElements = null;
        public double dStartTime = 0, dStopTime = 0;

        public AuthMsg()
        {
            AuthMsgType = AuthenticationMsgType.NONE;
            QiMsgs = new List<QIMsg>();
            Payload = new List<byte>();
            msgElements = new List<QIMsgElement>();
            index = 0;
            dStartTime = 0; dStopTime = 0;
        }

        /// <summary>
        /// Never returns null: with no packets, or no ASK packets, the result is an empty list. The
        /// FSK getter below behaves the same way.
        /// </summary>
        public List<QIMsg> GetPowerReceiver_AskMessages()
        {
            List<QIMsg> askQiMsgs = new List<QIMsg>();
            if (QiMsgs.Count > 0)
                askQiMsgs = QiMsgs.FindAll(x => x.msgCategory == MsgCategory.ASKMessage);
            return askQiMsgs;
        }

        public List<QIMsg> GetPowerTransmitter_FSKMessages()
        {
            List<QIMsg> FSKmsgs = new List<QIMsg>();
            if (QiMsgs.Count > 0)
                FSKmsgs = QiMsgs.FindAll(x => x.msgCategory == MsgCategory.FSKMessage);
            return FSKmsgs;
        }
    }
}
