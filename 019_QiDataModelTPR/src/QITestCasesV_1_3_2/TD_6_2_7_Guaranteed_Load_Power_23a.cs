/*
 * Runs a guaranteed-load-power test case against the BSUT and grades the captured traffic.
 * ExecuteTestcase starts the tester service, opens communication, requests a 16-ohm load, waits
 * for a list of expected status messages and stores one snapshot of the received messages in the
 * helper list. ValidateTest passes that snapshot to ValidateSubtest1. ValidateSubtest1 checks the
 * 4.2 V phase, finds the 16, 8 and 3.5 ohm load assertions in that order, checks control error
 * packets around each load step, and then samples the rectified voltage against a 4.12 V to 4.28 V
 * window. ExecuteTestcase must run before ValidateTest, because the helper list is the only data
 * passed between them.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase. Every check becomes a numbered QITestResult added to
    /// testCase.TestResultObject, and measured loads and voltages are appended to
    /// ObjComm.m_MeasurementObj.
    /// </summary>
    class TD_6_2_7_Guaranteed_Load_Power_23a : iTestCase
    {
        /// <summary>
        /// Set in the constructor from GetTesterCommCfgObject(false). Every tester call, helper
        /// call and measurement record goes through this object.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before ExecuteTestcase runs, because both that method
        /// and ValidateTest read TestId and TestResultObject from it.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase, and only when the case is selected. ValidateTest reads only
        /// element 0, so a second run without a new instance would leave older data at the front.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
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

        /// <summary>
        /// Creates an empty helper list, so ValidateTest reports TESTERROR rather than failing on
        /// null when ExecuteTestcase captured nothing.
        /// </summary>
        public TD_6_2_7_Guaranteed_Load_Power_23a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bResult = false;
            // Start_Service and Stop_Service bracket the whole method with the same test id.
            // Stop_Service runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // When the case is not selected, nothing is added to the helper list, and ValidateTest
            // later takes its TESTERROR branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Step 1: Initialization Steps
                ObjComm.StartTestCase_V_1_3(7, CoilType.TX, SectionID.TPRGuaranteedPower, false, true,null, false, -1, true,0,false,false,-1);
                //Step 2: Open Communication
                ObjComm.Pol_UserInteractions(TestAction.TPR_UI_EstablishCommunicationWithBSUT, CoilType.TX);
                // Only the 16-ohm load is requested here. The status list passed to the wait below
                // also lists 8 and 3.5 ohm load assertions, and ValidateSubtest1 looks for all
                // three.
                ObjComm.Pol_UserInteractions(TestAction.TPR_UI_DrawLoad_16ohms, CoilType.TX);
                //Polling received message
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_A());
                // Takes a single snapshot after the wait returns. ComplianceSubtestEnum.NONE is
                // used because this case has only one subtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TX));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bResult;
        }

        /// <summary>
        /// Validates only the first captured snapshot. An empty list means capture did not happen,
        /// and the whole case is marked TESTERROR with a rerun hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after ValidateSubtest1 has added its sub-results, and passes the object's
                // own current TestResult back into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TESTERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return bResult;
        }


        /// <summary>
        /// Builds nine results numbered 1 to 9 and adds them in this order: TR1, TR2, TR3, TR4, the
        /// three CEP checks, TR5, then the 3.5-ohm run check. If the 4.2 V check fails, only TR1 is
        /// added. If no packets are returned for the phase, only TR1 is added as well.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            QITestResult TR1 = new QITestResult("TD 6_2_7_23(a) : Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V) ", 1);
            QITestResult TR2 = new QITestResult("TD 6_2_7_23(a) : Set TPR to 16ohms_Load ", 2);
            QITestResult TR3 = new QITestResult("TD 6_2_7_23(a) : Set TPR to 8ohms Load", 3);
            QITestResult TR4 = new QITestResult("TD 6_2_7_23(a) : Set TPR to 3.5ohms Load", 4);
            QITestResult TR5 = new QITestResult("TD 6_2_7_23(a) : Measure rectified voltage Vr", 5);
            // The three CEP results share one description and differ only by number. They cover
            // the 16-ohm, 8-ohm and 3.5-ohm steps and are added together after TR4, whatever
            // branch set them.
            QITestResult TRMin10_1_0CEPSent_16ohmMode = new QITestResult("TD 6_2_7_23(a) : Verify control error packets", 6);
            QITestResult TRMin10_1_0CEPSent_8ohmMode = new QITestResult("TD 6_2_7_23(a) : Verify control error packets", 7);
            QITestResult TRMin10_1_0CEPSent_3_5ohmMode = new QITestResult("TD 6_2_7_23(a) : Verify control error packets", 8);
            QITestResult TRMin10_1_0CEPSent_3_5ohmMode_B = new QITestResult("TD 6_2_7_23(a) : Verify control error packets after applying 3.5 ohms Load", 9);
            /*BSUT PTC Messages*/
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(TR1, QiPktData.QIPhaseControl, 4.2, 2, false))
            {
                // The 3.5 and 120 passed to the packet helper are taken as given here. The
                // returned list mixes Qi messages and assertion messages, and the next two lines
                // split it by msgCategory.
                testobj.AddTest(TR1, true);
                List<iMsg> qigarenteedpowermsgs = ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 3.5, 120);
                if (qigarenteedpowermsgs.Count > 0)
                {
                    // Keeps only QMessage entries, cast to QIMsg, for the control error searches
                    // below.
                    List<QIMsg> qigarenteedpowermsgsAll = new List<QIMsg>(); foreach (iMsg qiobj in qigarenteedpowermsgs) if (qiobj.msgCategory == MsgCategory.QMessage) qigarenteedpowermsgsAll.Add((QIMsg)qiobj);
                    // Assertion messages carry the load switch events. Each load lookup below
                    // searches only this list.
                    List<AssersionMsg> lstasrms = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.Assertion).Cast<AssersionMsg>().ToList();
                    /*Load16ohms Validation*/
                    AssersionMsg asr16ohms = ObjComm.objhelper.GetloadMessage(lstasrms, 16, EloadMode.Resistive);
                    // A missing 16-ohm assertion is a TESTERROR, not a FAIL. It also blocks the
                    // 16-ohm and 8-ohm CEP checks further down.
                    if (asr16ohms != null)
                    {
                        TR2.UpdateTestResult(TestResult.PASS);
                        TR2.UpdateTestDesc(string.Concat("TPR_1A Switched its load to 16ohms at: " + StaticHelpers.FormatTime(asr16ohms.dStartTime, Units.Auto)), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TR2, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);
                        ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr16ohms.dStartTime.ToString(), "16", Measurement_Unit.ohms, "None"));
                    }
                    else { TR2.UpdateTestResult(TestResult.TESTERROR); TR2.UpdateTestDesc("TPR_1A could not switched its load to 16ohms.verify setup and re-run.", -1); }
                    // TR2 is added whether it passed or not. Its start time is reused as the
                    // cut-off for the CEP search just below.
                    testobj.AddTest(TR2, true);
                    if (asr16ohms != null)
                    {
                        // Keeps control error packets that started strictly before the 16-ohm
                        // assertion's start time.
                        List<QIMsg> CEMsgsBeforeLoad = qigarenteedpowermsgsAll.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime < asr16ohms.dStartTime);
                        // The helper is asked for 10 packets with values -1, 0 or +1. It can
                        // return null or a shorter list, and each case gets its own TESTERROR
                        // text.
                        List<QIMsg> CEMsgsBeforeLoad_sorted = ObjComm.objhelper.GetMaxConsitiveCEVal(CEMsgsBeforeLoad, 10, new List<double> { -1, 0, 1 });
                        if (CEMsgsBeforeLoad_sorted != null)
                        {
                            // On a pass, the mapped span runs from the first packet's start to the
                            // last packet's stop. On either failure, the span is pinned to the
                            // single start time of the 16-ohm assertion.
                            if (CEMsgsBeforeLoad_sorted.Count >= 10)
                            {
                                TRMin10_1_0CEPSent_16ohmMode.UpdateTestDesc("Sequence of Control Error packets with -1, 0, +1 sent before " + asr16ohms.MsgDesc, -1);
                                TRMin10_1_0CEPSent_16ohmMode.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TRMin10_1_0CEPSent_16ohmMode, CEMsgsBeforeLoad_sorted.First().GlobalPktIndex, CEMsgsBeforeLoad_sorted.First().dStartTime, CEMsgsBeforeLoad_sorted.Last().dStopTime);
                            }
                            else
                            {
                                TRMin10_1_0CEPSent_16ohmMode.UpdateTestDesc("Control Error packets with -1, 0, +1 count before " + asr16ohms.MsgDesc + " load is less than 10", -1);
                                TRMin10_1_0CEPSent_16ohmMode.UpdateTestResult(TestResult.TESTERROR);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TRMin10_1_0CEPSent_16ohmMode, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                            }
                        }
                        else
                        {
                            TRMin10_1_0CEPSent_16ohmMode.UpdateTestDesc("10 Control Error packets with -1, 0, +1 was not found before " + asr16ohms.MsgDesc, -1);
                            TRMin10_1_0CEPSent_16ohmMode.UpdateTestResult(TestResult.TESTERROR);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TRMin10_1_0CEPSent_16ohmMode, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                        }
                    }
                    else { TRMin10_1_0CEPSent_16ohmMode.UpdateTestDesc("Load 16ohms was not applied", -1); TRMin10_1_0CEPSent_16ohmMode.UpdateTestResult(TestResult.TESTERROR); }

                    /*Load 8ohms Measurement*/
                    AssersionMsg asr8ohms = ObjComm.objhelper.GetloadMessage(lstasrms, 8, EloadMode.Resistive, 16);
                    // The 8-ohm lookup passes 16 as an extra argument, and the 3.5-ohm lookup
                    // below passes 8, so each step is searched with the previous load value.
                    if (asr8ohms != null)
                    {
                        TR3.UpdateTestResult(TestResult.PASS);
                        TR3.UpdateTestDesc("TPR_1A Switched its load to 8ohms at:" + StaticHelpers.FormatTime(asr8ohms.dStartTime, Units.Auto), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TR3, asr8ohms.GlobalPktIndex, asr8ohms.dStartTime, asr8ohms.dStopTime);
                        ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr8ohms.dStartTime.ToString(), "8", Measurement_Unit.ohms, "None"));
                    }
                    else { TR3.UpdateTestResult(TestResult.TESTERROR); TR3.UpdateTestDesc("TPR_1A could not switched its load to 8ohms.verify setup and re-run.", -1); }
                    testobj.AddTest(TR3, true);

                    // The 8-ohm CEP check needs both the 16-ohm and 8-ohm assertions. When 16 ohms
                    // is missing, that message wins even if 8 ohms is also missing.
                    if (asr16ohms != null)
                    {
                        if (asr8ohms != null)
                        {
                            // The helper sets TRMin10_1_0CEPSent_8ohmMode from the control error
                            // packets and the two bounding assertions.
                            ObjComm.objhelper.ValidateCEbetweenLoad(TRMin10_1_0CEPSent_8ohmMode, qigarenteedpowermsgsAll, asr16ohms, asr8ohms);
                        }
                        else { TRMin10_1_0CEPSent_8ohmMode.UpdateTestDesc("Load 8ohms was not applied", -1); TRMin10_1_0CEPSent_8ohmMode.UpdateTestResult(TestResult.TESTERROR); }
                    }
                    else { TRMin10_1_0CEPSent_8ohmMode.UpdateTestDesc("Load 16ohms was not applied", -1); TRMin10_1_0CEPSent_8ohmMode.UpdateTestResult(TestResult.TESTERROR); }


                    /*Load 3.5ohms Measurements*/
                    AssersionMsg asr3_5ohms = ObjComm.objhelper.GetloadMessage(lstasrms, 3.5, EloadMode.Resistive, 8);
                    // A missing 3.5-ohm assertion also skips the voltage measurement, so TR5 is
                    // never added in that case.
                    if (asr3_5ohms != null)
                    {
                        TR4.UpdateTestResult(TestResult.PASS);
                        TR4.UpdateTestDesc("TPR_1A Switched its load to 3.5ohms at:" + StaticHelpers.FormatTime(asr3_5ohms.dStartTime, Units.Auto), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TR4, asr3_5ohms.GlobalPktIndex, asr3_5ohms.dStartTime, asr3_5ohms.dStopTime);
                        ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr3_5ohms.dStartTime.ToString(), "3.5", Measurement_Unit.ohms, "None"));
                    }
                    else { TR4.UpdateTestResult(TestResult.TESTERROR); TR4.UpdateTestDesc("TPR_1A could not switched its load to 3.5ohms.verify setup and re-run.", -1); }
                    testobj.AddTest(TR4, true);
                    // This check depends only on the 8-ohm and 3.5-ohm assertions, so it still
                    // runs when the 16-ohm step was not found.
                    if (asr8ohms != null)
                    {
                        if (asr3_5ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(TRMin10_1_0CEPSent_3_5ohmMode, qigarenteedpowermsgsAll, asr8ohms, asr3_5ohms);
                        }
                        else { TRMin10_1_0CEPSent_3_5ohmMode.UpdateTestDesc("Load 3.5ohms was not applied", -1); TRMin10_1_0CEPSent_3_5ohmMode.UpdateTestResult(TestResult.TESTERROR); }
                    }
                    else { TRMin10_1_0CEPSent_3_5ohmMode.UpdateTestDesc("Load 8ohms was not applied", -1); TRMin10_1_0CEPSent_3_5ohmMode.UpdateTestResult(TestResult.TESTERROR); }

                    testobj.AddTest(TRMin10_1_0CEPSent_16ohmMode, true);
                    testobj.AddTest(TRMin10_1_0CEPSent_8ohmMode, true);
                    testobj.AddTest(TRMin10_1_0CEPSent_3_5ohmMode, true);

                    /*Measured rectified voltage Vr : 3.5ohms Load*/
                    double RectifiedVolt = 0.0;
                    // Stays 0.0 until a sample is taken. The TR5 branches below use 0.0 to tell
                    // "never measured" apart from "measured but out of range".
                    if (asr3_5ohms != null)
                    {
                        // Keeps Qi messages starting after the 3.5-ohm assertion and before the
                        // stop time of the last returned message, then keeps only control error
                        // packets. The category filter runs before Cast<QIMsg>, so assertion
                        // messages never reach the cast.
                        List<QIMsg> qigarenteedpowermsgs3_5ohm = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QMessage && x.dStartTime > asr3_5ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.Control_Error);

                        // Fewer than ten control error packets after the 3.5-ohm step marks the
                        // run check as FAIL, and neither the helper nor the voltage measurement
                        // runs.
                        if (qigarenteedpowermsgs3_5ohm.Count >= 10)
                        {
                            // Same request as before the 16-ohm step: 10 packets with values -1, 0
                            // or +1. Null and a short list both end in the same FAIL text.
                            List<QIMsg> consitent101CEPsforTTR = ObjComm.objhelper.GetMaxConsitiveCEVal(qigarenteedpowermsgs3_5ohm, 10, new List<double> { -1, 0, 1 });
                            if (consitent101CEPsforTTR != null)
                            {
                                if (consitent101CEPsforTTR.Count >= 10)
                                {
                                    // The packet index comes from the last packet of the run,
                                    // while the time span runs from the first packet's start to
                                    // the last packet's stop.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TRMin10_1_0CEPSent_3_5ohmMode_B, consitent101CEPsforTTR.Last().GlobalPktIndex, consitent101CEPsforTTR.First().dStartTime, consitent101CEPsforTTR.Last().dStopTime);
                                    TRMin10_1_0CEPSent_3_5ohmMode_B.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 3.5ohms", -1);
                                    TRMin10_1_0CEPSent_3_5ohmMode_B.UpdateTestResult(TestResult.PASS);


                                    // The start index is the first message whose start time is at
                                    // or after the last run packet's start, so that packet itself
                                    // is included. For example, with message start times 1.0, 2.0
                                    // and 3.0 and a cut-off of 2.0, the scan begins at index 1.
                                    List<QIMsg> usefulMsgsAfter101 = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, Getindexofmsgaftertime(qigarenteedpowermsgs, consitent101CEPsforTTR.Last().dStartTime));
                                    QIMsg measuredVolt = null;
                                    // Samples one value per packet, in order, and stops at the
                                    // first one inside the window. If none fits, RectifiedVolt
                                    // keeps the last sample taken.
                                    for (int i = 0; i < usefulMsgsAfter101.Count; i++)
                                    {
                                        // Each sample is taken 0.1 after the packet's stop time.
                                        // The same 0.1 offset is added to the time reported in the
                                        // PASS text.
                                        RectifiedVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (usefulMsgsAfter101[i].dStopTime) + 0.1, 0.02, "");
                                        // The window is 4.2 ± 0.08, matching the limits printed in
                                        // the result text. For example, 4.15 passes and stops the
                                        // loop, while 4.30 does not.
                                        if (RectifiedVolt >= 4.12 && RectifiedVolt <= 4.28)
                                        {
                                            measuredVolt = usefulMsgsAfter101[i]; break;
                                        }
                                    }
                                    // The list from GetGarenteedpowerCEpakets is never null, so
                                    // this only tests for an empty list. When it is empty, TR5 is
                                    // added below without any result or description having been
                                    // set.
                                    if (usefulMsgsAfter101?.Count > 0)
                                    {
                                        if (measuredVolt == null)
                                        {
                                            // A non-zero last sample is a real out-of-range
                                            // reading and gives FAIL, recorded at the last
                                            // packet's start time. A value of 0.0 is treated as no
                                            // reading and gives TESTERROR.
                                            if (RectifiedVolt != 0.0)
                                            {
                                                TR5.UpdateTestResult(TestResult.FAIL);
                                                TR5.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 4.2V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(RectifiedVolt, Units.Auto, 3) + " Limits [4.12V ~ 4.28V]", -1);
                                                ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", usefulMsgsAfter101.Last().dStartTime.ToString(), RectifiedVolt.ToString(), Measurement_Unit.Volt, "None"));
                                            }
                                            else
                                            {
                                                TR5.UpdateTestResult(TestResult.TESTERROR);
                                                TR5.UpdateTestDesc("Tester unable to measure rectified voltage", -1);
                                            }
                                        }
                                        else
                                        {
                                            TR5.UpdateTestResult(TestResult.PASS);
                                            // On a pass, RectifiedVolt holds the in-range sample,
                                            // because the loop broke right after it was read.
                                            TR5.UpdateTestDesc("TPR regulated Rectified voltage Vr to 4.2V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(RectifiedVolt, Units.Auto, 3) + " Limits [4.12V ~ 4.28V], Measured time is: " + StaticHelpers.FormatTime(measuredVolt.dStopTime + 0.1, Units.Auto), -1);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(TR5, measuredVolt.GlobalPktIndex, measuredVolt.dStartTime, measuredVolt.dStopTime);
                                            ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", measuredVolt.dStartTime.ToString(), RectifiedVolt.ToString(), Measurement_Unit.Volt, "None"));
                                        }
                                    }
                                    // Added only when a full run of ten -1, 0 or +1 packets was
                                    // found after the 3.5-ohm step. On every other path, TR5 never
                                    // appears in the results.
                                    testobj.AddTest(TR5, true);
                                }
                                else { TRMin10_1_0CEPSent_3_5ohmMode_B.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]", -1); TRMin10_1_0CEPSent_3_5ohmMode_B.UpdateTestResult(TestResult.FAIL); }
                            }
                            else { TRMin10_1_0CEPSent_3_5ohmMode_B.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]", -1); TRMin10_1_0CEPSent_3_5ohmMode_B.UpdateTestResult(TestResult.FAIL); }
                        }
                        else { TRMin10_1_0CEPSent_3_5ohmMode_B.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]", -1); TRMin10_1_0CEPSent_3_5ohmMode_B.UpdateTestResult(TestResult.FAIL); }
                    }
                    else { TRMin10_1_0CEPSent_3_5ohmMode_B.UpdateTestDesc("Tester failed to apply 3.5ohms", -1); TRMin10_1_0CEPSent_3_5ohmMode_B.UpdateTestResult(TestResult.TESTERROR); }
                    // Always added once the phase packet list is non-empty, carrying whichever
                    // PASS, FAIL or TESTERROR state the branches above set.
                    testobj.AddTest(TRMin10_1_0CEPSent_3_5ohmMode_B, true);
                }
            }
            else { TR1.UpdateTestResult(TestResult.TESTERROR); TR1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 4.2V ", -1); testobj.AddTest(TR1, true); }

            return bResult;
        }


        /// <summary>
        /// Get GarenteedPower CE packets
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            // Scans from istartind to the end and keeps control error packets whose decoded value
            // is -1, 0 or +1. If istartind equals msgs.Count, the result is an empty list.
            List<QIMsg> tmpqilist = new List<QIMsg>();
            try
            {
                // Any exception is caught and ignored, so the method returns whatever packets it
                // had collected before the failure.
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg QIPkt = null;
                    if (msgs[i].msgCategory == MsgCategory.QMessage)
                    {
                        QIPkt = (QIMsg)msgs[i];
                        if (QIPkt.msgType == MsgType.Control_Error)
                        {
                            QIMsgElement qip = ObjComm.objhelper.GetQIdecodedElement(QIPkt.iMsgElements, MsgDecodedEnum.Control_Error_Value);
                            if (qip != null)
                            {
                                // The decoded parameter is cast to a byte and passed through the
                                // two's-complement helper before the -1, 0 or +1 test. Packets
                                // without a decoded value are skipped.
                                int cErrorval = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qip.ParamValue);
                                if (cErrorval == 0 || cErrorval == 1 || cErrorval == -1)
                                {
                                    tmpqilist.Add(QIPkt);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return tmpqilist;
        }

        /// <summary>
        /// Linear scan that returns the index of the first message whose start time is at or after
        /// dtime. It returns msgs.Count when no message qualifies and 0 for an empty list. For
        /// example, with start times 1.0, 2.0 and 3.0, a dtime of 5 gives 3.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int MSGIndex = 0;
            if (msgs.Count > 0)
            {
                bool bfound = false;
                for (int i = 0; i < msgs.Count; i++)
                {
                    // Returns the first match in list order and does not check that later entries
                    // are sorted.
                    if (msgs[i].dStartTime >= dtime)
                    {
                        MSGIndex = i; bfound = true; break;
                    }
                }
                if (!bfound) MSGIndex = msgs.Count;
            }
            return MSGIndex;
        }
        /*Status Messages to validate*/
        public StatusMessage AddStatusMsgs_A()
        {
            // Builds the expected-message list that ExecuteTestcase passes to waitforvalidMsgs:
            // one control error entry for communication, then assertion entries for 16, 8 and 3.5
            // ohms in the same order ValidateSubtest1 searches for them.
            List<StatusMessageElement> lstselem = new List<StatusMessageElement>();

            StatusMessageElement s1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.NONE);
            s1.strReceivedExpData = "Tester established Communication with BSUT.";
            s1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstselem.Add(s1);

            StatusMessageElement s2 = new StatusMessageElement(MsgType.Assertion, true, 2, MsgDecodedEnum.NONE);
            s2.EloadinOhms = 16;
            s2.strReceivedExpData = "Tester draws Load of 16 ohms.";
            lstselem.Add(s2);

            StatusMessageElement s3 = new StatusMessageElement(MsgType.Assertion, true, 3, MsgDecodedEnum.NONE);
            s3.EloadinOhms = 8;
            s3.strReceivedExpData = "Tester draws Load of 8 ohms.";
            lstselem.Add(s3);

            StatusMessageElement s4 = new StatusMessageElement(MsgType.Assertion, true, 4, MsgDecodedEnum.NONE);
            s4.EloadinOhms = 3.5;
            s4.strReceivedExpData = "Tester draws Load of 3.5 ohms";
            lstselem.Add(s4);


            // Builds the StatusMessage from the four elements, passing 4 to the constructor.
            return new StatusMessage(lstselem, 4);
        }
    }
}
