/*
 * Runs one illegal-packet negotiation test on a fixed reference coil. The sub-test ID picks an
 * illegal message type and its payload bytes, the tester drives the capture through negotiation
 * with that payload, and the captured phases are stored. ValidateTest then walks the first stored
 * capture through a chain of phase and packet searches on obj_MPPhelper, recording a sub-result
 * for each failed or completed step. Execution and validation agree on the illegal message only
 * because illegalPacketBasedOnEnum is a pure switch on the same sub-test ID. ExecuteTestcase must
 * run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_10_3_11_MPP_PTX_CPX_NEG_ILL_360KHz : iTestCase
    {
        #region Public
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// The public setter lets a caller replace the object set by the constructor. Every start,
        /// stop and validation call goes through this property.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region Private
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        /// <summary>
        /// Starts with an empty capture list. ValidateTest treats an empty list as a failed capture
        /// rather than indexing into it.
        /// </summary>
        public TD_1_10_3_11_MPP_PTX_CPX_NEG_ILL_360KHz()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region Execute
        /// <summary>
        /// Always returns false. The test outcome is decided later, by ValidateTest, from the
        /// stored capture.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;


            // The service is started before the selection check and stopped after it, so a
            // deselected test still opens and closes it.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType refcoilType = CoilType.WPC_Coil_5;
                MPP_TestCase_Phase executeUptoPhase = MPP_TestCase_Phase.ExecuteTill_Negotiation;

                // Sub-test IDs 14 to 27 each select one illegal message type. Any other ID yields
                // UndefinedMessage, which still gets the fallback payload here but makes
                // ValidateSubtest record nothing.
                MsgType illegalMessage = illegalPacketBasedOnEnum(testCase.TestCaseEnum.GetSubTestIDFromENUM());
                List<byte> illegalDataBytes = IllegaByteList(illegalMessage);

                // The illegal payload goes into the MPP test start together with the phase limit,
                // so the tester injects the packet during the run.
                ObjComm.startTestCase_MPP(11, refcoilType, executeUptoPhase, true, true, illegalDataBytes, 1);
                // The init step uses CoilType.BPP_25W, while the start call and the user action
                // use refcoilType.
                ObjComm.Pol_UserInteractions(TestAction.PTxTestInit, CoilType.BPP_25W, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.UserAction, refcoilType, true, true, false);
                // Collects valid messages with a ten-second timeout before the snapshot on the
                // next line.
                ObjComm.waitforvalidMsgs(timeoutInSec: 10, StaticHelpers.durationInSec, ObjComm.iFWmsupdateCount);

                // Only the first appended capture is validated, so repeated runs do not change the
                // outcome.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, refcoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null); // stop the tag pkt services from here
            return retVal;
        }
        #endregion

        #region validation
        public bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means no capture was stored (the test was not selected, or
            // ExecuteTestcase was not run). In that case the overall result is set to Error with a
            // setup message instead of validating.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after ValidateSubtest has added
                // its sub-results, so the overall result goes through UpdateTestResult once more.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return retVal;
        }
        #endregion

        #region helper Validate method

        /// <summary>
        /// Walks the captured phases in the order the negotiation must happen: SRQ/freqsel, SRQ/en,
        /// EPT in the 128kHz PT phase, negotiation, the illegal packet, then power-off timing. Any
        /// missing step records Error on its own sub-result and skips all later checks. An
        /// exception is logged and records Error on the overall result, keeping the sub-results
        /// added so far. Always returns false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retVal = false;
            try
            {
                MsgType illegalMessage = illegalPacketBasedOnEnum(testCase.TestCaseEnum.GetSubTestIDFromENUM());
                // An unmapped sub-test ID skips every check: no sub-result is added and the
                // overall result is left untouched.
                if (illegalMessage != MsgType.UndefinedMessage)
                {
                    QITestResult ResultObj_SRQFreqSel = new QITestResult("TD_1_10_3_11 : Verify PRx requesting 360kHz operating frequency in SRQ/freqsel packet");
                    QITestResult ResultObj_SRQSRQEN = new QITestResult("TD_1_10_3_11 : Verify PRx requesting 360kHz operating frequency in SRQ/en packet");
                    QITestResult ResultObj_EPTRep = new QITestResult("TD_1_10_3_11 : Verify EPT/rep packet");
                    QITestResult ResultObj_IllegalPktBSUT = new QITestResult("TD_1_10_3_11 : Verify PTx entering negotiation phase", 2);
                    QITestResult ResultObj_validateIllegalPKt = new QITestResult(string.Format("TD_1_10_3_11 : Verify illegal packet {0}", illegalMessage), 3);
                    QITestResult ResultObj_validateTerminatePKt = new QITestResult("TD_1_10_3_11 : Verify timing of voltage drop from illegal to shutdown packet", 4);

                    // Every phase search below runs over this full captured phase list, differing
                    // only in the phase type, phase index and message arguments passed with it.
                    QIPhaseControl expectedIllegal_act = QIPktData.QIPhaseControl;

                    // The helper maps the illegal message to the phase type it is expected in.
                    // Unknown ends validation without adding any sub-result.
                    Phase_Type expectedPhase = ObjComm.obj_MPPhelper.expectedPhaseBasedOnIllegal(illegalMessage);
                    if (expectedPhase != Phase_Type.Unknown)
                    {
                        // Finds the first negotiation phase, searched with index 0. Its qIMsgs
                        // feed the SRQ/freqsel and SRQ/en checks, and its index anchors the later
                        // searches.
                        QIPhaseControl expectedNegotiationPhase_act = ObjComm.obj_MPPhelper.GetExpectedQIphase(expectedIllegal_act, Phase_Type.Negotiation_phase, 0);
                        if (expectedNegotiationPhase_act != null)
                        {
                            // Takes the last PTchBasedPings message in this phase, filtered on the
                            // PTFrqConfg element with the arguments 240 and -1. A null here is
                            // reported as a missing SRQ/freqsel packet.
                            QIMsg lastQIMsgForPRMCFG = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(expectedNegotiationPhase_act.qIMsgs, MsgType.PTchBasedPings, MsgDecodedEnum.PTFrqConfg, 240, -1);
                            if (lastQIMsgForPRMCFG != null)
                            {

                                QIMsgElement PRMCFGresp = lastQIMsgForPRMCFG.iMsgElements.GetMsgElement(MsgDecodedEnum.PRCmdFld);
                                // PRCmdFld must equal 1 to continue. Any other value records Error
                                // on the SRQ/freqsel result and stops the chain.
                                if (PRMCFGresp.ParamValue == 1)
                                {
                                    // The response is looked up among the same phase's messages by
                                    // its ResponeCmndValue element. A null response records Error
                                    // and stops the chain.
                                    QIMsg tempPkt_rsp = ObjComm.obj_MPPhelper.GetQImessageResponse(expectedNegotiationPhase_act.qIMsgs, lastQIMsgForPRMCFG, MsgDecodedEnum.ResponeCmndValue);
                                    if (tempPkt_rsp != null)
                                    {
                                        // A response that is not APig records Error but does not
                                        // stop the chain, so later sub-results are still added
                                        // after this one.
                                        if (tempPkt_rsp.msgType != MsgType.APig)
                                        {
                                            ResultObj_SRQFreqSel.UpdateTestResult(TestResult.Error);
                                            ResultObj_SRQFreqSel.UpdateTestDesc("Ack response for SRQ/freqsel packet was not found. Verify setup and rerun.");
                                            testobj.AddTest(ResultObj_SRQFreqSel, true);
                                        }
                                        // Repeats the search above with 0.00 in place of 240 to
                                        // get the SRQ/en packet. Its response is checked for APig
                                        // in the same way.
                                        QIMsg tempPkt_PTchpkt = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(expectedNegotiationPhase_act.qIMsgs, MsgType.PTchBasedPings, MsgDecodedEnum.PTFrqConfg, 0.00, -1);
                                        if (tempPkt_PTchpkt != null)
                                        {
                                            QIMsg tempPkt_PTchrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(expectedNegotiationPhase_act.qIMsgs, tempPkt_PTchpkt, MsgDecodedEnum.ResponeCmndValue);
                                            if (tempPkt_PTchrsp != null)
                                            {
                                                if (tempPkt_PTchrsp.msgType != MsgType.APig)
                                                {
                                                    ResultObj_SRQSRQEN.UpdateTestResult(TestResult.Error);
                                                    ResultObj_SRQSRQEN.UpdateTestDesc("Ack response for SRQ/en packet was not found. Verify setup and rerun.");
                                                    testobj.AddTest(ResultObj_SRQSRQEN, true);
                                                }
                                                // The 128kHz PT phase is searched from the first
                                                // negotiation phase's index. A missing phase or a
                                                // missing EPTCdRsn packet records Error on the EPT
                                                // result, but unlike the earlier checks the chain
                                                // carries on to the negotiation search below.
                                                QIPhaseControl qIPhaseControl_144k_ept = ObjComm.obj_MPPhelper.GetExpectedQIphase(expectedIllegal_act, Phase_Type.PingPT_128_, expectedNegotiationPhase_act.index);
                                                if (qIPhaseControl_144k_ept != null)
                                                {
                                                    QIMsg expectedEPTpkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhaseControl_144k_ept, MsgType.EPTCdRsn);
                                                    if (expectedEPTpkt == null)
                                                    {
                                                        ResultObj_EPTRep.UpdateTestResult(TestResult.Error);
                                                        ResultObj_EPTRep.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.");
                                                        testobj.AddTest(ResultObj_EPTRep, true);
                                                    }
                                                }
                                                else
                                                {
                                                    ResultObj_EPTRep.UpdateTestResult(TestResult.Error);
                                                    ResultObj_EPTRep.UpdateTestDesc("128KHz PT phase was not found. Verify setup and rerun.");
                                                    testobj.AddTest(ResultObj_EPTRep, true);
                                                }

                                                // Runs a second negotiation phase search, starting
                                                // from the first one's index. If it is null, Error
                                                // goes on the negotiation-entry result and the
                                                // illegal-packet and timing checks are skipped.
                                                QIPhaseControl expectedNegotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(expectedIllegal_act, Phase_Type.Negotiation_phase, expectedNegotiationPhase_act.index);
                                                if (expectedNegotiationPhase != null)
                                                {
                                                    int expectedPhaseIndex = expectedNegotiationPhase.index;
                                                    // The illegal packet's phase search gets the later
                                                    // negotiation phase's index, except when the helper
                                                    // expects the illegal packet in the negotiation
                                                    // phase itself. Then the first negotiation phase's
                                                    // index is used. For example, with indexes 3 and 5
                                                    // and expectedPhase Negotiation_phase, the search is
                                                    // given 3; with any other phase type it is given 5.
                                                    if (expectedPhase == Phase_Type.Negotiation_phase) expectedPhaseIndex = expectedNegotiationPhase_act.index;
                                                    // Finding this phase is enough to record PASS on the
                                                    // illegal-packet result. The packet is then fetched
                                                    // from it for its start time and mapping.
                                                    QIPhaseControl actual_NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(expectedIllegal_act, expectedPhase, expectedPhaseIndex, 0, illegalMessage);
                                                    if (actual_NegPhase != null)
                                                    {
                                                        // The packet's dStartTime goes into the description.
                                                        // Its GlobalPktIndex and dStopTime later feed the
                                                        // timing mapping.
                                                        QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(actual_NegPhase, illegalMessage);

                                                        ResultObj_validateIllegalPKt.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResultObj_validateIllegalPKt, Illegal_Pkt, "Tester initiated illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime, Units.MILLI) + ".");

                                                        testobj.AddTest(ResultObj_validateIllegalPKt, true);


                                                        // The PRoff phase is searched from the later
                                                        // negotiation phase's index, with PRoff as the
                                                        // message argument. If none is found, the timing
                                                        // result is FAIL without a measured value.
                                                        QIPhaseControl actual_PrTxOffPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(expectedIllegal_act, Phase_Type.PRoff, expectedNegotiationPhase.index, 0, MsgType.PRoff);

                                                        if (actual_PrTxOffPhase != null)
                                                        {
                                                            // Takes the first PRoff message whose message index
                                                            // follows the illegal packet, so a PRoff recorded
                                                            // before the injection is not used for the timing.
                                                            QIMsg PRTxOffPkt = actual_PrTxOffPhase.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && x.msgType == MsgType.PRoff);
                                                            double dTT_terminate = ObjComm.obj_MPPhelper.VerifyTimingParams(Illegal_Pkt, PRTxOffPkt, MPP_TimingParam.tT_Terminate);

                                                            // A return of -1 from VerifyTimingParams is treated
                                                            // as no measurement. That fails the timing result
                                                            // with the no-power-removal message.
                                                            if (dTT_terminate != -1)
                                                            {
                                                                // A 128kHz PT phase carrying PTx_0xFF19, searched
                                                                // from the PRoff phase's index, fails the result
                                                                // regardless of timing. When none is found, the
                                                                // measured time decides.
                                                                QIPhaseControl actual_PrTxOffPhase_offpkt = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PingPT_128_, actual_PrTxOffPhase.index, 0, MsgType.PTx_0xFF19);
                                                                if (actual_PrTxOffPhase_offpkt == null)
                                                                {
                                                                    // Passes only when 0 < T_terminate <= 0.028 s. For
                                                                    // example, 0.015 passes, while 0.030 or exactly 0
                                                                    // fails.
                                                                    ResultObj_validateTerminatePKt.UpdateTestResult(dTT_terminate > 0 && dTT_terminate <= 0.028 ? TestResult.PASS : TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResultObj_validateTerminatePKt, Illegal_Pkt.GlobalPktIndex, PRTxOffPkt.dStartTime, Illegal_Pkt.dStopTime, "Measured T_terminate is " + StaticHelpers.FormatTime(dTT_terminate, Units.MICRO) + ", limit [<=28ms].");
                                                                }
                                                                else
                                                                {
                                                                    // This branch still maps the measured time into the
                                                                    // description, so the report shows the value even
                                                                    // though the result is FAIL.
                                                                    ResultObj_validateTerminatePKt.UpdateTestResult(TestResult.FAIL);
                                                                    ResultObj_validateTerminatePKt.UpdateTestDesc(string.Format("Power transmitter failed to detach after illegal packet: {0}.", illegalMessage));
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResultObj_validateTerminatePKt, Illegal_Pkt.GlobalPktIndex, PRTxOffPkt.dStartTime, Illegal_Pkt.dStopTime, "Measured T_terminate is " + StaticHelpers.FormatTime(dTT_terminate, Units.MICRO) + ", limit [<=28ms].");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // No measurement mapping is written here, only the
                                                                // fixed description.
                                                                ResultObj_validateTerminatePKt.UpdateTestResult(TestResult.FAIL);
                                                                ResultObj_validateTerminatePKt.UpdateTestDesc("BSUT did not remove the power signal after an illegal packet");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            ResultObj_validateTerminatePKt.UpdateTestResult(TestResult.FAIL);
                                                            ResultObj_validateTerminatePKt.UpdateTestDesc("BSUT did not remove the power signal after an illegal packet");
                                                        }
                                                        // The timing result is added whichever branch above
                                                        // set it, always after the illegal-packet result.
                                                        testobj.AddTest(ResultObj_validateTerminatePKt, true);
                                                    }
                                                    else
                                                    {
                                                        // A missing illegal-packet phase records Error and
                                                        // skips the timing check, so the timing result is
                                                        // never added in this case.
                                                        ResultObj_validateIllegalPKt.UpdateTestResult(TestResult.Error);
                                                        ResultObj_validateIllegalPKt.UpdateTestDesc("Illegal data packet was not found. Verify setup and rerun.");
                                                        testobj.AddTest(ResultObj_validateIllegalPKt, true);
                                                    }
                                                }
                                                else
                                                {
                                                    ResultObj_IllegalPktBSUT.UpdateTestResult(TestResult.Error);
                                                    ResultObj_IllegalPktBSUT.UpdateTestDesc("BSUT did not enter negotiation phase at 360kHz. Verify setup and rerun.");
                                                    testobj.AddTest(ResultObj_IllegalPktBSUT, true);
                                                }
                                            }
                                            else
                                            {
                                                ResultObj_SRQSRQEN.UpdateTestResult(TestResult.Error);
                                                ResultObj_SRQSRQEN.UpdateTestDesc("Response for SRQ/en packet was not found. Verify setup and rerun.");
                                                testobj.AddTest(ResultObj_SRQSRQEN, true);
                                            }
                                        }
                                        else
                                        {
                                            ResultObj_SRQSRQEN.UpdateTestResult(TestResult.Error);
                                            ResultObj_SRQSRQEN.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                            testobj.AddTest(ResultObj_SRQSRQEN, true);
                                        }
                                    }
                                    else
                                    {
                                        ResultObj_SRQFreqSel.UpdateTestResult(TestResult.Error);
                                        ResultObj_SRQFreqSel.UpdateTestDesc("Response for SRQ/freqsel packet was not found. Verify setup and rerun.");
                                        testobj.AddTest(ResultObj_SRQFreqSel, true);
                                    }
                                }
                                else
                                {
                                    ResultObj_SRQFreqSel.UpdateTestResult(TestResult.Error);
                                    ResultObj_SRQFreqSel.UpdateTestDesc("Preferred frequency was not set to 360kHz in SRQ/freqsel packet. Verify setup and rerun.");
                                    testobj.AddTest(ResultObj_SRQFreqSel, true);
                                }

                            }
                            else
                            {
                                ResultObj_SRQFreqSel.UpdateTestResult(TestResult.Error);
                                ResultObj_SRQFreqSel.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                                testobj.AddTest(ResultObj_SRQFreqSel, true);
                            }
                        }
                        else
                        {
                            // Reached when no negotiation phase is found at all. The failure is
                            // recorded on the SRQ/freqsel result because that is the first check
                            // in the chain.
                            ResultObj_SRQFreqSel.UpdateTestResult(TestResult.Error);
                            ResultObj_SRQFreqSel.UpdateTestDesc("Negotiation phase sequence was not found. Verify setup and rerun.");
                            testobj.AddTest(ResultObj_SRQFreqSel, true);
                        }
                    }

                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} --> {1}", testCase.TestId, "ValidateSubtest()" + exp?.ToString()));
                testobj?.UpdateTestResult(TestResult.Error);
            }
            return retVal;
        }

        /// <summary>
        /// Function to get the illegal packet based on the sub test ID
        /// </summary>
        private MsgType illegalPacketBasedOnEnum(int testCaseID)
        {
            // A pure mapping from sub-test ID to message type, used the same way by execution and
            // validation. For example, sub-test 21 gives PRMloss and sub-test 13 gives
            // UndefinedMessage.
            switch (testCaseID)
            {
                case 14: return MsgType.PRMan;
                case 15: return MsgType.PRMfmt;
                case 16: return MsgType.PRMcap;
                case 17: return MsgType.PRMaxRtn;
                case 18: return MsgType.Simultaneous_Auxilory_Data_Control;
                case 19: return MsgType.Simultaneous_Data_Stream_Response;
                case 20: return MsgType.Simultaneous_Auxiliary_Data_Transport_1_even;
                case 21: return MsgType.PRMloss;
                case 22: return MsgType.PRMsiss;
                case 23: return MsgType.MPP_Extended_Identification;
                case 24: return MsgType.PTidf;
                case 25: return MsgType.PTx_0xFF19;
                case 26: return MsgType.PFman;
                case 27: return MsgType.Power_Loss_Accounting;
                default: return MsgType.UndefinedMessage;
            }
        }

        /// <summary>
        /// Function to get the illegal packet data bytes based on the illegal packet type
        /// </summary>
        private List<byte> IllegaByteList(MsgType illegalMsgType)
        {
            // Builds a new list on each call, holding a fixed payload of two to nine bytes for the
            // message type. Any type without its own branch, including UndefinedMessage, gets the
            // two-byte fallback at the end.
            List<byte> qx = new List<byte>();
            if (illegalMsgType == MsgType.PTidf)
            {
                qx.Add((byte)0x01); qx.Add((byte)0x09);
            }
            else if (illegalMsgType == MsgType.PRMan)
            {
                qx.Add((byte)0x05); qx.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.PRMfmt)
            {
                qx.Add((byte)0x06); qx.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.PRMcap)
            {
                qx.Add((byte)0x09); qx.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.PRMaxRtn)
            {
                qx.Add((byte)0x15); qx.Add((byte)0xff);
            }
            else if (illegalMsgType == MsgType.Simultaneous_Auxilory_Data_Control)
            {
                qx.Add((byte)0x48); qx.Add((byte)0x08); qx.Add((byte)0x09); qx.Add((byte)0xff); qx.Add((byte)0xff);
            }
            else if (illegalMsgType == MsgType.Simultaneous_Data_Stream_Response)
            {
                qx.Add((byte)0x38); qx.Add((byte)0x01); qx.Add((byte)0x09); qx.Add((byte)0x04);
            }
            else if (illegalMsgType == MsgType.Simultaneous_Auxiliary_Data_Transport_1_even)
            {
                qx.Add((byte)0x26); qx.Add((byte)0x10); qx.Add((byte)0xff);
            }
            else if (illegalMsgType == MsgType.PRMloss)
            {
                qx.Add((byte)0x51); qx.Add((byte)0x10); qx.Add((byte)0x10); qx.Add((byte)0x10);
                qx.Add((byte)0x10); qx.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.PRMsiss)
            {
                qx.Add((byte)0x71); qx.Add((byte)0x10); qx.Add((byte)0x10); qx.Add((byte)0x10);
                qx.Add((byte)0x10); qx.Add((byte)0x10); qx.Add((byte)0x10); qx.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.MPP_Extended_Identification)
            {
                qx.Add((byte)0x81); qx.Add((byte)0xfe); qx.Add((byte)0x10); qx.Add((byte)0x10);
                qx.Add((byte)0x10); qx.Add((byte)0x10); qx.Add((byte)0x10); qx.Add((byte)0x10);
                qx.Add((byte)0x10);
            }
            else if (illegalMsgType == MsgType.PTx_0xFF19)
            {
                qx.Add((byte)0x19); qx.Add((byte)0x09);
            }
            else if (illegalMsgType == MsgType.PFman)
            {
                qx.Add((byte)0x03); qx.Add((byte)0x09);
            }
            else if (illegalMsgType == MsgType.Power_Loss_Accounting)
            {
                qx.Add((byte)0x58); qx.Add((byte)0x20); qx.Add((byte)0x10); qx.Add((byte)0x10);
                qx.Add((byte)0x10); qx.Add((byte)0x10);
            }
            else
            {
                qx.Add((byte)0xff); qx.Add((byte)0xff);
            }
            return qx;
        }
        #endregion
    }
}
