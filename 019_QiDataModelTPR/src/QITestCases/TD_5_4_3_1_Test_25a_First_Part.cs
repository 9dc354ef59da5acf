/*
 * Runs an interactive foreign-object heating test. The operator is prompted to set up a thermomux
 * and place a foreign object, then the tester powers the coil up to a set maximum load while
 * temperatures stream in. ExecuteTestcase hands control to RunFOD, which loops over RunFODtestCase
 * runs. Each run configures and starts the tester, waits for messages, stores that run's peak
 * temperature in itempvalues, and reports how long the phase lasted and the load at which power
 * was removed. When power was removed early, RunFOD asks for a cool-down and retries with a lower
 * load; otherwise it grades the highest stored temperature against the limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using System.Threading;
using System.Windows.Forms;
using TelroTraTPR;
using LordeLix;
namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Run state is kept in fields, so ValidateTest can rebuild the session name of the last run
    /// from icount.
    /// </summary>
    public class TD_5_4_3_1_Test_25a_First_Part : iTestCase
    {
        #region Public Members

        /// <summary>
        /// Tester communication object used by every step; ObjComm and m_ObjComm both read and
        /// write this one field.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private TestCaseDetails testObj = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// icount is incremented at the start of every RunFODtestCase call and appended to TestId
        /// to name that run's streaming session. iFWmsgCount is set to zero here and in
        /// ExecuteTestcase and is passed unchanged to each waitforvalidMsgsFOD call.
        /// </summary>
        int icount = 0; int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature of each run, keyed by that run's icount value; RunFOD grades the
        /// maximum over all entries, not only the latest run.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();


        public TD_5_4_3_1_Test_25a_First_Part()
        {
            iFWmsgCount = 0;
            // Fills the shared tester object before any method uses ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion

        #region Public Methods

        #region Test case members
        /// <summary>
        /// Always returns false; the outcome is reported through testCase.TestResultObject.
        /// Streaming is switched on first because RunFODtestCase only powers the coil when
        /// TemperatureStreamEnable and TemperatureDataEnabled are both set.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool RetValue = false;
            iFWmsgCount = 0;
            AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;

            // This setup prompt is shown even when the test is not selected, and its result is not
            // checked.
            DialogResult resExecutecheck = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

            // An unselected test goes straight to switching streaming off.
            if (testCase.TestResultObject.m_IsSelected)
            {
                if (CommonHelper.ForceStoptestCase)
                    return false;
                DialogResult resExecute = FWAppObj.FWHost.ShowMessage("Please place FOD Centered position in between TPR#5 and Base Station then click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);

                if (resExecute == DialogResult.OK)
                {
                    // Cleared because RunFODtestCase returns false while the skip flag is set, and
                    // RunFOD would report that as missing thermomux data.
                    CommonHelper.IsSkip_testCase = false;
                    // First run uses a 1000 mA maximum load and a 60 °C limit.
                    RunFOD(1000, testCase.TestResultObject, 60);
                }
            }
            AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;


            // The load is switched back to constant power only when the TestCaseDescSkip property
            // is set.
            if (AppFrameWork.FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TestCaseDescSkip))
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.Constant_Power);
            return RetValue;
        }

        /// <summary>
        /// Repeats runs until one can be graded or ends in error; every exit writes a result and
        /// description into qITestResult, and the return value is always false.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool RetValue = false;
            double TestDuration;
            double detachCurrent;


            try
            {
                while (true)
                {
                    TestDuration = 0;
                    detachCurrent = 0;

                    // run the test case

                    if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // Check if the tester  force stop test case  is requested while test is running

                        if (CommonHelper.ForceStoptestCase)
                        {

                            // Force stop is checked first, so it takes priority over the
                            // over-temperature and ping-retry flags.
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.FW_Not_Executed);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
                            return false;
                        }

                        //check if FOD reached Max temperature during Heatup 
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The shared flag is cleared before reporting, so a later run does not
                            // see it still set.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                            qITestResult.UpdateTestDesc(String.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                            return false;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            // Cleared for the same reason before the Aborted result is written.
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded", -1);
                            return false; ;
                        }
                        // Check if current when phase ends  or it was the last run in one dimentional max load search

                        else if (TestDuration > 0 && TestDuration < 550)
                        {
                            // A duration above 0 and below 550 is treated as power removed early;
                            // a duration of 0 (nothing measured) or of 550 or more falls through
                            // to the grading branch below.
                            DialogResult cooldownRes = DialogResult.None;
                            ;
                            // check if FOD cool down check is required
                            if (detachCurrent > 50)
                                cooldownRes = CoolDownFOD(detachCurrent);
                            else
                                cooldownRes = DialogResult.OK;

                            // Above 50 the operator must confirm cool-down; at 50 or below,
                            // including the -1 set for a constant-power detach, OK is assumed and
                            // the run is graded at once.
                            if (cooldownRes == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // Cannot be empty here, because RunFODtestCase only returns
                                    // true after adding this run's entry.
                                    var dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        // "##.###" drops trailing zeros, e.g. 45.1234 shows as
                                        // "45.123"; the run number is the key of an entry whose
                                        // value equals the maximum.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                                    }
                                    // The stored measurement is the peak over all runs, written as
                                    // text in Celsius.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Celsius));
                                    return RetValue;
                                }
                                // Next run uses 50 below the detach load, with a floor of 50:
                                // detach at 730 gives 680, while detach at 80 gives 30, which is
                                // raised to 50; the loop then runs again.
                                dmaxcurrent_mA = (int)detachCurrent - 50;
                                if (!(dmaxcurrent_mA > 50))
                                    dmaxcurrent_mA = 50;
                            }
                            else
                            {
                                // Cancel on the cool-down prompt ends the test as not executed.
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.FW_Not_Executed);
                                qITestResult.UpdateTestDesc("Test aborted !", -1);
                                return RetValue;

                            }
                        }

                        //check if FOD not reached max temperature
                        else
                        {
                            // Same grading as the early-removal branch, used when the duration
                            // shows no early power removal.
                            var dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]", -1);
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.Celsius));
                            return RetValue;
                        }
                    }
                    // failure situation
                    else
                    {
                        // False comes from force stop, the skip flag, or temperature data not
                        // being available; the loop ends with Aborted.
                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
                        break;
                    }
                }
            }
            catch (Exception eX)
            {
                // Exceptions from any run, such as Last() on an empty list, end the test with a
                // log entry and an Abort result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + eX);
                // Exceptions rethrown by RunFODtestCase after its own cleanup also end up here.
                qITestResult.UpdateTestResult(AppFrameWork.TestResult.Aborted);
                qITestResult.UpdateTestDesc("Test aborted !", -1);
            }
            return RetValue;
        }
        /// <summary>
        /// Performs the Foreign object check at Mentioned Max Currunt level set for particular Foreign Object 
        /// </summary>
        /// <param name="dmaxcurrent_mA"> Max Load for the test </param>
        /// <param name="TestDuration">Phase duration of the test</param>
        /// <param name="detachCurrent">Detach current</param>
        /// <returns> true if all steps are perforsmed successfully, false if any step fails </returns>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            // Performs one run and sets TestDuration and detachCurrent from the assertion messages
            // that the stream service collected.
            bool RetValue = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early returns, so session numbers can skip when a run exits
            // at once.
            icount++;
            // Check Test Case ForceStop.
            //Check for Force Stop and Stop Automation
            if (CommonHelper.ForceStoptestCase)
            {
                return false;
            }

            // Check Skip Test Case 
            //Check if test case needs to be skip. Scenario - Used to skip in case test environment fails.

            else if (CommonHelper.IsSkip_testCase)
            {
                return false;
            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            List<MeasurementChannels> lstMeasChannels = new List<MeasurementChannels>() { MeasurementChannels.Vin, MeasurementChannels.Iin, MeasurementChannels.Rectified_Voltage, MeasurementChannels.Rectified_Current, MeasurementChannels.TempA, MeasurementChannels.TempB };

            AppFrameWork.FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // Session name is TestId plus icount; Stop_Service and ValidateTest use the same
            // string.
            ObjComm.Start_Service($"{testCase.TestId}{icount}", lstMeasChannels, true, 495);
            // Both streaming flags must be set; otherwise the run only sets detachCurrent and
            // returns false.
            if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                // Set before the hardware steps, so any later exception leaves through the catch
                // below rather than as a false return.
                RetValue = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                Thread.Sleep(30);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.FirmwarePowerConstrained, true, true);
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);
                // The load is kept between a 50 mA minimum and dmaxcurrent_mA as the maximum.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase(29, 1, CoilType.FirmwarePowerConstrained, false, false);
                m_ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                // Peak tracking stays on only while the waits run and is switched off on both the
                // normal path and the exception path.
                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // First wait uses the 10-minute delay parameter and the status message built by
                // AddStatusMsgs_A.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);



                //Hook for FOD at Max current wait for 10 mins 
                try
                {
                    // Waits again only when the last Qi message is a fault, no phase-2 pass or
                    // abort assertion exists, and the FOD has not hit its temperature limit.
                    // Last() throws on an empty QiMsgList.
                    if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Fault && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.PassPhase2) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.AbotPhase2) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        // With no CC-measurement phase none of the window has passed yet, so the
                        // whole window is waited.
                        List<QIMsg> phase = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.CCMeasurement).LastOrDefault()?.qIMsgs;
                        // Elapsed span of the last CC-measurement phase; e.g. with a delay
                        // parameter of 600 and a span of 150, idelt is 450 and the wait below uses
                        // 460.
                        double icurmsgs = phase == null ? 0 : phase.Last().dStopTime - phase.First().dStartTime;
                        int idelt = 0;
                        if (icurmsgs < ObjComm.QITimingParameters._10_MinutesDelay)
                            idelt = ObjComm.QITimingParameters._10_MinutesDelay - (int)icurmsgs;
                        ObjComm.waitforvalidMsgsFOD(10, idelt + 10, iFWmsgCount, null, maxTemp);
                    }
                }
                catch
                {
                    // Tracking is switched off and the session stopped before rethrowing, so
                    // RunFOD's handler sees the exception after cleanup.
                    AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                    ObjComm.Stop_Service($"{testCase.TestId}{icount}");
                    throw;
                }
                AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                //Get Max Temp reached during test case 
                var itemp = AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Add throws on a duplicate key; keys stay unique because icount grows on every
                // call.
                itempvalues.Add(icount, itemp);
                var assrtmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.AbotPhase2);
                var assrtmsg1 = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.AbotPhase1);
                if (assrtmsg != null && assrtmsg1 != null)
                {
                    // With both abort assertions, the duration is phase-2 start minus phase-1
                    // stop, e.g. 320.5 - 12.0 = 308.5, which is in the early-removal range.
                    TestDuration = assrtmsg.dStartTime - assrtmsg1.dStopTime;
                    // Scans backward from just before the phase-2 assertion, down to index 1, and
                    // takes the load of the nearest QI_EPT message as the detach load.
                    for (int iassrindx = assrtmsg.iMsgInd - 1; iassrindx > 0; iassrindx--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[iassrindx].msgType == MsgType.QI_EPT)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[iassrindx].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Default is the configured maximum, meaning power was not removed below it.
                    detachCurrent = dmaxcurrent_mA;
                    if (assrtmsg1 != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - assrtmsg1.dStartTime;
                        bool bremovecoil = false;
                        // Takes the newest QI_EPT message; its load mode decides whether the coil
                        // is treated as removed.
                        for (int iassrindx = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; iassrindx > 0; iassrindx--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[iassrindx].msgType == MsgType.QI_EPT)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[iassrindx].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[iassrindx].eloadMode == EloadMode.Constant_Power)
                                    bremovecoil = true;
                                else
                                    bremovecoil = false;
                                break;
                            }
                        }
                        if (bremovecoil)
                        {
                            // -1 makes RunFOD skip the cool-down prompt and grade the run;
                            // dmaxcurrent_mA is a by-value parameter, so only the local copy
                            // changes.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            // Setup, coil removed issue case
            else
            {
                // Setup path without temperature data: false sends RunFOD to its Aborted branch.
                detachCurrent = dmaxcurrent_mA;
                RetValue = false;
            }
            // Reached by both branches above; the session is stopped under the same name it was
            // started with.
            CommonHelper.IsTestcasesavin = false;
            ObjComm.Stop_Service($"{testCase.TestId}{icount}");

            return RetValue;

        }

        /// <summary>
        /// Method to confirm the FOD cool down
        /// </summary>
        /// <returns>true when user cools down the FOD and retruens when  FOD at Max Temp</returns>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            // Asks the operator to wait until the FOD cools, turning the thermomux on first if
            // temperature data is off. Returns OK or Cancel from the prompt; the initial Cancel is
            // always overwritten.
            DialogResult RetValue = DialogResult.Cancel;
            if (!AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // "#0.###" keeps at least one digit before the point, e.g. 730 shows as "730" and 0.5
            // as "0.5".
            RetValue = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n" + "Click OK once FOD reaches Ambient Temperature" + " or " + "Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return RetValue;
        }
        #endregion

        /// <summary>
        /// In charge of completely validate result of
        /// the last execution.
        /// </summary>
        /// <returns> true in case of validation success , false otherwise </returns>
        public bool ValidateTest()
        {
            // Always returns false; its only effect is renaming the last run's capture, and
            // failures are only logged.
            bool RetValue = false;
            try
            {
                // Renames the capture of the last session, TestId plus the current icount, to
                // plain TestId.
                ObjComm.ChangeLastSignalCapturename($"{testObj.TestId}{icount}", testObj.TestId);
            }
            catch (Exception eX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + eX);
            }
            return RetValue;
        }

        #endregion

        /// <summary>
        /// Builds the status message passed to the first wait: a single Fault element for the
        /// negotiated-power-constraint message, with the texts shown when it is or is not received.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            // Set Up Create the Status Headers you what your status messages to look like.
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElementType1 = new StatusMessageElement(MsgType.Fault, false, 1, MsgDecodedEnum.Negotiated_Power_Constarint);
            statusMessageElementType1.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElementType1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(statusMessageElementType1);
            StatusMessage statusMessage_A = new StatusMessage(statusMessages);
            // Return Status Message
            return statusMessage_A;
        }


    }

}
