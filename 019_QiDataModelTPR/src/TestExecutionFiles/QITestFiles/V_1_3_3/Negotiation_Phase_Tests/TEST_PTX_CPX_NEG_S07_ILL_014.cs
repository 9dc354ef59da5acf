/*
 * Runs a Qi compliance test in which the tester sends an Auxiliary Data Transport (ADT/4o) packet
 * during power transfer, then judges how the base station under test reacts. ExecuteTestcase
 * drives the tester and the user prompts, and stores one snapshot of captured messages in
 * qIvalidationhelpers. ValidateTest must run after it and passes the first snapshot to
 * ValidateSubTest. ValidateSubTest finds the ADT packets, the frequency switch or coil-voltage
 * assertion after them, and any SRQ/GP packet, and records up to four subtests on the test case
 * result. AddStatusMsgs supplies the prompt shown while the capture waits for the ADT packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_014 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service bracket every call, even when the test is not selected;
        /// the tester is only driven and messages only captured for a selected test.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ExecutionResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<byte> PayLoad = new List<byte>
                {
                    0x47
                };
                // The payload is a leading byte followed by the bytes UpdatePayload returns for
                // that same value, so the list is always at least one byte long.
                PayLoad.AddRange(ObjComm.objhelper.UpdatePayload(0x47));

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                // The packet-to-packet gap is 78 minus the ADT/4o packet length, so a longer
                // packet leaves a shorter gap; a length of 18 would give 60.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_4_Pkt_length);

                ObjComm.StartTestCase_V_1_3(5, CoilType.WPC10_80MMCOIL, SectionID.SEC9_3, false, false, PayLoad, false);

                // The prompts run in this order: the black box with the 40 mm coil is placed
                // first, then the 80 mm coil is put back, and only then are messages awaited.
                ObjComm.Pol_UserInteractions(TestAction.placeBlackBox, CoilType.WPC10_40MMCOIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.placeCoilBack, CoilType.WPC10_80MMCOIL, true, true);

                // Waits up to the one-minute delay for valid messages, showing the AddStatusMsgs
                // prompt until the ADT/4o packet has been seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only the first snapshot in qIvalidationhelpers is read later by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._NotApplicable, CoilType.WPC10_80MMCOIL));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return ExecutionResult;
        }
        public override bool ValidateTest()
        {
            bool ValidationResult = false;
            // An empty list means ExecuteTestcase has not captured anything, for example because
            // the test was not selected, so the whole test is marked NoCapture.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidationResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the test case's own result after ValidateSubTest has added its
                // subtests through AddTest.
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
                // The four subtests are numbered 1 to 4 in the order they appear in the report,
                // independent of the order in which they are added below.
                QITestResult Sec8_8_5_2_2_T1_Sub1_Test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport/4o packet", 1);
                QITestResult Sec8_8_5_2_2_T1_Sub1_Test4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult Sec8_8_5_2_2_T1_Sub1_Test5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult Sec8_8_5_2_2_T1_Sub1_Test6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADT packets", 4);

                double dblPktStartTime = 0;

                // The ADT packet is looked for in the power transfer phase of the capture.
                QIPhaseControl objNegoPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (objNegoPhase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(objNegoPhase, MsgType.Ntag_DataTransport, 1);
                    if (Illegal_pkt != null)
                    {

                        // Subtest 1 passes as soon as one ADT packet is found, and its index and
                        // start and stop times are attached to it.
                        Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestResult(TestResult.PASS);
                        Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestDesc("Tester sent ADT/4o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(Sec8_8_5_2_2_T1_Sub1_Test3, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test3, true);

                        // All ADT packets in the phase are gathered: the last becomes the
                        // reference for T_terminate and the first anchors subtest 4. With packets
                        // starting at 10.00, 10.08 and 10.16, T_terminate is measured from the
                        // 10.16 packet and subtest 4 is mapped to the 10.00 packet.
                        List<QIMsg> ADTpackets = objNegoPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Ntag_DataTransport);
                        if (ADTpackets.Count > 0)
                        {
                            Illegal_pkt = ADTpackets.Last();

                            ModuleHelperTPR.Map_TestResult_Index_Timing(Sec8_8_5_2_2_T1_Sub1_Test6, ADTpackets.First().GlobalPktIndex, ADTpackets.First().dStartTime, ADTpackets.First().dStopTime);
                        }
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(Sec8_8_5_2_2_T1_Sub1_Test6, ADTpackets);
                        // Subtest 4 gets a description of the packet list and then a timing
                        // verdict from the helper, using the two limits 60 and 20.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(Sec8_8_5_2_2_T1_Sub1_Test6, ADTpackets, 60, 20);
                        qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test6, true);

                        // T_terminate is measured only when an identification and configuration
                        // phase is found relative to the power transfer phase's index; otherwise
                        // subtest 2 is recorded as SKIPPED.
                        QIPhaseControl objIdenConfigPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.IDandConfig, objNegoPhase.index, 1);
                        if (objIdenConfigPhase != null)
                        {
                            // Both searches capture Illegal_pkt, which now holds the last ADT
                            // packet, so only a frequency switch or an assertion that starts after
                            // that packet counts.
                            QIMsg FopSwitchMSg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Ntag_A1_Fop_Switch && x.dStartTime > Illegal_pkt.dStartTime);

                            //Modified as after 1.2 freq need to fetch AI 6D assertion message (for accurate end time capturefor coil back) ad it changes toff ontime variation.
                            AssersionMsg A_6DMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.A_6DVtgRespAssertion && x.dStartTime > Illegal_pkt.dStartTime);

                            
                            if (A_6DMsg != null)
                            {
                                // The coil-voltage assertion wins over the frequency switch when
                                // both exist; with neither, subtest 2 is NoCapture.
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(Sec8_8_5_2_2_T1_Sub1_Test4, A_6DMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else if (FopSwitchMSg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Sec8_8_5_2_2_T1_Sub1_Test4, FopSwitchMSg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                Sec8_8_5_2_2_T1_Sub1_Test4.UpdateTestDesc("Could not find frequency switch after ADT/4o packet, unable to measure T_terminate", -1);
                                Sec8_8_5_2_2_T1_Sub1_Test4.UpdateTestResult(TestResult.NoCapture);
                            }
                            // The CFG message is searched backwards from the frequency switch's
                            // message index and is null when there is no switch.
                            QIMsg dStartTimFopSwitchInitial = FopSwitchMSg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Ntag_CFG, MsgCategory.FUNCTIONAL, 0, FopSwitchMSg.iMsgInd);
                            double? dFSNtagTimediff = FopSwitchMSg?.dStartTime - (dStartTimFopSwitchInitial?.dStartTime);
                            // A null on either side makes the lifted comparison false, so subtest
                            // 2 is left as set above. A switch at 125.0 and a CFG at 40.0 give 85,
                            // which is over 60, so subtest 2 is overwritten with FAIL.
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
                    }
                    else
                    {
                        // Without an ADT packet only subtest 1 is reported from this branch;
                        // subtests 2 and 4 are never added, but the SRQ check below still runs.
                        Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestResult(TestResult.NoCapture);
                        Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun", -1);
                        qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test3, true);
                    }

                    //SRQ Check
                    List<QIMsg> SRQpakcetList = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.Ntag_SRQ);
                    // The SRQ search covers every captured message, not only the power transfer
                    // phase.
                    QIMsg SRQIllegalPacket = null;
                    foreach (QIMsg EV_SRQ in SRQpakcetList)
                    {
                        QIMsgElement EV_DataType = ObjComm.objhelper.GetQIdecodedElement(EV_SRQ.iMsgElements, MsgDecodedEnum.EV_Data_Type);
                        // The first SRQ whose EV data type decodes to 1 is taken as the SRQ/GP
                        // packet; the loop stops there, so later matches are not reported.
                        if (EV_DataType.DecodedVal == 1)
                        {
                            SRQIllegalPacket = EV_SRQ;
                            Sec8_8_5_2_2_T1_Sub1_Test5.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(SRQIllegalPacket.dStartTime, Units.MILLI), -1);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(Sec8_8_5_2_2_T1_Sub1_Test5, SRQIllegalPacket.GlobalPktIndex, SRQIllegalPacket.dStartTime, SRQIllegalPacket.dStopTime);
                            break;
                        }
                    }
                    // Subtest 3 fails if such an SRQ was found and passes if there is none.
                    if (SRQIllegalPacket != null)
                        Sec8_8_5_2_2_T1_Sub1_Test5.UpdateTestResult(TestResult.FAIL);
                    else
                    {
                        Sec8_8_5_2_2_T1_Sub1_Test5.UpdateTestResult(TestResult.PASS);
                        Sec8_8_5_2_2_T1_Sub1_Test5.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet", -1);
                    }
                    qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test5, true);
                }
                else
                {
                    // Without a power transfer phase only subtest 1 is reported, and the SRQ check
                    // is skipped.
                    Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestResult(TestResult.NoCapture);
                    Sec8_8_5_2_2_T1_Sub1_Test3.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/4o packet, verify setup and rerun", -1);
                    qITest.AddTest(Sec8_8_5_2_2_T1_Sub1_Test3, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the subtests already added to qITest stay in the
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return ValidationResult;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();

            // A single expected data-transport element drives the waiting prompt, switching
            // between the received and not-received texts.
            StatusMessageElement objNegoPhase = new StatusMessageElement(MsgType.Ntag_DataTransport, false, 1, MsgDecodedEnum.PacketSize);
            objNegoPhase.strReceivedExpData = "Tester sent ADT/4o data packet.";
            objNegoPhase.strNotreceivedExpData = "Tester yet to send ADT/4o data packet, please adjust the coil!";

            lstStatusMsgs.Add(objNegoPhase);

            return new StatusMessage(lstStatusMsgs);
        }
    }
}
