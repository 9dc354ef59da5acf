/*
 * Runs a foreign-object heating check on a non-extended-power transmitter and then validates the
 * captured Qi packet exchange. ExecuteTestcase prompts the operator and calls RunFOD. RunFOD
 * repeats RunFODtestCase, lowering the maximum load after each early power cut, until a run yields
 * a verdict, and judges the peak thermomux temperature. Each run opens and closes a capture named
 * by the test id plus a run counter. ValidateTest must follow ExecuteTestcase, since it renames
 * the last capture and checks the stored messages through ValidateTest1.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;
using JSONMapperEngine;
using System.Threading;
using Newtonsoft.Json;
using LordeLix;
using TelroTraTPR;
namespace QiDataModelTPR.Quavilor_PPDE_V1_1
{
    /// <summary>
    /// Test case object worked through ExecuteTestcase and then ValidateTest; its instance state
    /// carries the run counter, the per-run peak temperature and the captured messages between
    /// those two calls.
    /// </summary>
    public class TD_6_1_PP_TX_PREF_FOD_PP_TC1a : iTestCase
    {
        #region Variables...

        /// <summary>
        /// Backing field for testCase; holds the result object that both the execution path and the
        /// validation path write into.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null; 
        /// <summary>
        /// Tester communication object, fetched once in the constructor and used for operator
        /// prompts, load control, capture services and message queries.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        /// Captured message sets added after a completed run in ExecuteTestcase; ValidateTest
        /// checks only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Run counter, incremented on every RunFODtestCase call, even one that returns early. It
        /// is appended to the test id to name each capture and keys the temperature entry. Nothing
        /// shown resets it, so a second ExecuteTestcase on the same instance continues the
        /// numbering.
        /// </summary>
        int icount = 0;

        /// <summary>
        /// Passed as the message count to each waitforvalidMsgsFOD call; ExecuteTestcase sets it to
        /// zero before the first run.
        /// </summary>
        int iFWmsgCount = 0;

        /// <summary>
        /// Maps a run number to the peak temperature read during that run. RunFOD clears it before
        /// each run, so when a verdict is made it holds only the latest run's entry.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        #endregion

        #region Methods...

        public TD_6_1_PP_TX_PREF_FOD_PP_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool val = false;
            // Only non-extended-power profiles run the heating check. An extended profile gets a
            // PASS with a not-applicable note, which ValidateTest keeps because no capture is
            // stored and the result is already PASS.
            if (QIHelper._dutProfile == DutProfile.NON_EPP)
            {
                // Temperature streaming must be on before RunFODtestCase, which returns false
                // without it; it is switched off again once the run sequence ends.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;                
                QIHelper.IsFODTestEnabled = true;
                iFWmsgCount = 0;
                DialogResult dialogResult = DialogResult.None;
                dialogResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // An unselected test case skips the runs but still gets the stream switched off
                // below.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    dialogResult = FWAppObj.FWHost.ShowMessage("Please place TPR#PP1A coil at RFO#1 max position and then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    if (dialogResult == DialogResult.OK)
                    {
                        // Clearing the skip flag matters because RunFODtestCase returns false at
                        // once while it is set.
                        QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                        QITestResult qITest1 = new QITestResult("TD_6_1 : Verify FO Temperature", 1);
                        // Starts with a 1000 mA maximum load and a 60 °C temperature limit.
                        RunFOD(1000, qITest1, 60);
                        testCase.TestResultObject.AddTest(qITest1, true);
                        // Stores the updated messages so ValidateTest can analyse them later; this
                        // happens whatever verdict RunFOD reached.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoneSubTest, CoilType.piTC1_PP1A));
                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                // On a rerun the electronic load is put into step-current mode after the sequence.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TestCase_ReRun))
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.Step_Current);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Extended Power Profile BSUT's.");
            }
            return val;
        }

        public bool RunFOD(int dmaxcurrent_mA, QiDataResultsModel.QITestResult qITestResult, int maxtemp)
        {
            bool result = false;
            try
            {
                // Each pass is one physical run. The loop continues only after an early power cut
                // above 100 mA followed by an OK on the cool-down prompt; every other outcome
                // returns or breaks.
                while (true)
                {
                    double TestDuration = 0, detachCurrent = 0;
                    // Clearing here means the peak used for the verdict comes only from the run
                    // about to start.
                    itempvalues.Clear();
                    // A false return covers missing temperature data, and also a force-stop or
                    // skip flag that was already set before the run began.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // Force stop is checked before any temperature verdict, so a stopped run
                        // ends as a Warning even if a temperature was recorded.
                        if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Warning);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The shared flag is cleared so the next run or test case starts
                            // without the over-temperature state.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            return false;
                        }                                                
                        else if (TestDuration > 0 && TestDuration < 550)
                        {
                            // A positive duration under 550 is read as the transmitter removing
                            // power early during the load ramp. A zero means RunFODtestCase could
                            // not derive a duration, and that run is judged in the final else
                            // branch.
                            DialogResult dialogResult1 = DialogResult.None;
                            // The cool-down prompt is shown only when another run may follow;
                            // below 100 mA the result is decided at once. Exactly 100 mA still
                            // shows the prompt and is then decided without a new run.
                            if (detachCurrent >= 100)
                                dialogResult1 = CoolDownFOD(detachCurrent);
                            else
                                dialogResult1 = DialogResult.OK;
                            if (dialogResult1 == DialogResult.OK)
                            {
                                if (detachCurrent <= 100)
                                {
                                    // Max throws on an empty collection; RunFODtestCase always
                                    // adds an entry before returning true, so one value is present
                                    // here.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number shown is the key holding the peak, which
                                        // is the icount value of that run.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    return result;
                                }
                                // The next run's ceiling is 100 mA below the detach current,
                                // floored at 100 mA. For example, a cut at 750 mA gives 650 mA,
                                // and a cut at 180 mA gives 80, which is raised to 100.
                                dmaxcurrent_mA = (int)(detachCurrent - 100);
                                if (dmaxcurrent_mA <= 100)
                                    dmaxcurrent_mA = 100;
                            }
                            else
                            {
                                // Cancel on the cool-down prompt ends the sequence as a Warning.
                                qITestResult.UpdateTestResult(TestResult.Warning);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return result;
                            }
                        }
                        else
                        {
                            // A run without an early power cut is judged directly on its peak
                            // temperature, with no further runs.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            return result;
                        }
                    }
                    else
                    {
                        // No retry is made after missing thermomux data; the loop stops here.
                        qITestResult.UpdateTestResult(TestResult.Warning);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }

            }
            catch (Exception e)
            {
                // Exceptions from any run, including those that pass out of RunFODtestCase after
                // its capture is stopped, are only logged; the result keeps its last update.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> RunFOD()" + e);
            }
            return result;
        }

        /// <summary>
        /// Performs one physical run at the given maximum load. The out values report how long
        /// power lasted after the constant-load phase and the load current at which power was
        /// removed. Returns true only when temperature data are available and the run was carried
        /// out.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool result = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early exits, so a skipped call also consumes a run number.
            icount = icount + 1;
            if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                return false;
            else if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informational, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            // Electrical channels streamed into the capture; the temperature comes separately
            // through RTDataManager.
            List<MeasurementChannels> lstchannels = new List<MeasurementChannels>()
            {
                MeasurementChannels.I_IN,
                MeasurementChannels.V_IN,
                MeasurementChannels.I_OUT,
                MeasurementChannels.V_OUT,
                MeasurementChannels.Button_Voltage,
                MeasurementChannels.Button_Voltage_Ratio,
            };

            // Reset before each capture is started; the service name ends with the run number, so
            // each run gets its own capture.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount, lstchannels, true);
            // The finally block stops the capture even when an exception escapes this run.
            try
            {
            // Needs both the stream flag set by ExecuteTestcase and live thermomux data. Otherwise
            // the run returns false, with the detach current equal to the requested maximum.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                result = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                // Sets up the run in this order: the coil is removed, the previous setup cleared,
                // the calibration coil selected, the load bounded between 100 mA and the requested
                // maximum, and max-temperature tracking enabled. Tracking is enabled before the
                // test starts so the recorded peak covers the whole run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                Thread.Sleep(30);
                
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.QiCalCoil1, true);
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(100);
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                // A static setting read by the tester API, set to 600 before every start.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.startTestCaseQuavilorPpdeV110(1, CoilType.QiCalCoil1, SectionID_PPDE_1_0.Tx_Generic, true, false, false);
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Waits up to the ten-minute delay, passing the connection-status entry from
                // AddStatusMsgs_A and the temperature limit.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, true);
                // True when the last Qi message is a CEofSig, neither detection timeout nor
                // detection success was asserted, and the temperature limit was not hit. In that
                // case power transfer was still running when the first wait ended.
                bool isFODTimingsIncreased = ((ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.CEofSig) &&
                                        (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.DetectionTimeOut) == null) &&
                                        (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.DetectionSuccess) == null) &&
                                        !ModuleHelperTPR.fodReachedMaxTemp);
                if (isFODTimingsIncreased)
                {
                    // Measures the last control-error phase from its first start to its last stop,
                    // then waits the rest of the ten-minute delay plus 10. With a delay of 600 and
                    // a span of 450 the second wait is 160; a span at or above the delay gives a
                    // wait of 10.
                    var fodStatusMsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.ControlErrorPhase).Last().qIMsgs;
                    var totalA = fodStatusMsgs.Last().dStopTime - fodStatusMsgs.First().dStartTime;
                    var duration = 0;
                    if (totalA < ObjComm.QITimingParameters._10_MinutesDelay)
                        duration = ObjComm.QITimingParameters._10_MinutesDelay - ((int)totalA);
                    ObjComm.waitforvalidMsgsFOD(10, duration + 10, iFWmsgCount, null, maxTemp, false);
                }
                // Tracking is stopped before the peak is read, so the stored value belongs to this
                // run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                var maxTempValue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Add would throw on a duplicate key; icount is new on every call, so the key
                // never repeats.
                itempvalues.Add(icount, maxTempValue);
                AssersionMsg assersionMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.DetectionSuccess);
                AssersionMsg assersionMsg1 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ConstantLoad);

                // With both assertions, the duration is the gap from the end of constant load to
                // detection success. The detach current is the load value of the assertion whose
                // index is one below detection success.
                if ((assersionMsg != null) && (assersionMsg1 != null))
                {
                    TestDuration = (assersionMsg.dStartTime - assersionMsg1.dStopTime);
                    detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.iMsgInd == (assersionMsg.iMsgInd - 1)).EloadValue;
                }
                else
                {
                    // Without detection success, the requested maximum is the default detach
                    // current.
                    detachCurrent = dmaxcurrent_mA;
                    if (assersionMsg1 != null)
                    {
                        // The duration runs from the start of constant load to the stop of the
                        // last Qi message, when any exist.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = (ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - assersionMsg1.dStartTime);
                        bool IsFODReachMaxCurrent = false;
                        // Scans from the newest assertion backward for the most recent
                        // step-current message and takes its load value. If that message is in
                        // step-current mode, the detach current becomes -1; RunFOD treats that as
                        // below 100 mA and decides without another run.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.TC1_Step_Current)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Step_Current)
                                    IsFODReachMaxCurrent = true;
                                else
                                    IsFODReachMaxCurrent = false;
                                break;
                            }
                        }
                        if (IsFODReachMaxCurrent)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                detachCurrent = dmaxcurrent_mA;
                result = false;
            }
            }
            finally
            {
                // Clears the shared saving flag and stops the capture under the name used at
                // start, whatever path the run took.
                QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
                ObjComm.Stop_Service(testCase.TestId + icount, null, false);
            }
            return result;

        }

        /// <summary>
        /// Asks the operator to let the foreign object cool before the next run; OK lets RunFOD
        /// continue and Cancel aborts it. Thermomux is switched on first if temperature data are
        /// off. The current uses the format #0.###, so 612.5 mA shows as 612.5 and 650 as 650.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return result;
        }

        /// <summary>
        /// Renames the last run's capture to the plain test id. It must therefore run after
        /// ExecuteTestcase, while icount still holds the final run number.
        /// </summary>
        public bool ValidateTest()
        {
            bool IsSummaryvalidation = false;

            try
            {

                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount, testObj.TestId);

                // With stored messages, the detailed checks are added as subtests, and then the
                // current overall result is applied again through UpdateTestResult.
                if (qIvalidationhelpers.Count > 0)
                {
                    IsSummaryvalidation = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Without stored messages, a non-PASS result becomes a Warning; an
                    // extended-profile PASS is left unchanged.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
            }

            return IsSummaryvalidation;
        }

        #region Validation

        /// <summary>
        /// Checks the captured control-error phase through up to seven subtests added to qITest.
        /// Each later check runs only when the message it starts from was found, so an early miss
        /// leaves the later subtests out. A missed packet count gives only a Warning and the chain
        /// goes on.
        /// </summary>
        public bool ValidateTest1(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QiDataResultsModel.QITestResult qITest_CE = new QiDataResultsModel.QITestResult("TD_6_1 : Regulate to 5V", 1);

                QiDataResultsModel.QITestResult qITest_100mA = new QiDataResultsModel.QITestResult("TD_6_1 : Switch load current to 100mA", 2);
                QiDataResultsModel.QITestResult qITest_Prop28 = new QiDataResultsModel.QITestResult("TD_6_1 : Verify 10 consequent control error packets", 3);
                QiDataResultsModel.QITestResult qITest_Prop2806 = new QiDataResultsModel.QITestResult("TD_6_1 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                QiDataResultsModel.QITestResult qITest_Prop28062C = new QiDataResultsModel.QITestResult("TD_6_1 : Verify 40 consequent control error packets", 5);
                QiDataResultsModel.QITestResult qITest_Prop28062Cvalue2C = new QiDataResultsModel.QITestResult("TD_6_1 : Verify PP_SET(0x28 0x06 0x2C)", 6);
                QiDataResultsModel.QITestResult qITest_VolRegulation10V = new QiDataResultsModel.QITestResult("TD_6_1 : Regulate to 10V", 7);

                // Looks up the control-error phase with the arguments 0 and 40. A null result adds
                // only the 5V regulation subtest, as a Warning.
                QIPhaseControl qIphase_CE = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ControlErrorPhase, 0, 40, MsgType.Control_Error);

                if (qIphase_CE != null)
                {
                    //VRvalidation
                    ObjComm.objhelper.validateVR(qITest_CE, qIphase_CE.qIMsgs, 5.0, 5);
                    qITest.AddTest(qITest_CE);
                    // Regulation was checked against 5.0 over the whole phase; only a PASS leads
                    // on to the load checks.
                    if (qITest_CE.TestResult == TestResult.PASS)
                    {
                        // The 100 mA search starts at the VloadDataStart assertion. An exact match
                        // is tried first, then any constant load between 98 and 102 mA.
                        var fwVloadIndex = qIvalidationhelper.FWassersionMsgs.FindIndex(x => x.msgType == MsgType.VloadDataStart);

                        var asr100mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 100, EloadMode.constant, fwVloadIndex);
                        if (asr100mA == null)
                            asr100mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 98, 102, EloadMode.constant, fwVloadIndex);

                        if (asr100mA != null)
                        {
                            qITest_100mA.UpdateTestResult(TestResult.PASS);
                            qITest_100mA.UpdateTestDesc("Tester applied 100mA load current at " + StaticHelpers.FormatTime(asr100mA.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_100mA, asr100mA.GlobalPktIndex, asr100mA.dStartTime, asr100mA.dStopTime);
                            qITest.AddTest(qITest_100mA);

                            //Prop28
                            var Prop28 = ObjComm.objhelper.GetExpectedQIMessage(qIphase_CE.qIMsgs, MsgType.Control_Error, MsgDecodedEnum.Error, 12);
                            // The control-error message matched above with the value 12 is the one
                            // reported as Request_PP_TX.
                            if (Prop28 != null)
                            {
                                // Counts CEofSig messages from the 100 mA load start up to
                                // Request_PP_TX; ten or more is a PASS.
                                var Prop28list = qIphase_CE.qIMsgs.FindAll(x => x.dStartTime >= asr100mA.dStartTime && x.dStartTime <= Prop28.dStartTime && x.msgType == MsgType.CEofSig);
                                if (Prop28list.Count >= 10)
                                {
                                    qITest_Prop28.UpdateTestResult(TestResult.PASS);
                                    qITest_Prop28.UpdateTestDesc("Tester sent 10 consequent control error packets");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Prop28, Prop28list.First().GlobalPktIndex, Prop28list.First().dStartTime, Prop28list.Last().dStopTime);
                                    
                                    qITest.AddTest(qITest_Prop28);
                                }
                                else
                                {
                                    qITest_Prop28.UpdateTestResult(TestResult.Warning);
                                    qITest_Prop28.UpdateTestDesc("Tester failed to send 10 consequent control error packets");
                                    qITest.AddTest(qITest_Prop28);
                                }

                                // Request_PP_TX passes whenever its message was found, regardless
                                // of the count above.
                                qITest_Prop2806.UpdateTestResult(TestResult.PASS);
                                qITest_Prop2806.UpdateTestDesc("Tester sent Request_PP_TX at " + StaticHelpers.FormatTime(Prop28.dStartTime));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Prop2806, Prop28.GlobalPktIndex, Prop28.dStartTime, Prop28.dStopTime);
                                qITest.AddTest(qITest_Prop2806);

                                // The control-error message matched with the value 6 is reported
                                // as PP_SET. The window for the 40-packet count runs from
                                // Request_PP_TX up to it.
                                var Prop28062C = ObjComm.objhelper.GetExpectedQIMessage(qIphase_CE.qIMsgs, MsgType.Control_Error, MsgDecodedEnum.Error, 6);
                                if (Prop28062C != null)
                                {
                                    var Prop28062Clist = qIphase_CE.qIMsgs.FindAll(x => x.dStartTime >= Prop28.dStartTime && x.dStartTime <= Prop28062C.dStartTime && x.msgType == MsgType.CEofSig);
                                    if (Prop28062Clist.Count >= 40)
                                    {
                                        qITest_Prop28062C.UpdateTestResult(TestResult.PASS);
                                        qITest_Prop28062C.UpdateTestDesc("Tester sent 40 consecutive control error packets");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Prop28062C, Prop28062Clist.First().GlobalPktIndex, Prop28062Clist.First().dStartTime, Prop28062Clist.Last().dStopTime);

                                        qITest.AddTest(qITest_Prop28062C);
                                    }
                                    else
                                    {
                                        qITest_Prop28062C.UpdateTestResult(TestResult.Warning);
                                        qITest_Prop28062C.UpdateTestDesc("Tester failed to send 40 consecutive control error packets");
                                        qITest.AddTest(qITest_Prop28062C);
                                    }

                                    qITest_Prop28062Cvalue2C.UpdateTestResult(TestResult.PASS);
                                    qITest_Prop28062Cvalue2C.UpdateTestDesc("Tester sent PP_SET at " + StaticHelpers.FormatTime(Prop28062C.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Prop28062Cvalue2C, Prop28062C.GlobalPktIndex, Prop28062C.dStartTime, Prop28062C.dStopTime);
                                    qITest.AddTest(qITest_Prop28062Cvalue2C);

                                    //VRvalidation
                                    ObjComm.objhelper.validateVR(qITest_VolRegulation10V, qIphase_CE.qIMsgs.FindAll(x => x.dStartTime >= Prop28062C.dStartTime && x.dStartTime <= qIphase_CE.qIMsgs.Last().dStartTime), 10.0, 5);
                                    // The regulation check against 10.0 covers the messages from
                                    // PP_SET to the last message of the phase.
                                    qITest.AddTest(qITest_VolRegulation10V);
                                }
                                else
                                {
                                    qITest_Prop28062Cvalue2C.UpdateTestResult(TestResult.Warning);
                                    qITest_Prop28062Cvalue2C.UpdateTestDesc("Tester failed to send PP_SET, verify the setup and rerun.");
                                    qITest.AddTest(qITest_Prop28062Cvalue2C);
                                }
                            }
                            else
                            {
                                qITest_Prop2806.UpdateTestResult(TestResult.Warning);
                                qITest_Prop2806.UpdateTestDesc("Tester failed to send Request_PP_TX, verify the setup and rerun.");
                                qITest.AddTest(qITest_Prop2806);
                            }
                        }
                        else
                        {
                            qITest_100mA.UpdateTestResult(TestResult.Warning);
                            qITest_100mA.UpdateTestDesc("Tester failed to apply 100mA load current, Verify the setup and rerun.");
                            qITest.AddTest(qITest_100mA);
                        }
                    }
                }
                else
                {
                    qITest_CE.UpdateTestDesc("Tester failed to send Request_PP_TX, Verify the setup and rerun.");
                    qITest_CE.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(qITest_CE);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }

            return result;

        }

        /// <summary>
        /// Builds the single connection-status entry passed to the first wait in RunFODtestCase. It
        /// expects one CEofSig message and carries the texts for the received and not-received
        /// cases.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> mesages = new List<StatusMessageElement>();
            StatusMessageElement ConnectionStatus_A = new StatusMessageElement(MsgType.CEofSig, false, 1, MsgDecodedEnum.CEofSig);
            ConnectionStatus_A.strReceivedExpData = "Tester established Communication with BSUT.";
            ConnectionStatus_A.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            mesages.Add(ConnectionStatus_A);

            return new StatusMessage(mesages, 1);
        }

        #endregion
        #endregion
    }
}
