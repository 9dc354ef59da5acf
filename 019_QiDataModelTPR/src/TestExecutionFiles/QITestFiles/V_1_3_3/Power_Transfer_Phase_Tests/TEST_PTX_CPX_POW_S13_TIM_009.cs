/*
 * Runs one compliance test that makes the tester insert PLATOP_PROP packets during power transfer,
 * then grades the captured traffic. ExecuteTestcase starts the service and starts the test with a
 * payload headed by the PLATOP_PROP type byte. It then weakens and restores coupling, waits using
 * the status messages from AddStatusMsgs, and stores the capture as one QIvalidationhelper.
 * ValidateTest later hands the first stored helper to ValidateSubTest. That method appends result
 * entries: phase found, first packet found, five sequence and response-time pairs, and a failure
 * entry when five responses do not arrive within 60 seconds. ExecuteTestcase and ValidateSubTest
 * return false on every path.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_TIM_009 : TCExecutionAbstract
    {
        /// <summary>
        /// Always returns false; the outcome is produced only through ValidateTest, and nothing is
        /// captured when the case is not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;

            // Start_Service and Stop_Service bracket the run whether or not the case is selected,
            // so an unselected case still starts and stops the service.
            ObjComm.Start_Service(testCase.TestId,null);
            if (testCase.TestResultObject.m_IsSelected)
            {

                //Arrange
                List<byte> ilData = new List<byte>() { (byte)MsgType.PLATOP_PROP };
                // The payload is the PLATOP_PROP type byte followed by whatever UpdatePayload
                // returns for that type, so the type byte comes first.
                ilData.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.PLATOP_PROP));

                // eCoiltype goes to the test start and is stored with the capture, while the two
                // coupling steps below name T1_0_SHIFT and T1_5 directly.
                CoilType eCoiltype = CoilType.T1_5;
                //Act 
                ObjComm.StartTestCase_V_1_3(PTx_Rep.PTx_PT_Rep_3, eCoiltype, SectionID.SECTION_1_3_3, true, true, ilData, false, -1, true, 00, false, false);

                // Coupling is weakened first and restored second, both before the wait, so the
                // capture spans both interactions.
                ObjComm.Pol_UserInteractions(TestAction.APPLY_FC_WEAK_COUPLING, CoilType.T1_0_SHIFT, true,true, false);
                ObjComm.Pol_UserInteractions(TestAction.RESTORE_COUPLING_AFTER_WEAK_COUPLING, CoilType.T1_5, true, true, false);
                // Waits with the two-minute delay from QITimingParameters as its limit, reporting
                // progress through the two elements built by AddStatusMsgs; the capture is then
                // stored for validation.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay,ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Assert

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, eCoiltype));

            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return status;
        }

        /// <summary>
        /// Returns what ValidateSubTest returns, which is false on every path, so the real outcome
        /// lives in TestResultObject.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated; each selected run of ExecuteTestcase adds
                // one.
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the result TestResultObject already holds, after ValidateSubTest has
                // appended its entries.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list, as after an unselected run, fails the whole test with a
                // setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return status;
        }

        //Validate
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // status is never set to true; any exception is logged and swallowed, and entries
            // added before it stay in place.
            bool status = false;
            
            try
            {
                // The numbers 1 to 5 order the sub-results; entries 3 and 4 are recreated inside
                // the loop, so these first instances of seq_pkts and pkts_Response are never
                // added.
                QITestResult PTxPhaseResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult ADTack_byPTx = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4e packet", 2);
                QITestResult seq_pkts = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                QITestResult pkts_Response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/4e packet", 4);

                QITestResult Resp_pkts = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4e response packets timing", 5);


                QIPhaseControl PTxPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Phase, MsgType.PLATOP_PROP);

                if (PTxPhase != null)
                {
                    // Once a PTx phase holding a PLATOP_PROP is known to exist, the phase is
                    // replaced by what GetMaxPhaseMsgs returns for the same phase type and
                    // message, and all later lookups use that replacement.
                    PTxPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.PTx_Phase, MsgType.PLATOP_PROP);
                    PTxPhaseResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PTxPhaseResult);
                    // Looks up the PLATOP_PROP packet in that phase with index 1; a null result
                    // fails the ADT/4e entry and skips every later check.
                    var map_pkt_PTx = ObjComm.objhelper.GetExpectedPacketfromPhase(PTxPhase, MsgType.PLATOP_PROP, 1);

                    if (map_pkt_PTx != null)
                    {
                        ADTack_byPTx.UpdateTestResult(TestResult.PASS); ADTack_byPTx.UpdateTestDesc("Tester sent ADT/4e packet at " + StaticHelpers.FormatTime(map_pkt_PTx.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADTack_byPTx, map_pkt_PTx.GlobalPktIndex, map_pkt_PTx.dStartTime, map_pkt_PTx.dStopTime);
                        qITest.AddTest(ADTack_byPTx);

                        //Arrange Packet sequence
                        List<MsgType> ExpMsglist = new List<MsgType>() { MsgType.RP_PARAMETER, MsgType.CE_PARAMETER, MsgType.PLATOP_PROP };

                        List<QIMsg> map_pkt_Resp;
                        List<MsgType> missingExpMsglist;
                        //Verify ADT/4e packet is transmitted correctly 5 times
                        for (int i = 0; i < 5; i++)
                        {

                            // Index i selects the i-th occurrence of the RP_PARAMETER,
                            // CE_PARAMETER, PLATOP_PROP sequence, so the five passes check five
                            // separate insertions and append ten entries in all.
                            map_pkt_Resp = ObjComm.objhelper.GetQImsgSequencefromList(PTxPhase.qIMsgs, ExpMsglist, out missingExpMsglist, i);
                            // New objects are made on each pass so every occurrence gets its own
                            // pair of entries.
                            seq_pkts = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                            pkts_Response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/4e packet", 4);
                            // A full match needs all three types; within a full match, zero or one
                            // missing types give PASS and more than one gives FAIL.
                            if (map_pkt_Resp.Count == ExpMsglist.Count)
                            {
                                if (missingExpMsglist.Count > 1)
                                {
                                    seq_pkts.UpdateTestResult(TestResult.FAIL);
                                    seq_pkts.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4e");
                                }
                                else
                                {
                                    seq_pkts.UpdateTestResult(TestResult.PASS);
                                    seq_pkts.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/4e at " + StaticHelpers.FormatTime(map_pkt_Resp.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(seq_pkts, map_pkt_Resp.First().GlobalPktIndex, map_pkt_Resp.First().dStartTime, map_pkt_Resp.First().dStopTime);
                                }

                                //Check Response
                                var ExpMsg = map_pkt_Resp.Last();
                                // The response is searched in the whole capture rather than only
                                // the phase, keyed on the last packet of the sequence.
                                var Resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ExpMsg);
                                if (Resp != null)
                                {
                                    // Response time runs from the end of the request to the start
                                    // of the response; a request stopping at 10.000 and a response
                                    // starting at 10.012 give dt = 0.012.
                                    double dt = Resp.dStartTime - ExpMsg.dStopTime;

                                    // Both bounds are inclusive, so dt equal to t_Response_min or
                                    // t_Response_max passes.
                                    if (dt >= ObjComm.QITimingParameters.t_Response_min && dt <= ObjComm.QITimingParameters.t_Response_max)
                                        pkts_Response.UpdateTestResult(TestResult.PASS);
                                    else
                                        pkts_Response.UpdateTestResult(TestResult.FAIL);

                                    pkts_Response.UpdateTestDesc("Measured Tresponse is " + StaticHelpers.FormatTime(dt) + " at " + StaticHelpers.FormatTime(Resp.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(pkts_Response, Resp.GlobalPktIndex, Resp.dStartTime, Resp.dStopTime);

                                    // Recorded only when a response was found and scaled to
                                    // milliseconds, so dt = 0.012 is stored as 12 with milli and
                                    // Second, keyed by the request's start time.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Tr_PTx_MeasuredTime, ExpMsg?.dStartTime.ToString(), dt * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                                }
                                else
                                {
                                    pkts_Response.UpdateTestResult(TestResult.FAIL);
                                    pkts_Response.UpdateTestDesc("No Response is observed for ADT/4e packet at " + StaticHelpers.FormatTime(ExpMsg.dStartTime));
                                }
                            }
                            else
                            {
                                // The failure text counts passes from one, so i = 0 reads as "1
                                // time"; the response entry fails here with no description.
                                seq_pkts.UpdateTestResult(TestResult.FAIL);
                                seq_pkts.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4e for " + (i + 1) + " time.");
                                pkts_Response.UpdateTestResult(TestResult.FAIL);

                            }
                            qITest.AddTest(seq_pkts);
                            qITest.AddTest(pkts_Response);
                        }


                        //Arrange to verify all 5 ADT/4es

                        var expmsgs = PTxPhase.qIMsgs.FindAll(x => x.msgType == MsgType.PLATOP_PROP);
                        List<QIMsg> ADT_pkt_Resp = new List<QIMsg>();

                        // Collects one response per PLATOP_PROP in the phase, in phase order,
                        // dropping packets that have none.
                        foreach (var item in expmsgs)
                        {
                            var tempmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item);
                            if (tempmsg != null) ADT_pkt_Resp.Add(tempmsg);
                        }

                        // Needs at least five responses, with the first and fifth starting less
                        // than 60 apart. Starts at 3.0 and 58.5 differ by 55.5 and add no entry;
                        // 3.0 and 64.0 differ by 61 and add a FAIL entry, so entry 5 appears only
                        // on failure.
                        if (ADT_pkt_Resp.Count >= 5)
                        {
                            if ((ADT_pkt_Resp[4].dStartTime - ADT_pkt_Resp[0].dStartTime) < 60.00)
                            {
                                //skip, as it is pass
                            }
                            else
                            {
                                Resp_pkts.UpdateTestDesc("5 responses not received within 60 sec");
                                Resp_pkts.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Resp_pkts);
                            }
                        }
                        else
                        {
                            Resp_pkts.UpdateTestDesc("5 responses not received within 60 sec");
                            Resp_pkts.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(Resp_pkts);
                        }
                    }
                    else
                    {
                        // Phase found but no PLATOP_PROP at index 1: only this failure follows the
                        // phase PASS.
                        ADTack_byPTx.UpdateTestResult(TestResult.FAIL);
                        ADTack_byPTx.UpdateTestDesc("Tester unable to send ADT/4e data packet.");
                        qITest.AddTest(ADTack_byPTx);
                    }
                }
                else
                {
                    // No PTx phase holding a PLATOP_PROP: only the phase entry is added, as FAIL.
                    PTxPhaseResult.UpdateTestResult(TestResult.FAIL);
                    PTxPhaseResult.UpdateTestDesc("Tester unable to send ADT/4e data packet."); ;
                    qITest.AddTest(PTxPhaseResult);
                }


            }
            catch (Exception e)
            {
                // Logs the test id and the exception at error level to the host debug logger; the
                // caller still receives false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e);
            }

           
            return status;
        }

        // Status messages
        public StatusMessage AddStatusMsgs()
        {
            // Builds the elements shown while waiting: communication with order 1, then the
            // PLATOP_PROP packet with order 2, each carrying one text for received and one for not
            // yet received.
            List<StatusMessageElement> MessageElementList = new List<StatusMessageElement>();

            var SME1 = new StatusMessageElement(MsgType.COMM, false, 1, MsgDecodedEnum.RP_PARMS_TPR);
            SME1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            SME1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            MessageElementList.Add(SME1);

            var SME2 = new StatusMessageElement(MsgType.PLATOP_PROP, false, 2, MsgDecodedEnum.RP_PARMS_TPR);
            SME2.strReceivedExpData = "Tester sent ADT/4e data packet.";
            SME2.strNotreceivedExpData = "Tester yet to send ADT/4e data packet, please adjust the coil!";
            MessageElementList.Add(SME2);

            // The StatusMessage is created with 2, the number of elements in the list.
            var newtext = new StatusMessage(MessageElementList, 2);
            return newtext;
        }

        //not used functions
        public override void PreExecutionCheck() { }
        /// <summary>
        /// PreExecutionCheck is empty and PreValidationCheck always returns false.
        /// </summary>
        public override bool PreValidationCheck() => false;
       
    }
}
