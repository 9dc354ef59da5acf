/*
 * Runs one Power Tx test case in which the tester sends an ADC authentication packet with two
 * request-parameter bytes, and then grades the capture. ExecuteTestcase starts the service. When
 * the case is selected, it appends the two bytes to the encoded case value, prompts the user,
 * waits for the Configuration and ADC status messages and stores one QIvalidationhelper.
 * ValidateTest reads only the first stored helper, so it must run after ExecuteTestcase. The
 * overload finds the Negotiation_phase and its ADCAuth packet and checks the request and parameter
 * fields. It then locates the Out_Localization phase's Configuration packet to grade ordering,
 * termination timing and the configuration check.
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
    class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_012 : iTestCase
    {
        #region variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected run appends one helper, and only index 0 is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation;
        #endregion

        #region constructor
        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_012()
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
            // Called on every run and matched by the Stop_Service call below on both paths.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> EnumData = new List<byte>();
                // need to pass Enum Value
                EnumData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ADC_AUTH);
                // Both appended bytes are 0x10. The payload check expects ADC_REQUEST_PARAM to
                // decode as 0x10.
                EnumData.Add(0x10);//Req Parameter
                EnumData.Add(0x10);//Req Parameter
                ObjComm.StartTestCase_V_1_3(17, CoilType.Power_Tx, SectionID.SEC_8_2, false, true, EnumData, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.Communication, CoilType.Power_Tx, true);
                ObjComm.Pol_UserInteractions(TestAction.Action, CoilType.Power_Tx, true);
                // Waits for the two status elements from AddStatusMsgs with the one-minute timing
                // parameter before Getupdatedmsgs reads the capture.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST_A_Subtest, CoilType.Power_Tx));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // Always false; the outcome is recorded on TestResultObject instead.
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
                // Re-applies the result object's TestResult after the overload has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture was stored, so the whole case is not complete and no sub-results
                // exist.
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
                // Sub-result 1 combines payload and ordering, 2 is termination timing and 3 is the
                // Configuration packet.
                QITestResult testfa = new QITestResult("TD_8_2_17 : Verify ADC/auth packet", 1);
                QITestResult testfb = new QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QITestResult testfc = new QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);
                double tterm = 0;

                // A null phase routes validation to ValidateIllegalPacketsTermination using the
                // ADCAuth length.
                QIPhaseControl ping_qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase);
                
                if (ping_qIPhase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ping_qIPhase, MsgType.ADCAuth);
                    if (Illegal_pkt != null)
                    {
                        //ADC payload
                        QIMsgElement ele_srq_req = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ADC_REQUEST);
                        QIMsgElement ele_srq_req_param = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ADC_REQUEST_PARAM);
                        // Example: ADC_REQUEST decoded as 2 with a parameter of 0x10 passes. A
                        // parameter of 0x11, or a missing parameter element (null compared with
                        // 0x10 is false), goes to NOT_COMPLETE.
                        if (ele_srq_req != null && ele_srq_req.ParamValue == 2 && ele_srq_req_param?.ParamValue == 0x10)
                        {
                            testfa.UpdateTestResult(TestResult.PASS);
                            testfa.UpdateTestDesc("Tester sent ADC data packet with Request as " + ele_srq_req.DecodedVal.ToString() + ", Request Parameter as 0x" + ele_srq_req_param.ParamValue.ToString("X"));
                        }
                        else
                        {
                            testfa.UpdateTestResult(TestResult.NOT_COMPLETE);
                            // The null-conditionals leave blank gaps in the description for any
                            // element that was not decoded.
                            testfa.UpdateTestDesc("Tester sent ADC data packet with Request as " + ele_srq_req?.DecodedVal.ToString() + ", Request Parameter as 0x" + ele_srq_req_param?.ParamValue.ToString("X"));
                        }
                        // The payload result is set before this lookup, but testfa is only added
                        // if the Configuration packet is also found.
                        QIPhaseControl CFG_qIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Out_Localization, ping_qIPhase.index);
                        if (CFG_qIPhase != null)
                        {
                            QIMsg CFG_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFG_qIPhase, MsgType.Configuration);
                            if (CFG_pkt != null)
                            {
                                //ADC next immediate to CFG
                                QIMsg nextmsg_cfg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFG_pkt, true, MsgDecodedEnum.MS_DEVICE_CLASS);
                                // A failed payload result is kept here, so testfa's final
                                // state depends on both payload and ordering.
                                if (nextmsg_cfg?.msgType == Illegal_pkt.msgType)
                                {
                                    // Only a result still at PASS gets the ordering description
                                    // with the ADC packet's start time. A NOT_COMPLETE payload
                                    // result is added unchanged.
                                    if (testfa.TestResult == TestResult.PASS)
                                    {
                                        testfa.UpdateTestResult(TestResult.PASS);
                                        testfa.UpdateTestDesc("ADC packet is sent next immediate to CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                    }
                                    qITest.AddTest(testfa);
                                    // nextmsg_cfg is non-null here because its type matched.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testfa, nextmsg_cfg.GlobalPktIndex, nextmsg_cfg.dStartTime, nextmsg_cfg.dStopTime);
                                }
                                else
                                {
                                    testfa.UpdateTestResult(TestResult.NOT_COMPLETE);
                                    testfa.UpdateTestDesc("ADC packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(testfa);
                                }
                                //Termination
                                AssersionMsg restart = qIvalidationhelper.FWassersionMsgs.Find(x => (x.msgType == MsgType.TPP && x.dStartTime > Illegal_pkt.dStartTime));
                                if (restart != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(testfb, restart, Illegal_pkt, ObjComm.m_MeasurementObj);
                                else
                                {
                                    // The fallback is the first QUIET packet after the ADC start.
                                    QIMsg qpktend = qIvalidationhelper.qIMsgs.Find(x => (x.msgType == MsgType.QUIET && x.dStartTime > Illegal_pkt.dStartTime));
                                    if (qpktend != null)
                                        ObjComm.objhelper.GetT_terminate(testfb, qpktend, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    else
                                    {
                                        // With no end marker after the ADC packet, termination
                                        // fails.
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
                                // Only testfc is added here, so the payload result in testfa is
                                // not reported.
                                testfc.UpdateTestResult(TestResult.NOT_COMPLETE);
                                testfc.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(testfc);
                            }

                        }
                        else
                        {
                            // The payload result already in testfa is dropped on this path as
                            // well.
                            testfc.UpdateTestResult(TestResult.NOT_COMPLETE);
                            testfc.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(testfc);
                        }
                    }
                    else
                    {
                        testfa.UpdateTestResult(TestResult.NOT_COMPLETE);
                        testfa.UpdateTestDesc("Tester unable to send ADC/auth data packet");
                        qITest.AddTest(testfa);
                    }

                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(testfa, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ADCAuth));
                    qITest.AddTest(testfa);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged only; sub-results added before the throw stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.InterfaceInfo, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return stsflag;
        }
        /// <summary>
        /// Element 1 waits for Configuration and element 2 for ADCAuth, with a count of 2; the
        /// variable named rp4 holds the ADC element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusmsgs = new List<StatusMessageElement>();
            StatusMessageElement cfg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.MS_DEVICE_CLASS);
            cfg.strReceivedExpData = "Tester sent Configuration packet.";
            cfg.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            lststatusmsgs.Add(cfg);
            StatusMessageElement rp4 = new StatusMessageElement(MsgType.ADCAuth, false, 2, MsgDecodedEnum.MS_DEVICE_CLASS);
            rp4.strReceivedExpData = "Tester sent ADC data packet.";
            rp4.strNotreceivedExpData = "Tester yet to send ADC data packet, please adjust the coil!";
            lststatusmsgs.Add(rp4);
            return new StatusMessage(lststatusmsgs, 2);
        }
        #endregion
    }
}
