/*
 * Runs a foreign-object heating test on the TPR#5 coil, guiding the operator through each step
 * with message boxes. ExecuteTestcase turns on the temperature stream and calls RunFOD. RunFOD
 * calls RunFODtestCase repeatedly: each run starts a capture, powers the coil with a maximum load,
 * records that run's peak thermomux temperature, and reports how long power lasted and the load at
 * which it stopped. If power stopped early at a high load, the operator lets the object cool and
 * the run repeats at a lower load; otherwise the highest recorded temperature is judged against
 * the limit. The run counter and the per-run temperature table are instance state shared by all of
 * these methods, and several static flags in CommonHelper and ModuleHelperTPR steer the flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using System.Windows.Forms;
using System.Threading;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// One test case driven through iTestCase; ExecuteTestcase runs the test and ValidateTest is
    /// used afterwards to rename the final capture.
    /// </summary>
    public class TD_5_4_3_1_Test_25a_Third_Part : iTestCase
    {
        #region Test Data
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
       
        #endregion
        #region Public Properties
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; }  }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Execute Test Method
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, even when that call
        /// returns early. It keys itempvalues and suffixes the capture name TestId+icount. It is
        /// never reset, so runs keep counting across repeated ExecuteTestcase calls on one
        /// instance.
        /// </summary>
        int icount = 0;
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature per run, keyed by icount. RunFODtestCase adds an entry before it
        /// returns true, so RunFOD's Max() never sees an empty table.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        public TD_5_4_3_1_Test_25a_Third_Part()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Returns false on every path; the verdict is written to testCase.TestResultObject
        /// instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            iFWmsgCount = 0;
            // RunFODtestCase checks this flag before powering the coil; without it every run
            // returns false and RunFOD reports missing thermomux data.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult dlgRes = FWAppObj.FWHost.ShowMessage(@"Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            if (testCase.TestResultObject.m_IsSelected)
            {
                if (CommonHelper.ForceStoptestCase) return false;
                dlgRes = FWAppObj.FWHost.ShowMessage(@"Please place 5.0mm Spacer in between TPR#5 coil and FOD#1 then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (dlgRes == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C limit; RunFOD may lower the
                    // load for later runs.
                    RunFOD(1000, testCase.TestResultObject, 60);
                }
               
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            // When the PROTOCOL_REVISION property is set, the electronic load is put back into
            // constant-power mode after the test.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.PROTOCOL_REVISION))
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.CP_Mode);
            return retVal;
        }
        /// <summary>
        /// Loops over runs until a verdict is reached. It returns false in every case, and the
        /// result goes to qITestResult. dmaxcurrent_mA is the maximum load for the next run and
        /// maxtemp is the pass limit in °C.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool ret = false;
            double TestDuration = 0, detachPower = 0;
            try
            {
                // Leaves only through a return, the break after a failed run, or an exception.
                while (true)
                {
                    TestDuration = 0; detachPower = 0;
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachPower, maxtemp))
                    {
                        // Checked in this order: force stop, then the overheat flag, then the
                        // digital-ping retry flag. The last two flags are cleared here so later
                        // test cases start clean.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Abort_Flow);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            return false;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Error);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        // A nonzero duration under 550 counts as the transmitter removing power
                        // early. A duration of 0 (no timing entries found) or 550 or more goes to
                        // the final judgement below.
                        if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult dlgResult = DialogResult.None;
                            // Only a detach load above 50 needs a cool-down prompt; at 50 or below
                            // the run is judged at once.
                            if (detachPower > 50)
                                dlgResult = CoolDownFOD(detachPower);
                            else dlgResult = DialogResult.OK;
                            if (dlgResult == DialogResult.OK)
                            {
                                // Also reached when RunFODtestCase reports -1 for a constant-power
                                // stop, or 0 when no charge-control message was found, so those
                                // cases are judged directly.
                                if (detachPower <= 50)
                                {
                                    // Uses the highest value over all runs, so an earlier hotter
                                    // run still decides the result. The run number is the first
                                    // key holding that value, e.g. {1: 48.2, 2: 55.7} gives 55.7
                                    // °C in run 2.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.CONDITIONAL_PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.degC, "None"));
                                    return ret;
                                }
                                else
                                {
                                    // The next run's maximum load is 50 below the load where power
                                    // stopped, never less than 50, which matches the minimum load
                                    // RunFODtestCase configures. Example: detach 420 gives 370;
                                    // detach 80 gives 30, which is raised to 50.
                                    dmaxcurrent_mA = (int)(detachPower - 50);
                                    if (!(dmaxcurrent_mA > 50))
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // The operator pressed Cancel in the cool-down prompt.
                                qITestResult.UpdateTestResult(TestResult.Error);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return ret;
                            }
                        }
                        else
                        {
                            // The run lasted its full length or produced no timing data, so the
                            // peak temperature decides the result without another run.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.CONDITIONAL_PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.degC, "None"));
                            return ret;
                        }
                    }
                    else
                    {
                        // RunFODtestCase also returns false when force stop or skip is set, so
                        // those cases end here with this message as well.
                        qITestResult.UpdateTestResult(TestResult.Error);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception, max-temperature tracking is stopped and the capture of the
                // current run (TestId+icount) is closed before the flow is marked aborted.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogInfo, testCase.TestId + " -> ValidateTest()" + ex);
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
                qITestResult.UpdateTestResult(TestResult.Abort_Flow);
                qITestResult.UpdateTestDesc("unable to run complete Test case.");
            }
            
            return ret;

        }
        /// <summary>
        /// Performs one heating run. TestDuration is the time from the ping entry to the failure
        /// entry, or to the last message when there is no failure. detachCurrent is the
        /// electronic-load value of the last charge-control message, or the configured maximum, or
        /// -1 in constant-power mode. Returns true only when temperature data was available.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool bRetVal = false;
            TestDuration = 0;
            detachCurrent = 0;
            icount++;
            if (CommonHelper.ForceStoptestCase) return false;
            else if (CommonHelper.IsSkip_testCase) return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogInfo, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<MeasurementChannels> Mchlist = new List<MeasurementChannels>() { MeasurementChannels.FO, MeasurementChannels.VFO, MeasurementChannels.LFO, MeasurementChannels.Ambient_Temp, MeasurementChannels.PING_FREQUENCY, MeasurementChannels.PHASE_FREQUENCY };
            
            // Clears real-time data before the capture for this run is started under the name
            // TestId+icount.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), Mchlist, true, (int)ERR.ERR_SILABS_MANUAL_START_FAIL);
            // Both flags must hold: streaming was requested and temperature data is actually
            // arriving.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bRetVal = true;
                m_ObjComm.ShowMessage_Place_and_remove(@"Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                // Prepares the tester in this order: clear the previous case, select the TPR#5
                // coil, set up the power and load limits, then start the hardware FOD test. The
                // minimum load of 50 is the floor RunFOD uses when it lowers the maximum.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);

                Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_5, true, true);
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                LordeLix.QIHelper.IsFODTestEnabled = true;
                // Sets the configured FOD test duration to 600.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 10 * 60;
                ObjComm.StartTestCase((int)eValidationTests.FOD_TEST_HW, 1, CoilType.TPR_5, false, false, false);
                m_ObjComm.ShowMessage_Place_and_remove(@"Place TPR#5 Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                // Peak-temperature tracking runs only from coil placement until it is switched off
                // after the waits, so MaxTemperatureValue covers just this run's power transfer.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // First wait, bounded by the ten-minute delay, with a status line that shows
                // whether communication has been established.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // If communication is ongoing, nothing is untested or failed, and there was no
                // overheat, the run is extended so power transfer lasts the full delay. Example:
                // with a delay of 600 and a ping phase of 420 so far, tWait is 180 and the wait is
                // 190; once the phase reaches the delay, only 10 more are waited.
                if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.COMMUNICATION && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.NOT_TESTED) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FAIL) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // Null when there is no ping phase, which makes currdur 0 and the wait the
                    // full delay.
                    List<QIMsg> qIMsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Ping_Phase).LastOrDefault()?.qIMsgs;
                    double currdur = qIMsgs == null ? 0 : qIMsgs.Last().dStopTime - qIMsgs.First().dStartTime;
                    int tWait = 0;
                    if (currdur < ObjComm.QITimingParameters._10_MinutesDelay)
                        tWait = ObjComm.QITimingParameters._10_MinutesDelay - (int)currdur;
                   
                    ObjComm.waitforvalidMsgsFOD(10, tWait + 10, iFWmsgCount, null, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double temp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, temp);
                // The first FAIL entry marks where power was removed and the first START entry
                // marks the ping. The loop walks back from just before the failure to the latest
                // charge-control message; index 0 is never examined. If none is found,
                // detachCurrent stays 0.
                var FoEntry = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FAIL);
                var pingEntry = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.START); 
                if (FoEntry != null && pingEntry != null)
                {
                    TestDuration = (FoEntry.dStartTime - pingEntry.dStopTime);
                    for (int i = FoEntry.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.CHARGE_CONTROL)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // With no failure, the detach value defaults to the configured maximum, and
                    // the duration runs from the ping to the last captured message.
                    detachCurrent = dmaxcurrent_mA;
                    if (pingEntry != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - pingEntry.dStartTime;
                        bool constanstpower = false;
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.CHARGE_CONTROL)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.CP_Mode)
                                    constanstpower = true;
                                else
                                    constanstpower = false;
                                break;
                            }
                        }
                        // A stop in constant-power mode reports -1 so that RunFOD judges the
                        // temperature instead of lowering the load.
                        if (constanstpower == true)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }

            }
            else
            {
                // No temperature data: the caller reports a setup error instead of a verdict.
                detachCurrent = dmaxcurrent_mA;
                bRetVal = false;
            }
            CommonHelper.IsTestcasesavin = false;
            // Closes the capture under the same name it was started with; runs on every path that
            // got past the early returns.
            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
            return bRetVal;
        }

        /// <summary>
        /// Turns on the thermomux if no temperature data is arriving, so the operator can watch the
        /// object cool. Returns OK to continue with another run or Cancel to abort.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dlgResult = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dlgResult = ObjComm.ShowMessageFODTestCases(@"Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") +
                                " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                                    FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return dlgResult;
        }
        #endregion
        #region Validate Test Method
        /// <summary>
        /// Renames the last capture from TestId+icount to TestId so that the final run is stored
        /// under the test's own ID. Errors are only logged, and the method always returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogInfo, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        #endregion
        #region Status Messages
        /// <summary>
        /// Builds the status shown during the first wait, with a single expected COMMUNICATION
        /// element and separate texts for when communication is present and when it is not.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {

            List<StatusMessageElement> SetMessages = new List<StatusMessageElement> { };
            SetMessages.Add(new StatusMessageElement(MsgType.COMMUNICATION, false, 1, MsgDecodedEnum.SSP_MSG)
            {
                strReceivedExpData = (@"Tester established Communication with BSUT."),
                strNotreceivedExpData = (@"Tester yet to establish Communication with BSUT, please adjust the coil!"),
            });
            return new StatusMessage(SetMessages, 1);
        }

        #endregion
    }
}
