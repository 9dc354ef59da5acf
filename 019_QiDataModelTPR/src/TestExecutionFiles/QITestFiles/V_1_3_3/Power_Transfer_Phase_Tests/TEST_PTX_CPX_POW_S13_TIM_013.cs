/*
 * Runs and checks one power transfer test in which the tester inserts ADT/6e data packets.
 * ExecuteTestcase starts the service. Only when the test is selected does it build the payload,
 * start the session, run the START and STOP user interactions, wait for the packets listed by
 * AddStatusMsgs, and store the capture as one QIvalidationhelper. ValidateTest passes the first
 * stored helper to ValidateSubTest, which adds numbered subresults for the phase, the packet, five
 * RP/0, CE, ADT/6e sequences with their response times, and the spacing of the ADT/6e responses.
 * ExecuteTestcase must run first, because only it fills qIvalidationhelpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_TIM_013 : TCExecutionAbstract
    {
        /// <summary>
        /// The capture is handed to ValidateTest through qIvalidationhelpers, and the returned flag
        /// stays false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool breturn = false;
            // The service is started here and stopped at the end whether or not the test is
            // selected, so an unselected run opens and closes it without capturing anything.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is the byte 102 followed by whatever UpdatePayload returns for that
                // same value.
                List<byte> gpayload = new List<byte>{102};
                gpayload.AddRange(ObjComm.objhelper.UpdatePayload(102));
                CoilType eCoilType = CoilType.ProtoLE;
                // eCoilType is reused for the STOP interaction and for the helper, so the session,
                // the interaction and the stored capture all name the same coil.
                ObjComm.StartTestCase_V_1_3(3, eCoilType, SectionID.ProtoV6BSUT, true, true, gpayload, false, -1, true, 0, false, false);

                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.PrimaryCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.STOP, eCoilType,true,true);
                // Blocks until the packets described by AddStatusMsgs are seen or the
                // _2_MinutesDelay limit passes; the capture is then read with Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, eCoilType));
            }
            
            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return breturn;
        }

        public override bool ValidateTest()
        {
            bool breturn = false;
            // An empty list means nothing was captured, as when the test was not selected, so the
            // result becomes INCONCLUSIVE with a setup hint instead of running the checks.
            if (qIvalidationhelpers.Count > 0)
            {
                breturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the result already held by the object after ValidateSubTest has added
                // its subresults.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return breturn;
        }

        /// <summary>
        /// Checks run in stages, each gated on the one before, and the subresults carry fixed ids 1
        /// to 5. Ids 3 and 4 are added once per loop pass. An exception is logged, and any
        /// subresults already added stay on qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool breturn = false;
            try
            {
                //newly created test objects for each validate methods
                QITestResult qitest_Power_Transfer_Phase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qitest_ADT_6e = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6e packet", 2);
                QITestResult qitest_QI_Packets_Sequence = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                QITestResult qitest_T_Response = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/6e packet", 4);
                QITestResult qitest_ADT_6e_Response_Timings = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6e response packets timing", 5);

                // This lookup only tests for a power transfer phase holding a valid ADT/6e; when
                // one exists, the variable is replaced by what GetMaxPhaseMsgs returns, and every
                // later check reads that phase.
                QIPhaseControl maxpowerTransferPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.DFU_ADT_6e, -1, MsgDecodedEnum.Valid, false);
                if (maxpowerTransferPhase != null)
                {
                    maxpowerTransferPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.DFU_ADT_6e);
                    qitest_Power_Transfer_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qitest_Power_Transfer_Phase);

                    // The first ADT/6e of the chosen phase supplies the time and packet index
                    // attached to subresult 2.
                    QIMsg gexpq = ObjComm.objhelper.GetExpectedPacketfromPhase(maxpowerTransferPhase, MsgType.DFU_ADT_6e, 1);
                    if (gexpq != null)
                    {
                        qitest_ADT_6e.UpdateTestResult(TestResult.PASS);
                        qitest_ADT_6e.UpdateTestDesc("Tester sent ADT/6e packet at " + StaticHelpers.FormatTime(gexpq.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qitest_ADT_6e, gexpq.GlobalPktIndex, gexpq.dStartTime,gexpq.dStopTime);
                        qITest.AddTest(qitest_ADT_6e);

                        // The expected order of one inserted sequence; the last type is the ADT/6e
                        // whose response is timed below.
                        List<MsgType> msgtypes = new List<MsgType> { MsgType.RP_0, MsgType.CommandsMsgType__Extended_ID, MsgType.DFU_ADT_6e };
                        
                        List<MsgType> msg_order;
                        for (int i = 0; i < 5; i++)
                        {
                            // i is passed as the occurrence index, so passes 0 to 4 look for the
                            // first five sequences; msg_order is filled by the helper and read
                            // below.
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(maxpowerTransferPhase.qIMsgs, msgtypes, out msg_order, i, true);

                            //Rebic with proper desc for subsequent times 
                            if (i > 0)
                            {
                                // Fresh objects are made on later passes so that updating them
                                // does not change the objects already given to AddTest on an
                                // earlier pass.
                                qitest_QI_Packets_Sequence = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                                qitest_T_Response = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/6e packet", 4);
                            }
                            
                            // A shorter list means this occurrence was not found, so both
                            // subresults become INCONCLUSIVE and no response time is measured.
                            if (qIMsgs.Count == msgtypes.Count)
                            {
                                // A full match passes only when msg_order holds at most one entry;
                                // more than one is reported as the sequence not being sent.
                                if(msg_order.Count > 1)
                                {
                                    qitest_QI_Packets_Sequence.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    qitest_QI_Packets_Sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6e");
                                }
                                else
                                {
                                    qitest_QI_Packets_Sequence.UpdateTestResult(TestResult.PASS);
                                    qitest_QI_Packets_Sequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/6e at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qitest_QI_Packets_Sequence, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                                }

                                // The response to the sequence's ADT/6e is searched for in all
                                // captured messages of the helper, not only in the phase.
                                QIMsg n1 = qIMsgs.Last();
                                QIMsg n1resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, n1, MsgDecodedEnum.Valid);
                                if (n1resp != null)
                                {
                                    // The time runs from the end of the ADT/6e to the start of its
                                    // response: a stop at 10.000 and a response start at 10.006
                                    // give 0.006. The result passes only if it lies within
                                    // t_Response_min and t_Response_max inclusive.
                                    double dTimeDifference = n1resp.dStartTime - n1.dStopTime;

                                    if (dTimeDifference >= ObjComm.QITimingParameters.t_Response_min && dTimeDifference <= ObjComm.QITimingParameters.t_Response_max)
                                        qitest_T_Response.UpdateTestResult(TestResult.PASS);
                                    else
                                        qitest_T_Response.UpdateTestResult(TestResult.FAIL);

                                    qitest_T_Response.UpdateTestDesc("Measured Tresponse is " +
                                        StaticHelpers.FormatTime(dTimeDifference) + " at " +
                                        StaticHelpers.FormatTime(n1resp.dStartTime));

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qitest_T_Response, n1resp.GlobalPktIndex, n1resp.dStartTime, n1resp.dStopTime);
                                    // The stored value is the difference times 1000 (0.006 becomes
                                    // 6), keyed by the ADT/6e start time as text.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Phase_Control_Timings_Times, n1!=null?n1.dStartTime.ToString():null, ((dTimeDifference) * 1000), Measurement_Unit.Second, Measurement_Unit_Prefix.None));
                                }
                                else
                                {
                                    // Without a response, subresult 4 is INCONCLUSIVE and no
                                    // measurement is recorded.
                                    qitest_T_Response.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    qitest_T_Response.UpdateTestDesc("No Response is observed for ADT/6e packet at " + StaticHelpers.FormatTime(n1.dStartTime));
                                }
                            }
                            else
                            {
                                qitest_QI_Packets_Sequence.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qitest_QI_Packets_Sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6e for " + (i + 1).ToString() + " time.");
                                qitest_T_Response.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                            // Both subresults are added on every pass, so a completed loop leaves
                            // five id 3 and five id 4 entries on qITest.
                            qITest.AddTest(qitest_QI_Packets_Sequence);
                            qITest.AddTest(qitest_T_Response);
                            
                        }

                        
                        //ADT/6e Repeated 5 times
                        List<QIMsg> InsertedreqPkts = maxpowerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.DFU_ADT_6e);
                        // Each ADT/6e in the chosen phase is paired with its valid response from
                        // the full capture; packets without a response are skipped, so this list
                        // can be shorter than the request list.
                        List<QIMsg> InsertedrespPkts = new List<QIMsg>();
                        foreach (QIMsg qi in InsertedreqPkts)
                        {
                            QIMsg rsqip = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qi, MsgDecodedEnum.Valid);
                            if (rsqip != null) InsertedrespPkts.Add(rsqip);
                        }
                        // Subresult 5 is added as INCONCLUSIVE only when there are fewer than five
                        // responses or the fifth starts 60 or more after the first. For example,
                        // starts at 12.0 and 50.0 give 38, and nothing is added for id 5.
                        if (InsertedrespPkts.Count >= 5)
                        {
                            if (InsertedrespPkts[4].dStartTime - InsertedrespPkts[0].dStartTime < 60)
                            {
                                //PASS
                            }
                            else
                            {
                                qitest_ADT_6e_Response_Timings.UpdateTestDesc("5 responses not received within 60 sec");
                                qitest_ADT_6e_Response_Timings.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qITest.AddTest(qitest_ADT_6e_Response_Timings);
                            }
                        }
                        else
                        {
                            qitest_ADT_6e_Response_Timings.UpdateTestDesc("5 responses not received within 60 sec");
                            qitest_ADT_6e_Response_Timings.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITest.AddTest(qitest_ADT_6e_Response_Timings);
                        }
                    }
                    else
                    {
                        // Without a first ADT/6e, none of the sequence or spacing checks run.
                        qitest_ADT_6e.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qitest_ADT_6e.UpdateTestDesc("Tester unable to send ADT/6e data packet.");
                        qITest.AddTest(qitest_ADT_6e);
                    }
                }
                else
                {
                    // With no power transfer phase holding a valid ADT/6e, validation stops here
                    // with only subresult 1 recorded.
                    qitest_Power_Transfer_Phase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qitest_Power_Transfer_Phase.UpdateTestDesc("Tester unable to send ADT/6e data packet.");
                    qITest.AddTest(qitest_Power_Transfer_Phase);
                }
            }
            catch (Exception exception)
            {
                // The exception is only logged, and the flag returned stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + exception);
            }
            return breturn;
        }
        /// <summary>
        /// Lists the two valid packets waitforvalidMsgs watches for, an extended-ID command and an
        /// ADT/6e, each with the text shown when it is seen or not yet seen; the numbers 1, 2 and
        /// the count 2 are passed through unchanged.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> l = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.CommandsMsgType__Extended_ID, false, 1, MsgDecodedEnum.Valid);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            l.Add(statusMessageElement);
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.DFU_ADT_6e, false, 2, MsgDecodedEnum.Valid);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/6e data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/6e data packet, please adjust the coil!";
            l.Add(statusMessageElement1);
            StatusMessage _statusMessage = new StatusMessage(l, 2);
            return _statusMessage;
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Performs no checks and returns false.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
