/*
 * Declares the contract for a message decoder, which takes sniffed Qi messages and assertion
 * messages with their index, has methods to clear its message lists and counts, and turns message
 * lists into log data and files. The delegate hands a list of RTDataChunk values to whatever
 * stores them.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    public delegate void UpdateTPTDMA3ToStore(List<RTDataChunk> data);

    public interface iMessageDecode
    {
        bool IsOffline { get; set; }

        void DecodeCClineInfo(CClinerawdata<QiMessageStSpCwInd> pdMsgStSpCwInd);

        void SnifferDataRead(QIMsg msg, int msgind);

        void SnifferDataRead(AssersionMsg msg, int msgind);

        void ResetMsgList();

        void ResetAllMsgCount();

        void ResetSubtestCaseMsgCount();

        void UpdateAuthenticationMessages(QIMsg qIMsg, bool IsDetach = false);

        void updatePhasestoList(QIMsg qIMsg);

        void JSONfileforPackets(string TestName);

        void UpdateDecodeEngine(List<QIMsg> qIMsgs, List<AssersionMsg> assersions);

        AuthenticationPacket GetAuthenticationpkt(AuthMsg authMsg);

        void CreateLogData(out string WritePath, bool IsOffline, string fileNameToAppend = "", string expectedHeader = "");

        /// <summary>
        /// The ref parameter lets an implementation read the caller's previous DC current and
        /// replace it. Passing the same variable across calls therefore carries the value from one
        /// list to the next.
        /// </summary>
        object ProcessLogData(List<iMsg> MsgList, ref double previousDCCurrent, bool writeDataCSV);

        object ProcessLogData25W(List<iMsg> MsgList, ref double previousDCCurrent);

        bool ProcessLogDataMPLA2_25W(List<iMsg> MsgList);

        object C3TPRProcessLogData(List<iMsg> MsgList, ref double previousDCCurrent, bool writeDataCSV);

        void DeletLogFiles();
    }
}
