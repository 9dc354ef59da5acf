/*
 * Checks how authentication request packets sent before calibration are answered, using the
 * QI_Test_205 coil. ExecuteTestcase starts the case, prompts for the PSU, waits for an
 * authentication request and stores the capture. ValidateSubTest locates a calibration phase
 * containing an RP_2 packet, then steps back to the identification and configuration phase before
 * it. There it keeps the requests with decoded auth type 0 and looks up a response to each by ID.
 * It grades each request's response pattern and the total number of responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using PacketModuleLib;

using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_SRQ_036 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool _retVal = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(19, CoilType.QI_Test_205, SectionID.Power_Transfer_Phase);//start test case
                ObjComm.Pol_UserInteractions(TestAction.RemoveTX);
                ObjComm.Pol_UserInteractions(TestAction.PlacePSU, CoilType.QI_Test_205);
                // Waits for the single authentication request element from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, 180/*3*60 2 Act time*/, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.QI_Test_205));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _retVal;
        }//public override bool ExecuteTestcase()
        public override bool ValidateTest()
        {
            bool _retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated; an empty list means nothing was captured,
                // and the case is marked NOT_EXECUTED.
                _retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _retVal;
        }//public override bool ValidateTest()
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _retVal = false;
            try
            {
                QITestResult qITestRP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP packet", 1);
                QITestResult qITestSRQ_enResponses = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en Responses", 2);
                QITestResult qITestPatternsofSRQ_en = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response patterns of SRQ/en packet", 3);

                // Looks for a calibration phase that contains an RP_2 packet. A null result goes
                // to the final else, which marks the RP step NOT_EXECUTED and adds no other step.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, 0, 0,
                    MsgType.RP_2);
                if (qIPhase != null)
                {
                    qITestRP.UpdateTestResult(TestResult.PASS);
                    // Reports the start time of the first RP_2 packet in that phase.
                    qITestRP.UpdateTestDesc("Tester sent RP data packet at " + StaticHelpers.FormatTime(qIPhase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.RP_2).dStartTime));
                    qITest.AddTest(qITestRP, true);

                    //Get previous Phase
                    QIPhaseControl qIPhase_Null_Message_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                        Phase_Type.Identification_And_Configuration_Phase, qIPhase.index);
                    if (qIPhase_Null_Message_Phase != null)
                    {
                        // Collects all authentication request packets in that earlier phase,
                        // before any filtering.
                        List<QIMsg> lsAllSRQ =
                            ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase_Null_Message_Phase.qIMsgs,
                            MsgType.RequestAuthenticationSignature);
                        List<QIMsg> lsSRQ = new List<QIMsg>();
                        List<QIMsg> lsSRQ_Responses = new List<QIMsg>();
                        for (int i = 0; i < lsAllSRQ.Count; i++)
                        {
                            // Only requests whose decoded auth type is 0 count as SRQ/en; all
                            // others are skipped and appear in neither list.
                            QIMsgElement qime = ObjComm.objhelper.GetQIdecodedElement(lsAllSRQ[i].iMsgElements,
                                MsgDecodedEnum._Auth_Type_Decoded);
                            if (qime.DecodedVal == 0)
                            {
                                lsSRQ.Add(lsAllSRQ[i]);
                                // The response is looked up in the same earlier phase and matched
                                // by decoded ID.
                                QIMsg SRQ_Response = ObjComm.objhelper.GetQImessageResponse(qIPhase_Null_Message_Phase.qIMsgs,
                                    lsAllSRQ[i], MsgDecodedEnum.ID);
                                if (SRQ_Response != null)
                                {
                                    lsSRQ_Responses.Add(SRQ_Response);
                                    // The pattern step's result, description and mapping are
                                    // updated again for each SRQ/en, in capture order.
                                    qITestPatternsofSRQ_en.UpdateTestDesc("Response observed for SRQ packet at " + StaticHelpers.FormatTime(lsAllSRQ[i].dStartTime) + " is " + SRQ_Response.msgType.ToString());
                                    // A NotDefinedResponse answer passes this request; any other
                                    // response type fails it.
                                    if (SRQ_Response?.msgType == MsgType.NotDefinedResponse)
                                        qITestPatternsofSRQ_en.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITestPatternsofSRQ_en.UpdateTestResult(TestResult.FAIL);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPatternsofSRQ_en, SRQ_Response.GlobalPktIndex, SRQ_Response.dStartTime, SRQ_Response.dStopTime);

                                }
                                else//n Data Packet
                                {
                                    // No response at all is also a PASS for the pattern step.
                                    qITestPatternsofSRQ_en.UpdateTestResult(TestResult.PASS);
                                    qITestPatternsofSRQ_en.UpdateTestDesc("No response is observed for SRQ/en data packet at " + StaticHelpers.FormatTime(lsAllSRQ[i].dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPatternsofSRQ_en, lsAllSRQ[i].GlobalPktIndex, lsAllSRQ[i].dStartTime, lsAllSRQ[i].dStopTime);
                                }
                            }
                        }
                        // Added even when no SRQ/en was found, in which case it received no
                        // per-request update.
                        qITest.AddTest(qITestPatternsofSRQ_en, true);

                        // At least two responses are needed: three SRQ/en packets with one
                        // response fail, while two responses pass.
                        if (lsSRQ_Responses.Count < 2)
                            qITestSRQ_enResponses.UpdateTestResult(TestResult.FAIL);
                        else
                            qITestSRQ_enResponses.UpdateTestResult(TestResult.PASS);

                        // A non-zero response count implies lsSRQ is non-empty, so First() has a
                        // packet; the mapping points at the first SRQ/en, not at a response.
                        if (lsSRQ_Responses.Count > 0)
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSRQ_enResponses, lsSRQ.First().GlobalPktIndex, lsSRQ.First().dStartTime, lsSRQ.First().dStopTime);

                        // The two descriptions give the sent and the answered counts; a difference
                        // between them is the number of unanswered SRQ/en packets.
                        qITestSRQ_enResponses.UpdateTestDesc("Tester sent " + lsSRQ.Count.ToString() + " SRQ/en packets.");
                        qITestSRQ_enResponses.UpdateTestDesc("TPR logged " + lsSRQ_Responses.Count.ToString() + " response packets for SRQ/en packets.");

                        qITest.AddTest(qITestSRQ_enResponses, true);
                    }
                    else
                    {
                        //step 3: N0 Id packet
                        qITestRP.UpdateTestDesc("BSUT could not able to enter into Negotiation Phase..");
                        // Reached when no identification and configuration phase precedes the
                        // calibration phase; the RP step then takes NOT_EXECUTED with the
                        // negotiation message.
                        qITestRP.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest.AddTest(qITestRP, true);
                    }
                }
                else
                {
                    //step 2: No RP packet
                    qITestRP.UpdateTestDesc("BSUT could not able to enter into Calibration phase with atleast one RP packet..");
                    qITestRP.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.AddTest(qITestRP, true);
                }
            }//end of try
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed, so steps already added stay on qITest and
                // later ones are absent.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + exc);
            }
            return _retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lsStatusMessageElements = new List<StatusMessageElement>();

            // Watches for one authentication request matched on its decoded message order rather
            // than on ID.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.RequestAuthenticationSignature, false, 1, MsgDecodedEnum._Message_Order_Decoded);
            statusMessageElement.strReceivedExpData = "Tester sent SRQ/en data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            lsStatusMessageElements.Add(statusMessageElement);

            return new StatusMessage(lsStatusMessageElements, 1);
        }
    }
}
