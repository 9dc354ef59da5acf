/*
 * Runs a power-transfer test in which the tester injects an illegal Auxiliary Data Transport
 * packet (ADT/1e) and grades how the unit under test reacts. ExecuteTestcase configures the
 * tester, drives the coil dock and undock prompts, waits for the packet and stores the captured
 * messages in the inherited qIvalidationhelpers list. ValidateTest later reads the first stored
 * capture and passes it to ValidateSubTest. ValidateSubTest builds up to four numbered sub-results
 * (the ADT packet, consecutive ADT timing, T_terminate and the SRQ/GP check) and attaches them to
 * the parent result. ExecuteTestcase must run first, because an empty capture list is reported as
 * an internal error.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// The framework calls ExecuteTestcase and then ValidateTest, and the two share captured data
    /// only through qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_ILL_006 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool isTestPass = false;
            // The service is started and stopped for this test ID even when the test is not
            // selected, so every call brackets one start/stop pair.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The metadata sent to the tester begins with the packet type byte and is followed
                // by the payload bytes that the helper builds for that same type.
                List<byte> l_Metamsg = new List<byte> { (byte)McMsgType.PACKET_ADT_ILLEGAL_MSG };

                l_Metamsg.AddRange(ObjComm.objhelper.UpdatePayload((int)McMsgType.PACKET_ADT_ILLEGAL_MSG));

                // Tester state from a previous test is cleared before the new timing and packet
                // settings are applied.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The packet-to-packet gap is 78 minus the configured ADT packet length, so a
                // longer packet leaves a shorter gap; for a length of 20 the call receives 58.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_1_Pkt_length);
                // Starts the run on the primary coil in section 7 and hands over l_Metamsg, which
                // carries the illegal packet.
                ObjComm.StartTestCase_V_1_3(5, CoilType.PRIMARY_COIL, SectionID.SECTION_7, false, false, l_Metamsg, false, -1, true, 0, false, false);
                 // The operator prompts run in this order: dock the secondary coil, then remove
                 // the primary one.
                 ObjComm.Pol_UserInteractions(TestAction.Pu_Apply_Docking_COIL, CoilType.SECONDARY_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Pu_Remove_Docking_COIL, CoilType.PRIMARY_COIL, true, true);
                // Waits, up to the one-minute timing parameter, for the ADT/1e packet listed in
                // AddStatusMsgs; the texts of that status element are shown to the operator
                // meanwhile.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Snapshot of the captured messages; ValidateTest reads only element 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return isTestPass;
        }

        public override bool ValidateTest()
        {
            bool isTestPass = false;
            // An empty list means nothing was captured, for example because the test was not
            // selected, and it is reported as an internal error rather than as a failure.
            if (qIvalidationhelpers.Count > 0)
            {
                isTestPass = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's own result after ValidateSubTest has added its
                // sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tst_IError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isTestPass;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                // Sub-results are numbered 1 to 4, and only those reached by a branch below are
                // added to qITest.
                QITestResult qIValidationADTIllegal32 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport/1e packet", 1);
                QITestResult qIValidationTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult qIValidationSRQpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult qIConsADT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADT packets", 4);
                // Every later check depends on the power-transfer phase; without it only
                // sub-result 1 is reported, as an internal error.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.phPower_Transfer);
                if (phase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, McMsgType.PACKET_ADT_ILLEGAL_MSG);
                    if (Illegal_pkt != null)
                    {
                        // A sent packet is marked NeedsVer rather than passed, so a person makes
                        // the final judgment.
                        qIValidationADTIllegal32.UpdateTestResult(TestResult.Tst_NeedsVer);
                        qIValidationADTIllegal32.UpdateTestDesc("Tester sent ADT/1e packet at " + Illegal_pkt.dStartTime.FormatTime(Units.Tst_Units_Milli_Sec));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIValidationADTIllegal32, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                        qITest.AddTest(qIValidationADTIllegal32, true);

                        // Collects every ADT/1e packet in the phase in capture order; the last one
                        // becomes the reference point for T_terminate and the first one anchors
                        // the timing sub-result.
                        List<QIMsg> qIMsgs = phase.qIMsgs.FindAll(p => p.msgType == MsgType.PACKET_ADT_ILLEGAL_MSG);

                        if (qIMsgs.Count > 0)
                        {
                            Illegal_pkt = qIMsgs.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIConsADT, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStartTime);
                        }
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(qIConsADT, qIMsgs);
                        // Checks the spacing between the repeated ADT packets against the limits
                        // 60 and 20 passed here.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(qIConsADT, qIMsgs, 60, 20);
                        qITest.AddTest(qIConsADT, true);

                        // Looks for a coil-detach phase that follows the power-transfer phase
                        // index; if none is found, T_terminate is reported as failed.
                        QIPhaseControl Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.phCoil_Detach, phase.index, 1);
                        if (Phase != null)
                        {
                            // Both searches take the first match that starts after the last ADT/1e
                            // packet, across the whole capture and not only the phase.
                            QIMsg Cfgpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PACKET_CFG && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg LocateY1 = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.WAIT && x.dStartTime > Illegal_pkt.dStartTime);
                            // A WAIT assertion takes precedence and T_terminate is measured from
                            // coil voltage; the CFG packet is the fallback, and if neither is
                            // found the result is an internal error.
                            if (LocateY1 != null)
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(qIValidationTterminate, LocateY1, Illegal_pkt, testCase.m_MeasurementObj);
                            else if (Cfgpkt != null)
                                ObjComm.objhelper.GetT_terminate(qIValidationTterminate, Cfgpkt, Illegal_pkt, testCase.m_MeasurementObj);
                            else
                            {
                                qIValidationTterminate.UpdateTestDesc("Could not find CFG packet after ADT/1e packet, verify setup and re-run");
                                qIValidationTterminate.UpdateTestResult(TestResult.Tst_IError);
                            }

                            // The previous power-control-change packet is searched backward from
                            // the CFG packet's message index, and only when a CFG packet exists.
                            QIMsg cfg_pkt = Cfgpkt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, msgType: McMsgType.PACKET_TYP_PTX_CPX, subEnum: MsgDecodedEnum.TYPE_OF_POWER_CONTROL_CHANGE, fromindex: Cfgpkt.iMsgInd);
                            // If no earlier packet exists, the lifted subtraction yields null and
                            // the comparison is false, so no error is set. For example, a CFG
                            // packet at 100 and an earlier packet at 30 give 70, which is above 60
                            // and overrides the T_terminate result with an internal error.
                            if (Cfgpkt != null && (Cfgpkt.dStartTime - cfg_pkt?.dStartTime) > 60)
                            {
                                qIValidationTterminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                qIValidationTterminate.UpdateTestResult(TestResult.Tst_IError);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qIValidationTterminate, Cfgpkt.GlobalPktIndex, Cfgpkt.dStartTime, cfg_pkt.dStartTime);
                            }

                            qITest.AddTest(qIValidationTterminate, true);


                        }
                        else
                        {
                            // Without a detach phase the unit did not stop after the illegal
                            // packet; this is the only place this method sets Fail directly.
                            qIValidationTterminate.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            qIValidationTterminate.UpdateTestResult(TestResult.Tst_Fail);
                            qITest.AddTest(qIValidationTterminate, true);
                        }
                    }
                    else
                    {
                        qIValidationADTIllegal32.UpdateTestResult(TestResult.Tst_IError);
                        qIValidationADTIllegal32.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                        qITest.AddTest(qIValidationADTIllegal32, true);
                    }

                    // Searches every captured message, not just the phase, for SRQ/GP packets; the
                    // first one whose additional-response-data-type element equals ADT_BASE_POWER
                    // is recorded and the loop stops.
                    List<QIMsg> spktlist = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, McMsgType.PACKET_SRQ_GP);
                    QIMsg MIFD_GP_packet = null;
                    foreach (QIMsg qIMsg in spktlist)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.PC_ADDITIONAL_RESPONSE_DATA_TYPE);
                        if (element.DecodedVal == (int)AdditionalResponseDataType.ADT_BASE_POWER)
                        {
                            MIFD_GP_packet = qIMsg;
                            qIValidationSRQpkt.UpdateTestDesc("Tester sent SRQ/gp data packet at " + MIFD_GP_packet.dStartTime.FormatTime(Units.Tst_Units_Milli_Sec));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIValidationSRQpkt, MIFD_GP_packet.GlobalPktIndex, MIFD_GP_packet.dStartTime, MIFD_GP_packet.dStartTime);
                            break;
                        }
                    }
                    if (MIFD_GP_packet != null)
                        qIValidationSRQpkt.UpdateTestResult(TestResult.Tst_IError);
                    else
                    {
                        qIValidationSRQpkt.UpdateTestResult(TestResult.Tst_NeedsVer);
                        qIValidationSRQpkt.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                    }
                    qITest.AddTest(qIValidationSRQpkt, true);
                }
                else
                {
                    qIValidationADTIllegal32.UpdateTestResult(TestResult.Tst_IError);
                    qIValidationADTIllegal32.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/1e packet ,Verify the setup and rerun");
                    qITest.AddTest(qIValidationADTIllegal32, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-results already added to qITest stay in place
                // and bResult is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Err_Exc, testCase.TestId.ToString() + "--> ValidateTest()" + ex.ToString());
            }

            return bResult;
        }

        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: one expected element, the ADT/1e packet,
        /// with texts the operator sees before and after it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(McMsgType.PACKET_ADT_ILLEGAL_MSG, false, 1, MsgDecodedEnum.ADT_PC_ONE_E, null);
            statusMessageElement.strReceivedExpData = "Tester sent ADT/1e data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
