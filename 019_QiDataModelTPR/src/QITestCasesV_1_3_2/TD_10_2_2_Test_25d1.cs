/*
 * Runs a foreign-object heating test on a base station under test. After setup prompts,
 * ExecuteTestcase calls RunFOD, which repeats RunFODtestCase runs with a falling maximum load
 * current while each run reports power removed above the 50 mA floor and the operator confirms
 * cooldown. Each run starts a capture service, configures coil and load limits, waits for
 * communication and FOD assertions, and records its peak temperature in itempvalues under the run
 * number. RunFOD then grades the highest peak over all runs and writes one verdict into the shared
 * test result. The counter icount links the temperature entries, the per-run capture names and
 * ValidateTest's final rename.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_2_Test_25d1 : iTestCase
    {
        /// <summary>
        /// Tester communication object fetched once at construction and used by every run for
        /// capture services, dialogs, hardware commands and message lists.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;     
        private List<QIvalidationhelper> _qivalidation = null;      
        /// <summary>
        /// Run counter, incremented at the top of each RunFODtestCase call and never reset. Each
        /// run's capture is named with "_Run" plus this value, and it keys itempvalues.
        /// </summary>
        int icount = 0;
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature per run, keyed by icount. Because icount only grows, Add never meets a
        /// duplicate key. RunFOD takes the maximum over all entries, so a hotter early run still
        /// decides the verdict after later runs at lower current.
        /// </summary>
        Dictionary<int, Double> itempvalues = new Dictionary<int, double>();
        public TD_10_2_2_Test_25d1() 
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return this.m_ObjComm; }
            set { this.m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public bool ExecuteTestcase()
        {
            bool iReturn = false;
                iFWmsgCount = 0;
                System.Windows.Forms.DialogResult userSelection = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                // The probe prompt above is shown even for unselected cases; only selected cases
                // go on to the spacer prompt and the runs.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    userSelection = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and RFO#3 and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                    if (userSelection == System.Windows.Forms.DialogResult.OK)
                    {
                        QiDataResultsModel.CommonHelper.IsSkip_testCase = false;
                        // The first run allows up to 1000 mA with an 80 °C limit; RunFOD lowers
                        // the current between runs.
                        RunFOD(1000, testCase.TestResultObject, 80);
                        // Stores the updated messages with the coil type for later validation;
                        // added only when the spacer prompt was confirmed.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, AppFrameWork.CoilType.RX_Primary_A11_50mm_Coil));
                    }
                }
            return iReturn;
        }
        public bool RunFOD(int dmaxcurrent_mA, QiDataResultsModel.QITestResult qITestResult, int maxtemp)
        {
            bool iReturn = false;
            try
            {
                // Each pass is one run; the loop ends only through a return or the break when a
                // run has no temperature data.
                while(true)
                {
                    double maxwatts = 0;
                    double detachCurrent = 0;
                    // maxwatts receives the run's TestDuration rather than a power value;
                    // detachCurrent receives the load current at which the transmitter removed
                    // power.
                    if (RunFODtestCase(dmaxcurrent_mA, out maxwatts, out detachCurrent, maxtemp))
                    {
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        // These shared flags are cleared after being read so a later run or test
                        // case does not see a stale value.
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
                            qITestResult.UpdateTestResult(TestResult.Warning);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        // With no Qi messages captured the transmitter never began digital ping,
                        // so the description is cleared and replaced instead of appended to.
                        if (!(ObjComm.GetupdatedQImsgs().Count > 0))
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.UNVERIFIED;
                            return false;
                        }
                        // A duration strictly between 0 and 550 is treated as a run that ended in
                        // power removal. Zero, which RunFODtestCase leaves when no FOD-start
                        // assertion is found, or a longer duration skips further runs and grades
                        // at once.
                        if (maxwatts > 0 && maxwatts < 550)
                        {
                            System.Windows.Forms.DialogResult res = System.Windows.Forms.DialogResult.None;
                            // Above 50 mA another run follows, so the operator must let the object
                            // cool first; at or below 50 mA no further run follows and the dialog
                            // is skipped.
                            if (detachCurrent > 50)
                                res = CoolDownFOD(detachCurrent);
                            else
                                res = System.Windows.Forms.DialogResult.OK;
                            if (res == System.Windows.Forms.DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // itempvalues cannot be empty here, because RunFODtestCase
                                    // adds an entry before returning true.
                                    double dmaxtemp = this.itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // Format "##.###" keeps up to three decimals, e.g.
                                        // 62.45678 becomes "62.457". The run number shown is the
                                        // key whose value equals the maximum.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    return iReturn;
                                }

                                // Next run's limit is 50 mA below the cutoff, e.g. a cutoff of
                                // 730.4 mA gives 730 - 50 = 680 mA. A cutoff of 90 mA gives 40,
                                // which is raised to the 50 mA floor.
                                dmaxcurrent_mA = (int)detachCurrent - 50;
                                if (dmaxcurrent_mA <= 50)
                                    dmaxcurrent_mA = 50;
                            }
                            else
                            {
                                // Reached when the operator chose Cancel in the cooldown dialog.
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return iReturn;
                            }
                        }
                        else
                        {
                            double dmaxtemp = this.itempvalues.Values.Max();
                            if (dmaxtemp <= 80)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            return iReturn;
                        }
                    }
                    else
                    {
                        // No thermomux data: the loop ends with UNVERIFIED and no grading.
                        qITestResult.UpdateTestResult(TestResult.UNVERIFIED);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result keeps whatever was written before the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return iReturn;
        }


        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool iReturn = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so a stopped or skipped call still uses up a
            // run number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            else if (CommonHelper.IsSkip_testCase)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            List<MeasurementChannels> qicapturechannels = new List<MeasurementChannels>() { MeasurementChannels.DigitalWaveform, MeasurementChannels.BaseFrequency, MeasurementChannels.EloadVoltage, MeasurementChannels.EloadCurrent, MeasurementChannels.Power50ms, MeasurementChannels.Power1s };

            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // Each run has its own capture service, stopped at the end of this method under the
            // name test id plus "_Run" plus icount.
            ObjComm.Start_Service(testCase.TestId, qicapturechannels, true, 495);

            // The run is carried out only when temperature streaming and data are both enabled;
            // otherwise it reports false and RunFOD marks the result UNVERIFIED.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                iReturn = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.",
                    FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, true);



                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(AppFrameWork.CoilType.RX_Primary_A11_50mm_Coil, true);
                // Maximum load is this run's current limit and minimum load is 50 mA, the same
                // floor RunFOD applies when lowering the limit.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);

                // Max-temperature tracking is on only for this run and is turned off before
                // MaxTemperatureValue is read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                LordeLix.QIHelper.IsFODTestEnabled = true;
                TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase_V_1_3((int)ComplianceSubtestEnum.FOD_VALIDATION, AppFrameWork.CoilType.RX_Primary_A11_50mm_Coil, AppFrameWork.SectionID.Section13, false);

                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.",
                    FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, false);

                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // First wait uses the status message from AddStatusMsgs_A to report whether
                // communication with the base station was established.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);


                // Entered when communication reached an MPP long bidirectional packet but neither
                // the FOD-passed nor the protection-complete assertion arrived and the temperature
                // limit was not hit.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.MPP_Long_Bidirection_Packet && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.P1934_FOD_EVENT_PASSED) == null
                    && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.P192X_FOD_PROTECTION_TEST_COMPLETE) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // With no digital ping phase none of the window has passed yet, so the whole
                    // window is waited.
                    List<QIMsg> ch = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.DIG_PING).LastOrDefault()?.qIMsgs;
                    // Duration spans the last digital-ping phase from its first message start to
                    // its last message stop.
                    double duration = ch == null ? 0 : ch.Last().dStopTime - ch.First().dStartTime;
                    int t = 0;
                    // The second wait covers the rest of the window plus 10, e.g. with a window of
                    // 600 and a ping phase of 200 it waits 600 - 200 + 10 = 410.
                    if (duration < ObjComm.QITimingParameters._10_MinutesDelay)
                        t = (ObjComm.QITimingParameters._10_MinutesDelay - (int)duration);

                    ObjComm.waitforvalidMsgsFOD(10, t + 10, iFWmsgCount, null, maxTemp); ;
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

                // This run's peak is stored under its run number for grading in RunFOD.
                Double tempvalue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, tempvalue);
                AssersionMsg aserfodmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.P192X_FOD_PROTECTION_TEST_COMPLETE);
                AssersionMsg firstaser = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.P1927_FOD_TEST_START);

                if (aserfodmsg != null && firstaser != null)
                {
                    // Duration runs from the end of the FOD-start assertion to the start of the
                    // protection-complete assertion.
                    TestDuration = aserfodmsg.dStartTime - firstaser.dStopTime;
                    // Scans backward from the entry before the completion message toward index 1
                    // (index 0 is not examined) for the nearest type 4076 entry and uses its eload
                    // value as the cutoff current. If none is found, detachCurrent stays 0, which
                    // RunFOD treats as at or below 50 mA and grades.
                    for (int i = aserfodmsg.iMsgInd - 1; i > 0; i--)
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
                    // Without a completion assertion, the power is taken as held up to the
                    // configured maximum load.
                    detachCurrent = dmaxcurrent_mA;
                    if (firstaser != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - firstaser.dStartTime;

                        bool bapplytoomanyParadigms = false;
                        // Backward scan for the latest type 4076 entry; its eload mode decides the
                        // flag below.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Eload_Power)
                                    bapplytoomanyParadigms = true;
                                else
                                    bapplytoomanyParadigms = false;
                                break;
                            }
                        }
                        // A power-mode load gives -1, which RunFOD sees as at or below 50 mA,
                        // ending the runs and grading the peak.
                        if (bapplytoomanyParadigms)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Without temperature data the cutoff is reported as the configured maximum and
                // the run as failed.
                detachCurrent = dmaxcurrent_mA;
                iReturn = false;
            }
            CommonHelper.IsTestcasesavin = false;
            // The service started above is stopped here on both branches, under the per-run
            // capture name.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString(), null, false);

            return iReturn;
        }
        public System.Windows.Forms.DialogResult CoolDownFOD(double cutOffCurrent)
        {
            System.Windows.Forms.DialogResult iReturn = System.Windows.Forms.DialogResult.Cancel;
            // Turns the thermomux on when temperature data is disabled, before the operator is
            // asked to wait for ambient temperature.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // OK lets RunFOD run again at the lowered current; Cancel makes it mark the test
            // Aborted. Format "#0.###" gives e.g. "712.346" for 712.34567.
            iReturn = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA "
                + "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + System.Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk);
            return iReturn;
        }

        public bool ValidateTest()
        {
          
            bool iReturn = false;
            try
            {
                // Renames only the last run's capture from test id plus "_Run" plus icount to the
                // plain test id; earlier runs keep their numbered names.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return iReturn;
        }

        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> se = new List<StatusMessageElement>();
            // Expects one MPP long bidirectional packet decoded for operating frequency; the two
            // strings are the status texts shown when it has or has not arrived.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.MPP_Long_Bidirection_Packet, false, 1, MsgDecodedEnum.Op_Freq);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            se.Add(statusMessageElement);

            return new StatusMessage(se, 1);
        }
    }
}
