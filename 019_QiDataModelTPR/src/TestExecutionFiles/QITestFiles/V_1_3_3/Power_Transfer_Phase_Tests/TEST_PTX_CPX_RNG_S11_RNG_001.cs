/*
 * Runs one power-transfer renegotiation test against the BSUT and grades the captured log.
 * ExecuteTestcase starts the service and builds the requested protocol message from the
 * POWER_TRANSFER decode plus two appended bytes. It then sets up the run on the supplementary
 * coil, waits for messages while passing the checkpoints from AddStatusMsgs, and stores the log as
 * a QIvalidationhelper in qIvalidationhelpers. ValidateTest later reads the first stored helper
 * and passes it to ValidateSubTest, which locates the power transfer phase, groups it into
 * renegotiation sequences and records four subresults on the test case's result object.
 * ExecuteTestcase must run before ValidateTest; otherwise validation reports NA.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTra;
using QiDataResultsModel;
using System.Linq.Expressions;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Shares ObjComm, testCase and qIvalidationhelpers with its TCExecutionAbstract base;
    /// execution fills qIvalidationhelpers and validation reads it back.
    /// </summary>
    class TEST_PTX_CPX_RNG_S11_RNG_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Captures messages only when the test is selected, but Start_Service and Stop_Service run
        /// either way, and the returned flag stays false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bExecutionResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> desiredWPCProtocolMsg = new List<byte>();
                desiredWPCProtocolMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.POWER_TRANSFER, -1);
                // The request is the POWER_TRANSFER decode with 0x03 and then 0x01 appended; the
                // sequence filter in ValidateSubTest keeps SRP packets whose HEADER element is
                // 0x03 and whose TX_POWER_TM element is 0x01.
                desiredWPCProtocolMsg.Add(0x03);
                desiredWPCProtocolMsg.Add(0x01);
                CoilType coiltype = CoilType.SupplementaryCoil;
                ObjComm.StartTestCase_V_1_3(50, coiltype, SectionID._7_10, true, true, desiredWPCProtocolMsg, false, -1, true, 0, false, false, -1, QISpecVersion._1_3_3);
                // Confirmation is requested with the base coil before the next call switches to
                // the supplementary coil, which is also the coil type stored with the captured
                // log.
                ObjComm.Pol_UserInteractions(TestAction.USER_CONFIRMATION, CoilType.BaseCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.COIL_SET, coiltype, true, true, false); // Added on 20-09-2023 - setting surrogate to supplementary coil                
                // Passes the current update count and the four checkpoints from AddStatusMsgs (CE,
                // NEGO, SRQ/fsk and SRQ/en), each with a received and a not-received text.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The log is wrapped with no compliance subtest and the supplementary coil;
                // ValidateTest reads only index 0 of this list.
                this.qIvalidationhelpers.Add
                    (
                        new QIvalidationhelper(
                                                ObjComm.Getupdatedmsgs(),
                                                ComplianceSubtestEnum.NONE,
                                                coiltype
                                              )
                     );
            }

            // Pairs the Start_Service call above and runs whether or not the test was selected.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bExecutionResult;
        }

        /// <summary>
        /// With no stored helper (the test was unselected or ExecuteTestcase did not run), the
        /// whole test is set to NA with a re-run message.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bValidationResult = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                bValidationResult = (ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]));
                // Re-applies the result the object already holds, after ValidateSubTest has added
                // its subresults to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bValidationResult;
        }

        /// <summary>
        /// Grades four subresults: 1, the power transfer phase was reached; 2, the BSUT answer to
        /// the first End Negotiation; 3, exactly one ACK/CTR across the sequences; 4, at least four
        /// REN answers after the first. The return value stays false on every path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bValidationResult = false;
            try
            {
                QITestResult qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify response for 1st inserted SRQ/en data packet", 2);
                QITestResult qITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Sequence of packets", 3);
                QITestResult qITest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the response of SRQ/en from sequences", 4);

                // Searches the phase list from index 0; a null result means no power transfer
                // phase was logged, and then only subresult 1 is reported, as NA.
                QIPhaseControl Qa_P_PT_m = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                           Phase_Type.Power_transfer_Phase, 0, 0, MsgType.NONE);
                if (Qa_P_PT_m != null)
                {
                    List<QIMsg> qIMsgs = null;
                    //Find end of Power Transfer phase where phase Digital PingA - Power Control Hold off phase is present from successful Power Transfer phase start 
                    QIPhaseControl Qa_P_PT_DD = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                                                         Phase_Type.Digital_Ping, Qa_P_PT_m.index, 0, MsgType.NONE);
                    // The window runs from the first message of the power transfer phase to the
                    // first message of the next Digital Ping phase searched from the power
                    // transfer index, inclusive at both ends; with no later Digital Ping it runs
                    // to the end of the log.
                    if (Qa_P_PT_DD != null)
                        qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= Qa_P_PT_m.qIMsgs.First().dStartTime &&
                                                                          x.dStartTime <= Qa_P_PT_DD.qIMsgs.First().dStartTime);
                    else
                        qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= Qa_P_PT_m.qIMsgs.First().dStartTime);

                    ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out qIMsgs);
                    // Subresult 1 passes as soon as the phase exists, before any sequence is
                    // examined.
                    qITest1.UpdateTestResult(TestResult.PassedAll);
                    qITest.AddTest(qITest1);

                    List<List<QIMsg>> qIMsgsSeqs = new List<List<QIMsg>>();

                    // GetRenegotiateSequence returns the messages grouped into sequences; only
                    // sequences holding the HEADER 0x03 / TX_POWER_TM 0x01 SRP packet are kept, so
                    // other renegotiations in the log do not count toward the five.
                    qIMsgsSeqs = ObjComm.objhelper.GetRenegotiateSequence(qIMsgs);
                    qIMsgsSeqs = qIMsgsSeqs.Where(seq => seq.Any(msg => msg.msgType == MsgType.SRP_PKT_TP &&
                                                                             msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.HEADER &&
                                                                                                        el.ParamValue == 0x03) &&
                                                                             msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.TX_POWER_TM &&
                                                                                                        el.ParamValue == 0x01)))
                                                                   .ToList();

                    // At least five matching sequences are needed. Subresult 3 passes here
                    // provisionally and is overwritten by the ACK count below when five pairs are
                    // found.
                    if (qIMsgsSeqs.Count > 4)
                    {
                        qITest3.UpdateTestResult(TestResult.PassedAll);
                        qITest3.UpdateTestDesc("Tester sent NEGO - SRQ/fsk - SRQ/en sequence for 5 times.");
                        List<List<QIMsg>> qIMsgs_NegoSequences = new List<List<QIMsg>>();
                        List<QIMsg> listNegoSeq = new List<QIMsg>();

                        // Builds one pair per sequence: the message whose description contains End
                        // Negotiation, then the BSUT response from GetImmediateQImsg. Sequences
                        // without End Negotiation add nothing, so there can be fewer pairs than
                        // sequences.
                        for (int seq = 0; seq < qIMsgsSeqs.Count; seq++)
                        {
                            var SRQ2 = qIMsgsSeqs[seq].Find(x => x.MsgDesc.Contains("End Negotiation"));

                            if (SRQ2 != null)
                            {
                                listNegoSeq.Add(SRQ2);
                                var BSUTResponse = ObjComm.objhelper.GetImmediateQImsg(qIMsgsSeqs[seq],
                                                           SRQ2, false, MsgDecodedEnum.SRP_TP_SENT);
                                // A response that is missing or is not a SENT message leaves the
                                // pair with one element, which subresult 2 treats as no response.
                                if (BSUTResponse != null &&
                                           BSUTResponse.msgCategory == MsgCategory.SENT)
                                {
                                    listNegoSeq.Add(BSUTResponse);
                                }

                                qIMsgs_NegoSequences.Add(listNegoSeq);
                                // Each pair needs a fresh list; reusing one list would make every
                                // entry of qIMsgs_NegoSequences the same growing list.
                                listNegoSeq = new List<QIMsg>();
                            }
                            
                        }

                        // If fewer than five pairs are found, tests 2, 3 and 4 are marked NA.
                        if (qIMsgs_NegoSequences.Count > 4)
                        {
                            // Only the first pair decides subresult 2: ACQ or CTR passes, any
                            // other type fails, and the type is written to the description; a pair
                            // without a response fails.
                            if (qIMsgs_NegoSequences[0].Count > 1)
                            {
                                if (qIMsgs_NegoSequences[0][1].msgType == MsgType.ACQ_PKT_TP ||
                                    qIMsgs_NegoSequences[0][1].msgType == MsgType.CTR_PKT_TP)
                                {
                                    qITest2.UpdateTestResult(TestResult.PassedAll);
                                }
                                else
                                {
                                    qITest2.UpdateTestResult(TestResult.FailedAll);
                                }
                                qITest2.UpdateTestDesc(String.Format("Logged Response for 1st inserted SRQ/en is {0}",qIMsgs_NegoSequences[0][1].msgType));
                            }
                            else
                            {
                                qITest2.UpdateTestResult(TestResult.FailedAll);
                                qITest2.UpdateTestDesc("No response for 1st inserted SRQ/en data packet");
                            }

                            int iACKCount = 0;

                            // Counts ACQ and CTR messages in every pair, including index 0, so an
                            // End Negotiation message of either type would also count.
                            for (int i = 0; i < qIMsgs_NegoSequences.Count; i++)
                            {
                                for (int j = 0; j < qIMsgs_NegoSequences[i].Count; j++)
                                {
                                    if (qIMsgs_NegoSequences[i][j].msgType == MsgType.ACQ_PKT_TP ||
                                        qIMsgs_NegoSequences[i][j].msgType == MsgType.CTR_PKT_TP)
                                    {
                                        iACKCount++;
                                    }
                                }
                            }

                            // Exactly one ACK passes subresult 3, and zero or more than one fails
                            // it; for example, five pairs answered ACQ, REN, REN, REN, REN give
                            // iACKCount 1 and pass.
                            if (iACKCount > 1)
                            {
                                qITest3.UpdateTestResult(TestResult.FailedAll);
                                qITest3.UpdateTestDesc("Tester seen more then 1 ACK response");
                            }
                            else if (iACKCount == 0)
                            {
                                qITest3.UpdateTestResult(TestResult.FailedAll);
                                qITest3.UpdateTestDesc("No ACK Response is observed");
                            }
                            else
                            {
                                qITest3.UpdateTestResult(TestResult.PassedAll);
                                qITest3.UpdateTestDesc(String.Format("Tester seen {0} ACK response",iACKCount));
                            }

                            int NAKCount = 0;
                            // Starts at pair 1 so the first pair, checked for the ACK above, adds
                            // nothing to NAKCount.
                            for (int i = 1; i < qIMsgs_NegoSequences.Count; i++)
                            {
                                for (int j = 0; j < qIMsgs_NegoSequences[i].Count; j++)
                                {
                                    if (qIMsgs_NegoSequences[i][j].msgType == MsgType.REN_PKT_TP)
                                    {
                                        NAKCount++;
                                    }
                                }
                            }

                            // Four or more passes; in the five-pair example above, pairs 1 to 4
                            // each hold one REN, so NAKCount is 4 and subresult 4 passes.
                            if (NAKCount < 4)
                            {
                                qITest4.UpdateTestResult(TestResult.FailedAll);
                                qITest4.UpdateTestDesc("Tester seen less than 4 NAK responses");
                            }
                            else
                            {
                                qITest4.UpdateTestResult(TestResult.PassedAll);
                                qITest4.UpdateTestDesc(String.Format("Tester seen upto {0} NAK responses",NAKCount));
                            }
                        }
                        else
                        {
                            qITest2.UpdateTestResult(TestResult.NA);
                            qITest2.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                            qITest3.UpdateTestResult(TestResult.NA);
                            qITest3.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                            qITest4.UpdateTestResult(TestResult.NA);
                            qITest4.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                        }

                        // Subresults 2 and 4 are added only on this five-sequence path and ahead
                        // of subresult 3, which is added after the branch on both paths.
                        qITest.AddTest(qITest2);
                        qITest.AddTest(qITest4);

                    }
                    else
                    {
                        // With fewer than five matching sequences, the NEG packets in the list
                        // decide subresult 3: more than four fail it and four or fewer give NA,
                        // and subresults 2 and 4 are not added.
                        var ACKMsgs = qIMsgs.FindAll(x => x.msgType == MsgType.NEG_PKT_TP);
                        if (ACKMsgs.Count > 4)
                        {
                            qITest3.UpdateTestResult(TestResult.FailedAll);
                            qITest3.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.");
                        }
                        else
                        {
                            qITest3.UpdateTestResult(TestResult.NA);
                            qITest3.UpdateTestDesc("Tester failed to send NEGO - SRQ/fsk - SRQ/en sequence for 5 times.");
                        }
                    }

                    qITest.AddTest(qITest3);
                }
                else
                {
                    qITest1.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                    qITest1.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(qITest1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; subresults added before it stay on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bValidationResult;
        }

        /// <summary>
        /// Builds four checkpoints in list order, numbered 1 to 4 by the third argument, each
        /// naming a packet type and a decoded field with received and not-received texts; the
        /// StatusMessage is created with the count 4.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listElements = new List<StatusMessageElement>();
            var StatusMessage1 = new StatusMessageElement(MsgType.CE_PKT_TP, false, 1, MsgDecodedEnum.SRP_TP_SENT)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!",
            };

            listElements.Add(StatusMessage1);


            var StatusMessage2 = new StatusMessageElement(MsgType.NEG_PKT_TP, false, 2, MsgDecodedEnum.SRP_TP_SENT)
            {
                strReceivedExpData = "Tester sent NEGO data packet.",
                strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!",
            };
            listElements.Add(StatusMessage2);

            // The SRQ/fsk checkpoint matches an SRP packet on TX_POWER_TM with value 1, while the
            // SRQ/en checkpoint below uses ONGOING_REN_SESSION_TM with value 1.
            var StatusMessage3 = new StatusMessageElement(MsgType.SRP_PKT_TP, false, 3, MsgDecodedEnum.TX_POWER_TM, 1)
            {
                strReceivedExpData = "Tester sent SRQ/fsk data packet.",
                strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!",
            };
            listElements.Add(StatusMessage3);


            var StatusMessage4 = new StatusMessageElement(MsgType.SRP_PKT_TP, false, 4, MsgDecodedEnum.ONGOING_REN_SESSION_TM, 1)
            {
                strReceivedExpData = "Tester sent SRQ/en data packet.",
                strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!",
            };
            listElements.Add(StatusMessage4);

            StatusMessage message = new StatusMessage(listElements, 4);
            return message;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            // Returns false without any check; PreExecutionCheck above has an empty body.
            return false;
        }
    }
}
