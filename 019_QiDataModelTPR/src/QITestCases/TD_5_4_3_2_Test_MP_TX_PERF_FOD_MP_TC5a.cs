/*
 * Runs a foreign-object heating test on EPP base stations and reports whether the object stayed
 * under a temperature limit. ExecuteTestcase prompts the operator, derives a starting maximum load
 * current and hands off to RunFOD. RunFOD repeatedly calls RunFODtestCase, which configures the
 * tester, waits for messages, records the run's peak temperature and reports how long power lasted
 * and at what load current it ended. When power ends early above 400 mA, the operator cools the
 * object and the next run uses a lower current; otherwise the highest recorded temperature decides
 * PASS or FAIL. The fields icount and itempvalues carry state across runs on one instance.
 */
namespace QiDataModelTPR.QITestCases
{
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;
    using System.Linq;
    using System.Windows.Forms;
    using System;
    using TelroTraTPR;
    using LordeLix;
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC5a : iTestCase
    {
        #region Private members

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Peak temperature of each run, keyed by the icount value of that run. It is not cleared
        /// in this class, so the maximum taken in RunFOD covers every completed run on this
        /// instance. Keys stay distinct because icount is incremented before each Add.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double> ();
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, including calls that
        /// return early. It is used as the capture-name suffix and as the itempvalues key.
        /// </summary>
        private int icount = 0;       
        /// <summary>
        /// Passed to both message waits; nothing in this class changes it from 0.
        /// </summary>
        private int iFWmsgCount = 0;

        #endregion

        #region Constructor

        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC5a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Gloabal variables

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion

        #region Execute function

        /// <summary>
        /// The pass or fail outcome is written to TestResultObject; both branches return
        /// bReturnStatus, which stays false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bReturnStatus = false;
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // Temperature streaming must be on before RunFODtestCase, which only runs the test
                // when both the stream and temperature data are enabled.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                DialogResult results = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName);

                {
                    // When the case is not selected, no run happens, but temperature streaming is
                    // still switched off and the load control below still applies.
                    if (testCase.TestResultObject.m_IsSelected == true)
                    {
                        WebUIMessageReply results1 = FWAppObj.FWHost.ShowMessage("Please place TPR#MP3 on BSUT along with Aluminium Ring FOD", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        if (results1.ResponseButton == ResponseButton.OK)
                        {
                            CommonHelper.IsSkip_testCase = false;
                            // Starting load scales 1250 mA by potential power over 15, using
                            // integer arithmetic after truncating the power to int. Example: power
                            // 15 gives 1250*15/15 = 1250 mA; power 10 gives 12500/15 = 833 mA.
                            int current = (int)((1250 * (int)CommonHelper.PotentialPowerValue) / 15);
                            // 60 is the temperature limit in °C that the peak reading is compared
                            // against.
                            RunFOD(current, testCase.TestResultObject, 60, CoilType.SPP18_Plate);
                        }
                    }                    
                    FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                    // When FOD load control is enabled, the load is set back to block-load mode
                    // after the test.
                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FODLoadControlEnabled))
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.BLOCK_LOAD);
                    }
                }
                return bReturnStatus;
            }
            else
            {
                // Non-EPP profiles are marked PASS with an explanatory note and no hardware is
                // touched.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
                return bReturnStatus;
            }
        }

        #endregion

        #region Validate function

        /// <summary>
        /// Renames the last signal capture from TestId plus the current run number to the plain
        /// TestId. It returns false, and any exception is only logged.
        /// </summary>
        public bool ValidateTest()
        {
            bool bReturnStatus = false;

            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
                               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, this.testCase.TestId + " -> ValidateTest()" + ex);
            }

            return bReturnStatus;
        }
        #endregion

        #region RunFOD
        /// <summary>
        /// Retries the test until a verdict is reached. Each pass runs one test at the current
        /// maximum load, then checks abort flags, then decides between lowering the load and
        /// evaluating temperature. Results go to qITestResult and measurements; the return value
        /// stays false.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult ,int maxtemp, CoilType coil)
        {

            bool bReturnStatus = false;
            try
            {
                double TestDuration = 0;
                double detachCurrent = 0;
                // The loop exits only through a return or through the break taken when
                // RunFODtestCase returns false.
                while (true)
                {
                    TestDuration = 0;
                    detachCurrent = 0;
                    if (RunFODtestCase(dmaxcurrent_mA, coil, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // Abort checks run in this order: force stop, over-temperature, then
                        // digital ping retries. The last two flags are cleared before reporting,
                        // so the next test starts clean.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.COLLECTEDSUCCESFULLY);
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
                            qITestResult.UpdateTestResult(TestResult.MANUAL);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }

                        
                        // A positive duration under 550 means the transmitter ended power early. A
                        // duration of 0 means no START/Test_End timing was found, and that case
                        // falls to the else branch.
                        if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult results = DialogResult.None;
                            // Only a cutoff above 400 mA needs a cool-down prompt. A cutoff of 0
                            // (no End_Power_Transfer found) or -1 (block-load end) is treated as
                            // OK and goes straight to evaluation.
                            if (detachCurrent > 400)
                                results = CoolDownFOD(detachCurrent);
                            else
                                results = DialogResult.OK;
                            if (results == DialogResult.OK)
                            {
                                if (detachCurrent <= 400)
                                {
                                    // itempvalues cannot be empty here, because RunFODtestCase
                                    // returns true only after adding this run's temperature.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // FirstOrDefault reports the earliest run that hit the
                                        // peak value as the run number in the description.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                                    }
                                    else
                                    {

                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(nameof(MeasurementTypesEnum.Temperature),string.Empty, dmaxtemp.ToString(), Measurement_Unit.DegreeCel));
                                    return bReturnStatus;
                                }
                                else
                                {
                                    // Next run starts 50 mA below the cutoff, with a floor of 400
                                    // mA. Example: a cutoff of 900 gives 850; a cutoff of 430
                                    // gives 380, which is raised to 400. The loop then repeats.
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                    if (dmaxcurrent_mA <= 400)
                                        dmaxcurrent_mA = 400;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test without a verdict.
                                qITestResult.UpdateTestResult(TestResult.COLLECTEDSUCCESFULLY);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return bReturnStatus;
                            }
                        }
                        else
                        {
                            // A full-length run (duration 0 or at least 550) is judged on the
                            // highest temperature from all runs so far.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(nameof(MeasurementTypesEnum.Temperature), string.Empty, dmaxtemp.ToString(), Measurement_Unit.DegreeCel));
                            return bReturnStatus;
                        }  
                    }
                    else
                    {
                        // False comes from a force stop, a skip flag, or temperature data not
                        // streaming; all of these are reported as needing a manual rerun.
                        qITestResult.UpdateTestResult(TestResult.MANUAL);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    } 

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the method falls through to return false, leaving the
                // result as last set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, this.testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bReturnStatus;
        }
        #endregion

        #region RunFODTestCase

        /// <summary>
        /// Performs one FOD run at the given maximum load. It starts a capture, configures the
        /// coil, voltages and loads, asks the operator to place the coil with the object, waits for
        /// messages, then derives the run duration and cutoff current from the assertion messages.
        /// It returns true only when temperature data was available.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            
            bool bReturnStatus = false;
            TestDuration = 0;
            detachCurrent = 0; 
            // Increment happens before the early returns, so skipped calls still consume a run
            // number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return bReturnStatus;
            if (CommonHelper.IsSkip_testCase)
                return bReturnStatus;
           
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "FOD test case : Start: Max current: " + dmaxcurrent_mA + " mA");
            List<MeasurementChannels> lstMeas = new List<MeasurementChannels>
                   {
                        MeasurementChannels.I_OUT,
                        MeasurementChannels.Rectified_Current,
                        MeasurementChannels.INVERTER_CURRENT,
                        MeasurementChannels.INVERTER_VOLTAGE,
                        MeasurementChannels.Rectified_Voltage,
                        MeasurementChannels.V_OUT
                   };
            // The data manager is reset and a capture named TestId plus run number is started
            // before any operator prompt.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), lstMeas, true, 223);

            // Without active temperature streaming and data, nothing is configured and the method
            // returns false.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) //If Thermomux is initialized...
            {
                bReturnStatus = true;

                // The coil must be off the base station while the tester is cleared and
                // reconfigured.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
               

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                int rectvoltage = 12000;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                System.Threading.Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(rectvoltage);
                // Load varies between 50 mA and the requested maximum; the rectified voltage
                // target is 12000.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                QIHelper.IsFODTestEnabled = true;
                // FOD test time is set to 600 ms, the same value later passed as the last-but-one
                // argument to the wait.
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase(29, (int)EloadMode.BLOCK_LOAD, coil, true,false,false);
                // Multi-range offsets are chosen by potential power: above 10 uses 705 on all
                // three ranges, otherwise 470.
                if (CommonHelper.PotentialPowerValue > 10)
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 705, 705, 705 }, new List<double>() { 0, 0, 0 });
                else
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 470, 470, 470 }, new List<double>() { 0, 0, 0 });
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
                // Max-temperature tracking is enabled from coil placement until the reading at the
                // end of the waits.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // First wait uses the 10-minute timeout and the status expectation from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, maxTemp);

                // If power transfer ended without a FOD detection, Test_End or over-temperature,
                // the test is not over. The code measures the last power-transfer phase and waits
                // out the rest of the 10-minute window.
                if (ObjComm.m_StrmSrv.QiMsgList.Any() && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.END_POWER_TRANFER && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FODDETECTED) == null && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_End) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    var itempResult = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x=>x.PhaseType==Phase_Type.Power_transfer_Phase).LastOrDefault()?.qIMsgs ?? new List<QIMsg>();
                    // With no power-transfer messages the full delay is assumed, so the extra
                    // timeout is 0 and the second wait is only 10.
                    double testDuration = itempResult.Count > 0 ? itempResult.Last().dStopTime - itempResult.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;
                    int extendedtimeoutms = 0;
                    // Example: if the delay were 600000 and the phase lasted 240000, the extra
                    // wait would be 360000, and 360010 would be passed.
                    if (testDuration < ObjComm.QITimingParameters._10_MinutesDelay)
                        extendedtimeoutms = ObjComm.QITimingParameters._10_MinutesDelay - (int)testDuration;
                    ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, extendedtimeoutms + 10, iFWmsgCount, null, extendedtimeoutms + 10, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                var itemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Peak temperature is stored under this run's number whether or not timing
                // messages were found.
                itempvalues.Add(icount, itemp);
                AssersionMsg StopMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Test_End);
                AssersionMsg startmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.START);
                // With both START and Test_End present, the duration runs from the end of START to
                // the start of Test_End. The cutoff current is the load at the latest
                // End_Power_Transfer below Test_End's index; index 0 is not checked, and
                // detachCurrent stays 0 if none is found.
                if (StopMsg != null && startmsg != null)
                {
                    TestDuration = StopMsg.dStartTime - startmsg.dStopTime;
                    for (int i = StopMsg.iMsgInd - 1; i > 0; i--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == (int)MsgType.End_Power_Transfer)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without Test_End, the cutoff defaults to the configured maximum. If START
                    // exists, the duration runs to the last Qi message, and the latest
                    // End_Power_Transfer supplies the cutoff.
                    detachCurrent = dmaxcurrent_mA;
                    if (startmsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - startmsg.dStartTime;
                        bool isBlockpacktxEpt = false;
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == (int)MsgType.End_Power_Transfer)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.BLOCK_LOAD)
                                    isBlockpacktxEpt = true;
                                else
                                    isBlockpacktxEpt = false;
                                break;
                            }
                        }
                        // A block-load end is reported as cutoff -1, which RunFOD treats as not
                        // needing cool-down.
                        if (isBlockpacktxEpt)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }

                }
            }
            else
            {
                // Thermomux not ready: the cutoff mirrors the requested load, and the false return
                // makes RunFOD report a manual rerun.
                detachCurrent = dmaxcurrent_mA;
                bReturnStatus = false;
            }
            // The capture is stopped on both the success and the no-temperature paths.
            CommonHelper.IsTestcasesavin = false;
            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
         
            return bReturnStatus;
        }
        #endregion

        #region CoolDownFOD

        /// <summary>
        /// Re-enables the thermomux when temperature data is off, then asks the operator to wait
        /// for ambient temperature. OK lets RunFOD retry at a lower load, and Cancel aborts the
        /// test.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult results = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            results = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n" + "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return results;
        }
        #endregion

        #region Status Messages

        /// <summary>
        /// Builds the status expectation for the first wait: one END_POWER_TRANFER element with the
        /// texts shown for received and not-received communication. The second wait passes null
        /// instead.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> txstat_Elem = new List<StatusMessageElement>();
            StatusMessageElement elem;
            elem = new StatusMessageElement(MsgType.END_POWER_TRANFER, false, 1, MsgDecodedEnum.TxStationEstablished, null);
            elem.strReceivedExpData = "Tester established Communication with BSUT.";
            elem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            txstat_Elem.Add(elem);
            return new StatusMessage(txstat_Elem, 1);
        }

        #endregion

       
    }

}
