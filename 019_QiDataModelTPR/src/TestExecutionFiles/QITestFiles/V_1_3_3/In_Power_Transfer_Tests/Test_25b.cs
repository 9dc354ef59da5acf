/*
 * Runs a foreign-object heating test with RFO#1 placed off centre between the TPR coil and the
 * base station, and judges the result by the highest temperature the object reaches.
 * ExecuteTestcase asks the operator to set up, then calls RunFOD, which calls RunFODtestCase
 * repeatedly. Each run starts a capture, sets the tester load, waits through the _10_MinutesDelay
 * power-transfer window and stores the peak temperature under its run number. If the transmitter
 * cuts power early above 50 mA, RunFOD asks the operator to let the object cool and runs again
 * with a ceiling 50 mA below the cut-off current. The run counter links each run's temperature to
 * the capture name that Stop_Service writes and that ValidateTest later renames.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    /// <summary>
    /// The fields carry state across the reruns driven by RunFOD, and ExecuteTestcase resets only
    /// iFWmsgCount.
    /// </summary>
    public class Test_25b : TCExecutionAbstract
    {
        /// <summary>
        /// Run counter, increased at the start of every RunFODtestCase call even when that call
        /// returns early. It keys itempvalues and names each capture TestId_Run{icount}, so the
        /// second run is saved as TestId_Run2.
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Message count passed to both waits of each run; ExecuteTestcase sets it to 0 and nothing
        /// here changes it afterwards.
        /// </summary>
        private int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature by run number. RunFOD reports the maximum over all stored runs, not
        /// only the last one, and Add would throw if a run number were repeated.
        /// </summary>
        private Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Always returns false, because RunFOD writes the verdict into the test result object. The
        /// probe prompt is shown whether or not the case is selected, and any answer other than OK
        /// to the placement prompt leaves the result untouched.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool end = false;
            iFWmsgCount = 0;
            DialogResult dgResult = DialogResult.None;

            dgResult = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information,
                               MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

            if(testCase.TestResultObject.m_IsSelected)
            {
                dgResult = FWAppObj.FWHost.ShowMessage("Please place RFO#1 off centre in between TPR#5 and Base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information,
                               MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (dgResult == DialogResult.OK)
                {
                    // Cleared first because RunFODtestCase returns false at once while the skip
                    // flag is set.
                    CommonHelper.IsSkip_testCase = false;
                    // Starts with a 1000 mA maximum load and a 60 °C temperature limit.
                    RunFOD(1000, testCase.TestResultObject, 60);
                    // Added after RunFOD whatever its outcome, using the messages held after the
                    // last run.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.FOD_overheat_Interference, CoilType.TPR_RFO));
                }
            }
            return end;
        }

        /// <summary>
        /// Repeats runs until one of them settles the verdict, and every exit returns false, so
        /// callers read the outcome from qITestResult. After a successful run the checks go in
        /// priority order: force stop, over-temperature stop, digital ping retries exceeded, no Qi
        /// messages at all, and then the timing of the power drop.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool e = false;
            double testDuration;
            double detachCurrent;
            try
            {
                while (true)
                {
                    testDuration = 0;
                    detachCurrent = 0;
                    // A false return means the temperature stream was not enabled, or a force stop
                    // or skip was set; all of these are reported below as missing thermomux data.
                    if (RunFODtestCase(dmaxcurrent_mA, out testDuration, out detachCurrent, maxtemp))
                    {
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Aborted);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;

                        }
                        else if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // The flag is reset here so it does not stay set for the next test
                            // case.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", 
                                FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_TPR_MaxTemp,
                                                                                               ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                                                                               FWAppObj.FWHost.RTDataManager.MaxTemperatureValue,
                                                                                               Measurement_Unit.Celsius));
                            return false;
                        }
                        else if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Info);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        else if (ObjComm.GetupdatedQImsgs().Count <= 0)
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.BSUT_NoResponse;
                            return false;
                        }
                        else
                        {

                            // A drop after more than 0 and less than 550 counts as the transmitter
                            // cutting power early. A duration of 0 (no drop recorded) or of 550 or
                            // more goes straight to the final verdict in the else branch.
                            if (testDuration > 0 && testDuration < 550) // less than spec, detached
                            {
                                DialogResult dmsg = DialogResult.None;
                                // Above 50 mA the operator must let the object cool before a
                                // lower-load run. At 50 mA or below, including the -1 power-mode
                                // marker, no cool-down is asked and the verdict is given at once.
                                if (detachCurrent > 50)
                                    dmsg = CoolDownFOD(detachCurrent);
                                else
                                    dmsg = DialogResult.OK;
                                if (dmsg == DialogResult.OK)
                                {
                                    if (detachCurrent <= 50)
                                    {
                                        // Calling Max is safe because every run that returned true
                                        // has already stored its peak. The run named in the
                                        // description is the first one holding that maximum, and a
                                        // peak equal to the limit still passes.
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

                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_TPR_MaxTemp,
                                                                                                          ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                                                                                          dmaxtemp,
                                                                                                          Measurement_Unit.Celsius));
                                        return e;

                                    }

                                    // Sets the next run's ceiling: a drop at 730 mA gives 680 mA,
                                    // while a drop at 80 mA gives 30 mA, which is raised to the 50
                                    // mA floor that also serves as the minimum load.
                                    dmaxcurrent_mA = (int)detachCurrent - 50;
                                    if (dmaxcurrent_mA <= 50)
                                        dmaxcurrent_mA = 50;
                                }
                                else
                                {
                                    // Reached when the operator clicks Cancel at the cool-down
                                    // prompt.
                                    qITestResult.UpdateTestResult(TestResult.Aborted);
                                    qITestResult.UpdateTestDesc("Test aborted !");
                                    return e;
                                }
                            }
                            else
                            {
                                // A full-length run or no recorded drop: the verdict uses the
                                // highest peak of all runs so far.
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
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_TPR_MaxTemp,
                                                                                                   ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                                                                                   dmaxtemp,
                                                                                                   Measurement_Unit.Celsius));
                                return e;
                            }
                        }
                    }
                    else
                    {
                        // Breaking out of the loop falls through to the final return false.
                        qITestResult.UpdateTestResult(TestResult.BSUT_NoResponse);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }

                }
            }
            catch (Exception EX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + EX);
                return e;
            }
            return e;
        }

        /// <summary>
        /// Performs one run and reports through the out parameters how long power stayed on before
        /// the transmitter dropped it and the load current at that moment. Returns true only when
        /// the temperature stream and temperature data are both enabled. Every path past the first
        /// two checks stops the capture under this run's name.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool e = false;
            TestDuration = 0;
            detachCurrent = 0;
            icount += 1;
            // Returns before any temperature is stored, so itempvalues gains no entry for this run
            // number.
            if (CommonHelper.ForceStoptestCase)
                return false;
            if (CommonHelper.IsSkip_testCase)
                return false;
            
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA + " mA");
            List<MeasurementChannels> lstMeasurementItems = new List<MeasurementChannels>(){ MeasurementChannels.Rectified_Voltage,
                                                                                             MeasurementChannels.Rectified_Current,
                                                                                             MeasurementChannels.IOut,
                                                                                             MeasurementChannels.VOut,
                                                                                             MeasurementChannels.Temp1,
                                                                                             MeasurementChannels.Temp2};
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, lstMeasurementItems, true, 495);
            
            // Both flags must be set once the service has started. Otherwise no load is
            // configured, and the run returns false with detachCurrent equal to the requested
            // maximum.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                e = true;
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR_RFO, true, true);
                // The load ceiling comes from RunFOD, while the floor stays at 50 mA.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, v_linearity: 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, v_linearity: 1);
                // Peak tracking is on only from here until it is switched off just before the peak
                // is read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                ObjComm.StartTestCase_V_1_3(2, CoilType.TPR_RFO, SectionID.I,false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Only this first wait also watches for the communication status element built by
                // AddStatusMsgs_A.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount,AddStatusMsgs_A(), maxTemp);
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 &&
                    ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.END &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ForceStopTestCase) == null &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Aborted) == null &&
                    !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // Only the last Read_fod phase is measured. With none, none of the window has
                    // passed yet, so the whole window is waited.
                    List<QIMsg> endPhaseMsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.Read_fod).LastOrDefault()?.qIMsgs;

                    // For example, a last Read_fod phase lasting 420 against a _10_MinutesDelay of
                    // 600 gives t = 180 and a second wait of 190.
                    double schedulrtime = endPhaseMsgs == null ? 0 : endPhaseMsgs.Last().dStopTime - endPhaseMsgs.First().dStartTime;
                    int t = 0;
                    if (schedulrtime < ObjComm.QITimingParameters._10_MinutesDelay)
                    {
                        t = ObjComm.QITimingParameters._10_MinutesDelay - (int)schedulrtime;
                    }
                    ObjComm.waitforvalidMsgsFOD(10, t + 10, iFWmsgCount, null, maxTemp);
                }
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                var max = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Stored for every run that reaches this point, including runs that stopped on
                // over-temperature.
                itempvalues.Add(icount, max);
                // The duration is taken from the end of the ASER_TPR assertion to the start of the
                // Aborted one.
                AssersionMsg aser_Start = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Aborted);
                AssersionMsg aser_END = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ASER_TPR);
                if (aser_Start != null && aser_END != null)
                {
                    TestDuration = aser_Start.dStartTime - aser_END.dStopTime;
                    // Walks backward from the message before the Aborted one to the latest load
                    // update; its EloadValue is the current in effect when power was removed.
                    for (int i = aser_Start.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.CurrentLastUpdated)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // With no Aborted assertion, the load is taken to have reached the configured
                    // maximum.
                    detachCurrent = dmaxcurrent_mA;
                    if (aser_END != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - aser_END.dStartTime;
                        bool SpecialSkip = false;

                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.CurrentLastUpdated)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Power)
                                    SpecialSkip = true;
                                else
                                    SpecialSkip = false;
                                break;
                            }
                        }
                        // When the latest load update was in power mode, detachCurrent becomes -1.
                        // RunFOD treats that like a low current: no cool-down, and a final verdict
                        // if the duration is under 550.
                        if (SpecialSkip)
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
                e = false;
            }
            // Runs on both the enabled and disabled paths, so each run's capture is stopped and
            // named TestId_Run{icount}.
            CommonHelper.IsTestcasesavin = false;
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
            return e;
        }
        /// <summary>
        /// Asks the operator to wait until the object is back at ambient temperature. OK makes
        /// RunFOD run again at a lower load, and Cancel aborts the test. The thermomux is switched
        /// on first if temperature data is off.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dgResult = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            // The "#0.###" format prints 730 as 730 and 730.5 as 730.5.
            dgResult = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \n" +
                                "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            return dgResult;
        }

        /// <summary>
        /// Gives the last run's capture the plain test id by renaming TestId_Run{icount}; earlier
        /// runs keep their numbered names. Failures are only logged, and the method always returns
        /// false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool end = false;
            try
            {
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return end;
        }

        /// <summary>
        /// Builds the status message for the first wait of each run, with a single SCOMS element
        /// expecting the COMMUNICATED state and the texts shown to the operator when it is or is
        /// not received.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMsgElementType1 = new StatusMessageElement(MsgType.SCOMS, false, 1, MsgDecodedEnum.COMMUNICATED);
            statusMsgElementType1.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMsgElementType1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElements.Add(statusMsgElementType1);
            return new StatusMessage(StatusMessageElements);
        }
        /// <summary>
        /// Always accepts, because RunFOD sets the verdict directly on the test result.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
