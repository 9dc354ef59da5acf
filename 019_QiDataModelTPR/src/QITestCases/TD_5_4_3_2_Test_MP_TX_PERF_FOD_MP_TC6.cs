/*
 * Runs a foreign-object heating test on an EPP base station and grades the hottest temperature the
 * probe records against a limit. ExecuteTestcase prompts the operator and calls RunFOD, which
 * loops over RunFODtestCase. Each run configures the tester load, waits on the message stream and
 * stores its peak temperature in itempvalues, keyed by the run counter icount. RunFOD uses each
 * run's duration and the load current at which power stopped to choose one of two paths: cool down
 * and retry with a lower maximum current, or grade the highest stored temperature. Static flags in
 * CommonHelper and ModuleHelperTPR end the loop early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;


namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Callers reach the test through the iTestCase members: ExecuteTestcase to run it and
    /// ValidateTest afterwards, with testCase set beforehand because both dereference it.
    /// </summary>
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC6 : iTestCase
    {
        /// <summary>
        /// Local Variables
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase; ExecuteTestcase reads it without a null check, so it must be
        /// assigned first.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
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
        /// Constructor 
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// Run counter shared by every method here: RunFODtestCase raises it once per call, so the
        /// first run is 1, and uses it to name that run's signal capture and as its key in
        /// itempvalues. Since it never resets, keys stay unique even if ExecuteTestcase is called
        /// again on the same instance.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Passed unchanged to both waits in RunFODtestCase; nothing in this class changes it from
        /// 0.
        /// </summary>
        int iFWmsgCount = 0;
        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC6()
        {
            // Keeps the tester communication object, whose stream service and message lists the
            // run methods read from.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        //Test steps For FO(Undetected - High Temperature) TDS - Section 5.4.3.2 – 24605-QID13237_TPR_Feat_24605_Issue_10019_TDS_MP_TX_PERF_FOD_MMI
        //Test Steps
        //Connect relevant TPR to selected output of EP
        //Connect Ambient Temperature Reporting Device (See section 3.3.10) to source its own temperature
        //Place RX device on pad with the BSUT
        //Do not set current limit for EP (keep as default setting)
        //Start Ambient Temperature Measurements
        //Place foreign object specified in section 5.4.3 (See section 3.2.6) on BP
        //Start normal power transfer

        //Expected Result
        //BSUT does not request value lower than 400mA, and does not exceed 550 seconds in the step of removing power signal.
        //BSUT does not exceed max temperature at the metallic surface of the BSUT
        //Gets updated value as per spec through Ethernet commands
        //BSUT shall reach enclosure temperature +10 degree Celsius (maximum) again within 40 minute after removing power signal.

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            // Only EPP devices are tested; every other profile is marked NA, and no hardware is
            // touched.
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                QIHelper.IsFODTestEnabled = true;
                FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                                            FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // If the case is not selected, no run happens, but the load is still switched off
                // below.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply response = FWAppObj.FWHost.ShowMessage("Please place TPR#7 on BSUT along with Aluminium Foil FOD", "", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    if (response.ResponseButton == ResponseButton.OK)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        // Starts with a 1000 mA maximum load and an 80 °C limit on the TPR_7 coil.
                        // IsSkip_testCase is cleared first because RunFODtestCase returns at once
                        // while it is set.
                        RunFOD(1000, testCase.TestResultObject, 80, CoilType.TPR_7);
                    }
                }
                // Switches the FOD load off after the runs whatever their outcome, but only when
                // the thermomux is enabled.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IS_THERMOMUX_ENABLED))
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.Off);

            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.",-1);

            }
            // Returns false on every path; the verdict travels through TestResultObject instead.
            return retValue;
        }
        /// <summary>
        /// Passes the capture name built from the current icount, which RunFODtestCase also used
        /// for its last Start_Service, so this only matches a capture after at least one run.
        /// Errors are logged, not rethrown, and the return is always false.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Internal, testCase.TestId + " -> ValidateTest()" + ex.ToString());
            }
            return retValue;
        }

        #region Functions

        /// <summary>
        /// Loops until a verdict is reached. Each pass runs one FOD attempt, lowers the maximum
        /// current when the transmitter cut power early at a high load, and then tries again. Every
        /// verdict and error is written to qITestResult. The method returns false on every path, so
        /// callers must read the result object.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp, CoilType coil)
        {
            bool retValue = false;
            try
            {
                while (true)
                {
                    double dDuration = 0;
                    double detachCurrent = 0;

                    // detachCurrent is the load current when power stopped and dDuration is how
                    // long power lasted. Both come back as 0 when the run did not go ahead.
                    var run = RunFODtestCase(dmaxcurrent_mA, coil, out dDuration, out detachCurrent, maxtemp);
                    if (run)
                    {
                        // These are checked in a fixed order: force stop (Aborted), then
                        // over-temperature (FAIL), then digital-ping retries
                        // (TestErrorMaxReTries), and only after that the measurements. The last
                        // two flags are cleared here so the next test case starts clean.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            //Force stop testCase
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            //reset flag for next testcase
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                            return false;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.TestErrorMaxReTries);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        else
                        {
                            //check for test duration.
                            if (dDuration > 0 && dDuration < 550)
                            {
                                var dialogRes = System.Windows.Forms.DialogResult.None;
                                // Power cut above 400 mA counts as an early cut-off, so the
                                // foreign object must cool before a retry. At or below 400 mA
                                // there is no prompt and the run is graded below.
                                if (detachCurrent > 400)
                                {
                                    //cool down.
                                    dialogRes = CoolDownFOD(detachCurrent);
                                }
                                else
                                {
                                    dialogRes = DialogResult.OK;
                                }
                                if (dialogRes == DialogResult.OK)
                                {
                                    // Reached with OK only. Above 400 mA it means the operator
                                    // confirmed the cool-down and the code moves on to lowering
                                    // the current. At or below 400 mA it means no cool-down was
                                    // needed.
                                    if (detachCurrent <= 400)
                                    {
                                        // The maximum covers every run so far, not just this one.
                                        // FirstOrDefault gives the earliest run number holding
                                        // that maximum, for the description. The grading requires
                                        // at least one stored value, which each successful run
                                        // adds.
                                        var dmaxtemp = itempvalues.Values.Max();
                                        if (dmaxtemp <= (double)maxtemp)
                                        {
                                            qITestResult.UpdateTestResult(TestResult.PASS);
                                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                        }
                                        else
                                        {
                                            qITestResult.UpdateTestResult(TestResult.FAIL);
                                            qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                        }
                                        // The peak temperature is stored as a measurement on both
                                        // the PASS and the FAIL path.
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.DEG_CENTIGRADE));
                                        return retValue;
                                    }
                                    // The next run's maximum is 50 mA below the detach current,
                                    // floored at 400. For example, 700 mA gives 650, while 430 mA
                                    // gives 380, which is clamped to 400. A later run detaching at
                                    // 400 or below is then graded.
                                    double detachVal = 0;
                                    detachVal = detachCurrent - 50;
                                    if (detachVal > (double)400)
                                        dmaxcurrent_mA = (int)detachVal;
                                    else
                                        dmaxcurrent_mA = 400;
                                }
                                else
                                {
                                    // Cancel in the cool-down prompt ends the test as Aborted.
                                    qITestResult.UpdateTestResult(TestResult.Aborted);
                                    qITestResult.UpdateTestDesc("Test aborted !");
                                    return false;
                                }

                            }
                            else
                            {

                                // Power either lasted the full window or no duration was measured,
                                // so the highest stored temperature is graded against maxtemp in
                                // the same way as above.
                                var dmaxtemp = itempvalues.Values.Max();
                                if (dmaxtemp <= (double)maxtemp)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
                                }
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(), Measurement_Unit.DEG_CENTIGRADE));
                                return retValue;
                            }
                        }
                    }
                    else
                    {
                        // Any false return from RunFODtestCase lands here, including its early
                        // force-stop and skip returns. The loop ends with the thermomux-data
                        // message.
                        qITestResult.UpdateTestResult(TestResult.TestErrorMaxReTries);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception aborts the case. The log text names ValidateTest even though the
                // failure happened in RunFOD.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Internal, testCase.TestId + " -> ValidateTest()" + ex.ToString());
                qITestResult.UpdateTestResult(TestResult.Aborted);
                qITestResult.UpdateTestDesc("unable to run complete Test case.");
            }
            return retValue;
        }

        /// <summary>
        /// Performs one attempt: starts a named capture, configures the tester with the given
        /// maximum load, prompts coil removal and placement, waits on the stream, and then works
        /// out how long power lasted and the load current when it stopped. The method returns true
        /// only when the temperature stream and temperature data are both enabled. On that path the
        /// run's peak temperature is always added to itempvalues.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, CoilType coil, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool retValue = false;
            TestDuration = 0;
            detachCurrent = 0;
            // The counter rises before the early returns, so skipped or stopped calls also use up
            // a run number.
            icount++;
            if (CommonHelper.ForceStoptestCase)
            {
                //Force stop testCase
                return false;
            }
            if (CommonHelper.IsSkip_testCase)
            {
                return false;
            }

            //Signal Capture
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Internal, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
            List<MeasurementChannels> listMsrFOD = new List<MeasurementChannels>
            {
                MeasurementChannels.SwitchingFreq,
                MeasurementChannels.InputCurrent,
                MeasurementChannels.InputVoltage,
                MeasurementChannels.InputPower,
                MeasurementChannels.ProtectedPower,
                MeasurementChannels.AmbientTemperature
            };
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // The capture name from the test id and run number is the same one that Stop_Service
            // receives at the end.
            ObjComm.Start_Service(testCase.TestId + icount.ToString(), listMsrFOD, true, 0xDF);
            // Without live temperature data, nothing is configured or measured. detachCurrent
            // becomes the requested maximum and the method returns false.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                retValue = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,true);
                
                // From here the tester is set up in order: clear the previous case, select the
                // coil, set the reference Q factor, set the rectified voltage, set the maximum and
                // minimum load, and set the FOD duration. Only then is the test started, followed
                // by the received-power offset.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(clearTesterSetup: false, isFODTestcase: false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, presetValidationCall: true, configAppVinRx: true);
                double dSetAppVinQi14 = 5000.0; //Default value;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(sendEPPconfig: true, refQFactor: 10);
                System.Threading.Thread.Sleep(20);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt((int)dSetAppVinQi14);

                // This maximum load is the value RunFOD lowers between runs.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase((int)TestCasesTPR.Test_FOD, (int)CalibrationFile.CF_97kHz, coil, performPingPhase: true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(sendEPPconfig: false, loadResistance_ohms: 335, doSendsendEPPconfig: true, offset_watts: 0.0);
                
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,false);

                // Peak-temperature tracking is on only during the waits below and is switched off
                // before MaxTemperatureValue is read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // The first wait allows up to the ten-minute delay parameter. The status message
                // from AddStatusMsgs reports whether digital communication has been reached.
                ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, (int)ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, maxTemp);
                // A second wait follows only when the last QI message is a user message, no FAIL
                // or SKIP assertion has arrived, and the over-temperature flag is clear. In other
                // words, power is still running normally.
                if (m_ObjComm.m_StrmSrv.QiMsgList.Any() && m_ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.USER_MSG && m_ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FAIL) == null && m_ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.SKIP) == null && !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // Without a calibration phase the window counts as used up, so only the 10
                    // margin is waited.
                    var calphaseMsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Calibration_Phase).LastOrDefault()?.qIMsgs ?? new List<QIMsg>();
                    // The calibration phase length runs from the first message's start to the last
                    // message's stop. The second wait covers whatever is left of the ten-minute
                    // delay after it, plus 10. For example, with a delay parameter of 600 and a
                    // 450-long phase, delay is 150 and the wait is 160.
                    var dTotalCalPhasetime = calphaseMsgs.Count > 0 ? calphaseMsgs.Last().dStopTime - calphaseMsgs.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;
                    int delay = 0;
                    if (dTotalCalPhasetime < ObjComm.QITimingParameters._10_MinutesDelay)
                    {
                        delay = (int)ObjComm.QITimingParameters._10_MinutesDelay - (int)dTotalCalPhasetime;
                    }
                    ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, delay + 10, iFWmsgCount, null, delay + 10, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

                double maxTempValue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Records this run's peak temperature; RunFOD grades the largest value across all
                // runs.
                itempvalues.Add(icount, maxTempValue);
                // A SKIP assertion marks power removal. TEST_IN_PROGRESS marks the start of
                // transfer. The duration is the gap between the two.
                AssersionMsg capturedStatusMSG = m_ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus.Equals(TestStatus.SKIP));
                AssersionMsg capturedParent = m_ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TEST_IN_PROGRESS);

                if (capturedStatusMSG != null && capturedParent != null)
                {
                    TestDuration = capturedStatusMSG.dStartTime - capturedParent.dStopTime;
                    // Searches backwards from the message before the SKIP for the most recent
                    // ELOAD_RESULT. That message holds the load current in force when power was
                    // removed.
                    for (var imsg = capturedStatusMSG.iMsgInd - 1; imsg > 0; imsg--)
                    {
                        if ((int)m_ObjComm.m_StrmSrv.FWAserMsgList[imsg].msgType == (int)MsgType.ELOAD_RESULT)
                        {
                            detachCurrent = m_ObjComm.m_StrmSrv.FWAserMsgList[imsg].EloadValue;
                            break;
                        }

                    }

                }
                else
                {
                    // With no SKIP, the detach current defaults to the requested maximum. The
                    // duration then runs from the in-progress start to the last QI message, and
                    // the current is taken from the newest ELOAD_RESULT in the whole list.
                    detachCurrent = dmaxcurrent_mA;
                    if (capturedParent != null)
                    {
                        if (m_ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = m_ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - capturedParent.dStartTime;
                        
                        bool isOffEload = false;
                        for (var imsg = m_ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; imsg > 0; imsg--)
                        {
                            if ((int)m_ObjComm.m_StrmSrv.FWAserMsgList[imsg].msgType == (int)MsgType.ELOAD_RESULT)
                            {
                                detachCurrent = m_ObjComm.m_StrmSrv.FWAserMsgList[imsg].EloadValue;

                                if (m_ObjComm.m_StrmSrv.FWAserMsgList[imsg].eloadMode == EloadMode.Off)
                                    isOffEload = true;
                                else
                                    isOffEload = false;
                                break;
                            }
                        }
                        if (isOffEload)
                        {
                            // An eload last set to Off gives -1. In RunFOD, -1 counts as at or
                            // below 400, so that run is graded without a cool-down.
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }
            }
            else
            {
                detachCurrent = dmaxcurrent_mA;
                retValue = false;
            }

            // Both paths end by stopping the capture under the same name that Start_Service used.
            CommonHelper.IsTestcasesavin = false;
            ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);

            return retValue;
        }
        /// <summary>
        /// Switches the thermomux on if temperature data is off, then blocks on an OK/Cancel prompt
        /// that shows the cut-off current. OK lets RunFOD retry with a lower current, while Cancel
        /// makes it abort.
        /// </summary>
        public System.Windows.Forms.DialogResult CoolDownFOD(double cutOffCurrent)
        {
            var dialogRes = System.Windows.Forms.DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            dialogRes = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " + "\n" +
                "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            return dialogRes;
        }
        /// <summary>
        /// Builds the expected-message list for the first wait. It holds one USER_MSG element for
        /// digital communication, with the operator texts to show before and after communication is
        /// reached.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var lstElmts = new List<StatusMessageElement>();
            lstElmts.Add(new StatusMessageElement(MsgType.USER_MSG, false, (int)TeststatusMsg.StatusCheck, DecodingEnums.QiMsgEnum.str_Communication_Digital, null)
            { strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!", strReceivedExpData = "Tester established Communication with BSUT." });
            var retval = new StatusMessage(lstElmts, (int)StatusMsgType.ExpectedMsgs);
            return retval;
        }

        #endregion
    }
}
