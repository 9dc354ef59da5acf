/*
 * Runs one power-transfer timing test case. ExecuteTestcase drives the tester through power-on and
 * coil adjustment, waits for the expected status packets, and stores the captured messages as a
 * validation helper. ValidateTest passes the first stored helper to ValidateSubTest.
 * ValidateSubTest finds the power-transfer phase and the PTx_CC phase before it, pairs each
 * PTx_Control packet whose RPP value is 0, 1 or 2 with its signal-strength response, and checks
 * the gap between them against the protocol response window. ExecuteTestcase must run before
 * ValidateTest, because the helpers list and the results on testCase carry data from one step to
 * the next.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Uses the members it inherits from TCExecutionAbstract (testCase, ObjComm and the
    /// qIvalidationhelpers list) to hand captured data from the execution step to the validation
    /// step.
    /// </summary>
    internal class TEST_PTX_CPX_POW_S13_TIM_001 : TCExecutionAbstract
    {

        /// <summary>
        /// Returns false on every path. The outcome reaches the caller only through
        /// qIvalidationhelpers and the testCase object.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Start the common service to initialize the hardware and IntelAPI
            ObjComm.Start_Service(testCase.TestId);


            // When the case is not selected, nothing is captured and no helper is added here.
            // ValidateTest then reports INCOMPLETE if the list is empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Update GUI […] Power on/Power off/Adjust the Mut
                 ObjComm.StartTestCase_V_1_3(32, CoilType.LoadA11);
                // Power-on is requested with the MP_A1 coil type, while the start call and the
                // adjustment call use LoadA11.
                ObjComm.Pol_UserInteractions(TestAction.PowerOn_Readyforcommunication, CoilType.MP_A1);
                ObjComm.Pol_UserInteractions(TestAction.AdjustMUT, CoilType.LoadA11);
                // Waits, using the three-minute delay from QITimingParameters, for the packets
                // listed by AddStatusMsgs. The messages collected are read back just below through
                // Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only one helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotSpecified, CoilType.LoadA11));
            }
            // Stop the common service to de initialize the hardware and IntelAPI
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        /// <summary>
        /// Returns what ValidateSubTest returns when a helper exists, otherwise false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;

            // Validate Number of RPP packets
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result already held on TestResultObject after ValidateSubTest
                // has added its sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without captured messages no timing can be measured, so the case is marked
                // INCOMPLETE instead of FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return ret;
        }

        /// <summary>
        /// Adds at most two sub-results to qITest. Sub-test 1 records whether the power-transfer
        /// phase was found. Sub-test 2, created only when that phase exists, records the RP
        /// response timing. Returns false on every path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;

            // Any exception from a lookup or an index is caught and logged below. Sub-results
            // added before the exception stay on qITest, and _testResult2 is not added.
            try
            {

                var _testResult1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
                var _testResult2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of RP packets", 2);

                // Looks for a PTx phase holding PTx_Control packets in the captured phase list. A
                // null result sends control to the INCOMPLETE branch at the end.
                QIPhaseControl qIPhase_Start_TxPCurArrayStatus = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx, 0, 0, MsgType.PTx_Control);
                if (qIPhase_Start_TxPCurArrayStatus != null)
                {
                    _testResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(_testResult1);

                    // RP/0 candidates are taken from this power-transfer phase.
                    List<QIMsg> qiMsgs_TxPCurArrayStatus = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase_Start_TxPCurArrayStatus.qIMsgs, MsgType.PTx_Control);
                    // RP/1 and RP/2 candidates come from the PTx_CC phase found before the
                    // power-transfer phase's index, not from the power-transfer phase itself.
                    QIPhaseControl qIPhase_Exit_CollegalDetection = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_CC, qIPhase_Start_TxPCurArrayStatus.index);
                    List<QIMsg> qiMsgs__CollegalDetection = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase_Exit_CollegalDetection.qIMsgs, MsgType.PTx_Control);

                    // Each list holds request/response pairs: element [0] is the PTx_Control
                    // packet and element [1] is its signal-strength response. A packet with no
                    // response is dropped, so every stored pair has exactly two entries.
                    List<List<QIMsg>> qiPacketsRPP_0 = new List<List<QIMsg>>();
                    List<List<QIMsg>> qiPacketsRPP_1 = new List<List<QIMsg>>();
                    List<List<QIMsg>> qiPacketsRPP_2 = new List<List<QIMsg>>();
                    // Supplies t_Response_min and t_Response_max, the window that each measured
                    // response time must fall within.
                    QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();

                    foreach (QIMsg qIMsgs in qiMsgs_TxPCurArrayStatus)
                    {
                        List<QIMsg> qIMsgs_group = new List<QIMsg>();
                        QIMsgElement pTx_Control = ObjComm.objhelper.GetQIdecodedElement(qIMsgs.iMsgElements, MsgDecodedEnum.PowerTransferControlRPP);
                        // An RPP value of 0 marks RP/0. Only these packets are paired from the
                        // power-transfer phase.
                        if (pTx_Control.DecodedVal == 0)
                        {
                            // Searches the whole captured message list, not only this phase, for
                            // the Signalstrength response to this packet.
                            QIMsg qIMsgs_Res = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsgs, MsgDecodedEnum.Signalstrength);
                            if (qIMsgs_Res != null)
                            {
                                qIMsgs_group.Add(qIMsgs);
                                qIMsgs_group.Add(qIMsgs_Res);
                                qiPacketsRPP_0.Add(qIMsgs_group);
                                qIMsgs_group = new List<QIMsg>();
                            }
                        }
                    }

                    foreach (QIMsg qIMsgs in qiMsgs__CollegalDetection)
                    {
                        QIMsgElement pTx_Control = ObjComm.objhelper.GetQIdecodedElement(qIMsgs.iMsgElements, MsgDecodedEnum.PowerTransferControlRPP);
                        // Keeps only RP/1 packets (RPP value 1) from the PTx_CC phase.
                        if (pTx_Control.DecodedVal == 1)
                        {
                            List<QIMsg> qIMsgs_group = new List<QIMsg>();
                            QIMsg qIMsgs_Res = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsgs, MsgDecodedEnum.Signalstrength);
                            if (qIMsgs_Res != null)
                            {
                                qIMsgs_group.Add(qIMsgs);
                                qIMsgs_group.Add(qIMsgs_Res);
                                qiPacketsRPP_1.Add(qIMsgs_group);
                                qIMsgs_group = new List<QIMsg>();
                            }
                        }
                    }

                    // A second pass over the same PTx_CC packets, this time collecting RP/2
                    // packets (RPP value 2).
                    foreach (QIMsg qIMsgs in qiMsgs__CollegalDetection)
                    {
                        QIMsgElement pTx_Control = ObjComm.objhelper.GetQIdecodedElement(qIMsgs.iMsgElements, MsgDecodedEnum.PowerTransferControlRPP);
                        if (pTx_Control.DecodedVal == 2)
                        {
                            List<QIMsg> qIMsgs_group = new List<QIMsg>();
                            QIMsg qIMsgs_Res = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsgs, MsgDecodedEnum.Signalstrength);
                            if (qIMsgs_Res != null)
                            {
                                qIMsgs_group.Add(qIMsgs);
                                qIMsgs_group.Add(qIMsgs_Res);
                                qiPacketsRPP_2.Add(qIMsgs_group);
                                qIMsgs_group = new List<QIMsg>();
                            }
                        }
                    }


                    // Response time runs from the end of the request to the start of the response.
                    // For example, a request stopping at 1.2000 s and a response starting at
                    // 1.2035 s give 0.0035 s.
                    double responsetime;

                    // Only the first RP/0 pair is timed here. Any later pairs are not used by this
                    // block.
                    if (qiPacketsRPP_0.Count > 0)
                    {
                        QIMsg Tx_control_response = qiPacketsRPP_0[0][1];
                        if (Tx_control_response != null)
                        {
                            responsetime = Tx_control_response.dStartTime - qiPacketsRPP_0[0][0].dStopTime;
                            // Both bounds are inclusive, so a time exactly equal to t_Response_min
                            // or t_Response_max passes.
                            if (responsetime <= qIProtocolTimeParams.t_Response_max
                                && responsetime >= qIProtocolTimeParams.t_Response_min)
                                _testResult2.UpdateTestResult(TestResult.PASS);
                            else
                                _testResult2.UpdateTestResult(TestResult.FAIL);

                            _testResult2.UpdateTestDesc($"Measured Tresponse for RP/0 packet is {StaticHelpers.FormatTime(responsetime)} at {StaticHelpers.FormatTime(qiPacketsRPP_0[0][0].dStopTime)}");

                            _testResult2.UpdateTestDesc($"Response received for RP/0 packet is {Tx_control_response.msgType.ToString()} at {StaticHelpers.FormatTime(Tx_control_response.dStartTime)}");

                            // Links sub-test 2 to the response packet's global index and its start
                            // and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_testResult2, Tx_control_response.GlobalPktIndex, Tx_control_response.dStartTime, Tx_control_response.dStopTime); ;
                            // Stores responsetime multiplied by 1000 with a milli prefix, so
                            // 0.0035 s is recorded as 3.5 ms under MJRPX_T_16, labelled with the
                            // response's stop time.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MJRPX_T_16, Tx_control_response.dStopTime.ToString(), responsetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                        }
                        else
                        {
                            _testResult2.UpdateTestResult(TestResult.INCOMPLETE);
                            _testResult2.UpdateTestDesc($"No response received for RP/0 packet at {StaticHelpers.FormatTime(qiPacketsRPP_0[0][0].dStartTime)}");
                        }
                    }
                    else
                    {
                        // Finding no RP/0 pair marks sub-test 2 INCOMPLETE.
                        _testResult2.UpdateTestResult(TestResult.INCOMPLETE);
                        _testResult2.UpdateTestDesc($"No RP/0 packet is sent .");
                    }

                    // Applies the same check to the first RP/1 pair from the PTx_CC phase. It
                    // calls UpdateTestResult on the same _testResult2, so the RP/0, RP/1 and RP/2
                    // outcomes all land on one sub-result.
                    if (qiPacketsRPP_1.Count > 0)
                    {
                        QIMsg Tx_control_response = qiPacketsRPP_1[0][1];
                        if (Tx_control_response != null)
                        {
                            responsetime = Tx_control_response.dStartTime - qiPacketsRPP_1[0][0].dStopTime;
                            if (responsetime <= qIProtocolTimeParams.t_Response_max
                             && responsetime >= qIProtocolTimeParams.t_Response_min)
                                _testResult2.UpdateTestResult(TestResult.PASS);
                            else
                                _testResult2.UpdateTestResult(TestResult.FAIL);

                            _testResult2.UpdateTestDesc($"Measured response for RP/1 packet is {StaticHelpers.FormatTime(responsetime)} at {StaticHelpers.FormatTime(qiPacketsRPP_1[0][0].dStopTime)}");
                            _testResult2.UpdateTestDesc($"Response received for RP/1 packet is {Tx_control_response.msgType.ToString()} at {StaticHelpers.FormatTime(Tx_control_response.dStartTime)}");

                            ModuleHelperTPR.Map_TestResult_Index_Timing(_testResult2, Tx_control_response.GlobalPktIndex, Tx_control_response.dStartTime, Tx_control_response.dStopTime); ;

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MJRPX_T_16, Tx_control_response.dStopTime.ToString(), responsetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                        }
                        else
                        {
                            _testResult2.UpdateTestResult(TestResult.INCOMPLETE);
                            _testResult2.UpdateTestDesc($"No response received for RP/1 packet at {StaticHelpers.FormatTime(qiPacketsRPP_1[0][0].dStartTime)}");
                        }
                    }
                    else
                    {
                        _testResult2.UpdateTestResult(TestResult.INCOMPLETE);
                        _testResult2.UpdateTestDesc($"No RP/1 packet is sent .");
                    }

                    // Applies the same check to the first RP/2 pair from the PTx_CC phase.
                    if (qiPacketsRPP_2.Count > 0)
                    {
                        QIMsg Tx_control_response = qiPacketsRPP_2[0][1];
                        if (Tx_control_response != null)
                        {
                            responsetime = Tx_control_response.dStartTime - qiPacketsRPP_2[0][0].dStopTime;
                            if (responsetime <= qIProtocolTimeParams.t_Response_max
                             && responsetime >= qIProtocolTimeParams.t_Response_min)
                                _testResult2.UpdateTestResult(TestResult.PASS);
                            else
                                _testResult2.UpdateTestResult(TestResult.FAIL);

                            _testResult2.UpdateTestDesc($"Measured response for RP/2 packet is {StaticHelpers.FormatTime(responsetime)} at {StaticHelpers.FormatTime(qiPacketsRPP_2[0][0].dStopTime)}");
                            _testResult2.UpdateTestDesc($"Response received for RP/2 packet is {Tx_control_response.msgType.ToString()} at {StaticHelpers.FormatTime(Tx_control_response.dStartTime)}");

                            ModuleHelperTPR.Map_TestResult_Index_Timing(_testResult2, Tx_control_response.GlobalPktIndex, Tx_control_response.dStartTime, Tx_control_response.dStopTime); ;

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MJRPX_T_16, Tx_control_response.dStopTime.ToString(), responsetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                        }
                        else
                        {
                            _testResult2.UpdateTestResult(TestResult.INCOMPLETE);
                            _testResult2.UpdateTestDesc($"No response received for RP/2 packet at {StaticHelpers.FormatTime(qiPacketsRPP_2[0][0].dStartTime)}");
                        }
                    }
                    else
                    {
                        _testResult2.UpdateTestResult(TestResult.INCOMPLETE);
                        _testResult2.UpdateTestDesc($"No RP/2 packet is sent .");
                    }

                    // Picks one more pair to time: the second RP/1 pair if there are at least two,
                    // otherwise the second RP/2 pair, otherwise the second RP/0 pair, otherwise an
                    // empty list. For example, with one RP/1 pair and three RP/2 pairs,
                    // qiPacketsRPP_2[1] is used.
                    List<QIMsg> packetsRP = qiPacketsRPP_1.Count > 1 ? qiPacketsRPP_1[1] : qiPacketsRPP_2.Count > 1 ? qiPacketsRPP_2[1] : qiPacketsRPP_0.Count > 1 ? qiPacketsRPP_0[1] : new List<QIMsg>();
                    // An empty list means no packet type had a second pair, and sub-test 2 is then
                    // marked INCOMPLETE.
                    if (packetsRP.Count > 0)
                    {
                        QIMsg Tx_control_response = packetsRP[1];
                        if (Tx_control_response != null)
                        {
                            responsetime = Tx_control_response.dStartTime - packetsRP[0].dStopTime;
                            if (responsetime <= qIProtocolTimeParams.t_Response_max
                             && responsetime >= qIProtocolTimeParams.t_Response_min)
                                _testResult2.UpdateTestResult(TestResult.PASS);
                            else
                                _testResult2.UpdateTestResult(TestResult.FAIL);

                            _testResult2.UpdateTestDesc($"Measured response for RP/2 packet is {StaticHelpers.FormatTime(responsetime)} at {StaticHelpers.FormatTime(packetsRP[0].dStopTime)}");
                            _testResult2.UpdateTestDesc($"Response received for RP/2 packet is {Tx_control_response.msgType.ToString()} at {StaticHelpers.FormatTime(Tx_control_response.dStartTime)}");

                            ModuleHelperTPR.Map_TestResult_Index_Timing(_testResult2, Tx_control_response.GlobalPktIndex, Tx_control_response.dStartTime, Tx_control_response.dStopTime); ;

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MJRPX_T_16, Tx_control_response.dStopTime.ToString(), responsetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                        }
                        else
                        {
                            _testResult2.UpdateTestResult(TestResult.INCOMPLETE);
                            _testResult2.UpdateTestDesc($"No response received for RP/2 packet at {StaticHelpers.FormatTime(packetsRP[0].dStartTime)}");
                        }
                    }
                    else
                    {
                        _testResult2.UpdateTestResult(TestResult.INCOMPLETE);
                        _testResult2.UpdateTestDesc($"No RP/2 packet is sent .");
                    }

                    // Sub-test 2 is added to qITest only after all four timing checks have written
                    // to it.
                    qITest.AddTest(_testResult2);
                }
                else
                {
                    // Reached when no PTx phase was found. In this case sub-test 2 is never
                    // created.
                    _testResult1.UpdateTestDesc($"BSUT could not able to enter into Power Transfer phase with atleast 1 RP/0 packet..");
                    _testResult1.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.AddTest(_testResult1);
                }





            }
            catch (Exception ex)
            {
                // Logs the test id and the full exception text at Error level. ret stays false.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }

            return ret;
        }


        /// <summary>
        /// Builds the four packet expectations that the capture in ExecuteTestcase waits for: one
        /// signal-strength packet and PTx_Control packets whose decoded RPP value is 1, 2 and 0.
        /// Each element carries the operator message shown when its packet has been seen and the
        /// one shown while it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> testCaseMessage = new List<StatusMessageElement>
            {

                new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.Signalstrength, null)
                {
                    strReceivedExpData = "Tester establishes Communication with BSUT.",
                    strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
                },

                new StatusMessageElement(MsgType.PTx_Control, false, 2, MsgDecodedEnum.PowerTransferControlRPP, 1)
                {
                    strReceivedExpData = "Tester sent RP/1 data packet.",
                    strNotreceivedExpData = "Tester yet to send RP/1 data packet, please adjust the coil!"
                },

                new StatusMessageElement(MsgType.PTx_Control, false, 2, MsgDecodedEnum.PowerTransferControlRPP, 2)
                {
                    strReceivedExpData = "Tester sent RP/2 data packet.",
                    strNotreceivedExpData = "Tester yet to send RP/2 data packet, please adjust the coil!"
                },

                new StatusMessageElement(MsgType.PTx_Control, false, 2, MsgDecodedEnum.PowerTransferControlRPP, 0)
                {
                    strReceivedExpData = "Tester sent RP/0 data packet.",
                    strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!"
                },


            };
            // The 4 passed here equals the number of elements in the list.
            return new StatusMessage(testCaseMessage, 4);
        }
    }
}
