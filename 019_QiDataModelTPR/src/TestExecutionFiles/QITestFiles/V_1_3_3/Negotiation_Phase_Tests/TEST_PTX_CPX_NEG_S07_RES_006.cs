/*
 * Runs a negotiation-phase case in which the tester sends an SRQ/gp specific request right after
 * an anchor specific request, and an FT reply from the BSUT is what passes. When the case is
 * selected, ExecuteTestcase builds a decode list from LOWEST_FREQ plus two bytes, starts the run
 * on the Mid_Power_Coil, prompts for power and coil, waits on AddStatusMsgs and stores the capture
 * in a QIvalidationhelper. The service is stopped afterwards in either case. ValidateTest passes
 * the first helper to ValidateSubTest, which adds phase, packet and response sub-results in that
 * order, stopping at the first missing step.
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
    /// Captured data reaches validation only through the qIvalidationhelpers list, which
    /// ExecuteTestcase fills.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_RES_006 : TCExecutionAbstract
    {
        /// <summary>
        /// If the case is not selected, only the service start and stop happen and no helper is
        /// stored.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testexecution = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
               
                List<byte> decode = new List<byte>();
                // The 0x01 appended after the LOWEST_FREQ entry is the value validation later
                // requires under MODULATION_FREQUENCY_SELECT.
                decode = ObjComm.EnumDecodeV_1_3(enumvar: AdditionalTestcasesEnum_V_1_3.LOWEST_FREQ);
                decode.Add(0x01);
                decode.Add(202);
                // The run is started on the Mid_Power_Coil with the full decode list before the
                // operator is prompted.
                ObjComm.StartTestCase_V_1_3(7, coilType: CoilType.Mid_Power_Coil, SectionID.Negotiation_Phase, false, true, decode, SpecVer: QISpecVersion.TPP);
                ObjComm.Pol_UserInteractions(TestAction.CONNECT_SYSTEM_POWER_SOURCE, CoilType.Baseline_Power_Profile_Coil);
                ObjComm.Pol_UserInteractions(TestAction.CONNECT_COIL_FOR_APPLICABLE_POWER_PROFILE, CoilType.Mid_Power_Coil);
                // Waits on the PING_FREQ status entry from AddStatusMsgs, counted from the current
                // iFWmsupdateCount, before messages are read.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The stored helper carries the Mid_Power_Coil tag; only the first helper is
                // validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), coil: CoilType.Mid_Power_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return testexecution;
        }

        /// <summary>
        /// No helper means no capture, so the top-level result is NOT_EXECUTED with a hint to check
        /// the setup.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isvalidate = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isvalidate = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result already held once the sub-tests have been added.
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
        /// Each step gates the next. A missing phase adds only result 1, a missing anchor adds
        /// results 1 and 2, and otherwise all three are added. A thrown exception goes to the debug
        /// logger and the method still returns.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Istestcasevalidate = false;
            try
            {
                QITestResult testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ packet", 2);
                QITestResult testResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ packet", 3);
                // The phase must contain a specific request with 0xA under PING_FREQ; 0xA is also
                // the last value passed to VerifySpecificRequest below.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, msgType: MsgType.Specific_Request, 0xA, MsgDecodedEnum.PING_FREQ, false);
                if (qIPhase != null)
                {
                    testResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testResult1, true);
                    QIMsg currentmessage = null;
                    QIMsg specificrequest = null;
                    // The anchor is the last specific request with MODULATION_FREQUENCY_SELECT in
                    // the phase's messages, searched with MaxPingDuration 2.
                    currentmessage =ObjComm.objhelper.GetExpectedLastQIMessage( qIPhase.qIMsgs, MsgType.Specific_Request, msgDecodedEnum: MsgDecodedEnum.MODULATION_FREQUENCY_SELECT, MaxPingDuration: 2);
                    if (currentmessage != null)
                    {
                        // The next message after the anchor must also be a specific request, or
                        // result 2 is NOT_EXECUTED.
                        QIMsg immediatemsg = ObjComm.objhelper.GetImmediateQImsg(qIPhase.qIMsgs, currentmessage, true, msgDecodedEnum: MsgDecodedEnum.MODULATION_FREQUENCY_SELECT);
                        if (immediatemsg != null && immediatemsg.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement srqargument = ObjComm.objhelper.GetQIdecodedElement(immediatemsg.iMsgElements, MsgDecodedEnum.MODULATION_FREQUENCY_SELECT);
                            // Only value 1 is accepted here. For example, 3 in this field would
                            // leave specificrequest null and skip the response check.
                            if (srqargument.DecodedVal==1)
                            {
                                specificrequest = immediatemsg;
                                // PASS is set before VerifySpecificRequest checks the request
                                // against 0x01, 3 and 0xA.
                                testResult2.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.VerifySpecificRequest(testResult2, specificrequest, 0x01, 3,0xA);
                                testResult2.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(specificrequest.dStartTime));
                                testResult2.UpdateTestDesc("SRQ/gp is sent next immediate to SRQ/rpr packet");
                                // The packet's start time is used as both timing bounds.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testResult2, specificrequest.GlobalPktIndex, specificrequest.dStartTime, specificrequest.dStartTime);
                            }
                            else
                            {
                                testResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                                testResult2.UpdateTestDesc("SRQ/gp is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            testResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testResult2.UpdateTestDesc("SRQ/gp is not sent next immediate to SRQ/rpr packet");
                        }
                        // Result 2 is added on both the match and no-match paths.
                        qITest.AddTest(testResult2, true);
                        if (specificrequest != null)
                        {
                            // The response is searched in the helper's message list, not the
                            // phase's.
                            QIMsg SRQresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specificrequest, MsgDecodedEnum.RESPONDED_IN_MS);
                            if (SRQresponse != null)
                            {
                                // FT passes; PT, NAK and ACK fail. Any other type leaves the
                                // result as it was and only adds a description.
                                if (SRQresponse.msgType == MsgType.RESPONSE_FT)
                                    testResult3.UpdateTestResult(TestResult.PASS);
                                else if (SRQresponse.msgType == MsgType.RESPONSE_PT || SRQresponse.msgType == MsgType.RESPONSE_NAK || SRQresponse.msgType == MsgType.RESPONSE_ACK)
                                    testResult3.UpdateTestResult(TestResult.FAIL);
                                testResult3.UpdateTestDesc("Response for SRQ/gp packet is " + SRQresponse.msgType.ToString());
                                // The response's start time is used for both timing bounds.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testResult3, SRQresponse.GlobalPktIndex, SRQresponse.dStartTime, SRQresponse.dStartTime);
                            }
                            else
                            {
                                testResult3.UpdateTestResult(TestResult.NOT_EXECUTED);
                                testResult3.UpdateTestDesc("No response was generated for SRQ/gp packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // No matching packet was kept, so no response is searched for and
                            // result 3 is NOT_EXECUTED.
                            testResult3.UpdateTestDesc("Tester unable to send SRQ/gp packet ,Verify the setup and rerun");
                            testResult3.UpdateTestResult(TestResult.NOT_EXECUTED);
                        }
                        qITest.AddTest(testResult3, true);
                    }
                    else
                    {
                        // With no anchor request, result 3 is not added.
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
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEBUG_MESSAGE, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return Istestcasevalidate;
        }
        /// <summary>
        /// One expected entry: a specific request tracked under PING_FREQ, with texts for the
        /// received and not-yet-received states used while ExecuteTestcase waits.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement Msg = new StatusMessageElement(MsgType.Specific_Request, false, 1, msgDecodedEnum: MsgDecodedEnum.PING_FREQ);
            Msg.strReceivedExpData = "Tester sent SRQ/GP data packet.";
            Msg.strNotreceivedExpData = "Tester yet to send SRQ/GP data packet, please adjust the coil!";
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
