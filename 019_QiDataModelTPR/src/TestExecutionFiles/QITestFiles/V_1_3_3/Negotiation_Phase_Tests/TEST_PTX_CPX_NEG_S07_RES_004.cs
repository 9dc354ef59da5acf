/*
 * Runs one negotiation-phase case in which the tester sends a FOD packet right after a specific
 * request, then checks how the BSUT answers it. ExecuteTestcase starts the service. Only when the
 * case is selected does it build a decode byte list, start the run, prompt for power and coil,
 * wait on the status entry from AddStatusMsgs and store the captured messages as a
 * QIvalidationhelper. ValidateTest needs that helper and passes the first one to ValidateSubTest.
 * ValidateSubTest adds up to three sub-results in order: phase entered, FOD packet seen, response
 * judged.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Management.Instrumentation;
using System.Security.Policy;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Nothing is passed between ExecuteTestcase and ValidateTest except the qIvalidationhelpers
    /// list, so ExecuteTestcase has to run first.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_RES_004 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service bracket the run with the same TestId string. When the
        /// case is not selected, no helper is added, and ValidateTest later reports the case as
        /// NOT_EXECUTED.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testexecution = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                List<byte> decode = new List<byte>();
                // The list comes from the FOD_Power3_POINT3 enum entry, and the two bytes appended
                // next extend it. The 57 reappears in validation: as 0x39 (which is 57) in the
                // phase lookup and as the last argument to VerifyFODPacket.
                decode = ObjComm.EnumDecodeV_1_3(enumvar: AdditionalTestcasesEnum_V_1_3.FOD_Power3_POINT3);
                decode.Add(0xFF);
                decode.Add(57);
                // The run is started on the Mid_Power_Coil in the Negotiation_Phase section, with
                // the whole decode list, before any user prompt is issued.
                ObjComm.StartTestCase_V_1_3(6, coilType: CoilType.Mid_Power_Coil, SectionID.Negotiation_Phase, false, true, decode, SpecVer: QISpecVersion.TPP);
                // The power source is requested first, naming the baseline coil type; the second
                // prompt names the Mid_Power_Coil the run was started with.
                ObjComm.Pol_UserInteractions(TestAction.CONNECT_SYSTEM_POWER_SOURCE, CoilType.Baseline_Power_Profile_Coil);
                ObjComm.Pol_UserInteractions(TestAction.CONNECT_COIL_FOR_APPLICABLE_POWER_PROFILE, CoilType.Mid_Power_Coil);
                // Blocks on the single status entry from AddStatusMsgs, counted from the current
                // iFWmsupdateCount, so messages are read only after it returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The helper is tagged with the same coil type used to start the run; ValidateTest
                // reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), coil: CoilType.Mid_Power_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return testexecution;
        }

 
        /// <summary>
        /// With no captured helper, ValidateSubTest is skipped and the top-level result becomes
        /// NOT_EXECUTED with a setup hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isvalidate = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isvalidate = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the TestResult the object holds after ValidateSubTest has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isvalidate;
        }
        /// <summary>
        /// Each sub-result depends on the one before it. Without the expected phase, only result 1
        /// is added; without the anchor request, results 1 and 2 are added; otherwise all three are
        /// added. An exception is written to the debug logger and the method returns normally,
        /// keeping any sub-results already added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Istestcasevalidate = false;
            try
            {
                QITestResult testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packet", 2);
                QITestResult testResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of FOD packet", 3);
                // Looks for a negotiation phase containing a FOD_Status packet with 0x39 under
                // MOD_DEPTH_DEC; null means that phase or packet was not found.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, msgType: MsgType.FOD_Status, 0x39, MsgDecodedEnum.MOD_DEPTH_DEC, false);
                if (qIPhase != null)
                {
                    testResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testResult1, true);
                    // The anchor is a specific request whose MOD_FREQ_SELECT value is 2, searched
                    // only in the messages of the phase found above.
                    QIMsg lastmsgbeforeMinimumPower = ObjComm.objhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.Specific_Request, msgDecodedEnum: MsgDecodedEnum.MOD_FREQ_SELECT, ExpectedValue: 2);
                    QIMsg specificrequest = null;
                    if (lastmsgbeforeMinimumPower != null)
                    {
                        // Takes the message that follows the anchor. It counts only if it is a
                        // FOD_Status packet; any other type goes to the NOT_EXECUTED branch.
                        QIMsg immediatemsg = ObjComm.objhelper.GetImmediateQImsg(qIPhase.qIMsgs, lastmsgbeforeMinimumPower,true, msgDecodedEnum: MsgDecodedEnum.MOD_FREQ_SELECT);
                        if (immediatemsg != null && immediatemsg.msgType == MsgType.FOD_Status)
                        {
                            QIMsgElement srqarg0 = ObjComm.objhelper.GetQIdecodedElement(immediatemsg.iMsgElements, MsgDecodedEnum.FOD_MODE);
                            QIMsgElement srqarg1 = ObjComm.objhelper.GetQIdecodedElement(immediatemsg.iMsgElements, MsgDecodedEnum.FOD_VALUE);
                            // Both fields must match. For example, mode 3 with value 62 is handled
                            // like a missing packet: NOT_EXECUTED, and no request is kept for the
                            // response check.
                            if (srqarg0.DecodedVal == 3 && srqarg1.DecodedVal == 63)
                            {
                                specificrequest = immediatemsg;
                                testResult2.UpdateTestDesc("Tester sent FOD/3 data packet with payload as " + "0x" + srqarg0.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(immediatemsg.dStartTime));
                                testResult2.UpdateTestDesc("FOD/3 is sent next immediate to SRQ/rpr packet");
                                // For the packet itself, its start time is passed as both timing
                                // bounds.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testResult2, specificrequest.GlobalPktIndex, specificrequest.dStartTime, specificrequest.dStartTime);
                            }
                            else
                            {
                                testResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                                testResult2.UpdateTestDesc("FOD/3 is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            testResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testResult2.UpdateTestDesc("FOD/3 is not sent next immediate to SRQ/rpr packet");
                        }
                        // Result 2 is added whether or not the packet matched, so result 3 always
                        // follows it in the report.
                        qITest.AddTest(testResult2, true);
                        if (specificrequest != null)
                        {
                            // 63 and 3 repeat the field check above; 57 is the byte appended in
                            // ExecuteTestcase.
                            ObjComm.objhelper.VerifyFODPacket(testResult2, specificrequest, 63, 3, 57);
                            // The response is searched in the helper's message list, not in the
                            // phase's list used to find the packet.
                            QIMsg FODresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specificrequest, MsgDecodedEnum.RESPONDED_IN_MS);
                            if (FODresponse != null)
                            {
                                // In this case ACK passes and PT, NAK or FT fail. Any other type
                                // leaves the result as it was and is only written into the
                                // description.
                                if (FODresponse.msgType == MsgType.RESPONSE_ACK)
                                    testResult3.UpdateTestResult(TestResult.PASS);
                                else if (FODresponse.msgType == MsgType.RESPONSE_PT||FODresponse.msgType==MsgType.RESPONSE_NAK || FODresponse.msgType == MsgType.RESPONSE_FT)
                                    testResult3.UpdateTestResult(TestResult.FAIL);
                                testResult3.UpdateTestDesc("Response for FOD packet is " + FODresponse.msgType.ToString());
                                // Unlike the packet, the response is mapped from its start time to
                                // its stop time.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testResult3, FODresponse.GlobalPktIndex, FODresponse.dStartTime, FODresponse.dStopTime);
                            }
                            else
                            {
                                testResult3.UpdateTestResult(TestResult.NOT_EXECUTED);
                                testResult3.UpdateTestDesc("No response was generated for FOD packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // Reached when the message after the anchor was missing or did not
                            // match, so no response is searched for.
                            testResult3.UpdateTestDesc("Tester unable to send FOD/3 packet ,Verify the setup and rerun");
                            testResult3.UpdateTestResult(TestResult.NOT_EXECUTED);
                        }
                        qITest.AddTest(testResult3, true);
                    }
                    else
                    {
                        // With no anchor request, result 3 is built but not added; only results 1
                        // and 2 reach the report.
                        testResult2.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        testResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest.AddTest(testResult2, true);
                    }
                }
                else
                {
                    testResult1.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packet,Verify the setup and rerun");
                    testResult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.AddTest(testResult1, true);
                }
            }
            catch (Exception ex)
            {
                // The exception text is appended to the test case enum name. Nothing is rethrown,
                // so the caller still receives the flag.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEBUG_MESSAGE, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return Istestcasevalidate;
        }
        /// <summary>
        /// Builds one expected-status entry: a FOD_Status packet tracked under RESPONDED_IN_MS,
        /// with texts for the received and not-yet-received states. ExecuteTestcase waits on this
        /// entry before collecting messages.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement Msg = new StatusMessageElement(MsgType.FOD_Status, false, 1, msgDecodedEnum: MsgDecodedEnum.RESPONDED_IN_MS);
            Msg.strReceivedExpData = "Tester sent FOD data packet.";
            Msg.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil!";
            statusMessages.Add(Msg);
            return new StatusMessage(statusMessages, 1);
        }
        #region NotImplemented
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
