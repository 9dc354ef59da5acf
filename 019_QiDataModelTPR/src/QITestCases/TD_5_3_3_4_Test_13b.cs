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
    public class TD_5_3_3_4_Test_13b : iTestCase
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
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Set through testCase before ExecuteTestcase, which reads its TestId.
        /// </summary>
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
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_5_3_3_4_Test_13b()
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
            bool func_res = false;

            //Start the service.
            ObjComm.Start_Service(testObj.TestId);

            // Same sequence as 13a apart from tester scenario 3 and the status message waited for.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // These locals are assigned but never read in this method.
                string Step1AutoText = "Monitor Picoscope application and measure Tcountlow to 50% stable value of BSUT .," + Environment.NewLine + "Update Measured values.";
                string displayAutoText = "Updated Measured Tcountlow Time";
                double Tcountlow = 0.00;
                ObjComm.WaitFor(500);

                ObjComm.StartTestCase(13, 3, CoilType.Normal_Coil);
                ObjComm.Pol_UserInteractions(TestAction.Monitor_scope, CoilType.Normal_Coil);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.pickup_coil_check, CoilType.Normal_Coil);
                // Waits for up to the three-minute delay for the configuration message listed in
                // AddStatusMsgs13b.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs13b());
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Requirement_Subtest, CoilType.Normal_Coil));
            }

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

            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult Test_Results = testCase.TestResultObject;

                /* Validate the subtest 1 */
                if (Test_Results.TestResult == TestResult.NotTested)
                {
                    Test_Results.TestResult = TestResult.NOT_EXECUTED;
                    return Function_res;
                }
                // Only the first capture is validated; the Tcountlow parameter is left at its
                // default of -1.
                ValidateSubtest3(Test_Results, qIvalidationhelpers[0]);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return Function_res;
        }
        /// <summary>
        /// This function validates the captured packets and the Tcountlow timing.
        /// 1. Get the the global packets index and started time and explicitly store in the Data base.
        /// 2.check the required messages exists or not if not exists update testresult as failed.
        /// 3.check the required fields exists or not if not exists update testresult as failed.
        /// </summary>
        /// 

        public bool ValidateSubtest3(QITestResult testobj, QIvalidationhelper QipktData, double Tcountlow = -1)
        {
            bool Function_res = false;
            QITestResult testcase_Avg_Ping_freq = new QITestResult("5.3.3.4_#13(b)(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult testcase_Preamble = new QITestResult("5.3.3.4_#13(b)(1.b) : 11 bit Preamble checking", 2);
            QITestResult testcase_signalstrength = new QITestResult("5.3.3.4_#13(b)(1.c) : Signal strength packet as first packet", 3);
            QITestResult testcase_IdPacket = new QITestResult("5.3.3.4_#13(b)(1.d) : Verifying Identification Packet", 4);
            QITestResult testcase_CNPacket = new QITestResult("5.3.3.4_#13(b)(1.e) : Verifying PowerControl Holdoff time Packet", 5);
            QITestResult testcase_CFGPacket = new QITestResult("5.3.3.4_#13(b)(1.f) : Verifying Configuration Packet", 6);
            QITestResult testcase_Tstart_Configuration = new QITestResult("5.3.3.4_#13(b)(1.g) : Verify Time Tstart", 7);
            QITestResult testcase_Tcountlow = new QITestResult("5.3.3.4_#13(b)(3) : Verify time T_Packettiming", 8);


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

            QIPhaseControl DigitalPingPhase3 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.BSUT_Tx_Power, 0, 3);
            if (DigitalPingPhase3 != null)
            {
                DigitalPingPhase3 = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.DigitalPing, DigitalPingPhase3.index);
                Sspacket = m_ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase3, MsgType.Signal_Strength);
                m_ObjComm.objhelper.ValidatepingPhase(testcase_Avg_Ping_freq, DigitalPingPhase3, 40);
                testobj.AddTest(testcase_Avg_Ping_freq);

               var tmp = ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase3, MsgType.SSHeader);
               if (tmp != null)
               {
                   ModuleHelperTPR.Map_TestResult_Index_Timing(testcase_signalstrength, tmp.GlobalPktIndex, tmp.dStartTime, tmp.dStopTime);
                   testcase_signalstrength.UpdateTestResult(TestResult.PASS);
               }
               else
               {
                   testcase_signalstrength.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                   testcase_signalstrength.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
               }


                ////get identification packet phase.
               DigitalPingPhase3 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.BSUT_Tx_Power, DigitalPingPhase3.index, 0);
               ID_1ST_Packet = m_ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase3, MsgType.IDHeader);
                cfg_1st_Packet = m_ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase3, MsgType.Configuration_0H);
                //update control packet.
                CTL_Packet = m_ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase3, MsgType.ControlHeader);


                m_ObjComm.objhelper.ValidatePreamble(testcase_Preamble, DigitalPingPhase3, 11);
                testobj.AddTest(testcase_Preamble);
                testobj.AddTest(testcase_signalstrength);




                ///MEASURE THE TSTART THE IDENTIFICATION PACKET IS OBSERVED AT BEGENING OF EVERY START OF AC SIGNAL AND CONDTINUES
                ///for 15 ms.

                /* Validate test for ID Packet fields */
               m_ObjComm.objhelper.VerifyIdentificationPacket(testcase_IdPacket, ID_1ST_Packet, BSUTType.WPC);
             
                // The expected hold-off is 100 ms and the expected configuration count is 0,
                // matching what this scenario has the tester send.
                m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(testcase_CNPacket,CTL_Packet, 100);
                m_ObjComm.objhelper.VerifyConfigurationPacket(testcase_CFGPacket,cfg_1st_Packet, 0);
               
                testobj.AddTest(testcase_IdPacket);
                testobj.AddTest(testcase_CNPacket);
                testobj.AddTest(testcase_CFGPacket);


                //////////update the Tstart time.
                if (ID_1ST_Packet != null && tmp != null)
                {
                  // Measured from the end of the signal strength packet to the start of the
                  // identification header; for example, a stop at 1.000 s and a header at 1.015 s
                  // give 0.015 s, which passes.
                  double T_start = ID_1ST_Packet.dStartheaderTime - tmp.dStopTime;

                  // Both bounds are inclusive. Out of range is marked CommunicationError, not
                  // Failed.
                  if (T_start < (0.01475) || T_start > (0.01525))
                  {
                      testcase_Tstart_Configuration.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                  }
                  else
                      testcase_Tstart_Configuration.UpdateTestResult(TestResult.PASS);
                  testcase_Tstart_Configuration.UpdateTestDesc("Measured T_start between Signal Strength to Configuration packet is :" + (StaticHelpers.FormatTime(T_start, Units.SECONDS)) + " Limit [14.75ms ~ 15.25ms]");

                  ModuleHelperTPR.Map_TestResult_Index_Timing(testcase_Tstart_Configuration, tmp.GlobalPktIndex, tmp.dStopTime, ID_1ST_Packet.dStartheaderTime);
                  testobj.AddTest(testcase_Tstart_Configuration);
                }
                else
                {
                    testcase_Tstart_Configuration.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                    testcase_Tstart_Configuration.UpdateTestDesc("TPR unable to send Identification or configuration packet, verify setup and re-run again.");
                    testobj.AddTest(testcase_Tstart_Configuration);
                }

                /*
                 * validate count low.
                 * find the 50 percentage of total Ping duration
                 * this phase contains 
                 * start bits | Preamble bits | Signal strength packets | idenitification packet | configuration packet exchange and 
                 * at the last end of AC signal.
                 * here phase is fixed 50% higher value is sent and retrived in tthe phase.
                 */
                DigitalPingPhase3 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.BSUT_Power_Removed, DigitalPingPhase3.index, 0);
                if (DigitalPingPhase3 == null)
                {
                    testcase_Tcountlow.UpdateTestResult(TestResult.FAIL);
                    testcase_Tcountlow.UpdateTestDesc("BSUT could not terminate power.");
                    testobj.AddTest(testcase_Tcountlow);
                }
                else
                {
                    AcEnd_Packet = ObjComm.objhelper.GetExpectedPacketfromPhase(DigitalPingPhase3, MsgType.ACSignalEnd);
                    if (Sspacket == null || AcEnd_Packet == null)
                    {
                        testcase_Tcountlow.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                        testcase_Tcountlow.UpdateTestDesc("Could not capture Signal Strength or AC signal end, verify setup and re-run.");
                        testobj.AddTest(testcase_Tcountlow);
                        return Function_res;
                    }
                    // Sspacket and AcEnd_Packet are known to be present below.
                    double time_percent = ObjComm.objhelper.Get50perStabletime(Sspacket, AcEnd_Packet, false, false);

                    // 0.201 passes and 0.239 fails; this window is narrower than the 149 ms lower
                    // limit in 13a.
                    if (time_percent >= 0.201 && time_percent < 0.239)
                        testcase_Tcountlow.UpdateTestResult(TestResult.PASS);
                    else
                        testcase_Tcountlow.UpdateTestResult(TestResult.FAIL);

                    testcase_Tcountlow.UpdateTestDesc(" Time interval (Tcountlow) of AC signal is " + (StaticHelpers.FormatTime(time_percent, Units.SECONDS)) + "Limit [201ms ~ 239ms]");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testcase_Tcountlow, Sspacket.GlobalPktIndex, Sspacket.dStartTime, AcEnd_Packet.dStopTime);
                    //also add the tcountlow in the db as measured value.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tcountlow", Sspacket.dStartTime.ToString(), time_percent.ToString(), Measurement_Unit.Second, "None"));
                    testobj.AddTest(testcase_Tcountlow);
                }

            }
            else
            {
                //Digital ping phase is null
                /* 
                 * This case should not happen , move the strategy to get expected phase : mark as comm error.
                 * Identification phase is not available
                 */

                testcase_Avg_Ping_freq.UpdateTestResult(TestResult.COMMUNICATION_ERROR);
                testcase_Avg_Ping_freq.UpdateTestDesc("BSUT could not enter into Identificaiton and Configuration Phase, verify setup and re-run");
                testobj.AddTest(testcase_Avg_Ping_freq);
                return Function_res;
            }
            return Function_res;
        }




        /// <summary>
        /// Waits only for a configuration message; the text says its count field is 0.
        /// </summary>
        public StatusMessage AddStatusMsgs13b()
        {
            List<StatusMessageElement> Msglist = new List<StatusMessageElement>();
            StatusMessageElement Msg = new StatusMessageElement(MsgType.Configuration_0H, false);
            Msg.strReceivedExpData = "Tester sent Configuration message with count field 0.";
            Msg.strNotreceivedExpData = "Tester yet to send Configuration message, please adjust the coil !";
            Msglist.Add(Msg);
            return new StatusMessage(Msglist);
        }
    }
}
