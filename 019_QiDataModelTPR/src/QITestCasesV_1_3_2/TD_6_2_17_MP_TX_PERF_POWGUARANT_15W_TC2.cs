/*
 * Runs and grades a test in which a BSUT sits on the TPR MP3 coil while the tester steps its load
 * down from 192 ohms to 9.6 ohms. ExecuteTestcase checks the DUT profile and the potential power.
 * It then opens the tester service, waits for the status sequence built by AddStatusMsgs_MP3, and
 * stores the captured messages in qIvalidationhelpers. ValidateTest passes the first stored
 * capture to ValidateSubtestEPP4. That method uses GetAppropiatePhasepackets to cut out the
 * power-transfer phase that holds the final load, then grades each load step, the control error
 * packets between neighbouring loads, the packets after the last load and the rectified voltage.
 * ExecuteTestcase must run first: with an empty list, ValidateTest marks the case Fail_C unless it
 * is already NA.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;


using System.Windows.Forms;
using LordeLix;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// One test case object per run; the framework reaches it through the iTestCase members
    /// ExecuteTestcase and ValidateTest, and the three properties below expose the state those two
    /// calls share.
    /// </summary>
    class TD_6_2_17_MP_TX_PERF_POWGUARANT_15W_TC2 : iTestCase
    {

        /// <summary>
        /// Tester communication object used by execution and validation alike. The constructor
        /// fills it from GetTesterCommCfgObject(false), so it is set before either call unless a
        /// caller assigns something else through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test case record given by the caller through testCase. Both ExecuteTestcase and
        /// ValidateTest read TestId and TestResultObject from it, so it must be assigned before
        /// either runs or they dereference null.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures appended by ExecuteTestcase and read by ValidateTest. Only index 0 is ever
        /// graded, so if execution runs twice on one instance, the first capture is still the one
        /// judged.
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
        /// Starts with an empty capture list, so ValidateTest sees Count 0 until a selected
        /// execution has added a capture.
        /// </summary>
        public TD_6_2_17_MP_TX_PERF_POWGUARANT_15W_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Result is reported only through testObj.TestResultObject; the returned ret is false on
        /// every path. There are three outcomes: NA for a base-profile BSUT, NA for too little
        /// potential power, or a capture run.
        /// </summary>
        public bool ExecuteTestcase()
        {

            bool ret = false;
            // First gate: only BSUTs whose profile is 15W or greater go on; any other profile is
            // marked NA at the outer else.
            if (QIHelper._dutProfile == DutProfile.PWR_Profile_15W_or_greater)
            {
                // The cast to int truncates before the compare. A potential power of 6.9 becomes 6
                // and takes the NA branch; 7.0 or 7.4 becomes 7 and the test runs.
                if((int)CommonHelper.potentialPower >= 7)
                {
             
                    // Asks the operator to fit the MP3 coil and spacer before the service is
                    // opened, so the setup is in place when capture starts.
                    FWAppObj.FWHost.ShowMessage("This Test case requires both TPR#MP3 coil and 1.5mm Spacer, Please keep 1.5mm spacer in between TPR#MP3 coil and BSUT", null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    // The service opened here is closed at the Stop_Service call below on both the
                    // selected and the unselected path.
                    ObjComm.Start_Service(testObj.TestId, null, false, 223);
                    CoilType coiltype = CoilType.TX_EPP_TPR_MP3_ANALOG;


                    // Messages are captured only when the case is selected. An unselected case
                    // adds no capture, so ValidateTest later marks it Fail_C unless it is already
                    // NA.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Starts sub-test 17 in section E on the MP3 analog coil chosen above; the
                        // interactions that follow assume this coil.
                        ObjComm.StartTestCase_V_1_3(17, coiltype, SectionID.Section_E);

                        // The two prompts run in order: first confirm the foreign object is off
                        // the TRV coil, then place the BSUT on the MP3 coil. Capture begins only
                        // after both.
                        ObjComm.Pol_UserInteractions(TestAction.ForeignObject_Removed, CoilType.TRV, true);
                        ObjComm.Pol_UserInteractions(TestAction.Place_BSUT_On_Top_of_Coil, CoilType.TX_EPP_TPR_MP3_ANALOG);
                        // Blocks until the status sequence from AddStatusMsgs_MP3 is seen or the
                        // five-minute timing parameter runs out. A fresh sequence is built on each
                        // call.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_MP3());

                        // This is the only place the capture list grows. The messages gathered
                        // during the wait are wrapped with subtest NA and the MP3 coil, and
                        // ValidateTest reads them back from index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.TX_EPP_TPR_MP3_ANALOG));
                    }
                    // Reached whether or not the case was selected, so every Start_Service above
                    // is paired with this stop.
                    ObjComm.Stop_Service(testObj.TestId);
                }
                else
                {
                    // Sets NA and the reason together, so the ValidateTest fallback, which skips
                    // NA results, does not turn this into a failure.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Testcase is applicable to BSUT's with Potential Power greater than or equal to 15W");
                }

            }


            else
            {
               // Same NA handling for a BSUT outside the 15W-or-greater profile.
               testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
            return ret;
        }
        /// <summary>
        /// Grades the stored capture. With no capture, it fails the case unless ExecuteTestcase
        /// already set NA. It always returns false; the verdict lives on the result object.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded, even if more were added.
                ValidateSubtestEPP4(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the result object's current TestResult through UpdateTestResult after
                // every sub-result has been added by ValidateSubtestEPP4.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Keeps an NA set during execution from being overwritten. A selected run that
                // produced no capture, or an unselected run, ends as Fail_C here.
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Fail_C);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return ret;
        }
        /// <summary>
        /// Builds up to 23 sub-results and adds them to testobj. A failed communication check adds
        /// only the first. An empty phase window adds only the first and the 9.6-ohm one. Otherwise
        /// every load step, every control-error check and the voltage check are added. Each load
        /// step needs the previous step's assertion, so one missing load also fails the
        /// control-error check on each side of it. The return value is always false.
        /// </summary>
        public bool ValidateSubtestEPP4(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;

            // The second constructor argument numbers the sub-results 1 to 23. The order in which
            // they are added to testobj below is a separate thing, set by the AddTest calls.
            QITestResult TD6_2_17_FOD_Est_Comm_Reg_12 = new QITestResult("TD 6_2_17 : Establish_Communication_with_BSUT_and_Regulate_Vr(12V) ", 1);
            QITestResult TD6_2_17_FOD_192_Ohms = new QITestResult("TD 6_2_17 : Set_TPR to 192ohms Load ", 2);
            QITestResult TD6_2_17_FOD_96_Ohms = new QITestResult("TD 6_2_17 : Set_TPR to 96ohms Load", 3);
            QITestResult TD6_2_17_FOD_82_Ohms = new QITestResult("TD 6_2_17 : Set_TPR to 82ohms Load", 4);
            QITestResult TD6_2_17_FOD_42_Ohms = new QITestResult("TD 6_2_17 : Set_TPR to 42ohms Load", 5);
            QITestResult TD6_2_17_FOD_27_Ohms = new QITestResult("TD 6_2_17 : Set_TPR to 27ohms Load", 6);
            QITestResult TD6_2_17_FOD_20_Ohms = new QITestResult("TD 6_2_17 : Set_TPR to 20ohms Load", 7);
            QITestResult TD6_2_17_FOD_16_Ohms = new QITestResult("TD 6_2_17 : Set_TPR to 16ohms Load", 8);
            QITestResult TD6_2_17_FOD_13_Ohms = new QITestResult("TD 6_2_17 : Set_TPR to 13ohms Load", 9);
            QITestResult TD6_2_17_FOD_11_Ohms = new QITestResult("TD 6_2_17 : Set_TPR to 11ohms Load", 10);
            QITestResult TD6_2_17_FOD_9_6_Ohms = new QITestResult("TD 6_2_17 : Set_TPR to 9.6ohms Load", 11);
            // Number 12 is set only when the post-load control error run passes; otherwise it is
            // added without a result set by this method.
            QITestResult TD6_2_17_FOD_Measure_Vout = new QITestResult("TD 6_2_17 : Measure rectified voltage Vr", 12);


            // The nine control-error sub-results share one description. They differ only in their
            // number, 13 to 21, and in the pair of neighbouring loads each one checks below.
            QITestResult test_96_cep = new QITestResult("TD 6_2_17 :Verify control error packets", 13);
            QITestResult test_82_cep = new QITestResult("TD 6_2_17 :Verify control error packets", 14);
            QITestResult test_42_cep = new QITestResult("TD 6_2_17 :Verify control error packets", 15);
            QITestResult test_27_cep = new QITestResult("TD 6_2_17 :Verify control error packets", 16);
            QITestResult test_20_cep = new QITestResult("TD 6_2_17 :Verify control error packets", 17);
            QITestResult test_16_cep = new QITestResult("TD 6_2_17 :Verify control error packets", 18);
            QITestResult test_13_cep = new QITestResult("TD 6_2_17 :Verify control error packets", 19);
            QITestResult test_11_cep = new QITestResult("TD 6_2_17 :Verify control error packets", 20);
            QITestResult test_9_6_cep = new QITestResult("TD 6_2_17 :Verify control error packets", 21);

            // Number 22 checks the packets after the final 9.6-ohm load; number 23 checks the
            // packets between the calibration load and the 192-ohm load.
            QITestResult test_postload_cec = new QITestResult("TD 6_2_17 :Verify control error packets after applying 9.6 ohms", 22);
            QITestResult test_preload_cec = new QITestResult("TD 6_2_17 :Verify control error packets before applying 192 ohms", 23);

            // Gate for everything below: communication must be established with the phase data
            // regulating at 12 (the fifth argument is 5). If it fails, only this sub-result is
            // added, at the outer else.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(TD6_2_17_FOD_Est_Comm_Reg_12, QiPktData.QIPhaseControl, 12, 5))
            {
              
                testobj.AddTest(TD6_2_17_FOD_Est_Comm_Reg_12);
                // Limits grading to the one linear power phase that holds the 9.6-ohm load. The
                // later steps all search this window, so packets from other phases cannot match.
                List<iMsg> qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 9.6, 30);
                // An empty window means the 9.6-ohm assertion or its phase was not found; the else
                // at the end records this against the 9.6-ohm sub-result only.
                if(qigarenteedpowermsgs.Count > 0)
                {
                    // Non-assertion packets from the window, cast to QIMsg. The control-error
                    // checks between consecutive loads read from this list.
                    var nonassersions = new List<QIMsg>();
                    foreach (var msg in qigarenteedpowermsgs)
                    {
                        if (msg.msgCategory == MsgCategory.NONASSERTIONMSG)
                            nonassersions.Add((QIMsg)msg);
                    }
                    // Assertion packets from the same window. Cast<AssersionMsg> throws if any
                    // message tagged as an assertion is not an AssersionMsg.
                    var ASSmsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.ASSERTIONMSG).Cast<AssersionMsg>().ToList();
                    // The fourth argument is the load of the step before; -1 marks 192 as the
                    // first step. Each later lookup passes the load found just before it: 96 after
                    // 192, 82 after 96, and so on down to 9.6 after 11.
                    AssersionMsg ASRmsg_Applied_Load_192 = m_ObjComm.objhelper.GetloadMessage(ASSmsgs, 192, EloadMode.TheDesignated_EPP_LOAD, -1);
                    if (ASRmsg_Applied_Load_192 != null)
                    {
                                                                   
                        double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ASRmsg_Applied_Load_192.dStartTime+1 , 0.5);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ASRmsg_Applied_Load_192.dStartTime + 1, 0.5);
                       

                        // A found assertion is enough to pass a load step; the description carries
                        // its start time, formatted for the report.
                        TD6_2_17_FOD_192_Ohms.UpdateTestResult(TestResult.Pass_C);
                        TD6_2_17_FOD_192_Ohms.UpdateTestDesc("TPR_MP3 Switched its load to 192ohms at: " + StaticHelpers.FormatTime(ASRmsg_Applied_Load_192.dStartTime));
                        // Links the sub-result to the packet's global index and time span, then
                        // logs the applied load as a measurement keyed by that start time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_17_FOD_192_Ohms, ASRmsg_Applied_Load_192.GlobalPktIndex, ASRmsg_Applied_Load_192.dStartTime, ASRmsg_Applied_Load_192.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ASRmsg_Applied_Load_192.dStartTime.ToString(), "192", Measurement_Unit.Physical_Ohm, "None"));

                    }
                    else
                    {
                        // With no 192-ohm assertion, both the preload check and the 192-to-96
                        // check below also fail, because each needs this message.
                        TD6_2_17_FOD_192_Ohms.UpdateTestResult(TestResult.Fail_C);
                        TD6_2_17_FOD_192_Ohms.UpdateTestDesc("TPR_MP3 could not switched its load to 192ohms.verify setup and re-run.");
                    }

                    // Load steps are added in descending order right after each lookup, so they
                    // appear before all control-error sub-results.
                    testobj.AddTest(TD6_2_17_FOD_192_Ohms);



                    // Calibration resistance used to find the assertion that comes before 192
                    // ohms; it stays 9.6 unless a usable SS packet changes it.
                    double encoded_resistance = 9.6;

                    // Searched in the full QI message list, not the phase window, and only the
                    // first SS packet is used.
                    QIMsg ssMsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.EPP_MSG_SS);
                    if (ssMsg != null)
                    {
                        double val0c = m_ObjComm.objhelper.GetQIdecodedElement(ssMsg.iMsgElements, MsgDecodedEnum.SS).DecodedVal;
                        // The decoded SS value is halved. A decoded 20 gives Ss 10, which is below
                        // 15 and so replaces the default. A decoded 30 or more gives Ss of at
                        // least 15 and keeps 9.6.
                        double Ss = val0c / 2;

                        if (Ss < 15)
                        {
                            // The coil voltage string for the MP3 coil is parsed, squared and
                            // divided by Ss. With Ss 10 the result is that voltage squared over
                            // 10. double.Parse throws if the string is not numeric. A decoded 0
                            // gives Ss 0, and double division then yields Infinity rather than an
                            // exception.
                            encoded_resistance = Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.TX_EPP_TPR_MP3_ANALOG)), 2) / Ss;
                        }
                    }

                    // Looks through the full firmware assertion list, handing over its count as
                    // the starting position, for the calibration-load assertion that comes before
                    // the 192-ohm load.
                    AssersionMsg ASRmsg_Preload_192 = m_ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 192, encoded_resistance, 2);
                    if (ASRmsg_Preload_192 != null)
                    {

                        // Unlike the step checks, the preload check reads control errors from the
                        // full qIMsgs list, because the calibration load may lie outside the phase
                        // window.
                        if (ASRmsg_Applied_Load_192 != null)
                        m_ObjComm.objhelper.ValidateCEbetweenLoad(test_preload_cec, QiPktData.qIMsgs, ASRmsg_Preload_192, ASRmsg_Applied_Load_192);
                        else
                        {
                            test_preload_cec.UpdateTestDesc("Load 192 ohms was not applied");
                            test_preload_cec.UpdateTestResult(TestResult.Fail_C);
                        }
                    }
                    else
                    {
                        // Recorded when no assertion with the calibration resistance comes before
                        // the 192-ohm load, whether or not 192 ohms itself was found.
                        test_preload_cec.UpdateTestDesc("Calibration load was not applied");
                        test_preload_cec.UpdateTestResult(TestResult.Fail_C);
                    }

                    // This step records pass or fail and its time in the description, but makes no
                    // timing map or measurement entry, unlike the other load steps.
                    AssersionMsg ASRmsg_Applied_Load_96 = m_ObjComm.objhelper.GetloadMessage(ASSmsgs, 96, EloadMode.TheDesignated_EPP_LOAD, 192);
                    if (ASRmsg_Applied_Load_96 != null)
                    {
                       

                        double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ASRmsg_Applied_Load_96.dStartTime + 1, 0.5);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ASRmsg_Applied_Load_96.dStartTime + 1, 0.5);
                        TD6_2_17_FOD_96_Ohms.UpdateTestResult(TestResult.Pass_C);
                        TD6_2_17_FOD_96_Ohms.UpdateTestDesc("TPR_MP3 Switched its load to 96ohms at: " + StaticHelpers.FormatTime(ASRmsg_Applied_Load_96.dStartTime));
                    }
                    else
                    {
                        TD6_2_17_FOD_96_Ohms.UpdateTestResult(TestResult.Fail_C);
                        TD6_2_17_FOD_96_Ohms.UpdateTestDesc("TPR_MP3 could not switched its load to 96ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(TD6_2_17_FOD_96_Ohms);

                    // Each control-error check needs both neighbouring loads. The earlier load is
                    // tested first, so when both are missing, the description names the earlier
                    // one.
                    if (ASRmsg_Applied_Load_192 != null)
                    {
                        if (ASRmsg_Applied_Load_96 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(test_96_cep, nonassersions, ASRmsg_Applied_Load_192, ASRmsg_Applied_Load_96);
                        }
                        else
                        {
                            test_96_cep.UpdateTestDesc("Load 96ohms was not applied");
                            test_96_cep.UpdateTestResult(TestResult.Fail_C);
                        }
                    }
                    else
                    {
                        test_96_cep.UpdateTestDesc("Load 192ohms was not applied");
                        test_96_cep.UpdateTestResult(TestResult.Fail_C);
                    }

                    // Steps from here repeat one pattern: look up this load with the previous load
                    // as the chain argument, grade and add it, then check the control errors
                    // between the pair.
                    AssersionMsg ASRmsg_Applied_Load_82 = m_ObjComm.objhelper.GetloadMessage(ASSmsgs, 82, EloadMode.TheDesignated_EPP_LOAD, 96);
                    if (ASRmsg_Applied_Load_82 != null)
                    {
                       
                        double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ASRmsg_Applied_Load_82.dStartTime + 1, 0.5);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ASRmsg_Applied_Load_82.dStartTime + 1, 0.5);
                        TD6_2_17_FOD_82_Ohms.UpdateTestResult(TestResult.Pass_C);
                        TD6_2_17_FOD_82_Ohms.UpdateTestDesc("TPR_MP3 Switched its load to 82ohms at: " + StaticHelpers.FormatTime(ASRmsg_Applied_Load_82.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_17_FOD_82_Ohms, ASRmsg_Applied_Load_82.GlobalPktIndex, ASRmsg_Applied_Load_82.dStartTime, ASRmsg_Applied_Load_82.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ASRmsg_Applied_Load_82.dStartTime.ToString(), "82", Measurement_Unit.Physical_Ohm, "None"));
                    }
                    else
                    {
                        TD6_2_17_FOD_82_Ohms.UpdateTestResult(TestResult.Fail_C);
                        TD6_2_17_FOD_82_Ohms.UpdateTestDesc("TPR_MP3 could not switched its load to 82ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(TD6_2_17_FOD_82_Ohms);

                    if (ASRmsg_Applied_Load_96 != null)
                    {
                        if (ASRmsg_Applied_Load_82 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(test_82_cep, nonassersions, ASRmsg_Applied_Load_96, ASRmsg_Applied_Load_82);
                        }
                        else
                        {
                            test_82_cep.UpdateTestDesc("Load 82ohms was not applied");
                            test_82_cep.UpdateTestResult(TestResult.Fail_C);
                        }
                    }
                    else
                    {
                        test_82_cep.UpdateTestDesc("Load 96ohms was not applied");
                        test_82_cep.UpdateTestResult(TestResult.Fail_C);
                    }

                    // 42 ohms follows 82 ohms in the chain; if 82 was missing, this lookup still
                    // runs, but the 82-to-42 control-error check fails on the missing 82.
                    AssersionMsg ASRmsg_Applied_Load_42 = m_ObjComm.objhelper.GetloadMessage(ASSmsgs, 42, EloadMode.TheDesignated_EPP_LOAD, 82);
                    if (ASRmsg_Applied_Load_42 != null)
                    {
                       
                        double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ASRmsg_Applied_Load_42.dStartTime + 1, 0.5);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ASRmsg_Applied_Load_42.dStartTime + 1, 0.5);
                        TD6_2_17_FOD_42_Ohms.UpdateTestResult(TestResult.Pass_C);
                        TD6_2_17_FOD_42_Ohms.UpdateTestDesc("TPR_MP3 Switched its load to 42ohms at: " + StaticHelpers.FormatTime(ASRmsg_Applied_Load_42.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_17_FOD_42_Ohms, ASRmsg_Applied_Load_42.GlobalPktIndex, ASRmsg_Applied_Load_42.dStartTime, ASRmsg_Applied_Load_42.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ASRmsg_Applied_Load_42.dStartTime.ToString(), "42", Measurement_Unit.Physical_Ohm, "None"));
                    }
                    else
                    {
                        TD6_2_17_FOD_42_Ohms.UpdateTestResult(TestResult.Fail_C);
                        TD6_2_17_FOD_42_Ohms.UpdateTestDesc("TPR_MP3 could not switched its load to 42ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(TD6_2_17_FOD_42_Ohms);

                    if (ASRmsg_Applied_Load_82 != null)
                    {
                        if (ASRmsg_Applied_Load_42 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(test_42_cep, nonassersions, ASRmsg_Applied_Load_82, ASRmsg_Applied_Load_42);
                        }
                        else
                        {
                            test_42_cep.UpdateTestDesc("Load 42ohms was not applied");
                            test_42_cep.UpdateTestResult(TestResult.Fail_C);
                        }
                    }
                    else
                    {
                        test_42_cep.UpdateTestDesc("Load 82ohms was not applied");
                        test_42_cep.UpdateTestResult(TestResult.Fail_C);
                    }

                    // 27 ohms follows 42 ohms.
                    AssersionMsg ASRmsg_Applied_Load_27 = m_ObjComm.objhelper.GetloadMessage(ASSmsgs, 27, EloadMode.TheDesignated_EPP_LOAD, 42);
                    if (ASRmsg_Applied_Load_27 != null)
                    {
                       
                        double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ASRmsg_Applied_Load_27.dStartTime + 1, 0.5);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ASRmsg_Applied_Load_27.dStartTime + 1, 0.5);
                        TD6_2_17_FOD_27_Ohms.UpdateTestResult(TestResult.Pass_C);
                        TD6_2_17_FOD_27_Ohms.UpdateTestDesc("TPR_MP3 Switched its load to 27ohms at: " + StaticHelpers.FormatTime(ASRmsg_Applied_Load_27.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_17_FOD_27_Ohms, ASRmsg_Applied_Load_27.GlobalPktIndex, ASRmsg_Applied_Load_27.dStartTime, ASRmsg_Applied_Load_27.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ASRmsg_Applied_Load_27.dStartTime.ToString(), "27", Measurement_Unit.Physical_Ohm, "None"));
                    }
                    else
                    {
                        TD6_2_17_FOD_27_Ohms.UpdateTestResult(TestResult.Fail_C);
                        TD6_2_17_FOD_27_Ohms.UpdateTestDesc("TPR_MP3 could not switched its load to 27ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(TD6_2_17_FOD_27_Ohms);

                    if (ASRmsg_Applied_Load_42 != null)
                    {
                        if (ASRmsg_Applied_Load_27 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(test_27_cep, nonassersions, ASRmsg_Applied_Load_42, ASRmsg_Applied_Load_27);
                        }
                        else
                        {
                            test_27_cep.UpdateTestDesc("Load 27ohms was not applied");
                            test_27_cep.UpdateTestResult(TestResult.Fail_C);
                        }
                    }
                    else
                    {
                        test_27_cep.UpdateTestDesc("Load 42ohms was not applied");
                        test_27_cep.UpdateTestResult(TestResult.Fail_C);
                    }

                    // 20 ohms follows 27 ohms.
                    AssersionMsg ASRmsg_Applied_Load_20 = m_ObjComm.objhelper.GetloadMessage(ASSmsgs, 20, EloadMode.TheDesignated_EPP_LOAD, 27);
                    if (ASRmsg_Applied_Load_20 != null)
                    {
                       
                        double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ASRmsg_Applied_Load_20.dStartTime + 1, 0.5);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ASRmsg_Applied_Load_20.dStartTime + 1, 0.5);
                        TD6_2_17_FOD_20_Ohms.UpdateTestResult(TestResult.Pass_C);
                        TD6_2_17_FOD_20_Ohms.UpdateTestDesc("TPR_MP3 Switched its load to 20ohms at: " + StaticHelpers.FormatTime(ASRmsg_Applied_Load_20.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_17_FOD_20_Ohms, ASRmsg_Applied_Load_20.GlobalPktIndex, ASRmsg_Applied_Load_20.dStartTime, ASRmsg_Applied_Load_20.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ASRmsg_Applied_Load_20.dStartTime.ToString(), "20", Measurement_Unit.Physical_Ohm, "None"));
                    }
                    else
                    {
                        TD6_2_17_FOD_20_Ohms.UpdateTestResult(TestResult.Fail_C);
                        TD6_2_17_FOD_20_Ohms.UpdateTestDesc("TPR_MP3 could not switched its load to 20ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(TD6_2_17_FOD_20_Ohms);

                    if (ASRmsg_Applied_Load_27 != null)
                    {
                        if (ASRmsg_Applied_Load_20 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(test_20_cep, nonassersions, ASRmsg_Applied_Load_27, ASRmsg_Applied_Load_20);
                        }
                        else
                        {
                            test_20_cep.UpdateTestDesc("Load 20ohms was not applied");
                            test_20_cep.UpdateTestResult(TestResult.Fail_C);
                        }
                    }
                    else
                    {
                        test_20_cep.UpdateTestDesc("Load 27ohms was not applied");
                        test_20_cep.UpdateTestResult(TestResult.Fail_C);
                    }

                    // 16 ohms follows 20 ohms.
                    AssersionMsg ASRmsg_Applied_Load_16 = m_ObjComm.objhelper.GetloadMessage(ASSmsgs, 16, EloadMode.TheDesignated_EPP_LOAD, 20);
                    if (ASRmsg_Applied_Load_16 != null)
                    {
                      
                        double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ASRmsg_Applied_Load_16.dStartTime + 1, 0.5);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ASRmsg_Applied_Load_16.dStartTime + 1, 0.5);
                        TD6_2_17_FOD_16_Ohms.UpdateTestResult(TestResult.Pass_C);
                        TD6_2_17_FOD_16_Ohms.UpdateTestDesc("TPR_MP3 Switched its load to 16ohms at: " + StaticHelpers.FormatTime(ASRmsg_Applied_Load_16.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_17_FOD_16_Ohms, ASRmsg_Applied_Load_16.GlobalPktIndex, ASRmsg_Applied_Load_16.dStartTime, ASRmsg_Applied_Load_16.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ASRmsg_Applied_Load_16.dStartTime.ToString(), "16", Measurement_Unit.Physical_Ohm, "None"));
                    }
                    else
                    {
                        TD6_2_17_FOD_16_Ohms.UpdateTestResult(TestResult.Fail_C);
                        TD6_2_17_FOD_16_Ohms.UpdateTestDesc("TPR_MP3 could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(TD6_2_17_FOD_16_Ohms);

                    if (ASRmsg_Applied_Load_20 != null)
                    {
                        if (ASRmsg_Applied_Load_16 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(test_16_cep, nonassersions, ASRmsg_Applied_Load_20, ASRmsg_Applied_Load_16);
                        }
                        else
                        {
                            test_16_cep.UpdateTestDesc("Load 16ohms was not applied");
                            test_16_cep.UpdateTestResult(TestResult.Fail_C);
                        }
                    }
                    else
                    {
                        test_16_cep.UpdateTestDesc("Load 20ohms was not applied");
                        test_16_cep.UpdateTestResult(TestResult.Fail_C);
                    }

                    // 13 ohms follows 16 ohms.
                    AssersionMsg ASRmsg_Applied_Load_13 = m_ObjComm.objhelper.GetloadMessage(ASSmsgs, 13, EloadMode.TheDesignated_EPP_LOAD, 16);
                    if (ASRmsg_Applied_Load_13 != null)
                    {
                        
                        double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ASRmsg_Applied_Load_13.dStartTime + 1, 0.5);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ASRmsg_Applied_Load_13.dStartTime + 1, 0.5);
                        TD6_2_17_FOD_13_Ohms.UpdateTestResult(TestResult.Pass_C);
                        TD6_2_17_FOD_13_Ohms.UpdateTestDesc("TPR_MP3 Switched its load to 13ohms at: " + StaticHelpers.FormatTime(ASRmsg_Applied_Load_13.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_17_FOD_13_Ohms, ASRmsg_Applied_Load_13.GlobalPktIndex, ASRmsg_Applied_Load_13.dStartTime, ASRmsg_Applied_Load_13.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ASRmsg_Applied_Load_13.dStartTime.ToString(), "13", Measurement_Unit.Physical_Ohm, "None"));
                    }
                    else
                    {
                        TD6_2_17_FOD_13_Ohms.UpdateTestResult(TestResult.Fail_C);
                        TD6_2_17_FOD_13_Ohms.UpdateTestDesc("TPR_MP3 could not switched its load to 13ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(TD6_2_17_FOD_13_Ohms);

                    if (ASRmsg_Applied_Load_16 != null)
                    {
                        if (ASRmsg_Applied_Load_13 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(test_13_cep, nonassersions, ASRmsg_Applied_Load_16, ASRmsg_Applied_Load_13);
                        }
                        else
                        {
                            test_13_cep.UpdateTestDesc("Load 13ohms was not applied");
                            test_13_cep.UpdateTestResult(TestResult.Fail_C);
                        }
                    }
                    else
                    {
                        test_13_cep.UpdateTestDesc("Load 16ohms was not applied");
                        test_13_cep.UpdateTestResult(TestResult.Fail_C);
                    }

                    // 11 ohms follows 13 ohms.
                    AssersionMsg ASRmsg_Applied_Load_11 = m_ObjComm.objhelper.GetloadMessage(ASSmsgs, 11, EloadMode.TheDesignated_EPP_LOAD, 13);
                    if (ASRmsg_Applied_Load_11 != null)
                    {
                       
                        double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ASRmsg_Applied_Load_11.dStartTime + 1, 0.5);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ASRmsg_Applied_Load_11.dStartTime + 1, 0.5);
                        TD6_2_17_FOD_11_Ohms.UpdateTestResult(TestResult.Pass_C);
                        TD6_2_17_FOD_11_Ohms.UpdateTestDesc("TPR_MP3 Switched its load to 11ohms at: " + StaticHelpers.FormatTime(ASRmsg_Applied_Load_11.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_17_FOD_11_Ohms, ASRmsg_Applied_Load_11.GlobalPktIndex, ASRmsg_Applied_Load_11.dStartTime, ASRmsg_Applied_Load_11.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ASRmsg_Applied_Load_11.dStartTime.ToString(), "11", Measurement_Unit.Physical_Ohm, "None"));
                    }
                    else
                    {
                        TD6_2_17_FOD_11_Ohms.UpdateTestResult(TestResult.Fail_C);
                        TD6_2_17_FOD_11_Ohms.UpdateTestDesc("TPR_MP3 could not switched its load to 11ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(TD6_2_17_FOD_11_Ohms);

                    if (ASRmsg_Applied_Load_13 != null)
                    {
                        if (ASRmsg_Applied_Load_11 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(test_11_cep, nonassersions, ASRmsg_Applied_Load_13, ASRmsg_Applied_Load_11);
                        }
                        else
                        {
                            test_11_cep.UpdateTestDesc("Load 11ohms was not applied");
                            test_11_cep.UpdateTestResult(TestResult.Fail_C);
                        }
                    }
                    else
                    {
                        test_11_cep.UpdateTestDesc("Load 13ohms was not applied");
                        test_11_cep.UpdateTestResult(TestResult.Fail_C);
                    }

                    // The final step, 9.6 ohms after 11. GetAppropiatePhasepackets uses the same
                    // 9.6 and 11 pair, so this matches the assertion that defined the window.
                    AssersionMsg ASRmsg_Applied_Load_9_6 = m_ObjComm.objhelper.GetloadMessage(ASSmsgs, 9.6, EloadMode.TheDesignated_EPP_LOAD, 11);
                    if (ASRmsg_Applied_Load_9_6 != null)
                    {
                       
                        double voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ASRmsg_Applied_Load_9_6.dStartTime + 1, 0.5);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ASRmsg_Applied_Load_9_6.dStartTime + 1, 0.5);
                        TD6_2_17_FOD_9_6_Ohms.UpdateTestResult(TestResult.Pass_C);
                        TD6_2_17_FOD_9_6_Ohms.UpdateTestDesc("TPR_MP3 Switched its load to 9.6ohms at: " + StaticHelpers.FormatTime(ASRmsg_Applied_Load_9_6.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_17_FOD_9_6_Ohms, ASRmsg_Applied_Load_9_6.GlobalPktIndex, ASRmsg_Applied_Load_9_6.dStartTime, ASRmsg_Applied_Load_9_6.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ASRmsg_Applied_Load_9_6.dStartTime.ToString(), "9.6", Measurement_Unit.Physical_Ohm, "None"));
                    }
                    else
                    {
                        TD6_2_17_FOD_9_6_Ohms.UpdateTestResult(TestResult.Fail_C);
                        TD6_2_17_FOD_9_6_Ohms.UpdateTestDesc("TPR_MP3 could not switched its load to 9.6ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(TD6_2_17_FOD_9_6_Ohms);
                                                            
                    if (ASRmsg_Applied_Load_11 != null)
                    {
                        if (ASRmsg_Applied_Load_9_6 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(test_9_6_cep, nonassersions, ASRmsg_Applied_Load_11, ASRmsg_Applied_Load_9_6);
                        }
                        else
                        {
                            test_9_6_cep.UpdateTestDesc("Load 9.6ohms was not applied");
                            test_9_6_cep.UpdateTestResult(TestResult.Fail_C);
                        }
                    }
                    else
                    {
                        test_9_6_cep.UpdateTestDesc("Load 11ohms was not applied");
                        test_9_6_cep.UpdateTestResult(TestResult.Fail_C);
                    }

                    // All control-error results are added after all load steps: preload first,
                    // then the nine pair checks from 192-to-96 down to 11-to-9.6.
                    testobj.AddTest(test_preload_cec);
                    testobj.AddTest(test_96_cep);
                    testobj.AddTest(test_82_cep);
                    testobj.AddTest(test_42_cep);
                    testobj.AddTest(test_27_cep);
                    testobj.AddTest(test_20_cep);
                    testobj.AddTest(test_16_cep);
                    testobj.AddTest(test_13_cep);
                    testobj.AddTest(test_11_cep);
                    testobj.AddTest(test_9_6_cep);

                    // The post-load check depends only on the 9.6-ohm assertion; the earlier steps
                    // do not affect it.
                    if (ASRmsg_Applied_Load_9_6 != null)
                    {
                        // Keeps CE packets that start after the 9.6-ohm assertion and before the
                        // stop time of the window's last message, so the final packet of the
                        // window is excluded.
                        var qNonAssersion = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.NONASSERTIONMSG && x.dStartTime > ASRmsg_Applied_Load_9_6.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.EPP_MSG_CE);
                        // Fewer than 10 CE packets fails at once with Fail_H, before any run is
                        // looked for.
                        if (qNonAssersion.Count >= 10)
                        {
                            // Only control error values of -1, 0 and +1 may make up the run.
                            var dlist = new List<double> { -1, 0, 1 };
							
							
							// Asks for the run of consecutive CE packets whose values are in
							// dlist, needing at least 10; the list returned is checked again for
							// null and length.
							var qCEc_forFinalLoad = m_ObjComm.objhelper.GetMaxConsitiveCEVal(qNonAssersion, 10, dlist);
					
							if (qCEc_forFinalLoad != null)
							{
								// Passing needs at least 10 qualifying packets in the run. A null
								// result and a short result both end as Fail_H.
								if (qCEc_forFinalLoad.Count >= 10)
								{
									test_postload_cec.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 9.6ohm", -1);
									test_postload_cec.UpdateTestResult(TestResult.Pass_C);

									double voltageatfloadset = 0;
									if (ASRmsg_Applied_Load_9_6 != null)
									{
										// The last packet of the run marks the moment the voltage
										// is read. The list has at least 10 entries here, so
										// Last() has an element.
										var qmsg = qCEc_forFinalLoad.Last();
										if (qmsg != null)
										{
										  
											// Averages channel 2 over a 0.01 window that starts
											// 0.04 before the last CE packet, so the reading comes
											// just before that packet.
											voltageatfloadset = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qmsg.dStartTime - 0.04, 0.01);

											// The limits are inclusive: 12.0 and exactly 12.6
											// pass, while 11.39 or 12.61 fails.
											if (voltageatfloadset < 11.4 || voltageatfloadset > 12.6)
												TD6_2_17_FOD_Measure_Vout.UpdateTestResult(TestResult.Fail_C);
											else TD6_2_17_FOD_Measure_Vout.UpdateTestResult(TestResult.Pass_C);
											// The description and the timing map both use the
											// shifted time, 0.04 before the packet, to match the
											// sampled window.
											TD6_2_17_FOD_Measure_Vout.UpdateTestDesc("Measured voltage is " + StaticHelpers.FormatVolt(voltageatfloadset) + " ,at " + StaticHelpers.FormatTime(qmsg.dStartTime - 0.04) + " Limits[11.4v ~ 12.6v]");
											ModuleHelperTPR.Map_TestResult_Index_Timing(TD6_2_17_FOD_Measure_Vout, qmsg.GlobalPktIndex, qmsg.dStartTime - 0.04, qmsg.dStopTime- 0.04);
											// The measurement record is keyed by the packet's own
											// start time, without the 0.04 shift used for
											// sampling.
											m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", qmsg.dStartTime.ToString(), voltageatfloadset.ToString(), Measurement_Unit.Physical_Volt, "None"));
										}
										else
										{
											TD6_2_17_FOD_Measure_Vout.UpdateTestDesc("BSUT could not regulate voltage at Final load");
											TD6_2_17_FOD_Measure_Vout.UpdateTestResult(TestResult.Fail_C);
										}
									}
								}
								else
								{
									// A run found but shorter than 10 is reported as Fail_H, the
									// same as a null run or too few CE packets.
									test_postload_cec.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm", -1);
									test_postload_cec.UpdateTestResult(TestResult.Fail_H);
								}
							}
							else
							{
								test_postload_cec.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm", -1);
								test_postload_cec.UpdateTestResult(TestResult.Fail_H);
							}
							


                           
                        }
                        else
                        {
                            test_postload_cec.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 9.6ohm", -1);
                            test_postload_cec.UpdateTestResult(TestResult.Fail_H);
                        }
                    }
                    else
                    {
                        // A missing final load is Fail_C, while missing control error packets
                        // after it are Fail_H.
                        test_postload_cec.UpdateTestDesc("Tester failed to apply 9.6ohm", -1);
                        test_postload_cec.UpdateTestResult(TestResult.Fail_C);
                    }




                    // Both are added on every path that reaches here, so the voltage sub-result
                    // appears even when no measurement was taken.
                    testobj.AddTest(test_postload_cec);
                    testobj.AddTest(TD6_2_17_FOD_Measure_Vout);

                }
                else
                {
                    // Empty phase window: only the communication result and this 9.6-ohm failure
                    // are added; no other sub-result is recorded.
                    TD6_2_17_FOD_9_6_Ohms.UpdateTestResult(TestResult.Fail_C);
                    TD6_2_17_FOD_9_6_Ohms.UpdateTestDesc("BSUT removed power signal before applying final 9.6 ohms load", -1);
                    testobj.AddTest(TD6_2_17_FOD_9_6_Ohms);
                }


            }
            else
            {
                // Failed communication adds just this sub-result, and the load and control-error
                // checks never run.
                TD6_2_17_FOD_Est_Comm_Reg_12.UpdateTestResult(TestResult.Fail_C);
                TD6_2_17_FOD_Est_Comm_Reg_12.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 12V ");
                testobj.AddTest(TD6_2_17_FOD_Est_Comm_Reg_12);
            }
            return ret;
        }

        /// <summary>
        /// Returns every captured message whose global packet index lies within the first linear
        /// power phase that has a packet after the Endload assertion. It returns an empty list if
        /// that assertion or phase is not found. dmonitortime is not read.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            List<iMsg> matchingcaps = new List<iMsg>();
            int pkt_StartIndex = 0;
            int pkt_StopIndex = 0;
            // The previous-load argument is fixed at 11, so this finds the Endload assertion that
            // follows an 11-ohm step.
            AssersionMsg assStartmsg = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.TheDesignated_EPP_LOAD, 11);
            if (assStartmsg != null)
            {


                // Phases are scanned in list order, and the first linear power phase that
                // qualifies ends the search through the break.
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {

                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.LINEAR_POWER_TX)
                    {
                        // A phase qualifies if any of its packets has a global index greater than
                        // the assertion's. For example, with the assertion at index 500, a phase
                        // holding packets 480 to 900 qualifies, but one ending at 499 does not.
                        var qflag2Ack = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (qflag2Ack != null)
                        {
                            // The window spans the whole qualifying phase from its first packet,
                            // so the earlier loads in that phase are inside it. In the example,
                            // the window is 480 to 900.
                            pkt_StartIndex = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                            pkt_StopIndex = QiPktData.QIPhaseControl[i].qIMsgs.Last().GlobalPktIndex;

                            break;
                        }
                    }
                }

                // Zero doubles as "not found", so a phase whose first or last packet has global
                // index 0 also yields an empty list.
                if (pkt_StartIndex > 0 && pkt_StopIndex > 0)
                {
                    for (int i = 0; i < QiPktData.allmgs.Count; i++)
                    {
                        // The bounds are inclusive, and messages keep their order from allmgs.
                        if (QiPktData.allmgs[i].GlobalPktIndex >= pkt_StartIndex && QiPktData.allmgs[i].GlobalPktIndex <= pkt_StopIndex)
                        {
                            matchingcaps.Add(QiPktData.allmgs[i]);
                        }
                    }
                }
            }
            return matchingcaps;
        }
        /// <summary>
        /// Builds the status sequence that waitforvalidMsgs watches during capture: one control
        /// error element, then ten load elements numbered 2 to 11 in the order the loads are
        /// applied.
        /// </summary>
        public StatusMessage AddStatusMsgs_MP3()
        {
            List<StatusMessageElement> StatusMessageElement = new List<StatusMessageElement>();
            // The first element, numbered 1, waits for a control error packet and is the only one
            // with a not-received message, which prompts the operator to adjust the coil.
            StatusMessageElement BSTATUSQISSR = new StatusMessageElement(MsgType.EPP_MSG_CE
                , false, 1, MsgDecodedEnum.QIC
                );
            BSTATUSQISSR.strReceivedExpData = "Tester established Communication with BSUT.";
            BSTATUSQISSR.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElement.Add(BSTATUSQISSR);

            // Each load element uses PSS_CTRL with true as its second argument and sets
            // EloadinOhms; the loads run 192, 96, 82, 42, 27, 20, 16, 13, 11 and 9.6 ohms, the
            // same order ValidateSubtestEPP4 grades.
            StatusMessageElement BSTATUSQISSECFirstResistavceMsg = new StatusMessageElement(MsgType.EPP_MSG_PSS_CTRL,
                true, 2, MsgDecodedEnum.QIC);
            BSTATUSQISSECFirstResistavceMsg.EloadinOhms = 192;
            BSTATUSQISSECFirstResistavceMsg.strReceivedExpData = "Tester draws Load of 192 ohms.";
            StatusMessageElement.Add(BSTATUSQISSECFirstResistavceMsg);

            StatusMessageElement BSTATUSQISSECSecResistavceMsg = new StatusMessageElement(MsgType.EPP_MSG_PSS_CTRL,
                true, 3, MsgDecodedEnum.QIC);
            BSTATUSQISSECSecResistavceMsg.EloadinOhms = 96;
            BSTATUSQISSECSecResistavceMsg.strReceivedExpData = "Tester draws Load of 96 ohms.";
            StatusMessageElement.Add(BSTATUSQISSECSecResistavceMsg);


            StatusMessageElement BSTATUSQISSECSecResistavceMsg_1 = new StatusMessageElement(MsgType.EPP_MSG_PSS_CTRL,
                true, 4, MsgDecodedEnum.QIC);
            BSTATUSQISSECSecResistavceMsg_1.EloadinOhms = 82;
            BSTATUSQISSECSecResistavceMsg_1.strReceivedExpData = "Tester draws Load of 82 ohms.";
            StatusMessageElement.Add(BSTATUSQISSECSecResistavceMsg_1);



            StatusMessageElement BSTATUSQISSECSecResistavceMsg_2 = new StatusMessageElement(MsgType.EPP_MSG_PSS_CTRL,
                true, 5, MsgDecodedEnum.QIC);
            BSTATUSQISSECSecResistavceMsg_2.EloadinOhms = 42;
            BSTATUSQISSECSecResistavceMsg_2.strReceivedExpData = "Tester draws Load of 42 ohms.";
            StatusMessageElement.Add(BSTATUSQISSECSecResistavceMsg_2);

            StatusMessageElement BSTATUSQISSECSecResistavceMsg_3 = new StatusMessageElement(MsgType.EPP_MSG_PSS_CTRL,
                true, 6, MsgDecodedEnum.QIC);
            BSTATUSQISSECSecResistavceMsg_3.EloadinOhms = 27;
            BSTATUSQISSECSecResistavceMsg_3.strReceivedExpData = "Tester draws Load of 27 ohms.";
            StatusMessageElement.Add(BSTATUSQISSECSecResistavceMsg_3);


            StatusMessageElement BSTATUSQISSECSecResistavceMsg_4 = new StatusMessageElement(MsgType.EPP_MSG_PSS_CTRL,
                true, 7, MsgDecodedEnum.QIC);
            BSTATUSQISSECSecResistavceMsg_4.EloadinOhms = 20;
            BSTATUSQISSECSecResistavceMsg_4.strReceivedExpData = "Tester draws Load of 20 ohms.";
            StatusMessageElement.Add(BSTATUSQISSECSecResistavceMsg_4);

            StatusMessageElement BSTATUSQISSECSecResistavceMsg_5 = new StatusMessageElement(MsgType.EPP_MSG_PSS_CTRL,
                true, 8, MsgDecodedEnum.QIC);
            BSTATUSQISSECSecResistavceMsg_5.EloadinOhms = 16;
            BSTATUSQISSECSecResistavceMsg_5.strReceivedExpData = "Tester draws Load of 16 ohms.";
            StatusMessageElement.Add(BSTATUSQISSECSecResistavceMsg_5);

            StatusMessageElement BSTATUSQISSECSecResistavceMsg_6 = new StatusMessageElement(MsgType.EPP_MSG_PSS_CTRL,
               true, 9, MsgDecodedEnum.QIC);
            BSTATUSQISSECSecResistavceMsg_6.EloadinOhms = 13;
            BSTATUSQISSECSecResistavceMsg_6.strReceivedExpData = "Tester draws Load of 13 ohms.";
            StatusMessageElement.Add(BSTATUSQISSECSecResistavceMsg_6);

            StatusMessageElement BSTATUSQISSECSecResistavceMsg_7 = new StatusMessageElement(MsgType.EPP_MSG_PSS_CTRL,
                true, 10, MsgDecodedEnum.QIC);
            BSTATUSQISSECSecResistavceMsg_7.EloadinOhms = 11;
            BSTATUSQISSECSecResistavceMsg_7.strReceivedExpData = "Tester draws Load of 11 ohms.";
            StatusMessageElement.Add(BSTATUSQISSECSecResistavceMsg_7);

            StatusMessageElement BSTATUSQISSECSecResistavceMsg_8 = new StatusMessageElement(MsgType.EPP_MSG_PSS_CTRL,
                true, 11, MsgDecodedEnum.QIC);
            // The last element is the 9.6-ohm load; its text tells the operator the power signal
            // is watched for 120 seconds.
            BSTATUSQISSECSecResistavceMsg_8.EloadinOhms = 9.6;
            BSTATUSQISSECSecResistavceMsg_8.strReceivedExpData = "Tester draws Load of 9.6 ohms, Monitor power signal for 120S.";
            StatusMessageElement.Add(BSTATUSQISSECSecResistavceMsg_8);

            // The count passed is the full list size, 11 here: one control error element plus ten
            // load elements.
            return new StatusMessage(StatusMessageElement, StatusMessageElement.Count);
        }

    }
}
