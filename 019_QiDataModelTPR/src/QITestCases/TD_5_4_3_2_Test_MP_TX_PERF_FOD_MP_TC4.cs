/*
 * Runs an EPP foreign-object temperature test with an offset FOD on the tester and records the
 * highest FOD temperature against a limit. ExecuteTestcase checks the DUT profile, turns on
 * temperature streaming, prompts the operator and hands off to RunFOD. RunFOD calls RunFODtestCase
 * in a loop: each call makes one captured run with a configured load, waits for Qi traffic and
 * stores that run's peak temperature. When power is removed early at a high current, the next run
 * uses a lower maximum load. The counter icount and the dictionary itempvalues carry state across
 * runs, and ValidateTest uses icount to rename the last run's capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using QiDataResultsModel;
using TelroTraTPR;
using TelroTra;
using LordeLix;
using System.Windows.Forms;
using AppFrameWork;
using PacketModuleLib;
using SQLiteORM;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC4 : iTestCase
    {
        #region variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Maps each run number (icount) to the peak temperature read during that run. RunFOD
        /// judges PASS or FAIL on the maximum over every entry, so all runs made by this instance
        /// count. Keys are unique because icount only grows.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// icount is incremented at the start of every RunFODtestCase call, including calls that
        /// return early, and it suffixes every capture name. iFWmsgCount is passed unchanged to
        /// both wait calls.
        /// </summary>
        int icount = 0, iFWmsgCount=0;
        #endregion variables

        #region Properties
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
            get { return m_ObjComm; }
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


        #endregion Properties

        #region Methods


        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC4()
        {
            // Takes the shared tester communication configuration that every ObjComm call in this
            // class uses.
            m_ObjComm = QiDataModelTPR.QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        ///     <para>
        /// Object:    TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC4::ExecuteTestcase
        /// This method is used to start 5_4_3_2 test case. This test case verifies the foreign object temperature with offset FOD in EPP mode.
        ///</para>
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // bResult is never set to true here, so the method returns false; the outcome is
            // reported through TestResultObject.
            bool bResult = false;
            // Only EPP DUTs run the test. Any other profile gets PASS with a not-applicable
            // description.
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                // Must be set before the runs, because RunFODtestCase only proceeds when
                // TemperatureStreamEnable and TemperatureDataEnabled are both true.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                
                DialogResult dreply = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Please place TPR#7 on BSUT along with Offset FOD", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Only Button1 starts the runs. Any other reply leaves the result unchanged.
                    if (reply.ResponseButton == ResponseButton.Button1) 
                    {
                            // Cleared first because RunFODtestCase returns false at once while
                            // IsSkip_testCase is set, which RunFOD would report as an Error.
                            CommonHelper.IsSkip_testCase = false;
                            // Starts with a 1000 mA maximum load, a 60 °C limit and the GREEN_TX
                            // coil.
                            RunFOD(1000, testCase.TestResultObject, 60, CoilType.GREEN_TX);
                    }
                }
                // Streaming is switched off whatever the outcome of the runs, including when no
                // run was made.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
                // When the FODStepLoadControl property is set, the electronic load is returned to
                // step mode after the test.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.FODStepLoadControl))
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.Step);
                }
             }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }

            return bResult;
        }

        /// <summary>
        ///     <para>
        /// Object:    TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC4::ValidateTest
        /// This method renames the last signal capture of the 5_4_3_2 test case.
        ///</para>
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bResult = false;
            try
            {
                
                // Renames the capture of the last run (TestId plus the current icount) to plain
                // TestId. For example, after two runs the capture "TestId2" becomes "TestId", and
                // earlier captures keep their suffixed names. Exceptions are logged and false is
                // returned.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bResult;
        }


        /// <summary>
        ///     <para>
        /// Object:    TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC4::RunFOD
        /// This method runs the FOD test repeatedly until the result can be evaluated against the maximum temperature.
        ///</para>
        /// </summary>
        /// <returns></returns>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp, CoilType coil)
        {
            bool bResult = false;
            try
            {
                double TestDuration, detachCurrent;
                // The loop repeats only when a run ended early above 400 mA and the operator
                // confirmed cool-down. Every other branch returns or breaks.
                while (true)
                {
                    TestDuration = 0;
                    detachCurrent = 0;
                    // A false result means a stop or skip flag was set, or temperature data was
                    // not available. Both cases are reported as an Error asking to check the
                    // thermomux.
                    if (RunFODtestCase(dmaxcurrent_mA, coil, out TestDuration, out detachCurrent, maxtemp))
                    {
                        // Checks run in a fixed order: force stop, then over-temperature, then
                        // digital ping retries. The last two clear their flag before reporting.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.SKIPPED);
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
                            qITestResult.UpdateTestResult(TestResult.Error);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        // A duration strictly between 0 and 550 is treated as early power removal.
                        // A zero duration, which is the value left when no start message was
                        // found, falls through to immediate evaluation.
                        if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult reply = DialogResult.None;
                            // Above 400 mA the operator must let the FOD cool before another run.
                            // At or below 400 mA, including the -1 marker for reaching the maximum
                            // current, no prompt is shown.
                            if (detachCurrent > 400)
                                reply=CoolDownFOD(detachCurrent);
                            else
                                reply = DialogResult.OK;
                            if (reply == DialogResult.OK)
                            {
                                // At or below 400 mA the peak temperature is evaluated. Otherwise
                                // the next run's maximum load is the detach current minus 50 mA,
                                // with a floor of 400. For example, a detach at 620 gives 570 mA,
                                // and a detach at 430 gives 380, which is raised to 400.
                                if (detachCurrent <= 400)
                                {
                                    // itempvalues is not empty here, because every run that
                                    // returns true has already added its peak.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    // A peak equal to maxtemp counts as PASS.
                                    if (dmaxtemp <= maxtemp)
                                       
                                    {

                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        // The run number is the first key whose value exactly
                                        // equals the maximum.
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    else {
                                        qITestResult.UpdateTestResult(TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");

                                    }
                                    // The peak over all runs is stored as a measurement in °C.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.C, "None"));

                                    return bResult;
                                }
                                else
                                    dmaxcurrent_mA = (int)(detachCurrent - 50);
                                if (dmaxcurrent_mA <= 400)
                                    dmaxcurrent_mA = 400;
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test as SKIPPED without
                                // evaluating temperatures.
                                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return bResult;
                            }
                        }
                        else
                        {
                            // A duration of 0, or of 550 or more, means power was not removed
                            // early, so the peak is evaluated without another run.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.C, "None"));

                            return bResult;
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
                // Any exception is logged and the test is marked SKIPPED.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
                qITestResult.UpdateTestResult(TestResult.SKIPPED);
                qITestResult.UpdateTestDesc("unable to run complete Test case.");
            }
            return bResult;



        }

        /// <summary>
        ///     <para>
        /// Object:    TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC4::RunFODtestCase
        /// This method runs a single FOD test run and returns the test duration and the load current at which the power signal was removed.
        ///</para>
        /// </summary>
        /// <returns></returns>
        public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool bResult = false;
            // The out values are zeroed first, so early returns report zero duration and current.
            TestDuration = 0; detachCurrent = 0;

            // Incremented before the stop and skip checks, so skipped attempts also use up a run
            // number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            List<MeasurementChannels> ListChannels = new List<MeasurementChannels> { MeasurementChannels.Rectified_Voltage, MeasurementChannels.Iout, MeasurementChannels.Ifod,
                    MeasurementChannels.Temperature_1, MeasurementChannels.Trx_temp, MeasurementChannels.Rx_temp};

            // Resetting before the capture starts makes MaxTemperatureValue reflect this run only.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            ObjComm.Start_Service(testCase.TestId + icount.ToString(), ListChannels, true, 223);
            // Without both streaming and temperature data, nothing is configured, the out current
            // equals the requested maximum, and false is returned. The service is still stopped
            // below.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                bResult = true;
                // The coil must be off the base station while the tester is cleared and
                // configured.
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                // Configures a 5000 mV rectified voltage, the requested maximum load and a 50 mA
                // minimum load.
                int RectVoltageVal_mV = 5000;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(RectVoltageVal_mV);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1d);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1d);
                QIHelper.IsFODTestEnabled = true;
                // The FOD test duration is set to 10 * 60 = 600 before StartTestCase.
                TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = 10 * 60;
                ObjComm.StartTestCase(29, 1, coil, true, false, false);
                // The received-power offset is applied after StartTestCase and before the operator
                // places the coil with the FOD.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335, true, 0d);//Fodoffset
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                // Peak-temperature tracking covers only the placement and wait period, and is read
                // after being turned off below.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait uses the Qi_ID status expectation from AddStatusMsgs.
                ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 10 * 60, maxTemp);

                // A second wait runs only when power transfer still seems active: the last Qi
                // message is Qi_ID, no capture or stop failure was seen, and the maximum
                // temperature was not reached.
                if (ObjComm.m_StrmSrv.QiMsgList.Any() && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Qi_ID && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.test_capture_fail) == null
                    && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.test_stop_fail) == null && ModuleHelperTPR.fodReachedMaxTemp == false)
                {
                    // Uses the messages of the last operational phase, or an empty list when there
                    // is none.
                    List<QIMsg> updatedmessagelist = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Operational_Phase).LastOrDefault()?.qIMsgs ?? new List<QIMsg>();

                    // An empty list counts as the full delay, so no extra time is added. Otherwise
                    // the remaining time is the delay minus the elapsed span. For example, a delay
                    // of 600 and an elapsed span of 450.7 give presetTime 150 and a wait of 160.
                    double timeelapsed = updatedmessagelist.Count > 0 ? updatedmessagelist.Last().dStopTime - updatedmessagelist.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;
                    int presetTime=0;
                    if(timeelapsed< ObjComm.QITimingParameters._10_MinutesDelay)
                        presetTime= ObjComm.QITimingParameters._10_MinutesDelay - (int)timeelapsed;
                    ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, presetTime+10, iFWmsgCount, null, presetTime+10, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dmaxTempreading = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Stores this run's peak under its run number for RunFOD's final evaluation.
                itempvalues.Add(icount, dmaxTempreading);

                AssersionMsg detachmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.test_stop_fail);
                AssersionMsg FODpowerStartmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.test_start_pass);
                // When the transmitter stopped power, the duration runs from the end of the start
                // message to the start of the stop message. The detach current is the load of the
                // nearest earlier TX_CL_SET_EPP_DIG_PING; if none is found, it stays 0.
                if (detachmsg != null && FODpowerStartmsg != null)
                {
                    TestDuration = detachmsg.dStartTime - FODpowerStartmsg.dStopTime;
                    for (int i = detachmsg.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.TX_CL_SET_EPP_DIG_PING)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a stop message, the detach current defaults to the requested
                    // maximum, and the duration is measured up to the last Qi message.
                    detachCurrent = dmaxcurrent_mA;
                    if (FODpowerStartmsg != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - FODpowerStartmsg.dStartTime;
                        bool bmaxcurrentreached = false;
                        // The most recent TX_CL_SET_EPP_DIG_PING gives the load. If that entry is
                        // in Step mode, the detach current becomes -1, which RunFOD treats as at
                        // or below 400 mA and evaluates at once.
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.TX_CL_SET_EPP_DIG_PING)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Step)
                                    bmaxcurrentreached = true;
                                else
                                    bmaxcurrentreached = false;
                                break;
                            }
                        }
                        if (bmaxcurrentreached)
                        {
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
            // Runs on both paths, so the capture named with this icount is always stopped.
            CommonHelper.IsTestcasesavin = false;
            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
            return bResult;
        }
        /// <summary>
        /// Turns on the thermomux when temperature data is not enabled, then asks the operator to
        /// wait for ambient temperature. RunFOD retries at a lower current on OK and marks the test
        /// SKIPPED on Cancel.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult reply = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            reply = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n"
            + "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case"+Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return reply;
        }

        /// <summary>
        /// This method is used to add status messages to be sent to the Base-Plate validations
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Builds one expectation for a Qi_ID message decoded as BPP_POWER_CONTROL, with the
            // texts shown depending on whether it has been received. The first wait in
            // RunFODtestCase reports against it.
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Qi_ID, false, 1, MsgDecodedEnum.BPP_POWER_CONTROL);
            element.strReceivedExpData = "Tester established Communication with BSUT.";
            element.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(element);
            return new StatusMessage(list, 1);
        }
        #endregion
    }
}
