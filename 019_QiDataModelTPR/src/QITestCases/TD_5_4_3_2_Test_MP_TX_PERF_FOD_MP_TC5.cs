/*
 * Runs a foreign-object heating test on an EPP base station. The operator places a receiver coil
 * with an aluminium ring, the tester drives a configured maximum load, and the peak thermomux
 * temperature of each run is recorded. ExecuteTestcase checks the DUT profile and calls RunFOD,
 * which loops over RunFODtestCase. Each run starts a capture service named from the test id and a
 * run counter, configures loads, waits for FOD messages and returns a duration and detach current
 * through out parameters. When power is cut early at high current, CoolDownFOD has the operator
 * let the object cool and RunFOD retries at a lower ceiling; the highest temperature over all runs
 * is judged against the limit.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using System.Threading;
using System.Linq;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC5 : iTestCase
    {
        private  QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        

        private List<QIvalidationhelper> _qivalidation = null;
        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC5()
        {
            // The tester communication object comes from the shared factory and is used for every
            // service start, prompt and configuration call below.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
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

        /// <summary>
        /// Holds the peak temperature of each run, keyed by the run counter icount. Entries build
        /// up across retries and are not cleared here, so the verdict uses the maximum over every
        /// run this instance has made.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// For EPP profiles it enables temperature streaming and prompts for probe wiring and coil
        /// placement. It then runs RunFOD with a 1000 mA starting ceiling, a 60 °C limit and coil
        /// TX7. The verdict is written to the test result object, and the returned flag stays false
        /// on both branches.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ret_exe_Cond = false;

            if (QIHelper._dutProfile == AppFrameWork.DutProfile.EPP)
            {
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                // RunFOD runs only when the test is selected and the placement prompt returns a
                // Yes response; otherwise this branch writes no result.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    var objresult = FWAppObj.FWHost.ShowMessage("Please place TPR#7 on BSUT along with Aluminium Ring FOD", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    if (objresult.ResponseButton == ResponseButton.Yes)
                    {
                        // Clears any earlier skip so the skip check in RunFODtestCase does not end
                        // the first run at once.
                        CommonHelper.IsSkip_testCase = false;

                        RunFOD(1000, testCase.TestResultObject, 60, CoilType.TX7);
                    }
                }
                // Streaming is turned off after the test whether or not RunFOD was called.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;

                // When the GUI dropdown property is set, the FOD electronic load is put back into
                // continuous mode after the test.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ReadGUIDropdownItem))
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.Continuous);

                return ret_exe_Cond;
            }
            else
            {
                // Non-EPP base stations are not run; they are marked PASS with a description
                // explaining why.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.", -1);

                return ret_exe_Cond;
            }
        }

        /// <summary>
        /// Renames the most recent signal capture. TestId plus icount matches the service name used
        /// by the last RunFODtestCase call, so this must be called after the runs it refers to.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret_exec_cond = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " -> ValidateTest()" + e);
            }
            return ret_exec_cond;
        }

        /// <summary>
        /// Run counter, raised at the start of each RunFODtestCase call, including calls that
        /// return early on force-stop or skip.
        /// </summary>
        int icount = 0;
        int iFWmsgCount = 0;
        /// <summary>
        /// Repeats runs until a verdict is reached. After a true return it checks the force-stop,
        /// over-temperature and digital-ping retry flags in that order, and it resets the last two
        /// once reported. The return value is false on every path.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QiDataResultsModel.QITestResult qITestResult, int maxtemp, CoilType coil)
        {
            bool bret = false;
            try
            {
                while (true)
                {
                    double TestDuration = 0;
                    double detachCurrent = 0;
                    // A false return ends the loop and is reported as a thermomux SystemError.
                    // This covers the force-stop and skip exits as well as a missing temperature
                    // stream.
                    if (RunFODtestCase(dmaxcurrent_mA, coil, out TestDuration, out detachCurrent, maxtemp))
                    {
                        //check for forcestop, test skipped and return
                        if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)", -1);
                            return false;
                        }
                        else if (QiDataResultsModel.CommonHelper.DigitalPingMaxRetry)
                        {
                            QiDataResultsModel.CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.SystemError);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return false;
                        }
                        else if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult drs = DialogResult.None;
                            // Detach currents at or below 400 skip the cool-down prompt. This
                            // includes 0 when no load message was found and -1 for a continuous
                            // load.
                            if (detachCurrent > 400)
                                drs = CoolDownFOD(detachCurrent);
                            else
                                drs = DialogResult.OK;

                            if (drs == DialogResult.OK)
                            {
                                if (detachCurrent <= 400)
                                {
                                    // itempvalues cannot be empty here, because every true return
                                    // from RunFODtestCase first adds that run's peak.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    // PASS needs the peak to be at or below maxtemp. The run
                                    // number in the text is the first key whose peak equals the
                                    // maximum.
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }

                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.DegreeCelcius, "None"));

                                    return bret;
                                }
                                else
                                {
                                    // The next ceiling is 50 mA below the detach point, with a
                                    // floor of 400. For example, detaching at 820 mA gives 770 mA,
                                    // while 430 mA gives 380, which is raised to 400; the loop
                                    // then runs again.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA <= 400)
                                        dmaxcurrent_mA = 400;
                                }
                            }
                            else
                            {
                                // Cancel on the cool-down prompt aborts the whole test instead of
                                // retrying.
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !", -1);
                                return bret;
                            }
                        }
                        else
                        {
                            // A zero duration, from a missing FOD start message or an empty Qi
                            // message list, is judged directly against the limit. So is a duration
                            // of 550 or more; both use the peak over all runs.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }

                            // The stored measurement is the peak over all runs, not just the last
                            // run's value.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.DegreeCelcius, "None"));
                            return bret;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.SystemError);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }

                }
            }
            catch (Exception msg)
            {
                // Exceptions from any run are logged and the method returns false without updating
                // the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " -> ValidateTest()" + msg);
            }
            return bret;
        }


        /// <summary>
        /// Performs one heating run. It returns true only when both the temperature stream and
        /// thermomux data are enabled after the capture service starts. TestDuration and
        /// detachCurrent come from assertion messages collected during the run and remain 0 unless
        /// set below.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool bret = false;
            TestDuration = 0; detachCurrent = 0;
            // Raised before the early exits so every call gets a new capture name and a new
            // itempvalues key.
            icount++;
            if (QiDataResultsModel.CommonHelper.ForceStoptestCase) return false;
            if (QiDataResultsModel.CommonHelper.IsSkip_testCase) return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<MeasurementChannels> m_liMEasureChannels = new List<MeasurementChannels>();
            m_liMEasureChannels.Add(MeasurementChannels.MEAS_CH_I_IN);
            m_liMEasureChannels.Add(MeasurementChannels.MEAS_CH_V_IN);
            m_liMEasureChannels.Add(MeasurementChannels.Rectified_Voltage);
            m_liMEasureChannels.Add(MeasurementChannels.MEAS_CH_I_OUT);
            m_liMEasureChannels.Add(MeasurementChannels.MEAS_CH_AMBIENT_TEMP);
            m_liMEasureChannels.Add(MeasurementChannels.MEAS_CH_DATASTREME_TEMP);

            // The data manager is reset before the service starts so the max-temperature reading
            // covers only this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), m_liMEasureChannels, true, 223);

            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bret = true;
                // Order matters here. The coil is removed and the previous test case cleared
                // first; then coil, reference Q, rectified voltage (5000) and load limits are set
                // before the test case starts.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil);
                int Vout = 5000;

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(Vout);
                // The ceiling passed in by RunFOD is applied here, and the minimum load is fixed
                // at 50.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);

                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase(29, 1, coil, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335, true, 0);

                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                // Max-temperature tracking covers only the time the coil sits with the object,
                // from placement until the waits below finish.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Waits up to the ten-minute delay for FOD messages. AddStatusMsgs reports whether
                // communication with the base station was established.
                ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, maxTemp);
                // The wait is extended when the last Qi message is an FOD end-power-transfer and
                // no over-temperature assertion, EPT event or max-temperature flag was seen. The
                // extension makes the full delay elapse from the start of the FOD phase.
                if (ObjComm.m_StrmSrv.QiMsgList.Any() && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.EPT_FOD && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD_Temp_Max) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.API_EPT_EvntSet) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    List<QIMsg> qICromsg = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.FOD).LastOrDefault()?.qIMsgs ?? new List<QIMsg>();
                    // The FOD phase time is the span from the first to the last message of the
                    // last FOD phase. With no such messages it counts as the full delay, so no
                    // extra time is added. For example, with a delay value of 600 and a phase span
                    // of 450, the second wait uses 150 + 10 = 160.
                    double fodtestTime = qICromsg.Count > 0 ? qICromsg.Last().dStopTime - qICromsg.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;
                    int iextratimeDelay = 0;
                    if (fodtestTime < ObjComm.QITimingParameters._10_MinutesDelay)
                        iextratimeDelay = ObjComm.QITimingParameters._10_MinutesDelay - (int)fodtestTime;
                    //Extratime wait for FOD timout Mesg
                    ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, iextratimeDelay + 10, iFWmsgCount, null, (iextratimeDelay + 10), maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double itempval = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Stores this run's peak under its run number; keys cannot collide because icount
                // rises on each call.
                itempvalues.Add(icount, itempval);


                // fodApiStartTime holds the EPT event assertion and fodApiEndTime holds the FOD
                // start assertion. When both are present, the duration runs from the FOD start's
                // stop time to the EPT event's start time.
                AssersionMsg fodApiStartTime = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.API_EPT_EvntSet);
                AssersionMsg fodApiEndTime = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.API_FOD_Start);
                if (fodApiStartTime!=null && fodApiEndTime!=null)
                {
                    TestDuration = fodApiStartTime.dStartTime - fodApiEndTime.dStopTime;

                    // Scans backwards from just before the EPT event for the nearest type 4076
                    // message and takes its e-load value as the detach current. Index 0 is not
                    // checked, and if no match is found detachCurrent stays 0.
                    for (int i = fodApiStartTime.iMsgInd - 1; i > 0; i--)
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
                    // With no EPT event, the detach current defaults to the ceiling. The duration
                    // then runs from the FOD start to the stop time of the last Qi message.
                    detachCurrent = dmaxcurrent_mA;

                    if(fodApiEndTime != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - fodApiEndTime.dStartTime;
                        bool IsExtendedLoad = false;
                        // The latest type 4076 message sets the detach current. If its load mode
                        // was continuous, detachCurrent becomes -1, so RunFOD moves to a verdict
                        // instead of a retry.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == 4076)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Continuous)
                                    IsExtendedLoad = true;
                                else
                                    IsExtendedLoad = false;
                                break;
                            }
                        }

                        if (IsExtendedLoad)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Without temperature data the run returns false, and the detach current is the
                // ceiling.
                detachCurrent = dmaxcurrent_mA;
                bret = false;
            }
            // On both branches the saving flag is cleared and the capture service is stopped under
            // the same name it was started with.
            CommonHelper.IsTestcasesavin = false;
            ObjComm.Stop_Service(testCase.TestId + icount.ToString());

            return bret;
        }

        //helper function which will handle the cool-down messagebox confirmation
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            // Turns the thermomux on if temperature data is off, then asks the operator to wait
            // until the object is back at ambient. OK makes RunFOD retry at a lower ceiling;
            // Cancel aborts the test.
            DialogResult retdr = System.Windows.Forms.DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            retdr = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " +
                "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return retdr;
        }

        /// <summary>
        /// Builds the single status element checked during the first FOD wait. It is an EPT_FOD
        /// connection-established entry, with one text shown when communication is detected and
        /// another when it is not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //add status messages
            List<StatusMessageElement> AddstatusMsgs = new List<StatusMessageElement>();
            //1.AddStatusMsg Connection Established
            StatusMessageElement StatusMessageObj = new StatusMessageElement(AppFrameWork.MsgType.EPT_FOD, false, 1, AppFrameWork.MsgDecodedEnum.ConnectionEstablished);
            StatusMessageObj.strReceivedExpData = "Tester established Communication with BSUT.";
            StatusMessageObj.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            AddstatusMsgs.Add(StatusMessageObj);
            return new StatusMessage(AddstatusMsgs, 1);
        }
    }
}
