/*
 * Runs an MPP negotiation-phase compliance case in which the tester injects an illegal packet,
 * then checks how the transmitter reacts. ExecuteTestcase opens the tester service, configures the
 * case with the injected bytes, sends the ready and start interactions, waits for traffic and
 * keeps the capture as one validation helper. ValidateTest needs that helper to exist and grades
 * only the first one through ValidateSubtest. ValidateSubtest first confirms the illegal packet
 * appears in a negotiation phase. It then measures the time to the following shutdown message and
 * looks for a later digital ping, adding each outcome as a child of the case result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Keeps the tester connection, the case details and the captures alive between the execute
    /// call and the validate call.
    /// </summary>
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_008 : iTestCase
    {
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
        /// Filled by ExecuteTestcase; ValidateTest reads only element 0 and reports Error when the
        /// list is empty.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_008()
        {
            // Execution and validation share this factory-supplied tester object unless ObjComm is
            // reassigned.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool res = false;

            // Start_Service and Stop_Service run whether or not the case is selected; only the
            // capture depends on the selection flag.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType em_PortType = CoilType.MPP_Communications;
                // Passed unchanged as the case parameters; ValidateSubtest looks for
                // MSG_ID_ILLEGAL_PKT_26, so the injected bytes and that searched type need to
                // change together.
                List<byte> s_param = new List<byte>();
                s_param.Add(0x26);//Illegal Packet
                s_param.Add(0x00);
                // The setup must precede the two interactions below, and the wait only starts
                // after the case has been started.
                ObjComm.startTestCase_MPP(11, em_PortType, MPP_TestCase_Phase.QI_phase5_Neg, true, true, s_param);
                ObjComm.Pol_UserInteractions(TestAction.Convey_CLientreadytoTest_action_Pol, CoilType.Power_Rx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.StartTestCase_action, em_PortType, true, true);
                // Waits with the current update count as the starting point; the messages returned
                // next by Getupdatedmsgs form the whole capture.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Recorded as Subtest1 for the MPP communications port; repeated runs append
                // further helpers that ValidateTest does not read.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, em_PortType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            // Nothing sets this flag, so the method returns false; results are reported through
            // the result objects.
            return res;
        }

        public bool ValidateTest()
        {
            bool res = false;
            // No stored capture means there is nothing to grade, so the case gets Error and a
            // rerun message.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the parent's own current result once the child results have been
                // added.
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
        /// The packet check is always added; the timing check is added only when the packet's phase
        /// exists. Exceptions are logged with the test id and swallowed, leaving any results added
        /// before the failure in place.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool res = false;
            try
            {
                QITestResult TestResult_8 = new QITestResult("TD_1_11_15 : Verify illegal packet", 2);
                QITestResult TestResult_9 = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 3);

                // A null phase means the injected packet was not found in negotiation, handled as
                // Error on the packet check in the final else.
                var PhaseIdentification = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.MSG_ID_ILLEGAL_PKT_26, 0);
                if (PhaseIdentification != null)
                {
                    QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(PhaseIdentification, MsgType.MSG_ID_ILLEGAL_PKT_26, 1);

                    //Illegal Value observed on Message
                    TestResult_8.UpdateTestResult(TestResult.Compliant);
                    // Presence of the packet alone makes this check Compliant; its start time is
                    // shown in seconds.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_8, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime, Units.SECONDS));
                    testobj.AddTest(TestResult_8);

                    // The first shutdown with a higher iMsgInd than the packet; shutdowns recorded
                    // before it are skipped.
                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd &&
                                                    x.msgType == MsgType.MSG_ID_SHUTDOWN);
                    if (MsgShutdown != null)
                    {
                        // Seconds between the packet's stop and the shutdown's start; for example,
                        // 3.100 to 3.125 gives 0.025, inside (0, 0.028], while 3.100 to 3.130
                        // gives 0.030 and fails.
                        double terminate_time = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;

                        // If a Shutdown phase keyed by MSG_ID_POWER_TRANS_DESC is found, timing is
                        // not graded and the check is Error with the gap still mapped.
                        var Shutdownphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Shutdown, 0, 0, MsgType.MSG_ID_POWER_TRANS_DESC, 0);
                        if (Shutdownphase == null)
                        {
                            if (MsgShutdown.msgType == MsgType.MSG_ID_SHUTDOWN)
                            {
                                // Looks for a digital ping after the shutdown as the sign that
                                // detection restarts.
                                QIMsg MsgReinitiate_Detection = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd &&
                                                    x.msgType == MsgType.MSG_ID_DIGITAL_PING);
                                // In-range gap plus later ping is Compliant; in-range gap without
                                // a ping is NonCompliant with a reason; any other gap, including
                                // zero or negative, is NonCompliant without text.
                                if (terminate_time > 0 && terminate_time <= 0.028 && MsgReinitiate_Detection != null)
                                {
                                    TestResult_9.UpdateTestResult(TestResult.Compliant);
                                }
                                else if (terminate_time > 0 && terminate_time <= 0.028 && MsgReinitiate_Detection == null)
                                {
                                    TestResult_9.UpdateTestResult(TestResult.NonCompliant);
                                    TestResult_9.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach", -1);
                                }
                                else
                                {
                                    TestResult_9.UpdateTestResult(TestResult.NonCompliant);
                                }
                                // Links the timing result to the packet's global index and the
                                // stop-to-shutdown span, with the gap printed in milliseconds.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_9, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(terminate_time, Units.MilliSeconds));
                            }
                            else
                            {
                                TestResult_9.UpdateTestResult(TestResult.NonCompliant);
                                TestResult_9.UpdateTestDesc("BSUT failed to remove Power Signal", -1);

                            }
                            testobj.AddTest(TestResult_9);
                        }
                        else
                        {
                            TestResult_9.UpdateTestResult(TestResult.Error);
                            TestResult_9.UpdateTestDesc("Shutdown message not observed immediate after illegal packet", -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_9, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(terminate_time, Units.MilliSeconds));
                            testobj.AddTest(TestResult_9);
                        }
                    }
                    else
                    {
                        // No later shutdown leaves the gap unmeasured, so the timing check is
                        // recorded as Error.
                        TestResult_9.UpdateTestResult(TestResult.Error);
                        TestResult_9.UpdateTestDesc(" Detach not observed after Illegal packet, verify & rerun", -1);
                        testobj.AddTest(TestResult_9);
                    }


                }
                else
                {
                    TestResult_8.UpdateTestResult(TestResult.Error);
                    TestResult_8.UpdateTestDesc("Illegal data packet was not found, verify & rerun", -1);
                    testobj.AddTest(TestResult_8);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.RELEASE, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return res;
        }
    }
}
