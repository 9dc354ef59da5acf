/*
 * Runs and checks one NFC object protection test against a base station under test.
 * ExecuteTestcase asks the operator whether the transmitter supports the feature, drives placement
 * and removal through the shared QI_TesterCommCfg, and stores the captured message log in
 * qIvalidationhelpers; if the operator answers No, it marks the case NA instead. ValidateTest()
 * then passes the first stored capture to ValidateTest(QITestResult, QIvalidationhelper), which
 * looks for a GRQ/CAP, a GRQ/XCAP and an XCAP reply in order and records sub-results on the case
 * result. ExecuteTestcase must run first, because validation reads only what it stored.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_35_PTX_CPX_NEG_S09_NFC_010 : iTestCase
    {
        /// <summary>
        /// Comes from the shared QI_TesterCommCfg factory in the constructor, and every tester call
        /// in this class goes through it by way of ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase adds at most one capture per run, and ValidateTest() reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public TD_8_3_35_PTX_CPX_NEG_S09_NFC_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Returns false on every path, so the outcome is carried by testCase.TestResultObject and
        /// qIvalidationhelpers; Stop_Service runs whichever way the operator answers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool Action = false;

            ObjComm.Start_Service(testCase.TestId.ToString());
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection and GRQ/xcap data packet ?",
                                                    "",
                                                    MessageBoxButtons.YesNo,
                                                    MessageBoxIcon.Information);
            // If the operator says Yes but the case is not selected, nothing is captured and the
            // result is left as it was, so ValidateTest() later reports Error unless the result is
            // already NA.
            if (dr == DialogResult.Yes)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase_V_1_3(1);
                    ObjComm.Pol_UserInteractions(TestAction.Placement);
                    ObjComm.WaitFor(500);
                    // The prompt comes after the placement step and the pause, so the coil and the
                    // NFC-F and NFC-V reference tags are in place before the removal step and the
                    // capture wait begin.
                    FWAppObj.FWHost.ShowMessage("Place the Coil along with NFC-F & NFC-V Reference Tags centered with coil on BSUT and click ok", FWAppObj.FWHost.AppDisplayName,
                                                   MessageBoxButtons.OK,
                                               MessageBoxIcon.Information);
                    ObjComm.Pol_UserInteractions(TestAction.Removal, CoilType.Type_0A3, false, true, false);
                    // Waits on the packets listed by AddStatusMsgs, using the two-minute timing
                    // parameter. The updated message list is then wrapped in a helper tagged
                    // WPCRESERVED and coil 0A3.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.WPCRESERVED, CoilType.Type_0A3));
                }

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection and GRQ/xcap packet");

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return Action;
        }


        /// <summary>
        /// Validates only the first capture, then writes the case's own result back through
        /// UpdateTestResult. With no capture, an NA set during execution is kept and any other
        /// state becomes Error.
        /// </summary>
        public bool ValidateTest()
        {
            bool Action = false;

            if (qIvalidationhelpers.Count > 0)
            {
                Action = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testObj.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return Action;
        }

        /// <summary>
        /// Checks one capture as a chain: no GRQ/CAP, then a GRQ/XCAP from the tester, then its
        /// response, then the XCAP fields. A sub-result is added only once its branch decides it,
        /// so stopping early leaves the later sub-results out. Exceptions are logged and swallowed,
        /// and any sub-results added before the exception stay.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Action = false;
            try
            {
                // The second argument numbers the sub-results 0 to 5 in chain order. AddTest runs
                // in a different order: for example, the GRQ/XCAP verdict is added after the XCAP
                // field checks.
                QITestResult qIGRQCAPTest = new QITestResult("TD_8_3_35 : Replace GRQ/CAP with GRQ/XCAP", 0);
                QITestResult qIGRQXCAPTest = new QITestResult("TD_8_3_35 : Verify Response for GRQ/XCAP", 1);
                QITestResult _qiXCAPRevBitTest = new QITestResult("TD_8_3_35 : Verify Reserved bits in XCAP", 2);
                QITestResult _qiXCAPTPSTest = new QITestResult("TD_8_3_35 : Verify TPS in XCAP", 3);
                QITestResult _qiXCAPTDETest = new QITestResult("TD_8_3_35 : Verify TDE in XCAP", 4);
                QITestResult _qiXCAPTDSTest = new QITestResult("TD_8_3_35 : Verify TDS in XCAP", 5);

                // A General_Request whose first element is 0x31 is treated as GRQ/CAP and 0x32 as
                // GRQ/XCAP, as the result texts show. Find takes the first match in capture order.
                QIMsg _QIMsgGRQCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x31);
                if (_QIMsgGRQCAP == null)
                {
                    qIGRQCAPTest.UpdateTestResult(TestResult.PASS);
                    qIGRQCAPTest.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                    qITest.AddTest(qIGRQCAPTest);
                    QIMsg _QIMsgGRQXCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x32);
                    if (_QIMsgGRQXCAP != null)
                    {
                        qIGRQXCAPTest.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(_QIMsgGRQXCAP.dStartTime, Units.MICRO));
                        // The response is looked up from the GRQ/XCAP packet within the same
                        // message list. A reply that is not XCAP gives FAIL, and no reply at all
                        // gives Error.
                        QIMsg _qiXCAPResponsepkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _QIMsgGRQXCAP, QIElements_List.str_PacketData);
                        if (_qiXCAPResponsepkt != null)
                        {
                            if (_qiXCAPResponsepkt.msgType == MsgType.Power_Transmitter_Extended_Capability)
                            {
                                qIGRQXCAPTest.UpdateTestResult(TestResult.PASS);
                                qIGRQXCAPTest.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(_qiXCAPResponsepkt.dStartTime, Units.MICRO));

                                // Reserved bits are checked on byte B0 of element 0 of the XCAP
                                // packet.
                                ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(_qiXCAPRevBitTest, _qiXCAPResponsepkt, 0, QIElements_List.ParamValue, ByteInd.B0);
                                qITest.AddTest(_qiXCAPRevBitTest);

                                ObjComm.objhelper.VerifyXCAP(_qiXCAPTPSTest, _qiXCAPResponsepkt, 1);
                                qITest.AddTest(_qiXCAPTPSTest);

                                // The expected values passed to VerifyXCAP depend on the decoded
                                // TDE present flag. A flag of 1 checks TDE against 1 and TDS
                                // against 2; a missing element or any other value checks both
                                // against 0.
                                QIMsgElement _qiXCAPTDEElement = ObjComm.objhelper.GetQIdecodedElement(_qiXCAPResponsepkt.iMsgElements, QIElements_List.XCAP__TDE_valuepresent);

                                if (_qiXCAPTDEElement != null && _qiXCAPTDEElement.ParamValue == 1)
                                {
                                    ObjComm.objhelper.VerifyXCAP(_qiXCAPTDETest, _qiXCAPResponsepkt, 1);
                                    qITest.AddTest(_qiXCAPTDETest);

                                    ObjComm.objhelper.VerifyXCAP(_qiXCAPTDSTest, _qiXCAPResponsepkt, 2);
                                    qITest.AddTest(_qiXCAPTDSTest);
                                }
                                else
                                {
                                    ObjComm.objhelper.VerifyXCAP(_qiXCAPTDETest, _qiXCAPResponsepkt, 0);
                                    qITest.AddTest(_qiXCAPTDETest);

                                    ObjComm.objhelper.VerifyXCAP(_qiXCAPTDSTest, _qiXCAPResponsepkt, 0);
                                    qITest.AddTest(_qiXCAPTDSTest);
                                }
                            }
                            else
                            {
                                qIGRQXCAPTest.UpdateTestResult(TestResult.FAIL);
                                qIGRQXCAPTest.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(_QIMsgGRQXCAP.dStartTime, Units.MICRO));

                            }

                            // Timing is mapped to the response packet in both the PASS and FAIL
                            // branches, since a reply exists in either case.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIGRQXCAPTest, _qiXCAPResponsepkt.GlobalPktIndex, _qiXCAPResponsepkt.dStartTime, _qiXCAPResponsepkt.dStopTime);
                            qITest.AddTest(qIGRQXCAPTest);

                        }
                        else
                        {
                            qIGRQXCAPTest.UpdateTestResult(TestResult.Error);
                            qIGRQXCAPTest.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(_QIMsgGRQXCAP.dStartTime, Units.MICRO));

                            // With no reply, the timing falls back to the GRQ/XCAP request packet
                            // itself.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIGRQXCAPTest, _QIMsgGRQXCAP.GlobalPktIndex, _QIMsgGRQXCAP.dStartTime, _QIMsgGRQXCAP.dStopTime);
                            qITest.AddTest(qIGRQXCAPTest);
                        }
                    }
                    else
                    {
                        qIGRQXCAPTest.UpdateTestResult(TestResult.Error);
                        qIGRQXCAPTest.UpdateTestDesc("Tester failed to send GRQ/XCAP packet");
                        qITest.AddTest(qIGRQXCAPTest);
                    }
                }
                else
                {
                    // Any GRQ/CAP in the capture ends the chain here, so only sub-result 0 is
                    // added, as Error, marked at that packet.
                    qIGRQCAPTest.UpdateTestResult(TestResult.Error);
                    qIGRQCAPTest.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(_QIMsgGRQCAP.dStartTime, Units.MICRO));

                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIGRQCAPTest, _QIMsgGRQCAP.GlobalPktIndex, _QIMsgGRQCAP.dStartTime, _QIMsgGRQCAP.dStopTime);
                    qITest.AddTest(qIGRQCAPTest);
                }

            }
            catch (System.Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, testCase.TestId + " --> ValidateTest()" + Ex);

            }
            return Action;
        }

        /// <summary>
        /// Lists the packets the capture wait watches for: a General_Request from the tester,
        /// numbered 1, then an XCAP from the base station, numbered 2. The count of 2 given to
        /// StatusMessage matches the two entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgsList = new List<StatusMessageElement>();
            StatusMessageElement GRQPktCaptured = new StatusMessageElement(MsgType.General_Request, false, 1, QIElements_List.str_PacketData);
            GRQPktCaptured.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            GRQPktCaptured.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            StatusMsgsList.Add(GRQPktCaptured);
            StatusMessageElement XCAPPktCaptured = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 2, QIElements_List.str_PacketData);
            XCAPPktCaptured.strReceivedExpData = "BSUT sent XCAP packet.";
            XCAPPktCaptured.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            StatusMsgsList.Add(XCAPPktCaptured);

            return new StatusMessage(StatusMsgsList, 2);
        }
    }
}
