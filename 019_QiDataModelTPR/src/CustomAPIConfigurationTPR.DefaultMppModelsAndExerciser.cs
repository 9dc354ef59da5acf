/*
 * Builds default packet sequences for an exerciser and starts and stops exerciser runs on a tester
 * reached over Ethernet. GetDefaultPacketsMppTprModel fills two frequency entries, "128" and
 * "360". Each entry holds a controller model whose ConfigPhase, NegotiationPhase and PowerTxPhase
 * lists get packets whose payloads come from HelperMethods_TPR. The start methods check the link,
 * pick measurement channels, reset plot and data state, mark the host BUSY, configure the tester
 * and start "QiSignalCapture". The stop methods stop that capture, reload its trace, set READY,
 * undo tester settings recorded in QIHelper flags and return a result file name or a message. All
 * run state is shared through the static QIHelper, CommonHelper, ModuleHelperTPR and
 * FWAppObj.FWHost objects.
 */
using System.Collections.Generic;
using QiDataResultsModel.UIModels;
using QiDataResultsModel.Models;
using QiDataModelTPR.Helpers;
using TelroTraTPR;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using LordeLix;
using System.Windows.Forms;

namespace QiDataModelTPR
{
    public partial class CustomAPIConfigurationTPR : iUICustomAPIConfiguration
    {
        /// <summary>
        /// Returns a model whose freqModels holds the "128" entry first and the "360" entry second.
        /// Every packet gets PreambleCount 11, repetmsgindex 0 and T_Silent 9.5, and every packet
        /// but XCE also gets T_Start 15 and T_Wake 40. Id values are not contiguous: the "128" set
        /// uses 0, 1 and 3 to 10, and the "360" set uses 0, 1, 3 to 12, 15 and 16. When the tester
        /// is connected, the method also sends a PicoScopepacketTrigger call as a side effect.
        /// </summary>
        public MppTprModel GetDefaultPacketsMppTprModel()
        {
            // One helper instance builds every payload list below, and each Update call's return
            // value becomes that packet's SelectedPacketsPayLoadList.
            HelperMethods_TPR helperMethods = new HelperMethods_TPR();
            MppTprModel modelmpp = new MppTprModel();
            // freqName is the only label that tells the two entries apart; some payload builders
            // below also receive a frequency string as their second argument.
            freqModelTpr freqModel = new freqModelTpr();
            freqModel.freqName = "128";
            freqModelTpr freqModelTpr_360 = new freqModelTpr();
            freqModelTpr_360.freqName = "360";
            //TPR - TX package

            QiControllerInfoModel QiControllerInfoModel = new QiControllerInfoModel();
            // Separate controller models keep the two packet sets apart; each is attached to its
            // frequency entry only after all its packets are added.
            QiControllerInfoModel QiControllerInfoModel_360 = new QiControllerInfoModel();

            //Ping. Signal packet
            QiPacketInfoModel QiPacketInfoModel_SP = new QiPacketInfoModel();
            QiPacketInfoModel_SP.PreambleCount = 11;
            QiPacketInfoModel_SP.repetmsgindex = 0;
            QiPacketInfoModel_SP.T_Silent = 9.5;
            QiPacketInfoModel_SP.T_Start = 15;
            QiPacketInfoModel_SP.T_Wake = 40;
            QiPacketInfoModel_SP.PacketPhase = "ID/Config Phase";
            QiPacketInfoModel_SP.PacketStrength = "Signal Strength (0x01)";
            QiPacketInfoModel_SP.Id = 0;
            // An empty string is passed as the second argument, where the configuration packets
            // pass a frequency name.
            QiPacketInfoModel_SP.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.SignalPacket, "");
            // Add order sets sequence order in ConfigPhase: signal, identification, XID, power
            // control hold off, then configuration.
            QiControllerInfoModel.ConfigPhase.Add(QiPacketInfoModel_SP);

            //Identification Packet
            QiPacketInfoModel QiPacketInfoModel_ID = new QiPacketInfoModel();
            QiPacketInfoModel_ID.PreambleCount = 11;
            QiPacketInfoModel_ID.repetmsgindex = 0;
            QiPacketInfoModel_ID.T_Silent = 9.5;
            QiPacketInfoModel_ID.T_Start = 15;
            QiPacketInfoModel_ID.T_Wake = 40;
            QiPacketInfoModel_ID.Id = 1;
            QiPacketInfoModel_ID.PacketPhase = "ID/Config Phase";
            QiPacketInfoModel_ID.PacketStrength = "Identification Packet (0x71)";
            QiPacketInfoModel_ID.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.Identification, "");
            QiControllerInfoModel.ConfigPhase.Add(QiPacketInfoModel_ID);

