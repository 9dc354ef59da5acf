/*
 * Runs the ADT/4e version of the secondary-pad illegal-packet test and grades the captured traffic
 * into four sub-results. ExecuteTestcase sends an ADT/4e payload, has the operator remove and then
 * re-place the device, waits for traffic, and stores a single QIvalidationhelper. ValidateTest
 * sends that helper to ValidateSubTest. ValidateSubTest first finds the ping phase, then checks
 * the ADT/4e packets and their spacing. It then measures T_terminate from the last ADT/4e and
 * applies the one-minute KO-to-NEG rule, and finally looks for an SRQ/GP packet. AddStatusMsgs
 * tells the wait step which packet to report on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_013 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retstatus = false;
            // The service brackets the whole method. Stop_Service runs whether or not the test is
            // selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {               
                List<Byte> SendTestCaseSpecificData_1 = new List<byte>();
                SendTestCaseSpecificData_1.Add(0x46);  //ADT-4e
                // The header byte and the UpdatePayload result for that byte together make up the
                // data given to StartTestCase_V_1_3.
                SendTestCaseSpecificData_1.AddRange(ObjComm.objhelper.UpdatePayload(0x46));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The packet-to-packet timing is set to 78 minus ADT_4_Pkt_length, after the
                // previous test case has been cleared.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_4_Pkt_length);

                ObjComm.StartTestCase_V_1_3(5, CoilType.PTx_SecondaryPad, SectionID.three, false, false, SendTestCaseSpecificData_1, false);
                ObjComm.Pol_UserInteractions(TestAction.Remove_From_Pad, CoilType.ePTx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place_To_Proceed_, CoilType.PTx_SecondaryPad);
                // AddStatusMsgs supplies the ADT/4e messages that this wait reports on.
                ObjComm.waitforvalidMsgs( 10,ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // ValidateTest later reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplainceSubtest_PTx, CoilType.PTx_SecondaryPad));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // retstatus is never reassigned, so this method returns false.
            return retstatus;
        }

        public override bool ValidateTest()
        {
            Boolean retStatus = false;

            if (this.qIvalidationhelpers.Count > 0)
            {
                retStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's existing TestResult is passed back into UpdateTestResult
                // once the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // This branch runs when ExecuteTestcase stored no helper, for example when the
                // test was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.DATANOTCAPTURED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retStatus;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean retStatus = false;
            try
            {
                QITestResult tp2DATA = new QITestResult(String.Format("{0} : Verify Auxiliary Data Transport/4e packet", testCase.TestDetailsfromSpecVersion._testID), 1);
                QITestResult tp3Off = new QITestResult(String.Format("{0} : Measure T_terminate", testCase.TestDetailsfromSpecVersion._testID), 2);
                QITestResult SERV_MSG = new QITestResult(String.Format("{0} : Verify SRQ/GP packet", testCase.TestDetailsfromSpecVersion._testID), 3);
                // ADTPkts carries number 4 but is added right after tp2DATA, so the order of
                // addition is 1, 4, 2, 3.
                QITestResult ADTPkts = new QITestResult(String.Format("{0} : Verify timing of consecutive ADT packets", testCase.TestDetailsfromSpecVersion._testID), 4);

                var reqPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, 0);

                if (reqPhase != null)
                {
                    // Validate ADT/4e transmission
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(reqPhase, MsgType.Auxiliary_Data_Transport_4_Even);
                    if (Illegal_pkt != null)
                    {
                        tp2DATA.UpdateTestResult(TestResult.Info);
                        tp2DATA.UpdateTestDesc("Tester sent ADT/4e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tp2DATA, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(tp2DATA);
                        
                        ////Validate consequtive ADT Pkts
                        List<QIMsg> TypeSpecfic = (reqPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_4_Even));
                        if (TypeSpecfic.Count > 0)
                        {
                            // From here on Illegal_pkt is the last ADT/4e, and every later time
                            // comparison uses its start time.
                            Illegal_pkt = TypeSpecfic.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ADTPkts, TypeSpecfic.First().GlobalPktIndex, TypeSpecfic.First().dStartTime, TypeSpecfic.First().dStopTime);
                        }
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(ADTPkts, TypeSpecfic);
                        double specifiedPktTransmissionInepvalidationtime = 60;
                        double specifiedPktTransmissionderivationtime = 20;
                        // ValidateConsecutivePacketTiming receives the full list of ADT/4e packets
                        // and the values 60 and 20, and records its result in ADTPkts.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(ADTPkts, TypeSpecfic, specifiedPktTransmissionInepvalidationtime, specifiedPktTransmissionderivationtime);

                        qITest.AddTest(ADTPkts);

                        // Validate BSUT response time to ADT/4e packet
                        var next_QIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ePowTran, reqPhase.index, 1);
                        if (next_QIphase != null)
                        {
                            // If no NEG follows the last ADT, qOTP is null and the 1-minute check
                            // below is skipped.
                            QIMsg qOTP = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Renegotiate && x.dStartTime > Illegal_pkt.dStartTime);
                            var QCFG_timings = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.QCFG_Start && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QCFG_timings != null)
                            {
                                // When a QCFG_Start assertion follows the last ADT, T_terminate
                                // comes from the coil voltage and the NEG packet is not used for
                                // this measurement.
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(tp3Off, QCFG_timings, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else if (qOTP != null)
                            {
                                ObjComm.objhelper.GetT_terminate( tp3Off, qOTP, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                tp3Off.UpdateTestDesc("Could not find NEG packet after ADT/4e packet, unable to measure T_terminate", -1);
                                tp3Off.UpdateTestResult(TestResult.DATANOTCAPTURED);
                            }

                            // Verify the 1min response rule to satisfy 1.3.3 Req
                            var initKO = qOTP == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.KO, MsgCategory.alltypeMsgCheck, 0, qOTP.iMsgInd);
                            // Both operands are nullable, so a missing NEG or KO makes the
                            // comparison false. For example, a KO at 10.0 and a NEG at 75.0 give
                            // 65.0, which is greater than 60.0, so the result becomes FAIL.
                            if ((qOTP?.dStartTime - initKO?.dStartTime) > 60.0)
                            {
                                tp3Off.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                tp3Off.UpdateTestResult(TestResult.FAIL);
                                // Maps the failure to the NEG packet's index, with the NEG and KO
                                // start times as the two timing values.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(tp3Off, qOTP.GlobalPktIndex, qOTP.dStartTime, initKO.dStartTime);
                            }


                            qITest.AddTest(tp3Off);

                        }
                        else
                        {
                            tp3Off.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms", -1);
                            tp3Off.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(tp3Off);
                        }
                    }
                    else
                    {
                        tp2DATA.UpdateTestResult(TestResult.DATANOTCAPTURED);
                        tp2DATA.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun", -1);
                        qITest.AddTest(tp2DATA);
                    }
                    // The SRQ scan runs over the helper's whole message list, whatever the ADT
                    // result was.
                    var msgstoValidate = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.Specific_Request);
                    QIMsg expectedPkt = null;
                    foreach (var qi in msgstoValidate)
                    {
                        QIMsgElement decodedelement = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.SRQ_GP_bit);
                        // The first Specific_Request whose SRQ_GP_bit equals 1 is taken, and the
                        // loop ends there.
                        if (decodedelement.DecodedVal == 1)
                        {
                            expectedPkt = qi;
                            SERV_MSG.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(expectedPkt.dStartTime), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SERV_MSG, expectedPkt.GlobalPktIndex, expectedPkt.dStartTime, expectedPkt.dStopTime);
                            break;
                        }

                    }
                    // A matching packet gives DATANOTCAPTURED. No match gives Info with the
                    // replacement text.
                    if (expectedPkt != null)
                        SERV_MSG.UpdateTestResult(TestResult.DATANOTCAPTURED);
                    else
                    {
                        SERV_MSG.UpdateTestResult(TestResult.Info);
                        SERV_MSG.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet", -1);
                    }

                    qITest.AddTest(SERV_MSG);
                }
                else
                {
                    // This branch runs when no ping phase is found. SERV_MSG, ADTPkts and tp3Off
                    // are not added.
                    tp2DATA.UpdateTestResult(TestResult.DATANOTCAPTURED);
                    tp2DATA.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/3e packet, verify setup and rerun", -1);
                    qITest.AddTest(tp2DATA);
                }
            }
            catch (Exception ex)
            {
                // The exception is written to the debug log. Sub-results added before it remain,
                // and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, this.testCase.TestId.ToString() + "--> ValidateTest()" + ex.ToString());
            }
            return retStatus;
        }

        /// <summary>
        /// Returns a StatusMessage with a single ADT/4e element that holds the received and
        /// not-yet-received prompts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement statusreq = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Even, false, 1);
            statusreq.strReceivedExpData = "Tester sent ADT/4e data packet.";
            statusreq.strNotreceivedExpData = "Tester yet to send ADT/4e data packet, please adjust the coil!";
            statusMessages.Add(statusreq);
            return new StatusMessage(statusMessages, 1);
        }
    }
}
