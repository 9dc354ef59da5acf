/*
 * Runs one negotiation-phase compliance case in which the tester sends Auxiliary Data Control
 * (ADC) packets, then grades how the unit under test reacts. ExecuteTestcase builds the payload
 * and sets the packet spacing. It then starts the capture, walks the operator through the coil
 * moves and stores the captured messages as a QIvalidationhelper. ValidateTest must run
 * afterwards: it hands the first stored helper to ValidateSubTest, which records up to four
 * subresults on the test result object. These cover whether an ADC packet was seen, how
 * consecutive ADC packets are spaced, T_terminate after the last ADC packet, and whether an SRQ/GP
 * packet still appeared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_008 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool isExecStatus = false;
            // The service is started before the selection check and stopped at the end in every
            // case, so an unselected case only brings the service up and back down.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> payload = new List<byte>();
                // The payload begins with the bytes decoded for this subtest, and two 0x10 bytes
                // are appended before it is handed to the tester.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Test_PTx_Neg_S07_ILL_008);
                payload.Add(0x10);
                payload.Add(0x10);
                // Clears what a previous case left behind before the new spacing and start are
                // configured.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The spacing is 78 minus the ADC packet length, so a length of 30 would pass 48.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADC_Pkt_length);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Primary, SectionID.Section7_Negotiation, false,  false, payload, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);

                // The operator places the alignment coil first and then removes the primary coil;
                // the wait below starts only after both prompts return.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.ExclAlignment, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Primary, true, true, false);
                // Waits for captured messages. The status element from AddStatusMsgs tells the
                // operator whether an ADC packet has been seen yet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                // This is the helper that validation reads later; ValidateTest takes only the
                // element at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Test_PTx_CPx_Neg_S07_ILL_008, CoilType.Primary));
            

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return isExecStatus;
        }
        /// <summary>
        /// Validates the captured run, or marks it FailedManual with a setup hint when
        /// ExecuteTestcase stored no helper.
        /// </summary>
        public override bool ValidateTest()
        {
            bool validated = false;
            if (qIvalidationhelpers.Count > 0)
            {
                validated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Pushes the result gathered by the subtests back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FailedManual);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return validated;

        }
        /// <summary>
        /// Subresults are numbered 1 to 4 and are added to qITest in the order they are decided:
        /// usage, consecutive timing, T_terminate, then SRQ/GP. When no negotiation phase is found,
        /// only the usage subresult is added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isvalidated = false;

            try
            {
                //Create the Test
                QITestResult verifyUsage = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Control packet", 1);
                QITestResult measuret_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult verifyIMI = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult verifyAuxTT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADC packets", 4);

                double Tadctype_51 = 0;
                //Get PTx<=>PRx Negotiation Handshake Phase from the qIvalidationhelper.QIPhaseControl
                QIPhaseControl qiPTxNeg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_to_PRx_Negotiation);

                if (qiPTxNeg != null)
                {
                    //Verify Tester sends ADC packet
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPTxNeg, MsgType.MsgAuxiliaryControl);
                    if (Illegal_pkt != null)
                    {
                        verifyUsage.UpdateTestResult(TestResult.PASS);
                        verifyUsage.UpdateTestDesc("Tester sent ADC packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyUsage, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                        qITest.AddTest(verifyUsage, true);
                    
                        // All ADC packets in the phase are gathered. The last one becomes the
                        // reference point for T_terminate, and the first one anchors the index and
                        // timing of the consecutive-timing subresult.
                        List<QIMsg> ADC_pkts = qiPTxNeg.qIMsgs.FindAll(x => x.msgType == MsgType.MsgAuxiliaryControl);
                    
                        if(ADC_pkts.Count>0)
                        {
                            Illegal_pkt = ADC_pkts.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifyAuxTT, ADC_pkts.First().GlobalPktIndex, ADC_pkts.First().dStartTime, ADC_pkts.First().dStartTime);
                        }
                        else
                        Illegal_pkt = null;



                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(verifyAuxTT, ADC_pkts);
                        // Checks the spacing between the gathered ADC packets and records the
                        // outcome on verifyAuxTT.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(verifyAuxTT, ADC_pkts, 60, 20);
                        qITest.AddTest(verifyAuxTT, true);


                        // Get the power transfer phase following the negotiation phase
                        QIPhaseControl qiPTxPowerTransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Power_Transfer, qiPTxNeg.index, 1);
                        if (qiPTxPowerTransfer != null)
                        {
                            // Both searches return the first matching entry, in list order, that
                            // starts after the last ADC packet.
                            QIMsg CFG = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerControlHold && x.dStartTime > Illegal_pkt.dStartTime);
                            AppFrameWork.AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVoltage && x.dStartTime > Illegal_pkt.dStartTime);

                            // A coil-voltage assertion is preferred as the end point. The hold
                            // packet is used only when no assertion exists, and with neither one
                            // the subresult is FailedManual.
                            if (assersionMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(measuret_terminate, assersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else if (CFG != null)
                            {
                                //This Function is to calculate the T_terminate using QI Timing parameters and update the Result
                                ObjComm.objhelper.GetT_terminate(measuret_terminate, CFG, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                measuret_terminate.UpdateTestDesc("Could not find hold packet after ADC packet, unable to measure T_terminate");
                                measuret_terminate.UpdateTestResult(TestResult.FailedManual);
                            }
                            // With no later hold packet there is no CFG, so no attach message is
                            // looked up and the detach check below is skipped.
                            QIMsg PowerHasAttachedMsg = CFG != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PowerHasAttached, MsgCategory.AllMsgs, 0, CFG.iMsgInd) : null;

                            // Example: a CFG at 130 and a preceding attach message at 50 give a
                            // gap of 80, which is above 60 and records the one-minute failure.
                            double? lastValue = CFG?.dStartTime;

                            double? firstValue = PowerHasAttachedMsg?.dStartTime;

                            double? diffValue = lastValue - firstValue;


                            // This check can overwrite a result that the T_terminate helpers above
                            // already set on measuret_terminate.
                            if (diffValue > 60 && diffValue != null)
                            {
                                measuret_terminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                measuret_terminate.UpdateTestResult(TestResult.FailedManual);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(measuret_terminate, CFG.GlobalPktIndex, CFG.dStartTime, PowerHasAttachedMsg.dStartTime);
                            }
                            qITest.AddTest(measuret_terminate, true);
                        }
                        else
                        {
                            //Test Fails because BSUT did not stop in T_Terminate from the starting of the ADC Packet
                            measuret_terminate.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            measuret_terminate.UpdateTestResult(TestResult.FailedAuto);
                            qITest.AddTest(measuret_terminate, true);
                        }


                    }
                    else
                    {
                        //Test Fails because Tester not sent ADC Packet
                        verifyUsage.UpdateTestResult(TestResult.FailedManual);
                        verifyUsage.UpdateTestDesc("Tester unable to send Auxiliary Data Control packet ,Verify the setup and rerun");
                        qITest.AddTest(verifyUsage, true);
                    }

                    // Searches every captured message, not only the negotiation phase, for power
                    // transfer control packets.
                    List<QIMsg> SRQ_GP_Packets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.PowerTransferControl);
                    QIMsg SRQ_GP_Packet = null;
                    foreach ( QIMsg pkt in SRQ_GP_Packets)
                    {
                      QIMsgElement ele=  ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.PTCAction);
                        // A decoded PTCAction of 1 marks an SRQ/GP packet, and the first such
                        // packet ends the search.
                        if (ele.DecodedVal == 1)
                        {
                            SRQ_GP_Packet = pkt;
                            verifyIMI.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(SRQ_GP_Packet.dStartTime, Units.MILLI));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifyIMI, SRQ_GP_Packet.GlobalPktIndex, SRQ_GP_Packet.dStartTime, SRQ_GP_Packet.dStartTime);

                            break;

                        }
                    }

                    //Verify the SRQ/GP packet was replaced by the ADC packet
                    if (SRQ_GP_Packet != null)
                    {
                        // Finding an SRQ/GP packet means it was not replaced by the ADC packet, so
                        // this subresult fails.
                        verifyIMI.UpdateTestResult(TestResult.FailedManual);
                    }
                    else
                    {
                        verifyIMI.UpdateTestResult(TestResult.PASS);
                        verifyIMI.UpdateTestDesc("SRQ/GP packet is replaced with ADC packet");
                    }
                    // This subresult is recorded whenever the negotiation phase exists, even when
                    // no ADC packet was found.
                    qITest.AddTest(verifyIMI, true);



                }
                else
                {
                    // Without a negotiation phase nothing else can be checked, so only the usage
                    // subresult is recorded.
                    verifyUsage.UpdateTestResult(TestResult.FailedManual);
                    verifyUsage.UpdateTestDesc("Tester unable to send Auxiliary Data Control packet ,Verify the setup and rerun");
                    qITest.AddTest(verifyUsage, true);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, and any subresults added to qITest before it stay
                // there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMode, testCase.TestId.ToString() + "--> ValidateTest()" + ex.ToString());
            }
            return isvalidated;
        }

        /// <summary>
        /// Builds the status watch used while waiting. It holds a single element that looks for an
        /// Auxiliary Data Control packet and decodes its origin, with the text to show when the
        /// packet is or is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            var lists = new List<StatusMessageElement>();

            StatusMessageElement auxEnt_controlID_00 = new StatusMessageElement(MsgType.MsgAuxiliaryControl, false, 1, MsgDecodedEnum.PacketOrigin, null);

            auxEnt_controlID_00.strReceivedExpData = "Tester sent ADC data packet.";
            auxEnt_controlID_00.strNotreceivedExpData = "Tester yet to send ADC data packet, please adjust the coil!";

            lists.Add(auxEnt_controlID_00);

            var statusmessage = new StatusMessage(lists, 1);


            return statusmessage;

        }
        #region "Common methods"
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
