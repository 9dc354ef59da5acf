/*
 * Runs one power transfer compliance case and then judges the messages it captured.
 * ExecuteTestcase starts DUT message logging, builds a payload from an encoded test identifier
 * plus two bytes, starts the tester on coil A2 and waits for decoded messages, using the prompts
 * from AddStatusMsgs while it waits. It stores the captured messages as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest reads that list, so ExecuteTestcase must run first.
 * ValidateTest passes the first helper to ValidateSubTest, which finds the power transfer phase
 * and the negotiation and renegotiation phases before it, checks the inserted specific request and
 * its reply, and measures response times for RP packets with codes 0, 1 and 2. Results go into
 * numbered child QITestResult entries, and timings are added to testCase.m_MeasurementObj.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Class to represents   TEST_PTX_CPX_POW_S13_TIM_018
    /// </summary>
    internal class TEST_PTX_CPX_POW_S13_TIM_018 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service both use the test id and wrap the whole body, so logging
        /// stops whether or not the case is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var functionReturnValue = false;
            //start_DUTMessagesLogging
            ObjComm.Start_Service(testCase.TestId);
            // Only a selected case drives the tester. For an unselected case nothing is added to
            // qIvalidationhelpers, so ValidateTest later reports it as Questionable.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // start the test case action
                var payload = new List<byte>();
                // The encoder receives the test enum cast to the V_1_3 enum type, plus -1. Its
                // result replaces the empty list created above, and the two bytes that follow are
                // appended after the encoded part in that order.
                payload = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3)Negotiate_Return_To_Analog.DEF_16_Bit_Asserted_Control_Error_Packet_Not_Immediately_Following_Negotiation_With_16Bit, -1);
                payload.Add(0x3);
                payload.Add(0x8);

                // The same test enum is passed as an int, together with coil A2, the power
                // transfer section, the payload and spec version 2.0.0. The remaining positional
                // flags and numeric values are passed through exactly as written.
                ObjComm.StartTestCase_V_1_3((int)Negotiate_Return_To_Analog.DEF_16_Bit_Asserted_Control_Error_Packet_Not_Immediately_Following_Negotiation_With_16Bit, CoilType.CoilA2, SectionID.Power_Transfer_Phase, false, true, payload, false, -1, true, 0, false, false, -1, QISpecVersion.version_2_0_0);
                // The tester is configured with coil A11, but power transfer is then started on
                // coil A2, and A2 is also the coil recorded with the captured messages.
                ObjComm.Pol_UserInteractions(TestAction.ConfigureTester, coiltype: CoilType.CoilA11);
                ObjComm.Pol_UserInteractions(TestAction.Start_Wpt, CoilType.CoilA2);
                // This waits for valid messages with a count of 10 and a three-minute limit,
                // starting from the current firmware update count. The status prompts from
                // AddStatusMsgs are shown while it waits.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The snapshot of updated messages becomes the only helper this method adds. It is
                // tagged with the default subtest and coil A2, and ValidateTest reads it at index
                // 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DefaultSubtest, CoilType.CoilA2));

            }

            //stop_DUTMessagesLogging
            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;

        }

        /// <summary>
        /// This runs after ExecuteTestcase. Its return value is whatever ValidateSubTest returns,
        /// and it is false when nothing was captured.
        /// </summary>
        public override bool ValidateTest()
        {
            var functionReturnValue = false;
            // The list is empty when the case was not selected or when execution added nothing. In
            // that case no subtests run and the whole case is marked Questionable with a request
            // to rerun.
            if (qIvalidationhelpers.Count > 0)
            {
                functionReturnValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The case's current overall TestResult is passed back to UpdateTestResult once
                // the child results from ValidateSubTest have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Questionable);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Each child result is checked in turn, and each check gates the next: first the power
        /// transfer phase, then the negotiation phase before it, then the specific requests in that
        /// phase, then the RP response timings. If any step throws, the catch block logs the
        /// exception, and any children added before that point stay on qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var functionReturnValue = false;
            try
            {
                // The child results are numbered 1, 2 and 3 and share the test id prefix. Each is
                // added to qITest only on the paths that reach an AddTest call.
                QITestResult power_transfer_phase = new QITestResult(
                    $"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
                QITestResult rpr_RPT_resp = new QITestResult(
                    $"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of RP packets", 2);
                QITestResult srq_inserted = new QITestResult(
                    $"{testCase.TestDetailsfromSpecVersion._testID} : Verify inserted SRQ/fsk data packet", 3);
                // This looks up a power transfer phase that contains RPT messages, passing 0 and 0
                // as the lookup arguments. A null result skips every other check and marks result
                // 1 as Questionable.
                var  Power_Tranfer_with_rp_srq_send = ObjComm.objhelper.GetExpectedQIphase(
                    qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.RPT);
                if (Power_Tranfer_with_rp_srq_send != null)
                {
                    power_transfer_phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(power_transfer_phase, true);

                    // The search runs backward from the power transfer phase's index. When called
                    // from ValidateTest, qIvalidationhelpers[0] is the same helper that was passed
                    // in as qIvalidationhelper.
                    var negotiation_Phase =
                        ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl,
                            Phase_Type.Negotiation_phase, Power_Tranfer_with_rp_srq_send.index);
                    if (negotiation_Phase != null)
                    {
                        // The negotiation phase must contain a specific request with reason code
                        // 2. That request is only checked for presence, and it gates the search
                        // for the reason code 3 request below.
                        var srqN = ObjComm.objhelper.GetExpectedQIMessage(negotiation_Phase.qIMsgs, MsgType.Specific_Request,
                            MsgDecodedEnum.SRQ_Reason_Code, 2.0);
                        if (srqN != null)
                        {
                            // The reason code 3 request is verified field by field by
                            // VerifySpecificRequest_V2_0, using the numeric arguments exactly as
                            // given. Its reply is then looked up among the negotiation phase
                            // messages.
                            var packet = ObjComm.objhelper.GetExpectedQIMessage(negotiation_Phase.qIMsgs, MsgType.Specific_Request,
                                MsgDecodedEnum.SRQ_Reason_Code, 3.0);
                            if(packet != null)
                            {
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(srq_inserted,packet,3,-1,1,0,0);
                                var msg= ObjComm.objhelper.GetQImessageResponse(negotiation_Phase.qIMsgs, packet);
                                if(msg!=null)
                                {
                                    // Only an SSQ_ACK reply passes. Any other reply type gives
                                    // Questionable rather than FAIL, and the reply's type and
                                    // start time are written to the description in either case.
                                    if(msg.msgType == MsgType.SSQ_ACK)
                                        srq_inserted.UpdateTestResult(TestResult.PASS);
                                    else
                                        srq_inserted.UpdateTestResult(TestResult.Questionable);

                                    srq_inserted.UpdateTestDesc($"Received {msg.msgType} response for SRQ/fsk packet at {StaticHelpers.FormatTime(msg.dStartTime,Units.MILLI)}");
                                }
                                else
                                {
                                    srq_inserted.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    srq_inserted.UpdateTestResult(TestResult.Questionable);
                                }
                                qITest.AddTest(srq_inserted, true);
                            }
                            else
                            {
                                // A missing reason code 3 request is reported against the same
                                // srq_inserted result, with a different description from the
                                // missing reason code 2 case below.
                                srq_inserted.UpdateTestResult(TestResult.Questionable);
                                srq_inserted.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(srq_inserted, true);

                            }
                        }
                        else
                        {
                            srq_inserted.UpdateTestResult(TestResult.Questionable);
                            srq_inserted.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(srq_inserted, true);
                        }

                        // RP/0 candidates come from every RPT packet in the power transfer phase.
                        // RP/1 and RP/2 candidates come from the nearest renegotiation phase
                        // before that power transfer phase.
                        var rpT_Zero = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(
                            Power_Tranfer_with_rp_srq_send.qIMsgs, MsgType.RPT);

                        var renegotiation =
                            ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                                Phase_Type.Renegotiation_phase, Power_Tranfer_with_rp_srq_send.index);

                        var rpT_Renegotiation = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(
                           renegotiation.qIMsgs, MsgType.RPT);

                        // Each inner list is a pair: index 0 is the RPT packet and index 1 is its
                        // response. A pair is added only when a response was found, so unanswered
                        // packets never appear in these lists.
                        List<List<QIMsg>> rp0Packets = new List<List<QIMsg>>();
                        List<List<QIMsg>> rp1packets = new List<List<QIMsg>>();
                        List<List<QIMsg>> rp2packets = new List<List<QIMsg>>();

                        foreach (var item in rpT_Zero)
                        {
                            List<QIMsg> list = new List<QIMsg>();
                            var rpMsg0 = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.RPT_Packet_Code);
                            // The decoded packet code is compared exactly with 0.0. The response
                            // is searched in the whole capture, qIvalidationhelper.qIMsgs, not
                            // just in the phase's messages.
                            if (rpMsg0.DecodedVal == 0.0)
                            {
                                var rp0_resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item);
                                if (rp0_resp != null)
                                {
                                    list.Add(item);
                                    list.Add(rp0_resp);
                                    rp0Packets.Add(list);
                                    list = new List<QIMsg>();
                                }
                            }
                        }

                        // The renegotiation RPT list is scanned twice, once for code 1 here and
                        // once for code 2 below. Each pass keeps its pairs in capture order.
                        foreach (var item in rpT_Renegotiation)
                        {
                            var rpMsg1 = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.RPT_Packet_Code);
                            if (rpMsg1.DecodedVal == 1.0)
                            {
                                List<QIMsg> list = new List<QIMsg>();
                                var rp1_resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item);
                                if (rp1_resp != null)
                                {
                                    list.Add(item);
                                    list.Add(rp1_resp);
                                    rp1packets.Add(list);
                                    list = new List<QIMsg>();
                                }
                            }
                        }

                        foreach (var item in rpT_Renegotiation)
                        {
                            var rpMsg2 = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.RPT_Packet_Code);
                            if (rpMsg2.DecodedVal == 2.0)
                            {
                                List<QIMsg> list = new List<QIMsg>();

                                var rp2_resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item);
                                if (rp2_resp != null)
                                {
                                    list.Add(item);
                                    list.Add(rp2_resp);
                                    rp2packets.Add(list);
                                    list = new List<QIMsg>();
                                }
                            }
                        }

                        // QIProtocolTimeParams supplies the inclusive bounds t_Response_min and
                        // t_Response_max. The variable diff is reused by each of the four timing
                        // blocks that follow.
                        var queryParams = new QIProtocolTimeParams();
                        double diff = 0.0;

                        // Only the first RP/0 pair is timed here. If no RP/0 packet with a
                        // response exists, result 2 is marked Questionable.
                        if (rp0Packets.Count > 0)
                        {
                            var item = rp0Packets[0][1];
                            if (item != null)
                            {
                                // The response time is the gap from the end of the packet to the
                                // start of its response, in seconds. For example, a stop time of
                                // 2.1000 and a response start of 2.1035 give a diff of 0.0035,
                                // which passes only if it lies between the two bounds inclusive.
                                diff = item.dStartTime - rp0Packets[0][0].dStopTime;
                                if (diff <= queryParams.t_Response_max && diff >= queryParams.t_Response_min)
                                    rpr_RPT_resp.UpdateTestResult(TestResult.PASS);
                                else
                                    rpr_RPT_resp.UpdateTestResult(TestResult.FAIL);

                                rpr_RPT_resp.UpdateTestDesc(
                                    $"Measured Tresponse for RP/0 packet is {StaticHelpers.FormatTime(diff,Units.MILLI )} at " +
                                    $"{StaticHelpers.FormatTime(rp0Packets[0][0].dStopTime,Units.MILLI)}");
                                rpr_RPT_resp.UpdateTestDesc(
                                    $"Response received for RP/0 packet is {item.msgType.ToString()} at {StaticHelpers.FormatTime(item.dStartTime,Units.MILLI)}");

                                // Result 2 is linked to the response packet's global index and
                                // timing. The measurement stores diff times 1000 with a milli
                                // prefix, so 0.0035 s is recorded as 3.5 ms, keyed by the response
                                // stop time as text.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(rpr_RPT_resp,
                                    item.GlobalPktIndex, item.dStartTime, item.dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                               MeasurementType_C3_TPR.PWR_PHASE_LimitCycle, rp0Packets[0][1]?.dStopTime.ToString(),
                                               diff * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                            }
                            else
                            {
                                rpr_RPT_resp.UpdateTestResult(TestResult.Questionable);
                                rpr_RPT_resp.UpdateTestDesc(
                                    $"No response received for RP/0 packet at {StaticHelpers.FormatTime(rp0Packets[0][0].dStartTime,Units.MILLI)}");
                            }
                        }
                        else
                        {
                            rpr_RPT_resp.UpdateTestResult(TestResult.Questionable);
                            rpr_RPT_resp.UpdateTestDesc("No RP/0 packet is sent .");
                        }

                        // The RP/1 and RP/2 blocks follow the same steps as the RP/0 block and
                        // call UpdateTestResult and UpdateTestDesc on the same rpr_RPT_resp. The
                        // combined outcome therefore depends on how QITestResult handles repeated
                        // calls.
                        if (rp1packets.Count > 0)
                        {
                            var item = rp1packets[0][1];
                            if (item != null)
                            {
                                diff = item.dStartTime - rp1packets[0][0].dStopTime;
                                if (diff <= queryParams.t_Response_max && diff >= queryParams.t_Response_min)
                                    rpr_RPT_resp.UpdateTestResult(TestResult.PASS);
                                else
                                    rpr_RPT_resp.UpdateTestResult(TestResult.FAIL);

                                rpr_RPT_resp.UpdateTestDesc(
                                    $"Measured response for RP/1 packet is {StaticHelpers.FormatTime(diff,Units.MILLI)} at " +
                                    $"{StaticHelpers.FormatTime(rp1packets[0][0].dStopTime,Units.MILLI)}");
                                rpr_RPT_resp.UpdateTestDesc(
                                   $"Response received for RP/1 packet is {item.msgType.ToString()} at {StaticHelpers.FormatTime(item.dStartTime,Units.MILLI)}");

                                ModuleHelperTPR.Map_TestResult_Index_Timing(rpr_RPT_resp, 
                                    item.GlobalPktIndex, item.dStartTime, item.dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                        MeasurementType_C3_TPR.PWR_PHASE_LimitCycle, rp1packets[0][1]?.dStopTime.ToString(),
                                        diff * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                            }
                            else
                            {
                                rpr_RPT_resp.UpdateTestResult(TestResult.Questionable);
                                rpr_RPT_resp.UpdateTestDesc(
                                    $"No response received for RP/1 packet at {StaticHelpers.FormatTime(rp1packets[0][0].dStartTime,Units.MILLI)}");
                            }
                        }
                        else
                        {
                            rpr_RPT_resp.UpdateTestResult(TestResult.Questionable);
                            rpr_RPT_resp.UpdateTestDesc("No RP/1 packet is sent .");
                        }

                        if (rp2packets.Count > 0)
                        {
                            var item = rp2packets[0][1];
                            if (item != null)
                            {
                                diff = item.dStartTime - rp2packets[0][0].dStopTime;
                                if (diff <= queryParams.t_Response_max && diff >= queryParams.t_Response_min)
                                    rpr_RPT_resp.UpdateTestResult(TestResult.PASS);
                                else
                                    rpr_RPT_resp.UpdateTestResult(TestResult.FAIL);

                                rpr_RPT_resp.UpdateTestDesc(
                                    $"Measured response for RP/2 packet is {StaticHelpers.FormatTime(diff,Units.MILLI)} at " +
                                    $"{StaticHelpers.FormatTime(rp2packets[0][0].dStopTime,Units.MILLI)}");
                                rpr_RPT_resp.UpdateTestDesc(
                                    $"Response received for RP/2 packet is {item.msgType.ToString()} at {StaticHelpers.FormatTime(item.dStartTime,Units.MILLI)}");

                                ModuleHelperTPR.Map_TestResult_Index_Timing(rpr_RPT_resp,
                                     item.GlobalPktIndex, item.dStartTime, item.dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                       MeasurementType_C3_TPR.PWR_PHASE_LimitCycle, rp2packets[0][1]?.dStopTime.ToString(),
                                       diff * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                            }
                            else
                            {
                                rpr_RPT_resp.UpdateTestResult(TestResult.Questionable);
                                rpr_RPT_resp.UpdateTestDesc(
                                    $"No response received for RP/2 packet at {StaticHelpers.FormatTime(rp2packets[0][0].dStartTime,Units.MILLI)}");
                            }
                        }
                        else
                        {
                            rpr_RPT_resp.UpdateTestResult(TestResult.Questionable);
                            rpr_RPT_resp.UpdateTestDesc("No RP/2 packet is sent .");
                        }
                        // This picks a second pair to time, trying RP/1 first, then RP/2, then
                        // RP/0, and uses an empty list when none has more than one pair. For
                        // example, with one RP/1 pair and three RP/2 pairs, rp2packets[1] is used.
                        var rpPacket = rp1packets.Count > 1 ? rp1packets[1] :rp2packets.Count>1? rp2packets[1]: rp0Packets.Count > 1 ? rp0Packets[1] : new List<QIMsg>();
                        // An empty selection means no code had a second answered packet, and
                        // result 2 is marked Questionable.
                        if(rpPacket.Count > 0)
                        {
                            var item = rpPacket[1];
                            if (item != null)
                            {
                                diff = item.dStartTime - rpPacket[0].dStopTime;
                                if (diff <= queryParams.t_Response_max && diff >= queryParams.t_Response_min)
                                    rpr_RPT_resp.UpdateTestResult(TestResult.PASS);
                                else
                                    rpr_RPT_resp.UpdateTestResult(TestResult.FAIL);

                                rpr_RPT_resp.UpdateTestDesc(
                                    $"Measured response for RP/2 packet is {StaticHelpers.FormatTime(diff,Units.MILLI)} at " +
                                    $"{StaticHelpers.FormatTime(rpPacket[0].dStopTime,Units.MILLI)}");
                                rpr_RPT_resp.UpdateTestDesc(
                                   $"Response received for RP/2 packet is {item.msgType.ToString()} at {StaticHelpers.FormatTime(item.dStartTime,Units.MILLI)}");

                                ModuleHelperTPR.Map_TestResult_Index_Timing(rpr_RPT_resp,
                                     item.GlobalPktIndex, item.dStartTime, item.dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(
                                       MeasurementType_C3_TPR.PWR_PHASE_LimitCycle, rpPacket[0]?.dStopTime.ToString(),
                                       diff * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                            }
                            else
                            {
                                rpr_RPT_resp.UpdateTestResult(TestResult.Questionable);
                                rpr_RPT_resp.UpdateTestDesc(
                                    $"No response received for RP/2 packet at {StaticHelpers.FormatTime(rpPacket[0].dStartTime,Units.MILLI)}");
                            }
                        }
                        else
                        {
                            rpr_RPT_resp.UpdateTestResult(TestResult.Questionable);
                            rpr_RPT_resp.UpdateTestDesc("No RP/2 packet is sent .");
                        }
                        // Result 2 is added only once, after all four timing blocks have written
                        // to it.
                        qITest.AddTest(rpr_RPT_resp, true);
                    }
                    else
                    {
                        // Without a negotiation phase, neither the SRQ checks nor the RP timing
                        // checks run, and only srq_inserted is added, reporting the missing phase.
                        srq_inserted.UpdateTestResult(TestResult.Questionable);
                        srq_inserted.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(srq_inserted, true);
                    }
                }
                else
                {
                    // This branch runs when GetExpectedQIphase finds no matching power transfer
                    // phase. Only result 1 is added to the case, and it is marked Questionable.
                    power_transfer_phase.UpdateTestDesc(
                        "BSUT could not able to enter into Power Transfer phase with atleast 1 RP/0 packet..");
                    power_transfer_phase.UpdateTestResult(TestResult.Questionable);
                    qITest.AddTest(power_transfer_phase, true);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged at error level, tagged with the test id and
                // ValidateTest(). The method then returns functionReturnValue as it stood.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return functionReturnValue;
        }

        /// <summary>
        /// This builds the prompts shown while ExecuteTestcase waits for messages. One element
        /// watches for an SSQ message and one for a specific request packet, and each has text for
        /// the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var statusMessageElementlist = new List<StatusMessageElement>();
            // The false flag, the index values 1 and 2, NONE and null are passed as given. The
            // order in which the elements are added matches those index values.
            var statusMsgElements1 = new StatusMessageElement(MsgType.SSQ, false, 1, MsgDecodedEnum.NONE, null);
            statusMsgElements1.strReceivedExpData =$"BSUT entered into Negotiation Phase.";
            statusMsgElements1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            statusMessageElementlist.Add(statusMsgElements1);

            var statusMsgElements2 = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.NONE, null);
            statusMsgElements2.strReceivedExpData = "Tester sent SRQ data packet.";
            statusMsgElements2.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            
            statusMessageElementlist.Add(statusMsgElements2);

            // The StatusMessage is built from both elements with the value 2, which matches the
            // number of elements in the list.
            var statusmessage = new StatusMessage(statusMessageElementlist, 2);
            return statusmessage;
        }
    }
}
