/*
 * Runs one compliance scenario on the PTx coil: the tester sends an XID packet (qi_pkt_XID), and
 * the capture is then checked for that packet and for how the link ended after it. ExecuteTestcase
 * opens the service and, for a selected case, joins the decoded Ill_Pkts_XID_2 bytes with an
 * updated payload. It starts the test section, starts polling, changes power, waits for the packet
 * and stores the capture as a QIvalidationhelper. ValidateTest must follow. It uses only the first
 * stored helper and records a packet subtest and a termination-time subtest in the case's result
 * object, or NotCompleted when nothing was captured.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using static QiDataModelTPR.StatusMessage;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Both ExecuteTestcase and ValidateTest dereference testCase, so the caller must assign it
    /// before calling either one.
    /// </summary>
    internal class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_040 : iTestCase
    {
        /// <summary>
        /// Gets or sets the test case.
        /// </summary>
        /// <value>The test case.</value>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Gets or sets the object comm.
        /// </summary>
        /// <value>The object comm.</value>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// Gets or sets the qi validation helpers.
        /// </summary>
        /// <value>The qi validation helpers.</value>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// The m object comm
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// The test object
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// The qivalidation
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_040"/> class.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_040()
        {
            // Every call goes through ObjComm, so replacing it through the public setter affects
            // later runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list lets ValidateTest detect that nothing was captured rather than failing
            // on null.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes the testcase.
        /// </summary>
        /// <returns><c>true</c> if test executed succesfully, <c>false</c> otherwise.</returns>
        public bool ExecuteTestcase()
        {
            bool testret = false;
            // The service is opened ahead of the selection check and closed at the end of the
            // method in both cases, keyed by the test id.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected case skips the tester work and adds no helper, which later leads to
            // NotCompleted.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // Decoded bytes come first and UpdatePayload(0x81)'s bytes are appended. A decoded
                // {d1, d2} with an update {u1} gives {d1, d2, u1}. The list created on the line
                // above is replaced here.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Ill_Pkts_XID_2, -1);
                payload.AddRange(ObjComm.objhelper.UpdatePayload(0x81));
                // The combined payload is the last argument, sent with the PTx coil and the
                // Cfg_AT5_S02 section.
                ObjComm.StartTestCase_V_1_3(2, CoilType.PTx, SectionID.Cfg_AT5_S02, false, true, payload);

                // Polling starts before the power change, both on the PTx coil.
                ObjComm.Pol_UserInteractions(TestAction.StartPolling, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.Change_to_rpp_5watts, CoilType.PTx);
                // Waits using the one-minute timing value, the firmware update count and the
                // single XID expectation from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores a snapshot of the captured messages tagged TD_8_2_2 and PTx. Later runs
                // on the same instance append more helpers, but only index 0 is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_2_2, CoilType.PTx));
            }


            ObjComm.Stop_Service(testCase.TestId.ToString());
            return testret;
        }

        /// <summary>
        /// Validates the test.
        /// </summary>
        /// <returns><c>true</c> if test validated successfully, <c>false</c> otherwise.</returns>
        public bool ValidateTest()
        {
            bool testret = false;
            // An empty list means there was no run or no selection.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload below writes its subtests into the case's own result object.
                testret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result value the object holds after validation back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // The result and the description are both set so the report states why the case is
                // incomplete.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }


            return testret;
        }

        /// <summary>
        /// Validates the test.
        /// </summary>
        /// <param name="qITest">The qi test.</param>
        /// <param name="qIvalidationhelper">The qi validationhelper.</param>
        /// <returns><c>true</c> if test validated successfully, <c>false</c> otherwise.</returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testret = false;
            try
            {
                QiDataResultsModel.QITestResult testResult;
                QiDataResultsModel.QITestResult testtermiantion;

                testResult = new QiDataResultsModel.QITestResult("TD_8_2_2 : Verify XID packet", 1);
                testtermiantion = new QiDataResultsModel.QITestResult("TD_8_2_2 : Measure T_terminate");
                // Finds the load-modulation phase. When it is missing, the ID-based fallback at
                // the end is used.
                QIPhaseControl qipc = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.LoadModulation);
                if (qipc != null)
                {
                    // Looks within that phase for the tester's qi_pkt_XID packet.
                    QIMsg Diff_NonQualified_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qipc, MsgType.qi_pkt_XID, 0);
                    if (Diff_NonQualified_Pkt != null)
                    {
                        // Attaches the packet's global index and its start and stop times to the
                        // subtest for the report.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult, Diff_NonQualified_Pkt.GlobalPktIndex, Diff_NonQualified_Pkt.dStartTime, Diff_NonQualified_Pkt.dStopTime);
                        // PASS only confirms that the packet was captured. The termination subtest
                        // is judged separately.
                        testResult.UpdateTestResult(TestResult.PASS);
                        testResult.UpdateTestDesc("Tester sent XID packet at " + StaticHelpers.FormatTime(Diff_NonQualified_Pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(testResult, true);

                        // Takes the first link-reestablished assertion that starts strictly after
                        // the packet start; an equal timestamp does not match. When one is found,
                        // timing is taken from the coil voltage.
                        AssersionMsg linkReestablished = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.AssertionMsg_LinkReestablished && x.dStartTime > Diff_NonQualified_Pkt.dStartTime);
                        if (linkReestablished != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testtermiantion, linkReestablished, Diff_NonQualified_Pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Falls back to the first link-terminated message after the packet,
                            // taken from qIMsgs instead of the firmware assertion list.
                            QIMsg assertionmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.AssertionMsg_LinkTerminated && x.dStartTime > Diff_NonQualified_Pkt.dStartTime);
                            if (assertionmsg != null)
                            {
                                // GetT_terminate fills testtermiantion from this message, the
                                // packet and the measurement object.
                                ObjComm.objhelper.GetT_terminate(testtermiantion, assertionmsg, Diff_NonQualified_Pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // When no terminating event follows the packet, the termination
                                // subtest fails.
                                testtermiantion.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                testtermiantion.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // This is reached on every branch above, so a found packet produces two
                        // subtests.
                        qITest.AddTest(testtermiantion, true);
                    }
                    else
                    {
                        // A missing XID packet leaves a single NotCompleted subtest, and no timing
                        // is measured.
                        testResult.UpdateTestResult(TestResult.NotCompleted);
                        testResult.UpdateTestDesc("Tester unable to send Extended identification packet ,Verify the setup and rerun");
                        qITest.AddTest(testResult, true);
                    }
                }
                else
                {
                    // Without a load-modulation phase, the helper checks termination using the
                    // qi_pkt_XID message length and fills only testResult.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(testResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.qi_pkt_XID));
                    qITest.AddTest(testResult, true);
                }


            }
            catch (Exception ex)
            {
                // An exception stops validation and is logged with the test id. Subtests added
                // before it remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return testret;
        }
        /// <summary>
        /// Provides the wait condition: one qi_pkt_XID element, with texts for the received and
        /// still-missing states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> sme = new List<StatusMessageElement>();
            sme.Add(new StatusMessageElement(MsgType.qi_pkt_XID, false, 1, MsgDecodedEnum.NA)
            { strReceivedExpData = "Tester sent XID data packet.", strNotreceivedExpData = "Tester yet to send XID data packet, please adjust the coil!" });

            StatusMessage st = new StatusMessage(sme, 1);
            return (st);
        }

    }
}
