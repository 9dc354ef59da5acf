/*
 * Emulates a PRx at 128kHz and checks three things in the captured traffic. First, the PTx answers
 * the Configuration packet with NAK. Second, the FSK reply to GET[ErrorStatus] is a Renegotiate
 * carrying error status 1. Third, the PRx then sends EPT/rst, or stays silent through tnegotiate
 * without entering power transfer. ValidateTest calls ValidateSubtest_new, which chains
 * verify_NAK_to_CFG, verify_error_status and verify_ept_or_tneg. These helpers share a moving
 * message index and the last_fsk_time field, and they write into the itest1–itest3 fields.
 * ValidateSubtest is a separate phase-based variant that keeps its results in local variables.
 */
using AppFrameWork;
using DorvoNor;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using CalibLibrary;


namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_1_10_2_1_MPP_PRX_CPX_NEG_ERROR_STATUS : iTestCase
    {
        #region Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// These sub-results are fields so the verify_* helpers can fill them and
        /// ValidateSubtest_new can post them; they are created once per instance and reused on
        /// every call.
        /// </summary>
        private QITestResult itest1 = new QITestResult("Verify TPT send NAK to CFG packet", 1);
        private QITestResult itest2 = new QITestResult("Validate error status", 2);
        private QITestResult itest3 = new QITestResult("Verify EPT/rst or tnegotiate elapses (500ms)", 3);
        /// <summary>
        /// Stop time of the last accepted FSK response, either the NAK to CFG or the Renegotiate
        /// reply; 0 means none was recorded, and verify_ept_or_tneg then reports INCONCLUSIVE
        /// instead of timing tnegotiate.
        /// </summary>
        private double last_fsk_time = 0;
        #endregion

        #region Interface variables
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        public TD_1_10_2_1_MPP_PRX_CPX_NEG_ERROR_STATUS()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

            // Builds the expected ID/configuration packet list ending in a Configuration packet,
            // and restricts the phase parameters to 128kHz only.
            List<PacketDataModel> pktLst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.Configuration);
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Only128kHz, Phase_Type.Identification_And_Configuration_Phase, pktLst, true);

        }
        public bool ExecuteTestcase()
        {
            bool isTestError = false;

            ObjComm.Start_Service(testCase.TestId);

            // The wait scales with the number of selected test cases, as in the other negotiation
            // tests.
            var noOfTCSeln = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Development.MPPHelpers.MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _load = CoilType.MPP_CALIBRATION_FIXTURE;

                ObjComm.startTestCase_MPP((int)TestcaseNameTPT.TD_1_10_2_1, (int)MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Phase1_EmulatePRx_at_128Hz_360Hz_after_NegPhase_RxPing, true, 0);
                ObjComm.waitforvalidMsgs(10, noOfTCSeln, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Only a selected run adds a helper; with none, ValidateTest reports INCONCLUSIVE.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_CPx, _load));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return isTestError;
        }

        public bool ValidateTest()
        {
            // The verdict goes into testCase.TestResultObject, not into the returned flag.
            bool isOk = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest_new(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return isOk;
        }

        /// <summary>
        /// Each check runs only when the previous one matched, so the first missing or wrong step
        /// decides which sub-result is posted and with what text. The local itest1–itest3 hide the
        /// fields of the same names.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isOk = false;

            QITestResult itest1 = new QITestResult("Verify TPT send NAK for CFG Pkt", 1);
            QITestResult itest2 = new QITestResult("Validate Tnegotiate time or error status", 2);
            QITestResult itest3 = new QITestResult("Verify EPT/rst Pkt is sent on Negotiation Phase", 3);

            try
            {
                //FSK Response for Configuration packet. PTx interrupts Id Phase.
                QIPhaseControl qiPhaseId = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Configuration);
                if (qiPhaseId != null)
                {
                    var FSK_Res = ObjComm.obj_MPPhelper.GetQImessageResponse(qiPhaseId.qIMsgs, MsgType.Configuration);
                    if (FSK_Res != null)
                    {
                        // Only a NAK passes; any other FSK response fails itest1 and skips every
                        // later check.
                        if (FSK_Res.msgType == MsgType.NAK)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, FSK_Res, "Configuration packet response is NAK at " + FSK_Res.dStartTime.FormatTime(Units.uS));

                            testobj.AddTest(itest1, true);

                            //Get error status packet
                            QIPhaseControl __Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qiPhaseId.index, 0, MsgType.TPT_Request);
                            if (__Neg != null)
                            {
                                var get_error = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(__Neg.qIMsgs, MsgType.TPT_Request, MsgDecodedEnum.ErrorStatus, 9);
                                if (get_error != null)
                                {
                                    var get_error_res = ObjComm.obj_MPPhelper.GetQImessageResponse(__Neg.qIMsgs, get_error, MsgDecodedEnum.FSK, MsgDecodedEnum.NEG_PHASE_TNEGOTIATE_TIME, timeOutSec: -1);
                                    if (get_error_res != null)
                                    {
                                        var _ErrStatus = get_error_res.iMsgElements.GetMsgElement(MsgDecodedEnum.ErrorStatus).DecodedVal;
                                        // The decoded ErrorStatus must equal 1 exactly; for
                                        // example, a reply decoding to 0 fails itest2.
                                        itest2.UpdateTestResult(_ErrStatus == 1 ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, get_error_res.GlobalPktIndex, get_error_res.dStartTime, get_error_res.dStopTime, string.Format(" Response for Get[ErrorStatus] packet at {0} is {1}, expected : 1", get_error_res.dStartTime.FormatTime(Units.uS), _ErrStatus));

                                        testobj.AddTest(itest2, true);

                                        #region Verify EPT message is sent on Negotiation Phase
                                        // An SRQ/en in the negotiation phase means the PRx kept
                                        // negotiating, which fails itest3; EPT/rst is looked for
                                        // only when no SRQ/en is present.
                                        var _srqEn = ObjComm.obj_MPPhelper.GetExpectedQIMessage(__Neg.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_en, -1);
                                        if (_srqEn == null)
                                        {
                                            var _eptrst = ObjComm.obj_MPPhelper.GetExpectedQIMessage(__Neg.qIMsgs, MsgType.EPT_rst, MsgDecodedEnum.Unknown, 11);
                                            if (_eptrst != null)
                                            {
                                                itest3.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, _eptrst, "EPT/rst is found at " + _eptrst.dStartTime.FormatTime(Units.uS));
                                            }
                                            else
                                            {
                                                itest3.UpdateTestResult(TestResult.FAIL);
                                                itest3.UpdateTestDesc("EPT/rst Message was not found", -1);
                                            }
                                            testobj.AddTest(itest3, true);

                                        }
                                        else
                                        {
                                            itest3.UpdateTestResult(TestResult.FAIL);
                                            itest3.UpdateTestDesc("SRQ/en Message is found, which is not expected", -1);
                                            testobj.AddTest(itest3, true);
                                        }

                                        #endregion Verify EPT message is sent on Negotiation Phase

                                    }
                                    else
                                    {
                                        itest2.UpdateTestDesc("response for Get[ErrorStatus] was not found , verify & rerun", -1);
                                        itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        testobj.AddTest(itest2, true);
                                    }
                                }
                                else
                                {
                                    itest2.UpdateTestResult(TestResult.FAIL);
                                    itest2.UpdateTestDesc("Get[ErrorStatus] packet was not found , verify & rerun", -1);
                                    testobj.AddTest(itest2, true);
                                }
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.FAIL);
                                itest2.UpdateTestDesc("Unable to enter MPP Negotiation Phase, verify setup and rerun", -1);
                                testobj.AddTest(itest2, true);
                            }
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc("PTx Failed to send NAK", -1);
                            testobj.AddTest(itest1, true);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc("Response Message for Configuration Packet was not found", -1);
                        testobj.AddTest(itest1, true);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("ID Phase was not found at 128kHz, verify the setup and rerun", -1);
                    testobj.AddTest(itest1, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return isOk;
        }

        /// <summary>
        /// Uses the index window from the test parameters instead of phase objects. start_index
        /// starts at 0 and moves forward past the 128kHz assertion, then the NAK, then the
        /// error-status exchange. Each later step searches only traffic after the previous one.
        /// </summary>
        public bool ValidateSubtest_new(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isOk = false;
            QIMsg get_error_status = null;
            QIPhaseControl qiPhaseNeg = null;

            try
            {
                int start_index = 0;
                int stop_index = QiPktData.tcParams.TestStopInd;
                var _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                var _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                //FSK Response for Configuration packet. PTx interrupts Id Phase.
                bool _128kHzAssertionStatus = false;
                // A failed 128kHz assertion returns at once; the finally block then posts itest1
                // and itest3 only, because get_error_status is still null.
                _128kHzAssertionStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref start_index, "128kHz");
                if (!_128kHzAssertionStatus)
                {
                    return isOk;
                }

                // Ends the window at the 360kHz assertion when there is one, so only 128kHz
                // traffic is checked; otherwise TestStopInd is the end.
                if (_360kHzAssertion != null)
                {
                    stop_index = _360kHzAssertion.iMsgInd;
                }

                // Without a confirmed NAK, the error-status and EPT/tnegotiate checks are not run
                // and both are marked INCONCLUSIVE.
                bool _status_cfg = verify_NAK_to_CFG(QiPktData, ref start_index, stop_index);
                if (_status_cfg)
                {
                    verify_error_status(QiPktData, ref start_index, stop_index, out get_error_status);
                    // start_index is passed by value here because no step runs after this one.
                    verify_ept_or_tneg(QiPktData, start_index, stop_index);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            finally
            {
                // itest2 is posted only when a GET[ErrorStatus] packet was found. If it was
                // missing, or if an exception came before that search, only itest1 and itest3 are
                // merged.
                if (get_error_status != null)
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3 });
                else
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest3 });
            }

            return isOk;
        }

        /// <summary>
        /// Finds a Configuration packet in allmgs within the window and reads its FSK response from
        /// qIMsgs. The method returns true only for a NAK, and in that case it moves index_128 to
        /// the response and stores its stop time in last_fsk_time.
        /// </summary>
        public bool verify_NAK_to_CFG(QIvalidationhelper QiPktData, ref int index_128, int stop_index)
        {
            var status = false;
            //verify NAK to configuration.

            var cfg_128kHz = ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                QiPktData.allmgs,
                MsgType.Configuration,
                index_128,
                stop_index);

            if (cfg_128kHz != null)
            {
                // Maps the CFG packet into itest1 before the response is known, so a failing
                // report still points at it.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cfg_128kHz, "");
                var FSK_Res = ObjComm.
                    obj_MPPhelper.
                    GetQImessageResponse(
                        QiPktData.qIMsgs,
                        cfg_128kHz,
                        MsgDecodedEnum.FSK,
                        MsgDecodedEnum.FSK,
                        timeOutSec: -1);

                string star = "";
                if (FSK_Res != null)
                {
                    if (FSK_Res.msgType == MsgType.NAK)
                    {
                        status = true;
                        index_128 = FSK_Res.iMsgInd;
                        last_fsk_time = FSK_Res.dStopTime;
                        itest1.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        // A response other than NAK makes the result INCONCLUSIVE rather than
                        // FAIL, and the description gets an [INC] prefix.
                        star = "[INC]: ";
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }
                    itest1.UpdateTestDesc($"{star}{ FSK_Res.msgType.ToString()} FSK response at { FSK_Res.dStartTime }s for CFG packet at { cfg_128kHz.dStartTime }s", -1);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, FSK_Res, "");
                }
                else
                {
                    itest1.UpdateTestDesc($"[INC]: No FSK response for CFG packet at { cfg_128kHz.dStartTime }s", -1);
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
            }
            else
            {
                // A missing CFG packet is a FAIL, unlike a missing response, which is
                // INCONCLUSIVE.
                itest1.UpdateTestDesc("[FAIL]: CFG packet was not found", -1);
                itest1.UpdateTestResult(TestResult.FAIL);
            }

            return status;
        }

        /// <summary>
        /// Finds a GET[ErrorStatus] TPT request after start_index and checks its first response.
        /// The method returns true only when that response is a Renegotiate whose decoded
        /// ErrorStatus is 1. get_error_status is set whenever the request exists, even if the
        /// response check fails.
        /// </summary>
        public bool verify_error_status(QIvalidationhelper QiPktData, ref int start_index, int stop_index, out QIMsg get_error_status)
        {
            bool status = false;
            get_error_status = null;

            QIMsgElement _msg_ele;
            get_error_status =
                ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                    QiPktData.allmgs,
                    MsgType.TPT_Request,
                    MsgDecodedEnum.ErrorStatus,
                    9,
                    out _msg_ele,
                    start_index,
                    stop_index);

            if (get_error_status != null)
            {
                // start_index moves to the request even if its response later fails, so
                // verify_ept_or_tneg still searches only after the request.
                start_index = get_error_status.iMsgInd;
                // A ref parameter cannot be captured inside a lambda, so the index is copied into
                // a local for the Find below.
                int new_index = start_index;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, get_error_status, "");
                // Takes the first Response-category message after the request, up to and including
                // stop_index.
                var fsk_response = QiPktData.qIMsgs.Find(x => x.iMsgInd > new_index && x.iMsgInd <= stop_index && x.msgCategory == MsgCategory.Response);
                // Any response type other than Renegotiate fails itest2, even if it carries an
                // error status.
                if (fsk_response != null && fsk_response.msgType == MsgType.Renegotiate)
                {
                    // Moves the index past the response and resets last_fsk_time, so the
                    // tnegotiate window is timed from the end of this reply.
                    start_index = fsk_response.iMsgInd;
                    last_fsk_time = fsk_response.dStopTime;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, fsk_response, "");

                    var _ErrStatus = fsk_response.iMsgElements.GetMsgElement(MsgDecodedEnum.ErrorStatus).DecodedVal;

                    string star = "";
                    if (_ErrStatus == 1)
                    {
                        status = true;
                        itest2.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        star = "[FAIL]: ";
                    }

                    // Two description lines are added: the request time first, then the decoded
                    // value with the response time.
                    itest2.UpdateTestDesc($"GET[Error Status]: { get_error_status.dStartTime}s", -1);
                    itest2.UpdateTestDesc($"{star}Error status with value {_ErrStatus}" +
                        $", at { fsk_response.dStartTime}s", -1);
                }
                else
                {
                    if (fsk_response != null)
                    {
                        itest2.UpdateTestDesc($"GET[Error Status]:{get_error_status.dStartTime}s, " +
                            $"\n[FAIL]: FSK response { fsk_response.msgType.ToString()}, { fsk_response.dStartTime}s", -1);
                        itest2.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, fsk_response, "");
                    }
                    else
                    {
                        itest2.UpdateTestDesc($"[FAIL]: FSK response to GET[Error Status] at {get_error_status.dStartTime}s, was not found", -1);
                        itest2.UpdateTestResult(TestResult.FAIL);
                    }
                }
            }
            else
            {
                itest2.UpdateTestDesc("[FAIL]: GET[Error Status] packet was not found", -1);
                itest2.UpdateTestResult(TestResult.FAIL);
            }
            return status;
        }

        /// <summary>
        /// Checks run in this order and the first match decides itest3. An SRQ with TransferNeg 0
        /// fails. If there is none, EPT/rst passes. If there is no EPT/rst, a CE or XCE fails
        /// because the PRx entered power transfer. Only when none of these appear is the tnegotiate
        /// silence window checked.
        /// </summary>
        public void verify_ept_or_tneg(QIvalidationhelper QiPktData, int start_index, int stop_index)
        {
            QIMsgElement _msg_ele;

            // The window excludes start_index and includes stop_index, matching the other searches
            // after the error-status exchange.
            var _ping_after_neg =
                QiPktData.qIMsgs.Find(
                    x => x.iMsgInd > start_index && x.iMsgInd <= stop_index &&
                    x.msgType == MsgType.Specific_Request &&
                    ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.TransferNeg).DecodedVal == 0);

            if (_ping_after_neg == null)
            {
                var get_eptrst =
                    ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                        QiPktData.allmgs,
                        MsgType.EPT_rst,
                        MsgDecodedEnum.Unknown,
                        11,
                        out _msg_ele,
                        start_index,
                        stop_index);

                if (get_eptrst != null)
                {
                    itest3.UpdateTestDesc($"EPT/rst packet found at {get_eptrst.dStartTime}s", -1);
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, get_eptrst, "");
                }
                else
                {
                    itest3.UpdateTestDesc("EPT/rst packet was not found.", -1);

                    // Control_Error and Extended_Control_Error are reported as CE and XCE; either
                    // one counts as entering power transfer.
                    var _digital_ping = QiPktData.qIMsgs.Find(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgType == MsgType.Control_Error);
                    var _analog_ping = QiPktData.qIMsgs.Find(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgType == MsgType.Extended_Control_Error);

                    if (_digital_ping == null && _analog_ping == null)
                    {
                        itest3.UpdateTestDesc("PRx did not enter power transfer phase", -1);
                        // last_fsk_time is 0 when no accepted FSK response was recorded, so the
                        // silence window cannot be anchored and the result is INCONCLUSIVE.
                        if (last_fsk_time > 0)
                        {
                            // Collects PRx commands that start after the last FSK stop time and no
                            // later than 0.501 s after it; for example, an FSK ending at 2.000 s
                            // checks the window (2.000 s, 2.501 s].
                            var x = QiPktData.qIMsgs.FindAll(i => i.dStartTime > last_fsk_time && i.dStartTime <= (last_fsk_time + 0.501) && i.msgCategory == MsgCategory.Command);
                            // An empty window means the PRx stayed silent for all of tnegotiate,
                            // which passes.
                            if (x.Count == 0)
                            {
                                itest3.UpdateTestDesc("PRx packets were not found in tnegotiate", -1);
                                itest3.UpdateTestResult(TestResult.PASS);

                            }
                            else
                            {
                                itest3.UpdateTestDesc($"[FAIL]: PRx packets were found in tnegotiate, that is between {last_fsk_time}s and {last_fsk_time + 0.501}s", -1);
                                itest3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.FAIL);
                        string pr_ent_power_transfer = "[FAIL]: PRx entered power transfer phase,";
                        // When both CE and XCE are present, only the CE is reported and mapped.
                        if (_digital_ping != null)
                        {
                            itest3.UpdateTestDesc($"{pr_ent_power_transfer}, CE: {_digital_ping.dStartTime}s", -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, _digital_ping, "");
                        }
                        else
                        {
                            itest3.UpdateTestDesc($"{pr_ent_power_transfer}, XCE: {_analog_ping.dStartTime}s", -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, _analog_ping, "");
                        }
                    }
                }
            }
            else
            {
                // An SRQ with TransferNeg 0 after the error-status exchange fails itest3 before
                // EPT/rst is even looked for.
                itest3.UpdateTestDesc($"[FAIL]: SRQ/en packet found at {_ping_after_neg.dStartTime}s", -1);
                itest3.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, _ping_after_neg, "");
            }
        }
    }


}
