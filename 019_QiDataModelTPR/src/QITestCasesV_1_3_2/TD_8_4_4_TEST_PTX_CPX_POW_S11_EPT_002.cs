/*
 * Runs and judges one Qi power-transmitter test case in which the tester loops a single crafted
 * BSUT data packet with a one-byte payload and then checks how the unit under test responds.
 * ExecuteTestcase starts the service, queues the packet, starts the case on the primary coil,
 * prompts a stop and a start, waits for the status messages built by AddStatusMsgs and stores the
 * captured messages in qIvalidationhelpers. ValidateTest later reads the first stored helper and
 * fills three sub-results: the decoded RXT_source of the packet, the timing of the repeated
 * packets, and the T-terminate measurement with a check on the gap between two power messages.
 * ExecuteTestcase has to run first, or the helper list is empty and the case is marked
 * NOT_EXECUTED.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Exposes its test details, comm config and captured message helpers as properties, so
    /// ExecuteTestcase and ValidateTest work on the same instance state.
    /// </summary>
    class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_002 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value;} }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Backing fields for the three properties; the helper list is created empty in the
        /// constructor and only ExecuteTestcase adds to it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null; private TestCaseDetails testObj = null; private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_002()
        {
            // Starting with an empty helper list is what lets ValidateTest tell an unexecuted or
            // unselected case from a captured one.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false); _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool m_Result = false;

            // Stop_Service at the end of this method runs whether or not the case is selected, so
            // the service is started and stopped in pairs.
            ObjComm.Start_Service(testCase.TestId);
            // Unselected cases send nothing and capture nothing, which leaves qIvalidationhelpers
            // empty for ValidateTest.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> pkts = new List<QiPacket>();
                // The constructor arguments are passed as given; the single payload byte 0x01 is
                // the same value ValidateTest later expects in the decoded RXT_source field.
                QiPacket Illegal_pkt = new QiPacket(5, 0X00, 0x02, 0x00,false,false);
                Illegal_pkt.payload = new List<byte>() { 0x01 }; Illegal_pkt.PreambleCount = 0;
                pkts.Add(Illegal_pkt);

                // Previous case state is cleared before the packet list is handed to the looping
                // call, so only this packet is queued.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, pkts);

                // Starts the case on the primary coil for section S11 with the fixed option set
                // shown.
                ObjComm.StartTestCase_V_1_3(4, CoilType.Primary, SectionID.S11, false, false, null, false, -1, true, 0, false, false, -1);
                // The stop and start prompts come after StartTestCase_V_1_3 and before the wait,
                // so capture begins with a fresh start.
                ObjComm.Pol_UserInteractions(TestAction.TestStop, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.TestStart, CoilType.Primary);
                // Waits, bounded by the one-minute delay parameter, for the two expected messages
                // defined in AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshot of the received messages; ValidateTest reads only the first helper in
                // the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return m_Result;
        }

        /// <summary>
        /// Validates the first captured run, or marks the whole case NOT_EXECUTED with a re-run
        /// hint when nothing was captured.
        /// </summary>
        public bool ValidateTest()
        {
            bool m_Result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                m_Result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result the sub-tests left on TestResultObject back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return m_Result;
        }

        /// <summary>
        /// Builds three numbered sub-results and adds each to qITest as the nested checks succeed;
        /// a missing phase or message records NOT_EXECUTED, and any exception is logged with the
        /// test id.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool m_Result = false;
            try
            {
                QITestResult TerminationTest = new QITestResult("TD_8_4_4 : Verify EPT/CC packet", 1);
                QITestResult TerminationTest0 = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);
                QITestResult TerminationTime = new QITestResult("TD_8_4_4 : Measure timing of EPT/CC packet", 3);
                double m_TermianteTime = 0;
                // All later packet lookups are scoped to this BSUT data-transfer phase; if it is
                // not found, only sub-result 1 is recorded as NOT_EXECUTED.
                QIPhaseControl SenerIllCase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.BSUT_data_IO_xfers, 0, 5, MsgType.BSUT_DATA_PKT);
                if (SenerIllCase != null)
                {
                    // A tester status message inside the phase is required before the packet
                    // itself is examined.
                    QIMsg TestStatusMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(SenerIllCase, MsgType.TESTER_STATUS_MSG, 1);
                    if (TestStatusMsg != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(SenerIllCase, MsgType.BSUT_DATA_PKT);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement Rxt_source = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.RXT_source);
                            // Links sub-result 1 to the packet's global index and its start and
                            // stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TerminationTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            // Passes only when the decoded RXT_source equals 1, the value placed
                            // in the payload by ExecuteTestcase.
                            if (Rxt_source.ParamValue == 1)
                            {
                                TerminationTest.UpdateTestResult(TestResult.PASS);
                                TerminationTest.UpdateTestDesc("Tester sent EPT/CC data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Milli_Seconds));
                            }
                            else
                            {
                                TerminationTest.UpdateTestResult(TestResult.FAIL);
                                TerminationTest.UpdateTestDesc("Tester unable to send EPT/CC data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Milli_Seconds)); ;
                            }
                            qITest.AddTest(TerminationTest,true);

                            // Collects every BSUT data packet in the phase; the last one becomes
                            // the reference time, so the APPSPWR and assertion searches below only
                            // accept messages that start after the final packet.
                            List<QIMsg> ConsequtivePkts = SenerIllCase.qIMsgs.FindAll(x => x.msgType == MsgType.BSUT_DATA_PKT);
                            if (ConsequtivePkts.Count > 0)
                                Illegal_pkt = ConsequtivePkts.Last();
                            else
                                Illegal_pkt = null;

                                TerminationTime.UpdateTestDesc("Tester sent " + ConsequtivePkts.Count.ToString() + " consecutive EPT packets.");
                                // The timing sub-result is anchored at the first packet of the
                                // run.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TerminationTime, ConsequtivePkts.First().GlobalPktIndex, ConsequtivePkts.First().dStartTime, ConsequtivePkts.First().dStopTime);
                                // The helper sets the result of TerminationTime from the spacing
                                // of the collected packets, using the two limits 5000 and 3000.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(TerminationTime, ConsequtivePkts, 5000, 3000);
                                qITest.AddTest(TerminationTime,true);

                                // Looks for a termination-state phase after this phase's index;
                                // without one, sub-result 2 fails at once.
                                QIPhaseControl QiPhaseTerminationState = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.BSUT_Termination_state, SenerIllCase.index);
                                if (QiPhaseTerminationState != null)
                                {
                                    // Find returns the first APPSPWR message after the last
                                    // packet, or null if there is none.
                                    QIMsg AppsPwrMsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.APPSPWR && x.dStartTime > Illegal_pkt.dStartTime);
                                    AssersionMsg FWassertMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.ASSERTDETECTED && x.dStartTime > Illegal_pkt.dStartTime);
                                    // An assertion message takes priority, so T-terminate is
                                    // measured from coil voltage; otherwise the APPSPWR message is
                                    // used.
                                    if (FWassertMsg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(TerminationTest0, FWassertMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        ObjComm.objhelper.GetT_terminate(TerminationTest0, AppsPwrMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }

                                    // verify power loss
                                    QIMsg PWRmsg = AppsPwrMsg != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.BASEPWRMODE, MsgCategory.CONFIGURATION, 0, AppsPwrMsg.iMsgInd) : null;
                                    // Lifted nullable subtraction gives null when either message
                                    // is missing, and the comparison is then false; for example 70
                                    // − 5 = 65, which is above 60, so the case fails.
                                    double? ppswtime = AppsPwrMsg?.dStartTime - PWRmsg?.dStartTime; double TimeinSec = 60;
                                    if (ppswtime > TimeinSec && ppswtime != null)
                                    {
                                        TerminationTest0.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        TerminationTest0.UpdateTestResult(TestResult.FAIL);
                                        if (PWRmsg != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(TerminationTest0, AppsPwrMsg.GlobalPktIndex, AppsPwrMsg.dStartTime, PWRmsg.dStartTime);                              
                                    }
                                    // Sub-result 2 is added whether or not the power-loss check
                                    // changed it.
                                    qITest.AddTest(TerminationTest0, true);
                                }
                                else
                                {
                                    TerminationTest0.UpdateTestDesc("BSUT didn't removed power signal");
                                    TerminationTest0.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(TerminationTest0, true);
                                }
                        }
                        else
                        {
                            TerminationTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                            TerminationTest.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(TerminationTest, true);
                        }
                    }
                    else
                    {
                        TerminationTest.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                        TerminationTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest.AddTest(TerminationTest, true);
                    }
                }
                else
                {
                    TerminationTest.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    TerminationTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.AddTest(TerminationTest, true);
                }
            }
            catch (Exception Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + Ex.ToString()); }
            return m_Result;
        }

        /// <summary>
        /// Describes the two messages waitforvalidMsgs waits for, the status message with its
        /// FOD_hw_interface field and the BSUT data packet, each with the text to show when it is
        /// received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> sme = new List<StatusMessageElement>();
            sme.Add(new StatusMessageElement(MsgType.TESTER_STATUS_MSG, false, 1, MsgDecodedEnum.FOD_hw_interface) { strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });
            sme.Add(new StatusMessageElement(MsgType.BSUT_DATA_PKT, false, 2) { strReceivedExpData = "Tester sent EPT/CC data packet.", strNotreceivedExpData = "Tester yet to send EPT/CC, please adjust the coil!" });
            return new StatusMessage(sme, 2);
        }
    }
}
