/*
 * Runs a Qi power-transfer-phase test in which the tester sends repeated sequences of NEGO,
 * SRQ/fsk and CE packets, then grades the captured traffic. ExecuteTestcase starts the service,
 * starts the test case with coil 15, and starts negotiation and charging. It then waits for the
 * messages listed by AddStatusMsgs and stores the updated messages as one validation helper in
 * qIvalidationhelpers. ValidateTest later reads that shared list, so execution must come first,
 * and hands the first helper to ValidateSubTest, which records up to five sub-results.
 * ValidateTestcaseResponse separately grades cycle-length statistics read from a scope capture
 * file.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Overrides the execution and validation entry points of TCExecutionAbstract and reads the
    /// testCase, ObjComm and qIvalidationhelpers members it inherits.
    /// </summary>
    class TEST_PTX_CPX_RNG_S07_QUASALIA_001 : TCExecutionAbstract
    {
        /// <summary>
        /// An unselected test does nothing here, which leaves qIvalidationhelpers empty so
        /// ValidateTest reports Inconclusive.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bStatus = false;
            try
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.Start_Service(testCase.TestId.ToString(),null,false,223);
                    CoilType coiltype = CoilType.Coil_15;
                    // The same coil value is later passed to Start_Charging and stored in the
                    // helper, so all three steps agree on the coil.
                    ObjComm.StartTestCase_V_1_3(46, coiltype);
                    ObjComm.Pol_UserInteractions(TestAction.StartNegotiation);
                    ObjComm.Pol_UserInteractions(TestAction.Start_Charging,coiltype);
                    // Counting starts from iFWmsupdateCount, and the StatusMessage built by
                    // AddStatusMsgs lists the four packets the wait tracks, up to the five-minute
                    // delay.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Only one helper is added per run, and ValidateTest reads only index 0; it is
                    // tagged Mandatory.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, coiltype));

                    // Reached only when no earlier step threw.
                    ObjComm.Stop_Service(testCase.TestId.ToString(),null,false);
                }
            }
            catch (Exception e)
            {
               
                // The exception propagates unchanged, and Stop_Service above is then not reached.
                throw;
            }

            return bStatus;
        }
        /// <summary>
        /// Scope-triggered run of the same sequence: it neither starts nor stops the service and
        /// adds no validation helper, so ValidateTest does not see its messages.
        /// </summary>
        public void ExecuteTestCase(ScopeControl scope, MsgType msgType, SpecificRequest specificRequest, int ipacketcount)
        {
            try
            {
                // Forced-stop or skip flags end the run before the scope is armed or any counter
                // is changed.
                if (CommonHelper.ForceStoptestCase) return;
                if (CommonHelper.IsSkip_testCase) return;


                // Baseline for waitforvalidMsgs, so only assertion messages arriving after this
                // point are counted.
                ObjComm.iFWmsupdateCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                // The scope is armed for a single capture before the packet trigger is set and
                // before negotiation starts.
                scope.RunSingle();

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, msgType,
                        false, GeneralRequest.EPP, specificRequest, ipacketcount, 9);

                CoilType coiltype = CoilType.Coil_15;
                ObjComm.StartTestCase_V_1_3(46, coiltype);
                ObjComm.Pol_UserInteractions(TestAction.StartNegotiation);
                // Unlike ExecuteTestcase, a pause separates the start of negotiation from the
                // start of charging.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Start_Charging,coiltype);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
            }
            catch (Exception ex)
            {
               
                throw;
            }

        }
        /// <summary>
        /// The outcome goes into testCase.TestResultObject through ValidateSubTest; the return
        /// value stays false in every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is judged, even if more were added.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bStatus;
        }
        /// <summary>
        /// Splits the helper's messages into groups, searches each group for NEGO, SRQ/fsk and CE
        /// sequences, and uses the first group with at least three of them for sub-tests 1 to 5.
        /// Exceptions are logged rather than rethrown, so sub-results added before a failure stay
        /// on qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            try
            {
                QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
                QITestResult itest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/fsk data packet", 2);
                QITestResult itest3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Sequence of packets", 3);
                QITestResult itest4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Response of SRQ/fsk", 4);
                QITestResult itest5 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify FSK modulation depth for first five response patterns", 5);
                // Starts as FAIL so that only a Renegotiate response to an SRQ/fsk packet can turn
                // it into a pass.
                itest4.TestResult = TestResult.FAIL;
                List<QIMsg> CommonList;
                List<List<QIMsg>> attachtoshutdown = ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out CommonList);
                // No groups at all gives Inconclusive on itest1 through the else branch below.
                if (attachtoshutdown.Count > 0)
                {
                    List<List<QIMsg>> Sequences_List = new List<List<QIMsg>>();
                    List<MsgType> CommonMsgTypes = new List<MsgType>();
                    // The order requested here is why the validation below reads element 1 of each
                    // sequence as the SRQ/fsk packet.
                    List<MsgType> SequenceMsgtypes = new List<MsgType>
                    {
                        MsgType.DataPkt_SpecReq,
                        MsgType.DataPkt_Specreq_ClearConditional,
                        MsgType.RC
                    };
                    QIMsg ReceivedMessage = null;
                    QIMsg matchingResponse = null;

                    for (int iShutDowncount = 0; iShutDowncount < attachtoshutdown.Count; iShutDowncount++)
                    {
                        // Reset for every group, so sequences from different groups are never
                        // pooled and the count always describes a single group.
                        Sequences_List = new List<List<QIMsg>>();
                        List<List<QIMsg>> Response_Sequences_List = ObjComm.objhelper.GetListOfQImsgSequencefromList(attachtoshutdown[iShutDowncount],
                            SequenceMsgtypes, -1, true);

                        if (Response_Sequences_List.Count > 0)
                        {
                            Sequences_List.AddRange(Response_Sequences_List);
                            if (Sequences_List.Count > 2)//after getting 3 sequences we are validating whether BSUT entered into power transfer or not
                            {
                                // The presence of any RC message in the chosen group is taken as
                                // the sign that power transfer was entered.
                                QIMsg ctrl_error = attachtoshutdown[iShutDowncount].Find(x => x.msgType == MsgType.RC || (int)x.msgType == (int)MsgType.RC);
                                if (ctrl_error != null)
                                    itest1.UpdateTestResult(TestResult.PASS);
                                else
                                {
                                    itest1.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                                }

                                // itest1 is added only when some group reaches three sequences;
                                // otherwise itest3 reports Inconclusive instead.
                                qITest.AddTest(itest1);
                                break;
                            }
                        }

                    }
                    // Example: if the second group yields four sequences, the loop stops there and
                    // this branch grades those four; if no group reaches three, Sequences_List
                    // holds the last group's sequences and the else branch runs.
                    if (Sequences_List.Count > 2)
                    {
                        for (int i = 0; i < Sequences_List.Count; i++)
                        {
                            // Relies on every returned sequence holding at least two messages.
                            ReceivedMessage = Sequences_List[i][1];
                            if (ReceivedMessage != null)
                            {
                                QIMsgElement protocolelem = ObjComm.objhelper.GetQIdecodedElement(ReceivedMessage.iMsgElements, MsgDecodedEnum.data_value_protocol);
                                QIMsgElement instanceelement = ObjComm.objhelper.GetQIdecodedElement(ReceivedMessage.iMsgElements, MsgDecodedEnum.instance); //instance
                                QIMsgElement controlelemet = ObjComm.objhelper.GetQIdecodedElement(ReceivedMessage.iMsgElements, MsgDecodedEnum.data_value_control);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(itest2, ReceivedMessage.GlobalPktIndex, ReceivedMessage.dStartTime, ReceivedMessage.dStartTime);
                                // All three decoded elements must exist and match; a missing
                                // element is treated the same as a wrong value and gives
                                // Inconclusive.
                                if (protocolelem != null && protocolelem.DecodedVal == 3 && instanceelement != null &&
                                    instanceelement.DecodedVal == 0x0000 && controlelemet != null && controlelemet.DecodedVal == 3)
                                {
                                    itest2.UpdateTestResult(TestResult.PASS);
                                    // The response is searched in all of the helper's messages,
                                    // and only a Renegotiate reply counts as the ACK the
                                    // description reports.
                                    matchingResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ReceivedMessage, MsgDecodedEnum.control_cap);
                                    if (matchingResponse != null && matchingResponse.msgType == MsgType.Renegotiate)
                                    {
                                        itest4.TestResult = TestResult.PASS;
                                        itest4.UpdateTestDesc($"Response generated for SRQ/fsk packet at {StaticHelpers.FormatTime(matchingResponse.dStartTime)} is ACK.");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(itest4, matchingResponse.GlobalPktIndex, matchingResponse.dStartTime, matchingResponse.dStartTime);
                                        qITest.AddTest(itest4, true);
                                        // Scanning stops at the first acknowledged SRQ/fsk, so the
                                        // fields of later sequences are not checked.
                                        break;
                                    }

                                }

                                else
                                {
                                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    itest2.UpdateTestDesc("Tester failed to set required fields in SRQ/fsk..");
                                }
                            }
                        }
                        qITest.AddTest(itest2);
                        // itest4 is added exactly once: either above with the ACK, or here with
                        // FAIL.
                        if (itest4.TestResult != TestResult.PASS)
                        {
                            itest4.UpdateTestResult(TestResult.FAIL);
                            itest4.UpdateTestDesc("TPR unable to log atleast one ACK Response for SRQ/fsk packet");
                            qITest.AddTest(itest4, true);
                        }

                        // Now validate the first five response patterns after the last data packet sequence
                        itest3.UpdateTestResult(TestResult.PASS);
                        // The reported count is the number of sequences in the chosen group, for
                        // example 4 if that group yielded four.
                        itest3.UpdateTestDesc($"Tester sent sequence of messages i.e, NEGO SRQ/Fsk CE for {(Sequences_List.Count).ToString()} times.");

                        qITest.AddTest(itest3);

                        // Sequences_List.Last() is safe to index because this branch runs only when
                        // the list holds at least three sequences.
                        List< AssersionMsg> Responsesfskpattern = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > Sequences_List.Last().Last().dStartTime
                                   && x.msgType == MsgType.FSKModDepthResults);
                        // Only the first five FSKModDepthResults strictly after the last message
                        // of the last sequence are judged. Fewer than five gives Inconclusive,
                        // not Fail, so a short capture never reads as a device fault.
                        if (Responsesfskpattern.Count >= 5)
                        {
                            // The loop stops at the first value out of range, so measurements are
                            // recorded only for the patterns before it; if the third fails, two
                            // are recorded and the third's time goes into the description.
                            for (int i = 0; i < 5; i++)
                            {
                                double charge_startResponse_fopd = Responsesfskpattern[i].F_operatingFreq_kHz;

                                // Both bounds are excluded, so exactly -75.25 or -15.25 gives
                                // FAIL.
                                if (charge_startResponse_fopd > -75.25 && charge_startResponse_fopd < -15.25)
                                {
                                    itest5.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    itest5.UpdateTestResult(TestResult.FAIL);
                                    itest5.UpdateTestDesc($"Measured modulation depth is not in limits at {StaticHelpers.FormatTime(Responsesfskpattern[i].dStartTime)}");
                                    break;
                                }
                                // Add measurements
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.ResponsessPatterns, Responsesfskpattern[i]?.dStartTime.ToString(), charge_startResponse_fopd, Measurement_Unit.µS, Measurement_Unit_Prefix.micro));
                            }

                            // The limits text is written only when all five values passed; a FAIL
                            // keeps the time of the failing pattern.
                            if (itest5.TestResult == TestResult.PASS)
                                itest5.UpdateTestDesc("FSK modulation depth of the first five Response Patterns following data packets following the last inserted data packet sequence are in the limits" +
                                    "[-63.25ns ~ -30.25ns]");
                        }
                        else
                        {
                            itest5.UpdateTestResult(TestResult.INCONCLUSIVE);
                            itest5.UpdateTestDesc("BSUT failed to send atleast 5 Response patterns after last inserted data packet");
                        }
                        // itest5 is added whether the five patterns were found or not.
                        qITest.AddTest(itest5);
                    }
                    else
                    {
                        itest3.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/Fsk CE for 3 times in single Power transfer contract.");
                        itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest.AddTest(itest3);
                    }
                }
                else
                {
                    itest1.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(itest1);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId +
                    " --> ValidateTest()" + ex);
            }
            return bStatus;
        }

        /// <summary>
        /// Reads a capture file, finds edge crossings over the whole buffer, and derives the
        /// average cycle-length difference and the two spread values used as the f_op and f_mod
        /// statistics. It returns false only when the file exists and the difference lies strictly
        /// between -5 and 5, in which case itest is left untouched; a missing file returns true.
        /// </summary>
        public bool ValidateTestcaseResponse(QITestResult itest, string Filelocation)
        {
            bool Validate = true;
            if (File.Exists(Filelocation))
            {
                QISignalLane ReadLaneList = new QISignalLane();
                ReadLaneList.ReadSignal(Filelocation, 45);
                ReadLaneList.UpdateEdgeCrossings(ReadLaneList.m_Signal.HighValue, ReadLaneList.m_Signal.LowValue, 0, ReadLaneList.m_Signal.DataChunkBuffer.Length);
                double AvgStartAvg1CycleLength = 0;
                double StandardDeviation = 0;
                double Thresholdvalue = 0;
                ReadLaneList.GetFrequencyModulationDepth(-15, out AvgStartAvg1CycleLength, out StandardDeviation, out Thresholdvalue, ModuleHelperTPR.scopeModeOfRun);
                //Avg1 - Avg2 stat should be between -63.25 ns ~ -30.25 ns
                if (!(AvgStartAvg1CycleLength > -5 && AvgStartAvg1CycleLength < 5))
                {
                    // The sign is flipped before the limit check. For example, a measured 40
                    // becomes -40, which is inside [-63.25, -30.25] and passes, while a measured
                    // -40 becomes 40 and fails.
                    AvgStartAvg1CycleLength = -AvgStartAvg1CycleLength;

                    if (AvgStartAvg1CycleLength >= -63.25 && AvgStartAvg1CycleLength <= -30.25)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);

                    itest.UpdateTestDesc("Difference of the average cycle lengths is :" + AvgStartAvg1CycleLength.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                    // A later check never turns an earlier failure into a pass, so any failed
                    // check decides the final result.
                    if (StandardDeviation <= 8)
                        //f_op stat should be less than 8ns
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);

                    itest.UpdateTestDesc("standard deviation of f_op is :" + StandardDeviation.ToString("#0.0#") + "ns Limit :[<=8ns]");

                    if (Thresholdvalue <= 8)
                        //f_mod stat should be less than 8ns
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);

                    itest.UpdateTestDesc("standard deviation of f_mod is :" + Thresholdvalue.ToString("#0.0#") + "ns Limit :[<=8ns]");
                }
                else
                    Validate = false;
            }
            else
            if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
            }
            return Validate;

        }
        /// <summary>
        /// Builds a new status list on each call for both run methods: RC, NEGO, SRQ/fsk and CE,
        /// indexed 1 to 4 in the order the tester is expected to see them, each with a message for
        /// the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> strmsgElements = new List<StatusMessageElement>();
            //tester established communication with BSUT  
            StatusMessageElement Selement1 = new StatusMessageElement(MsgType.RC, false, 1, MsgDecodedEnum.control_cap)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            strmsgElements.Add(Selement1);
            //  3 cycles of NEGO with BSUT
            StatusMessageElement Selement2 = new StatusMessageElement(MsgType.DataPkt_SpecReq, false, 2, MsgDecodedEnum.control_cap)
            {
                strReceivedExpData = "Tester sent NEGO data packet.",
                strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!"
            };
            strmsgElements.Add(Selement2);
            //tester sent SRQ/fsk packets to BSUT
            StatusMessageElement Selement3 = new StatusMessageElement(MsgType.DataPkt_Specreq_ClearConditional, false, 3, MsgDecodedEnum.data_value_control)
            {
                strReceivedExpData = "Tester sent SRQ/fsk data packet.",
                strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!"
            };
            strmsgElements.Add(Selement3);
            //tester sent CE packet

            StatusMessageElement Selement4 = new StatusMessageElement(MsgType.RC, false, 4, MsgDecodedEnum.control_cap)
            {
                strReceivedExpData = "Tester sent CE data packet.",
                strNotreceivedExpData = "Tester yet to send CE data packet, please adjust the coil!"
            };

            strmsgElements.Add(Selement4);
            // The count passed here equals the number of elements added above.
            return new StatusMessage(strmsgElements, 4);
        }
    }
}
