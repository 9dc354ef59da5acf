/*
 * Runs and checks one extended-data-stream test for a power receiver, but only when the receiver's
 * SDF reports Cloak_Eds support. ExecuteTestcase starts the tester service, waits for captured
 * messages and stores them in a QIvalidationhelper. ValidateTest later judges that capture through
 * ValidateSubtest, the 360kHz assertion, ValidateEDS and verify_tc_new. verify_tc_new finds an ATN
 * whose ATN_Mod_ID_DF is 51, then walks SADC/OPEN, SADT, SADC/CLOSE and SDSR messages through
 * verify_strem1 and verify_sdsr_response. Every check writes its descriptions and verdict into the
 * shared itest1 result, which is merged into the main result at the end. verify_tc, verify_stream,
 * verify_stream_after_sadc_open and verify_sdsr form a second walk over the same capture that
 * searches by index range instead of the EDS message list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test
{
    public class TD_1_10_5_4_MPP_PRX_CPX_XDATAS_CRC16_CHECK : iTestCase
    {
        /// <summary>
        /// Tester connection whose obj_MPPhelper does all message decoding and searching; the
        /// constructor fills it before the support check reads from it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One helper per capture; ValidateTest reads only element 0, and an empty list is reported
        /// as FAIL.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Gate for both ExecuteTestcase and ValidateTest: when false, neither touches the tester
        /// or the result object.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Single sub-result shared by every verify method, which append text to it with
        /// UpdateTestDesc and set its verdict with UpdateTestResult.
        /// </summary>
        private QITestResult itest1 = new QITestResult("Verify PRx drops the received data stream payload and \nreport the error to the sender when there is CRC value mismatch", 1);

        public TD_1_10_5_4_MPP_PRX_CPX_XDATAS_CRC16_CHECK()
        {
            // Obtained first because the support check below goes through its obj_MPPhelper.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // The SDF is read once at construction and the answer is kept in the field for the
            // life of this instance.
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.Cloak_Eds, null);
        }
        public Boolean ExecuteTestcase()
        {
            // The verdict is not carried by this return value; the capture goes into
            // qIvalidationhelpers for ValidateTest.
            Boolean retVal = false;
            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                // Total wait scales with the number of selected test cases; for example, 3
                // selected cases give three times the per-case constant.
                int wait_time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.execution, true);
                // Waits for the capture with wait_time as the bound, the current iFWmsupdateCount
                // and an empty status message; the messages are then read with Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, wait_time, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the captured messages with the DF subtest and the coil type so
                // ValidateTest can decode them after the service stops.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DF, testCase.TestResultObject.TestCoilType));
                // The service is stopped only after the capture has been copied into the helper.
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            return retVal;
        }

        public Boolean ValidateTest()
        {
            Boolean retVal = false;
            if (IS_AUTH_SUPPORTED)
            {
                //Display the Result
                if (_qivalidation.Count > 0)
                {
                    // Only the first capture is validated, even if more helpers were added.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result object's own current verdict after ValidateSubtest has
                    // merged itest1 into it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // No capture at all is treated as FAIL with a setup hint.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return retVal;
        }


        public Boolean ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            Boolean retVal = false;
            try
            {
                // Search pointer over message indices; the assertion check and ValidateEDS may
                // advance it by ref, so later steps only see messages after those points.
                int start_index = 0;
                // Upper bound of the search window, taken from the capture's parameters.
                int stop_index = QiPktData.tcParams.TestStopInd;
                AssersionMsg _360kHz_assersion = QiPktData.tcParams._360kHzAssertion;
                bool _360kHzAssertion = false;
                _360kHzAssertion = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHz_assersion, ref start_index, "360kHz", true);

                // Without the 360kHz assertion no EDS checks run, but the finally block still
                // merges itest1.
                if (!_360kHzAssertion)
                {
                    return retVal;
                }

                // ValidateEDS runs first and may move start_index, so the ATN search in
                // verify_tc_new starts where it stopped.
                ObjComm.obj_MPPhelper.ValidateEDS(testobj, QiPktData, ref start_index, stop_index);
                verify_tc_new(QiPktData, start_index, stop_index);
            }
            catch (Exception ex)
            {
                // Error occurred while validation
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                // Runs on success, on early return and after an exception, so itest1's
                // descriptions and verdict always reach testobj.
                List<QITestResult> test_objs = new List<QITestResult>() { itest1 };
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, test_objs);
            }

            return retVal;
        }

        /// <summary>
        /// Finds the first ATN after start_index and up to stop_index whose ATN_Mod_ID_DF decodes
        /// to 51, then requires a TLR-category ATN_Response between the old start_index and that
        /// ATN. On success start_index moves to the ATN; on either failure check becomes false and
        /// itest1 is set to FAIL. check is never set back to true here.
        /// </summary>
        private void verify_atn_dsr_poll(QIvalidationhelper QiPktData, ref int start_index, int stop_index, ref bool check)
        {
            // Copy of start_index for the lambda, since a ref parameter cannot be captured.
            int new_index = start_index;
            QIMsg ATN = QiPktData.qIMsgs.Find(x => ((x.iMsgInd > new_index) && (x.iMsgInd <= stop_index) && (x.msgType == MsgType.ATN) && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.ATN_Mod_ID_DF).DecodedVal == 51)));

            if (ATN != null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ATN);
                // start_index is advanced even if the response check below fails.
                start_index = ATN.iMsgInd;
                //start_index of mapping ATN packet received
                QIMsg tmpATN = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ATN_Response, new_index, ATN.iMsgInd, true, MsgCategory.TLR);             
                if (tmpATN == null)
                {
                    check = false;
                    itest1.UpdateTestDesc(string.Format("ATN for DSR/POLL packet received at {0}s was not found", ATN.dStartTime));
                    itest1.UpdateTestResult(TestResult.FAIL);
                }
            }
            else
            {
                check = false;
                itest1.UpdateTestDesc("DSR/POLL packet was not found");
                itest1.UpdateTestResult(TestResult.FAIL);
            }
        }

        /// <summary>
        /// Checks the answer to a SADC/CLOSE msg. It first looks it up through GetQImessageResponse
        /// matched on STP_Auth_ID, and the match must be a Data_Stream_Response carrying
        /// response_decode_value. If that lookup returns nothing, it falls back to the first later
        /// Data_Stream_Response with that value. Does nothing when check is already false or msg is
        /// null.
        /// </summary>
        private void verify_sdsr(QIvalidationhelper QiPktData, QIMsg msg, double response_decode_value, string response_string, ref bool check)
        {
            if (check)
            {
                if (msg != null)
                {
                    QIMsg DSR = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, msg, MsgDecodedEnum.STP_Auth_ID,
                        MsgDecodedEnum.STP_Auth_ID, -1, MsgType.Invalid);
                    if (DSR != null)
                    {
                        if ((DSR.msgType == MsgType.Data_Stream_Response) && (ObjComm.obj_MPPhelper.GetQIdecodedElement(DSR.iMsgElements, MsgDecodedEnum.ATN_Mod_ID_DF).DecodedVal == response_decode_value))
                        {
                            itest1.UpdateTestDesc(string.Format("{0} {1} for packet received at {2}s, found at {3}s", response_string, DSR.msgType.ToString(), msg.dStartTime, DSR.dStartTime));
                        }
                        else
                        {
                            check = false;
                            itest1.UpdateTestDesc(string.Format("{0} {1} response for packet received at {2}s was not found", response_string, DSR.msgType.ToString(), msg.dStartTime));
                        }
                    }
                    else
                    {
                        // This fallback search is not bounded by stop_index; it scans every later
                        // message.
                        QIMsg sdsr_ack = QiPktData.qIMsgs.Find(x => ((x.iMsgInd > msg.iMsgInd) && (x.msgType == MsgType.Data_Stream_Response) && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.ATN_Mod_ID_DF).DecodedVal == response_decode_value)));
                        if (sdsr_ack != null)
                        {
                            List<QIMsg> sadt = ObjComm.obj_MPPhelper.get_sadt(QiPktData, msg.iMsgInd, sdsr_ack.iMsgInd, -1, true);
                            List<QIMsg> stream_pkt = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > msg.iMsgInd) && (x.iMsgInd < sdsr_ack.iMsgInd) && (x.msgType == MsgType.StartXmit));
                            // The fallback match is accepted only when no SADT and no StartXmit
                            // lie between msg and it, so the response must directly follow msg in
                            // stream terms.
                            if (sadt.Count == 0 && stream_pkt.Count == 0)
                            {
                                itest1.UpdateTestDesc(string.Format("{0} {1} for packet received at {2}s, found at {3}s", response_string, sdsr_ack.msgType.ToString(), msg.dStartTime, sdsr_ack.dStartTime));
                            }
                            else
                            {
                                check = false;
                                itest1.UpdateTestDesc(string.Format("{0} response for packet received at {1}s was not found", response_string, msg.dStartTime));
                            }
                        }
                        else
                        {
                            check = false;
                            itest1.UpdateTestDesc(string.Format("FSK response for packet received at {0}s was not found", msg.dStartTime));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the SADC/CLOSE, a StartXmit with MppTxDataStreamNumberSelect 3, after start_index
        /// and up to stop_index, optionally also matching DataStreamNumber. It requires at least
        /// one SADT between start_index and that CLOSE, then advances start_index to the CLOSE and
        /// checks the SDSR through verify_sdsr. Any missing piece sets check false.
        /// </summary>
        private void verify_stream_after_sadc_open(QIvalidationhelper QiPktData, ref int start_index, int stop_index, ref bool check, double response_decode_value, string response_string, double stream_number = -1)
        {
            if (check)/* incase check = true that means: stream has been launched then verify the next packets */
            {
                int new_index = start_index;
                QIMsg _stop_stream;
                // -1 means any stream number is accepted.
                if (stream_number == -1)
                {
                    _stop_stream = QiPktData.qIMsgs.Find(x => ((x.iMsgInd > new_index) && (x.iMsgInd <= stop_index) && x.msgType == MsgType.StartXmit && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MppTxDataStreamNumberSelect).DecodedVal == 3)));
                }
                else
                {
                    _stop_stream = QiPktData.qIMsgs.Find(x => ((x.iMsgInd > new_index) && (x.iMsgInd <= stop_index) && x.msgType == MsgType.StartXmit && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MppTxDataStreamNumberSelect).DecodedVal == 3)) && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.DataStreamNumber).DecodedVal == stream_number));
                }

                if (_stop_stream != null)
                {
                    new_index = _stop_stream.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, _stop_stream);
                    // The SADT search spans from start_index, which is the ATN or the previous
                    // CLOSE, up to this CLOSE.
                    List<QIMsg> sadt = ObjComm.obj_MPPhelper.get_sadt(QiPktData, start_index, new_index, -1, false);

                    if (sadt.Count > 0)
                    {
                        itest1.UpdateTestDesc(string.Format("SADT was found at {0}s", sadt.First().dStartTime));
                        // Moving start_index to the CLOSE makes the next call look for the
                        // following CLOSE.
                        start_index = _stop_stream.iMsgInd;
                        itest1.UpdateTestDesc(string.Format("SADC/CLOSE was found at {0}s", _stop_stream.dStartTime));
                        verify_sdsr(QiPktData, _stop_stream, response_decode_value, response_string, ref check);
                    }
                    else
                    {
                        check = false;
                        int check_index = start_index;
                        // The message at start_index is looked up only for its timestamp in the
                        // description.
                        QIMsg tmp_msg = QiPktData.qIMsgs.Find(x => x.iMsgInd == check_index);
                        itest1.UpdateTestDesc(string.Format("No SADT packets between SADC/OPEN received at {0}s, ", tmp_msg.dStartTime) + string.Format("\n and SADC/CLOSE received at {0}s", _stop_stream.dStartTime));
                    }
                }
                else
                {
                    check = false;
                    itest1.UpdateTestDesc(string.Format("SADC/CLOSE was not found"));
                }
            }
        }

        /// <summary>
        /// Collects every StartXmit after start_index and up to stop_index whose select and
        /// DataStreamNumber both decode to 4, and needs more than one of them. Each is checked
        /// through verify_stream_after_sadc_open, and each pass raises count_sequence. The first
        /// pass expects SDSR value 0 (ACK) and later ones expect value 3 (ERR_CRC). check arrives
        /// by value, so changes to it stay local.
        /// </summary>
        private void verify_stream(QIvalidationhelper QiPktData, ref int start_index, int stop_index, bool check, ref int count_sequence)
        {
            int new_index = start_index;
            List<QIMsg> _start_stream = QiPktData.qIMsgs.FindAll(x => ((x.iMsgInd > new_index) && (x.iMsgInd <= stop_index) && x.msgType == MsgType.StartXmit && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MppTxDataStreamNumberSelect).DecodedVal == 4)
                && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.DataStreamNumber).DecodedVal == 4)));/* at most we can capture two streams at same time */
            double check_value = 0;
            string response_str = "ACK";
            bool first_loop = true;
            if (_start_stream.Count > 1)/*we should have two packets*/
            {
                foreach (QIMsg msg in _start_stream)
                {
                    itest1.UpdateTestDesc(string.Format("SADC/OPEN was found at {0}s", msg.dStartTime));
                    double stream_number = ObjComm.obj_MPPhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.DataStreamNumber).DecodedVal;
                    // start_index is shared across iterations; each verified CLOSE moves it
                    // forward.
                    verify_stream_after_sadc_open(QiPktData, ref start_index, stop_index, ref check, check_value, response_str, stream_number);

                    if (check)
                    {
                        count_sequence = count_sequence + 1;
                        //start_index of SADC/OPEN found
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, msg);
                    }
                    else
                    {
                        // A failed OPEN does not stop the loop; check is restored so the next OPEN
                        // is tried with the same expectation.
                        check = true;
                    }
                    // Example: the first OPEN passes and count becomes 1, so the expectation
                    // switches to 3/ERR_CRC; the second passes, count becomes 2 and the loop ends.
                    // first_loop keeps the switch from repeating while the count stays at 1.
                    if ((count_sequence == 1 ) & first_loop) /* in first sequence the PASS response is expected in SDSR and stream should be echoed */
                    {
                        first_loop = false;
                        itest1.UpdateTestDesc("First Authentication Response ended");
                        check_value = 3;
                        response_str = "ERR_CRC";
                    }
                    else if (count_sequence == 2)
                    {
                        itest1.UpdateTestDesc("Second Authentication Response ended");
                        break;
                    }
                }
            }
            else
            {
                check = false;
                itest1.UpdateTestDesc("Less than two SADC/OPEN packet.");
                itest1.UpdateTestResult(TestResult.FAIL);
            }
        }

        /// <summary>
        /// Runs the index-range walk: the ATN poll, then verify_stream. PASS needs at least two
        /// verified sequences; fewer gives Warning, although the ATN poll may already have set
        /// FAIL.
        /// </summary>
        private void verify_tc(QIvalidationhelper QiPktData, int start_index, int stop_index)
        {
            bool check = true;
            int count_sequence = 0;

            verify_atn_dsr_poll(QiPktData, ref start_index, stop_index, ref check);
            // check is passed by value, so whatever verify_stream does to it is not seen here.
            verify_stream(QiPktData, ref start_index, stop_index, check, ref count_sequence);/* in this function veriy first sequence and move the pointer to the last xmit_stop */

            if (count_sequence > 1)
            {
                itest1.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                itest1.UpdateTestResult(TestResult.Warning);
            }
        }

        private void verify_tc_new(QIvalidationhelper QiPktData, int start_index, int stop_index)
        {
            // Entry point for validation. Flow: find the ATN/DSR poll, collect the extended data
            // stream messages, then require two SADC/OPEN sequences. The first must end in an SDSR
            // carrying 0 (reported as ACK); the second must end in an SDSR carrying 3 (reported as
            // ERR_CRC). PASS is set only when the second sequence verifies. Otherwise FAIL is
            // recorded, unless the helpers left Warning.
            bool check = true;
            // Stage counter: 1 looks for the ACK sequence, 2 for the ERR_CRC sequence.
            int omit_id = 1;
            bool sdsr_or_stream_response = false;
            // Stream number handed to get_all_mpp_eds_qimsgs; it stays 1.
            int stream_number = 1;
            bool sequences_passed = false;
            // If this poll fails, everything below is skipped and itest1 already holds FAIL.
            verify_atn_dsr_poll(QiPktData, ref start_index, stop_index, ref check);
            if (check)
            {
                // qIMsgs is the EDS message list that verify_strem1 and verify_sdsr_response
                // search by index and by list position.
                List<QIMsg> qIMsgs = ObjComm.obj_MPPhelper.get_all_mpp_eds_qimsgs(QiPktData, start_index, stop_index, stream_number);/*qimessages from atn/dsr to the last stream*/
                if (qIMsgs.Count > 0)
                {
                    // An OPEN is a StartXmit with select 4 and category OPEN; the null test avoids
                    // reading DecodedVal from a missing element.
                    List<QIMsg> sadc_open_qimsgs = qIMsgs.FindAll(x => ((x.msgType == MsgType.StartXmit) && ((ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MppTxDataStreamNumberSelect) != null) && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MppTxDataStreamNumberSelect).DecodedVal == 4) && x.msgCategory == MsgCategory.OPEN));/* at most we can capture two streams at same time */

                    if (sadc_open_qimsgs.Count > 1)/*we should have two packets*/
                    {
                        // Example: with OPENs A, B and C, if A's SDSR is not 0 the stage stays 1
                        // and B is tried for ACK; if B passes, C is tried for ERR_CRC, and a value
                        // of 3 gives PASS.
                        for (int i = 0; i < sadc_open_qimsgs.Count; i++)
                        {
                            if (omit_id == 1)
                            {
                                sdsr_or_stream_response = verify_strem1(qIMsgs, sadc_open_qimsgs[i], 0.0, "ACK");
                                if (sdsr_or_stream_response)
                                {
                                    // After the ACK sequence, another ATN with value 51 must
                                    // follow that OPEN; if none does, check turns false and stage
                                    // 2 never runs even though omit_id becomes 2.
                                    start_index = sadc_open_qimsgs[i].iMsgInd;
                                    verify_atn_dsr_poll(QiPktData, ref start_index, stop_index, ref check);
                                    omit_id++;
                                }
                            }
                            else if ((omit_id == 2) & check) // incase the first loop checks pass the execute second loop checks below
                            {
                                // Stage 2 keeps trying later OPENs until one yields SDSR value 3.
                                sdsr_or_stream_response = verify_strem1(qIMsgs, sadc_open_qimsgs[i], 3.0, "ERR_CRC");
                                if (sdsr_or_stream_response)
                                {
                                    // A PASS here is the only place this flow sets success. If the
                                    // loop ends without it, FAIL is recorded unless Warning was set.
                                    sequences_passed = true;
                                    itest1.UpdateTestResult(TestResult.PASS);/*we found two secuence dont compare dsr or stream*/
                                    break;
                                }
                            }
                        }
                        // A Warning left by verify_strem1 when no CLOSE was found is kept instead
                        // of being replaced by FAIL.
                        if (!sequences_passed && (itest1.TestResult != TestResult.Warning))
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestDesc("Less than two SADC/OPEN packets");
                        itest1.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    itest1.UpdateTestDesc("Less than two stream packets");
                    itest1.UpdateTestResult(TestResult.FAIL);
                }
            }
        }

        /// <summary>
        /// Accepts only the message directly after msg_start in eds_msgs, which must be a
        /// Data_Stream_Response whose ATN_Mod_ID_DF equals response_value. If msg_start is the last
        /// message the result is false; a null msg_start returns false without a description.
        /// </summary>
        private bool verify_sdsr_response(List<QIMsg> eds_msgs, QIMsg msg_start, double response_value, string response_string)
        {
            bool verified_response = false;
            if (msg_start != null)
            {
                if (eds_msgs.IndexOf(msg_start) != (eds_msgs.Count - 1))/* incase msg_start is not last message */
                {
                    QIMsg sdsr_response = eds_msgs[eds_msgs.IndexOf(msg_start) + 1]; /*next messsage after SADC/CLOSE */
                    if ((sdsr_response.msgType == MsgType.Data_Stream_Response) && (ObjComm.obj_MPPhelper.GetQIdecodedElement(sdsr_response.iMsgElements, MsgDecodedEnum.ATN_Mod_ID_DF).DecodedVal == response_value))
                    {
                        verified_response = true;
                        itest1.UpdateTestDesc(string.Format("SDSR/{0} response for packet received at {1}s, found at {2}s", response_string, msg_start.dStartTime, sdsr_response.dStartTime));
                    }
                    else
                    {
                        itest1.UpdateTestDesc(string.Format("SDSR/{0} response for packet received at {1}s was not found", response_string, msg_start.dStartTime));
                    }
                }
                else
                {
                    itest1.UpdateTestDesc(string.Format("SDSR/{0} response for packet received at {1}s was not found", response_string, msg_start.dStartTime));
                }
            }

            return verified_response;
        }

        /// <summary>
        /// Checks one sequence from an OPEN. The first later StartXmit with select 3 is taken as
        /// its CLOSE, with no stream-number or stop_index filter. At least one SADT must lie
        /// between the OPEN and that CLOSE before verify_sdsr_response judges the SDSR. Missing
        /// SADT returns false with a note; a missing CLOSE also sets Warning.
        /// </summary>
        private bool verify_strem1(List<QIMsg> eds_msgs, QIMsg msg, double response_value, string response_string)
        {
            bool verify_sdsr = false;
            itest1.UpdateTestDesc(string.Format("SADCC/OPEN was found at {0}s", msg.dStartTime));

            QIMsg xmit_stop = eds_msgs.Find(x => ((x.iMsgInd > msg.iMsgInd) && ((x.msgType == MsgType.StartXmit)
                                                       && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MppTxDataStreamNumberSelect) != null)
                                                       && (ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MppTxDataStreamNumberSelect).DecodedVal == 3))));
            if (xmit_stop != null)
            {
                List<QIMsg> sadt_packets = ObjComm.obj_MPPhelper.get_sadt(eds_msgs, msg.iMsgInd, xmit_stop.iMsgInd);
                if (sadt_packets.Count > 0)
                {
                    itest1.UpdateTestDesc(string.Format("SADC/CLOSE found at {0}s", xmit_stop.dStartTime));
                    verify_sdsr = verify_sdsr_response(eds_msgs, xmit_stop, response_value, response_string);
                    // The CLOSE is mapped into itest1 whether or not the SDSR matched.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, xmit_stop);
                }
                else
                {
                    itest1.UpdateTestDesc(string.Format("SADT packets were not found between SADC/OPEN at {0}s", msg.dStartTime) + string.Format("\nand SADC/CLOSE at {0}s", xmit_stop.dStartTime));
                }
            }
            else
            {
                itest1.UpdateTestDesc(string.Format("SADC/CLOSE was not found"));
                // This Warning survives verify_tc_new's final FAIL step.
                itest1.UpdateTestResult(TestResult.Warning);
            }

            return verify_sdsr;
        }
    }
}
