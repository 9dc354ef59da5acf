/*
 * Runs and then checks a cylindrical-coil test in which the tester sends a Power Control Hold-off
 * (PCH) packet where a SRQ/GP packet would otherwise be seen. ExecuteTestcase sets packet spacing
 * from the PCH length, starts the test case with this test's expected data, runs the operator
 * prompts, waits for the PCH packet described by AddStatusMsgs, and stores the capture in
 * qIvalidationhelpers. ValidateTest runs afterwards and passes the first capture to
 * ValidateSubTest. That method first locates a pair of identification and configuration phases,
 * then records up to four sub-results: the PCH payload, consecutive PCH timing, T_terminate after
 * the last PCH packet, and whether a SRQ/GP packet still appeared.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_003 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            // Start_Service and Stop_Service bracket the selection check, so both run even when
            // the test case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> data = new List<byte>();
                data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_NEG_S07_ILL_003);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The spacing value is 78 minus the PCH packet length. For example, a length of 20
                // gives 58. The timing is set only once here, before the test case starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.PCH_Pkt_length);

                ObjComm.StartTestCase_V_1_3(FWCustomApplication.OnSchedulingRequest, type: CoilType.CYLINDRICAL, sectionID: SectionID.Section_7, expectdata: data);
                // The prompts run in this order: BSSHalt_SRQ with the flat coil type, then
                // Negotiation with the cylindrical type.
                ObjComm.Pol_UserInteractions(TestAction.BSSHalt_SRQ, CoilType.FLAT);
                ObjComm.Pol_UserInteractions(TestAction.Negotiation, CoilType.CYLINDRICAL);
                // Waits, within the one-minute delay parameter, for the PCH element defined in
                // AddStatusMsgs before the captured messages are collected.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A single capture is stored per run, and ValidateTest validates only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.CYLINDRICAL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return blnRetVal;
        }
        public override bool ValidateTest()
        {
            bool blnRetVal = false;
            // With no capture, the overall result is not executed and the setup hint is stored as
            // its description.
            if (qIvalidationhelpers.Count > 0)
            {
                blnRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result once ValidateSubTest has attached its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, verify setup and re-run");
            }
            return blnRetVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetVal = false;
            try
            {
                QITestResult ValIndivTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Control Hold off packet", 1);
                QITestResult ValIndivTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult ValIndivTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult ValIndivTest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive PCH packets", 4);

                QIPhaseControl QIPowerTransfer = null;

                // Scans phases from the last one back to index 1; index 0 is never examined. The
                // first phase found is an identification and configuration phase whose previous
                // phase of that same type exists. That earlier phase is kept, and the loop stops.
                for (int ind = qIvalidationhelper.QIPhaseControl.Count - 1; ind > 0; ind--)
                {
                    if (qIvalidationhelper.QIPhaseControl[ind].PhaseType == Phase_Type.Identification_And_Configuration_Phase && ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIvalidationhelper.QIPhaseControl[ind].index)?.PhaseType == Phase_Type.Identification_And_Configuration_Phase)
                    {
                        // GetPreviousQIPhase is called again with the same arguments to take the
                        // phase that the condition already checked.
                        QIPowerTransfer = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIvalidationhelper.QIPhaseControl[ind].index);
                        break;
                    }
                }
                // If no such pair of phases is found, only sub-test 1 is recorded, as not
                // executed, with a message about the negotiation phase.
                if (QIPowerTransfer != null)
                {
                    // ValidateNegSRQ is an identification and configuration phase located from the
                    // stored phase's index. All PCH checks read from it.
                    QIPhaseControl ValidateNegSRQ = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, QIPowerTransfer.index, 0, 0);
                    if (ValidateNegSRQ != null)
                    {
                        // If no PCH packet is found, only sub-test 1 is recorded. In this file the
                        // SRQ/GP check is also skipped, because it sits inside this branch.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ValidateNegSRQ, MsgType.PCH_Power_Control_Hold_Off_Packet, 1);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement QIMsgElement_PCHoff = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.PCHOff_byte3);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ValIndivTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // The PCH byte3 value must decode to 10, which is 0x0A as the failure
                            // text says. Any other value means the tester did not send the
                            // intended payload, so the result is not executed rather than FAIL.
                            if (QIMsgElement_PCHoff.DecodedVal == 10)
                            {
                                ValIndivTest1.UpdateTestResult(TestResult.PASS);
                                ValIndivTest1.UpdateTestDesc("Tester sent PCH data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " with payload as 0x" + QIMsgElement_PCHoff.ParamValue.ToString("X"));
                            }
                            else
                            {
                                ValIndivTest1.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                                ValIndivTest1.UpdateTestDesc($"Tester unable to send PCH data packet with payload as 0x0A.");
                            }


                            qITest.AddTest(ValIndivTest1);


                            // The reference packet moves from the first PCH to the last PCH in the
                            // phase, so T_terminate is measured from the final one. Sub-test 4 is
                            // pinned to the first packet's index and start time.
                            List<QIMsg> qIMsgs_PCH = ValidateNegSRQ.qIMsgs.FindAll(x => x.msgType == MsgType.PCH_Power_Control_Hold_Off_Packet);
                            if (qIMsgs_PCH.Count > 0)
                            {
                                Illegal_pkt = qIMsgs_PCH.Last();
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ValIndivTest4, qIMsgs_PCH.First().GlobalPktIndex, qIMsgs_PCH.First().dStartTime, qIMsgs_PCH.First().dStartTime);


                            }
                            else
                            {

                                Illegal_pkt = null;
                            }
                            // The description is written first. The timing check across all PCH
                            // packets then decides sub-test 4's result.
                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(ValIndivTest4, qIMsgs_PCH);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(ValIndivTest4, qIMsgs_PCH, 60, 20);
                            qITest.AddTest(ValIndivTest4);

                            // A power-transfer phase must follow ValidateNegSRQ. If none is found,
                            // sub-test 2 is marked FAIL with no measurement.
                            QIPhaseControl ValidateCfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ValidateNegSRQ.index, 1, 0);
                            if (ValidateCfg != null)
                            {
                                // first_pt may be null; the ping lookup is skipped in that case,
                                // whether or not coil voltage is found.
                                QIMsg first_pt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Transmit_Orthogonal_Pulse && x.dStartTime > Illegal_pkt.dStartTime);
                                // Only events that start after the last PCH packet count. A
                                // coil-voltage assertion is preferred over an orthogonal pulse as
                                // the end point for T_terminate.
                                AssersionMsg first_coilvoltage = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVoltageMeasurement && x.dStartTime > Illegal_pkt.dStartTime);
                                if (first_coilvoltage != null)
                                {
                                    //based on vmin or pmin
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(ValIndivTest2, first_coilvoltage, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else if (first_pt != null)
                                {
                                    //based on ptu_tx
                                    ObjComm.objhelper.GetT_terminate(ValIndivTest2, first_pt, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    ValIndivTest2.UpdateTestDesc("Could not find orthogonal pulse after PCH packet, unable to measure T_terminate");
                                    ValIndivTest2.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                                }
                                // Finds the digital ping that comes before the first orthogonal
                                // pulse, searching backwards from the pulse's message index.
                                QIMsg prev_ping = first_pt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Digital_Ping, MsgCategory.Tx, 0, first_pt.iMsgInd);
                                double? ping_1stTime = first_pt?.dStartTime;

                                // The nullable subtraction gives null if either time is missing,
                                // and then "null > 60" is false. So the branch below can
                                // dereference first_pt and prev_ping only when both exist.
                                double? time_diff = ping_1stTime - prev_ping?.dStartTime;
                                // A gap above 60 between the ping and the pulse replaces any
                                // T_terminate result with not executed. The bound matches the
                                // one-minute text.
                                if (time_diff > 60)
                                {
                                    ValIndivTest2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    ValIndivTest2.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(ValIndivTest2, first_pt.GlobalPktIndex, first_pt.dStartTime, prev_ping.dStartTime);

                                }
                                qITest.AddTest(ValIndivTest2);

                            }
                            else
                            {
                                ValIndivTest2.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                                ValIndivTest2.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(ValIndivTest2);
                            }


                            // The whole capture is searched, not just the phase. The first SRQ
                            // whose byte0 decodes to 1 is taken as the match and ends the loop.
                            List<QIMsg> qIMsgs_SRQ = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRQ_Global_Packet_SRQ_X1);
                            QIMsg correctmsg = null;
                            foreach (var item in qIMsgs_SRQ)
                            {
                                QIMsgElement QI_Rec_Power = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.GP_Global_SRQ_byte0);
                                if (QI_Rec_Power.DecodedVal == 1)
                                {
                                    correctmsg = item;
                                    ValIndivTest3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(correctmsg.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(ValIndivTest3, correctmsg.GlobalPktIndex, correctmsg.dStartTime, correctmsg.dStartTime);
                                    break;
                                }
                            }


                            // The check is inverted: a matching SRQ/GP packet means the PCH
                            // substitution did not take place, so the result is not executed. No
                            // match gives PASS.
                            if (correctmsg != null)
                                ValIndivTest3.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                            else
                            {
                                ValIndivTest3.UpdateTestResult(TestResult.PASS);
                                ValIndivTest3.UpdateTestDesc("SRQ/GP packet is replaced with PCH packet");
                            }

                            qITest.AddTest(ValIndivTest3);

                        }
                        else
                        {
                            // Sub-test 1 records the missing PCH packet. No other sub-result is
                            // added on this path.
                            ValIndivTest1.UpdateTestDesc($"Tester unable to send PCH data packet , Verify the setup and rerun");
                            ValIndivTest1.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                            qITest.AddTest(ValIndivTest1);
                        }


                    }

                    else
                    {
                        // If no phase is found from the stored index, only sub-test 1 is recorded,
                        // as not executed.
                        ValIndivTest1.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                        ValIndivTest1.UpdateTestDesc("Tester unable to send PCH data packet in place of SRQ packet");
                        qITest.AddTest(ValIndivTest1);
                    }
                }
                else
                {
                    ValIndivTest1.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                    ValIndivTest1.UpdateTestDesc("BSUT could not enter into Negotiation phase,Verify the setup and rerun");
                    qITest.AddTest(ValIndivTest1);
                }


            }
            catch (Exception e)
            {
                // Any exception stops validation. Sub-results added so far are kept, the exception
                // is logged, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + e?.ToString());
            }
            return blnRetVal;
        }

        /// <summary>
        /// Supplies the single expected element, the PCH packet, for waitforvalidMsgs in
        /// ExecuteTestcase. Its texts are shown to the operator while the capture waits.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messages = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.PCH_Power_Control_Hold_Off_Packet, false, 1, MsgDecodedEnum.NONE);
            statusMessageElement1.strReceivedExpData = $"Tester sent PCH data packet.";
            statusMessageElement1.strNotreceivedExpData = $"Tester yet to send PCH data packet, please adjust the coil!";
            messages.Add(statusMessageElement1);

            return new StatusMessage(messages);
        }
    }
}
