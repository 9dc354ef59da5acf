/*
 * Runs one negotiation-phase compliance case. With the service started, it sets up the tester to
 * send a Specific Request built from the SRQ code plus bytes 4 and 202, then drives the two user
 * actions, waits for the expected packet and stores the capture in qIvalidationhelpers.
 * ValidateTest hands the first stored capture to ValidateSubTest, which adds up to three numbered
 * sub-results to the case result: negotiation phase reached, request packet found, and the
 * receiver's response to it. ExecuteTestcase must run first, because validation reads only what it
 * stored; if nothing was stored, the case is marked Invalid.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    internal class TEST_PTX_CPX_NEG_S07_RES_007 : TCExecutionAbstract
    {
        /// <summary>
        /// Stop_Service runs whether or not the case is selected, so the service started here is
        /// closed on both paths. An unselected case stores no capture here. The method returns
        /// false on every path, and results travel only through qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase() //Execute cases.
        {
            bool retFlag = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstrequestParams = new List<byte>();
                // The list returned here replaces the empty one created above. The two bytes added
                // next follow the SRQ code, and the first of them, 4, is the RP value that
                // ValidateSubTest later expects in the sent packet.
                lstrequestParams = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ);
                lstrequestParams.Add(4);
                lstrequestParams.Add(202);
                // The return value is discarded, so the user actions and the capture below run
                // even if starting reports a problem; such problems surface only as missing
                // packets during validation.
                _ = ObjComm.StartTestCase_V_1_3(7, CoilType.TPR_1A, SectionID.S07_RES, false, true, lstrequestParams, false, -1, true, 0, false,false,-1, QISpecVersion.V1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.PU, CoilType.L40, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.AC, CoilType.TPR_1A, true, true, false);
                // The wait result is ignored, so the capture on the next line is taken whether or
                // not the packet described by AddStatusMsgs arrived.
                _ = ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is stored, and ValidateTest reads only index 0; the subtest enum
                // is left at its default value.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.TPR_1A));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retFlag;
        }
        public override bool ValidateTest()//Run final validation
        {
            bool retFlag = false;
            // An empty list means ExecuteTestcase stored no capture, for example for an unselected
            // case, so no sub-tests run and the whole case is Invalid.
            if (qIvalidationhelpers.Count > 0)
            {
                retFlag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results are attached, the object's current TestResult is passed
                // back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retFlag;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retFlag = false;
            try
            {
                // Each sub-result is attached to qITest only once its outcome is known. A missing
                // phase therefore reports only sub-result 1, a missing RP request reports 1 and 2,
                // and otherwise all three are reported.
                QITestResult qITestNeg=new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify Negotiation Phase",1);
                QITestResult qITestSRQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify SRQ packet",2); 
                QITestResult qITestSRQresponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify the Response of SRQ packet",3);
                // Searches the captured phases for a negotiation phase that holds a
                // Specific_Request with a Received_Power_Value element, using the extra argument
                // 10. A null result makes sub-result 1 Invalid and skips every later check.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 10, MsgDecodedEnum.Received_Power_Value);
                if (qIPhaseControl != null)
                {
                    qITestNeg.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestNeg, true);
                    QIMsg Dpr = null;
                    QIMsg _receivedMsg = null;
                    // Dpr is the last Specific_Request with an RP element in that phase. The
                    // packet under test must be the one immediately after it.
                    Dpr = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.Specific_Request,MsgDecodedEnum.RP);
                    if (Dpr != null)
                    {
                        QIMsg qIMsg = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControl.qIMsgs, Dpr, true, MsgDecodedEnum.RP);
                        if (qIMsg != null && qIMsg.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP);
                            // The decoded RP value must equal 4, the first byte appended in
                            // ExecuteTestcase. For example, a following request decoded as 5 is
                            // marked Invalid and leaves _receivedMsg null, which also makes
                            // sub-result 3 Invalid.
                            if (qIMsgElement.DecodedVal == 4)
                            {
                                _receivedMsg = qIMsg;
                                // VerifySpecificRequest is given 4, 3 and 10 and writes into
                                // qITestSRQ before the PASS and the descriptions below are
                                // applied.
                                ObjComm.objhelper.VerifySpecificRequest(qITestSRQ, _receivedMsg, 4, 3, 10);
                                qITestSRQ.UpdateTestResult(TestResult.PASS);
                                qITestSRQ.UpdateTestDesc("Tester sent SRQ/rp data packet at " + StaticHelpers.FormatTime(_receivedMsg.dStartTime, Units.MILLI), -1);
                                qITestSRQ.UpdateTestDesc("SRQ/rp is sent next immediate to SRQ/rpr packet", -1);
                                // Ties the sub-result to the packet's global index, with its start
                                // time passed as both start and end.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSRQ, _receivedMsg.GlobalPktIndex, _receivedMsg.dStartTime, _receivedMsg.dStartTime);
                            }
                            else
                            {
                                qITestSRQ.UpdateTestResult(TestResult.Invalid);
                                qITestSRQ.UpdateTestDesc("SRQ/rp is not sent next immediate to SRQ/rpr packet", -1);
                            }
                        }
                        else
                        {
                            qITestSRQ.UpdateTestResult(TestResult.Invalid);
                            qITestSRQ.UpdateTestDesc("SRQ/rp is not sent next immediate to SRQ/rpr packet", -1);
                        }
                        qITest.AddTest(qITestSRQ, true);
                        if (_receivedMsg != null)
                        {
                            // The response is searched in the whole capture, not only in the
                            // negotiation phase, relative to _receivedMsg and keyed on RCS.
                            QIMsg ep = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _receivedMsg, MsgDecodedEnum.RCS);
                            if (ep != null)
                            {
                                // SProprWithEP passes, while SProprNoEP, SProNoPr and SNoPr give a
                                // Warning. Any other type leaves the result as constructed, but
                                // the description and packet mapping are still written.
                                if (ep.msgType == MsgType.SProprWithEP)
                                    qITestSRQresponse.UpdateTestResult(TestResult.PASS);
                                else if (ep.msgType == MsgType.SProprNoEP || ep.msgType == MsgType.SProNoPr || ep.msgType == MsgType.SNoPr)
                                    qITestSRQresponse.UpdateTestResult(TestResult.Warning);
                                qITestSRQresponse.UpdateTestDesc("Response for SRQ/rp packet is " + ep.msgType.ToString(), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSRQresponse, ep.GlobalPktIndex, ep.dStartTime, ep.dStartTime);
                            }
                            else
                            {
                                qITestSRQresponse.UpdateTestResult(TestResult.Invalid);
                                qITestSRQresponse.UpdateTestDesc("No response was generated for SRQ/rp packet, verify the setup and rerun", -1);
                            }
                        }
                        else
                        {
                            qITestSRQresponse.UpdateTestDesc("Tester unable to send SRQ/rp packet ,Verify the setup and rerun", -1);
                            qITestSRQresponse.UpdateTestResult(TestResult.Invalid);
                        }
                        qITest.AddTest(qITestSRQresponse, true);
                    }
                    else
                    {
                        qITestSRQ.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun",-1);
                        qITestSRQ.UpdateTestResult(TestResult.Invalid);
                        qITest.AddTest(qITestSRQ,true);
                    }
                }
                else
                {
                    qITestNeg.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packet,Verify the setup and rerun", -1);
                    qITestNeg.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(qITestNeg, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so sub-results already attached to
                // qITest stay in the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            // retFlag is never set in this method, so false is returned and ValidateTest receives
            // false as well.
            return retFlag;
        }
        /// <summary>
        /// Builds the status description passed to waitforvalidMsgs: one expected Specific_Request
        /// with a Received_Power_Value element, plus the texts for the received and not-received
        /// states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.Received_Power_Value);
            element1.strReceivedExpData = "Tester sent SRQ/RP data packet.";
            element1.strNotreceivedExpData ="Tester yet to send SRQ/RP data packet, please adjust the coil!";
            StatusMessageElements.Add(element1);
            return new StatusMessage(StatusMessageElements, 1);
        }
    }
}
