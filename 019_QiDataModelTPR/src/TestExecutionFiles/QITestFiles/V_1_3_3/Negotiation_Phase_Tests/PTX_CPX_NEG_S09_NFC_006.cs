/*
 * Runs a negotiation-phase compliance case with an NFC-V reference tag on the coil: it captures a
 * GRQ/XCAP exchange between tester and BSUT and grades the BSUT's reply. ExecuteTestcase checks
 * the ESDF setting and guides the tester and operator through the setup. It then waits for the
 * packets that AddStatusMsgs describes and stores the capture as a single validation helper.
 * ValidateTest later passes that helper to ValidateSubTest, which adds up to six sub-results to
 * the test's result object, so ExecuteTestcase must run first.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PTX_CPX_NEG_S09_NFC_006 : TCExecutionAbstract
    {
        /// <summary>
        /// Opens the tester service and runs the capture only when the ESDF enables NFC read
        /// protection and the case is selected. The service is stopped after both branches of the
        /// if/else.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isSuccess = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            bool nfcProtectionEnabled;
            // The non-short-circuit & evaluates both sides, but the capture runs only when the
            // element was found and is true; a missing element or a false value falls through to
            // the NA branch.
            if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.NFCEnabledReadProtection, out nfcProtectionEnabled) & nfcProtectionEnabled)
            {
                // When the case is not selected, no helper is added, so ValidateTest finds an
                // empty list and marks the result INCONCLUSIVE.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The tester is started for section 14.0 with coil P1300_0 and then untilted
                    // with power off. This lets the operator place the coil and NFC-V tag before
                    // the Tilt step.
                    ObjComm.StartTestCase_V_1_3(1, CoilType.P1300_0, SectionID._14_0, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.AutoUnTilt_PowerOff);
                    ObjComm.WaitFor(500);
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-V Reference Tag centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    ObjComm.Pol_UserInteractions(TestAction.Tilt, CoilType.P1300_0, false);
                    // Blocks until the two packets from AddStatusMsgs are seen or the two-minute
                    // delay runs out. The capture is stored even if incomplete, and
                    // ValidateSubTest reports the missing steps.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // This is the only helper added, and ValidateTest reads index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_Pass, CoilType.P1300_0));
                }
            }
            else
            {
                // ValidateTest checks for this NA so it does not replace it with INCONCLUSIVE when
                // nothing was captured.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection");
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return isSuccess;
        }

        /// <summary>
        /// With a capture, grades it and re-applies the result; without one, keeps NA if it was set
        /// and otherwise marks the result INCONCLUSIVE.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isSuccess = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isSuccess = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that the sub-tests left on the result object once
                // ValidateSubTest has added them.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return isSuccess;
        }

        /// <summary>
        /// Grades a chain of six sub-results numbered 0 to 5: no GRQ/CAP, a GRQ/XCAP sent, an XCAP
        /// reply, then the reply's reserved bits, TPS, TDE and TDS. A failed step ends the chain.
        /// For example, if the request is present but no reply is found, only sub-results 0 (PASS)
        /// and 1 (INCONCLUSIVE) are added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isSuccess = false;
            try
            {
                var verifyGrqcap = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Replace GRQ/CAP with GRQ/XCAP", 0);
                var verifyResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response for GRQ/XCAP", 1);
                var verifyReservedBits = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved bits in XCAP", 2);
                var verifyTPS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPS in XCAP", 3);
                var verifyTDE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TDE in XCAP", 4);
                var verifyTDS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TDS in XCAP", 5);

                // The code labels a MsgType._7 packet whose first element is 49 as GRQ/CAP, and
                // Find returns the first match. Its absence passes sub-result 0.
                var cap = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType._7 && x.iMsgElements[0].ParamValue == 49);
                if (cap == null)
                {
                    verifyGrqcap.UpdateTestResult(TestResult.PASS);
                    verifyGrqcap.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(verifyGrqcap, true);

                    // GRQ/XCAP is matched the same way with first element 50; if several exist,
                    // only the first is graded.
                    var xcap = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType._7 && x.iMsgElements[0].ParamValue == 50);
                    if (xcap != null)
                    {
                        verifyResponse.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcap.dStartTime));
                        // Looks for the reply to this request in the same capture, keyed on
                        // QT_GRQ; null means no reply was found.
                        var res_xcap = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, xcap, MsgDecodedEnum.QT_GRQ);
                        if (res_xcap != null)
                        {
                            if (res_xcap.msgType == MsgType.Power_Transmitter_Extended_Capability)   // If XCAP res, verify the content of elements
                            {
                                verifyResponse.UpdateTestResult(TestResult.PASS);
                                verifyResponse.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(res_xcap.dStartTime));
                                // Byte 0 of the reply is checked against 0 for the reserved-bits
                                // sub-result.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(verifyReservedBits, res_xcap, 0, MsgDecodedEnum.NA, 0);
                                qITest.AddTest(verifyReservedBits, true);
                                ObjComm.objhelper.VerifyXCAP(verifyTPS, res_xcap, 1);
                                qITest.AddTest(verifyTPS, true);
                                // Sets the expected TDE and TDS values: ParamValue 1 expects 1 for
                                // both. A missing element (null ?.ParamValue is never 1) or any
                                // other value expects 0 for both.
                                var mElems = ObjComm.objhelper.GetQIdecodedElement(res_xcap.iMsgElements, MsgDecodedEnum.CAP_PTD_COMP_STAT);
                                if (mElems?.ParamValue == 1)
                                {
                                    ObjComm.objhelper.VerifyXCAP(verifyTDE, res_xcap, 1);
                                    qITest.AddTest(verifyTDE, true);
                                    ObjComm.objhelper.VerifyXCAP(verifyTDS, res_xcap, 1);
                                    qITest.AddTest(verifyTDS, true);
                                }
                                else
                                {
                                    ObjComm.objhelper.VerifyXCAP(verifyTDE, res_xcap, 0);
                                    qITest.AddTest(verifyTDE, true);
                                    ObjComm.objhelper.VerifyXCAP(verifyTDS, res_xcap, 0);
                                    qITest.AddTest(verifyTDS, true);
                                }
                            }
                            else
                            {
                                // A reply of any other type fails sub-result 1, and the field
                                // sub-results 2 to 5 are not added.
                                verifyResponse.UpdateTestResult(TestResult.FAIL);
                                verifyResponse.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcap.dStartTime));
                            }
                            // On both PASS and FAIL, sub-result 1 points at the reply packet;
                            // res_xcap is non-null here.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifyResponse, res_xcap.GlobalPktIndex, res_xcap.dStartTime, res_xcap.dStopTime);    // Map the index and timing for the GRQ/CAP with Rx
                            qITest.AddTest(verifyResponse, true);
                        }
                        else
                        {
                            // With no reply, sub-result 1 points at the request packet instead.
                            verifyResponse.UpdateTestResult(TestResult.INCONCLUSIVE);
                            verifyResponse.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(xcap.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifyResponse, xcap.GlobalPktIndex, xcap.dStartTime, xcap.dStopTime);    // Map the index and timing for the GRQ/CAP with Rx
                            qITest.AddTest(verifyResponse, true);
                        }
                    }
                    else
                    {
                        // With no request, sub-result 1 has no packet to point at and is added
                        // without index or timing.
                        verifyResponse.UpdateTestResult(TestResult.INCONCLUSIVE);
                        verifyResponse.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(verifyResponse, true);
                    }
                }
                else
                {
                    // A GRQ/CAP ends grading, so only sub-result 0 is added, pointing at that
                    // packet.
                    verifyGrqcap.UpdateTestResult(TestResult.INCONCLUSIVE);
                    verifyGrqcap.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(cap.dStartTime));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(verifyGrqcap, cap.GlobalPktIndex, cap.dStartTime, cap.dStopTime);    // Map the index and timing for the GRQ/CAP with Rx
                    qITest.AddTest(verifyGrqcap, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception while grading is logged and swallowed; sub-results already added
                // to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isSuccess;
        }

        /// <summary>
        /// Add Msgs
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Lists the two packets that waitforvalidMsgs waits for, both tied to QT_GRQ and
            // numbered 1 and 2: the tester's MsgType._7 request, then the BSUT's
            // extended-capability reply.
            List<StatusMessageElement> ElementList = new List<StatusMessageElement>();

            StatusMessageElement XCAPGRQ = new StatusMessageElement(MsgType._7, false, 1, MsgDecodedEnum.QT_GRQ);
            XCAPGRQ.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            XCAPGRQ.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            ElementList.Add(XCAPGRQ);

            StatusMessageElement XCAPReply = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.QT_GRQ);
            XCAPReply.strReceivedExpData = "BSUT sent XCAP packet.";
            XCAPReply.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            ElementList.Add(XCAPReply);

            return new StatusMessage(ElementList, 2);
        }
    }
}
