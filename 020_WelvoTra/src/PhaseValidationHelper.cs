/*
 * Checks a captured packet trace against the packet sequences expected for each protocol phase at
 * the 128 kHz and 360 kHz operating frequencies, and records PASS or FAIL on a QITestResult, with
 * lines naming any missing packets. ValidatePhase splits the capture into a 128 kHz list and a 360
 * kHz list. It rebuilds eight expected-packet lists with updatePhasePkts and lets updateExpPktLst
 * swap in the list from MPP_Helper.expPhaseValParam for the target phase. It then checks every
 * phase from ping up to that target. Each phase check searches from a start index passed by ref,
 * so one phase's furthest match becomes the next phase's starting point. A ref flag is ANDed
 * across the checks, so any failed phase fails the run. The public Add* builders produce variants
 * of the expected lists in the same form as the private builders.
 */
using ElteNor;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

using TelroTra;
using DorvoNor;
using QiDataResultsModel;

namespace WelvoTra
{
    #region Common Helper
    /// <summary>
    /// Instance fields carry the expected lists from updatePhasePkts to the Val* checks, so the
    /// lists in use always belong to the latest ValidatePhase call.
    /// </summary>
    public class PhaseValidationHelper
    {
        /// <summary>
        /// Expected lists for the four 128 kHz phases, one per phase. They stay null until
        /// updatePhasePkts runs, and both updateExpPktLst and the Val128* checks dereference them.
        /// </summary>
        CompletePhaseInfo _128CompLstOfPingPhseExpPkts = null;
        CompletePhaseInfo _128CompLstOfIdAndCnfPhseExpPkts = null;
        CompletePhaseInfo _128CompLstOfNegPhseExpPkts = null;
        CompletePhaseInfo _128CompLstOfPTPhseExpPkts = null;

        /// <summary>
        /// The 360 kHz counterparts. The same updatePhasePkts call fills them, and the Val360*
        /// checks read them.
        /// </summary>
        CompletePhaseInfo _360CompLstOfPingPhseExpPkts = null;
        CompletePhaseInfo _360CompLstOfIdAndCnfPhseExpPkts = null;
        CompletePhaseInfo _360CompLstOfNegPhseExpPkts = null;
        CompletePhaseInfo _360CompLstOfPTPhseExpPkts = null;

        public PhaseValidationHelper()
        {
        }
        /// <summary>
        /// Returns a newly constructed ExpectedPhaseInfo with whatever defaults its constructor
        /// sets.
        /// </summary>
        public ExpectedPhaseInfo GetMPPAMSExpectedSeq()
        {
            ExpectedPhaseInfo expPhasePktLst = new ExpectedPhaseInfo();
            return expPhasePktLst;
        }
        /// <summary>
        /// Rebuilds all eight CompletePhaseInfo fields from the private builders. It must run
        /// before updateExpPktLst and before any Val* check, since both use these fields. The ping
        /// and ID/config builders are called once per frequency, so the 128 kHz and 360 kHz phases
        /// hold separate entry objects. packetFnd flags set while checking one frequency therefore
        /// never show on the other's entries.
        /// </summary>
        public void updatePhasePkts()
        {
            List<PacketDataModel> _128PingPktList = GetExpPktLstForPingPhase();
            List<PacketDataModel> _128IdAndCnfPhsePktList = GetExpPktLstForIdConfigPhase();
            List<PacketDataModel> _360PingPktList = GetExpPktLstForPingPhase();
            List<PacketDataModel> _360IdAndCnfPhsePktList = GetExpPktLstForIdConfigPhase();
            List<PacketDataModel> _128NegotiationPhsePktList = GetExpPktLstForNegPhase_128kHz();
            List<PacketDataModel> _128PowerTransferPhsePktList = GetExpPktLstForPTPhase_128kHz();            
            List<PacketDataModel> _360NegotiationPhsePktList = GetExpPktLstForNegPhase_360kHz();
            List<PacketDataModel> _360PowerTransferPhsePktList = GetExpPktLstForPTPhase_360kHz();

            // UpdateTestRes prints the FreqMode and PhaseType of these objects in its failure
            // header.
            _128CompLstOfPingPhseExpPkts = new CompletePhaseInfo(Phase_Type.Ping_Phase, _128PingPktList, OperatingFrequency._128kHz);
            _128CompLstOfIdAndCnfPhseExpPkts = new CompletePhaseInfo(Phase_Type.Identification_And_Configuration_Phase, _128IdAndCnfPhsePktList, OperatingFrequency._128kHz);
            _128CompLstOfNegPhseExpPkts = new CompletePhaseInfo(Phase_Type.Negotiation_phase, _128NegotiationPhsePktList, OperatingFrequency._128kHz);
            _128CompLstOfPTPhseExpPkts = new CompletePhaseInfo(Phase_Type.Power_transfer_Phase, _128PowerTransferPhsePktList, OperatingFrequency._128kHz);

            _360CompLstOfPingPhseExpPkts = new CompletePhaseInfo(Phase_Type.Ping_Phase, _360PingPktList, OperatingFrequency._360kHz);
            _360CompLstOfIdAndCnfPhseExpPkts = new CompletePhaseInfo(Phase_Type.Identification_And_Configuration_Phase, _360IdAndCnfPhsePktList, OperatingFrequency._360kHz);
            _360CompLstOfNegPhseExpPkts = new CompletePhaseInfo(Phase_Type.Negotiation_phase, _360NegotiationPhsePktList, OperatingFrequency._360kHz);
            _360CompLstOfPTPhseExpPkts = new CompletePhaseInfo(Phase_Type.Power_transfer_Phase, _360PowerTransferPhsePktList, OperatingFrequency._360kHz);
           
        }
        #region Updating expected packets for Ping phase
        /// <summary>
        /// The ping phase expects a single Signal request with no element constraints, so any
        /// Signal request in the search window satisfies it.
        /// </summary>
        List<PacketDataModel> GetExpPktLstForPingPhase()
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();

            //Signal packet
            string desc = EnumHelper.GetEnumDescription(MsgType.Signal) ?? ""; ;
            expPktLst.Add(new PacketDataModel(MsgType.Signal, MsgCategory.Request, desc));

            return expPktLst;
        }
        #endregion

        #region Updating expected packets for ID And Config phase
        /// <summary>
        /// ID/config expects three requests and one response. Each Request entry is searched from
        /// the phase start index, so the three requests may appear in any order. The
        /// IdentificationAck response is searched from where the Identification request was found.
        /// </summary>
        List<PacketDataModel> GetExpPktLstForIdConfigPhase()
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();

