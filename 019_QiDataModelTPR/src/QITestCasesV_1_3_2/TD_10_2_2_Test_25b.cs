/*
 * Runs a foreign-object heating test: it asks the operator to set up the temperature probes and
 * the foreign object, then repeats FOD runs until a run ends without an early power cut or the
 * load current drops to its floor. Each RunFODtestCase call streams thermomux data, configures the
 * tester load, waits for the power transfer to end and records that run's peak temperature. It
 * also reports how long power lasted and at what load current it stopped. RunFOD uses those two
 * values either to rerun at 50 mA less, after a cool-down prompt, or to judge the highest
 * temperature across all runs against the limit. The run counter, per-run temperature map and
 * shared flags in CommonHelper and ModuleHelperTPR carry state between these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using TelroTraTPR;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using PacketModuleLib;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case whose ExecuteTestcase drives the whole FOD sequence; ValidateTest only renames the
    /// last signal capture.
    /// </summary>
    public class TD_10_2_2_Test_25b : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Run counter, incremented on every RunFODtestCase call, even one that returns early; it
        /// keys itempvalues and the per-run capture names.
        /// </summary>
        int icount = 0;
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature of each completed run keyed by the run counter, so the verdict covers
        /// every rerun and can name the run that reached the maximum.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        public TD_10_2_2_Test_25b()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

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

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public bool ExecuteTestcase()
        {
            bool flag = false;
            iFWmsgCount = 0;
            // This probe setup prompt is shown whether or not the test case is selected; its
            // result is overwritten below.
            DialogResult result = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                result = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place RFO#1 off center in between TPR#5 and Base Station and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (result == DialogResult.OK)
                {
                    // Clearing the skip flag is needed before RunFOD, because RunFODtestCase
                    // returns false straight away while it is set.
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C temperature limit.
                    RunFOD(1000, testCase.TestResultObject, 60);

                    // The messages captured by the last run are stored as a validation helper for
                    // the InteOpTow subtest on coil Type0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.InteOpTow, CoilType.Type0));
                }
            }
            return flag;
        }
        /// <summary>
        /// Repeats RunFODtestCase until a verdict is reached; only the branch that lowers the load
        /// current loops again. The result is carried by qITestResult.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool flag = false;
            bool restartwithnewcurrent = false;
            double TestDuration, detachCurrent;
            try
            {
                do
                {
                    restartwithnewcurrent = false;
                    TestDuration = 0;
                    detachCurrent = 0;

                    // A false return means no thermomux data, or a force-stop or skip flag was set
                    // before the run; that leads to the NA branch below.
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // Checks run in a fixed order: force stop, then over-temperature, then
                        // digital-ping retries, and only then the captured QI messages.
                        if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.FAIL_FINISHED);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The shared over-temperature flag is reset here so it does not fail
                            // the next run or test case.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                            return false;
                        }
                        else if (QiDataResultsModel.CommonHelper.DigitalPingMaxRetry)
                        {
                            // Exceeding the digital ping retries is reported as PASS, and the flag
                            // is reset for later runs.
                            QiDataResultsModel.CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.PASS);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return false;
                        }
                        else if (ObjComm.GetupdatedQImsgs().Count > 0)
                        {
                            // A duration strictly between 0 and 550 means power stopped early in
                            // the run; any other duration goes straight to the temperature
                            // verdict.
                            if (TestDuration > 0 && TestDuration < 550)
                            {

                                DialogResult result = DialogResult.None;
                                // A cool-down prompt is shown only when power stopped above 50 mA,
                                // because only then will another run follow.
                                if (detachCurrent > 50)
                                    result = CoolDownFOD(detachCurrent);
                                else
                                    result = DialogResult.OK;
                                if (result == DialogResult.OK)
                                {
                                    // A detach current of 50 mA or less, including the -1 that
                                    // marks a constant-voltage end, ends the loop with a verdict.
                                    if (detachCurrent <= 50)
                                    {
                                        // The map cannot be empty here, because the run that just
                                        // returned true added its peak temperature. FirstOrDefault
                                        // reports the first run holding that maximum.
                                        double dmaxtemp = itempvalues.Values.Max();
                                        if (dmaxtemp <= maxtemp)
                                        {
                                            qITestResult.UpdateTestResult(TestResult.PASS);
                                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]", -1);
                                        }
                                        else
                                        {
                                            qITestResult.UpdateTestResult(TestResult.FAIL);
                                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]", -1);
                                        }
                                        return flag;
                                    }
                                    else
                                    {
                                        // Example: a detach current of 420 mA gives 370 mA for the
                                        // next run; 80 mA gives 30 mA, which is raised to the 50
                                        // mA floor.
                                        dmaxcurrent_mA = (int)(detachCurrent - 50);
                                        if (dmaxcurrent_mA <= 50) dmaxcurrent_mA = 50;
                                        restartwithnewcurrent = true;

                                    }
                                }
                                else
                                {
                                    // Cancel in the cool-down prompt aborts the test with
                                    // FAIL_FINISHED.
                                    qITestResult.UpdateTestResult(TestResult.FAIL_FINISHED);
                                    qITestResult.UpdateTestDesc("Test aborted !", -1);
                                    return flag;
                                }
                            }
                            else
                            {
                                double dmaxtemp = itempvalues.Values.Max();
                                if (dmaxtemp <= maxtemp)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]", -1);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]", -1);
                                }
                                return flag;
                            }
                        }
                        else
                        {
                            // The description is cleared and the result is set directly, so this
                            // message replaces any earlier text.
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                            qITestResult.TestResult = TestResult.NA;
                            return false;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.NA);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        // Leaves the loop with the NA result; no further runs are tried.
                        break;
                    }
                } while (restartwithnewcurrent);
            }
            catch (Exception ex)
            {
                // An exception is only logged; the test result keeps whatever was last set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return flag;
        }

        /// <summary>
        /// Performs one FOD run at the given maximum load. It returns true only when temperature
        /// streaming was active, and returns the power duration and detach current through its out
        /// parameters.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool flag = false;
            TestDuration = 0;
            detachCurrent = 0;
            icount++;
            if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                return false;
            else if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "FOD test case : Start: Max current: " + dmaxcurrent_mA + " mA");
            // Four thermomux channels plus battery voltage and current are streamed for the run.
            List<MeasurementChannels> mChannels = new List<MeasurementChannels>() { MeasurementChannels.ThermomuxChannel0,
               MeasurementChannels.ThermomuxChannel1,
               MeasurementChannels.ThermomuxChannel2,
               MeasurementChannels.ThermomuxChannel3,
            MeasurementChannels.BatteryVoltage,
            MeasurementChannels.BatteryCurrent};
            // The data manager is reset before each run, and max-temperature tracking is switched
            // on and off around the run, so MaxTemperatureValue covers this run only.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, mChannels, true, 495);
            // Without both temperature streaming and temperature data the run is skipped and false
            // is returned.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                flag = true;
                // The coil is removed before the tester is configured and placed again only after
                // the test case has started, so configuration happens with no power transfer.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Type0, true);
                // The load is bounded by the requested maximum and a fixed 50 mA minimum; RunFOD
                // lowers the maximum on reruns.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase_V_1_3(2, CoilType.Type0, SectionID.Negotiation_Phase, false);
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, false);

                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait passes the End_Power_Transfer status expectation and the
                // temperature limit; the second wait passes no expectation.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // The extra wait happens only when power transfer ended normally, with no Fail or
                // DiscoveredIssue assertion and no over-temperature stop.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.End_Power_Transfer && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.DiscoveredIssue) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // With no Power_Transfer phase none of the window has passed yet, so the whole
                    // window is waited.
                    List<QIMsg> qim = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase).LastOrDefault()?.qIMsgs;
                    // The power-transfer time is the span from the first to the last message of
                    // the last Power_transfer phase.
                    double ptime = qim == null ? 0 : qim.Last().dStopTime - qim.First().dStartTime;
                    int iExtra = 0;
                    // Example: with a window of 600 and ptime 450.7, iExtra is 600 - 450 = 150
                    // after truncation, and the wait is 160.
                    if (ptime < ObjComm.QITimingParameters._10_MinutesDelay)
                        iExtra = ObjComm.QITimingParameters._10_MinutesDelay - (int)ptime;
                    ObjComm.waitforvalidMsgsFOD(10, iExtra + 10, iFWmsgCount, null, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Keying by the run counter avoids duplicate keys, because the counter only
                // increases on this instance.
                itempvalues.Add(icount, dtemp);
                // The first DiscoveredIssue assertion is treated as the point where power was
                // removed. The first Test_Running assertion marks the start of the test.
                AssersionMsg FOdetachMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.DiscoveredIssue);
                AssersionMsg QEmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Running);
                if (FOdetachMsg != null && QEmsg != null)
                {
                    // The duration runs from the end of the Test_Running assertion to the start of
                    // the detach assertion.
                    TestDuration = FOdetachMsg.dStartTime - QEmsg.dStopTime;
                    // Walks back from the assertion just before the detach, down to index 1, and
                    // takes the current of the nearest Eload_Setting as the detach current.
                    for (int i = FOdetachMsg.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.Eload_Setting)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // With no detach assertion, the configured maximum is the default, replaced
                    // below by the last Eload_Setting value when one exists.
                    detachCurrent = dmaxcurrent_mA;
                    if (QEmsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - QEmsg.dStartTime;
                        bool EndofFod = false;
                        // Only the most recent Eload_Setting is examined; a constant-voltage mode
                        // there marks the FOD sequence as finished.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.Eload_Setting)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.ConstantVoltage)
                                    EndofFod = true;
                                else
                                    EndofFod = false;
                                break;
                            }
                        }
                        if (EndofFod)
                        {
                            // A detach current of -1 makes RunFOD take the temperature verdict
                            // instead of a rerun.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                //FOD not connected
                detachCurrent = dmaxcurrent_mA;
                flag = false;
            }
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
            // Each run's capture is saved as TestId_Run<n>; ValidateTest later renames the last
            // one.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);



            return flag;
        }

        /// <summary>
        /// Switches on the thermomux if temperature data is off, then lets the operator wait for
        /// ambient temperature (OK) or skip the test case (Cancel).
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + System.Environment.NewLine, AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return result;
        }


        public bool ValidateTest()
        {
            bool flag = false;
            try
            {
                // Renames the last run's capture from TestId_Run<n> to the plain test id; this
                // relies on icount still holding the count of the final run.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount, testObj.TestId);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return flag;
        }

        /// <summary>
        /// Builds the status expectation used in the first wait: a single End_Power_Transfer
        /// element with the texts shown when communication is or is not established.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> listA = new List<StatusMessageElement>();
            StatusMessageElement msgA = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.AckNak, null);
            msgA.strReceivedExpData = "Tester established Communication with BSUT.";
            msgA.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            listA.Add(msgA);
            return new StatusMessage(listA, 1);
        }
    }

}
