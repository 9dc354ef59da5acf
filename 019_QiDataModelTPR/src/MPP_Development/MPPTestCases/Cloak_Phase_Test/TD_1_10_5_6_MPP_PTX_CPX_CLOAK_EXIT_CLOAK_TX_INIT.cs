/*
 * Runs the MPP test in which the transmitter enters and then exits cloak, and checks the exit
 * sequence in the captured packet log. Data is captured only when the declaration lists "PTx
 * Initiated" cloaking and supportATNCloaking is set. ValidateSubtest first checks entry:
 * negotiation phase, DSR/Poll, and a non-tester cloak request. It then uses the firmware
 * cloak-exit assertion to pick the protocol start/finalization phase that holds the exit
 * handshake. There it checks the ATN response, the report[PRx ID] and GET[PTx XID] exchanges, the
 * following power transfer phase and the t_atn gap, adding each sub-result as it is reached.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Cloak_Phase_Test
{
    /// <summary>
    /// Implements iTestCase. The public setters let the tester connection, the test details and the
    /// capture list be replaced before ExecuteTestcase and ValidateTest run.
    /// </summary>
    public class TD_1_10_5_6_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TX_INIT : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_1_10_5_6_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TX_INIT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty, so ValidateTest adds nothing until ExecuteTestcase has stored
            // a capture.
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }        

        public bool ExecuteTestcase()
        {
            bool ret = false;
            // All three conditions must hold. A null cloaking list makes the first comparison
            // false, so the test is marked NotTested.
            if (QIHelper.qIConfiguration.cloaking?.Count > 0 && QIHelper.qIConfiguration.cloaking.Contains("PTx Initiated") && QIHelper.qIConfiguration.supportATNCloaking)
            {
                // The service is started and stopped even when the case is not selected; only the
                // capture depends on m_IsSelected.
                this.ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    //Create Test case on NPP page
                    var coilType = CoilType.TxCoil5_1v1;
                    this.ObjComm.startTestCase_MPP(6, coilType, MPP_TestCase_Phase.Cloak_Phase);
                    this.ObjComm.Pol_UserInteractions(TestAction.BlackBoxPowerOn, CoilType.NPP_Coil, true);
                    this.ObjComm.Pol_UserInteractions(TestAction.SendPing, coilType, true);
                    // The messages are collected only after this wait. The capture is tagged with
                    // the coil used for startTestCase_MPP and the ping.
                    this.ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Request, coilType));
                }
                this.ObjComm.Stop_Service(testCase.TestId);

            }
            else
            {
                this.testObj.TestResultObject.UpdateTestDesc("This test case supports PTx-initiated cloak and sending ATN under cloak conditions. Please update the self-declaration form and rerun.", -1);
                this.testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
            }
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            // Only the first capture is checked.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return ret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            // Only the sub-results reached are added. If the cloak-exit assertion is missing, for
            // example, only the cloak entry result and the exit result are reported.
            var v_ptresult = new QITestResult("TD_1_10_5_5 : Verify 360khz PT phase", 1);
            var v_cloakresult = new QITestResult("TD_1_10_5_5 : Verify PTx FSK Cloak", 2);
            var v_cloakexit_resp = new QITestResult("TD_1_10_5_6 : Verify cloak exit FSK-ATN response", 3);
            var v_prx_rpt_resp = new QITestResult("TD_1_10_5_6 : Verify PRx report and its response", 4);
            var v_prx_getxid_resp = new QITestResult("TD_1_10_5_6 : Verify PRx GET[PTX-XID] and its response", 5);
            var v_cloakexitpt_resp = new QITestResult("TD_1_10_5_6 : Verify PT phase after cloak Exit", 5);
            var v_t_atn_res = new QITestResult("TD_1_10_5_6 : Verify DSR/POLL packet and t_atn", 5);
            try
            {
                var Ptphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (Ptphase != null)
                {
                    // Unlike the cloak request search below, this DSR/Poll may come from either
                    // side, because there is no IsTesterMsg filter.
                    QIMsg DSR_Poll = Ptphase.qIMsgs.Find(x => x.msgType == MsgType.MtpMsgsPBidsInfo && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Is_DSR_POLL) != null);
                    if (DSR_Poll != null)
                    {
                        // Only a cloak request not sent by the tester, with a message index after
                        // the DSR/Poll, counts as the entry.
                        QIMsg cloakseq = QiPktData.qIMsgs.Find(x => x.iMsgInd > DSR_Poll.iMsgInd && x.msgType == MsgType.MtpMsgCloakRequest && !x.IsTesterMsg);
                        if (cloakseq != null)
                        {
                            v_cloakresult.UpdateTestResult(cloakseq.msgType == MsgType.MtpMsgCloakRequest ? TestResult.PASS : TestResult.FAIL);
                            if (v_cloakresult.TestResult == TestResult.FAIL)
                                v_cloakresult.UpdateTestDesc("PTx cloak packet was not found", -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_cloakresult, cloakseq);
                            testobj.AddTest(v_cloakresult, true);

                            // The exit point comes from the firmware assertion list, not the
                            // packet list. Its iMsgInd is then compared with packet indices to
                            // choose phases.
                            var cloakEXIT = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.FW_CloakExit);
                            if (cloakEXIT != null)
                            {
                                // Keeps each ProtocolStartFinalizationPhase that has at least one
                                // message indexed before the exit assertion. With the exit at 400,
                                // a phase holding messages 350 to 420 qualifies, and one starting
                                // at 401 does not.
                                var _cloak_ptphase = QiPktData.QIPhaseControl.FindAll(x => x.qIMsgs.Find(y => y.iMsgInd < cloakEXIT.iMsgInd) != null && x.PhaseType == Phase_Type.ProtocolStartFinalizationPhase);
                                if (_cloak_ptphase.Count > 0)
                                {
                                    QIMsg v_cloakexitresp = null, atn_msg = null;
                                    // Candidates are scanned in order until one holds both a
                                    // non-data command and a cloak request. The break then ends
                                    // the loop whether or not an ATN response was found, so only
                                    // that one phase is evaluated.
                                    foreach (var cloak in _cloak_ptphase)
                                    {
                                        var cloakResponse = cloak.qIMsgs.Find(x => x.msgType == (MsgType)MtpMsgType.MtpMsgNonDataCommand);
                                        atn_msg = cloak.qIMsgs.Find(x => x.msgType == MsgType.MtpMsgCloakRequest);
                                        if (atn_msg != null && cloakResponse != null)
                                        {
                                            // The response to the cloak request is looked up
                                            // through its ATN decoding. It passes only when the
                                            // response is TxFSKDone.
                                            v_cloakexitresp = ObjComm.obj_MPPhelper.GetQImessageResponse(cloak.qIMsgs, atn_msg, MsgDecodedEnum.Is_ATN);
                                            if (v_cloakexitresp != null)
                                            {
                                                v_cloakexit_resp.UpdateTestResult(v_cloakexitresp.msgType == MsgType.TxFSKDone ? TestResult.PASS : TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_cloakexit_resp, v_cloakexitresp);
                                                testobj.AddTest(v_cloakexit_resp, true);
                                                // The report[PRx ID] is searched among the non-data
                                                // commands of the same phase. A missing response to
                                                // it is a FAIL mapped onto the request itself. A
                                                // response passes only when it is
                                                // MtpMsgControlError.
                                                var report_PRx_ID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(cloak.qIMsgs, (MsgType)MtpMsgType.MtpMsgNonDataCommand, MsgDecodedEnum.Is_ReportPrxID, 2);
                                                if (report_PRx_ID != null)
                                                {
                                                    var report_PRx_ID_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(cloak.qIMsgs, report_PRx_ID, MsgDecodedEnum.Is_ATN);
                                                    if (report_PRx_ID_Resp != null)
                                                    {
                                                        v_prx_rpt_resp.UpdateTestResult(report_PRx_ID_Resp.msgType == MsgType.MtpMsgControlError ? TestResult.PASS : TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_prx_rpt_resp, report_PRx_ID_Resp, "Response for report[PRx ID] packet at " + report_PRx_ID_Resp.dStartTime.FormatTime(Units.MILLI));
                                                    }
                                                    else
                                                    {
                                                        v_prx_rpt_resp.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_prx_rpt_resp, report_PRx_ID, "Response for report[PRx ID] packet was not found, verify setup and rerun");
                                                    }
                                                    testobj.AddTest(v_prx_rpt_resp, true);

                                                    // GET[PTx XID] is looked up among command packets of
                                                    // the same phase. Its response is kept outside this
                                                    // block because the t_atn measurement below starts
                                                    // from it.
                                                    var get_PRx_ID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(cloak.qIMsgs, (MsgType)MtpMsgType.MtpMsgCommand, MsgDecodedEnum.Is_GetPTxID, 0);
                                                    QIMsg get_PRx_ID_Resp = null;
                                                    if (get_PRx_ID != null)
                                                    {
                                                        get_PRx_ID_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(cloak.qIMsgs, get_PRx_ID, MsgDecodedEnum.Is_ATN);
                                                        if (get_PRx_ID_Resp != null)
                                                        {
                                                            // A response passes only when it is MtpMsgData. A
                                                            // missing response is a FAIL mapped onto the
                                                            // request.
                                                            v_prx_getxid_resp.UpdateTestResult(get_PRx_ID_Resp.msgType == MsgType.MtpMsgData ? TestResult.PASS : TestResult.FAIL);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_prx_getxid_resp, get_PRx_ID_Resp, "Response for GET[PTx XID] packet at " + get_PRx_ID_Resp.dStartTime.FormatTime(Units.MILLI));
                                                        }
                                                        else
                                                        {
                                                            v_prx_getxid_resp.UpdateTestResult(TestResult.FAIL);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_prx_getxid_resp, get_PRx_ID, "Response for GET[PTx XID] packet was not found, verify setup and rerun");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        v_prx_getxid_resp.UpdateTestResult(TestResult.NotTested);
                                                        // First and Last cannot fail here, because this
                                                        // phase already holds the cloak request. The
                                                        // NotTested entry spans the whole phase, from its
                                                        // first message start to its last message stop.
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_prx_getxid_resp, cloak.qIMsgs.First().GlobalPktIndex, cloak.qIMsgs.First().dStartTime, cloak.qIMsgs.Last().dStopTime, "GET[PTx XID] packet was not found, verify setup and rerun");
                                                    }
                                                    testobj.AddTest(v_prx_getxid_resp, true);
                                                    // Takes the first negotiation phase after the cloak
                                                    // phase that contains an MPP_PowerTransfer packet.
                                                    var afterCloak_Mpp_Ptphase = QiPktData.QIPhaseControl.Find(x => x.index > cloak.index && x.PhaseType == Phase_Type.Negotiation_phase && x.qIMsgs.Find(y => y.msgType == MsgType.MPP_PowerTransfer) != null);
                                                    if (afterCloak_Mpp_Ptphase != null)
                                                    {
                                                        // Looks for a calibration phase with
                                                        // MtpMsgCalibrationIBegin strictly between the cloak
                                                        // phase and that power transfer phase.
                                                        var calokchange_Mpp_Ptphase = QiPktData.QIPhaseControl.Find(x => x.index > cloak.index && x.index < afterCloak_Mpp_Ptphase.index && x.PhaseType == Phase_Type.TxCalibrationPhase && x.qIMsgs.Find(y => y.msgType == MsgType.MtpMsgCalibrationIBegin) != null);
                                                        v_cloakexitpt_resp.UpdateTestResult(calokchange_Mpp_Ptphase == null ? TestResult.PASS : TestResult.FAIL); //MTP Calibartion start means power signal is change from 281 khz to 246 - 300khz
                                                        // The result is mapped to the calibration phase's
                                                        // first message when one exists (FAIL), otherwise to
                                                        // the power transfer phase's first message (PASS).
                                                        var _firstMsg = calokchange_Mpp_Ptphase != null ? calokchange_Mpp_Ptphase.qIMsgs.First() : afterCloak_Mpp_Ptphase.qIMsgs.First();
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_cloakexitpt_resp, _firstMsg, (v_cloakexitpt_resp.TestResult == TestResult.PASS) ? "PTx entered in to PT phase without removal of power signal" : "Power signal is removed after cloak exit sequence" ?? "");
                                                        var PT_DSR_Poll = ObjComm.obj_MPPhelper.GetExpectedQIMessage(afterCloak_Mpp_Ptphase.qIMsgs, MsgType.MtpMsgsPBidsInfo, MsgDecodedEnum.Is_DSR_POLL);
                                                        if (PT_DSR_Poll != null)
                                                        {
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_t_atn_res, PT_DSR_Poll, "DSR/POLL packet found in protocol sequence at " + PT_DSR_Poll.dStartTime.FormatTime(Units.MILLI));
                                                            if (get_PRx_ID_Resp != null)
                                                            {
                                                                // t_atn is the DSR/Poll start minus the GET response
                                                                // stop, reported in seconds. A response ending at
                                                                // 2.100 and a DSR/Poll at 2.450 gives 0.35, which is
                                                                // a PASS. A DSR/Poll at 2.700 gives 0.6, which is
                                                                // NotTested rather than FAIL. The message rounds the
                                                                // value to four places.
                                                                var t_atn = PT_DSR_Poll.dStartTime - get_PRx_ID_Resp.dStopTime;
                                                                if (t_atn <= 0.5)
                                                                    v_t_atn_res.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    v_t_atn_res.UpdateTestResult(TestResult.NotTested);
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_t_atn_res, PT_DSR_Poll.GlobalPktIndex, PT_DSR_Poll.dStartTime, get_PRx_ID_Resp.dStopTime, $"Measured t_atn is: {System.Math.Round(t_atn, 4)}S");
                                                            }
                                                            else
                                                            {
                                                                // Without a GET[PTx XID] response there is no start
                                                                // point, so t_atn is left NotTested even though a
                                                                // DSR/Poll was found.
                                                                v_t_atn_res.UpdateTestDesc("Unable to measure t_atn, verify setup an rerun", -1);
                                                                v_t_atn_res.UpdateTestResult(TestResult.NotTested);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            v_t_atn_res.UpdateTestDesc("DSR/Poll packet was not found after cloak exit, verify setup an rerun", -1);
                                                            v_t_atn_res.UpdateTestResult(TestResult.NotTested);
                                                        }
                                                        // The t_atn result is added only on this branch.
                                                        // When no power transfer phase follows, it never
                                                        // appears.
                                                        testobj.AddTest(v_t_atn_res, true);
                                                    }
                                                    else
                                                    {
                                                        // A missing power transfer phase after the exit
                                                        // counts as FAIL, not NotTested.
                                                        v_cloakexitpt_resp.UpdateTestDesc("Power transfer phase was not found, verify setup an rerun", -1);
                                                        v_cloakexitpt_resp.UpdateTestResult(TestResult.FAIL);
                                                    }
                                                    testobj.AddTest(v_cloakexitpt_resp, true);
                                                }
                                                else
                                                {
                                                    // Without report[PRx ID], the GET, power transfer
                                                    // and t_atn checks are all skipped for this phase.
                                                    // The NotTested entry spans the whole phase.
                                                    v_prx_rpt_resp.UpdateTestResult(TestResult.NotTested);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_prx_rpt_resp, cloak.qIMsgs.First().GlobalPktIndex, cloak.qIMsgs.First().dStartTime, cloak.qIMsgs.Last().dStopTime, "Report[PRx ID] packet was not found, verify setup and rerun");
                                                    testobj.AddTest(v_prx_rpt_resp, true);
                                                }
                                            }
                                            break;
                                        }

                                    }
                                    // Reached when the loop never set the exit result, either
                                    // because no phase held both packets or because no ATN
                                    // response was found. The mapping falls back through the
                                    // response, the cloak request from the last phase examined,
                                    // and then the first message of the first candidate phase.
                                    // Index [0] is guarded by the Count check above.
                                    if (v_cloakexit_resp.TestResult != TestResult.PASS && v_cloakexit_resp.TestResult != TestResult.FAIL && v_cloakexit_resp.TestResult != TestResult.NotTested)
                                    {
                                        v_cloakexit_resp.UpdateTestResult(TestResult.NotTested);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(v_cloakexit_resp, v_cloakexitresp ?? (atn_msg ?? _cloak_ptphase[0].qIMsgs.First()), "FSK ATN response was not found from PTX to initiate cloak exit");
                                        testobj.AddTest(v_cloakexit_resp, true);
                                    }
                                }
                                else
                                {
                                    // This branch covers an exit assertion with no qualifying
                                    // finalization phase. The next else covers no exit assertion
                                    // at all, and both give the same NotTested text.
                                    v_cloakexit_resp.UpdateTestResult(TestResult.NotTested);
                                    v_cloakexit_resp.UpdateTestDesc("CLOAK EXIT sequence was not found, verify setup and rerun", -1);
                                    testobj.AddTest(v_cloakexit_resp, true);
                                }
                            }
                            else
                            {
                                v_cloakexit_resp.UpdateTestResult(TestResult.NotTested);
                                v_cloakexit_resp.UpdateTestDesc("CLOAK EXIT sequence was not found, verify setup and rerun", -1);
                                testobj.AddTest(v_cloakexit_resp, true);
                            }
                        }
                        else
                        {
                            v_cloakresult.UpdateTestResult(TestResult.NotTested);
                            v_cloakresult.UpdateTestDesc("PTX initiated CLOAK packet was not found, verify setup and rerun", -1);
                            testobj.AddTest(v_cloakresult, true);
                        }
                    }
                    else
                    {
                        v_cloakresult.UpdateTestResult(TestResult.NotTested);
                        v_cloakresult.UpdateTestDesc("DSR/POll packet was not found, verify setup and rerun", -1);
                        testobj.AddTest(v_cloakresult, true);
                    }
                }
                else
                {
                    v_ptresult.UpdateTestDesc("PT phase was not found, verify & rerun", -1);
                    v_ptresult.UpdateTestResult(TestResult.NotTested);
                    testobj.AddTest(v_ptresult, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so sub-results added before the
                // failure stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_8_5_7_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TX_INIT --> ValidateSubtest()" + ex);
            }
            return ret;
        }
    }
}
