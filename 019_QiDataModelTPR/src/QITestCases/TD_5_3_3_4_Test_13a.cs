using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Threading;
using LordeLix;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;
namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_3_4_Test_13a : iTestCase
    {
        /// <summary>
        /// The test case object pertaining to current test object.
        /// </summary>
        public TestCaseDetails testCase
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
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// Filled from the shared tester object in the constructor; the setter lets a caller swap
        /// it before ExecuteTestcase runs.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        TestCaseDetails testObj = null;
       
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
        /// <summary>
        /// Holds one entry per capture; ValidateTest reads only index 0, so any further entries are
        /// ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Every instance starts with the shared tester config and an empty capture list, so
        /// ValidateTest reports a communication error if ExecuteTestcase never added a capture.
        /// </summary>
        public TD_5_3_3_4_Test_13a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executing the test case.
        /// 2.m_ObjComm.Start_Service() will start the service and configure the native app and coil
        /// 3.m_ObjComm.StartTestCase() will start the FW decoding and check whether all the messages are decoding
        /// correctly or not.
        /// 
        /// </summary>
        public bool ExecuteTestcase()
        {
            // Always returns false; callers must read the outcome from testCase.TestResultObject,
            // not from this value.
            bool func_res = false;

            //Start the service.
            ObjComm.Start_Service(testObj.TestId);

            // An unselected test still starts and stops the service but captures nothing, which
            // leaves the capture list empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // These locals are assigned but never read in this method.
                string Step1AutoText = "Monitor Picoscope application and measure Toutofrange to 50% stable value of BSUT .," + Environment.NewLine + "Update Measured values.";
                string displayAutoText = "Updated Measured Toutofrange Time";
                double Toutofrange = 0.00;
                // Short pause so the started service is ready before the test case is sent to the
                // tester.
                ObjComm.WaitFor(500);

                // Arguments 13 and 2 select the tester scenario; 13b uses 13 and 3 for its own
                // scenario.
                ObjComm.StartTestCase(13, 2, CoilType.Normal_Coil);
                ObjComm.Pol_UserInteractions(TestAction.Monitor_scope, CoilType.Normal_Coil);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.pickup_coil_check, CoilType.Normal_Coil);
                // Blocks for up to the three-minute delay until the tester reports the Power
                // Control Hold-off message listed in AddStatusMsgs13a, or the operator skips.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs13a());
                // A skip still falls through and stores the captured messages; ValidateTest then
                // sees NotTested and marks the test NotExecuted instead of validating.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                // Stored even when nothing useful was captured, so the list count alone shows that
                // execution reached this point.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Requirement_Subtest, CoilType.Normal_Coil));
            }

            // Runs whether or not the test was selected, so every Start_Service call is paired
            // with a stop.
            ObjComm.Stop_Service(testObj.TestId);
            return func_res;
        }

        /// <summary>
        /// Validation of subtests if Messages are available.
        /// 1. Check whether the callback had recived data or not.
        /// 2.create test results for all testcases and call corresponding validation fucntion.
        /// </summary>

        public bool ValidateTest()
        {
            bool Function_res = false;

            // An empty list means ExecuteTestcase did not capture, so the whole test becomes a
            // communication error.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult Test_Results = testCase.TestResultObject;

                /* Validate the subtest 1 */
                if (Test_Results.TestResult == TestResult.NotTested)
                {
                    Test_Results.TestResult = TestResult.NOT_EXECUTED;
                    return Function_res;
                }
                // Only the first capture is validated; the Toutofrange parameter is left at its
                // default of -1.
                ValidateSubtest2(Test_Results, qIvalidationhelpers[0]);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",-1);
            }

            return Function_res;
        }
        /// <summary>
        /// This function validates the captured packets and the Toutofrange timing.
        /// 1. Get the the global packets index and started time and explicitly store in the Data base.
        /// 2.check the required messages exists or not if not exists update testresult as failed.
        /// 3.check the required fields exists or not if not exists update testresult as failed.
        /// </summary>
        /// 

        public bool ValidateSubtest2(QITestResult testobj, QIvalidationhelper QipktData, double Toutofrange = -1)
        {
            bool Function_res = false;
            QITestResult testcase_Avg_Ping_freq = new QITestResult("5.3.3.4_#13(a)(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult testcase_Preamble = new QITestResult("5.3.3.4_#13(a)(1.b) : 11 bit Preamble checking", 2);
            QITestResult testcase_signalstrength = new QITestResult("5.3.3.4_#13(a)(1.c) : Signal strength packet as first packet", 3);
            QITestResult testcase_IdPacket = new QITestResult("5.3.3.4_#13(a)(1.d) : Verifying Identification Packet", 4);
            QITestResult testcase_CNPacket = new QITestResult("5.3.3.4_#13(a)(1.e) : Verifying PowerControl Holdoff time Packet", 5);
            QITestResult testcase_CFGPacket = new QITestResult("5.3.3.4_#13(a)(1.f) : Verifying Configuration Packet", 6);
            QITestResult testcase_Tstart_Configuration = new QITestResult("5.3.3.4_#13(a)(1.g) : Verify Time Tstart", 7);
            QITestResult testcase_Toutofrange = new QITestResult("5.3.3.4_#13(a)(3) : Verify time T_Packettiming", 8);


            QIMsg Sspacket = null;
            QIMsg ID_1ST_Packet = null;
            QIMsg CTL_Packet = null;
            QIMsg cfg_1st_Packet = null;
            QIMsg AcEnd_Packet = null;


            /*Strategy to validate the subtests, 
             * 1. search the message of interest in particular QI phase if not exists create the test case for the same and mark the test as failed.
             * 2. If QI phase not exists, mark all the subtests as failed.
             * 
             */

            QIPhaseControl DigitalPingPhase1 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.BSUT_Tx_Power, 0, 3);
            if(DigitalPingPhase1 != null)
            {
                // Steps back from the power phase to the digital ping before it, because the ping
                // timing and the signal strength packet belong to that phase.
                DigitalPingPhase1 = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.DigitalPing, DigitalPingPhase1.index);
                Sspacket = m_ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.Signal_Strength);
                m_ObjComm.objhelper.ValidatepingPhase(testcase_Avg_Ping_freq, DigitalPingPhase1, 40);
                testobj.AddTest(testcase_Avg_Ping_freq);

                // The signal strength header is kept in tmp, because its times are the reference
                // for the identification packet and Tstart checks below.
                var tmp = m_ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.SSHeader);
                if (tmp != null)
                {
                    testcase_signalstrength.UpdateTestResult(TestResult.PASS);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testcase_signalstrength, tmp.GlobalPktIndex, tmp.dStartTime, tmp.dStopTime);
                }
                else
                {
                    testcase_signalstrength.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                    testcase_signalstrength.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                }

                ////get identification packet phase.
                DigitalPingPhase1 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.BSUT_Tx_Power, DigitalPingPhase1.index, 0);
                ID_1ST_Packet = m_ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.IDHeader);
                  //update cfg
                cfg_1st_Packet = m_ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.Configuration_0H);
                //update control packet.
                CTL_Packet = m_ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.ControlHeader);
            

                // The preamble is checked on the power phase, not on the ping phase.
                m_ObjComm.objhelper.ValidatePreamble(testcase_Preamble, DigitalPingPhase1, 11);
                testobj.AddTest(testcase_Preamble);
                testobj.AddTest(testcase_signalstrength);


                /* Validate test for ID Packet fields*/

              
                m_ObjComm.objhelper.VerifyIdentificationPacket(testcase_IdPacket,ID_1ST_Packet, BSUTType.WPC);

                /*Idetification packet time is 15 +- 0.25 ms.*/
                m_ObjComm.objhelper.validateTimingbetweenMsgs(testcase_IdPacket,tmp,ID_1ST_Packet, 0.015, true, 0.00025);
           
                /*Validate CN Packet */
                m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(testcase_CNPacket,CTL_Packet, 0);
                // The hold-off value checked is 0, which matches what this scenario has the tester
                // send.
                m_ObjComm.objhelper.validateTimingbetweenMsgs(testcase_CNPacket, ID_1ST_Packet,CTL_Packet, 0.015, true, 0.00025);
                /* Validate CFG Packet */
                m_ObjComm.objhelper.VerifyConfigurationPacket(testcase_CFGPacket,cfg_1st_Packet,1);
                // The configuration packet is timed from the control packet, so the expected order
                // is identification, control, then configuration.
                m_ObjComm.objhelper.validateTimingbetweenMsgs(testcase_CFGPacket, CTL_Packet,cfg_1st_Packet, 0.015, true, 0.00025);
                testobj.AddTest(testcase_IdPacket);
                testobj.AddTest(testcase_CNPacket);
                testobj.AddTest(testcase_CFGPacket);

                //////////update the Tstart time.
                m_ObjComm.objhelper.validateTimingbetweenMsgs(testcase_Tstart_Configuration, tmp,ID_1ST_Packet, 0.015,true,0.00025);
                testobj.AddTest(testcase_Tstart_Configuration);
                /*
                 * find the 50 percentage of total Ping duration
                 * this phase contains 
                 * start bits | Preamble bits | Signal strength packets | idenitification packet | configuration packet exchange and 
                 * at the last end of AC signal.
                 * here phase is fixed 50% higher value is sent and retrived in tthe phase.
                 */
                DigitalPingPhase1 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.BSUT_Power_Removed, DigitalPingPhase1.index, 0);
                // No power-removed phase after the power phase means the station kept
                // transmitting, which fails Toutofrange.
                if (DigitalPingPhase1 == null)
                {
                    testcase_Toutofrange.UpdateTestResult(TestResult.FAIL);
                    testcase_Toutofrange.UpdateTestDesc("BSUT could not terminate power.");
                    testobj.AddTest(testcase_Toutofrange);
                }
                else
                {
                    AcEnd_Packet = ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.ACSignalEnd);
                    if (Sspacket == null || AcEnd_Packet == null)
                    {
                        testcase_Toutofrange.UpdateTestResult(TestResult.FAIL);
                        testcase_Toutofrange.UpdateTestDesc("Signal Strength or AC signal end packet not found, Toutofrange could not be measured.");
                        testobj.AddTest(testcase_Toutofrange);
                        return Function_res;
                    }
                    // Measured from the signal strength packet to the end of the AC signal at its
                    // 50% level, in seconds. Sspacket and AcEnd_Packet are both present at this
                    // point.
                    double time_percent = ObjComm.objhelper.Get50perStabletime(Sspacket, AcEnd_Packet, false, false);

                    // Lower bound inclusive, upper bound exclusive: 0.149 passes and 0.239 fails.
                    if (time_percent >= 0.149 && time_percent < 0.239)
                        testcase_Toutofrange.UpdateTestResult(TestResult.PASS);
                    else
                        testcase_Toutofrange.UpdateTestResult(TestResult.FAIL);

                    testcase_Toutofrange.UpdateTestDesc(" Time interval (Toutofrange) of AC signal is " + (StaticHelpers.FormatTime(time_percent, Units.SECONDS)) + "Limit [149ms ~ 239ms]");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testcase_Toutofrange, Sspacket.GlobalPktIndex, Sspacket.dStartTime, AcEnd_Packet.dStopTime);
                    //also add the toutofrange in the db as measured value.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Toutofrange", Sspacket.dStartTime.ToString(), time_percent.ToString(), Measurement_Unit.Second, "None"));
                    testobj.AddTest(testcase_Toutofrange);
                }

            }
            else
            {
                //Digital ping phase is null
                /* 
                 * This case should not happen , move the strategy to get expected phase : mark as comm error.
                 * Identification phase is not available
                 */
                DigitalPingPhase1 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.BSUT_Tx_Power, 0, 2);
                if (DigitalPingPhase1 != null)
                {
                    DigitalPingPhase1 = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.DigitalPing, DigitalPingPhase1.index);
                    m_ObjComm.objhelper.ValidatepingPhase(testcase_Avg_Ping_freq, DigitalPingPhase1, 40);
                    testobj.AddTest(testcase_Avg_Ping_freq);

                    Sspacket = ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.Signal_Strength);
                    var tmp = ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.SSHeader);
                    if (tmp != null)
                    {
                        testcase_signalstrength.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testcase_signalstrength, tmp.GlobalPktIndex, tmp.dStartTime, tmp.dStopTime);
                    }
                    else
                    {
                        testcase_signalstrength.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                        testcase_signalstrength.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                    }

                    ////get identification packet phase.
                    DigitalPingPhase1 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.BSUT_Tx_Power, DigitalPingPhase1.index, 0);
                    // Unlike the main branch, the identification packet has no timing check
                    // against the signal strength header; only Tstart covers that interval.
                    m_ObjComm.objhelper.ValidatePreamble(testcase_Preamble, DigitalPingPhase1, 11);
                    testobj.AddTest(testcase_Preamble);

                    testobj.AddTest(testcase_signalstrength);


                    /* Validate test for ID Packet fields*/
                    ID_1ST_Packet = ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.IDHeader);
                    m_ObjComm.objhelper.VerifyIdentificationPacket(testcase_IdPacket,ID_1ST_Packet, BSUTType.WPC);

                    CTL_Packet = ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.ControlHeader);
                    m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(testcase_CNPacket, CTL_Packet, 0);
                    testobj.AddTest(testcase_IdPacket);
                    testobj.AddTest(testcase_CNPacket);

                    m_ObjComm.objhelper.validateTimingbetweenMsgs(testcase_Tstart_Configuration, tmp, ID_1ST_Packet, 0.015, true, 0.00025);
                    testobj.AddTest(testcase_Tstart_Configuration);

                    /*
                    * find the 50 percentage of total Ping duration
                    * this phase contains 
                    * start bits | Preamble bits | Signal strength packets | idenitification packet | configuration packet exchange and 
                    * at the last end of AC signal.
                    * here phase is fixed 50% higher value is sent and retrived in tthe phase.
                    */
                    DigitalPingPhase1 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.BSUT_Power_Removed, DigitalPingPhase1.index, 0);
                    if (DigitalPingPhase1 == null)
                    {
                        testcase_Toutofrange.UpdateTestResult(TestResult.FAIL);
                        testcase_Toutofrange.UpdateTestDesc("BSUT could not terminate power.");
                        testobj.AddTest(testcase_Toutofrange);
                    }
                    else
                    {
                        AcEnd_Packet = ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase1, MsgType.ACSignalEnd);
                        if (Sspacket == null || AcEnd_Packet == null)
                        {
                            testcase_Toutofrange.UpdateTestResult(TestResult.FAIL);
                            testcase_Toutofrange.UpdateTestDesc("Signal Strength or AC signal end packet not found, Toutofrange could not be measured.");
                            testobj.AddTest(testcase_Toutofrange);
                            return Function_res;
                        }
                        double time_percent = ObjComm.objhelper.Get50perStabletime(Sspacket, AcEnd_Packet, false, false);

                        if (time_percent >= 0.149 && time_percent < 0.239)
                            testcase_Toutofrange.UpdateTestResult(TestResult.PASS);
                        else
                            testcase_Toutofrange.UpdateTestResult(TestResult.FAIL);

                        testcase_Toutofrange.UpdateTestDesc(" Time interval (Toutofrange) of AC signal is " + (StaticHelpers.FormatTime(time_percent, Units.SECONDS)) + "Limit [149ms ~ 239ms]");
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Toutofrange", Sspacket.dStartTime.ToString(), time_percent.ToString(), Measurement_Unit.Second, "None"));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testcase_Toutofrange, Sspacket.GlobalPktIndex, Sspacket.dStartTime, AcEnd_Packet.dStopTime);
                        testobj.AddTest(testcase_Toutofrange);
                    }
                }            
                else
                {// Identification packet not found

                    // With no power phase found by either search, only the ping subtest is added,
                    // as a communication error; the other seven are left out of testobj.
                    testcase_Avg_Ping_freq.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                    testcase_Avg_Ping_freq.UpdateTestDesc("BSUT could not enter into Identificaiton and Configuration Phase, verify setup and re-run");
                    testobj.AddTest(testcase_Avg_Ping_freq);
                    return Function_res;
                }

            }
            return Function_res;
        }




        /// <summary>
        /// Lists the messages waitforvalidMsgs waits for; here only a control header is listed, and
        /// false is passed to the StatusMessageElement constructor.
        /// </summary>
        public StatusMessage AddStatusMsgs13a()
        {
            List<StatusMessageElement> Msglist = new List<StatusMessageElement>();
            StatusMessageElement Msg = new StatusMessageElement(MsgType.ControlHeader, false);
            Msg.strReceivedExpData = "Tester sent Power_Control_Hold_off message with value 0ms.";
            Msg.strNotreceivedExpData = "Tester yet to send Power_Control_Hold_off message, please adjust the coil !";
            Msglist.Add(Msg);
            return new StatusMessage(Msglist);
        }
    }
}
