/*
 * Runs one Power Tx test case in which the tester sends an RP4 packet carrying request bytes, and
 * then grades the capture. ExecuteTestcase starts the service. When the case is selected, it
 * appends a request type and two parameter bytes to the encoded case value, prompts the user,
 * waits for the Configuration and RP4 status messages and stores one QIvalidationhelper.
 * ValidateTest must follow it, because it reads only the first stored helper. The overload finds
 * the Negotiation_phase and its RP4 packet, then the Out_Localization phase's Configuration
 * packet. It combines a payload check with an ordering check on sub-result 1 and records
 * termination timing and the configuration check on sub-results 2 and 3.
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
    class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_011 : iTestCase
    {
        #region variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// One entry is appended per selected run, but ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation;
        #endregion

        #region constructor
        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_011()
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
            // Started on every call and paired with the Stop_Service call below, whether or not
            // the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> EnumData = new List<byte>();
                // need to pass Enum Value
                EnumData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PartnerResource);
                // The three bytes follow the encoded case value. The last two are what the payload
                // check expects back as 0x3A12: 0x3A first, then 0x12.
                EnumData.Add(0x04);//Req type
                EnumData.Add(0x3A);//Req Parameter
                EnumData.Add(0x12);//Req Parameter
                ObjComm.StartTestCase_V_1_3(17, CoilType.Power_Tx, SectionID.SEC_8_2, false, true, EnumData, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.Communication, CoilType.Power_Tx, true);
                ObjComm.Pol_UserInteractions(TestAction.Action, CoilType.Power_Tx, true);
                // Waits for the two status elements from AddStatusMsgs with the one-minute timing
                // parameter before the captured messages are fetched.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST_A_Subtest, CoilType.Power_Tx));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // Always false; the graded outcome is kept in TestResultObject.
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
                // Re-applies the result object's current TestResult after the overload has added
                // its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                // With no captured helper, none of the sub-results are created.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return stsflag;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool stsflag = false;
            try
            {
                // Sub-result 1 carries both payload and ordering. Sub-result 2 is termination
                // timing and sub-result 3 is the Configuration packet.
                QITestResult testfa = new QITestResult("TD_8_2_17 : Verify RP/4 packet", 1);
                QITestResult testfb = new QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QITestResult testfc = new QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);
                double tterm = 0;

                // A null Negotiation_phase sends validation to ValidateIllegalPacketsTermination
                // using the RP4 length.
                QIPhaseControl ping_qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);
                
                if (ping_qIPhase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ping_qIPhase, MsgType.RP4);
                    if (Illegal_pkt != null)
                    {
                        // VerifyRPP sets testfa first, so the payload branches below start from
                        // its result rather than from a fresh one.
                        ObjComm.objhelper.VerifyRPP(testfa, Illegal_pkt, 4);
                        // The Out_Localization phase is looked up relative to the RP4 phase's
                        // index.
                        QIPhaseControl CFG_qIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Out_Localization, ping_qIPhase.index);
                        if (CFG_qIPhase != null)
                        {
                            QIMsg CFG_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFG_qIPhase, MsgType.Configuration);
                            if (CFG_pkt != null)
                            {
                                //RP4 payload
                                QIMsgElement ele_rp4 = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.RP4_TEST_PARAM);
                                // Example: a decoded RP4_TEST_PARAM of 0x3A12 passes. A value of
                                // 0x3A13, or no element at all, goes to the else branch.
                                if (ele_rp4 != null && ele_rp4.ParamValue == 0x3A12)
                                {
                                    testfa.UpdateTestResult(TestResult.PASS);
                                    testfa.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + ele_rp4.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    // Set directly, as UpdateTestResult would keep the PASS from VerifyRPP.
                                    if (testfa.TestResult != TestResult.FAIL)
                                        testfa.TestResult = TestResult.NOT_COMPLETE;
                                    // When ele_rp4 is null, the null-conditional yields null and
                                    // the description ends at "0x".
                                    testfa.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + ele_rp4?.ParamValue.ToString("X"));
                                }
                                //RP next immediate to CFG
                                QIMsg nextmsg_cfg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFG_pkt, true, MsgDecodedEnum.MS_DEVICE_CLASS);
                                // Compares only message types. A failed payload result on testfa
                                // is kept here, so payload and ordering both decide its final state.
                                if (nextmsg_cfg?.msgType == Illegal_pkt.msgType)
                                {
                                    // Only a result that is still PASS gets the ordering
                                    // description. A NOT_COMPLETE or FAIL result from the payload
                                    // check is added unchanged.
                                    if (testfa.TestResult == TestResult.PASS)
                                    {
                                        testfa.UpdateTestResult(TestResult.PASS);
                                        testfa.UpdateTestDesc("RP packet is sent next immediate to CFG packet");
                                    }
                                    qITest.AddTest(testfa);
                                    // nextmsg_cfg is non-null here because its message type
                                    // matched.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testfa, nextmsg_cfg.GlobalPktIndex, nextmsg_cfg.dStartTime, nextmsg_cfg.dStopTime);
                                }
                                else
                                {
                                    testfa.UpdateTestResult(TestResult.NOT_COMPLETE);
                                    testfa.UpdateTestDesc("RP packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(testfa);
                                }
                                //Termination
                                AssersionMsg restart = qIvalidationhelper.FWassersionMsgs.Find(x => (x.msgType == MsgType.TPP && x.dStartTime > Illegal_pkt.dStartTime));
                                if (restart != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(testfb,restart, Illegal_pkt, ObjComm.m_MeasurementObj);
                                else
                                {
                                    // Without a TPP assertion, the first QUIET packet after the
                                    // RP4 start is used to measure T_terminate.
                                    QIMsg qpktend = qIvalidationhelper.qIMsgs.Find(x => (x.msgType == MsgType.QUIET && x.dStartTime > Illegal_pkt.dStartTime));
                                    if (qpktend != null)
                                        ObjComm.objhelper.GetT_terminate(testfb, qpktend, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    else
                                    {
                                        // Neither end marker appears after the RP4 packet, so
                                        // termination fails.
                                        testfb.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        testfb.UpdateTestResult(TestResult.FAIL);
                                    }

                                }
                                // testfb is added whichever termination path ran.
                                qITest.AddTest(testfb);
                                //CFG packet verify
                                ObjComm.objhelper.VerifyConfigurationPacket(testfc, CFG_pkt);
                                qITest.AddTest(testfc);
                            }
                            else
                            {
                                // On this path testfa, already set by VerifyRPP and possibly the
                                // payload check, is not added; only testfc is.
                                testfc.UpdateTestResult(TestResult.NOT_COMPLETE);
                                testfc.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(testfc);
                            }

                        }
                        else
                        {
                            // testfa's VerifyRPP result is likewise not added when the
                            // configuration phase is missing.
                            testfc.UpdateTestResult(TestResult.NOT_COMPLETE);
                            testfc.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(testfc);
                        }
                    }
                    else
                    {
                        testfa.UpdateTestResult(TestResult.NOT_COMPLETE);
                        testfa.UpdateTestDesc("Tester unable to send RP/4 packet");
                        qITest.AddTest(testfa);
                    }

                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(testfa, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.RP4));
                    qITest.AddTest(testfa);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and sub-results added before the throw remain on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InterfaceInfo, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return stsflag;
        }
        /// <summary>
        /// Element 1 waits for Configuration and element 2 for RP4, with a count of 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusmsgs = new List<StatusMessageElement>();
            StatusMessageElement cfg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.MS_DEVICE_CLASS);
            cfg.strReceivedExpData = "Tester sent Configuration packet.";
            cfg.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            lststatusmsgs.Add(cfg);
            StatusMessageElement rp4 = new StatusMessageElement(MsgType.RP4, false, 2, MsgDecodedEnum.MS_DEVICE_CLASS);
            rp4.strReceivedExpData = "Tester sent RP data packet.";
            rp4.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            lststatusmsgs.Add(rp4);
            return new StatusMessage(lststatusmsgs, 2);
        }
        #endregion
    }
}
