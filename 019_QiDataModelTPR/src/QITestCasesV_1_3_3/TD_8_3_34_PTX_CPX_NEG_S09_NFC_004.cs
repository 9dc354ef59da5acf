/*
 * Runs an interactive check that a transmitter under test replaces its GRQ/CAP request with
 * GRQ/XCAP when an NFC-B reference tag sits on the coil, and that the base station answers with a
 * well-formed XCAP. ExecuteTestcase asks the operator whether the PTx supports the feature and, if
 * so and the case is selected, drives a capture session and appends the captured messages to
 * qIvalidationhelpers. ValidateTest must run afterwards, reads only the first helper, and builds
 * child results under the case's TestResultObject. A "No" answer marks the case NA and leaves the
 * helper list empty. AddStatusMsgs supplies the two packets the capture waits for.
 */
using AppFrameWork;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_34_PTX_CPX_NEG_S09_NFC_004 : iTestCase
    {
        /// <summary>
        /// Communication configuration shared by every call in this class; the constructor sets it
        /// from GetTesterCommCfgObject(false).
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, which checks only element 0; it
        /// stays empty when the operator answers "No" or the case is not selected.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_3_34_PTX_CPX_NEG_S09_NFC_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool isSuccess = false;
            // Opens the tester service under this test id; the matching Stop_Service runs on every
            // path of this method, including the NA branch.
            ObjComm.Start_Service(this.testCase.TestId.ToString());
            DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/xcap data packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
            if (dialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                // A "Yes" answer on a deselected case captures nothing, so ValidateTest later
                // reports FailedWithDiscrepancy rather than NA.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3((int)CoilType.TX_BPP_COIL, CoilType.TX_UNIVERSAL_COIL, SectionID.SECTIONID_14, true, true, null, false, -1, true);
                    // Polling starts on the BPP coil here and is stopped on the universal coil
                    // after the operator confirms placement, so the capture covers the placement
                    // step.
                    ObjComm.Pol_UserInteractions(TestAction.Test_Start, CoilType.TX_BPP_COIL, true, true);
                    ObjComm.WaitFor(500);
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-B Reference Tag centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    // Issued only after the placement prompt returns, so the operator has placed
                    // the coil and NFC-B tag before polling stops.
                    ObjComm.Pol_UserInteractions(TestAction.Test_Stop, CoilType.TX_UNIVERSAL_COIL, false, true);
                    // Blocks on the two expectations from AddStatusMsgs (tester QMESSAGE7, then
                    // BSUT NFC_EPP_REQUEST), bounded by the two-minute timing parameter.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Takes a snapshot of the updated message list; ValidateTest searches this
                    // list for the CAP, XCAP and response packets.
                    qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TX_UNIVERSAL_COIL));
                }
            }
            else
            {
                // NA set here is what ValidateTest checks to avoid turning an empty capture into a
                // failure.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                this.testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC protection and GRQ/xcap packet", -1);
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return isSuccess;
        }
        public bool ValidateTest()
        {
            bool isSuccess = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isSuccess = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the aggregate result back through UpdateTestResult once the overload
                // below has added its child tests.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // The empty-list path covers both a missing capture and a deselected case; only an
                // NA answer from ExecuteTestcase keeps the result unchanged.
                if (this.testObj.TestResultObject.TestResult != TestResult.NA)
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.FailedWithDiscrepancy);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return isSuccess;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isSuccess = false;
            try
            {
                // Child results 0 to 5, added according to the path taken. A CAP seen adds only 0;
                // no XCAP sent adds 0 and 1; a response of another type adds 0 and 1; a full pass
                // adds 0, 2, 3, 4, 5 and then 1.
                QITestResult qiparentTest = new QITestResult("TD_8_3_34 : Replace GRQ/CAP with GRQ/XCAP", 0);
                QITestResult qiparentTest1 = new QITestResult("TD_8_3_34 : Verify Response for GRQ/XCAP", 1);
                QITestResult qiparentTest2 = new QITestResult("TD_8_3_34 : Verify Reserved bits in XCAP", 2);
                QITestResult qiparentTest3 = new QITestResult("TD_8_3_34 : Verify TPS in XCAP", 3);
                QITestResult qiparentTest4 = new QITestResult("TD_8_3_34 : Verify TDE in XCAP", 4);
                QITestResult qiparentTest5 = new QITestResult("TD_8_3_34 : Verify TDS in XCAP", 5);
               
                // List.Find returns the first QMESSAGE7 whose first element is 0x31, which the
                // result text reports as GRQ/CAP; none found counts as a pass for child 0.
                QIMsg cAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QMESSAGE7 && x.iMsgElements[0].ParamValue == 0x31);
                if (cAP == null)
                {
                    qiparentTest.UpdateTestResult(TestResult.PASS);
                    qiparentTest.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP", -1);
                    qITest.AddTest(qiparentTest);

                    // Looks up the first QMESSAGE7 whose first element is 0x32, reported as
                    // GRQ/XCAP.
                    var xCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QMESSAGE7 && x.iMsgElements[0].ParamValue == 0x32);
                    if (xCAP != null)
                    {
                        qiparentTest1.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(xCAP.dStartTime, Units.SECONDS), -1);
                        // Pairs the XCAP request with its response in the same capture by
                        // QMESSAGE_ID.
                        QIMsg XCAP = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, xCAP, MsgDecodedEnum.QMESSAGE_ID);
                        if (XCAP != null)
                        {
                            // Only an NFC_EPP_REQUEST response passes; the field checks below run
                            // only on this path.
                            if (XCAP.msgType == MsgType.NFC_EPP_REQUEST)
                            {
                                qiparentTest1.UpdateTestResult(TestResult.PASS);
                                qiparentTest1.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(XCAP.dStartTime, Units.SECONDS), -1);

                                // Expects 0 in the first byte of the Reserved element.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(qiparentTest2, XCAP, 0,MsgDecodedEnum.Reserved, ByteInd.FirstByte);
                                qITest.AddTest(qiparentTest2);

                                // Each VerifyXCAP call puts a value in one position and -1 in the
                                // others; the trailing comment names the field checked, and TPS is
                                // expected to be 1 here.
                                ObjComm.objhelper.VerifyXCAP(qiparentTest3, XCAP, -1, 1, -1, -1); //TPS
                                qITest.AddTest(qiparentTest3);

                                // The decoded TDE value picks the expectations below: 1 means TDE
                                // and TDS are both checked against 1. A missing element or any
                                // other value means both are checked against 0.
                                var tDE = ObjComm.objhelper.GetQIdecodedElement(XCAP.iMsgElements,MsgDecodedEnum.TDE);
                                if (tDE != null && tDE.ParamValue == 1)
                                {
                                    ObjComm.objhelper.VerifyXCAP(qiparentTest4, XCAP, -1, -1, 1, -1);//TDE
                                    qITest.AddTest(qiparentTest4);

                                    ObjComm.objhelper.VerifyXCAP(qiparentTest5, XCAP, -1, -1, -1, 1);//TDS
                                    qITest.AddTest(qiparentTest5);
                                }
                                else
                                {
                                    ObjComm.objhelper.VerifyXCAP(qiparentTest4, XCAP, -1, -1, 0, -1);//TDE
                                    qITest.AddTest(qiparentTest4);

                                    ObjComm.objhelper.VerifyXCAP(qiparentTest5, XCAP, -1, -1, -1, 0);//TDS
                                    qITest.AddTest(qiparentTest5);
                                }
                            }
                            else
                            {
                                // A response of some other type is reported as no XCAP received,
                                // using the request's timestamp in the text.
                                qiparentTest1.UpdateTestResult(TestResult.FailedNoResponseReceived);
                                qiparentTest1.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(xCAP.dStartTime, Units.SECONDS), -1);
                            }
                            // Timing and packet index are taken from the response packet on both
                            // the pass and the wrong-type path.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiparentTest1, XCAP.GlobalPktIndex, XCAP.dStartTime, XCAP.dStopTime);
                            qITest.AddTest(qiparentTest1);

                        }
                        else
                        {
                            // No paired response: index and timing come from the XCAP request
                            // instead.
                            qiparentTest1.UpdateTestResult(TestResult.FailedWithDiscrepancy);
                            qiparentTest1.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(xCAP.dStartTime, Units.SECONDS), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiparentTest1, xCAP.GlobalPktIndex, xCAP.dStartTime, xCAP.dStopTime);
                            qITest.AddTest(qiparentTest1);
                        }
                    }
                    else
                    {
                        // No GRQ/XCAP in the capture, so there is no packet to map timing to.
                        qiparentTest1.UpdateTestResult(TestResult.FailedWithDiscrepancy);
                        qiparentTest1.UpdateTestDesc("Tester failed to send GRQ/XCAP packet", -1);
                        qITest.AddTest(qiparentTest1);
                    }
                }
                else
                {
                    // A CAP present fails child 0 and skips every XCAP check.
                    qiparentTest.UpdateTestResult(TestResult.FailedWithDiscrepancy);
                    qiparentTest.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(cAP.dStartTime, Units.SECONDS), -1);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiparentTest, cAP.GlobalPktIndex, cAP.dStartTime, cAP.dStopTime);
                    qITest.AddTest(qiparentTest);
                }
            }
            catch (Exception ex)
            {
                // Child results added before the exception stay attached to qITest; only the
                // exception text is logged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return isSuccess;
        }
        /// <summary>
        /// Builds the expectations that waitforvalidMsgs waits for: the tester's QMESSAGE7 as
        /// element 1, then the BSUT's NFC_EPP_REQUEST as element 2, with a total count of 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> validationmessages = new List<StatusMessageElement>();
            StatusMessageElement curAssertion = new StatusMessageElement(MsgType.QMESSAGE7, false, 1);
            curAssertion.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            curAssertion.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            validationmessages.Add(curAssertion);
            curAssertion = new StatusMessageElement(MsgType.NFC_EPP_REQUEST, false, 2);
            curAssertion.strReceivedExpData = "BSUT sent XCAP packet.";
            curAssertion.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            validationmessages.Add(curAssertion);
            return new StatusMessage(validationmessages, 2);
        }
    }
}
