/*
 * Runs a Qi power-transfer timing test against the BSUT through ObjComm, then judges the captured
 * messages. ExecuteTestcase configures the tester with extra input bytes and asks the operator to
 * reposition the unit. It then waits up to three minutes for the events listed by AddStatusMsgs
 * and stores the captured messages in a validation helper. ValidateTest passes the first stored
 * helper to ValidateSubTest, which locates the power transfer phase and the negotiation and ping
 * phases before it. It then checks the SRQ exchange and RP response times, reporting sub-results
 * and timing measurements on the test case.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Overrides the execute, validate and pre-check hooks of TCExecutionAbstract. ExecuteTestcase
    /// has to run before ValidateTest, because ValidateTest reads only the helper that
    /// ExecuteTestcase adds to qIvalidationhelpers.
    /// </summary>
    internal class TEST_PTX_CPX_POW_S13_TIM_020 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service bracket the whole body, so the service is stopped even
        /// when the test is not selected. The flag returned here is never reassigned and stays
        /// false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId, null);

            // Only a selected test drives the tester. Otherwise nothing is captured, and
            // ValidateTest later finds no helper and reports NoGo.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> InputArgs1 = new List<byte>();
                // The bytes decoded for no additional test case form the start of the argument
                // list. The two forced values below are appended after them, so their positions
                // depend on how many bytes this call returns.
                InputArgs1 = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.None, -1);
                // force to control point 3 <- It avoids BSUT entering constant power mode
                InputArgs1.Add(3);
                // force control error packet value to 24 <-
                InputArgs1.Add(24);
                // Starts the tester-side test case for section S13 with the PTU coil and spec
                // v2_4, passing the argument bytes built above. The remaining positional flags are
                // forwarded as literals.
                ObjComm.StartTestCase_V_1_3(32, CoilType.PTU, SectionID.S13, false, true, InputArgs1, false, -1, true, 0, false, false, -1, QISpecVersion.v2_4);
                // Trigger a command to adjust the place (X axis) of the BSUT to switch to ping phase.
                ObjComm.Pol_UserInteractions(TestAction.RemoveAndPlaceUnit, CoilType.BPP, true, true);
                // Both operator prompts complete in this order before the wait begins, so the
                // capture covers the BSUT going through its phases again after being replaced.
                ObjComm.Pol_UserInteractions(TestAction.AdjustingPosition, CoilType.PTU, true, true);
                // wait for up to 3 minutes
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Get captured messages from TPR
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.EPP, CoilType.PTU));
            }
            // Reached whether or not the test was selected, so each Start_Service call made above
            // is matched by a stop.
            ObjComm.Stop_Service(testCase.TestId, null);

            return result;
        }

        /// <summary>
        /// Only the first captured helper is validated. After the sub-test, the result object's own
        /// current TestResult is passed back through UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The verdicts live in the sub-results that ValidateSubTest adds to the result
                // object; its return value becomes this method's result.
                result = (ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]));
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // An empty helper list means ExecuteTestcase captured nothing, for example because
                // the test was not selected. The whole test is then NoGo, with a hint to check the
                // setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.NoGo);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }

        /// <summary>
        /// Builds three numbered sub-results (phase entry, RP response timing and the inserted
        /// SRQ), and each is added to qITest only on the branch that finishes it. With no power
        /// transfer phase, only sub-result 1 is added. With no negotiation phase, sub-results 1 and
        /// 3 are added. With both phases, sub-results 1, 3 and 2 are added, in that order. Any
        /// exception is caught and logged, and sub-results added before it are kept.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                /*The testcaase validate should contain below test result(s) <br>
                1. Verify Power Transfer Phase <br>
                2. Verify Response of RP packets <br>
                3. Verify inserted SRQ/fsk data packet*/

                QITestResult validate_test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult validate_test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of RP packets", 2);
                QITestResult validate_test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/fsk data packet", 3);


                // Finds the power transfer phase among the helper's phases. Its index anchors the
                // searches below for the negotiation and ping phases that come before it.
                QIPhaseControl PTphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0);
                if (PTphase != null)
                {
                    validate_test1.UpdateTestResult(TestResult.Go);
                    qITest.AddTest(validate_test1);
                    // first get Negotiation phase with SRQ Fsk data packet
                    QIPhaseControl Negophase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, PTphase.index);
                    if (Negophase != null)
                    {
                        // get SRQ/rpr packet
                        QIMsg qImsg = ObjComm.objhelper.GetExpectedQIMessage(Negophase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.WirelessPowerTransmitterID, 2);
                        // Get SRQ/fsk packet
                        if (qImsg != null)
                        {
                            // The value-3 request, which the comments call SRQ/fsk, is looked for
                            // only once the value-2 request has been found. If the value-2 request
                            // is missing, sub-result 3 is NoGo even when a value-3 request exists.
                            QIMsg qImsg1 = ObjComm.objhelper.GetExpectedQIMessage(Negophase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.WirelessPowerTransmitterID, 3);
                            if (qImsg1 != null)
                            {
                                // Checks the SRQ packet's contents into validate_test3 first. The
                                // response check below then updates the same sub-result's result
                                // and description again.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(validate_test3, qImsg1, 3);

                                // The response is searched only among the negotiation phase's
                                // messages. A GPC reply counts as Go and any other message type as
                                // NoGo, with the type and start time written to the description.
                                QIMsg qImsg_SRQ_Response = ObjComm.objhelper.GetQImessageResponse(Negophase.qIMsgs, qImsg1, MsgDecodedEnum.QiDetectpacket);
                                if (qImsg_SRQ_Response != null)
                                {
                                    // getting GPC between SRQ and response
                                    if (qImsg_SRQ_Response.msgType == MsgType.GPC)
                                        validate_test3.UpdateTestResult(TestResult.Go);
                                    else
                                        validate_test3.UpdateTestResult(TestResult.NoGo);
                                    validate_test3.UpdateTestDesc("Received " + qImsg_SRQ_Response.msgType + " response for SRQ/fsk packet at " + StaticHelpers.FormatTime(qImsg_SRQ_Response.dStartTime, Units.MILLI));
                                }
                                else
                                {
                                    // GPC not received
                                    validate_test3.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    validate_test3.UpdateTestResult(TestResult.NoGo);
                                }
                                qITest.AddTest(validate_test3);
                            }
                            else
                            {   // SRQ/fsk packet not found
                                validate_test3.UpdateTestResult(TestResult.NoGo);
                                validate_test3.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(validate_test3);
                            }
                        }
                        else
                        {// SRQ/rpr packet not found
                            validate_test3.UpdateTestResult(TestResult.NoGo);
                            validate_test3.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(validate_test3);
                        }
                        // get RP/0 , RP/1, RP/2 packet time
                        List<QIMsg> rpr_qIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTphase.qIMsgs, MsgType.RP_8BIT);
                        // RP/1 and RP/2 packets come from the ping phase that precedes the power
                        // transfer phase, while RP/0 packets come from the power transfer phase
                        // itself.
                        QIPhaseControl XXphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, PTphase.index);
                        List<QIMsg> s_qIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(XXphase.qIMsgs, MsgType.RP_8BIT);

                        // Each list holds two-element lists of [RP packet, its response], in
                        // capture order. A packet whose response is not found is left out, so
                        // every stored pair has both entries.
                        List<List<QIMsg>> rp0_pairs = new List<List<QIMsg>>();
                        List<List<QIMsg>> rp1_pairs = new List<List<QIMsg>>();
                        List<List<QIMsg>> rp2_pairs = new List<List<QIMsg>>();
                        // Responses are searched across every captured message of the helper, not
                        // just within the phase that holds the RP packet.
                        foreach (QIMsg qIMsg in rpr_qIMsgs)
                        {
                            List<QIMsg> rp_qimsgs = new List<QIMsg>();
                            QIMsgElement msgElement1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP_8BITtype);
                            if (msgElement1.DecodedVal == 0)
                            {
                                QIMsg qIMsg1 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.QiDetectpacket);
                                if (qIMsg1 != null)
                                {
                                    rp_qimsgs.Add(qIMsg);
                                    rp_qimsgs.Add(qIMsg1);
                                    rp0_pairs.Add(rp_qimsgs);
                                    rp_qimsgs = new List<QIMsg>();
                                }
                            }
                        }
                        // The ping-phase packets are scanned twice, once keeping type 1 and once
                        // keeping type 2, so the two lists never share a packet.
                        foreach (QIMsg qIMsg in s_qIMsgs)
                        {
                            QIMsgElement msgElement1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP_8BITtype);
                            if (msgElement1.DecodedVal == 1)
                            {
                                List<QIMsg> rp_qimsgs = new List<QIMsg>();
                                QIMsg qIMsg1 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.QiDetectpacket);
                                if (qIMsg1 != null)
                                {
                                    rp_qimsgs.Add(qIMsg);
                                    rp_qimsgs.Add(qIMsg1);
                                    rp1_pairs.Add(rp_qimsgs);
                                    rp_qimsgs = new List<QIMsg>();
                                }
                            }
                        }
                        foreach (QIMsg qIMsg in s_qIMsgs)
                        {
                            QIMsgElement msgElement1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP_8BITtype);
                            if (msgElement1.DecodedVal == 2)
                            {
                                List<QIMsg> rp_qimsgs = new List<QIMsg>();
                                QIMsg qIMsg1 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.QiDetectpacket);
                                if (qIMsg1 != null)
                                {
                                    rp_qimsgs.Add(qIMsg);
                                    rp_qimsgs.Add(qIMsg1);
                                    rp2_pairs.Add(rp_qimsgs);
                                    rp_qimsgs = new List<QIMsg>();
                                }
                            }
                        }

                        // params1 supplies the allowed response window. Each check below sets
                        // validate_test2 to Go when diff lies within t_Response_min to
                        // t_Response_max, both ends included, and to FAIL otherwise.
                        QIProtocolTimeParams params1 = new QIProtocolTimeParams();
                        // diff is reused by every timing check below, and each check overwrites it
                        // before using it.
                        double diff = 0.0;
                        if (rp0_pairs.Count > 0)
                        {
                            // Only the first RP/0 pair is timed in this check.
                            QIMsg qIMsg1 = rp0_pairs[0][1];
                            if (qIMsg1 != null)
                            {
                                // diff is the response's start time minus the RP packet's stop
                                // time, in seconds. For example, a packet ending at 1.2000 s and
                                // answered at 1.2035 s gives 0.0035, which is displayed in
                                // milliseconds and stored as 3.5 with the milli prefix.
                                diff = qIMsg1.dStartTime - rp0_pairs[0][0].dStopTime;
                                if ((diff <= params1.t_Response_max) && (diff >= params1.t_Response_min))
                                    validate_test2.UpdateTestResult(TestResult.Go);
                                else
                                    validate_test2.UpdateTestResult(TestResult.FAIL);

                                validate_test2.UpdateTestDesc("Measured Tresponse for RP/0 packet is " + StaticHelpers.FormatTime(diff, Units.MILLI) +
                                    " at " + StaticHelpers.FormatTime(rp0_pairs[0][0].dStopTime, Units.MILLI));

                                validate_test2.UpdateTestDesc("Response received for RP/0 packet is " + qIMsg1.msgType.ToString() +
                                    " at " + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.MILLI));
                                // Ties validate_test2 to the response packet's global index and
                                // start and stop times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(validate_test2, qIMsg1.GlobalPktIndex, qIMsg1.dStartTime, qIMsg1.dStopTime);

                                // Adds a response-time measurement labelled with the response's
                                // stop time as text. diff is multiplied by 1000 so the value
                                // matches the milli prefix.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MEASURE_RP_REPONSE_TIME_SEC, rp0_pairs[0][1]?.dStopTime.ToString(), diff * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                            }
                            else
                            {
                                validate_test2.UpdateTestResult(TestResult.NoGo);
                                validate_test2.UpdateTestDesc("No response received for RP/0 packet at " + StaticHelpers.FormatTime(rp0_pairs[0][0].dStartTime, Units.MILLI));
                            }
                        }
                        else
                        {
                            validate_test2.UpdateTestResult(TestResult.NoGo);
                            validate_test2.UpdateTestDesc("No RP/0 packet is sent .");
                        }
                        // Only the first RP/1 pair is timed here. A second pair is used only by
                        // the extra check after the RP/2 block.
                        if (rp1_pairs.Count > 0)
                        {
                            QIMsg qIMsg1 = rp1_pairs[0][1];
                            if (qIMsg1 != null)
                            {
                                diff = qIMsg1.dStartTime - rp1_pairs[0][0].dStopTime;
                                if ((diff <= params1.t_Response_max) && (diff >= params1.t_Response_min))
                                    validate_test2.UpdateTestResult(TestResult.Go);
                                else
                                    validate_test2.UpdateTestResult(TestResult.FAIL);
                                validate_test2.UpdateTestDesc("Measured response for RP/1 packet is " + StaticHelpers.FormatTime(diff, Units.MILLI) +
                                    " at " + StaticHelpers.FormatTime(rp1_pairs[0][0].dStopTime, Units.MILLI));

                                validate_test2.UpdateTestDesc("Response received for RP/1 packet is " + qIMsg1.msgType.ToString() +
                                    " at " + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(validate_test2, qIMsg1.GlobalPktIndex, qIMsg1.dStartTime, qIMsg1.dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MEASURE_RP_REPONSE_TIME_SEC, rp1_pairs[0][1]?.dStopTime.ToString(), diff * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                            }
                            else
                            {
                                validate_test2.UpdateTestResult(TestResult.NoGo);
                                validate_test2.UpdateTestDesc("No response received for RP/1 packet at " + StaticHelpers.FormatTime(rp1_pairs[0][0].dStartTime, Units.MILLI));
                            }
                        }
                        else
                        {
                            validate_test2.UpdateTestResult(TestResult.NoGo);
                            validate_test2.UpdateTestDesc("No RP/1 packet is sent .");
                        }

                        // Only the first RP/2 pair is timed here, using the same window and
                        // measurement type as RP/0 and RP/1.
                        if (rp2_pairs.Count > 0)
                        {
                            QIMsg qIMsg1 = rp2_pairs[0][1];
                            if (qIMsg1 != null)
                            {
                                diff = qIMsg1.dStartTime - rp2_pairs[0][0].dStopTime;
                                if ((diff <= params1.t_Response_max) && (diff >= params1.t_Response_min))
                                    validate_test2.UpdateTestResult(TestResult.Go);
                                else
                                    validate_test2.UpdateTestResult(TestResult.FAIL);

                                validate_test2.UpdateTestDesc("Measured response for RP/2 packet is " + StaticHelpers.FormatTime(diff, Units.MILLI) +
                                    " at " + StaticHelpers.FormatTime(rp2_pairs[0][0].dStopTime, Units.MILLI));

                                validate_test2.UpdateTestDesc("Response received for RP/2 packet is " + qIMsg1.msgType.ToString() +
                                    " at " + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(validate_test2, qIMsg1.GlobalPktIndex, qIMsg1.dStartTime, qIMsg1.dStopTime);

                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MEASURE_RP_REPONSE_TIME_SEC, rp2_pairs[0][1]?.dStopTime.ToString(), diff * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                            }
                            else
                            {
                                validate_test2.UpdateTestResult(TestResult.NoGo);
                                validate_test2.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(rp2_pairs[0][0].dStartTime, Units.MILLI));
                            }
                        }
                        else
                        {
                            validate_test2.UpdateTestResult(TestResult.NoGo);
                            validate_test2.UpdateTestDesc("No RP/2 packet is sent .");
                        }
                        // Picks one more pair for a second timing check. It takes the second RP/1
                        // pair if there are at least two, else the second RP/2 pair, else the
                        // second RP/0 pair, else an empty list. For example, one RP/1 pair and
                        // three RP/2 pairs select rp2_pairs[1]. The descriptions below name RP/2
                        // whichever list supplied the pair.
                        List<QIMsg> qIMsgs1 = ((rp1_pairs.Count > 1) ? rp1_pairs[1] : ((rp2_pairs.Count > 1) ? rp2_pairs[1] : ((rp0_pairs.Count > 1) ? rp0_pairs[1] : (new List<QIMsg>()))));
                        // An empty list means no packet type had two answered packets, which is
                        // reported as NoGo.
                        if (qIMsgs1.Count > 0)
                        {
                            QIMsg qIMsg1 = qIMsgs1[1];
                            if (qIMsg1 != null)
                            {
                                diff = qIMsg1.dStartTime - qIMsgs1[0].dStopTime;
                                if ((diff <= params1.t_Response_max) && (diff >= params1.t_Response_min))
                                    validate_test2.UpdateTestResult(TestResult.Go);
                                else
                                    validate_test2.UpdateTestResult(TestResult.FAIL);
                                validate_test2.UpdateTestDesc("Measured response for RP/2 packet is " + StaticHelpers.FormatTime(diff, Units.MILLI) +
                                    " at " + StaticHelpers.FormatTime(qIMsgs1[0].dStopTime, Units.MILLI));
                                validate_test2.UpdateTestDesc("Response received for RP/2 packet is " + qIMsg1.msgType.ToString() +
                                    " at " + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(validate_test2, qIMsg1.GlobalPktIndex, qIMsg1.dStartTime, qIMsg1.dStopTime);

                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MEASURE_RP_REPONSE_TIME_SEC, qIMsgs1[0]?.dStopTime.ToString(), diff * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));

                            }
                            else
                            {
                                validate_test2.UpdateTestResult(TestResult.NoGo);
                                validate_test2.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(qIMsgs1[0].dStartTime, Units.MILLI));
                            }
                        }
                        else
                        {
                            validate_test2.UpdateTestResult(TestResult.NoGo);
                            validate_test2.UpdateTestDesc("No RP/2 packet is sent .");
                        }
                        // validate_test2 is added once, after all four timing checks have written
                        // to it.
                        qITest.AddTest(validate_test2);
                    }
                    else
                    {
                        // Without a negotiation phase before power transfer, neither the SRQ nor
                        // the RP timing is judged. Only sub-result 3 is reported, as NoGo, and
                        // sub-result 2 is never added.
                        validate_test3.UpdateTestResult(TestResult.NoGo);
                        validate_test3.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(validate_test3);
                    }
                }
                else
                {
                    // Reached when no power transfer phase is found. Sub-results 2 and 3 are not
                    // added in this case.
                    validate_test1.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast 1 RP/0 packet..");
                    validate_test1.UpdateTestResult(TestResult.NoGo);
                    qITest.AddTest(validate_test1);
                }
            }
            catch (Exception e)
            {
                // Logs the exception text with the test id to the application debugger. The method
                // then returns normally, so ValidateTest still applies whatever verdict was
                // recorded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppDebugger, testCase.TestId.ToString() + "--> ValidateTest()" + e?.ToString());
            }
            return result;
        }

        /// <summary>
        /// Lists the events that waitforvalidMsgs watches for while the operator adjusts the coil:
        /// a negotiation state and an SRQ from the tester. Each event carries one text for when it
        /// is seen and one prompting the operator while it is not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> stMsg = new List<StatusMessageElement>();
            stMsg.Add(new StatusMessageElement(MsgType.NegotiationsState, false, 1, MsgDecodedEnum.QiDetectpacket)
            {
                strReceivedExpData = "BSUT entered into Negotiation Phase.",
                strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!"
            });

            stMsg.Add(new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.QiDetectpacket)
            {
                strReceivedExpData = "Tester sent SRQ data packet.",
                strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!"
            });

            return new StatusMessage(stMsg, 2);
        }
        /// <summary>
        /// No preparation is done before execution.
        /// </summary>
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
