/*
 * Runs and judges one Qi test case that expects the tester to send GRQ/XCAP in place of GRQ/CAP
 * while NFC-A and NFC-B reference tags sit on the coil. ExecuteTestcase asks the operator whether
 * the PTx supports this, drives power-on and coil placement, waits for the packets listed by
 * AddStatusMsgs, and stores the captured messages as a QIvalidationhelper. ValidateTest later
 * reads only the first stored helper and writes ordered sub-results into the test case's result
 * object. Both phases use testCase and the ObjComm object taken in the constructor, so testCase
 * must be assigned before either runs.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_35_PTX_CPX_NEG_S09_NFC_008 : iTestCase
    {
        /// <summary>
        /// Filled by the constructor from QI_TesterCommCfg.GetTesterCommCfgObject(); every service
        /// start and stop, wait, prompt follow-up and message fetch in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Not set here; ExecuteTestcase and ValidateTest read TestId and TestResultObject from it,
        /// so it has to be assigned through testCase first.
        /// </summary>
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Gets one entry per ExecuteTestcase run that takes the Yes-and-selected path;
        /// ValidateTest uses only index 0, so any later entries are ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_3_35_PTX_CPX_NEG_S09_NFC_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Always returns false; the outcome lives in the captured messages or in the SKIPPED
        /// result. Start_Service and Stop_Service bracket both branches, so the service is stopped
        /// whichever answer the operator gives.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            // The operator's answer gates the whole run. No marks the case SKIPPED, and
            // ValidateTest relies on that mark so it does not overwrite the result with
            // INCOMPLETE.
            DialogResult result = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/xcap data packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

            if (result == DialogResult.Yes)
            {
                // If the operator answers Yes but the case is not selected, nothing is captured or
                // recorded, and ValidateTest later finds an empty list and marks INCOMPLETE.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    ObjComm.StartTestCase_V_1_3(1, CoilType.Reference, SectionID.IGNORE_8_3_4, true, true, null, false, -1, true, 0);
                    // Power is applied only after StartTestCase_V_1_3 has set up the run with the
                    // Reference coil; the pause that follows comes before the operator is asked to
                    // place the coil.
                    ObjComm.Pol_UserInteractions(TestAction.Power_ON, CoilType.PTX, true, true, false);
                    ObjComm.WaitFor(500, null, false, 0, null, false);
                    // This file's prompt names NFC-A and NFC-B tags, and the coil placement below
                    // is reported only after the operator confirms.
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-A & NFC-B Reference Tags centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.Reference, false, true, false);

                    //Wait for ProtocolMessages
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // The message snapshot taken after the wait becomes the single helper that
                    // ValidateTest judges.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/xcap packet");

            }
            // Runs on both the Yes and No paths, with the same TestId as Start_Service.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return blnRetVal;
        }
        /// <summary>
        /// Returns whatever the overload returns, which is always false; the real verdict is the
        /// TestResult held by the result object. It is INCOMPLETE only when nothing was captured
        /// and the case was not already SKIPPED.
        /// </summary>
        public bool ValidateTest()
        {

            bool blnRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                blnRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back through UpdateTestResult once
                // all the sub-steps have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testObj.TestResultObject.TestResult != TestResult.SKIPPED)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return blnRetVal;
        }
        /// <summary>
        /// Builds a chain of sub-steps numbered 0 to 5 and adds only those it reaches. Example: if
        /// a General_Request with first element 49 exists, only step 0 is added, as INCOMPLETE. If
        /// none exists but no request with 50 follows, steps 0 and 1 are added. Any exception skips
        /// the remaining steps, and steps already added stay in place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool blnRetVal = false;
            try
            {
                QITestResult TestStep = new QITestResult("TD_8_3_35 : Replace GRQ/CAP with GRQ/XCAP", 0); ;
                QITestResult ResGRQ_XCAP = new QITestResult("TD_8_3_35 : Verify Response for GRQ/XCAP", 1);
                QITestResult ReservedbitsinXCAP = new QITestResult("TD_8_3_35 : Verify Reserved bits in XCAP", 2);
                QITestResult TPSinXCAP = new QITestResult("TD_8_3_35 : Verify TPS in XCAP", 3);
                QITestResult TDEinXCAP = new QITestResult("TD_8_3_35 : Verify TDE in XCAP", 4);
                QITestResult TDSinXCAP = new QITestResult("TD_8_3_35 : Verify TDS in XCAP", 5);

                // Find returns the first match or null, and the check reads iMsgElements[0] of
                // every General_Request it scans.
                QIMsg Grqcap = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 49);
                if (Grqcap == null)
                {
                    TestStep.UpdateTestResult(TestResult.PASS);
                    TestStep.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(TestStep);

                    QIMsg GRQxcap = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 50);
                    if (GRQxcap != null)
                    {
                        ResGRQ_XCAP.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRQxcap.dStartTime));
                        // Looks up the reply to this request among the same captured messages,
                        // using the XCAP decoding.
                        QIMsg ResponseGRQxcap = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRQxcap, MsgDecodedEnum.XCAP);
                        if (ResponseGRQxcap != null)
                        {
                            // A reply of any other type counts as FAIL rather than INCOMPLETE,
                            // because a reply did arrive.
                            if (ResponseGRQxcap.msgType == MsgType.Power_Transmitter_Extended_Capability)
                            {
                                ResGRQ_XCAP.UpdateTestResult(TestResult.PASS);
                                ResGRQ_XCAP.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(ResponseGRQxcap.dStartTime));

                                // Byte B5's reserved field must decode to 0x00.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(ReservedbitsinXCAP, ResponseGRQxcap, 0x00, MsgDecodedEnum.XCAPReserved, ByteInd.B5);
                                qITest.AddTest(ReservedbitsinXCAP);

                                // TPS is always checked against 1, whatever the EPP validity turns
                                // out to be.
                                ObjComm.objhelper.VerifyXCAP(TPSinXCAP, ResponseGRQxcap, 1);
                                qITest.AddTest(TPSinXCAP);

                                QIMsgElement EPPvalidaityinXCAP = ObjComm.objhelper.GetQIdecodedElement(ResponseGRQxcap.iMsgElements, MsgDecodedEnum.EPPValidity);
                                // The EPP validity field picks the expected values. When it is
                                // present and equals 1, TDE is checked against 1 and TDS against
                                // 2. When it is missing or holds any other value, both are checked
                                // against 0.
                                if (EPPvalidaityinXCAP != null && EPPvalidaityinXCAP.ParamValue == 0x01)
                                {
                                    ObjComm.objhelper.VerifyXCAP(TDEinXCAP, ResponseGRQxcap, 1);
                                    qITest.AddTest(TDEinXCAP);
                                    ObjComm.objhelper.VerifyXCAP(TDSinXCAP, ResponseGRQxcap, 2);
                                    qITest.AddTest(TDSinXCAP);
                                }
                                else
                                {
                                    //TDE verification

                                    ObjComm.objhelper.VerifyXCAP(TDEinXCAP, ResponseGRQxcap, 0);
                                    qITest.AddTest(TDEinXCAP);

                                    //TDS verification

                                    ObjComm.objhelper.VerifyXCAP(TDSinXCAP, ResponseGRQxcap, 0);
                                    qITest.AddTest(TDSinXCAP);
                                }

                            }
                            else
                            {
                                ResGRQ_XCAP.UpdateTestResult(TestResult.FAIL);
                                ResGRQ_XCAP.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRQxcap.dStartTime));
                            }
                            // For both PASS and FAIL, the timing and index point at the reply
                            // packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ResGRQ_XCAP, ResponseGRQxcap.GlobalPktIndex, ResponseGRQxcap.dStartTime, ResponseGRQxcap.dStopTime);
                            qITest.AddTest(ResGRQ_XCAP);
                        }
                        else
                        {
                            // Without a reply, the timing falls back to the request packet so the
                            // report still points somewhere.
                            ResGRQ_XCAP.UpdateTestResult(TestResult.INCOMPLETE);
                            ResGRQ_XCAP.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRQxcap.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ResGRQ_XCAP, GRQxcap.GlobalPktIndex, GRQxcap.dStartTime, GRQxcap.dStopTime);
                            qITest.AddTest(ResGRQ_XCAP);

                        }
                    }
                    else
                    {
                        // No packet exists here, so no index or timing is mapped.
                        ResGRQ_XCAP.UpdateTestResult(TestResult.INCOMPLETE);
                        ResGRQ_XCAP.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(ResGRQ_XCAP);
                    }

                }
                else
                {
                    // Seeing the request with 49 stops validation as INCOMPLETE rather than FAIL,
                    // and no later step is added.
                    TestStep.UpdateTestResult(TestResult.INCOMPLETE);
                    TestStep.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(Grqcap.dStartTime));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestStep, Grqcap.GlobalPktIndex, Grqcap.dStartTime, Grqcap.dStopTime);
                    qITest.AddTest(TestStep);
                }

            }
            catch (Exception ex)
            {
                // The exception is only logged, so the method still returns false and the result
                // keeps the steps added so far.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnRetVal;
        }
        /// <summary>
        /// Describes the two packets the wait loop watches for: first the request with XCAP
        /// decoding, then the XCAP reply. The sequence numbers are 1 and 2, and the total is 2.
        /// Each element carries operator-facing text for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>(); ;

            StatusMessageElement eGrqxcap = new StatusMessageElement(MsgType.General_Request, false, 1, MsgDecodedEnum.XCAP);
            eGrqxcap.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            eGrqxcap.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            statusMessageElements.Add(eGrqxcap);

            StatusMessageElement eXcap = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.XCAP);
            eXcap.strReceivedExpData = "BSUT sent XCAP packet.";
            eXcap.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            statusMessageElements.Add(eXcap);

            return new StatusMessage(statusMessageElements, 2);
        }

    }
}
