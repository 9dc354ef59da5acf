/*
 * Runs a Power Transfer phase test in which the tester sends ADT/4e
 * (Auxiliary_Data_Transport_4_Even) packets, then grades the captured traffic. ExecuteTestcase
 * builds the expected message bytes and starts the test. It then prompts the user to swap coil
 * TPR_5_1_1 for TPR_5_6_6, waits for CCC and ADT/4e using the prompts from AddStatusMsgs, and
 * stores the capture in the inherited qIvalidationhelpers list. ValidateTest reads only the first
 * stored capture and hands it to ValidateSubTest. That method attaches child results for the
 * phase, for the packet, and for four RP/0, CCC, ADT/4e sequences and the responses to them.
 * ExecuteTestcase must run first; otherwise the list is empty and the test is reported Incomplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_DTL_015 : TCExecutionAbstract
    {
        /// <summary>
        /// Filled by UpdatePayload for the ADT/4e type during ExecuteTestcase, and read only there
        /// to build the expected message list.
        /// </summary>
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Returns false on every path because bStatus is never changed. The capture reaches
        /// ValidateTest through qIvalidationhelpers, not through this return value.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bStatus = false;

            // The service is started before the selection check and stopped after it. An
            // unselected test therefore still starts and stops it but adds nothing to
            // qIvalidationhelpers.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_4_Even);

                // The expected list is the message type byte followed by the payload. For example,
                // type byte T and payload [p0, p1] give [T, p0, p1].
                List<byte> lstMessages2validate = new List<byte>() { (byte)MsgType.Auxiliary_Data_Transport_4_Even };
                lstMessages2validate.AddRange(payload);

                CoilType subtestcoiltype = CoilType.TPR_5_6_6;
                ObjComm.StartTestCase_V_1_3(3, subtestcoiltype, SectionID.Power_Transfer_Phase, true, true, lstMessages2validate);

                // The TPR_5_1_1 coil is removed before the TPR_5_6_6 coil is placed, and both
                // prompts come after StartTestCase_V_1_3 has been given the sub-test coil.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.TPR_5_1_1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, subtestcoiltype, true, true, false);

                // The wait is given the two-minute timing parameter and the CCC and ADT/4e status
                // prompts from AddStatusMsgs. The capture is read only after it returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // One helper is added per run, tagged Power_Transfer and TPR_5_6_6; ValidateTest
                // reads only the entry at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Power_Transfer, subtestcoiltype));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bStatus;
        }

        /// <summary>
        /// Returns whatever ValidateSubTest returns. The overall result is whatever the child
        /// results leave in TestResultObject, which is then written back through UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool erroroccured = false;

            // An empty list, as an unselected run leaves it, marks the whole test Incomplete with
            // a re-run hint instead of validating.
            if (qIvalidationhelpers.Count > 0)
            {
                erroroccured = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Complete Data is not available to validate
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return erroroccured;

        }
        /// <summary>
        /// Fills qITest with child results in a fixed order: phase, ADT/4e packet, then a sequence
        /// result and a response result for each of four passes. A missing phase or packet stops
        /// further children, so on the normal paths qITest gets 1, 2 or 10 children.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool erroroccured = false;
            // The qITest3 and qITest4 built before the loop are replaced in each pass, so only the
            // per-pass objects are ever added to qITest.
            QITestResult qITest1, qITest2, qITest3, qITest4;
            try
            {
                qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4e Packet", 2);
                qITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                qITest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/4e Packet", 4);

                //Phase 1
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_4_Even,-1,MsgDecodedEnum.ABS_DATA_PACKET_SEQUENCE_NUMBER);
                // The first lookup only decides whether a Power Transfer phase exists with an
                // ADT/4e carrying a data packet sequence number. When it does, the phase actually
                // graded is the one GetMaxPhaseMsgs returns.
                if (qIPhase != null)
                {
                    qIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_4_Even);
                    qITest1.UpdateTestResult(TestResult.TR_PASS);
                    qITest.AddTest(qITest1);

                    // A null packet marks the packet result Incomplete and skips all four sequence
                    // passes.
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Auxiliary_Data_Transport_4_Even);


                    if (qIMsg != null)
                    {
                        qITest2.UpdateTestResult(TestResult.TR_PASS);
                        qITest2.UpdateTestDesc("Tester sent ADT/4e packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                        qITest.AddTest(qITest2);

                        {
                            // Expected order inside each sequence: RP_0, then CCC, then the ADT/4e
                            // packet.
                            List<MsgType> lstexpmsgs = new List<MsgType> { MsgType.RP_0, MsgType.CCC, MsgType.Auxiliary_Data_Transport_4_Even };
                            List<MsgType> lstextramsgs = null;
                            // Each pass i from 0 to 3 passes i to GetQImsgSequencefromList and
                            // labels its two results with nthDescription(i + 1). For example, pass
                            // i = 2 uses the description for 3.
                            for (int i = 0; i < 4; i++)
                            {
                                List<QIMsg> QIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(qIPhase.qIMsgs, lstexpmsgs, out lstextramsgs, i);

                                qITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                                qITest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/4e Packet", 4);

                                // Only an exact count of three proceeds. A null list makes the
                                // null-conditional comparison false, so a missing sequence lands
                                // in the else branch just like a short one.
                                if (QIMsgs?.Count == lstexpmsgs.Count)
                                {
                                    // When the first message is not RP_0, no receipt check runs,
                                    // and qITest3 keeps whatever result it was created with until
                                    // the extra-message check.
                                    if (QIMsgs[0].msgType == MsgType.RP_0)
                                    {
                                        QIMsgElement qiElement = ObjComm.objhelper.GetQIdecodedElement(QIMsgs[0].iMsgElements, MsgDecodedEnum.ABS_ENERGY_PACKET_COMPLETE_RECEIPT);

                                        // Timing is mapped to the RP/0 header here. The pass
                                        // branch below maps it again to the same first message of
                                        // the sequence.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, QIMsgs[0].GlobalPktIndex, QIMsgs[0].dStartTime, QIMsgs[0].dStopTime);


                                        // An RP/0 header with a non-zero complete-receipt value is
                                        // reported as Incomplete, and the extra-message check
                                        // below keeps that.
                                        if (qiElement.ParamValue == 0)
                                        {
                                            qITest3.UpdateTestResult(TestResult.TR_PASS);
                                            qITest3.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(QIMsgs.First().dStartTime, Units.SECONDS));

                                        }
                                        else
                                        {
                                            qITest3.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                            qITest3.UpdateTestDesc("Tester sent RP/" + qiElement.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(QIMsgs.First().dStartTime, Units.SECONDS));
                                        }
                                    }


                                    // A single extra message inside the sequence is tolerated; two
                                    // or more mark the sequence as not sent. A pass here does not
                                    // replace an Incomplete from the RP/0 check.
                                    if (lstextramsgs.Count > 1)
                                    {
                                        qITest3.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                        qITest3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4e");
                                    }
                                    else if (qITest3.TestResult != TestResult.TR_INCOMPLETE)
                                    {
                                        {
                                            qITest3.UpdateTestResult(TestResult.TR_PASS);
                                            qITest3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/4e at " + StaticHelpers.FormatTime(QIMsgs.First().dStartTime, Units.SECONDS));
                                            
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, QIMsgs.First().GlobalPktIndex, QIMsgs.First().dStartTime, QIMsgs.First().dStopTime);

                                        }
                                    }


                                    // The ADT/4e found inside the sequence is the one whose
                                    // response is looked up, matched through its data packet
                                    // sequence number element.
                                    QIMsg ADTMsgReponse = QIMsgs.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_4_Even);
                                    if (ADTMsgReponse!=null)
                                    {
                                        QIMsg qIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, ADTMsgReponse, MsgDecodedEnum.ABS_DATA_PACKET_SEQUENCE_NUMBER);

                                        if (qIMsgResponse != null)
                                        {
                                            // ARR or ACK passes and Data_Stream_Response or NCR
                                            // fails. Any other response type leaves qITest4 with
                                            // its starting result, while the description still
                                            // names that type.
                                            if (qIMsgResponse.msgType == MsgType.ARR || qIMsgResponse.msgType == MsgType.ACK)
                                                qITest4.UpdateTestResult(TestResult.TR_PASS);
                                            else if (qIMsgResponse.msgType == MsgType.Data_Stream_Response || qIMsgResponse.msgType == MsgType.NCR)
                                            {
                                                qITest4.UpdateTestResult(TestResult.TR_FAIL);
                                            }
                                            qITest4.UpdateTestDesc("BSUT generated " + qIMsgResponse.msgType.ToString() + " response for ADT/4e packet at" + StaticHelpers.FormatTime(qIMsgResponse.dStartTime, Units.SECONDS));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest4, qIMsgResponse.GlobalPktIndex, qIMsgResponse.dStartTime, qIMsgResponse.dStopTime);
                                        }
                                        else
                                        {
                                            // No matching response marks this pass's response
                                            // Incomplete, with the time taken from the ADT/4e that
                                            // was sent.
                                            qITest4.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                            qITest4.UpdateTestDesc("No Response is observed for ADT/4e packet at " + StaticHelpers.FormatTime(ADTMsgReponse.dStartTime, Units.SECONDS));
                                        }

                                       
                                    }

                                }
                                else
                                {
                                    // A missing or wrong-length sequence marks both results
                                    // Incomplete; qITest4 gets no description in this case.
                                    qITest3.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                    qITest3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4e for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                    qITest4.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                }

                                // Both results are added on every pass whatever their outcome, so
                                // the loop adds eight children.
                                qITest.AddTest(qITest3);
                                qITest.AddTest(qITest4);

                            }

                        }
                    }
                    else
                    {
                        qITest2.UpdateTestResult(TestResult.TR_INCOMPLETE);
                        qITest2.UpdateTestDesc("Tester unable to send ADT/4e data packet.");
                        qITest.AddTest(qITest2);
                    }

                }
                else
                {
                    // Without a matching phase, only the phase result is added; the packet and
                    // sequence results are never created as children.
                    qITest1.UpdateTestResult(TestResult.TR_INCOMPLETE);
                    qITest1.UpdateTestDesc("Tester unable to send ADT/4e data packet.");
                    qITest.AddTest(qITest1);
                }

            }
            catch (Exception ex)
            {
                // Any exception is only logged. Children added before it stay in qITest, and the
                // method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return erroroccured;

        }


        /// <summary>
        /// Builds the wait prompts, with CCC given the number 1 and ADT/4e the number 2. Each is
        /// keyed on the data packet sequence number and carries the text shown when the message has
        /// and has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lStatusMessageElement = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.CCC, false, 1, MsgDecodedEnum.ABS_DATA_PACKET_SEQUENCE_NUMBER);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lStatusMessageElement.Add(statusMessageElement);

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Even, false, 2, MsgDecodedEnum.ABS_DATA_PACKET_SEQUENCE_NUMBER);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/4e data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/4e, please adjust the coil!";
            lStatusMessageElement.Add(statusMessageElement1);

            StatusMessage statusMsg = new StatusMessage(lStatusMessageElement, 2);
            return statusMsg;
        }
    }
}
