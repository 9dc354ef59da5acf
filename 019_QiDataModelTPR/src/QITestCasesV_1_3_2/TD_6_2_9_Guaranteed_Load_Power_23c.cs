/*
 * Drives one guaranteed-load-power test on the TPRc_1 coil and grades the captured traffic.
 * ExecuteTestcase starts the tester service, runs the test and the coupling prompts, and waits for
 * the five-step checklist built by AddStatusMsgs_C. It stores the captured messages as one
 * QIvalidationhelper in the shared list. ValidateTest must therefore run after ExecuteTestcase; it
 * hands the first stored helper to ValidateSubtest3. That method checks communication at Vr 4.2 V,
 * finds the 64, 32, 16 and 10 ohm load switches in that order, checks control error runs around
 * each switch, and measures rectified voltage after the 10 ohm load, with the two public helpers
 * at the end selecting packets.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2 {
    class TD_6_2_9_Guaranteed_Load_Power_23c : iTestCase {
        /// <summary>
        /// Every tester call goes through this object: start and stop of the service, prompts,
        /// capture, and the objhelper lookups used in validation. The constructor fills it, and the
        /// property can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest runs, because both read TestId and
        /// TestResultObject from it without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, and ValidateTest only ever reads
        /// index 0, so a second run on the same instance leaves the first capture as the one
        /// graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_6_2_9_Guaranteed_Load_Power_23c() {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected. Only
        /// a selected test drives the hardware and adds a capture to qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase() {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // An unselected test adds nothing, so the list stays empty and ValidateTest later
            // marks the result Invalid.
            if (testCase.TestResultObject.m_IsSelected) {
                ObjComm.StartTestCase_V_1_3(9, CoilType.TPRc_1, SectionID.di, false, true, null, false, -1);
                // The two coupling prompts are issued in this order before capture begins: reduce
                // for TPRa_1, then increase for TPRc_1.
                ObjComm.Pol_UserInteractions(TestAction.ReducetheCoupling, CoilType.TPRa_1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.IncrementtheCoupling, CoilType.TPRc_1, true, true);
                // Blocks until the checklist from AddStatusMsgs_C is satisfied or the five-minute
                // timing parameter runs out. Getupdatedmsgs then returns whatever was captured,
                // complete or not.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_C());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMMONGROUP, CoilType.TPRc_1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bResult;
        }

        /// <summary>
        /// Grading needs at least one capture. With none, the result becomes Invalid with a setup
        /// hint and no subtests are added.
        /// </summary>
        public bool ValidateTest() {
            bool bResult = false;
            if (qIvalidationhelpers.Count > 0) {
                ValidateSubtest3(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Hands the result object's own current TestResult back to UpdateTestResult after
                // ValidateSubtest3 has added its entries.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bResult;
        }
        /// <summary>
        /// Builds eleven numbered result entries but adds them to testobj in the order they are
        /// resolved, not by number. The load entries 2–5 come first, then the control error entries
        /// 7–10 together, then 6 and 11. If communication fails, only entry 1 is added. If no phase
        /// packets are found, nothing after entry 1 is added. A missing load switch makes the later
        /// entries that depend on it Invalid rather than stopping the run.
        /// </summary>
        public bool ValidateSubtest3(QITestResult testobj, QIvalidationhelper QiPktData) {
            bool bResult = false;
            QITestResult _eTCommunication = new QITestResult("TD 6_2_9_23(c) : Establish Communication with BSUT and Regulate Vr(4.2V) ", 1);
            QITestResult _eSetload64ohms = new QITestResult("TD 6_2_9_23(c) : Set TPR to 64ohms Load", 2);
            QITestResult _eSetload32ohms = new QITestResult("TD 6_2_9_23(c) : Set TPR to 32ohms Load", 3);
            QITestResult _eSetload16ohms = new QITestResult("TD 6_2_9_23(c) : Set TPR to 16ohms Load", 4);
            QITestResult _eSetload10ohms = new QITestResult("TD 6_2_9_23(c) : Set TPR to 10ohms Load", 5);
            QITestResult _eMeasuredload10ohms = new QITestResult("TD 6_2_9_23(c) : Measure rectified voltage Vr", 6);
            QITestResult _eCheckCEbetvween64and32 = new QITestResult("TD 6_2_9_23(c) : Verify control error packets", 7);
            QITestResult _eCheckCEbetvween32and16 = new QITestResult("TD 6_2_9_23(c) : Verify control error packets", 8);
            QITestResult _eCheckCEbetvween16and10 = new QITestResult("TD 6_2_9_23(c) : Verify control error packets", 9);
            QITestResult _eCheckCEbetvween10andNextPwrTran = new QITestResult("TD 6_2_9_23(c) : Verify control error packets", 10);
            QITestResult _eCheckafter10ohmsapplied = new QITestResult("TD 6_2_9_23(c) : Verify control error packets after applying 10 ohms Load", 11);
            #region Test 1: RA Subtest1
            // Entry 1 is filled by ValidateBSUT_PTC, which gets the phase-control capture, the 4.2
            // V target and the value 2. On false, the else branch at the end marks it Invalid and
            // skips every other check.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(_eTCommunication, QiPktData.QIPhaseControl, 4.2, 2)) {
                testobj.AddTest(_eTCommunication, true);
                // Picks the packets that every later lookup works on; the arguments 10 and 120 are
                // passed through as given. An empty result skips the whole load-switching region.
                List<iMsg> qigarenteedpowermsgs = ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 10, 120);
                #region TPR switching Load
                if (qigarenteedpowermsgs.Count > 0) {
                    // Keeps only QI-category messages, so the control error lookups around each
                    // load switch never see assertion messages.
                    List<QIMsg> qi = new List<QIMsg>();
                    foreach (iMsg msg in qigarenteedpowermsgs) {
                        if (msg.msgCategory == MsgCategory.QI)
                            qi.Add((QIMsg)msg);
                    }
                    // Load-switch events come from assertion messages. The 64 ohm search has no
                    // previous load, and each later GetloadMessage call passes the previous load,
                    // chaining 64, 32, 16, 10.
                    var asr = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.Assertion).Cast<AssersionMsg>().ToList();
                    AssersionMsg asr64ohms = ObjComm.objhelper.GetloadMessage(asr, 64, EloadMode.ResistiveLoad);
                    if (asr64ohms != null) {
                        _eSetload64ohms.UpdateTestResult(TestResult.PASS);
                        _eSetload64ohms.UpdateTestDesc("TPR_1C Switched its load to 64ohms at: " + StaticHelpers.FormatTime(asr64ohms.dStartTime, Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_eSetload64ohms, asr64ohms.GlobalPktIndex, asr64ohms.dStartTime, asr64ohms.dStopTime);
                        // Logs the load with the assertion's start time as text, so the
                        // measurement report holds one entry per load that was found.
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr64ohms.dStartTime.ToString(), "64", Measurement_Unit.Ohms, "None"));
                    }
                    else {
                        _eSetload64ohms.UpdateTestResult(TestResult.Invalid);
                        _eSetload64ohms.UpdateTestDesc("TPR_1C could not switched its load to 64ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(_eSetload64ohms, true);
                    if (asr64ohms != null) {
                        // Control error packets that started strictly before the 64 ohm switch; a
                        // packet starting at the same instant is left out.
                        var qibefore64 = qi.FindAll(x => (x.msgType == MsgType.Control_Error && x.dStartTime < asr64ohms.dStartTime));
                        // Asks for the longest consecutive run of control error values in {-1, 0,
                        // +1}, needing 10. The result can be null or shorter than 10, so both
                        // cases are handled separately below, each giving Invalid.
                        var ceforload = ObjComm.objhelper.GetMaxConsitiveCEVal(qibefore64, 10, new List<double> { -1, 0, 1 });
                        if (ceforload != null) {
                            if (ceforload.Count >= 10) {
                                _eCheckCEbetvween64and32.UpdateTestDesc("Sequence of Control Error packets with -1, 0, +1 sent before " + asr64ohms.MsgDesc);
                                _eCheckCEbetvween64and32.UpdateTestResult(TestResult.PASS);
                                // The pass window runs from the first run packet's start to the
                                // last run packet's stop, tied to the first packet's global index.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(_eCheckCEbetvween64and32, ceforload.First().GlobalPktIndex,
                                    ceforload.First().dStartTime, ceforload.Last().dStopTime);
                            }
                            else {
                                _eCheckCEbetvween64and32.UpdateTestDesc("Control Error packets with -1, 0, +1 count before " + asr64ohms.MsgDesc + " load is less than 10");
                                _eCheckCEbetvween64and32.UpdateTestResult(TestResult.Invalid);
                                // The failure is pinned to the 64 ohm assertion as a zero-length
                                // window at its start time.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(_eCheckCEbetvween64and32, asr64ohms.GlobalPktIndex,
                             asr64ohms.dStartTime, asr64ohms.dStartTime);
                            }

                        }
                        else {
                            _eCheckCEbetvween64and32.UpdateTestDesc("10 Control Error packets with -1, 0, +1 was not found before " + asr64ohms.MsgDesc);
                            _eCheckCEbetvween64and32.UpdateTestResult(TestResult.Invalid);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_eCheckCEbetvween64and32, asr64ohms.GlobalPktIndex,
                           asr64ohms.dStartTime, asr64ohms.dStartTime);
                        }
                    }
                    else {
                        _eCheckCEbetvween64and32.UpdateTestDesc("Load 64ohms was not applied");
                        _eCheckCEbetvween64and32.UpdateTestResult(TestResult.Invalid);
                    }
                    var asr32ohms = ObjComm.objhelper.GetloadMessage(asr, 32, EloadMode.ResistiveLoad, 64);
                    if (asr32ohms != null) {
                        _eSetload32ohms.UpdateTestResult(TestResult.PASS);
                        _eSetload32ohms.UpdateTestDesc("TPR_1C Switched its load to 32ohms at:" + StaticHelpers.FormatTime(asr32ohms.dStartTime, Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_eSetload32ohms, asr32ohms.GlobalPktIndex, asr32ohms.dStartTime, asr32ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr32ohms.dStartTime.ToString(), "32", Measurement_Unit.Ohms, "None"));
                    }
                    else {
                        _eSetload32ohms.UpdateTestResult(TestResult.Invalid);
                        _eSetload32ohms.UpdateTestDesc("TPR_1C could not switched its load to 32ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(_eSetload32ohms, true);
                    // Entry 8 covers the span from the 64 ohm assertion to the 32 ohm assertion.
                    // The text names whichever of the two was not found, checking 64 first.
                    if (asr64ohms != null) {
                        if (asr32ohms != null) {
                            ObjComm.objhelper.ValidateCEbetweenLoad(_eCheckCEbetvween32and16, qi, asr64ohms, asr32ohms);
                        }
                        else {
                            _eCheckCEbetvween32and16.UpdateTestDesc("Load 32ohms was not applied");
                            _eCheckCEbetvween32and16.UpdateTestResult(TestResult.Invalid);
                        }
                    }
                    else {
                        _eCheckCEbetvween32and16.UpdateTestDesc("Load 64ohms was not applied");
                        _eCheckCEbetvween32and16.UpdateTestResult(TestResult.Invalid);
                    }
                    var asr16ohms = ObjComm.objhelper.GetloadMessage(asr, 16, EloadMode.ResistiveLoad, 32);
                    if (asr16ohms != null) {
                        _eSetload16ohms.UpdateTestResult(TestResult.PASS);
                        _eSetload16ohms.UpdateTestDesc("TPR_1C Switched its load to 16ohms at:" + StaticHelpers.FormatTime(asr16ohms.dStartTime, Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_eSetload16ohms, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr16ohms.dStartTime.ToString(), "16", Measurement_Unit.Ohms, "None"));
                    }
                    else {
                        _eSetload16ohms.UpdateTestResult(TestResult.Invalid);
                        _eSetload16ohms.UpdateTestDesc("TPR_1C could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(_eSetload16ohms, true);
                    // Entry 9 covers the span from the 32 ohm assertion to the 16 ohm assertion,
                    // and needs both to have been found.
                    if (asr32ohms != null) {
                        if (asr16ohms != null) {
                            ObjComm.objhelper.ValidateCEbetweenLoad(_eCheckCEbetvween16and10, qi, asr32ohms, asr16ohms);
                        }
                        else {
                            _eCheckCEbetvween16and10.UpdateTestDesc("Load 16ohms was not applied");
                            _eCheckCEbetvween16and10.UpdateTestResult(TestResult.Invalid);
                        }
                    }
                    else {
                        _eCheckCEbetvween16and10.UpdateTestDesc("Load 32ohms was not applied");
                        _eCheckCEbetvween16and10.UpdateTestResult(TestResult.Invalid);
                    }
                    var asr10ohms = ObjComm.objhelper.GetloadMessage(asr, 10, EloadMode.ResistiveLoad, 16);
                    if (asr10ohms != null) {
                        _eSetload10ohms.UpdateTestResult(TestResult.PASS);
                        _eSetload10ohms.UpdateTestDesc("TPR_1C Switched its load to 10ohms at:" + StaticHelpers.FormatTime(asr10ohms.dStartTime, Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_eSetload10ohms, asr10ohms.GlobalPktIndex, asr10ohms.dStartTime, asr10ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr10ohms.dStartTime.ToString(), "10", Measurement_Unit.Ohms, "None"));
                    }
                    else {
                        _eSetload10ohms.UpdateTestResult(TestResult.Invalid);
                        _eSetload10ohms.UpdateTestDesc("TPR_1C could not switched its load to 10ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(_eSetload10ohms, true);
                    // Entry 10 covers the span from the 16 ohm assertion to the 10 ohm assertion.
                    // The span after 10 ohms is handled separately by entry 11.
                    if (asr16ohms != null) {
                        if (asr10ohms != null) {
                            ObjComm.objhelper.ValidateCEbetweenLoad(_eCheckCEbetvween10andNextPwrTran, qi, asr16ohms, asr10ohms);
                        }
                        else {
                            _eCheckCEbetvween10andNextPwrTran.UpdateTestDesc("Load 10ohms was not applied");
                            _eCheckCEbetvween10andNextPwrTran.UpdateTestResult(TestResult.Invalid);
                        }
                    }
                    else {
                        _eCheckCEbetvween10andNextPwrTran.UpdateTestDesc("Load 16ohms was not applied");
                        _eCheckCEbetvween10andNextPwrTran.UpdateTestResult(TestResult.Invalid);
                    }
                    // All four control error entries are added here, so any entry left unset by
                    // the branches above is still reported in its initial state.
                    testobj.AddTest(_eCheckCEbetvween64and32, true);
                    testobj.AddTest(_eCheckCEbetvween32and16, true);
                    testobj.AddTest(_eCheckCEbetvween16and10, true);
                    testobj.AddTest(_eCheckCEbetvween10andNextPwrTran, true);

                    // Holds the last voltage sampled. It stays 0 if no packet is sampled, and the
                    // code below reads 0 as "no measurement".
                    double dVLML = 0;
                    if (asr10ohms != null) {
                        // QI control error packets strictly after the 10 ohm switch and strictly
                        // before the stop time of the last captured message, so the final message
                        // itself is excluded.
                        var ceafter10ohmsApply = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QI && x.dStartTime > asr10ohms.dStartTime
                        && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.Control_Error);
                        // Fewer than 10 such packets cannot hold a run of 10, so entry 11 fails
                        // without a run search.
                        if (ceafter10ohmsApply.Count >= 10) {
                            var ceforload = ObjComm.objhelper.GetMaxConsitiveCEVal(ceafter10ohmsApply, 10, new List<double> { -1, 0, 1 });
                            if (ceforload != null) {
                                if (ceforload.Count >= 10) {
                                    // This window is tied to the index of the run's last packet,
                                    // while its span still runs from the first packet's start to
                                    // the last packet's stop.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(_eCheckafter10ohmsapplied, ceforload.Last().GlobalPktIndex,
                                       ceforload.First().dStartTime, ceforload.Last().dStopTime);
                                    _eCheckafter10ohmsapplied.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 10ohms");
                                    _eCheckafter10ohmsapplied.UpdateTestResult(TestResult.PASS);
                                    // Starts at the first captured message whose start time is at
                                    // or after the last run packet's start, and keeps only control
                                    // error packets valued -1, 0 or +1. These are the points where
                                    // voltage is sampled.
                                    var asqigarenteedpowermsgs = GetGarenteedpowerCEpakets(qigarenteedpowermsgs,
                                        Getindexofmsgaftertime(qigarenteedpowermsgs, ceforload.Last().dStartTime));
                                    QIMsg qILmn = null;
                                    for (int i = 0; i < asqigarenteedpowermsgs.Count; i++) {
                                        // Each packet is sampled with channel argument 2 at its
                                        // stop time plus 0.100 and window argument 0.020. The
                                        // first value inside 4.2 V ± 0.08 wins: a reading of 4.25
                                        // is accepted and stops the loop, while 4.30 moves on to
                                        // the next packet.
                                        dVLML = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (asqigarenteedpowermsgs[i].dStopTime + .100), .020);
                                        if (dVLML >= 4.12 && dVLML <= 4.28) {
                                            qILmn = asqigarenteedpowermsgs[i];
                                            break;
                                        }
                                    }
                                    // If no packets were collected, entry 6 gets no result or
                                    // description here but is still added below.
                                    if (asqigarenteedpowermsgs?.Count > 0) {
                                        if (qILmn == null) {
                                            // Without a match, dVLML holds the reading for the
                                            // last packet. A reading of exactly 0 is treated as
                                            // "unable to measure" and gives Invalid instead of
                                            // FAIL.
                                            if (dVLML != 0) {
                                                _eMeasuredload10ohms.UpdateTestResult(TestResult.FAIL);
                                                _eMeasuredload10ohms.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 4.2V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVLML, Units.VOLTS, 3) +
                                                  " Limits [4.12V ~ 4.28V]");
                                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", asqigarenteedpowermsgs.Last().dStartTime.ToString(), dVLML.ToString(), Measurement_Unit.Volt, "None"));
                                            }
                                            else {
                                                _eMeasuredload10ohms.UpdateTestResult(TestResult.Invalid);
                                                _eMeasuredload10ohms.UpdateTestDesc("Tester unable to measure rectified voltage");
                                            }
                                        }
                                        else {
                                            _eMeasuredload10ohms.UpdateTestResult(TestResult.PASS);
                                            // The time reported is the moment sampled, the
                                            // matching packet's stop time plus 0.100 s, while the
                                            // mapped window is the packet itself.
                                            _eMeasuredload10ohms.UpdateTestDesc("TPR regulated Rectified voltage Vr to 4.2V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(dVLML, Units.VOLTS, 3) + " Limits [4.12V ~ 4.28V], Measured time is: " + StaticHelpers.FormatTime(qILmn.dStopTime + .100, Units.SECONDS));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(_eMeasuredload10ohms, qILmn.GlobalPktIndex,
                                               qILmn.dStartTime, qILmn.dStopTime);
                                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", qILmn.dStartTime.ToString(), dVLML.ToString(), Measurement_Unit.Volt, "None"));
                                        }
                                    }
                                    testobj.AddTest(_eMeasuredload10ohms, true);
                                }
                                else {
                                    // A run of fewer than 10 matching packets after 10 ohms gives
                                    // FAIL. The voltage-limit text is reused for the null-run and
                                    // too-few-packets cases below.
                                    _eCheckafter10ohmsapplied.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]");
                                    _eCheckafter10ohmsapplied.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else {
                                _eCheckafter10ohmsapplied.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]");
                                _eCheckafter10ohmsapplied.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        else {
                            _eCheckafter10ohmsapplied.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]");
                            _eCheckafter10ohmsapplied.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else {
                        // Without a 10 ohm switch, nothing after it can be measured, so entry 11
                        // is Invalid and entry 6 is never added.
                        _eCheckafter10ohmsapplied.UpdateTestDesc("Tester failed to apply 10ohms");
                        _eCheckafter10ohmsapplied.UpdateTestResult(TestResult.Invalid);
                    }
                    testobj.AddTest(_eCheckafter10ohmsapplied, true);
                }
                #endregion
            }
            else {
                // The communication entry is added only here on failure; on success it was added
                // right after the check.
                _eTCommunication.UpdateTestResult(TestResult.Invalid);
                _eTCommunication.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 4.2V ");
                testobj.AddTest(_eTCommunication, true);
            }
             #endregion
            return bResult;
        }
        /// <summary>
        /// Scans from istartind to the end of the list. It returns QI control error packets whose
        /// decoded byte, read as two's complement, is -1, 0 or +1: 0xFF gives -1 and is kept, 0x02
        /// gives 2 and is dropped. A start index equal to Count gives an empty list. Any exception
        /// is swallowed, and the packets gathered so far are returned.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind) {
            List<QIMsg> qiMsgs = new List<QIMsg>();
            try {
                for (int i = istartind; i < msgs.Count; i++) {
                    QIMsg qIMsg = null;
                    if (msgs[i].msgCategory == MsgCategory.QI) {
                        qIMsg = (QIMsg)msgs[i];
                        if (qIMsg.msgType == MsgType.Control_Error) {
                            var controlerrElem = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ControlError);
                            if (controlerrElem != null) {
                                // The decoded value is cast to byte before the two's complement
                                // conversion, so only its low eight bits count.
                                int iparval = StaticHelpers.ConvertTwosComplementByteToInteger((byte)controlerrElem.ParamValue);
                                if (iparval == 0 || iparval == 1 || iparval == -1) {
                                    qiMsgs.Add(qIMsg);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) {
            }
            return qiMsgs;
        }
        /// <summary>
        /// Returns the index of the first message starting at or after dtime. It returns Count if
        /// none does, and 0 for an empty list. With start times 1.0, 2.0, 3.0: a dtime of 2.0 gives
        /// 1, and 5.0 gives 3. That makes the scan in GetGarenteedpowerCEpakets empty.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime) {
            int iInd = 0;
            if (msgs.Count > 0) {
                bool bfound = false;
                for (int i = 0; i < msgs.Count; i++) {
                    if (msgs[i].dStartTime >= dtime) {
                        iInd = i;
                        bfound = true;
                        break;
                    }
                }
                if (bfound == false)
                    iInd = msgs.Count;
            }
            return iInd;
        }
        /// <summary>
        /// Builds the checklist that waitforvalidMsgs waits on: a communication step and four load
        /// steps, numbered 1 to 5 to match the order ExecuteTestcase expects. The total of 5 passed
        /// to StatusMessage must stay equal to the number of elements if steps are added or
        /// removed.
        /// </summary>
        public StatusMessage AddStatusMsgs_C() {
            List<StatusMessageElement> messages = new List<StatusMessageElement>();

            // Step 1 watches control error traffic. It carries both a received and a not-received
            // text, so the operator is prompted to adjust the coil while it is outstanding.
            StatusMessageElement stsMsg_Validatecommunication = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Configuration);
            stsMsg_Validatecommunication.strReceivedExpData = "Tester established Communication with BSUT.";
            stsMsg_Validatecommunication.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            messages.Add(stsMsg_Validatecommunication);

            // Steps 2–5 watch received power messages with the expected load set in EloadinOhms:
            // 64, 32, 16, then 10 ohms, the same order the validation expects. They carry only a
            // received text.
            StatusMessageElement stsMsg_ReceiveguaranteedPower64 = new StatusMessageElement(MsgType.ReceivedPower, true, 2, MsgDecodedEnum.Configuration);
            stsMsg_ReceiveguaranteedPower64.EloadinOhms = 64;
            stsMsg_ReceiveguaranteedPower64.strReceivedExpData = "Tester draws Load of 64 ohms.";
            messages.Add(stsMsg_ReceiveguaranteedPower64);

            StatusMessageElement stsMsg_ReceiveguaranteedPower32 = new StatusMessageElement(MsgType.ReceivedPower, true, 3, MsgDecodedEnum.Configuration);
            stsMsg_ReceiveguaranteedPower32.EloadinOhms = 32;
            stsMsg_ReceiveguaranteedPower32.strReceivedExpData = "Tester draws Load of 32 ohms.";
            messages.Add(stsMsg_ReceiveguaranteedPower32);

            StatusMessageElement stsMsg_ReceiveguaranteedPower16 = new StatusMessageElement(MsgType.ReceivedPower, true, 4, MsgDecodedEnum.Configuration);
            stsMsg_ReceiveguaranteedPower16.EloadinOhms = 16;
            stsMsg_ReceiveguaranteedPower16.strReceivedExpData = "Tester draws Load of 16 ohms.";
            messages.Add(stsMsg_ReceiveguaranteedPower16);

            StatusMessageElement stsMsg_ReceiveguaranteedPower10 = new StatusMessageElement(MsgType.ReceivedPower, true, 5, MsgDecodedEnum.Configuration);
            stsMsg_ReceiveguaranteedPower10.EloadinOhms = 10;
            stsMsg_ReceiveguaranteedPower10.strReceivedExpData = "Tester draws Load of 10 ohms.";
            messages.Add(stsMsg_ReceiveguaranteedPower10);

            return new StatusMessage(messages, 5);
        }
    }
}
