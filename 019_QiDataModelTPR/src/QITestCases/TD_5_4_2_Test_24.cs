/*
 * Runs a thermal power-transfer test. It first waits for the ambient and coil temperatures to sit
 * in 22–25 °C, then drives a long power-transfer session and judges it afterwards. ExecuteTestcase
 * prompts the operator, starts the measurement service, polls the temperatures, runs the transfer
 * with the expected status sequence from AddStatusMsgs_A, stores the final temperatures in fields
 * and appends a QIvalidationhelper with the captured messages. ValidateTest must run after it,
 * because it reads that helper list, those fields and the shared ModuleHelperTPR.fodReachedMaxTemp
 * flag. Outcomes go into testCase.TestResultObject; the boolean returns stay false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using QiDataModelTPR;
using QiDataResultsModel;



// TD_5_4_2_Test_24 - 5.4.2: Power transfer for 1h after Thermal test
namespace QiDataModelTPR.QITestCases {
    public class TD_5_4_2_Test_24 : iTestCase
    {
        #region TestCase Metadata
        
        /// <summary>
        /// Tester communication object, fetched in the constructor and used for every service,
        /// phase and message call in this class.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set before ExecuteTestcase runs, since both the selection check and every result
        /// update go through its TestResultObject.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase only after a power-transfer attempt finishes. ValidateTest
        /// treats an empty list as an aborted run and otherwise validates only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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
        #endregion

        #region Custom Variables

        
        /// <summary>
        /// Holds the operator's answer to the opening prompt. Only OK lets the test proceed.
        /// </summary>
        private DialogResult dialog = DialogResult.Cancel;
        /// <summary>
        /// Receives the RTDataManager maximum temperature captured at the end of the transfer.
        /// </summary>
        double TMax = 0;

        /// <summary>
        /// Ambient and coil temperatures taken right after the transfer wait. The -1 start values
        /// remain only if the transfer branch never ran. Check 5 and the force-stop descriptions
        /// read them.
        /// </summary>
        double lastAmbTemp = -1;
        double lastCoiltemp = -1;
        #endregion
        /// <summary>
        /// The fresh helper list makes each instance start with no validation data.
        /// </summary>
        public TD_5_4_2_Test_24() {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Drives the hardware sequence and records data for ValidateTest. Nothing is started
        /// unless the operator clicks OK and the test case is marked selected.
        /// </summary>
        public bool ExecuteTestcase() {
            bool res=false;
            // Turned on before the prompt, so temperature values can flow while the operator
            // prepares the setup.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;



            dialog = FWAppObj.FWHost.ShowMessage("Power-up the BSUT to stand-by operation at least one hour before the test run, Click ok after completing of 1 hour or click Cancel to skip this test case. \nMake sure Ambient temperature is in limits of [22deg ~ 25 deg]", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

            if (dialog == DialogResult.OK) {
                // An unselected test returns without calling Start_Service or Stop_Service and
                // leaves the helper list empty.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    try
                    {

                        // The channels streamed for this run include the FOD1 and FOD2 channels
                        // that the load checks average, plus both temperature channels the polling
                        // loop needs.
                        List<MeasurementChannels>  thermalLst = new List<MeasurementChannels>(){ MeasurementChannels.TRX_RF,MeasurementChannels.COMM_POWER_SIGNAL, MeasurementChannels.FOD1,MeasurementChannels.FOD2,MeasurementChannels.TEMPERATURE_AMBIENT,MeasurementChannels.TEMPERATURE_COIL};

                        CoilType coilType = CoilType.ICOIL;
                        // When temperature data is off, the thermo mux is configured first. The
                        // flag is then read again below, so the test goes ahead only if it now
                        // reports enabled.
                        if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false) {
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                        }
                        if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                        {

                            // The service must be running before the temperature fields and
                            // message captures below hold data for this test id.
                            ObjComm.Start_Service(testCase.TestId, thermalLst, true, 495);
                            float ambTemp = -1;
                            float coilTemp = -1;
                          
                            bool temp_threshold = false;
                            
                            bool force_exit = false;
                            // Both flags are set together on the in-range branch, so the power
                            // transfer runs at most once. The other exits are the force-stop break
                            // and the operator cancel break.
                            while (!temp_threshold && !force_exit) {
                                ambTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;
                                coilTemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                // Both readings must lie in 22–25 inclusive. For example, ambient
                                // 23.4 with coil 26.1 fails on the coil and goes to the else
                                // branch.
                                if (ambTemp >= 22 && ambTemp <= 25 && coilTemp >= 22 && coilTemp <= 25)
                                {
                                    temp_threshold = true;
                                    force_exit = true;                                   
                                   
                                    #region Power transfer
                                    ObjComm.StartTestCase(28, 1, coilType, false, true, true);//Power transfer
                                    
                                    ObjComm.Pol_UserInteractions(TestAction.START_PHASE, CoilType.ACOIL, true, true);

                                    // Turned on before the long wait and off after it, so the
                                    // maximum read into TMax covers the transfer period.
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                                    ObjComm.WaitFor(1000);
                                    ObjComm.Pol_UserInteractions(TestAction.STOP_PHASE, coilType);
                                    // Passes the 1 h 30 min timing parameter and the four-step
                                    // status sequence from AddStatusMsgs_A. The messages captured
                                    // here are what Getupdatedmsgs later hands to the validation
                                    // helper.
                                    ObjComm.waitforvalidMsgsThermalTest(10, ObjComm.QITimingParameters._1_Hour_30_Minutes_Delay, 0, AddStatusMsgs_A(), false);
                                    
                                    
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                    TMax = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                                    // These readings are taken once, right after the wait. Check 5
                                    // judges the surface temperature from them, not from live
                                    // values.
                                    lastCoiltemp = FWAppObj.FWHost.PacketDataManager._Coiltemp;
                                    lastAmbTemp = FWAppObj.FWHost.PacketDataManager._AMbTemp;

                                    // A set flag means the run was stopped on temperature. The
                                    // FAIL result and the descriptions are written here, and
                                    // ValidateTest later only resets the flag.
                                    if (ModuleHelperTPR.fodReachedMaxTemp)
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testCase.TestResultObject.UpdateTestDesc("Tester force stopped the testcase, Temperature difference between Coil and Ambient crossed 12°C", -1);
                                        testCase.TestResultObject.UpdateTestDesc("Measured Coil temperature is : " + lastCoiltemp.ToString("##.##") + " deg.", -1);
                                        testCase.TestResultObject.UpdateTestDesc("Measured Ambient temperature is : " + lastAmbTemp.ToString("##.##") + " deg.", -1);
                                        testCase.TestResultObject.UpdateTestDesc("Difference in Temperature is : " + Math.Abs(lastCoiltemp - lastAmbTemp).ToString("0.##") + "°C.", -1);
                                        // This break leaves the while loop, not just the if.
                                        // A validation helper is added first, so ValidateTest
                                        // clears the force-stop flag and keeps the FAIL result.
                                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest5_4_2, coilType));
                                        break;
                                    }

                                    // On skip the result is NORESPONSE, but the helper is still
                                    // added below, so ValidateTest turns it into NA instead of
                                    // Aborted.
                                    if (CommonHelper.IsSkip_testCase)
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.NORESPONSE);
                                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped",1);
                                    }

                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest5_4_2, coilType));
                                    #endregion
                                }
                                else
                                {
                                    // Readings of zero or below prompt nothing; the loop simply
                                    // reads the fields again until positive or in-range values
                                    // appear.
                                    if (ambTemp > 0 && coilTemp>0)
                                    {
                                        WebUIMessageReply webres = FWAppObj.FWHost.ShowMessage("Recorded Ambient temperature is " + ambTemp + "  & coil temperature is " + coilTemp + " Limit :(22-25°C)\n "
                                             + "Click OK to give some time to cool down Coil temperature\n Click cancel to abort execution", "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                        // Cancel ends polling with Aborted and no helper, so
                                        // ValidateTest later also takes its empty-list branch.
                                        if (webres.ResponseButton == ResponseButton.Cancel)
                                        {
                                            testCase.TestResultObject.TestResult = TestResult.Aborted;
                                            testCase.TestResultObject.UpdateTestDesc("User stopped the testcase,Since Ambient/Coil temperatures are not in the limits (22-25°C).", -1);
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
                    catch (Exception ex)
                    {

                    }
                    // Sits after the try/catch, so the service is stopped even when the block
                    // above throws, as long as the test was selected.
                    ObjComm.Stop_Service(testCase.TestId);
                }
            }

           

            return res;
        }
        /// <summary>
        /// Maps the outcome of ExecuteTestcase. NORESPONSE becomes NA, a temperature force-stop
        /// keeps its FAIL and clears the shared flag for later tests, and anything else goes
        /// through the detailed overload.
        /// </summary>
        public bool ValidateTest()
        {
            bool res = false;
         
            // An empty helper list means the transfer never completed. That covers cancel,
            // a thermo mux error, or an exception.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testdata = testCase.TestResultObject;
                if (testdata.TestResult == TestResult.NORESPONSE)
                {
                    testdata.TestResult = TestResult.NA;
                }
                else if (ModuleHelperTPR.fodReachedMaxTemp)
                {
                    ModuleHelperTPR.fodReachedMaxTemp = false;
                }
                else
                {

                    // Only the first helper is checked. ExecuteTestcase adds at most one per run
                    // because the loop exits after the transfer branch.
                    ValidateTest(testdata, qIvalidationhelpers[0]);
                }
            }
            else {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
           
            return res;
        }

        /// <summary>
        /// Runs five sub-checks against the captured messages and the temperature fields, adding
        /// each sub-result to qITest. Any exception, for example from an empty message list in a
        /// phase, is logged and leaves only the results added so far.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool res = false;
            try
            {
                // This tests the instance list, not the parameter, so a call made before
                // ExecuteTestcase adds a helper ends in Aborted.
                if (qIvalidationhelpers.Count > 0)
                {
                    List<QIMsg> qIMsgs_PowerT = qIvalidationhelper.qIMsgs;
                    List<AssersionMsg> assersionMsgs_PowerT = qIvalidationhelper.FWassersionMsgs;
                    
                    // Only power-transfer (PPpower) phases are considered for the duration test.
                    List<QIPhaseControl> qIPhaseControl_PowerT = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.PPpower);

                    
                    QIPhaseControl qi_valid = null;
                    if (qIPhaseControl_PowerT != null)
                    {
                        foreach (QIPhaseControl t in qIPhaseControl_PowerT)
                        {
                            // A phase qualifies when its span from the first message start to the
                            // last message stop is at least 56*60 = 3360. For example, a start of
                            // 10.0 and a stop of 3400.0 give 3390 and pass, while a stop of 3300.0
                            // gives 3290 and is skipped.
                            if ((t.qIMsgs.Last().dStopTime - t.qIMsgs.First().dStartTime) >= 56 * 60)
                            {
                                qi_valid = t;
                                break;
                            }
                        }
                    }

                    // With no phase lasting long enough, none of the five sub-checks is added; the
                    // parent result alone is set to Aborted.
                    if (qi_valid != null)
                    {

                        #region checks
                        #region Check1: 5.4.2: Measure V(r) of DC signal
                        QITestResult  Resultdata1 = new QITestResult("5.4.2: Measure V(r) of DC signal", 1);

                        // A Control_Error message is only required to exist. It serves as proof
                        // that communication with the base station was established before the
                        // voltage is judged.
                        QIMsg DC1 = ObjComm.objhelper.GetQImessage(qIMsgs_PowerT, true, MsgType.Control_Error, MsgCategory.QI1_P, 0, 0);

                        if (DC1 != null)
                        {
                            
                                double RecVoltage = ObjComm.objhelper.VerifyRectifiedVoltage(qIMsgs_PowerT, 4.2, 0.1);
                                // The pass band is 4.1 to 4.3 inclusive around the 4.2 target. For
                                // example, 4.25 passes and 4.35 gives Aborted rather than FAIL.
                                if (RecVoltage < 4.1 || RecVoltage > 4.3)
                                {
                                    Resultdata1.UpdateTestResult(TestResult.Aborted);
                                    Resultdata1.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [4.1 ~ 4.2V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(RecVoltage, Units.BASE, 3), -1);                                  

                                }
                                else
                                {
                                    Resultdata1.UpdateTestResult(TestResult.PASS);
                                    Resultdata1.UpdateTestDesc("TPR regulated Rectified voltage Vr", -1);
                                }
                           
                        }
                        else
                        {
                            Resultdata1.UpdateTestResult(TestResult.Aborted);
                            Resultdata1.UpdateTestDesc("TPR Failed to establish communication with BSUT, missing Control error Messages. verify setup and try again.", -1);
                        }

                        qITest.AddTest(Resultdata1);
                        #endregion Check1: 5.4.2: Measure V(r) of DC signal

                        #region Check2: 5.4.2: Set_TPR_to_16ohms_Load
                        QITestResult Resultdata2 = new QITestResult("5.4.2: Set_TPR_to_16ohms_Load", 3);
                        // Finds the assertion message for the 16 Ω load step. Its start time
                        // anchors the averaging window and the timing map below.
                        AssersionMsg assersion_msg2 = ObjComm.objhelper.GetloadMessage(assersionMsgs_PowerT, 16);//load
                        if (assersion_msg2 != null)
                        {
                            // FOD2 and FOD1 are averaged over a 0.05 window beginning one unit
                            // after the load message starts. The product of the two averages is
                            // reported as the measured power.
                            double avg_load = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.FOD2, assersion_msg2.dStartTime + 1, 0.05);
                            double avg_v = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.FOD1, assersion_msg2.dStartTime + 1, 0.05);
                            // Thresholds go up as resistance goes down: 0.2 here, 0.4 for 8 Ω, 0.9
                            // for 3.5 Ω. At 4.2 V these sit just under 4.2/16 ≈ 0.26, 4.2/8 ≈ 0.53
                            // and 4.2/3.5 = 1.2.
                            if (avg_load > 0.2)
                            {
                                Resultdata2.UpdateTestResult(TestResult.PASS);
                                Resultdata2.UpdateTestDesc("TPR_1 Switched its load to 16ohms. Measured power is :" + StaticHelpers.FormatPower(avg_load * avg_v, Units.BASE) + ", at " + StaticHelpers.FormatTime(assersion_msg2.dStartTime + 1, Units.BASE), -1);
                            }
                            else
                            {
                                Resultdata2.UpdateTestResult(TestResult.Aborted);
                                Resultdata2.UpdateTestDesc("Tester Could not draw current, please verify setup and run it again.", -1);
                            }
                            // Links the sub-result to the assertion packet index. Start and end
                            // both use the same instant, the one at which the average was taken.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Resultdata2, assersion_msg2.GlobalPktIndex, assersion_msg2.dStartTime + 1, assersion_msg2.dStartTime + 1);
                            // Records the nominal resistance as text, not a measured value, and
                            // stamps it with the load message start time.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assersion_msg2.dStartTime.ToString(), "16", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            Resultdata2.UpdateTestResult(TestResult.Aborted);
                            Resultdata2.UpdateTestDesc("TPR_1 could not switched its load to 16ohms.verify setup and re-run.", -1);
                        }

                        qITest.AddTest(Resultdata2);
                        #endregion Check2: 5.4.2: Set_TPR_to_16ohms_Load

                        #region Check3: 5.4.2: Set_TPR_to 8ohms_Load
                        QITestResult Resultdata3 = new QITestResult("5.4.2: Set_TPR_to 8ohms_Load", 4);
                        // Same steps as the 16 Ω check, with the 8 Ω load message and a 0.4
                        // threshold.
                        AssersionMsg assersion_msg3 = ObjComm.objhelper.GetloadMessage(assersionMsgs_PowerT, 8);//load
                        if (assersion_msg3 != null)
                        {
                            double avg_load = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.FOD2, assersion_msg3.dStartTime + 1, 0.05);
                            double avg_v = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.FOD1, assersion_msg3.dStartTime + 1, 0.05);
                            if (avg_load > 0.4)
                            {
                                Resultdata3.UpdateTestResult(TestResult.PASS);
                                Resultdata3.UpdateTestDesc("TPR_1 Switched its load to 8ohms. Measured power is :" + StaticHelpers.FormatPower(avg_load * avg_v, Units.BASE) + ", at " + StaticHelpers.FormatTime(assersion_msg3.dStartTime + 1, Units.BASE), -1);
                            }
                            else
                            {
                                Resultdata3.UpdateTestResult(TestResult.Aborted);
                                Resultdata3.UpdateTestDesc("Tester Could not draw current, please verify setup and run it again.", -1);
                            }
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Resultdata3, assersion_msg3.GlobalPktIndex, assersion_msg3.dStartTime + 1, assersion_msg3.dStartTime + 1);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assersion_msg3.dStartTime.ToString(), "8", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            Resultdata3.UpdateTestResult(TestResult.Aborted);
                            Resultdata3.UpdateTestDesc("TPR_1 could not switched its load to 8ohms.verify setup and re-run.", -1);
                        }
                        qITest.AddTest(Resultdata3);
                        #endregion Check3: 5.4.2: Set_TPR_to 8ohms_Load

                        #region Check4: 5.4.2: Set_TPR_to_3.5ohms_Load
                        QITestResult Resultdata4 = new QITestResult("5.4.2: Set_TPR_to_3.5ohms_Load", 5);
                        // Same steps again for the 3.5 Ω load message, the last step in the
                        // AddStatusMsgs_A sequence, with a 0.9 threshold.
                        AssersionMsg assersion_msg4 = ObjComm.objhelper.GetloadMessage(assersionMsgs_PowerT, 3.5);//load
                        if (assersion_msg4 != null)
                        {
                            double avg_load = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.FOD2, assersion_msg4.dStartTime + 1, 0.05);
                            double avg_v = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.FOD1, assersion_msg4.dStartTime + 1, 0.05);
                            if (avg_load > 0.9)
                            {
                                Resultdata4.UpdateTestResult(TestResult.PASS);
                                Resultdata4.UpdateTestDesc("TPR_1 Switched its load to 3.5ohms. Measured power is :" + StaticHelpers.FormatPower(avg_load * avg_v, Units.BASE) + ", at " + StaticHelpers.FormatTime(assersion_msg4.dStartTime + 1, Units.BASE), -1);
                            }
                            else
                            {
                                Resultdata4.UpdateTestResult(TestResult.Aborted);
                                Resultdata4.UpdateTestDesc("Tester Could not draw current, please verify setup and run it again.", -1);
                            }
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Resultdata4, assersion_msg4.GlobalPktIndex, assersion_msg4.dStartTime + 1, assersion_msg4.dStartTime + 1);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assersion_msg4.dStartTime.ToString(), "3.5", Measurement_Unit.Ohm, "None"));
                        }
                        else
                        {
                            Resultdata4.UpdateTestResult(TestResult.Aborted);
                            Resultdata4.UpdateTestDesc("TPR_1 could not switched its load to 3.5ohms.verify setup and re-run.", -1);
                        }
                        qITest.AddTest(Resultdata4);
                        #endregion Check4: 5.4.2: Set_TPR_to_3.5ohms_Load                      

                        

                        #region Check5: 5.4.2: Record Surface temperature
                        QITestResult Resultdata5 = new QITestResult("5.4.2: Record Surface temperature", 7);

                        // Ambient must be 22–25 inclusive for the surface result to count. Outside
                        // that range the result is Aborted, whatever the coil reading.
                        if (lastAmbTemp >= 22 && lastAmbTemp <= 25)
                        {
                            // The coil-to-ambient difference must stay under 12. For example,
                            // ambient 23 with coil 34.5 gives 11.5 and passes, while coil 35 gives
                            // exactly 12 and fails.
                            if (Math.Abs(lastCoiltemp - lastAmbTemp) < 12)
                            {
                                Resultdata5.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                Resultdata5.UpdateTestResult(TestResult.FAIL);
                            }
                            
                            Resultdata5.UpdateTestDesc("Measured Ambient temperature is  :" + lastAmbTemp.ToString("##.##") + " deg.", -1);
                            Resultdata5.UpdateTestDesc("Measured Coil temperature is  :" + lastCoiltemp.ToString("##.##") + " deg.", -1);
                        }
                        else
                        {
                            Resultdata5.UpdateTestResult(TestResult.Aborted);
                            
                            Resultdata5.UpdateTestDesc("Ambient temperature is not in limits [22deg ~ 25 deg].please make the setup with Ambient temperature 22~25 degs.", -1);
                            
                            Resultdata5.UpdateTestDesc("Measured Ambient temperature is  :" + lastAmbTemp.ToString("##.##") + " deg.", -1);
                            Resultdata5.UpdateTestDesc("Measured Coil temperature is  :" + lastCoiltemp.ToString("##.##") + " deg.", -1);

                        }
                        // The ambient measurement is recorded in every branch of this check,
                        // including Aborted.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Ambient temperature", "", lastAmbTemp.ToString(), Measurement_Unit.Celsius, "None"));
                        qITest.AddTest(Resultdata5);
                        #endregion Check5: 5.4.2: Record Surface temperature

                        #endregion checks
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.Aborted);
                        qITest.UpdateTestDesc("BSUT failed to maintain Power Transfer phase for 1 hour, verify setup and re-run", -1);
                    }
                    
                }
                else{
                    // Reached only when the instance helper list is empty, which the one-argument
                    // ValidateTest already handles on its own.
                    qITest.UpdateTestResult(TestResult.Aborted);
                    qITest.UpdateTestDesc("Tester unable to run the test case, verify setup and re-run", -1);
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged with the test id and swallowed, so no sub-result is added
                // for the check that threw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ALL, testCase.TestId + " ValidateTest()" + exp);
            }
            return res;
        }

        /// <summary>
        /// Builds the ordered status steps that waitforvalidMsgsThermalTest watches during the
        /// transfer. First comes a Control_Error message confirming communication, then three
        /// system-error entries for the 16, 8 and 3.5 Ω loads, numbered 1 to 4 in the order added.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> statusMessageElement_list = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Control_Error, false, 1);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElement_list.Add(statusMessageElement);
            StatusMessageElement statusMessageElement_2 = new StatusMessageElement(MsgType.QMN_EPT_SYSTEM_ERROR, true, 2);
            // The 16, 8 and 3.5 Ω values set on these elements match the resistances that the load
            // checks later look up with GetloadMessage.
            statusMessageElement_2.EloadinOhms = 16;
            statusMessageElement_2.strReceivedExpData = "Tester draws Load of 16 ohms.";
            statusMessageElement_list.Add(statusMessageElement_2);
            StatusMessageElement statusMessageElement_3 = new StatusMessageElement(MsgType.QMN_EPT_SYSTEM_ERROR, true, 3);
            statusMessageElement_3.EloadinOhms = 8;
            statusMessageElement_3.strReceivedExpData = "Tester draws Load of 8 ohms.";
            statusMessageElement_list.Add(statusMessageElement_3);
            StatusMessageElement statusMessageElement_4 = new StatusMessageElement(MsgType.QMN_EPT_SYSTEM_ERROR, true, 4);
            statusMessageElement_4.EloadinOhms = 3.5;
            statusMessageElement_4.strReceivedExpData = "Tester draws Load of 3.5 ohms, Monitor power signal and temperature for 1 hour.";
            statusMessageElement_list.Add(statusMessageElement_4);
            return new StatusMessage(statusMessageElement_list, 4);
        }



    }
}
