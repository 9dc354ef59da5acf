/*
 * Runs a compliance case in which the tester keeps sending an Auxiliary_Data_Transport_1_Odd
 * packet to the transmitter under test, and then grades the capture. ExecuteTestcase queues the
 * looping packet and starts the case on the low-power coil. It then asks the operator to move and
 * place the coil, waits for the status messages from AddStatusMsgs, and stores the captured
 * messages as a QIvalidationhelper. ValidateTest hands the first stored helper to ValidateSubTest.
 * That method checks entry into the power transfer phase, when the first ADT packet was sent, the
 * responses to the first five ADT packets, and the spread of those responses, adding each check as
 * a sub-result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Uses members it does not declare: ObjComm for tester access, testCase for the case and its
    /// result object, and the qIvalidationhelpers list that links ExecuteTestcase to ValidateTest.
    /// </summary>
    internal class TEST_PTX_CPX_POW_S13_ADT_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Must run before ValidateTest, since it is the only method here that fills
        /// qIvalidationhelpers. The service is started and stopped around the run even when the
        /// case is not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blnTestCompleteStatus = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            // When the case is not selected, nothing is captured and this run adds no helper,
            // leaving ValidateTest nothing to check.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstQiPackets_ADT = new List<QiPacket>();

                // The odd ADT type appears here, in UpdatePayload, in AddStatusMsgs and in every
                // search in ValidateSubTest; all of them must stay the same type.
                QiPacket pktADT = new QiPacket(3, 0x00, (byte)MsgType.Auxiliary_Data_Transport_1_Odd, 0x00, false, false);    //arguments pktpeat count,Offset time,MsgType,MsgParameter,1b or 2b,?
                pktADT.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_1_Odd));
                pktADT.PreambleCount = 0x00;
                pktADT.enableRandomPayload = true;
                lstQiPackets_ADT.Add(pktADT);

                CoilType eCoilType = CoilType.LowPower_Coil;

                // Clearing the previous case and loading the loop list both happen before
                // StartTestCase_V_1_3, so the packet is set up before the case starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.Default, lstQiPackets_ADT);

                ObjComm.StartTestCase_V_1_3(24, eCoilType, SectionID.Power_Transmitter_Compliance);

                // The operator is asked to move the MP coil first and then to place the low-power
                // coil; that same coil type is stored with the capture.
                ObjComm.Pol_UserInteractions(TestAction.MoveCoil, CoilType.MP_Coil);
                ObjComm.Pol_UserInteractions(TestAction.Place, eCoilType);

                // Waits, bounded by the two-minute delay parameter, for the two status messages
                // from AddStatusMsgs, then stores the messages from Getupdatedmsgs tagged as
                // DetectionSubTest.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DetectionSubTest, eCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return blnTestCompleteStatus;
        }
        #region Validation

        /// <summary>
        /// Only qIvalidationhelpers[0] is graded and any further helpers are ignored. An empty list
        /// fails the case and asks for a re-run.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnTestCompleteStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                blnTestCompleteStatus = this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results are added, the result object's own TestResult is handed
                // back to UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return blnTestCompleteStatus;
        }

        /// <summary>
        /// Each check depends on the one before. No power transfer phase means one FAIL and nothing
        /// else. No start-time message means the packet check fails and responses are not examined.
        /// Fewer than five ADT packets means a single response FAIL. Exceptions are logged and
        /// swallowed, so any sub-results added before them remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnTestPassStatus = false;

            try
            {
                // Sub-results carry the numbers 1 to 4, and number 3 is reused for a fresh
                // response result on each of the five packets.
                QITestResult qITest_Validate_ADT_Phase_Start = new QITestResult(string.Format("{0} : Verify Power Transfer Phase", testCase.TestDetailsfromSpecVersion._testID), 1);
                QITestResult qITest_Validate_ADT_Packet_Send = new QITestResult(string.Format("{0} : Verify ADT/1o packet", testCase.TestDetailsfromSpecVersion._testID), 2);
                QITestResult qITest_Validate_Resp_Timing = null;
                QITestResult qITest_Validate_5_Resp_ADT_1e = new QITestResult(string.Format("{0} : Verify ADT/1o response packets timing", testCase.TestDetailsfromSpecVersion._testID), 4);


                // This call only confirms that such a phase exists. The messages checked
                // afterwards come from the phase that GetMaxPhaseMsgs returns.
                QIPhaseControl qIPhaseControl_Phase_Start_CHK = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Auxiliary_Data_Transport_1_Odd);
                if (qIPhaseControl_Phase_Start_CHK != null)
                {
                    QIPhaseControl qIPhaseControl_Phase_Start = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_1_Odd);

                    qITest_Validate_ADT_Phase_Start.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_Validate_ADT_Phase_Start, true);

                    QIMsg qIMsg_Start_time = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl_Phase_Start.qIMsgs, MsgType.StartTime_TPrimeTX, MsgDecodedEnum.Start_Time, 0);

                    if (qIMsg_Start_time != null)
                    {
                        // The first ADT packet is looked up across the whole capture rather than
                        // only inside the chosen phase.
                        QIMsg qIMsg_ADT = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_1_Odd);

                        if (qIMsg_ADT != null)
                        {
                            // Open interval around the start time: for a start of 20.0, a packet
                            // at 23.0 passes, but one at 21.0 or 25.0 exactly fails.
                            if (qIMsg_ADT.dStartTime < qIMsg_Start_time.dStartTime + 5 && qIMsg_ADT.dStartTime > qIMsg_Start_time.dStartTime + 1)
                                qITest_Validate_ADT_Packet_Send.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_Validate_ADT_Packet_Send.UpdateTestResult(TestResult.FAIL);
                            qITest_Validate_ADT_Packet_Send.UpdateTestDesc("ADT/1o packet is sent at " + StaticHelpers.FormatTime(qIMsg_ADT.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(qIMsg_Start_time.dStartTime + 1) + "~" + StaticHelpers.FormatTime(qIMsg_Start_time.dStartTime + 5) + " ]");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Validate_ADT_Packet_Send, qIMsg_ADT.GlobalPktIndex, qIMsg_ADT.dStartTime, qIMsg_ADT.dStopTime);
                            qITest.AddTest(qITest_Validate_ADT_Packet_Send, true);
                        }
                        else
                        {
                            qITest_Validate_ADT_Packet_Send.UpdateTestResult(TestResult.FAIL);
                            qITest_Validate_ADT_Packet_Send.UpdateTestDesc("Tester failed to send ADT/1o data packet.");
                            qITest.AddTest(qITest_Validate_ADT_Packet_Send, true);
                        }

                        List<QIMsg> lstOfStartPhasePackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl_Phase_Start.qIMsgs, MsgType.Auxiliary_Data_Transport_1_Odd);

                        // Five or more ADT packets in the phase are needed. Fewer gives a single
                        // FAIL under number 3 and skips both response checks.
                        if (lstOfStartPhasePackets.Count >= 5)
                        {
                            // Pairs 0-1 through 3-4 are timed, four comparisons in all, recorded
                            // into the ADT packet sub-result. The i != 4 test avoids reading index
                            // 5 when exactly five packets exist. Every pass still makes its own
                            // response sub-result.
                            for (int i = 0; i < 5; i++)
                            {
                                if(i != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(qITest_Validate_ADT_Packet_Send, lstOfStartPhasePackets[i], lstOfStartPhasePackets[i + 1], 3, false, 2, false);
                                //validate responses
                                qITest_Validate_Resp_Timing = new QITestResult(string.Format("{0} : Verify Response of ADT/1o packet", testCase.TestDetailsfromSpecVersion._testID), 3);

                                QIMsg qIMsg_GetQImessageResponse = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl_Phase_Start.qIMsgs, lstOfStartPhasePackets[i]);

                                if (qIMsg_GetQImessageResponse != null)
                                {
                                    // ATR_af7f and ATR_af59 pass. Another response type gives a
                                    // Warning, and no response at all gives a FAIL.
                                    if (qIMsg_GetQImessageResponse?.msgType == MsgType.ATR_af7f || qIMsg_GetQImessageResponse?.msgType == MsgType.ATR_af59)
                                        qITest_Validate_Resp_Timing.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITest_Validate_Resp_Timing.UpdateTestResult(TestResult.Warning);

                                    qITest_Validate_Resp_Timing.UpdateTestDesc("Response generated for ADT/1o data packet is " + qIMsg_GetQImessageResponse.msgType.ToString() + " at " + StaticHelpers.FormatTime(qIMsg_GetQImessageResponse.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Validate_Resp_Timing, qIMsg_GetQImessageResponse.GlobalPktIndex, qIMsg_GetQImessageResponse.dStartTime, qIMsg_GetQImessageResponse.dStopTime);
                                }
                                else
                                {
                                    qITest_Validate_Resp_Timing.UpdateTestResult(TestResult.FAIL);
                                    qITest_Validate_Resp_Timing.UpdateTestDesc("No response is generated for ADT/1o data packet at " + StaticHelpers.FormatTime(lstOfStartPhasePackets[i].dStartTime));
                                }

                                qITest.AddTest(qITest_Validate_Resp_Timing, true);


                            }
                            //validate 5 responses before 60 sec
                            List<QIMsg> lstOfRespPackets = new List<QIMsg>();
                            // All ADT packets in the phase are walked here, with responses looked
                            // up in the full capture. Packets with no response are skipped, so a
                            // response's index may differ from its packet's index.
                            foreach (QIMsg item in lstOfStartPhasePackets)
                            {
                                QIMsg GetQImessageResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item);
                                if (GetQImessageResponse != null)
                                    lstOfRespPackets.Add(GetQImessageResponse);
                            }

                            if (lstOfRespPackets.Count >= 5)
                            {
                                // Compares the fifth collected response with the first. A spread
                                // of 45.2, for example 5.0 to 50.2, adds nothing, while 60 or more
                                // adds a FAIL.
                                if (lstOfRespPackets[4].dStartTime - lstOfRespPackets[0].dStartTime < 60)
                                {
                                }
                                else
                                {
                                    qITest_Validate_5_Resp_ADT_1e.UpdateTestDesc("5 responses not received within 60 sec");
                                    qITest_Validate_5_Resp_ADT_1e.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qITest_Validate_5_Resp_ADT_1e, true);
                                }
                            }
                            else
                            {
                                // Fewer than five responses gives the same FAIL message as an
                                // over-long spread.
                                qITest_Validate_5_Resp_ADT_1e.UpdateTestDesc("5 responses not received within 60 sec");
                                qITest_Validate_5_Resp_ADT_1e.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITest_Validate_5_Resp_ADT_1e, true);
                            }
                        }
                        else
                        {
                            qITest_Validate_Resp_Timing = new QITestResult(string.Format("{0} : Verify Response of ADT/1o packet", testCase.TestDetailsfromSpecVersion._testID), 3);
                            qITest_Validate_Resp_Timing.UpdateTestResult(TestResult.FAIL);
                            qITest_Validate_Resp_Timing.UpdateTestDesc("Tester unable to send atleast 5 ADT/1o packets");
                            qITest.AddTest(qITest_Validate_Resp_Timing, true);
                        }
                    }
                    else
                    {
                        // A missing start-time message fails the packet sub-result and skips all
                        // later checks.
                        qITest_Validate_ADT_Packet_Send.UpdateTestResult(TestResult.FAIL);
                        qITest_Validate_ADT_Packet_Send.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(qITest_Validate_ADT_Packet_Send, true);
                    }
                }
                else
                {
                    qITest_Validate_ADT_Phase_Start.UpdateTestResult(TestResult.FAIL);
                    qITest_Validate_ADT_Phase_Start.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/1o packets.");
                    qITest.AddTest(qITest_Validate_ADT_Phase_Start, true);
                }


            }
            catch (Exception ex)
            {
                // The exception is written to the debug log with the test id, after which the
                // method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogAlways, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return blnTestPassStatus;
        }
        #endregion
        #region Status Msgs
        /// <summary>
        /// Creates the two status elements that ExecuteTestcase waits for: Comp_ID_Packet numbered
        /// 1, then the odd ADT packet numbered 2. Each has a text for when it was seen and one for
        /// when it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            var stmatCom = new StatusMessageElement(MsgType.Comp_ID_Packet, false, 1);
            stmatCom.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stmatCom.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsgs.Add(stmatCom);

            var stmatADTPckt = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_1_Odd, false, 2);
            stmatADTPckt.strReceivedExpData = "Tester sent ADT/1o data packet.";
            stmatADTPckt.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";
            lstStatusMsgs.Add(stmatADTPckt);
            return new StatusMessage(lstStatusMsgs, 2);

        }
        #endregion
    }
}
