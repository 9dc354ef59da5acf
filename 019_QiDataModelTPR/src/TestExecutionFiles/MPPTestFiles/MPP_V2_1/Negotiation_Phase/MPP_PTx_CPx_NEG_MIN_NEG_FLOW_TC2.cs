/*
 * Runs and grades an MPP negotiation-phase test case on the U coil. ExecuteTestcase tells the
 * tester to start the case, disconnects the A11 coil, connects the U coil and waits for traffic.
 * It then stores the captured messages as a QIvalidationhelper in the inherited
 * qIvalidationhelpers list. ValidateTest passes the first stored helper to ValidateSubTest, which
 * walks the captured phases in order: identification with its XID, negotiation with SRQ/FreqSel
 * and SRQ/en, power transfer ending in an EPT, then the deselect and digital ping, and a second
 * identification and negotiation checked for an ECAP exchange. Each check becomes a numbered
 * sub-result on the case result, so ExecuteTestcase must run before ValidateTest.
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
    public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC2 : TCExecutionAbstract
    {
        
        public override void PreExecutionCheck()
        { }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Capture step only: it records messages and judges nothing. All grading happens later in
        /// ValidateTest, which reads what this method appended.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            // Start_Service and Stop_Service bracket the run with the same TestId, and the stop
            // runs whether or not the case was selected.
            ObjComm.Start_Service(this.testCase.TestId);
            // An unselected case captures nothing, so qIvalidationhelpers stays empty and
            // ValidateTest reports the capture failure.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Coil_U;
                // The coil passed here must match the one connected below and the one stored with
                // the captured messages, because all three use the same coilType variable.
                ObjComm.startTestCase_MPP(9, coilType, MPP_TestCase_Phase.Negotiation_Phase);
                // The order matters: the A11 coil is disconnected before the U coil is connected,
                // so the capture starts from a fresh connection on the coil under test.
                ObjComm.Pol_UserInteractions(TestAction.AC_Disconnect, CoilType.Coil_A11, true, true);
                ObjComm.Pol_UserInteractions(TestAction.AC_Connect, coilType, true, true);
                // Blocks until the tester reports enough valid messages or the wait gives up. The
                // empty StatusMessage supplies no expected status elements.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The messages returned by Getupdatedmsgs are wrapped with index 0 and the coil
                // type. ValidateTest reads this entry back as qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),0, coilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return retValue;
        }

        /// <summary>
        /// Only the first captured helper is graded, even if more than one was added.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the case's current overall result back through UpdateTestResult after the
                // sub-results have been added, so the framework records it once grading is done.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list means ExecuteTestcase stored nothing, so the case fails
                // with a setup message instead of being validated.
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retValue;
        }

        /// <summary>
        /// Each phase lookup passes the index of the phase found before it, so later phases are
        /// only searched after earlier ones. A missing phase fails the sub-result that would have
        /// checked it, adds it, and skips every check nested below it.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool flag = false;
            try
            {
                // The second constructor argument, 0 to 6, is the sub-result's position in the
                // report. The results are created up front but only added once their check has run
                // or failed.
                QITestResult XIDpacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify tester XID request", 0);
                QITestResult NegoPhase_SRQFreqselPacketandAck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/Freqsel packet and it's ACK response", 1);
                QITestResult NegoPhase_SRQEnPacketandAck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en data packet and it's ACK response", 2);
                QITestResult PowerTransferReport = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", 3);
                QITestResult powerRemovedanddigitalPing = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify PTxDUT removes the power signal and restarts the Digital Ping at 360 kHz", 4);
                QITestResult XID360 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360kHz XID packet", 5);
                QITestResult ECAP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : In 360kHz MPP negotiation, verify tester is sending ECAP and its response", 6);
                // Searches from the start of the capture for an identification phase that holds an
                // Extended_Identification message. Its index becomes the starting point for the
                // negotiation search.
                var IdentPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,0,0,MsgType.Extended_Identification,0);
                if(IdentPhase != null)
                {
                    var XIDmsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IdentPhase.qIMsgs, MsgType.MPP_MPPDescriptor, MsgDecodedEnum.MPPdescriptor_birectionalCommunication);
                    if (XIDmsg != null)
                    {
                        // Verifies the MPP descriptor message found in the identification phase
                        // against the fixed values 254 and 0.
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XIDpacket, XIDmsg, 254, 0);
                        testobj.AddTest(XIDpacket);
                        // Starting the search at IdentPhase.index means a negotiation phase
                        // captured before the identification phase is not accepted.
                        var NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, IdentPhase.index, 0, MsgType.Specific_Request);
                        if(NegPhase != null)
                        {
                            // FreqSel and Enable_Authentication are looked up in the same
                            // negotiation message list, each expected to be answered with an ACK,
                            // with values 1 and 0 respectively.
                            ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(NegoPhase_SRQFreqselPacketandAck, NegPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.FreqSel, 1, MsgType.ACK, true, true);
                            testobj.AddTest(NegoPhase_SRQFreqselPacketandAck);
                            ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(NegoPhase_SRQEnPacketandAck, NegPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Enable_Authentication, 0, MsgType.ACK, true, true);
                            testobj.AddTest(NegoPhase_SRQEnPacketandAck);
                            // Unlike the other lookups, this one starts at index 0, so it returns
                            // the first power transfer phase in the capture, not one searched for
                            // after the negotiation phase.
                            var PowerPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0,MsgType.NONE);
                            if(PowerPhase != null)
                            {
                                // Expects an End_Power_Transfer packet carrying the renewal
                                // reason, checked against the value 12.
                                ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(PowerTransferReport, PowerPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EPT_EPTReasonSpecific_renewal, 12);
                                testobj.AddTest(PowerTransferReport);
                                // Deselect and digital ping are chained by index: the deselect
                                // must follow the power phase, and the ping must follow the
                                // deselect.
                                var Tdeselect = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Tdeselect, PowerPhase.index, 0, MsgType.NONE);
                                if (Tdeselect != null)
                                {
                                    var digitalPingphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Digital_Ping_6_780_kHz, Tdeselect.index, 0, MsgType.NONE);
                                    if(digitalPingphase != null)
                                    {
                                        powerRemovedanddigitalPing.UpdateTestResult(TestResult.TR_PASS);
                                        // The first message of the ping phase is passed in so the
                                        // pass is mapped to a captured packet. FirstOrDefault
                                        // yields null if that phase holds no messages.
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
                                    // With no deselect phase after the power phase, the ping
                                    // search is skipped and this result fails.
                                    powerRemovedanddigitalPing.UpdateTestResult(TestResult.TR_FAIL);
                                    powerRemovedanddigitalPing.UpdateTestDesc("Power signal not removed after EPT/rep", -1);
                                }
                                // Added on every path through the deselect and ping checks.
                                testobj.AddTest(powerRemovedanddigitalPing);

                                // Runs whether or not the deselect and ping checks passed, because
                                // it only depends on PowerPhase. It looks for the next
                                // identification phase after the power phase.
                                var MPPIdentificationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PowerPhase.index, 0, MsgType.NONE);
                                if (MPPIdentificationPhase != null)
                                {
                                    var XIDPacket360kHz = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPPIdentificationPhase.qIMsgs, MsgType.MPP_MPPDescriptor, MsgDecodedEnum.MPPdescriptor_birectionalCommunication);
                                    if(XIDPacket360kHz != null)
                                    {
                                        // Uses the same descriptor check and values as the first
                                        // XID, applied to the second identification phase.
                                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XID360, XIDPacket360kHz, 254, 0);
                                        testobj.AddTest(XID360);
                                        var MPPNegotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, MPPIdentificationPhase.index, 0, MsgType.NONE);
                                        if(MPPNegotiationPhase != null)
                                        {
                                            // Expects an MPP_ECAP packet answered with an ACK. The
                                            // check is given -1 as its value and false as its
                                            // final flag, where the earlier negotiation checks
                                            // pass true.
                                            ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(ECAP, MPPNegotiationPhase.qIMsgs, MsgType.MPP_ECAP, MsgDecodedEnum.MPPECAP_packetIdentification, -1, MsgType.ACK, true, false);
                                        }
                                        else
                                        {
                                            ECAP.UpdateTestResult(TestResult.TR_FAIL);
                                            ECAP.UpdateTestDesc("Negotiation phase at 360kHz operating frequency was not found. Verify setup and rerun.", -1);
                                        }
                                        // The ECAP result is added both when the check ran and
                                        // when the second negotiation phase was missing.
                                        testobj.AddTest(ECAP);
                                    }
                                    else
                                    {
                                        // The failure for a missing second XID is recorded on
                                        // XID360, and ECAP is never added.
                                        XID360.UpdateTestResult(TestResult.TR_FAIL);
                                        XID360.UpdateTestDesc("XID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.", -1);
                                        testobj.AddTest(XID360);
                                    }                                   
                                }
                                else
                                {
                                    // With no second identification phase, XID360 carries the
                                    // failure and ECAP is left out of the report.
                                    XID360.UpdateTestResult(TestResult.TR_FAIL);
                                    XID360.UpdateTestDesc("Identification and configuration phase at 360kHz operating frequency was not found. Verify setup and rerun.", -1);
                                    testobj.AddTest(XID360);
                                }
                            }
                            else
                            {
                                // A missing power phase ends the chain here, so sub-results 4 to 6
                                // are never added.
                                PowerTransferReport.UpdateTestResult(TestResult.TR_FAIL);
                                PowerTransferReport.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.", -1);
                                testobj.AddTest(PowerTransferReport);
                            }                            
                        }
                        else
                        {
                            // The negotiation failure is recorded on the FreqSel result alone, and
                            // the SRQ/en result is not added.
                            NegoPhase_SRQFreqselPacketandAck.UpdateTestResult(TestResult.TR_FAIL);
                            NegoPhase_SRQFreqselPacketandAck.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.", -1);
                            testobj.AddTest(NegoPhase_SRQFreqselPacketandAck);
                        }
                    }
                    else
                    {
                        // A missing descriptor message fails XIDpacket, and no later phase is
                        // searched.
                        XIDpacket.UpdateTestResult(TestResult.TR_FAIL);
                        XIDpacket.UpdateTestDesc("XID packet not found in identification and configuration phase. Verify setup and rerun.", -1);
                        testobj.AddTest(XIDpacket);
                    }
                }
                else
                {
                    // With no identification phase, the failure goes on the parent result itself
                    // and no sub-results are added.
                    testobj.UpdateTestResult(TestResult.TR_FAIL);
                    testobj.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.",-1);
                }      
            }
            catch (Exception exception)
            {
                // Exceptions are logged and not rethrown, so sub-results added before the throw
                // stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Customized, this.testCase.TestId + " --> ValidateSubtest()" + exception?.ToString());
            }
            return flag;
        }
    }
}
