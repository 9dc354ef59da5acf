/*
 * Runs one negotiation-phase compliance case. With the service started, it sets up the tester to
 * send a Specific Request made from the SRQ code plus bytes 5 and 193, drives the two user
 * actions, waits for the expected packet and stores the capture in qIvalidationhelpers.
 * ValidateTest passes the first stored capture to ValidateSubTest, which attaches up to three
 * numbered sub-results: negotiation phase reached, request packet found, and the receiver's
 * response. Validation reads only what ExecuteTestcase stored, so it must run afterwards; if
 * nothing was stored, the case is Invalid.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    internal class TEST_PTX_CPX_NEG_S07_RES_008 : TCExecutionAbstract
    {
        /// <summary>
        /// Stop_Service is called on both the selected and the unselected path. Only a selected
        /// case adds a capture, and the method returns false on every path.
        /// </summary>
        public override bool ExecuteTestcase() //Execute cases.
        {
            bool retFlag = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstrequestParams = new List<byte>();
                // The list returned here replaces the empty one above. Of the two bytes appended
                // after the SRQ code, the first, 5, is the RP value checked later in
                // ValidateSubTest.
                lstrequestParams = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ);
                lstrequestParams.Add(5);
                lstrequestParams.Add(193);
                // The start result is discarded, so the user actions and capture continue
                // regardless; any failure shows up only as missing packets during validation.
                _ = ObjComm.StartTestCase_V_1_3(7, CoilType.TPR_1A, SectionID.S07_RES, false, true, lstrequestParams, false, -1, true, 0, false, false,-1, QISpecVersion.V1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.PU, CoilType.L40, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.AC, CoilType.TPR_1A, true, true, false);
                // The wait result is ignored, so the capture below is taken even if the packet
                // described by AddStatusMsgs never appeared.
                _ = ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // A single helper is stored with the default subtest enum, and only index 0 is
                // validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.TPR_1A));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retFlag;
        }
        public override bool ValidateTest()//Run final validation
        {
            bool retFlag = false;
            // If the list is empty, no capture was stored for this case, so no sub-tests run and
            // the case is marked Invalid.
            if (qIvalidationhelpers.Count > 0)
            {
                retFlag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the object's current TestResult back through UpdateTestResult once the
                // sub-results are attached.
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
                // Sub-results are attached only after their outcomes are set. The report therefore
                // holds only sub-result 1 if the phase is missing, 1 and 2 if no RP request
                // exists, and all three otherwise.
                QITestResult qITestNeg=new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify Negotiation Phase",1);
                QITestResult qITestSRQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify SRQ packet",2); 
                QITestResult qITestSRQresponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify the Response of SRQ packet",3);
                // Looks for a negotiation phase that contains a Specific_Request with a Rep
                // element, using the extra argument 1. A null result fails sub-result 1 as Invalid
                // and stops there.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 1, MsgDecodedEnum.Rep);
                if (qIPhaseControl != null)
                {
                    qITestNeg.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestNeg, true);
                    QIMsg Dpr = null;
                    QIMsg _receivedMsg = null;
                    // Takes the last Specific_Request with an RP element in the phase. The request
                    // under test has to be the packet directly after it.
                    Dpr = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseControl.qIMsgs, MsgType.Specific_Request,MsgDecodedEnum.RP);
                    if (Dpr != null)
                    {
                        QIMsg qIMsg = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControl.qIMsgs, Dpr, true, MsgDecodedEnum.RP);
                        if (qIMsg != null && qIMsg.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP);
                            // The RP value must decode to 5, matching the first appended byte. For
                            // example, a decoded 6 gives Invalid, keeps _receivedMsg null and
                            // makes sub-result 3 Invalid too.
                            if (qIMsgElement.DecodedVal == 5)
                            {
                                _receivedMsg = qIMsg;
                                qITestSRQ.UpdateTestResult(TestResult.PASS);
                                // PASS is set first, and VerifySpecificRequest then writes into
                                // qITestSRQ with 5, 3 and 1 before the descriptions are added.
                                ObjComm.objhelper.VerifySpecificRequest(qITestSRQ, _receivedMsg, 5, 3, 1);
                                qITestSRQ.UpdateTestDesc("Tester sent SRQ/rep data packet at " + StaticHelpers.FormatTime(_receivedMsg.dStartTime, Units.MILLI), -1);
                                qITestSRQ.UpdateTestDesc("SRQ/rep is sent next immediate to SRQ/rpr packet", -1);
                                // Maps the sub-result to the packet's global index, passing its
                                // start time as both time arguments.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSRQ, _receivedMsg.GlobalPktIndex, _receivedMsg.dStartTime, _receivedMsg.dStartTime);
                            }
                            else
                            {
                                qITestSRQ.UpdateTestResult(TestResult.Invalid);
                                qITestSRQ.UpdateTestDesc("SRQ/rep is not sent next immediate to SRQ/rpr packet", -1);
                            }
                        }
                        else
                        {
                            qITestSRQ.UpdateTestResult(TestResult.Invalid);
                            qITestSRQ.UpdateTestDesc("SRQ/rep is not sent next immediate to SRQ/rpr packet", -1);
                        }
                        qITest.AddTest(qITestSRQ, true);
                        if (_receivedMsg != null)
                        {
                            // The response is searched across the full capture, not just the
                            // phase, relative to _receivedMsg and keyed on RCS.
                            QIMsg ep = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _receivedMsg, MsgDecodedEnum.RCS);
                            if (ep != null)
                            {
                                // Both SProprWithEP and SProprNoEP pass here, while SProNoPr and
                                // SNoPr give a Warning. Any other type leaves the result untouched
                                // but still records the description and mapping.
                                if (ep.msgType == MsgType.SProprWithEP || ep.msgType == MsgType.SProprNoEP)
                                    qITestSRQresponse.UpdateTestResult(TestResult.PASS);
                                else if (ep.msgType == MsgType.SProNoPr || ep.msgType == MsgType.SNoPr)
                                    qITestSRQresponse.UpdateTestResult(TestResult.Warning);
                                qITestSRQresponse.UpdateTestDesc("Response for SRQ/rep packet is " + ep.msgType.ToString(), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSRQresponse, ep.GlobalPktIndex, ep.dStartTime, ep.dStartTime);
                            }
                            else
                            {
                                qITestSRQresponse.UpdateTestResult(TestResult.Invalid);
                                qITestSRQresponse.UpdateTestDesc("No response was generated for SRQ/rep packet, verify the setup and rerun", -1);
                            }
                        }
                        else
                        {
                            qITestSRQresponse.UpdateTestDesc("Tester unable to send SRQ/rep packet ,Verify the setup and rerun", -1);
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
                // The exception is logged and swallowed, so already attached sub-results remain in
                // the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            // Nothing assigns retFlag here, so the method, and ValidateTest through it, returns
            // false.
            return retFlag;
        }
        /// <summary>
        /// Supplies waitforvalidMsgs with one expected Specific_Request carrying a Rep element,
        /// together with the texts for the arrived and not-yet-arrived states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.Rep);
            element1.strReceivedExpData = "Tester sent SRQ/RePing data packet.";
            element1.strNotreceivedExpData ="Tester yet to send SRQ/Reping data packet, please adjust the coil!";
            StatusMessageElements.Add(element1);
            return new StatusMessage(StatusMessageElements, 1);
        }
    }
}
