/*
 * Runs and grades the follow-on negotiation test 35, which has the same capture and the same four
 * sub-results, but expects eight SRQ_rp packets instead of six. ExecuteTestcase captures messages
 * into a QIvalidationhelper once the case is selected, and ValidateTest() later grades the first
 * stored helper. Grading fails with INCOMPLETE without one. The eight-packet chain repeats fsk and
 * rep after rpr before ending in en: values 3, 1, 5, 4, 2, 3, 5, 0, each found after the previous
 * packet's index. The end check then grades the response to the eighth packet and ties its timing
 * to that packet. Outcomes live in the result objects, and the returned bools are never set to
 * true.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The framework sets testCase, calls ExecuteTestcase to capture, and later calls ValidateTest
    /// to grade, all through iTestCase.
    /// </summary>
    class TD_8_3_35_TEST_PTX_CPX_NEG_S10_ACK_002 : iTestCase
    {
        /// <summary>
        /// Tester communication object taken from GetTesterCommCfgObject in the constructor; both
        /// the capture and the packet lookups use it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set before either phase runs, since TestId and TestResultObject are read in
        /// both.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// One captured helper per selected ExecuteTestcase run; only the first is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The helper list starts empty, so grading before any capture reports INCOMPLETE.
        /// </summary>
        public TD_8_3_35_TEST_PTX_CPX_NEG_S10_ACK_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public bool ExecuteTestcase()
        {
            bool passfailresult = false;
            // The service is started and stopped around the selection check, so it runs even for
            // an unselected case.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The test number 35 matches the class name; the coil and section are the same as
                // in the six-packet case.
                ObjComm.StartTestCase_V_1_3(35, CoilType.Custom_1_Coil, SectionID.PTx_CPx_NEG);
                // Disabling the ping first and then enabling it with the custom coil gives the
                // capture a fresh start on that coil.
                ObjComm.Pol_UserInteractions(TestAction.DisableRunningTestPing, CoilType.No_Coil);
                ObjComm.Pol_UserInteractions(TestAction.EnableRunningTestPing, CoilType.Custom_1_Coil);
                // The current iFWmsupdateCount and the expectation from AddStatusMsgs go into the
                // wait; 10 and 180 are passed through unchanged.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Appends to the helper list; later runs on the same object add entries that
                // ValidateTest never reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Other, CoilType.Custom_1_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return passfailresult;
        }

        public bool ValidateTest()
        {
            bool passfailresult = false;
            try
            {
                // No captured helper means nothing can be graded, so the parent is set INCOMPLETE
                // with a rerun hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    passfailresult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);                    
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc(string.Format("Could not capture complete messages, Verify the setup and rerun"));
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged with the test id and swallowed, so the parent keeps its
                // partial state.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ReportModeFile_ExceptionDetails, testCase.TestId + " --> ValidateTest(): " + exc);
            }
            return passfailresult;
        }

        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool passfailresult = false;
            try
            {
                // Sub-results 2 to 5 cover the phase, the sequence, the packet contents and the
                // final response; in the beta mode they are relabelled TD_8_3_41 with the same
                // numbers.
                QiDataResultsModel.QITestResult qITest_Neg = new QiDataResultsModel.QITestResult("TD_8_3_35 : Verify Negotiation Phase", 2);
                QiDataResultsModel.QITestResult qITest_Ack_3 = new QiDataResultsModel.QITestResult("TD_8_3_35 : Verify Inserted Packet sequence", 3);
                QiDataResultsModel.QITestResult qITest_Ack_3_val = new QiDataResultsModel.QITestResult("TD_8_3_35 : Validate Inserted Packet sequence", 4);
                QiDataResultsModel.QITestResult qITest_End = new QiDataResultsModel.QITestResult("TD_8_3_35 : Verify Response of SRQ/en data packet", 5);

                if (QIHelper.QIAppmode == QIAppMode.TD_1_3_2_BETA)
                {
                    qITest_Neg = new QiDataResultsModel.QITestResult("TD_8_3_41 : Verify Negotiation Phase", 2);
                    qITest_Ack_3 = new QiDataResultsModel.QITestResult("TD_8_3_41 : Verify Inserted Packet sequence", 3);
                    qITest_Ack_3_val = new QiDataResultsModel.QITestResult("TD_8_3_41 : Validate Inserted Packet sequence", 4);
                    qITest_End = new QiDataResultsModel.QITestResult("TD_8_3_41 : Verify Response of SRQ/en data packet", 5);
                }

                QIPhaseControl qINegotiation = null;

                // A Command phase, if present, anchors the search to the negotiation phase before
                // its index. Otherwise the lookup with the trailing true is tried first, then the
                // plain lookup.
                var qICommandQIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Command);
                if (qICommandQIPhase != null)
                    qINegotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qICommandQIPhase.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQ_rp, 0, MsgDecodedEnum.TXON_Ack_Nack_S10, true) != null)
                    qINegotiation = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQ_rp, 0, MsgDecodedEnum.TXON_Ack_Nack_S10, true);
                else
                    qINegotiation = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQ_rp, 0, MsgDecodedEnum.TXON_Ack_Nack_S10);



                // Without a negotiation phase only the INCOMPLETE phase result reaches the parent;
                // sub-results 3 to 5 are not added.
                if (qINegotiation != null)
                {
                    qITest_Neg.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_Neg, true);

                   List<QIMsg> lstAllFWM_Neg = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qINegotiation.qIMsgs, MsgType.SRQ_rp);
                   
                    // Handle to relevant sequence of packets in negotitaion phase
                    QIMsg QIMsg_1st_SRQ = null;
                    QIMsg QIMsg_2nd_SRQ = null;
                    QIMsg QIMsg_3rd_SRQ = null;
                    QIMsg QIMsg_4th_SRQ = null;
                    QIMsg QIMsg_5th_SRQ = null;
                    QIMsg QIMsg_6th_SRQ = null;
                    QIMsg QIMsg_7th_SRQ = null;
                    QIMsg QIMsg_8th_SRQ = null;


                    List<MsgType> lstPktMessasgetypes = new List<MsgType> { MsgType.SRQ_counter_ping_ack, MsgType.SRQ_data_acknack, MsgType.SRQ_new_phone, MsgType.SRQ_Cpeak_Ack };
                    // The chain starts at an SRQ_rp with decode TXON_Ack_Nack_S10 and the value 3,
                    // and the message type is confirmed before going on.
                    QIMsg_1st_SRQ = ObjComm.objhelper.GetExpectedQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 3);
                    if (QIMsg_1st_SRQ != null && QIMsg_1st_SRQ.msgType == MsgType.SRQ_rp)
                    {
                        // PASS is set only here; any later missing packet overwrites it with
                        // INCOMPLETE, so PASS survives only when all eight are found.
                        qITest_Ack_3.UpdateTestResult(TestResult.PASS);
                        qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/fsk at {0}", StaticHelpers.FormatTime(QIMsg_1st_SRQ.dStartTime)));
                        // Validate this packet                        
                        ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_1st_SRQ, 3, -1, 1, 0);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Ack_3, QIMsg_1st_SRQ.GlobalPktIndex, QIMsg_1st_SRQ.dStartTime, QIMsg_1st_SRQ.dStopTime);
                        // Unlike the six-packet case, the content result is also tied to the first
                        // packet's index and timing, not only the sequence result.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Ack_3_val, QIMsg_1st_SRQ.GlobalPktIndex, QIMsg_1st_SRQ.dStartTime, QIMsg_1st_SRQ.dStopTime);

                        // Handle to 2nd packet
                        QIMsg_2nd_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 1, QIMsg_1st_SRQ.iMsgInd);
                        if (QIMsg_2nd_SRQ != null)
                        {
                            qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/gp at {0}", StaticHelpers.FormatTime(QIMsg_2nd_SRQ.dStartTime)));
                            // Validate this packet
                            ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_2nd_SRQ, 1, -1, 10, -1);

                            // Handle to 3rd packet
                            QIMsg_3rd_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 5, QIMsg_2nd_SRQ.iMsgInd);
                            if (QIMsg_3rd_SRQ != null)
                            {
                                qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/rep at {0}", StaticHelpers.FormatTime(QIMsg_3rd_SRQ.dStartTime)));
                                // Validate this packet
                                ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_3rd_SRQ, 5, -1, 62, -1);

                                // Handle to 4th packet
                                QIMsg_4th_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 4, QIMsg_3rd_SRQ.iMsgInd);
                                if (QIMsg_4th_SRQ != null)
                                {
                                    qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/rp at {0}", StaticHelpers.FormatTime(QIMsg_4th_SRQ.dStartTime)));
                                    // Validate this packet
                                    ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_4th_SRQ, 4, -1, 10, -1);

                                    // Handle to 5th packet
                                    QIMsg_5th_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 2, QIMsg_4th_SRQ.iMsgInd);
                                    if (QIMsg_5th_SRQ != null)
                                    {
                                        // The fifth packet only gets a description; the search for
                                        // the second fsk starts from its index.
                                        qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/rpr at {0}", StaticHelpers.FormatTime(QIMsg_5th_SRQ.dStartTime)));

                                        // Handle to 6th packet
                                        QIMsg_6th_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 3, QIMsg_5th_SRQ.iMsgInd);
                                        if (QIMsg_6th_SRQ != null)
                                        {
                                            qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/fsk at {0}", StaticHelpers.FormatTime(QIMsg_6th_SRQ.dStartTime)));
                                            // Validate this packet                        
                                            ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_6th_SRQ, 3, -1, 0, 0);

                                            // Handle to 7th packet
                                            QIMsg_7th_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 5, QIMsg_6th_SRQ.iMsgInd);
                                            if (QIMsg_7th_SRQ != null)
                                            {
                                                qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/rep at {0}", StaticHelpers.FormatTime(QIMsg_7th_SRQ.dStartTime)));
                                                // Validate this packet
                                                ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_7th_SRQ, 5, -1, 63, -1);

                                                // Handle to 8th packet
                                                QIMsg_8th_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 0, QIMsg_7th_SRQ.iMsgInd);
                                                if (QIMsg_8th_SRQ != null)
                                                {
                                                    qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/en at {0}", StaticHelpers.FormatTime(QIMsg_8th_SRQ.dStartTime)));
                                                    // The full-sequence description goes on the sequence
                                                    // result here, while the six-packet case puts it on
                                                    // the phase result.
                                                    qITest_Ack_3.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/fsk SRQ/rep SRQ/en ");
                                                    // Validate this packet                        
                                                    ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_8th_SRQ, 0, 1, -1, -1);
                                                }
                                                else
                                                {
                                                    // Each else branch names the first missing packet.
                                                    // The _2 suffix marks the repeated fsk or rep, so a
                                                    // maintainer can tell which of the pair is absent.
                                                    qITest_Ack_3.UpdateTestResult(TestResult.INCOMPLETE);
                                                    qITest_Ack_3.UpdateTestDesc(string.Format("Tester unable to send SRQ/en, Verify the setup and rerun"));
                                                }
                                            }
                                            else
                                            {
                                                qITest_Ack_3.UpdateTestResult(TestResult.INCOMPLETE);
                                                qITest_Ack_3.UpdateTestDesc(string.Format("Tester unable to send SRQ/rep_2, Verify the setup and rerun"));
                                            }
                                        }
                                        else
                                        {
                                            qITest_Ack_3.UpdateTestResult(TestResult.INCOMPLETE);
                                            qITest_Ack_3.UpdateTestDesc(string.Format("Tester unable to send SRQ/fsk_2, Verify the setup and rerun"));
                                        }
                                    }
                                    else
                                    {
                                        qITest_Ack_3.UpdateTestResult(TestResult.INCOMPLETE);
                                        qITest_Ack_3.UpdateTestDesc(string.Format("Tester unable to send SRQ/rpr, Verify the setup and rerun"));
                                    }
                                }
                                else
                                {
                                    qITest_Ack_3.UpdateTestResult(TestResult.INCOMPLETE);
                                    qITest_Ack_3.UpdateTestDesc(string.Format("Tester unable to send SRQ/rp, Verify the setup and rerun"));
                                }
                            }
                            else
                            {
                                qITest_Ack_3.UpdateTestResult(TestResult.INCOMPLETE);
                                qITest_Ack_3.UpdateTestDesc(string.Format("Tester unable to send SRQ/rep, Verify the setup and rerun"));
                            }
                        }
                        else
                        {
                            qITest_Ack_3.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest_Ack_3.UpdateTestDesc(string.Format("Tester unable to send SRQ/gp, Verify the setup and rerun"));
                        }
                    }
                    else
                    {
                        qITest_Ack_3.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest_Ack_3.UpdateTestDesc(string.Format("Tester unable to send SRQ/fsk, Verify the setup and rerun"));
                    }

                    // Both sequence results are added whether or not the chain completed.
                    qITest.AddTest(qITest_Ack_3, true);
                    qITest.AddTest(qITest_Ack_3_val, true);

                    // The response is graded only when the eighth packet exists; the search covers
                    // all captured messages, not just the negotiation phase.
                    if (QIMsg_8th_SRQ != null)
                    {
                        QIMsg QIMsg_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, QIMsg_8th_SRQ, MsgDecodedEnum.TX_OnAckTest_wafter_Rpeakmask_2128);
                        if (QIMsg_Response != null)
                        {
                            // SRQ_counter_ping_ack passes, any other type fails, and no response
                            // is INCOMPLETE; the type found is recorded in the description.
                            if (QIMsg_Response.msgType == MsgType.SRQ_counter_ping_ack)
                                qITest_End.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_End.UpdateTestResult(TestResult.FAIL);
                            qITest_End.UpdateTestDesc(string.Format("Response obtained for SRQ/en data packet is {0}", Convert.ToString(QIMsg_Response.msgType)));
                        }
                        else
                        {
                            qITest_End.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest_End.UpdateTestDesc(string.Format("No Response obtained for SRQ/en data packet"));
                        }
                        // The end result is tied to the eighth packet's index and timing whether a
                        // response was found or not.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_End, QIMsg_8th_SRQ.GlobalPktIndex, QIMsg_8th_SRQ.dStartTime, QIMsg_8th_SRQ.dStopTime);
                    }
                    else
                    {
                        // Here the description is set before the result, the reverse of the other
                        // INCOMPLETE branches.
                        qITest_End.UpdateTestDesc(string.Format("Tester unable to send SRQ/en packet, Verify the setup and rerun"));
                        qITest_End.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                    qITest.AddTest(qITest_End, true);
                }
                else
                {
                    qITest_Neg.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest_Neg.UpdateTestDesc(string.Format("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun."));
                    qITest.AddTest(qITest_Neg, true);
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ReportModeFile_ExceptionDetails, testCase.TestId + " --> ValidateTest()" + exc);
            }
            return passfailresult;
        }

        /// <summary>
        /// Supplies the status used while waiting in ExecuteTestcase: one expected SRQ_rp element
        /// decoded as TX_OnAckTest_wafter_Rpeakmask_2128, with messages for received and not yet
        /// received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsg = new List<StatusMessageElement>();
            StatusMessageElement msgadd = new StatusMessageElement(MsgType.SRQ_rp, false, 1, MsgDecodedEnum.TX_OnAckTest_wafter_Rpeakmask_2128);
            msgadd.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            msgadd.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            stsMsg.Add(msgadd);
            // The single element is wrapped in a StatusMessage with 1; the element's false and 1
            // are passed through as written.
            StatusMessage m_stsMsg = new StatusMessage(stsMsg, 1);
            return m_stsMsg;
        }
    }
}
