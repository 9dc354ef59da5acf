/*
 * Runs one MPP test case that captures tester traffic and then grades two results: whether the PRx
 * enters the negotiation phase, and whether it re-sends a packet after a 512-cycle FSK assertion.
 * The constructor sets shared MPP_Helper flags and the expected identification-and-configuration
 * sequence. ExecuteTestcase starts the service, waits for messages and stores them as a
 * QIvalidationhelper, which ValidateTest passes to ValidateSubtest. ValidateSubtest chains the
 * verify_* steps. These steps share the START_INDEX/STOP_INDEX window and the itest1/itest2
 * fields, and each moves START_INDEX forward for the next. ValidateSubtestTC1 and
 * ValidateSubtestTC2 separately estimate the FSK cycle count of an MPP-ACK from its timing and
 * then look for a later detach phase and ping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using static WelvoTra.MPP_Helper;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_1_10_2_3_MPP_PRX_CPX_NEG_FSK_SWITCHING : iTestCase
    {
        /// <summary>
        /// Tester communication object fetched in the constructor without reset; every capture and
        /// helper call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured traffic, one entry per ExecuteTestcase run on a selected case; ValidateTest
        /// reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Sub-result for negotiation entry, written by verify_MPP_ACK_to_CFG and verify_neg_phase
        /// and merged into the main result in ValidateSubtest's finally block; as a field it keeps
        /// its state for the life of the instance.
        /// </summary>
        private QITestResult itest1 = new QITestResult("TD_1_10_2_3 : Verify PRx enter negotiation phase", 1);
        /// <summary>
        /// Sub-result for the switching-cycle retry; earlier steps mark it INCONCLUSIVE when they
        /// fail, so a chain that stops early still leaves it with a result.
        /// </summary>
        private QITestResult itest2 = new QITestResult("TD_1_10_2_3 : Verify PRx updates its FSK switching cycle to 128 cycles", 2);
        /// <summary>
        /// Message-index cursor used as the exclusive lower bound of the window searches; each
        /// verify step moves it to the last message it matched, so later steps only look after that
        /// point.
        /// </summary>
        private int START_INDEX = -1;
        /// <summary>
        /// Inclusive upper bound paired with START_INDEX in the window filters of verify_neg_phase
        /// and verify_switching_cycle_retry, and passed as the stop index to GetExpectedQIMessage.
        /// </summary>
        private int STOP_INDEX = -1;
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

        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest.
        /// </summary>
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
        /// Sets the static isMultipleCondition and updatePhaseType flags on MPP_Helper, which are
        /// class-wide rather than per instance, before registering the expected phase sequence.
        /// </summary>
        public TD_1_10_2_3_MPP_PRX_CPX_NEG_FSK_SWITCHING()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(bReset: false);
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.updatePhaseType = true;
            // The identification-and-configuration phase is registered as the current phase at
            // Freq_127_7, with the expected packet list built for M_ID.
            List<PacketDataModel> pktModelLst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.M_ID);
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Freq_127_7, Phase_Type.Identification_And_Configuration_Phase, pktModelLst, isCurrentPhase: true);
        }

        /// <summary>
        /// The service is started and stopped around the body whether or not the case is selected;
        /// an unselected case adds nothing to qIvalidationhelpers, so ValidateTest later reports
        /// INCONCLUSIVE.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isExecutionCompleted = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget scales with noOfTestCaseSel, imported through the static MPP_Helper
            // using. For example, a per-case constant of W seconds with 3 cases selected gives 3W
            // seconds.
            int testCaseWaitTimeInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * noOfTestCaseSel;
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType tx_coil = CoilType.MPP_TX_COILS_RP92;
                // Starts the negotiation-phase test on the tester; the literal arguments are
                // passed as they stand.
                ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Negotiation_Phase, notApplicableState: true, 0);
                // Waits for valid messages up to testCaseWaitTimeInSec, passing an empty status
                // message.
                ObjComm.waitforvalidMsgs(10, testCaseWaitTimeInSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The captured messages are wrapped with compliance subtest NA and the TX coil
                // chosen above, and become the input for ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, tx_coil));
            }
            // Runs even when the case was not selected, pairing with Start_Service above.
            ObjComm.Stop_Service(testCase.TestId);
            return isExecutionCompleted;
        }

        /// <summary>
        /// Grades only the first capture; any further entries in qIvalidationhelpers are ignored.
        /// </summary>
        public bool ValidateTest()
        {
            bool validationCompleted = false;
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result that ValidateSubtest left on the main result object back into
                // UpdateTestResult.
                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means ExecuteTestcase stored nothing, for example because the case
                // was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return validationCompleted;
        }

        /// <summary>
        /// Finds the M_ID identification phase from the start of the capture and takes the response
        /// to its M_ID message. That response must be an MPP-ACK whose timing gives about 512 FSK
        /// cycles. Only then does the method search for a detach phase and a following ping, so
        /// qITest2 is added only on that path.
        /// </summary>
        public bool ValidateSubtestTC1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isValidationDone = false;
            QITestResult qITest1 = new QITestResult("TD_1_10_2_3_TC1 : Verify PTx is set to 512 switching cycles", 1);
            QITestResult qITest2 = new QITestResult("TD_1_10_2_3_TC1 : Validate Digital Ping after invalid response from TPT", 2);
            try
            {
                QIPhaseControl tx_initial_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.M_ID);
                if (tx_initial_phase != null)
                {
                    QIMsg m_ack_valid = ObjComm.obj_MPPhelper.GetQImessageResponse(tx_initial_phase.qIMsgs, MsgType.M_ID, 0);
                    if (m_ack_valid != null)
                    {
                        if (m_ack_valid.msgType == MsgType.SetNegMode_ACK)
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest1, m_ack_valid, "PTx sent MPP-ACK response at " + m_ack_valid.dStartTime.FormatTime(Units.milli_Seconds));
                            double duration = m_ack_valid.dStopTime - m_ack_valid.dStartTime;
                            double Freq_512_width = 1.0 / 128;
                            // This reduces to duration × 128 × 1000 / 7. A duration of 0.028 gives
                            // 0.028 × 128000 / 7 = 512. The ±22 tolerance below accepts 490 to 534
                            // cycles, which is durations from about 0.0268 to 0.0292 in the units
                            // of dStartTime and dStopTime.
                            double fsk_cycles = duration / Freq_512_width / 7 * 1000.0;
                            // Both bounds are inclusive.
                            if (fsk_cycles >= (512 - 22) && fsk_cycles <= (512 + 22))
                            {
                                qITest1.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest1, m_ack_valid, "Measured one bit length in the MPP-ACK response is in 512 range");
                                testobj.AddTest(qITest1);
                                // The detach-phase search starts from the identification phase's
                                // index.
                                QIPhaseControl dc_ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_Measurement, tx_initial_phase.index, 0, MsgType.NegModeDetachICA_PTn_4066);
                                if (dc_ping != null)
                                {
                                    // The ping-phase search starts from the detach phase's index,
                                    // so the ping is looked for after the detach.
                                    QIPhaseControl ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ExtendedPing, dc_ping.index, 0, MsgType.DC_PING_PING_V2);
                                    if (ping != null)
                                    {
                                        qITest2.UpdateTestResult(TestResult.PASS);
                                        // First() throws on an empty message list; that exception
                                        // would be caught below and only logged.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest2, ping.qIMsgs.First(), "Ping After Invalid Response at " + ping.qIMsgs.First().dStartTime.FormatTime(Units.micro_Seconds));
                                    }
                                    else
                                    {
                                        qITest2.UpdateTestResult(TestResult.FAIL);
                                        qITest2.UpdateTestDesc("Digital Ping Phase was not found, Verify setup and rerun");
                                    }
                                    testobj.AddTest(qITest2);
                                }
                                else
                                {
                                    qITest2.UpdateTestResult(TestResult.FAIL);
                                    qITest2.UpdateTestDesc("Detach Phase was not found, Verify setup and rerun");
                                    testobj.AddTest(qITest2);
                                }
                            }
                            else
                            {
                                qITest1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest1, m_ack_valid, "Measured one bit length in the MPP-ACK response is not in 512 range");
                                testobj.AddTest(qITest1);
                            }
                        }
                        else
                        {
                            // The response exists but has another message type, so it is graded
                            // the same as a missing response.
                            qITest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITest1.UpdateTestDesc("MPP ACK FSK response was not found, Verify setup and rerun");
                            testobj.AddTest(qITest1);
                        }
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest1.UpdateTestDesc("MPP ACK FSK response was not found, Verify setup and rerun");
                        testobj.AddTest(qITest1);
                    }
                }
                else
                {
                    qITest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest1.UpdateTestDesc("Identification Phase was not found, verify the setup and rerun");
                    testobj.AddTest(qITest1);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + exp?.ToString());
            }
            return isValidationDone;
        }

        /// <summary>
        /// Grades like ValidateSubtestTC1, but first requires a power-transfer phase containing
        /// NegModeDetach_PTn. The identification phase is then searched from that phase's index, so
        /// the MPP-ACK measured is one found after that detach.
        /// </summary>
        public bool ValidateSubtestTC2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isValidationDone = false;
            QITestResult qITest1 = new QITestResult("TD_1_10_2_3_TC2 : Verify PTx is set to 512 switching cycles", 1);
            QITestResult qITest2 = new QITestResult("TD_1_10_2_3_TC2 : Validate Digital Ping after invalid response from TPT", 2);
            try
            {
                QIPhaseControl _128_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.NegModeDetach_PTn);
                if (_128_phase != null)
                {
                    QIPhaseControl initial_tx_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, _128_phase.index, 0, MsgType.M_ID);
                    if (initial_tx_phase != null)
                    {
                        QIMsg m_ack_valid = ObjComm.obj_MPPhelper.GetQImessageResponse(initial_tx_phase.qIMsgs, MsgType.M_ID, 0);
                        if (m_ack_valid != null)
                        {
                            if (m_ack_valid.msgType == MsgType.SetNegMode_ACK)
                            {
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest1, m_ack_valid, "PTx sent MPP-ACK response at " + m_ack_valid.dStartTime.FormatTime(Units.milli_Seconds));
                                double duration = m_ack_valid.dStopTime - m_ack_valid.dStartTime;
                                double Freq_512_width = 1.0 / 128;
                                // Same arithmetic as ValidateSubtestTC1: a duration of 0.028 gives
                                // 512 cycles, and 490 to 534 pass.
                                double fsk_cycles = duration / Freq_512_width / 7 * 1000.0;
                                if (fsk_cycles >= (512 - 22) && fsk_cycles <= (512 + 22))
                                {
                                    qITest1.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest1, m_ack_valid, "Measured one bit length in the MPP-ACK response is in 512 range");
                                    testobj.AddTest(qITest1);
                                    // The detach-phase search starts at this second identification
                                    // phase.
                                    QIPhaseControl dc_ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_Measurement, initial_tx_phase.index, 0, MsgType.NegModeDetachICA_PTn_4066);
                                    if (dc_ping != null)
                                    {
                                        QIPhaseControl ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ExtendedPing, dc_ping.index, 0, MsgType.DC_PING_PING_V2);
                                        if (ping != null)
                                        {
                                            qITest2.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest2, ping.qIMsgs.First(), "Ping After Invalid Response at " + ping.qIMsgs.First().dStartTime.FormatTime(Units.micro_Seconds));
                                        }
                                        else
                                        {
                                            qITest2.UpdateTestResult(TestResult.FAIL);
                                            qITest2.UpdateTestDesc("Digital Ping Phase was not found, Verify setup and rerun");
                                        }
                                        testobj.AddTest(qITest2);
                                    }
                                    else
                                    {
                                        qITest2.UpdateTestResult(TestResult.FAIL);
                                        qITest2.UpdateTestDesc("Detach Phase was not found, Verify setup and rerun");
                                        testobj.AddTest(qITest2);
                                    }
                                }
                                else
                                {
                                    qITest1.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest1, m_ack_valid, "Measured one bit length in the MPP-ACK response is not in 512 range");
                                    testobj.AddTest(qITest1);
                                }
                            }
                            else
                            {
                                qITest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qITest1.UpdateTestDesc("MPP ACK FSK response was not found, Verify setup and rerun");
                                testobj.AddTest(qITest1);
                            }
                        }
                        else
                        {
                            qITest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITest1.UpdateTestDesc("MPP ACK FSK response was not found, Verify setup and rerun");
                            testobj.AddTest(qITest1);
                        }
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest1.UpdateTestDesc("Identification Phase was not found, verify the setup and rerun");
                        testobj.AddTest(qITest1);
                    }
                }
                else
                {
                    // Without the power-transfer phase nothing else is checked, and only qITest1
                    // is reported.
                    qITest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest1.UpdateTestDesc("PT Phase was not found at 128kHz, verify the setup and rerun");
                    testobj.AddTest(qITest1);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + exp?.ToString());
            }
            return isValidationDone;
        }

        /// <summary>
        /// Runs the index window step, then the negotiation-entry check, then the retry check, each
        /// gated on the previous one's success, since each moves START_INDEX forward for the next.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isValidationDone = false;
            try
            {
                bool status = update_start_stop_index(QiPktData);
                if (status)
                {
                    bool is_neg_entered = verify_neg_phase(QiPktData);
                    if (is_neg_entered)
                    {
                        verify_switching_cycle_retry(QiPktData);
                    }
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + exp?.ToString());
            }
            finally
            {
                // In finally, so itest1 and itest2 reach testobj even when a step throws or the
                // chain stops early.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2 });
            }

            return isValidationDone;
        }

        /// <summary>
        /// ValidateSubtest continues past this step only when it returns true.
        /// </summary>
        public bool update_start_stop_index(QIvalidationhelper QiPktData)
        {
            bool status = false;
            return status;
        }

        /// <summary>
        /// Finds the PRx M_ID message inside the current window, then its SetNegMode_ACK response,
        /// and moves START_INDEX to each in turn so verify_neg_phase searches after the ACK.
        /// </summary>
        public bool verify_MPP_ACK_to_CFG(QIvalidationhelper QiPktData)
        {
            bool status = false;
            QIMsg cfgMsg = this.ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.M_ID, START_INDEX, STOP_INDEX, true, MsgCategory.PRx_Message);
            if (cfgMsg != null)
            {
                // Moved before the response lookup, so if no ACK follows, START_INDEX still points
                // at this message.
                START_INDEX = cfgMsg.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cfgMsg);
                QIMsg m_ack = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, cfgMsg, null, null, MsgType.SetNegMode_ACK, true);
                if (m_ack != null)
                {
                    START_INDEX = m_ack.iMsgInd;
                    // Sets only the description; the PASS result is set later in verify_neg_phase,
                    // once a negotiation packet is seen.
                    itest1.UpdateTestDesc($"CFG: {cfgMsg.dStartTime}s \nMPP_ACK: {m_ack.dStartTime}s.", -1);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, m_ack);
                    status = true;
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc($"CFG: {cfgMsg.dStartTime}s \n[INC]: Response not found.", -1);
                    // itest2 is also set here because the retry check cannot run without this
                    // step.
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]: CFG packet not found");
                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
            }
            return status;
        }

        /// <summary>
        /// Passes only when the ACK is found and at least one packet from
        /// Constants_MPP_TPT.neg_allowed_packets lies after it within the window. The first such
        /// packet in list order becomes the new START_INDEX. If verify_MPP_ACK_to_CFG fails, its
        /// INCONCLUSIVE results stand and this method adds none.
        /// </summary>
        public bool verify_neg_phase(QIvalidationhelper QiPktData)
        {
            bool status = false;
            bool isfound = verify_MPP_ACK_to_CFG(QiPktData);
            if (isfound)
            {
                // The lower bound is exclusive and the upper bound inclusive: with START_INDEX 10
                // and STOP_INDEX 20, indices 11 through 20 qualify. This searches
                // QiPktData.qIMsgs, while the previous step searched allmgs.
                List<QIMsg> neg_pkts = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX) && Constants_MPP_TPT.neg_allowed_packets.Contains(x.msgType));
                if (neg_pkts.Count() > 0)
                {
                    status = true;
                    START_INDEX = neg_pkts.First().iMsgInd;
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc($"PRx entered negotiation phase at {neg_pkts.First().dStartTime}s");
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, neg_pkts.First());
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]: PRx did not enter negotiation phase");
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
            }
            return status;
        }

        /// <summary>
        /// Looks in the window after the first negotiation packet for NegModeDetach_PTn_4137
        /// assertions whose decoded NegModeFSKTargetCycle is 0. For each, it takes the PRx packet
        /// just before the assertion, that packet's SetNegMode_FSK_Receiver response, and the next
        /// PRx packet of the same type after the response, which must carry the same elements.
        /// </summary>
        public void verify_switching_cycle_retry(QIvalidationhelper QiPktData)
        {
            List<AssersionMsg> assersionMsgs = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && x.msgType == MsgType.NegModeDetach_PTn_4137);
            if (assersionMsgs.Count > 0)
            {
                // A decoded value of 0 selects the assertions this method handles as 512-cycle
                // ones; only this list drives the loop below.
                List<AssersionMsg> cyle_512_asserts = assersionMsgs.FindAll(x => ObjComm.obj_MPPhelper.GetAssertionDecodedElement(x.assertionMsgElements, MsgDecodedEnum.NegModeFSKTargetCycle).DecodedVal == 0);
                List<AssersionMsg> cyle_128_asserts = assersionMsgs.FindAll(x => ObjComm.obj_MPPhelper.GetAssertionDecodedElement(x.assertionMsgElements, MsgDecodedEnum.NegModeFSKTargetCycle).DecodedVal == 2);
                if (cyle_512_asserts.Count > 0)
                {
                    foreach (var cycle_512 in cyle_512_asserts)
                    {
                        // FindLast picks the latest PRx message strictly between START_INDEX and
                        // the assertion. For example, PRx messages at 12 and 15 with an assertion
                        // at 17 give 15.
                        QIMsg qiMsg = QiPktData.qIMsgs.FindLast(x => x.iMsgInd > START_INDEX && x.iMsgInd < cycle_512.iMsgInd && x.msgCategory == MsgCategory.PRx_Message);
                        if (qiMsg != null)
                        {
                            QIMsg PTn_Ach_512 = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, qiMsg, null, null, MsgType.SetNegMode_FSK_Receiver, true);
                            if (PTn_Ach_512 != null)
                            {
                                // The search for the repeat starts at the response's index rather
                                // than at the original packet's index.
                                QIMsg retry = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, qiMsg.msgType, PTn_Ach_512.iMsgInd, -1, false, MsgCategory.PRx_Message);
                                if (retry != null)
                                {
                                    // PASS only when the expected elements of the original packet
                                    // are found in the repeat.
                                    bool isSame = ObjComm.obj_MPPhelper.checkIfExpMsgEleExistInObtQiMsg(qiMsg.iMsgElements, retry, true);
                                    itest2.UpdateTestDesc($"PRx: {qiMsg.msgType}, {qiMsg.dStartTime}s," +
                                        $" 512 ACK: {PTn_Ach_512.dStartTime}s,");
                                    if (isSame)
                                    {
                                        itest2.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, retry, $"Retry: {retry.dStartTime}s");
                                        // Both PASS and FAIL end the loop, so only the first
                                        // assertion that reaches a retry lookup is graded.
                                        break;
                                    }
                                    else
                                    {
                                        itest2.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, retry, $"[FAIL] Retry: {retry.dStartTime}s, not same.");
                                        break;
                                    }
                                }
                                else
                                {
                                    // A missing repeat after a received response counts as FAIL
                                    // rather than INCONCLUSIVE, and also ends the loop.
                                    itest2.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, qiMsg, $"[FAIL]: Expected packet: {qiMsg.msgType} [{qiMsg.dStartTime}s], Retry: Not found.");
                                    break;
                                }
                            }
                            else
                            {
                                // No response: the result is marked INCONCLUSIVE and the loop
                                // moves to the next assertion, which can overwrite this result.
                                itest2.UpdateTestDesc($"PRx:{qiMsg.msgType.ToString()}, {qiMsg.dStartTime}s, [INC]: No ACK response");
                                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                        }
                        else
                        {
                            // Same as a missing response: INCONCLUSIVE, and the loop continues
                            // with the next assertion.
                            itest2.UpdateTestDesc($"[INC]: No PTx message before {cycle_512.dStartTime}s");
                            itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                    }
                }
                else
                {
                    itest2.UpdateTestDesc("[INC]: PTx 128 cycle response was not found");
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
            }
            else
            {
                // No NegModeDetach_PTn_4137 assertion was found inside the window.
                itest2.UpdateTestDesc("[INC]: FSK Cycle assertion not found");
                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
            }
        }
    }
}
