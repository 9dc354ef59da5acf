/*
 * Runs and grades one capture-based check on a transmitter that the operator says supports NFC
 * object protection. ExecuteTestcase asks that question. On Yes, for a selected test, it starts
 * the tester in the protection-assertion section, prompts for coil placement, waits on the two
 * status elements from AddStatusMsgs and stores the captured messages. ValidateTest runs
 * afterwards on the first stored capture. Its overload appends sub-results for the absence of
 * GRQ/CAP, the XCAP reply and the reply's fields. The TDE field is reported rather than checked. A
 * No answer marks the test NA, and ValidateTest then leaves that result alone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_3 {
    public class TD_8_3_33_PTX_CPX_NEG_S09_NFC_002 : iTestCase {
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
        /// Tester communication object shared by every step here. The constructor fills it and the
        /// ObjComm setter can replace it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Null until the testCase setter runs; both entry methods dereference it, so it must be
        /// set first.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Only index 0 is ever validated, so repeated ExecuteTestcase runs add captures that are
        /// never graded.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_33_PTX_CPX_NEG_S09_NFC_002() {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // An empty list is how ValidateTest tells that no capture was taken.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase() {
            bool isSuccess = false;
            // Start_Service and Stop_Service bracket both dialog branches with the same TestId.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);

            DialogResult dlg = AppFrameWork.FWAppObj.FWHost.ShowMessage(@"Does PTx supports NFC object protection ?");
            if (dlg == DialogResult.Yes) {
                // With Yes but an unselected test, nothing is captured and the result is left
                // unchanged. ValidateTest later marks it FAIL unless it is already NA.
                if (testCase.TestResultObject.m_IsSelected) {
                    ObjComm.StartTestCase_V_1_3((int)WPC_Version.WPC_1_3_3, CoilType.DUT, SectionID.Protection_Assertion);
                    ObjComm.Pol_UserInteractions(TestAction.PlaceCoil_BSUT, CoilType.Tester);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.ObservingMessages, CoilType.DUT);
                    // The wait uses the two-minute timing parameter and the status elements from
                    // AddStatusMsgs. The following line stores whatever messages are available, so
                    // an incomplete capture is judged by the sub-tests.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.DUT));
                }
            } else {
                // Setting NA here is what stops ValidateTest from reporting a missing capture.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection");
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return isSuccess;
        }

        public bool ValidateTest() {
            bool isSuccess = false;
            if (qIvalidationhelpers.Count > 0) {
                // Grades the first capture only. The overload adds sub-results to
                // TestResultObject, then the object's current TestResult is passed back through
                // UpdateTestResult.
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
                // Six sub-results with ids 0 to 5 are created, but each reaches qITest only on the
                // branch that grades it.
                QiDataResultsModel.QITestResult qITest_GRQ_CAP = new QiDataResultsModel.QITestResult(@"TD_8_3_33 : Replace GRQ/CAP with GRQ/XCAP", 0);
                QiDataResultsModel.QITestResult qITest_GRQ_XCAP_Response = new QiDataResultsModel.QITestResult(@"TD_8_3_33 : Verify Response for GRQ/XCAP", 1);
                QiDataResultsModel.QITestResult qITest_GRQ_XCAP_Reserved = new QiDataResultsModel.QITestResult(@"TD_8_3_33 : Verify Reserved bits in XCAP", 2);
                QiDataResultsModel.QITestResult qITest_GRQ_XCAP_TPS = new QiDataResultsModel.QITestResult(@"TD_8_3_33 : Verify TPS in XCAP", 3);
                QiDataResultsModel.QITestResult qITest_GRQ_XCAP_TDE = new QiDataResultsModel.QITestResult(@"TD_8_3_33 : Verify TDE in XCAP", 4);
                QiDataResultsModel.QITestResult qITest_GRQ_XCAP_TDS = new QiDataResultsModel.QITestResult(@"TD_8_3_33 : Verify TDS in XCAP", 5);

                // Find returns the first GenericRequest whose first element holds the CAP code, or
                // null. The check passes only if none appears in the whole capture. A message with
                // no elements makes iMsgElements[0] throw, which the catch logs.
                QIMsg grqcap = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.GenericRequest && x.iMsgElements[0].ParamValue == (int)ReqCodeValue.CAP);
                if (grqcap == null) {
                    qITest_GRQ_CAP.UpdateTestResult(TestResult.PASS);
                    qITest_GRQ_CAP.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(qITest_GRQ_CAP);

                    // Only the first GenericRequest carrying the XCAP code is graded.
                    QIMsg gRQMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.GenericRequest && x.iMsgElements[0].ParamValue == (int)ReqCodeValue.XCAP);
                    if (gRQMsg != null) {
                        qITest_GRQ_XCAP_Response.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(gRQMsg.dStartTime, Units.uSec));
                        // Returns the reply paired with this request from the same message list,
                        // or null.
                        QIMsg rsp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, gRQMsg, MsgDecodedEnum.QI1_7_XCAP_Support);
                        if (rsp != null) {
                            // Field checks run only for a Power_Transmitter_Extended_Capability
                            // reply. Any other type gives Repair with no field sub-tests.
                            if (rsp.msgType == MsgType.Power_Transmitter_Extended_Capability) {
                                qITest_GRQ_XCAP_Response.UpdateTestResult(TestResult.PASS);
                                qITest_GRQ_XCAP_Response.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(rsp.dStartTime, Units.uSec));
                                // Checks PwrCtrlData_Reserved in the reply's first byte.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(qITest_GRQ_XCAP_Reserved, rsp, 0, MsgDecodedEnum.PwrCtrlData_Reserved, ByteInd._1st_Byte);
                                qITest.AddTest(qITest_GRQ_XCAP_Reserved);
                                // The TPS check passes 1 as the last argument, while the TDS check
                                // below passes 0.
                                ObjComm.objhelper.VerifyXCAP(qITest_GRQ_XCAP_TPS, rsp, 1);
                                qITest.AddTest(qITest_GRQ_XCAP_TPS);
                                // TDE is marked PASS whatever its value. The decoded value is only
                                // written into the description, and a missing element leaves
                                // nothing after "set to", because the null-conditional yields null
                                // and string.Format prints null as empty.
                                qITest_GRQ_XCAP_TDE.UpdateTestResult(TestResult.PASS);
                                qITest_GRQ_XCAP_TDE.UpdateTestDesc(string.Format("TDE field set to {0}", ObjComm.objhelper.GetQIdecodedElement(rsp.iMsgElements, MsgDecodedEnum.PwrCtrlData_TDE)?.ParamValue));
                                qITest.AddTest(qITest_GRQ_XCAP_TDE);
                                ObjComm.objhelper.VerifyXCAP(qITest_GRQ_XCAP_TDS, rsp, 0);
                                qITest.AddTest(qITest_GRQ_XCAP_TDS);
                            } else {
                                qITest_GRQ_XCAP_Response.UpdateTestResult(TestResult.Repair);
                                qITest_GRQ_XCAP_Response.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(gRQMsg.dStartTime, Units.uSec));
                            }
                            // PASS and Repair outcomes are both tied to the reply packet's index
                            // and timing.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_XCAP_Response, rsp.GlobalPktIndex, rsp.dStartTime, rsp.dStopTime);
                            qITest.AddTest(qITest_GRQ_XCAP_Response);
                        } else {
                            qITest_GRQ_XCAP_Response.UpdateTestResult(TestResult.FAIL);
                            qITest_GRQ_XCAP_Response.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(gRQMsg.dStartTime, Units.uSec));
                            // With no reply, the request packet's index and timing are used
                            // instead.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_XCAP_Response, gRQMsg.GlobalPktIndex, gRQMsg.dStartTime, gRQMsg.dStopTime);
                            qITest.AddTest(qITest_GRQ_XCAP_Response);
                        }
                    } else {
                        // No XCAP request means there is no packet to tie the FAIL to.
                        qITest_GRQ_XCAP_Response.UpdateTestResult(TestResult.FAIL);
                        qITest_GRQ_XCAP_Response.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(qITest_GRQ_XCAP_Response);
                    }
                } else {
                    // A GRQ/CAP anywhere in the capture fails here and skips every XCAP sub-test.
                    qITest_GRQ_CAP.UpdateTestResult(TestResult.FAIL);
                    qITest_GRQ_CAP.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(grqcap.dStartTime, Units.uSec));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_CAP, grqcap.GlobalPktIndex, grqcap.dStartTime, grqcap.dStopTime);
                    qITest.AddTest(qITest_GRQ_CAP);
                }
            } catch (Exception ex) {
                // Exceptions are logged with the TestId and not rethrown; sub-results added before
                // the throw remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return isSuccess;
        }

        public StatusMessage AddStatusMsgs() {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();

            // First element: the tester's GenericRequest, with status text for the received and
            // not-yet-received cases.
            StatusMessageElement GRQ_XCAP_Request = new StatusMessageElement(MsgType.GenericRequest, false, 1, MsgDecodedEnum.MW_QI1_6_GenericRequestCode);
            GRQ_XCAP_Request.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            GRQ_XCAP_Request.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            elements.Add(GRQ_XCAP_Request);

            // Second element: the BSUT's Power_Transmitter_Extended_Capability reply.
            StatusMessageElement GRQ_XCAP_Response = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.MW_QI1_6_GenericRequestCode);
            GRQ_XCAP_Response.strReceivedExpData = "BSUT sent XCAP packet.";
            GRQ_XCAP_Response.strNotreceivedExpData = "BSUT yet to send XCAP packet!";

            elements.Add(GRQ_XCAP_Response);
            // The 2 passed equals the number of elements in the list.
            return new StatusMessage(elements, Convert.ToInt32(2));
        }
    }
}
