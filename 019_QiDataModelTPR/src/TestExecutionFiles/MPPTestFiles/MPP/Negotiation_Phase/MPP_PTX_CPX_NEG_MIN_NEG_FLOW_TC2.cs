/*
 * Runs an MPP PTx negotiation test against the device and then grades the captured Qi message
 * trace step by step. ExecuteTestcase starts the service, drives the test case through its user
 * interactions, waits for messages and stores one validation helper built from them in
 * qIvalidationhelpers. ValidateTest passes the first stored helper to ValidateSubTest.
 * ValidateSubTest walks the phases in order: ID and XID, the 360 kHz SRQ/freqsel request and its
 * ACK, the SRQ end-negotiation packet, a second ID and XID, then ECAP and its ACK. ValidateTest
 * reads only what ExecuteTestcase stored, so the two must run in that order.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// Test case for the PTx negotiation flow on the MPP_PTX coil, plugged into the framework
    /// through the TCExecutionAbstract overrides below.
    /// </summary>
    public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing has to be prepared before execution for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {
            
        }
        /// <summary>
        /// Returning true lets execution go ahead with no pre-validation condition.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Collects the message trace that ValidateTest grades later; it does not grade anything
        /// itself.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
           

            // Start_Service here and Stop_Service at the end bracket the run. Stop_Service is
            // outside the selection check, so it runs for unselected tests too.
            ObjComm.Start_Service(testCase.TestId);

            // Messages are captured and a helper is stored only when the test is selected.
            // Otherwise nothing is added and ValidateTest takes its empty-list branch.
            if (testCase.TestResultObject.m_IsSelected)
            {

                // The same coil type goes to the test-case start, the guided-flow command and the
                // validation helper, so all three work against one coil.
                CoilType clCoilTypetouse = CoilType.MPP_PTX;
                // Starts the MPP test case in the Negotiation_Phase stage with this coil; the
                // trailing flags and the leading number are passed as they stand.
                ObjComm.startTestCase_MPP(9, clCoilTypetouse, MPP_TestCase_Phase.Negotiation_Phase,true, true);
                // Leaves initialization before the guided-flow command is sent, so the flow starts
                // from a running state.
                ObjComm.Pol_UserInteractions(TestAction.ExitInitialization);
                ObjComm.Pol_UserInteractions(TestAction.GuidedFlowCommand, clCoilTypetouse);
                // Blocks until valid messages are collected, using the framework's firmware update
                // counter as its reference; an empty status message is passed as the starting
                // value.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Wraps the updated messages in a helper tagged with the EndPT_Req subtest and
                // this coil type. ValidateTest reads only the first helper in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.EndPT_Req, clCoilTypetouse));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        /// <summary>
        /// Turns the captured data into the final result of the test.
        /// </summary>
        public override bool ValidateTest()
        {
            bool flag = false;

            // An empty list means ExecuteTestcase stored no capture, for example when the test was
            // not selected.
            if(qIvalidationhelpers.Count>0)
            {
                // Adds the subtests to the test result object using the first captured helper.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the object's current TestResult back through UpdateTestResult once the
                // subtests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a capture the whole test is marked Invalid rather than FAIL, because
                // nothing was measured.
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc( "Could not capture complete messages, Verify the setup and rerun");
            }



            return flag;
        }

        /// <summary>
        /// Builds up to eight subtests and adds them to testobj as the trace is walked. Each check
        /// is nested inside the one before it. When a packet or phase is missing, that subtest is
        /// marked Invalid and added, and no later subtest is added. If an exception is thrown, it
        /// is logged and the subtests added so far stay in testobj.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool flag = false;
            try
            {
                // Every subtest name starts with the spec test ID, and the second argument numbers
                // the subtest from 1 to 8.
                QITestResult subResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Tester ID Packet", 1);
               
                QITestResult subResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Tester XID Request", 2);

                QITestResult subTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 128khz, Tester sending 360khz request in Freq/sel packet", 3);

                QITestResult subResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify After PTx ACK", 4);

                QITestResult subTest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en & EPT/re are sent from tester", 5);

                
                QITestResult subTest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360khz ID Packet", 6);
                QITestResult subTest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360khz Extended_ID Packet", 7);


                QITestResult subTest8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : In 360khz MPP negotiation, verify tester is sending ECAP & its response", 8);


                // Finds the negotiation phase that contains a PTX_ID message, starting the search
                // at 0. The index of this phase anchors the lookups for the later phases.
                QIPhaseControl NegotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.PTX_ID);
                if (NegotiationPhase != null)
                {
                    // Subtest 1 is first set to PASS because the phase was found. The ID packet
                    // check below can still change the result before it is added.
                    subResult1.UpdateTestResult(TestResult.PASS);


                    subResult1.UpdateTestDesc("Tester entered ID & Config phase Phase");
                    // Finds the ID packet inside the phase found above.
                    QIMsg idPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.PTX_ID, MsgDecodedEnum.PTX_ID_Packet_2);

                    if (idPkt != null)
                    {
                        // Checks the ID packet fields against the expected values passed in and
                        // records the outcome in subtest 1.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subResult1, idPkt, 2, 0, -1, 1);


                        // Subtest 1 is added only after the packet check, so the recorded result
                        // includes that check.
                        testobj.AddTest(subResult1);
                        // Finds the extended ID packet in the same negotiation phase as the ID
                        // packet.
                        QIMsg xidPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.XID_Extended_ID, MsgDecodedEnum.MPP_XID_Packet_254);
                        if (xidPkt != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subResult2, xidPkt, 254);
                            testobj.AddTest(subResult2);


                            // Finds the selection phase with an SRQ_FreqSelection message, passing
                            // the first negotiation phase's index so this lookup is tied to the
                            // phase found earlier.
                            QIPhaseControl phase128khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Selection_Phase, NegotiationPhase.index, 0, MsgType.SRQ_FreqSelection);
                            if (phase128khz != null)
                            {
                                // Takes the last SRQ freqsel packet of the
                                // minimum-guaranteed-power kind in that phase, with 240 passed as
                                // an extra argument. This packet should carry the 360 kHz request.
                                QIMsg SRQ360 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phase128khz.qIMsgs, MsgType.SRQ_FreqSelection, MsgDecodedEnum.MPP_SRQ_FreqSel_Packet_PTXMinimumGuaranteedPower, 240);

                                if (SRQ360 != null)
                                {
                                    QIMsgElement msg2004 = SRQ360.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_MPP_PreferredFrequency);
                                    // A preferred-frequency value of 1 counts as the 360 kHz
                                    // request. Any other value is a real FAIL, not Invalid,
                                    // because the packet was present.
                                    if (msg2004.ParamValue == 1)
                                    {
                                        subTest3.UpdateTestResult(TestResult.PASS);
                                        // Maps the result to the packet and records its start time
                                        // in milliseconds in the description.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest3, SRQ360, "Tester sent SRQ/freqsel set to 360khz  at " + StaticHelpers.FormatTime(SRQ360.dStartTime, Units.mSec));
                                        testobj.AddTest(subTest3);
                                        // Looks in the same phase for the PTx reply to the SRQ
                                        // packet.
                                        QIMsg ackfromPTX = ObjComm.obj_MPPhelper.GetQImessageResponse(phase128khz.qIMsgs, SRQ360, MsgDecodedEnum.ACK);
                                        if(ackfromPTX!=null)
                                        {
                                            // A reply whose type is not ACK takes the same Invalid
                                            // path as no reply, but with a different description.
                                            if(ackfromPTX.msgType == MsgType.ACK)
                                            {
                                                subResult4.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subResult4, ackfromPTX, String.Format("PTx sent {0} at {1}", ackfromPTX.msgType, StaticHelpers.FormatTime(ackfromPTX.dStartTime, Units.mSec)));
                                                testobj.AddTest(subResult4);

                                                // Looks up an SRQ freqsel packet of the same kind in
                                                // the same phase, this time with 0 as the extra
                                                // argument. The descriptions below refer to it as
                                                // the SRQ/EndNeg packet.
                                                QIMsg srqPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(phase128khz.qIMsgs, MsgType.SRQ_FreqSelection, MsgDecodedEnum.MPP_SRQ_FreqSel_Packet_PTXMinimumGuaranteedPower, 0);
                                                if (srqPkt != null)
                                                {
                                                    // The PTx reply to this packet must be an ACK before
                                                    // the power transfer phase is checked.
                                                    QIMsg ackForEndnegpkt = ObjComm.obj_MPPhelper.GetQImessageResponse(phase128khz.qIMsgs, srqPkt, MsgDecodedEnum.ACK);
                                                    if (ackForEndnegpkt != null)
                                                    {
                                                        if (ackForEndnegpkt.msgType == MsgType.ACK)
                                                        {
                                                            //SRQ EndNeg Packet
                                                            QIPhaseControl SRQ360Negpkt = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                                                            // Subtest 5 gets its result only after the
                                                            // SRQ_NegotiationComplete packet is found in the
                                                            // power transfer phase.
                                                            if (SRQ360Negpkt != null)
                                                            {
                                                                // Finds the SRQ end-negotiation packet in the power
                                                                // transfer phase, with 12 passed as an extra
                                                                // argument.
                                                                QIMsg Scpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(SRQ360Negpkt.qIMsgs, MsgType.SRQ_NegotiationComplete, MsgDecodedEnum.MPP_SRQ_EndNeg_Packet, 12);


                                                                if (Scpkt != null)
                                                                {
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest5, Scpkt, string.Format("Tester sent {0} packet at {1}", Scpkt.msgType, StaticHelpers.FormatTime(Scpkt.dStartTime, Units.mSec)));
                                                                    subTest5.UpdateTestResult(TestResult.PASS);
                                                                    testobj.AddTest(subTest5);

                                                                    // Finds the negotiation phase that follows, anchored
                                                                    // at the power transfer phase's index. The
                                                                    // descriptions below treat it as the 360 kHz
                                                                    // negotiation.
                                                                    QIPhaseControl MPPnegotiationphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, SRQ360Negpkt.index);
                                                                    if (MPPnegotiationphase != null)
                                                                    {
                                                                        // The second ID packet is checked with the same
                                                                        // expected values used for subtest 1.
                                                                        QIMsg idPkt1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPPnegotiationphase.qIMsgs, MsgType.PTX_ID, MsgDecodedEnum.PTX_ID_Packet_2);

                                                                        if (idPkt1 != null)
                                                                        {
                                                                            // Subtest 6 gets its result from the packet check
                                                                            // alone, with no separate PASS set first.
                                                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subTest6, idPkt1, 2, 0, -1, 1);
                                                                            testobj.AddTest(subTest6);

                                                                            // Finds the extended ID packet inside the later
                                                                            // negotiation phase.
                                                                            QIMsg xidPkt1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPPnegotiationphase.qIMsgs, MsgType.XID_Extended_ID, MsgDecodedEnum.MPP_XID_Packet_254);
                                                                            if (xidPkt1 != null)
                                                                            {
                                                                                // Applies the same extended ID check used for
                                                                                // subtest 2, now to the later negotiation.
                                                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subTest7, xidPkt1, 254);
                                                                                testobj.AddTest(subTest7);

                                                                                //360 khz Negotiation phase
                                                                                QIPhaseControl Negotiation360Khzphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Selection_Phase, MPPnegotiationphase.index);
                                                                                // Subtest 8 is filled in by every branch below and
                                                                                // added once after them, so it always appears when
                                                                                // this point is reached.
                                                                                if (Negotiation360Khzphase != null)
                                                                                {
                                                                                    // Finds the ECAP operation command in the later
                                                                                    // selection phase.
                                                                                    QIMsg Ecappkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Negotiation360Khzphase.qIMsgs, MsgType.MPP_OpCmd_ECAP, MsgDecodedEnum.ACK);

                                                                                    if (Ecappkt != null)
                                                                                    {

                                                                                        // Looks for the PTx reply to the ECAP packet in the
                                                                                        // same phase.
                                                                                        QIMsg Ackfecapfrompptx = ObjComm.obj_MPPhelper.GetQImessageResponse(Negotiation360Khzphase.qIMsgs, Ecappkt, MsgDecodedEnum.ACK);

                                                                                        if (Ackfecapfrompptx != null)
                                                                                        {
                                                                                            // Only an ACK reply passes. Any other reply type is
                                                                                            // a FAIL, while no reply at all is Invalid.
                                                                                            if (Ackfecapfrompptx.msgType == MsgType.ACK)
                                                                                            {
                                                                                                subTest8.UpdateTestResult(TestResult.PASS);
                                                                                                subTest8.UpdateTestDesc("PTx sent ACK for ECAP packet");
                                                                                                // Maps the result to the ACK packet and adds its
                                                                                                // timestamp after the fixed description set above.
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest8, Ackfecapfrompptx, String.Format("PTX sent {0} at {1} ", Ackfecapfrompptx.msgType, StaticHelpers.FormatTime(Ackfecapfrompptx.dStartTime, Units.mSec)));



                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                subTest8.UpdateTestResult(TestResult.FAIL);
                                                                                                subTest8.UpdateTestDesc("PTx sent Invalid response  for ECAP packet");
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            subTest8.UpdateTestResult(TestResult.Invalid);
                                                                                            subTest8.UpdateTestDesc("PTX failed to send ACK for tester ECAP Packet");
                                                                                        }



                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        subTest8.UpdateTestResult(TestResult.Invalid);
                                                                                        subTest8.UpdateTestDesc("ECAP Packet was not found, verify setup & rerun");
                                                                                    }

                                                                                }
                                                                                else
                                                                                {
                                                                                    subTest8.UpdateTestResult(TestResult.Invalid);
                                                                                    subTest8.UpdateTestDesc("360KHZ Negotiation is missing, verify setup & rerun");
                                                                                }

                                                                                // One add covers the PASS, FAIL and both Invalid
                                                                                // outcomes set above.
                                                                                testobj.AddTest(subTest8);
                                                                                
                                                                            }
                                                                            else
                                                                            {
                                                                                // A missing extended ID ends the walk here, so
                                                                                // subtest 8 is never added.
                                                                                subTest7.UpdateTestResult(TestResult.Invalid);
                                                                                subTest7.UpdateTestDesc("Extended id packet missing in 360khz MPP Power Negotiation");
                                                                                testobj.AddTest(subTest7);
                                                                            }


                                                                        }
                                                                        else
                                                                        {
                                                                            // A missing second ID packet ends the walk here, so
                                                                            // subtests 7 and 8 are not added.
                                                                            subTest6.UpdateTestResult(TestResult.Invalid);
                                                                            subTest6.UpdateTestDesc("ID packet missing in 360khz MPP Power Negotiation");
                                                                            testobj.AddTest(subTest6);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // If the later negotiation phase is missing, subtest
                                                                        // 6 holds the Invalid result for the whole second
                                                                        // half.
                                                                        subTest6.UpdateTestResult(TestResult.Invalid);
                                                                        subTest6.UpdateTestDesc("Identification & configuration phase is missing in 360KHZ ");
                                                                        testobj.AddTest(subTest6);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // The SRQ end-negotiation packet is missing from the
                                                                    // power transfer phase, so subtest 5 is Invalid and
                                                                    // the walk stops.
                                                                    subTest5.UpdateTestResult(TestResult.Invalid);
                                                                    subTest5.UpdateTestDesc("EPT/rep packet was not found");
                                                                    testobj.AddTest(subTest5);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Without a power transfer phase none of the later
                                                                // phases are looked up.
                                                                subTest5.UpdateTestResult(TestResult.Invalid);
                                                                subTest5.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                                                testobj.AddTest(subTest5);
                                                            }
                                                           
                                                        }
                                                        else
                                                        {
                                                            // The reply was found but was not an ACK; subtest 5
                                                            // records it as Invalid rather than FAIL.
                                                            subTest5.UpdateTestResult(TestResult.Invalid);
                                                            subTest5.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg Packet packet");
                                                            testobj.AddTest(subTest5);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No reply to the SRQ packet was found, so subtest 5
                                                        // is Invalid.
                                                        subTest5.UpdateTestResult(TestResult.Invalid);
                                                        subTest5.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg packet");
                                                        testobj.AddTest(subTest5);
                                                    }

                                                }
                                                else
                                                {
                                                    // The SRQ packet needed for subtest 5 is missing, so
                                                    // subtest 5 is Invalid.
                                                    subTest5.UpdateTestResult(TestResult.Invalid);
                                                    subTest5.UpdateTestDesc("SRQ/EndNeg Packet was not found, verify setup and rerun");
                                                    testobj.AddTest(subTest5);
                                                }


                                            }
                                            else
                                            {
                                                // The reply to the 360 kHz request was not an ACK,
                                                // so subtest 4 is Invalid and the walk stops.
                                                subResult4.UpdateTestResult(TestResult.Invalid);
                                                subResult4.UpdateTestDesc("PTx failed to respond ACK for SRQ/Freqsel packet");
                                                testobj.AddTest(subResult4);
                                            }
                                        }
                                        else
                                        {
                                            // No reply to the 360 kHz request was found, so
                                            // subtest 4 is Invalid and the walk stops.
                                            subResult4.UpdateTestResult(TestResult.Invalid);
                                            subResult4.UpdateTestDesc("PTx failed to respond for SRQ/Freqsel packet");
                                            testobj.AddTest(subResult4);
                                        }


                                    }
                                    else
                                    {
                                        // The packet exists but asks for another frequency, so
                                        // this is a FAIL and no later subtests are added.
                                        subTest3.UpdateTestResult(TestResult.FAIL);
                                        subTest3.UpdateTestDesc("Preferred frequency not set to 360khz in SRQ/freqsel packet");
                                        testobj.AddTest(subTest3);
                                    }
                                }
                                else
                                {
                                    // No SRQ freqsel packet of the expected kind was found in the
                                    // selection phase, so subtest 3 is Invalid.
                                    subTest3.UpdateTestResult(TestResult.Invalid);
                                    subTest3.UpdateTestDesc("SRQ/FreqSelection packet was not found");
                                    testobj.AddTest(subTest3);
                                }

                            }
                            else
                            {
                                // The selection phase after the first negotiation was not found,
                                // so subtest 3 is Invalid.
                                subTest3.UpdateTestResult(TestResult.Invalid);
                                subTest3.UpdateTestDesc("Negotiation phase was not found, Verify the setup & rerun ");
                                testobj.AddTest(subTest3);
                            }

                        }
                        else
                        {
                            // The extended ID is missing from the first negotiation phase. Subtest
                            // 1 was already added, so only subtest 2 is recorded.
                            subResult2.UpdateTestResult(TestResult.Invalid);
                            subResult2.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun");
                            testobj.AddTest(subResult2);
                        }
                    }
                    else
                    {
                        // The phase was found but it has no ID packet. The PASS set earlier on
                        // subtest 1 is replaced by Invalid before it is added.
                        subResult1.UpdateTestResult(TestResult.Invalid);
                        subResult1.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun");
                        testobj.AddTest(subResult1);
                    }
                }
                else
                {
                    // No negotiation phase with a PTX_ID message exists, so only subtest 1 is
                    // recorded.
                    subResult1.UpdateTestResult(TestResult.Invalid);
                    subResult1.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun");
                    testobj.AddTest(subResult1);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test ID at Trace level. The exception goes no
                // further, so validation ends quietly with whatever subtests were already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, testCase.TestId + " --> ValidateSubtest()" + ex);

            }
            return flag;
        }



    }


}
