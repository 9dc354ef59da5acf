/*
 * Validates the 128 kHz digital ping from one captured MPP run. ExecuteTestcase starts the shared
 * tester service, runs the capture and stores its messages as a QIvalidationhelper, and
 * ValidateTest passes that first capture to ValidateSubtest. ValidateSubtest locates the ping
 * phase and its CPOP packet, then checks the operating frequency reported before that packet. It
 * then averages the Rectified_Voltage channel of the real-time data manager around that ping and
 * across all earlier pings. The voltage checks run only after the frequency check passes. Results
 * go on the result objects, and every returned bool stays false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;


namespace QiDataModelTPR.MPPTestCases.Digital_Ping
{
    public class TD_1_7_1_MPP_PTX_POW_Digital_Ping_128kHz : iTestCase
    {
        /// <summary>
        /// Shared tester connection, taken from QI_TesterCommCfg.GetTesterCommCfgObject in the
        /// constructor. Execution, packet lookup and result mapping all use it.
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

        /// <summary>
        /// Captures made by ExecuteTestcase. ValidateTest only reads element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers 
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_1_7_1_MPP_PTX_POW_Digital_Ping_128kHz()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// Executes the TD_1_7_1_MPP_PTX_POW_Digital_Ping_128kHz
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started and stopped whether or not the test is selected. An
            // unselected test adds no capture.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.TPC;
                // The capture runs on the TPC coil, although the setup prompt below names the TIP
                // coil.
                ObjComm.startTestCase_MPP(1, coilType);
                ObjComm.Pol_UserInteractions(TestAction.VERIFY_TEST_SETUP, CoilType.TIP, true);
                ObjComm.Pol_UserInteractions(TestAction.CapturingMsg, coilType, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_ReportedGeneral_CommunicationProtocol, coilType));
                
            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return result;
        }

        /// <summary>
        /// Validates the captured test results
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool result = false;
            // An empty list means the test was unselected or never executed. That case is reported
            // as a procedure error on the whole test case.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestProcedureError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return result;
        }

        /// <summary>
        /// Validates the ping phase, operating frequency and rectifier voltages
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;

            QITestResult test1 = new QITestResult("TD_1_7_1 : Verify Ping phase", 1);
            QITestResult test2 = new QITestResult("TD_1_7_1 : Verify Operating Frequency", 2);
            QITestResult test3 = new QITestResult("TD_1_7_1 : Verify peak rectifier voltage(Vrect_ping)", 3);
            QITestResult test4 = new QITestResult("TD_1_7_1 : Verify Vrect_pingX", 4);
            try
            {
                // The first PT_TaskedPing_128_KHz phase that holds a CPOP packet anchors every
                // later check. Without it, only test1 is added.
                QIPhaseControl Expectedphase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(
                    QiPktData.QIPhaseControl, Phase_Type.PT_TaskedPing_128_KHz, 0, 0, MsgType.CPOP_Mask);

                if (Expectedphase1 != null)
                {
                    // Signal_message supplies two things: the time base for the voltage window,
                    // and the message index that bounds the frequency search.
                    QIMsg Signal_message = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Expectedphase1, MsgType.CPOP_Mask, 1);
                    // Find returns the earliest 0x0FED assertion that is not described as Depth
                    // and that is indexed before the CPOP packet. The frequency judged is
                    // therefore the first one reported in the capture.
                    AssersionMsg exppkt = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 0x0FED && !x.MsgDesc.Contains("Depth")
                        && x.iMsgInd < Signal_message.iMsgInd);
                    if (exppkt != null)
                    {
                        // The frequency is rounded to one decimal before the inclusive 127.5–128.5
                        // kHz check. For example, 128.54 becomes 128.5 and passes, while 127.44
                        // becomes 127.4 and fails.
                        double fOperating_KHz = System.Math.Round(exppkt.F_operatingFreq_kHz, 1);
                        if ((fOperating_KHz >= 127.5) && (fOperating_KHz <= 128.5))
                        {
                            test2.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test2, exppkt, 
                                string.Format("Measured Operating frequency is {0}khz, Limit[127.5KHz ~ 128.5KHz].",
                                fOperating_KHz));
                            testobj.AddTest(test2);

                            // The window starts 10 ms before the CPOP packet and averages 3 ms of
                            // Rectified_Voltage. The result mapping below spans 13 ms from the
                            // same start. The bounds are strict, so exactly 4 V or 8.5 V fails.
                            double dStartTime =Signal_message.dStartTime - 0.010;
                            double vrectAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                (int)MeasurementChannels.Rectified_Voltage, dStartTime, 0.003);

                            if ((vrectAvg > 4) && (vrectAvg < 8.5))
                            {
                                test3.UpdateTestResult(TestResult.PASS);
                                testobj.AddTest(test3);
                            }
                            else
                            {
                                test3.UpdateTestResult(TestResult.FAIL);
                                testobj.AddTest(test3);
                            }

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3, 
                                Signal_message.GlobalPktIndex, dStartTime, dStartTime + 0.013,
                                "Measured Vrect_ping voltage is " + StaticHelpers.FormatVolt(vrectAvg, Units.Auto) + ", Limit[4V ~ 13V]");
                            
                            double vrect_g = 0;
                            // test4 averages every earlier ping phase. The end bound is the index
                            // of the PT_TaskedPower_128_KHz phase that holds SIG_CLD, or Count - 1
                            // when there is none. Only ping phases strictly below that bound are
                            // sampled.
                            QIPhaseControl vrect_Sequnce = ObjComm.obj_MPPhelper.GetExpectedQIphase(
                                 QiPktData.QIPhaseControl, Phase_Type.PT_TaskedPower_128_KHz, 0, 0, MsgType.SIG_CLD);
                            int index = vrect_Sequnce != null ? vrect_Sequnce.index : QiPktData.QIPhaseControl.Count - 1;
                            // Example: ping phases at indexes 0, 2 and 4, with the power phase at
                            // 5, give three samples. With no power phase among six phases, the
                            // bound is 5, so a ping phase at index 5 is left out.
                            List<QIPhaseControl> Expectedphase3 = QiPktData.QIPhaseControl.FindAll(
                                x => x.PhaseType == Phase_Type.PT_TaskedPing_128_KHz && x.index < index);
                            int cnt = 0;
                            foreach (var item in Expectedphase3)
                            {
                                // Each ping phase is sampled 10 ms after its own CPOP packet.
                                vrect_g += FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(item, MsgType.CPOP_Mask, 1).dStartTime + 0.010, 0.003);
                                cnt++;
                            }
                            // With no earlier ping phase, cnt is 0 and 0.0 / 0 gives NaN. Both
                            // comparisons below are then false, and test4 is a FAIL.
                            vrect_g = vrect_g / cnt;
                            // Strict 4–13 V bounds apply to the averaged value: samples of 5, 6
                            // and 7 V average to 6 V and pass.
                            if ((vrect_g > 4) && (vrect_g < 13))
                                test4.UpdateTestResult(TestResult.PASS);
                            else
                                test4.UpdateTestResult(TestResult.FAIL);
                            test4.UpdateTestDesc("Measured Vrect_PingX is " + StaticHelpers.FormatVolt(vrect_g, Units.Auto) + " ");
                            testobj.AddTest(test4);
                        }
                        else
                        {
                            // An out-of-range frequency stops validation here, so test3 and test4
                            // are never added.
                            test2.UpdateTestResult(TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test2, exppkt, string.Format(
                                "Measured operating frequency is not in expected Range {0}kHz expected Limit[127.5KHz ~ 128.5KHz].",fOperating_KHz));
                            testobj.AddTest(test2);
                        }
                    }
                    else
                    {
                        // Reached when no qualifying 0x0FED assertion precedes the CPOP packet.
                        test2.UpdateTestResult(TestResult.TestProcedureError);
                        test2.UpdateTestDesc("Frequency data not found, verify the setup & rerun");
                        testobj.AddTest(test2);
                    }
                }
                else
                {
                    test1.UpdateTestResult(TestResult.TestProcedureError);
                    test1.UpdateTestDesc("Ping phase is not found, verify setup and rerun");
                    testobj.AddTest(test1);
                }
                    
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id. Tests already added to testobj stay
                // there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }

            return result;
        }

        
        
    }
}
