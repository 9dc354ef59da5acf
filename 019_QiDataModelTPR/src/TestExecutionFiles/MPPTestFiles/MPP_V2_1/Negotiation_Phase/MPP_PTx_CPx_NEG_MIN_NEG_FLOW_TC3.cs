/*
 * Runs and grades an MPP negotiation-phase test case on the U coil, recording the exchanges of a
 * 360 kHz renegotiation. ExecuteTestcase starts the case on the tester, disconnects the A11 coil,
 * connects the U coil, waits for valid messages and appends the capture to the inherited
 * qIvalidationhelpers list. ValidateTest passes the first capture to ValidateSubTest, which walks
 * the phases in order: identification and XID, negotiation with SRQ/FreqSel and SRQ/en, power
 * transfer ending in an EPT, deselect and digital ping, then a second identification and
 * negotiation. The last check is a Get request for PTx PLAP with its returned data.
 * ExecuteTestcase must run first, since validation reads only what it stored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using System.Timers;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC3 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        { }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Drives the hardware and collects messages. Every pass or fail decision is left to
        /// ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            // The service is started and stopped with the same TestId, and the stop call runs even
            // when the case is not selected.
            ObjComm.Start_Service(this.testCase.TestId);
            // When the case is not selected nothing is captured, which ValidateTest treats as a
            // capture failure.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Coil_U;
                // The same coilType value is used for starting the case, for the connect step and
                // for the stored capture, so changing it here changes all three.
                ObjComm.startTestCase_MPP(9, coilType, MPP_TestCase_Phase.Negotiation_Phase);
                // The A11 coil is disconnected before the U coil is connected, so messages are
                // captured from a new connection on the coil under test.
                ObjComm.Pol_UserInteractions(TestAction.AC_Disconnect, CoilType.Coil_A11, true, true);
                ObjComm.Pol_UserInteractions(TestAction.AC_Connect, coilType, true, true);
                // Waits until the tester reports valid messages or the wait gives up. An empty
                // StatusMessage is passed as the expected status.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the updated message list with index 0 and the coil type. Only this first
                // entry is read back during validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, coilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return retValue;
        }

        /// <summary>
        /// Grades only qIvalidationhelpers[0]. An empty list fails the case with a setup message.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case's own result after the sub-results have been added, so the
                // framework records it once grading is done.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retValue;
        }

        /// <summary>
        /// Phases are located one after another, each search starting from the index of the
        /// previous phase. When a phase is missing, the sub-result that depended on it is failed
        /// and added, and the checks nested under it are skipped.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool flag = false;
            try
            {
                // The trailing numbers 0 to 6 order the sub-results in the report. A result only
                // appears once it has been checked or explicitly failed.
                QITestResult XIDpacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify tester XID request", 0);
                    QITestResult NegoPhase_SRQFreqselPacketandAck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/Freqsel packet and it's ACK response", 1);
                QITestResult NegoPhase_SRQEnPacketandAck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en data packet and it's ACK response", 2);
                QITestResult PowerTransferReport = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", 3);
                QITestResult powerRemovedanddigitalPing = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify PTxDUT removes the power signal and restarts the Digital Ping at 360 kHz", 4);
                QITestResult XID360 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360kHz XID packet", 5);
                QITestResult PTxPLAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : In 360kHz MPP negotiation, verify tester is sending Get request for PTx PLAP and its response", 6);
                // Searches from index 0 for an identification phase containing an
                // Extended_Identification message. Every later search is anchored on this phase's
                // index, directly or indirectly.
                var identificationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Extended_Identification);
                if (identificationPhase != null)
                {
                    var XIDmsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase.qIMsgs, MsgType.MPP_MPPDescriptor, MsgDecodedEnum.MPPdescriptor_birectionalCommunication);
                    if (XIDmsg != null)
                    {
                        // Checks the descriptor message against the fixed values 254 and 0, and
                        // the same values are used again for the second XID.
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XIDpacket, XIDmsg, 254, 0);
                        testobj.AddTest(XIDpacket);
                        // The negotiation search starts at the identification index, so only a
                        // negotiation phase after it is accepted.
                        var NegotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, identificationPhase.index, 0, MsgType.Specific_Request);
                        if (NegotiationPhase != null)
                        {
                            // Both SRQ checks read the same negotiation message list. FreqSel is
                            // checked with value 1 and Enable_Authentication with value 0, each
                            // expecting an ACK.
                            ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(NegoPhase_SRQFreqselPacketandAck, NegotiationPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.FreqSel, 1, MsgType.ACK, true, true);
                            testobj.AddTest(NegoPhase_SRQFreqselPacketandAck);
                            ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(NegoPhase_SRQEnPacketandAck, NegotiationPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Enable_Authentication, 0, MsgType.ACK, true, true);
                            testobj.AddTest(NegoPhase_SRQEnPacketandAck);
                            // This search starts at index 0, not at the negotiation index, so it
                            // returns the first power transfer phase anywhere in the capture.
                            var PowerPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.NONE);
                            if (PowerPhase != null)
                            {
                                // Expects an End_Power_Transfer packet with the renewal reason,
                                // checked against the value 12.
                                ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(PowerTransferReport, PowerPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EPT_EPTReasonSpecific_renewal, 12);
                                testobj.AddTest(PowerTransferReport);
                                // The deselect must come after the power phase, and the digital
                                // ping search below starts at the deselect index.
                                var Tdeselect = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Tdeselect, PowerPhase.index, 0, MsgType.NONE);
                                if (Tdeselect != null)
                                {
                                    var digitalPingphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Digital_Ping_6_780_kHz, Tdeselect.index, 0, MsgType.NONE);
                                    if (digitalPingphase != null)
                                    {
                                        powerRemovedanddigitalPing.UpdateTestResult(TestResult.TR_PASS);
                                        // Maps the pass to the first message of the ping phase.
                                        // FirstOrDefault yields null if the phase holds no
                                        // messages.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(powerRemovedanddigitalPing, digitalPingphase.qIMsgs.FirstOrDefault(), "Digital ping 360kHz was found");
                                    }
                                    else
                                    {
                                        powerRemovedanddigitalPing.UpdateTestResult(TestResult.TR_FAIL);
                                        powerRemovedanddigitalPing.UpdateTestDesc("Digital ping 360kHz not found, verify setup and rerun", -1);
                                    }
                                }
                                else
                                {
                                    // With no deselect after the power phase, the ping is not
                                    // searched for and the result fails.
                                    powerRemovedanddigitalPing.UpdateTestResult(TestResult.TR_FAIL);
                                    powerRemovedanddigitalPing.UpdateTestDesc("Power signal not removed after EPT/rep", -1);
                                }
                                // Added on every path through the deselect and ping checks.
                                testobj.AddTest(powerRemovedanddigitalPing);

                                // Independent of the deselect and ping outcome: it searches for
                                // the next identification phase after the power phase.
                                var MPPidentificationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PowerPhase.index, 0, MsgType.NONE);
                                if (MPPidentificationPhase != null)
                                {
                                    var XIDPacket360kHz = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPPidentificationPhase.qIMsgs, MsgType.MPP_MPPDescriptor, MsgDecodedEnum.MPPdescriptor_birectionalCommunication);
                                    if (XIDPacket360kHz != null)
                                    {
                                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XID360, XIDPacket360kHz, 254, 0);
                                        testobj.AddTest(XID360);
                                        // The second negotiation must come after the second
                                        // identification phase.
                                        var MPPNegotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, MPPidentificationPhase.index, 0, MsgType.NONE);
                                        if(MPPNegotiationPhase != null)
                                        {
                                            // Expects a Get_Request for PTx PLAP answered with
                                            // RETURNDATA, checked with value 3, and passes true
                                            // for both flags.
                                            ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(PTxPLAP, MPPNegotiationPhase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.PTxPLAP, 3, MsgType.RETURNDATA, true, true);
                                        }
                                        else
                                        {
                                            PTxPLAP.UpdateTestResult(TestResult.TR_FAIL);
                                            PTxPLAP.UpdateTestDesc("Negotiation phase at 360kHz operating frequency was not found. Verify setup and rerun.", -1);
                                        }
                                        // The PLAP result is added both when the check ran and
                                        // when the second negotiation phase was missing.
                                        testobj.AddTest(PTxPLAP);
                                    }
                                    else
                                    {
                                        // A missing second XID fails XID360, and PTxPLAP is never
                                        // added.
                                        XID360.UpdateTestResult(TestResult.TR_FAIL);
                                        XID360.UpdateTestDesc("XID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.", -1);
                                        testobj.AddTest(XID360);
                                    }
                                }
                                else
                                {
                                    // With no second identification phase, XID360 carries the
                                    // failure and PTxPLAP is left out of the report.
                                    XID360.UpdateTestResult(TestResult.TR_FAIL);
                                    XID360.UpdateTestDesc("Identification and configuration phase at 360kHz operating frequency was not found. Verify setup and rerun.", -1);
                                    testobj.AddTest(XID360);
                                }
                            }
                            else
                            {
                                // A missing power phase stops the chain, so sub-results 4 to 6 are
                                // not added.
                                PowerTransferReport.UpdateTestResult(TestResult.TR_FAIL);
                                PowerTransferReport.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.", -1);
                                testobj.AddTest(PowerTransferReport);
                            }                           
                        }
                        else
                        {
                            // The negotiation failure is recorded on the FreqSel result only, so
                            // the SRQ/en result does not appear.
                            NegoPhase_SRQFreqselPacketandAck.UpdateTestResult(TestResult.TR_FAIL);
                            NegoPhase_SRQFreqselPacketandAck.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.", -1);
                            testobj.AddTest(NegoPhase_SRQFreqselPacketandAck);
                        }
                    }
                    else
                    {
                        // Without the descriptor message no later phase is searched.
                        XIDpacket.UpdateTestResult(TestResult.TR_FAIL);
                        XIDpacket.UpdateTestDesc("XID packet not found in identification and configuration phase. Verify setup and rerun.", -1);
                        testobj.AddTest(XIDpacket);
                    }
                }
                else
                {
                    // The failure is set on the parent result, and no sub-results are added.
                    testobj.UpdateTestResult(TestResult.TR_FAIL);
                    testobj.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.",-1);
                }              
            }
            catch (Exception exception)
            {
                // The exception is logged and not rethrown, so any sub-results added before the
                // throw remain in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Customized, this.testCase.TestId + " --> ValidateSubtest()" + exception?.ToString());
            }
            return flag;
        }
    }
}
