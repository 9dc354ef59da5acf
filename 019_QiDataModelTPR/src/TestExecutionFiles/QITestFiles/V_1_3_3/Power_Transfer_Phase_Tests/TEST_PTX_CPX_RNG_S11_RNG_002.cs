/*
 * Runs a power-transfer renegotiation test in which the tested sequence carries an SRQ/gp packet,
 * then grades the captured log. ExecuteTestcase starts the service and builds the request from the
 * POWER_TRANSFER decode plus the bytes 0x01 and 0x09. It sets up the run on the supplementary
 * coil, waits for messages with no checkpoint list, and stores the log as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest takes the first stored helper and hands it to ValidateSubTest,
 * which finds the power transfer phase, keeps the renegotiation sequences holding an SRP Status 9
 * packet and writes four subresults. AddStatusMsgs builds four SRP checkpoints, the third of them
 * for SRQ/gp.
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
    /// Works on the ObjComm, testCase and qIvalidationhelpers members of its TCExecutionAbstract
    /// base; execution adds to qIvalidationhelpers and validation reads index 0.
    /// </summary>
    class TEST_PTX_CPX_RNG_S11_RNG_002 : TCExecutionAbstract
    {
        /// <summary>
        /// The service is started and stopped whether or not the test is selected; the capture
        /// happens only for a selected test, and false is returned on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bExecutionResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> desiredWPCProtocolMsg = new List<byte>();
                desiredWPCProtocolMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.POWER_TRANSFER, -1);
                desiredWPCProtocolMsg.Add(0x01);
                // Appends 0x01 and then 0x09 to the POWER_TRANSFER decode; the sequence filter in
                // ValidateSubTest looks for an SRP packet whose Status element is 9.
                desiredWPCProtocolMsg.Add(0x09);
                CoilType coiltype = CoilType.SupplementaryCoil;
                ObjComm.StartTestCase_V_1_3(50, coiltype, SectionID._7_10, true, true, desiredWPCProtocolMsg, false, -1, true, 0, false, false, -1, QISpecVersion._1_3_3);
                // Confirmation is asked with the base coil first; the next call then sets the
                // supplementary coil, the type later stored with the log.
                ObjComm.Pol_UserInteractions(TestAction.USER_CONFIRMATION, CoilType.BaseCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.COIL_SET, coiltype, true, true, false); // Added on 20-09-2023 - setting surrogate to supplementary coil                
                // Waits with the current update count and null for the checkpoint list, so no
                // expected-packet checkpoints are passed on this run.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, null);

                // ValidateTest uses only the first helper in this list, built with no compliance
                // subtest and the supplementary coil.
                this.qIvalidationhelpers.Add
                    (
                        new QIvalidationhelper(
                                                ObjComm.Getupdatedmsgs(),
                                                ComplianceSubtestEnum.NONE,
                                                coiltype
                                              )
                     );
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bExecutionResult;
        }

        /// <summary>
        /// If ExecuteTestcase stored nothing, the whole test becomes NA with a request to verify
        /// the setup and re-run.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bValidationResult = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                bValidationResult = (ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]));
                // Writes back the object's own current result once ValidateSubTest has attached
                // its subresults.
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
        /// Subresults: 1, power transfer phase present; 2, BSUT answer to the first End Negotiation
        /// is ACQ or CTR; 3, exactly one ACK/CTR over all pairs; 4, four or more REN answers after
        /// the first pair. The returned flag is false on every path.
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

                // The phase search starts at index 0; a null result ends grading with only
                // subresult 1, set to NA.
                QIPhaseControl Qa_P_PT_m = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                           Phase_Type.Power_transfer_Phase, 0, 0, MsgType.NONE);
                if (Qa_P_PT_m != null)
                {
                    List<QIMsg> qIMsgs = null;
                    //Find end of Power Transfer phase where phase Digital PingA - Power Control Hold off phase is present from successful Power Transfer phase start 
                    QIPhaseControl Qa_P_PT_DD = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                                                         Phase_Type.Digital_Ping, Qa_P_PT_m.index, 0, MsgType.NONE);
                    // The range starts at the first message of the power transfer phase and ends,
                    // inclusively, at the first message of the next Digital Ping phase found from
                    // that phase's index; without one it reaches the end of the log.
                    if (Qa_P_PT_DD != null)
                        qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= Qa_P_PT_m.qIMsgs.First().dStartTime &&
                                                                          x.dStartTime <= Qa_P_PT_DD.qIMsgs.First().dStartTime);
                    else
                        qIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= Qa_P_PT_m.qIMsgs.First().dStartTime);

                    ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out qIMsgs);
                    // Subresult 1 passes once the phase is found, independent of the sequence
                    // checks that follow.
                    qITest1.UpdateTestResult(TestResult.PassedAll);
                    qITest.AddTest(qITest1);

                    List<List<QIMsg>> qIMsgsSeqs = new List<List<QIMsg>>();

                    // Sequences from GetRenegotiateSequence are kept only if they hold an SRP
                    // packet whose Status element equals 9, so renegotiations without the SRQ/gp
                    // packet are not counted.
                    qIMsgsSeqs = ObjComm.objhelper.GetRenegotiateSequence(qIMsgs);
                    qIMsgsSeqs = qIMsgsSeqs.Where(seq => seq.Any(msg => msg.msgType == MsgType.SRP_PKT_TP &&
                                                                            msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.Status &&
                                                                                                       el.ParamValue == 9)))
                                                                   .ToList();

                    // Five matching sequences are the minimum; subresult 3 is marked passed here
                    // and replaced by the ACK verdict when five pairs are formed.
                    if (qIMsgsSeqs.Count > 4)
                    {
                        qITest3.UpdateTestResult(TestResult.PassedAll);
                        qITest3.UpdateTestDesc("Tester sent NEGO - SRQ/gp - SRQ/en sequence for 5 times.");
                        List<List<QIMsg>> qIMsgs_NegoSequences = new List<List<QIMsg>>();
                        List<QIMsg> listNegoSeq = new List<QIMsg>();

                        // Each sequence with an End Negotiation message yields a pair of that
                        // message plus the immediate BSUT reply when it is a SENT message;
                        // sequences without one are skipped, so the pair count may be lower than
                        // the sequence count.
                        for (int seq = 0; seq < qIMsgsSeqs.Count; seq++)
                        {
                            var SRQ2 = qIMsgsSeqs[seq].Find(x => x.MsgDesc.Contains("End Negotiation"));

                            if (SRQ2 != null)
                            {
                                listNegoSeq.Add(SRQ2);
                                var BSUTResponse = ObjComm.objhelper.GetImmediateQImsg(qIMsgsSeqs[seq],
                                                           SRQ2, false, MsgDecodedEnum.SRP_TP_SENT);
                                // When the reply is absent or not SENT, the pair holds only the
                                // End Negotiation message, and subresult 2 reports no response.
                                if (BSUTResponse != null &&
                                           BSUTResponse.msgCategory == MsgCategory.SENT)
                                {
                                    listNegoSeq.Add(BSUTResponse);
                                }

                                qIMsgs_NegoSequences.Add(listNegoSeq);
                                // A new list is started for every pair; without it, all entries in
                                // qIMsgs_NegoSequences would refer to one shared list.
                                listNegoSeq = new List<QIMsg>();
                            }
                            
                        }

                        // With fewer than five pairs, tests 2, 3 and 4 are marked NA.
                        if (qIMsgs_NegoSequences.Count > 4)
                        {
                            // Only the first pair matters for subresult 2: an ACQ or CTR reply
                            // passes, another type fails with the type shown, and a missing reply
                            // fails.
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

                            // Every message in every pair is checked, index 0 included, so an End
                            // Negotiation message of type ACQ or CTR would also raise iACKCount.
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

                            // One ACK passes; none or two and more fail. Example: replies ACQ,
                            // REN, REN, REN, REN over five pairs give iACKCount 1 and a pass.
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
                                qITest3.UpdateTestDesc(String.Format("Tester seen {0} ACK response", iACKCount));
                            }

                            int NAKCount = 0;
                            // Pair 0 is left out, so only replies after the first inserted SRQ/en
                            // count as NAKs.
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

                            // With the five-pair example above, pairs 1 to 4 hold one REN each,
                            // NAKCount is 4 and subresult 4 passes; three RENs would fail.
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

                        // Subresults 2 and 4 appear only on the five-sequence path, added before
                        // subresult 3, which is added after the branch in both cases.
                        qITest.AddTest(qITest2);
                        qITest.AddTest(qITest4);

                    }
                    else
                    {
                        // Fewer than five matching sequences: subresult 3 fails if the list holds
                        // more than four NEG packets and is NA otherwise, while subresults 2 and 4
                        // are left out.
                        var ACKMsgs = qIMsgs.FindAll(x => x.msgType == MsgType.NEG_PKT_TP);
                        if (ACKMsgs.Count > 4)
                        {
                            qITest3.UpdateTestResult(TestResult.FailedAll);
                            qITest3.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.");
                        }
                        else
                        {
                            qITest3.UpdateTestResult(TestResult.NA);
                            qITest3.UpdateTestDesc("Tester failed to send NEGO - SRQ/gp - SRQ/en sequence for 5 times.");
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
                // The exception goes to the debug logger and is not rethrown; any subresults
                // already added remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bValidationResult;
        }

        /// <summary>
        /// Returns four checkpoints numbered 1 to 4 by the third argument: CE, NEGO, SRQ/gp as an
        /// SRP packet with Status 9, and SRQ/en as an SRP packet with ONGOING_REN_SESSION_TM 1,
        /// wrapped in a StatusMessage with the count 4.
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

            var StatusMessage3 = new StatusMessageElement(MsgType.SRP_PKT_TP, false, 3, MsgDecodedEnum.Status, 9)
            {
                strReceivedExpData = "Tester sent SRQ/gp data packet.",
                strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!",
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
            // Always returns false without checking anything; PreExecutionCheck above has an empty
            // body.
            return false;
        }
    }
}
