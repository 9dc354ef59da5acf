/// <summary>
/// Debug Level : Standard.
/// </summary>
#define DEBUG_STANDARD
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Forms;
    using AppFrameWork;
    using TelroTra;
    using TelroTraTPR;
    using LordeLix;
    using QiDataResultsModel;

    /// <summary>
    /// This Class is to test Complete TestCase FOD Detachment at maximum voltage(QFS) and current [FOD_DAMAGED].
    /// </summary>
    public class TD_10_2_2_Test_25c2 : iTestCase
    {
        /// <summary>
        /// Gets or sets the test case.
        /// </summary>
        public TestCaseDetails testCase
        {
           // Backing field testObj must be set before ExecuteTestcase runs, because
           // ExecuteTestcase, RunFOD, RunFODtestCase and ValidateTest all read TestResultObject or
           // TestId through it.
           get { return testObj; }
           set { testObj = value; }
        }

        /// <summary>
        /// Gets or sets the object comm.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            // Returns the same object as the m_ObjComm field; RunFODtestCase uses both names for
            // it.
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Gets or sets the q ivalidationhelpers.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            // ExecuteTestcase appends one helper here, holding the updated messages, after each
            // RunFOD call.
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Counts calls to RunFODtestCase on this instance. It serves as the run number in
        /// itempvalues keys and in capture names such as "TestId_Run3".
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Reset to zero on construction and on each ExecuteTestcase call, then passed unchanged to
        /// every waitforvalidMsgsFOD call.
        /// </summary>
        private int iFWmsgCount = 0;
        /// <summary>
        /// Maps run number to the highest FOD temperature seen in that run. It is never cleared, so
        /// the maximum that RunFOD judges covers every run made by this instance.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TD_10_2_2_Test_25c2"/> class.
        /// </summary>
        public TD_10_2_2_Test_25c2()
        {
            // Starts with no helpers and a fresh counter; the tester communication object comes
            // from the shared factory with argument false.
            this.iFWmsgCount = 0;
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Method to script the test case.
        /// </summary>
        /// <returns> A boolean value indicates if the test case execution is success. </returns>
        public bool ExecuteTestcase()
        {
            // ret is never reassigned, so the pass or fail outcome reaches the caller only through
            // TestResultObject, which RunFOD updates.
            bool ret = false;
            this.iFWmsgCount = 0;

            // This wiring prompt appears whether or not the test is selected; its result is
            // overwritten by the next prompt.
            DialogResult res = FWAppObj.FWHost.ShowMessage(
                                "Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                                FWAppObj.FWHost.AppDisplayName,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk,  MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            // Only a selected test sets up the spacer and runs; an unselected one returns with its
            // result untouched.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                res = FWAppObj.FWHost.ShowMessage(
                                                "Please place 5.0mm Spacer in between TPR#5 coil and RFO#2 and click Ok.",
                                                FWAppObj.FWHost.AppDisplayName,
                                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk,  MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                if (res == DialogResult.OK)
                {
                    // Clearing the skip flag matters because RunFODtestCase returns false at once
                    // while it is set.
                    CommonHelper.IsSkip_testCase = false;
                    // The first run starts with a 1000 mA maximum load, and the FOD temperature
                    // limit is 60 °C.
                    this.RunFOD(1000, this.testCase.TestResultObject, 60);
                    // The message snapshot is taken after RunFOD returns, whatever result it
                    // recorded.
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FOD_DAMAGED, CoilType.NO_KILL));
                }
            }

            return ret;
        }

        /// <summary>
        /// This test case performs FOD Detachment Test from maximum voltage i.e., QFS.
        /// </summary>
        /// <param name="dmaxcurrent_mA">Intial active area load in mA.</param>
        /// <param name="qITestResult">Qi Testresult Object.</param>
        /// <param name="maxtemp">FOD Maxtemp.</param>
        /// <returns>A boolean value indicate if the test case execution is success.</returns>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            // result is never set to true, so every path returns false and the verdict lives only
            // in qITestResult.
            bool result = false;
            try
            {
                // Each pass is one full run. A run repeats with a lower maximum load until the
                // transmitter cuts power at or below 50 mA, or until a stop condition ends the
                // loop.
                while (true)
                {
                    double TestDuration = 0;
                    double detachCurrent = 0;
                    // A false return, including RunFODtestCase's early exits for a forced stop or
                    // skip, ends in the TIME_OUT branch below rather than in the checks that
                    // follow.
                    if (this.RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp) == true)
                    {
                        // These abort checks run in order, and the first match decides the result,
                        // so a forced stop outranks an over-temperature condition.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", FormLabel.Result);
                            return false;
                        }

                        if (ModuleHelperTPR.fodReachedMaxTemp == true)
                        {
                            // The static flag is cleared so the next test case does not start
                            // already flagged.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue),  FormLabel.Result);
                            return false;
                        }

                        if (CommonHelper.DigitalPingMaxRetry == true)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", FormLabel.Result);
                            return false;
                        }

                        // An empty Qi message list means the base station never pinged, so no
                        // temperature verdict is given.
                        if (ObjComm.GetupdatedQImsgs().Count <= 0)
                        {
                            qITestResult.TestDesc = string.Empty;
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", FormLabel.Result);
                            qITestResult.TestResult = TestResult.TIME_OUT;
                            return false;
                        }

                        // A duration strictly between 0 and 550 counts as a power cut during the
                        // run; 550 sits under the 600 ms FOD window set in RunFODtestCase. Zero,
                        // negative or longer durations go straight to the temperature verdict
                        // below.
                        if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult res = DialogResult.None;
                            // A cut above 50 mA leads to another run, so the operator must first
                            // let the FOD cool. A cut at or below 50 mA needs no cooldown.
                            if (detachCurrent > 50)
                            {
                                res = this.CoolDownFOD(detachCurrent);
                            }
                            else
                            {
                                res = DialogResult.OK;
                            }

                            if (res == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // itempvalues is not empty here, because RunFODtestCase always
                                    // adds an entry before it returns true. The maximum spans all
                                    // earlier runs, not just this one.
                                    double dmaxtemp = this.itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number reported is the key whose stored value
                                        // equals the overall maximum.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + this.itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", FormLabel.Result);
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + this.itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", FormLabel.Result);
                                    }

                                    return result;
                                }
                                else
                                {
                                    // The next run's maximum load is 50 mA below the cut point.
                                    // For example, a cut at 720 mA gives 670 mA, while a cut at 90
                                    // mA gives 40, which is raised to the 50 mA floor.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA <= 50)
                                    {
                                        dmaxcurrent_mA = 50;
                                    }

                                    // Restarts the loop with the reduced load; the temperatures
                                    // from earlier runs stay in itempvalues.
                                    continue;
                                }
                            }
                            else
                            {
                                // Reached when the operator clicks Cancel in the cooldown dialog.
                                qITestResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                                qITestResult.UpdateTestDesc("Test aborted !", FormLabel.Result);
                                return result;
                            }
                        }
                        else
                        {
                            double dmaxtemp = this.itempvalues.Values.Max();
                            // This branch compares against a literal 60 °C, while its message
                            // quotes maxtemp; ExecuteTestcase passes 60, so the two match.
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + this.itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", FormLabel.Result);
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + this.itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", FormLabel.Result);
                            }

                            return result;
                        }
                    }
                    else
                    {
                        // The run could not start because thermomux streaming was not enabled, or
                        // it exited early. The loop breaks and the method returns false.
                        qITestResult.UpdateTestResult(TestResult.TIME_OUT);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", FormLabel.Result);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id, and the method falls through to return
                // false, leaving whatever result was already recorded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, this.testCase.TestId + " -> ValidateTest()" + ex);
            }

            return result;
        }

        /// <summary>
        /// This test case performs FOD Detachment Test from maximum voltage.
        /// </summary>
        /// <param name="dmaxcurrent_mA">Intial activearea load in mA.</param>
        /// <param name="TestDuration">Test Duration object.</param>
        /// <param name="detachCurrent">Detach current object.</param>
        /// <param name="maxTemp">FOD Max temp.</param>
        /// <returns>A boolean value indicate if the test case execution is success.</returns>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool btestInititaion = false;
            TestDuration = 0;
            detachCurrent = 0;
            // The counter advances even when the run exits at the next checks, so run numbers can
            // skip values.
            this.icount++;

            // Both early exits return before Start_Service, so there is no capture to stop.
            if (CommonHelper.ForceStoptestCase)
            {
                return false;
            }

            if (CommonHelper.IsSkip_testCase)
            {
                return false;
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<MeasurementChannels> list_channels = new List<MeasurementChannels>() { MeasurementChannels.Volume, MeasurementChannels.Temperature, MeasurementChannels.Ambient_temp, MeasurementChannels.ADvolt, MeasurementChannels.Amb_volume, MeasurementChannels.TMX2_USBtemp };
            // The data manager is reset before the service starts, so the maximum temperature read
            // later covers only this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(this.testCase.TestId, list_channels, true, 495);

            // The run proceeds only if both temperature streaming and temperature data are on.
            // Otherwise it returns false with detachCurrent equal to the requested load.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                btestInititaion = true;
                // The coil is removed before the load and coil are configured, so the transmitter
                // stays idle during setup.
                this.m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.NO_KILL, true);
                // The maximum load is set to the requested value and the minimum load to 50 mA,
                // which matches the floor RunFOD enforces between runs.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1); // at 1V
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1); // at 1V

                // Maximum-temperature tracking stays on until after the waits, where it is
                // switched off and read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                // Sets a 600 ms FOD timing window; the 550 threshold in RunFOD is checked against
                // this window.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;

                // Prepare Test case
                ObjComm.StartTestCase_V_1_3(2, CoilType.NO_KILL, SectionID.Section_13, false);

                this.m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                ObjComm.HwCoilAction(this.testCase.TestCaseEnum);
                // The first wait uses the status prompt from AddStatusMsgs_A, so the operator is
                // told whether communication with the base station has been established.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, this.iFWmsgCount,
                    this.AddStatusMsgs_A(), maxTemp);

                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0)
                {
                    // If the last Qi message is PT and no abort or FOD over-temperature event has
                    // occurred, power transfer is still going, so the remaining time is waited out
                    // below.
                    if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.PT && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Abort_Test) == null &&
                        ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD_MAX_TEMPERATERE) == null && ModuleHelperTPR.fodReachedMaxTemp == false)
                    {
                        // Takes the messages of the last contracting phase; PT_ is null when there
                        // is no such phase, and the time then counts as 0.
                        List<QIMsg> PT_ = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.ContractingPhase).LastOrDefault()?.qIMsgs;

                        double PT_Time = PT_ == null ? 0 : PT_.Last().dStopTime - PT_.First().dStartTime;
                        int delayAfterPT = 0;

                        // With a delay limit D and a PT time T below D, the second wait lasts D −
                        // T + 10. If T is at least D, it lasts only 10.
                        if (PT_Time < ObjComm.QITimingParameters._10_MinutesDelay)
                        {
                            delayAfterPT = ObjComm.QITimingParameters._10_MinutesDelay - (int)PT_Time;
                        }

                        ObjComm.waitforvalidMsgsFOD(10, delayAfterPT + 10, this.iFWmsgCount, null, maxTemp);
                    }
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Each run number is added once, because icount rises on every call, so Add never
                // meets a duplicate key.
                this.itempvalues.Add(this.icount, dTemp);

                // The FOD over-temperature event and the test-case-end event together set the
                // duration and the cut current.
                AssersionMsg startFODmsg1 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD_MAX_TEMPERATERE);
                AssersionMsg startFODmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TEST_CASE_END);
                if (startFODmsg1 != null && startFODmsg != null)
                {
                    // TestDuration is the start of the over-temperature event minus the stop of
                    // the test-case-end event.
                    TestDuration = startFODmsg1.dStartTime - startFODmsg.dStopTime;
                    // Walks backward from just before the over-temperature event to find the last
                    // load status, which gives the current at the cut. The loop stops before index
                    // 0.
                    for (int i = startFODmsg1.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.ELOAD_STATUS_APDU)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // When there is no over-temperature event, the requested load stands as the
                    // cut current unless a later load status replaces it.
                    detachCurrent = dmaxcurrent_mA;
                    if (startFODmsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - startFODmsg.dStartTime;
                        bool isEloadMode = false;
                        // Takes the most recent load status in the whole list, which gives both
                        // the current and whether the load was in EloadMode.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.ELOAD_STATUS_APDU)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.EloadMode)
                                {
                                    isEloadMode = true;
                                }
                                else
                                {
                                    isEloadMode = false;
                                }

                                break;
                            }
                        }

                        // In EloadMode, a cut current of -1 is at or below 50, so RunFOD gives a
                        // temperature verdict instead of retrying. dmaxcurrent_mA is passed by
                        // value, so setting it here does not reach the caller.
                        if (isEloadMode)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Without temperature data, the run returns false and RunFOD reports a thermomux
                // time-out.
                detachCurrent = dmaxcurrent_mA;
                btestInititaion = false;
            }

            CommonHelper.IsTestcasesavin = false;
            // Every run that gets past the early checks stops the service, and its capture is
            // named by run number; ValidateTest later renames the last one.
            ObjComm.Stop_Service(this.testCase.TestId + "_Run" + this.icount.ToString(), null);

            return btestInititaion;
        }

        /// <summary>
        /// This method is used to check until FOD cooldown.
        /// </summary>
        /// <param name="cutOffCurrent">Cutoof current.</param>
        /// <returns>Result of MessageBox.</returns>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            // The thermomux configure call is sent only while temperature data is disabled.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true); //// enablemux
            }

            // OK makes RunFOD retry at a lower load, and Cancel makes it record NOT_EXECUTED. The
            // cut current in the message is shown with up to three decimals.
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") +
                    " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName,  MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return result;
        }

        /// <summary>
        /// This Method is used to Validate the test.
        /// </summary>
        /// <returns>A Boolean value indicate the test is success.</returns>
        public bool ValidateTest()
        {
            bool result = false;

            try
            {
                // Renames the last run's capture, named "TestId_RunN" with N as the current
                // icount, back to the plain test id. An exception is only logged, and the method
                // still returns false.
                ObjComm.ChangeLastSignalCapturename(this.testObj.TestId + "_Run" + this.icount.ToString(), this.testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, this.testCase.TestId + " -> ValidateTest()" + ex);
            }

            return result;
        }

        /// <summary>
        /// This Method is used to add Message.
        /// </summary>
        /// <returns>Returns the Message Object.</returns>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> list_MSGs = new List<StatusMessageElement>();
            // A single expected element: a PT message decoded as the desired-load ID.
            StatusMessageElement objReturn = new StatusMessageElement(MsgType.PT, false, 1, MsgDecodedEnum.PT_DESIRED_LOAD_ID, null);
            // The first text is shown once that message has been received; the second prompts the
            // operator to adjust the coil until it arrives.
            objReturn.strReceivedExpData = "Tester established Communication with BSUT.";
            objReturn.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            list_MSGs.Add(objReturn);

            // The list is wrapped with count 1, matching its one element.
            return new StatusMessage(list_MSGs, 1);
        }
    }
}
