/*
 * Runs a negotiation-phase check in which the tester sends Auxiliary Data Transport packets of the
 * 5o type where the SRQ/GP packet would be, then rates the response of the unit under test.
 * ExecuteTestcase configures and drives the tester, then records a single capture in
 * qIvalidationhelpers. ValidateTest passes that first capture to ValidateSubTest, which builds
 * four ordered sub-results covering the ADT/5o packet, T_terminate, the SRQ/GP packet and
 * consecutive ADT timing. AddStatusMsgs provides the user prompts used during capture, so
 * execution has to come before validation.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Linq;
using Newtonsoft.Json;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
	/// <summary>
	/// BSUT shouldn't reject TX data/5o packet
	/// </summary>
    class TEST_PTX_CPX_NEG_S07_ILL_017 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload begins with 0x57, and then the bytes UpdatePayload yields for 0x57
                // are appended.
                List<byte> ADTpayload = new List<byte>() { 0x57 };
                ADTpayload.AddRange(ObjComm.objhelper.UpdatePayload(0x57));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The gap between packets is set to 78 minus the ADT/5 packet length, after the
                // previous test state has been cleared.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_5_Pkt_length);
                ObjComm.StartTestCase_V_1_3(5, CoilType.SRQ, SectionID.V_1_3_3_PTx_CPx_Negotiation, false, false, ADTpayload, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // Stopping power transfer on the QiV3est coil and then starting it on the SRQ coil
                // forces a new negotiation that uses the configured ADT payload.
                ObjComm.Pol_UserInteractions(TestAction.WPT_Stop, CoilType.QiV3est, true, true);
                ObjComm.Pol_UserInteractions(TestAction.WPT, CoilType.SRQ);

                // Waits for the expected messages for up to the one-minute delay, showing the
                // ADT/5o prompts from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // This is the only entry added, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Legacy_Positive_Test, CoilType.SRQ));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return result;
        }
        public override bool ValidateTest()
        {
            bool result = false;
            // With no capture, the whole case is reported as NOT_PERFORMED with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the aggregate result built from the sub-tests added in
                // ValidateSubTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_PERFORMED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // Each sub-result carries its display order from 1 to 4.
                QITestResult Illegal_pkt_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport/5o packet", 1);
                QITestResult T_Detection = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult SRQ_pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult Consecutive_pkt_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADT packets", 4);

                //====================   Negotiation Phase start   ================
                QIPhaseControl negoqIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, 0, 0, MsgType.WPT);
                // The Ping_Phase containing a WPT message is used as the negotiation phase.
                // Without it, only the ADT/5o sub-result is reported.
                if (negoqIPhase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(negoqIPhase, MsgType.Auxiliary_Data_Transport_5_Odd, 1);
                    if (Illegal_pkt != null)
                    {
                        Illegal_pkt_Test.UpdateTestResult(TestResult.PASS);
                        Illegal_pkt_Test.UpdateTestDesc("Tester sent ADT/5o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_pkt_Test, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(Illegal_pkt_Test);

                        // Every ADT/5o packet in the phase is gathered. The last one is the start
                        // point for T_terminate, and the consecutive-timing result covers the
                        // first packet's start through the last packet's stop.
                        List<QIMsg> iqImsgs = negoqIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_5_Odd);
                        if (iqImsgs.Count > 0)
                        {
                            Illegal_pkt = iqImsgs.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Consecutive_pkt_Test, iqImsgs.First().GlobalPktIndex, iqImsgs.First().dStartTime, iqImsgs.Last().dStopTime);
                        }
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(Consecutive_pkt_Test, iqImsgs);
                        // The helper receives the packet list with 60 and 20 and sets the
                        // consecutive-timing outcome.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(Consecutive_pkt_Test, iqImsgs, 60, 20);
                        qITest.AddTest(Consecutive_pkt_Test);

                        // Searches for a power transfer phase after the negotiation phase. Its
                        // absence means the unit detached, and T_terminate is marked FAIL.
                        QIPhaseControl subsestqIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, negoqIPhase.index, 1);
                        if (subsestqIPhase != null)
                        {
                            QIMsg PLAtterDete = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Handoff && x.dStartTime > Illegal_pkt.dStartTime);
                            // When a RemovePower assertion follows the last ADT/5o packet,
                            // T_terminate is measured from coil voltage. Otherwise the Handoff
                            // message is used, and if neither exists the measurement is
                            // NOT_PERFORMED.
                            AssersionMsg coilvtgAssertion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.RemovePower && x.dStartTime > Illegal_pkt.dStartTime);
                            if (coilvtgAssertion != null)
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(T_Detection, coilvtgAssertion, Illegal_pkt, testCase.m_MeasurementObj);
                            else if (PLAtterDete != null)
                                ObjComm.objhelper.GetT_terminate(T_Detection, PLAtterDete, Illegal_pkt, testCase.m_MeasurementObj);
                            else
                            {
                                T_Detection.UpdateTestDesc("Could not find Handoff message after ADT/5o packet, unable to measure T_terminate");
                                T_Detection.UpdateTestResult(TestResult.NOT_PERFORMED);
                            }

                            // Looks backward from the Handoff for the preceding received
                            // Configuration message.
                            QIMsg cfgmsg = PLAtterDete == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.ReceivedMsgs, 0, PLAtterDete.iMsgInd);
                            // If either message is null, the lifted subtraction is null and the
                            // check is skipped. For example, a Handoff at 70 and a Configuration
                            // at 5 differ by 65, which exceeds 60 and overrides T_terminate with
                            // NOT_PERFORMED.
                            if ((PLAtterDete?.dStartTime - cfgmsg?.dStartTime) > 60)
                            {
                                T_Detection.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                T_Detection.UpdateTestResult(TestResult.NOT_PERFORMED);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(T_Detection, PLAtterDete.GlobalPktIndex, PLAtterDete.dStartTime, cfgmsg.dStartTime);
                            }
                            qITest.AddTest(T_Detection);
                        }
                        else
                        {
                            // Reached when the unit never entered power transfer after the ADT/5o
                            // packets.
                            T_Detection.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            T_Detection.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(T_Detection);
                        }
                    }
                    else
                    {
                        Illegal_pkt_Test.UpdateTestResult(TestResult.NOT_PERFORMED);
                        Illegal_pkt_Test.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                        qITest.AddTest(Illegal_pkt_Test);
                    }

                    // The SRP search uses every message in the capture, not just the negotiation
                    // phase.
                    List<QIMsg> srqgppkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRP);
                    QIMsg srqgp_Pkt = null;
                    foreach (QIMsg item in srqgppkts)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Control_Word_0);
                        // A decoded Control_Word_0 of 1 marks the SRQ/GP packet. The loop keeps
                        // the first match and stops.
                        if (element.DecodedVal == 1)
                        {
                            srqgp_Pkt = item;
                            SRQ_pkt.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(srqgp_Pkt.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SRQ_pkt, srqgp_Pkt.GlobalPktIndex, srqgp_Pkt.dStartTime, srqgp_Pkt.dStopTime);
                            break;
                        }
                    }

                    // Seeing an SRQ/GP packet leaves this sub-test NOT_PERFORMED. It passes only
                    // when the ADT packets replaced it.
                    if (srqgp_Pkt != null)
                        SRQ_pkt.UpdateTestResult(TestResult.NOT_PERFORMED);
                    else
                    {
                        SRQ_pkt.UpdateTestResult(TestResult.PASS);
                        SRQ_pkt.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                    }
                    qITest.AddTest(SRQ_pkt);
                }
                else
                {
                    Illegal_pkt_Test.UpdateTestResult(TestResult.NOT_PERFORMED);
                    Illegal_pkt_Test.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/5o packet ,Verify the setup and rerun");
                    qITest.AddTest(Illegal_pkt_Test);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to the console debug log. Sub-results already added
                // remain, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Additional Status messages for validation
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Holds one element that waits for an ADT/5o packet, keyed on its payload control
            // word.
            List<StatusMessageElement> statusMsgEls = new List<StatusMessageElement>();
            //============================== ADT/5o =====================  
            StatusMessageElement ADT5o = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Odd, false, 1, MsgDecodedEnum.Payload_Control_Word, null);
            ADT5o.strReceivedExpData = "Tester sent ADT/5o data packet.";
            ADT5o.strNotreceivedExpData = "Tester yet to send ADT/5o data packet, please adjust the coil!";
            statusMsgEls.Add(ADT5o);
            return new StatusMessage(statusMsgEls, 1);
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns false and does no checking.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
