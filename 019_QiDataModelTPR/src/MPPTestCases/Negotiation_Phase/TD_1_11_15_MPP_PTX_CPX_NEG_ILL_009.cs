/*
 * Runs an MPP negotiation-phase compliance case in which the tester injects a multi-byte illegal
 * packet, then checks the transmitter's response in the capture. ExecuteTestcase opens the
 * service, sends the case setup with six parameter bytes, signals ready and start, waits for
 * traffic and stores one validation helper. ValidateTest grades the first stored helper through
 * ValidateSubtest. ValidateSubtest uses a two-step phase search, first a negotiation phase found
 * by ping and then, from that phase's index, the phase holding the illegal packet. Each verdict is
 * added as a child result: packet seen, negotiation entered, and shutdown timing with a digital
 * ping after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Like 007 and 008, this test locates the injected illegal packet in negotiation; here it is
    /// the 0x51 packet.
    /// </summary>
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_009 : iTestCase
    {
        /// <summary>
        /// Set by the caller before ExecuteTestcase or ValidateTest; both read TestId and
        /// TestResultObject from it.
        /// </summary>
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

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Holds one helper per selected run; an empty list makes ValidateTest report Error.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_009()
        {
            // The factory-supplied tester object is shared by execution and validation unless
            // ObjComm is replaced.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool res = false;

            // The service is opened and closed even when the case is not selected; only the
            // capture depends on the selection flag.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType em_PortType = CoilType.MPP_Communications;
                // Six bytes are passed unchanged to startTestCase_MPP; ValidateSubtest searches
                // the capture for MsgType.IllegalPktX51, so the injected packet and that type have
                // to be changed together.
                List<byte> s_param = new List<byte>();
                s_param.Add(0x51);//Illegal Packet
                s_param.Add(0x10);
                s_param.Add(0x10); 
                s_param.Add(0x10); 
                s_param.Add(0x10); 
                s_param.Add(0x10); 
                // The case must be configured before the ready and start interactions, and the
                // wait for messages follows the start.
                ObjComm.startTestCase_MPP(11, em_PortType, MPP_TestCase_Phase.QI_phase5_Neg, true, true, s_param);
                ObjComm.Pol_UserInteractions(TestAction.Convey_CLientreadytoTest_action_Pol, CoilType.Power_Rx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.StartTestCase_action, em_PortType, true, true);
                // Waits from the current update count; the messages Getupdatedmsgs returns next
                // are all that validation can inspect.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Stored as Subtest1 for the MPP communications port; only index 0 is ever graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, em_PortType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            // The flag is not set here, so the method returns false and the outcome is carried by
            // the result objects.
            return res;
        }

        public bool ValidateTest()
        {
            bool res = false;
            // An empty list means nothing was captured, so the case is set to Error with a rerun
            // message.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's current result after ValidateSubtest has added its child
                // results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return res;
        }
        /// <summary>
        /// Two nested phase lookups guard the timing check, and each failure adds an Error child.
        /// Exceptions are caught and logged with the test id, so results already added remain while
        /// the rest are skipped.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool res = false;
            try
            {
                QITestResult TestResult_10 = new QITestResult("TD_1_11_15 : Verify illegal packet", 2);
                QITestResult TestResult_11 = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 3);
                // This result is only added when the first negotiation-phase lookup fails.
                QITestResult TestResult_12 = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 1);

                // Finds a negotiation phase keyed by MSG_ID_PING; its index is the starting point
                // for the illegal-packet search below.
                var PhaseIdentification = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.MSG_ID_PING, 0);
                if (PhaseIdentification != null)
                {
                    // Search, from the negotiation phase found above, for the negotiation phase
                    // that holds the injected 0x51 illegal packet.
                    var PreviousPhaseIdentification = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, PhaseIdentification.index, 0, MsgType.IllegalPktX51, 0);
                    if (PreviousPhaseIdentification != null)
                    {
                        // The injected illegal packet is the reference for all the timing below.
                        QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(PreviousPhaseIdentification, MsgType.IllegalPktX51, 1);

                        //Illegal Value observed on Message
                        TestResult_10.UpdateTestResult(TestResult.Compliant);
                        // The packet check becomes Compliant once the packet is located, with its
                        // start time shown in seconds.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_10, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime, Units.SECONDS));
                        testobj.AddTest(TestResult_10);

                        // Picks the first shutdown with a higher iMsgInd than the illegal packet,
                        // ignoring any earlier one.
                        QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd &&
                                                        x.msgType == MsgType.MSG_ID_SHUTDOWN);
                        if (MsgShutdown != null)
                        {
                            // The time runs from the end of the illegal packet to the start of
                            // shutdown, in seconds; 0.030 s would fail.
                            double terminate_time = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;

                            // A Shutdown phase keyed by MSG_ID_POWER_TRANS_DESC sends the result
                            // to Error instead of timing grading, still mapping the measured gap.
                            var Shutdownphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Shutdown, 0, 0, MsgType.MSG_ID_POWER_TRANS_DESC, 0);
                            if (Shutdownphase == null)
                            {
                                if (MsgShutdown.msgType == MsgType.MSG_ID_SHUTDOWN)
                                {
                                    // A digital ping indexed after the shutdown is taken as the
                                    // transmitter restarting detection.
                                    QIMsg MsgReinitiate_Detection = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd &&
                                                        x.msgType == MsgType.MSG_ID_DIGITAL_PING);
                                    // For example, a gap of 0.012 s with a later ping is
                                    // Compliant; the same gap with no ping is NonCompliant with a
                                    // reason; a gap of zero or less, or above 0.028, is
                                    // NonCompliant with no text.
                                    if (terminate_time > 0 && terminate_time <= 0.028 && MsgReinitiate_Detection != null)
                                    {
                                        TestResult_11.UpdateTestResult(TestResult.Compliant);
                                    }
                                    else if (terminate_time > 0 && terminate_time <= 0.028 && MsgReinitiate_Detection == null)
                                    {
                                        TestResult_11.UpdateTestResult(TestResult.NonCompliant);
                                        TestResult_11.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach", -1);
                                    }
                                    else
                                    {
                                        TestResult_11.UpdateTestResult(TestResult.NonCompliant);
                                    }
                                    // Maps the result to the packet's global index and the
                                    // stop-to-shutdown span, printing the gap in milliseconds.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_11, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(terminate_time, Units.MilliSeconds));
                                }
                                else
                                {
                                    TestResult_11.UpdateTestResult(TestResult.NonCompliant);
                                    TestResult_11.UpdateTestDesc("BSUT failed to remove Power Signal", -1);

                                }
                                testobj.AddTest(TestResult_11);
                            }
                            else
                            {
                                // The timing check is Error here, yet still mapped so the measured
                                // gap is visible.
                                TestResult_11.UpdateTestResult(TestResult.Error);
                                TestResult_11.UpdateTestDesc("Shutdown message not observed immediate after illegal packet", -1);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_11, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(terminate_time, Units.MilliSeconds));
                                testobj.AddTest(TestResult_11);
                            }
                        }
                        else
                        {
                            // A missing shutdown is reported as an Error timing result.
                            TestResult_11.UpdateTestResult(TestResult.Error);
                            TestResult_11.UpdateTestDesc("Shutdown message not observed after illegal packet", -1);
                            testobj.AddTest(TestResult_11);
                        }
                    }

                    else
                    {
                        // No negotiation phase with the injected illegal packet was found.
                        TestResult_10.UpdateTestResult(TestResult.Error);
                        TestResult_10.UpdateTestDesc("Illegal data packet was not found, verify & rerun", -1);
                        testobj.AddTest(TestResult_10);
                    }
                }
                else
                {
                    // The failure is recorded under the negotiation-entry result rather than the
                    // packet result, although the description names the packet.
                    TestResult_12.UpdateTestResult(TestResult.Error);
                    TestResult_12.UpdateTestDesc("Illegal data packet was not found, verify & rerun", -1);
                    testobj.AddTest(TestResult_12);
                }

            }
            catch (Exception ex)
            {
                // Logs at release level with the test id and method name, and the method returns
                // normally after logging.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RELEASE, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return res;
        }
    }
}
