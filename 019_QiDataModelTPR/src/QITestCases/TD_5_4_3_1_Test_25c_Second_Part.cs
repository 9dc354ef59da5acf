/*
 * Runs a foreign-object heating test with a spacer between the test coil and an aluminium ring,
 * repeating the run at lower load currents until the result can be graded on temperature.
 * ExecuteTestcase prompts the operator and calls RunFOD, which loops over RunFODtestCase. Each run
 * configures the tester, streams Qi and firmware assertion messages, stores the peak thermomux
 * temperature in itempvalues under the run number, and reports the run duration and the current at
 * which power was removed. From those two numbers RunFOD either asks for a cool-down and reruns 50
 * mA lower, or grades the highest temperature recorded. The temperature stream must be on before a
 * run, because a run without temperature data is reported as invalid.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// One instance keeps its run counter and its per-run temperature history for its whole
    /// lifetime, so repeated executions on the same instance continue the run numbering and grade
    /// over all stored runs.
    /// </summary>
    public class TD_5_4_3_1_Test_25c_Second_Part : iTestCase
    {
        /// <summary>
        /// Run number, incremented at the start of every RunFODtestCase call and never reset in
        /// this class; it suffixes the streaming session name and keys itempvalues, so each run
        /// gets a distinct key.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Passed to every waitforvalidMsgsFOD call; set to zero in the constructor and at the
        /// start of ExecuteTestcase and not changed anywhere else in this class.
        /// </summary>
        int iFWmsgCount = 0;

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
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Peak temperature per run, keyed by icount. RunFOD grades the largest value over all
        /// runs, not only the last one; RunFODtestCase adds an entry before it can return true, so
        /// the dictionary is never empty when RunFOD takes its Max.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_5_4_3_1_Test_25c_Second_Part()
        {
            iFWmsgCount = 0;
            // Shared tester communication object used for every service start, wait and hardware
            // call below.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool RetValue = false;
            iFWmsgCount = 0;
            // Turned on before any run because RunFODtestCase proceeds only when both the stream
            // flag and the thermomux data flag are set; otherwise the run returns false and RunFOD
            // reports an invalid setup.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult dRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            if (testCase.TestResultObject.m_IsSelected)
            {
                if (CommonHelper.ForceStoptestCase) return false;
                dRes = FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and FOD Aluminium ring (FOD#2) then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (dRes == DialogResult.OK)
                {
                    // Cleared so that RunFODtestCase does not return early because of a skip flag
                    // that is still set.
                    CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C limit; RunFOD lowers the
                    // current between reruns.
                    this.RunFOD(1000, testCase.TestResultObject,60);
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            // When the test was skipped, the FOD load is switched to ACSFloodLoad mode after the
            // temperature stream has been stopped.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.SKIP_CURRENT_TEST))
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.ACSFloodLoad);
            return RetValue;
        }

        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult,int maxtemp)
        {
            bool retvalue = false;

            try
            {
                // Each pass performs one run; only the rerun branch goes round again, and every
                // other outcome returns or breaks.
                while (true)
                {
                    double testDuration = 0.0, dDetachCurrent = 0.0;

                    if (RunFODtestCase(dmaxcurrent_mA, out testDuration, out dDetachCurrent, maxtemp))
                    {
                        // The abort flags are checked in this order: force stop, over temperature,
                        // then digital ping retries. The last two are cleared here so they do not
                        // carry into later runs.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.EQS_FORCE_STOP);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }

                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.EQS_FAIL);
                            qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                            return false;
                        }

                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;

                            qITestResult.UpdateTestResult(TestResult.EQS_INVALID);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }

                        //Suppose detach Current  <=50 then Rerun with detach current frm FWAssersion message 
                        if (testDuration > 0 && testDuration < 550)
                        {
                            DialogResult res = DialogResult.None;
                            // A short run that removed power above 50 mA needs a cool-down before
                            // the next run. Example: detach at 480 mA after 300 of duration shows
                            // the dialog, then the next run uses 430 mA.
                            if (dDetachCurrent > 50)
                                res = CoolDownFOD(dDetachCurrent); //Control will wait till Cool down
                            else
                                res = DialogResult.OK;

                            if (res == DialogResult.OK)
                            {
                                // At or below 50 mA, including the -1 set when the last load
                                // reading was in ACSFloodLoad mode, no further reduction is made
                                // and the result is graded.
                                if (dDetachCurrent <= 50)
                                {
                                    //Temperature will get updated in RTDataManagerResult
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.EQS_PASS);
                                        // Reports the run number whose peak equals the maximum;
                                        // when runs tie, the first matching entry in the
                                        // dictionary is used.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.EQS_FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Degree, "None"));
                                    return retvalue;
                                }
                                else
                                {
                                    //Testcase may be failed due to slightly lag in last run
                                    //we have to run again with dmaxtime-50
                                    dmaxcurrent_mA = (int)(dDetachCurrent - 50);
                                    // Floor at 50 mA, the same value as the minimum load
                                    // configured for each run. Example: detach at 90 mA gives 40,
                                    // which is raised to 50.
                                    if (!(dmaxcurrent_mA > 50)) dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down dialog ends the test as force-stopped
                                // without grading the temperature.
                                qITestResult.UpdateTestResult(TestResult.EQS_FORCE_STOP);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return retvalue;
                            }
                        }
                        else
                        {
                            // Runs that were not short, with a duration of 0 or less or of 550 and
                            // above, are graded at once; this branch compares against a fixed 60
                            // °C.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.EQS_PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.EQS_FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }

                            //Temperature will get updated in RTDataManagerResult
                            this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Degree, "None"));

                            return retvalue;
                        }
                    }
                    else
                    {
                        // RunFODtestCase returns false when the temperature stream or data is off,
                        // or when force stop or skip was set on entry; all of these are reported
                        // here as missing thermomux data.
                        qITestResult.UpdateTestResult(TestResult.EQS_INVALID);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result object keeps its last update and false is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retvalue;
        }

        /// <summary>
        /// Performs one measured run and returns true only when temperature data was available;
        /// TestDuration and detachCurrent are outputs that RunFOD uses to decide whether to rerun.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool RetValue = false;

            TestDuration = 0;
            detachCurrent = 0;

            // Incremented before the early returns, so a stopped or skipped call still uses up a
            // run number.
            icount = icount + 1;

            if (CommonHelper.ForceStoptestCase) return false;

            if (CommonHelper.IsSkip_testCase) return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            List<MeasurementChannels> lstMessages = new List<MeasurementChannels>() { MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.V_INP, MeasurementChannels.I_INP, MeasurementChannels.TS_EXT1, MeasurementChannels.TS_EXT2 };
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            // The session name is TestId followed by the run number, the same name that
            // Stop_Service uses at the end and that ValidateTest renames.
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), lstMessages, true, 495);
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                RetValue = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.FTest, true, true);
                Thread.Sleep(20);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);

                // The maximum load is the current under test for this run; the minimum load stays
                // at 50 mA, matching the floor RunFOD applies when lowering the current.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1.0);

                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;

                ObjComm.StartTestCase(29, 1, CoilType.FTest, false, false, false);

                m_ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                // Peak tracking covers the span from placing the coil to the end of the message
                // waits, and is switched off again before the peak is read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait uses the full ten-minute window and the digital-ping status
                // expectation from AddStatusMsgs_A.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, false);

                // The body runs at most once because it ends in break. It extends the wait only
                // when the stream still ends on a Qi message, no completed or failed assertion has
                // arrived, and no over-temperature has occurred.
                while (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.QiMsg && ObjComm.m_StrmSrv.FWAserMsgList.Find(s => s.testStatus == TestStatus.TestCompleted) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(s => s.testStatus == TestStatus.TestFailed) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // Times are measured from the last first-power-transfer phase. With no such
                    // phase none of the window has passed yet, so the whole window is waited.
                    List<QIMsg> qiMsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.FIRST_POWER_TRANSFER_TYPE).LastOrDefault()?.qIMsgs; //First Power transfer is Failing.for test FOD runs
                    // Elapsed time from the first start to the last stop in that phase. Example:
                    // with window W and t = W - 100, declineTime is 100 and the second wait is
                    // 110; if t is already W or more, only 10 is waited.
                    double t = qiMsgs == null ? 0 : qiMsgs.Last().dStopTime - qiMsgs.First().dStartTime;
                    int declineTime = 0;
                    if (t < ObjComm.QITimingParameters._10_MinutesDelay)
                        declineTime = ObjComm.QITimingParameters._10_MinutesDelay - (int)t; //In dmaxcurrent_mA-50 also Need to wait for ping as decline phase will keep on looping Endlessly.
                    ObjComm.waitforvalidMsgsFOD(10, (declineTime + 10), iFWmsgCount, null, maxTemp, false);
                    break;
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // icount is different on every call, so Add never meets a duplicate key.
                itempvalues.Add(icount, dmaxtemp);
                AssersionMsg failedmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(s => s.testStatus == TestStatus.TestFailed);
                AssersionMsg passedmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(s => s.testStatus == TestStatus.TestPassed);

                // With both a pass and a fail assertion, the duration runs from the end of the
                // pass to the start of the fail, and the detach current comes from the nearest
                // earlier entry of type 4076. The scan stops above index 0, and if no such entry
                // is found detachCurrent stays 0.
                if (failedmsg != null && passedmsg != null)
                {
                    //Collect Time when FOD has changed from ACKing to Next power Phase
                    TestDuration = failedmsg.dStartTime - passedmsg.dStopTime;
                    for (int i = failedmsg.iMsgInd - 1; i > 0; i--)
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
                    // Without a fail assertion the configured maximum is reported, unless a type
                    // 4076 entry is found below.
                    detachCurrent = dmaxcurrent_mA;
                    if (passedmsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - passedmsg.dStartTime;
                        bool breachedMaxLimit = false; ;

                        // Scans from the newest entry down to index 1 and uses only the most
                        // recent type 4076 entry; its load mode decides whether the limit was
                        // breached.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;

                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.ACSFloodLoad)
                                    breachedMaxLimit = true;
                                else
                                    breachedMaxLimit = false;

                                break;
                            }
                        }

                        if (breachedMaxLimit)
                        {
                            // A value of -1 makes RunFOD treat the run as at or below 50 mA, so a
                            // short run is graded instead of rerun.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Without temperature data the configured current is reported and the run counts
                // as failed to measure.
                detachCurrent = dmaxcurrent_mA;
                RetValue = false;
            }
            CommonHelper.IsTestcasesavin = false;

            // Stops the session that was opened under the same name earlier in this run.
            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
            return RetValue;
        }

        /// <summary>
        /// Shows an OK/Cancel dialog after turning the thermomux on if its data is off, and returns
        /// the choice. RunFOD reruns on OK and marks the test force-stopped otherwise.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            //Wait till cooldown
            DialogResult dRes = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dRes = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") +
                                         " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return dRes;
        }

        /// <summary>
        /// Renames the capture of the most recent run, named TestId plus icount, to plain TestId;
        /// it returns false, and errors are only logged.
        /// </summary>
        public bool ValidateTest()
        {
            bool RetValue = false;

            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return RetValue;
        }

        /// <summary>
        /// Builds the expectation for the first wait: one Qi message element for the digital ping
        /// configuration, with the texts shown when it is or is not received.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> strElements = new List<StatusMessageElement>();

            StatusMessageElement strElement1 = new StatusMessageElement(MsgType.QiMsg, false, 1, MsgDecodedEnum.DIGITAL_PING_CONFIGURATION);
            strElement1.strReceivedExpData = "Tester established Communication with BSUT.";
            strElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            strElements.Add(strElement1);

            return new StatusMessage(strElements, 1);
        }
    }
}
