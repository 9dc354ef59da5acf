/*
 * Runs an NFC object-protection test on the base station under test and then grades the Qi traffic
 * it captured. ExecuteTestcase asks the operator whether the transmitter supports the feature. On
 * Yes it drives the tester through ping and power transfer, waits for an identification packet and
 * an extended-capability reply, and stores the captured messages in a QIvalidationhelper.
 * ValidateTest later reads the first stored helper and fills up to six sub-results on the test's
 * result object. AddStatusMsgs supplies the packets the wait step watches for. ExecuteTestcase
 * must run before ValidateTest, because the helper list is only filled there.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LordeLix;
using TelroTraTPR;
using TelbeTix;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_35_PTX_CPX_NEG_S09_NFC_010 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captured message sets. ExecuteTestcase adds at most one entry per run, and
        /// ValidateTest only ever reads the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_35_PTX_CPX_NEG_S09_NFC_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// The returned flag stays false on every path. The outcome is recorded on
        /// testCase.TestResultObject instead: here as NOT_EXECUTED, or later by ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isSuccess = false;
            // Start_Service here and Stop_Service at the end bracket both branches, so the service
            // is stopped even when the operator answers No.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xdf);
            // The operator's answer gates the whole run. Yes goes on to the hardware sequence, and
            // No marks the case as not applicable without driving the tester.
            DialogResult temp = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/xcap data packet ?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            if (temp == DialogResult.Yes)
            {
                // When the case is not selected, nothing is captured and no result is set here.
                // ValidateTest then finds an empty helper list and reports INCONCLUSIVE, unless
                // the result is already NOT_EXECUTED.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3(1, CoilType.MST, SectionID.EXT_OBJ_PROT, true, true);
                    // The ping is followed by a WaitFor(500) pause and then the placement prompt.
                    // Power transfer starts only after the operator dismisses that prompt.
                    ObjComm.Pol_UserInteractions(TestAction.POL_PING, CoilType.MST, true);
                    ObjComm.WaitFor(500);
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-F & NFC-V Reference Tags centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    ObjComm.Pol_UserInteractions(TestAction.START_POWER_TRANSFER, CoilType.MST, false, true);
                    // Blocks until the packets listed by AddStatusMsgs are seen or the two-minute
                    // timing parameter runs out. The messages are collected on the next line
                    // whichever of the two ended the wait.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Wraps whatever Getupdatedmsgs returns, complete or not, into the single
                    // helper that ValidateTest grades, tagged with the NFC_EXT_OBJ_PROT subtest
                    // and the MST coil.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NFC_EXT_OBJ_PROT, CoilType.MST));
                }
            }
            else
            {
                // ValidateTest checks for this NOT_EXECUTED value so that the not-applicable
                // outcome is not overwritten with INCONCLUSIVE.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/xcap packet", -1);
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return isSuccess;
        }

        /// <summary>
        /// Grades only the first captured helper; any later entries in the list are ignored.
        /// </summary>
        public bool ValidateTest()
        {
            bool isSuccess = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-tests have been added, the result object's current aggregate value
                // is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Skipping this when the result is NOT_EXECUTED keeps the outcome of a No answer.
                // Any other state with no capture, such as an unselected case, becomes
                // INCONCLUSIVE.
                if (testObj.TestResultObject.TestResult != TestResult.NOT_EXECUTED)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Builds six sub-results in a chain, where a later check is added only when the earlier
        /// packet was found, so a run can end with a single sub-result. Sub-results are added to
        /// qITest as they are decided, not in index order. On the full path the order is test1,
        /// test3 to test6, then test2.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isSuccess = false;
            try
            {
                QITestResult test1 = new QITestResult("TD_8_3_35 : Replace GRQ/CAP with GRQ/XCAP", 0);

                QITestResult test2 = new QITestResult("TD_8_3_35 : Verify Response for GRQ/XCAP", 1);

                QITestResult test3 = new QITestResult("TD_8_3_35 : Verify Reserved bits in XCAP", 2);

                QITestResult test4 = new QITestResult("TD_8_3_35 : Verify TPS in XCAP", 3);

                QITestResult test5 = new QITestResult("TD_8_3_35 : Verify TDE in XCAP", 4);

                QITestResult test6 = new QITestResult("TD_8_3_35 : Verify TDS in XCAP", 5);

                // Looks for the first identification packet whose first element is 0x31. Finding
                // none is what makes test1 pass, while finding one ends grading with test1
                // INCONCLUSIVE.
                QIMsg GRQ_CAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QI_IDENTIFICATION && x.iMsgElements[0].ParamValue == 0x31);
                if (GRQ_CAP == null)
                {
                    test1.UpdateTestResult(TestResult.PASS);
                    test1.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP", -1);
                    qITest.AddTest(test1);

                    // The identification packet whose first element is 0x32 is the request the
                    // reply is matched against. If it is missing, test2 is INCONCLUSIVE and no
                    // field checks run.
                    QIMsg GRQ_XCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QI_IDENTIFICATION && x.iMsgElements[0].ParamValue == 0x32);
                    if (GRQ_XCAP != null)
                    {
                        test2.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRQ_XCAP.dStartTime), -1);
                        // Called with the captured list and the request packet. A null return
                        // leads to INCONCLUSIVE timed to the request. A non-null return of another
                        // message type leads to FAIL timed to the returned packet.
                        QIMsg xcap_pkt = ObjComm.objhelper.GetQImessageResponse((qIvalidationhelper.qIMsgs), GRQ_XCAP, MsgDecodedEnum.QIV2HeaderTO);
                        if (xcap_pkt != null)
                        {
                            if (xcap_pkt.msgType == MsgType.Power_Transmitter_Extended_Capability)
                            {
                                test2.UpdateTestResult(TestResult.PASS);
                                test2.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(xcap_pkt.dStartTime), -1);

                                #region TD_8_3_35 : Verify Reserved bits in XCAP
                                // test3 checks byte 0 of the decoded message header. This check
                                // and the field checks below run only when the reply is an
                                // extended-capability packet.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(test3, xcap_pkt, 0, MsgDecodedEnum.QIV2Message_header);
                                qITest.AddTest(test3);

                                #endregion

                                #region TD_8_3_35 : Verify TPS in XCAP
                                // Each VerifyXCAP call moves exactly one of its four trailing
                                // arguments away from -1 and keeps the rest at -1, matching the
                                // single field its sub-test names. Here the second argument is 1,
                                // for test4.
                                ObjComm.objhelper.VerifyXCAP(test4, xcap_pkt, -1, 1, -1, -1);
                                qITest.AddTest(test4);
                                #endregion

                                #region TD_8_3_35 : Verify TDE in XCAP
                                // The expected values for test5 and test6 depend on the status
                                // code element. A value of 0x01 expects 1 and 0x02; any other
                                // value expects 0 and 0. A missing element gives null through ?. ,
                                // which does not equal 0x01, so it takes the else branch.
                                QIMsgElement sc = ObjComm.objhelper.GetQIdecodedElement(xcap_pkt.iMsgElements, MsgDecodedEnum.StatusCode);
                                if (sc?.ParamValue == 0x01)
                                {
                                    ObjComm.objhelper.VerifyXCAP(test5, xcap_pkt, -1, -1, 1, -1);
                                    qITest.AddTest(test5);

                                    #region TD_8_3_35 : Verify TDS in XCAP
                                    ObjComm.objhelper.VerifyXCAP(test6, xcap_pkt, -1, -1, -1, 0x02);
                                    qITest.AddTest(test6);
                                    #endregion
                                }
                                else
                                {
                                    ObjComm.objhelper.VerifyXCAP(test5, xcap_pkt, -1, -1, 0, -1);
                                    qITest.AddTest(test5);

                                    #region TD_8_3_35 : Verify TDS in XCAP
                                    ObjComm.objhelper.VerifyXCAP(test6, xcap_pkt, -1, -1, -1, 0);
                                    qITest.AddTest(test6);
                                    #endregion
                                }
                            }
                            else
                            {
                                test2.UpdateTestResult(TestResult.FAIL);
                                test2.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRQ_XCAP.dStartTime), -1);

                            }
                            // test2 is mapped to the reply's packet index and times on both the
                            // PASS and FAIL paths. It is then added after any field sub-tests.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test2, xcap_pkt.GlobalPktIndex, xcap_pkt.dStartTime, xcap_pkt.dStopTime);
                            qITest.AddTest(test2);
                        }
                        else
                        {
                            test2.UpdateTestResult(TestResult.INCONCLUSIVE);
                            test2.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(GRQ_XCAP.dStartTime), -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test2, GRQ_XCAP.GlobalPktIndex, GRQ_XCAP.dStartTime, GRQ_XCAP.dStopTime);
                            qITest.AddTest(test2);
                        }
                    }
                    else
                    {
                        test2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        test2.UpdateTestDesc("Tester failed to send GRQ/XCAP packet", -1);
                        qITest.AddTest(test2);
                    }
                }
                else
                {
                    // An identification packet with first element 0x31 stops grading here. test1
                    // is timed to that packet and no other sub-result is added.
                    test1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    test1.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(GRQ_CAP.dStartTime), -1);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(test1, GRQ_CAP.GlobalPktIndex, GRQ_CAP.dStartTime, GRQ_CAP.dStopTime);
                    qITest.AddTest(test1);
                }
                #endregion
            }
            catch (Exception genErr)
            {
                // Any exception is logged with the test id. Sub-results already added to qITest
                // remain there, and the ones not yet reached are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_REPORTING, testCase.TestId + " --> ValidateTest()" + genErr?.ToString());
            }
            return isSuccess;
        }

        /// <summary>
        /// Lists the packets the wait in ExecuteTestcase watches for: an identification packet with
        /// order 1 and an extended-capability packet with order 2. Each carries the text shown
        /// while it is missing and once it is seen. The count passed to StatusMessage is 2, equal
        /// to the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement refsatusmessageElement_1 = new StatusMessageElement(MsgType.QI_IDENTIFICATION, false, 1, MsgDecodedEnum.QIV2HeaderTO);
            refsatusmessageElement_1.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            refsatusmessageElement_1.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            statusMessageElements.Add(refsatusmessageElement_1);

            StatusMessageElement refsatusmessageElement_2 = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, MsgDecodedEnum.QIV2HeaderTO);
            refsatusmessageElement_2.strReceivedExpData = "BSUT sent XCAP packet.";
            refsatusmessageElement_2.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            statusMessageElements.Add(refsatusmessageElement_2);


            StatusMessage _statusMessage = new StatusMessage(statusMessageElements, 2);
            return _statusMessage;

        }
    }
}
