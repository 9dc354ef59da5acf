/*
 * Runs a foreign-object heating test on a TPR_C4 coil, guiding the operator with prompts and
 * repeating charging runs at lower load currents. ExecuteTestcase shows the setup prompts and
 * hands off to RunFOD, which loops over RunFODtestCase. Each run starts a measurement service,
 * configures the loads, waits for charging, stores the run's peak temperature in itempvalues, and
 * reports a duration and the load current at which power was removed. RunFOD then either lowers
 * the maximum current and reruns after a cool-down prompt, or grades the highest stored
 * temperature. ValidateTest renames the last run's capture using the shared run counter icount.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Linq;

using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_2_Test_25c1 : iTestCase
    {
        
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per completed FOD sequence, built from the
        /// tester's updated messages.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Counts RunFODtestCase calls over this instance's lifetime, including calls that return
        /// early. It keys itempvalues and forms the "_Run{n}" capture names used by Stop_Service
        /// and ValidateTest.
        /// </summary>
        private int icount = 0;
        private int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature per run number. It is never cleared, so grading takes the maximum over
        /// every run recorded on this instance.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers
        { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_10_2_2_Test_25c1()
        {
            this.iFWmsgCount = 0;
            // The comm configuration is fetched once here and shared by every run of this
            // instance.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Returns false on every path, because the outcome is written to testCase.TestResultObject
        /// instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bvalue = false;
            iFWmsgCount = 0;
            // Shown whether or not the test is selected, and its result is overwritten below.
            DialogResult dresult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null);
            if(testCase.TestResultObject.m_IsSelected)
            {
                dresult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and RFO#2 and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null);
                if(dresult == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C temperature limit.
                    RunFOD(1000, testCase.TestResultObject,60);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TPR_C4));
                }
            }
           
            return bvalue;
        }
        /// <summary>
        /// Repeats runs until one of the break conditions sets a result, so every path out of the
        /// loop records a result and description. Returns false in all cases, and exceptions are
        /// only logged.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool bvalue = false;
            try
            {

                while (true)
                {

                    double startTime = 0.0, detachCurrent = 0.0;
                    if (RunFODtestCase(dmaxcurrent_mA, out startTime, out detachCurrent, maxtemp))
                    {
                        // The checks run in priority order: force stop, then over-temperature,
                        // then digital ping retries, then no Qi messages. Only if all pass are the
                        // measured duration and current judged.
                        if(CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc(string.Format("unable to run complete Test case."));
                            break;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The shared over-temperature flag is cleared here so that the next
                            // test case does not see it.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            break;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Warning);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");

                              break;
                        }
                        else if(ObjComm.GetupdatedQImsgs().Count <= 0)
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.TIME_OUT;
                            break;
                        }
                        else
                        {

                            // startTime is the run's TestDuration. Only a power cut between 0 and
                            // 550 after the close ping is treated as a FOD-triggered cut-off that
                            // may need another run; other durations go straight to grading.
                            if (startTime > 0.0 && startTime < 550)
                            {
                                DialogResult dresult = DialogResult.None;
                                // A cool-down prompt is needed only when another run will follow,
                                // which happens when power was cut above 50 mA.
                                if (detachCurrent > 50)
                                    dresult = CoolDownFOD(detachCurrent);
                                else
                                    dresult = DialogResult.OK;
                                if (dresult == DialogResult.OK)
                                {
                                    if (detachCurrent <= 50)
                                    {
                                        // Never empty here, because any RunFODtestCase call that
                                        // returned true added its run's peak to itempvalues.
                                        double dmaxtemp = itempvalues.Values.Max();
                                        if (dmaxtemp <= maxtemp)
                                        {
                                            qITestResult.UpdateTestResult(TestResult.PASS);
                                            // The run number is the first key whose value equals
                                            // the maximum. The "##.###" format turns 45.1234 into
                                            // "45.123".
                                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");


                                        }
                                        else
                                        {
                                            qITestResult.UpdateTestResult(TestResult.FAIL);
                                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        // Lowers the next run's maximum load by 50 mA below the
                                        // cut-off current. For example, 420 mA gives 370 mA, and
                                        // 80 mA gives 30 mA, which is raised to the 50 mA floor.
                                        dmaxcurrent_mA = ((int)(detachCurrent - 50));
                                        if (dmaxcurrent_mA <= 50)
                                            dmaxcurrent_mA = 50;
                                    }

                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.Aborted);
                                    qITestResult.UpdateTestDesc("Test aborted !");
                                    break;
                                }
                            }
                            else
                            {
                                // On this path the peak is compared with a fixed 60 °C, while the
                                // description text still quotes maxtemp.
                                double dmaxtemp = itempvalues.Values.Max();
                                if (dmaxtemp <= 60)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");


                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Also reached when RunFODtestCase returns false early because of the skip
                        // or force-stop flags, or when temperature streaming is off.
                        qITestResult.UpdateTestResult(TestResult.TIME_OUT);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }

            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eTestCaseReport, testCase.TestId + " -> ValidateTest()" + ex); }
            return bvalue;
        }

        /// <summary>
        /// Performs one charging run at the given maximum load. It returns true only when
        /// temperature data is streaming. TestDuration is set when a successful close-ping
        /// assertion exists. detachCurrent is the electronic-load current seen before the FOD
        /// failure, the latest load current, -1 after an Optimum-mode load, or dmaxcurrent_mA when
        /// none of these is found.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool bvalue = false;
            TestDuration = 0.0;
            detachCurrent = 0.0;
            icount++;
            // These early returns happen before the service starts, so Stop_Service is not called
            // for them.
            if (CommonHelper.ForceStoptestCase)
                return false;

            if (CommonHelper.IsSkip_testCase)
                return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eTestCaseReport, ("FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA"));
            List<MeasurementChannels> listMeasurementChannels = new List<MeasurementChannels>() { MeasurementChannels.eHvInVin, MeasurementChannels.eHvOutVout, MeasurementChannels.eHvInVinMax, MeasurementChannels.eHvOutIout, MeasurementChannels.eTemp1, MeasurementChannels.eTemp2 };
            // Resetting the data manager before each run means MaxTemperatureValue read later
            // covers only this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, listMeasurementChannels, true, 495);
            // Without both temperature stream and data enabled, the run is not attempted, and
            // RunFOD reports a thermomux timeout.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bvalue = true;
                this.m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_C4, true);
                // The load is bounded between 50 mA and the current maximum, which RunFOD lowers
                // on each repeat.
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1.0);
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1.0);

                // Turns on peak-temperature tracking, which is turned off again and read once the
                // waits finish.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase_V_1_3(2, CoilType.TPR_C4, SectionID.RF_Exerciser, false, false);
                this.m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait is bounded by the 10-minute delay parameter and checks the
                // charge-status expectation from AddStatusMsgs_A.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // Extends the wait only while charging is still in progress: the last Qi message
                // is Charge_Status, and there is no EPT or FOD failure and no over-temperature.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Charge_Status && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.eFailEPTDetected) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.eFailFOD) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    List<QIMsg> qIMsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase).LastOrDefault()?.qIMsgs;
                    // Takes the duration of the last power-transfer phase, or 0 when there is
                    // none, so a run without that phase waits the full delay again.
                    double dduration = qIMsgs == null ? 0 : qIMsgs.Last().dStopTime - qIMsgs.First().dStartTime;
                    int idelay = 0;
                    if (dduration < ObjComm.QITimingParameters._10_MinutesDelay)
                        idelay = ObjComm.QITimingParameters._10_MinutesDelay - (int)dduration;
                    ObjComm.waitforvalidMsgsFOD(10, idelay + 10, iFWmsgCount, null, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Add throws on a duplicate key, but icount increments on every call, so each run
                // gets a new key.
                itempvalues.Add(icount, dmaxTemp);
                AssersionMsg assersionMsgs = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.eFailFOD);

                AssersionMsg assersionMsgend = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.eSucessfulColsePing);
                if (assersionMsgs != null && assersionMsgend != null)
                {
                    // Time from the end of the successful close ping to the FOD failure.
                    TestDuration = assersionMsgs.dStartTime - assersionMsgend.dStopTime;

                    // Walks back from the entry before the FOD failure to find the last data-04
                    // message and its load value. Index 0 is not checked.
                    for (int i = assersionMsgs.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.eQIDataMsg04)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }

                }
                else
                {
                    // Without a FOD failure, the detach current defaults to the configured maximum
                    // until a later data-04 message overrides it.
                    detachCurrent = dmaxcurrent_mA;
                    if (assersionMsgend != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - assersionMsgend.dStartTime;
                        bool IsOptimumdone = false;
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.eQIDataMsg04)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Optimum)
                                    IsOptimumdone = true;
                                else
                                    IsOptimumdone = false;
                                break;
                            }
                        }
                        // An Optimum-mode final load sets detachCurrent to -1. That is at most 50,
                        // so RunFOD grades the temperature instead of lowering the current again.
                        if (IsOptimumdone)
                        {
                            detachCurrent = -1.0;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // No temperature data means no run, so the detach current stays at the requested
                // maximum.
                detachCurrent = dmaxcurrent_mA;
                bvalue = false;
            }
            CommonHelper.IsTestcasesavin = false;
            // The capture is saved under "TestId_Run{icount}", the same name ValidateTest later
            // looks for.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
            return bvalue;
        }
        /// <summary>
        /// Enables the thermomux if temperature data is off, so the operator can watch the FOD
        /// cool. OK continues with another run, and any other answer makes RunFOD report Aborted.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dresult = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dresult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return dresult;
        }
        /// <summary>
        /// Renames the last run's capture, "_Run{icount}", to the plain test id. It always returns
        /// false and only logs failures.
        /// </summary>
        public bool ValidateTest()
        {
            bool bvalue = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eTestCaseReport, testCase.TestId + " -> ValidateTest()" + ex); }
            return bvalue;
        }

        /// <summary>
        /// Builds one charge-status expectation (immediate AC fail, no EPT), with the texts shown
        /// when it is received or not yet received. Only the first wait in RunFODtestCase uses it.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement( MsgType.Charge_Status, false, 1, MsgDecodedEnum.eChargeStatus_Immediate_AC_Fail_No_EPT);
            statusMessageElement1.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
