/*
 * Drives and judges one test case on the primary coil in which the tester, after its configuration
 * packet, sends a Specific Request packet during power transfer, and the system under test is
 * expected to stop power after it. ExecuteTestcase opens the tester service and turns a set of
 * flags into tester control bytes. It then starts section 18, waits for the configuration and
 * Specific Request packets, and stores the captured messages as one validation helper.
 * ValidateTest reads only the first stored helper, finds the power transfer phase and the
 * configuration phase before it, and adds up to three sub-results: packet order, termination time
 * and configuration packet. The helper list is the only state the two methods share, so
 * ExecuteTestcase has to run first or validation reports NOT_PERFORMED.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Each instance holds one capture list, and ValidateTest reads only its first entry, so a
    /// second ExecuteTestcase run on the same instance adds a helper that is never validated.
    /// </summary>
    class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_016 : iTestCase
    {
        /// <summary>
        /// Tester communication object from GetTesterCommCfgObject; every start, wait, capture and
        /// phase lookup below goes through it, so replacing it through ObjComm redirects the whole
        /// test.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test details supplied by the caller through testCase; they must be set before either
        /// method runs, since both read TestId and TestResultObject from them.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One entry per ExecuteTestcase run that found the case selected.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// The list is created here so ValidateTest can read Count even when ExecuteTestcase never
        /// added anything.
        /// </summary>
        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_016()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is started and stopped even when the case is not selected; in that case no
        /// helper is added and ValidateTest later reports NOT_PERFORMED.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Start service
            ObjComm.Start_Service(testCase.TestId);

            // check for result option is selected.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Initialize tester capabilities accordingly
                List<byte> TestCaseControls = new List<byte>();
                // The flags are combined with bitwise OR into one value; EnumDecodeV_1_3 turns
                // that value into the control byte list passed to StartTestCase_V_1_3 as its
                // capabilities.
                AdditionalTestcasesEnum_V_1_3 addTestCaseChoice = AdditionalTestcasesEnum_V_1_3.Reserved1 | AdditionalTestcasesEnum_V_1_3.CFG_PTx_Legal | AdditionalTestcasesEnum_V_1_3.CFG_PTx_Illegal_1 | AdditionalTestcasesEnum_V_1_3.CPX_T_terminate | AdditionalTestcasesEnum_V_1_3.CPX_NoOtherPrimary | AdditionalTestcasesEnum_V_1_3.CPX_MultiplePingsAfter;

                // Enum decoding for Additional test cases
                TestCaseControls = ObjComm.EnumDecodeV_1_3(addTestCaseChoice);

                // Start test case
                ObjComm.StartTestCase_V_1_3(18, coilType: CoilType.PRIMARY, ID: SectionID.IllBits, TestControlsExists: false, objASEICapabilities: TestCaseControls, loopcount: -1);

                // User interaction to call the alerts.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.TEST, CoilType.PRIMARY, true);

                // The TEST interaction for the primary coil runs before DISPLAY, and the wait
                // below starts only after both calls return.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.DISPLAY);

                // AddStatusMsgs supplies the two packet types to watch for and the prompts to show
                // while each is still missing; the wait is given the one-minute timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Update the selected coil in qi validation with respect to coil selected
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._a_TX_Coil, CoilType.PRIMARY));
            }

            // stop service
            ObjComm.Stop_Service(testCase.TestId);
            // The captured messages reach ValidateTest through qIvalidationhelpers, not through
            // this return value.
            return retval;
        }

        /// <summary>
        /// Checks the first stored capture and writes the overall outcome onto the case's
        /// TestResultObject; with no capture the case is set to NOT_PERFORMED with a setup hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_PERFORMED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retval;
        }

        /// <summary>
        /// Follows a chain of lookups: power transfer phase, then the Specific Request packet in
        /// it, then the configuration phase before it, then the configuration packet in that phase.
        /// A missing power transfer phase is handed to ValidateIllegalPacketsTermination. Any later
        /// missing link adds one NOT_PERFORMED sub-result and stops the checks, so only the full
        /// path adds all three sub-results. An exception is logged, and sub-results added before it
        /// stay on qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // The second argument numbers the sub-results 1 to 3, matching the order in which
                // the full path adds them.
                QITestResult RPP = new QITestResult("TD_8_2_18 : Verify SRQ/rpr packet", 1);
                QITestResult Tterminate = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);

                QITestResult CFG_Phase = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);

                // If no power transfer phase is found, control goes to the last else branch, which
                // judges the capture without any of the lookups below.
                QIPhaseControl con_PowerTransferphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
                if (con_PowerTransferphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(con_PowerTransferphase, MsgType.Specific_Request, 1);
                    if (Illegal_pkt != null)
                    {
                        // The configuration phase is searched relative to the power transfer
                        // phase's index, so the check uses the configuration that led into that
                        // power transfer.
                        QIPhaseControl con_CFGphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.CONFIGURATION_PTX, con_PowerTransferphase.index);
                        if (con_CFGphase != null)
                        {
                            QIMsg CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(con_CFGphase, MsgType.Configuration);
                            if (CFG != null)
                            {

                                // Takes the message that follows the configuration packet; its
                                // index and timing are attached to the order sub-result, so the
                                // report points at that packet whether or not it matches.
                                QIMsg Nextcoilvtg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFG, true, MsgDecodedEnum.DuringCFGSS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(RPP, Nextcoilvtg.GlobalPktIndex, Nextcoilvtg.dStartTime, Nextcoilvtg.dStopTime);
                                // Only message types are compared, so any Specific Request in that
                                // slot passes, not only the one found in the power transfer phase.
                                if (Nextcoilvtg.msgType == Illegal_pkt.msgType)
                                {
                                    RPP.UpdateTestResult(TestResult.PASS);
                                    // The text shows the start time, in milliseconds, of the
                                    // Specific Request found in power transfer, not the time of
                                    // the packet mapped above.
                                    RPP.UpdateTestDesc("SRQ packet is sent next after to CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSeconds));
                                    qITest.AddTest(RPP);
                                }
                                else
                                {
                                    RPP.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    RPP.UpdateTestDesc("SRQ packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(RPP);
                                }

                                // List.Find returns the first coil voltage assertion in list order
                                // whose start is strictly later than the Specific Request's start;
                                // that assertion is the reference for the termination time.
                                AssersionMsg nextillPrimcoilvtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.TX_COILVTG && x.dStartTime > Illegal_pkt.dStartTime);
                                if (nextillPrimcoilvtg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, nextillPrimcoilvtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // T_terminate is from the EPT
                                    QIMsg nextillEPTpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);// EPT is sent after illegal packet

                                    // When there is no such assertion, the first End Power
                                    // Transfer message starting after the Specific Request becomes
                                    // the reference instead.
                                    if (nextillEPTpkt != null)
                                    {
                                        // Tx terminate time is from the EPT
                                        ObjComm.objhelper.GetT_terminate(Tterminate, nextillEPTpkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // BSUT didn't terminate after illegal packet.
                                        Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        // Neither reference exists after the packet, so the
                                        // termination sub-result fails without a measured time.
                                        Tterminate.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // T_terminate measurements
                                qITest.AddTest(Tterminate);

                                // Verify CFG packet after illegal packet.
                                ObjComm.objhelper.VerifyConfigurationPacket(CFG_Phase, CFG);
                                // The configuration packet is checked and added whatever the order
                                // and termination outcomes were.
                                qITest.AddTest(CFG_Phase);
                            }
                            else
                            {
                                // no CFG packet is captured.
                                CFG_Phase.UpdateTestResult(TestResult.NOT_PERFORMED);
                                CFG_Phase.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(CFG_Phase);
                            }
                        }
                        else
                        {
                            CFG_Phase.UpdateTestResult(TestResult.NOT_PERFORMED);
                            CFG_Phase.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(CFG_Phase);
                        }
                    }
                    else
                    {
                        RPP.UpdateTestResult(TestResult.NOT_PERFORMED);
                        RPP.UpdateTestDesc("Tester unable to send SRQ/rpr packet");
                        qITest.AddTest(RPP);
                    }
                }
                else
                {
                    // With no power transfer phase, the shared helper judges the capture, given
                    // the Specific Request length from GetMsgLengthfromEnum, and writes onto the
                    // order sub-result.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(RPP, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Specific_Request));
                    qITest.AddTest(RPP);
                }
            }
            catch (Exception e)
            {
                // The log entry carries the test id; result keeps its initial value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + e);
            }
            return result;
        }

        /// <summary>
        /// Builds the watch list for waitforvalidMsgs: the configuration packet numbered 1 and the
        /// Specific Request numbered 2. Each has the text shown once it is seen and while it is
        /// still missing, and the element count is passed with the list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement CFG_STATUS = new StatusMessageElement(MsgType.Configuration, false, 1) { strReceivedExpData = "Tester sent Configuration packet.", strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!" };
            statusMessageElements.Add(CFG_STATUS);

            StatusMessageElement ILL_RPP_STATUS = new StatusMessageElement(MsgType.Specific_Request, false, 2) { strReceivedExpData = "Tester sent Specific Request data packet.", strNotreceivedExpData = "Tester yet to send Specific Request data packet, please adjust the coil!" };
            statusMessageElements.Add(ILL_RPP_STATUS);
            return new StatusMessage(statusMessageElements, statusMessageElements.Count);
        }


    }
}
