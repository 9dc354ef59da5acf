/*
 * Runs a foreign-object heating test on a base station under test. The operator is asked to
 * connect the temperature probes and place a 5.0 mm spacer. RunFOD then calls RunFODtestCase in a
 * loop; each call is one instrumented power transfer on the MPP_A_RFO1 coil that stores its peak
 * temperature under a run number. After each run, RunFOD checks flags shared through CommonHelper
 * and ModuleHelperTPR, plus the run's duration and detach current. It either records a verdict on
 * the QITestResult or lowers the maximum load and runs again. icount and itempvalues carry the run
 * number that links temperatures to capture names, and ValidateTest later renames the last
 * capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTraTPR;
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase is called, because the selection flag, the
    /// result object and the test id used in capture names are all read from it.
    /// </summary>
    public class TD_10_2_2_Test_25b2 : QiDataModelTPR.iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { this.testObj = value; }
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

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Run counter, raised once per RunFODtestCase call and used as the itempvalues key and the
        /// capture-name suffix; ExecuteTestcase does not reset it, so numbering continues across
        /// calls on the same instance.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Kept at 0 by the constructor and by ExecuteTestcase, and passed as the starting count to
        /// every waitforvalidMsgsFOD call.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature per run number; nothing here clears it, so every verdict takes the
        /// maximum over all runs this instance has made.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        public TD_10_2_2_Test_25b2()
        {
            iFWmsgCount = 0;

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Returns false on every path; the outcome is written to testCase.TestResultObject
        /// instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            iFWmsgCount = 0;
            // RunFODtestCase only measures while this flag is true, so it is set before any run
            // and cleared again before returning.
            AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled = true;
            DialogResult result = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                                    AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // When the case is not selected, only the probe prompt is shown and no run takes
            // place.
            if (testCase.TestResultObject.m_IsSelected)
            {
                result = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#5 coil and RFO#1 off center and click Ok.",
                                        AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (result == DialogResult.OK)
                {
                    // The skip flag must be cleared here, because RunFODtestCase returns false
                    // while it is set and RunFOD would then report a thermomux failure.
                    CommonHelper.IsSkip_testCase = false;
                    RunFOD(1000, testCase.TestResultObject, 60);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_10_2_2_Test_25b2, CoilType.MPP_A_RFO1));

                }
            }
            AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled = false;
            return retValue;
        }

        /// <summary>
        /// Starts with a 1000 mA load limit from ExecuteTestcase and reruns with a lower limit
        /// until a verdict is reached. The return value is always false, and the result reaches the
        /// caller only through qITestResult.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool retvalue = false;
            try
            {
                // The loop ends only through a break; the reduced-current branch is the only path
                // that goes round again.
                while (true)
                {
                    double TestDuration = 0d;
                    double detachCurrent = 0d;
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // The checks run in priority order: forced stop, over-temperature stop,
                        // digital ping retries, no messages, short run, then a normal run. Each
                        // flag is cleared once it is consumed, so it does not affect a later test.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.Resul_Cancelled);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            break;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.Resul_Fail);
                            qITestResult.UpdateTestDesc(String.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                            break;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            break;
                        }
                        else if (!(ObjComm.GetupdatedQImsgs().Count > 0))
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping", -1);
                            qITestResult.TestResult = AppFrameWork.TestResult.Resul_ManualCheck;
                            break;
                        }
                        else if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult coolDownResult = DialogResult.None;
                            // The operator cool-down prompt is shown only when power was removed
                            // above 50 mA. At or below 50 mA the result is judged directly, since
                            // the load floor is already 50.
                            if (detachCurrent > 50)
                                coolDownResult = CoolDownFOD(detachCurrent);
                            else
                                coolDownResult = DialogResult.OK;
                            if (coolDownResult == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // The collection is not empty here, because RunFODtestCase
                                    // returns true only after it has added this run's reading.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        // The "##.###" format keeps up to three decimals, so
                                        // 45.1234 prints as "45.123". The run shown is the first
                                        // key whose reading equals the maximum.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.Resul_Fail);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    break;
                                }
                                else
                                {
                                    // The next run's maximum load is set 50 mA below the current
                                    // where power was removed. For example, a detach at 420 mA
                                    // gives 370 mA, and a detach at 80 mA gives 30 mA, which is
                                    // raised to 50 mA.
                                    dmaxcurrent_mA = (int)detachCurrent - 50;
                                    if (!(dmaxcurrent_mA > 50))
                                        dmaxcurrent_mA = 50;

                                }

                            }
                            else
                            {
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.Resul_Cancelled);
                                qITestResult.UpdateTestDesc("Test aborted !", -1);
                                break;
                            }
                        }
                        else
                        {
                            // Runs of 550 or more, or runs with no measured duration, are judged
                            // on the hottest recorded run against a fixed 60 °C.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.Resul_Fail);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            break;
                        }
                    }
                    else
                    {
                        // A false result means the call returned early, or the temperature stream
                        // or the temperature data flag was off when the run started.
                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.Resul_ManualCheck);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are only logged; whatever verdict was already set on qITestResult
                // stays.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HostProcess, testCase.TestId + " -> ValidateTest()" + exc);
            }
            return retvalue;
        }
        /// <summary>
        /// Performs one run and reports its length and the current at which power was removed. It
        /// returns true only when temperature data was available, and that is also the only path
        /// that records a peak temperature.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool retvalue = false;
            TestDuration = 0;
            detachCurrent = 0;
            // The counter is raised before the early returns, so a call that is skipped or stopped
            // still uses up a run number.
            icount = icount + 1;
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;
            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.HostProcess
               , "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<AppFrameWork.MeasurementChannels> selectedChannels = new List<AppFrameWork.MeasurementChannels>() {                AppFrameWork.MeasurementChannels.Acoustic,
                AppFrameWork.MeasurementChannels.Current,
                AppFrameWork.MeasurementChannels.Power,
                AppFrameWork.MeasurementChannels.Voltage,
                AppFrameWork.MeasurementChannels.Temperature_Channel1,
                AppFrameWork.MeasurementChannels.Temperature_Channel2};
            AppFrameWork.FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // The capture service starts before the temperature check so the check can see the
            // stream state. It is stopped on both branches below, named by the run number.
            ObjComm.Start_Service(testCase.TestId, selectedChannels, true, 495);
            if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                retvalue = true;

                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok."
                     , AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MPP_A_RFO1, true);
                // The load range runs from a fixed 50 mA up to the current limit; RunFOD never
                // lowers the limit below this minimum.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                // Peak-temperature tracking covers only the power-transfer window and is switched
                // off again before MaxTemperatureValue is read.
                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                
                QIHelper.IsFODTestEnabled = true;
                ObjComm.StartTestCase_V_1_3(2, CoilType.MPP_A_RFO1, AppFrameWork.SectionID.Section_B_2_2_2_FO_detection_and_evaluation, false, false, null, false, -1, false, 0, false, false, -1);

                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok."
                    , AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait passes the signal-strength status messages, so the operator sees
                // whether communication with the base station has been established.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, false);

                // The second wait runs only when the stream still ends on a Signal_Strength
                // message with no detach-power or FOD-status assertion and no over-temperature
                // stop. That means the transmitter is still delivering power and the full window
                // has not yet been observed.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 &&
                    ObjComm.m_StrmSrv.QiMsgList.Last().msgType == AppFrameWork.MsgType.Signal_Strength &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Validation_SendDetachPower) == null &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Validation_SendFODStatus) == null &&
                    !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    List<QIMsg> q;
                    // With no max-power phase none of the window has passed yet, so the whole
                    // window is waited.
                    q = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.MaxPowerPhase).LastOrDefault()?.qIMsgs;
                    // The span from the first to the last message of the latest max-power phase
                    // shows how much of the window has already passed.
                    double diff = q == null ? 0 : q.Last().dStopTime - q.First().dStartTime;
                    int Delay = 0;
                    // Only the remainder is waited, plus 10. For example, with a parameter of 600
                    // and a phase span of 450, Delay is 150 and the wait is 160.
                    if (diff < ObjComm.QITimingParameters._10_MinutesDelay)
                        Delay = ObjComm.QITimingParameters._10_MinutesDelay - (int)diff;
                    ObjComm.waitforvalidMsgsFOD(10, Delay + 10, iFWmsgCount, null, maxTemp, false);
                }

                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double maxTempRead = AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

                // icount differs on every call, so this key is always new for the instance.
                itempvalues.Add(icount, maxTempRead);

                AssersionMsg FOD_enteredAssertion = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Validation_SendFODStatus);
                AssersionMsg FOdpingStart = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.StrongCoupleStart);
                if (FOD_enteredAssertion != null && FOdpingStart != null)
                {
                    // The duration is measured from the end of the strong-coupling start to the
                    // start of the FOD status assertion.
                    TestDuration = FOD_enteredAssertion.dStartTime - FOdpingStart.dStopTime;
                    // Scans backwards from just before the FOD assertion for the latest command
                    // echo, whose e-load value is taken as the current at which power was removed.
                    for (int i = FOD_enteredAssertion.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == AppFrameWork.MsgType.Pkt_COMMAND_ECHO)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a FOD assertion, the current limit is used as the detach current,
                    // and the duration runs to the last QI message.
                    detachCurrent = dmaxcurrent_mA;
                    if (FOdpingStart != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - FOdpingStart.dStartTime;
                        bool itrend = false;
                        // Takes the most recent command echo in the whole list for its current and
                        // its e-load mode.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == AppFrameWork.MsgType.Pkt_COMMAND_ECHO)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.EloadMode1_Constant_power)
                                    itrend = true;
                                else
                                    itrend = false;
                                break;
                            }
                        }

                        // When that echo was in constant-power mode, the detach current becomes
                        // -1. RunFOD treats that as 50 mA or less and, for a short run, issues a
                        // temperature verdict instead of rerunning.
                        if (itrend)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }

            }
            else
            {
                // With no temperature data, the current limit is reported back and the call
                // returns false, so RunFOD records a manual-check result.
                detachCurrent = dmaxcurrent_mA;
                retvalue = false;
            }

            CommonHelper.IsTestcasesavin = false;
            // The capture is saved as "<TestId>_Run<n>", for example "<TestId>_Run2" for the
            // second call; ValidateTest relies on this name.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
            return retvalue;
        }
 
        /// <summary>
        /// Returns the operator's choice. OK lets RunFOD rerun at a lower current, and anything
        /// else ends the test as cancelled.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            // The thermomux is configured only when temperature data is off, so the probe reading
            // stays available while the object cools.
            if (!AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") +
                " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine
                , AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return result;
        }
        /// <summary>
        /// Always returns false; its only effect is the capture rename.
        /// </summary>
        public bool ValidateTest()
        {
            bool retvalue = false;
            try
            {
                // Renames the capture of the most recent run to the bare test id, using the same
                // name format Stop_Service used.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception exc)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HostProcess, testCase.TestId + " -> ValidateTest()" + exc);
            }
            return retvalue;
        }
        /// <summary>
        /// Builds the status set for the first wait: one Signal_Strength element with the operator
        /// texts for communication established or not yet established.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> StatusMessagesA = new List<StatusMessageElement>();
            StatusMessageElement itemCount = new StatusMessageElement(AppFrameWork.MsgType.Signal_Strength, false, 1, AppFrameWork.MsgDecodedEnum.MsgDecoded_ISduration);
            itemCount.strReceivedExpData = "Tester established Communication with BSUT.";
            itemCount.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessagesA.Add(itemCount);            

            StatusMessage AServicemessages = new StatusMessage(StatusMessagesA, 1);
            return AServicemessages;

        }
    }
}
