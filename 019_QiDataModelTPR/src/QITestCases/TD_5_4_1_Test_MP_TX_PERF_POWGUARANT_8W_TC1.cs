/*
 * Runs and grades a Qi guaranteed-power test in which the tester steps its load down through 84,
 * 42, 24, 11, 6.8, 5.1 and 4.2 ohms while the base station under test regulates at 5.8 V.
 * ExecuteTestcase first checks the power profile and power level. It then drives the tester
 * through its start signals, captures messages against the eight status events built by
 * AddStatusMsgs_MP1A, and stores the capture as a validation helper. ValidateTest later takes the
 * first stored helper and passes it to ValidateSubtestEPP1, which uses GetAppropiatePhasepackets
 * to select the packets from the qualifying power-transfer phase onward. Every load step and every
 * control-error check between consecutive loads becomes a child result, ending with a
 * control-error run and a voltage check after 4.2 ohms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
   /// <summary>
   /// The two phases share only the helper list: ExecuteTestcase fills it and ValidateTest reads
   /// it, so Execute must run first. The caller must set testCase before either runs, because both
   /// methods dereference it with no null check.
   /// </summary>
   public class TD_5_4_1_Test_MP_TX_PERF_POWGUARANT_8W_TC1 : iTestCase
    {
        /// <summary>
        /// Tester communication object used for every tester call and for the objhelper validation
        /// routines. The constructor sets it from GetTesterCommCfgObject, and the ObjComm property
        /// can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured packet sets, one per executed run. ExecuteTestcase appends one each time the
        /// test is selected, and ValidateTest reads only index 0, so repeated runs without a new
        /// instance keep grading the first capture.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Starts with an empty helper list, so ValidateTest's Count check works even when
        /// ExecuteTestcase stored nothing.
        /// </summary>
        public TD_5_4_1_Test_MP_TX_PERF_POWGUARANT_8W_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Execute Test
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isPassed = false;
            // Only the extended power profile is exercised; any other profile is marked NA with no
            // tester traffic at all.
            if (QIHelper._dutProfile == DutProfile.EXTENDED_POWER_PROFILE)
            {
                // Compares the integer part of potentialPower against 3. Below that, the test is
                // marked NA with the 8 W text and the service is never started.
                if ((int)CommonHelper.potentialPower >= 3)
                {
                    // Start_Service and Stop_Service are paired on this path whether or not the
                    // test case is selected, so the service is always stopped once started.
                    ObjComm.Start_Service(testObj.TestId);
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        ObjComm.StartTestCase(27, 7, CoilType.FWCOIL1);
                        // The tester is first told to wait for the start signal, then after a 500
                        // pause the start signal is sent on the same coil used by StartTestCase.
                        ObjComm.Pol_UserInteractions(TestAction.TRIGGER_WPT_WAIT_FOR_STARTSIGNAL);
                        ObjComm.WaitFor(500, null);
                        ObjComm.Pol_UserInteractions(TestAction.TRIGGER_WPT_START_SIGNAL, CoilType.FWCOIL1);
                        // Waits for the capture using the status list from AddStatusMsgs_MP1A,
                        // whose eight elements name the expected events in order; the remaining
                        // arguments are passed through unchanged.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_MP1A());
                        // A skipped run is marked NA, but its messages are still stored below.
                        // ValidateTest therefore finds a helper, sees NA and leaves the result
                        // untouched instead of reporting a missing capture.
                        if (CommonHelper.IsSkip_testCase)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                        }
                        // Snapshot of the messages captured so far, tagged with the Assert_Yes_1
                        // subtest and the coil; it is the only input ValidateTest grades.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Assert_Yes_1, CoilType.FWCOIL1));
                    }
                    ObjComm.Stop_Service(testObj.TestId);
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Testcase is applicable to BSUT's with Potential Power greater than or equal to 8W", -1);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }
            return isPassed;
        }
        /// <summary>
        /// Validate Test
        /// </summary>
        public bool ValidateTest()
        {
            bool isPassed = false;
            try
            {
                // With a stored capture, an NA result stays NA and anything else is graded by
                // ValidateSubtestEPP1. Without one, any non-NA result is set to
                // NO_RESPONSE_FROM_BSUT. Exceptions thrown during grading, such as a parse failure
                // in the ripple lookup, end here and leave the child results added so far in
                // place.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult m_TestRes = this.testCase.TestResultObject;
                    if (m_TestRes.TestResult == TestResult.NA)
                        m_TestRes.TestResult = TestResult.NA;
                    else
                        ValidateSubtestEPP1(m_TestRes, qIvalidationhelpers[0]);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.NA)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
            return isPassed;
        }
        /// <summary>
        /// Adds child results to testobj behind three gates: communication at 5.8 V, an existing
        /// power-transfer phase, and a non-empty packet window from GetAppropiatePhasepackets. Each
        /// load region finds its assertion relative to the load before it, then checks control
        /// errors between the two. The second QITestResult argument is the ordinal and does not
        /// follow creation order; for example, EPP1_19 is 17 and EPP1_16 is 9.
        /// </summary>
        public bool ValidateSubtestEPP1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isPassed = false;
            #region Establish communication with BSUT and Regulate Vr(5.8V)
            QITestResult EPP1_1 = new QITestResult("TD 5_4_1_#MP1A : Establish_Communication_with_BSUT_and_Regulate_Vr(5.8V) ", 1);
            // On success, EPP1_1 is added with whatever result ValidateBSUT_PTC left on it. Only
            // the two failure branches at the end set its result here.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(EPP1_1, QiPktData.QIPhaseControl, 5.8, 5))
            {
                testobj.AddTest(EPP1_1);
                #endregion
                #region 84ohms Load
                QITestResult EPP1_2 = new QITestResult("TD 5_4_1_#MP1A : Set TPR to 84ohms Load", 2);
                QITestResult EPP1_19 = new QITestResult("TD 5_4_1_#MP1A :Verify control error packets before applying 84 ohms", 17);
                // Created before the gates because it reports either the 4.2-ohm step or, when the
                // packet window is empty, the loss of power before that load.
                QITestResult EPP1_13 = new QITestResult("TD 5_4_1_#MP1A : Set TPR to 4.2ohms Load", 8);
                // The phase object is tested only for null; the packets that are graded come from
                // GetAppropiatePhasepackets, not from Phase2.
                var Phase2 = m_ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (Phase2 != null)
                {
                    // With 4.2 and 30, the window starts at the first packet of the first
                    // power-transfer phase that follows the 4.2-ohm assertion and spans at least
                    // 27 (30 less 10%).
                    var qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 4.2, 30);
                    if (qigarenteedpowermsgs.Count > 0)
                    {
                        // Standard Qi packets from the window. They are used for every
                        // control-error check between consecutive loads except the check before 84
                        // ohms.
                        List<QIMsg> ceMsgs = new List<QIMsg>();
                        foreach (var ct in qigarenteedpowermsgs)
                            if (ct.msgCategory == MsgCategory.STANDARD_QI_MESSAGE)
                                ceMsgs.Add(ct as QIMsg);
                        // Assertions are taken from the window only, so every GetloadMessage call
                        // below can find only load switches that fall inside it.
                        List<AssersionMsg> List_asser_msg = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.ASSERTION_MESSAGE).Cast<AssersionMsg>().ToList();
                        // The 84-ohm lookup has no previous load. Each later lookup passes the
                        // load before it (42 after 84, 24 after 42, down to 4.2 after 5.1), which
                        // chains the sequence.
                        var ass84Ohms = m_ObjComm.objhelper.GetloadMessage(List_asser_msg, 84, EloadMode.StartTimePriority);
                        if (ass84Ohms != null)
                        {
                            // Two averaged readings, taken from 1 after the switch start over 0.5,
                            // are multiplied only for the reported power text. The step is
                            // COMPLIES whenever the assertion exists, whatever the reading.
                            double v84 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ass84Ohms.dStartTime + 1, 0.5);
                            double c84 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ass84Ohms.dStartTime + 1, 0.5);
                            EPP1_2.UpdateTestResult(TestResult.COMPLIES);
                            EPP1_2.UpdateTestDesc("TPR_MP1A Switched its load to 84ohms. Measured power :" + StaticHelpers.FormatPower(v84 * c84, Units.mW_DefaultUnits) + " at: " + StaticHelpers.FormatTime(ass84Ohms.dStartTime + 1, Units.mSecondTime), -1);
                            // Links the step result to the assertion's packet index and its start
                            // and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(EPP1_2, ass84Ohms.GlobalPktIndex, ass84Ohms.dStartTime, ass84Ohms.dStopTime);
                            // Records the nominal load with the assertion start time as text; the
                            // same record shape is repeated for each later load.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ass84Ohms.dStartTime.ToString(), "84", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            EPP1_2.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            EPP1_2.UpdateTestDesc("TPR_MP1A could not switched its load to 84ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(EPP1_2);
                        #region valemsg
                        // The limit defaults to 4.205. If the peer's density, frequency and power
                        // packet reports under 8, it becomes coil voltage squared divided by that
                        // power; a voltage of 12 and power 6 give 144 / 6 = 24. This is double
                        // arithmetic, so a reported 0 yields infinity instead of an exception.
                        double valMaxRippleVolt = 4.205;
                        // Find returns the first such packet in the full qIMsgs list, or null,
                        // which keeps the default limit.
                        var valrppl = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.PROP_PE_DENSFREQPOWER);
                        if (valrppl != null)
                        {
                            double pwr = m_ObjComm.objhelper.GetQIdecodedElement(valrppl.iMsgElements, MsgDecodedEnum.DENS_PWR).DecodedVal;
                            // double.Parse throws on a non-numeric coil voltage string, and the
                            // exception stops grading in ValidateTest's catch.
                            if (pwr < 8)
                                valMaxRippleVolt = (Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.FWCOIL1)), 2) / pwr);
                        }
                        #endregion valemsg
                        // Searches the full FWassersionMsgs list, not only the window, starting
                        // from its count, with 84 and the ripple limit as criteria. A null result
                        // is reported as the calibration load not being applied.
                        AssersionMsg Vr84Ohm = m_ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 84, valMaxRippleVolt);
                        if (Vr84Ohm != null)
                        {
                            // This check uses the helper's full qIMsgs rather than ceMsgs, bounded
                            // by the earlier assertion and the 84-ohm one. If either is missing,
                            // EPP1_19 becomes NO_RESPONSE_FROM_BSUT with text naming which one.
                            if (ass84Ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(EPP1_19, QiPktData.qIMsgs, Vr84Ohm, ass84Ohms);
                            else
                            {
                                EPP1_19.UpdateTestDesc("Load 84 ohms was not applied", -1);
                                EPP1_19.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            }
                        }
                        else
                        {
                            EPP1_19.UpdateTestDesc("Calibration load was not applied", -1);
                            EPP1_19.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                        }
                        #endregion
                        #region 42ohms Load
                        QITestResult EPP1_3 = new QITestResult("TD 5_4_1_#MP1A : Set TPR to 42ohms Load", 3);
                        QITestResult EPP1_6 = new QITestResult("TD 5_4_1_#MP1A :Verify control error packets", 10);
                        // Searches for the 42-ohm assertion with 84 as the preceding load. The
                        // result, COMPLIES or NO_RESPONSE_FROM_BSUT, follows only from whether it
                        // is found.
                        var ass42Ohms = m_ObjComm.objhelper.GetloadMessage(List_asser_msg, 42, EloadMode.StartTimePriority, 84);
                        if (ass42Ohms != null)
                        {
                            double v42 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ass42Ohms.dStartTime + 1, 0.5);
                            double c42 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ass42Ohms.dStartTime + 1, 0.5);
                            EPP1_3.UpdateTestResult(TestResult.COMPLIES);
                            EPP1_3.UpdateTestDesc("TPR_MP1A Switched its load to 42ohms. Measured power :" + StaticHelpers.FormatPower(v42 * c42, Units.mW_DefaultUnits) + " at:" + StaticHelpers.FormatTime(ass42Ohms.dStartTime + 1, Units.mSecondTime), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(EPP1_3, ass42Ohms.GlobalPktIndex, ass42Ohms.dStartTime, ass42Ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ass42Ohms.dStartTime.ToString(), "42", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            EPP1_3.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            EPP1_3.UpdateTestDesc("TPR_MP1A could not switched its load to 42ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(EPP1_3);
                        // Both assertions are needed, and a missing earlier one is reported first,
                        // so one missed switch marks two consecutive checks. For example, if 42 is
                        // missing, EPP1_6 says 42 was not applied and EPP1_7 says the same.
                        if (ass84Ohms != null)
                        {
                            if (ass42Ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(EPP1_6, ceMsgs, ass84Ohms, ass42Ohms);
                            else
                            {
                                EPP1_6.UpdateTestDesc("Load 42ohms was not applied", -1);
                                EPP1_6.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            }
                        }
                        else
                        {
                            EPP1_6.UpdateTestDesc("Load 84ohms was not applied", -1);
                            EPP1_6.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                        }
                        #endregion
                        #region 24ohms Load
                        QITestResult EPP1_4 = new QITestResult("TD 5_4_1_#MP1A : Set TPR to 24ohms Load", 4);
                        QITestResult EPP1_7 = new QITestResult("TD 5_4_1_#MP1A :Verify control error packets", 11);
                        // Same pattern for 24 ohms, with 42 as the preceding load; its
                        // control-error check is bounded by the 42 and 24 assertions.
                        var ass24Ohms = m_ObjComm.objhelper.GetloadMessage(List_asser_msg, 24, EloadMode.StartTimePriority, 42);
                        if (ass24Ohms != null)
                        {
                            double v24 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ass24Ohms.dStartTime + 1, 0.5);
                            double c24 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ass24Ohms.dStartTime + 1, 0.5);
                            EPP1_4.UpdateTestResult(TestResult.COMPLIES);
                            EPP1_4.UpdateTestDesc("TPR_1A Switched its load to 24ohms. Measured power :" + StaticHelpers.FormatPower(v24 * c24, Units.mW_DefaultUnits) + " at:" + StaticHelpers.FormatTime(ass24Ohms.dStartTime + 1, Units.mSecondTime), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(EPP1_4, ass24Ohms.GlobalPktIndex, ass24Ohms.dStartTime, ass24Ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ass24Ohms.dStartTime.ToString(), "24", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            EPP1_4.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            EPP1_4.UpdateTestDesc("TPR_MP1A could not switched its load to 24ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(EPP1_4);
                        if (ass42Ohms != null)
                        {
                            if (ass24Ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(EPP1_7, ceMsgs, ass42Ohms, ass24Ohms);
                            else
                            {
                                EPP1_7.UpdateTestDesc("Load 24ohms was not applied", -1);
                                EPP1_7.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            }
                        }
                        else
                        {
                            EPP1_7.UpdateTestDesc("Load 42ohms was not applied", -1);
                            EPP1_7.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                        }
                        #endregion
                        #region 11ohms Load
                        QITestResult EPP1_5 = new QITestResult("TD 5_4_1_#MP1A : Set TPR to 11ohms Load", 5);
                        QITestResult EPP1_8 = new QITestResult("TD 5_4_1_#MP1A :Verify control error packets", 12);
                        // Same pattern for 11 ohms, with 24 as the preceding load.
                        var ass11Ohms = m_ObjComm.objhelper.GetloadMessage(List_asser_msg, 11, EloadMode.StartTimePriority, 24);
                        if (ass11Ohms != null)
                        {
                            double v11 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ass11Ohms.dStartTime + 1, 0.5);
                            double c11 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ass11Ohms.dStartTime + 1, 0.5);
                            EPP1_5.UpdateTestResult(TestResult.COMPLIES);
                            EPP1_5.UpdateTestDesc("TPR_MP1A Switched its load to 11ohms. Measured power :" + StaticHelpers.FormatPower(v11 * c11, Units.mW_DefaultUnits) + " at:" + StaticHelpers.FormatTime(ass11Ohms.dStartTime + 1, Units.mSecondTime), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(EPP1_5, ass11Ohms.GlobalPktIndex, ass11Ohms.dStartTime, ass11Ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ass11Ohms.dStartTime.ToString(), "11", Measurement_Unit.Ohm, "None"));
                        }

                        else
                        {
                            EPP1_5.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            EPP1_5.UpdateTestDesc("TPR_MP1A could not switched its load to 11ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(EPP1_5);
                        if (ass24Ohms != null)
                        {
                            if (ass11Ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(EPP1_8, ceMsgs, ass24Ohms, ass11Ohms);
                            else
                            {
                                EPP1_8.UpdateTestDesc("Load 11ohms was not applied", -1);
                                EPP1_8.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            }
                        }
                        else
                        {
                            EPP1_8.UpdateTestDesc("Load 24ohms was not applied", -1);
                            EPP1_8.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                        }
                        #endregion
                        #region 6.8ohms Load
                        QITestResult EPP1_9 = new QITestResult("TD 5_4_1_#MP1A : Set TPR to 6.8ohms Load", 6);
                        QITestResult EPP1_10 = new QITestResult("TD 5_4_1_#MP1A :Verify control error packets", 13);
                        // 6.8 ohms is looked up with 11 as the preceding load. Its result and
                        // measurement use the 6.8 text, while the variable name keeps only the
                        // whole number.
                        var ass6Ohms = m_ObjComm.objhelper.GetloadMessage(List_asser_msg, (double)6.8, EloadMode.StartTimePriority, 11);
                        if (ass6Ohms != null)
                        {
                            double v6 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ass6Ohms.dStartTime + 1, 0.5);
                            double c6 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ass6Ohms.dStartTime + 1, 0.5);
                            EPP1_9.UpdateTestResult(TestResult.COMPLIES);
                            EPP1_9.UpdateTestDesc("TPR_MP1A Switched its load to 6.8ohms. Measured power:" + StaticHelpers.FormatPower(v6 * c6, Units.mW_DefaultUnits) + " at:" + StaticHelpers.FormatTime(ass6Ohms.dStartTime + 1, Units.mSecondTime), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(EPP1_9, ass6Ohms.GlobalPktIndex, ass6Ohms.dStartTime, ass6Ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ass6Ohms.dStartTime.ToString(), "6.8", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            EPP1_9.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            EPP1_9.UpdateTestDesc("TPR_MP1A could not switched its load to 6.8ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(EPP1_9);
                        if (ass11Ohms != null)
                        {
                            if (ass6Ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(EPP1_10, ceMsgs, ass11Ohms, ass6Ohms);
                            else
                            {
                                EPP1_10.UpdateTestDesc("Load 6.8ohms was not applied", -1);
                                EPP1_10.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            }
                        }
                        else
                        {
                            EPP1_10.UpdateTestDesc("Load 11ohms was not applied", -1);
                            EPP1_10.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                        }
                        #endregion
                        #region 5.1ohms Load
                        QITestResult EPP1_11 = new QITestResult("TD 5_4_1_#MP1A : Set TPR to 5.1ohms Load", 7);
                        QITestResult EPP1_12 = new QITestResult("TD 5_4_1_#MP1A :Verify control error packets", 14);
                        // 5.1 ohms is looked up with 6.8 as the preceding load, the same pair of
                        // values that GetAppropiatePhasepackets uses for its 4.2 lookup.
                        var ass5Ohms = m_ObjComm.objhelper.GetloadMessage(List_asser_msg, (double)5.1, EloadMode.StartTimePriority, 6.8);
                        if (ass5Ohms != null)
                        {
                            double v5 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, ass5Ohms.dStartTime + 1, 0.5);
                            double c5 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ass5Ohms.dStartTime + 1, 0.5);
                            EPP1_11.UpdateTestResult(TestResult.COMPLIES);
                            EPP1_11.UpdateTestDesc("TPR_1A Switched its load to 5.1ohms. Measured power is :" + StaticHelpers.FormatPower(v5 * c5, Units.mW_DefaultUnits) + " at:" + StaticHelpers.FormatTime(ass5Ohms.dStartTime + 1, Units.mSecondTime), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(EPP1_11, ass5Ohms.GlobalPktIndex, ass5Ohms.dStartTime, ass5Ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", ass5Ohms.dStartTime.ToString(), "5.1", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            EPP1_11.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            EPP1_11.UpdateTestDesc("TPR_MP1A could not switched its load to 5.1ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(EPP1_11);
                        if (ass6Ohms != null)
                        {
                            if (ass5Ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(EPP1_12, ceMsgs, ass6Ohms, ass5Ohms);
                            else
                            {
                                EPP1_12.UpdateTestDesc("Load 5.1ohms was not applied", -1);
                                EPP1_12.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            }
                        }
                        else
                        {
                            EPP1_12.UpdateTestDesc("Load 6.8ohms was not applied", -1);
                            EPP1_12.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                        }
                        #endregion
                        #region 4.2ohmsload
                        QITestResult EPP1_14 = new QITestResult("TD 5_4_1_#MP1A :Verify control error packets", 15);
                        // Same Endload and preceding load as the lookup in
                        // GetAppropiatePhasepackets, but searched in the window's assertions
                        // instead of FWassersionMsgs.
                        AssersionMsg asr402ohms = m_ObjComm.objhelper.GetloadMessage(List_asser_msg, (double)4.2, EloadMode.StartTimePriority, 5.1);
                        if (asr402ohms != null)
                        {
                            double v42 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr402ohms.dStartTime + 1, 0.5);
                            double c42 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr402ohms.dStartTime + 1, 0.5);
                            // EPP1_13 was created before the gates and is completed here on the
                            // normal path.
                            EPP1_13.UpdateTestResult(TestResult.COMPLIES);
                            EPP1_13.UpdateTestDesc("TPR_MP1A Switched its load to 4.2ohms. Measured power is :" + StaticHelpers.FormatPower(v42 * c42, Units.mW_DefaultUnits) + " at:" + StaticHelpers.FormatTime(asr402ohms.dStartTime + 1, Units.mSecondTime), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(EPP1_13, asr402ohms.GlobalPktIndex, asr402ohms.dStartTime, asr402ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr402ohms.dStartTime.ToString(), "4.2", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            EPP1_13.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            EPP1_13.UpdateTestDesc("TPR_MP1A could not switched its load to 4.2ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(EPP1_13);
                        if (ass5Ohms != null)
                        {
                            if (asr402ohms != null)
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(EPP1_14, ceMsgs, ass5Ohms, asr402ohms);
                            else
                            {
                                EPP1_14.UpdateTestDesc("Load 4.2ohms was not applied", -1);
                                EPP1_14.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                            }
                        }
                        else
                        {
                            EPP1_14.UpdateTestDesc("Load 5.1ohms was not applied", -1);
                            EPP1_14.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                        }
                        #endregion
                        // Control-error results are added after all load-step results, in the
                        // order 19, 6, 7, 8, 10, 12, 14, so the report lists the steps first and
                        // then the checks.
                        testobj.AddTest(EPP1_19);
                        testobj.AddTest(EPP1_6);
                        testobj.AddTest(EPP1_7);
                        testobj.AddTest(EPP1_8);
                        testobj.AddTest(EPP1_10);
                        testobj.AddTest(EPP1_12);
                        testobj.AddTest(EPP1_14);
                        #region control error for 4.2ohms load
                        QITestResult EPP1_15 = new QITestResult("TD 5_4_1_#MP1A :Verify control error packets after applying 4.2 ohms", 16);
                        QITestResult EPP1_16 = new QITestResult("TD 5_4_1_#MP1A : Measured rectified voltage Vr", 9);
                        // Without the 4.2-ohm assertion, EPP1_15 is FAIL and no voltage result is
                        // added.
                        if (asr402ohms != null)
                        {
                            // Keeps only control-error packets that start strictly after the
                            // 4.2-ohm assertion starts and before the window's last packet stops.
                            // Last is safe here because this branch runs only for a non-empty
                            // window.
                            List<QIMsg> ControlError = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.STANDARD_QI_MESSAGE && x.dStartTime > asr402ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.Control_Error);
                            // Fewer than 10 control errors, a null run or a run shorter than 10
                            // all give the same FAIL text for EPP1_15.
                            if (ControlError.Count >= 10)
                            {
                                // Asks for a consecutive run of 10 control-error values drawn from
                                // -1, 0 and +1; the returned count is checked again below.
                                var Ces = m_ObjComm.objhelper.GetMaxConsitiveCEVal(ControlError, 10, new List<double>() { -1, 0, 1 });
                                if (Ces != null)
                                {
                                    if (Ces.Count >= 10)
                                    {
                                        EPP1_15.UpdateTestDesc("Tester sent Sequence of Control Error packets with 0, -1, +1 sent after applying 4.2ohm", -1);
                                        EPP1_15.UpdateTestResult(TestResult.COMPLIES);
                                        double volt = 0;
                                        if (asr402ohms != null)
                                        {
                                            // The first packet of the returned run anchors the
                                            // voltage sample, taken 0.05 after its stop over a
                                            // 0.01 window.
                                            QIMsg lstCE = Ces.First();
                                            if (lstCE != null)
                                            {
                                                volt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, lstCE.dStopTime + 0.05, 0.01);
                                                // The limits are 5.8 ± 0.29, that is ±5% (5.8 × 0.05
                                                // = 0.29), inclusive at both ends, so 5.51 passes
                                                // and 6.10 does not. Out of range is marked
                                                // NO_RESPONSE_FROM_BSUT, not FAIL.
                                                if ((volt < 5.51) || (volt > 6.09))
                                                    EPP1_16.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                                                else
                                                    EPP1_16.UpdateTestResult(TestResult.COMPLIES);
                                                EPP1_16.UpdateTestDesc("Measured voltage is " + StaticHelpers.FormatVolt(volt, Units.mV_DefaultUnits, 3) + " ,at " + StaticHelpers.FormatTime(lstCE.dStopTime+0.05, Units.mSecondTime) + " Limits[5.51v ~ 6.09v]", -1);
                                                // Start and stop timing are both set to the single
                                                // sampling instant.
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(EPP1_16, lstCE.GlobalPktIndex, lstCE.dStopTime+0.05,lstCE.dStopTime + 0.05);
                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (lstCE.dStopTime+0.05).ToString(), volt.ToString(), Measurement_Unit.mv, "None"));
                                            }
                                            else
                                            {
                                                EPP1_16.UpdateTestDesc("BSUT could not regulate voltage at Final load", -1);
                                                EPP1_16.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                                            }
                                            // EPP1_16 is added only on the path where the run
                                            // complies, and always ahead of EPP1_15. On the FAIL
                                            // paths no voltage result appears.
                                            testobj.AddTest(EPP1_16);
                                        }
                                    }
                                    else
                                    {
                                        EPP1_15.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 4.2ohm", -1);
                                        EPP1_15.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                else
                                {
                                    EPP1_15.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 4.2ohm", -1);
                                    EPP1_15.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                EPP1_15.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 4.2ohm", -1);
                                EPP1_15.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            EPP1_15.UpdateTestDesc("Tester failed to apply 4.2ohm", -1);
                            EPP1_15.UpdateTestResult(TestResult.FAIL);
                        }
                        #endregion
                        testobj.AddTest(EPP1_15);
                    }
                    else
                    {
                        // An empty window means no power-transfer phase qualified after 4.2 ohms,
                        // so the run ends with the load steps and control-error checks never
                        // reported.
                        EPP1_13.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                        EPP1_13.UpdateTestDesc("BSUT removed power signal before applying final 4.2 ohms load", -1);
                        testobj.AddTest(EPP1_13);
                    }
                }
                else
                {
                    // Reached when communication succeeded but no power-transfer phase exists;
                    // EPP1_1 is updated to NO_RESPONSE_FROM_BSUT and added.
                    EPP1_1.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                    EPP1_1.UpdateTestDesc("BSUT could not enter into Power transfer phase, Verify the setup and re-run", -1);
                    testobj.AddTest(EPP1_1);
                }
            }
            else
            {
                EPP1_1.UpdateTestResult(TestResult.NO_RESPONSE_FROM_BSUT);
                EPP1_1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 5.8V ", -1);
                testobj.AddTest(EPP1_1);
            }
            return isPassed;
        }
        /// <summary>
        /// Returns every captured message from the start of the first power-transfer phase that has
        /// a packet after the Endload assertion and lasts at least dmonitortime less 10%. It
        /// returns an empty list when the assertion or such a phase is missing.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            List<iMsg> packets = new List<iMsg>();
            // Zero means no phase was found, so a phase whose first packet has global index 0
            // cannot be selected and gives an empty result.
            int indexofphase = 0;
            // Endload is looked up with 5.1 as the preceding load, fixed here whatever Endload is
            // passed.
            var assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.StartTimePriority, 5.1);
            if (assStartmsg != null)
            {
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.Power_transfer_Phase)
                    {
                        // Find returns null on an empty message list, so the First and Last calls
                        // below are reached only when the phase has messages.
                        var firstmg = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (firstmg != null)
                        {
                            // Span from the first packet's start to the last packet's stop. With
                            // dmonitortime 30, the threshold is 30 − 3 = 27, so a span of 26.9
                            // skips the phase.
                            double monitortime = QiPktData.QIPhaseControl[i].qIMsgs.Last().dStopTime - QiPktData.QIPhaseControl[i].qIMsgs.First().dStartTime;
                            if (monitortime >= (dmonitortime - (dmonitortime * (double)(10 / 100.0))))
                            {
                                indexofphase = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                                // The first qualifying phase in list order wins; later phases are
                                // still included through the index filter below.
                                break;
                            }
                        }
                    }
                }

                if (indexofphase > 0)
                {
                    // Takes every message category from allmgs by global index, so both assertions
                    // and standard packets reach ValidateSubtestEPP1's category filters. The
                    // window runs to the end of the capture.
                    for (int j = 0; j < QiPktData.allmgs.Count; j++)
                    {
                        if (QiPktData.allmgs[j].GlobalPktIndex >= indexofphase)
                            packets.Add(QiPktData.allmgs[j]);
                    }
                }
            }
            return packets;
        }
        /// <summary>
        /// Builds eight status elements in the order the events are expected, with positions 1 to 8
        /// as the third argument. StatusMessage receives 8, matching the element count, so adding
        /// or removing a step needs both changed. Only the first element has not-received text, and
        /// the load values mirror the loads ValidateSubtestEPP1 looks up.
        /// </summary>
        public StatusMessage AddStatusMsgs_MP1A()
        {
            List<StatusMessageElement> qsme = new List<StatusMessageElement>();
            //1 Tester established communication
            StatusMessageElement majorQSME = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.GROUP_ID_MAJOR);
            majorQSME.strReceivedExpData = "Tester established Communication with BSUT.";
            majorQSME.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            qsme.Add(majorQSME);
            //2 Tester draws power from BSUT with 84ohms Load.
            StatusMessageElement LoadEstablishat84ohms = new StatusMessageElement(MsgType.ASSERTION_ADD, true, 2, MsgDecodedEnum.GROUP_ID_MAJOR);
            LoadEstablishat84ohms.EloadinOhms = 84;
            LoadEstablishat84ohms.strReceivedExpData = "Tester draws Load of 84 ohms.";
            qsme.Add(LoadEstablishat84ohms);
            //3 Tester draws power from BSUT with 42ohms Load.
            StatusMessageElement LoadEstablishat42ohms = new StatusMessageElement(MsgType.ASSERTION_ADD, true, 3, MsgDecodedEnum.GROUP_ID_MAJOR);
            LoadEstablishat42ohms.EloadinOhms = 42;
            LoadEstablishat42ohms.strReceivedExpData = "Tester draws Load of 42 ohms.";
            qsme.Add(LoadEstablishat42ohms);
            //4 Tester draws power from BSUT with 24ohms Load.
            StatusMessageElement LoadEstablishat24ohms = new StatusMessageElement(MsgType.ASSERTION_ADD, true, 4, MsgDecodedEnum.GROUP_ID_MAJOR);
            LoadEstablishat24ohms.EloadinOhms = 24;
            LoadEstablishat24ohms.strReceivedExpData = "Tester draws Load of 24 ohms.";
            qsme.Add(LoadEstablishat24ohms);
            //5 Tester draws power from BSUT with 11ohms Load.
            StatusMessageElement LoadEstablishat11ohms = new StatusMessageElement(MsgType.ASSERTION_ADD, true, 5, MsgDecodedEnum.GROUP_ID_MAJOR);
            LoadEstablishat11ohms.EloadinOhms = 11;
            LoadEstablishat11ohms.strReceivedExpData = "Tester draws Load of 11 ohms.";
            qsme.Add(LoadEstablishat11ohms);
            //6 Tester draws power from BSUT with 6.8ohms Load.
            StatusMessageElement LoadEstablishat6_8ohms = new StatusMessageElement(MsgType.ASSERTION_ADD, true, 6, MsgDecodedEnum.GROUP_ID_MAJOR);
            LoadEstablishat6_8ohms.EloadinOhms = 6.8;
            LoadEstablishat6_8ohms.strReceivedExpData = "Tester draws Load of 6.8 ohms.";
            qsme.Add(LoadEstablishat6_8ohms);
            //7 Tester draws power from BSUT with 5.1ohms Load.
            StatusMessageElement LoadEstablishat5_1ohms = new StatusMessageElement(MsgType.ASSERTION_ADD, true, 7, MsgDecodedEnum.GROUP_ID_MAJOR);
            LoadEstablishat5_1ohms.EloadinOhms = 5.1;
            LoadEstablishat5_1ohms.strReceivedExpData = "Tester draws Load of 5.1 ohms.";
            qsme.Add(LoadEstablishat5_1ohms);
            //8 Tester draws power from BSUT with 4.2ohms Load.
            StatusMessageElement LoadEstablishat4_2ohms = new StatusMessageElement(MsgType.ASSERTION_ADD, true, 8, MsgDecodedEnum.GROUP_ID_MAJOR);
            LoadEstablishat4_2ohms.EloadinOhms = 4.2;
            LoadEstablishat4_2ohms.strReceivedExpData = "Tester draws Load of 4.2 ohms, Monitor power signal for 120S.";
            qsme.Add(LoadEstablishat4_2ohms);
            #region WaitForAllMsgs
            return new StatusMessage(qsme, 8);
            #endregion WaitForAllMsgs
        }

    }
}
