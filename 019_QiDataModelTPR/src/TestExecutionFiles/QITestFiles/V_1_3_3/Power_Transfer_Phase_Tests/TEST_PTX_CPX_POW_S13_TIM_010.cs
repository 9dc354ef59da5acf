/*
 * Runs one compliance test that makes the tester insert PLATOP_PACKET packets during power
 * transfer and checks each insertion and its response timing. ExecuteTestcase sends a payload led
 * by the PLATOP_PACKET type byte, weakens then restores coupling, waits on the AddStatusMsgs
 * status, and keeps the capture in a QIvalidationhelper. ValidateTest passes the first kept helper
 * to ValidateSubTest, which appends entries for the phase, the first ADT/4o packet, five sequence
 * and T_Response pairs, and a failure entry when five responses are not seen within 60 seconds.
 * ExecuteTestcase and ValidateSubTest return false on every path.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_TIM_010 : TCExecutionAbstract
    {
        /// <summary>
        /// The return value is false in every case; results reach the report only through
        /// ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;

            // The service is started and, at the end, stopped even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId,null);

            if (testCase.TestResultObject.m_IsSelected)
            {

                //Arrange
                List<byte> ilData = new List<byte>() { (byte)MsgType.PLATOP_PACKET };
                // Type byte first, then the bytes UpdatePayload returns for PLATOP_PACKET.
                ilData.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.PLATOP_PACKET));

                //Act 
                CoilType eCoiltype = CoilType.T1_5;
                // The T1_5 coil chosen here is also stored with the capture, while the next two
                // interactions pass their own coil types.
                ObjComm.StartTestCase_V_1_3(PTx_Rep.PTx_PT_Rep_3, eCoiltype, SectionID.SECTION_1_3_3, true, true, ilData, false,-1,true, 00, false, false);

                // Weak coupling is applied with T1_0_SHIFT and then restored with T1_5, in that
                // order, before the wait starts.
                ObjComm.Pol_UserInteractions(TestAction.APPLY_FC_WEAK_COUPLING, CoilType.T1_0_SHIFT, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.RESTORE_COUPLING_AFTER_WEAK_COUPLING, CoilType.T1_5, true, true, false);
                // The wait is capped by the two-minute delay in QITimingParameters and shows
                // progress through the two elements from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Assert

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, eCoiltype));
            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return status;
        }

        /// <summary>
        /// Forwards the result of ValidateSubTest, which is always false; pass or fail is read from
        /// TestResultObject.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked, even if several have been added.
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Sets the result TestResultObject already holds again, once the sub-entries are
                // in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture stored, the whole test fails with a hint to check the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return status;
        }

        //Validate
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Never becomes true; an exception ends the checks early, keeping the entries already
            // added.
            bool status = false;
            
            try
            {
                // Sub-results are numbered 1 to 5; numbers 3 and 4 are rebuilt on each loop pass,
                // so these first copies are never added.
                QITestResult PTxPhaseResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult ADTack_byPTx = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4o packet", 2);
                QITestResult seq_pkts = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                QITestResult pkts_Response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/4o packet", 4);
                QITestResult Resp_pkts = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4o response packets timing", 5);


                QIPhaseControl PTxPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Phase, MsgType.PLATOP_PACKET);

                if (PTxPhase != null)
                {
                    // After confirming that a PTx phase with a PLATOP_PACKET exists, the phase is
                    // replaced by the GetMaxPhaseMsgs result for the same phase type and message,
                    // and every later search uses it.
                    PTxPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.PTx_Phase, MsgType.PLATOP_PACKET);
                    PTxPhaseResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PTxPhaseResult);
                    // Index 1 asks for a PLATOP_PACKET in the phase; without one, only a FAIL for
                    // ADT/4o follows and the loop is skipped.
                    var map_pkt_PTx = ObjComm.objhelper.GetExpectedPacketfromPhase(PTxPhase, MsgType.PLATOP_PACKET, 1);

                    if (map_pkt_PTx != null)
                    {
                        ADTack_byPTx.UpdateTestResult(TestResult.PASS); ADTack_byPTx.UpdateTestDesc("Tester sent ADT/4o packet at " + StaticHelpers.FormatTime(map_pkt_PTx.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADTack_byPTx, map_pkt_PTx.GlobalPktIndex, map_pkt_PTx.dStartTime, map_pkt_PTx.dStopTime);
                        qITest.AddTest(ADTack_byPTx);

                        //Arrange
                        List<MsgType> ExpMsglist = new List<MsgType>() { MsgType.RP_PARAMETER, MsgType.CE_PARAMETER, MsgType.PLATOP_PACKET };

                        List<QIMsg> map_pkt_Resp;
                        List<MsgType> missingExpMsglist;
                        //Verify ADT/4o packet is transmitted correctly 5 times
                        for (int i = 0; i < 5; i++)
                        {

                            // Pass i asks for the i-th RP_PARAMETER, CE_PARAMETER, PLATOP_PACKET
                            // sequence, so five passes cover five insertions and add two entries
                            // each.
                            map_pkt_Resp = ObjComm.objhelper.GetQImsgSequencefromList(PTxPhase.qIMsgs, ExpMsglist, out missingExpMsglist, i);
                            // Each pass gets its own pair of result objects rather than reusing
                            // one pair.
                            seq_pkts = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                            pkts_Response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/4o packet", 4);

                            // The sequence must be complete; given that, a missing list of up to
                            // one type is still PASS, and two or more is FAIL.
                            if (map_pkt_Resp.Count == ExpMsglist.Count)
                            {
                                if (missingExpMsglist.Count > 1)
                                {
                                    seq_pkts.UpdateTestResult(TestResult.FAIL);
                                    seq_pkts.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4o");
                                }
                                else
                                {
                                    seq_pkts.UpdateTestResult(TestResult.PASS);
                                    seq_pkts.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/4o at " + StaticHelpers.FormatTime(map_pkt_Resp.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(seq_pkts, map_pkt_Resp.First().GlobalPktIndex, map_pkt_Resp.First().dStartTime, map_pkt_Resp.First().dStopTime);
                                }

                                //Check Response
                                var ExpMsg = map_pkt_Resp.Last();
                                // The request is the last message of the sequence, and its
                                // response is searched in the full capture rather than the phase.
                                var Resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ExpMsg);
                                if (Resp != null)
                                {
                                    // dt is response start minus request stop; for example, 25.300
                                    // − 25.290 gives 0.010.
                                    double dt = Resp.dStartTime - ExpMsg.dStopTime;

                                    // PASS only when dt lies inside the closed range from
                                    // t_Response_min to t_Response_max.
                                    if (dt >= ObjComm.QITimingParameters.t_Response_min && dt <= ObjComm.QITimingParameters.t_Response_max)
                                        pkts_Response.UpdateTestResult(TestResult.PASS);
                                    else
                                        pkts_Response.UpdateTestResult(TestResult.FAIL);

                                    pkts_Response.UpdateTestDesc("Measured Tresponse is " + StaticHelpers.FormatTime(dt) + " at " + StaticHelpers.FormatTime(Resp.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(pkts_Response, Resp.GlobalPktIndex, Resp.dStartTime, Resp.dStopTime);

                                    // Stored in milliseconds, so dt = 0.010 becomes 10 with the
                                    // milli prefix, labelled with the request's start time;
                                    // nothing is stored when there is no response.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Tr_PTx_MeasuredTime, ExpMsg?.dStartTime.ToString(), dt * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                                }
                                else
                                {
                                    pkts_Response.UpdateTestResult(TestResult.FAIL);
                                    pkts_Response.UpdateTestDesc("No Response is observed for ADT/4o packet at " + StaticHelpers.FormatTime(ExpMsg.dStartTime));
                                }
                            }
                            else
                            {
                                // The message reports the pass as i + 1, so the last pass reads "5
                                // time"; the response entry fails without text.
                                seq_pkts.UpdateTestResult(TestResult.FAIL);
                                seq_pkts.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4o for " + (i + 1) + " time.");
                                pkts_Response.UpdateTestResult(TestResult.FAIL);

                            }
                            qITest.AddTest(seq_pkts);
                            qITest.AddTest(pkts_Response);
                        }


                        //Arrange to verify all 5 ADT/4os

                        var expmsgs = PTxPhase.qIMsgs.FindAll(x => x.msgType == MsgType.PLATOP_PACKET);
                        List<QIMsg> ADT_pkt_Resp = new List<QIMsg>();

                        // Responses are gathered in phase order for every PLATOP_PACKET, and
                        // packets without a response are left out.
                        foreach (var item in expmsgs)
                        {
                            var tempmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item);
                            if (tempmsg != null) ADT_pkt_Resp.Add(tempmsg);
                        }

                        // At least five responses are needed, and the fifth must start less than
                        // 60 after the first. For example, 12.0 and 70.5 differ by 58.5 and add
                        // nothing, while 12.0 and 73.0 differ by 61 and add a FAIL.
                        if (ADT_pkt_Resp.Count >= 5)
                        {
                            if ((ADT_pkt_Resp[4].dStartTime - ADT_pkt_Resp[0].dStartTime) < 60.00)
                            {
                                //skip as it is pass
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
                        // The phase passed, but no PLATOP_PACKET was found at index 1, so this
                        // FAIL is the last entry.
                        ADTack_byPTx.UpdateTestResult(TestResult.FAIL);
                        ADTack_byPTx.UpdateTestDesc("Tester unable to send ADT/4o data packet.");
                        qITest.AddTest(ADTack_byPTx);
                    }
                }
                else
                {
                    // Without a PTx phase holding a PLATOP_PACKET, only the phase entry is added,
                    // marked FAIL.
                    PTxPhaseResult.UpdateTestResult(TestResult.FAIL);
                    PTxPhaseResult.UpdateTestDesc("Tester unable to send ADT/4o data packet."); ;
                    qITest.AddTest(PTxPhaseResult);
                }


            }
            catch (Exception e)
            {
                // The exception is written to the host debug logger at error level with the test
                // id, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e);
            }

           
            return status;
        }

        // Status messages
        public StatusMessage AddStatusMsgs()
        {
            // The status list has two steps: communication with order 1, then the PLATOP_PACKET
            // with order 2. Each step has a text for when it is received and one for when it is
            // still awaited.
            List<StatusMessageElement> MessageElementList = new List<StatusMessageElement>();

            var SME1 = new StatusMessageElement(MsgType.COMM, false, 1, MsgDecodedEnum.RP_PARMS_TPR);
            SME1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            SME1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            MessageElementList.Add(SME1);

            var SME2 = new StatusMessageElement(MsgType.PLATOP_PACKET, false, 2, MsgDecodedEnum.RP_PARMS_TPR);
            SME2.strReceivedExpData = "Tester sent ADT/4o data packet.";
            SME2.strNotreceivedExpData = "Tester yet to send ADT/4o data packet, please adjust the coil!";
            MessageElementList.Add(SME2);

            // The 2 given to StatusMessage equals the number of elements added above.
            var newtext = new StatusMessage(MessageElementList, 2);
            return newtext;
        }

        //not used functions
        public override void PreExecutionCheck() { }
        /// <summary>
        /// Neither pre-check does anything: the first has an empty body and the second returns
        /// false.
        /// </summary>
        public override bool PreValidationCheck() => false;
       
    }
}
