/*
 * Runs and judges a long thermal test of a 5 W receiver coil. Execution waits until both ambient
 * and coil temperatures read 18–28 °C, then has the tester run under the load sequence built by
 * AddStatusMsgs and captures the messages into qIvalidationhelpers. It also keeps the last coil
 * and ambient readings in instance fields. ValidateTest() must run afterwards on the same
 * instance: it reads those fields and the captured messages, unless the static
 * ModuleHelperTPR.fodReachedMaxTemp flag shows the run was already stopped and failed. The
 * validation adds subtests for rectified voltage, three load switches, temperature difference and
 * load current under the 3.5 ohm load.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Follows the iTestCase pattern of ExecuteTestcase followed by ValidateTest, with state
    /// carried between the two calls in instance fields.
    /// </summary>
    class TD_5_2_1_Thermal_Performance_of_5W : iTestCase
    {
        #region Public Properties
        /// <summary>
        /// Get/Set TestCase data
        /// </summary>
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
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Protected/Private Members
        /// <summary>
        /// Filled in the constructor from GetTesterCommCfgObject; every tester call in both methods
        /// goes through it, via the ObjComm property or this field directly.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the operator's answer to the one-hour stand-by prompt; anything but OK skips the
        /// whole run, and no subtests are recorded.
        /// </summary>
        private DialogResult dialog = DialogResult.Cancel;
        /// <summary>
        /// Set from the maximum temperature the RT data manager recorded while EnableTempMaxValue
        /// was on during the run.
        /// </summary>
        private double TMax = 0;
        /// <summary>
        /// Stays -1 unless a run reached the end of the thermal wait; ValidateTest compares it with
        /// lastCoiltemp for the surface temperature subtest.
        /// </summary>
        double lastAmbTemp = -1;
        double lastCoiltemp = -1;
        #endregion
        #region Constructor(s)

        /// <summary>
        /// Default Constructor
        /// </summary>
        public TD_5_2_1_Thermal_Performance_of_5W()
        {
            // Starts each instance with an empty helper list, so ValidateTest() can use Count == 0
            // to mean that nothing was captured.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion


        /// <summary>
        /// Execute Testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool BRetVal = false;
            // The operator has to confirm the one-hour stand-by warm-up before anything else
            // happens; Cancel returns at once without starting or stopping the service.
            dialog = FWAppObj.FWHost.ShowMessage("Power-up the BSUT to stand-by operation at least one hour before the test run, Click ok after completing of 1 hour or click Cancel to skip this test case.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            if (dialog == DialogResult.OK)
            {
                // Only selected test cases reach the tester; an unselected one still shows the
                // prompt above but does nothing after it.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    try
                    {

                        // Channels streamed while the service runs; I_out is the one the
                        // validation later averages for load power and load current.
                        List<MeasurementChannels> monitorChannel = new List<MeasurementChannels>() { MeasurementChannels.Rectified_Voltage, MeasurementChannels.V_out, MeasurementChannels.I_out, MeasurementChannels.Rectified_Current, MeasurementChannels.I_inp, MeasurementChannels.V_inp };
                        CoilType _ptestCoil = CoilType.eTPR_5W;
                        // If temperature data is off, the thermocouple mux is configured, and the
                        // flag is read again on the next line to see whether that turned it on.
                        if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                        if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            // Starts streaming the monitored channels for this test ID; the
                            // Stop_Service call after the try block ends it in every path,
                            // including exceptions.
                            ObjComm.Start_Service(testCase.TestId, monitorChannel, true, 1000);
                            float Tcoil = -1, Tamb = -1;
                            bool coilwithinlimit = false, ambientwithinlimit = false;
                            // Both flags are set together only after a completed run, so the loop
                            // ends after one run, after a fodReachedMaxTemp break, or when the
                            // operator cancels.
                            while (!coilwithinlimit && !ambientwithinlimit)
                            {
                                Tamb = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                Tcoil = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                // Both readings must be within 18–28 °C inclusive. For example,
                                // Tamb 22 and Tcoil 30 fail the check and lead to the cool-down
                                // prompt below.
                                if ((Tamb >= 18 && Tamb <= 28) && (Tcoil >= 18 && Tcoil <= 28))
                                {
                                    coilwithinlimit = ambientwithinlimit = true;
                                    // Sequence on the tester: start the section 5.2 case for the 5
                                    // W coil, add the coil, then run the test; the order matches
                                    // how the tester is driven in the other test cases.
                                    ObjComm.StartTestCase_V_1_3(1, _ptestCoil, SectionID.Section_5_2, false);
                                    ObjComm.Pol_UserInteractions(TestAction.AddCoil, CoilType.eLCoil, true, true, false);
                                    // Maximum-temperature tracking is switched on only around the
                                    // long wait, so TMax covers just the run under load.
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                                    ObjComm.Pol_UserInteractions(TestAction.RunTest, _ptestCoil, true, true, false);
                                    // Blocks for up to the 1 h 30 min timing parameter while
                                    // showing the four progress indications from AddStatusMsgs.
                                    ObjComm.waitforvalidMsgsThermalTest(10, ObjComm.QITimingParameters._1_Hour_30_Minutes_Delay, 0, AddStatusMsgs(), true, 3.5, 4.2, 0.05, true);
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                    TMax = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                                    // These final readings are what ValidateTest reports and
                                    // compares; when the run is cut short they are reported here
                                    // instead.
                                    lastCoiltemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                    lastAmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                    // The static flag shows the tester stopped the run on
                                    // temperature; the result is recorded as FAIL here and no
                                    // helper is added, so ValidateTest only clears the flag.
                                    if (ModuleHelperTPR.fodReachedMaxTemp)
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testCase.TestResultObject.UpdateTestDesc("Tester force stopped the testcase, Temperature difference between Coil and Ambient crossed 12°C");
                                        testCase.TestResultObject.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.");
                                        testCase.TestResultObject.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.");
                                        testCase.TestResultObject.UpdateTestDesc("Difference in Temperature is : " + (Math.Abs(lastCoiltemp - lastAmbTemp)).ToString("0.##") + "°C.");
                                        break;
                                    }
                                    // Only on a completed run are the captured messages stored for
                                    // validation; ValidateTest() reads just the first helper.
                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance_5_2_1, _ptestCoil));
                                }
                                else
                                {
                                    // When a reading is zero or negative, no prompt appears and
                                    // the loop simply reads again until valid temperatures arrive.
                                    if (Tamb > 0 && Tcoil > 0)
                                    {
                                        WebUIMessageReply eUserResponse = FWAppObj.FWHost.ShowMessage("Recorded Ambient temperature is " + string.Format("{0}  & coil temperature is {1} Limit :(18-28°C)\n ", Tamb, Tcoil) + "Click OK to give some time to cool down Coil temperature\n Click cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                        if (eUserResponse.ResponseButton == ResponseButton.Cancel)
                                        {
                                            testCase.TestResultObject.TestResult = TestResult.SKIPPED;
                                            testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/Coil temperatures are not in the limits (18-28°C).");
                                            // Cancelling marks the case SKIPPED and leaves the
                                            // loop; the helper list stays empty, so ValidateTest()
                                            // would also add its own SKIPPED description.
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Unexpected Error encountered reading thremomux data, unplug thermomux and plug it back again.");
                        }
                    }
                    catch (Exception)
                    {

                    }

                    // Runs for every selected case, whether the loop finished, broke, or the try
                    // block threw an exception that was swallowed.
                    ObjComm.Stop_Service(testCase.TestId);
                }
            }
            // Always false; the outcome is carried in testCase.TestResultObject and the helper
            // list, not in the return value.
            return BRetVal;
        }



        /// <summary>
        /// validating testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;

            // A forced stop was already failed in ExecuteTestcase, so validation is skipped and
            // the static flag is reset so the next test case does not see it.
            if (ModuleHelperTPR.fodReachedMaxTemp)
                ModuleHelperTPR.fodReachedMaxTemp = false;
            else if (qIvalidationhelpers.Count > 0)
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            else
            {
                // Reached when no run completed, for example after Cancel or when an exception was
                // swallowed during execution.
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }



            return bRetVal;
        }

        /// <summary>
        /// Builds the subtests under qITest from one captured run. Everything depends on finding a
        /// power transfer phase of at least 56 minutes; otherwise only a SKIPPED result on qITest
        /// is recorded. Exceptions are logged, and any subtests already added stay in place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            { 
                List<QIMsg> qIMsgs = qIvalidationhelper.qIMsgs;
                List<AssersionMsg> FWassersionMsgs = qIvalidationhelper.FWassersionMsgs;
                // List.FindAll returns an empty list rather than null, so with no power transfer
                // phase the loop below does nothing and atleast1hr stays null.
                List<QIPhaseControl> PT = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                QIPhaseControl atleast1hr = null;
                if (PT != null)
                {
                    foreach (QIPhaseControl PTphase in PT)
                    {
                        // The span runs from the first message start to the last message stop. For
                        // example, a phase that starts at 10 s and ends at 3400 s spans 3390 s,
                        // which is at least 3360, so it is chosen; the first phase that qualifies
                        // wins.
                        if (PTphase.qIMsgs.Last().dStopTime - PTphase.qIMsgs.First().dStartTime >= 3360) //56 minutes
                        {
                            atleast1hr = PTphase;
                            break;
                        }
                    }
                }
                if (atleast1hr != null)
                {
                    // Load assertions are limited to those after the ping phase that comes before
                    // the long power transfer, so assertions from earlier attempts are ignored.
                    QIPhaseControl requiredPingPhase = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, atleast1hr.index);
                    // Only OperatingFrequency-category assertions after that ping phase's first
                    // message are kept for the load lookups below.
                    FWassersionMsgs = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > requiredPingPhase.qIMsgs.First().dStartTime && x.msgCategory == MsgCategory.OperatingFrequency);
                    QITestResult result_1 = new QITestResult("5_2_1 : Measure V(r) of DC signal", 1);
                    // Some control error message must be present for the voltage check to run;
                    // without one the subtest is SKIPPED as a communication failure.
                    QIMsg qIMsg = m_ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.Control_Error, MsgCategory.ForeignCoil);
                    if (qIMsg != null)
                    {
                        //Qi-15763 validate measured voltage. rectified voltage should be in the limits of 4.1 ~ 4.3V

                        double perfVrect = m_ObjComm.objhelper.VerifyRectifiedVoltage(qIMsgs, 4.2, 0.1);
                        // The accepted range is 4.1–4.3 V inclusive; for example, 4.35 gives
                        // SKIPPED, while 4.25 gives PASS.
                        if (perfVrect < 4.1 || perfVrect > 4.3)
                        {
                            result_1.UpdateTestResult(TestResult.SKIPPED);
                            result_1.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [4.1 ~ 4.2V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(perfVrect, Units.MILLI));
                        }
                        else
                        {
                            result_1.UpdateTestResult(TestResult.PASS);
                            result_1.UpdateTestDesc("TPR regulated Rectified voltage Vr");
                        }
                    }
                    else
                    {
                        result_1.UpdateTestResult(TestResult.SKIPPED);
                        result_1.UpdateTestDesc("TPR Failed to establish communication with BSUT, missing Control error Messages. verify setup and try again.");
                    }
                    qITest.AddTest(result_1);
                    QITestResult result_2 = new QITestResult("5_2_1 : Set_TPR_to_16ohms_Load", 3);
                    // The load subtests all follow one pattern: find the assertion for that load,
                    // then sample LoadProfile and I_out starting 1 s after it and report the
                    // product of the two averages.
                    AssersionMsg asrtload = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 16.0, EloadMode.Auto);
                    if (asrtload != null)
                    {
                        // Sampling starts 1 s after the assertion's start, presumably so the
                        // readings come from after the switch; the same offset is used in the
                        // reported time.
                        double loadvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.LoadProfile, asrtload.dStartTime + 1, 0.05);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.I_out, asrtload.dStartTime + 1, 0.05);
                        result_2.UpdateTestResult(TestResult.PASS);
                        result_2.UpdateTestDesc("TPR_5W Switched its load to 16ohms. Measured power is :" + StaticHelpers.FormatPower(loadvalue * current, Units.MILLI) + ", at " + StaticHelpers.FormatTime(asrtload.dStartTime + 1, Units.MILLI));
                    }
                    else
                    {
                        result_2.UpdateTestResult(TestResult.SKIPPED);
                        result_2.UpdateTestDesc("TPR_5W could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    qITest.AddTest(result_2);
                    QITestResult result_3 = new QiDataResultsModel.QITestResult("5_2_1 : Set_TPR_to 8ohms_Load", 4);
                    // asrtload is reused for the 8 ohm lookup because the 16 ohm result is no
                    // longer needed.
                    asrtload = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 8.0, EloadMode.Auto);
                    if (asrtload != null)
                    {
                        double loadvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.LoadProfile, asrtload.dStartTime + 1, 0.05);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.I_out, asrtload.dStartTime + 1, 0.05);
                        result_3.UpdateTestResult(TestResult.PASS);
                        result_3.UpdateTestDesc("TPR_5W Switched its load to 8ohms. Measured power is :" + StaticHelpers.FormatPower(loadvalue * current, Units.MILLI) + ", at " + StaticHelpers.FormatTime(asrtload.dStartTime + 1, Units.MILLI));
                    }
                    else
                    {
                        result_3.UpdateTestResult(TestResult.SKIPPED);
                        result_3.UpdateTestDesc("TPR_5W could not switched its load to 8ohms.verify setup and re-run.");
                    }
                    qITest.AddTest(result_3);
                    QITestResult test_4 = new QiDataResultsModel.QITestResult("5_2_1 : Set_TPR_to_3.5ohms_Load", 5);
                    // Kept in its own variable because the load current subtest below needs the
                    // 3.5 ohm assertion time.
                    AssersionMsg asr3ohms = m_ObjComm.objhelper.GetloadMessage(FWassersionMsgs, 3.5, EloadMode.Auto);
                    if (asr3ohms != null)
                    {
                        double loadvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.LoadProfile, asr3ohms.dStartTime + 1, 0.05);
                        double current = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.I_out, asr3ohms.dStartTime + 1, 0.05);
                        test_4.UpdateTestResult(TestResult.PASS);
                        test_4.UpdateTestDesc("TPR_5W Switched its load to 3.5ohms. Measured power is :" + StaticHelpers.FormatPower(loadvalue * current, Units.MILLI) + ", at " + StaticHelpers.FormatTime(asr3ohms.dStartTime + 1, Units.MILLI));
                    }
                    else
                    {
                        test_4.UpdateTestResult(TestResult.SKIPPED);
                        test_4.UpdateTestDesc("TPR_5W could not switched its load to 3.5ohms.verify setup and re-run.");
                    }
                    qITest.AddTest(test_4);

                    QITestResult test_6 = new QiDataResultsModel.QITestResult("5_2_1 : Record Surface temperature", 6);
                    // Uses the fields set in ExecuteTestcase. For example, coil 35.2 and ambient
                    // 24.0 differ by 11.2, so the result is PASS; a difference of 12 or more gives
                    // FAIL. If those fields were never set, both are -1 and the difference is 0.
                    if (Math.Abs(lastCoiltemp - lastAmbTemp) < 12)
                    {
                        test_6.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        test_6.UpdateTestResult(TestResult.FAIL);
                    }
                    test_6.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.");
                    test_6.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.");
                    test_6.UpdateTestDesc("Difference in Temperature is : " + (Math.Abs(lastCoiltemp - lastAmbTemp)).ToString("0.##") + "°C.");
                    qITest.AddTest(test_6);

                    QITestResult test_7 = new QiDataResultsModel.QITestResult("5_2_1 : Monitor Load Current", 7);
                    // Without the 3.5 ohm assertion there is no start time to measure from, so the
                    // subtest is SKIPPED.
                    if (asr3ohms != null) //Pre-requisite is that bsut shud have set the load to 3.5ohms
                    {
                        // Control error messages from the long power transfer phase that start
                        // after the switch to 3.5 ohms.
                        List<QIMsg> qImsgsAfterThemalStabilize = atleast1hr.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime > asr3ohms.dStartTime);
                        // Given a count of 15 and control error values -4 to 4; a null result
                        // gives SKIPPED, otherwise checking starts after its first message.
                        List<QIMsg> regulatedMsgs = m_ObjComm.objhelper.GetMaxConsitiveCEVal(qImsgsAfterThemalStabilize, 15, new List<double>() { -4, -3, -2, -1, 0, 1, 2, 3, 4 });
                        if (regulatedMsgs != null)
                        {
                            qImsgsAfterThemalStabilize = qImsgsAfterThemalStabilize.FindAll(x => x.dStartTime > regulatedMsgs.First().dStartTime);
                            foreach (QIMsg qIMsg in qImsgsAfterThemalStabilize)
                            {
                                QIMsgElement ceElement = m_ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ControlError);
                                // The control error byte is signed two's complement; for example,
                                // 0xFB converts to -5, which is outside ±4 and triggers a current
                                // check.
                                int ce = StaticHelpers.ConvertTwosComplementByteToInteger((byte)ceElement.ParamValue);
                                if (ce > 4 || ce < -4)
                                {
                                    // I_out is averaged starting 0.1 s after each out-of-range
                                    // control error message ends.
                                    double read = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.I_out, qIMsg.dStopTime + 0.1, 0.01);
                                    // The window is 1.2 A ±5%: 1.2 × 0.95 = 1.14 and 1.2 × 1.05 =
                                    // 1.26, both inclusive. The first reading outside it makes the
                                    // result SKIPPED and stops the loop.
                                    if (read <= (1.26) && read >= (1.14))
                                        test_7.UpdateTestResult(TestResult.PASS);
                                    else
                                    {
                                        test_7.UpdateTestResult(TestResult.SKIPPED);
                                        test_7.UpdateTestDesc("Load current is not within (1200mA ±5%) at " + StaticHelpers.FormatTime(qIMsg.dStopTime + 0.1, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Timing(test_7, qIMsg.dStopTime, qIMsg.dStopTime + 0.1);
                                        break;
                                    }
                                }

                            }
                            // If no message had a control error outside ±4, nothing set a result
                            // in the loop, so the subtest passes by default.
                            if (test_7.TestResult == TestResult.PENDING) //Qi-15820 said never update ongoing state
                            {
                                test_7.UpdateTestResult(TestResult.PASS);
                            }
                            if (test_7.TestResult == TestResult.PASS)
                            {
                                test_7.UpdateTestDesc("Load current is within (1200±5%)mA");
                            }
                        }
                        else
                        {
                            test_7.UpdateTestResult(TestResult.SKIPPED);
                            test_7.UpdateTestDesc("Load current is not within (1200mA ±5%)");
                        }
                    }
                    else
                    {
                        test_7.UpdateTestResult(TestResult.SKIPPED);
                        test_7.UpdateTestDesc("TPR_5W could not switched its load to 3.5ohms.verify setup and re-run.");
                    }
                    qITest.AddTest(test_7);
                }
                else
                {
                    // Only the overall result is changed here; no subtests are added.
                    qITest.UpdateTestResult(TestResult.SKIPPED);
                    qITest.UpdateTestDesc("BSUT failed to maintain Power Transfer phase for 1 hour, verify setup and re-run");
                }

            }
            catch (Exception ex)
            {
                // The exception is only logged; the return value stays false and any subtests
                // added before the failure remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.L1_Error, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds the four progress indications shown during the thermal wait: communication
        /// established, then load changes to 16, 8 and 3.5 ohms, numbered 1–4 in that order.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuslist = new List<StatusMessageElement>();
            // Only this indication has a "not received" text, which asks the operator to adjust
            // the coil until control error messages arrive.
            StatusMessageElement socmsg = new StatusMessageElement(MsgType.Control_Error, false, 1);
            socmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            socmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statuslist.Add(socmsg);

            // The load indications carry their resistance in EloadinOhms; the same three values
            // are looked up later by GetloadMessage in ValidateTest.
            StatusMessageElement loadmessage_1 = new StatusMessageElement(MsgType.ELoadChange, true, 2);
            loadmessage_1.EloadinOhms = 16;
            loadmessage_1.strReceivedExpData = "Tester draws Load of 16 ohms.";
            statuslist.Add(loadmessage_1);

            StatusMessageElement loadmessage_2 = new StatusMessageElement(MsgType.ELoadChange, true, 3);
            loadmessage_2.EloadinOhms = 8;
            loadmessage_2.strReceivedExpData = "Tester draws Load of 8 ohms.";
            statuslist.Add(loadmessage_2);

            StatusMessageElement loadmessage_3 = new StatusMessageElement(MsgType.ELoadChange, true, 4);
            loadmessage_3.EloadinOhms = 3.5;
            loadmessage_3.strReceivedExpData = "Tester draws Load of 3.5 ohms, Monitor power signal and temperature for 1 hour.";
            statuslist.Add(loadmessage_3);

            // The total of 4 has to match the number of elements added above if an indication is
            // added or removed.
            StatusMessage statusMessages = new StatusMessage(statuslist, 4); //4 is total indications
            return statusMessages;
        }


    }
}
