/*
 * Runs one guaranteed-power test against a base station on an extended power profile, then grades
 * what was captured. ExecuteTestcase starts the tester service, pings on coil A14 and waits for
 * the progress steps built by AddStatusMsgs_MP1B. It wraps the captured messages in a
 * QIvalidationhelper and appends it to qIvalidationhelpers. ValidateTest then reads the first
 * helper from that list and passes it to ValidateSubtestEPP2. That method walks a stepped load
 * sequence from 192 ohms down to 9.6 ohms and records per-step results, control-error checks
 * between neighbouring loads and a final regulation reading. ExecuteTestcase must therefore run
 * before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using System.Windows.Forms;
using System.Threading;
using System.Data;
using QiDataModelTPR;
using TelroTraTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case driven through the iTestCase members. The caller must assign testCase before
    /// ExecuteTestcase, because that method dereferences testObj for the test id and the result
    /// object.
    /// </summary>
    internal class TD_6_2_15_MP_TX_PERF_POWGUARANT_15W_TC1 : iTestCase
    {
        #region Variables
        //APIs LIB Object
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Backing field shared by the testCase property. ExecuteTestcase and ValidateTest reach
        /// the same object through either name.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the result object that every sub-result is attached to through AddTest. NA,
        /// INCOMPLETE and the final verdict are written to it here.
        /// </summary>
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
        /// Tester communication object. The constructor fills it from
        /// GetTesterCommCfgObject(false), and the setter can replace it afterwards.
        /// ValidateSubtestEPP2 uses the m_ObjComm field directly, so a replacement made through
        /// this setter is also what validation uses.
        /// </summary>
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
        /// <summary>
        /// Captured-message sets, one appended per selected run of ExecuteTestcase. ValidateTest
        /// only ever reads element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Exposes the captured-message list that links the capture phase to the validation phase.
        /// </summary>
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

        #endregion

        #region Platform Settings

        /// <summary>
        ///  Constructor of test case
        /// </summary>
        public TD_6_2_15_MP_TX_PERF_POWGUARANT_15W_TC1()
        {
            // Acquires the tester configuration object at construction time, so the comm object is
            // ready before any test method runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts with an empty list so that ValidateTest's Count check can tell "nothing
            // captured" from "captured".
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region automation

        /// <summary>
        /// Capture phase. It runs the hardware sequence only when the profile is extended and the
        /// potential-power check passes; otherwise it marks the test NA with a reason. It always
        /// returns false, so callers cannot use the return value as a success signal.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // A base power profile device skips straight to the NA branch at the end, and no
            // service is started.
            if (QIHelper._dutProfile == DutProfile.EXTENEDED_POWER_PROFILE)
            {
                // Compares the integer-cast potential power against 7. Anything below 7 after
                // truncation takes the NA branch; for example, 6.9 casts to 6 and is rejected.
                if ((int)CommonHelper.potentialPower >= 7)
                {
                    // The service is started before the selection check, and Stop_Service runs
                    // after the check whether or not the test was selected. Start and stop
                    // therefore stay paired.
                    ObjComm.Start_Service(testObj.TestId, null, false,223);
                    CoilType coilType = CoilType.CoilA14;
                    // When the test is not selected, nothing is captured. ValidateTest then finds
                    // an empty list and, unless the result is already NA, marks it INCOMPLETE.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Launches the section 6.2.15 test sequence on coil A14. The messages
                        // later gathered by Getupdatedmsgs come from this run.
                        ObjComm.StartTestCase_V_1_3(15, coilType, SectionID._6_2_15_Section, true, true, null, false, -1, true, 0, false, false, -1);
                        // Initialize is issued before DoPing. Communication must be set up before
                        // the tester pings the device.
                        ObjComm.Pol_UserInteractions(TestAction.Initialize, CoilType.CoilA1);
                        ObjComm.Pol_UserInteractions(TestAction.DoPing, CoilType.CoilA14);
                        // Blocks until the status steps from AddStatusMsgs_MP1B are seen, or until
                        // the five-minute timing parameter runs out. The captured messages are
                        // read only after this returns.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_MP1B());

                        // Snapshots the messages gathered so far into a helper tagged MP1_BASED
                        // for coil A14. This is the only place the list is filled.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MP1_BASED, CoilType.CoilA14));

                    }
                    ObjComm.Stop_Service(testObj.TestId, null, false);
                }
                else
                {
                    // Marking the test NA here lets ValidateTest leave the result untouched,
                    // because its INCOMPLETE branch skips NA results.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Testcase is applicable to BSUT's with Potential Power greater than or equal to 15W");
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
            // Always false. The outcome lives in the test result object, not in this return value.
            return flag;
        }

        /// <summary>
        /// Validation phase. It grades only the first captured helper, then writes the resulting
        /// verdict back into the result object. It always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool flag = false;

            // An empty list means ExecuteTestcase either did not reach the capture step or the
            // test was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                // All sub-results are appended to testCase.TestResultObject inside this call.
                ValidateSubtestEPP2(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current TestResult through UpdateTestResult, so
                // the verdict left after sub-result aggregation is committed.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return flag;
        }

        /// <summary>
        /// Builds 23 sub-results and fills them in from one captured helper. Results 2 to 11 record
        /// each load switch. Results 13 to 21 check control errors between each pair of
        /// neighbouring loads. Result 23 checks the span before 192 ohms, result 22 the control
        /// errors after 9.6 ohms, and result 12 the regulated voltage. The order of AddTest calls,
        /// not the result numbers, sets the report order.
        /// </summary>
        public bool ValidateSubtestEPP2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            // The second constructor argument numbers the sub-result. Numbers 13 to 21 share one
            // title and differ only by that number.
            QITestResult QITestResult1 = new QITestResult("TD 6_2_15 : Establish_Communication_with_BSUT_and_Regulate_Vr(12V) ", 1);
            QITestResult QITestResult2 = new QITestResult("TD 6_2_15 : Set TPR to 192ohms Load ", 2);
            QITestResult QITestResult3 = new QITestResult("TD 6_2_15 : Set TPR to 96ohms Load", 3);
            QITestResult QITestResult4 = new QITestResult("TD 6_2_15 : Set TPR to 82ohms Load", 4);
            QITestResult QITestResult5 = new QITestResult("TD 6_2_15 : Set TPR to 42ohms Load", 5);
            QITestResult QITestResult6 = new QITestResult("TD 6_2_15 : Set TPR to 27ohms Load", 6);
            QITestResult QITestResult7 = new QITestResult("TD 6_2_15 : Set TPR to 20ohms Load", 7);
            QITestResult QITestResult8 = new QITestResult("TD 6_2_15 : Set TPR to 16ohms Load", 8);
            QITestResult QITestResult9 = new QITestResult("TD 6_2_15 : Set TPR to 13ohms Load", 9);
            QITestResult QITestResult10 = new QITestResult("TD 6_2_15 : Set TPR to 11ohms Load", 10);
            QITestResult QITestResult11 = new QITestResult("TD 6_2_15 : Set TPR to 9.6ohms Load", 11);
            // Result 12 is filled in only when at least ten qualifying control-error packets
            // follow the 9.6 ohm load.
            QITestResult QITestResult12 = new QITestResult("TD 6_2_15 : Measure rectified voltage Vr", 12);
            QITestResult QITestResult13 = new QITestResult("TD 6_2_15 :Verify control error packets", 13);
            QITestResult QITestResult14 = new QITestResult("TD 6_2_15 :Verify control error packets", 14);
            QITestResult QITestResult15 = new QITestResult("TD 6_2_15 :Verify control error packets", 15);
            QITestResult QITestResult16 = new QITestResult("TD 6_2_15 :Verify control error packets", 16);
            QITestResult QITestResult17 = new QITestResult("TD 6_2_15 :Verify control error packets", 17);
            QITestResult QITestResult18 = new QITestResult("TD 6_2_15 :Verify control error packets", 18);
            QITestResult QITestResult19 = new QITestResult("TD 6_2_15 :Verify control error packets", 19);
            QITestResult QITestResult20 = new QITestResult("TD 6_2_15 :Verify control error packets", 20);
            QITestResult QITestResult21 = new QITestResult("TD 6_2_15 :Verify control error packets", 21);
            // Result 22 is graded on the run of control-error packets after the final 9.6 ohm
            // load.
            QITestResult QITestResult22 = new QITestResult("TD 6_2_15 :Verify control error packets after applying 9.6 ohms", 22);
            // Result 23 covers the span ending at the 192 ohm switch. It is the only pairwise
            // check that uses all of the helper's QI messages instead of the phase window.
            QITestResult QITestResult23 = new QITestResult("TD 6_2_15 :Verify control error packets before applying 192 ohms", 23);


            // Confirms communication at the regulated voltage from the helper's phase data. On
            // failure, only result 1 is reported, as INCOMPLETE, and every later step is skipped.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(QITestResult1, QiPktData.QIPhaseControl, 12, 5, true))
            {
                testobj.AddTest(QITestResult1);
                // Limits all later load lookups to the messages of the transfer phase that
                // contains the final 9.6 ohm switch. The window is found through
                // GetAppropiatePhasepackets.
                List<iMsg> qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 9.6, 30);
                // An empty window means no transfer phase was found after the 9.6 ohm switch. Only
                // result 11 is then reported, as INCOMPLETE.
                if (qigarenteedpowermsgs.Count > 0)
                {
                    // Splits the window by category. QI packets feed the pairwise control-error
                    // checks, and assertion messages feed the load-switch lookups.
                    List<QIMsg> PCQimsgs = new List<QIMsg>();
                    foreach (iMsg qiimsg in qigarenteedpowermsgs)
                    {
                        if (qiimsg.msgCategory == MsgCategory.QIMsg)
                            PCQimsgs.Add((QIMsg)qiimsg);
                    }
                    // Same filtering as the loop above, done with LINQ. Cast succeeds because only
                    // AssersionMsg-category items are kept.
                    List<AssersionMsg> FWassersionMsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.AssersionMsg).Cast<AssersionMsg>().ToList();


                    // The fourth argument is the load that precedes this one in the sequence, or
                    // -1 for the first load. Each later lookup passes the previous step's load: 96
                    // passes 192, 82 passes 96, and so on down to 9.6, which passes 11.
                    AssersionMsg Loadassersionmsg192ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 192, EloadMode.Load, -1);
                    if (Loadassersionmsg192ohms != null)
                    {
                        // Samples averages on channels 3 and 2 over a 0.5 window starting 1 after
                        // the switch time.
                        var vrVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Loadassersionmsg192ohms.dStartTime + 1, 0.5);
                        var vrCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Loadassersionmsg192ohms.dStartTime + 1, 0.5);

                        // A found switch is an Observation, not a pass. The switch time goes into
                        // the description.
                        QITestResult2.UpdateTestResult(TestResult.Observation);
                        QITestResult2.UpdateTestDesc("TPR_MP1B Switched its load to 192ohms at : " + StaticHelpers.FormatTime(Loadassersionmsg192ohms.dStartTime));

                        // Links the sub-result to the assertion's packet index and its start and
                        // stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult2, Loadassersionmsg192ohms.GlobalPktIndex, Loadassersionmsg192ohms.dStartTime, Loadassersionmsg192ohms.dStopTime);

                        // Adds a Load Resistance measurement row stamped with the switch start
                        // time. This same pattern repeats for every load step.
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", Loadassersionmsg192ohms.dStartTime.ToString(), "192", Measurement_Unit.Ohms, "None"));

                    }
                    else
                    {
                        // A missing switch gives INCOMPLETE rather than FAIL, so the verdict
                        // points to the setup, not the device.
                        QITestResult2.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestResult2.UpdateTestDesc("TPR_MP1B could not switched its load to 192ohms.verify setup and re-run.");
                    }

                    // Each per-load result is appended right after it is graded. Results 2 to 11
                    // therefore appear in load order.
                    testobj.AddTest(QITestResult2);


                    // Default margin passed to the lookup before the 192 ohm load. It is replaced
                    // only when a qualifying 0xFF31 packet is present.
                    double hystval = 9.6;

                    // Searches the full helper message list, not the phase window, for the first
                    // packet whose type code is 0xFF31.
                    QIMsg sigstr = QiPktData.qIMsgs.Find(x => (int)x.msgType == 0xFF31);
                    if (sigstr != null)
                    {
                        // Reads the element decoded as ISRECTIFIED and halves it to get a voltage
                        // estimate.
                        double SSisrectivevalue = m_ObjComm.objhelper.GetQIdecodedElement(sigstr.iMsgElements, MsgDecodedEnum.ISRECTIFIED).DecodedVal;
                        double vrVoltage = SSisrectivevalue / 2.0;

                        // The margin is recomputed only for estimates below 15. An estimate of 15
                        // or more keeps 9.6.
                        if (vrVoltage < 15)
                        {
                            // The margin is the coil-voltage string for CoilA14, parsed and
                            // squared, divided by the estimate. For example, a parsed coil value
                            // of 5 and a decoded value of 20 give an estimate of 10 and a margin
                            // of 25 / 10 = 2.5. A decoded value of 0 would make the estimate 0 and
                            // divide by zero, which yields infinity in double arithmetic.
                            hystval = (Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.CoilA14)), 2) / vrVoltage);
                        }

                    }

                    // Looks up an assertion before the 192 ohm load in the helper's full assertion
                    // list, starting from the list count and using the computed margin. This
                    // earlier assertion opens the span checked by result 23.
                    AssersionMsg loadhytbefore192 = m_ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 192, hystval, 2);
                    if (loadhytbefore192 != null)
                    {
                        if (Loadassersionmsg192ohms != null)
                        {
                            // Grades the control-error packets between the earlier assertion and
                            // the 192 ohm switch.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(QITestResult23, QiPktData.qIMsgs, loadhytbefore192, Loadassersionmsg192ohms);
                        }
                        else
                        {
                            QITestResult23.UpdateTestDesc("Load 192 ohms was not applied");
                            QITestResult23.UpdateTestResult(TestResult.INCOMPLETE);
                        }

                    }
                    else
                    {
                        // When the earlier assertion is missing, result 23 is INCOMPLETE even if
                        // the 192 ohm switch was found.
                        QITestResult23.UpdateTestDesc("Calibration load was not applied");
                        QITestResult23.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // The 96 ohm lookup names 192 as its preceding load.
                    AssersionMsg Loadassersionmsg96ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 96, EloadMode.Load,192);
                    if (Loadassersionmsg96ohms != null)
                    {
                        var vrVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Loadassersionmsg96ohms.dStartTime + 1, 0.5);
                        var vrCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Loadassersionmsg96ohms.dStartTime + 1, 0.5);

                        QITestResult3.UpdateTestResult(TestResult.Observation);
                        QITestResult3.UpdateTestDesc("TPR_MP1B Switched its load to 96ohms at: " + StaticHelpers.FormatTime(Loadassersionmsg96ohms.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult3, Loadassersionmsg96ohms.GlobalPktIndex, Loadassersionmsg96ohms.dStartTime, Loadassersionmsg96ohms.dStopTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", Loadassersionmsg96ohms.dStartTime.ToString(), "96", Measurement_Unit.Ohms, "None"));
                    }
                    else
                    {
                        QITestResult3.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestResult3.UpdateTestDesc("TPR_MP1B could not switched its load to 96ohms.verify setup and re-run.");
                    }
                   
                    testobj.AddTest(QITestResult3);

                    // The pairwise checks test the earlier load first. When both loads are
                    // missing, the message names the earlier one.
                    if (Loadassersionmsg192ohms != null)
                    {
                        if (Loadassersionmsg96ohms != null)
                        {
                            // Checks control errors in the phase-window QI packets between the 192
                            // and 96 ohm switches. Each later pair follows this same pattern with
                            // the next two loads.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(QITestResult13, PCQimsgs, Loadassersionmsg192ohms, Loadassersionmsg96ohms);
                        }
                        else
                        {
                            QITestResult13.UpdateTestDesc("Load 96ohms was not applied");
                            QITestResult13.UpdateTestResult(TestResult.INCOMPLETE);
                        }

                    }
                    else
                    {
                        QITestResult13.UpdateTestDesc("Load 192ohms was not applied");
                        QITestResult13.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // The 82 ohm step follows 96 ohms.
                    AssersionMsg Loadassersionmsg82ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 82, EloadMode.Load,96);
                    if (Loadassersionmsg82ohms != null)
                    {
                        var vrVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Loadassersionmsg82ohms.dStartTime + 1, 0.5);
                        var vrCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Loadassersionmsg82ohms.dStartTime + 1, 0.5);

                        QITestResult4.UpdateTestResult(TestResult.Observation);
                        QITestResult4.UpdateTestDesc("TPR_MP1B Switched its load to 82ohms at: " + StaticHelpers.FormatTime(Loadassersionmsg82ohms.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult4, Loadassersionmsg82ohms.GlobalPktIndex, Loadassersionmsg82ohms.dStartTime, Loadassersionmsg82ohms.dStopTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", Loadassersionmsg82ohms.dStartTime.ToString(), "82", Measurement_Unit.Ohms, "None"));

                    }
                    else
                    {
                        QITestResult4.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestResult4.UpdateTestDesc("TPR_MP1B could not switched its load to 82ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(QITestResult4);

                    // Result 14 covers the span from 96 ohms to 82 ohms.
                    if (Loadassersionmsg96ohms != null)
                    {
                        if (Loadassersionmsg82ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(QITestResult14, PCQimsgs, Loadassersionmsg96ohms, Loadassersionmsg82ohms);
                        }
                        else
                        {
                            QITestResult14.UpdateTestDesc("Load 82ohms was not applied");
                            QITestResult14.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        QITestResult14.UpdateTestDesc("Load 96ohms was not applied");
                        QITestResult14.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // The 42 ohm step follows 82 ohms.
                    AssersionMsg Loadassersionmsg42ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 42, EloadMode.Load,82);
                    if (Loadassersionmsg42ohms != null)
                    {
                        var vrVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Loadassersionmsg42ohms.dStartTime + 1, 0.5);
                        var vrCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Loadassersionmsg42ohms.dStartTime + 1, 0.5);

                        QITestResult5.UpdateTestResult(TestResult.Observation);
                        QITestResult5.UpdateTestDesc("TPR_MP1B Switched its load to 42ohms at: " + StaticHelpers.FormatTime(Loadassersionmsg42ohms.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult5, Loadassersionmsg42ohms.GlobalPktIndex, Loadassersionmsg42ohms.dStartTime, Loadassersionmsg42ohms.dStopTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", Loadassersionmsg42ohms.dStartTime.ToString(), "42", Measurement_Unit.Ohms, "None"));
                    }
                    else
                    {
                        QITestResult5.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestResult5.UpdateTestDesc("TPR_MP1B could not switched its load to 42ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(QITestResult5);

                    if (Loadassersionmsg82ohms != null)
                    {
                        if (Loadassersionmsg42ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(QITestResult15, PCQimsgs, Loadassersionmsg82ohms, Loadassersionmsg42ohms);
                        }
                        else
                        {
                            QITestResult15.UpdateTestDesc("Load 42ohms was not applied");
                            QITestResult15.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        QITestResult15.UpdateTestDesc("Load 82ohms was not applied");
                        QITestResult15.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // The 27 ohm step follows 42 ohms.
                    AssersionMsg Loadassersionmsg27ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 27, EloadMode.Load,42);
                    if (Loadassersionmsg27ohms != null)
                    {
                        var vrVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Loadassersionmsg27ohms.dStartTime + 1, 0.5);
                        var vrCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Loadassersionmsg27ohms.dStartTime + 1, 0.5);

                        QITestResult6.UpdateTestResult(TestResult.Observation);
                        QITestResult6.UpdateTestDesc("TPR_MP1B Switched its load to 27ohms at: " + StaticHelpers.FormatTime(Loadassersionmsg27ohms.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult6, Loadassersionmsg27ohms.GlobalPktIndex, Loadassersionmsg27ohms.dStartTime, Loadassersionmsg27ohms.dStopTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", Loadassersionmsg27ohms.dStartTime.ToString(), "27", Measurement_Unit.Ohms, "None"));

                    }
                    else
                    {
                        QITestResult6.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestResult6.UpdateTestDesc("TPR_MP1B could not switched its load to 27ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(QITestResult6);

                    if (Loadassersionmsg42ohms != null)
                    {
                        if (Loadassersionmsg27ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(QITestResult16, PCQimsgs, Loadassersionmsg42ohms, Loadassersionmsg27ohms);
                        }
                        else
                        {
                            QITestResult16.UpdateTestDesc("Load 27ohms was not applied");
                            QITestResult16.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        QITestResult16.UpdateTestDesc("Load 42ohms was not applied");
                        QITestResult16.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // The 20 ohm step follows 27 ohms.
                    AssersionMsg Loadassersionmsg20ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 20, EloadMode.Load,27);
                    if (Loadassersionmsg20ohms != null)
                    {
                        var vrVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Loadassersionmsg20ohms.dStartTime + 1, 0.5);
                        var vrCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Loadassersionmsg20ohms.dStartTime + 1, 0.5);

                        QITestResult7.UpdateTestResult(TestResult.Observation);
                        QITestResult7.UpdateTestDesc("TPR_MP1B Switched its load to 20ohms at: " + StaticHelpers.FormatTime(Loadassersionmsg20ohms.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult7, Loadassersionmsg20ohms.GlobalPktIndex, Loadassersionmsg20ohms.dStartTime, Loadassersionmsg20ohms.dStopTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", Loadassersionmsg20ohms.dStartTime.ToString(), "20", Measurement_Unit.Ohms, "None"));

                    }
                    else
                    {
                        QITestResult7.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestResult7.UpdateTestDesc("TPR_MP1B could not switched its load to 20ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(QITestResult7);

                    if (Loadassersionmsg27ohms != null)
                    {
                        if (Loadassersionmsg20ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(QITestResult17, PCQimsgs, Loadassersionmsg27ohms, Loadassersionmsg20ohms);
                        }
                        else
                        {
                            QITestResult17.UpdateTestDesc("Load 20ohms was not applied");
                            QITestResult17.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        QITestResult17.UpdateTestDesc("Load 27ohms was not applied");
                        QITestResult17.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // The 16 ohm step follows 20 ohms.
                    AssersionMsg Loadassersionmsg16ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 16, EloadMode.Load,20);
                    if (Loadassersionmsg16ohms != null)
                    {
                        var vrVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Loadassersionmsg16ohms.dStartTime + 1, 0.5);
                        var vrCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Loadassersionmsg16ohms.dStartTime + 1, 0.5);

                        QITestResult8.UpdateTestResult(TestResult.Observation);
                        QITestResult8.UpdateTestDesc("TPR_MP1B Switched its load to 16ohms at: " + StaticHelpers.FormatTime(Loadassersionmsg16ohms.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult8, Loadassersionmsg16ohms.GlobalPktIndex, Loadassersionmsg16ohms.dStartTime, Loadassersionmsg16ohms.dStopTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", Loadassersionmsg16ohms.dStartTime.ToString(), "16", Measurement_Unit.Ohms, "None"));

                    }
                    else
                    {
                        QITestResult8.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestResult8.UpdateTestDesc("TPR_MP1B could not switched its load to 16ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(QITestResult8);

                    if (Loadassersionmsg20ohms != null)
                    {
                        if (Loadassersionmsg16ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(QITestResult18, PCQimsgs, Loadassersionmsg20ohms, Loadassersionmsg16ohms);
                        }
                        else
                        {
                            QITestResult18.UpdateTestDesc("Load 16ohms was not applied");
                            QITestResult18.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        QITestResult18.UpdateTestDesc("Load 20ohms was not applied");
                        QITestResult18.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // The 13 ohm step follows 16 ohms.
                    AssersionMsg Loadassersionmsg13ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 13, EloadMode.Load,16);
                    if (Loadassersionmsg13ohms != null)
                    {
                        var vrVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Loadassersionmsg13ohms.dStartTime + 1, 0.5);
                        var vrCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Loadassersionmsg13ohms.dStartTime + 1, 0.5);

                        QITestResult9.UpdateTestResult(TestResult.Observation);
                        QITestResult9.UpdateTestDesc("TPR_MP1B Switched its load to 13ohms at: " + StaticHelpers.FormatTime(Loadassersionmsg13ohms.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult9, Loadassersionmsg13ohms.GlobalPktIndex, Loadassersionmsg13ohms.dStartTime, Loadassersionmsg13ohms.dStopTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", Loadassersionmsg13ohms.dStartTime.ToString(), "13", Measurement_Unit.Ohms, "None"));

                    }
                    else
                    {
                        QITestResult9.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestResult9.UpdateTestDesc("TPR_MP1B could not switched its load to 13ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(QITestResult9);

                    if (Loadassersionmsg16ohms != null)
                    {
                        if (Loadassersionmsg13ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(QITestResult19, PCQimsgs, Loadassersionmsg16ohms, Loadassersionmsg13ohms);
                        }
                        else
                        {
                            QITestResult19.UpdateTestDesc("Load 13ohms was not applied");
                            QITestResult19.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        QITestResult19.UpdateTestDesc("Load 16ohms was not applied");
                        QITestResult19.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // The 11 ohm step follows 13 ohms.
                    AssersionMsg Loadassersionmsg11ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 11, EloadMode.Load,13);
                    if (Loadassersionmsg11ohms != null)
                    {
                        var vrVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, Loadassersionmsg11ohms.dStartTime + 1, 0.5);
                        var vrCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Loadassersionmsg11ohms.dStartTime + 1, 0.5);

                        QITestResult10.UpdateTestResult(TestResult.Observation);
                        QITestResult10.UpdateTestDesc("TPR_MP1B Switched its load to 11ohms at: " + StaticHelpers.FormatTime(Loadassersionmsg11ohms.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult10, Loadassersionmsg11ohms.GlobalPktIndex, Loadassersionmsg11ohms.dStartTime, Loadassersionmsg11ohms.dStopTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", Loadassersionmsg11ohms.dStartTime.ToString(), "11", Measurement_Unit.Ohms, "None"));

                    }
                    else
                    {
                        QITestResult10.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestResult10.UpdateTestDesc("TPR_MP1B could not switched its load to 11ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(QITestResult10);

                    if (Loadassersionmsg13ohms != null)
                    {
                        if (Loadassersionmsg11ohms != null)                        
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(QITestResult20, PCQimsgs, Loadassersionmsg13ohms, Loadassersionmsg11ohms);
                        }
                        else
                        {
                            QITestResult20.UpdateTestDesc("Load 11ohms was not applied");
                            QITestResult20.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        QITestResult20.UpdateTestDesc("Load 13ohms was not applied");
                        QITestResult20.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // Final load. The same 9.6 with 11 lookup opened the phase window, so within
                    // this window it normally resolves to the same switch.
                    AssersionMsg asr906ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 9.6, EloadMode.Load,11);
                    if (asr906ohms != null)
                    {
                        var vrVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr906ohms.dStartTime + 1, 0.5);
                        var vrCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr906ohms.dStartTime + 1, 0.5);

                        QITestResult11.UpdateTestResult(TestResult.Observation);
                        QITestResult11.UpdateTestDesc("TPR_MP1B Switched its load to 9.6ohms at: " + StaticHelpers.FormatTime(asr906ohms.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult11, asr906ohms.GlobalPktIndex, asr906ohms.dStartTime, asr906ohms.dStopTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr906ohms.dStartTime.ToString(), "9.6", Measurement_Unit.Ohms, "None"));

                    }
                    else
                    {
                        QITestResult11.UpdateTestResult(TestResult.INCOMPLETE);
                        QITestResult11.UpdateTestDesc("TPR_MP1B could not switched its load to 9.6ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(QITestResult11);

                    // Result 21 covers the span from 11 ohms to the final 9.6 ohm load.
                    if (Loadassersionmsg11ohms != null)
                    {
                        if (asr906ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(QITestResult21, PCQimsgs, Loadassersionmsg11ohms, asr906ohms);
                        }
                        else
                        {
                            QITestResult21.UpdateTestDesc("Load 9.6ohms was not applied");
                            QITestResult21.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        QITestResult21.UpdateTestDesc("Load 11ohms was not applied");
                        QITestResult21.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // The pairwise control-error results are reported after all the load steps,
                    // starting with result 23. Results 13 to 21 follow in load order.
                    testobj.AddTest(QITestResult23);
                    testobj.AddTest(QITestResult13);
                    testobj.AddTest(QITestResult14);
                    testobj.AddTest(QITestResult15);
                    testobj.AddTest(QITestResult16);
                    testobj.AddTest(QITestResult17);
                    testobj.AddTest(QITestResult18);
                    testobj.AddTest(QITestResult19);
                    testobj.AddTest(QITestResult20);
                    testobj.AddTest(QITestResult21);
                    // Without the 9.6 ohm switch, result 22 is INCOMPLETE and result 12 is added
                    // without being updated here.
                    if (asr906ohms != null)
                    {
                        // Keeps control-error QI packets that start strictly after the 9.6 ohm
                        // switch and before the stop time of the window's last message. Because
                        // both bounds are exclusive, a packet starting exactly at either time is
                        // left out.
                        List<QIMsg> rangeofpowermessages = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QIMsg && x.dStartTime > asr906ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(y => y.msgType == MsgType.Control_Error);
                        // Fewer than ten candidates fails result 22 without searching for a run.
                        if (rangeofpowermessages.Count >= 10)
                        {
                            // Asks for a run of at least ten consecutive control-error packets
                            // whose values are all -1, 0 or +1. A null result means no such run
                            // was found.
                            List<QIMsg> firstnToupdate = m_ObjComm.objhelper.GetMaxConsitiveCEVal(rangeofpowermessages, 10, new List<double> { -1, 0, 1 });

                            if (firstnToupdate != null)
                            {
                                // The run must still hold at least ten packets. A shorter list
                                // counts as a FAIL, the same as null.
                                if (firstnToupdate.Count >= 10)
                                {
                                    QITestResult22.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 9.6ohm");
                                    QITestResult22.UpdateTestResult(TestResult.Observation);
                                    // Stays 0 if the last packet is null. In that case the
                                    // INCOMPLETE branch below reports failed regulation.
                                    double val_12 = 0;
                                    if (asr906ohms != null)
                                    {
                                        var last = firstnToupdate.Last();
                                        if (last != null)
                                        {

                                            // Averages channel 2 over a 0.01 window at 0.04 before
                                            // the start of the run's last packet.
                                            val_12 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, last.dStartTime - 0.04, .01);
                                            // The window is inclusive, from 11.4 to 12.6. For
                                            // example, 12.1 is an Observation, and 11.3 or 12.7 is
                                            // INCOMPLETE. A value outside the window is never
                                            // recorded as FAIL.
                                            if (val_12 < 11.4 || val_12 > 12.6)
                                                QITestResult12.UpdateTestResult(TestResult.INCOMPLETE);
                                            else
                                                QITestResult12.UpdateTestResult(TestResult.Observation);

                                            // The description repeats the reading to three
                                            // decimals, the sample time and the limits.
                                            QITestResult12.UpdateTestDesc("Measured voltage is " + StaticHelpers.FormatVolt(val_12, Units.VOLTS, 3) + " ,at " + StaticHelpers.FormatTime(last.dStartTime - 0.04) + " Limits[11.4v ~ 12.6v]");

                                            // Links result 12 to the 9.6 ohm switch's packet
                                            // index, timed at 0.04 before the last packet's stop
                                            // time.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(QITestResult12, asr906ohms.GlobalPktIndex, last.dStopTime - 0.04, last.dStopTime - 0.04);

                                            // Stores the reading as a Rectified voltage
                                            // measurement stamped 0.05 after the last packet's
                                            // stop.
                                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (last.dStopTime + 0.05).ToString(), val_12.ToString(), Measurement_Unit.Volt, "None"));
                                        }
                                        else
                                        {
                                            QITestResult12.UpdateTestDesc("BSUT could not regulate voltage at Final load");
                                            QITestResult12.UpdateTestResult(TestResult.INCOMPLETE);
                                        }

                                    }
                                }
                                else
                                {
                                    // A run shorter than ten is a device FAIL, not INCOMPLETE,
                                    // because the packets were captured.
                                    QITestResult22.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm");
                                    QITestResult22.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                QITestResult22.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm");
                                QITestResult22.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        else
                        {
                            // Too few candidate packets after the final load is also a FAIL.
                            QITestResult22.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm");
                            QITestResult22.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // A missing final switch is a setup problem, so the result is INCOMPLETE.
                        QITestResult22.UpdateTestDesc("Tester failed to apply 9.6ohm");
                        QITestResult22.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // Results 22 and then 12 close the report, after all the pairwise checks.
                    testobj.AddTest(QITestResult22);
                    testobj.AddTest(QITestResult12);


                }
                else
                {
                    // Result 11 is reused here to report that no transfer window followed the
                    // final load.
                    QITestResult11.UpdateTestResult(TestResult.INCOMPLETE);
                    QITestResult11.UpdateTestDesc("BSUT removed power signal before applying final 9.6 ohms load");
                    testobj.AddTest(QITestResult11);
                }
            }
            else
            {
                // Failure to establish communication ends grading with result 1 as the only
                // sub-result.
                QITestResult1.UpdateTestResult(TestResult.INCOMPLETE);
                QITestResult1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 12V ");
                testobj.AddTest(QITestResult1);
            }
            // Always false. Callers must read the result object.
            return flag;
        }

        /// <summary>
        /// Returns every captured message whose global index falls inside the first transfer
        /// (ft_SAT) phase that contains a packet after the 9.6 ohm switch. The bounds are the first
        /// and last index of that phase, inclusive. The list is empty when the switch or such a
        /// phase is missing.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            List<iMsg> ApplicablePacketrang = new List<iMsg>();
            int indhead = 0;
            int indtail = 0;

            // Uses the Endload argument with 11 as the preceding load, so the call in
            // ValidateSubtestEPP2 finds the 11 to 9.6 ohm switch.
            AssersionMsg assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.Load, 11);
            if (assStartmsg != null)
            {
                // Phases are scanned in list order and the first qualifying phase wins, because of
                // the break below.
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.ft_SAT)
                    {
                        // The phase qualifies if any of its messages has a global index greater
                        // than the switch's. For example, if the switch has index 500 and the
                        // phase spans 480 to 900, the phase qualifies.
                        QIMsg startqimsg = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (startqimsg != null)
                        {
                            // The bounds cover the whole phase, not just the part after the
                            // switch. In the example, indices 480 to 900 are kept, including
                            // packets before the switch. First and Last cannot fail here, because
                            // Find returning a message means the list is not empty.
                            indhead = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                            indtail = QiPktData.QIPhaseControl[i].qIMsgs.Last().GlobalPktIndex;
                            break;
                        }
                    }
                }

                // A bound of 0 is treated as "no phase found". A phase that really starts at
                // global index 0 would also give an empty result.
                if (indhead > 0 && indtail > 0)
                {
                    // Filters the helper's combined message list in its stored order.
                    for (int i = 0; i < QiPktData.allmgs.Count; i++)
                    {
                        if (QiPktData.allmgs[i].GlobalPktIndex >= indhead && QiPktData.allmgs[i].GlobalPktIndex <= indtail)
                            ApplicablePacketrang.Add(QiPktData.allmgs[i]);
                    }
                }
            }


            // The caller treats an empty list as "power removed before the final load".
            return ApplicablePacketrang;
        }

        /// <summary>
        /// Defines the progress steps that waitforvalidMsgs watches during capture. The first step
        /// is any control-error packet, meaning communication is up. Steps 2 to 11 are firmware
        /// load assertions in the same 192 to 9.6 ohm order that ValidateSubtestEPP2 grades.
        /// </summary>
        public StatusMessage AddStatusMsgs_MP1B()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();

            // Step 1 is the only one with text for the not-yet-received case. It prompts the
            // operator to adjust the coil.
            StatusMessageElement s_Tester_Msg1 = new StatusMessageElement(MsgType.Control_Error, false, 1,MsgDecodedEnum.NONE);
            s_Tester_Msg1.strReceivedExpData = "Tester established Communication with BSUT.";
            s_Tester_Msg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgElements.Add(s_Tester_Msg1);




            // Each load step carries its resistance in EloadinOhms so the matching assertion can
            // be tied to it. Only the received text is set.
            StatusMessageElement s_Tester_Msg2 = new StatusMessageElement(MsgType.FWAssertion, true, 2,MsgDecodedEnum.NONE);
            s_Tester_Msg2.EloadinOhms = 192;
            s_Tester_Msg2.strReceivedExpData = "Tester draws Load of 192 ohms.";
            statusMsgElements.Add(s_Tester_Msg2);


            StatusMessageElement s_Tester_Msg3 = new StatusMessageElement(MsgType.FWAssertion, true, 3,MsgDecodedEnum.NONE);
            s_Tester_Msg3.EloadinOhms = 96;
            s_Tester_Msg3.strReceivedExpData = "Tester draws Load of 96 ohms.";
            statusMsgElements.Add(s_Tester_Msg3);

            StatusMessageElement s_Tester_Msg4 = new StatusMessageElement(MsgType.FWAssertion, true, 4,MsgDecodedEnum.NONE);
            s_Tester_Msg4.EloadinOhms = 82;
            s_Tester_Msg4.strReceivedExpData = "Tester draws Load of 82 ohms.";
            statusMsgElements.Add(s_Tester_Msg4);


            StatusMessageElement s_Tester_Msg5 = new StatusMessageElement(MsgType.FWAssertion, true, 5,MsgDecodedEnum.NONE);
            s_Tester_Msg5.EloadinOhms = 42;
            s_Tester_Msg5.strReceivedExpData = "Tester draws Load of 42 ohms.";
            statusMsgElements.Add(s_Tester_Msg5);


            StatusMessageElement s_Tester_Msg6 = new StatusMessageElement(MsgType.FWAssertion, true, 6,MsgDecodedEnum.NONE);
            s_Tester_Msg6.EloadinOhms = 27;
            s_Tester_Msg6.strReceivedExpData = "Tester draws Load of 27 ohms.";
            statusMsgElements.Add(s_Tester_Msg6);

            StatusMessageElement s_Tester_Msg7 = new StatusMessageElement(MsgType.FWAssertion, true, 7,MsgDecodedEnum.NONE);
            s_Tester_Msg7.EloadinOhms = 20;
            s_Tester_Msg7.strReceivedExpData = "Tester draws Load of 20 ohms.";
            statusMsgElements.Add(s_Tester_Msg7);

            StatusMessageElement s_Tester_Msg8 = new StatusMessageElement(MsgType.FWAssertion, true, 8,MsgDecodedEnum.NONE);
            s_Tester_Msg8.EloadinOhms = 16;
            s_Tester_Msg8.strReceivedExpData = "Tester draws Load of 16 ohms.";
            statusMsgElements.Add(s_Tester_Msg8);

            StatusMessageElement s_Tester_Msg9 = new StatusMessageElement(MsgType.FWAssertion, true, 9,MsgDecodedEnum.NONE);
            s_Tester_Msg9.EloadinOhms = 13;
            s_Tester_Msg9.strReceivedExpData = "Tester draws Load of 13 ohms.";
            statusMsgElements.Add(s_Tester_Msg9);

            StatusMessageElement s_Tester_Msg10 = new StatusMessageElement(MsgType.FWAssertion, true, 10,MsgDecodedEnum.NONE);
            s_Tester_Msg10.EloadinOhms = 11;
            s_Tester_Msg10.strReceivedExpData = "Tester draws Load of 11 ohms.";
            statusMsgElements.Add(s_Tester_Msg10);

            // The last step is 9.6 ohms. Its text tells the operator the power signal is then
            // monitored for 120 seconds.
            StatusMessageElement s_Tester_Msg11 = new StatusMessageElement(MsgType.FWAssertion, true, 11,MsgDecodedEnum.NONE);
            s_Tester_Msg11.EloadinOhms = 9.6;
            s_Tester_Msg11.strReceivedExpData = "Tester draws Load of 9.6 ohms, Monitor power signal for 120S.";
            statusMsgElements.Add(s_Tester_Msg11);

            // The second argument, 11, equals the number of elements added above.
            return new StatusMessage(statusMsgElements, 11);
        }
        #endregion
    }
}
