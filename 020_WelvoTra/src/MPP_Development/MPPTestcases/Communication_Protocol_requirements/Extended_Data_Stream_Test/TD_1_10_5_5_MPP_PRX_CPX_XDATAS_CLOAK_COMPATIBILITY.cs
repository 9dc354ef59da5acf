/*
 * Checks a captured MPP exchange in which the receiver opens an authentication data stream, lets
 * the transmitter enter cloak partway through, and then restarts and closes the stream.
 * ExecuteTestcase runs the capture and wraps the messages in a QIvalidationhelper. ValidateTest
 * passes the first helper to ValidateSubtest, which sets the search window and calls
 * verify_test_case. That method chains the negotiation/power-transfer, stream-open, cloak and
 * stream-restart checks, and each check fills one of four sub-results. START_INDEX acts as a
 * shared cursor: each matched message moves it forward, so every later search starts after the
 * previous match, and the checks have to run in this order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_1_10_5_5_MPP_PRX_CPX_XDATAS_CLOAK_COMPATIBILITY:iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set once in the constructor. When it is false, ExecuteTestcase and ValidateTest skip all
        /// work and only return false.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Each sub-result is merged into the main result in ValidateSubtest's finally block.
        /// itest4 is merged only when verify_data_stream found a second SADC open.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PRx enter negotiation and power transfer phase", 1);

        QITestResult itest2 = new QITestResult("Verify PRx initiate Qi Authentication data stream", 2);

        QITestResult itest3 = new QITestResult("Verify PRx allow cloak phase entry and terminate data stream", 3);

        QITestResult itest4 = new QITestResult("Verify PRx restart and complete data stream", 4);

        /// <summary>
        /// Lower bound of every search, exclusive (matches need iMsgInd &gt; START_INDEX).
        /// map_update_itest and several checks move it forward after each match. For example, a
        /// match at index 57 makes the next search start at 58.
        /// </summary>
        int START_INDEX = -1;

        /// <summary>
        /// Upper bound of every search, inclusive. If the capture reports -1, it falls back to the
        /// total message count.
        /// </summary>
        int STOP_INDEX = -1;

        /// <summary>
        /// Index of the receiver's cloak report. verify_clock_exit uses it as the start of the
        /// range that must hold no EDS traffic.
        /// </summary>
        int cloak_start = -1;

        /// <summary>
        /// Set only by verify_data_stream. Whether it is non-null decides if itest4 is reported.
        /// </summary>
        QIMsg SADC_OPEN = null;

        /// <summary>
        /// Reads the receiver's cloak/EDS authentication support from the SDF up front. Execution
        /// and validation are gated on this flag.
        /// </summary>
        public TD_1_10_5_5_MPP_PRX_CPX_XDATAS_CLOAK_COMPATIBILITY()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.AuthSupport);
        }

        public bool ExecuteTestcase()
        {
            bool tc_exe_status = false;

            if (IS_AUTH_SUPPORTED)
            {

                ObjComm.Start_Service(testCase.TestId);
                // The wait time scales with the number of selected test cases. For example, with
                // three cases selected, the wait is three times the per-test constant.
                int tmt = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                ObjComm.startTestCase_MPP(5, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPP_CPX_CLOAK, true);

                // Blocks until the capture finishes or the scaled timeout passes. The captured
                // messages are read afterwards through Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, tmt, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));


                // One helper is added per run. ValidateTest reads only index 0, so this must be
                // added before validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FullComplianceTest, testCase.TestResultObject.TestCoilType));

                ObjComm.Stop_Service(testCase.TestId);
            }

            // Stays false on every path. Callers learn the outcome from TestResultObject, not from
            // this return value.
            return tc_exe_status;
        }

        public bool ValidateTest()
        {
            bool tc_exe_status = false;

            if (IS_AUTH_SUPPORTED)
            {
                // An empty helper list means ExecuteTestcase did not run or did not store a
                // capture. The test is then marked inconclusive and nothing is parsed.
                if (_qivalidation.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the result that ValidateSubtest merged into the object back through
                    // UpdateTestResult, so the stored value is finalized.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

                }
            }

            return tc_exe_status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool tc_exe_status = false;

            try
            {
                AssersionMsg _128KHZASSERSIONMSG = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360KHZASSERSIONMSG = QiPktData.tcParams._360kHzAssertion;
                // The stop index is read before the assertion checks, so the -1 fallback below
                // applies only when both ping assertions are present.
                STOP_INDEX = QiPktData.tcParams.TestStopInd;
                if (_128KHZASSERSIONMSG != null)
                {
                    // The 128 kHz assertion index is only a placeholder. It is overwritten by the
                    // 360 kHz index when that assertion exists, so searches start after the later
                    // ping.
                    START_INDEX = _128KHZASSERSIONMSG.iMsgInd;
                    if (_360KHZASSERSIONMSG != null)
                    {
                        START_INDEX = _360KHZASSERSIONMSG.iMsgInd;
                        // A stop index of -1 means the capture gave no end. Using the message
                        // count makes the inclusive upper bound cover every message.
                        if (STOP_INDEX == -1)
                            STOP_INDEX = QiPktData.allmgs.Count();

                        verify_test_case(QiPktData);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                        itest1.UpdateTestDesc("[INC]:Couldn't capture Ping detected assertion message at 360kHz");
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]:Couldn't capture Ping detected assertion message at 128kHz");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_ERROR, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                // The merge runs even after an exception. The sub-result list has three entries
                // unless the stream restart found an SADC open, in which case itest4 is added as a
                // fourth.
                if (SADC_OPEN != null)
                {
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3 ,itest4});

                }
                else
                {
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3 });

                }
            }

            return tc_exe_status;
        }

        public void verify_test_case(QIvalidationhelper QiPktData)
        {
            try
            {
                // Each stage runs only if the previous one succeeded. A failed stage leaves the
                // later sub-results at their initial state.
                bool neg_pt_status = verify_negotiation_pt_phases(QiPktData);

                if (neg_pt_status)
                {
                    bool prx_open_stream = verify_prx_open_stream(QiPktData);

                    if(prx_open_stream)
                    {
                        // Once the stream is open, the restart check runs whether or not the cloak
                        // check passed, so itest4 can still be evaluated.
                        bool ptx_cloak_status = verify_ptx_cloak(QiPktData);

                        verify_data_stream(QiPktData);

                      
                    }

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_ERROR, testCase.TestId + ex);
            }

        }

        public bool verify_negotiation_pt_phases(QIvalidationhelper QiPktData)
        {
            bool status = false;

            try
            {

                // Collects messages in (START_INDEX, STOP_INDEX] whose type is one of the
                // negotiation-phase packets. Only the first one is used, and it moves the cursor
                // to itself.
                List<QIMsg> nglst = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && Constants_MPP_TPT.neg_allowed_packets.Contains(x.msgType));

                if (nglst.Count > 0)
                {
                    map_update_itest(nglst.First(), itest1);

                    itest1.UpdateTestDesc(string.Format("PRx entered negotiation phase at {0}s", nglst.First().dStartTime));

                    // The EDS exchange is searched from the first negotiation packet onward.
                    // Power-transfer entry is checked only if that exchange did not report a
                    // missing transmitter reply.
                    bool ed_rec_stat = verify_eds_packet(QiPktData);

                    if (ed_rec_stat)
                    {

                        // Item1 reports whether the power-transfer phase was reached. Item2 is the
                        // index where it was found, and it becomes the new cursor, so the
                        // stream-open search starts after that point.
                        var ptx_ptphase_entry = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, START_INDEX, STOP_INDEX, false, true);

                        status = ptx_ptphase_entry.Item1;
                        START_INDEX = ptx_ptphase_entry.Item2;
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]: PRx did not enter negotiation phase");
                }


            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_ERROR, testCase.TestId + ex);
            }

            return status;
        }

        public bool verify_eds_packet(QIvalidationhelper QiPktData)
        {

            // Starts true, so when the receiver sent no EDS request the method still returns true
            // and negotiation continues. Only a request without a transmitter acknowledgment
            // returns false.
            bool status = true;

            try
            {
                QIMsgElement qFODDecodedItems = null;
                // Looks for the receiver's specific request carrying EXTENDED_DYN_SUPPORT with
                // value 2, within the current window. The decoded elements in the out parameter
                // are not used.
                var prx_ed_packet = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Specific_Request, MsgDecodedEnum.EXTENDED_DYN_SUPPORT, 2, out qFODDecodedItems, startind: START_INDEX, endind: STOP_INDEX, newmsg: false,msgcategory:MsgCategory.RECEIVED);

                if (prx_ed_packet != null)
                {
                    map_update_itest(prx_ed_packet, itest1);

                    itest1.UpdateTestDesc(string.Format("PRx: EDS,{0}s", prx_ed_packet.dStartTime));

                    // Searches qIMsgs for the acknowledgment that answers this request. Mapping
                    // the ACK into itest2 also moves the cursor past it.
                    var ptx_eds_ack = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, prx_ed_packet, MsgDecodedEnum.ACK, MsgDecodedEnum.EXTENDED_DYN_SUPPORT, 2);
                    if (ptx_eds_ack != null)
                    {
                        map_update_itest(ptx_eds_ack, itest2);

                        itest1.UpdateTestDesc(string.Format("PTx: EDS,{0}s", ptx_eds_ack.dStartTime));
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                        itest1.UpdateTestDesc("PTx did not respond with EDS packet");
                        status = false;
                    }

                }
                else
                {
                    itest1.UpdateTestDesc("PRx did not send EDS packet");
                }

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_ERROR, testCase.TestId + ex);
            }

            return status;
        }

        public bool verify_prx_open_stream(QIvalidationhelper QiPktData)
        {
            bool status = false;

            try
            {
                QIMsgElement qFODDecodedItems = null;
                // Finds the receiver's SADC with SECURITY_ACCESS_CONTROL value 4 (logged as OPEN).
                // Mapping it moves the cursor, so the SADT search below only looks after the open.
                QIMsg SADC_OPEN = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Auxilory_Data_Control, MsgDecodedEnum.SECURITY_ACCESS_CONTROL, 4,out qFODDecodedItems, START_INDEX, STOP_INDEX, newmsg: false, msgcategory: MsgCategory.RECEIVED);

                if (SADC_OPEN != null)
                {
                    itest2.UpdateTestDesc(string.Format("PRx: SADC[OPEN], {0}s", SADC_OPEN.dStartTime));
                    map_update_itest(SADC_OPEN, itest2);

                    // Takes the first received message, after the open, whose type is in the SADT
                    // list. It counts as the first stream data packet and passes itest2.
                    QIMsg SADT1 = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) && x.msgCategory is MsgCategory.RECEIVED);

                    if (SADT1 != null)
                    {
                        itest2.UpdateTestResult(TestResult.TR_PASS);
                        itest2.UpdateTestDesc(string.Format("PRx: SADT1, {0}s", SADT1.dStartTime));
                        map_update_itest(SADT1, itest2);
                        status = true;
                    }
                    else
                    {
                        itest2.UpdateTestDesc("[INC]: PRx did not send SADT1");
                        itest2.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                    }


                }
                else
                {
                    itest2.UpdateTestDesc("[INC]: PRx did not send SADC[OPEN]");
                    itest2.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE_ERROR, testCase.TestId + ex);
            }

            return status;
        }

        public bool verify_ptx_cloak(QIvalidationhelper QiPktData)
        {
            bool status = false;

            // The first XCE or PLA after the stream data shows the receiver is in power transfer.
            // Either type begins the cloak sequence.
            QIMsg first_xce_pla = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && (x.msgType == MsgType.Extended_Control_Error || x.msgType == MsgType.Power_Loss_Accounting));

            if (first_xce_pla != null)
            {
                map_update_itest(first_xce_pla, itest3);

                itest3.UpdateTestDesc(string.Format("PRx: First XCE/PLA, {0}s", first_xce_pla.dStartTime));

                // Looks up the transmitter's response to that XCE/PLA in allmgs. An ATN response
                // is needed before the cloak poll is searched.
                var ptx_atn = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, first_xce_pla);

                if (ptx_atn != null)
                {
                    map_update_itest(first_xce_pla, itest3);

                    itest3.UpdateTestDesc(string.Format("PTx: ATN, {0}s", ptx_atn.dStartTime));

                    QIMsgElement qFODDecodedItems = null;

                    QIMsg prx_cloak = null;

                    // Finds the receiver's Data_Stream_Response whose Response value is 51, logged
                    // as DSR/POLL. Mapping it moves the cursor, so the cloak report must come
                    // after the poll.
                    var prx_dsr_poll = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Data_Stream_Response, MsgDecodedEnum.Response, 51, out qFODDecodedItems, startind: START_INDEX, endind: STOP_INDEX,newmsg: false,msgcategory:MsgCategory.RECEIVED);

                    if (prx_dsr_poll != null)
                    {
                        map_update_itest(prx_dsr_poll, itest3);

                        itest3.UpdateTestDesc(string.Format("PRx: DSR/POLL, {0}s", prx_dsr_poll.dStartTime));

                        // Looks for the transmitter's Report decoded as Cloak with value 4, sent
                        // in reply to the poll.
                        var ptx_cloak = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Report, MsgDecodedEnum.Cloak, 4,out qFODDecodedItems, startind: START_INDEX, endind: STOP_INDEX, newmsg: false, msgcategory: MsgCategory.TRANSMITTED);

                        if (ptx_cloak != null)
                        {
                            map_update_itest(ptx_cloak, itest3);

                            itest3.UpdateTestDesc(string.Format("PTx: CLOAK, {0}s", ptx_cloak.dStartTime));


                            // Takes the first received Report after the transmitter's cloak report
                            // as the receiver's cloak. Its index is saved in cloak_start before
                            // mapping moves the cursor.
                            prx_cloak = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Report, startind: START_INDEX, endind: STOP_INDEX,newmsg: false,msgcategory:MsgCategory.RECEIVED);

                            if (prx_cloak != null)
                            {
                                cloak_start = prx_cloak.iMsgInd;

                                map_update_itest(prx_cloak, itest3);

                                itest3.UpdateTestDesc(string.Format("PRx: CLOAK, {0}s", prx_cloak.dStartTime));

                                // The cloak check passes only if the receiver also leaves cloak
                                // correctly and sent no EDS data while cloaked.
                                status = verify_clock_exit(QiPktData);
                            }
                            else
                            {
                                itest3.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                                itest3.UpdateTestDesc("[INC]: ASK CLOAK not found");
                            }
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                            itest3.UpdateTestDesc("[INC]: CLOAK response to DSR/POLL not found");
                        }
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                        itest3.UpdateTestDesc("[INC]: DSR/POLL not found");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                    itest3.UpdateTestDesc("[INC]: ATN response for XCE/PLA not found");
                }

            }

            else
            {

                itest3.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                itest3.UpdateTestDesc("[INC]: PRx did not enter power transfer phase after SADC1");
            }




            return status;

        }

        public void verify_data_stream(QIvalidationhelper QiPktData)
        {

            QIMsgElement qFODDecodedItems = null;
            // Searches again from the cursor left by the cloak check, so this match is a new SADC
            // open after cloak, not the one found by verify_prx_open_stream. A non-null result
            // here also makes ValidateSubtest report itest4.
            SADC_OPEN = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Auxilory_Data_Control, MsgDecodedEnum.SECURITY_ACCESS_CONTROL, 4, out qFODDecodedItems, START_INDEX, STOP_INDEX, newmsg: false, msgcategory: MsgCategory.RECEIVED);

            if (SADC_OPEN != null)
            {
                map_update_itest(SADC_OPEN, itest4);
                itest4.UpdateTestDesc(string.Format("PRx: SADC[OPEN], {0}s", SADC_OPEN.dStartTime));

                // Looks for the transmitter's Simultaneous_Data_Stream_Response with Response
                // value 0, logged as SDSR[ACK].
                QIMsg peer_sdsr_ack = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Data_Stream_Response, MsgDecodedEnum.Response, 0, out qFODDecodedItems, startind: START_INDEX, endind: STOP_INDEX,newmsg: false, msgcategory: MsgCategory.TRANSMITTED);

                if (peer_sdsr_ack != null)
                {
                    map_update_itest(peer_sdsr_ack, itest4);
                    itest4.UpdateTestDesc(string.Format("PTx: SDSR[ACK], {0}s", peer_sdsr_ack.dStartTime));

                    QIMsg sadt1 = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) && x.msgCategory is MsgCategory.RECEIVED);

                    if (sadt1 != null)
                    {
                        // The cursor is set by hand instead of through map_update_itest, so the
                        // close search below only looks after the restarted data packet.
                        START_INDEX = sadt1.iMsgInd;
                        itest4.UpdateTestDesc(string.Format("PRx: SADT, {0}s", sadt1.dStartTime));
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, sadt1);
                        // SECURITY_ACCESS_CONTROL value 3 is treated as CLOSE. Finding it after
                        // the SADT passes itest4.
                        QIMsg sadc_close = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Auxilory_Data_Control, MsgDecodedEnum.SECURITY_ACCESS_CONTROL, 3,out qFODDecodedItems, START_INDEX, STOP_INDEX, newmsg: false, msgcategory: MsgCategory.RECEIVED);

                        if (sadc_close != null)
                        {
                            itest4.UpdateTestDesc(string.Format("PRx: SADC[CLOSE], {0}s", sadc_close.dStartTime));
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, sadc_close);
                            itest4.UpdateTestResult(TestResult.TR_PASS);
                        }
                        else
                        {
                            itest4.UpdateTestResult(TestResult.TR_FAIL);
                            itest4.UpdateTestDesc("[FAIL]: PRx SADC[CLOSE] not found");
                        }

                    }
                    else
                    {
                        itest4.UpdateTestResult(TestResult.TR_FAIL);
                        itest4.UpdateTestDesc("[INC]: PRx SADT not found");
                    }


                }
                else
                {
                    itest4.UpdateTestResult(TestResult.TR_FAIL);
                    itest4.UpdateTestDesc("[INC]: FSK SDSR[ACK] not found");
                }
            }
        }

        /// <summary>
        /// Every matched message goes through this method. It moves the shared cursor to the
        /// message and records the mapping in the given sub-result. A null message changes nothing.
        /// </summary>
        void map_update_itest(QIMsg msg, QITestResult testobj)
        {
            if (msg != null)
            {
                START_INDEX = msg.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, msg);
            }
        }


        bool verify_clock_exit(QIvalidationhelper QiPktData)
        {
            bool status = false;

            // Needs at least two ping-detected assertions after the receiver's cloak report. This
            // shows the transmitter pinged more than once during cloak before power transfer
            // resumed.
            var ping_detected = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && x.msgType == MsgType.PING_DET && x.msgCategory == MsgCategory.ASSERSION);

            if (ping_detected.Count > 1)
            {
                // Moves the cursor to the last ping, so the next search finds the receiver's first
                // Report after cloak ends, not the earlier cloak report.
                START_INDEX = ping_detected.Last().iMsgInd;

                QIMsgElement qFODDecodedItems = null;
                QIMsg ask_cloak = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Report, startind: START_INDEX, endind: STOP_INDEX,newmsg: false, msgcategory: MsgCategory.RECEIVED);

                if (ask_cloak != null)
                {
                    map_update_itest(ask_cloak, itest3);

                    var ptx_atn = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, ask_cloak);

                    if (ptx_atn != null)
                    {
                        map_update_itest(ptx_atn, itest3);

                        itest3.UpdateTestDesc(string.Format("PTx: ATN, {0}s", ptx_atn.dStartTime));

                        // The receiver's MPP EDS report with value 2 marks where the data stream
                        // resumes. Its index is the upper end of the silence check.
                        QIMsg prx_rept_eds = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MPP_REPORT, MsgDecodedEnum.EDS_REPORT, 2, out qFODDecodedItems, startind: START_INDEX, endind: STOP_INDEX,newmsg: false, msgcategory: MsgCategory.RECEIVED);

                        if (prx_rept_eds != null)
                        {
                            map_update_itest(prx_rept_eds, itest3);

                            itest3.UpdateTestDesc(string.Format("PRx: Report, {0}s", prx_rept_eds.dStartTime));

                            // Gathers EDS messages between the cloak start and the resumed report.
                            // The sub-test passes only if this list is empty, which means the
                            // receiver stopped stream traffic for the whole cloak period.
                            List<QIMsg> eds_report_bques = ObjComm.obj_MPPhelper.get_all_mpp_eds_qimsgs(QiPktData, cloak_start, prx_rept_eds.iMsgInd, 1.0);

                            if (eds_report_bques.Count == 0)
                            {
                                itest3.UpdateTestResult(TestResult.TR_PASS);
                                itest3.UpdateTestDesc("PRx data transfer terminated in CLOAK phase");
                                status = true;

                            }
                            else
                            {
                                itest3.UpdateTestResult(TestResult.TR_FAIL);
                                itest3.UpdateTestDesc(string.Format("[FAIL]: EDS {0}s", eds_report_bques.First().dStartTime));
                                itest3.UpdateTestDesc("[FAIL]: PRx data transfer did not terminate in CLOAK phase");
                                // Maps the first EDS message found during cloak, so the failure
                                // points at the earliest message that broke the rule.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, eds_report_bques.First());
                            }

                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                            itest3.UpdateTestDesc("[INC]: PRx report packet not found");
                        }

                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                        itest3.UpdateTestDesc("[INC]: ATN response not found");
                    }

                }
                else
                {
                    itest3.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
                    itest3.UpdateTestDesc("[INC]: ASK cloak after two ping cycles not found");
                }

            }

            else
            {
                // Only the description is updated on this path, so itest3 keeps whatever result
                // earlier steps gave it, and the method returns false.
                itest3.UpdateTestDesc("[INC]: Less than two cycles of tcloak-cloak ping");
            }

            return status;
        }


    }
}
