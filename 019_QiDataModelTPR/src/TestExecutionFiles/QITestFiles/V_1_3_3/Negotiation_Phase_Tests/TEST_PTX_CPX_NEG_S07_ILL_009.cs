/*
 * Runs one negotiation-phase compliance case in which the tester sends Auxiliary Data Transport
 * (ADT/2e) packets, then grades how the unit under test reacts. ExecuteTestcase builds the payload
 * and sets the packet spacing. It then starts the capture, prompts the operator to move the coils
 * and stores the captured messages as a QIvalidationhelper. ValidateTest runs afterwards on the
 * first stored helper, and ValidateSubTest records up to four subresults. These cover whether an
 * ADT packet was seen, how consecutive ADT packets are spaced, T_terminate after the last ADT
 * packet, and whether an SRQ/GP packet still appeared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_009 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool isExecStatus = false;
            // The service is started before the selection check and stopped at the end in every
            // case, so an unselected case does no capture.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is a single leading byte followed by the bytes that UpdatePayload
                // returns for 38.
                List<Byte> payload = new List<byte>() { 0x26 };
                payload.AddRange(ObjComm.objhelper.UpdatePayload(38));
                // Clears what a previous case left behind before the spacing and start are
                // configured.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The spacing is 78 minus the ADT/2e packet length, so a length of 40 would pass
                // 38.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_2_Pkt_length);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Primary, SectionID.Section7_Negotiation, false, false, payload, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);

                // The operator places the alignment coil and then removes the primary coil; the
                // wait below begins only after both prompts.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.ExclAlignment, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Primary, true, true, false);
                // Waits for captured messages while the status element from AddStatusMsgs reports
                // whether an ADT/2e packet has arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                // The stored helper is the one that ValidateTest later reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Test_PTx_CPx_Neg_S07_ILL_009, CoilType.Primary));


            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return isExecStatus;
        }
        /// <summary>
        /// Validates the captured run, or marks it FailedManual with a setup hint when no helper
        /// was stored.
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
        /// Subresults numbered 1 to 4 are added to qITest in the order they are decided: usage,
        /// consecutive timing, T_terminate, then SRQ/GP. A missing negotiation phase leaves only
        /// the usage subresult.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isvalidated = false;

            try
            {
                //Create the Test
                QITestResult verifyUsage = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport/2e packet", 1);
                QITestResult measuret_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult verifyIMI = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult verifyAuxTT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADT packets", 4);

                double Tadttype_54 = 0;
                //Get PTx<=>PRx Negotiation Handshake Phase from the qIvalidationhelper.QIPhaseControl
                QIPhaseControl qiPTxNeg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_to_PRx_Negotiation);

                if (qiPTxNeg != null)
                {
                    //Verify Tester sends ADT/2e packet
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPTxNeg, MsgType.MsgAuxiliaryData);
                    if (Illegal_pkt != null)
                    {
                        verifyUsage.UpdateTestResult(TestResult.PASS);
                        verifyUsage.UpdateTestDesc("Tester sent ADT/2e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyUsage, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                        qITest.AddTest(verifyUsage, true);

                        // All ADT packets in the phase are gathered. The last one becomes the
                        // reference point for T_terminate, and the first one anchors the
                        // consecutive-timing subresult.
                        List<QIMsg> ADT_pkts = qiPTxNeg.qIMsgs.FindAll(x => x.msgType == MsgType.MsgAuxiliaryData);
                        if (ADT_pkts.Count > 0)
                        {
                            Illegal_pkt = ADT_pkts.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifyAuxTT, ADT_pkts.First().GlobalPktIndex, ADT_pkts.First().dStartTime, ADT_pkts.First().dStartTime);
                        }
                        else
                            Illegal_pkt = null;



                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(verifyAuxTT, ADT_pkts);
                        // Checks the spacing between the gathered ADT packets and records the
                        // outcome on verifyAuxTT.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(verifyAuxTT, ADT_pkts, 60, 20);
                        qITest.AddTest(verifyAuxTT, true);


                        // Get the power transfer phase following the negotiation phase
                        QIPhaseControl qiPTxPowerTransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Power_Transfer, qiPTxNeg.index, 1);
                        if (qiPTxPowerTransfer != null)
                        {
                            // Both searches return the first matching entry, in list order, that
                            // starts after the last ADT packet.
                            QIMsg CFG = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerControlHold && x.dStartTime > Illegal_pkt.dStartTime);
                            AppFrameWork.AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVoltage && x.dStartTime > Illegal_pkt.dStartTime);

                            // A coil-voltage assertion is preferred as the end point, with the
                            // hold packet as the fallback. With neither one the subresult is
                            // FailedManual.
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
                                measuret_terminate.UpdateTestDesc("Could not find hold packet after ADT packet, unable to measure T_terminate");
                                measuret_terminate.UpdateTestResult(TestResult.FailedManual);
                            }
                            // Without a CFG packet there is no attach message to look up.
                            QIMsg PowerHasAttachedMsg = CFG != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PowerHasAttached, MsgCategory.AllMsgs, 0, CFG.iMsgInd) : null;

                            // Example: a CFG at 100 and a preceding attach message at 20 give a
                            // gap of 80, which is above 60 and records the one-minute failure.
                            double? lastValue = CFG?.dStartTime;

                            double? firstValue = PowerHasAttachedMsg?.dStartTime;

                            // Null when there is no CFG or no attach message precedes it, in
                            // which case no one-minute failure is recorded.
                            double? diffValue = lastValue - firstValue;


                            // This check can overwrite a result that the T_terminate helpers above
                            // already set.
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
                            //Test Fails because BSUT did not stop in T_Terminate from the starting of the ADT Packet
                            measuret_terminate.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            measuret_terminate.UpdateTestResult(TestResult.FailedAuto);
                            qITest.AddTest(measuret_terminate, true);
                        }


                    }
                    else
                    {
                        //Test Fails because Tester not sent ADT Packet
                        verifyUsage.UpdateTestResult(TestResult.FailedManual);
                        verifyUsage.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                        qITest.AddTest(verifyUsage, true);
                    }

                    // Searches every captured message, not only the negotiation phase, for power
                    // transfer control packets.
                    List<QIMsg> SRQ_GP_Packets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.PowerTransferControl);
                    QIMsg SRQ_GP_Packet = null;
                    foreach (QIMsg pkt in SRQ_GP_Packets)
                    {
                        QIMsgElement ele = ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.PTCAction);
                        // A decoded PTCAction of 1 marks an SRQ/GP packet, and the first such
                        // packet ends the search.
                        if (ele.DecodedVal == 1)
                        {
                            SRQ_GP_Packet = pkt;
                            verifyIMI.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(SRQ_GP_Packet.dStartTime, Units.MILLI));
                           

                            break;

                        }
                    }

                    //Verify the SRQ/GP packet was replaced by the ADT packet
                    if (SRQ_GP_Packet != null)
                    {
                        // Finding an SRQ/GP packet means the ADT packet did not replace it, so
                        // this subresult fails.
                        verifyIMI.UpdateTestResult(TestResult.FailedManual);
                        // Index and timing are mapped only in this failing case, and they point at
                        // the SRQ/GP packet that was found.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(verifyIMI, SRQ_GP_Packet.GlobalPktIndex, SRQ_GP_Packet.dStartTime, SRQ_GP_Packet.dStartTime); 
                    }
                    else
                    {
                        verifyIMI.UpdateTestResult(TestResult.PASS);
                        verifyIMI.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                    }
                    // This subresult is recorded whenever the negotiation phase exists, even when
                    // no ADT packet was seen.
                    qITest.AddTest(verifyIMI, true);



                }
                else
                {
                    // Without a negotiation phase nothing else can be checked, so only the usage
                    // subresult is recorded.
                    verifyUsage.UpdateTestResult(TestResult.FailedManual);
                    verifyUsage.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/2e packet, Verify the setup and rerun");
                    qITest.AddTest(verifyUsage, true);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged, and any subresults already added to qITest stay
                // there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMode, testCase.TestId.ToString() + "--> ValidateTest()" + ex.ToString());
            }
            return isvalidated;
        }

        /// <summary>
        /// Builds the status watch used while waiting. It holds a single element that looks for an
        /// Auxiliary Data Transport packet and decodes its origin, with the text to show when the
        /// packet is or is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            var lists = new List<StatusMessageElement>();

            StatusMessageElement auxEnt_controlID_02 = new StatusMessageElement(MsgType.MsgAuxiliaryData, false, 1, MsgDecodedEnum.PacketOrigin, null);

            auxEnt_controlID_02.strReceivedExpData = "Tester sent ADT/2e data packet.";
            auxEnt_controlID_02.strNotreceivedExpData = "Tester yet to send ADT/2e data packet, please adjust the coil!";

            lists.Add(auxEnt_controlID_02);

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
