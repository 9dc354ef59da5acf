/*
 * Runs a foreign-object heating test on an MP2 transmitter profile. ExecuteTestcase prompts the
 * operator, derives a starting maximum load current from CommonHelper.PotentialPowerValue and
 * hands control to RunFOD. RunFOD repeats RunFODtestCase, and each run configures the tester load,
 * waits on streamed messages and records that run's peak temperature in itempvalues under the run
 * counter icount. When a run's duration falls between 0 and 550 and its cut-off current is above
 * 400 mA, the operator lets the object cool and the next run starts 50 mA below the cut-off;
 * otherwise the highest recorded temperature is judged against the limit. Results go into the
 * QITestResult object and the measurement list, while the Boolean returns stay false.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using Microsoft.Win32;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC4a : iTestCase
    {
        /// <summary>
        /// Shared tester communication object, fetched in the constructor; every tester call,
        /// stream service and message list in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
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

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Peak temperature per run, keyed by the run number from icount; it is never cleared here,
        /// so the final verdict takes the maximum over every run this instance has made.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// icount is incremented at the start of every RunFODtestCase call, even calls that return
        /// early, so keys and capture names are unique per attempt; iFWmsgCount stays 0 in this
        /// class and is passed to the message waits.
        /// </summary>
        private int icount = 0; private int iFWmsgCount = 0;
        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC4a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region "ITestCase Interface implementation"
        /// <summary>
        /// Returns false on every path; the pass/fail outcome is written into
        /// testObj.TestResultObject instead.
        /// </summary>
        public Boolean ExecuteTestcase()
        {
            Boolean ret = false;
            if (LordeLix.QIHelper._dutProfile == DutProfile.MP2)
            {//only for MP2
                // The temperature stream must be on before RunFODtestCase runs, because it only
                // drives the tester when TemperatureStreamEnable and TemperatureDataEnabled are
                // both true; otherwise the run ends as a thermomux error.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                DialogResult resultProbe = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply result = FWAppObj.FWHost.ShowMessage("Please place TPR#MP3 on BSUT along with Offset FOD", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    if (result.ResponseButton == ResponseButton.OK)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        // Scales 1250 mA by the potential power over 15 in integer arithmetic: a
                        // power of 15 gives 1250 mA, and 10 gives 12500 / 15 = 833 mA; the cast
                        // drops any fractional power before multiplying.
                        int dmaxcurrent_mA = (1250 * (int)CommonHelper.PotentialPowerValue) / 15;
                        // 60 is the limit in °C that RunFOD compares the peak temperature against.
                        RunFOD(dmaxcurrent_mA, testCase.TestResultObject, 60, CoilType.Mod_TPR3);
                    }
                }
                // Turned off after the test whether or not the case was selected.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                // In debug mode the electronic load is handed to external control once the test
                // ends.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FWIsDebugMode))
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.ExternalControl);
                
            }
            else
            {
                // Non-MP2 profiles are marked PASS without running anything.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
            return ret;
        }

        public Boolean ValidateTest()
        {
            Boolean ret = false;
            try
            {
                // Renames the last signal capture from the per-run name used by Start_Service
                // (TestId plus run number) to the plain test id, so it picks the latest run's
                // capture.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StackTrace, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return ret;
        }

        //TD_5_4_3_2_Test_FOD_MP_TC_4a
        public Boolean RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp, CoilType coil)
        {
            // Loops until a verdict. Each pass calls RunFODtestCase, then checks force-stop,
            // over-temperature and digital ping retries in that order; after that, the run's
            // duration and cut-off current decide between retrying at a lower current and judging
            // the peak temperature. Example: a run of duration 300 cut off at 900 mA retries at
            // 850 mA once the operator confirms cooling.
            Boolean ret = false;
            try
            {
                while (true)
                {
                    double TestDuration = 0.0;
                    double detachCurrent = 0.0;
                    if(RunFODtestCase(dmaxcurrent_mA, coil, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // These global flags are set elsewhere during the run; the
                        // over-temperature and ping flags are reset before returning so they don't
                        // carry into the next test case.
                        if (CommonHelper.ForceStoptestCase == true)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return ret;
                        }
                        if (ModuleHelperTPR.fodReachedMaxTemp == true)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc("Tester Force stopped Testcase due to reading high temperature (" + FWAppObj.FWHost.RTDataManager.MaxTemperatureValue + "°C)");
                            return ret;
                        }
                        
                        if((CommonHelper.DigitalPingMaxRetry==true))
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Error);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return ret;
                        }

                        // A duration inside (0, 550) marks a run the transmitter ended early. Zero
                        // means no passed message was found, and 550 or more counts as a full run;
                        // both go straight to the temperature verdict.
                        if ((TestDuration) > 0.0 && (TestDuration) < 550)
                        {
                            DialogResult result1 = DialogResult.None;
                            // Cooling is only asked for when another run will follow; a cut-off at
                            // or below 400 mA ends the test.
                            if (detachCurrent > 400)
                                result1 = CoolDownFOD(detachCurrent);
                            else result1 = DialogResult.OK;
                            if (result1 == DialogResult.OK)
                            {
                                // A detachCurrent of -1, set when the last load message was under
                                // external control, also lands here.
                                if (detachCurrent <= 400)
                                {
                                    // itempvalues is never empty here, since RunFODtestCase
                                    // returns true only after adding the current run's peak.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // FirstOrDefault picks the earliest run holding that peak
                                        // if several runs tie.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Cel, "None"));
                                    return ret;
                                }
                                // The next run's maximum load is 50 mA under the cut-off, floored
                                // at 400: a cut-off at 420 gives 370, which is raised to 400.
                                dmaxcurrent_mA = (int)detachCurrent - 50;
                                if(dmaxcurrent_mA<=400)
                                    dmaxcurrent_mA = 400;

                            }
                            else
                            {
                                // Cancel on the cool-down prompt aborts the whole case.
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return ret;
                            }

                        }
                        else
                        {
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
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Cel, "None"));
                            return ret;
                        }
                    }
                    else
                    {
                        // RunFODtestCase also returns false when the case was force-stopped or
                        // skipped before starting, and those cases are reported with this same
                        // thermomux message.
                        qITestResult.UpdateTestResult(TestResult.Error);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }

               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StackTrace, testCase.TestId + " -> ValidateTest()" + ex);
                qITestResult.UpdateTestResult(TestResult.Error);
                qITestResult.UpdateTestDesc("unable to run complete Test case.");
            }
            return ret;
        }
        /// <summary>
        /// Performs one heating run and reports through out parameters. TestDuration is the time
        /// between the passed and failed status messages, or up to the last QI message when no
        /// failure came. detachCurrent is the EloadValue of the last 0xFEC-type message found.
        /// Returns true only when temperature data was available, and in that case always after
        /// storing this run's peak in itempvalues.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent,int maxTemp)// Qi2.0 FOD
        {
            bool retVal = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Counted before the early exits so every call gets a new run number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase == true)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StackTrace, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            List<MeasurementChannels> channelnum = new List<MeasurementChannels>() {
                MeasurementChannels.InputPower,
                MeasurementChannels.OutputPower,
                MeasurementChannels.ReceivedPower,
                MeasurementChannels.AlignmentMarginPer,
                MeasurementChannels.CoilTemperature,
                MeasurementChannels.EnvironmentTemperature
            };
            // Clears earlier data so the peak temperature and message lists belong to this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // The capture is named TestId plus the run number, the same name Stop_Service uses at
            // the end.
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), channelnum, true, 0xDF);
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == true && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled==true )
            {
                retVal = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                Int32 mVRectifiedVoltage = 12000; //12v
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(mVRectifiedVoltage);
                // The maximum load is the current under test; the minimum stays at 50 mA.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1.0);// Qi2.0 FOD
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1.0);
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase((ushort)TestAllocation.ALLOC_QI_FOD_TEST_END_CALIB, 1, coil, true);
                // The offset values depend only on whether potential power exceeds 10.
                if (CommonHelper.PotentialPowerValue > 10)
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 705, 705, 705 }, new List<double>() { 0, 0, 0 });
                else
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 470, 470, 470 }, new List<double>() { 0, 0, 0 });

                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);


                // Peak tracking runs only from placement until the waits finish, so the
                // MaxTemperatureValue read below covers this run.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait uses AddStatusMsgs to show whether communication with the BSUT
                // was established; its timeout is the ten-minute delay parameter.
                ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, maxTemp);
                // A second wait is only needed when power transfer is still going: the last
                // message is a control message, there is no aborted or failed status, and there
                // was no over-temperature stop.
                if (ObjComm.m_StrmSrv.QiMsgList.Any() && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.QiCTrl && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Aborted) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Failed) == null && !ModuleHelperTPR.fodReachedMaxTemp)

                {
                    List<QIMsg> allQIControlMsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.LoadModulation).LastOrDefault()?.qIMsgs ?? new List<QIMsg>();
                    // Length of the last load-modulation phase, from its first message's start to
                    // its last message's stop; with no such phase it equals the full delay, so the
                    // second wait is just 10.
                    double PhaseTransitionDuration = allQIControlMsgs.Count > 0 ? allQIControlMsgs.Last().dStopTime - allQIControlMsgs.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;
                    int waitTimeOutSpec = 0;
                    // Waits out the rest of the ten-minute window plus 10. For example, a delay of
                    // 600 and a phase of 450 give a wait of 160.
                    if (PhaseTransitionDuration < ObjComm.QITimingParameters._10_MinutesDelay)
                        waitTimeOutSpec = ObjComm.QITimingParameters._10_MinutesDelay - (int)PhaseTransitionDuration;

                    ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, waitTimeOutSpec + 10, iFWmsgCount, null, waitTimeOutSpec + 10, maxTemp);

                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                var maxValTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, maxValTemp);
                // The first failed and first passed status messages found bound the run.
                var fodM = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Failed);
                var sucM = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Passed);
                if (fodM != null && sucM != null)
                {
                    // Duration from the end of the passed message to the start of the failure.
                    TestDuration = fodM.dStartTime - sucM.dStopTime;
                    // Walks backwards from just before the failure, using iMsgInd as its position
                    // in FWAserMsgList, and takes the EloadValue of the nearest 0xFEC-type
                    // message. Index 0 is not checked, and if no match is found detachCurrent
                    // stays 0.
                    for (int fi = fodM.iMsgInd - 1; fi > 0; fi--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[fi].msgType == 0xFEC)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[fi].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // With no failure message, the configured maximum counts as the cut-off; if
                    // there is also no passed message, TestDuration stays 0 and RunFOD judges
                    // temperature.
                    detachCurrent = dmaxcurrent_mA;
                    if (sucM != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - sucM.dStartTime;
                        bool externalmode = false;
                        for (int fi = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; fi > 0; fi--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[fi].msgType == 0xFEC)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[fi].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[fi].eloadMode == EloadMode.ExternalControl)
                                    externalmode = true;
                                else externalmode = false;
                                break;

                            }
                        }
                        // -1 makes RunFOD treat the run as at or below 400 mA and go to the
                        // temperature verdict.
                        if (externalmode)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Without temperature data nothing is configured or run; returning false makes
                // RunFOD report a thermomux error.
                detachCurrent = dmaxcurrent_mA;
                retVal = false;
            }

            CommonHelper.IsTestcasesavin = false;
            // Stops the service started above under the same run name; the early returns at the
            // top skip this because no service has been started by then.
            ObjComm.Stop_Service(testCase.TestId + icount.ToString());
            return retVal;

        }
        #endregion
        /// <summary>
        /// Shows an OK/Cancel prompt with the cut-off current and returns the button pressed;
        /// RunFOD retries only on OK. The thermomux is switched on first if temperature data is
        /// off.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult cancelSelected = DialogResult.Cancel;
            if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            cancelSelected = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return cancelSelected;
        }

        /// <summary>
        /// Builds the single expected-message description used by the first wait: a QiCTrl message
        /// decoded as charge state, with texts for when it has or hasn't arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> FWStatusMessageElementsList = new List<StatusMessageElement>();
            StatusMessageElement aFWS1 = new StatusMessageElement(MsgType.QiCTrl, false, 1, MsgDecodedEnum.ChrgState, null);
            aFWS1.strReceivedExpData = "Tester established Communication with BSUT.";
            aFWS1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            FWStatusMessageElementsList.Add(aFWS1);
            return new StatusMessage(FWStatusMessageElementsList, 1);
        }
    }

}
