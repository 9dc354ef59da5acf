/*
 * Runs and judges a Qi power-transmitter test case that loops one crafted BSUT data packet whose
 * single payload byte is 0x02, then checks the unit's response. ExecuteTestcase starts the
 * service, queues the packet, starts the case on the primary coil, prompts a stop and a start,
 * waits for the messages from AddStatusMsgs and stores the capture in qIvalidationhelpers.
 * ValidateTest reads the first stored capture and records three sub-results: whether RXT_source
 * decodes to 2, the spacing of the repeated packets, and T-terminate with a check on the gap
 * between two power messages. Without a prior ExecuteTestcase the helper list is empty and the
 * case becomes NOT_EXECUTED.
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
    /// Shares test details, comm config and the captured helpers between the execute and validate
    /// steps through the three properties.
    /// </summary>
    class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_003 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value;} }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// The helper list is filled only by ExecuteTestcase; ValidateTest checks its count to
        /// decide whether anything ran.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null; private TestCaseDetails testObj = null; private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_003()
        {
            // The list starts empty here, so a case that was never executed is reported
            // NOT_EXECUTED instead of being validated.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false); _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool m_Result = false;

            // Paired with Stop_Service at the end, which runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected, nothing is sent and no capture is added.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> pkts = new List<QiPacket>();
                // The constructor values are passed as given; the payload byte 0x02 is the value
                // the validation later expects in RXT_source.
                QiPacket Illegal_pkt = new QiPacket(5, 0X00, 0x02, 0x00);
                Illegal_pkt.payload = new List<byte>() { 0x02 }; Illegal_pkt.PreambleCount = 0;
                pkts.Add(Illegal_pkt);

                // Previous case state is cleared first, so the looped list holds just this packet.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, pkts);

                // Starts section S11 on the primary coil with the fixed option set shown.
                ObjComm.StartTestCase_V_1_3(4, CoilType.Primary, SectionID.S11, false, false, null, false, -1, true, 0, false, false, -1);
                // The stop and start prompts sit between starting the case and waiting, so
                // messages are collected from a fresh start.
                ObjComm.Pol_UserInteractions(TestAction.TestStop, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.TestStart, CoilType.Primary);
                // Waits, bounded by the one-minute delay parameter, for the two messages
                // AddStatusMsgs lists.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only the first helper in this list is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return m_Result;
        }

        /// <summary>
        /// Validates the first capture when one exists; otherwise the case is set to NOT_EXECUTED
        /// with a re-run hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool m_Result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                m_Result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result the sub-tests left on TestResultObject back through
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
        /// Fills sub-results 1 to 3 through nested lookups, recording NOT_EXECUTED when a phase or
        /// message is missing and logging any exception with the test id.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool m_Result = false;
            try
            {
                QITestResult TerminationTest = new QITestResult("TD_8_4_4 : Verify EPT/if packet", 1);
                QITestResult TerminationTest0 = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);
                QITestResult TerminationTime = new QITestResult("TD_8_4_4 : Measure timing of EPT/if packet", 3);
                double m_TermianteTime = 0;
                // Every later packet lookup is limited to this BSUT data-transfer phase; if it is
                // missing, sub-result 1 is recorded as NOT_EXECUTED.
                QIPhaseControl SenerIllCase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.BSUT_data_IO_xfers, 0, 5, MsgType.BSUT_DATA_PKT);
                if (SenerIllCase != null)
                {
                    // The phase must also hold a tester status message before the packet is
                    // checked.
                    QIMsg TestStatusMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(SenerIllCase, MsgType.TESTER_STATUS_MSG, 1);
                    if (TestStatusMsg != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(SenerIllCase, MsgType.BSUT_DATA_PKT);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement Rxt_source = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.RXT_source);
                            // Attaches the packet's global index and start and stop times to
                            // sub-result 1.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TerminationTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            // Pass requires the decoded RXT_source to be 2, matching the payload
                            // byte sent.
                            if (Rxt_source.ParamValue == 2)
                            {
                                TerminationTest.UpdateTestResult(TestResult.PASS);
                                TerminationTest.UpdateTestDesc("Tester sent EPT/if data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Milli_Seconds));
                            }
                            else
                            {
                                TerminationTest.UpdateTestResult(TestResult.FAIL);
                                TerminationTest.UpdateTestDesc("Tester unable to send EPT/if data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.Milli_Seconds)); ;
                            }
                            qITest.AddTest(TerminationTest,true);

                            // All BSUT data packets in the phase are gathered; the last one sets
                            // the time after which the APPSPWR and assertion messages are
                            // searched.
                            List<QIMsg> ConsequtivePkts = SenerIllCase.qIMsgs.FindAll(x => x.msgType == MsgType.BSUT_DATA_PKT);
                            if (ConsequtivePkts.Count > 0)
                                Illegal_pkt = ConsequtivePkts.Last();
                            else
                                Illegal_pkt = null;

                                // Unlike sub-result 1, the timing sub-result gets a description
                                // and a timing check here, with no index mapping.
                                TerminationTime.UpdateTestDesc("Tester sent " + ConsequtivePkts.Count.ToString() + " consecutive EPT packets.");
                                // The helper judges the spacing of the gathered packets against
                                // the limits 5000 and 3000 and sets the result of TerminationTime.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(TerminationTime, ConsequtivePkts, 5000, 3000);
                                qITest.AddTest(TerminationTime,true);

                                // Searches for a termination-state phase after this phase's index;
                                // if none is found, sub-result 2 fails with a power message.
                                QIPhaseControl QiPhaseTerminationState = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.BSUT_Termination_state, SenerIllCase.index);
                                if (QiPhaseTerminationState != null)
                                {
                                    // First APPSPWR message that starts after the last packet, or
                                    // null.
                                    QIMsg AppsPwrMsg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.APPSPWR && x.dStartTime > Illegal_pkt.dStartTime);
                                    AssersionMsg FWassertMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.ASSERTDETECTED && x.dStartTime > Illegal_pkt.dStartTime);
                                    // When a firmware assertion is found, T-terminate is taken
                                    // from coil voltage; otherwise from the APPSPWR message.
                                    if (FWassertMsg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(TerminationTest0, FWassertMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        ObjComm.objhelper.GetT_terminate(TerminationTest0, AppsPwrMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }

                                    // verify power loss
                                    QIMsg PWRmsg = AppsPwrMsg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.BASEPWRMODE, MsgCategory.CONFIGURATION, 0, AppsPwrMsg.iMsgInd);
                                    // The lifted subtraction is null if either message is missing,
                                    // which makes the test below false; with 80 and 12 the gap is
                                    // 68, above 60, so the sub-result fails.
                                    double? ppswtime = AppsPwrMsg?.dStartTime - PWRmsg?.dStartTime; double TimeinSec = 60;
                                    if (ppswtime > TimeinSec && ppswtime != null)
                                    {
                                        TerminationTest0.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        TerminationTest0.UpdateTestResult(TestResult.FAIL);
                                        if (PWRmsg != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(TerminationTest0, AppsPwrMsg.GlobalPktIndex, AppsPwrMsg.dStartTime, PWRmsg.dStartTime);                              
                                    }
                                    // Sub-result 2 is added whatever the power-loss check decided.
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
                        TerminationTest.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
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
        /// Lists the two messages the wait step expects, the status message with its
        /// FOD_hw_interface field and the BSUT data packet, each with prompts shown while it is
        /// pending and once it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> sme = new List<StatusMessageElement>();
            sme.Add(new StatusMessageElement(MsgType.TESTER_STATUS_MSG, false, 1, MsgDecodedEnum.FOD_hw_interface) { strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });
            sme.Add(new StatusMessageElement(MsgType.BSUT_DATA_PKT, false, 2) { strReceivedExpData = "Tester sent EPT/if data packet.", strNotreceivedExpData = "Tester yet to send EPT/if, please adjust the coil!" });
            return new StatusMessage(sme, 2);
        }
    }
}
