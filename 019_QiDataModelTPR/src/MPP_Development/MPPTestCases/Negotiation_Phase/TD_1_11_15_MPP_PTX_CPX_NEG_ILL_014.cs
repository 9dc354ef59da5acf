/*
 * Checks that the transmitter under test shuts down quickly after the tester sends an illegal
 * packet during negotiation, then pings again. ExecuteTestcase sets up the tester with a six-byte
 * contract, prompts the operator twice and waits for messages. It stores one capture in
 * qIvalidationhelpers. ValidateTest grades only the first capture through ValidateSubtest, or
 * marks the test INCONCLUSIVE when none was stored. ValidateSubtest takes the illegal packet
 * directly from the negotiation phase, times the next shutdown against it, and adds each subtest
 * result to the test's result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataModelTPR;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_014 :iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Set from outside through testCase before ExecuteTestcase or ValidateTest. Both read
        /// TestId, m_IsSelected and TestResultObject from it.
        /// </summary>
        private TestCaseDetails testObj = null;

        #region Properties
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
        #endregion

        /// <summary>
        /// Capture list filled by ExecuteTestcase and read by ValidateTest. Only the first entry is
        /// ever graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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
        /// Gets the tester communication object and starts with an empty, non-null capture list for
        /// the Count check in ValidateTest.
        /// </summary>
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_014()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool Status = false;
            ObjComm.Start_Service(testCase.TestId);

            // When the test is not selected, nothing is captured and ValidateTest reports
            // INCONCLUSIVE. The service is still started and stopped.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region Test Procedure
                CoilType exectestCoil = CoilType.SPECIAL_AD_PTU_2;

                ///Step1: Set parameters for TestCase : TD_1_11_15, with the below contract
                // PS_Hold_Off= 2200ms, ReneType=2ms, 32W SRQ,FRQ, 16 53.33kbps
                List<byte> Contract = new List<byte>() { 88, 32, 16, 16, 16, 16 };
                // The tester is configured with the coil, the negotiation phase and the contract
                // bytes above before the operator prompts that follow.
                ObjComm.startTestCase_MPP(11, exectestCoil, MPP_TestCase_Phase.Negotiation_Phase, true, true, Contract);

                //Step2: Prompt user to make Tx Test Mode equipment available and press any key
                ObjComm.Pol_UserInteractions(TestAction.PTX_Available, CoilType.PRU0, true, true);

                //Step3: Prompt user to place powerlink 1.0 PTx in test mode and confirm
                ObjComm.Pol_UserInteractions(TestAction.PowerLink1_Test_Mode, exectestCoil, true, true);

                // The capture is read only after this wait on the tester, so ValidateSubtest
                // grades the messages available at that point.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);

                //capture updated message lis
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP, exectestCoil));
                #endregion  
            }

            ObjComm.Stop_Service(testCase.TestId);

            return Status;
        }

        /// <summary>
        /// updates each subtest result to its corresponding test object
        /// </summary>
        public bool ValidateTest()
        {
            bool Status = false;
           
            // Subtests are added before the result object's own TestResult is passed back to
            // UpdateTestResult. An empty capture list gives INCONCLUSIVE with a setup hint.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(((testCase.TestResultObject.TestResult)));
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return Status;
        }

        /// <summary>
        /// Validates indivdual subtest
        /// </summary>
        /// <param name="testobj">testobject</param>
        /// <param name="QIPktData">raw testdata</param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool Status = false;

            ///TestCase :TD_1_11_15 : TestObjects
            QITestResult testcase1 = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 1);
            QITestResult testcase2 = new QITestResult("TD_1_11_15 : Verify illegal packet", 2);           
            QITestResult testcase3 = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 3);                        

            try
            {
                ///We need the negotiation phase and the attempt#1 of the negotiation phase as the Data Packet(0xFFFDFF) is expected to occur in the 1st attempt

                QIPhaseControl qiNeg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.PTx_SRQ_Illegal, 0);

                if (qiNeg != null)
                {
                    // testcase2 passes once the phase is found. Its mapping reports the packet's
                    // start time in milliseconds.
                    QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qiNeg, MsgType.PTx_SRQ_Illegal, 1);
                    testcase2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase2, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime, Units.MILLI));
                    testobj.AddTest(testcase2);
                       

                    // This is the first PTx_Shutdown in list order with a message index after the
                    // illegal packet. If there is none, testcase3 is INCONCLUSIVE as a missing
                    // detach.
                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.PTx_Shutdown);
                        
                    if (MsgShutdown != null)
                    {
                        // Seconds between the end of the illegal packet and the start of the
                        // shutdown. For example, 2.500 to 2.520 gives 0.020.
                        var value = (MsgShutdown.dStartTime) - (Illegal_Pkt.dStopTime);

                        // If a power-transmission phase carrying PTx_Data is present, testcase3 is
                        // INCONCLUSIVE, though the gap and both times are still mapped.
                        QIPhaseControl qiPowXferS = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.POWERTRANSMISSION, 0, 0, MsgType.PTx_Data, 0);
                        if (qiPowXferS == null)
                        {
                            if (MsgShutdown.msgType == MsgType.PTx_Shutdown)
                            {
                                // A later Digital Ping Response shows the transmitter pinging
                                // again after the shutdown.
                                QIMsg MsgNxtply = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.PTx_Digital_Ping_Response);
                                // Both conditions must hold for PASS: 0 < value <= 0.028 and a
                                // later ping response. A gap of 0.020 with no ping fails with the
                                // re-ping text, and 0.035 fails without a description.
                                if (value > 0 && value <= 0.028 && MsgNxtply != null)
                                    testcase3.UpdateTestResult(TestResult.PASS);
                                else if(value > 0 && value <= 0.028 && MsgNxtply == null)
                                {
                                    testcase3.UpdateTestResult(TestResult.FAIL);
                                    testcase3.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");

                                }
                                else
                                    testcase3.UpdateTestResult(TestResult.FAIL);


                                // The gap is recorded against the illegal packet's global index,
                                // from its stop time to the shutdown's start time, formatted in
                                // seconds.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase3, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(value, Units.SECONDS));
                            }
                            else
                            {
                                testcase3.UpdateTestResult(TestResult.FAIL);
                                testcase3.UpdateTestDesc("BSUT failed to remove Power Signal");
                            }
                            testobj.AddTest(testcase3);
                        }
                        else
                        {
                            testcase3.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testcase3.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase3, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(value, Units.SECONDS));
                            testobj.AddTest(testcase3);
                        }
                    }                       
                    else
                    {
                        testcase3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testcase3.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                        testobj.AddTest(testcase3);
                    }                        
                }
                else
                {
                    testcase1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testcase1.UpdateTestDesc("Negotiation phase was not found, verify & rerun");
                    testobj.AddTest(testcase1);
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed. Results already added to
                // testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return Status;

        }
    }
}
