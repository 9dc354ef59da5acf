/*
 * Runs a foreign-object heating test in which the operator places an aluminium foil sample with a
 * receiver coil on the base station, and the tester holds power transfer while the peak thermomux
 * temperature is tracked. ExecuteTestcase enables temperature streaming and calls RunFOD, which
 * repeatedly calls RunFODtestCase. If the transmitter removed power early, RunFOD retries with a
 * lower maximum load after a cool-down prompt. Otherwise it judges the highest recorded run
 * temperature against the limit. The run counter icount and the per-run temperature dictionary
 * itempvalues are shared across these calls, and ValidateTest later renames the last capture that
 * RunFODtestCase produced.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using static System.Collections.Specialized.BitVector32;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// The instance carries icount and itempvalues between calls, so each RunFODtestCase call gets
    /// its own capture name and its own temperature entry.
    /// </summary>
    public class TD_5_4_3_1_Test_25d_First_Part : iTestCase
    {
        //Properties
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        /// <summary>
        /// Must be set before ExecuteTestcase, which reads TestResultObject from it, and before
        /// RunFODtestCase, which uses TestId for capture names.
        /// </summary>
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

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Run number, incremented at the start of every RunFODtestCase call; ExecuteTestcase does
        /// not reset it, so run numbers keep increasing across calls on the same instance.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to 0 here and in ExecuteTestcase, then passed unchanged into both
        /// waitforvalidMsgsFOD calls.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Maps run number to the peak temperature read after that run; entries are not cleared by
        /// ExecuteTestcase, so earlier runs on this instance also count toward the maximum.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        public TD_5_4_3_1_Test_25d_First_Part()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        //Functions
        #region Run_FirstpARTtestCase

        /// <summary>
        /// Execute the test case based on the enabled   
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            iFWmsgCount = 0;
            // Must come before RunFOD, because RunFODtestCase only performs the power transfer
            // when both TemperatureStreamEnable and TemperatureDataEnabled are true; otherwise the
            // run ends as INCOMPLETE.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;

            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);


            // The probe wiring prompt above is shown even when the test is not selected; the foil
            // run itself happens only for a selected test.
            if (testCase.TestResultObject.m_IsSelected)
            {
                if (CommonHelper.ForceStoptestCase) return false;
                dr = FWAppObj.FWHost.ShowMessage("Please place FOD Aluminium Foil (FOD#3) on Base Station then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (dr == DialogResult.OK)
                {
                    // Cleared because RunFODtestCase returns false immediately while
                    // IsSkip_testCase is set, which RunFOD would report as missing thermomux data.
                    CommonHelper.IsSkip_testCase = false;
                    // First run uses a 1000 mA maximum load and an 80 °C pass limit.
                    RunFOD(1000, testCase.TestResultObject,80);
                }
            }

            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            // When the frequency control card property is set, the electronic load is put back
            // into constant-current mode after the test.
            dynamic fqc = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FreqControlCardEnabled);
            if (fqc) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.CurrentConstant);
            return result;
        }
        /// <summary>
        /// Loops one power transfer per iteration until a verdict is written. A short run (duration
        /// above 0 and below 550) whose cut-off current is above 50 asks for cool-down and retries
        /// at the cut-off minus 50. For example, a cut-off at 700 gives a next maximum of 650, and
        /// a cut-off at 80 gives 30, which is raised to the 50 floor. Any other outcome judges the
        /// peak temperature and returns.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult,int maxtemp)
        {
            bool result = false;

            try
            {

                while (true)
                {
                    double TestDuration = 0;
                    double detachCurrent = 0;
                    // A false return means the run was force-stopped, skipped, or had no
                    // temperature data, and it is reported as INCOMPLETE.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // Force stop is checked first, so it takes precedence over the
                        // over-temperature and digital ping flags.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        // The shared flag is cleared before returning so the next test does not
                        // inherit it.
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);                           
                            qITestResult.UpdateTestDesc("Tester Force stopped Testcase due to reading high temperature ("+ FWAppObj.FWHost.RTDataManager.MaxTemperatureValue+ "°C)");
                            return false;
                        }
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        // A TestDuration of 0, meaning the needed assertion messages were not
                        // found, skips the retry path and goes straight to judging temperature.
                        if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult dialogResult = DialogResult.None;
                            // Cut-offs at or below 50 skip the cool-down prompt. This includes the
                            // -1 that RunFODtestCase sets when the last load entry was in
                            // constant-current mode.
                            if (detachCurrent > 50)
                                dialogResult = CoolDownFOD(detachCurrent);
                            else
                                dialogResult = DialogResult.OK;

                            if (dialogResult == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // itempvalues is not empty here, since RunFODtestCase adds an
                                    // entry before it returns true.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number in the text comes from the first
                                        // dictionary entry whose value equals the peak.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    // The peak temperature is recorded as a measurement whether
                                    // the run passed or failed.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.C, "None"));
                                    return result;
                                }

                                else
                                {
                                    // The retry is lowered by 50 below the current at which power
                                    // was removed; the 50 floor matches the minimum load that
                                    // RunFODtestCase configures.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA <= 50) dmaxcurrent_mA = 50;
                                    continue;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test without another
                                // run.
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return result;
                            }
                        }
                        else
                        {
                            // This branch compares against maxtemp, the same limit that the
                            // description text quotes.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.C, "None"));
                            return result;
                        }

                    }
                    else
                    {
                        // The loop ends here, so the verdict stays INCOMPLETE.
                        qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the method still returns the value of result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return result;
        }


        /// <summary>
        /// Execute the test case procedure 
        /// <para>Start_Service of test case</para>
        /// <para>Start_ELoad</para>
        /// <para>Trigger Power transfer </para>
        /// <para>Stop_ELoad</para>
        /// <para>Stop_Service</para>
        /// </summary>
        /// <returns>Returns the Executed status</returns>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent,int maxTemp)
        {
            // Doubles as the return value; it becomes true only when the temperature branch below
            // runs.
            bool enableForceAbort = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so a stopped or skipped call still uses up a
            // run number.
            icount++;

            if (CommonHelper.ForceStoptestCase) { return false; }
            if (CommonHelper.IsSkip_testCase) { return false; }


            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, "FOD test case : " + "Start" + ": Max current: " + dmaxcurrent_mA.ToString() + " mA");

            // Electrical channels streamed into the capture for this run; temperature is tracked
            // separately through RTDataManager.
            var DataStrmTestVars = new List<MeasurementChannels> // Data streaming-  Measurement channels to be streamed.
                        {
                            MeasurementChannels.RX_Coil_Voltage,
                            MeasurementChannels.RX_Coil_Current,
                            MeasurementChannels.TX_Coil_Voltage,
                            MeasurementChannels.TX_Coil_Current,
                            MeasurementChannels.Power_Tx,
                            MeasurementChannels.Power_Rx,

                         };
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            //3.	Start_Service: Initalize CSV file for the current test case and initiates data logging thread.
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), DataStrmTestVars, true, 495);

            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                enableForceAbort = true;

                // Setup order: the coil is removed, the previous test is cleared, then the coil,
                // RPP, rectified voltage and the load limits are configured before the test starts
                // and the coil is placed.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.BSUT_TPR, true, true);
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                // The minimum load of 50 is the same floor RunFOD applies when it lowers the
                // maximum load.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);

                QIHelper.IsFODTestEnabled = true;
                // Both settings are made before StartTestCase so the FOD test mode and its 600 ms
                // duration apply to this run.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                //START TEST CASE
                ObjComm.StartTestCase((int)TestCase.HF_PPP, 1, CoilType.BSUT_TPR, false);

                //6.	Trigger Power Transfer those are defined
                m_ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                // Peak tracking stays on only between coil placement and the read at the end of
                // the run, so MaxTemperatureValue reflects this transfer.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // The first wait uses the status set from AddStatusMsgs_A, which expects an Adapt
                // message, to prompt coil adjustment until communication is established.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);

                // A second wait runs only if the last Qi message is still Adapt and no
                // load-implementation issue, overheat, or max-temperature stop occurred.
                if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Adapt && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.LoadImplementationIssue) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Overheat) == null && ModuleHelperTPR.fodReachedMaxTemp == false)
                {
                    List<QIMsg> Qms = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Adapt_Phase).LastOrDefault()?.qIMsgs;
                    // The elapsed time is the span of the last Adapt phase. For example, with a
                    // delay of 600 and a phase spanning 450, the second wait is 150 + 10. With no
                    // Adapt phase, the elapsed time is 0 and the wait is the full delay plus 10.
                    double TotalTime = Qms == null ? 0 : Qms.Last().dStopTime - Qms.First().dStartTime;
                    int iValue = 0;
                    if (TotalTime < ObjComm.QITimingParameters._10_MinutesDelay) { iValue = ObjComm.QITimingParameters._10_MinutesDelay - (int)TotalTime; }
                    ObjComm.waitforvalidMsgsFOD(10, iValue + 10, iFWmsgCount, null, maxTemp);
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double TempValu = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Stored under the run number, which is unique per call because icount was
                // incremented above.
                itempvalues.Add(icount, TempValu);
                AssersionMsg FODmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Overheat);
                AssersionMsg PowerSignal = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.NoErrors);
                // Power was removed by an overheat after power transfer started. The duration runs
                // from the end of the NoErrors message to the start of the Overheat message, and
                // the cut-off current is the EloadValue of the nearest earlier entry whose message
                // type is 4076.
                if (FODmsg != null && PowerSignal != null)
                {
                    TestDuration = FODmsg.dStartTime - PowerSignal.dStopTime;
                    for (int iCnt = FODmsg.iMsgInd - 1; iCnt > 0; iCnt--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[iCnt].msgType == 4076)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[iCnt].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // The default cut-off equals the configured maximum, so a short run without an
                    // overheat retries 50 lower.
                    detachCurrent = dmaxcurrent_mA;
                    if (PowerSignal != null)
                    {
                        // Without an overheat, the duration is measured from the start of the
                        // NoErrors message to the stop of the last Qi message.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - PowerSignal.dStartTime;

                        bool isentercCV = false;
                        for (int iCnt = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; iCnt > 0; iCnt--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[iCnt].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[iCnt].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[iCnt].eloadMode == EloadMode.CurrentConstant) isentercCV = true;
                                else isentercCV = false;
                                break;
                            }
                        }
                        // When the most recent 4076 entry was in constant-current mode, the
                        // cut-off becomes -1, so RunFOD judges temperature instead of retrying.
                        if (isentercCV) { detachCurrent = -1; dmaxcurrent_mA = -1; }
                    }
                }

            }
            else
            {
                // With temperature streaming or data unavailable, nothing is powered, and the
                // false return makes RunFOD report INCOMPLETE.
                detachCurrent = dmaxcurrent_mA;
                enableForceAbort = false;
            }

            CommonHelper.IsTestcasesavin = false;
            // Stop_Service runs on both paths, closing the capture that Start_Service opened under
            // the same name.
            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
            return enableForceAbort;
        }
        /// <summary>
        /// Enables the thermomux if temperature data is off, so the operator can watch the foil
        /// cool. Then it returns OK to retry or Cancel to abort the test in RunFOD.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {

            DialogResult dr = DialogResult.Cancel;

            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            dr = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            return dr;
        }

        /// <summary>
        /// Validate the test executed successufully or not 
        /// </summary>
        /// <returns>Retruns validated status</returns>
        public bool ValidateTest()
        {
            bool result = false;          

            try
            {
                // Renames the capture of the last run from TestId plus run number to the plain
                // TestId, so only the final run's capture carries the test's own name.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return result;
        }

        
        
                /// <summary>
                /// Builds a one-element expectation of an Adapt message, with the texts shown when
                /// communication is and is not established; only the first wait in RunFODtestCase
                /// uses it.
                /// </summary>
                public StatusMessage AddStatusMsgs_A()
                {
                    List<StatusMessageElement> StaMsgs_A = new List<StatusMessageElement>();

                            StatusMessageElement ReqIData_Msg = new StatusMessageElement(MsgType.Adapt, false, 1, MsgDecodedEnum.Unknown);
                                ReqIData_Msg.strReceivedExpData = "Tester established Communication with BSUT.";
                                ReqIData_Msg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
                            StaMsgs_A.Add(ReqIData_Msg);

                            StatusMessage QiMsgs_A = new StatusMessage(StaMsgs_A, 1);
                            return QiMsgs_A;
                }
        
        
        #endregion Run_FirstpArttestCase
    }
}
