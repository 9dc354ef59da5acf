/*
 * Runs one negotiation-phase test case and then grades the messages it captured. ExecuteTestcase
 * starts the service and, only when the case is selected, starts test 34 on the custom coil. It
 * then restarts the running-test ping, waits for the status that AddStatusMsgs describes, and
 * stores the captured messages in one QIvalidationhelper. ValidateTest() must be called after
 * that, because it reads only the first stored helper. The two-argument overload finds the
 * negotiation phase, follows a chain of six SRQ_rp packets, each searched after the previous one's
 * index, and adds up to four sub-results to the parent. Callers read the outcome from those result
 * objects; every bool returned here stays the false it starts as.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The framework drives this class through iTestCase: it sets testCase, calls ExecuteTestcase
    /// to capture messages, and later calls ValidateTest to grade them.
    /// </summary>
    class TD_8_3_34_TEST_PTX_CPX_NEG_S10_ACK_001 : iTestCase
    {
        /// <summary>
        /// Tester communication object, taken from GetTesterCommCfgObject in the constructor; every
        /// capture and packet lookup below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Details of this case, set from outside through testCase; its TestId and TestResultObject
        /// are read in both phases, so it must be assigned before either method runs.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, one for each ExecuteTestcase run on a selected case; ValidateTest
        /// grades only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Starts with an empty helper list, so calling ValidateTest before any capture takes the
        /// INCOMPLETE branch.
        /// </summary>
        public TD_8_3_34_TEST_PTX_CPX_NEG_S10_ACK_001()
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
            // Start_Service runs before the selection check and Stop_Service runs after it, so the
            // service is started and stopped even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The 34 passed here is the same number the class name carries.
                ObjComm.StartTestCase_V_1_3(34, CoilType.Custom_1_Coil, SectionID.PTx_CPx_NEG);
                // The ping is first disabled with No_Coil and then re-enabled with the custom
                // coil, so the capture begins from a fresh enable on that coil.
                ObjComm.Pol_UserInteractions(TestAction.DisableRunningTestPing, CoilType.No_Coil);
                ObjComm.Pol_UserInteractions(TestAction.EnableRunningTestPing, CoilType.Custom_1_Coil);
                // The current iFWmsupdateCount is passed in with the expected status from
                // AddStatusMsgs; the 10 and 180 are passed through unchanged.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the updated messages for later grading; a second run on the same object
                // appends a helper that ValidateTest does not read.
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
                // An empty list means nothing was captured, for example when the case was not
                // selected, so the parent is marked INCOMPLETE without grading.
                if (qIvalidationhelpers.Count > 0)
                {
                    // Sub-results are attached to the parent here; the parent's own TestResult is
                    // then passed back into UpdateTestResult.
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
                // The exception is logged and not rethrown, so the parent keeps whatever state it
                // had reached, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ReportModeFile_ExceptionDetails, testCase.TestId + " --> ValidateTest(): " + exc);
            }
            return passfailresult;
        }

        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool passfailresult = false;
            try
            {
                // Four sub-results numbered 2 to 5: the phase, the packet sequence, the packet
                // contents, and the response to the last packet.
                QiDataResultsModel.QITestResult qITest_Neg = new QiDataResultsModel.QITestResult("TD_8_3_34 : Verify Negotiation Phase", 2);
                QiDataResultsModel.QITestResult qITest_Ack_3 = new QiDataResultsModel.QITestResult("TD_8_3_34 : Verify Inserted Packet sequence", 3);
                QiDataResultsModel.QITestResult qITest_Ack_3_val = new QiDataResultsModel.QITestResult("TD_8_3_34 : Validate Inserted Packets ", 4);
                QiDataResultsModel.QITestResult qITest_End = new QiDataResultsModel.QITestResult("TD_8_3_34 : Verify Response of SRQ/en data packet", 5);

                // In the beta mode the same four checks are relabelled TD_8_3_40, with the same
                // numbers.
                if (QIHelper.QIAppmode == QIAppMode.TD_1_3_2_BETA)
                {
                    qITest_Neg = new QiDataResultsModel.QITestResult("TD_8_3_40 : Verify Negotiation Phase", 2);
                    qITest_Ack_3 = new QiDataResultsModel.QITestResult("TD_8_3_40 : Verify Inserted Packet sequence", 3);
                    qITest_Ack_3_val = new QiDataResultsModel.QITestResult("TD_8_3_40 : Validate Inserted Packets ", 4);
                    qITest_End = new QiDataResultsModel.QITestResult("TD_8_3_40 : Verify Response of SRQ/en data packet", 5);
                }

                QIPhaseControl qINegotiation = null;

                // The negotiation phase is chosen in order. If a Command phase exists, the
                // negotiation phase before its index is used; for example, with Negotiation at
                // index 1 and Command at index 2, index 2 is passed. Otherwise the lookup with the
                // trailing true is tried, and if that gives null, the same lookup without it is
                // used.
                var qICommandQIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Command);
                if (qICommandQIPhase != null)
                    qINegotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qICommandQIPhase.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQ_rp, 0, MsgDecodedEnum.TXON_Ack_Nack_S10, true) != null)
                    qINegotiation = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQ_rp, 0, MsgDecodedEnum.TXON_Ack_Nack_S10, true);
                else
                    qINegotiation = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQ_rp, 0, MsgDecodedEnum.TXON_Ack_Nack_S10);



                // With no negotiation phase, only the INCOMPLETE phase result is added, and
                // sub-results 3 to 5 never reach the parent.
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

                    List<MsgType> lstPktMessasgetypes = new List<MsgType> { MsgType.SRQ_counter_ping_ack, MsgType.SRQ_data_acknack, MsgType.SRQ_new_phone, MsgType.SRQ_Cpeak_Ack };
                    // The first packet must be an SRQ_rp with decode TXON_Ack_Nack_S10 and the
                    // value 3; its message type is checked again before the chain starts.
                    QIMsg_1st_SRQ = ObjComm.objhelper.GetExpectedQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 3);
                    if (QIMsg_1st_SRQ != null && QIMsg_1st_SRQ.msgType == MsgType.SRQ_rp)
                    {
                        // PASS is set once, here; a missing packet further on overwrites it with
                        // INCOMPLETE, so PASS survives only when all six are found.
                        qITest_Ack_3.UpdateTestResult(TestResult.PASS);
                        qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/fsk packet at {0}", StaticHelpers.FormatTime(QIMsg_1st_SRQ.dStartTime)));
                        // Validate this packet                        
                        ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_1st_SRQ, 3, -1, 0, 0);
                        // Ties the sequence result to the first packet's global index and start
                        // and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Ack_3, QIMsg_1st_SRQ.GlobalPktIndex, QIMsg_1st_SRQ.dStartTime, QIMsg_1st_SRQ.dStopTime);

                        // Handle to 2nd packet
                        QIMsg_2nd_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 1, QIMsg_1st_SRQ.iMsgInd);
                        if (QIMsg_2nd_SRQ != null)
                        {
                            qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/gp packet at {0}", StaticHelpers.FormatTime(QIMsg_2nd_SRQ.dStartTime)));
                            // Validate this packet
                            ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_2nd_SRQ, 1, -1, 10, -1);

                            // Handle to 3rd packet
                            QIMsg_3rd_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 5, QIMsg_2nd_SRQ.iMsgInd);
                            if (QIMsg_3rd_SRQ != null)
                            {
                                qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/rep packet at {0}", StaticHelpers.FormatTime(QIMsg_3rd_SRQ.dStartTime)));
                                // Validate this packet
                                ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_3rd_SRQ, 5, -1, 62, -1);

                                // Handle to 4th packet
                                QIMsg_4th_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 4, QIMsg_3rd_SRQ.iMsgInd);
                                if (QIMsg_4th_SRQ != null)
                                {
                                    qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/rp packet at {0}", StaticHelpers.FormatTime(QIMsg_4th_SRQ.dStartTime)));
                                    // Validate this packet
                                    ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_4th_SRQ, 4, -1, 10, -1);

                                    // Handle to 5th packet
                                    QIMsg_5th_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 2, QIMsg_4th_SRQ.iMsgInd);
                                    if (QIMsg_5th_SRQ != null)
                                    {
                                        // Only a description is recorded for the fifth packet; the
                                        // sixth lookup starts from its index.
                                        qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/rpr packet at {0}", StaticHelpers.FormatTime(QIMsg_5th_SRQ.dStartTime)));

                                        // Handle to 6th packet
                                        QIMsg_6th_SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qINegotiation.qIMsgs, MsgType.SRQ_rp, MsgDecodedEnum.TXON_Ack_Nack_S10, 0, QIMsg_5th_SRQ.iMsgInd);
                                        if (QIMsg_6th_SRQ != null)
                                        {
                                            qITest_Ack_3.UpdateTestDesc(string.Format("Tester sent SRQ/en packet at {0}", StaticHelpers.FormatTime(QIMsg_6th_SRQ.dStartTime)));
                                            // The phase description is set only when the whole
                                            // six-packet chain has been found.
                                            qITest_Neg.UpdateTestDesc(string.Format("Tester sent expected packet sequence ie, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/en"));
                                            // Validate this packet                        
                                            ObjComm.objhelper.VerifySpecificRequest(qITest_Ack_3_val, QIMsg_6th_SRQ, 0, 2, -1, -1);
                                        }
                                        else
                                        {
                                            // Each else branch names the first packet that is
                                            // missing; the packets after it are never searched.
                                            qITest_Ack_3.UpdateTestResult(TestResult.INCOMPLETE);
                                            qITest_Ack_3.UpdateTestDesc(string.Format("Tester unable to send SRQ/en, Verify the setup and rerun"));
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

                    // Both sequence results are added whatever depth the chain reached, so a
                    // partial chain still reports what was verified.
                    qITest.AddTest(qITest_Ack_3, true);
                    qITest.AddTest(qITest_Ack_3_val, true);

                    // The response is graded only when the sixth packet exists; otherwise the end
                    // check is INCOMPLETE.
                    if (QIMsg_6th_SRQ != null)
                    {
                        // The response is searched in all captured messages of the helper, not
                        // only in the negotiation phase.
                        QIMsg QIMsg_Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, QIMsg_6th_SRQ, MsgDecodedEnum.TX_OnAckTest_wafter_Rpeakmask_2128);
                        if (QIMsg_Response != null)
                        {
                            // Only SRQ_counter_ping_ack counts as a pass; any other response type
                            // fails, and the type found is written into the description.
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
                    }
                    else
                    {
                        qITest_End.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest_End.UpdateTestDesc(string.Format("Tester unable to send SRQ/en data packet with expected sequence."));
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
        /// Builds the expectation used while waiting in ExecuteTestcase: one element for an SRQ_rp
        /// decoded as TX_OnAckTest_wafter_Rpeakmask_2128, with the texts shown when it is received
        /// and while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsg = new List<StatusMessageElement>();
            StatusMessageElement msgadd = new StatusMessageElement(MsgType.SRQ_rp, false, 1, MsgDecodedEnum.TX_OnAckTest_wafter_Rpeakmask_2128);
            msgadd.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            msgadd.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            stsMsg.Add(msgadd);
            // The single element is wrapped in a StatusMessage; the false and the two 1 values are
            // passed through as written.
            StatusMessage m_stsMsg = new StatusMessage(stsMsg, 1);
            return m_stsMsg;
        }
    }
}
