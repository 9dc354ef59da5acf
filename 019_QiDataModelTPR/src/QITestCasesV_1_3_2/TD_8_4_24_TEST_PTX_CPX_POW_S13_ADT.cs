/*
 * Two test cases each drive the tester through one power-transfer scenario and then grade the
 * captured message traffic. ExecuteTestcase loads a looping data packet, walks the operator
 * through coil placement and movement, waits for the expected messages, and stores a snapshot of
 * them in the validation-helper list. ValidateTest reads the first stored snapshot and adds
 * sub-results to the case's result object: phase entry, timing of the first ADT packet after the
 * ping, the responses to the first five ADT packets, and the time span of five responses.
 * ExecuteTestcase must run first, since ValidateTest fails the case when the list is empty. The
 * two classes differ only in the packet header byte, the ADT message type searched for and the
 * label text.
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
    /// Test case for the ADT/4o variant: header byte 0x47 is looped and messages of type
    /// T_Neg_ADT_OR_MSG_ADT are graded.
    /// </summary>
    class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_008 : iTestCase
    {
        /// <summary>
        /// Tester communication object used for service start and stop, packet setup, user prompts,
        /// message capture and the helper lookups in validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run; ValidateTest reads only index
        /// 0, so a second run appends an entry that is never graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Takes the communication object from QI_TesterCommCfg.GetTesterCommCfgObject and starts
        /// with an empty helper list, so ValidateTest sees Count 0 until a run has captured
        /// messages.
        /// </summary>
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Always returns false; the outcome is recorded later by ValidateTest, not here.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ReturnValue = false;
            // The service is started and later stopped whether or not the case is selected; only
            // the packet setup and capture between these calls depend on selection.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
              
         
            
            // When the case is not selected, no helper is added, so a later ValidateTest marks the
            // case FAIL with the "could not capture" text.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Start the packets after ping is triggered only
                var packetcollection = new List<QiPacket>();
                // Data packet whose header byte 0x47 matches the byte passed to UpdatePayload on
                // the next line; the other constructor arguments are passed through as given.
                var packet1 = new QiPacket(3, 0x00, 0x47, 0x00, false, false);
                // The payload is appended to the packet's list after construction, so the packet
                // carries header and payload together when it is queued.
                packet1.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x47));
                // PreambleCount is set to 0 and random payload is enabled before the packet goes
                // into the collection that the tester loops.
                packet1.PreambleCount = 0;
                packet1.enableRandomPayload = true;
                packetcollection.Add(packet1);
                // Coil_6 is used for the run setup, the coil-movement prompt and the stored
                // helper, while placement is prompted with Coil_1.
                var flags = CoilType.Coil_6;

                // Previous test-case state is cleared before the new loop is armed, so traffic
                // from an earlier case does not carry over into this capture.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Arms the tester to loop the one-packet collection with a timer in the Mode0
                // consent/presence/ping/config mode.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.Mode0_Consent_Presence_Ping_Config, packetcollection);
                // Starts the run in section S13 with the coil flags; the remaining positional
                // arguments are passed as literals.
                ObjComm.StartTestCase_V_1_3(24, flags, SectionID.S13_Analog_Hardware_Compatibility_Conditional,true,false,null,false,-1,true,0,false,false,-1);
                // The operator first places the coil and is then asked to move it; the two prompts
                // run in this order.
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.Coil_1);
                ObjComm.Pol_UserInteractions(TestAction.CoilMovement, flags);
               
                // Waits for the two status messages built by AddStatusMsgs (ping, then ADT
                // packet), with the two-minute delay from the timing parameters as the wait time.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());

                // Snapshots the captured messages together with the coil flags; ValidateTest later
                // reads phases and messages from this helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, flags));

            }
            // Reached on both paths of the selection check, so every call to ExecuteTestcase that
            // gets this far stops the service it started.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ReturnValue;
        }
        /// <summary>
        /// Grades the first captured snapshot, or fails the case outright when nothing was
        /// captured.
        /// </summary>
        public bool ValidateTest()
        {
            bool ReturnValue = false;
            // The list is empty when ExecuteTestcase was never run or the case was not selected.
            if (qIvalidationhelpers.Count > 0)
            {                
            ReturnValue = this.ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            // After the sub-results are added, the result object's own current TestResult is
            // passed back to UpdateTestResult.
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
           }
           else
           {
            // With no snapshot there is nothing to grade, so the case is set to FAIL and given a
            // text that asks for the setup to be checked and the run repeated.
            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
           }            
            return ReturnValue;
        }    
        /// <summary>
        /// Adds each check as a sub-result of qITest in order: phase entry, first ADT packet
        /// timing, per-packet response checks, then the response span. Later checks run only if the
        /// earlier lookups they depend on returned a message.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ReturnValue = false;
            try
            {
                QiDataResultsModel.QITestResult PowerTransferPhase = new QiDataResultsModel.QITestResult("TD_8_4_24 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult Validate_ADT_Packet = new QiDataResultsModel.QITestResult("TD_8_4_24 : Verify ADT/4o packet", 2);
                QiDataResultsModel.QITestResult Verify_Response_Packet = null;
                QiDataResultsModel.QITestResult Response_Pkt_Timings = new QiDataResultsModel.QITestResult("TD_8_4_24 : Verify ADT/4o response packets timing", 4);
                // In the two integrated app modes, the same checks are relabelled from TD_8_4_24
                // to TD_8_4_25; the numbers passed to the result constructors stay the same.
                if ((QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated) || (QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated_PTXonlyv1_3_v1_v6_v7))
                {
                    PowerTransferPhase = new QiDataResultsModel.QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 1);
                    Validate_ADT_Packet = new QiDataResultsModel.QITestResult("TD_8_4_25 : Verify ADT/4o packet", 2);
                    Verify_Response_Packet = null;
                    Response_Pkt_Timings = new QiDataResultsModel.QITestResult("TD_8_4_25 : Verify ADT/4o response packets timing", 4);
                }
                // A non-null result only confirms that a power phase with ADT messages exists. The
                // phase actually graded is the one returned by GetMaxPhaseMsgs on the next line,
                // which replaces this value.
                QIPhaseControl Power_Transfer_Check = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Type_Power, 0, 0, MsgType.T_Neg_ADT_OR_MSG_ADT);
                if (Power_Transfer_Check != null)
                {
                    // From here the ping, the ADT packet list and the per-packet responses are all
                    // taken from this phase's message list.
                    Power_Transfer_Check = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Type_Power, MsgType.T_Neg_ADT_OR_MSG_ADT);
                    PowerTransferPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PowerTransferPhase);                      
                    // Finds the ping frame in the chosen phase, passing 0 as the last argument.
                    // Its start time anchors the timing window for the first ADT packet.
                    QIMsg ping_Msg1 = ObjComm.objhelper.GetExpectedQIMessage(Power_Transfer_Check.qIMsgs, MsgType.T_PING_FRAME_MSG, MsgDecodedEnum.PingFrame, 0);
                    if (ping_Msg1 != null)
                    {
                        // Searches the whole capture rather than only the phase for a transmitted
                        // ADT message, passing the ping's message index in the index array.
                        QIMsg ADT_Check = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.T_Neg_ADT_OR_MSG_ADT, MsgCategory.Tx, 0, new int[] { ping_Msg1.iMsgInd });
                        if (ADT_Check != null)
                        {
                            // The window is open at both ends, between ping start plus 1 and plus
                            // 5. For example, with the ping at 10.0, a packet at 12.3 passes,
                            // while packets at exactly 11.0 or 15.0 fail.
                            if (ADT_Check.dStartTime < ping_Msg1.dStartTime + 5 && ADT_Check.dStartTime > ping_Msg1.dStartTime + 1)
                                Validate_ADT_Packet.UpdateTestResult(TestResult.PASS);
                            else
                                Validate_ADT_Packet.UpdateTestResult(TestResult.FAIL);
                            Validate_ADT_Packet.UpdateTestDesc($"ADT/4o packet is sent at {StaticHelpers.FormatTime(ADT_Check.dStartTime)}  Limits[ {StaticHelpers.FormatTime(ping_Msg1.dStartTime + 1)}~{StaticHelpers.FormatTime(ping_Msg1.dStartTime + 5)} ]");
                            // Links the result entry to the packet's global index and start/stop
                            // times, so the entry can point back to that packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Validate_ADT_Packet, ADT_Check.GlobalPktIndex, ADT_Check.dStartTime, ADT_Check.dStopTime);
                            qITest.AddTest(Validate_ADT_Packet);
                        }
                        else { Validate_ADT_Packet.UpdateTestResult(TestResult.FAIL); Validate_ADT_Packet.UpdateTestDesc($"Tester failed to send ADT/4o data packet."); qITest.AddTest(Validate_ADT_Packet); }

                        //Validate_Response timing and estimation
                        var QIADTMessages = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(Power_Transfer_Check.qIMsgs, MsgType.T_Neg_ADT_OR_MSG_ADT);
                        // When fewer than five ADT packets are in the phase, the loop is skipped
                        // and a single failing response entry is added instead. The response-span
                        // check is also skipped in that case.
                        if (QIADTMessages.Count() >= 5)
                        {
                            // Exactly the first five ADT packets are checked, even if more were
                            // captured.
                            for (int noofadt_cnt = 0; noofadt_cnt < 5; noofadt_cnt++)
                            {
                                // The gap between packet i and i+1 is checked only for i from 0 to
                                // 3, so index i+1 never goes past 4. The gap results are written
                                // into the same ADT-packet result object that may already have
                                // been added to qITest.
                                if (noofadt_cnt != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(Validate_ADT_Packet, QIADTMessages[noofadt_cnt], QIADTMessages[noofadt_cnt + 1], 3);

                                // A new result object is made on each pass, so five separate
                                // response entries are added, one for each of the first five
                                // packets.
                                Verify_Response_Packet = new QiDataResultsModel.QITestResult("TD_8_4_24 : Verify Response of ADT/4o packet ", 3);
                                if ((QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated) || (QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated_PTXonlyv1_3_v1_v6_v7))
                                    Verify_Response_Packet = new QiDataResultsModel.QITestResult("TD_8_4_25 : Verify Response of ADT/4o packet ", 3);
                                
                                // Looks for the response to this packet only within the graded
                                // phase's messages.
                                var ADT_Resp_Check = ObjComm.objhelper.GetQImessageResponse(Power_Transfer_Check.qIMsgs, QIADTMessages[noofadt_cnt], MsgDecodedEnum.PTX_Power_Transfer_Phase_ADT_Response);
                                if (ADT_Resp_Check != null)
                                {
                                    // A response of type Config or EPT gives PASS. Any other
                                    // response type gives Warning, not FAIL. Only a missing
                                    // response gives FAIL.
                                    if ((ADT_Resp_Check != null && ADT_Resp_Check.msgType == MsgType.T_OR_MSG_Config) || (ADT_Resp_Check != null && ADT_Resp_Check.msgType == MsgType.T_EPT_MSG))
                                        Verify_Response_Packet.UpdateTestResult(TestResult.PASS); 
                                    else
                                        Verify_Response_Packet.UpdateTestResult(TestResult.Warning);                                    
                                    Verify_Response_Packet.UpdateTestDesc($"Response generated for ADT/4o data packet is {ADT_Resp_Check.msgType.ToString()} at {StaticHelpers.FormatTime(ADT_Resp_Check.dStartTime)}");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_Response_Packet, ADT_Resp_Check.GlobalPktIndex, ADT_Resp_Check.dStartTime, ADT_Resp_Check.dStopTime);
                                }
                                else
                                {
                                    Verify_Response_Packet.UpdateTestResult(TestResult.FAIL);
                                    Verify_Response_Packet.UpdateTestDesc($"No response is generated for ADT/4o data packet at {StaticHelpers.FormatTime(QIADTMessages[noofadt_cnt].dStartTime)}");
                                }
                                // Added on both branches, so each of the five passes contributes
                                // one entry.
                                qITest.AddTest(Verify_Response_Packet);
                            }

                            //Verifying if 5 Respones are received within 60 sec
                            var responselist = new List<QIMsg>();
                            // Unlike the loop above, this looks for responses across the whole
                            // capture and for every ADT packet in the phase list, not just the
                            // first five.
                            foreach (var packet in QIADTMessages)
                            {
                                var Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, packet, MsgDecodedEnum.PTX_Power_Transfer_Phase_ADT_Response);
                                if (Response != null) responselist.Add(Response);
                            }

                            // Fewer than five responses fails the span check at once, using the
                            // same text as a span that is too long.
                            if (responselist.Count() >= 5)
                            {
                                // Compares the first and fifth collected responses. For example,
                                // responses at 2.0 and 58.0 give 56, which is under 60, so no
                                // timing entry is added. Responses at 2.0 and 62.0 give 60, which
                                // is not under 60, so a FAIL entry is added.
                                if ((responselist[4].dStartTime - responselist[0].dStartTime) < (double)60)
                                {                                    
                                }
                                else
                                {
                                    Response_Pkt_Timings.UpdateTestDesc("5 responses not received within 60 sec");
                                    Response_Pkt_Timings.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(Response_Pkt_Timings);
                                }

                            }
                            else
                            {                                                               
                                // This FAIL covers the case where fewer than five of the phase's
                                // ADT packets got a response anywhere in the capture.
                                Response_Pkt_Timings.UpdateTestDesc("5 responses not received within 60 sec");
                                Response_Pkt_Timings.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Response_Pkt_Timings);
                            }
                        }
                        else //5 ADTs not received
                        {
                            // Uses the same relabelling rule for the integrated app modes as at
                            // the top of the method.
                            Verify_Response_Packet = new QiDataResultsModel.QITestResult("TD_8_4_24 : Verify Response of ADT/4o packet", 3);
                            if ((QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated) || (QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated_PTXonlyv1_3_v1_v6_v7))
                                Verify_Response_Packet = new QiDataResultsModel.QITestResult("TD_8_4_25 : Verify Response of ADT/4o packet", 3);

                            Verify_Response_Packet.UpdateTestResult(TestResult.FAIL);
                            Verify_Response_Packet.UpdateTestDesc($"Tester unable to send atleast 5 ADT/4o packets");
                            qITest.AddTest(Verify_Response_Packet);

                        }

                    }
                    else { Validate_ADT_Packet.UpdateTestResult(TestResult.FAIL); Validate_ADT_Packet.UpdateTestDesc($"Tester failed to send RP/0 data packet."); qITest.AddTest(Validate_ADT_Packet); }
                }
                else
                {
                    PowerTransferPhase.UpdateTestResult(TestResult.FAIL);
                    PowerTransferPhase.UpdateTestDesc($"BSUT could not enter into Power Transfer Phase with ADT/4o packets.");
                    qITest.AddTest(PowerTransferPhase);                    
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and not rethrown. Sub-results added
                // before the exception stay in qITest, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ReturnValue;
        }
        /// <summary>
        /// Builds the two messages waitforvalidMsgs watches for: the ping first, then the ADT
        /// packet. Each carries text for the received and not-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var lstStatusMsg = new List<StatusMessageElement>();
            // The last argument orders this element first, ahead of the ADT element, which uses 2.
            StatusMessageElement Ping = new StatusMessageElement(MsgType.T_PING_MSG, false, 1);
            Ping.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Ping.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsg.Add(Ping);
            // The watched message type here must match the one ValidateTest searches for, or the
            // wait and the grading would track different packets.
            StatusMessageElement Configmsg = new StatusMessageElement(MsgType.T_Neg_ADT_OR_MSG_ADT, false, 2);
            Configmsg.strReceivedExpData = "Tester sent ADT/4o data packet.";
            Configmsg.strNotreceivedExpData = "Tester yet to send ADT/4o data packet, please adjust the coil!";
            lstStatusMsg.Add(Configmsg);
            // Wraps both elements; the list's order matches the order numbers given to the
            // elements.
            var statusMessage = new StatusMessage(lstStatusMsg, 2);
            return statusMessage;
        }
    }
    /// <summary>
    /// Test case for the ADT/5e variant: header byte 0x56 is looped and messages of type
    /// T_ADT_5e_MSG are graded, using the same flow as the 4o class.
    /// </summary>
    class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_009 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Only index 0 is graded, as in the 4o class; runs are appended in call order.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_009()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool ReturnValue = false;
            // Service start and stop enclose the run here too, with the same arguments as the 4o
            // class.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
              
         
            
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Start the packets after ping is triggered only
                var packetcollection = new List<QiPacket>();
                // Header byte 0x56 replaces 0x47; it must stay equal to the byte given to
                // UpdatePayload on the next line.
                var packet1 = new QiPacket(3, 0x00, 0x56, 0x00, false, false);                
                packet1.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x56));
                packet1.PreambleCount = 0;
                packet1.enableRandomPayload = true;
                packetcollection.Add(packet1);
                var flags = CoilType.Coil_6;

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.Mode0_Consent_Presence_Ping_Config, packetcollection);
                // Uses the same section, coil flags and literal arguments as the 4o class, so the
                // two variants differ only in the looped packet.
                ObjComm.StartTestCase_V_1_3(24, flags, SectionID.S13_Analog_Hardware_Compatibility_Conditional, true, false, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.Coil_1);
                ObjComm.Pol_UserInteractions(TestAction.CoilMovement, flags);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The helper stores the capture and the Coil_6 flags for the 5e grading in
                // ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, flags));

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ReturnValue;
        }
        public bool ValidateTest()
        {
            bool ReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {                
            // The result object's current TestResult is passed back to UpdateTestResult after the
            // 5e sub-results are added.
            ReturnValue = this.ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
           }
           else
           {
            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
           }            
            return ReturnValue;
        }    
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ReturnValue = false;
            try
            {
                QiDataResultsModel.QITestResult PowerTransferPhase = new QiDataResultsModel.QITestResult("TD_8_4_24 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult Validate_ADT_Packet = new QiDataResultsModel.QITestResult("TD_8_4_24 : Verify ADT/5e packet", 2);
                QiDataResultsModel.QITestResult Verify_Response_Packet = null;
                QiDataResultsModel.QITestResult Response_Pkt_Timings = new QiDataResultsModel.QITestResult("TD_8_4_24 : Verify ADT/5e response packets timing", 4);
                if ((QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated) || (QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated_PTXonlyv1_3_v1_v6_v7))
                {
                    PowerTransferPhase = new QiDataResultsModel.QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 1);
                    Validate_ADT_Packet = new QiDataResultsModel.QITestResult("TD_8_4_25 : Verify ADT/5e packet", 2);
                    Verify_Response_Packet = null;
                    Response_Pkt_Timings = new QiDataResultsModel.QITestResult("TD_8_4_25 : Verify ADT/5e response packets timing", 4);
                }
                // Gates on a power phase containing T_ADT_5e_MSG; the phase graded below is the
                // one returned by GetMaxPhaseMsgs.
                QIPhaseControl Power_Transfer_Check = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Type_Power, 0, 0, MsgType.T_ADT_5e_MSG);
                if (Power_Transfer_Check != null)
                {
                    Power_Transfer_Check = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Type_Power, MsgType.T_ADT_5e_MSG);
                    PowerTransferPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PowerTransferPhase);                      
                    QIMsg ping_Msg1 = ObjComm.objhelper.GetExpectedQIMessage(Power_Transfer_Check.qIMsgs, MsgType.T_PING_FRAME_MSG, MsgDecodedEnum.PingFrame, 0);
                    if (ping_Msg1 != null)
                    {
                        // The first transmitted 5e packet is searched for across the whole
                        // capture, passing the ping's index, just as the 4o class does.
                        QIMsg ADT_Check = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.T_ADT_5e_MSG, MsgCategory.Tx, 0, new int[] { ping_Msg1.iMsgInd });
                        if (ADT_Check != null)
                        {
                            // Same open window as the 4o case. For example, with the ping at 20.0,
                            // the packet must start after 21.0 and before 25.0.
                            if (ADT_Check.dStartTime < ping_Msg1.dStartTime + 5 && ADT_Check.dStartTime > ping_Msg1.dStartTime + 1)
                                Validate_ADT_Packet.UpdateTestResult(TestResult.PASS);
                            else
                                Validate_ADT_Packet.UpdateTestResult(TestResult.FAIL);
                            Validate_ADT_Packet.UpdateTestDesc($"ADT/5e packet is sent at {StaticHelpers.FormatTime(ADT_Check.dStartTime)}  Limits[ {StaticHelpers.FormatTime(ping_Msg1.dStartTime + 1)}~{StaticHelpers.FormatTime(ping_Msg1.dStartTime + 5)} ]");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Validate_ADT_Packet, ADT_Check.GlobalPktIndex, ADT_Check.dStartTime, ADT_Check.dStopTime);
                            qITest.AddTest(Validate_ADT_Packet);
                        }
                        else { Validate_ADT_Packet.UpdateTestResult(TestResult.FAIL); Validate_ADT_Packet.UpdateTestDesc($"Tester failed to send ADT/5e data packet."); qITest.AddTest(Validate_ADT_Packet); }

                        //Validate_Response timing and estimation
                        var QIADTMessages = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(Power_Transfer_Check.qIMsgs, MsgType.T_ADT_5e_MSG);
                        // Five 5e packets in the phase are needed before per-packet response
                        // checks run; otherwise a single FAIL entry is added.
                        if (QIADTMessages.Count() >= 5)
                        {
                            for (int noofadt_cnt = 0; noofadt_cnt < 5; noofadt_cnt++)
                            {
                                if (noofadt_cnt != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(Validate_ADT_Packet, QIADTMessages[noofadt_cnt], QIADTMessages[noofadt_cnt + 1], 3);

                                Verify_Response_Packet = new QiDataResultsModel.QITestResult("TD_8_4_24 : Verify Response of ADT/5e packet", 3);
                                if ((QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated) || (QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated_PTXonlyv1_3_v1_v6_v7))
                                    Verify_Response_Packet = new QiDataResultsModel.QITestResult("TD_8_4_25 : Verify Response of ADT/5e packet ", 3);
                                
                                // The response must come from the graded phase. Config or EPT
                                // gives PASS, any other type gives Warning, and no response gives
                                // FAIL.
                                var ADT_Resp_Check = ObjComm.objhelper.GetQImessageResponse(Power_Transfer_Check.qIMsgs, QIADTMessages[noofadt_cnt], MsgDecodedEnum.PTX_Power_Transfer_Phase_ADT_Response);
                                if (ADT_Resp_Check != null)
                                {
                                    if ((ADT_Resp_Check != null && ADT_Resp_Check.msgType == MsgType.T_OR_MSG_Config) || (ADT_Resp_Check != null && ADT_Resp_Check.msgType == MsgType.T_EPT_MSG))
                                        Verify_Response_Packet.UpdateTestResult(TestResult.PASS); 
                                    else
                                        Verify_Response_Packet.UpdateTestResult(TestResult.Warning);                                    
                                    Verify_Response_Packet.UpdateTestDesc($"Response generated for ADT/5e data packet is {ADT_Resp_Check.msgType.ToString()} at {StaticHelpers.FormatTime(ADT_Resp_Check.dStartTime)}");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_Response_Packet, ADT_Resp_Check.GlobalPktIndex, ADT_Resp_Check.dStartTime, ADT_Resp_Check.dStopTime);
                                }
                                else
                                {
                                    Verify_Response_Packet.UpdateTestResult(TestResult.FAIL);
                                    Verify_Response_Packet.UpdateTestDesc($"No response is generated for ADT/5e data packet at {StaticHelpers.FormatTime(QIADTMessages[noofadt_cnt].dStartTime)}");
                                }
                                qITest.AddTest(Verify_Response_Packet);
                            }

                            //Verifying if 5 Respones are received within 60 sec
                            var responselist = new List<QIMsg>();
                            foreach (var packet in QIADTMessages)
                            {
                                // Responses are looked up across the whole capture for every 5e
                                // packet in the phase list, then the first and fifth found are
                                // compared.
                                var Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, packet, MsgDecodedEnum.PTX_Power_Transfer_Phase_ADT_Response);
                                if (Response != null) responselist.Add(Response);
                            }

                            if (responselist.Count() >= 5)
                            {
                                // The span must be under 60 to add nothing. For example, 5.0 to
                                // 64.9 gives 59.9 and passes silently, while 5.0 to 65.0 adds a
                                // FAIL entry.
                                if ((responselist[4].dStartTime - responselist[0].dStartTime) < (double)60)
                                {                                    
                                }
                                else
                                {
                                    Response_Pkt_Timings.UpdateTestDesc("5 responses not received within 60 sec");
                                    Response_Pkt_Timings.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(Response_Pkt_Timings);
                                }

                            }
                            else
                            {                                                               
                                Response_Pkt_Timings.UpdateTestDesc("5 responses not received within 60 sec");
                                Response_Pkt_Timings.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Response_Pkt_Timings);
                            }
                        }
                        else //5 ADTs not received
                        {
                            Verify_Response_Packet = new QiDataResultsModel.QITestResult("TD_8_4_24 : Verify Response of ADT/5e packet", 3);
                            if ((QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated) || (QIHelper.QIAppmode == QIAppMode.QI_1_3_V_Integrated_PTXonlyv1_3_v1_v6_v7))
                                Verify_Response_Packet = new QiDataResultsModel.QITestResult("TD_8_4_25 : Verify Response of ADT/5e packet", 3);

                            Verify_Response_Packet.UpdateTestResult(TestResult.FAIL);
                            Verify_Response_Packet.UpdateTestDesc($"Tester unable to send atleast 5 ADT/5e packets");
                            qITest.AddTest(Verify_Response_Packet);

                        }

                    }
                    else { Validate_ADT_Packet.UpdateTestResult(TestResult.FAIL); Validate_ADT_Packet.UpdateTestDesc($"Tester failed to send RP/0 data packet."); qITest.AddTest(Validate_ADT_Packet); }
                }
                else
                {
                    PowerTransferPhase.UpdateTestResult(TestResult.FAIL);
                    PowerTransferPhase.UpdateTestDesc($"BSUT could not enter into Power Transfer Phase with ADT/5e packets.");
                    qITest.AddTest(PowerTransferPhase);                    
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the test id and swallowed, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ReturnValue;
        }
        public StatusMessage AddStatusMsgs()
        {
            var lstStatusMsg = new List<StatusMessageElement>();
            StatusMessageElement Ping = new StatusMessageElement(MsgType.T_PING_MSG, false, 1);
            Ping.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Ping.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsg.Add(Ping);
            // The watched ADT type is T_ADT_5e_MSG, matching the type used in this class's
            // ValidateTest.
            StatusMessageElement Configmsg = new StatusMessageElement(MsgType.T_ADT_5e_MSG, false, 2);
            Configmsg.strReceivedExpData = "Tester sent ADT/5e data packet.";
            Configmsg.strNotreceivedExpData = "Tester yet to send ADT/5e data packet, please adjust the coil!";
            lstStatusMsg.Add(Configmsg);
            var statusMessage = new StatusMessage(lstStatusMsg, 2);
            return statusMessage;
        }
    }
}
