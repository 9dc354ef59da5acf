/*
 * Validates the 360 kHz digital ping from one captured MPP run. ExecuteTestcase starts the shared
 * tester service, captures messages and stores them as a QIvalidationhelper, and ValidateTest
 * hands the first capture to ValidateSubtest. ValidateSubtest first requires a PT_InpowerTisk
 * phase that holds a DYNADOPF packet, and uses that phase's index to locate a ping phase with a
 * CPOP packet. It then checks the latest operating frequency reported before that packet and the
 * average rectified voltage just before it. Each check runs only when the previous one passes, and
 * each returned bool stays false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;


namespace QiDataModelTPR.MPPTestCases.Digital_Ping
{
    public class TD_1_7_2_MPP_PTX_POW_Digital_Ping_360kHz : iTestCase
    {
        /// <summary>
        /// Shared tester connection from QI_TesterCommCfg.GetTesterCommCfgObject. Capture, packet
        /// lookup and result mapping all go through it.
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
        /// Captures made by ExecuteTestcase. Only element 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers 
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_1_7_2_MPP_PTX_POW_Digital_Ping_360kHz()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        /// <summary>
        /// Executes the TD_1_7_2_MPP_PTX_POW_Digital_Ping_360kHz
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The service is cycled even when the test is not selected. In that case no capture is
            // stored, and validation reports a procedure error.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.TPC;
                // The capture starts with 2 as the first argument and no start phase. The setup
                // prompt names the TIP coil, while the capture uses TPC.
                ObjComm.startTestCase_MPP(2, coilType);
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

            // An empty list means the test was unselected or never executed.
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
        /// Validates TD_1_7_2_MPP_PTX_POW_Digital_Ping_360kHz.
        /// </summary>
        /// <param name="testobj">The test result object.</param>
        /// <param name="QiPktData">The qi packet data.</param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            QITestResult test1 = new QITestResult("TD_1_7_2 : Verify Ping phase", 1);
            QITestResult test2 = new QITestResult("TD_1_7_2 : Verify Operating Frequency before 10ms", 2);
            QITestResult test3 = new QITestResult("TD_1_7_2 : Verify peak rectifier voltage(Vrect_ping360)", 3);
            try
            {
                // Without this in-power phase, validation ends with only test1, as a procedure
                // error.
                QIPhaseControl Expectedphase2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(
                    QiPktData.QIPhaseControl, Phase_Type.PT_InpowerTisk, 0, 0, MsgType.DYNADOPF_Mask);

                if (Expectedphase2 != null)
                {
                    // Passes the in-power phase's index where the other phase searches here pass
                    // 0. The ping phase found is therefore tied to that phase's position in the
                    // capture.
                    QIPhaseControl Expectedphase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(
                    QiPktData.QIPhaseControl, Phase_Type.PT_TaskedPing_128_KHz, Expectedphase2.index, 0, MsgType.CPOP_Mask);
                    if (Expectedphase1 != null)
                    {
                        QIMsg Signal_message = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Expectedphase1, MsgType.CPOP_Mask, 1);

                        // FindLast takes the most recent 0x0FED assertion before the CPOP packet,
                        // skipping entries described as Depth. The frequency judged is the last
                        // one reported before the ping.
                        AssersionMsg exppkt = QiPktData.FWassersionMsgs.FindLast(x => (int)x.msgType == 0x0FED && !x.MsgDesc.Contains("Depth")
                            && x.iMsgInd < Signal_message.iMsgInd);

                        if (exppkt != null)
                        {
                            // The frequency is rounded to two decimals and checked against 360 kHz
                            // ± 0.54 kHz (±0.15 %), bounds included. For example, 360.544 rounds
                            // to 360.54 and passes, while 360.546 rounds to 360.55 and fails.
                            double fOperating_khz = System.Math.Round(exppkt.F_operatingFreq_kHz, 2);
                            if ((fOperating_khz >= 359.46) && (fOperating_khz <= 360.54))
                            {
                                test2.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test2, exppkt, 
                                    string.Format("Measured Operating frequency is {0}khz, Limit[359.46KHz ~ 360.54KHz].", fOperating_khz));
                                testobj.AddTest(test2);

                                // Averages 3 ms of Rectified_Voltage starting 10 ms before the
                                // CPOP packet. A pass needs a value strictly between 7 V and 13 V,
                                // and the mapped window spans 13 ms from that start.
                                double dStartTime = Signal_message.dStartTime - 0.010;
                                double vrectAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                    (int)MeasurementChannels.Rectified_Voltage, dStartTime , 0.003);

                                if ((vrectAvg > 7) && (vrectAvg < 13))
                                    test3.UpdateTestResult(TestResult.PASS);
                                else
                                    test3.UpdateTestResult(TestResult.FAIL);

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3, 
                                    Signal_message.GlobalPktIndex, dStartTime, dStartTime + 0.013,
                                    "Measured Vrect_ping voltage is " + StaticHelpers.FormatVolt(vrectAvg, Units.Auto) + ", Limit[4V ~ 13V]");
                                testobj.AddTest(test3);
                            }
                            else
                            {
                                // On an out-of-range frequency, test3 is not added.
                                test2.UpdateTestResult(TestResult.FAIL);
                                test2.UpdateTestDesc(string.Format(
                                    "Fop range is not in expected Range {0}khz expected Limit[359.46KHz ~ 360.54KHz].", fOperating_khz));
                                testobj.AddTest(test2);
                            }
                        }
                        else
                        {
                            // No qualifying frequency assertion precedes the CPOP packet.
                            test2.UpdateTestResult(TestResult.TestProcedureError);
                            test2.UpdateTestDesc("Fop packet was not found, verify & rerun ");
                            testobj.AddTest(test2);
                        }
                    }
                    else
                    {
                        test1.UpdateTestResult(TestResult.TestProcedureError);
                        test1.UpdateTestDesc(" 360KHz Ping phase is Missing, verify setup and rerun");
                        testobj.AddTest(test1);
                    }
                        
                }
                else
                {
                    test1.UpdateTestResult(TestResult.TestProcedureError);
                    test1.UpdateTestDesc("128Khz Sequence PT phase was not found, verify setup and rerun");
                    testobj.AddTest(test1);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Tests already added stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }



            return result;
        }

        
        
    }

}
