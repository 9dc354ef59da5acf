/*
 * Captures and judges a power-transfer test in which the tester sends RP/1 packets and an inserted
 * SRQ/fsk packet. ExecuteTestcase starts the tester service. If the case is selected, it starts
 * case 29 on the primary coil, prompts the user to bring the BSUT into negotiation and then remove
 * it, waits for the expected status messages, and stores the capture in one validation helper.
 * ValidateTest then checks that helper and writes each finding as a numbered child result of the
 * test case's result object. It checks the calibration phase, the SRQ/rpr and SRQ/fsk packets in
 * the communication phase before it, the reply to the fsk packet, and the BSUT reply to each RP/1
 * packet. Both public methods return false.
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
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_4_30_TEST_PTX_CPX_POW_S13_RP1_004 : iTestCase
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
        /// The tester configuration comes from the shared factory. The helper list starts empty, so
        /// ValidateTest can tell a run that captured nothing from one that holds data.
        /// </summary>
        public TD_8_4_30_TEST_PTX_CPX_POW_S13_RP1_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run for this TestId even when the case is not
        /// selected. An unselected case adds no helper, so ValidateTest later reports it as
        /// incomplete.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _testResult = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionalInfo = new List<byte>();
                // The list from EnumDecodeV_1_3 replaces the empty one created above. Bytes 3 and
                // 24 are then appended after the encoded option before it goes to
                // StartTestCase_V_1_3.
                additionalInfo = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SendUsingUPM);              
                additionalInfo.Add(3);
                additionalInfo.Add(24);
                ObjComm.StartTestCase_V_1_3(29, CoilType.Primary, SectionID.PTX_CPX_POW, true, true, additionalInfo);
                // The two prompts run in this order: the BSUT is first brought to negotiation on
                // the RR coil, then removed from the primary coil, and only after both does the
                // capture wait begin.
                ObjComm.Pol_UserInteractions(TestAction.EnterNegotiation, CoilType.RRCoil);
                ObjComm.Pol_UserInteractions(TestAction.RemoveBSUT, CoilType.Primary);

                // Waits on the status messages built by AddStatusMsgs, with the two-minute delay
                // from QITimingParameters. Whatever Getupdatedmsgs returns afterwards is stored as
                // subtest 1 for the primary coil.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subTest1,CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return _testResult;

        }
        /// <summary>
        /// Only the first helper is judged. With no helper captured, the case is marked
        /// Completewitherrors with a rerun hint instead. After the detailed check, the result
        /// object's own TestResult is passed back to UpdateTestResult once the child results have
        /// been added.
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
        /// Builds four child results numbered 1 to 4 and adds each to qITest only on a branch that
        /// decides it, so a missing calibration phase reports just the phase result. Any exception
        /// is written to the debug log with the test id, and results added before it stay in
        /// qITest. The method always returns false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _testResult = false;
            try
            {

                QITestResult NegotiationPhase = new QITestResult("TD_8_4_30 : Verify Power Transfer Phase",1);
                QITestResult RP1Packets = new QITestResult("TD_8_4_30 : Verify RP/1 packets",2);
                QITestResult ResponsePackets = new QITestResult("TD_8_4_30 : Verify Responses of RP/1 packets",3);
                QITestResult _SRQ_FSK_Packet = new QITestResult("TD_8_4_30 : Verify Inserted packet", 4);

                // The calibration phase found here anchors the later lookups: the communication
                // phase before it is found by its index, and the RP packets are read from inside
                // it.
                QIPhaseControl phaseControl1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, 0, 4);
                if(phaseControl1!=null)
                {
                    NegotiationPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(NegotiationPhase);
                    // Reads the first helper of the field list rather than the parameter; when
                    // called from ValidateTest() these are the same object.
                    QIPhaseControl ComPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.CommunicationPhase, phaseControl1.index);

                    if (ComPhaseControl != null)
                    {
                        // SRQ/fsk is looked for only after an SRQ/rpr packet is found in the same
                        // communication phase. Each failure branch below records its own reason on
                        // the fsk result and adds it once.
                        QIMsg srqmsg = ObjComm.objhelper.GetExpectedQIMessage(ComPhaseControl.qIMsgs, MsgType.Out_SRQpacket, MsgDecodedEnum.DecodedControlError, 2);
                        if (srqmsg != null)//SRQ/rpr
                        {
                            QIMsg srqfskmsg = ObjComm.objhelper.GetExpectedQIMessage(ComPhaseControl.qIMsgs, MsgType.Out_SRQpacket, MsgDecodedEnum.DecodedControlError, 3);
                            if (srqfskmsg != null)
                            {
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(_SRQ_FSK_Packet, srqfskmsg, 3, -1, 3,
                                    0, 0);
                              
                                QIMsg srqfsk_reply_msg = ObjComm.objhelper.GetQImessageResponse(ComPhaseControl.qIMsgs, srqfskmsg, MsgDecodedEnum.DecodedResponseForSRQ);

                                if (srqfsk_reply_msg != null)
                                {
                                    // Only a plain In_Ack passes; any other reply type becomes
                                    // Completewitherrors. In both cases the description records
                                    // the type and start time in milliseconds.
                                    if ((int)srqfsk_reply_msg.msgType == (int)MsgType.In_Ack)
                                        _SRQ_FSK_Packet.UpdateTestResult(TestResult.PASS);
                                    else
                                        _SRQ_FSK_Packet.UpdateTestResult(TestResult.Completewitherrors);
                                    _SRQ_FSK_Packet.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", srqfsk_reply_msg.msgType, srqfsk_reply_msg.dStartTime.FormatTime(Units.MILLI)));
                                    
                                }
                                else
                                {
                                    _SRQ_FSK_Packet.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    _SRQ_FSK_Packet.UpdateTestResult(TestResult.Completewitherrors);
                                }
                                qITest.AddTest(_SRQ_FSK_Packet);

                            }
                            else
                            {
                                _SRQ_FSK_Packet.UpdateTestResult(TestResult.Completewitherrors);
                                _SRQ_FSK_Packet.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(_SRQ_FSK_Packet);
                            }
                        }
                        else
                        {
                            _SRQ_FSK_Packet.UpdateTestResult(TestResult.Completewitherrors);
                            _SRQ_FSK_Packet.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(_SRQ_FSK_Packet);
                        }
                    }
                    else
                    {
                        // A missing communication phase is reported on the SRQ/fsk result. The
                        // phase result has already passed at this point.
                        _SRQ_FSK_Packet.UpdateTestResult(TestResult.Completewitherrors);
                        _SRQ_FSK_Packet.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(_SRQ_FSK_Packet);
                    }






                    List<QIMsg> RP1PacketsList = new List<QIMsg>();
                    // Keeps the tester RP packets of the calibration phase whose decoded control
                    // value is 1. For example, values 0, 1, 1 give two RP/1 packets and a PASS.
                    List<QIMsg> Tester_comPkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(phaseControl1.qIMsgs,
                                                 MsgType.Out_RPpacket);
                    foreach (QIMsg msg in Tester_comPkts)
                    {
                        QIMsgElement pkt = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.DecodedControlValue);
                        if (pkt.DecodedVal == 1)
                            RP1PacketsList.Add(msg);
                    }
                    if (RP1PacketsList.Count >= 1)
                    {
                        RP1Packets.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        RP1Packets.UpdateTestResult(TestResult.Completewitherrors);
                    }
                    RP1Packets.UpdateTestDesc("Tester sent " + RP1PacketsList.Count.ToString() + " RP/1 packets");
                    // Timing is mapped from the first RP/1 packet only, and only when one exists.
                    if (RP1PacketsList.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(RP1Packets, RP1PacketsList.First().GlobalPktIndex, RP1PacketsList.First().dStartTime, RP1PacketsList.First().dStopTime);

                    qITest.AddTest(RP1Packets);
                    // Replies are checked only when at least one RP/1 packet was found.
                    if (RP1Packets.TestResult == TestResult.PASS)
                    {

                        for (int i = 0; i < RP1PacketsList.Count; i++)
                        {
                            // Searches the helper's whole message list, not just the phase, for
                            // the BSUT reply to this packet.
                            QIMsg bsutmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, RP1PacketsList[i], MsgDecodedEnum.DecodedResponseForRPpackets);
                            // A fresh result numbered 3 is made for each packet, so three RP/1
                            // packets add three child results.
                            ResponsePackets = new QITestResult("TD_8_4_30 : Verify Responses of RP/1 packets", 3);
                            if (bsutmsg != null)
                            {

                                // Ack or AckSpecified passes, and Nak or AkhPrime fails. Any other
                                // type leaves the result as it was but still gets the description
                                // and timing.
                                if ((int)bsutmsg.msgType == (int)MsgType.In_Ack || (int)bsutmsg.msgType == (int)MsgType.In_AckSpecified)
                                    ResponsePackets.UpdateTestResult(TestResult.PASS);
                                else if ((int)bsutmsg.msgType == (int)MsgType.In_Nak || (int)bsutmsg.msgType == (int)MsgType.In_AkhPrime)
                                    ResponsePackets.UpdateTestResult(TestResult.FAIL);
                                ResponsePackets.UpdateTestDesc("Response observed for RP/1 packet at " + RP1PacketsList[i].dStartTime.FormatTime(Units.MILLI) + " is " + bsutmsg.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ResponsePackets, bsutmsg.GlobalPktIndex, bsutmsg.dStartTime, bsutmsg.dStopTime);

                            }
                            else
                            {
                                ResponsePackets.UpdateTestResult(TestResult.Completewitherrors);
                                ResponsePackets.UpdateTestDesc("No response observed for RP/1 packet at " + RP1PacketsList[i].dStartTime.FormatTime(Units.MILLI));
                            }
                            qITest.AddTest(ResponsePackets);
                        }

                    }
                }
                else
                {
                    NegotiationPhase.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase");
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
        /// Lists the two events the capture wait looks for, in order. Step 1 is an In_Mps message
        /// and step 2 is the tester's Out_SRQpacket, each with the text shown when it is seen and
        /// when it is not seen yet.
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
