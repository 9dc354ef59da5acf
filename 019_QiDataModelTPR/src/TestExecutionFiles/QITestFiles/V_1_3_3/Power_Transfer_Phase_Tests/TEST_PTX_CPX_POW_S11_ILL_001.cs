/*
 * Runs a power-transfer case in which the tester repeats a packet with a fixed payload byte and
 * the BSUT's reaction is judged. ExecuteTestcase loads that packet, drives the capture with a
 * three-minute wait and stores the messages as one QIvalidationhelper. ValidateTest passes the
 * first stored helper to ValidateSubTest. ValidateSubTest confirms an AFC packet in the power
 * transfer phase, then looks for a Signal_Strength packet in the ping phase that follows. It
 * checks that packet falls strictly between 2 and 8 s after the AFC packet and measures the
 * spacing of consecutive SS packets before judging T-terminate. When no ping phase or SS packet is
 * found, termination is judged from the last power transfer packet and a following
 * Over_Voltage_Protection phase instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_ILL_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Drives capture only; its returned flag stays false, and the verdict comes from
        /// ValidateTest over qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {


            bool GetTestResult = false;

            // Start_Service and Stop_Service sit outside the selection check, so both are called
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);


            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> PingPackets = new List<QiPacket>();

                // The repeated packet uses 0x01 (binary "00000001") as its second byte argument,
                // with the other two zero. It carries the single fixed byte 226 and no preamble;
                // no value is kept for validation to compare against.
                QiPacket PingPacket_1 = new QiPacket(5.00, Convert.ToByte("00000000", 2), Convert.ToByte("00000001", 2), Convert.ToByte("00000000", 2), false, false);
                PingPacket_1.payload = new List<byte>() { 226 };
                PingPacket_1.PreambleCount = 0;
                PingPackets.Add(PingPacket_1);
                // The steps run in a fixed order: clear, load the repeating packet, start the test
                // case with 5 as its first argument, prompt for coil and test case, then wait.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Repetitive, PingPackets);

                ObjComm.StartTestCase_V_1_3(5, CoilType.PRUT,
                   SectionID.Primary_Phase_power_transfer_phase, false, false, null,
                    false, -1, true, 0, false, false,
                    -1, QISpecVersion.V_1_3_3);

                ObjComm.Pol_UserInteractions(TestAction.Coil, CoilType.PRUT, true, true);
                ObjComm.Pol_UserInteractions(TestAction.testcase, CoilType.PRUT, true, true);

                // Allows three minutes for the capture, with AddStatusMsgs supplying progress
                // texts, before storing it as subtest A for PRUT.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, CoilType.PRUT));

            }

            ObjComm.Stop_Service(testCase.TestId, null);

            return GetTestResult;
        }

        /// <summary>
        /// Fails with a setup message when nothing was captured. Otherwise it validates only the
        /// first helper and passes the parent's current result back through UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {

            bool GetTestResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                GetTestResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return GetTestResult;
        }

        /// <summary>
        /// Three child results are built up front and added to qITest as checks proceed: the CE
        /// result, the SS result and the T-terminate result. An exception stops the chain and is
        /// logged; earlier children stay in place, and the returned flag stays false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool GetTestResult = false;

            try
            {
                QITestResult Got_CE_Pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Control Error packet", QITestResultTypeEnum.CreateNewTestCase);
                QITestResult Got_SS_Pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Signal Strength packet", QITestResultTypeEnum.TestValueFailinfo);
                QITestResult Got_PktForSSTterm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", QITestResultTypeEnum.TestValueInfo);

                double dFirstpwrAppliedTime = 0.00;

                // Looks for the power transfer phase ending in Control_Error. Without it, only the
                // CE result is reported, as failed, with phase not entered.
                QIPhaseControl powerTransphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20, MsgType.Control_Error);
                if (powerTransphase != null)
                {
                    // The CE result passes as soon as an AFC packet at position 1 exists in that
                    // phase. Its start time is mapped as both start and stop, and it becomes the
                    // reference for the SS window.
                    QIMsg Expt_PowerTransPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(powerTransphase, MsgType.AFC, 1);
                    if (Expt_PowerTransPkt != null)
                    {
                        Got_CE_Pkt.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Got_CE_Pkt, Expt_PowerTransPkt.GlobalPktIndex, Expt_PowerTransPkt.dStartTime, Expt_PowerTransPkt.dStartTime);
                        qITest.AddTest(Got_CE_Pkt, true);

                        //Signal strength Pkt
                        QIPhaseControl O_power_State = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, powerTransphase.index, 1, MsgType.Control_Error);
                        if (O_power_State != null)
                        {
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(O_power_State, MsgType.Signal_Strength, 1);

                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Got_SS_Pkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                                // Both bounds are strict. With AFC at 100.0 s, an SS at 104.5
                                // passes, while one at 102.0 or 108.0 fails.
                                if (Illegal_pkt.dStartTime < Expt_PowerTransPkt.dStartTime + 8.0 && Illegal_pkt.dStartTime > Expt_PowerTransPkt.dStartTime + 2.0)
                                    Got_SS_Pkt.UpdateTestResult(TestResult.PASS);
                                else
                                    Got_SS_Pkt.UpdateTestResult(TestResult.FAIL);
                                Got_SS_Pkt.UpdateTestDesc("Signal strength packet is observed at " +  StaticHelpers.FormatTime(Illegal_pkt.dStartTime,Units.SECONDS) + " Limits[ " + StaticHelpers.FormatTime(Expt_PowerTransPkt.dStartTime + 2.0,Units.SECONDS) + "~" + StaticHelpers.FormatTime(Expt_PowerTransPkt.dStartTime + 8.0,Units.SECONDS) + " ]");


                                List<QIMsg> FoundMatch = new List<QIMsg>();
                                // Scans the stored capture in order through
                                // qIvalidationhelpers[0], the same helper ValidateTest passed in.
                                // Messages before the AFC are skipped, and the first Configuration
                                // after it stops the scan, so only SS-type packets between the AFC
                                // and that Configuration are collected.
                                foreach (var match in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (match.dStartTime > Expt_PowerTransPkt.dStartTime)
                                    {
                                        if (match.msgType != MsgType.Configuration)
                                        {

                                            if (match.msgType == Illegal_pkt.msgType)
                                                FoundMatch.Add(match);
                                        }
                                        else
                                            break;


                                    }
                                }
                                // The last SS sent before the CFG becomes the reference point for
                                // T-terminate; with none collected, the SS found in the phase stays.
                                if (FoundMatch.Count > 0)
                                    Illegal_pkt = FoundMatch.Last();
                                else
                                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(O_power_State, MsgType.Signal_Strength, 1);
                                Got_SS_Pkt.UpdateTestDesc("Tester sent " + FoundMatch.Count + " consecutive SS packets.");
                                // The spacing of the collected SS packets is checked with the
                                // limits 5000 and 3000 and written into the SS result; with none
                                // collected, an empty list is passed.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(Got_SS_Pkt, FoundMatch, 5000, 3000);
                                qITest.AddTest(Got_SS_Pkt, true);


                                // The first Configuration after the reference SS is the end point
                                // for T-terminate. If there is none, the BSUT is reported as not
                                // having removed power.
                                QIMsg IPT = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Configuration && x.dStartTime > Illegal_pkt.dStartTime);


                                // A coil voltage assertion after the reference SS, when present,
                                // is used as the T-terminate end point instead of the
                                // Configuration packet.
                                AssersionMsg coilvtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BSUTCoilvoltage && x.dStartTime > Illegal_pkt.dStartTime);
                                if (IPT != null)
                                {
                                    if (coilvtg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(Got_PktForSSTterm, coilvtg, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                        ObjComm.objhelper.GetT_terminate(Got_PktForSSTterm, IPT, Illegal_pkt, testCase.m_MeasurementObj);
                                    // The previous Charge_Status before that Configuration is
                                    // used. If there is none, the nullable difference compares as
                                    // false and the detach failure is skipped.
                                    QIMsg PowerOnPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Charge_Status, MsgCategory.QiMessage, 0, IPT.iMsgInd);
                                    double AFCFGpktStTime = IPT.dStartTime;
                                    double? dTimetoDetach = PowerOnPkt?.dStartTime;
                                    // More than 60 s between them fails; for example, a
                                    // Configuration at 200.0 and a Charge_Status at 120.0 give 80
                                    // > 60.
                                    if (AFCFGpktStTime - dTimetoDetach > 60)
                                    {
                                        Got_PktForSSTterm.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        Got_PktForSSTterm.UpdateTestResult(TestResult.FAIL);
                                        if (PowerOnPkt != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Got_PktForSSTterm, IPT.GlobalPktIndex, IPT.dStartTime, PowerOnPkt.dStartTime);
                                    }
                                    qITest.AddTest(Got_PktForSSTterm, true);


                                }
                                else
                                {
                                    Got_PktForSSTterm.UpdateTestDesc("BSUT didn't removed power signal");
                                    Got_PktForSSTterm.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(Got_PktForSSTterm, true);
                                }




                            }
                            else
                            {
                                // Without an SS packet, the last message of the power transfer
                                // phase is the start point, and the Configuration at position 1 of
                                // a following Over_Voltage_Protection phase is the end point. The
                                // SS message length from GetMsgLengthfromEnum is passed along with
                                // them. Last throws on an empty message list, which the catch
                                // block would log.
                                QIMsg Last_PowerTransPkt = powerTransphase.qIMsgs.Last();
                                QIPhaseControl TermTerminateptphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Over_Voltage_Protection, powerTransphase.index, 1, MsgType.Control_Error);
                                if (TermTerminateptphase != null)
                                {
                                    QIMsg ptlendPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(TermTerminateptphase, MsgType.Configuration, 1);
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Got_PktForSSTterm, Last_PowerTransPkt, ptlendPkt, MsgType.Signal_Strength.GetMsgLengthfromEnum());
                                }
                                else
                                {
                                    Got_PktForSSTterm.UpdateTestDesc("BSUT didn't removed power signal");
                                    Got_PktForSSTterm.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(Got_PktForSSTterm, true);
                            }
                        }
                        else
                        {
                            // Same termination fallback as above, used when no ping phase follows
                            // the power transfer phase at all.
                            QIMsg Last_PowerTransPkt = powerTransphase.qIMsgs.Last();
                            QIPhaseControl TermTerminateptphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Over_Voltage_Protection, powerTransphase.index, 1, MsgType.Control_Error);
                            if (TermTerminateptphase != null)
                            {
                                QIMsg ptlendPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(TermTerminateptphase, MsgType.Configuration, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Got_PktForSSTterm, Last_PowerTransPkt, ptlendPkt, MsgType.Signal_Strength.GetMsgLengthfromEnum());
                            }
                            else
                            {
                                Got_PktForSSTterm.UpdateTestDesc("BSUT didn't removed power signal");
                                Got_PktForSSTterm.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(Got_PktForSSTterm, true);
                        }


                    }
                    else
                    {
                        // Reached when the phase holds no AFC packet at position 1; only the CE
                        // result is added, as failed.
                        Got_CE_Pkt.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        Got_CE_Pkt.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(Got_CE_Pkt, true);
                    }

                }

                else
                {
                    Got_CE_Pkt.UpdateTestDesc("BSUT unable to enter Power Transfer phase,Verify the setup and re run");
                    Got_CE_Pkt.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(Got_CE_Pkt, true);
                }

            }
            catch (Exception ex)
            {
                // Logged with the test id and not rethrown, so the caller still receives false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ReportError, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return GetTestResult;
        }


        /// <summary>
        /// Progress texts for the wait: one element watches AFC with count 1 and the other watches
        /// End_Power_Transfer with count 2, each with texts for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Status message Display
            List<StatusMessageElement> StatusMsgelements = new List<StatusMessageElement>();
            StatusMessageElement st_ping = new StatusMessageElement(MsgType.AFC, false, 01, MsgDecodedEnum.BpNegotiationStatus);
            st_ping.strReceivedExpData = "Tester establishes Communication with BSUT.";
            st_ping.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgelements.Add(st_ping);
            StatusMessageElement st_ss = new StatusMessageElement(MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.BpNegotiationStatus);
            st_ss.strReceivedExpData = "Tester sent SS data packet.";
            st_ss.strNotreceivedExpData = "Tester yet to send SS data packet, please adjust the coil!";
            StatusMsgelements.Add(st_ss);

            StatusMessage obj_statusmsg = new StatusMessage(StatusMsgelements, 2);
            return obj_statusmsg;
        }
    }
}
