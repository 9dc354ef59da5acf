/*
 * Runs a foreign-object heating test on a TPR#5 receiver coil, lowering the maximum load current
 * between runs until the transmitter stops cutting power early, then grades the hottest
 * foreign-object temperature against a limit. ExecuteTestcase prompts the operator for the
 * thermomux and spacer setup and hands off to RunFOD, which loops over RunFODtestCase calls. Each
 * run starts a capture named by the test id plus a run counter, configures the tester and waits on
 * the stream of Qi and assertion messages. It then reports a test duration and the load current at
 * which power was removed. Per-run maximum temperatures accumulate in itempvalues, and
 * ValidateTest later renames the last capture using the same counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTraTPR;
using TelroTra;
using LordeLix;
using QiDataResultsModel;
using static QiDataResultsModel.CommonHelper;
using System.Windows.Forms;
using PacketModuleLib;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_1_Test_25d_Second_Part : iTestCase
    {
        /// <summary>
        /// Run counter incremented at the start of every RunFODtestCase call; appended to the test
        /// id, it names each capture and keys itempvalues, so each run gets a distinct key and
        /// Dictionary.Add never sees a repeat.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to zero in the constructor and at the start of ExecuteTestcase, and passed
        /// unchanged to both message waits in RunFODtestCase.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Maximum temperature per run, keyed by icount; no method here clears it, so on a reused
        /// instance the grading in RunFOD also sees runs from earlier executions.
        /// </summary>
        Dictionary<int,double> itempvalues = new Dictionary<int, double>();
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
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
        public TD_5_4_3_1_Test_25d_Second_Part()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute TestCase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool success = false;
            iFWmsgCount = 0;
            // RunFODtestCase only proceeds when both TemperatureStreamEnable and
            // TemperatureDataEnabled are true, so streaming is switched on before any run and off
            // again afterwards.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            // If the test is not selected or a force stop is pending, no run happens and the
            // streaming flag is simply cleared again.
            if (testCase.TestResultObject.m_IsSelected)
            {
                if (ForceStoptestCase) return false;

                result = FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and FOD Aluminium Foil (FOD#3) then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (result == DialogResult.OK)
                {
                    // Cleared here because RunFODtestCase returns false immediately while
                    // IsSkip_testCase is set, which RunFOD would record as a thermomux data
                    // failure.
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                    // The first run starts with a 1000 mA maximum load and grades against an 80 °C
                    // limit.
                    RunFOD(1000, testCase.TestResultObject, 80);
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            // After the test, when the ETs_QiConfigFile property is true, the FOD load is set back
            // to the 2A_5W eload mode.
            if (AppFrameWork.FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ETs_QiConfigFile)) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.eload_2A_5W);
            // success is never assigned anything but false in this method; outcomes reach the
            // caller through TestResultObject instead.
            return success;
        }

        /// <summary>
        /// Run FOD Test Case
        /// </summary>
        /// <returns></returns>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult ,int maxtemp)
        {
            bool result = false;
            
            try
            {
                // Each pass runs one heating cycle; the loop repeats only when power was cut early
                // (TestDuration above 0 and below 550) at a detach current above 50 mA and the
                // operator confirms cool-down, with the maximum load lowered for the next pass.
                while (true)
                {
                    double TestDuration = 0;
                    double detachCurrent = 0;
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // Checks run in order: force stop, over-temperature, then digital ping
                        // retries; the latter two flags are static and are reset here so they do
                        // not carry into the next test.
                        if (ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.SKIPPED);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            return false;
                        }
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)", -1);
                            return false;
                        }
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.DigitalPingRetry_Exceeded);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return false;
                        }
                        if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult res = DialogResult.None;
                            // Above 50 mA the FOD must cool before a retry, so the operator
                            // confirms through CoolDownFOD; at or below 50 mA the temperatures are
                            // graded directly. A detach current of -1, set by RunFODtestCase for a
                            // disconnect during eload programming, also lands in this grading
                            // path.
                            if (detachCurrent > 50) res = CoolDownFOD(detachCurrent);
                            else res = DialogResult.OK;
                            if (res == System.Windows.Forms.DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // itempvalues cannot be empty here because RunFODtestCase
                                    // returned true and so added this run's maximum; the grade
                                    // uses the highest value over all recorded runs and reports
                                    // the first run key holding it, and a value equal to maxtemp
                                    // counts as a pass.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run"+ itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() +  ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", String.Empty, dmaxtemp.ToString(), Measurement_Unit.Celsius, "None"));
                                    return result;
                                }
                                // Sets the next limit 50 mA below the current at which power was
                                // removed, never lower than 50: a detach at 430 mA gives 380 mA
                                // next, while one at 90 mA gives 40, which is raised to 50.
                                dmaxcurrent_mA = (int)(detachCurrent - 50);
                                if (dmaxcurrent_mA <= 50) dmaxcurrent_mA = 50;
                            }
                            else
                            {
                                // Cancel in CoolDownFOD ends the loop with a skipped result.
                                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                                qITestResult.UpdateTestDesc("Test aborted !", -1);
                                return result;
                            }
                        }
                        else
                        {
                            // Reached when no early cut-off was measured, i.e. TestDuration is 0
                            // or at least 550, for example when no connection-loss assertion
                            // arrived and TestDuration stayed 0.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", String.Empty, dmaxtemp.ToString(), Measurement_Unit.Celsius, "None"));
                            return result;
                        }
                    }
                    else
                    {
                        // RunFODtestCase returns false when temperature data is unavailable, and
                        // also on force stop or skip.
                        qITestResult.UpdateTestResult(TestResult.DigitalPingRetry_Exceeded);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }
                }
                
            }
            catch (Exception e)
            {
                // Exceptions are logged and false is returned; the result object keeps whatever
                // was last written to it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e?.ToString());
            }
            return result;
        }

        /// <summary>
        /// Run FOD Test Case
        /// </summary>
        /// <returns></returns>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool result = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so a stopped or skipped call still consumes a
            // run number.
            icount++;
            // These returns happen before Start_Service, so no capture has been started that would
            // need stopping.
            if (ForceStoptestCase) return false;
            if (IsSkip_testCase) return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<MeasurementChannels> lstValidChan = new List<MeasurementChannels>()
            {
                MeasurementChannels.ReceivedACCurrent,
                MeasurementChannels.ReceivedACVoltage,
                MeasurementChannels.ReceivedDCCurrent,
                MeasurementChannels.ReceivedDCVoltage,
                MeasurementChannels.EloadVoltage,
                MeasurementChannels.EloadCurrent
            };
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            // The capture name is the test id plus the run number, e.g. run 3 of test X is "X3";
            // Stop_Service at the end and ValidateTest use the same name.
            ObjComm.Start_Service(this.testCase.TestId + icount.ToString(), lstValidChan, true, 495);
            // Without both temperature flags nothing is configured, and the run reports false with
            // detachCurrent equal to the requested maximum.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                result = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                // Order of setup: clear prior state, select TPR_5, then configure RPP, rectified
                // voltage and a load window from 50 mA up to dmaxcurrent_mA, all before
                // StartTestCase.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                System.Threading.Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_5, true, true);
                System.Threading.Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600; // Condition to know when wireless power receiver has transitioned from an oveheated condition to a normal condition.
                //  Run test case
                ObjComm.StartTestCase(29, 1, CoilType.TPR_5);
                m_ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                // Maximum tracking is enabled only after the coil and FOD are placed and disabled
                // right after the waits, so MaxTemperatureValue covers the powered phase of this
                // run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait uses the full window and the connected-to-transmitter expectation
                // from AddStatusMsgs_A.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // A second wait only happens when the session still looks healthy: the last Qi
                // message is TxInfoMsg, there is no error or timeout assertion, and the
                // over-temperature flag is not set.
                if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.TxInfoMsg && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ND_status_error) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ND_status_timeout) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // With no load-programming phase none of the window has passed yet, so the
                    // whole window is waited.
                    List<QIMsg> _emsg = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.eloadProgramming).LastOrDefault()?.qIMsgs;
                    // Example: if the last eload-programming phase spanned a third of the window,
                    // only the remaining two thirds plus 10 are waited.
                    double _edelayMs = _emsg == null ? 0 : _emsg.Last().dStopTime - _emsg.First().dStartTime;
                    int _reqDelay = 0;
                    if (_edelayMs < ObjComm.QITimingParameters._10_MinutesDelay) _reqDelay = ObjComm.QITimingParameters._10_MinutesDelay - (int)_edelayMs;
                    ObjComm.waitforvalidMsgsFOD(10, _reqDelay + 10, iFWmsgCount, null, maxTemp);

                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxtemp = AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, dmaxtemp);

                AssersionMsg Fod = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ND_status_timeout);
                AssersionMsg connectionlost = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.A_status_Connection_lost);
                // A timeout together with a connection-lost assertion means power was removed
                // mid-run: the duration runs from the end of the connection loss to the start of
                // the timeout, and the detach current comes from the nearest earlier RxFODMsg.
                if (Fod != null && connectionlost != null)
                {
                    TestDuration = Fod.dStartTime - connectionlost.dStopTime;
                    // Fod.iMsgInd is used as an index into FWAserMsgList; the scan stops before
                    // index 0, and if no RxFODMsg is found detachCurrent stays 0.
                    for (int i = Fod.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.RxFODMsg)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;// Eload value when wireless power receiver entered an overheated condition
                            break;
                        }
                    }
                }
                else
                {
                    // Default when no early cut-off pattern is found; with TestDuration left at 0,
                    // RunFOD goes straight to grading.
                    detachCurrent = dmaxcurrent_mA;
                    if (connectionlost != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - connectionlost.dStartTime;
                        bool isEloadProgram = false;
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.RxFODMsg)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;// Eload value when wireless power receiver entered an overheated condition
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.eload_2A_5W) isEloadProgram = true;
                                else isEloadProgram = false;
                                break;
                            }
                        }
                        // -1 is not above 50, so RunFOD grades the temperatures instead of
                        // stepping the load down again.
                        if (isEloadProgram) // means disconnection happened during eload programming 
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
            // Runs after either branch, so the capture started above is stopped even when
            // temperature data was missing.
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
            ObjComm.Stop_Service((this.testCase.TestId + icount.ToString()), null, false);
            return result;
        }

        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult res = DialogResult.Cancel;
            // Configures the thermomux when temperature data is not yet enabled, so temperatures
            // can be read during cool-down.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux();
            // The cut-off current is formatted with "#0.###", so 430.25 shows as "430.25"; OK lets
            // RunFOD continue with a lowered limit, while Cancel makes it record a skip.
            res = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " + "\n" + $"Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + System.Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return res;
        }

        /// <summary>
        /// Validate Test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                // Renames the last capture from its run-numbered name to the plain test id; icount
                // still holds the last run number, so this matches the name used by the final
                // RunFODtestCase call. The method returns false in every case.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e?.ToString());
            }
            return result;
        }

        public StatusMessage AddStatusMsgs_A()
        {
            // A single expectation: a TxInfoMsg decoding as connected to a single-coil
            // transmitter, with operator text for when it has arrived and for when it is still
            // missing.
            List<StatusMessageElement> status = new List<StatusMessageElement>();
            StatusMessageElement status10 = new StatusMessageElement(MsgType.TxInfoMsg, false, 1, MsgDecodedEnum.DispMsg_connectedtoTXUnitwithsinglecoil);
            status10.strReceivedExpData = "Tester established Communication with BSUT.";
            status10.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            status.Add(status10);
            return new StatusMessage(status, 1);
        }
    }
}
