/*
 * Runs a negotiation-phase check in which the tester sends Auxiliary Data Transport packets of the
 * 5e type in place of the SRQ/GP packet, then grades how the unit under test responds.
 * ExecuteTestcase drives the tester and stores one capture in qIvalidationhelpers. ValidateTest
 * then passes that first capture to ValidateSubTest, which fills four numbered sub-results: the
 * ADT/5e packet, T_terminate, the SRQ/GP packet and the timing of consecutive ADT packets.
 * AddStatusMsgs supplies the prompt shown while waiting for the capture, so ExecuteTestcase must
 * run before validation.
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
	/// BSUT shouldn't reject TX data/5e packet
	/// </summary>
    class TEST_PTX_CPX_NEG_S07_ILL_016 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload starts with the byte 0x56, followed by whatever UpdatePayload
                // returns for that same value.
                List<byte> ADTpayload = new List<byte>() { 0x56 };
                ADTpayload.AddRange(ObjComm.objhelper.UpdatePayload(0x56));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The packet-to-packet timing is 78 minus the ADT/5 packet length, so a longer
                // packet leaves a shorter gap. This is set after ClearPrevTestCase so the clearing
                // step does not undo it.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_5_Pkt_length);
                ObjComm.StartTestCase_V_1_3(5, CoilType.SRQ, SectionID.V_1_3_3_PTx_CPx_Negotiation, false, false, ADTpayload, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                // Power transfer is stopped on the QiV3est coil before it is restarted on the SRQ
                // coil, which begins a fresh negotiation for the configured payload.
                ObjComm.Pol_UserInteractions(TestAction.WPT_Stop, CoilType.QiV3est, true, true);
                ObjComm.Pol_UserInteractions(TestAction.WPT, CoilType.SRQ);

                // Blocks until the expected messages arrive or the one-minute delay ends, showing
                // the ADT/5e prompts built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only the first entry of this list is ever validated, and this is the only place
                // an entry is added.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Legacy_Positive_Test, CoilType.SRQ));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return result;
        }
        public override bool ValidateTest()
        {
            bool result = false;
            // An empty list means the test was not selected or nothing was captured, so the case
            // is marked NOT_PERFORMED.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the aggregate result that the sub-tests added through AddTest.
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
                // The four sub-results take the order numbers 1 to 4, which are set here and not
                // by the order in which they are added.
                QITestResult Illegal_pkt_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport/5e packet", 1);
                QITestResult T_Detection = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult SRQ_pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult Consecutive_pkt_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADT packets", 4);

                //====================   Negotiation Phase start   ================
                QIPhaseControl negoqIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, 0, 0, MsgType.WPT);
                // The phase is looked up as a Ping_Phase that contains a WPT message, and it
                // serves as the negotiation phase. If it is missing, only sub-result 1 is
                // reported.
                if (negoqIPhase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(negoqIPhase, MsgType.Auxiliary_Data_Transport_5_Even, 1);
                    if (Illegal_pkt != null)
                    {
                        Illegal_pkt_Test.UpdateTestResult(TestResult.PASS);
                        Illegal_pkt_Test.UpdateTestDesc("Tester sent ADT/5e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_pkt_Test, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(Illegal_pkt_Test);

                        // Collects every ADT/5e packet in that phase. The last one becomes the
                        // reference time for T_terminate, and the consecutive-timing result spans
                        // from the first packet's start to the last packet's stop.
                        List<QIMsg> iqImsgs = negoqIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_5_Even);
                        if (iqImsgs.Count > 0)
                        {
                            Illegal_pkt = iqImsgs.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Consecutive_pkt_Test, iqImsgs.First().GlobalPktIndex, iqImsgs.First().dStartTime, iqImsgs.Last().dStopTime);
                        }
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(Consecutive_pkt_Test, iqImsgs);
                        // The list and the values 60 and 20 are handed to the helper, which sets
                        // the consecutive-timing result itself.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(Consecutive_pkt_Test, iqImsgs, 60, 20);
                        qITest.AddTest(Consecutive_pkt_Test);

                        // Looks for a power transfer phase after the negotiation phase's index. If
                        // there is none, the unit is taken to have detached and T_terminate is
                        // failed.
                        QIPhaseControl subsestqIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, negoqIPhase.index, 1);
                        if (subsestqIPhase != null)
                        {
                            QIMsg PLAtterDete = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Handoff && x.dStartTime > Illegal_pkt.dStartTime);
                            // A RemovePower assertion after the last ADT/5e packet is preferred
                            // over a Handoff message when T_terminate is measured. The Handoff is
                            // used only when no such assertion exists.
                            AssersionMsg coilvtgAssertion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.RemovePower && x.dStartTime > Illegal_pkt.dStartTime);
                            if (coilvtgAssertion != null)
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(T_Detection, coilvtgAssertion, Illegal_pkt, testCase.m_MeasurementObj);
                            else if (PLAtterDete != null)
                                ObjComm.objhelper.GetT_terminate(T_Detection, PLAtterDete, Illegal_pkt, testCase.m_MeasurementObj);
                            else
                            {
                                T_Detection.UpdateTestDesc("Could not find Handoff message after ADT/5e packet, unable to measure T_terminate");
                                T_Detection.UpdateTestResult(TestResult.NOT_PERFORMED);
                            }

                            // Finds the received Configuration message that comes before the
                            // Handoff. With no Handoff there is nothing to search from.
                            QIMsg cfgmsg = PLAtterDete == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.ReceivedMsgs, 0, PLAtterDete.iMsgInd);
                            // The lifted nullable subtraction yields null when either message is
                            // missing, and the comparison is then false. For example, a Handoff at
                            // 75 and a Configuration at 10 give 65, which is greater than 60, so
                            // T_terminate becomes NOT_PERFORMED.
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
                            // The description and the FAIL result are written together because no
                            // later step changes T_detection.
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

                    // SRP packets are searched across the whole capture, not only the negotiation
                    // phase.
                    List<QIMsg> srqgppkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRP);
                    QIMsg srqgp_Pkt = null;
                    foreach (QIMsg item in srqgppkts)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Control_Word_0);
                        // The first SRP packet whose Control_Word_0 decodes to 1 counts as the
                        // SRQ/GP packet, and the search stops there.
                        if (element.DecodedVal == 1)
                        {
                            srqgp_Pkt = item;
                            SRQ_pkt.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(srqgp_Pkt.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SRQ_pkt, srqgp_Pkt.GlobalPktIndex, srqgp_Pkt.dStartTime, srqgp_Pkt.dStopTime);
                            break;
                        }
                    }

                    // The SRQ/GP sub-test passes only when no such packet exists, meaning the ADT
                    // packets took its place. Finding one makes it NOT_PERFORMED.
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
                    Illegal_pkt_Test.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/5e packet ,Verify the setup and rerun");
                    qITest.AddTest(Illegal_pkt_Test);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged. Sub-results added before it stay in qITest, and
                // the return value stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Console, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }
        /// <summary>
        /// Additional Status messages for validation
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // A single status element is built, and it expects one ADT/5e packet decoded by its
            // payload control word.
            List<StatusMessageElement> statusMsgEls = new List<StatusMessageElement>();
            //============================== ADT/5e =====================  
            StatusMessageElement ADT5e = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Even, false, 1, MsgDecodedEnum.Payload_Control_Word, null);
            ADT5e.strReceivedExpData = "Tester sent ADT/5e data packet.";
            ADT5e.strNotreceivedExpData = "Tester yet to send ADT/5e data packet, please adjust the coil!";
            statusMsgEls.Add(ADT5e);
            return new StatusMessage(statusMsgEls, 1);
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without checking anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
