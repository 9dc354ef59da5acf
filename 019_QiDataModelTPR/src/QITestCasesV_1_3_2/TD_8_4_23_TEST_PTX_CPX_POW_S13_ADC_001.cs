/*
 * Runs an authentication-related compliance case only when the operator answers No to whether the
 * PTx supports authentication. A Yes sets the result to NA and captures nothing. For a No, the
 * code arms a looping packet on the tester and starts on the sense coil. It then waits for
 * communication and an ADC authentication data packet and stores the capture. ValidateTest checks
 * the ADC packet's lower bits and timing, then checks the spacing of the first five ADC data
 * packets and whether each one is answered. The MPP and EPP25 app modes only change the label
 * prefix from TD_8_4_23 to TD_8_4_24.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest. It either appends the single capture that
    /// validation reads, or sets NA, which validation then leaves in place.
    /// </summary>
    class TD_8_4_23_TEST_PTX_CPX_POW_S13_ADC_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value;}
        }
        /// <summary>
        /// At most one capture is appended per execution, and only index 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List< QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation =  value; }
        }
        /// <summary>
        /// The helper list starts empty, which lets ValidateTest tell a skipped or failed capture
        /// apart from a real one.
        /// </summary>
        public TD_8_4_23_TEST_PTX_CPX_POW_S13_ADC_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List< QIvalidationhelper>();
        }

        /// <summary>
        /// The operator prompt comes before Start_Service, so a Yes answer never starts or stops
        /// the service. nBreak is returned as false on both branches.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool nBreak = false;
            DialogResult result = AppFrameWork.FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk,
                                                                  System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null);
            if (result == DialogResult.No)
            {
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // One packet with a two-byte payload and no preamble is built here. It is
                    // handed to LoopPacketwithTimer after ClearPrevTestCase, so it is armed before
                    // the test case starts.
                    List<QiPacket> packets = new List<QiPacket>();
                    QiPacket pckt = new QiPacket(3, 0, 0x25, 0x00,false,false);
                    pckt.payload = new List<byte>() { 0x10, 0x0F };
                    pckt.PreambleCount = 0;
                    packets.Add(pckt);
                    CoilType coilused = CoilType.SenseCoil;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.PrimaryCell, packets);
                    // Case number 23 in section 8.4 is passed on to the tester. The two flags and
                    // the null argument are forwarded unchanged, and their meaning lies in
                    // StartTestCase_V_1_3.
                    ObjComm.StartTestCase_V_1_3(23, coilused, SectionID.Sec8_4, true, false,null);
                    // The tester is stopped on the reference coil and then started on the sense
                    // coil that the rest of this case uses.
                    ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.ReferenceCoil5V, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Start, coilused, true, true);
                    // The wait limit comes from the two-minute timing parameter. Afterwards the
                    // captured messages are stored whether or not both expected packets were seen.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main, coilused));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 PTx's not supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            return nBreak;
        }
        /// <summary>
        /// The else-if keeps an NA set during execution. An empty helper list becomes Incomplete
        /// only when the case was not marked NA.
        /// </summary>
        public bool ValidateTest()
        {
            bool nBreak = false;
            if(qIvalidationhelpers.Count > 0)
            {
            nBreak = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return nBreak;
        }

        /// <summary>
        /// Sub-results are added in check order, and the Power Transfer Phase and ADC results are
        /// appended last. An exception is logged, and the results added before it are kept.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool nBreak = false;
            try
            {
                QITestResult qITest_TPhase = new QITestResult("TD_8_4_23 : Verify Power Transfer Phase", (int)RequirementEnum.REQ1);
                QITestResult qITest_reqained_adc_0F = new QITestResult("TD_8_4_23 : Verify ADC/auth packet", (int)RequirementEnum.REQ2);
                QITestResult qITest_reqained_adc_ACK = null;

                if (QIHelper.QIAppmode == QIAppMode.MPP || QIHelper.QIAppmode == QIAppMode.EPP25)
                {
                    qITest_TPhase = new QITestResult("TD_8_4_24 : Verify Power Transfer Phase", (int)RequirementEnum.REQ1);
                    qITest_reqained_adc_0F = new QITestResult("TD_8_4_24 : Verify ADC/auth packet", (int)RequirementEnum.REQ2);
                    qITest_reqained_adc_ACK = null;
                }
                // Looks for the phase-two section that contains an ADC authentication data packet.
                // Without it, the phase result becomes Incomplete and no response checks run.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Two, 0, 0, MsgType.ADC_authenticationdata);
                if (qIPhaseControl != null)
                {
                    {
                        qITest_TPhase.UpdateTestResult(TestResult.PASS);
                        // Two packets are located. The first is an authentication-control packet
                        // whose decoded result is 0, used as the timing reference. The second is
                        // an ADC data packet whose upper-bits element decodes to 0x02.
                        QIMsg expectedQIpacket_ADCout = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.ADC_authenticationcontrol, MsgDecodedEnum.AdCAuthneticationResult, 0);
                        QIMsg expectedQIpacket = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.ADC_authenticationdata, MsgDecodedEnum.ADCupper4bits, 0x02);
                        List<QIMsg> qIMsgs;
                        if (expectedQIpacket != null)
                        {
                            // The ADC check passes only when the packet's lower-bits element
                            // exists and decodes to exactly 0x0F. A missing element gives
                            // Incomplete and is shown as NA in the description.
                            QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(expectedQIpacket.iMsgElements, MsgDecodedEnum.ADCLowerbits);
                            if (qIMsgElement == null || qIMsgElement.DecodedVal != 0x0F)
                                qITest_reqained_adc_0F.UpdateTestResult(TestResult.INCOMPLETE);
                            else
                                qITest_reqained_adc_0F.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_reqained_adc_0F, expectedQIpacket.GlobalPktIndex, expectedQIpacket.dStartTime, expectedQIpacket.dStopTime);
                            qITest_reqained_adc_0F.UpdateTestDesc("Tester set ADC/auth parameter to 0x" + (qIMsgElement != null ? qIMsgElement.ParamValue.ToString("X") : "NA") + " expected is 0x0F.");
                        }
                        else
                        {
                            qITest_reqained_adc_0F.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest_reqained_adc_0F.UpdateTestDesc("Tester failed to send ADC data packet.");
                            qITest.AddTest(qITest_reqained_adc_0F);
                        }
                        // The timing check needs the control packet, the data packet and a Pass
                        // from the 0x0F check. If the control packet is missing, the 0x0F verdict
                        // stands alone.
                        if (expectedQIpacket_ADCout != null && expectedQIpacket != null && qITest_reqained_adc_0F.TestResult == TestResult.PASS)
                        {
                            // Timing is judged only after the 0x0F check passed. The ADC packet must start
                            // strictly between 1 and 5 time units after the authentication-control
                            // packet; with control at 10.0 only 11.0 to 15.0 exclusive passes. A
                            // time outside it is noted in the description; the Pass stays.
                            if (expectedQIpacket.dStartTime > expectedQIpacket_ADCout.dStartTime + 1 && expectedQIpacket.dStartTime < expectedQIpacket_ADCout.dStartTime + 5)
                                qITest_reqained_adc_0F.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_reqained_adc_0F.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest_reqained_adc_0F.UpdateTestDesc("ADC packet is observed at " + StaticHelpers.FormatTime(expectedQIpacket.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(expectedQIpacket_ADCout.dStartTime + 1) + "~" + StaticHelpers.FormatTime(expectedQIpacket_ADCout.dStartTime + 5) + " ]");
                        }

                        // Gathers every ADC authentication data packet in the phase, including the
                        // one checked above. The response checks below need at least five of them.
                        qIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType.ADC_authenticationdata);

                        if (qIMsgs.Count >= 5)
                        {
                            int teststep = (int)RequirementEnum.REQ3;
                            // Checks exactly the first five packets. The gap to the next packet is
                            // checked only when a next packet exists. With exactly five packets,
                            // the fifth has no successor, so four gaps are checked. With seven,
                            // five gaps are checked.
                            for (int i = 0; i < 5; i++)
                            {
                                if (i + 1 < qIMsgs.Count)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(qITest_reqained_adc_0F, qIMsgs[i], qIMsgs[i + 1], 3, false, 2, false);
                                // Each of the five responses gets its own result object. All five
                                // share the REQ3 step number, because teststep is never advanced.
                                qITest_reqained_adc_ACK = new QITestResult("TD_8_4_23 : Verify Response of ADC/auth packet", teststep);
                                if (QIHelper.QIAppmode == QIAppMode.MPP || QIHelper.QIAppmode == QIAppMode.EPP25)
                                {
                                    qITest_reqained_adc_ACK = new QITestResult("TD_8_4_24 : Verify Response of ADC/auth packet", teststep);
                                }
                                // Looks for the packet that answers this ADC packet within the
                                // phase. A Status or End_Power_Transfer answer passes, any other
                                // answer type fails, and no answer at all gives Incomplete.
                                QIMsg expectedQIpacket_resp = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, qIMsgs[i], MsgDecodedEnum.All);
                                if (expectedQIpacket_resp != null)
                                {
                                    if (expectedQIpacket_resp != null && expectedQIpacket_resp.msgType == MsgType.Status || ((expectedQIpacket_resp != null) && (expectedQIpacket_resp.msgType == MsgType.End_Power_Transfer)))
                                        qITest_reqained_adc_ACK.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITest_reqained_adc_ACK.UpdateTestResult(TestResult.FAIL);
                                    qITest_reqained_adc_ACK.UpdateTestDesc("Response generated for ADC/auth data packet is " + expectedQIpacket_resp.msgType.ToString() + " at " + StaticHelpers.FormatTime(expectedQIpacket_resp.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_reqained_adc_ACK, expectedQIpacket_resp.GlobalPktIndex, expectedQIpacket_resp.dStartTime, expectedQIpacket_resp.dStopTime);
                                }
                                else
                                {
                                    qITest_reqained_adc_ACK.UpdateTestResult(TestResult.INCOMPLETE);
                                    qITest_reqained_adc_ACK.UpdateTestDesc("No response is generated for ADC/auth data packet at " + StaticHelpers.FormatTime(qIMsgs[i].dStartTime));
                                }
                                qITest.AddTest(qITest_reqained_adc_ACK);
                            }
                        }
                        else
                        {
                            // With fewer than five ADC packets, a single Incomplete response
                            // result replaces the five per-packet checks.
                            qITest_reqained_adc_ACK = new QITestResult("TD_8_4_23 : Verify Response of ADC/auth packet", (int)RequirementEnum.REQ3);
                            if (QIHelper.QIAppmode == QIAppMode.MPP || QIHelper.QIAppmode == QIAppMode.EPP25)
                            {
                                qITest_reqained_adc_ACK = new QITestResult("TD_8_4_24 : Verify Response of ADC/auth packet", (int)RequirementEnum.REQ3);
                            }

                            qITest_reqained_adc_ACK.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest_reqained_adc_ACK.UpdateTestDesc("Tester unable to send atleast 5 ADC packets to take the responses.");
                            qITest.AddTest(qITest_reqained_adc_ACK);
                        }
                    }
                }
                else
                {
                    qITest_TPhase.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest_TPhase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADC packet.");
                }

                qITest.AddTest(qITest_TPhase);
                qITest.AddTest(qITest_reqained_adc_0F);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);
            }
            return nBreak;
        }
        /// <summary>
        /// Lists the two packets the wait in ExecuteTestcase watches for: any CommandExt, then any
        /// ADC authentication data packet, with no expected value. Each element carries the
        /// operator text shown when it is seen or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgElement_1 = new List<StatusMessageElement>();

            StatusMessageElement StsMsgEle1 = new StatusMessageElement(MsgType.CommandExt, false, 1, MsgDecodedEnum.All);
            StsMsgEle1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            StsMsgEle1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsgElement_1.Add(StsMsgEle1);

            StatusMessageElement StsMsgEle2 = new StatusMessageElement(MsgType.ADC_authenticationdata, false, 2, MsgDecodedEnum.All, null);
            StsMsgEle2.strReceivedExpData = "Tester sent ADC data packet.";
            StsMsgEle2.strNotreceivedExpData = "Tester yet to send ADC data packet, please adjust the coil!";
            lstStatusMsgElement_1.Add(StsMsgEle2);

            // The required count equals the number of elements, so both packets must be seen.
            return new StatusMessage(lstStatusMsgElement_1, lstStatusMsgElement_1.Count);
        }
    }
}
