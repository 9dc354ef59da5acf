/*
 * Runs one power-transfer test for a CPX coil and then grades what was captured. ExecuteTestcase
 * starts the tester service and the test case. It has the user remove the device and then place
 * the CPX coil, waits for the expected message sequence, and stores the captured messages as a
 * single validation helper. ValidateTest must run after that, because it reads only the first
 * stored helper and builds up to five sub-results under the test's result object.
 * ValidateTestcaseResponse is a separate path that grades a scope capture file, and AddStatusMsgs
 * supplies the progress prompts shown while ExecuteTestcase waits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using AppFrameWork;

using TelroTraTPR;


using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case built on TCExecutionAbstract: the base class supplies ObjComm, testCase and
    /// qIvalidationhelpers, which are shared between the execution and validation methods.
    /// </summary>
    class TEST_PTX_CPX_RNG_S07_QUASALIA_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Does nothing unless the test is selected, and returns false on both paths. The captured
        /// messages reach validation only through qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetValue = false;

            if (this.testCase.TestResultObject.m_IsSelected == true)
            {
                this.ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                CoilType coilType = CoilType.CPX;

                this.ObjComm.StartTestCase_V_1_3(47, coilType, SectionID.PTM, true, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.eQiCertification_V_1_3_3);

                // The GPP removal prompt comes before the CPX placement prompt, so the user starts
                // with an empty setup.
                this.ObjComm.Pol_UserInteractions(TestAction.RemoveDUT, CoilType.GPP, true, true, false);

                //In GUI: Place CPX in PPM as instructed and press Start.
                this.ObjComm.Pol_UserInteractions(TestAction.PTM, coilType, true, false, false);

                // Blocks until the messages described by AddStatusMsgs arrive or the five-minute
                // delay runs out. The status list also drives the on-screen prompts during the
                // wait.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._5_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Every captured message is stored in one helper with no compliance subtest, and
                // ValidateTest reads this helper back as element 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));

                this.ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }

            return bRetValue;
        }

        /// <summary>
        /// An empty helper list means execution never captured anything, so the overall result is
        /// INCOMPLETE instead of FAIL. Returns false in both branches.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetValue = false;

            if (this.qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bRetValue;
        }

        /// <summary>
        /// Builds the sub-results in order (power transfer, SRQ/RP fields, sequence count, ACK
        /// response, FSK modulation depth) and adds each one to qITest. Which of them are added
        /// depends on how far the capture got.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetValue = false;

            try
            {
                QITestResult powerTransferTest = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
                QITestResult srqRpTest = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/fsk and RP/0 data packet", 2);
                QITestResult sequenceTest = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify Sequence of packets", 3);
                QITestResult responseTest = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Response of SRQ/fsk", 4);
                QITestResult modulationDepthTest = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify FSK modulation depth for first five response patterns", 5);

                // Response starts as FAIL, so it can end as PASS only if an ACK is found below.
                responseTest.UpdateTestResult(TestResult.FAIL);

                // Splits the capture into groups that each run from attach to shutdown. With no
                // groups, the else branch near the end reports that power transfer was never
                // entered.
                List<List<QIMsg>> ptGroups = this.ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out List<QIMsg> shutdownMsgs);

                if (ptGroups.Count > 0)
                {
                    List<List<QIMsg>> Sequences_List = new List<List<QIMsg>>();
                    // A sequence is Renegotiate, then Specific_Request, then RP0, and the code
                    // below reads each sequence by those positions.
                    List<MsgType> sequenceTypes = new List<MsgType>() { MsgType.Renegotiate, MsgType.Specific_Request, MsgType.RP0 };
                    QIMsg srqMsg = null;
                    QIMsg rpMsg = null;
                    QIMsg responseMsg = null;

                    // Scans the groups in order until one holds more than two sequences.
                    // Sequences_List is reset for each group, so after the loop it holds that
                    // group's sequences, or otherwise whatever the last group yielded, which is
                    // fewer than three.
                    for (int groupIndex = 0; groupIndex < ptGroups.Count; groupIndex++)
                    {
                        Sequences_List = new List<List<QIMsg>>();
                        List<List<QIMsg>> sequences = this.ObjComm.objhelper.GetListOfQImsgSequencefromList(ptGroups[groupIndex], sequenceTypes, -1, true);
                        if (sequences.Count > 0)
                        {
                            Sequences_List.AddRange(sequences);
                            if (Sequences_List.Count > 2)
                            {
                                // The group only counts as having reached power transfer if it
                                // contains a Signal_Strength or RP0 packet. It is added once,
                                // before the break.
                                QIMsg ptMsg = ptGroups[groupIndex].Find(x => x.msgType == MsgType.Signal_Strength || x.msgType == MsgType.RP0);
                                if (ptMsg != null)
                                    powerTransferTest.UpdateTestResult(TestResult.PASS);
                                else
                                {
                                    powerTransferTest.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.", -1);
                                    powerTransferTest.UpdateTestResult(TestResult.INCOMPLETE);
                                }
                                qITest.AddTest(powerTransferTest, true);
                                break;
                            }
                        }
                    }

                    // Three or more sequences in one attach-to-shutdown group are required. For
                    // example, a group with two sequences sends the flow to the else branch and
                    // reports the sequence sub-result as INCOMPLETE.
                    if (Sequences_List.Count > 2)
                    {
                        for (int seqIndex = 0; seqIndex < Sequences_List.Count; seqIndex++)
                        {
                            // Element 1 is read as the SRQ and the last element as the RP,
                            // following the order set in sequenceTypes.
                            srqMsg = Sequences_List[seqIndex][1];
                            rpMsg = Sequences_List[seqIndex].Last();
                            if (srqMsg != null)
                            {
                                QIMsgElement requestElement = this.ObjComm.objhelper.GetQIdecodedElement(srqMsg.iMsgElements, MsgDecodedEnum.SRQ_REQUEST);
                                QIMsgElement polarityElement = this.ObjComm.objhelper.GetQIdecodedElement(srqMsg.iMsgElements, MsgDecodedEnum.SRQ_FSK_POLARITY);
                                QIMsgElement depthElement = this.ObjComm.objhelper.GetQIdecodedElement(srqMsg.iMsgElements, MsgDecodedEnum.SRQ_FSK_DEPTH);
                                // Points the SRQ/RP sub-result at this SRQ packet. Each later
                                // sequence moves it on, so it ends on the last SRQ inspected.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(srqRpTest, srqMsg.GlobalPktIndex, srqMsg.dStartTime, srqMsg.dStartTime);

                                // All three decoded SRQ fields must be present and match: request
                                // 3, FSK polarity 0 and FSK depth 3. A missing element counts the
                                // same as a wrong value.
                                if (requestElement != null && requestElement.DecodedVal == 3 && polarityElement != null && polarityElement.DecodedVal == 0 && depthElement != null && depthElement.DecodedVal == 3)
                                {
                                    if (rpMsg != null)
                                    {
                                        QIMsgElement modeElement = this.ObjComm.objhelper.GetQIdecodedElement(rpMsg.iMsgElements, MsgDecodedEnum.RP_MODE);
                                        if (modeElement != null && modeElement.DecodedVal == 0)
                                        {
                                            srqRpTest.UpdateTestResult(TestResult.PASS);
                                            // Looks up the reply to this SRQ in the full message
                                            // list, not just the group. Only an ACK counts.
                                            responseMsg = this.ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, srqMsg, MsgDecodedEnum.DIGITAL_PING_TENTITY);
                                            if (responseMsg != null && responseMsg.msgType == MsgType.ACK)
                                            {
                                                // Sets the result directly as well as adding the
                                                // test. The first ACK found ends the sequence loop,
                                                // so later sequences are not checked.
                                                responseTest.TestResult = TestResult.PASS;
                                                responseTest.UpdateTestDesc($"Response generated for SRQ/fsk packet at {StaticHelpers.FormatTime(responseMsg.dStartTime, Units.MILLI)} is ACK.", -1);
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(responseTest, responseMsg.GlobalPktIndex, responseMsg.dStartTime, responseMsg.dStartTime);
                                                qITest.AddTest(responseTest, true);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            srqRpTest.UpdateTestResult(TestResult.INCOMPLETE);
                                            srqRpTest.UpdateTestDesc("Tester failed to set Mode field in RP packet as 0.", -1);
                                        }
                                    }
                                }
                                else
                                {
                                    srqRpTest.UpdateTestResult(TestResult.INCOMPLETE);
                                    srqRpTest.UpdateTestDesc("Tester failed to set required fields in SRQ/fsk.", -1);
                                }
                            }
                        }
                        qITest.AddTest(srqRpTest, true);

                        // Without any ACK, response is added here as FAIL with its reason. This is
                        // the only place it is added on that path.
                        if (responseTest.TestResult != TestResult.PASS)
                        {
                            responseTest.UpdateTestResult(TestResult.FAIL);
                            responseTest.UpdateTestDesc("TPR unable to log atleast one ACK Response for SRQ/fsk packet", -1);
                            qITest.AddTest(responseTest, true);
                        }

                        // Reaching this point means at least three sequences were captured, so
                        // this sub-result always passes and reports the count.
                        sequenceTest.UpdateTestResult(TestResult.PASS);
                        sequenceTest.UpdateTestDesc($"Tester sent sequence of messages i.e, NEGO SRQ/Fsk RP/0 for {Sequences_List.Count} times.", -1);
                        qITest.AddTest(sequenceTest, true);

                        // Response patterns are only taken after the last packet of the last
                        // captured sequence; the Count > 2 guard above ensures Sequences_List
                        // holds at least three sequences.
                        List<AssersionMsg> responsePatterns = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > Sequences_List.Last().Last().dStartTime && x.msgType == MsgType.ResponsePattern);

                        // Fewer than five response patterns after the last sequence means there is
                        // not enough data to judge, which gives INCOMPLETE rather than FAIL.
                        if (responsePatterns.Count >= 5)
                        {
                            // Checks the first five patterns in capture order and stops at the
                            // first one out of range. For example, a value of -40 is inside the
                            // open interval and passes, while -80 fails and breaks before its
                            // measurement is recorded.
                            for (int index = 0; index < 5; index++)
                            {
                                double modulationDepth = responsePatterns[index].F_operatingFreq_kHz;
                                if (modulationDepth > -75.25 && modulationDepth < -15.25)
                                {
                                    modulationDepthTest.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    modulationDepthTest.UpdateTestResult(TestResult.FAIL);
                                    modulationDepthTest.UpdateTestDesc($"Measured modulation depth is not in limits at {StaticHelpers.FormatTime(responsePatterns[index].dStartTime, Units.MILLI)}", -1);
                                    break;
                                }
                                // A measurement is recorded only for each pattern that passed the
                                // check, so a failure leaves fewer than five entries.
                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FSK_modulation_depth, responsePatterns[index]?.dStartTime.ToString(), modulationDepth, Measurement_Unit.Second, Measurement_Unit_Prefix.Nano));
                            }
                            // The summary text is added only if no pattern failed, so it never
                            // overwrites a failure description.
                            if (modulationDepthTest.TestResult == TestResult.PASS)
                                modulationDepthTest.UpdateTestDesc("FSK modulation depth of the first five Response Patterns following data packets following the last inserted data packet sequence are in the limits[-63.25ns ~ -30.25ns]", -1);
                        }
                        else
                        {
                            modulationDepthTest.UpdateTestResult(TestResult.INCOMPLETE);
                            modulationDepthTest.UpdateTestDesc("BSUT failed to send atleast 5 Response patterns after last inserted data packet", -1);
                        }
                        qITest.AddTest(modulationDepthTest, true);
                    }
                    else
                    {
                        sequenceTest.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/Fsk RP/0 for 3 times in single Power transfer contract.", -1);
                        sequenceTest.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest.AddTest(sequenceTest, true);
                    }
                }
                else
                {
                    powerTransferTest.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.", -1);
                    powerTransferTest.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.AddTest(powerTransferTest, true);
                }
            }
            catch (Exception exception)
            {
                // Exceptions are only logged. Sub-results already added stay on qITest, and the
                // method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLevelException, testCase.TestId + " --> ValidateTest()" + exception);
            }


            return bRetValue;
        }
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Grades a scope capture file directly. Returns false when the file exists but the
        /// measured difference is too small to use, and true otherwise, including when the file is
        /// missing.
        /// </summary>
        public bool ValidateTestcaseResponse(QITestResult itest, string Filelocation)
        {
            bool bRetValue = true;
            if (System.IO.File.Exists(Filelocation))
            {
                QISignalLane signalLane = new QISignalLane();
                signalLane.ReadSignal(Filelocation, 45);
                // Edge crossings are computed over the whole data buffer, between the signal's
                // high and low values, before the modulation depth can be derived.
                signalLane.UpdateEdgeCrossings(signalLane.m_Signal.HighValue, signalLane.m_Signal.LowValue, 0, signalLane.m_Signal.DataChunkBuffer.Length);
                signalLane.GetFrequencyModulationDepth(-15, out double t1_t2,out double secCyleLengthStd,out double modCyleLengthStd,ModuleHelperTPR.scopeModeOfRun, null, null);
                
                // Differences strictly between -5 and 5 are treated as unusable: itest is left
                // unchanged and the method returns false.
                if ((t1_t2 <= -5 || t1_t2 >= 5))
                {
                    // The sign is flipped before the range check. For example, a measured 40
                    // becomes -40, which falls inside [-63.25, -30.25] and gives PASS.
                    t1_t2 = -t1_t2;
                    if (t1_t2 >= -63.25 && t1_t2 <= -30.25)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);

                    itest.UpdateTestDesc($"Difference of the average cycle lengths is :{t1_t2.ToString("#0.0#")}ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]",-1);

                    // The operating-cycle standard deviation is checked against an 8 ns limit with
                    // its own result and description update. The same pattern follows for the
                    // modulation cycle.
                    if (secCyleLengthStd <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);

                    itest.UpdateTestDesc($"standard deviation of f_op is :{secCyleLengthStd.ToString("#0.0#")}ns Limit :[<=8ns]", -1);

                    if (modCyleLengthStd <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    
                    itest.UpdateTestDesc($"standard deviation of f_mod is :{modCyleLengthStd.ToString("#0.0#")}ns Limit :[<=8ns]", -1);
                }
                else
                    bRetValue = false;
            }
            else
            {
                // A missing file marks itest INCOMPLETE only when the overall test has not already
                // passed.
                if (this.testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                    itest.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.", -1);
                }
            }
            return bRetValue;
        }


        //For Displaying Status Messages

                        //TEST_PTX_CPX_RNG_S07_QUASALIA_002
                        public StatusMessage AddStatusMsgs()
        {
            // Lists the four packets the wait expects, in order: Signal_Strength, Renegotiate,
            // Specific_Request and RP0. Each one has texts for the received and not-received
            // states. Only the RP0 entry gives an expected decoded value, RP mode 0. The list is
            // wrapped in a StatusMessage with a count of 4, matching the four elements.
            List<StatusMessageElement> smsgs = new List<StatusMessageElement>();

            StatusMessageElement m0 = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.DIGITAL_PING_TENTITY, null);
            m0.strReceivedExpData = "Tester establishes Communication with BSUT.";
            m0.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            smsgs.Add(m0);

            StatusMessageElement m1 = new StatusMessageElement(MsgType.Renegotiate, false, 2, MsgDecodedEnum.DIGITAL_PING_TENTITY, null);
            m1.strReceivedExpData = "Tester sent NEGO data packet.";
            m1.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            smsgs.Add(m1);

            StatusMessageElement m2 = new StatusMessageElement(MsgType.Specific_Request, false, 3, MsgDecodedEnum.SRQ_FSK_DEPTH, null);
            m2.strReceivedExpData = "Tester sent SRQ/fsk data packet.";
            m2.strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!";
            smsgs.Add(m2);

            StatusMessageElement m3 = new StatusMessageElement(MsgType.RP0, false, 4, MsgDecodedEnum.RP_MODE, 0);
            m3.strReceivedExpData = "Tester sent RP/0 data packet.";
            m3.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            smsgs.Add(m3);



            return (new StatusMessage(smsgs, 4));
        }
    }
}
