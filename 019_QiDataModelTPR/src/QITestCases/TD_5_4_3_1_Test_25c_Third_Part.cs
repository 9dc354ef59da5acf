/*
 * Runs a foreign-object heating test with the tester's electronic load, repeating runs at a lower
 * maximum load until the transmitter no longer cuts power or the operator cancels. ExecuteTestcase
 * enables temperature streaming, prompts for the probe and spacer setup, and calls RunFOD with a
 * 1000 mA start load and a 60 °C limit. Each RunFOD pass calls RunFODtestCase, which captures one
 * run under a name built from the test id and the run counter icount. That run's peak temperature
 * is stored in itempvalues, and the method returns a duration and a detach current through out
 * parameters. RunFOD uses those outputs and several CommonHelper and ModuleHelperTPR flags to
 * choose a verdict, or it lowers the load and runs again.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_1_Test_25c_Third_Part : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call. It suffixes the
        /// capture name used by Start_Service, Stop_Service and ValidateTest, and it keys
        /// itempvalues; it is never reset, so numbering continues across ExecuteTestcase calls on
        /// the same instance.
        /// </summary>
        int icount = 0;
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature of each completed run, keyed by run number; RunFOD reports the highest
        /// value over all runs.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        public TD_5_4_3_1_Test_25c_Third_Part()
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

        /// <summary>
        /// The verdict is written to testCase.TestResultObject by RunFOD; the value returned here
        /// is the local iresult, which is never assigned after being set to false.
        /// </summary>
        public bool ExecuteTestcase()
        {

            bool iresult = false;
            iFWmsgCount = 0;
            // RunFODtestCase only performs a run while both TemperatureStreamEnable and
            // TemperatureDataEnabled are true, so streaming is switched on here first and off
            // again after the test.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;

            DialogResult dlgresult = FWAppObj.FWHost.ShowMessage(@"Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            if (testCase.TestResultObject.m_IsSelected)
            {
                if (CommonHelper.ForceStoptestCase)
                    return false;

                dlgresult = FWAppObj.FWHost.ShowMessage(@"Please place 5.0mm Spacer in between TPR#5 coil and FOD Aluminium ring (FOD#2) then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                if (dlgresult == DialogResult.OK)
                {
                    // RunFODtestCase returns false straight away while IsSkip_testCase is set, so
                    // it is cleared before the first run.
                    CommonHelper.IsSkip_testCase = false;
                    RunFOD(1000, testCase.TestResultObject, 60);
                }
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            // In communication mode the load is put into ChargerOff once the test is over.
            if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CommunicationMode))
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.ChargerOff);

            return iresult;
        }

        /// <summary>
        /// Each loop pass performs one run. The checks are made in a fixed order: force stop gives
        /// Aborted, an over-temperature stop gives FAIL, and exceeded ping retries give NA. A
        /// duration strictly between 0 and 550 means another run at a lower load may follow, and
        /// any other duration ends with a verdict. Every path returns finalresult, which stays
        /// false.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool finalresult = false;
            double dTempTemp = 0.0f;
            double dCutoffCurrentmA = 0.0f;

            try
            {
                while (true)
                {
                    dTempTemp = 0;
                    dCutoffCurrentmA = 0;
                    // A false return means the run was stopped, skipped or got no temperature
                    // data; the result is then NA and the loop breaks.
                    if (RunFODtestCase(dmaxcurrent_mA, out dTempTemp, out dCutoffCurrentmA, maxtemp))
                    {
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The shared flags are cleared once consumed so that a later test does
                            // not see them.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            return false;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.NA);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        else if ((dTempTemp > 0.0f) && (dTempTemp < 550.0f))
                        {
                            DialogResult dlgRslt = DialogResult.None;
                            // A detach current of 50 mA or less is the load floor, so no cool-down
                            // prompt is shown and the verdict is computed straight away.
                            if (dCutoffCurrentmA > 50)
                                dlgRslt = CoolDownFOD(dCutoffCurrentmA);
                            else
                                dlgRslt = DialogResult.OK;

                            if (dlgRslt == DialogResult.OK)
                            {
                                if (dCutoffCurrentmA <= 50)
                                {
                                    // itempvalues cannot be empty here, because RunFODtestCase
                                    // adds an entry before returning true.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number is the first key whose value equals the
                                        // peak. "##.###" prints 45.5 as "45.5" and 0.5 as ".5".
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Celsius));
                                    return finalresult;
                                }
                                else
                                {
                                    // Example: a detach at 480 mA gives a next maximum of 430 mA,
                                    // while a detach at 90 mA gives 40, which is raised to the 50
                                    // mA floor. A detach current of -1, set for a ChargerOff load
                                    // change, is at most 50 and so ends the loop with a verdict.
                                    dmaxcurrent_mA = (int)(dCutoffCurrentmA - 50);
                                    if (dmaxcurrent_mA <= 50) dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test as Aborted.
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return finalresult;
                            }
                        }
                        else
                        {
                            // Reached when the duration is 0 or less, or 550 or more. The peak is
                            // compared with the literal 60, which equals the maxtemp that
                            // ExecuteTestcase passes, while the message quotes maxtemp.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Celsius));
                            return finalresult;
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.NA);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }

            }
            catch (Exception objExp)
            {
                // Any exception is logged under the "ValidateTest()" label and RunFOD returns
                // false; the test result keeps whatever was last written to it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + objExp);
            }
            return finalresult;
        }

        /// <summary>
        /// Returns true only when temperature streaming and temperature data are both enabled after
        /// the capture service starts. TestDuration and detachCurrent are zero unless derived from
        /// FOD assertion messages, and detachCurrent falls back to dmaxcurrent_mA when no FOD4 and
        /// FOD1 pair is found.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {

            bool bistestRun = false;
            TestDuration = 0;
            detachCurrent = 0;
            // The counter is incremented before the early returns, so stopped or skipped calls
            // also use up a run number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            else if (CommonHelper.IsSkip_testCase == true)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<MeasurementChannels> cmsr = new List<MeasurementChannels>
                { MeasurementChannels.V, MeasurementChannels.I,MeasurementChannels.TX_Temperature,
                MeasurementChannels.TX_AmbientTemperature,MeasurementChannels.MMA_StateID,
                MeasurementChannels.PRU_Temperature,};

            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            // The capture name, test id plus run number, must match the one passed to Stop_Service
            // at the end of the run.
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), cmsr, true, 495);
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bistestRun = true;
                // Setup order: the operator removes the coil, the previous test case is cleared,
                // coil TPR1 is selected, RPP, rectified voltage and the load range are configured,
                // FOD mode is enabled with its 600 ms duration, and the test case is started
                // before the operator places the coil.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                System.Threading.Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR1);
                System.Threading.Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA);
                // The 50 mA minimum load matches the floor that RunFOD applies when lowering the
                // maximum.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50);
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase(29, 1, CoilType.TPR1, false, false);


                m_ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                // Max-temperature tracking stays on only for the waits, and MaxTemperatureValue is
                // read after it is switched off.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait uses the status message from AddStatusMsgs_A, which reports
                // whether a DID has been received yet.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);

                // A second wait runs only while communication is still active: the last Qi message
                // is a receive, there is no TEMP1 or FOD4 assertion, and the temperature limit has
                // not been hit.
                if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.iReceive && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TEMP1) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD4) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {

                    List<QIMsg> lastphase = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Pinging).LastOrDefault()?.qIMsgs;
                    // Worked example, with D being _10_MinutesDelay: if the last Pinging phase
                    // spans 120.4, remTime is D − 120 and the wait is D − 110. If the span is at
                    // least D, remTime stays 0 and the wait is 10.
                    double dpingduration = lastphase == null ? 0 : lastphase.Last().dStopTime - lastphase.First().dStartTime;
                    int remTime = 0;
                    if ((dpingduration) < ObjComm.QITimingParameters._10_MinutesDelay)
                        remTime = ObjComm.QITimingParameters._10_MinutesDelay - (int)dpingduration;
                    ObjComm.waitforvalidMsgsFOD(10, remTime + 10, iFWmsgCount, null, maxTemp);
                }

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double gettemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

                itempvalues.Add(icount, gettemp);

                AssersionMsg Ass1 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD4);
                AssersionMsg Ass2 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD1);
                if (Ass1 != null && Ass2 != null)
                {
                    // The duration is the gap from the end of the FOD1 assertion to the start of
                    // FOD4. detachCurrent is taken from the nearest EloadChange found by scanning
                    // backward from FOD4's index.
                    TestDuration = Ass1.dStartTime - Ass2.dStopTime;
                    for (int i = Ass1.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.EloadChange)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    detachCurrent = dmaxcurrent_mA;
                    // With only FOD1 present, the duration runs from FOD1's start to the stop time
                    // of the last Qi message. detachCurrent comes from the last EloadChange in the
                    // list, and it becomes -1 when that change was ChargerOff.
                    if (Ass2 != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - Ass2.dStartTime;
                        bool ischargerOffBeforeFOD = false;
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.EloadChange)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.ChargerOff)
                                    ischargerOffBeforeFOD = true;
                                else
                                    ischargerOffBeforeFOD = false;
                                break;
                            }
                        }

                        if (ischargerOffBeforeFOD)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }

                    }

                }
            }
            else
            {
                // When temperature data is not available, no run happens and RunFOD reports NA.
                detachCurrent = dmaxcurrent_mA;
                bistestRun = false;
            }
            CommonHelper.IsTestcasesavin = false;
            // The service is stopped under the same run-suffixed name for every call that got past
            // the early returns.
            ObjComm.Stop_Service(testCase.TestId + icount.ToString());

            return bistestRun;
        }

        /// <summary>
        /// If temperature data is off, the thermomux is re-enabled so the operator can watch the
        /// FOD cool, and then an OK/Cancel prompt is shown. RunFOD treats OK as continue at a lower
        /// load and anything else as abort. "#0.###" prints 480 as "480" and 0.5 as "0.5".
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dlgResult = DialogResult.Cancel;

            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            dlgResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " + "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return dlgResult;
        }
        #region ValidateTest
        /// <summary>
        /// Renames the last signal capture from its run-suffixed name to the bare test id, using
        /// the current icount; it returns false, and any exception is only logged.
        /// </summary>
        public bool ValidateTest()
        {

            bool bFinalRes = false;

            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception objExp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + objExp);
            }
            return bFinalRes;
        }
        #endregion

        /// <summary>
        /// Builds a status message with a single element that expects a DID receive and carries the
        /// operator texts for the received and not-yet-received states; it is used only by the
        /// first wait of each run.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> elem = new List<StatusMessageElement>();
            StatusMessageElement objElem_1 = new StatusMessageElement(MsgType.iReceive, false, 1, MsgDecodedEnum.DID
                            );
            objElem_1.strReceivedExpData = "Tester established Communication with BSUT.";
            objElem_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            elem.Add(objElem_1);
            StatusMessage res = new StatusMessage(elem, 1);
            return res;
        }
    }

}
