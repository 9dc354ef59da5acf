/*
 * Drives and judges one compliance test on the A11 coil. ExecuteTestcase starts the service and
 * requests an extra test option as an encoded byte list. It then moves power from the LPT
 * controller supplies to A11, waits for the status messages listed in AddStatusMsgs and stores the
 * captured messages in a QIvalidationhelper. ValidateTest must run afterwards: it hands the first
 * stored helper to ValidateSubTest, which checks SRQ_Extd requests in a negotiation phase and
 * their response, then the RP/1 packets that follow and the response to each. Verdicts are
 * recorded as sub-results on the test's QITestResult, while the bool returns stay false.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ObjComm, testCase and qIvalidationhelpers are inherited from TCExecutionAbstract and carry
    /// the captured data from ExecuteTestcase to ValidateTest.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_RP1_004 : TCExecutionAbstract
    {
        #region Execution
        /// <summary>
        /// Returns false on every path; the pass or fail outcome is decided later by ValidateTest
        /// from the stored helper.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Perform Testcase Execution which involves various Actions  
            bool bStatus = false;

            // Invoke the Start_Service() method to begin the test 
            ObjComm.Start_Service(testCase.TestId);
            // When the test is not selected, no helper is added here, and ValidateTest takes its
            // Invalid branch unless the list already holds one.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Encode Additional Test Cases
                List<byte> TClist = new List<byte>();
                // The encoded option bytes are followed by two appended values, and the whole list
                // is passed to StartTestCase_V_1_3 as the additional test case payload.
                TClist = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Power_Transfer_Phase_optional_Communications_Negotiation_Phase_optional_Requests_RPReq_Post_Power_Transfer_Request_TX_options_Request_type, -1);
                TClist.Add(3);
                TClist.Add(24);
                ObjComm.StartTestCase_V_1_3(29, CoilType.A11, SectionID.QI_1_3_Sp6, true, true, TClist, false, -1, true);
                // The LPT supplies are disabled before the A11 supplies are enabled; A11 is also
                // the coil given to StartTestCase_V_1_3 and to the validation helper.
                ObjComm.Pol_UserInteractions(TestAction.DisableControllerPowerSupplies, CoilType.LPT);
                ObjComm.Pol_UserInteractions(TestAction.EnableControllerPowerSupplies, CoilType.A11);
                
                // Blocks until the status messages from AddStatusMsgs are seen or the two-minute
                // timing parameter runs out, so the snapshot taken next covers the expected
                // traffic.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                                
                // This helper is the one ValidateTest reads as qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, CoilType.A11));
            }
            // Invoke the Stop_Service() method to stop the test 
            ObjComm.Stop_Service(testCase.TestId);
            return bStatus;
        }
        #endregion

        #region Validation
        public override bool ValidateTest()
        {
            // Perform Testcase Validation which involves evaluation of specific Subtests 

            bool bStatus = false;

            //Validate for additional test case
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest attaches its sub-results to TestResultObject and returns false
                // on every path, so bStatus stays false.
                bStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult, as left by the added sub-results, back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored no helper, for example because the test was
                // not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bStatus;
        }
        /// <summary>
        /// Validate Sub Tests in the Test case
        /// </summary>
        /// <param name="qITest">QITestResult</param>
        /// <param name="qIvalidationhelper">QIValidationHelper</param>
        /// <returns>true or false if the validation got failed</returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            // Any exception from the helper lookups below is logged by the catch; sub-results
            // already added stay on qITest and the method still returns false.
            try
            {
                // Four sub-results are built up front, each with its own ModuleHelperTPR step
                // index; only those reached on the path taken are added to qITest.
                QITestResult powertransferphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify Power Transfer Phase", (int)ModuleHelperTPR.stepIndex.pwrtxsts);
                QITestResult RP1cnt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+ " : Verify RP/1 packets", (int)ModuleHelperTPR.stepIndex.RP1Cnt);
                QITestResult RP1res = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Responses of RP/1 packets", (int)ModuleHelperTPR.stepIndex.RP1Res);
                QITestResult InsertedPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet", (int)ModuleHelperTPR.stepIndex.Insertedpkt);
                //Verify Power Transfer phase is available
                QIPhaseControl PTxphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase,0, 4, MsgType.Invalid);
                // PTxphase comes from GetExpectedQIphase asked for Calibration_Phase with
                // arguments 0, 4 and MsgType.Invalid; when nothing matches, only the Invalid phase
                // sub-result is reported.
                if (PTxphase != null)
                {
                    powertransferphase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(powertransferphase);
                    // Searches back from PTxphase.index for the preceding Negotiation_phase; it
                    // reads qIvalidationhelpers[0], which is the helper ValidateTest passes in as
                    // qIvalidationhelper.
                    QIPhaseControl PreviousPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, PTxphase.index);
                    if (PreviousPhase != null)
                    {
                        // The two SRQ_Extd lookups use the same decoded field and differ only in
                        // the last argument, 2 then 3; the second runs only when the first is
                        // found, and only the second's request and response decide InsertedPacket.
                        QIMsg SRQfsk = ObjComm.objhelper.GetExpectedQIMessage(PreviousPhase.qIMsgs, MsgType.SRQ_Extd, MsgDecodedEnum.SRQ_Configuration_Block_Reserved_bytes_RP, 2);
                        if (SRQfsk != null)
                        {
                            QIMsg SRQrpr = ObjComm.objhelper.GetExpectedQIMessage(PreviousPhase.qIMsgs, MsgType.SRQ_Extd, MsgDecodedEnum.SRQ_Configuration_Block_Reserved_bytes_RP, 3);
                            if(SRQrpr != null)
                            {
                                // VerifySpecificRequest_V2_0 records its findings on
                                // InsertedPacket before the response check below sets the result
                                // and description.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(InsertedPacket, SRQrpr, 3,-1);
                                // The response is searched only among the negotiation phase's
                                // messages.
                                QIMsg msgresRP = ObjComm.objhelper.GetQImessageResponse(PreviousPhase.qIMsgs, SRQrpr, MsgDecodedEnum.Invalid);
                                if (msgresRP != null)
                                {
                                    // Only Res_ACK passes; any other response type makes the
                                    // inserted-packet check Invalid rather than FAIL.
                                    if ((MsgType)msgresRP.msgType == MsgType.Res_ACK)
                                        InsertedPacket.UpdateTestResult(TestResult.PASS);
                                    else
                                        InsertedPacket.UpdateTestResult(TestResult.Invalid);

                                    InsertedPacket.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", msgresRP.msgType, StaticHelpers.FormatTime(msgresRP.dStartTime, Units.milliSecond)));
                                }
                                else
                                {
                                    InsertedPacket.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    InsertedPacket.UpdateTestResult( TestResult.Invalid);
                                }
                                // InsertedPacket is added once on each branch that follows a found
                                // PTxphase.
                                qITest.AddTest(InsertedPacket);
                            }
                            else
                            {
                                InsertedPacket.UpdateTestResult(TestResult.Invalid);
                                InsertedPacket.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(InsertedPacket);
                            }
                                              
                        }
                        else
                        {
                            InsertedPacket.UpdateTestResult(TestResult.Invalid);
                            InsertedPacket.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(InsertedPacket);
                        }
                    }
                    else
                    {
                        InsertedPacket.UpdateTestResult(TestResult.Invalid);
                        InsertedPacket.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(InsertedPacket);
                    }

                    // RP/1 packets are the Reserved_0xFC31 packets inside PTxphase whose decoded
                    // RP_Type is 1; packets of other RP types are skipped.
                    List<QIMsg> temp = new List<QIMsg>();
                    List<QIMsg> ListSimilarPackets1_V_1_3 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTxphase.qIMsgs, MsgType.Reserved_0xFC31);
                    foreach (QIMsg qIMsg in ListSimilarPackets1_V_1_3)
                    {
                        QIMsgElement RPtype = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP_Type);
                        if (RPtype.DecodedVal == 0x01)
                            temp.Add(qIMsg);
                    }
                    // One packet is enough: three found gives PASS and "Tester sent 3 RP/1
                    // packets", while none gives Invalid and "Tester sent 0 RP/1 packets".
                    if (temp.Count >= 1)
                        RP1cnt.UpdateTestResult(TestResult.PASS);
                    else
                        RP1cnt.UpdateTestResult(TestResult.Invalid);
                    RP1cnt.UpdateTestDesc("Tester sent " + temp.Count.ToString() + " RP/1 packets");
                    // The guard keeps First() off an empty list, where it would throw
                    // InvalidOperationException; the first RP/1 packet's index and times are
                    // mapped onto RP1cnt.
                    if (temp.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(RP1cnt, temp.First().GlobalPktIndex, temp.First().dStartTime, temp.First().dStopTime);
                    qITest.AddTest(RP1cnt);
                    // Responses are checked only when the count check passed.
                    if (RP1cnt.TestResult == TestResult.PASS)
                    {
                        foreach (QIMsg msg in temp)
                        {
                            // The response is searched in all of the helper's captured messages,
                            // not just PTxphase.
                            QIMsg msgRes = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.Invalid);
                            // A fresh result per packet gives each RP/1 packet its own entry in
                            // qITest.
                            RP1res = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Responses of RP/1 packets", (int)ModuleHelperTPR.stepIndex.RP1Res);
                            if (msgRes != null)
                            {
                                // ACK or ACK_OR_NAK passes and ATN or ST fails; any other response
                                // type leaves the result as constructed, while the description and
                                // timing are still written.
                                if ((MsgType)msgRes.msgType == MsgType.Res_ACK || (MsgType)msgRes.msgType == MsgType.Res_ACK_OR_NAK)
                                    RP1res.UpdateTestResult(TestResult.PASS);
                                else
                                    if ((MsgType)msgRes.msgType == MsgType.Res_ATN || (MsgType)msgRes.msgType == MsgType.Res_ST)
                                    RP1res.UpdateTestResult(TestResult.FAIL);

                                RP1res.UpdateTestDesc("Response observed for RP/1 packet at " + StaticHelpers.FormatTime(msg.dStartTime, Units.milliSecond) + " is " + msgRes.msgType);

                                ModuleHelperTPR.Map_TestResult_Index_Timing(RP1res, msgRes.GlobalPktIndex, msgRes.dStartTime, msgRes.dStopTime);
                            }
                            else
                            {
                                RP1res.UpdateTestResult(TestResult.Invalid);
                                RP1res.UpdateTestDesc("No response observed for RP/1 packet at " + StaticHelpers.FormatTime(msg.dStartTime, Units.milliSecond));
                            }
                            qITest.AddTest(RP1res);
                        }
                    }
                }
                else
                {
                    powertransferphase.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase");
                    powertransferphase.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(powertransferphase);
                }              
            }
            catch (Exception ex)
            {
                // The exception text only goes to the debug log; the step that threw gets no
                // result in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return bStatus;
        }
        #endregion

        #region StatusMessage
        /// <summary>
        ///  AddStatusMSGs is used to add the list of status messages to be expected as a part of ExecuteTestcase
        /// </summary>
        /// <returns>StatusMessage object with list of status messages</returns>
        public StatusMessage AddStatusMsgs()
        {
            // Lists what waitforvalidMsgs waits for: a Specific_Request, then an SRQ_Extd. Each
            // element carries the text shown when it is received and when it is still missing.
            List<StatusMessageElement> statuselements = new List<StatusMessageElement>();
            StatusMessageElement SME = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.Invalid);

            SME.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            SME.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            statuselements.Add(SME);

            StatusMessageElement SME2 = new StatusMessageElement(MsgType.SRQ_Extd, false, 2, MsgDecodedEnum.Invalid);

            SME2.strReceivedExpData = "Tester sent SRQ data packet.";
            SME2.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            statuselements.Add(SME2);

            // The count passed matches the two elements added above.
            return new StatusMessage(statuselements, 2);
        }
        #endregion

        #region Constructor
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
