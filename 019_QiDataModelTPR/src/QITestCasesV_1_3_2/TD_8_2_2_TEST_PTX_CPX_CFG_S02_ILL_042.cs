/*
 * Runs one compliance scenario on the PTx coil: the tester sends a Prop/12 packet (qi_pkt_Prop12),
 * and the capture is then checked for that packet and for how the link ended after it.
 * ExecuteTestcase opens the service and, for a selected case, joins the decoded Ill_Pkts_XID_60
 * bytes with UpdatePayload(0xA4). It starts the section, starts polling, changes power, waits for
 * the Prop/12 packet and keeps the capture as a QIvalidationhelper. ValidateTest has to run after
 * that and reads only the first helper. It writes a packet subtest and a termination-time subtest
 * into the case's result, or NotCompleted when no capture was kept.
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
    internal class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_042 : iTestCase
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
        /// Initializes a new instance of the <see cref="TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_042"/> class.
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_042()
        {
            // Every tester call uses ObjComm, so replacing it through the setter changes which
            // config later runs use.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The empty list lets ValidateTest report NotCompleted rather than dereference null.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes the testcase.
        /// </summary>
        /// <returns><c>true</c> if test executed succesfully, <c>false</c> otherwise.</returns>
        public bool ExecuteTestcase()
        {
            bool testret = false;
            // The service opens before the selection check and closes at the end in both cases,
            // keyed by the test id.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // Unselected cases skip the tester steps and add no helper.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // The bytes decoded for Ill_Pkts_XID_60 come first, then UpdatePayload(0xA4)'s
                // bytes. A decoded {d1, d2} with an update {u1} gives {d1, d2, u1}.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Ill_Pkts_XID_60, -1);
                payload.AddRange(ObjComm.objhelper.UpdatePayload(0xA4));
                // Sent together with the PTx coil and the Cfg_AT5_S02 section.
                ObjComm.StartTestCase_V_1_3(2, CoilType.PTx, SectionID.Cfg_AT5_S02, false, true, payload);

                // Polling starts first, then the power change, both on PTx.
                ObjComm.Pol_UserInteractions(TestAction.StartPolling, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.Change_to_rpp_5watts, CoilType.PTx);
                // Waits with the one-minute timing value for the qi_pkt_Prop12 packet listed by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Keeps a snapshot tagged TD_8_2_2 and PTx. Repeat runs append more helpers, and
                // only index 0 is validated.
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
            // An empty list means no execution or no selection.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload below adds its subtests into the case's own result object.
                testret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result the object holds after the subtests back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // The result and the description are set together so the report shows the cause.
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

                testResult = new QiDataResultsModel.QITestResult("TD_8_2_2 : Verify Proprietary 12 packet", 1);
                testtermiantion = new QiDataResultsModel.QITestResult("TD_8_2_2 : Measure T_terminate");
                // Finds the load-modulation phase, with the fallback at the end covering its
                // absence.
                QIPhaseControl qipc = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.LoadModulation);
                if (qipc != null)
                {
                    // Looks for the qi_pkt_Prop12 packet in that phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qipc, MsgType.qi_pkt_Prop12, 0);
                    if (Illegal_pkt != null)
                    {
                        // Stores the packet's global index and its start and stop times on the
                        // subtest.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // PASS confirms only the capture. Termination timing is judged in its own
                        // subtest.
                        testResult.UpdateTestResult(TestResult.PASS);
                        testResult.UpdateTestDesc("Tester sent Prop/12 packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(testResult, true);

                        // Picks the first link-reestablished assertion strictly after the packet
                        // start, so an equal timestamp is not taken. When one is found, timing
                        // comes from the coil voltage.
                        AssersionMsg linkReestablished = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.AssertionMsg_LinkReestablished && x.dStartTime > Illegal_pkt.dStartTime);
                        if (linkReestablished != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(testtermiantion, linkReestablished, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Next it tries the first link-terminated message after the packet,
                            // from qIMsgs.
                            QIMsg assertionmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.AssertionMsg_LinkTerminated && x.dStartTime > Illegal_pkt.dStartTime);
                            if (assertionmsg != null)
                            {
                                // GetT_terminate writes the timing result into testtermiantion
                                // from this message, the packet and the measurement object.
                                ObjComm.objhelper.GetT_terminate(testtermiantion, assertionmsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // No terminating event after the packet gives a FAIL.
                                testtermiantion.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                testtermiantion.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        // This is reached on each branch above, so a captured packet gives two
                        // subtests.
                        qITest.AddTest(testtermiantion, true);
                    }
                    else
                    {
                        // Without the packet, only a NotCompleted packet subtest is added.
                        testResult.UpdateTestResult(TestResult.NotCompleted);
                        testResult.UpdateTestDesc("Tester unable to send Proprietary packet ,Verify the setup and rerun");
                        qITest.AddTest(testResult, true);
                    }
                }
                else
                {
                    // With no load-modulation phase, termination is checked using the
                    // qi_pkt_Prop12 message length, writing only testResult.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(testResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.qi_pkt_Prop12));
                    qITest.AddTest(testResult, true);
                }

            }
            catch (Exception ex)
            {
                // An exception ends validation and is logged with the test id. Subtests added
                // earlier remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Developer, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return testret;
        }
        /// <summary>
        /// Supplies the wait condition: a single qi_pkt_Prop12 element with texts for the received
        /// and missing states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> sme = new List<StatusMessageElement>();
            sme.Add(new StatusMessageElement(MsgType.qi_pkt_Prop12, false, 1, MsgDecodedEnum.NA)
            { strReceivedExpData = "Tester sent Prop/12 data packet.", strNotreceivedExpData = "Tester yet to send Prop/12 data packet, please adjust the coil!" });

            StatusMessage st = new StatusMessage(sme, 1);
            return (st);
        }
    }
}
