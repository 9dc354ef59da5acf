/*
 * Runs one negotiation-phase test in two stages. ExecuteTestcase has the tester inject an
 * Auxiliary Data Transport packet once negotiation starts, waits for traffic and stores the
 * capture in qIvalidationhelpers. ValidateTest passes the first stored capture to ValidateSubTest.
 * ValidateSubTest finds the ADT_NEG phase, then checks the injected packet, the timing of repeated
 * ADT packets, the termination time and whether an SRQ/GP configuration request appeared, adding
 * each as a numbered sub-result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_021 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {

            bool bTCResult = false;
            // Paired with Stop_Service below, which runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected case injects and captures nothing, so ValidateTest reports NotDone.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The packet is the auxiliary data transport type byte followed by the payload
                // UpdatePayload builds for that type.
                List<byte> pkt = new List<byte>() { (byte)MsgType.MSG_TYPE_AUX_DATA_TRANSPORT };
                pkt.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.MSG_TYPE_AUX_DATA_TRANSPORT));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The value passed is 78 minus the configured ADT packet length, so a length of 30
                // gives 48.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_7_Pkt_length);

                //4. BPP Start PTx
                ObjComm.StartTestCase_V_1_3(5, CoilType.PRIMARY_COIL, SectionID.Negotiation_Phase, false, false, pkt);

                //9. PRU hits the Capabilities Test button and monitors for a new Comm Data Trace.
                ObjComm.Pol_UserInteractions(TestAction.Capabilities, CoilType.SECONDARY_COIL, true, true);

                //10. PRU hits THE PTx TEST button
                ObjComm.Pol_UserInteractions(TestAction.PTX, CoilType.PRIMARY_COIL, true);

                // Waits on the expectation from AddStatusMsgs, bounded by the one-minute delay
                // parameter. The result is not checked, so collection follows regardless.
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

                // ValidateSubTest adds its sub-results to the case result, which is then written
                // back through UpdateTestResult.
                bTCVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
                // the consecutive-packet step sets the last ADT packet that T_terminate is
                // measured from.
                QITestResult _assert_ADT_7_packet = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport/7e packet", 1);
                QITestResult _qMeasureT_terminatefromlastpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult _verifySRQGP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult _verifyconsecutivepkttiming = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADT packets", 4);

                //Verify ADT packet in Negotiation phase
                QIPhaseControl qIPhase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ADT_NEG, 0, 0, MsgType.Unknown);

                if (qIPhase1 != null)
                {
                    // The first ADT packet of the phase is taken as the injected one. If it is
                    // missing, sub-result 1 is NotDone but the SRQ/GP check still runs.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase1, MsgType.MSG_TYPE_AUX_DATA_TRANSPORT, 1);
                    if (Illegal_pkt != null)
                    {

                        //4. Demodulate Auxiliary Data Transport packet
                        _assert_ADT_7_packet.UpdateTestResult(TestResult.PASS);
                        _assert_ADT_7_packet.UpdateTestDesc("Tester sent ADT/7e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_assert_ADT_7_packet, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                        //Test Result
                        qITest.AddTest(_assert_ADT_7_packet, true);

                        List<QIMsg> ADT_pktLst = qIPhase1.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_TYPE_AUX_DATA_TRANSPORT);
                        // Illegal_pkt becomes the last ADT packet, so T_terminate is measured from
                        // the final repetition. The mapped timing uses the first packet's start
                        // for both ends of the range.
                        if (ADT_pktLst.Count > 0)
                        {
                            Illegal_pkt = ADT_pktLst.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_verifyconsecutivepkttiming, ADT_pktLst.First().GlobalPktIndex, ADT_pktLst.First().dStartTime, ADT_pktLst.First().dStartTime);
                        }
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(_verifyconsecutivepkttiming, ADT_pktLst);
                        // The description is built before the timing check, and both write into
                        // sub-result 4.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(_verifyconsecutivepkttiming, ADT_pktLst, 60, 20);

                        //Test Result
                        qITest.AddTest(_verifyconsecutivepkttiming, true);

                        //Measurement for Illegal ADT/7e Packet
                        QIPhaseControl qIPhase_config_to_null = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CONFIG_TO_NULL, qIPhase1.index, 1, MsgType.Unknown);

                        // If no CONFIG_TO_NULL phase is found, sub-result 2 is FAIL with the
                        // T_terminate message.
                        if (qIPhase_config_to_null != null)
                        {
                            // If no handover-end message follows the last ADT packet, this is null
                            // and only the coil voltage assertion can be used for T_terminate.
                            var firstmsginphase = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.MSG_TYPE_LPP_HANDOVER_END && x.dStartTime > Illegal_pkt.dStartTime);
                            // The coil voltage decrease assertion takes precedence over the
                            // handover end message. If neither follows the last ADT packet, the
                            // measurement is NotDone.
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
                                _qMeasureT_terminatefromlastpkt.UpdateTestDesc("Could not find termination message after the last ADT packet", -1);
                                _qMeasureT_terminatefromlastpkt.UpdateTestResult(TestResult.NotDone);
                            }

                            // The search goes backwards from the termination message for the
                            // nearest configuration packet. The delay measured to it decides
                            // whether detach was timely.
                            var ndlmsg = firstmsginphase == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration,
                               MsgCategory.MSG_CATEGORY_SYSTEM, 0, firstmsginphase.iMsgInd);

                            // If either message is missing, T_Det is null and the comparison below
                            // is false, so the detach check is skipped. Example: handover end at
                            // 90 and configuration at 20 gives 70, which is above 60 and sets
                            // NotDone.
                            var T_Det = firstmsginphase?.dStartTime - ndlmsg?.dStartTime;
                            var T_det_fail = 60;
                            if (T_Det > T_det_fail)
                            {
                                _qMeasureT_terminatefromlastpkt.UpdateTestDesc($"BSUT failed to detach within 1min after the start of CFG packet", -1);
                                _qMeasureT_terminatefromlastpkt.UpdateTestResult(TestResult.NotDone);
                                // Maps the range from the handover end message's index and start
                                // to the configuration packet's start.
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
                        _assert_ADT_7_packet.UpdateTestResult(TestResult.NotDone);
                        _assert_ADT_7_packet.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun", -1);
                        qITest.AddTest(_assert_ADT_7_packet, true);
                    }

                    //Verfiy SRQ/GP packet
                    List<QIMsg> qIMSGLst = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.Configuration);
                    QIMsg qIMsg = null;
                    // The first Configuration packet whose count request decodes to 1 is treated
                    // as SRQ/GP. Finding one sets NotDone; finding none is PASS, since the ADT
                    // packet took its place.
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
                        _verifySRQGP.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet", -1);
                    }

                    //Test Result
                    qITest.AddTest(_verifySRQGP, true);
                }
                else
                {
                    // This path is reached when no ADT_NEG phase exists, so only sub-result 1 is
                    // added.
                    _assert_ADT_7_packet.UpdateTestResult(TestResult.NotDone);
                    _assert_ADT_7_packet.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/7e packet ,Verify the setup and rerun", -1);
                    qITest.AddTest(_assert_ADT_7_packet, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation early. Sub-results already added stay in qITest,
                // and the error is only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PTx, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }

            return bSubTCVal;
        }

       

        /// <summary>
        /// Builds the single expectation that waitforvalidMsgs watches: one ADT packet flagged
        /// ILLEGAL_PKT_SENT, with operator text for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElmts = new List<StatusMessageElement>();
            StatusMessageElement msgElmt = new StatusMessageElement(MsgType.MSG_TYPE_AUX_DATA_TRANSPORT, false,
                                1, MsgDecodedEnum.ILLEGAL_PKT_SENT);
            msgElmt.strReceivedExpData = "Tester sent ADT/7e data packet.";
            msgElmt.strNotreceivedExpData = "Tester yet to send ADT/7e data packet, please adjust the coil!";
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
