/*
 * Runs one Qi power-transfer compliance case in which the tester sends a Renegotiate (NEGO) packet
 * with a fixed one-byte payload, then grades the captured trace. ExecuteTestcase queues the
 * packet, starts the capture, prompts the operator and stores the received messages as the first
 * entry of qIvalidationhelpers, which ValidateTest later passes to ValidateSubTest.
 * ValidateSubTest finds the IPT phase and its first Start_Stop, then looks for the NEGO either in
 * that same phase, when the C3 BPP profile check is true, or in the next TPT phase. It records
 * set-up, NEGO timing and repeats, and how the BSUT ended power. AddStatusMsgs supplies the
 * prompts shown while waiting.
 */
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_ILL_011 : TCExecutionAbstract
    {

        public override bool ExecuteTestcase()
        {
            bool BlnRetVal_l = false;
            // The service is started and stopped even when the case is not selected; only a
            // selected case sends the packet and stores a capture.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lPackets = new List<QiPacket>();

                // The variable name says control error, but the packet type is Renegotiate; its
                // payload is a fixed single 0x00 byte, and no payload generation or random payload
                // is set here.
                var l_ControlError_pkt = new QiPacket(5, 0x00, (byte)MsgType.Renegotiate, 0, false);
                l_ControlError_pkt.payload = new List<byte>() { 0x00 };
                l_ControlError_pkt.PreambleCount = 0;
                lPackets.Add(l_ControlError_pkt);

                // The tester is cleared first, then the one-packet list is loaded, and only after
                // that is the case started on section CPX_POW_S11 with the TX coil.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues._NORMAL, lPackets);

                ObjComm.StartTestCase_V_1_3(5, CoilType.TX, SectionID.CPX_POW_S11);

                ObjComm.Pol_UserInteractions(TestAction.FOD_VERIFICATION);
                // The placement and removal flags are OR-ed into one request, and it comes after
                // the FOD check prompt.
                ObjComm.Pol_UserInteractions((TestAction.COIL_PLACEMENT | TestAction.REMOVE_COIL));

                // Waits for messages while reporting progress through the AddStatusMsgs prompts,
                // then stores the capture as a Compliance helper that ValidateTest reads.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return BlnRetVal_l;
        }

        public override bool ValidateTest()
        {
            bool blnretval = false;
            // Only the first helper is graded, and its verdict ends up on TestResultObject through
            // the sub-results that ValidateSubTest adds.
            if (qIvalidationhelpers.Count > 0)
            {
                blnretval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // When nothing was captured, a result that is already PASS is left alone; any
                // other result is forced to FAIL with the setup hint.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, verify setup and re-run");
                }
            }
            return blnretval;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnretval = false;
            try
            {
                // Report indices are 1, 1 and 2; despite its name, the first result records that a
                // Start_Stop packet was seen in the IPT phase.
                QITestResult qITest_PingDurationachieved = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Control Error packet", 1);
                QITestResult qITest_Negotiate = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Renegotiate packet", 1);
                QITestResult qITest_TerminateValidation = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify T-terminate", 2);

                // Looks for the IPT phase keyed on Start_Modulation, with 0 and 20 passed as
                // given; if it is missing, the last else branch fails the case.
                var l_QIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.IPT, 0, 20, MsgType.Start_Modulation);
                if (l_QIphase != null)
                {
                    // This Start_Stop is the time base for the NEGO window, and finding it passes
                    // the first sub-result.
                    var l_SS_pkt_Expected = ObjComm.objhelper.GetExpectedPacketfromPhase(l_QIphase, MsgType.Start_Stop, 1);
                    if (l_SS_pkt_Expected != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_PingDurationachieved, l_SS_pkt_Expected.GlobalPktIndex, l_SS_pkt_Expected.dStartTime, l_SS_pkt_Expected.dStartTime);
                        //Control Error packet being recieved during the IPT phase, it not mentioned in the spec sheet
                        qITest_PingDurationachieved.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qITest_PingDurationachieved, true);


                        // When VerifyBPPProfileForC3TPR returns true, the NEGO is searched for in
                        // the IPT phase itself, so l_TPT_pkt may be the same object as l_QIphase;
                        // otherwise the next TPT phase after the IPT index is used.
                        QIPhaseControl l_TPT_pkt = null;
                        // Skip C3 device bpp profile tests
                        if (ObjComm.objhelper.VerifyBPPProfileForC3TPR())
                            l_TPT_pkt = l_QIphase;
                        else
                            l_TPT_pkt = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TPT, l_QIphase.index, 1, MsgType.Start_Modulation);
                        if (l_TPT_pkt != null)
                        {
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(l_TPT_pkt, MsgType.Renegotiate, 1);
                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Negotiate, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                                // Both bounds are strict and taken from the Start_Stop start time.
                                // With Start_Stop at 4.0, a NEGO at 7.5 passes (6.0 < 7.5 < 12.0),
                                // while one at 6.0 fails.
                                if (Illegal_pkt.dStartTime < (l_SS_pkt_Expected.dStartTime + 8) && Illegal_pkt.dStartTime > (l_SS_pkt_Expected.dStartTime + 2))
                                    qITest_Negotiate.UpdateTestResult(TestResult.PASS);
                                else
                                    qITest_Negotiate.UpdateTestResult(TestResult.FAIL);

                                qITest_Negotiate.UpdateTestDesc($"Tester sent NEGO packet at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI)} Limits[ {StaticHelpers.FormatTime(l_SS_pkt_Expected.dStartTime + 2, Units.MILLI)}~{StaticHelpers.FormatTime(l_SS_pkt_Expected.dStartTime + 8, Units.MILLI)} ]");

                                List<QIMsg> l_TESTERpkts = new List<QIMsg>();
                                // Gathers every Renegotiate that starts after the Start_Stop and
                                // stops at the first Identification; it reads
                                // qIvalidationhelpers[0], which is the parameter's object when
                                // ValidateTest calls in.
                                foreach (var item in qIvalidationhelpers[0].qIMsgs)
                                    if (item.dStartTime > l_SS_pkt_Expected.dStartTime)
                                    {
                                        if ((item.msgType == MsgType.Identification))
                                            break;
                                        else if (item.msgType == Illegal_pkt.msgType)
                                            l_TESTERpkts.Add(item);
                                    }

                                // From here on, Illegal_pkt means the last repeat, or the one
                                // found in the phase when no repeat was collected. The
                                // T-terminate checks below measure from that packet.
                                if (l_TESTERpkts.Count > 0)
                                    Illegal_pkt = l_TESTERpkts.Last();
                                else
                                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(l_TPT_pkt, MsgType.Renegotiate, 1);

                                // A second description is set with the count of repeats gathered
                                // in the loop above.
                                qITest_Negotiate.UpdateTestDesc($"Tester sent {l_TESTERpkts.Count.ToString()} consecutive NEGO packets.");
                                // The repeats, possibly none, are graded for spacing by
                                // ValidateConsecutivePacketTiming with the limits 5000 and 3000
                                // passed as they stand.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(qITest_Negotiate, l_TESTERpkts, 5000, 3000);
                                
                                qITest.AddTest(qITest_Negotiate, true);

                                // Validate from Identification, if valid is not recieved.
                                var l_FWmsgs = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Identification && x.dStartTime > Illegal_pkt.dStartTime);
                                // Both searches start after the reference NEGO. An Emergency_Stop
                                // in the FW assertion messages, if present, makes T-terminate come
                                // from the coil voltage; otherwise it is timed to the
                                // Identification.
                                var l_FWVmgs = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Emergency_Stop && x.dStartTime > Illegal_pkt.dStartTime);

                                // If no Identification follows the NEGO, the else branch fails
                                // termination as power not removed.
                                if (l_FWmsgs != null)
                                {
                                    if (l_FWVmgs != null)
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest_TerminateValidation, l_FWVmgs, Illegal_pkt, testCase.m_MeasurementObj);
                                    else
                                        ObjComm.objhelper.GetT_terminate(qITest_TerminateValidation, l_FWmsgs, Illegal_pkt, testCase.m_MeasurementObj);

                                    // The ID_List before the Identification, found by message
                                    // index, opens the one-minute window checked below.
                                    var prevpkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.ID_List, MsgCategory._NORMAL, default, l_FWmsgs.iMsgInd);

                                    double dCurrent_ID_Time = l_FWmsgs.dStartTime;
                                    double? dPrevious_ID_Time = prevpkt?.dStartTime;
                                    // A missing ID_List leaves the delta null; null > 60 is false
                                    // in C#, so that case is not failed here. Example: ID_List at
                                    // 30 and Identification at 95 give 65 > 60 and a FAIL.
                                    double? ldelta = dCurrent_ID_Time - dPrevious_ID_Time;
                                    double dRef = 1 * 60;

                                    // A FAIL here overrides the result the T-terminate helper
                                    // produced, and when the ID_List exists the result is remapped
                                    // from it to the Identification.
                                    if (ldelta > dRef)
                                    {
                                        qITest_TerminateValidation.UpdateTestDesc($"BSUT failed to detach within 1min after the start of CFG packet");
                                        qITest_TerminateValidation.UpdateTestResult(TestResult.FAIL);
                                        if (prevpkt != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_TerminateValidation, l_FWmsgs.GlobalPktIndex, l_FWmsgs.dStartTime, prevpkt.dStartTime);
                                    }
                                    qITest.AddTest(qITest_TerminateValidation, true);
                                }
                                else
                                {
                                    qITest_TerminateValidation.UpdateTestDesc($"BSUT didn't removed power signal");
                                    qITest_TerminateValidation.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qITest_TerminateValidation, true);
                                }
                            }
                            else
                            {
                                // Validate from SS, if no other illegal packet was sent, But tested in CE packet.
                                l_SS_pkt_Expected = l_QIphase.qIMsgs.Last();
                                // No NEGO was found, so the reference is now the last IPT message,
                                // and termination is checked against the first Identification of
                                // the next ELT phase, using the Renegotiate message length.
                                var l_ELTphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ELT, l_QIphase.index, 1, MsgType.Start_Modulation);
                                if (l_ELTphase != null)
                                {
                                    var l_EndTransmission_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(l_ELTphase, MsgType.Identification, 1);
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest_TerminateValidation, l_SS_pkt_Expected, l_EndTransmission_pkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Renegotiate));
                                }
                                else
                                {
                                    qITest_TerminateValidation.UpdateTestDesc($"BSUT didn't removed power signal");
                                    qITest_TerminateValidation.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(qITest_TerminateValidation, true);
                            }
                        }
                        else
                        {
                            // This is the same ELT path, taken when no phase for the NEGO search
                            // was found; in this case the NEGO sub-result is never added.
                            l_SS_pkt_Expected = l_QIphase.qIMsgs.Last();
                            var l_ELTphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ELT, l_QIphase.index, 1, MsgType.Start_Modulation);
                            if (l_ELTphase != null)
                            {
                                var l_EndTransmission_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(l_ELTphase, MsgType.Identification, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest_TerminateValidation, l_SS_pkt_Expected, l_EndTransmission_pkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Renegotiate));
                            }
                            else
                            {
                                qITest_TerminateValidation.UpdateTestDesc($"BSUT didn't removed power signal");
                                qITest_TerminateValidation.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(qITest_TerminateValidation, true);
                        }
                    }
                    else
                    {
                        // Without a Start_Stop there is no time base, so only the first sub-result
                        // is added, as FAIL.
                        qITest_PingDurationachieved.UpdateTestDesc($"Tester unable to send CE packets,Verify the setup and re run");
                        qITest_PingDurationachieved.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qITest_PingDurationachieved, true);
                    }
                }
                else
                {
                    // With no IPT phase, the NEGO and T-terminate results are never added; only
                    // the first sub-result is recorded, as FAIL.
                    qITest_PingDurationachieved.UpdateTestDesc($"BSUT could not enter into Power Transfer phase with NEGO packet,Verify the setup and re run");
                    qITest_PingDurationachieved.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITest_PingDurationachieved, true);
                }
            }
            catch (System.Exception ex)
            {
                // The exception is only written to the debug log; sub-results added before it
                // remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testCase.TestId + $"--> ValidateTest()" + ex);
            }
            return blnretval;
        }

        /// <summary>
        /// Builds the two progress prompts for waitforvalidMsgs, Start_Stop numbered 1 and
        /// Renegotiate numbered 2, each with received and not-yet-received text; the set is tagged
        /// for the input coil.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElement_List = new List<StatusMessageElement>();

            StatusMessageElement StatusMessageElement = new StatusMessageElement(MsgType.Start_Stop, false, 1, MsgDecodedEnum.Software_Version);
            StatusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            StatusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElement_List.Add(StatusMessageElement);

            StatusMessageElement StatusMessageElement2 = new StatusMessageElement(MsgType.Renegotiate, false, 2, MsgDecodedEnum.Software_Version);
            StatusMessageElement2.strReceivedExpData = "Tester sent NEGO data packet.";
            StatusMessageElement2.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            StatusMessageElement_List.Add(StatusMessageElement2);

            var stm = new StatusMessage(StatusMessageElement_List, CoilsType.Input);
            return stm;
        }
    }
}
