/*
 * Runs an EPP-only foreign object heating test: the tester loads the base station through a chosen
 * coil while a thermomux tracks the metal object's temperature, and the test passes only if the
 * hottest reading over all runs stays within the limit. ExecuteTestcase prompts the operator and
 * calls RunFOD, which repeats RunFODtestCase. Each run opens a capture service named from the test
 * id and the run counter icount, configures and starts the tester, waits for messages, and stores
 * the run's peak temperature in itempvalues. Verdicts and the temperature measurement are written
 * into the result object, not returned.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    /*
    /// <summary>
    /// when a non-functional metal object is placed on the Interface Surface and the Power Transmitter is unloaded,
    /// the metal object temperature at the end of the test case shall be less than Th max (where applicable).
    /// perform the mentioned test case only if QiHelper._dutProfile == DutProfile.EPP
    /// </summary> 
    */
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC3 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Peak object temperature per run, keyed by the icount value of that run; RunFOD judges
        /// the test on the largest value across all entries, not only the last run.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, including calls that
        /// return early; it names each capture service and keys itempvalues, so keys stay unique
        /// within one instance.
        /// </summary>
        private int icount = 0;
        private int iFWmsgCount = 0;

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

        // Constructor
        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        // Test Case Functionality
        public bool ExecuteTestcase()
        {
            bool ret = false;

            // Other DUT profiles are marked Undefined without touching the tester or the
            // temperature stream.
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // RunFODtestCase checks this flag together with TemperatureDataEnabled, and
                // reports no thermomux data if either is off, so it must be set before RunFOD.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;

                //Show popup for ambient
                DialogResult modalresult = FWAppObj.FWHost.ShowMessage(
                    "Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                   FWAppObj.FWHost.AppDisplayName,
                   MessageBoxButtons.OK,
                   MessageBoxIcon.Asterisk,
                   MessageBoxDefaultButton.Button1,
                   MessageBoxOptions.DefaultDesktopOnly,
                   true);
                // Only a selected test drives the hardware; an unselected one still gets the
                // stream switched off again below.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage(
                        "Please place TPR#7 on BSUT along with centered FOD and 5mm spacer in between.",
                         "",
                        "",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button1);
                    if (reply.ResponseButton == ResponseButton.OK)
                    {
                        // RunFODtestCase returns false while this flag is set, which RunFOD would
                        // report as a thermomux bench error, so it is cleared before the first
                        // run.
                        CommonHelper.IsSkip_testCase = false;
                        // Starts at a 1000 mA maximum load with a 60 °C limit on CoilC; RunFOD may
                        // lower the load on later runs.
                        RunFOD(1000, testCase.TestResultObject, 60, CoilType.CoilC);
                    }
                }
                // Streaming is switched off after RunFOD whatever its outcome; RunFOD catches its
                // own exceptions, so this line is reached.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;

                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DisableFODTestCases))
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.Max_Power);
                // Returns false on this path and the one below; the outcome is read from the test
                // result object.
                return ret;
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
                return ret;
            }

        }


        public bool ValidateTest()
        {
            bool valid = false;
            try
            {
                // Renames the last capture, made under the per-run name of the test id plus
                // icount, to the plain test id; valid stays false whether or not this succeeds.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount, testObj.TestId);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
                return valid;
            }

            return valid;

        }


        /// <param name="dmaxcurrent_mA">maximum load current in mA</param>
        /// <param name="qITestResult">testcase object</param>
        /// <param name="maxtemp">temperature limit in °C</param>
        /// <param name="coil">CoilType</param>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp, CoilType coil)
        {
            bool ret = false;
            try
            {
                // Each pass is one heating run; the loop only repeats when the transmitter cut
                // power early at a load above 400 mA and the operator confirms cool-down.
                while (true)
                {
                    // 550 is compared with the run duration RunFODtestCase computes from message
                    // timestamps; a positive duration below it means the transmitter removed power
                    // before the run finished.
                    double iTestDurationtime = 0, iTestDurationthreashold = 550, detachCurrent = 0;
                    if (RunFODtestCase(dmaxcurrent_mA, coil, out iTestDurationtime, out detachCurrent, maxtemp))
                    {
                        // Abort flags are checked in this order after each run, and the two error
                        // flags are reset so they do not affect the next test.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.CLOSED);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            return false;
                        }
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.BENCH_ERROR);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        if (iTestDurationtime > 0 && iTestDurationtime < iTestDurationthreashold)
                        {
                            DialogResult result = DialogResult.None;
                            // A cut-off at or below 400 mA needs no cool-down or retry; a detach
                            // current of -1, set when the last phase control was at Max_Power,
                            // also lands here.
                            if (detachCurrent > 400)
                                result = CoolDownFOD(detachCurrent);
                            else
                                result = DialogResult.OK;
                            if (result == DialogResult.OK)
                            {
                                if (detachCurrent <= 400)
                                {

                                    // Max over every run so far; itempvalues is never empty here
                                    // because RunFODtestCase adds an entry before returning true.
                                    var dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number shown is the first key holding the peak
                                        // value.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Degree_Cel));

                                    return ret;
                                }
                                else
                                {
                                    // Retries 50 mA under the cut-off, never below 400 mA: a
                                    // detach at 600 mA gives 550 mA next run, one at 430 mA gives
                                    // 380, clamped to 400.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA <= 400)
                                        dmaxcurrent_mA = 400;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down dialog ends the test without a
                                // temperature verdict.
                                qITestResult.UpdateTestResult(TestResult.CLOSED);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return ret;

                            }
                        }
                        else
                        {
                            // A run that lasted 550 or longer, or has no measured duration, is
                            // judged directly on the peak temperature.
                            var dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Degree_Cel));
                            return ret;

                        }


                    }
                    else
                    {
                        // False from RunFODtestCase means an abort or skip flag was set, or
                        // temperature streaming or data was unavailable.
                        qITestResult.UpdateTestResult(TestResult.BENCH_ERROR);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }


            catch (Exception e)
            {
                // Any exception ends the test as a bench error; the return value is false here as
                // on every other path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
                qITestResult.UpdateTestResult(TestResult.BENCH_ERROR);
                qITestResult.UpdateTestDesc("Unable to run complete Test case, Verify setup and re-run again.");
                return ret;
            }

            return ret;
        }



        /// <param name="dmaxcurrent_mA">maximum load current in mA</param>
        /// <param name="coil">CoilType</param>
        /// <param name="TestDuration"> in sec</param>
        /// <param name="detachCurrent">in mA</param>
        /// <param name="maxTemp">temperature limit in °C</param>
        public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool ret = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Counted before the early returns, so an aborted call still uses up a run number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA + " mA");

            List<MeasurementChannels> measurementChannels = new List<MeasurementChannels> {
                MeasurementChannels.Output_Voltage, MeasurementChannels.Output_Current, MeasurementChannels.Input_Voltage, MeasurementChannels.Input_Current, MeasurementChannels.Device_Temp,MeasurementChannels.Amb_Temp };
            // Resetting the data manager before starting the service keeps the previous run's
            // readings out of this run's peak temperature.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount, measurementChannels, true, PktIdentifierType.FODtestcases);
            try
            {
            // Both streaming and live temperature data are required; without them the run is
            // skipped and false is returned after the finally block stops the service.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ret = true;
                DialogResult result = m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                // Imin_mA is passed unchanged to ConfigureRectifiedVolt.
                int Imin_mA = 5000;
                Thread.Sleep(30);
                Imin_mA = 5000;

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                Thread.Sleep(20);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(Imin_mA);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1.0);
                // The load is bounded between 50 mA and the current run's maximum; RunFOD lowers
                // the maximum between runs.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1.0);

                //workaround to move electronic load
                QIHelper.IsFODTestEnabled = true;

                // Test duration setting for the tester, in milliseconds, applied before
                // StartTestCase.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;


                ObjComm.StartTestCase((int)TestCaseEnum.FODtestcasesEPP, 1, coil, true, false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false , 335, true);


                // The coil goes back on only after the tester is configured and started, so the
                // capture sees the whole power-up.
                result = m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                // Max-temperature tracking is on only between placing the coil and reading
                // MaxTemperatureValue, so the peak belongs to this run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                
                // First wait, bounded by the 10-minute timing parameter, with AddStatusMsgs
                // supplying the connection status prompt shown while RxHi is awaited; maxTemp lets
                // the wait react to the object overheating.
                ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600,maxTemp);
                // A top-up wait runs only when the link is still up (last message RxHi), the
                // tester has reported neither PASS nor FAIL, and the temperature limit was not
                // hit.
                if ((ObjComm.m_StrmSrv.QiMsgList.Any() && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.RxHi) && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.PASS) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FAIL) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // Without an e-load modulation phase the window counts as used up, so only the
                    // 10 margin is waited.
                    List<QIMsg> Eloadmsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.EloadModulation).LastOrDefault()?.qIMsgs ?? new List<QIMsg>();
                    double testcaseDuration = Eloadmsgs.Count > 0 ? Eloadmsgs.Last().dStopTime - Eloadmsgs.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;
                    int dSleeptime = 0; ;
                    // Waits out the rest of the window plus 10: with a delay value of 600 and a
                    // 450-long phase, dSleeptime is 150 and the wait is 160.
                    if (testcaseDuration < ObjComm.QITimingParameters._10_MinutesDelay)
                        dSleeptime = ObjComm.QITimingParameters._10_MinutesDelay - (int)testcaseDuration;
                    ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, dSleeptime + 10, iFWmsgCount, null, dSleeptime + 10, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double tempvalue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, tempvalue);
                // The FAIL assertion marks the transmitter removing power; the INPROGRESS one
                // marks the start of the test phase.
                AssersionMsg dfailmsgobj = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FAIL);
                AssersionMsg tddetmsgobj = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.INPROGRESS);
                if (dfailmsgobj != null && tddetmsgobj != null)
                {
                    // Duration runs from the end of the in-progress message to the start of the
                    // failure.
                    TestDuration = dfailmsgobj.dStartTime - tddetmsgobj.dStopTime;

                    //Detachcurrent 
                    for (int i = dfailmsgobj.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.TxQIPhaseControl)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a failure the configured maximum stands as the detach current unless
                    // a phase control message is found below.
                    detachCurrent = dmaxcurrent_mA;//internal command configure Eload
                    if (tddetmsgobj != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - tddetmsgobj.dStartTime;
                        bool reached_maxtemp = false;
                        // Scans from the newest entry down to index 1 for the latest phase control
                        // message.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.TxQIPhaseControl)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Max_Power)
                                    reached_maxtemp = true;
                                else
                                    reached_maxtemp = false;
                                break;
                            }
                        }
                        if (reached_maxtemp)
                        {
                            // -1 sends RunFOD straight to the temperature verdict, since it is at
                            // or below 400 mA.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }

                    }
                }

            }
            else
            {
                detachCurrent = dmaxcurrent_mA;//internal command configure Eload
                ret = false;
            }
            }
            finally
            {
                // Runs after both branches and after exceptions, so tracking is off and the
                // service named by this run's icount is stopped before RunFOD inspects the result.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                CommonHelper.IsTestcasesavin = false;
                ObjComm.Stop_Service(testCase.TestId + icount, null, false);
            }
            return ret;
        }

        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult useridp = DialogResult.Cancel;
            // Turns the thermomux on when no temperature data is flowing, so the operator can
            // watch the object cool.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // OK makes RunFOD retry at a lower load; Cancel makes it close the test as aborted.
            useridp = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return useridp;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // The only expected status is an RxHi message; the two texts are shown depending on
            // whether it has arrived.
            StatusMessageElement newsme = new StatusMessageElement(MsgType.RxHi, false, 1, MsgDecodedEnum.ST_MCU_STARTSINGEXTPOWER_OCCUR);
            newsme.strReceivedExpData = "Tester established Communication with BSUT.";
            newsme.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(newsme);
            return new StatusMessage(statusMessageElements, 1);
        }



    }


}
