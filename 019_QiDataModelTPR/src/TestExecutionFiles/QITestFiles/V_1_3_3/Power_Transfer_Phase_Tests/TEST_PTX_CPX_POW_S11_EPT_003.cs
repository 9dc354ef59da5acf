/*
 * Runs three Qi power transfer compliance cases. They differ only in the single payload byte of a
 * looped EPT packet (0x02, 0x03, 0x04), the Reason value demanded back and the labels on the
 * results. In each class, ExecuteTestcase queues the packet, drives power start and user attach,
 * waits on the checklist from AddStatusMsgs and stores the capture in a QIvalidationhelper.
 * ValidateTest passes the first stored helper to ValidateSubTest. That method finds the No_Power
 * step of the power transfer phase, checks the first EPT's Reason, times the run of consecutive
 * EPTs and measures T-terminate from the last EPT. ExecuteTestcase must run first, because only it
 * fills qIvalidationhelpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Checks the BSUT's handling of an EPT whose payload byte is 0x02; the same value is later
    /// demanded of the decoded Reason element, so payload and check must change together.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_EPT_003 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            // Nothing assigns this, so ExecuteTestcase returns false; outcomes are recorded on
            // testCase.TestResultObject and its sub-results instead.
            bool result = false;
            // Start_Service and Stop_Service bracket the run and both execute whether or not the
            // case is selected; only packet setup and capture depend on m_IsSelected.
            ObjComm.Start_Service(testCase.TestId);

            // When the case is not selected nothing is added to qIvalidationhelpers, so unless the
            // list already holds an entry, ValidateTest takes its FunctionalError branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> Eptpckts = new List<QiPacket>();
                QiPacket Eptpacket = new QiPacket(5, 0x00, 0x02, 0x00, false, false);//EPT
                // This single byte is what ValidateSubTest later reads back as the Reason element
                // and compares with 0x02.
                Eptpacket.payload = new List<byte> { 0x02 };
                Eptpacket.PreambleCount = 0;
                Eptpckts.Add(Eptpacket);
                // Order matters here: the previous case is cleared first, then the one-packet list
                // is registered for looping, and only then is the test case started.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, Eptpckts);
                ObjComm.StartTestCase_V_1_3(4, CoilType.Primary, AppFrameWork.SectionID.ANNEXD_PTx);
                // Power start precedes the user-attach interaction; both use the primary coil,
                // matching the CoilType given to StartTestCase_V_1_3 and to the QIvalidationhelper
                // below.
                ObjComm.Pol_UserInteractions(TestAction.StartPower, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.UserAttached, CoilType.Primary, true, true, false);
                // Waits using the two-entry checklist from AddStatusMsgs and the _1_MinutesDelay
                // timing parameter; the capture on the next line is taken only after this call
                // returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated messages into one helper; validation reads only index 0 of
                // this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QiTest, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // An empty list means no capture was stored, which is reported as FunctionalError with
            // a setup hint instead of running any sub-check.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest appends its sub-results to TestResultObject and returns false on
                // every path, so result stays false here too.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the object's current TestResult back through UpdateTestResult once the
                // sub-results are attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FunctionalError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Nothing assigns result after this, so the method returns false even after a caught
            // exception; the verdict lives in the QITestResult entries added to qITest.
            bool result = false;
            try
            {
                // The sub-results carry ordinals 1 to 3 but are added in the order EPT check,
                // timing, T-terminate; each early exit below adds only the EPT entry.
                QITestResult EPTpkt = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EPT/if packet", 1);
                QITestResult Tterm = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify T-terminate", 2);
                QITestResult t_EPTTiming = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure timing of EPT/if packet", 3);

                // Looks up the power transfer phase at step No_Power among ReceivedMsg traffic,
                // passing 0 as start; a null leads to the last else branch, which records only a
                // FunctionalError EPT entry.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, (int)QI_1_3_WPC.PhaseStepId.No_Power, MsgType.ReceivedMsg);
                if (qIPhaseControl != null)
                {
                    // Index 1 of the phase's SentMsg packets must exist, but its contents are not
                    // used further; it acts only as a gate before the EPT is examined.
                    QIMsg EptpktBSUT = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.SentMsg, 1);
                    if (EptpktBSUT != null)
                    {
                        // Index 0 of ReceivedMsg is the first EPT of the phase; in this code
                        // ReceivedMsg entries are what the descriptions call packets the Tester
                        // sent.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ReceivedMsg, 0);
                        if (Illegal_pkt != null)
                        {
                            // Reason is decoded from the first EPT's elements; 0x02 passes and
                            // anything else is a FunctionalError, with the entry tied to that
                            // packet's index and start/stop times either way.
                            QIMsgElement Eptgt51value = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Reason);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(EPTpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            if (Eptgt51value.ParamValue == 0x02)
                            {
                                EPTpkt.UpdateTestResult(TestResult.PASS);
                                EPTpkt.UpdateTestDesc("Tester sent EPT/if data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            else
                            {
                                EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                                EPTpkt.UpdateTestDesc("Tester unable to send EPT/if data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            qITest.AddTest(EPTpkt);

                            // All ReceivedMsg entries of the phase form the run of consecutive
                            // EPTs; the last one replaces the first as reference, so with four
                            // EPTs T-terminate is measured from the fourth.
                            List<QIMsg> iLstIllegalpkts = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.ReceivedMsg);
                            if (iLstIllegalpkts.Count > 0)
                                Illegal_pkt = iLstIllegalpkts.Last();
                            else
                                Illegal_pkt = null;

                            t_EPTTiming.UpdateTestDesc($"Tester sent {iLstIllegalpkts.Count} consecutive EPT packets.");
                            // The whole run goes to ValidateConsecutivePacketTiming with 5000 and
                            // 3000 as given; the description set just before records how many
                            // packets were timed.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(t_EPTTiming, iLstIllegalpkts, 5000, 3000);
                            qITest.AddTest(t_EPTTiming);

                            // Looks for the ANNEXD_PTx phase using the No_Power phase's index;
                            // only its presence is checked, and its absence is reported as the
                            // BSUT not removing the power signal.
                            QIPhaseControl Checkphasectrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ANNEXD_PTx, (qIPhaseControl.index), 1, MsgType.AllMsgs);
                            if (Checkphasectrl != null)
                            {
                                //to capture CFG/String for Annex-D 
                                QIMsg MsgChkPresence = qIvalidationhelper.qIMsgs.Find(x => (MsgType)x.msgType == MsgType.SentMessage && x.dStartTime > Illegal_pkt.dStartTime);
                                // MsgChkPresence, found just above, is the first SentMessage in
                                // the whole capture starting after the last EPT; a firmware
                                // assertion after that EPT takes priority, and T-terminate is then
                                // derived from coil voltage rather than from MsgChkPresence.
                                AssersionMsg FwAssertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (MsgType)x.msgType == MsgType.AssertionFwMSG && x.dStartTime > Illegal_pkt.dStartTime);
                                if (FwAssertionMsg != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterm, FwAssertionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                else
                                    ObjComm.objhelper.GetT_terminate(Tterm, MsgChkPresence, Illegal_pkt, testCase.m_MeasurementObj);

                                // Finaltterminate is the packet GetPrevQImessage finds before
                                // MsgChkPresence's iMsgInd; it stays null when no SentMessage
                                // followed the last EPT.
                                QIMsg Finaltterminate = MsgChkPresence == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AllPckts, MsgCategory.Pckt, 0, MsgChkPresence.iMsgInd);
                                double? TterminateTime = MsgChkPresence?.dStartTime;
                                double? InpowerlossTime = Finaltterminate?.dStartTime;
                                // If either time is null the nullable difference is null, null >
                                // 60 is false, and no failure is added. Example: 75.0 s and 10.0 s
                                // give 65 > 60, so Tterm becomes FunctionalError; 50.0 and 10.0
                                // give 40 and leave Tterm as the helper set it.
                                double? MaxRespTime = TterminateTime - InpowerlossTime;
                                double MaxRespLimit = 60;
                                if (MaxRespTime > MaxRespLimit)
                                {
                                    Tterm.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    Tterm.UpdateTestResult(TestResult.FunctionalError);
                                    // Finaltterminate can only be non-null when MsgChkPresence
                                    // was, since it is computed from it; the mapped range runs
                                    // from that message back to the preceding packet.
                                    if (Finaltterminate != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Tterm, MsgChkPresence.GlobalPktIndex, MsgChkPresence.dStartTime, Finaltterminate.dStartTime);
                                }
                                // Tterm is added whichever way the 60 s check went.
                                qITest.AddTest(Tterm);
                            }
                            else
                            {
                                Tterm.UpdateTestDesc("BSUT didn't removed power signal");
                                Tterm.UpdateTestResult(TestResult.FunctionalError);
                                qITest.AddTest(Tterm);
                            }
                        }
                        else
                        {
                            // Reached when the gating SentMsg was found but no first EPT was.
                            EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                            EPTpkt.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(EPTpkt);
                        }
                    }
                    else
                    {
                        // Reached when the gating SentMsg at index 1 is missing.
                        EPTpkt.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
                        EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                        qITest.AddTest(EPTpkt);
                    }
                }
                else
                {
                    // Reached when no No_Power step was found at all.
                    EPTpkt.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                    qITest.AddTest(EPTpkt);
                }
            }
            catch (Exception e)
            {
                // An exception ends validation with only a debug log line; sub-results already
                // added to qITest stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, testCase.TestId + " --> ValidateTest()" + e);
            }
            return result;
        }

        /// <summary>
        /// Builds the progress checklist for waitforvalidMsgs: entry 1 expects SentMsg traffic
        /// (communication established) and entry 2 ReceivedMsg traffic (the EPT), each keyed by
        /// TestID with texts for the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            var item = new StatusMessageElement(MsgType.SentMsg, false, 1, MsgDecodedEnum.TestID, null);
            item.strReceivedExpData = "Tester establishes Communication with BSUT.";
            item.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgs.Add(item);

            var item2 = new StatusMessageElement(MsgType.ReceivedMsg, false, 2, MsgDecodedEnum.TestID, null);
            item2.strReceivedExpData = "Tester sent EPT/if data packet.";
            item2.strNotreceivedExpData = "Tester yet to send EPT/if, please adjust the coil!";
            StatusMsgs.Add(item2);

            // The two entries and the count 2 given here are passed to StatusMessage together.
            return new StatusMessage(StatusMsgs, 2);
        }
    }
    /// <summary>
    /// Same flow as the 0x02 case, but the looped EPT carries 0x03, which ValidateSubTest requires
    /// as the Reason value and labels EPT/ot.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_EPT_004 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> Eptpckts = new List<QiPacket>();
                QiPacket Eptpacket = new QiPacket(5, 0x00, 0x02, 0x00, false, false);//EPT
                // Must stay equal to the 0x03 compared at the Reason check further down; changing
                // one without the other turns the first sub-result into a FunctionalError.
                Eptpacket.payload = new List<byte> { 0x03 };
                Eptpacket.PreambleCount = 0;
                Eptpckts.Add(Eptpacket);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, Eptpckts);
                // StartTestCase_V_1_3 is given 4 and the ANNEXD_PTx section, the same section
                // whose phase ValidateSubTest later requires after No_Power.
                ObjComm.StartTestCase_V_1_3(4, CoilType.Primary, AppFrameWork.SectionID.ANNEXD_PTx);
                ObjComm.Pol_UserInteractions(TestAction.StartPower, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.UserAttached, CoilType.Primary, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QiTest, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The first stored capture is validated here and its sub-results land on
                // TestResultObject.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FunctionalError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult EPTpkt = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EPT/ot packet", 1);
                QITestResult Tterm = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify T-terminate", 2);
                QITestResult t_EPTTiming = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure timing of EPT/ot packet", 3);

                // Every failure branch under this lookup reports the EPT entry only, so timing and
                // Tterm reach qITest only once the first EPT is found.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, (int)QI_1_3_WPC.PhaseStepId.No_Power, MsgType.ReceivedMsg);
                if (qIPhaseControl != null)
                {
                    QIMsg EptpktBSUT = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.SentMsg, 1);
                    if (EptpktBSUT != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ReceivedMsg, 0);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement Eptgt51value = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Reason);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(EPTpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // 0x03 is the pass value; a tester that sent another byte still gets
                            // timing and T-terminate measured, because those steps follow
                            // regardless of this comparison.
                            if (Eptgt51value.ParamValue == 0x03)
                            {
                                EPTpkt.UpdateTestResult(TestResult.PASS);
                                EPTpkt.UpdateTestDesc("Tester sent EPT/ot data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            else
                            {
                                EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                                EPTpkt.UpdateTestDesc("Tester unable to send EPT/ot data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            qITest.AddTest(EPTpkt);

                            // With three ReceivedMsg entries the description reads "Tester sent 3
                            // consecutive EPT packets." and the third entry becomes the
                            // T-terminate reference.
                            List<QIMsg> iLstIllegalpkts = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.ReceivedMsg);
                            if (iLstIllegalpkts.Count > 0)
                                Illegal_pkt = iLstIllegalpkts.Last();
                            else
                                Illegal_pkt = null;

                            t_EPTTiming.UpdateTestDesc($"Tester sent {iLstIllegalpkts.Count} consecutive EPT packets.");
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(t_EPTTiming, iLstIllegalpkts, 5000, 3000);
                            qITest.AddTest(t_EPTTiming);

                            QIPhaseControl Checkphasectrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ANNEXD_PTx, (qIPhaseControl.index), 1, MsgType.AllMsgs);
                            if (Checkphasectrl != null)
                            {
                                //to capture CFG/String for Annex-D 
                                QIMsg MsgChkPresence = qIvalidationhelper.qIMsgs.Find(x => (MsgType)x.msgType == MsgType.SentMessage && x.dStartTime > Illegal_pkt.dStartTime);
                                // Both searches compare against the start time of the last EPT, so
                                // messages between the first and last EPT play no part in
                                // T-terminate.
                                AssersionMsg FwAssertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (MsgType)x.msgType == MsgType.AssertionFwMSG && x.dStartTime > Illegal_pkt.dStartTime);
                                if (FwAssertionMsg != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterm, FwAssertionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                else
                                    ObjComm.objhelper.GetT_terminate(Tterm, MsgChkPresence, Illegal_pkt, testCase.m_MeasurementObj);
                                QIMsg Finaltterminate = MsgChkPresence == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AllPckts, MsgCategory.Pckt, 0, MsgChkPresence.iMsgInd);
                                double? TterminateTime = MsgChkPresence?.dStartTime;
                                double? InpowerlossTime = Finaltterminate?.dStartTime;
                                // The 60 s limit applies to the gap from the packet before
                                // MsgChkPresence to MsgChkPresence itself, not to the gap from the
                                // last EPT.
                                double? MaxRespTime = TterminateTime - InpowerlossTime;
                                double MaxRespLimit = 60;
                                if (MaxRespTime > MaxRespLimit)
                                {
                                    Tterm.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    Tterm.UpdateTestResult(TestResult.FunctionalError);
                                    if (Finaltterminate != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Tterm, MsgChkPresence.GlobalPktIndex, MsgChkPresence.dStartTime, Finaltterminate.dStartTime);
                                }
                                qITest.AddTest(Tterm);
                            }
                            else
                            {
                                Tterm.UpdateTestDesc("BSUT didn't removed power signal");
                                Tterm.UpdateTestResult(TestResult.FunctionalError);
                                qITest.AddTest(Tterm);
                            }
                        }
                        else
                        {
                            EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                            EPTpkt.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(EPTpkt);
                        }
                    }
                    else
                    {
                        EPTpkt.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
                        EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                        qITest.AddTest(EPTpkt);
                    }
                }
                else
                {
                    EPTpkt.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                    qITest.AddTest(EPTpkt);
                }
            }
            catch (Exception e)
            {
                // Because the exception is caught here, ValidateTest still reaches its
                // UpdateTestResult call afterwards.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, testCase.TestId + " --> ValidateTest()" + e);
            }
            return result;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            var item = new StatusMessageElement(MsgType.SentMsg, false, 1, MsgDecodedEnum.TestID, null);
            item.strReceivedExpData = "Tester establishes Communication with BSUT.";
            item.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgs.Add(item);

            var item2 = new StatusMessageElement(MsgType.ReceivedMsg, false, 2, MsgDecodedEnum.TestID, null);
            // Only this second entry's texts differ between the three classes, naming EPT/ot here.
            item2.strReceivedExpData = "Tester sent EPT/ot data packet.";
            item2.strNotreceivedExpData = "Tester yet to send EPT/ot, please adjust the coil!";
            StatusMsgs.Add(item2);

            return new StatusMessage(StatusMsgs, 2);
        }
    }
    /// <summary>
    /// Third variant: payload 0x04, labelled EPT/ov, otherwise the same execution, validation and
    /// status list.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_EPT_005 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> Eptpckts = new List<QiPacket>();
                QiPacket Eptpacket = new QiPacket(5, 0x00, 0x02, 0x00, false, false);//EPT
                // 0x04 pairs with the Reason comparison in this class's ValidateSubTest.
                Eptpacket.payload = new List<byte> { 0x04 };
                Eptpacket.PreambleCount = 0;
                Eptpckts.Add(Eptpacket);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, Eptpckts);
                ObjComm.StartTestCase_V_1_3(4, CoilType.Primary, AppFrameWork.SectionID.ANNEXD_PTx);
                ObjComm.Pol_UserInteractions(TestAction.StartPower, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.UserAttached, CoilType.Primary, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QiTest, CoilType.Primary));
            }
            // Reached for selected and unselected cases alike, so every Start_Service above is
            // matched by a stop.
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FunctionalError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult EPTpkt = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EPT/ov packet", 1);
                QITestResult Tterm = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify T-terminate", 2);
                QITestResult t_EPTTiming = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure timing of EPT/ov packet", 3);

                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, (int)QI_1_3_WPC.PhaseStepId.No_Power, MsgType.ReceivedMsg);
                if (qIPhaseControl != null)
                {
                    // The checks on phase, gating SentMsg and first ReceivedMsg run in sequence; a
                    // failure in any one ends validation with a FunctionalError EPT entry and
                    // nothing else.
                    QIMsg EptpktBSUT = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.SentMsg, 1);
                    if (EptpktBSUT != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ReceivedMsg, 0);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement Eptgt51value = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Reason);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(EPTpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // Map_TestResult_Index_Timing has already run at this point, so even a
                            // failing Reason still carries the packet's index and times.
                            if (Eptgt51value.ParamValue == 0x04)
                            {
                                EPTpkt.UpdateTestResult(TestResult.PASS);
                                EPTpkt.UpdateTestDesc("Tester sent EPT/ov data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            else
                            {
                                EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                                EPTpkt.UpdateTestDesc("Tester unable to send EPT/ov data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            qITest.AddTest(EPTpkt);

                            List<QIMsg> iLstIllegalpkts = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.ReceivedMsg);
                            if (iLstIllegalpkts.Count > 0)
                                Illegal_pkt = iLstIllegalpkts.Last();
                            else
                                Illegal_pkt = null;

                            t_EPTTiming.UpdateTestDesc($"Tester sent {iLstIllegalpkts.Count} consecutive EPT packets.");
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(t_EPTTiming, iLstIllegalpkts, 5000, 3000);
                            qITest.AddTest(t_EPTTiming);

                            // Filters with MsgType.AllMsgs, unlike the ReceivedMsg filter of the
                            // No_Power lookup.
                            QIPhaseControl Checkphasectrl =
                                ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ANNEXD_PTx, (qIPhaseControl.index), 1, MsgType.AllMsgs); ;
                            if (Checkphasectrl != null)
                            {
                                //to capture CFG/String for Annex-D 
                                QIMsg MsgChkPresence = qIvalidationhelper.qIMsgs.Find(x => (MsgType)x.msgType == MsgType.SentMessage && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg FwAssertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (MsgType)x.msgType == MsgType.AssertionFwMSG && x.dStartTime > Illegal_pkt.dStartTime);
                                // Both T-terminate helpers fill Tterm from the last EPT and the
                                // test case's m_MeasurementObj; the 60 s check below may then
                                // overwrite its result and description.
                                if (FwAssertionMsg != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterm, FwAssertionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                else
                                    ObjComm.objhelper.GetT_terminate(Tterm, MsgChkPresence, Illegal_pkt, testCase.m_MeasurementObj);

                                // No SentMessage after the last EPT leaves both this and
                                // MsgChkPresence null, which skips the 60 s failure.
                                QIMsg Finaltterminate = MsgChkPresence == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AllPckts, MsgCategory.Pckt, 0, MsgChkPresence.iMsgInd);
                                double? TterminateTime = MsgChkPresence?.dStartTime;
                                double? InpowerlossTime = Finaltterminate?.dStartTime;
                                double? MaxRespTime = TterminateTime - InpowerlossTime;
                                double MaxRespLimit = 60;
                                if (MaxRespTime > MaxRespLimit)
                                {
                                    Tterm.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    Tterm.UpdateTestResult(TestResult.FunctionalError);
                                    if (Finaltterminate != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Tterm, MsgChkPresence.GlobalPktIndex, MsgChkPresence.dStartTime, Finaltterminate.dStartTime);
                                }
                                qITest.AddTest(Tterm);
                            }
                            else
                            {
                                Tterm.UpdateTestDesc("BSUT didn't removed power signal");
                                Tterm.UpdateTestResult(TestResult.FunctionalError);
                                qITest.AddTest(Tterm);
                            }
                        }
                        else
                        {
                            EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                            EPTpkt.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(EPTpkt);
                        }
                    }
                    else
                    {
                        EPTpkt.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
                        EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                        qITest.AddTest(EPTpkt);
                    }
                }
                else
                {
                    EPTpkt.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    EPTpkt.UpdateTestResult(TestResult.FunctionalError);
                    qITest.AddTest(EPTpkt);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Standard, testCase.TestId + "--> ValidateTest()" + e);
            }
            return result;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            var item = new StatusMessageElement(MsgType.SentMsg, false, 1, MsgDecodedEnum.TestID, null);
            item.strReceivedExpData = "Tester establishes Communication with BSUT.";
            item.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgs.Add(item);

            var item2 = new StatusMessageElement(MsgType.ReceivedMsg, false, 2, MsgDecodedEnum.TestID, null);
            // Texts name EPT/ov so that progress during the wait matches the packet this class
            // loops.
            item2.strReceivedExpData = "Tester sent EPT/ov data packet.";
            item2.strNotreceivedExpData = "Tester yet to send EPT/ov, please adjust the coil!";
            StatusMsgs.Add(item2);

            return new StatusMessage(StatusMsgs, 2);
        }
    }
}
