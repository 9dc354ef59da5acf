/*
 * Runs a foreign-object heating test on a power transmitter: a metal object sits under a receiver
 * coil, and the test records how hot it gets. ExecuteTestcase prompts for the setup and calls
 * RunFOD. RunFOD calls RunFODtestCase in a loop, lowering the load current after each run in which
 * power was cut early, until a run finishes or the test stops. Each run records its peak
 * temperature in itempvalues under the run number icount, and RunFOD grades the result from the
 * largest of those values. Global flags in CommonHelper and ModuleHelperTPR let runs stop early
 * and are read between runs.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_1_Test_25a_Second_Part : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return this.m_ObjComm; } set { this.m_ObjComm = value; } }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// icount is incremented once per run and is never reset, so it gives each run a unique
        /// capture name (TestId + icount) and a unique key in itempvalues. iFWmsgCount is passed to
        /// every wait as the starting message count.
        /// </summary>
        private int icount = 0, iFWmsgCount=0;

        /// <summary>
        /// Maps the run number to the peak temperature seen in that run. Grading takes the maximum
        /// over all runs, not just the last one.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        public TD_5_4_3_1_Test_25a_Second_Part()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            iFWmsgCount = 0;
            // Temperature streaming must be on before RunFODtestCase checks
            // TemperatureStreamEnable, otherwise every run reports a thermomux failure. It is
            // switched off again after the test.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult Result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // A force-stop set before the test begins returns at once, without running
                // anything.
                if (CommonHelper.ForceStoptestCase) { return false; }

                Result = FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and FOD#1 then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

                if (Result == DialogResult.OK)
                {
                    // RunFODtestCase returns false while this skip flag is set, so it is cleared
                    // before the first run.
                    CommonHelper.IsSkip_testCase = false;

                    RunFOD(1000, testCase.TestResultObject, 60);
                    
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;

            // In automation mode, ControlFODtestCaseLoad is called once after the runs, whatever
            // the outcome.
            if ((bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AutomationMode))
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad();

            return bRetVal;
        }

        /// <summary>
        /// Repeats runs at a falling load current until a result is graded, the test is aborted or
        /// a run fails. Each outcome is written to qITestResult. maxtemp is the pass limit in °C
        /// used for the normal grade.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool bRetvalb = false;

            double TestDuration, detachCurrent;
            try
            {
                while (true)
                {
                    // The out values are reset each time round, so a run cannot leave stale values
                    // for the next check.
                    TestDuration = 0; detachCurrent = 0;

                    // Run the sub - test case
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // Evaluate the Tempearture or FOD override
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Testresult_NotFinished);

                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        else  if (ModuleHelperTPR.fodReachedMaxTemp == true)
                        {
                            // Reset the variable to false, so that next run is not affected
                            ModuleHelperTPR.fodReachedMaxTemp = false;

                            // The FOD reached the max. Allowed temperature
                            qITestResult.UpdateTestResult(TestResult.TESTRESULT_FAILED);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));

                            return false;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            // The retry flag is also static and is cleared here before the result
                            // is reported.
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Testresult_LegacyPowerIssue);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");

                            return false;
                        }
                        else
                        {
                            // A duration strictly between 0 and 550 leads to the cool-down and
                            // retry path. A duration of zero, a negative one or one of 550 or more
                            // is graded at once in the else branch.
                            if (TestDuration > 0 && TestDuration < 550)
                            {

                                DialogResult coolresult = DialogResult.None;
                                // A cool-down prompt is shown only when the detach current is
                                // above 50. At 50 or below, the code carries on as if OK had been
                                // clicked.
                                if (detachCurrent > 50)
                                    coolresult = CoolDownFOD(detachCurrent);
                                else
                                    coolresult = DialogResult.OK;

                                if (coolresult == DialogResult.OK)
                                {
                                    // A detach current of 50 or less (including the -1 that
                                    // RunFODtestCase can set) ends the loop with a grade from the
                                    // highest run temperature.
                                    if (detachCurrent <= 50)
                                    {
                                        // Done the full FOD test, 
                                        double dmaxtemp = itempvalues.Values.Max();

                                        if (dmaxtemp <= maxtemp)
                                        {
                                            qITestResult.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            qITestResult.UpdateTestResult(TestResult.TESTRESULT_FAILED);
                                        }

                                        // FirstOrDefault finds the first run whose peak equals the
                                        // overall maximum, so a tie reports the earlier run
                                        // number. The "##.###" format rounds 45.6789 to "45.679".
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + String.Format("{0:##.###}", dmaxtemp) + " °C in run" + itempvalues.FirstOrDefault(x=> x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                        
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Measurement_Temperature, "None"));
                                        return bRetvalb;
                                    }
                                    else
                                    {
                                        // The next run uses a load 50 below the current at which
                                        // power was cut. For example, a detach at 400 gives a next
                                        // run at 350. A detach at 90 gives 40, which the check
                                        // below raises to 50.
                                        dmaxcurrent_mA = (int)(detachCurrent - 50);
                                        if (dmaxcurrent_mA <= 50)
                                            dmaxcurrent_mA = 50;
                                    }
                                }
                                else
                                {
                                    // Clicking Cancel in the cool-down prompt ends the test as not
                                    // finished, without a temperature grade.
                                    qITestResult.UpdateTestResult(TestResult.Testresult_NotFinished);
                                    qITestResult.UpdateTestDesc("Test aborted !");

                                    return bRetvalb;
                                }
                            }
                            else
                            {
                                // This branch grades against a fixed 60, while the description
                                // still quotes maxtemp as the limit.
                                double dmaxtemp = itempvalues.Values.Max();

                                if (dmaxtemp <= 60)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.TESTRESULT_FAILED);
                                }

                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + String.Format("{0:##.###}", dmaxtemp) + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                               
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Measurement_Temperature, "None"));

                                return bRetvalb;
                            }
                        }
                    }
                    else
                    {
                        // RunFODtestCase returns false when temperature data is unavailable or a
                        // stop or skip flag is set. All of these cases are reported here as a
                        // setup problem.
                        qITestResult.UpdateTestResult(TestResult.Testresult_LegacyPowerIssue);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        // Error while reading the Thermomux or getting ADU
                        // Validation Failed.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                // Cleanup uses the same TestId + icount name as the run that was active when the
                // exception was thrown.
                ObjComm.Stop_Service(testCase.TestId + icount);
                qITestResult.UpdateTestResult(TestResult.Testresult_NotFinished);
                qITestResult.UpdateTestDesc("unable to run complete Test case.");
            }

            return bRetvalb;
        }

        /// <summary>
        /// Performs one run at the given maximum load and reports two values through the out
        /// parameters. TestDuration is taken from assertion timestamps, and detachCurrent is the
        /// load at the point the transmitter stopped. It returns true only when temperature
        /// streaming and temperature data are both enabled, so measurement and tester setup happen
        /// only in that case.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool bRetVal = false;

            TestDuration = 0;
            detachCurrent = 0;

            // The counter is incremented before the early exits, so a stopped or skipped call
            // still uses up a run number.
            icount++;

            if (CommonHelper.ForceStoptestCase) { return false;  }
            if (CommonHelper.IsSkip_testCase) { return false; }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            // Enable only required  measurement signals
            List<MeasurementChannels> mchannels = new List<MeasurementChannels>
                { MeasurementChannels.ThermoChannel1,
                    MeasurementChannels.ThermoChannel2,
                    MeasurementChannels.N03Iin_A,
                    MeasurementChannels.N04Iin_B,
                    MeasurementChannels.ThermoChannel3,
                    MeasurementChannels.VinOCP
                };

            // The data manager is reset before streaming starts, so the maximum temperature read
            // later belongs to this run alone.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            // The capture is named TestId + icount, so each run's stream can be told apart.
            // ValidateTest later renames the last one.
            ObjComm.Start_Service(testCase.TestId + icount, mchannels, true, 495);

            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bRetVal = true;

                // The coil must be off the base while the previous test is cleared and the coil
                // and load are configured. It is placed back only after StartTestCase.
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                // Clear any previous test case 
                 ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                System.Threading.Thread.Sleep(30);
                // Perform coil selection
                 ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_QI_1p4_Coil_5);
                System.Threading.Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);
                // The load ranges from the fixed minimum of 50 up to dmaxcurrent_mA, which RunFOD
                // lowers from run to run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA);
                
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50);

                // These are static settings that other code reads during the FOD test, so they
                // apply to the whole process, not only to this instance.
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;

                ObjComm.StartTestCase(29, 1, CoilType.TPR_QI_1p4_Coil_5, false, false, false);

                ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                // Maximum-temperature tracking is on only from coil placement until after the
                // waits. This makes MaxTemperatureValue reflect this run's power transfer.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // The first wait expects the rx24 Legacy_Request status built by AddStatusMsgs_A
                // and stops early if maxTemp is reached.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, false);
                // A second wait happens only when the last QI message is rx24, no intermediate or
                // failed assertion has arrived and the maximum temperature has not been reached.
                // This tops the power-transfer time up to the full ten-minute delay value.
                if ((ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.rx24 && ObjComm.m_StrmSrv.FWAserMsgList.Find(x=>x.testStatus == TestStatus.TestResult_Intermediate) == null &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TestResult_Failed) == null)
                    && ModuleHelperTPR.fodReachedMaxTemp == false)
                {
                    var lphasecontrol = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase).LastOrDefault();


                    var Power_Transfer = lphasecontrol?.qIMsgs.Last();

                    // Duration is the time from the first to the last message of the last
                    // power-transfer phase, or 0 if there is no such phase.
                    var duration = lphasecontrol == null ? 0 : Power_Transfer.dStopTime - lphasecontrol.qIMsgs.First().dStartTime;

                    int waittime = 0;

                    // The wait covers the remaining part of the delay, plus 10. For example, with
                    // a delay value of 600 and a duration of 450, the second wait is 160. If the
                    // duration already reaches the delay, the wait is just 10.
                    if(duration < ObjComm.QITimingParameters._10_MinutesDelay)
                        waittime = ObjComm.QITimingParameters._10_MinutesDelay - (int)duration;
                    ObjComm.waitforvalidMsgsFOD(10, waittime + 10, iFWmsgCount, null, maxTemp, false);
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxval = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

                // Add throws if the key already exists. This cannot happen here because icount is
                // incremented before every run.
                itempvalues.Add(icount, dmaxval);

                AssersionMsg FWAsserthrortlestart = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TestResult_Failed);
                AssersionMsg FWAssertthrottleend = ObjComm.m_StrmSrv.FWAserMsgList.Find(x=>x.testStatus == TestStatus.TestResult_PASS);

                // When both a failed and a pass assertion exist, TestDuration is the time from the
                // pass assertion's stop to the failed assertion's start. The detach current is
                // then taken from the nearest message of type 4076 before the failed assertion.
                if (FWAssertthrottleend != null  && FWAsserthrortlestart!=null)
                {
                    TestDuration = FWAsserthrortlestart.dStartTime - FWAssertthrottleend.dStopTime;

                    // The loop stops before index 0, so the first entry in the list is never
                    // checked.
                    for (int i = FWAsserthrortlestart.iMsgInd-1; i > 0; i--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // With no failed assertion, the detach current defaults to the full configured
                    // maximum. In RunFOD, a value above 50 then leads to the cool-down prompt and
                    // a lower-load retry.
                    detachCurrent = dmaxcurrent_mA;
                    if (FWAssertthrottleend != null)
                    {
                        // TestDuration here runs from the pass assertion's start to the stop time
                        // of the last QI message captured.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - FWAssertthrottleend.dStartTime;

                        bool txcontrolEPT = false;
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;

                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.EloadResistance)
                                    txcontrolEPT = true;
                                else
                                    txcontrolEPT = false;
                                break;
                            }
                        }

                        // When the latest type 4076 message was in resistance load mode,
                        // detachCurrent becomes -1. RunFOD treats that as 50 or less and grades
                        // the run without retrying.
                        if (txcontrolEPT)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }

            }
            else
            {
                // When temperature data is unavailable, the detach current is set to the requested
                // maximum and the run reports failure.
                detachCurrent = dmaxcurrent_mA;
                bRetVal = false;
            }
            CommonHelper.IsTestcasesavin = false;

            // The service is stopped even when the run failed its temperature check, so each
            // Start_Service is paired with a stop.
            ObjComm.Stop_Service(testCase.TestId + icount);

            return bRetVal;
        }
        /// <summary>
        /// Turns the thermomux on if temperature data is off, so the FOD can be watched while it
        /// cools. It then asks the operator to confirm that the FOD is back at ambient temperature.
        /// OK lets RunFOD retry at a lower load, and Cancel aborts the test.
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
        /// Renames the capture of the last run (TestId + icount) to plain TestId. Any exception is
        /// logged and not rethrown.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;

            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount, testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }


            return bRetVal;
        }

        /// <summary>
        /// Builds the expected-status list for the first wait: a single rx24 Legacy_Request entry,
        /// with one text for when it is received and one for when it is not.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> liststatusmgs_a = new List<StatusMessageElement>();
            StatusMessageElement statusmsgs_a_1 = new StatusMessageElement(
                MsgType.rx24, false, 1, MsgDecodedEnum.Legacy_Request, null);
            statusmsgs_a_1.strReceivedExpData = "Tester established Communication with BSUT.";
            statusmsgs_a_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            liststatusmgs_a.Add(statusmsgs_a_1);

            return new StatusMessage(liststatusmgs_a, 1);

        }
    }
}
