/*
 * Runs a guaranteed-power test on a TPR MP3 coil and then grades the captured packets against a
 * descending resistive load sequence of 192, 96, 82, 42, 27, 20, 16, 13, 11 and 9.6 ohms.
 * ExecuteTestcase drives the tester, waits for the status steps built by AddStatusMsgs_MP3, and
 * stores the captured messages in qIvalidationhelpers. ValidateTest must run after that, because
 * it hands the first stored helper to ValidateSubTest. ValidateSubTest narrows the packets to one
 * power-transfer phase through GetAppropiatePhasepackets. It then grades each load switch, the
 * control error packets between neighbouring loads, a run of control error packets after 9.6 ohms,
 * and the final rectified voltage.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using static AppFrameWork.StaticHelpers;
using System.Linq;
using static QiDataModelTPR.ModuleHelperTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// This Object Contains all the test details regarding the single test case.
    /// </summary>
    internal class MP_TX_PERF_POWGUARANT_15W_TC2 : TCExecutionAbstract
    {

        /// <summary>
        /// Does nothing, so no setup or hardware check runs before ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Returns true unconditionally, so validation is never blocked at this stage.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }


       
        /// <summary>
        /// Returns the local flag, which no line here ever changes from false. Results reach
        /// ValidateTest only through the helper added to qIvalidationhelpers. If the test is not
        /// selected, the service is still started and stopped, but nothing is captured, and
        /// ValidateTest then reports FailedToExecute.
        /// </summary>
        public override bool ExecuteTestcase()
        {
          
            bool iret = false;
            FWAppObj.FWHost.ShowMessage("This Test case requires both TPR#MP3 coil and 1.5mm Spacer, Please keep 1.5mm spacer in between TPR#MP3 coil and BSUT");
            ObjComm.Start_Service(testCase.TestId);
            // The same coil type feeds the start call, the execute interaction and the validation
            // helper, so the stored packets are tagged with the MP3 coil.
            CoilType tmpcoiltype = CoilType.TPR_MP3;
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The fixed argument 17 is passed through as it stands, together with the MP3 coil
                // type.
                ObjComm.StartTestCase_V_1_3(17, tmpcoiltype);
                ObjComm.Pol_UserInteractions(TestAction.UserInteractions_Msgs, CoilType.TPR_MP2, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ExecuteTest, tmpcoiltype, true, true);
                // Blocks on the expected status sequence from AddStatusMsgs_MP3, with the
                // five-minute timing parameter as the limit. The loads the capture waits for are
                // therefore the same ones ValidateSubTest later searches for.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_MP3());
                // Only the first helper in this list is ever read, by ValidateTest. Adding a
                // second capture to the same list would not change the grading.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestValidation, tmpcoiltype));
            }
            // Runs whether or not the test was selected, so every Start_Service above is paired
            // with a Stop_Service.
            ObjComm.Stop_Service(testCase.TestId);
            return iret;
        }



        /// <summary>
        /// If a capture exists, the first one is graded and the resulting TestResult is passed back
        /// through UpdateTestResult. If no capture exists, the run is marked FailedToExecute,
        /// unless it was already Cancelled, which keeps that status.
        /// </summary>
        public override bool ValidateTest()
        {
            bool iret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Grades only index 0; the Count check above ensures the list is not empty here.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest left on the same object, so any
                // handling inside UpdateTestResult sees the final value.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.Cancelled)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FailedToExecute);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return iret;
        }

        /// <summary>
        /// Builds one result object per step, numbered 2280 to 2300 plus 2307 and 2308, and adds
        /// them to the test case in report order. The order is: communication, the ten load
        /// switches, the control error checks before and between loads, the check after 9.6 ohms,
        /// and the voltage measurement. Each between-loads check covers the interval from one load
        /// assertion to the next, and the check is named after the earlier load. The method returns
        /// a local flag that nothing here sets, so it returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testcase, QIvalidationhelper QiPktData)
        {
            bool iret = false;
            /// <summary>
            /// 2280.Establish communication with BSUT
            /// </summary>
            QITestResult Establish_Communication_with_BSUT_and_Regulate_Vr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Establish_Communication_with_BSUT_and_Regulate_Vr ", 2280);

            /// <summary>
            /// 2281.Set_TPR to 192ohms Load
            /// </summary>
            QITestResult Set_TPR_to_192_ohms_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set_TPR to 192ohms Load ", 2281);

            /// <summary>
            /// 2282.Set_TPR to 96ohms Load
            /// </summary>
            QITestResult Set_TPR_to_96_ohms_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set_TPR to 96ohms Load", 2282);

            /// <summary>
            /// 2283.Set_TPR to 82ohms Load
            /// </summary>
            QITestResult Set_TPR_to_82_ohms_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set_TPR to 82ohms Load", 2283);

            /// <summary>
            /// 2284.Set_TPR to 42ohms Load
            /// </summary>
            QITestResult Set_TPR_to_42_ohms_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set_TPR to 42ohms Load", 2284);

            /// <summary>
            /// 2285.Set_TPR to 27ohms Load
            /// </summary>
            QITestResult Set_TPR_to_27_ohms_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set_TPR to 27ohms Load", 2285);

            /// <summary>
            /// 2286.Set_TPR to 20ohms Load
            /// </summary>
            QITestResult Set_TPR_to_20_ohms_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set_TPR to 20ohms Load", 2286);

            /// <summary>
            /// 2287.Set_TPR to 16ohms Load
            /// </summary>
            QITestResult Set_TPR_to_16_ohms_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set_TPR to 16ohms Load", 2287);

            /// <summary>
            /// 2288.Set_TPR to 13ohms Load
            /// </summary>
            QITestResult Set_TPR_to_13_ohms_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set_TPR to 13ohms Load", 2288);

            /// <summary>
            /// 2289.Set_TPR to 11ohms Load
            /// </summary>
            QITestResult Set_TPR_to_11_ohms_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set_TPR to 11ohms Load", 2289);

            /// <summary>
            /// 2290.Set_TPR to 9.6ohms Load
            /// </summary>
            QITestResult Set_TPR_to_9pt6_ohms_Load = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Set_TPR to 9.6ohms Load", 2290);

            /// <summary>
            /// 2291.Measure rectified voltage Vr
            /// </summary>
            QITestResult Measure_rectified_voltage_Vr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure rectified voltage Vr", 2291);

            /// <summary>
            /// 2292.Verify control error packets
            /// </summary>
            QITestResult Verify_CE_packets_at_192_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets", 2292);

            /// <summary>
            /// 2293.Verify control error packets
            /// </summary>
            QITestResult Verify_CE_packets_at_96_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets", 2293);

            /// <summary>
            /// 2294.Verify control error packets
            /// </summary>
            QITestResult Verify_CE_packets_at_82_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets", 2294);

            /// <summary>
            /// 2295.Verify control error packets
            /// </summary>
            QITestResult Verify_CE_packets_at_42_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets", 2295);
            
            /// <summary>
            /// 2296.Verify control error packets
            /// </summary>
            QITestResult Verify_CE_packets_at_27_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets", 2296);
           
            /// <summary>
            /// 2297.Verify control error packets
            /// </summary>
            QITestResult Verify_CE_packets_at_20_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets", 2297);
          
            /// <summary>
            /// 2298.Verify control error packets
            /// </summary>
            QITestResult Verify_CE_packets_at_16_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets", 2298);
          
            /// <summary>
            /// 2299.Verify control error packets
            /// </summary>
            QITestResult Verify_CE_packets_at_13_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets", 2299);
           
            /// <summary>
            /// 2300.Verify control error packets
            /// </summary>
            QITestResult Verify_CE_packets_at_11_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets", 2300);
            
            /// <summary>
            /// 2307.Verify control error packets after applying 9.6 ohms
            /// </summary>
            QITestResult Verify_CE_After_9pt6_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets after applying 9.6 ohms ", 2307);

            /// <summary>
            /// 2308.Verify control error packets before applying 192 ohms
            /// </summary>
            QITestResult Verify_CE_Before_192pt6_Ohm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :" + "Verify control error packets before applying 192 ohms ", 2308);

            // Gate for the whole grading. It passes the phase-control list, the fixed values 12
            // and 5 and two true flags; the failure text below reports Vr = 12 V. On failure only
            // the communication result is added, and no load step is graded.
            if (ObjComm.objhelper.ValidateBSUT_PTC(Establish_Communication_with_BSUT_and_Regulate_Vr, QiPktData.QIPhaseControl, 12, 5, true, true))
            {
                testcase.AddTest(Establish_Communication_with_BSUT_and_Regulate_Vr);
                // Collects every captured message inside the power-transfer phase that holds a
                // packet after the 9.6 ohm assertion. An empty list means that phase was not
                // found, and the else branch at the end then reports that power was removed before
                // the final load.
                List<iMsg> qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 9.6, ObjComm.QITimingParameters._6_MinutesDelay);
                if (qigarenteedpowermsgs.Count > 0)
                {
                    // Only QI-category messages from the phase window are copied, as QIMsg, so
                    // that the between-loads control error checks look only at that window.
                    List<QIMsg> CEMsgsBetAssertionAtEnd = new List<QIMsg>();
                    foreach (var item in qigarenteedpowermsgs)
                    {
                        if (item.msgCategory == MsgCategory.QIMsgs)
                        {
                            CEMsgsBetAssertionAtEnd.Add((QIMsg)item);
                        }
                    }
                    // Assertion messages from the same window are the source for every load lookup
                    // below. A load applied outside the power-transfer phase is therefore reported
                    // as not switched.
                    List<AssersionMsg> cslinqbsc = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.FWAssertionMsgs).Cast<AssersionMsg>().ToList();
                    /// <summary>
                    //2281.Set_TPR to 192ohms Load
                    /// </summary
                    AssersionMsg asr192ohms = ObjComm.objhelper.GetloadMessage(cslinqbsc, 192, EloadMode.Resistive);
                    // A found 192 ohm assertion marks the step PASS, with its start time formatted
                    // in milliseconds. A missing assertion marks it FailedToExecute. Either way,
                    // the result is added right after this branch.
                    if (asr192ohms != null)
                    {
                        double idel = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Iload, asr192ohms.dStartTime + 1.0, .5);
                        double vdreg = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, asr192ohms.dStartTime + 1.0, .5);
                        Set_TPR_to_192_ohms_Load.UpdateTestResult(TestResult.PASS);
                        Set_TPR_to_192_ohms_Load.UpdateTestDesc("TPR_MP3 Switched its load to 192ohms at: " + StaticHelpers.FormatTime(asr192ohms.dStartTime, Units.MILLI));
                        Map_TestResult_Index_Timing(Set_TPR_to_192_ohms_Load, asr192ohms.GlobalPktIndex, asr192ohms.dStartTime, asr192ohms.dStopTime);
                    }
                    else
                    {
                        Set_TPR_to_192_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                        Set_TPR_to_192_ohms_Load.UpdateTestDesc("TPR_MP3 could not switched its load to 192ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(Set_TPR_to_192_ohms_Load);

                    // Resistance bound used to find the calibration load. It stays 9.6 unless a
                    // rectified power packet reports a held-off value below 15.0. In that case it
                    // becomes coil voltage squared divided by that value; for example, a voltage
                    // of 12 and a value of 10 give 144 / 10 = 14.4. A held-off value of 0 also
                    // passes the check, and the double division then gives infinity.
                    double X906 = 9.6;

                    // Searches the full QI list of the capture, not the phase window, and takes
                    // the first rectified power packet; if there is none, X906 keeps 9.6.
                    QIMsg rpReceivedRp_Mp3 = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.RECEIVED_RECTIFIEDPOWER);
                    if (rpReceivedRp_Mp3 != null)
                    {
                        double dnRectifiedpowerheldoff = ObjComm.objhelper.GetQIdecodedElement(rpReceivedRp_Mp3.iMsgElements, MsgDecodedEnum.Rp_HeldOffs).DecodedVal;
                        if (dnRectifiedpowerheldoff < 15.0)
                        {
                            // double.Parse throws a FormatException if the coil voltage string
                            // from the enum helper is not numeric.
                            X906 = (Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.TPR_MP3)), 2)) / dnRectifiedpowerheldoff;
                        }
                    }
                    // Looks up the calibration-load assertion by passing the whole assertion list,
                    // its count, 192 and the bound computed above. The result and the 192 ohm
                    // assertion bound the control error check before 192 ohms.
                    AssersionMsg asrCalibrationLoad = ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 192, X906);
                    if (asrCalibrationLoad != null)
                    {
                        if (asr192ohms != null)
                        {
                            // This check alone passes the full QI list of the capture, because the
                            // calibration load can sit before the phase window that the other
                            // checks use.
                            ObjComm.objhelper.ValidateCEbetweenLoad(Verify_CE_Before_192pt6_Ohm, QiPktData.qIMsgs, asrCalibrationLoad, asr192ohms);
                        }
                        else
                        {
                            Verify_CE_Before_192pt6_Ohm.UpdateTestDesc("Load 192 ohms was not applied");
                            Verify_CE_Before_192pt6_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                        }
                    }
                    else
                    {
                        Verify_CE_Before_192pt6_Ohm.UpdateTestDesc("Calibration load was not applied");
                        Verify_CE_Before_192pt6_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }
                    /// <summary>
                    /// 2282.Set_TPR to 96ohms Load
                    /// </summary>
                    AssersionMsg asr96ohms = ObjComm.objhelper.GetloadMessage(cslinqbsc, 96, EloadMode.Resistive, 192);
                    // The 96 ohm lookup passes 192, the previous load, as an extra value. Each
                    // later lookup passes its predecessor the same way, so the search follows the
                    // descending order and not just the first match for a resistance.
                    if (asr96ohms != null)
                    {
                        double idel = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Iload, asr96ohms.dStartTime + 1.0, .5);
                        double vdreg = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, asr96ohms.dStartTime + 1.0, .5);
                        Set_TPR_to_96_ohms_Load.UpdateTestResult(TestResult.PASS);
                        Set_TPR_to_96_ohms_Load.UpdateTestDesc("TPR_MP3 Switched its load to 96ohms at: " + StaticHelpers.FormatTime(asr96ohms.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Set_TPR_to_96_ohms_Load, asr96ohms.GlobalPktIndex, asr96ohms.dStartTime, asr96ohms.dStopTime);

                    }
                    else
                    {
                        Set_TPR_to_96_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                        Set_TPR_to_96_ohms_Load.UpdateTestDesc("TPR_MP3 could not switched its load to 96ohms.verify setup and re-run.");
                    }
                    // Added before its control error check is decided, so all load switch results
                    // appear together, ahead of the control error results.
                    testcase.AddTest(Set_TPR_to_96_ohms_Load);

                    // Needs both bounding assertions. If 192 is missing, the description names
                    // 192; if only 96 is missing, it names 96. The result is never left ungraded
                    // on this path.
                    if (asr192ohms != null)
                    {
                        if (asr96ohms != null)
                        {
                            // Grades the control error packets in the phase window that fall
                            // between the 192 and 96 ohm assertions.
                            ObjComm.objhelper.ValidateCEbetweenLoad(Verify_CE_packets_at_192_Ohm, CEMsgsBetAssertionAtEnd, asr192ohms, asr96ohms);
                        }
                        else
                        {
                            Verify_CE_packets_at_192_Ohm.UpdateTestDesc("Load 96ohms was not applied");
                            Verify_CE_packets_at_192_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                        }
                    }
                    else
                    {
                        Verify_CE_packets_at_192_Ohm.UpdateTestDesc("Load 192ohms was not applied");
                        Verify_CE_packets_at_192_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }
                    /// <summary>
                    /// 2283.Set_TPR to 82ohms Load
                    /// </summary>
                    AssersionMsg asr82ohms = ObjComm.objhelper.GetloadMessage(cslinqbsc, 82, EloadMode.Resistive, 96);
                    // The predecessor is passed as the constant 96, not as the found assertion.
                    // The 82 ohm lookup therefore still runs when the 96 ohm switch was not found.
                    if (asr82ohms != null)
                    {
                        double idel = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Iload, asr82ohms.dStartTime + 1.0, .5);
                        double vdreg = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, asr82ohms.dStartTime + 1.0, .5);
                        Set_TPR_to_82_ohms_Load.UpdateTestResult(TestResult.PASS);
                        Set_TPR_to_82_ohms_Load.UpdateTestDesc("TPR_MP3 Switched its load to 82ohms at: " + StaticHelpers.FormatTime(asr82ohms.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Set_TPR_to_82_ohms_Load, asr82ohms.GlobalPktIndex, asr82ohms.dStartTime, asr82ohms.dStopTime);

                    }
                    else
                    {
                        Set_TPR_to_82_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                        Set_TPR_to_82_ohms_Load.UpdateTestDesc("TPR_MP3 could not switched its load to 82ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(Set_TPR_to_82_ohms_Load);

                    // One missing assertion fails two checks: the one that ends at that load and
                    // the one that starts from it. For example, a missing 82 ohm switch fails both
                    // the 96 and the 82 ohm checks.
                    if (asr96ohms != null)
                    {
                        if (asr82ohms != null)
                        {
                            // Interval from the 96 ohm assertion to the 82 ohm assertion, taken
                            // from the same phase-window QI list as the other between-loads
                            // checks.
                            ObjComm.objhelper.ValidateCEbetweenLoad(Verify_CE_packets_at_96_Ohm, CEMsgsBetAssertionAtEnd, asr96ohms, asr82ohms);
                        }
                        else
                        {
                            Verify_CE_packets_at_96_Ohm.UpdateTestDesc("Load 82ohms was not applied");
                            Verify_CE_packets_at_96_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                        }
                    }
                    else
                    {
                        Verify_CE_packets_at_96_Ohm.UpdateTestDesc("Load 96ohms was not applied");
                        Verify_CE_packets_at_96_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }
                    /// <summary>
                    /// 2284.Set_TPR to 42ohms Load
                    /// </summary>
                    AssersionMsg asr42ohms = ObjComm.objhelper.GetloadMessage(cslinqbsc, 42, EloadMode.Resistive, 82);
                    // Same pattern for 42 ohms. The current and voltage averages begin 1.0 after
                    // the assertion start and cover a 0.5 window, as in every load step.
                    if (asr42ohms != null)
                    {
                        double idel = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Iload, asr42ohms.dStartTime + 1.0, .5);
                        double vdreg = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, asr42ohms.dStartTime + 1.0, .5);
                        Set_TPR_to_42_ohms_Load.UpdateTestResult(TestResult.PASS);
                        Set_TPR_to_42_ohms_Load.UpdateTestDesc("TPR_MP3 Switched its load to 42ohms at: " + StaticHelpers.FormatTime(asr42ohms.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Set_TPR_to_42_ohms_Load, asr42ohms.GlobalPktIndex, asr42ohms.dStartTime, asr42ohms.dStopTime);

                    }
                    else
                    {
                        Set_TPR_to_42_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                        Set_TPR_to_42_ohms_Load.UpdateTestDesc("TPR_MP3 could not switched its load to 42ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(Set_TPR_to_42_ohms_Load);

                    // The 82 ohm check depends on the 82 and 42 ohm assertions only. A failure
                    // earlier in the chain does not affect it.
                    if (asr82ohms != null)
                    {
                        if (asr42ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(Verify_CE_packets_at_82_Ohm, CEMsgsBetAssertionAtEnd, asr82ohms, asr42ohms);
                        }
                        else
                        {
                            Verify_CE_packets_at_82_Ohm.UpdateTestDesc("Load 42ohms was not applied");
                            Verify_CE_packets_at_82_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                        }
                    }
                    else
                    {
                        Verify_CE_packets_at_82_Ohm.UpdateTestDesc("Load 82ohms was not applied");
                        Verify_CE_packets_at_82_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }
                    /// <summary>
                    /// 2285.Set_TPR to 27ohms Load
                    /// </summary>
                    AssersionMsg asr27ohms = ObjComm.objhelper.GetloadMessage(cslinqbsc, 27, EloadMode.Resistive, 42);
                    // The 27 ohm step passes 42 as its predecessor. Its result text uses the same
                    // wording as the other steps, with only the resistance changed.
                    if (asr27ohms != null)
                    {
                        double idel = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Iload, asr27ohms.dStartTime + 1.0, .5);
                        double vdreg = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, asr27ohms.dStartTime + 1.0, .5);
                        Set_TPR_to_27_ohms_Load.UpdateTestResult(TestResult.PASS);
                        Set_TPR_to_27_ohms_Load.UpdateTestDesc("TPR_MP3 Switched its load to 27ohms at: " + StaticHelpers.FormatTime(asr27ohms.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Set_TPR_to_27_ohms_Load, asr27ohms.GlobalPktIndex, asr27ohms.dStartTime, asr27ohms.dStopTime);

                    }
                    else
                    {
                        Set_TPR_to_27_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                        Set_TPR_to_27_ohms_Load.UpdateTestDesc("TPR_MP3 could not switched its load to 27ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(Set_TPR_to_27_ohms_Load);

                    // The 42 ohm check is bounded by the 42 and 27 ohm assertions from the
                    // phase-window list.
                    if (asr42ohms != null)
                    {
                        if (asr27ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(Verify_CE_packets_at_42_Ohm, CEMsgsBetAssertionAtEnd, asr42ohms, asr27ohms);
                        }
                        else
                        {
                            Verify_CE_packets_at_42_Ohm.UpdateTestDesc("Load 27ohms was not applied");
                            Verify_CE_packets_at_42_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                        }
                    }
                    else
                    {
                        Verify_CE_packets_at_42_Ohm.UpdateTestDesc("Load 42ohms was not applied");
                        Verify_CE_packets_at_42_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }
                    /// <summary>
                    /// 2286.Set_TPR to 20ohms Load
                    /// </summary>
                    AssersionMsg asr20ohms = ObjComm.objhelper.GetloadMessage(cslinqbsc, 20, EloadMode.Resistive, 27);
                    // The 20 ohm step, with 27 as predecessor. A null assertion leaves the step
                    // FailedToExecute, with the setup message.
                    if (asr20ohms != null)
                    {
                        double idel = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Iload, asr20ohms.dStartTime + 1.0, .5);
                        double vdreg = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, asr20ohms.dStartTime + 1.0, .5);
                        Set_TPR_to_20_ohms_Load.UpdateTestResult(TestResult.PASS);
                        Set_TPR_to_20_ohms_Load.UpdateTestDesc("TPR_MP3 Switched its load to 20ohms at: " + StaticHelpers.FormatTime(asr20ohms.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Set_TPR_to_20_ohms_Load, asr20ohms.GlobalPktIndex, asr20ohms.dStartTime, asr20ohms.dStopTime);

                    }
                    else
                    {
                        Set_TPR_to_20_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                        Set_TPR_to_20_ohms_Load.UpdateTestDesc("TPR_MP3 could not switched its load to 20ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(Set_TPR_to_20_ohms_Load);

                    // The 27 ohm check is decided before the next load lookup, so every check uses
                    // assertions that were found earlier in this method.
                    if (asr27ohms != null)
                    {
                        if (asr20ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(Verify_CE_packets_at_27_Ohm, CEMsgsBetAssertionAtEnd, asr27ohms, asr20ohms);
                        }
                        else
                        {
                            Verify_CE_packets_at_27_Ohm.UpdateTestDesc("Load 20ohms was not applied");
                            Verify_CE_packets_at_27_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                        }
                    }
                    else
                    {
                        Verify_CE_packets_at_27_Ohm.UpdateTestDesc("Load 27ohms was not applied");
                        Verify_CE_packets_at_27_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }
                    /// <summary>
                    /// 2287.Set_TPR to 16ohms Load
                    /// </summary>
                    AssersionMsg asr16ohms = ObjComm.objhelper.GetloadMessage(cslinqbsc, 16, EloadMode.Resistive, 20);
                    // The 16 ohm step, with 20 as predecessor.
                    if (asr16ohms != null)
                    {
                        double idel = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Iload, asr16ohms.dStartTime + 1.0, .5);
                        double vdreg = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, asr16ohms.dStartTime + 1.0, .5);
                        Set_TPR_to_16_ohms_Load.UpdateTestResult(TestResult.PASS);
                        Set_TPR_to_16_ohms_Load.UpdateTestDesc("TPR_MP3 Switched its load to 16ohms at: " + StaticHelpers.FormatTime(asr16ohms.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Set_TPR_to_16_ohms_Load, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);

                    }
                    else
                    {
                        Set_TPR_to_16_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                        Set_TPR_to_16_ohms_Load.UpdateTestDesc("TPR_MP3 could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(Set_TPR_to_16_ohms_Load);

                    // The 20 ohm check is bounded by the 20 and 16 ohm assertions.
                    if (asr20ohms != null)
                    {
                        if (asr16ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(Verify_CE_packets_at_20_Ohm, CEMsgsBetAssertionAtEnd, asr20ohms, asr16ohms);
                        }
                        else
                        {
                            Verify_CE_packets_at_20_Ohm.UpdateTestDesc("Load 16ohms was not applied");
                            Verify_CE_packets_at_20_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                        }
                    }
                    else
                    {
                        Verify_CE_packets_at_20_Ohm.UpdateTestDesc("Load 20ohms was not applied");
                        Verify_CE_packets_at_20_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }
                    /// <summary>
                    /// 2288.Set_TPR to 13ohms Load
                    /// </summary>
                    AssersionMsg asr13ohms = ObjComm.objhelper.GetloadMessage(cslinqbsc, 13, EloadMode.Resistive, 16);
                    // The 13 ohm step, with 16 as predecessor.
                    if (asr13ohms != null)
                    {
                        double idel = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Iload, asr13ohms.dStartTime + 1.0, .5);
                        double vdreg = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, asr13ohms.dStartTime + 1.0, .5);
                        Set_TPR_to_13_ohms_Load.UpdateTestResult(TestResult.PASS);
                        Set_TPR_to_13_ohms_Load.UpdateTestDesc("TPR_MP3 Switched its load to 13ohms at: " + StaticHelpers.FormatTime(asr13ohms.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Set_TPR_to_13_ohms_Load, asr13ohms.GlobalPktIndex, asr13ohms.dStartTime, asr13ohms.dStopTime);

                    }
                    else
                    {
                        Set_TPR_to_13_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                        Set_TPR_to_13_ohms_Load.UpdateTestDesc("TPR_MP3 could not switched its load to 13ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(Set_TPR_to_13_ohms_Load);

                    // The 16 ohm check is bounded by the 16 and 13 ohm assertions.
                    if (asr16ohms != null)
                    {
                        if (asr13ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(Verify_CE_packets_at_16_Ohm, CEMsgsBetAssertionAtEnd, asr16ohms, asr13ohms);
                        }
                        else
                        {
                            Verify_CE_packets_at_16_Ohm.UpdateTestDesc("Load 13ohms was not applied");
                            Verify_CE_packets_at_16_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                        }
                    }
                    else
                    {
                        Verify_CE_packets_at_16_Ohm.UpdateTestDesc("Load 16ohms was not applied");
                        Verify_CE_packets_at_16_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }
                    /// <summary>
                    /// 2289.Set_TPR to 11ohms Load
                    /// </summary>
                    AssersionMsg asr11ohms = ObjComm.objhelper.GetloadMessage(cslinqbsc, 11, EloadMode.Resistive, 13);
                    // The 11 ohm step, with 13 as predecessor.
                    if (asr11ohms != null)
                    {
                        double idel = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Iload, asr11ohms.dStartTime + 1.0, .5);
                        double vdreg = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, asr11ohms.dStartTime + 1.0, .5);
                        Set_TPR_to_11_ohms_Load.UpdateTestResult(TestResult.PASS);
                        Set_TPR_to_11_ohms_Load.UpdateTestDesc("TPR_MP3 Switched its load to 11ohms at: " + StaticHelpers.FormatTime(asr11ohms.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Set_TPR_to_11_ohms_Load, asr11ohms.GlobalPktIndex, asr11ohms.dStartTime, asr11ohms.dStopTime);

                    }
                    else
                    {
                        Set_TPR_to_11_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                        Set_TPR_to_11_ohms_Load.UpdateTestDesc("TPR_MP3 could not switched its load to 11ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(Set_TPR_to_11_ohms_Load);

                    // The 13 ohm check is bounded by the 13 and 11 ohm assertions.
                    if (asr13ohms != null)
                    {
                        if (asr11ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(Verify_CE_packets_at_13_Ohm, CEMsgsBetAssertionAtEnd, asr13ohms, asr11ohms);
                        }
                        else
                        {
                            Verify_CE_packets_at_13_Ohm.UpdateTestDesc("Load 11ohms was not applied");
                            Verify_CE_packets_at_13_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                        }
                    }
                    else
                    {
                        Verify_CE_packets_at_13_Ohm.UpdateTestDesc("Load 13ohms was not applied");
                        Verify_CE_packets_at_13_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }
                    /// <summary>
                    /// 2290.Set_TPR to 9.6ohms Load
                    /// </summary>
                    AssersionMsg asr906ohms = ObjComm.objhelper.GetloadMessage(cslinqbsc, 9.6, EloadMode.Resistive, 11);
                    // The final load is searched with 11 as predecessor, the same values
                    // GetAppropiatePhasepackets uses. Here the search covers the phase-window
                    // assertions rather than the full list, so a 9.6 ohm assertion outside the
                    // window is reported as not switched.
                    if (asr906ohms != null)
                    {
                        double idel = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Iload, asr906ohms.dStartTime + 1.0, .5);
                        double vdreg = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, asr906ohms.dStartTime + 1.0, .5);
                        Set_TPR_to_9pt6_ohms_Load.UpdateTestResult(TestResult.PASS);
                        Set_TPR_to_9pt6_ohms_Load.UpdateTestDesc("TPR_MP3 Switched its load to 9.6ohms at: " + StaticHelpers.FormatTime(asr906ohms.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Set_TPR_to_9pt6_ohms_Load, asr906ohms.GlobalPktIndex, asr906ohms.dStartTime, asr906ohms.dStopTime);

                    }
                    else
                    {
                        Set_TPR_to_9pt6_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                        Set_TPR_to_9pt6_ohms_Load.UpdateTestDesc("TPR_MP3 could not switched its load to 9.6ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(Set_TPR_to_9pt6_ohms_Load);

                    // The last between-loads check covers 11 ohms to 9.6 ohms. Nothing bounds a
                    // between-loads check after 9.6; that period is graded separately below.
                    if (asr11ohms != null)
                    {
                        if (asr906ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(Verify_CE_packets_at_11_Ohm, CEMsgsBetAssertionAtEnd, asr11ohms, asr906ohms);
                        }
                        else
                        {
                            Verify_CE_packets_at_11_Ohm.UpdateTestDesc("Load 9.6ohms was not applied");
                            Verify_CE_packets_at_11_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                        }
                    }
                    else
                    {
                        Verify_CE_packets_at_11_Ohm.UpdateTestDesc("Load 11ohms was not applied");
                        Verify_CE_packets_at_11_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }

                    // The control error results are appended only after every load switch result,
                    // starting with the pre-192 check. The report therefore lists them as one
                    // block in load order.
                    testcase.AddTest(Verify_CE_Before_192pt6_Ohm);
                    testcase.AddTest(Verify_CE_packets_at_192_Ohm);
                    testcase.AddTest(Verify_CE_packets_at_96_Ohm);
                    testcase.AddTest(Verify_CE_packets_at_82_Ohm);
                    testcase.AddTest(Verify_CE_packets_at_42_Ohm);
                    testcase.AddTest(Verify_CE_packets_at_27_Ohm);
                    testcase.AddTest(Verify_CE_packets_at_20_Ohm);
                    testcase.AddTest(Verify_CE_packets_at_16_Ohm);
                    testcase.AddTest(Verify_CE_packets_at_13_Ohm);
                    testcase.AddTest(Verify_CE_packets_at_11_Ohm);
                    // The after-9.6 check needs the final load assertion; without it, both the
                    // check and the later voltage measurement are left as they were created.
                    if (asr906ohms != null)
                    {
                        // Keeps Control_Error QI packets whose start lies strictly after the 9.6
                        // ohm assertion start and strictly before the stop time of the last
                        // message in the window. Last() is safe here because the window was
                        // checked to be non-empty.
                        List<QIMsg> cescntmsgs = qigarenteedpowermsgs.FindAll(x => (x.msgCategory == MsgCategory.QIMsgs && x.dStartTime > asr906ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime)).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.Control_Error);
                        // At least 10 control error packets must exist after the final load before
                        // a consecutive run is searched for. For example, 9 packets go straight to
                        // FAIL.
                        if (!(cescntmsgs.Count < 10))
                        {
                            // Accepted control error codes are NEGATIVE, MARGINAL and POSITIVE,
                            // which the result text gives as -1, 0 and +1.
                            List<double> vbcevals = new List<double>();
                            vbcevals.Add((double)CECodes.NEGATIVE);
                            vbcevals.Add((double)CECodes.MARGINAL);
                            vbcevals.Add((double)CECodes.POSITIVE);
                            // Asks for a run of consecutive packets with accepted codes, passing
                            // 10 as the length. A null result and a run shorter than 10 both lead
                            // to FAIL.
                            List<QIMsg> consectrOkpkts = ObjComm.objhelper.GetMaxConsitiveCEVal(cescntmsgs, 10, vbcevals);
                            if (consectrOkpkts != null)
                            {
                                // A run of exactly 10 passes this check.
                                if (!(consectrOkpkts.Count < 10))
                                {
                                    Verify_CE_After_9pt6_Ohm.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 9.6ohm");
                                    Verify_CE_After_9pt6_Ohm.UpdateTestResult(TestResult.PASS);
                                    double dnMeasVal = 0;
                                    if (asr906ohms != null)
                                    {
                                        // The voltage is sampled relative to the last packet of
                                        // the accepted run, so a longer run moves the sample point
                                        // later.
                                        QIMsg fnlCEmsg = consectrOkpkts.Last();
                                        if (fnlCEmsg != null)
                                        {
                                            // Averages Vrect over CetimeWindow, starting
                                            // CettimeDelay before the final packet's start time.
                                            // The same offset is used for the reported time and
                                            // the mapped index timing below.
                                            dnMeasVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(CH_Names.Vrect, fnlCEmsg.dStartTime - CettimeDelay, CetimeWindow);
                                            // The limits are inclusive: 11.4 and 12.6 both pass,
                                            // and 11.39 fails. This is 12 plus or minus 5 percent
                                            // (12 × 0.95 = 11.4, 12 × 1.05 = 12.6).
                                            if (dnMeasVal < 11.4 || dnMeasVal > 12.6)
                                            {
                                                Measure_rectified_voltage_Vr.UpdateTestResult(TestResult.FAIL);
                                            }
                                            else
                                            {
                                                Measure_rectified_voltage_Vr.UpdateTestResult(TestResult.PASS);
                                            }
                                            Measure_rectified_voltage_Vr.UpdateTestDesc("Measured voltage is " + StaticHelpers.FormatVolt(dnMeasVal, Units.MILLI, 3) + " ,"
                                                + "at " + StaticHelpers.FormatTime(fnlCEmsg.dStartTime - CettimeDelay) + " Limits[11.4v ~ 12.6v]");
                                            Map_TestResult_Index_Timing(Measure_rectified_voltage_Vr, fnlCEmsg.GlobalPktIndex, fnlCEmsg.dStartTime - CettimeDelay, fnlCEmsg.dStopTime - CettimeDelay);
                                            // Records the measured value as a VREG measurement,
                                            // keyed by the final packet start time converted to a
                                            // string.
                                            testCase.m_MeasurementObj.Add(UpdateMeasurementObj(MeasurementType_C3_TPR.VREG, fnlCEmsg.dStartTime.ToString(), dnMeasVal));
                                        }
                                        else
                                        {
                                            Measure_rectified_voltage_Vr.UpdateTestDesc("BSUT could not regulate voltage at Final load");
                                            Measure_rectified_voltage_Vr.UpdateTestResult(TestResult.FailedToExecute);
                                        }
                                    }
                                }
                                else
                                {
                                    // This text is shared by three separate failures: fewer than
                                    // 10 packets, no run returned, and a run shorter than 10. The
                                    // description alone does not tell them apart.
                                    Verify_CE_After_9pt6_Ohm.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm");
                                    Verify_CE_After_9pt6_Ohm.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                Verify_CE_After_9pt6_Ohm.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm");
                                Verify_CE_After_9pt6_Ohm.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            Verify_CE_After_9pt6_Ohm.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm");
                            Verify_CE_After_9pt6_Ohm.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // No 9.6 ohm assertion in the window, so this check is FailedToExecute
                        // rather than FAIL.
                        Verify_CE_After_9pt6_Ohm.UpdateTestDesc("Tester failed to apply 9.6ohm");
                        Verify_CE_After_9pt6_Ohm.UpdateTestResult(TestResult.FailedToExecute);
                    }
                    // Both results are added on every path through the window branch, including
                    // paths that never set the voltage result's status or description.
                    testcase.AddTest(Verify_CE_After_9pt6_Ohm);
                    testcase.AddTest(Measure_rectified_voltage_Vr);
                }
                else
                {
                    // Reached when no power-transfer phase contains a packet after the 9.6 ohm
                    // assertion. Only the communication result and this 9.6 ohm result are added;
                    // no other load or control error result is reported.
                    Set_TPR_to_9pt6_ohms_Load.UpdateTestResult(TestResult.FailedToExecute);
                    Set_TPR_to_9pt6_ohms_Load.UpdateTestDesc("BSUT removed power signal before applying final 9.6 ohms load");
                    testcase.AddTest(Set_TPR_to_9pt6_ohms_Load);
                }
            }
            else
            {
                Establish_Communication_with_BSUT_and_Regulate_Vr.UpdateTestResult(TestResult.FailedToExecute);
                // Fails only the communication step, so the report holds a single entry for this
                // run.
                Establish_Communication_with_BSUT_and_Regulate_Vr.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 12V ");
                testcase.AddTest(Establish_Communication_with_BSUT_and_Regulate_Vr);
            }
            return iret;
        }

        /// <param name="dmonitortime">Duration of the send power is needed</param>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            // Finds the end-load assertion in the full assertion list. It then scans the phases in
            // order and takes the first power-transfer phase that holds a QI message with a higher
            // global index than that assertion. It returns every captured message whose global
            // index lies between that phase's first and last QI message. Any failure along the way
            // returns an empty list, never null.
            List<iMsg> RetAllPkts = new List<iMsg>();
            int iPBStopIndex = 0;
            int iSSStopIndex = 0;
            // The predecessor value is fixed at 11 whatever Endload is passed, so this lookup
            // matches the descending sequence only when Endload is the load that follows 11 ohms.
            AssersionMsg assStartmsg = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.Resistive, 11);
            if (assStartmsg != null)
            {
                // Phases are visited in list order, and the break below stops at the first match.
                // A later power-transfer phase is used only when earlier ones have no packet after
                // the assertion.
                for (int index = 0; index < QiPktData.QIPhaseControl.Count; index++)
                {
                    if (QiPktData.QIPhaseControl[index].PhaseType==Phase_Type.Power_transfer_Phase)
                    {
                        QIMsg tmpmg = QiPktData.QIPhaseControl[index].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (tmpmg != null)
                        {
                            // The window is bounded by the first and last QI messages of the whole
                            // phase, not by the assertion. The window can therefore start before
                            // the 9.6 ohm load and include the earlier load switches that
                            // ValidateSubTest grades.
                            iPBStopIndex = QiPktData.QIPhaseControl[index].qIMsgs.First().GlobalPktIndex;
                            iSSStopIndex = QiPktData.QIPhaseControl[index].qIMsgs.Last().GlobalPktIndex;
                            break;
                        }
                    }
                }
                // Both bounds start at 0 and must be positive. A phase whose first packet has
                // global index 0 therefore gives an empty result, just like a phase that was never
                // found.
                if (iPBStopIndex > 0 && iSSStopIndex > 0)
                {
                    // Scans all captured messages, not only QI ones, so assertions and other
                    // categories inside the index range are included. Both bounds are inclusive.
                    for (int index = 0; index < QiPktData.allmgs.Count; index++)
                    {
                        if (QiPktData.allmgs[index].GlobalPktIndex >= iPBStopIndex && QiPktData.allmgs[index].GlobalPktIndex <= iSSStopIndex)
                        {
                            RetAllPkts.Add(QiPktData.allmgs[index]);
                        }
                    }
                }
            }
            return RetAllPkts;
        }

        public StatusMessage AddStatusMsgs_MP3()
        {
            // Builds the ordered steps the capture waits for: communication established at step 1,
            // then one resistive load step for each load from 192 down to 9.6 ohms at steps 2 to
            // 11. These loads and their order must match the lookups in ValidateSubTest, or the
            // wait and the grading will disagree.
            List<StatusMessageElement> slms = new List<StatusMessageElement>();
            // Only the communication step is built with false as its second argument, and it is
            // the only step given a not-received text telling the operator to adjust the coil.
            StatusMessageElement smm1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.CommunicationEstblished);
            smm1.strReceivedExpData = "Tester established Communication with BSUT.";
            smm1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            slms.Add(smm1);

            double X192ohmsload = 192;
            // Every load step is built with true as its second argument, the next step number, and
            // a load value in ohms that is copied into the display text.
            StatusMessageElement smm = new StatusMessageElement(MsgType.APPLY_RESISTIVELOAD, true, 2, MsgDecodedEnum.CommunicationEstblished);
            smm.EloadinOhms = X192ohmsload;
            smm.strReceivedExpData = "Tester draws Load of " + X192ohmsload + " ohms.";
            slms.Add(smm);

            double X96ohmsload = 96;
            StatusMessageElement smm3 = new StatusMessageElement(MsgType.APPLY_RESISTIVELOAD, true, 3, MsgDecodedEnum.CommunicationEstblished);
            smm3.EloadinOhms = X96ohmsload;
            smm3.strReceivedExpData = "Tester draws Load of " + X96ohmsload + " ohms.";
            slms.Add(smm3);

            double X82ohmsload = 82;
            StatusMessageElement smm5 = new StatusMessageElement(MsgType.APPLY_RESISTIVELOAD, true, 4, MsgDecodedEnum.CommunicationEstblished);
            smm5.EloadinOhms = X82ohmsload;
            smm5.strReceivedExpData = "Tester draws Load of " + X82ohmsload + " ohms.";
            slms.Add(smm5);

            double X42ohmsload = 42;
            StatusMessageElement smm7 = new StatusMessageElement(MsgType.APPLY_RESISTIVELOAD, true, 5, MsgDecodedEnum.CommunicationEstblished);
            smm7.EloadinOhms = X42ohmsload;
            smm7.strReceivedExpData = "Tester draws Load of " + X42ohmsload + " ohms.";
            slms.Add(smm7);

            double X27ohmsload = 27;
            StatusMessageElement smm9 = new StatusMessageElement(MsgType.APPLY_RESISTIVELOAD, true, 6, MsgDecodedEnum.CommunicationEstblished);
            smm9.EloadinOhms = X27ohmsload;
            smm9.strReceivedExpData = "Tester draws Load of " + X27ohmsload + " ohms.";
            slms.Add(smm9);

            double X20ohmsload = 20;
            StatusMessageElement smm11 = new StatusMessageElement(MsgType.APPLY_RESISTIVELOAD, true, 7, MsgDecodedEnum.CommunicationEstblished);
            smm11.EloadinOhms = X20ohmsload;
            smm11.strReceivedExpData = "Tester draws Load of " + X20ohmsload + " ohms.";
            slms.Add(smm11);

            double X16ohmsload = 16;
            StatusMessageElement smm13 = new StatusMessageElement(MsgType.APPLY_RESISTIVELOAD, true, 8, MsgDecodedEnum.CommunicationEstblished);
            smm13.EloadinOhms = X16ohmsload;
            smm13.strReceivedExpData = "Tester draws Load of " + X16ohmsload + " ohms.";
            slms.Add(smm13);

            double X13ohmsload = 13;
            StatusMessageElement smm15 = new StatusMessageElement(MsgType.APPLY_RESISTIVELOAD, true, 9, MsgDecodedEnum.CommunicationEstblished);
            smm15.EloadinOhms = X13ohmsload;
            smm15.strReceivedExpData = "Tester draws Load of " + X13ohmsload + " ohms.";
            slms.Add(smm15);

            double X11ohmsload = 11;
            StatusMessageElement smm17 = new StatusMessageElement(MsgType.APPLY_RESISTIVELOAD, true, 10, MsgDecodedEnum.CommunicationEstblished);
            smm17.EloadinOhms = X11ohmsload;
            smm17.strReceivedExpData = "Tester draws Load of " + X11ohmsload + " ohms.";
            slms.Add(smm17);

            double X906ohmsload = 9.6;
            StatusMessageElement smm19 = new StatusMessageElement(MsgType.APPLY_RESISTIVELOAD, true, 11, MsgDecodedEnum.CommunicationEstblished);
            smm19.EloadinOhms = X906ohmsload;
            // The last step's text adds a note to monitor the power signal for 120 seconds, in
            // place of the plain load message used by the other steps.
            smm19.strReceivedExpData = "Tester draws Load of 9.6 ohms, Monitor power signal for 120S.";
            slms.Add(smm19);
            // The count of 11 matches the number of elements added above; adding or removing a
            // load step means changing this value too.
            return new StatusMessage(slms,11);
        }

    }
}
