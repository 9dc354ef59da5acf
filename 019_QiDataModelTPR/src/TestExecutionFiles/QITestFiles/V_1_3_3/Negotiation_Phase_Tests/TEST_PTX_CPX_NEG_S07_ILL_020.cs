/*
 * Runs one negotiation-phase test in two stages. ExecuteTestcase has the tester inject an
 * Identification packet carrying a random manufacturer code, waits for traffic and stores the
 * capture in qIvalidationhelpers. ValidateTest later passes the first stored capture to
 * ValidateSubTest. ValidateSubTest finds the Identification and Configuration phase that follows a
 * PT_PR_RXD phase. It then checks the injected packet, the timing of repeated ID packets, the
 * termination time and whether an SRQ/GP configuration request appeared, adding each as a numbered
 * sub-result. The manufacturer code is chosen during execution and compared during validation, so
 * ExecuteTestcase must run first on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_020 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the manufacturer code written into the injected packet. It stays 0 until
        /// ExecuteTestcase picks one, and VerifyManufacturerCode compares the captured packet
        /// against this field.
        /// </summary>
        private uint mancode = 0;
        public override bool ExecuteTestcase()
        {

            bool bTCResult = false;
            // Paired with Stop_Service below, which runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected case injects and captures nothing, so qIvalidationhelpers stays empty
            // and ValidateTest reports NotDone.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Builds the payload the tester sends: the Identification type byte, a fixed 0x13
                // byte, two manufacturer code bytes and four random bytes.
                List<byte> pkt = new List<byte>() { (byte)MsgType.Identification, 0x13 };
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                // Adds the code high byte first. For mancode 0x1234 this adds 0x12 here and 0x34
                // on the next line, and the masks keep each value within one byte.
                pkt.Add((byte)((mancode >> 8) & 0xFF));
                pkt.Add((byte)(mancode & 0xFF));
                pkt.AddRange(ObjComm.objhelper.getrandomData(4));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The value passed is 78 minus the configured ID packet length, so a length of 20
                // gives 58.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ID_Pkt_length);

                //4. BPP Start PTx
                ObjComm.StartTestCase_V_1_3(5, CoilType.PRIMARY_COIL, SectionID.Negotiation_Phase, false, false, pkt);

                //9. PRU hits the Capabilities Test button and monitors for a new Comm Data Trace.
                ObjComm.Pol_UserInteractions(TestAction.Capabilities, CoilType.SECONDARY_COIL, true, true);

                //10. PRU hits THE PTx TEST button
                ObjComm.Pol_UserInteractions(TestAction.PTX, CoilType.PRIMARY_COIL, true);

                // Waits on the expectation built by AddStatusMsgs, bounded by the one-minute delay
                // parameter. The result is not checked, so the messages are collected next
                // whatever the wait reports.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Each run adds one helper tagged ST01A on the primary coil, and ValidateTest
                // reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ST01A, CoilType.PRIMARY_COIL));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bTCResult;
        }

        public override bool ValidateTest()
        {
            bool bTCVal = false;

            if (qIvalidationhelpers.Count > 0)
            {

                bTCVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the case's current result back through UpdateTestResult after
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // This path is reached when no capture was stored, for example when the case was
                // not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotDone);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bTCVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bSubTCVal = false;

            try
            {
                // The numbers 1 to 4 order the sub-results. They are added as 1, 4, 2, 3 because
                // consecutive-packet timing must run before T_terminate, which needs the last ID
                // packet found there.
                QITestResult _assert_Identification_packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification packet", 1);
                QITestResult _qMeasureT_terminatefromlastpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult _verifySRQGP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult _verifyconsecutivepkttiming = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ID packets", 4);
                QIPhaseControl qIPhase1 = null, qIPhase2 = null;

                // Walks the phase list from the end toward the front. It stops at the latest
                // Identification and Configuration phase whose preceding PT_PR_RXD lookup returns
                // a PT_PR_RXD phase, and keeps that PT_PR_RXD phase as qIPhase2. The loop
                // condition stops before element 0.
                for (int jIndex = qIvalidationhelper.QIPhaseControl.Count - 1; jIndex > 0; jIndex--)
                {
                    if (qIvalidationhelper.QIPhaseControl[jIndex].PhaseType == Phase_Type.Identification_And_Configuration_Phase && ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_PR_RXD, qIvalidationhelper.QIPhaseControl[jIndex].index)?.PhaseType == Phase_Type.PT_PR_RXD)
                    {
                        qIPhase2 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_PR_RXD, qIvalidationhelper.QIPhaseControl[jIndex].index);
                        break;

                    }
                }

                if (qIPhase2 != null)
                {
                    // Looks up the Identification and Configuration phase starting at the
                    // PT_PR_RXD phase's index. If none is found, sub-result 1 is NotDone and the
                    // later checks are skipped.
                    qIPhase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhase2.index, 0, MsgType.Unknown);

                    if (qIPhase1 != null)
                    {
                        // The first Identification packet of that phase is taken as the injected
                        // one.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase1, MsgType.Identification, 1);
                        if (Illegal_pkt != null)
                        {

                            //4. Demodulate Identification data packet
                            _assert_Identification_packet.UpdateTestResult(TestResult.PASS);
                            _assert_Identification_packet.UpdateTestDesc("Tester sent illegal ID packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_assert_Identification_packet, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // Checks the packet fields, then the manufacturer code against what
                            // ExecuteTestcase sent, both writing into sub-result 1.
                            ObjComm.objhelper.VerifyIdentificationPacket(_assert_Identification_packet, Illegal_pkt, -1, 3, 1, 0);
                            ObjComm.objhelper.VerifyManufacturerCode(_assert_Identification_packet, mancode, Illegal_pkt);

                            //Test Result
                            qITest.AddTest(_assert_Identification_packet, true);

                            //Verify Consecutive Packets
                            List<QIMsg> ID_pktLst = qIPhase1.qIMsgs.FindAll(x => x.msgType == MsgType.Identification);
                            // From here on Illegal_pkt is the last ID packet in the phase, so
                            // T_terminate is measured from the final repetition. The mapped range
                            // runs from the first packet's start to the last packet's start.
                            if (ID_pktLst.Count > 0)
                            {
                                Illegal_pkt = ID_pktLst.Last();
                                ModuleHelperTPR.Map_TestResult_Index_Timing(_verifyconsecutivepkttiming, ID_pktLst.First().GlobalPktIndex, ID_pktLst.First().dStartTime, ID_pktLst.Last().dStartTime);
                            }
                            else
                                Illegal_pkt = null;
                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(_verifyconsecutivepkttiming, ID_pktLst);
                            // The description is built before the timing check, and both write
                            // into sub-result 4.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(_verifyconsecutivepkttiming, ID_pktLst, 60, 20);

                            //Test Result
                            qITest.AddTest(_verifyconsecutivepkttiming, true);

                            //Measurement for Illegal ID Packet
                            QIPhaseControl qIPhase_config_to_null = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CONFIG_TO_NULL, qIPhase1.index, 1, MsgType.Unknown);

                            // If no CONFIG_TO_NULL phase follows the ID phase, sub-result 2 is
                            // FAIL with the T_terminate message.
                            if (qIPhase_config_to_null != null)
                            {
                                // Only events after the last illegal packet count. If there is
                                // none, firstmsginphase is null and the detach-time check below
                                // is skipped.
                                var firstmsginphase = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MSG_TYPE_LPP_HANDOVER_END && x.dStartTime > Illegal_pkt.dStartTime);
                                // The coil voltage decrease assertion takes precedence over the
                                // handover end message as the termination point. If neither
                                // follows the last ID packet, the measurement is NotDone.
                                var firstassmsginphase = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_ASSERSION_COIL2VOLTAGE_DECREASE && x.dStartTime > Illegal_pkt.dStartTime);
                                if (firstassmsginphase != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(_qMeasureT_terminatefromlastpkt, firstassmsginphase, Illegal_pkt, testCase.m_MeasurementObj);

                                }
                                else if (firstmsginphase != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(_qMeasureT_terminatefromlastpkt, firstmsginphase, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    _qMeasureT_terminatefromlastpkt.UpdateTestDesc("Could not find termination message after the last ID packet", -1);
                                    _qMeasureT_terminatefromlastpkt.UpdateTestResult(TestResult.NotDone);
                                }

                                // Searches backwards from the handover end message for the nearest
                                // system Configuration packet.
                                var ndlmsg = firstmsginphase == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration,
                                   MsgCategory.MSG_CATEGORY_SYSTEM, 0, firstmsginphase.iMsgInd);

                                // If either message is missing, T_Det is null and the comparison
                                // below is false, so the detach check is skipped. Example:
                                // handover end at 75 and configuration at 10 gives 65, which is
                                // above 60 and sets NotDone with the detach message.
                                var T_Det = firstmsginphase?.dStartTime - ndlmsg?.dStartTime;
                                var T_det_fail = 60;
                                if (T_Det > T_det_fail)
                                {
                                    _qMeasureT_terminatefromlastpkt.UpdateTestDesc($"BSUT failed to detach within 1min after the start of CFG packet", -1);
                                    _qMeasureT_terminatefromlastpkt.UpdateTestResult(TestResult.NotDone);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(_qMeasureT_terminatefromlastpkt, firstmsginphase.GlobalPktIndex, firstmsginphase.dStartTime, ndlmsg.dStartTime);
                                }

                                //Test Result
                                qITest.AddTest(_qMeasureT_terminatefromlastpkt, true);
                            }
                            else
                            {
                                _qMeasureT_terminatefromlastpkt.UpdateTestDesc($"BSUT failed to detach , Tterminate > 28ms", -1);
                                _qMeasureT_terminatefromlastpkt.UpdateTestResult(TestResult.FAIL);

                                //Test Result
                                qITest.AddTest(_qMeasureT_terminatefromlastpkt, true);
                            }

                        }
                        else
                        {
                            _assert_Identification_packet.UpdateTestResult(TestResult.NotDone);
                            _assert_Identification_packet.UpdateTestDesc("Tester unable to send Identification packet after negotiation Phase", -1);
                            qITest.AddTest(_assert_Identification_packet, true);
                        }

                        //Verfiy SRQ/GP packet
                        List<QIMsg> qIMSGLst = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.Configuration);
                        QIMsg qIMsg = null;
                        // The first Configuration packet whose count request decodes to 1 is
                        // treated as SRQ/GP. Finding one sets NotDone; finding none is PASS, since
                        // the ID packet took its place.
                        foreach (var item in qIMSGLst)
                        {
                            QIMsgElement elmnt = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.CONFIG_Count_Req_Value);
                            if (elmnt.DecodedVal == 1)
                            {
                                qIMsg = item;
                                _verifySRQGP.UpdateTestDesc($"Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(_verifySRQGP, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStartTime);
                                break;
                            }

                        }
                        if (qIMsg != null)
                            _verifySRQGP.UpdateTestResult(TestResult.NotDone);
                        else
                        {
                            _verifySRQGP.UpdateTestResult(TestResult.PASS);
                            _verifySRQGP.UpdateTestDesc("SRQ/GP packet is replaced with ID packet", -1);
                        }

                        //Test Result
                        qITest.AddTest(_verifySRQGP, true);

                    }
                    else
                    {
                        _assert_Identification_packet.UpdateTestResult(TestResult.NotDone);
                        _assert_Identification_packet.UpdateTestDesc("BSUT could not enter into Identification and configuration phase after Negotiation Phase ,Verify the setup and rerun", -1);
                        qITest.AddTest(_assert_Identification_packet, true);
                    }


                }
                else
                {
                    _assert_Identification_packet.UpdateTestResult(TestResult.NotDone);
                    _assert_Identification_packet.UpdateTestDesc("BSUT could not enter into Negotiation phase,Verify the setup and rerun", -1);
                    qITest.AddTest(_assert_Identification_packet, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation early. Sub-results already added stay in qITest,
                // and the error is only written to the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PTx, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }

            return bSubTCVal;
        }
        

        /// <summary>
        /// Builds the single expectation that waitforvalidMsgs watches: one Identification packet
        /// flagged ILLEGAL_PKT_SENT, with operator text for the received and not-yet-received
        /// states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElmts = new List<StatusMessageElement>();
            StatusMessageElement msgElmt = new StatusMessageElement(MsgType.Identification, false,
                                1, MsgDecodedEnum.ILLEGAL_PKT_SENT);
            msgElmt.strReceivedExpData = "Tester sent ID data packet.";
            msgElmt.strNotreceivedExpData = "Tester yet to send ID data packet, please adjust the coil!";
            msgElmts.Add(msgElmt);

            return new StatusMessage(msgElmts, 1);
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
