/*
 * Runs one compliance scenario on the PTx coil: the tester sends a Prop/7 data packet
 * (qi_pkt_PropRx), and the capture is then checked for that packet and for how the link ended
 * after it. ExecuteTestcase opens the service and, for a selected case, builds a byte payload,
 * starts the test section, starts polling, changes power and waits for the packet. It then stores
 * the captured messages as a QIvalidationhelper. ValidateTest must run afterwards. It reads only
 * the first stored helper and writes a packet subtest and a termination-time subtest into the
 * case's result object, or marks the case NotCompleted when nothing was stored.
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
    internal class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_039 : iTestCase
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
        /// ExecuteTestcase fills this field with UpdatePayload(0x78), replacing it on each run. The
        /// list sent to the tester is built separately, with 0x78 in front of these bytes.
        /// </summary>
        List<byte> payload = new List<byte>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_039"/> class.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_039()
        {
            // Every call in the class goes through ObjComm, so assigning the public setter later
            // replaces this config for the following runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty, so ValidateTest sees zero entries and reports NotCompleted
            // instead of failing on a null list.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes the testcase.
        /// </summary>
        /// <returns><c>true</c> if test executed succesfully, <c>false</c> otherwise.</returns>
        public bool ExecuteTestcase()
        {
            bool testret = false;
            // The service is opened before the selection check and closed at the end of the method
            // either way, so an unselected case still starts and stops it under its id.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // Only a selected case drives the tester and stores a helper. Otherwise the list stays
            // as it was, empty on a fresh instance.
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(0x78);
                // The byte 0x78 goes first and UpdatePayload's bytes follow. If that call returned
                // {a, b}, ext becomes {0x78, a, b}.
                List<byte> ext = new List<byte> { 0x78 };
                ext.AddRange(payload);
                // The assembled list goes out as the last argument, together with the PTx coil and
                // the Cfg_AT5_S02 section.
                ObjComm.StartTestCase_V_1_3(2, CoilType.PTx, SectionID.Cfg_AT5_S02, false, true, ext);
                // Polling is started before the power-change step, and both requests target the
                // PTx coil.
                ObjComm.Pol_UserInteractions(TestAction.StartPolling, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.Change_to_rpp_5watts, CoilType.PTx);

                // Waits on the tester using the one-minute timing value, the firmware update count
                // and the expectation from AddStatusMsgs, which names the Prop/7 packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the captured messages into a helper tagged TD_8_2_2 and PTx. Repeated
                // runs on one instance append more helpers, but validation reads only index 0.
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
            // Zero helpers means ExecuteTestcase did not run or the case was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload below adds its subtests straight into the case's own result object.
                testret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result value the object holds after the subtests were added back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Sets both the result and a description so the report explains that no capture
                // exists.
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
            QiDataResultsModel.QITestResult testResult;
            QiDataResultsModel.QITestResult testtermiantion;
            bool testret = false;

            try
            {
                testResult = new QiDataResultsModel.QITestResult("TD_8_2_2 : Verify Proprietary/7 packet", 1);
                testtermiantion = new QiDataResultsModel.QITestResult("TD_8_2_2 : Measure T_terminate");
                // Looks for the load-modulation phase in the captured phase control. When there is
                // none, the fallback check further down is used instead.
                QIPhaseControl qipc = ObjComm.objhelper.GetExpectedQIphase((qIvalidationhelper.QIPhaseControl), Phase_Type.LoadModulation);
                if (qipc != null)
                {
                    // Searches that phase for a qi_pkt_PropRx packet, which the status texts and
                    // descriptions call Prop/7.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qipc, MsgType.qi_pkt_PropRx, 0);
                    if (Illegal_pkt != null)
                    {
                        // Copies the packet's global index and its start and stop times onto the
                        // subtest so the report can point at it.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // PASS here only records that the tester's packet was captured. The
                        // termination subtest is separate and can still fail.
                        testResult.UpdateTestResult(TestResult.PASS);
                        testResult.UpdateTestDesc("Tester sent Prop/7 packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(testResult, true);

                        // List.Find returns the first link-reestablished assertion whose start is
                        // strictly later than the packet's, so one stamped at exactly the packet
                        // start is skipped. When one is found, T_terminate comes from the coil
                        // voltage.
                        AssersionMsg linkReestablished = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.AssertionMsg_LinkReestablished && x.dStartTime > Illegal_pkt.dStartTime);
                        if (linkReestablished != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testtermiantion, linkReestablished, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // The second choice is the first link-terminated message after the
                            // packet, searched in qIMsgs rather than in the firmware assertion
                            // list.
                            QIMsg assertionmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.AssertionMsg_LinkTerminated && x.dStartTime > Illegal_pkt.dStartTime);
                            if (assertionmsg != null)
                            {
                                // GetT_terminate fills testtermiantion from this message, the
                                // packet and the measurement object.
                                ObjComm.objhelper.GetT_terminate(testtermiantion, assertionmsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither event follows the packet, the termination subtest
                                // is marked FAIL.
                                testtermiantion.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                testtermiantion.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        // This is reached on each of the three branches above, so a captured
                        // packet yields two subtests.
                        qITest.AddTest(testtermiantion, true);
                    }
                    else
                    {
                        // Without the packet, only the packet subtest is added, as NotCompleted,
                        // and no termination timing is attempted.
                        testResult.UpdateTestResult(TestResult.NotCompleted);
                        testResult.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(testResult, true);
                    }
                }
                else
                {
                    // This fallback runs when no load-modulation phase exists. The helper checks
                    // termination from the captured data, given the qi_pkt_PropRx message length,
                    // and writes only into testResult.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(testResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.qi_pkt_PropRx));
                    qITest.AddTest(testResult, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation. It is logged with the test id, and subtests
                // already added stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return testret;
        }
        /// <summary>
        /// Builds the expectation passed to waitforvalidMsgs: one element for qi_pkt_PropRx,
        /// carrying the texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> sme = new List<StatusMessageElement>();
            sme.Add(new StatusMessageElement(MsgType.qi_pkt_PropRx, false, 1, MsgDecodedEnum.NA)
            { strReceivedExpData = "Tester sent Prop/7 data packet.", strNotreceivedExpData = "Tester yet to send Prop/7 data packet, please adjust the coil!" });

            StatusMessage st = new StatusMessage(sme, 1);
            return (st);
        }
    }
}
