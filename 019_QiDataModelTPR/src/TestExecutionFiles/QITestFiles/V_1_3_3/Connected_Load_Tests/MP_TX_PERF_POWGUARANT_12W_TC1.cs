/*
 * Runs one connected-load test for the TPR_MP1C coil and grades the recorded packets into up to 21
 * sub-results. ExecuteTestcase starts the service, starts the test on the parallel coil section,
 * and requests regulation and then recording. It then waits for the ten status elements built by
 * AddStatusMsgs_MP1C and stores the captured messages as a QIvalidationhelper in the inherited
 * qIvalidationhelpers list. ValidateTest passes the first stored helper to ValidateSubTest, which
 * uses GetAppropiatePhasepackets to cut out the power transfer window tied to the 12 ohm load and
 * then walks the load steps from 240 down to 12 ohms. ExecuteTestcase must run before
 * ValidateTest, because validation reads only what execution stored.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTraTPR;
using System.Windows.Forms;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// Fills the abstract test hooks of TCExecutionAbstract. The pre-checks do no work, and the
    /// test is split in two stages: capturing packets in ExecuteTestcase and grading them in
    /// ValidateTest.
    /// </summary>
    class MP_TX_PERF_POWGUARANT_12W_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }
        /// <summary>
        /// Returns true without checking anything, so no precondition can stop this test from going
        /// on to validation.
        /// </summary>
        public override bool PreValidationCheck()
        { return true; }
        /// <summary>
        /// Captures packets for later grading and returns false in every case. The outcome is
        /// carried by the stored helper and the test result object, not by the return value.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is opened for every run, whether or not the test is selected, and
            // Stop_Service below also runs on both paths, so the two calls always come as a pair.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // This local is visible only inside ExecuteTestcase. The cl read in ValidateSubTest
            // resolves to a class member, not to this variable.
            CoilType cl = CoilType.TPR_MP1C;
            // When the test is not selected, nothing is captured and nothing is added to
            // qIvalidationhelpers, so ValidateTest sees only what the list already held.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type cl goes to the test start here and to the record request
                // below, so both calls name the same coil.
                ObjComm.StartTestCase_V_1_3(16, cl, SectionID.PARALLEL_COIL_SECTION, true, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);
                // Regulate 
                ObjComm.Pol_UserInteractions(TestAction.REGULATE, CoilType.NONE);
                // Recording is requested only after the regulate request has been sent, so the
                // capture starts from that point onward.
                ObjComm.Pol_UserInteractions(TestAction.STARTRECORD, CoilType.TPR_MP1C);
                // Waits for the messages described by AddStatusMsgs_MP1C, bounded by
                // QITimingParameters._5_MinutesDelay. The status list is built fresh on every
                // call.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_MP1C());
                // ValidateTest grades only qIvalidationhelpers[0]. If the list already held a
                // helper before this call, the capture added here would not be the one graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TPR_MP1C));
            }
            // Runs on both the selected and the unselected path, closing the service opened at the
            // start of the method.
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        /// <summary>
        /// Grades the capture and writes the outcome into testCase.TestResultObject. It returns
        /// false in every case.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retResult = false;
            // An empty list means no capture was stored, for example when the test was not
            // selected in ExecuteTestcase.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated. ValidateSubTest adds its sub-results to the
                // same TestResultObject that is passed in here.
                ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's own current result back to UpdateTestResult. This runs after
                // ValidateSubTest, so the update happens once the sub-results are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (this.testCase.TestResultObject.TestResult != TestResult._9_HPP_COIL_DEFAULT)
            {
                // Without a capture the test is graded as a test error rather than a fail. The one
                // exception is a result already set to _9_HPP_COIL_DEFAULT, which is kept
                // unchanged.
                testCase.TestResultObject.UpdateTestResult(TestResult.TE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retResult;
        }



        /// <summary>
        /// Builds up to 21 sub-results. Sub-tests 2 to 10 check each load switch, 12 to 19 check
        /// control error packets between each pair of adjacent loads, 21 checks them between the
        /// calibration load and 240 ohms, 20 checks the settled sequence at 12 ohms, and 11 checks
        /// the rectified voltage Vr there. A missing load is reported as a test error, not a fail,
        /// because it points at the setup.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Always returned as false. All results travel through testobj instead.
            bool retVal = false;
            // All 21 sub-results are created up front, so any branch below can set and add
            // whichever ones apply. The number given to each constructor is its sub-test index,
            // and a sub-result that is never added does not appear in testobj.
            QITestResult test1_Power_at_12V_with_load = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Establish_Communication_with_BSUT_and_Regulate_Vr(12V) ", 1);
            QITestResult test2_Switch_load_to_240ohms = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Set TPR to 240ohms Load ", 2);
            QITestResult test3_Switch_load_to_120ohms = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Set TPR to 120ohms Load", 3);
            QITestResult test4_Switch_load_to_82ohms = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Set TPR to 82ohms Load", 4);
            QITestResult test5_Switch_load_to_42ohms = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Set TPR to 42ohms Load", 5);
            QITestResult test6_Switch_load_to_27ohms = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Set TPR to 27ohms Load", 6);
            QITestResult test7_Switch_load_to_20ohms = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Set TPR to 20ohms Load", 7);
            QITestResult test8_Switch_load_to_16ohms = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Set TPR to 16ohms Load", 8);
            QITestResult test9_Switch_load_to_14_4_ohms = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Set TPR to 14.4ohms Load", 9);
            QITestResult test10_Switch_load_to_12_ohms = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Set TPR to 12ohms Load", 10);
            QITestResult test11_Vr = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } : Measure rectified voltage Vr", 11);
            QITestResult test12_CE_240 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } :Verify control error packets", 12);
            QITestResult test13_Switch_CE_240_120 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } :Verify control error packets", 13);
            QITestResult test14_Switch_CE_120_80 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } :Verify control error packets", 14);
            QITestResult test15_Switch_CE_80_42 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } :Verify control error packets", 15);
            QITestResult test16_Switch_CE27_42 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } :Verify control error packets", 16);
            QITestResult test17_Switch_CE27_20 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } :Verify control error packets", 17);
            QITestResult test18_Switch_CE16_20 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } :Verify control error packets", 18);
            QITestResult test19_Switch_CE16_14p4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } :Verify control error packets", 19);
            QITestResult test20_Switch_CE14p4_12 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } :Verify control error packets after applying 12 ohms", 20);
            QITestResult test21_Switch_CE12OHMS = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID } :Verify control error packets before applying 240 ohms", 21);

            // Sub-test 1 gates everything else. The helper receives test1 itself, so on success
            // test1 is added with whatever state ValidateBSUT_PTC left in it; on failure only
            // sub-test 1 is added, forced to a test error.
            if (ObjComm.objhelper.ValidateBSUT_PTC(test1_Power_at_12V_with_load, QiPktData.QIPhaseControl, 12, 5, true, true))
            {
                testobj.AddTest(test1_Power_at_12V_with_load, true);
                // This is the window of packets from the PTC phase tied to the 12 ohm assertion.
                // An empty list sends control to the else branch near the end, which reports
                // sub-test 10 alone.
                List<iMsg> qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 12, 30);


                if (qigarenteedpowermsgs.Count > 0)
                {
                    //Valid CE for all 
                    List<QIMsg> qiCEMsgs = new List<QIMsg>();
                    // Keeps only CE-category messages. The explicit cast to QIMsg throws
                    // InvalidCastException if a CE-category item is any other iMsg type.
                    foreach (var kvp in qigarenteedpowermsgs)
                        if (kvp.msgCategory == MsgCategory.CEMessage)
                            qiCEMsgs.Add((QIMsg)kvp);

                    // Every load step below searches this single list, which is filtered by
                    // category _240OHMSLOAD, for its own ohm value. Cast throws if a matching item
                    // is not an AssersionMsg.
                    List<AssersionMsg> qi240OHMSAssersionmsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory._240OHMSLOAD).Cast<AssersionMsg>().ToList();

                    /* 240 ohms load connection*/
                    AssersionMsg qi240OHMSLoad = ObjComm.objhelper.GetloadMessage(qi240OHMSAssersionmsgs, 240, EloadMode.AppliedVr);
                    // The 240 ohm search passes no previous load because it is the first step.
                    // Each later step passes the value found one step earlier as the last
                    // argument.
                    if (qi240OHMSLoad != null)
                    {
                        // Averages Vr and Vout over a 0.5 s window that starts 1 s after the load
                        // began. Times are in seconds, as the FormatTime call below shows, and
                        // every later load step reads the same two averages the same way.
                        var Vr240OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vr_Signal, qi240OHMSLoad.dStartTime + 1, 0.5);
                        var Vout240OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vout_Signal, qi240OHMSLoad.dStartTime + 1, 0.5);
                        // A pass only means the 240 ohm assertion was found in the window. The
                        // averages above are not compared to any limit.
                        test2_Switch_load_to_240ohms.UpdateTestResult(TestResult.PASS);
                        test2_Switch_load_to_240ohms.UpdateTestDesc($"TPR_MP1C Switched its load to 240ohms at: {StaticHelpers.FormatTime(qi240OHMSLoad.dStartTime, Units.SECONDS)}");
                        // Ties the sub-result to the assertion's global packet index and to its
                        // start and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test2_Switch_load_to_240ohms, qi240OHMSLoad.GlobalPktIndex, qi240OHMSLoad.dStartTime, qi240OHMSLoad.dStopTime);
                    }
                    else
                    {
                        // A missing assertion is a test error. The CE checks that need this load
                        // then report it as not applied instead of running.
                        test2_Switch_load_to_240ohms.UpdateTestResult(TestResult.TE);
                        test2_Switch_load_to_240ohms.UpdateTestDesc($"TPR_MP1C could not switched its load to 240ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(test2_Switch_load_to_240ohms, true);
                    // Vr defaults to 12 V. It changes only when an ENHANCEDCONFIG message exists
                    // and its decoded Active_Load is below 12.
                    double Vr = 12.0;
                    // Searches QiPktData.qIMsgs, the whole capture rather than the power window,
                    // and takes the first match.
                    QIMsg qi0x13 = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.ENHANCEDCONFIG);
                    if(qi0x13 != null)
                    {
                        var AL = ObjComm.objhelper.GetQIdecodedElement(qi0x13.iMsgElements, MsgDecodedEnum.Active_Load).DecodedVal;
                        if(AL < 12.0)
                        {
                            // Vr = V squared / AL, where V is parsed from the coil voltage text
                            // for cl. For example, V = 10 and AL = 8 give 100 / 8 = 12.5.
                            // double.Parse throws FormatException if the text is not a number.
                            Vr = Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(cl)), 2) / AL;
                        }
                    }
                    // Looks for the calibration assertion among all firmware assertion messages,
                    // passing the list's count, 240, the Vr found above, and 2.
                    AssersionMsg qi240OHMSLoadCalibration = ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 240, Vr, 2);
                    if (qi240OHMSLoadCalibration != null)
                    {
                        // Sub-test 21 needs both the calibration load and the 240 ohm load. If
                        // calibration is missing, that is what gets reported, even when 240 ohms
                        // is missing as well.
                        if (qi240OHMSLoad != null)
                        {
                            // Unlike the other CE checks, this one receives QiPktData.qIMsgs, the
                            // whole capture, rather than the CE messages from the power window.
                            ObjComm.objhelper.ValidateCEbetweenLoad(test21_Switch_CE12OHMS, QiPktData.qIMsgs, qi240OHMSLoadCalibration, qi240OHMSLoad);
                        }
                        else
                        {
                            test21_Switch_CE12OHMS.UpdateTestDesc($"Load 240ohms was not applied");
                            test21_Switch_CE12OHMS.UpdateTestResult(TestResult.TE);
                        }
                    }
                    else
                    {
                        test21_Switch_CE12OHMS.UpdateTestDesc($"Calibration load was not applied");
                        test21_Switch_CE12OHMS.UpdateTestResult(TestResult.TE);
                    }

                    // Switch  Load to 120 ohms
                    AssersionMsg qi120OHMSLoad = ObjComm.objhelper.GetloadMessage(qi240OHMSAssersionmsgs, 120, EloadMode.AppliedVr, 240);
                    // The 120 ohm search passes 240 as the previous load. The steps after it do
                    // the same with 120, 82, 42, 27, 20, 16 and 14.4, each looking up the next
                    // value in the list 82, 42, 27, 20, 16, 14.4, 12.
                    if (qi120OHMSLoad != null)
                    {
                        var Vr120OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vr_Signal, qi120OHMSLoad.dStartTime + 1, 0.5);
                        var Vout120OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vout_Signal, qi120OHMSLoad.dStartTime + 1, 0.5);
                        test3_Switch_load_to_120ohms.UpdateTestResult(TestResult.PASS);
                        test3_Switch_load_to_120ohms.UpdateTestDesc($"TPR_MP1C Switched its load to 120ohms at: {StaticHelpers.FormatTime(qi120OHMSLoad.dStartTime, Units.SECONDS)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test3_Switch_load_to_120ohms, qi120OHMSLoad.GlobalPktIndex, qi120OHMSLoad.dStartTime, qi120OHMSLoad.dStopTime);
                    }
                    else
                    {
                        test3_Switch_load_to_120ohms.UpdateTestResult(TestResult.TE);
                        test3_Switch_load_to_120ohms.UpdateTestDesc($"TPR_MP1C could not switched its load to 120ohms.verify setup and re-run.");
                    }
                    // Each switch sub-result is added as soon as it is graded, so sub-tests 2 to
                    // 10 land in load order, before any CE result.
                    testobj.AddTest(test3_Switch_load_to_120ohms, true);
                    // A CE check between adjacent loads runs only when both loads were found. If
                    // the earlier load is missing it is named; otherwise the later one is named.
                    // Either way, exactly one cause is reported.
                    if (qi240OHMSLoad != null)
                    {
                        if (qi120OHMSLoad != null)
                        {
                            // Sub-test 12 checks the span from 240 to 120 ohms, using qiCEMsgs,
                            // the CE messages of the power window.
                            ObjComm.objhelper.ValidateCEbetweenLoad(test12_CE_240, qiCEMsgs, qi240OHMSLoad, qi120OHMSLoad);
                        }
                        else
                        {
                            test12_CE_240.UpdateTestDesc($"Load 120ohms was not applied");
                            test12_CE_240.UpdateTestResult(TestResult.TE);
                        }
                    }
                    else
                    {
                        test12_CE_240.UpdateTestDesc($"Load 240ohms was not applied");
                        test12_CE_240.UpdateTestResult(TestResult.TE);
                    }
                    // Switch  Load to 82 ohms
                    AssersionMsg qi82OHMSLoad = ObjComm.objhelper.GetloadMessage(qi240OHMSAssersionmsgs, 82, EloadMode.AppliedVr, 120);
                    // This is the same pattern as the 120 ohm step, applied to 82 ohms. A test
                    // error here also blocks both the 120-to-82 and the 82-to-42 CE checks.
                    if (qi82OHMSLoad != null)
                    {
                        var Vr82OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vr_Signal, qi82OHMSLoad.dStartTime + 1, 0.5);
                        var Vout82OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vout_Signal, qi82OHMSLoad.dStartTime + 1, 0.5);
                        test4_Switch_load_to_82ohms.UpdateTestResult(TestResult.PASS);
                        test4_Switch_load_to_82ohms.UpdateTestDesc($"TPR_MP1C Switched its load to 82ohms at: {StaticHelpers.FormatTime(qi82OHMSLoad.dStartTime, Units.SECONDS)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test4_Switch_load_to_82ohms, qi82OHMSLoad.GlobalPktIndex, qi82OHMSLoad.dStartTime, qi82OHMSLoad.dStopTime);
                    }
                    else
                    {
                        test4_Switch_load_to_82ohms.UpdateTestResult(TestResult.TE);
                        test4_Switch_load_to_82ohms.UpdateTestDesc($"TPR_MP1C could not switched its load to 82ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(test4_Switch_load_to_82ohms, true);
                    if (qi120OHMSLoad != null)
                    {
                        if (qi82OHMSLoad != null)
                        {
                            // Sub-test 13 checks the span from 120 to 82 ohms, the two assertions
                            // passed here.
                            ObjComm.objhelper.ValidateCEbetweenLoad(test13_Switch_CE_240_120, qiCEMsgs, qi120OHMSLoad, qi82OHMSLoad);
                        }
                        else
                        {
                            test13_Switch_CE_240_120.UpdateTestDesc($"Load 82ohms was not applied");
                            test13_Switch_CE_240_120.UpdateTestResult(TestResult.TE);
                        }
                    }
                    else
                    {
                        test13_Switch_CE_240_120.UpdateTestDesc($"Load 120ohms was not applied");
                        test13_Switch_CE_240_120.UpdateTestResult(TestResult.TE);
                    }
                    // Switch  Load to 42 ohms
                    AssersionMsg qi42ohmsLoad = ObjComm.objhelper.GetloadMessage(qi240OHMSAssersionmsgs, 42, EloadMode.AppliedVr, 82);
                    if (qi42ohmsLoad != null)
                    {
                        var Vr42OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vr_Signal, qi42ohmsLoad.dStartTime + 1, 0.5);
                        var Vout42OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vout_Signal, qi42ohmsLoad.dStartTime + 1, 0.5);
                        test5_Switch_load_to_42ohms.UpdateTestResult(TestResult.PASS);
                        test5_Switch_load_to_42ohms.UpdateTestDesc($"TPR_MP1C Switched its load to 42ohms at: {StaticHelpers.FormatTime(qi42ohmsLoad.dStartTime, Units.SECONDS)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test5_Switch_load_to_42ohms, qi42ohmsLoad.GlobalPktIndex, qi42ohmsLoad.dStartTime, qi42ohmsLoad.dStopTime);
                    }
                    else
                    {
                        test5_Switch_load_to_42ohms.UpdateTestResult(TestResult.TE);
                        test5_Switch_load_to_42ohms.UpdateTestDesc($"TPR_MP1C could not switched its load to 42ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(test5_Switch_load_to_42ohms, true);
                    if (qi82OHMSLoad != null)
                    {
                        if (qi42ohmsLoad != null)
                        {
                            // Sub-test 14 checks the span from 82 to 42 ohms.
                            ObjComm.objhelper.ValidateCEbetweenLoad(test14_Switch_CE_120_80, qiCEMsgs, qi82OHMSLoad, qi42ohmsLoad);
                        }
                        else
                        {
                            test14_Switch_CE_120_80.UpdateTestDesc($"Load 42ohms was not applied");
                            test14_Switch_CE_120_80.UpdateTestResult(TestResult.TE);
                        }
                    }
                    else
                    {
                        test14_Switch_CE_120_80.UpdateTestDesc($"Load 82ohms was not applied");
                        test14_Switch_CE_120_80.UpdateTestResult(TestResult.TE);
                    }


                    // Switch  Load to 27 ohms
                    AssersionMsg qi27ohmsLoad = ObjComm.objhelper.GetloadMessage(qi240OHMSAssersionmsgs, 27, EloadMode.AppliedVr, 42);
                    if (qi27ohmsLoad != null)
                    {
                        var Vr27OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vr_Signal, qi27ohmsLoad.dStartTime + 1, 0.5);
                        var Vout27OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vout_Signal, qi27ohmsLoad.dStartTime + 1, 0.5);
                        test6_Switch_load_to_27ohms.UpdateTestResult(TestResult.PASS);
                        test6_Switch_load_to_27ohms.UpdateTestDesc($"TPR_MP1C Switched its load to 27ohms at: {StaticHelpers.FormatTime(qi27ohmsLoad.dStartTime, Units.SECONDS)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test6_Switch_load_to_27ohms, qi27ohmsLoad.GlobalPktIndex, qi27ohmsLoad.dStartTime, qi27ohmsLoad.dStopTime);
                    }
                    else
                    {
                        test6_Switch_load_to_27ohms.UpdateTestResult(TestResult.TE);
                        test6_Switch_load_to_27ohms.UpdateTestDesc($"TPR_MP1C could not switched its load to 27ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(test6_Switch_load_to_27ohms, true);
                    if (qi42ohmsLoad != null)
                    {
                        if (qi27ohmsLoad != null)
                        {
                            // Sub-test 15 checks the span from 42 to 27 ohms.
                            ObjComm.objhelper.ValidateCEbetweenLoad(test15_Switch_CE_80_42, qiCEMsgs, qi42ohmsLoad, qi27ohmsLoad);
                        }
                        else
                        {
                            test15_Switch_CE_80_42.UpdateTestDesc($"Load 27ohms was not applied");
                            test15_Switch_CE_80_42.UpdateTestResult(TestResult.TE);
                        }
                    }
                    else
                    {
                        test15_Switch_CE_80_42.UpdateTestDesc($"Load 42ohms was not applied");
                        test15_Switch_CE_80_42.UpdateTestResult(TestResult.TE);
                    }


                    // Switch  Load to 20 ohms
                    AssersionMsg qi20ohmsLoad = ObjComm.objhelper.GetloadMessage(qi240OHMSAssersionmsgs, 20, EloadMode.AppliedVr,27);
                    if (qi20ohmsLoad != null)
                    {
                        var Vr20OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vr_Signal, qi20ohmsLoad.dStartTime + 1, 0.5);
                        var Vout20OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vout_Signal, qi20ohmsLoad.dStartTime + 1, 0.5);
                        test7_Switch_load_to_20ohms.UpdateTestResult(TestResult.PASS);
                        test7_Switch_load_to_20ohms.UpdateTestDesc($"TPR_MP1C Switched its load to 20ohms at: {StaticHelpers.FormatTime(qi20ohmsLoad.dStartTime, Units.SECONDS)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test7_Switch_load_to_20ohms, qi20ohmsLoad.GlobalPktIndex, qi20ohmsLoad.dStartTime, qi20ohmsLoad.dStopTime);
                    }
                    else
                    {
                        test7_Switch_load_to_20ohms.UpdateTestResult(TestResult.TE);
                        test7_Switch_load_to_20ohms.UpdateTestDesc($"TPR_MP1C could not switched its load to 20ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(test7_Switch_load_to_20ohms, true);
                    if (qi27ohmsLoad != null)
                    {
                        if (qi20ohmsLoad != null)
                        {
                            // Sub-test 16 checks the span from 27 to 20 ohms.
                            ObjComm.objhelper.ValidateCEbetweenLoad(test16_Switch_CE27_42, qiCEMsgs, qi27ohmsLoad, qi20ohmsLoad);
                        }
                        else
                        {
                            test16_Switch_CE27_42.UpdateTestDesc($"Load 20ohms was not applied");
                            test16_Switch_CE27_42.UpdateTestResult(TestResult.TE);
                        }
                    }
                    else
                    {
                        test16_Switch_CE27_42.UpdateTestDesc($"Load 27ohms was not applied");
                        test16_Switch_CE27_42.UpdateTestResult(TestResult.TE);
                    }



                    // Switch  Load to 16 ohms
                    AssersionMsg qi16ohmsLoad = ObjComm.objhelper.GetloadMessage(qi240OHMSAssersionmsgs, 16, EloadMode.AppliedVr, 20);
                    if (qi16ohmsLoad != null)
                    {
                        var Vr16OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vr_Signal, qi16ohmsLoad.dStartTime + 1, 0.5);
                        var Vout16OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vout_Signal, qi16ohmsLoad.dStartTime + 1, 0.5);
                        test8_Switch_load_to_16ohms.UpdateTestResult(TestResult.PASS);
                        test8_Switch_load_to_16ohms.UpdateTestDesc($"TPR_MP1C Switched its load to 16ohms at: {StaticHelpers.FormatTime(qi16ohmsLoad.dStartTime, Units.SECONDS)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test8_Switch_load_to_16ohms, qi16ohmsLoad.GlobalPktIndex, qi16ohmsLoad.dStartTime, qi16ohmsLoad.dStopTime);
                    }
                    else
                    {
                        test8_Switch_load_to_16ohms.UpdateTestResult(TestResult.TE);
                        test8_Switch_load_to_16ohms.UpdateTestDesc($"TPR_MP1C could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(test8_Switch_load_to_16ohms, true);
                    if (qi20ohmsLoad != null)
                    {
                        if (qi16ohmsLoad != null)
                        {
                            // Sub-test 17 checks the span from 20 to 16 ohms.
                            ObjComm.objhelper.ValidateCEbetweenLoad(test17_Switch_CE27_20, qiCEMsgs, qi20ohmsLoad, qi16ohmsLoad);
                        }
                        else
                        {
                            test17_Switch_CE27_20.UpdateTestDesc($"Load 16ohms was not applied");
                            test17_Switch_CE27_20.UpdateTestResult(TestResult.TE);
                        }
                    }
                    else
                    {
                        test17_Switch_CE27_20.UpdateTestDesc($"Load 20ohms was not applied");
                        test17_Switch_CE27_20.UpdateTestResult(TestResult.TE);
                    }

                    // Switch  Load to 14.4 ohms
                    AssersionMsg qi14_4_ohmsLoad = ObjComm.objhelper.GetloadMessage(qi240OHMSAssersionmsgs, 14.4, EloadMode.AppliedVr, 16);
                    if (qi14_4_ohmsLoad != null)
                    {
                        var Vr14_4_OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vr_Signal, qi14_4_ohmsLoad.dStartTime + 1, 0.5);
                        var Vout14_4_OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vout_Signal, qi14_4_ohmsLoad.dStartTime + 1, 0.5);
                        test9_Switch_load_to_14_4_ohms.UpdateTestResult(TestResult.PASS);
                        test9_Switch_load_to_14_4_ohms.UpdateTestDesc($"TPR_MP1C Switched its load to 14.4ohms at: {StaticHelpers.FormatTime(qi14_4_ohmsLoad.dStartTime, Units.SECONDS)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test9_Switch_load_to_14_4_ohms, qi14_4_ohmsLoad.GlobalPktIndex, qi14_4_ohmsLoad.dStartTime, qi14_4_ohmsLoad.dStopTime);
                    }
                    else
                    {
                        test9_Switch_load_to_14_4_ohms.UpdateTestResult(TestResult.TE);
                        test9_Switch_load_to_14_4_ohms.UpdateTestDesc($"TPR_MP1C could not switched its load to 14.4ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(test9_Switch_load_to_14_4_ohms, true);
                    if (qi16ohmsLoad != null)
                    {
                        if (qi14_4_ohmsLoad != null)
                        {
                            // Sub-test 18 checks the span from 16 to 14.4 ohms.
                            ObjComm.objhelper.ValidateCEbetweenLoad(test18_Switch_CE16_20, qiCEMsgs, qi16ohmsLoad, qi14_4_ohmsLoad);
                        }
                        else
                        {
                            test18_Switch_CE16_20.UpdateTestDesc($"Load 14.4ohms was not applied");
                            test18_Switch_CE16_20.UpdateTestResult(TestResult.TE);
                        }
                    }
                    else
                    {
                        test18_Switch_CE16_20.UpdateTestDesc($"Load 16ohms was not applied");
                        test18_Switch_CE16_20.UpdateTestResult(TestResult.TE);
                    }


                    // Switch  Load to 12 ohms
                    AssersionMsg qi12_ohmsLoad = ObjComm.objhelper.GetloadMessage(qi240OHMSAssersionmsgs, 12, EloadMode.AppliedVr, 14.4);
                    // The 12 ohm assertion found here is also the anchor for sub-tests 19, 20 and
                    // 11. If it is missing, all three report a test error or stay unset.
                    if (qi12_ohmsLoad != null)
                    {
                        var Vr12_OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vr_Signal, qi12_ohmsLoad.dStartTime + 1, 0.5);
                        var Vout12_OHMS = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vout_Signal, qi12_ohmsLoad.dStartTime + 1, 0.5);
                        test10_Switch_load_to_12_ohms.UpdateTestResult(TestResult.PASS);
                        test10_Switch_load_to_12_ohms.UpdateTestDesc($"TPR_MP1C Switched its load to 12ohms at: {StaticHelpers.FormatTime(qi12_ohmsLoad.dStartTime, Units.SECONDS)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test10_Switch_load_to_12_ohms, qi12_ohmsLoad.GlobalPktIndex, qi12_ohmsLoad.dStartTime, qi12_ohmsLoad.dStopTime);
                    }
                    else
                    {
                        test10_Switch_load_to_12_ohms.UpdateTestResult(TestResult.TE);
                        test10_Switch_load_to_12_ohms.UpdateTestDesc($"TPR_MP1C could not switched its load to 12ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(test10_Switch_load_to_12_ohms, true);
                    if (qi14_4_ohmsLoad != null)
                    {
                        if (qi12_ohmsLoad != null)
                        {
                            // Sub-test 19 checks the span from 14.4 to 12 ohms, the last adjacent
                            // pair.
                            ObjComm.objhelper.ValidateCEbetweenLoad(test19_Switch_CE16_14p4, qiCEMsgs, qi14_4_ohmsLoad, qi12_ohmsLoad);
                        }
                        else
                        {
                            test19_Switch_CE16_14p4.UpdateTestDesc($"Load 12ohms was not applied");
                            test19_Switch_CE16_14p4.UpdateTestResult(TestResult.TE);
                        }
                    }
                    else
                    {
                        test19_Switch_CE16_14p4.UpdateTestDesc($"Load 14.4ohms was not applied");
                        test19_Switch_CE16_14p4.UpdateTestResult(TestResult.TE);
                    }
                    // CE results are added only after all load-switch results, with 21 first and
                    // then 12 to 19. The final order in testobj is therefore 1 to 10, 21, 12 to
                    // 19, 20, 11.
                    testobj.AddTest(test21_Switch_CE12OHMS, true);
                    testobj.AddTest(test12_CE_240, true);
                    testobj.AddTest(test13_Switch_CE_240_120, true);
                    testobj.AddTest(test14_Switch_CE_120_80, true);
                    testobj.AddTest(test15_Switch_CE_80_42, true);
                    testobj.AddTest(test16_Switch_CE27_42, true);
                    testobj.AddTest(test17_Switch_CE27_20, true);
                    testobj.AddTest(test18_Switch_CE16_20, true);
                    testobj.AddTest(test19_Switch_CE16_14p4, true);



                    /* 12 ohms load connection*/
                    if (qi12_ohmsLoad != null)
                    {
                        // Selects Control_Error packets that start after the 12 ohm load began and
                        // before the last window packet stopped. Last() cannot throw here because
                        // the window was checked to be non-empty.
                        var qiCEMsgs12ohms = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.CEMessage && x.dStartTime > qi12_ohmsLoad.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll( x=> x.msgType == MsgType.Control_Error);
                        // Fewer than 10 packets cannot hold the run of 10 required below, so this
                        // case fails straight away without the search.
                        if (qiCEMsgs12ohms.Count >= 10)
                        {
                            // Asks for a run of consecutive packets whose values are -1, 0 or +1,
                            // passing 10 as the length. A null result, or one shorter than 10,
                            // fails sub-test 20.
                            var CE12ohmsSeq = ObjComm.objhelper.GetMaxConsitiveCEVal(qiCEMsgs12ohms, 10, new List<double>() { -1, 0, 1 });
                            if (CE12ohmsSeq != null)
                            {
                                if (CE12ohmsSeq.Count >= 10)
                                {
                                    // Sub-test 11 is measured only on this path. On every other
                                    // path through the 12 ohm block it is still added at the end,
                                    // in whatever state its constructor left it.
                                    test20_Switch_CE14p4_12.UpdateTestDesc($"Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 12ohm");
                                    test20_Switch_CE14p4_12.UpdateTestResult(TestResult.PASS);

                                    // Stays 0 only when the last packet is null, and in that case
                                    // it is never recorded.
                                    double measuredVr = 0;
                                    if (qi12_ohmsLoad != null)
                                    {
                                        var qiLastCEMsg = CE12ohmsSeq.Last();
                                        if (qiLastCEMsg != null)
                                        {
                                            // Samples Vr over 10 ms starting 40 ms
                                            // before the last packet of the settled run, so the
                                            // reading falls inside the regulated window and not on
                                            // the packet itself.
                                            measuredVr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppSignalTypes._Vr_Signal, qiLastCEMsg.dStartTime - 0.04, 0.01);
                                            // Limits are 12 V plus or minus 5 percent, that is
                                            // 11.4 to 12.6 V; a reading outside them is graded as
                                            // a fail.
                                            if (measuredVr < 11.4 || measuredVr > 12.6)
                                                test11_Vr.UpdateTestResult(TestResult.FAIL);
                                            else
                                                test11_Vr.UpdateTestResult(TestResult.PASS);
                                            // The reported time is the sampling point, 40 ms
                                            // before the last packet's start, not the packet time
                                            // itself.
                                            test11_Vr.UpdateTestDesc($"Measured voltage is {StaticHelpers.FormatVolt(measuredVr, Units.VOLTS)} ,at {StaticHelpers.FormatTime(qiLastCEMsg.dStartTime - 0.04, Units.SECONDS)} Limits[11.4v ~ 12.6v]");
                                            // Both start and stop are shifted by 0.04 s. For a
                                            // packet from 100.00 to 100.02 s, the mapped range
                                            // becomes 99.96 to 99.98 s.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(test11_Vr, qiLastCEMsg.GlobalPktIndex, qiLastCEMsg.dStartTime - 0.04, qiLastCEMsg.dStopTime - 0.04);
                                            // The reading is also stored as the load_voltage_Vmin
                                            // measurement in volts, keyed by the last packet's
                                            // unshifted start time as text.
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.load_voltage_Vmin, qiLastCEMsg?.dStartTime.ToString(), measuredVr, Measurement_Unit.Volt));
                                        }
                                        else
                                        {
                                            // A null last packet in the run is graded as a test
                                            // error rather than a fail.
                                            test11_Vr.UpdateTestDesc($"BSUT could not regulate voltage at Final load");
                                            test11_Vr.UpdateTestResult(TestResult.TE);
                                        }
                                    }
                                }
                                else
                                {

                                    // Here enough packets arrived, but the run of -1, 0 and +1
                                    // values was too short. The load was applied, so this is
                                    // graded as a fail rather than a test error.
                                    test20_Switch_CE14p4_12.UpdateTestDesc($"Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 12ohm");
                                    test20_Switch_CE14p4_12.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                test20_Switch_CE14p4_12.UpdateTestDesc($"Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 12ohm");
                                test20_Switch_CE14p4_12.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            test20_Switch_CE14p4_12.UpdateTestDesc($"Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 12ohm");
                            test20_Switch_CE14p4_12.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // A missing 12 ohm load is a test error here, just as it is for sub-tests
                        // 10 and 19.
                        test20_Switch_CE14p4_12.UpdateTestDesc($"Tester failed to apply 12ohm");
                        test20_Switch_CE14p4_12.UpdateTestResult(TestResult.TE);
                    }
                    // Sub-tests 20 and 11 are added last on every path that enters the power
                    // window branch.
                    testobj.AddTest(test20_Switch_CE14p4_12, true);
                    testobj.AddTest(test11_Vr, true);
                }
                else
                {
                    // With no power window, sub-test 10 is the only result added after sub-test 1.
                    // Sub-tests 2 to 9, the CE results and the Vr result are never added.
                    test10_Switch_load_to_12_ohms.UpdateTestResult(TestResult.TE);
                    test10_Switch_load_to_12_ohms.UpdateTestDesc("BSUT removed power signal before applying final 12 ohms load");
                    testobj.AddTest(test10_Switch_load_to_12_ohms, true);
                }
            }
            else
            {
                // A failed PTC check ends validation here, leaving a single test-error result.
                test1_Power_at_12V_with_load.UpdateTestResult(TestResult.TE);
                test1_Power_at_12V_with_load.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 12V ");
                testobj.AddTest(test1_Power_at_12V_with_load, true);
            }
            return retVal;
        }
        // Get the packets of the power transfer phase that follows the end load assertion
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            // Returns every packet in allmgs whose global index lies within the first PTC phase
            // that holds a packet after the Endload assertion, inclusive at both ends. For
            // example, an assertion at index 500 and a qualifying phase spanning 480 to 900 give
            // packets 480 to 900, so the window can start before the assertion.
            List<iMsg> qigarenteedpowermsgs = new List<iMsg>();
            // Zero means not found. A start or stop index of 0 therefore yields an empty list,
            // even when a phase really begins at index 0.
            int iStartPktIndex = 0, iStopPktindex = 0;
            // Searches all firmware assertion messages, not one category, with 14.4 as the
            // previous load, which matches the 12 ohm step when Endload is 12.
            AssersionMsg asa = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.AppliedVr, 14.4);

            if (asa != null)
            {
                // Phases are checked in list order, and the loop stops at the first PTC phase that
                // qualifies. Earlier PTC phases whose packets all precede the assertion are
                // skipped.
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.PTC)
                    {
                        // A phase qualifies when any of its packets has a higher global index than
                        // the assertion.
                        QIMsg qiMsgAfterLoad = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > asa.GlobalPktIndex);
                        if (qiMsgAfterLoad != null)
                        {
                            // First() and Last() cannot throw here, because Find has just returned
                            // a packet from this same list.
                            iStartPktIndex = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                            iStopPktindex = QiPktData.QIPhaseControl[i].qIMsgs.Last().GlobalPktIndex;
                            break;
                        }
                    }
                }
            }
            if (iStartPktIndex > 0 && iStopPktindex > 0)
            {
                for (int i = 0; i < QiPktData.allmgs.Count; i++)
                {
                    // Scans the whole capture rather than the phase's own list, so packets of
                    // every category between the two indexes are included. That is how the caller
                    // finds both assertion and CE messages in the window.
                    if (QiPktData.allmgs[i].GlobalPktIndex >= iStartPktIndex && QiPktData.allmgs[i].GlobalPktIndex <= iStopPktindex)
                    {
                        qigarenteedpowermsgs.Add(QiPktData.allmgs[i]);
                    }
                }
            }
            return qigarenteedpowermsgs;
        }
        /// <summary>
        /// Builds the ten expectations that ExecuteTestcase waits for: one Control_Error packet,
        /// then one assertion per load, in the same order ValidateSubTest checks them, from 240
        /// down to 12 ohms.
        /// </summary>
        public StatusMessage AddStatusMsgs_MP1C()
        {
            List<StatusMessageElement> ListstatusMsg = new List<StatusMessageElement>();
            // Only this first element carries a not-received text, the prompt shown while
            // communication is missing. Its second argument is false, while every load element
            // passes true.
            StatusMessageElement Initialstat = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Time_Diff)
            {
                strReceivedExpData = $"Tester established Communication with BSUT.",
                strNotreceivedExpData = $"Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            ListstatusMsg.Add(Initialstat);
            // The third argument rises by one per element, from 2 to 10, and EloadinOhms gives the
            // load value for each element.
            StatusMessageElement statload240Ohms = new StatusMessageElement(MsgType.Assersion, true, 2, MsgDecodedEnum.Time_Diff) { EloadinOhms = 240, strReceivedExpData = $"Tester draws Load of 240 ohms." };
            ListstatusMsg.Add(statload240Ohms);
            StatusMessageElement statload120ohms = new StatusMessageElement(MsgType.Assersion, true, 3, MsgDecodedEnum.Time_Diff) { EloadinOhms = 120, strReceivedExpData = $"Tester draws Load of 120 ohms." };
            ListstatusMsg.Add(statload120ohms);
            StatusMessageElement statload82ohms = new StatusMessageElement(MsgType.Assersion, true, 4, MsgDecodedEnum.Time_Diff) { EloadinOhms = 82, strReceivedExpData = $"Tester draws Load of 82 ohms." };
            ListstatusMsg.Add(statload82ohms);
            StatusMessageElement statload42Ohms = new StatusMessageElement(MsgType.Assersion, true, 5, MsgDecodedEnum.Time_Diff) { EloadinOhms = 42, strReceivedExpData = $"Tester draws Load of 42 ohms." };
            ListstatusMsg.Add(statload42Ohms);
            StatusMessageElement statload27Ohms = new StatusMessageElement(MsgType.Assersion, true, 6, MsgDecodedEnum.Time_Diff) { EloadinOhms = 27, strReceivedExpData = $"Tester draws Load of 27 ohms." };
            ListstatusMsg.Add(statload27Ohms);
            StatusMessageElement statload20Ohms = new StatusMessageElement(MsgType.Assersion, true, 7, MsgDecodedEnum.Time_Diff) { EloadinOhms = 20, strReceivedExpData = $"Tester draws Load of 20 ohms." };
            ListstatusMsg.Add(statload20Ohms);
            StatusMessageElement statload16Ohms = new StatusMessageElement(MsgType.Assersion, true, 8, MsgDecodedEnum.Time_Diff) { EloadinOhms = 16, strReceivedExpData = $"Tester draws Load of 16 ohms." };
            ListstatusMsg.Add(statload16Ohms);
            StatusMessageElement statload14p4Ohms = new StatusMessageElement(MsgType.Assersion, true, 9, MsgDecodedEnum.Time_Diff) { EloadinOhms = 14.4, strReceivedExpData = $"Tester draws Load of 14.4 ohms." };
            ListstatusMsg.Add(statload14p4Ohms);
            // The last load element is the only one whose text asks for the power signal to be
            // monitored for 120 s.
            StatusMessageElement statload12Ohms = new StatusMessageElement(MsgType.Assersion, true, 10, MsgDecodedEnum.Time_Diff) { EloadinOhms = 12, strReceivedExpData = $"Tester draws Load of 12 ohms, Monitor power signal for 120S." };
            ListstatusMsg.Add(statload12Ohms);
            // The 10 equals the number of elements added above, one communication element plus
            // nine loads.
            return new StatusMessage(ListstatusMsg, 10);

        }
    }
}
