/*
 * Drives a power-transfer test in which the tester sends an illegal Auxiliary Data Transport
 * packet (ADT/1o) and then judges the unit's response. ExecuteTestcase sets up tester timing and
 * packet metadata, walks the operator through the coil swap, waits for the packet and stores one
 * capture in qIvalidationhelpers. ValidateTest hands the first capture to ValidateSubTest, which
 * fills up to four numbered sub-results (packet sent, consecutive ADT timing, T_terminate, SRQ/GP)
 * under the parent result. If ValidateTest runs without a stored capture, it reports an internal
 * error.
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
    /// ExecuteTestcase must be called before ValidateTest, because the only data passed between
    /// them is the qIvalidationhelpers list.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_ILL_007 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool isTestPass = false;
            // The start/stop service pair wraps the whole method whether or not the test is
            // selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The metadata list is the ADT/1o type byte followed by the payload the helper
                // generates for the same type.
                List<byte> l_Metamsg = new List<byte> { (byte)McMsgType.PACKET_ADT_ILLEGAL_MSG_1 };

                l_Metamsg.AddRange(ObjComm.objhelper.UpdatePayload((int)McMsgType.PACKET_ADT_ILLEGAL_MSG_1));
                // Previous test configuration is cleared before the timing below is set.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The gap given to the tester is 78 minus the ADT packet length parameter; for
                // example, a length of 30 gives 48.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_1_Pkt_length);
                // Starts the run on the primary coil in section 7, passing l_Metamsg so the tester
                // has the illegal packet to send.
                ObjComm.StartTestCase_V_1_3(5, CoilType.PRIMARY_COIL, SectionID.SECTION_7, false, false, l_Metamsg, false, -1, true, 0, false, false);
                // The secondary coil is docked before the primary coil is removed.
                ObjComm.Pol_UserInteractions(TestAction.Pu_Apply_Docking_COIL, CoilType.SECONDARY_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Pu_Remove_Docking_COIL, CoilType.PRIMARY_COIL, true, true);
                // Blocks until the ADT/1o packet from AddStatusMsgs is seen or the one-minute
                // timing parameter runs out.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // ValidateTest looks only at the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return isTestPass;
        }

        public override bool ValidateTest()
        {
            bool isTestPass = false;
            // No stored capture is treated as a setup problem (internal error), not as a failure
            // of the unit.
            if (qIvalidationhelpers.Count > 0)
            {
                isTestPass = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest has added its sub-results, the parent's current result is
                // written back through UpdateTestResult.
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
                // Four sub-results numbered 1 to 4; each is added to qITest only on the branches
                // that reach it.
                QITestResult qIValidationADTIllegal32 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport/1o packet", 1);
                QITestResult qIValidationTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult qIValidationSRQpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult qIConsADT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADT packets", 4);
                // Without a power-transfer phase, only sub-result 1 is reported, as an internal
                // error.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.phPower_Transfer);
                if (phase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, McMsgType.PACKET_ADT_ILLEGAL_MSG_1);
                    if (Illegal_pkt != null)
                    {
                        // Sending the packet is graded NeedsVer, so a person confirms it.
                        qIValidationADTIllegal32.UpdateTestResult(TestResult.Tst_NeedsVer);
                        qIValidationADTIllegal32.UpdateTestDesc("Tester sent ADT/1o packet at " + Illegal_pkt.dStartTime.FormatTime(Units.Tst_Units_Milli_Sec));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIValidationADTIllegal32, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                        qITest.AddTest(qIValidationADTIllegal32, true);

                        // All ADT/1o packets in the phase: the first anchors the
                        // consecutive-timing sub-result, and the last is the start point for
                        // T_terminate.
                        List<QIMsg> qIMsgs = phase.qIMsgs.FindAll(p => p.msgType == MsgType.PACKET_ADT_ILLEGAL_MSG_1);

                        if (qIMsgs.Count > 0)
                        {
                            Illegal_pkt = qIMsgs.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIConsADT, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStartTime);
                        }
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(qIConsADT, qIMsgs);
                        // Consecutive ADT spacing is checked against the two limits 60 and 20
                        // given here.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(qIConsADT, qIMsgs, 60, 20);
                        qITest.AddTest(qIConsADT, true);

                        // A coil-detach phase after the power-transfer phase index must exist;
                        // otherwise T_terminate is set to Fail.
                        QIPhaseControl Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.phCoil_Detach, phase.index, 1);
                        if (Phase != null)
                        {
                            // Both lookups return the first entry in the full capture that starts
                            // after the last ADT/1o packet.
                            QIMsg Cfgpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PACKET_CFG && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg LocateY1 = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.WAIT && x.dStartTime > Illegal_pkt.dStartTime);
                            // Coil-voltage measurement from a WAIT assertion is preferred; the CFG
                            // packet is used only when no WAIT follows, and finding neither gives
                            // an internal error.
                            if (LocateY1 != null)
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(qIValidationTterminate, LocateY1, Illegal_pkt, testCase.m_MeasurementObj);
                            else if (Cfgpkt != null)
                                ObjComm.objhelper.GetT_terminate(qIValidationTterminate, Cfgpkt, Illegal_pkt, testCase.m_MeasurementObj);
                            else
                            {
                                qIValidationTterminate.UpdateTestDesc("Could not find CFG packet after ADT/1o packet, verify setup and re-run");
                                qIValidationTterminate.UpdateTestResult(TestResult.Tst_IError);
                            }

                            // Looks backward from the CFG packet's index for the previous
                            // power-control-change packet; this is skipped when there is no CFG
                            // packet.
                            QIMsg cfg_pkt = Cfgpkt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, msgType: McMsgType.PACKET_TYP_PTX_CPX, subEnum: MsgDecodedEnum.TYPE_OF_POWER_CONTROL_CHANGE, fromindex: Cfgpkt.iMsgInd);
                            // A missing earlier packet makes the nullable difference null, so the
                            // test is false and no error is set; a CFG packet at 95 after one at
                            // 20 gives 75, which exceeds 60 and marks an internal error.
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
                            // No detach phase means the unit kept going after the illegal packet,
                            // so this branch sets Fail.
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

                    // Scans the whole capture for SRQ/GP packets and keeps the first one whose
                    // additional-response-data-type element decodes to ADT_BASE_POWER.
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
                    qIValidationADTIllegal32.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/1o packet ,Verify the setup and rerun");
                    qITest.AddTest(qIValidationADTIllegal32, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the sub-results added before it remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Err_Exc, testCase.TestId.ToString() + "--> ValidateTest()" + ex.ToString());
            }

            return bResult;
        }

        /// <summary>
        /// Supplies the wait condition used by ExecuteTestcase: a single expected ADT/1o packet,
        /// with the texts shown to the operator before and after it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(McMsgType.PACKET_ADT_ILLEGAL_MSG_1, false, 1, MsgDecodedEnum.ADT_PC_ONE_E, null);
            statusMessageElement.strReceivedExpData = "Tester sent ADT/1o data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}
