/*
 * Decodes raw capture records into typed ASK, FSK, attach/detach and firmware assertion messages,
 * keeps them in one ordered list, and hands a display row for each to the host's real-time data
 * manager. DecodeCClineInfo reads each record's leading four bytes, reversed, as its kind and its
 * next eight bytes as a start timestamp. It then builds a QIMsg or AssersionMsg, assigns a phase
 * through UpdatePhase or a lookback, appends it through updatePhasestoList and iMsgList, and calls
 * the matching SnifferDataRead overload. Phase and calibration state live in static QIHelper flags
 * that attach, detach, FSK and assertion records both read and write, so each decision depends on
 * the records decoded before it. Authentication exchanges are assembled across calls in authMsgobj
 * by UpdateAuthenticationMessages, whose lookback helpers scan only messages already appended.
 * Static counters number messages across all instances until the Reset methods clear them.
 */
using AppFrameWork;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TeldeVio
{
    public class QImessageDecodeEngine
    {
        /// <summary>
        /// When set, DecodeCClineInfo writes every raw record to the debug logger as hex before
        /// decoding it. Because the field is static, the switch applies to every engine instance at
        /// once.
        /// </summary>
        public static bool m_LogBMCDecoded = false;
        public int m_iChunkSpInd;
        public int m_iMsgIndex;
        public bool m_ErrorOccured = false;
        public int m_iValidChunkCnt = 0;
        public int m_iChunkStInd = 0;
        public int m_iPrevMsgStartInd = 0;
        /// <summary>
        /// Fallback global packet index used by both SnifferDataRead overloads when the caller
        /// passes a negative record index. It is incremented on every display call whether or not
        /// it was used, and only ResetAllMsgCount sets it back to zero.
        /// </summary>
        public static int m_iMsgCnt = 0;
        /// <summary>
        /// Running index given to each attach, detach, ASK and FSK message as iMsgInd. iFWmsgind
        /// below does the same for assertion messages, so the two kinds are numbered independently.
        /// Both are static, shared by every instance, and cleared by ResetTestCaseMsgCount.
        /// </summary>
        public static int iQImsgind = 0;
        public static int iFWmsgind = 0;
        /// <summary>
        /// Index handed to each new AuthMsg when an Auxiliary_Data_Control packet opens an
        /// exchange. It is cleared by the constructor and by ResetTestCaseMsgCount.
        /// </summary>
        public static int AuthmsgInd = 0;
        /// <summary>
        /// Per-subtest counters stored in iSubtestmsgind, the first on QI messages and the second
        /// on assertions. ResetSubtestCaseMsgCount clears both without touching the test-wide
        /// indexes.
        /// </summary>
        public static int isubtestCasemsgind_Qimsg = 0;
        public static int isubtestCasemsgind_Assertion = 0;
        /// <summary>
        /// Holds the signal strength field of the most recent sub-type 4 assertion, taken from bits
        /// 4 to 11 of its second word.
        /// </summary>
        public static double SS_Volt = 0;
        public static int m_plotind = 0;
        /// <summary>
        /// Added eleven times to an ASK message's start time to give dStartheaderTime. The header
        /// therefore starts 11 × 0.0005 = 0.0055 later, in the same unit as dStartTime.
        /// </summary>
        double Timeperbit = 0.0005;
        /// <summary>
        /// Master list of every decoded message in decode order, mixing QIMsg and AssersionMsg
        /// entries. The lookback helpers and the filtered properties below all read it.
        /// ResetMsgList and UpdateDecodeEngine replace it with a new list.
        /// </summary>
        private List<iMsg> iMsgList = null;
        public bool m_bUpdateDGV = false;
        /// <summary>
        /// Passed to AddQIMsgPkt with every display row built by the SnifferDataRead overloads.
        /// </summary>
        public bool IsOffline = false;
        public int m_PacketCount = 0;
        /// <summary>
        /// Builds a new list on each access by keeping every entry whose category is not
        /// FW_Assertion and casting it to QIMsg. The cast therefore holds only while non-assertion
        /// entries are QIMsg objects. Each read walks the whole master list, and adding to the
        /// returned list does not change iMsgList.
        /// </summary>
        public List<QIMsg> QImsgList
        {
            get
            {
                return iMsgList.FindAll(x => x.msgCategory != MsgCategory.FW_Assertion).Cast<QIMsg>().ToList();
            }
        }
        /// <summary>
        /// Complement of QImsgList: a new list of the FW_Assertion entries cast to AssersionMsg, or
        /// null if the master list is null.
        /// </summary>
        public List<AssersionMsg> FWAssersionList
        {
            get
            {
                return iMsgList?.FindAll(x => x.msgCategory == MsgCategory.FW_Assertion).Cast<AssersionMsg>().ToList();
            }
        }
        /// <summary>
        /// Returns the live master list itself rather than a filtered copy, so changes a caller
        /// makes to it are seen by the engine's lookbacks.
        /// </summary>
        public List<iMsg> MsgList
        {
            get
            {
                return iMsgList;
            }
        }
        /// <summary>
        /// Completed authentication exchanges in closing order. GetAuthenticationpkt reads this
        /// list's last entry to compute the time gap to the previous exchange, so each exchange is
        /// converted before it is appended here.
        /// </summary>
        public List<AuthMsg> AuthenticationMsg = null;
        /// <summary>
        /// The authentication exchange being assembled. UpdateAuthenticationMessages adds packets
        /// to it and swaps in a fresh AuthMsg each time one is closed and stored.
        /// </summary>
        AuthMsg authMsgobj = null;
        /// <summary>
        /// Runs of consecutive QI messages sharing a phase, appended to by updatePhasestoList.
        /// Assertion messages never enter it.
        /// </summary>
        public List<QIPhaseControl> qIPhaseList = null;
        /// <summary>
        /// Three payload decoders. Which one fills a message's elements depends on
        /// QIHelper.QIAppmode and, for FSK records in the PPDE modes, on the message type.
        /// </summary>
        QIPacketDataDecoder qIPacketDecode = null;
        QIPacketDataDecoder_V13 qIPacketDecode_V13 = null;
        QIPacketDataDecoder_Quavilor_PPDE qIPacketDecode_PPDE = null;
        /// <summary>
        /// Parameter bytes that SnifferDataRead does not label as reserved when formatting a
        /// General_Request. Any byte outside this list yields "{PT-Reserved}".
        /// </summary>
        static List<byte> PTxBytes = new List<byte> {0x00, 0x16, 0x17, 0x1E, 0x1F, 0x25, 0x26, 0x27,
                0x2E, 0x2F, 0x30, 0x31, 0x32, 0x36, 0x37, 0x3F, 0x46, 0x47, 0x4F, 0x56, 0x57, 0x5F, 0x66, 0x67, 0x6F, 0x76, 0x77, 0x7F, 0x8F };
        /// <summary>
        /// Parameter bytes that SnifferDataRead labels "{PT-Prop}" for a General_Request. This test
        /// runs last, so it overrides any label set from PTxBytes.
        /// </summary>
        static List<byte> PTxPropBytes = new List<byte> { 0x1E, 0x1F, 0x2E, 0x2F, 0x3F, 0x4F, 0x5F, 0x6F, 0x7F, 0x8F };
        /// <summary>
        /// Creates the empty lists and the three decoders. It also clears the host's
        /// AuthenticationPacketStore and the static AuthmsgInd, so constructing a new engine drops
        /// authentication rows left by an earlier one.
        /// </summary>
        public QImessageDecodeEngine()
        {
            iMsgList = new List<iMsg>();
            qIPacketDecode = new QIPacketDataDecoder();
            qIPacketDecode_V13 = new QIPacketDataDecoder_V13();
            qIPhaseList = new List<QIPhaseControl>();
            AuthenticationMsg = new List<AuthMsg>();
            authMsgobj = new AuthMsg();
            qIPacketDecode_PPDE = new QIPacketDataDecoder_Quavilor_PPDE();
            FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Clear();
            AuthmsgInd = 0;
        }
        /// <summary>
        /// Decodes a batch of raw records in order, appending each result to iMsgList and sending
        /// it to the host display. Nothing happens unless the batch is non-empty and its last
        /// record has data. Any exception stops the rest of the batch and is logged at Debug level.
        /// The finally block still resets the even/odd chain state, so the next call starts a fresh
        /// chain.
        /// </summary>
        public void DecodeCClineInfo(CClinerawdata<QiMessageStSpCwInd> pdMsgStSpCwInd)
        {
            try
            {
                if (pdMsgStSpCwInd.Count > 0)
                {
                    // Only the last record is checked for data here. An empty earlier record fails
                    // at the kind read below, and that failure ends the batch through the catch.
                    if (pdMsgStSpCwInd[pdMsgStSpCwInd.Count - 1].Rawdatalst.Count > 0)
                    {
                        int iMsgEndInd = 0;
                        int iMsgStartInd = 0;
                        for (int i = 0; i < pdMsgStSpCwInd.Count; i++)
                        {
                            // Bumps a counter on the host data manager once per record, before the
                            // record's kind is known.
                            FWAppObj.FWHost.RTDataManager.iCoilRemoveDetect++;
                            iMsgStartInd = 0;
                            iMsgEndInd = pdMsgStSpCwInd[i].Rawdatalst.Count;
                            if (m_LogBMCDecoded)
                            {
                                string sdebugmsg0 = string.Concat("Pkt decoded: Count=", (iMsgEndInd - iMsgStartInd).ToString(), ": rawdata -- >");
                                string stemp = BitConverter.ToString(pdMsgStSpCwInd[i].Rawdatalst.ToArray(), 0, pdMsgStSpCwInd[i].Rawdatalst.Count);
                                // BitConverter gives "0A-1B-2C". Replacing each dash with " 0x"
                                // gives "0A 0x1B 0x2C", so the first byte appears without a
                                // prefix.
                                stemp = stemp.Replace("-", " 0x");
                                sdebugmsg0 += stemp;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, sdebugmsg0);
                            }

                            List<byte> ccBytesList = new List<byte>();
                            ccBytesList.AddRange(pdMsgStSpCwInd[i].Rawdatalst);

                            // The first four bytes are reversed before matching, so ccType[0] is
                            // the fourth raw byte. For example, raw 00 00 01 00 becomes 00 01 00
                            // 00 and selects the ASK branch. A record shorter than four bytes
                            // throws here and ends the batch.
                            List<byte> ccType = ccBytesList.GetRange(0, 4);
                            ccType.Reverse();
                            ulong time = 0;
                            // Bytes 4 to 11 carry the start timestamp. A shorter record keeps time
                            // 0 and is only logged, so its branch below still runs.
                            if (ccBytesList.Count >= 12)
                            {
                                time = GetTimestampCClineStreamerData(ccBytesList.GetRange(4, 8));
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "#####################   Invalid Message bytes detected  #########################");
                            }

                            double dStTime1 = 0, dStp1 = 0;


                            // Converts ticks to a time through the host data manager when one
                            // exists, and otherwise scales them by
                            // HelperC2Lib.TimeStampMultiplier.
                            if (FWAppObj.FWHost.RTDataManager != null)

                                dStTime1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)time);
                            else
                                dStTime1 = (time * HelperC2Lib.TimeStampMultiplier);

                            // Kind 00 00 00 00 is an attach (ping detected) event. When attach and
                            // detach events are ignored, the empty branch falls through to the
                            // next record.
                            if ((ccType[0] == 0) && (ccType[1] == 0) && (ccType[2] == 0) && (ccType[3] == 0))
                            {
                                if (QIHelper.IgnoreAttachandDetach)
                                {

                                }
                                else
                                {
                                    QIMsg msg = new QIMsg();
                                    if (ccBytesList.Count >= 12)
                                    {
                                        // Clears the count of calibration ACKs that the FSK branch
                                        // uses in the modes that need two, so each attach starts
                                        // that count over.
                                        QIHelper.rp2Count = 0;
                                        msg.msgType = MsgType.Ping_Detected;
                                        msg.msgCategory = MsgCategory.TPT_Detected;
                                        msg.IsTesterMsg = true;
                                        // Start and stop share one timestamp because the event has
                                        // no duration.
                                        msg.dStartTime = dStTime1;
                                        msg.dStartTick = (long)time;
                                        msg.dStopTime = dStTime1;
                                        msg.dStopTick = (long)time;
                                        msg.iMsgInd = iQImsgind++;
                                        // A thirteenth byte, when present, is the coil type. It is
                                        // shown as the description and kept in
                                        // CoiltypeOfflinepacketupdate, which UpdatePhase later
                                        // reads to decide whether control packets belong to the
                                        // calibration phase.
                                        if (ccBytesList.Count >= 13)
                                        {
                                            msg.MsgDesc = ((CoilType)(ccBytesList[12])).ToString();
                                            QIHelper.CoiltypeOfflinepacketupdate = (CoilType)(ccBytesList[12]);
                                        }

                                        msg.iSubtestmsgind = isubtestCasemsgind_Qimsg++;
                                        // Attach resets the session flags before UpdatePhase runs.
                                        // Calibration is marked incomplete unless
                                        // DisCalibphaseinExermodeboolena is set, renegotiation
                                        // counts as complete, and both PPDE voltage-range flags
                                        // are cleared. UpdatePhase reads the calibration flag when
                                        // it sets BSUTCurrentPhase, so this order matters.
                                        if (!QIHelper.DisCalibphaseinExermodeboolena)
                                            QIHelper.IsCalibrationPhaseCompleted = false;
                                        QIHelper.IsRenegotiationPhaseCompleted = true;
                                        QIHelper.PPDE_Switch_VoltRange_to10V = false;
                                        QIHelper.PPDE_Switch_VoltRange_to20V = false;
                                        UpdatePhase(msg);

                                        // With masking off, messages whose type is Unknown are
                                        // logged and left out of both lists; with masking on,
                                        // every message is kept. The same rule is applied after
                                        // the detach and ASK branches.
                                        if (!QIHelper.EnableMaskingpackets)
                                        {
                                            if (msg.msgType != MsgType.Unknown)
                                            {
                                                updatePhasestoList(msg);
                                                iMsgList.Add(msg);
                                            }
                                            else
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Unknown msg in attach sequence " + msg.msgType.ToString() + "Rawdata: " + BitConverter.ToString(ccBytesList.ToArray()));
                                            }
                                        }
                                        else
                                        {
                                            updatePhasestoList(msg);
                                            iMsgList.Add(msg);

                                        }
                                        // The display row is produced even when the message was
                                        // not listed. The record's own iMsgInd becomes its global
                                        // packet index unless that index is negative.
                                        SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                    }
                                    else
                                    {
                                        // A ping record without a full timestamp produces no
                                        // message, only a user-facing notice.
                                        FWAppObj.FWHost.ShowMessage("Unknown message updated.");
                                    }
                                }
                            }
                            else if ((ccType[0] == 0) && (ccType[1] == 0) && (ccType[2] == 0) && (ccType[3] == 1))
                            {
                                // Kind 00 00 00 01 is a detach event. Unlike attach, it skips
                                // straight to the next record when attach and detach are ignored,
                                // and a record shorter than twelve bytes is dropped without
                                // notice.
                                if (QIHelper.IgnoreAttachandDetach)
                                {
                                    continue;
                                }
                                QIMsg msg = new QIMsg();
                                if (ccBytesList.Count >= 12)
                                {

                                    msg.msgType = MsgType.Shutdown;
                                    msg.msgCategory = MsgCategory.TPT_Removed;
                                    msg.IsTesterMsg = true;
                                    msg.dStartTime = dStTime1;
                                    msg.dStartTick = (long)time;
                                    msg.dStopTime = dStTime1;
                                    msg.dStopTick = (long)time;
                                    msg.iMsgInd = iQImsgind++;
                                    msg.iSubtestmsgind = isubtestCasemsgind_Qimsg++;
                                    if (!QIHelper.DisCalibphaseinExermodeboolena)
                                        QIHelper.IsCalibrationPhaseCompleted = false;
                                    QIHelper.IsRenegotiationPhaseCompleted = true;
                                    // Clearing ADCData means that a later transport packet is not
                                    // classified against a control request made before the detach.
                                    QIHelper.ADCData = ADCDataControl.None;
                                    UpdatePhase(msg);
                                    // An exchange still open at detach is closed here. With a null
                                    // message only the detach path of UpdateAuthenticationMessages
                                    // runs, which stores the exchange and starts a new one.
                                    if (authMsgobj.AuthMsgType != AuthenticationMsgType.NONE)
                                        UpdateAuthenticationMessages(null, true);
                                    if (!QIHelper.EnableMaskingpackets)
                                    {
                                        if (msg.msgType != MsgType.Unknown)
                                        {
                                            updatePhasestoList(msg);
                                            iMsgList.Add(msg);
                                        }
                                        else
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Unknown msg in Detach sequence " + msg.msgType.ToString() + "Rawdata: " + BitConverter.ToString(ccBytesList.ToArray()));
                                        }
                                    }
                                    else
                                    {
                                        updatePhasestoList(msg);
                                        iMsgList.Add(msg);
                                    }
                                    SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                }
                            }

                            else if ((ccType[0] == 0) && (ccType[1] == 1) && (ccType[2] == 0) && (ccType[3] == 0))
                            {
                                QIMsg msg = new QIMsg();
                                QIMsg lastmsg = new QIMsg();
                                if (ccBytesList.Count >= 20)
                                {
                                    // The stop timestamp is the last eight bytes of the record.
                                    ulong estime = 0;
                                    if (ccBytesList.Count >= 12)
                                        estime = GetTimestampCClineStreamerData(ccBytesList.GetRange(ccBytesList.Count - 8, 8));
                                    if (FWAppObj.FWHost.RTDataManager != null)
                                        dStp1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)estime);
                                    else
                                        dStp1 = (estime * HelperC2Lib.TimeStampMultiplier);
                                    msg.dStopTick = (long)estime;
                                    msg.dStopTime = dStp1;
                                    List<byte> ccBytes = ccBytesList.GetRange(12, ccBytesList.Count - 12 - 8);
                                    // The status bytes are taken before they are cut from the
                                    // payload. Unlike in the FSK branch, they are not reversed
                                    // here.
                                    List<byte> ccTypetemp = ccBytes.GetRange(ccBytes.Count - 4, 4);

                                    //ignore asktype error packets
                                    if (ccTypetemp[3] != 0x01)
                                    {
                                        ccBytes.RemoveRange(ccBytes.Count - 4, 4);
                                        // Removes the record's padding count from the end, leaving
                                        // header, body and checksum.
                                        ccBytes.RemoveRange(ccBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros, (int)pdMsgStSpCwInd[i].iPaddedZeros);
                                        // The first payload byte is the header and is cast to
                                        // MsgType. QiTechDevop maps it through its own table.
                                        // Headers 0x00 and 0x30 are forced to Unknown, which drops
                                        // them when masking is off.
                                        msg.msgType = (MsgType)ccBytes[0];
                                        if (QIHelper.QIAppmode == QIAppMode.QiTechDevop)
                                        {
                                            msg.msgType = QIHelper.updateTechDevopsMsgTypes(ccBytes[0]);
                                        }
                                        if (ccBytes[0] == 0 || ccBytes[0] == 0x30)
                                            msg.msgType = MsgType.Unknown;
                                        msg.PktByteList.AddRange(ccBytes);
                                        msg.msgCategory = MsgCategory.ASKMessage;
                                        msg.IsTesterMsg = true;

                                        msg.dStartTime = dStTime1;
                                        msg.dStartTick = (long)time;

                                        // Status byte 2 is stored as the preamble count.
                                        msg.PreambleCount = ccTypetemp[2];
                                        msg.dStartheaderTime = msg.dStartTime + ((11) * Timeperbit);
                                        msg.iMsgInd = iQImsgind++;
                                        msg.iSubtestmsgind = isubtestCasemsgind_Qimsg++;
                                        // The last payload byte is kept as the checksum shown in
                                        // the display tree.
                                        msg.Checksum = ccBytes[ccBytes.Count - 1];

                                        // These modes decode with the V13 decoder and feed the
                                        // authentication tracker, after forcing header 0x31 to the
                                        // 16-bit received power type. Other modes use the older
                                        // decoder, where an 8-bit received power packet becomes
                                        // Rectified_Power under spec version 1.0.
                                        if (QIHelper.QIAppmode == QIAppMode.QiApp_V13_StDec ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_ADT ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_XTST ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13 ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_POST ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_SST ||
                                            QIHelper.QIAppmode == QIAppMode.ePOP ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_CE ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_DPT ||
                                            QIHelper.QIAppmode == QIAppMode.AuthApp ||
                                            QIHelper.QIAppmode == QIAppMode.BSUTApp ||
                                            QIHelper.QIAppmode == QIAppMode.WPCDemoApp ||
                                            QIHelper.QIAppmode == QIAppMode.WPCDemoAppPC1 ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_WPC_CP ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_PRT ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_MFi ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_DEMO ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_PWR ||
                                            QIHelper.QIAppmode == QIAppMode.QiTechDevop
                                            )
                                        {
                                            if (ccBytes[0] == 0x31)
                                                msg.msgType = MsgType._16_bit_Received_Power;
                                            qIPacketDecode_V13.QIMessageDecoder_V13(msg);
                                            // Runs before msg is appended, so the tracker's
                                            // lookbacks see only earlier packets.
                                            UpdateAuthenticationMessages(msg);
                                        }
                                        else
                                        {
                                            if (msg.msgType == MsgType._8_bit_Received_Power)
                                            {
                                                if (QIHelper.QI_Spec_Version == QISpecVersion.V_1_0)
                                                {
                                                    msg.msgType = MsgType.Rectified_Power;
                                                }
                                            }
                                            qIPacketDecode.QIMessageDecoder(msg);
                                        }

                                        // Renegotiation ends when a Control_Error follows a
                                        // Renegotiate packet, or when a 16-bit received power
                                        // packet follows any packet in the renegotiation phase. In
                                        // the second case the compound condition lets only the
                                        // 16-bit type reach the inner test. Each QImsgList
                                        // reference rebuilds the filtered list.
                                        if (QImsgList != null && QImsgList.Count > 0)
                                        {
                                            //update only phase completion of negotiation phase
                                            lastmsg = QImsgList.Last<QIMsg>();
                                            if (lastmsg?.msgType == MsgType.Renegotiate)
                                            {
                                                if (msg.msgType == MsgType.Control_Error)
                                                {
                                                    QIHelper.IsRenegotiationPhaseCompleted = true;
                                                }
                                            }
                                            else if (lastmsg?.phaseType == Phase_Type.Renegotiation_phase
                                                && (msg.msgType != MsgType.Control_Error && msg.msgType != MsgType._24_bit_Received_Power || msg.msgType == MsgType._16_bit_Received_Power))
                                            {
                                                if (msg.msgType == MsgType._16_bit_Received_Power)
                                                {
                                                    QIHelper.IsRenegotiationPhaseCompleted = true;
                                                }
                                            }

                                        }
                                        // Proprietary headers copy the phase of the latest ASK
                                        // message already in the master list, turning Ping_Phase
                                        // into identification and configuration. With three or
                                        // fewer listed messages, or no ASK message found, they
                                        // default to identification and configuration. The search
                                        // does not examine index 0.
                                        if (msg.msgType == MsgType.Proprietary_0x18
                                            || msg.msgType == MsgType.Proprietary_0x19
                                            || msg.msgType == MsgType.Proprietary_0x28
                                            || msg.msgType == MsgType.Proprietary_0x29
                                            || msg.msgType == MsgType.Proprietary_0x38
                                            || msg.msgType == MsgType.Proprietary_0x48
                                            || msg.msgType == MsgType.Proprietary_0x58
                                            || msg.msgType == MsgType.Proprietary_0x68
                                            || msg.msgType == MsgType.Proprietary_0x78
                                            || msg.msgType == MsgType.Proprietary_0x84
                                            || msg.msgType == MsgType.Proprietary_0xA4
                                            || msg.msgType == MsgType.Proprietary_0xC4
                                            || msg.msgType == MsgType.Proprietary_0xE2)
                                        {
                                            if (msg.msgType == MsgType.Proprietary_0x28)
                                            {
                                                // Only in DPT mode: a four-byte 0x28 packet whose
                                                // second byte is 0x06 sets one of the two
                                                // voltage-range flags, according to whether its
                                                // third byte is 0x2C or 0x69.
                                                if (QIHelper.QIAppmode == QIAppMode.QiApp_V13_DPT)
                                                {
                                                    if (msg.PktByteList.Count == 4)
                                                    {
                                                        if (msg.PktByteList[0] == 0x28 && msg.PktByteList[1] == 0x06 && msg.PktByteList[2] == 0x2C)
                                                            QIHelper.PPDE_Switch_VoltRange_to10V = true;
                                                        else if (msg.PktByteList[0] == 0x28 && msg.PktByteList[1] == 0x06 && msg.PktByteList[2] == 0x69)
                                                            QIHelper.PPDE_Switch_VoltRange_to20V = true;
                                                    }
                                                }
                                            }
                                            if (iMsgList.Count > 3)
                                            {
                                                iMsg tmpmsg = null;
                                                // The backward search stops at the newest ASK
                                                // message, so assertions and FSK packets listed
                                                // after it are passed over.
                                                for (int j = iMsgList.Count - 1; j > 0; j--)
                                                {
                                                    if (iMsgList[j].msgCategory == MsgCategory.ASKMessage)
                                                    {
                                                        tmpmsg = iMsgList[j];
                                                        break;
                                                    }
                                                }
                                                if (tmpmsg != null)
                                                {
                                                    if (((QIMsg)tmpmsg).phaseType == Phase_Type.Ping_Phase)
                                                        msg.phaseType = Phase_Type.Identification_And_Configuration_Phase;
                                                    else
                                                        msg.phaseType = ((QIMsg)tmpmsg).phaseType;
                                                }
                                                else
                                                    msg.phaseType = Phase_Type.Identification_And_Configuration_Phase;
                                            }
                                            else
                                                msg.phaseType = Phase_Type.Identification_And_Configuration_Phase;
                                        }
                                        else if (QIHelper.allReservedMessageList.Contains(msg.msgType))
                                        {
                                            // Reserved headers use the same lookback as
                                            // proprietary ones but fall back to the negotiation
                                            // phase instead.
                                            if (iMsgList.Count > 3)
                                            {
                                                iMsg tmpmsg = null;
                                                for (int j = iMsgList.Count - 1; j > 0; j--)
                                                {
                                                    if (iMsgList[j].msgCategory == MsgCategory.ASKMessage)
                                                    {
                                                        tmpmsg = iMsgList[j];
                                                        break;
                                                    }
                                                }
                                                if (tmpmsg != null)
                                                {
                                                    if (((QIMsg)tmpmsg).phaseType == Phase_Type.Ping_Phase)
                                                        msg.phaseType = Phase_Type.Identification_And_Configuration_Phase;
                                                    else
                                                        msg.phaseType = ((QIMsg)tmpmsg).phaseType;
                                                }
                                                else
                                                    msg.phaseType = Phase_Type.Negotiation_phase;
                                            }
                                            else
                                                msg.phaseType = Phase_Type.Negotiation_phase;
                                        }
                                        else
                                            UpdatePhase(msg);
                                        if (!QIHelper.EnableMaskingpackets)
                                        {
                                            if (msg.msgType != MsgType.Unknown)
                                            {
                                                updatePhasestoList(msg);
                                                iMsgList.Add(msg);
                                            }
                                            else
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Unknown ASK message sequence " + msg.msgType.ToString() + "Rawdata: " + BitConverter.ToString(ccBytesList.ToArray()));
                                            }
                                        }

                                        else
                                        {
                                            updatePhasestoList(msg);
                                            iMsgList.Add(msg);
                                        }
                                        SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                    }
                                }

                                else
                                {
                                    // An ASK record shorter than 20 bytes produces only a
                                    // user-facing notice.
                                    FWAppObj.FWHost.ShowMessage("Unknown message updated.");
                                }
                            }

                            else if ((ccType[0] == 0) && (ccType[1] == 3) && (ccType[2] == 0) && (ccType[3] == 0))
                            {
                                // Kind 00 03 00 00 is an FSK packet with the same layout as the
                                // ASK record. Its status bytes are reversed below, so indexes 2
                                // and 3 then hold the second and first raw status bytes.
                                QIMsg msg = new QIMsg();
                                if (ccBytesList.Count >= 20)
                                {
                                    ulong estime = 0;
                                    if (ccBytesList.Count >= 12)
                                        estime = GetTimestampCClineStreamerData(ccBytesList.GetRange(ccBytesList.Count - 8, 8));
                                    if (FWAppObj.FWHost.RTDataManager != null)
                                        dStp1 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)estime);
                                    else
                                        dStp1 = (estime * HelperC2Lib.TimeStampMultiplier);
                                    msg.dStopTick = (long)estime;
                                    msg.dStopTime = dStp1;
                                    List<byte> ccBytes = ccBytesList.GetRange(12, ccBytesList.Count - 12 - 8);
                                    List<byte> ccTypetemp = ccBytes.GetRange(ccBytes.Count - 4, 4);
                                    ccBytes.RemoveRange(ccBytes.Count - 4, 4);
                                    ccBytes.RemoveRange(ccBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros, (int)pdMsgStSpCwInd[i].iPaddedZeros);
                                    // The header byte gives the first guess at the type, and a
                                    // response code in the status then overrides it.
                                    if (ccBytes?.Count > 0)
                                        msg.msgType = FSK_msg_decoder(ccBytes[0]);
                                    ccTypetemp.Reverse();
                                    // Response codes are matched by exact value: 0x01 ACK, 0x02
                                    // NAK, 0x04 ND and 0x08 ATN, each stored with a fixed one-byte
                                    // payload (0xFF, 0x00, 0xAA, 0xCC). A value with several bits
                                    // set matches none of them and keeps the header type.
                                    if (ccTypetemp[2] == 0x01)
                                    {
                                        msg.msgType = MsgType.ACK;
                                        msg.PktByteList.Add(0xFF);
                                    }
                                    else if (ccTypetemp[2] == 0x02)
                                    {
                                        msg.msgType = MsgType.NAK;
                                        msg.PktByteList.Add(0x00);
                                    }
                                    else if (ccTypetemp[2] == 0x04)
                                    {
                                        msg.msgType = MsgType.ND;
                                        msg.PktByteList.Add(0xAA);
                                    }
                                    else if (ccTypetemp[2] == 0x08)
                                    {
                                        msg.msgType = MsgType.ATN;
                                        msg.PktByteList.Add(0xCC);
                                    }

                                    // When no response code matched, the whole payload becomes the
                                    // packet bytes.
                                    if (msg.PktByteList?.Count <= 0)
                                        msg.PktByteList.AddRange(ccBytes);
                                    // A non-zero error byte replaces the type with the matching
                                    // FSK_Error value and description, and replaces the packet
                                    // bytes with the four status bytes in reversed order. An
                                    // unlisted error value gives FSK_Error with no description.
                                    if (ccTypetemp[3] != 0)
                                    {
                                        if (ccTypetemp[3] == 0x01)
                                        {
                                            msg.msgType = MsgType.FSK_Error_01;
                                            msg.MsgDesc = "[BMC Error]";
                                        }
                                        else if (ccTypetemp[3] == 0x02)
                                        {
                                            msg.msgType = MsgType.FSK_Error_02;
                                            msg.MsgDesc = "[SOP Error]";
                                        }
                                        else if (ccTypetemp[3] == 0x04)
                                        {
                                            msg.msgType = MsgType.FSK_Error_04;
                                            msg.MsgDesc = "[Parity Error]";
                                        }
                                        else if (ccTypetemp[3] == 0x08)
                                        {
                                            msg.msgType = MsgType.FSK_Error_08;
                                            msg.MsgDesc = "[EOP Error]";
                                        }
                                        else if (ccTypetemp[3] == 0x10)
                                        {
                                            msg.msgType = MsgType.FSK_Error_10;
                                            msg.MsgDesc = "[Checksum Error]";
                                        }
                                        else if (ccTypetemp[3] == 0x20)
                                        {
                                            msg.msgType = MsgType.FSK_Error_20;
                                            msg.MsgDesc = "[Byte Cnt Error]";
                                        }
                                        else
                                            msg.msgType = MsgType.FSK_Error;

                                        msg.PktByteList.Clear();
                                        msg.PktByteList.AddRange(ccTypetemp);
                                    }
                                    msg.msgCategory = MsgCategory.FSKMessage;
                                    // FSK packets are marked as not coming from the tester, while
                                    // ASK packets are marked as tester messages.
                                    msg.IsTesterMsg = false;

                                    msg.dStartTime = dStTime1;
                                    msg.dStartTick = (long)time;
                                    msg.iMsgInd = iQImsgind++;
                                    msg.iSubtestmsgind = isubtestCasemsgind_Qimsg++;
                                    //updation to decode technical devops
                                    if (QIHelper.QIAppmode == QIAppMode.QiApp_V13_StDec ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_ADT ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_XTST ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13 ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_POST ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_SST ||
                                            QIHelper.QIAppmode == QIAppMode.ePOP ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_CE ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_DPT ||
                                            QIHelper.QIAppmode == QIAppMode.AuthApp ||
                                            QIHelper.QIAppmode == QIAppMode.BSUTApp ||
                                            QIHelper.QIAppmode == QIAppMode.WPCDemoApp ||
                                            QIHelper.QIAppmode == QIAppMode.WPCDemoAppPC1 ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_WPC_CP ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_PRT ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_MFi ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_DEMO ||
                                            QIHelper.QIAppmode == QIAppMode.QiApp_V13_PWR ||
                                            QIHelper.QIAppmode == QIAppMode.QiTechDevop
                                            )
                                    {
                                        qIPacketDecode_V13.QIMessageDecoder_V13(msg);
                                        UpdateAuthenticationMessages(msg);
                                    }
                                    else if (((QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE) || (QIHelper.QIAppmode == QIAppMode.HMI_PPDE))
                                        && (msg.msgType == MsgType.PP_TX || msg.msgType == MsgType.Tx_Type
                                        || msg.msgType == MsgType.PP_ID || msg.msgType == MsgType.PP_SET || msg.msgType == MsgType.Charge_stop))
                                    {
                                        qIPacketDecode_PPDE.QIMessageDecoder(msg);
                                        msg.Checksum = ccBytes[ccBytes.Count - 1];
                                    }
                                    else
                                    {
                                        if (QIHelper.QIAppmode == QIAppMode.HMI_PPDE)
                                        {
                                            qIPacketDecode_V13.QIMessageDecoder_V13(msg);
                                            UpdateAuthenticationMessages(msg);
                                        }
                                        else
                                            qIPacketDecode.QIMessageDecoder(msg);
                                    }
                                    // FSK packets inherit the phase of the last QI message instead
                                    // of calling UpdatePhase, so they never change
                                    // BSUTCurrentPhase.
                                    QIMsg lastmsg = null;
                                    if (QImsgList != null && QImsgList.Count > 0)
                                    {
                                        lastmsg = QImsgList.Last<QIMsg>();
                                        msg.phaseType = lastmsg.phaseType;
                                        if (lastmsg.msgType == MsgType._24_bit_Received_Power ||
                                            lastmsg.msgType == MsgType._16_bit_Received_Power)
                                        {
                                            // Calibration completes on an ACK to a received power
                                            // packet whose second byte has its low three bits
                                            // equal to 2 (for example, 0x0A & 0x07 = 2). The
                                            // listed modes need one such ACK. Other modes need two
                                            // since the last attach, counted in rp2Count.
                                            if ((lastmsg.PktByteList[1] & 0x07) == 2)
                                            {
                                                if (msg.msgType == MsgType.ACK)
                                                {
                                                    if (QIHelper.QIAppmode == QIAppMode.QiApp_V10 ||
                                                        QIHelper.QIAppmode == QIAppMode.QiApp_V11 ||
                                                        QIHelper.QIAppmode == QIAppMode.QiApp_V12 ||
                                                        QIHelper.QIAppmode == QIAppMode.QiApp_V10_MFi ||
                                                        QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE ||
                                                        QIHelper.QIAppmode == QIAppMode.HMI_PPDE ||
                                                        QIHelper.QIAppmode == QIAppMode.QiTechDevop)
                                                        QIHelper.IsCalibrationPhaseCompleted = true;
                                                    else
                                                    {
                                                        QIHelper.rp2Count++;
                                                        if (QIHelper.rp2Count == 2)//fix for detection of calibration completed
                                                            QIHelper.IsCalibrationPhaseCompleted = true;
                                                    }
                                                }
                                            }
                                        }
                                        else if (lastmsg.msgType == MsgType.Specific_Request && lastmsg.PktByteList[1] == 0)//Renego for other than null
                                        {
                                            QIHelper.IsRenegotiationPhaseCompleted = true;
                                        }
                                        else if (lastmsg.msgType == MsgType.Auxiliary_Data_Control)
                                        {
                                            if (msg.msgType != MsgType.ACK)
                                                QIHelper.ADCData = ADCDataControl.None;
                                        }
                                    }
                                    // FSK messages are always listed, whatever their type and the
                                    // masking setting.
                                    updatePhasestoList(msg);
                                    iMsgList.Add(msg);
                                    SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                }
                                else
                                {
                                    FWAppObj.FWHost.ShowMessage("Unknown message updated.");
                                }
                            }

                            else if ((ccType[0] == 1) && (ccType[1] == 0) && (ccType[2] == 0) && (ccType[3] == 0))
                            {

                                AssersionMsg msg = new AssersionMsg();
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                if (ccBytesList.Count >= 12)
                                {
                                    List<byte> ccBytes = ccBytesList.GetRange(12, ccBytesList.Count - 12);
                                    ccBytes.RemoveRange(ccBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros, (int)pdMsgStSpCwInd[i].iPaddedZeros);
                                    List<byte> TS = ccBytes.GetRange(0, 4);
                                    List<byte> ccTypetemp = ccBytes.GetRange(4, 4);
                                    byte msgType = (byte)(ccTypetemp[0] & 0x0F);
                                    int ritu = System.BitConverter.ToInt32(ccTypetemp.ToArray(), 0);
                                    int tstno = BitConverter.ToInt32(TS.ToArray(), 0);
                                    msg.PktByteList.AddRange(ccBytes);
                                    // Sub-type 1 holds the test status in bits 4 to 7; for
                                    // example, ritu 0x21 gives sub-type 1 and status 2.
                                    if (msgType == 0x01)
                                    {
                                        int testStat = ((ritu >> 4) & 0x0F);
                                        msg.testStatus = (TestStatus)testStat;
                                        msg.msgType = MsgType.Test_Status;
                                        msg.MsgDesc = ((TestStatus)testStat).ToString();
                                        msg.msgCategory = MsgCategory.FW_Assertion;
                                    }
                                    else if (msgType == 0x02)
                                    {
                                        // Sub-type 2 packs the test ID in bits 4 to 11, the
                                        // subtest ID in bits 12 to 16, the step in bits 17 to 21
                                        // and the action in bits 22 to 29. Example: ritu
                                        // 0x00423052 gives sub-type 2, test ID 0x05, subtest 3,
                                        // step 1 and action 1.
                                        int ritutemp = (ritu >> 4) & 0xFF;
                                        int stId = (ritu >> 12) & 0x1f;
                                        int tNo = (ritu >> 17) & 0x1f;
                                        int action = (ritu >> 22) & 0xff;
                                        msg.iTestID = ritutemp;
                                        msg.iSubTestID = stId;
                                        msg.iTestNo = tNo;
                                        msg.testAction = (TestAction)action;
                                        msg.msgType = MsgType.Test_Execution;
                                        msg.msgCategory = MsgCategory.FW_Assertion;
                                        msg.MsgDesc = ((TestAction)action).ToString();
                                    }
                                    else if (msgType == 0x03)
                                    {
                                        // Sub-type 3 names the peripheral in bits 4 to 7 and gives
                                        // its value in bits 8 to 31. Bits 0 to 2 of the first word
                                        // go to EloadSwitchState and bits 3 to 5 go to eloadMode.
                                        int pheriToControl = (ritu >> 4) & 0x0F;
                                        int value = ((ritu >> 8) & 0xFFFFFF);
                                        int eLoadMode = tstno & 0x07;
                                        int eLoadswitchMode = (tstno >> 3) & 0x07;
                                        double ritutemp = value;
                                        msg.pheripheralSet = (HW_PheripheralSet)pheriToControl;
                                        msg.EloadSwitchState = (SwitchState)eLoadMode;
                                        msg.eloadMode = (EloadMode)eLoadswitchMode; //updation to check CC or CP mode
                                        // In CR mode a Set_Load value becomes a load figure. With
                                        // load handling on and a positive value, the 5W FOD
                                        // profile after calibration divides a coil-dependent power
                                        // by value/1000 and rounds: pncoil38 with value 4000 gives
                                        // 12000 / 4 = 3000. Before calibration it keeps value/1000
                                        // to three places. Other profiles use 5000, or 10000 in
                                        // the MFi and PPDE modes.
                                        if (msg.eloadMode == EloadMode.CR_Mode)
                                        {
                                            if (msg.pheripheralSet == HW_PheripheralSet.Set_Load)
                                            {
                                                if (QIHelper.IsLoadHandleEnabled && ritutemp > 0)
                                                {
                                                    if (QIHelper.FODtestCaseDecode == DutProfile._5W)
                                                    {
                                                        int powervalue = 5000;
                                                        if (QIHelper.IsCalibrationPhaseCompleted)
                                                        {
                                                            if (QIHelper.SelectedcoilTypeinFW == CoilType.pncoil21)
                                                                powervalue = 5000;
                                                            else if (QIHelper.SelectedcoilTypeinFW == CoilType.pncoil38 || QIHelper.SelectedcoilTypeinFW == CoilType.pncoil36)
                                                                powervalue = 12000;
                                                            else if (QIHelper.SelectedcoilTypeinFW == CoilType.pncoil_11)
                                                                powervalue = 7000;
                                                            else if (QIHelper.SelectedcoilTypeinFW == CoilType.pncoil22)
                                                                powervalue = 9000;

                                                            msg.EloadValue = Math.Round((powervalue) / ((ritutemp) / 1000));
                                                            QIHelper._dCurrentLoad = msg.EloadValue;
                                                        }
                                                        else
                                                        {
                                                            //Changes for getting Eload value based on units
                                                            msg.EloadValue = Math.Round((ritutemp) / (1000), 3);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        int powervalue = 5000;
                                                        if (QIHelper.QIAppmode == QIAppMode.QiApp_V10_MFi || QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE || QIHelper.QIAppmode == QIAppMode.HMI_PPDE)
                                                            powervalue = 10000;
                                                        msg.EloadValue = Math.Round((powervalue) / ((ritutemp) / 1000));
                                                        QIHelper._dCurrentLoad = msg.EloadValue;
                                                    }
                                                }
                                                else
                                                {
                                                    // Without load handling, or for a zero value, the
                                                    // value is divided by 1000, and any positive result
                                                    // is remembered as the current resistive load.
                                                    msg.EloadValue = ((ritutemp) / 1000);
                                                    if (msg.EloadValue > 0)
                                                        QIHelper._dCurrentresistiveload = msg.EloadValue;
                                                }
                                            }
                                            else
                                            {
                                                // Other peripherals in CR mode are divided by 1000,
                                                // while non-CR modes keep the raw value.
                                                msg.EloadValue = ((ritutemp) / 1000);
                                            }
                                        }
                                        else
                                            msg.EloadValue = ritutemp;
                                        msg.msgType = MsgType.HW_Peripheral_Control;
                                        msg.msgCategory = MsgCategory.FW_Assertion;
                                        //updation to decode RLoad value
                                        if (msg.pheripheralSet == HW_PheripheralSet.Set_RLoad)
                                        {
                                            // Set_RLoad replaces the value with the combined load
                                            // from GetRLoadvalue. In QiTechDevop a result of 255
                                            // is shown as 250.
                                            msg.EloadValue = GetRLoadvalue((int)ritutemp);
                                            if (QIHelper.QIAppmode == QIAppMode.QiTechDevop)
                                            {
                                                if (msg.EloadValue == 255)
                                                {
                                                    msg.EloadValue = 250;
                                                }
                                            }
                                        }
                                        // In the MFi and PPDE modes, a positive Set_Load value
                                        // with load handling off is discarded entirely. The
                                        // continue moves to the next record before anything is
                                        // listed or displayed.
                                        if (QIHelper.QIAppmode == QIAppMode.QiApp_V10_MFi || QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE || QIHelper.QIAppmode == QIAppMode.HMI_PPDE)
                                        {
                                            if (msg.pheripheralSet == HW_PheripheralSet.Set_Load)
                                            {
                                                if (!QIHelper.IsLoadHandleEnabled)
                                                {
                                                    //ignore
                                                    if (ritutemp > 0)
                                                        continue;
                                                }
                                            }
                                        }
                                        // The description reads Ohms, except for Set_Load with
                                        // load handling on after calibration, when the same number
                                        // is labelled mA.
                                        msg.MsgDesc = Math.Round(msg.EloadValue, 2).ToString() + " Ohms";
                                        if (QIHelper.IsLoadHandleEnabled && (msg.pheripheralSet == HW_PheripheralSet.Set_Load))
                                        {
                                            if (!QIHelper.IsCalibrationPhaseCompleted)
                                                msg.MsgDesc = Math.Round(msg.EloadValue, 2).ToString() + " Ohms";
                                            else
                                                msg.MsgDesc = Math.Round(msg.EloadValue, 2).ToString() + " mA";
                                        }
                                    }
                                    else if (msgType == 0x04)
                                    {
                                        // Sub-type 4 sends bits 4 to 11 to the static SS_Volt. The
                                        // field from bit 12 up is a voltage in thousandths, so
                                        // 5000 is shown as "5 V".
                                        int sigStrength = ((ritu >> 4) & 0xFF);
                                        int reciVolt = ((ritu >> 12) & 0xFFFFFF);
                                        msg.msgType = MsgType.Signal_Strength_Rectified_Voltage;
                                        msg.msgCategory = MsgCategory.FW_Assertion;
                                        msg.MsgDesc = ((double)reciVolt / 1000).ToString() + " V";
                                        msg.RectVoltofSS = (double)reciVolt / 1000;
                                        SS_Volt = (sigStrength);
                                    }
                                    else if (msgType == 0x05)
                                    {
                                        msg.msgType = MsgType.Signal_Strength_Value;
                                        // Sub-type 5 takes the signal strength value from bits 20
                                        // to 27.
                                        int valueSS = ((ritu >> 20) & 0xFF);
                                        if (double.IsNaN(((double)valueSS)))
                                            valueSS = 0;

                                        msg.RectVoltofSS = valueSS;
                                        msg.msgCategory = MsgCategory.FW_Assertion;
                                    }
                                    else if (msgType == 0x06)
                                    {
                                        // Sub-type 6 carries a second selector in bits 4 to 7. Its
                                        // cases read further bytes of ritu and, in some cases, the
                                        // low byte of tstno.
                                        int vddSubType = ((ritu >> 4) & 0x0F);
                                        if (vddSubType == 1) // FOD Test Case
                                        {
                                            // Case 1 sets session state. A non-zero byte 1 selects
                                            // the 5W profile, byte 2 is the coil type, and byte 3
                                            // turns load handling on (1) or off (0); any other
                                            // value leaves load handling as it was.
                                            msg.msgType = MsgType.FOD_Test_Case_Info;
                                            int ritutemp = ((ritu >> 8) & 0xFF);
                                            if (ritutemp > 0)
                                                QIHelper.FODtestCaseDecode = DutProfile._5W;
                                            else
                                                QIHelper.FODtestCaseDecode = DutProfile.Unknown;

                                            ritutemp = ((ritu >> 16) & 0xFF);
                                            QIHelper.FODtestCoilSelect = (CoilType)ritutemp;
                                            ritutemp = (ritu >> 24) & 0xFF;
                                            if (ritutemp == 1)
                                            {
                                                QIHelper.IsLoadHandleEnabled = true;
                                                QIHelper.IgnoreEloadpackets = false;
                                            }
                                            else if (ritutemp == 0)
                                            {
                                                QIHelper.IsLoadHandleEnabled = false;
                                                QIHelper.IgnoreEloadpackets = true;
                                            }
                                        }
                                        else if (vddSubType == 2)//Authentication status
                                        {
                                            // Case 2: byte 1 names the authentication packet type
                                            // and byte 2 gives its status. Unlisted values leave
                                            // those fields at the message's defaults.
                                            msg.msgType = MsgType.Authentication_status;
                                            int ritutemp = ((ritu >> 8) & 0xFF);
                                            if (ritutemp == 0x01)
                                                msg.AuthPktType = Auth_Pkt_Type.Certificate_Chain;
                                            else if (ritutemp == 0x02)
                                                msg.AuthPktType = Auth_Pkt_Type.Challenge_Auth;
                                            else if (ritutemp == 0x07)
                                                msg.AuthPktType = Auth_Pkt_Type.Digest;
                                            else if (ritutemp == 0x0A)
                                                msg.AuthPktType = Auth_Pkt_Type.Verify_Signature;

                                            ritutemp = ((ritu >> 16) & 0xFF);
                                            if (ritutemp == 0x01)
                                                msg.AuthStat = Auth_Status.Valid;
                                            else if (ritutemp == 0x02)
                                                msg.AuthStat = Auth_Status.Not_Valid;
                                            else if (ritutemp == 0x03)
                                                msg.AuthStat = Auth_Status.ChainLinkingError; //Updation for 1.3 new status
                                        }
                                        else if (vddSubType == 3)//Threshold status
                                        {
                                            // Case 3: byte 1 picks the threshold description; any
                                            // other value leaves the description unset.
                                            msg.msgType = MsgType.Threshold_status;
                                            int ritutemp = ((ritu >> 8) & 0xFF);
                                            if (ritutemp == 0x01)
                                                msg.MsgDesc = "Under Voltage";
                                            else if (ritutemp == 0x02)
                                                msg.MsgDesc = "Over Voltage";
                                            else if (ritutemp == 0x03)
                                                msg.MsgDesc = "Ping Voltage";
                                        }
                                        else if (vddSubType == 4) //Rectified volt and current
                                        {
                                            // Case 4: bits 8 to 23 give the rectified voltage in
                                            // thousandths. The current joins tstno's low byte as
                                            // the high byte with ritu's top byte as the low byte:
                                            // 0x01 and 0x2C give 0x012C = 300, stored as 0.3. Both
                                            // values always reach the V13 decoder; without the
                                            // real-time plot property the message gets action ND,
                                            // which keeps it out of the list.
                                            int ritutemp = ((ritu >> 8) & 0xFFFF);
                                            int rectifeidcur = ((tstno) << 8 & 0x00ff00) | (ritu >> 24 & 0x0000ff);
                                            qIPacketDecode_V13.rectifeiddata.RectifeidVoltage = (double)ritutemp / 1000;
                                            qIPacketDecode_V13.rectifeiddata.RectifiedCurrent = (double)rectifeidcur / 1000;
                                            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UpdateRealTimePlot))
                                            {
                                                msg.msgType = MsgType.Rectified_Volt_Current;
                                                msg.MsgDesc = "V : " + ((double)ritutemp / 1000).ToString("##0.####") + "V : ";
                                                msg.MsgDesc = msg.MsgDesc + "I : " + ((double)rectifeidcur / 1000).ToString("##0.####") + "A";
                                            }
                                            else
                                                msg.testAction = TestAction.ND;
                                        }
                                        else if (vddSubType == 5) //Rectified Power and received power
                                        {
                                            // Case 5 builds the same tstno/top-byte value as case
                                            // 4 and stores it in RectifedPower. The description
                                            // labels bits 8 to 23 as rectified and that value as
                                            // received.
                                            int ritutemp = ((ritu >> 8) & 0xFFFF);
                                            int rectifeidcur = ((tstno) << 8 & 0x00ff00) | (ritu >> 24 & 0x0000ff);
                                            qIPacketDecode_V13.rectifeiddata.RectifedPower = (double)rectifeidcur / 1000;
                                            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UpdateRealTimePlot))
                                            {
                                                msg.msgType = MsgType.Rectified_Pwr_Received_Pwr;
                                                msg.MsgDesc = "Rectified : " + ((double)ritutemp / 1000).ToString("##0.####") + "W : ";
                                                msg.MsgDesc = msg.MsgDesc + "Received : " + ((double)rectifeidcur / 1000).ToString("##0.####") + "W";
                                            }
                                            else
                                                msg.testAction = TestAction.ND;
                                        }
                                        else if (vddSubType == 6)//calibration phase info
                                        {
                                            // Case 6 reads bits 8 to 11; value 2 also marks
                                            // calibration as complete for phase tracking.
                                            msg.msgType = MsgType.calibration_Info;
                                            int ritutemp = ((ritu >> 8) & 0x0F);
                                            if(ritutemp == 1)
                                                msg.MsgDesc = "Calibration Phase Enabled";
                                            else if(ritutemp == 0)
                                            {
                                                msg.MsgDesc = "Calibration Phase Disabled";
                                            }
                                            else if (ritutemp == 2)
                                            {
                                                msg.MsgDesc = "Calibration Phase Completed";
                                                QIHelper.IsCalibrationPhaseCompleted = true;
                                            }
                                            else
                                                msg.MsgDesc = "Error for Calibration assertion";
                                        }
                                        else if (vddSubType == 7)// Voltage Regulation info
                                        {
                                            // Case 7: bits 16 to 31 hold the regulation voltage in
                                            // millivolts.
                                            msg.msgType = MsgType.Voltage_regulation;
                                            int ritutemp = ((ritu >> 16) & 0xFFFF);
                                            msg.MsgDesc = String.Format(": {0}mV", ritutemp);
                                            msg.voltRegulationVal_mV = ritutemp;
                                        }
                                        else if (vddSubType == 8) //Rectified Power and received power Loss Value
                                        {
                                            // Case 8, built only with the real-time plot property
                                            // set: a non-zero byte 1 marks the loss negative, bits
                                            // 16 to 31 are the loss, and the low 16 bits of tstno
                                            // are the offset.
                                            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UpdateRealTimePlot))
                                            {
                                                msg.msgType = MsgType.Loss_Value;
                                                int ritutemp = ((ritu >> 8) & 0xFF);
                                                if (ritutemp > 0)
                                                    msg.MsgDesc = ":Negative :";
                                                else
                                                    msg.MsgDesc = ":Positive :";
                                                ritutemp = ((ritu >> 16) & 0xFFFF);
                                                msg.MsgDesc = msg.MsgDesc + "Loss : " + ((double)ritutemp).ToString("##0.####") + "mW : ";
                                                ritutemp = (tstno) & 0xFFFF;
                                                msg.MsgDesc = msg.MsgDesc + "Offset : " + ((double)ritutemp).ToString("##0.####") + "mW";
                                            }
                                            else
                                                msg.testAction = TestAction.ND;
                                        }
                                        else if (vddSubType == 9) //Rectified Power and received power Loss Value adjustment
                                        {
                                            // Case 9 reads bits 8 to 23 and the same
                                            // tstno/top-byte pairing as case 4 to give the two
                                            // adjustment figures.
                                            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UpdateRealTimePlot))
                                            {
                                                msg.msgType = MsgType.Adjustment_Loss;
                                                int ritutemp = ((ritu >> 8) & 0xFFFF);
                                                msg.MsgDesc = " : " + ((double)ritutemp).ToString("##0.####") + "mW : ";
                                                ritutemp = (tstno << 8 & 0x00ff00) | (ritu >> 24 & 0x0000ff);
                                                msg.MsgDesc = msg.MsgDesc + "FOD_Adj : " + ((double)ritutemp).ToString("##0.####") + "mW";
                                            }
                                            else
                                                msg.testAction = TestAction.ND;
                                        }
                                        else if (vddSubType == 10) //for enabling and disabling CE count 
                                        {
                                            // Case 10: bits 8 to 11 equal to 1 enable the CE
                                            // range, whose upper bound comes from bits 16 to 23.
                                            msg.msgType = MsgType.CE_InRange;
                                            int ritutemp = ((ritu >> 8) & 0x0F);
                                            int maxceVal = ((ritu >> 16) & 0xFF);
                                            if (ritutemp == 0x01)
                                                msg.MsgDesc = " CE in Range" + String.Format(" (0 ~ {0})", maxceVal);
                                            else
                                                msg.MsgDesc = " Disabled";
                                        }
                                        msg.msgCategory = MsgCategory.FW_Assertion;
                                    }
                                    // Assertions are instantaneous and take the phase last
                                    // published by UpdatePhase in BSUTCurrentPhase.
                                    msg.dStartTime = dStTime1;
                                    msg.dStartTick = (long)time;
                                    msg.dStopTime = dStTime1;
                                    msg.dStopTick = (long)time;
                                    msg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                                    msg.phaseType = QIHelper.BSUTCurrentPhase;

                                    // With masking off, messages carrying action ND are neither
                                    // listed nor shown. Among them, those whose bits 4 to 7 match
                                    // PASS, FAIL, Reset or Abort are dropped quietly, and the rest
                                    // are logged. With masking on, every assertion is kept.
                                    if (!QIHelper.EnableMaskingpackets)
                                    {
                                        if (msg.testAction != TestAction.ND)
                                        {
                                            // Assertions draw their index from iFWmsgind only when
                                            // listed, so dropped ones leave no gaps in the
                                            // numbering.
                                            msg.iMsgInd = iFWmsgind++;
                                            iMsgList.Add(msg);
                                            SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                        }
                                        //Ignore for NULL test status messages 
                                        else if (((ritu >> 4) & 0x0F) == ((int)TestStatus.PASS) ||
                                          ((ritu >> 4) & 0x0F) == ((int)TestStatus.FAIL) ||
                                          ((ritu >> 4) & 0x0F) == ((int)TestStatus.Reset) ||
                                          ((ritu >> 4) & 0x0F) == ((int)TestStatus.Abort))
                                        {
                                            //Log debug as normal
                                        }
                                        else
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Unknown Assertion message with test status NULL " + msg.msgType.ToString() + "Rawdata: " + BitConverter.ToString(ccBytesList.ToArray()));
                                    }
                                    else
                                    {
                                        msg.iMsgInd = iFWmsgind++;
                                        iMsgList.Add(msg);
                                        SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                    }


                                }
                                else
                                {
                                    FWAppObj.FWHost.ShowMessage("Unknown message updated.");
                                }
                            }

                            else if ((ccType[0] == 0) && (ccType[1] == 160) && (ccType[2] == 0) && (ccType[3] == 0))
                            {
                                // Kind 00 A0 00 00 (160) is an ambient temperature. The 24-bit
                                // reading in ritu3 is decoded first: sign at bit 23, integer in
                                // bits 12 to 22, fraction in bits 5 to 11. It is then recomputed
                                // from gv1, tstno's low byte joined to ritu3's top byte: sign at
                                // bit 15, integer in bits 8 to 14, fraction in bits 2 to 7. The
                                // description shows the second result. This branch has no length
                                // check, so a short record throws and ends the batch.
                                AssersionMsg msg = new AssersionMsg();
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                List<byte> ccBytes = ccBytesList.GetRange(12, ccBytesList.Count - 12);
                                ccBytes.RemoveRange(ccBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros, (int)pdMsgStSpCwInd[i].iPaddedZeros);
                                List<byte> TS3 = ccBytes.GetRange(0, 4);
                                List<byte> ccTypetemp3 = ccBytes.GetRange(4, 4);
                                msg.PktByteList.AddRange(ccBytes);
                                int tstno = BitConverter.ToInt32(TS3.ToArray(), 0);
                                int ritu3 = BitConverter.ToInt32(ccTypetemp3.ToArray(), 0);
                                int ritutemp3 = ritu3 & 0xFFFFFF;
                                int gv1 = (tstno & 0xFF) << 8 | (ritu3 >> 24 & 0xFF);
                                int twoscomp1 = (ritutemp3 >> 23) & 0x01;
                                if (twoscomp1 == 1)
                                {
                                    ritutemp3 = QIHelper.TwosCompliement(ritutemp3);
                                }
                                int finalInt31 = (ritutemp3 >> 12) & 0x07FF;
                                int finalFlt31 = (ritutemp3 >> 5) & 0x007F;
                                double finalvalue31 = finalInt31 + QIHelper.getBianryfraction((byte)finalFlt31, 6);
                                if (twoscomp1 == 1)
                                    finalvalue31 = finalvalue31 * (-1);

                                twoscomp1 = (gv1 >> 15) & 0x01;
                                if (twoscomp1 == 1)
                                {
                                    ritutemp3 = QIHelper.TwosCompliement(ritutemp3);
                                }
                                finalInt31 = (gv1 >> 8) & 0x7F;
                                finalFlt31 = (gv1 >> 2) & 0x3F;
                                finalvalue31 = finalInt31 + QIHelper.getBianryfraction((byte)finalFlt31, 5);
                                if (twoscomp1 == 1)
                                    finalvalue31 = finalvalue31 * (-1);

                                msg.msgType = MsgType.Amb_Temperature;
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                msg.dStartTime = dStTime1;
                                msg.dStartTick = (long)time;
                                msg.dStopTime = dStTime1;
                                msg.dStopTick = (long)time;
                                msg.iMsgInd = iFWmsgind++;
                                msg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                                msg.MsgDesc = finalvalue31.ToString("#0.###") + " Deg";
                                iMsgList.Add(msg);
                                SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                            }

                            else if ((ccType[0] == 0) && (ccType[1] == 192) && (ccType[2] == 0) && (ccType[3] == 0))
                            {
                                // Kind 00 C0 00 00 (192) is a coil temperature, decoded like the
                                // ambient case. Here, however, the description is written from the
                                // 24-bit reading before the gv-based value is computed, so that
                                // second value is not shown.
                                AssersionMsg msg = new AssersionMsg();
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                List<byte> ccBytes = ccBytesList.GetRange(12, ccBytesList.Count - 12);
                                ccBytes.RemoveRange(ccBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros, (int)pdMsgStSpCwInd[i].iPaddedZeros);
                                List<byte> TS1 = ccBytes.GetRange(0, 4);
                                List<byte> ccTypetemp = ccBytes.GetRange(4, 4);
                                msg.PktByteList.AddRange(ccBytes);
                                int tstno = BitConverter.ToInt32(TS1.ToArray(), 0);
                                int ritu = BitConverter.ToInt32(ccTypetemp.ToArray(), 0);
                                int ritutemp2 = ritu & 0xFFFFFF;
                                int twoscomp = (ritutemp2 >> 23) & 0x01;
                                if (twoscomp == 1)
                                {
                                    ritutemp2 = QIHelper.TwosCompliement(ritutemp2);
                                }
                                int finalInt = (ritutemp2 >> 12) & 0x07FF;
                                int finalFlt = (ritutemp2 >> 5) & 0x007F;
                                double finalvalue = finalInt + QIHelper.getBianryfraction((byte)finalFlt, 6);
                                if (twoscomp == 1)
                                    finalvalue = finalvalue * (-1);

                                msg.MsgDesc = finalvalue.ToString("#0.###") + " Deg";

                                int gv = (tstno & 0xFF) << 8 | (ritu >> 24 & 0xFF);
                                twoscomp = (gv >> 15) & 0x01;
                                if (twoscomp == 1)
                                {
                                    ritutemp2 = QIHelper.TwosCompliement(ritutemp2);
                                }
                                finalInt = (gv >> 8) & 0x7F;
                                finalFlt = (gv >> 2) & 0x3F;
                                finalvalue = finalInt + QIHelper.getBianryfraction((byte)finalFlt, 5);
                                if (twoscomp == 1)
                                    finalvalue = finalvalue * (-1);

                                msg.msgType = MsgType.Coil_Temperature;
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                msg.dStartTime = dStTime1;
                                msg.dStartTick = (long)time;
                                msg.dStopTime = dStTime1;
                                msg.dStopTick = (long)time;
                                msg.iMsgInd = iFWmsgind++;
                                msg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                                iMsgList.Add(msg);
                                SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                            }

                            else if ((ccType[0] == 0) && (ccType[1] == 175) && (ccType[2] == 0) && (ccType[3] == 0))
                            {
                                // Kind 00 AF 00 00 (175) is an ambient fault whose last remaining
                                // byte is the fault code. The message is listed, but no display
                                // row is sent.
                                AssersionMsg msg = new AssersionMsg();
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                List<byte> ccBytes = ccBytesList.GetRange(12, ccBytesList.Count - 12);
                                ccBytes.RemoveRange(ccBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros, (int)pdMsgStSpCwInd[i].iPaddedZeros);
                                msg.PktByteList.AddRange(ccBytes);
                                msg.Fault = ccBytes[ccBytes.Count - 1];
                                msg.msgType = MsgType.Amb_Fault;
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                msg.dStartTime = dStTime1;
                                msg.dStartTick = (long)time;
                                msg.dStopTime = dStTime1;
                                msg.dStopTick = (long)time;
                                msg.iMsgInd = iFWmsgind++;
                                msg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                                iMsgList.Add(msg);
                            }

                            else if ((ccType[0] == 0) && (ccType[1] == 207) && (ccType[2] == 0) && (ccType[3] == 0))
                            {
                                // Kind 00 CF 00 00 (207) is a coil fault, handled like the ambient
                                // fault and likewise listed without a display row.
                                AssersionMsg msg = new AssersionMsg();
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                List<byte> ccBytes = ccBytesList.GetRange(12, ccBytesList.Count - 12);
                                ccBytes.RemoveRange(ccBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros, (int)pdMsgStSpCwInd[i].iPaddedZeros);
                                msg.PktByteList.AddRange(ccBytes);
                                msg.Fault = ccBytes[ccBytes.Count - 1];
                                msg.msgType = MsgType.Coil_Fault;
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                msg.dStartTime = dStTime1;
                                msg.dStartTick = (long)time;
                                msg.dStopTime = dStTime1;
                                msg.dStopTick = (long)time;
                                msg.iMsgInd = iFWmsgind++;
                                msg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                                iMsgList.Add(msg);
                            }

                            else if ((ccType[0] == 0) && (ccType[1] == 7) && (ccType[2] == 0) && (ccType[3] == 0))
                            {
                                // Kind 00 07 00 00 is an operating frequency. The low 24 bits of
                                // the second word are a count, and kHz = 1 / (count × 4e-9) /
                                // 1000. So a count of 1000 gives 1 / 4e-6 = 250000 Hz = 250 kHz,
                                // and a count of 0 yields infinity.
                                AssersionMsg msg = new AssersionMsg();
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                if (ccBytesList.Count >= 12)
                                {
                                    List<byte> ccBytes = ccBytesList.GetRange(12, ccBytesList.Count - 12);
                                    ccBytes.RemoveRange(ccBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros, (int)pdMsgStSpCwInd[i].iPaddedZeros);
                                    List<byte> TSdd = ccBytes.GetRange(0, 4);
                                    List<byte> ccTypetemp = ccBytes.GetRange(4, 4);

                                    int dtimerr = BitConverter.ToInt32(TSdd.ToArray(), 0);
                                    int ritu1 = BitConverter.ToInt32(ccTypetemp.ToArray(), 0);
                                    int twoScomp = ritu1 & 0xffffff;
                                    msg.F_operatingFreq_KHz = 1 / (twoScomp * 4e-9) / 1000;
                                    msg.msgCategory = MsgCategory.FW_Assertion;
                                    msg.msgType = MsgType.F_OperatingFrequency;
                                    msg.dStartTime = dStTime1;
                                    msg.dStartTick = (long)time;
                                    msg.dStopTime = dStTime1;
                                    msg.dStopTick = (long)time;
                                    msg.iMsgInd = iFWmsgind++;
                                    msg.MsgDesc = msg.F_operatingFreq_KHz.ToString("#0.###") + " Khz";
                                    msg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                                    iMsgList.Add(msg);
                                    SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                }
                            }

                            else if ((ccType[0] == 0) && (ccType[1] == 16) && (ccType[2] == 0) && (ccType[3] == 0))
                            {
                                // Kind 00 10 00 00 (16) is a scope trigger: an instantaneous
                                // marker with no payload read. Its frequency field is never
                                // assigned here, so the description shows whatever value it
                                // already holds.
                                AssersionMsg msg = new AssersionMsg();
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                msg.msgType = MsgType.Scope_Trigger;
                                msg.dStartTime = dStTime1;
                                msg.dStartTick = (long)time;
                                msg.dStopTime = dStTime1;
                                msg.dStopTick = (long)time;
                                msg.iMsgInd = iFWmsgind++;
                                msg.MsgDesc = msg.F_operatingFreq_KHz.ToString("#0.###") + " Khz";
                                msg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                                iMsgList.Add(msg);
                                SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                            }




                            else if ((ccType[0] == 0) && (ccType[1] == 15) && (ccType[2] == 0) && (ccType[3] == 0))
                            {

                                // Kind 00 0F 00 00 (15) is an interrupt. The first three bytes of
                                // the second word, low byte first, form a 24-bit value named
                                // through Interrupt_Assertion, followed by all four bytes in hex.
                                AssersionMsg msg = new AssersionMsg();
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                if (ccBytesList.Count >= 12)
                                {
                                    List<byte> ccBytes = ccBytesList.GetRange(12, ccBytesList.Count - 12);
                                    ccBytes.RemoveRange(ccBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros, (int)pdMsgStSpCwInd[i].iPaddedZeros);

                                    List<byte> TS2 = ccBytes.GetRange(0, 4);
                                    List<byte> ccTypetemp = ccBytes.GetRange(4, 4);
                                    string strTmp = "";
                                    for (int tmp = 0; tmp < ccTypetemp.Count; tmp++)
                                    {
                                        strTmp = strTmp + "0X" + ccTypetemp[tmp].ToString("X").PadLeft(2, '0') + " ";
                                    }
                                    UInt32 ritutemp1 = (UInt32)(ccTypetemp[2] << 16 | ccTypetemp[1] << 8 | ccTypetemp[0]);
                                    msg.MsgInterruptDesc = ((Interrupt_Assertion)ritutemp1).ToString() + ", " + strTmp;
                                    msg.msgCategory = MsgCategory.FW_Assertion;
                                    msg.msgType = MsgType.Interrupt_Message;
                                    msg.PktByteList.AddRange(ccTypetemp);
                                    msg.dStartTime = dStTime1;
                                    msg.dStartTick = (long)time;
                                    msg.dStopTime = dStTime1;
                                    msg.dStopTick = (long)time;
                                    msg.iMsgInd = iFWmsgind++;
                                    msg.MsgDesc = msg.F_operatingFreq_KHz.ToString("#0.###") + " Khz";
                                    msg.iSubtestmsgind = isubtestCasemsgind_Assertion++;

                                    iMsgList.Add(msg);

                                    SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                }
                            }

                            //updation to add Daperiod after switching to CC mode
                            else if ((ccType[0] == 0) && (ccType[1] == 14) && (ccType[2] == 0) && (ccType[3] == 0))
                            {
                                // Kind 00 0E 00 00 (14): each word w becomes 1e6 / (w × 5), and
                                // the difference of reciprocals, scaled by 1e6, equals (end −
                                // start) × 5. So start 1000 and end 1010 give Fop 200, Fmod 198.02
                                // and depth 50. The message is always listed, but it is shown only
                                // when the real-time plot property is set.
                                AssersionMsg msg = new AssersionMsg();
                                msg.msgCategory = MsgCategory.FW_Assertion;
                                if (ccBytesList.Count >= 12)
                                {
                                    List<byte> ccBytes = ccBytesList.GetRange(12, ccBytesList.Count - 12);
                                    ccBytes.RemoveRange(ccBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros, (int)pdMsgStSpCwInd[i].iPaddedZeros);

                                    List<byte> TS1dd = ccBytes.GetRange(0, 4);
                                    List<byte> ccTypetemp1 = ccBytes.GetRange(4, 4);

                                    //now calculate again in micro seconds
                                    int tsenddetach = BitConverter.ToInt32(ccTypetemp1.ToArray(), 0);
                                    int tsstartdetach = BitConverter.ToInt32(TS1dd.ToArray(), 0);

                                    double dstartT = ((double)1 / (double)(tsstartdetach * 5)) * 1000000; //changed to 5 instead of 4.096 while bug fix and updation in data changed
                                    double dendT = ((double)1 / (double)(tsenddetach * 5)) * 1000000;

                                    double ddiff = (((double)1 / dendT) - ((double)1 / dstartT));
                                    double datime = ddiff * 1000000;
                                    msg.F_operatingFreq_KHz = datime;
                                    msg.msgCategory = MsgCategory.FW_Assertion;
                                    msg.msgType = MsgType.F_OperatingFrequency;
                                    msg.dStartTime = dStTime1;
                                    msg.dStartTick = (long)time;
                                    msg.dStopTime = dStTime1;
                                    msg.dStopTick = (long)time;
                                    msg.iMsgInd = iFWmsgind++;
                                    msg.MsgDesc = "Depth: " + datime.ToString("0.##") + "ns, " + "Fmod: " + dendT.ToString("##0.##") + "Khz, " + "Fop: " + dstartT.ToString("##0.###") + "Khz";
                                    msg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                                    iMsgList.Add(msg);
                                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UpdateRealTimePlot))
                                        SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                }
                            }
                            // Records whose kind matches no branch are skipped silently.
                            continue;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "CClineStreamerData : DecodeCClineInfo() - " + e.ToString());
            }
            finally
            {
                // Runs after every call, even a failed one, so the even/odd chain check in
                // UpdateAuthenticationMessages never links packets across batches.
                AtomicMessageSequence.AmsEvenOddChainPreviousPacket = new QIMsg();
            }
        }
        /// <summary>
        /// Reads eight bytes as two little-endian 32-bit halves: the first four are the high half
        /// and the last four the low half, whatever the variable names suggest. Example: 01 00 00
        /// 00 02 00 00 00 gives high 1 and low 2, so the result is (1 &lt;&lt; 32) | 2 =
        /// 4294967298. Fewer than eight bytes throw, are logged, and yield 0.
        /// </summary>
        private ulong GetTimestampCClineStreamerData(List<byte> itime)
        {
            ulong TS = 0;
            try
            {
                List<byte> TSlsb = itime.GetRange(0, 4);
                List<byte> TSmsb = itime.GetRange(4, 4);

                uint lsb = (uint)((TSmsb[0] & 0xFF) << 0 | (TSmsb[1] & 0xFF) << 8 | (TSmsb[2] & 0xFF) << 16 | (TSmsb[3] & 0xFF) << 24);
                uint msb = (uint)((TSlsb[0] & 0xFF) << 0 | (TSlsb[1] & 0xFF) << 8 | (TSlsb[2] & 0xFF) << 16 | (TSlsb[3] & 0xFF) << 24);

                TS = msb;
                TS = (ulong)(TS << 32 | lsb);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "CClineStreamerData : GetTimestampCClineStreamerData()" + e?.ToString());
            }
            return TS;
        }
        /// <summary>
        /// Builds the display row for a QI message: a phase tag, a type label, a tree of fields
        /// grouped by byte plus a checksum node, and a summary text, all passed to AddQIMsgPkt. It
        /// also sets the message's GlobalPktIndex and fills in a zero stop tick. Exceptions are
        /// logged, and that row is not sent.
        /// </summary>
        public void SnifferDataRead(QIMsg msg, int msgind)
        {
            try
            {
                // With masking off and only signal strength values wanted, no QI message is shown.
                // The return comes before the global index is set or the counter advances.
                if (!QIHelper.EnableMaskingpackets)
                {
                    //process only SS value packet
                    if (QIHelper.EnableOnlySSvaluepacket)
                    {
                        return;
                    }
                }
                long dFileTickStart = msg.dStartTick;
                long dFileTickEnd = msg.dStopTick;
                string sFileType = "";
                string sFieldType = "";
                string sFileTypeTemp = "";
                // The phase becomes a bracketed tag such as "[PT]". A ping-detected message in the
                // ping phase gets no tag.
                if (msg.phaseType != Phase_Type.Unknown)
                {
                    string phasename = "";
                    if (msg.phaseType == Phase_Type.Ping_Phase && msg.msgType != MsgType.Ping_Detected)
                        phasename = "Ping";
                    else if (msg.phaseType == Phase_Type.Identification_And_Configuration_Phase)
                        phasename = "ID&CFG";
                    else if (msg.phaseType == Phase_Type.Power_transfer_Phase)
                        phasename = "PT";
                    else if (msg.phaseType == Phase_Type.Negotiation_phase)
                        phasename = "Nego";
                    else if (msg.phaseType == Phase_Type.Calibration_Phase)
                        phasename = "Calib";
                    else if (msg.phaseType == Phase_Type.Renegotiation_phase)
                        phasename = "ReNego";

                    if (phasename != "")
                        sFileTypeTemp = "[" + phasename + "]";
                }
                // A message with no stop tick is treated as instantaneous.
                if (msg.dStopTick == 0)
                    msg.dStopTick = msg.dStartTick;

                // A record index of zero or more is used as the global index; otherwise the
                // running counter supplies it. The counter advances either way.
                if (msgind >= 0)
                    msg.GlobalPktIndex = msgind;
                else
                    msg.GlobalPktIndex = m_iMsgCnt;
                m_iMsgCnt++;

                sFileType = "";
                // ACK, NAK, ND and ATN get short labels, and every other type uses its enum name.
                if (msg.msgType == MsgType.ACK)
                    sFileType = "ACK";
                else if (msg.msgType == MsgType.NAK)
                    sFileType = "NAK";
                else if (msg.msgType == MsgType.ND)
                    sFileType = "ND";
                else if (msg.msgType == MsgType.ATN)
                    sFileType = "ATN";
                else
                    sFileType = msg.msgType.ToString();

                var parentHeaderElement = new HeaderElement();
                HeaderElement headerElement1 = new HeaderElement();
                // The parent node shows the type and every packet byte as two-digit hex, for
                // example "ACK : 0xFF ".
                string sPkts = msg.msgType.ToString() + " : ";
                for (int j = 0; j < msg.PktByteList.Count; j++)
                    sPkts = sPkts + "0x" + msg.PktByteList[j].ToString("X").PadLeft(2, '0') + " ";
                parentHeaderElement.sFieldType = sPkts;
                string main = "";
                string sfindparam = "";
                // Elements are grouped by byte using their bit index text: the character after the
                // opening bracket is the top bit and the one after the colon is the bottom bit. An
                // element starting at 7 opens a new byte node, and one ending at 0 attaches that
                // node to the parent, so "[7:4]" and "[3:0]" share a node. An element with no bit
                // index opens a node that is never attached.
                for (int i = 0; i < msg.iMsgElements.Count; i++)
                {
                    main = "";
                    HeaderElement header = new HeaderElement();
                    string sType = "7";
                    if (msg.iMsgElements[i].bitOrderIndex != "")
                        sType = msg.iMsgElements[i].bitOrderIndex.Substring(1, 1);
                    if (sType == "7")
                    {
                        headerElement1 = new HeaderElement();
                        headerElement1.sFieldType = msg.iMsgElements[i].ByteIndex.ToString();
                    }

                    header.sBitIndex = msg.iMsgElements[i].bitOrderIndex;
                    header.sDecodedValue = msg.iMsgElements[i].msgDecoded.ToString();
                    header.sDescription = msg.iMsgElements[i].ElementDes;
                    // main is a per-element display value, and only the last element's main
                    // survives the loop. sfindparam instead accumulates across elements into one
                    // summary and takes precedence over main when non-empty.
                    if (msg.msgType == MsgType.Control_Error)
                    {
                        // Positive control errors get an explicit plus sign.
                        if (msg.iMsgElements[i].DecodedVal > 0)
                            main = "+" + msg.iMsgElements[i].DecodedVal.ToString();
                        else if (msg.iMsgElements[i].DecodedVal == 0)
                            main = msg.iMsgElements[i].DecodedVal.ToString();
                        else
                            main = msg.iMsgElements[i].DecodedVal.ToString();
                    }
                    else if (msg.msgType == MsgType._8_bit_Received_Power || msg.msgType == MsgType.Rectified_Power)
                    {
                        // Under spec version 1.0 the 8-bit value is a percentage, otherwise it is
                        // watts. The text is also kept in QIHelper.additionalInfoRpp.
                        if (QIHelper.QI_Spec_Version == QISpecVersion.V_1_0)
                            main = "{" + msg.iMsgElements[i].DecodedVal.ToString() + "%}";
                        else
                            main = "{" + msg.iMsgElements[i].DecodedVal.ToString() + "w}";
                        QIHelper.additionalInfoRpp = main;
                    }
                    else if (msg.msgType == MsgType.Signal_Strength)
                        main = msg.iMsgElements[i].DecodedVal.ToString();
                    else if (msg.msgType == MsgType.End_Power_Transfer)
                    {
                        main = msg.iMsgElements[i].DecodedVal.ToString();
                        //Reason update for EPT msgs'
                        int m = (int)msg.iMsgElements[i].DecodedVal;
                        // Maps the end-power-transfer reason code to a short tag. Code 14 has its
                        // own tag only in DPT mode, and unlisted codes, including 7 and 9, read as
                        // reserved.
                        switch (m)
                        {
                            case 0:
                                main += " [EPT/null]";
                                break;
                            case 1:
                                main += " [EPT/cc]";
                                break;
                            case 2:
                                main += " [EPT/if]";
                                break;
                            case 3:
                                main += " [EPT/ot]";
                                break;
                            case 4:
                                main += " [EPT/ov]";
                                break;
                            case 5:
                                main += " [EPT/oc]";
                                break;
                            case 6:
                                main += " [EPT/bf]";
                                break;
                            case 8:
                                main += " [EPT/nr]";
                                break;
                            case 10:
                                main += " [EPT/an]";
                                break;
                            case 11:
                                main += " [EPT/rst]";
                                break;
                            case 12:
                                main += " [EPT/rep]";
                                break;
                            case 13:
                                main += " [EPT/nfc]";
                                break;
                            case 14:
                                if (QIHelper.QIAppmode == QIAppMode.QiApp_V13_DPT)
                                    main += " [EPT/ptxnfc]";
                                else
                                    main += " [EPT/reserved]";
                                break;
                            default:
                                main += " [EPT/reserved]";
                                break;
                        }
                    }
                    else if (msg.msgType == MsgType.Power_Control_Hold_off)
                        main = msg.iMsgElements[i].DecodedVal.ToString() + "ms";

                    else if (msg.msgType == MsgType._16_bit_Received_Power || msg.msgType == MsgType._24_bit_Received_Power)
                    {
                        // Builds "{Mode:m, pw}". additionalInfoRpp is overwritten for every
                        // element, so it ends with the last element's value.
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Mode)
                            sfindparam = "{Mode:" + msg.iMsgElements[i].ParamValue.ToString();
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Received_Power_Value)
                            sfindparam = sfindparam + ", " + msg.iMsgElements[i].DecodedVal.ToString() + "w}";

                        QIHelper.additionalInfoRpp = msg.iMsgElements[i].DecodedVal.ToString() + "w";
                    }

                    else if (msg.msgType == MsgType.Identification)
                    {
                        // Builds "{major.minor, 0xCODE}"; for example, 1, 3 and 0x5A give "{1.3,
                        // 0x005A}".
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Major_Version)
                            sfindparam = "{" + msg.iMsgElements[i].ParamValue.ToString();
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Minor_Version)
                            sfindparam = sfindparam + "." + msg.iMsgElements[i].ParamValue.ToString();
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Manufacturer_Code)
                            sfindparam = sfindparam + ", 0x" + msg.iMsgElements[i].ParamValue.ToString("X").PadLeft(4, '0') + "}";
                    }

                    else if (msg.msgType == MsgType.Configuration)
                    {
                        // Builds "{pW,Count:c, Neg:…, Pol:…, Dep:d}" from whichever of those
                        // fields are present.
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Maximum_Power_Value)
                        {
                            sfindparam = "{" + msg.iMsgElements[i].DecodedVal.ToString() + "W,";
                        }
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Count)
                        {
                            sfindparam = sfindparam + "Count:" + msg.iMsgElements[i].ParamValue.ToString() + ", ";
                        }
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Neg)
                        {
                            string NE = "false";
                            if (msg.iMsgElements[i].ParamValue == 1)
                                NE = "true";
                            sfindparam = sfindparam + "Neg:" + NE + ", ";
                        }
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Polarity)
                        {
                            string PL = "+ve";
                            if (msg.iMsgElements[i].ParamValue == 1)
                                PL = "-ve";
                            sfindparam = sfindparam + "Pol:" + PL + ", ";
                        }
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Depth)
                        {
                            sfindparam = sfindparam + "Dep:" + msg.iMsgElements[i].ParamValue.ToString() + "}";
                        }
                    }

                    else if (msg.msgType == MsgType.Charge_Status)
                        main = msg.iMsgElements[i].DecodedVal.ToString();

                    else if (msg.msgType == MsgType.General_Request)
                    {
                        // Labels the requested packet. The reserved and proprietary tests run
                        // after the named ones and override them.
                        if (msg.iMsgElements[i].ParamValue == 0x00)
                            sfindparam = "{PT-NULL 0x00}";
                        if (msg.iMsgElements[i].ParamValue == 0x30)
                            sfindparam = "{PT-ID 0x30}";
                        if (msg.iMsgElements[i].ParamValue == 0x31)
                            sfindparam = "{PT-CAP 0x31}";
                        if (msg.iMsgElements[i].ParamValue == 0x32)
                            sfindparam = "{PT-XCAP 0x32}";
                        if (!PTxBytes.Contains((byte)msg.iMsgElements[i].ParamValue))
                            sfindparam = "{PT-Reserved}";
                        if (PTxPropBytes.Contains((byte)msg.iMsgElements[i].ParamValue))
                            sfindparam = "{PT-Prop}";
                    }

                    else if (msg.msgType == MsgType.Specific_Request)
                    {
                        // Assembles "{Request name: value}", with the closing brace supplied by
                        // whichever value field follows. A reserved request closes at once.
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Request)
                        {
                            if (msg.iMsgElements[i].ElementDes == "Reserved")
                                sfindparam = "{" + msg.iMsgElements[i].ElementDes + "}";
                            else
                                sfindparam = "{" + msg.iMsgElements[i].ElementDes.Replace("_", " ") + ": ";
                        }
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Change_Count)
                            sfindparam = sfindparam + msg.iMsgElements[i].ParamValue.ToString() + "}";

                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Guaranteed_Power_Value)
                            sfindparam = sfindparam + msg.iMsgElements[i].DecodedVal.ToString() + "W}";
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Received_Power_Packet_Header)
                            sfindparam = sfindparam + "0x" + msg.iMsgElements[i].ParamValue.ToString("X").PadLeft(2, '0') + "}";
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Polarity)
                        {
                            string PL = "+ve";
                            if (msg.iMsgElements[i].ParamValue == 1)
                                PL = "-ve";
                            sfindparam = sfindparam + "Pol:" + PL + ",";
                        }
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Depth)
                            sfindparam = sfindparam + "Dep:" + msg.iMsgElements[i].ParamValue.ToString() + "}";
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Maximum_Power_Value || msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Reference_Power_Value)
                            sfindparam = sfindparam + msg.iMsgElements[i].DecodedVal.ToString() + "W}";

                        //updation for decode other data in RCS packets
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Proprietary_byte)
                            sfindparam = sfindparam + "0x" + msg.iMsgElements[i].ParamValue.ToString("X").PadLeft(2, '0') + "}";

                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Re_ping_time)
                            sfindparam = sfindparam + " Re-Ping value " + msg.iMsgElements[i].ParamValue.ToString() + "}";

                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Reserved)
                        {
                            if (msg.iMsgElements[i].ElementDes.Contains("RCS"))
                            {
                                sfindparam = sfindparam + "Reserved 0x" + msg.iMsgElements[i].ParamValue.ToString("X").PadLeft(2, '0') + "}";
                            }
                        }
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.NCYCLES)
                        {
                            // NCYCLES codes 0 to 3 map to 512, 256, 128 and 64; any other code is
                            // shown as it is.
                            int valueNcycles = -1; //invalid
                            if (msg.iMsgElements[i].DecodedVal == 0)
                                valueNcycles = 512;
                            else if (msg.iMsgElements[i].DecodedVal == 1)
                                valueNcycles = 256;
                            else if (msg.iMsgElements[i].DecodedVal == 2)
                                valueNcycles = 128;
                            else if (msg.iMsgElements[i].DecodedVal == 3)
                                valueNcycles = 64;
                            else
                                valueNcycles = (int)msg.iMsgElements[i].DecodedVal;

                            sfindparam = sfindparam + String.Format("NCycles {0} ,", valueNcycles);
                        }
                    }

                    else if (msg.msgType == MsgType.FOD_Status)
                    {
                        // For FOD status, the type or mode element opens the summary with a prefix
                        // such as "{Qf:" and the value element closes it, so the element order
                        // decides the text.
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Reference_Quality_Factor_Value || msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.FOD_support_data)
                        {
                            sfindparam = sfindparam + msg.iMsgElements[i].ParamValue.ToString() + "}";
                        }
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Type)
                        {
                            if (msg.iMsgElements[i].DecodedVal == 0)
                                sfindparam = sfindparam + "{Qf:";
                            else if (msg.iMsgElements[i].DecodedVal == 1)
                                sfindparam = sfindparam + "{Rf:";
                            else
                                sfindparam = sfindparam + "{Type:" + msg.iMsgElements[i].ParamValue.ToString() + ":";
                        }
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Mode)
                        {
                            if (msg.iMsgElements[i].DecodedVal == 0)
                                sfindparam = sfindparam + "{Qf:";
                            else
                                sfindparam = sfindparam + "{Mode:" + msg.iMsgElements[i].ParamValue.ToString() + ":";
                        }
                    }

                    else if (msg.msgType == MsgType.Extended_Identification)
                    {
                        // For extended identification: "{EXID:" before the first element, then
                        // each identifier in hex, comma separated, with a closing brace after the
                        // last element.
                        if (i == 0)
                            sfindparam = sfindparam + "{EXID:";
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Extended_Device_Identifier)
                        {
                            if (i == msg.iMsgElements.Count - 1)
                            {
                                sfindparam = sfindparam + "0x" + msg.iMsgElements[i].ParamValue.ToString("X") + "}";
                            }
                            else
                                sfindparam = sfindparam + "0x" + msg.iMsgElements[i].ParamValue.ToString("X") + ",";
                        }
                    }
                    else if (msg.msgType == MsgType.Auxiliary_Data_Control)
                    {
                        // Auxiliary data control is summarised as "{request: n bytes}".
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Request)
                        {
                            sfindparam = sfindparam + "{" + msg.iMsgElements[i].ElementDes;
                        }
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Request_Parameter)
                        {

                            sfindparam = sfindparam + ": " + msg.iMsgElements[i].ParamValue.ToString() + " bytes}";
                        }
                    }
                    else if (msg.msgType == MsgType.Auxiliary_Data_Transport_7_Even || msg.msgType == MsgType.Auxiliary_Data_Transport_7_Odd ||
                        msg.msgType == MsgType.Auxiliary_Data_Transport_1_Even || msg.msgType == MsgType.Auxiliary_Data_Transport_1_Odd ||
                        msg.msgType == MsgType.Auxiliary_Data_Transport_2_Even || msg.msgType == MsgType.Auxiliary_Data_Transport_2_Odd ||
                        msg.msgType == MsgType.Auxiliary_Data_Transport_3_Even || msg.msgType == MsgType.Auxiliary_Data_Transport_3_Odd ||
                        msg.msgType == MsgType.Auxiliary_Data_Transport_4_Even || msg.msgType == MsgType.Auxiliary_Data_Transport_4_Odd ||
                        msg.msgType == MsgType.Auxiliary_Data_Transport_5_Even || msg.msgType == MsgType.Auxiliary_Data_Transport_5_Odd ||
                        msg.msgType == MsgType.Auxiliary_Data_Transport_6_Even || msg.msgType == MsgType.Auxiliary_Data_Transport_6_Odd ||
                        msg.msgType == MsgType.Auxiliary_Data_Transport_12_Even || msg.msgType == MsgType.Auxiliary_Data_Transport_12_Odd || msg.msgType == MsgType.Auxiliary_Data_Transport_27_Even
                        || msg.msgType == MsgType.Auxiliary_Data_Transport_27_Odd || msg.msgType == MsgType.Auxiliary_Data_Transport_21_Even || msg.msgType == MsgType.Auxiliary_Data_Transport_21_Odd)
                    {
                        // Transport packets append a tag for each recognised authentication
                        // element.
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Digests)
                            sfindparam = sfindparam + "{Digests} ";
                        else if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Get_Certificate)
                            sfindparam = sfindparam + "{Get_Certificate} ";
                        else if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Get_Digests)
                            sfindparam = sfindparam + "{Get_Digests} ";
                        else if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Challenge)
                            sfindparam = sfindparam + "{Challenge} ";
                        else if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Certificate)
                            sfindparam = sfindparam + "{Certificate} ";
                        else if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Challenge_Auth)
                            sfindparam = sfindparam + "{Challenge_Auth} ";
                        else if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Error)
                            sfindparam = sfindparam + "{Error} ";
                    }
                    else if (msg.msgType == MsgType.Data_Stream_Response)
                    {
                        if (msg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Type)
                        {
                            sfindparam = sfindparam + "{" + msg.iMsgElements[i].ElementDes + "}";
                        }
                    }

                    else if (msg.msgType == MsgType.Proprietary_0x18
                        || (msg.msgType == MsgType.Proprietary_0x28 && (QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE || QIHelper.QIAppmode == QIAppMode.HMI_PPDE)))
                    {
                        // PPDE 0x28 packets with three elements are named from their second and
                        // third parameters. The texts differ between the two PPDE modes, and
                        // unmatched pairs leave the summary empty.
                        if (msg.msgType == MsgType.Proprietary_0x28)
                        {
                            if (msg.iMsgElements.Count == 3)
                            {
                                if (msg.iMsgElements[1].ParamValue == 0x0C && msg.iMsgElements[2].ParamValue == 0x0)
                                    sfindparam = "{Request PP_TX}";
                                else if (msg.iMsgElements[1].ParamValue == 0x01 && msg.iMsgElements[2].ParamValue == 0x0 && (QIHelper.QIAppmode == QIAppMode.HMI_PPDE))
                                {
                                    sfindparam = "{Request PP_ID}";
                                }
                                else
                                {
                                    if (QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE)
                                    {
                                        if (msg.iMsgElements[1].ParamValue == 0x06 && msg.iMsgElements[2].ParamValue == 0x05)
                                            sfindparam = "{PP_SET - PP setting of Power Transfer Phase}";
                                        else if (msg.iMsgElements[1].ParamValue == 0x06 && msg.iMsgElements[2].ParamValue == 0x2c)
                                            sfindparam = "{PP_SET - PP setting of Proprietary Power Transfer Phase}";
                                        else if (msg.iMsgElements[1].ParamValue == 0x01 && msg.iMsgElements[2].ParamValue == 0x0)
                                            sfindparam = "{Request Tx Type}";
                                    }
                                    else
                                    {
                                        if (msg.iMsgElements[1].ParamValue == 0x06 && msg.iMsgElements[2].ParamValue == 0x05)
                                            sfindparam = "{PP_SET - Requesting default power transfer}";
                                        else if (msg.iMsgElements[1].ParamValue == 0x06 && msg.iMsgElements[2].ParamValue == 0x2c)
                                            sfindparam = "{PP_SET - Requesting Proprietary power transfer FWC 1.0}";
                                        else if (msg.iMsgElements[1].ParamValue == 0x06 && msg.iMsgElements[2].ParamValue == 0x69)
                                            sfindparam = "{PP_SET - Requesting Proprietary power transfer FWC 2.0}";
                                    }
                                }
                            }
                        }

                        else if (msg.msgType == MsgType.Proprietary_0x18)
                        {
                            // A two-element 0x18 packet whose second parameter is 0xFF is named as
                            // an ACK response.
                            if (msg.iMsgElements.Count == 2)
                            {
                                if (msg.iMsgElements[1].ParamValue == 0xFF)
                                    sfindparam = "{ACK - Response of Receiving FSK Packet}";
                            }
                        }
                    }

                    else if (msg.msgType == MsgType.Power_Transmitter_Extended_Capability)
                    {

                    }


                    // A field shows its formatted value when there is one, and otherwise its
                    // parameter as at least two hex digits.
                    if (main != "")
                        header.sRawData = main;
                    else
                        header.sRawData = "0x" + msg.iMsgElements[i].ParamValue.ToString("X").ToUpper().PadLeft(2, '0');
                    headerElement1.Childelement.Add(header);
                    if (msg.iMsgElements[i].bitOrderIndex != "")
                        sType = msg.iMsgElements[i].bitOrderIndex.Substring(3, 1);
                    if (sType == "0")
                        parentHeaderElement.Childelement.Add(headerElement1);
                }

                // After the loop, a non-empty summary replaces the description. Otherwise FSK
                // errors keep their description as the shown text, ping-detected messages show ",
                // " plus their description, and all other messages take the last main as their
                // description.
                if (sfindparam != "")
                    msg.MsgDesc = sfindparam;
                else
                {
                    if (msg.msgType.ToString().Contains("FSK_Error"))
                        main = msg.MsgDesc;
                    else if (msg.msgType != MsgType.Ping_Detected)
                        msg.MsgDesc = main;
                    else
                        main = ", " + msg.MsgDesc;
                }
                // Every row ends with a checksum node. For messages with no recorded checksum, it
                // shows the field's current value.
                headerElement1 = new HeaderElement();
                headerElement1.sFieldType = "Checksum";
                headerElement1.sBitIndex = "[7:0]";
                headerElement1.sDecodedValue = msg.Checksum.ToString();
                headerElement1.sDescription = "Checksum";
                headerElement1.sRawData = "0x" + msg.Checksum.ToString("X").ToUpper().PadLeft(2, '0');
                parentHeaderElement.Childelement.Add(headerElement1);

                // Rows are flagged as firmware rows for assertions and for attach and detach
                // events.
                bool bIsFWMsg = false;
                if (msg.msgCategory == MsgCategory.FW_Assertion || msg.msgType == MsgType.Ping_Detected || msg.msgType == MsgType.Shutdown)
                    bIsFWMsg = true;
                // The text sent is the summary when there is one, and otherwise main.
                if (sfindparam == "")
                    FWAppObj.FWHost.RTDataManager.AddQIMsgPkt(new QIPktData(msg.GlobalPktIndex, msg.dStartTick, msg.dStopTick, msg.IsTesterMsg, sFileType, sFileTypeTemp, main, parentHeaderElement, bIsFWMsg), IsOffline);
                else
                    FWAppObj.FWHost.RTDataManager.AddQIMsgPkt(new QIPktData(msg.GlobalPktIndex, msg.dStartTick, msg.dStopTick, msg.IsTesterMsg, sFileType, sFileTypeTemp, sfindparam, parentHeaderElement, bIsFWMsg), IsOffline);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SnifferDataRead()-> " + e?.ToString());
            }
        }


        /// <summary>
        /// Builds and sends the display row for an assertion message. Unlike the QI overload, it
        /// always marks the row as coming from the tester, passes sFieldType and sFileType in the
        /// label and second-text positions, and swallows any exception without logging it.
        /// </summary>
        public void SnifferDataRead(AssersionMsg msg, int msgind)
        {
            try
            {
                // The raw bytes are listed in hex with a comma after each, for example " Raw
                // value:0x01,0x20,", and appended to the parent node's label.
                string sdebugmsg = " Raw value:";
                for (int j = 0; j < msg.PktByteList.Count; j++)
                {
                    sdebugmsg = sdebugmsg + "0x" + msg.PktByteList[j].ToString("X").PadLeft(2, '0') + ",";
                }

                // With masking off and only signal strength values wanted, only
                // Signal_Strength_Value assertions are shown.
                if (!QIHelper.EnableMaskingpackets)
                {
                    if (QIHelper.EnableOnlySSvaluepacket)
                    {
                        if (msg.msgType != MsgType.Signal_Strength_Value)
                        {
                            return;
                        }
                    }
                }
                long dFileTickStart = msg.dStartTick;
                long dFileTickEnd = msg.dStopTick;
                var parentHeaderElement = new HeaderElement();
                HeaderElement headerElement1 = new HeaderElement();

                string sFileType = "";
                string sFileTypeTemp = "";
                string sFieldType = msg.msgType.ToString();
                parentHeaderElement.sFieldType = msg.msgType.ToString();
                parentHeaderElement.sFieldType += sdebugmsg;
                string main = "";
                // Test status rows are labelled with the type name and show the status name.
                if (msg.msgType == MsgType.Test_Status)
                {
                    sFileType = MsgType.Test_Status.ToString();
                    sFieldType = msg.testStatus.ToString();
                }
                else if (msg.msgType == MsgType.Test_Execution)
                {
                    // Test execution text looks like ":0x05; SubID:0x03; Step:1; action; ".
                    // Actions numbered 1 to 11 replace the whole text with the action name alone.
                    sFileType = "TestExecution";
                    sFieldType = ":0x" + msg.iTestID.ToString("X").PadLeft(2, '0').ToUpper() + "; ";
                    sFieldType = sFieldType + "SubID:0x" + msg.iSubTestID.ToString("X").PadLeft(2, '0').ToUpper() + "; ";
                    sFieldType = sFieldType + "Step:" + msg.iTestNo.ToString() + "; ";
                    sFieldType += (msg.testAction == TestAction.ND) ? "" : msg.testAction.ToString() + "; ";
                    if ((int)msg.testAction >= 1 && (int)msg.testAction <= 11)
                        sFieldType = msg.testAction.ToString();
                }
                else if (msg.msgType == MsgType.HW_Peripheral_Control)
                {
                    //Ignore EloadPackets for Normal MFi application
                    if (!QIHelper.EnableMaskingpackets)
                    {
                        // With masking off, load messages with a value of 0 are not shown. They
                        // are logged only when the real-time plot property is off.
                        if (msg.EloadValue == 0)
                        {
                            if (!FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.UpdateRealTimePlot))
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Eload msg of " + msg.msgType.ToString() + "Elaod value: " + msg.EloadValue.ToString() + ": RawData: " + sdebugmsg);
                            return;
                        }
                    }
                    // RLoad rows show the description built during decoding. Other peripherals get
                    // a phase tag, the peripheral name and the value with a unit.
                    if (msg.pheripheralSet == HW_PheripheralSet.Set_RLoad)
                    {
                        sFileType = msg.pheripheralSet.ToString() + " = ";
                        sFileType += msg.MsgDesc;
                    }
                    else
                    {
                        if (msg.phaseType != Phase_Type.Unknown)
                        {
                            string phasename = "";
                            if (msg.phaseType == Phase_Type.Ping_Phase && msg.msgType != MsgType.Ping_Detected)
                                phasename = "Ping";
                            else if (msg.phaseType == Phase_Type.Identification_And_Configuration_Phase)
                                phasename = "ID&CFG";
                            else if (msg.phaseType == Phase_Type.Power_transfer_Phase)
                                phasename = "PT";
                            else if (msg.phaseType == Phase_Type.Negotiation_phase)
                                phasename = "Nego";
                            else if (msg.phaseType == Phase_Type.Calibration_Phase)
                                phasename = "Calib";
                            else if (msg.phaseType == Phase_Type.Renegotiation_phase)
                                phasename = "ReNego";

                            if (phasename != "")
                                sFileType = "[" + phasename + "]";
                        }

                        sFileType = sFileType + msg.pheripheralSet.ToString() + "; ";
                        // With load handling on and Set_Load, PPDE mode always uses mA, while
                        // other modes use Ohms until calibration completes and mA afterwards.
                        if (QIHelper.IsLoadHandleEnabled && (msg.pheripheralSet == HW_PheripheralSet.Set_Load)) //Eload msg for MFi
                        {
                            if (QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE)
                            {
                                sFileType = sFileType + msg.EloadValue.ToString() + "mA";
                            }
                            else
                            {
                                if (!QIHelper.IsCalibrationPhaseCompleted)
                                    sFileType = sFileType + msg.EloadValue.ToString() + " Ohms";
                                else
                                    sFileType = sFileType + msg.EloadValue.ToString() + "mA";
                            }
                        }
                        else
                        {
                            if (((QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE)
                                || (QIHelper.QIAppmode == QIAppMode.HMI_PPDE)) && (msg.pheripheralSet == HW_PheripheralSet.Set_Load))
                            {
                                // In the Quavilor PPDE mode a value of exactly 820 is shown in
                                // ohms and anything else in mA.
                                if ((QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE) && (msg.EloadValue == 820))
                                    sFileType = sFileType + msg.EloadValue.ToString() + "ohms";
                                else
                                    sFileType = sFileType + msg.EloadValue.ToString() + "mA";
                            }
                            else
                                sFileType = sFileType + msg.EloadValue.ToString() + "ohms";
                        }
                    }

                    // The label is cleared because the whole text is carried in sFileType.
                    sFieldType = "";
                }

                else if (msg.msgType == MsgType.F_OperatingFrequency)
                {
                    //updation for analog ping msg
                    if (msg.MsgDesc.Contains("Depth:"))
                    {
                        // Kind 14 records carry a ready-made "Depth:" description, which is shown
                        // whole. Kind 7 records instead show the frequency as "Fop " with a value
                        // such as "250.0 KHz".
                        sFieldType = msg.MsgDesc;
                        sFileType = "";
                    }
                    else
                    {
                        sFieldType = ": ";
                        main = msg.F_operatingFreq_KHz.ToString("##0.0#") + " KHz";
                        sFileType = "Fop ";
                    }
                }
                else if (msg.msgType == MsgType.Interrupt_Message)
                {
                    // Interrupt rows show the enum name and hex bytes built during decoding.
                    sFileType = msg.MsgInterruptDesc.ToString() + " ; ";
                }

                else if (msg.msgType == MsgType.Signal_Strength_Rectified_Voltage)
                {
                    // Signal strength rows show the stored value, with volts added for the
                    // rectified voltage variant.
                    sFieldType = MsgType.Signal_Strength_Rectified_Voltage.ToString();
                    main = msg.RectVoltofSS.ToString() + " V ";
                    sFileType = "";
                }

                else if (msg.msgType == MsgType.Signal_Strength_Value)
                {
                    sFieldType = MsgType.Signal_Strength_Value.ToString();
                    main = msg.RectVoltofSS.ToString();
                    sFileType = "";
                }

                else if (msg.msgType == MsgType.Authentication_status)
                {
                    // For a digest, a valid status means " in cache" and any other status " not in
                    // cache". Other packet types show their status name.
                    if (msg.AuthPktType == Auth_Pkt_Type.Digest)
                    {
                        sFieldType = (msg.AuthPktType).ToString();
                        if (msg.AuthStat == Auth_Status.Valid)
                            main = " in cache";
                        else
                            main = " not in cache";
                        sFileType = "";
                    }
                    else
                    {
                        sFieldType = (msg.AuthPktType).ToString();
                        main = " -" + msg.AuthStat.ToString();
                        sFileType = "";
                    }
                }
                else if (msg.msgType == MsgType.Threshold_status)
                {
                    // Threshold, rectified and the remaining measurement types show the
                    // description built during decoding, either as the label or as main.
                    sFieldType = msg.msgType.ToString();
                    main = " -" + msg.MsgDesc.ToString();
                    sFileType = "";
                }
                else if (msg.msgType == MsgType.Rectified_Volt_Current)
                {
                    sFieldType = "Rectified";
                    main = " -" + msg.MsgDesc.ToString();
                    sFileType = "";
                }
                else if (msg.msgType == MsgType.Rectified_Pwr_Received_Pwr)
                {
                    sFieldType = msg.MsgDesc;
                    main = "";
                    sFileType = "";
                }
                else if (msg.msgType == MsgType.calibration_Info)
                {
                    sFieldType = msg.MsgDesc;
                    main = "";
                    sFileType = "";
                }
                else if (msg.msgType == MsgType.Voltage_regulation)
                {
                    main = msg.MsgDesc;
                    sFileType = "";
                }
                else if (msg.msgType == MsgType.Loss_Value)
                {
                    main = msg.MsgDesc;
                    sFileType = "";
                }
                else if (msg.msgType == MsgType.Adjustment_Loss)
                {
                    main = msg.MsgDesc;
                    sFileType = "";
                }
                else if (msg.msgType == MsgType.CE_InRange)
                {
                    main = msg.MsgDesc;
                    sFileType = "";
                }

                if (sFileTypeTemp != "")
                    sFileType = sFileType + " (" + sFileTypeTemp + ")";

                // A zero stop tick is replaced by the start tick, and the global index follows the
                // same rule as in the QI overload.
                if (msg.dStopTick == 0)
                    msg.dStopTick = msg.dStartTick;

                if (msgind >= 0)
                    msg.GlobalPktIndex = msgind;
                else
                    msg.GlobalPktIndex = m_iMsgCnt;
                m_iMsgCnt++;
                //update Assertion message 
                headerElement1.sFieldType = sFileType;
                parentHeaderElement.Childelement.Add(headerElement1);

                bool bIsFWMsg = false;
                if (msg.msgCategory == MsgCategory.FW_Assertion)
                    bIsFWMsg = true;
                FWAppObj.FWHost.RTDataManager.AddQIMsgPkt(new QIPktData(msg.GlobalPktIndex, msg.dStartTick, msg.dStopTick, true, sFieldType, sFileType, main, parentHeaderElement, bIsFWMsg), IsOffline);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns through its out parameter the input shifted right by eight bits; for example,
        /// 0x0300 gives 3. The boolean result is false on every path, so callers rely only on the
        /// out value.
        /// </summary>
        public bool FindNumberOfPaddedZero(uint iStIndex, out uint iPaddedZeroCount)
        {
            bool bRet = false;
            iPaddedZeroCount = 0;
            try
            {
                uint lengtmp1 = iStIndex >> (2 * 4);
                iPaddedZeroCount = lengtmp1;
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "CClineStreamerData : FindNumberOfPaddedZero() - " + e.ToString());
            }
            return bRet;
        }
        static string strPhaseFileLoc = AppFrameWork.FWAppObj.FWHost.AppDataFolder + "LogFiles\\PacketPhaseData.log";
        static readonly object m_writephaselock = new object();
        public static void LogPhaseData(QIPhaseControl qiphasemsg, string testCasenameUpdate = "", bool bStart = true)
        {
            return;
        }
        /// <summary>
        /// Replaces the message, phase and completed-exchange lists. The counters, the open
        /// exchange and the QIHelper flags are left as they are.
        /// </summary>
        public void ResetMsgList()
        {
            iMsgList = new List<iMsg>();
            qIPhaseList = new List<QIPhaseControl>();
            AuthenticationMsg = new List<AuthMsg>();
        }
        /// <summary>
        /// Clears every static counter. Because the counters are static, this affects every
        /// instance.
        /// </summary>
        public void ResetAllMsgCount()
        {
            m_iMsgCnt = 0;
            ResetTestCaseMsgCount();
            ResetSubtestCaseMsgCount();
        }
        public void ResetSubtestCaseMsgCount()
        {
            isubtestCasemsgind_Qimsg = 0;
            isubtestCasemsgind_Assertion = 0;
        }
        public void ResetTestCaseMsgCount()
        {
            iQImsgind = 0;
            iFWmsgind = 0;
            AuthmsgInd = 0;
        }
        /// <summary>
        /// Assigns a phase from the message type and the QIHelper session flags, then publishes it
        /// as BSUTCurrentPhase for later assertions. Types outside all the groups keep whatever
        /// phase they already had.
        /// </summary>
        public void UpdatePhase(QIMsg qIMsg)
        {
            // Ping-detected and signal strength packets belong to the ping phase.
            if (qIMsg.msgType == MsgType.Ping_Detected || qIMsg.msgType == MsgType.Signal_Strength)
                qIMsg.phaseType = Phase_Type.Ping_Phase;
            else if ((qIMsg.msgType == MsgType.End_Power_Transfer) || (qIMsg.msgType == MsgType.Control_Error) ||
                (qIMsg.msgType == MsgType._8_bit_Received_Power) ||
                (qIMsg.msgType == MsgType.Rectified_Power) ||
                qIMsg.msgType == MsgType.Charge_Status || qIMsg.msgType == MsgType.Renegotiate ||
                (qIMsg.msgType == MsgType._24_bit_Received_Power) || (qIMsg.msgType == MsgType._16_bit_Received_Power)
                || qIMsg.msgType == MsgType.Auxiliary_Data_Control || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_1_Even
                || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_1_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_2_Even
                || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_2_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_3_Even
                || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_3_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_4_Even
                || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_4_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_5_Even
                || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_5_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_6_Even
                || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_6_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_7_Even
                || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_7_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_12_Even
                || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_12_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_21_Even
                || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_21_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_27_Even
                 || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_27_Odd || qIMsg.msgType == MsgType.Data_Stream_Response)
                {
                // In the power-transfer group, an unknown device profile always means power
                // transfer. Otherwise an open renegotiation claims the message. Before calibration
                // completes, control error and 16- or 24-bit received power packets count as
                // calibration for pncoil_11, the enum range pncoil21 to pncoil38, PPDEpad42_1p25W
                // and pncoil22.
                if (QIHelper._dutProfile == DutProfile.Unknown)
                    qIMsg.phaseType = Phase_Type.Power_transfer_Phase;
                else
                {
                    if (QIHelper.IsRenegotiationPhaseCompleted)
                    {
                        if (!QIHelper.IsCalibrationPhaseCompleted && ((qIMsg.msgType == MsgType.Control_Error) || (qIMsg.msgType == MsgType._24_bit_Received_Power) || (qIMsg.msgType == MsgType._16_bit_Received_Power)))
                        {
                            if (QIHelper.CoiltypeOfflinepacketupdate == CoilType.pncoil_11
                                || (QIHelper.CoiltypeOfflinepacketupdate >= CoilType.pncoil21 && QIHelper.CoiltypeOfflinepacketupdate <= CoilType.pncoil38)
                                || QIHelper.CoiltypeOfflinepacketupdate == CoilType.PPDEpad42_1p25W || QIHelper.CoiltypeOfflinepacketupdate == CoilType.pncoil22)
                                qIMsg.phaseType = Phase_Type.Calibration_Phase;
                            else
                                qIMsg.phaseType = Phase_Type.Power_transfer_Phase;
                        }
                        else
                            qIMsg.phaseType = Phase_Type.Power_transfer_Phase;
                    }
                    else
                        qIMsg.phaseType = Phase_Type.Renegotiation_phase;
                }
            }
            else if ((qIMsg.msgType == MsgType.Specific_Request) || (qIMsg.msgType == MsgType.General_Request)
                || (qIMsg.msgType == MsgType.FOD_Status) || (qIMsg.msgType == MsgType.WPID_LSB)
                || (qIMsg.msgType == MsgType.WPID_MSB) || qIMsg.msgType == MsgType.ACK || (qIMsg.msgType == MsgType.NAK) || (qIMsg.msgType == MsgType.ND)
                || (qIMsg.msgType == MsgType.ATN) || (qIMsg.msgType == MsgType.Power_Transmitter_Identification) || (qIMsg.msgType == MsgType.Power_Transmitter_Data_Not_Available)
                || (qIMsg.msgType == MsgType.Power_Transmitter_Capability) || (qIMsg.msgType == MsgType.Power_Transmitter_Extended_Capability)
                || (qIMsg.msgType == MsgType.Reserved_1) || (qIMsg.msgType == MsgType.Reserved_2) || (qIMsg.msgType == MsgType.Reserved_3) || (qIMsg.msgType == MsgType.Reserved_4)
                || (qIMsg.msgType == MsgType.Reserved_5) || (qIMsg.msgType == MsgType.Reserved_6) || (qIMsg.msgType == MsgType.Reserved_7) || (qIMsg.msgType == MsgType.Reserved_8) || (qIMsg.msgType == MsgType.Reserved_9)
                || (qIMsg.msgType == MsgType.Reserved_10) || (qIMsg.msgType == MsgType.Reserved_11) || (qIMsg.msgType == MsgType.Reserved_12) || (qIMsg.msgType == MsgType.Reserved_13) || (qIMsg.msgType == MsgType.Reserved_14)
                || (qIMsg.msgType == MsgType.Reserved_15) || (qIMsg.msgType == MsgType.Reserved_1A) || (qIMsg.msgType == MsgType.Reserved_1B)
                || (qIMsg.msgType == MsgType.Reserved_1C) || (qIMsg.msgType == MsgType.Reserved_1D) || (qIMsg.msgType == MsgType.Reserved_1E) || (qIMsg.msgType == MsgType.Reserved_1F))
            {
                // Request, response and reserved packets fall in negotiation, or in renegotiation
                // while it is still open.
                if (QIHelper.IsRenegotiationPhaseCompleted)
                    qIMsg.phaseType = Phase_Type.Negotiation_phase;
                else
                    qIMsg.phaseType = Phase_Type.Renegotiation_phase;
            }
            else if ((qIMsg.msgType == MsgType.Identification) || (qIMsg.msgType == MsgType.Configuration)
                || (qIMsg.msgType == MsgType.Extended_Identification) || (qIMsg.msgType == MsgType.Power_Control_Hold_off)
                || (qIMsg.msgType == MsgType.Proprietary_0x18) || (qIMsg.msgType == MsgType.Proprietary_0x19) || (qIMsg.msgType == MsgType.Proprietary_0x28)
                || (qIMsg.msgType == MsgType.Proprietary_0x29) || (qIMsg.msgType == MsgType.Proprietary_0x38) || (qIMsg.msgType == MsgType.Proprietary_0x48)
                || (qIMsg.msgType == MsgType.Proprietary_0x58) || (qIMsg.msgType == MsgType.Proprietary_0x68) || (qIMsg.msgType == MsgType.Proprietary_0x78)
                || (qIMsg.msgType == MsgType.Proprietary_0x84) || (qIMsg.msgType == MsgType.Proprietary_0xA4) || (qIMsg.msgType == MsgType.Proprietary_0xC4) || (qIMsg.msgType == MsgType.Proprietary_0xE2))
            {
                // Identification, configuration and proprietary packets belong to the
                // identification and configuration phase.
                qIMsg.phaseType = Phase_Type.Identification_And_Configuration_Phase;
            }
            else if (qIMsg.msgType == MsgType.Shutdown)
            {
                qIMsg.phaseType = Phase_Type.Detach;
            }
            // Once calibration is complete and the profile is known, the published phase is forced
            // to power transfer, whatever the message's own phase.
            QIHelper.BSUTCurrentPhase = qIMsg.phaseType;
            if (QIHelper.IsCalibrationPhaseCompleted && QIHelper._dutProfile != DutProfile.Unknown)
                QIHelper.BSUTCurrentPhase = Phase_Type.Power_transfer_Phase;
        }
        /// <summary>
        /// Appends the message to the last phase block when the phases match, and otherwise starts
        /// a new block. A ping-detected message always starts a new block, so each attach opens its
        /// own run even when the phase repeats.
        /// </summary>
        public void updatePhasestoList(QIMsg qIMsg)
        {
            try
            {
                QIPhaseControl tmp = null;
                if (qIPhaseList.Count <= 0)
                    tmp = new QIPhaseControl();
                else
                    tmp = qIPhaseList.Last<QIPhaseControl>();
                if (tmp.PhaseType == qIMsg.phaseType && qIMsg.msgType != MsgType.Ping_Detected)
                    tmp.qIMsgs.Add(qIMsg);
                else
                {
                    tmp = new QIPhaseControl();
                    tmp.PhaseType = qIMsg.phaseType;
                    tmp.qIMsgs.Add(qIMsg);
                    qIPhaseList.Add(tmp);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "updatePhasestoList()" + e?.ToString());
            }

        }
        public void UpdateAuthenticationMessages(QIMsg qIMsg, bool IsDetach = false)
        {
            // Authentication tracking runs only for a known device profile, except in HMI_PPDE
            // mode, where it always runs.
            if (QIHelper._dutProfile == DutProfile.Unknown && QIHelper.QIAppmode != QIAppMode.HMI_PPDE)
                return;
            if (qIMsg != null)
            {
                // A control request of 0x01, 0x02 or 0x10 to 0x1F becomes the pending ADCData and
                // opens a new exchange numbered from AuthmsgInd. Any unfinished exchange is
                // replaced without being stored.
                if (qIMsg.msgType == MsgType.Auxiliary_Data_Control)
                {
                    QIMsgElement mselem = qIMsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Request);
                    if (mselem != null)
                    {
                        if (mselem.ParamValue == 0x02 || (mselem.ParamValue >= 0x10 && mselem.ParamValue <= 0x1f) || mselem.ParamValue == 0x01)
                        {
                            QIHelper.ADCData = (ADCDataControl)mselem.ParamValue;
                            authMsgobj = new AuthMsg();
                            authMsgobj.index = AuthmsgInd++;
                        }
                    }
                }
                else if(qIMsg.msgType == MsgType.ACK)
                {
                    // An ACK closes the exchange when a recent control packet with request 0 or 5
                    // is found. The finished exchange goes to the host store and to
                    // AuthenticationMsg, and a fresh one with type NONE takes its place, so the
                    // closing ACK is not collected again below.
                    QIMsg Lastadtresp = GetLastADCEndResp(qIMsg);
                    if (Lastadtresp != null)
                    {
                        authMsgobj.QiMsgs.Add(qIMsg);
                        //Added filling of Authentication packets
                        FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Add(GetAuthenticationpkt(authMsgobj));
                        AuthenticationMsg.Add(authMsgobj);
                        authMsgobj = new AuthMsg();
                    }

                }
                else if(qIMsg.msgType == MsgType.Power_Transmitter_Data_Not_Available && QIHelper.QIAppmode != QIAppMode.HMI_PPDE)
                {
                    // Outside HMI_PPDE, a data-not-available reply closes the exchange when a data
                    // stream response appears in the recent window.
                    QIMsg Lastadtresp = GetLastPTNullResp(qIMsg);
                    if (Lastadtresp != null)
                    {
                        authMsgobj.QiMsgs.Add(qIMsg);
                        //Added filling of Authentication packets
                        FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Add(GetAuthenticationpkt(authMsgobj));
                        AuthenticationMsg.Add(authMsgobj);
                        authMsgobj = new AuthMsg();
                    }
                }
                // In HMI_PPDE, a control packet whose own request is 0 or 5 closes the exchange if
                // a data stream response is recent.
                if (QIHelper.QIAppmode == QIAppMode.HMI_PPDE && qIMsg.msgType == MsgType.Auxiliary_Data_Control)
                {
                    QIMsg Lastdsrresp = GetLastADCEndRespwihtDSR(qIMsg);
                    if (Lastdsrresp != null)
                    {
                        authMsgobj.QiMsgs.Add(qIMsg);
                        FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Add(GetAuthenticationpkt(authMsgobj));
                        AuthenticationMsg.Add(authMsgobj);
                        authMsgobj = new AuthMsg();
                    }
                }
                // The first transport packet after a control request sets the exchange type from
                // the pending ADCData and then clears it, so later transport packets of the same
                // exchange do not reclassify it.
                if (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_1_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_1_Odd ||
                    qIMsg.msgType == MsgType.Auxiliary_Data_Transport_2_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_2_Odd ||
                    qIMsg.msgType == MsgType.Auxiliary_Data_Transport_3_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_3_Odd ||
                    qIMsg.msgType == MsgType.Auxiliary_Data_Transport_4_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_4_Odd ||
                    qIMsg.msgType == MsgType.Auxiliary_Data_Transport_5_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_5_Odd ||
                    qIMsg.msgType == MsgType.Auxiliary_Data_Transport_6_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_6_Odd ||
                    qIMsg.msgType == MsgType.Auxiliary_Data_Transport_7_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_7_Odd ||
                    qIMsg.msgType == MsgType.Auxiliary_Data_Transport_12_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_12_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_27_Even
                    || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_27_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_21_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_21_Odd)
                {
                    if (QIHelper.ADCData == ADCDataControl.Auth)
                    {
                        //UpdateAuthMessages
                        QIHelper.ADCData = ADCDataControl.None;
                        // The first element that matches a known authentication element decides
                        // the type.
                        for (int j = 0; j < qIMsg.iMsgElements.Count; j++)
                        {
                            if (qIMsg.iMsgElements[j].msgDecoded == MsgDecodedEnum.Get_Certificate)
                            {
                                authMsgobj.AuthMsgType = AuthenticationMsgType.GET_CERTIFICATE;
                                break;
                            }
                            if (qIMsg.iMsgElements[j].msgDecoded == MsgDecodedEnum.Get_Digests)
                            {
                                authMsgobj.AuthMsgType = AuthenticationMsgType.GET_DIGESTS;
                                break;
                            }
                            if (qIMsg.iMsgElements[j].msgDecoded == MsgDecodedEnum.Digests)
                            {
                                authMsgobj.AuthMsgType = AuthenticationMsgType.DIGESTS;
                                break;
                            }
                            if (qIMsg.iMsgElements[j].msgDecoded == MsgDecodedEnum.Challenge_Auth)
                            {
                                authMsgobj.AuthMsgType = AuthenticationMsgType.CHALLENGE_AUTH;
                                break;
                            }
                            if (qIMsg.iMsgElements[j].msgDecoded == MsgDecodedEnum.Challenge)
                            {
                                authMsgobj.AuthMsgType = AuthenticationMsgType.CHALLENGE;
                                break;
                            }
                            if (qIMsg.iMsgElements[j].msgDecoded == MsgDecodedEnum.Certificate)
                            {
                                authMsgobj.AuthMsgType = AuthenticationMsgType.CERTIFICATE;
                                break;
                            }
                            if (qIMsg.iMsgElements[j].msgDecoded == MsgDecodedEnum.Error)
                            {
                                authMsgobj.AuthMsgType = AuthenticationMsgType.ERROR;
                                break;
                            }
                            if (qIMsg.iMsgElements[j].msgDecoded == MsgDecodedEnum.Reserved)
                            {
                                authMsgobj.AuthMsgType = AuthenticationMsgType.Reserved;
                                break;
                            }
                        }
                    }
                    else if (QIHelper.ADCData == ADCDataControl.Reserved)
                    {
                        //update Key value msgs
                        QIHelper.ADCData = ADCDataControl.None;
                        // Key exchange packets are told apart by searching the packet's hex text
                        // for fixed byte patterns, and then by whether the second byte is zero.
                        string stemp = BitConverter.ToString(qIMsg.PktByteList.ToArray()).Replace("-", "");
                        if (stemp.Contains("160000"))
                            authMsgobj.AuthMsgType = AuthenticationMsgType.KEY_REQUEST;
                        else if (stemp.Contains("760000"))
                            authMsgobj.AuthMsgType = AuthenticationMsgType.VERIFY_REQUEST;
                        else if (qIMsg.PktByteList[1] == 0)
                            authMsgobj.AuthMsgType = AuthenticationMsgType.VERIFY_RESPONSE;
                        else
                            authMsgobj.AuthMsgType = AuthenticationMsgType.KEY_RESPONSE;
                    }
                    else if (QIHelper.ADCData >= ADCDataControl.WPC1_Proprietary1 && QIHelper.ADCData <= ADCDataControl.WPC1_Proprietary16)
                    {
                        // A pending proprietary request marks the exchange as PROP.
                        QIHelper.ADCData = ADCDataControl.None;
                        authMsgobj.AuthMsgType = AuthenticationMsgType.PROP;
                    }
                }
                // While an exchange has a type, transport, data stream response and control
                // packets are collected into it.
                if (authMsgobj.AuthMsgType != AuthenticationMsgType.NONE)
                {
                    if (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_1_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_1_Odd ||
                        qIMsg.msgType == MsgType.Auxiliary_Data_Transport_2_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_2_Odd ||
                        qIMsg.msgType == MsgType.Auxiliary_Data_Transport_3_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_3_Odd ||
                        qIMsg.msgType == MsgType.Auxiliary_Data_Transport_4_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_4_Odd ||
                        qIMsg.msgType == MsgType.Auxiliary_Data_Transport_5_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_5_Odd ||
                        qIMsg.msgType == MsgType.Auxiliary_Data_Transport_6_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_6_Odd ||
                        qIMsg.msgType == MsgType.Auxiliary_Data_Transport_7_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_7_Odd ||
                        qIMsg.msgType == MsgType.Auxiliary_Data_Transport_12_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_12_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_27_Even
                        || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_27_Odd || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_21_Even || qIMsg.msgType == MsgType.Auxiliary_Data_Transport_21_Odd
                        || qIMsg.msgType == MsgType.Data_Stream_Response || qIMsg.msgType == MsgType.Auxiliary_Data_Control)
                    {
                        authMsgobj.QiMsgs.Add(qIMsg);
                    }
                    else if ((qIMsg.msgType == MsgType.ACK) || (qIMsg.msgType == MsgType.NAK) || (qIMsg.msgType == MsgType.ATN) || qIMsg.msgType == MsgType.ND)
                    {
                        //Add fsk payload for Auth payload
                        QIMsg Lastadtresp = GetLastADTResp(qIMsg, MsgCategory.ASKMessage);
                        // A response packet is collected together with the payload of the latest
                        // ASK transport packet in the window, without its first (header) and last
                        // (checksum) bytes. A five-byte packet therefore contributes bytes 1 to 3.
                        if (Lastadtresp != null)
                        {
                            authMsgobj.QiMsgs.Add(qIMsg);
                            for (int j = 1; j < Lastadtresp.PktByteList.Count - 1; j++)
                                authMsgobj.Payload.Add(Lastadtresp.PktByteList[j]);
                        }
                    }
                    // A data stream response whose type parameter is 0xFF adds the latest FSK
                    // transport payload, but only if the even/odd chain check accepts that packet.
                    if (qIMsg.msgType == MsgType.Data_Stream_Response)
                    {
                        QIMsgElement mselem = qIMsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Type);
                        if (mselem?.ParamValue == 0xFF)
                        {
                            QIMsg Lastadtresp = GetLastADTResp(qIMsg, MsgCategory.FSKMessage);
                            if (Lastadtresp != null && AtomicMessageSequence.AmsEvenOddChain(Lastadtresp))
                            {
                                for (int j = 1; j < Lastadtresp.PktByteList.Count - 1; j++)
                                    authMsgobj.Payload.Add(Lastadtresp.PktByteList[j]);
                            }
                        }
                    }
                    // A detach closes whatever exchange is open, including one without a final
                    // acknowledgement.
                    if (IsDetach)
                    {
                        //Added filling of Authentication packets
                        FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Add(GetAuthenticationpkt(authMsgobj));

                        AuthenticationMsg.Add(authMsgobj);
                        authMsgobj = new AuthMsg();
                    }
                }
            }
            else if (IsDetach)
            {
                //Added filling of Authentication packets
                FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Add(GetAuthenticationpkt(authMsgobj));
                AuthenticationMsg.Add(authMsgobj);
                authMsgobj = new AuthMsg();
            }
        }

        /// <summary>
        /// Looks for a data stream response among the last six QI messages, only once more than ten
        /// exist and only for a data-not-available reply. With 20 messages, for example, it checks
        /// indexes 19 down to 14.
        /// </summary>
        public QIMsg GetLastPTNullResp(QIMsg respmsg)
        {
            QIMsg msg = null;
            if (QImsgList.Count > 10)
            {
                for (int i = QImsgList.Count - 1; i > (QImsgList.Count - 7); i--)
                {
                    if (QImsgList[i].msgType == MsgType.Data_Stream_Response && respmsg.msgType == MsgType.Power_Transmitter_Data_Not_Available)
                    {
                        msg = QImsgList[i];
                        break;
                    }
                }
            }
            return msg;
        }
        /// <summary>
        /// For an ACK, scans the same six-message window for a control packet whose request is 0 or
        /// 5, stopping early at a 16- or 24-bit received power packet.
        /// </summary>
        public QIMsg GetLastADCEndResp(QIMsg respmsg)
        {
            QIMsg msg = null;
            if (QImsgList.Count > 10)
            {
                for (int i = QImsgList.Count - 1; i > (QImsgList.Count - 7); i--)
                {
                    if (((QImsgList[i].msgType == MsgType._16_bit_Received_Power) || (QImsgList[i].msgType == MsgType._24_bit_Received_Power)) && (respmsg.msgType == MsgType.ACK))
                    {
                        break;
                    }
                    if (QImsgList[i].msgType == MsgType.Auxiliary_Data_Control && (respmsg.msgType == MsgType.ACK))
                    {
                        QIMsgElement mselem = QImsgList[i].iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Request);
                        if (mselem?.ParamValue == 0 || mselem?.ParamValue == 5)
                        {
                            msg = QImsgList[i];
                            break;
                        }
                    }
                }
            }
            return msg;
        }
        /// <summary>
        /// Uses the same window and stop rule, but matches a data stream response and tests the
        /// request of the message passed in rather than that of the one found.
        /// </summary>
        public QIMsg GetLastADCEndRespwihtDSR(QIMsg respmsg)
        {
            QIMsg msg = null;
            if (QImsgList.Count > 10)
            {
                for (int i = QImsgList.Count - 1; i > (QImsgList.Count - 7); i--)
                {
                    if (((QImsgList[i].msgType == MsgType._16_bit_Received_Power) || (QImsgList[i].msgType == MsgType._24_bit_Received_Power)) && (respmsg.msgType == MsgType.ACK))
                    {
                        break;
                    }
                    if (QImsgList[i].msgType == MsgType.Data_Stream_Response && (respmsg.msgType == MsgType.Auxiliary_Data_Control))
                    {
                        QIMsgElement mselem = respmsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Request);
                        if (mselem?.ParamValue == 0 || mselem?.ParamValue == 5)
                        {
                            msg = QImsgList[i];
                            break;
                        }
                    }
                }
            }
            return msg;
        }
        /// <summary>
        /// Returns the latest transport packet of the given category in the six-message window. It
        /// stops at any control packet and, for an ACK, at a received power packet.
        /// </summary>
        public QIMsg GetLastADTResp(QIMsg respmsg, MsgCategory msgCategory)
        {
            QIMsg msg = null;
            if (QImsgList.Count > 10)
            {
                for (int i = QImsgList.Count - 1; i > (QImsgList.Count - 7); i--)
                {
                    if (((QImsgList[i].msgType == MsgType._16_bit_Received_Power) || (QImsgList[i].msgType == MsgType._24_bit_Received_Power)) && (respmsg.msgType == MsgType.ACK))
                    {
                        break;
                    }
                    if ((QImsgList[i].msgType == MsgType.Auxiliary_Data_Control))
                    {
                        break;
                    }
                    if (QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_1_Even || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_1_Odd ||
                    QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_2_Even || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_2_Odd ||
                    QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_3_Even || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_3_Odd ||
                    QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_4_Even || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_4_Odd ||
                    QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_5_Even || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_5_Odd ||
                    QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_6_Even || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_6_Odd ||
                    QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_7_Even || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_7_Odd ||
                    QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_12_Even || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_12_Odd ||  QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_27_Even
                    || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_27_Odd || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_21_Even || QImsgList[i].msgType == MsgType.Auxiliary_Data_Transport_21_Odd)
                    {
                        if (QImsgList[i].msgCategory == msgCategory)
                        {
                            msg = QImsgList[i];
                            break;
                        }
                    }
                }
            }
            return msg;
        }
        /// <summary>
        /// Each set bit switches in one load, and the loads are combined in parallel as R·Rn / (R +
        /// Rn). Example: bits 1 and 2 (value 6) give 2400, then 2400 × 32 / 2432 ≈ 31.58. Bit 11
        /// replaces everything before it with 2200, and a value with no bits set gives 0.
        /// </summary>
        public double GetRLoadvalue(int bRawVal)
        {
            double dLoadvalue = 0;
            //Set RLoad
            if ((bRawVal & 0x01) == 0x01) dLoadvalue = 255;
            if ((bRawVal >> 1 & 0x01) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 2400;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 2400 / (dLoadvalue + 2400));
                }
            }
            if ((bRawVal >> 2 & 0x01) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 32;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 32 / (dLoadvalue + 32));
                }
            }
            if ((bRawVal >> 3 & 0x1) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 100;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 100 / (dLoadvalue + 100));
                }
            }
            if ((bRawVal >> 4 & 0x1) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 42;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 42 / (dLoadvalue + 42));
                }
            }
            if ((bRawVal >> 5 & 0x1) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 127;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 127 / (dLoadvalue + 127));
                }
            }
            if ((bRawVal >> 6 & 0x1) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 16;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 16 / (dLoadvalue + 16));
                }
            }
            if ((bRawVal >> 7 & 0x1) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 3.5;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 3.5 / (dLoadvalue + 3.5));
                }
            }
            if ((bRawVal >> 8 & 0x1) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 820;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 820 / (dLoadvalue + 820));
                }
            }
            if ((bRawVal >> 9 & 0x1) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 8.7;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 8.7 / (dLoadvalue + 8.7));
                }
            }
            if ((bRawVal >> 10 & 0x1) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 10;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 10 / (dLoadvalue + 10));
                }
            }
            if ((bRawVal >> 11 & 0x1) == 0x01)
            {
                dLoadvalue = 2200;
            }
            if ((bRawVal >> 12 & 0x1) == 0x01)
            {
                if (dLoadvalue == 0) dLoadvalue = 180;
                else
                {
                    dLoadvalue = (double)(dLoadvalue * 180 / (dLoadvalue + 180));
                }
            }
            return dLoadvalue;
        }

        /// <summary>
        /// Converts an exchange into a host authentication packet: times from its first and last
        /// packets, a tester flag for the request types, decoded elements, and one sub-row per
        /// packet with gaps to its neighbours. Times become ticks by multiplying by 1e8. It must
        /// run before the exchange is appended to AuthenticationMsg, because the gap to the
        /// previous exchange is read from that list's last entry.
        /// </summary>
        public AuthenticationPacket GetAuthenticationpkt(AuthMsg authMsg)
        {
            if (authMsg.QiMsgs.Count > 0)
            {
                authMsg.dStartTime = authMsg.QiMsgs.First().dStartTime;
                authMsg.dStopTime = authMsg.QiMsgs.Last().dStopTime;
            }
            AuthenticationPacket packet = new AuthenticationPacket();
            packet.Authmsgtye = authMsg.AuthMsgType.ToString();
            packet.Index = authMsg.index;
            if ((authMsg.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE || authMsg.AuthMsgType == AuthenticationMsgType.GET_DIGESTS
                || authMsg.AuthMsgType == AuthenticationMsgType.CHALLENGE || authMsg.AuthMsgType == AuthenticationMsgType.KEY_REQUEST
                || authMsg.AuthMsgType == AuthenticationMsgType.VERIFY_REQUEST))
                packet.IsTesterPkt = true;
            else
                packet.IsTesterPkt = false;
            packet.msgDesc = "";
            AuthenticationHelper authhelper = new AuthenticationHelper();
            authhelper.DecodeAuthMsgElements(authMsg);
            HeaderElement header = new HeaderElement();
            HeaderElement headerElement1 = new HeaderElement();
            string sPkts = authMsg.AuthMsgType.ToString() + " : ";
            // The header label lists the collected payload bytes in hex after the type name.
            for (int j = 0; j < authMsg.Payload.Count; j++)
                sPkts = sPkts + "0x" + authMsg.Payload[j].ToString("X").PadLeft(2, '0') + " ";
            header.sFieldType = sPkts;

            UpdateHeaderPayload(authMsg.msgElements, header);
            packet.Header_Payload = header;

            packet.startTick = (long)(authMsg.dStartTime * 1e8);
            packet.stopTick = (long)(authMsg.dStopTime * 1e8);
            // The first exchange has no predecessor, so its gap fields keep their defaults.
            if (AuthenticationMsg.Count > 0)
            {
                packet.m_PrevQImsgDif.index = AuthenticationMsg.Last().index;
                packet.m_PrevQImsgDif.TimeDifference = (long)((authMsg.dStartTime - AuthenticationMsg.Last().dStopTime) * 1e8);
            }
            for (int i = 0; i < authMsg.QiMsgs.Count; i++)
            {
                HeaderElement headerElement2 = new HeaderElement();
                sPkts = authMsg.QiMsgs[i].msgType.ToString() + " : ";

                for (int j = 0; j < authMsg.QiMsgs[i].PktByteList.Count; j++)
                    sPkts = sPkts + "0x" + authMsg.QiMsgs[i].PktByteList[j].ToString("X").PadLeft(2, '0') + " ";

                headerElement2.sFieldType = sPkts;
                PacketTimeDifference currqimsgdif = new PacketTimeDifference();
                PacketTimeDifference prevqimsgdif = new PacketTimeDifference();
                // For each packet, currqimsgdif holds the gap from the previous packet and
                // prevqimsgdif the gap to the next one, each with the neighbour's global index.
                // For example, a start of 1.00002 after a stop of 1.00001 gives 0.00001 × 1e8 =
                // 1000.
                if (i > 0)
                {
                    currqimsgdif.TimeDifference = (long)((authMsg.QiMsgs[i].dStartTime - authMsg.QiMsgs[i - 1].dStopTime) * 1e8);
                    currqimsgdif.index = authMsg.QiMsgs[i - 1].GlobalPktIndex;
                }
                if ((i + 1) < authMsg.QiMsgs.Count())
                {
                    prevqimsgdif.TimeDifference = (long)((authMsg.QiMsgs[i + 1].dStartTime - authMsg.QiMsgs[i].dStopTime) * 1e8);
                    prevqimsgdif.index = authMsg.QiMsgs[i + 1].GlobalPktIndex;
                }
                packet.qIPkts.Add(new QIPktData(authMsg.QiMsgs[i].GlobalPktIndex, authMsg.QiMsgs[i].dStartTick,
                    authMsg.QiMsgs[i].dStopTick, authMsg.QiMsgs[i].IsTesterMsg, authMsg.QiMsgs[i].msgType.ToString(), "", "", headerElement2,
                    false, currqimsgdif, prevqimsgdif));
            }
            return packet;
        }
        /// <summary>
        /// Builds a byte-grouped tree from decoded elements using the same bit-index rule as the QI
        /// display, recursing into child elements under their own node. A byte node is labelled
        /// with the numeric byte index when non-zero, and otherwise with the byteIndex text. A
        /// negative parameter means the element's raw payload bytes are shown instead.
        /// </summary>
        public void UpdateHeaderPayload(List<QIMsgElement> msgElements, HeaderElement mainParent)
        {
            HeaderElement header = new HeaderElement();
            for (int i = 0; i < msgElements.Count; i++)
            {
                HeaderElement header12 = new HeaderElement();
                string sType = "7";
                if (msgElements[i].bitOrderIndex != "")
                    sType = msgElements[i].bitOrderIndex.Substring(1, 1);
                if (sType == "7")
                {
                    header = new HeaderElement();
                    if ((uint)msgElements[i].ByteIndex != 0)
                        header.sFieldType = msgElements[i].ByteIndex.ToString();
                    else
                        header.sFieldType = msgElements[i].byteIndex;

                }
                header12.sBitIndex = msgElements[i].bitOrderIndex;
                header12.sDecodedValue = msgElements[i].msgDecoded.ToString();
                header12.sDescription = msgElements[i].ElementDes;
                if (msgElements[i].ParamValue < 0)
                {
                    string stemp = BitConverter.ToString(msgElements[i].PayloadBytes.ToArray(), 0, msgElements[i].PayloadBytes.Count);
                    header12.sRawData = stemp;
                }
                else
                    header12.sRawData = "0x" + msgElements[i].ParamValue.ToString("X").ToUpper().PadLeft(2, '0');
                if (msgElements[i].ChildElement.Count > 0)
                {
                    UpdateHeaderPayload(msgElements[i].ChildElement, header12);
                }
                header.Childelement.Add(header12);
                if (msgElements[i].bitOrderIndex != "")
                    sType = msgElements[i].bitOrderIndex.Substring(3, 1);
                if (sType == "0")
                    mainParent.Childelement.Add(header);
            }
        }
        /// <summary>
        /// Maps an FSK header byte to a MsgType; each (B | 0xFF00) == 0xFFnn test is true exactly
        /// when B equals nn. Listed headers map by cast, with the PPDE and QiTechDevop modes
        /// renaming some. Bytes 0x01, 0x02, 0x03 and 0x1E outside those cases give FSK_Error, and
        /// any other byte becomes 0xFF00 | B, so 0x41 gives 0xFF41.
        /// </summary>
        public MsgType FSK_msg_decoder(byte B)
        {
            MsgType mSensortype = MsgType.NONE;
            if (B == 0x25 || B == 0x16 || B == 0x17 || B == 0x26 || B == 0x27 || B == 0x36 || B == 0x37 || B == 0x46 || B == 0x47 || B == 0x56 || B == 0x57 || B == 0x66 || B == 0x67 || B == 0x76 || B == 0x77
                || B == 0x33A6 || B == 0x33A7 || B == 0x33E6 || B == 0x33E7 || B == 0x33FC || B == 0x33FD || B == 0x18 || B == 0x19
                || B == 0x28 || B == 0x29 || B == 0x38 || B == 0x48 || B == 0x58 || B == 0x68 || B == 0x78 || B == 0x84 || B == 0xA4 || B == 0xC4 || B == 0xE2
                || ((B | 0xFF00) == 0xFF02 && (QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE || QIHelper.QIAppmode == QIAppMode.HMI_PPDE))
                || ((B | 0xFF00) == 0xFF01 && (QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE || QIHelper.QIAppmode == QIAppMode.HMI_PPDE))
                || ((B | 0xFF00) == 0xFF0A && QIHelper.QIAppmode == QIAppMode.HMI_PPDE)
                || ((B | 0xFF00) == 0xFF05 && QIHelper.QIAppmode == QIAppMode.HMI_PPDE)
                || B == 0xFF32)
            {
                // 0x02 is PP_TX in both PPDE modes. 0x01 is Tx_Type in QiApp_Quavilor_PPDE and
                // PP_ID in HMI_PPDE, where 0x0A and 0x05 are PP_SET and Charge_stop.
                if ((B | 0xFF00) == 0xFF02)
                    mSensortype = MsgType.PP_TX;
                else if (QIHelper.QIAppmode == QIAppMode.QiApp_Quavilor_PPDE)
                {
                    if ((B | 0xFF00) == 0xFF01)
                        mSensortype = MsgType.Tx_Type;
                    else
                        mSensortype = (MsgType)B;
                }
                else if (QIHelper.QIAppmode == QIAppMode.HMI_PPDE)
                {
                    if ((B | 0xFF00) == 0xFF0A)
                        mSensortype = MsgType.PP_SET;
                    else if ((B | 0xFF00) == 0xFF01)
                        mSensortype = MsgType.PP_ID;
                    else if ((B | 0xFF00) == 0xFF05)
                        mSensortype = MsgType.Charge_stop;
                    else
                        mSensortype = (MsgType)B;
                }
                else if (QIHelper.QIAppmode == QIAppMode.QiTechDevop)
                {
                    mSensortype = QIHelper.updateTechDevopsMsgTypes(B);
                }
                else
                    mSensortype = (MsgType)B;
            }

            else if ((B | 0xFF00) == 0xFF03 || (B | 0xFF00) == 0xFF02 || (B | 0xFF00) == 0xFF01 || (B | 0xFF00) == 0xFF1E)
                mSensortype = MsgType.FSK_Error;
            else//Unknown packets
                mSensortype = (MsgType)(0xFF00 | B);
            return mSensortype;
        }

        /// <summary>
        /// Rebuilds the master list from saved QI and assertion lists, dropping nulls and ordering
        /// by global packet index. List.Sort is not stable, so entries sharing an index may change
        /// order. The phase blocks and authentication exchanges are not rebuilt.
        /// </summary>
        public void UpdateDecodeEngine(List<QIMsg> qIMsgs, List<AssersionMsg> assersions)
        {
            try
            {
                iMsgList = new List<iMsg>();
                iMsgList.AddRange(qIMsgs);
                iMsgList.AddRange(assersions);
                iMsgList.RemoveAll(x => x == null);

                iMsgList.Sort((a, b) => a.GlobalPktIndex.CompareTo(b.GlobalPktIndex));
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "UpdateDecodeEngine " + e?.ToString());
            }
        }

        /// <summary>
        /// Writes the QI and assertion lists as JSON into
        /// AppDataFolder\Report\UnitTestFiles\&lt;TestName&gt;\, creating the folders as needed and
        /// overwriting both files on each call.
        /// </summary>
        public void JSONfileforPackets(string TestName)
        {
            string filepathtosave = FWAppObj.FWHost.AppDataFolder + "Report\\UnitTestFiles\\";
            if (!Directory.Exists(filepathtosave))
                Directory.CreateDirectory(filepathtosave);
            string filepath = filepathtosave + TestName + "\\";
            if (!Directory.Exists(filepath))
                Directory.CreateDirectory(filepath);
            //Store Qi Json file
            string filname = "_QImsgs.json";
            using (StreamWriter file = new StreamWriter(filepath + filname, false))
            {
                string json = JsonConvert.SerializeObject(QImsgList);
                file.WriteLine(json);
            }
            // StoreAssertion as json
            filname = "_Assertionmsgs.json";
            using (StreamWriter file = new StreamWriter(filepath + filname, false))
            {
                string json = JsonConvert.SerializeObject(FWAssersionList);
                file.WriteLine(json);
            }
        }
    }
}
