/*
 * Runs a renegotiation case in the power transfer phase and grades the capture it produces.
 * ExecuteTestcase starts the service, launches the tester with an event list, walks the operator
 * through two coil prompts, waits for the four-step status sequence from AddStatusMsgs, and stores
 * the capture as a QIvalidationhelper. ValidateTest passes the first stored helper to
 * ValidateSubTest. ValidateSubTest narrows the messages to the power transfer window, groups them
 * into renegotiation sequences and fills in up to four numbered sub-results. ValidateTest depends
 * on ExecuteTestcase having run first, because the helper list is all they share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case derived from TCExecutionAbstract; it keeps no fields and relies on the inherited
    /// ObjComm, testCase and qIvalidationhelpers members.
    /// </summary>
    class TEST_PTX_CPX_RNG_S11_RNG_004 : TCExecutionAbstract
    {
        /// <summary>
        /// This function will execute the Unit/Test case using the Event coriol.
        /// Execution steps
        /// #1.  Place the BSUT Device in last testable coil
        /// #2.  Tester will initiate the test case
        /// #3.  Wait for test case completion else timeout after fixed time duration
        /// #4.  Execute Post Execution steps if any
        /// #5.  Stop any service process which has been explicitly started in this function
        /// #6.  Status Captured
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool RetVal = false;
            // Starting the service before the selection check, and stopping it after, keeps
            // Start_Service and Stop_Service paired even when the case is not selected.
            this.ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstEventValues = new List<byte>();
                // The decoded enum bytes replace the empty list from the previous line and form
                // the prefix of the event list.
                lstEventValues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RenegotiationErrorHandlingInPTrnMgmtMdte, -1);
                // Two more bytes follow the decoded prefix, and the full list is handed to
                // StartTestCase_V_1_3.
                lstEventValues.Add(5); lstEventValues.Add(62);
                CoilType coilType = CoilType.HPP_Coil;
                // Launches the tester in the power transfer section on the HPP coil; coilType is
                // reused for the last-coil prompt and for the stored helper.
                ObjComm.StartTestCase_V_1_3(50, coilType, SectionID.Power_Transfer_Phase,
                   true, true, lstEventValues, false, -1, true, 0, false, false, -1);

                // The operator places the device on a general coil first and only afterwards moves
                // it to the last testable coil of coilType.
                ObjComm.Pol_UserInteractions(TestAction.PLACEBSUTONCOLI, CoilType.General_Coil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.LASTTESTABLECOIL, coilType, true, true, false);

                // Waits for the captured messages to follow the status sequence from
                // AddStatusMsgs, with the wait arguments given here.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored as a TC_NORMAL helper; only the helper at index 0 is
                // graded later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC_NORMAL, coilType));
            }
            this.ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return RetVal;
        }
        public override bool ValidateTest()
        {
            bool RetVal = false;
            // No stored helper means nothing was captured, for example when the case was not
            // selected, and the overall result is set to Indeterminate.
            if (qIvalidationhelpers.Count > 0)
            { 
                // Sub-results go onto the case's own result object; the method returns what
                // ValidateSubTest returns.
                RetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results are in, the existing overall result is passed back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Indeterminate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return RetVal;
        }

        /// <summary>
        /// Validation steps:
        /// 1. Verify that during the power transfer phase, if the tester sends back to back SRQ/en with size 2 one after 
        /// another for 5 times and SHALL respond with ACK or ATN IN response for the first data received.
        /// 2. Verify that during the power transfer phase, if the tester sends back to back SRQ/en with size 2 one after 
        /// another for 5 times 4 times tester SHALL respond with NAK in response for the  inserted SRQ/en data packet.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool RetVal = false;
            try
            {
                // Sub-results 1 to 4 cover: power transfer reached, reply to the first inserted
                // packet, sequence and ACK count, and NAK count for the later sequences. Which of
                // them reach qITest depends on the branch taken below.
                QITestResult TC_Execution_Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);                
                QITestResult Validate_OddResponse_tstr_sends_Req = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify response for 1st inserted SRQ/en data packet", 2);
                QITestResult Validate_SequenceNego_SRQ_SRQEn = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Sequence of packets", 3);
                QITestResult Validate_Response_SRQ_en = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the response of SRQ/en from sequences", 4);              
                double dPowerTransfer_StartTime = 0;
                // A null phase here skips every check; only sub-result 1 is then reported, as
                // Indeterminate.
                QIPhaseControl qIPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (qIPhase_PT != null)
                {
                    // ADD_QIMSGS_FROM_ATTACHED GROUPS, DONOT MOVE THE BELOW STATEMENT
                    // Changed for V_1_3
                    List<QIMsg> qIMsgsUnderPT = null;
                    // The Disabled phase is searched from the power transfer phase's index onward
                    // and, when found, bounds the window.
                    QIPhaseControl qIPhase_D = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Disabled, qIPhase_PT.index);
                    // Messages are kept from the power transfer phase's first message up to the
                    // Disabled phase's first message, both inclusive, or to the end of the capture
                    // when no Disabled phase exists. First() throws on an empty phase, which ends
                    // in the catch below.
                    if (qIPhase_D != null)
                        qIMsgsUnderPT = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime <= qIPhase_D.qIMsgs.First().dStartTime);
                    else
                        qIMsgsUnderPT = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime);

                    // Because the parameter is out, the helper assigns qIMsgsUnderPT, and all
                    // later checks use the list it writes, not the time-window list built above.
                    ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out qIMsgsUnderPT);
                    // Reaching this point is enough for sub-result 1 to pass; no sequence has been
                    // checked yet.
                    TC_Execution_Result.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TC_Execution_Result);
                    #region Verify the Sequence

                    List<List<QIMsg>> lstSeqRnge = new List<List<QIMsg>>(); // Variable to hold Range observations
                    List<MsgType> lstReqMsgType = new List<MsgType>() { MsgType.Renegotiate, MsgType.Specific_Request, MsgType.Specific_Request }; // Variable to hold linear msg sequences                   
                    List<MsgType> lstResponse_SRQ_en = new List<MsgType>();
                    QIMsg qiresponse_NEGO = null, qiresponse_SRQ_rp = null, qiresponse_SRQ_en = null;

                    List<QIMsg> qiresponseList = new List<QIMsg>();
                    List<QIMsg> qishutdownList = new List<QIMsg>();

                    // The helper groups the messages into renegotiation sequences, one inner list
                    // each.
                    List<List<QIMsg>> lstqimsgsaccordingSequence = ObjComm.objhelper.GetRenegotiateSequence(qIMsgsUnderPT);

                    // Filter the messages
                    lstqimsgsaccordingSequence = lstqimsgsaccordingSequence.Where(seq => seq.Any(msg => msg.msgType == MsgType.Specific_Request && msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.SRQ_req && el.ParamValue == 0x3e))).ToList();


                    // Only sequences with a Specific_Request decoded as SRQ_req with value 0x3e
                    // survive the filter above, the packet AddStatusMsgs expects in step 3; more
                    // than four means five or more survived.
                    if (lstqimsgsaccordingSequence.Count > 4)
                    {
                        // Provisional PASS: the ACK count below overwrites it, or the
                        // Indeterminate branch sets it directly.
                        Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.PASS);
                        Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("Tester sent NEGO - SRQ/rep - SRQ/en sequence for 5 times.");

                        List<List<QIMsg>> lstqimgToRange = new List<List<QIMsg>>();
                        List<QIMsg> lstqimgs = new List<QIMsg>();

                        // Each filtered sequence that contains an End Negotiation message yields
                        // one range, beginning with that message.
                        for (int i = 0; i < lstqimsgsaccordingSequence.Count; i++)
                        {
                            // Matching relies on the description text; a sequence without it
                            // contributes no range.
                            QIMsg qimChk = lstqimsgsaccordingSequence[i].Find(x => x.MsgDesc.Contains("End Negotiation"));
                            if (qimChk != null)
                            {
                                lstqimgs.Add(qimChk);
                                // The helper's result for this End Negotiation joins the range
                                // only when its category is ATN, so every range has one or two
                                // messages.
                                QIMsg qimresponse = ObjComm.objhelper.GetImmediateQImsg(lstqimsgsaccordingSequence[i], qimChk, false, MsgDecodedEnum.NONE);
                                if (qimresponse != null)
                                    if (qimresponse.msgCategory == MsgCategory.ATN)
                                        lstqimgs.Add(qimresponse);
                                // Allocating a new list after each add keeps ranges separate;
                                // skipped sequences can leave fewer ranges than filtered
                                // sequences.
                                lstqimgToRange.Add(lstqimgs);
                                lstqimgs = new List<QIMsg>();
                            }
                        }
                        // Below five ranges, sub-results 2, 3 and 4 are marked Indeterminate; 3 is
                        // set directly, as its PASS above was provisional.
                        if (lstqimgToRange.Count > 4)
                        {
                            // Sub-result 2 uses only the first range: its second element is the
                            // reply to the first inserted packet and must be ACK or ATN, and a
                            // range with no second element fails.
                            if (lstqimgToRange[0].Count > 1)
                            {
                                if (lstqimgToRange[0][1].msgType == MsgType.ACK || lstqimgToRange[0][1].msgType == MsgType.ATN)
                                    Validate_OddResponse_tstr_sends_Req.UpdateTestResult(TestResult.PASS);
                                else
                                    Validate_OddResponse_tstr_sends_Req.UpdateTestResult(TestResult.FAIL);
                                Validate_OddResponse_tstr_sends_Req.UpdateTestDesc(string.Format("Logged Response for  1st inserted SRQ/en is {0}", lstqimgToRange[0][1].msgType));
                            }
                            else { Validate_OddResponse_tstr_sends_Req.UpdateTestResult(TestResult.FAIL); Validate_OddResponse_tstr_sends_Req.UpdateTestDesc("No response for 1st inserted SRQ/en data packet"); }

                            // ACK and ATN types are tallied over all ranges, including the first.
                            // Example: ranges with replies ATN, NAK, NAK, NAK, NAK give iAckCnt =
                            // 1, as long as the End Negotiation messages are neither type.
                            int iAckCnt = 0;
                            for (int i = 0; i < lstqimgToRange.Count; i++)
                            {
                                for (int j = 0; j < lstqimgToRange[i].Count; j++)
                                {

                                    if (lstqimgToRange[i][j].msgType == MsgType.ACK || lstqimgToRange[i][j].msgType == MsgType.ATN)
                                        iAckCnt += 1;
                                }
                            }
                            // Sub-result 3 passes only when the tally is exactly one; zero fails,
                            // and so does two or more.
                            if (iAckCnt > 1) { Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.FAIL); Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("Tester seen more then 1 ACK response"); }
                            else if (iAckCnt == 0) { Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.FAIL); Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("No ACK Response is observed"); }
                            else { Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.PASS); Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc(string.Format("Tester seen {0} ACK response", iAckCnt)); }

                            // NAK counting starts at the second range because the first reply is
                            // expected to be ACK or ATN. With the example above iNackCnt = 4 and
                            // the check passes; three NAKs would fail it.
                            int iNackCnt = 0;
                            for (int i = 1; i < lstqimgToRange.Count; i++)
                            {
                                for (int j = 0; j < lstqimgToRange[i].Count; j++)
                                {
                                    if (lstqimgToRange[i][j].msgType == MsgType.NAK)
                                        iNackCnt += 1;
                                }
                            }
                            // Four is a floor, and extra ranges past the fifth add to the count,
                            // so more than four NAKs also pass.
                            if (iNackCnt < 4) { Validate_Response_SRQ_en.UpdateTestResult(TestResult.FAIL); Validate_Response_SRQ_en.UpdateTestDesc("Tester seen less than 4 NAK responses"); }
                            else { Validate_Response_SRQ_en.UpdateTestResult(TestResult.PASS); Validate_Response_SRQ_en.UpdateTestDesc(string.Format("Tester seen upto {0} NAK responses", iNackCnt)); }
                        }
                        else
                        {
                            Validate_OddResponse_tstr_sends_Req.UpdateTestResult(TestResult.Indeterminate);
                            Validate_OddResponse_tstr_sends_Req.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                            Validate_SequenceNego_SRQ_SRQEn.TestResult = TestResult.Indeterminate;
                            Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                            Validate_Response_SRQ_en.UpdateTestResult(TestResult.Indeterminate);
                            Validate_Response_SRQ_en.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                        }
                        // Sub-results 2 and 4 reach qITest only in this branch; they are absent
                        // when fewer than five sequences matched.
                        qITest.AddTest(Validate_OddResponse_tstr_sends_Req); qITest.AddTest(Validate_Response_SRQ_en);
                    }
                    else
                    {
                        // With fewer than five matching sequences, the count of every Renegotiate
                        // message in the window chooses between FAIL and Indeterminate for
                        // sub-result 3.
                        List<QIMsg> tempNego = qIMsgsUnderPT.FindAll(x => x.msgType == MsgType.Renegotiate);

                        // Five or more renegotiations that still did not form five matching
                        // sequences are a FAIL; fewer means the pattern did not run often enough,
                        // giving Indeterminate.
                        if (tempNego.Count >  4)
                        {
                            Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.FAIL);
                            Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.");
                        }
                        else
                        {
                            Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.Indeterminate);
                            Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("Tester failed to send NEGO - SRQ/rep - SRQ/en sequence for 5 times.");
                        }
                    }
                    #endregion
                    // Whenever the power transfer phase was found, sub-result 3 is added here.
                    qITest.AddTest(Validate_SequenceNego_SRQ_SRQEn);
                }
                else
                {
                  // Missing power transfer phase: sub-result 1 alone is reported, as
                  // Indeterminate.
                  TC_Execution_Result.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                    TC_Execution_Result.UpdateTestResult(TestResult.Indeterminate);
                    qITest.AddTest(TC_Execution_Result);
                }
            }
            catch (Exception Err)
            {
                // Exceptions are logged and not rethrown; sub-results added before the failure
                // remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + Err);
            }
            return RetVal;
        }

        /// <summary>
        /// Define Order of Phases as per Test case : Single part of multiple StatusMsgs
        /// In here , PhaseType is not Required. Phases order followed will be same as added as StatusMsgs
        /// </summary>
        /// <returns>StatusMessage</returns>        
        public StatusMessage AddStatusMsgs()
        {
            // The four elements are numbered 1 to 4 in their required order, each with the texts
            // shown when its step is or is not yet seen.
            List<StatusMessageElement> lstEssentialEvents = new List<StatusMessageElement>();

            StatusMessageElement smel = new StatusMessageElement(MsgType.SSID, false, 1);
            smel.strReceivedExpData = "Tester establishes Communication with BSUT.";
            smel.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstEssentialEvents.Add(smel);

            StatusMessageElement smel1 = new StatusMessageElement(MsgType.Renegotiate, false, 2);
            smel1.strReceivedExpData = "Tester sent NEGO data packet.";
            smel1.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            lstEssentialEvents.Add(smel1);

            // Has to match the filter in ValidateSubTest, which also looks for a Specific_Request
            // decoded as SRQ_req with value 0x3e.
            StatusMessageElement smel2 = new StatusMessageElement(MsgType.Specific_Request, false, 3, MsgDecodedEnum.SRQ_req, 0x3e);
            smel2.strReceivedExpData = "Tester sent SRQ/rep data packet.";
            smel2.strNotreceivedExpData = "Tester yet to send SRQ/rep data packet, please adjust the coil!";
            lstEssentialEvents.Add(smel2);

            // The closing step is a Specific_Request decoded as SRQ_en with value 1.
            StatusMessageElement smel3 = new StatusMessageElement(MsgType.Specific_Request, false, 4, MsgDecodedEnum.SRQ_en, 1);
            smel3.strReceivedExpData = "Tester sent SRQ/en data packet.";
            smel3.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            lstEssentialEvents.Add(smel3);
            // The count passed as 4 equals the number of elements added above.
            return new StatusMessage(lstEssentialEvents, 4);

        }

        /// <summary>
        /// Always throws NotSupportedException; this case provides no pre-execution check.
        /// </summary>
        public override void PreExecutionCheck()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws NotSupportedException; this case provides no pre-validation check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            throw new NotSupportedException();
        }
    }
}
