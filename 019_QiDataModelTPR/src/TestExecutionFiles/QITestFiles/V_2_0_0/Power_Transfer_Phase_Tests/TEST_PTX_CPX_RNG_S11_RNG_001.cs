/*
 * Runs and grades one power transfer test of a BSUT on the BSUT_19_P1750W coil, where the tester
 * should repeat a NEGO, SRQ/fsk, SRQ/en sequence at least five times. When the case is selected,
 * ExecuteTestcase starts the session with a power class payload and swaps the default coil for the
 * test coil. It then waits using the packets listed by AddStatusMsgs and stores the capture in one
 * QIvalidationhelper. ValidateTest passes that first helper to ValidateSubTest. ValidateSubTest
 * keeps the renegotiation sequences whose Specific Request has fixed parameter values, then grades
 * the SRQ/fsk replies, the reply to the first SRQ/en, and the ACK and NAK counts as child entries.
 * The helper list is the only state carried from execution to validation, so ExecuteTestcase must
 * run first.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_RNG_S11_RNG_001 : TCExecutionAbstract
    {
        #region Functions
        /// <summary>
        /// No step runs before execution.
        /// </summary>
        public override void PreExecutionCheck() { }
        /// <summary>
        /// Validation always goes ahead.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns false on every path. What matters to later steps is the helper appended to
        /// qIvalidationhelpers, which ValidateTest reads.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started before the selection check. An unselected case still starts
            // and stops the service but adds no helper, so ValidateTest then reports FAIL.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The power class payload for StartTestCase_V_1_3 is the bytes returned for
                // PowerClass0 followed by 3 and then 1.
                List<byte> _PwrClaTypeByte = new List<byte>();
                _PwrClaTypeByte = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PowerClass0);
                _PwrClaTypeByte.Add(3);
                _PwrClaTypeByte.Add(1);
                CoilType _coilBSUT_19_P1750W = CoilType.BSUT_19_P1750W;
                // Opens the power transfer section under spec version 2.0.0 with the coil and
                // payload built above; the other arguments are passed as fixed values.
                ObjComm.StartTestCase_V_1_3(50, _coilBSUT_19_P1750W, SectionID.Power_Transfer_Phase, true, true, _PwrClaTypeByte, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0_0);
                // The default coil is removed first and the BSUT_19_P1750W coil inserted after it,
                // both before the wait for messages.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Default, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Insert, _coilBSUT_19_P1750W, true, true, false);

                //Wait for expected messages
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored together with the coil. Only one helper is added per run,
                // and ValidateTest reads it as qIvalidationhelpers[0].
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSubtest, _coilBSUT_19_P1750W));
            }
            // Pairs the Start_Service call above and runs whether or not the case was selected.
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return result;
        }
        /// <summary>
        /// Only the first helper is graded. An empty list means nothing was captured, for example
        /// when the case was not selected, and the whole test is failed.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result that ValidateSubTest left on the result object is passed back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// Builds the subtest entries and returns false on every path. An exception from a missing
        /// phase message or a null message field is logged, fails the test and ends validation, so
        /// later subtests are never added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // All five child entries are built up front. Which of them reach qITest depends on
                // the branch taken below.
                QITestResult _mainTestEntry = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Power Transfer Phase", (int)ControlResult.Power_Transfer_Phase);
                QITestResult _powerTransferTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify response for 1st inserted SRQ/en data packet", (int)ControlResult.Verify1stSRQenResponse);
                QITestResult _sequenceCheck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Sequence of packets", (int)ControlResult.VerifySequences);
                QITestResult _SRQenTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify the response of SRQ/en from sequences", (int)ControlResult.VerifySRQenResponse);
                QITestResult _SRQfskTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify the response SRQ/fsk packet", (int)ControlResult.VerifySRQfskResponse);

                //Get Power Transfer phase 
                QIPhaseControl qIPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                // Without a power transfer phase, only the failed main entry is added.
                if (qIPhase_PT != null)
                {
                    List<QIMsg> PT_Msgs = null;
                    // The renegotiation phase is looked up with the power transfer phase's index.
                    // If found, its first message closes the window, with both bounds inclusive;
                    // otherwise the window runs to the end of the capture. First() throws on a
                    // phase with no messages, which ends in the catch.
                    QIPhaseControl qIPhase_RN = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase, qIPhase_PT.index);
                    if (qIPhase_RN != null)
                        PT_Msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime <= qIPhase_RN.qIMsgs.First().dStartTime);

                    else
                        PT_Msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime);

                    // PT_Msgs is an out argument here, so after this call it holds what
                    // GetAttachToShutdownGroups assigns. That list, not the time window above,
                    // feeds the sequence search and the SRQ/fsk response lookup.
                    ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out PT_Msgs);
                    // The main entry passes as soon as a power transfer phase was found.
                    _mainTestEntry.UpdateTestResult(TestResult.PASS);

                    qITest.AddTest(_mainTestEntry);

                    // Splits the messages into renegotiation sequences, then keeps only those
                    // containing one Specific Request that has request code 3, ACRQ configuration
                    // 0 and backwards compatible value 1. All three must be on the same message.
                    List<List<QIMsg>> rseq = ObjComm.objhelper.GetRenegotiateSequence(PT_Msgs);
                    rseq = rseq.Where(seq => seq.Any(msg =>
                        msg.msgType == MsgType.Specific_Request
                        && msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.SRQ_Request_Code && el.ParamValue == 3)
                        && msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.SR_ACRQ_Configuration  && el.ParamValue == 0)
                        && msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.SRQ_Backwards_Compatible && el.ParamValue == 1)
                    )).ToList();

                    // At least five matching sequences are needed. For example, four gives Count 4
                    // and takes the else branch. The PASS set here can later be replaced by the
                    // ACK count check.
                    if (rseq.Count > 4)
                    {
                        _sequenceCheck.UpdateTestResult(TestResult.PASS);
                        _sequenceCheck.UpdateTestDesc("Tester sent NEGO - SRQ/fsk - SRQ/en sequence for 5 times.");

                        /// Verify response to SRQ/fsk.            
                        foreach (List<QIMsg> seq in rseq)
                        {
                            // The SRQ/fsk packet is found by its description text, and sequences
                            // without one are skipped. Its response is searched in all of PT_Msgs,
                            // not only in this sequence, and only an ACK passes. The entry is
                            // updated for each such sequence and added once after the loop.
                            var srqfsk = seq.Find(x => x.MsgDesc.Contains("FSK configuration"));
                            if (srqfsk != null)
                            {
                                var fskresponse = ObjComm.objhelper.GetQImessageResponse(PT_Msgs, srqfsk);
                                if (fskresponse != null)
                                {
                                    if (fskresponse.msgType == MsgType.ACK)
                                        _SRQfskTest.UpdateTestResult(TestResult.PASS);
                                    else
                                        _SRQfskTest.UpdateTestResult(TestResult.FAIL);

                                    _SRQfskTest.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", fskresponse.msgType, StaticHelpers.FormatTime(fskresponse.dStartTime)));
                                }
                                else
                                {
                                    _SRQfskTest.UpdateTestResult(TestResult.FAIL);
                                    _SRQfskTest.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                }
                            }
                        }
                        qITest.AddTest(_SRQfskTest);



                        /// Verify response for end negotiation packets which is the end of each sequence
                        List<List<QIMsg>> resSeq_En = new List<List<QIMsg>>();
                        // Each resSeq_En entry holds a sequence's End Negotiation packet. The
                        // packet that follows it inside the same sequence is added too, but only
                        // when it is a SystemResponse. So entries have one or two messages, and
                        // index 1 is the response.
                        List<QIMsg> resSeq_En_sub = new List<QIMsg>();
                        for (int i = 0; i < rseq.Count; i++)
                        {
                            var seqEn = rseq[i].Find(x => x.MsgDesc.Contains("End Negotiation"));
                            if (seqEn != null)
                            {
                                resSeq_En_sub.Add(seqEn);
                                // Only this sequence is given to GetImmediateQImsg, so a reply
                                // outside it is not picked up.
                                var resEn = ObjComm.objhelper.GetImmediateQImsg(rseq[i], seqEn, false);
                                if (resEn != null && resEn.msgCategory == MsgCategory.SystemResponse)
                                    resSeq_En_sub.Add(resEn);
                                resSeq_En.Add(resSeq_En_sub);
                                // A new list per sequence stops every entry from sharing and
                                // growing the same list.
                                resSeq_En_sub = new List<QIMsg>();
                            }
                        }

                        // Checking response for 1st SRQ/en sequence
                        if (resSeq_En.Count > 4)
                        {
                            // The first sequence's End Negotiation must be answered by ACK or ATN.
                            // A one-message entry means no SystemResponse followed it, and the
                            // check fails.
                            if (resSeq_En.First().Count > 1)
                            {
                                if (resSeq_En.First()[1].msgType == MsgType.ACK || resSeq_En.First()[1].msgType == MsgType.ATN)
                                {
                                    _powerTransferTest.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                    _powerTransferTest.UpdateTestResult(TestResult.FAIL);
                                _powerTransferTest.UpdateTestDesc(string.Format("Logged Response for 1st inserted SRQ/en is {0}", resSeq_En.First()[1].msgType));
                            }
                            else
                            {
                                _powerTransferTest.UpdateTestResult(TestResult.FAIL);
                                _powerTransferTest.UpdateTestDesc("No response for 1st inserted SRQ/en data packet");
                            }

                            // Counts ACK and ATN over every message of every entry, and exactly
                            // one passes the sequence check. Example: five replies ACK, NAK, NAK,
                            // NAK, NAK give numACK 1 and PASS; two ACKs give FAIL.
                            int numACK = 0;
                            for (int i = 0; i < resSeq_En.Count(); i++)
                            {
                                for (int j = 0; j < resSeq_En[i].Count(); j++)
                                {
                                    if (resSeq_En[i][j].msgType == MsgType.ACK || resSeq_En[i][j].msgType == MsgType.ATN)
                                        numACK++;
                                }
                            }
                            if (numACK > 1)
                            {
                                _sequenceCheck.UpdateTestResult(TestResult.FAIL);
                                _sequenceCheck.UpdateTestDesc("Tester seen more then 1 ACK response");
                            }
                            else if (numACK == 0)
                            {
                                _sequenceCheck.UpdateTestResult(TestResult.FAIL);
                                _sequenceCheck.UpdateTestDesc("No ACK Response is observed");
                            }
                            else
                            {
                                _sequenceCheck.UpdateTestResult(TestResult.PASS);
                                _sequenceCheck.UpdateTestDesc(string.Format("Tester seen {0} ACK response", numACK));
                            }


                            // The loop starts at index 1, so the first sequence's reply is never
                            // counted as a NAK, and four or more NAKs pass. In the example above
                            // numNAK is 4, so the SRQ/en check passes.
                            int numNAK = 0;
                            //skip the 1st sequence to check for NAK
                            for (int i = 1; i < resSeq_En.Count(); i++)
                            {
                                for (int j = 0; j < resSeq_En[i].Count(); j++)
                                {
                                    if (resSeq_En[i][j].msgType == MsgType.NAK)
                                        numNAK++;
                                }
                            }
                            if (numNAK < 4)
                            {
                                _SRQenTest.UpdateTestResult(TestResult.FAIL);
                                _SRQenTest.UpdateTestDesc("Tester seen less than 4 NAK responses");

                            }
                            else
                            {
                                _SRQenTest.UpdateTestResult(TestResult.PASS);
                                _SRQenTest.UpdateTestDesc(string.Format("Tester seen upto {0} NAK responses", numNAK));

                            }
                        }

                        // Both entries are added even when fewer than five End Negotiation entries
                        // were found. In that case no result was set on them in this method.
                        qITest.AddTest(_powerTransferTest);
                        qITest.AddTest(_SRQenTest);
                    }
                    else
                    {
                        // With fewer than five matching sequences, the sequence check fails either
                        // way. The count of Renegotiate packets only picks the text: five or more
                        // give the ACK/ATN and NAK message, fewer give the message that the
                        // sequence was not sent five times.
                        List<QIMsg> checkReply = PT_Msgs.FindAll(x => x.msgType == MsgType.Renegotiate);

                        if (checkReply.Count > 4)
                        {
                            _sequenceCheck.UpdateTestResult(TestResult.FAIL);
                            _sequenceCheck.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.");
                        }
                        else
                        {
                            _sequenceCheck.UpdateTestResult(TestResult.FAIL);
                            _sequenceCheck.UpdateTestDesc("Tester failed to send NEGO - SRQ/fsk - SRQ/en sequence for 5 times.");
                        }
                    }

                    // Added last, after the ACK count or the short-sequence branch may have
                    // changed its result.
                    qITest.AddTest(_sequenceCheck);
                }
                else
                {
                    _mainTestEntry.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                    _mainTestEntry.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(_mainTestEntry);
                }
            }
            catch (Exception e)
            {
                // The exception fails the parent result object itself, while child entries already
                // added stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Could not validate the captured messages, verify setup and re-run");

            }
            return result;
        }

        #endregion

        /// <summary>
        /// Builds the expected packets in order 1 to 4, each with text for when it has or has not
        /// yet arrived. The 4 passed to StatusMessage equals the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmsgelements = new List<StatusMessageElement>();
            StatusMessageElement Start_Service = new StatusMessageElement(MsgType.Start_Service, false, 1, MsgDecodedEnum.IDENTIFICATIONRESPONSE);
            Start_Service.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Start_Service.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmsgelements.Add(Start_Service);
            StatusMessageElement testerNego = new StatusMessageElement(MsgType.Renegotiate, false, 2, MsgDecodedEnum.IDENTIFICATIONRESPONSE);
            testerNego.strReceivedExpData = "Tester sent NEGO data packet.";
            testerNego.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            statusmsgelements.Add(testerNego);
            // This element matches a Specific Request by SRQ_Backwards_Compatible value 1 and
            // reports SRQ/fsk. The next one matches by SRQ_Parameter value 1 and reports SRQ/en.
            StatusMessageElement testerSrqenreq = new StatusMessageElement(MsgType.Specific_Request, false, 3, MsgDecodedEnum.SRQ_Backwards_Compatible, 1);
            testerSrqenreq.strReceivedExpData = "Tester sent SRQ/fsk data packet.";
            testerSrqenreq.strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!";
            statusmsgelements.Add(testerSrqenreq);
            StatusMessageElement testerSrqfskreq = new StatusMessageElement(MsgType.Specific_Request, false, 4, MsgDecodedEnum.SRQ_Parameter, 1);
            testerSrqfskreq.strReceivedExpData = "Tester sent SRQ/en data packet.";
            testerSrqfskreq.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            statusmsgelements.Add(testerSrqfskreq);
            return new StatusMessage(statusmsgelements,4);

        }
    }
}
