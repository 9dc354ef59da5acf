/*
 * Runs and judges one Qi test case that checks the tester replaces GRQ/CAP with GRQ/XCAP while
 * NFC-B and NFC-F reference tags sit on the coil. It follows the same flow as the NFC-A/NFC-B
 * case. ExecuteTestcase asks the operator about support, powers up, has the coil placed, waits for
 * the packets from AddStatusMsgs, and saves the captured messages as one QIvalidationhelper.
 * ValidateTest then judges only the first saved helper and writes ordered sub-results into
 * testCase's result object. The comm object comes from GetTesterCommCfgObject in the constructor,
 * and testCase must be set before either phase runs.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_35_PTX_CPX_NEG_S09_NFC_009 : iTestCase
    {
        /// <summary>
        /// Every tester action and message fetch in this class goes through this object, which the
        /// constructor obtains.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Both phases dereference this field through testCase, so it has to be assigned from
        /// outside first.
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
        /// ExecuteTestcase appends at most one helper per run. ValidateTest looks only at the
        /// first, and an empty list means nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_3_35_PTX_CPX_NEG_S09_NFC_009()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The return value is always false. Stop_Service runs whether the operator answers Yes or
        /// No, matching the Start_Service call on the same TestId.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Answering No records SKIPPED, and ValidateTest checks for SKIPPED so that mark is
            // kept instead of being replaced by INCOMPLETE.
            DialogResult result = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/xcap data packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

            if (result == DialogResult.Yes)
            {
                // A Yes on an unselected case captures nothing, so validation later reports
                // INCOMPLETE.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    ObjComm.StartTestCase_V_1_3(1, CoilType.Reference, SectionID.IGNORE_8_3_4, true, true, null,false,-1,true,0);
                    // This call and the WaitFor below pass fewer arguments than the NFC-A/NFC-B
                    // case, leaving the rest to the methods' defaults.
                    ObjComm.Pol_UserInteractions(TestAction.Power_ON, CoilType.PTX, true, true);
                    ObjComm.WaitFor(500);

                    // This prompt names NFC-B and NFC-F tags. Coil placement is reported only
                    // after the operator clicks OK.
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-B & NFC-F Reference Tags centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.Reference, false, true, false);


                    //Wait for ProtocolMessages
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // The messages gathered during the wait are wrapped into the helper that
                    // ValidateTest will read.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));

                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/xcap packet");

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return blnRetVal;
        }
        /// <summary>
        /// Delegates to the overload, which always returns false, so callers get the verdict from
        /// TestResultObject. An empty capture becomes INCOMPLETE unless the case was already
        /// SKIPPED.
        /// </summary>
        public bool ValidateTest()
        {

            bool blnRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                blnRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-steps are added, the object's current TestResult is passed back
                // through UpdateTestResult.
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
        /// Steps 0 to 5 are evaluated in order, and a step is added only when the chain reaches it.
        /// Example: no request with 49, a request with 50, and a reply of type
        /// Power_Transmitter_Extended_Capability add steps 0, 2 and 3, then 4 and 5, then 1. Any
        /// exception ends the chain, and earlier steps stay recorded.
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

                // Any General_Request whose first element is 49 ends validation at step 0.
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
                        // Searches the captured list for the reply that belongs to this request.
                        QIMsg ResponseGRQxcap = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, GRQxcap, MsgDecodedEnum.XCAP);
                        if (ResponseGRQxcap != null)
                        {
                            // A reply of a different type is FAIL, and the field checks below are
                            // skipped.
                            if (ResponseGRQxcap.msgType == MsgType.Power_Transmitter_Extended_Capability)
                            {
                                ResGRQ_XCAP.UpdateTestResult(TestResult.PASS);
                                ResGRQ_XCAP.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(ResponseGRQxcap.dStartTime));

                                // The reserved bits read from byte B5 must be 0x00.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(ReservedbitsinXCAP, ResponseGRQxcap, 0x00, MsgDecodedEnum.XCAPReserved, ByteInd.B5);
                                qITest.AddTest(ReservedbitsinXCAP);

                                // TPS has a single expected value of 1 in both EPP branches.
                                ObjComm.objhelper.VerifyXCAP(TPSinXCAP, ResponseGRQxcap, 1);
                                qITest.AddTest(TPSinXCAP);

                                QIMsgElement EPPvalidaityinXCAP = ObjComm.objhelper.GetQIdecodedElement(ResponseGRQxcap.iMsgElements, MsgDecodedEnum.EPPValidity);
                                // A missing EPP validity element takes the else branch, just as a
                                // value other than 1 does. With validity 1, TDE must be 1 and TDS
                                // must be 2; otherwise both must be 0.
                                if (EPPvalidaityinXCAP != null && EPPvalidaityinXCAP.ParamValue == 1)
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
                            // Timing is tied to the reply packet whether the type matched or not.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ResGRQ_XCAP, ResponseGRQxcap.GlobalPktIndex, ResponseGRQxcap.dStartTime, ResponseGRQxcap.dStopTime);
                            qITest.AddTest(ResGRQ_XCAP);
                        }
                        else
                        {
                            // With no reply, the step is INCOMPLETE and its timing is tied to the
                            // request packet instead.
                            ResGRQ_XCAP.UpdateTestResult(TestResult.INCOMPLETE);
                            ResGRQ_XCAP.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRQxcap.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ResGRQ_XCAP, GRQxcap.GlobalPktIndex, GRQxcap.dStartTime, GRQxcap.dStopTime);
                            qITest.AddTest(ResGRQ_XCAP);

                        }
                    }
                    else
                    {
                        // There is no packet to reference, so the step carries only a description.
                        ResGRQ_XCAP.UpdateTestResult(TestResult.INCOMPLETE);
                        ResGRQ_XCAP.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(ResGRQ_XCAP);
                    }

                }
                else
                {
                    // An observed request with 49 is reported as INCOMPLETE, with that packet's
                    // index and timing.
                    TestStep.UpdateTestResult(TestResult.INCOMPLETE);
                    TestStep.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(Grqcap.dStartTime));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestStep, Grqcap.GlobalPktIndex, Grqcap.dStartTime, Grqcap.dStopTime);
                    qITest.AddTest(TestStep);
                }

            }
            catch (Exception ex)
            {
                // Logs the TestId together with the exception; nothing is rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Trace, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnRetVal;
        }
        /// <summary>
        /// Lists the request with XCAP decoding as item 1 and the XCAP reply as item 2, with a
        /// total of 2. These are the packets waitforvalidMsgs tracks, and each has text for the
        /// received and still-waiting states.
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
