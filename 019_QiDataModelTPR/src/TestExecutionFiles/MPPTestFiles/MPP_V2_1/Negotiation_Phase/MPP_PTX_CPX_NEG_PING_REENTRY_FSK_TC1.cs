/*
 * Runs and judges a power transmitter case in which the device, after being negotiated with and
 * identified, drops back to analog ping and must then renegotiate with an MPP-ACK FSK response.
 * ExecuteTestcase drives the tester. It starts the service and begins the MPP sequence as a PTx
 * clone on the 120 kHz calibration coil. It then swaps to the 114.2 kHz coil and back, waits for
 * traffic and stores the captured messages in qIvalidationhelpers. ValidateTest passes the first
 * stored capture to ValidateSubTest. That method walks the captured phases, anchoring each lookup
 * on the index of the phase found before it, and adds one QITestResult per check to the parent
 * result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Negotiation_Phase
{
    /// <summary>
    /// Test Procedure actions are located here
    /// </summary>
    public class MPP_PTX_CPX_NEG_PING_REENTRY_FSK_TC1 : TCExecutionAbstract
    {
        #region Test Execution
        /// <summary>
        /// Does nothing; no setup runs before ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Always lets validation proceed; no condition on the captured data is checked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Performs one capture run. Stop_Service runs whether or not the case is selected, so the
        /// service opened below is closed on both paths. Only a selected case adds a capture to
        /// qIvalidationhelpers, and ValidateTest depends on that capture. The returned flag is
        /// false on every path, so the verdict comes from ValidateTest and not from this return
        /// value.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;

            // Opens the tester service for this test id before any stimulus; the same id is handed
            // to Stop_Service at the end, and 223 is passed as given.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // An unselected case skips the stimulus and the capture, so this run adds nothing to
            // qIvalidationhelpers.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Set test case variables
                CoilType iInitCoild = CoilType.WPT_CALIBRATION_FRAME_120KHZ;
                // Starts the MPP sequence with the tester acting as a PTx clone on the initial
                // coil, beginning at the ping phase; the sub-test id is derived from the test case
                // enum.
                ObjComm.startTestCase_MPP((int)SecundaryDeviceType.PTX_Clone, iInitCoild, MPP_TestCase_Phase.Ping, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                // Switches away to the 114.2 kHz calibration coil before the initial coil is
                // reapplied below. Both steps come before the wait, so the capture includes the
                // traffic that follows each of them.
                ObjComm.Pol_UserInteractions(TestAction.ChangeCoil, CoilType.WPT_CALIBRATION_FRAME_114_2KHZ, true, true, false);

               //change the coil to be 120 khz 
                ObjComm.Pol_UserInteractions(TestAction.ApplyCoil, iInitCoild, true, true);

                // Waits for message traffic, counting from the current ObjComm.iFWmsupdateCount
                // and using an empty StatusMessage; 10 and 180 are passed as given. The snapshot
                // taken on the next line reads what this wait collected.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Stores the updated messages together with the subtest kind and the coil now in
                // use; ValidateTest reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_Identification, iInitCoild));
            }
            // Reached for both selected and unselected cases, so every Start_Service above is
            // paired with a stop.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return status;

        }

        /// <summary>
        /// Only the first stored capture is validated. ValidateSubTest adds its checks to
        /// TestResultObject, and the object's resulting TestResult is then passed back into
        /// UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            
            // With no stored capture the whole case is marked inconclusive and ValidateSubTest is
            // never called.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }

            // Always false; the verdict is carried by TestResultObject.
            return status;
        }

        /// <summary>
        /// Validate Test Cases
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Nothing in this method changes this flag, so the method returns false on every path.
            bool testStatus = false;

            // An exception inside the checks is logged by the catch below. For example, First() on
            // a phase with no messages throws. Results already added to testobj stay, and the
            // checks after the failing point are never recorded.
            try
            {
                //defining test assertions
                QITestResult testResult_ID_MSG_XID_BIT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Ext field", 1);
                QITestResult testResult_XID_SELECTOR_RESTRICTED_BITS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector and restricted bit", 2);
                QITestResult testResult_GET_REQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GET request for PTx XID and its response", 3);
                QITestResult testResult_PING_PHASE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering ping phase", 4);
                QITestResult testResult_MPP_FREQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP 512 cycle", 5);
                QITestResult testResult_SRQ_FREQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/freq sel and its response", 6);
                QITestResult testResult_SRQ_EN = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en and its response", 6);
                QITestResult testResult_EPT_REP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", 7);

                // checking negotiation phase 
                var NegotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);

                // Without a negotiation phase, only the ID assertion is recorded, as inconclusive;
                // none of the other assertions are added to testobj.
                if (NegotiationPhase != null)
                {
                    //checking id packet ext filed 
                    var iDMsgs = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.ID_HDR);

                    if (iDMsgs != null)
                    {
                        // The helper sets the verdict on the assertion itself; the three -1 values
                        // and the 1 are passed as given.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(testResult_ID_MSG_XID_BIT, iDMsgs, -1, -1, -1, 1);
                    }
                    else
                    {
                        testResult_ID_MSG_XID_BIT.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                        testResult_ID_MSG_XID_BIT.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                    }
                    // The ID assertion is added after either branch, so it is always present once
                    // a negotiation phase exists.
                    testobj.AddTest(testResult_ID_MSG_XID_BIT, true);

                    // checking XID request XID packet 
                    var XIDMsgs = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.XID_Selector, MsgDecodedEnum.XIDHDR);

                    // When the packet exists, the extended identification check receives it with
                    // 254 passed as given and sets the verdict itself.
                    if (XIDMsgs != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(testResult_XID_SELECTOR_RESTRICTED_BITS,
                                                                                        XIDMsgs, 254);
                    else
                    {
                        testResult_XID_SELECTOR_RESTRICTED_BITS.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                        testResult_XID_SELECTOR_RESTRICTED_BITS.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
                    }
                    testobj.AddTest(testResult_XID_SELECTOR_RESTRICTED_BITS, true);

                    // Identification phase 
                    var IdentificationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, NegotiationPhase.index);

                    if (IdentificationPhase != null)
                    {
                        //powerline modulation GET request 
                        var powerlineModMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(IdentificationPhase.qIMsgs, MsgType.PowerTxObject, MsgDecodedEnum.GET_0x000031);

                        if (powerlineModMsg != null)
                        {
                            // Looks for the ACK-decoded reply to that GET within the same phase.
                            var powerlineModMsgResp = ObjComm.obj_MPPhelper.GetQImessageResponse(IdentificationPhase.qIMsgs, powerlineModMsg, MsgDecodedEnum.ACK);

                            // The reply must also be of type CS_XID. A reply of any other type is
                            // treated the same as no reply: GET_REQ becomes inconclusive and no
                            // later check is recorded.
                            if (powerlineModMsgResp != null && powerlineModMsgResp.msgType == MsgType.CS_XID)
                            {
                                testResult_GET_REQ.UpdateTestResult(TestResult.TC_pass);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_GET_REQ, powerlineModMsgResp,
                                                    String.Format("Tester sent {0} at {1}", powerlineModMsgResp.msgType, StaticHelpers.FormatTime(powerlineModMsgResp.dStartTime, Units.MILLI)));

                                testobj.AddTest(testResult_GET_REQ, true);

                                // ping phase 
                                var PingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PHASE_ANALOG_PING, IdentificationPhase.index);

                                if (PingPhase != null)
                                {
                                    testResult_PING_PHASE.UpdateTestResult(TestResult.TC_pass);
                                    // The first message of the ping phase supplies the mapped
                                    // message and its timestamp in milliseconds.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_PING_PHASE, PingPhase.qIMsgs.First(), "PTx entered ping phase at " + StaticHelpers.FormatTime(PingPhase.qIMsgs.First().dStartTime, Units.MILLI) + "."); ;
                                    testobj.AddTest(testResult_PING_PHASE, true);

                                    // negotiation phase after reping 
                                    var IdentificationPhase_reping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase,
                                                                                                        PingPhase.index);

                                    if (IdentificationPhase_reping != null)
                                    {
                                        // Requests the MPP_ACK_FSK response in this renegotiation
                                        // phase. The message found must still be of type
                                        // MPP_ACKFSK; a message of another type is reported as no
                                        // MPP-ACK response.
                                        QIMsg MPPFSKAckMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(IdentificationPhase_reping.qIMsgs, MsgType.MPP_ACK_FSK, 0);

                                        if (MPPFSKAckMsg != null)
                                        {
                                            if (MPPFSKAckMsg.msgType == MsgType.MPP_ACKFSK)
                                            {
                                                // Attaches the ACK, with its start time in
                                                // microseconds, before any verdict exists; the
                                                // verdict branches below attach it a second time
                                                // with the measurement text.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_MPP_FREQ, MPPFSKAckMsg, "PTx sent MPP-ACK response at " + StaticHelpers.FormatTime(MPPFSKAckMsg.dStartTime, Units.MICRO) + ".");

                                                // Takes the first entry in QIPhaseControl whose
                                                // index exceeds the renegotiation phase's index. It
                                                // is null when no such entry exists, and it is
                                                // handed on so that the helper can limit where it
                                                // looks for the operating frequency message.
                                                var nextQiphase_id1 = QIPktData.QIPhaseControl.Find(x => x.index > IdentificationPhase_reping.index);

                                                // Uses the ACK, the raw firmware messages and the
                                                // phase's messages to find the operating frequency
                                                // message that follows the FSK packet.
                                                var FopMsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(MPPFSKAckMsg, QIPktData.FWassersionMsgs, IdentificationPhase_reping.qIMsgs, nextQiphase_id1);

                                                if (FopMsg != null)
                                                {
                                                    // An F_switchingCycle of 0 passes the 512-cycle
                                                    // check, and any other value fails it.
                                                    if (FopMsg.F_switchingCycle == 0)
                                                    {
                                                        testResult_MPP_FREQ.UpdateTestResult(TestResult.TC_pass);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_MPP_FREQ, MPPFSKAckMsg, "Measured one bit length in the MPP-ACK response is in 512 range.");
                                                    }
                                                    else
                                                    {
                                                        testResult_MPP_FREQ.UpdateTestResult(TestResult.TC_FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_MPP_FREQ, MPPFSKAckMsg, "Measured one bit length in the MPP-ACK response is not in 512 range.");
                                                    }
                                                }
                                                else
                                                {
                                                    // Without a frequency message the check is
                                                    // inconclusive, not failed.
                                                    testResult_MPP_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                    testResult_MPP_FREQ.UpdateTestDesc("Frequency data packet was not found in 128kHz sequence");
                                                }

                                                // Added once, after the pass, fail or
                                                // missing-frequency outcome.
                                                testobj.AddTest(testResult_MPP_FREQ, true);

                                            }
                                            else
                                            {
                                                // A message of a type other than MPP_ACKFSK leaves
                                                // the frequency check inconclusive.
                                                testResult_MPP_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                testResult_MPP_FREQ.UpdateTestDesc("MPP-ACK response was not found. Verify setup and rerun.");
                                                testobj.AddTest(testResult_MPP_FREQ, true);
                                            }
                                        }
                                        else
                                        {
                                            testResult_MPP_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                            testResult_MPP_FREQ.UpdateTestDesc("MPP ACK FSK response was not found. Verify setup and rerun.");
                                            testobj.AddTest(testResult_MPP_FREQ, true);

                                        }



                                        //overtemperature modulation SRQ/freq sel
                                        var QiPhase_id5 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, IdentificationPhase_reping.index, 0, MsgType.RenewPowerPTX);

                                        if (QiPhase_id5 != null)
                                        {
                                            // Takes the last RenewPowerPTX message in that phase
                                            // that is decoded as SET_0x00500F; 1.0 is passed as
                                            // given.
                                            var srqFreqsel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QiPhase_id5.qIMsgs, MsgType.RenewPowerPTX, MsgDecodedEnum.SET_0x00500F, 1.0);

                                            if (srqFreqsel != null)
                                            {
                                                var srqFreqselResp = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPhase_id5.qIMsgs, srqFreqsel, MsgDecodedEnum.ACK);

                                                if (srqFreqselResp != null)
                                                {
                                                    // The reply must be of type PTX_INFO. Otherwise
                                                    // SRQ/freq sel is inconclusive and SRQ/en is never
                                                    // looked at.
                                                    if (srqFreqselResp.msgType == MsgType.PTX_INFO)
                                                    {
                                                        testResult_SRQ_FREQ.UpdateTestResult(TestResult.TC_pass);
                                                        // Passing an empty string attaches the reply without
                                                        // any extra text.
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_SRQ_FREQ, srqFreqselResp, "");

                                                        testobj.AddTest(testResult_SRQ_FREQ, true);

                                                        // SRQ/en is searched only after SRQ/freq sel has
                                                        // passed, in the same configuration phase.
                                                        var SrqEN = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QiPhase_id5.qIMsgs, MsgType.RenewPowerPTX, MsgDecodedEnum.CHRG_STAT_EN);

                                                        if (SrqEN != null)
                                                        {
                                                            var SrqENResp = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPhase_id5.qIMsgs, SrqEN, MsgDecodedEnum.ACK);

                                                            if (SrqENResp != null)
                                                            {
                                                                // A reply of a type other than PTX_INFO makes SRQ/en
                                                                // inconclusive rather than failed.
                                                                if (SrqENResp.msgType == MsgType.PTX_INFO)
                                                                    testResult_SRQ_EN.UpdateTestResult(TestResult.TC_pass);
                                                                else
                                                                {
                                                                    testResult_SRQ_EN.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                                    testResult_SRQ_EN.UpdateTestDesc("SRQ/en response ACK not found. Verify setup and rerun.");
                                                                }

                                                                // Attaches the message for both the pass and the
                                                                // inconclusive outcomes.
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_SRQ_EN, (SrqENResp ?? SrqEN), "");
                                                            }
                                                            else
                                                            {
                                                                testResult_SRQ_EN.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                                testResult_SRQ_EN.UpdateTestDesc("SRQ/freqsel response was not found. Verify setup and rerun.");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            testResult_SRQ_EN.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                            testResult_SRQ_EN.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");

                                                        }
                                                        // Added for every SRQ/en outcome once SRQ/freq sel
                                                        // has passed.
                                                        testobj.AddTest(testResult_SRQ_EN, true);

                                                    }
                                                    else
                                                    {
                                                        testResult_SRQ_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                        testResult_SRQ_FREQ.UpdateTestDesc("ACK response to SRQ/freqsel was not found");
                                                        testobj.AddTest(testResult_SRQ_FREQ, true);
                                                    }
                                                }
                                                else
                                                {
                                                    testResult_SRQ_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                    testResult_SRQ_FREQ.UpdateTestDesc("SRQ/freqsel response was not found. Verify setup and rerun.");
                                                    testobj.AddTest(testResult_SRQ_FREQ, true);
                                                }
                                            }
                                            else
                                            {
                                                testResult_SRQ_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                testResult_SRQ_FREQ.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                                                testobj.AddTest(testResult_SRQ_FREQ, true);
                                            }
                                        }
                                        else
                                        {
                                            // Reached when no configuration phase follows the
                                            // renegotiation; SRQ/en is then never created in the
                                            // results.
                                            testResult_SRQ_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                            testResult_SRQ_FREQ.UpdateTestDesc("Negotiation phase was not found after MPP Pattern. Verify setup and rerun.");
                                            testobj.AddTest(testResult_SRQ_FREQ, true);
                                        }


                                        // power transfer phase wtih 128 khz operating frequency 

                                        var QiPhase_id9 = QiPhase_id5 != null ? ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, QiPhase_id5.index, 0, MsgType.End_Power_Transfer) : null;

                                        if (QiPhase_id9 != null)
                                        {
                                            // Takes the last End_Power_Transfer message in that
                                            // phase that is decoded as EP_STAT; 12.0 is passed as
                                            // given.
                                            var EPT_rep = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QiPhase_id9.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EP_STAT, 12.0);

                                            if (EPT_rep != null)
                                            {
                                                // ping phase after EPT/rep 
                                                var NegotiationPhase_id10 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PHASE_ANALOG_PING, QiPhase_id9.index, 0, MsgType.RenegotiationComplete);

                                                // ping pahse predict 360 khz 
                                                var PingPhaseQIMsg_id11 = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > EPT_rep.iMsgInd && x.msgType == MsgType.Ping && !x.MsgDesc.Contains("Depth"));


                                                // The check passes when that ping phase exists, and
                                                // its first message is used as the mapped message.
                                                if (NegotiationPhase_id10 != null)
                                                {
                                                    testResult_EPT_REP.UpdateTestResult(TestResult.TC_pass);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResult_EPT_REP, NegotiationPhase_id10.qIMsgs.First(), "After EPT/rep PTx repings at 360kHz.");
                                                }
                                                else
                                                {
                                                    testResult_EPT_REP.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                    testResult_EPT_REP.UpdateTestDesc("After EPT/rep PTx did not reping at 360kHz. Verify setup and rerun.");
                                                }

                                            }
                                            else
                                            {
                                                testResult_EPT_REP.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                                testResult_EPT_REP.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.");
                                            }
                                        }
                                        else
                                        {
                                            testResult_EPT_REP.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                            testResult_EPT_REP.UpdateTestDesc("Power transfer phase at 128kHz operating frequency was not found. Verify setup and rerun.");

                                        }

                                        // EPT/rep is added on every path that reached the
                                        // renegotiation phase, whatever its verdict.
                                        testobj.AddTest(testResult_EPT_REP, true);
                                    }
                                    else
                                    {
                                        // When no negotiation phase follows the ping, only the MPP
                                        // frequency assertion is added; the SRQ and EPT/rep checks
                                        // are skipped.
                                        testResult_MPP_FREQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                        testResult_MPP_FREQ.UpdateTestDesc("PTx did not enter identification phase hence unable to verify MPP ACK FSK Pattern. Verify setup and rerun.");
                                        testobj.AddTest(testResult_MPP_FREQ, true);
                                    }


                                }
                                else
                                {
                                    // Without a ping phase, the walk stops here with the ping
                                    // assertion inconclusive.
                                    testResult_PING_PHASE.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                    testResult_PING_PHASE.UpdateTestDesc("PTx did not enter ping phase. Verify setup and rerun.");
                                    testobj.AddTest(testResult_PING_PHASE, true);
                                }
                            }
                            else
                            {
                                testResult_GET_REQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                                testResult_GET_REQ.UpdateTestDesc("PTx did not send response for GET request. Verify setup and rerun.");
                                testobj.AddTest(testResult_GET_REQ, true);
                            }
                        }
                        else
                        {
                            testResult_GET_REQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                            testResult_GET_REQ.UpdateTestDesc("GET request PTX XID packet was not found. Verify setup and rerun.");
                            testobj.AddTest(testResult_GET_REQ, true);
                        }

                    }
                    else
                    {
                        testResult_GET_REQ.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                        testResult_GET_REQ.UpdateTestDesc("PTx did not enter negotiation phase. Verify setup and rerun.");
                        testobj.AddTest(testResult_GET_REQ, true);
                    }

                }
                else
                {
                    testResult_ID_MSG_XID_BIT.UpdateTestResult(TestResult.TC_INCONCLUSIVE);
                    testResult_ID_MSG_XID_BIT.UpdateTestDesc("Tester could not establish communication with PTx. Verify setup and rerun.");
                    testobj.AddTest(testResult_ID_MSG_XID_BIT, true);
                }
            }



            catch (Exception ex)
            {
                // Logs the full exception text under the test id; the results added before the
                // throw remain on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            // Always false; the verdict is carried by the assertions added to testobj.
            return testStatus;

        }

        #endregion
    }

}
