/*
 * Runs and judges a negotiation-phase test in which the tester sends an illegal packet and the
 * device under test is expected to shut down and then ping again. ExecuteTestcase starts the
 * tester service and configures the run with a two-byte packet definition. It then scripts a coil
 * remove and add-back, waits for messages and stores the captured trace as a QIvalidationhelper.
 * ValidateTest passes the first stored helper to ValidateSubtest. That method walks the trace from
 * the negotiation phase to the illegal packet and then to the shutdown after it, attaching
 * sub-results to the result object. ExecuteTestcase must run first, because only it fills the
 * helper list.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_15_MPP_PTX_CPX_NEG_ILL_002 : iTestCase
    {
        #region Private variables
        /// <summary>
        /// Shared tester communication object, fetched in the constructor; every tester call and
        /// every MPP helper lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Traces captured by ExecuteTestcase; ValidateTest only ever reads the element at index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public properties
        /// <summary>
        /// Test case details
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Object for commuication
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// List of QIvalidation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        /// <summary>
        /// The helper list starts empty, so ValidateTest reports Undefined until ExecuteTestcase
        /// has added a trace.
        /// </summary>
        public TD_1_11_15_MPP_PTX_CPX_NEG_ILL_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool isSuccss = false;
            // The service is started before the selection check, and Stop_Service below runs
            // either way, so an unselected test opens and closes the service without capturing
            // anything.
            ObjComm.Start_Service(testCase.TestId, null, false, 0x00DF);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType sutcoilselected = CoilType.Ntf_High_Profile;
                // Packet definition handed to startTestCase_MPP together with the
                // negotiation-entry phase; its bytes are passed through unchanged.
                List<byte> illegalpktdef = new List<byte>();
                illegalpktdef.Add(0x05);
                illegalpktdef.Add(0x10);
                ObjComm.startTestCase_MPP(0x0B, sutcoilselected, MPP_TestCase_Phase.MPP_TestCase_PTx_NegEnter, true, true, illegalpktdef);
                // A remove-and-add step on the Tx_MpP_128 coil, followed by an add-back on the
                // selected coil; both run after the tester is configured and before the wait.
                ObjComm.Pol_UserInteractions(TestAction.AddRemove, CoilType.Tx_MpP_128, true, true);
                ObjComm.Pol_UserInteractions(TestAction.AddBack, sutcoilselected, true, true);
                // Waits for valid messages using the current iFWmsupdateCount and an empty
                // StatusMessage; the messages that arrive are read next through Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the captured messages with no compliance subtest and the selected coil;
                // this is the only place the helper list grows.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, sutcoilselected));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isSuccss;
        }

        public bool ValidateTest()
        {
            bool isSuccess = false; ;
            // With no captured trace, no checks run and the overall result is forced to Undefined
            // with a setup hint.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back through UpdateTestResult once
                // ValidateSubtest has attached its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return isSuccess;
        }


        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool isSuccess = false;
            try
            {
                // Three sub-results with ids 1 to 3; only those that reach AddTest are attached,
                // so a run that finds every phase attaches ids 2 and 3 and never id 1.
                QITestResult _qitestresult1 = new QITestResult("TD_1_11_15 : Verify PTx entering Negotiation Phase", 1);
                QITestResult _qitestresult2 = new QITestResult("TD_1_11_15 : Verify illegal packet", 2);
                QITestResult _qitestresult3 = new QITestResult("TD_1_11_15 : verify timing of voltage drop from Illegal to shutdown packet", 3);
                // Searches the phase list from position 0 for a negotiation phase marked by a
                // standard-compliant message; its index anchors the next search.
                QIPhaseControl NegControl = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.eMsgStandardCompliant);
                if (NegControl != null)
                {
                    // Looks, from the negotiation phase's index on, for an identification and
                    // configuration phase holding a ePropPacketVersion message, which is where the
                    // illegal packet is expected.
                    QIPhaseControl qIPhaseControl_Verify = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, NegControl.index, 0, MsgType.ePropPacketVersion);
                    if (qIPhaseControl_Verify != null)
                    {
                        // Subtest 2 is marked PASS as soon as that phase exists, and the packet's
                        // start time is reported in milliseconds.
                        QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhaseControl_Verify, MsgType.ePropPacketVersion, 1);
                        _qitestresult2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_qitestresult2, Illegal_Pkt, "Tester Initiated Illegal packet at " + Illegal_Pkt.dStartTime.FormatTime(Units.MILLI));
                        testobj.AddTest(_qitestresult2);
                        // First shutdown indicator whose message index is greater than the illegal
                        // packet's; List.Find yields null when there is none.
                        QIMsg MsgShutdown = QIPktData.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.eMsgShutdownIndicator);
                        if (MsgShutdown != null)
                        {
                            // Gap from the end of the illegal packet to the start of the shutdown;
                            // for example, a stop of 2.000 and a start of 2.015 give 0.015.
                            double timingBwItAndShtdwn = MsgShutdown.dStartTime - Illegal_Pkt.dStopTime;
                            // A digital ping phase with a stop-digital-ping message anywhere in
                            // the trace, searched from position 0, sends subtest 3 to the
                            // Undefined branch instead of being timed.
                            QIPhaseControl qIPhasepingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Digital_Ping_MPP, 0, 0, MsgType.eMsgStopDigitalPing);
                            if(qIPhasepingPhase==null)
                            {
                            if (MsgShutdown.msgType == MsgType.eMsgShutdownIndicator)
                            {
                                // A location-independent ping after the shutdown is taken as the
                                // device pinging again after the detach.
                                QIMsg nextMsgAfterShtdwn = QIPktData.qIMsgs.Find(x => x.iMsgInd > MsgShutdown.iMsgInd && x.msgType == MsgType.eMsgLocationIndependentPing);
                                // A PASS needs a gap above 0 and at most 0.028, plus a following
                                // ping. For example, 0.015 with a ping passes, and 0.015 without a
                                // ping fails with the re-ping text. A gap of 0.030, or a negative
                                // one, fails with no added text.
                                if (timingBwItAndShtdwn > 0 && timingBwItAndShtdwn <= 0.028 && nextMsgAfterShtdwn != null)
                                    _qitestresult3.UpdateTestResult(TestResult.PASS);
                                else if (timingBwItAndShtdwn > 0 && timingBwItAndShtdwn <= 0.028 && nextMsgAfterShtdwn == null)
                                {
                                    _qitestresult3.UpdateTestResult(TestResult.FAIL);
                                    _qitestresult3.UpdateTestDesc("PTX failed to reinitiate Re_Ping after Detach");
                                }
                               
                                else
                                    _qitestresult3.UpdateTestResult(TestResult.FAIL);
                                // Maps subtest 3 to the illegal packet's global index and to the
                                // two times that bound the gap, with the gap shown in
                                // microseconds.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_qitestresult3, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + timingBwItAndShtdwn.FormatTime(Units.MicroSeconds));
                            }
                            else
                            {
                                _qitestresult3.UpdateTestResult(TestResult.FAIL);
                                _qitestresult3.UpdateTestDesc("BSUT failed to remove Power Signal");
                            }
                            testobj.AddTest(_qitestresult3);

                        }
                            else
                            {
                                // The Undefined result still carries the measured gap, because the
                                // shutdown was already found before the ping-phase check.
                                _qitestresult3.UpdateTestResult(TestResult.Undefined);
                                _qitestresult3.UpdateTestDesc("Shutdown message not observed immediate after illegal packet");
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_qitestresult3, Illegal_Pkt.GlobalPktIndex, Illegal_Pkt.dStopTime, MsgShutdown.dStartTime, "Measured T_terminate is " + timingBwItAndShtdwn.FormatTime(Units.MicroSeconds));
                                testobj.AddTest(_qitestresult3);
                            }
                        }
                        else
                        {
                            // Without a shutdown after the illegal packet, subtest 3 is Undefined
                            // and no timing is recorded.
                            _qitestresult3.UpdateTestResult(TestResult.Undefined);
                            _qitestresult3.UpdateTestDesc("Detach not observed after Illegal packet, verify & rerun");
                            testobj.AddTest(_qitestresult3);
                        }
                    }
                    else
                    {
                        // Without the phase holding the illegal packet, only subtest 2 is
                        // attached, as Undefined, and no shutdown search is made.
                        _qitestresult2.UpdateTestResult(TestResult.Undefined);
                        _qitestresult2.UpdateTestDesc("Illegal data packet was not found, verify & rerun");
                        testobj.AddTest(_qitestresult2);
                    }
                }
                else
                {
                    // Subtest 1 is attached only here, when no negotiation phase is found at all.
                    _qitestresult1.UpdateTestResult(TestResult.Undefined);
                    _qitestresult1.UpdateTestDesc("Negotiation Phase sequence was not found, verify & rerun");
                    testobj.AddTest(_qitestresult1);
                }
            }
            catch (Exception e)
            {
                // Any exception during the walk is logged with the test id and not rethrown;
                // sub-results already added stay attached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e.ToString());
            }

            return isSuccess;
        }
    }
}
