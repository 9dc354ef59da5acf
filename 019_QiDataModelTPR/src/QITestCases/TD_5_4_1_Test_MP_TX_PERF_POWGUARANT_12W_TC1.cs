/*
 * Runs a stepped-load power test and then judges what it captured. ExecuteTestcase checks the
 * _dutProfile setting and the potential power, drives the tester through the sequence that
 * AddStatusMsgs_MP1C describes, and stores the captured messages in qIvalidationhelpers.
 * ValidateTest passes the first capture to ValidateSubtestEPP3. That method takes a window from
 * GetAppropiatePhasepackets and matches the load assertions from 240 down to 12 ohms in order. It
 * records a power reading per load and checks control-error packets between consecutive loads and
 * after 12 ohms. testCase must be set before ExecuteTestcase, which must run before ValidateTest
 * on the same instance.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Driven through iTestCase. m_ObjComm and _qivalidation are the state that ExecuteTestcase
    /// writes and ValidateTest reads, so one instance must serve both calls for validation to see
    /// anything.
    /// </summary>
    public class TD_5_4_1_Test_MP_TX_PERF_POWGUARANT_12W_TC1 : iTestCase
    {

        /// <summary>
        /// Tester communication object, fetched in the constructor through
        /// GetTesterCommCfgObject(false). Every tester call and every objhelper lookup below goes
        /// through it, and the ObjComm setter can replace it before a run.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing store of testCase. The constructor does not set it, yet ExecuteTestcase
        /// dereferences it directly, so testCase has to be assigned before execution starts.
        /// </summary>
        TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Captures stored by ExecuteTestcase, at most one per run. ValidateTest treats an empty
        /// list as "nothing captured" and only ever reads element 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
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
        /// The capture list starts empty, so ValidateTest can count it even when ExecuteTestcase
        /// stored nothing.
        /// </summary>
        public TD_5_4_1_Test_MP_TX_PERF_POWGUARANT_12W_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Sets result flags itself only on the not-applicable and skipped paths. On the normal run
        /// path the verdict is left to ValidateTest, which works from the capture added here.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Only the Extended profile runs the sequence. Any other profile marks the result NA
            // and stores no capture, and ValidateTest then leaves that NA untouched.
            if (QIHelper._dutProfile == DutProfile.Extended)
            {
                // The potential power is truncated to int before the comparison. For example, 4.9
                // becomes 4 and takes the NA branch, while 5.0 or 5.7 run the test.
                if ((int)CommonHelper.potentialPower >= 5)
                {
                    // Start_Service and Stop_Service bracket the run with the same TestId.
                    // Stop_Service is reached whether or not the case is selected.
                    m_ObjComm.Start_Service(testObj.TestId);

                    // Coil stored with the capture; the same D2 value is passed to StartTestCase
                    // below.
                    CoilType settingCoil = CoilType.D2;

                    // An unselected case stores no capture, so ValidateTest marks it Error unless
                    // its result is already NA.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        m_ObjComm.StartTestCase(27, QIConstants._9, CoilType.D2);
                        m_ObjComm.Pol_UserInteractions(TestAction.PowerBSUT, CoilType.D1);
                        m_ObjComm.WaitFor(500);
                        m_ObjComm.Pol_UserInteractions(TestAction.MP1C_ReActivationConditionsRectified_Voltage_Vrect, CoilType.D2);
                        // Waits on the expectation list from AddStatusMsgs_MP1C, passing
                        // QIConstants._10, the _5_MinutesDelay timing parameter and
                        // iFWmsupdateCount. Getupdatedmsgs is read only after this wait returns,
                        // so the capture reflects whatever arrived by then.
                        m_ObjComm.waitforvalidMsgs(QIConstants._10, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs_MP1C());

                        // A skip still falls through to the capture below. ValidateTest therefore
                        // finds a non-empty list, sees SKIPPED and turns it into NA instead of
                        // validating.
                        if (CommonHelper.IsSkip_testCase)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", CollectionEnum._1);
                        }

                        // The capture wraps the current Getupdatedmsgs result with subtest _0 and
                        // the D2 coil. ValidateTest validates only this first entry.
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._0, settingCoil));
                    }
                    m_ObjComm.Stop_Service(testObj.TestId);
                }
                else
                {
                    // Both NA branches add no capture. ValidateTest keeps NA as it is, because its
                    // Error branch excludes results that are already NA.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc(string.Format("Testcase is applicable to BSUT's with Potential Power greater than or equal to 12W"), CollectionEnum.neg1);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc(string.Format("Test case is not Applicable to Base Power Profile BSUT's."), CollectionEnum.neg1);
            }

            return status;
        }
        /// <summary>
        /// Three outcomes. A non-empty list whose result is SKIPPED becomes NA. A non-empty list
        /// otherwise goes through ValidateSubtestEPP3. An empty list becomes Error unless the
        /// result is already NA. Any exception thrown during validation, such as a failed cast of a
        /// captured message, is caught here, and the case keeps whatever sub-results were added
        /// before the throw.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // This local hides the field testObj inside the block and holds the
                    // QITestResult, not the TestCaseDetails.
                    QITestResult testObj = testCase.TestResultObject;

                    // SKIPPED is replaced by assigning the property directly rather than through
                    // UpdateTestResult, and a skipped capture is never validated.
                    if (testObj.TestResult == TestResult.SKIPPED)
                        testObj.TestResult = TestResult.NA;
                    else
                        ValidateSubtestEPP3(testObj, qIvalidationhelpers[0]);
                }
                else if (!(testCase.TestResultObject.TestResult == TestResult.NA))
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", CollectionEnum.neg1);
                }
            }
            catch (Exception)
            {

            }
            return status;
        }

        /// <summary>
        /// Builds sub-results in a fixed order and adds them to testobj. From QiPktData it reads
        /// QIPhaseControl for phases, qIMsgs for the full QI list, FWassersionMsgs for assertions,
        /// and allmgs through the window helper. A load step passes as soon as its assertion is
        /// found, whatever power was measured. The only FAIL verdicts set in this method come from
        /// the voltage check and the control-error run after 12 ohms. An early failure stops
        /// everything after it: no communication, no power-transfer phase, or an empty window.
        /// </summary>
        public bool ValidateSubtestEPP3(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;

            // s1 covers communication, s2–s10 the nine load steps, s11 the voltage after 12 ohms,
            // and s12–s19 the control-error checks between consecutive loads. s20 is the
            // control-error run after 12 ohms, and s21 the check between the earlier load and 240
            // ohms. The CollectionEnum values _1 to _21 follow the sN numbering.
            QITestResult s1 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Establish_Communication_with_BSUT_and_Regulate_Vr(12V) "), CollectionEnum._1);
            QITestResult s2 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Set TPR to 240ohms_Load "), CollectionEnum._2);
            QITestResult s3 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Set TPR to 120ohms_Load"), CollectionEnum._3);
            QITestResult s4 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Set TPR to 82ohms_Load"), CollectionEnum._4);
            QITestResult s5 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Set TPR to 42ohms_Load"), CollectionEnum._5);
            QITestResult s6 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Set TPR to 27ohms_Load"), CollectionEnum._6);
            QITestResult s7 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Set TPR to 20ohms_Load"), CollectionEnum._7);
            QITestResult s8 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Set TPR to 16ohms_Load"), CollectionEnum._8);
            QITestResult s9 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Set TPR to 14.4ohms_Load"), CollectionEnum._9);
            QITestResult s10 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Set TPR to 12ohms_Load"), CollectionEnum._10);
            QITestResult s11 = new QITestResult(string.Concat("TD 5_4_1_#MP1C : Measure rectified voltage Vr"), CollectionEnum._11);
            QITestResult s12 = new QITestResult(string.Concat("TD 5_4_1_#MP1C :Verify control error packets"), CollectionEnum._12);
            QITestResult s13 = new QITestResult(string.Concat("TD 5_4_1_#MP1C :Verify control error packets"), CollectionEnum._13);
            QITestResult s14 = new QITestResult(string.Concat("TD 5_4_1_#MP1C :Verify control error packets"), CollectionEnum._14);
            QITestResult s15 = new QITestResult(string.Concat("TD 5_4_1_#MP1C :Verify control error packets"), CollectionEnum._15);
            QITestResult s16 = new QITestResult(string.Concat("TD 5_4_1_#MP1C :Verify control error packets"), CollectionEnum._16);
            QITestResult s17 = new QITestResult(string.Concat("TD 5_4_1_#MP1C :Verify control error packets"), CollectionEnum._17);
            QITestResult s18 = new QITestResult(string.Concat("TD 5_4_1_#MP1C :Verify control error packets"), CollectionEnum._18);
            QITestResult s19 = new QITestResult(string.Concat("TD 5_4_1_#MP1C :Verify control error packets"), CollectionEnum._19);
            QITestResult s20 = new QITestResult(string.Concat("TD 5_4_1_#MP1C :Verify control error packets after applying 12 ohms"), CollectionEnum._20);
            QITestResult s21 = new QITestResult(string.Concat("TD 5_4_1_#MP1C :Verify control error packets before applying 240 ohms"), CollectionEnum._21);
            // s1 is passed in together with 12, QIConstants._5 and true. On success it is added to
            // testobj as ValidateBSUT_PTC left it.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(s1, QiPktData.QIPhaseControl, 12, QIConstants._5, true))
            {

                testobj.AddTest(s1);
                // A null reply means the capture holds no power-transfer phase, and validation
                // stops with s1 marked Error.
                QIPhaseControl reply = m_ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (reply != null)
                {

                    // The 12-ohm end load and a monitoring time of 30, in packet-time units,
                    // select the window. An empty result means no long-enough power-transfer phase
                    // followed the 12-ohm assertion, and then only s10 is reported.
                    List<iMsg> qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 12, 30);

                    if (qigarenteedpowermsgs.Count > 0)
                    {

                        // Despite its name, this list keeps every QI-category message from the
                        // window, whatever its msgType. The explicit cast expects every
                        // QI-category message to be a QIMsg.
                        List<QIMsg> controlerrpkts = new List<QIMsg>();
                        foreach (iMsg msg in qigarenteedpowermsgs)
                            if (msg.msgCategory == MsgCategory.QI)
                                controlerrpkts.Add((QIMsg)msg);

                        // Cast throws InvalidCastException if any TPR-category message is not an
                        // AssersionMsg; ValidateTest's catch then ends validation.
                        List<AssersionMsg> TPRassertMsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.TPR).Cast<AssersionMsg>().ToList();

                        // The 240-ohm lookup is the only one in the ladder with no preceding-load
                        // argument. Every later lookup passes the load before it: 120 passes 240,
                        // 82 passes 120, and so on down to 12, which passes 14.4.
                        AssersionMsg tpr240 = m_ObjComm.objhelper.GetloadMessage(TPRassertMsgs, 240, EloadMode.MeasuredLoadinOhms);

                        if (tpr240 != null)
                        {
                            // Readings are taken one time unit after the assertion starts and
                            // averaged over Const_500milei. Despite the names, exp240vrmeasvalue
                            // is the Vr average and exp240vr the rectified-current average, and
                            // their product is reported as power. For example, Vr 12 and current
                            // 0.5 give 6, formatted with Units.MILLI.
                            double exp240vrmeastime = tpr240.dStartTime + 1;
                            double exp240vrmeasvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, exp240vrmeastime, QIConstants.Const_500milei);
                            double exp240vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, exp240vrmeastime, QIConstants.Const_500milei);
                            // The measured power goes only into the description; no limit is
                            // applied to it, so the step passes on the assertion match alone.
                            s2.UpdateTestResult(TestResult.PASS);
                            s2.UpdateTestDesc(string.Format("TPR_MP1C Switched its load to 240ohms. Measured power is :{0}{1}", StaticHelpers.FormatPower(exp240vrmeasvalue * exp240vr, Units.MILLI), "Measured at:" + StaticHelpers.FormatTime(exp240vrmeastime, Units.MILLI)), CollectionEnum.neg1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(s2, tpr240.GlobalPktIndex, tpr240.dStartTime, tpr240.dStopTime);
                            // The measurement row stores the nominal load as text and the
                            // assertion start time, not the measured power.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", tpr240.dStartTime.ToString(), "240", Measurement_Unit.Ohms, "None"));
                        }
                        else
                        {
                            // A missing 240-ohm assertion does not stop validation. Later load
                            // steps still run, while s12 and s21 report Error because each needs
                            // this match.
                            s2.UpdateTestResult(TestResult.Error);
                            s2.UpdateTestDesc(string.Format("TPR_MP1C could not switched its load to 240ohms.verify setup and re-run."), CollectionEnum.neg1);
                        }

                        testobj.AddTest(s2);


                        // Lower bound passed to GetPrevAssertionMessage for the load seen before
                        // 240 ohms. It stays 12 unless the SetCap packet's decoded minimum
                        // operating current is below 12.
                        double tpr240lower = 12;

                        // Only the first SetCap packet in the full QI list is used. Without one,
                        // the default of 12 stays.
                        QIMsg firstctrmsg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.SetCap);

                        if (firstctrmsg != null)
                        {
                            double SetupCurrentVal = m_ObjComm.objhelper.GetQIdecodedElement(firstctrmsg.iMsgElements, MsgDecodedEnum.MiminumOperatingCurrent).DecodedVal;

                            if (SetupCurrentVal < 12)
                            {
                                // Bound = (D2 coil voltage)² / decoded current. If the voltage
                                // string parsed as 10 and the decoded value were 4, the bound
                                // would be 100 / 4 = 25. A decoded value of 0 passes the < 12 test
                                // and yields positive infinity for a non-zero voltage.
                                // double.Parse throws on text it cannot parse, and ValidateTest's
                                // catch then ends validation.
                                tpr240lower = (Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.D2)), 2)) / SetupCurrentVal;

                            }
                        }

                        // Searches the whole assertion list, passing its count as the starting
                        // point, with 240, tpr240lower and 2 as arguments. The result and tpr240
                        // together bound the s21 check.
                        AssersionMsg previoustpr240 = m_ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 240, tpr240lower, 2);

                        // s21 needs both the earlier load and the 240-ohm assertion. The earlier
                        // one is tested first, so when both are missing the text names the
                        // calibration load.
                        if (previoustpr240 != null)
                        {
                            if (tpr240 != null)
                            {
                                // Unlike s12–s19, which receive the windowed QI list, s21 receives
                                // the full qIMsgs list, so packets outside the monitoring window
                                // are considered too.
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(s21, QiPktData.qIMsgs, previoustpr240, tpr240);
                            }
                            else
                            {
                                s21.UpdateTestDesc("Load 240ohms was not applied", CollectionEnum.neg1);
                                s21.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            s21.UpdateTestDesc("Calibration load was not applied", CollectionEnum.neg1);
                            s21.UpdateTestResult(TestResult.Error);
                        }




                        AssersionMsg tpr120 = m_ObjComm.objhelper.GetloadMessage(TPRassertMsgs, 120, EloadMode.MeasuredLoadinOhms, 240);

                        if (tpr120 != null)
                        {
                            double exp120vrmeastime = tpr120.dStartTime + 1;
                            double exp120vrmeasvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, exp120vrmeastime, QIConstants.Const_500milei);
                            double exp120vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, exp120vrmeastime, QIConstants.Const_500milei);
                            s3.UpdateTestResult(TestResult.PASS);
                            s3.UpdateTestDesc(string.Format("TPR_MP1C Switched its load to 120ohms. Measured power is :{0}{1}", StaticHelpers.FormatPower(exp120vrmeasvalue * exp120vr, Units.MILLI), "Measured at:" + StaticHelpers.FormatTime(exp120vrmeastime, Units.MILLI)), CollectionEnum.neg1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(s3, tpr120.GlobalPktIndex, tpr120.dStartTime, tpr120.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", tpr120.dStartTime.ToString(), "120", Measurement_Unit.Ohms, "None"));

                        }
                        else
                        {
                            s3.UpdateTestResult(TestResult.Error);
                            s3.UpdateTestDesc(string.Format("TPR_MP1C could not switched its load to 120ohms.verify setup and re-run."), CollectionEnum.neg1);
                        }

                        testobj.AddTest(s3);

                        // Each control-error check needs both of its loads. The earlier load is
                        // tested first, so when both are missing the Error names the earlier one.
                        // For example, with tpr240 present and tpr120 missing, s12 reports that
                        // 120 ohms was not applied.
                        if (tpr240 != null)
                        {
                            if (tpr120 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(s12, controlerrpkts, tpr240, tpr120);
                            }
                            else
                            {
                                s12.UpdateTestDesc("Load 120ohms was not applied", CollectionEnum.neg1);
                                s12.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            s12.UpdateTestDesc("Load 240ohms was not applied", CollectionEnum.neg1);
                            s12.UpdateTestResult(TestResult.Error);
                        }

                        // Same pattern as the steps above. Find the assertion tied to the previous
                        // load, record power and the nominal load, then check control errors
                        // between the pair.
                        AssersionMsg tpr82 = m_ObjComm.objhelper.GetloadMessage(TPRassertMsgs, 82, EloadMode.MeasuredLoadinOhms, 120);

                        if (tpr82 != null)
                        {
                            double exp82vrmeastime = tpr82.dStartTime + 1;
                            double exp82vrmeasvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, exp82vrmeastime, QIConstants.Const_500milei);
                            double exp82vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, exp82vrmeastime, QIConstants.Const_500milei);
                            s4.UpdateTestResult(TestResult.PASS);
                            s4.UpdateTestDesc(string.Format("TPR_MP1C Switched its load to 82ohms. Measured power is :{0}{1}", StaticHelpers.FormatPower(exp82vrmeasvalue * exp82vr, Units.MILLI), "Measured at:" + StaticHelpers.FormatTime(exp82vrmeastime, Units.MILLI)), CollectionEnum.neg1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(s4, tpr82.GlobalPktIndex, tpr82.dStartTime, tpr82.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", tpr82.dStartTime.ToString(), "82", Measurement_Unit.Ohms, "None"));
                        }
                        else
                        {
                            s4.UpdateTestResult(TestResult.Error);
                            s4.UpdateTestDesc(string.Format("TPR_MP1C could not switched its load to 82ohms.verify setup and re-run."), CollectionEnum.neg1);
                        }

                        testobj.AddTest(s4);

                        if (tpr120 != null)
                        {
                            if (tpr82 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(s13, controlerrpkts, tpr120, tpr82);
                            }
                            else
                            {
                                s13.UpdateTestDesc("Load 82ohms was not applied", CollectionEnum.neg1);
                                s13.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            s13.UpdateTestDesc("Load 120ohms was not applied", CollectionEnum.neg1);
                            s13.UpdateTestResult(TestResult.Error);
                        }

                        AssersionMsg tpr42 = m_ObjComm.objhelper.GetloadMessage(TPRassertMsgs, 42, EloadMode.MeasuredLoadinOhms, 82);

                        if (tpr42 != null)
                        {
                            double exp42vrmeastime = tpr42.dStartTime + 1;
                            double exp42vrmeasvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, exp42vrmeastime, QIConstants.Const_500milei);
                            double exp42vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, exp42vrmeastime, QIConstants.Const_500milei);
                            s5.UpdateTestResult(TestResult.PASS);
                            s5.UpdateTestDesc(string.Format("TPR_MP1C Switched its load to 42ohms. Measured power is :{0}{1}", StaticHelpers.FormatPower(exp42vrmeasvalue * exp42vr, Units.MILLI), "Measured at:" + StaticHelpers.FormatTime(exp42vrmeastime, Units.MILLI)), CollectionEnum.neg1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(s5, tpr42.GlobalPktIndex, tpr42.dStartTime, tpr42.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", tpr42.dStartTime.ToString(), "42", Measurement_Unit.Ohms, "None"));
                        }
                        else
                        {
                            s5.UpdateTestResult(TestResult.Error);
                            s5.UpdateTestDesc(string.Format("TPR_MP1C could not switched its load to 42ohms.verify setup and re-run."), CollectionEnum.neg1);
                        }

                        testobj.AddTest(s5);

                        if (tpr82 != null)
                        {
                            if (tpr42 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(s14, controlerrpkts, tpr82, tpr42);
                            }
                            else
                            {
                                s14.UpdateTestDesc("Load 42ohms was not applied", CollectionEnum.neg1);
                                s14.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            s14.UpdateTestDesc("Load 82ohms was not applied", CollectionEnum.neg1);
                            s14.UpdateTestResult(TestResult.Error);
                        }

                        AssersionMsg tpr27 = m_ObjComm.objhelper.GetloadMessage(TPRassertMsgs, 27, EloadMode.MeasuredLoadinOhms, 42);

                        if (tpr27 != null)
                        {
                            double exp27vrmeastime = tpr27.dStartTime + 1;
                            double exp27vrmeasvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, exp27vrmeastime, QIConstants.Const_500milei);
                            double exp27vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, exp27vrmeastime, QIConstants.Const_500milei);

                            s6.UpdateTestResult(TestResult.PASS);
                            s6.UpdateTestDesc(string.Format("TPR_MP1C Switched its load to 27ohms. Measured power is :{0}{1}", StaticHelpers.FormatPower(exp27vrmeasvalue * exp27vr, Units.MILLI), "Measured at:" + StaticHelpers.FormatTime(exp27vrmeastime, Units.MILLI)), CollectionEnum.neg1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(s6, tpr27.GlobalPktIndex, tpr27.dStartTime, tpr27.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", tpr27.dStartTime.ToString(), "27", Measurement_Unit.Ohms, "None"));

                        }
                        else
                        {
                            s6.UpdateTestResult(TestResult.Error);
                            s6.UpdateTestDesc(string.Format("TPR_MP1C could not switched its load to 27ohms.verify setup and re-run."), CollectionEnum.neg1);
                        }

                        testobj.AddTest(s6);

                        if (tpr42 != null)
                        {
                            if (tpr27 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(s15, controlerrpkts, tpr42, tpr27);
                            }
                            else
                            {
                                s15.UpdateTestDesc("Load 27ohms was not applied", CollectionEnum.neg1);
                                s15.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            s15.UpdateTestDesc("Load 42ohms was not applied", CollectionEnum.neg1);
                            s15.UpdateTestResult(TestResult.Error);
                        }

                        AssersionMsg tpr20 = m_ObjComm.objhelper.GetloadMessage(TPRassertMsgs, 20, EloadMode.MeasuredLoadinOhms, 27);

                        if (tpr20 != null)
                        {
                            double exp20vrmeastime = tpr20.dStartTime + 1;
                            double exp20vrmeasvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, exp20vrmeastime, QIConstants.Const_500milei);
                            double exp20vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, exp20vrmeastime, QIConstants.Const_500milei);
                            s7.UpdateTestResult(TestResult.PASS);
                            s7.UpdateTestDesc(string.Format("TPR_MP1C Switched its load to 20ohms. Measured power is :{0}{1}", StaticHelpers.FormatPower(exp20vrmeasvalue * exp20vr, Units.MILLI), "Measured at:" + StaticHelpers.FormatTime(exp20vrmeastime, Units.MILLI)), CollectionEnum.neg1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(s7, tpr20.GlobalPktIndex, tpr20.dStartTime, tpr20.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", tpr20.dStartTime.ToString(), "20", Measurement_Unit.Ohms, "None"));
                        }
                        else
                        {
                            s7.UpdateTestResult(TestResult.Error);
                            s7.UpdateTestDesc(string.Format("TPR_MP1C could not switched its load to 20ohms.verify setup and re-run."), CollectionEnum.neg1);
                        }

                        testobj.AddTest(s7);

                        if (tpr27 != null)
                        {
                            if (tpr20 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(s16, controlerrpkts, tpr27, tpr20);
                            }
                            else
                            {
                                s16.UpdateTestDesc("Load 20ohms was not applied", CollectionEnum.neg1);
                                s16.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            s16.UpdateTestDesc("Load 27ohms was not applied", CollectionEnum.neg1);
                            s16.UpdateTestResult(TestResult.Error);
                        }

                        AssersionMsg tpr16 = m_ObjComm.objhelper.GetloadMessage(TPRassertMsgs, 16, EloadMode.MeasuredLoadinOhms, 20);

                        if (tpr16 != null)
                        {
                            double exp16vrmeastime = tpr16.dStartTime + 1;
                            double exp16vrmeasvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, exp16vrmeastime, QIConstants.Const_500milei);
                            double exp16vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, exp16vrmeastime, QIConstants.Const_500milei);
                            s8.UpdateTestResult(TestResult.PASS);
                            s8.UpdateTestDesc(string.Format("TPR_MP1C Switched its load to 16ohms. Measured power is :{0}{1}", StaticHelpers.FormatPower(exp16vrmeasvalue * exp16vr, Units.MILLI), "Measured at:" + StaticHelpers.FormatTime(exp16vrmeastime, Units.MILLI)), CollectionEnum.neg1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(s8, tpr16.GlobalPktIndex, tpr16.dStartTime, tpr16.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", tpr16.dStartTime.ToString(), "16", Measurement_Unit.Ohms, "None"));
                        }
                        else
                        {
                            s8.UpdateTestResult(TestResult.Error);
                            s8.UpdateTestDesc(string.Format("TPR_MP1C could not switched its load to 16ohms.verify setup and re-run."), CollectionEnum.neg1);
                        }

                        testobj.AddTest(s8);

                        if (tpr20 != null)
                        {
                            if (tpr16 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(s17, controlerrpkts, tpr20, tpr16);
                            }
                            else
                            {
                                s17.UpdateTestDesc("Load 16ohms was not applied", CollectionEnum.neg1);
                                s17.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            s17.UpdateTestDesc("Load 20ohms was not applied", CollectionEnum.neg1);
                            s17.UpdateTestResult(TestResult.Error);
                        }

                        // 14.4 is the only fractional load in the ladder. The same value is also
                        // the preceding load for the 12-ohm lookup and the fixed preceding load
                        // inside GetAppropiatePhasepackets.
                        AssersionMsg tpr144 = m_ObjComm.objhelper.GetloadMessage(TPRassertMsgs, 14.4, EloadMode.MeasuredLoadinOhms, 16);

                        if (tpr144 != null)
                        {
                            double exp144vrmeastime = tpr144.dStartTime + 1;
                            double exp144vrmeasvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, exp144vrmeastime, QIConstants.Const_500milei);
                            double exp144vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, exp144vrmeastime, QIConstants.Const_500milei);
                            s9.UpdateTestResult(TestResult.PASS);
                            s9.UpdateTestDesc(string.Format("TPR_MP1C Switched its load to 14.4ohms. Measured power is :{0}{1}", StaticHelpers.FormatPower(exp144vrmeasvalue * exp144vr, Units.MILLI), "Measured at:" + StaticHelpers.FormatTime(exp144vrmeastime, Units.MILLI)), CollectionEnum.neg1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(s9, tpr144.GlobalPktIndex, tpr144.dStartTime, tpr144.dStopTime);
                            // The load is stored as the literal text "14.4" rather than formatted
                            // from a number, so changing the load here needs both places edited.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", tpr144.dStartTime.ToString(), "14.4", Measurement_Unit.Ohms, "None"));
                        }
                        else
                        {
                            s9.UpdateTestResult(TestResult.Error);
                            s9.UpdateTestDesc(string.Format("TPR_MP1C could not switched its load to 14.4ohms.verify setup and re-run."), CollectionEnum.neg1);
                        }

                        testobj.AddTest(s9);

                        if (tpr16 != null)
                        {
                            if (tpr144 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(s18, controlerrpkts, tpr16, tpr144);
                            }
                            else
                            {
                                s18.UpdateTestDesc("Load 14.4ohms was not applied", CollectionEnum.neg1);
                                s18.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            s18.UpdateTestDesc("Load 16ohms was not applied", CollectionEnum.neg1);
                            s18.UpdateTestResult(TestResult.Error);
                        }

                        AssersionMsg tpr12ohms = m_ObjComm.objhelper.GetloadMessage(TPRassertMsgs, 12, EloadMode.MeasuredLoadinOhms, 14.4);

                        if (tpr12ohms != null)
                        {
                            double exp12vrmeastime = tpr12ohms.dStartTime + 1;
                            double exp12vrmeasvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, exp12vrmeastime, QIConstants.Const_500milei);
                            double exp12vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, exp12vrmeastime, QIConstants.Const_500milei);

                            s10.UpdateTestResult(TestResult.PASS);
                            s10.UpdateTestDesc(string.Format("TPR_MP1C Switched its load to 12ohms. Measured power is :{0}{1}", StaticHelpers.FormatPower(exp12vrmeasvalue * exp12vr, Units.MILLI), "Measured at:" + StaticHelpers.FormatTime(exp12vrmeastime, Units.MILLI)), CollectionEnum.neg1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(s10, tpr12ohms.GlobalPktIndex, tpr12ohms.dStartTime, tpr12ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", tpr12ohms.dStartTime.ToString(), "12", Measurement_Unit.Ohms, "None"));
                        }
                        else
                        {
                            s10.UpdateTestResult(TestResult.Error);
                            s10.UpdateTestDesc(string.Format("TPR_MP1C could not switched its load to 12ohms.verify setup and re-run."), CollectionEnum.neg1);
                        }

                        testobj.AddTest(s10);

                        if (tpr144 != null)
                        {
                            if (tpr12ohms != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(s19, controlerrpkts, tpr144, tpr12ohms);
                            }
                            else
                            {
                                s19.UpdateTestDesc("Load 12ohms was not applied", CollectionEnum.neg1);
                                s19.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            s19.UpdateTestDesc("Load 14.4ohms was not applied", CollectionEnum.neg1);
                            s19.UpdateTestResult(TestResult.Error);
                        }

                        // The control-error results are added only after all load steps. The
                        // report therefore lists s2–s10 first, then s21 and s12–s19, then s11 when
                        // reached, and s20 last.
                        testobj.AddTest(s21);
                        testobj.AddTest(s12);
                        testobj.AddTest(s13);
                        testobj.AddTest(s14);
                        testobj.AddTest(s15);
                        testobj.AddTest(s16);
                        testobj.AddTest(s17);
                        testobj.AddTest(s18);
                        testobj.AddTest(s19);

                        // The post-12-ohm checks need the 12-ohm assertion. Without it only s20 is
                        // reported, as FAIL, and s11 is never added.
                        if (tpr12ohms != null)
                        {
                            // Keeps QI-category messages that start strictly after the 12-ohm
                            // assertion started and strictly before the last window message
                            // stopped; a message starting exactly at either time is excluded. The
                            // cast expects these messages to be QIMsg.
                            List<QIMsg> ctrlmsgaftr12loadcollection1 = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QI && x.dStartTime > tpr12ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList();

                            // Only Control_Error packets count; other QI types seen after the
                            // 12-ohm load are dropped here.
                            List<QIMsg> ctrlmsgaftr12loadcollection = ctrlmsgaftr12loadcollection1.FindAll(x => x.msgType == MsgType.Control_Error);

                            // Fewer than QIConstants._10 packets give FAIL before any run search
                            // is attempted.
                            if (ctrlmsgaftr12loadcollection.Count >= QIConstants._10)
                            {
                                // GetMaxConsitiveCEVal receives the packets, a run length of 10
                                // and the allowed values -1, 0 and +1. A null result and a result
                                // shorter than QIConstants._10 both lead to the same FAIL text.
                                List<QIMsg> bestsequnceofcontrolerrpkts = m_ObjComm.objhelper.GetMaxConsitiveCEVal(ctrlmsgaftr12loadcollection, 10, new List<double> { -1, 0, 1 });

                                if (bestsequnceofcontrolerrpkts != null)
                                {
                                    if (bestsequnceofcontrolerrpkts.Count >= QIConstants._10)
                                    {
                                        s20.UpdateTestDesc("Tester sent Sequence of Control Error packets with 0, -1, +1 sent after applying 12ohm", CollectionEnum.neg1);
                                        s20.UpdateTestResult(TestResult.PASS);
                                        // The sub-result is tied to the first packet's global
                                        // index and spans from the first packet's start to the
                                        // last packet's stop.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(s20, bestsequnceofcontrolerrpkts.First().GlobalPktIndex, bestsequnceofcontrolerrpkts.First().dStartTime, bestsequnceofcontrolerrpkts.Last().dStopTime);

                                        double rippleVal = 0;

                                        if (tpr12ohms != null)
                                        {
                                            // Despite the variable name, this is the first packet
                                            // of the run, so the voltage reading follows the start
                                            // of the run, not its end.
                                            QIMsg lastcontroldmsgAfterAcceptingUserPkts = bestsequnceofcontrolerrpkts.First();

                                            if (lastcontroldmsgAfterAcceptingUserPkts != null)
                                            {
                                                // Vr is averaged over a 0.01 window at that packet's
                                                // stop time plus 0.050. A packet stopping at 100.000
                                                // gives a reading at 100.050. Although named
                                                // rippleVal, the value is this average, checked
                                                // against 12 ± 0.6.
                                                rippleVal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Vr, lastcontroldmsgAfterAcceptingUserPkts.dStopTime + 0.050, 0.01);

                                                double timeofmeasurement = lastcontroldmsgAfterAcceptingUserPkts.dStopTime + 0.050;

                                                // The bounds are inclusive, so exactly 11.4 or 12.6
                                                // passes. An out-of-range value is recorded as
                                                // Fail.
                                                if (rippleVal < 11.4 || rippleVal > 12.6)
                                                    s11.UpdateTestResult(TestResult.FAIL);
                                                else s11.UpdateTestResult(TestResult.PASS);

                                                // The limits in this text are fixed strings, so
                                                // changing the numeric bounds above also needs this
                                                // description changed.
                                                s11.UpdateTestDesc("Measured voltage is " + StaticHelpers.FormatVolt(rippleVal, Units.MILLI) + " ,at " + StaticHelpers.FormatTime(timeofmeasurement, Units.MILLI) + " Limits" + "[" + "11.4" + "v" + " ~ " + "12.6" + "v" + "]", CollectionEnum.neg1);
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(s11, lastcontroldmsgAfterAcceptingUserPkts.GlobalPktIndex, timeofmeasurement, timeofmeasurement);
                                                // The raw average is stored as text under
                                                // Measurement_Unit.milli, together with the reading
                                                // time.
                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", timeofmeasurement.ToString(), rippleVal.ToString(), Measurement_Unit.milli, "None"));

                                            }
                                            else
                                            {
                                                s11.UpdateTestDesc("BSUT could not regulate voltage at Final load", CollectionEnum.neg1);
                                                s11.UpdateTestResult(TestResult.Error);
                                            }
                                            // s11 is added only inside this branch. It is absent
                                            // from the report whenever the 12-ohm assertion is
                                            // missing or the run check fails.
                                            testobj.AddTest(s11);
                                        }

                                    }
                                    else
                                    {
                                        s20.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 12ohm", CollectionEnum.neg1);
                                        s20.UpdateTestResult(TestResult.FAIL);
                                    }


                                }
                                else
                                {
                                    s20.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 12ohm", CollectionEnum.neg1);
                                    s20.UpdateTestResult(TestResult.FAIL);
                                }

                            }
                            else
                            {
                                s20.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 12ohm", CollectionEnum.neg1);
                                s20.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        else
                        {
                            s20.UpdateTestDesc("Tester failed to apply 12ohm", CollectionEnum.neg1);
                            s20.UpdateTestResult(TestResult.FAIL);
                        }
                        // s20 is added on every path that reached a non-empty window, whichever
                        // outcome was set on it.
                        testobj.AddTest(s20);

                    }
                    else
                    {
                        // An empty window reports only s10, using its slot for the lost-power
                        // message. s2–s9 and all control-error results are left out.
                        s10.UpdateTestResult(TestResult.Error);
                        s10.UpdateTestDesc("BSUT removed power signal before applying final 12 ohms load", CollectionEnum.neg1);
                        testobj.AddTest(s10);
                    }

                }
                else
                {
                    // Communication was established but no power-transfer phase was found.
                    // Validation stops, and s1 carries the Error.
                    s1.UpdateTestResult(TestResult.Error);
                    s1.UpdateTestDesc(string.Format("BSUT could not enter into Power transfer phase, Verify the setup and re-run"), CollectionEnum.neg1);
                    testobj.AddTest(s1);
                }
            }
            else
            {
                // Communication failure ends validation before any phase or load lookup, so s1
                // carries the Error.
                s1.UpdateTestResult(TestResult.Error);
                s1.UpdateTestDesc(string.Format("Tester could not establish communication with BSUT with Vr= 12V "), CollectionEnum.neg1);
                testobj.AddTest(s1);
            }

            return status;
        }


        /// <summary>
        /// Returns every captured message from the start of the first qualifying power-transfer
        /// phase onward, or an empty list. A phase qualifies when it holds a QI packet whose global
        /// index comes after the Endload assertion, and its span from first start to last stop
        /// reaches 90% of dmonitortime. With dmonitortime 30 the span must be at least 30 - 3 = 27,
        /// so a phase spanning 26.5 is skipped and the search moves on.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {

            List<iMsg> monitoringwindow = new List<iMsg>();


            int monitorindex = 0;
            // The preceding-load argument is fixed at 14.4, and the search runs over the full
            // FWassersionMsgs list rather than only TPR messages.
            AssersionMsg assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.MeasuredLoadinOhms, 14.4);


            // Without the end-load assertion no phase is examined and the returned list stays
            // empty.
            if (assStartmsg != null)
            {

                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.Power_transfer_Phase)
                    {
                        // Find yields the first packet after the assertion, or null. A non-null
                        // result also guarantees the phase list is non-empty for the First() and
                        // Last() calls below.
                        QIMsg msg = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);

                        if (msg != null)
                        {
                            double monitordt = QiPktData.QIPhaseControl[i].qIMsgs.Last().dStopTime - QiPktData.QIPhaseControl[i].qIMsgs.First().dStartTime;

                            if (monitordt >= dmonitortime - (dmonitortime * 0.1))
                            {
                                // The window starts at the phase's first packet, which can come
                                // before the end-load assertion. The loop stops at the first
                                // qualifying phase.
                                monitorindex = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                                break;
                            }
                        }
                    }


                }
                // A monitorindex of 0 is read as "no phase qualified", and the list stays empty.
                if (monitorindex > 0)
                {
                    // Every later message of any category is kept in allmgs order, including
                    // messages after the chosen phase ends.
                    for (int k = 0; k < QiPktData.allmgs.Count; k++)
                    {
                        if (QiPktData.allmgs[k].GlobalPktIndex >= monitorindex)
                            monitoringwindow.Add(QiPktData.allmgs[k]);
                    }

                }
            }

            return monitoringwindow;
        }

        /// <summary>
        /// Builds the expectation list for waitforvalidMsgs: one Control_Error entry, then nine
        /// QiSimpTxData entries numbered 2 to 10. Their EloadinOhms values run down from 240 to 12,
        /// the same ladder ValidateSubtestEPP3 later matches. The StatusMessage is created with
        /// QIConstants._10.
        /// </summary>
        public StatusMessage AddStatusMsgs_MP1C()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>();

            // This first entry is the only one with a false flag, an ordinal taken from
            // QIConstants._1, and a strNotreceivedExpData text.
            StatusMessageElement item_1 = new StatusMessageElement(MsgType.Control_Error, false, QIConstants._1, MsgDecodedEnum.OperatingPhase);
            item_1.strReceivedExpData = "Tester established Communication with BSUT.";
            item_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lst.Add(item_1);

            StatusMessageElement item_2 = new StatusMessageElement(MsgType.QiSimpTxData, true, 2, MsgDecodedEnum.OperatingPhase);
            item_2.EloadinOhms = QIConstants.Value_240;
            item_2.strReceivedExpData = "Tester draws Load of 240 ohms.";
            lst.Add(item_2);

            StatusMessageElement item_3 = new StatusMessageElement(MsgType.QiSimpTxData, true, 3, MsgDecodedEnum.OperatingPhase);
            item_3.EloadinOhms = QIConstants.Value_120;
            item_3.strReceivedExpData = "Tester draws Load of 120 ohms.";
            lst.Add(item_3);

            StatusMessageElement item_4 = new StatusMessageElement(MsgType.QiSimpTxData, true, 4, MsgDecodedEnum.OperatingPhase);
            item_4.EloadinOhms = QIConstants.Value_82;
            item_4.strReceivedExpData = "Tester draws Load of 82 ohms.";
            lst.Add(item_4);

            StatusMessageElement item_5 = new StatusMessageElement(MsgType.QiSimpTxData, true, 5, MsgDecodedEnum.OperatingPhase);
            item_5.EloadinOhms = QIConstants.Value_42;
            item_5.strReceivedExpData = "Tester draws Load of 42 ohms.";
            lst.Add(item_5);

            StatusMessageElement item_6 = new StatusMessageElement(MsgType.QiSimpTxData, true, 6, MsgDecodedEnum.OperatingPhase);
            item_6.EloadinOhms = QIConstants.Value_27;
            item_6.strReceivedExpData = "Tester draws Load of 27 ohms.";
            lst.Add(item_6);

            StatusMessageElement item_7 = new StatusMessageElement(MsgType.QiSimpTxData, true, 7, MsgDecodedEnum.OperatingPhase);
            // 20 and 12 ohms are written as literals, while the other loads come from QIConstants
            // values.
            item_7.EloadinOhms = 20;
            item_7.strReceivedExpData = "Tester draws Load of 20 ohms.";
            lst.Add(item_7);

            StatusMessageElement item_8 = new StatusMessageElement(MsgType.QiSimpTxData, true, 8, MsgDecodedEnum.OperatingPhase);
            item_8.EloadinOhms = QIConstants.Value_16;
            item_8.strReceivedExpData = "Tester draws Load of 16 ohms.";
            lst.Add(item_8);

            StatusMessageElement item_9 = new StatusMessageElement(MsgType.QiSimpTxData, true, 9, MsgDecodedEnum.OperatingPhase);
            item_9.EloadinOhms = QIConstants.Value_14_4;
            item_9.strReceivedExpData = "Tester draws Load of 14.4 ohms.";
            lst.Add(item_9);

            StatusMessageElement item_10 = new StatusMessageElement(MsgType.QiSimpTxData, true, 10, MsgDecodedEnum.OperatingPhase);
            // Only this last entry's text carries the monitoring instruction for the 12-ohm step.
            item_10.EloadinOhms = 12;
            item_10.strReceivedExpData = "Tester draws Load of 12 ohms, Monitor power signal for 120S.";
            lst.Add(item_10);
            return new StatusMessage(lst, QIConstants._10);
        }
    }
}
