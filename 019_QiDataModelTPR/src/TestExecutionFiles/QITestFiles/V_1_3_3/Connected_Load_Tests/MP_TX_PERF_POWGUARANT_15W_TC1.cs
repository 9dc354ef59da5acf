/*
 * Runs a connected-load test case at 15 with the integrated coil, then grades the captured traffic
 * as a stepped load sequence. ExecuteTestcase drives the tester through connection and load
 * application. It waits for the status sequence built by AddStatusMsgs_MP1B and stores the
 * captured messages as one QIvalidationhelper. ValidateTest hands that helper to ValidateSubTest,
 * which checks BSUT regulation first, then finds each load switch from 192 down to 9.6 ohms,
 * checks control error packets between consecutive switches, and finally measures the rectified
 * voltage after the last load. GetAppropiatePhasepackets narrows the capture to the Phase3 window
 * around the final load, and ExecuteTestcase must run before ValidateTest because validation reads
 * the qIvalidationhelpers list filled during execution.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// Test case driver derived from TCExecutionAbstract; state passes from ExecuteTestcase to
    /// ValidateTest only through the inherited qIvalidationhelpers list and the testCase object.
    /// </summary>
    class MP_TX_PERF_POWGUARANT_15W_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// No preparation is done before execution for this test case.
        /// </summary>
        public override void PreExecutionCheck()
        {
            
        }

        public override bool PreValidationCheck()
        {
            
            // Always reports ready, so this check never blocks validation.
            return true;
        }

        /// <summary>
        /// Captures data for later validation. The service is started before and stopped after the
        /// capture, and Stop_Service runs even when the test case is not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retvalue = false;
            ObjComm.Start_Service(testCase.TestId);
            CoilType monitorcoil = CoilType.IntegratedCoil;
            // When the test case is not selected nothing is captured and no helper is added, which
            // sends ValidateTest into its empty-list branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the test at 15 with the integrated coil as the monitor coil and section
                // BPP5.
                ObjComm.StartTestCase_V_1_3(15, monitorcoil, SectionID.BPP5);
                // The two interactions are issued in this order: connection through the power
                // calibration coil first, then loads switched on for the integrated coil.
                ObjComm.Pol_UserInteractions(TestAction.PUIEstablishConn, CoilType.PowerCalibrationCoil);
                ObjComm.Pol_UserInteractions(TestAction.PUILoadson, CoilType.IntegratedCoil);
                
                // Blocks until the status sequence from AddStatusMsgs_MP1B is seen or the
                // five-minute delay passes, passing 10 and the current firmware message update
                // count.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_MP1B());
                // The collected messages are wrapped with no subtest and the integrated coil;
                // ValidateTest reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.noSubtest,CoilType.IntegratedCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return retvalue;
        }

        /// <summary>
        /// Turns the captured data into sub-test results; only qIvalidationhelpers[0] is validated,
        /// even if the list holds more entries.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retvalue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest has added its sub-results, the object's own current
                // TestResult is fed back into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list with a SKIPPED result is left unchanged; any other result
                // becomes Error with a setup hint, which covers the case where ExecuteTestcase
                // captured nothing.
                if(testCase.TestResultObject.TestResult!=TestResult.SKIPPED)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return retvalue;
        }

        #region Validation Helper
        /// <summary>
        /// Builds 23 numbered sub-results and fills them from the captured packets. Evaluation runs
        /// as a BSUT regulation gate, then Phase3 window selection, then each load step in
        /// descending resistance with a control error check against the previous step, then the
        /// control error run and rectified voltage after 9.6 ohms. A missing switch sets its own
        /// step to Error and also the control error checks on both sides of it, e.g. a missing
        /// 96-ohm switch errors sub-result 3, CE_11 and CE_12.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testcase, QIvalidationhelper QiPktData)
        {
            bool status = false;
            // The second constructor argument numbers each sub-result from 1 to 23, but the order
            // of AddTest calls differs: 1 to 11 first, then 23 (CE_192), 13 to 21, 22 (CE_191) and
            // finally 12 (tresult_7_1).
            QITestResult tresult_5_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Establish_Communication_with_BSUT_and_Regulate_Vr(12V) ", 1);
            QITestResult tresult_5_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Set TPR to 192ohms Load ", 2);
            QITestResult tresult_5_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Set TPR to 96ohms Load", 3);
            QITestResult tresult_5_4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Set TPR to 82ohms Load", 4);
            QITestResult tresult_5_5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Set TPR to 42ohms Load", 5);
            QITestResult tresult_5_6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Set TPR to 27ohms Load", 6);
            QITestResult tresult_5_7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Set TPR to 20ohms Load", 7);
            QITestResult tresult_5_8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Set TPR to 16ohms Load", 8);
            QITestResult tresult_5_9 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Set TPR to 13ohms Load", 9);
            QITestResult tresult_5_10 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 11ohms Load", 10);
            QITestResult tresult_5_11 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 9.6ohms Load", 11);
            QITestResult tresult_7_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vr", 12);
            // CE_11 to CE_19 share one description and differ only in their number; each covers
            // the packets between two consecutive load switches, e.g. CE_13 covers 82 to 42 ohms.
            QITestResult tresult_CE_11 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 13);
            QITestResult tresult_CE_12 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 14);
            QITestResult tresult_CE_13 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 15);
            QITestResult tresult_CE_14 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 16);
            QITestResult tresult_CE_15 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 17);
            QITestResult tresult_CE_16 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 18);
            QITestResult tresult_CE_17 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 19);
            QITestResult tresult_CE_18 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 20);
            QITestResult tresult_CE_19 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 21);
            QITestResult tresult_CE_191 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets after applying 9.6 ohms", 22);
            QITestResult tresult_CE_192 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets before applying 192 ohms", 23);

            // Guarenteed power calc
            List<QIMsg> guqipackets;
            // Firmware assertion messages within the Phase3 window; every load lookup from 192 to
            // 9.6 ohms searches this list, not the full capture.
            List<AssersionMsg> guassersionpackets;
            AssersionMsg asr;
            // Calibration-state assertion found in the full capture; it opens the window checked
            // by CE_192.
            AssersionMsg asrgupowercalcstart;
            AssersionMsg iAssersionMsg96ohms;
            AssersionMsg asr54ohms;
            AssersionMsg asr42ohms;

            CoilType BSUTCoilType = CoilType.IntegratedCoil;
            // Everything below runs only if the BSUT check over the phase control data, called
            // with 12 and 5, returns true; otherwise only sub-result 1 is reported, as Error.
            if (ObjComm.objhelper.ValidateBSUT_PTC(BSUTCoilType,QiPktData.QIPhaseControl,12,5,true,true)==true)
            {
                // Sub-result 1 is added here without an explicit UpdateTestResult call.
                testcase.AddTest(tresult_5_1, true);
                // The window comes from the Phase3 phase that follows the 9.6-ohm assertion, with
                // 30 passed as the monitor time.
                List<iMsg> qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 9.6, 30);
                // An empty window means no Phase3 phase was found after the 9.6-ohm switch; the
                // else branch then reports only sub-result 11, as Error.
                if (qigarenteedpowermsgs.Count > 0)
                {
                    guqipackets = new List<QIMsg>();
                    // QI-category messages are cast one by one into guqipackets; these are the
                    // packets that the CE_11 to CE_19 checks examine.
                    foreach (iMsg io in qigarenteedpowermsgs)
                    {
                        if (io.msgCategory == MsgCategory.QI)
                            guqipackets.Add((QIMsg)io);
                    }
                    // Cast<AssersionMsg> throws InvalidCastException if any FW-category item is
                    // not an AssersionMsg.
                    guassersionpackets = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.FW).Cast<AssersionMsg>().ToList();
                    // First load step: the last argument is -1 here, while every later step passes
                    // the previous step's resistance, e.g. 96 for the 82-ohm step.
                    asr = ObjComm.objhelper.GetloadMessage(guassersionpackets, 192, EloadMode.OhmsincreasingMode, -1);
                    if (asr != null)
                    {
                        // Channels 3 and 2 are averaged over 0.5 starting one time unit after the
                        // switch; the same pair of reads is repeated at every load step.
                        double dMeasCh3_192ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr.dStartTime + 1, 0.5);
                        double dMeasCh2_192ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr.dStartTime + 1, 0.5);
                        tresult_5_2.UpdateTestResult(TestResult.PASS);
                        tresult_5_2.UpdateTestDesc("TPR_MP1B Switched its load to 192ohms at : " + StaticHelpers.FormatTime(asr.dStartTime));
                        // Links the sub-result to the assertion's global packet index and its
                        // start and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_5_2, asr.GlobalPktIndex, asr.dStartTime, asr.dStopTime);
                        
                    }
                    else
                    {
                        // A missing switch is reported as Error rather than FAIL, with a hint to
                        // check the setup.
                        tresult_5_2.UpdateTestResult(TestResult.Error);
                        tresult_5_2.UpdateTestDesc("TPR_MP1B could not switched its load to 192ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(tresult_5_2, true);

                    //find the Vout to cal resitance
                    double referenceResistance = 9.6;
                    // Only the first packet of this type in the full capture is used.
                    QIMsg iMsgVout = QiPktData.qIMsgs.Find(x => (int)x.msgType == 0xFF31);
                    if (iMsgVout != null)
                    {
                        double dvout = ObjComm.objhelper.GetQIdecodedElement( iMsgVout.iMsgElements,MsgDecodedEnum.MsgIdTypeVal7_Vout).DecodedVal;
                        if(dvout<15)
                        {
                            // Recomputed only when the decoded value is below 15, as R = V² /
                            // dvout with V parsed from the integrated coil's voltage string; for a
                            // hypothetical V of 12 and dvout of 10, R = 144 / 10 = 14.4.
                            referenceResistance = (Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.IntegratedCoil)),2)/dvout);
                        }
                    }
                    // Searches the full firmware assertion list with its count as the start index,
                    // 192, the reference resistance and the Calibration state cast to int; the
                    // result opens the CE_192 window that ends at the 192-ohm switch.
                    asrgupowercalcstart =ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 192, referenceResistance, (int)QI_FSM_TPR.Calibration);

                    // CE_192 reports the calibration assertion as missing first; only when that
                    // exists does it check for the 192-ohm switch.
                    if (asrgupowercalcstart != null)
                    {
                        if (asr != null)
                        {
                            // Unlike the later checks, CE_192 examines the whole capture in
                            // QiPktData.qIMsgs rather than guqipackets.
                            ObjComm.objhelper.ValidateCEbetweenLoad(tresult_CE_192,QiPktData.qIMsgs, asrgupowercalcstart, asr);
                        }
                        else
                        {
                            tresult_CE_192.UpdateTestDesc("Load 192 ohms was not applied");
                            tresult_CE_192.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        tresult_CE_192.UpdateTestDesc("Calibration load was not applied");
                        tresult_CE_192.UpdateTestResult(TestResult.Error);
                    }
                    // Second step: 96 ohms, with 192 as the previous load.
                    iAssersionMsg96ohms = ObjComm.objhelper.GetloadMessage(guassersionpackets, 96, EloadMode.OhmsincreasingMode, 192);
                    if (iAssersionMsg96ohms != null)
                    {
                        double dMeasCh3_96ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, iAssersionMsg96ohms.dStartTime + 1, 0.5);
                        double dMeasCh2_96ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, iAssersionMsg96ohms.dStartTime + 1, 0.5);
                        tresult_5_3.UpdateTestResult(TestResult.PASS);
                        tresult_5_3.UpdateTestDesc("TPR_MP1B Switched its load to 96ohms at: " + StaticHelpers.FormatTime(iAssersionMsg96ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_5_3, iAssersionMsg96ohms.GlobalPktIndex, iAssersionMsg96ohms.dStartTime, iAssersionMsg96ohms.dStopTime);
                    }
                    else
                    {
                        tresult_5_3.UpdateTestResult(TestResult.Error);
                        tresult_5_3.UpdateTestDesc("TPR_MP1B could not switched its load to 96ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(tresult_5_3, true);

                    // CE_11 covers 192 to 96 ohms; when both switches are missing, the message
                    // names the earlier load, 192 ohms.
                    if (asr != null)
                    {
                        if (iAssersionMsg96ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(tresult_CE_11, guqipackets, asr, iAssersionMsg96ohms);
                        }
                        else
                        {
                            tresult_CE_11.UpdateTestDesc("Load 96ohms was not applied");
                            tresult_CE_11.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        tresult_CE_11.UpdateTestDesc("Load 192ohms was not applied");
                        tresult_CE_11.UpdateTestResult(TestResult.Error);
                    }

                    // The 82-ohm step is held in asr54ohms, with 96 as the previous load.
                    asr54ohms = ObjComm.objhelper.GetloadMessage(guassersionpackets, 82, EloadMode.OhmsincreasingMode, 96);
                    if (asr54ohms != null)
                    {
                        double dMeasCh3_82ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr54ohms.dStartTime + 1, 0.5);
                        double dMeasCh2_82ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr54ohms.dStartTime + 1, 0.5);
                        tresult_5_4.UpdateTestResult(TestResult.PASS);
                        tresult_5_4.UpdateTestDesc("TPR_MP1B Switched its load to 82ohms at: " + StaticHelpers.FormatTime(asr54ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_5_4, asr54ohms.GlobalPktIndex, asr54ohms.dStartTime, asr54ohms.dStopTime);
                    }
                    else
                    {
                        tresult_5_4.UpdateTestResult(TestResult.Error);
                        tresult_5_4.UpdateTestDesc("TPR_MP1B could not switched its load to 82ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(tresult_5_4, true);
                    // CE_12 covers 96 to 82 ohms.
                    if (iAssersionMsg96ohms != null)
                    {
                        if (asr54ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(tresult_CE_12, guqipackets, iAssersionMsg96ohms, asr54ohms);
                        }
                        else
                        {
                            tresult_CE_12.UpdateTestDesc("Load 82ohms was not applied");
                            tresult_CE_12.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        tresult_CE_12.UpdateTestDesc("Load 96ohms was not applied");
                        tresult_CE_12.UpdateTestResult(TestResult.Error);
                    }

                    // 42-ohm step, with 82 as the previous load.
                    asr42ohms = ObjComm.objhelper.GetloadMessage(guassersionpackets, 42, EloadMode.OhmsincreasingMode, 82);
                    if (asr42ohms != null)
                    {
                        double dMeasCh3_42ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr42ohms.dStartTime + 1, 0.5);
                        double dMeasCh2_42ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr42ohms.dStartTime + 1, 0.5);
                        tresult_5_5.UpdateTestResult(TestResult.PASS);
                        tresult_5_5.UpdateTestDesc("TPR_MP1B Switched its load to 42ohms at: " + StaticHelpers.FormatTime(asr42ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_5_5, asr42ohms.GlobalPktIndex, asr42ohms.dStartTime, asr42ohms.dStopTime);
                    }
                    else
                    {
                        tresult_5_5.UpdateTestResult(TestResult.Error);
                        tresult_5_5.UpdateTestDesc("TPR_MP1B could not switched its load to 42ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(tresult_5_5, true);
                    // CE_13 covers 82 to 42 ohms.
                    if (asr54ohms != null)
                    {
                        if (asr42ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(tresult_CE_13, guqipackets, asr54ohms, asr42ohms);
                        }
                        else
                        {
                            tresult_CE_13.UpdateTestDesc("Load 42ohms was not applied");
                            tresult_CE_13.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        tresult_CE_13.UpdateTestDesc("Load 82ohms was not applied");
                        tresult_CE_13.UpdateTestResult(TestResult.Error);
                    }

                    // 27-ohm step, with 42 as the previous load.
                    AssersionMsg iAssersionMsg27ohms = ObjComm.objhelper.GetloadMessage(guassersionpackets, 27, EloadMode.OhmsincreasingMode, 42);
                    if (iAssersionMsg27ohms != null)
                    {
                        double dMeasCh3_27ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, iAssersionMsg27ohms.dStartTime + 1, 0.5);
                        double dMeasCh2_27ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, iAssersionMsg27ohms.dStartTime + 1, 0.5);
                        tresult_5_6.UpdateTestResult(TestResult.PASS);
                        tresult_5_6.UpdateTestDesc("TPR_MP1B Switched its load to 27ohms at: " + StaticHelpers.FormatTime(iAssersionMsg27ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_5_6, iAssersionMsg27ohms.GlobalPktIndex, iAssersionMsg27ohms.dStartTime, iAssersionMsg27ohms.dStopTime);
                    }
                    else
                    {
                        tresult_5_6.UpdateTestResult(TestResult.Error);
                        tresult_5_6.UpdateTestDesc("TPR_MP1B could not switched its load to 27ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(tresult_5_6, true);

                    // CE_14 covers 42 to 27 ohms.
                    if (asr42ohms != null)
                    {
                        if (iAssersionMsg27ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(tresult_CE_14, guqipackets, asr42ohms, iAssersionMsg27ohms);
                        }
                        else
                        {
                            tresult_CE_14.UpdateTestDesc("Load 27ohms was not applied");
                            tresult_CE_14.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        tresult_CE_14.UpdateTestDesc("Load 42ohms was not applied");
                        tresult_CE_14.UpdateTestResult(TestResult.Error);
                    }

                    // 20-ohm step, with 27 as the previous load.
                    AssersionMsg asr20ohms = ObjComm.objhelper.GetloadMessage(guassersionpackets, 20, EloadMode.OhmsincreasingMode, 27);
                    if (asr20ohms != null)
                    {
                        double dMeasCh3_20ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr20ohms.dStartTime + 1, 0.5);
                        double dMeasCh2_20ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr20ohms.dStartTime + 1, 0.5);
                        tresult_5_7.UpdateTestResult(TestResult.PASS);
                        tresult_5_7.UpdateTestDesc("TPR_MP1B Switched its load to 20ohms at: " + StaticHelpers.FormatTime(asr20ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_5_7, asr20ohms.GlobalPktIndex, asr20ohms.dStartTime, asr20ohms.dStopTime);
                    }
                    else
                    {
                        tresult_5_7.UpdateTestResult(TestResult.Error);
                        tresult_5_7.UpdateTestDesc("TPR_MP1B could not switched its load to 20ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(tresult_5_7, true);
                    // CE_15 covers 27 to 20 ohms.
                    if (iAssersionMsg27ohms != null)
                    {
                        if (asr20ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(tresult_CE_15, guqipackets, iAssersionMsg27ohms, asr20ohms);
                        }
                        else
                        {
                            tresult_CE_15.UpdateTestDesc("Load 20ohms was not applied");
                            tresult_CE_15.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        tresult_CE_15.UpdateTestDesc("Load 27ohms was not applied");
                        tresult_CE_15.UpdateTestResult(TestResult.Error);
                    }

                    // 16-ohm step, with 20 as the previous load.
                    AssersionMsg asr16ohms = ObjComm.objhelper.GetloadMessage(guassersionpackets, 16, EloadMode.OhmsincreasingMode, 20);
                    if (asr16ohms != null)
                    {
                        double dMeasCh3_16ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr16ohms.dStartTime + 1, 0.5);
                        double dMeasCh2_16ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr16ohms.dStartTime + 1, 0.5);
                        tresult_5_8.UpdateTestResult(TestResult.PASS);
                        tresult_5_8.UpdateTestDesc("TPR_MP1B Switched its load to 16ohms at: " + StaticHelpers.FormatTime(asr16ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_5_8, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);
                    }
                    else
                    {
                        tresult_5_8.UpdateTestResult(TestResult.Error);
                        tresult_5_8.UpdateTestDesc("TPR_MP1B could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(tresult_5_8, true);
                    // CE_16 covers 20 to 16 ohms.
                    if (asr20ohms != null)
                    {
                        if (asr16ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(tresult_CE_16, guqipackets, asr20ohms, asr16ohms);
                        }
                        else
                        {
                            tresult_CE_16.UpdateTestDesc("Load 16ohms was not applied");
                            tresult_CE_16.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        tresult_CE_16.UpdateTestDesc("Load 20ohms was not applied");
                        tresult_CE_16.UpdateTestResult(TestResult.Error);
                    }


                    // 13-ohm step, with 16 as the previous load.
                    AssersionMsg asr13ohms = ObjComm.objhelper.GetloadMessage(guassersionpackets, 13, EloadMode.OhmsincreasingMode, 16);
                    if (asr13ohms != null)
                    {
                        double dMeasCh3_13ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr13ohms.dStartTime + 1, 0.5);
                        double dMeasCh2_13ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr13ohms.dStartTime + 1, 0.5);
                        tresult_5_9.UpdateTestResult(TestResult.PASS);
                        tresult_5_9.UpdateTestDesc("TPR_MP1B Switched its load to 13ohms at: " + StaticHelpers.FormatTime(asr13ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_5_9, asr13ohms.GlobalPktIndex, asr13ohms.dStartTime, asr13ohms.dStopTime);
                    }
                    else
                    {
                        tresult_5_9.UpdateTestResult(TestResult.Error);
                        tresult_5_9.UpdateTestDesc("TPR_MP1B could not switched its load to 13ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(tresult_5_9, true);
                    // CE_17 covers 16 to 13 ohms.
                    if (asr16ohms != null)
                    {
                        if (asr13ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(tresult_CE_17, guqipackets, asr16ohms, asr13ohms);
                        }
                        else
                        {
                            tresult_CE_17.UpdateTestDesc("Load 13ohms was not applied");
                            tresult_CE_17.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        tresult_CE_17.UpdateTestDesc("Load 16ohms was not applied");
                        tresult_CE_17.UpdateTestResult(TestResult.Error);
                    }
                    // 11-ohm step, with 13 as the previous load.
                    AssersionMsg a11ohm = ObjComm.objhelper.GetloadMessage(guassersionpackets, 11, EloadMode.OhmsincreasingMode, 13);
                    if (a11ohm != null)
                    {
                        double dMeasCh3_11ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, a11ohm.dStartTime + 1, 0.5);
                        double dMeasCh2_11ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, a11ohm.dStartTime + 1, 0.5);
                        tresult_5_10.UpdateTestResult(TestResult.PASS);
                        tresult_5_10.UpdateTestDesc("TPR_MP1B Switched its load to 11ohms at: " + StaticHelpers.FormatTime(a11ohm.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_5_10, a11ohm.GlobalPktIndex, a11ohm.dStartTime, a11ohm.dStopTime);
                    }
                    else
                    {
                        tresult_5_10.UpdateTestResult(TestResult.Error);
                        tresult_5_10.UpdateTestDesc("TPR_MP1B could not switched its load to 11ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(tresult_5_10, true);
                   
                    // CE_18 covers 13 to 11 ohms.
                    if (asr13ohms != null)
                    {
                        if (a11ohm != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(tresult_CE_18, guqipackets, asr13ohms, a11ohm);
                        }
                        else
                        {
                            tresult_CE_18.UpdateTestDesc("Load 11ohms was not applied");
                            tresult_CE_18.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        tresult_CE_18.UpdateTestDesc("Load 13ohms was not applied");
                        tresult_CE_18.UpdateTestResult(TestResult.Error);
                    }

                    // Final step: 9.6 ohms with 11 as previous, the same arguments as the anchor
                    // lookup in GetAppropiatePhasepackets, but searched within the window rather
                    // than the full firmware list.
                    AssersionMsg asr9_6ohms = ObjComm.objhelper.GetloadMessage(guassersionpackets, 9.6, EloadMode.OhmsincreasingMode, 11);
                    if (asr9_6ohms != null)
                    {
                        double dMeasCh3_9_6ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr9_6ohms.dStartTime + 1, 0.5);
                        double dMeasCh2_9_6ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr9_6ohms.dStartTime + 1, 0.5);
                        tresult_5_11.UpdateTestResult(TestResult.PASS);
                        tresult_5_11.UpdateTestDesc("TPR_MP1B Switched its load to 9.6ohms at: " + StaticHelpers.FormatTime(asr9_6ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_5_11, asr9_6ohms.GlobalPktIndex, asr9_6ohms.dStartTime, asr9_6ohms.dStopTime);
                    }
                    else
                    {
                        tresult_5_11.UpdateTestResult(TestResult.Error);
                        tresult_5_11.UpdateTestDesc("TPR_MP1B could not switched its load to 9.6ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(tresult_5_11, true);
                    // CE_19 covers 11 to 9.6 ohms.
                    if (a11ohm != null)
                    {
                        if (asr9_6ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(tresult_CE_19, guqipackets, a11ohm, asr9_6ohms);
                        }
                        else
                        {
                            tresult_CE_19.UpdateTestDesc("Load 9.6ohms was not applied");
                            tresult_CE_19.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        tresult_CE_19.UpdateTestDesc("Load 11ohms was not applied");
                        tresult_CE_19.UpdateTestResult(TestResult.Error);
                    }

                    // The control error results are added only after all load steps, starting with
                    // CE_192, so they appear as one block after sub-result 11.
                    testcase.AddTest(tresult_CE_192, true);
                    testcase.AddTest(tresult_CE_11, true);
                    testcase.AddTest(tresult_CE_12, true);
                    testcase.AddTest(tresult_CE_13, true);
                    testcase.AddTest(tresult_CE_14, true);
                    testcase.AddTest(tresult_CE_15, true);
                    testcase.AddTest(tresult_CE_16, true);
                    testcase.AddTest(tresult_CE_17, true);
                    testcase.AddTest(tresult_CE_18, true);
                    testcase.AddTest(tresult_CE_19, true);
                    // The post-load check needs the 9.6-ohm switch; without it CE_191 is Error and
                    // sub-result 12 is added without any update.
                    if (asr9_6ohms != null)
                    {
                        // Keeps QI packets that start after the 9.6-ohm switch and before the
                        // window's last stop time, then only those of type QIVout; both time
                        // bounds are strict.
                        List<QIMsg> iMsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QI && x.dStartTime > asr9_6ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.QIVout);
                        // Fewer than 10 such packets fails CE_191 at once, with the same text as a
                        // short run.
                        if (iMsgs.Count >= 10)
                        {
                            // Requests a run of 10 with values -1, 0 and +1; the run is accepted
                            // only if the returned list is non-null and holds at least 10 packets.
                            List<QIMsg> ContinousList = ObjComm.objhelper.GetMaxConsitiveCEVal(iMsgs, 10, new List<double>() { -1, 0, 1 });
                            if (ContinousList != null)
                            {
                                if (ContinousList.Count >= 10)
                                {
                                    tresult_CE_191.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 9.6ohm");
                                    tresult_CE_191.UpdateTestResult(TestResult.PASS);

                                    double Vrect = 0;
                                    if (asr9_6ohms != null)
                                    {
                                        // The rectified voltage is sampled relative to the last
                                        // packet of the accepted run.
                                        iMsg tMsg = ContinousList.Last();
                                        if (tMsg != null)
                                        {
                                            // Averages channel 2 over 0.01 starting 0.04 before
                                            // that packet's start time.
                                            Vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (tMsg.dStartTime-0.04), 0.01);
                                            // Limits are 12 ± 0.6, i.e. ±5%: 11.4 and 12.6
                                            // themselves pass, while 11.39 or 12.61 fail.
                                            if(Vrect< 11.4 || Vrect > 12.6)
                                                tresult_7_1.UpdateTestResult(TestResult.FAIL);
                                            else
                                                tresult_7_1.UpdateTestResult(TestResult.PASS);
                                            tresult_7_1.UpdateTestDesc("Measured voltage is " + StaticHelpers.FormatVolt(Vrect) + " ,at " + StaticHelpers.FormatTime((tMsg.dStartTime - 0.04)) + " Limits[11.4v ~ 12.6v]");
                                            // Timing is mapped to the 9.6-ohm assertion's packet
                                            // index and to 0.04 before the last packet's stop
                                            // time.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(tresult_7_1, asr9_6ohms.GlobalPktIndex, tMsg.dStopTime-0.04, tMsg.dStopTime-0.04);
                                            // Also stores Vrect as a rectified-voltage
                                            // measurement, keyed by the packet's stop time plus
                                            // 0.05, converted to text.
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TPRGPRectifiedV, (tMsg?.dStopTime + 0.05).ToString(), Vrect));
                                        }
                                        else
                                        {
                                            // Reached only if the run's last element is null;
                                            // sub-result 12 is then Error.
                                            tresult_7_1.UpdateTestDesc("BSUT could not regulate voltage at Final load");
                                            tresult_7_1.UpdateTestResult(TestResult.Error);
                                        }
                                    }
                                }
                                else
                                {
                                    // The same FAIL text is used for all three ways the run can
                                    // fall short: too few packets, a null run, or a run shorter
                                    // than 10.
                                    tresult_CE_191.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm");
                                    tresult_CE_191.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                tresult_CE_191.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm");
                                tresult_CE_191.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            tresult_CE_191.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm");
                            tresult_CE_191.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // Error rather than FAIL, since the 9.6-ohm load itself was never seen.
                        tresult_CE_191.UpdateTestDesc("Tester failed to apply 9.6ohm");
                        tresult_CE_191.UpdateTestResult(TestResult.Error);
                    }
                    // CE_191 and sub-result 12 are added last; sub-result 12 is added without any
                    // update when the run check failed.
                    testcase.AddTest(tresult_CE_191, true);
                    testcase.AddTest(tresult_7_1, true);
                }
                else
                {
                    // Only sub-result 11 is reported here; sub-results 2 to 10, 12 and every
                    // control error check are left out of the report.
                    tresult_5_11.UpdateTestResult(TestResult.Error);
                    tresult_5_11.UpdateTestDesc("BSUT removed power signal before applying final 9.6 ohms load");
                    testcase.AddTest(tresult_5_11, true);
                }
            }
            else
            {
                // Only sub-result 1 is added; no other sub-result appears in the report for this
                // run.
                tresult_5_1.UpdateTestResult(TestResult.Error);
                tresult_5_1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 12V ");
                testcase.AddTest(tresult_5_1, true);
            }
            return status;
        }
        #endregion
        /// <summary>
        /// Returns every captured message whose global packet index lies in the Phase3 phase found
        /// after the Endload switch, or an empty list when that switch or phase is missing.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            List<iMsg> iMsgs = new List<iMsg>();
            int iphasestartpktIndex = 0;
            int iphaseendpktIndex = 0;
            // The anchor lookup searches the full firmware assertion list and always passes 11 as
            // the previous load, whatever Endload is.
            AssersionMsg assStartmsg=ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.OhmsincreasingMode, 11);
            if (assStartmsg != null)
            {
                // Phase entries are scanned in list order and the first Phase3 entry holding any
                // QI message after the anchor is taken, e.g. a phase already running when the load
                // switched is chosen even though it began earlier.
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.Phase3)
                    {
                        QIMsg qiMsgstart = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (qiMsgstart != null)
                        {
                            // A non-null match implies the list is non-empty, so First and Last
                            // cannot throw here; the whole phase span is taken, not just the part
                            // after the anchor.
                            iphasestartpktIndex = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                            iphaseendpktIndex = QiPktData.QIPhaseControl[i].qIMsgs.Last().GlobalPktIndex;
                            break;
                        }
                    }
                }
                // An index of 0 is treated as not found, so a phase starting at global index 0
                // yields an empty result.
                if (iphasestartpktIndex > 0 && iphaseendpktIndex > 0)
                {
                    // Both bounds are inclusive, and messages of every category are copied in
                    // capture order.
                    for (int i = 0; i < QiPktData.allmgs.Count; i++)
                    {
                        if (QiPktData.allmgs[i].GlobalPktIndex >= iphasestartpktIndex && QiPktData.allmgs[i].GlobalPktIndex <= iphaseendpktIndex)
                            iMsgs.Add(QiPktData.allmgs[i]);
                    }
                }
            }
            return iMsgs;
        }

        /// <summary>
        /// Builds the expected status sequence that waitforvalidMsgs watches: element 1 is a QIVout
        /// packet, and elements 2 to 11 are load assertions from 192 down to 9.6 ohms, matching the
        /// steps ValidateSubTest later checks.
        /// </summary>
        public StatusMessage AddStatusMsgs_MP1B()
        {
            List<StatusMessageElement> lstStatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement tsmes1;
            // The third argument is the element's position in the sequence; the boolean is false
            // only for this first element.
            tsmes1 = new StatusMessageElement(MsgType.QIVout, false, 1);
            tsmes1.strReceivedExpData = "Tester established Communication with BSUT.";
            // Only this element sets a not-received prompt, asking the operator to adjust the
            // coil.
            tsmes1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessageElements.Add(tsmes1);
            StatusMessageElement tsmes192ohms;
            tsmes192ohms = new StatusMessageElement(MsgType.assertMsgsType, true, 2);
            tsmes192ohms.EloadinOhms = 192;
            tsmes192ohms.strReceivedExpData = "Tester draws Load of 192 ohms.";
            lstStatusMessageElements.Add(tsmes192ohms);
            StatusMessageElement tsmes96ohms;
            tsmes96ohms = new StatusMessageElement(MsgType.assertMsgsType, true, 3);
            tsmes96ohms.EloadinOhms = 96;
            tsmes96ohms.strReceivedExpData = "Tester draws Load of 96 ohms.";
            lstStatusMessageElements.Add(tsmes96ohms);
            StatusMessageElement tsmes54ohms;
            // Element 4 is named tsmes54ohms but carries 82 ohms, the same load as the fourth step
            // in ValidateSubTest.
            tsmes54ohms = new StatusMessageElement(MsgType.assertMsgsType, true, 4);
            tsmes54ohms.EloadinOhms = 82;
            tsmes54ohms.strReceivedExpData = "Tester draws Load of 82 ohms.";
            lstStatusMessageElements.Add(tsmes54ohms);
            StatusMessageElement tsmes42ohms;
            tsmes42ohms = new StatusMessageElement(MsgType.assertMsgsType, true, 5);
            tsmes42ohms.EloadinOhms = 42;
            tsmes42ohms.strReceivedExpData = "Tester draws Load of 42 ohms.";
            lstStatusMessageElements.Add(tsmes42ohms);
            StatusMessageElement tsmes27ohms;
            tsmes27ohms = new StatusMessageElement(MsgType.assertMsgsType, true, 6);
            tsmes27ohms.EloadinOhms = 27;
            tsmes27ohms.strReceivedExpData = "Tester draws Load of 27 ohms.";
            lstStatusMessageElements.Add(tsmes27ohms);
            StatusMessageElement tsmes20ohms;
            tsmes20ohms = new StatusMessageElement(MsgType.assertMsgsType, true, 7);
            tsmes20ohms.EloadinOhms = 20;
            tsmes20ohms.strReceivedExpData = "Tester draws Load of 20 ohms.";
            lstStatusMessageElements.Add(tsmes20ohms);
            StatusMessageElement tsmes16ohms;
            tsmes16ohms = new StatusMessageElement(MsgType.assertMsgsType, true, 8);
            tsmes16ohms.EloadinOhms = 16;
            tsmes16ohms.strReceivedExpData = "Tester draws Load of 16 ohms.";
            lstStatusMessageElements.Add(tsmes16ohms);
            StatusMessageElement tsmes13ohms;
            tsmes13ohms = new StatusMessageElement(MsgType.assertMsgsType, true, 9);
            tsmes13ohms.EloadinOhms = 13;
            tsmes13ohms.strReceivedExpData = "Tester draws Load of 13 ohms.";
            lstStatusMessageElements.Add(tsmes13ohms);
            StatusMessageElement tsmes11ohms;
            tsmes11ohms = new StatusMessageElement(MsgType.assertMsgsType, true, 10);
            tsmes11ohms.EloadinOhms = 11;
            tsmes11ohms.strReceivedExpData = "Tester draws Load of 11 ohms.";
            lstStatusMessageElements.Add(tsmes11ohms);
            StatusMessageElement tsmes9_6ohms;
            tsmes9_6ohms = new StatusMessageElement(MsgType.assertMsgsType, true, 11);
            tsmes9_6ohms.EloadinOhms = 9.6;
            // The last element's text announces a 120 s monitoring period after 9.6 ohms.
            tsmes9_6ohms.strReceivedExpData = "Tester draws Load of 9.6 ohms, Monitor power signal for 120S.";
            lstStatusMessageElements.Add(tsmes9_6ohms);
            // The 11 passed here equals the number of elements added above.
            return new StatusMessage(lstStatusMessageElements, 11);
        }
    }
}
