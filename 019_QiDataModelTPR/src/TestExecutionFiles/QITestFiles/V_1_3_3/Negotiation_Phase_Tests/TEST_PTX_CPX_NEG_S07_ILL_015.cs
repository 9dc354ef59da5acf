/*
 * Runs a Qi compliance test in which the tester sends a Configuration (CFG) packet in a
 * negotiation phase that follows an end of power transfer, then judges the base station's
 * reaction. ExecuteTestcase sends a payload taken from a test-case enum, prompts the user to swap
 * coils, waits for the CFG packet and stores one message snapshot. ValidateTest must run
 * afterwards and hands the first snapshot to ValidateSubTest. ValidateSubTest first picks the
 * latest negotiation phase preceded by an end power transfer phase, then checks the CFG packet,
 * consecutive CFG timing, T_terminate and SRQ/GP packets inside that negotiation phase.
 * AddStatusMsgs builds the prompt shown while waiting for the CFG packet.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_015 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service bracket every call, but the tester is driven only for a
        /// selected test, and ValidateTest depends on the snapshot stored here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ExecutionResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> PayLoad = new List<byte>();
                // The payload bytes come from decoding the test-case enum value for this test, and
                // replace the empty list created just above.
                PayLoad = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Neg_Phase_S7_ILL_015);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                // The gap between packets is 78 minus the CFG packet length; a length of 18 would
                // give 60.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.CFG_Pkt_length);
                
                ObjComm.StartTestCase_V_1_3(5, CoilType.WPC10_80MMCOIL, SectionID.SEC9_3, false, false, PayLoad, false);

                // The black box with the 40 mm coil goes down first, then the 80 mm coil is put
                // back, before any messages are awaited.
                ObjComm.Pol_UserInteractions(TestAction.placeBlackBox, CoilType.WPC10_40MMCOIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.placeCoilBack, CoilType.WPC10_80MMCOIL, true, true);

                // Waits up to the one-minute delay, showing the CFG prompt from AddStatusMsgs
                // until that packet appears.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._NotApplicable, CoilType.WPC10_80MMCOIL));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return ExecutionResult;
        }
        public override bool ValidateTest()
        {
            bool ValidationResult = false;
            // With no stored snapshot the whole test is reported as NoCapture with a request to
            // check the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidationResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-sets the case's own result once ValidateSubTest has added its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoCapture);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return ValidationResult;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ValidationResult = false;

            try
            {
                // Subtests are numbered 1 to 4 for reporting, whatever order they are added in
                // below.
                QITestResult Sec8_8_5_2_2_T1_Sub1_Test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 1);
                QITestResult Sec8_8_5_2_2_T1_Sub1_Test4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult Sec8_8_5_2_2_T1_Sub1_Test5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult Sec8_8_5_2_2_T1_Sub1_Test6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive CFG packets", 4);

                double dblPktStartTime = 0;

                QIPhaseControl objNegoPhase = null;

                QIPhaseControl objEnd_PT_Phase = null;

                //Identifying the last end power transfer phase followed by negotiation phase
                for (int i = qIvalidationhelper.QIPhaseControl.Count - 1; i > 0; i--)
                {
                    if (qIvalidationhelper.QIPhaseControl[i].PhaseType == Phase_Type.Negotiation_phase)
                    {
                        //finding out if end power transfer phase followed by Neg Phase packet
                        if (ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.End_PowerTransfer, qIvalidationhelper.QIPhaseControl[i].index)
                            ?.PhaseType == Phase_Type.End_PowerTransfer)
                        {
                            objEnd_PT_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.End_PowerTransfer, qIvalidationhelper.QIPhaseControl[i].index);
                            break;
                        }
                    }
                }

                if (objEnd_PT_Phase != null)
                {
                    // The negotiation phase is looked up again from the end power transfer phase's
                    // index, and everything below is measured within it.
                    objNegoPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, objEnd_PT_Phase.index);

                    if (objNegoPhase != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(objNegoPhase, MsgType.Ntag_CFG, 1);
                        if (Illegal_pkt != null)
                        {
                            // Subtest 1 passes once a CFG packet is found in the negotiation
                            // phase, and its index and timing are attached.
                            Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestResult(TestResult.PASS);
                            Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestDesc("Tester sent CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(Sec8_8_5_2_2_T1_Sub1_Test3, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test3, true);

                            // The last CFG packet in the phase becomes the reference for
                            // T_terminate and the first anchors subtest 4. With CFG packets at
                            // 5.00, 5.08 and 5.16, T_terminate starts from the 5.16 packet and
                            // subtest 4 points at the 5.00 packet.
                            List<QIMsg> CFGpackets = objNegoPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Ntag_CFG);
                            if (CFGpackets.Count > 0)
                            {
                                Illegal_pkt = CFGpackets.Last();

                                ModuleHelperTPR.Map_TestResult_Index_Timing(Sec8_8_5_2_2_T1_Sub1_Test6, CFGpackets.First().GlobalPktIndex, CFGpackets.First().dStartTime, CFGpackets.First().dStopTime);
                            }
                            else
                                Illegal_pkt = null;

                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(Sec8_8_5_2_2_T1_Sub1_Test6, CFGpackets);
                            // The helper fills subtest 4's verdict from the spacing of the CFG
                            // packets, using the limits 60 and 20.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(Sec8_8_5_2_2_T1_Sub1_Test6, CFGpackets, 60, 20);

                            qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test6, true);

                            // T_terminate is measured only if an identification and configuration
                            // phase is found relative to the negotiation phase's index; otherwise
                            // subtest 2 is SKIPPED.
                            QIPhaseControl objIdenConfigPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.IDandConfig, objNegoPhase.index, 1);
                            if (objIdenConfigPhase != null)
                            {
                                // The search lambdas use Illegal_pkt, now the last CFG packet, so
                                // only later frequency switches and assertions count.
                                QIMsg FopSwitchMSg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Ntag_A1_Fop_Switch && x.dStartTime > Illegal_pkt.dStartTime);

                                //Modified as after 1.2 freq need to fetch AI 6D assertion message (for accurate end time capturefor coil back) ad it changes toff ontime variation.
                                AssersionMsg A_6DMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.A_6DVtgRespAssertion && x.dStartTime > Illegal_pkt.dStartTime);
                                

                                if (A_6DMsg != null)
                                {
                                    // The coil-voltage assertion takes priority over the frequency
                                    // switch; with neither, subtest 2 is NoCapture.
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Sec8_8_5_2_2_T1_Sub1_Test4, A_6DMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else if (FopSwitchMSg != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(Sec8_8_5_2_2_T1_Sub1_Test4, FopSwitchMSg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    Sec8_8_5_2_2_T1_Sub1_Test4.UpdateTestDesc("Could not find frequency switch after CFG packet, unable to measure T_terminate", -1);
                                    Sec8_8_5_2_2_T1_Sub1_Test4.UpdateTestResult(TestResult.NoCapture);
                                }
                                // Finds the functional CFG message before the switch by searching
                                // backwards from the switch's message index; it is null when there
                                // is no switch.
                                QIMsg dStartTimFopSwitchInitial = FopSwitchMSg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Ntag_CFG, MsgCategory.FUNCTIONAL, 0, FopSwitchMSg.iMsgInd);
                                double? dFSNtagTimediff = FopSwitchMSg?.dStartTime - (dStartTimFopSwitchInitial?.dStartTime);
                                // Null on either side makes this false and leaves subtest 2 as
                                // already set. A switch at 125.0 after a CFG at 40.0 gives 85,
                                // over 60, so subtest 2 becomes FAIL and is mapped from the switch
                                // back to the CFG start.
                                if (dFSNtagTimediff > 60)
                                {
                                    Sec8_8_5_2_2_T1_Sub1_Test4.UpdateTestDesc($"BSUT failed to detach within 1min after the start of CFG packet", -1);
                                    Sec8_8_5_2_2_T1_Sub1_Test4.UpdateTestResult(TestResult.FAIL);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Sec8_8_5_2_2_T1_Sub1_Test4, FopSwitchMSg.GlobalPktIndex, FopSwitchMSg.dStartTime, dStartTimFopSwitchInitial.dStartTime);
                                }
                                qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test4, true);
                            }
                            else
                            {
                                Sec8_8_5_2_2_T1_Sub1_Test4.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms", -1);
                                Sec8_8_5_2_2_T1_Sub1_Test4.UpdateTestResult(TestResult.SKIPPED);
                                qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test4, true);
                            }

                            // Only SRQ packets in the negotiation phase are scanned.
                            List<QIMsg> SRQpakcetList = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(objNegoPhase.qIMsgs, MsgType.Ntag_SRQ);
                            QIMsg SRQIllegalPacket = null;
                            foreach (QIMsg EV_SRQ in SRQpakcetList)
                            {
                                QIMsgElement EV_DataType = ObjComm.objhelper.GetQIdecodedElement(EV_SRQ.iMsgElements, MsgDecodedEnum.EV_Data_Type);

                                // The first SRQ whose EV data type decodes to 1 counts as the
                                // SRQ/GP packet, and the loop breaks so only that one is reported.
                                if (EV_DataType.DecodedVal == 1)
                                {
                                    SRQIllegalPacket = EV_SRQ;
                                    Sec8_8_5_2_2_T1_Sub1_Test5.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(SRQIllegalPacket.dStartTime, Units.MILLI), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Sec8_8_5_2_2_T1_Sub1_Test5, SRQIllegalPacket.GlobalPktIndex, SRQIllegalPacket.dStartTime, SRQIllegalPacket.dStopTime);
                                    break;
                                }
                            }
                            // Subtest 3 fails when such an SRQ exists and passes when none was
                            // found in the phase.
                            if (SRQIllegalPacket != null)
                                Sec8_8_5_2_2_T1_Sub1_Test5.UpdateTestResult(TestResult.FAIL);
                            else
                            {
                                Sec8_8_5_2_2_T1_Sub1_Test5.UpdateTestResult(TestResult.PASS);
                                Sec8_8_5_2_2_T1_Sub1_Test5.UpdateTestDesc("SRQ/GP packet is replaced with CFG packet", -1);
                            }
                            qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test5, true);
                        }
                        else
                        {
                            // Reached when the negotiation phase has no CFG packet; only subtest 1
                            // is reported and the SRQ check is skipped.
                            Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestResult(TestResult.NoCapture);
                            Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestDesc("Tester unable to send Configuration packet after negotiation phase", -1);
                            qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test3, true);
                        }
                    }
                    else
                    {
                        // Reached when no negotiation phase is found from the end power transfer
                        // phase's index; only subtest 1 is added, as NoCapture.
                        Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestResult(TestResult.NoCapture);
                        Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestDesc("BSUT could not enter into Identification and configuration phase after Negotiation Phase ,Verify the setup and rerun", -1);
                        qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test3, true);
                    }
                }
                else
                {
                    // Reached when no negotiation phase preceded by an end power transfer phase
                    // exists in the capture, so only subtest 1 is reported.
                    Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestResult(TestResult.NoCapture);
                    Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestDesc("BSUT could not enter into Negotiation phase,Verify the setup and rerun", -1);
                    qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test3, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; subtests already added to qITest are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return ValidationResult;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();

            // One expected CFG element drives the waiting prompt, choosing between the received
            // and not-received texts.
            StatusMessageElement objNegoPhase = new StatusMessageElement(MsgType.Ntag_CFG, false, 1, MsgDecodedEnum.PacketSize);
            objNegoPhase.strReceivedExpData = "Tester sent CFG data packet.";
            objNegoPhase.strNotreceivedExpData = "Tester yet to send CFG data packet, please adjust the coil!";

            lstStatusMsgs.Add(objNegoPhase);

            return new StatusMessage(lstStatusMsgs);
        }
    }
}
