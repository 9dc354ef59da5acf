/*
 * Runs and checks one power transfer test in which the tester inserts ADT/6o data packets.
 * ExecuteTestcase starts the service. For a selected test only, it sends the 103-based payload,
 * starts the session, runs the START and STOP interactions, waits for the packets named in
 * AddStatusMsgs and saves the capture in qIvalidationhelpers. ValidateTest gives the first saved
 * capture to ValidateSubTest, which locates a power transfer phase holding a valid ADT/6o. It then
 * records the packet, five RP/0, CE, ADT/6o sequences with their response times, and the spacing
 * of the ADT/6o responses. Validation depends on ExecuteTestcase having run, since only it adds a
 * capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_TIM_014 : TCExecutionAbstract
    {
        /// <summary>
        /// The result travels to ValidateTest in qIvalidationhelpers; the returned flag is false on
        /// every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool breturn = false;
            // Started and later stopped regardless of selection, so an unselected run still
            // brackets the service without capturing.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is the byte 103 followed by the bytes UpdatePayload returns for 103.
                List<byte> gpayload = new List<byte> { 103 };
                gpayload.AddRange(ObjComm.objhelper.UpdatePayload(103));
                CoilType eCoilType = CoilType.ProtoLE;
                // eCoilType is shared by this start call, the STOP interaction and the stored
                // helper, keeping all three on the same coil.
                ObjComm.StartTestCase_V_1_3(3, eCoilType, SectionID.ProtoV6BSUT, true, true, gpayload, false, -1, true, 0, false, false);

                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.PrimaryCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.STOP, eCoilType,true,true);
                // Waits for the packets in AddStatusMsgs up to the _2_MinutesDelay limit before
                // the capture is read with Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only index 0 of this list is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, eCoilType));
            }

            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return breturn;
        }

        public override bool ValidateTest()
        {
            bool breturn = false;
            // No capture, for example when the test was not selected, gives an INCONCLUSIVE result
            // with a hint to check the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                breturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the object's current result once ValidateSubTest has attached its
                // subresults.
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
        /// Each stage runs only if the previous one succeeded, and the subresults use fixed ids 1
        /// to 5, with 3 and 4 repeated per loop pass. A thrown exception is logged, and the
        /// subresults added before it remain on qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool breturn = false;
            try
            {
                //newly created test objects for each validate methods
                QITestResult qitest_Power_Transfer_Phase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase",1);
                QITestResult qitest_ADT_6o = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6o packet", 2);
                QITestResult qitest_QI_Packets_Sequence = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                QITestResult qitest_T_Response = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/6o packet", 4);
                QITestResult qitest_ADT_6o_Response_Timings = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/6o response packets timing", 5);

                // Used only to confirm that a power transfer phase with a valid ADT/6o exists; the
                // phase actually checked is the one GetMaxPhaseMsgs returns next.
                QIPhaseControl maxpowerTransferPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.DFU_ADT_6o, -1, MsgDecodedEnum.Valid,false);
                if (maxpowerTransferPhase != null)
                {
                    maxpowerTransferPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.DFU_ADT_6o);
                    qitest_Power_Transfer_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qitest_Power_Transfer_Phase);

                    // Subresult 2 takes its time and packet index from the first ADT/6o of the
                    // chosen phase.
                    QIMsg gexpq = ObjComm.objhelper.GetExpectedPacketfromPhase(maxpowerTransferPhase, MsgType.DFU_ADT_6o, 1);
                    if (gexpq != null)
                    {
                        qitest_ADT_6o.UpdateTestResult(TestResult.PASS);
                        qitest_ADT_6o.UpdateTestDesc("Tester sent ADT/6o packet at " + StaticHelpers.FormatTime(gexpq.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qitest_ADT_6o, gexpq.GlobalPktIndex, gexpq.dStartTime, gexpq.dStopTime);
                        qITest.AddTest(qitest_ADT_6o);

                        // The expected order of one inserted sequence, ending with the ADT/6o
                        // whose response time is measured.
                        List<MsgType> msgtypes = new List<MsgType> { MsgType.RP_0, MsgType.CommandsMsgType__Extended_ID, MsgType.DFU_ADT_6o };
                        List<MsgType> msg_order;

                        for (int i = 0; i < 5; i++)
                        {
                            // i picks which occurrence to find, so the five passes cover
                            // occurrences one to five; msg_order comes back from the helper and
                            // decides PASS below.
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(maxpowerTransferPhase.qIMsgs, msgtypes, out msg_order, i, true);

                            //Rebic with proper desc for subsequent times 
                            if (i > 0)
                            {
                                // New objects on later passes keep each pass's result separate
                                // from the objects already added on earlier passes.
                                qitest_QI_Packets_Sequence = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                                qitest_T_Response = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/6o packet", 4);
                            }

                            // Fewer than three packets means this occurrence is missing, so both
                            // subresults are INCONCLUSIVE and nothing is timed.
                            if (qIMsgs.Count == msgtypes.Count)
                            {
                                // More than one entry in msg_order is reported as the sequence not
                                // being sent, even though all three packets were found.
                                if (msg_order.Count > 1)
                                {
                                    qitest_QI_Packets_Sequence.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    qitest_QI_Packets_Sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6o");
                                }
                                else
                                {
                                    qitest_QI_Packets_Sequence.UpdateTestResult(TestResult.PASS);
                                    qitest_QI_Packets_Sequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/6o at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qitest_QI_Packets_Sequence, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                                }

                                // The ADT/6o closing the sequence is matched to its response
                                // within the whole capture, not only the phase.
                                QIMsg n1 = qIMsgs.Last();
                                QIMsg n1resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, n1, MsgDecodedEnum.Valid);
                                if (n1resp != null)
                                {
                                    // The measured gap runs from the ADT/6o stop to the response
                                    // start: 20.100 and 20.104 give 0.004, which passes when it
                                    // falls within t_Response_min and t_Response_max inclusive.
                                    double dTimeDifference = n1resp.dStartTime - n1.dStopTime;

                                    if (dTimeDifference >= ObjComm.QITimingParameters.t_Response_min && dTimeDifference <= ObjComm.QITimingParameters.t_Response_max)
                                        qitest_T_Response.UpdateTestResult(TestResult.PASS);
                                    else
                                        qitest_T_Response.UpdateTestResult(TestResult.FAIL);

                                    qitest_T_Response.UpdateTestDesc("Measured Tresponse is "+
                                        StaticHelpers.FormatTime(dTimeDifference) + " at "+ 
                                        StaticHelpers.FormatTime(n1resp.dStartTime));

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qitest_T_Response, n1resp.GlobalPktIndex, n1resp.dStartTime, n1resp.dStopTime);
                                    // Records the gap times 1000 (0.004 becomes 4) against the
                                    // ADT/6o start time.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Phase_Control_Timings_Times, n1!=null?n1.dStartTime.ToString():null, ((dTimeDifference) * 1000), Measurement_Unit.Second, Measurement_Unit_Prefix.None));
                                }
                                else
                                {
                                    // When no response is found, subresult 4 is INCONCLUSIVE and
                                    // no measurement is added.
                                    qitest_T_Response.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    qitest_T_Response.UpdateTestDesc("No Response is observed for ADT/6o packet at " + StaticHelpers.FormatTime(n1.dStartTime));
                                }
                            }
                            else
                            {
                                qitest_QI_Packets_Sequence.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qitest_QI_Packets_Sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6o for " + (i + 1).ToString() + " time.");
                                qitest_T_Response.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                            // Added on each of the five passes, so a finished loop leaves five
                            // entries each for ids 3 and 4.
                            qITest.AddTest(qitest_QI_Packets_Sequence);
                            qITest.AddTest(qitest_T_Response);
                        }
      
                        //ADT/6o
                        List<QIMsg> InsertedreqPkts = maxpowerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.DFU_ADT_6o);
                        // Pairs every ADT/6o in the chosen phase with its valid response from the
                        // full capture, leaving out requests that have none.
                        List<QIMsg> InsertedrespPkts = new List<QIMsg>();
                        foreach (QIMsg qi in InsertedreqPkts)
                        {
                            QIMsg rsqip = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qi, MsgDecodedEnum.Valid);
                            if (rsqip != null) InsertedrespPkts.Add(rsqip);
                        }
                        // Subresult 5 is added as INCONCLUSIVE only when there are fewer than five
                        // responses or the fifth starts 60 or more after the first. With starts at
                        // 5.0 and 70.0 the gap is 65, so it is added.
                        if (InsertedrespPkts.Count >= 5)
                        {
                            if (InsertedrespPkts[4].dStartTime - InsertedrespPkts[0].dStartTime < 60)
                            {
                                //PASS
                            }
                            else
                            {
                                qitest_ADT_6o_Response_Timings.UpdateTestDesc("5 responses not received within 60 sec");
                                qitest_ADT_6o_Response_Timings.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qITest.AddTest(qitest_ADT_6o_Response_Timings);
                            }
                        }
                        else
                        {
                            qitest_ADT_6o_Response_Timings.UpdateTestDesc("5 responses not received within 60 sec");
                            qitest_ADT_6o_Response_Timings.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITest.AddTest(qitest_ADT_6o_Response_Timings);
                        }
                    }
                    else
                    {
                        // Without a first ADT/6o, the sequence and spacing checks are skipped.
                        qitest_ADT_6o.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qitest_ADT_6o.UpdateTestDesc("Tester unable to send ADT/6o data packet.");
                        qITest.AddTest(qitest_ADT_6o);
                    }
                }
                else
                {
                    // With no qualifying phase, only subresult 1 is recorded, as INCONCLUSIVE.
                    qitest_Power_Transfer_Phase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qitest_Power_Transfer_Phase.UpdateTestDesc("Tester unable to send ADT/6o data packet.");
                    qITest.AddTest(qitest_Power_Transfer_Phase);
                }
            }
            catch (Exception exception)
            {
                // Logged only, so the method still returns its false flag.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + exception);
            }
            return breturn;
        }
        /// <summary>
        /// Describes the two valid packets waitforvalidMsgs waits for, an extended-ID command and
        /// an ADT/6o, with the prompt texts for seen and not yet seen; 1, 2 and the count 2 are
        /// forwarded unchanged.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> l = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.CommandsMsgType__Extended_ID, false, 1, MsgDecodedEnum.Valid);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            l.Add(statusMessageElement);
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.DFU_ADT_6o, false, 2, MsgDecodedEnum.Valid);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/6o data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/6o data packet, please adjust the coil!";
            l.Add(statusMessageElement1);
            StatusMessage _statusMessage = new StatusMessage(l, 2);
            return _statusMessage;
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without checking anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
