/*
 * Runs one MPP negotiation-phase check in which the tester sends an illegal packet, then grades
 * the transmitter's shutdown and re-ping. ExecuteTestcase sets up the tester with a two-byte
 * contract and walks the operator through two prompts. It then waits for messages and stores the
 * captured set in qIvalidationhelpers. ValidateTest reads only the first stored set and passes it
 * to ValidateSubtest. ValidateSubtest finds the negotiation phase, the following ping phase, the
 * illegal packet and the next shutdown, and adds subtest results to the test's result object.
 * ExecuteTestcase must run first, because an empty capture list makes the whole test INCONCLUSIVE.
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
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_013 :iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Assigned from outside through testCase. ExecuteTestcase and ValidateTest read TestId,
        /// m_IsSelected and TestResultObject from it, so it must be set before either runs.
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
        /// Holds the captured message sets, one added by each selected ExecuteTestcase run.
        /// ValidateTest uses only element 0, so entries added by later runs are never graded.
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
        /// Starts with an empty capture list rather than null, so ValidateTest can test Count
        /// directly.
        /// </summary>
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_013()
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
            // Start_Service and Stop_Service bracket the run with the same TestId and are called
            // whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test skips the whole procedure and adds no capture, so ValidateTest
            // later reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region Test Procedure
                CoilType exectestCoil = CoilType.SPECIAL_AD_PTU_2;

                ///Step1: Set parameters for TestCase : TD_1_11_15, with the below contract
                // PS_Hold_Off= 2200ms, ReneType=2ms
                List<byte> Contract = new List<byte>() { 3, 9 };
                // Arms the tester with the coil, the negotiation phase and the contract bytes
                // before any operator prompt, so the transmitter meets this setup once it is in
                // test mode.
                ObjComm.startTestCase_MPP(11, exectestCoil, MPP_TestCase_Phase.Negotiation_Phase, true, true, Contract);

                //Step2: Prompt user to make Tx Test Mode equipment available and press any key
                ObjComm.Pol_UserInteractions(TestAction.PTX_Available, CoilType.PRU0, true, true);

                //Step3: Prompt user to place powerlink 1.0 PTx in test mode and confirm
                ObjComm.Pol_UserInteractions(TestAction.PowerLink1_Test_Mode, exectestCoil, true, true);

                // Waits on the tester for valid messages before the capture is read; the set taken
                // next is exactly what ValidateSubtest grades.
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
           
            // With at least one capture, the subtests are added first and the result object's own
            // TestResult is then written back through UpdateTestResult. With none, the test is
            // INCONCLUSIVE with a rerun hint.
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
                ///We need the negotiation phase and the attempt#1 of the negotiation phase as the Data Packet(0xFFFFFF) is expected to occur in the 1st attempt
                QIPhaseControl qiNeg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.PTx_SRQFREQ_Sel, 0);

                if (qiNeg != null)
                {
                    // The ping phase is looked up using the negotiation phase's index. The illegal
                    // packet is then taken from this ping phase, not from the negotiation phase.
                    QIPhaseControl qiPing = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, qiNeg.index, 0, MsgType.PTx_Dig_Ping, 0);

                    if (qiPing != null)
                    {
                        
                        // testcase2 passes as soon as the ping phase exists. Its mapping records
                        // the packet's start time formatted in milliseconds.
                        QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qiPing, MsgType.PTx_Dig_Ping, 1);
                        testcase2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase2, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime, Units.MILLI));
                        testobj.AddTest(testcase2);
                       

                        // List.Find returns the first message, in list order, that comes after the
                        // illegal packet and is a PTx_Shutdown, or null if there is none. Null
                        // sends testcase3 to INCONCLUSIVE as a missing detach.
                        QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.PTx_Shutdown);
                        
                        if (MsgShutdown != null)
                        {
                            // This is the gap in seconds from the end of the illegal packet to the
                            // start of the shutdown. For example, a stop time of 1.200 and a start
                            // time of 1.215 give 0.015.
                            var value = (MsgShutdown.dStartTime) - (Illegal_Pkt.dStopTime);

                            // If a power-transmission phase carrying PTx_Data is found anywhere in
                            // the capture, testcase3 becomes INCONCLUSIVE, though the measured gap
                            // is still recorded.
                            QIPhaseControl qiPowXferS = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.POWERTRANSMISSION, 0, 0, MsgType.PTx_Data, 0);
                            if (qiPowXferS == null)
                            {
                                if (MsgShutdown.msgType == MsgType.PTx_Shutdown)
                                {
                                    // A Digital Ping Response after the shutdown is taken as the
                                    // transmitter pinging again after the detach.
                                    QIMsg MsgNxtply = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.PTx_Digital_Ping_Response);
                                    // PASS needs 0 < value <= 0.028 and a later ping response. A
                                    // gap of 0.015 with a response passes, and 0.015 without one
                                    // fails with the re-ping text. A gap of 0.030, or a negative
                                    // gap, fails with no description.
                                    if (value > 0 && value <= 0.028 && MsgNxtply != null)
                                        testcase3.UpdateTestResult(TestResult.PASS);
                                    else if(value > 0 && value <= 0.028 && MsgNxtply == null)
                                    {
                                        testcase3.UpdateTestResult(TestResult.FAIL);
                                        testcase3.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");

                                    }
                                    else
                                        testcase3.UpdateTestResult(TestResult.FAIL);


                                    // The timing is mapped to the illegal packet's global index,
                                    // its stop time and the shutdown's start time whatever the
                                    // verdict, with the gap formatted in seconds.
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
                        testcase2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testcase2.UpdateTestDesc("Illegal data packet was not found, verify & rerun");
                        testobj.AddTest(testcase2);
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
                // Any exception is written to the debug logger with the test id. Subtests already
                // added stay on testobj, and the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return Status;

        }
    }
}
