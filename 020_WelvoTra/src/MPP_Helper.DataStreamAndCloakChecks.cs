using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime;

namespace WelvoTra
{
    //All MPP help few methods will be added here.

    public partial class MPP_Helper
    {
        /// <summary>
        /// Get all Mpp power engineering services message from the packet given based on provided index
        /// </summary>
        /// <param name="QiPktData">Packets object passed</param>.
        /// <param name="start_index">Start index of packet to collect the PRU packets</param>.
        /// <param name="stop_index">Stop Index of packet to collect the PRU packets</param>.
        /// <param name="stream_number">if there is additional filter for stream id and to apply to PRU packet pass the value otherwise pass -1</param>.
        /// <param name="tc_eds_1">if PRU has only stream 1 to search</param>.
        /// <returns>SADT Message objects list</returns>.
        public List<QIMsg> get_sadt(QIvalidationhelper QiPktData, int start_index, int stop_index, double stream_number = -1, bool tc_eds_1 = false, bool check_initiator = false, bool istester = false)
        {
            //get all the SADT packets
            List<QIMsg> sadt = null;
            // A value of -1 means "any stream"; every other value also filters on the decoded
            // protocol stream number.
            if (stream_number != -1)
            {
                // Messages without a decoded stream-number element give null from the ?. chain,
                // and null never equals a double, so they are dropped rather than throwing.
                sadt = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && WelvoTra.MPP_Development.Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType)
                && GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MSG_DE_31_13_PROTOCOL_STREAM_NUM)?.DecodedVal == stream_number);
            }
            else
            {
                // The window is half-open on the start side: start_index itself is excluded and
                // stop_index is included.
                sadt = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && WelvoTra.MPP_Development.Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType));
            }
            // For MPD - Data Stream ID is not available in streams
            // Condition added to not filter PrU with Data Stream Id.
            if (tc_eds_1)
            {
                // This replaces the result of the filter above. Within the index window, any
                // 0xFF4800 message matches, and SADT messages on the given stream (any stream
                // for -1) match.
                sadt = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > start_index && x.iMsgInd <= stop_index) && (((int)x.msgType == 0xFF4800) ||
                (WelvoTra.MPP_Development.Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) && (stream_number == -1 || GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MSG_DE_31_13_PROTOCOL_STREAM_NUM)?.DecodedVal == stream_number))));
            }
            // Applied after all the filters above, so it narrows whichever list was chosen. The
            // initial TESTER_INITIATED_RESP value is always overwritten by one of the two
            // branches.
            if (check_initiator)
            {
                MsgCategory respond_PRx = MsgCategory.TESTER_INITIATED_RESP;
                if (istester)
                {
                    respond_PRx = MsgCategory.TESTER_INITIATED_INIT;

                }
                else
                {
                    respond_PRx = MsgCategory.PRX_INITIATED_INIT;
                }
                sadt = sadt.FindAll(x => x.msgCategory == respond_PRx);
            }
            return sadt;
        }

        /// <summary>
        /// Get all MPP EDS messages for all stream or specific stream id if passed
        /// </summary>
        /// <param name="QiPktData">Packets object passed</param>.
        /// <param name="start_index">Start index of packet to collect the PRU packets</param>.
        /// <param name="stop_index">Stop Index of packet to collect the PRU packets</param>.
        /// <param name="stream_number"> To filter by specific stream number</param>
        /// <returns>SADT Message objects list</returns>.
        public List<QIMsg> get_all_mpp_eds_qimsgs(QIvalidationhelper QiPktData, int start_index, int stop_index, double stream_number = -1)
        {
            // To filter Responses
            List<QIMsg> sadt = null;

            if (stream_number != -1)
            {
                // As in get_sadt, a message of one of these types that lacks a stream-number
                // element gives null from the ?. chain and is dropped.
                sadt = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > start_index && x.iMsgInd <= stop_index && (
                (int)x.msgType == 0xFF2600 ||
                (int)x.msgType == 0xFF2700 ||
                (int)x.msgType == 0xFF3600 ||
                (int)x.msgType == 0xFF3700 ||
                (int)x.msgType == 0xFF4600 ||
                (int)x.msgType == 0xFF4700 ||
                (int)x.msgType == 0xFF5600 ||
                (int)x.msgType == 0xFF5700 ||
                (int)x.msgType == 0xFF6600 ||
                (int)x.msgType == 0xFF6700 ||
                (int)x.msgType == 0xFF7600 ||
                (int)x.msgType == 0xFF7700 ||
                (int)x.msgType == 0xFF4800 ||
                (int)x.msgType == 0xFF3800) &&
                GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MSG_DE_31_13_PROTOCOL_STREAM_NUM)?.DecodedVal == stream_number));
            }
            else
            {
                // Same type set as the branch above but with no stream filter; the window excludes
                // start_index and includes stop_index.
                sadt = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > start_index && x.iMsgInd <= stop_index &&
                ((int)x.msgType == 0xFF2600 ||
                (int)x.msgType == 0xFF2700 ||
                (int)x.msgType == 0xFF3600 ||
                (int)x.msgType == 0xFF3700 ||
                (int)x.msgType == 0xFF4600 ||
                (int)x.msgType == 0xFF4700 ||
                (int)x.msgType == 0xFF5600 ||
                (int)x.msgType == 0xFF5700 ||
                (int)x.msgType == 0xFF6600 ||
                (int)x.msgType == 0xFF6700 ||
                (int)x.msgType == 0xFF7600 ||
                (int)x.msgType == 0xFF7700 ||
                (int)x.msgType == 0xFF4800 ||
                (int)x.msgType == 0xFF3800)));
            }
            return sadt;
        }

        /// <summary>
        /// Update status of MPP Powr engineering services
        /// </summary>
        /// <param name="testobj">test object to update</param>.
        /// <param name="QiPktData">Packets object passed</param>.
        /// <param name="start_index">Start index of packet to collect the PRU packets</param>.
        /// <param name="stop_index">Stop Index of packet to collect the PRU packets</param>.
        public void ValidateEDS(QITestResult testobj, QIvalidationhelper QiPktData, ref int start_index, int stop_index)
        {
            try
            {
                // The second constructor argument is 1; what it means is not shown.
                QITestResult itest4 = new QITestResult("Validate Enabled Data streams with Qi Authentication",
                    1);

                QIMsg _req_ePP_EDS_PKt;
                QIMsgElement _Req_PktID;
                // QI 1.4
                _req_ePP_EDS_PKt = GetExpectedQIMessage(QiPktData.allmgs,
                    MsgType.EPP_EDS_VENDOR,
                    MsgDecodedEnum.MSG_DE_EDS_STREAM_ID, 2,
                    out _Req_PktID, start_index,
                    stop_index, false, MsgCategory.PRX_INITIATED_INIT);

                if (_req_ePP_EDS_PKt != null)
                {
                    // start_index is passed by reference so the caller resumes after the last
                    // packet matched: the request, or the PTx reply when there is one.
                    start_index = _req_ePP_EDS_PKt.iMsgInd;
                    UpdateTestResultswithMapping(itest4,
                        _req_ePP_EDS_PKt, ("PRx initiated EDS packet with Qi Auth stream enabled at " +
                        StaticHelpers.FormatTime(_req_ePP_EDS_PKt.dStartTime, Units.SECONDS)));

                    // The reply must carry EDS stream id 2, the same stream the request enabled.
                    QIMsg _res_PTx_apt_coex_mit = GetQImessageResponse(QiPktData.qIMsgs, _req_ePP_EDS_PKt, MsgDecodedEnum.MSG_DE_XCE_PAYLOAD,
                    MsgDecodedEnum.MSG_DE_EDS_STREAM_ID, 2, MsgType.Any);


                    if (_res_PTx_apt_coex_mit != null)
                    {
                        start_index = _res_PTx_apt_coex_mit.iMsgInd;

                        itest4.UpdateTestResult(TestResult.PASS);
                        UpdateTestResultswithMapping(itest4,
                           _res_PTx_apt_coex_mit, ("PTx Responded with EDS packet at " +
                            StaticHelpers.FormatTime(_res_PTx_apt_coex_mit.dStartTime, Units.SECONDS)));
                        itest4.UpdateTestDesc("Both PRx and PTx supports Qi Auth", -1);
                    }
                    else
                    {
                        itest4.UpdateTestResult(TestResult.INCOMPLETE);
                        itest4.UpdateTestDesc("[INC] PTx does not support Qi Auth. \n PTx failed to responsed with PRx EDS packet with Qi Auth stream enabled", -1);
                    }
                    // Storing the mapping
                    testobj.AddTest(itest4, true);
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.INCOMPLETE);
                    itest4.UpdateTestDesc("[INC]:PRx does not support Qi Authentication. Couldn't capture PRx EDS packet with Qi Authentication stream enabled", -1);
                    testobj.AddTest(itest4, true);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged. The caller gets no signal, and start_index keeps any
                // value set before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST, MethodBase.GetCurrentMethod().Name + e.ToString());
            }
        }


        /// <summary>
        /// Verify that the PTx replies with ATN to the requested packets and, if needed, that DSR/POLL follows
        /// </summary>
        /// <param name="QiPktData">Packets object passed</param>
        /// <param name="itest">Test object to update</param>
        /// <param name="stInd">Start index</param>
        /// <param name="spInd">Stop index</param>
        /// <param name="ReqQIPkts"> packets to filter the validation for Ex. for PTP - only ATN</param>
        /// <param name="onlyATN">only ATN sent after PTP is required</param>
        /// <returns>Index of the last validated packet, -1 if none</returns>
        public int ValiadateATNWithDSRPOLL(QIvalidationhelper QiPktData, QITestResult itest,
            int stInd, int spInd, List<MsgType> ReqQIPkts, bool onlyATN = false, MsgCategory msgCategory = MsgCategory.PRX_INITIATED_INIT, bool tatninterval = false, List<Measurement> m_MeasurementObj = null)
        {
            int lastIndex = -1;
            try
            {
                // This window includes stInd and excludes spInd, which is the opposite of the
                // get_sadt window.
                List<QIMsg> qiMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= stInd && x.iMsgInd < spInd && ReqQIPkts.Contains(x.msgType) && x.msgCategory == msgCategory);
                bool retStatus = false;
                QIMsg sendATNPkt = null;
                if (qiMsgs.Count > 0)
                {
                    // Only the first request that draws an ATN reply is validated. The break below
                    // ends the loop after that request whether or not the DSR/POLL check succeeds.
                    foreach (var packet in qiMsgs)
                    {
                        //PTx replies with ATN packet to enter power transfer
                        var ATNresponse = GetQImessageResponse(QiPktData.qIMsgs, packet, MsgDecodedEnum.MSG_DE_XCE_PAYLOAD, MsgDecodedEnum.MSG_DE_XCE_PAYLOAD, -1, MsgType.Any);
                        if ((ATNresponse != null) && (ATNresponse.msgType == MsgType.ASP_ATN))
                        {
                            sendATNPkt = ATNresponse;
                            if (!onlyATN)
                            {
                                ValidateDSR_POLL(QiPktData, itest, spInd, tatninterval, ref lastIndex, ref retStatus, ATNresponse, m_MeasurementObj);
                            }
                            else
                            {
                                retStatus = true;
                                lastIndex = ATNresponse.iMsgInd;
                                itest.UpdateTestResult(TestResult.PASS);
                                //Update the mapping window
                                UpdateTestResultswithMapping(itest,
                                    ATNresponse, ("ATN packet found at " + ATNresponse.dStartTime.FormatValue(Measurement_Unit.Milliseconds)));
                            }

                            break;
                        }
                    }
                    // When an ATN was seen but no DSR/POLL followed, the result stays INC and only
                    // the ATN is mapped. The DSR/POLL check has already written its own
                    // description.
                    if (!retStatus)
                    {
                        itest.UpdateTestResult(TestResult.INCOMPLETE);
                        if (sendATNPkt == null)
                        {
                            itest.UpdateTestDesc("PTx failed to send ATN packet", -1);
                        }
                        else
                        {
                            //Update the maaping window
                            UpdateTestResultswithMapping(itest,
                                 sendATNPkt, ("ATN packet found at " + sendATNPkt.dStartTime.FormatValue(Measurement_Unit.Milliseconds)));
                        }
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                    // Names only the first requested type; an empty ReqQIPkts prints an empty
                    // name.
                    itest.UpdateTestDesc(string.Format("PRx failed to send {0} packet", ReqQIPkts.FirstOrDefault()), -1);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST, MethodBase.GetCurrentMethod().Name + e.ToString());
            }
            // Stays -1 whenever no DSR/POLL or ATN was accepted, including when an exception was
            // logged.
            return lastIndex;
        }

        /// <summary>
        /// Verify that the PRx sends DSR/POLL after the ATN and optionally measure tatn
        /// </summary>
        /// <param name="QiPktData">Packets object passed</param>
        /// <param name="itest">Test object to update</param>
        /// <param name="spInd">Stop index</param>
        /// <param name="tatninterval">Measure and validate tatn</param>
        /// <param name="retVal">Index of the DSR/POLL packet</param>
        /// <param name="retStatus">True if DSR/POLL was found</param>
        /// <param name="ResponsePkt">ATN packet</param>
        private void ValidateDSR_POLL(QIvalidationhelper QiPktData, QITestResult itest,
            int spInd, bool tatninterval, ref int retVal, ref bool retStatus, QIMsg ResponsePkt, List<Measurement> m_MeasurementObj = null)
        {
            try
            {
                QIMsg _recDSR_POLL;
                QIMsgElement _rethostnegoind;
                // The search starts at the ATN's own index, so only replies at or after the ATN
                // are considered, up to spInd.
                _recDSR_POLL = GetExpectedQIMessage(QiPktData.allmgs, MsgType.PRX_RESP_TO_PING_REQ, MsgDecodedEnum.MSG_DE_PRX_RESP_TO_PING,
                    out _rethostnegoind, ResponsePkt.iMsgInd, spInd, false, MsgCategory.TESTER_INITIATED_RESP);

                if (_recDSR_POLL != null)
                {
                    // The reply must carry response code 51 to count as DSR/POLL. Any other reply
                    // of this type is reported as INC, and retVal and retStatus are left
                    // unchanged.
                    if (_rethostnegoind?.ParamValue == 51)
                    {
                        retVal = _recDSR_POLL.iMsgInd;
                        retStatus = true;
                        itest.UpdateTestResult(TestResult.PASS);

                        //Update the mapping window
                        UpdateTestResultswithMapping(itest,
                            ResponsePkt.GlobalPktIndex, ResponsePkt.dStartTime, _recDSR_POLL.dStopTime, "ATN packet: " +
                            ResponsePkt.dStartTime.FormatValue(Measurement_Unit.Milliseconds) +
                            "\nDSR/POLL packet: " +
                            _recDSR_POLL.dStartTime.FormatValue(Measurement_Unit.Milliseconds));

                        if (tatninterval)
                        {
                            // Gap from the end of the ATN to the start of the DSR/POLL, converted
                            // from seconds to milliseconds. For example, an ATN ending at 1.200 s
                            // and a DSR/POLL starting at 1.650 s give 450 ms, which is within the
                            // 500 ms limit and passes.
                            var timeInterval = (_recDSR_POLL.dStartTime - ResponsePkt.dStopTime) * 1e3;
                            // This overwrites the PASS set just above, so a late DSR/POLL turns
                            // the test to FAIL even though it was found.
                            if (timeInterval <= 500)
                                itest.UpdateTestResult(TestResult.PASS);
                            else
                                itest.UpdateTestResult(TestResult.FAIL);
                            //Update the mapping window
                            UpdateTestResultswithMapping(itest, ResponsePkt.GlobalPktIndex,
                                _recDSR_POLL.dStartTime, ResponsePkt.dStopTime, $"Measured tatn: {timeInterval.ToString()}ms");

                            m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Pt_tatn, ResponsePkt.dStopTime, timeInterval, Measurement_Unit.Milliseconds, Measurement_Unit_Prefix.MILLI));
                        }
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.INCOMPLETE);
                        itest.UpdateTestDesc("PRx failed to respond with DSR/POLL", -1);
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                    itest.UpdateTestDesc("PRx failed to send DSR/POLL", -1);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST, MethodBase.GetCurrentMethod().Name + e.ToString());
            }
        }
        /// <summary>
        /// In cloak Phase, after receiving the ATN,the PTx initiates the Cloak
        /// </summary>
        /// <param name="QiPktData"> QiPktData: object which stores all the packet data from the log </param>
        /// <param name="itest1">To Update the result to the test kit UI</param>
        /// <param name="StInd"> Start index of the packet to be checked</param>
        /// <param name="spInd"> Stop index of the packet to be checked</param>
        /// <returns>Returns "True" if the ATN, DSR/POLL, "FSK-Cloak:CoexMitigation" and "ASK Cloak" packets are all found, with the index of the last packet found</returns>
        public (bool, int) VerifyPTxInitiatesCloakPhase(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)

        {
            bool complete = false;
            //THE PRx recieves the the ATN
            QIMsg ATNrx = GetExpectedQIMessage(QiPktData.allmgs, MsgType.ASP_ATN, StInd, SpInd, false, MsgCategory.TESTER_INITIATED_INIT);

            if (ATNrx != null)
            {
                StInd = ATNrx.iMsgInd;
                UpdateTestResultswithMapping(itest1, ATNrx, ("Recieved ATN at " + StaticHelpers.FormatTime(ATNrx.dStartTime, Units.SECONDS)));
                QIMsgElement DSRPOLLelement;
                QIMsg DSR_POLLPkt = GetExpectedQIMessage(QiPktData.allmgs, MsgType.PRX_RESP_TO_PING_REQ, MsgDecodedEnum.MSG_DE_PRX_RESP_TO_PING, 51, out DSRPOLLelement,
                    StInd, SpInd, false, MsgCategory.TESTER_INITIATED_RESP);
                if (DSR_POLLPkt != null)
                {
                    StInd = DSR_POLLPkt.iMsgInd;
                    UpdateTestResultswithMapping(itest1, DSR_POLLPkt, ("Recieved DSR/POLL at " + StaticHelpers.FormatTime(DSR_POLLPkt.dStartTime, Units.SECONDS)));
                    var FSKCLOAKPkt = GetExpectedQIMessage(QiPktData.allmgs, MsgType.RPP_Cloak, MsgDecodedEnum.MSG_DE_CLOAKING_FREQ, 4,
                        out DSRPOLLelement, StInd, SpInd, false, MsgCategory.TESTER_INITIATED_INIT);
                    if (FSKCLOAKPkt != null)
                    {

                        StInd = FSKCLOAKPkt.iMsgInd;
                        UpdateTestResultswithMapping(itest1, FSKCLOAKPkt, "Recieved FSK CLOAK:Coex Mitigation at " + StaticHelpers.FormatTime(FSKCLOAKPkt.dStartTime, Units.SECONDS));
                        var ASK_CloakPkt = GetExpectedQIMessage(QiPktData.allmgs, MsgType.RPP_Cloak, StInd, SpInd, false, MsgCategory.PRX_INITIATED_INIT);
                        if (ASK_CloakPkt != null)
                        {
                            complete = true;
                            StInd = ASK_CloakPkt.iMsgInd;
                            // The mapping spans from the ATN start to the ASK Cloak start,
                            // covering the whole sequence.
                            UpdateTestResultswithMapping(itest1, ASK_CloakPkt.GlobalPktIndex, ATNrx.dStartTime, ASK_CloakPkt.dStartTime, "Recieved ASK CLOAK at " + StaticHelpers.FormatTime(ASK_CloakPkt.dStartTime, Units.SECONDS));
                            itest1.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.INCOMPLETE);
                            itest1.UpdateTestDesc("[INC]:PRx failed to reply ASK Cloakto FSK Cloak:Coex Mitigation", -1);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                        itest1.UpdateTestDesc("[INC]:PTx failed to send FSK CLOAK:Coex Mitigation", -1);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc("[INC]:PRx failed to send DSR/POLL packet", -1);
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc("[INC]:PTx failed to send ATN response to XCE or PLA packet", -1);
            }
            // On failure, StInd still holds the index of the last packet that was found, so a
            // caller can tell whether any progress was made.
            return (complete, StInd);
        }

        public (bool, int) Verify3CycleCloakPassRec(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool result = false;
            // The window excludes both StInd and SpInd.
            var ASK_CloakPkts = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && (x.msgType == MsgType.RPP_Cloak) && (x.msgCategory == MsgCategory.PRX_INITIATED_INIT));
            // At least three ASK Cloak packets are required because the loop below indexes items 0
            // to 2 directly.
            if (ASK_CloakPkts != null && ASK_CloakPkts.Count > 2)
            {
                // This loop having 3 times, because we need to check 3 cycles of ASK Cloak and ACK
                for (int i = 0; i < 3; i++)
                {
                    var askc = ASK_CloakPkts[i];
                    StInd = askc.iMsgInd;
                    UpdateTestResultswithMapping(itest1, askc, $"Received ASK Cloak {i + 1} at {StaticHelpers.FormatTime(askc.dStartTime, Units.SECONDS)}");
                    // The ACK is looked up for each ASK Cloak on its own. If two cloaks share one
                    // ACK, both can pass.
                    var ack = GetQImessageResponse(QiPktData.allmgs, askc, null, null, MsgType.ASK_Cloak_Ack, false);
                    if (ack == null)
                    {
                        result = false;
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                        UpdateTestResultswithMapping(itest1, askc, $"[INC]:PTx failed to ACK ASK Cloak at {StaticHelpers.FormatTime(askc.dStartTime, Units.SECONDS)}");
                        break;
                    }
                    else
                    {
                        result = true;
                        StInd = ack.iMsgInd;
                        itest1.UpdateTestResult(TestResult.PASS);
                        UpdateTestResultswithMapping(itest1, ack, $"Recieved ACK response at {StaticHelpers.FormatTime(ack.dStartTime, Units.SECONDS)}");
                    }
                }
                // Maps the span from the first to the third ASK Cloak only when every cycle was
                // acknowledged, because any missing ACK has already set INC.
                if (itest1.TestResult == TestResult.PASS)
                {
                    // The empty text adds only the time span, with no extra description.
                    UpdateTestResultswithMapping(itest1, ASK_CloakPkts[0].GlobalPktIndex, ASK_CloakPkts[0].dStartTime, ASK_CloakPkts[2].dStartTime, "");
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc("[INC]:PRx failed to send 3 cycles of tcloak-cloak ping to pass", -1);
            }

            return (result, StInd);
        }

        /// <summary>
        /// To Verify the SIG packet after receiving Ping
        /// </summary>
        /// <param name="QiPktData">object which stores all the packet data from the log</param>
        /// <param name="_128PingDet">The 128khz digital ping packet</param>
        /// <param name="itest4">The Test Result passed to UI</param>
        /// <param name="StInd">The start index of the packet</param>
        /// <returns>returns "True" if the SIG packet is recieved for the corresponding PTx + defines the test results for the same. "False" on failure to record the ping packet of recieve SIG after Ping</returns>
        public bool VerifySIGPktRec(QIvalidationhelper QiPktData, AssersionMsg _128PingDet,
            QITestResult itest4, int StInd, List<Measurement> m_MeasurementObj = null)
        {
            bool result = false;
            try
            {
                if (_128PingDet != null)
                {
                    // The StInd argument is ignored; the search always starts at the ping.
                    StInd = _128PingDet.iMsgInd;

                    // To get next(immediate) packet after observered ping
                    QIMsg sigPkt = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.msgCategory == MsgCategory.PRX_INITIATED_INIT);

                    if (sigPkt != null)
                    {
                        if (sigPkt.msgType == MsgType.ID_SIG) //To check whether SIG packet sent by PRx
                        {
                            result = true;
                            itest4.UpdateTestResult(TestResult.PASS);
                            UpdateTestResultswithMapping(itest4,
                                sigPkt, ("PRx sends SIG packet at " + StaticHelpers.FormatTime(sigPkt.dStartTime, Units.SECONDS)));

                            m_MeasurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj
                                (MeasurementType_TPT.Valid_88kHz_digital_ping_241, sigPkt.dStartTime, 0, Measurement_Unit.NA, Measurement_Unit_Prefix.NA));
                        }
                        else
                        {
                            itest4.UpdateTestResult(TestResult.FAIL);
                            UpdateTestResultswithMapping(itest4, sigPkt, "");
                            itest4.UpdateTestDesc("[FAIL]:PRx failed to send SIG packet. " + string.Format("\nRecevied {0} packet at {1}s", sigPkt.msgType, sigPkt.dStartTime), -1);
                        }


                    }
                    else
                    {
                        itest4.UpdateTestResult(TestResult.FAIL);
                        itest4.UpdateTestDesc("[FAIL]:PRx failed to send SIG packet", -1);
                    }
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.INCOMPLETE);
                    itest4.UpdateTestDesc("[INC]:Couldn't capture 128kHz digital ping", -1);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST, MethodBase.GetCurrentMethod().Name + e.ToString());
            }
            return result;
        }

        /// <summary>
        /// Verify PRx to PT phase
        /// </summary>
        /// <param name="QiPktData">Packets received collected in a list</param>
        /// <param name="itest1">Test object</param>
        /// <param name="StInd">Start Index</param>
        /// <param name="SpInd">Stop Index</param>
        /// <param name="UpdateFailStatus">Report FAIL instead of INC when the phase is not found</param>
        /// <returns>Found flag and index of the power transfer packet</returns>
        public (bool, int) VerifyPRxPTPhase(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd, bool UpdateFailStatus = false, bool UpdatePassDesc = true)
        {
            bool result = false;
            QIMsg PTphasepkt = null;
            try
            {
                //To check whether PRx is in PT phase
                PTphasepkt = QiPktData.qIMsgs.Find(x => Constants_MPP_TPT.PTphasePkts.Contains(x.msgType) && x.iMsgInd > StInd && x.iMsgInd < SpInd);

                if (PTphasepkt != null)
                {
                    result = true;
                    StInd = PTphasepkt.iMsgInd;
                    itest1.UpdateTestResult(TestResult.PASS);
                    if (UpdatePassDesc)
                    {
                        UpdateTestResultswithMapping(itest1, PTphasepkt, "PRx entered power transfer phase at " + StaticHelpers.FormatTime(PTphasepkt.dStartTime, Units.SECONDS));
                    }
                }
                else
                {
                    if (UpdateFailStatus)
                        itest1.UpdateTestResult(TestResult.FAIL);
                    else
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    // PTphasepkt is null here, so this call relies on the mapping helper
                    // tolerating a null packet; otherwise the exception is caught and logged.
                    UpdateTestResultswithMapping(itest1, PTphasepkt, (itest1.TestResult == TestResult.FAIL ? "[FAIL]" : "[INC]") + " PRx failed to entered power transfer phase");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST, MethodBase.GetCurrentMethod().Name + e.ToString());
            }

            return (result, StInd);
        }

        /// <summary>
        /// Method to validate 1 cycle of FSK and ASK cloak.
        /// </summary>
        /// <param name="QiPktData">Packets object passed</param>
        /// <param name="FSKCloakTestResult">Test object for the FSK Cloak</param>
        /// <param name="AskCloakTestResult">Test object for the ASK Cloak</param>
        /// <param name="StInd">Start index</param>
        /// <param name="SpInd">Stop index</param>
        /// <returns>True if the cycle is complete</returns>
        public bool ValidateFSK_ASK_Cloak(QIvalidationhelper QiPktData, QITestResult FSKCloakTestResult, QITestResult AskCloakTestResult, ref int StInd, int SpInd)
        {
            bool retStatus = false;
            try
            {
                // This is to Look for FSK Cloak msg from PTx side at 4 Hz
                QIMsgElement QIMsgElement;
                // Only an FSK Cloak whose decoded cloaking frequency equals 4 qualifies.
                QIMsg FSKCloak = GetExpectedQIMessage(QiPktData.allmgs, MsgType.RPP_Cloak, MsgDecodedEnum.MSG_DE_CLOAKING_FREQ, 4, out QIMsgElement, StInd, SpInd,
                    false, MsgCategory.TESTER_INITIATED_INIT);

                if (FSKCloak != null)
                {
                    StInd = FSKCloak.iMsgInd;

                    FSKCloakTestResult.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(FSKCloakTestResult, FSKCloak, ("PTx sent FSK Cloak at " + StaticHelpers.FormatTime(FSKCloak.dStartTime, Units.SECONDS)));

                    // StInd now points at the FSK Cloak, so the response search begins there and
                    // is advanced further when the ACK is found.
                    retStatus = ValidateFSKCloakResponse(QiPktData, AskCloakTestResult, FSKCloak, ref StInd, SpInd);
                }
                else
                {
                    FSKCloakTestResult.UpdateTestResult(TestResult.FAIL);
                    FSKCloakTestResult.UpdateTestDesc("PTx failed to send FSK Cloak: Coex Mitigation ", -1);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST, MethodBase.GetCurrentMethod().Name + e.ToString());
            }
            return retStatus;
        }

        /// <summary>
        /// Verify that the PRx answers the FSK Cloak with ASK Cloak and the PTx acknowledges it
        /// </summary>
        /// <param name="QiPktData">Packets object passed</param>
        /// <param name="AskCloakTestResult">Test object for the ASK Cloak</param>
        /// <param name="FSKCloak">FSK Cloak packet</param>
        /// <param name="stInd">Start index</param>
        /// <param name="spInd">Stop index</param>
        public bool ValidateFSKCloakResponse(QIvalidationhelper QiPktData, QITestResult AskCloakTestResult, QIMsg FSKCloak, ref int stInd, int spInd)
        {
            bool retVal = false;
            try
            {
                // The PRx gets 0.6 s from the end of the FSK Cloak to start its ASK Cloak.
                QIMsg AskCloak = VerifyResponseWithTimeoutLimit(QiPktData, FSKCloak, 0.6,
                    MsgCategory.PRX_INITIATED_INIT, MsgType.RPP_Cloak);

                if (AskCloak != null && AskCloak.msgType == MsgType.RPP_Cloak && AskCloak.msgCategory == MsgCategory.PRX_INITIATED_INIT)
                {
                    UpdateTestResultswithMapping(AskCloakTestResult, AskCloak, ("ASK Cloak found at " + StaticHelpers.FormatTime(AskCloak.dStartTime, Units.SECONDS)));
                    //Update the status for response
                    QIMsg AckASKCloak = GetQImessageResponse(QiPktData.allmgs, AskCloak, null, null, MsgType.Any, true);

                    if (AckASKCloak != null && AckASKCloak.msgType == MsgType.ASK_Cloak_Ack)
                    {
                        retVal = true;
                        stInd = AckASKCloak.iMsgInd;
                        AskCloakTestResult.UpdateTestResult(TestResult.PASS);

                    }
                    else
                    {
                        AskCloakTestResult.UpdateTestResult(TestResult.INCOMPLETE);
                        AskCloakTestResult.UpdateTestDesc("[INC] PTx failed to respond with ACK for ASK Cloak", -1);
                    }


                }
                else
                {
                    // Retries the whole cloak-phase check from the current start index when no ASK
                    // Cloak arrived in time. spInd bounds the retry count, so in practice the loop
                    // ends by one of the breaks below.
                    for (int i = 1; i < spInd; i++)
                    {
                        // Runs once per retry, so after the loop only the last retry's description
                        // remains on the result. The ordinal passed to GetOrdinal is the retry
                        // count starting at 1, not a packet index.
                        AskCloakTestResult.UpdateTestDesc("[FAIL] PRx failed to send Cloak: PTx initiated for " + StaticHelpers.GetOrdinal(i) + " FSK Cloak", -1);
                        var pStInd = stInd;
                        (retVal, stInd) = VerifyPTxInitiatesCloakPhase(QiPktData, AskCloakTestResult, stInd, spInd);

                        if (retVal) { break; };
                        // Stops when a retry ends as INC or does not advance the start index.
                        // Without the index check, the same packets would be matched again on
                        // every retry until spInd.
                        if (AskCloakTestResult.TestResult == TestResult.INCOMPLETE || pStInd == stInd)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST, MethodBase.GetCurrentMethod().Name + e.ToString());
            }
            return retVal;
        }

        /* ********** This method is to verify the response within the given time after the FSK_CLOAK ********** */
        public QIMsg VerifyResponseWithTimeoutLimit(QIvalidationhelper QiPktData, QIMsg FSKCloak, double MaxTimereq, MsgCategory reqMsgCategory, MsgType reqMsgType)
        {
            // To return retval - as response PCT message object
            QIMsg retVal = null;
            try
            {
                // The cloak is looked up again by index in allmgs to read its stop time. If it is
                // not there, the null dereference is caught and the method returns null.
                double TimeNow = QiPktData.allmgs.Find(x => x.iMsgInd == FSKCloak.iMsgInd).dStopTime;
                double VerifyUntil = TimeNow + MaxTimereq;
                // The window opens strictly after the cloak ends and closes MaxTimereq seconds
                // later, inclusive. For example, with a stop time of 3.0 s and a limit of 0.6, a
                // start time of 3.6 s still counts.
                var AllNextPktsAfterFSKCloak = QiPktData.allmgs.FindAll(x => x.dStartTime > FSKCloak.dStopTime && x.dStartTime <= VerifyUntil);

                // allmgs is assumed to be in time order, so the first match is the earliest reply
                // in the window.
                foreach (var pkt in AllNextPktsAfterFSKCloak)
                {
                    if ((pkt.msgType == reqMsgType) && (pkt.msgCategory == reqMsgCategory))
                    {
                        retVal = (QIMsg)pkt;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TEST, MethodBase.GetCurrentMethod().Name + e.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// Method to update MPP/EPP phase sequence params for XCE or PLA verfiication
        /// </summary>
        /// <param name="opFreq">Operating frequency</param>
        /// <param name="phaseType">Phase type</param>
        /// <param name="LstOfExpPkts">List of expected pkts we should find out with timestamp order. If argument passed is null - only update phase </param>
        /// <param name="validateXCEorPLA">Assumption is this variable is used to validate before PLA pk t found   </param>
        public void UpdatePhaseSeqParams(OperatingFrequency opFreq, Phase_Type phaseType,
            List<PacketDataModel> LstOfExpPkts = null, bool validateXCEorPLA = true)
        {
            // This stores shared state on the helper, and a later call overwrites it. Passing null
            // for the packet list updates the phase only.
            expPhaseValParam.opFreq = opFreq;
            expPhaseValParam.phaseTpye = phaseType;
            expPhaseValParam.pktLst = LstOfExpPkts;
            expPhaseValParam.valXCEOrPLA = validateXCEorPLA;
        }
    }
}
