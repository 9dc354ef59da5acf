/*
 * Runs the extended-power thermal check. After the operator confirms a warm-up, it waits for both
 * ambient and coil temperatures to be within 22–25 °C, runs a long power-transfer session at
 * maximum receiver power, and records the final ambient and coil readings. ExecuteTestcase stores
 * those readings and the captured messages on the instance, and ValidateTest reads them, so both
 * calls must use the same object in that order. The parameterless ValidateTest sorts skipped,
 * force-stopped and normal runs. The two-argument overload requires one power transfer phase of at
 * least 56 minutes before it judges rectified voltage and the coil–ambient gap.
 * ModuleHelperTPR.fodReachedMaxTemp is static state, read and cleared here.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace QiDataModelTPR.QITestCases

{
    public class TD_5_4_2_Test_PTX_POW_TEMP_EPP : iTestCase
    {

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
            get { return m_ObjComm; }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set
            {
                _qivalidation = value;
            }
        }


        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the operator's answer to the warm-up prompt; it defaults to Cancel, so nothing
        /// runs unless OK is chosen.
        /// </summary>
        System.Windows.Forms.DialogResult dialog = DialogResult.Cancel;


        double TMax = 0.0;
        /// <summary>
        /// -1 means no reading has been taken yet. Both fields are set only after the long wait,
        /// and ValidateTest's 22–25 °C check turns an untaken ambient reading into INCOMPLETE.
        /// </summary>
        double lastAmbTemp = -1.0;
        double lastCoiltemp = -1.0;

        public TD_5_4_2_Test_PTX_POW_TEMP_EPP()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
       

        public bool ExecuteTestcase()
        {
            bool retValue = false;

            // A base power profile device gets NA without any prompt, stream change or service
            // start.
            if (QIHelper._dutProfile == DutProfile.Extended_Power)
            {

                // Streaming is switched on before the warm-up prompt and is not switched off
                // anywhere in this method.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                dialog = FWAppObj.FWHost.ShowMessage("Power-up the BSUT to stand-by operation at least one hour before the test run, Click ok after completing of 1 hour or click Cancel to skip this test case. \nMake sure Ambient temperature is in limits of [22deg ~ 25 deg]", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (dialog == DialogResult.OK)
                {
                    if (testCase.TestResultObject.m_IsSelected)
                    {

                        List<MeasurementChannels> channel = new List<MeasurementChannels>() { MeasurementChannels.ch_Current, MeasurementChannels.ch_FOD, MeasurementChannels.ch_Vcoil, MeasurementChannels.Rectified_Voltage, MeasurementChannels.ch_Vcoillow, MeasurementChannels.ch_Vrectlow };
                        CoilType coilType = CoilType.HighPowerCoil_111_EchoFocus;

                        // If temperature data is not flowing, the thermo mux is configured once
                        // and the flag is checked again. A second failure shows an error and skips
                        // the service, so no helper is added and ValidateTest reports INCOMPLETE.
                        if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            //try this first if picoscope not responding 
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);//for 5.4.2
                        }

                        if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {
                            // Requests the six listed channels; Stop_Service below runs after the
                            // polling loop however the loop ends.
                            ObjComm.Start_Service(testCase.TestId, channel, true, 495);


                            float AMbTemp = -1;
                            float Coiltemp = -1;


                            bool satisfactory = false;
                            bool break_this_shit = false;

                            // Polls both temperatures until both are within 22–25 °C inclusive.
                            // The test body runs at most once because it sets both loop flags, and
                            // an operator cancel is the other way out.
                            while (!satisfactory && !break_this_shit)
                            {

                                AMbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                Coiltemp= FWAppObj.FWHost.PacketDataManager._Coiltemp;

                                // Example: ambient 23.1 with coil 24.9 starts the test, while coil
                                // 25.3 leads to the operator prompt instead.
                                if ((AMbTemp >=22 && AMbTemp <= 25) && (Coiltemp >= 22 && Coiltemp <= 25))
                                {
                                    satisfactory = true;
                                    break_this_shit = true;
                                    ObjComm.StartTestCase((int)ComplianceMessageEnum.Monitor_Temp1_5, 2, coilType, true, true, true);


                                    //bring BSUT out of digital ping build rx power
                                    ObjComm.Pol_UserInteractions(TestAction.DigitalPingComplete, CoilType.PrimaryCoil_42mm_Resonant, true, true, false);

                                    //Set to higher power level to increase the temperature rise
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                                    ObjComm.Pol_UserInteractions(TestAction.SetMaxRx, coilType, true, true, false);

                                    //Count begins once we have established Power Transfer Phase Comms with BSUT and supplying power signals.
                                    int iTimerSeconds = 0;


                                    // Maximum-temperature tracking is switched on just before
                                    // SetMaxRx and off right after this wait, and TMax is read
                                    // immediately afterwards. The wait uses the 1 h 30 min timing
                                    // parameter and the single-step status sequence.
                                    ObjComm.waitforvalidMsgsThermalTest(10, ObjComm.QITimingParameters._1_Hour_30_Minutes_Delay, iTimerSeconds, AddStatusMsgs_A(), false);


                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                    TMax = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;


                                    // These end-of-run readings, not values gathered during the
                                    // run, are what ValidateTest judges against the 22–25 °C and
                                    // 12 °C limits.
                                    lastCoiltemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                    lastAmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;

                                    // The test is marked Fail when the tester stopped early
                                    // because the coil-ambient gap went past 12 °C. A validation
                                    // helper is added before the break exits the polling loop, so
                                    // ValidateTest clears the flag and keeps the Fail result.
                                    if (ModuleHelperTPR.fodReachedMaxTemp)
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testCase.TestResultObject.UpdateTestDesc("Tester force stopped the testcase, Temperature difference between Coil and Ambient crossed 12°C", -1);
                                        testCase.TestResultObject.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.", -1);
                                        testCase.TestResultObject.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.", -1);
                                        testCase.TestResultObject.UpdateTestDesc("Difference in Temperature is : " + (Math.Abs(lastCoiltemp - lastAmbTemp)).ToString("0.##") + "°C.", -1);
                                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._28, coilType));
                                        break;
                                    }

                                    // A skip still adds the helper below, so ValidateTest sees a
                                    // capture and turns SKIPPED into NA.
                                    if (CommonHelper.IsSkip_testCase)//check termination request & skip condition
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                                    
                                    }


                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._28, coilType));
                                

                                }
                                else
                                {
                                    //notify User
                                    if (AMbTemp > 0 && Coiltemp > 0)
                                    {
                                        // Prompts only when both readings are positive. OK loops
                                        // back to read the temperatures again; Cancel marks the
                                        // case INCOMPLETE and leaves before the test body runs.
                                        // While either reading is 0 or below, the loop reads again
                                        // without prompting.
                                        WebUIMessageReply respond = FWAppObj.FWHost.ShowMessage("Recorded Ambient temperature is " + AMbTemp + "  & coil temperature is " + Coiltemp + " Limit :(22-25°C)\n " + "Click OK to give some time to cool down Coil temperature\n Click cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                    
                                        if(respond.ResponseButton==ResponseButton.BUTTONCANCEL)
                                        {

                                            testCase.TestResultObject.TestResult = TestResult.INCOMPLETE;
                                            testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/Coil temperatures are not in the limits (22-25°C).", -1);
                                            break;

                                        }

                                    }

                                }
                            }//while

                            ObjComm.Stop_Service(testCase.TestId, null, false);
                        }
                        else
                        {
                            FWAppObj.FWHost.ShowMessage("Unexpected Error encountered reading thremomux data, unplug thermomux and plug it back again.");
                        }

                    }

                }

            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test Case is not applicable to Base Power Profile BSUT.",  - 1);
            }

            return retValue;
        }

        public bool ValidateTest()
        {
            bool retValue = false;

            // The order of checks matters: SKIPPED becomes NA first, then a force-stop only clears
            // the flag, and only a normal run reaches the detailed check with the first helper.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testResult = testCase.TestResultObject;
                if (testResult.TestResult == TestResult.SKIPPED)
                    testResult.TestResult = TestResult.NA;
                else if (ModuleHelperTPR.fodReachedMaxTemp)
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                else
                    ValidateTest(testResult, qIvalidationhelpers[0]);

            }
            else
            {
                // A result that is already PASS is kept; any other result is replaced by
                // INCOMPLETE, and an operator cancel only gains a second description line.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",  - 1);
                }
            }


            return retValue;
        }

        //5.4.2 : Thermal Setup with EPP Test Fixture
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;


            try   
            {
                if (qIvalidationhelpers.Count > 0)
                {
                  
                   
                    // The voltage lookups below search the whole message list of the helper passed
                    // in, not just the selected phase.
                    List<QIMsg> lstAllMsgs = qIvalidationhelper.qIMsgs;
                    List<AssersionMsg> lstAssersionMsgs = qIvalidationhelper.FWassersionMsgs;


                    //Power Transfer Phase
                    List<QIPhaseControl> psp = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
                    // Stays null unless some phase meets the span check, which otherwise sends the
                    // method to the INCOMPLETE branch.
                    QIPhaseControl luspTransferPhase = null;


                    if (psp != null)
                    {
                        foreach (QIPhaseControl pc in psp)
                        {
                            double lStopTime = pc.qIMsgs.Last().dStopTime;
                            double lStartTime = pc.qIMsgs.First().dStartTime;
                            // 56 × 60 = 3360 s. A phase from 100 s to 3500 s (3400 s) qualifies,
                            // while one ending at 3400 s (3300 s) does not, and the first
                            // qualifying phase wins.
                            if ((lStopTime - lStartTime) >= 56*60)
                            {
                                luspTransferPhase = pc;
                                break;
                            }

                        }
                    }

                    if (luspTransferPhase != null)
                    {

                        QITestResult VR = new QITestResult("5.4.2 : Measure V(r) of DC signal", 1);
                        // Any power-transfer basic-control message in the capture anchors the
                        // timing and the measurement entry. Without one, the voltage sub-result is
                        // INCOMPLETE and nothing is measured.
                        QIMsg VR_step_msg = m_ObjComm.objhelper.GetQImessage(lstAllMsgs, true, MsgType.BasicControl, MsgCategory.PowerTransfer, 0, 0);
                        if (VR_step_msg != null)
                        {
                            double VrValue = m_ObjComm.objhelper.VerifyRectifiedVoltage(lstAllMsgs, 4.2, 0.1);

                            // Allows 4.1–4.3 V inclusive: 4.25 passes, while 4.05 is marked
                            // INCOMPLETE rather than FAIL.
                            if (VrValue < 4.1 || VrValue > 4.3)
                            {
                                VR.UpdateTestResult(TestResult.INCOMPLETE);
                                VR.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [4.1 ~ 4.2V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(VrValue, Units.MILLI), -1);

                            }
                            else
                            {
                                VR.UpdateTestResult(TestResult.PASS);
                                VR.UpdateTestDesc("TPR regulated Rectified voltage Vr",  - 1);
                            }

                            // Timing and the V(r) measurement are recorded whether the voltage
                            // passed or not.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(VR, VR_step_msg.GlobalPktIndex, VR_step_msg.dStartTime, VR_step_msg.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("V(r)", VR_step_msg.dStartTime.ToString(), VrValue.ToString(), Measurement_Unit.Volt, "None"));
                        }
                        else
                        {
                            VR.UpdateTestResult(TestResult.INCOMPLETE);
                            VR.UpdateTestDesc("TPR Failed to establish communication with BSUT, missing Control error Messages. verify setup and try again.",  - 1);
                        }
                        qITest.AddTest(VR, true);


                        QITestResult MSurfTemp2 = new QITestResult("5.4.2: Record Surface temperature", 5);

                        // Ambient outside 22–25 °C, including the -1 default, makes the surface
                        // result INCOMPLETE without judging the gap.
                        if (lastAmbTemp >= 22 && lastAmbTemp <= 25)
                        {
                            // The limit is strict: ambient 23.0 with coil 34.5 (11.5 °C) passes,
                            // while coil 35.0 (12.0 °C) fails. Math.Abs means a coil colder than
                            // ambient is judged the same way.
                            if ((Math.Abs(lastCoiltemp - lastAmbTemp)) < 12)
                            {
                                MSurfTemp2.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                MSurfTemp2.UpdateTestResult(TestResult.FAIL);
                            }
                                MSurfTemp2.UpdateTestDesc("Measured Ambient temperature is  :" + lastAmbTemp.ToString("##.##") + " deg.", -1);
                                MSurfTemp2.UpdateTestDesc("Measured Coil temperature is  :" + lastCoiltemp.ToString("##.##") + " deg.", -1);
                                MSurfTemp2.UpdateTestDesc("Difference in Temperature is : " + (Math.Abs(lastCoiltemp - lastAmbTemp)).ToString("0.##")+ "°C." , -1);
                            

                        }
                        else
                        {
                            MSurfTemp2.UpdateTestResult(TestResult.INCOMPLETE);
                            MSurfTemp2.UpdateTestDesc("Ambient temperature is not in limits [22deg ~ 25 deg].please make the setup with Ambient temperature 22~25 degs.",  - 1);
                            MSurfTemp2.UpdateTestDesc("Measured Ambient temperature is  :" + lastAmbTemp.ToString("##.##") + " deg.", -1);
                            MSurfTemp2.UpdateTestDesc("Measured Coil temperature is  :" + lastCoiltemp.ToString("##.##") + " deg.", -1);
                        }

                        // The ambient reading is always recorded, with an empty time string, after
                        // either surface-temperature branch.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Ambient temperature", "", lastAmbTemp.ToString(), Measurement_Unit.Degree, "None"));
                        qITest.AddTest(MSurfTemp2, true);
                    }
                    else
                    {
                        // INCOMPLETE is set on the case result itself here, not on a sub-result.
                        qITest.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest.UpdateTestDesc("BSUT failed to maintain Power Transfer phase for 1 hour, verify setup and re-run",  - 1);
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.UpdateTestDesc("Tester unable to run the test case, verify setup and re-run",  - 1);
                }


            }
            catch (Exception ex)
            {

                // The exception is logged with the test id, and any sub-results already added stay
                // on the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " ValidateTest()" + ex);

            }
            return retValue;
        }

       
        /// <summary>
        /// Builds the single-step sequence for waitforvalidMsgsThermalTest: one basic-control step
        /// numbered 1, with 1 passed to StatusMessage as the count.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {

            List<StatusMessageElement> _statusMessageElement = new List<StatusMessageElement>();
            StatusMessageElement Step0_2 = new StatusMessageElement(MsgType.BasicControl, false, 1, MsgDecodedEnum.AlignmentComplete);
            Step0_2.strReceivedExpData = "Tester established Communication with BSUT.";
            Step0_2.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            _statusMessageElement.Add(Step0_2);
    
            return new StatusMessage(_statusMessageElement, 1);
        }
    }
}
