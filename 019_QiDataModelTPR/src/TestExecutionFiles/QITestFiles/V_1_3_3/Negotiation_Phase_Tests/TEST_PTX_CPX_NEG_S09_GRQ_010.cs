/*
 * Runs and grades a test in which the tester, configured with the decoded Extended_Power_Transfer
 * list plus an extra byte 0x32, must send a General_Request whose Request element decodes to 0x32
 * after a RenegotiationResponse, and the base station under test must answer with a
 * Power_Transmitter_Extended_Capability packet. PreExecutionCheck and PreValidationCheck are
 * overridden with an empty body and a constant true. ExecuteTestcase follows the start, R action,
 * wait, P action and capture sequence with a two-minute wait. ValidateSubTest picks the qualifying
 * request and grades it and its reply in two child results.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;

using System.Windows.Forms;

using AppFrameWork;
using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    internal class TEST_PTX_CPX_NEG_S09_GRQ_010 : TCExecutionAbstract
    {
        /// <summary>
        /// Empty, so no checks run before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Returns true without inspecting anything, so validation is never held back by this step.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)Common_AppCmds.INIT_NOTIFS_MSGS);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> extendedPowerTransferList = new List<byte>();
                extendedPowerTransferList = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Extended_Power_Transfer, -1);
                // Appends 0x32 after the decoded bytes; validation later looks for a request whose
                // Request element decodes to the same 0x32.
                extendedPowerTransferList.Add(0x32);

                ObjComm.StartTestCase_V_1_3(30, CoilType.TX5_Coil, SectionID.Sec_2_6_X_Terminate, false, true, extendedPowerTransferList, false,
                  -1, true, 0, false, false, -1, QISpecVersion.V_1_3);

                ObjComm.Pol_UserInteractions(TestAction.R, CoilType.Open_Coil, true, true, false);

                ObjComm.WaitFor(500, null, false, 0, null);

                ObjComm.Pol_UserInteractions(TestAction.P, CoilType.TX5_Coil, true, true, false);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Get the messages and do validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.TX5_Coil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // The parent result is passed its own current value again once ValidateSubTest has
                // added the children.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else if (testCase.TestResultObject.TestResult != TestResult.SKIPPED)
            {
                // With no capture, a SKIPPED result is kept and any other state becomes
                // INCOMPLETE.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }

            return bRetVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                var qITestResultGRQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify GRQ/xcap packet", 1);
                var qITestResultcapability = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of GRQ/xcap packet", 2);

                QIMsg message = null;

                //Verify whether GRQ/xcap packet is sent 
                var GRQMessages = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request);
                // Scans every General_Request in capture order and stops at the first one whose
                // Request element decodes to 0x32 and whose RenegotiationResponse, as returned by
                // GetPrevQImessage from msg.iMsgInd, has a Request element decoding to 0x02; for
                // example, a 0x32 request after a RenegotiationResponse with 0x01 is skipped and
                // the next one after 0x02 is taken.
                foreach (var msg in GRQMessages)
                {
                    QIMsgElement XCAP = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Request);
                    if (XCAP.DecodedVal == 0x32)
                    {
                        var preMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.RenegotiationResponse, MsgCategory.NA, 0, msg.iMsgInd);
                        // The null-conditional operators make a missing previous message or a
                        // missing Request element simply skip this request instead of throwing.
                        if (preMsg?.msgType == MsgType.RenegotiationResponse)
                        {
                            var SrpElement = ObjComm.objhelper.GetQIdecodedElement(preMsg.iMsgElements, MsgDecodedEnum.Request);
                            if (SrpElement?.DecodedVal == 0x02)
                            {
                                message = msg; break;
                            }
                        }
                    }

                }

                if (message != null)
                {
                    qITestResultGRQ.UpdateTestResult(TestResult.PASS);
                    qITestResultGRQ.UpdateTestDesc("Tester sent GRQ/xcap data packet at " +
                       StaticHelpers.FormatTime(message.dStartTime));

                    // The loop only chose a request for which this same call returned a
                    // RenegotiationResponse, so repeating it with the same arguments leads to the
                    // first branch.
                    var prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.RenegotiationResponse, MsgCategory.NA, 0, message.iMsgInd);
                    if (prevmsg.msgType == MsgType.RenegotiationResponse)
                        qITestResultGRQ.UpdateTestDesc("GRQ/xcap data packet is sent next immediate to SRQ/rpr packet");
                    else
                        qITestResultGRQ.UpdateTestDesc("GRQ/xcap data packet is not sent next immediate to SRQ/rpr packet");

                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultGRQ, message.GlobalPktIndex, message.dStartTime, message.dStopTime);
                    qITest.AddTest(qITestResultGRQ);

                    if (message != null)
                    {
                        // Any reply type is recorded and named in the description; only
                        // Power_Transmitter_Extended_Capability passes, and any other type fails.
                        QIMsg XCAPmessage = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, message, MsgDecodedEnum.NA);
                        if (XCAPmessage != null)
                        {
                            if (XCAPmessage.msgType == MsgType.Power_Transmitter_Extended_Capability)
                                qITestResultcapability.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResultcapability.UpdateTestResult(TestResult.FAIL);

                            qITestResultcapability.UpdateTestDesc("Response for GRQ/xcap packet is " + XCAPmessage.msgType.ToString());

                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultcapability, XCAPmessage.GlobalPktIndex, XCAPmessage.dStartTime, XCAPmessage.dStopTime);

                        }
                        else
                        {
                            // With no reply, the capability child is INCOMPLETE and gets no packet
                            // index or timing.
                            qITestResultcapability.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResultcapability.UpdateTestDesc("No response was generated for GRQ/xcap packet");
                        }
                    }
                    else
                    {
                        qITestResultcapability.UpdateTestDesc("Tester unable to send GRQ/xcap packet ,Verify the setup and rerun");
                        qITestResultcapability.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                    qITest.AddTest(qITestResultcapability);
                }
                else
                {
                    // When no request qualifies, only the GRQ child is added, as INCOMPLETE; the
                    // capability child is left out of qITest.
                    qITestResultGRQ.UpdateTestDesc("Tester unable to send GRQ/xcap data packet next immediate to SRQ/rpr packet, Verfy the setup and rerun.");
                    qITestResultGRQ.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.AddTest(qITestResultGRQ);
                }



            }
            catch (Exception ex)
            {

                // This log line uses TestCaseEnum, while the other two tests log TestId.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum + " --> ValidateTest()" + ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Watches only for a General_Request, so the StatusMessage holds one element and gets the
        /// value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement element_1 = new StatusMessageElement(MsgType.General_Request , false, 1, MsgDecodedEnum.NA);
            element_1.strReceivedExpData = "Tester sent GRQ/xcap data packet.";
            element_1.strNotreceivedExpData = "Tester yet to send GRQ/xcap data packet, please adjust the coil!";

            statusMessageElements.Add(element_1);
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 1);

            return statusMessage;
        }


    }
}
