/*
 * Runs a foreign-object heating test for EPP base stations, where a receiver coil sits on the base
 * station together with aluminium foil and the foil's highest temperature is checked against a
 * limit. ExecuteTestcase asks the operator to attach the thermomux probes and place the coil,
 * works out a starting maximum load, and hands off to RunFOD. RunFOD calls RunFODtestCase in a
 * loop. Each run starts a signal capture, sets up the tester load, waits for messages, and records
 * that run's peak temperature in itempvalues under the run counter icount. When the transmitter
 * cuts power early at a load above 400 mA, CoolDownFOD lets the foil cool and the next run starts
 * 50 mA lower. Otherwise the highest recorded temperature decides PASS or FAIL. ValidateTest
 * reuses icount to rename the last capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using LordeLix;
using ModuleHelperTPR = QiDataModelTPR.ModuleHelperTPR;
using TelroTraTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC6a : iTestCase
    {
        #region Private Members

        /// <summary>
        /// Shared tester communication object, used for capture services, tester API calls and
        /// message waits.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Peak temperature of each run, keyed by icount at the time of that run; keys stay unique
        /// because icount is incremented before each Add, and entries accumulate across retries of
        /// this instance.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, even one that
        /// returns early, and appended to TestId to name each capture.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Message count handed to both message waits; nothing in this class changes it from 0.
        /// </summary>
        int iFWmsgCount = 0;
        #endregion

        #region Constructor

        /// <summary>
        /// Picks up the shared tester configuration and starts with an empty validation list.
        /// </summary>
        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC6a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();         
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Public Interface Members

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
        #endregion


        #region Execute
        /// <summary>
        /// Always returns false; the outcome is written to testCase.TestResultObject, by RunFOD for
        /// EPP profiles or directly for other profiles.
        /// </summary>
        public bool ExecuteTestcase()
        {
            var fbRtnValue = false;

            if(QIHelper._dutProfile == DutProfile.EPP)
            {
                // RunFODtestCase only performs a run when both this stream flag and
                // TemperatureDataEnabled are true, so it is set before any run.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;

                DialogResult dialog1 = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                                                 FWAppObj.FWHost.AppDisplayName,
                                                 MessageBoxButtons.OK, MessageBoxIcon.Information,
                                                 MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly,
                                                 true);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply wmg = FWAppObj.FWHost.ShowMessage("Please place Coil TPR#MP3 on BSUT along with Aluminium Foil FOD", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    if (wmg.ResponseButton == ResponseButton.OK)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        // The power value is cast to int before multiplying, and the division is
                        // integer division done last: 15 gives 1250*15/15 = 1250 mA, 10 gives
                        // 12500/15 = 833 mA.
                        int dmaxcurrent_mA = 1250 * (int)CommonHelper.PotentialPowerValue / 15;
                        // Foil limit is 80 °C, and the coil used is TPR_2a.
                        RunFOD(dmaxcurrent_mA, testCase.TestResultObject, 80,CoilType.TPR_2a);
                    }
                }

                //Disabling thermostream
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;

                // If the property bag still reports the stream as enabled, the FOD load is put
                // back into manual mode.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TemperatureStreamEnable))
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.ManualMode);

            }
            else
            {
                // Non-EPP profiles are not run; they are marked PASS with a note.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.", -1);
            }
            return fbRtnValue;
        }
        #endregion


        #region Validation
        /// <summary>
        /// Renames the capture saved under TestId plus the current icount to plain TestId;
        /// exceptions are only logged, and the method always returns false.
        /// </summary>
        public bool ValidateTest()
        { 
            bool fbRetValue = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.None, testCase.TestId + " -> ValidateTest()" + e);
            }

            return fbRetValue;
        }
        #endregion

        /// <summary>
        /// Builds the single expected status entry passed to the first message wait in
        /// RunFODtestCase; its two strings are the texts for the test-started status having been
        /// received or not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var eMsgElement1 = new List<StatusMessageElement>();
            StatusMessageElement eTestStatus = new StatusMessageElement(MsgType.Test_Status, false, 1, MsgDecodedEnum.TEST_CASE_STARTED, null);
            eTestStatus.strReceivedExpData = "Tester established Communication with BSUT.";
            eTestStatus.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            eMsgElement1.Add(eTestStatus);
            return new StatusMessage(eMsgElement1, 1);
        }

        /// <summary>
        /// Every return path yields false; the verdict, description and temperature measurement are
        /// recorded on qITestResult and testCase instead.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp,CoilType coil)
        {
            var fbRetValue = false;

            try
            {
                while (true)
                {
                    double testDuration = 0;
                    double detachCurrent = 0;

                    // A false return means no run took place, including when force-stop or skip
                    // was already set on entry, and leads to the ERRTR branch below.
                    if (RunFODtestCase(dmaxcurrent_mA, coil, out testDuration, out detachCurrent, maxtemp))
                    {
                        // Checks run in this order: force stop, over-temperature, digital ping
                        // retries. The two shared flags are cleared here so a later test does not
                        // see them.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.INV);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                                return false;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.ERRTR);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return false;
                        }
                        else if (testDuration > 0 && testDuration < 550)
                        {
                            DialogResult dialogResult = DialogResult.None;

                            // The operator is asked to let the foil cool only when power stopped
                            // above 400 mA; at or below 400 mA the prompt is skipped as if OK was
                            // clicked.
                            if (detachCurrent > 400)
                                dialogResult = CoolDownFOD(detachCurrent);
                            else
                                dialogResult = DialogResult.OK;

                            if (dialogResult == DialogResult.OK)
                            {
                                // A detach at or below 400 mA, including the -1 value meaning the
                                // tester stopped, ends the test with a verdict instead of another
                                // run.
                                if (detachCurrent <= 400)
                                {

                                    // The maximum covers every run so far, and the reported run is
                                    // the first key holding that value: {1: 72.4, 2: 78.1} reports
                                    // 78.1 °C in run 2, which passes against 80.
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
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.C, "None"));

                                    return fbRetValue;
                                }
                                else
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);

                                // Floor for the next run: a detach at 420 mA gives 370 mA, which
                                // is raised to 400 mA.
                                if (dmaxcurrent_mA < 400)
                                    dmaxcurrent_mA = 400;

                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test as INV.
                                qITestResult.UpdateTestResult(TestResult.INV);
                                qITestResult.UpdateTestDesc("Test aborted !", -1);
                                return fbRetValue;
                            }
                        }
                        else
                        {
                            // The run lasted its full length, or no duration was found, so the
                            // verdict comes from the highest temperature recorded across all runs.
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

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.C, "None"));

                            return fbRetValue;
                        }
                    }
                    else
                    {
                        // Leaving the loop falls through to the final return false.
                        qITestResult.UpdateTestResult(TestResult.ERRTR);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception during the runs is logged and the result is set to ERRTR.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.None, testCase.TestId + " -> " + "ValidateTest()" + e);
                qITestResult.UpdateTestResult(TestResult.ERRTR);
                qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
            }

            return fbRetValue;

        }

        /// <summary>
        /// Returns true only when temperature streaming and data were both enabled; TestDuration
        /// and detachCurrent stay 0 on the early returns.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool fbRetValue = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so a skipped call still uses up a run number.
            icount++;

            if (CommonHelper.ForceStoptestCase)
                return false;
            
            if (CommonHelper.IsSkip_testCase)
                return false;


            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.None, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<MeasurementChannels> mList = new List<MeasurementChannels>() { MeasurementChannels.TX_IN_VOLTAGE, MeasurementChannels.TX_IN_CURRENT, MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.TX_COIL_TEMPERATURE, MeasurementChannels.TX_ENV_TEMPERATURE };
            // The data manager is reset so MaxTemperatureValue reflects this run only.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // The capture is named TestId plus icount; Stop_Service at the end uses the same name,
            // and ValidateTest renames it.
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), mList, true, 223);

            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == true && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == true)
            {

                fbRetValue = true;
               
                // The coil is removed while the tester is reconfigured, and placed back with the
                // foil at the second prompt further down.
                m_ObjComm.ShowMessage_Place_and_remove("Remove " + coil.ToString() + " Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                int iVout = 12000;

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                System.Threading.Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(iVout);
                // The load runs between 50 mA and the maximum passed in by RunFOD.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                QIHelper.IsFODTestEnabled = true;
                // The FOD duration of 600 is set before StartTestCase begins the run.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase(29, 1, coil, true, false,false);
                // Offset entries depend on whether the potential power is above 10: three entries
                // of 705 above it, otherwise three of 470, each with a zero second value.
                if (CommonHelper.PotentialPowerValue > 10)
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 705, 705, 705 }, new List<double>() { 0, 0, 0 });
                else
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 470, 470, 470 }, new List<double>() { 0, 0, 0 });


                m_ObjComm.ShowMessage_Place_and_remove("Place " + coil.ToString() + " Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);


                // Peak tracking is on only during the message waits; it is turned off before
                // MaxTemperatureValue is read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
 
                ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10,
                           ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, maxTemp);

                // A second wait happens only when the last message is a test status, no PASS or
                // FAIL assertion has arrived yet, and the temperature limit was not reached.
                if (ObjComm.m_StrmSrv.QiMsgList.Any() && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Test_Status &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.PASS) == null &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FAIL) == null &&
                    ModuleHelperTPR.fodReachedMaxTemp == false)
                {
                    // Only the last CE phase is timed. If there is no CE phase, the window counts
                    // as used up, so only the 10 margin is waited.
                    List<QIMsg> imsg = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.CE).LastOrDefault()?.qIMsgs ?? new List<QIMsg>();
                    // Example: if the 10-minute parameter were 600 and the last CE phase lasted
                    // 450, missingTime would be 150 and the second wait would be 160.
                    var res = imsg.Count > 0 ? imsg.Last().dStopTime - imsg.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;
                    var missingTime = 0;
                    if (res < ObjComm.QITimingParameters._10_MinutesDelay)
                        missingTime = ObjComm.QITimingParameters._10_MinutesDelay - (int)res;

                    ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, missingTime + 10,
                           iFWmsgCount, null, missingTime + 10, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double maxTemperatures = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Every completed run is recorded, including runs that are followed by a retry.
                itempvalues.Add(icount, maxTemperatures);


                // A FAIL assertion marks where power stopped, and an NYI assertion marks the
                // warm-up start; the duration and detach current are taken from these two.
                AssersionMsg eFodFailMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FAIL);
                AssersionMsg eWarmUpTestStartMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.NYI);

                if (eFodFailMsg != null && eWarmUpTestStartMsg != null)
                {
                    // Duration runs from the end of warm-up to the start of the failure; the
                    // detach current is the load of the nearest power signal before the failure,
                    // and the search stops before index 0.
                    TestDuration = eFodFailMsg.dStartTime - eWarmUpTestStartMsg.dStopTime;
                    for (int i = eFodFailMsg.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.BPP_EPP_POWER_SIGNAL)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a failure, the detach current defaults to the requested maximum
                    // load.
                    detachCurrent = dmaxcurrent_mA;

                    if (eWarmUpTestStartMsg != null)
                    {
                        // Duration is measured from the warm-up start to the stop time of the last
                        // captured message.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - eWarmUpTestStartMsg.dStartTime;
                        bool IsTesterStopped = false;

                        // Scans back to the latest power signal; if its load was in manual mode,
                        // the tester itself had stopped the load.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.BPP_EPP_POWER_SIGNAL)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.ManualMode)
                                    IsTesterStopped = true;
                                else
                                    IsTesterStopped = false;
                                break;
                            }
                        }
                        if (IsTesterStopped)
                        {
                            // A detach of -1 is at or below 400, so RunFOD ends with a verdict
                            // instead of retrying.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                // Without temperature data, no run takes place and the detach current echoes the
                // requested load.
                detachCurrent = dmaxcurrent_mA;
                fbRetValue = false;
            }

            CommonHelper.IsTestcasesavin = false;
            // The capture is stopped under the same name it was started with, on both the run and
            // no-run paths.
            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
            return fbRetValue;

        }

        /// <summary>
        /// Turns the thermomux on again if temperature data is off, then shows an OK/Cancel prompt
        /// with the cut-off current; RunFOD retries on OK and ends the test as INV on Cancel.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult diplogresult = DialogResult.Cancel;
            if(!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
               ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            diplogresult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " +
            cutOffCurrent.ToString("#0.###") + " mA" + " \n" +"Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
            FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
             
            return diplogresult;
        }
    }
}
