/*
 * Checks, from a captured message log, that a power receiver (PRx) with an authentication-initiate
 * data stream lets the transmitter (PTx) move it into the cloak phase, sends no stream packets
 * while cloaked, and then reopens and finishes the stream. ExecuteTestcase drives the tester and
 * stores the captured messages in a validation helper. ValidateTest passes the first helper to
 * ValidateSubTest, which fixes a message-index window and runs Verify_test_case. The checks run in
 * a fixed order, and each one moves the shared START_INDEX cursor to the message it matched, so
 * every later search looks only after the previous match. Four sub-results are filled in along the
 * way and merged into the main result; the fourth is merged only when a reopened stream was found.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    public class MPP_PRX_CPX_XDATAS_CLOAK_COMPATIBILITY : TCExecutionAbstract
    {
        /// <summary>
        /// Set once in the constructor from the tester's support query. When false, execution and
        /// validation both return at once without touching any result.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;
        /// <summary>
        /// Search cursor shared by every check. Searches match only indexes strictly greater than
        /// it, and Map_update_itest moves it forward to each matched message. ValidateSubTest
        /// starts it at the 360 kHz ping assertion.
        /// </summary>
        private int START_INDEX = -1;
        /// <summary>
        /// Inclusive upper bound of the search window. It comes from the test stop index, or from
        /// the count of all messages when that index is -1.
        /// </summary>
        private int STOP_INDEX = -1;
        /// <summary>
        /// Index of the PRx cloak packet, kept so Verify_clock_exit can scan for stream packets
        /// between cloak entry and the PRx report.
        /// </summary>
        int cloak_start = -1;
        /// <summary>
        /// Set by Verify_data_stream. Whether it is non-null decides if the fourth sub-result is
        /// merged in ValidateSubTest.
        /// </summary>
        AppFrameWork.QIMsg SADC_OPEN = null;
        /// <summary>
        /// One sub-result per stage of the sequence, numbered one to four; each check method writes
        /// mainly to its own.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PRx enter negotiation and power transfer phase", 1);
        QITestResult itest2 = new QITestResult("Verify PRx initiate Qi Authentication data stream", 2);
        QITestResult itest3 = new QITestResult("Verify PRx allow cloak phase entry and terminate data stream", 3);

        QITestResult itest4 = new QITestResult("Verify PRx restart and complete data stream", 4);
        public MPP_PRX_CPX_XDATAS_CLOAK_COMPATIBILITY()
        {
            // The communication object must exist before the support query below, which goes
            // through its MPP helper.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Support is queried for the TPT support type, and the answer gates the whole test.
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS( SDFSupportType.TPT ,null);
        }
        public override void PreExecutionCheck()
        {
            return;
        }
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // When unsupported, capture is skipped entirely and no helper is stored.
            if (!IS_AUTH_SUPPORTED) return status;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The total wait scales with the number of selected test cases; for example, three
            // selected cases wait three times the per-case constant.
            int test_case_duration = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // Starts the tester sequence that expects the PRx to reach negotiation.
            ObjComm.startTestCase_MPP(5, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.tpt_testcase_expect_negotiation, true, 0);
            ObjComm.waitforvalidMsgs(10, test_case_duration, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            // Only one helper is added per run, and ValidateTest reads only the first entry. The
            // service is stopped after the capture is stored.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // The returned flag stays false; the verdict is carried by the test result objects
            // filled in during validation.
            return status;
        }
        public override bool PreValidationCheck()
        {
            // Validation always proceeds; support gating is done inside ValidateTest.
            return true;
        }
        public override bool ValidateTest()
        {
            bool status = false;
            if (!IS_AUTH_SUPPORTED)
            {
                return status;
            }
            // Without a stored capture, the result is set to inconclusive with a hint to check the
            // setup and rerun.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest merged into the main result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);//OPTIONAL
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);//OPTIONAL
            }
            return status;
        }
        /// <summary>
        /// The returned flag stays false. All outcomes are written to the four sub-results and
        /// merged into testobj in the finally block.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool success = false;
            try
            {
                // Both the 128 kHz and 360 kHz ping assertions must be present before any message
                // check runs; if either is missing, sub-result one is inconclusive.
                var _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                var _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                STOP_INDEX = QiPktData.tcParams.TestStopInd;
                if (_128kHzAssertion != null)
                {
                    START_INDEX = _128kHzAssertion.iMsgInd;
                    if (_360kHzAssertion != null)
                    {
                        // The window starts after the 360 kHz assertion, overriding the 128 kHz
                        // index just stored.
                        START_INDEX = _360kHzAssertion.iMsgInd;
                        if (STOP_INDEX == -1)
                            STOP_INDEX = QiPktData.allmgs.Count();
                        Verify_test_case(QiPktData);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc("[INC]:Couldn't capture Ping detected assertion message at 360kHz", -1);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]:Couldn't capture Ping detected assertion message at 128kHz", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the finally block still merges whatever sub-results
                // were set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex.ToString());
            }
            finally
            {
                // The fourth sub-result is merged only when Verify_data_stream found an SADC
                // request; otherwise three are reported.
                if(SADC_OPEN != null)
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3, itest4 });
                else
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3 });

            }
            return success;
        }

        /// <summary>
        /// Runs the stages as a chain of gates. Stream opening is checked only after negotiation
        /// and power transfer pass, and the cloak and data stream checks only after the stream
        /// opened. The data stream check runs whatever the cloak check returns, continuing from
        /// wherever the cursor was left.
        /// </summary>
        public void Verify_test_case(QIvalidationhelper QiPktData)
        {
            try
            {
                bool status = Verify_negotiation_pt_phases(QiPktData);
                if (status)
                {
                    bool status2 = Verify_prx_open_stream(QiPktData);
                    if (status2)
                    {
                        var result1 = Verify_ptx_cloak(QiPktData);
                        Verify_data_stream(QiPktData);
                    }
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + ex);
            }
        }

        /// <summary>
        /// Returns true only when negotiation entry, the EDS exchange and the power transfer phase
        /// all check out.
        /// </summary>
        public bool Verify_negotiation_pt_phases(QIvalidationhelper QiPktData)
        {
            bool status = false;
            try
            {
                // Negotiation-allowed packet types come from the shared constants. The earliest
                // match in the window marks negotiation entry and moves the cursor to it.
                var negAllowMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && Constants_MPP_TPT.neg_allowed_packets.Contains(x.msgType));
                if (negAllowMsgs.Count > 0)
                {
                    Map_update_itest(negAllowMsgs.First(), itest1);
                    itest1.UpdateTestDesc(String.Format("PRx entered negotiation phase at {0}s", negAllowMsgs.First().dStartTime), -1);
                    // The EDS exchange is checked from the negotiation packet onward, before the
                    // power transfer phase is verified.
                    bool status130 = Verify_eds_packet(QiPktData);
                    // The helper returns both the phase verdict and a new cursor. The cursor
                    // replaces START_INDEX, so later checks start after power transfer entry.
                    if (status130)
                    {
                        (status, START_INDEX) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, START_INDEX, STOP_INDEX, false, true);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]: PRx did not enter negotiation phase", -1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + ex);
            }
            return status;
        }
        /// <summary>
        /// Looks for the PRx EDS packet with the authentication-initiate decode, then for the PTx
        /// response to it. It returns true when the PRx sent no EDS at all. Only a PRx EDS without
        /// a PTx response gives false and marks sub-result one inconclusive.
        /// </summary>
        public bool Verify_eds_packet(QIvalidationhelper QiPktData)
        {

            bool status4 = true;
            try
            {
                QIMsgElement msgElemnt = null;
                var EDS = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Enabled_Data_Streams, MsgDecodedEnum.mpp_auth_authentication_initiate, 2, out msgElemnt, START_INDEX, STOP_INDEX, false, MsgCategory.MPPListen);
                if (EDS != null)
                {
                    Map_update_itest(EDS, itest1);
                    itest1.UpdateTestDesc(string.Format("PRx: EDS,{0}s", EDS.dStartTime), -1);
                    // The response is searched in the decoded message list, starting from the PRx
                    // packet. Its match is mapped into sub-result two, which moves the cursor past
                    // the response.
                    var EDS_CPX = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, EDS, MsgDecodedEnum.EDS_CPX, MsgDecodedEnum.mpp_auth_authentication_initiate, 2);
                    if (EDS_CPX != null)
                    {
                        Map_update_itest(EDS_CPX, itest2);
                        itest1.UpdateTestDesc(String.Format("PTx: EDS,{0}s", EDS_CPX.dStartTime), -1);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc("PTx did not respond with EDS packet", -1);
                        status4 = false;
                    }
                }
                else
                {
                    itest1.UpdateTestDesc("PRx did not send EDS packet", -1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + ex);
            }
            return status4;

        }
        /// <summary>
        /// Requires an SADC request from the PRx and then a PRx data packet of any type in
        /// SADTMessagesList after it. Only both together pass sub-result two and return true.
        /// </summary>
        public bool Verify_prx_open_stream(QIvalidationhelper QiPktData)
        {
            bool status2 = false;
            try
            {
                QIMsgElement msgEle = null;
                var sadc_open = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Auxilory_Data_Control, MsgDecodedEnum.SADC_Req, 4, out msgEle, START_INDEX, STOP_INDEX, false, MsgCategory.MPPListen);
                if (sadc_open != null)
                {
                    itest2.UpdateTestDesc(String.Format("PRx: SADC[OPEN], {0}s", sadc_open.dStartTime), -1);
                    Map_update_itest(sadc_open, itest2);
                    // Mapping the SADC moved the cursor, so this finds the first listen-category
                    // data packet after the SADC request, not an earlier one.
                    var data = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX
                    && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) && x.msgCategory == MsgCategory.MPPListen);
                    if (data != null)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                        itest2.UpdateTestDesc(String.Format("PRx: SADT1, {0}s", data.dStartTime), -1);
                        Map_update_itest(data, itest2);
                        status2 = true;
                    }
                    else
                    {
                        itest2.UpdateTestDesc("[INC]: PRx did not send SADT1", -1);
                        itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }
                }
                else
                {
                    itest2.UpdateTestDesc("[INC]: PRx did not send SADC[OPEN]", -1);
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + ex);
            }

            return status2;
        }
        /// <summary>
        /// Walks the cloak-entry handshake in order, each step searched after the previous match: a
        /// PRx XCE or PLA, the PTx ATN answer, a PRx data stream response, the PTx cloak, then the
        /// PRx cloak. Any missing step marks sub-result three inconclusive and returns false.
        /// Otherwise the verdict comes from Verify_clock_exit.
        /// </summary>
        public bool Verify_ptx_cloak(QIvalidationhelper QiPktData)
        {
            bool status3 = false;
            var poll_dsr = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && (x.msgType == MsgType.Extended_Control_Error ||
            x.msgType == MsgType.Power_Loss_Accounting));
            if (poll_dsr != null)
            {
                Map_update_itest(poll_dsr, itest3);
                itest3.UpdateTestDesc(String.Format("PRx: First XCE/PLA, {0}s", poll_dsr.dStartTime), -1);
                // The ATN is searched in all messages as a response to the XCE/PLA packet.
                var poll_dsr_atn = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, poll_dsr, null, null, MsgType.ATN, true);
                if (poll_dsr_atn != null)
                {
                    // This maps the XCE/PLA packet again, so the cursor stays on it rather than
                    // moving to the ATN.
                    Map_update_itest(poll_dsr, itest3);
                    itest3.UpdateTestDesc(String.Format("PTx: ATN, {0}s", poll_dsr_atn.dStartTime), -1);
                    QIMsgElement msgEle = null;
                    var ask_cloak = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Data_Stream_Response, MsgDecodedEnum.SDSR_ACK, 51, out msgEle, START_INDEX, STOP_INDEX, false, MsgCategory.MPPListen);
                    // 51s Tcloak Cloak
                    if (ask_cloak != null)
                    {
                        Map_update_itest(ask_cloak, itest3);
                        itest3.UpdateTestDesc(String.Format("PRx: DSR/POLL, {0}s", ask_cloak.dStartTime), -1);
                        // The PTx cloak is matched in the regulate category and the PRx cloak
                        // below in the listen category, which separates the two directions.
                        var ask_cloak_rsp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Cloak, MsgDecodedEnum.ASK_CLOAK, 4, out msgEle, START_INDEX, STOP_INDEX, false, MsgCategory.MPPRegulate);

                        if (ask_cloak_rsp != null)
                        {
                            Map_update_itest(ask_cloak_rsp, itest3);
                            itest3.UpdateTestDesc(String.Format("PTx: CLOAK, {0}s", ask_cloak_rsp.dStartTime), -1);

                            var ask_cloak_prx = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Cloak, START_INDEX, STOP_INDEX, false, MsgCategory.MPPListen);
                            if (ask_cloak_prx != null)
                            {
                                // Remembered as the lower bound for the stream packet scan in
                                // Verify_clock_exit.
                                cloak_start = ask_cloak_prx.iMsgInd;
                                Map_update_itest(ask_cloak_prx, itest3);
                                itest3.UpdateTestDesc(String.Format("PRx: CLOAK, {0}s", ask_cloak_prx.dStartTime), -1);
                                status3 = Verify_clock_exit(QiPktData);
                            }
                            else
                            {
                                itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                                itest3.UpdateTestDesc("[INC]: ASK CLOAK not found", -1);
                            }
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                            itest3.UpdateTestDesc("[INC]: CLOAK response to DSR/POLL not found", -1);
                        }
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest3.UpdateTestDesc("[INC]: DSR/POLL not found", -1);
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest3.UpdateTestDesc("[INC]: ATN response for XCE/PLA not found", -1);
                }

            }
            else
            {
                itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest3.UpdateTestDesc("[INC]: PRx did not enter power transfer phase after SADC1", -1);
            }

            return status3;
        }

        /// <summary>
        /// Checks, in this order, that the stream restarts after cloak: an SADC request, a PTx SDSR
        /// acknowledgement, a PRx data packet, then a second SADC request with the other request
        /// value. Storing the first match in SADC_OPEN is what adds sub-result four to the report.
        /// When that match is missing, nothing is written to sub-result four.
        /// </summary>
        public void Verify_data_stream(QIvalidationhelper QiPktData)
        {
            QIMsgElement msgEle = null;
            SADC_OPEN = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Auxilory_Data_Control, MsgDecodedEnum.SADC_Req, 4, out msgEle, START_INDEX, STOP_INDEX, false, MsgCategory.MPPListen);
            if (SADC_OPEN != null)
            {
                Map_update_itest(SADC_OPEN, itest4);
                itest4.UpdateTestDesc(String.Format("PRx: SADC[OPEN], {0}s", SADC_OPEN.dStartTime), -1);
                var sdsr_ack = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Data_Stream_Response, MsgDecodedEnum.SDSR_ACK, 0, out msgEle, START_INDEX, STOP_INDEX, false, MsgCategory.MPPRegulate);
                if (sdsr_ack != null)
                {
                    Map_update_itest(sdsr_ack, itest4);
                    itest4.UpdateTestDesc(String.Format("PTx: SDSR[ACK], {0}s", sdsr_ack.dStartTime), -1);
                    var data = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) && x.msgCategory == MsgCategory.MPPListen);
                    if (data != null)
                    {
                        // The cursor is moved here by hand because this packet is mapped without
                        // Map_update_itest, so the closing SADC must come after the data packet.
                        START_INDEX = data.iMsgInd;
                        itest4.UpdateTestDesc(String.Format("PRx: SADT, {0}s", data.dStartTime), -1);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, data, "");
                        var sadc_close = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Auxilory_Data_Control, MsgDecodedEnum.SADC_Req, 3, out msgEle, START_INDEX, STOP_INDEX, false, MsgCategory.MPPListen);
                        if (sadc_close != null)
                        {
                            itest4.UpdateTestDesc(String.Format("PRx: SADC[CLOSE], {0}s", sadc_close.dStartTime), -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, sadc_close, "");
                            itest4.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            itest4.UpdateTestResult(TestResult.FAIL);
                            itest4.UpdateTestDesc("[FAIL]: PRx SADC[CLOSE] not found", -1);
                        }


                    }
                    else
                    {
                        itest4.UpdateTestResult(TestResult.FAIL);
                        itest4.UpdateTestDesc("[INC]: PRx SADT not found", -1);
                    }
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.FAIL);
                    itest4.UpdateTestDesc("[INC]: FSK SDSR[ACK] not found", -1);
                }
            }
        }
        /// <summary>
        /// Does nothing for a null message. Otherwise it moves the shared cursor to the message
        /// before mapping it, so the order of these calls fixes the order in which messages must
        /// appear.
        /// </summary>
        private void Map_update_itest(QIMsg msg, QITestResult testobj)
        {
            if (msg != null)
            {
                START_INDEX = msg.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, msg, "");
            }

        }
        //power phase clock exit cycle
        private bool Verify_clock_exit(QIvalidationhelper QiPktData)
        {
            bool status = false;
            // Collects firmware ping assertion entries of one fixed type after the cloak packet.
            // At least two are required, and the cursor jumps to the last one.
            var droop_acks = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && (int)x.msgType == 0x102F && x.msgCategory == MsgCategory.PingAssert);
            if (droop_acks.Count > 1)
            {
                START_INDEX = droop_acks.Last().iMsgInd;
                // Expects another PRx cloak packet after the last ping assertion, then its ATN
                // answer and a PRx report.
                var dsr_poll = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Cloak, START_INDEX, STOP_INDEX, false, MsgCategory.MPPListen);
                if (dsr_poll != null)
                {
                    Map_update_itest(dsr_poll, itest3);
                    var dsr_poll_atn = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, dsr_poll, null, null, MsgType.ATN, true);
                    if (dsr_poll_atn != null)
                    {
                        Map_update_itest(dsr_poll_atn, itest3);
                        itest3.UpdateTestDesc(String.Format("PTx: ATN, {0}s", dsr_poll_atn.dStartTime), -1);
                        QIMsgElement msgEle = null;
                        //rp
                        var rp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Report, MsgDecodedEnum.RP, 2, out msgEle, START_INDEX, STOP_INDEX, false, MsgCategory.MPPListen);
                        if (rp != null)
                        {
                            Map_update_itest(rp, itest3);
                            itest3.UpdateTestDesc(String.Format("PRx: Report, {0}s", rp.dStartTime), -1);
                            // Scans from the PRx cloak packet to the report for stream packets.
                            // Any found means the PRx kept streaming while cloaked, so sub-result
                            // three fails with the time of the first such packet.
                            var eds_msgs = ObjComm.obj_MPPhelper.get_all_mpp_eds_qimsgs(QiPktData, cloak_start, rp.iMsgInd, 1);
                            if (eds_msgs.Count == 0)
                            {
                                itest3.UpdateTestResult(TestResult.PASS);
                                itest3.UpdateTestDesc("PRx data transfer terminated in CLOAK phase", -1);
                                status = true;
                            }
                            else
                            {
                                itest3.UpdateTestResult(TestResult.FAIL);
                                itest3.UpdateTestDesc(String.Format("[FAIL]: EDS {0}s", eds_msgs.First().dStartTime), -1);
                                itest3.UpdateTestDesc("[FAIL]: PRx data transfer did not terminate in CLOAK phase", -1);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, eds_msgs.First(), "");

                            }
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                            itest3.UpdateTestDesc("[INC]: PRx report packet not found", -1);
                        }


                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest3.UpdateTestDesc("[INC]: ATN response not found", -1);
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest3.UpdateTestDesc("[INC]: ASK cloak after two ping cycles not found", -1);
                }

            }
            else
            {
                itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest3.UpdateTestDesc("[INC]: Less than two cycles of tcloak-cloak ping", -1);
            }
            return status;

        }
        /// <summary>
        /// Grouping is not used; the capture is stored as a single helper in ExecuteTestcase.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            return;
        }
    }
}
