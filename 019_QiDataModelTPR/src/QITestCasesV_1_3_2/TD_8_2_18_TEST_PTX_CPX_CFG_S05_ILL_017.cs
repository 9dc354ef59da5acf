/*
 * Drives and judges one primary-coil test case in which the tester sends a General Request packet
 * during power transfer after its configuration packet, and the system under test is expected to
 * stop power after it. ExecuteTestcase starts the service, turns a smaller flag set into tester
 * control bytes, starts section 18, waits for the configuration and General Request packets, and
 * stores the capture as a validation helper. ValidateTest takes the first stored helper and
 * locates the power transfer phase, the General Request in it, and the configuration phase and
 * packet before it. It then records up to three sub-results: the request content and order, the
 * termination time, and the configuration packet. The list filled by ExecuteTestcase is the only
 * link between the two methods, so an empty list makes validation report NOT_PERFORMED.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// ValidateTest reads only the first captured helper, so repeated ExecuteTestcase runs on one
    /// instance do not change what is judged.
    /// </summary>
    class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_017 : iTestCase
    {
        /// <summary>
        /// Tester communication object obtained in the constructor; service control, capture,
        /// message retrieval and all phase and packet lookups go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Caller-supplied test details; TestId and TestResultObject are read from them in both
        /// methods, so they must be assigned first.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is added per selected run of ExecuteTestcase.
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
        /// Creating the list here lets ValidateTest take the empty branch instead of failing when
        /// nothing was captured.
        /// </summary>
        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_017()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The capture happens only when the case's result option is selected, but Start_Service
        /// and Stop_Service always run as a pair around it.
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
                // This case combines three flags, unlike its sibling cases with six or seven; the
                // OR-ed value is decoded into the control bytes that configure the tester for this
                // run.
                AdditionalTestcasesEnum_V_1_3 addTestCaseChoice = AdditionalTestcasesEnum_V_1_3.CFG_PTx_Legal | AdditionalTestcasesEnum_V_1_3.CPX_T_terminate | AdditionalTestcasesEnum_V_1_3.CPX_GenericReq;

                // Enum decoding for Additional test cases
                TestCaseControls = ObjComm.EnumDecodeV_1_3(addTestCaseChoice);

                // Start test case
                ObjComm.StartTestCase_V_1_3(18, coilType: CoilType.PRIMARY, ID: SectionID.IllBits, TestControlsExists: false, objASEICapabilities: TestCaseControls, loopcount: -1);

                // User interaction to call the alerts.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.TEST, CoilType.PRIMARY, true);

                // Both user interactions must return before waiting for messages starts.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.DISPLAY);

                // The status list from AddStatusMsgs tells the wait which two packet types to look
                // for and which operator prompt to show for each one not yet seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Update the selected coil in qi validation with respect to coil selected
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._a_TX_Coil, CoilType.PRIMARY));
            }

            // stop service
            ObjComm.Stop_Service(testCase.TestId);
            // Results are passed on through qIvalidationhelpers rather than this return value.
            return retval;
        }

        /// <summary>
        /// The case result is written onto TestResultObject in both branches: from the sub-results
        /// when a capture exists, or as NOT_PERFORMED with a setup hint when none does.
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
        /// Judges one capture through nested lookups that must all succeed: power transfer phase,
        /// General Request packet in it, configuration phase before it, configuration packet in
        /// that phase. Without a power transfer phase, ValidateIllegalPacketsTermination judges the
        /// capture instead. Each later missing link adds a single NOT_PERFORMED sub-result.
        /// Exceptions are caught and logged, and any sub-results already added stay on qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // The numbers 1 to 3 give the sub-results their order when the full path adds all
                // three.
                QITestResult GRQ = new QITestResult("TD_8_2_18 : Verify GRQ/cap packet", 1);
                QITestResult Tterminate = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);

                QITestResult CFG_Phase = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);

                // A null here skips every check below and sends the capture to the termination
                // helper in the final else branch.
                QIPhaseControl con_PowerTransferphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
                if (con_PowerTransferphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(con_PowerTransferphase, MsgType.General_Request, 1);
                    if (Illegal_pkt != null)
                    {
                        // The configuration phase is looked up relative to the power transfer
                        // phase's index, tying the configuration packet to this power transfer.
                        QIPhaseControl con_CFGphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.CONFIGURATION_PTX, con_PowerTransferphase.index);
                        if (con_CFGphase != null)
                        {
                            QIMsg CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(con_CFGphase, MsgType.Configuration);
                            if (CFG != null)
                            {
                                // Reads the decoded request element of the General Request packet;
                                // the branch below compares its DecodedVal, while the description
                                // prints its ParamValue in hex.
                                QIMsgElement ping_freq = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.GenericReq);
                                // The request sub-result is set to PASS only when DecodedVal
                                // equals 0x31; any other value sets NOT_PERFORMED, and the same
                                // description format is used for both.
                                if (ping_freq.DecodedVal == 0x31)
                                {
                                    GRQ.UpdateTestResult(TestResult.PASS);
                                    GRQ.UpdateTestDesc("Tester sent GRQ data packet with request as 0x" + ping_freq.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    GRQ.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    GRQ.UpdateTestDesc("Tester sent GRQ data packet with request as 0x" + ping_freq.ParamValue.ToString("X"));
                                }

                                // GRQ is added to qITest only after the order check below, which
                                // calls UpdateTestResult and UpdateTestDesc on it again.
                                QIMsg Nextcoilvtg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFG, true, MsgDecodedEnum.DuringCFGSS);
                                // The packet right after the configuration packet is the one
                                // mapped onto GRQ, so its index and times show in the report even
                                // when it is not a General Request.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(GRQ, Nextcoilvtg.GlobalPktIndex, Nextcoilvtg.dStartTime, Nextcoilvtg.dStopTime);
                                // The check compares message types only, so it passes for any
                                // General Request in the slot after the configuration packet.
                                if (Nextcoilvtg.msgType == Illegal_pkt.msgType)
                                {
                                    GRQ.UpdateTestResult(TestResult.PASS);
                                    GRQ.UpdateTestDesc("GRQ packet is sent next after to CFG packet");
                                    qITest.AddTest(GRQ);
                                }
                                else
                                {
                                    GRQ.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    GRQ.UpdateTestDesc("GRQ packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(GRQ);
                                }

                                // Find scans the coil voltage assertions in list order and returns
                                // the first whose start time is strictly after the General
                                // Request's start; the termination time is measured from it.
                                AssersionMsg nextillPrimcoilvtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.TX_COILVTG && x.dStartTime > Illegal_pkt.dStartTime);
                                if (nextillPrimcoilvtg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, nextillPrimcoilvtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // T_terminate is from the EPT
                                    QIMsg nextillEPTpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);// EPT is sent after illegal packet

                                    // This branch runs only when no later coil voltage assertion
                                    // exists; the first End Power Transfer message starting after
                                    // the General Request is then the reference.
                                    if (nextillEPTpkt != null)
                                    {
                                        // Tx terminate time is from the EPT
                                        ObjComm.objhelper.GetT_terminate(Tterminate, nextillEPTpkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // BSUT didn't terminate after illegal packet.
                                        Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        // With neither reference after the General Request, the
                                        // termination sub-result is a FAIL with no measured time.
                                        Tterminate.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // T_terminate measurements
                                qITest.AddTest(Tterminate);

                                // Verify CFG packet after illegal packet.
                                ObjComm.objhelper.VerifyConfigurationPacket(CFG_Phase, CFG);
                                // The configuration packet check is added on the full path whether
                                // or not the earlier sub-results passed.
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
                        GRQ.UpdateTestResult(TestResult.NOT_PERFORMED);
                        GRQ.UpdateTestDesc("Tester unable to send GRQ/cap packet");
                        qITest.AddTest(GRQ);
                    }
                }
                else
                {
                    // Passes the General Request length from GetMsgLengthfromEnum so the shared
                    // helper can judge the capture when no power transfer phase was found; the
                    // outcome lands on GRQ.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(GRQ, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.General_Request));
                    qITest.AddTest(GRQ);
                }
            }
            catch (Exception e)
            {
                // Only the log records the exception; result is returned unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + e);
            }
            return result;
        }

        /// <summary>
        /// Lists the two packets the wait watches for: configuration numbered 1, General Request
        /// numbered 2. Each has the text shown once it is received and the prompt shown while it is
        /// missing, and the list's count is passed to StatusMessage.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement CFG_STATUS = new StatusMessageElement(MsgType.Configuration, false, 1) { strReceivedExpData = "Tester sent Configuration packet.", strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!" };
            statusMessageElements.Add(CFG_STATUS);

            StatusMessageElement ILL_GRQ_STATUS = new StatusMessageElement(MsgType.General_Request, false, 2) { strReceivedExpData = "Tester sent General Request data packet.", strNotreceivedExpData = "Tester yet to send General Request data packet, please adjust the coil!" };
            statusMessageElements.Add(ILL_GRQ_STATUS);
            return new StatusMessage(statusMessageElements, statusMessageElements.Count);
        }
    }
}
