/*
 * Captures and judges a power-transfer timing test: the tester's SRQ/rpr and SRQ/fsk packets, and
 * how quickly the BSUT answers RP/0, RP/1 and RP/2 packets. ExecuteTestcase starts the tester
 * service and runs case 32 on the primary coil after the negotiate-then-remove prompts. It then
 * waits with a three-minute delay and stores the capture in one validation helper. ValidateTest
 * finds the power-transfer phase and the communication and calibration phases before it. It pairs
 * RP packets with their replies and compares each delay from packet end to reply start with the
 * limits in QIProtocolTimeParams. All outcomes become numbered child results of the test case's
 * result object, and both public methods return false.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Collections.Concurrent;
using System.Drawing.Imaging;
using QiDataResultsModel;
using System.Windows.Forms;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_020 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Gets the shared tester configuration and starts with an empty helper list.
        /// ExecuteTestcase adds to that list and ValidateTest reads from it, so ExecuteTestcase
        /// must run first.
        /// </summary>
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_020()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
           
            

        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run for this TestId even when the case is not
        /// selected; in that case no helper is added.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _testResult = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionalInfo = new List<byte>();
                // The list from EnumDecodeV_1_3 replaces the empty one above, and bytes 3 and 24
                // are appended after the encoded option before it is passed on.
                additionalInfo = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SendUsingUPM);              
                additionalInfo.Add(3);
                additionalInfo.Add(24);
                ObjComm.StartTestCase_V_1_3(32, CoilType.Primary, SectionID.PTX_CPX_POW, false, true, additionalInfo);

                // The user is asked first to bring the BSUT into negotiation on the RR coil and
                // then to remove it from the primary coil. The capture wait begins only after both
                // prompts.
                ObjComm.Pol_UserInteractions(TestAction.EnterNegotiation, CoilType.RRCoil);
                ObjComm.Pol_UserInteractions(TestAction.RemoveBSUT, CoilType.Primary);

                // Waits on the status messages from AddStatusMsgs with the three-minute delay.
                // Getupdatedmsgs is read afterwards and stored as subtest 1 for the primary coil.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subTest1,CoilType.Primary));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return _testResult;

        }
        /// <summary>
        /// Judges only the first helper. With no helper captured, the case becomes
        /// Completewitherrors with a rerun hint. Otherwise the result object's own TestResult is
        /// passed back to UpdateTestResult after the child results are added.
        /// </summary>
        public bool ValidateTest()
        {
            bool _testResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                _testResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);//with no subtest
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Completewitherrors);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return _testResult;
        }

        /// <summary>
        /// Three child results are made up front: the phase check (1), the RP reply timing (2) and
        /// the SRQ/fsk check (3). Each is added only on a branch that decides it. Any exception
        /// goes to the debug log with the test id, and results added before it remain in qITest.
        /// The method always returns false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _testResult = false;
            try
            {

                QITestResult NegotiationPhase = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                QITestResult RespondPackets = new QITestResult("TD_8_4_33 : Verify Response of RP packets", 2);
                QITestResult SRQ_FSK_Packet = new QITestResult("TD_8_4_33 : Verify inserted SRQ/fsk data packet", 3);

                // The power-transfer phase is looked up with Out_RPpacket as an extra argument.
                // Its index anchors both earlier-phase lookups below.
                QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Out_RPpacket);

                if (phaseControl != null)
                {
                    NegotiationPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(NegotiationPhase);

                    // Reads the first helper of the field list rather than the parameter; from
                    // ValidateTest() they are the same object.
                    QIPhaseControl ComPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.CommunicationPhase, phaseControl.index);

                    if (ComPhaseControl != null)
                    {
                        // SRQ/fsk is looked for only after SRQ/rpr is found in the same
                        // communication phase. Every branch of this block adds SRQ_FSK_Packet
                        // exactly once.
                        QIMsg srqmsg = ObjComm.objhelper.GetExpectedQIMessage(ComPhaseControl.qIMsgs, MsgType.Out_SRQpacket, MsgDecodedEnum.DecodedControlError, 2);
                        if (srqmsg != null)//SRQ/rpr
                        {
                            QIMsg srqfskmsg = ObjComm.objhelper.GetExpectedQIMessage(ComPhaseControl.qIMsgs, MsgType.Out_SRQpacket, MsgDecodedEnum.DecodedControlError, 3);
                            if (srqfskmsg != null)
                            {
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(SRQ_FSK_Packet, srqfskmsg, 3, -1,3,
                                    0, 0);
                              
                                QIMsg srqfsk_reply_msg = ObjComm.objhelper.GetQImessageResponse(ComPhaseControl.qIMsgs, srqfskmsg, MsgDecodedEnum.DecodedResponseForSRQ);

                                if (srqfsk_reply_msg != null)
                                {
                                    // Only In_Ack passes; any other reply type is
                                    // Completewitherrors. The description records the type and the
                                    // start time in milliseconds.
                                    if ((int)srqfsk_reply_msg.msgType == (int)MsgType.In_Ack)
                                        SRQ_FSK_Packet.UpdateTestResult(TestResult.PASS);
                                    else
                                        SRQ_FSK_Packet.UpdateTestResult(TestResult.Completewitherrors);
                                    SRQ_FSK_Packet.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", srqfsk_reply_msg.msgType, srqfsk_reply_msg.dStartTime.FormatTime(Units.MILLI)));
                                    
                                }
                                else
                                {
                                    SRQ_FSK_Packet.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    SRQ_FSK_Packet.UpdateTestResult(TestResult.Completewitherrors);
                                }
                                qITest.AddTest(SRQ_FSK_Packet);

                            }
                            else {
                                SRQ_FSK_Packet.UpdateTestResult(TestResult.Completewitherrors);
                                SRQ_FSK_Packet.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(SRQ_FSK_Packet);
                            }
                        }
                        else
                        {
                            SRQ_FSK_Packet.UpdateTestResult(TestResult.Completewitherrors);
                            SRQ_FSK_Packet.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(SRQ_FSK_Packet);
                        }

                        #region Responses are RP packets
                        // RP/0 candidates come from the power-transfer phase, while RP/1 and RP/2
                        // candidates come from the calibration phase before it.
                        List<QIMsg> Tester_comPkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(phaseControl.qIMsgs,
                                                     MsgType.Out_RPpacket);
                        // If no calibration phase precedes the power-transfer phase, reading
                        // qIMsgs on the null result throws. The catch then logs it, and
                        // RespondPackets is never added.
                        QIPhaseControl ComPhaseControl_BSUT = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase,
                            phaseControl.index);

                        List<QIMsg> BSUT_comPkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(ComPhaseControl_BSUT.qIMsgs, MsgType.Out_RPpacket);

                        // Each entry is a two-item list, with the request at 0 and the BSUT reply
                        // at 1. A pair is stored only when a reply is found, so an RP packet
                        // without a reply is left out entirely.
                        List<List<QIMsg>> rp_0 = new List<List<QIMsg>>();
                        List<List<QIMsg>> rp_1 = new List<List<QIMsg>>();
                        List<List<QIMsg>> rp_2 = new List<List<QIMsg>>();
                        foreach (QIMsg msg in Tester_comPkts)
                        {
                            List<QIMsg> lst = new List<QIMsg>();
                            QIMsgElement pkt = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.DecodedControlValue);
                            if (pkt.DecodedVal == 0)
                            {
                                // Replies are searched in the helper's full message list, not only
                                // within the phase.
                                QIMsg bsutmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.DecodedResponseForRPpackets);
                                if (bsutmsg != null)
                                {
                                    lst.Add(msg);
                                    lst.Add(bsutmsg);
                                    rp_0.Add(lst);
                                    lst = new List<QIMsg>();
                                }
                            }
                        }

                        // RP/1 and RP/2 are gathered by two passes over the same calibration-phase
                        // packets, each keeping only packets with its decoded control value.
                        foreach (QIMsg msg in BSUT_comPkts)
                        {

                            QIMsgElement pkt = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.DecodedControlValue);
                            if (pkt.DecodedVal == 1)
                            {
                                List<QIMsg> lst = new List<QIMsg>();
                                QIMsg bsutmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.DecodedResponseForRPpackets);
                                if (bsutmsg != null)
                                {
                                    lst.Add(msg);
                                    lst.Add(bsutmsg);
                                    rp_1.Add(lst);
                                    lst = new List<QIMsg>();
                                }
                            }
                        }
                        foreach (QIMsg msg in BSUT_comPkts)
                        {
                            QIMsgElement pkt = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.DecodedControlValue);
                            if (pkt.DecodedVal == 2)
                            {
                                List<QIMsg> lst = new List<QIMsg>();
                                QIMsg bsutmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.DecodedResponseForRPpackets);
                                if (bsutmsg != null)
                                {
                                    lst.Add(msg);
                                    lst.Add(bsutmsg);
                                    rp_2.Add(lst);
                                    lst = new List<QIMsg>();
                                }
                            }
                        }
                        // The same RespondPackets result is updated in four rounds, in this order:
                        // RP/0, RP/1, RP/2, then the second-pair check below. It is added to
                        // qITest once, after the last round.
                        QIProtocolTimeParams ObjQIProtocolTimeParams = new QIProtocolTimeParams();
                        double t_Response = 0;
                        // Only the first pair of each list is timed; an empty list marks the
                        // result Completewitherrors, and later rounds still update the same
                        // object.
                        if (rp_0.Count > 0)
                        {

                            if (rp_0[0][1] != null)
                            {
                                // The delay is the reply start minus the request stop. For
                                // example, a request ending at 2.000 and a reply starting at 2.006
                                // give 0.006. That passes only if it lies between t_Response_min
                                // and t_Response_max, both limits included.
                                t_Response = (rp_0[0][1].dStartTime - rp_0[0][0].dStopTime);
                                if (t_Response <= ObjQIProtocolTimeParams.t_Response_max && t_Response >= ObjQIProtocolTimeParams.t_Response_min)
                                    RespondPackets.UpdateTestResult(TestResult.PASS);
                                else RespondPackets.UpdateTestResult(TestResult.FAIL);
                                RespondPackets.UpdateTestDesc("Measured Tresponse for RP/0 packet is " + t_Response.FormatTime(Units.MILLI) + " at " + rp_0[0][0].dStopTime.FormatTime(Units.MILLI));
                                RespondPackets.UpdateTestDesc("Response received for RP/0 packet is " + rp_0[0][1].msgType.ToString() + " at " + rp_0[0][1].dStartTime.FormatTime(Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(RespondPackets, rp_0[0][1].GlobalPktIndex, rp_0[0][1].dStartTime, rp_0[0][1].dStopTime);
                            }
                            else
                            {
                                RespondPackets.UpdateTestResult(TestResult.Completewitherrors);
                                RespondPackets.UpdateTestDesc("No response received for RP/0 packet at " + rp_0[0][0].dStartTime.FormatTime(Units.MILLI));

                            }

                        }
                        else
                        {
                            RespondPackets.UpdateTestResult(TestResult.Completewitherrors);
                            RespondPackets.UpdateTestDesc("No RP/0 packet is sent .");
                        }
                        if (rp_1.Count > 0)
                        {

                            if (rp_1[0][1] != null)
                            {
                                t_Response = (rp_1[0][1].dStartTime - rp_1[0][0].dStopTime);
                                if (t_Response <= ObjQIProtocolTimeParams.t_Response_max && t_Response >= ObjQIProtocolTimeParams.t_Response_min)
                                    RespondPackets.UpdateTestResult(TestResult.PASS);
                                else RespondPackets.UpdateTestResult(TestResult.FAIL);
                                RespondPackets.UpdateTestDesc("Measured response for RP/1 packet is " + t_Response.FormatTime(Units.MILLI) + " at " + rp_1[0][0].dStopTime.FormatTime(Units.MILLI));
                                RespondPackets.UpdateTestDesc("Response received for RP/1 packet is " + rp_1[0][1].msgType.ToString() + " at " + rp_1[0][1].dStartTime.FormatTime(Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(RespondPackets, rp_1[0][1].GlobalPktIndex, rp_1[0][1].dStartTime, rp_1[0][1].dStopTime);
                            }
                            else
                            {
                                RespondPackets.UpdateTestResult(TestResult.Completewitherrors);
                                RespondPackets.UpdateTestDesc("No response received for RP/1 packet at " + rp_1[0][0].dStartTime.FormatTime(Units.MILLI));

                            }

                        }
                        else
                        {
                            RespondPackets.UpdateTestResult(TestResult.Completewitherrors);
                            RespondPackets.UpdateTestDesc("No RP/1 packet is sent .");
                        }

                        if (rp_2.Count > 0)
                        {

                            if (rp_2[0][1] != null)
                            {
                                t_Response = (rp_2[0][1].dStartTime - rp_2[0][0].dStopTime);
                                if (t_Response <= ObjQIProtocolTimeParams.t_Response_max && t_Response >= ObjQIProtocolTimeParams.t_Response_min) RespondPackets.UpdateTestResult(TestResult.PASS);
                                else RespondPackets.UpdateTestResult(TestResult.FAIL);
                                RespondPackets.UpdateTestDesc("Measured response for RP/2 packet is " + t_Response.FormatTime(Units.MILLI) + " at " + rp_2[0][0].dStopTime.FormatTime(Units.MILLI));
                                RespondPackets.UpdateTestDesc("Response received for RP/2 packet is " + rp_2[0][1].msgType.ToString() + " at " + rp_2[0][1].dStartTime.FormatTime(Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(RespondPackets, rp_2[0][1].GlobalPktIndex, rp_2[0][1].dStartTime, rp_2[0][1].dStopTime);

                            }
                            else
                            {
                                RespondPackets.UpdateTestResult(TestResult.Completewitherrors);
                                RespondPackets.UpdateTestDesc("No response received for RP/2 packet at " + rp_2[0][0].dStartTime.FormatTime(Units.MILLI));


                            }

                        }
                        else
                        {

                            RespondPackets.UpdateTestResult(TestResult.Completewitherrors);
                            RespondPackets.UpdateTestDesc("No RP/2 packet is sent .");
                        }
                        // Picks the first list holding more than one pair, in the order RP/1,
                        // RP/2, RP/0, and times its second pair. For example, rp_1 with 1 pair and
                        // rp_2 with 3 pairs selects rp_2 and uses rp_2[1].
                        List<List<QIMsg>> final_RPPacket;
                        if (rp_1.Count > 1) final_RPPacket = rp_1;
                        else if (rp_2.Count > 1) final_RPPacket = rp_2;
                        else if (rp_0.Count > 1) final_RPPacket = rp_0;
                        else final_RPPacket = new List<List<QIMsg>>();
                        // The chosen list is either empty or holds at least two pairs, so index 1
                        // is present whenever this branch runs.
                        if (final_RPPacket.Count > 0)
                        {

                            if (final_RPPacket[1][1] != null)
                            {
                                t_Response = (final_RPPacket[1][1].dStartTime - final_RPPacket[1][0].dStopTime);
                                if (t_Response <= ObjQIProtocolTimeParams.t_Response_max && t_Response >= ObjQIProtocolTimeParams.t_Response_min)
                                    RespondPackets.UpdateTestResult(TestResult.PASS);
                                else
                                    RespondPackets.UpdateTestResult(TestResult.FAIL);
                                RespondPackets.UpdateTestDesc("Measured response for RP/2 packet is " + t_Response.FormatTime(Units.MILLI) + " at " + final_RPPacket[1][0].dStopTime.FormatTime(Units.MILLI));
                                RespondPackets.UpdateTestDesc("Response received for RP/2 packet is " + final_RPPacket[1][1].msgType.ToString() + " at " + final_RPPacket[1][1].dStartTime.FormatTime(Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(RespondPackets, final_RPPacket[1][1].GlobalPktIndex, final_RPPacket[1][1].dStartTime, final_RPPacket[1][1].dStopTime);

                            }
                            else
                            {
                                RespondPackets.UpdateTestResult(TestResult.Completewitherrors);
                                RespondPackets.UpdateTestDesc("No response received for RP/2 packet at " + final_RPPacket[1][0].dStartTime.FormatTime(Units.MILLI));


                            }

                        }
                        else
                        {

                            // When no list has two pairs, this last round records
                            // Completewitherrors.
                            RespondPackets.UpdateTestResult(TestResult.Completewitherrors);
                            RespondPackets.UpdateTestDesc("No RP/2 packet is sent .");
                        }
                        qITest.AddTest(RespondPackets);

                        #endregion

                    }
                    else                    {
                        // A missing communication phase is reported on the SRQ/fsk result and
                        // skips the whole RP timing region, so RespondPackets is not added.
                        SRQ_FSK_Packet.UpdateTestResult(TestResult.Completewitherrors);
                        SRQ_FSK_Packet.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(SRQ_FSK_Packet);
                    }
                }
                else
                {
                    // Reached when no power-transfer phase is found, and no other check runs after
                    // it.
                    NegotiationPhase.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast 1 RP/0 packet..");
                    NegotiationPhase.UpdateTestResult(TestResult.Completewitherrors);
                    qITest.AddTest(NegotiationPhase);

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.UserInDebugMode, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return _testResult;

        }

        /// <summary>
        /// Lists the two events the capture wait watches for, in order. Step 1 is In_Mps and step 2
        /// is the tester's Out_SRQpacket, each with the text shown when it is seen and when it is
        /// not seen yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstmsgs = new List<StatusMessageElement>();
            StatusMessageElement msg = new StatusMessageElement(MsgType.In_Mps, false, 1);
            msg.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            msg.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            lstmsgs.Add(msg);
            StatusMessageElement msg1 = new StatusMessageElement(MsgType.Out_SRQpacket, false, 2);
            msg1.strReceivedExpData = "Tester sent SRQ data packet.";
            msg1.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            lstmsgs.Add(msg1);
            return new StatusMessage(lstmsgs, 2);
        }
    }
}
