/*
 * Runs a thermal test of a 5W receiver setup against the base station under test, then judges the
 * messages it captured. ExecuteTestcase confirms the stand-by warm-up with the operator and starts
 * temperature sampling. It waits until ambient and coil readings both sit within 18–28°C, runs the
 * powered session, and stores the captured messages in qIvalidationhelpers plus the final coil and
 * ambient readings in fields. ValidateTest passes the first stored helper to ValidateSubTest,
 * which needs a power transfer phase of at least 56 minutes before adding sub-results. The static
 * flag ModuleHelperTPR.fodReachedMaxTemp links both stages: set during the run, it fails the test
 * there and makes ValidateTest clear it instead of validating.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Thermal_Tests
{
    /// <summary>
    /// The fields carry values from ExecuteTestcase to ValidateSubTest, so validation has to follow
    /// execution on the same instance.
    /// </summary>
    class Thermal_Performance_of_5W : TCExecutionAbstract
    {
        /// <summary>
        /// Defaults to Cancel, so the test case only runs when the operator answers OK to the
        /// warm-up prompt.
        /// </summary>
        DialogResult dialog = DialogResult.Cancel;
        /// <summary>
        /// Filled from MaxTemperatureValue after the run; tracking of that value is enabled only
        /// between the start prompt and the end of the message wait.
        /// </summary>
        double TMax = 0;
        /// <summary>
        /// Holds -1 until the readings taken at the end of the run; the surface temperature check
        /// in ValidateSubTest compares these two values.
        /// </summary>
        double lastAmbTemp = -1;
        double lastCoiltemp = -1;
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Returns true unconditionally, so this check never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns false on every path, because returntype is never changed; the outcome is carried
        /// by the test result object and qIvalidationhelpers instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool returntype = false;
            // Cancel skips everything below without setting any result, and the measurement
            // service is never started.
            dialog = FWAppObj.FWHost.ShowMessage("Power-up the BSUT to stand-by operation at least one hour before the test run, Click ok after completing of 1 hour or click Cancel to skip this test case.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            if (dialog == DialogResult.OK)
            {
                // Only a selected test case runs, but the warm-up dialog above is shown either
                // way.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    try
                    {
                        // calling helper method to initiate read thermo data
                        List<MeasurementChannels> tempChannel = new List<MeasurementChannels> { MeasurementChannels.BsutTempDet1, MeasurementChannels.BsutTempDet2, MeasurementChannels.BsutTempDet3, MeasurementChannels.BsutTempDet4 , MeasurementChannels.AmbientTempDet1, MeasurementChannels.AmbientTempDet2 };
                        // Used for the session start and the start prompt, while the coil
                        // placement prompt names CoilType.TPR_5W.
                        CoilType coilType = CoilType.F30BTX5;

                        // When temperature data is off, the thermo mux is configured and the flag
                        // is read again below; if it is still off, the operator only sees an error
                        // message and no result is set.
                        if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                        if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            // Samples the four BSUT and two ambient temperature channels for this
                            // test id; Stop_Service after the try releases them even when an
                            // exception was caught.
                            ObjComm.Start_Service(testCase.TestId, tempChannel, true, 1000);
                            float mAmbTemp = -1;
                            float mCoilTemp = -1;
                            bool RunTest = false;
                            bool iscompleted = false;
                            // Each pass re-reads both temperatures; the loop ends after a
                            // completed run, a forced stop or an operator Cancel.
                            while (!RunTest && !iscompleted)
                            {
                                mAmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                mCoilTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;

                                // Both bounds are inclusive: ambient 24.5 with coil 27.9 starts
                                // the run, while coil 28.1 leads to the cool-down prompt.
                                if ((mAmbTemp >= 18 && mAmbTemp <= 28 && mCoilTemp >= 18 && mCoilTemp <= 28))
                                {
                                    // change state of next step
                                    RunTest = true;
                                    // Setting both flags ends the loop after this pass even when
                                    // no break is taken.
                                    iscompleted = true;
                                    ObjComm.StartTestCase_V_1_3(1, coilType, SectionID.Cat3_2, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.v1_3_3);

                                    ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.TPR_5W, true, true, false);
                                    // Enabled just before the start prompt and disabled right
                                    // after the wait, so the captured maximum covers only the
                                    // powered run.
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                                    ObjComm.Pol_UserInteractions(TestAction.StartTest, coilType, true, true, false);

                                    // Blocks for up to the 1 hour 30 minute delay while showing
                                    // the progress prompts from AddStatusMsgs.
                                    ObjComm.waitforvalidMsgsThermalTest(10, ObjComm.QITimingParameters._1_Hour_30_Minutes_Delay, 0, AddStatusMsgs(), true,3.5,4.2,0.05,true);

                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                    TMax = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

                                    // These readings, taken right after the wait, are the ones
                                    // judged later in the surface temperature check.
                                    lastCoiltemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                    lastAmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                    //if force stopped
                                    if (ModuleHelperTPR.fodReachedMaxTemp)
                                    {
                                        // The result is failed here and no helper is added, so
                                        // ValidateTest only clears the flag for this run.
                                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testCase.TestResultObject.UpdateTestDesc("Tester force stopped the testcase, Temperature difference between Coil and Ambient crossed 12°C", -1);
                                        testCase.TestResultObject.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.",-1);
                                        testCase.TestResultObject.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.", -1);
                                        // Uses the "0.##" format, so a difference below one degree
                                        // keeps its leading zero, e.g. coil 35.2 and ambient 22.0
                                        // give "13.2°C.".
                                        testCase.TestResultObject.UpdateTestDesc("Difference in Temperature is : " + Math.Abs(lastCoiltemp-lastAmbTemp).ToString("0.##") +"°C.", -1);
                                        // Leaves the while loop directly; Stop_Service still runs
                                        // afterwards.
                                        break;
                                    }
                                    else
                                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC02_5_2_1, coilType));


                                }
                                else
                                {
                                    // A reading of 0 or below is treated as not yet available: no
                                    // prompt is shown and the loop reads again straight away.
                                    if (mAmbTemp > 0 && mCoilTemp > 0)
                                    {
                                        var res = FWAppObj.FWHost.ShowMessage($"Recorded Ambient temperature is {mAmbTemp}  & coil temperature is {mCoilTemp} Limit :(18-28°C)\n " +
                                            $"Click OK to give some time to cool down Coil temperature\n Click cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                                        // OK only returns to the top of the loop for another
                                        // reading; Cancel marks the test NA and leaves the loop.
                                        if (res.ResponseButton == ResponseButton.Cancel)
                                        {
                                            testCase.TestResultObject.TestResult = TestResult.NA;
                                            testCase.TestResultObject.UpdateTestDesc($"User stopped the testcase,Since Ambient/Coil temperatures are not in the limits (18-28°C).", -1);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No test result is set on this path; ValidateTest will then find no
                            // helper and mark the case NA.
                            FWAppObj.FWHost.ShowMessage("Unexpected Error encountered reading thremomux data, unplug thermomux and plug it back again.");
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    // Runs after both the normal path and a caught exception, as long as the test
                    // case was selected.
                    ObjComm.Stop_Service(testCase.TestId);
                }

            }
            return returntype;
        }

        /// <summary>
        /// Only one branch runs: clear the forced-stop flag, validate the first captured helper, or
        /// report NA when nothing was captured.
        /// </summary>
        public override bool ValidateTest()
        {
            bool returntype = false;
            // The flag is static, so it is reset here so that a later test case does not see it.
            if (ModuleHelperTPR.fodReachedMaxTemp)
                ModuleHelperTPR.fodReachedMaxTemp = false;

            else if (qIvalidationhelpers.Count > 0)
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            else
            {
                // Reached when execution stored no message set, for example after the operator
                // aborted the temperature wait.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return returntype;
        }

        /// <summary>
        /// Every sub-result is added to qITest, and lastCoiltemp and lastAmbTemp must already hold
        /// the readings from ExecuteTestcase.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returntype = false;
            try
            {
                List<QIMsg> qiMGs = qIvalidationhelper.qIMsgs;
                List<AssersionMsg> fwassersions = qIvalidationhelper.FWassersionMsgs;

                List<QIPhaseControl> phases = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                QIPhaseControl PhaseforPowerSignal = null;
                if (phases != null)
                {
                    foreach (QIPhaseControl p in phases)
                    {
                        // The duration must reach 56 × 60 = 3360 s; a phase from 12.0 s to 3400.0
                        // s lasts 3388 s and qualifies, and the first qualifying phase is used.
                        if (p.qIMsgs.Last().dStopTime - p.qIMsgs.First().dStartTime >= (56 * 60))
                        {
                            PhaseforPowerSignal = p;
                            break;
                        }
                    }
                }
                if (PhaseforPowerSignal != null)
                {
                    // filter fwmsgs of required ping phases //
                    QIPhaseControl requiredPingPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, PhaseforPowerSignal.index);
                    fwassersions = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > requiredPingPhase.qIMsgs.First().dStartTime && x.msgCategory == MsgCategory.Load);

                    QITestResult Rectifier_validation = new QITestResult("5_2_1 : Measure V(r) of DC signal", (int)ComplianceSubtestEnum.UT01_5_2_1);
                    // Without any control error message the Vr check cannot run and is reported
                    // NA.
                    QIMsg ControlErruptmsg = ObjComm.objhelper.GetQImessage(qiMGs, true, MsgType.Control_ERRMSG);

                    if (ControlErruptmsg != null)
                    {
                        // Accepted values run from 4.1 to 4.3 inclusive: 4.25 passes, while 4.05
                        // is reported NA, not FAIL.
                        double vrect = ObjComm.objhelper.VerifyRectifiedVoltage(qiMGs, 4.2, 0.1);
                        // Pb:1463, Pb:1512: do not return the testcase.
                        if (vrect < 4.1 || vrect > 4.3)
                        {
                            Rectifier_validation.UpdateTestResult(TestResult.NA);
                            Rectifier_validation.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [4.1 ~ 4.2V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(vrect), -1);
                        }
                        else
                        {
                            Rectifier_validation.UpdateTestResult(TestResult.PASS);
                            Rectifier_validation.UpdateTestDesc("TPR regulated Rectified voltage Vr", -1);

                        }
                    }
                    else
                    {
                        Rectifier_validation.UpdateTestResult(TestResult.NA);
                        Rectifier_validation.UpdateTestDesc("TPR Failed to establish communication with BSUT, missing Control error Messages. verify setup and try again.", -1);
                    }
                    qITest.AddTest(Rectifier_validation);

                    #region TPR_16OHMS_SETUP

                    QITestResult set_TPR_16ohms = new QITestResult("5_2_1 : Set_TPR_to_16ohms_Load", (int)ComplianceSubtestEnum.UT02_5_2_1);
                    // A missing 16 ohm static load assertion makes this sub-test NA; when found,
                    // the sub-test passes and the power is only reported.
                    AssersionMsg asr16ohms = ObjComm.objhelper.GetloadMessage(fwassersions, 16.0, EloadMode.Static);
                    if (asr16ohms != null)
                    {
                        {
                            //if asr signal at 0.5s it take 0.9s to change current load, doing below code to achive same.
                            double Current16ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, asr16ohms.dStartTime + 1, .050);
                            double Voltage16Ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.I_out, asr16ohms.dStartTime + 1, .050);
                            set_TPR_16ohms.UpdateTestResult(TestResult.PASS);
                            set_TPR_16ohms.UpdateTestDesc("TPR_5W Switched its load to 16ohms. Measured power is :" + StaticHelpers.FormatPower((Current16ohms * Voltage16Ohms)) + ", at " + StaticHelpers.FormatTime((asr16ohms.dStartTime + 1)), -1);
                        }
                    }
                    else
                    {
                        set_TPR_16ohms.UpdateTestResult(TestResult.NA);
                        set_TPR_16ohms.UpdateTestDesc("TPR_5W could not switched its load to 16ohms.verify setup and re-run.", -1);

                    }

                    qITest.AddTest(set_TPR_16ohms);

                    #endregion

                    #region TPR_8OHMS_SETUP

                    QITestResult set_TPR_8ohms = new QITestResult("5_2_1 : Set_TPR_to 8ohms_Load", (int)ComplianceSubtestEnum.UT03_5_2_1);
                    // Same pattern as the 16 ohm step: PASS when the assertion exists, with the
                    // product of the two averaged channels reported as power.
                    AssersionMsg asr8ohms = ObjComm.objhelper.GetloadMessage(fwassersions, 8.0, EloadMode.Static);

                    if (asr8ohms != null)
                    {
                        //if asr signal at 0.5s it take 0.9s to change current load, doing below code to achive same.
                        double Current8ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, asr8ohms.dStartTime + 1, .050);
                        double Voltage8ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.I_out, asr8ohms.dStartTime + 1, .050);
                        set_TPR_8ohms.UpdateTestResult(TestResult.PASS);
                        set_TPR_8ohms.UpdateTestDesc("TPR_5W Switched its load to 8ohms. Measured power is :" + StaticHelpers.FormatPower((Current8ohms * Voltage8ohms)) + ", at " + StaticHelpers.FormatTime((asr8ohms.dStartTime + 1)), -1);
                    }
                    else
                    {
                        set_TPR_8ohms.UpdateTestResult(TestResult.NA);
                        set_TPR_8ohms.UpdateTestDesc("TPR_5W could not switched its load to 8ohms.verify setup and re-run.", -1);
                    }
                    qITest.AddTest(set_TPR_8ohms);

                    #endregion
                    #region TPR_2_5_OHOMS_SETUP

                    QITestResult set_TPR_2p5ohms = new QITestResult("5_2_1 : Set_TPR_to_3.5ohms_Load", (int)ComplianceSubtestEnum.UT04_5_2_1);
                    // The 3.5 ohm assertion found here also anchors the load current check further
                    // down.
                    AssersionMsg asr3ohms = ObjComm.objhelper.GetloadMessage(fwassersions, 3.5, EloadMode.Static);

                    if (asr3ohms != null)
                    {
                        //if asr signal at 0.5s it take 0.9s to change current load, doing below code to achive same.
                        double Current3p5ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, asr3ohms.dStartTime + 1, .050);
                        double Voltage3p5Ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.I_out, asr3ohms.dStartTime + 1, .05);
                        set_TPR_2p5ohms.UpdateTestResult(TestResult.PASS);
                        set_TPR_2p5ohms.UpdateTestDesc("TPR_5W Switched its load to 3.5ohms. Measured power is :" + StaticHelpers.FormatPower((Current3p5ohms * Voltage3p5Ohms)) + ", at " + StaticHelpers.FormatTime((asr3ohms.dStartTime + 1)), -1);
                    }
                    else
                    {
                        set_TPR_2p5ohms.UpdateTestResult(TestResult.NA);
                        set_TPR_2p5ohms.UpdateTestDesc("TPR_5W could not switched its load to 3.5ohms.verify setup and re-run.", -1);
                    }
                    qITest.AddTest(set_TPR_2p5ohms);
                    #endregion

                    #region Surface_Temp
                    //Validation of the temperature measurement of the Surface temp  and temp diff
                    QITestResult Temperature_validation = new QITestResult("5_2_1 : Record Surface temperature", (int)ComplianceSubtestEnum.UT05_5_2_1);

                    // The limit is strict: coil 33.9 and ambient 22.0 (11.9) passes, while a
                    // difference of exactly 12.0 fails.
                    if (Math.Abs(lastCoiltemp - lastAmbTemp) < 12)
                    {
                        Temperature_validation.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        Temperature_validation.UpdateTestResult(TestResult.FAIL);

                    }
                    double tempdiff = Math.Abs(lastCoiltemp - lastAmbTemp);
                    // The "##.##" format drops a leading zero, so a value of 0.5 prints as ".5".
                    Temperature_validation.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.", -1);
                    Temperature_validation.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.", -1);
                    Temperature_validation.UpdateTestDesc("Difference in Temperature is : " + tempdiff.ToString("##.##") + "°C.", -1);

                    qITest.AddTest(Temperature_validation);
                    // Records the temperature difference with the 16 ohm assertion start time as
                    // text, or null when that assertion was not found.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.OperatingSurfaceTemperatureofBSUT, asr16ohms?.dStartTime.ToString(), tempdiff,
                        Measurement_Unit.Degree_Celcius, Measurement_Unit_Prefix.None));
                    #endregion

                    #region Load_Current
                    //Validate 1.2 A load current
                    QITestResult loadcurrent = new QITestResult("5_2_1 : Monitor Load Current", (int)ComplianceSubtestEnum.UT08_5_2_1);


                    if (asr3ohms != null)
                    {
                        // Only control error messages in the chosen power phase that arrive after
                        // the 3.5 ohm assertion are considered.
                        List<QIMsg> qImsgsafterasr3ohmsmsgrec = PhaseforPowerSignal.qIMsgs.FindAll(x => x.msgType == MsgType.Control_ERRMSG && x.dStartTime > asr3ohms.dStartTime);
                        #region Pb:1735
                        // Pb:1735
                        List<QIMsg> regulatedMsgs = ObjComm.objhelper.GetMaxConsitiveCEVal(qImsgsafterasr3ohmsmsgrec, 15, new List<double> { -4, -3, -2, -1, 0, 1, 2, 3, 4 });
                        if (regulatedMsgs != null)
                        {

                            // Narrows the check to messages after the start of the regulated run.
                            qImsgsafterasr3ohmsmsgrec = qImsgsafterasr3ohmsmsgrec.FindAll(x => x.dStartTime > regulatedMsgs.First().dStartTime);
                            // Load Current
                            foreach (QIMsg item in qImsgsafterasr3ohmsmsgrec)
                            {
                                QIMsgElement CEElement = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, (int)MsgDecodedEnum.CE);
                                // The CE byte is read as two's complement, so 0xFC gives -4 and
                                // 0x05 gives 5.
                                int CEVal = StaticHelpers.ConvertTwosComplementByteToInteger((byte)CEElement.ParamValue);

                                // Only messages whose control error falls outside ±4 trigger a
                                // current measurement.
                                if (CEVal > 4 || CEVal < -4)
                                {
                                    // Averaged over a 0.010 window starting 0.1 s after the
                                    // message ends; the accepted range is 1.14 to 1.26 inclusive,
                                    // so 1.23 passes, while 1.27 sets NA and the loop stops at
                                    // that first out-of-range value.
                                    double loadCurrent = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, item.dStopTime + .1, 0.010);
                                    if (loadCurrent <= (1.2 * 1.05) && loadCurrent >= (1.2 * .95))
                                        loadcurrent.UpdateTestResult(TestResult.PASS);
                                    else
                                    {
                                        loadcurrent.UpdateTestResult(TestResult.NA);
                                        loadcurrent.UpdateTestDesc("Load current is not within (1200mA ±5%) at " + StaticHelpers.FormatTime((item.dStopTime + .1)), -1);
                                        ModuleHelperTPR.Map_TestResult_Timing(loadcurrent, item.dStopTime, (item.dStopTime + .1));
                                        break;
                                    }

                                }
                            }
                            // If no message had a control error outside ±4, the result is still
                            // NOT_EXECUTED and is turned into PASS.
                            if (loadcurrent.TestResult == TestResult.NOT_EXECUTED)
                            {
                                loadcurrent.UpdateTestResult(TestResult.PASS);
                            }
                            // The pass description is added once after the loop, however many
                            // messages were checked.
                            if (loadcurrent.TestResult == TestResult.PASS)
                            {
                                loadcurrent.UpdateTestDesc("Load current is within (1200±5%)mA", -1);
                            }
                        }
                        else
                        {
                            loadcurrent.UpdateTestResult(TestResult.NA);
                            loadcurrent.UpdateTestDesc("Load current is not within (1200mA ±5%)", -1);
                        }
                        #endregion
                    }
                    else
                    {
                        loadcurrent.UpdateTestResult(TestResult.NA);
                        loadcurrent.UpdateTestDesc("TPR_5W could not switched its load to 3.5ohms.verify setup and re-run.", -1);
                    }
                    qITest.AddTest(loadcurrent);
                    #endregion
                }
                else
                {
                    // Without a power phase of at least 56 minutes, the whole result is NA and no
                    // sub-results are added.
                    qITest.UpdateTestResult(TestResult.NA);
                    qITest.UpdateTestDesc("BSUT failed to maintain Power Transfer phase for 1 hour, verify setup and re-run", -1);
                }
            }
            catch (Exception e)
            {
                // Sub-results added before the exception stay in qITest; only the rest of the
                // checks is skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "-> ValidateTest()" + e);
            }
            return returntype;
        }


        /// <summary>
        /// Builds four ordered progress prompts for the message wait in ExecuteTestcase; the count
        /// passed to StatusMessage matches the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> statusElements = new List<StatusMessageElement>();

            // A received control error message is what confirms communication to the operator; the
            // not-received text is shown until then.
            StatusMessageElement announceTPm = new StatusMessageElement(MsgType.Control_ERRMSG, false, 1, MsgDecodedEnum.Decoded_error_message);
            announceTPm.strReceivedExpData = "Tester established Communication with BSUT.";
            announceTPm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusElements.Add(announceTPm);

            // The load steps use the same ohm values, 16, 8 and 3.5, that ValidateSubTest later
            // searches for with GetloadMessage.
            StatusMessageElement load16ohms = new StatusMessageElement(MsgType.Actual_Operating_Freq, true, 2, MsgDecodedEnum.Decoded_error_message);
            load16ohms.EloadinOhms = 16;
            load16ohms.strReceivedExpData = "Tester draws Load of 16 ohms.";

            statusElements.Add(load16ohms);

            StatusMessageElement load8ohms = new StatusMessageElement(MsgType.Actual_Operating_Freq, true, 3, MsgDecodedEnum.Decoded_error_message);
            load8ohms.EloadinOhms = 8;
            load8ohms.strReceivedExpData = "Tester draws Load of 8 ohms.";
            statusElements.Add(load8ohms);
            //Pb-1020:modified status message for 3.5
            StatusMessageElement load3p5ohms = new StatusMessageElement(MsgType.Actual_Operating_Freq, true, 4, MsgDecodedEnum.Decoded_error_message);
            load3p5ohms.EloadinOhms = 3.5;
            // The last step covers the long monitoring stretch at 3.5 ohms, the part the surface
            // temperature and load current checks judge.
            load3p5ohms.strReceivedExpData = "Tester draws Load of 3.5 ohms, Monitor power signal and temperature for 1 hour.";
            statusElements.Add(load3p5ohms);

            return new StatusMessage(statusElements, 4);
        }
    }
}
