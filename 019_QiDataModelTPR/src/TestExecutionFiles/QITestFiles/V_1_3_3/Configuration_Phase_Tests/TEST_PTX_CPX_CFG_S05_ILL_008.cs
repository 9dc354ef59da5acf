/*
 * Runs and judges one compliance case on the secondary coil in which the tester sends a
 * configuration packet followed by an RP/0 packet of type AM_IEC, and the receiver under test is
 * expected to end power transfer afterwards. ExecuteTestcase configures the tester with a
 * power-mode entry plus three appended bytes, has the operator lift and replace the receiver,
 * waits for both packets and stores the capture. ValidateTest passes the first stored capture to
 * ValidateSubTest. ValidateSubTest finds the WPIDMessage phase and the AM_IEC packet in it, runs
 * VerifyRPP on that packet, finds the related configuration phase, and reports packet contents and
 * order, T_terminate, and the configuration packet. Validation reads only what ExecuteTestcase
 * stored in qIvalidationhelpers on the same instance.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S05_ILL_008 : TCExecutionAbstract
    {

        /// <summary>
        /// Neither hook restricts the case: PreExecutionCheck is empty and PreValidationCheck
        /// always returns true.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Start_Service and Stop_Service run regardless of selection. Only a selected case
            // stores a capture, and without one ValidateTest reports MANUAL.
            ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);
            {

                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> parameter_bytes = new List<byte>();
                    // Three values are appended to the Wireless_Power_Mode bytes. The last two, 58
                    // (0x3A) and 18 (0x12), are the two bytes of 14866 (0x3A12), the payload value
                    // checked in ValidateSubTest.
                    parameter_bytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Wireless_Power_Mode);
                    parameter_bytes.Add((byte)0);  //BPCC
                    parameter_bytes.Add((byte)58);
                    parameter_bytes.Add((byte)18);
                    ObjComm.StartTestCase_V_1_3(17, CoilType.Secondary_Coil, SectionID.Auth_Resp_Illegal, false, true, parameter_bytes);

                    ObjComm.Pol_UserInteractions(TestAction.BSUT_Out_of_PTx_base, CoilType.Secondary_Coil); // to Pick up the coil in Pol
                    ObjComm.Pol_UserInteractions(TestAction.BSUT_IN_PTx_base, CoilType.Secondary_Coil);

                    // Waits for the two packets listed by AddStatusMsgs, with a one-minute limit
                    // passed in, then keeps the captured messages as the one helper used for
                    // validation.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Secondary_Coil));
                }
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public override bool ValidateTest()
        {
            bool ret = false;
            // An empty helper list, from a deselected case or a skipped ExecuteTestcase, ends in
            // MANUAL with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated, and at most one is stored per run.
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the parent's current result back through UpdateTestResult once the
                // sub-results have been attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return ret;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                // Sub-results are added to qITest only on branches that reach them. A missing
                // phase or AM_IEC packet reports sub-result 1 alone, and a missing configuration
                // phase or packet reports sub-result 3 alone.
                QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 packet", 1);
                QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);

                double ConfigStarttime = 0;
                // Despite its name, CFGPhase holds the WPIDMessage phase, which is where the
                // AM_IEC packet is looked for. A null here skips to the termination check in the
                // final else.
                QIPhaseControl CFGPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.WPIDMessage_Phase);

                if (CFGPhase != null)
                {

                    // If the phase has no AM_IEC packet, only sub-result 1 is reported, as MANUAL,
                    // and VerifyRPP is not run.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFGPhase, MsgType.AM_IEC, 1);
                    if (Illegal_pkt != null)
                    {
                        // VerifyRPP writes to the same sub-result first. A failed payload or
                        // ordering check below replaces its pass, and the ordering check passes
                        // only a result still passed.
                        ObjComm.objhelper.VerifyRPP(qITestResult, Illegal_pkt); // verify RPP

                        // Despite its name, WPIDphase holds the identification and configuration
                        // phase found from the WPIDMessage phase's index.
                        QIPhaseControl WPIDphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, CFGPhase.index);
                        if (WPIDphase != null)
                        {
                            QIMsg msgCFGAck = ObjComm.objhelper.GetExpectedPacketfromPhase(WPIDphase, MsgType.CFG_IEC, 1);
                            if (msgCFGAck != null)
                            {
                                #region 1
                                // The payload is read from the element named Baud_Rate_Capability.
                                // The expected 14866 appears in the description as 0x3A12, because
                                // it is printed with the "X" format.
                                QIMsgElement CFGPayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Baud_Rate_Capability); // Reading Payload
                                if (CFGPayload != null && CFGPayload.ParamValue == 14866) // Payload checking
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + CFGPayload.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    // Set directly, as UpdateTestResult would keep the PASS from VerifyRPP.
                                    if (qITestResult.TestResult != TestResult.FAIL)
                                        qITestResult.TestResult = TestResult.MANUAL;
                                    // A missing element gives null through ?., which concatenation
                                    // renders as nothing, so the description ends at "0x".
                                    qITestResult.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + CFGPayload?.ParamValue.ToString("X"));
                                }
                                #endregion

                                // The message returned after the configuration packet must have
                                // the AM_IEC type for the ordering check to succeed.
                                QIMsg msgWPIDIFmsgs = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, msgCFGAck, true, MsgDecodedEnum.PTmr);

                                #region 2
                                if (msgWPIDIFmsgs?.msgType == Illegal_pkt.msgType) // RP packet Immediate after CFG packet
                                {
                                    if (qITestResult.TestResult == TestResult.PASS)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("RP packet is sent next immediate to CFG packet");
                                    }
                                    // The sub-result is added and mapped to the timing of the
                                    // message after the configuration packet whether or not it is
                                    // still PASS.
                                    qITest.AddTest(qITestResult);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, msgWPIDIFmsgs.GlobalPktIndex, msgWPIDIFmsgs.dStartTime, msgWPIDIFmsgs.dStopTime);
                                }
                                else
                                {
                                    // Set directly, as UpdateTestResult would keep a PASS.
                                    if (qITestResult.TestResult != TestResult.FAIL)
                                        qITestResult.TestResult = TestResult.MANUAL;
                                    qITestResult.UpdateTestDesc("RP packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qITestResult);
                                }
                                #endregion

                                // T_terminate ends at the first coil-voltage assertion that starts
                                // after the AM_IEC packet, and Find returns null when none exists.
                                AssersionMsg abs2 = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Coil_Voltage_Response && x.dStartTime > Illegal_pkt.dStartTime);
                                if (abs2 != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult2, abs2, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    // If no such assertion exists, the first InTx_BASE message
                                    // after the AM_IEC packet is used instead.
                                    QIMsg InTx_base = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.InTx_BASE && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (InTx_base != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(qITestResult2, InTx_base, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // Neither end point was captured, so sub-result 2 is
                                        // failed.
                                        qITestResult2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        qITestResult2.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                // On the full path, the parent receives sub-results 1, 2 and 3 in
                                // that order.
                                qITest.AddTest(qITestResult2);
                                // The configuration packet that anchored the ordering check is
                                // also the one verified for sub-result 3.
                                ObjComm.objhelper.VerifyConfigurationPacket(qITestResult3, msgCFGAck);
                                qITest.AddTest(qITestResult3);
                            }
                            else
                            {
                                // Without a configuration packet, sub-result 3 alone is reported.
                                // Sub-result 1 stays off the parent even though VerifyRPP has
                                // already written to it.
                                qITestResult3.UpdateTestResult(TestResult.MANUAL);
                                qITestResult3.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(qITestResult3);
                            }
                        }
                        else
                        {
                            qITestResult3.UpdateTestResult(TestResult.MANUAL);
                            qITestResult3.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(qITestResult3);
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.MANUAL);
                        qITestResult.UpdateTestDesc("Tester unable to send RP/0 packet");
                        qITest.AddTest(qITestResult);
                    }
                }
                else
                {
                    // With no WPIDMessage phase, ValidateIllegalPacketsTermination judges the
                    // capture using the message length of the AM_IEC type and records the outcome
                    // in sub-result 1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.AM_IEC));
                    qITest.AddTest(qITestResult);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged. Sub-results attached before the exception remain on
                // qITest, and ret is returned as it stands.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e);
            }
            return ret;
        }
        /// <summary>
        /// Defines what the wait in ExecuteTestcase expects: the configuration packet numbered 1
        /// and the AM_IEC packet numbered 2, each with operator prompts for received and not yet
        /// received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessage_List = new List<StatusMessageElement>();
            StatusMessageElement Element1 = new StatusMessageElement(MsgType.CFG_IEC, false, 1, MsgDecodedEnum.PTmr);
            Element1.strReceivedExpData = "Tester sent Configuration packet.";
            Element1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMessage_List.Add(Element1);
            StatusMessageElement Element2 = new StatusMessageElement(MsgType.AM_IEC, false, 2, MsgDecodedEnum.PTmr);
            Element2.strReceivedExpData = "Tester sent RP data packet.";
            Element2.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            statusMessage_List.Add(Element2);
            // The count of 2 passed here equals the number of elements in the list.
            StatusMessage StatusMessage = new StatusMessage(statusMessage_List, 2);
            return StatusMessage;
        }
    }
}
