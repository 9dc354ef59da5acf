/*
 * Runs a long thermal test on the BSUT. After the operator confirms an hour of stand-by, it waits
 * for ambient and coil temperatures to lie in 18–28 °C, then starts power transfer and captures
 * messages and measurements through the thermal wait. ExecuteTestcase stores the capture in
 * qIvalidationhelpers and the final coil and ambient readings in fields that ValidateTest later
 * reads. ModuleHelperTPR.fodReachedMaxTemp is shared static state: when it is set after the wait,
 * ExecuteTestcase records FAIL and skips the capture, and ValidateTest clears it. Validation
 * checks for a power transfer phase of at least 56 minutes, rectified and load voltages of 12 V ±5
 * %, and a coil-to-ambient difference under 12 °C.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_5_2_2_Thermal_Performance_of_15W : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private TestCaseDetails testObj = null;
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
        private List<QIvalidationhelper> _qivalidation = null;
        private DialogResult dialog = DialogResult.Cancel;
        /// <summary>
        /// Peak temperature tracked over the thermal wait, set in ExecuteTestcase.
        /// </summary>
        double TMax = 0.0;
        /// <summary>
        /// The last ambient and coil readings taken at the end of the wait; ValidateTest compares
        /// them. Both stay at -1 until ExecuteTestcase reaches that point.
        /// </summary>
        private double lastAmbTemp = -1.0;
        private double lastCoiltemp = -1.0;

        public TD_5_2_2_Thermal_Performance_of_15W()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Temperature streaming is switched on before the prompt, so it is on even if the
            // operator then cancels.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            dialog = FWAppObj.FWHost.ShowMessage("Power-up the BSUT to stand-by operation at least one hour before the test run, Click ok after completing of 1 hour or click Cancel to skip this test case.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel);
            // Cancel skips the whole body, including Start_Service and Stop_Service, and writes no
            // result.
            if (dialog == DialogResult.OK)
            {
                if (this.testCase.TestResultObject.m_IsSelected == true)
                {
                    try
                    {
                        // These channels are handed to Start_Service, so voltages, currents and
                        // both temperatures are recorded alongside the Qi messages.
                        List<MeasurementChannels> measurementChannelscheck = new List<MeasurementChannels>() { MeasurementChannels.VBRIDGE, MeasurementChannels.Rectified_Current, MeasurementChannels.Rectified_Voltage, MeasurementChannels.ILOAD, MeasurementChannels.AmbTemp, MeasurementChannels.Coiltemp };
                        CoilType coilType = CoilType.TPR_CoilB_1_1;
                        //Configure Temperature Sensor
                        if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                            this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                        // This is checked again after the optional ConfigureThermoMux call. If
                        // temperature data is still not enabled, the operator is told to replug
                        // the thermomux and no result is written.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            ObjComm.Start_Service(testCase.TestId, measurementChannelscheck, true, 1000);

                            float amb_temp = -1, coil_temp = -1;
                            bool tempreached = false, tmperror = false;
                            // The loop exits when temperatures reach range, because both flags are
                            // set together and the test body runs once. It also exits through a
                            // break on a forced temperature stop or an operator cancel. While
                            // either reading is zero or negative, such as the -1 start values, it
                            // re-reads without prompting.
                            while (!tempreached && !tmperror)
                            {
                                amb_temp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                coil_temp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                // Both readings must lie within 18–28 inclusive. For example,
                                // ambient 23.5 with coil 29.0 fails on the coil and, being
                                // positive, leads to the cool-down prompt.
                                if (amb_temp >= 18 && amb_temp <= 28 && coil_temp >= 18 && coil_temp <= 28)
                                {
                                    tempreached = true;
                                    tmperror = true;
                                    ObjComm.StartTestCase_V_1_3(2, coilType, SectionID.Section_11_6_1_4, true, true, null, false, -1, true);
                                    ObjComm.Pol_UserInteractions(TestAction.SetFODQF, CoilType.TPR_1A, true, true);
                                    // The max-value tracker is enabled only around the wait, so
                                    // MaxTemperatureValue read afterwards covers just that period.
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                                    ObjComm.Pol_UserInteractions(TestAction.StartMpoleAnalog, coilType, true, true);
                                    ObjComm.waitforvalidMsgsThermalTest(10, ObjComm.QITimingParameters._1_Hour_30_Minutes_Delay, 0, AddStatusMsgs(), false, -1, 12, 0.05, true);
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                    TMax = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                                    lastCoiltemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                    lastAmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                    // When the static flag is set after the wait, the result is
                                    // FAIL with the final temperatures, and the loop is left
                                    // before any capture is stored. ValidateTest then sees the
                                    // flag, clears it and keeps this FAIL.
                                    if (ModuleHelperTPR.fodReachedMaxTemp)
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testCase.TestResultObject.UpdateTestDesc("Tester force stopped the testcase, Temperature difference between Coil and Ambient crossed 12°C");
                                        testCase.TestResultObject.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.");
                                        testCase.TestResultObject.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.");
                                        testCase.TestResultObject.UpdateTestDesc("Difference in Temperature is : " + (Math.Abs(lastCoiltemp - lastAmbTemp)).ToString("0.##") + "°C.");
                                        break;
                                    }
                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.completecompliance, coilType));
                                }
                                else if (amb_temp > 0 && coil_temp > 0)
                                {
                                    // OK only lets the loop read the temperatures again. Cancel
                                    // marks NotTested and leaves the loop, after which
                                    // Stop_Service still runs.
                                    WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage(string.Format("Recorded Ambient temperature is {0}  & coil temperature is {1} Limit :(18-28°C)\n ", amb_temp, coil_temp) + "Click OK to give some time to cool down Coil temperature\n Click cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                    if (reply.ResponseButton == ResponseButton.Cancel)
                                    {
                                        testCase.TestResultObject.TestResult = TestResult.NotTested;
                                        testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/Coil temperatures are not in the limits (18-28°C).");
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Unexpected Error encountered reading thremomux data, unplug thermomux and plug it back again.", null, MessageBoxButtons.OK);
                        }
                    }
                    catch (Exception)
                    {

                    }
                    //Stop Service
                    ObjComm.Stop_Service(testCase.TestId);
                }
            }
            return ret;
        }

        /// <summary>
        /// The flag check comes first, so a forced stop is not overwritten with NotTested for
        /// lacking a capture. Resetting the static flag here keeps it from carrying over to later
        /// reads.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
                ModuleHelperTPR.fodReachedMaxTemp = false;
            }
            else
            {
                if (qIvalidationhelpers.Count > 0)
                    ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            return ret;
        }

        /// <summary>
        /// Adds three numbered sub-results (rectified voltage, load voltage and surface
        /// temperature) when a long enough power transfer phase exists. Otherwise it marks the
        /// whole test NotTested. Exceptions are logged and leave earlier sub-results in place; ret
        /// stays false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                List<QIMsg> qIMsgs = qIvalidationhelper.qIMsgs;  //Get all decoded messsages of unit under test
                List<AssersionMsg> FWassersionMsgs = qIvalidationhelper.FWassersionMsgs; //Get all the Framework capture voltage,current and temperature measurements mapped to Qi messages.
                List<QIPhaseControl> requiredpowertranPhases = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                QIPhaseControl purePowerTransferPhase = null;
                if (requiredpowertranPhases != null)
                {
                    foreach (QIPhaseControl qIPhase in requiredpowertranPhases)
                    {
                        // A phase qualifies when the span from its first message start to its last
                        // message stop is at least 60 × 56 = 3360 s. For example, a span of 3400 s
                        // qualifies and 3300 s does not. The first qualifying phase is used.
                        if ((qIPhase.qIMsgs.Last().dStopTime - qIPhase.qIMsgs.First().dStartTime) >= (60 * 56))//1 hr=3600 seconds
                        {
                            purePowerTransferPhase = qIPhase;
                            break;
                        }
                    }
                }

                if (purePowerTransferPhase != null)
                {
                    //get ping phase required
                    QIPhaseControl requiredPingPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, purePowerTransferPhase.index);
                    //Get all power measurements recorded by HwFramework corresponding to Qi messages
                    FWassersionMsgs = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > requiredPingPhase.qIMsgs.First().dStartTime && x.msgCategory == MsgCategory.Control_Error);

                    //Verify Rectifed voltage 11.4V to 12.6V
                    QITestResult RectifiedVoltageAssertion = new QITestResult("5_2_2 : Measure V(r) of DC signal", 1);
                    // Rectified voltage is checked only if the capture has a CED message.
                    // VerifyRectifiedVoltage gets 12 and 0.05, and the result is compared against
                    // 11.4–12.6 V, which is 12 × 0.95 to 12 × 1.05. A value out of range is
                    // NotTested rather than FAIL.
                    QIMsg ceMessage = this.ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.CED, MsgCategory.generic, 0);
                    if (ceMessage != null)
                    {
                        double vrect = this.ObjComm.objhelper.VerifyRectifiedVoltage(qIMsgs, 12, 0.05);
                        if (vrect < 11.4 || vrect > 12.6)
                        {
                            RectifiedVoltageAssertion.UpdateTestResult(TestResult.NotTested);
                            RectifiedVoltageAssertion.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [11.4 ~ 12.6V], Measured regulated Voltage is " + vrect.FormatVolt(Units.VOLTS));
                        }
                        else
                        {
                            RectifiedVoltageAssertion.UpdateTestResult(TestResult.PASS);
                            RectifiedVoltageAssertion.UpdateTestDesc("TPR regulated Rectified voltage Vr");
                        }
                    }
                    else
                    {
                        RectifiedVoltageAssertion.UpdateTestResult(TestResult.NotTested);
                        RectifiedVoltageAssertion.UpdateTestDesc("TPR Failed to establish communication with BSUT, missing Control error Messages. verify setup and try again.");
                    }
                    qITest.AddTest(RectifiedVoltageAssertion, true);

                    //Verify Load voltage recording from HwFramework
                    QITestResult LoadVoltageAssertion = new QITestResult("5_2_2 : Monitor Load voltage", 2);
                    // The starting point is the first CED message in the chosen phase whose first
                    // decoded element is one of -1, 0, 1, 2 or 3. CED messages before it are not
                    // checked.
                    QIMsg measureStartingPoint = purePowerTransferPhase.qIMsgs.Find(x => x.msgType == MsgType.CED && (x.iMsgElements[0].DecodedVal == 0 || x.iMsgElements[0].DecodedVal == 1 || x.iMsgElements[0].DecodedVal == -1 || x.iMsgElements[0].DecodedVal == 2 || x.iMsgElements[0].DecodedVal == 3));
                    if (measureStartingPoint != null)
                    {
                        // The list includes the starting message itself, so it is never empty once
                        // a starting point exists.
                        List<QIMsg> controlerrorMessagesAftertenSeconds = purePowerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.CED && x.dStartTime >= measureStartingPoint.dStartTime);
                        foreach (QIMsg controlError in controlerrorMessagesAftertenSeconds)
                        {
                            // Each CE message is checked against a value from GetAverageValue with
                            // arguments 2 and 0.010, taken 0.1 s after its start. For example, a
                            // packet at 845.30 s is sampled at 845.40 s. The first value outside
                            // 11.4–12.6 records NotTested with its time and stops the scan.
                            double bsutLoadVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, controlError.dStartTime + 0.1, 0.010);
                            if ((bsutLoadVoltage <= 12.6) && (bsutLoadVoltage >= 11.4))
                                LoadVoltageAssertion.UpdateTestResult(TestResult.PASS);//ControlError message
                            else
                            {
                                LoadVoltageAssertion.UpdateTestResult(TestResult.NotTested);
                                LoadVoltageAssertion.UpdateTestDesc("PTx could not regulate to a Load voltage of (12 ± 5 %)V at " + StaticHelpers.FormatTime(controlError.dStartTime + 0.1));
                                ModuleHelperTPR.Map_TestResult_Timing(LoadVoltageAssertion, controlError.dStartTime, controlError.dStartTime + 0.1);
                                break;
                            }
                        }
                        // PASS remains only if every packet was in range. The description then
                        // adds the value measured at the starting point.
                        if (LoadVoltageAssertion.TestResult == TestResult.PASS)
                        {
                            if (measureStartingPoint != null)
                            {
                                Double measuredLoadvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (measureStartingPoint.dStartTime + 0.1), 0.010);
                                LoadVoltageAssertion.UpdateTestDesc("Measured Load Voltage is " + measuredLoadvoltage.FormatVolt(Units.VOLTS) + " at " + StaticHelpers.FormatTime(measureStartingPoint.dStartTime + 0.10));
                            }
                            LoadVoltageAssertion.UpdateTestDesc("PTx regulated to a Load voltage of (12 ± 5 %)V");
                        }
                    }
                    else
                    {
                        LoadVoltageAssertion.UpdateTestResult(TestResult.NotTested);
                        LoadVoltageAssertion.UpdateTestDesc("PTx couldnot regulated to a Load voltage of (12 ± 5 %)V continuously");
                    }

                    qITest.AddTest(LoadVoltageAssertion, true);

                    QITestResult surfacetemperatureTestResult = new QITestResult("5_2_2 : Record Surface temperature", 3);
                    // Uses the final readings stored by ExecuteTestcase. For example, coil 35.20
                    // and ambient 24.00 differ by 11.20 and pass, while a difference of 12.00 or
                    // more fails.
                    if (Math.Abs(lastCoiltemp - lastAmbTemp) < 12)
                    {
                        surfacetemperatureTestResult.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        surfacetemperatureTestResult.UpdateTestResult(TestResult.FAIL);
                    }
                    surfacetemperatureTestResult.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.");
                    surfacetemperatureTestResult.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.");
                    surfacetemperatureTestResult.UpdateTestDesc("Difference in Temperature is : " + (Math.Abs(lastCoiltemp - lastAmbTemp)).ToString("0.##") + "°C.");

                    qITest.AddTest(surfacetemperatureTestResult, true);
                }
                else
                {
                    // Without a qualifying phase, none of the three sub-results is added, and the
                    // result is set on qITest itself.
                    qITest.UpdateTestResult(TestResult.NotTested);
                    qITest.UpdateTestDesc("BSUT failed to maintain Power Transfer phase for 1 hour.");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "-> ValidateTest()" + e);
            }
            return ret;
        }

        /// <summary>
        /// Holds a single expected element, a CED message at index 1 with operator texts for
        /// received and not-yet-received. waitforvalidMsgsThermalTest watches for it during the
        /// thermal wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement msg = new StatusMessageElement(MsgType.CED, false, 1, MsgDecodedEnum.noPET);
            msg.strReceivedExpData = "Tester established Communication with BSUT.";
            msg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(msg);
            return new StatusMessage(statusMessageElements, 4);
        }
    }
}
