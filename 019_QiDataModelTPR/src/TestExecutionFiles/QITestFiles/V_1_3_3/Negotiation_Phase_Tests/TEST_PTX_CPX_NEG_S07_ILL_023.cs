/*
 * Runs and grades an illegal-packet check in which the tester sends XID packets in place of SRQ
 * packets. ExecuteTestcase builds a payload headed by the XID type, sets the tester's packet
 * spacing, starts the PTx run, prompts the user, waits for traffic and stores the captured
 * messages in qIvalidationhelpers. ValidateTest passes the first stored helper to ValidateSubTest.
 * That method finds the latest Identification and Configuration phase with a Calibration phase
 * before it, then looks for XID packets in the next Identification and Configuration phase and
 * grades the XID packet, the spacing of consecutive XID packets, T_terminate and the SRQ/GP
 * packet. ExecuteTestcase must run first, since it is the only code here that fills
 * qIvalidationhelpers.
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
    class TEST_PTX_CPX_NEG_S07_ILL_023 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool m_blnStatus = false;

            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected case still starts and stops the service but captures nothing, so
            // ValidateTest later reports it indeterminate.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload starts with the XID message type byte, followed by the bytes
                // UpdatePayload returns for that type.
                List<byte> payload = new List<byte>() { (byte)MsgType.Xpacket };
                payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Xpacket));
                // Tester state is cleared and the spacing set before StartTestCase_V_1_3 hands
                // over the payload.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The spacing is 78 minus the XID packet length, so a length of 20 would give 58.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 -(int)ObjComm.QITimingParameters.XID_Pkt_length);
                ObjComm.StartTestCase_V_1_3(5, CoilType.PTx, SectionID.Negotiation_Phase, false, false, payload);
                // The device is placed on the SPP coil before the tester is told to send on the
                // PTx coil.
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUT, CoilType.SPP, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.SendPackets, CoilType.PTx, true, true, false);
                // The status texts from AddStatusMsgs tell the user whether an XID packet has been
                // seen while waiting.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Captured messages are stored as Negotiation data for the PTx coil; only the
                // first helper is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Negotiation, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return m_blnStatus;
        }

        public override bool ValidateTest()
        {
            bool m_blnstatus = false;
            // No helper means no capture, so the whole case is marked indeterminate without
            // running sub-tests.
            if (qIvalidationhelpers.Count > 0)
            {
                m_blnstatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's own TestResult is passed back through UpdateTestResult after
                // the sub-results are added.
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
                // Results are added in the order 1, 4, 2, 3; results 2, 3 and 4 appear only when
                // an XID packet is found.
                QITestResult _testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Extended ID packet", 1);
                QITestResult _testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult _testResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult _testResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive XID packets", 4);
                QIPhaseControl PrevlocateMsgPhase = null, locateMsgPhase1 = null;
                // Walks from the newest phase back to index 1 and stops at the latest
                // Identification and Configuration phase for which GetPreviousQIPhase finds a
                // Calibration phase; that Calibration phase is kept as the anchor.
                for (int i = qIvalidationhelper.QIPhaseControl.Count - 1; i > 0; i--)
                {
                    if (qIvalidationhelper.QIPhaseControl[i].PhaseType == Phase_Type.Identification_And_Configuration_Phase && ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, qIvalidationhelper.QIPhaseControl[i].index)?.PhaseType == Phase_Type.Calibration_Phase)
                    {
                        PrevlocateMsgPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, qIvalidationhelper.QIPhaseControl[i].index);
                        break;
                    }
                }

                // Without such a Calibration phase only result 1 is added, as indeterminate.
                if (PrevlocateMsgPhase != null)
                {
                    // The Identification and Configuration phase expected after the anchoring
                    // Calibration phase is the one searched for XID packets.
                    locateMsgPhase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PrevlocateMsgPhase.index);
                    if (locateMsgPhase1 != null)
                    {
                        // Finding the first XID packet makes result 1 a fail stamped with its send
                        // time.
                        var Illegalpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(locateMsgPhase1, MsgType.Xpacket, 1);
                        if (Illegalpkt != null)
                        {
                            _testResult1.UpdateTestResult(TestResult.ComplianceFail);
                            _testResult1.UpdateTestDesc("Tester sent XID packet at " + StaticHelpers.FormatTime(Illegalpkt.dStartTime, Units.SECONDS));
                            Map_TestResult_Index_Timing(_testResult1, Illegalpkt.GlobalPktIndex, Illegalpkt.dStartTime, Illegalpkt.dStartTime);
                            qITest.AddTest(_testResult1);

                            // The last XID packet in the phase becomes the reference for
                            // T_terminate; result 4 is mapped to the first XID packet's index and
                            // start time.
                            var qimsgs = locateMsgPhase1.qIMsgs.FindAll(x=>x.msgType== MsgType.Xpacket);
                            if (qimsgs.Count > 0)
                            {
                                Illegalpkt = qimsgs.Last();
                                Map_TestResult_Index_Timing(_testResult4, qimsgs.First().GlobalPktIndex, qimsgs.First().dStartTime, qimsgs.First().dStartTime);
                            }
                            else Illegalpkt = null;

                            // Both helpers receive the full XID list, so the description and the
                            // spacing check cover every XID packet in the phase.
                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(_testResult4, qimsgs);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(_testResult4, qimsgs);

                            qITest.AddTest(_testResult4);

                            // T_terminate is measured only if a Re_Negotiation phase follows the
                            // Identification and Configuration phase.
                            var renegphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Re_Negotiation, locateMsgPhase1.index,1);
                            if (renegphase != null)
                            {
                                // Each search takes the first message starting after the last XID
                                // packet; an ASS assertion is preferred and measured from coil
                                // voltage, otherwise the Motion message is used.
                                var motionmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Motion && x.dStartTime > Illegalpkt.dStartTime);
                                var ASSmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASS && x.dStartTime > Illegalpkt.dStartTime);
                                if (ASSmsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(_testResult2, ASSmsg, Illegalpkt, testCase.m_MeasurementObj);
                                }
                                else if (motionmsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(_testResult2,motionmsg, Illegalpkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    _testResult2.UpdateTestDesc("Could not find Motion message after XID packet, unable to measure T_terminate");
                                    _testResult2.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                                }
                                // The Configuration packet is searched only when a Motion message
                                // exists, counting back from that message's index.
                                var CfgMsg = motionmsg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CommandConfiguration, MsgCategory.Primary, 0, motionmsg.iMsgInd);
                                // A missing message makes the difference null and the comparison
                                // false, so result 2 is left as set above; a Configuration packet
                                // at 12 and Motion at 80 give 68, which turns result 2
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
                                // With no Re_Negotiation phase after the XID phase, result 2 is a
                                // pass.
                                _testResult2.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                                _testResult2.UpdateTestResult(TestResult.CompliancePass);
                                qITest.AddTest(_testResult2);
                            }
                            // Unlike the ADT/7o variant, the SRQ/GP scan runs only after an XID
                            // packet has been found.
                            var srqmsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRQgp);
                            QIMsg replaced_srqmsg = null;
                            foreach (var msg in srqmsgs)
                            {
                                var ElementVal = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Digitalpingsent);
                                // The first SRQ/GP packet whose Digitalpingsent element decodes to
                                // 1 is recorded and the scan ends.
                                if (ElementVal.DecodedVal == 1)
                                {
                                    replaced_srqmsg = msg;
                                    _testResult3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(replaced_srqmsg.dStartTime, Units.SECONDS));
                                    Map_TestResult_Index_Timing(_testResult3, replaced_srqmsg.GlobalPktIndex, replaced_srqmsg.dStartTime, replaced_srqmsg.dStartTime);
                                    break;
                                }
                            }
                            // A matching SRQ/GP packet leaves result 3 indeterminate; none makes
                            // it a fail.
                            if (replaced_srqmsg != null) _testResult3.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                            else
                            {
                                _testResult3.UpdateTestResult(TestResult.ComplianceFail);
                                _testResult3.UpdateTestDesc("SRQ/GP packet is replaced with XID packet");
                            }
                            qITest.AddTest(_testResult3);
                        }
                        else
                        {
                            // No XID packet in the phase leaves result 1 indeterminate and adds no
                            // other sub-results.
                            _testResult1.UpdateTestDesc("Tester unable to send XID packet , Verify the setup and rerun");
                            _testResult1.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                            qITest.AddTest(_testResult1);
                        }
                    }
                    else
                    {
                        _testResult1.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                        // The Calibration anchor exists but no Identification and Configuration
                        // phase follows it, so result 1 is indeterminate.
                        _testResult1.UpdateTestDesc("Tester unable to send XID packet in place of SRQ packet");
                        qITest.AddTest(_testResult1);
                    }
                }
                else
                {
                    _testResult1.UpdateTestResult(TestResult.ComplianceTestResultIndeterminate);
                    _testResult1.UpdateTestDesc("BSUT could not enter into Negotiation phase,Verify the setup and rerun");
                    qITest.AddTest(_testResult1);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; results already added to qITest remain and the
                // method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return m_blnstatus;
        }
        /// <summary>
        /// Builds the wait status for waitforvalidMsgs from a single XID element carrying the
        /// received and not-yet-received user texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuselements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElementtemp1 = new StatusMessageElement(MsgType.Xpacket, false, 1, MsgDecodedEnum.UnrecognizedOrMalformedPacket);
            statusMessageElementtemp1.strReceivedExpData = "Tester sent XID data packet.";
            statusMessageElementtemp1.strNotreceivedExpData = "Tester yet to send XID data packet, please adjust the coil!";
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
