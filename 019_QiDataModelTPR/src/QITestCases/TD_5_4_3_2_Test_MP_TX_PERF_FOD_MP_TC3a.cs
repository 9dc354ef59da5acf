/*
 * Runs a foreign-object heating test for an EPP base station using an MP3 test receiver.
 * ExecuteTestcase prompts the operator, derives a maximum load current from the potential power
 * and hands it to RunFOD. RunFOD calls RunFODtestCase in a loop; each call configures the tester,
 * runs one monitored power session and reports its duration and the load current at which power
 * was cut. After an early cut at a high current, RunFOD waits for cool-down and retries 50 mA
 * lower; otherwise it judges the highest temperature from all runs. The run counter and the
 * temperature table persist across retries within one instance.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using JSONMapperEngine;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Results are reported through testCase.TestResultObject and testCase.m_MeasurementObj, not
    /// through the boolean return values.
    /// </summary>
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC3a : iTestCase
    {
        #region iTestcase
        #region Public Variables
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        #endregion

        #region Private Variables
        private TestCaseDetails testObj = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Highest temperature of each run, keyed by run counter. Entries accumulate across
        /// retries, so the verdict uses the maximum over every run and names the run that produced
        /// it.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, including calls that
        /// return early. Each capture name TestId+icount and each itempvalues key therefore differs
        /// within one instance.
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Passed unchanged to both message waits in RunFODtestCase; nothing in this class assigns
        /// it.
        /// </summary>
        private int iFWmsgCount = 0;
        #endregion
        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC3a()
        {
          
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();
            
        }

        /// <summary>
        /// Execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {

            bool bRet = false;
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // RunFODtestCase only configures and runs a session when TemperatureStreamEnable
                // and TemperatureDataEnabled are both true, so streaming is switched on here first
                // and switched off again once the test is over.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                int dmaxcurrent_mA = 0;
                DialogResult dialogRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                if (testCase.TestResultObject.m_IsSelected)
                {

                    if (FWAppObj.FWHost.ShowMessage("Please place TPR#MP3 on BSUT along with centered FOD and 5mm spacer in between.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1).ResponseButton == ResponseButton.OK)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        // Scales 1250 mA by potential power over 15 in integer arithmetic. A power
                        // of 15 gives 1250 mA, and 10 gives 12500/15 = 833 mA. The cast truncates
                        // the power first, so 12.7 counts as 12 and gives 1000 mA.
                        dmaxcurrent_mA = 1250 * (int)CommonHelper.PotentialPowerValue / 15;

                        // 60 is the temperature limit in °C for the pass/fail verdict.
                        RunFOD(dmaxcurrent_mA, testCase.TestResultObject, 60, CoilType.MP3);
                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                // When the FODTestLoadControl property is set, the load is handed back to
                // QiApplication mode, whether or not the test ran.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FODTestLoadControl))
                    m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.QiApplication);
                return bRet;
            }
            else
            {
                // Non-EPP profiles are marked PASS with an explanatory description and are not
                // run.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
                return bRet;
            }
        }

        /// <summary>
        /// Validate Test
        /// </summary>
        /// <returns></returns>

        public bool ValidateTest()
        {
            bool bRet = false;

            try
            {
                // Passes the capture name of the most recent run (TestId plus the current icount,
                // as given to Start_Service) together with TestId. A failure is only logged.
                m_ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, testCase.TestId
                    + " -> ValidateTest()" + ex);
            }
            return bRet;
        }
        /// <summary>
        /// Common function for all SDs
        /// </summary>
        /// <param name="dmaxcurrent_mA"></param>
        /// <param name="qITestResult"></param>
        /// <param name="maxtemp"></param>
        /// <param name="coil"></param>
        /// <returns></returns>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp, CoilType coil)
        {
            bool bRet = false;
            try
            {
                // Each pass runs one session. The loop repeats only after an early cut above 400
                // mA that the operator confirmed as cooled, with a lowered load limit. Every other
                // outcome returns.
                while (true)
                {
                    double TestDuration = 0;
                    double detachCurrent = 0;

                    // False means no session ran: force stop, the skip flag, or temperature data
                    // unavailable. True means a session ran and its maximum temperature was stored
                    // in itempvalues.
                    if (RunFODtestCase(dmaxcurrent_mA, coil, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // Stop conditions raised during the session are checked in order: force
                        // stop, over-temperature, then digital ping retries. The last two flags
                        // are cleared so they do not carry into a later test.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.PARTIAL);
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
                            qITestResult.UpdateTestResult(TestResult.Blocked);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }


                        // A duration above 0 and below 550 is treated as power cut early. A
                        // duration of 0 (no stop timing found), or one of 550 or more, goes
                        // straight to the verdict.
                        if (TestDuration > 0 && TestDuration < 550) // Not enough time to cool down
                        {
                            DialogResult coolDownDialogRes = DialogResult.None;

                            // Only a cut-off above 400 mA prompts for cool-down. At or below 400
                            // mA the result is judged at once; this includes the -1 that
                            // RunFODtestCase sets when the last load step was in QiApplication
                            // mode.
                            if (detachCurrent > 400) // wait for FOD to cool down
                            {
                                coolDownDialogRes = CoolDownFOD(detachCurrent);
                            }
                            else
                                coolDownDialogRes = DialogResult.OK;


                            if (coolDownDialogRes == DialogResult.OK)
                            {
                                if (detachCurrent <= 400)
                                {
                                    // The maximum is taken over all runs so far. The table is not
                                    // empty here because the run that just succeeded added its
                                    // entry. FirstOrDefault names the earliest run holding that
                                    // exact value.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    // The reported temperature measurement is the all-runs
                                    // maximum, not just the last run's.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.DegreesCelcius, "None"));

                                    return bRet;
                                    
                                }
                                else
                                {
                                    // Retries 50 mA below the cut-off. A cut at 1200 mA reruns at
                                    // 1150 mA. A cut at 430 mA gives 380, which is raised to the
                                    // 400 mA floor before the retry.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA > 400) // limit to 400mA to run in higher power transmitter
                                        continue;
                                    else
                                        dmaxcurrent_mA = 400;
                                }
                            }
                            else
                            {
                                // Any reply other than OK to the cool-down prompt ends the test as
                                // PARTIAL.
                                qITestResult.UpdateTestResult(TestResult.PARTIAL);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return bRet;
                            }
                            continue;
                        }
                        else
                        {
                            // Same verdict as the short-duration path, reached when no early cut
                            // was detected.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.DegreesCelcius, "None"));
                            return bRet;
                        }
                        
                    }
                    else
                    {
                        // Reached whenever RunFODtestCase returns false, including after a force
                        // stop or skip flag before the session started.
                        qITestResult.UpdateTestResult(TestResult.Blocked);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        return bRet;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, testCase.TestId
                    + " -> ValidateTest()" + ex);
                // Any exception from a run or from the verdict ends the test as PARTIAL after
                // logging.
                qITestResult.UpdateTestResult(TestResult.PARTIAL);
                qITestResult.UpdateTestDesc("unable to run complete Test case.");
            }
            return bRet;
        }

        /// <summary>
        /// Common Function to run FOD for different Max Power configurations.
        /// </summary>
        /// <param name="dmaxcurrent_mA">Maximum Current to be tested</param>
        /// <param name="TestDuration">Out Param needed for validation</param>
        /// <param name="detachCurrent">identify the cutoff current</param>
        /// <returns>Run Test case status</returns>
        public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            // Outputs are zeroed first, so every early return reports no duration and no cut-off
            // current.
            bool bRet = false;
            TestDuration = 0;
            detachCurrent = 0;
            icount++;
            if (CommonHelper.ForceStoptestCase)
            {
                return bRet;
            }
            if (CommonHelper.IsSkip_testCase)
            {
                return bRet;
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            var lstLogRes = new List<MeasurementChannels> { MeasurementChannels.PowerTx_RestOffset, MeasurementChannels.PowerTx_ReactOffsetVoltage,
        MeasurementChannels.PowerTx_ReactOffsetCurrent, MeasurementChannels.PowerTx_ReactOffsetPhase,
        MeasurementChannels.PowerTx_BridgeVoltageVrms, MeasurementChannels.PowerTx_BridgeVoltageVrms_1 };

            // Reset happens before the service starts the capture named TestId+icount. The finally
            // block stops the capture under that same name.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            m_ObjComm.Start_Service(testCase.TestId + icount.ToString(), lstLogRes, true, 223);
            try
            {
            // If either temperature flag is off, nothing is configured. The method returns false
            // and reports the requested maximum as detachCurrent.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bRet = true;
                // The coil stays off the station while the tester is reconfigured. The operator
                // places it back with the object only after StartTestCase and the offset setup.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                // Rectified voltage is the same for every run, whatever dmaxcurrent_mA is.
                int potentialPower = 12000;

                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                System.Threading.Thread.Sleep(20);
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(potentialPower);
                // The load range runs from 50 mA to the requested maximum. On retries, the maximum
                // is the lowered value from RunFOD.
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                m_ObjComm.StartTestCase(29, 1, coil, true, false, false);
                // The offset set depends only on whether potential power exceeds 10.
                if (CommonHelper.PotentialPowerValue > 10)
                    m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 705, 705, 705 }, new List<double> { 0, 0, 0 });
                else
                    m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 470, 470, 470 }, new List<double> { 0, 0, 0 });
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                // Enable Max Temperature Monitor Data
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                m_ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait expects an IDLE_Status message, as built by AddStatusMsgs. It is
                // bounded by the 10-minute delay parameter and uses maxTemp as the temperature
                // limit.
                m_ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, m_ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, maxTemp);

                // The session may end idle with no failed or completed assertion and no
                // over-temperature. In that case the base station stopped without finishing, so a
                // second wait covers the rest of the ping timer.
                if (m_ObjComm.m_StrmSrv.QiMsgList.Any() && m_ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.IDLE_Status &&
                    m_ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TEST_FAILED) == null &&
                    m_ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TEST_COMPLETED) == null
                    && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    var tempList = ModuleHelperTPR.updatePhasestoList(m_ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.EndSession).LastOrDefault()?.qIMsgs ?? new List<QIMsg>();
                    // Time already spent is measured across the messages of the last EndSession
                    // phase. With no such messages it counts as the full delay, so only the extra
                    // 10 is waited. Example: delay 600 with 450 elapsed gives temptime 150 and a
                    // second wait of 160.
                    double waitedtime = tempList.Count > 0 ? tempList.Last().dStopTime - tempList.First().dStartTime : m_ObjComm.QITimingParameters._10_MinutesDelay;
                    int temptime = 0;

                    if (waitedtime < m_ObjComm.QITimingParameters._10_MinutesDelay) // Wait for ping timer to expire.
                        temptime = m_ObjComm.QITimingParameters._10_MinutesDelay - (int)waitedtime;
                    m_ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, temptime + 10, iFWmsgCount, null, temptime + 10, maxTemp);
                }
                
                // Disable Max Temperature Monitor Data
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                //save Max Temperature.
                double dMaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Stored under the run counter, which stays unique because icount increments on
                // every call.
                itempvalues.Add(icount, dMaxtemp);

                // Despite its name, assesionMsg_Start holds the TEST_COMPLETED assertion.
                AssersionMsg assesionMsg_Start = m_ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TEST_COMPLETED);
                AssersionMsg assesionMsg_Stop = m_ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_Stop);
                if (assesionMsg_Start != null && assesionMsg_Stop != null)
                {
                    TestDuration = assesionMsg_Start.dStartTime - assesionMsg_Stop.dStopTime;
                    // Walks back from iMsgInd - 1 to index 1 (index 0 is not checked) and takes
                    // the load value of the nearest PowerLoadStepStatus as the cut-off. If none is
                    // found, detachCurrent stays 0.
                    for (int i = assesionMsg_Start.iMsgInd - 1; i > 0; i--)
                    {
                        if (m_ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.PowerLoadStepStatus)
                        {
                            detachCurrent = m_ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a completion message, the cut-off defaults to the requested maximum
                    // unless a load step is found below.
                    detachCurrent = dmaxcurrent_mA;
                    if (assesionMsg_Stop != null)
                    {
                        if (m_ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = m_ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - assesionMsg_Stop.dStartTime;

                        bool bIsMfr = false;
                        // Scans from the last entry back to index 1 for the most recent load step.
                        // Its mode decides bIsMfr.
                        for (int i = m_ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (m_ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.PowerLoadStepStatus)
                            {
                                detachCurrent = m_ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (m_ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.QiApplication)
                                    bIsMfr = true;
                                else
                                    bIsMfr = false;
                                break;
                            }
                        }
                        if (bIsMfr)
                        {
                            // -1 marks a last load step in QiApplication mode. RunFOD treats it as
                            // at or below 400 mA and judges the result without retrying.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Lets RunFOD see the requested maximum, although a false return already routes it
                // to the Blocked result.
                detachCurrent = dmaxcurrent_mA;
                bRet = false;
            }
            }
            finally
            {
                // The service is stopped on every path that gets past the early returns, including
                // when temperature data was not available or the run threw.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                CommonHelper.IsTestcasesavin = false;
                m_ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
            }
            return bRet;
        }

        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dialogRes = DialogResult.Cancel;
            // Turns the thermomux on before prompting, but only if temperature data is not already
            // enabled.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // OK tells RunFOD the object is back at ambient, and it retries with the lowered
            // current. Cancel makes RunFOD end the test as PARTIAL. The current prints with up to
            // three decimals, so 1150 shows as 1150 and 1150.25 as 1150.25.
            dialogRes = m_ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return dialogRes;
        }

        /// <summary>
        /// Add fw status msg function
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {

            // Builds the single expected-message entry for the first wait in RunFODtestCase: an
            // IDLE_Status message, with the text shown when communication has or has not been
            // seen. The second wait passes null instead.
            List<StatusMessageElement> lstAddStatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement allStatusMsgs = new StatusMessageElement(MsgType.IDLE_Status,
                false, 1, MsgDecodedEnum.ReceivedCommunication, null);
            allStatusMsgs.strReceivedExpData = "Tester established Communication with BSUT.";
            allStatusMsgs.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstAddStatusMsgs.Add(allStatusMsgs);
            return new StatusMessage(lstAddStatusMsgs, 1);
        }
        #endregion
    }
}
