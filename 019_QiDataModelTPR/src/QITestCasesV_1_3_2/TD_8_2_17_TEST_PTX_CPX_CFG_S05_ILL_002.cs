/*
 * Runs one Power Tx test case and then grades the captured traffic against three sub-results.
 * ExecuteTestcase always starts and stops the service. Only when the case is selected does it
 * configure the tester with an encoded case value, prompt the user, wait for the Configuration and
 * SRR status messages and store one QIvalidationhelper built from the captured messages.
 * ValidateTest reads the first stored helper, so it must run after ExecuteTestcase; with no helper
 * it marks the case not complete. The overload finds the Communication5 phase and its SRR packet,
 * then the Out_Localization phase's Configuration packet, and records ordering, termination timing
 * and configuration checks on the result passed in.
 */
using System;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Shares the communication object, the test details and the captured-message helpers between
    /// ExecuteTestcase and ValidateTest.
    /// </summary>
    class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_002 : iTestCase
    {
        #region variables
        /// <summary>
        /// Filled by the constructor from GetTesterCommCfgObject(false); the ObjComm setter can
        /// replace it before a run.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one entry per selected run, and ValidateTest reads only index 0.
        /// A capture appended by a later call without replacing the list is therefore not graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation;
        #endregion

        #region constructor
        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Object of communication between application and hardware
        /// </summary>
        public TestCaseDetails testCase
        { set { testObj = value; } get { return testObj; } }
        public QI_TesterCommCfg ObjComm
        { set { m_ObjComm = value; } get { return m_ObjComm; } }
        public List<QIvalidationhelper> qIvalidationhelpers
        { set { _qivalidation = value; } get { return _qivalidation; } }
        #endregion

        #region Methods
        /// <summary>
        /// Executes the current Testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool stsflag = false;
            // Start_Service runs even when the case is not selected, and the Stop_Service call
            // below pairs with it on both paths.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> EnumData = new List<byte>();
                // need to pass Enum Value
                EnumData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Unsolicited_Srr_Rpr);
                // EnumData holds only the encoded case value here, with no request bytes appended
                // after it.
                ObjComm.StartTestCase_V_1_3(17, CoilType.Power_Tx, SectionID.SEC_8_2, false, true, EnumData, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.Communication, CoilType.Power_Tx, true);
                ObjComm.Pol_UserInteractions(TestAction.Action, CoilType.Power_Tx, true);
                // Waits for the two status elements from AddStatusMsgs with the one-minute timing
                // parameter, so Getupdatedmsgs on the next line reads whatever was captured by
                // then.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST_A_Subtest, CoilType.Power_Tx));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // stsflag is never set in this method, so it returns false; the outcome lives in
            // TestResultObject.
            return stsflag;
        }
        /// <summary>
        /// Validates the current testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool stsflag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                stsflag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result object's current TestResult back through UpdateTestResult after
                // the overload has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return stsflag;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool stsflag = false;
            try
            {
                // Sub-result 1 checks packet ordering, 2 checks termination timing and 3 checks
                // the Configuration packet. Which of them get added depends on how far the phase
                // and packet lookups succeed.
                QITestResult testfa = new QITestResult("TD_8_2_17 : Verify SRQ/rpr packet", 1);
                QITestResult testfb = new QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QITestResult testfc = new QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);
                double tterm = 0;

                // A null phase skips all ordering checks and falls to
                // ValidateIllegalPacketsTermination in the outer else branch.
                QIPhaseControl ping_qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Communication5);
                
                if (ping_qIPhase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ping_qIPhase, MsgType.SRR);
                    if (Illegal_pkt != null)
                    {
                        // The Out_Localization phase is looked up relative to the SRR phase's
                        // index, which ties the Configuration packet to the same session as the
                        // SRR packet.
                        QIPhaseControl CFG_qIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Out_Localization, ping_qIPhase.index);
                        if (CFG_qIPhase != null)
                        {
                            QIMsg CFG_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFG_qIPhase, MsgType.Configuration);
                            if (CFG_pkt != null)
                            {
                                //SRQ next immediate to CFG
                                QIMsg nextmsg_cfg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFG_pkt, true, MsgDecodedEnum.MS_DEVICE_CLASS);
                                // The null-conditional makes a missing next message fail the
                                // comparison. Only message types are compared, so any SRR-typed
                                // packet right after CFG passes.
                                if (nextmsg_cfg?.msgType == Illegal_pkt.msgType)
                                {
                                    testfa.UpdateTestResult(TestResult.PASS);
                                    testfa.UpdateTestDesc("SRQ packet is send next immediate to CFG packet");
                                    qITest.AddTest(testfa);
                                    // nextmsg_cfg is non-null here because its type matched.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testfa, nextmsg_cfg.GlobalPktIndex, nextmsg_cfg.dStartTime, nextmsg_cfg.dStopTime);
                                }
                                else
                                {
                                    testfa.UpdateTestResult(TestResult.NOT_COMPLETE);
                                    testfa.UpdateTestDesc("SRQ packet is not send next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(testfa);
                                }
                                //Termination
                                AssersionMsg restart = qIvalidationhelper.FWassersionMsgs.Find(x => (x.msgType == MsgType.TPP && x.dStartTime > Illegal_pkt.dStartTime));
                                if (restart != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(testfb, restart, Illegal_pkt, ObjComm.m_MeasurementObj);
                                else
                                {
                                    // Without a TPP assertion, the first QUIET packet after the
                                    // SRR start is used to measure T_terminate instead.
                                    QIMsg qpktend = qIvalidationhelper.qIMsgs.Find(x => (x.msgType == MsgType.QUIET && x.dStartTime > Illegal_pkt.dStartTime));
                                    if (qpktend != null)
                                        ObjComm.objhelper.GetT_terminate(testfb, qpktend, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    else
                                    {
                                        // Neither end marker was found after the SRR packet, so
                                        // termination is recorded as a failure.
                                        testfb.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        testfb.UpdateTestResult(TestResult.FAIL);
                                    }

                                }
                                qITest.AddTest(testfb);
                                //CFG packet verify
                                ObjComm.objhelper.VerifyConfigurationPacket(testfc, CFG_pkt);
                                qITest.AddTest(testfc);
                            }
                            else
                            {
                                // Only testfc is recorded on this path; testfa and testfb are not
                                // added.
                                testfc.UpdateTestResult(TestResult.NOT_COMPLETE);
                                testfc.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(testfc);
                            }

                        }
                        else
                        {
                            testfc.UpdateTestResult(TestResult.NOT_COMPLETE);
                            testfc.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(testfc);
                        }
                    }
                    else
                    {
                        testfa.UpdateTestResult(TestResult.NOT_COMPLETE);
                        testfa.UpdateTestDesc("Tester unable to send SRQ/rpr packet");
                        qITest.AddTest(testfa);
                    }

                }
                else
                {
                    // Without the expected phase, termination is judged by the helper using the
                    // SRR message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(testfa, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.SRR));
                    qITest.AddTest(testfa);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged; sub-results added before it stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InterfaceInfo, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return stsflag;
        }
        /// <summary>
        /// Builds the wait list in order: element 1 is the Configuration packet and element 2 is
        /// the SRR packet, with a count of 2. The variable named rp4 holds the SRR element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusmsgs = new List<StatusMessageElement>();
            StatusMessageElement cfg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.MS_DEVICE_CLASS);
            cfg.strReceivedExpData = "Tester sent Configuration packet.";
            cfg.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            lststatusmsgs.Add(cfg);
            StatusMessageElement rp4 = new StatusMessageElement(MsgType.SRR, false, 2, MsgDecodedEnum.MS_DEVICE_CLASS);
            rp4.strReceivedExpData = "Tester sent Specific Request data packet.";
            rp4.strNotreceivedExpData = "Tester yet to send Specific Request data packet, please adjust the coil!";
            lststatusmsgs.Add(rp4);
            return new StatusMessage(lststatusmsgs, 2);
        }
        #endregion
    }
}
