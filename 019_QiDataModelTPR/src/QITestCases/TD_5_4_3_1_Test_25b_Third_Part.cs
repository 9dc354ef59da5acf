/*
 * Runs a foreign-object heating test with the TPR#5 coil, grading it on the highest foreign-object
 * temperature the thermomux records across one or more runs. ExecuteTestcase turns on the
 * temperature stream, asks the operator to set up the probes and a 5.0mm spacer, and hands off to
 * RunFOD. RunFOD loops over RunFODtestCase, one hardware run per pass, and lowers the maximum load
 * after each early power cut-off. Each run starts a named capture, configures the tester, waits
 * for messages and stores the run's peak temperature in itempvalues under the run number icount.
 * CoolDownFOD pauses between runs until the operator confirms the object has cooled. icount and
 * itempvalues live for the whole instance, so run numbers and capture names keep increasing from
 * one run to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR;
using System.Threading;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_1_Test_25b_Third_Part : iTestCase
    {
        #region Declarations
        /// <summary>
        /// Tester communication object from GetTesterCommCfgObject(false). All tester
        /// configuration, capture start/stop and received message lists are reached through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public System.Collections.Generic.List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, including calls that
        /// return early. It names each capture (TestId + icount) and keys itempvalues; nothing here
        /// resets it.
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Passed to waitforvalidMsgsFOD. It is set to 0 in the constructor and in ExecuteTestcase
        /// and not changed anywhere else here.
        /// </summary>
        private int iFWmsgCount = 0;
        /// <summary>
        /// Run number to peak temperature for that run, used by RunFOD to find the hottest run.
        /// Entries are only added, never removed here, so it holds every run this instance has
        /// made.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        #endregion

        #region Constructor
        //----------------------------------------------------
        public TD_5_4_3_1_Test_25b_Third_Part()
        {
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region iTestCase Members
        /// <summary>
        /// Implements the memberas of the interface.
        /// This method will be called when the secific test case is being exceuted.
        /// This contains the calls to all ge the fucntionality.
        /// </summary>
        /// <returns></returns>

        public bool ExecuteTestcase()
        {
            // The verdict is written to TestResultObject; the bool returned stays false on every
            // path.
            bool functionReturnValue = false;
            iFWmsgCount = 0;
            // Must be on before any run, because RunFODtestCase only measures when
            // TemperatureStreamEnable and TemperatureDataEnabled are both true. Otherwise it
            // returns false and RunFOD reports a thermomux error.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult dlRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            // The probe-connection prompt above is shown even when the test is not selected; only
            // the spacer step and the runs depend on selection.
            if (testCase.TestResultObject.m_IsSelected)
            {
                if (CommonHelper.ForceStoptestCase) return false;
                dlRes = FWAppObj.FWHost.ShowMessage("Please place 5.0mm Spacer in between TPR#5 coil and Off-centered (FOD#1) then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                {
                    if (dlRes == DialogResult.OK)
                    {
                        // Cleared here because RunFODtestCase returns false at once while this
                        // flag is set.
                        CommonHelper.IsSkip_testCase = false;
                        // First run uses a 1000 mA maximum load and a 60 °C limit.
                        RunFOD(1000, testCase.TestResultObject, 60);
                    }
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            // After the runs, the FOD load is put back in CP mode when that property is enabled.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.EnableFODLoadControl))
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.CP_Mode);
            return functionReturnValue;
        }

        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool functionReturnValue = false;
            double TestDuration, detachCurrent;
            try
            {
                // Each pass is one run. A false return ends the loop with a thermomux error; every
                // other outcome either returns a verdict or loops again at a lower load.
                while (true)
                {
                    TestDuration = 0;
                    detachCurrent = 0;
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // Checked after the run, since a stop or overheat can happen while
                        // RunFODtestCase is waiting on messages.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return functionReturnValue;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            return functionReturnValue;
                        }
                        if (CommonHelper.DigitalPingMaxRetry == true)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Error);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return functionReturnValue;
                        }
                        else if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult dlg = DialogResult.None;
                            // A detach current above 50 mA means another run is needed, so the
                            // operator must first let the object cool; Cancel aborts the test. At
                            // 50 mA or below no cool-down is asked for.
                            if (detachCurrent > 50)
                                dlg = CoolDownFOD(detachCurrent);
                            else
                                dlg = DialogResult.OK;
                            if (dlg == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // Never empty here, because RunFODtestCase returns true only
                                    // after adding its run's peak. FirstOrDefault reports the
                                    // first run number holding that peak value.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key+ ", Spec Limit is [ <" + maxtemp + " °C]");
                                        
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Celcius, "None"));
                                    return functionReturnValue;
                                }
                                else
                                {
                                    // The next run's maximum load is 50 mA below the detach
                                    // current, but never below 50. Example: detach at 420 mA gives
                                    // 370; detach at 90 mA gives 40, which is raised to 50.
                                    dmaxcurrent_mA = (int)detachCurrent - 50;
                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return functionReturnValue;
                            }
                        }
                        else
                        {
                            // Grades on the hottest of all runs so far, passing when it is at most
                            // 60 °C.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Celcius, "None"));
                            return functionReturnValue;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.Error);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the runs, dialogs or result updates ends the test as Aborted
                // after being logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                qITestResult.UpdateTestResult(TestResult.Aborted);
                qITestResult.UpdateTestDesc("unable to run complete Test case.");
            }
            return functionReturnValue;
        }

        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            // Returns true only when temperature data was available and the run went through.
            // TestDuration and detachCurrent are then derived from the Pass/Fail messages the
            // transmitter sent.
            bool functionReturnValue = false;
            TestDuration = 0;
            detachCurrent = 0;
            icount++;
            if (CommonHelper.ForceStoptestCase) return false;
            if (CommonHelper.IsSkip_testCase) return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: "
                + dmaxcurrent_mA.ToString() + " mA");
            // Channels recorded by the capture for this run.
            List<MeasurementChannels> listmeasure = new List<MeasurementChannels> { MeasurementChannels.RX_Set_Pt, MeasurementChannels.RX_Coil_Out, MeasurementChannels.RX_LDO_Out, MeasurementChannels.RX_Rec_Out, MeasurementChannels.RX_Lmt_Start_mA, MeasurementChannels.RX_Lmt_Min_mA };
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // The capture is named TestId + icount. The finally block stops it under the same
            // name, and ValidateTest renames it.
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), listmeasure, true, 495);
            try
            {
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                functionReturnValue = true;
                // The coil stays off the base while the tester is cleared, the coil selected and
                // the load limits set. It is only placed after StartTestCase.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_BASE_APP_TestCoil_5, true, true); // Select Calibration Coil
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000); // Configure Max Rectified Volatege to 5000mv
                // Uses the current dmaxcurrent_mA, so each retry from RunFOD runs at its lowered
                // maximum. The 50 mA minimum below matches the floor RunFOD applies.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1); // Configure output current to test case maximum load current
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1); // Configure output current to test case minimum load current
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase(29, 1, CoilType.TPR_BASE_APP_TestCoil_5, false, false);
                m_ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                // Peak-temperature tracking is on only while waiting for messages; the peak is
                // read below and tracking is turned off again in finally.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // First wait checks for the digital ping described by AddStatusMsgs_A.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // When the last message is a Ping, no Abort or Fail was reported and no overheat
                // was flagged, a second wait runs. It lasts whatever is left of the 10-minute
                // window after the last Calibration1 phase, plus 10.
                if ((ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Ping) && (ObjComm.m_StrmSrv.FWAserMsgList.Find(e => e.testStatus == TestStatus.Abort) == null) && (ObjComm.m_StrmSrv.FWAserMsgList.Find(e => e.testStatus == TestStatus.Fail) == null) && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    var lqImsgscalibrate = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(e => e.PhaseType == Phase_Type.Calibration1).LastOrDefault()?.qIMsgs;
                    // Example: if that phase lasted 100 units less than _10_MinutesDelay, the
                    // second wait is 110. If there is no such phase, outTime is 0 and the full
                    // delay plus 10 is waited. If the phase lasted at least the delay, only 10 is
                    // waited.
                    var outTime = lqImsgscalibrate == null ? 0 : lqImsgscalibrate.Last().dStopTime - lqImsgscalibrate.First().dStartTime;
                    int _10MinTimeOut = 0;
                    if (outTime < ObjComm.QITimingParameters._10_MinutesDelay)
                        _10MinTimeOut = ObjComm.QITimingParameters._10_MinutesDelay - (int)outTime;
                    ObjComm.waitforvalidMsgsFOD(10, _10MinTimeOut + 10, iFWmsgCount, null, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                var maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, maxtemp);
                // Both lookups take the first Fail and the first Pass message in the list.
                var GBStop = ObjComm.m_StrmSrv.FWAserMsgList.Find(e => e.testStatus == TestStatus.Fail);
                var lowerCurrentFail = ObjComm.m_StrmSrv.FWAserMsgList.Find(e => e.testStatus == TestStatus.Pass);
                // With both present, the duration runs from the end of the Pass message to the
                // start of the Fail message. The detach current is then the Eload value of the
                // nearest earlier message whose type converts to 4076.
                if (GBStop != null && lowerCurrentFail != null)
                {
                    TestDuration = GBStop.dStartTime - lowerCurrentFail.dStopTime;
                    // Stops before index 0. If no matching message is found, detachCurrent stays
                    // 0, and RunFOD then grades instead of retrying.
                    for (int i = GBStop.iMsgInd - 1; i > 0; i--)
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
                    // Defaults to the configured maximum when no Fail message was seen.
                    detachCurrent = dmaxcurrent_mA;
                    if (lowerCurrentFail != null)
                    {
                        // The duration here runs from the start of the Pass message to the end of
                        // the last QI message.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - lowerCurrentFail.dStartTime;
                        bool detachEload_Mode = false;
                        // Takes the most recent message whose type converts to 4076 and records
                        // whether its Eload was in CP mode.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.CP_Mode)
                                    detachEload_Mode = true;
                                else
                                    detachEload_Mode = false;
                                break;
                            }
                        }
                        if (detachEload_Mode == true)
                        {
                            // A CP-mode detach sets detachCurrent to -1, which RunFOD treats as 50
                            // mA or below and grades without a cool-down. The assignment to
                            // dmaxcurrent_mA only changes the local parameter.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // No temperature data: returns false, and RunFOD reports a thermomux error.
                detachCurrent = dmaxcurrent_mA;
                functionReturnValue = false;
            }
            }
            finally
            {
                // Runs on both success and exception, so tracking is turned off and the capture
                // started above is always stopped.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                CommonHelper.IsTestcasesavin = false;
                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Switches the thermomux on if it is not delivering data, so the temperature can be
        /// watched while cooling. OK lets RunFOD start another run; Cancel makes it abort.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dlg = DialogResult.Cancel;
            if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dlg = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n" +
            "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return dlg;
        }

        /// <summary>
        /// Renames the capture of the latest run (TestId + icount) to the plain TestId. It returns
        /// false, and failures are only logged.
        /// </summary>
        public bool ValidateTest()
        {
            bool functionReturnValue = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Builds the expected-status set for the first wait: a single digital-ping entry, with the
        /// text shown when the ping is or is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> listExpMsg = new List<StatusMessageElement>();
            StatusMessageElement StatusElem = new StatusMessageElement(MsgType.Ping, false, 1, MsgDecodedEnum.PING_DIGITAL_MSG_RECEIVED);
            StatusElem.strReceivedExpData = "Tester established Communication with BSUT.";
            StatusElem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            listExpMsg.Add(StatusElem);
            return new StatusMessage(listExpMsg, 1);
        }
        #endregion
    }
}
