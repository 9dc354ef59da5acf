/*
 * Runs one interactive test against the tester and grades the captured log for an inserted ADT/1e
 * exchange during power transfer. ExecuteTestcase opens the service, and for a selected test sends
 * a start command whose payload is 0x16 followed by the bytes that UpdatePayload returns for it,
 * prompts removal and placement on coil 1, waits, and stores the capture. ValidateTest must follow
 * and grades only the first capture: it checks the phase, the type-dependent packet, five RP,
 * QMsg, TypedepPacket sequences with their response times, and the spacing of five responses.
 * Results go into qITest and the test's result object, while every boolean return stays false.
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
    /// Test case object with the iTestCase shape, whose two public steps share ObjComm and the
    /// capture list and must be called execute-first.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_003 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Written only by ExecuteTestcase; when it is empty, ValidateTest reports a capture
        /// failure.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The list starts empty rather than null, so the Count check in ValidateTest is always
        /// safe to make.
        /// </summary>
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;

            // The service is started before the selection check and stopped after it on both
            // paths.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {                
                // The payload starts with 0x16 itself and then appends whatever bytes
                // UpdatePayload produces for the same value.
                List<byte> AdditionalTestcases = new List<byte>() { 0x16 };
                AdditionalTestcases.AddRange(ObjComm.objhelper.UpdatePayload(0x16));
                // coilToTest must stay equal to the literal COIL_1 on the next line, because the
                // capture is tagged with coilToTest.
                CoilType coilToTest = CoilType.COIL_1;
                ObjComm.StartTestCase_V_1_3(3, CoilType.COIL_1, AppFrameWork.SectionID.TESTER_INTERACTIVE_TEST, true, true, AdditionalTestcases);
                // Removing and then placing the object gives the capture a fresh placement on the
                // tested coil.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Object, CoilType.NONE);
                ObjComm.Pol_UserInteractions(TestAction.Place_Object, coilToTest);
                // This wait passes no expected-message list, unlike the ADC/auth variant, so it
                // relies on the count and delay arguments alone.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount);
                // One capture is stored, and validation reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilToTest));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // A zero count means the test was unselected or never executed.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The aggregate TestResult is passed back through UpdateTestResult after the
                // overload has added its sub-results.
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
                // Sub-result ids 1 to 5 mark the five kinds of check; ids 3 and 4 repeat for each
                // of the five sequence passes.
                QITestResult TestPhase_Info = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                QITestResult ADT_1e_Packet = new QITestResult("TD_8_4_33 : Verify ADT/1e packet", 2);
                QITestResult Inserted_Sequence = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                QITestResult T_Response_ADT_1e_Packet = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/1e packet", 4);
                QITestResult ADT_1e_Response_Packets_Timing = new QITestResult("TD_8_4_33 : Verify ADT/1e response packets timing", 5);

                // The low-power app modes only change the label to TD_8_4_34.
                if ((QIHelper.QIAppmode == QIAppMode.MOTO_LowPower) || (QIHelper.QIAppmode == QIAppMode.WPC15_LowPower))
                {
                    TestPhase_Info = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", 1);
                    ADT_1e_Packet = new QITestResult("TD_8_4_34 : Verify ADT/1e packet", 2);
                    Inserted_Sequence = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                    T_Response_ADT_1e_Packet = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/1e packet", 4);
                    ADT_1e_Response_Packets_Timing = new QITestResult("TD_8_4_34 : Verify ADT/1e response packets timing", 5);
                }
                //Get ADT/1e Data packet
                QIPhaseControl cmdsReceived = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.TypedepPacket, -1, MsgDecodedEnum.PACKET_TYPE_30);
                //Verify ADT/1e Data packet
                if (cmdsReceived != null)
                {
                    // The phase used for every later check is the one GetMaxPhaseMsgs selects for
                    // TypedepPacket.
                    cmdsReceived = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.TypedepPacket);
                    TestPhase_Info.UpdateTestResult(TestResult.Completed);
                    qITest.AddTest(TestPhase_Info, true);
                    QIMsg adt1eMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(cmdsReceived, MsgType.TypedepPacket);
                    if (adt1eMsg != null)
                    {
                        ADT_1e_Packet.UpdateTestResult(TestResult.Completed);
                        ADT_1e_Packet.UpdateTestDesc("Tester sent ADT/1e packet at " + StaticHelpers.FormatTime(adt1eMsg.dStartTime));
                        // The global index and timing of the packet are attached so the sub-result
                        // points at it in the log.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADT_1e_Packet, adt1eMsg.GlobalPktIndex, adt1eMsg.dStartTime, adt1eMsg.dStopTime);
                        qITest.AddTest(ADT_1e_Packet, true);

                        //Verify Inserted packet Sequence
                        List<MsgType> ExpMsgs = new List<MsgType>() { MsgType.ReceivedPwrState, MsgType.QMsg, MsgType.TypedepPacket };
                        List<MsgType> ActualMsgs = null;
                        // Passes 0 to 4 ask for the first through fifth occurrence of the
                        // three-packet sequence.
                        for (var count = 0; count < 5; count++)
                        {
                            List<QIMsg> qimsgs = ObjComm.objhelper.GetQImsgSequencefromList(cmdsReceived.qIMsgs, ExpMsgs, out ActualMsgs, count, true);
                            // New result objects are created on each pass because every pass adds
                            // its own pair to qITest.
                            Inserted_Sequence = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                            T_Response_ADT_1e_Packet = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/1e packet", 4);
                            if ((QIHelper.QIAppmode == QIAppMode.MOTO_LowPower) || (QIHelper.QIAppmode == QIAppMode.WPC15_LowPower))
                            {
                                Inserted_Sequence = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                                T_Response_ADT_1e_Packet = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/1e packet", 4);
                            }
                            // The last of three matched messages is the TypedepPacket, used below
                            // for the response lookup.
                            if (qimsgs.Count == ExpMsgs.Count)
                            {
                                // Unlike the ADC/auth variant there is no parameter check, so only
                                // the ActualMsgs count decides this verdict, and index and timing
                                // are attached only in the Completed case.
                                if (ActualMsgs.Count > 1)
                                {
                                    Inserted_Sequence.UpdateTestResult(TestResult.FAIL);
                                    Inserted_Sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/1e");
                                }
                                else
                                {
                                    Inserted_Sequence.UpdateTestResult(TestResult.Completed);
                                    Inserted_Sequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/1e at " + StaticHelpers.FormatTime(qimsgs.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Inserted_Sequence, qimsgs.First().GlobalPktIndex, qimsgs.First().dStartTime, qimsgs.First().dStopTime);
                                }
                                //Validate T_response of ADT/1e message
                                QIMsg allmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qimsgs.Last(),MsgDecodedEnum.PACKET_TYPE_30);
                                if (allmsg != null)
                                {
                                    // The measurement runs from the end of the packet to the start
                                    // of the reply; for example, a stop at 4.200 s and a reply at
                                    // 4.206 s give 0.006 s.
                                    double T_Response = allmsg.dStartTime - qimsgs.Last().dStopTime;
                                    // Outside the min..max window the result is a Warning; no
                                    // reply at all is a FAIL.
                                    if ((T_Response >= ObjComm.QITimingParameters.t_Response_min) && (T_Response <= ObjComm.QITimingParameters.t_Response_max))
                                        T_Response_ADT_1e_Packet.UpdateTestResult(TestResult.Completed);
                                    else
                                        T_Response_ADT_1e_Packet.UpdateTestResult(TestResult.Warning);
                                    T_Response_ADT_1e_Packet.UpdateTestDesc("Measured Tresponse is " + StaticHelpers.FormatTime(T_Response) + " at " + StaticHelpers.FormatTime(allmsg.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(T_Response_ADT_1e_Packet, allmsg.GlobalPktIndex, allmsg.dStartTime, allmsg.dStopTime);
                                }
                                else
                                {
                                    T_Response_ADT_1e_Packet.UpdateTestResult(TestResult.FAIL);
                                    T_Response_ADT_1e_Packet.UpdateTestDesc("No Response is observed for ADT/1e packet at " + StaticHelpers.FormatTime(qimsgs.Last().dStartTime));
                                }
                            }
                            else
                            {
                                // The description counts passes from 1, so the first missing
                                // sequence reads "for 1 time".
                                Inserted_Sequence.UpdateTestResult(TestResult.FAIL);
                                Inserted_Sequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/1e for " + (count+1).ToString() + " time.");
                                T_Response_ADT_1e_Packet.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both entries are added on every pass, giving five sequence and five
                            // response entries in all.
                            qITest.AddTest(Inserted_Sequence, true);
                            qITest.AddTest(T_Response_ADT_1e_Packet, true);
                        }

                        //Additional test Validations
                        List<QIMsg> typemsg = cmdsReceived.qIMsgs.FindAll(x => x.msgType == MsgType.TypedepPacket);
                        List<QIMsg> AllResponses = new List<QIMsg>();
                        // Each TypedepPacket in the phase contributes its reply if one is found,
                        // and packets without a reply are dropped.
                        foreach (QIMsg dep23msg in typemsg)
                        {
                            QIMsg allmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, dep23msg, MsgDecodedEnum.PACKET_TYPE_30);
                            if (allmsg != null)
                                AllResponses.Add(allmsg);
                        }

                        // A span of 60 s or more from the first to the fifth reply start adds a
                        // FAIL; for example, 0 s to 61 s fails, while 0 s to 45 s adds no entry.
                        if (AllResponses.Count >= 5)
                        {
                            if ((AllResponses[4].dStartTime - AllResponses[0].dStartTime) >= 60.0)
                            {
                                ADT_1e_Response_Packets_Timing.UpdateTestDesc("5 responses not received within 60 sec");
                                ADT_1e_Response_Packets_Timing.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(ADT_1e_Response_Packets_Timing, true);
                            }
                        }
                        else
                        {
                            ADT_1e_Response_Packets_Timing.UpdateTestDesc("5 responses not received within 60 sec");
                            ADT_1e_Response_Packets_Timing.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(ADT_1e_Response_Packets_Timing, true);
                        }
                    }
                    else
                    {
                        ADT_1e_Packet.UpdateTestResult(TestResult.FAIL);
                        ADT_1e_Packet.UpdateTestDesc("Tester unable to send ADT/1e data packet.");
                        qITest.AddTest(ADT_1e_Packet, true);
                    }
                }
                else
                {
                    TestPhase_Info.UpdateTestResult(TestResult.FAIL);
                    TestPhase_Info.UpdateTestDesc("Tester unable to send ADT/1e data packet.");
                    qITest.AddTest(TestPhase_Info, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level; entries added before the exception remain,
                // and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ret;
        }

        /// <summary>
        /// Two expected entries are built: a packet-type-30 QMsg with order 1 and a TypedepPacket
        /// with order 2, each with operator texts for the received and pending cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
            StatusMessageElement msgElement = new StatusMessageElement(MsgType.QMsg, false, 1, MsgDecodedEnum.PACKET_TYPE_30);
            msgElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            msgElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsg.Add(msgElement);
            StatusMessageElement msgElement1 = new StatusMessageElement(MsgType.TypedepPacket, false, 2, MsgDecodedEnum.PACKET_TYPE_30);
            msgElement1.strReceivedExpData = "Tester sent ADT/1e data packet.";
            msgElement1.strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!";
            statusMsg.Add(msgElement1);
            return new StatusMessage(statusMsg, 2);
        }
    }
}
