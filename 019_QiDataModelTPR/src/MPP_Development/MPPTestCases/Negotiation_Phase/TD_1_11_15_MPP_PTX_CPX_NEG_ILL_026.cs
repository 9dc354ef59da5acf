/*
 * Tests the negotiation-phase illegal-packet case with a higher preferred frequency selected, and
 * grades the shutdown and re-ping that follow. ExecuteTestcase passes a two-byte contract and an
 * extra argument of 1 to startTestCase_MPP, then prompts the operator, waits and stores one
 * capture in qIvalidationhelpers. ValidateTest grades only the first capture, or marks the test
 * INCONCLUSIVE if none exists. ValidateSubtest first confirms the receiver's frequency-preference
 * request, then finds a negotiation phase holding illegal data, the next shutdown and a later ping
 * response. It adds four possible subtest results to the test's result object.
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
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_026 :iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before ExecuteTestcase or ValidateTest runs, since
        /// both read its TestId and TestResultObject.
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
        /// Filled once per selected ExecuteTestcase run and read by ValidateTest, which grades only
        /// element 0.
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
        /// The capture list starts empty and non-null, so ValidateTest can test Count directly.
        /// </summary>
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_026()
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

            // An unselected test captures nothing, so ValidateTest reports INCONCLUSIVE. The
            // service is still started and stopped.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region Test Procedure
                CoilType exectestCoil = CoilType.SPECIAL_AD_PTU_2;

                ///Step1: Set parameters for TestCase : TD_1_11_15, with the below contract
                // PS_Hold_Off= 200ms, ReneType=2ms
                List<byte> Contract = new List<byte>() { 25, 9 };
                // Unlike a plain setup call, this one passes a trailing argument of 1 after the
                // contract bytes. The coil, phase and contract are in place before the operator
                // prompts.
                ObjComm.startTestCase_MPP(11, exectestCoil, MPP_TestCase_Phase.Negotiation_Phase, true, true, Contract, 1);

                //Step2: Prompt user to make Tx Test Mode equipment available and press any key
                ObjComm.Pol_UserInteractions(TestAction.PTX_Available, CoilType.PRU0, true, true);

                //Step3: Prompt user to place powerlink 1.0 PTx in test mode and confirm
                ObjComm.Pol_UserInteractions(TestAction.PowerLink1_Test_Mode, exectestCoil, true, true);

                // The capture is read only after this wait, and it is the set ValidateSubtest
                // grades.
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
           
            // Subtests are added first, then the result object's current TestResult is passed back
            // to UpdateTestResult. An empty capture list gives INCONCLUSIVE with a setup hint.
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
            QITestResult testcase1 = new QITestResult("TD_1_11_15 : Verify PRx Requesting 360khz in SRQ/Freq sel", 1);
            QITestResult testcase2 = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 2);
            QITestResult testcase3 = new QITestResult("TD_1_11_15 : Verify illegal packet", 3);           
            QITestResult testcase4 = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 4);                        

            try
            {
                
                ///We need the negotiation phase and the attempt#1 of the negotiation phase as the Data Packet(0xFF9F69) is expected to occur in the 1st attempt
                //Check is SRQ/Freq_sel msg and validate if prefered freq is set for 360
                QIPhaseControl qiNeg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.PTx_SRQFREQ_Sel, 0);

                if (qiNeg != null)
                {
                    // Takes the matching PRx_ReqCNSUpdate message carrying the FOP_CTRL_FreqPref
                    // element, searched with the arguments 240 and -1. A null result makes
                    // testcase1 INCONCLUSIVE.
                    QIMsg SRQFreqSel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qiNeg.qIMsgs, MsgType.PRx_ReqCNSUpdate, MsgDecodedEnum.FOP_CTRL_FreqPref, 240, -1);
                    if(SRQFreqSel != null)
                    {
                        QIMsgElement PrefFreq = SRQFreqSel.iMsgElements.GetMsgElement(MsgDecodedEnum.Preferred_freq);
                        // Only a Preferred_freq value of 1 continues the check. Any other value is
                        // reported in testcase1 as the preference not being 360.
                        if (PrefFreq.ParamValue==1)
                        {

                            ///The phase checked is after Negotiatino is validated as true
                            //Check if expected data packet is FFF8FE (expected phase)
                            QIPhaseControl qiNeg360Setp = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.PTx_Illegal_Data, 0);

                            if (qiNeg360Setp != null)
                            {

                                // testcase3 passes as soon as this phase is found. Its mapping
                                // reports the packet's start time in milliseconds.
                                QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qiNeg360Setp, MsgType.PTx_Illegal_Data, 1);
                                testcase3.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase3, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime, Units.MILLI));
                                testobj.AddTest(testcase3);


                                // This is the first PTx_Shutdown in list order whose message index
                                // comes after the illegal packet. Null leaves testcase4
                                // INCONCLUSIVE as a missing detach.
                                QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.PTx_Shutdown);

                                if (MsgShutdown != null)
                                {
                                    // The shutdown start minus the illegal packet's stop time, in
                                    // seconds. For example, 0.800 to 0.812 gives 0.012.
                                    var value = (MsgShutdown.dStartTime) - (Illegal_Pkt.dStopTime);

                                    // Here the power-transmission lookup is keyed by
                                    // PTx_Illegal_Data. When such a phase exists, testcase4 is
                                    // INCONCLUSIVE but the gap is still mapped.
                                    QIPhaseControl qiPowXferS = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.POWERTRANSMISSION, 0, 0, MsgType.PTx_Illegal_Data, 0);
                                    if (qiPowXferS == null)
                                    {
                                        if (MsgShutdown != null && MsgShutdown.msgType == MsgType.PTx_Shutdown)
                                        {
                                            // A Digital Ping Response after the shutdown counts as
                                            // the transmitter pinging again.
                                            QIMsg MsgNxtply = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.PTx_Digital_Ping_Response);
                                            // PASS requires 0 < value <= 0.028 and a later ping
                                            // response, and records a re-ping description. A gap
                                            // of 0.012 without a ping fails with the re-ping text,
                                            // and 0.040 fails with no description.
                                            if (value > 0 && value <= 0.028 && MsgNxtply != null)
                                            {
                                                testcase4.UpdateTestDesc("PTX reinitiated Re_Ping after Detach");
                                                testcase4.UpdateTestResult(TestResult.PASS);
                                            }
                                            else if (value > 0 && value <= 0.028 && MsgNxtply == null)
                                            {
                                                testcase4.UpdateTestResult(TestResult.FAIL);
                                                testcase4.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");

                                            }
                                            else
                                                testcase4.UpdateTestResult(TestResult.FAIL);


                                            // The gap is mapped to the illegal packet's global
                                            // index, stop time and the shutdown's start time,
                                            // formatted in seconds, for any of the three verdicts
                                            // above.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase4, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(value, Units.SECONDS));
                                        }
                                        else
                                        {
                                            testcase4.UpdateTestResult(TestResult.FAIL);
                                            testcase4.UpdateTestDesc("BSUT failed to remove Power Signal");
                                            testobj.AddTest(testcase4);
                                        }
                                        testobj.AddTest(testcase4);
                                    }
                                    else
                                    {
                                        testcase4.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        testcase4.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testcase4, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(value, Units.SECONDS));
                                        testobj.AddTest(testcase4);
                                    }
                                }
                                else
                                {
                                    testcase4.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    testcase4.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                                    testobj.AddTest(testcase4);
                                }

                            }
                            else
                            {
                                testcase2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                testcase2.UpdateTestDesc("BSUT failed to enter 360KHZ Negotiation Phase");
                                testobj.AddTest(testcase2);
                            }
                        }
                        else
                        {
                            testcase1.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testcase1.UpdateTestDesc("Preferred frequeency not set to 360 in SRQ/Freq_sel packet");
                            testobj.AddTest(testcase1);
                        }
                        
                    }
                    else
                    {
                        testcase1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testcase1.UpdateTestDesc("SRQ/Freq_sel packet not found, verify & rerun");
                        testobj.AddTest(testcase1);
                    }                      
                }
                else
                {
                    testcase1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testcase1.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun");
                    testobj.AddTest(testcase1);
                }
                
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and not rethrown. Subtests already
                // added stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return Status;

        }
    }
}
