/*
 * Runs one wireless power test case against a BSUT and then grades the captured traffic.
 * ExecuteTestcase checks that the profile applies, then starts the tester service. It pings,
 * applies power and waits for the status sequence built by AddStatusMsgs_MP1B, and stores the
 * captured packets in qIvalidationhelpers. ValidateTest later takes the first stored capture and
 * passes it to ValidateSubtestEPP2. That method checks communication, confirms each step of a
 * falling resistor-load ladder from 192 to 9.6 ohms, and checks the control error packets between
 * consecutive steps and the rectified voltage after the last load. Both entry methods share the
 * test case object and the helper list, so ExecuteTestcase must run before ValidateTest on the
 * same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Implements iTestCase with an execute-then-validate lifecycle. Results are written into
    /// testCase.TestResultObject and testCase.m_MeasurementObj, not returned.
    /// </summary>
    public class TD_5_4_1_Test_MP_TX_PERF_POWGUARANT_15W_TC1 : iTestCase
    {

        /// <summary>
        /// Tester communication object, fetched in the constructor with
        /// GetTesterCommCfgObject(false). ExecuteTestcase reaches it through the ObjComm property
        /// and ValidateSubtestEPP2 through this field, so replacing it through the property changes
        /// both.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field of the testCase property. It must be assigned before ExecuteTestcase,
        /// which reads testObj.TestId and TestResultObject with no null check.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run and read by ValidateTest at
        /// index 0 only. Running ExecuteTestcase twice on one instance appends a second capture
        /// that is never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation=null;
		/// <summary>
		/// Starts with an empty helper list, so a ValidateTest call with no prior capture takes the
		/// empty-list branch rather than indexing into nothing.
		/// </summary>
		public TD_5_4_1_Test_MP_TX_PERF_POWGUARANT_15W_TC1()
		{
			// The false argument is passed straight to the static factory; what it selects is
			// decided there.
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
		}

        /// <summary>
        /// Same backing field as testObj, so code in this class may use either name for the same
        /// object.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Exposes the tester communication object so a caller can inject a different one before
        /// ExecuteTestcase runs.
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
        /// The setter replaces the whole list. ValidateTest then sees whatever the new list holds,
        /// including an empty one, which leads to the Error result.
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

        /// <summary>
        /// Performs the hardware run. The pass or fail outcome is carried in TestResultObject, and
        /// the returned val stays false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool val = false;

            // First gate: only the Power15W profile runs the sequence. Any other profile is marked
            // NA with no service started and no capture stored.
            if (QIHelper._dutProfile == DutProfile.Power15W)
            {

                // Second gate on the potential power. The cast to int truncates, so a value of 6.9
                // becomes 6 and is marked NA, while 7.0 and above proceed.
                if ((int)CommonHelper.potentialPower >= 7)
                {
                    // The service is started before the selection check and stopped at the end of
                    // this branch. Every path past this line therefore pairs Start_Service with
                    // Stop_Service, even when the test case is not selected.
                    ObjComm.Start_Service(testObj.TestId, null, false, 223);//MP1 BASE configuration

                    // Only a selected test case drives the hardware and stores a capture. An
                    // unselected one leaves qIvalidationhelpers empty for ValidateTest.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Sets up the run for the MP1 coil. The numeric arguments are passed
                        // through unchanged.
                        ObjComm.StartTestCase(27, 8, CoilType.MP1, true, true, true);
                        // The analog ping is issued on the TPR_W1 coil, while power is later
                        // applied on MP1. The WaitFor call between them separates the two actions.
                        ObjComm.Pol_UserInteractions(TestAction.AnalogPing, CoilType.TPR_W1, true, true, false);
                        ObjComm.WaitFor(500, null, false, 0, null);
                        // Applies power on MP1; the message wait that follows depends on this
                        // having started the transfer.
                        ObjComm.Pol_UserInteractions(TestAction.ApplyPower, CoilType.MP1, true);
                        // Waits for the status sequence returned by AddStatusMsgs_MP1B, with a
                        // limit from the five-minute timing parameter and the firmware update
                        // count. The loads expected there must match the ladder that
                        // ValidateSubtestEPP2 later searches for.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_MP1B());
                        // A skip request marks the result SKIPPED, but the capture is still stored
                        // below. ValidateTest therefore finds a non-empty list and turns SKIPPED
                        // into NA instead of validating.
                        if (CommonHelper.IsSkip_testCase)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                        }
                        // Snapshots the messages gathered so far, tagged for all compliance
                        // subtests on the MP1 coil. This entry is the one ValidateTest reads at
                        // index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, CoilType.MP1));
                    }
                    ObjComm.Stop_Service(testObj.TestId, null);
                }
                else
                {
                    // Not-applicable path: nothing is captured, and ValidateTest's empty-list
                    // branch keeps the NA result because it only overwrites results that are not
                    // NA.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                    testObj.TestResultObject.UpdateTestDesc("Testcase is applicable to BSUT's with Potential Power greater than or equal to 15W", -1);
                }

            }
            else
            {
                // Same NA handling as the power gate above, for profiles other than Power15W.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }
            return val;
        }

        /// <summary>
        /// Grades the stored capture. It only reads the first helper and writes subtests into
        /// testCase.TestResultObject. The returned val stays false.
        /// </summary>
        public bool ValidateTest()
        {
            bool val = false;
            // Any exception thrown during validation is swallowed. Subtests added before the throw
            // stay in the result, and the ones after it are simply missing.
            try
            {
                // A non-empty list means ExecuteTestcase ran with the test case selected.
                if (qIvalidationhelpers.Count > 0)
                {
                    // The parent result object collects every subtest that ValidateSubtestEPP2
                    // adds.
                    QITestResult ParentTest = testCase.TestResultObject;
                    // A skipped run is reported as NA here, and its packets are not examined.
                    if (ParentTest.TestResult == TestResult.SKIPPED)
                        ParentTest.TestResult = TestResult.NA;
                    else
                        ValidateSubtestEPP2(ParentTest, qIvalidationhelpers[0]);
                }
                else
                {
                    // An empty list with a result other than NA means the run did not finish
                    // capturing. An NA result set by ExecuteTestcase's gates is left untouched.
                    if (testCase.TestResultObject.TestResult != TestResult.NA)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }

            }
            catch (Exception) { }

            return val;
        }


        /// <summary>
        /// Builds and grades the subtests for one capture. It checks communication and the power
        /// transfer phase, then walks the load ladder 192, 96, 82, 42, 27, 20, 16, 13, 11, 9.6
        /// ohms. Each step is recorded and control errors are checked between neighbouring steps.
        /// It finishes by checking for a run of settled control errors and the rectified voltage
        /// after 9.6 ohms. The return value stays false.
        /// </summary>
        public bool ValidateSubtestEPP2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool val = false;

            //get all validion test objects
            QITestResult ttestmSUT = new QITestResult("TD 5_4_1_#MP1B : Establish_Communication_with_BSUT_and_Regulate_Vr(12V) ", 1);
            // The second constructor argument numbers the subtests: 1 for communication, 2 to 11
            // for the loads, 12 for Vr, 13 to 21 for the transitions, 22 after 9.6 ohms and 23
            // before 192 ohms. They are added to testobj in a different order: loads, then 23 and
            // 13 to 21, then 12, then 22.
            QITestResult ttestrload192 = new QITestResult("TD 5_4_1_#MP1B : Set TPR to_192ohms Load ", 2);
            QITestResult ttestrload96 = new QITestResult("TD 5_4_1_#MP1B : Set TPR to 96ohms Load", 3);
            QITestResult ttestrload82 = new QITestResult("TD 5_4_1_#MP1B : Set TPR to 82ohms Load", 4);
            QITestResult ttestrload42 = new QITestResult("TD 5_4_1_#MP1B : Set TPR to 42ohms Load", 5);
            QITestResult ttestrload27 = new QITestResult("TD 5_4_1_#MP1B : Set TPR to 27ohms Load", 6);
            QITestResult ttestrload20 = new QITestResult("TD 5_4_1_#MP1B : Set TPR to 20ohms Load", 7);
            QITestResult ttestrload16 = new QITestResult("TD 5_4_1_#MP1B : Set TPR to 16ohms Load", 8);
            QITestResult ttestrload13 = new QITestResult("TD 5_4_1_#MP1B : Set TPR to 13ohms Load", 9);
            QITestResult ttestrload11 = new QITestResult("TD 5_4_1_#MP1B : Set TPR to 11ohms Load", 10);
            QITestResult ttestrload96ohms = new QITestResult("TD 5_4_1_#MP1B : Set TPR to 9.6ohms Load", 11);
            QITestResult ttestVr = new QITestResult("TD 5_4_1_#MP1B : Measure rectified voltage Vr", 12);
            // The nine transition subtests share one description text and differ only by their
            // number and the pair of load messages they are later checked against.
            QITestResult testCE192to96 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets", 13);
            QITestResult testCE96to82 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets", 14);
            QITestResult testCE82to42 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets", 15);
            QITestResult testCE42to27 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets", 16);
            QITestResult testCE27to20 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets", 17);
            QITestResult testCE20to16 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets", 18);
            QITestResult testCE16to13 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets", 19);
            QITestResult testCE13to11 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets", 20);
            QITestResult testCE11to96 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets", 21);
            QITestResult testCEAfter96 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets after applying 9.6 ohms", 22);

            QITestResult testCEBefore192 = new QITestResult("TD 5_4_1_#MP1B :Verify control error packets before applying 192 ohms", 23);

            // Communication and regulation gate, with 12 and 5 passed through to the helper. On
            // success ttestmSUT is added as is, and this method sets no result on it; the helper
            // receives it and may do so.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(ttestmSUT, QiPktData.QIPhaseControl, 12, 5))
            {
                testobj.AddTest(ttestmSUT);
                // Looks for the power transfer phase among the captured phases. If none is found,
                // ttestmSUT is changed to Error and added a second time.
                QIPhaseControl power_transfer = m_ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_PowerTransfer);
                if (power_transfer != null)
                {
                    // Narrows the capture to the power transfer phase tied to the 9.6 ohm load and
                    // lasting close to 30 (see GetAppropiatePhasepackets). An empty result means
                    // that window was not found.
                    List<iMsg> qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 9.6, 30);
                    if (qigarenteedpowermsgs.Count > 0)
                    {
                        List<QIMsg> qiTestMsgs = new List<QIMsg>();
                        // Keeps only the QiParast packets of the window as QIMsg. These are the
                        // packets the load-to-load control error checks look at.
                        foreach (iMsg probe in qigarenteedpowermsgs)
                            if (probe.msgCategory == MsgCategory.QiParast)
                                qiTestMsgs.Add((QIMsg)probe);
                        // Keeps the WiPower packets as assertion messages. Cast requires every
                        // WiPower item to be an AssersionMsg; any other type throws, and
                        // ValidateTest's catch absorbs the throw.
                        List<AssersionMsg> lsip = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.WiPower).Cast<AssersionMsg>().ToList<AssersionMsg>();
                        // The fourth argument is the load before this step in the ladder. It is -1
                        // for the first step, and each later call passes the previous resistance
                        // (192 for 96, 96 for 82, and so on).
                        AssersionMsg assstartMsg192ohms = m_ObjComm.objhelper.GetloadMessage(lsip, 192, EloadMode.Resistor, -1);
                        if (assstartMsg192ohms != null)
                        {
                            // Current and voltage are both averaged 1 after the load assertion
                            // starts, over a span of 0.5. Their product is the reported power; for
                            // example 12 and 0.0625 give 0.75, shown in milli units.
                            double Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, assstartMsg192ohms.dStartTime + 1, 0.5);
                            double Vfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, assstartMsg192ohms.dStartTime + 1, 0.5);
                            // The load step passes as soon as its assertion message exists. The
                            // measured power goes into the description only and is not compared
                            // against any limit.
                            ttestrload192.UpdateTestResult(TestResult.PASS);
                            ttestrload192.UpdateTestDesc("TPR_MP1B Switched its load to 192ohms. Measured power is :" + StaticHelpers.FormatPower(Vfinal * Irect, Units.MILLI) + "Measured time:" + StaticHelpers.FormatTime((assstartMsg192ohms.dStartTime + 1), Units.MILLI), -1);
                            // Ties the subtest to the assertion's packet index and its start and
                            // stop times, so the report can point at where the step happened.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ttestrload192, assstartMsg192ohms.GlobalPktIndex, assstartMsg192ohms.dStartTime, assstartMsg192ohms.dStopTime);
                            // Records the applied resistance together with the assertion start
                            // time as a measurement on the test case; later steps repeat this with
                            // their own values.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", (assstartMsg192ohms.dStartTime.ToString()), "192", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            // A missing 192 ohm assertion also blocks the 192-to-96 and before-192
                            // control error checks, which then report that 192 ohms was not
                            // applied.
                            ttestrload192.UpdateTestResult(TestResult.Error);
                            ttestrload192.UpdateTestDesc("TPR_MP1B could not switched its load to 192ohms.verify setup and re-run.", -1);
                        }

                        testobj.AddTest(ttestrload192);
                        // End load used to find the assertion that precedes the 192 ohm step. It
                        // stays 9.6 unless the first control error packet reports a power below
                        // 15.
                        double endLoad = 9.6;
                        // Searches the full qIMsgs list, not the narrowed window, so the first
                        // control error of the whole capture decides the end load.
                        QIMsg controlError = QiPktData.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.QI_Control_Error);
                        if (controlError != null)
                        {
                            double RectifedPower = m_ObjComm.objhelper.GetQIdecodedElement(controlError.iMsgElements, MsgDecodedEnum.Received_Power_Value).DecodedVal;
                            if (RectifedPower < 15)
                            {
                                // The end load is the square of the MP1 coil voltage divided by
                                // the reported power. A voltage of 12 and a power of 10 give 144 /
                                // 10 = 14.4. A voltage string that does not parse makes
                                // double.Parse throw, and ValidateTest's catch absorbs it.
                                endLoad = Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.MP1)), 2) / RectifedPower;

                            }
                        }

                        // Looks back from the end of all firmware assertions for the one before
                        // the 192 ohm step, using 192, the end load and 2. Its absence is reported
                        // as a calibration load that was not applied.
                        AssersionMsg assendmsg = m_ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 192, endLoad, 2);
                        if (assendmsg != null)
                        {
                            if (assstartMsg192ohms != null)
                            {
                                // Unlike the later transition checks, this window is searched in
                                // the full qIMsgs list rather than in qiTestMsgs, because it lies
                                // before the 192 ohm step.
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(testCEBefore192, QiPktData.qIMsgs, assendmsg, assstartMsg192ohms);
                            }
                            else
                            {
                                testCEBefore192.UpdateTestDesc("Load 192 ohms was not applied", -1);
                                testCEBefore192.UpdateTestResult(TestResult.Error);
                            }

                        }
                        else
                        {
                            testCEBefore192.UpdateTestDesc("Calibration load was not applied", -1);
                            testCEBefore192.UpdateTestResult(TestResult.Error);
                        }
                        //Set Channel load resistance to 96
                        AssersionMsg assload96 = m_ObjComm.objhelper.GetloadMessage(lsip, 96, EloadMode.Resistor, 192);
                        // Second ladder step. The previous load 192 is passed, so only an
                        // assertion that follows the 192 ohm state is taken as the 96 ohm step.
                        if (assload96 != null)
                        {
                            double Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, assload96.dStartTime + 1, 0.5);
                            double Vfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, assload96.dStartTime + 1, 0.5);
                            ttestrload96.UpdateTestResult(TestResult.PASS);
                            ttestrload96.UpdateTestDesc("TPR_MP1B Switched its load to 96ohms. Measured power is :" + StaticHelpers.FormatPower(Vfinal * Irect, Units.MILLI) + "Measured at:" + StaticHelpers.FormatTime((assload96.dStartTime + 1), Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ttestrload96, assload96.GlobalPktIndex, assload96.dStartTime, assload96.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", (assload96.dStartTime.ToString()), "96", Measurement_Unit.Ohm, "None"));

                        }
                        else
                        {
                            ttestrload96.UpdateTestResult(TestResult.Error);
                            ttestrload96.UpdateTestDesc("TPR_MP1B could not switched its load to 96ohms.verify setup and re-run.", -1);
                        }
                        // Each load subtest is added right after its own result is set, so the
                        // load steps appear in ladder order whether they passed or not.
                        testobj.AddTest(ttestrload96);

                        // Transition checks need both ends. When the earlier load is missing its
                        // absence is reported first; otherwise a missing later load is reported.
                        // Each case gives Error.
                        if (assstartMsg192ohms != null)
                        {
                            if (assload96 != null)
                            {
                                // Checks the control error packets between the 192 ohm and 96 ohm
                                // assertions, using the filtered QiParast packets.
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(testCE192to96, qiTestMsgs, assstartMsg192ohms, assload96);
                            }
                            else
                            {
                                testCE192to96.UpdateTestDesc("Load 96ohms was not applied", -1);
                                testCE192to96.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            testCE192to96.UpdateTestDesc("Load 192ohms was not applied", -1);
                            testCE192to96.UpdateTestResult(TestResult.Error);
                        }
                        //Set Channel load resistance to 82
                        AssersionMsg assload82 = m_ObjComm.objhelper.GetloadMessage(lsip, 82, EloadMode.Resistor, 96);
                        if (assload82 != null)
                        {
                            double Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, assload82.dStartTime + 1, 0.5);
                            double Vfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, assload82.dStartTime + 1, 0.5);
                            ttestrload82.UpdateTestResult(TestResult.PASS);
                            ttestrload82.UpdateTestDesc("TPR_MP1B Switched its load to 82ohms. Measured power is :" + StaticHelpers.FormatPower(Vfinal * Irect, Units.MILLI) + "Measured at:" + StaticHelpers.FormatTime((assload82.dStartTime + 1), Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ttestrload82, assload82.GlobalPktIndex, assload82.dStartTime, assload82.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", (assload82.dStartTime.ToString()), "82", Measurement_Unit.Ohm, "None"));

                        }
                        else
                        {
                            ttestrload82.UpdateTestResult(TestResult.Error);
                            ttestrload82.UpdateTestDesc("TPR_MP1B could not switched its load to 82ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(ttestrload82);

                        // If 96 ohms is missing, both this check and the previous one report "Load
                        // 96ohms was not applied", because one missing step breaks the transitions
                        // on either side of it.
                        if (assload96 != null)
                        {
                            if (assload82 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(testCE96to82, qiTestMsgs, assload96, assload82);
                            }
                            else
                            {
                                testCE96to82.UpdateTestDesc("Load 82ohms was not applied", -1);
                                testCE96to82.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            testCE96to82.UpdateTestDesc("Load 96ohms was not applied", -1);
                            testCE96to82.UpdateTestResult(TestResult.Error);
                        }
                        //Set Channel load resistance to 42
                        AssersionMsg assload42 = m_ObjComm.objhelper.GetloadMessage(lsip, 42, EloadMode.Resistor, 82);
                        if (assload42 != null)
                        {
                            double Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, assload42.dStartTime + 1, 0.5);
                            double Vfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, assload42.dStartTime + 1, 0.5);
                            ttestrload42.UpdateTestResult(TestResult.PASS);
                            ttestrload42.UpdateTestDesc("TPR_MP1B Switched its load to 42ohms. Measured power is :" + StaticHelpers.FormatPower(Vfinal * Irect, Units.MILLI) + "Measured at:" + StaticHelpers.FormatTime((assload42.dStartTime + 1), Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ttestrload42, assload42.GlobalPktIndex, assload42.dStartTime, assload42.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", (assload42.dStartTime.ToString()), "42", Measurement_Unit.Ohm, "None"));

                        }
                        else
                        {
                            ttestrload42.UpdateTestResult(TestResult.Error);
                            ttestrload42.UpdateTestDesc("TPR_MP1B could not switched its load to 42ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(ttestrload42);

                        if (assload82 != null)
                        {
                            if (assload42 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(testCE82to42, qiTestMsgs, assload82, assload42);
                            }
                            else
                            {
                                testCE82to42.UpdateTestDesc("Load 42ohms was not applied", -1);
                                testCE82to42.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            testCE82to42.UpdateTestDesc("Load 82ohms was not applied", -1);
                            testCE82to42.UpdateTestResult(TestResult.Error);
                        }

                        //Set Channel load resistance to 27
                        AssersionMsg assload27 = m_ObjComm.objhelper.GetloadMessage(lsip, 27, EloadMode.Resistor, 42);
                        if (assload27 != null)
                        {
                            double Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, assload27.dStartTime + 1, 0.5);
                            double Vfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, assload27.dStartTime + 1, 0.5);
                            ttestrload27.UpdateTestResult(TestResult.PASS);
                            ttestrload27.UpdateTestDesc("TPR_MP1B Switched its load to 27ohms. Measured power is :" + StaticHelpers.FormatPower(Vfinal * Irect, Units.MILLI) + "Measured at:" + StaticHelpers.FormatTime((assload27.dStartTime + 1), Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ttestrload27, assload27.GlobalPktIndex, assload27.dStartTime, assload27.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", (assload27.dStartTime.ToString()), "27", Measurement_Unit.Ohm, "None"));

                        }
                        else
                        {
                            ttestrload27.UpdateTestResult(TestResult.Error);
                            ttestrload27.UpdateTestDesc("TPR_MP1B could not switched its load to 27ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(ttestrload27);

                        if (assload42 != null)
                        {
                            if (assload27 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(testCE42to27, qiTestMsgs, assload42, assload27);
                            }
                            else
                            {
                                testCE42to27.UpdateTestDesc("Load 27ohms was not applied", -1);
                                testCE42to27.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            testCE42to27.UpdateTestDesc("Load 42ohms was not applied", -1);
                            testCE42to27.UpdateTestResult(TestResult.Error);
                        }
                        //Set Channel load resistance to 20
                        AssersionMsg assload20 = m_ObjComm.objhelper.GetloadMessage(lsip, 20, EloadMode.Resistor, 27);
                        if (assload20 != null)
                        {
                            double Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, assload20.dStartTime + 1, 0.5);
                            double Vfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, assload20.dStartTime + 1, 0.5);
                            ttestrload20.UpdateTestResult(TestResult.PASS);
                            ttestrload20.UpdateTestDesc("TPR_MP1B Switched its load to 20ohms. Measured power is :" + StaticHelpers.FormatPower(Vfinal * Irect, Units.MILLI) + "Measured at:" + StaticHelpers.FormatTime((assload20.dStartTime + 1), Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ttestrload20, assload20.GlobalPktIndex, assload20.dStartTime, assload20.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", (assload20.dStartTime.ToString()), "20", Measurement_Unit.Ohm, "None"));

                        }
                        else
                        {
                            ttestrload20.UpdateTestResult(TestResult.Error);
                            ttestrload20.UpdateTestDesc("TPR_MP1B could not switched its load to 20ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(ttestrload20);
                        if (assload27 != null)
                        {
                            if (assload20 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(testCE27to20, qiTestMsgs, assload27, assload20);
                            }
                            else
                            {
                                testCE27to20.UpdateTestDesc("Load 20ohms was not applied", -1);
                                testCE27to20.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            testCE27to20.UpdateTestDesc("Load 27ohms was not applied", -1);
                            testCE27to20.UpdateTestResult(TestResult.Error);
                        }

                        // The 16 ohm step follows 20 and follows the same pattern as the other
                        // steps.
                        AssersionMsg assload16 = m_ObjComm.objhelper.GetloadMessage(lsip, 16, EloadMode.Resistor, 20);
                        if (assload16 != null)
                        {
                            double Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, assload16.dStartTime + 1, 0.5);
                            double Vfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, assload16.dStartTime + 1, 0.5);
                            ttestrload16.UpdateTestResult(TestResult.PASS);
                            ttestrload16.UpdateTestDesc("TPR_MP1B Switched its load to 16ohms. Measured power is :" + StaticHelpers.FormatPower(Vfinal * Irect, Units.MILLI) + "Measured at:" + StaticHelpers.FormatTime((assload16.dStartTime + 1), Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ttestrload16, assload16.GlobalPktIndex, assload16.dStartTime, assload16.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", (assload16.dStartTime.ToString()), "16", Measurement_Unit.Ohm, "None"));

                        }
                        else
                        {
                            ttestrload16.UpdateTestResult(TestResult.Error);
                            ttestrload16.UpdateTestDesc("TPR_MP1B could not switched its load to 16ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(ttestrload16);
                        if (assload20 != null)
                        {
                            if (assload16 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(testCE20to16, qiTestMsgs, assload20, assload16);
                            }
                            else
                            {
                                testCE20to16.UpdateTestDesc("Load 16ohms was not applied", -1);
                                testCE20to16.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            testCE20to16.UpdateTestDesc("Load 20ohms was not applied", -1);
                            testCE20to16.UpdateTestResult(TestResult.Error);
                        }

                        //Set Channel load resistance to 13
                        AssersionMsg assload13 = m_ObjComm.objhelper.GetloadMessage(lsip, 13, EloadMode.Resistor, 16);
                        if (assload13 != null)
                        {
                            double Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, assload13.dStartTime + 1, 0.5);
                            double Vfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, assload13.dStartTime + 1, 0.5);
                            ttestrload13.UpdateTestResult(TestResult.PASS);
                            ttestrload13.UpdateTestDesc("TPR_MP1B Switched its load to 13ohms. Measured power is :" + StaticHelpers.FormatPower(Vfinal * Irect, Units.MILLI) + "Measured at:" + StaticHelpers.FormatTime((assload13.dStartTime + 1), Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ttestrload13, assload13.GlobalPktIndex, assload13.dStartTime, assload13.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", (assload13.dStartTime.ToString()), "13", Measurement_Unit.Ohm, "None"));

                        }
                        else
                        {
                            ttestrload13.UpdateTestResult(TestResult.Error);
                            ttestrload13.UpdateTestDesc("TPR_MP1B could not switched its load to 13ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(ttestrload13);

                        if (assload16 != null)
                        {
                            if (assload13 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(testCE16to13, qiTestMsgs, assload16, assload13);
                            }
                            else
                            {
                                testCE16to13.UpdateTestDesc("Load 13ohms was not applied", -1);
                                testCE16to13.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            testCE16to13.UpdateTestDesc("Load 16ohms was not applied", -1);
                            testCE16to13.UpdateTestResult(TestResult.Error);
                        }
                        //Set channel load to 11
                        AssersionMsg assload11 = m_ObjComm.objhelper.GetloadMessage(lsip, 11, EloadMode.Resistor, 13);
                        if (assload11 != null)
                        {
                            double Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, assload11.dStartTime + 1, 0.5);
                            double Vfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, assload11.dStartTime + 1, 0.5);
                            ttestrload11.UpdateTestResult(TestResult.PASS);
                            // The power for this step is reported in the description.
                            ttestrload11.UpdateTestDesc("TPR_MP1B Switched its load to 11ohms. Measured power is :" + StaticHelpers.FormatPower(Vfinal * Irect, Units.MILLI) + "Measured at:" + StaticHelpers.FormatTime((assload11.dStartTime + 1), Units.MILLI), -1);
                        }
                        else
                        {
                            ttestrload11.UpdateTestResult(TestResult.Error);
                            ttestrload11.UpdateTestDesc("TPR_MP1B could not switched its load to 11ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(ttestrload11);
                        if (assload13 != null)
                        {
                            if (assload11 != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(testCE13to11, qiTestMsgs, assload13, assload11);
                            }
                            else
                            {
                                testCE13to11.UpdateTestDesc("Load 11ohms was not applied", -1);
                                testCE13to11.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            testCE13to11.UpdateTestDesc("Load 13ohms was not applied", -1);
                            testCE13to11.UpdateTestResult(TestResult.Error);
                        }

                        //Finally set channel load to 9.6.
                        AssersionMsg asr906ohms = m_ObjComm.objhelper.GetloadMessage(lsip, 9.6, EloadMode.Resistor, 11);
                        if (asr906ohms != null)
                        {
                            double Irect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, asr906ohms.dStartTime + 1, 0.5);
                            double Vfinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, asr906ohms.dStartTime + 1, 0.5);
                            ttestrload96ohms.UpdateTestResult(TestResult.PASS);
                            ttestrload96ohms.UpdateTestDesc("TPR_MP1B Switched its load to 9.6ohms. Measured power is :" + StaticHelpers.FormatPower(Vfinal * Irect, Units.MILLI) + "Measured at:" + StaticHelpers.FormatTime((asr906ohms.dStartTime + 1), Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ttestrload96ohms, asr906ohms.GlobalPktIndex, asr906ohms.dStartTime, asr906ohms.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", (asr906ohms.dStartTime.ToString()), "9.6", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            ttestrload96ohms.UpdateTestResult(TestResult.Error);
                            ttestrload96ohms.UpdateTestDesc("TPR_MP1B could not switched its load to 9.6ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(ttestrload96ohms);
                        if (assload11 != null)
                        {
                            if (asr906ohms != null)
                            {
                                m_ObjComm.objhelper.ValidateCEbetweenLoad(testCE11to96, qiTestMsgs, assload11, asr906ohms);
                            }
                            else
                            {
                                testCE11to96.UpdateTestDesc("Load 9.6ohms was not applied", -1);
                                testCE11to96.UpdateTestResult(TestResult.Error);
                            }
                        }
                        else
                        {
                            testCE11to96.UpdateTestDesc("Load 11ohms was not applied", -1);
                            testCE11to96.UpdateTestResult(TestResult.Error);
                        }
                        //Add validation tests to subtest Object

                        testobj.AddTest(testCEBefore192);
                        // The transition subtests are added only after all load subtests, in
                        // ladder order from 192-to-96 through 11-to-9.6.
                        testobj.AddTest(testCE192to96);
                        testobj.AddTest(testCE96to82);
                        testobj.AddTest(testCE82to42);
                        testobj.AddTest(testCE42to27);
                        testobj.AddTest(testCE27to20);
                        testobj.AddTest(testCE20to16);
                        testobj.AddTest(testCE16to13);
                        testobj.AddTest(testCE13to11);
                        testobj.AddTest(testCE11to96);

                        // The settled-control-error and voltage checks depend on the 9.6 ohm
                        // assertion, because its start time bounds the search.
                        if (asr906ohms != null)
                        {
                            // Takes control error packets that start after the 9.6 ohm assertion
                            // and before the last stop time of the window. Last() cannot throw
                            // here because the window was checked to be non-empty.
                            List<QIMsg> allapprirateMSGs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QiParast && x.dStartTime > asr906ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList<QIMsg>().FindAll(y => y.msgType == MsgType.QI_Control_Error);
                            // Fewer than 10 control error packets after the final load fails the
                            // check outright, without calling the sequence helper.
                            if (allapprirateMSGs.Count >= 10)
                            {
                                // Asks the helper for a sequence of up to 10 consecutive control
                                // errors whose values are -1, 0 or +1. Null or a shorter list both
                                // count as failure.
                                List<QIMsg> _matchSeqMsgs = m_ObjComm.objhelper.GetMaxConsitiveCEVal(allapprirateMSGs, 10, new List<double> { -1, 0, 1 });
                                if (_matchSeqMsgs != null)
                                {
                                    if (_matchSeqMsgs.Count >= 10)
                                    {
                                        testCEAfter96.UpdateTestDesc("Tester sent Sequence of Control Error packets with 0, -1, +1 sent after applying 9.6ohm", -1);
                                        testCEAfter96.UpdateTestResult(TestResult.PASS);
                                        double dAvgVrectFinal = 0;
                                        if (asr906ohms != null)
                                        {
                                            // The first packet of the matched sequence sets the
                                            // sampling time for the rectified voltage.
                                            QIMsg msg = _matchSeqMsgs.First();
                                            if (msg != null)
                                            {
                                                // Samples 0.05 after that packet stops, averaged
                                                // over a span of 0.01. This short window measures
                                                // the voltage just after the control loop has
                                                // settled.
                                                dAvgVrectFinal = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, msg.dStopTime + 0.05, 0.01);
                                                // The band 11.4 to 12.6 is inclusive at both ends
                                                // and lies 0.6 either side of 12. A reading outside
                                                // it gives Error, not FAIL.
                                                if (dAvgVrectFinal >= 11.4 && dAvgVrectFinal <= 12.6)
                                                    ttestVr.UpdateTestResult(TestResult.PASS);
                                                else
                                                    ttestVr.UpdateTestResult(TestResult.Error);
                                                ttestVr.UpdateTestDesc("Measured voltage is " + StaticHelpers.FormatVolt(dAvgVrectFinal, Units.MILLI, 3) + " ,at " + StaticHelpers.FormatTime(msg.dStopTime + 0.05, Units.MILLI) + " Limits[11.4v ~ 12.6v]", -1);
                                                double dSamplingtime = msg.dStopTime + 0.05;
                                                // Start and stop are both the sampling instant, so
                                                // the report points at one moment rather than a
                                                // range.
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(ttestVr, msg.GlobalPktIndex, dSamplingtime, dSamplingtime);
                                                // The value is stored as the plain double string,
                                                // tagged with the mV_ unit.
                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (dSamplingtime.ToString()), (dAvgVrectFinal.ToString()), Measurement_Unit.mV_, "None"));
                                            }
                                            else
                                            {
                                                ttestVr.UpdateTestDesc("BSUT could not regulate voltage at Final load", -1);
                                                ttestVr.UpdateTestResult(TestResult.Error);
                                            }
                                            // The Vr subtest is added only on this path. When the
                                            // control error sequence is not found, no Vr subtest
                                            // appears in the result at all.
                                            testobj.AddTest(ttestVr);
                                        }
                                    }
                                    else
                                    {
                                        // The same FAIL text is used for the three failure routes:
                                        // a short sequence, a null sequence, or fewer than 10
                                        // control error packets.
                                        testCEAfter96.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 9.6ohm", -1);
                                        testCEAfter96.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                else
                                {
                                    testCEAfter96.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 9.6ohm", -1);
                                    testCEAfter96.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                testCEAfter96.UpdateTestDesc("Tester failed to send 10 Control Error packets with 0, -1, +1 after applying 9.6ohm", -1);
                                testCEAfter96.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        else
                        {
                            // Without the 9.6 ohm assertion, neither the sequence nor the voltage
                            // can be checked, so only this FAIL subtest is added.
                            testCEAfter96.UpdateTestDesc("Tester failed to apply 9.6ohm", -1);
                            testCEAfter96.UpdateTestResult(TestResult.FAIL);
                        }
                        // Added last, after the transition checks and the optional Vr subtest.
                        testobj.AddTest(testCEAfter96);
                    }
                    else
                    {
                        // An empty window skips the whole ladder. Only the 9.6 ohm subtest is
                        // reported, as Error, after the communication subtest already added.
                        ttestrload96ohms.UpdateTestResult(TestResult.Error);
                        ttestrload96ohms.UpdateTestDesc("BSUT removed power signal before applying final 9.6 ohms load", -1);
                        testobj.AddTest(ttestrload96ohms);
                    }

                }
                else // BSUT is not power transfer PTC 
                {
                    // ttestmSUT was already added when the communication gate passed. This branch
                    // changes its result to Error and adds it again.
                    ttestmSUT.UpdateTestResult(TestResult.Error);
                    ttestmSUT.UpdateTestDesc("BSUT could not enter into Power transfer phase, Verify the setup and re-run", -1);
                    testobj.AddTest(ttestmSUT);
                }
            }
            else//BSUT not pinging tester or not able to regulate 12V
            {
                // Communication failure stops all further checks, so the result holds just this
                // one subtest.
                ttestmSUT.UpdateTestResult(TestResult.Error);
                ttestmSUT.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 12V ", -1);
                testobj.AddTest(ttestmSUT);
            }

            return val;
        }



        /// <summary>
        /// Returns every captured message from the start of the power transfer phase that follows
        /// the final load assertion and lasts long enough. It returns an empty list when the
        /// assertion or a qualifying phase is missing.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload,double dmonitortime)
        {
            List<iMsg> lf = new List<iMsg>();
            int startpktindex = 0;
            // Searches all firmware assertions for Endload reached from 11 ohms. The assertion's
            // packet index is the anchor that the phase must extend past.
            AssersionMsg assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.Resistor, 11);
            if (assStartmsg != null)
            {
                // Phases are scanned in capture order, and the break below keeps the first one
                // that qualifies.
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.QI_PowerTransfer)
                    {
                        // A phase qualifies only if it holds a QI message with a packet index
                        // greater than the assertion's, so the phase continues past the final
                        // load.
                        QIMsg msgP = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);//check if this phase contains the message to validate
                        if (msgP != null)
                        {
                            // Span of the phase from its first message start to its last message
                            // stop. Both ends exist because Find just returned a message from this
                            // list.
                            double dmonitorPtime = QiPktData.QIPhaseControl[i].qIMsgs.Last().dStopTime - QiPktData.QIPhaseControl[i].qIMsgs.First().dStartTime;
                            // Allows 10 percent short of the requested time: for 30 the span must
                            // be at least 30 - 3 = 27.
                            if (dmonitorPtime >= dmonitortime-(dmonitortime*.1))
                            {
                                // The window begins at the phase's first packet, so it also
                                // includes packets from before the final load assertion that
                                // belong to the same phase.
                                startpktindex = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                                break;
                            }
                        }
                    }
                }
                // startpktindex stays 0 when no phase qualifies, and messages are collected only
                // for a positive index.
                if (startpktindex > 0)
                {
                    // Copies messages of every category at or after the start index, through to
                    // the end of the capture. Callers filter by category and time.
                    for (int i = 0; i < QiPktData.allmgs.Count; i++)
                    {
                        if (QiPktData.allmgs[i].GlobalPktIndex >= startpktindex)
                            lf.Add(QiPktData.allmgs[i]);
                    }
                }
            }
            // Empty when the assertion or phase was not found. ValidateSubtestEPP2 treats that as
            // power being removed before the final load.
            return lf;
        }

        /// <summary>
        /// Builds the status sequence that ExecuteTestcase waits for: first a control error showing
        /// communication, then the ten resistor loads in the same order that ValidateSubtestEPP2
        /// later looks for.
        /// </summary>
        public StatusMessage AddStatusMsgs_MP1B()
        {
            #region 5 CheckStatus
            List<StatusMessageElement> setstatus = new List<StatusMessageElement>();
            //Knowledge of ED
            StatusMessageElement setstaPing = new StatusMessageElement(MsgType.QI_Control_Error, false, 1);
            setstaPing.strReceivedExpData = "Tester established Communication with BSUT.";
            setstaPing.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            setstatus.Add(setstaPing);
            //Power transfer start
            StatusMessageElement setstastart192ohms = new StatusMessageElement(MsgType.QI_PropRect_Power, true, 2);
            setstastart192ohms.EloadinOhms = 192;
            setstastart192ohms.strReceivedExpData = "Tester draws Load of 192 ohms.";
            setstatus.Add(setstastart192ohms);

            // Order 3 expects 96 ohms; each next element lowers the load and raises the order by
            // one.
            StatusMessageElement setstat96ohms = new StatusMessageElement(MsgType.QI_PropRect_Power, true, 3);
            setstat96ohms.EloadinOhms = 96;
            setstat96ohms.strReceivedExpData = "Tester draws Load of 96 ohms.";
            setstatus.Add(setstat96ohms);

            StatusMessageElement setsta82ohms = new StatusMessageElement(MsgType.QI_PropRect_Power, true, 4);
            setsta82ohms.EloadinOhms = 82;
            setsta82ohms.strReceivedExpData = "Tester draws Load of 82 ohms.";
            setstatus.Add(setsta82ohms);

            StatusMessageElement setsta42ohms = new StatusMessageElement(MsgType.QI_PropRect_Power, true, 5);
            setsta42ohms.EloadinOhms = 42;
            setsta42ohms.strReceivedExpData = "Tester draws Load of 42 ohms.";
            setstatus.Add(setsta42ohms);

            StatusMessageElement setsta27ohms = new StatusMessageElement(MsgType.QI_PropRect_Power, true, 6);
            setsta27ohms.EloadinOhms = 27;
            setsta27ohms.strReceivedExpData = "Tester draws Load of 27 ohms.";
            setstatus.Add(setsta27ohms);

            StatusMessageElement setsta20ohms = new StatusMessageElement(MsgType.QI_PropRect_Power, true, 7);
            setsta20ohms.EloadinOhms = 20;
            setsta20ohms.strReceivedExpData = "Tester draws Load of 20 ohms.";
            setstatus.Add(setsta20ohms);

            StatusMessageElement setsta16ohms = new StatusMessageElement(MsgType.QI_PropRect_Power, true, 8);
            setsta16ohms.EloadinOhms = 16;
            setsta16ohms.strReceivedExpData = "Tester draws Load of 16 ohms.";
            setstatus.Add(setsta16ohms);

            StatusMessageElement setsta13ohms = new StatusMessageElement(MsgType.QI_PropRect_Power, true, 9);
            setsta13ohms.EloadinOhms = 13;
            setsta13ohms.strReceivedExpData = "Tester draws Load of 13 ohms.";
            setstatus.Add(setsta13ohms);

            // Order 10 expects 11 ohms, the previous load that the final-load lookups in this
            // class pass.
            StatusMessageElement setsta11ohms = new StatusMessageElement(MsgType.QI_PropRect_Power, true, 10);
            setsta11ohms.EloadinOhms = 11;
            setsta11ohms.strReceivedExpData = "Tester draws Load of 11 ohms.";
            setstatus.Add(setsta11ohms);

            // Last element, order 11, for the 9.6 ohm final load.
            StatusMessageElement sta96ohmEndload = new StatusMessageElement(MsgType.QI_PropRect_Power, true, 11);
            sta96ohmEndload.EloadinOhms = 9.6;
            sta96ohmEndload.strReceivedExpData = "Tester draws Load of 9.6 ohms, Monitor power signal for 120S.";
            setstatus.Add(sta96ohmEndload);

            #endregion
            // The second argument, 11, equals the number of elements added to setstatus above.
            return new StatusMessage(setstatus, 11);
        }
    }
}
