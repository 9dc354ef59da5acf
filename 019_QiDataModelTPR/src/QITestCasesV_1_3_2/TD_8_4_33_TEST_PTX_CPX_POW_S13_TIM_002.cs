/*
 * Runs one interactive test against the tester and then grades the captured packet log for an
 * inserted ADC/auth exchange during power transfer. ExecuteTestcase opens the service, and only
 * for a selected test sends a start command with extra payload bytes, prompts the operator to
 * remove and then place the object on coil 1, waits for the status messages built by
 * AddStatusMsgs, and stores the capture in qIvalidationhelpers. ValidateTest must run afterwards
 * and reads only the first stored capture. It adds sub-results for the phase, the ADC/auth packet,
 * five occurrences of the RP/CE/ADC-auth sequence with their response times, and the spacing of
 * the responses. Every boolean return here stays false, so the outcome is carried by the result
 * objects.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case object with the iTestCase shape: the runner sets testCase, then calls
    /// ExecuteTestcase and ValidateTest in that order, both sharing ObjComm and the capture list.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_002 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest; an empty list is how validation
        /// learns that nothing was captured.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The capture list is created empty here, so ValidateTest can test its Count without a
        /// null check even if ExecuteTestcase never ran.
        /// </summary>
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;

            // The service is started whether or not the test is selected, and the matching
            // Stop_Service runs on both paths.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test captures nothing, which leaves qIvalidationhelpers empty so that
            // ValidateTest reports FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AdditionalTestcases = new List<byte>();

                // The payload begins with the bytes decoded for WPC_ADC_AUTH_COUNT, and the two
                // bytes below are appended in order.
                AdditionalTestcases = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WPC_ADC_AUTH_COUNT);

                AdditionalTestcases.Add(0x10);
                // 0x12 is the same value that ValidateTest expects in the WPC_ADC_AUTH_PARAMETER
                // field of the inserted packet, so changing one requires changing the other.
                AdditionalTestcases.Add(0x12);

                CoilType coilToTest = CoilType.COIL_1;
                // coilToTest and the literal COIL_1 must name the same coil, because the capture
                // below is tagged with coilToTest.
                ObjComm.StartTestCase_V_1_3(3, CoilType.COIL_1, AppFrameWork.SectionID.TESTER_INTERACTIVE_TEST, true, true, AdditionalTestcases);
                // The operator is asked to remove the object first and then place it on the tested
                // coil, so the capture starts from a fresh placement.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Object, CoilType.NONE);
                ObjComm.Pol_UserInteractions(TestAction.Place_Object, coilToTest);
                // The wait uses the two-minute delay parameter and the expected-message list from
                // AddStatusMsgs, whose texts tell the operator whether communication and the
                // packet were seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages gathered so far are stored as a single capture, and only index 0 is
                // ever validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilToTest));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // The count is zero when the test was not selected or ExecuteTestcase was not called.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload has added its sub-results, the aggregate TestResult is passed
                // back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return ret;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;

            try
            {
                // The numbers 1 to 5 identify the five kinds of sub-result; the sequence and
                // response entries reuse ids 3 and 4 for each of their five passes.
                QITestResult TestPhase_Info = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                QITestResult ADC_auth_Packet = new QITestResult("TD_8_4_33 : Verify ADC/auth packet", 2);
                QITestResult Inserted_Sequence = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                QITestResult T_Response_ADC_auth_Packet = new QITestResult("TD_8_4_33 : Measure T_Response of ADC/auth packet", 4);
                QITestResult ADC_auth_Response_Packets_Timing = new QITestResult("TD_8_4_33 : Verify ADC/auth response packets timing", 5);

                // In the two low-power app modes the same checks are reported under the TD_8_4_34
                // label.
                if ((QIHelper.QIAppmode == QIAppMode.MOTO_LowPower) || (QIHelper.QIAppmode == QIAppMode.WPC15_LowPower))
                {
                    TestPhase_Info = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", 1);
                    ADC_auth_Packet = new QITestResult("TD_8_4_34 : Verify ADC/auth packet", 2);
                    Inserted_Sequence = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                    T_Response_ADC_auth_Packet = new QITestResult("TD_8_4_34 : Measure T_Response of ADC/auth packet", 4);
                    ADC_auth_Response_Packets_Timing = new QITestResult("TD_8_4_34 : Verify ADC/auth response packets timing", 5);
                }
                //Get ADC/auth Data packet
                QIPhaseControl cmdsReceived = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.P134, 2, MsgDecodedEnum.WPC_ADC_AUTH_COUNT);
                //Verify ADC/auth Data packet
                if (cmdsReceived != null)
                {
                    // The phase used for all later checks is replaced by the one GetMaxPhaseMsgs
                    // picks for P134 packets.
                    cmdsReceived = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.P134);
                    TestPhase_Info.UpdateTestResult(TestResult.Completed);
                    qITest.AddTest(TestPhase_Info, true);
                    QIMsg adcalthMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(cmdsReceived, MsgType.P134);
                    if (adcalthMsg != null)
                    {
                        ADC_auth_Packet.UpdateTestResult(TestResult.Completed);
                        ADC_auth_Packet.UpdateTestDesc("Tester sent ADC/auth packet at " + StaticHelpers.FormatTime(adcalthMsg.dStartTime));
                        // The packet's global index and start and stop times are attached to the
                        // sub-result so that it points at the packet in the log.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADC_auth_Packet, adcalthMsg.GlobalPktIndex, adcalthMsg.dStartTime, adcalthMsg.dStopTime);
                        qITest.AddTest(ADC_auth_Packet, true);

                        //Verify Inserted packet Sequence
                        List<MsgType> ExpMsgs = new List<MsgType>() { MsgType.ReceivedPwrState, MsgType.QMsg, MsgType.P134 };
                        List<MsgType> ActualMsgs = null;
                        // count is passed as the occurrence index, so passes 0 to 4 look for the
                        // first through fifth RP, QMsg, P134 sequence in the phase.
                        for (var count = 0; count < 5; count++)
                        {
                            List<QIMsg> qimsgs = ObjComm.objhelper.GetQImsgSequencefromList(cmdsReceived.qIMsgs, ExpMsgs, out ActualMsgs, count, true);
                            // New objects are created on every pass because each one is added to
                            // qITest at the end of the pass; reusing them would make all five
                            // entries the same object.
                            Inserted_Sequence = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                            T_Response_ADC_auth_Packet = new QITestResult("TD_8_4_33 : Measure T_Response of ADC/auth packet", 4);
                            if ((QIHelper.QIAppmode == QIAppMode.MOTO_LowPower) || (QIHelper.QIAppmode == QIAppMode.WPC15_LowPower))
                            {
                                Inserted_Sequence = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                                T_Response_ADC_auth_Packet = new QITestResult("TD_8_4_34 : Measure T_Response of ADC/auth packet", 4);
                            }
                            // A full match returns all three message types, so the last message is
                            // the P134 packet.
                            if (qimsgs.Count == ExpMsgs.Count)
                            {                                
                                QIMsg adc_authmsg = qimsgs.Last();
                                QIMsgElement msgElem = ObjComm.objhelper.GetQIdecodedElement(adc_authmsg.iMsgElements, MsgDecodedEnum.WPC_ADC_AUTH_PARAMETER);
                                // If the element is missing, the null-conditional comparison is
                                // false, which yields FAIL with an empty hex value in the
                                // description.
                                if (msgElem?.ParamValue == 0x12)
                                    Inserted_Sequence.UpdateTestResult(TestResult.Completed);
                                else
                                    Inserted_Sequence.UpdateTestResult(TestResult.FAIL);
                                // For example, a parameter of 0x10 gives the text "0x10 , expected
                                // is 0x12".
                                Inserted_Sequence.UpdateTestDesc("Tester set ADC/auth parameter as 0x" + (msgElem != null ? msgElem.ParamValue.ToString("X") : "") + " , expected is 0x12");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Inserted_Sequence, adc_authmsg.GlobalPktIndex, adc_authmsg.dStartTime, adc_authmsg.dStopTime);
                                // The sequence verdict and its description are set again here from
                                // the ActualMsgs count, and this happens after the parameter
                                // check.
                                if (ActualMsgs.Count > 1)
                                {
                                    Inserted_Sequence.UpdateTestResult(TestResult.FAIL);
                                    Inserted_Sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/auth");
                                }
                                else
                                {
                                    Inserted_Sequence.UpdateTestResult(TestResult.Completed);
                                    Inserted_Sequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADC/auth at " + StaticHelpers.FormatTime(qimsgs.First().dStartTime));
                                }
                                //Validate T_response of ADC/auth message
                                QIMsg allmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qimsgs.Last(), MsgDecodedEnum.PACKET_TYPE_30);
                                // The response searched for is a packet-type-30 reply to the P134
                                // packet, looked up across the whole capture rather than only the
                                // phase.
                                if (allmsg != null)
                                {
                                    // The measurement runs from the end of the P134 to the start
                                    // of the reply; for example, a stop at 10.000 s and a reply at
                                    // 10.008 s give 0.008 s.
                                    double T_Response = allmsg.dStartTime - qimsgs.Last().dStopTime;
                                    if ((T_Response >= ObjComm.QITimingParameters.t_Response_min) && (T_Response <= ObjComm.QITimingParameters.t_Response_max))
                                        T_Response_ADC_auth_Packet.UpdateTestResult(TestResult.Completed);
                                    else
                                        T_Response_ADC_auth_Packet.UpdateTestResult(TestResult.Warning);
                                    T_Response_ADC_auth_Packet.UpdateTestDesc("Measured Tresponse is " + StaticHelpers.FormatTime(T_Response) + " at " + StaticHelpers.FormatTime(allmsg.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(T_Response_ADC_auth_Packet, allmsg.GlobalPktIndex, allmsg.dStartTime, allmsg.dStopTime);
                                }
                                else
                                {
                                    T_Response_ADC_auth_Packet.UpdateTestResult(TestResult.FAIL);
                                    T_Response_ADC_auth_Packet.UpdateTestDesc("No Response is observed for ADC/auth packet at " + StaticHelpers.FormatTime(qimsgs.Last().dStartTime));
                                }
                            }
                            else
                            {
                                // When fewer than three messages match, this occurrence fails; the
                                // description numbers it from 1, so count 0 reads "for 1 time".
                                Inserted_Sequence.UpdateTestResult(TestResult.FAIL);
                                Inserted_Sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/auth for " + (count + 1).ToString() + " time.");
                                // A missing sequence also fails its response measurement, but no
                                // description is set for that case.
                                T_Response_ADC_auth_Packet.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both entries are added on every pass, so qITest receives exactly
                            // five pairs, whatever the outcome of each pass.
                            qITest.AddTest(Inserted_Sequence, true);
                            qITest.AddTest(T_Response_ADC_auth_Packet, true);
                        }

                        //Additional test Validations
                        List<QIMsg> typemsg = cmdsReceived.qIMsgs.FindAll(x => x.msgType == MsgType.P134);
                        List<QIMsg> AllResponses = new List<QIMsg>();
                        // A response is collected for every P134 in the phase that has a
                        // packet-type-30 reply; packets without a reply are skipped.
                        foreach (QIMsg dep134msg in typemsg)
                        {
                            QIMsg allmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, dep134msg, MsgDecodedEnum.PACKET_TYPE_30);
                            if (allmsg != null)
                                AllResponses.Add(allmsg);
                        }

                        // With five or more responses, only a span of at least 60 s from the first
                        // to the fifth start adds a FAIL; for example, starts at 0, 12, 25, 40 and
                        // 59.9 s add no entry, so a pass leaves sub-result 5 absent.
                        if (AllResponses.Count >= 5)
                        {
                            if ((AllResponses[4].dStartTime - AllResponses[0].dStartTime) >= 60.0)
                            {
                                ADC_auth_Response_Packets_Timing.UpdateTestDesc("5 responses not received within 60 sec");
                                ADC_auth_Response_Packets_Timing.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(ADC_auth_Response_Packets_Timing, true);
                            }
                        }
                        else
                        {
                            ADC_auth_Response_Packets_Timing.UpdateTestDesc("5 responses not received within 60 sec");
                            ADC_auth_Response_Packets_Timing.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(ADC_auth_Response_Packets_Timing, true);
                        }
                    }
                    else
                    {
                        ADC_auth_Packet.UpdateTestResult(TestResult.FAIL);
                        ADC_auth_Packet.UpdateTestDesc("Tester unable to send ADC/auth data packet.");
                        qITest.AddTest(ADC_auth_Packet, true);
                    }
                }
                else
                {
                    TestPhase_Info.UpdateTestResult(TestResult.FAIL);
                    TestPhase_Info.UpdateTestDesc("Tester unable to send ADC/auth data packet.");
                    qITest.AddTest(TestPhase_Info, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged at Info level; sub-results added before it stay in
                // qITest and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Two expected entries are built for the wait in ExecuteTestcase: a packet-type-30 QMsg
        /// with order 1, then a P134 with order 2, each with texts for the received and
        /// not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
            StatusMessageElement msgElement = new StatusMessageElement(MsgType.QMsg, false, 1, MsgDecodedEnum.PACKET_TYPE_30);
            msgElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            msgElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsg.Add(msgElement);
            StatusMessageElement msgElement1 = new StatusMessageElement(MsgType.P134, false, 2, MsgDecodedEnum.PACKET_TYPE_30);
            msgElement1.strReceivedExpData = "Tester sent ADC data packet.";
            msgElement1.strNotreceivedExpData = "Tester yet to send ADC data packet, please adjust the coil!";
            statusMsg.Add(msgElement1);
            return new StatusMessage(statusMsg, 2);
        }
    }
}
