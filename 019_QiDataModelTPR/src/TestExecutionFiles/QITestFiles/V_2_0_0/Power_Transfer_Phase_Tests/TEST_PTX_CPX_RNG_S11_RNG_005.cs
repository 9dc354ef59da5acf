/*
 * Runs and grades a power transfer test like RNG_001 on the BSUT_19_P1750W coil, with a different
 * power class payload, a looser sequence filter and a two-packet wait. ExecuteTestcase starts the
 * session, removes the default coil, inserts the test coil, waits with the packets from
 * AddStatusMsgs and stores the capture in one QIvalidationhelper. ValidateTest hands that helper
 * to ValidateSubTest. ValidateSubTest isolates power transfer messages and keeps renegotiation
 * sequences whose Specific Request has request code 3 and ACRQ configuration 1. It then grades
 * SRQ/fsk replies, the first SRQ/en reply, and ACK and NAK counts. Validation depends on
 * ExecuteTestcase having filled qIvalidationhelpers first.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_RNG_S11_RNG_005 : TCExecutionAbstract
    {
        /// <summary>
        /// Returns false on every path. Its lasting effect is the QIvalidationhelper added for
        /// ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Started before the selection check and stopped at the end whether or not the case
            // ran.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload for StartTestCase_V_1_3 is the PowerClass0 bytes followed by 3 and
                // then 9, where RNG_001 appends 3 and 1.
                List<byte> _PwrClaTypeByte = new List<byte>();
                _PwrClaTypeByte = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PowerClass0);
                _PwrClaTypeByte.Add(3);
                _PwrClaTypeByte.Add(9);

                CoilType _coilBSUT_19_P1750W = CoilType.BSUT_19_P1750W;
                ObjComm.StartTestCase_V_1_3(50, _coilBSUT_19_P1750W, SectionID.Power_Transfer_Phase, true, true, _PwrClaTypeByte, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0_0);
                // The coil change runs in this order, removal of the default coil then insertion
                // of the test coil, before the wait begins.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Default, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Insert, _coilBSUT_19_P1750W, true, true, false);

                //Wait for expected messages
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Capture and coil go into the one helper that ValidateTest reads as
                // qIvalidationhelpers[0].
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSubtest, _coilBSUT_19_P1750W));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        /// <summary>
        /// If nothing was captured, for example because the case was not selected, the test fails.
        /// Otherwise the subtests are graded and the result object's own TestResult is passed back
        /// through UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }

        /// <summary>
        /// Fills qITest with child entries and returns false on every path. Any exception, such as
        /// a phase without messages or a null MsgDesc in a search, is logged and fails qITest;
        /// entries added before it remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // The five entries are created first, and the branches below decide which get
                // results and which are added.
                QITestResult _mainTestEntry = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", (int)ControlResult.Power_Transfer_Phase);
                QITestResult _powerTransferTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify response for 1st inserted SRQ/en data packet", (int)ControlResult.Verify1stSRQenResponse);
                QITestResult _sequenceCheck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Sequence of packets", (int)ControlResult.VerifySequences);
                QITestResult _SRQenTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the response of SRQ/en from sequences", (int)ControlResult.VerifySRQenResponse);
                QITestResult _SRQfskTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the response SRQ/fsk packet", (int)ControlResult.VerifySRQfskResponse);

                //Get Power Transfer phase 
                QIPhaseControl qIPhase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                // No power transfer phase means only the failed main entry is reported.
                if (qIPhase_PT != null)
                {
                    List<QIMsg> PT_Msgs = null;
                    // The renegotiation phase found from the power transfer index ends the window
                    // inclusively. Without it the window runs to the end of the capture.
                    QIPhaseControl qIPhase_RN = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase, qIPhase_PT.index);
                    if (qIPhase_RN != null)
                        PT_Msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime && x.dStartTime <= qIPhase_RN.qIMsgs.First().dStartTime);
                    else
                        PT_Msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime);

                    // As an out argument, PT_Msgs is replaced by the list
                    // GetAttachToShutdownGroups assigns, and that list is what the sequence search
                    // and SRQ/fsk lookup use.
                    ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out PT_Msgs);
                    _mainTestEntry.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(_mainTestEntry);

                    // Unlike RNG_001, a sequence is kept when one Specific Request carries request
                    // code 3 and ACRQ configuration 1; the backwards compatible value is not
                    // checked.
                    List<List<QIMsg>> rseq = ObjComm.objhelper.GetRenegotiateSequence(PT_Msgs);
                    rseq = rseq.Where(seq => seq.Any(msg =>
                        msg.msgType == MsgType.Specific_Request
                        && msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.SRQ_Request_Code && el.ParamValue == 3)
                        && msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.SR_ACRQ_Configuration  && el.ParamValue == 1)
                    )).ToList();

                    // Five or more kept sequences count as the five repetitions. The PASS set here
                    // may still be overwritten by the ACK count.
                    if (rseq.Count > 4)
                    {
                        _sequenceCheck.UpdateTestResult(TestResult.PASS);
                        _sequenceCheck.UpdateTestDesc("Tester sent NEGO - SRQ/fsk - SRQ/en sequence for 5 times.");

                        /// Verify response to SRQ/fsk.            
                        foreach (List<QIMsg> seq in rseq)
                        {
                            // Sequences without a packet described as FSK configuration are
                            // skipped. For the others, the reply is searched across all of PT_Msgs
                            // and must be an ACK, and the shared entry reflects each update in
                            // turn.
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
                        // Pairs each sequence's End Negotiation with its immediate follower in
                        // that sequence, but only if that follower is a SystemResponse. Index 1 of
                        // an entry is therefore present only when a response was found.
                        List<QIMsg> resSeq_En_sub = new List<QIMsg>();
                        for (int i = 0; i < rseq.Count; i++)
                        {
                            var seqEn = rseq[i].Find(x => x.MsgDesc.Contains("End Negotiation"));
                            if (seqEn != null)
                            {
                                resSeq_En_sub.Add(seqEn);
                                var resEn = ObjComm.objhelper.GetImmediateQImsg(rseq[i], seqEn, false);
                                if (resEn != null && resEn.msgCategory == MsgCategory.SystemResponse)
                                    resSeq_En_sub.Add(resEn);
                                resSeq_En.Add(resSeq_En_sub);
                                // A new list per sequence keeps entries separate; reusing one list
                                // would add the same growing list every time.
                                resSeq_En_sub = new List<QIMsg>();
                            }
                        }

                        // Checking response for 1st SRQ/en sequence
                        if (resSeq_En.Count > 4)
                        {
                            // The first sequence passes only when its End Negotiation got an ACK
                            // or ATN. An entry of length one fails with the no-response text.
                            if (resSeq_En.First().Count > 1)
                            {
                                if (resSeq_En.First()[1].msgType == MsgType.ACK || resSeq_En.First()[1].msgType == MsgType.ATN)
                                {
                                    _powerTransferTest.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    _powerTransferTest.UpdateTestResult(TestResult.FAIL);
                                }
                                _powerTransferTest.UpdateTestDesc(string.Format("Logged Response for 1st inserted SRQ/en is {0}", resSeq_En.First()[1].msgType));
                            }
                            else
                            {
                                _powerTransferTest.UpdateTestResult(TestResult.FAIL);
                                _powerTransferTest.UpdateTestDesc("No response for 1st inserted SRQ/en data packet");
                            }


                            // Exactly one ACK or ATN across all entries passes. Example: replies
                            // ACK, NAK, NAK, NAK, NAK give numACK 1; ACK in two sequences gives 2
                            // and FAIL.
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


                            // Counting from index 1 leaves out the first sequence, so with the
                            // example above numNAK is 4 and meets the minimum of four.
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
                        else
                        {
                            // Fewer than five End Negotiation entries fail all three checks with
                            // the same text. This overrides the sequence PASS set above.
                            _powerTransferTest.UpdateTestResult(TestResult.FAIL);
                            _powerTransferTest.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                            _sequenceCheck.UpdateTestResult(TestResult.FAIL);
                            _sequenceCheck.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                            _SRQenTest.UpdateTestResult(TestResult.FAIL);
                            _SRQenTest.UpdateTestDesc("Tester failed to send SRQ/en data packet for 5 times.");
                        }

                        // Added in both branches above, so these entries always carry a result on
                        // this path.
                        qITest.AddTest(_powerTransferTest);
                        qITest.AddTest(_SRQenTest);
                    }
                    else
                    {
                        // With fewer than five kept sequences the sequence check fails regardless.
                        // Five or more Renegotiate packets select the text about missing ACK/ATN
                        // and NAKs; fewer select the text about the sequence not being sent.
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

                    // Added after every branch that can change it.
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
                // Failure is recorded on qITest itself, not on a child entry.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Could not validate the captured messages, verify setup and re-run");

            }
            return result;
        }

        /// <summary>
        /// Lists two expected packets in order, a Renegotiate and then a Specific Request, with
        /// texts for received and not yet received. The 2 passed to StatusMessage equals the
        /// element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmsgelements = new List<StatusMessageElement>();
            StatusMessageElement _NegoTesterToBSUT_StartService = new StatusMessageElement(MsgType.Renegotiate, false, 1, MsgDecodedEnum.IDENTIFICATIONRESPONSE);
            _NegoTesterToBSUT_StartService.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            _NegoTesterToBSUT_StartService.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            statusmsgelements.Add(_NegoTesterToBSUT_StartService);
            StatusMessageElement _SSQTesterToBSUT_NegoSSQ = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.IDENTIFICATIONRESPONSE);
            _SSQTesterToBSUT_NegoSSQ.strReceivedExpData = "Tester sent SRQ data packet.";
            _SSQTesterToBSUT_NegoSSQ.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            statusmsgelements.Add(_SSQTesterToBSUT_NegoSSQ);
            return new StatusMessage( statusmsgelements,2);
        }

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
    }
}
