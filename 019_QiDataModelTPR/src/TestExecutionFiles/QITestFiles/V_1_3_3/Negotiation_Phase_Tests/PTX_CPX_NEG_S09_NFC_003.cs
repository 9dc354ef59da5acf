/*
 * Runs a negotiation-phase check with an NFC-A reference tag placed on the BSUT alongside the
 * coil. The captured trace must show the tester sending GRQ/XCAP instead of GRQ/CAP and the BSUT
 * answering with XCAP. It runs only when the ESDF configuration reports SupportsTpsObjProtection
 * as true. ExecuteTestcase walks the operator through the setup and stores the capture in
 * qIvalidationhelpers. ValidateTest then passes the first helper to ValidateSubTest, which adds up
 * to six indexed sub-results, and the expected TDE and TDS values follow the TDE value the BSUT
 * decoded. An empty helper list is reported as an execution failure.
 */
using AppFrameWork;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Activation;
using System.Windows.Forms;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PTX_CPX_NEG_S09_NFC_003 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool blnReturnStatus = false;
            // Start_Service is paired with the Stop_Service call at the end, which runs on both
            // the applicable and the not-applicable path.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // The test is applicable only when the ESDF value can be extracted and is true. A
            // missing element is treated the same as false.
            if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.SupportsTpsObjProtection, out bool SupportsTpsObjProtection) && SupportsTpsObjProtection)
            {
                // When the test case is not selected, nothing is captured and no result is set.
                // ValidateTest then finds no helper and records EXEC_FAILED.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3(1, CoilType.L15, SectionID._6_NegotiationPhase, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.None);
                    ObjComm.WaitFor(500);
                    // The operator prompt comes after the coil is removed and before the
                    // full-duty-cycle configuration, so the tag is in place when that
                    // configuration runs.
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-A Reference Tag centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);
                    ObjComm.Pol_UserInteractions(TestAction.Configure_tdc_full_duty_cycle_Early, CoilType.L15, false);           
                    // Waits for the expected traffic using the _2_MinutesDelay timing parameter
                    // and the current update count. The entries from AddStatusMsgs supply the
                    // progress texts while it waits.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Messages are read only after the wait, so the helper holds what was captured
                    // during it. Every capture is tagged with subtest NA and coil L15.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.L15));
                }
            }
            else
            {
                // Setting NA here is what later stops ValidateTest from replacing the result with
                // EXEC_FAILED when no messages were captured.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection");
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return blnReturnStatus;
        }
        public override bool ValidateTest()
        {
            bool valid = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated. No other helper in the list is examined.
                valid = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.EXEC_FAILED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return valid;
        }
        /// <summary>
        /// The checks form a chain. Sub-result 1 is EXEC_FAILED if any GRQ/CAP query appears;
        /// otherwise it passes and the first GRQ/XCAP query is looked up. Sub-result 2 judges the
        /// reply, and sub-results 3 to 6 are added only when the reply is an XCAP packet. Example:
        /// a trace with GRQ/XCAP but no reply gives sub-result 1 PASS and sub-result 2 EXEC_FAILED,
        /// with 3 to 6 never added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool valid = false;
            QITestResult qITestResult1 = null, qITestResult2, qITestResult3, qITestResult4, qITestResult5, qITestResult6;
            try
            {
                qITestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Replace GRQ/CAP with GRQ/XCAP", 0);
                qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response for GRQ/XCAP", 1);
                qITestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved bits in XCAP", 2);
                qITestResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPS in XCAP", 3);
                qITestResult5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TDE in XCAP", 4);
                qITestResult6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TDS in XCAP", 5);
                // Find returns the first match or null. The predicate reads element 0 of each
                // query, so a query with no decoded elements throws here and ends up in the catch
                // block.
                var GRQ = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Query && x.iMsgElements[0].ParamValue == (int)TPRGRQTypes.CAP);
                if (GRQ == null)
                {
                    qITestResult1.UpdateTestResult(TestResult.PASS);
                    qITestResult1.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(qITestResult1, true);
                    var GRQ1 = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Query && x.iMsgElements[0].ParamValue == (int)TPRGRQTypes.XCAP);
                    if (GRQ1 != null)
                    {
                        qITestResult2.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + GRQ1.dStartTime.FormatTime());
                        // The reply is looked up in the same captured list, relative to GRQ1. A
                        // null result means nothing answered the request.
                        QIMsg qIMsg1 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRQ1);
                        if (qIMsg1 != null)
                        {
                            if (qIMsg1.msgType == MsgType.Power_Transmitter_Extended_Capability)
                            {
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                                qITestResult2.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + qIMsg1.dStartTime.FormatTime());
                                // Sub-results 3 to 6 are filled inside the helper calls, which
                                // receive the result object to update; each is added to qITest
                                // only afterwards.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(qITestResult3, qIMsg1, 0, MsgDecodedEnum.Reserved, ByteInd.One);
                                qITest.AddTest(qITestResult3, true);
                                ObjComm.objhelper.VerifyXCAP(qITestResult4, qIMsg1, 1);
                                qITest.AddTest(qITestResult4, true);
                                // The decoded TDE value decides which argument both the TDE and
                                // the TDS checks get. Example: TDE decoded as 1 sends 1 to both
                                // VerifyXCAP calls. TDE decoded as 0, or no TDE element at all
                                // (the null-conditional yields null, which is not equal to 1),
                                // sends 0 to both.
                                var tdeInd = ObjComm.objhelper.GetQIdecodedElement(qIMsg1.iMsgElements, MsgDecodedEnum.TDE);
                                if (tdeInd?.ParamValue == 1)
                                {
                                    ObjComm.objhelper.VerifyXCAP(qITestResult5, qIMsg1, 1);
                                    qITest.AddTest(qITestResult5, true);
                                    ObjComm.objhelper.VerifyXCAP(qITestResult6, qIMsg1, 1);
                                    qITest.AddTest(qITestResult6, true);
                                }
                                else
                                {
                                    ObjComm.objhelper.VerifyXCAP(qITestResult5, qIMsg1, 0);
                                    qITest.AddTest(qITestResult5, true);
                                    ObjComm.objhelper.VerifyXCAP(qITestResult6, qIMsg1, 0);
                                    qITest.AddTest(qITestResult6, true);
                                }                               
                            }
                            else
                            {
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                                qITestResult2.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + GRQ1.dStartTime.FormatTime());
                            }
                            // In both the XCAP and the non-XCAP case, sub-result 2 is tied to the
                            // reply packet's index and times. In the XCAP case it is added after
                            // sub-results 3 to 6.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, qIMsg1.GlobalPktIndex, qIMsg1.dStartTime, qIMsg1.dStopTime);
                            qITest.AddTest(qITestResult2, true);
                        }
                        else
                        {
                            qITestResult2.UpdateTestResult(TestResult.EXEC_FAILED);
                            qITestResult2.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + GRQ1.dStartTime.FormatTime());
                            // With no reply, the timing falls back to the GRQ/XCAP request packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, GRQ1.GlobalPktIndex, GRQ1.dStartTime, GRQ1.dStopTime);
                            qITest.AddTest(qITestResult2, true);
                        }
                    }
                    else
                    {
                        qITestResult2.UpdateTestResult(TestResult.EXEC_FAILED);
                        qITestResult2.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(qITestResult2, true);
                    }
                }
                else
                {
                    qITestResult1.UpdateTestResult(TestResult.EXEC_FAILED);
                    qITestResult1.UpdateTestDesc("GRQ/CAP is observed at " + GRQ.dStartTime.FormatTime());
                    // A GRQ/CAP anywhere in the capture ends validation with this sub-result, and
                    // no XCAP checks are made.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, GRQ.GlobalPktIndex, GRQ.dStartTime, GRQ.dStopTime);
                    qITest.AddTest(qITestResult1, true);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the chain part-way. Sub-results already added to qITest stay
                // there, and the failure is only written to the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return valid;
        }
        /// <summary>
        /// Builds the two progress entries passed to waitforvalidMsgs: first the tester's Query,
        /// then the BSUT's XCAP, numbered 1 and 2. Each entry carries one text for received and one
        /// for not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Query, false, 1, MsgDecodedEnum.CAP);
            statusMessageElement1.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            statusMessageElements.Add(statusMessageElement1);
            StatusMessageElement statusMessageElement2 = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.CAP);
            statusMessageElement2.strReceivedExpData = "BSUT sent XCAP packet.";
            statusMessageElement2.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            statusMessageElements.Add(statusMessageElement2);
            return new StatusMessage(statusMessageElements, 2);
        }
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }
        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}
