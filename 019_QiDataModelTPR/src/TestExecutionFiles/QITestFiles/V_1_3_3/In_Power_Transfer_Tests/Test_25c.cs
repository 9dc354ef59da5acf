/*
 * Runs a foreign-object heating test on a base station. ExecuteTestcase prompts the operator to
 * wire the thermomux and place the object, then RunFOD drives repeated runs through RunFODtestCase
 * until one yields a verdict. Each run starts signal capture, sets the tester's coil and load
 * limits, waits for the Qi exchange and stores its peak temperature in itempvalues under the run
 * counter icount. It also reports how long power lasted and the load current at which power
 * stopped. RunFOD uses these to either lower the load ceiling and retry after CoolDownFOD, or
 * grade the highest peak across all runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Windows.Forms;
using QiDataModelTPR;
using TelroTraTPR;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class Test_25c : TCExecutionAbstract
    {
        /// <summary>
        /// Run counter incremented at the start of every RunFODtestCase call, including calls that
        /// return early; it keys itempvalues and names each capture as TestId_Run&lt;icount&gt;. It
        /// is never reset, so run numbers keep growing if the same instance executes again.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Reset to 0 at the start of ExecuteTestcase and passed unchanged to every
        /// waitforvalidMsgsFOD call.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Peak temperature per run, keyed by icount; RunFOD grades the maximum over every run kept
        /// here and reports the first run key holding that value.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();

        #region Methods
        public override void PreExecutionCheck()
        {
            return;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            iFWmsgCount = 0;
            // The answer to this first prompt is overwritten by the next one, so only the second
            // dialog decides whether the runs start.
            var diagResult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", AppFrameWork.FWAppObj.FWHost.AppDisplayName,
                                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

            // Nothing runs unless this test is selected in its result object; an unselected test
            // returns without touching the tester.
            if (testCase.TestResultObject.m_IsSelected)
            {
                diagResult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place RFO#2 in between TPR#5 and Base Station and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);


                if (diagResult == DialogResult.OK)
                {
                    // Cleared so RunFODtestCase does not return at its skip check before starting
                    // a run.
                    CommonHelper.IsSkip_testCase = false;

                    // Starts with a 1000 mA load ceiling and a 60 °C limit; RunFOD writes the
                    // verdict into the result object, so its return value is not used here.
                    RunFOD(1000, testCase.TestResultObject, 60);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(),
                        ComplianceSubtestEnum.In_Power, AppFrameWork.CoilType.HPP_HI_AVP10));

                }
            }
            // Returns false on every path; the outcome is carried by the test result object.
            return retVal;
        }

        /// <summary>
        /// Repeats runs until one ends in a verdict or an abort. After each run, stop conditions
        /// are checked in a fixed order: forced stop, over-temperature, digital ping retries
        /// exhausted, and no Qi messages at all; the first match sets the result and ends the test.
        /// Only then are the run's duration and detach current used to choose between retrying and
        /// grading.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
        {
            bool retVal = false;
            double TestDuration;
            double detachCurrent;
            bool isSignalCapturing;
            try
            {
                while (true)
                {
                    TestDuration = 0;
                    detachCurrent = 0;
                    // True only when thermomux temperature data was streaming for this run; the
                    // out values start at 0 each pass, so a run that exits early reports nothing.
                    isSignalCapturing = RunFODtestCase(dmaxcurrent_mA, out TestDuration, out detachCurrent, maxtemp);

                    if (isSignalCapturing)
                    {
                        if (CommonHelper.ForceStoptestCase)
                        {
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.Info);
                            qITestResult.UpdateTestDesc("unable to run complete Test case.");
                            return false;
                        }

                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            // Cleared before reporting so a later run or test does not see a stale
                            // over-temperature stop.
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                            qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR._FOD_Fine_Temperature_Probe, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.Celsius, Measurement_Unit_Prefix.Blank));
                            return false;
                        }

                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            // Cleared for the same reason; running out of digital ping retries is
                            // graded as a pass.
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }

                        // No Qi messages means the base station never started a digital ping, so
                        // the run cannot be graded.
                        if (ObjComm.GetupdatedQImsgs().Count <= 0)
                        {
                            qITestResult.TestDesc = "";
                            qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
                            qITestResult.TestResult = TestResult.Unable_to_run;
                            return false;
                        }

                        // A run shorter than 550 counts as power being removed early and leads to
                        // a cool-down and a retry; a duration of 0 or less (no timing found) or of
                        // 550 and above is graded directly in the else branch.
                        if (TestDuration > 0 && TestDuration < 550)
                        {
                            DialogResult sel = DialogResult.None;
                            // At or below 50 mA no cool-down prompt is shown; this includes -1,
                            // which RunFODtestCase reports when the last load message was in
                            // resistive mode.
                            if (detachCurrent > 50)
                            {
                                sel = CoolDownFOD(detachCurrent);
                            }
                            else
                            {
                                sel = DialogResult.OK;
                            }
                            if (sel == DialogResult.OK)
                            {
                                if (detachCurrent <= 50)
                                {
                                    // The maximum is taken over all runs so far, not only the last
                                    // one; the dictionary is not empty here because a capturing
                                    // run always adds its entry.
                                    double dmaxtemp = itempvalues.Values.Max();
                                    if (dmaxtemp <= maxtemp)
                                    {
                                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }
                                    else
                                    {
                                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                        qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                                    }

                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR._FOD_Fine_Temperature_Probe, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                                                dmaxtemp,
                                                                Measurement_Unit.Celsius,
                                                                Measurement_Unit_Prefix.Blank));

                                    return retVal;
                                }
                                else
                                {
                                    // Retries 50 mA below the current at which power stopped: a
                                    // detach at 600 mA makes the next ceiling 550 mA, while a
                                    // detach at 90 mA gives 40, which is raised to the 50 mA floor
                                    // matching the configured minimum load. Either way the loop
                                    // runs again.
                                    dmaxcurrent_mA = (int)detachCurrent - 50;
                                    if (dmaxcurrent_mA > 50)
                                        continue;
                                    else
                                        dmaxcurrent_mA = 50;
                                }
                            }
                            else
                            {
                                // Cancel in the cool-down prompt ends the test as informational.
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.Info);
                                qITestResult.UpdateTestDesc("Test aborted !");
                                return retVal;
                            }
                        }
                        else
                        {
                            // Grades against a fixed 60 °C: peaks of 48.2 in run 1 and 55.7 in run
                            // 2 give 55.7, a PASS reported as run 2.
                            double dmaxtemp = itempvalues.Values.Max();
                            if (dmaxtemp <= 60)
                            {
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key + ", Spec Limit is [ <" + maxtemp + " °C]");
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR._FOD_Fine_Temperature_Probe, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(),
                                                          dmaxtemp,
                                                           Measurement_Unit.Celsius,
                                                          Measurement_Unit_Prefix.Blank));

                            
                            return retVal;
                        }
                    }
                    else
                    {
                        // Without thermomux data the loop is left and no temperature is recorded
                        // for this run.
                        qITestResult.UpdateTestResult(AppFrameWork.TestResult.Unable_to_run);
                        qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
                        break;
                    }
                }
            }



            catch (Exception ex)
            {
                // Any exception ends the loop and is only logged; the result object keeps whatever
                // was set before it.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} -> ValidateTest()" + ex);
            }

            return retVal;
        }

        /// <summary>
        /// Performs one run at the given load ceiling and reports through the out parameters the
        /// run's duration and the load current when power stopped. It returns false without
        /// starting capture or calling Stop_Service when a forced stop or skip is pending. It also
        /// returns false after capture when temperature streaming is off, with detachCurrent equal
        /// to the ceiling.
        /// </summary>
        public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
        {
            bool retVal = false;
            TestDuration = 0;
            detachCurrent = 0;
            icount++;

            if (CommonHelper.ForceStoptestCase)
                return false;

            if (CommonHelper.IsSkip_testCase)
                return false;


            AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");

            //initiate logging
            List<MeasurementChannels> trchannels = new List<MeasurementChannels>() { MeasurementChannels.IBHR,
                                                                                        MeasurementChannels.IBLR,
                                                                                        MeasurementChannels.IOUTR,
                                                                                        MeasurementChannels.VOUTR,
                                                                                        MeasurementChannels.TEMP11,
                                                                                        MeasurementChannels.TEMP12};

            // Cleared before capture so MaxTemperatureValue reflects only this run.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();

            ObjComm.Start_Service(testCase.TestId, trchannels, true, 495);


            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                retVal = true;

                ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(AppFrameWork.CoilType.HPP_HI_AVP10);
                // The load is bounded between a fixed 50 mA minimum and the run's ceiling; RunFOD
                // never passes a ceiling below that floor.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50);


                // Peak tracking is on only for this run; it is switched off again before
                // MaxTemperatureValue is read.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;

                ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

                ObjComm.StartTestCase_V_1_3(2, CoilType.HPP_HI_AVP10, SectionID.FOD, false, false);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // The first wait uses the status message from AddStatusMsgs_A so the operator sees
                // whether communication with the base station has been established.
                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, false);


                // When the exchange has only reached identification, no FOD compute result has
                // been asserted and the temperature limit was not hit, the run is extended so the
                // FOD step lasts the full 10-minute delay.
                if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 &&
                    ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.Identification &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Scenario1_Step_3_Compute_FOD_no_test_failed) == null &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Scenario1_Step_3_Compute_FOD_some_test_failed) == null &&
                    !ModuleHelperTPR.fodReachedMaxTemp
                    )
                {

                    List<QIMsg> phasemsglst = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == AppFrameWork.Phase_Type.Display_Popup_For_FOD_Run1).LastOrDefault()?.qIMsgs;
                    // Elapsed time of the last Run1 popup phase, or 0 when none was found. If the
                    // delay were 600 and the phase spanned 200.4, mindtime is 600 - 200 = 400 and
                    // the wait is 410; a phase already as long as the delay waits only 10.
                    double expecteddifftime = phasemsglst == null ? 0 : phasemsglst.Last().dStopTime - phasemsglst.First().dStartTime;
                    int mindtime = 0;
                    if (expecteddifftime < ObjComm.QITimingParameters._10_MinutesDelay)
                        mindtime = ObjComm.QITimingParameters._10_MinutesDelay - (int)expecteddifftime;
                    ObjComm.waitforvalidMsgsFOD(10, mindtime + 10, iFWmsgCount, null, maxTemp, false);
                }



                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

                double dmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                // Stored under this run's number; icount differs on every call, so Add never meets
                // a duplicate key.
                itempvalues.Add(icount, dmaxtemp);
                AssersionMsg maxtempval = (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Scenario1_Step_3_Compute_FOD_some_test_failed));
                AssersionMsg maxtimeval = (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.Scenario1_Step_2_Run_FOD_Step2_Run1));
                if (maxtempval != null && maxtimeval != null)
                {
                    // With a failure assertion, the duration runs from the end of the Run1 step to
                    // that failure, and the detach current is the load value of the nearest load
                    // message before it. The backward scan stops above index 0 and leaves
                    // detachCurrent at 0 if no such message is found.
                    TestDuration = maxtempval.dStartTime - maxtimeval.dStopTime;
                    for (int i = maxtempval.iMsgInd - 1; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.C3T_Message)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // Without a failure assertion the ceiling is the default detach current, so
                    // RunFOD's retry uses ceiling minus 50 unless a load message overrides it.
                    detachCurrent = dmaxcurrent_mA;

                    if (maxtimeval != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - maxtimeval.dStartTime;
                        bool bTempEloadOpen = false;
                        for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
                        {
                            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.C3T_Message)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;

                                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.Resistive)
                                    bTempEloadOpen = true;
                                else
                                    bTempEloadOpen = false;

                                break;
                            }
                        }
                        // A latest load message in resistive mode yields -1, which RunFOD treats
                        // as at or below 50 mA and grades at once; the parameter is passed by
                        // value, so setting it does not reach the caller.
                        if (bTempEloadOpen)
                        {
                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;
                        }
                    }
                }

            }//thermomux Connection
            else
            {
                detachCurrent = dmaxcurrent_mA;
                retVal = false;
            }
            CommonHelper.IsTestcasesavin = false;
            // The capture name carries the run number, which ValidateTest later uses to find and
            // rename the last capture.
            ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());

            return retVal;
        }


        /// <summary>
        /// Turns on the thermomux if temperature data is off, then asks the operator to wait until
        /// the object is back at ambient temperature; OK lets RunFOD retry at a lower load, Cancel
        /// makes it abort.
        /// </summary>
        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult retVal = DialogResult.Cancel;
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

            retVal = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###")
                + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine, FWAppObj.FWHost.AppDisplayName,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;

            try
            {
                // Renames the last run's capture, TestId_Run<icount>, to the plain test id; this
                // matches only while icount has not advanced since that run's Stop_Service.
                ObjComm.ChangeLastSignalCapturename(testCase.TestId + "_Run" + icount.ToString(), testCase.TestId);
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId} -> ValidateTest()" + ex);
            }

            // Returns false on every path; a failed rename is only logged.
            return retVal;
        }


        /// <summary>
        /// Builds a one-element status message that is met once an identification packet
        /// advertising a basic power profile is received, with the texts shown to the operator for
        /// either state.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            //Status1
            List<StatusMessageElement> statusmsgelem = new List<StatusMessageElement>();
            StatusMessageElement msgElem1 = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Validate_tx_advertising_some_basic_power_profile, null);
            msgElem1.strReceivedExpData = "Tester established Communication with BSUT.";
            msgElem1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmsgelem.Add(msgElem1);

            return new StatusMessage(statusmsgelem, 1);
        }

        /// <summary>
        /// Accepts every sub-test unconditionally.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        #endregion
    }
}
