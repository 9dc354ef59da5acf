/*
 * Runs one MPP cloak test case on a tester, then grades the captured packet trace. ExecuteTestcase
 * starts the tester service and configures an MPP coil run with a short byte list. It then prompts
 * the operator to place the device and set up the transmitter, waits for messages and stores the
 * trace as a QIvalidationhelper. ValidateTest passes the first stored helper to ValidateSubtest,
 * which walks the trace's phases through nested lookups: cloak request delay, EOP reason, and
 * tTerminate and tCloak timings for each cloak phase. Each check adds sub-results to the test's
 * result object, so execution must come before validation.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_01 : iTestCase
    {
        /// <summary>
        /// Tester communication object that drives the run and, through obj_MPPhelper, searches the
        /// captured phases during validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase; ExecuteTestcase and ValidateTest both dereference it, so it
        /// must be set before either runs.
        /// </summary>
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        /// <summary>
        /// Captured traces: one helper is appended for each selected execution, and ValidateTest
        /// reads only the element at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// Starts with an empty trace list, so index 0 exists for ValidateTest only after a
        /// selected ExecuteTestcase.
        /// </summary>
        public TD_1_12_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_01()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is started and stopped whether or not the test is selected; an unselected
        /// test stores no trace. The return value is false on every path, and outcomes travel
        /// through the stored trace instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool b_Return = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type goes to the run setup, the setup prompt and the stored
                // helper, while the placement prompt names the Qi coil.
                AppFrameWork.CoilType test = AppFrameWork.CoilType.MPP_Coil;
                List<byte> qivalidationmessages = new List<byte>();
                qivalidationmessages.Add(0x18);
                qivalidationmessages.Add(0x02);
                ObjComm.startTestCase_MPP(0X01, test, AppFrameWork.MPP_TestCase_Phase.MPP_TD_Phase_9, true, true, qivalidationmessages);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Place_Dev_On_Coil, AppFrameWork.CoilType.QI_Coil, true, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.BPP_PTx_Setup_required, test, true, true);
                // The wait comes before Getupdatedmsgs, whose result becomes the trace graded
                // later by ValidateTest.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // This is the single helper ValidateTest reads; it carries the trace,
                // ComplianceSubtestEnum.NONE and the MPP coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, test));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return b_Return;
        }

        /// <summary>
        /// ExecuteTestcase must have run with the test selected. Otherwise the list is empty, and
        /// the index 0 access throws ArgumentOutOfRangeException, which is not caught here.
        /// Sub-results land in TestResultObject, and the return stays false.
        /// </summary>
        public bool ValidateTest()
        {
            bool b_Return = false;
            // validateing subtest 1
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return b_Return;
        }
        /// <summary>
        /// Grades one trace through nested lookups, each depending on the one before. A failed
        /// lookup records an Informative sub-result on the current check and skips every later
        /// check. Sub-results are added to testobj in order: SRQ delay, EOP reason, then tTerminate
        /// and tCloak results per cloak phase. Exceptions are logged and swallowed, and the return
        /// value stays false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool b_Return = false;
            // Sub-results 1 to 5 in report order; each is added to testobj only when its check is
            // reached.
            QITestResult clock1_test = new QITestResult("TD_1_12_1: Verify SRQ/cloakl delay", 1);
            QITestResult eop_test = new QITestResult("TD_1_12_1: Verify EOP packet with Cloak: Thermally constrained", 2);
            QITestResult powerRemoval_test = new QITestResult("TD_1_12_1: Verify PTx removes power signal after EOP/cloak", 3);
            QITestResult tterminate_test = new QITestResult("TD_1_12_1: Verify tTerminate", 4);
            QITestResult tCloak_test = new QITestResult("TD_1_12_1: Verify tCloak", 5);

            try
            {
                // Step 1 locates a CLOAK_PHASE_PWR phase containing a CLOAK_SRQ message; without
                // it nothing else is checked and sub-result 1 becomes Informative.
                QIPhaseControl qIPhase_CloakPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                                Phase_Type.CLOAK_PHASE_PWR, ExpectedmsginPhase: MsgType.CLOAK_SRQ);
                if (qIPhase_CloakPhase != null)
                {
                    QIMsg QIMSG_EOP = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_CloakPhase.qIMsgs, MsgType.DATA_SRQ, MsgDecodedEnum.FIXED_EOP_REASON, 245);
                    // If no matching request is found in that cloak phase, sub-result 1 is
                    // Informative with the "packet was not found" text.
                    if (QIMSG_EOP != null)
                    {
                        QIMsgElement qIMsgElement = QIMSG_EOP.iMsgElements.GetMsgElement(MsgDecodedEnum.FIXED_CE_RESIDUAL_CTRL_ERR_PKT1);
                        if (qIMsgElement != null)
                        {
                            // The decoded delay is compared in seconds: 0.5 here is what the
                            // result text reports as 500 ms.
                            double d_Delay = qIMsgElement.DecodedVal;
                            // Exact equality is used. A decoded 0.5 passes, while 0.49 or 0.51
                            // falls to the Informative "not set to 500ms" branch rather than FAIL.
                            if (d_Delay == 0.5)
                            {
                                clock1_test.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(clock1_test, QIMSG_EOP, "SRQ/Cloakl packet with 500ms delay configuration was found at " + StaticHelpers.FormatTime(QIMSG_EOP.dStartTime, Units.mS));
                                testobj.AddTest(clock1_test);
                                // Step 2 runs only after the delay passed: it looks for a
                                // CLOAK_PHASE_2 phase containing CLOAK_EPT. Failures from here
                                // until the timing loop are reported on sub-result 2.
                                QIPhaseControl qIPhase_cloakPhase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                                    Phase_Type.CLOAK_PHASE_2, ExpectedmsginPhase: MsgType.CLOAK_EPT);
                                if (qIPhase_cloakPhase1 != null)
                                {
                                    QIMsg eopmsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_cloakPhase1.qIMsgs, MsgType.DATA_EPT, MsgDecodedEnum.FIXED_EPT_REASON);
                                    if (eopmsg != null)
                                    {
                                        QIMsgElement qIMsgElement1 = eopmsg.iMsgElements.GetMsgElement(MsgDecodedEnum.FIXED_EPT_REASON);
                                        // A missing element or any reason code other than 0x02
                                        // gives an Informative result, not FAIL.
                                        if (qIMsgElement1 != null && qIMsgElement1.ParamValue == 0x02)
                                        {
                                            // EOP with cloak reason code as thermally constrained
                                            eop_test.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(eop_test, eopmsg, "EOP with Cloak:Thermally constrained was found at " + StaticHelpers.FormatTime(eopmsg.dStartTime, Units.mS));
                                            testobj.AddTest(eop_test);
                                            // Step 3 collects every CLOAK_PHASE_2 phase that holds
                                            // a DATA_EPT; each is paired with the next cloak phase
                                            // to time the gap after it.
                                            List<QIPhaseControl> qIPhase_CloakPhase_list = QiPktData.QIPhaseControl.FindAll(x => (x.PhaseType == Phase_Type.CLOAK_PHASE_2) && (x.qIMsgs.Find(y => (y.msgType == MsgType.DATA_EPT)) != null));
                                            QIMsg eop_pkt = null; QIMsg eopmsgnext = null;
                                            if (qIPhase_CloakPhase_list != null)
                                            {
                                                for (int i = 0; i < qIPhase_CloakPhase_list.Count; i++)
                                                {
                                                    // Fresh results on each pass mean every measured
                                                    // cloak phase adds its own tTerminate and tCloak
                                                    // entries, all with ids 4 and 5.
                                                    tterminate_test = new QITestResult("Verify tTerminate", 4);
                                                    tCloak_test = new QITestResult("Verify tCloak", 5);
                                                    if (qIPhase_CloakPhase_list[i].qIMsgs.Find(x => x.msgType == MsgType.DATA_EPT) != null)
                                                    {
                                                        eop_pkt = qIPhase_CloakPhase_list[i].qIMsgs.Find(x => x.msgType == MsgType.DATA_EPT);
                                                        // The response to the EPT may be absent. Its
                                                        // presence decides whether tTerminate is measured at
                                                        // all and whether tCloak starts from the response's
                                                        // end or from the EPT packet's own end.
                                                        eopmsgnext = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_CloakPhase_list[i].qIMsgs, eop_pkt, MsgDecodedEnum.QIFIXED_CEPT_CODE);
                                                        // Picks the first CLOAK_PHASE_2 in the list with a
                                                        // higher index. When none exists the loop stops, so
                                                        // the final cloak phase yields no timing results.
                                                        QIPhaseControl nextEOPPhase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.CLOAK_PHASE_2 && x.index > qIPhase_CloakPhase_list[i].index);
                                                        if (nextEOPPhase != null)
                                                        {
                                                            // The last EOP_PHASE before that next cloak phase
                                                            // supplies the BPP_PKT5 whose start closes the
                                                            // tCloak interval. If there is no such phase, the
                                                            // loop also ends.
                                                            QIPhaseControl prevEOPPhase = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.EOP_PHASE && x.index < nextEOPPhase.index);
                                                            if (prevEOPPhase != null)
                                                            {
                                                                QIMsg datarecvnext = prevEOPPhase.qIMsgs.Find(y => y.msgType == MsgType.BPP_PKT5);
                                                                double dt = -1;
                                                                if (eopmsgnext != null)
                                                                {
                                                                    //Get tTerminate
                                                                    QIPhaseControl qIPhase_Ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                                                                        Phase_Type.Ping_Phase, qIPhase_CloakPhase_list[i].index, ExpectedmsginPhase: MsgType.SI_PKT1);
                                                                    if (qIPhase_Ping != null)
                                                                    {
                                                                        QIMsg piMsg = qIPhase_Ping.qIMsgs.Find(x => x.msgType == MsgType.SI_PKT1);
                                                                        // tTerminate runs from the EPT response's end to the
                                                                        // SI_PKT1 start, in seconds. For example, a response
                                                                        // ending at 1.200 and SI_PKT1 starting at 1.225
                                                                        // gives 0.025, within the 0.028 (28 ms) limit. A
                                                                        // start at 1.230 gives 0.030 and fails.
                                                                        double dTerminate = piMsg.dStartTime - eopmsgnext.dStopTime;
                                                                        if (dTerminate <= 0.028)
                                                                            tterminate_test.UpdateTestResult(TestResult.PASS);
                                                                        else
                                                                            tterminate_test.UpdateTestResult(TestResult.FAIL);
                                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tterminate_test, piMsg.GlobalPktIndex, eopmsgnext.dStopTime, piMsg.dStartTime,
                                                                            "Measured tTerminate at " + StaticHelpers.FormatTime(piMsg.dStartTime, Units.mS) +
                                                                            " is " + StaticHelpers.FormatTime(dTerminate, Units.mS));
                                                                        testobj.AddTest(tterminate_test);
                                                                    }
                                                                    else
                                                                    {
                                                                        // A missing ping phase is reported as Informative,
                                                                        // not FAIL, and tCloak below is still measured.
                                                                        tterminate_test.UpdateTestResult(TestResult.Informative);
                                                                        tterminate_test.UpdateTestDesc("Detach after EOP/cloak was not found, Verify setup and rerun");
                                                                        testobj.AddTest(tterminate_test);
                                                                    }

                                                                    // Get tCloak
                                                                    if (datarecvnext != null)
                                                                    {
                                                                    // tCloak, from the EPT response's end to the
                                                                    // BPP_PKT5 start, must lie within 0.475 to 0.525 s,
                                                                    // which is 500 ms ± 25 ms. An end at 2.000 and a
                                                                    // next start at 2.510 give 0.510, a pass; a start at
                                                                    // 2.540 gives 0.540, a fail. Without BPP_PKT5 this
                                                                    // phase gets no tCloak result.
                                                                    dt = datarecvnext.dStartTime - eopmsgnext.dStopTime;
                                                                    if (dt >= 0.475 && dt <= 0.525)
                                                                        tCloak_test.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                        tCloak_test.UpdateTestResult(TestResult.FAIL);

                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tCloak_test, datarecvnext.GlobalPktIndex, eopmsgnext.dStopTime, datarecvnext.dStartTime,
                                                                        "Measured tCloak between EOP end time " + StaticHelpers.FormatTime(eopmsgnext.dStopTime, Units.mS) +
                                                                        " and next EOP start time " + StaticHelpers.FormatTime(datarecvnext.dStartTime, Units.mS) +
                                                                        " is " + StaticHelpers.FormatTime(dt, Units.mS));
                                                                    testobj.AddTest(tCloak_test);
                                                                    }
                                                                }
                                                                else if (datarecvnext != null)
                                                                {
                                                                    // Without an EPT response there is no tTerminate
                                                                    // result. tCloak is then measured from the EPT
                                                                    // packet's own end, using the same 0.475 to 0.525
                                                                    // window.
                                                                    dt = datarecvnext.dStartTime - eop_pkt.dStopTime;
                                                                    if (dt >= 0.475 && dt <= 0.525)
                                                                        tCloak_test.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                        tCloak_test.UpdateTestResult(TestResult.FAIL);

                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tCloak_test, datarecvnext.GlobalPktIndex, eop_pkt.dStopTime, datarecvnext.dStartTime,
                                                                        "Measured tCloak between EOP end time " + StaticHelpers.FormatTime(eop_pkt.dStopTime, Units.mS) +
                                                                        " and next EOP start time " + StaticHelpers.FormatTime(datarecvnext.dStartTime, Units.mS) +
                                                                        " is " + StaticHelpers.FormatTime(dt, Units.mS));
                                                                    testobj.AddTest(tCloak_test);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A missing earlier EOP phase ends the whole loop,
                                                                // not just this pass, so later cloak phases go
                                                                // unmeasured.
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            break;
                                                        }

                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                eop_test.UpdateTestResult(TestResult.Informative);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(eop_test, eopmsg, "Cloak phase EOP packets with expected count not found, verify setup and rerun");
                                                testobj.AddTest(eop_test);
                                            }
                                        }
                                        else
                                        {
                                            // Reason element missing or not 0x02: reported as
                                            // Informative, with the EPT message's start time in
                                            // the text.
                                            eop_test.UpdateTestResult(TestResult.Informative);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(eop_test, eopmsg, "EOP packet doesn't contains Cloak:Thermally constrained " + StaticHelpers.FormatTime(eopmsg.dStartTime, Units.mS) + " ");
                                            testobj.AddTest(eop_test);
                                        }

                                    }
                                    else
                                    {
                                        eop_test.UpdateTestResult(TestResult.Informative);
                                        // No EPT message with a reason element was found in the
                                        // cloak phase located above.
                                        eop_test.UpdateTestDesc("EOP with Cloak/Thermally constrained was not found, verify setup and rerun");
                                        testobj.AddTest(eop_test);
                                    }
                                }
                                else
                                {
                                    eop_test.UpdateTestResult(TestResult.Informative);
                                    // No CLOAK_PHASE_2 phase with CLOAK_EPT exists after the delay
                                    // check passed.
                                    eop_test.UpdateTestDesc("Cloak phase packets was not found, verify setup and rerun");
                                    testobj.AddTest(eop_test);
                                }

                            }
                            else
                            {
                                clock1_test.UpdateTestResult(TestResult.Informative);
                                clock1_test.UpdateTestDesc("cloak delay low value was not set to 500ms, Verify setup and rerun");
                                testobj.AddTest(clock1_test);
                            }
                        }
                        else
                        {
                            // The request exists but lacks the delay element; this is reported
                            // with the same text as a missing request.
                            clock1_test.UpdateTestResult(TestResult.Informative);
                            clock1_test.UpdateTestDesc("SRQ/cloak packet was not found, Verify setup and rerun");
                            testobj.AddTest(clock1_test);
                        }
                    }
                    else
                    {
                        clock1_test.UpdateTestResult(TestResult.Informative);
                        clock1_test.UpdateTestDesc("SRQ/cloak packet was not found, Verify setup and rerun");
                        testobj.AddTest(clock1_test);
                    }
                }
                else
                {
                    clock1_test.UpdateTestResult(TestResult.Informative);
                    // The first lookup failed, so no other sub-result is added for this trace.
                    clock1_test.UpdateTestDesc("Expected message sequence was not found, Verify setup and rerun");
                    testobj.AddTest(clock1_test);
                }
            }

            catch (Exception e)
            {
                // Logs the exception's ToString text through concatenation. Sub-results added
                // before the throw stay in testobj, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Compliance_DEBUG_LOG, "TD_1_8_5_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK --> ValidateSubtest()" + e);
            }
            return b_Return;
        }

    }

}
