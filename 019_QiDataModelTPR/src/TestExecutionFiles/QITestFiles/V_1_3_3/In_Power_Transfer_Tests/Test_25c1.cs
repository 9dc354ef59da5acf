/*
 * Runs a foreign-object heating test on a base station: the tester draws up to a set maximum load
 * through a T57 coil with a foreign object in place, tracks the peak thermomux temperature, and
 * grades that peak against a limit. ExecuteTestcase prompts the operator and calls RunFOD, which
 * repeats RunFODtestCase captures. Each capture stores its peak temperature in itempvalues under
 * the run counter icount, and reports a duration and the load current at which power stopped. If
 * the duration lies between 0 and 550 and that current is above 50 mA, RunFOD waits for cool-down
 * through CoolDownFOD and retries with a lower maximum load. Otherwise it grades the highest peak
 * across all runs. ValidateTest renames the capture named after the last run, so it depends on
 * icount still holding that run number.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    /// <summary>
    /// All per-run state lives in instance fields, and none of them is reset between runs. Peaks
    /// from every run in this instance's life therefore take part in the final grading.
    /// </summary>
    public class Test_25c1 : TCExecutionAbstract
    {
        /// <summary>
        /// Run counter, incremented once per RunFODtestCase call, including calls that return
        /// early. It is the key into itempvalues and the suffix of each capture name ("_Run" +
        /// icount). It is never reset, so run numbers keep rising across repeated executions of the
        /// same instance.
        /// </summary>
        private int icount = 0;
        /// <summary>
        /// Reset to 0 at the start of each execution and passed unchanged to every
        /// waitforvalidMsgsFOD call in this class.
        /// </summary>
        private int iFWmsgCount = 0;

        //dictionary to capture FOD temp values in each run
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        #region Test methods
        /// <summary>
        /// Get pre-required values saved in the QI Controller / DUT's object
        /// </summary>
        public override void PreExecutionCheck()
        {
            //No Pre Execution check
        }

        /// <summary>
        /// Check all pre-required values exist
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            // Nothing to check before execution, so validation always lets the test proceed.
            return true;
        }

        /// <summary>
        /// ExecuteTestcase
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Nothing assigns objRes afterwards, so ExecuteTestcase returns false whatever the
            // outcome. The verdict is carried in testCase.TestResultObject instead.
            bool objRes = false;
            iFWmsgCount = 0;

            // Only OK is offered here and the result is overwritten below, so this prompt just
            // pauses until the operator has wired the probes.
            DialogResult dialogResult = AppFrameWork.FWAppObj.FWHost.ShowMessage(
                 "Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.",
                 AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);

            // Unselected test cases skip every step and fall through to the same false return.
            if (testCase.TestResultObject.m_IsSelected)
            {
                dialogResult = AppFrameWork.FWAppObj.FWHost.ShowMessage(
                    "Please place 2.0mm Spacer in between TPR#5 coil and RFO#2 and click Ok.",
                    AppFrameWork.FWAppObj.FWHost.AppDisplayName, 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Information);

                if (dialogResult == DialogResult.OK)
                {
                    // Cleared before the run because RunFODtestCase returns false right away while
                    // this flag is set, and RunFOD would then report Unable_to_run.
                    CommonHelper.IsSkip_testCase = false;
                    // Starts at a 1000 mA maximum load with a 60 °C peak-temperature limit. Both
                    // values are passed down unchanged to the first RunFODtestCase call.
                    RunFOD(1000, testCase.TestResultObject, 60);
                    // Appends a validation entry built from the pre-in-power messages of the final
                    // capture, with no compliance sub-test and the T57 coil.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(),
                                    ComplianceSubtestEnum.NA, CoilType.T57));
                }
            }
           
            // Reached on Cancel of the spacer prompt as well, with no result set in that case.
            return objRes;
        }

        /// <summary>
        /// Repeats FOD captures until one of them yields a verdict, and writes that verdict to
        /// qITestResult. dmaxcurrent_mA is a by-value parameter that the loop lowers between
        /// retries. The method returns TestCycleInterrupted, which is never set to true, so callers
        /// always get false. The real outcome is in qITestResult.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            // Stays false on every path, including the exception path.
            bool TestCycleInterrupted = false;
            double dtestDuration;
            double detachCurrent_mA;

            try
            {
                // Leaves the loop only through a return or the break on a failed capture. A retry
                // happens only through the current-reduction branch below.
                while (true)
                {

                    dtestDuration = 0;
                    detachCurrent_mA = 0;
                    // A true result means temperature streaming was active and this run's peak was
                    // added to itempvalues. That guarantees the Max() calls further down have at
                    // least one value to work on.
                    if (RunFODtestCase(dmaxcurrent_mA, out dtestDuration, out detachCurrent_mA, maxtemp))
                    {
                        // The abort flags are checked in priority order: operator stop, then
                        // over-temperature, then ping retries. The first one that is set decides
                        // the result.
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(TestResult.Tester_Stopped);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return TestCycleInterrupted;
                        }
                        // The over-temperature flag is consumed, meaning it is reset to false, so
                        // a later run or test case does not see it again. The measurement records
                        // the live maximum from the data manager, not the itempvalues peak.
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.False);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));

                            // collect results
                            testCase.m_MeasurementObj
                                .Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Foreign_Object_Temp_Deg_C,
                                    ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                    FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.degreeCelsius, Measurement_Unit_Prefix.None));

                            return TestCycleInterrupted;
                        }
                        // Like the temperature flag, this flag is reset as soon as it is read, and
                        // the test is marked Blocker.
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.Blocker);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return TestCycleInterrupted;
                        }


                        //check device initiated Digital ping
                        if (ObjComm.GetupdatedQImsgs().Count == 0)
                        {
                            // This branch blanks the description directly and assigns TestResult
                            // itself, instead of going through the Update helpers used on the
                            // other paths.
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.Unable_to_run;
                            return TestCycleInterrupted;
                        }

                        // A duration inside (0, 550) leads to the current-reduction logic. A
                        // duration of 0, for example when no current-low assert was found, or one
                        // of 550 or more grades the peak straight away in the else branch.
                        if (dtestDuration >0 && dtestDuration < 550)
                        {
                            DialogResult UserDialogRes = new DialogResult();

                            // The operator is asked to let the object cool only if another run
                            // will follow. A detach current of 50 mA or less, including the -1
                            // used for out-of-range eload data, grades the result without a pause.
                            if (detachCurrent_mA > 50)
                                UserDialogRes = CoolDownFOD(detachCurrent_mA);
                            else
                                UserDialogRes = DialogResult.OK;

                            if (UserDialogRes == DialogResult.OK)
                            {
                                if (detachCurrent_mA <= 50)
                                {
                                    // Takes the highest peak over all runs so far, not just the
                                    // last one. The run number in the message is the first key
                                    // whose value equals that peak.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    // A peak at or below the limit is recorded as PASS and a
                                    // peak above it as False. The message still prints the limit
                                    // as "<", so the boundary value itself lands in the PASS
                                    // branch.
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") +
                                            " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() +
                                            ", Spec Limit is [ <" + maxtemp.ToString() +
                                            " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(TestResult.False);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") +
                                            " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() +
                                            ", Spec Limit is [ <" + maxtemp.ToString() +
                                            " °C]");
                                    }

                                    // collect results
                                    testCase.m_MeasurementObj
                                        .Add(ModuleHelperTPR.UpdateMeasurementObj(
                                            MeasurementType_C3_TPR.Foreign_Object_Temp_Deg_C,
                                            ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                            dmaxtemp,
                                            Measurement_Unit.degreeCelsius,
                                            Measurement_Unit_Prefix.None));
                                    return TestCycleInterrupted;
                                    
                                }
                                else
                                {
                                    // Steps the next run's maximum load to 50 mA below the current
                                    // where power stopped, with 50 mA as the floor. For example, a
                                    // detach current of 430 mA gives 380 mA, and 80 mA gives 30
                                    // mA, which is raised to 50 mA.
                                    dmaxcurrent_mA = (int)(detachCurrent_mA - 50);
                                    if (dmaxcurrent_mA <= 50) dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test as Tester_Stopped,
                                // without grading any peak.
                                qITestResult.UpdateTestResult(TestResult.Tester_Stopped);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return TestCycleInterrupted;
                            }
                        }
                        else
                        {
                            // Same grading as the branch above, with the same limit comparison and
                            // the same measurement record. It is reached when the duration is
                            // outside (0, 550).
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= maxtemp)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") +
                                    " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() +
                                    ", Spec Limit is [ <" + maxtemp.ToString() +
                                    " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.False);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") +
                                    " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() +
                                    ", Spec Limit is [ <" + maxtemp.ToString() +
                                    " °C]");
                            }

                            // collect results
                            testCase.m_MeasurementObj
                                .Add(ModuleHelperTPR.UpdateMeasurementObj(
                                    MeasurementType_C3_TPR.Foreign_Object_Temp_Deg_C,
                                    ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                    dmaxtemp,
                                    Measurement_Unit.degreeCelsius,
                                    Measurement_Unit_Prefix.None));
                            return TestCycleInterrupted;
                        }
                    }
                    else
                    {
                        // Reached when RunFODtestCase returns false. That happens when streaming
                        // was not enabled, or when the force-stop or skip flag was set before the
                        // capture began.
                        qITestResult.UpdateTestResult(TestResult.Unable_to_run);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }

                }
            }
            catch (Exception e)
            {
                // Any exception, including one thrown by Max() or First() on an empty collection,
                // is only logged. The result keeps whatever state it had at that point.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + e);
            }
            return TestCycleInterrupted;
        }

        /// <summary>
        /// Runs one full capture. It returns true only if both the temperature stream and
        /// temperature data were enabled. The out parameters report the time from the current-low
        /// assert until power stopped, and the eload current at the moment it stopped. The capture
        /// is always stopped and named after the run, except when the method exits early on the
        /// force-stop or skip flags.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {

            bool objRes = false;
            TestDuration = 0;
            detachCurrent = 0;
            // Incremented before the early-exit checks, so a skipped run still uses up a run
            // number.
            icount +=1;

            if (CommonHelper.ForceStoptestCase) return objRes;
            if (CommonHelper.IsSkip_testCase) return objRes;
            // The first two returns above leave the capture service untouched, because they happen
            // before Start_Service.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            //channels to capture
            List<MeasurementChannels> lstchannel = new List<MeasurementChannels>() {MeasurementChannels.ThermomuxChannel1, MeasurementChannels.ThermomuxChannel2,
                                                         MeasurementChannels.ThermomuxChannel3, MeasurementChannels.ThermomuxChannel4,
                                                         MeasurementChannels.Load_Voltage, MeasurementChannels.Load_Current};

            //clear previous entries
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            //start signal capture
            ObjComm.Start_Service(testCase.TestId, lstchannel, true, 495);
            //wait for temperature stream
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                // From here on the method always adds a peak to itempvalues, which is what makes
                // the true return safe for RunFOD's Max() calls.
                objRes = true;
                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.",
                    FWAppObj.FWHost.AppDisplayName,
                    MessageBoxButtons.OK,
                    true); 
                // The tester setup below runs in order: clear the previous case, select the coil,
                // set the load limits, then enable FOD tracking. All of it happens while the coil
                // is off the base station, before the operator places it back with the object.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.T57, true, true);
                // The maximum load is the value RunFOD passed in for this run. The minimum load is
                // fixed at 50 mA, which matches the 50 mA floor and threshold RunFOD uses.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                // Makes the data manager track the peak temperature during the run. It is switched
                // off again before the peak is read below.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                LordeLix.QIHelper.IsFODTestEnabled = true;
                TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.",
                    FWAppObj.FWHost.AppDisplayName,
                    MessageBoxButtons.OK,
                    false);
                // Starts the section-14 sequence on the T57 coil, and then triggers the coil
                // action for this test case.
                ObjComm.StartTestCase_V_1_3(
                    2,
                    CoilType.T57,
                    SectionID.Section_14);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // First wait: up to the ten-minute delay parameter for valid messages. It expects
                // the Control_Error status message built by AddStatusMsgs_A and enforces maxTemp.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay,
                    iFWmsgCount, AddStatusMsgs_A(), maxTemp);

                // Runs a second wait only when the last packet is a Control_Error and no
                // FOD-detected or FOD-not-detected assert has appeared yet, without an
                // over-temperature stop. In that case power transfer is judged to still be
                // running.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Control_Error &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD_Detection_Enabled_FOD_Detected) == null &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD_Detection_Enabled_FOD_Not_Detected) == null &&
                    !ModuleHelperTPR.fodReachedMaxTemp)
                {
                    // wait for next test control error message
                    List<QIMsg> objdev_qi_Msgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(
                        x => x.PhaseType == Phase_Type.CE).LastOrDefault()?.qIMsgs;

                    // duration of the last control error phase
                    double dlastcetimewithpadding = objdev_qi_Msgs == null ? 0 : objdev_qi_Msgs.Last().dStopTime - objdev_qi_Msgs.First().dStartTime;

                    // Tops the wait up to the full delay window, measured from the last
                    // control-error phase. For example, with a delay of 600 and a last phase
                    // spanning 250, the wait is 350 + 10 = 360. If no control-error phase is
                    // found, the span counts as 0 and the full delay plus 10 is used.
                    int imissingtime = 0;
                    if (dlastcetimewithpadding < ObjComm.QITimingParameters._10_MinutesDelay)
                        imissingtime = ObjComm.QITimingParameters._10_MinutesDelay - (int)dlastcetimewithpadding;

                    ObjComm.waitforvalidMsgsFOD(10, imissingtime + 10, iFWmsgCount, null, maxTemp);
                }

                //set the mode back.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                // The peak is stored under this run's number. Since icount never repeats within
                // the instance, Add cannot hit a duplicate key.
                double _maxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, _maxTemp);
                //check if coil is removed or detected
                var removedmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FOD_Detection_Enabled_FOD_Not_Detected);

                //fwassert of current-low
                var current_lowmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.IOUT_BelowPTExpected);

                // When the FOD-not-detected assert and the current-low assert are both present,
                // power is treated as removed by the transmitter. The duration is measured from
                // the end of the current-low assert to the start of the removal.
                if (null != removedmsg && (null != current_lowmsg))
                {
                    TestDuration = removedmsg.dStartTime - current_lowmsg.dStopTime;
                    // Walks backwards from the message before the removal to find the nearest
                    // EmptyLoad entry. Its eload value becomes the detach current. The loop stops
                    // at index 1, so entry 0 is never examined.
                    for (int ij = removedmsg.iMsgInd - 1; ij > 0; ij--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[ij].msgType == MsgType.EmptyLoad)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[ij].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    //No signal removed
                    detachCurrent = dmaxcurrent_mA;


                    //get the ping detection timing.
                    if (null != current_lowmsg)
                    {
                        // Without a removal assert, the duration runs from the start of the
                        // current-low assert to the end of the last QI message. If no QI messages
                        // exist, it stays 0.
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - current_lowmsg.dStartTime;

                        bool isout_of_data_range = false;
                        // Takes the most recent EmptyLoad entry in the whole list, again skipping
                        // index 0. If none is found, the detach current remains dmaxcurrent_mA.
                        for (int ij = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; ij > 0; ij--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[ij].msgType == MsgType.EmptyLoad)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[ij].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[ij].eloadMode == EloadMode.DataOutsideAllowedRange)
                                    isout_of_data_range = true;
                                else
                                    isout_of_data_range = false;
                                break;
                            }
                        }
                        // An out-of-range eload reading sets the detach current to -1. RunFOD then
                        // treats it as 50 mA or below and grades the result instead of retrying.
                        if (isout_of_data_range)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }

                    }
                }
            }
            else
            {
                // With no temperature stream, no peak is recorded and false is returned. RunFOD
                // reports this as Unable_to_run.
                detachCurrent = dmaxcurrent_mA;
                objRes = false;
            }
            // Stop signal capture
            QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
            // The capture is saved as TestId + "_Run" + icount. ValidateTest later looks for
            // exactly this name.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
          
            return objRes;
        }

        /// <summary>
        /// Asks the operator to wait until the foreign object has returned to ambient temperature.
        /// OK lets RunFOD retry at a lower load, and Cancel aborts the test. The current is shown
        /// with up to three decimals, so 430.5 is displayed as "430.5".
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult dialogResult = DialogResult.Cancel;

            // Turns the thermomux back on if temperature data is off, so the object's temperature
            // is still measured while the prompt is waiting.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled) ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
            
            dialogResult = ObjComm.ShowMessageFODTestCases(
                "Power Transmitter removed Power Signal at " + (cutOffCurrent).ToString("#0.###") + " mA \n" +
                "Click OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName,
                System.Windows.Forms.MessageBoxButtons.OKCancel,
                System.Windows.Forms.MessageBoxIcon.Information);
            return dialogResult;
        }

        /// <summary>
        /// Renames the last signal capture to the test id
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            // No path sets this to true, so ValidateTest always returns false.
            bool objRes = false;
            try
            {
                // Renames the capture of the most recent run to the plain test id. This works only
                // while icount still holds that run's number, and earlier runs keep their "_RunN"
                // names.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
                 
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " -> ValidateTest()" + e);
            }
            return objRes;
        }
        /// <summary>
        /// Status message expected once communication is established
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs_A()
        {
            // Add FW messages to status message
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            // A single expected element, a Control_Error packet marked with fwReceivedValidMsg.
            // The first wait in RunFODtestCase uses it to tell whether communication has been
            // established.
            StatusMessageElement objstatusMessageElement1 = new StatusMessageElement(
                MsgType.Control_Error,
                false,
                1,
                MsgDecodedEnum.fwReceivedValidMsg);

            // These texts are shown while waiting: the first once the element has been received,
            // the second while it is still missing.
            objstatusMessageElement1.strReceivedExpData = "Tester established Communication with BSUT.";
            objstatusMessageElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(objstatusMessageElement1);
           
            // The status message contains just this one element, and the count passed alongside it
            // is 1 to match.
            return new StatusMessage(statusMessageElements, 1);
        }
        /// <summary>
        /// Sub-test validation always passes. This test writes its verdict directly in RunFOD.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        #endregion

    }
}
