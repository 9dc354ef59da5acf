/*
 * Captures and checks the kAppPropCpRW data packet flow of a power transmitter. ExecuteTestcase
 * starts the service, sends the prepared payload with coil set B, has the operator swap coils,
 * waits for status packets and stores the capture in qIvalidationhelpers. ValidateTest reads the
 * first stored capture and looks for the power transfer phase. It then runs five passes over the
 * sequence kApp_Prop_Respons, kNegotiatedDigitalPingPing, kAppPropCpRW and times each reply
 * against the configured limits. Last, it requires five replies within a span of 60. Labels read
 * TD_8_4_34 instead of TD_8_4_33 in the MPP adapter modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// An iTestCase whose tester calls all go through m_ObjComm.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_014 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the object behind testCase; it must be set before either public method runs, since
        /// both read TestId and TestResultObject from it.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Receives one entry per selected run of ExecuteTestcase; validation looks only at index
        /// 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_014()
        {
            // Takes the comm object from QI_TesterCommCfg.GetTesterCommCfgObject and starts with
            // no captures, which sends ValidateTest to its COMPLIANCE branch until ExecuteTestcase
            // adds one.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool teststatus = false;
            // Started before the selection check, so Stop_Service always has a matching start.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload begins with the byte 103 and continues with the bytes from
                // UpdatePayload(103).
                List<byte> playloadbytes = new List<byte>() { 103 };
                playloadbytes.AddRange(ObjComm.objhelper.UpdatePayload(103));
                CoilType coilset = CoilType.CoilSetB;
                ObjComm.StartTestCase_V_1_3(3, coilset, SectionID.TX_CAP_POWER_TRANSFER_SECTION, true, true, playloadbytes);
                // COIL_A11 has to come off before coil set B goes on; the prompts are issued in
                // that order.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.COIL_A11, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, coilset, true);
                // Bounded by the configured two-minute delay and driven by the two status elements
                // from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored even when the wait timed out, so validation can report what was missing.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.kSubtestA, coilset));
            }
            // Runs whether or not the test was selected.
            ObjComm.Stop_Service(testCase.TestId);
            return teststatus;
        }

        /// <summary>
        /// With no capture, the test is marked COMPLIANCE and asks for the setup to be checked;
        /// otherwise the first capture is validated.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the test object's current TestResult once the sub-results are in
                // place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.COMPLIANCE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return result;
        }
        /// <summary>
        /// Adds sub-results to qITest in order: phase, packet, five sequence and response-time
        /// pairs, then a timing-limit entry only when the spacing check fails. A missing phase or a
        /// missing packet ends the chain early.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult qITestPhase = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                QITestResult qITestPacket = new QITestResult("TD_8_4_33 : Verify ADT/6o packet", 2);
                QITestResult qITestSequence = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                QITestResult qITestRespTime = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/6o packet", 4);
                QITestResult qITestRespTimingLimits = new QITestResult("TD_8_4_33 : Verify ADT/6o response packets timing", 5);
                // In either MPP adapter mode every label switches to TD_8_4_34 and keeps its check
                // number.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.MPP_Adapter || LordeLix.QIHelper.QIAppmode == QIAppMode.MPP_Adapter_FFEE)
                {
                    qITestPhase = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", 1);
                    qITestPacket = new QITestResult("TD_8_4_34 : Verify ADT/6o packet", 2);
                    qITestSequence = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                    qITestRespTime = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/6o packet", 4);
                    qITestRespTimingLimits = new QITestResult("TD_8_4_34 : Verify ADT/6o response packets timing", 5);
                }
                // Serves only as an existence test for a power transfer phase containing
                // kAppPropCpRW; GetMaxPhaseMsgs then supplies the phase that is examined.
                QIPhaseControl qIphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.kAppPropCpRW);
                if (qIphase != null)
                {
                    qIphase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.kAppPropCpRW);
                    qITestPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPhase);

                    // Get ADT MSG
                    QIMsg qIMsgTestData = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase, MsgType.kAppPropCpRW, 1);
                    // Without this packet, only a COMPLIANCE packet entry follows, and the
                    // sequence and timing checks are skipped.
                    if (qIMsgTestData != null)
                    {
                        qITestPacket.UpdateTestResult(TestResult.PASS);
                        qITestPacket.UpdateTestDesc("Tester sent ADT/6o packet at " + qIMsgTestData.dStartTime.FormatTime(Units.Milli_Seconds), -1);
                        // Ties the packet entry to its global index and timing.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPacket, qIMsgTestData.GlobalPktIndex, qIMsgTestData.dStartTime, qIMsgTestData.dStopTime);
                        qITest.AddTest(qITestPacket);
                        // The pattern to find: response packet, negotiated digital ping, then the
                        // kAppPropCpRW packet.
                        List<MsgType> expectedseq = new List<MsgType>() { MsgType.kApp_Prop_Respons, MsgType.kNegotiatedDigitalPingPing, MsgType.kAppPropCpRW };
                        List<MsgType> expectedGoodSeq = null;
                        // Always five passes, each adding a new sequence entry and a new
                        // response-time entry to qITest.
                        for (int i = 0; i < 5; i++)
                        {
                            // Passes the index i for this pass; expectedGoodSeq is returned
                            // through the out parameter.
                            List<QIMsg> qIMsgSeq = ObjComm.objhelper.GetQImsgSequencefromList(qIphase.qIMsgs, expectedseq, out expectedGoodSeq, i);
                            qITestSequence = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                            qITestRespTime = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/6o packet", 4);
                            if (LordeLix.QIHelper.QIAppmode == QIAppMode.MPP_Adapter || LordeLix.QIHelper.QIAppmode == QIAppMode.MPP_Adapter_FFEE)
                            {
                                qITestSequence = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                                qITestRespTime = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/6o packet", 4);
                            }
                            // Exactly three matched messages are required before First and Last
                            // are used.
                            if (qIMsgSeq.Count == expectedseq.Count)
                            {
                                // More than one element in expectedGoodSeq yields COMPLIANCE;
                                // otherwise the sequence passes and is linked to its first
                                // message.
                                if (expectedGoodSeq.Count > 1)
                                {
                                    qITestSequence.UpdateTestResult(TestResult.COMPLIANCE);
                                    qITestSequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6o", -1);
                                }
                                else
                                {
                                    qITestSequence.UpdateTestResult(TestResult.PASS);
                                    qITestSequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/6o at " + qIMsgSeq.First().dStartTime.FormatTime(Units.Milli_Seconds), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSequence, qIMsgSeq.First().GlobalPktIndex, qIMsgSeq.First().dStartTime, qIMsgSeq.First().dStopTime);
                                }
                                // The reply is looked up across the full capture for the last
                                // message of the matched sequence.
                                QIMsg qIMsgResp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsgSeq.Last());
                                if (qIMsgResp != null)
                                {
                                    // Measured from the data packet's stop to the reply's start.
                                    // For example, a stop at 3.0 and a reply start at 3.2 give
                                    // 0.2, which is PASS only if it is not below t_Response_min
                                    // and not above t_Response_max.
                                    double respTime = (qIMsgResp.dStartTime - qIMsgSeq.Last().dStopTime);
                                    if (respTime >= ObjComm.QITimingParameters.t_Response_min && respTime <= ObjComm.QITimingParameters.t_Response_max)
                                        qITestRespTime.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITestRespTime.UpdateTestResult(TestResult.FAIL);
                                    qITestRespTime.UpdateTestDesc("Measured Tresponse is " + respTime.FormatTime(Units.Milli_Seconds) + " at " + qIMsgResp.dStartTime.FormatTime(Units.Milli_Seconds), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestRespTime, qIMsgResp.GlobalPktIndex, qIMsgResp.dStartTime, qIMsgResp.dStopTime);
                                }
                                else
                                {
                                    // No reply gives COMPLIANCE, not FAIL.
                                    qITestRespTime.UpdateTestResult(TestResult.COMPLIANCE);
                                    qITestRespTime.UpdateTestDesc("No Response is observed for ADT/6o packet at " + qIMsgSeq.Last().dStartTime.FormatTime(Units.Milli_Seconds), -1);
                                }
                            }
                            else
                            {
                                // A wrong match size turns both entries for this pass into
                                // COMPLIANCE; the text gives the pass number as i + 1, so the
                                // first pass reads 1.
                                qITestSequence.UpdateTestResult(TestResult.COMPLIANCE);
                                qITestSequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6o for " + (i + 1) + " time.", -1);
                                qITestRespTime.UpdateTestResult(TestResult.COMPLIANCE);
                            }
                            qITest.AddTest(qITestSequence);
                            qITest.AddTest(qITestRespTime);
                        }
                        // Collects the reply to each kAppPropCpRW packet in the phase; packets
                        // with no reply are left out.
                        List<QIMsg> qIMsgs1 = qIphase.qIMsgs.FindAll(x => x.msgType == MsgType.kAppPropCpRW);
                        List<QIMsg> respqIMsgs1 = new List<QIMsg>();
                        foreach (var aqimsg in qIMsgs1)
                        {
                            QIMsg qIMsgResp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, aqimsg);
                            if (qIMsgResp != null)
                                respqIMsgs1.Add(qIMsgResp);
                        }
                        // Takes the span between the first and fifth replies. Start times 5, 20,
                        // 40, 60 and 70 give 65, which is not below 60, so the COMPLIANCE entry is
                        // added.
                        if (respqIMsgs1.Count >= 5)
                        {
                            if ((respqIMsgs1[4].dStartTime - respqIMsgs1[0].dStartTime) < 60)
                            {
                            }
                            else
                            {
                                qITestRespTimingLimits.UpdateTestDesc("5 responses not received within 60 sec", -1);
                                qITestRespTimingLimits.UpdateTestResult(TestResult.COMPLIANCE);
                                qITest.AddTest(qITestRespTimingLimits);
                            }
                        }
                        else
                        {
                            // Fewer than five replies leads to the same entry and wording as an
                            // over-long span.
                            qITestRespTimingLimits.UpdateTestDesc("5 responses not received within 60 sec", -1);
                            qITestRespTimingLimits.UpdateTestResult(TestResult.COMPLIANCE);
                            qITest.AddTest(qITestRespTimingLimits);
                        }
                    }
                    else
                    {
                        // Reached when the phase holds no kAppPropCpRW packet at the position
                        // requested.
                        qITestPacket.UpdateTestResult(TestResult.COMPLIANCE);
                        qITestPacket.UpdateTestDesc("Tester unable to send ADT/6o data packet.", -1);
                        qITest.AddTest(qITestPacket);
                    }

                }
                else
                {
                    // Only the phase entry is added when no matching power transfer phase exists.
                    qITestPhase.UpdateTestResult(TestResult.COMPLIANCE);
                    qITestPhase.UpdateTestDesc("Tester unable to send ADT/6o data packet.", -1);
                    qITest.AddTest(qITestPhase);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test ID; sub-results added before the throw are
                // kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Supplies the two progress elements that waitforvalidMsgs uses in ExecuteTestcase, with
        /// operator text for the seen and not-yet-seen states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            // Element 1 tracks kFODDetectMsg, reported to the operator as communication with the
            // BSUT.
            StatusMessageElement statusMsgEle = new StatusMessageElement(MsgType.kFODDetectMsg, false, 1, MsgDecodedEnum.NoMessageDecoder);
            statusMsgEle.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMsgEle.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgElements.Add(statusMsgEle);

            // Element 2 tracks the kAppPropCpRW packet that validation depends on.
            StatusMessageElement statusMsgEle2 = new StatusMessageElement(MsgType.kAppPropCpRW, false, 2, MsgDecodedEnum.NoMessageDecoder);
            statusMsgEle2.strReceivedExpData = "Tester sent ADT/6o data packet.";
            statusMsgEle2.strNotreceivedExpData = "Tester yet to send ADT/6o data packet, please adjust the coil!";
            statusMsgElements.Add(statusMsgEle2);

            // Built from both elements, with a count argument of 2 that equals the number of
            // elements added.
            StatusMessage statusMessage = new StatusMessage(statusMsgElements, 2);
            return statusMessage;
        }
    }
}
