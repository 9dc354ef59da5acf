/*
 * Runs the Power Transfer phase test for ADT/4o (Auxiliary_Data_Transport_4_Odd) packets sent by
 * the tester, then grades what was captured. ExecuteTestcase starts the service, builds the
 * expected bytes from the ADT/4o type and its payload, sets up the test on coil TPR_5_6_6, and
 * prompts the user to replace TPR_5_1_1 with it. It then waits using AddStatusMsgs prompts and
 * saves the capture in qIvalidationhelpers. ValidateTest passes the first saved capture to
 * ValidateSubTest, which adds phase, packet, and four per-occurrence sequence and response
 * results. If ExecuteTestcase has not stored a capture, ValidateTest reports Incomplete instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_DTL_016 : TCExecutionAbstract
    {
        /// <summary>
        /// Set from UpdatePayload for the ADT/4o type inside ExecuteTestcase; it is only used
        /// there, appended after the type byte.
        /// </summary>
        List<byte> payload = new List<byte>();
        /// <summary>
        /// bStatus is never reassigned, so the return value is false on every path; results travel
        /// to ValidateTest through qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bStatus = false;

            // Start_Service and Stop_Service sit outside the selection check, so they run even
            // when the test is not selected and nothing is captured.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_4_Odd);

                // The type byte comes first, then the payload bytes. For example, a two-byte
                // payload [a, b] yields [type, a, b] for StartTestCase_V_1_3.
                List<byte> lstMessages2validate = new List<byte>() { (byte)MsgType.Auxiliary_Data_Transport_4_Odd };
                lstMessages2validate.AddRange(payload);

                CoilType subtestcoiltype = CoilType.TPR_5_6_6;
                ObjComm.StartTestCase_V_1_3(3, subtestcoiltype, SectionID.Power_Transfer_Phase, true, true, lstMessages2validate);

                // Removal of TPR_5_1_1 is prompted before placement of the sub-test coil, and both
                // follow the test start.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.TPR_5_1_1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, subtestcoiltype, true, true, false);

                // Called with the two-minute delay parameter and the CCC and ADT/4o prompts;
                // Getupdatedmsgs is read only after this call returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Each run appends one helper tagged Power_Transfer and TPR_5_6_6, and
                // ValidateTest grades only the one at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Power_Transfer, subtestcoiltype));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bStatus;
        }

        /// <summary>
        /// The return value comes straight from ValidateSubTest. TestResultObject's own result is
        /// set by its child results and then reapplied through UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool erroroccured = false;

            // With no stored capture, for example after an unselected run, the test is marked
            // Incomplete and nothing is validated.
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
        /// Adds child results in order: phase, ADT/4o packet, then a sequence and a response result
        /// for each of four passes. A missing phase leaves one child and a missing packet leaves
        /// two; the full path leaves ten.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            

            bool erroroccured = false;
            // The qITest3 and qITest4 created before the loop are overwritten in every pass and
            // never added themselves.
            QITestResult qITest1, qITest2, qITest3, qITest4;
            try
            {
                qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4o Packet", 2);
                qITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                qITest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/4o Packet", 4);

                QIPhaseControl qIPhase=ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_4_Odd,-1,MsgDecodedEnum.ABS_DATA_PACKET_SEQUENCE_NUMBER);
                // The existence check looks for an ADT/4o with a data packet sequence number in a
                // Power Transfer phase. If one is found, the phase used from here on is the one
                // returned by GetMaxPhaseMsgs, not the first lookup's result.
                if (qIPhase != null)
                {
                    qIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_4_Odd);
                    qITest1.UpdateTestResult(TestResult.TR_PASS);
                    qITest.AddTest(qITest1);

                    // If no ADT/4o packet is found in that phase, the packet result is Incomplete
                    // and the four-pass loop never runs.
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Auxiliary_Data_Transport_4_Odd);


                    if (qIMsg != null)
                    {
                        qITest2.UpdateTestResult(TestResult.TR_PASS);
                        qITest2.UpdateTestDesc("Tester sent ADT/4o packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                        qITest.AddTest(qITest2);

                        {
                            // Each sequence must read RP_0, CCC, ADT/4o in this order.
                            List<MsgType> lstexpmsgs = new List<MsgType> { MsgType.RP_0, MsgType.CCC, MsgType.Auxiliary_Data_Transport_4_Odd };
                            List<MsgType> lstextramsgs = null;
                            // Pass i, from 0 to 3, is given to GetQImsgSequencefromList, and its
                            // results are labelled with nthDescription(i + 1); for example, i = 0
                            // uses the description for 1.
                            for (int i = 0; i < 4; i++)
                            {
                                List<QIMsg> QIMsgs=ObjComm.objhelper.GetQImsgSequencefromList(qIPhase.qIMsgs, lstexpmsgs, out lstextramsgs, i);

                                qITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                                qITest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/4o Packet", 4);

                                // A null list compares unequal through the null-conditional, so it
                                // is treated like a sequence without exactly three messages and
                                // falls to the else branch.
                                if (QIMsgs?.Count == lstexpmsgs.Count)
                                {
                                    // The receipt check runs only for an RP_0 header; otherwise
                                    // qITest3 reaches the extra-message check with its initial
                                    // result.
                                    if (QIMsgs[0].msgType == MsgType.RP_0)
                                    {
                                        QIMsgElement qiElement = ObjComm.objhelper.GetQIdecodedElement(QIMsgs[0].iMsgElements, MsgDecodedEnum.ABS_ENERGY_PACKET_COMPLETE_RECEIPT);

                                        // Timing is mapped to the RP/0 message here, and again to
                                        // the same message if the pass branch below is taken.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, QIMsgs[0].GlobalPktIndex, QIMsgs[0].dStartTime, QIMsgs[0].dStopTime);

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


                                    // Up to one extra message between the expected ones is
                                    // accepted. A pass here does not replace an Incomplete from
                                    // the RP/0 receipt check above.
                                    if (lstextramsgs.Count > 1)
                                    {
                                        qITest3.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                        qITest3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4o");
                                    }
                                    else if (qITest3.TestResult != TestResult.TR_INCOMPLETE)
                                    {
                                        
                                        qITest3.UpdateTestResult(TestResult.TR_PASS);

                                           qITest3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/4o at " + StaticHelpers.FormatTime(QIMsgs.First().dStartTime, Units.SECONDS));
                                            
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, QIMsgs.First().GlobalPktIndex, QIMsgs.First().dStartTime, QIMsgs.First().dStopTime);


                                        
                                    }

                                    // The response is looked up for the ADT/4o inside this
                                    // sequence, matched on its data packet sequence number
                                    // element.
                                    QIMsg ADTMsgReponse = QIMsgs.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_4_Odd);
                                    if (ADTMsgReponse != null)
                                    {
                                        QIMsg qIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, ADTMsgReponse, MsgDecodedEnum.ABS_DATA_PACKET_SEQUENCE_NUMBER);

                                        if (qIMsgResponse != null)
                                        {
                                            // ARR or ACK counts as a pass and Data_Stream_Response
                                            // or NCR as a fail. Any other type sets no result, but
                                            // its name still goes into the description.
                                            if (qIMsgResponse.msgType == MsgType.ARR || qIMsgResponse.msgType == MsgType.ACK)
                                                qITest4.UpdateTestResult(TestResult.TR_PASS);
                                            else if (qIMsgResponse.msgType == MsgType.Data_Stream_Response || qIMsgResponse.msgType == MsgType.NCR)
                                            {
                                                qITest4.UpdateTestResult(TestResult.TR_FAIL);
                                            }
                                            qITest4.UpdateTestDesc("BSUT generated " + qIMsgResponse.msgType.ToString() + " response for ADT/4o packet at" + StaticHelpers.FormatTime(qIMsgResponse.dStartTime, Units.SECONDS));

                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest4, qIMsgResponse.GlobalPktIndex, qIMsgResponse.dStartTime, qIMsgResponse.dStopTime);

                                        }
                                        else
                                        {
                                            // When no response is matched, this pass's response
                                            // result is Incomplete, timed from the ADT/4o packet
                                            // itself.
                                            qITest4.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                            qITest4.UpdateTestDesc("No Response is observed for ADT/4o packet at " + StaticHelpers.FormatTime(ADTMsgReponse.dStartTime, Units.SECONDS));
                                        }

                                    }

                                }
                                else
                                {
                                    // The sequence and response results are both Incomplete here,
                                    // and only the sequence result gets a description.
                                    qITest3.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                    qITest3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/4o for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                    qITest4.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                }

                                // Both results are added whatever their outcome, so the four
                                // passes always add eight children.
                                qITest.AddTest(qITest3);
                                qITest.AddTest(qITest4);

                            }

                        }
                    }
                    else
                    {
                        qITest2.UpdateTestResult(TestResult.TR_INCOMPLETE);
                        qITest2.UpdateTestDesc("Tester unable to send ADT/4o data packet.");
                        qITest.AddTest(qITest2);
                    }

                }
                else
                {
                    // With no matching phase, the phase result is the only child added.
                    qITest1.UpdateTestResult(TestResult.TR_INCOMPLETE);
                    qITest1.UpdateTestDesc("Tester unable to send ADT/4o data packet.");
                    qITest.AddTest(qITest1);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed; children already added remain in qITest,
                // and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Client, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return erroroccured;
        }

        

        /// <summary>
        /// Builds two wait prompts, CCC numbered 1 and ADT/4o numbered 2, each keyed on the data
        /// packet sequence number and holding texts for the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lStatusMessageElement = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.CCC, false, 1, MsgDecodedEnum.ABS_DATA_PACKET_SEQUENCE_NUMBER);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lStatusMessageElement.Add(statusMessageElement);

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Odd, false, 2, MsgDecodedEnum.ABS_DATA_PACKET_SEQUENCE_NUMBER);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/4o data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/4o, please adjust the coil!";
            lStatusMessageElement.Add(statusMessageElement1);

            StatusMessage statusMsg = new StatusMessage(lStatusMessageElement, 2);
            return statusMsg;
        }
    }
}
