/*
 * Runs a negotiation-phase case in which the tester sends an SRQ/fsk specific request right after
 * an anchor specific request, and an FT reply from the BSUT is what passes. ExecuteTestcase starts
 * the service. When the case is selected, it builds a decode list from LOWEST_FREQ plus two bytes,
 * starts the run on the Mid_Power_Coil, prompts for power and coil, waits on AddStatusMsgs and
 * keeps the captured messages in a QIvalidationhelper. ValidateTest hands the first helper to
 * ValidateSubTest, which adds up to three sub-results in order: phase, SRQ packet, response.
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
    /// ExecuteTestcase and ValidateTest share only the qIvalidationhelpers list, so validation has
    /// data only after a selected run.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_RES_005 : TCExecutionAbstract
    {
        /// <summary>
        /// Stop_Service runs after the selected branch whether or not the branch ran, using the
        /// same TestId string as Start_Service.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testexecution = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                List<byte> decode = new List<byte>();
                // The 0x03 appended after the LOWEST_FREQ entry is the value validation later
                // requires under MODULATION_FREQUENCY_SELECT and passes to VerifySpecificRequest.
                decode = ObjComm.EnumDecodeV_1_3(enumvar: AdditionalTestcasesEnum_V_1_3.LOWEST_FREQ);
                decode.Add(0x03);
                decode.Add(248);
                // The run starts with the decode list on the Mid_Power_Coil in the
                // Negotiation_Phase section, before the operator prompts.
                ObjComm.StartTestCase_V_1_3(7, coilType: CoilType.Mid_Power_Coil, SectionID.Negotiation_Phase, false, true, decode, SpecVer: QISpecVersion.TPP);
                ObjComm.Pol_UserInteractions(TestAction.CONNECT_SYSTEM_POWER_SOURCE, CoilType.Baseline_Power_Profile_Coil);
                ObjComm.Pol_UserInteractions(TestAction.CONNECT_COIL_FOR_APPLICABLE_POWER_PROFILE, CoilType.Mid_Power_Coil);
                // Waits on the FSK_Depth status entry from AddStatusMsgs, counted from the current
                // iFWmsupdateCount; messages are collected only after this returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest uses only the first helper in this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), coil: CoilType.Mid_Power_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return testexecution;
        }

        /// <summary>
        /// An empty helper list means nothing was captured, so the case is marked NOT_EXECUTED
        /// instead of being checked.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isvalidate = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isvalidate = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object already holds after the sub-tests are added.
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
        /// Result 1 is added alone when the phase is missing. Results 1 and 2 are added when no
        /// anchor request exists. All three are added otherwise. Exceptions are logged and
        /// swallowed, so sub-results added before the failure stay in place.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Istestcasevalidate = false;
            try
            {
                QITestResult testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ packet", 2);
                QITestResult testResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ packet", 3);
                // The phase must contain a specific request with value 0 under FSK_Polarity; null
                // stops validation at result 1.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, msgType: MsgType.Specific_Request, 0, MsgDecodedEnum.FSK_Polarity, false);
                if (qIPhase != null)
                {
                    testResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testResult1, true);
                    QIMsg currentmessage = null;
                    QIMsg specificrequest = null;
                    // The anchor is the last specific request carrying MODULATION_FREQUENCY_SELECT
                    // within the phase's messages, with MaxPingDuration set to 2.
                    currentmessage = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhase.qIMsgs, MsgType.Specific_Request, msgDecodedEnum: MsgDecodedEnum.MODULATION_FREQUENCY_SELECT, MaxPingDuration: 2) ;
                    if (currentmessage != null)
                    {
                        // The message right after the anchor must itself be a specific request;
                        // any other type, or none, gives NOT_EXECUTED.
                        QIMsg immediatemsg = ObjComm.objhelper.GetImmediateQImsg(qIPhase.qIMsgs, currentmessage, true, msgDecodedEnum: MsgDecodedEnum.MODULATION_FREQUENCY_SELECT);
                        if (immediatemsg != null && immediatemsg.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement srqargument = ObjComm.objhelper.GetQIdecodedElement(immediatemsg.iMsgElements, MsgDecodedEnum.MODULATION_FREQUENCY_SELECT);
                            // Only value 3 is accepted. For example, a following request carrying
                            // 1 leaves specificrequest null, and result 3 then reports that the
                            // tester could not send the packet.
                            if (srqargument.DecodedVal==3)
                            {
                                specificrequest = immediatemsg;
                                // Checks the request against 3 and 0x1F; the PASS set next follows
                                // this call.
                                ObjComm.objhelper.VerifySpecificRequest(testResult2, specificrequest, 3, 0x1F);
                                testResult2.UpdateTestResult(TestResult.PASS);
                                testResult2.UpdateTestDesc("Tester sent SRQ/fsk data packet at "+StaticHelpers.FormatTime(specificrequest.dStartTime));
                                testResult2.UpdateTestDesc("SRQ/fsk is sent next immediate to SRQ/rpr packet");
                                // The packet's start time is passed as both timing bounds.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testResult2, specificrequest.GlobalPktIndex, specificrequest.dStartTime, specificrequest.dStartTime);
                            }
                            else
                            {
                                testResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                                testResult2.UpdateTestDesc("SRQ/fsk is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            testResult2.UpdateTestResult(TestResult.NOT_EXECUTED);
                            testResult2.UpdateTestDesc("SRQ/fsk is not sent next immediate to SRQ/rpr packet");
                        }
                        // Result 2 is added on every path through the anchor branch, before the
                        // response is looked up.
                        qITest.AddTest(testResult2, true);
                        if (specificrequest != null)
                        {
                            // The response is looked up in the helper's message list rather than
                            // in the phase's list.
                            QIMsg SRQresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, specificrequest, MsgDecodedEnum.RESPONDED_IN_MS);
                            if (SRQresponse != null)
                            {
                                // Here FT passes, while ACK fails along with PT and NAK; this is
                                // the reverse of the FOD case, where ACK passes. Any other type
                                // keeps the earlier result and only adds a description.
                                if (SRQresponse.msgType == MsgType.RESPONSE_FT)
                                    testResult3.UpdateTestResult(TestResult.PASS);
                                else if (SRQresponse.msgType == MsgType.RESPONSE_PT || SRQresponse.msgType == MsgType.RESPONSE_NAK|| SRQresponse.msgType == MsgType.RESPONSE_ACK)
                                    testResult3.UpdateTestResult(TestResult.FAIL);
                                testResult3.UpdateTestDesc("Response for SRQ/fsk packet is " + SRQresponse.msgType.ToString());
                                // The response is mapped with its start time as both bounds.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testResult3, SRQresponse.GlobalPktIndex, SRQresponse.dStartTime, SRQresponse.dStartTime);
                            }
                            else
                            {
                                testResult3.UpdateTestResult(TestResult.NOT_EXECUTED);
                                testResult3.UpdateTestDesc("No response was generated for SRQ/fsk packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // Reached when the packet after the anchor was absent or carried the
                            // wrong value.
                            testResult3.UpdateTestDesc("Tester unable to send SRQ/fsk packet ,Verify the setup and rerun");
                            testResult3.UpdateTestResult(TestResult.NOT_EXECUTED);
                        }
                        qITest.AddTest(testResult3, true);
                    }
                    else
                    {
                        // Without an anchor request, result 3 is not added to the report.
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
            { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEBUG_MESSAGE, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString()); }
            return Istestcasevalidate;
        }
        /// <summary>
        /// One expected entry: a specific request tracked under FSK_Depth, with texts for the
        /// received and not-yet-received states used while ExecuteTestcase waits.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement Msg = new StatusMessageElement(MsgType.Specific_Request, false, 1, msgDecodedEnum: MsgDecodedEnum.FSK_Depth);
            Msg.strReceivedExpData = "Tester sent SRQ/FSK data packet.";
            Msg.strNotreceivedExpData = "Tester yet to send SRQ/FSK data packet, please adjust the coil!";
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
