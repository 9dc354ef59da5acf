/*
 * Runs one Qi tester check on the ADT/5e packet in the power transfer phase, then grades the
 * captured traffic. When the case is selected, ExecuteTestcase builds the packet and configures
 * the tester. It then issues the SEND_ADT and START_DLD actions, waits for messages and stores the
 * capture as a QIvalidationhelper in qIvalidationhelpers. ValidateTest() takes the first stored
 * helper, and ValidateTest(QITestResult, QIvalidationhelper) adds graded sub-results for the
 * phase, the packet, five RP/0 CE ADT/5e sequences with their response times, and a 60-second
 * window for five responses. testCase must be set before either method runs, and ExecuteTestcase
 * must run first for validation to find any data.
 */
using System; using System.Collections.Generic; using System.Linq;
using System.Text; using System.Threading.Tasks; using System.Threading;
using System.IO; using System.Runtime.InteropServices; using System.Reflection;
using System.Windows.Forms; using System.Net; using AppFrameWork;
using LordeLix; using AppFrmWrk; using TeldeVioCfgEs; using TeldeVioCfg;
  using TelroTraTPR;
using TelroTra; using QiDataResultsModel; using QiDataModelTPR; 

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    
    
    /// \brief This class handles execution and validation of test case TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_011 : Verify t_Response of ADT/5e packets
    /// STS_3: TD_8_4_33 : Verify t_Response of ADT/5e packets
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_011 : iTestCase
    {
        /// \brief Test Opbject.
        private   QI_TesterCommCfg m_ObjComm = null;
        /// \brief Tester communication object for TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_011
        public   QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Holds the case details; ExecuteTestcase and ValidateTest read TestId and
        /// TestResultObject through testCase, so it must be assigned before either runs.
        /// </summary>
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// To hold list of qivalidation helpers.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, but ValidateTest grades only the
        /// entry at index 0, so any later entries are ignored.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /** \brief constructor initialize all the members of the class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_011. **/
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_011()
        {
            // The communication object obtained here is used for starting and stopping the
            // service, building the packet, driving the device and for every lookup made during
            // validation.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool b = false;
          
            // The service is started before the selection check and stopped at the end in both
            // branches, so an unselected case still starts and stops the service but adds no
            // helper.
            m_ObjComm.Start_Service(testCase.TestId);
           
            //For case of TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_011
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Create packet ADT/5e
                List<byte> packetToSend = new List<byte>() { (byte)0x56};
                // The bytes returned by UpdatePayload for 0x56 are appended after the leading 0x56
                // byte, and the resulting list is what StartTestCase_V_1_3 receives.
                packetToSend.AddRange(m_ObjComm.objhelper.UpdatePayload((byte)0x56));

                // This coil type is used for the test start, the START_DLD action and the
                // validation helper, so changing it changes all three; the SEND_ADT action uses
                // CAL_COIL instead.
                CoilType coilType = CoilType.CX7007;
                //Start test case and set validation inputs for packet: ADT/5e in power transfer Phase
                m_ObjComm.StartTestCase_V_1_3((int)Phase_Type.Power_transfer_Phase, coilType, SectionID.S_8_4_33, true,
                                               true, packetToSend, false,
                                                isAtomicTest: true);


                //send command to device to respond to ADT/5e packet
                m_ObjComm.Pol_UserInteractions(TestAction.SEND_ADT, CoilType.CAL_COIL, true, true);

                //send command to device to start sending ADT/5e packet
                m_ObjComm.Pol_UserInteractions(TestAction.START_DLD, coilType, true, true);

                //wait for packets
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._2_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Add Qi validation helper
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE,coilType));
            }

          
            m_ObjComm.Stop_Service(testCase.TestId);
            return b;
        }
        

        public bool ValidateTest()
        {
            bool b = false;
            // An empty list means ExecuteTestcase stored no capture, for example because the case
            // was not selected, and the whole case is then marked Error with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
               // Only the first captured helper is graded, and its sub-results are added to the
               // case's own TestResultObject.
               b = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return b;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool b = false;
            try
            {
                // Sub-results are numbered 1 to 5, and each is added to qITest only once its check
                // is reached, so an early failure leaves the later numbers out of the result.
                var _121 = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                var _122 = new QITestResult("TD_8_4_33 : Verify ADT/5e packet", 2);
                var _123 = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                var _124 = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/5e packet", 4);
                var _125 = new QITestResult("TD_8_4_33 : Verify ADT/5e response packets timing", 5);

                // In the interop and multi-port auto app modes the same checks are reported under
                // TD_8_4_34 labels; the loop below makes the same choice for its per-pass results.
                if (QIHelper.QIAppmode== QIAppMode.QI_INTEROP_APP_MODE || QIHelper.QIAppmode== QIAppMode.QI_MULTI_PORT_AUTO_APP_MODE)
                {
                    _121 = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", 1);
                    _122 = new QITestResult("TD_8_4_34 : Verify ADT/5e packet", 2);
                    _123 = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                    _124 = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/5e packet", 4);
                    _125 = new QITestResult("TD_8_4_34 : Verify ADT/5e response packets timing", 5);
                }

                // If no power transfer phase holding an ADT/5e message is returned, validation
                // stops with sub-result 1 marked Error.
                var _codePhase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_5_Even);
                if (_codePhase != null)
                {
                    //get maximum running phase with expected data
                    _codePhase = m_ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_5_Even);
                    _121.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(_121, true);

                    // Sub-result 2 passes when the chosen phase yields an ADT/5e message, and that
                    // message's packet index and start and stop times are mapped onto the result.
                    var _ObjMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(_codePhase, MsgType.Auxiliary_Data_Transport_5_Even);
                    if (_ObjMsg != null)
                    {
                        _122.UpdateTestResult(TestResult.PASS);
                        _122.UpdateTestDesc($"Tester sent ADT/5e packet at {StaticHelpers.FormatTime(_ObjMsg.dStartTime, Units.MILLI)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_122, _ObjMsg.GlobalPktIndex, _ObjMsg.dStartTime, _ObjMsg.dStopTime);
                        qITest.AddTest(_122, true);

                        // Expected Id: RP/0 CE ADT/5e
                        // Observed Id: RP/0 CE ADT/5e RP/0 CE ADT/5e RP/0 CE ADT/5e RP/0 CE ADT/5e
                        var _ObjMsgSeqReceived = new List<MsgType> { MsgType._16_bit_Received_Power, MsgType.Control_Error, MsgType.Auxiliary_Data_Transport_5_Even };
                        // Filled through the out parameter on each pass; more than one entry marks
                        // that pass's sequence result as Error even when the returned message
                        // count matched.
                        List<MsgType> _msgSeqreceived = null;
                        // Five passes run with k from 0 to 4 given as the index argument, and
                        // fresh results 3 and 4 are built on each pass, so qITest always gets five
                        // pairs, ten entries in all, even when passes fail.
                        for (int k = 0; k < 5; k++)
                        {
                            var _qimsgs = m_ObjComm.objhelper.GetQImsgSequencefromList(_codePhase.qIMsgs, _ObjMsgSeqReceived, out _msgSeqreceived, k);

                            _123 = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                            _124 = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/5e packet", 4);

                            if (QIHelper.QIAppmode == QIAppMode.QI_INTEROP_APP_MODE || QIHelper.QIAppmode == QIAppMode.QI_MULTI_PORT_AUTO_APP_MODE)
                            {
                                _123 = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                                _124 = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/5e packet", 4);
                            }
                            // A returned list whose count differs from the three expected types
                            // fails both results of this pass, and the text records the pass
                            // number as k + 1.
                            if (_qimsgs.Count == _ObjMsgSeqReceived.Count)
                            {
                                if (_msgSeqreceived.Count > 1)
                                {
                                    _123.UpdateTestResult(TestResult.Error);
                                    _123.UpdateTestDesc($"Tester failed to send the sequence of packets i.e, RP/0 CE ADT/5e");
                                }
                                else
                                {
                                    _123.UpdateTestResult(TestResult.PASS);
                                    _123.UpdateTestDesc($"Tester sent the sequence of packets i.e, RP/0 CE ADT/5e at {StaticHelpers.FormatTime(_qimsgs.First().dStartTime, Units.MILLI)}");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(_123, _qimsgs.First().GlobalPktIndex, _qimsgs.First().dStartTime, _qimsgs.First().dStopTime);
                                }

                                // The response is searched for in the whole capture, not only in
                                // the chosen phase, and it is keyed on the last message returned
                                // for this pass.
                                var _8msgsResponse = m_ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _qimsgs.Last());
                                if (_8msgsResponse != null)
                                {
                                    // Response time runs from the end of that last message to the
                                    // start of the response; a stop at 10.000 and a start at
                                    // 10.006 give 0.006, which passes only if it lies within
                                    // t_Response_min..t_Response_max inclusive, and is otherwise
                                    // marked POSTPEND instead of Error.
                                    double dtResponse = _8msgsResponse.dStartTime - _qimsgs.Last().dStopTime;
                                    if (dtResponse >= m_ObjComm.QITimingParameters.t_Response_min && dtResponse <= m_ObjComm.QITimingParameters.t_Response_max)
                                        _124.UpdateTestResult(TestResult.PASS);
                                    else
                                        _124.UpdateTestResult(TestResult.POSTPEND);

                                    _124.UpdateTestDesc($"Measured Tresponse is {StaticHelpers.FormatTime(dtResponse, Units.MILLI)} at {StaticHelpers.FormatTime(_8msgsResponse.dStartTime, Units.MILLI)}");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(_124, _8msgsResponse.GlobalPktIndex, _8msgsResponse.dStartTime, _8msgsResponse.dStopTime);
                                }
                                else
                                {
                                    _124.UpdateTestResult(TestResult.Error);
                                    _124.UpdateTestDesc($"No Response is observed for ADT/5e packet at {StaticHelpers.FormatTime(_qimsgs.Last().dStartTime, Units.MILLI)}");
                                }
                            }
                            else
                            {
                                _123.UpdateTestResult(TestResult.Error);
                                _123.UpdateTestDesc($"Tester failed to send the sequence of packets i.e, RP/0 CE ADT/5e for {k + 1} time.");
                                _124.UpdateTestResult(TestResult.Error);
                            }
                            qITest.AddTest(_123, true);
                            qITest.AddTest(_124, true);
                        }

                        // Validate that 5 responses to the ADT/5e packets are received within 60 sec
                        var _ObjExpMsgs = _codePhase.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_5_Even);        // expected msgs
                        // Each ADT/5e message in the phase is paired with its response where one
                        // is found; messages with no response are skipped, so this list can be
                        // shorter than the packet count.
                        var _8msgsResponses = new List<QIMsg>();
                        foreach (var ObjMsg in _ObjExpMsgs)
                        {
                            var _8msgsResponse = m_ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ObjMsg);
                            if (_8msgsResponse != null)
                                _8msgsResponses.Add(_8msgsResponse);
                        }

                        // With fewer than five responses, sub-result 5 is recorded as Error.
                        if (_8msgsResponses.Count >= 5)
                        {
                            // Compares the start of the fifth response with that of the first: 2.0
                            // and 45.0 give 43, under 60, while 2.0 and 70.0 give 68 and record
                            // Error.
                            if (_8msgsResponses[4].dStartTime - _8msgsResponses[0].dStartTime < 60)
                            {
                            }
                            else
                            {
                                _125.UpdateTestDesc($"5 responses not received within 60 sec");
                                _125.UpdateTestResult(TestResult.Error);
                                qITest.AddTest(_125, true);
                            }
                        }
                        else
                        {
                            _125.UpdateTestDesc($"5 responses not received within 60 sec");
                            _125.UpdateTestResult(TestResult.Error);
                            qITest.AddTest(_125, true);
                        }
                    }
                    else
                    {
                        _122.UpdateTestResult(TestResult.Error);
                        _122.UpdateTestDesc($"Tester unable to send ADT/5e data packet.");
                        qITest.AddTest(_122, true);
                    }
                }
                else
                {
                    _121.UpdateTestResult(TestResult.Error);
                    _121.UpdateTestDesc($"Tester unable to send ADT/5e data packet.");
                    qITest.AddTest(_121, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and swallowed, and sub-results already
                // added to qITest stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, $"{testCase.TestId}{"--> ValidateTest()"}{ex}");
            }
            return b;
        }
        /// <summary>
        /// Builds the Control Error and ADT/5e status elements handed to waitforvalidMsgs during
        /// ExecuteTestcase, each with its text for the received and the not-yet-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> dynamicMsgs = new List<StatusMessageElement>();
            StatusMessageElement statusmsg1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.DataMsgsDefault);
            statusmsg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusmsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            dynamicMsgs.Add(statusmsg1);

            StatusMessageElement statusmsg2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Even, false, 2, MsgDecodedEnum.DataMsgsDefault);
            statusmsg2.strReceivedExpData = "Tester sent ADT/5e data packet.";
            statusmsg2.strNotreceivedExpData = "Tester yet to send ADT/5e data packet, please adjust the coil!";
            dynamicMsgs.Add(statusmsg2);

            return new StatusMessage(dynamicMsgs, 2);
        }
    }
}
