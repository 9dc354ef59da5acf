/*
 * Runs one MPP negotiation-phase compliance case in which the tester injects an illegal packet,
 * then grades the recorded traffic. ExecuteTestcase starts the tester service, sends the case
 * setup with the injected packet bytes, steps through two user interactions, waits for messages
 * and stores the capture as one validation helper. It must run before ValidateTest, which reads
 * only the first stored helper. ValidateSubtest finds the illegal packet inside a negotiation
 * phase and records that it was seen. It then times the gap from the end of that packet to the
 * next shutdown message and checks for a digital ping after the shutdown, adding each verdict to
 * the case's result object as a child result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Holds the tester connection, the case details and the captured message sets between the
    /// execute and validate calls.
    /// </summary>
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_007 : iTestCase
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
        /// Starts empty; ExecuteTestcase appends one helper per selected run, and ValidateTest
        /// treats an empty list as a failed capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_007()
        {
            // The tester object comes from the factory at construction, so execution and
            // validation go through the same object unless the ObjComm setter replaces it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool res = false;

            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes the service but stores no capture.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType em_PortType = CoilType.MPP_Communications;
                // These bytes go to startTestCase_MPP unchanged; ValidateSubtest later searches
                // the capture for MSG_ID_ILLEGAL_PKT_38, so a change here has to be matched by the
                // type searched there.
                List<byte> s_param = new List<byte>();
                s_param.Add(0x38);//Illegal Packet
                s_param.Add(0x00);
                // Order matters: the case is configured first, then the receiver side is told the
                // client is ready, then the case is started, and only then does the wait for
                // messages begin.
                ObjComm.startTestCase_MPP(11, em_PortType, MPP_TestCase_Phase.QI_phase5_Neg, true, true, s_param);
                ObjComm.Pol_UserInteractions(TestAction.Convey_CLientreadytoTest_action_Pol, CoilType.Power_Rx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.StartTestCase_action, em_PortType, true, true);
                // Blocks in waitforvalidMsgs with the current update count and an empty status
                // message; whatever Getupdatedmsgs returns afterwards is all that validation sees.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Stored as Subtest1 for the MPP communications port; ValidateTest reads index 0
                // only, so a second run on the same object adds a helper that is never graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, em_PortType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            // The flag is not set anywhere here, so callers get false; the outcome lives in the
            // result objects.
            return res;
        }

        public bool ValidateTest()
        {
            bool res = false;
            // An empty list means no capture was stored, so the whole case is marked Error instead
            // of being validated.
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
        /// Adds the illegal-packet check first and the timing check only when the packet's phase
        /// was found. Any exception is caught and logged with the test id, so child results added
        /// before it stay and later ones are left out.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool res = false;
            try
            {
                QITestResult TestResult_6 = new QITestResult("TD_1_11_15 : Verify illegal packet", 2);
                QITestResult TestResult_7 = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 3);

                // Looks for a negotiation phase identified by the illegal packet type; null means
                // the injection was not seen in negotiation and is reported as Error on the packet
                // check.
                var PhaseIdentification = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.MSG_ID_ILLEGAL_PKT_38, 0);
                if (PhaseIdentification != null)
                {
                    QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(PhaseIdentification, MsgType.MSG_ID_ILLEGAL_PKT_38, 1);

                    //Illegal Value observed on Message
                    TestResult_6.UpdateTestResult(TestResult.Compliant);
                    // The packet check is Compliant on presence alone and is mapped to the packet,
                    // with its start time shown in seconds.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_6, Illegal_Pkt, "Tester Initiated Illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime, Units.SECONDS));
                    testobj.AddTest(TestResult_6);

                    // Takes the first shutdown whose iMsgInd is higher than the illegal packet's,
                    // so earlier shutdowns in the capture are ignored.
                    QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd &&
                                                    x.msgType == MsgType.MSG_ID_SHUTDOWN);
                    if (MsgShutdown != null)
                    {
                        // Gap in seconds from the packet's stop to the shutdown's start; for
                        // example, a stop at 1.200 and a start at 1.215 give 0.015, which lies
                        // inside the accepted range (0, 0.028].
                        double terminate_time = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;

                        // Timing is graded only when no Shutdown phase keyed by
                        // MSG_ID_POWER_TRANS_DESC is found; if one is found, the timing check
                        // becomes Error with the measured gap still mapped.
                        var Shutdownphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Shutdown, 0, 0, MsgType.MSG_ID_POWER_TRANS_DESC, 0);
                        if (Shutdownphase == null)
                        {
                            if (MsgShutdown.msgType == MsgType.MSG_ID_SHUTDOWN)
                            {
                                // A digital ping with a higher index than the shutdown is counted
                                // as the transmitter starting detection again.
                                QIMsg MsgReinitiate_Detection = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd &&
                                                    x.msgType == MsgType.MSG_ID_DIGITAL_PING);
                                // A gap in range with a later ping is Compliant; a gap in range
                                // without one is NonCompliant with a reason; a zero, negative or
                                // larger gap, such as 0.031, is NonCompliant with no reason text.
                                if (terminate_time > 0 && terminate_time <= 0.028 && MsgReinitiate_Detection != null)
                                {
                                    TestResult_7.UpdateTestResult(TestResult.Compliant);
                                }
                                else if (terminate_time > 0 && terminate_time <= 0.028 && MsgReinitiate_Detection == null)
                                {
                                    TestResult_7.UpdateTestResult(TestResult.NonCompliant);
                                    TestResult_7.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach", -1);
                                }
                                else
                                {
                                    TestResult_7.UpdateTestResult(TestResult.NonCompliant);
                                }
                                // Maps the timing result to the packet's global index and to the
                                // span from its stop to the shutdown start, with the gap shown in
                                // milliseconds.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_7, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(terminate_time, Units.MilliSeconds));

                            }
                            else
                            {
                                TestResult_7.UpdateTestResult(TestResult.NonCompliant);
                                TestResult_7.UpdateTestDesc("BSUT failed to remove Power Signal", -1);

                            }
                            testobj.AddTest(TestResult_7);
                        }
                        else
                        {
                            TestResult_7.UpdateTestResult(TestResult.Error);
                            TestResult_7.UpdateTestDesc("Shutdown message not observed immediate after illegal packet", -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult_7, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + StaticHelpers.FormatTime(terminate_time, Units.MilliSeconds));
                            testobj.AddTest(TestResult_7);
                        }
                    }
                    else
                    {
                        // With no shutdown after the packet no gap can be measured, so the timing
                        // check is Error.
                        TestResult_7.UpdateTestResult(TestResult.Error);
                        TestResult_7.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun", -1);
                        testobj.AddTest(TestResult_7);
                    }


                }
                else
                {
                    TestResult_6.UpdateTestResult(TestResult.Error);
                    TestResult_6.UpdateTestDesc("Illegal data packet was not found, verify & rerun", -1);
                    testobj.AddTest(TestResult_6);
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
