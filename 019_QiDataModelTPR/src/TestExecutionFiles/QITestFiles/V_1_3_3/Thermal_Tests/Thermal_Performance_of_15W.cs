/*
 * Runs a thermal performance test case and then grades the run from the messages and temperatures
 * it captured. ExecuteTestcase asks the operator to confirm the base station has been on standby
 * for an hour. It then waits until ambient and coil temperatures are both within 18–28 °C, runs
 * the power transfer, and stores the final coil and ambient readings in fields. ValidateTest later
 * either clears the over-temperature flag left by a forced stop or passes the first captured
 * message set to ValidateSubTest. ValidateSubTest builds three sub-results: rectified voltage,
 * load voltage, and surface temperature rise.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Thermal_Tests
{
    class Thermal_Performance_of_15W : TCExecutionAbstract
    {
        /// <summary>
        /// Set to the framework's maximum temperature value after the long wait, which covers only
        /// the window in which EnableTempMaxValue was true.
        /// </summary>
        private double TMax =0;
        /// <summary>
        /// Stays -1 until a test run has actually started; after that it holds the last ambient
        /// reading, which ValidateSubTest uses for the temperature-rise sub-result.
        /// </summary>
        private double lastAmbTemp = -1;
        /// <summary>
        /// Stays -1 until a test run has actually started; after that it holds the last coil
        /// reading, which ValidateSubTest compares against lastAmbTemp.
        /// </summary>
        private double lastCoiltemp = -1;
        private DialogResult dialog = DialogResult.Cancel;

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true; 
        }

         
        public override bool ExecuteTestcase()
        {
            bool bInstruction = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            // Anything other than OK skips the whole run, including Stop_Service, and the method
            // returns false.
            dialog = (DialogResult)FWAppObj.FWHost.ShowMessage("Power-up the BSUT to stand-by operation at least one hour before the test run, Click ok after completing of 1 hour or click Cancel to skip this test case.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            if (dialog == DialogResult.OK)
            {
                // The operator's OK is still required even when the case is not selected; in that
                // case nothing further happens.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    try
                    {
                        // These six thermocouple channels are streamed through Start_Service for
                        // the duration of the test.
                        List<MeasurementChannels> MeasurementChannelCollection = new List<MeasurementChannels>()
                    {
                        MeasurementChannels.CoilTemperatureIC,
                        MeasurementChannels.CoilTemperatureAntenna,
                        MeasurementChannels.CoilTemperatureCoil,
                        MeasurementChannels.AmbientTemperatureIC,
                        MeasurementChannels.CoilTemperatureCold_9,
                        MeasurementChannels.CoilTemperatureCold_10
                    };
                        CoilType enumCoilType = CoilType.Bar_Coil_LLaw_247_6x2_2k_H9_Cold;
                        // The first check lets the thermomux be configured; the second re-reads
                        // the flag, so a failed configuration falls through to the replug message.
                        if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

                        if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            ObjComm.Start_Service(testCase.TestId, MeasurementChannelCollection, true, 1000);

                            float coiltemp1 = -1; float ambtemp1 = -1;
                            bool bTempFlag = false;
                            bool bTestStarted = false;
                            // Both flags are set together, so the loop runs the test at most once.
                            // It also ends on a forced stop or when the user cancels. If the
                            // readings are out of range and either one is not positive, the loop
                            // re-reads at once without prompting.
                            while (!bTempFlag && !bTestStarted)
                            {
                                ambtemp1 = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                coiltemp1 = FWAppObj.FWHost.PacketDataManager._Coiltemp;

                                // Both readings must be in range. For example, ambient 22.0 and
                                // coil 29.5 takes the else branch and prompts the user to let the
                                // coil cool.
                                if (ambtemp1 >= 18.0 && ambtemp1 <= 28.0 && (coiltemp1 >= 18.0 && coiltemp1 <= 28.0))
                                {
                                    bTempFlag = true;
                                    bTestStarted = true;
                                    // The test case is started in TPR mode with the cold bar coil
                                    // type, the EPP section and spec version V_1_3_3.
                                    ObjComm.StartTestCase_V_1_3(Test_Mode: enumcTestMode.TPR_Mode, enumCoilType, SectionID.EPP, UpdateTestInstruction: true, true, qiTriggerCombinationTypes: null, SetNoResponses: false, -1, SendStart: true, 0, ISALIGNREQSUPPORTED: false, force_Error_Responses: false, TestTimeoutInMs: -1, QISpecVersion.V_1_3_3);

                                    // Alignment with the A6_off coil type comes before the TPR
                                    // interaction. Max-temperature tracking is enabled between the
                                    // two, so the recorded maximum starts after alignment.
                                    ObjComm.Pol_UserInteractions(TestAction.Align_New, CoilType.A6_off, true, true, false);
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                                    ObjComm.Pol_UserInteractions(TestAction.TPR_New, enumCoilType, true, true, false);

                                    // Blocks for up to the 1 h 30 min timing parameter while
                                    // polling for the status message built by AddStatusMsgs. The
                                    // 12 and 0.05 passed here match the rectified-voltage target
                                    // used in ValidateSubTest.
                                    ObjComm.waitforvalidMsgsThermalTest(10, ObjComm.QITimingParameters._1_Hour_30_Minutes_Delay, 0, AddStatusMsgs(), false, -1, 12, 0.05, true);
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                    TMax = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;

                                    // These readings are taken after the wait, so they reflect the
                                    // end of the run, not the start.
                                    lastCoiltemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                    lastAmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;

                                    // ModuleHelperTPR sets this shared static flag when the
                                    // coil–ambient difference crosses 12 °C. It stays set until
                                    // ValidateTest clears it.
                                    if (ModuleHelperTPR.fodReachedMaxTemp)
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testCase.TestResultObject.UpdateTestDesc("Tester force stopped the testcase, Temperature difference between Coil and Ambient crossed 12°C", -1);
                                        testCase.TestResultObject.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.", -1);
                                        testCase.TestResultObject.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.", -1);
                                        // Example: coil 36.4 and ambient 24.1 give a reported
                                        // difference of 12.3 °C.
                                        testCase.TestResultObject.UpdateTestDesc("Difference in Temperature is : " + Math.Abs(lastCoiltemp - lastAmbTemp).ToString("0.##") + "°C.", -1);
                                        break;
                                    }
                                    else
                                    {
                                        // Only on a normal finish are the captured messages stored
                                        // for ValidateTest. A forced stop leaves
                                        // qIvalidationhelpers unchanged.
                                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRx_Strenth, enumCoilType));
                                    }

                                }
                                else
                                {
                                    // Both readings must be positive before the user is prompted,
                                    // so readings of zero or below are simply polled again.
                                    if (ambtemp1 > 0 && coiltemp1 > 0)
                                    {
                                        string value = string.Format("Recorded Ambient temperature is {0}  & coil temperature is {1} Limit :(18-28°C)\n ",ambtemp1,coiltemp1) +
                                             "Click OK to give some time to cool down Coil temperature\n Click cancel to abort execution";
                                        WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage(
                                        value, "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

                                        if (reply.ResponseButton == ResponseButton.Cancel)
                                        {
                                            // The result is assigned directly rather than through
                                            // UpdateTestResult, and the loop is exited without
                                            // starting the test.
                                            testCase.TestResultObject.TestResult = TestResult.EnumExecutionStopped;
                                            testCase.TestResultObject.UpdateTestDesc("User stopped the testcase," +
                                                "Since Ambient/Coil temperatures are not in the limits (18-28°C).", -1);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Unexpected Error encountered reading thremomux data, unplug thermomux and plug it back again.", null, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Sits after the try/catch, so the service is stopped after a normal finish, a
                    // break or a caught exception, whenever the case is selected.
                    ObjComm.Stop_Service(testCase.TestId, null, false);
                }
            }
            // Every path returns false.
            return bInstruction;
        }

        /// <summary>
        /// Returns false on every path. Outcomes are recorded only on testCase.TestResultObject.
        /// </summary>
        public override bool ValidateTest()
        {
            var isvalidate = false;

            // After a forced stop the FAIL result was already written during execution. Resetting
            // the static flag here keeps it from affecting the next run.
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
            }
            else if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded, even if more were added.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.EnumExecutionStopped) ;
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return isvalidate;
        }

        /// <summary>
        /// Each measurement is added as a child of qITest. Exceptions are logged rather than
        /// rethrown, and the method returns false on every path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool exit_flag = false;
            try
            {
                List<QIMsg> msgCollection = qIvalidationhelper.qIMsgs;
                List<AssersionMsg> FWassersionMsgs = qIvalidationhelper.FWassersionMsgs;
                // FindAll returns an empty list rather than null, so the loop below simply does
                // not run when there is no power transfer phase.
                List<QIPhaseControl> PTPhaseList = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                QIPhaseControl powerTransferPhase = null;
                if (PTPhaseList != null)
                {
                    foreach (var PTPhase in PTPhaseList)
                    {
                        // The first power transfer phase whose span, from its first message's
                        // start to its last message's stop, is at least 3360 time units is chosen.
                        // Later phases are ignored. First() and Last() throw on a phase with no
                        // messages, and that exception is caught below.
                        if (PTPhase.qIMsgs.Last().dStopTime - PTPhase.qIMsgs.First().dStartTime >= 3360)
                        {
                            powerTransferPhase = PTPhase;
                            break;
                        }
                    }
                }
                
                if (powerTransferPhase != null)
                {
                    // The ping phase preceding the chosen power transfer phase gives the start
                    // time after which control-error-response assertions are collected.
                    var requiredPingPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, powerTransferPhase.index);
                    FWassersionMsgs = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > requiredPingPhase.qIMsgs.First().dStartTime && x.msgCategory == MsgCategory.Assertion_Control_Error_Response);
                    QITestResult Measure_Vr_DC = new QITestResult("5_2_2 : Measure V(r) of DC signal", 1);

                    // This is searched in the whole message collection, not just the chosen phase.
                    // Its absence is reported as missing control error messages.
                    QIMsg qimsg = ObjComm.objhelper.GetQImessage(msgCollection, true, MsgType.ALERT, MsgCategory.ALERT_INTERNAL_TEMP, 0, 0);
                    if (qimsg != null)
                    {
                        double rectifiedVoltage = ObjComm.objhelper.VerifyRectifiedVoltage(msgCollection, 12, 0.05);
                        // 12 V ± 5 % gives 12 × 0.05 = 0.6, so the accepted band is 11.4 V to 12.6
                        // V inclusive. For example, 12.7 fails.
                        if (rectifiedVoltage < 11.4 || rectifiedVoltage > 12.6)
                        {
                            Measure_Vr_DC.UpdateTestResult(TestResult.EnumExecutionStopped);
                            Measure_Vr_DC.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [11.4 ~ 12.6V], Measured regulated Voltage is " +
                                rectifiedVoltage.FormatVolt(), -1);
                        }
                        else
                        {
                            Measure_Vr_DC.UpdateTestResult(TestResult.EXECUTED);
                            Measure_Vr_DC.UpdateTestDesc("TPR regulated Rectified voltage Vr", -1);
                        }
                    }
                    else
                    {
                        Measure_Vr_DC.UpdateTestResult(TestResult.EnumExecutionStopped);
                        Measure_Vr_DC.UpdateTestDesc("TPR Failed to establish communication with BSUT, missing Control error Messages. verify setup and try again.", -1);
                    }
                    qITest.AddTest(Measure_Vr_DC, true);


                    //5.2.2 Operational Load Voltage  - TPR
                    QITestResult Measure_Vout = new QITestResult("5_2_2 : Monitor Load voltage", 2);
                    // The first ALERT in the phase whose first element decodes to -1, 0, 1, 2 or 3
                    // marks where the load-voltage check begins.
                    QIMsg CE_0 = powerTransferPhase.qIMsgs.Find(x => x.msgType == MsgType.ALERT && (
                    x.iMsgElements[0].DecodedVal == 0 ||
                    x.iMsgElements[0].DecodedVal == 1 ||
                    x.iMsgElements[0].DecodedVal == -1 ||
                    x.iMsgElements[0].DecodedVal == 2 ||
                    x.iMsgElements[0].DecodedVal == 3));

                    if (CE_0 != null)
                    {
                        // The list includes CE_0 itself, since the comparison is >=.
                        var voltageMeasurements = powerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.ALERT && x.dStartTime >= CE_0.dStartTime);
                        int count = voltageMeasurements.Count;
                        int j = 0;
                        // The last five messages are never checked. With five or fewer, the loop
                        // body never runs, no result is set here, and the EXECUTED branch below
                        // runs only if the result was already EXECUTED.
                        for (; j < count - 5; j++)
                        {
                            // An absolute RepVal above 6 fails at that message; the reported time
                            // is 0.1 after its start.
                            var deviation = Math.Abs(voltageMeasurements[j].iMsgElements.GetMsgElement(ALERTMsgDecodedEnums.RepVal).DecodedVal);
                            if (deviation > 6)
                            {
                                Measure_Vout.UpdateTestResult(TestResult.EnumExecutionStopped);
                                Measure_Vout.UpdateTestDesc("PTx could not regulate to a Load voltage of (12 ± 5 %)V at " + (voltageMeasurements[j].dStartTime + 0.1).FormatTime(), -1);
                                ModuleHelperTPR.Map_TestResult_Timing(Measure_Vout, voltageMeasurements[j].dStartTime, voltageMeasurements[j].dStartTime + 0.1);
                                break;
                            }
                            // Re-marked EXECUTED on each passing iteration; a failure breaks out
                            // before reaching this line.
                            Measure_Vout.UpdateTestResult(TestResult.EXECUTED);
                        }
                        if (Measure_Vout.TestResult == TestResult.EXECUTED)
                        {
                            if(CE_0!=null)
                            {
                                // Averages the LoadVoltage channel starting 0.1 after CE_0's
                                // start. The measured value is added to the description only; it
                                // does not affect the result.
                                var value = FWAppObj.FWHost.RTDataManager.
                                    GetAverageValue(MeasurementChannels.LoadVoltage,
                                    CE_0.dStartTime + 0.1, 0.01, "");
                                Measure_Vout.UpdateTestDesc("Measured Load Voltage is " + (value).FormatVolt() + " at " + (CE_0.dStartTime + 0.1).FormatTime(), -1);
                            }
                            Measure_Vout.UpdateTestDesc("PTx regulated to a Load voltage of (12 ± 5 %)V", -1);
                        }
                    }
                    else
                    {
                        Measure_Vout.UpdateTestResult(TestResult.EnumExecutionStopped);
                        Measure_Vout.UpdateTestDesc("PTx couldnot regulated to a Load voltage of (12 ± 5 %)V continuously", -1);
                    }
                    qITest.AddTest(Measure_Vout, true);

                    //Record the Coil and Ambient Temperature
                    QITestResult Measure_Coil_Temp = new QITestResult("5_2_2 : Record Surface temperature", 3);
                    // Uses the readings stored at the end of ExecuteTestcase. If the test never
                    // ran, both are -1 and the difference is 0.
                    double tempDifference = Math.Abs(lastCoiltemp - lastAmbTemp);
                    // The limit is strict. For example, coil 35.5 and ambient 24.0 give 11.5,
                    // which passes; exactly 12.0 fails.
                    if (Math.Abs(lastCoiltemp - lastAmbTemp) < 12.0)
                    {
                        Measure_Coil_Temp.UpdateTestResult(TestResult.EXECUTED);
                    }
                    else
                    {
                        Measure_Coil_Temp.UpdateTestResult(TestResult.FAIL);
                    }
                    Measure_Coil_Temp.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.", -1);
                    Measure_Coil_Temp.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.", -1);
                    Measure_Coil_Temp.UpdateTestDesc("Difference in Temperature is : " + tempDifference.ToString("##.##") + "°C.", -1);
                    qITest.AddTest(Measure_Coil_Temp, true);

                    // The recorded measurement is the temperature difference in degrees. It is
                    // tagged with the start time of the first power transfer message in the
                    // collection as a string.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MaxTemperature, (msgCollection == null) ? null : msgCollection.FirstOrDefault(x => x.phaseType == Phase_Type.Power_transfer_Phase).dStartTime.ToString(), tempDifference, Measurement_Unit.Degree, Measurement_Unit_Prefix.Unit));
                }
                else
                {
                    // When no phase meets the span requirement, the parent result itself is set,
                    // and no sub-results are added.
                    qITest.UpdateTestResult(TestResult.EnumExecutionStopped);
                    qITest.UpdateTestDesc("BSUT failed to maintain Power Transfer phase for 1 hour.", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return exit_flag;
        }

        /// <summary>
        /// Builds the progress prompt used during the long wait in ExecuteTestcase. It has a single
        /// element for the Tester_Established_Comms ALERT, with one text for when that message is
        /// received and one for while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ALERT, false, 1, ALERTMsgDecodedEnums.Tester_Established_Comms, new int?());
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements, 4);
        }
    }
}
