/*
 * Runs a heating test on an off-centred foreign object: the operator places it with the receiver
 * coil, the object is powered up to a maximum load current, and the highest temperature of each
 * run is kept and graded against a limit. ExecuteTestcase turns on temperature streaming and calls
 * RunFOD. RunFOD loops over RunFODtestCase, and each run starts a capture service, configures the
 * tester, waits for messages, then works out a duration and the load current at which power was
 * removed. If a run ends early and the operator confirms cool-down, the next run uses 50 mA less;
 * otherwise the peak temperature is graded. Static flags on CommonHelper and ModuleHelperTPR carry
 * the stop, skip, retry and overheating states between these calls.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using JSONMapperEngine;
using Newtonsoft.Json;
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
    /// Test case driven through iTestCase; testCase must be assigned before ExecuteTestcase, which
    /// reads its TestResultObject and TestId.
    /// </summary>
    public class TD_5_4_3_1_Test_25b_First_Part : iTestCase
    {     
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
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
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call and never reset, so
        /// it keeps growing across executions. testCase.TestId plus this number names each run's
        /// capture service, and ValidateTest renames the capture of the latest run.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to 0 in the constructor and in ExecuteTestcase, then passed unchanged to every
        /// waitforvalidMsgsFOD call.
        /// </summary>
        int iFWmsgCount = 0;

        /// <summary>
        /// Run number (icount) to the highest temperature seen in that run. It is cleared at the
        /// start of each ExecuteTestcase call, so only runs of the current execution are kept.
        /// </summary>
        Dictionary<int,double> itempvalues = new Dictionary<int, double>();

        public TD_5_4_3_1_Test_25b_First_Part()
        {
      
            //Initialize Variables
            iFWmsgCount = 0;
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            // The outcome goes to the test result object; the returned value stays false.
            bool bResult = false;
            iFWmsgCount = 0;
            itempvalues.Clear();
            // Must be set before RunFOD, because RunFODtestCase only runs a session while both
            // TemperatureStreamEnable and TemperatureDataEnabled are true.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            DialogResult dlg = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName,
            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Checks for a user stop before showing the placement prompt, so a stopped run
                // shows no further dialogs.
                if (CommonHelper.ForceStoptestCase) return false;
                dlg = FWAppObj.FWHost.ShowMessage("Please place Off-centered (FOD#1) between TPR#5 and Base Station then click Ok.", FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                if (dlg == DialogResult.OK)
                {
                    // Cleared because RunFODtestCase returns false at once while the skip flag is
                    // set.
                    CommonHelper.IsSkip_testCase = false;
                    // Starts at a 1000 mA maximum load with a 60 °C limit.
                    RunFOD(1000, testCase.TestResultObject, 60);
                }
            }

            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            // The temperature stream is off by now; if the forceful cooling-step property is set,
            // the load is then switched to NVM mode.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.Temp_Coolingstepforceful))
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(AppFrameWork.EloadMode.NVM);
            return bResult;
        }
        /// <summary>
        /// Repeats runs, lowering the maximum load each time, until one run gives a grade or an
        /// abort. A false return from RunFODtestCase is always reported as BLOCK with the thermomux
        /// message, including when it returned early because of a stop or skip flag.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool bResult = false;
            double TestDuration, detachCurrent;
            try
            {
                while(true)
                {
                    TestDuration = 0; detachCurrent = 0;
                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            return false;
                        }
                        // The static overheating flag is cleared here so a later run does not
                        // inherit it.
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(String.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                            return false;
                        }
                        // The retry flag is cleared after use for the same reason, and the result
                        // becomes BLOCK instead of FAIL.
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.BLOCK);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return false;
                        }
                        // Early end: a measured duration in the open range 0 to 550. A duration of
                        // 0 (no timing found) or of 550 and above goes to the grading branch
                        // below.
                        if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult dlg = DialogResult.None;
                            // A detach current of 50 mA or below, including the -1 set for NVM
                            // mode, skips the cool-down prompt and is graded straight away.
                            if (detachCurrent > 50)
                                dlg = CoolDownFOD(detachCurrent);
                            else
                                dlg = DialogResult.OK;
                            if (dlg == DialogResult.OK)
                            {
                                if (detachCurrent <= 50) //Last complete cooldown step
                                {
                                    // Never empty here, because RunFODtestCase adds that run's
                                    // temperature before it returns true.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number is the first key whose value equals the
                                        // maximum. The "##.###" format drops trailing zeros, so
                                        // 45.5 prints as "45.5".
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]", -1);
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]", -1);
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Celsius));
                                    return bResult;
                                }
                                else
                                {
                                    // Example: a detach at 820 mA gives a next maximum of 770. A
                                    // detach at 90 mA gives 40, which is raised to the 50 mA
                                    // floor.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !", -1);
                                return bResult;
                            }
                        }
                        else
                        {
                            // The limit here is the literal 60. ExecuteTestcase passes 60 as
                            // maxtemp, so both branches use the same limit for that call.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]", -1);
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp + " °C]", -1);
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Celsius));
                            return bResult;
                        }

                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.BLOCK);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }
                }
             
            }
            catch (Exception ex)
            {
                // On any exception, peak-temperature tracking is turned off and the current run's
                // service is stopped by its run name before the result is marked Aborted.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
                qITestResult.UpdateTestResult(TestResult.Aborted);
                qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);

            }
            return bResult;
        }

        /// <summary>
        /// One powered session. It returns true only when temperature data was available. Because
        /// icount is incremented before the stop and skip checks, an early return still uses up a
        /// run number.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool bResult = false;
            TestDuration = 0; detachCurrent = 0;
            icount++;
            if (CommonHelper.ForceStoptestCase) return false;
            if (CommonHelper.IsSkip_testCase) return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "FOD test case : Start: Max current: " + dmaxcurrent_mA + " mA");
            // Channels captured by the service for this run.
            List<MeasurementChannels> measurementChannels = new List<MeasurementChannels>() { MeasurementChannels.TX_PWR_TX_INPUT_CURRENT_THREAD, MeasurementChannels.TX_PWR_TX_INPUT_VOLTAGE_THREAD, MeasurementChannels.TX_PWR_RECTIFIED_VOLTAGE_THREAD, MeasurementChannels.TX_PWR_RAILED_AMP_TEMP, MeasurementChannels.TX_PWR_TX_INPUT_POWER_THREAD, MeasurementChannels.TX_PWR_RECTIFIED_POWER_THREAD };
            ////  START Control API.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), measurementChannels, true, 495);
            // Without streamed temperature data there is no session: detachCurrent takes the
            // requested maximum and the method returns false.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bResult = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName,
             MessageBoxButtons.OK, true);
                ControlResult retVal;
                // Configuration order before StartTestCase: clear the previous case, select the
                // coil, set the power, voltage and maximum/minimum load, then set the FOD flag and
                // the 600 ms duration that are read when the test case starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Aux_NoLoadModulation, true);
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
            
                retVal = ObjComm.StartTestCase(29, 1, CoilType.Aux_NoLoadModulation);
                m_ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName,
                 MessageBoxButtons.OK, false);
                // Peak temperature is tracked only from coil placement until the waits end, which
                // limits the recorded maximum to the powered period.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait passes the configuration-packet status message and maxTemp to
                // waitforvalidMsgsFOD.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);
                // When the last message came from the transmitter and there is no Success or Fail
                // assertion and no overheating, the session is treated as still running, and a
                // second wait covers the rest of the delay budget.
                if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Transmitter && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == AppFrameWork.TestStatus.Success) == null
                    && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == AppFrameWork.TestStatus.Fail) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    var lastphase = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.UnknwonPhase).LastOrDefault()?.qIMsgs;
                    double testtime = lastphase == null ? 0 : lastphase.Last().dStopTime - lastphase.First().dStartTime;
                    int additonalwaitforForceStopDchkInterim = 0;
                    // Example: with _10_MinutesDelay at 600 and a last unknown phase spanning 450,
                    // the second wait is 150 + 10 = 160. If the span is 600 or more, only the
                    // extra 10 remains. With no unknown phase, testtime is 0 and the full delay is
                    // added.
                    if (testtime < ObjComm.QITimingParameters._10_MinutesDelay) additonalwaitforForceStopDchkInterim = ObjComm.QITimingParameters._10_MinutesDelay - (int)testtime;
                    ObjComm.waitforvalidMsgsFOD(10, additonalwaitforForceStopDchkInterim + 10, iFWmsgCount, null, maxTemp);
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                var tempValue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Keyed by the run number. Since icount only grows, keys never repeat within the
                // cleared dictionary.
                itempvalues.Add(icount, tempValue);
                AssersionMsg lastVprediction = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == AppFrameWork.TestStatus.Fail);
                AssersionMsg FirstRecType4 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == AppFrameWork.TestStatus.Time_Stamp_1_typ_1);
                if (lastVprediction != null && FirstRecType4 != null)
                {
                    // The duration runs from the end of the first timestamp record to the start of
                    // the Fail assertion. The backward scan then takes the load value of the
                    // nearest load-transition step response before the Fail. If none is found,
                    // detachCurrent stays 0, and RunFOD grades the run.
                    TestDuration = lastVprediction.dStartTime - FirstRecType4.dStopTime;
                    for (int i = lastVprediction.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.ReceivedPowerTransferPhaseBeginningLoadTransitionStepResponse)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue; break;
                        }
                    }
                }
                else
                {
                    // With no Fail assertion, the detach current defaults to the requested
                    // maximum. If a timestamp record exists, the duration runs to the stop time of
                    // the last captured message, and the most recent load-transition step response
                    // supplies the current.
                    detachCurrent = dmaxcurrent_mA;
                    if (FirstRecType4 != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - FirstRecType4.dStartTime;
                        bool isNVM = false;
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.ReceivedPowerTransferPhaseBeginningLoadTransitionStepResponse)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.NVM) isNVM = true;
                                break;
                            }
                        }
                        if (isNVM)
                        {
                            // The -1 marker for an NVM-mode step makes RunFOD treat the run as the
                            // final one (at or below 50) and grade it.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }

                    }

                }
            }
            else
            {
                detachCurrent = dmaxcurrent_mA;
                bResult = false;
            }
            // Runs for both the powered and the no-data paths, so the service started above is
            // always stopped before the method returns.
            CommonHelper.IsTestcasesavin = false;
            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
            return bResult;
        }
        /// <summary>
        /// Asks the operator to wait for the object to cool. OK makes RunFOD retry with a lower
        /// current; Cancel marks the result Aborted. The thermomux is switched on first if
        /// temperature data is off.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dlg = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // "#0.###" prints 820 as "820" and 812.5 as "812.5".
            dlg = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return dlg;
        }

        /// <summary>
        /// Renames the last run's capture (TestId plus icount) to the plain TestId. Errors are only
        /// logged, and the method returns false.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bResult;
        }
        /// <summary>
        /// Builds a one-element status message that expects a configuration identification packet
        /// with a valid checksum. The two texts are what the operator sees when the packet has and
        /// has not arrived. It is used only by the first wait in RunFODtestCase.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ConfigurationIdentificationPkt, false, 1, MsgDecodedEnum.DataPktIsTPConfidWith3ModulationDepthsChecksumValid);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements, 1);
        }
    }


}
