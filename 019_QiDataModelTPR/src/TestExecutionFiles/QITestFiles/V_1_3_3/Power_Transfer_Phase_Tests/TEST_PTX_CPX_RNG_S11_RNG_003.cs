/*
 * Runs one renegotiation case in the power transfer phase and then grades the messages it
 * captured. ExecuteTestcase starts the service, starts the tester with an event list, prompts the
 * operator to move the device, waits for the status sequence that AddStatusMsgs defines, and
 * stores the capture in a QIvalidationhelper. ValidateTest takes the first stored helper and hands
 * it to ValidateSubTest. ValidateSubTest cuts out the power transfer window, groups it into
 * renegotiation sequences and records up to four numbered sub-results. ExecuteTestcase must run
 * before ValidateTest, since the helper list is the only state they share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case built on TCExecutionAbstract; it declares no fields and works through the
    /// inherited ObjComm, testCase and qIvalidationhelpers members.
    /// </summary>
    class TEST_PTX_CPX_RNG_S11_RNG_003 : TCExecutionAbstract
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
            // The service is started before the selection check and stopped after it, so
            // Start_Service and Stop_Service pair up even when the case is not selected and
            // nothing is captured.
            this.ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstEventValues = new List<byte>();
                // The decoded enum bytes become the start of the event list; this assignment
                // replaces the empty list created on the line above.
                lstEventValues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RenegotiationErrorHandlingInPTrnMgmtMdte, -1);
                // Two more bytes are appended after the decoded prefix, and the whole list is
                // handed to StartTestCase_V_1_3.
                lstEventValues.Add(4); lstEventValues.Add(11);
                CoilType coilType = CoilType.HPP_Coil;
                // Starts the tester in the power transfer section on the HPP coil; the same
                // coilType is later used for the last-coil prompt and for the stored helper, so
                // the three stay consistent.
                ObjComm.StartTestCase_V_1_3(50, coilType, SectionID.Power_Transfer_Phase,
                   true, true, lstEventValues, false, -1, true, 0, false, false, -1);

                // The operator is first asked to place the device on a general coil and only
                // afterwards to move it to the last testable coil of coilType; the prompts run in
                // this order.
                ObjComm.Pol_UserInteractions(TestAction.PLACEBSUTONCOLI, CoilType.General_Coil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.LASTTESTABLECOIL, coilType, true, true, false);

                // Waits for the captured messages to follow the four-step status sequence built by
                // AddStatusMsgs, with the wait arguments given here.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Whatever the capture holds is stored as a TC_NORMAL helper; ValidateTest grades
                // only the helper at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC_NORMAL, coilType));
            }
            this.ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return RetVal;
        }
        public override bool ValidateTest()
        {
            bool RetVal = false;
            // An empty helper list means ExecuteTestcase captured nothing, for example because the
            // case was not selected; the overall result then becomes Indeterminate.
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are added to the case's own result object, and the value returned
                // here is whatever ValidateSubTest returns.
                RetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The overall result already on the object is passed back through UpdateTestResult
                // once the sub-results have been added.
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
                // The four sub-results are numbered 1 to 4: power transfer reached, reply to the
                // first inserted packet, sequence and ACK count, and NAK count for later
                // sequences. Each is added to qITest only on the paths noted below.
                QITestResult TC_Execution_Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);                
                QITestResult Validate_OddResponse_tstr_sends_Req = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify response for 1st inserted SRQ/en data packet", 2);
                QITestResult Validate_SequenceNego_SRQ_SRQEn = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Sequence of packets", 3);
                QITestResult Validate_Response_SRQ_en = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the response of SRQ/en from sequences", 4);              
                double dPowerTransfer_StartTime = 0;
                // Looks up the power transfer phase among the phases the helper recorded; a null
                // result skips every check and reports only sub-result 1, as Indeterminate.
                QIPhaseControl qIPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (qIPhase_PT != null)
                {
                    // ADD_QIMSGS_FROM_ATTACHED GROUPS, DONOT MOVE THE BELOW STATEMENT
                    // Changed for V_1_3
                    List<QIMsg> qIMsgsUnderPT = null;
                    // Searches for a Disabled phase starting from the power transfer phase's
                    // index; when one is found it closes the time window.
                    QIPhaseControl qIPhase_D = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Disabled, qIPhase_PT.index);
                    // The window runs from the first message of the power transfer phase to the
                    // first message of the Disabled phase, inclusive at both ends; with no
                    // Disabled phase it runs to the end of the capture. First() throws on a phase
                    // with no messages, and the catch below then logs it.
                    if (qIPhase_D != null)
                        qIMsgsUnderPT = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime <= qIPhase_D.qIMsgs.First().dStartTime);
                    else
                        qIMsgsUnderPT = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime);

                    // The argument is declared out, so the helper assigns qIMsgsUnderPT, and the
                    // sequences below are built from the list it writes rather than from the
                    // time-window list above.
                    ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out qIMsgsUnderPT);
                    // Sub-result 1 passes as soon as the power transfer phase exists, before any
                    // sequence is examined.
                    TC_Execution_Result.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TC_Execution_Result);
                    #region Verify the Sequence

                    List<List<QIMsg>> lstSeqRnge = new List<List<QIMsg>>(); // Variable to hold Range observations
                    List<MsgType> lstReqMsgType = new List<MsgType>() { MsgType.Renegotiate, MsgType.Specific_Request, MsgType.Specific_Request }; // Variable to hold linear msg sequences                   
                    List<MsgType> lstResponse_SRQ_en = new List<MsgType>();
                    QIMsg qiresponse_NEGO = null, qiresponse_SRQ_rp = null, qiresponse_SRQ_en = null;

                    List<QIMsg> qiresponseList = new List<QIMsg>();
                    List<QIMsg> qishutdownList = new List<QIMsg>();

                    // Splits the message list into renegotiation sequences, one inner list per
                    // sequence as the helper groups them.
                    List<List<QIMsg>> lstqimsgsaccordingSequence = ObjComm.objhelper.GetRenegotiateSequence(qIMsgsUnderPT);

                    // Filter the messages
                    lstqimsgsaccordingSequence = lstqimsgsaccordingSequence.Where(seq => seq.Any(msg => msg.msgType == MsgType.Specific_Request && msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.SRQ_rep && el.ParamValue == 0x0b))).ToList();


                    // The filter above keeps only sequences containing a Specific_Request whose
                    // element decodes as SRQ_rep with value 0x0b, the same packet AddStatusMsgs
                    // waits for in step 3. A count above four means at least five such sequences.
                    if (lstqimsgsaccordingSequence.Count > 4)
                    {
                        // This PASS is provisional: the ACK count below overwrites it, or the
                        // Indeterminate branch sets it directly.
                        Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.PASS);
                        Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("Tester sent NEGO - SRQ/rp - SRQ/en sequence for 5 times.");

                        List<List<QIMsg>> lstqimgToRange = new List<List<QIMsg>>();
                        List<QIMsg> lstqimgs = new List<QIMsg>();

                        // Builds one range per filtered sequence that holds an End Negotiation
                        // message; each range starts with that message.
                        for (int i = 0; i < lstqimsgsaccordingSequence.Count; i++)
                        {
                            // Matching is on the description text, so a sequence whose messages
                            // lack that text yields no range.
                            QIMsg qimChk = lstqimsgsaccordingSequence[i].Find(x => x.MsgDesc.Contains("End Negotiation"));
                            if (qimChk != null)
                            {
                                lstqimgs.Add(qimChk);
                                // The message the helper returns for this End Negotiation is
                                // appended only when its category is ATN, so a range holds either
                                // one message or two.
                                QIMsg qimresponse = ObjComm.objhelper.GetImmediateQImsg(lstqimsgsaccordingSequence[i], qimChk, false, MsgDecodedEnum.NONE);
                                if (qimresponse != null)
                                    if (qimresponse.msgCategory == MsgCategory.ATN)
                                        lstqimgs.Add(qimresponse);
                                // A fresh list is created after each add so that ranges never
                                // share one list; sequences without an End Negotiation add
                                // nothing, which can leave fewer ranges than sequences.
                                lstqimgToRange.Add(lstqimgs);
                                lstqimgs = new List<QIMsg>();
                            }
                        }
                        // The response checks run only when at least five sequences kept an End
                        // Negotiation message. Otherwise the sub-results 2, 3 and 4 are marked
                        // Indeterminate; 3 is set directly, as its PASS above was provisional.
                        if (lstqimgToRange.Count > 4)
                        {
                            // Sub-result 2 looks only at the first range: its second element is
                            // the reply to the first inserted packet and must be ACK or ATN. A
                            // one-element range means no reply was kept, and it fails.
                            if (lstqimgToRange[0].Count > 1)
                            {
                                if (lstqimgToRange[0][1].msgType == MsgType.ACK || lstqimgToRange[0][1].msgType == MsgType.ATN)
                                    Validate_OddResponse_tstr_sends_Req.UpdateTestResult(TestResult.PASS);
                                else
                                    Validate_OddResponse_tstr_sends_Req.UpdateTestResult(TestResult.FAIL);
                                Validate_OddResponse_tstr_sends_Req.UpdateTestDesc(string.Format("Logged Response for 1st inserted SRQ/en is {0}", lstqimgToRange[0][1].msgType));
                            }
                            else { Validate_OddResponse_tstr_sends_Req.UpdateTestResult(TestResult.FAIL); Validate_OddResponse_tstr_sends_Req.UpdateTestDesc("No response for 1st inserted SRQ/en data packet"); }

                            // Counts ACK and ATN types over every element of every range, the
                            // first range included. Example: five ranges of End Negotiation plus
                            // reply, with replies ACK, NAK, NAK, NAK, NAK, give iAckCnt = 1,
                            // provided the End Negotiation messages are of neither type.
                            int iAckCnt = 0;
                            for (int i = 0; i < lstqimgToRange.Count; i++)
                            {
                                for (int j = 0; j < lstqimgToRange[i].Count; j++)
                                {

                                    if (lstqimgToRange[i][j].msgType == MsgType.ACK || lstqimgToRange[i][j].msgType == MsgType.ATN)
                                        iAckCnt += 1;
                                }
                            }
                            // Exactly one ACK or ATN passes sub-result 3; zero, or two and more,
                            // fail it.
                            if (iAckCnt > 1) { Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.FAIL); Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("Tester seen more then 1 ACK response"); }
                            else if (iAckCnt == 0) { Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.FAIL); Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("No ACK Response is observed"); }
                            else { Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.PASS); Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc(string.Format("Tester seen {0} ACK response", iAckCnt)); }

                            // NAKs are counted from the second range on, since the first range's
                            // reply is expected to be ACK or ATN. In the example above iNackCnt =
                            // 4, which passes; with only three NAKs it fails.
                            int iNackCnt = 0;
                            for (int i = 1; i < lstqimgToRange.Count; i++)
                            {
                                for (int j = 0; j < lstqimgToRange[i].Count; j++)
                                {
                                    if (lstqimgToRange[i][j].msgType == MsgType.NAK)
                                        iNackCnt += 1;
                                }
                            }
                            // Four is a minimum, not an exact count: ranges beyond the fifth are
                            // counted too, so more than four NAKs still pass.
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
                        // Sub-results 2 and 4 are added only in this branch; with fewer than five
                        // filtered sequences they are never reported.
                        qITest.AddTest(Validate_OddResponse_tstr_sends_Req); qITest.AddTest(Validate_Response_SRQ_en);
                    }
                    else
                    {
                        // With fewer than five matching sequences, the number of all Renegotiate
                        // messages in the window decides between FAIL and Indeterminate for
                        // sub-result 3.
                        List<QIMsg> tempNego = qIMsgsUnderPT.FindAll(x => x.msgType == MsgType.Renegotiate);

                        // Five or more renegotiations without five matching sequences count as
                        // FAIL; fewer mean the pattern was not run often enough, so the outcome is
                        // Indeterminate.
                        if (tempNego.Count >  4)
                        {
                            Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.FAIL);
                            Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.");
                        }
                        else
                        {
                            Validate_SequenceNego_SRQ_SRQEn.UpdateTestResult(TestResult.Indeterminate);
                            Validate_SequenceNego_SRQ_SRQEn.UpdateTestDesc("Tester failed to send NEGO - SRQ/rp - SRQ/en sequence for 5 times.");
                        }
                    }
                    #endregion
                    // Sub-result 3 is added on every path where the power transfer phase was
                    // found.
                    qITest.AddTest(Validate_SequenceNego_SRQ_SRQEn);
                }
                else
                {
                  // Without a power transfer phase only sub-result 1 is reported, as
                  // Indeterminate.
                  TC_Execution_Result.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                    TC_Execution_Result.UpdateTestResult(TestResult.Indeterminate);
                    qITest.AddTest(TC_Execution_Result);
                }
            }
            catch (Exception Err)
            {
                // Any exception in the checks is logged and swallowed, so sub-results added before
                // it stay on qITest and the method still returns normally.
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
            // Elements are numbered 1 to 4 in the order they must appear, and each carries the
            // texts shown when its step is seen or not yet seen.
            List<StatusMessageElement> lstEssentialEvents = new List<StatusMessageElement>();

            StatusMessageElement smel = new StatusMessageElement(MsgType.SSID, false, 1);
            smel.strReceivedExpData = "Tester establishes Communication with BSUT.";
            smel.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstEssentialEvents.Add(smel);

            StatusMessageElement smel1 = new StatusMessageElement(MsgType.Renegotiate, false, 2);
            smel1.strReceivedExpData = "Tester sent NEGO data packet.";
            smel1.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            lstEssentialEvents.Add(smel1);

            // Must stay in step with the filter in ValidateSubTest: both use a Specific_Request
            // decoded as SRQ_rep with value 0x0b.
            StatusMessageElement smel2 = new StatusMessageElement(MsgType.Specific_Request, false, 3, MsgDecodedEnum.SRQ_rep,0x0b);
            smel2.strReceivedExpData = "Tester sent SRQ/rp data packet.";
            smel2.strNotreceivedExpData = "Tester yet to send SRQ/rp data packet, please adjust the coil!";
            lstEssentialEvents.Add(smel2);

            // The last step is a Specific_Request decoded as SRQ_en with value 1.
            StatusMessageElement smel3 = new StatusMessageElement(MsgType.Specific_Request, false, 4, MsgDecodedEnum.SRQ_en, 1);
            smel3.strReceivedExpData = "Tester sent SRQ/en data packet.";
            smel3.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            lstEssentialEvents.Add(smel3);

            // The count of 4 matches the four elements added above.
            return new StatusMessage(lstEssentialEvents, 4);

        }
        /// <summary>
        /// Throws NotSupportedException whenever it is called; this case defines no pre-execution
        /// check.
        /// </summary>
        public override void PreExecutionCheck()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws NotSupportedException whenever it is called; this case defines no pre-validation
        /// check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            throw new NotSupportedException();
        }
    }
}
