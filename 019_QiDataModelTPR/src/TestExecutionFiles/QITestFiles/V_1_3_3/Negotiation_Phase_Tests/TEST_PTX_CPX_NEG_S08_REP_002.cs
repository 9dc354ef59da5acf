/*
 * Runs one capture session in which the tester is given a QiRep payload and the operator places
 * the coil, then grades the captured traffic. ExecuteTestcase must run first. It starts the
 * service, injects the payload, waits for traffic and stores one validation helper in
 * qIvalidationhelpers. ValidateTest reads only the first helper and hands it to ValidateSubTest.
 * That method records up to three numbered sub-results: the negotiation phase was found, the
 * expected QiRep follows a QiRep whose command byte is 2, and the response to that packet.
 * AddStatusMsgs tells the wait loop which packet to watch for and what to show the operator.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_REP_002 : TCExecutionAbstract
    {
        #region TCAbstract
        public override bool ExecuteTestcase()
        {
            bool TcResult = false;
            // Start_Service opens the session. Stop_Service below sits outside the selection
            // check, so every start is matched by a stop even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 0xdf);
            // Only a selected test injects packets and records a helper. When it is skipped,
            // qIvalidationhelpers stays empty and ValidateTest reports FAIL with the capture
            // message.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> input = new List<byte>();
                // The enum-encoded bytes come first and the two appended bytes follow.
                // ValidateSubTest later expects a QiRep with command byte 0x05 whose
                // CRITERIA_FOR_POS_RPT element decodes to 0x00, the same two values added here.
                input = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CriteriaforPositionReport, -1);
                input.Add(0x05);
                input.Add(0x00);
                // The payload built above is passed together with QISpecVersion.v1_3_3. Every
                // argument is positional, so their order must be kept.
                ObjComm.StartTestCase_V_1_3(21, CoilType.Primary, SectionID.XFSTU, false, true, input, false, -1, true, 0, false, false, -1, QISpecVersion.v1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.ShowTextDialog, CoilType.None, true, true, false);
                // The operator is asked to position the secondary only after the text dialog. The
                // wait that follows depends on the coil being in place.
                ObjComm.Pol_UserInteractions(TestAction.PositionSecondary, CoilType.Primary, true, true, false);
                // AddStatusMsgs supplies the expected QiRep and the operator prompts used while
                // the wait runs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The collected messages are wrapped with the compliance subtest and the primary
                // coil. Only this first entry is validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._Level0_SupportTest_5_2_536, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return TcResult;
        }

        /// <summary>
        /// Grades the stored capture. After the sub-results have been added to the test result
        /// object, its own TestResult is written back through UpdateTestResult. With no helper, the
        /// test fails with a capture description.
        /// </summary>
        public override bool ValidateTest()
        {
            bool TcResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                TcResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return TcResult;
        }

        /// <summary>
        /// Fills qITest with sub-results in order and returns Success. Success keeps its initial
        /// false in every path shown. Any exception is caught and logged, and sub-results already
        /// added stay in qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Success = false;
            try
            {
                // The three results carry the second constructor arguments 1, 2 and 3, and they
                // are added to qITest in that order when reached.
                QITestResult TestCondition = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult QiRepMsgInsertCondition = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/rep packet", 2);
                QITestResult QiRepMsgResponseCondition = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/rep packet", 3);
                // Searches the helper's phase data for the negotiation phase holding a QiRep with
                // the CRITERIA_FOR_POS_RPT element. A null result sends control to the branch that
                // reports only sub-result 1, as FAIL.
                QIPhaseControl negoPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.QiRep, 0, MsgDecodedEnum.CRITERIA_FOR_POS_RPT, false);

                if (negoPhase != null)
                {
                    TestCondition.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TestCondition, true);
                    QIMsg SrqRepMsg = null;
                    // Looks for the QiRep whose command byte decodes to 2 within the phase's own
                    // messages. The packet under test must come directly after it.
                    QIMsg RepMsg = ObjComm.objhelper.GetExpectedQIMessage(negoPhase.qIMsgs, MsgType.QiRep, MsgDecodedEnum.CommandByte, 2);
                    if (RepMsg != null)
                    {
                        // Takes the message directly after RepMsg. It must be a QiRep for the
                        // insert check to go further. Otherwise the else branch names the type
                        // that was found, or "no packet" when it is null.
                        QIMsg nextimmMsg = ObjComm.objhelper.GetImmediateQImsg(negoPhase.qIMsgs, RepMsg, true, MsgDecodedEnum.CommandByte);
                        if (nextimmMsg != null && nextimmMsg.msgType == MsgType.QiRep)
                        {
                            QIMsgElement repnextimmdata = ObjComm.objhelper.GetQIdecodedElement(nextimmMsg.iMsgElements, MsgDecodedEnum.CommandByte);
                            // Example: a following QiRep with command byte 0x05 becomes SrqRepMsg.
                            // Any other value leaves SrqRepMsg null, so sub-result 3 reports that
                            // the tester could not send the packet.
                            if(repnextimmdata.DecodedVal== 0x05)
                            {
                                SrqRepMsg = nextimmMsg;
                                QIMsgElement Repdata = ObjComm.objhelper.GetQIdecodedElement(SrqRepMsg.iMsgElements, MsgDecodedEnum.CRITERIA_FOR_POS_RPT);
                                // A criteria element that decodes to 0x00 passes. Any other value
                                // fails, and the description states the expected 0.
                                if (Repdata.DecodedVal == 0x00)
                                {
                                    QiRepMsgInsertCondition.UpdateTestResult(TestResult.PASS);
                                    QiRepMsgInsertCondition.UpdateTestDesc("Tester sent SRQ/rep" 
                                        + " reping value is " + Repdata.DecodedVal.ToString() + " observed at " + SrqRepMsg.dStartTime.FormatTime(Units.MILLI));
                                }
                                else
                                {
                                    QiRepMsgInsertCondition.UpdateTestResult(TestResult.FAIL);
                                    QiRepMsgInsertCondition.UpdateTestDesc("Tester unable to set SRQ/rep" 
                                        + " reping value as 0" + " ,at " + SrqRepMsg.dStartTime.FormatTime(Units.MILLI));
                                }
                                QiRepMsgInsertCondition.UpdateTestDesc("Tester sent SRQ/rep" 
                                    + " data packet at " + SrqRepMsg.dStartTime.FormatTime(Units.MILLI));
                                // Attaches the packet's global index and its start and stop times
                                // to the sub-result.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QiRepMsgInsertCondition, SrqRepMsg.GlobalPktIndex, SrqRepMsg.dStartTime, SrqRepMsg.dStopTime);
                                QiRepMsgInsertCondition.UpdateTestResult(TestResult.PASS);
                                QiRepMsgInsertCondition.UpdateTestDesc("SRQ/rep is sent next immediate to SRQ/rpr packet");                                
                            }
                            else
                            {
                                QiRepMsgInsertCondition.UpdateTestResult(TestResult.FAIL);
                                QiRepMsgInsertCondition.UpdateTestDesc("SRQ/rep is not sent next immediate to SRQ/rpr packet");
                            }

                        }
                        else
                        {
                            QiRepMsgInsertCondition.UpdateTestResult(TestResult.FAIL);
                            QiRepMsgInsertCondition.UpdateTestDesc("Tester sent "+ (nextimmMsg != null ? nextimmMsg.msgType.ToString() : "no packet") + " as next immediate to SRQ/rpr packet");
                        }
                        // Sub-result 2 is added on every path inside this branch before the
                        // response is checked.
                        qITest.AddTest(QiRepMsgInsertCondition, true);
                        if (SrqRepMsg != null)
                        {
                            // The response is searched for in the helper's full message list, not
                            // only in the negotiation phase's messages.
                            QIMsg SrqRepMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SrqRepMsg, MsgDecodedEnum.CriteriaforPositionReport);
                            if (SrqRepMsgResponse != null)
                            {
                                // QiNak passes. NoResponse, Unknown and QiAck become NotAvailable.
                                // Any other type keeps the status the result was constructed with,
                                // and only the description and timing are recorded.
                                if (SrqRepMsgResponse.msgType == MsgType.QiNak)
                                {
                                    QiRepMsgResponseCondition.UpdateTestResult(TestResult.PASS);
                                }
                                else if (SrqRepMsgResponse.msgType == MsgType.NoResponse || SrqRepMsgResponse.msgType == MsgType.Unknown || SrqRepMsgResponse.msgType == MsgType.QiAck)
                                {
                                    QiRepMsgResponseCondition.UpdateTestResult(TestResult.NotAvailable);
                                }
                                QiRepMsgResponseCondition.UpdateTestDesc("Response for SRQ/rep packet is " + SrqRepMsgResponse.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QiRepMsgResponseCondition, SrqRepMsgResponse.GlobalPktIndex, SrqRepMsgResponse.dStartTime, SrqRepMsgResponse.dStopTime);
                            }
                            else
                            {
                                // A null response fails sub-result 3 and asks for the setup to be
                                // verified.
                                QiRepMsgResponseCondition.UpdateTestResult(TestResult.FAIL);
                                QiRepMsgResponseCondition.UpdateTestDesc("No response was generated for SRQ/rep packet, verify the setup and rerun");
                            }

                        }
                        else
                        {
                            QiRepMsgResponseCondition.UpdateTestDesc("Tester unable to send SRQ/rep packet" 
                                + " ,Verify the setup and rerun");
                            QiRepMsgResponseCondition.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(QiRepMsgResponseCondition, true);
                    }
                    else
                    {
                        // Without the command-byte-2 QiRep, only sub-result 2 is added, as FAIL,
                        // and sub-result 3 is never reported.
                        QiRepMsgInsertCondition.UpdateTestDesc("Tester unable to send Specific request packet," 
                            + "Verify the set up and rerun");
                        QiRepMsgInsertCondition.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(QiRepMsgInsertCondition, true);
                    }
                }
                else
                {
                    TestCondition.UpdateTestDesc("Could not find SRQ/rep packet");
                    TestCondition.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(TestCondition, true);
                }
            }
            catch (Exception e)
            {
                // The exception is only logged. The overall result keeps whatever the sub-results
                // added before the throw have set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            return Success;
        }

        /// <summary>
        /// Builds the wait condition from one element expecting a QiRep decoded with
        /// CriteriaforPositionReport. It also sets the operator texts for the packet being seen and
        /// not yet seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smlist = new List<StatusMessageElement>();
            StatusMessageElement SrqRepMsgstatus = new StatusMessageElement(MsgType.QiRep, false, 1, MsgDecodedEnum.CriteriaforPositionReport);
            SrqRepMsgstatus.strReceivedExpData = "Tester sent SRQ/Rep data packet.";
            SrqRepMsgstatus.strNotreceivedExpData = "Tester yet to send SRQ/Rep data packet, please adjust the coil!";
            smlist.Add(SrqRepMsgstatus);
            return new StatusMessage(smlist, 1);
        }
        #endregion
    }
}
