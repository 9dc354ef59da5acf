/*
 * Runs and grades one capture-based check on a transmitter that the operator says does not support
 * NFC object protection but does support GRQ/XCAP. ExecuteTestcase asks that question. On Yes, for
 * a selected test, it starts the tester in the protection-assertion section, prompts for coil
 * placement, waits on the status elements built by AddStatusMsgs and stores the captured messages
 * as a QIvalidationhelper. ValidateTest must run afterwards. It grades only the first stored
 * capture through the two-argument overload, which appends sub-results for the absence of GRQ/CAP,
 * the XCAP reply and the reply's fields. A No answer marks the test NA instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_3 {
    public class TD_8_3_32_PTX_CPX_NEG_S09_NFC_001 : iTestCase {
        public QiDataResultsModel.TestCaseDetails testCase {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Tester communication object used for every service, prompt, wait and decode call. The
        /// constructor fills it and the ObjComm setter can replace it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Stays null until the testCase setter runs. ExecuteTestcase and ValidateTest both
        /// dereference it, so it must be set before either is called.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Captures recorded by ExecuteTestcase. ValidateTest reads only index 0, so a second run
        /// adds an entry that is never graded.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_32_PTX_CPX_NEG_S09_NFC_001() {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty so that ValidateTest sees Count 0 when no capture was taken.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase() {
            bool isSuccess = false;
            // The service is started before the dialog and stopped after both branches, so each
            // call is bracketed by a start/stop pair for the same TestId.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            DialogResult dlg = AppFrameWork.FWAppObj.FWHost.ShowMessage(@"Does PTx does not support NFC object protection and supports GRQ/xcap packet ?");
            if (dlg == DialogResult.Yes) {
                // A selected-flag of false after a Yes captures nothing and leaves the result as
                // it was. ValidateTest then sees an empty list and, unless the result is already
                // NA, marks it FAIL.
                if (testCase.TestResultObject.m_IsSelected) {
                    ObjComm.StartTestCase_V_1_3((int)WPC_Version.WPC_1_3_3, CoilType.DUT, SectionID.Protection_Assertion);
                    ObjComm.Pol_UserInteractions(TestAction.PlaceCoil_BSUT, CoilType.Tester);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.ObservingMessages, CoilType.DUT);
                    // Waits on the status elements from AddStatusMsgs with the two-minute timing
                    // parameter. The next line stores the messages whatever happens here, so a
                    // partial capture is graded by the sub-tests rather than rejected.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.DUT));
                }
            } else {
                // An NA result also makes ValidateTest skip its missing-capture FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's don't supports NFC object protection and supports GRQ/xcap packet");
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return isSuccess;
        }

        public bool ValidateTest() {
            bool isSuccess = false;
            // Grades only the first capture. The overload appends sub-results to TestResultObject,
            // and the next line passes that object's current TestResult back through
            // UpdateTestResult.
            if (qIvalidationhelpers.Count > 0) {
                isSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            } else if (testObj.TestResultObject.TestResult != TestResult.NA) {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return isSuccess;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper) {
            bool isSuccess = false;
            try {
                // Six sub-results are created up front with ids 0 to 5. Each is added to qITest
                // only on the branch that grades it, so a failed early check leaves the later ones
                // out of the report.
                QiDataResultsModel.QITestResult qITest_GRQ_CAP = new QiDataResultsModel.QITestResult(@"TD_8_3_32 : Replace GRQ/CAP with GRQ/XCAP", 0);
                QiDataResultsModel.QITestResult qITest_GRQ_XCAP_Response = new QiDataResultsModel.QITestResult(@"TD_8_3_32 : Verify Response for GRQ/XCAP", 1);
                QiDataResultsModel.QITestResult qITest_GRQ_XCAP_Reserved = new QiDataResultsModel.QITestResult(@"TD_8_3_32 : Verify Reserved bits in XCAP", 2);
                QiDataResultsModel.QITestResult qITest_GRQ_XCAP_TPS = new QiDataResultsModel.QITestResult(@"TD_8_3_32 : Verify TPS in XCAP", 3);
                QiDataResultsModel.QITestResult qITest_GRQ_XCAP_TDE = new QiDataResultsModel.QITestResult(@"TD_8_3_32 : Verify TDE in XCAP", 4);
                QiDataResultsModel.QITestResult qITest_GRQ_XCAP_TDS = new QiDataResultsModel.QITestResult(@"TD_8_3_32 : Verify TDS in XCAP", 5);

                // List.Find returns the first GenericRequest whose first element carries the CAP
                // code, or null. This check passes only when no such request exists anywhere in
                // the capture. Indexing iMsgElements[0] on a message with no elements throws, and
                // the catch below logs that.
                QIMsg grqcap = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.GenericRequest && x.iMsgElements[0].ParamValue == (int)ReqCodeValue.CAP);
                if (grqcap == null) {
                    qITest_GRQ_CAP.UpdateTestResult(TestResult.PASS);
                    qITest_GRQ_CAP.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(qITest_GRQ_CAP);

                    // Only the first GenericRequest with the XCAP code is graded; later repeats
                    // are ignored.
                    QIMsg gRQMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.GenericRequest && x.iMsgElements[0].ParamValue == (int)ReqCodeValue.XCAP);
                    if (gRQMsg != null) {
                        qITest_GRQ_XCAP_Response.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(gRQMsg.dStartTime, Units.uSec));
                        // Looks up the reply paired with this request in the same message list;
                        // null means none was found.
                        QIMsg rsp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, gRQMsg, MsgDecodedEnum.QI1_7_XCAP_Support);
                        if (rsp != null) {
                            // Only a Power_Transmitter_Extended_Capability reply gets its fields
                            // checked. Any other reply type marks the response sub-test Repair and
                            // adds no field sub-tests.
                            if (rsp.msgType == MsgType.Power_Transmitter_Extended_Capability) {
                                qITest_GRQ_XCAP_Response.UpdateTestResult(TestResult.PASS);
                                qITest_GRQ_XCAP_Response.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(rsp.dStartTime, Units.uSec));
                                // Checks the PwrCtrlData_Reserved element in the reply's first
                                // byte and writes the outcome into the Reserved sub-result.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(qITest_GRQ_XCAP_Reserved, rsp, 0, MsgDecodedEnum.PwrCtrlData_Reserved, ByteInd._1st_Byte);
                                qITest.AddTest(qITest_GRQ_XCAP_Reserved);
                                // The TPS, TDE and TDS checks all pass the same reply and a last
                                // argument of 0; only the result object differs between the three
                                // calls.
                                ObjComm.objhelper.VerifyXCAP(qITest_GRQ_XCAP_TPS, rsp, 0);
                                qITest.AddTest(qITest_GRQ_XCAP_TPS);
                                ObjComm.objhelper.VerifyXCAP(qITest_GRQ_XCAP_TDE, rsp, 0);
                                qITest.AddTest(qITest_GRQ_XCAP_TDE);
                                ObjComm.objhelper.VerifyXCAP(qITest_GRQ_XCAP_TDS, rsp, 0);
                                qITest.AddTest(qITest_GRQ_XCAP_TDS);
                            } else {
                                qITest_GRQ_XCAP_Response.UpdateTestResult(TestResult.Repair);
                                qITest_GRQ_XCAP_Response.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(gRQMsg.dStartTime, Units.uSec));
                            }
                            // Both the PASS and the Repair outcomes are tied to the reply packet's
                            // global index and start/stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_XCAP_Response, rsp.GlobalPktIndex, rsp.dStartTime, rsp.dStopTime);
                            qITest.AddTest(qITest_GRQ_XCAP_Response);
                        } else {
                            qITest_GRQ_XCAP_Response.UpdateTestResult(TestResult.FAIL);
                            qITest_GRQ_XCAP_Response.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(gRQMsg.dStartTime, Units.uSec));
                            // With no reply, the sub-test is tied to the request packet instead.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_XCAP_Response, gRQMsg.GlobalPktIndex, gRQMsg.dStartTime, gRQMsg.dStopTime);
                            qITest.AddTest(qITest_GRQ_XCAP_Response);
                        }
                    } else {
                        // No XCAP request was found, so the sub-test fails without packet timing.
                        qITest_GRQ_XCAP_Response.UpdateTestResult(TestResult.FAIL);
                        qITest_GRQ_XCAP_Response.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(qITest_GRQ_XCAP_Response);
                    }
                } else {
                    // A GRQ/CAP in the capture fails the check at that packet and skips every XCAP
                    // sub-test. Example: a capture holding GRQ/CAP and then GRQ/XCAP reports only
                    // this one FAIL.
                    qITest_GRQ_CAP.UpdateTestResult(TestResult.FAIL);
                    qITest_GRQ_CAP.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(grqcap.dStartTime, Units.uSec));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_CAP, grqcap.GlobalPktIndex, grqcap.dStartTime, grqcap.dStopTime);
                    qITest.AddTest(qITest_GRQ_CAP);
                }
            } catch (Exception ex) {
                // Exceptions are logged with the TestId and swallowed. Sub-results added before
                // the throw stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return isSuccess;
        }

        public StatusMessage AddStatusMsgs() {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();

            // Element 1 tracks the tester's GenericRequest; the two strings give the status text
            // for the received and not-yet-received cases.
            StatusMessageElement GRQ_XCAP_Request = new StatusMessageElement(MsgType.GenericRequest, false, 1, MsgDecodedEnum.MW_QI1_6_GenericRequestCode);
            GRQ_XCAP_Request.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            GRQ_XCAP_Request.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            elements.Add(GRQ_XCAP_Request);

            // Element 2 tracks the BSUT's extended-capability reply.
            StatusMessageElement GRQ_XCAP_Response = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.MW_QI1_6_GenericRequestCode);
            GRQ_XCAP_Response.strReceivedExpData = "BSUT sent XCAP packet.";
            GRQ_XCAP_Response.strNotreceivedExpData = "BSUT yet to send XCAP packet!";

            elements.Add(GRQ_XCAP_Response);
            // The count 2 passed here equals the number of elements added above.
            return new StatusMessage(elements, Convert.ToInt32(2));
        }
    }
}
