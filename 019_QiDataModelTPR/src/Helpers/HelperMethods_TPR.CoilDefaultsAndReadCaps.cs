/*
 * Supplies per-coil default settings for Qi packet testing: beacon duty and RP offset strings,
 * receive timing, DUT profiles, Q factor and resonance strings, default packet sequences in two
 * packet models, and a default capability record. Most branches key off a CoilType argument, and
 * several also read global state in QIHelper (CustomVer, SelectedcoilTypeinFW, QIAppmode).
 * GetDefaultPackets builds ID/config packets, then for a fixed set of coils a negotiation block,
 * then one power-transfer packet whose Id depends on whether that block was added. The two wait
 * methods poll the stream server's message list every 20 ms until the expected replies appear or a
 * one-shot timer expires.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {


        /// <summary>
        /// Returns the beacon duty string and, through the out parameters, up to two extra RP
        /// offset strings. The result depends on both the coil and QIHelper.CustomVer. For example,
        /// PT_05 under CSTM_V0 gives "350" with offsets "500" and "750" and the flag true; under
        /// CSTM_V1 it gives "175" with "250" and "375". Unmatched coils, and version-split coils
        /// under any CustomVer other than V0 or V1, return "0".
        /// </summary>
        public string GetDefault_RPOffsetvalues(CoilType enCoil, out bool isRPP_Multioffset, out string RpOffset_1, out string RpOffset_2)
        {

            // The outs are reset first, so any path that sets no offsets returns false and two
            // empty strings.
            isRPP_Multioffset = false;
            RpOffset_1 = "";
            RpOffset_2 = "";

            double mPotentialPwrVal = QIHelper.PotentialPowerValue;

            // "0" is what the method returns whenever no branch below assigns a duty.
            string str_BeaconDuty = "0";

            // CheckCoilType_RPoffset_0 returns DUT_0A_DATA_5W exactly for PMA_1 to PMA_5,
            // ConformanceMCU and W_PTU. Under CSTM_V0 those coils therefore stop here with "0";
            // under other versions they fall through to the next branch.
            if (this.CheckCoilType_RPoffset_0(enCoil) == DutProfile.DUT_0A_DATA_5W && QIHelper.CustomVer == CustomModeVersion.CSTM_V0)
                str_BeaconDuty = "0";
            else
            {
                if ((enCoil == CoilType.PMA_1 || enCoil == CoilType.PMA_2 || enCoil == CoilType.PMA_3 || enCoil == CoilType.PMA_4
                    || enCoil == CoilType.PMA_5 || enCoil == CoilType.W_PTU)
                    || (enCoil == CoilType.ConformanceMCU))
                    str_BeaconDuty = "175";

                else if (enCoil == CoilType.APPLE)
                {
                    if (QIHelper.CustomVer == CustomModeVersion.CSTM_V0)
                        str_BeaconDuty = "150";
                    else if (QIHelper.CustomVer == CustomModeVersion.CSTM_V1)
                        str_BeaconDuty = "175";
                }
                else if (enCoil == CoilType.PT_03A)
                    str_BeaconDuty = "35";
                else if (enCoil == CoilType.PT_03B)
                    str_BeaconDuty = "-115";

                else if (enCoil == CoilType.HUAWEIPX0191T14)
                {
                    if (QIHelper.CustomVer == CustomModeVersion.CSTM_V0)
                        str_BeaconDuty = "350";
                    else if (QIHelper.CustomVer == CustomModeVersion.CSTM_V1)
                        str_BeaconDuty = "335";
                }

                else if (enCoil == CoilType.iPhone_13_ProMax)
                {
                    if (QIHelper.CustomVer == CustomModeVersion.CSTM_V0)
                        str_BeaconDuty = "160";
                    else if (QIHelper.CustomVer == CustomModeVersion.CSTM_V1)
                    {
                        // From here down, every CSTM_V1 branch pairs duty "175" with offsets "250"
                        // and "375" and sets the multi-offset flag.
                        str_BeaconDuty = "175";

                        RpOffset_1 = "250";
                        RpOffset_2 = "375";
                        isRPP_Multioffset = true;
                    }
                }
                else if (enCoil == CoilType.iPhone_14_ProMax)
                {
                    if (QIHelper.CustomVer == CustomModeVersion.CSTM_V0)
                    {
                        str_BeaconDuty = "300";
                    }
                    else if (QIHelper.CustomVer == CustomModeVersion.CSTM_V1)
                    {
                        str_BeaconDuty = "175";

                        RpOffset_1 = "250";
                        RpOffset_2 = "375";
                        isRPP_Multioffset = true;

                    }
                }
                else if (enCoil == CoilType.Z_819_00083)
                {
                    if (QIHelper.CustomVer == CustomModeVersion.CSTM_V0)
                    {
                        str_BeaconDuty = "240";
                    }
                    else if (QIHelper.CustomVer == CustomModeVersion.CSTM_V1)
                    {
                        str_BeaconDuty = "175";


                        RpOffset_1 = "250";
                        RpOffset_2 = "375";
                        isRPP_Multioffset = true;
                    }
                }
                else if (enCoil == CoilType.Z_819_00083_RPP)
                {
                    if (QIHelper.CustomVer == CustomModeVersion.CSTM_V0)
                    {
                        // Z_819_00083_RPP under V0 has a single offset, so it is not
                        // multi-offset and both extra offsets stay empty strings.
                        isRPP_Multioffset = false;
                        str_BeaconDuty = "-115";
                    }
                    else if (QIHelper.CustomVer == CustomModeVersion.CSTM_V1)
                    {
                        str_BeaconDuty = "175";

                        RpOffset_1 = "250";
                        RpOffset_2 = "375";
                        isRPP_Multioffset = true;
                    }
                }
                else if (enCoil == CoilType.PT_06)
                {
                    if (QIHelper.CustomVer == CustomModeVersion.CSTM_V0)
                        str_BeaconDuty = "375";

                    else if (QIHelper.CustomVer == CustomModeVersion.CSTM_V1)
                    {
                        str_BeaconDuty = "175";

                        RpOffset_1 = "250";
                        RpOffset_2 = "375";
                        isRPP_Multioffset = true;
                    }
                }
                else if (enCoil == CoilType.PT_02)
                    str_BeaconDuty = "175";
                else if (enCoil == CoilType.PT_05)
                {
                    // PT_05 is the only coil that gets offsets under CSTM_V0. Its values are twice
                    // the V1 ones: 500 = 2 × 250 and 750 = 2 × 375.
                    if (QIHelper.CustomVer == CustomModeVersion.CSTM_V0)
                    {
                        str_BeaconDuty = "350";
                        RpOffset_1 = "500";
                        RpOffset_2 = "750";
                        isRPP_Multioffset = true;
                    }
                    else if (QIHelper.CustomVer == CustomModeVersion.CSTM_V1)
                    {
                        str_BeaconDuty = "175";

                        RpOffset_1 = "250";
                        RpOffset_2 = "375";
                        isRPP_Multioffset = true;
                    }
                }
            }
            return str_BeaconDuty;
        }

        /// <summary>
        /// Picks tReceived from the coil alone. It returns 1500 for the PMA group, ConformanceMCU,
        /// W_PTU and PT_02, 3900 for PT_03A, and 2000 for everything else, PT_03B included. The
        /// non-short-circuit | operators give the same result as || here because each operand is a
        /// plain comparison.
        /// </summary>
        public double Get_1_3_tReceived_BasedonCoil(CoilType selectedCoil)
        {
            double tReceived = 0;
            if (selectedCoil == CoilType.PMA_1 | selectedCoil == CoilType.PMA_2 | selectedCoil == CoilType.PMA_3 | selectedCoil == CoilType.PMA_4 | selectedCoil == CoilType.PMA_5 | selectedCoil == CoilType.ConformanceMCU | selectedCoil == CoilType.W_PTU | selectedCoil == CoilType.PT_02)
                tReceived = 1500;
            else if (selectedCoil == CoilType.PT_03A)
                tReceived = 3900;
            else //all other coils have 2000
                tReceived = 2000;

            return tReceived;
        }

        /// <summary>
        /// Has only two outcomes, so the DUT_NONE1 initial value is always overwritten. PT_02 maps
        /// to DUT_1_DATA_5W here, unlike in GetDUTProfilebasedonCoil.
        /// </summary>
        public DutProfile CheckCoilType_RPoffset_0(CoilType enCoil)
        {
            DutProfile dutProfile = DutProfile.DUT_NONE1;

            if (enCoil == CoilType.PMA_1 || enCoil == CoilType.PMA_2 || enCoil == CoilType.PMA_3 || enCoil == CoilType.PMA_4
                || enCoil == CoilType.PMA_5 || enCoil == CoilType.ConformanceMCU || enCoil == CoilType.W_PTU)
                dutProfile = DutProfile.DUT_0A_DATA_5W;
            else
                dutProfile = DutProfile.DUT_1_DATA_5W;

            return dutProfile;
        }


        /// <summary>
        /// The range checks rely on the declared order of CoilType. Any member declared between
        /// PMA_1 and PMA_5, or between PT_01 and PT_03B, maps to DUT_0A_DATA_5W, so reordering the
        /// enum changes results. ConformanceMCU and W_PTU are not named here, so their mapping
        /// depends on where they sit in the enum.
        /// </summary>
        public DutProfile GetDUTProfilebasedonCoil(CoilType enCoil)
        {
            DutProfile dutProfile = DutProfile.DUT_NONE1;
            if ((enCoil >= CoilType.PMA_1 && enCoil <= CoilType.PMA_5) || (enCoil >= CoilType.PT_01 && enCoil <= CoilType.PT_03B) || enCoil == CoilType.PT_02)
                dutProfile = DutProfile.DUT_0A_DATA_5W;
            else
                dutProfile = DutProfile.DUT_1_DATA_5W;
            return dutProfile;
        }

        /// <summary>
        /// Returns a QiControllerInfoModel whose three phase lists hold the default packets in send
        /// order. Ids are contiguous across phases: 0–2 for ID/config, 3–9 for the optional
        /// negotiation block, then the control error packet.
        /// </summary>
        public QiControllerInfoModel GetDefaultPackets(CoilType coil)
        {
            QiControllerInfoModel controllerInfoModel = new QiControllerInfoModel();
            List<QiPacketInfoModel> qiPackets1 = new List<QiPacketInfoModel>();
            QiPacketInfoModel mQIPacketInfo = new QiPacketInfoModel();

            // The three ID/Config packets share preamble 11, T_Silent 9.5, T_Start 15 and T_Wake
            // 40. They set no T_ResponseTimeOut or msgType, unlike the negotiation packets.
            mQIPacketInfo.PreambleCount = 11;
            mQIPacketInfo.repetmsgindex = 0;
            mQIPacketInfo.T_Silent = 9.5;
            mQIPacketInfo.T_Start = 15;
            mQIPacketInfo.T_Wake = 40;
            mQIPacketInfo.PacketPhase = "ID/Config Phase";
            mQIPacketInfo.PacketStrength = "Signal Strength (0x01)";
            mQIPacketInfo.Id = 0;
            // UpdatePayloadData is called with an empty second argument for each fixed message
            // type, here and for IDEN, Configuration and CTL_ERROR below.
            mQIPacketInfo.SelectedPacketsPayLoadList = UpdatePayloadData(MsgType.SIG_STR, "");


            qiPackets1.Add(mQIPacketInfo);
            controllerInfoModel.ConfigPhase.Add(mQIPacketInfo);


            // identification packets
            QiPacketInfoModel mQIPacketInfo1 = new QiPacketInfoModel();

            mQIPacketInfo1.PreambleCount = 11;
            mQIPacketInfo1.repetmsgindex = 0;
            mQIPacketInfo1.T_Silent = 9.5;
            mQIPacketInfo1.T_Start = 15;
            mQIPacketInfo1.T_Wake = 40;
            mQIPacketInfo1.Id = 1;

            mQIPacketInfo1.PacketPhase = "ID/Config Phase";
            mQIPacketInfo1.PacketStrength = "Identification Packet (0x71)";
            mQIPacketInfo1.SelectedPacketsPayLoadList = UpdatePayloadData(MsgType.IDEN, "");
            qiPackets1.Add(mQIPacketInfo1);
            controllerInfoModel.ConfigPhase.Add(mQIPacketInfo1);
            // configuration packets    

            QiPacketInfoModel mQIPacketInfo2 = new QiPacketInfoModel();

            mQIPacketInfo2.PreambleCount = 11;
            mQIPacketInfo2.repetmsgindex = 0;
            mQIPacketInfo2.T_Silent = 9.5;
            mQIPacketInfo2.T_Start = 15;
            mQIPacketInfo2.T_Wake = 40;
            mQIPacketInfo2.Id = 2;
            mQIPacketInfo2.PacketPhase = "ID/Config Phase";

            mQIPacketInfo2.SelectedPacketsPayLoadList = UpdatePayloadData(MsgType.Configuration, "");
            mQIPacketInfo2.PacketStrength = "Configuration (0x51)";
            qiPackets1.Add(mQIPacketInfo2);
            controllerInfoModel.ConfigPhase.Add(mQIPacketInfo2);

            //Some Ept does not respond to ReadCaps if packet list is  not negotation standard
            //as mentioned at 6.3.3 Power Transfer Phases
            //Its good to responde to ReadCaps before closing  Identification and Configuration packet
            bool callEPT = false;
            //****************************** Read caps request

            if (coil == CoilType.HUAWEIPX0191T14 || coil == CoilType.APPLE || coil == CoilType.iPhone_13_ProMax || coil == CoilType.Z_819_00083 || coil == CoilType.Z_819_00083_RPP || coil == CoilType.iPhone_14_ProMax || coil == CoilType.PT_05)
                callEPT = true;

            // Seven coil types enable this block. It adds seven packets to NegotiationPhase with
            // Ids 3 to 9, in this order: FOD status, general requests "30" and "31", specific
            // requests for the GP, MP and CP masks, and the power-control capability request.
            // Coils outside the list, PT_06 included, skip straight to the control error packet.
            if (callEPT)
            {
                //fod
                QiPacketInfoModel mQIPacketInfo3 = new QiPacketInfoModel();

                // Negotiation packets set msgType and a 15 response timeout and omit T_Wake. Every
                // packet in this block repeats the same timing values.
                mQIPacketInfo3.PreambleCount = 11;
                mQIPacketInfo3.msgType = MsgType.FOD_Status;
                mQIPacketInfo3.repetmsgindex = 0;
                mQIPacketInfo3.T_Start = 15;
                mQIPacketInfo3.T_Silent = 9.5;
                mQIPacketInfo3.T_ResponseTimeOut = 15;
                mQIPacketInfo3.PacketPhase = "Negotiation Phase";
                mQIPacketInfo3.PacketStrength = "FOD Status (0x22)";

                mQIPacketInfo3.Id = 3;
                string fodreference = "20";

                // The two "0" arguments and the "20" reference are passed as strings;
                // UpdateFODStatusPayload turns them into the payload list.
                mQIPacketInfo3.SelectedPacketsPayLoadList = UpdateFODStatusPayload("0", "0", fodreference);
                qiPackets1.Add(mQIPacketInfo3);
                controllerInfoModel.NegotiationPhase.Add(mQIPacketInfo3);


                //readcaps
                QiPacketInfoModel mQIPacketInfo4 = new QiPacketInfoModel();

                mQIPacketInfo4.PreambleCount = 11;
                mQIPacketInfo4.msgType = MsgType.GENREQ;
                mQIPacketInfo4.repetmsgindex = 0;
                mQIPacketInfo4.T_Start = 15;
                mQIPacketInfo4.T_Silent = 9.5;
                mQIPacketInfo4.T_ResponseTimeOut = 15;
                mQIPacketInfo4.PacketPhase = "Negotiation Phase";
                mQIPacketInfo4.PacketStrength = "General Request (0x07)";

                mQIPacketInfo4.Id = 4;

                mQIPacketInfo4.SelectedPacketsPayLoadList = UpdateGenralRequestPayload("30");
                qiPackets1.Add(mQIPacketInfo4);
                controllerInfoModel.NegotiationPhase.Add(mQIPacketInfo4);




                QiPacketInfoModel mQIPacketInfo4_1 = new QiPacketInfoModel();


                mQIPacketInfo4_1.PreambleCount = 11;
                mQIPacketInfo4_1.msgType = MsgType.GENREQ;
                mQIPacketInfo4_1.repetmsgindex = 0;
                mQIPacketInfo4_1.T_Start = 15;
                mQIPacketInfo4_1.T_Silent = 9.5;
                mQIPacketInfo4_1.T_ResponseTimeOut = 15;
                mQIPacketInfo4_1.PacketPhase = "Negotiation Phase";
                mQIPacketInfo4_1.PacketStrength = "General Request (0x07)";

                mQIPacketInfo4_1.Id = 5;

                mQIPacketInfo4_1.SelectedPacketsPayLoadList = UpdateGenralRequestPayload("31");
                qiPackets1.Add(mQIPacketInfo4_1);
                controllerInfoModel.NegotiationPhase.Add(mQIPacketInfo4_1);


                //  readcaps specific request
                //00000001 GP Mask

                QiPacketInfoModel mQIPacketInfo5 = new QiPacketInfoModel();

                mQIPacketInfo5.PreambleCount = 11;
                mQIPacketInfo5.msgType = MsgType.SPECIFICREQ;
                mQIPacketInfo5.repetmsgindex = 0;
                mQIPacketInfo5.T_Start = 15;
                mQIPacketInfo5.T_Silent = 9.5;
                mQIPacketInfo5.T_ResponseTimeOut = 15;
                mQIPacketInfo5.PacketPhase = "Negotiation Phase";
                mQIPacketInfo5.PacketStrength = "Specific Request (0x20)";

                mQIPacketInfo5.Id = 6;

                // The GP and MP mask values come from per-coil lookups, while the CP mask below is
                // the fixed string "49".
                mQIPacketInfo5.SelectedPacketsPayLoadList = UpdateSpecificRequestPayload(SpecificRequestField.GP_MASK, Get_SRQ_GPValue(coil));
                qiPackets1.Add(mQIPacketInfo5);
                controllerInfoModel.NegotiationPhase.Add(mQIPacketInfo5);


                ///////////////////////MP_MASK 
                QiPacketInfoModel mQIPacketInfo5_1 = new QiPacketInfoModel();

                mQIPacketInfo5_1.PreambleCount = 11;
                mQIPacketInfo5_1.msgType = MsgType.SPECIFICREQ;
                mQIPacketInfo5_1.repetmsgindex = 0;
                mQIPacketInfo5_1.T_Start = 15;
                mQIPacketInfo5_1.T_Silent = 9.5;
                mQIPacketInfo5_1.T_ResponseTimeOut = 15;
                mQIPacketInfo5_1.PacketPhase = "Negotiation Phase";
                mQIPacketInfo5_1.PacketStrength = "Specific Request (0x20)";

                mQIPacketInfo5_1.Id = 7;

                mQIPacketInfo5_1.SelectedPacketsPayLoadList = UpdateSpecificRequestPayload(SpecificRequestField.MP_MASK, Get_SRQ_MPValue(coil));
                qiPackets1.Add(mQIPacketInfo5_1);
                controllerInfoModel.NegotiationPhase.Add(mQIPacketInfo5_1);


                /////////////////////////CP_MASK 
                QiPacketInfoModel mQIPacketInfo5_2 = new QiPacketInfoModel();

                mQIPacketInfo5_2.PreambleCount = 11;
                mQIPacketInfo5_2.msgType = MsgType.SPECIFICREQ;
                mQIPacketInfo5_2.repetmsgindex = 0;
                mQIPacketInfo5_2.T_Start = 15;
                mQIPacketInfo5_2.T_Silent = 9.5;
                mQIPacketInfo5_2.T_ResponseTimeOut = 15;
                mQIPacketInfo5_2.PacketPhase = "Negotiation Phase";
                mQIPacketInfo5_2.PacketStrength = "Specific Request (0x20)";
                // Packet_Id starts at 8 and is incremented once for the next packet, giving 9. The
                // hard-coded Id 10 on the control error packet depends on this block holding
                // exactly seven packets, so adding or removing one here means changing that Id
                // too.
                int Packet_Id = 8;

                mQIPacketInfo5_2.Id = Packet_Id;
                mQIPacketInfo5_2.SelectedPacketsPayLoadList = UpdateSpecificRequestPayload(SpecificRequestField.CP_MASK, "49");

                qiPackets1.Add(mQIPacketInfo5_2);
                controllerInfoModel.NegotiationPhase.Add(mQIPacketInfo5_2);

                //////Device Selection 
                //PEN applications (Pn=”PEN”, not to be negotiated in Configuration Packets) may issue Specific Requests using 
                //Pwr_Cntl_Capability Mask.

                //Pwr_Cntl_Capability Command can be used by FOD and PTUs to convey and request whether PD and PRU supports PEN capability 
                //and/or device system active. This Specific Request consists of one byte containing 3 mask bits. 
                //If a particular bit is set, then the feature is supported by PEN and/or PRU.
                //Bit 2 = Device Selection field.
                QiPacketInfoModel mQIPacketInfo5_3 = new QiPacketInfoModel();

                mQIPacketInfo5_3.PreambleCount = 11;
                mQIPacketInfo5_3.msgType = MsgType.SPECIFICREQ;
                mQIPacketInfo5_3.repetmsgindex = 0;
                mQIPacketInfo5_3.T_Start = 15;
                mQIPacketInfo5_3.T_Silent = 9.5;
                mQIPacketInfo5_3.T_ResponseTimeOut = 15;
                mQIPacketInfo5_3.PacketPhase = "Negotiation Phase";
                mQIPacketInfo5_3.PacketStrength = "Specific Request (0x20)";

                Packet_Id++;
                mQIPacketInfo5_3.Id = Packet_Id;
                string deviceSelection = "3";
                // Two of the seven coils send device selection "1"; the other five send "3".
                if (coil == CoilType.APPLE || coil == CoilType.HUAWEIPX0191T14)
                    deviceSelection = "1";

                mQIPacketInfo5_3.SelectedPacketsPayLoadList = UpdateSpecificRequestPayload(SpecificRequestField.PWR_CNTL_CAPABILIY, deviceSelection);

                qiPackets1.Add(mQIPacketInfo5_3);
                controllerInfoModel.NegotiationPhase.Add(mQIPacketInfo5_3);



            }

            QiPacketInfoModel mQIPacketInfo6 = new QiPacketInfoModel();


            mQIPacketInfo6.PreambleCount = 11;
            mQIPacketInfo6.repetmsgindex = 0;
            // The power-transfer packet carries its own timing set (interval 250, received 5000,
            // control 24, charge 1000) instead of the start and response timeouts.
            mQIPacketInfo6.T_Interval = 250;
            mQIPacketInfo6.T_Silent = 9.5;
            mQIPacketInfo6.T_Recevied = 5000;
            mQIPacketInfo6.T_Control = 24;
            mQIPacketInfo6.T_Charge = 1000;
            mQIPacketInfo6.PacketPhase = "Power Tx Phase";
            mQIPacketInfo6.PacketStrength = "Control Error (0x03)";
            // Id 10 follows the negotiation Ids 3–9; without that block, 3 follows the config Ids
            // 0–2, so Ids stay gap-free either way.
            if (callEPT)
                mQIPacketInfo6.Id = 10;
            else
                mQIPacketInfo6.Id = 3;

            mQIPacketInfo6.SelectedPacketsPayLoadList = UpdatePayloadData(MsgType.CTL_ERROR, "");


            qiPackets1.Add(mQIPacketInfo6);
            controllerInfoModel.PowerTxPhase.Add(mQIPacketInfo6);
            return controllerInfoModel;
        }
        /// <summary>
        /// Builds the ID/config sequence in the QiPacket model: a first packet, an identification
        /// packet and a configuration packet, all tagged Identification_And_Configuration_Phase.
        /// Only the last two set packetInd, as 0 and 1.
        /// </summary>
        public List<QiPacket> GetDefaultIDandCFGpackets(CoilType coiltype)
        {
            List<QiPacket> qiPacketsList = new List<QiPacket>();

            // digital ping
            QiPacket packetDP = new QiPacket(40, 0, 1, 1);

            packetDP.Phase_Type = Phase_Type.Identification_And_Configuration_Phase;
            qiPacketsList.Add(packetDP);

            // identification packets
            QiPacket packetI = new QiPacket(15, 0, 113, 1);
            packetI.Phase_Type = Phase_Type.Identification_And_Configuration_Phase;
            packetI.packetInd = 0;
            packetI.payload = new List<byte>() { 0x13, 0x01, 0x0E, 0x30, 0x31, 0x32, 0x35 };

            // Every branch writes 0x13, which equals the initial first byte, so the identification
            // payload comes out the same for every coil type.
            if (coiltype == CoilType.PMA_1 | coiltype == CoilType.PMA_2 | coiltype == CoilType.PMA_3 | coiltype == CoilType.PMA_4 | coiltype == CoilType.PMA_5 | coiltype == CoilType.ConformanceMCU | coiltype == CoilType.W_PTU | coiltype == CoilType.PT_02)
            {
                packetI.payload[0] = 0x13;
            }
            else if (coiltype == CoilType.PT_03A | coiltype == CoilType.PT_03B)
            {
                packetI.payload[0] = 0x13;
            }
            else if (coiltype == CoilType.APPLE | coiltype == CoilType.HUAWEIPX0191T14 | coiltype == CoilType.iPhone_13_ProMax | coiltype == CoilType.Z_819_00083 | coiltype == CoilType.iPhone_14_ProMax | coiltype == CoilType.Z_819_00083_RPP | coiltype == CoilType.PT_05)
            {
                packetI.payload[0] = 0x13;
            }


            qiPacketsList.Add(packetI);


            // configuration packets    
            QiPacket packetCFG = new QiPacket(15, 0, 81, 1);
            packetCFG.Phase_Type = Phase_Type.Identification_And_Configuration_Phase;
            packetCFG.packetInd = 1;


            // The PMA group, ConformanceMCU, W_PTU and PT_02 get a configuration payload ending in
            // four zero bytes. All other coils end with 0x84, 0x80 instead.
            if (coiltype == CoilType.PMA_1 | coiltype == CoilType.PMA_2 | coiltype == CoilType.PMA_3 | coiltype == CoilType.PMA_4 | coiltype == CoilType.PMA_5 | coiltype == CoilType.ConformanceMCU | coiltype == CoilType.W_PTU | coiltype == CoilType.PT_02)
            {

                packetCFG.payload = new List<byte>() { 0x0A, 0x00, 0x00, 0x00, 0x00 };

            }
            else
                packetCFG.payload = new List<byte>() { 0x0A, 0x00, 0x00, 0x84, 0x80 };




            qiPacketsList.Add(packetCFG);

            return qiPacketsList;
        }

        /// <summary>
        /// Reads QIHelper.SelectedcoilTypeinFW rather than a parameter, so that global must be set
        /// before calling. Returns a decimal string; for example, PT_06 gives "40", and any
        /// unlisted coil gives "20".
        /// </summary>
        public string updateCoilQFactor()
        {
            string Qfactor = "20";



            if (QIHelper.SelectedcoilTypeinFW == CoilType.iPhone_14_ProMax)
                Qfactor = "141";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.APPLE)
                Qfactor = "156";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.iPhone_13_ProMax)
                Qfactor = "165";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.HUAWEIPX0191T14)
                Qfactor = "149";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.Z_819_00083)
                Qfactor = "126";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.Z_819_00083_RPP)
                Qfactor = "132";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.PT_06)
                Qfactor = "40";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.PT_05)
                Qfactor = "106";
            return Qfactor;
        }

        /// <summary>
        /// Same lookup pattern as updateCoilQFactor, also keyed on QIHelper.SelectedcoilTypeinFW.
        /// The local Qfactor holds the resonance value string here. For example, PT_05 gives "110",
        /// and unlisted coils give "108".
        /// </summary>
        public string updateCoilResonenseFreq()
        {
            string Qfactor = "108";
            if (QIHelper.SelectedcoilTypeinFW == CoilType.iPhone_14_ProMax)
                Qfactor = "105";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.APPLE)
                Qfactor = "111";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.iPhone_13_ProMax)
                Qfactor = "104";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.HUAWEIPX0191T14)
                Qfactor = "128";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.Z_819_00083)
                Qfactor = "93";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.Z_819_00083_RPP)
                Qfactor = "127";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.PT_06)
                Qfactor = "115";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.PT_05)
                Qfactor = "110";
            return Qfactor;
        }

        /// <summary>
        /// Returns six Control_Phase packets in fixed order, the same for every call. The first has
        /// payload {0x00, 0x14}. Two are built with 0x7 as the third constructor argument, and
        /// three with 0x20.
        /// </summary>
        public List<QiPacket> GetNegopacketsforReadcaps(CoilType coiltype)
        {



            List<QiPacket> qiPacketsList = new List<QiPacket>();
            //fod

            QiPacket packetGCD = new QiPacket(15, 0, 34, 1);

            packetGCD.Phase_Type = Phase_Type.Control_Phase;
            packetGCD.payload = new List<byte>() { 0x00, 0x14 };
            qiPacketsList.Add(packetGCD);




            //readcaps
            QiPacket packetRC = new QiPacket(15, 0, 0x7, 1);

            packetRC.Phase_Type = Phase_Type.Control_Phase;

            packetRC.packetInd = 0;
            packetRC.payload = new List<byte>() {0x30 };
            qiPacketsList.Add(packetRC);



            // packetInd counts separately for each request type: 0 and 1 for the two 0x7 packets,
            // then 0, 1 and 2 for the three 0x20 packets. The first packet keeps the constructor's
            // default.
            QiPacket packetRCl = new QiPacket(15, 0, 0x7, 1);

            packetRCl.Phase_Type = Phase_Type.Control_Phase;

            packetRCl.packetInd = 1;
            // 49 is written in decimal; it equals 0x31, the value right after the 0x30 of the
            // previous packet.
            packetRCl.payload = new List<byte>() {49 };
            qiPacketsList.Add(packetRCl);


            QiPacket packetSLC1 = new QiPacket(15, 0, 0x20, 1);

            packetSLC1.Phase_Type = Phase_Type.Control_Phase;
            packetSLC1.packetInd = 0;
            packetSLC1.payload = new List<byte>() { 0x1, 0x0A };
           
            qiPacketsList.Add(packetSLC1);

            QiPacket packetSLC2 = new QiPacket(15, 0, 0x20, 1);

            packetSLC2.Phase_Type = Phase_Type.Control_Phase;
            packetSLC2.packetInd = 1;
            packetSLC2.payload = new List<byte>() { 0x4, 0x0A };
                  qiPacketsList.Add(packetSLC2);
            QiPacket packetSLC3 = new QiPacket(15, 0, 0x20, 1);

            packetSLC3.Phase_Type = Phase_Type.Control_Phase;
            packetSLC3.packetInd = 2;
            packetSLC3.payload = new List<byte>() { 0x00,0x02 };
            qiPacketsList.Add(packetSLC3);

            return qiPacketsList;
        }


        /// <summary>
        /// Polls the stream server's message list every 20 ms until both a PT_CAPABILITIES_V1P3 and
        /// a PT_IDENT_V1P3 message are present, then returns true; otherwise it returns false when
        /// the timer fires. The wait is (iEstTimeSecs − iInitTimeoutSecs) seconds: for example, 10
        /// and 4 give a 6000 ms timer.
        /// </summary>
        public bool waitforexpectedMsginReadcap(int iInitTimeoutSecs, int iEstTimeSecs, out QIMsg msg_PI, out QIMsg msg_PT, out QISpecVersion qISpecVersion)
        {
            bool callEpt = false;
            msg_PI = null;
            msg_PT = null;
            // qISpecVersion stays Qi_1p1 unless the identification message's extended ID decodes
            // to 3.
            qISpecVersion = QISpecVersion.Qi_1p1;
            QI_TesterCommCfg m_TesterCommCfg = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            try
            {
                // The stop flag is checked once before waiting, not inside the loop, so a stop
                // raised during the wait does not cut the loop short.
                if (CommonHelper.ForceStoptestCase == true)
                    return callEpt;
                int mLoopCnt = 1;
                int mWaitSecs = 0;
                int SecInMSec = 1000;
                List<QIMsg> msg = null;
                int cnt = 0;


                // System.Timers.Timer throws ArgumentException for an interval of zero or less. If
                // iEstTimeSecs is not greater than iInitTimeoutSecs, control goes to the catch and
                // the method returns false.
                System.Timers.Timer timer = new System.Timers.Timer((iEstTimeSecs - iInitTimeoutSecs) * SecInMSec);
                timer.AutoReset = false;
                // AutoReset false makes Elapsed fire once, on a thread-pool thread. Setting cnt
                // ends the while loop at its next check, within about 20 ms.
                timer.Elapsed += (s, args) => { cnt = 1; };

                timer.Start();
                while (cnt == 0)
                {
                    System.Threading.Thread.Sleep(20);
                    msg = m_TesterCommCfg.m_StrmSrv.QiMsgList;
                    // Find returns the first match, so the earliest message of each type in the
                    // list wins. The list property is read on every pass, so messages that arrive
                    // during the wait are seen.
                    msg_PT = msg.Find(x => x.msgType == MsgType.PT_CAPABILITIES_V1P3);
                    msg_PI = msg.Find(x => x.msgType == MsgType.PT_IDENT_V1P3);         // Detecting PT-IDENT message

                    if (msg_PT != null && msg_PI != null)
                    {
                        // Only an extended ID value of 3 selects Qi_1p3; any other value keeps
                        // Qi_1p1 while still returning true.
                        var extDset = msg_PI.iMsgElements.GetMsgElement(MsgDecodedEnum.QIPacketIdentMsg_QiExtendedID).DecodedVal;
                        if (extDset == 3)
                            qISpecVersion = QISpecVersion.Qi_1p3;
                        callEpt = true;
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                // On any exception the result is false, but the out messages keep whatever the
                // last poll assigned, so they may be non-null.
                callEpt = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileLog, "HelperMethod -> waitforexpectedMsginReadcap()" + ex);
            }

            // callEpt is true only once both replies arrived; the out parameters carry what
            // arrived.
            return callEpt;
        }
        /// <summary>
        /// Variant that needs four replies: an Rx GCOILRX carrying a decoded gcoilrx element, an Rx
        /// KESTREADCAPSRESP, a PT_IDENT and a PT_CAPABILITIES, using the non-V1P3 types.
        /// qISpecVersion is always Qi_MPP_1p4.
        /// </summary>
        public bool waitforexpectedMsginReadcap_MPP(int iInitTimeoutSecs, int iEstTimeSecs, out QIMsg PTidentification, out QIMsg Capabilities, out QIMsg gCoilRx, out QIMsg kEst, out QISpecVersion qISpecVersion)
        {
            bool callEpt = false;
            gCoilRx = null;
            kEst = null;
            PTidentification = null;
            Capabilities = null;

            qISpecVersion = QISpecVersion.Qi_MPP_1p4;
            QI_TesterCommCfg m_TesterCommCfg = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            try
            {
                if (CommonHelper.ForceStoptestCase == true)
                    return callEpt;
                int mLoopCnt = 1;
                int mWaitSecs = 0;
                int SecInMSec = 1000;
                List<QIMsg> msg = null;
                int cnt = 0;




                // Unlike the 1.3 variant, the interval uses iEstTimeSecs alone, so 8 gives 8000 ms
                // whatever iInitTimeoutSecs is. A value of zero or less makes the constructor
                // throw, and the method returns false.
                System.Timers.Timer timer = new System.Timers.Timer((iEstTimeSecs) * SecInMSec);
                timer.AutoReset = false;
                timer.Elapsed += (s, args) => { cnt = 1; };

                timer.Start();
                while (cnt == 0)
                {
                    System.Threading.Thread.Sleep(20);
                    msg = m_TesterCommCfg.m_StrmSrv.QiMsgList;
                    // An Rx GCOILRX message without the decoded gcoilrx element is passed over,
                    // and a later one that has it can still match.
                    gCoilRx = msg.Find(x => x.msgType == MsgType.GCOILRX && x.msgCategory == MsgCategory.Rx && x.iMsgElements.GetMsgElement(MsgDecodedEnum.QIPacketgCoilrx_gcoilrx) != null);
                    kEst = msg.Find(x => x.msgType == MsgType.KESTREADCAPSRESP && x.msgCategory == MsgCategory.Rx);
                    PTidentification = msg.Find(x => x.msgType == MsgType.PT_IDENT);
                    Capabilities = msg.Find(x => x.msgType == MsgType.PT_CAPABILITIES);

                    if (gCoilRx != null && kEst != null && PTidentification != null && Capabilities != null)
                    {
                        callEpt = true;
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                callEpt = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FileLog, "HelperMethod -> waitforexpectedMsginReadcap()" + ex);
            }


            // As in the 1.3 variant, this returns true only once all replies arrived. The out
            // values carry the result.
            return callEpt;
        }
        /// <summary>
        /// Builds a fixed default capability record. MinorVersion is 3 when QIHelper.QIAppmode is
        /// TESTER_QI_1_4 or TESTER_QI_MPP, and 2 otherwise.
        /// </summary>
        public GetCapabilitiesModel GetDefaultgetCapsValue()
        {
            GetCapabilitiesModel capabilitiesModel = new GetCapabilitiesModel();
            capabilitiesModel.bsutName = "Sample";
            capabilitiesModel.MajorVersion = 1;
            if (LordeLix.QIHelper.QIAppmode == QIAppMode.TESTER_QI_1_4 || LordeLix.QIHelper.QIAppmode == QIAppMode.TESTER_QI_MPP)
                capabilitiesModel.MinorVersion = 3;
            else
                capabilitiesModel.MinorVersion = 2;
            capabilitiesModel.ManufacturerCode = "0x0000";
            capabilitiesModel.GuaranteedPower = 5;
            // PotentialPower reads a different setting, FWAppObj.FWHost.AppMode, and is 15 only
            // for TESTER_QI_1_4. In MPP mode the record can therefore report minor version 3 with
            // potential power 5.
            capabilitiesModel.PotentialPower = FWAppObj.FWHost.AppMode == AppModule.TESTER_QI_1_4 ? 15 : 5;
            capabilitiesModel.Wpid = false;
            capabilitiesModel.AI = false;
            capabilitiesModel.OB = false;
            capabilitiesModel.DupSupport = false;
            capabilitiesModel.NRS = false;
            // The remaining capability flags and counts are false or 0. Negotiable power matches
            // the guaranteed 5.
            capabilitiesModel.BufferSize = 0;
            capabilitiesModel.negotiablePower = 5;
            capabilitiesModel.concurrentDataStreams = 0;
            capabilitiesModel.g_coil_Rx = 0;
            capabilitiesModel.estimatedK = 0;


            return capabilitiesModel;

        }

    }
}
