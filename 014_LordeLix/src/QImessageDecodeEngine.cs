using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using AppFrameWork;
using System.Windows.Forms;
using LordeLix.MPP;
using ElteNor;
using Newtonsoft.Json;
namespace LordeLix
{
    public class QImessageDecodeEngine : iMessageDecode
    {
        #region Decode ModuleI/F Implementation

        #region Private Data members

        private bool m_IsOffline = false;
        public bool IsOffline
        {
            get { return m_IsOffline; }
            set { m_IsOffline = value; }
        }
        public static double TimeStampMultiplier = 0.00000001; // multiply with Tick to get Time in sec 
        static int m_iMsgCnt = 0; // Global counter over all Captured packets++
        private double Timeperbit = 0.0005;
        static int iQImsgind = 0;
        static int iFWmsgind = 0;
        static int AuthmsgInd = 0;
        static int isubtestCasemsgind_Qimsg = 0;
        static int isubtestCasemsgind_Assertion = 0;
        static double SS_Volt = 0.00;
        static string strPhaseFileLoc = AppFrameWork.FWAppObj.FWHost.AppDataFolder + @"LogFiles\PacketPhaseData.log";
        static readonly object m_writephaselock = new object();
        private AuthMsg authMsgobj = null;
        private QIPacketDataDecoder qIPacketDecode = null;
        private QIPacketDataDecoder_V13 qIPacketDecode_V13 = null;
        private MPPPacketDataDecoder mppPacketDecode = null;
        private MPPPacketDataDecoderV2 mppPacketDecodeV2 = null;
        private ElteNor.MPP.NonMPPPacketDataDecoder nonMppPacketDecode = null;
        private QIPacketDataDecoder_Quavilor_PPDE qIPacketDecode_PPDE = null;
        private static List<byte> PTxBytes = new List<byte>()
        { 0x00,
            0x16,0x17,0x1e,0x1f,0x25,0x26,0x27,0x2e,0x2f,0x30,0x31,0x32,
            0x36,0x37,0x3f,0x46,0x47,0x4F,0x56,0x57,0x5F,0x66,0x67,0x6F,0x76,0x77,0x7f,
            0x8f
        };
        private static List<byte> PTxPropBytes = new List<byte>()
        {
            0x1e,0x1f,0x2e,0x2f,0x3f,0x4f,0x5f,0x6f,0x7f,0x8f
        };
        #endregion



        /// <summary>
        /// Constructor
        /// </summary>
        public QImessageDecodeEngine()
        {
            #region sniffer_packet_decode
            qIPacketDecode = new QIPacketDataDecoder();
            qIPacketDecode_V13 = new QIPacketDataDecoder_V13();
            mppPacketDecode = new MPPPacketDataDecoder();
            mppPacketDecodeV2 = new MPPPacketDataDecoderV2();
            nonMppPacketDecode = new ElteNor.MPP.NonMPPPacketDataDecoder();
            authMsgobj = new AuthMsg();
            FWAppObj.FWHost.PacketDataManager.ResetMessages();
            qIPacketDecode_PPDE = new QIPacketDataDecoder_Quavilor_PPDE();
            FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Clear();
            AuthmsgInd = 0;
            #endregion
        }
        /// <summary>
        /// This method decode the packets bytes accord
        /// </summary>
        /// <param name="pdMsgStSpCwInd"></param>
        public void DecodeCClineInfo(CClinerawdata<QiMessageStSpCwInd> pdMsgStSpCwInd)
        {
            try
            {
                if (pdMsgStSpCwInd.Count <= 0) return; // required for main counter 
                if (pdMsgStSpCwInd[pdMsgStSpCwInd.Count - 1].Rawdatalst.Count <= 0) return;

                int iMaxRdSize = 0; // Max # of raw data bytes to be read for this record
                int i = 0, iRead = 0;

                for (i = 0; i < pdMsgStSpCwInd.Count; i++)
                {
                    if (pdMsgStSpCwInd[i].Rawdatalst.Count <= 0)
                        continue;

                    if ((i==0)&&(FWAppObj.FWHost.AppMode==AppModule.RDL))
                    {
                        if (Directory.Exists(FWAppObj.FWHost.AppDataFolder + "SampleFiles\\" + "Streamer17"))
                        {
                            string[] files = Directory.GetFiles(FWAppObj.FWHost.AppDataFolder + "SampleFiles\\" + "Streamer17");
                            foreach (string file in files)
                            {
                                File.Delete(file);
                            }
                        }
                    }
                    FWAppObj.FWHost.RTDataManager.iCoilRemoveDetect++;
                    iMaxRdSize = 0;
                    iRead = 0;
                    iMaxRdSize = pdMsgStSpCwInd[i].Rawdatalst.Count; // Max # of raw data bytes to be read for this record

                    if (FWAppObj.FWHost.PacketDataManager.m_LogBMCDecoded == true)
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DFUI, $"Pkt decoded: Count={iMaxRdSize - iRead}: rawdata -- >" + BitConverter.ToString(pdMsgStSpCwInd[i].Rawdatalst.ToArray(), 0, pdMsgStSpCwInd[i].Rawdatalst.Count).Replace("-", " 0x"));
                    List<byte> rdBytes = new List<byte>() { };
                    rdBytes.AddRange(pdMsgStSpCwInd[i].Rawdatalst);

                    List<byte> Selector = rdBytes.GetRange(0, 4);
                    Selector.Reverse();//changing into littel endian

                    ulong ulTicks = 0;

                    if (rdBytes.Count >= 12)
                        ulTicks = GetTimestampCClineStreamerData(rdBytes.GetRange(4, 8));
                    else
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"#####################   Invalid Message bytes detected  #########################");

                    double dTime = 0;
                    double PacketTimeStamp = 0;
                    if (FWAppObj.FWHost.RTDataManager != null)
                        dTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)ulTicks);
                    else
                        dTime = ulTicks * QImessageDecodeEngine.TimeStampMultiplier;
                    if (Selector[0] == 0 && Selector[1] == 0 && Selector[2] == 0 && Selector[3] == 0)
                    {
                        if (FWAppObj.FWHost.PacketDataManager.IgnoreAttachandDetach)
                            continue;

                        QIMsg msg = new QIMsg();
                        if (rdBytes.Count >= 12)
                        {
                            QIHelper.rp2Count = 0;
                            msg.msgType = MsgType.attach;
                            msg.msgCategory = MsgCategory.Qi_PtxMessageC3;
                            msg.IsTesterMsg = true;
                            msg.dStartTime = dTime;
                            msg.dStartTick = (long)ulTicks;
                            msg.dStopTime = dTime;
                            msg.dStopTick = (long)ulTicks;
                            msg.iMsgInd = iQImsgind++;
                            if (rdBytes.Count >= 13)
                            {
                                msg.MsgDesc = ((CoilType)rdBytes[12]).ToString();
                                FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate = (CoilType)rdBytes[12];
                                QIHelper.SelectedcoilTypeinFW = (CoilType)rdBytes[12];
                            }
                            msg.iSubtestmsgind = isubtestCasemsgind_Qimsg++;
                            //Update the Device phase
                            if (!QIHelper.DisCalibphaseinExermodeboolena)
                                QIHelper.IsCalibrationPhaseCompleted = false;
                            QIHelper.IsRenegotiationPhaseCompleted = true;
                            QIHelper.PPDE_Switch_VoltRange_to10V = false;
                            QIHelper.PPDE_Switch_VoltRange_to20V = false;
                            if (!QIHelper.IsCloakPhaseEntered)
                                QIHelper.isMPPNegPhaseCompleted = false;
                            QIHelper.isMPPRestrictedmode = false;
                            UpdatePhase(msg);
                            updatePhasestoList(msg);
                            if (!QIHelper.EnableMaskingpackets)
                            {
                                if (msg.msgType != MsgType.Unknown)
                                {
                                    //Add Message to QIManager
                                    FWAppObj.FWHost.PacketDataManager.AddMessage(msg);
                                    SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                }
                                else
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Unknown msg in attach sequence " + msg.msgType.ToString() + "Rawdata: " + BitConverter.ToString(rdBytes.ToArray()));

                            }
                            else
                            {
                                FWAppObj.FWHost.PacketDataManager.AddMessage(msg);
                                SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                            }


                        }
                        else
                            FWAppObj.FWHost.ShowMessage("Unknown message updated.", null);

                    }

                    else if (Selector[0] == 0 && Selector[1] == 0 && Selector[2] == 0 && Selector[3] == 1)
                    {

                        if (FWAppObj.FWHost.PacketDataManager.IgnoreAttachandDetach)
                            continue;

                        QIMsg msg = new QIMsg();
                        if (rdBytes.Count >= 12)
                        {
                            msg.msgType = MsgType.detach;
                            msg.msgCategory = MsgCategory.TPT_Removed;
                            msg.IsTesterMsg = true;
                            msg.dStartTime = dTime;
                            msg.dStartTick = (long)ulTicks;
                            msg.dStopTime = dTime;
                            msg.dStopTick = (long)ulTicks;
                            msg.iMsgInd = iQImsgind++;
                            msg.iSubtestmsgind = isubtestCasemsgind_Qimsg++;
                            if (!QIHelper.DisCalibphaseinExermodeboolena)
                                QIHelper.IsCalibrationPhaseCompleted = false;
                            QIHelper.IsRenegotiationPhaseCompleted = true;
                            QIHelper.ADCData = ADCDataControl.None;
                            if (!QIHelper.IsCloakPhaseEntered)
                                QIHelper.isMPPNegPhaseCompleted = false;
                            QIHelper.isMPPRestrictedmode = false;
                            UpdatePhase(msg);
                            updatePhasestoList(msg);
                            if (authMsgobj.AuthMsgType != AuthenticationMsgType.start)
                                UpdateAuthenticationMessages(null, true);
                            if (!QIHelper.EnableMaskingpackets)
                            {
                                if (msg.msgType != MsgType.Unknown)
                                {
                                    //Add Message to QIManager
                                    FWAppObj.FWHost.PacketDataManager.AddMessage(msg);
                                    SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                                }
                                else
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Unknown msg in Detach sequence " + msg.msgType.ToString() + "Rawdata: " + BitConverter.ToString(rdBytes.ToArray()));
                            }
                            else
                            {
                                FWAppObj.FWHost.PacketDataManager.AddMessage(msg);
                                SnifferDataRead(msg, pdMsgStSpCwInd[i].iMsgInd);
                            }


                        }

                    }

