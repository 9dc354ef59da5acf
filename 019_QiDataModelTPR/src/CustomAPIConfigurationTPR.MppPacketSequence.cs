/*
 * Turns one frequency's packet plan, given as the string "128" or "360", into tester packets and
 * sends them to the tester. The identification/configuration, negotiation and power-transfer phase
 * models become QiPacket objects, which are sorted into per-phase lists and into side lists for
 * custom preambles and corrupted checksums; each list is then pushed through the tester API. State
 * is shared through the xID_Vrect_128/xID_Vrect_360 fields, the static QIHelper flags and
 * m_controllerHelper, and the 360 kHz pass reads values left by an earlier 128 kHz pass. Any
 * exception is logged and swallowed, so a failure can leave the tester only partly configured.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR.Helpers;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR
{ public partial class CustomAPIConfigurationTPR : iUICustomAPIConfiguration
    {

        /// <summary>
        /// Freq is compared as a string, so only "128" and "360" select frequency-specific steps;
        /// any other value still builds and sends packets, is treated as the second frequency
        /// (index 1), and stores no configured sequence list. The three phase lists of qiPacketInfo
        /// are read directly, so each must be non-null.
        /// </summary>
        private void ConfigureMPPPacketSequence(String Freq, QiControllerInfoModel qiPacketInfo)
        {
            // The catch below only logs, so callers get no signal that configuration stopped
            // partway; the finally block still records the input sequence.
            try
            {

                // The start and end log banners bracket all tester calls for one frequency, so a
                // missing end banner in the log marks a pass that threw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "*************************************************** Start of " + Freq + "kHz sequence configuration ***************************************************");

                HelperMethods_MPP_TPR helpertpr = new HelperMethods_MPP_TPR();
                // Records the flattened input in phase order (configuration, negotiation, power
                // transfer) before any tester call; the finally block rebuilds the same list, so
                // it is kept even when an exception occurs.
                if (Freq == "128")
                {
                    m_controllerHelper.custom_MPP_128kHZ_ConfiguredSequence = new List<QiPacketInfoModel>();
                    m_controllerHelper.custom_MPP_128kHZ_ConfiguredSequence.AddRange(qiPacketInfo.ConfigPhase);
                    m_controllerHelper.custom_MPP_128kHZ_ConfiguredSequence.AddRange(qiPacketInfo.NegotiationPhase);
                    m_controllerHelper.custom_MPP_128kHZ_ConfiguredSequence.AddRange(qiPacketInfo.PowerTxPhase);
                }
                else if (Freq == "360")
                {
                    m_controllerHelper.custom_MPP_360kHZ_ConfiguredSequence = new List<QiPacketInfoModel>();
                    m_controllerHelper.custom_MPP_360kHZ_ConfiguredSequence.AddRange(qiPacketInfo.ConfigPhase);
                    m_controllerHelper.custom_MPP_360kHZ_ConfiguredSequence.AddRange(qiPacketInfo.NegotiationPhase);
                    m_controllerHelper.custom_MPP_360kHZ_ConfiguredSequence.AddRange(qiPacketInfo.PowerTxPhase);
                }
                // Disable_Payload runs for every frequency except "360", including unrecognised
                // values.
                if (Freq != "360")
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Payload();

                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Preamble_Checksum(true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Preamble_Checksum(false);
                // Cleared here and set back to true only when a power-transfer entry of type
                // Rppingconfiguration or CustomRpPackets is met in the custom-mode branch below.
                QIHelper.RP_Customtiming = false;
                // Both helper calls update qiPacketInfo before any packet is built, because the
                // loops read repetmsgindex and Checksum_Value from these models.
                helpertpr.UpdateRepMsgIndex(qiPacketInfo);
                helpertpr.UpdateChecksumValue(qiPacketInfo);

                // configPhasePkts, negPhasePkts and ptPhasePkts feed the per-phase sequence calls;
                // allPkts feeds PacketConfiguration; chSumPkts collects packets with a non-default
                // preamble count and rktPkts those with a corrupted checksum. One QiPacket object
                // can sit in several lists at once.
                List<QiPacket> configPhasePkts = new List<QiPacket>();
                List<QiPacket> negPhasePkts = new List<QiPacket>();
                List<QiPacket> ptPhasePkts = new List<QiPacket>();
                List<QiPacket> chSumPkts = new List<QiPacket>();
                List<QiPacket> rktPkts = new List<QiPacket>();
                List<QiPacket> allPkts = new List<QiPacket>();

                // Each configuration entry becomes one QiPacket; the list order is kept as the
                // transmit order.
                for (int i = 0; i < qiPacketInfo.ConfigPhase.Count; i++)
                {
                    byte ConfigPktHeader = helpertpr.UpdateHeaderUsingMsgType(qiPacketInfo.ConfigPhase[i], qiPacketInfo.ConfigPhase[i].msgType);
                    QiPacket item = null; int repetitionCount = 0;
                    // Counts of zero or less become 0. The byte cast keeps only the low 8 bits, so
                    // a count of 300 would reach the packet as 44.
                    if (qiPacketInfo.ConfigPhase[i].PacketCount > 0) repetitionCount = (int)qiPacketInfo.ConfigPhase[i].PacketCount;
                    // Only the first configuration packet is timed from T_Wake; every later one
                    // uses T_Start.
                    if (i == 0)
                        item = new QiPacket(qiPacketInfo.ConfigPhase[i].T_Wake, (byte)repetitionCount, ConfigPktHeader, (byte)qiPacketInfo.ConfigPhase[i].Checksum_Value, false, false);
                    else
                        item = new QiPacket(qiPacketInfo.ConfigPhase[i].T_Start, (byte)repetitionCount, ConfigPktHeader, (byte)qiPacketInfo.ConfigPhase[i].Checksum_Value, false, false);
                    item.Phase_Type = Phase_Type.Identification_And_Configuration_Phase;
                    item.packetInd = qiPacketInfo.ConfigPhase[i].repetmsgindex;
                    // This lookup searches the whole configuration phase, not the current entry,
                    // so each iteration finds the same Extended_Identification entry and stores
                    // the same value again.
                    QiPacketInfoModel AltitudePacket = qiPacketInfo.ConfigPhase.Find(x => (int)x.msgType == (int)AppFrameWork.MsgType.Extended_Identification);
                    if (AltitudePacket != null)
                    {
                        // Field 2018 of the Extended_Identification payload supplies the Vrect
                        // value kept per frequency; the 360 kHz pass later reads both stored
                        // values.
                        QiPacketField PacketField = AltitudePacket.SelectedPacketsPayLoadList.Find(x => x.FieldEnumName == 2018);
                        if (PacketField != null)
                        {
                            if (Freq == "128")
                                xID_Vrect_128 = Convert.ToDouble(PacketField.SelectedValue);
                            else if (Freq == "360")
                                xID_Vrect_360 = Convert.ToDouble(PacketField.SelectedValue);
                        }
                    }
                    // A preamble count of 11 is taken as the default and left unset; any other
                    // value, for example 20, is copied onto the packet, and the packet is queued
                    // for PutCustomPreamble.
                    if (qiPacketInfo.ConfigPhase[i].PreambleCount != 11)
                    {
                        item.PreambleCount = (byte)qiPacketInfo.ConfigPhase[i].PreambleCount;
                        chSumPkts.Add(item);
                    }
                    // A raw payload string takes precedence; the field list is encoded by
                    // GetPayLoadByteArray only when the string is empty. A null or empty encoded
                    // result leaves the payload empty.
                    if (qiPacketInfo.ConfigPhase[i].PayLoad != "")
                    {
                        List<byte> PayloadList = StaticHelpers.String2ByteList(qiPacketInfo.ConfigPhase[i].PayLoad);
                        for (int j = 0; j < PayloadList.Count; j++)
                            item.payload.Add(PayloadList[j]);
                    }
                    else if (qiPacketInfo.ConfigPhase[i].SelectedPacketsPayLoadList.Count > 0)
                    {
                        byte[] payloadByteArray = helpertpr.GetPayLoadByteArray(qiPacketInfo.ConfigPhase[i]);
                        if (payloadByteArray != null && payloadByteArray.Length > 0)
                        {
                            item.payload.AddRange(payloadByteArray);
                        }
                    }
                    // The packet is added to allPkts before its checksum mode is set; both lists
                    // hold the same object, so allPkts still sees the mode.
                    allPkts.Add(item);
                    // Packets flagged CorruptCheckSum get the custom checksum mode and are handed
                    // to PutCustomChecksum later.
                    if (qiPacketInfo.ConfigPhase[i].CorruptCheckSum)
                    {
                        item.ChucksumMode = CustomChucksumMode.collectcustomrplsg;
                        rktPkts.Add(item);
                    }
                    configPhasePkts.Add(item);
                }
                // Negotiation entries follow the configuration rules except that every packet uses
                // T_Start and copies disableRetry into IsRetryDisabled.
                for (int k = 0; k < qiPacketInfo.NegotiationPhase.Count; k++)
                {
                    byte NegPktHeader = helpertpr.UpdateHeaderUsingMsgType(qiPacketInfo.NegotiationPhase[k], qiPacketInfo.NegotiationPhase[k].msgType);
                    int repetitionCount = 0;
                    if (qiPacketInfo.NegotiationPhase[k].PacketCount > 0) repetitionCount = (int)qiPacketInfo.NegotiationPhase[k].PacketCount;
                    var eGP_notifyPkt = new QiPacket(qiPacketInfo.NegotiationPhase[k].T_Start, (byte)repetitionCount, NegPktHeader, (byte)qiPacketInfo.NegotiationPhase[k].Checksum_Value, false, false);
                    eGP_notifyPkt.Phase_Type = Phase_Type.Negotiation_phase;
                    eGP_notifyPkt.packetInd = qiPacketInfo.NegotiationPhase[k].repetmsgindex;
                    eGP_notifyPkt.IsRetryDisabled = qiPacketInfo.NegotiationPhase[k].disableRetry;
                    if (qiPacketInfo.NegotiationPhase[k].PreambleCount != 11)
                    {
                        eGP_notifyPkt.PreambleCount = (byte)qiPacketInfo.NegotiationPhase[k].PreambleCount;
                        chSumPkts.Add(eGP_notifyPkt);
                    }
                    if (qiPacketInfo.NegotiationPhase[k].PayLoad != "")
                    {
                        List<byte> PayloadList = StaticHelpers.String2ByteList(qiPacketInfo.NegotiationPhase[k].PayLoad);
                        for (int j = 0; j < PayloadList.Count; j++)
                            eGP_notifyPkt.payload.Add(PayloadList[j]);
                    }
                    else if (qiPacketInfo.NegotiationPhase[k].SelectedPacketsPayLoadList.Count > 0)
                    {
                        byte[] payloadByteArray = helpertpr.GetPayLoadByteArray(qiPacketInfo.NegotiationPhase[k]);
                        if (payloadByteArray != null && payloadByteArray.Length > 0)
                        {
                            eGP_notifyPkt.payload.AddRange(payloadByteArray);
                        }
                    }
                    allPkts.Add(eGP_notifyPkt);
                    if (qiPacketInfo.NegotiationPhase[k].CorruptCheckSum)
                    {
                        eGP_notifyPkt.ChucksumMode = CustomChucksumMode.collectcustomrplsg;
                        rktPkts.Add(eGP_notifyPkt);
                    }
                    negPhasePkts.Add(eGP_notifyPkt);
                }
                // Nothing later in this method reads RP_Repetition_Count, T_Recevied128,
                // T_Recevied360 or RP_Count after they are assigned in the loop below.
                int RP_Repetition_Count = 5000;

                double T_Recevied128 = 2000;
                double T_Recevied360 = 2000;
                int RP_Count = 0;
                // In MPP custom mode at any frequency other than "128", every power-transfer entry
                // is processed; otherwise only the first entry is turned into a packet, in the
                // else-if branch.
                if (QIHelper.IsMPPCustomMode() && Freq != "128") //for 128 khz mode, this packet formation is not needed as this taken care for TPR,customcap rp transisition
                {
                    for (int k = 0; k < qiPacketInfo.PowerTxPhase.Count; k++)
                    {
                        byte PTPktHeader = helpertpr.UpdateHeaderUsingMsgType(qiPacketInfo.PowerTxPhase[k], qiPacketInfo.PowerTxPhase[k].msgType);
                        // Entries that neither loop nor are inserted after RP/CE become ordinary
                        // scheduled packets; the other two kinds go straight to the tester and are
                        // never added to any list here.
                        if (!qiPacketInfo.PowerTxPhase[k].IsLoopingEnabled && !qiPacketInfo.PowerTxPhase[k].insertPacketAfterRP_CE)
                        {
                            int repetitionCount = 0;
                            if (qiPacketInfo.PowerTxPhase[k].PacketCount > 0) repetitionCount = (int)qiPacketInfo.PowerTxPhase[k].PacketCount;
                            QiPacket PTPkt = new QiPacket(qiPacketInfo.PowerTxPhase[k].T_Start, (byte)repetitionCount, PTPktHeader, (byte)qiPacketInfo.PowerTxPhase[k].Checksum_Value, false, false);
                            // NegotiatePowerTransmission and Renegotiate entries replace the
                            // packet just built with one timed from T_Interval instead of T_Start.
                            if (qiPacketInfo.PowerTxPhase[k].msgType == AppFrameWork.MsgType.NegotiatePowerTransmission || (int)qiPacketInfo.PowerTxPhase[k].msgType == (int)AppFrameWork.MsgType.Renegotiate)
                                PTPkt = new QiPacket(qiPacketInfo.PowerTxPhase[k].T_Interval, (byte)repetitionCount, PTPktHeader, (byte)qiPacketInfo.PowerTxPhase[k].Checksum_Value, false, false);
                            // RP ping configuration and custom RP entries only switch QIHelper to
                            // custom RP timing and record the received time; the continue skips
                            // the rest of the iteration, so no packet is sent for them.
                            if (qiPacketInfo.PowerTxPhase[k].msgType == AppFrameWork.MsgType.Rppingconfiguration || qiPacketInfo.PowerTxPhase[k].msgType == AppFrameWork.MsgType.CustomRpPackets)
                            {
                                RP_Count++;
                                QIHelper.RP_Customtiming = true;
                                QIHelper.RP_Defaulttiming_Config = false;
                                RP_Repetition_Count = (int)qiPacketInfo.PowerTxPhase[k].T_Recevied;
                                if (qiPacketInfo.PowerTxPhase[k].msgType == AppFrameWork.MsgType.CustomRpPackets)
                                {
                                    for (int i = 0; i < qiPacketInfo.PowerTxPhase[k].SelectedPacketsPayLoadList.Count; i++)
                                    {
                                        // The field whose display string is "Mode(B0-b2:0)"
                                        // chooses the target: combo index "0" stores T_Recevied in
                                        // T_Recevied128 and index "4" in T_Recevied360; other
                                        // indexes store nothing.
                                        if (qiPacketInfo.PowerTxPhase[k].SelectedPacketsPayLoadList[i].FieldDisplayString == "Mode(B0-b2:0)")
                                        {
                                            if (qiPacketInfo.PowerTxPhase[k].SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex == "0")
                                                T_Recevied128 = qiPacketInfo.PowerTxPhase[k].T_Recevied;
                                            else if (qiPacketInfo.PowerTxPhase[k].SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex == "4")
                                                T_Recevied360 = qiPacketInfo.PowerTxPhase[k].T_Recevied;
                                        }

                                    }
                                }

                                continue;
                            }
                            else
                                PTPkt.Phase_Type = Phase_Type.PowerTransmission;
                            PTPkt.packetInd = qiPacketInfo.PowerTxPhase[k].repetmsgindex;
                            // This branch copies the preamble count only when it exceeds 11, so
                            // values below 11 stay at the packet default, unlike the != 11 test
                            // used in the other phases.
                            if (qiPacketInfo.PowerTxPhase[k].PreambleCount > 11)
                            {
                                PTPkt.PreambleCount = (byte)qiPacketInfo.PowerTxPhase[k].PreambleCount;
                                chSumPkts.Add(PTPkt);
                            }
                            if (qiPacketInfo.PowerTxPhase[k].PayLoad != "")
                            {
                                List<byte> PayloadList = StaticHelpers.String2ByteList(qiPacketInfo.PowerTxPhase[k].PayLoad);
                                for (int j = 0; j < PayloadList.Count; j++)
                                    PTPkt.payload.Add(PayloadList[j]);
                            }
                            else if (qiPacketInfo.PowerTxPhase[k].SelectedPacketsPayLoadList.Count > 0)
                            {
                                byte[] payloadByteArray = helpertpr.GetPayLoadByteArray(qiPacketInfo.PowerTxPhase[k]);
                                if (payloadByteArray != null && payloadByteArray.Length > 0)
                                    PTPkt.payload.AddRange(payloadByteArray);
                            }
                            allPkts.Add(PTPkt);
                            if (qiPacketInfo.PowerTxPhase[k].CorruptCheckSum)
                            {
                                PTPkt.ChucksumMode = CustomChucksumMode.collectcustomrplsg;
                                rktPkts.Add(PTPkt);
                            }
                            ptPhasePkts.Add(PTPkt);
                        }//else block for insert Packet After RP_CE  
                        else
                        {
                            // Looping packets are handed straight to the tester timer: the
                            // interval is loopingtIntervalTime divided by 1000, the second
                            // argument is repetmsgindex, and the header byte is the raw msgType
                            // value rather than the output of UpdateHeaderUsingMsgType.
                            if (qiPacketInfo.PowerTxPhase[k].IsLoopingEnabled)
                            {
                                // StartOfPTphaseLoopPacket chooses the trigger: "RP" passes true,
                                // "CE" passes false, and any other value sends nothing.
                                String selectedRpModeVal = qiPacketInfo.PowerTxPhase[k].StartOfPTphaseLoopPacket;
                                byte[] payloadByteArray = helpertpr.GetPayLoadByteArray(qiPacketInfo.PowerTxPhase[k]);
                                QiPacket PTPkt = new QiPacket(qiPacketInfo.PowerTxPhase[k].loopingtIntervalTime / 1000, (byte)qiPacketInfo.PowerTxPhase[k].repetmsgindex, (byte)(int)qiPacketInfo.PowerTxPhase[k].msgType, (byte)qiPacketInfo.PowerTxPhase[k].Checksum_Value, false, false);
                                PTPkt.payload = payloadByteArray.ToList();
                                List<QiPacket> QiPackets = new List<QiPacket>();
                                QiPackets.Add(PTPkt);
                                if (selectedRpModeVal == "RP")
                                    testerAPI.ObjTesterAPI.LoopPacketwithTimer(true, QIHelper.Custom_SelectedRpModeVal, QiPackets);
                                else if (selectedRpModeVal == "CE")
                                    testerAPI.ObjTesterAPI.LoopPacketwithTimer(false, QIHelper.Custom_SelectedRpModeVal, QiPackets);

                            }
                            else if (qiPacketInfo.PowerTxPhase[k].insertPacketAfterRP_CE)
                            {
                                // Insert-after-RP/CE entries pass only the message type and the
                                // encoded field payload; no timing, preamble or checksum settings
                                // from the model are used.
                                byte[] payloadByteArray = helpertpr.GetPayLoadByteArray(qiPacketInfo.PowerTxPhase[k]);
                                testerAPI.ObjTesterAPI.ObjCommonAPILib.InsertPacketAfter_RP_CE(true, (int)QIHelper.Custom_SelectedRpModeVal, qiPacketInfo.PowerTxPhase[k].msgType, payloadByteArray);

                            }
                        }
                    }
                }
                else if (qiPacketInfo.PowerTxPhase.Count > 0)
                {
                    // Outside custom mode, or at 128 kHz, only the first power-transfer entry is
                    // built; any further entries are ignored here.
                    byte PTPktHeader = helpertpr.UpdateHeaderUsingMsgType(qiPacketInfo.PowerTxPhase[0], qiPacketInfo.PowerTxPhase[0].msgType);
                    int repetitionCount = 0;
                    if (qiPacketInfo.PowerTxPhase[0].PacketCount > 0) repetitionCount = (int)qiPacketInfo.PowerTxPhase[0].PacketCount;
                    QiPacket PTPkt = new QiPacket(qiPacketInfo.PowerTxPhase[0].T_Start, (byte)repetitionCount, PTPktHeader, (byte)qiPacketInfo.PowerTxPhase[0].Checksum_Value, false, false);
                    PTPkt.Phase_Type = Phase_Type.PowerTransmission;
                    PTPkt.packetInd = qiPacketInfo.PowerTxPhase[0].repetmsgindex;
                    PTPkt.IsRetryDisabled = qiPacketInfo.PowerTxPhase[0].disableRetry;
                    if (qiPacketInfo.PowerTxPhase[0].PreambleCount != 11)
                    {
                        PTPkt.PreambleCount = (byte)qiPacketInfo.PowerTxPhase[0].PreambleCount;
                        chSumPkts.Add(PTPkt);
                    }
                    if (qiPacketInfo.PowerTxPhase[0].PayLoad != "")
                    {
                        List<byte> PayloadList = StaticHelpers.String2ByteList(qiPacketInfo.PowerTxPhase[0].PayLoad);
                        for (int j = 0; j < PayloadList.Count; j++)
                            PTPkt.payload.Add(PayloadList[j]);
                    }
                    else if (qiPacketInfo.PowerTxPhase[0].SelectedPacketsPayLoadList.Count > 0)
                    {
                        byte[] payloadByteArray = helpertpr.GetPayLoadByteArray(qiPacketInfo.PowerTxPhase[0]);
                        if (payloadByteArray != null && payloadByteArray.Length > 0)
                        {
                            PTPkt.payload.AddRange(payloadByteArray);
                        }
                    }
                    allPkts.Add(PTPkt);
                    if (qiPacketInfo.PowerTxPhase[0].CorruptCheckSum)
                    {
                        PTPkt.ChucksumMode = CustomChucksumMode.collectcustomrplsg;
                        rktPkts.Add(PTPkt);
                    }
                    // This packet goes into negPhasePkts, so it is sent with the negotiation
                    // sequence through NegPhasePacketSeqConfiguration and never through the
                    // power-transfer call below.
                    negPhasePkts.Add(PTPkt);
                }

                if (QIHelper.IsMPPCustomMode() && Freq == "360")
                {

                    // RPP is enabled with a value of 1500 only for the 360 kHz custom-mode pass.
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 1500);
                }
                // Each of these three calls gets true with the list when the list has entries, and
                // false with null otherwise, so settings left from a previous pass are switched
                // off whenever no packet needs them.
                if (rktPkts.Count > 0)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomChecksum(true, rktPkts);
                }
                else
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomChecksum(false, null);

                if (allPkts.Count > 0)
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketConfiguration(true, allPkts, Freq);
                else
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketConfiguration(false, null, Freq);

                if (chSumPkts.Count > 0)
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomPreamble(true, chSumPkts);
                else
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomPreamble(false, null);

                // "128" maps to index 0 and every other string, including "360", maps to 1.
                int frequency = Freq.Equals("128") ? 0 : 1;
                if (configPhasePkts?.Count > 0)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.Identification_And_Configuration_Phase, configPhasePkts, frequency);
                    StatusWindow.Status = "Sent : " + Phase_Type.Identification_And_Configuration_Phase + " Packets";
                }

                // The negotiation call runs even with an empty list so that negotiation packets
                // removed by the user are cleared on the tester.
                if (negPhasePkts?.Count > 0)
                {

                    testerAPI.ObjTesterAPI.ObjCommonAPILib.NegPhasePacketSeqConfiguration(negPhasePkts, Freq);
                    StatusWindow.Status = "Sent : " + Phase_Type.Negotiation_phase + " Packets";

                }
                else
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.NegPhasePacketSeqConfiguration(new List<QiPacket>(), Freq);    //to enable protocol engine error, clear neg pkts as user may remove all egp
                }

                // The configuration file overrides the modulation values only on board revision 1
                // with the REV1 modulation option (Enable_MPPTPR_FE_REV1_ModulationConfig) set.
                if (FWAppObj.FWHost.RTDataManager.mppTprBoardRev == 1 && FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Enable_MPPTPR_FE_REV1_ModulationConfig, false))
                {
                    int custom128CoilModVal = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.CoilModulation_128kHz, false);
                    int custom360CoilModVal = (int)FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.CoilModulation_360kHz, false);
                    testerAPI.ObjTesterAPI.configureMPP_Modulation(true, (MPP_Coil_Modulation)custom128CoilModVal, (MPP_Coil_Modulation)custom360CoilModVal);
                }
                else
                {
                    // Without the REV1 option, modulation is sent only on the 360 kHz pass and
                    // only when either coil setting differs from the pair 75 percent / 18 V, so
                    // both frequencies' values go out in one call.
                    if (((QIHelper.Custom_128Khz_coilMod != MPP_Coil_Modulation.Percent_75) || (QIHelper.Custom_360Khz_coilMod != MPP_Coil_Modulation.Voltage_18V)) && Freq == "360")
                    {
                        testerAPI.ObjTesterAPI.configureMPP_Modulation(true, QIHelper.Custom_128Khz_coilMod, QIHelper.Custom_360Khz_coilMod);
                        // DC load calibration is applied whenever either coil uses the 18 V
                        // setting.
                        if (QIHelper.Custom_128Khz_coilMod == MPP_Coil_Modulation.Voltage_18V || QIHelper.Custom_360Khz_coilMod == MPP_Coil_Modulation.Voltage_18V)
                        {
                            testerAPI.ObjTesterAPI.DCLoadConfiguration_Calib(QIHelper.Modulation128_360_Base, QIHelper.Modulation128_360_Depth, QIHelper.Modulation128_360_threshold);
                        }
                        // Records that non-default modulation was sent to the tester.
                        QIHelper.Is_ModulationValueChanged = true;
                    }

                }
                // The 128 kHz pass takes a copy of the end-negotiation auto-update flag, and the
                // 360 kHz pass sends it together with the current flag. The 360 kHz call therefore
                // relies on an earlier 128 kHz pass to provide the first value.
                if (Freq == "128")
                    QIHelper.Is_EndNeg_Autoupdate_Enabled_TPR_128kHz = QIHelper.Is_EndNeg_Autoupdate_Enabled;
                if (Freq == "360")
                {
                    testerAPI.ObjTesterAPI.AutoUpdate_SRQ_egpl((QIHelper.is_SpeficRequest_egpl_Autoupdate_Enabled ? 1 : 0) != 0);
                    // The end-negotiation auto-update call is skipped when both flags are false.
                    if (QIHelper.Is_EndNeg_Autoupdate_Enabled_TPR_128kHz || QIHelper.Is_EndNeg_Autoupdate_Enabled)
                        testerAPI.ObjTesterAPI.AutoUpdate_SRQ_EndNeg_Cnt_MPP(QIHelper.Is_EndNeg_Autoupdate_Enabled_TPR_128kHz, QIHelper.Is_EndNeg_Autoupdate_Enabled);
                }
                QIHelper.IsAutoEndNegEnabledInSetPktSeq = true;
                // Power-transfer packets are filtered by Filter_PT_Pkts_List before sending, and
                // this call passes no frequency index; the empty-list call in the else branch does
                // pass one.
                if (ptPhasePkts?.Count > 0)
                {
                    var ncc = helpertpr.Filter_PT_Pkts_List(ptPhasePkts);
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.PowerTransmission, ncc);
                    StatusWindow.Status = "Sent : " + Phase_Type.PowerTransmission + " Packets";
                }
                else
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.PowerTransmission, new List<QiPacket>(), frequency);

                // When all three phase lists are empty, an empty configuration sequence is also
                // sent. The lists are created above and cannot be null, so the null-conditional
                // checks are always evaluated.
                if ((configPhasePkts?.Count <= 0) && (negPhasePkts?.Count <= 0) && (ptPhasePkts?.Count <= 0))
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.Identification_And_Configuration_Phase, new List<QiPacket>(), frequency);
                }

                // The 360 kHz pass ends by simulating a detach and then sending the Vrect values.
                // A value above zero enables that mode's Vrect, and each value is truncated to
                // int, so 4.7 is sent as 4.
                if (Freq == "360")
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.SimulateDetach();
                    // xID_Vrect_128 holds whatever an earlier 128 kHz pass on this instance
                    // stored, so it is only current when that pass has already run.
                    bool Is_InCap_Vrect = xID_Vrect_128 > 0 ? true : false;
                    bool Is_ActiveMode_Vrect = xID_Vrect_360 > 0 ? true : false;
                    testerAPI.ObjTesterAPI.Auto_XID_Vrect_Confit_CustomMode(Is_InCap_Vrect, Is_ActiveMode_Vrect, (int)xID_Vrect_128, (int)xID_Vrect_360);
                }

                // The input model is stored only when every step succeeds; a pass that throws
                // leaves the previously stored model in place.
                m_controllerHelper.ConfigQIpackets = qiPacketInfo;

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "*************************************************** End of " + Freq + "kHz sequence configuration ***************************************************");
            }
            catch (Exception ex)
            {
                // The logged method name differs from this method's name, so search the log for
                // that text when tracing failures here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "CustomAPIConfiguration -> PutQiPacketInformation()" + ex);
            }
            finally
            {
                // The finally block rebuilds the stored sequence from the same phase lists as at
                // the start, so it reflects the input whether or not the tester calls succeeded.
                if (Freq == "128")
                {
                    m_controllerHelper.custom_MPP_128kHZ_ConfiguredSequence = new List<QiPacketInfoModel>();
                    m_controllerHelper.custom_MPP_128kHZ_ConfiguredSequence.AddRange(qiPacketInfo.ConfigPhase);
                    m_controllerHelper.custom_MPP_128kHZ_ConfiguredSequence.AddRange(qiPacketInfo.NegotiationPhase);
                    m_controllerHelper.custom_MPP_128kHZ_ConfiguredSequence.AddRange(qiPacketInfo.PowerTxPhase);
                }
                else if (Freq == "360")
                {
                    m_controllerHelper.custom_MPP_360kHZ_ConfiguredSequence = new List<QiPacketInfoModel>();
                    m_controllerHelper.custom_MPP_360kHZ_ConfiguredSequence.AddRange(qiPacketInfo.ConfigPhase);
                    m_controllerHelper.custom_MPP_360kHZ_ConfiguredSequence.AddRange(qiPacketInfo.NegotiationPhase);
                    m_controllerHelper.custom_MPP_360kHZ_ConfiguredSequence.AddRange(qiPacketInfo.PowerTxPhase);
                }
            }
        }
    }
}
