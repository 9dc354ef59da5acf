/*
 * Runs an operator-guided heating test on a foreign object placed with a TPU coil on a base
 * station, then judges the hottest temperature seen against a limit. ExecuteTestcase prompts for
 * the setup and calls RunFOD. RunFOD repeats RunFODtestCase until it can give a verdict. Each run
 * sets the tester load, waits for messages, stores that run's peak temperature in itempvalues, and
 * reads when power transfer ended and at what load. When power stopped early above 50 mA, the
 * operator lets the object cool and the next run uses a maximum load 50 mA lower.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Windows.Forms;
using LordeLix;
using TelroTraTPR;
using System.Linq;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_2_Test_25a2 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Run counter shared by all runs. It is never reset, so it numbers every run this instance
        /// makes. It is the key in itempvalues and the suffix of each signal capture name.
        /// </summary>
        int icount = 0;
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature of each run, keyed by run number. Entries build up over runs and are
        /// never cleared, so every verdict takes the maximum over all runs so far.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        public QiDataResultsModel.TestCaseDetails testCase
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

        public TD_10_2_2_Test_25a2()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool isValid = false;
            iFWmsgCount = 0;
            // The answer to this first prompt is not checked; userchoice is reassigned by the
            // spacer prompt below.
            DialogResult userchoice = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            if (testCase.TestResultObject.m_IsSelected)
            {
                userchoice = FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#5 coil and RFO#1 and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                if (userchoice == DialogResult.OK)
                {
                    QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C limit. RunFOD writes the
                    // verdict and description into the test result object.
                    RunFOD(1000, testCase.TestResultObject, 60);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Empty, CoilType.TPU));
                }
            }
            return isValid;
        }

        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool isValid = false;
            try
            {
                // Each pass makes one run. The loop ends only through a return or the break taken
                // when RunFODtestCase fails.
                while (true)
                {
                    double testDuration = 0, Detachcurrent = 0;
                    if (RunFODtestCase(dmaxcurrent_mA, out testDuration, out Detachcurrent, maxtemp))
                    {
                        if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Cancelled);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                            return false;
                        }
                        if (QiDataResultsModel.CommonHelper.DigitalPingMaxRetry)
                        {
                            QiDataResultsModel.CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.NA);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        // The abort checks above come first, so a forced stop, an over-temperature
                        // stop or ping retries each win over this "no Digital Ping" result.
                        if (ObjComm.GetupdatedQImsgs().Count == 0)
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.BSUTnotinitiatedDigitalPing;
                            return false;
                        }
                        // Only a run that reported a duration above 0 and below 550 goes into the
                        // retry path. A duration of 0 (no begin assertion found) or of 550 and
                        // above is judged on temperature at once.
                        if (testDuration > 0d && testDuration < 550d)
                        {
                            DialogResult result = DialogResult.None;
                            // The cool-down prompt is skipped at 50 or below. This also covers 0
                            // (no load value found) and -1 (voltage-mode detach).
                            if (Detachcurrent > 50)
                                result = CoolDownFOD(Detachcurrent);
                            else
                                result = DialogResult.OK;
                            if (result == DialogResult.OK)
                            {
                                if (Detachcurrent <= 50)
                                {
                                    // itempvalues is never empty here, because RunFODtestCase adds
                                    // this run's peak before it returns true.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if(dmaxtemp<=maxtemp)
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                    // The run named is the first key holding the maximum. For
                                    // example, {1: 55.2, 2: 58.4} reports "58.4 °C in run2".
                                    qITestResult.UpdateTestDesc($"FO reached Max temperature of :{dmaxtemp.ToString("##.###")} °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    return isValid;
                                }
                                else
                                {
                                    // Lowers the next run's maximum load to 50 mA under the detach
                                    // point, with a floor of 50. For example, a detach at 320 mA
                                    // gives 270, and a detach at 90 gives 40, which is raised to
                                    // 50.
                                    dmaxcurrent_mA = (int)(Detachcurrent - 50);
                                    if(dmaxcurrent_mA<=50)
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.Cancelled);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return isValid;
                            }
                        }
                        else
                        {
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                                qITestResult.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc($"FO reached Max temperature of :{dmaxtemp.ToString("##.###")} °C in run"+ itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <"+maxtemp+" °C]");
                            return isValid;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.BSUTnotinitiatedDigitalPing);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop, leaving the result object as it was, and RunFOD
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return isValid;
        }
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool isTestCasevalid = false;
            TestDuration = 0;
            detachCurrent = 0;
            // The counter goes up before the early returns, so a skipped or stopped call still
            // uses up a run number.
            icount++;
            if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                return false;

            if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                return false;


            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<MeasurementChannels> FODTempChannels = new List<MeasurementChannels>() {
                    MeasurementChannels.Channel1,
                    MeasurementChannels.Channel2,
                    MeasurementChannels.Channel3,
                    MeasurementChannels.Channel4,
                    MeasurementChannels.Channel12,
                    MeasurementChannels.Channel13
                };
            // The data manager is cleared before the service starts, so the peak temperature read
            // later belongs only to this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, FODTempChannels, true, 495);
            // A run counts as valid only when temperature streaming and data are both on.
            // Otherwise no test is started, but the service is still stopped below.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                isTestCasevalid = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(AppFrameWork.CoilType.TPU, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                // The maximum load is this run's value (lowered on each retry), while the minimum
                // load is always 50 mA. This matches the 50 mA step and floor used in RunFOD.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50);
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                // These flags and the 600 test duration are static settings that the tester
                // classes read during the run. Peak tracking is switched off again once the waits
                // end.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase_V_1_3(2, CoilType.TPU, SectionID.Empty, false, false, null, false, -1, false, 0, false, false, -1);

                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // A second wait is needed only when the first one ended with power transfer still
                // running and no Pass or Fail assertion or over-temperature stop.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0
                     && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.QI_POWER_TRANSFER
                     && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Pass) == null
                     && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail) == null
                     && !ModuleHelperTPR.fodReachedMaxTemp)
                {

                    List<QIMsg> qIMsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase).LastOrDefault()?.qIMsgs;
                    // The phase duration runs from the first message's start to the last message's
                    // stop in the last power-transfer phase. It is 0 when there is no such phase.
                    double duration = qIMsgs == null ? 0 : qIMsgs.Last().dStopTime - qIMsgs.First().dStartTime;
                    int wait = 0;
                    // The wait tops the phase up to the 10-minute timing value. The cast drops the
                    // fraction of the duration, and 10 more is added when the wait is made.
                    if (duration < ObjComm.QITimingParameters._10_MinutesDelay)
                        wait = ObjComm.QITimingParameters._10_MinutesDelay - (int)duration;
                    ObjComm.waitforvalidMsgsFOD(10, wait + 10, iFWmsgCount,null, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Keys stay unique because icount rises on every call.
                itempvalues.Add(icount, maxtemp);
                // The first Fail assertion marks where power transfer ended and the first Info
                // assertion marks where it began. Their gap is the duration that RunFOD compares
                // with 550.
                AssersionMsg endpowerTransfer = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Fail);
                AssersionMsg beginPowerTransfer = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Info);
                if (endpowerTransfer != null && beginPowerTransfer != null)
                {
                    TestDuration = endpowerTransfer.dStartTime - beginPowerTransfer.dStopTime;
                    // Searches backwards from just before the end assertion for the last message
                    // of type 4076 and takes its load value. Index 0 is never checked, and if no
                    // match is found detachCurrent stays 0.
                    for (int i = endpowerTransfer.iMsgInd - 1; i > 0; i--)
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
                    // With no end assertion, the detach current defaults to this run's maximum
                    // load.
                    detachCurrent = dmaxcurrent_mA;
                    if (beginPowerTransfer != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - beginPowerTransfer.dStartTime;
                        bool flag = false;
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Volt)
                                    flag = true;
                                else
                                    flag = false;
                                break;
                            }
                        }
                        // When the last type-4076 message was in voltage mode, -1 is returned.
                        // This sends RunFOD straight to the temperature verdict instead of the
                        // cool-down prompt.
                        if (flag)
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
                isTestCasevalid = false;
            }
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
            // The capture is saved under TestId_Run<n>. ValidateTest renames the last such
            // capture.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount, null, false);
            return isTestCasevalid;
        }
        
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult result = DialogResult.Cancel;
            // Turns the thermomux on if temperature data is off, so the operator can see the
            // object cool before clicking OK.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // OK lets RunFOD start another run at a lower load. Cancel makes RunFOD mark the test
            // Cancelled.
            result = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " +
                                                     "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, 
                                                     FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return result;
        }

        public bool ValidateTest()
        {
            bool isValid = false;
            try
            {
                // Renames the capture saved by the latest run, TestId_Run<icount>, to the plain
                // test ID.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return isValid;
        }
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> element = new List<StatusMessageElement>();
            // Expects a power-transfer message decoded as iDData_1. The two texts are what the
            // operator sees depending on whether it has arrived.
            StatusMessageElement element1 = new StatusMessageElement(MsgType.QI_POWER_TRANSFER, false, 1, MsgDecodedEnum.iDData_1);
            element1.strReceivedExpData = "Tester established Communication with BSUT.";
            element1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            element.Add(element1);
            // Only the first wait in RunFODtestCase uses this status message; the top-up wait
            // passes null.
            return new StatusMessage(element, 1);
        }
    }
}
