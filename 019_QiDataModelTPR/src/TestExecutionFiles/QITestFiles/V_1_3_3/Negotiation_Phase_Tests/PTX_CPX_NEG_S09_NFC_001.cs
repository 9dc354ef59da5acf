/*
 * Runs and grades a test in which the request the code labels GRQ/CAP (a General_Request whose
 * first element is 0x31) must be absent and the one labelled GRQ/XCAP (first element 0x32) must be
 * answered by a Power_Transmitter_Extended_Capability packet. ExecuteTestcase drives the bench: it
 * starts the service, configures the run, applies the R and P coil actions, waits for the packets
 * listed in AddStatusMsgs, and stores the capture in qIvalidationhelpers. ValidateTest passes the
 * first stored capture to ValidateSubTest. ValidateSubTest adds up to six child results to the
 * test's result object: the GRQ check, the response check, reserved bits and three XCAP fields.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;

using System.Windows.Forms;

using AppFrameWork;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PTX_CPX_NEG_S09_NFC_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // The service is started before the selection check, so the Stop_Service call at the
            // end runs on both paths of that check.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)Common_AppCmds.INIT_NOTIFS_MSGS);

            // An unselected test skips the bench steps and leaves qIvalidationhelpers empty, so
            // ValidateTest later takes its no-capture branch.
            if (testCase.TestResultObject.m_IsSelected)
            {

                // Configures the run for the TX5 coil under the embedded-NFC parameter section and
                // passes null for the byte list that the other two tests fill from
                // EnumDecodeV_1_3.
                ObjComm.StartTestCase_V_1_3(1, CoilType.TX5_Coil, SectionID.TxParameter_3_6_1_2_Embedded_NFC,true,
                    true, null, false,  -1, true, 0, 
                    false, false, -1,QISpecVersion.V_1_3);

                // The R action on the open coil, a WaitFor of 500 and then the P action on the TX5
                // coil make up the physical sequence that starts the exchange being captured.
                ObjComm.Pol_UserInteractions(TestAction.R, CoilType.Open_Coil, true, true, false);

                ObjComm.WaitFor(500, null, false, 0, null);

                ObjComm.Pol_UserInteractions(TestAction.P, CoilType.TX5_Coil, true, true, false);

                // Blocks until the packets described by AddStatusMsgs are seen or the two-minute
                // timing parameter runs out; whatever was captured is then stored either way.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Get the messages and do validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.TX5_Coil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetVal;
        }

        /// <summary>
        /// Only the first capture set is validated; after the child results are added, the parent
        /// result is passed its own current TestResult again through UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.SKIPPED)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }

            return bRetVal;
        }

        /// <summary>
        /// All six child results are built up front, but only those reached by the branches below
        /// are added to qITest, so a run that stops early reports one or two children rather than
        /// six.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                var qITestResultGRQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Replace GRQ/CAP with GRQ/XCAP", 0);
                var qITestResultcapability = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response for GRQ/XCAP", 1);
                var qITestResultReserved = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved bits in XCAP", 2);
                var qITestResultTPS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPS in XCAP", 3);
                var qITestResultTDE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TDE in XCAP", 4);
                var qITestResultTDS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TDS in XCAP", 5);



                // Takes the first General_Request in the capture whose first element's ParamValue
                // is 0x31; the element list is indexed directly, so an exception here ends in the
                // catch block below.
                QIMsg GRQCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue==0x31);


                // The first child passes when no 0x31 request is found; if one is present, that
                // child is INCOMPLETE and the 0x32 request is never looked for.
                if (GRQCAP == null)
                {
                    qITestResultGRQ.UpdateTestResult(TestResult.PASS);
                    qITestResultGRQ.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(qITestResultGRQ);

                    // Searches the whole capture again, this time for the first General_Request
                    // whose first element is 0x32.
                    QIMsg GRQXCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x32);

                    if (GRQXCAP != null)
                    {
                       qITestResultcapability.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRQXCAP.dStartTime));

                        // GetQImessageResponse picks the packet that answers GRQXCAP from the same
                        // capture; it can be of any type, which is why the type is tested next.
                        QIMsg xcapmessage = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRQXCAP, MsgDecodedEnum.NA);

                        if (xcapmessage != null)
                        {
                            // Only an extended-capability reply leads on to the four field checks;
                            // a reply of another type fails the capability child, and no field
                            // children are added.
                            if (xcapmessage.msgType == MsgType.Power_Transmitter_Extended_Capability)
                            {
                                qITestResultcapability.UpdateTestResult(TestResult.PASS);
                                qITestResultcapability.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " +
                                    StaticHelpers.FormatTime(xcapmessage.dStartTime));

                                //Validate Reserved bit
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(qITestResultReserved, xcapmessage, 0, MsgDecodedEnum.PowerProfileDefinition, ByteInd.Reserved);
                                // The reserved-bits result is filled by checking byte 0 of the
                                // reply, decoded as PowerProfileDefinition, against the Reserved
                                // byte indicator.
                                qITest.AddTest(qITestResultReserved);


                                //Verify XCAP TPS element
                                ObjComm.objhelper.VerifyXCAP(qITestResultTPS, xcapmessage, -1, 0, -1, -1);
                                qITest.AddTest(qITestResultTPS);

                                // As in the TPS call above, the single 0 among the last four
                                // arguments moves one place per call (TPS, TDE, then TDS) while
                                // the others stay -1.
                                ObjComm.objhelper.VerifyXCAP(qITestResultTDE, xcapmessage, -1, -1, 0, -1);
                                qITest.AddTest(qITestResultTDE);



                                ObjComm.objhelper.VerifyXCAP(qITestResultTDS, xcapmessage, -1, -1, -1, 0);
                                qITest.AddTest(qITestResultTDS);

                            }

                            else
                            {
                                qITestResultcapability.UpdateTestResult(TestResult.FAIL);
                                qITestResultcapability.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " +
                                    StaticHelpers.FormatTime(GRQXCAP.dStartTime));
                            }
                            // Index and timing come from the reply packet whether it passed or
                            // failed, so the report points at the packet that was judged.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultcapability, xcapmessage.GlobalPktIndex, xcapmessage.dStartTime, xcapmessage.dStopTime);
                            qITest.AddTest(qITestResultcapability);
                        }
                        else
                        {
                            qITestResultcapability.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResultcapability.UpdateTestDesc("No Response received for GRQ/XCAP packet at " +
                                StaticHelpers.FormatTime(GRQXCAP.dStartTime));
                            // With no reply at all, the index and timing point at the GRQ/XCAP
                            // request itself.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultcapability, GRQXCAP.GlobalPktIndex, GRQXCAP.dStartTime, GRQXCAP.dStopTime);
                            qITest.AddTest(qITestResultcapability);
                        }



                    }
                    else
                    {
                        // Without a 0x32 request the capability child is INCOMPLETE and carries no
                        // packet timing.
                        qITestResultcapability.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestResultcapability.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(qITestResultcapability);

                    }

                }
                else
                {
                    qITestResultGRQ.UpdateTestResult(TestResult.INCOMPLETE);
                    qITestResultGRQ.UpdateTestDesc("GRQ/CAP is observed at " +
                                    StaticHelpers.FormatTime(GRQCAP.dStartTime));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultGRQ, GRQCAP.GlobalPktIndex, GRQCAP.dStartTime, GRQCAP.dStopTime);
                    qITest.AddTest(qITestResultGRQ);


                }



            }
            catch (Exception ex)
            {

                // The exception is only logged; children added before it stay in qITest, and the
                // method still returns bRetVal, which is false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Lists the two packets waitforvalidMsgs watches for, the General_Request with order value
        /// 1 and the extended-capability reply with 2, each with the progress texts shown while
        /// waiting; the StatusMessage gets 2, the number of elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement element_1 = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.NA);
            element_1.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            element_1.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            statusMessageElements.Add(element_1);

            StatusMessageElement element_2 = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.NA);
            element_2.strReceivedExpData = "BSUT sent XCAP packet.";
            element_2.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            statusMessageElements.Add(element_2);

            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 2);
            return statusMessage;
        }
    }
}
