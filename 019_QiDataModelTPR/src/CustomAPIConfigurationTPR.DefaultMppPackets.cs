/*
 * Builds the default MPP packet sequences for two configurations, keyed "128" and "360", and hands
 * the same packets to the controller helper. Each packet is a QiPacketInfoModel with shared timing
 * values, a phase label, a display label, a running Id and a payload list from HelperMethods_TPR.
 * Every packet goes into two places: the list for its key and one phase list (ConfigPhase,
 * NegotiationPhase or PowerTxPhase) of a single QiControllerInfoModel. When
 * QIHelper.SelectedcoilTypeinFW is CoilType.AirfuelMedium, extra negotiation packets are inserted
 * into both sequences. After both lists are built, the controller model is stored on
 * ModuleHelperTPR.m_controllerHelper, a trigger call is made only when Ethernet is off, and the
 * dictionary is returned.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using QiDataModelTPR.Helpers;

namespace QiDataModelTPR
{
    public partial class CustomAPIConfigurationTPR : iUICustomAPIConfiguration
    {
        /// <summary>
        /// function to get MPP packets with default payload
        /// </summary>
        public Dictionary<string, List<QiPacketInfoModel>> GetDefaultQiPackets_MPP()
        {
            // A single controller model collects the packets of both the "128" and the "360"
            // sequence, so its phase lists end up holding both. ConfigPhase, NegotiationPhase and
            // PowerTxPhase are appended to without being created here, so the model must come with
            // these lists already allocated.
            QiControllerInfoModel qiControllerInfoModelObj = new QiControllerInfoModel();

            
            // Every payload list in this method comes from this one helper instance, chosen by
            // message type, by request index or by a field enum.
            HelperMethods_TPR helperMethodsObj = new HelperMethods_TPR();

            // Gets exactly two entries, "128" and "360". Each is added once, after its list is
            // complete, so Dictionary.Add never meets a duplicate key on a fresh call.
            Dictionary<string, List<QiPacketInfoModel>> packetDictionary
                = new Dictionary<string, List<QiPacketInfoModel>>();

            //128 packets
            List<QiPacketInfoModel> qiPacketInfoModelList_678 = new List<QiPacketInfoModel>();

            // Id numbering: the first packet takes packetId as it is (0), and every later packet
            // takes ++packetId. Ids are therefore consecutive and match each packet's index in its
            // list. For example, without AirfuelMedium the "128" list runs 0 (Signal Strength)
            // through 8 (End Power Transfer).
            int packetId = 0;

            //packet 1
            QiPacketInfoModel qiPacketInfoModelObs = new QiPacketInfoModel();

            // PreambleCount 11, repetmsgindex 0, T_Silent 9.5, T_Start 15 and T_Wake 40 are set
            // the same way on every packet except the final XCE packet of the "360" list, which
            // uses its own set of timing fields.
            qiPacketInfoModelObs.PreambleCount = 11;
            qiPacketInfoModelObs.repetmsgindex = 0;
            qiPacketInfoModelObs.T_Silent = 9.5;
            qiPacketInfoModelObs.T_Start = 15;
            qiPacketInfoModelObs.T_Wake = 40;
            qiPacketInfoModelObs.PacketPhase = "ID/Config Phase";
            qiPacketInfoModelObs.PacketStrength = "Signal Strength (0x01)";
            // This is the only place in the "128" list where the counter is used without being
            // incremented, so this packet gets Id 0.
            qiPacketInfoModelObs.Id = packetId;

            // No size key is passed for Signal Strength. Only some message types below take "128"
            // or "360" as a second argument.
            qiPacketInfoModelObs.SelectedPacketsPayLoadList = helperMethodsObj.UpdatePayloadData(MsgType.Signal_Strength);

            qiPacketInfoModelList_678.Add(qiPacketInfoModelObs);

            // Filed under ConfigPhase along with the Identification, XID and Configuration packets
            // that follow.
            qiControllerInfoModelObj.ConfigPhase.Add(qiPacketInfoModelObs);


            //packet 2
            QiPacketInfoModel identificationPacketModelObj = new QiPacketInfoModel();

            identificationPacketModelObj.PreambleCount = 11;
            identificationPacketModelObj.repetmsgindex = 0;
            identificationPacketModelObj.T_Silent = 9.5;
            identificationPacketModelObj.T_Start = 15;
            identificationPacketModelObj.T_Wake = 40;

            // The pre-increment gives this packet Id 1 and leaves packetId at 1 for the next
            // packet.
            identificationPacketModelObj.Id = ++packetId;
            identificationPacketModelObj.PacketPhase = "ID/Config Phase";
            identificationPacketModelObj.PacketStrength = "Identification Packet (0x71)";

            identificationPacketModelObj.SelectedPacketsPayLoadList =
                helperMethodsObj.UpdatePayloadData(MsgType.Identification);

            qiPacketInfoModelList_678.Add(identificationPacketModelObj);

            qiControllerInfoModelObj.ConfigPhase.Add(identificationPacketModelObj);


            //packet 3
            QiPacketInfoModel qiPacketInfoXidSentModelObj = new QiPacketInfoModel();

            qiPacketInfoXidSentModelObj.PreambleCount = 11;
            qiPacketInfoXidSentModelObj.repetmsgindex = 0;
            qiPacketInfoXidSentModelObj.T_Silent = 9.5;
            qiPacketInfoXidSentModelObj.T_Start = 15;
            qiPacketInfoXidSentModelObj.T_Wake = 40;

            qiPacketInfoXidSentModelObj.Id = ++packetId;
            qiPacketInfoXidSentModelObj.PacketPhase = "ID/Config Phase";
            qiPacketInfoXidSentModelObj.PacketStrength = "XID (0x81)";

            qiPacketInfoXidSentModelObj.SelectedPacketsPayLoadList =
                helperMethodsObj.UpdatePayloadData(MsgType.Extended_Identification);


            qiPacketInfoModelList_678.Add(qiPacketInfoXidSentModelObj);

            qiControllerInfoModelObj.ConfigPhase.Add(qiPacketInfoXidSentModelObj);


            //packet 4
            // Config packet
            QiPacketInfoModel configPacketPacketModelObj = new QiPacketInfoModel();

            configPacketPacketModelObj.PreambleCount = 11;
            configPacketPacketModelObj.repetmsgindex = 0;
            configPacketPacketModelObj.T_Silent = 9.5;
            configPacketPacketModelObj.T_Start = 15;
            configPacketPacketModelObj.T_Wake = 40;

            configPacketPacketModelObj.PacketPhase = "ID/Config Phase";
            // The "128" argument matches this list's dictionary key. The same call in the "360"
            // list passes "360", so the Configuration payload is chosen per configuration.
            configPacketPacketModelObj.SelectedPacketsPayLoadList
                = helperMethodsObj.UpdatePayloadData(MsgType.Configuration, "128");
            configPacketPacketModelObj.PacketStrength = "Configuration (0x51)";

            // The Id is assigned after the payload here. Neither depends on the other, so the
            // order of these assignments does not change the result.
            configPacketPacketModelObj.Id = ++packetId;

            qiPacketInfoModelList_678.Add(configPacketPacketModelObj);

            qiControllerInfoModelObj.ConfigPhase.Add(configPacketPacketModelObj);

            // With AirfuelMedium, a General Request packet is inserted right after Configuration.
            // It takes Id 4, which moves every later Id in this list up by one.
            if  (QIHelper.SelectedcoilTypeinFW == CoilType.AirfuelMedium) {
                QiPacketInfoModel afGeneralRequestPacketModelObj = new QiPacketInfoModel();

				afGeneralRequestPacketModelObj.PreambleCount = 11;
				afGeneralRequestPacketModelObj.repetmsgindex = 0;
				afGeneralRequestPacketModelObj.T_Silent = 9.5;
				afGeneralRequestPacketModelObj.T_Start = 15;
				afGeneralRequestPacketModelObj.T_Wake = 40;

				afGeneralRequestPacketModelObj.Id = ++packetId;
                afGeneralRequestPacketModelObj.PacketPhase = "Negotiation Phase";
                afGeneralRequestPacketModelObj.PacketStrength = "General Request (0x07)";
                // EachPacketTypeLength is set to 3 on this packet and on the two GET packets that
                // follow in the "128" list, and nowhere else in the method.
                afGeneralRequestPacketModelObj.EachPacketTypeLength = 3;
                // Unlike the other packets, this payload comes from the general-request helper,
                // which takes the string "30".
                afGeneralRequestPacketModelObj.SelectedPacketsPayLoadList = helperMethodsObj.UpdateGenralRequestPayload("30");

                qiPacketInfoModelList_678.Add(afGeneralRequestPacketModelObj);

                // This packet is added to the controller's ConfigPhase list, even though its
                // PacketPhase text reads "Negotiation Phase". Code that reads the phase lists will
                // find it there.
                qiControllerInfoModelObj.ConfigPhase.Add(afGeneralRequestPacketModelObj);

			}

            // Get Request - get Chip Information
            QiPacketInfoModel getPacketModelObj = new QiPacketInfoModel();

            getPacketModelObj.PreambleCount = 11;
            getPacketModelObj.repetmsgindex = 0;
            getPacketModelObj.T_Silent = 9.5;
            getPacketModelObj.T_Start = 15;
            getPacketModelObj.T_Wake = 40;

            getPacketModelObj.Id = ++packetId;
            getPacketModelObj.PacketPhase = "Negotiation Phase";
            getPacketModelObj.PacketStrength = "GET (0x28)";
            getPacketModelObj.EachPacketTypeLength = 3;
            // Added for both coil types. Its Id is 4 normally and 5 when the AirfuelMedium General
            // Request precedes it.
            getPacketModelObj.SelectedPacketsPayLoadList = helperMethodsObj.UpdateGetRequestPayload(0);

            qiPacketInfoModelList_678.Add(getPacketModelObj);

            qiControllerInfoModelObj.NegotiationPhase.Add(getPacketModelObj);

            // A second AirfuelMedium block adds five negotiation packets after the first GET: GET
            // with index 7, Mated-Q, GET 12, GET 10 and Mode Select. Without AirfuelMedium, the
            // Specific Requests follow directly.
            if(QIHelper.SelectedcoilTypeinFW == CoilType.AirfuelMedium)
            {
                QiPacketInfoModel getRequestPacketModelObj0 = new QiPacketInfoModel();

				getRequestPacketModelObj0.PreambleCount = 11;
				getRequestPacketModelObj0.repetmsgindex = 0;
				getRequestPacketModelObj0.T_Silent = 9.5;
				getRequestPacketModelObj0.T_Start = 15;
				getRequestPacketModelObj0.T_Wake = 40;

				getRequestPacketModelObj0.Id = ++packetId;
				getRequestPacketModelObj0.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj0.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj0.EachPacketTypeLength = 3;
				// The integer selects which GET payload the helper builds. The same indices appear
				// again in the "360" list.
				getRequestPacketModelObj0.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(7);

				qiPacketInfoModelList_678.Add(getRequestPacketModelObj0);
				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj0);

                QiPacketInfoModel mated_Q_Packet = new QiPacketInfoModel();

				mated_Q_Packet.PreambleCount = 11;
				mated_Q_Packet.repetmsgindex = 0;
				mated_Q_Packet.T_Silent = 9.5;
				mated_Q_Packet.T_Start = 15;
				mated_Q_Packet.T_Wake = 40;

				mated_Q_Packet.Id = ++packetId;
				mated_Q_Packet.PacketPhase = "Negotiation Phase";
                mated_Q_Packet.PacketStrength = "Mated-Q Coefficents (0xA8)";
				mated_Q_Packet.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdatePayloadData(MsgType.Mated_Q_Coefficients, "128");

				qiPacketInfoModelList_678.Add(mated_Q_Packet);

				qiControllerInfoModelObj.NegotiationPhase.Add(mated_Q_Packet);

				// get Claim control reg
				QiPacketInfoModel getRequestPacketModelObj1 = new QiPacketInfoModel();

				getRequestPacketModelObj1.PreambleCount = 11;
				getRequestPacketModelObj1.repetmsgindex = 0;
				getRequestPacketModelObj1.T_Silent = 9.5;
				getRequestPacketModelObj1.T_Start = 15;
				getRequestPacketModelObj1.T_Wake = 40;

				getRequestPacketModelObj1.Id = ++packetId;
				getRequestPacketModelObj1.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj1.PacketStrength = "GET (0x28)";
				// This GET and the one after it do not set EachPacketTypeLength, unlike the two
				// GET packets above.
				getRequestPacketModelObj1.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(12);

				qiPacketInfoModelList_678.Add(getRequestPacketModelObj1);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj1);

				// Get Request - Negotiated Power
				QiPacketInfoModel getRequestPacketModelObj2 = new QiPacketInfoModel();

				getRequestPacketModelObj2.PreambleCount = 11;
				getRequestPacketModelObj2.repetmsgindex = 0;
				getRequestPacketModelObj2.T_Silent = 9.5;
				getRequestPacketModelObj2.T_Start = 15;
				getRequestPacketModelObj2.T_Wake = 40;

				getRequestPacketModelObj2.Id = ++packetId;
				getRequestPacketModelObj2.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj2.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj2.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(10);

				qiPacketInfoModelList_678.Add(getRequestPacketModelObj2);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj2);
				
				QiPacketInfoModel modeSelectPacketObj = new QiPacketInfoModel();

				modeSelectPacketObj.PreambleCount = 11;
				modeSelectPacketObj.repetmsgindex = 0;
				modeSelectPacketObj.T_Silent = 9.5;
				modeSelectPacketObj.T_Start = 15;
				modeSelectPacketObj.T_Wake = 40;

				modeSelectPacketObj.Id = ++packetId;
				modeSelectPacketObj.PacketPhase = "Negotiation Phase";
				modeSelectPacketObj.PacketStrength = "Mode Select Request (0x13)";
				modeSelectPacketObj.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdatePayloadData(MsgType.Mode_Select_Request, "128");

				qiPacketInfoModelList_678.Add(modeSelectPacketObj);

				qiControllerInfoModelObj.NegotiationPhase.Add(modeSelectPacketObj);
			}

            // 	SpecificRequests
            QiPacketInfoModel specificRequestPacketModelObj1 = new QiPacketInfoModel();

			// These three Specific Request packets are added for both coil types. They are the
			// last negotiation packets of the "128" list.
			specificRequestPacketModelObj1.PreambleCount = 11;
			specificRequestPacketModelObj1.repetmsgindex = 0;
			specificRequestPacketModelObj1.T_Silent = 9.5;
			specificRequestPacketModelObj1.T_Start = 15;
			specificRequestPacketModelObj1.T_Wake = 40;

			specificRequestPacketModelObj1.Id = ++packetId;
			specificRequestPacketModelObj1.PacketPhase = "Negotiation Phase";
			specificRequestPacketModelObj1.PacketStrength = "Specific Request (0x20)";
            specificRequestPacketModelObj1.SelectedPacketsPayLoadList
				= helperMethodsObj.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.EnablePccTypeoneFlag, "0", 1);

			qiPacketInfoModelList_678.Add(specificRequestPacketModelObj1);

			qiControllerInfoModelObj.NegotiationPhase.Add(specificRequestPacketModelObj1);

			QiPacketInfoModel specificRequestPacketModelObj2 = new QiPacketInfoModel();

			specificRequestPacketModelObj2.PreambleCount = 11;
			specificRequestPacketModelObj2.repetmsgindex = 0;
			specificRequestPacketModelObj2.T_Silent = 9.5;
			specificRequestPacketModelObj2.T_Start = 15;
			specificRequestPacketModelObj2.T_Wake = 40;

			specificRequestPacketModelObj2.Id = ++packetId;
			specificRequestPacketModelObj2.PacketPhase = "Negotiation Phase";
			specificRequestPacketModelObj2.PacketStrength = "Specific Request (0x20)";
            specificRequestPacketModelObj2.SelectedPacketsPayLoadList
				= helperMethodsObj.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.EnableType4Operation, "12");

			qiPacketInfoModelList_678.Add(specificRequestPacketModelObj2);

			qiControllerInfoModelObj.NegotiationPhase.Add(specificRequestPacketModelObj2);

			// MPP Skip Enable Device
			QiPacketInfoModel specificRequestPacketModelObj3 = new QiPacketInfoModel();

			specificRequestPacketModelObj3.PreambleCount = 11;
			specificRequestPacketModelObj3.repetmsgindex = 0;
			specificRequestPacketModelObj3.T_Silent = 9.5;
			specificRequestPacketModelObj3.T_Start = 15;
			specificRequestPacketModelObj3.T_Wake = 40;

			specificRequestPacketModelObj3.Id = ++packetId;
			specificRequestPacketModelObj3.PacketPhase = "Negotiation Phase";
			specificRequestPacketModelObj3.PacketStrength = "Specific Request (0x20)";
            specificRequestPacketModelObj3.SelectedPacketsPayLoadList
				= helperMethodsObj.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.EnableEnergyDetection);

			qiPacketInfoModelList_678.Add(specificRequestPacketModelObj3);

			qiControllerInfoModelObj.NegotiationPhase.Add(specificRequestPacketModelObj3);

			// EPT Packet
			QiPacketInfoModel eptPacketModelObj = new QiPacketInfoModel();

            eptPacketModelObj.PreambleCount = 11;
            eptPacketModelObj.repetmsgindex = 0;
            eptPacketModelObj.T_Silent = 9.5;
            eptPacketModelObj.T_Start = 15;
            eptPacketModelObj.T_Wake = 40;

            eptPacketModelObj.Id = ++packetId;
            // The "128" list ends with End Power Transfer as its only Power Tx Phase packet. Its
            // Id is 8 normally and 14 with AirfuelMedium, making 9 or 15 packets in all.
            eptPacketModelObj.PacketPhase = "Power Tx Phase";
            eptPacketModelObj.PacketStrength = "End Power Transfer (0x02)";
            // The EPT payload comes from its own helper method, which takes its code as the string
            // "0x0C" rather than as a MsgType.
            eptPacketModelObj.SelectedPacketsPayLoadList = helperMethodsObj.UpdatePayloadData_EPT("0x0C");

            qiPacketInfoModelList_678.Add(eptPacketModelObj);

            qiControllerInfoModelObj.PowerTxPhase.Add(eptPacketModelObj);

            // The list is stored under "128". The same packet objects are also held by the
            // controller model's phase lists.
            packetDictionary.Add("128", qiPacketInfoModelList_678);


            //360 packets
            packetId = 0;

            // packetId has just been set back to 0, so the "360" Ids start again at 0. The
            // controller's phase lists are not cleared, so they now also receive packets whose Ids
            // repeat those of the "128" packets.
            List<QiPacketInfoModel> qiPacketInfoModelList_360 = new List<QiPacketInfoModel>();

            //packet 1
            qiPacketInfoModelObs = new QiPacketInfoModel();

            // The local variables from the "128" section are given new objects before their fields
            // are set. This leaves the packets already stored in the "128" list unchanged.
            qiPacketInfoModelObs.PreambleCount = 11;
            qiPacketInfoModelObs.repetmsgindex = 0;
            qiPacketInfoModelObs.T_Silent = 9.5;
            qiPacketInfoModelObs.T_Start = 15;
            qiPacketInfoModelObs.T_Wake = 40;
            qiPacketInfoModelObs.PacketPhase = "ID/Config Phase";
            qiPacketInfoModelObs.PacketStrength = "Signal Strength (0x01)";
            qiPacketInfoModelObs.Id = packetId;

            qiPacketInfoModelObs.SelectedPacketsPayLoadList =
                helperMethodsObj.UpdatePayloadData(MsgType.Signal_Strength);

            qiPacketInfoModelList_360.Add(qiPacketInfoModelObs);

            // After this Add, ConfigPhase holds two Signal Strength packets, one per
            // configuration, and both have Id 0.
            qiControllerInfoModelObj.ConfigPhase.Add(qiPacketInfoModelObs);


            //packet 2
            identificationPacketModelObj = new QiPacketInfoModel();

            identificationPacketModelObj.PreambleCount = 11;
            identificationPacketModelObj.repetmsgindex = 0;
            identificationPacketModelObj.T_Silent = 9.5;
            identificationPacketModelObj.T_Start = 15;
            identificationPacketModelObj.T_Wake = 40;

            identificationPacketModelObj.Id = ++packetId;
            identificationPacketModelObj.PacketPhase = "ID/Config Phase";
            identificationPacketModelObj.PacketStrength = "Identification Packet (0x71)";

            identificationPacketModelObj.SelectedPacketsPayLoadList =
                helperMethodsObj.UpdatePayloadData(MsgType.Identification);

            qiPacketInfoModelList_360.Add(identificationPacketModelObj);

            qiControllerInfoModelObj.ConfigPhase.Add(identificationPacketModelObj);


            //packet 3
            qiPacketInfoXidSentModelObj = new QiPacketInfoModel();

            qiPacketInfoXidSentModelObj.PreambleCount = 11;
            qiPacketInfoXidSentModelObj.repetmsgindex = 0;
            qiPacketInfoXidSentModelObj.T_Silent = 9.5;
            qiPacketInfoXidSentModelObj.T_Start = 15;
            qiPacketInfoXidSentModelObj.T_Wake = 40;

            qiPacketInfoXidSentModelObj.Id = ++packetId;
            qiPacketInfoXidSentModelObj.PacketPhase = "ID/Config Phase";
            qiPacketInfoXidSentModelObj.PacketStrength = "XID (0x81)";

            qiPacketInfoXidSentModelObj.SelectedPacketsPayLoadList =
                helperMethodsObj.UpdatePayloadData(MsgType.Extended_Identification);


            qiPacketInfoModelList_360.Add(qiPacketInfoXidSentModelObj);

            qiControllerInfoModelObj.ConfigPhase.Add(qiPacketInfoXidSentModelObj);


            //packet 4
            // Config packet
            configPacketPacketModelObj = new QiPacketInfoModel();

            configPacketPacketModelObj.PreambleCount = 11;
            configPacketPacketModelObj.repetmsgindex = 0;
            configPacketPacketModelObj.T_Silent = 9.5;
            configPacketPacketModelObj.T_Start = 15;
            configPacketPacketModelObj.T_Wake = 40;

            configPacketPacketModelObj.PacketPhase = "ID/Config Phase";
            configPacketPacketModelObj.SelectedPacketsPayLoadList = 
                helperMethodsObj.UpdatePayloadData(MsgType.Configuration, "360");
            configPacketPacketModelObj.PacketStrength = "Configuration (0x51)";

            configPacketPacketModelObj.Id = ++packetId;

            qiPacketInfoModelList_360.Add(configPacketPacketModelObj);

            qiControllerInfoModelObj.ConfigPhase.Add(configPacketPacketModelObj);

            // Get Request - get Chip Information
            getPacketModelObj = new QiPacketInfoModel();

            getPacketModelObj.PreambleCount = 11;
            getPacketModelObj.repetmsgindex = 0;
            getPacketModelObj.T_Silent = 9.5;
            getPacketModelObj.T_Start = 15;
            getPacketModelObj.T_Wake = 40;

            getPacketModelObj.Id = ++packetId;
            getPacketModelObj.PacketPhase = "Negotiation Phase";
            getPacketModelObj.PacketStrength = "GET (0x28)";
            // In the "360" list, the first GET comes before the AirfuelMedium General Request,
            // which is the reverse of the "128" order. EachPacketTypeLength is not set on it here.
            getPacketModelObj.SelectedPacketsPayLoadList = helperMethodsObj.UpdateGetRequestPayload(0);

            qiPacketInfoModelList_360.Add(getPacketModelObj);

            qiControllerInfoModelObj.NegotiationPhase.Add(getPacketModelObj);

            // Adds the same General Request as in the "128" list, here with Id 5. It also goes
            // into ConfigPhase, not NegotiationPhase.
            if (QIHelper.SelectedcoilTypeinFW == CoilType.AirfuelMedium) {
				QiPacketInfoModel afGeneralRequestPacketModelObj = new QiPacketInfoModel();

				afGeneralRequestPacketModelObj.PreambleCount = 11;
				afGeneralRequestPacketModelObj.repetmsgindex = 0;
				afGeneralRequestPacketModelObj.T_Silent = 9.5;
				afGeneralRequestPacketModelObj.T_Start = 15;
				afGeneralRequestPacketModelObj.T_Wake = 40;

				afGeneralRequestPacketModelObj.Id = ++packetId;
				afGeneralRequestPacketModelObj.PacketPhase = "Negotiation Phase";
				afGeneralRequestPacketModelObj.PacketStrength = "General Request (0x07)";
				afGeneralRequestPacketModelObj.EachPacketTypeLength = 3;
				afGeneralRequestPacketModelObj.SelectedPacketsPayLoadList = helperMethodsObj.UpdateGenralRequestPayload("30");

				qiPacketInfoModelList_360.Add(afGeneralRequestPacketModelObj);

				qiControllerInfoModelObj.ConfigPhase.Add(afGeneralRequestPacketModelObj);

			}

            // ECAP is added for both coil types, and only to the "360" list. Its Id is 5 normally
            // and 6 with AirfuelMedium.
            QiPacketInfoModel ecapPacketModelObj = new QiPacketInfoModel();

            ecapPacketModelObj.PreambleCount = 11;
            ecapPacketModelObj.repetmsgindex = 0;
            ecapPacketModelObj.T_Silent = 9.5;
            ecapPacketModelObj.T_Start = 15;
            ecapPacketModelObj.T_Wake = 40;

            ecapPacketModelObj.Id = ++packetId;
            ecapPacketModelObj.PacketPhase = "Negotiation Phase";
            ecapPacketModelObj.PacketStrength = "ECAP (0x84)";
            ecapPacketModelObj.SelectedPacketsPayLoadList = 
                helperMethodsObj.UpdatePayloadData(MsgType.Extended_Power_Receiver_Capabilities);

            qiPacketInfoModelList_360.Add(ecapPacketModelObj);

            qiControllerInfoModelObj.NegotiationPhase.Add(ecapPacketModelObj);

            // get Guaranteed Power
            if (QIHelper.SelectedcoilTypeinFW == CoilType.AirfuelMedium)
            {
                // The branch on coil type decides most of the "360" negotiation sequence.
                // AirfuelMedium adds 16 packets and the else branch adds 5, giving lists of 24 and
                // 12 packets with the XCE packet at the end. Both branches start with GET index 4
                // and end with the EnableEnergyDetection Specific Request.
                QiPacketInfoModel getRequestPacketModelObj1 = new QiPacketInfoModel();

				getRequestPacketModelObj1.PreambleCount = 11;
				getRequestPacketModelObj1.repetmsgindex = 0;
				getRequestPacketModelObj1.T_Silent = 9.5;
				getRequestPacketModelObj1.T_Start = 15;
				getRequestPacketModelObj1.T_Wake = 40;

				getRequestPacketModelObj1.Id = ++packetId;
				getRequestPacketModelObj1.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj1.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj1.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(4);

				qiPacketInfoModelList_360.Add(getRequestPacketModelObj1);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj1);

				QiPacketInfoModel getRequestPacketModelObj0 = new QiPacketInfoModel();

				getRequestPacketModelObj0.PreambleCount = 11;
				getRequestPacketModelObj0.repetmsgindex = 0;
				getRequestPacketModelObj0.T_Silent = 9.5;
				getRequestPacketModelObj0.T_Start = 15;
				getRequestPacketModelObj0.T_Wake = 40;

				getRequestPacketModelObj0.Id = ++packetId;
				getRequestPacketModelObj0.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj0.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj0.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(7);

				qiPacketInfoModelList_360.Add(getRequestPacketModelObj0);
				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj0);

				QiPacketInfoModel mated_Q_Packet = new QiPacketInfoModel();

				mated_Q_Packet.PreambleCount = 11;
				mated_Q_Packet.repetmsgindex = 0;
				mated_Q_Packet.T_Silent = 9.5;
				mated_Q_Packet.T_Start = 15;
				mated_Q_Packet.T_Wake = 40;

				mated_Q_Packet.Id = ++packetId;
				mated_Q_Packet.PacketPhase = "Negotiation Phase";
				mated_Q_Packet.PacketStrength = "Mated-Q Coefficents (0xA8)";
				mated_Q_Packet.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdatePayloadData(MsgType.Mated_Q_Coefficients, "360");

				qiPacketInfoModelList_360.Add(mated_Q_Packet);

				qiControllerInfoModelObj.NegotiationPhase.Add(mated_Q_Packet);

				QiPacketInfoModel getRequestPacketModelObj20 = new QiPacketInfoModel();

				getRequestPacketModelObj20.PreambleCount = 11;
				getRequestPacketModelObj20.repetmsgindex = 0;
				getRequestPacketModelObj20.T_Silent = 9.5;
				getRequestPacketModelObj20.T_Start = 15;
				getRequestPacketModelObj20.T_Wake = 40;

				getRequestPacketModelObj20.Id = ++packetId;
				getRequestPacketModelObj20.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj20.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj20.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(12);

				qiPacketInfoModelList_360.Add(getRequestPacketModelObj20);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj20);


				//	Get Request - eds request
				QiPacketInfoModel edsRequestPacketModelObj = new QiPacketInfoModel();

				edsRequestPacketModelObj.PreambleCount = 11;
				edsRequestPacketModelObj.repetmsgindex = 0;
				edsRequestPacketModelObj.T_Silent = 9.5;
				edsRequestPacketModelObj.T_Start = 15;
				edsRequestPacketModelObj.T_Wake = 40;

				edsRequestPacketModelObj.Id = ++packetId;
				edsRequestPacketModelObj.PacketPhase = "Negotiation Phase";
				edsRequestPacketModelObj.PacketStrength = "EDS (0x29)";
				edsRequestPacketModelObj.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdatePayloadData(MsgType.EDSRequestPacket, "360");

				qiPacketInfoModelList_360.Add(edsRequestPacketModelObj);

				qiControllerInfoModelObj.NegotiationPhase.Add(edsRequestPacketModelObj);

				// Get Request - PMax
				QiPacketInfoModel getRequestPacketModelObj2 = new QiPacketInfoModel();

				getRequestPacketModelObj2.PreambleCount = 11;
				getRequestPacketModelObj2.repetmsgindex = 0;
				getRequestPacketModelObj2.T_Silent = 9.5;
				getRequestPacketModelObj2.T_Start = 15;
				getRequestPacketModelObj2.T_Wake = 40;

				getRequestPacketModelObj2.Id = ++packetId;
				getRequestPacketModelObj2.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj2.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj2.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(3);

				qiPacketInfoModelList_360.Add(getRequestPacketModelObj2);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj2);

				// Get Request - get SysOp
				QiPacketInfoModel getRequestPacketModelObj3 = new QiPacketInfoModel();

				getRequestPacketModelObj3.PreambleCount = 11;
				getRequestPacketModelObj3.repetmsgindex = 0;
				getRequestPacketModelObj3.T_Silent = 9.5;
				getRequestPacketModelObj3.T_Start = 15;
				getRequestPacketModelObj3.T_Wake = 40;

				getRequestPacketModelObj3.Id = ++packetId;
				getRequestPacketModelObj3.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj3.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj3.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(13);

				qiPacketInfoModelList_360.Add(getRequestPacketModelObj3);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj3);

				// plap1
				QiPacketInfoModel plapPacketModelObj = new QiPacketInfoModel();

				plapPacketModelObj.PreambleCount = 11;
				plapPacketModelObj.repetmsgindex = 0;
				plapPacketModelObj.T_Silent = 9.5;
				plapPacketModelObj.T_Start = 15;
				plapPacketModelObj.T_Wake = 40;

				plapPacketModelObj.Id = ++packetId;
				plapPacketModelObj.PacketPhase = "Negotiation Phase";
				plapPacketModelObj.PacketStrength = "PLAP (0x78)";
				plapPacketModelObj.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdatePayloadData(MsgType.PrimaryLifetimeAlignmentPacket);

				qiPacketInfoModelList_360.Add(plapPacketModelObj);

				qiControllerInfoModelObj.NegotiationPhase.Add(plapPacketModelObj);              

				// plap2
				QiPacketInfoModel plap2PacketModelObj = new QiPacketInfoModel();

				plap2PacketModelObj.PreambleCount = 11;
				plap2PacketModelObj.repetmsgindex = 0;
				plap2PacketModelObj.T_Silent = 9.5;
				plap2PacketModelObj.T_Start = 15;
				plap2PacketModelObj.T_Wake = 40;

				plap2PacketModelObj.Id = ++packetId;
				plap2PacketModelObj.PacketPhase = "Negotiation Phase";
				plap2PacketModelObj.PacketStrength = "PLAP_2 (0x90)";
				plap2PacketModelObj.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdatePayloadData(MsgType.PrimaryLifetimeAlignmentPacket2, "360");

				qiPacketInfoModelList_360.Add(plap2PacketModelObj);

				qiControllerInfoModelObj.NegotiationPhase.Add(plap2PacketModelObj);              

				// SpecificRequests
				// Specific NCPSkipEnable
				specificRequestPacketModelObj2 = new QiPacketInfoModel();

				// The variable name specificRequestPacketModelObj2 is reused here, but it now
				// holds a new object. The "128" Specific Request stored earlier keeps its
				// EnableType4Operation payload.
				specificRequestPacketModelObj2.PreambleCount = 11;
				specificRequestPacketModelObj2.repetmsgindex = 0;
				specificRequestPacketModelObj2.T_Silent = 9.5;
				specificRequestPacketModelObj2.T_Start = 15;
				specificRequestPacketModelObj2.T_Wake = 40;

				specificRequestPacketModelObj2.Id = ++packetId;
				specificRequestPacketModelObj2.PacketPhase = "Negotiation Phase";
				specificRequestPacketModelObj2.PacketStrength = "Specific Request (0x20)";
				specificRequestPacketModelObj2.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.NCPSkipEnable, "0");

				qiPacketInfoModelList_360.Add(specificRequestPacketModelObj2);

				qiControllerInfoModelObj.NegotiationPhase.Add(specificRequestPacketModelObj2);

				QiPacketInfoModel getRequestPacketModelObj16 = new QiPacketInfoModel();

				getRequestPacketModelObj16.PreambleCount = 11;
				getRequestPacketModelObj16.repetmsgindex = 0;
				getRequestPacketModelObj16.T_Silent = 9.5;
				getRequestPacketModelObj16.T_Start = 15;
				getRequestPacketModelObj16.T_Wake = 40;

				getRequestPacketModelObj16.Id = ++packetId;
				getRequestPacketModelObj16.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj16.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj16.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(16);

				qiPacketInfoModelList_360.Add(getRequestPacketModelObj16);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj16);

				QiPacketInfoModel specificRequestPacketModelObj = new QiPacketInfoModel();

				specificRequestPacketModelObj.PreambleCount = 11;
				specificRequestPacketModelObj.repetmsgindex = 0;
				specificRequestPacketModelObj.T_Silent = 9.5;
				specificRequestPacketModelObj.T_Start = 15;
				specificRequestPacketModelObj.T_Wake = 40;

				specificRequestPacketModelObj.Id = ++packetId;
				specificRequestPacketModelObj.PacketPhase = "Negotiation Phase";
				specificRequestPacketModelObj.PacketStrength = "Specific Request (0x20)";
				specificRequestPacketModelObj.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.SysOpEdsEnable);

				qiPacketInfoModelList_360.Add(specificRequestPacketModelObj);

				qiControllerInfoModelObj.NegotiationPhase.Add(specificRequestPacketModelObj);

				// Get Request - get req power
				QiPacketInfoModel getRequestPacketModelObj10 = new QiPacketInfoModel();

				getRequestPacketModelObj10.PreambleCount = 11;
				getRequestPacketModelObj10.repetmsgindex = 0;
				getRequestPacketModelObj10.T_Silent = 9.5;
				getRequestPacketModelObj10.T_Start = 15;
				getRequestPacketModelObj10.T_Wake = 40;

				getRequestPacketModelObj10.Id = ++packetId;
				getRequestPacketModelObj10.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj10.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj10.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(10);

				qiPacketInfoModelList_360.Add(getRequestPacketModelObj10);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj10);

				// 	Get Request - get maxpower
				QiPacketInfoModel getRequestPacketModelObj11 = new QiPacketInfoModel();

				getRequestPacketModelObj11.PreambleCount = 11;
				getRequestPacketModelObj11.repetmsgindex = 0;
				getRequestPacketModelObj11.T_Silent = 9.5;
				getRequestPacketModelObj11.T_Start = 15;
				getRequestPacketModelObj11.T_Wake = 40;

				getRequestPacketModelObj11.Id = ++packetId;
				getRequestPacketModelObj11.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj11.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj11.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(11);

				qiPacketInfoModelList_360.Add(getRequestPacketModelObj11);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj11);

				
				QiPacketInfoModel modeSelectPacketObj = new QiPacketInfoModel();

				modeSelectPacketObj.PreambleCount = 11;
				modeSelectPacketObj.repetmsgindex = 0;
				modeSelectPacketObj.T_Silent = 9.5;
				modeSelectPacketObj.T_Start = 15;
				modeSelectPacketObj.T_Wake = 40;

				modeSelectPacketObj.Id = ++packetId;
				modeSelectPacketObj.PacketPhase = "Negotiation Phase";
				modeSelectPacketObj.PacketStrength = "Mode Select Request (0x13)";
				modeSelectPacketObj.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdatePayloadData(MsgType.Mode_Select_Request, "360");

				qiPacketInfoModelList_360.Add(modeSelectPacketObj);

				qiControllerInfoModelObj.NegotiationPhase.Add(modeSelectPacketObj);

				// MPP Skip Enable Device
				specificRequestPacketModelObj3 = new QiPacketInfoModel();

				// A new object for specificRequestPacketModelObj3, so the "128"
				// EnableEnergyDetection packet stays as it was. The payload is the same.
				specificRequestPacketModelObj3.PreambleCount = 11;
				specificRequestPacketModelObj3.repetmsgindex = 0;
				specificRequestPacketModelObj3.T_Silent = 9.5;
				specificRequestPacketModelObj3.T_Start = 15;
				specificRequestPacketModelObj3.T_Wake = 40;

				specificRequestPacketModelObj3.Id = ++packetId;
				specificRequestPacketModelObj3.PacketPhase = "Negotiation Phase";
				specificRequestPacketModelObj3.PacketStrength = "Specific Request (0x20)";
				specificRequestPacketModelObj3.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.EnableEnergyDetection);

				qiPacketInfoModelList_360.Add(specificRequestPacketModelObj3);

				qiControllerInfoModelObj.NegotiationPhase.Add(specificRequestPacketModelObj3);
			}
			else
            {
				// Without AirfuelMedium, the "360" list gets five negotiation packets: GET 4, GET
				// 3, PLAP, the SysOpEdsEnable request and the EnableEnergyDetection request.
				QiPacketInfoModel getRequestPacketModelObj0 = new QiPacketInfoModel();

				getRequestPacketModelObj0.PreambleCount = 11;
				getRequestPacketModelObj0.repetmsgindex = 0;
				getRequestPacketModelObj0.T_Silent = 9.5;
				getRequestPacketModelObj0.T_Start = 15;
				getRequestPacketModelObj0.T_Wake = 40;

				getRequestPacketModelObj0.Id = ++packetId;
				getRequestPacketModelObj0.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj0.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj0.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(4);

				qiPacketInfoModelList_360.Add(getRequestPacketModelObj0);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj0);

				// Get Request - PMAX
				QiPacketInfoModel getRequestPacketModelObj20 = new QiPacketInfoModel();

				getRequestPacketModelObj20.PreambleCount = 11;
				getRequestPacketModelObj20.repetmsgindex = 0;
				getRequestPacketModelObj20.T_Silent = 9.5;
				getRequestPacketModelObj20.T_Start = 15;
				getRequestPacketModelObj20.T_Wake = 40;

				getRequestPacketModelObj20.Id = ++packetId;
				getRequestPacketModelObj20.PacketPhase = "Negotiation Phase";
				getRequestPacketModelObj20.PacketStrength = "GET (0x28)";
				getRequestPacketModelObj20.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateGetRequestPayload(3);

				qiPacketInfoModelList_360.Add(getRequestPacketModelObj20);

				qiControllerInfoModelObj.NegotiationPhase.Add(getRequestPacketModelObj20);

				// plap1
				QiPacketInfoModel plapPacketModelObj = new QiPacketInfoModel();

				plapPacketModelObj.PreambleCount = 11;
				plapPacketModelObj.repetmsgindex = 0;
				plapPacketModelObj.T_Silent = 9.5;
				plapPacketModelObj.T_Start = 15;
				plapPacketModelObj.T_Wake = 40;

				plapPacketModelObj.Id = ++packetId;
				plapPacketModelObj.PacketPhase = "Negotiation Phase";
				plapPacketModelObj.PacketStrength = "PLAP (0x78)";
				plapPacketModelObj.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdatePayloadData(MsgType.PrimaryLifetimeAlignmentPacket);

				qiPacketInfoModelList_360.Add(plapPacketModelObj);

				qiControllerInfoModelObj.NegotiationPhase.Add(plapPacketModelObj);

				// SpecificRequests
				specificRequestPacketModelObj2 = new QiPacketInfoModel();

				specificRequestPacketModelObj2.PreambleCount = 11;
				specificRequestPacketModelObj2.repetmsgindex = 0;
				specificRequestPacketModelObj2.T_Silent = 9.5;
				specificRequestPacketModelObj2.T_Start = 15;
				specificRequestPacketModelObj2.T_Wake = 40;

				specificRequestPacketModelObj2.Id = ++packetId;
				specificRequestPacketModelObj2.PacketPhase = "Negotiation Phase";
				specificRequestPacketModelObj2.PacketStrength = "Specific Request (0x20)";
				specificRequestPacketModelObj2.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.SysOpEdsEnable);

				qiPacketInfoModelList_360.Add(specificRequestPacketModelObj2);

				qiControllerInfoModelObj.NegotiationPhase.Add(specificRequestPacketModelObj2);

				//	MPP Skip Enable Device
				specificRequestPacketModelObj3 = new QiPacketInfoModel();

				specificRequestPacketModelObj3.PreambleCount = 11;
				specificRequestPacketModelObj3.repetmsgindex = 0;
				specificRequestPacketModelObj3.T_Silent = 9.5;
				specificRequestPacketModelObj3.T_Start = 15;
				specificRequestPacketModelObj3.T_Wake = 40;

				specificRequestPacketModelObj3.Id = ++packetId;
				specificRequestPacketModelObj3.PacketPhase = "Negotiation Phase";
				specificRequestPacketModelObj3.PacketStrength = "Specific Request (0x20)";
				specificRequestPacketModelObj3.SelectedPacketsPayLoadList
					= helperMethodsObj.UpdateSpecificRequestPayload_MPP(SpecificRequestField_MPP.EnableEnergyDetection);

				qiPacketInfoModelList_360.Add(specificRequestPacketModelObj3);

				qiControllerInfoModelObj.NegotiationPhase.Add(specificRequestPacketModelObj3);
			}

			// add Power Transmission Packet
			QiPacketInfoModel tx360PowerPacketInfoModelObj = new QiPacketInfoModel();

            // The "360" list ends with an XCE packet in the Power Tx Phase. Besides PreambleCount,
            // repetmsgindex and T_Silent, it uses T_Interval, T_Recevied, T_Control and T_Charge
            // instead of T_Start and T_Wake.
            tx360PowerPacketInfoModelObj.PreambleCount = 11;
            tx360PowerPacketInfoModelObj.repetmsgindex = 0;
            tx360PowerPacketInfoModelObj.T_Interval = 250;
            tx360PowerPacketInfoModelObj.T_Silent = 9.5;
            tx360PowerPacketInfoModelObj.T_Recevied = 5000;
            tx360PowerPacketInfoModelObj.T_Control = 24;
            tx360PowerPacketInfoModelObj.T_Charge = 1000;
            tx360PowerPacketInfoModelObj.PacketPhase = "Power Tx Phase";
            tx360PowerPacketInfoModelObj.PacketStrength = "XCE (0x19)";

            // The Id is 11 normally and 23 with AirfuelMedium, the last index of the list.
            tx360PowerPacketInfoModelObj.Id = ++packetId;

            tx360PowerPacketInfoModelObj.SelectedPacketsPayLoadList =
                helperMethodsObj.UpdatePayloadData(MsgType.Extended_Control_Error);

            qiPacketInfoModelList_360.Add(tx360PowerPacketInfoModelObj);

            qiControllerInfoModelObj.PowerTxPhase.Add(tx360PowerPacketInfoModelObj);

            // Stored under "360". This is the second and last entry of the dictionary.
            packetDictionary.Add("360", qiPacketInfoModelList_360);


			//send packet to controller

			ModuleHelperTPR.m_controllerHelper.ConfigQIpackets = qiControllerInfoModelObj;


            // By this point ModuleHelperTPR.m_controllerHelper.ConfigQIpackets holds the
            // controller model with the packets of both configurations. When the Ethernet
            // connection state is Off, the PicoScopepacketTrigger call below runs; with any other
            // state it is skipped.
            if (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.Off)
            {
                // Called with false, 0, false, GeneralRequest.PingRequest, SpecificRequest.None, 0
                // and 0. It runs after the controller model has been assigned.
                testerAPI.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, 0, false, GeneralRequest.PingRequest, SpecificRequest.None, 0, 0);
            }

            // The dictionary lists and the controller model's phase lists hold the same packet
            // objects, so changes to an entry through either one are visible through the other.
            return packetDictionary;
        }

        /// <summary>
        /// Always returns a new, empty dictionary. Unlike GetDefaultQiPackets_MPP, it builds no
        /// packets, does not assign the controller helper's model and makes no trigger call.
        /// </summary>
        public Dictionary<string, List<QiTptPacketInfoModel>> GetDefaultQiPackets_MPPTPT()
        {
            return new Dictionary<string, List<QiTptPacketInfoModel>>();
        }
    }
}
