/*
 * Runs a foreign-object heating check on a coil. The operator is asked to set up the probes and a
 * spacer, and then one or more powered sessions run through the tester, each with a maximum load
 * current. The peak temperature of each run is kept and graded against a limit. ExecuteTestcase
 * turns the temperature stream on, calls RunFOD, then turns the stream off again. RunFOD calls
 * RunFODtestCase in a loop. When a run's reported current is above 50 mA, it asks the operator to
 * cool the object via CoolDownFOD and retries at a lower current. The run counter and the per-run
 * temperatures live in instance fields, so they carry over between calls on the same object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    #region TD_5_4_3_1_Test_25d_Third_Part

    public class TD_5_4_3_1_Test_25d_Third_Part : iTestCase
    {
        #region Dataobjects

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties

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

        #endregion

        #region Constructors


        /// <summary>
        /// Run counter, incremented on every RunFODtestCase call. It is the key into itempvalues
        /// and the suffix of each capture name, and nothing here ever resets it.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to 0 before each execution and passed to waitforvalidMsgsFOD as the starting
        /// message count.
        /// </summary>
        private int iFWmsgCount;

        /// <summary>
        /// Maps run number to the peak temperature of that run. It is never cleared, so grading
        /// uses the maximum over every run this instance has made.
        /// </summary>
        private Dictionary<int,double> itempvalues = new Dictionary<int, double>();
        public TD_5_4_3_1_Test_25d_Third_Part()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Functions

        public bool ExecuteTestcase()
        {
            // Nothing in this method assigns status, so it returns false whatever RunFOD returns;
            // the verdict is written into TestResultObject instead.
            bool status = false;
            iFWmsgCount = 0;

            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;

            DialogResult result = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
            FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
            MessageBoxOptions.DefaultDesktopOnly, true);


            // The probe prompt above is shown either way, but the run itself only happens when
            // this case is selected.
            if (testCase.TestResultObject.m_IsSelected)
            {
                if (CommonHelper.ForceStoptestCase)
                    return false;

                result = FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#5 coil and FOD Aluminium Foil (FOD#3) then click Ok.",
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1,
                MessageBoxOptions.DefaultDesktopOnly, true);

                if (result == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and an 80 °C temperature limit.
                    RunFOD(1000, testCase.TestResultObject, 80);
                }
            }

            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            // When Dmax mode is enabled, the load is set back to constant power after the test.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.EnableDmaxMode))
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.ConstantPower);
            return status;
        }
        
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult,int maxtemp)
        {
            bool status = false;

            try
            {
            // Each pass makes one tester run. The loop leaves only by return; continue is used
            // only by the reduced-current retry.
            while (true)
            {

                double TestDuration = 0;
                double detachCurrent = 0;

                // This is true only when the temperature stream and thermomux data were both
                // enabled for the run.
                status = RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent,maxtemp);

                if (status)
                {
                    // The checks run in priority order: force stop first, then over-temperature,
                    // then digital ping retries. The two flags are cleared when they are handled.
                    if (CommonHelper.ForceStoptestCase)
                    {
                        qITestResult.UpdateTestResult(TestResult.Overridden_Fail);
                        qITestResult.UpdateTestDesc("unable to run complete Test case.");
                        return false;
                    }   
                    else if(ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        ModuleHelperTPR.fodReachedMaxTemp = false;
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                        return false;
                    }
                    else if (CommonHelper.DigitalPingMaxRetry)
                    {
                        CommonHelper.DigitalPingMaxRetry = false;
                        qITestResult.UpdateTestResult(TestResult.Error);
                        qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                        return false;
                    }
                    else if(TestDuration>0&&TestDuration <550)
                    {

                        DialogResult res = DialogResult.None;

                        // A current of 50 or less, including the -1 that RunFODtestCase sets for
                        // constant-power mode, needs no cool-down and goes straight to grading.
                        if (detachCurrent > 50)
                            res = CoolDownFOD(detachCurrent);

                        else if (detachCurrent <= 50)
                            res = DialogResult.OK;

                        if (res == DialogResult.OK)
                        {
                            if (detachCurrent <= 50)
                            {
                                // The set cannot be empty here, because the successful
                                // RunFODtestCase call has just added this run's peak.
                                double dmaxtemp = itempvalues.Values.Max();

                                if (dmaxtemp <= maxtemp)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    // PASS applies when the peak is equal to or below maxtemp.
                                    // FirstOrDefault reports the earliest run that reached this
                                    // peak.
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                }
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Degree_Celcius));


                                return status;
                            }
                            else
                            {
                                // The next run's maximum is 50 below the reported current, floored
                                // at 50. For example, 820.7 is cast to 820, giving 770 mA; a value
                                // of 90 gives 40, which is raised to 50.
                                dmaxcurrent_mA = (int)detachCurrent - 50;
                                if (!(dmaxcurrent_mA > 50))
                                    dmaxcurrent_mA = 50;
                                continue;
                            }
                        }
                        else
                        {
                            // Choosing Cancel on the cool-down prompt ends the test here without
                            // grading.
                            qITestResult.UpdateTestResult(TestResult.Overridden_Fail);
                            qITestResult.UpdateTestDesc("Test aborted !");
                            return status;
                        }
                    }
                    else
                    {
                        // Reached when the duration is 0 or at least 550, for example when no BSUT
                        // pass message was found.
                        double dmaxtemp = itempvalues.Values.Max();

                        // This branch checks against maxtemp, the same limit that the
                        // description prints.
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
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Degree_Celcius));

                        return status;
                    }
                }
                else
                {
                    // Any false return from RunFODtestCase lands here, including its force-stop
                    // and skip early returns, not only a thermomux failure.
                    qITestResult.UpdateTestResult(TestResult.Error);
                    qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                    return status;
                }
            }
            }        
            catch (System.Exception ex)
            {
                // On an exception, status keeps whatever value it last had and is returned after
                // logging.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return status;
        }

        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool status = false;
            TestDuration = 0;
            detachCurrent = 0;
            // The counter is incremented before the early returns, so a skipped run still uses up
            // a run number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;

            if (CommonHelper.IsSkip_testCase)
                return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString()+ " mA");

            
            List<MeasurementChannels> Channels = new List<MeasurementChannels>() { MeasurementChannels.CH_1, MeasurementChannels.CH_2, MeasurementChannels.CH_3, MeasurementChannels.CH_4, MeasurementChannels.Channel_RTemp1, MeasurementChannels.Channel_RTemp2 };

            // The data manager is reset before starting the capture, so the peak temperature read
            // later covers only this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // The capture name is TestId plus the run number. Stop_Service and ValidateTest use
            // the same name.
            ObjComm.Start_Service((testCase.TestId + icount.ToString()),Channels,  true, 495);
            
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {

                status = true;

                // The coil must be off the base station while the tester is configured below.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                // Configuration sequence before StartTestCase. The maximum load comes from the
                // caller, and the 50 mA minimum load matches the 50 mA floor RunFOD applies to
                // retries.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);//clear
                Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_Extended_FOD__Coil, true, true);
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1d);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1d);
                QIHelper.IsFODTestEnabled = true;
                // This sets the test time duration field on C3APILib_TPR to 600 before the test is
                // started.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase(29, 1, CoilType.TPR_Extended_FOD__Coil);

                m_ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                // Peak tracking is on only between coil placement and the read below, where it is
                // switched off before MaxTemperatureValue is taken.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Waits up to the ten-minute delay value for the status messages from
                // AddStatusMsgs_A, with maxTemp passed through.
                ObjComm.waitforvalidMsgsFOD(10,ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);

                // This covers a session that ended with End_Power_Transfer, with no ASER pass or
                // fail and no over-temperature. In that case the code waits out the rest of the
                // ten-minute window.
                if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.End_Power_Transfer && ObjComm.m_StrmSrv.FWAserMsgList.Find(x=> x.testStatus== TestStatus.ASER_Pass) == null && (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ASER_Fail) == null)&& !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    var pingPhases = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase).LastOrDefault()?.qIMsgs;

                    double timediff = pingPhases == null ? 0 : pingPhases.Last().dStopTime - pingPhases.First().dStartTime;
                    int WaitTime = 0;

                    // Example: with a delay value of 600 and a power transfer phase spanning 250,
                    // WaitTime is 350 and the wait call gets 360. If no phase was found, timediff
                    // is 0 and the full delay is used.
                    if (timediff < ObjComm.QITimingParameters._10_MinutesDelay)
                        WaitTime = ObjComm.QITimingParameters._10_MinutesDelay - (int)timediff;

                    ObjComm.waitforvalidMsgsFOD(10,WaitTime+10, iFWmsgCount, null, maxTemp);
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Keys never repeat, because icount was incremented at the start of this call.
                itempvalues.Add(icount, dmaxtemp);

                var faild = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ASER_Fail);
                var passmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.BSUT_Pass);

                // When there is both an ASER fail and a BSUT pass, the duration runs from the end
                // of the pass to the start of the fail. The current is taken from the nearest FOD
                // report before the fail. The backward scan stops before index 0, and if no report
                // is found the current stays 0, which RunFOD treats as the no-cool-down case.
                if (faild != null && passmsg != null)
                {
                    TestDuration = faild.dStartTime - passmsg.dStopTime;
                    for (int j = faild.iMsgInd - 1; j > 0; j--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[j].msgType == MsgType.EXT_BSUT_FOD_REPORT_0x4E)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[j].EloadValue;

                            break;
                        }
                    }

                }
                else
                {
                    // Without an ASER fail, the current defaults to the configured maximum.
                    // Without a BSUT pass, the duration also stays 0.
                    detachCurrent = dmaxcurrent_mA;
                    if (passmsg != null)
                    {
                        // The duration runs from the start of the BSUT pass to the stop of the
                        // last captured Qi message.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - passmsg.dStartTime;

                        bool eloadmodechange = false;
                        // The scan takes the latest FOD report in the list. It never examines
                        // index 0.
                        for (int j = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; j > 0; j--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[j].msgType == MsgType.EXT_BSUT_FOD_REPORT_0x4E)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[j].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[j].eloadMode== EloadMode.ConstantPower)
                                    eloadmodechange = true;
                                else
                                    eloadmodechange = false;
                                break;
                            }
                        }
                        // When the latest report shows constant-power mode, the current is set to
                        // -1, so RunFOD grades at once instead of retrying.
                        if (eloadmodechange)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }

            }
            else
            {
                // Without temperature data, nothing is started. The current mirrors the requested
                // maximum and the run reports false.
                detachCurrent = dmaxcurrent_mA;
                status = false;
            }
            CommonHelper.IsTestcasesavin = false;

            // The capture is stopped under the same name it was started with, whether or not the
            // run went ahead.
            ObjComm.Stop_Service((testCase.TestId + icount.ToString()),null, false);
            return status ;
        }

        public DialogResult CoolDownFOD(double cutOffCurrent)
        {

            DialogResult result = DialogResult.Cancel;
            // The thermomux is turned on before the prompt if temperature data is not already
            // enabled.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            // OK tells RunFOD to retry at a reduced current, and Cancel makes it abort the test.
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + $" mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case\r\n",
            FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            return result;
        }

        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                // Renames the last run's capture, which was named TestId plus the counter, to the
                // bare TestId. The method always returns false.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return status;
        }

        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> StatusMsgList = new List<StatusMessageElement>();

            // A single expected End_Power_Transfer element, with the texts shown when
            // communication is or is not established. It is wrapped in a StatusMessage together
            // with the value 1.
            StatusMessageElement statusMsgElmnt = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.ErrEventFordelayVerf);
            statusMsgElmnt.strReceivedExpData = $"Tester established Communication with BSUT.";
            statusMsgElmnt.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgList.Add(statusMsgElmnt);

           return new StatusMessage(StatusMsgList, 1);
        }
        #endregion
    }
    #endregion
}