            //XID
            QiPacketInfoModel QiPacketInfoModel_XID = new QiPacketInfoModel();
            QiPacketInfoModel_XID.PreambleCount = 11;
            QiPacketInfoModel_XID.repetmsgindex = 0;
            QiPacketInfoModel_XID.T_Silent = 9.5;
            QiPacketInfoModel_XID.T_Start = 15;
            QiPacketInfoModel_XID.T_Wake = 40;
            QiPacketInfoModel_XID.Id = 3;
            QiPacketInfoModel_XID.PacketPhase = "ID/Config Phase";
            QiPacketInfoModel_XID.PacketStrength = "XID (0x81)";
            QiPacketInfoModel_XID.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.Extended_Identification, "");
            QiControllerInfoModel.ConfigPhase.Add(QiPacketInfoModel_XID);

            QiPacketInfoModel QiPacketInfoModel_PC = new QiPacketInfoModel();
            QiPacketInfoModel_PC.PreambleCount = 11;
            QiPacketInfoModel_PC.repetmsgindex = 0;
            QiPacketInfoModel_PC.T_Silent = 9.5;
            QiPacketInfoModel_PC.T_Start = 15;
            QiPacketInfoModel_PC.T_Wake = 40;
            QiPacketInfoModel_PC.Id = 4;
            QiPacketInfoModel_PC.PacketPhase = "ID/Config Phase";
            QiPacketInfoModel_PC.PacketStrength = "Power Control Hold Off (0x06)";
            // The hold-off payload here gets "128", while the matching packet in the "360" set
            // passes "".
            QiPacketInfoModel_PC.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.Power_Control_Hold_off, "128");
            QiControllerInfoModel.ConfigPhase.Add(QiPacketInfoModel_PC);

            QiPacketInfoModel QiPacketInfoModel_Confg = new QiPacketInfoModel();
            QiPacketInfoModel_Confg.PreambleCount = 11;
            QiPacketInfoModel_Confg.repetmsgindex = 0;
            QiPacketInfoModel_Confg.T_Silent = 9.5;
            QiPacketInfoModel_Confg.T_Start = 15;
            QiPacketInfoModel_Confg.T_Wake = 40;
            QiPacketInfoModel_Confg.PacketPhase = "ID/Config Phase";
            // The configuration payload is built with "128"; the "360" set passes "360" for its
            // configuration packet.
            QiPacketInfoModel_Confg.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.Configuration, "128");
            QiPacketInfoModel_Confg.PacketStrength = "Configuration (0x51)";
            QiPacketInfoModel_Confg.Id = 5;
            QiControllerInfoModel.ConfigPhase.Add(QiPacketInfoModel_Confg);
          
            QiPacketInfoModel QiPacketInfoModel_Neg = new QiPacketInfoModel();
            QiPacketInfoModel_Neg.PreambleCount = 11;
            QiPacketInfoModel_Neg.repetmsgindex = 0;
            QiPacketInfoModel_Neg.T_Silent = 9.5;
            QiPacketInfoModel_Neg.T_Start = 15;
            QiPacketInfoModel_Neg.T_Wake = 40;
            QiPacketInfoModel_Neg.Id = 6;
            QiPacketInfoModel_Neg.PacketPhase = "Negotiation Phase";
            QiPacketInfoModel_Neg.PacketStrength = "GET (0x28)";
            // UpdateGetRequestPayload takes an integer selector; this set uses 0 only, the "360"
            // set uses 0, then 4, then 3.
            QiPacketInfoModel_Neg.SelectedPacketsPayLoadList = helperMethods.UpdateGetRequestPayload(0);
            QiControllerInfoModel.NegotiationPhase.Add(QiPacketInfoModel_Neg);
            QiPacketInfoModel QiPacketInfoModel_Neg1 = new QiPacketInfoModel();
            QiPacketInfoModel_Neg1.PreambleCount = 11;
            QiPacketInfoModel_Neg1.repetmsgindex = 0;
            QiPacketInfoModel_Neg1.T_Silent = 9.5;
            QiPacketInfoModel_Neg1.T_Start = 15;
            QiPacketInfoModel_Neg1.T_Wake = 40;
            QiPacketInfoModel_Neg1.Id = 7;
            QiPacketInfoModel_Neg1.PacketPhase = "Negotiation Phase";
            QiPacketInfoModel_Neg1.PacketStrength = "Specific Request (0x20)";
            // The specific-request builder takes a field enum, a value string and four integers;
            // this FOD part-1 request is the only one that passes 1 as the first integer, and the
            // others pass all zeros.
            QiPacketInfoModel_Neg1.SelectedPacketsPayLoadList = helperMethods.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.Req_FOD_Parameters_Part1, "0", 1,0, 0, 0);
            QiControllerInfoModel.NegotiationPhase.Add(QiPacketInfoModel_Neg1);
            QiPacketInfoModel QiPacketInfoModel_Neg2 = new QiPacketInfoModel();
            QiPacketInfoModel_Neg2.PreambleCount = 11;
            QiPacketInfoModel_Neg2.repetmsgindex = 0;
            QiPacketInfoModel_Neg2.T_Silent = 9.5;
            QiPacketInfoModel_Neg2.T_Start = 15;
            QiPacketInfoModel_Neg2.T_Wake = 40;
            QiPacketInfoModel_Neg2.Id = 8;
            QiPacketInfoModel_Neg2.PacketPhase = "Negotiation Phase";
            QiPacketInfoModel_Neg2.PacketStrength = "Specific Request (0x20)";
            // The value for this request is given as the string "12", not a number.
            QiPacketInfoModel_Neg2.SelectedPacketsPayLoadList = helperMethods.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.Req_Power_Devliery_Parameters, "12",0,0,0,0);
            QiControllerInfoModel.NegotiationPhase.Add(QiPacketInfoModel_Neg2);
            QiPacketInfoModel QiPacketInfoModel_Neg15 = new QiPacketInfoModel();
            QiPacketInfoModel_Neg15.PreambleCount = 11;
            QiPacketInfoModel_Neg15.repetmsgindex = 0;
            QiPacketInfoModel_Neg15.T_Silent = 9.5;
            QiPacketInfoModel_Neg15.T_Start = 15;
            QiPacketInfoModel_Neg15.T_Wake = 40;
            QiPacketInfoModel_Neg15.Id = 9;
            QiPacketInfoModel_Neg15.PacketPhase = "Negotiation Phase";
            QiPacketInfoModel_Neg15.PacketStrength = "Specific Request (0x20)";
            // A more-info request with an empty value string ends the "128" negotiation list.
            QiPacketInfoModel_Neg15.SelectedPacketsPayLoadList = helperMethods.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.Req_MoreInfo, "",0,0,0,0);
            QiControllerInfoModel.NegotiationPhase.Add(QiPacketInfoModel_Neg15);

            QiPacketInfoModel QiPacketInfoModel_PT = new QiPacketInfoModel();
            QiPacketInfoModel_PT.PreambleCount = 11;
            QiPacketInfoModel_PT.repetmsgindex = 0;
            QiPacketInfoModel_PT.T_Silent = 9.5;
            QiPacketInfoModel_PT.T_Start = 15;
            QiPacketInfoModel_PT.T_Wake = 40;
            QiPacketInfoModel_PT.Id = 10;
            QiPacketInfoModel_PT.PacketPhase = "Power Tx Phase";
            QiPacketInfoModel_PT.PacketStrength = "End Power Transfer (0x02)";
            // The End Power Transfer payload uses its own builder, which takes the code as the
            // text "0x0C".
            QiPacketInfoModel_PT.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData_EPT("0x0C");
            // This is the only packet in the "128" PowerTxPhase list.
            QiControllerInfoModel.PowerTxPhase.Add(QiPacketInfoModel_PT);

            // A fresh instance is assigned instead of editing the earlier one, so the packet
            // already added to the "128" controller keeps its values. The ID, XID, PC, Confg and
            // Neg variables are reused the same way below.
            QiPacketInfoModel_SP = new QiPacketInfoModel();
            QiPacketInfoModel_SP.PreambleCount = 11;
            QiPacketInfoModel_SP.repetmsgindex = 0;
            QiPacketInfoModel_SP.T_Silent = 9.5;
            QiPacketInfoModel_SP.T_Start = 15;
            QiPacketInfoModel_SP.T_Wake = 40;
            QiPacketInfoModel_SP.PacketPhase = "ID/Config Phase";
            QiPacketInfoModel_SP.PacketStrength = "Signal Strength (0x01)";
            QiPacketInfoModel_SP.Id = 0;
            QiPacketInfoModel_SP.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.SignalPacket, "");
            QiControllerInfoModel_360.ConfigPhase.Add(QiPacketInfoModel_SP);

            //Identification Packet
            QiPacketInfoModel_ID = new QiPacketInfoModel();
            QiPacketInfoModel_ID.PreambleCount = 11;
            QiPacketInfoModel_ID.repetmsgindex = 0;
            QiPacketInfoModel_ID.T_Silent = 9.5;
            QiPacketInfoModel_ID.T_Start = 15;
            QiPacketInfoModel_ID.T_Wake = 40;
            QiPacketInfoModel_ID.Id = 1;
            QiPacketInfoModel_ID.PacketPhase = "ID/Config Phase";
            QiPacketInfoModel_ID.PacketStrength = "Identification Packet (0x71)";
            QiPacketInfoModel_ID.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.Identification, "");
            QiControllerInfoModel_360.ConfigPhase.Add(QiPacketInfoModel_ID);

            //XID
            QiPacketInfoModel_XID = new QiPacketInfoModel();
            QiPacketInfoModel_XID.PreambleCount = 11;
            QiPacketInfoModel_XID.repetmsgindex = 0;
            QiPacketInfoModel_XID.T_Silent = 9.5;
            QiPacketInfoModel_XID.T_Start = 15;
            QiPacketInfoModel_XID.T_Wake = 40;
            QiPacketInfoModel_XID.Id = 3;
            QiPacketInfoModel_XID.PacketPhase = "ID/Config Phase";
            QiPacketInfoModel_XID.PacketStrength = "XID (0x81)";
            QiPacketInfoModel_XID.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.Extended_Identification, "");
            QiControllerInfoModel_360.ConfigPhase.Add(QiPacketInfoModel_XID);

            QiPacketInfoModel_PC = new QiPacketInfoModel();
            QiPacketInfoModel_PC.PreambleCount = 11;
            QiPacketInfoModel_PC.repetmsgindex = 0;
            QiPacketInfoModel_PC.T_Silent = 9.5;
            QiPacketInfoModel_PC.T_Start = 15;
            QiPacketInfoModel_PC.T_Wake = 40;
            QiPacketInfoModel_PC.Id = 4;
            QiPacketInfoModel_PC.PacketPhase = "ID/Config Phase";
            QiPacketInfoModel_PC.PacketStrength = "Power Control Hold Off (0x06)";
            QiPacketInfoModel_PC.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.Power_Control_Hold_off, "");
            QiControllerInfoModel_360.ConfigPhase.Add(QiPacketInfoModel_PC);         

            QiPacketInfoModel_Confg = new QiPacketInfoModel();
            QiPacketInfoModel_Confg.PreambleCount = 11;
            QiPacketInfoModel_Confg.repetmsgindex = 0;
            QiPacketInfoModel_Confg.T_Silent = 9.5;
            QiPacketInfoModel_Confg.T_Start = 15;
            QiPacketInfoModel_Confg.T_Wake = 40;
            QiPacketInfoModel_Confg.PacketPhase = "ID/Config Phase";
            // The configuration payload for this set is built with "360".
            QiPacketInfoModel_Confg.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.Configuration, "360");
            QiPacketInfoModel_Confg.PacketStrength = "Configuration (0x51)";
            QiPacketInfoModel_Confg.Id = 5;
            QiControllerInfoModel_360.ConfigPhase.Add(QiPacketInfoModel_Confg);
            
            QiPacketInfoModel_Neg = new QiPacketInfoModel();
            QiPacketInfoModel_Neg.PreambleCount = 11;
            QiPacketInfoModel_Neg.repetmsgindex = 0;
            QiPacketInfoModel_Neg.T_Silent = 9.5;
            QiPacketInfoModel_Neg.T_Start = 15;
            QiPacketInfoModel_Neg.T_Wake = 40;
            QiPacketInfoModel_Neg.Id = 6;
            QiPacketInfoModel_Neg.PacketPhase = "Negotiation Phase";
            QiPacketInfoModel_Neg.PacketStrength = "GET (0x28)";
            QiPacketInfoModel_Neg.SelectedPacketsPayLoadList = helperMethods.UpdateGetRequestPayload(0);
            // Like the "128" set, this negotiation list starts with GET selector 0. It then
            // continues with ECAP, two more GETs, PLAP and three specific requests.
            QiControllerInfoModel_360.NegotiationPhase.Add(QiPacketInfoModel_Neg);

            QiPacketInfoModel packet_ECAP = new QiPacketInfoModel();
            packet_ECAP.PreambleCount = 11;
            packet_ECAP.repetmsgindex = 0;
            packet_ECAP.T_Silent = 9.5;
            packet_ECAP.T_Start = 15;
            packet_ECAP.T_Wake = 40;
            packet_ECAP.Id = 7;
            packet_ECAP.PacketPhase = "Negotiation Phase";
            packet_ECAP.PacketStrength = "ECAP (0x84)";
            packet_ECAP.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.ExtendedCapabilityPacket, "");
            QiControllerInfoModel_360.NegotiationPhase.Add(packet_ECAP);

            QiPacketInfoModel packet_GET_Latest = new QiPacketInfoModel();
            packet_GET_Latest.PreambleCount = 11;
            packet_GET_Latest.repetmsgindex = 0;
            packet_GET_Latest.T_Silent = 9.5;
            packet_GET_Latest.T_Start = 15;
            packet_GET_Latest.T_Wake = 40;
            packet_GET_Latest.Id = 8;
            packet_GET_Latest.PacketPhase = "Negotiation Phase";
            packet_GET_Latest.PacketStrength = "GET (0x28)";
            // GET selectors 4 and then 3 are queued in that order.
            packet_GET_Latest.SelectedPacketsPayLoadList = helperMethods.UpdateGetRequestPayload(4);
            QiControllerInfoModel_360.NegotiationPhase.Add(packet_GET_Latest);

            QiPacketInfoModel packet_GET_Previous = new QiPacketInfoModel();
            packet_GET_Previous.PreambleCount = 11;
            packet_GET_Previous.repetmsgindex = 0;
            packet_GET_Previous.T_Silent = 9.5;
            packet_GET_Previous.T_Start = 15;
            packet_GET_Previous.T_Wake = 40;
            packet_GET_Previous.Id = 9;
            packet_GET_Previous.PacketPhase = "Negotiation Phase";
            packet_GET_Previous.PacketStrength = "GET (0x28)";
            packet_GET_Previous.SelectedPacketsPayLoadList = helperMethods.UpdateGetRequestPayload(3);
            QiControllerInfoModel_360.NegotiationPhase.Add(packet_GET_Previous);

            QiPacketInfoModel packet_PLAP = new QiPacketInfoModel();
            packet_PLAP.PreambleCount = 11;
            packet_PLAP.repetmsgindex = 0;
            packet_PLAP.T_Silent = 9.5;
            packet_PLAP.T_Start = 15;
            packet_PLAP.T_Wake = 40;
            packet_PLAP.Id = 10;
            packet_PLAP.PacketPhase = "Negotiation Phase";
            packet_PLAP.PacketStrength = "PLAP (0x78)";
            packet_PLAP.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.PrimaryCellPowerLevelAdvertisementPacket, "");
            QiControllerInfoModel_360.NegotiationPhase.Add(packet_PLAP);

            QiPacketInfoModel QiPacketInfoModel_Neg5 = new QiPacketInfoModel();
            QiPacketInfoModel_Neg5.PreambleCount = 11;
            QiPacketInfoModel_Neg5.repetmsgindex = 0;
            QiPacketInfoModel_Neg5.T_Silent = 9.5;
            QiPacketInfoModel_Neg5.T_Start = 15;
            QiPacketInfoModel_Neg5.T_Wake = 40;
            QiPacketInfoModel_Neg5.Id = 11;
            QiPacketInfoModel_Neg5.PacketPhase = "Negotiation Phase";
            QiPacketInfoModel_Neg5.PacketStrength = "Specific Request (0x20)";
            // The value string comes from Get_SRQ_MPValue on QIHelper.SelectedcoilTypeinFW, which
            // is read when this method runs. Two calls can therefore return different defaults if
            // that setting changed in between.
            QiPacketInfoModel_Neg5.SelectedPacketsPayLoadList = helperMethods.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.Req_MPP_Power_Transfer_limit, helperMethods.Get_SRQ_MPValue(QIHelper.SelectedcoilTypeinFW), 0, 0, 0, 0);
            QiControllerInfoModel_360.NegotiationPhase.Add(QiPacketInfoModel_Neg5);

            QiPacketInfoModel QiPacketInfoModel_Neg4 = new QiPacketInfoModel();
            QiPacketInfoModel_Neg4.PreambleCount = 11;
            QiPacketInfoModel_Neg4.repetmsgindex = 0;
            QiPacketInfoModel_Neg4.T_Silent = 9.5;
            QiPacketInfoModel_Neg4.T_Start = 15;
            QiPacketInfoModel_Neg4.T_Wake = 40;
            QiPacketInfoModel_Neg4.Id = 12;
            QiPacketInfoModel_Neg4.PacketPhase = "Negotiation Phase";
            QiPacketInfoModel_Neg4.PacketStrength = "Specific Request (0x20)";
            // The SSR configuration value is passed as the string "15".
            QiPacketInfoModel_Neg4.SelectedPacketsPayLoadList = helperMethods.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.Req_MPP_SSR_Cofiguration, "15", 0, 0, 0, 0);
            QiControllerInfoModel_360.NegotiationPhase.Add(QiPacketInfoModel_Neg4);

            QiPacketInfoModel QiPacketInfoModel_Neg25 = new QiPacketInfoModel();
            QiPacketInfoModel_Neg25.PreambleCount = 11;
            QiPacketInfoModel_Neg25.repetmsgindex = 0;
            QiPacketInfoModel_Neg25.T_Silent = 9.5;
            QiPacketInfoModel_Neg25.T_Start = 15;
            QiPacketInfoModel_Neg25.T_Wake = 40;
            // Id jumps from 12 to 15 here, and XCE follows with 16.
            QiPacketInfoModel_Neg25.Id = 15;
            QiPacketInfoModel_Neg25.PacketPhase = "Negotiation Phase";
            QiPacketInfoModel_Neg25.PacketStrength = "Specific Request (0x20)";
            QiPacketInfoModel_Neg25.SelectedPacketsPayLoadList = helperMethods.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.Req_MoreInfo, "", 0, 0,0,0);
            QiControllerInfoModel_360.NegotiationPhase.Add(QiPacketInfoModel_Neg25);

            QiPacketInfoModel QiPacketInfoModel_XCE = new QiPacketInfoModel();
            QiPacketInfoModel_XCE.PreambleCount = 11;
            QiPacketInfoModel_XCE.repetmsgindex = 0;
            // XCE uses its own timing set: T_Interval 250, T_Recevied 5000, T_Control 24 and
            // T_Charge 1000. T_Start and T_Wake are left at whatever the model's defaults are.
            QiPacketInfoModel_XCE.T_Interval = 250;
            QiPacketInfoModel_XCE.T_Silent = 9.5;
            QiPacketInfoModel_XCE.T_Recevied = 5000;
            QiPacketInfoModel_XCE.T_Control = 24;
            QiPacketInfoModel_XCE.T_Charge = 1000;
            QiPacketInfoModel_XCE.PacketPhase = "Power Tx Phase";
            QiPacketInfoModel_XCE.PacketStrength = "XCE (0x19)";
            QiPacketInfoModel_XCE.Id = 16;
            QiPacketInfoModel_XCE.SelectedPacketsPayLoadList = helperMethods.UpdatePayloadData(MsgType.Extended_Control_Error, "");
            // XCE is the only packet in the "360" PowerTxPhase list.
            QiControllerInfoModel_360.PowerTxPhase.Add(QiPacketInfoModel_XCE);

            // Wiring happens only after both packet sets are complete, and the Add order fixes
            // freqModels as "128" then "360".
            freqModel.PhaseModels = QiControllerInfoModel;
            freqModelTpr_360.PhaseModels = QiControllerInfoModel_360;
            modelmpp.freqModels.Add(freqModel);
            modelmpp.freqModels.Add(freqModelTpr_360);
            // This trigger call uses the same arguments that ResetExerciserConfigurations sends
            // when it clears QIHelper.TriggerMsg. It is skipped when the tester is not connected.
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.CONNECTED)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, default(MsgType), false, GeneralRequest.GetRequest, SpecificRequest.ReportLocalFODThresholdTemperatures, 0, 0);            

            return modelmpp;
        }

        /// <summary>
        /// Returns a new MppTptModel and adds nothing to it.
        /// </summary>
        public MppTptModel GetDefaultPacketsMppTptModel()
        {
            MppTptModel modeltpt = new MppTptModel();
            return modeltpt;
        }



        /// <summary>
        /// Starts a non-MPP exerciser run. If the link is down, it shows a message, sets READY and
        /// returns. Otherwise it prepares channels, resets plot and data, sets BUSY, configures the
        /// tester, starts "QiSignalCapture" and then applies e-load settings. HostState stays BUSY
        /// until a stop method sets READY.
        /// </summary>
        public void PutStartExerciser(List<MeasurementChannels> listOfMeasurementChannel = null) 
        {
            // Clearing status comes first, so the status window is empty even on the disconnected
            // early return.
            StatusWindow.Clearresults();
            #region Trial_CommDisconnected
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.DISCONNECTED)
            {
                // The disconnect check runs before any other state changes, so this path has
                // nothing to undo beyond setting READY.
                FWAppObj.FWHost.ShowMessage("Tester failed to establish Communication!. please check ethernet connection and re-run again.", null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                FWAppObj.FWHost.HostState = HostState.READY;
                return;
            }
            #endregion
            // TestCaseSkip is false during the run; the stop methods set it back to true.
            ModuleHelperTPR.m_controllerHelper.TestCaseSkip = false;
            // A new empty dictionary drops any test list left over from a previous run.
            CommonHelper.AllMoiTestList = new Dictionary<AppFrameWork.QIAppMode, List<TestCaseDetails>>();

            var checkPOT_RPP = false;
            // A null or empty list both fall back to defaults. With ThermoMux enabled, the list is
            // RPP, Vin, Iout, Vout and checkPOT_RPP becomes true; otherwise it is RPP, Vin and
            // checkPOT_RPP stays false. A non-empty caller list is used as given, always with
            // checkPOT_RPP false.
            if (listOfMeasurementChannel == null || listOfMeasurementChannel.Count == 0)
            {
                listOfMeasurementChannel = new List<MeasurementChannels>();
                listOfMeasurementChannel.Add(MeasurementChannels.RPPChannel);
                listOfMeasurementChannel.Add(MeasurementChannels.VinMeasChannel);
                if (QIHelper.IsCustomModeThermoMuxEnabled)
                {
                    checkPOT_RPP = true;
                    listOfMeasurementChannel.Add(MeasurementChannels.IoutChannel);
                    listOfMeasurementChannel.Add(MeasurementChannels.VoutChannel);
                }
            }

            // The plot is reset with the same channel list that Start_Service receives, so plot
            // series match the captured channels.
            CommonHelper.GRLplot.ResetPlot(listOfMeasurementChannel);
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            FWAppObj.FWHost.HostState = HostState.BUSY;
            // Result counters are set to zero before the run starts.
            CommonHelper.TestResultSummary.AddTestResultsCount(0, 0, 0, 0, 0);
            // Previous test-case state is cleared only in the PowerExerciser and
            // CorrectionCoilCharacterization app modes.
            if (FWAppObj.FWHost.AppMode == AppModule.PowerExerciser || FWAppObj.FWHost.AppMode == AppModule.CorrectionCoilCharacterization)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            // Custom mode is sent to the tester only when QIHelper.EnabledCustomMode is false;
            // this method never sets that flag itself.
            if(!QIHelper.EnabledCustomMode)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();

            // The packet log left by a test-case-mode run is deleted once, and the flag is then
            // cleared so later starts skip this step.
            if (QIHelper.IsTestCaseModeExecuted)
            {
                ModuleHelperTPR.m_controllerHelper.DeletePacketLogFile();
                QIHelper.IsTestCaseModeExecuted = false;
            }

            // The coil mismatch popup is updated with the firmware coil type before capture
            // starts, and only when auto coil detection is on.
            if(QIHelper.IsAutoCoilDetectionEnabled)
                ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.UpdateCoilMismatchPopup(QIHelper.SelectedcoilTypeinFW,true);
            // Capture starts only after all preparation above. The service name must match the
            // Stop_Service call and the trace file name the stop methods reload.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Start_Service("QiSignalCapture", listOfMeasurementChannel, checkPOT_RPP,(int)AnalogWaveform.Command);
            // The resistive-load branch applies only when the DUT profile is the enum default. The
            // value is multiplied by 1000 and truncated to int, so 1.5 becomes 1500.
            if (QIHelper._dCurrentresistiveload > 0 && QIHelper._dutProfile == default(AppFrameWork.DutProfile))
            {
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetEload((int)(QIHelper._dCurrentresistiveload * 1000), AppFrameWork.Eload.Input, AppFrameWork.EloadMode.PowerMode);
                // GetStopExerciser undoes this setting with the call (false, 0).
                if(QIHelper.Custom_load_PTphase)
                    testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomLoadinPTphaseEventAfterdetachAttach(true, QIHelper._dCurrentresistiveload);
            }
            else if (QIHelper.CustomLightLoadValue != -1 && QIHelper._dutProfile == AppFrameWork.DutProfile.Power0)
            {
                // The light-load branch is reached only when the resistive branch does not apply;
                // a CustomLightLoadValue of -1 means no light load. Fixed-load handling is enabled
                // before the load is set, and the value is cast without the factor of 1000.
                // ResetExerciserConfigurations restores -1 and disables fixed-load handling.
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomFixedLoadHandling(true);
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetEload((int)QIHelper.CustomLightLoadValue, AppFrameWork.Eload.Input, AppFrameWork.EloadMode.PowerMode);
            }
        }

        /// <summary>
        /// Starts an MPP exerciser run with the same link check and channel, plot and host
        /// preparation as PutStartExerciser. It adds waveform test-case setup, auto
        /// end-negotiation, CRx switching, a simulated detach and the MPP exerciser start. It
        /// applies no e-load settings.
        /// </summary>
        public void PutStartExerciserMPP(List<MeasurementChannels> listOfMeasurementChannel = null) 
        {
            StatusWindow.Clearresults();
            // The test object and the present test enum are set before the disconnect check, so
            // they change even when the method returns early.
            CommonHelper.TestObj_Waveform = new TestCaseDetails();
            CommonHelper.TestObj_Waveform.m_TestCaseEnum = ComplianceTestEnum.Exc_MPP__Normal_Mode;
            CommonHelper.PresentExecuTestEnum = ComplianceTestEnum.Exc_MPP__Normal_Mode;

            #region Trial_CommDisconnected
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.DISCONNECTED)
            {
                FWAppObj.FWHost.ShowMessage("Tester failed to establish Communication!. please check ethernet connection and re-run again.", null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                FWAppObj.FWHost.HostState = HostState.READY;
                return;
            }
            #endregion
            ModuleHelperTPR.m_controllerHelper.TestCaseSkip = false;
            CommonHelper.AllMoiTestList = new Dictionary<AppFrameWork.QIAppMode, List<TestCaseDetails>>();

            var checkPOT_RPP = false;
            if (listOfMeasurementChannel == null || listOfMeasurementChannel.Count == 0)
            {
                listOfMeasurementChannel = new List<MeasurementChannels>();
                listOfMeasurementChannel.Add(MeasurementChannels.RPPChannel);
                listOfMeasurementChannel.Add(MeasurementChannels.VinMeasChannel);
                if (QIHelper.IsCustomModeThermoMuxEnabled)
                {
                    checkPOT_RPP = true;
                    listOfMeasurementChannel.Add(MeasurementChannels.IoutChannel);
                    listOfMeasurementChannel.Add(MeasurementChannels.VoutChannel);
                }
            }

            CommonHelper.GRLplot.ResetPlot(listOfMeasurementChannel);
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            FWAppObj.FWHost.HostState = HostState.BUSY;
            CommonHelper.TestResultSummary.AddTestResultsCount(0, 0, 0, 0, 0);
            if (FWAppObj.FWHost.AppMode == AppModule.PowerExerciser || FWAppObj.FWHost.AppMode == AppModule.CorrectionCoilCharacterization)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
            if (!QIHelper.EnabledCustomMode)
            {
                testerAPI.ObjTesterAPI.ObjCommonAPILib.SetTester_CustomMode();
            }

            if (!QIHelper.IsAutoEndNegEnabledInSetPktSeq)
            {
                // Auto end-negotiation update is switched on with (true, true) only when the
                // packet-sequence setting has not already enabled it.
                testerAPI.ObjTesterAPI.AutoUpdate_SRQ_EndNeg_Cnt_MPP(true, true);
            }

            if (QIHelper.IsTestCaseModeExecuted)
            {
                ModuleHelperTPR.m_controllerHelper.DeletePacketLogFile();
                QIHelper.IsTestCaseModeExecuted = false;
            }

            // The power-profile result decides CRx switching during cloak, and that switching is
            // set before capture starts.
            bool isFullPower = QIHelper.IsExerciserAPPPowerProfile();
            Enable_CRx_Switching_During_Cloak(isFullPower);
            // Capture starts first, then SimulateDetach, then StartExerciser_MPP_TPR, so the
            // detach and the exerciser start both fall inside the captured trace.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Start_Service("QiSignalCapture", listOfMeasurementChannel, checkPOT_RPP, (int)AnalogWaveform.Command);
            testerAPI.ObjTesterAPI.ObjCommonAPILib.SimulateDetach();

            testerAPI.ObjTesterAPI.StartExerciser_MPP_TPR();

            // The configuration property is read on every start; when it is true, force mode is
            // turned off after the exerciser has started.
            bool val = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableAPPNegowithLatestFGSupport);
            if (val)
            {
                testerAPI.ObjTesterAPI.ConfigureMPP_ForceMode(false);
            }

            // The authentication setting is sent only in UserDefined app mode.
            if (AppFrameWork.FWAppObj.FWHost.AppMode == AppModule.UserDefined)
                testerAPI.ObjTesterAPI.EnableUserDefinedAuthentication(QIHelper.AuthenticationEnabled);


        }


        /// <summary>
        /// Stops a non-MPP run. It returns the name set by UpdateDatatoFolder when the tester is
        /// connected, or a fixed message otherwise. Both outcomes are plain strings, so callers
        /// must compare the text to tell them apart.
        /// </summary>
        public string GetStopExerciser()
        {
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Stop_Service("QiSignalCapture");
            // The plot shows the capture that the stop saved, so a trace save writes it.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.LoadSignalCaptureFile(FWAppObj.FWHost.DirSignalPath + "QiSignalCapture.grltrace");
            // This reverts the PT-phase custom load that PutStartExerciser enabled with the same
            // flag.
            if (QIHelper.Custom_load_PTphase)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomLoadinPTphaseEventAfterdetachAttach(false, 0);
            // READY is set before the remaining cleanup and data saving, so the host already
            // reports ready while UpdateDatatoFolder runs.
            FWAppObj.FWHost.HostState = HostState.READY;
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.isAuthentication))
                testerAPI.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.PowerMode);
            // The end-negotiation auto-update flag is cleared on every stop, whatever its value.
            QIHelper.Is_EndNeg_Autoupdate_Enabled = false;
            ResetExerciserConfigurations();
            // TestCaseSkip is set to true here, the reverse of the false set at start.
            ModuleHelperTPR.m_controllerHelper.TestCaseSkip = true;
            string jsonfilename = "";
            // Connection status is read at stop time, so if the link dropped during the run
            // nothing is saved and the message is returned.
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.CONNECTED)
            { 
                ModuleHelperTPR.m_controllerHelper.UpdateDatatoFolder(out jsonfilename); 
            }
            else
            {
                jsonfilename = "Tester communication was not established";
            }
            return jsonfilename;
        }

        /// <summary>
        /// Undoes tester settings, one per QIHelper flag. TriggerMsg, IsFullLoadResistanceApplied
        /// and CustomLightLoadValue are reset before their tester call, so a second call does
        /// nothing for them. RP_Customtiming and IsPingenabled are not changed here, so their calls
        /// repeat on every stop while set.
        /// </summary>
        private void ResetExerciserConfigurations()
        {
            if (QIHelper.RP_Customtiming)
            {
                // RPP is reconfigured with (true, 5000) whenever RP_Customtiming is set.
                testerAPI.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 5000);
            }
            if (QIHelper.TriggerMsg)
            {
                QIHelper.TriggerMsg = false;
                // The trigger call uses the same arguments as the one in
                // GetDefaultPacketsMppTprModel.
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, default(MsgType), false, GeneralRequest.GetRequest, SpecificRequest.ReportLocalFODThresholdTemperatures, 0, 0);
            }
            if(QIHelper.IsFullLoadResistanceApplied)
            {
                QIHelper.IsFullLoadResistanceApplied = false;
                testerAPI.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(false, 0);
            }
            if(QIHelper.CustomLightLoadValue != -1)
            {
                // -1 is the value PutStartExerciser checks to skip the light-load branch on the
                // next start.
                QIHelper.CustomLightLoadValue = -1;
                testerAPI.ObjTesterAPI.ObjCommonAPILib.CustomFixedLoadHandling(false);
            }
            if (QIHelper.IsPingenabled)
                testerAPI.ObjTesterAPI.ObjCommonAPILib.RestrictPacketfromFlow(false, MsgType.SignalPacket);    
        }
        
        /// <summary>
        /// Stops an MPP run with the same stop, reload, READY and save steps as GetStopExerciser.
        /// It resets state through ResetExerciserConfigurations_MPP and then ResetMPPTPRFlags. It
        /// skips the PT-phase custom load revert, the authentication load call and the
        /// end-negotiation flag clear that GetStopExerciser performs.
        /// </summary>
        public string GetStopExerciserMPP()
        {
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.objtesterComm.Stop_Service("QiSignalCapture");
            // The plot shows the capture that the stop saved, so a trace save writes it.
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.LoadSignalCaptureFile(FWAppObj.FWHost.DirSignalPath + "QiSignalCapture.grltrace");
            FWAppObj.FWHost.HostState = HostState.READY;
            // Tester configurations are reset before the flags.
            ResetExerciserConfigurations_MPP();
            ResetMPPTPRFlags();
            ModuleHelperTPR.m_controllerHelper.TestCaseSkip = true;
            string jsonfilename = "";
            // The return contract is the same as GetStopExerciser: a saved file name when
            // connected, otherwise the fixed message.
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.CONNECTED)
            {
                ModuleHelperTPR.m_controllerHelper.UpdateDatatoFolder(out jsonfilename);
            }
            else
            {
                jsonfilename = "Tester communication was not established";
            }
            return jsonfilename;
        }
    }
}
