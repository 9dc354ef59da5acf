/*
 * Turns a phase-grouped packet model into tester settings. First it clears earlier payload,
 * preamble and checksum overrides. It then walks the select, negotiation, power-transfer and
 * calibration entries, building QiPacket lists and sending some settings straight to the tester.
 * Next it pushes the checksum, payload, preamble and sequence lists, simulates a detach and keeps
 * the model on the controller helper. The MPP methods reset the tester once (custom mode, spec
 * version, default custom state) and then configure each frequency's sequence. Static QIHelper
 * flags such as RP_Customtiming and RP_Defaulttiming_Config carry timing state from one call to
 * the next.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using QiDataResultsModel.UIModels;
using LordeLix;
using TelroTraTPR;
using QiDataModelTPR.Helpers;
using System.Linq;
using CommonHelper = QiDataResultsModel.CommonHelper;

namespace QiDataModelTPR
{
    public partial class CustomAPIConfigurationTPR : iUICustomAPIConfiguration
    {
        /// <summary>
        /// This method is used for packet configuration
        /// </summary>
        /// <param name="qiPacketInfo">contains collection of packet information grouped by phase</param>
        public void PutQiPacketInformation(QiControllerInfoModel qiPacketInfo)
        {
            // Any exception is written to the debug logger and swallowed, so the steps after the
            // failing one do not run and the tester keeps whatever was already sent.
            try
            {
                // Earlier payload overrides and both preamble/checksum variants are disabled
                // before new lists are built, so the lists pushed below replace rather than add to
                // older settings.
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Payload();
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Preamble_Checksum(true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Disable_Preamble_Checksum(false);
                // Ping is let back into the flow here; the block near the end restricts it again
                // when no sequence packets are configured.
                if (QIHelper.IsPingenabled)
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(false, MsgType.Ping);

                // Cleared so that only received-power entries in this call can set it; it is
                // consumed by the non-RPM3 timing block further down.
                QIHelper.RP_Customtiming = false;

                // One helper instance serves the index and checksum updates, payload byte building
                // and the power-transfer filter.
                HelperMethods_TPR objHelperMethods = new HelperMethods_TPR();

                // Both updates write repetmsgindex and Checksum_Value into the model, so they must
                // run before the loops read those fields.
                objHelperMethods.UpdateRepMsgIndex(qiPacketInfo);
                objHelperMethods.UpdateChecksumValue(qiPacketInfo);

                // One QiPacket object can sit in several of these lists at once, so fields set
                // after an Add, such as ChucksumMode, still show in every list holding it.
                List<QiPacket> SelectPhaseList = new List<QiPacket>();
                List<QiPacket> NegPhaseList = new List<QiPacket>();
                List<QiPacket> PowerTxPhaseList = new List<QiPacket>();
                List<QiPacket> CustomChecksum_List = new List<QiPacket>();
                List<QiPacket> CustomPreamble_List = new List<QiPacket>();
                List<QiPacket> Custom_Payload_List = new List<QiPacket>();

                // The coil type is read before any packet is built, ahead of the coil filter check
                // in the power-transfer loop.
                if(QIHelper.IsAutoCoilDetectionEnabled)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.ReadConnectedCoilType();

                //Select ping phase packets
                for (int cnt = 0; cnt < qiPacketInfo.ConfigPhase.Count; cnt++)
                {
                    byte _msgType = (byte)qiPacketInfo.ConfigPhase[cnt].msgType;
                    QiPacket qiPacket = null;
                    // A PacketCount of zero or below stays 0; larger values are cast to byte, so
                    // for example 300 wraps to 44.
                    int PacketCnt = 0;

                    if (qiPacketInfo.ConfigPhase[cnt].PacketCount > 0)
                        PacketCnt = (int)qiPacketInfo.ConfigPhase[cnt].PacketCount;

                    // Only the first select entry is timed from T_Wake; every later one uses
                    // T_Start.
                    if (cnt == 0)
                        qiPacket = new QiPacket(qiPacketInfo.ConfigPhase[cnt].T_Wake, (byte)PacketCnt, _msgType, (byte)qiPacketInfo.ConfigPhase[cnt].Checksum_Value); //first packet in ping phase
                    else
                        qiPacket = new QiPacket(qiPacketInfo.ConfigPhase[cnt].T_Start, (byte)PacketCnt, _msgType, (byte)qiPacketInfo.ConfigPhase[cnt].Checksum_Value);

                    qiPacket.Phase_Type = AppFrameWork.Phase_Type.SelectPhase;

                    //assign slno index
                    qiPacket.packetInd = qiPacketInfo.ConfigPhase[cnt].repetmsgindex;

                    // Any preamble count other than 11 is stored on the packet as a byte and
                    // queued as a custom preamble.
                    if (qiPacketInfo.ConfigPhase[cnt].PreambleCount != 11)
                    {
                        qiPacket.PreambleCount = (byte)qiPacketInfo.ConfigPhase[cnt].PreambleCount;
                        CustomPreamble_List.Add(qiPacket);
                    }

                    // A non-empty payload string wins over the selected field list. If both are
                    // empty, the payload stays empty, but the packet still goes into the payload
                    // list below.
                    if (qiPacketInfo.ConfigPhase[cnt].PayLoad != "")
                    {
                        List<byte> payLoadList = AppFrameWork.StaticHelpers.String2ByteList(qiPacketInfo.ConfigPhase[cnt].PayLoad);

                        for (int j = 0; j < payLoadList.Count; j++)
                            qiPacket.payload.Add(payLoadList[j]);
                    }
                    else if (qiPacketInfo.ConfigPhase[cnt].SelectedPacketsPayLoadList.Count > 0)
                    {
                        // A null or zero-length array from the helper leaves the payload
                        // unchanged.
                        byte[] _bytearray = objHelperMethods.GetPayLoadByteArray(qiPacketInfo.ConfigPhase[cnt]);
                        if (_bytearray != null && _bytearray.Length > 0)
                        {
                            qiPacket.payload.AddRange(_bytearray);
                        }
                    }

                    // Every select packet is added, whether or not it got payload bytes.
                    Custom_Payload_List.Add(qiPacket);

                    //Special packet configuration using "ConfigurePacket" method
                    if (qiPacketInfo.ConfigPhase[cnt].CorruptCheckSum)
                    {
                        // UserDefined mode pairs with the Checksum_Value given to the constructor,
                        // so that value is what gets sent.
                        qiPacket.ChucksumMode = CustomChucksumMode.UserDefined;
                        CustomChecksum_List.Add(qiPacket);
                    }

                    SelectPhaseList.Add(qiPacket);
                }

                //Negotiation phase packets
                for (int cnt = 0; cnt < qiPacketInfo.NegotiationPhase.Count; cnt++)
                {
                    // Built the same way as the select phase, except that T_Start is always the
                    // timing and the retry-disable flag is copied.
                    byte _msgType = (byte)qiPacketInfo.NegotiationPhase[cnt].msgType;
                    int PacketCnt = 0;

                    if (qiPacketInfo.NegotiationPhase[cnt].PacketCount > 0)
                        PacketCnt = (int)qiPacketInfo.NegotiationPhase[cnt].PacketCount;

                    QiPacket qiPacket = new QiPacket(qiPacketInfo.NegotiationPhase[cnt].T_Start, (byte)PacketCnt, _msgType, (byte)qiPacketInfo.NegotiationPhase[cnt].Checksum_Value);

                    qiPacket.Phase_Type = AppFrameWork.Phase_Type.Negotiation_phase;

                    //assign slno index
                    qiPacket.packetInd = qiPacketInfo.NegotiationPhase[cnt].repetmsgindex;

                    qiPacket.IsRetryDisabled = qiPacketInfo.NegotiationPhase[cnt].disableRetry;

                    if (qiPacketInfo.NegotiationPhase[cnt].PreambleCount != 11)
                    {
                        qiPacket.PreambleCount = (byte)qiPacketInfo.NegotiationPhase[cnt].PreambleCount;
                        CustomPreamble_List.Add(qiPacket);
                    }

                    if (qiPacketInfo.NegotiationPhase[cnt].PayLoad != "")
                    {
                        List<byte> payLoadList = AppFrameWork.StaticHelpers.String2ByteList(qiPacketInfo.NegotiationPhase[cnt].PayLoad);

                        for (int j = 0; j < payLoadList.Count; j++)
                            qiPacket.payload.Add(payLoadList[j]);
                    }
                    else if (qiPacketInfo.NegotiationPhase[cnt].SelectedPacketsPayLoadList.Count > 0)
                    {
                        byte[] _bytearray = objHelperMethods.GetPayLoadByteArray(qiPacketInfo.NegotiationPhase[cnt]);
                        if (_bytearray != null && _bytearray.Length > 0)
                        {
                            qiPacket.payload.AddRange(_bytearray);
                        }
                    }

                    Custom_Payload_List.Add(qiPacket);

                    //Special packet configuration using "ConfigurePacket" method
                    if (qiPacketInfo.NegotiationPhase[cnt].CorruptCheckSum)
                    {
                        qiPacket.ChucksumMode = CustomChucksumMode.UserDefined;
                        CustomChecksum_List.Add(qiPacket);
                    }

                    NegPhaseList.Add(qiPacket);
                }

                //Power Transfer phase
                int CommTimeout = 5000;     //setting a default timeout value to ping phase
                // 2000 works as the unchanged marker; the RPM3 block below checks for it to tell
                // whether a calibration timeout was set.
                double timeout_RP8 = 2000;
                double timeout_RP16 = 2000;
                // Counts received-power entries; more than one triggers the count-based RP timer
                // setup later.
                int rp_cnt = 0;
                for (int cnt = 0; cnt < qiPacketInfo.PowerTxPhase.Count; cnt++)
                {
                    byte _msgType = (byte)qiPacketInfo.PowerTxPhase[cnt].msgType;
                    // Entries with neither looping nor insert-after set become sequence packets.
                    // The others are configured straight on the tester in the else branch.
                    if (qiPacketInfo.PowerTxPhase[cnt].IsLoopingEnabled == false && qiPacketInfo.PowerTxPhase[cnt].insertPacketAfterRP_CE == false)
                    {
                        int PacketCnt = 0;

                        if (qiPacketInfo.PowerTxPhase[cnt].PacketCount > 0)
                            PacketCnt = (int)qiPacketInfo.PowerTxPhase[cnt].PacketCount;

                        QiPacket qiPacket = new QiPacket(qiPacketInfo.PowerTxPhase[cnt].T_Start, (byte)PacketCnt, _msgType, (byte)qiPacketInfo.PowerTxPhase[cnt].Checksum_Value);

                        // Communication_Frequency entries are rebuilt with T_Interval as their
                        // timing, which discards the packet built just above.
                        if (qiPacketInfo.PowerTxPhase[cnt].msgType == MsgType.Communication_Frequency)
                            qiPacket = new QiPacket(qiPacketInfo.PowerTxPhase[cnt].T_Interval, (byte)PacketCnt, _msgType, (byte)qiPacketInfo.PowerTxPhase[cnt].Checksum_Value);

                        //For getting forward signal other than 105kHz, for MPP coils
                        if (QIHelper.modeValueinCustomeMode != -1)
                        {
                            // Message byte 49 enables 16-bit RP only when the selected coil is in
                            // CoilFilter; with any other coil, no call is made. Every other
                            // message type disables it. The call repeats for each entry, so later
                            // entries issue it again.
                            if (_msgType == 49)
                            {
                                if (CommonHelper.CoilFilter.Contains(QIHelper.SelectedcoilTypeinFW.ToString()))
                                {
                                    testerAPI.ObjTesterAPI.Configure16bitRPinsteadof8bit(true, QIHelper.modeValueinCustomeMode);
                                }
                            }
                            else
                            {
                                testerAPI.ObjTesterAPI.Configure16bitRPinsteadof8bit(false, QIHelper.modeValueinCustomeMode);
                            }
                        }
                        else
                            testerAPI.ObjTesterAPI.Configure16bitRPinsteadof8bit(false);

                        // Received-power entries join no packet list; they only set the timing
                        // flags, the communication timeout and the RPM3 timeouts.
                        if (qiPacketInfo.PowerTxPhase[cnt].msgType == MsgType.Received_Power || qiPacketInfo.PowerTxPhase[cnt].msgType == MsgType.Received_PowerA)
                        {
                            rp_cnt = rp_cnt + 1;
                            QIHelper.RP_Customtiming = true;
                            QIHelper.RP_Defaulttiming_Config = false;

                            // The cast to int drops any fraction of T_Recevied.
                            CommTimeout = (int)qiPacketInfo.PowerTxPhase[cnt].T_Recevied;

                            if (qiPacketInfo.PowerTxPhase[cnt].msgType == MsgType.Received_PowerA)
                            {
                                for (int i = 0; i < qiPacketInfo.PowerTxPhase[cnt].SelectedPacketsPayLoadList.Count; i++)
                                {
                                    // Mode index "0" sets the RP8 timeout and "4" sets the RP16
                                    // timeout. For example, T_Recevied 1500 with index "4" makes
                                    // timeout_RP16 1500, which turns on the frame timeout below.
                                    if (qiPacketInfo.PowerTxPhase[cnt].SelectedPacketsPayLoadList[i].FieldDisplayString == "Mode(B0-b2:0)")
                                    {
                                        if (qiPacketInfo.PowerTxPhase[cnt].SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex == "0")
                                            timeout_RP8 = qiPacketInfo.PowerTxPhase[cnt].T_Recevied;

                                        else if (qiPacketInfo.PowerTxPhase[cnt].SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex == "4")
                                            timeout_RP16 = qiPacketInfo.PowerTxPhase[cnt].T_Recevied;
                                    }
                                }
                            }

                        }
                        else
                        {
                            qiPacket.Phase_Type = AppFrameWork.Phase_Type.Power_transfer_Phase;

                            //assign slno index
                            qiPacket.packetInd = qiPacketInfo.PowerTxPhase[cnt].repetmsgindex;

                            // In this phase only counts above 11 are queued as custom preambles; a
                            // count below 11 is ignored.
                            if (qiPacketInfo.PowerTxPhase[cnt].PreambleCount > 11)
                            {
                                qiPacket.PreambleCount = (byte)qiPacketInfo.PowerTxPhase[cnt].PreambleCount;
                                CustomPreamble_List.Add(qiPacket);
                            }

                            if (qiPacketInfo.PowerTxPhase[cnt].PayLoad != "")
                            {
                                List<byte> payLoadList = AppFrameWork.StaticHelpers.String2ByteList(qiPacketInfo.PowerTxPhase[cnt].PayLoad);

                                for (int j = 0; j < payLoadList.Count; j++)
                                    qiPacket.payload.Add(payLoadList[j]);
                            }
                            else if (qiPacketInfo.PowerTxPhase[cnt].SelectedPacketsPayLoadList.Count > 0)
                            {
                                byte[] _bytearray = objHelperMethods.GetPayLoadByteArray(qiPacketInfo.PowerTxPhase[cnt]);
                                if (_bytearray != null && _bytearray.Length > 0)
                                    qiPacket.payload.AddRange(_bytearray);
                            }

                            Custom_Payload_List.Add(qiPacket);

                            //Special packet configuration using "ConfigurePacket" method
                            if (qiPacketInfo.PowerTxPhase[cnt].CorruptCheckSum)
                            {
                                qiPacket.ChucksumMode = CustomChucksumMode.UserDefined;
                                CustomChecksum_List.Add(qiPacket);
                            }

                            PowerTxPhaseList.Add(qiPacket);
                        }
                    }
                    else
                    {
                        // If both flags are set, looping wins and the insert-after branch is
                        // skipped.
                        if (qiPacketInfo.PowerTxPhase[cnt].IsLoopingEnabled == true)
                        {
                            string s_varType = qiPacketInfo.PowerTxPhase[cnt].StartOfPTphaseLoopPacket;
                            byte[] payLoadData = objHelperMethods.GetPayLoadByteArray(qiPacketInfo.PowerTxPhase[cnt]);
                            // The interval is divided by 1000 for the timer argument, and the
                            // count slot carries repetmsgindex instead of PacketCount.
                            QiPacket LoopingPacket = new QiPacket(qiPacketInfo.PowerTxPhase[cnt].loopingtIntervalTime / 1000, (byte)qiPacketInfo.PowerTxPhase[cnt].repetmsgindex, (byte)qiPacketInfo.PowerTxPhase[cnt].msgType, (byte)qiPacketInfo.PowerTxPhase[cnt].Checksum_Value);
                            LoopingPacket.payload = payLoadData.ToList<byte>();
                            List<QiPacket> list = new List<QiPacket>();
                            list.Add(LoopingPacket);
                            // StartOfPTphaseLoopPacket picks the RP ("RP") or CE ("CE") timer. Any
                            // other value sends nothing, even though the packet was built.
                            if (s_varType == "RP")
                                testerAPI.ObjTesterAPI.LoopPacketwithTimer(true, QIHelper.Custom_SelectedRpModeVal, list);
                            else if (s_varType == "CE")
                                testerAPI.ObjTesterAPI.LoopPacketwithTimer(false, QIHelper.Custom_SelectedRpModeVal, list);
                        }
                        else if (qiPacketInfo.PowerTxPhase[cnt].insertPacketAfterRP_CE == true)
                        {
                            byte[] payLoadData = objHelperMethods.GetPayLoadByteArray(qiPacketInfo.PowerTxPhase[cnt]);
                            // The insert-after entry is handed straight to the tester with the
                            // current RP mode and is not queued in any list.
                            testerAPI.ObjTesterAPI.ObjCommonAPILib.InsertPacketAfter_RP_CE(true, (int)QIHelper.Custom_SelectedRpModeVal, qiPacketInfo.PowerTxPhase[cnt].msgType, payLoadData);
                        }
                    }
                }

                /* For RPM3 - Standard mailbox messages calibration phase ------ Reference names are plate and frame temperature*/
                List<QiPacketInfoModel> RMP_CalibrationPhase = new List<QiPacketInfoModel>();
                // Only received-power-A calibration entries are kept. The first one is treated as
                // the plate reference and the second as the frame reference.
                for (int cnt = 0; cnt < qiPacketInfo.CalibrationPhase.Count; cnt++)
                {
                    if (qiPacketInfo.CalibrationPhase[cnt].msgType == MsgType.Received_PowerA)
                        RMP_CalibrationPhase.Add(qiPacketInfo.CalibrationPhase[cnt]);
                }

                // The value -1 stays when there is no matching entry: with only one calibration
                // entry, the frame index stays -1.
                int Plate_Ref_selInd = -1;
                int Frame_Ref_selInd = -1;

                //calibration RP8(standard message) pkt modification
                if (RMP_CalibrationPhase?.Count > 0)
                {
                    for (int i = 0; i < RMP_CalibrationPhase.Count; i++)
                    {
                        // When the mode field is missing, Find returns null, and Convert.ToInt32
                        // of a null string gives 0.
                        QiPacketField field = RMP_CalibrationPhase[i].SelectedPacketsPayLoadList.Find(x => x.FieldDisplayString == "Mode(B0-b2:0)");
                        if (i == 0)
                            Plate_Ref_selInd = Convert.ToInt32(field?.SelectedComboBoxEntryIndex);
                        else if (i == 1)
                            Frame_Ref_selInd = Convert.ToInt32(field?.SelectedComboBoxEntryIndex);
                    }

                    // The two indexes are combined bitwise, for example plate 2 and frame 1 give
                    // 3. If either is -1, the result is -1.
                    int Final_Ref_Mode = Plate_Ref_selInd | Frame_Ref_selInd;
                    // When both differ from their reference values (plate 1, frame 2), the
                    // combined mode goes with 6. When only plate differs, it goes with 2, and when
                    // only frame differs, with 4. When both match, nothing is replaced.
                    if (Plate_Ref_selInd != 1 && Frame_Ref_selInd != 2)
                    {
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.ReplaceRPpacket(6, Final_Ref_Mode, 0);
                    }
                    else if (Plate_Ref_selInd != 1)
                    {
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.ReplaceRPpacket(2, Plate_Ref_selInd, 0);
                    }
                    else if (Frame_Ref_selInd != 2)
                    {
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.ReplaceRPpacket(4, Frame_Ref_selInd, 0);
                    }
                }

                // RP_Defaulttiming_Config can still be true from an earlier call that set custom
                // RP timing. When this call has no received-power entries, ConfigureRPP is put
                // back to 5000 for a DUT profile on Customrev1x with a non-PMA coil.
                if (QIHelper.RP_Defaulttiming_Config && QIHelper._dutProfile == DutProfile.DUT && QIHelper.CustomVer == CustomModeVersion.Customrev1x
                    && QIHelper.SelectedcoilTypeinFW != CoilType.PMA_i_PC && QIHelper.SelectedcoilTypeinFW != CoilType.PMA_o_PO)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 5000);
                    QIHelper.RP_Defaulttiming_Config = false;
                }

                if (QIHelper._dutProfile == DutProfile.RPM3)
                {
                    // A timeout counts as set only when it moved away from the 2000 marker; if
                    // neither moved, the calibration timer is not touched.
                    bool isPlateRevTimeout = (timeout_RP8 != 2000) ? true : false;
                    bool isFrameRevTimeout = (timeout_RP16 != 2000) ? true : false;
                    if (isPlateRevTimeout || isFrameRevTimeout)
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.CalibrationconfigurableTimer(2, false,
                                 false, false, false, false, isPlateRevTimeout, isFrameRevTimeout, 0, 0, 0, 0, 0, timeout_RP8, timeout_RP16);
                }
                else
                {
                    // Outside RPM3, custom RP timing pushes the last T_Recevied and marks default
                    // timing as pending, so the next call can restore 5000.
                    if (QIHelper.RP_Customtiming)
                    {
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, CommTimeout);
                        QIHelper.RP_Defaulttiming_Config = true;
                        QIHelper.RP_Customtiming = false;
                    }
                }


                // With, for example, three received-power entries, the timer is set up with a
                // count of 2.
                if (rp_cnt > 1)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.RP_TimerConfiguration_based_on_Count((int)QIHelper.Custom_SelectedRpModeVal, rp_cnt - 1);
                }

                // Each custom list is either sent or explicitly disabled with null, so settings
                // from an earlier call do not linger when a list is empty.
                if (CustomChecksum_List.Count > 0)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomChecksum(true, CustomChecksum_List);
                }
                else
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomChecksum(false, null);

                if (Custom_Payload_List.Count > 0)
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketConfiguration(true, Custom_Payload_List);
                else
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PacketConfiguration(false, null);

                if (CustomPreamble_List.Count > 0)
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomPreamble(true, CustomPreamble_List);
                else
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.PutCustomPreamble(false, null);

                // An empty select list sends nothing here; the select sequence is only turned off
                // by the all-empty check below.
                if (SelectPhaseList?.Count > 0)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.SelectPhase, SelectPhaseList);
                    AppFrameWork.StatusWindow.Status = "Sent : " + Phase_Type.SelectPhase + " Packets";
                }

                if (NegPhaseList?.Count > 0)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.NegPhasePacketSeqConfiguration(NegPhaseList);
                    AppFrameWork.StatusWindow.Status = "Sent : " + Phase_Type.Negotiation_phase + " Packets";
                }
                else
                {
                    // RPM3 still gets an empty negotiation sequence when there are no negotiation
                    // packets.
                    if (QIHelper._dutProfile == DutProfile.RPM3)
                        testerAPI.ObjTesterAPI.ObjCommonAPILib.NegPhasePacketSeqConfiguration(new List<QiPacket>());
                }

                if (QIHelper.Is_EndNeg_Autoupdate_Enabled)
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.AutoUpdate_SRQ_EndNeg_Cnt(true);

                // The power-transfer list passes through the helper filter before it is sent; when
                // it is empty, an empty sequence is still enabled.
                if (PowerTxPhaseList?.Count > 0)
                {
                    List<QiPacket> PT_pkt_list = objHelperMethods.Filter_PT_Pkts_List(PowerTxPhaseList);
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.Power_transfer_Phase, PT_pkt_list);
                    AppFrameWork.StatusWindow.Status = "Sent : " + Phase_Type.Power_transfer_Phase + " Packets";
                }
                else
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(true, Phase_Type.Power_transfer_Phase, new List<QiPacket>());

                // When all three phases are empty, custom sequencing is turned off and ping is
                // restricted from the flow.
                if (SelectPhaseList?.Count <= 0 && NegPhaseList?.Count <= 0 && PowerTxPhaseList?.Count <= 0)
                {
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomPacketSequenceConfiguration(false, Phase_Type.SelectPhase);
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(true, MsgType.Ping);
                }
                // The detach runs after every setting has been sent.
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SimulateDetach();

                // The model is kept on the shared controller helper once configuration finishes
                // without an exception.
                ModuleHelperTPR.m_controllerHelper.ConfigQIpackets = qiPacketInfo;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "CustomAPIConfiguration -> PutQiPacketInformation()" + ex);
            }
        }

        /// <summary>
        /// The reset runs once, then each frequency model is configured in list order.
        /// </summary>
        public void PutTPRPacketInformation_MPP(MppTprModel mppTprModel)
        {
            DefaultResetConfiguration_before128kHz();
            foreach (freqModelTpr freqslist in mppTprModel.freqModels)
            {
                ConfigureMPPPacketSequence(freqslist.freqName, freqslist.PhaseModels);
            }
        }

        /// <summary>
        /// The Freq argument is overwritten. Element 0 is always configured at 128 and element 1 at
        /// 360, so data needs at least two entries or the indexing throws, since nothing here
        /// catches it.
        /// </summary>
        public void PutTPRPacketInformation_MPP(MPPPacketInfoModel PacketInfo_MPPTPR, string Freq)
        {
            QiControllerInfoModel phaseConfig  = null; 
            //this configuration is only for 128kHz TPR packets. You should always do the default reset config first..
            //before configuring the packets for other freq. 
            DefaultResetConfiguration_before128kHz();
            Freq = "128";
            phaseConfig = PacketInfo_MPPTPR.data[0];
            ConfigureMPPPacketSequence(Freq, phaseConfig);

            //For 360KHz
            phaseConfig = PacketInfo_MPPTPR.data[1];
            Freq = "360";
            ConfigureMPPPacketSequence(Freq, phaseConfig);
        }

        /// <summary>
        /// The order is custom mode first (only if not already enabled), then the spec version,
        /// then the default custom-mode state.
        /// </summary>
        private void DefaultResetConfiguration_before128kHz()
        {
            //Engage custom mode if it is not in custom mode.
            if (QIHelper.EnabledCustomMode == false)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();

            //Before configuring the 128kHz, setup (Protocollevel) Q or Qi Spec in the customized mailbox messages...supposed to be based on DUT mode.
            ConfigureMPPSpecVersion();

            //Set the tester in to custom-mode 3 setting
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SetDefaultCustomModeState();
        }

        /// <summary>
        /// The offset is stored and sent only in MPP_TPR mode; in any other mode the call does
        /// nothing.
        /// </summary>
        public void PutPRECTOffSetRunTimePacketConfiguration(PrectOffset pRectOff)
        {
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
            {
                QIHelper.PrectOffset_MppTpr = pRectOff.prectOffsetValue;
                testerAPI.ObjTesterAPI.PRECT_Offset(QIHelper.PrectOffset_MppTpr);
            }
        }
               
        /// <summary>
        /// Returns the last stored offset, with no tester query.
        /// </summary>
        public PrectOffset GetPRECTOffSetRunTimePacketConfiguration()
        {
            PrectOffset poff = new PrectOffset();
            poff.prectOffsetValue = QIHelper.PrectOffset_MppTpr;
            return poff;
        }  

        /// <summary>
        /// Ver19 and Ver20 both send Ver19, Ver14 sends Ver14, and every other decoded mode sends
        /// Ver11.
        /// </summary>
        private void ConfigureMPPSpecVersion()
        {
            if (DecodeHelper.DecodedAppmode == QIAppMode.MPPMode_Ver19 || DecodeHelper.DecodedAppmode == QIAppMode.MPPMode_Ver20)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.MPPMode_Ver19, false);
            else if (DecodeHelper.DecodedAppmode == QIAppMode.MPPMode_Ver14)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.MPPMode_Ver14, false);
            else // for starting the test plan with other versions
                testerAPI.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.MPPMode_Ver11, false); 
        }
    }
}
