/*
 * Runs one tester scenario in which the tester sends a WPID/hi packet, typed as
 * COMBINED_CHARGE_STATUS_AND_POWER_CONTROL_HOLD_OFF, during the configuration phase while in power
 * transfer, and grades the captured result. ExecuteTestcase starts the service and sets up test 18
 * on the primary coil with the decoded extra settings. It walks the user through placing and
 * removing the coil, waits for the packets listed by AddStatusMsgs, and stores the capture.
 * ValidateTest, which must follow ExecuteTestcase, checks the first capture: it finds the begin
 * phase, the WPID packet, the preceding ping phase and its configuration packet. It then appends
 * WPID, T_terminate and configuration sub-results to the case result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Summary description for TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_020
    /// </summary>
    internal class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_020 : iTestCase
    {
        /// <summary>
        /// Must be assigned before either public method runs, because both dereference it for
        /// TestId and TestResultObject.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// Written by ExecuteTestcase and read by ValidateTest, which only looks at index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set => _qivalidation = value;
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_020()
        {
            // Obtains the shared communication object once, so each call below uses the same
            // tester session.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            /***** INITIALIZE YOUR VARIABLES HERE *****/
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This is the main execution function for the test case.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool returnVal = false;
            // The service is stopped at the end whether or not the case was selected, so
            // Start/Stop always come in pairs.
            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected, nothing is captured and ValidateTest falls into its
            // Error branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> _additionalsettings = new List<byte>();
                // This scenario's enum value becomes the byte list handed to StartTestCase_V_1_3.
                _additionalsettings = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.Test_PTx_Configuration_S5_Illegal2_in_InPowerTransfer);
                /*****  SET UP THE TEST *****/
                ObjComm.StartTestCase_V_1_3(18, CoilType.PRIMARY_COIL, SectionID.PTX_In_Power_Transfer, false, true, _additionalsettings);

                /***** START THE TEST *****/
                ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.PRIMARY_COIL, true, true, false);
                // Removing the coil after placing it belongs to the scenario; the wait on the next
                // line then collects what was recorded.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.PRIMARY_COIL, true, true, false);
                // Uses the one-minute delay from QITimingParameters while the configuration and
                // WPID/hi prompts from AddStatusMsgs are shown.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the captured messages under the default subtest for later grading.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return returnVal;
        }

        public bool ValidateTest()
        {
            bool returnVal = false;

            // Zero entries means no capture exists.
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results go onto TestResultObject, whose TestResult is then fed back through
                // UpdateTestResult.
                returnVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture, the whole case is marked Error and given a re-run hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return returnVal;
        }

        /// <summary>
        /// Each lookup below gates the next, and a null at any step adds one Error sub-result and
        /// ends the chain. On the full path, three sub-results are added in this order: WPID
        /// packet, T_terminate, configuration packet.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnVal = false;
            try
            {

                QITestResult qITestResult = new QITestResult("TD_8_2_18 : Verify WPID/hi packet", 1);
                QITestResult tterminate = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);
                QITestResult CFGpkt = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);

                // When no Begin_of_Phase entry exists, the final else branch grades termination
                // from the packet length instead.
                QIPhaseControl PTxConfigphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Begin_of_Phase, 0, 1);
                if (PTxConfigphase != null)
                {

                    // The first COMBINED_CHARGE_STATUS_AND_POWER_CONTROL_HOLD_OFF packet in the
                    // phase is the WPID packet under test.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTxConfigphase, MsgType.COMBINED_CHARGE_STATUS_AND_POWER_CONTROL_HOLD_OFF, 1);
                    if (Illegal_pkt != null)
                    {

                        // Searches backwards from the begin phase's index for the ping phase where
                        // the Charge_Status configuration packet is expected.
                        QIPhaseControl NegPingPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, PTxConfigphase.index);
                        if (NegPingPhase != null)
                        {

                            QIMsg CFGpkt_recvd = ObjComm.objhelper.GetExpectedPacketfromPhase(NegPingPhase, MsgType.Charge_Status, 1);
                            if (CFGpkt_recvd != null)
                            {

                                // Both elements are decoded from the same packet, and both must
                                // match for the check below to pass.
                                QIMsgElement WPIDelement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID);
                                QIMsgElement CRCelement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID_CRC);

                                // Both values must equal their constants. For example, a WPID of
                                // 0x238EA1 with a CRC of 0x53C7 gives Error, and the text still
                                // reports both values and the packet time.
                                if (WPIDelement.ParamValue == 0x238EA1 && CRCelement.ParamValue == 0x53C6)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("Tester sent WPID data packet is " + WPIDelement.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime), -1);
                                    qITestResult.UpdateTestDesc("Tester sent WPID packet With CRC value " + CRCelement.ParamValue.ToString(), -1);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.Error);
                                    qITestResult.UpdateTestDesc("Tester sent WPID data packet is " + WPIDelement.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime), -1);
                                    qITestResult.UpdateTestDesc("Tester sent WPID packet With CRC value " + CRCelement.ParamValue.ToString(), -1);
                                }

                                // The packet following the configuration packet decides this
                                // sub-result, keeping an error of the value check above; a missing
                                // NextMsg throws and ends validation in the catch.
                                QIMsg NextMsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFGpkt_recvd, true, AppFrameWork.MsgDecodedEnum.ASK);
                                // Attaches the next packet's global index and start/stop times to
                                // the WPID sub-result.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, NextMsg.GlobalPktIndex, NextMsg.dStartTime, NextMsg.dStopTime);

                                // Only message types are compared here.
                                if (NextMsg.msgType == Illegal_pkt.msgType)
                                {
                                    if (WPIDelement.ParamValue == 0x238EA1 && CRCelement.ParamValue == 0x53C6)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("WPID packet is sent next after to CFG packet", -1);
                                    }

                                    // The WPID sub-result is added exactly once, in whichever
                                    // branch is taken.
                                    qITest.AddTest(qITestResult);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.Error);
                                    qITestResult.UpdateTestDesc("WPID packet is not sent next after to CFG packet, Verify the setup and rerun", -1);
                                    qITest.AddTest(qITestResult);
                                }

                                // First choice for the end point: a rectified voltage/current
                                // firmware assertion that starts after the WPID packet, measured
                                // from coil voltage.
                                AssersionMsg coilassemsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Rectified_Volt_Current && x.dStartTime > Illegal_pkt.dStartTime);
                                if (coilassemsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(tterminate, coilassemsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // Second choice: the first OFF_AC packet that starts after the
                                    // WPID packet.
                                    QIMsg qimsg1 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.OFF_AC && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (qimsg1 != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(tterminate, qimsg1, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // When neither event exists, T_terminate is set to FAIL
                                        // with no measurement.
                                        tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                        tterminate.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                // The T_terminate sub-result is added whichever end point was
                                // used, or when none was found.
                                qITest.AddTest(tterminate);

                                // Passes 1 as the third expectation argument and -1 for the other
                                // seven.
                                ObjComm.objhelper.VerifyConfigurationPacket(CFGpkt, CFGpkt_recvd, -1, -1, 1, -1, -1, -1, -1, -1);
                                qITest.AddTest(CFGpkt);

                            }
                            else
                            {
                                // A ping phase without a configuration packet adds only the
                                // configuration sub-result, as Error.
                                CFGpkt.UpdateTestResult(TestResult.Error);
                                CFGpkt.UpdateTestDesc("Tester unable to send CFG packet , verify the set up and rerun.", -1);
                                qITest.AddTest(CFGpkt);
                            }

                        }
                        else
                        {
                            // A missing preceding ping phase is likewise reported only on the
                            // configuration sub-result.
                            CFGpkt.UpdateTestResult(TestResult.Error);
                            CFGpkt.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                            qITest.AddTest(CFGpkt);
                        }
                    }
                    else
                    {
                        // Without the WPID packet, neither the timing nor the configuration
                        // sub-result is added.
                        qITestResult.UpdateTestResult(TestResult.Error);
                        qITestResult.UpdateTestDesc("Tester unable to send WPID/hi data packet", -1);
                        qITest.AddTest(qITestResult);
                    }

                }
                else
                {
                    // No begin phase: ValidateIllegalPacketsTermination fills sub-result 1 using
                    // the length of the combined message type.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.COMBINED_CHARGE_STATUS_AND_POWER_CONTROL_HOLD_OFF));
                    qITest.AddTest(qITestResult);
                }

            }
            catch (Exception ex)
            {
                // Logs the test id and the exception. Sub-results added before the throw stay on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HardError, (testCase.TestId + "--> ValidateTest()" + ex));
            }
            return returnVal;
        }

        /// <summary>
        /// This function returns status messages which are to be shown when waiting for messages.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Watches the configuration packet (order 1) and then the WPID/hi packet (order 2),
            // each with prompt text for the received and not-yet-received states.
            List<StatusMessageElement> msgelements = new List<StatusMessageElement>();
            StatusMessageElement cfgmsg = new StatusMessageElement(MsgType.Charge_Status, false, 1);
            cfgmsg.strReceivedExpData = "Tester sent Configuration packet.";
            cfgmsg.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            msgelements.Add(cfgmsg);
            StatusMessageElement holdoffmsg = new StatusMessageElement(MsgType.COMBINED_CHARGE_STATUS_AND_POWER_CONTROL_HOLD_OFF, false, 2);
            holdoffmsg.strReceivedExpData = "Tester sent WPID/hi data packet.";
            holdoffmsg.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            msgelements.Add(holdoffmsg);
            StatusMessage msg = new StatusMessage(msgelements, 2);
            return msg;
        }
    }
}
