/*
 * Runs a foreign-object heating test on an EPP base station. ExecuteTestcase prompts the operator,
 * derives a maximum load current from the potential power value and hands off to RunFOD. RunFOD
 * calls RunFODtestCase in a loop; each run starts a capture service, configures the tester's coil
 * and load limits, waits through power transfer with the object in place, and stores that run's
 * hottest thermomux reading in itempvalues under the run counter icount. If a run ends quickly
 * after a high cut-off current, the operator lets the object cool via CoolDownFOD and the run
 * repeats at a lower load; otherwise the hottest reading over all runs is checked against the
 * limit and written to the result object. The run counter also names each capture, so it grows
 * across retries and ValidateTest uses its latest value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Runtime;
using System.Threading;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC1a :iTestCase
    {
        #region Private members
        /// <summary>
        /// Tester communication object created in the constructor; every run uses it for the
        /// capture service, tester configuration, prompts and the received message lists.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set through testCase before ExecuteTestcase or ValidateTest runs, since both
        /// read its id and result object.
        /// </summary>
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Maps each run number to the maximum temperature read during that run; icount rises on
        /// every RunFODtestCase call, so each Add gets a new key and retries keep the earlier
        /// readings.
        /// </summary>
        Dictionary<int,double> itempvalues=new Dictionary<int,double>();
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call, including calls that
        /// return early; appended to the test id to name each capture service and used as the key
        /// in itempvalues.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Passed unchanged to both message waits in RunFODtestCase; nothing in this class changes
        /// it from zero.
        /// </summary>
        int iFWmsgCount = 0; 
        #endregion

        #region Proiperties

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
        #endregion

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #region Constructor

        /// <summary>
        /// constructor for the Test case
        /// </summary>
        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region public methods

        /// <summary>
        /// Returns false on every path; the verdict goes to testCase.TestResultObject, which RunFOD
        /// or the non-EPP branch updates.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // The stream flag must be on before RunFOD, because RunFODtestCase measures only
                // when both TemperatureStreamEnable and TemperatureDataEnabled are true; otherwise
                // the run is reported as missing thermomux data.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                DialogResult dlgResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null);

                // If the case is not selected, no result is written here, and the stream is still
                // switched off below.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply WebResult = FWAppObj.FWHost.ShowMessage("Please place Coil TPR#MP3 on BSUT along with centered FOD", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                    if (WebResult.ResponseButton == ResponseButton.OK)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        // The cast comes before the multiplication and the division is integer
                        // division, so fractions are dropped: a potential power of 15 gives 1250
                        // mA, 10 gives 12500 / 15 = 833 mA, and 12.7 becomes 12, giving 1000 mA.
                        // The 60 passed below is the temperature limit in °C.
                        int dp = 1250 * (int)CommonHelper.PotentialPowerValue / 15;
                        RunFOD(dp, testCase.TestResultObject, 60, CoilType.TPR1_TX_MH5);
                    }
                }

                // Runs after RunFOD whatever its outcome, so the temperature stream is switched
                // off and, when the property is set, the load is put back in EPP modulate mode.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.EnableFODEloadControl))
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.EloadMode_EppModulate);
            }
            else
            {
                // Non-EPP profiles skip the measurement and are recorded as PASS with an
                // explanatory description.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
           
            return retVal;
        }

        /// <summary>
        /// Only renames the last signal capture to the test id plus the current run counter, so it
        /// refers to the most recent run; failures are logged and false is returned either way.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;  //fail by default

            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_LOG_EXCEPTION_MSGS, testCase.TestId + " -> ValidateTest()" + e);
            }

            return retVal;
        }
        
        /// <summary>
        /// Repeats runs until one yields a verdict: each pass either records a result and returns,
        /// or lowers dmaxcurrent_mA and runs again. The returned bool stays false; outcomes go to
        /// qITestResult. Any exception from a run or the evaluation is logged and recorded as an
        /// unspecified test error.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp, CoilType coil)
        {
            bool bReturnVal = false;
            try
            {
                while (true)
                {
                    double testCaseDurationms = 0;
                    double cutOffCurrent = 0;
                    // A false return covers a missing temperature stream and also the force-stop
                    // and skip exits in RunFODtestCase; all are reported in the else branch below
                    // as missing thermomux data.
                    if (RunFODtestCase(dmaxcurrent_mA, coil, out testCaseDurationms, out cutOffCurrent, maxtemp))
                    {
                        // The flags are checked in order, so a force stop outranks a
                        // max-temperature stop, which outranks a digital ping retry failure; the
                        // last two shared flags are cleared here so a later test case does not see
                        // them.
                        if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return bReturnVal;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            return bReturnVal;
                        }
                        else if (QiDataResultsModel.CommonHelper.DigitalPingMaxRetry)
                        {
                            QiDataResultsModel.CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.TEST_ERROR_UNSPECIFIED);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return bReturnVal;
                        }
                        else if (testCaseDurationms > 0 && testCaseDurationms < 550)
                        { //We need to run with lesser guaranteed power, because duration time is short
                            DialogResult dialogResult = DialogResult.None;
                            // A cut-off at or below 400 mA skips the cool-down prompt because no
                            // lower-load retry follows; this includes -1, which RunFODtestCase
                            // reports when the last FOD status message was in EPP modulate mode.
                            if (cutOffCurrent > 400)
                                dialogResult = CoolDownFOD(cutOffCurrent);
                            else
                                dialogResult = DialogResult.OK;

                            if (dialogResult == DialogResult.OK)
                            {
                                if (cutOffCurrent <= 400)
                                {
                                    // itempvalues holds one entry per run, so the result is the
                                    // hottest reading over all retries, not just the last run. If
                                    // the list were empty, Max() would throw, and the catch below
                                    // would log it and record an error verdict.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    // The limit is inclusive: a maximum of exactly 60 °C passes.
                                    // The run number shown is the first key whose value equals the
                                    // maximum, so readings {1: 55.2, 2: 58.1} report run 2.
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
                                    // The stored measurement is the maximum across all runs, in
                                    // degrees Celsius.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.MEASUREUNIT_DEGREECELSIUS, "None"));
                                    return bReturnVal;
                                }
                                else
                                {
                                    // Example: a cut-off of 720 mA gives 670 mA for the next run;
                                    // 430 mA gives 380, which is raised to 400. The loop then
                                    // repeats and the new reading is stored under the next run
                                    // number.
                                    dmaxcurrent_mA = (int)(cutOffCurrent - 50);
                                    if (dmaxcurrent_mA <= 400)
                                        dmaxcurrent_mA = 400; // if the calculated Maxcurrent is less than 400 mA, 
                                    // run Test case with Max load 400mA, until we get the Duration spec(550mS).
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test without a
                                // temperature verdict.
                                qITestResult.UpdateTestResult(TestResult.Aborted);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return bReturnVal;
                            }
                        }
                        else
                        {
                            // Reached when the duration is zero or at least 550 ms; the verdict
                            // follows the same rules as the short-duration branch above.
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
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.MEASUREUNIT_DEGREECELSIUS, "None"));
                            return bReturnVal;
                        }
                    }
                    else
                    {
                        // break leaves the loop, and the method returns false after this error is
                        // recorded.
                        qITestResult.UpdateTestResult(TestResult.TEST_ERROR_UNSPECIFIED);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_LOG_EXCEPTION_MSGS, testCase.TestId + " -> ValidateTest()" + ex);
                qITestResult.UpdateTestResult(TestResult.TEST_ERROR_UNSPECIFIED);
                qITestResult.UpdateTestDesc("unable to run complete Test case.");
            }
            return bReturnVal;
        }

        /// <summary>
        /// Performs one run at the given maximum load and returns true only when the temperature
        /// stream was available and the run was carried out. TestDuration and detachCurrent come
        /// from the assertion messages: how long power stayed on after full success, and the load
        /// current at which the transmitter stopped. Both start at zero; detachCurrent falls back
        /// to the requested maximum when the needed messages are missing.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool bReturnVal = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early exits, so a skipped or stopped call still uses up a run
            // number.
            icount++;

            // These exits return before Start_Service, so no capture is opened and none needs
            // stopping.
            if (QiDataResultsModel.CommonHelper.ForceStoptestCase)
                return false;
            if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                return false;

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_LOG_EXCEPTION_MSGS, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            List<MeasurementChannels> _channelList = new List<MeasurementChannels>()
            {
                MeasurementChannels.MCHANNEL_PACKETERROR_VALUE,
                MeasurementChannels.MCHANNEL_SEND_INITIALPOWER,
                MeasurementChannels.MCHANNEL_SEND_CONTROLERROR_VALUE,
                MeasurementChannels.MCHANNEL_GET_CONTROLERROR_VALUE,
            MeasurementChannels.MCHANNEL_EPTREASON_VALUE,
            MeasurementChannels.MCHANNEL_THERMAL_PACKETVALUE
            };

            // The real-time data is reset before this run's capture starts; the service name is
            // the test id plus the run number, and Stop_Service at the end uses the same name.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), _channelList, true, 223);
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
            bReturnVal = true;

            // The coil is removed before the tester is reconfigured and placed again only after
            // StartTestCase, so the coil selection and load limits are set before communication
            // begins.
            m_ObjComm.ShowMessage_Place_and_remove("Remove " + coil.ToString() + " Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName,
            MessageBoxButtons.OK, true);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
            int retVal = 12000;

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
            Thread.Sleep(20);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(retVal);
            // The maximum load is the value chosen by RunFOD and lowered on retries; the minimum
            // load is fixed at 50 mA.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
            QIHelper.IsFODTestEnabled = true;
            C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;

            ObjComm.StartTestCase(29, 1, coil, true);

                    // One of two offset sets is chosen by whether the potential power is above 10.
                    if (CommonHelper.PotentialPowerValue > 10)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 705, 705, 705 }, new List<double>() { 0, 0, 0 });
                    else
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 470, 470, 470 }, new List<double>() { 0, 0, 0 });

            m_ObjComm.ShowMessage_Place_and_remove("Place " + coil.ToString() + " Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OK, false);
            // Maximum-temperature tracking is on only from placing the coil until the waits end,
            // so the reading stored below covers power transfer with the object present.
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
            ObjComm.HwCoilAction(testCase.TestCaseEnum);
            // First wait: looks for the status message built by AddStatusMsgs and uses maxTemp as
            // the temperature limit.
            ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, maxTemp);

            // A second wait happens only while power transfer is still going: the last Qi message
            // is a transmitter status, no high-temperature assertion arrived and the
            // max-temperature flag is clear.
            if (ObjComm.m_StrmSrv.QiMsgList.Any() && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.MsgType_PowerTransmitterStatus &&
                ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TESTRESULT_INTERMEDIATE_HIGH_TEMP) == null &&
                ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TESTRESULT_MAX_TEMPERATURE_EXEEDED) == null && !ModuleHelperTPR.fodReachedMaxTemp
                )
            {
                List<QIMsg> lst = (from l in ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()) where l.PhaseType == Phase_Type.Power_transfer_Phase select l).LastOrDefault()?.qIMsgs ?? new List<QIMsg>();
                // The time already spent in the last power transfer phase is subtracted from the
                // full delay, so both waits together cover it. Example: with a delay of 600 and a
                // phase spanning 450, x is 150 and the second wait is 160; with no messages in the
                // phase, starttime equals the delay, x stays 0 and only 10 is waited.
                double starttime = lst.Count > 0 ? lst.Last().dStopTime - lst.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;
                int x = 0;
                if (starttime < ObjComm.QITimingParameters._10_MinutesDelay)
                    x = ObjComm.QITimingParameters._10_MinutesDelay - (int)starttime;
                ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, x + 10, iFWmsgCount, null, x + 10, maxTemp);
            }
            FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
            
            // Read after tracking stops; this is the hottest value of this run and is stored
            // whatever the verdict turns out to be.
            double maxtem = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
            itempvalues.Add(icount, maxtem);
            AssersionMsg msgStopped = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TESTRESULT_MAX_TEMPERATURE_EXEEDED);
            AssersionMsg msgCompleted = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TESTRESULT_SUCCEEDED_FULLY);
            // With both assertions, the duration runs from the end of full success to the start of
            // the max-temperature stop, and the cut-off current comes from the nearest FOD status
            // message before the stop, found by searching backward.
            if (msgStopped != null && msgCompleted != null)
            {
                TestDuration = msgStopped.dStartTime - msgCompleted.dStopTime;
                for (int i = msgStopped.iMsgInd - 1; i > 0; i--)
                {
                    if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.MsgType_FODstatus)
                    {
                        detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                        break;
                    }
                }
            }
            else
            {  // we might have missed MaxTemperatureExceeded Assertion msg, but collected the Temprturevalue.
                // Defaulting to the requested maximum means RunFOD treats the run as stopped at
                // full load if no FOD status message is found.
                detachCurrent = dmaxcurrent_mA;
                if (msgCompleted != null)
                {
                    if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                        TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - msgCompleted.dStartTime;
                    bool New_FODstatus = false;
                    // The latest FOD status message gives the cut-off current; if it shows EPP
                    // modulate mode, detachCurrent becomes -1, which RunFOD treats as at or below
                    // 400 mA, so it moves to a verdict instead of a retry.
                    for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.MsgType_FODstatus)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.EloadMode_EppModulate)
                                New_FODstatus = true;
                            else
                                New_FODstatus = false;
                            break;
                        }
                    }
                    if (New_FODstatus)
                    {
                        detachCurrent = -1;
                        dmaxcurrent_mA = -1;
                    }
                }
            }
            }
            else
            {
                // Without the temperature stream no run is performed; the service started above is
                // still stopped below.
                bReturnVal = false;
                detachCurrent = dmaxcurrent_mA;
            }
            // Runs on both branches, so each started capture service is stopped under the name it
            // was started with.
            CommonHelper.IsTestcasesavin = false;
            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
            return bReturnVal;
        }

        /// <summary>
        /// Asks the operator to wait until the object returns to ambient temperature; in RunFOD, OK
        /// repeats the run at a lower load and any other button aborts the test.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dlgResult = DialogResult.Cancel;
            // When temperature data is off, the thermomux is configured before the prompt, since
            // the next run measures only if TemperatureDataEnabled is true.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dlgResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n" +
                "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);

            return dlgResult;
        }

        /// <summary>
        /// Builds the expectation for the first message wait: one power transmitter status element
        /// with the full-success status and the FOD support decode, plus the texts shown when it
        /// has or has not been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            //1st - Line of communication is established with BSUT and
            StatusMessageElement statusMsgAboutCoilAsserion = new StatusMessageElement(MsgType.MsgType_PowerTransmitterStatus, false, (int)TestStatus.TESTRESULT_SUCCEEDED_FULLY, MsgDecodedEnum.PTPS_SupportsFOD, null);
            statusMsgAboutCoilAsserion.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMsgAboutCoilAsserion.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgs.Add(statusMsgAboutCoilAsserion);
            return new StatusMessage(StatusMsgs, 1);
        }


        #endregion
    }
}
