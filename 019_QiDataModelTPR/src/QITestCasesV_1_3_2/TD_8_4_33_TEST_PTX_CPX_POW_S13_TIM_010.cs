/*
 * Runs a Qi compliance check in which the tester injects an ADT/4o packet during power transfer,
 * then grades the captured traffic. ExecuteTestcase starts the tester service and sends the start
 * command carrying the packet bytes. It then takes the operator through removing and replacing the
 * coil, waits for the messages listed by AddStatusMsgs, and keeps the capture as a single
 * QIvalidationhelper. ValidateTest depends on that helper; it adds child results for the power
 * phase, the first ADT/4o, five RP/0, CE, ADT/4o sequences with their response times, and the
 * spread of the first five responses. All tester access and packet helpers are reached through
 * ObjComm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase has to be set before ExecuteTestcase or ValidateTest is called, since both use its
    /// TestId and TestResultObject without checking it.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_010:iTestCase
    {
        /// <summary>
        /// Filled from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor; it both controls
        /// the tester and supplies captured messages, timing limits and packet helpers to the
        /// validation code.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one helper per run, and ValidateTest uses only index zero,
        /// falling back to FatalError when nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_010()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// The service start and stop are not inside the selection check, so both happen on every
        /// call unless something between them throws.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223); //Start service for WPCTester first
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Send ADT/4o packet
                List<byte> PktBytes = new List <byte>() { (byte)MsgType.Auxiliary_Data_Transport_4_Odd };
                // Packet layout is the ADT/4o message-type byte followed by the payload
                // UpdatePayload generates for that type; StartTestCase_V_1_3 receives the whole
                // list.
                PktBytes.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_4_Odd));

                CoilType coiltype = CoilType.CENTRAL;
                // Starts the run on the central coil with the ADT/4o bytes attached; this is the
                // packet type ValidateTest searches for in the power transfer phase.
                ObjComm.StartTestCase_V_1_3((int)TestAction.TestStart, coiltype, (SectionID)CommandRsp.None, true, true, PktBytes);
                ObjComm.Pol_UserInteractions(TestAction.TestStop, CoilType.OUTOFRANGE, true); //collapse the coil to stop the test, don't change coils first!
                ObjComm.Pol_UserInteractions(TestAction.TestCoilMove, coiltype, true); //now its safe to start a new test
                // Waits for the messages described by AddStatusMsgs, passing the two-minute delay
                // from the timing parameters as the limit, before the capture is collected.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The captured messages are stored with the central coil type, and this first
                // helper is what validation reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TRUE, coiltype)); //At least 1 instance if test performed

            }
            ObjComm.Stop_Service(testCase.TestId); //Stop service at last only once

            return result;
        }
        /// <summary>
        /// Called after ExecuteTestcase; if no helper was stored, such as when the case was not
        /// selected, the parent is marked FatalError and asks for a re-run.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Pushes the parent's TestResult back through UpdateTestResult after the child
                // entries have been attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FatalError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// Records its findings as child results on qITest; an exception is caught and logged, and
        /// children already added are kept.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult qIT1, qIT2, qIT3, qIT4, qIT5;
                qIT1 = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", (int)ValStatus.ParentTest_Child);
                qIT2 = new QITestResult("TD_8_4_33 : Verify ADT/4o packet", (int)ValStatus.ParentTest_verifyTestCaseValsInProgress);
                qIT3 = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", (int)ValStatus.ParentTest_ReqTest1);
                qIT4 = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/4o packet", (int)ValStatus.ParentTest_ReqTest2);
                qIT5 = new QITestResult("TD_8_4_33 : Verify ADT/4o response packets timing", (int)ValStatus.ParentTest_ReqTest3);

                // USB_QI_2_0_5 and Ethernet_1_3 modes relabel the same checks as TD_8_4_34; the
                // logic is unchanged.
                if ((QIHelper.QIAppmode == QIAppMode.USB_QI_2_0_5) || (QIHelper.QIAppmode == QIAppMode.Ethernet_1_3))
                {
                    qIT1 = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", (int)ValStatus.ParentTest_Child);
                    qIT2 = new QITestResult("TD_8_4_34 : Verify ADT/4o packet", (int)ValStatus.ParentTest_verifyTestCaseValsInProgress);
                    qIT3 = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", (int)ValStatus.ParentTest_ReqTest1);
                    qIT4 = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/4o packet", (int)ValStatus.ParentTest_ReqTest2);
                    qIT5 = new QITestResult("TD_8_4_34 : Verify ADT/4o response packets timing", (int)ValStatus.ParentTest_ReqTest3);
                }
                // Used only to prove that a power transfer phase with ADT/4o exists; later checks
                // run on the phase returned by GetMaxPhaseMsgs.
                QIPhaseControl qIp = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_4_Odd);
                if (qIp != null) //Get the power phase
                    {
                    qIp = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_4_Odd);
                    qIT1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qIT1);

                    //Power Transfer Phase
                    //TD: 8.4.33 - Step 13-002 : , Step 13-003:

                    QIMsg qIMsg=ObjComm.objhelper.GetExpectedPacketfromPhase(qIp,MsgType.Auxiliary_Data_Transport_4_Odd, 1);//First instance of ADT/4o
                    if (qIMsg != null)
                    {
                        qIT2.UpdateTestResult(TestResult.PASS);
                        qIT2.UpdateTestDesc("Tester sent ADT/4o packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIT2, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                        qITest.AddTest(qIT2);
                        // Each inserted set must appear as received power, then control error,
                        // then the injected ADT/4o.
                        List<MsgType> lmsgtypes = new List<MsgType>() { MsgType._24_bit_Received_Power,MsgType.Control_Error,MsgType.Auxiliary_Data_Transport_4_Odd};
                        List<MsgType> lampmsgtype;
                        // Pass i asks for the i-th occurrence of the sequence; new qIT3 and qIT4
                        // objects each pass mean five passes add ten child results.
                        for (int i = 0; i < 5; i++)
                        {
                            // lampmsgtype is filled with the types found out of order; when it is
                            // empty the set matched exactly.
                            var qImsg = ObjComm.objhelper.GetQImsgSequencefromList(qIp.qIMsgs, lmsgtypes, out lampmsgtype, i,true);
                            qIT3 = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", (int)ValStatus.ParentTest_ReqTest1);
                            qIT4 = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/4o packet", (int)ValStatus.ParentTest_ReqTest2);

                            if ((QIHelper.QIAppmode == QIAppMode.USB_QI_2_0_5) || (QIHelper.QIAppmode == QIAppMode.Ethernet_1_3))
                            {
                                qIT3 = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", (int)ValStatus.ParentTest_ReqTest1);
                                qIT4 = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/4o packet", (int)ValStatus.ParentTest_ReqTest2);
                            }

                            // If the set does not have exactly three messages the pass is reported
                            // as missing, counted from one, and its response timing is skipped.
                            if (qImsg.Count == lmsgtypes.Count) //if expected number of packets found
                            {
                                // Any mismatched type counts as a broken sequence, but
                                // the response timing is still measured.
                                if (lampmsgtype.Count > 0) //amp sequence is not same
                                {
                                    qIT3.UpdateTestResult(TestResult.FatalError);
                                    qIT3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4o");
                                }
                                else
                                {
                                    qIT3.UpdateTestResult(TestResult.PASS);
                                    qIT3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/4o at " + StaticHelpers.FormatTime(qImsg.First().dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIT3, qImsg.First().GlobalPktIndex, qImsg.First().dStartTime, qImsg.First().dStopTime);
                                }

                                // Step 13-004: Measure Tresponse
                                QIMsg qIMsg1 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qImsg.Last()); //Get the response of the last packet in the set
                                if (qIMsg1 != null)
                                {
                                    // Measured from the stop time of the set's last packet to the
                                    // start of the response; for example a stop at 200 and a
                                    // response start at 205 give 5, judged against the inclusive
                                    // t_Response_min to t_Response_max window.
                                    double time=qIMsg1.dStartTime - qImsg.Last().dStopTime;
                                    if ((time >= ObjComm.QITimingParameters.t_Response_min) && (time <= ObjComm.QITimingParameters.t_Response_max))
                                        qIT4.UpdateTestResult(TestResult.PASS);
                                    else
                                        qIT4.UpdateTestResult(TestResult.DoesNotConformToQi);
                                    qIT4.UpdateTestDesc("Measured Tresponse is " + StaticHelpers.FormatTime(time, Units.MILLI) + " at " + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIT4, qIMsg1.GlobalPktIndex,qIMsg1.dStartTime,qIMsg1.dStopTime);
                                }
                                else
                                {
                                    qIT4.UpdateTestResult(TestResult.FatalError);
                                    qIT4.UpdateTestDesc("No Response is observed for ADT/4o packet at " + StaticHelpers.FormatTime(qImsg.Last().dStartTime, Units.MILLI));
                                }
                            }
                            else
                            {
                                qIT3.UpdateTestResult(TestResult.FatalError);
                                qIT3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4o for " + (i+1).ToString() + " time.");
                                qIT4.UpdateTestResult(TestResult.FatalError);
                            }
                            qITest.AddTest(qIT3);
                            qITest.AddTest(qIT4);
                        }

                        //Step 13-005: Check response for ADT/4o packet from next instance
                        //TD 8.4.33: Verify that the PTx sent response packet should not exceed 60s of the first ADT/4o response packet.
                        var lstADT4o = qIp.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_4_Odd);
                        // Gathers responses for every ADT/4o in the graded phase, beyond the five
                        // sets checked above, dropping packets that got no response.
                        List<QIMsg> qIMsgs = new List<QIMsg>(); 
                        foreach (QIMsg qm in lstADT4o)
                        {
                            QIMsg fqMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qm);
                            if (fqMsg != null)
                                qIMsgs.Add(fqMsg);
                        }
                        // With five or more responses, the difference between the fifth and first
                        // start times is compared with 60; starts at 10, 20, 30, 40 and 80 give 70
                        // and fail.
                        if (qIMsgs.Count >= 5) //Observe atleast 5 responses
                        {
                            // A span under 60 adds nothing, so qIT5 is reported only on failure.
                            if (((qIMsgs[4].dStartTime - qIMsgs[0].dStartTime) < 60)) //Time between packet
                            {
                            }
                            else
                            {
                                qIT5.UpdateTestDesc("5 responses not received within 60 sec");
                                qIT5.UpdateTestResult(TestResult.FatalError);
                                qITest.AddTest(qIT5);
                            }
                        }
                        else
                        {
                            qIT5.UpdateTestDesc("5 responses not received within 60 sec");
                            qIT5.UpdateTestResult(TestResult.FatalError);
                            qITest.AddTest(qIT5);
                        }
                    }//ADT/4o check in power phase end
                    else
                    {
                        // No ADT/4o in the graded phase ends validation before the sequence and
                        // timing checks.
                        qIT2.UpdateTestResult(TestResult.FatalError);
                        qIT2.UpdateTestDesc("Tester unable to send ADT/4o data packet.");
                        qITest.AddTest(qIT2);
                    }
                }//Power phase end
                else
                {
                    // If no power transfer phase contains ADT/4o, this single failure is the only
                    // child result recorded.
                    qIT1.UpdateTestResult(TestResult.FatalError);
                    qIT1.UpdateTestDesc("Tester unable to send ADT/4o data packet.");
                    qITest.AddTest(qIT1);
                }
            }
            catch (Exception ex)
            {
                // Writes the test id and exception to the debug log, and the method then returns
                // as normal.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QiDataAnalysis, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return result;
        }
        /// <summary>
        /// Defines the two messages the wait in ExecuteTestcase watches for, control error then
        /// ADT/4o, each with the operator text for the seen and not-yet-seen states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.FALSE);
            statusMessageElement1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(statusMessageElement1);

            StatusMessageElement statusMessageElement2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Odd, false, 2, MsgDecodedEnum.FALSE);
            statusMessageElement2.strReceivedExpData = "Tester sent ADT/4o data packet.";
            statusMessageElement2.strNotreceivedExpData = "Tester yet to send ADT/4o data packet, please adjust the coil!";
            statusMessages.Add(statusMessageElement2);
            StatusMessage statusMessage = new StatusMessage(statusMessages, 2);
            return statusMessage;
        }

    }
}
