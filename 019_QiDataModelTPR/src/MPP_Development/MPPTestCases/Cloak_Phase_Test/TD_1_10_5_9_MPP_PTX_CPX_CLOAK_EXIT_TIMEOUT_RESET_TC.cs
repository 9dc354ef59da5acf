/*
 * Runs a cloak-exit timeout test on a tester session and then grades the captured packet log.
 * ExecuteTestcase checks that the self-declared cloaking list contains "PRx Initiated". It then
 * runs the tester service and the operator prompts, and appends one snapshot of updated messages
 * to qIvalidationhelpers. ValidateTest reads only the first snapshot and passes it to
 * ValidateSubtest. That method walks the phases in a fixed order: power transfer anchor,
 * negotiation, cloak EOP, last cloak phase (report and XID), power transfer, then Null. It adds a
 * result row for each step it reaches, so ExecuteTestcase must run on the same instance before
 * validation.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Cloak_Phase_Test
{
    /// <summary>
    /// The framework reaches this test only through the iTestCase members. The same instance
    /// carries the captured data from ExecuteTestcase to ValidateTest through the _qivalidation
    /// list.
    /// </summary>
    public class TD_1_10_5_9_MPP_PTX_CPX_CLOAK_EXIT_TIMEOUT_RESET_TC : iTestCase
    {
        #region Properties/Variables
        /// <summary>
        /// The setter casts the incoming value to TestCaseDetails. Its TestResultObject receives
        /// the NA outcome from ExecuteTestcase and, through ValidateTest, every subtest row.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { this.testObj = (TestCaseDetails)value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// ExecuteTestcase appends one entry per selected run, and ValidateTest only ever reads
        /// index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = (List<QIvalidationhelper>)value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TD_1_10_5_9_MPP_PTX_CPX_CLOAK_EXIT_TIMEOUT_RESET_TC()
        {
            // The list starts empty, so ValidateTest adds no rows until ExecuteTestcase has stored
            // a capture.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Method to execute test case
        /// </summary>
        /// <returns>True/False</returns>
        public bool ExecuteTestcase()
        {
            bool RetVal = false;
            // The null-conditional Count makes a missing cloaking list compare as false, so
            // control goes to the NA branch instead of throwing. The list must be non-empty and
            // contain the exact entry "PRx Initiated".
            if (QIHelper.qIConfiguration.cloaking?.Count > 0 && QIHelper.qIConfiguration.cloaking.Contains("PRx Initiated"))
            {
                // The service is started before the selection check and stopped after it, so
                // Start_Service and Stop_Service stay paired even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // cType is used for starting the test, for the removal prompt and for the
                    // stored helper. The placement prompt passes the 55mm coil type instead.
                    CoilType cType = CoilType.CL_26_MPP_80mm;
                    // The sub-test ID taken from the enum here is the same value ValidateSubtest
                    // later uses to choose between the txce and pla timeout checks.
                    ObjComm.startTestCase_MPP(9, cType, MPP_TestCase_Phase.Negotiation_Rx, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                    // The operator prompts run in this order, placement and then removal. The
                    // message wait and snapshot below come after both.
                    ObjComm.Pol_UserInteractions(TestAction.PlacePRUnitOnCoilA1, CoilType.CL_27_MPP_55mm, true);
                    ObjComm.Pol_UserInteractions(TestAction.RemovePRUnit, cType, true);
                    // The wait uses the current firmware update count as its baseline. It has to
                    // finish before Getupdatedmsgs so the snapshot includes the traffic produced
                    // after removal.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // The snapshot is stored with subtest NONE and cType. This is the entry
                    // ValidateTest later reads at index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, cType));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // No helper is added on this path, so a later ValidateTest call finds an empty
                // list and leaves the NA result as the only outcome.
                testObj.TestResultObject.UpdateTestDesc("This test case requires the DUT to be capable of supporting cloak when the tester initiates it. Please update the self-declaration form and rerun");
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            return RetVal;
        }

        /// <summary>
        /// Method to Validate whole test object
        /// </summary>
        /// <returns>True/False</returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            // Only the first capture is validated. With an empty list (unselected test or
            // unsupported cloak) no rows are added.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return retVal;
        }

        /// <summary>
        /// Method to Validate Individual Subtest
        /// </summary>
        /// <returns>True/False</returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                // Each row is built up front with a title and a sequence number, but it reaches
                // the report only when a branch calls AddTest on it. Rows for steps after the
                // first missing packet or phase never appear.
                QITestResult ldramp = new QITestResult("TD_1_10_5_9 : Verify Power Transfer Phase", 1);
                QITestResult tchkCloak = new QITestResult("TD_1_10_5_9 : Verify SRQ/cloakl in negotiation phase", 7);
                QITestResult CloakEOP = new QITestResult("TD_1_10_5_9 : Verify PTx EOP packet with Cloak: Insufficient power", 2);
                QITestResult Cloak = new QITestResult("TD_1_10_5_9 : Verify 1 CLoak  Ping-tcloak cycle", 3);
                QITestResult CloakExit = new QITestResult("TD_1_10_5_9 : Verify Cloak exit", 4);
                QITestResult PTX_XID = new QITestResult("TD_1_10_5_9 : Verify GET[PT XID] & its response", 5);
                QITestResult MppPT = new QITestResult("TD_1_10_5_9 : Verify MPP_PT phase after cloak Exit", 6);
                // Sub-test ID 0 selects the txce_timeout check, with a 2.0–2.1 window and
                // QHidErrRxnoCloak as the post-cloak power transfer marker. Any other ID selects
                // tpla_timeout, with a 7.6–8.4 window and MPP_LDScan as the marker.
                int subTestId = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                QITestResult timeout;
                if (subTestId == 0)
                    timeout = new QITestResult("TD_1_10_5_9 : Verify Txce_timeout", 7);
                else
                    timeout = new QITestResult("TD_1_10_5_9 : Verify Pla_timeout", 7);
                // This is the anchor for everything below: an MPP power transfer phase containing
                // MPP_LDScan, searched from start index 0. Later searches use its index to look
                // only before or after it.
                QIPhaseControl qIPhase_PT_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, 0, 0, MsgType.MPP_LDScan);
                if (qIPhase_PT_360 != null)
                {
                    // A missing load-ramp-complete assertion only adds an NA note. It does not
                    // stop the remaining checks.
                    AssersionMsg assmsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType)(uint)FirmwareAssertions.AssertIDs.FWI_LoadRampComplete);
                    if (assmsg == null)
                    {
                        ldramp.UpdateTestDesc($"Load ramp not complete");
                        ldramp.UpdateTestResult(TestResult.NA);
                        testobj.AddTest(ldramp);
                    }
                    // FindLast, restricted to indexes below the anchor, picks the negotiation
                    // phase nearest before power transfer. Any earlier negotiation is ignored.
                    QIPhaseControl NegotiatePhase = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Negotiation_phase && x.index < qIPhase_PT_360.index);
                    if (NegotiatePhase != null)
                    {
                        QIMsg Sock = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegotiatePhase.qIMsgs, MsgType.QHidSrqsnegn, MsgDecodedEnum.TransferCloakDelay, 100);
                        if (Sock != null)
                        {
                            // The decoded delay must equal exactly 10, which the report text
                            // describes as 10000ms. Any other value gives NA rather than FAIL.
                            if (Sock.iMsgElements.GetMsgElement(MsgDecodedEnum.TransferCloakDelay).DecodedVal == 10)
                            {
                                QIMsg cAck = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiatePhase.qIMsgs, Sock, MsgDecodedEnum.TxPacketLogResponse);
                                if (cAck != null)
                                {
                                    // Finding a response is not enough: only an ACK passes, and
                                    // any other response type gives NA. The mapping ties the row
                                    // to the request packet.
                                    tchkCloak.UpdateTestResult(cAck.msgType == MsgType.PRxAckResponsePkt ? TestResult.PASS : TestResult.NA);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tchkCloak, Sock, $"SRQ/cloakl packet negotiate cloak delay value set to 10000ms");
                                }
                                else
                                {
                                    tchkCloak.UpdateTestDesc($"Response not found for SRQ/cloakl packet");
                                    tchkCloak.UpdateTestResult(TestResult.NA);
                                }
                            }
                            else
                            {
                                tchkCloak.UpdateTestDesc($"SRQ/cloakl packet negotiate cloak delay value not set to 10000ms");
                                tchkCloak.UpdateTestResult(TestResult.NA);
                            }
                        }
                        else
                        {
                            tchkCloak.UpdateTestDesc($"SRQ/cloakl packet was not found, verify setup and rerun");
                            tchkCloak.UpdateTestResult(TestResult.NA);
                        }
                    }
                    else
                    {
                        tchkCloak.UpdateTestDesc($"360KHz negotiation phase was not found, verify setup and rerun");
                        tchkCloak.UpdateTestResult(TestResult.NA);
                    }
                    // tchkCloak is added on every path inside the anchor branch, whether it passed
                    // or carries an NA description.
                    testobj.AddTest(tchkCloak);
                    // The cloak phase search starts from the anchor's index and requires an
                    // insufficient-power cloak EOP packet in the phase. If no such phase is found,
                    // only a CloakEOP NA row is added and validation goes no further.
                    QIPhaseControl qIPhase_Cloak = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Calibration, qIPhase_PT_360.index, 0, MsgType.QHidErrIinsfpwrCloak);
                    if (qIPhase_Cloak != null)
                    {
                        QIMsg Cloak_eop = qIPhase_Cloak.qIMsgs.Find(x => x.msgType == MsgType.QHidErrIinsfpwrCloak);
                        if (Cloak_eop != null)
                        {
                            QIMsgElement msgEle_Param = Cloak_eop.iMsgElements.GetMsgElement(MsgDecodedEnum.MsgEofReason);
                            if (msgEle_Param != null)
                            {
                                // An EOF reason parameter of 3 is the only value accepted as
                                // insufficient power. Any other value ends validation with an NA
                                // row.
                                if (msgEle_Param.ParamValue == 3)
                                {
                                    CloakEOP.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CloakEOP, Cloak_eop, $"EOP with Cloak reason:Insufficent power was found at {StaticHelpers.FormatTime(Cloak_eop.dStartTime, Units.mSec)}");
                                    testobj.AddTest(CloakEOP);
                                    // This collects every cloak calibration phase after the
                                    // anchor, and the last one is treated as the cloak exit. For
                                    // example, with cloak phases at indexes 5, 9 and 14, the
                                    // report, its response and the XID lookups all search phase
                                    // 14.
                                    List<QIPhaseControl> CloakPhases = QiPktData.QIPhaseControl.FindAll(x => x.index > qIPhase_PT_360.index && x.PhaseType == Phase_Type.Cloak_Calibration);
                                    if (CloakPhases.Count > 0)
                                    {
                                        // The Cloak row is added as PASS as soon as at least one
                                        // such phase exists. Cloak cycles are not counted further.
                                        Cloak.UpdateTestResult((CloakPhases.Count >= 1) ? TestResult.PASS : TestResult.NA);
                                        testobj.AddTest(Cloak);
                                        QIMsg CloakReportpkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(CloakPhases[CloakPhases.Count - 1], MsgType.QHidExtndrpt, 1);
                                        if (CloakReportpkt != null)
                                        {
                                            // The report's response is searched in the same last
                                            // cloak phase's messages, using the report packet as
                                            // the request.
                                            QIMsg cAckCloak = ObjComm.obj_MPPhelper.GetQImessageResponse(CloakPhases[CloakPhases.Count - 1].qIMsgs, CloakReportpkt, MsgDecodedEnum.TxPacketLogResponse);
                                            if (cAckCloak != null)
                                            {
                                                // Only an ACK to the report passes the cloak exit.
                                                // Any other response type gives NA, but the
                                                // remaining checks continue.
                                                CloakExit.UpdateTestResult(cAckCloak.msgType == MsgType.PRxAckResponsePkt ? TestResult.PASS : TestResult.NA);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CloakExit, cAckCloak, $"Response for Report Packet in cloakExit");
                                                testobj.AddTest(CloakExit);
                                                // The GET[PT XID] request is looked up in the last
                                                // cloak phase. The stop time of its response becomes
                                                // the starting point of the timeout measurement.
                                                QIMsg getXid = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(CloakPhases[CloakPhases.Count - 1].qIMsgs, MsgType.GetPtxXid, MsgDecodedEnum.HidField3, 0);
                                                if (getXid != null)
                                                {
                                                    QIMsg cAck_PTX_XID = ObjComm.obj_MPPhelper.GetQImessageResponse(CloakPhases[CloakPhases.Count - 1].qIMsgs, getXid, MsgDecodedEnum.TxPacketLogResponse);
                                                    if (cAck_PTX_XID != null)
                                                    {
                                                        // The response must be of type GetPtxXid_Response to
                                                        // pass. Any other type gives NA but still lets the
                                                        // timeout check run.
                                                        PTX_XID.UpdateTestResult(cAck_PTX_XID.msgType == MsgType.GetPtxXid_Response ? TestResult.PASS : TestResult.NA);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTX_XID, cAck_PTX_XID, $" PTx Extended_ID Response for Get_Request[PTX_XID]");
                                                        testobj.AddTest(PTX_XID);
                                                        MsgType msgId;
                                                        if (subTestId == 0)
                                                            msgId = MsgType.QHidErrRxnoCloak;
                                                        else
                                                            msgId = MsgType.MPP_LDScan;

                                                        // The power transfer phase is searched starting from
                                                        // the last cloak phase's index, identified by the
                                                        // marker message chosen from the sub-test ID.
                                                        QIPhaseControl MMPPT_Cloak = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, CloakPhases[CloakPhases.Count - 1].index, 0, msgId);
                                                        if (MMPPT_Cloak != null)
                                                        {

                                                            // The Null phase holding QHidAlgoNull is searched
                                                            // after that power transfer phase. If it is absent,
                                                            // the timeout row is marked FAIL and reported as no
                                                            // detach observed.
                                                            QIPhaseControl Null_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Null, MMPPT_Cloak.index, 0, MsgType.QHidAlgoNull);
                                                            if (Null_Phase != null)
                                                            {
                                                                QIMsg g1 = Null_Phase.qIMsgs.Find(x => x.msgType == MsgType.QHidAlgoNull);
                                                                // The timeout runs from the stop of the XID response
                                                                // to the stop of the null packet, in dStopTime's
                                                                // units, with limits quoted in seconds. For example,
                                                                // stops at 12.40 and 14.45 give 2.05, which lies
                                                                // inside the txce window and passes; a null stop of
                                                                // 14.55 gives 2.15 and fails.
                                                                double timedif = g1.dStopTime - cAck_PTX_XID.dStopTime;
                                                                if (subTestId == 0)
                                                                {
                                                                    // Both bounds are inclusive, so exactly 2.0 or 2.1
                                                                    // passes.
                                                                    timeout.UpdateTestResult((timedif >= 2.0 && timedif <= 2.100000) ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(timeout, cAck_PTX_XID.GlobalPktIndex, cAck_PTX_XID.dStopTime, g1.dStopTime, $"Measured txce_timeout is {StaticHelpers.FormatTime(timedif, Units.mSec)}, Limit [2 - 2.1]sec ");
                                                                }
                                                                else
                                                                {
                                                                    // The pla window is also inclusive: 7.6 and 8.4
                                                                    // pass, 8.0 passes, and 8.5 fails. The mapping
                                                                    // records both packet stop times together with the
                                                                    // response's global packet index.
                                                                    timeout.UpdateTestResult((timedif >= 7.6 && timedif <= 8.40000) ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(timeout, cAck_PTX_XID.GlobalPktIndex, cAck_PTX_XID.dStopTime, g1.dStopTime, $"Measured tpla_timeout is {StaticHelpers.FormatTime(timedif, Units.mSec)}, Limit [7.6 - 8.4]sec ");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                timeout.UpdateTestResult(TestResult.FAIL);
                                                                timeout.UpdateTestDesc($"Detach is not observed after MPP_Pt phase, verify & rerun");
                                                            }

                                                            // The timeout row is added whether it was measured
                                                            // or marked FAIL for the missing Null phase.
                                                            testobj.AddTest(timeout);
                                                        }
                                                        else
                                                        {
                                                            // When no power transfer phase follows the cloak
                                                            // exit, MppPT is reported as NA and the timeout row
                                                            // is never added.
                                                            MppPT.UpdateTestResult(TestResult.NA);
                                                            MppPT.UpdateTestDesc($"MPP_PT phase was not found after cloak exit sequence");
                                                            testobj.AddTest(MppPT);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A missing XID response stops validation here, so
                                                        // neither the power transfer nor the timeout check
                                                        // runs.
                                                        PTX_XID.UpdateTestResult(TestResult.NA);
                                                        PTX_XID.UpdateTestDesc($"Response for Get_Request[PTX_XID] packet was not found, verify setup and rerun");
                                                        testobj.AddTest(PTX_XID);
                                                    }
                                                }
                                                else
                                                {
                                                    PTX_XID.UpdateTestResult(TestResult.NA);
                                                    PTX_XID.UpdateTestDesc($"Get_Request[PTX_XID] packet was not found, verify setup and rerun");
                                                    testobj.AddTest(PTX_XID);
                                                }
                                            }
                                            else
                                            {
                                                CloakExit.UpdateTestResult(TestResult.NA);
                                                CloakExit.UpdateTestDesc($" Response for report packet was not found in cloak exit, verify setup and rerun");
                                                testobj.AddTest(CloakExit);
                                            }
                                        }
                                        else
                                        {
                                            // A missing report packet is graded FAIL, unlike the
                                            // NA used for missing responses or phases elsewhere in
                                            // this method.
                                            CloakExit.UpdateTestResult(TestResult.FAIL);
                                            CloakExit.UpdateTestDesc($"Report packet was not found in cloak phase, verify setup and rerun");
                                            testobj.AddTest(CloakExit);
                                        }
                                    }
                                    else
                                    {
                                        Cloak.UpdateTestResult(TestResult.NA);
                                        Cloak.UpdateTestDesc($"Insufficient Cloak Phase sequence");
                                        testobj.AddTest(Cloak);
                                    }
                                }
                                else
                                {
                                    CloakEOP.UpdateTestResult(TestResult.NA);
                                    CloakEOP.UpdateTestDesc($"EOP packet with Cloak reason: Insufficent power was not found, verify setup and rerun");
                                    testobj.AddTest(CloakEOP);
                                }

                            }
                            else
                            {
                                // This path is reached when the EOP packet exists but has no
                                // decoded EOF reason element.
                                CloakEOP.UpdateTestResult(TestResult.NA);
                                CloakEOP.UpdateTestDesc($"EOP packet was not found with Cloak reason: Insufficent power, verify setup and rerun");
                                testobj.AddTest(CloakEOP);
                            }
                        }
                        else
                        {
                            // The cloak phase was found, but its message list has no
                            // insufficient-power EOP packet.
                            CloakEOP.UpdateTestResult(TestResult.NA);
                            CloakEOP.UpdateTestDesc($"EOP packet was not found, verify setup and rerun");
                            testobj.AddTest(CloakEOP);
                        }
                    }
                    else
                    {
                        CloakEOP.UpdateTestResult(TestResult.NA);
                        CloakEOP.UpdateTestDesc($"Cloak Phase sequence was not found, verify setup and rerun");
                        testobj.AddTest(CloakEOP);
                    }
                }
                else
                {
                    // Without the anchor power transfer phase none of the later checks run, and
                    // the only row reported is ldramp as NA.
                    ldramp.UpdateTestResult(TestResult.NA);
                    ldramp.UpdateTestDesc($"360KHz sequence PT_phase was not found, verify setup and rerun");
                    testobj.AddTest(ldramp);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. Rows already added to testobj stay in the
                // report, and later steps are simply missing.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_8_5_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_NATURAL --> ValidateSubtest()" + ex.ToString());
            }
            return retVal;
        }
    }
}
