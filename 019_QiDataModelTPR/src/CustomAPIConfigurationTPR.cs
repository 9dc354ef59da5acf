/*
 * Builds the default Qi packet script for the tester's custom mode and resets related shared
 * settings. GetDefaultQiPackets reads the custom mode version and firmware coil type from static
 * QIHelper state. It then creates ID/Config packets, optional Negotiation and Calibration packets,
 * and a final Power Tx control error packet. Each packet is filed both in the returned flat list
 * and in a phase-grouped QiControllerInfoModel. That grouped model is published to
 * ModuleHelperTPR.m_controllerHelper.ConfigQIpackets, so other code can read the same defaults by
 * phase. GetQiDefaultValues stores the current load in QIHelper and resets the tester's custom
 * mode state through the controller API captured at construction.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using TelroTraTPR;
using QiDataModelTPR.Helpers;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System.Collections.Generic;

namespace QiDataModelTPR
{
    public partial class CustomAPIConfigurationTPR : iUICustomAPIConfiguration
    {
        #region variables

        private QiDataResultsModel.UIModels.ExerciserRetainValueModel objExcRetModel;
        /// <summary>
        /// Controller API used for tester calls. GetQiDefaultValues always dereferences it, and
        /// GetDefaultQiPackets dereferences it only when Ethernet is disconnected, so both need it
        /// to be non-null by then.
        /// </summary>
        private QiApiLib_TPR testerAPI = null;
        private double xID_Vrect_128 = 0.0;
        private double xID_Vrect_360 = 0.0;

        #endregion variables

        /// <summary>
        /// Reads the controller from the module helper once. A controller assigned to the helper
        /// after this instance exists is not picked up.
        /// </summary>
        public CustomAPIConfigurationTPR()
        {

            // The null-conditional access leaves testerAPI null instead of throwing when
            // ModuleHelperTPR.m_controllerHelper is not set yet, so construct this object after
            // that helper exists.
            testerAPI = ModuleHelperTPR.m_controllerHelper?.C3Controller;
            objExcRetModel = new QiDataResultsModel.UIModels.ExerciserRetainValueModel();
        }

        /// <summary>
        /// Resets shared custom mode state in a fixed order. The load reported by GetSetLoadValues
        /// becomes QIHelper's current resistive load, then the tester restores its default custom
        /// mode state, then the QIHelper calibration-phase flag is cleared.
        /// </summary>
        public void GetQiDefaultValues()
        {
            QIHelper._dCurrentresistiveload = GetSetLoadValues().Load;

            // Throws NullReferenceException when testerAPI was left null by the constructor.
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SetDefaultCustomModeState();
            QIHelper.DisCalibphaseinExermodeboolena = false;
        }

        /// <summary>
        /// Builds the default packet sequence for the selected custom mode version and coil type.
        /// </summary>
        /// <returns></returns>
        public List<QiPacketInfoModel> GetDefaultQiPackets()
        {
            // Phase-grouped view of the script. Every packet built below is appended to one of its
            // phase lists and, in the same order, to the flat list that is returned. The model is
            // published at the end.
            QiControllerInfoModel m_ConfigPhaseInfo = new QiControllerInfoModel();
            var objhelper = new HelperMethods_TPR();
            List<QiPacketInfoModel> objQIPacketInfoModels = new List<QiPacketInfoModel>();
            // The three ID/Config packets (Ids 0 to 2) are created for every version and coil, all
            // with preamble count 11, T_Silent 9.5, T_Start 15 and T_Wake 40. Only the label and
            // the payload type differ.
            QiPacketInfoModel objIdconfPkt = new QiPacketInfoModel();
            objIdconfPkt.PreambleCount = 11;
            objIdconfPkt.repetmsgindex = 0;
            objIdconfPkt.T_Silent = 9.5;
            objIdconfPkt.T_Start = 15;
            objIdconfPkt.T_Wake = 40;
            objIdconfPkt.PacketPhase = "ID/Config Phase";
            objIdconfPkt.PacketStrength = "Signal Strength (0x01)";
            objIdconfPkt.Id = 0;
            // The helper builds the payload from the message type alone; an empty string and null
            // are passed for the other arguments.
            objIdconfPkt.SelectedPacketsPayLoadList = objhelper.UpdatePayloadData(AppFrameWork.MsgType.Signal_Strength, "", null);
            objQIPacketInfoModels.Add(objIdconfPkt);
            m_ConfigPhaseInfo.ConfigPhase.Add(objIdconfPkt);
            //--------
            QiPacketInfoModel objIDPkt = new QiPacketInfoModel();
            objIDPkt.PreambleCount = 11;
            objIDPkt.repetmsgindex = 0;
            objIDPkt.T_Silent = 9.5;
            objIDPkt.T_Start = 15;
            objIDPkt.T_Wake = 40;
            objIDPkt.Id = 1;
            objIDPkt.PacketPhase = "ID/Config Phase";
            objIDPkt.PacketStrength = "Identification Packet (0x71)";
            objIDPkt.SelectedPacketsPayLoadList = objhelper.UpdatePayloadData(AppFrameWork.MsgType.Identification, "", null);
            objQIPacketInfoModels.Add(objIDPkt);
            m_ConfigPhaseInfo.ConfigPhase.Add(objIDPkt);

            QiPacketInfoModel objCfgPkt = new QiPacketInfoModel();
            objCfgPkt.PreambleCount = 11;
            objCfgPkt.repetmsgindex = 0;
            objCfgPkt.T_Silent = 9.5;
            objCfgPkt.T_Start = 15;
            objCfgPkt.T_Wake = 40;
            objCfgPkt.Id = 2;
            objCfgPkt.PacketPhase = "ID/Config Phase";
            objCfgPkt.SelectedPacketsPayLoadList = objhelper.UpdatePayloadData(AppFrameWork.MsgType.Configuration, "", null);
            objCfgPkt.PacketStrength = "Configuration (0x51)";
            objQIPacketInfoModels.Add(objCfgPkt);
            m_ConfigPhaseInfo.ConfigPhase.Add(objCfgPkt);
            // Becomes true only when a Negotiation/Calibration block is added below. It decides
            // whether the control error packet gets Id 12 or Id 3, so Ids stay consecutive either
            // way.
            bool bIsCalibrOffsetPktReq = false;
            // Version 1.2.1 uses the older payload builders (UpdateFODStatusPayload and
            // UpdateSpecificRequestPayload) and a different packet order from the 1.2.2 and 1.3.x
            // branch.
            if (QIHelper.CustomVer == CustomModeVersion.V_1_2_1)
            {
                // Negotiation and Calibration packets are added for every coil type except T15_0,
                // T15_1, T15_3, T15_5, T15_6 and T15_9. T15_7 is outside that list, so the
                // trailing test for it does not change the result. For example, T15_2 enters here,
                // while T15_3 goes straight to the control error packet.
                if (!(QIHelper.SelectedcoilTypeinFW == CoilType.T15_0 ||
                    QIHelper.SelectedcoilTypeinFW == CoilType.T15_1 ||
                    QIHelper.SelectedcoilTypeinFW == CoilType.T15_3 ||
                    QIHelper.SelectedcoilTypeinFW == CoilType.T15_5 ||
                    QIHelper.SelectedcoilTypeinFW == CoilType.T15_6 ||
                    QIHelper.SelectedcoilTypeinFW == CoilType.T15_9) ||
                    QIHelper.SelectedcoilTypeinFW == CoilType.T15_7)
                {
                    // Negotiation packets differ from ID/Config ones: they set an explicit msgType
                    // and a T_ResponseTimeOut of 15, and set no T_Wake.
                    QiPacketInfoModel objFODstatPkt0 = new QiPacketInfoModel();
                    objFODstatPkt0.PreambleCount = 11;
                    objFODstatPkt0.msgType = AppFrameWork.MsgType.FOD_Status;
                    objFODstatPkt0.repetmsgindex = 0;
                    objFODstatPkt0.T_Start = 15;
                    objFODstatPkt0.T_Silent = 9.5;
                    objFODstatPkt0.T_ResponseTimeOut = 15;
                    objFODstatPkt0.PacketPhase = "Negotiation Phase";
                    objFODstatPkt0.PacketStrength = "FOD Status (0x22)";
                    objFODstatPkt0.Id = 3;
                    //----------------
                    string payload = "20";
                    // The FOD Status payload is built from two "0" fields plus the string held in
                    // payload.
                    objFODstatPkt0.SelectedPacketsPayLoadList = objhelper.UpdateFODStatusPayload("0", "0", payload);
                    objQIPacketInfoModels.Add(objFODstatPkt0);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objFODstatPkt0);

                    // Ids 4 and 5 are two General Request packets that differ only in payload,
                    // "30" here and "31" next.
                    QiPacketInfoModel objFODstatPkt1 = new QiPacketInfoModel();
                    objFODstatPkt1.PreambleCount = 11;
                    objFODstatPkt1.msgType = AppFrameWork.MsgType.genralRequest;
                    objFODstatPkt1.repetmsgindex = 0;
                    objFODstatPkt1.T_Start = 15;
                    objFODstatPkt1.T_Silent = 9.5;
                    objFODstatPkt1.T_ResponseTimeOut = 15;
                    objFODstatPkt1.PacketPhase = "Negotiation Phase";
                    objFODstatPkt1.PacketStrength = "General Request (0x07)";
                    objFODstatPkt1.Id = 4;
                    objFODstatPkt1.SelectedPacketsPayLoadList = objhelper.UpdateGenralRequestPayload("30");
                    objQIPacketInfoModels.Add(objFODstatPkt1);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objFODstatPkt1);

                    QiPacketInfoModel objGRQFODstatPkt = new QiPacketInfoModel();
                    objGRQFODstatPkt.PreambleCount = 11;
                    objGRQFODstatPkt.msgType = AppFrameWork.MsgType.genralRequest;
                    objGRQFODstatPkt.repetmsgindex = 0;
                    objGRQFODstatPkt.T_Start = 15;
                    objGRQFODstatPkt.T_Silent = 9.5;
                    objGRQFODstatPkt.T_ResponseTimeOut = 15;
                    objGRQFODstatPkt.PacketPhase = "Negotiation Phase";
                    objGRQFODstatPkt.PacketStrength = "General Request (0x07)";
                    objGRQFODstatPkt.Id = 5;
                    //------------
                    objGRQFODstatPkt.SelectedPacketsPayLoadList = objhelper.UpdateGenralRequestPayload("31");
                    objQIPacketInfoModels.Add(objGRQFODstatPkt);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objGRQFODstatPkt);

                    // Specific Requests take Ids 6 to 9 in this order: Ping Response Delay,
                    // Minimum Power, Guaranteed Power, then the calibration packet mask.
                    QiPacketInfoModel objSRQPkt0 = new QiPacketInfoModel();
                    objSRQPkt0.PreambleCount = 11;
                    objSRQPkt0.msgType = AppFrameWork.MsgType.Specific_Request;
                    objSRQPkt0.repetmsgindex = 0;
                    objSRQPkt0.T_Start = 15;
                    objSRQPkt0.T_Silent = 9.5;
                    objSRQPkt0.T_ResponseTimeOut = 15;
                    objSRQPkt0.PacketPhase = "Negotiation Phase";
                    objSRQPkt0.PacketStrength = "Specific Request (0x20)";
                    objSRQPkt0.Id = 6;
                    // The Ping Response Delay value is looked up per firmware coil type by the
                    // helper.
                    objSRQPkt0.SelectedPacketsPayLoadList = objhelper.UpdateSpecificRequestPayload(SpecificRequestField.PingResponseDelay, objhelper.Get_SRQ_GPValue(QIHelper.SelectedcoilTypeinFW));
                    objQIPacketInfoModels.Add(objSRQPkt0);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objSRQPkt0);

                    QiPacketInfoModel objSRQPkt = new QiPacketInfoModel();
                    objSRQPkt.PreambleCount = 11;
                    objSRQPkt.msgType = AppFrameWork.MsgType.Specific_Request;
                    objSRQPkt.repetmsgindex = 0;
                    objSRQPkt.T_Start = 15;
                    objSRQPkt.T_Silent = 9.5;
                    objSRQPkt.T_ResponseTimeOut = 15;
                    objSRQPkt.PacketPhase = "Negotiation Phase";
                    objSRQPkt.PacketStrength = "Specific Request (0x20)";
                    objSRQPkt.Id = 7;
                    objSRQPkt.SelectedPacketsPayLoadList = objhelper.UpdateSpecificRequestPayload(SpecificRequestField.MinimumPower, objhelper.Get_SRQ_MPValue(QIHelper.SelectedcoilTypeinFW));
                    objQIPacketInfoModels.Add(objSRQPkt);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objSRQPkt);

                    QiPacketInfoModel objSRQPkt1 = new QiPacketInfoModel();
                    objSRQPkt1.PreambleCount = 11;
                    objSRQPkt1.msgType = AppFrameWork.MsgType.Specific_Request;
                    objSRQPkt1.repetmsgindex = 0;
                    objSRQPkt1.T_Start = 15;
                    objSRQPkt1.T_Silent = 9.5;
                    objSRQPkt1.T_ResponseTimeOut = 15;
                    objSRQPkt1.PacketPhase = "Negotiation Phase";
                    objSRQPkt1.PacketStrength = "Specific Request (0x20)";
                    objSRQPkt1.Id = 8;
                    // Guaranteed Power is the fixed value "49", the same value the 1.3 branch
                    // sends.
                    objSRQPkt1.SelectedPacketsPayLoadList = objhelper.UpdateSpecificRequestPayload(SpecificRequestField.GuaranteedPower, "49");
                    objQIPacketInfoModels.Add(objSRQPkt1);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objSRQPkt1);

                    QiPacketInfoModel objSRQPkt2 = new QiPacketInfoModel();
                    objSRQPkt2.PreambleCount = 11;
                    objSRQPkt2.msgType = AppFrameWork.MsgType.Specific_Request;
                    objSRQPkt2.repetmsgindex = 0;
                    objSRQPkt2.T_Start = 15;
                    objSRQPkt2.T_Silent = 9.5;
                    objSRQPkt2.T_ResponseTimeOut = 15;
                    objSRQPkt2.PacketPhase = "Negotiation Phase";
                    objSRQPkt2.PacketStrength = "Specific Request (0x20)";
                    objSRQPkt2.Id = 9;
                    //-------------
                    string calpacketmask = "3";
                    if (QIHelper.SelectedcoilTypeinFW == CoilType.T15_1 ||
                QIHelper.SelectedcoilTypeinFW == CoilType.T15_7)
                    {
                        calpacketmask = "1";
                    }
                    objSRQPkt2.SelectedPacketsPayLoadList = objhelper.UpdateSpecificRequestPayload(SpecificRequestField.CalibrationPacketMask, calpacketmask);
                    objQIPacketInfoModels.Add(objSRQPkt2);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objSRQPkt2);
                    // Ids 3 to 11 are now taken, so the control error packet below becomes Id 12.
                    bIsCalibrOffsetPktReq = true;
                    //----------------------------------------------------
                    QiPacketInfoModel objRPPkt = new QiPacketInfoModel();
                    objRPPkt.PreambleCount = 11;
                    objRPPkt.msgType = AppFrameWork.MsgType.RecievedPower;
                    objRPPkt.repetmsgindex = 0;
                    objRPPkt.T_Interval = 250;
                    objRPPkt.T_Recevied = 500;
                    objRPPkt.T_ResponseTimeOut = 15;
                    objRPPkt.PacketPhase = "Calibration Phase";
                    objRPPkt.PacketStrength = "24-bit Received Power Packet (0x31)";
                    objRPPkt.Id = 10;
                    //------------------ 
                    objRPPkt.SelectedPacketsPayLoadList = objhelper.Update24BitRpInCalibPhase(1);
                    objQIPacketInfoModels.Add(objRPPkt);
                    m_ConfigPhaseInfo.CalibrationPhase.Add(objRPPkt);

                    QiPacketInfoModel objRPPkt1 = new QiPacketInfoModel();
                    objRPPkt1.PreambleCount = 11;
                    objRPPkt1.msgType = AppFrameWork.MsgType.RecievedPower;
                    objRPPkt1.repetmsgindex = 0;
                    objRPPkt1.T_Interval = 250;
                    objRPPkt1.T_Recevied = 2000;
                    objRPPkt1.T_ResponseTimeOut = 15;
                    objRPPkt1.PacketPhase = "Calibration Phase";
                    objRPPkt1.PacketStrength = "24-bit Received Power Packet (0x31)";
                    objRPPkt1.Id = 11;
                    //------------------ 
                    objRPPkt1.SelectedPacketsPayLoadList = objhelper.Update24BitRpInCalibPhase(2);
                    objQIPacketInfoModels.Add(objRPPkt1);
                    m_ConfigPhaseInfo.CalibrationPhase.Add(objRPPkt1);

                }
            }
            else if (QIHelper.CustomVer == CustomModeVersion.V_1_2_2 ||
                QIHelper.CustomVer == CustomModeVersion.V_1_3_0_Ver ||
                QIHelper.CustomVer == CustomModeVersion.V_1_3_1 ||
                QIHelper.CustomVer == CustomModeVersion.V1_3_0_WPC3Baseline ||
                QIHelper.CustomVer == CustomModeVersion.V1_3_1_FastWPC3 ||
                 QIHelper.CustomVer == CustomModeVersion.V1_3_1_ExtendedV3 ||
                QIHelper.CustomVer == CustomModeVersion.V1_3_1_ExtendedMPP)
            {
                // Seven versions share this branch. Here T15_7 is excluded too, so packets are
                // added for every coil except T15_0, T15_1, T15_3, T15_5, T15_6, T15_7 and T15_9;
                // T15_11 is outside that list, so its trailing test does not change the result. A
                // version that is in neither list adds nothing here and leaves
                // bIsCalibrOffsetPktReq false.
                if (!(QIHelper.SelectedcoilTypeinFW == CoilType.T15_0 ||
            QIHelper.SelectedcoilTypeinFW == CoilType.T15_1 ||
            QIHelper.SelectedcoilTypeinFW == CoilType.T15_3 ||
            QIHelper.SelectedcoilTypeinFW == CoilType.T15_5 ||
            QIHelper.SelectedcoilTypeinFW == CoilType.T15_9 ||
            QIHelper.SelectedcoilTypeinFW == CoilType.T15_7 ||
            QIHelper.SelectedcoilTypeinFW == CoilType.T15_6) || QIHelper.SelectedcoilTypeinFW == CoilType.T15_11)
                {

                    // Both FOD Status packets in this branch (Ids 3 and 4) use
                    // UpdateFODStatusPacket_1_3 and differ only in the parameter held in param,
                    // "0" or "1".
                    QiPacketInfoModel objFODstatPkt0 = new QiPacketInfoModel();
                    objFODstatPkt0.PreambleCount = 11;
                    objFODstatPkt0.msgType = AppFrameWork.MsgType.FOD_Status;
                    objFODstatPkt0.repetmsgindex = 0;
                    objFODstatPkt0.T_Start = 15;
                    objFODstatPkt0.T_Silent = 9.5;
                    objFODstatPkt0.T_ResponseTimeOut = 15;
                    objFODstatPkt0.PacketPhase = "Negotiation Phase";
                    objFODstatPkt0.PacketStrength = "FOD Status (0x22)";
                    objFODstatPkt0.Id = 3;
                    string param = "0";
                    objFODstatPkt0.SelectedPacketsPayLoadList = objhelper.UpdateFODStatusPacket_1_3(param);
                    objQIPacketInfoModels.Add(objFODstatPkt0);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objFODstatPkt0);

                    QiPacketInfoModel objFODstatPkt1 = new QiPacketInfoModel();
                    objFODstatPkt1.PreambleCount = 11;
                    objFODstatPkt1.msgType = AppFrameWork.MsgType.FOD_Status;
                    objFODstatPkt1.repetmsgindex = 0;
                    objFODstatPkt1.T_Start = 15;
                    objFODstatPkt1.T_Silent = 9.5;
                    objFODstatPkt1.T_ResponseTimeOut = 15;
                    objFODstatPkt1.PacketPhase = "Negotiation Phase";
                    objFODstatPkt1.PacketStrength = "FOD Status (0x22)";
                    objFODstatPkt1.Id = 4;
                    // param is reused, so the second FOD Status packet gets "1".
                    param = "1";
                    objFODstatPkt1.SelectedPacketsPayLoadList = objhelper.UpdateFODStatusPacket_1_3(param);
                    objQIPacketInfoModels.Add(objFODstatPkt1);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objFODstatPkt1);

                    //-------------
                    QiPacketInfoModel objSRQPkt = new QiPacketInfoModel();
                    objSRQPkt.PreambleCount = 11;
                    objSRQPkt.msgType = AppFrameWork.MsgType.Specific_Request;
                    objSRQPkt.repetmsgindex = 0;
                    objSRQPkt.T_Start = 15;
                    objSRQPkt.T_Silent = 9.5;
                    objSRQPkt.T_ResponseTimeOut = 15;
                    objSRQPkt.PacketPhase = "Negotiation Phase";
                    objSRQPkt.PacketStrength = "Specific Request (0x20)";
                    objSRQPkt.Id = 5;
                    // Guaranteed Power (Id 5) carries the fixed value "49". In this branch it
                    // comes before the General Request, Minimum Power and Ping Response Delay,
                    // which is the reverse of its place in 1.2.1.
                    string QminWLFPayload = "49";
                    objSRQPkt.SelectedPacketsPayLoadList = objhelper.UpdateSpecificRequestPayload_1_3(SpecificRequestField_1_3.GuaranteedPower, QminWLFPayload);
                    objQIPacketInfoModels.Add(objSRQPkt);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objSRQPkt);
                    //-----------------
                    QiPacketInfoModel objGRQPkt = new QiPacketInfoModel();
                    objGRQPkt.PreambleCount = 11;
                    objGRQPkt.msgType = AppFrameWork.MsgType.genralRequest;
                    objGRQPkt.repetmsgindex = 0;
                    objGRQPkt.T_Start = 15;
                    objGRQPkt.T_Silent = 9.5;
                    objGRQPkt.T_ResponseTimeOut = 15;
                    objGRQPkt.PacketPhase = "Negotiation Phase";
                    objGRQPkt.PacketStrength = "General Request (0x07)";
                    objGRQPkt.Id = 6;
                    // Only the "31" General Request is sent here; the "30" request from 1.2.1 has
                    // no counterpart.
                    objGRQPkt.SelectedPacketsPayLoadList = objhelper.UpdateGenralRequestPayload("31");
                    objQIPacketInfoModels.Add(objGRQPkt);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objGRQPkt);

                    QiPacketInfoModel objSRQPkt1 = new QiPacketInfoModel();
                    objSRQPkt1.PreambleCount = 11;
                    objSRQPkt1.msgType = AppFrameWork.MsgType.Specific_Request;
                    objSRQPkt1.repetmsgindex = 0;
                    objSRQPkt1.T_Start = 15;
                    objSRQPkt1.T_Silent = 9.5;
                    objSRQPkt1.T_ResponseTimeOut = 15;
                    objSRQPkt1.PacketPhase = "Negotiation Phase";
                    objSRQPkt1.PacketStrength = "Specific Request (0x20)";
                    objSRQPkt1.Id = 7;
                    // The Minimum Power request takes its value from Get_SRQ_MPValue here, as the
                    // 1.2.1 branch does for the same field.
                    objSRQPkt1.SelectedPacketsPayLoadList = objhelper.UpdateSpecificRequestPayload_1_3(SpecificRequestField_1_3.MinimumPower, objhelper.Get_SRQ_MPValue(QIHelper.SelectedcoilTypeinFW));
                    objQIPacketInfoModels.Add(objSRQPkt1);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objSRQPkt1);
                    //--- SRQ PrTx 3.0
                    QiPacketInfoModel objSRQPkt2 = new QiPacketInfoModel();
                    objSRQPkt2.PreambleCount = 11;
                    objSRQPkt2.msgType = AppFrameWork.MsgType.Specific_Request;
                    objSRQPkt2.repetmsgindex = 0;
                    objSRQPkt2.T_Start = 15;
                    objSRQPkt2.T_Silent = 9.5;
                    objSRQPkt2.T_ResponseTimeOut = 15;
                    objSRQPkt2.PacketPhase = "Negotiation Phase";
                    objSRQPkt2.PacketStrength = "Specific Request (0x20)";
                    objSRQPkt2.Id = 8;
                    // Ping Response Delay (Id 8) uses the same coil lookup as the 1.2.1 packet,
                    // through the 1.3 payload builder.
                    objSRQPkt2.SelectedPacketsPayLoadList = objhelper.UpdateSpecificRequestPayload_1_3(SpecificRequestField_1_3.PingResponseDelay, objhelper.Get_SRQ_GPValue(QIHelper.SelectedcoilTypeinFW));
                    objQIPacketInfoModels.Add(objSRQPkt2);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objSRQPkt2);
                    //---------- SRQ Primary cell cal pkt
                    QiPacketInfoModel objSRQPkt3 = new QiPacketInfoModel();
                    objSRQPkt3.PreambleCount = 11;
                    objSRQPkt3.msgType = AppFrameWork.MsgType.Specific_Request;
                    objSRQPkt3.repetmsgindex = 0;
                    objSRQPkt3.T_Start = 15;
                    objSRQPkt3.T_Silent = 9.5;
                    objSRQPkt3.T_ResponseTimeOut = 15;
                    objSRQPkt3.PacketPhase = "Negotiation Phase";
                    objSRQPkt3.PacketStrength = "Specific Request (0x20)";
                    objSRQPkt3.Id = 9;
                    // T15_1 is excluded by the outer test, so every coil that reaches this line
                    // gets mask "3".
                    if (QIHelper.SelectedcoilTypeinFW == CoilType.T15_1)
                    {
                        objSRQPkt3.SelectedPacketsPayLoadList = objhelper.UpdateSpecificRequestPayload_1_3(SpecificRequestField_1_3.CalibrationPacketMask, "1");
                    }
                    else
                    {
                        objSRQPkt3.SelectedPacketsPayLoadList = objhelper.UpdateSpecificRequestPayload_1_3(SpecificRequestField_1_3.CalibrationPacketMask, "3");
                    }
                    objQIPacketInfoModels.Add(objSRQPkt3);
                    m_ConfigPhaseInfo.NegotiationPhase.Add(objSRQPkt3);
                    // Ids 3 to 11 are in use here as well, so the control error packet becomes Id
                    // 12.
                    bIsCalibrOffsetPktReq = true;
                    //------------RPP
                    QiPacketInfoModel objRPPkt = new QiPacketInfoModel();
                    objRPPkt.PreambleCount = 11;
                    objRPPkt.msgType = AppFrameWork.MsgType.RecievedPower;
                    objRPPkt.repetmsgindex = 0;
                    objRPPkt.T_Interval = 250;
                    objRPPkt.T_Recevied = 500;
                    objRPPkt.T_ResponseTimeOut = 15;
                    objRPPkt.PacketPhase = "Calibration Phase";
                    objRPPkt.PacketStrength = "Received Power-(0x31)";
                    objRPPkt.Id = 10;
                    objRPPkt.SelectedPacketsPayLoadList = objhelper.Update24BitRpInCalibPhase(1);
                    objQIPacketInfoModels.Add(objRPPkt);
                    m_ConfigPhaseInfo.CalibrationPhase.Add(objRPPkt);

                    QiPacketInfoModel objRPPkt1 = new QiPacketInfoModel();
                    objRPPkt1.PreambleCount = 11;
                    objRPPkt1.msgType = AppFrameWork.MsgType.RecievedPower;
                    objRPPkt1.repetmsgindex = 0;
                    objRPPkt1.T_Interval = 250;
                    // Only the second Received Power packet of this branch sets PacketCount, to 1.
                    objRPPkt1.PacketCount = 1;
                    objRPPkt1.T_Recevied = 2000;
                    objRPPkt1.T_ResponseTimeOut = 15;
                    objRPPkt1.PacketPhase = "Calibration Phase";
                    objRPPkt1.PacketStrength = "Received Power-(0x31)";
                    objRPPkt1.Id = 11;
                    objRPPkt1.SelectedPacketsPayLoadList = objhelper.Update24BitRpInCalibPhase(2);
                    objQIPacketInfoModels.Add(objRPPkt1);
                    m_ConfigPhaseInfo.CalibrationPhase.Add(objRPPkt1);

                }
            }

            // The Power Tx control error packet always comes last: T_Interval 250, T_Silent 9.5,
            // T_Control 24 and T_Charge 1000, with T_Recevied chosen by version and coil.
            QiPacketInfoModel objPTCPkt = new QiPacketInfoModel();
            objPTCPkt.PreambleCount = 11;
            objPTCPkt.repetmsgindex = 0;
            objPTCPkt.T_Interval = 250;
            objPTCPkt.T_Silent = 9.5;

            // For 1.2.1, T15_2 gives 2000, T15_4 gives 3900 and every other coil gives 5000. For
            // the 1.3 list, the helper supplies the value per coil. For a version in neither list,
            // T_Recevied keeps whatever value the new model was created with.
            if (QIHelper.CustomVer == CustomModeVersion.V_1_2_1)
            {
                if (QIHelper.SelectedcoilTypeinFW == CoilType.T15_2)
                    objPTCPkt.T_Recevied = 2000;
                else if (QIHelper.SelectedcoilTypeinFW == CoilType.T15_4)
                    objPTCPkt.T_Recevied = 3900;
                else
                    objPTCPkt.T_Recevied = 5000;
            }
            else if (QIHelper.CustomVer == CustomModeVersion.V_1_2_2 ||
                QIHelper.CustomVer == CustomModeVersion.V_1_3_0_Ver ||
                QIHelper.CustomVer == CustomModeVersion.V_1_3_1 ||
                QIHelper.CustomVer == CustomModeVersion.V1_3_0_WPC3Baseline ||
                QIHelper.CustomVer == CustomModeVersion.V1_3_1_FastWPC3 ||
                 QIHelper.CustomVer == CustomModeVersion.V1_3_1_ExtendedV3 ||
                QIHelper.CustomVer == CustomModeVersion.V1_3_1_ExtendedMPP)
                objPTCPkt.T_Recevied = objhelper.Get_1_3_tReceived_BasedonCoil(QIHelper.SelectedcoilTypeinFW);

            objPTCPkt.T_Control = 24;
            objPTCPkt.T_Charge = 1000;
            objPTCPkt.PacketPhase = "Power Tx Phase";
            objPTCPkt.PacketStrength = "Control Error (0x03)";
            // Example: for 1.2.1 with T15_2, Ids 0 to 11 exist and this packet gets 12. With
            // T15_3, only Ids 0 to 2 exist and it gets 3.
            if (bIsCalibrOffsetPktReq)
                objPTCPkt.Id = 12;
            else
                objPTCPkt.Id = 3;
            // As with the ID/Config packets, the payload comes from the message type alone.
            objPTCPkt.SelectedPacketsPayLoadList = objhelper.UpdatePayloadData(MsgType.Control_Error, "", null);
            objQIPacketInfoModels.Add(objPTCPkt);
            m_ConfigPhaseInfo.PowerTxPhase.Add(objPTCPkt);

            // Publishes the phase-grouped model on the shared controller helper, replacing
            // whatever was stored before. m_controllerHelper is dereferenced directly here, so it
            // must be set.
            ModuleHelperTPR.m_controllerHelper.ConfigQIpackets= m_ConfigPhaseInfo;
            // Only when the framework host reports Ethernet as DISCONNECTED is the tester's scope
            // trigger called, with fixed arguments: Power_Transmitter_Data_Not_Available, empty
            // general and specific requests, and zero values. Otherwise nothing is sent to the
            // tester here.
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.DISCONNECTED)
                this.testerAPI.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Power_Transmitter_Data_Not_Available, false, GeneralRequest.Empty, SpecificRequest.Empty,0,(byte)0x00);

            // The flat list comes back in creation order, which is also ascending Id order.
            return objQIPacketInfoModels;
        }
    }
}