                    // ASK messages
                    else if (Selector[0] == 0 && Selector[1] == 1 && Selector[2] == 0 && Selector[3] == 0)
                    {
                        QIMsg m = new QIMsg();
                        QIMsg LastPacket = new QIMsg();
                        if (rdBytes.Count >= 12 + 8)
                        {
                            ulong ulTicksstop = 0;

                            if (rdBytes.Count >= 12)
                                ulTicksstop = GetTimestampCClineStreamerData(rdBytes.GetRange((rdBytes.Count - 8), 8));
                            if (FWAppObj.FWHost.RTDataManager != null)
                                PacketTimeStamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)ulTicksstop);
                            else
                                PacketTimeStamp = ulTicksstop * QImessageDecodeEngine.TimeStampMultiplier;
                            m.dStopTick = (long)ulTicksstop;
                            m.dStopTime = PacketTimeStamp;
                            List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - (12 + 8));
                            List<byte> checkbyteselector = wrdBytes.GetRange((wrdBytes.Count - 4), 4);
                            if ((checkbyteselector[3] != 0x01))
                            {
                                wrdBytes.RemoveRange(wrdBytes.Count - 4, 4);
                                wrdBytes.RemoveRange((wrdBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros), pdMsgStSpCwInd[i].iPaddedZeros);
                                m.msgType = (MsgType)wrdBytes[0];
                                if (QIHelper.QIAppmode == QIAppMode.TechDevops)
                                {
                                    m.msgType = QIHelper.updateTechDevopsMsgTypes(wrdBytes[0]);
                                }
                                if ((wrdBytes[0] == 0x00) || (wrdBytes[0] == 0x30))
                                    m.msgType = MsgType.Unknown;
                                m.PktByteList.AddRange(wrdBytes);
                                m.msgCategory = MsgCategory.Qi_PrxMessageC1;
                                m.IsTesterMsg = true;
                                m.dStartTime = dTime;
                                m.dStartTick = (long)ulTicks;
                                m.PreambleCount = checkbyteselector[2];
                                m.dStartheaderTime = m.dStartTime + 11 * Timeperbit;
                                m.iMsgInd = iQImsgind++;
                                m.iSubtestmsgind = isubtestCasemsgind_Qimsg++;
                                m.Checksum = wrdBytes[wrdBytes.Count - 1];

                                if ((QIHelper.QIAppmode == QIAppMode.V_1_3 || QIHelper.QIAppmode == QIAppMode.BPP_V1_3 || QIHelper.QIAppmode == QIAppMode.EPP_V1_3 || QIHelper.QIAppmode == QIAppMode.EPP5_V1_3 ||
                                    QIHelper.QIAppmode == QIAppMode.BPP_and_EPP_V1_3 || QIHelper.QIAppmode == QIAppMode.EPP_and_EPP5_V1_3 || QIHelper.QIAppmode == QIAppMode.BPP_EPP_EPP5_V1_3 || QIHelper.QIAppmode == QIAppMode.V_1_3_3 ||
                                    QIHelper.QIAppmode == QIAppMode.BPP_V1_3_3 || QIHelper.QIAppmode == QIAppMode.EPP_V1_3_3 || QIHelper.QIAppmode == QIAppMode.EPP5_V1_3_3 || QIHelper.QIAppmode == QIAppMode.BPP_and_EPP_V1_3_3 ||
                                    QIHelper.QIAppmode == QIAppMode.EPP_and_EPP5_V1_3_3 || QIHelper.QIAppmode == QIAppMode.BPP_EPP_EPP5_V1_3_3 || QIHelper.QIAppmode == QIAppMode.PP || QIHelper.QIAppmode == QIAppMode.TechDevops))
                                {

                                    if (wrdBytes[0] == 0x31)
                                        m.msgType = (MsgType)64561; // EPP ACK
                                    qIPacketDecode_V13.QIMessageDecoder_V13(m); // 30-08-2017 
                                    UpdateAuthenticationMessages(m);
                                }
                                else if (QIHelper.QIAppmode == QIAppMode.MPP)
                                {
                                    bool ismppPkt = false;
                                    if (QIHelper.update_MPPDecoderto_V2)
                                        ismppPkt = UpdateMPP_MsgTypeV2(m, wrdBytes[0], wrdBytes[1]);
                                    else
                                        ismppPkt = UpdateMPP_MsgType(m, wrdBytes[0], wrdBytes[1]);
                                    if (ismppPkt)
                                    {
                                        if (QIHelper.update_MPPDecoderto_V2)
                                            mppPacketDecodeV2.MPP_MessageDecoder(m);
                                        else
                                            mppPacketDecode.MPP_MessageDecoder(m);
                                    }
                                    else
                                        nonMppPacketDecode.MPP_MessageDecoder(m);

                                }
                                else
                                {
                                    if ((m.msgType == MsgType._8_bit_Received_Power) && (QIHelper.QI_Spec_Version == QISpecVersion.QI_V12))
                                        m.msgType = MsgType.Rectified_Power;
                                    qIPacketDecode.QIMessageDecoder(m);
                                }
                                if (FWAppObj.FWHost.PacketDataManager.QImsgList?.Count > 0)
                                {
                                    LastPacket = FWAppObj.FWHost.PacketDataManager.QImsgList.Last();
                                    if (LastPacket?.msgType == MsgType.Renegotiate)
                                    {
                                        if (m.msgType == MsgType.Control_Error)
                                            QIHelper.IsRenegotiationPhaseCompleted = true;
                                    }
                                    else if ((LastPacket?.phaseType == Phase_Type.Renegotiation_phase) && ((m.msgType == MsgType.Control_Error) || (m.msgType == MsgType._24_bit_Received_Power) || (m.msgType == MsgType._16_bit_Received_Power)))
                                        QIHelper.IsRenegotiationPhaseCompleted = true;
                                }
                                if ((m.msgType == MsgType.Proprietary_0x18) || (m.msgType == MsgType.Proprietary_0x19) || (m.msgType == MsgType.Proprietary_0x28) || (m.msgType == MsgType.Proprietary_0x29) || (m.msgType == MsgType.Proprietary_0x38) || (m.msgType == MsgType.Proprietary_0x48) || (m.msgType == MsgType.Proprietary_0x58) ||
                                    (m.msgType == MsgType.Proprietary_0x68) || (m.msgType == MsgType.Proprietary_0x78) || (m.msgType == MsgType.Proprietary_0x84) || (m.msgType == MsgType.Proprietary_0xA4) || (m.msgType == MsgType.Proprietary_0xC4) || (m.msgType == MsgType.Proprietary_0xE2))
                                {

                                    if (m.msgType == MsgType.Proprietary_0x28)
                                    {
                                        if (QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR)
                                            if (m.PktByteList.Count == 4)
                                            {
                                                if ((m.PktByteList[0] == 0x28) && (m.PktByteList[1] == 0x06) && (m.PktByteList[2] == 0x2c))
                                                    QIHelper.PPDE_Switch_VoltRange_to10V = true;
                                                else if ((m.PktByteList[0] == 0x28) && (m.PktByteList[1] == 0x06) && (m.PktByteList[2] == 0x69))
                                                    QIHelper.PPDE_Switch_VoltRange_to20V = true;
                                            }
                                    }
                                    //Update phase FSK
                                    if (FWAppObj.FWHost.PacketDataManager.MsgList.Count > 3)
                                    {
                                        iMsg LastPingmsg = null;
                                        for (int j = FWAppObj.FWHost.PacketDataManager.MsgList.Count - 1; j > 0; j--)
                                            if (FWAppObj.FWHost.PacketDataManager.MsgList[j].msgCategory == MsgCategory.Qi_PrxMessageC1)
                                            {
                                                LastPingmsg = FWAppObj.FWHost.PacketDataManager.MsgList[j];
                                                break;
                                            }
                                        if (LastPingmsg != null)
                                        {
                                            if (((QIMsg)LastPingmsg).phaseType == Phase_Type.Ping_Phase)
                                                m.phaseType = Phase_Type.Identification_And_Configuration_Phase;
                                            else
                                                m.phaseType = ((QIMsg)LastPingmsg).phaseType;
                                        }
                                        else m.phaseType = Phase_Type.Identification_And_Configuration_Phase;
                                    }
                                    else
                                        m.phaseType = Phase_Type.Identification_And_Configuration_Phase;
                                }
                                else if (QIHelper.allReservedMessageList.Contains(m.msgType))
                                {
                                    //Update phase FSK
                                    if (FWAppObj.FWHost.PacketDataManager.MsgList.Count > 3)
                                    {
                                        iMsg LastPingmsg = null;
                                        for (int j = FWAppObj.FWHost.PacketDataManager.MsgList.Count - 1; j > 0; j--)
                                            if (FWAppObj.FWHost.PacketDataManager.MsgList[j].msgCategory == MsgCategory.Qi_PrxMessageC1)
                                            {
                                                LastPingmsg = FWAppObj.FWHost.PacketDataManager.MsgList[j];
                                                break;
                                            }
                                        if (LastPingmsg != null)
                                        {
                                            if (((QIMsg)LastPingmsg).phaseType == Phase_Type.Ping_Phase)
                                                m.phaseType = Phase_Type.Identification_And_Configuration_Phase;
                                            else
                                                m.phaseType = ((QIMsg)LastPingmsg).phaseType;
                                        }
                                        else m.phaseType = Phase_Type.Negotiation_phase;
                                    }
                                    else
                                        m.phaseType = Phase_Type.Negotiation_phase;
                                }
                                else
                                {
                                    if (QIHelper.QIAppmode == QIAppMode.MPP)
                                    {
                                        Update_MPP_Phase(m);
                                        if (m.msgType == MsgType.Specific_Request && m.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Request).ParamValue == 0)
                                        {
                                            if (QIHelper.isMPPNegPhaseCompleted)
                                                m.phaseType = Phase_Type.Negotiation_phase;
                                        }
                                    }
                                    else
                                        UpdatePhase(m);
                                }
                                if (!QIHelper.EnableMaskingpackets)
                                {
                                    if (m.msgType != MsgType.Unknown)
                                    {
                                        updatePhasestoList(m);
                                        FWAppObj.FWHost.PacketDataManager.AddMessage(m);
                                    }
                                    else
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Unknown ASK message sequence " + m.msgType.ToString() + "Rawdata: " + BitConverter.ToString(rdBytes.ToArray()));
                                }
                                else
                                {
                                    updatePhasestoList(m);
                                    FWAppObj.FWHost.PacketDataManager.AddMessage(m);
                                }
                                SnifferDataRead(m, pdMsgStSpCwInd[i].iMsgInd);
                                UpdatePowerChart(m);
                            }
                            else
                            {
                                m.PktByteList.AddRange(wrdBytes);
                                m.GlobalPktIndex = m_iMsgCnt;

                                FWAppObj.FWHost.PacketDataManager.AddErrorMessage(m);
                            }
                        }
                        else{
                            FWAppObj.FWHost.ShowMessage("Unknown message updated.", null);
                        }
                    }
                    // FSK & FSK errors
                    else if (Selector[0] == 0 && Selector[1] == 3 && Selector[2] == 0 && Selector[3] == 0)
                    {
                        QIMsg m = new QIMsg();
                        if (rdBytes.Count >= 12 + 8)
                        {
                            ulong ulTicksstop = 0;

                            if (rdBytes.Count >= 12)
                                ulTicksstop = GetTimestampCClineStreamerData(rdBytes.GetRange((rdBytes.Count - 8), 8));
                            if (FWAppObj.FWHost.RTDataManager != null)
                                PacketTimeStamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks((long)ulTicksstop);
                            else
                                PacketTimeStamp = ulTicksstop * QImessageDecodeEngine.TimeStampMultiplier;
                            m.dStopTick = (long)ulTicksstop;
                            m.dStopTime = PacketTimeStamp;


                            List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - (12 + 8));
                            List<byte> ErrorSelectorLst = wrdBytes.GetRange((wrdBytes.Count - 4), 4);

                            wrdBytes.RemoveRange(wrdBytes.Count - 4, 4);
                            wrdBytes.RemoveRange((wrdBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros), pdMsgStSpCwInd[i].iPaddedZeros);

                            m.PktByteList.AddRange(wrdBytes);
                            if (wrdBytes?.Count > 0)
                            {
                                if ((QIHelper.QIAppmode == QIAppMode.MPP) && (wrdBytes.Count > 1))
                                {
                                    bool ismppPkt = false;
                                    if (QIHelper.update_MPPDecoderto_V2)
                                        ismppPkt = UpdateMpp_PTxPktHeader_V2(m, wrdBytes[0], wrdBytes[1]);
                                    else
                                        ismppPkt = UpdateMpp_PTxPktHeader(m, wrdBytes[0], wrdBytes[1]);
                                    if (ismppPkt)
                                    {
                                        if (QIHelper.update_MPPDecoderto_V2)
                                            mppPacketDecodeV2.MPP_MessageDecoder(m, IsPTxPkt: true);
                                        else
                                            mppPacketDecode.MPP_MessageDecoder(m, IsPTxPkt: true);
                                    }
                                    else
                                        m.msgType = FSK_msg_decoder(wrdBytes[0]); // 23-04-2016
                                }
                                else
                                    m.msgType = FSK_msg_decoder(wrdBytes[0]); // 23-04-2016
                            }
                            ErrorSelectorLst.Reverse();
                            if (ErrorSelectorLst[2] == 1)
                            {
                                m.msgType = MsgType.ACK;
                                m.PktByteList.Clear();
                                m.PktByteList.Add(0xff);
                            }
                            else if (ErrorSelectorLst[2] == 2)
                            {
                                m.msgType = MsgType.NAK;
                                m.PktByteList.Clear();
                                m.PktByteList.Add(0x00);
                            }
                            else if (ErrorSelectorLst[2] == 4)
                            {
                                m.msgType = MsgType.ND;
                                m.PktByteList.Clear();
                                m.PktByteList.Add(0xaa);
                            }
                            else if (ErrorSelectorLst[2] == 8)
                            {
                                m.msgType = MsgType.ATN;
                                m.PktByteList.Clear();
                                m.PktByteList.Add(0xcc);
                            }
                            else if (ErrorSelectorLst[2] == 16)
                            {
                                m.msgType = MsgType.MPP_ACK;
                                m.PktByteList.Clear();
                                m.PktByteList.Add(0x88);
                            }
                            else if (ErrorSelectorLst[2] == 32)
                            {
                                m.msgType = MsgType.APP;
                                m.PktByteList.Clear();
                                m.PktByteList.Add(0xf0);
                            }


                            if (m.PktByteList?.Count <= 0)
                                m.PktByteList.AddRange(wrdBytes);


                            if (ErrorSelectorLst[3] != 0)
                            {
                                if (ErrorSelectorLst[3] == 1)
                                {
                                    m.msgType = MsgType.FSK_BMC_ERROR;
                                    m.MsgDesc = "[BMC Error]";
                                }
                                else if (ErrorSelectorLst[3] == 2)
                                {
                                    m.msgType = MsgType.FSK_SOP_ERROR;
                                    m.MsgDesc = "[SOP Error]";
                                }
                                else if (ErrorSelectorLst[3] == 4)
                                {
                                    m.msgType = MsgType.FSK_PARITY_ERROR;
                                    m.MsgDesc = "[Parity Error]";
                                }
                                else if (ErrorSelectorLst[3] == 8)
                                {
                                    m.msgType = MsgType.FSK_EOP_ERROR;
                                    m.MsgDesc = "[EOP Error]";
                                }
                                else if (ErrorSelectorLst[3] == 16)
                                {
                                    m.msgType = MsgType.FSK_CHECKSUM_ERROR;
                                    m.MsgDesc = "[Checksum Error]";
                                }
                                else if (ErrorSelectorLst[3] == 32)
                                {
                                    m.msgType = MsgType.FSK_BYTEORDER_ERROR;
                                    m.MsgDesc = "[Byte Cnt Error]";
                                }
                                else
                                    m.msgType = MsgType.FSK_Error; //FSK_Unknown_Error;

                                m.PktByteList.Clear();
                                m.PktByteList.AddRange(ErrorSelectorLst);
                            }
                            m.msgCategory = MsgCategory.Qi_PrxMessageC2;
                            m.IsTesterMsg = false;
                            m.dStartTime = dTime;
                            m.dStartTick = (long)ulTicks;
                            if (QIHelper.QIAppmode == QIAppMode.MPP)
                            {
                                double dpreamblestart = 0, dpreambledelta = 0;
                                if (m.msgType == MsgType.Cloak || m.msgType == MsgType.Regulation_Control_Status || m.msgType == MsgType.Charge_Status || m.msgType == MsgType.Get_Request || m.msgType == MsgType.Enabled_Data_Streams ||
                                    m.msgType == MsgType.Inverter_Voltage || m.msgType == MsgType.Simultaneous_Data_Stream_Response || m.msgType == MsgType.Estimated_K || m.msgType == MsgType.Pong || m.msgType == MsgType.Simultaneous_Auxilory_Data_Control ||
                                    m.msgType == MsgType.Report || m.msgType == MsgType.Extended_Power_Transmitter_Identification || m.msgType == MsgType.Extended_Power_Transmitter_Extended_Capabilities || m.msgType == MsgType.Power_Loss_Accounting_Parameters)
                                {
                                    dpreamblestart = 128 * (1 / QIHelper.Curr_operatingFreq);// tiime for 128 cycles
                                    dpreambledelta = Math.Round(dpreamblestart * 4, 2);
                                    m.dStartheaderTime = m.dStartTime + (dpreambledelta / 1000);
                                }
                            }
                            m.iMsgInd = iQImsgind++;
                            m.iSubtestmsgind = isubtestCasemsgind_Qimsg++;
                            if ((QIHelper.QIAppmode == QIAppMode.V_1_3 || QIHelper.QIAppmode == QIAppMode.BPP_V1_3 || QIHelper.QIAppmode == QIAppMode.EPP_V1_3 || QIHelper.QIAppmode == QIAppMode.EPP5_V1_3 ||
                               QIHelper.QIAppmode == QIAppMode.BPP_and_EPP_V1_3 || QIHelper.QIAppmode == QIAppMode.EPP_and_EPP5_V1_3 || QIHelper.QIAppmode == QIAppMode.BPP_EPP_EPP5_V1_3 || QIHelper.QIAppmode == QIAppMode.V_1_3_3 ||
                               QIHelper.QIAppmode == QIAppMode.BPP_V1_3_3 || QIHelper.QIAppmode == QIAppMode.EPP_V1_3_3 || QIHelper.QIAppmode == QIAppMode.EPP5_V1_3_3 || QIHelper.QIAppmode == QIAppMode.BPP_and_EPP_V1_3_3 ||
                               QIHelper.QIAppmode == QIAppMode.EPP_and_EPP5_V1_3_3 || QIHelper.QIAppmode == QIAppMode.BPP_EPP_EPP5_V1_3_3 || QIHelper.QIAppmode == QIAppMode.TechDevops))
                            {
                                qIPacketDecode_V13.QIMessageDecoder_V13(m); // 30-08-2017 
                                UpdateAuthenticationMessages(m);
                            }
                            else if (
                                (QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR
                                || QIHelper.QIAppmode == QIAppMode.PP)
                                && ((m.msgType == MsgType.PP_TX) || (m.msgType == MsgType.Tx_Type) || (m.msgType == MsgType.PP_ID) || (m.msgType == MsgType.PP_SET) || (m.msgType == MsgType.Charge_stop)))
                            {
                                qIPacketDecode_PPDE.QIMessageDecoder(m);
                                m.Checksum = wrdBytes[wrdBytes.Count - 1];
                            }
                            else
                            {
                                if (QIHelper.QIAppmode == QIAppMode.PP)
                                {
                                    qIPacketDecode_V13.QIMessageDecoder_V13(m);
                                    UpdateAuthenticationMessages(m);
                                }
                                else
                                    qIPacketDecode.QIMessageDecoder(m);
                            }
                            QIMsg LastPacket = null;
                            if (FWAppObj.FWHost.PacketDataManager.QImsgList?.Count > 0)
                            {
                                LastPacket = FWAppObj.FWHost.PacketDataManager.QImsgList.Last();
                                m.phaseType = LastPacket.phaseType;
                                if ((LastPacket.msgType == MsgType._24_bit_Received_Power) || (LastPacket.msgType == MsgType._16_bit_Received_Power))
                                {
                                    if ((LastPacket.PktByteList[1] & 0x7) == 2)  // 08-05-2017  // Implemented to work in v1.3 mode to enable renegotiation phase
                                    {
                                        if (m.msgType == MsgType.ACK)
                                        {
                                            if (QIHelper.QIAppmode == QIAppMode.BPP_V1_2_4 || QIHelper.QIAppmode == QIAppMode.EPP_V1_2_4 || QIHelper.QIAppmode == QIAppMode.BPP_and_EPP_V1_2_4 || QIHelper.QIAppmode == QIAppMode.V_1_2_4 ||
                                                QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR)
                                            {
                                                QIHelper.IsCalibrationPhaseCompleted = true;
                                            }
                                            else
                                            {
                                                QIHelper.rp2Count++;
                                                if (QIHelper.rp2Count == 2)
                                                    QIHelper.IsCalibrationPhaseCompleted = true;
                                            }
                                        }
                                    }
                                }
                                else if ((LastPacket.msgType == MsgType.Specific_Request) && (LastPacket.PktByteList[1] == 0))
                                {
                                    QIHelper.IsRenegotiationPhaseCompleted = true;
                                }
                                else if (LastPacket.msgType == MsgType.Auxiliary_Data_Control)
                                {
                                    if (m.msgType != MsgType.ACK)
                                        QIHelper.ADCData = ADCDataControl.None;
                                }
                            }

                            if (QIHelper.QIAppmode == QIAppMode.MPP)
                            {
                                Update_MPP_Phase(m);
                                if ((LastPacket != null) && (LastPacket.msgType == MsgType.Specific_Request) && (LastPacket.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Request).ParamValue == 0))
                                {
                                    if ((m.msgType == MsgType.ACK) || (m.msgType == MsgType.NAK))
                                        m.phaseType = Phase_Type.Negotiation_phase;
                                }
                            }
                            updatePhasestoList(m);

                            FWAppObj.FWHost.PacketDataManager.AddMessage(m);
                            SnifferDataRead(m, pdMsgStSpCwInd[i].iMsgInd);
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Unknown message updated.", null);
                        }
                    }
                    //12-FWDEBUG
                    else if (Selector[0] == 1 && Selector[1] == 0 && Selector[2] == 0 && Selector[3] == 0)
                    {
                        AssersionMsg amsg = new AssersionMsg();
                        amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016
                        if (rdBytes.Count >= 12)
                        {
                            List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - 12);
                            wrdBytes.RemoveRange((wrdBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros), pdMsgStSpCwInd[i].iPaddedZeros);

                            List<byte> LowByte = wrdBytes.GetRange(0, 4);
                            List<byte> HighByte = wrdBytes.GetRange(4, 4);

                            byte PayloadIndicator = (byte)(HighByte[0] & 0x0f);

                            int iHighbyte = BitConverter.ToInt32(HighByte.ToArray(), 0);
                            int iLowbyte = BitConverter.ToInt32(LowByte.ToArray(), 0);

                            amsg.PktByteList.AddRange(wrdBytes);
                            if (PayloadIndicator == 1)
                            {
                                //HighByte (first byte to be sent)
                                //xb3   x2  x1  x0
                                //b7 ~ b4:  Testing Status
                                //b3 ~ b0:  Payload Type Indicator = 0x1

                                int iPingStatus = (iHighbyte >> 4) & 0x0f;
                                amsg.testStatus = (TestStatus)iPingStatus;
                                amsg.msgType = MsgType.SysStatus;
                                amsg.MsgDesc = ((TestStatus)iPingStatus).ToString();
                                if (iPingStatus == 0x01)
                                {
                                    QIHelper.IsCloakPhaseEntered = false;
                                    FWAppObj.FWHost.isTestStartApiSent = true;
                                }
                                amsg.msgCategory = MsgCategory.FW_Assertion;
                            }
                            else if (PayloadIndicator == 2)
                            {
                                //3:0 Payload type indicator: 00000010b
                                //11:4 Test ID : 8’h0 to 8’hff
                                //16:12 SubTestID[4:0] : 0 to 31
                                //21:17 Test No[4:0] : 0 to 31
                                //29:22 TestAction value : 1 to 11
                                int iTestID = (iHighbyte >> 4) & 0xff;
                                int iSubTestID = (iHighbyte >> 12) & 0x1f;
                                int iTestNo = (iHighbyte >> 17) & 0x1f;
                                int iTestAction = (iHighbyte >> 22) & 0xff;
                                amsg.iTestID = iTestID;
                                amsg.iSubTestID = iSubTestID;
                                amsg.iTestNo = iTestNo;
                                amsg.testAction = (TestAction)iTestAction;
                                amsg.msgType = MsgType.TestExeSteps;
                                amsg.msgCategory = MsgCategory.FW_Assertion;
                                amsg.MsgDesc = ((TestAction)iTestAction).ToString();
                            }
                            else if (PayloadIndicator == 3)
                            {
                                //HighByte (first byte to be sent)
                                //xb3   x2  x1  x0
                                //b7 ~ b4:  Peripheral set
                                //b3 ~ b0:  Payload Type Indicator = 0x3

                                int iPeripheralSet = (iHighbyte >> 4) & 0x0f;
                                int bEloadSetValue = (iHighbyte >> 8) & 0xffffff;

                                int iEloadSwitchState = iLowbyte & 0x0f;
                                int iEloadMode = ((iLowbyte >> 4) & 0x0f);

                                double rEloadValue = bEloadSetValue;

                                amsg.pheripheralSet = (HW_PheripheralSet)iPeripheralSet;
                                amsg.EloadSwitchState = (SwitchState)iEloadSwitchState;
                                amsg.eloadMode = (EloadMode)iEloadMode;

                                if (amsg.eloadMode == EloadMode.RESISTIVE)
                                {
                                    if (amsg.pheripheralSet == HW_PheripheralSet.LOAD_CELL)
                                    {
                                        if (QIHelper.IsLoadHandleEnabled & rEloadValue > 0 )
                                        {
                                            if (QIHelper.FODtestCaseDecode == DutProfile.qi_spec)
                                            {
                                                int ivoltage = 5000; // Need default Voltage
                                                if (QIHelper.IsCalibrationPhaseCompleted)
                                                {
                                                    // Store current Dave for load calculation.
                                                    if (QIHelper.SelectedcoilTypeinFW == CoilType.TPR_7)
                                                        ivoltage = 5000; // Need default Voltage based upon power level mode
                                                    else if (QIHelper.SelectedcoilTypeinFW == CoilType.TPR_MP3 || QIHelper.SelectedcoilTypeinFW == CoilType.TPR_MP1B)
                                                        ivoltage = 12000;
                                                    else if (QIHelper.SelectedcoilTypeinFW == CoilType.TPR_1F)
                                                        ivoltage = 7000; // Need default Voltage
                                                    else if (QIHelper.SelectedcoilTypeinFW == CoilType.TPR_MP4)
                                                        ivoltage = 9000; // Need default Voltage

                                                    amsg.EloadValue = Math.Round((ivoltage / (rEloadValue / 1000)));
                                                    QIHelper._dCurrentLoad = amsg.EloadValue;
                                                }
                                                else
                                                {

                                                    amsg.EloadValue = Math.Round((rEloadValue / 1000), 3);
                                                }
                                            }
                                            else
                                            {
                                                int ivoltage = 5000;
                                                if ((QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR) && (QIHelper.PPDE_Switch_VoltRange_to10V))
                                                    ivoltage = 10000;
                                                amsg.EloadValue = Math.Round(ivoltage / (rEloadValue / 1000));
                                                QIHelper._dCurrentLoad = amsg.EloadValue;
                                            }
                                        }
                                        else
                                        {
                                            amsg.EloadValue = rEloadValue / 1000; // in ohms. it will be cast to int in chart
                                            if (amsg.EloadValue > 0)
                                                QIHelper._dCurrentresistiveload = amsg.EloadValue; // 11-04-2016 for getting ral values in GCF07

                                        }
                                    }
                                    else
                                    {
                                        amsg.EloadValue = rEloadValue / 1000;
                                    }

                                }
                                else
                                    amsg.EloadValue = rEloadValue;

                                amsg.msgType = MsgType.E_Load;
                                amsg.msgCategory = MsgCategory.FW_Assertion;
                                if (amsg.pheripheralSet == HW_PheripheralSet.RLOAD_BOX)
                                {
                                    amsg.EloadValue = GetRLoadvalue((int)rEloadValue);
                                    if ((QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR) && (amsg.EloadValue == 0xff))
                                    {
                                        amsg.EloadValue = 250;  // this is for 10V power level in PPDE case for 5V.
                                    }
                                }
                                if ((QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR) && (amsg.pheripheralSet == HW_PheripheralSet.LOAD_CELL) && (!QIHelper.IsLoadHandleEnabled) && (amsg.pheripheralSet == HW_PheripheralSet.LOAD_CELL) && (rEloadValue > 0))
                                {
                                    // This is PPDE case where Load handle is disabled.so we will let CV display the data.
                                }
                                else
                                {
                                    if (QIHelper.QIAppmode == QIAppMode.MPP)
                                        amsg.MsgDesc = Math.Round(amsg.EloadValue, 2).ToString() + " mA";
                                    else
                                        amsg.MsgDesc = Math.Round(amsg.EloadValue, 2).ToString() + " Ohms";
                                    if (QIHelper.IsLoadHandleEnabled && amsg.pheripheralSet == HW_PheripheralSet.LOAD_CELL)
                                        if (!QIHelper.IsCalibrationPhaseCompleted)
                                            amsg.MsgDesc = Math.Round(amsg.EloadValue, 2).ToString() + " Ohms";
                                        else
                                            amsg.MsgDesc = Math.Round(amsg.EloadValue, 2).ToString() + " mA";
                                }
                                if ((FWAppObj.FWHost.PacketDataManager.IgnoreEloadpackets) ||
                                    ((amsg.pheripheralSet == HW_PheripheralSet.LOAD_CELL) && (amsg.EloadSwitchState == SwitchState.OFF) && (amsg.eloadMode == EloadMode.CC_Mode)))
                                {
                                    amsg.testAction = (TestAction)13; // invalid action
                                    if ((amsg.pheripheralSet == HW_PheripheralSet.LOAD_CELL) && (amsg.EloadSwitchState == SwitchState.OFF) && (amsg.eloadMode == EloadMode.CC_Mode))
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Ignore Set packet Sequence =." + amsg.EloadValue.ToString());

                                }
                            }
                            else if (PayloadIndicator == 4)
                            {
                                int InductiveParameter = (iHighbyte >> 4) & 0xff;
                                int rRecVoltage = (iHighbyte >> 12) & 0xffffff;

                                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AppMode))
                                {
                                    amsg.msgType = MsgType.SMPS_PSUPY;
                                    amsg.msgCategory = MsgCategory.FW_Assertion;
                                    amsg.MsgDesc = (rRecVoltage / 1000.0).ToString() + " V";
                                    amsg.RectVoltofSS = (rRecVoltage / 1000.0);
                                    SS_Volt = (rRecVoltage / 1000.0);
                                }
                                else
                                    amsg.testAction = (TestAction)13; // invalid action
                            }

                            else if (PayloadIndicator == 5)
                            {
                                amsg.msgType = MsgType.QILoopPhaseShift;
                                int chargeloop = (iHighbyte >> 20) & 0xff;
                                if (double.IsNaN(chargeloop))
                                    chargeloop = 0;
                                amsg.RectVoltofSS = chargeloop;
                                amsg.msgCategory = MsgCategory.FW_Assertion;
                                
                            }
                            else if (PayloadIndicator == 0x06)
                            {
                                int PayloadIndicator6 = (iHighbyte >> 4) & 0x0f;
                                if (PayloadIndicator6 == 1)
                                {
                                    amsg.msgType = MsgType.UnitOfUnitTracking;
                                    int StartorStop = (iHighbyte >> 8) & 0xff;
                                    if (StartorStop > 0)
                                        QIHelper.FODtestCaseDecode = DutProfile.qi_spec;
                                    else
                                        QIHelper.FODtestCaseDecode = DutProfile.NONE;

                                    StartorStop = (iHighbyte >> 16) & 0xff;
                                    QIHelper.FODtestCoilSelect = (CoilType)StartorStop;

                                    StartorStop = (iHighbyte >> 24) & 0xff;
                                    if (StartorStop == 01)
                                    {
                                        QIHelper.IsLoadHandleEnabled = true;
                                        FWAppObj.FWHost.PacketDataManager.IgnoreEloadpackets = false;
                                    }
                                    else if (StartorStop == 00)
                                    {
                                        QIHelper.IsLoadHandleEnabled = false;
                                        FWAppObj.FWHost.PacketDataManager.IgnoreEloadpackets = true;
                                    }
                                }

                                else if (PayloadIndicator6 == 2)
                                {
                                    amsg.msgType = MsgType.Auth_Pkt;
                                    int pktType = (iHighbyte >> 8) & 0xff;
                                    if (pktType == 01)
                                        amsg.AuthPktType = Auth_Pkt_Type.Start;
                                    else if (pktType == 02)
                                        amsg.AuthPktType = Auth_Pkt_Type.end;
                                    else if (pktType == 0x07)
                                        amsg.AuthPktType = Auth_Pkt_Type.Resp;
                                    else if (pktType == 0x0A)
                                        amsg.AuthPktType = Auth_Pkt_Type.req;
                                    int status = (iHighbyte >> 16) & 0xff;
                                    if (status == 01)
                                        amsg.AuthStat = Auth_Status.In_Cache_HashMatch;
                                    else if (status == 02)
                                        amsg.AuthStat = Auth_Status.In_Cache_HashNotMatch;
                                    else if (status == 03)
                                        amsg.AuthStat = Auth_Status.None_In_Cache;                                    
                                }

                                else if (PayloadIndicator6 == 3)
                                {
                                    amsg.msgType = MsgType.FaultCondition;
                                    int pktType = (iHighbyte >> 8) & 0xff;
                                    if (pktType == 01)
                                        amsg.MsgDesc = "Under Voltage";
                                    else if (pktType == 02)
                                        amsg.MsgDesc = "Over Voltage";
                                    else if (pktType == 03)
                                        amsg.MsgDesc = "Ping Voltage";
                                }

                                else if (PayloadIndicator6 == 4)
                                {
                                    int RectifedVoltage = (iHighbyte >> 8) & 0xffff;                                    
                                    int RectifedCurr = ((iLowbyte << 8) & 0xff00) | ((iHighbyte >> 24) & 0xff);

                                    qIPacketDecode_V13.rectifeiddata.RectifeidVoltage = RectifedVoltage / 1000.0;
                                    qIPacketDecode_V13.rectifeiddata.RectifiedCurrent = RectifedCurr / 1000.0;
                                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AppMode))
                                    {
                                        amsg.msgType = MsgType.Rectifi_VI_Value;
                                        amsg.MsgDesc = $"V : {(RectifedVoltage / 1000.0).ToString("##0.####")}V : ";
                                        amsg.MsgDesc += $"I : {(RectifedCurr / 1000.0).ToString("##0.####")}A";
                                    }
                                    else
                                        amsg.testAction = (TestAction)13; // invalid action

                                }
                                else if (PayloadIndicator6 == 5)
                                {
                                    int RectifedPower = (iHighbyte >> 8) & 0xffff;
                                    int ChargePower = ((iLowbyte << 8) & 0xff00) | ((iHighbyte >> 24) & 0xff);
                                    qIPacketDecode_V13.rectifeiddata.RectifedPower = ChargePower / 1000.0;
                                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AppMode))
                                    {
                                        amsg.msgType = MsgType.Rectifi_Power;
                                        amsg.MsgDesc = $"Rectified : {(RectifedPower / 1000.0).ToString("##0.####")}W : ";
                                        amsg.MsgDesc += $"Received : {(ChargePower / 1000.0).ToString("##0.####")}W";
                                    }
                                    else
                                        amsg.testAction = (TestAction)13; // invalid action

                                }
                                else if (PayloadIndicator6 == 6)
                                {
                                    amsg.msgType = MsgType.CalibrationStatus;
                                    int CalibrationStatus = (iHighbyte >> 8) & 0x0f;
                                    if (CalibrationStatus == 01)
                                        amsg.MsgDesc = "Calibration Phase Enabled";
                                    else if (CalibrationStatus == 0x00)
                                    {
                                        amsg.MsgDesc = "Calibration Phase Disabled";
                                    }
                                    else if (CalibrationStatus == 0x02)
                                    {
                                        amsg.MsgDesc = "Calibration Phase Completed";
                                        QIHelper.IsCalibrationPhaseCompleted = true;
                                    }
                                    else
                                    {
                                        amsg.MsgDesc = "Error for Calibration assertion";
                                    }
                                }

                                else if (PayloadIndicator6 == 7)
                                {
                                    amsg.msgType = MsgType.VoltageAdjust;
                                    int VoltAdjustVal = (iHighbyte >> 16) & 0xffff;
                                    amsg.MsgDesc = string.Format(": {0}mV", VoltAdjustVal);
                                    amsg.voltRegulationVal_mV = VoltAdjustVal;
                                }
                                else if (PayloadIndicator6 == 8)
                                {
                                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AppMode))
                                    {
                                        amsg.msgType = MsgType.PowerLoss_Offset;
                                        int polarity = ((iHighbyte >> 8) & 0xff);
                                        if (polarity > 0)
                                            amsg.MsgDesc = ":Negative :";
                                        else
                                            amsg.MsgDesc = ":Positive :";
                                        int powerloss = (iHighbyte >> 16) & 0xffff;
                                        amsg.MsgDesc += $"Loss : {powerloss.ToString("##0.####")}mW : ";
                                        powerloss = iLowbyte & 0xffff;
                                        amsg.MsgDesc += $"Offset : {powerloss.ToString("##0.####")}mW";
                                    }
                                    else
                                        amsg.testAction = (TestAction)13; // invalid action
                                }
                                else if (PayloadIndicator6 == 9)
                                {
                                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AppMode))
                                    {
                                        amsg.msgType = MsgType.TX_Rx_PowerLoss;
                                        int powerloss = (iHighbyte >> 8) & 0xffff;
                                        amsg.MsgDesc = $" : {powerloss.ToString("##0.####")}mW : ";

                                        powerloss = ((iLowbyte << 8) & 0xff00) | ((iHighbyte >> 24) & 0xff);
                                        amsg.MsgDesc += $"FOD_Adj : {powerloss.ToString("##0.####")}mW";
                                    }
                                    else
                                        amsg.testAction = (TestAction)13; // invalid action
                                }
                                else if (PayloadIndicator6 == 10)
                                {
                                    amsg.msgType = MsgType.IRQ_ILIM;
                                    int iIlimflag = (iHighbyte >> 8) & 0xff;
                                    int iCoilRemovalata = (iHighbyte >> 16) & 0xff;
                                    if (iIlimflag == 0x01)
                                        amsg.MsgDesc = $" CE in Range (0 ~ {iCoilRemovalata})";
                                    else
                                        amsg.MsgDesc = $" Disabled";
                                }

                                else if (PayloadIndicator6 == 12)
                                {
                                    amsg.msgType = MsgType.Load_Ramp_Endpacket;
                                    amsg.MsgDesc = "Load Ramp End";
                                }

                                amsg.msgCategory = MsgCategory.FW_Assertion;
                            }
                            else if (PayloadIndicator == 9)
                            {
                                int PayloadIndicator9 = (iHighbyte >> 4) & 0x0f;
                                if (PayloadIndicator9 == 1)
                                {
                                    amsg.msgType = MsgType.StateInfo_FOD;
                                    amsg.MsgDesc = "MPP FOD";
                                }
                                else if (PayloadIndicator9 == 2)
                                {
                                    amsg.msgType = MsgType.StateInfo_XCEVIdeal;
                                    amsg.MsgDesc = "MPP XCEV Ideal";
                                }

                                else if (PayloadIndicator9 == 3)
                                {
                                    amsg.msgType = MsgType.StateInfo_ParityInvert;
                                    amsg.MsgDesc = "MPP Parity Invert";
                                }

                                else if (PayloadIndicator9 == 4)
                                {
                                    amsg.msgType = MsgType.StateInfo_CloakEnter;
                                    amsg.MsgDesc = "MPP Cloak Enter";
                                    QIHelper.IsCloakPhaseEntered = true;
                                }

                                else if (PayloadIndicator9 == 5)
                                {
                                    amsg.msgType = MsgType.StateInfo_CloakExit;
                                    amsg.MsgDesc = "MPP Cloak Exit";
                                    QIHelper.IsCloakPhaseEntered = false;
                                }

                                else if (PayloadIndicator9 == 6)
                                {
                                    amsg.msgType = MsgType.StateInfo_CheckSumInvert;
                                    amsg.MsgDesc = "MPP Checksum Invert";
                                }

                                else if (PayloadIndicator9 == 7)
                                {
                                    amsg.msgType = MsgType.StateInfo_FCLK;
                                    amsg.MsgDesc = "MPP_FCLK";
                                    amsg.MPP_FCLR = ((iHighbyte >> 8) & 0x0f);
                                }
                                amsg.msgCategory = MsgCategory.FW_Assertion;
                            }
                            else if (PayloadIndicator == 0x0f)
                            {
                                amsg.PktByteList.Clear();
                                List<byte> TestData = new List<byte>();
                                TestData.AddRange(HighByte);
                                TestData.AddRange(LowByte);
                                amsg.PktByteList.AddRange(TestData);

                                byte StatusCode = (byte)((HighByte[0] >> 4) & 0x0f);
                                string testdesc = ": ";
                                for (int j = 0; j < TestData.Count; j++)
                                {
                                    testdesc += "0x" + TestData[j].ToString("X").PadLeft(2, '0') + " ";
                                }

                                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AppMode))
                                {
                                    amsg.msgType = MsgType.TestData;
                                    amsg.MsgDesc = testdesc;
                                }
                                else
                                    amsg.testAction = (TestAction)13; // invalid action 
                            }
                            amsg.dStartTime = dTime;
                            amsg.dStartTick = (long)ulTicks;
                            amsg.dStopTime = dTime;
                            amsg.dStopTick = (long)ulTicks;
                            amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                            amsg.phaseType = QIHelper.BSUTCurrentPhase;
                            //Add Assertion message to MsgManager
                            if (!QIHelper.EnableMaskingpackets)
                            {
                                if (amsg.testAction != (TestAction)13)
                                {
                                    amsg.iMsgInd = iFWmsgind++;
                                    FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);
                                    if (!FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AppMode) && amsg.msgType == MsgType.QILoopPhaseShift)
                                        continue;
                                    SnifferDataRead(amsg, pdMsgStSpCwInd[i].iMsgInd);
                                }
                                else
                                {
                                    int SubPayloadIndicator = (iHighbyte >> 4) & 0x0f;
                                    if ((SubPayloadIndicator != 4) && (SubPayloadIndicator != 5) && (SubPayloadIndicator != 8) && (SubPayloadIndicator != 9))
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Unknown Assertion message with test status NULL " + amsg.msgType.ToString() + "Rawdata: " + BitConverter.ToString(rdBytes.ToArray()));
                                }
                            }
                            else
                            {
                                amsg.iMsgInd = iFWmsgind++;
                                FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);
                                SnifferDataRead(amsg, pdMsgStSpCwInd[i].iMsgInd);
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Unknown message updated.", null);
                        }
                    }
                    //SYS_INFO_OPP_CAP
                    else if (Selector[0] == 0 && Selector[1] == 0xa0 && Selector[2] == 0 && Selector[3] == 0)
                    {
                        AssersionMsg amsg = new AssersionMsg();
                        amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016

                        List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - 12);
                        wrdBytes.RemoveRange((wrdBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros), pdMsgStSpCwInd[i].iPaddedZeros);

                        List<byte> LowByte = wrdBytes.GetRange(0, 4);
                        List<byte> HighByte = wrdBytes.GetRange(4, 4);

                        amsg.PktByteList.AddRange(wrdBytes);

                        int iLowbyte = BitConverter.ToInt32(LowByte.ToArray(), 0);
                        int iHighbyte = BitConverter.ToInt32(HighByte.ToArray(), 0);

                        // Analog temp: sign in bit 15, integer part in bits 14:8, fraction in bits 7:2
                        int iAnalogTemp = ((iLowbyte & 0xff) << 8) | ((iHighbyte >> 24) & 0xff);
                        int iNTCDegSign = (iAnalogTemp >> 15) & 0x01;
                        int iAnTemp_IntPart = (iAnalogTemp >> 8) & 0x7f;
                        int iAnTemp_bitVal = (iAnalogTemp >> 2) & 0x3f;
                        double dAnaTemp = iAnTemp_IntPart + StaticHelpers.getBianryfraction((byte)iAnTemp_bitVal, 5);
                        if (iNTCDegSign == 0x01)
                            dAnaTemp = -dAnaTemp;

                        amsg.msgType = MsgType.OPP_CAP;
                        amsg.msgCategory = MsgCategory.FW_Assertion;
                        amsg.dStartTime = dTime;
                        amsg.dStartTick = (long)ulTicks;
                        amsg.dStopTime = dTime;
                        amsg.dStopTick = (long)ulTicks;
                        amsg.iMsgInd = iFWmsgind++;
                        amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                        amsg.MsgDesc = dAnaTemp.ToString("#0.###") + " Deg";
                        FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);
                        SnifferDataRead(amsg, pdMsgStSpCwInd[i].iMsgInd);
                    }
                    //TX_ANALOG_TEMP
                    else if (Selector[0] == 0 && Selector[1] == 0xc0 && Selector[2] == 0 && Selector[3] == 0)
                    {
                        AssersionMsg amsg = new AssersionMsg();
                        amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016

                        List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - 12);
                        wrdBytes.RemoveRange((wrdBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros), pdMsgStSpCwInd[i].iPaddedZeros);

                        List<byte> LowByte = wrdBytes.GetRange(0, 4);
                        List<byte> HighByte = wrdBytes.GetRange(4, 4);

                        amsg.PktByteList.AddRange(wrdBytes);

                        int iHighbyte = BitConverter.ToInt32(HighByte.ToArray(), 0);

                        // Digital temp: 24 bit, sign in bit 23, integer part in bits 22:12, fraction in bits 11:5
                        int iDigitalTemp = iHighbyte & 0xffffff;
                        int iDegSign = (iDigitalTemp >> 23) & 0x01;
                        if (iDegSign == 0x01)
                            iDigitalTemp = StaticHelpers.TwosCompliement(iDigitalTemp);
                        int iDigTemp_IntPart = (iDigitalTemp >> 12) & 0x7ff;
                        int iDigTemp_bitVal = (iDigitalTemp >> 5) & 0x7f;
                        double dDigitalTemp = iDigTemp_IntPart + StaticHelpers.getBianryfraction((byte)iDigTemp_bitVal, 6);
                        if (iDegSign == 0x01)
                            dDigitalTemp = -dDigitalTemp;
                        amsg.MsgDesc = dDigitalTemp.ToString("#0.###") + " Deg";

                        amsg.msgType = MsgType.TX_Analog_Temp;
                        amsg.msgCategory = MsgCategory.FW_Assertion;
                        amsg.dStartTime = dTime;
                        amsg.dStartTick = (long)ulTicks;
                        amsg.dStopTime = dTime;
                        amsg.dStopTick = (long)ulTicks;
                        amsg.iMsgInd = iFWmsgind++;
                        amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                        FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);
                        SnifferDataRead(amsg, pdMsgStSpCwInd[i].iMsgInd);
                    }
                    // The packet that sent by tx to rx
                    else if (Selector[0] == 0 && Selector[1] == 0xaf && Selector[2] == 0 && Selector[3] == 0)
                    {
                        AssersionMsg amsg = new AssersionMsg();
                        amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016

                        List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - 12);
                        wrdBytes.RemoveRange((wrdBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros), pdMsgStSpCwInd[i].iPaddedZeros);

                        amsg.PktByteList.AddRange(wrdBytes);
                        amsg.Fault = wrdBytes[wrdBytes.Count - 1];
                        amsg.msgType = MsgType.TX_Rx_PowerLoss_Packet;
                        amsg.msgCategory = MsgCategory.FW_Assertion;
                        amsg.dStartTime = dTime;
                        amsg.dStartTick = (long)ulTicks;
                        amsg.dStopTime = dTime;
                        amsg.dStopTick = (long)ulTicks;
                        amsg.iMsgInd = iFWmsgind++;
                        amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;

                        FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);

                    }

                    // The packet that sent by rx to tx
                    else if (Selector[0] == 0 && Selector[1] == 0xcf && Selector[2] == 0 && Selector[3] == 0)
                    {
                        AssersionMsg amsg = new AssersionMsg();
                        amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016

                        List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - 12);
                        wrdBytes.RemoveRange((wrdBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros), pdMsgStSpCwInd[i].iPaddedZeros);

                        amsg.PktByteList.AddRange(wrdBytes);
                        amsg.Fault = wrdBytes[wrdBytes.Count - 1];
                        amsg.msgType = MsgType.Rx_Tx_PowerLoss_Packet;
                        amsg.msgCategory = MsgCategory.FW_Assertion;
                        amsg.dStartTime = dTime;
                        amsg.dStartTick = (long)ulTicks;
                        amsg.dStopTime = dTime;
                        amsg.dStopTick = (long)ulTicks;
                        amsg.iMsgInd = iFWmsgind++;
                        amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                        FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);

                    }

                    //7-Ping freqency
                    else if (Selector[0] == 0 && Selector[1] == 7 && Selector[2] == 0 && Selector[3] == 0)
                    {
                        AssersionMsg amsg = new AssersionMsg();
                        amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016

                        if (rdBytes.Count >= 12)
                        {
                            List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - 12);
                            wrdBytes.RemoveRange((wrdBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros), pdMsgStSpCwInd[i].iPaddedZeros);

                            List<byte> LowByte = wrdBytes.GetRange(0, 4);
                            List<byte> HighByte = wrdBytes.GetRange(4, 4);

                            int iHighbyte = BitConverter.ToInt32(HighByte.ToArray(), 0);
                            int iLowbyte = BitConverter.ToInt32(LowByte.ToArray(), 0);

                            int HignWord = ((HighByte[3] << 8) | HighByte[2]);
                            int LowWord = ((HighByte[1] << 8) | HighByte[0]);

                            amsg.F_operatingFreq_kHz = (1.0 / (LowWord * (4.0 / 1000000000))) / 1000;

                            double value = ((LowWord - HignWord) / (double)LowWord) * 100;

                            amsg.dutyCycle = Math.Round(value, 3);
                            amsg.msgCategory = MsgCategory.FW_Assertion;

                            amsg.msgType = MsgType.ActualFrequency;
                            amsg.dStartTime = dTime;
                            amsg.dStartTick = (long)ulTicks;
                            amsg.dStopTime = dTime;
                            amsg.dStopTick = (long)ulTicks;
                            amsg.iMsgInd = iFWmsgind++;
                            amsg.MsgDesc = amsg.F_operatingFreq_kHz.ToString("#0.###") + " Khz";
                            QIHelper.Curr_operatingFreq = amsg.F_operatingFreq_kHz;
                            amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                            FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);
                            SnifferDataRead(amsg, pdMsgStSpCwInd[i].iMsgInd);
                        }
                    }



                    //Checksum Flag
                    else if (Selector[0] == 0 && Selector[1] == 0x10 && Selector[2] == 0 && Selector[3] == 0)
                    {
                        AssersionMsg amsg = new AssersionMsg();
                        amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016

                        amsg.msgType = MsgType.ChecksumFlag;
                        amsg.dStartTime = dTime;
                        amsg.dStartTick = (long)ulTicks;
                        amsg.dStopTime = dTime;
                        amsg.dStopTick = (long)ulTicks;
                        amsg.iMsgInd = iFWmsgind++;
                        amsg.MsgDesc = amsg.F_operatingFreq_kHz.ToString("#0.###") + " Khz";
                        amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                        FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);
                        SnifferDataRead(amsg, pdMsgStSpCwInd[i].iMsgInd);
                    }



                    //3-InterruptAssertionValue
                    else if (Selector[0] == 0 && Selector[1] == 0x0f && Selector[2] == 0 && Selector[3] == 0)
                    {
                        AssersionMsg amsg = new AssersionMsg();
                        amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016
                        if (rdBytes.Count >= 12)
                        {
                            List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - 12);
                            wrdBytes.RemoveRange((wrdBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros), pdMsgStSpCwInd[i].iPaddedZeros);

                            List<byte> LowByte = wrdBytes.GetRange(0, 4);
                            List<byte> HighByte = wrdBytes.GetRange(4, 4);

                            string intdesc = "";
                            for (int intwd = 0; intwd < HighByte.Count; intwd++)
                            {
                                intdesc += "0X" + HighByte[intwd].ToString("X").PadLeft(2, '0') + " ";
                            }

                            uint streamer3bitvalue = ((((uint)HighByte[2]) << 16) | (((uint)HighByte[1]) << 8) | HighByte[0]);
                            amsg.MsgInterruptDesc = ((Interrupt_Assertion)streamer3bitvalue).ToString() + ", " + intdesc;
                            amsg.msgCategory = MsgCategory.FW_Assertion;
                            amsg.msgType = MsgType.InterruptAssertionValue;
                            amsg.PktByteList.AddRange(HighByte);
                            amsg.dStartTime = dTime;
                            amsg.dStartTick = (long)ulTicks;
                            amsg.dStopTime = dTime;
                            amsg.dStopTick = (long)ulTicks;
                            amsg.iMsgInd = iFWmsgind++;
                            amsg.MsgDesc = amsg.F_operatingFreq_kHz.ToString("#0.###") + " Khz";
                            amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                            FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);
                            SnifferDataRead(amsg, pdMsgStSpCwInd[i].iMsgInd);
                        }
                    }
                    else if (Selector[0] == 0 && Selector[1] == 0x0e && Selector[2] == 0 && Selector[3] == 0)
                    {
                        AssersionMsg amsg = new AssersionMsg();
                        amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016

                        if (rdBytes.Count >= 12)
                        {
                            List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - 12);
                            wrdBytes.RemoveRange((wrdBytes.Count - pdMsgStSpCwInd[i].iPaddedZeros), pdMsgStSpCwInd[i].iPaddedZeros);

                            List<byte> LowByte = wrdBytes.GetRange(0, 4);
                            List<byte> HighByte = wrdBytes.GetRange(4, 4);

                            int HignWord = BitConverter.ToInt32(HighByte.ToArray(), 0);
                            int LowWord = BitConverter.ToInt32(LowByte.ToArray(), 0);


                            double PerodHighWord = 1.0 / ((HignWord * 5)) * 1000000;
                            double PerodLowWord = 1.0 / ((LowWord * 5)) * 1000000;

                            double HighWordFreqency = (1 / PerodHighWord);
                            double LowWordFreqency = (1 / PerodLowWord);

                            double Depth = ((LowWordFreqency - HighWordFreqency) * 1000000);

                            amsg.F_operatingFreq_kHz = Depth;
                            amsg.msgCategory = MsgCategory.FW_Assertion;
                            amsg.msgType = MsgType.ActualFrequency;
                            amsg.dStartTime = dTime;
                            amsg.dStartTick = (long)ulTicks;
                            amsg.dStopTime = dTime;
                            amsg.dStopTick = (long)ulTicks;
                            amsg.iMsgInd = iFWmsgind++;
                            amsg.MsgDesc = $"Depth: {Depth.ToString("0.##")}ns, Fmod: {PerodLowWord.ToString("##0.##")}Khz, Fop: {PerodHighWord.ToString("##0.###")}Khz";
                            amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                            FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);
                            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AppMode))
                                SnifferDataRead(amsg, pdMsgStSpCwInd[i].iMsgInd);
                        }
                    }
                    //Qscopetrigger_Status_Packet
                    else if (Selector[0] == 0 && Selector[1] == 23 && Selector[2] == 0 && Selector[3] == 0)
                    {
                        if (QIHelper.enableFop256CyclesAssertion)
                        {
                            AssersionMsg amsg = new AssersionMsg();
                            amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016
                            amsg.msgType = MsgType.QscopeTrigger_StatusPAcket;

                            if (rdBytes.Count >= 24)
                            {
                                List<byte> wrdBytes = rdBytes.GetRange(12, rdBytes.Count - 20);
                                amsg.PktByteList.AddRange(wrdBytes);

                                List<int> valuelog = new List<int>();
                                List<double> dutycyclelog = new List<double>();
                                List<double> Fop = new List<double>();
                                try {
                                    for (int ii = 0; ii < (wrdBytes.Count - 4); ii = ii + 4)
                                    {
                                        if (wrdBytes.Count > (ii + 3))
                                        {
                                            int iHighbyte = (wrdBytes[ii + 3] << 24 | wrdBytes[ii + 2] << 16) | (wrdBytes[ii + 1] << 8 | wrdBytes[ii]);
                                            valuelog.Add(iHighbyte);
                                            int HighWord = ((iHighbyte >> 16));
                                            int LowWord = (iHighbyte & 0xffff);
                                            Fop.Add(((1.0 / (LowWord * (4.0 / 1000000000.0))) / 1000));

                                            int value = LowWord - HighWord;
                                            double value2 = ((double)(value / (double)((HighWord + (double)(value)))));
                                            dutycyclelog.Add(value2);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    amsg.dutyCycle = dutycyclelog.Average() * 100;
                                    amsg.F_operatingFreq_kHz = Fop.Average();
                                    amsg.MsgDesc = "Fop:" + amsg.F_operatingFreq_kHz.ToString("0.##") + " KHz, DutyCycle "  + amsg.dutyCycle.ToString("0.##") + "%";
                                }
                                catch { }
                                
                                if (!Directory.Exists(FWAppObj.FWHost.AppDataFolder + "SampleFiles\\" + "Streamer17"))
                                    Directory.CreateDirectory(FWAppObj.FWHost.AppDataFolder + "SampleFiles\\" + "Streamer17");

                                using (StreamWriter file = new StreamWriter($@"{FWAppObj.FWHost.AppDataFolder}SampleFiles\Streamer17\DebugData{i}.log"))
                                {
                                    try
                                    {
                                        foreach (int value in valuelog)
                                        {
                                            file.WriteLine("0x" + value.ToString("X"));
                                        }
                                    }
                                    catch
                                    {
                                        file.Dispose();
                                    }
                                }
                            }

                            amsg.dStartTime = dTime;
                            amsg.dStartTick = (long)ulTicks;
                            amsg.dStopTime = dTime;
                            amsg.dStopTick = (long)ulTicks;
                            amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                            amsg.phaseType = QIHelper.BSUTCurrentPhase;
                            amsg.iMsgInd = iFWmsgind++;
                            FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);

                            SnifferDataRead(amsg, pdMsgStSpCwInd[i].iMsgInd);
                        }
                    }
                    //8- Number of Rpp packets recived //packestCountValueResp
                    else if (Selector[0] == 0 && Selector[1] == 8 && Selector[2] == 0 && Selector[3] == 0)
                    {

                        AssersionMsg amsg = new AssersionMsg();
                        if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AppMode))
                        {
                            amsg.msgCategory = MsgCategory.FW_Assertion; // 22-04-2016
                            amsg.msgType = MsgType.packestCountValueResp;
                            if (rdBytes.Count > 19)
                            {
                                amsg.dStartTime = dTime;
                                amsg.dStartTick = (long)ulTicks;
                                amsg.dStopTime = dTime;
                                amsg.dStopTick = (long)ulTicks;
                                amsg.iSubtestmsgind = isubtestCasemsgind_Assertion++;
                                amsg.phaseType = QIHelper.BSUTCurrentPhase;
                                amsg.iMsgInd = iFWmsgind++;
                                amsg.PktByteList.AddRange(rdBytes.GetRange(12, 8));
                                FWAppObj.FWHost.PacketDataManager.AddMessage(amsg);
                            }
                            SnifferDataRead(amsg, pdMsgStSpCwInd[i].iMsgInd);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DFUI, "CClineStreamerData : DecodeCClineInfo() - " + ex.ToString());
            }
            finally
            {
                AtomicMessageSequenceQiTPT.AmsEvenOddChainPreviousPacket = new QIMsg();
            }
            // Streamer process end
        }

        /// <summary>
        ///  Extracts the ulong from byte list
        /// </summary>
        /// <param name="itime"></param>
        /// <returns></returns>
        private ulong GetTimestampCClineStreamerData(List<byte> itime)
        {
            ulong bTimestampCClStreamerData = 0;

            try
            {
                List<byte> blowtime = itime.GetRange(0, 4);
                List<byte> bhightime = itime.GetRange(4, 4);

                uint iLowbyte = (uint)((bhightime[0] & 0xFF) | ((bhightime[1] & 0xFF) << 8) | ((bhightime[2] & 0xFF) << 16) | ((bhightime[3] & 0xFF) << 24));
                uint iHighbyte = (uint)((blowtime[0] & 0xFF) | ((blowtime[1] & 0xFF) << 8) | ((blowtime[2] & 0xFF) << 16) | ((blowtime[3] & 0xFF) << 24));

                bTimestampCClStreamerData = iHighbyte;

                bTimestampCClStreamerData = (bTimestampCClStreamerData << (sizeof(uint) * 8) | iLowbyte);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DFUI, "CClineStreamerData : GetTimestampCClineStreamerData()" + ex?.ToString());
            }

            return bTimestampCClStreamerData;
        }

        /// <summary>
        /// conver the packets into the messages.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="msgind"></param>
        public void SnifferDataRead(QIMsg msg, int msgind)
        {
            try
            {
                if (!QIHelper.EnableMaskingpackets)
                {
                    if (FWAppObj.FWHost.PacketDataManager.EnableOnlySSvaluepacket)
                        return;
                }
                long StartTick, StopTick;
                StartTick = msg.dStartTick;
                StopTick = msg.dStopTick; // it will be the same if no stop time avialble
               
                string PhaseColorString = "";
                if (msg.phaseType != Phase_Type.NonFODDeviceid)
                {
                    string phasestr = "";
                    if (msg.phaseType == Phase_Type.Ping_Phase && msg.msgType != MsgType.attach)
                        phasestr = "Ping";
                    else if (msg.phaseType == Phase_Type.Identification_And_Configuration_Phase)
                        phasestr = "ID&CFG";
                    else if ((msg.phaseType == Phase_Type.Power_transfer_Phase) || (msg.phaseType == Phase_Type.MPP_Neg_PT))
                        phasestr = "PT";
                    else if (msg.phaseType == Phase_Type.Negotiation_phase)
                        phasestr = "Nego";
                    else if (msg.phaseType == Phase_Type.Calibration_Phase)
                        phasestr = "Calib";
                    else if (msg.phaseType == Phase_Type.Renegotiation_phase)
                        phasestr = "ReNego";
                    else if (msg.phaseType == Phase_Type.MPP_CloakPhase)
                        phasestr = "Cloak Phase";

                    if (phasestr != "")
                        PhaseColorString = phasestr;
                }
                if (msg.dStopTick == 0)
                    msg.dStopTick = msg.dStartTick;
                if (msgind < 0)
                    msg.GlobalPktIndex = m_iMsgCnt;
                else
                    msg.GlobalPktIndex = msgind;
                ++m_iMsgCnt;
                string mstype = "";
                if (msg.msgType == MsgType.ACK)
                    mstype = "ACK";
                else if (msg.msgType == MsgType.NAK)
                    mstype = "NAK";
                else if (msg.msgType == MsgType.ND)
                    mstype = "ND";
                else if (msg.msgType == MsgType.ATN)
                    mstype = "ATN";
                else
                    mstype = msg.msgType.GetEnumDescription();

                HeaderElement unwrmsgelement = new HeaderElement();
                HeaderElement wrmsgelement = new HeaderElement();
                string MsgDesc = msg.msgType.ToString() + " : ";
                for (int i = 0; i < msg.PktByteList.Count; i++)
                    MsgDesc += "0x" + msg.PktByteList[i].ToString("X").PadLeft(2, '0') + " ";

                unwrmsgelement.sFieldType = MsgDesc;

                string wrdesc = "", wrdesc1 = "";
                for (int countmsg = 0; countmsg < msg.iMsgElements.Count; countmsg++)
                {
                    wrdesc = "";
                    HeaderElement unwrdmsgelement = new HeaderElement();
                    string bitOrderindex = "7";
                    if (msg.iMsgElements[countmsg].bitOrderIndex != "")
                        bitOrderindex = msg.iMsgElements[countmsg].bitOrderIndex.Substring(1, 1);
                    if (bitOrderindex == "7")
                    {
                        wrmsgelement = new HeaderElement(); // create new element, current is 8:0
                        wrmsgelement.sFieldType = msg.iMsgElements[countmsg].ByteIndex.ToString();
                    }
                    unwrdmsgelement.sBitIndex = msg.iMsgElements[countmsg].bitOrderIndex;
                    unwrdmsgelement.sDecodedValue = msg.iMsgElements[countmsg].msgDecoded.ToString();
                    unwrdmsgelement.sDescription = msg.iMsgElements[countmsg].ElementDes;

                    if (msg.msgType == MsgType.Control_Error)
                    {
                        if (msg.iMsgElements[countmsg].DecodedVal > 0)
                            wrdesc = "+" + msg.iMsgElements[countmsg].DecodedVal.ToString();
                        else if (msg.iMsgElements[countmsg].DecodedVal == 0)
                            wrdesc = msg.iMsgElements[countmsg].DecodedVal.ToString();
                        else
                            wrdesc = msg.iMsgElements[countmsg].DecodedVal.ToString();
                    }
                    else if ((msg.msgType == MsgType._8_bit_Received_Power) || (msg.msgType == MsgType.Rectified_Power))
                    {
                        if (QIHelper.QI_Spec_Version == QISpecVersion.QI_V12)
                            wrdesc = "{" + msg.iMsgElements[countmsg].DecodedVal.ToString() + "%}";
                        else
                            wrdesc = "{" + msg.iMsgElements[countmsg].DecodedVal.ToString() + "w}";
                        QIHelper.additionalInfoRpp = wrdesc;

                    }
                    else if (msg.msgType == MsgType.Signal_Strength)
                        wrdesc = msg.iMsgElements[countmsg].DecodedVal.ToString();
                    else if (msg.msgType == MsgType.End_Power_Transfer)
                    {
                        wrdesc = msg.iMsgElements[countmsg].DecodedVal.ToString();
                        switch (msg.iMsgElements[countmsg].DecodedVal)
                        {
                            case 0:
                                wrdesc = wrdesc + " [EPT/null]";
                                break;
                            case 1:
                                wrdesc = wrdesc + " [EPT/cc]";
                                break;
                            case 2:
                                wrdesc = wrdesc + " [EPT/if]";
                                break;
                            case 3:
                                wrdesc = wrdesc + " [EPT/ot]";
                                break;
                            case 4:
                                wrdesc = wrdesc + " [EPT/ov]";
                                break;
                            case 5:
                                wrdesc = wrdesc + " [EPT/oc]";
                                break;
                            case 6:
                                wrdesc = wrdesc + " [EPT/bf]";
                                break;
                            case 8:
                                wrdesc = wrdesc + " [EPT/nr]";
                                break;
                            case 10:
                                wrdesc = wrdesc + " [EPT/an]";
                                break;
                            case 11:
                                wrdesc = wrdesc + " [EPT/rst]";
                                break;
                            case 12:
                                wrdesc = wrdesc + " [EPT/rep]";
                                break;
                            case 13:
                                wrdesc = wrdesc + " [EPT/nfc]";
                                break;
                            case 14:
                                if (QIHelper.QIAppmode == QIAppMode.V_1_3_3)
                                    wrdesc = wrdesc + " [EPT/ptxnfc]";
                                else
                                    wrdesc = wrdesc + " [EPT/reserved]";
                                break;
                            default:
                                wrdesc = wrdesc + " [EPT/reserved]";
                                break;
                        }
                    }
                    else if (msg.msgType == MsgType.Power_Control_Hold_off)
                        wrdesc = msg.iMsgElements[countmsg].DecodedVal.ToString() + "ms";
                    else if ((msg.msgType == MsgType._16_bit_Received_Power) || (msg.msgType == MsgType._24_bit_Received_Power))
                    {
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Mode)
                            wrdesc1 = $"{{Mode:" + msg.iMsgElements[countmsg].ParamValue.ToString();
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Received_Power_Value)
                            wrdesc1 += $", " + msg.iMsgElements[countmsg].DecodedVal.ToString() + "w}";
                        QIHelper.additionalInfoRpp = msg.iMsgElements[countmsg].DecodedVal.ToString() + "w";
                    }
                    else if (msg.msgType == MsgType.Identification)
                    {
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Major_Version)
                            wrdesc1 = "{" + msg.iMsgElements[countmsg].ParamValue.ToString();
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Minor_Version)
                            wrdesc1 += "." + msg.iMsgElements[countmsg].ParamValue.ToString();
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Manufacturer_Code)
                            wrdesc1 += $", 0x" + msg.iMsgElements[countmsg].ParamValue.ToString("X").PadLeft(4, '0') + "}";
                        if ((QIHelper.QIAppmode == QIAppMode.MPP) && ((int)msg.iMsgElements[countmsg].msgDecoded == 2017))
                            wrdesc1 += $", 0x" + msg.iMsgElements[countmsg].ParamValue.ToString("X").PadLeft(4, '0') + "}";
                    }
                    else if (msg.msgType == MsgType.Configuration)
                    {
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Maximum_Power_Value)
                        {
                            wrdesc1 = "{" + msg.iMsgElements[countmsg].DecodedVal.ToString() + "W,";
                        }
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Count)
                        {
                            wrdesc1 += "Count:" + msg.iMsgElements[countmsg].ParamValue.ToString() + ", ";
                        }
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Neg)
                        {
                            string comppolteAcktype = "false";
                            if (msg.iMsgElements[countmsg].ParamValue == 1)
                                comppolteAcktype = "true";
                            wrdesc1 += "Neg:" + comppolteAcktype + ", ";
                        }
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Polarity)
                        {
                            string PolarAcktype = "+ve";
                            if (msg.iMsgElements[countmsg].ParamValue == 1)
                                PolarAcktype = "-ve";
                            wrdesc1 += "Pol:" + PolarAcktype + ", ";
                        }
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Depth)
                        {
                            wrdesc1 += "Dep:" + msg.iMsgElements[countmsg].ParamValue.ToString() + "}";
                        }
                    }
                    else if (msg.msgType == MsgType.Charge_Status)
                        wrdesc = msg.iMsgElements[countmsg].DecodedVal.ToString();
                    else if (msg.msgType == MsgType.General_Request)
                    {
                        if (msg.iMsgElements[countmsg].ParamValue == 0x00)
                            wrdesc1 = "{PT-NULL 0x00}";
                        if (msg.iMsgElements[countmsg].ParamValue == 0x30)
                            wrdesc1 = "{PT-ID 0x30}";
                        if (msg.iMsgElements[countmsg].ParamValue == 0x31)
                            wrdesc1 = "{PT-CAP 0x31}";
                        if (msg.iMsgElements[countmsg].ParamValue == 0x32)
                            wrdesc1 = "{PT-XCAP 0x32}";
                        if (!PTxBytes.Contains((byte)msg.iMsgElements[countmsg].ParamValue))
                            wrdesc1 = "{PT-Reserved}";
                        if (PTxPropBytes.Contains((byte)msg.iMsgElements[countmsg].ParamValue))
                            wrdesc1 = "{PT-Prop}";
                    }
                    else if (msg.msgType == MsgType.Specific_Request)
                    {
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Request)
                        {
                            if (msg.iMsgElements[countmsg].ElementDes == "Reserved")
                                wrdesc1 = "{" + msg.iMsgElements[countmsg].ElementDes + "}";
                            else
                            {
                                wrdesc1 = "{" + msg.iMsgElements[countmsg].ElementDes.Replace("_", " ") + ": ";
                            }
                        }
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Change_Count)
                            wrdesc1 += msg.iMsgElements[countmsg].ParamValue.ToString() + "}";
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Guaranteed_Power_Value)
                            wrdesc1 += msg.iMsgElements[countmsg].DecodedVal.ToString() + "W}";
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Received_Power_Packet_Header)
                            wrdesc1 += "0x" + msg.iMsgElements[countmsg].ParamValue.ToString("X").PadLeft(2, '0') + "}";
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Polarity)
                        {
                            string Polarbitvalue = "+ve";
                            if (msg.iMsgElements[countmsg].ParamValue == 1)
                                Polarbitvalue = "-ve";
                            wrdesc1 += "Pol:" + Polarbitvalue + ",";
                        }
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Depth)
                            wrdesc1 += "Dep:" + msg.iMsgElements[countmsg].ParamValue.ToString() + "}";
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Maximum_Power_Value || msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Reference_Power_Value)
                            wrdesc1 += msg.iMsgElements[countmsg].DecodedVal.ToString() + "W}";
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Proprietary_byte)
                            wrdesc1 += "0x" + msg.iMsgElements[countmsg].ParamValue.ToString("X").PadLeft(2, '0') + "}";
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Re_ping_time)
                            wrdesc1 += " Re-Ping value " + msg.iMsgElements[countmsg].ParamValue.ToString() + "}";
                        if ((msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Reserved) && (msg.iMsgElements[countmsg].ElementDes.Contains("RCS")))
                        {
                            wrdesc1 += "Reserved 0x" + msg.iMsgElements[countmsg].ParamValue.ToString("X").PadLeft(2, '0') + "}";
                        }
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.NCYCLES)
                        {
                            int value = -1;
                            if (msg.iMsgElements[countmsg].DecodedVal == 0)
                                value = 512;
                            else if (msg.iMsgElements[countmsg].DecodedVal == 1)
                                value = 256;
                            else if (msg.iMsgElements[countmsg].DecodedVal == 2)
                                value = 128;
                            else if (msg.iMsgElements[countmsg].DecodedVal == 3)
                                value = 64;
                            else
                                value = (int)msg.iMsgElements[countmsg].DecodedVal;
                            wrdesc1 += $"NCycles {value} ,";
                        }
                    }
                    else if (msg.msgType == MsgType.FOD_Status)
                    {
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Reference_Quality_Factor_Value || msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.FOD_support_data)
                        {
                            wrdesc1 += msg.iMsgElements[countmsg].ParamValue.ToString() + "}";
                        }
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Type)
                        {
                            if (msg.iMsgElements[countmsg].DecodedVal == 0)
                                wrdesc1 += $"{{Qf:";
                            else if (msg.iMsgElements[countmsg].DecodedVal == 1)
                                wrdesc1 += $"{{Rf:";
                            else
                                wrdesc1 += $"{{Type:" + msg.iMsgElements[countmsg].ParamValue.ToString() + ":";
                        }
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Mode)
                        {
                            if (msg.iMsgElements[countmsg].DecodedVal == 0)
                                wrdesc1 += $"{{Qf:";
                            else
                                wrdesc1 += $"{{Mode:" + msg.iMsgElements[countmsg].ParamValue.ToString() + ":";
                        }
                    }
                    else if (msg.msgType == MsgType.Extended_Identification)
                    {
                        if (countmsg == 0)
                            wrdesc1 += "{EXID:0x";
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Extended_Device_Identifier)
                            wrdesc1 += msg.iMsgElements[countmsg].ParamValue.ToString("X");
                        if (countmsg + 1 == msg.iMsgElements.Count())
                            wrdesc1 += "}";
                    }
                    else if (msg.msgType == MsgType.Auxiliary_Data_Control)
                    {
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Request)
                            wrdesc1 += "{" + msg.iMsgElements[countmsg].ElementDes;
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Request_Parameter)
                            wrdesc1 += ": " + msg.iMsgElements[countmsg].ParamValue.ToString() + " bytes}";
                    }
                    else if ((msg.msgType == MsgType.Auxiliary_Data_Transport_1_Even) || (msg.msgType == MsgType.Auxiliary_Data_Transport_1_Odd) || (msg.msgType == MsgType.Auxiliary_Data_Transport_2_Even) || (msg.msgType == MsgType.Auxiliary_Data_Transport_2_Odd) || (msg.msgType == MsgType.Auxiliary_Data_Transport_3_Even) || (msg.msgType == MsgType.Auxiliary_Data_Transport_3_Odd) ||
                        (msg.msgType == MsgType.Auxiliary_Data_Transport_4_Even) || (msg.msgType == MsgType.Auxiliary_Data_Transport_4_Odd) || (msg.msgType == MsgType.Auxiliary_Data_Transport_5_Even) || (msg.msgType == MsgType.Auxiliary_Data_Transport_5_Odd) || (msg.msgType == MsgType.Auxiliary_Data_Transport_6_Even) || (msg.msgType == MsgType.Auxiliary_Data_Transport_6_Odd) ||
                        (msg.msgType == MsgType.Auxiliary_Data_Transport_7_Even) || (msg.msgType == MsgType.Auxiliary_Data_Transport_7_Odd) || (msg.msgType == (MsgType)13222) || (msg.msgType == (MsgType)13223) || (msg.msgType == (MsgType)13286) || (msg.msgType == (MsgType)13287) ||
                        (msg.msgType == (MsgType)13308) || (msg.msgType == (MsgType)13309))
                    {
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Digests)
                            wrdesc1 += "{Digests} ";
                        else if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Get_Certificate)
                            wrdesc1 += "{Get_Certificate} ";
                        else if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Get_Digests)
                            wrdesc1 += "{Get_Digests} ";
                        else if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Challenge)
                            wrdesc1 += "{Challenge} ";
                        else if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Certificate)
                            wrdesc1 += "{Certificate} ";
                        else if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Challenge_Auth)
                            wrdesc1 += "{Challenge_Auth} ";
                        else if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Error)
                            wrdesc1 += "{Error} ";

                    }
                    else if (msg.msgType == MsgType.Data_Stream_Response)
                    {
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Type)
                        {
                            wrdesc1 += "{" + msg.iMsgElements[countmsg].ElementDes + "}";
                        }
                    }
                    else if ((msg.msgType == MsgType.Proprietary_0x18) || ((msg.msgType == MsgType.Proprietary_0x28) && ((QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR) || (QIHelper.QIAppmode == QIAppMode.PP))))
                    {
                        if (msg.msgType == MsgType.Proprietary_0x28)
                        {
                            if (msg.iMsgElements.Count == 3)
                            {
                                if ((msg.iMsgElements[1].ParamValue == 0x0c) && (msg.iMsgElements[2].ParamValue == 0x00))
                                    wrdesc1 = "{Request PP_TX}";
                                else if ((msg.iMsgElements[1].ParamValue == 0x01) && (msg.iMsgElements[2].ParamValue == 0x00) && (QIHelper.QIAppmode == QIAppMode.PP))
                                    wrdesc1 = "{Request PP_ID}";
                                else if (QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR)
                                {
                                    if ((msg.iMsgElements[1].ParamValue == 0x06) && (msg.iMsgElements[2].ParamValue == 0x05))
                                        wrdesc1 = "{PP_SET - PP setting of Power Transfer Phase}";
                                    else if ((msg.iMsgElements[1].ParamValue == 0x06) && (msg.iMsgElements[2].ParamValue == 0x2c))
                                        wrdesc1 = "{PP_SET - PP setting of Proprietary Power Transfer Phase}";
                                    else if ((msg.iMsgElements[1].ParamValue == 0x01) && (msg.iMsgElements[2].ParamValue == 0x00))
                                        wrdesc1 = "{Request Tx Type}";
                                }
                                else
                                {
                                    if ((msg.iMsgElements[1].ParamValue == 0x06) && (msg.iMsgElements[2].ParamValue == 0x05))
                                        wrdesc1 = "{PP_SET - Requesting default power transfer}";
                                    else if ((msg.iMsgElements[1].ParamValue == 0x06) && (msg.iMsgElements[2].ParamValue == 0x2c))
                                        wrdesc1 = "{PP_SET - Requesting Proprietary power transfer FWC 1.0}";
                                    else if ((msg.iMsgElements[1].ParamValue == 0x06) && (msg.iMsgElements[2].ParamValue == 0x69))
                                        wrdesc1 = "{PP_SET - Requesting Proprietary power transfer FWC 2.0}";
                                }
                            }
                        }
                        else if (msg.msgType == MsgType.Proprietary_0x18)
                        {
                            if (msg.iMsgElements.Count == 2)
                            {
                                if ((msg.iMsgElements[1].ParamValue == 0xFF))
                                    wrdesc1 = "{ACK - Response of Receiving FSK Packet}";
                            }
                        }
                    }
                    else if (msg.msgType == MsgType.Extended_Control_Error)
                    {
                        if (msg.iMsgElements.Count == 1)
                        {
                            if (msg.iMsgElements[0].ParamValue > 0)
                                wrdesc1 = "+" + msg.iMsgElements[0].ParamValue.ToString();
                            else
                                wrdesc1 = msg.iMsgElements[0].ParamValue.ToString();
                        }
                    }
                    else if (msg.msgType == MsgType.Get_Request) //Mode3, mode0 of extended ID packet
                    {
                        if (msg.iMsgElements.Count == 3)
                        {
                            if (msg.iMsgElements[2].ParamValue == 0x00)
                                wrdesc1 = "{PTx Extended Idetification}";
                            else if (msg.iMsgElements[2].ParamValue == 0x01)
                                wrdesc1 = "{Reserved}";
                            else if (msg.iMsgElements[2].ParamValue == 0x02)
                                wrdesc1 = "{PTx Inverter Voltage}";
                            else if (msg.iMsgElements[2].ParamValue == 0x03)
                                wrdesc1 = "{PTx Power Loss Accounting Parameters}";
                            else if (msg.iMsgElements[2].ParamValue == 0x04)
                                wrdesc1 = "{PTx Extended Capabilities}";

                            if (msg.iMsgElements[2].ParamValue == 0x05)
                                wrdesc1 = "{PTx Regulation Control Status}";
                            else if (msg.iMsgElements[2].ParamValue == 0x06)
                                wrdesc1 = "{PTx Charge Status}";
                            else if (msg.iMsgElements[2].ParamValue == 0x07)
                                wrdesc1 = "{PTx Estimated K}";
                            else if (msg.iMsgElements[2].ParamValue == 0x08)
                                wrdesc1 = "{PTx Chime Support Parameters v1}";
                            else if (msg.iMsgElements[2].ParamValue >= 0x09 && msg.iMsgElements[2].ParamValue <= 0x1f)
                                wrdesc1 = "Reserved";
                        }
                    }
                    else if (QIHelper.QIAppmode == QIAppMode.MPP && (int)msg.msgType == 16744958) //Proprietary Packet Type
                    {
                        if (msg.iMsgElements.Count == 13)
                        {
                            if ((int)msg.iMsgElements[1].msgDecoded == 2026)
                                wrdesc1 = "{" + msg.iMsgElements[1].ElementDes + "}";
                        }
                    }
                    else if ((int)msg.msgType == 16734209)
                    {
                        var msgelementq = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Received_Power_Value);
                        if (msgelementq != null)
                            wrdesc1 = "{" + msgelementq.DecodedVal.ToString() + "W}";
                    }
                    else if ((int)msg.msgType == 0xFFA8)
                    {
                        if (msg.iMsgElements[countmsg].msgDecoded == MsgDecodedEnum.Received_Power_Value)
                            wrdesc1 += $" {{Received Power Value : " + msg.iMsgElements[countmsg].DecodedVal.ToString() + "W}";
                    }
                    if (wrdesc != "")
                        unwrdmsgelement.sRawData = wrdesc;
                    else
                        unwrdmsgelement.sRawData = "0x" + msg.iMsgElements[countmsg].ParamValue.ToString("X").ToUpper().PadLeft(2, '0');
                    wrmsgelement.Childelement.Add(unwrdmsgelement);
                    if (msg.iMsgElements[countmsg].bitOrderIndex != "")
                        bitOrderindex = msg.iMsgElements[countmsg].bitOrderIndex.Substring(3, 1);
                    if (bitOrderindex == "0")
                        unwrmsgelement.Childelement.Add(wrmsgelement);

                }

                if (wrdesc1 == "")
                {
                    if (msg.msgType.ToString().Contains("FSK_Error"))
                        wrdesc = msg.MsgDesc;
                    else if (msg.msgType != MsgType.attach)
                        msg.MsgDesc = wrdesc;
                    else
                        wrdesc = ", " + msg.MsgDesc;
                }
                else
                    msg.MsgDesc = wrdesc1;

                wrmsgelement = new HeaderElement();
                wrmsgelement.sFieldType = "Checksum";
                wrmsgelement.sBitIndex = "[7:0]";
                wrmsgelement.sDecodedValue = msg.Checksum.ToString();
                wrmsgelement.sDescription = "Checksum";
                wrmsgelement.sRawData = "0x" + msg.Checksum.ToString("X").ToUpper().PadLeft(2, '0');
                unwrmsgelement.Childelement.Add(wrmsgelement);
                bool IsFTX = false; 
                if ((msg.msgCategory == MsgCategory.FW_Assertion) || (msg.msgType == MsgType.attach) || (msg.msgType == MsgType.detach))
                    IsFTX = true;

                if (wrdesc1 == "")
                    FWAppObj.FWHost.RTDataManager.AddQIMsgPkt(new QIPktData(msg.GlobalPktIndex, msg.dStartTick, msg.dStopTick, msg.IsTesterMsg, mstype, PhaseColorString, wrdesc, unwrmsgelement, IsFTX), IsOffline);
                else
                    FWAppObj.FWHost.RTDataManager.AddQIMsgPkt(new QIPktData(msg.GlobalPktIndex, msg.dStartTick, msg.dStopTick, msg.IsTesterMsg, mstype, PhaseColorString, wrdesc1, unwrmsgelement, IsFTX), IsOffline);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "SnifferDataRead()-> " + ex?.ToString());
            }
        }

        /// <summary>
        /// convert the Assersion messages into IM messages
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="msgind"></param>
        public void SnifferDataRead(AssersionMsg msg, int msgind)
        {
            try
            {
                string rawdatastr = @" Raw value:";
                for (int i = 0; i < msg.PktByteList.Count; i++)
                {
                    rawdatastr += "0x" + msg.PktByteList[i].ToString("X").PadLeft(2, '0') + ",";
                }
                if (!QIHelper.EnableMaskingpackets)
                {
                    if ((FWAppObj.FWHost.PacketDataManager.EnableOnlySSvaluepacket) && (msg.msgType != MsgType.QILoopPhaseShift))
                        return;
                }

                long StartTick, StopTick;
                StartTick = msg.dStartTick;
                StopTick = msg.dStopTick;// it will be the same if no stop time avialble

                HeaderElement unwrmsgelement = new HeaderElement();
                HeaderElement wrmsgelement = new HeaderElement();
                string phasestring1 = "";
                string MsgDesc = msg.msgType.ToString();
                unwrmsgelement.sFieldType = msg.msgType.ToString();
                unwrmsgelement.sFieldType += rawdatastr;
                string wrdesc1 = "";
                if (msg.msgType == MsgType.SysStatus)
                {
                    MsgDesc = msg.testStatus.ToString();
                }
                else if (msg.msgType == MsgType.TestExeSteps)
                {
                    MsgDesc = " TestExecution: 0x" + msg.iTestID.ToString("X").PadLeft(2, '0').ToUpper() + "; ";
                    MsgDesc += "SubID:0x" + msg.iSubTestID.ToString("X").PadLeft(2, '0').ToUpper() + "; ";
                    MsgDesc += "Step:" + msg.iTestNo.ToString() + "; ";

                    MsgDesc += msg.testAction == TestAction.Undefined ? "" : msg.testAction.ToString() + "; ";
                    if (msg.testAction >= TestAction.PowerOnDut && msg.testAction <= TestAction.OpflexCaseChanged)
                        MsgDesc = msg.testAction.ToString();
                }
                else if (msg.msgType == MsgType.E_Load)
                {
                    MsgDesc = "";
                    if (!QIHelper.EnableMaskingpackets)
                    {
                        if (msg.EloadValue == 0)
                        {
                            if (!FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AppMode))
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Eload msg of " + msg.msgType.ToString() + "Elaod value: " + msg.EloadValue.ToString() + ": RawData: " + rawdatastr);
                            return;
                        }
                    }
                    if (msg.pheripheralSet == HW_PheripheralSet.RLOAD_BOX)
                    {
                        MsgDesc = msg.pheripheralSet.ToString() + " " + msg.MsgDesc;
                    }
                    else
                    {
                        phasestring1 = "";
                        if (msg.phaseType != Phase_Type.NonFODDeviceid)
                        {
                            string phasestr = "";
                            if (msg.phaseType == Phase_Type.Ping_Phase && msg.msgType != MsgType.attach)
                                phasestr = "Ping";
                            else if (msg.phaseType == Phase_Type.Identification_And_Configuration_Phase)
                                phasestr = "ID&CFG";
                            else if (msg.phaseType == Phase_Type.Power_transfer_Phase)
                                phasestr = "PT";
                            else if (msg.phaseType == Phase_Type.Negotiation_phase)
                                phasestr = "Nego";
                            else if (msg.phaseType == Phase_Type.Calibration_Phase)
                                phasestr = "Calib";
                            else if (msg.phaseType == Phase_Type.Renegotiation_phase)
                                phasestr = "ReNego";

                            if (phasestr != "")
                                phasestring1 = phasestr;
                        }

                        MsgDesc = MsgDesc + msg.pheripheralSet.ToString() + " ";
                        if (QIHelper.IsLoadHandleEnabled && msg.pheripheralSet == HW_PheripheralSet.LOAD_CELL)
                        {
                            if (QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR)
                                MsgDesc = MsgDesc + msg.EloadValue.ToString() + "mA";
                            else
                            {
                                if (!QIHelper.IsCalibrationPhaseCompleted)
                                    MsgDesc = MsgDesc + msg.EloadValue.ToString() + " Ohms";
                                else
                                    MsgDesc = MsgDesc + msg.EloadValue.ToString() + "mA";
                            }
                        }
                        else
                        {
                            if ((QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR || QIHelper.QIAppmode == QIAppMode.PP || QIHelper.QIAppmode == QIAppMode.MPP) && msg.pheripheralSet == HW_PheripheralSet.LOAD_CELL && (msg.eloadMode == EloadMode.CC_Mode))
                            {
                                if (QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR && msg.EloadValue == 820)
                                    MsgDesc = MsgDesc + msg.EloadValue.ToString() + "ohms";
                                else
                                    MsgDesc = MsgDesc + msg.EloadValue.ToString() + "mA";
                            }
                            else
                                MsgDesc = MsgDesc + msg.EloadValue.ToString() + "ohms";
                        }

                    }
                }
                else if (msg.msgType == MsgType.ActualFrequency)
                {
                    if (msg.MsgDesc.Contains("Depth:"))
                    {
                        MsgDesc = msg.MsgDesc;
                        phasestring1 = "";
                    }
                    else
                    {
                        MsgDesc = "Fop: ";
                        wrdesc1 = msg.F_operatingFreq_kHz.ToString("##0.0#") + " KHz" + $", DutyCycle: {msg.dutyCycle}%";
                        phasestring1 = "";
                    }
                }
                else if (msg.msgType == MsgType.InterruptAssertionValue)
                {
                    MsgDesc = msg.MsgInterruptDesc.ToString() + " : ";
                }
                else if (msg.msgType == MsgType.SMPS_PSUPY)
                {
                    MsgDesc = MsgType.SMPS_PSUPY.ToString();
                    wrdesc1 = msg.RectVoltofSS.ToString() + " V ";
                    phasestring1 = "";

                }
                else if (msg.msgType == MsgType.QILoopPhaseShift)
                {
                    MsgDesc = MsgType.QILoopPhaseShift.ToString();
                    wrdesc1 = msg.RectVoltofSS.ToString();
                    phasestring1 = "";
                }
                else if (msg.msgType == MsgType.Auth_Pkt)
                {
                    if (msg.AuthPktType == Auth_Pkt_Type.Resp)
                    {
                        MsgDesc = msg.AuthPktType.ToString();
                        if (msg.AuthStat == Auth_Status.In_Cache_HashMatch)
                            wrdesc1 = $" in cache";
                        else
                            wrdesc1 = $" not in cache";
                        phasestring1 = "";
                    }
                    else
                    {
                        MsgDesc = msg.AuthPktType.ToString();
                        wrdesc1 = $" -" + msg.AuthStat.ToString();
                        phasestring1 = "";
                    }
                }
                else if (msg.msgType == MsgType.FaultCondition)
                {
                    MsgDesc = msg.msgType.ToString();
                    wrdesc1 = $" -" + msg.MsgDesc.ToString();
                    phasestring1 = "";
                }
                else if (msg.msgType == (MsgType.Rectifi_VI_Value))
                {
                    MsgDesc = "Rectified";
                    wrdesc1 = $" -" + msg.MsgDesc.ToString();
                    phasestring1 = "";
                }
                else if (msg.msgType == (MsgType.Rectifi_Power))
                {
                    MsgDesc = msg.MsgDesc;
                    wrdesc1 = "";
                    phasestring1 = "";
                }
                else if (msg.msgType == (MsgType.CalibrationStatus))
                {
                    MsgDesc = msg.MsgDesc;
                    wrdesc1 = "";
                    phasestring1 = "";
                }
                else if (msg.msgType == (MsgType.VoltageAdjust))
                {
                    wrdesc1 = msg.MsgDesc;
                    phasestring1 = "";
                }
                else if (msg.msgType == (MsgType.PowerLoss_Offset))
                {
                    wrdesc1 = msg.MsgDesc;
                    phasestring1 = "";
                }
                else if (msg.msgType == (MsgType.TX_Rx_PowerLoss))
                {
                    wrdesc1 = msg.MsgDesc;
                    phasestring1 = "";
                }
                else if (msg.msgType == (MsgType.IRQ_ILIM))
                {
                    wrdesc1 = msg.MsgDesc;
                    phasestring1 = "";
                }
                else if (msg.msgType == (MsgType.QscopeTrigger_StatusPAcket))
                {
                    wrdesc1 = msg.MsgDesc;
                    phasestring1 = "";
                }
                else if (msg.msgType == MsgType.TestData)
                {
                    wrdesc1 = msg.MsgDesc;
                }
                if (msg.dStopTick == 0)
                    msg.dStopTick = msg.dStartTick;
                if (msgind < 0)
                    msg.GlobalPktIndex = m_iMsgCnt;
                else
                    msg.GlobalPktIndex = msgind;
                ++m_iMsgCnt;
                wrmsgelement.sFieldType = phasestring1;
                unwrmsgelement.Childelement.Add(wrmsgelement);
                bool IsFTx = false; // Just to indicate if Packet is the Last one for the FTx timeline else set false it will CREATE a newLine in timeline list
                if (msg.msgCategory == MsgCategory.FW_Assertion)
                    IsFTx = true;
                FWAppObj.FWHost.RTDataManager.AddQIMsgPkt(new QIPktData(msg.GlobalPktIndex, msg.dStartTick, msg.dStopTick, true, MsgDesc, phasestring1, wrdesc1, unwrmsgelement, IsFTx), IsOffline);
            }
            catch (Exception)
            {
            }


        }

        #endregion


       /// <summary>
       /// extract number of zero bytes
       /// </summary>
       /// <param name="iStIndex"></param>
       /// <param name="iPaddedZeroCount"></param>
       /// <returns></returns>
        public Boolean FindNumberOfPaddedZero(UInt32 iStIndex, out UInt32 iPaddedZeroCount)
        {
            Boolean bRetVal = false;
            iPaddedZeroCount = 0;
            try
            {

                iPaddedZeroCount = (iStIndex >> 8);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DFUI, "CClineStreamerData : FindNumberOfPaddedZero() - " + ex.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// scope packet logic
        /// </summary>
        /// <returns></returns>
        public void ResetMsgList()
        {
            FWAppObj.FWHost.PacketDataManager.ResetMessages(); 

        }

        /// <summary>
        /// Reset the mesage count
        /// </summary>
        public void ResetAllMsgCount()
        {
            m_iMsgCnt = 0;
            ResetTestCaseMsgCount();
            ResetSubtestCaseMsgCount();
        }

        /// <summary>
        /// reset the subtext message count
        /// </summary>
        public void ResetSubtestCaseMsgCount()
        {
            isubtestCasemsgind_Qimsg = 0;
            isubtestCasemsgind_Assertion = 0;
        }
        /// <summary>
        /// reset test case message count
        /// </summary>
        public void ResetTestCaseMsgCount()
        {
            iQImsgind = 0;
            iFWmsgind = 0;
            AuthmsgInd = 0;
        }
        /// <summary>
        /// Update the phase depend on the Qi message its logic is defined in qi specfication.
        /// </summary>
        /// <param name="qIMsg"></param>
        public void UpdatePhase(QIMsg qIMsg)
        {
            if ((qIMsg.msgType == MsgType.attach) || (qIMsg.msgType == MsgType.Signal_Strength))
                qIMsg.phaseType = Phase_Type.Ping_Phase;
            else if ((qIMsg.msgType == MsgType.End_Power_Transfer) || (qIMsg.msgType == MsgType.Control_Error) || (qIMsg.msgType == MsgType._8_bit_Received_Power) || (qIMsg.msgType == MsgType.Rectified_Power) || (qIMsg.msgType == MsgType.Charge_Status)
                || (qIMsg.msgType == MsgType.Renegotiate) || (qIMsg.msgType == MsgType._24_bit_Received_Power) || (qIMsg.msgType == MsgType._16_bit_Received_Power) || (qIMsg.msgType == MsgType.Auxiliary_Data_Control)
                || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_1_Even) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_1_Odd) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_2_Even) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_2_Odd) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_3_Even) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_3_Odd)
                || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_4_Even) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_4_Odd) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_5_Even) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_5_Odd) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_6_Even) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_6_Odd)
                || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_7_Even) || (qIMsg.msgType == MsgType.Auxiliary_Data_Transport_7_Odd) || (qIMsg.msgType == (MsgType)13222) || (qIMsg.msgType == (MsgType)13223) || (qIMsg.msgType == (MsgType)13286) || (qIMsg.msgType == (MsgType)13287)
                || (qIMsg.msgType == (MsgType)13308) || (qIMsg.msgType == (MsgType)13309) || (qIMsg.msgType == MsgType.Data_Stream_Response))
            {
                if (QIHelper._dutProfile == DutProfile.NONE)
                    qIMsg.phaseType = Phase_Type.Power_transfer_Phase;
                else
                {
                    if (QIHelper.IsRenegotiationPhaseCompleted)
                    {
                        if ((!QIHelper.IsCalibrationPhaseCompleted) && ((qIMsg.msgType == MsgType.Control_Error) || (qIMsg.msgType == MsgType._24_bit_Received_Power) || (qIMsg.msgType == MsgType._16_bit_Received_Power)))
                        {
                            CoilType coilType = FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate;
                            if ((coilType == CoilType.TPR_1F) || (coilType >= CoilType.TPR_7 && coilType <= CoilType.TPR_MP3) || (coilType == CoilType.TPR_THERMAL_15W) || (coilType == CoilType.TPR_MP4))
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
            else if ((qIMsg.msgType == MsgType.Specific_Request) || (qIMsg.msgType == MsgType.General_Request) || (qIMsg.msgType == MsgType.FOD_Status) || (qIMsg.msgType == MsgType.WPID_LSB) || (qIMsg.msgType == MsgType.WPID_MSB)
                || (qIMsg.msgType == MsgType.ACK) || (qIMsg.msgType == MsgType.NAK) || (qIMsg.msgType == MsgType.ND) || (qIMsg.msgType == MsgType.ATN)
                || (qIMsg.msgType == MsgType.Power_Transmitter_Identification) || (qIMsg.msgType == MsgType.Power_Transmitter_Data_Not_Available) || (qIMsg.msgType == MsgType.Power_Transmitter_Capability) || (qIMsg.msgType == MsgType.Power_Transmitter_Extended_Capability)
                || ((int)qIMsg.msgType >= 228 && (int)qIMsg.msgType <= 242)
                || (qIMsg.msgType == MsgType.Reserved_1A) || (qIMsg.msgType == MsgType.Reserved_1B) || (qIMsg.msgType == MsgType.Reserved_1C) || (qIMsg.msgType == MsgType.Reserved_1D) || (qIMsg.msgType == MsgType.Reserved_1E) || (qIMsg.msgType == MsgType.Reserved_1F))
            {
                if (QIHelper.IsRenegotiationPhaseCompleted)
                    qIMsg.phaseType = Phase_Type.Negotiation_phase;
                else
                    qIMsg.phaseType = Phase_Type.Renegotiation_phase;
            }
            else if ((qIMsg.msgType == MsgType.Identification) || (qIMsg.msgType == MsgType.Configuration) || (qIMsg.msgType == MsgType.Extended_Identification) || (qIMsg.msgType == MsgType.Power_Control_Hold_off)
                || (qIMsg.msgType == MsgType.Proprietary_0x18) || (qIMsg.msgType == MsgType.Proprietary_0x19) || (qIMsg.msgType == MsgType.Proprietary_0x28) || (qIMsg.msgType == MsgType.Proprietary_0x29) || (qIMsg.msgType == MsgType.Proprietary_0x38) || (qIMsg.msgType == MsgType.Proprietary_0x48)
                || (qIMsg.msgType == MsgType.Proprietary_0x58) || (qIMsg.msgType == MsgType.Proprietary_0x68) || (qIMsg.msgType == MsgType.Proprietary_0x78) || (qIMsg.msgType == MsgType.Proprietary_0x84) || (qIMsg.msgType == MsgType.Proprietary_0xA4) || (qIMsg.msgType == MsgType.Proprietary_0xC4)
                || (qIMsg.msgType == MsgType.Proprietary_0xE2))
            {
                qIMsg.phaseType = Phase_Type.Identification_And_Configuration_Phase;
            }
            else if ((qIMsg.msgType == MsgType.detach))
            {
                qIMsg.phaseType = Phase_Type.NotSet;
            }
            QIHelper.BSUTCurrentPhase = qIMsg.phaseType;
            // Reset the phase when ever the calibration is completed
            if (QIHelper.IsCalibrationPhaseCompleted && (QIHelper._dutProfile != DutProfile.NONE))
                QIHelper.BSUTCurrentPhase = Phase_Type.Power_transfer_Phase;

        }
        /// <summary>
        /// update phases for MPP packet
        /// </summary>
        /// <param name="qIMsg"></param>
        public void Update_MPP_Phase(QIMsg qIMsg)
        {
            if ((qIMsg.msgType == MsgType.attach) || (qIMsg.msgType == MsgType.Signal_Strength))
                qIMsg.phaseType = Phase_Type.Ping_Phase;
            else if ((qIMsg.msgType == MsgType.Identification) || (qIMsg.msgType == MsgType.Configuration) || (qIMsg.msgType == MsgType.MPP_Extended_Identification)
                || (qIMsg.msgType == MsgType.Extended_Identification) || (qIMsg.msgType == MsgType.Power_Control_Hold_off))
                qIMsg.phaseType = Phase_Type.Identification_And_Configuration_Phase;
            else if ((qIMsg.msgType == MsgType.Specific_Request) || (qIMsg.msgType == MsgType.Get_Request) || (qIMsg.msgType == MsgType.Extended_Power_Receiver_Capabilities)
                || (qIMsg.msgType == MsgType.Power_Loss_Accounting_Parameters_Extended) || (qIMsg.msgType == MsgType.Report) || (qIMsg.msgType == MsgType.Power_Loss_Accounting) || (qIMsg.msgType == MsgType.Power_Loss_Accounting_Parameters))
            {
                if (QIHelper.IsCloakPhaseEntered && ((qIMsg.msgType == MsgType.Get_Request) || (qIMsg.msgType == MsgType.Report)))
                    qIMsg.phaseType = Phase_Type.MPP_CloakPhase;
                else if (!QIHelper.isMPPNegPhaseCompleted)
                    qIMsg.phaseType = Phase_Type.Negotiation_phase;
                else
                    qIMsg.phaseType = Phase_Type.MPP_Neg_PT;
            }
            else if ((qIMsg.msgType == MsgType.End_Power_Transfer) || (qIMsg.msgType == MsgType.Extended_Control_Error) || (qIMsg.msgType == MsgType.Simultaneous_Data_Stream_Response) || (qIMsg.msgType == MsgType.Simultaneous_Auxilory_Data_Control) ||
                (qIMsg.msgType == MsgType.Enabled_Data_Streams) || (qIMsg.msgType == MsgType.Power_Loss_Accounting_Extended) || (qIMsg.msgType == MsgType.Simultaneous_Auxiliary_Data_Transport_1_even) || (qIMsg.msgType == MsgType.Simultaneous_Auxiliary_Data_Transport_1_odd) ||
                (qIMsg.msgType == MsgType.Simultaneous_Auxiliary_Data_Transport_2_even) || (qIMsg.msgType == MsgType.Simultaneous_Auxiliary_Data_Transport_3_even) || (qIMsg.msgType == MsgType.Simultaneous_Auxiliary_Data_Transport_4_even) || (qIMsg.msgType == MsgType.Simultaneous_Auxiliary_Data_Transport_5_even) || (qIMsg.msgType == MsgType.Simultaneous_Auxiliary_Data_Transport_6_even))
            {
                if (QIHelper.isMPPNegPhaseCompleted || (QIHelper.isMPPRestrictedmode && (qIMsg.msgType == MsgType.End_Power_Transfer)))
                    qIMsg.phaseType = Phase_Type.MPP_Neg_PT;
                else
                    qIMsg.phaseType = Phase_Type.Negotiation_phase;
            }
            else if ((qIMsg.msgType == MsgType.Cloak))
            {
                qIMsg.phaseType = Phase_Type.MPP_CloakPhase;
            }
            else if ((qIMsg.msgType == MsgType.Control_Error) || (qIMsg.msgType == MsgType._8_bit_Received_Power) || (qIMsg.msgType == MsgType._16_bit_Received_Power)
                || (qIMsg.msgType == MsgType._24_bit_Received_Power) || (qIMsg.msgType == MsgType.Charge_Status) || (qIMsg.msgType == MsgType.Data_Stream_Response))
            {
                qIMsg.phaseType = Phase_Type.Power_transfer_Phase;
            }
            else if ((qIMsg.msgType == MsgType.ACK) || (qIMsg.msgType == MsgType.NAK) || (qIMsg.msgType == MsgType.ATN) || (qIMsg.msgType == MsgType.ND))
            {
                if (QIHelper.IsCloakPhaseEntered && ((qIMsg.msgType == MsgType.ACK) || (qIMsg.msgType == MsgType.NAK)))
                    qIMsg.phaseType = Phase_Type.MPP_CloakPhase;
                else
                {
                    if (QIHelper.isMPPNegPhaseCompleted)
                        qIMsg.phaseType = Phase_Type.MPP_Neg_PT;
                    else
                        qIMsg.phaseType = Phase_Type.Negotiation_phase;
                }
            }
            else if ((qIMsg.msgType == MsgType.MPP_ACK))
            {
                if (QIHelper.isMPPRestrictedmode)
                    qIMsg.phaseType = Phase_Type.Power_transfer_Phase;
                else
                    qIMsg.phaseType = Phase_Type.Identification_And_Configuration_Phase;
            }
            else if ((qIMsg.msgType == MsgType.Renegotiate))
            {
                qIMsg.phaseType = Phase_Type.Renegotiation_phase;
            }
            QIHelper.BSUTCurrentPhase = qIMsg.phaseType;
        }

        /// <summary>
        /// update message into the phase manager
        /// </summary>
        /// <param name="qIMsg"></param>
        public void updatePhasestoList(QIMsg qIMsg)
        {
            try
            {
            QIPhaseControl CurrentPhase = null;
            
                if (FWAppObj.FWHost.PacketDataManager.QIPhaseList.Count > 0)
                {
                    // get the last phase in list for comparisons
                    CurrentPhase = FWAppObj.FWHost.PacketDataManager.QIPhaseList.Last();
                }
                else
                    CurrentPhase = new QIPhaseControl();

                // Compare the phase for the given packet message
                if ((CurrentPhase.PhaseType == qIMsg.phaseType) && (qIMsg.msgType != MsgType.attach))
                {
                    // same phase to add message to existing phase
                    CurrentPhase.qIMsgs.Add(qIMsg);
                }
                else
                {
                    // different phase. create new phase and add message to it.
                    CurrentPhase = new QIPhaseControl();
                    CurrentPhase.PhaseType = qIMsg.phaseType;
                    CurrentPhase.qIMsgs.Add(qIMsg);
                    FWAppObj.FWHost.PacketDataManager.AddPhase(CurrentPhase);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "updatePhasestoList()" + ex?.ToString());
            }
        }

        /// <summary>
        /// Loads the given messages into the packet data manager ordered by packet index
        /// </summary>
        /// <param name="qIMsgs"></param>
        /// <param name="assersions"></param>
        public void UpdateDecodeEngine(List<QIMsg> qIMsgs, List<AssersionMsg> assersions)
        {
            try
            {
                FWAppObj.FWHost.PacketDataManager.ResetMessages();
                FWAppObj.FWHost.PacketDataManager.MsgList.AddRange(qIMsgs);
                FWAppObj.FWHost.PacketDataManager.MsgList.AddRange(assersions);
                FWAppObj.FWHost.PacketDataManager.MsgList.RemoveAll(x => x == null);
                FWAppObj.FWHost.PacketDataManager.MsgList.Sort((a, b) => { return a.GlobalPktIndex.CompareTo(b.GlobalPktIndex); });
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"UpdateDecodeEngine " + ex?.ToString());

            }
        }
        public void JSONfileforPackets(string TestName)
        {
            string ProcFileLoc = FWAppObj.FWHost.AppDataFolder + @"Report\UnitTestFiles\";

            if (!Directory.Exists(ProcFileLoc))
                Directory.CreateDirectory(ProcFileLoc);
            string TestFileLoc = ProcFileLoc + TestName + @"\";
            if (!Directory.Exists(TestFileLoc))
                Directory.CreateDirectory(TestFileLoc);

            string strFilename = "_QImsgs.json";
            using (StreamWriter file = new StreamWriter(TestFileLoc + strFilename, false))
            {
                string output = JsonConvert.SerializeObject(FWAppObj.FWHost.PacketDataManager.QImsgList);
                file.WriteLine(output);
            }

            strFilename = "_Assertionmsgs.json";
            using (StreamWriter file = new StreamWriter(TestFileLoc + strFilename, false))
            {
                string output = JsonConvert.SerializeObject(FWAppObj.FWHost.PacketDataManager.FWAssersionList);
                file.WriteLine(output);
            }
        }

        public bool UpdateMPP_MsgType(QIMsg msg, byte header, byte selector)
        {
            bool ismpppkt = false;
            if ((header == 0x18))
            {
                if ((byte)((selector >> 4) & 0x0f) == 0)
                {
                    msg.msgType = MsgType.Cloak;
                    ismpppkt = true;
                }
            }
            else if ((header == 0x19))
            {
                msg.msgType = MsgType.Extended_Control_Error;
                ismpppkt = true;
            }
            else if ((header == 0x20) && ((selector == 0xf0) || ((selector >= 242) && (selector <= 248))))
            {
                msg.msgType = MsgType.Specific_Request;
                ismpppkt = true;
            }
            else if ((header == 0x28) && (selector == 0x00))
            {
                msg.msgType = MsgType.Get_Request;
                ismpppkt = true;
            }
            else if ((header == 0x26))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_1_even;
                ismpppkt = true;
            }
            else if ((header == 0x27))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_1_odd;
                ismpppkt = true;
            }
            else if ((header == 0x36))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_2_even;
                ismpppkt = true;
            }
            else if ((header == 0x37))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_2_odd;
                ismpppkt = true;
            }
            else if ((header == 0x46))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_3_even;
                ismpppkt = true;
            }
            else if ((header == 0x47))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_3_odd;
                ismpppkt = true;
            }
            else if ((header == 0x56))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_4_even;
                ismpppkt = true;
            }
            else if ((header == 0x57))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_4_odd;
                ismpppkt = true;
            }
            else if ((header == 0x66))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_5_even;
                ismpppkt = true;
            }
            else if ((header == 0x67))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_5_odd;
                ismpppkt = true;
            }
            else if ((header == 0x76))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_6_even;
                ismpppkt = true;
            }
            else if ((header == 0x77))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_6_odd;
                ismpppkt = true;
            }
            else if ((header == 0x29))
            {
                msg.msgType = MsgType.Enabled_Data_Streams;
                ismpppkt = true;
            }
            else if ((header == 0x38) && (selector == 0xff))
            {
                msg.msgType = MsgType.Ping;
                ismpppkt = true;
            }
            else if ((header == 0x38) && (selector == 0x00))
            {
                msg.msgType = MsgType.Simultaneous_Data_Stream_Response;
                ismpppkt = true;
            }
            else if ((header == 0x48) && (selector == 0x00))
            {
                msg.msgType = MsgType.Simultaneous_Auxilory_Data_Control;
                ismpppkt = true;
            }
            else if ((header == 0x58))
            {
                selector = (byte)((selector >> 5) & 0x07);
                if (selector == 0)
                    msg.msgType = (MsgType)16734208; // no mode value in packet,so directly putting the FCLR address instead of enumerator type
                else if (selector == 0x01)
                    msg.msgType = MsgType.Power_Loss_Accounting;
                ismpppkt = true;
            }
            else if ((header == 0x78) && (selector == 0x00))
            {
                msg.msgType = MsgType.Power_Loss_Accounting_Parameters;
                ismpppkt = true;
            }
            else if ((header == 0x81) && (selector == 0xfe))
            {
                msg.msgType = MsgType.MPP_Extended_Identification;
                ismpppkt = true;
            }
            else if ((header == 0x84) && (selector == 0))
            {
                msg.msgType = MsgType.Extended_Power_Receiver_Capabilities;
                ismpppkt = true;
            }
            else if ((header == 0x86))
            {
                msg.msgType = MsgType.Power_Loss_Accounting_Parameters_Extended;
                ismpppkt = true;
            }
            else if ((header == 0x71))
            {
                msg.msgType = MsgType.Identification;
                ismpppkt = true;
            }

            return ismpppkt;
        }

        public bool UpdateMpp_PTxPktHeader(QIMsg msg, byte header, byte selector)
        {
            bool ismpppkt = false;
            if ((header == 0x1e))
            {
                ismpppkt = true;
                selector &= 0xF0;
                if (selector == 0x00)
                    msg.msgType = (MsgType)16717824; // PTA_HEADER
                else if (selector == 0x30)
                    msg.msgType = (MsgType)16719363; // Updated as GP_Cap
                else
                    ismpppkt = false;
                    
            }
            else if ((header == 0x1f))
            {
                msg.msgType = MsgType.Charge_Status;
                ismpppkt = true;
            }
            else if ((header == 0x2e) && (selector == 0x00))
            {
                msg.msgType = MsgType.Get_Request;
                ismpppkt = true;
            }
            else if ((header == 0x2f))
            {
                msg.msgType = MsgType.Enabled_Data_Streams;
                ismpppkt = true;
            }
            else if ((header == 0x3f))
            {
                ismpppkt = true;
                if (selector == 0x00)
                    msg.msgType = MsgType.Inverter_Voltage;
                else if (selector == 0x01)
                    msg.msgType = MsgType.Simultaneous_Data_Stream_Response;
                else if (selector == 0x02)
                    msg.msgType = MsgType.Estimated_K;
                else if (selector == 0xff)
                    msg.msgType = MsgType.Pong;
                else
                    ismpppkt = false;
            }
            else if ((header == 0x4F) && (selector == 0x00))
            {
                msg.msgType = MsgType.Simultaneous_Auxilory_Data_Control;
                ismpppkt = true;
            }
            else if ((header == 0x5f))
            {
                msg.msgType = MsgType.Power_Loss_Accounting_Parameters;
                ismpppkt = true;
            }
            else if ((header == 0x8f))
            {
                ismpppkt = true;
                selector &= 0xF0;
                if (selector == 0x00)
                    msg.msgType = MsgType.Extended_Power_Transmitter_Identification;
                else if (selector == 0x10)
                    msg.msgType = MsgType.Extended_Power_Transmitter_Extended_Capabilities;
                else
                    ismpppkt = false;
            }
            else if ((header == 0x26))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_1_even;
                ismpppkt = true;
            }
            else if ((header == 0x27))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_1_odd;
                ismpppkt = true;
            }
            else if ((header == 0x36))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_2_even;
                ismpppkt = true;
            }
            else if ((header == 0x37))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_2_odd;
                ismpppkt = true;
            }
            else if ((header == 0x46))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_3_even;
                ismpppkt = true;
            }
            else if ((header == 0x47))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_3_odd;
                ismpppkt = true;
            }
            else if ((header == 0x56))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_4_even;
                ismpppkt = true;
            }
            else if ((header == 0x57))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_4_odd;
                ismpppkt = true;
            }
            else if ((header == 0x66))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_5_even;
                ismpppkt = true;
            }
            else if ((header == 0x67))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_5_odd;
                ismpppkt = true;
            }
            else if ((header == 0x76))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_6_even;
                ismpppkt = true;
            }
            else if ((header == 0x77))
            {
                msg.msgType = MsgType.Simultaneous_Auxiliary_Data_Transport_6_odd;
                ismpppkt = true;
            }

            return ismpppkt;
        }

        public bool UpdateMPP_MsgTypeV2(QIMsg msg, byte header, byte selector)
        {
            /*
                0x18	0b000 0x00 241	GPAP_MODE_HEADER	3.2
                0x18	0b000 0x01 241	GPAP_MODE_HEADER	3.2
            */
            bool ismpppkt = false;
            if ((header == 0x18))
            {
                if (selector == 0)
                {    
                    msg.msgType = MsgType.Cloak;
                    ismpppkt = true;
                }
                else if (selector == 1)
                {
                    msg.msgType = MsgType.Power_Role_Swap_Request;
                    ismpppkt = true;
                }
            }
            else if ((header == 0x19))
            {
                msg.msgType = MsgType.Extended_Control_Error;
                ismpppkt = true;
            }
            else if ((header == 0x20) && ((selector == 0xf0) || ((selector >= 242) && (selector <= 248))))
            {
                msg.msgType = MsgType.Specific_Request;
                ismpppkt = true;
            }
            else if ((header == 0x28) && (selector == 0x00))
            {
                msg.msgType = MsgType.Get_Request;
                ismpppkt = true;
            }
            else if ((header == 0x29))
            {
                msg.msgType = MsgType.Enabled_Data_Streams;
                ismpppkt = true;
            }
            else if ((header == 0x38) && (selector == 0xff))
            {
                msg.msgType = MsgType.Ping;
                ismpppkt = true;
            }
            else if ((header == 0x48) && (selector == 0x00))
            {
                msg.msgType = MsgType.Simultaneous_Auxilory_Data_Control;
                ismpppkt = true;
            }
            else if ((header == 0x58) && (selector == 0x00))
            {
                msg.msgType = (MsgType)16734208; // no mode value in packet,so directly putting the FCLR address instead of enumerator type
                ismpppkt = true;
            }
            else if ((header == 0x68))
            {
                msg.msgType = MsgType.Power_Loss_Accounting_Extended;
                ismpppkt = true;
            }
             else if ((header == 0x81) && (selector == 0xfe))
             {
                 msg.msgType = MsgType.MPP_Extended_Identification;
                 ismpppkt = true;
             }
             else if ((header == 0x84) && (selector == 0))
             {
                 msg.msgType = MsgType.Extended_Power_Receiver_Capabilities;
                 ismpppkt = true;
             }
             else if ((header == 0x86))
             {
                 msg.msgType = MsgType.Power_Loss_Accounting_Parameters_Extended;
                 ismpppkt = true;
             }
             else if ((header == 0x71))
             {
                 msg.msgType = MsgType.Identification;
                 ismpppkt = true;
             }

            return ismpppkt;
        }

        public bool UpdateMpp_PTxPktHeader_V2(QIMsg msg, byte header, byte selector)
        {
            /*
                0x1e	0b0011 0x30 241	GP_hdr/GP_Cap	Section4.0
                0x1e	0b0001 0x10 241	MPP	        Section7.2
                0x1e	0b0000 0x00 240	PTA	        Section4.5.2
            */
            bool ismpppkt = false;
            if ((header == 0x1e))
            {
                ismpppkt = true;
                selector &= 0xF0;
                if (selector == 0x00)
                    msg.msgType = (MsgType)16717824; // PTA_HEADER
                else if (selector == 0x10)
                    msg.msgType = MsgType.Power_Role_Swap_Request; //MPP
                else if (selector == 0x30)
                    msg.msgType = (MsgType)16719363; // Updated as GP_Cap
                else if (selector == 0x40)
                    msg.msgType = (MsgType)16719364; // Updated as GP_command
                else
                    ismpppkt = false;
            }
            else if ((header == 0x1f))
            {
                msg.msgType = MsgType.Charge_Status;
                ismpppkt = true;
            }
            else if ((header == 0x2e) && (selector == 0x00))
            {
                msg.msgType = MsgType.Get_Request;
                ismpppkt = true;
            }
            else if ((header == 0x2f))
            {
                msg.msgType = MsgType.Enabled_Data_Streams;
                ismpppkt = true;
            }
            else if ((header == 0x3f))
            {
                ismpppkt = true;
                if (selector == 0x00)
                    msg.msgType = MsgType.Inverter_Voltage;
                else if (selector == 0x01)
                    msg.msgType = MsgType.Simultaneous_Data_Stream_Response;
                else if (selector == 0x02)
                    msg.msgType = MsgType.Estimated_K;
                else if (selector == 0xff)
                    msg.msgType = MsgType.Pong;
                else
                    ismpppkt = false;
            }
            else if ((header == 0x4F) && (selector == 0x00))
            {
                msg.msgType = MsgType.Simultaneous_Auxilory_Data_Control;
                ismpppkt = true;
            }
            else if ((header == 0x5f))
            {
                msg.msgType = MsgType.Report;
                ismpppkt = true;
            }
            else if ((header == 0x8f))
            {
                ismpppkt = true;
                selector &= 0xF0;
                if (selector == 0x00)
                    msg.msgType = MsgType.Extended_Power_Transmitter_Identification;
                else if (selector == 0x10)
                    msg.msgType = MsgType.Extended_Power_Transmitter_Extended_Capabilities;
                else if (selector == 0x20)
                    msg.msgType = MsgType.Power_Loss_Accounting_Parameters;
                else
                    ismpppkt = false;
            }

            return ismpppkt;
        }

        #region Privates

        public MsgType FSK_msg_decoder(byte B)
        {
            MsgType fskMsgType = (MsgType)16748305;
            bool bIsKnownPkt = false;
            if ((B == 0x25) || (B == 0x16) || (B == 0x17) || (B == 0x26) || (B == 0x27) || (B == 0x36) || (B == 0x37) ||
                (B == 0x46) || (B == 0x47) || (B == 0x56) || (B == 0x57) || (B == 0x66) || (B == 0x67) || (B == 0x76) || (B == 0x77))
                bIsKnownPkt = true;
            else if ((B == 0x18) || (B == 0x19) || (B == 0x28) || (B == 0x29) || (B == 0x38) || (B == 0x48) || (B == 0x58) || (B == 0x68) || (B == 0x78) ||
                (B == 0x84) || (B == 0xa4) || (B == 0xc4) || (B == 0xe2))
                bIsKnownPkt = true;
            else if (((B | 0xFF00) == 0xFF02) && ((QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR) || (QIHelper.QIAppmode == QIAppMode.PP)))
                bIsKnownPkt = true;
            else if (((B | 0xFF00) == 0xFF01) && ((QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR) || (QIHelper.QIAppmode == QIAppMode.PP)))
                bIsKnownPkt = true;
            else if (((B | 0xFF00) == 0xFF0A) && (QIHelper.QIAppmode == QIAppMode.PP))
                bIsKnownPkt = true;
            else if (((B | 0xFF00) == 0xFF05) && (QIHelper.QIAppmode == QIAppMode.PP))
                bIsKnownPkt = true;

            if (bIsKnownPkt)
            {
                if ((B | 0xFF00) == 0xFF02)
                    fskMsgType = MsgType.PP_TX;
                else if (QIHelper.QIAppmode == QIAppMode.PP_QUAVILOR)
                {
                    if ((B | 0xFF00) == 0xFF01)
                        fskMsgType = MsgType.Tx_Type;
                }
                else if (QIHelper.QIAppmode == QIAppMode.PP)
                {
                    if ((B | 0xFF00) == 0xFF0A)
                        fskMsgType = MsgType.PP_SET;
                    else if ((B | 0xFF00) == 0xFF01)
                        fskMsgType = MsgType.PP_ID;
                    else if ((B | 0xFF00) == 0xFF05)
                        fskMsgType = MsgType.Charge_stop;
                    else
                        fskMsgType = (MsgType)(B);
                }
                else if (QIHelper.QIAppmode == QIAppMode.TechDevops)
                    fskMsgType = QIHelper.updateTechDevopsMsgTypes(B);
                else
                    fskMsgType = (MsgType)(B);
            }
            else if (((B | 0xFF00) == 0xFF03) || ((B | 0xFF00) == 0xFF02) || ((B | 0xFF00) == 0xFF01) || ((B | 0xFF00) == 0xFF1E))
                fskMsgType = MsgType.FSK_Error; //FSK_Unknown_Error;
            else
                fskMsgType = (MsgType)(B | 0xFF00);

            return fskMsgType;
        }
        

        #endregion

        #region Authentication

        /// <summary>
        /// update authentication messages into the list
        /// </summary>
        /// <param name="qIMsg"></param>
        /// <param name="IsDetach"></param>
        public void UpdateAuthenticationMessages(QIMsg qIMsg, bool IsDetach = false)
        {
            if ((QIHelper._dutProfile != DutProfile.NONE) || (QIHelper.QIAppmode == QIAppMode.PP))
            {
                if (qIMsg != null)
                {
                    if (qIMsg.msgType == MsgType.Auxiliary_Data_Control)
                    {
                        QIMsgElement list = qIMsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Request);
                        if (list != null)
                        {
                            if ((list.ParamValue == 2) || ((list.ParamValue >= 16) && (list.ParamValue <= 31)) || (list.ParamValue == 1))
                            {
                                QIHelper.ADCData = (ADCDataControl)list.ParamValue;

                                authMsgobj = new AuthMsg();
                                authMsgobj.index = AuthmsgInd++;
                            }
                        }
                    }
                    else if (qIMsg.msgType == MsgType.ACK)    // Preliminary check
                    {
                        QIMsg lastadcEndresp = GetLastADCEndResp(qIMsg);
                        if (lastadcEndresp != null)
                        {
                            authMsgobj.QiMsgs.Add(qIMsg);
                            FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Add(GetAuthenticationpkt(authMsgobj));
                            FWAppObj.FWHost.PacketDataManager.AddAuthentication(authMsgobj);
                            authMsgobj = new AuthMsg();
                        }
                    }
                    else if ((qIMsg.msgType == MsgType.Power_Transmitter_Data_Not_Available) && (QIHelper.QIAppmode != QIAppMode.PP))    // Preliminary check
                    {
                        QIMsg lastPtnullresp = GetLastPTNullResp(qIMsg);
                        if (lastPtnullresp != null)
                        {
                            authMsgobj.QiMsgs.Add(qIMsg);
                            FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Add(GetAuthenticationpkt(authMsgobj));
                            FWAppObj.FWHost.PacketDataManager.AddAuthentication(authMsgobj);
                            authMsgobj = new AuthMsg();
                        }
                    }
                    if ((QIHelper.QIAppmode == QIAppMode.PP) && (qIMsg.msgType == MsgType.Auxiliary_Data_Control))   // To handle ADC end response with DSR
                    {
                        QIMsg lastadcEndresp = GetLastADCEndRespwihtDSR(qIMsg);
                        if (lastadcEndresp != null)
                        {
                            authMsgobj.QiMsgs.Add(qIMsg);
                            FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Add(GetAuthenticationpkt(authMsgobj));
                            FWAppObj.FWHost.PacketDataManager.AddAuthentication(authMsgobj);
                            authMsgobj = new AuthMsg();
                        }
                    }
                    if (IsAuthenticationDataPacket(qIMsg.msgType))
                    {
                        if (QIHelper.ADCData == ADCDataControl.securityKeyhandshake) // Auth_Handshake
                        {
                            QIHelper.ADCData = ADCDataControl.None;
                            for (int i = 0; i < qIMsg.iMsgElements.Count; i++)
                            {
                                if (qIMsg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Get_Certificate)
                                {
                                    authMsgobj.AuthMsgType = AuthenticationMsgType.GetCert;
                                    break;
                                }
                                else if (qIMsg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Get_Digests)
                                {
                                    authMsgobj.AuthMsgType = AuthenticationMsgType.GetCertDigest;
                                    break;
                                }
                                else if (qIMsg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Digests)
                                {
                                    authMsgobj.AuthMsgType = AuthenticationMsgType.GET_DIGESTS;
                                    break;
                                }
                                else if (qIMsg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Challenge_Auth)
                                {
                                    authMsgobj.AuthMsgType = AuthenticationMsgType.ChallengeResp;
                                    break;
                                }
                                else if (qIMsg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Challenge)
                                {
                                    authMsgobj.AuthMsgType = AuthenticationMsgType.CHALLENGE;
                                    break;
                                }
                                else if (qIMsg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Certificate)
                                {
                                    authMsgobj.AuthMsgType = AuthenticationMsgType.Cert;
                                    break;
                                }
                                else if (qIMsg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Error)
                                {
                                    authMsgobj.AuthMsgType = AuthenticationMsgType.ERROR;
                                    break;
                                }
                                else if (qIMsg.iMsgElements[i].msgDecoded == MsgDecodedEnum.Reserved)
                                {
                                    authMsgobj.AuthMsgType = AuthenticationMsgType.Digest;
                                    break;
                                }
                            }

                        }
                        else if (QIHelper.ADCData == ADCDataControl.securityKey) // Dummy_security_key
                        {
                            QIHelper.ADCData = ADCDataControl.None;
                            string adcpayload = BitConverter.ToString(qIMsg.PktByteList.ToArray()).Replace("-", "");
                            if (adcpayload.Contains("160000"))
                                authMsgobj.AuthMsgType = AuthenticationMsgType.Pass_Fop_Msg;
                            else if (adcpayload.Contains("760000"))
                                authMsgobj.AuthMsgType = AuthenticationMsgType.Fail_Fop_Msg;
                            else if (qIMsg.PktByteList[1] == 0x00)
                                authMsgobj.AuthMsgType = AuthenticationMsgType.Default_Comms;
                            else
                                authMsgobj.AuthMsgType = AuthenticationMsgType.ADC_Request;
                        }
                        else if (((int)QIHelper.ADCData >= (int)ADCDataControl.others) && ((int)QIHelper.ADCData <= (int)ADCDataControl.security31))
                        {
                            QIHelper.ADCData = ADCDataControl.None;
                            authMsgobj.AuthMsgType = AuthenticationMsgType.NoKey;
                        }
                    }
                    if (authMsgobj.AuthMsgType != AuthenticationMsgType.start)
                    {
                        if (IsAuthenticationDataPacket(qIMsg.msgType) || (qIMsg.msgType == MsgType.Data_Stream_Response) || (qIMsg.msgType == MsgType.Auxiliary_Data_Control))
                        {
                            authMsgobj.QiMsgs.Add(qIMsg);
                        }
                        else if ((qIMsg.msgType == MsgType.ACK) || (qIMsg.msgType == MsgType.NAK) || (qIMsg.msgType == MsgType.ATN) || (qIMsg.msgType == MsgType.ND))
                        {
                            QIMsg lastResp = GetLastADTResp(qIMsg, MsgCategory.Qi_PrxMessageC1);
                            if (lastResp != null)
                            {
                                authMsgobj.QiMsgs.Add(qIMsg);
                                for (int i = 1; i < lastResp.PktByteList.Count - 1; i++)
                                    authMsgobj.Payload.Add(lastResp.PktByteList[i]);
                            }
                        }
                        if (qIMsg.msgType == MsgType.Data_Stream_Response)
                        {
                            QIMsgElement list = qIMsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Type);
                            if ((list != null) && (list.ParamValue == 0xff))
                            {
                                QIMsg lastResp = GetLastADTResp(qIMsg, MsgCategory.Qi_PrxMessageC2);
                                if ((lastResp != null) && (AtomicMessageSequenceQiTPT.AmsEvenOddChain(lastResp)))
                                {
                                    for (int i = 1; i < lastResp.PktByteList.Count - 1; i++)
                                        authMsgobj.Payload.Add(lastResp.PktByteList[i]);
                                }
                            }
                        }
                        if (IsDetach)
                        {
                            FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Add(GetAuthenticationpkt(authMsgobj));
                            FWAppObj.FWHost.PacketDataManager.AddAuthentication(authMsgobj);
                            authMsgobj = new AuthMsg();
                        }

                    }
                }
                else if (IsDetach)
                {
                    FWAppObj.FWHost.RTDataManager.AuthenticationPacketStore.Add(GetAuthenticationpkt(authMsgobj));
                    FWAppObj.FWHost.PacketDataManager.AddAuthentication(authMsgobj);
                    authMsgobj = new AuthMsg();
                }
            }
        }
        /// <summary>
        /// check whether the message type carries authentication data
        /// </summary>
        /// <param name="msgType"></param>
        /// <returns></returns>
        private static bool IsAuthenticationDataPacket(MsgType msgType)
        {
            return (msgType == MsgType.Auxiliary_Data_Transport_1_Even) || (msgType == MsgType.Auxiliary_Data_Transport_1_Odd) || (msgType == MsgType.Auxiliary_Data_Transport_2_Even) || (msgType == MsgType.Auxiliary_Data_Transport_2_Odd) || (msgType == MsgType.Auxiliary_Data_Transport_3_Even) || (msgType == MsgType.Auxiliary_Data_Transport_3_Odd) ||
                (msgType == MsgType.Auxiliary_Data_Transport_4_Even) || (msgType == MsgType.Auxiliary_Data_Transport_4_Odd) || (msgType == MsgType.Auxiliary_Data_Transport_5_Even) || (msgType == MsgType.Auxiliary_Data_Transport_5_Odd) || (msgType == MsgType.Auxiliary_Data_Transport_6_Even) || (msgType == MsgType.Auxiliary_Data_Transport_6_Odd) ||
                (msgType == MsgType.Auxiliary_Data_Transport_7_Even) || (msgType == MsgType.Auxiliary_Data_Transport_7_Odd) || (msgType == (MsgType)13222) || (msgType == (MsgType)13223) || (msgType == (MsgType)13286) || (msgType == (MsgType)13287) ||
                (msgType == (MsgType)13308) || (msgType == (MsgType)13309);
        }
        /// <summary>
        /// get last PT packet response
        /// </summary>
        /// <param name="respmsg"></param>
        /// <returns></returns>
        public QIMsg GetLastPTNullResp(QIMsg respmsg)
        {
            QIMsg lastresp = null;
            if (FWAppObj.FWHost.PacketDataManager.QImsgList.Count > 10)
            {
                for (int i = FWAppObj.FWHost.PacketDataManager.QImsgList.Count - 1; i > (FWAppObj.FWHost.PacketDataManager.QImsgList.Count - 7); i--)
                {
                    if ((FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType == MsgType.Data_Stream_Response) && (respmsg.msgType == MsgType.Power_Transmitter_Data_Not_Available))
                    {
                        lastresp = FWAppObj.FWHost.PacketDataManager.QImsgList[i];
                        break;
                    }
                }
            }
            return lastresp;
        }
        /// <summary>
        /// get last ADC end response 
        /// </summary>
        /// <param name="respmsg"></param>
        /// <returns></returns>
        public QIMsg GetLastADCEndResp(QIMsg respmsg)
        {
            QIMsg lastresp = null;
            if (FWAppObj.FWHost.PacketDataManager.QImsgList.Count > 10)
            {
                for (int i = FWAppObj.FWHost.PacketDataManager.QImsgList.Count - 1; i > (FWAppObj.FWHost.PacketDataManager.QImsgList.Count - 7); i--)
                {
                    if ((FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType == MsgType._16_bit_Received_Power || FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType == MsgType._24_bit_Received_Power) && (respmsg.msgType == MsgType.ACK))
                    {
                        break;
                    }
                    else if ((FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType == MsgType.Auxiliary_Data_Control) && (respmsg.msgType == MsgType.ACK))
                    {
                        QIMsgElement _list = FWAppObj.FWHost.PacketDataManager.QImsgList[i].iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Request);
                        if ((_list != null) && ((_list.ParamValue == 0x00) || (_list.ParamValue == 0x05)))
                        {
                            lastresp = FWAppObj.FWHost.PacketDataManager.QImsgList[i];
                            break;
                        }
                    }
                }
            }
            return lastresp;
        }
        /// <summary>
        /// get last ADC end response with DSr
        /// </summary>
        /// <param name="respmsg"></param>
        /// <returns></returns>
        public QIMsg GetLastADCEndRespwihtDSR(QIMsg respmsg)
        {
            QIMsg lastresp = null;
            if (FWAppObj.FWHost.PacketDataManager.QImsgList.Count > 10)
            {
                for (int i = FWAppObj.FWHost.PacketDataManager.QImsgList.Count - 1; i > (FWAppObj.FWHost.PacketDataManager.QImsgList.Count - 7); i--)
                {
                    if ((FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType == MsgType._16_bit_Received_Power || FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType == MsgType._24_bit_Received_Power) && (respmsg.msgType == MsgType.ACK))
                    {
                        break;
                    }
                    else if ((FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType == MsgType.Data_Stream_Response) && (respmsg.msgType == MsgType.Auxiliary_Data_Control))  // adc end running respond along with FSKerror gives DSR error
                    {
                        QIMsgElement _list = respmsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Request);
                        if ((_list != null) && ((_list.ParamValue == 0x00) || (_list.ParamValue == 0x05)))
                        {
                            lastresp = FWAppObj.FWHost.PacketDataManager.QImsgList[i];
                            break;
                        }
                    }
                }
            }
            return lastresp;
        }
        /// <summary>
        /// get last authentication response
        /// </summary>
        /// <param name="respmsg"></param>
        /// <param name="msgCategory"></param>
        /// <returns></returns>
        public QIMsg GetLastADTResp(QIMsg respmsg, MsgCategory msgCategory)
        {
            QIMsg lastresp = null;
            if (FWAppObj.FWHost.PacketDataManager.QImsgList.Count > 10)
            {
                for (int i = FWAppObj.FWHost.PacketDataManager.QImsgList.Count - 1; i > (FWAppObj.FWHost.PacketDataManager.QImsgList.Count - 7); i--)
                {
                    if ((FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType == MsgType._16_bit_Received_Power || FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType == MsgType._24_bit_Received_Power) && (respmsg.msgType == MsgType.ACK))
                    {
                        break;
                    }
                    else if ((FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType == MsgType.Auxiliary_Data_Control))
                    {
                        break;
                    }
                    else if (IsAuthenticationDataPacket(FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgType))
                    {
                        if (FWAppObj.FWHost.PacketDataManager.QImsgList[i].msgCategory == msgCategory)
                        {
                            lastresp = FWAppObj.FWHost.PacketDataManager.QImsgList[i];
                            break;
                        }
                    }
                }
            }
            return lastresp;
        }
        /// <summary>
        /// get R load value
        /// </summary>
        /// <param name="bRawVal"></param>
        /// <returns></returns>
        public double GetRLoadvalue(int bRawVal)
        {
            double rLoadval = 0;
            if ((bRawVal & (0x01)) == (0x01))
                rLoadval = 255;
            if (((bRawVal >> 1) & (0x01)) == (0x01))
            {
                if (rLoadval == 0)
                    rLoadval = 2400;
                else
                {
                    rLoadval = ((rLoadval * 2400) / (rLoadval + 2400));
                }
            }
            if (((bRawVal >> 2) & (0x01)) == (0x01))
            {
                if (rLoadval == 0)
                    rLoadval = 32;
                else
                {
                    rLoadval = ((rLoadval * 32) / (rLoadval + 32));
                }

            }
            if (((bRawVal >> 3) & (0x01)) == (0x01))
            {
                if (rLoadval == 0)
                    rLoadval = 100;
                else
                {
                    rLoadval = ((rLoadval * 100) / (rLoadval + 100));
                }
            }
            if (((bRawVal >> 4) & (0x01)) == (0x01))
            {
                if (rLoadval == 0)
                    rLoadval = 42;
                else
                {
                    rLoadval = ((rLoadval * 42) / (rLoadval + 42));
                }
            }
            if (((bRawVal >> 5) & (0x01)) == (0x01))
            {
                if (rLoadval == 0)
                    rLoadval = 127;
                else
                {
                    rLoadval = ((rLoadval * 127) / (rLoadval + 127));
                }
            }
            if (((bRawVal >> 6) & (0x01)) == (0x01))
            {
                if (rLoadval == 0)
                    rLoadval = 16;
                else
                {
                    rLoadval = ((rLoadval * 16) / (rLoadval + 16));
                }
            }
            if (((bRawVal >> 7) & (0x01)) == (0x01))
            {
                if (rLoadval == 0)
                    rLoadval = 3.5;
                else
                {
                    rLoadval = ((rLoadval * 3.5) / (rLoadval + 3.5));
                }
            }
            if (((bRawVal >> 8) & (0x01)) == (0x01))
            {
                if (rLoadval == 0) // this pattern has to be followed for every condition cos if you need to combine the values
                    rLoadval = 820;
                else
                {
                    rLoadval = ((rLoadval * 820) / (rLoadval + 820));
                }
            }
            if (((bRawVal >> 9) & (0x01)) == (0x01))
            {
                if (rLoadval == 0)
                    rLoadval = 8.7;
                else
                {
                    rLoadval = ((rLoadval * 8.7) / (rLoadval + 8.7));
                }
            }
            if (((bRawVal >> 10) & (0x01)) == (0x01))
            {

                if (rLoadval == 0)
                    rLoadval = 10;
                else
                {
                    rLoadval = ((rLoadval * 10) / (rLoadval + 10));
                }
            }
            if (((bRawVal >> 11) & (0x01)) == (0x01))
            {

                rLoadval = 2200;
            }
            if (((bRawVal >> 12) & (0x01)) == (0x01))
            {
                if (rLoadval == 0)
                    rLoadval = 180;
                else
                {
                    rLoadval = ((rLoadval * 180) / (rLoadval + 180));
                }
            }
            return rLoadval;

        }
        /// <summary>
        /// get authentication packets
        /// </summary>
        /// <param name="authMsg"></param>
        /// <returns></returns>
        public AuthenticationPacket GetAuthenticationpkt(AuthMsg authMsg)
        {

            if (authMsg.QiMsgs.Count > 0)
            {
                authMsg.dStartTime = authMsg.QiMsgs.First().dStartTime;
                authMsg.dStopTime = authMsg.QiMsgs.Last().dStopTime;
            }

            AuthenticationPacket authenticationPacket = new AuthenticationPacket();
            authenticationPacket.Authmsgtye = authMsg.AuthMsgType.ToString();
            authenticationPacket.Index = authMsg.index;
            if ((authMsg.AuthMsgType == AuthenticationMsgType.GetCert) || (authMsg.AuthMsgType == AuthenticationMsgType.GetCertDigest) || (authMsg.AuthMsgType == AuthenticationMsgType.CHALLENGE) || (authMsg.AuthMsgType == AuthenticationMsgType.Pass_Fop_Msg) || (authMsg.AuthMsgType == AuthenticationMsgType.Fail_Fop_Msg))
                authenticationPacket.IsTesterPkt = true;
            else
                authenticationPacket.IsTesterPkt = false;
            authenticationPacket.msgDesc = "";
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            authenticationHelper.DecodeAuthMsgElements(authMsg);

            HeaderElement unwrmsgelement = new HeaderElement();
            HeaderElement wrmsgelement = new HeaderElement();
            string MsgDesc = authMsg.AuthMsgType.ToString() + " : ";
            for (int i = 0; i < authMsg.Payload.Count; i++)
                MsgDesc += "0x" + authMsg.Payload[i].ToString("X").PadLeft(2, '0') + " ";

            unwrmsgelement.sFieldType = MsgDesc;
            UpdateHeaderPayload(authMsg.msgElements, unwrmsgelement);

            authenticationPacket.Header_Payload = unwrmsgelement;
            authenticationPacket.startTick = (long)(authMsg.dStartTime * 100000000);
            authenticationPacket.stopTick = (long)(authMsg.dStopTime * 100000000);
            if (FWAppObj.FWHost.PacketDataManager.AuthenticationMsgs.Count > 0)
            {
                authenticationPacket.m_PrevQImsgDif.index = FWAppObj.FWHost.PacketDataManager.AuthenticationMsgs.Last().index;
                authenticationPacket.m_PrevQImsgDif.TimeDifference = (long)((authMsg.dStartTime - FWAppObj.FWHost.PacketDataManager.AuthenticationMsgs.Last().dStopTime) * 100000000);
            }
            for (int i = 0; i < authMsg.QiMsgs.Count; i++)
            {
                HeaderElement unwrmsgelement1 = new HeaderElement();
                MsgDesc = authMsg.QiMsgs[i].msgType.ToString() + " : ";
                for (int j = 0; j < authMsg.QiMsgs[i].PktByteList.Count; j++)
                    MsgDesc += "0x" + authMsg.QiMsgs[i].PktByteList[j].ToString("X").PadLeft(2, '0') + " ";
                unwrmsgelement1.sFieldType = MsgDesc;
                PacketTimeDifference m_PrevQImsgDif = new PacketTimeDifference();
                PacketTimeDifference m_NextQimsgDif = new PacketTimeDifference();
                if (i > 0)
                {

                    m_PrevQImsgDif.TimeDifference = (long)((authMsg.QiMsgs[i].dStartTime - authMsg.QiMsgs[i - 1].dStopTime) * 100000000);
                    m_PrevQImsgDif.index = authMsg.QiMsgs[i - 1].GlobalPktIndex;

                }
                if (i + 1 < authMsg.QiMsgs.Count())
                {
                    m_NextQimsgDif.TimeDifference = (long)((authMsg.QiMsgs[i + 1].dStartTime - authMsg.QiMsgs[i].dStopTime) * 100000000);
                    m_NextQimsgDif.index = authMsg.QiMsgs[i + 1].GlobalPktIndex;
                }
                authenticationPacket.qIPkts.Add(new QIPktData(authMsg.QiMsgs[i].GlobalPktIndex, authMsg.QiMsgs[i].dStartTick, authMsg.QiMsgs[i].dStopTick, authMsg.QiMsgs[i].IsTesterMsg, authMsg.QiMsgs[i].msgType.ToString(), "", "", unwrmsgelement1, false, m_PrevQImsgDif, m_NextQimsgDif));

            }
            return authenticationPacket;

        }
        /// <summary>
        /// update the list of header for particular parent.
        /// </summary>
        /// <param name="msgElements"></param>
        /// <param name="mainParent"></param>
        public void UpdateHeaderPayload(List<QIMsgElement> msgElements, HeaderElement mainParent)
        {
            HeaderElement wrmsgelement = new HeaderElement();
            for (int countmsg = 0; countmsg < msgElements.Count; countmsg++)
            {
                HeaderElement unwrdmsgelement = new HeaderElement();
                string bitOrderindex = "7";
                if (msgElements[countmsg].bitOrderIndex != "")
                    bitOrderindex = msgElements[countmsg].bitOrderIndex.Substring(1, 1);
                if (bitOrderindex == "7")
                {
                    wrmsgelement = new HeaderElement(); // create new element, current is 8:0
                    if (msgElements[countmsg].ByteIndex != 0)
                        wrmsgelement.sFieldType = msgElements[countmsg].ByteIndex.ToString();
                    else
                        wrmsgelement.sFieldType = msgElements[countmsg].byteIndex;
                }
                unwrdmsgelement.sBitIndex = msgElements[countmsg].bitOrderIndex;
                unwrdmsgelement.sDecodedValue = msgElements[countmsg].msgDecoded.ToString();
                unwrdmsgelement.sDescription = msgElements[countmsg].ElementDes;
                if (msgElements[countmsg].ParamValue < 0) // this is to render the array value
                {
                    string str = BitConverter.ToString(msgElements[countmsg].PayloadBytes.ToArray(), 0, msgElements[countmsg].PayloadBytes.Count);
                    unwrdmsgelement.sRawData = str;
                }
                else
                    unwrdmsgelement.sRawData = "0x" + msgElements[countmsg].ParamValue.ToString("X").ToUpper().PadLeft(2, '0');
                if (msgElements[countmsg].ChildElement.Count > 0)
                {
                    UpdateHeaderPayload(msgElements[countmsg].ChildElement, unwrdmsgelement);
                }
                wrmsgelement.Childelement.Add(unwrdmsgelement);
                if (msgElements[countmsg].bitOrderIndex != "")
                    bitOrderindex = msgElements[countmsg].bitOrderIndex.Substring(3, 1);
                if (bitOrderindex == "0")
                    mainParent.Childelement.Add(wrmsgelement);


            }

        }
        #endregion Authentication

        #region Power Log Files
        private readonly List<string> m_LogFiles = new List<string>();

        /// <summary>
        /// Creates the CSV file LogFiles\&lt;name&gt;.csv (LogFiles\Offline\ for offline decoding)
        /// and writes the header line when one is given.
        /// </summary>
        public void CreateLogData(out string WritePath, bool IsOffline, string fileNameToAppend = "", string expectedHeader = "")
        {
            string folder = FWAppObj.FWHost.AppDataFolder + (IsOffline ? @"LogFiles\Offline\" : @"LogFiles\");
            WritePath = folder + fileNameToAppend + ".csv";
            try
            {
                Directory.CreateDirectory(folder);
                using (StreamWriter writer = new StreamWriter(WritePath, false))
                {
                    if (expectedHeader != "")
                        writer.WriteLine(expectedHeader);
                }
                m_LogFiles.Add(WritePath);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QImessageDecodeEngine : CreateLogData() " + ex);
            }
        }

        /// <summary>
        /// Fields of the last assertion message of MsgList, keyed by field name (with "Timestamp"),
        /// for the caller's power-field enum to pick from.
        /// </summary>
        public object ProcessLogData(List<iMsg> MsgList, ref double previousDCCurrent, bool writeDataCSV)
        {
            return GetPowerFields(MsgList, ref previousDCCurrent);
        }

        public object ProcessLogData25W(List<iMsg> MsgList, ref double previousDCCurrent)
        {
            return GetPowerFields(MsgList, ref previousDCCurrent);
        }

        public object C3TPRProcessLogData(List<iMsg> MsgList, ref double previousDCCurrent, bool writeDataCSV)
        {
            return GetPowerFields(MsgList, ref previousDCCurrent);
        }

        /// <summary>
        /// Adds the fields of the assertion messages of one MPLA2 group to the 25 W MPLA data, by
        /// description; false when the group holds no field.
        /// </summary>
        public bool ProcessLogDataMPLA2_25W(List<iMsg> MsgList)
        {
            bool added = false;
            foreach (AssersionMsg msg in MsgList.OfType<AssersionMsg>())
            {
                foreach (AssertionMsgElement element in msg.assertionMsgElements)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                        AppFrameWork.PacketStreaming.PowerData.PowerDataModelHelperMtds.UpdatePowerDataToPintList<PowerFieldTPT25W>(element.ElementDes, element.DecodedVal.ToString(), typeof(PowerFieldTPT25W));
                    else
                        AppFrameWork.PacketStreaming.PowerData.PowerDataModelHelperMtds.UpdatePowerDataToListMPPTPR<PowerFieldTPR25W>(element.ElementDes, element.DecodedVal.ToString(), typeof(PowerFieldTPR25W));
                    added = true;
                }
            }
            return added;
        }

        /// <summary>Deletes the log files made by CreateLogData.</summary>
        public void DeletLogFiles()
        {
            foreach (string file in m_LogFiles)
            {
                try
                {
                    if (File.Exists(file))
                        File.Delete(file);
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QImessageDecodeEngine : DeletLogFiles() " + ex);
                }
            }
            m_LogFiles.Clear();
        }

        /// <summary>
        /// MP:TPT live power chart: the received power a receiver's packet reports, with the
        /// packet's time stamp, under the power fields' descriptions.
        /// </summary>
        private void UpdatePowerChart(QIMsg msg)
        {
            QIMsgElement receivedPower = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Received_Power_Value);
            if (FWAppObj.FWHost.AppMode != AppModule.MPP_TPT || receivedPower == null)
                return;
            AppFrameWork.PacketStreaming.PowerData.PowerDataModelHelperMtds.UpdatePowerChartDataPointsIntoList(EnumHelper.GetEnumDescription(PowerFieldTPT.Timestamp, true), msg.dStartTime.ToString());
            AppFrameWork.PacketStreaming.PowerData.PowerDataModelHelperMtds.UpdatePowerChartDataPointsIntoList(EnumHelper.GetEnumDescription(PowerFieldTPT.ReceivedPower, true), receivedPower.DecodedVal.ToString());
        }

        private Dictionary<object, string> GetPowerFields(List<iMsg> MsgList, ref double previousDCCurrent)
        {
            Dictionary<object, string> fields = new Dictionary<object, string>();
            AssersionMsg msg = MsgList.LastOrDefault() as AssersionMsg;
            if (msg == null)
                return fields;
            fields["Timestamp"] = msg.dStartTime.ToString();
            foreach (AssertionMsgElement element in msg.assertionMsgElements)
            {
                string name = element.msgDecoded.ToString();
                fields[name] = element.DecodedVal.ToString();
                if (name.Replace("_", "").Equals("DCCurrent", StringComparison.OrdinalIgnoreCase))
                    previousDCCurrent = element.DecodedVal;
            }
            return fields;
        }
        #endregion Power Log Files
    }
}
