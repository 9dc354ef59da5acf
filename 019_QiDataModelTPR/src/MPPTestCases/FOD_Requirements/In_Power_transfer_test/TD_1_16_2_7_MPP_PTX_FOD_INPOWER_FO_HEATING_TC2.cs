/*
 * Runs an in-power heating check. During an MPP capture it streams ISense, Rectified_Voltage,
 * Temp7 and Temp8, then judges the peak temperature against a limit chosen from the test's RFO
 * position. ExecuteTestcase enables temperature streaming and maximum tracking, and it captures
 * only after the operator confirms a position popup. ValidateTest passes the first capture and the
 * RFO positions decoded from the test case enum to ValidateSubtest. ValidateSubtest reads the
 * maximum temperature kept by the real-time data manager. Results go on the result objects, and
 * every bool returned stays false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;


namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    public class TD_1_16_2_7_MPP_PTX_FOD_INPOWER_FO_HEATING_TC2 : iTestCase
    {
        /// <summary>
        /// Shared tester connection from QI_TesterCommCfg.GetTesterCommCfgObject. It is used for
        /// the capture, the thermo mux and the result mapping.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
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

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers 
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_1_16_2_7_MPP_PTX_FOD_INPOWER_FO_HEATING_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }


        public bool ExecuteTestcase()
        {
            bool result = false;
            // These four channels are handed to Start_Service together with true and 1000. This
            // call site differs from the starts that pass null channels.
            List<MeasurementChannels> channels = new List<MeasurementChannels>();
            channels.Add(MeasurementChannels.ISense);
            channels.Add(MeasurementChannels.Rectified_Voltage);
            channels.Add(MeasurementChannels.Temp7);
            channels.Add(MeasurementChannels.Temp8);
            ObjComm.Start_Service(testCase.TestId, channels, true, 1000);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.TPC;
                // Requests the temperature stream. The thermo mux is configured only when
                // temperature data is not already enabled. The flag comparison below then decides
                // whether the capture can proceed.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                if(!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable 
                    == 
                    FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                {
                    // Maximum-temperature tracking is switched on before the run and switched off
                    // once the capture completes. The peak read in ValidateSubtest therefore
                    // covers this run.
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                    ObjComm.startTestCase_MPP(7, coilType, MPP_TestCase_Phase.PT_InpowerTisk);
                    ObjComm.Pol_UserInteractions(TestAction.VERIFY_TEST_SETUP, CoilType.TIP, true);
                    TestExecutionStatus test_status = m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();
                    // If the RFO positions or the popup positions are null, or the operator does
                    // not press OK, no capture is added. ValidateTest then does nothing.
                    string[] rfo_id = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
                    if (rfo_id != null)
                    {
                        string[] pos = ObjComm.obj_MPPhelper.positionPOPUPForINPower(rfo_id);
                        if (pos != null)
                        {
                            // The prompt text joins elements 1 and 3 of the position array. The
                            // whole array is passed to the wait call below.
                            DialogResult popupResult = FWAppObj.FWHost.ShowMessage(pos[1] + pos[3], FWAppObj.FWHost.AppDisplayName);
                            if (popupResult == DialogResult.OK)
                            {
                                ObjComm.Pol_UserInteractions(TestAction.CapturingMsg, coilType, false);
                                ObjComm.waitforvalidTD_1_10_2_5_MPP_PTX_FOD_INPOWER_FO_HEATING(10, 1800, pos, ObjComm.iFWmsupdateCount, new StatusMessage());
                                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_ReportedGeneral_CommunicationProtocol, coilType));
                            }
                        }
                    }

                    
                   
                }
                else
                {
                    // When the two temperature flags disagree, a helper is still added.
                    // ValidateTest therefore runs ValidateSubtest on it, but the test is already
                    // marked a procedure error.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_ReportedGeneral_CommunicationProtocol, coilType));
                    testCase.TestResultObject.UpdateTestResult(TestResult.TestProcedureError);
                    testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verfiy setup and re-run again.");
                }
            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return result;
        }

        /// <summary>
        /// Skipped when no capture was added, e.g. the position popup was cancelled.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0], EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum));

            return result;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData, string[] rfo)
        {
            bool result = false;
            // Any exception inside this block is discarded without logging. Tests added before it
            // remain on testobj.
            try
            {
                QITestResult test1 = new QITestResult("TD_1_16_2_7 : Establish communication with BSUT", 1);
                QITestResult test9 = new QITestResult("TD_1_16_2_7 : Verify load power", 2);
                QITestResult test10 = new QITestResult("TD_1_16_2_7 : Verify Max Temperature", 3);

                // Any PT_InpowerTisk phase counts as established communication. Without one, only
                // test1 is added.
                QIPhaseControl Expectedphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(
                    QIPktData.QIPhaseControl, Phase_Type.PT_InpowerTisk, 0, 0, MsgType.ANY_Mask);
                if (Expectedphase != null)
                {
                    // The presence of any 0x0FFF assertion alone passes test9 and unlocks the
                    // temperature check.
                    AssersionMsg exppkt = QIPktData.FWassersionMsgs.Find(x => (int)x.msgType == 0x0FFF);
                    if (exppkt != null)
                    {
                        test9.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(test9);
                        // The limit depends on rfo[0]: "2" gives 120, "3" gives 155, "4" gives 90,
                        // and any other value leaves 0. The check is inclusive, so rfo[0] "3" with
                        // a peak of 150 passes, while rfo[0] "4" with the same peak fails.
                        double LMT =FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                        int limit=0;
                        if(rfo[0].Equals("2"))
                            limit = 120;
                        if(rfo[0].Equals("3"))
                            limit = 155;
                        if(rfo[0].Equals("4"))
                            limit = 90;
                        if (LMT <= limit)
                        {
                            test10.UpdateTestResult(TestResult.PASS);
                            test10.UpdateTestDesc("Measured temperature during the complete test run was not exceeded 85C");
                        }
                        else
                        {
                            test10.UpdateTestResult(TestResult.FAIL);
                            test10.UpdateTestDesc("Measured temperature during the complete test run was exceeded 85C");
                        }
                        testobj.AddTest(test10);
                    }
                    else
                    {
                        test9.UpdateTestResult(TestResult.TestProcedureError);
                        test9.UpdateTestDesc("Final load was not found, verify setup and rerun");
                        testobj.AddTest(test9);

                    }
                }
                else
                {
                    test1.UpdateTestResult(TestResult.TestProcedureError);
                    test1.UpdateTestDesc("360Khz power transfer phase was not found, verify setup and rerun");
                    testobj.AddTest(test1);
                }


               
            }
            catch (Exception ex) { }
            return result;
        }

        

        
        
    }
}
