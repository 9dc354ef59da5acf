/*
 * Runs and then checks a cylindrical-coil negotiation test in which the tester sends a Charge
 * Status (CHS) packet where a SRQ/GP packet would otherwise be seen. ExecuteTestcase sets packet
 * spacing, starts the test case with the expected data for this test, runs the operator
 * interactions, waits for the CHS packet described by AddStatusMsgs, and stores the captured
 * messages in qIvalidationhelpers. ValidateTest has to run after that. It passes the first stored
 * capture to ValidateSubTest, which records up to four sub-results: the CHS payload, T_terminate
 * after the last CHS packet, the spacing of consecutive CHS packets, and whether a SRQ/GP packet
 * still appeared.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            // The service is started before the selection check, so Stop_Service below runs for
            // both selected and unselected test cases.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> data = new List<byte>();
                // Expected data for this test comes from its enum entry and is passed to
                // StartTestCase_V_1_3 as expectdata.
                data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_NEG_S07_ILL_002);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The spacing value is 78 minus the CHS packet length. For example, with a length
                // of 20 the call receives 58.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.CHS_Pkt_length);

                ObjComm.StartTestCase_V_1_3(FWCustomApplication.OnSchedulingRequest, type: CoilType.CYLINDRICAL, sectionID: SectionID.Section_7, expectdata: data);

                // The same spacing is applied again once the test case has started, before the
                // operator interactions begin.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.CHS_Pkt_length);

                // The two prompts run in this order. The BSSHalt_SRQ step uses the flat coil type
                // and the Negotiation step uses the cylindrical type that the test is built
                // around.
                ObjComm.Pol_UserInteractions(TestAction.BSSHalt_SRQ, CoilType.FLAT);
                ObjComm.Pol_UserInteractions(TestAction.Negotiation, CoilType.CYLINDRICAL);
                // Blocks until the CHS element from AddStatusMsgs is seen or the one-minute delay
                // parameter runs out. The operator sees the element's received and not-received
                // texts meanwhile.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only one capture is added per run, and ValidateTest reads index 0. A rerun on
                // the same object would leave this first capture as the one validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.CYLINDRICAL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return blnRetVal;
        }
        public override bool ValidateTest()
        {
            bool blnRetVal = false;
            // An empty list means ExecuteTestcase did not capture anything, for example because
            // the test case was not selected. In that case the overall result becomes not
            // executed.
            if (qIvalidationhelpers.Count > 0)
            {
                blnRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnRetVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetVal = false;
            try
            {
                QITestResult ValIndivTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Charge Status packet", 1);
                QITestResult ValIndivTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult ValIndivTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult ValIndivTest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive CHS packets", 4);

                // Every later check depends on finding the negotiation phase. Without it, only
                // sub-test 1 is recorded, as not executed.
                QIPhaseControl ValidateNegSRQ = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0);
                if (ValidateNegSRQ != null)
                {
                    // A missing CHS packet skips sub-tests 1, 4 and the T_terminate measurement.
                    // Sub-test 2 is then recorded as not executed, but the SRQ/GP check below
                    // still runs.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ValidateNegSRQ, MsgType.CHS_V1_2_Charge_Status_Data_Packet, 1);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement QIMsgElement_CHS = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.CHS_byte2);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ValIndivTest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The CHS byte2 value must decode to exactly 0x52. Any other value is
                        // treated as the tester not sending the intended packet, so the result is
                        // not executed rather than FAIL.
                        if (QIMsgElement_CHS.DecodedVal == 0x52)
                        {
                            ValIndivTest1.UpdateTestResult(TestResult.PASS);
                            ValIndivTest1.UpdateTestDesc("Tester sent Charge status data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " with payload as 0x" + QIMsgElement_CHS.ParamValue.ToString("X"));
                        }
                        else
                        {
                            ValIndivTest1.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                            ValIndivTest1.UpdateTestDesc($"Tester unable to send Charge status data packet with payload as 0x52.");
                        }

                        qITest.AddTest(ValIndivTest1);

                        // Illegal_pkt is moved from the first CHS packet to the last one.
                        // T_terminate is then measured from the final CHS in the phase. Sub-test 4
                        // is pinned to the first packet, using its start time for both bounds.
                        List<QIMsg> qIMsgs_CHS = ValidateNegSRQ.qIMsgs.FindAll(x => x.msgType == MsgType.CHS_V1_2_Charge_Status_Data_Packet);
                        if (qIMsgs_CHS.Count > 0)
                        {
                            Illegal_pkt = qIMsgs_CHS.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ValIndivTest4, qIMsgs_CHS.First().GlobalPktIndex, qIMsgs_CHS.First().dStartTime, qIMsgs_CHS.First().dStartTime);


                        }
                        else
                        {

                            Illegal_pkt = null;
                        }
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(ValIndivTest4, qIMsgs_CHS);
                        // The description is written first, then the timing check over the whole
                        // CHS list sets sub-test 4's result.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(ValIndivTest4, qIMsgs_CHS, 60, 20);
                        qITest.AddTest(ValIndivTest4);

                        // A power-transfer phase has to follow the negotiation phase. If none is
                        // found, sub-test 2 is marked FAIL without any measurement.
                        QIPhaseControl ValidateCfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ValidateNegSRQ.index, 1, 0);
                        if (ValidateCfg != null)
                        {
                            QIMsg first_pt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Transmit_Orthogonal_Pulse && x.dStartTime > Illegal_pkt.dStartTime);
                            // Both searches look only at events that start after the last CHS
                            // packet. A coil-voltage assertion takes priority over an orthogonal
                            // pulse when T_terminate is measured.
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
                                ValIndivTest2.UpdateTestDesc("Could not find orthogonal pulse after CHS packet, unable to measure T_terminate");
                                ValIndivTest2.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                            }
                            // Looks for the digital ping that comes before the first orthogonal
                            // pulse. If no pulse exists, the search is skipped and prev_ping stays
                            // null.
                            QIMsg prev_ping = first_pt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Digital_Ping, MsgCategory.Tx, 0, first_pt.iMsgInd);
                            double? ping_1stTime = first_pt?.dStartTime;
                            // If either start time is null, the lifted subtraction gives null and
                            // the comparison "null > 60" is false. The branch therefore runs only
                            // when both first_pt and prev_ping exist, which keeps the dereferences
                            // inside it valid.
                            double? time_diff = ping_1stTime - prev_ping?.dStartTime;
                            // A gap above 60 between the ping and the pulse overrides the earlier
                            // T_terminate result with not executed. The bound matches the
                            // one-minute wording of the description.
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
                    }

                    else
                    {
                        // Sub-test 2 reports the missing CHS packet because sub-test 1 has not
                        // been added at this point.
                        ValIndivTest2.UpdateTestDesc($"Tester failed to send CHS Packet , Verify the setup and rerun");
                        ValIndivTest2.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                        qITest.AddTest(ValIndivTest2);
                    }

                    // The search runs over every captured message, not just the negotiation phase.
                    // The loop stops at the first SRQ whose byte0 decodes to 1.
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

                    // The check is inverted: finding a matching SRQ/GP packet means the
                    // substitution did not happen, so the result is not executed. No match gives
                    // PASS.
                    if (correctmsg != null)
                        ValIndivTest3.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                    else
                    {
                        ValIndivTest3.UpdateTestResult(TestResult.PASS);
                        ValIndivTest3.UpdateTestDesc("SRQ/GP packet is replaced with CHS packet");
                    }


                    qITest.AddTest(ValIndivTest3);


                }

                else
                {
                    // Only sub-test 1 is added on this path. Sub-tests 2 to 4 do not appear in the
                    // result.
                    ValIndivTest1.UpdateTestResult(TestResult.Comp_Test_Not_Executed);
                    ValIndivTest1.UpdateTestDesc("Tester unable to send CHS data packet in place of SRQ packet");
                    qITest.AddTest(ValIndivTest1);
                }
            }
            catch (Exception e)
            {
                // Any exception ends validation early. Sub-results already added stay in qITest,
                // the error is logged, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + e?.ToString());
            }
            return blnRetVal;
        }

        /// <summary>
        /// Builds the expectation used by waitforvalidMsgs in ExecuteTestcase. The only element is
        /// the CHS packet, and its two texts are what the operator sees while waiting.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messages = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.CHS_V1_2_Charge_Status_Data_Packet, false, 1, MsgDecodedEnum.NONE);
            statusMessageElement1.strReceivedExpData = $"Tester sent CHS data packet.";
            statusMessageElement1.strNotreceivedExpData = $"Tester yet to send CHS data packet, please adjust the coil!";
            messages.Add(statusMessageElement1);

            return new StatusMessage(messages);
        }
    }
}
