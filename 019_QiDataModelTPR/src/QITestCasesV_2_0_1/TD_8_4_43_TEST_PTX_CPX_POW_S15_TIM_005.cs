/*
 * Drives one tester scenario and then grades the capture. ExecuteTestcase loops a
 * Data_Stream_Response packet on the tester, starts the scenario with a setup byte list ending in
 * CXNs_3waybusy_Bit3, waits through negotiation and FSK, and stores the capture as one
 * QIvalidationhelper. ValidateTest locates the power transfer phase and the negotiation phase
 * before it. It checks the inserted RENEGOTIATION__REQUEST and its reply, the arrival and spacing
 * of Data_Stream_Response packets, and the reply time of the first five. Each check is added as a
 * QITestResult to the case's result object, so testCase must be set and ExecuteTestcase must run
 * before ValidateTest.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Keeps the tester link, the case details and the capture list shared by the execute and
    /// validate steps.
    /// </summary>
    class TD_8_4_43_TEST_PTX_CPX_POW_S15_TIM_005 : iTestCase
    {
        /// <summary>
        /// Obtained in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject; all tester
        /// commands and message lookups use it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Null until testCase is assigned; both ExecuteTestcase and ValidateTest dereference it.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// One entry is appended per selected run; grading reads only the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        /// <summary>
        /// The empty capture list lets ValidateTest treat a zero count as a run with nothing
        /// captured.
        /// </summary>
        public TD_8_4_43_TEST_PTX_CPX_POW_S15_TIM_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// The capture reaches ValidateTest through qIvalidationhelpers, not through the returned
        /// value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Opened before the selection check and closed at the end in both cases, so an
            // unselected case still opens and closes the service.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                {
                    //dsrpackets
                    List<QiPacket> lstPackets = new List<QiPacket>();
                    // A single Data_Stream_Response-type packet with a fixed one-byte payload and
                    // no preamble, the only entry the tester loops.
                    QiPacket infdsrpacket = new QiPacket(3, 0x00, (byte)MsgType.Data_Stream_Response, 0x00);
                    infdsrpacket.payload = new List<byte>() { 0x33 };
                    infdsrpacket.PreambleCount = 0;
                    lstPackets.Add(infdsrpacket);
                    // Clears what an earlier case left before the loop is armed in TESTMODE with
                    // the timer on.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.TESTMODE, lstPackets);
                    List<byte> setupbyte = new List<byte>();
                    // Starts from the SS_Sensitivity decoding, then appends the value 3 and the
                    // CXNs_3waybusy_Bit3 code; the full list goes to StartTestCase_V_1_3.
                    setupbyte = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SS_Sensitivity, -1);
                    setupbyte.Add(3);
                    setupbyte.Add((byte)CXNsTest_V_1_3.CXNs_3waybusy_Bit3);
                    ObjComm.StartTestCase_V_1_3(42, CoilType.dualoperation, SectionID.par_10, true, setupByteList: setupbyte);
                    // Ping in negotiation is awaited on the transmitter before FSK starts on the
                    // dual-operation coil, the same order as the two elements in AddStatusMsgs.
                    ObjComm.Pol_UserInteractions(TestAction.WaituntilPinginNegotiation, CoilType.transmitter, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Startfsk, CoilType.dualoperation, true, true);
                    // Collects messages with the arguments 10 and 180, the current
                    // iFWmsupdateCount and the AddStatusMsgs prompts; Getupdatedmsgs then supplies
                    // them for the new helper.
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
            // With no capture, as after an unselected run, the case is set to FAIL with a rerun
            // hint and no sub-results.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded, however many runs appended entries.
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the result object already holds after the sub-results are
                // added.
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
        /// Checks are nested, so a failed step adds its own sub-result and skips those after it. An
        /// exception is logged with the test id and stops grading, leaving earlier sub-results in
        /// place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                // Sub-results use ids 1 to 4; id 3 is recreated per DSR packet later.
                QITestResult ptActive = new QITestResult("TD_8_4_43 : Verify Power Transfer Phase", 1);
                QITestResult extInfoPacket = new QITestResult("TD_8_4_43 : Verify DSR/Poll packet", 2);
                QITestResult rp2100response = new QITestResult("TD_8_4_43 : Verify T_Response of DSR/Poll packet", 3);
                QITestResult inserted_fsk = new QITestResult("TD_8_4_43 : Verify inserted SRQ/fsk data packet", 4);
                // If this phase is missing, ptActive is the only sub-result, as FAIL.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);
                if (qIPhase != null)
                {
                    ptActive.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ptActive);
                    // Looks for a negotiation phase before the power transfer phase's index,
                    // reading qIvalidationhelpers[0] instead of the parameter; called from
                    // ValidateTest() these are the same object.
                    QIPhaseControl negotiation = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase.index);
                    if (negotiation != null)
                    {
                        // Both lookups search the negotiation phase for RENEGOTIATION__REQUEST
                        // with the POWER_TRANSFER_SYNC decoding, differing only in the last
                        // argument, 2 here and 3 for the inserted packet, which is sought only if
                        // this one exists.
                        QIMsg fskrpr = ObjComm.objhelper.GetExpectedQIMessage(negotiation.qIMsgs, MsgType.RENEGOTIATION__REQUEST,MsgDecodedEnum.PARENT_4_5_15__POWER_TRANSFER_SYNC, 2);
                        if (fskrpr != null)
                        {
                            QIMsg inserted_FSKpkt = ObjComm.objhelper.GetExpectedQIMessage(negotiation.qIMsgs,MsgType.RENEGOTIATION__REQUEST,MsgDecodedEnum.PARENT_4_5_15__POWER_TRANSFER_SYNC, 3);
                            if (inserted_FSKpkt != null)
                            {
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(inserted_fsk, inserted_FSKpkt, 3, -1, 3, 0, 0);
                                QIMsg inFSK_Response = ObjComm.objhelper.GetQImessageResponse(negotiation.qIMsgs, inserted_FSKpkt, MsgDecodedEnum.CHILD_0_DATA_PACKET);
                                if (inFSK_Response != null)
                                {
                                    // Only a Configuration reply passes; the reply's type and
                                    // start time are described whether it passes or not.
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
                            // On every path past the negotiation lookup, inserted_fsk is added
                            // exactly once.
                            inserted_fsk.UpdateTestResult(TestResult.FAIL);
                            inserted_fsk.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(inserted_fsk);
                        }
                        // Searched in the power transfer phase, regardless of the inserted
                        // request's outcome.
                        QIMsg rp0 = ObjComm.objhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.Signal_Strength,MsgDecodedEnum.PARENT_24__TEST_SPECIFIC, 0);
                        QIMsg extInfo = ObjComm.objhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.Data_Stream_Response, MsgDecodedEnum.PARENT_38_INFORMATION_PACKET,51);
                        if (rp0 != null)
                        {
                            if (extInfo != null)
                            {
                                // Both limits are exclusive. Example: with rp0 at 10.0 the window
                                // is after 11.0 and before 15.0; 14.9 passes, 15.0 fails.
                                if (extInfo.dStartTime < rp0.dStartTime + 5 && extInfo.dStartTime > rp0.dStartTime + 1)
                                    extInfoPacket.UpdateTestResult(TestResult.PASS);
                                else
                                    extInfoPacket.UpdateTestResult(TestResult.FAIL);
                                extInfoPacket.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(extInfo.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(rp0.dStartTime + 1) + "~" + StaticHelpers.FormatTime(rp0.dStartTime + 5) + " ]");
                                // Ties the sub-result to the DSR packet's index and times, only
                                // when that packet was found.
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
                        // All Data_Stream_Response packets in the phase; the spacing check with
                        // 3000 and 2000 runs even when rp0 or extInfo was missing and writes into
                        // extInfoPacket before it is added.
                        List<QIMsg> extinfochk = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs,MsgType.Data_Stream_Response);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(extInfoPacket, extinfochk, 3000, 2000);
                        qITest.AddTest(extInfoPacket);
                        // Default protocol timing gives the t_Response_min and t_Response_max
                        // limits.
                        QIProtocolTimeParams time = new QIProtocolTimeParams();
                        // Under five packets gives one FAIL entry and no per-packet timing; above
                        // five, the extras are not timed.
                        if (extinfochk.Count >= 5)
                        {
                            Double timediff = 0;
                            for (int i = 0; i < 5; i++)
                            {
                                // Each packet gets a new result, so up to five id-3 entries are
                                // added; the earlier instance serves only the else branch.
                                rp2100response = new QITestResult("TD_8_4_43 : Verify T_Response of DSR/Poll packet", 3);
                                QIMsg DataResponse = ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, extinfochk[i], MsgDecodedEnum.CHILD_0_DATA_PACKET);
                                if (DataResponse != null)
                                {
                                    // Reply start minus packet end. Example: packet ends at 30.010
                                    // and reply starts at 30.016, so 0.006 is compared with both
                                    // limits inclusive.
                                    timediff = DataResponse.dStartTime - extinfochk[i].dStopTime;
                                    // Out of range is marked Blocked; a missing reply is marked
                                    // FAIL.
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
                        // With no negotiation phase only ptActive (PASS) and inserted_fsk (FAIL)
                        // are added, and the DSR checks are skipped.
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
        /// Supplies waitforvalidMsgs in ExecuteTestcase with two prompts, a PING__REQUEST element
        /// and a RENEGOTIATION__REQUEST element, each with text for seen and not seen.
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
