/*
 * Runs one negotiation-phase compliance case. With the service started, it sets up the tester to
 * send a Specific Request made of the SRQ code followed by bytes 6 and 17, drives two user
 * actions, waits for the expected packet and saves the capture in qIvalidationhelpers.
 * ValidateTest takes the first saved capture into ValidateSubTest, which attaches up to three
 * numbered sub-results: negotiation phase reached, request packet found, and the receiver's
 * response. ExecuteTestcase must run before validation, and an empty capture list makes the case
 * Invalid.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    internal class TEST_PTX_CPX_NEG_S07_RES_009 : TCExecutionAbstract
    {
        /// <summary>
        /// The service is stopped on every path, selected or not. Only the selected path stores a
        /// capture, and false is returned on every path.
        /// </summary>
        public override bool ExecuteTestcase() //Execute cases.
        {
            bool retFlag = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstrequestParams = new List<byte>();
                // The returned list replaces the empty one above. The first appended byte, 6, is
                // the RP value that ValidateSubTest later requires of the sent packet.
                lstrequestParams = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ);
                lstrequestParams.Add(6);
                lstrequestParams.Add(17);
                // The start result is thrown away, so execution continues to the user actions and
                // capture even after a failed start.
                _ = ObjComm.StartTestCase_V_1_3(7, CoilType.TPR_1A, SectionID.S07_RES, false, true, lstrequestParams, false, -1, true, 0, false, false, -1, QISpecVersion.V1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.PU, CoilType.L40, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.AC, CoilType.TPR_1A, true, true, false);
                // The wait outcome is ignored, so the capture below happens whether or not the
                // packet described by AddStatusMsgs was seen.
                _ = ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is stored with the default subtest enum, and validation uses only
                // index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.TPR_1A));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retFlag;
        }
        public override bool ValidateTest()//Run final validation
        {
            bool retFlag = false;
            // No stored capture means no sub-tests run, and the case is marked Invalid with a
            // setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                retFlag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the sub-results are attached, the current TestResult is passed back through
                // UpdateTestResult.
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
                // Sub-results are attached only when decided. A missing phase reports sub-result 1
                // alone, a missing RP request reports 1 and 2, and otherwise all three are
                // reported.
                QITestResult qITestNeg=new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify Negotiation Phase",1);
                QITestResult qITestSRQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify SRQ packet",2); 
                QITestResult qITestSRQresponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify the Response of SRQ packet",3);
                // Finds a negotiation phase containing a Specific_Request with an RP element,
                // using the extra argument 6. A null result makes sub-result 1 Invalid and ends
                // the checks.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 6, MsgDecodedEnum.RP);
                if (qIPhaseControl != null)
                {
                    qITestNeg.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestNeg, true);
                    QIMsg Dpr = null;
                    QIMsg _receivedMsg = null;
                    // The last Specific_Request with an RP element in the phase serves as the
                    // anchor, and the packet directly after it is the one under test.
                    Dpr = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.RP);
                    if (Dpr != null)
                    {
                        QIMsg qIMsg = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControl.qIMsgs, Dpr, true, MsgDecodedEnum.RP);
                        if (qIMsg != null && qIMsg.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP);
                            // The RP value must decode to 6, the first appended byte. For example,
                            // a decoded 4 gives Invalid, keeps _receivedMsg null and therefore
                            // also fails sub-result 3 as Invalid.
                            if (qIMsgElement.DecodedVal == 6)
                            {
                                _receivedMsg = qIMsg;
                                qITestSRQ.UpdateTestResult(TestResult.PASS);
                                // In this case qITestSRQ gets the PASS, the descriptions and the
                                // mapping on the next line.
                                qITestSRQ.UpdateTestDesc("Tester sent SRQ/rcs data packet at " + StaticHelpers.FormatTime(_receivedMsg.dStartTime, Units.MILLI), -1);
                                qITestSRQ.UpdateTestDesc("SRQ/rcs is sent next immediate to SRQ/rpr packet", -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSRQ, _receivedMsg.GlobalPktIndex, _receivedMsg.dStartTime, _receivedMsg.dStartTime);
                            }
                            else
                            {
                                qITestSRQ.UpdateTestResult(TestResult.Invalid);
                                qITestSRQ.UpdateTestDesc("SRQ/rcs is not sent next immediate to SRQ/rpr packet", -1);
                            }
                        }
                        else
                        {
                            qITestSRQ.UpdateTestResult(TestResult.Invalid);
                            qITestSRQ.UpdateTestDesc("SRQ/rcs is not sent next immediate to SRQ/rpr packet", -1);
                        }
                        qITest.AddTest(qITestSRQ, true);
                        if (_receivedMsg != null)
                        {
                            // The response is searched in the whole capture rather than the phase,
                            // relative to _receivedMsg and keyed on RCS.
                            QIMsg ep = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _receivedMsg, MsgDecodedEnum.RCS);
                            if (ep != null)
                            {
                                // Only SProprNoEP passes; SProNoPr, SNoPr and SProprWithEP give a
                                // Warning. Any other type leaves the result as constructed, but
                                // the description and mapping are still written.
                                if (ep.msgType == MsgType.SProprNoEP)
                                    qITestSRQresponse.UpdateTestResult(TestResult.PASS);
                                else if (ep.msgType == MsgType.SProNoPr || ep.msgType == MsgType.SNoPr || ep.msgType == MsgType.SProprWithEP)
                                    qITestSRQresponse.UpdateTestResult(TestResult.Warning);
                                qITestSRQresponse.UpdateTestDesc("Response for SRQ/rcs packet is " + ep.msgType.ToString(), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSRQresponse, ep.GlobalPktIndex, ep.dStartTime, ep.dStartTime);
                            }
                            else
                            {
                                qITestSRQresponse.UpdateTestResult(TestResult.Invalid);
                                qITestSRQresponse.UpdateTestDesc("No response was generated for SRQ/rcs packet, verify the setup and rerun", -1);
                            }
                        }
                        else
                        {
                            qITestSRQresponse.UpdateTestDesc("Tester unable to send SRQ/rcs packet ,Verify the setup and rerun", -1);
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
                // The exception is logged without rethrowing, so sub-results attached before it
                // stay reported.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            // retFlag is never changed, so false is returned to ValidateTest.
            return retFlag;
        }
        /// <summary>
        /// Gives waitforvalidMsgs one expected Specific_Request with an RCS element, plus the texts
        /// shown for the received and not-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.RCS);
            element1.strReceivedExpData = "Tester sent SRQ/RCS data packet.";
            element1.strNotreceivedExpData ="Tester yet to send SRQ/RCS data packet, please adjust the coil!";
            StatusMessageElements.Add(element1);
            return new StatusMessage(StatusMessageElements, 1);
        }
    }
}
