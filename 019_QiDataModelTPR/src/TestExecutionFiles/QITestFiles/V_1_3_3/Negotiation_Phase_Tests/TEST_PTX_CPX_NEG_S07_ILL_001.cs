/**************************************************************************************************/
/*! \file       TEST_PTX_CPX_NEG_S07_ILL_001.cs
    \brief      QI 1.3 Negotiation Phase test Module
    \details    This is the module responsible for auto generation of QI 1.3 Negotiation Phase tests
                It also has the validation code for each test in the file        
**************************************************************************************************/
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_001 : TCExecutionAbstract
    {
        #region Execution
        /// <summary>
        /// Drives one run with the SS2_illegal additional test case. It clears the tester's
        /// previous test case, sets a packet-to-packet gap and starts a CPX case in section A5 with
        /// the decoded extra parameters. It then prompts coil placement and removal and captures
        /// messages until the SRQ_gp status element is satisfied.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool Result = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> QITimingAdditionalTestCaseParamval = new List<byte>();
                // The byte list produced here is what StartTestCase_V_1_3 receives as its
                // additional parameters.
                QITimingAdditionalTestCaseParamval = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SS2_illegal);
                // Clearing comes before the timing is configured, so the gap set next is not
                // overwritten by leftover state from an earlier case.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();                       
                // The gap is derived as 78 minus the SS packet length parameter, so a longer SS
                // packet leads to a smaller configured gap.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (Int32)ObjComm.QITimingParameters.SS_Pkt_length);
                ObjComm.StartTestCase_V_1_3(5, CoilType.CPX, SectionID.A5, false, false, QITimingAdditionalTestCaseParamval);
                ObjComm.Pol_UserInteractions(TestAction.Placement, CoilType.POLTX);
                ObjComm.Pol_UserInteractions(TestAction.Removal, CoilType.CPX);                
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A single capture is stored, and ValidateTest reads it from index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.CPX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return Result;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Runs ValidateSubTest on the first capture, or marks the case INCONCLUSIVE when nothing
        /// was captured.
        /// </summary>
        public override bool ValidateTest()
        {
            bool Result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                Result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc( "Could not capture complete messages, verify setup and re-run", -1);
            }
            return Result;
        }
        /// <summary>
        /// Produces up to four sub-results. It locates the negotiation phase, then checks the
        /// illegal SS packet's decoded strength and the timing of consecutive SS packets in that
        /// phase. It measures T_terminate from a later coil-voltage detach assertion or Detach
        /// packet, and last it checks whether any SRQ/gp packet of type 1 was captured.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Result = false;
            try
            {
                QITestResult Qi_SS_PKT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Signal strength packet", 1);
                QITestResult Qi_T_Terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult Qi_SRQ_packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult Qi_SS_PKT_TIMING = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive SS packets", 4);

                QIPhaseControl NEGOTIATION_PHASE = null;
                QIPhaseControl negcontrol_err_1 = null;
                // Scans phases from the end backwards and stops at the latest Negotiation_phase
                // that has an IloadGrant phase before it. NEGOTIATION_PHASE then holds that
                // IloadGrant phase, not the negotiation phase itself.
                for (int i=qIvalidationhelper.QIPhaseControl.Count-1; i > 0; i--)
                {
                    if ((qIvalidationhelper.QIPhaseControl[i].PhaseType == Phase_Type.Negotiation_phase))
                    {
                        // The null-conditional means a failed lookup compares null with
                        // IloadGrant, so the scan continues.
                        if (((ObjComm.objhelper).GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.IloadGrant, qIvalidationhelper.QIPhaseControl[i].index))?.PhaseType == Phase_Type.IloadGrant)
                        {
                            NEGOTIATION_PHASE = ((ObjComm.objhelper).GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.IloadGrant, qIvalidationhelper.QIPhaseControl[i].index));
                            break;
                        }
                    }
                }
                if (NEGOTIATION_PHASE != null)
                {
                    // The negotiation phase is looked up starting from the IloadGrant phase's
                    // index. All SS packets checked below come from this phase.
                    negcontrol_err_1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, NEGOTIATION_PHASE.index, 0);
                    QIMsg Illegal_pkt = ((ObjComm.objhelper).GetExpectedPacketfromPhase(negcontrol_err_1, MsgType.Signal_Strength, 1));
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement SS_strength = ((ObjComm.objhelper).GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.SS_strength));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Qi_SS_PKT, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Only a decoded strength of exactly 226 passes. Any other value still
                        // keeps the packet's index and timing mapped above, but the sub-result is
                        // INCONCLUSIVE.
                        if (SS_strength.DecodedVal == 226)
                        {
                            
                            Qi_SS_PKT.UpdateTestResult(TestResult.Yes);
                            Qi_SS_PKT.UpdateTestDesc("Tester sent illegal Signal Strength data packet at "+StaticHelpers.FormatTime(Illegal_pkt.dStartTime,  Units.MilliSecond), -1);
                        }
                        else {
                            Qi_SS_PKT.UpdateTestResult(TestResult.INCONCLUSIVE);
                            Qi_SS_PKT.UpdateTestDesc("Tester unable to send illegal Signal Strength data packet.", -1);
                        }
                        qITest.AddTest(Qi_SS_PKT);

                        // Packets are kept in list order. The first one anchors the timing
                        // sub-result, and the last one replaces Illegal_pkt as the reference for
                        // the detach search below.
                        List<QIMsg> SS_pkt = negcontrol_err_1.qIMsgs.FindAll(x => x.msgType == MsgType.Signal_Strength);
                        if (SS_pkt.Count > 0)
                        {
                            Illegal_pkt = SS_pkt.Last();
                            QIMsg ConsPTP_PKT = SS_pkt.First();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Qi_SS_PKT_TIMING, ConsPTP_PKT.GlobalPktIndex, ConsPTP_PKT.dStartTime, ConsPTP_PKT.dStopTime);
                        }
                        else
                            Illegal_pkt = null;

                        (ObjComm.objhelper).UpdateConsecutivePacketsDescription(Qi_SS_PKT_TIMING, SS_pkt);
                        (ObjComm.objhelper).ValidateConsecutivePacketTiming(Qi_SS_PKT_TIMING, SS_pkt, 60, 20);
                        qITest.AddTest(Qi_SS_PKT_TIMING);

                        // The power transfer phase must follow the negotiation phase. If it is
                        // missing, T_terminate gets NoResult and no detach search is made.
                        QIPhaseControl control_error_2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, negcontrol_err_1.index, 1);
                        if (control_error_2 != null)
                        {
                            // Both searches take the first match that starts after the last SS
                            // packet.
                            QIMsg CFG_Packet = qIvalidationhelper.qIMsgs.Find(x => ((x.msgType == MsgType.Detach) && (x.dStartTime > Illegal_pkt.dStartTime)));
                            AssersionMsg CoilV_Detach = qIvalidationhelper.FWassersionMsgs.Find(x => ((x.msgType == MsgType.CoilVoltage_Detach) && (x.dStartTime > Illegal_pkt.dStartTime)));
                            // When both are present, the coil-voltage detach assertion is used for
                            // T_terminate in preference to the Detach packet.
                            if (CoilV_Detach != null)
                            {
                                (ObjComm.objhelper).GetT_terminatefromCoilVtg(Qi_T_Terminate, CoilV_Detach, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else if (CFG_Packet != null)
                            {
                                (ObjComm.objhelper).GetT_terminate(Qi_T_Terminate, CFG_Packet, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                Qi_T_Terminate.UpdateTestDesc("Could not find Detach packet after SS packet, unable to measure T_terminate", -1);
                                Qi_T_Terminate.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }

                            // Looks back from the Detach packet's index for the preceding fixed
                            // Configuration packet.
                            QIMsg SS_PACKET_INITIAL = CFG_Packet == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Fixed, 0, CFG_Packet.iMsgInd);
                            // The lifted subtraction gives null when there is no Detach packet or
                            // no earlier CFG packet, and a null delta never passes the check below.
                            double? delta_Detach = CFG_Packet?.dStartTime - SS_PACKET_INITIAL?.dStartTime;
                            // A gap above 60 overrides whatever T_terminate result was set above
                            // with INCONCLUSIVE. For example, a Configuration packet at 10 and a
                            // Detach at 75 give a delta of 65.
                            if (delta_Detach > 60)
                            {
                                Qi_T_Terminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                Qi_T_Terminate.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                            qITest.AddTest(Qi_T_Terminate);
                        }
                        else
                        {
                            Qi_T_Terminate.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms", -1);
                            Qi_T_Terminate.UpdateTestResult(TestResult.NoResult);
                            qITest.AddTest(Qi_T_Terminate);
                        }

                        // This search covers every captured message, not only the negotiation
                        // phase, and the first packet whose type decodes to 1 is taken.
                        List<QIMsg> SRQ_gp_list = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRQ_gp);
                        QIMsg SRQ_gp_pkt = null;
                        foreach (QIMsg SRQ_GP_PKT in SRQ_gp_list)
                        {
                            QIMsgElement SRQ_GP_TYPE = ((ObjComm.objhelper).GetQIdecodedElement(SRQ_GP_PKT.iMsgElements, MsgDecodedEnum.SRQ_gp_type));
                            if (SRQ_GP_TYPE.DecodedVal == 1.00)
                            {
                                SRQ_gp_pkt = SRQ_GP_PKT;
                                Qi_SRQ_packet.UpdateTestDesc("Tester sent SRQ/gp data packet at " +StaticHelpers.FormatTime(SRQ_gp_pkt.dStartTime, Units.MilliSecond), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Qi_SRQ_packet, SRQ_GP_PKT.GlobalPktIndex, SRQ_GP_PKT.dStartTime, SRQ_GP_PKT.dStopTime);
                                break;
                            }                            
                        }

                        // Finding such a packet makes the sub-result INCONCLUSIVE and keeps the
                        // description set above. Finding none gives Yes, since the SS packet took
                        // its place.
                        if (SRQ_gp_pkt != null)
                            Qi_SRQ_packet.UpdateTestResult(TestResult.INCONCLUSIVE);
                        else
                        {
                            Qi_SRQ_packet.UpdateTestResult(TestResult.Yes);
                            Qi_SRQ_packet.UpdateTestDesc("SRQ/GP packet is replaced with SS packet", -1);
                        }
                        qITest.AddTest(Qi_SRQ_packet);                      
                    }
                    else
                    {
                        // Reached when no SS packet was found in the negotiation phase. Only this
                        // sub-result is reported.
                        Qi_SS_PKT.UpdateTestResult(TestResult.INCONCLUSIVE);
                        Qi_SS_PKT.UpdateTestDesc("Tester unable to send SS data packet in place of SRQ packet", -1);
                        qITest.AddTest(Qi_SS_PKT);
                    }
                }
                else
                {
                    Qi_SS_PKT.UpdateTestResult(TestResult.INCONCLUSIVE);
                    Qi_SS_PKT.UpdateTestDesc("BSUT could not enter into Negotiation Phase,Verify the setup and rerun", -1);
                    qITest.AddTest(Qi_SS_PKT);
                }               
            }
            catch (Exception ex)
            {
                // Logged errors are tagged with the test id. Sub-results added before the
                // exception remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return Result;

        }
        #endregion

        #region StatusMessage
        /// <summary>
        /// Builds the wait condition for ExecuteTestcase. It is a single SRQ_gp element decoded
        /// with SRQ_gp_data, with operator texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {


            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement ILL_PKT = new StatusMessageElement(MsgType.SRQ_gp, false, 1, MsgDecodedEnum.SRQ_gp_data);
            ILL_PKT.strReceivedExpData = "Tester sent SRQ/GP data packet.";
            ILL_PKT.strNotreceivedExpData = "Tester yet to send SRQ/GP data packet, please adjust the coil!";
            statusMessageElements.Add(ILL_PKT);
            // The count passed here equals the one element in the list.
            return new StatusMessage(statusMessageElements, 1);
        }

        #endregion


        #region PreExec_PostExec
        /// <summary>
        /// Pre Execution Check
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Pre Validation Check
        /// </summary>
        public override bool PreValidationCheck()
        {
            // Returns false without running any check.
            return false;
        }
        #endregion
    }
}
