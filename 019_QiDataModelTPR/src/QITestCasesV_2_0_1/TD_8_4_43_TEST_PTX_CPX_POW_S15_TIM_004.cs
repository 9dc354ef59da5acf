/*
 * Drives one tester scenario and then grades what was captured. ExecuteTestcase sets the tester to
 * loop a Data_Stream_Response packet, starts the scenario with a setup byte list, waits through
 * the negotiation and FSK steps, and stores the capture as one QIvalidationhelper. ValidateTest
 * then finds the power transfer phase and the negotiation phase before it. It checks the inserted
 * RENEGOTIATION__REQUEST and its reply, when Data_Stream_Response packets appear, and how fast
 * each of the first five is answered. Each check becomes a QITestResult added to the case's result
 * object, so testCase must be set and ExecuteTestcase must run first.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Holds the tester link, the case details and the capture list that the execute and validate
    /// steps share.
    /// </summary>
    class TD_8_4_43_TEST_PTX_CPX_POW_S15_TIM_004 : iTestCase
    {
        /// <summary>
        /// Taken from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor; every tester
        /// command and message lookup below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Null until assigned through testCase; both ExecuteTestcase and ValidateTest dereference
        /// it, so it must be set before either runs.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one entry per selected run; grading only ever reads the first
        /// entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// Starts with an empty capture list so ValidateTest can spot a run that captured nothing
        /// by its zero count.
        /// </summary>
        public TD_8_4_43_TEST_PTX_CPX_POW_S15_TIM_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// The capture is handed on through qIvalidationhelpers rather than through the returned
        /// value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;
            // The service is opened before the selection check and closed at the end either way,
            // so an unselected case opens and closes it but captures nothing.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                {
                    //dsrpackets
                    List<QiPacket> lstPackets = new List<QiPacket>();
                    // One packet of the Data_Stream_Response type with a fixed one-byte payload
                    // and no preamble; it is the only entry in the list the tester loops.
                    QiPacket infdsrpacket = new QiPacket(3, 0x00, (byte)MsgType.Data_Stream_Response, 0x00);
                    infdsrpacket.payload = new List<byte>() { 0x33 };
                    infdsrpacket.PreambleCount = 0;
                    lstPackets.Add(infdsrpacket);
                    // Clears state left by an earlier case before the new loop is armed in
                    // TESTMODE with the timer on.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.TESTMODE, lstPackets);
                    List<byte> setupbyte = new List<byte>();
                    // The setup list starts from the SS_Sensitivity decoding, then gets the value
                    // 3 and the CXNs_3waybusy_Bit2 code appended; StartTestCase_V_1_3 receives the
                    // whole list.
                    setupbyte = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SS_Sensitivity, -1);
                    setupbyte.Add(3);
                    setupbyte.Add((byte)CXNsTest_V_1_3.CXNs_3waybusy_Bit2);
                    ObjComm.StartTestCase_V_1_3(42, CoilType.dualoperation, SectionID.par_10, true, setupByteList: setupbyte);
                    // Ping in negotiation is awaited on the transmitter side before FSK starts on
                    // the dual-operation coil; AddStatusMsgs likewise lists a PING__REQUEST
                    // element before a RENEGOTIATION__REQUEST one.
                    ObjComm.Pol_UserInteractions(TestAction.WaituntilPinginNegotiation, CoilType.transmitter, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Startfsk, CoilType.dualoperation, true, true);
                    // Waits for messages with the arguments 10 and 180, the current
                    // iFWmsupdateCount and the prompts from AddStatusMsgs; what was gathered is
                    // then read by Getupdatedmsgs and wrapped in a new helper.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));

                }
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            // An empty list, as after an unselected run, is graded FAIL with a rerun hint and no
            // sub-results.
            if(qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded, even if several runs have appended entries.
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result already held by the result object once the sub-results are
                // in.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }
        /// <summary>
        /// Checks are nested, so an early miss adds only the sub-result of the failing step and
        /// skips the rest. Any exception is logged with the test id and ends grading, keeping
        /// sub-results already added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                // Four sub-results with ids 1 to 4; the id 3 result is rebuilt per packet further
                // down.
                QITestResult ptActive = new QITestResult("TD_8_4_43 : Verify Power Transfer Phase", 1);
                QITestResult extInfoPacket = new QITestResult("TD_8_4_43 : Verify DSR/Poll packet", 2);
                QITestResult rp2100response = new QITestResult("TD_8_4_43 : Verify T_Response of DSR/Poll packet", 3);
                QITestResult inserted_fsk = new QITestResult("TD_8_4_43 : Verify inserted SRQ/fsk data packet", 4);
                // With no power transfer phase, only ptActive is added, as FAIL.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);
                if (qIPhase != null)
                {
                    ptActive.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ptActive);
                    // Looks for a negotiation phase before the power transfer phase's index. It
                    // reads qIvalidationhelpers[0] rather than the parameter; when called from
                    // ValidateTest() both are the same object.
                    QIPhaseControl negotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase.index);
                    if (negotiation != null)
                    {
                        // Both lookups search the negotiation phase for RENEGOTIATION__REQUEST
                        // with the POWER_TRANSFER_SYNC decoding and differ only in the last
                        // argument, 2 here and 3 for the inserted packet; the inserted one is
                        // sought only when this one is found.
                        QIMsg fskrpr = ObjComm.objhelper.GetExpectedQIMessage(negotiation.qIMsgs, MsgType.RENEGOTIATION__REQUEST,MsgDecodedEnum.PARENT_4_5_15__POWER_TRANSFER_SYNC, 2);
                        if (fskrpr != null)
                        {
                            QIMsg inserted_FSKpkt = ObjComm.objhelper.GetExpectedQIMessage(negotiation.qIMsgs, MsgType.RENEGOTIATION__REQUEST,MsgDecodedEnum.PARENT_4_5_15__POWER_TRANSFER_SYNC, 3);
                            if (inserted_FSKpkt != null)
                            {
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(inserted_fsk, inserted_FSKpkt, 3, -1, 2, 0, 0);
                                QIMsg inFSK_Response = ObjComm.objhelper.GetQImessageResponse(negotiation.qIMsgs, inserted_FSKpkt, MsgDecodedEnum.CHILD_0_DATA_PACKET);
                                if (inFSK_Response != null)
                                {
                                    // The reply passes only as a Configuration message; its type
                                    // and start time go into the description either way.
                                    if (inFSK_Response.msgType == MsgType.Configuration)
                                        inserted_fsk.UpdateTestResult(TestResult.PASS);
                                    else
                                        inserted_fsk.UpdateTestResult(TestResult.FAIL);
                                    inserted_fsk.UpdateTestDesc(String.Format("Received {0} response for SRQ/fsk packet at {1}", inFSK_Response.msgType, StaticHelpers.FormatTime(inFSK_Response.dStartTime)));
                                    
                                }
                                else
                                {
                                    inserted_fsk.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    inserted_fsk.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(inserted_fsk);
                            }
                            else
                            {
                                inserted_fsk.UpdateTestResult(TestResult.FAIL);
                                inserted_fsk.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(inserted_fsk);
                            }
                        }
                        else
                        {
                            // Every path past the negotiation lookup adds inserted_fsk exactly
                            // once, as PASS or FAIL.
                            inserted_fsk.UpdateTestResult(TestResult.FAIL);
                            inserted_fsk.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(inserted_fsk);
                        }
                        // These lookups run in the power transfer phase whether or not the
                        // inserted request was found.
                        QIMsg rp0 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.Signal_Strength,MsgDecodedEnum.PARENT_24__TEST_SPECIFIC,0);
                        QIMsg extInfo = ObjComm.objhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.Data_Stream_Response, MsgDecodedEnum.PARENT_38_INFORMATION_PACKET,51);
                        if (rp0 != null)
                        {
                            if (extInfo!= null)
                            {
                                // Both limits are exclusive. Example: rp0 starts at 10.0, so the
                                // DSR packet must start after 11.0 and before 15.0; 12.3 passes,
                                // while exactly 11.0 or 15.0 fails.
                                if(extInfo.dStartTime < rp0.dStartTime+5 && extInfo.dStartTime > rp0.dStartTime+1)
                                    extInfoPacket.UpdateTestResult(TestResult.PASS);
                                else
                                    extInfoPacket.UpdateTestResult(TestResult.FAIL);
                                extInfoPacket.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(extInfo.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(rp0.dStartTime + 1) + "~" + StaticHelpers.FormatTime(rp0.dStartTime + 5) + " ]");
                                // Links the sub-result to the DSR packet's index and times; done
                                // only when that packet was found.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(extInfoPacket, extInfo.GlobalPktIndex, extInfo.dStartTime, extInfo.dStopTime);
                            }
                            else
                            {
                                extInfoPacket.UpdateTestResult(TestResult.FAIL);
                                extInfoPacket.UpdateTestDesc("Tester unable to send DSR/Poll data packet .");
                            }
                        }
                        else
                        {
                            extInfoPacket.UpdateTestResult(TestResult.FAIL);
                            extInfoPacket.UpdateTestDesc("Tester unable to send RP/0 data packet .");
                        }
                        // Every Data_Stream_Response in the phase; the spacing check with 3000 and
                        // 2000 runs on this list even when rp0 or extInfo was missing, and writes
                        // into the same sub-result before it is added.
                        List<QIMsg> extinfochk = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.Data_Stream_Response);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(extInfoPacket, extinfochk, 3000, 2000);
                        qITest.AddTest(extInfoPacket);
                        // Default protocol timing supplies the t_Response_min and t_Response_max
                        // limits used below.
                        QIProtocolTimeParams time = new QIProtocolTimeParams();
                        // Fewer than five DSR packets gives one FAIL entry and no per-packet
                        // timing; beyond five, only the first five are timed.
                        if (extinfochk.Count >= 5)
                        {
                            Double timediff = 0;
                            for (int i = 0; i < 5; i++)
                            {
                                // A fresh result per packet, so up to five entries with id 3 are
                                // added; the one created above is used only by the else branch.
                                rp2100response = new QITestResult("TD_8_4_43 : Verify T_Response of DSR/Poll packet", 3);
                                QIMsg DataResponse = ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, extinfochk[i], MsgDecodedEnum.CHILD_0_DATA_PACKET);
                                if (DataResponse != null)
                                {
                                    // Measured from the end of the DSR packet to the start of its
                                    // reply. Example: the packet stops at 20.000 and the reply
                                    // starts at 20.004, giving 0.004, which passes only if it lies
                                    // within both limits inclusive.
                                    timediff = DataResponse.dStartTime - extinfochk[i].dStopTime;
                                    // An out-of-range time is marked Blocked, while a missing
                                    // reply is marked FAIL.
                                    if (timediff <= time.t_Response_max && timediff >= time.t_Response_min)
                                        rp2100response.UpdateTestResult(TestResult.PASS);
                                    else
                                        rp2100response.UpdateTestResult(TestResult.Blocked);
                                    rp2100response.UpdateTestDesc("Measured T_response for DSR/poll packet is " + StaticHelpers.FormatTime(timediff) + " at " + StaticHelpers.FormatTime(extinfochk[i].dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(rp2100response, DataResponse.GlobalPktIndex, DataResponse.dStartTime, DataResponse.dStopTime);
                                }
                                else
                                {
                                    rp2100response.UpdateTestResult(TestResult.FAIL);
                                    rp2100response.UpdateTestDesc("No response is generated for DSR/Poll data packet at " + StaticHelpers.FormatTime(extinfochk[i].dStartTime));
                                }
                                qITest.AddTest(rp2100response);
                            }
                        }
                        else
                        {
                            rp2100response.UpdateTestResult(TestResult.FAIL);
                            rp2100response.UpdateTestDesc("Tester failed to send atleast 5 DSR/Poll data packets");
                            qITest.AddTest(rp2100response);
                        }                        
                    }
                    else
                    {
                        // Without a negotiation phase only ptActive (PASS) and inserted_fsk (FAIL)
                        // are added, and no DSR checks run.
                        inserted_fsk.UpdateTestResult(TestResult.FAIL);
                        inserted_fsk.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(inserted_fsk);
                    }
                }
                else
                {
                    ptActive.UpdateTestResult(TestResult.FAIL);
                    ptActive.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(ptActive);
                }
            }

            catch (System.Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex); }
            return status;
        }
        /// <summary>
        /// Builds the prompts that waitforvalidMsgs uses in ExecuteTestcase: one element for a
        /// PING__REQUEST and one for a RENEGOTIATION__REQUEST, each with text for when it is and is
        /// not seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> AdlStatus = new List<StatusMessageElement>();
            StatusMessageElement sme = new StatusMessageElement(MsgType.PING__REQUEST, false, 1, MsgDecodedEnum.CHILD_0_DATA_PACKET);
            sme.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            sme.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";            
            AdlStatus.Add(sme);
            StatusMessageElement sme1 = new StatusMessageElement(MsgType.RENEGOTIATION__REQUEST, false, 2, MsgDecodedEnum.CHILD_0_DATA_PACKET);
            sme1.strReceivedExpData = "Tester sent SRQ data packet.";
            sme1.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            AdlStatus.Add(sme1);
            return new StatusMessage(AdlStatus, 2);
        }
    }
}