            //Request Configuration packet            
            string desc = EnumHelper.GetEnumDescription(MsgType.RequestConfiguration) ?? "";
            expPktLst.Add(new PacketDataModel(MsgType.RequestConfiguration, MsgCategory.Request, desc));

            //Send Configuration packet
            desc = EnumHelper.GetEnumDescription(MsgType.SendConfiguration) ?? "";
            expPktLst.Add(new PacketDataModel(MsgType.SendConfiguration, MsgCategory.Request, desc));

            //Identification packet            
            desc = EnumHelper.GetEnumDescription(MsgType.Identification) ?? "";
            expPktLst.Add(new PacketDataModel(MsgType.Identification, MsgCategory.Request, desc));

            //Ack packet for Identification  packet
            desc = EnumHelper.GetEnumDescription(MsgType.IdentificationAck) + ":" + EnumHelper.GetEnumDescription(MsgType.Identification);
            // A Response entry sits directly after the request it answers. The matchers read the
            // entry before a Response to recognise repeats of that request.
            expPktLst.Add(new PacketDataModel(MsgType.IdentificationAck, MsgCategory.Response, desc));

            return expPktLst;
        }
        #endregion

        #region Updating expected packets for negotiation phase
        /// <summary>
        /// 128 kHz negotiation expects an End_Power_Transfer request carrying FrequencySelects, its
        /// ACK, a second End_Power_Transfer carrying EndPowerTransfer, and its ACK. Only the
        /// element lists tell the two End_Power_Transfer requests apart, because matching compares
        /// MPP_ASKEndPowertransfer and its value.
        /// </summary>
        List<PacketDataModel> GetExpPktLstForNegPhase_128kHz()
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();
            //Frequency select request packet for 128kHz
            string desc = EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/freqsel";
            expPktLst.Add(new PacketDataModel(MsgType.End_Power_Transfer, MsgCategory.Request, "", new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ASKEndPowertransfer, (int)ASKEndPowertransfer.FrequencySelects) }));

            //Send Ach packet for End Config  packet
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/freqsel";
            // This ACK has no element list. The first ACK response found after the
            // frequency-select request, before any other request, matches it.
            expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));

            //End of negotiation phase
            desc = EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/en";
            // Without this element, the entry would match the same frequency-select request found
            // above, because every Request search starts at the same index.
            expPktLst.Add(new PacketDataModel(MsgType.End_Power_Transfer, MsgCategory.Request, "", new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ASKEndPowertransfer, (int)ASKEndPowertransfer.EndPowerTransfer) }));

            //Ack packet for end of negotiation request to move to power transfer phase
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/en";
            expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));

            return expPktLst;
        }
        #endregion        
        #region Updating expected packets for power transfer phase
        /// <summary>
        /// 128 kHz power transfer expects one ReceivedPower request whose RP_RPV element equals 12.
        /// A ReceivedPower request with any other RP_RPV value does not count.
        /// </summary>
        List<PacketDataModel> GetExpPktLstForPTPhase_128kHz()
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();

            //Received Power packet
            //Adding this to get receive power data it's also used as criteria for FP
            string desc = EnumHelper.GetEnumDescription(MsgType.ReceivedPower) + "/rep";
            expPktLst.Add(new PacketDataModel(MsgType.ReceivedPower, MsgCategory.Request, desc, new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.RP_RPV, 12) }));

            return expPktLst;
        }

        #endregion
        #region Updating expected packets for negotiation phase
        /// <summary>
        /// 360 kHz negotiation builds ten entries either way. It adds the XID indication and its
        /// ACK, then a Get_Request for PhoneManufacturer with its ACKforGET_XID response. Next
        /// comes a four-entry middle block chosen by the certification checks, then the
        /// EndPowerTransfer request and its ACK.
        /// </summary>
        List<PacketDataModel> GetExpPktLstForNegPhase_360kHz()
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();            

            //XID packet
            string desc = EnumHelper.GetEnumDescription(MsgType.CellPhoneManuIndication) ?? ""; ;
            expPktLst.Add(new PacketDataModel(MsgType.CellPhoneManuIndication, MsgCategory.Request, desc));

            //Ack packet for XID packet
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.CellPhoneManuIndication);
            expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));

            //Get XID packet
            desc = EnumHelper.GetEnumDescription(MsgType.Get_Request) + "/PTx XID";
            expPktLst.Add(new PacketDataModel(MsgType.Get_Request, MsgCategory.Request, desc, new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ReqPTXData, (int)ReqPTXData.PhoneManufacturer) }));

            //Ack packet for request xid packet
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.Get_Request) + "/PTx Extented Identification";
            // The response is expected with type ACKforGET_XID rather than a plain ACK, and
            // matching compares message types.
            expPktLst.Add(new PacketDataModel(MsgType.ACKforGET_XID, MsgCategory.Response, desc));

            // The PLAP 2 block is used when any of the three VerifyMPPCertification calls returns
            // true. Each call passes QIHelper's current profile, mode and coil type together with
            // profile TPTB1 and one mode/coil pair: Mode1 with GTX, Mode2 with GTX, or Mode2 with
            // HTX.
            if (StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.TPTB1, QIAppMode.Mode1, QIHelper.SelectedcoilTypeinFW, CoilType.GTX)
                || StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.TPTB1, QIAppMode.Mode2, QIHelper.SelectedcoilTypeinFW, CoilType.GTX)
                || StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.TPTB1, QIAppMode.Mode2, QIHelper.SelectedcoilTypeinFW, CoilType.HTX))
            {
                //Get PLA packet
                desc = EnumHelper.GetEnumDescription(MsgType.Get_Request) + "/PTx PLAP 2";
                // This block requests PowerLossesAtMinAndMaxLoad2 and expects ACKforGET_PLA2. It
                // then expects an Extended_Identification request acknowledged by a plain ACK.
                expPktLst.Add(new PacketDataModel(MsgType.Get_Request, MsgCategory.Request, desc, new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ReqPTXData, (int)ReqPTXData.PowerLossesAtMinAndMaxLoad2) }));

                //Ack packet for request PLA packet
                desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.Get_Request) + "/PTx PLAP 2";
                expPktLst.Add(new PacketDataModel(MsgType.ACKforGET_PLA2, MsgCategory.Response, desc));

                //Send Extended identification
                desc = EnumHelper.GetEnumDescription(MsgType.Extended_Identification) ?? "";
                expPktLst.Add(new PacketDataModel(MsgType.Extended_Identification, MsgCategory.Request, desc));

                //Send Ack packet for Extended Identification
                desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.Extended_Identification);
                expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));
            }
            else
            {
                //Get PLA packet
                desc = EnumHelper.GetEnumDescription(MsgType.Get_Request) + "/PTx PLAP";
                // Otherwise the block expects the PowerLossesAtMinAndMaxLoad request and its
                // ACKforGET_PLA response, then an ACKforGET_PLA sent as a Request and a plain ACK
                // for it.
                expPktLst.Add(new PacketDataModel(MsgType.Get_Request, MsgCategory.Request, desc, new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ReqPTXData, (int)ReqPTXData.PowerLossesAtMinAndMaxLoad) }));

                //Ack packet for request PLA packet
                desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.Get_Request) + "/PTx PLAP";
                expPktLst.Add(new PacketDataModel(MsgType.ACKforGET_PLA, MsgCategory.Response, desc));
                //Send Ack packet for request PLA packet
                desc = EnumHelper.GetEnumDescription(MsgType.ACKforGET_PLA) ?? "";
                // This entry has the same message type as the one above but the Request category.
                // Matching compares type and category, so the two entries cannot match the same
                // captured message.
                expPktLst.Add(new PacketDataModel(MsgType.ACKforGET_PLA, MsgCategory.Request, desc));
                //Ack packet for the sent PLA packet
                desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.ACKforGET_PLA);
                expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));
            }

            //End of negotiation phase
            desc = EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/en";
            // EndPowerTransfer closes the phase in both branches and carries its element value,
            // like the 128 kHz version.
            expPktLst.Add(new PacketDataModel(MsgType.End_Power_Transfer, MsgCategory.Request, desc, new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ASKEndPowertransfer, (int)ASKEndPowertransfer.EndPowerTransfer) }));

            //Ack packet for end of negotiation request to move to power transfer phase
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/en";
            expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));

            return expPktLst;
        }
        #endregion        
        #region Updating expected packets for power transfer phase
        /// <summary>
        /// By default, 360 kHz power transfer expects one RPPingButXIDOrPLA request.
        /// Validate360MPPPTPhase reads this list only when expPhaseValParam.valXCEOrPLA is false.
        /// </summary>
        List<PacketDataModel> GetExpPktLstForPTPhase_360kHz()
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();

            //Voltage change indication packet
            string desc = EnumHelper.GetEnumDescription(MsgType.RPPingButXIDOrPLA) ?? "";
            expPktLst.Add(new PacketDataModel(MsgType.RPPingButXIDOrPLA, MsgCategory.Request, desc));

            return expPktLst;
        }

        #endregion
        /// <summary>
        /// Splits the raw capture into 128 kHz and 360 kHz message lists through
        /// MPP_Helper.GetListOf128And360Pkts and passes both to the list overload. If the split
        /// throws, the exception is logged, the other overload does not run, and false is returned.
        /// </summary>
        public bool ValidatePhase(QIvalidationhelper QiPktData,QiDataResultsModel.QITestResult testRes)
        { 
            bool retValue = false;
                    
            try
            {
                #region fetch 128 and 360 packets seperately
                List<QIMsg> _128lstOfQiMsg = null;
                List<QIMsg> _360lstOfQiMsg = null;
                (_128lstOfQiMsg, _360lstOfQiMsg) = MPP_Helper.GetListOf128And360Pkts(QiPktData,testRes);
                #endregion

                // The overload below also records PASS or FAIL on testRes.
                retValue = ValidatePhase(testRes,_128lstOfQiMsg, _360lstOfQiMsg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Direct, ex.ToString());                
            }

            return retValue;
        }

        /// <summary>
        /// Validates every phase up to the target one. The target frequency and phase come from
        /// MPP_Helper.expPhaseValParam, which must be set before this call. It returns true and
        /// records PASS only when every checked phase found all its expected packets.
        /// </summary>
        public bool ValidatePhase(QiDataResultsModel.QITestResult testRes, List<QIMsg> _128lstOfQiMsg, List<QIMsg> _360lstOfQiMsg)
        {
            bool retValue = false;

            try
            {
                #region Validate Operating Frequency Sel Phase
                //Ping Phase
                int _128StInd = 0;
                int _360StInd = 0;
                // This flag is shared by all phase checks. It begins true, and updateStatus can
                // only clear it.
                bool pingPhaseSeqValid = true;
                // Order matters here. updatePhasePkts must create the lists before updateExpPktLst
                // replaces one of them; otherwise the replacement dereferences a null field.
                updatePhasePkts();

                OperatingFrequency expOpFreq = MPP_Helper.expPhaseValParam.opFreq;
                Phase_Type expPhase= MPP_Helper.expPhaseValParam.phaseTpye;
                // Only the target phase's list is replaced, and only when expPhaseValParam.pktLst
                // is set. Earlier phases keep the default lists built above.
                updateExpPktLst();
                if (expOpFreq == OperatingFrequency._128kHz)
                {
                    // Checks are cumulative: each target phase also runs every earlier phase in
                    // order. For Negotiation, the ping, ID/config and negotiation lists are
                    // searched one after another along the 128 list.
                    switch (expPhase)
                    {
                        case Phase_Type.Ping_Phase:
                            //ValidateSelPhase
                            Val128PingPhase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            break;
                        case Phase_Type.Identification_And_Configuration_Phase:
                            //ValidatePingPhsAndIdConfig
                            Val128PingPhase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            Val128IdAndCnfPhase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            break;
                        case Phase_Type.Negotiation_phase:
                            //ValidatePingPhsAndIdAndNegPhase
                            Val128PingPhase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            Val128IdAndCnfPhase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            Val128NegPhase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            break;
                        case Phase_Type.Power_transfer_Phase:
                            //ValidatePingPhseIdAndNegAndPTPhase
                            ValidateComp128Phase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            break;
                        default:
                            // An unrecognised phase value fails the run without searching the
                            // capture.
                            pingPhaseSeqValid = false;
                            break;
                    }
                }
                else  if (expOpFreq == OperatingFrequency._360kHz)
                {
                    switch (expPhase)
                    {
                        case Phase_Type.Ping_Phase:
                            //ValidatePingPhsAndNegPhases_128AndPingPhases_360
                            ValidateComp128Phase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            Val360PingPhase(_360lstOfQiMsg, testRes, ref _360StInd, ref pingPhaseSeqValid);
                            break;
                        case Phase_Type.Identification_And_Configuration_Phase:
                            //ValidatePingPhsAndNegPhases_128AndIdAndConfigPhases_360
                            ValidateComp128Phase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            Val360PingPhase(_360lstOfQiMsg, testRes, ref _360StInd, ref pingPhaseSeqValid);
                            Val360IdAndCnfPhase(_360lstOfQiMsg, testRes, ref _360StInd, ref pingPhaseSeqValid);
                            break;
                        case Phase_Type.Negotiation_phase:
                            //ValidatePingPhsAndNegPhases_128AndNegPhases_360
                            ValidateComp128Phase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            Val360PingPhase(_360lstOfQiMsg, testRes, ref _360StInd, ref pingPhaseSeqValid);
                            Val360IdAndCnfPhase(_360lstOfQiMsg, testRes, ref _360StInd, ref pingPhaseSeqValid);
                            Val360NegPhase(_360lstOfQiMsg, testRes, ref _360StInd, ref pingPhaseSeqValid);
                            break;
                        case Phase_Type.Power_transfer_Phase:
                            //ValidatePingPhsAndNegPhases_128AndPTPhases_360
                            ValidateComp128Phase(_128lstOfQiMsg, testRes, ref _128StInd, ref pingPhaseSeqValid);
                            // This is the full 360 kHz sequence. Its last phase goes through
                            // Validate360MPPPTPhase instead of the generic matcher.
                            ValidateComp360Phase(_360lstOfQiMsg, testRes, ref _360StInd, ref pingPhaseSeqValid);
                            break;
                        default:
                            pingPhaseSeqValid = false;
                            break;
                    }
                }
                

                // No description is added on failure here, because each failing phase has already
                // written its own missing-packet lines.
                if (!pingPhaseSeqValid)
                {
                    testRes.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    retValue = true;
                    testRes.UpdateTestResult(TestResult.PASS);
                    testRes.UpdateTestDesc("Captured valid phase sequence", -1);
                }


                #endregion
            }
            catch (Exception ex)
            {
                // Any exception during the checks fails the test and is logged, and retValue stays
                // false.
                testRes.UpdateTestResult(TestResult.FAIL);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Direct, ex.ToString());
            }

            return retValue;
        }
        /// <summary>
        /// Folds one phase result into the running flag; once false, it stays false. For example,
        /// true, true, false, true ends as false. Later phases still run after a failure and report
        /// their own missing packets.
        /// </summary>
        public void updateStatus(ref bool seqValid, bool pktFnd)
        {
            if (seqValid)
                seqValid = pktFnd;
            }
        #region "Temp debug"
        /// <summary>
        /// Runs the four 128 kHz phases in protocol order on one list with one shared start index.
        /// Each phase begins at the previous phase's furthest match.
        /// </summary>
        private void ValidateComp128Phase(List<QIMsg> lstOfQiMsg, QiDataResultsModel.QITestResult testRes, ref int stInd, ref bool seqValid)
        {
            Val128PingPhase(lstOfQiMsg, testRes, ref stInd, ref seqValid);
            Val128IdAndCnfPhase(lstOfQiMsg, testRes, ref stInd, ref seqValid);
            Val128NegPhase(lstOfQiMsg, testRes, ref stInd, ref seqValid);
            Val128PTPhase(lstOfQiMsg, testRes, ref stInd, ref seqValid);
        }
        /// <summary>
        /// The 360 kHz equivalent. Only its power transfer step uses Validate360MPPPTPhase.
        /// </summary>
        private void ValidateComp360Phase(List<QIMsg> lstOfQiMsg, QiDataResultsModel.QITestResult testRes, ref int stInd, ref bool seqValid)
        {
            Val360PingPhase(lstOfQiMsg, testRes, ref stInd, ref seqValid);
            Val360IdAndCnfPhase(lstOfQiMsg, testRes, ref stInd, ref seqValid);
            Val360NegPhase(lstOfQiMsg, testRes, ref stInd, ref seqValid);
            Val360PTPhase(lstOfQiMsg, testRes, ref stInd, ref seqValid);
        }

        /// <summary>
        /// Each Val* wrapper checks one phase against its field list and folds the result into
        /// seqValid. The matcher moves stInd, and the updated value flows to the next phase.
        /// </summary>
        private void Val128PingPhase(List<QIMsg> lstOfQiMsg, QiDataResultsModel.QITestResult testRes, ref int stInd, ref bool seqValid)
        {
            //Check Ping phase packets
            bool pingPktFnd = ValidatePhasePktList(lstOfQiMsg, _128CompLstOfPingPhseExpPkts, testRes, ref stInd);
            updateStatus(ref seqValid, pingPktFnd);
        }
        private bool Val128IdAndCnfPhase(List<QIMsg> lstOfQiMsg, QiDataResultsModel.QITestResult testRes, ref int stInd, ref bool seqValid)
        {
            //Check Id and Config phase packets
            bool pktFnd = ValidatePhasePktList(lstOfQiMsg, _128CompLstOfIdAndCnfPhseExpPkts, testRes, ref stInd);
            updateStatus(ref seqValid, pktFnd);
            return pktFnd;
        }
        private bool Val128NegPhase(List<QIMsg> lstOfQiMsg, QiDataResultsModel.QITestResult testRes, ref int stInd, ref bool seqValid)
        {
            //Check Negotiation Phase for 128 kHz
            bool pktFnd = ValidatePhasePktList(lstOfQiMsg, _128CompLstOfNegPhseExpPkts, testRes, ref stInd);
            updateStatus(ref seqValid, pktFnd);
            return pktFnd;
        }
        private bool Val128PTPhase(List<QIMsg> lstOfQiMsg, QiDataResultsModel.QITestResult testRes, ref int stInd, ref bool seqValid)
        {
            //Check Power transfer phase packets
            bool pktFnd = ValidatePhasePktList(lstOfQiMsg, _128CompLstOfPTPhseExpPkts, testRes, ref stInd);
            updateStatus(ref seqValid, pktFnd);
            return pktFnd;
        }

        private void Val360PingPhase(List<QIMsg> lstOfQiMsg, QiDataResultsModel.QITestResult testRes, ref int stInd, ref bool seqValid)
        {
            //Check Ping phase packets
            bool pingPktFnd = ValidatePhasePktList(lstOfQiMsg, _360CompLstOfPingPhseExpPkts, testRes, ref stInd);
            updateStatus(ref seqValid, pingPktFnd);
        }
        private bool Val360IdAndCnfPhase(List<QIMsg> lstOfQiMsg, QiDataResultsModel.QITestResult testRes, ref int stInd, ref bool seqValid)
        {
            //Check Id and Config phase
            bool pktFnd = ValidatePhasePktList(lstOfQiMsg, _360CompLstOfIdAndCnfPhseExpPkts, testRes, ref stInd);
            updateStatus(ref seqValid, pktFnd);
            return pktFnd;
        }
        private bool Val360NegPhase(List<QIMsg> lstOfQiMsg, QiDataResultsModel.QITestResult testRes, ref int stInd, ref bool seqValid)
        {
            //Check Negotiation Phase for 360 kHz
            bool pktFnd = ValidatePhasePktList(lstOfQiMsg, _360CompLstOfNegPhseExpPkts, testRes, ref stInd);
            updateStatus(ref seqValid, pktFnd);
            return pktFnd;
        }
        /// <summary>
        /// 360 kHz power transfer uses Validate360MPPPTPhase, which, depending on valXCEOrPLA, may
        /// search for two message types instead of walking the expected list.
        /// </summary>
        private bool Val360PTPhase(List<QIMsg> lstOfQiMsg, QiDataResultsModel.QITestResult testRes, ref int stInd, ref bool seqValid)
        {
            //Check Power transfer phase of 360 kHz
            bool pktFnd = Validate360MPPPTPhase(lstOfQiMsg, _360CompLstOfPTPhseExpPkts, testRes, ref stInd);
            updateStatus(ref seqValid, pktFnd);
            return pktFnd;
        }
        #endregion
        /// <summary>
        /// Searches the capture for each expected packet of one phase, in list order, starting from
        /// StInd. Each matched packet gets packetFnd set, and StInd moves forward to the furthest
        /// matched index so the next phase starts there. Returns true only when every expected
        /// packet matched. Missing packets are reported through
        /// UpdateTestRes, which marks the test failed.
        /// </summary>
        private bool ValidatePhasePktList(List<QIMsg> QiMsgPktLst, CompletePhaseInfo compPhasePktLst, QiDataResultsModel.QITestResult testRes, ref int StInd)
        {
            // packetFnd flags are set in place on this list's entries, and at the end those flags
            // decide the result.
            List<PacketDataModel> lstOfExpRecdPktLst = compPhasePktLst.LstOfExpPkts;
            bool retValue = false;           
            try
            {
                // With a null capture, nothing is searched and StInd is unchanged. Every entry not
                // already flagged then counts as missing.
                if (QiMsgPktLst != null)
                {
                    int tempStInd = 0;
                    // The search starts at StInd only when StInd is a nonzero position inside the
                    // list. StInd 0, or StInd at or past Count, starts at 0; for example, StInd 12
                    // with 10 captured messages searches from 0.
                    if (StInd !=0 && StInd < QiMsgPktLst.Count)
                       tempStInd = StInd;
                    // CurrStInd records the furthest index matched in this phase and becomes the
                    // new StInd at the end.
                    int CurrStInd = tempStInd;


                    for (int expPktInd = 0; expPktInd < lstOfExpRecdPktLst.Count; expPktInd++)
                    {
                        PacketDataModel expPkt = lstOfExpRecdPktLst[expPktInd];
                        // Each Request entry is searched again from the phase start, not from the
                        // previous match, so requests within one phase may appear in any order. A
                        // Response entry keeps tempStInd where the previous entry's search
                        // stopped.
                        if (expPkt.msgCategory == MsgCategory.Request)
                        {
                            if (StInd != 0 && StInd < QiMsgPktLst.Count)
                               tempStInd = StInd;
                            else
                                tempStInd = 0;
                        }

                        // After a match the loop breaks without advancing. tempStInd therefore
                        // still points at the matched message, and the following Response search
                        // starts there.
                        while (tempStInd < QiMsgPktLst.Count)
                        {
                            QIMsg currQiMsg = QiMsgPktLst[tempStInd];

                            // A captured message matches only on equal type and category. If the
                            // expected entry has elements, they must also be present.
                            if (currQiMsg.msgType == expPkt.msgType &&
                                currQiMsg.msgCategory == expPkt.msgCategory)
                            {
                                if (expPkt.msgElements != null)
                                {
                                    // Every expected element needs a received element with the
                                    // same msgDecoded and ParamValue. The count must be nonzero
                                    // and equal, so an empty non-null element list never matches.
                                    // A null element list matches on type and category alone.
                                    int newExpMatchCnt = 0;

                                    for (int i = 0; i < expPkt.msgElements.Count; i++)
                                    {
                                        QIMsgElement expMsgElement = expPkt.msgElements[i];
                                        QIMsgElement recdExpMsgElement = currQiMsg.iMsgElements.Find(x => 
                                                                                    x.msgDecoded == expMsgElement.msgDecoded
                                                                                    && x.ParamValue == expMsgElement.ParamValue);
                                        if(recdExpMsgElement != null)
                                        {
                                            newExpMatchCnt = newExpMatchCnt + 1;
                                        }
                                    }
                                    if (newExpMatchCnt != 0 && newExpMatchCnt == expPkt.msgElements.Count)
                                    {
                                        retValue = true;
                                        expPkt.packetFnd = true;
                                        // Keeps the furthest match. If one request matched at 11
                                        // and a later request matches at 9, CurrStInd stays 11.
                                        if(CurrStInd < tempStInd)
                                          CurrStInd = tempStInd;
                                        break;
                                    }
                                }
                                else
                                {
                                    retValue = true;
                                    expPkt.packetFnd = true;
                                    if (CurrStInd < tempStInd)
                                        CurrStInd = tempStInd;
                                    break;
                                }
                            }
                            else if (expPkt.msgCategory == MsgCategory.Response && currQiMsg.msgCategory == MsgCategory.Request)
                            {
                                // While looking for a Response, a captured request that repeats
                                // the previous expected request is skipped, but any other request
                                // ends the search and leaves the Response missing. Example:
                                // Identification at 11, Identification again at 12 and
                                // IdentificationAck at 13 give a match. A SendConfiguration at 12
                                // instead stops the search. The lists built in this class always
                                // put a Request before each Response, since the entry is read at
                                // expPktInd - 1.
                                if (!checkRetryReq(lstOfExpRecdPktLst[expPktInd - 1], currQiMsg))
                                {
                                    break;
                                }                                
                            }
                                // Messages that neither match nor stop the search are stepped
                                // over. These are responses of other types, and any response met
                                // while looking for a request.
                                tempStInd++;                    
                        }
                    }
                    // Example: with StInd 5, requests matched at 7, 9 and 11 and the response at
                    // 13, StInd comes back as 13, and the next phase searches from 13.
                    StInd = CurrStInd;
                }

                // Missing entries are split by category for the failure text: Request entries as
                // ASK and Response entries as FSK. With an empty expected list nothing matches and
                // nothing is missing, so the method returns false without adding any description.
                List<PacketDataModel> askPktsNotFnd = lstOfExpRecdPktLst.FindAll(x => x.msgCategory == MsgCategory.Request && x.packetFnd == false);
                List<PacketDataModel> fskPktsNotFnd = lstOfExpRecdPktLst.FindAll(x => x.msgCategory == MsgCategory.Response && x.packetFnd == false);

                // A missing entry overrides retValue, which turns true on any single match.
                if (askPktsNotFnd.Count > 0 || fskPktsNotFnd.Count > 0)
                {
                    retValue = false;
                    UpdateTestRes(compPhasePktLst, testRes, askPktsNotFnd, fskPktsNotFnd);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged, and the method returns whatever retValue held at that
                // point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Direct, ex.ToString());                
            }

            return retValue;
        }
        /// <summary>
        /// Checks the 360 kHz power transfer phase in one of two ways, chosen by
        /// MPP_Helper.expPhaseValParam.valXCEOrPLA. It either looks for the first RPPingButXIDOrPLA
        /// or ReceivedPwr360KHz message past the start index, or it walks the expected list by type
        /// and category only. On success it moves StInd forward.
        /// </summary>
        private bool Validate360MPPPTPhase(List<QIMsg> QiMsgPktLst, CompletePhaseInfo compPhasePktLst, QiDataResultsModel.QITestResult testRes, ref int StInd)
        {
            List<PacketDataModel> lstOfExpRecdPktLst = compPhasePktLst.LstOfExpPkts;
            bool retValue = false;
            try
            {
                int tempStInd = 0;
                // Uses the same start rule as ValidatePhasePktList: StInd 0, or out of range,
                // starts at 0.
                if(StInd != 0 && StInd < QiMsgPktLst.Count)
                    tempStInd = StInd;


                if (MPP_Helper.expPhaseValParam.valXCEOrPLA)
                {
                    // Compares each message's own iMsgInd with tempStInd and requires it to be
                    // strictly greater, so with StInd 0 a message whose iMsgInd is 0 is not
                    // accepted. List.Find returns the first such message in list order.
                    QIMsg newQiMsg = QiMsgPktLst.Find(x => x.iMsgInd > tempStInd && 
                                                         (x.msgType == MsgType.RPPingButXIDOrPLA || x.msgType == MsgType.ReceivedPwr360KHz));

                    if (newQiMsg != null)
                    {
                        // StInd takes the message's iMsgInd field, not its position in the list.
                        StInd = newQiMsg.iMsgInd;
                        retValue = true;
                    }
                    else
                    {
                        // When neither message type is found, the failure is written directly
                        // here, because this path does not go through UpdateTestRes.
                        testRes.UpdateTestResult(TestResult.FAIL);
                        testRes.UpdateTestDesc("[INC]:Couldn't capture expected packets in " + EnumHelper.GetEnumDescription(compPhasePktLst.FreqMode) + " " + EnumHelper.GetEnumDescription(compPhasePktLst.PhaseType), -1);
                        testRes.UpdateTestDesc("XCE/PLA packets are missing", -1);
                        
                    }
                }
                else
                {
                    if (QiMsgPktLst != null)
                    {
                        int CurrStInd = tempStInd;

                        for (int expPktInd = 0; expPktInd < lstOfExpRecdPktLst.Count; expPktInd++)
                        {
                            PacketDataModel expPkt = lstOfExpRecdPktLst[expPktInd];
                            // Here a Request entry restarts from StInd only when StInd is nonzero
                            // and inside the list. Otherwise it keeps the current tempStInd
                            // instead of returning to 0.
                            if (expPkt.msgCategory == MsgCategory.Request)
                            {
                                if (StInd != 0 && StInd < QiMsgPktLst.Count)
                                   tempStInd = StInd;
                                
                            }

                            while (tempStInd < QiMsgPktLst.Count)
                            {
                                QIMsg currQiMsg = QiMsgPktLst[tempStInd];

                                // This path compares no elements; type and category alone decide a
                                // match.
                                if (currQiMsg.msgType == expPkt.msgType && currQiMsg.msgCategory == expPkt.msgCategory)
                                {
                                    retValue = true;
                                    expPkt.packetFnd = true;
                                    if (CurrStInd < tempStInd)
                                        CurrStInd = tempStInd;
                                    break;
                                }
                                else if (expPkt.msgCategory == MsgCategory.Response && currQiMsg.msgCategory == MsgCategory.Request)
                                {
                                    // Uses the same rule as the generic matcher: only repeats of
                                    // the previous expected request may sit between that request
                                    // and its response.
                                    if (!checkRetryReq(lstOfExpRecdPktLst[expPktInd - 1], currQiMsg))
                                    {
                                        break;
                                    }
                                    
                                }
                                tempStInd++;
                            }
                        }
                        StInd = CurrStInd;
                    }

                    // The missing-packet check runs only on this branch; the valXCEOrPLA branch
                    // reports its own failure.
                    List<PacketDataModel> askPktsNotFnd = lstOfExpRecdPktLst.FindAll(x => x.msgCategory == MsgCategory.Request && x.packetFnd == false);
                    List<PacketDataModel> fskPktsNotFnd = lstOfExpRecdPktLst.FindAll(x => x.msgCategory == MsgCategory.Response && x.packetFnd == false);

                    if (askPktsNotFnd.Count > 0 || fskPktsNotFnd.Count > 0)
                    {
                        retValue = false;
                        UpdateTestRes(compPhasePktLst, testRes, askPktsNotFnd, fskPktsNotFnd);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Direct, ex.ToString());                
            }

            return retValue;
        }

        /// <summary>
        /// Marks the test FAIL and adds a header naming the phase's frequency and phase type. It
        /// then adds one line for each category that has missing entries. Descriptions are joined
        /// with a trailing separator: two missing requests described A and B give "ASK packets
        /// missing: A, B, ".
        /// </summary>
        private static void UpdateTestRes(CompletePhaseInfo compPhasePktLst, QiDataResultsModel.QITestResult testRes, List<PacketDataModel> askPktsNotFnd, List<PacketDataModel> fskPktsNotFnd)
        {
          
            string strAskPktNotFnd = "";
            string strFskPktNotFnd = "";

            if (askPktsNotFnd.Count > 0)
            {
                foreach (PacketDataModel pkt in askPktsNotFnd){
                    strAskPktNotFnd = strAskPktNotFnd  + pkt.PktDesc + ", ";
                            }
            }
            if (fskPktsNotFnd.Count > 0)
            { 
                foreach (PacketDataModel pkt in fskPktsNotFnd)
                {
                    strFskPktNotFnd = strFskPktNotFnd + pkt.PktDesc + ", ";
                } 
            }
            testRes.UpdateTestResult(TestResult.FAIL);
            testRes.UpdateTestDesc("[INC]:Couldn't capture expected packets in " + EnumHelper.GetEnumDescription(compPhasePktLst.FreqMode) + " " + EnumHelper.GetEnumDescription(compPhasePktLst.PhaseType), -1);
            // A category line is written only when that category has at least one missing entry.
            if (strAskPktNotFnd != "")
                testRes.UpdateTestDesc("ASK packets missing: " + strAskPktNotFnd, -1);
            if (strFskPktNotFnd != "")
                testRes.UpdateTestDesc("FSK packets missing: " + strFskPktNotFnd, -1);
        }

        /// <summary>
        /// Returns true when currQiMsg has the same type as expPkt and carries every expected
        /// element with equal msgDecoded and ParamValue, or when expPkt has no element list.
        /// Category is not compared, so a response of the same type would also pass. Null arguments
        /// or an exception give false.
        /// </summary>
        public bool checkRetryReq(PacketDataModel expPkt, QIMsg currQiMsg)
        {
            bool bRet = false;
            try
            {
                if (expPkt != null && currQiMsg != null)
                {
                    if (expPkt.msgType == currQiMsg.msgType)
                    {
                        if (expPkt.msgElements != null)
                        {
                            int newExpMatchCnt = 0;

                            for (int i = 0; i < expPkt.msgElements.Count; i++)
                            {
                                QIMsgElement expMsgElement = expPkt.msgElements[i];
                                QIMsgElement recdExpMsgElement = currQiMsg.iMsgElements.Find(x =>
                                                                            x.msgDecoded == expMsgElement.msgDecoded
                                                                            && x.ParamValue == expMsgElement.ParamValue);
                                if (recdExpMsgElement != null)
                                {
                                    newExpMatchCnt = newExpMatchCnt + 1;
                                }
                            }
                            // As in the matcher, an empty non-null element list never counts as a
                            // match.
                            if (newExpMatchCnt != 0 && newExpMatchCnt == expPkt.msgElements.Count)
                            {
                                bRet = true;
                            }
                        }
                        else
                        {
                            bRet = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Direct, ex.ToString());                
            }

            return bRet;
        }
        /// <summary>
        /// Replaces the expected list of the one phase named by expPhaseValParam.phaseTpye at
        /// expPhaseValParam.opFreq with expPhaseValParam.pktLst. The other seven lists stay as
        /// built. Nothing changes when pktLst is null or the frequency or phase is unrecognised. If
        /// updatePhasePkts has not run, the target field is null; the assignment throws, and the
        /// exception is logged and ignored.
        /// </summary>
        public void updateExpPktLst() {
            try
            {
                if (MPP_Helper.expPhaseValParam.pktLst != null)
                {
                    List<PacketDataModel> expPktLst = MPP_Helper.expPhaseValParam.pktLst;
                    if (MPP_Helper.expPhaseValParam.opFreq == OperatingFrequency._128kHz)
                    {
                        switch (MPP_Helper.expPhaseValParam.phaseTpye)
                        {
                            case Phase_Type.Ping_Phase:
                                _128CompLstOfPingPhseExpPkts.LstOfExpPkts = expPktLst;
                                break;
                            case Phase_Type.Identification_And_Configuration_Phase:
                                _128CompLstOfIdAndCnfPhseExpPkts.LstOfExpPkts = expPktLst;
                                break;
                            case Phase_Type.Negotiation_phase:
                                _128CompLstOfNegPhseExpPkts.LstOfExpPkts = expPktLst;
                                break;
                            case Phase_Type.Power_transfer_Phase:
                                _128CompLstOfPTPhseExpPkts.LstOfExpPkts = expPktLst;
                                break;
                            default:
                                break;
                        }
                    }
                    else if (MPP_Helper.expPhaseValParam.opFreq == OperatingFrequency._360kHz)
                    {
                        switch (MPP_Helper.expPhaseValParam.phaseTpye)
                        {
                            case Phase_Type.Ping_Phase:
                                _360CompLstOfPingPhseExpPkts.LstOfExpPkts = expPktLst;
                                break;
                            case Phase_Type.Identification_And_Configuration_Phase:
                                _360CompLstOfIdAndCnfPhseExpPkts.LstOfExpPkts = expPktLst;
                                break;
                            case Phase_Type.Negotiation_phase:
                                _360CompLstOfNegPhseExpPkts.LstOfExpPkts = expPktLst;
                                break;
                            case Phase_Type.Power_transfer_Phase:
                                _360CompLstOfPTPhseExpPkts.LstOfExpPkts = expPktLst;
                                break;
                            default:
                                break;
                        }
                    }
                    
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Direct, ex.ToString());                
            }
        }
        /// <summary>
        /// Builds the ID/config list up to the packet named by msgType. RequestConfiguration is
        /// always added. SendConfiguration is added for SendConfiguration or Identification. The
        /// Identification request with its IdentificationAck is added only for Identification. For
        /// example, SendConfiguration gives two entries, Identification gives four, and any other
        /// value gives just RequestConfiguration.
        /// </summary>
        public List<PacketDataModel> AddExpPktLstForIdConfigPhase(MsgType msgType)
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();


            //Request Configuration packet            
            string desc = EnumHelper.GetEnumDescription(MsgType.RequestConfiguration) ?? "";
            expPktLst.Add(new PacketDataModel(MsgType.RequestConfiguration, MsgCategory.Request, desc));

            if (msgType == MsgType.SendConfiguration || msgType == MsgType.Identification)
            {
                //Send Configuration packet
                desc = EnumHelper.GetEnumDescription(MsgType.SendConfiguration) ?? "";
                expPktLst.Add(new PacketDataModel(MsgType.SendConfiguration, MsgCategory.Request, desc));
            }

            if (msgType == MsgType.Identification)
            {
                //Identification packet            
                desc = EnumHelper.GetEnumDescription(MsgType.Identification) ?? "";
                expPktLst.Add(new PacketDataModel(MsgType.Identification, MsgCategory.Request, desc));

                //Ack packet for Identification  packet
                desc = EnumHelper.GetEnumDescription(MsgType.IdentificationAck) + ":" + EnumHelper.GetEnumDescription(MsgType.Identification);
                expPktLst.Add(new PacketDataModel(MsgType.IdentificationAck, MsgCategory.Response, desc));
            }
            return expPktLst;
        }
        /// <summary>
        /// Builds the 128 kHz negotiation list in the same form as the private builder. With
        /// addSpecificEndReq false, it stops after the frequency-select request and its ACK, giving
        /// two entries instead of four.
        /// </summary>
        public List<PacketDataModel> AddExpPktLstForNegPhase_128kHz(bool addSpecificEndReq = true)
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();
            //Frequency select request packet for 128kHz
            string desc = EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/freqsel";
            expPktLst.Add(new PacketDataModel(MsgType.End_Power_Transfer, MsgCategory.Request, "", new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ASKEndPowertransfer, (int)ASKEndPowertransfer.FrequencySelects) }));

            //Send Ach packet for End Config  packet
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/freqsel";
            expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));
            if (addSpecificEndReq)
            {
            //End of negotiation phase
            desc = EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/en";
            expPktLst.Add(new PacketDataModel(MsgType.End_Power_Transfer, MsgCategory.Request, "", new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ASKEndPowertransfer, (int)ASKEndPowertransfer.EndPowerTransfer) }));

            //Ack packet for end of negotiation request to move to power transfer phase
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/en";
            expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));
            }
            return expPktLst;
        }
        /// <summary>
        /// Returns a one-entry power transfer list for RPPingButXIDOrPLA, ReceivedPwr360KHz or
        /// VoltageChangeIndication, and an empty list for any other type.
        /// </summary>
        public List<PacketDataModel> AddExpPktLstForPTPhase_360kHz(MsgType msgType)
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();

            if (msgType == MsgType.RPPingButXIDOrPLA)
            {
                //Voltage change indication packet
                string desc = EnumHelper.GetEnumDescription(MsgType.RPPingButXIDOrPLA) ?? "";
                expPktLst.Add(new PacketDataModel(MsgType.RPPingButXIDOrPLA, MsgCategory.Request, desc));
            }
            else if (msgType == MsgType.ReceivedPwr360KHz)
            {
                //Received Power packet
                string desc = EnumHelper.GetEnumDescription(MsgType.ReceivedPwr360KHz) ?? "";
                expPktLst.Add(new PacketDataModel(MsgType.ReceivedPwr360KHz, MsgCategory.Request, desc));
            }
            else if (msgType == MsgType.VoltageChangeIndication)
            {
                //Voltage change indication packet
                string desc = EnumHelper.GetEnumDescription(MsgType.VoltageChangeIndication) ?? "";
                expPktLst.Add(new PacketDataModel(MsgType.VoltageChangeIndication, MsgCategory.Request, desc));
            }
            return expPktLst;
        }

        /// <summary>
        /// Builds the 360 kHz negotiation list with only the PowerLossesAtMinAndMaxLoad block,
        /// never the PLAP 2 block that GetExpPktLstForNegPhase_360kHz can choose. It has eight
        /// entries, or ten when addSpecificEndReq adds the EndPowerTransfer request and its ACK.
        /// </summary>
        public List<PacketDataModel> AddExpPktLstForNegPhase_360kHz(bool addSpecificEndReq = true)
        {
            List<PacketDataModel> expPktLst = new List<PacketDataModel>();

            //XID packet
            string desc = EnumHelper.GetEnumDescription(MsgType.CellPhoneManuIndication) ?? "";
            expPktLst.Add(new PacketDataModel(MsgType.CellPhoneManuIndication, MsgCategory.Request, desc));

            //Ack packet for XID packet
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.CellPhoneManuIndication);
            expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));

            //Get XID packet
            desc = EnumHelper.GetEnumDescription(MsgType.Get_Request) + "/PTx XID";
            expPktLst.Add(new PacketDataModel(MsgType.Get_Request, MsgCategory.Request, desc, new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ReqPTXData, (int)ReqPTXData.PhoneManufacturer) }));

            //Ack packet for request xid packet
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.Get_Request) + "/PTx Extented Identification";
            expPktLst.Add(new PacketDataModel(MsgType.ACKforGET_XID, MsgCategory.Response, desc));

            //Get PLA packet
            desc = EnumHelper.GetEnumDescription(MsgType.Get_Request) + "/PTx PLAP";
            expPktLst.Add(new PacketDataModel(MsgType.Get_Request, MsgCategory.Request, desc, new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ReqPTXData, (int)ReqPTXData.PowerLossesAtMinAndMaxLoad) }));

            //Ack packet for request PLA packet
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.Get_Request) + "/PTx PLAP";
            expPktLst.Add(new PacketDataModel(MsgType.ACKforGET_PLA, MsgCategory.Response, desc));
            //Send Ack packet for request PLA packet
            desc = EnumHelper.GetEnumDescription(MsgType.ACKforGET_PLA) ?? "";
            expPktLst.Add(new PacketDataModel(MsgType.ACKforGET_PLA, MsgCategory.Request, desc));
            //Ack packet for the sent PLA packet
            desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.ACKforGET_PLA);
            expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));

            if (addSpecificEndReq)
            {
                //End of negotiation phase
                desc = EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/en";
                expPktLst.Add(new PacketDataModel(MsgType.End_Power_Transfer, MsgCategory.Request, desc, new List<QIMsgElement>() { new QIMsgElement(MsgDecodedEnum.MPP_ASKEndPowertransfer, (int)ASKEndPowertransfer.EndPowerTransfer) }));

                //Ack packet for end of negotiation request to move to power transfer phase
                desc = EnumHelper.GetEnumDescription(MsgType.ACK) + ":" + EnumHelper.GetEnumDescription(MsgType.End_Power_Transfer) + "/en";
                expPktLst.Add(new PacketDataModel(MsgType.ACK, MsgCategory.Response, desc));
            }
            return expPktLst;
        }
    }
        #endregion
}
