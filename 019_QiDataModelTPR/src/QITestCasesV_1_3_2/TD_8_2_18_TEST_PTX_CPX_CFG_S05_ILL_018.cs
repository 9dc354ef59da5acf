/*
 * Drives and judges one primary-coil test case in which the tester sends a Specific Request packet
 * during power transfer after its configuration packet. The flag set used here differs from the
 * other Specific Request case, and the request content is also checked. ExecuteTestcase starts the
 * service, decodes seven flags into tester control bytes, starts section 18, waits for the
 * configuration and Specific Request packets, and stores the capture as a validation helper.
 * ValidateTest takes the first helper, finds the power transfer phase, the Specific Request in it,
 * and the configuration phase and packet before it. It then adds up to three sub-results: the
 * request content and order, the termination time, and the configuration packet. The two methods
 * share only the helper list, so ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Only the first captured helper is judged, so one instance is meant for one capture.
    /// </summary>
    class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_018 : iTestCase
    {
        /// <summary>
        /// All tester I/O and all phase and packet lookups go through this object, set from
        /// GetTesterCommCfgObject in the constructor.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Set by the caller via testCase before use; both methods read TestId and TestResultObject
        /// from it.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one helper per selected ExecuteTestcase run.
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
        /// The list starts empty rather than null, so ValidateTest's Count check works when no
        /// capture was added.
        /// </summary>
        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_018()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// When the case is not selected, the service is still opened and closed, but nothing is
        /// captured and validation later reports NOT_PERFORMED.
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
                // Seven flags are combined with bitwise OR, including CFG_PTx_Illegal_2 and
                // CPX_GenericRes, which the other Specific Request case does not set;
                // EnumDecodeV_1_3 turns the value into control bytes for StartTestCase_V_1_3.
                AdditionalTestcasesEnum_V_1_3 addTestCaseChoice = AdditionalTestcasesEnum_V_1_3.Reserved1 | AdditionalTestcasesEnum_V_1_3.CFG_PTx_Legal | AdditionalTestcasesEnum_V_1_3.CFG_PTx_Illegal_1 | AdditionalTestcasesEnum_V_1_3.CFG_PTx_Illegal_2 | AdditionalTestcasesEnum_V_1_3.CPX_NoOtherPrimary | AdditionalTestcasesEnum_V_1_3.CPX_GenericRes | AdditionalTestcasesEnum_V_1_3.CPX_T_terminate;

                // Enum decoding for Additional test cases
                TestCaseControls = ObjComm.EnumDecodeV_1_3(addTestCaseChoice);

                // Start test case
                ObjComm.StartTestCase_V_1_3(18, coilType: CoilType.PRIMARY, ID: SectionID.IllBits, TestControlsExists: false, objASEICapabilities: TestCaseControls, loopcount: -1);

                // User interaction to call the alerts.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.TEST, CoilType.PRIMARY, true);

                // The TEST interaction for the primary coil is followed by DISPLAY; capture
                // waiting starts after both.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.DISPLAY);

                // AddStatusMsgs gives the wait the configuration and Specific Request types to
                // look for and a prompt for each one not yet received; the one-minute timing
                // parameter is passed as the delay.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Update the selected coil in qi validation with respect to coil selected
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._a_TX_Coil, CoilType.PRIMARY));
            }

            // stop service
            ObjComm.Stop_Service(testCase.TestId);
            // Captured data leaves this method through qIvalidationhelpers, not the returned flag.
            return retval;
        }

        /// <summary>
        /// Writes the overall outcome onto TestResultObject: from the first capture's sub-results
        /// if one exists, otherwise NOT_PERFORMED with a hint to check the setup.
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
        /// Runs nested lookups: power transfer phase, Specific Request in it, configuration phase
        /// before it, configuration packet in that phase. If the power transfer phase is missing,
        /// the capture goes to ValidateIllegalPacketsTermination. Any other missing link records
        /// one NOT_PERFORMED sub-result. Only the full path checks the request content, order,
        /// termination time and configuration packet. A thrown exception is logged, and earlier
        /// sub-results remain on qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // The second argument orders the three sub-results 1 to 3.
                QITestResult RPP = new QITestResult("TD_8_2_18 : Verify SRQ/gp packet", 1);
                QITestResult Tterminate = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);

                QITestResult CFG_Phase = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);

                // A null phase here sends the capture straight to the termination helper in the
                // final else branch.
                QIPhaseControl con_PowerTransferphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
                if (con_PowerTransferphase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(con_PowerTransferphase, MsgType.Specific_Request, 1);
                    if (Illegal_pkt != null)
                    {
                        // The configuration phase is searched relative to the power transfer
                        // phase's index, so the configuration packet belongs to the run that led
                        // into this power transfer.
                        QIPhaseControl con_CFGphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.CONFIGURATION_PTX, con_PowerTransferphase.index);
                        if (con_CFGphase != null)
                        {
                            QIMsg CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(con_CFGphase, MsgType.Configuration);
                            if (CFG != null)
                            {
                                // The Specific Request's content is read through the GenericReq
                                // decoded element; DecodedVal is tested below, while ParamValue is
                                // printed in hex.
                                QIMsgElement ping_freq = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.GenericReq);
                                // The request sub-result gets PASS only when DecodedVal is exactly
                                // 1; otherwise it is NOT_PERFORMED. Both texts include the
                                // packet's start time in milliseconds.
                                if (ping_freq.DecodedVal == 1)
                                {
                                    RPP.UpdateTestResult(TestResult.PASS);
                                    RPP.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + ping_freq.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSeconds));
                                }
                                else
                                {
                                    RPP.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    RPP.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + ping_freq.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSeconds));
                                }

                                // RPP is added to qITest only after the order check below, which
                                // calls UpdateTestResult and UpdateTestDesc on it again.
                                QIMsg Nextcoilvtg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFG, true, MsgDecodedEnum.DuringCFGSS);
                                // The index and times mapped onto RPP belong to the packet right
                                // after the configuration packet, whatever its type.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(RPP, Nextcoilvtg.GlobalPktIndex, Nextcoilvtg.dStartTime, Nextcoilvtg.dStopTime);
                                // Only the message types are compared, so a Specific Request other
                                // than the one found in power transfer would also pass.
                                if (Nextcoilvtg.msgType == Illegal_pkt.msgType)
                                {
                                    RPP.UpdateTestResult(TestResult.PASS);
                                    RPP.UpdateTestDesc("SRQ packet is sent next after to CFG packet");
                                    qITest.AddTest(RPP);
                                }
                                else
                                {
                                    RPP.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    RPP.UpdateTestDesc("SRQ packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(RPP);
                                }

                                // The first coil voltage assertion in list order with a start
                                // strictly after the Specific Request's start is the reference for
                                // the termination time.
                                AssersionMsg nextillPrimcoilvtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.TX_COILVTG && x.dStartTime > Illegal_pkt.dStartTime);
                                if (nextillPrimcoilvtg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, nextillPrimcoilvtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // T_terminate is from the EPT
                                    QIMsg nextillEPTpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);// EPT is sent after illegal packet

                                    // Reached only when no later coil voltage assertion exists;
                                    // the first End Power Transfer message after the Specific
                                    // Request is used instead.
                                    if (nextillEPTpkt != null)
                                    {
                                        // Tx terminate time is from the EPT
                                        ObjComm.objhelper.GetT_terminate(Tterminate, nextillEPTpkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // BSUT didn't terminate after illegal packet.
                                        Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        // No reference was found after the Specific Request, so
                                        // the termination sub-result fails without a measurement.
                                        Tterminate.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // T_terminate measurements
                                qITest.AddTest(Tterminate);

                                // Verify CFG packet after illegal packet.
                                ObjComm.objhelper.VerifyConfigurationPacket(CFG_Phase, CFG);
                                // The configuration packet is verified and added regardless of the
                                // earlier sub-results.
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
                        RPP.UpdateTestDesc("Tester unable to send SRQ/gp packet");
                        qITest.AddTest(RPP);
                    }
                }
                else
                {
                    // The Specific Request length from GetMsgLengthfromEnum lets the shared helper
                    // judge the capture when there is no power transfer phase; its result is
                    // written to RPP.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(RPP, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Specific_Request));
                    qITest.AddTest(RPP);
                }
            }
            catch (Exception e)
            {
                // Logged with the test id; the method then returns result unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + e);
            }
            return result;
        }

        /// <summary>
        /// Builds the list waitforvalidMsgs watches: the configuration packet numbered 1 and the
        /// Specific Request numbered 2. Each carries the text shown once it is received and the
        /// prompt shown while it is missing, and the list's count goes to StatusMessage.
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
