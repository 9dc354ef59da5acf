/*
 * Runs and checks a test in which the tester must send a run of EPT packets before requesting
 * GRQ/XCAP. ExecuteTestcase asks the operator whether the transmitter supports NFC object
 * protection, drives placement and removal through the shared QI_TesterCommCfg with a one-minute
 * capture wait, and stores the captured messages in qIvalidationhelpers; if the operator answers
 * No, it marks the case NA. ValidateTest() passes the first capture to ValidateTest(QITestResult,
 * QIvalidationhelper). That method first requires at least ten EPT packets whose first element is
 * 0x0E, and only then checks GRQ/CAP, GRQ/XCAP and the XCAP reply. AddStatusMsgs lists the three
 * packet kinds the wait tracks, and finalEPTPhase applies the same EPT rule across a list of
 * phases.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_36_PTX_CPX_NEG_S09_NFC_011 : iTestCase
    {
        #region Members
        /// <summary>
        /// Comes from the shared QI_TesterCommCfg factory in the constructor, and all tester calls
        /// here go through it by way of ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase adds at most one capture per run, and ValidateTest() reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        #endregion

        #region QIClass
        public TD_8_3_36_PTX_CPX_NEG_S09_NFC_011()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Members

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

        #endregion

        #region Methods
        /// <summary>
        /// Returns false on every path, so the outcome lives on testCase.TestResultObject and in
        /// qIvalidationhelpers; Stop_Service runs on both answers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool Action = false;



            ObjComm.Start_Service(testCase.TestId.ToString());

            DialogResult dr = FWAppObj.FWHost.ShowMessage("Does PTx supports NFC object protection ?",
                                                    "",
                                                    MessageBoxButtons.YesNo,
                                                    MessageBoxIcon.Information);

            // If the operator says Yes but the case is not selected, nothing is captured and the
            // result is left untouched, so ValidateTest() reports Error unless the result is
            // already NA.
            if (dr == DialogResult.Yes)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the tester with 2, where NFC_010 passes 1, and there is no operator
                    // prompt between placement and removal.
                    ObjComm.StartTestCase_V_1_3(2);


                    ObjComm.Pol_UserInteractions(TestAction.Placement);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.Removal, true, IsPrimaryProcessed: false);
                    // Waits on the three packets from AddStatusMsgs, using the one-minute timing
                    // parameter, before the captured list is wrapped for validation.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.WPCRESERVED, CoilType.Type_0A3));
                }

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testcase is only applicable to PTx's supports NFC object protection");

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return Action;
        }

        /// <summary>
        /// Validates only the first capture, then writes the case's own result back through
        /// UpdateTestResult. With no capture, an NA from execution is kept and anything else
        /// becomes Error.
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
        /// Checks one capture as a chain: at least ten EPT packets, no GRQ/CAP, a GRQ/XCAP, its
        /// response, then the XCAP fields. A sub-result is added only once its branch decides it.
        /// Exceptions are logged and swallowed, keeping the sub-results added before them, and the
        /// return is false on every path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Action = false;
            try
            {

                // The second argument numbers the seven sub-results 0 to 6 in chain order, while
                // the AddTest calls follow the branches instead.
                QITestResult qIEPTTest1 = new QITestResult("TD_8_3_36 : Send sequence of 10 EPT/ptxnfc data packets before SIG data packet", 0);
                QITestResult qIGRQCAPTest = new QITestResult("TD_8_3_36 : Replace GRQ/CAP with GRQ/XCAP", 1);
                QITestResult qIGRQXCAPTest = new QITestResult("TD_8_3_36 : Verify Response for GRQ/XCAP", 2);
                QITestResult _qiXCAPRevBitTest = new QITestResult("TD_8_3_36 : Verify Reserved bits in XCAP", 3);
                QITestResult _qiXCAPTPSTest = new QITestResult("TD_8_3_36 : Verify TPS in XCAP", 4);
                QITestResult _qiXCAPTDETest = new QITestResult("TD_8_3_36 : Verify TDE in XCAP", 5);
                QITestResult _qiXCAPTDSTest = new QITestResult("TD_8_3_36 : Verify TDS in XCAP", 6);



                // Only EPT packets whose first element is 0x0E are counted, as in finalEPTPhase.
                List<QIMsg> EPTPktcollection = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer && x.iMsgElements[0] != null && x.iMsgElements[0].ParamValue == 0x0E);

                // If no EPT packet matches, this block is skipped and the else branch further down
                // records the Error. For example, 12 packets give PASS, described with the first
                // packet's start time. With 4 packets, this block records Error, and the else
                // branch below then sets its own description and Error again.
                if (EPTPktcollection.Count > 0)
                {
                    if (EPTPktcollection.Count >= 10)
                    {
                        qIEPTTest1.UpdateTestResult(TestResult.PASS);
                        qIEPTTest1.UpdateTestDesc("Tester sent " + EPTPktcollection.Count + " EPT/ptxnfc packets before SS packet at " + StaticHelpers.FormatTime(EPTPktcollection.First().dStartTime, Units.MICRO));
                        qITest.AddTest(qIEPTTest1);
                    }
                    else
                    {
                        qIEPTTest1.UpdateTestResult(TestResult.Error);
                        qIEPTTest1.UpdateTestDesc("Tester failed to send 10 EPT/ptxnfc packets before SS packet");
                        qITest.AddTest(qIEPTTest1);

                    }
                }
                // Only a PASS on the EPT count lets the GRQ checks run, so with fewer than ten
                // packets every later sub-result is left out.
                if (qIEPTTest1.TestResult == TestResult.PASS)
                {

                    // 0x31 is read as GRQ/CAP and 0x32 as GRQ/XCAP, as the result texts show, and
                    // Find takes the first match in capture order.
                    QIMsg _QIMsgGRQCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x31);
                    if (_QIMsgGRQCAP == null)
                    {
                        QIMsg _QIMsgGRQXCAP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == 0x32);
                        // Here the GRQ/CAP sub-result passes only when a GRQ/XCAP is also found.
                        // If none is found, only the GRQ/XCAP Error is added and the GRQ/CAP
                        // sub-result is left out.
                        if (_QIMsgGRQXCAP != null)
                        {
                            qIGRQCAPTest.UpdateTestResult(TestResult.PASS);
                            qIGRQCAPTest.UpdateTestDesc("GRQ/CAP is replaced with GRQ/XCAP");
                            qITest.AddTest(qIGRQCAPTest);

                            qIGRQXCAPTest.UpdateTestDesc("Tester sent GRQ/XCAP packet at " + StaticHelpers.FormatTime(_QIMsgGRQXCAP.dStartTime, Units.MICRO));
                            // The response is looked up from the request within the same message
                            // list. A reply that is not XCAP gives FAIL, and no reply gives Error.
                            QIMsg _qiXCAPResponsepkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _QIMsgGRQXCAP, QIElements_List.str_PacketData);
                            if (_qiXCAPResponsepkt != null)
                            {
                                if (_qiXCAPResponsepkt.msgType == MsgType.Power_Transmitter_Extended_Capability)
                                {
                                    qIGRQXCAPTest.UpdateTestResult(TestResult.PASS);
                                    qIGRQXCAPTest.UpdateTestDesc("Response received for GRQ/XCAP packet is XCAP at " + StaticHelpers.FormatTime(_qiXCAPResponsepkt.dStartTime, Units.MICRO));

                                    ObjComm.objhelper.VerifyImsgElementValueForSpecificByte(_qiXCAPRevBitTest, _qiXCAPResponsepkt, 0, QIElements_List.ParamValue, ByteInd.B0);
                                    qITest.AddTest(_qiXCAPRevBitTest);

                                    ObjComm.objhelper.VerifyXCAP(_qiXCAPTPSTest, _qiXCAPResponsepkt, 1);
                                    qITest.AddTest(_qiXCAPTPSTest);

                                    // TDE is checked against 1 and TDS against 0 in every case,
                                    // because no TDE present flag is read in this test.
                                    ObjComm.objhelper.VerifyXCAP(_qiXCAPTDETest, _qiXCAPResponsepkt, 1);
                                    qITest.AddTest(_qiXCAPTDETest);

                                    ObjComm.objhelper.VerifyXCAP(_qiXCAPTDSTest, _qiXCAPResponsepkt, 0);
                                    qITest.AddTest(_qiXCAPTDSTest);


                                }
                                else
                                {
                                    qIGRQXCAPTest.UpdateTestResult(TestResult.FAIL);
                                    qIGRQXCAPTest.UpdateTestDesc("XCAP Response is not received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(_QIMsgGRQXCAP.dStartTime, Units.MICRO));
                                }
                                // Timing is mapped to the response packet in both the PASS and
                                // FAIL branches.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qIGRQXCAPTest, _qiXCAPResponsepkt.GlobalPktIndex, _qiXCAPResponsepkt.dStartTime, _qiXCAPResponsepkt.dStopTime);
                                qITest.AddTest(qIGRQXCAPTest);
                            }
                            else
                            {
                                qIGRQXCAPTest.UpdateTestResult(TestResult.Error);
                                qIGRQXCAPTest.UpdateTestDesc("No Response received for GRQ/XCAP packet at " + StaticHelpers.FormatTime(_QIMsgGRQXCAP.dStartTime, Units.MICRO));
                                // With no response, the timing points at the GRQ/XCAP request
                                // instead.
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
                        // Any GRQ/CAP in the capture stops the chain at sub-result 1, which is
                        // marked Error at that packet.
                        qIGRQCAPTest.UpdateTestResult(TestResult.Error);
                        qIGRQCAPTest.UpdateTestDesc("GRQ/CAP is observed at " + StaticHelpers.FormatTime(_QIMsgGRQCAP.dStartTime, Units.MICRO));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIGRQCAPTest, _QIMsgGRQCAP.GlobalPktIndex, _QIMsgGRQCAP.dStartTime, _QIMsgGRQCAP.dStopTime);
                        qITest.AddTest(qIGRQCAPTest);

                    }
                }
                else
                {
                    // Reached when the EPT count is zero or under ten; for counts of 1 to 9, the
                    // description and result are set a second time here.
                    qIEPTTest1.UpdateTestDesc("Tester failed to send sequence of 10 EPT/ptxnfc packets");
                    qIEPTTest1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(qIEPTTest1);
                }

            }
            catch (System.Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verbose, testCase.TestId + " --> ValidateTest()" + Ex);

            }

            return Action;
        }


        /// <summary>
        /// Lists the three packet kinds the capture wait tracks, numbered 1 to 3: EPT and GRQ from
        /// the tester, then XCAP from the base station. The 3 given to StatusMessage matches the
        /// three entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgsList = new List<StatusMessageElement>();
            StatusMessageElement EPTPktCaptured = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, QIElements_List.str_PacketData);
            EPTPktCaptured.strReceivedExpData = "Tester sent EPT/ptxnfc packet.";
            EPTPktCaptured.strNotreceivedExpData = "Tester yet to send EPT/ptxnfc packet!";
            StatusMsgsList.Add(EPTPktCaptured);

            StatusMessageElement GRQPktCaptured = new StatusMessageElement(MsgType.General_Request, false, 2, QIElements_List.str_PacketData);
            GRQPktCaptured.strReceivedExpData = "Tester sent GRQ/xcap packet.";
            GRQPktCaptured.strNotreceivedExpData = "Tester yet to send GRQ/xcap packet!";
            StatusMsgsList.Add(GRQPktCaptured);

            StatusMessageElement XCAPPktCaptured = new StatusMessageElement(MsgType.Power_Transmitter_Extended_Capability, false, 3, QIElements_List.str_PacketData);
            XCAPPktCaptured.strReceivedExpData = "BSUT sent XCAP packet.";
            XCAPPktCaptured.strNotreceivedExpData = "BSUT yet to send XCAP packet!";
            StatusMsgsList.Add(XCAPPktCaptured);

            return new StatusMessage(StatusMsgsList, 3);
        }
        /// <summary>
        /// Returns the first phase, in list order, that holds at least ten EPT packets whose first
        /// element is 0x0E, and stops at that match. It returns null when no phase qualifies or the
        /// list is empty, and a null list throws in the foreach.
        /// </summary>
        public QIPhaseControl finalEPTPhase(List<QIPhaseControl> qIPhaseControls)
        {
            QIPhaseControl _finalEPTPhase = null;
            foreach (QIPhaseControl phase in qIPhaseControls)
            {
                if (phase.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer && x.iMsgElements[0] != null
                                        && x.iMsgElements[0].ParamValue == 0x0E).Count >= 10)
                {
                    _finalEPTPhase = phase;
                    break;
                }
            }
            return _finalEPTPhase;
        }
        #endregion
    }
}
