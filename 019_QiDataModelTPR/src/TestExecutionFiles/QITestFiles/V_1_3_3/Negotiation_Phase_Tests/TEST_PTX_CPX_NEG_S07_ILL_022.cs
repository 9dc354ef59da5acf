/*
 * Runs and grades an illegal-packet check in the Negotiation phase, where the tester sends ADT/7o
 * packets. ExecuteTestcase builds a payload headed by the ADT/7o type, sets the tester's packet
 * spacing, starts the PTx run, prompts the user, waits for traffic and stores the captured
 * messages in qIvalidationhelpers. ValidateTest passes the first stored helper to ValidateSubTest,
 * which finds the Negotiation phase and adds sub-results for the ADT/7o packet, the spacing of
 * consecutive ADT/7o packets, T_terminate and the SRQ/GP packet. ExecuteTestcase must run first,
 * since it is the only code here that fills qIvalidationhelpers.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static QiDataModelTPR.ModuleHelperTPR;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_022 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool m_blnStatus = false;

            ObjComm.Start_Service(testCase.TestId.ToString());
            // Only a selected case sends packets and captures data; an unselected one still starts
            // and stops the service but leaves qIvalidationhelpers empty, so ValidateTest reports
            // it indeterminate.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload's first byte is the message type, followed by whatever UpdatePayload
                // returns for that same type.
                List<byte> payload = new List<byte>() { (byte)MsgType.Auxiliary_Data_Transport_7_Odd };
                payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_7_Odd));
                // Previous tester state is cleared and the spacing set before StartTestCase_V_1_3
                // hands the payload to the tester.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The spacing is 78 minus the ADT/7 packet length, so a longer packet gets a
                // shorter gap; a length of 30 would give 48.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_7_Pkt_length);
                ObjComm.StartTestCase_V_1_3(5, CoilType.PTx, SectionID.Negotiation_Phase, false, false, payload);
                // The device is placed on the SPP coil before the tester is told to send packets
                // on the PTx coil.
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUT, CoilType.SPP, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.SendPackets, CoilType.PTx, true, true, false);
                // AddStatusMsgs supplies the text shown to the user while waiting, depending on
                // whether an ADT/7o packet has arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are wrapped as Negotiation data for the PTx coil;
                // ValidateTest reads only the first helper in this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Negotiation, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return m_blnStatus;
        }

        public override bool ValidateTest()
        {
            bool m_blnstatus = false;
            // An empty list means ExecuteTestcase captured nothing, so no sub-tests run and the
            // whole case is indeterminate.
            if (qIvalidationhelpers.Count > 0)
            {
                m_blnstatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's own TestResult is passed back through UpdateTestResult after
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return m_blnstatus;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool m_blnstatus = false;
            try
            {
                // The four sub-results are added in the order 1, 4, 2, 3, and results 2 and 4 are
                // added only when the ADT/7o packet is found.
                QITestResult _testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport/7o packet", 1);
                QITestResult _testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult _testResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult _testResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADT packets", 4);
                var negotiationphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);
                // Without a Negotiation phase only result 1 is added, as indeterminate.
                if (negotiationphase != null)
                {
                    // Finding an ADT/7o packet in the phase marks result 1 as a fail with its send
                    // time; if none is found, result 1 is indeterminate and the T_terminate steps
                    // are skipped.
                    var Illegal_7opkt = ObjComm.objhelper.GetExpectedPacketfromPhase(negotiationphase, MsgType.Auxiliary_Data_Transport_7_Odd, 1);
                    if (Illegal_7opkt!=null)
                    {
                        _testResult1.UpdateTestResult(TestResult.ComplianceFail);
                        _testResult1.UpdateTestDesc("Tester sent ADT/7o packet at " + StaticHelpers.FormatTime(Illegal_7opkt.dStartTime,Units.SECONDS));
                        Map_TestResult_Index_Timing(_testResult1, Illegal_7opkt.GlobalPktIndex, Illegal_7opkt.dStartTime,Illegal_7opkt.dStartTime);
                        qITest.AddTest(_testResult1);

                        // All ADT/7o packets in the phase are collected; the last one becomes the
                        // reference for T_terminate, and result 4 spans the first to the last
                        // start time, e.g. packets at 1.20 and 1.35 map to 1.20 through 1.35.
                        var qimsgs = negotiationphase.qIMsgs.FindAll(x=>x.msgType==MsgType.Auxiliary_Data_Transport_7_Odd);
                        if (qimsgs.Count > 0)
                        {
                            Illegal_7opkt = qimsgs.Last();
                            Map_TestResult_Index_Timing(_testResult4, qimsgs.First().GlobalPktIndex, qimsgs.First().dStartTime, qimsgs.Last().dStartTime);
                        }
                        else Illegal_7opkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(_testResult4, qimsgs);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(_testResult4, qimsgs);
                        
                        qITest.AddTest(_testResult4);

                        // T_terminate is measured only if a Re_Negotiation phase follows this
                        // Negotiation phase.
                        var renegphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Re_Negotiation, negotiationphase.index,1);
                        if (renegphase != null)
                        {
                            // Both searches take the first message that starts after the last
                            // ADT/7o packet; an ASS assertion takes priority and is measured from
                            // coil voltage, otherwise the Motion message is used.
                            var motionmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Motion && x.dStartTime > Illegal_7opkt.dStartTime);
                            var ASSmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASS && x.dStartTime > Illegal_7opkt.dStartTime);
                            if (ASSmsg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(_testResult2, ASSmsg, Illegal_7opkt, testCase.m_MeasurementObj);
                            }
                            else if (motionmsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(_testResult2,motionmsg, Illegal_7opkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                _testResult2.UpdateTestDesc("Could not find Motion message after ADT/7o packet, unable to measure T_terminate");
                                _testResult2.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                            }
                            // The Configuration packet is searched only when a Motion message
                            // exists, looking back from that Motion message's index.
                            var CfgMsg = motionmsg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CommandConfiguration, MsgCategory.Primary, 0, motionmsg.iMsgInd);
                            // If either message is missing the difference is null, the comparison
                            // is false and result 2 keeps its earlier outcome; a Configuration
                            // packet at 10 and Motion at 75 give 65, which overrides result 2 as
                            // indeterminate.
                            var T_terminate_diff = motionmsg?.dStartTime - CfgMsg?.dStartTime;
                            if (T_terminate_diff > 60)
                            {
                                _testResult2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                _testResult2.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                                Map_TestResult_Index_Timing(_testResult2, motionmsg.GlobalPktIndex, motionmsg.dStartTime, CfgMsg.dStartTime);
                            }
                            qITest.AddTest(_testResult2);
                        }
                        else
                        {
                            // With no Re_Negotiation phase after the Negotiation phase, result 2
                            // is a pass.
                            _testResult2.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            _testResult2.UpdateTestResult(TestResult.CompliancePass);
                            qITest.AddTest(_testResult2);
                        }
                    }
                    else
                    {
                        _testResult1.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                        _testResult1.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                        qITest.AddTest(_testResult1);
                    }
                    // The SRQ/GP check runs whenever the Negotiation phase exists, whether or not
                    // an ADT/7o packet was found.
                    var srqmsgs=ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRQgp);
                    QIMsg replaced_srqmsg = null;
                    foreach(var msg in srqmsgs)
                    {
                        var ElementVal = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Digitalpingsent);
                        // The first SRQ/GP packet whose Digitalpingsent element decodes to 1 is
                        // recorded, and the scan stops there.
                        if (ElementVal.DecodedVal==1)
                        {
                            replaced_srqmsg = msg;
                            _testResult3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(replaced_srqmsg.dStartTime, Units.SECONDS));
                            Map_TestResult_Index_Timing(_testResult3, replaced_srqmsg.GlobalPktIndex, replaced_srqmsg.dStartTime, replaced_srqmsg.dStartTime);
                            break;
                        }
                    }
                    // A matching SRQ/GP packet leaves result 3 indeterminate; finding none makes
                    // it a fail.
                    if (replaced_srqmsg != null) _testResult3.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                    else
                    {
                        _testResult3.UpdateTestResult(TestResult.ComplianceFail);
                        _testResult3.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                    }
                    qITest.AddTest(_testResult3);
                }
                else
                {
                    _testResult1.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                    _testResult1.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/7o packet ,Verify the setup and rerun");
                    qITest.AddTest(_testResult1);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; sub-results added before it stay on qITest and the
                // method returns its initial false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return m_blnstatus;
        }
        /// <summary>
        /// Builds the wait status for waitforvalidMsgs from a single ADT/7o element carrying the
        /// received and not-yet-received user texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuselements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElementtemp1 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_7_Odd, false, 1, MsgDecodedEnum.UnrecognizedOrMalformedPacket);
            statusMessageElementtemp1.strReceivedExpData = "Tester sent ADT/7o data packet.";
            statusMessageElementtemp1.strNotreceivedExpData = "Tester yet to send ADT/7o data packet, please adjust the coil!";
            statuselements.Add(statusMessageElementtemp1);
            StatusMessage statusMessage = new StatusMessage(statuselements);
            return statusMessage;
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
