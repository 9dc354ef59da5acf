/*
 * Runs one tester scenario in which the tester sends a WPID/lo packet, typed as
 * Power_Control_Hold_off, during the configuration phase while in power transfer, then grades the
 * recording. ExecuteTestcase sets up test 18 with the extra settings decoded from the scenario
 * enum. It has the user place and then remove the primary coil, waits for the packets named in
 * AddStatusMsgs, and keeps the capture in qIvalidationhelpers. ValidateTest, which depends on that
 * capture, locates the begin phase, the WPID packet, the earlier ping phase and its configuration
 * packet. It adds sub-results for the WPID value and order, the T_terminate timing, and the
 * configuration packet.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Summary description for TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_021
    /// </summary>
    internal class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_021 : iTestCase
    {
        /// <summary>
        /// Read by every public method, so it must be set before any of them is called.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// One entry is added per selected run, and ValidateTest grades only the first.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set => _qivalidation = value;
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_021()
        {
            // The shared tester communication object is fetched once here and used for setup,
            // waiting and all validation helpers.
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
            // Stop_Service is reached on both the selected and unselected paths, so the service is
            // always stopped again.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case records nothing, which later sends ValidateTest to its Error
            // branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> _additionalsettings = new List<byte>();
                // Converts this scenario's enum value into the settings bytes passed to
                // StartTestCase_V_1_3.
                _additionalsettings = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.Test_PTx_Configuration_S5_Illegal_in_InPowerTransfer);
                /*****  SET UP THE TEST *****/
                ObjComm.StartTestCase_V_1_3(18, CoilType.PRIMARY_COIL, SectionID.PTX_In_Power_Transfer, false, true, _additionalsettings);

                /***** START THE TEST *****/
                ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.PRIMARY_COIL, true, true, false);
                // The remove prompt follows the place prompt, so both happen before the wait
                // begins.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.PRIMARY_COIL, true, true, false);

                // Waits using the one-minute delay from QITimingParameters while showing the
                // configuration and WPID/lo prompts.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are wrapped under the default subtest for ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return returnVal;
        }

        public bool ValidateTest()
        {
            bool returnVal = false;

            // An empty list means there is nothing to grade.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload adds sub-results to TestResultObject, and its TestResult is then
                // re-applied through UpdateTestResult.
                returnVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture, the case is marked Error with a re-run hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return returnVal;
        }

        /// <summary>
        /// Works as a gated chain: begin phase, WPID packet, earlier ping phase, configuration
        /// packet. The first missing item adds a single Error sub-result and nothing further is
        /// checked.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnVal = false;
            try
            {

                QITestResult qITestResult = new QITestResult("TD_8_2_18 : Verify WPID/lo packet", 1);
                QITestResult tterminate = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);
                QITestResult CFGpkt = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);

                // If no Begin_of_Phase entry is found, the last else branch grades termination
                // from the Power_Control_Hold_off length instead.
                QIPhaseControl PTxConfigphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Begin_of_Phase, 0, 1);
                if (PTxConfigphase != null)
                {

                    // The first Power_Control_Hold_off packet in the phase is the WPID/lo packet
                    // under test, and its start time anchors the T_terminate searches.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTxConfigphase, MsgType.Power_Control_Hold_off, 1);
                    if (Illegal_pkt != null)
                    {

                        // Searches backwards from the begin phase's index for the ping phase that
                        // should carry the configuration packet.
                        QIPhaseControl NegPingPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, PTxConfigphase.index);
                        if (NegPingPhase != null)
                        {

                            QIMsg CFGpkt_recvd = ObjComm.objhelper.GetExpectedPacketfromPhase(NegPingPhase, MsgType.Charge_Status, 1);
                            if (CFGpkt_recvd != null)
                            {

                                // WPID and its CRC are decoded separately from the same packet,
                                // and both are reported in the description.
                                QIMsgElement WPIDelement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID);
                                QIMsgElement CRCelement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.WPID_CRC);

                                // PASS needs both values to match their constants. If either
                                // differs, the result is Error, with the values and packet time
                                // still written out.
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

                                // The packet immediately after the configuration packet must be
                                // the illegal packet; a PASS set here keeps an ERROR of the WPID
                                // value result above.
                                QIMsg NextMsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFGpkt_recvd, true, AppFrameWork.MsgDecodedEnum.ASK);
                                // Ties the WPID sub-result to the next packet's global index and
                                // start/stop times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, NextMsg.GlobalPktIndex, NextMsg.dStartTime, NextMsg.dStopTime);

                                // The decision rests on message type alone.
                                if (NextMsg.msgType == Illegal_pkt.msgType)
                                {
                                    if (WPIDelement.ParamValue == 0x238EA1 && CRCelement.ParamValue == 0x53C6)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("WPID packet is sent next after to CFG packet", -1);
                                    }

                                    // Added once per path, so the WPID sub-result always comes
                                    // before the timing result.
                                    qITest.AddTest(qITestResult);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.Error);
                                    qITestResult.UpdateTestDesc("WPID packet is not sent next after to CFG packet, Verify the setup and rerun", -1);
                                    qITest.AddTest(qITestResult);
                                }

                                // Preferred end point: the first rectified voltage/current
                                // firmware assertion that starts after the WPID packet, measured
                                // from coil voltage.
                                AssersionMsg coilassemsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Rectified_Volt_Current && x.dStartTime > Illegal_pkt.dStartTime);
                                if (coilassemsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(tterminate, coilassemsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // Otherwise the first OFF_AC packet that starts after the WPID
                                    // packet is used.
                                    QIMsg qimsg1 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.OFF_AC && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (qimsg1 != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(tterminate, qimsg1, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // If neither exists, T_terminate is recorded as FAIL with
                                        // no measured value.
                                        tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                        tterminate.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                qITest.AddTest(tterminate);

                                // Grades the configuration packet with 1 as the third expectation
                                // argument and -1 for the rest.
                                ObjComm.objhelper.VerifyConfigurationPacket(CFGpkt, CFGpkt_recvd, -1, -1, 1, -1, -1, -1, -1, -1);
                                qITest.AddTest(CFGpkt);

                            }
                            else
                            {
                                // A missing configuration packet in the ping phase adds only this
                                // Error sub-result.
                                CFGpkt.UpdateTestResult(TestResult.Error);
                                CFGpkt.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.", -1);
                                qITest.AddTest(CFGpkt);
                            }

                        }
                        else
                        {
                            // A missing earlier ping phase is reported on the configuration
                            // sub-result alone.
                            CFGpkt.UpdateTestResult(TestResult.Error);
                            CFGpkt.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                            qITest.AddTest(CFGpkt);
                        }
                    }
                    else
                    {
                        // Without the WPID packet, the timing and configuration sub-results are
                        // never added.
                        qITestResult.UpdateTestResult(TestResult.Error);
                        qITestResult.UpdateTestDesc("Tester unable to send WPID/lo data packet", -1);
                        qITest.AddTest(qITestResult);
                    }

                }
                else
                {
                    // No begin phase: termination is graded into sub-result 1 from the
                    // Power_Control_Hold_off packet length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Power_Control_Hold_off));
                    qITest.AddTest(qITestResult);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Results added before the throw remain on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HardError, (testCase.TestId + " --> ValidateTest()" + ex));
            }
            return returnVal;
        }

        /// <summary>
        /// This function returns status messages which are to be shown when waiting for messages.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // The configuration packet is watched first (order 1) and the WPID/lo hold-off packet
            // second (order 2), each with its own received and not-yet-received prompts.
            List<StatusMessageElement> msgelements = new List<StatusMessageElement>();
            StatusMessageElement cfgmsg = new StatusMessageElement(MsgType.Charge_Status, false, 1);
            cfgmsg.strReceivedExpData = "Tester sent Configuration packet.";
            cfgmsg.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            msgelements.Add(cfgmsg);
            StatusMessageElement holdoffmsg = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 2);
            holdoffmsg.strReceivedExpData = "Tester sent WPID/lo data packet.";
            holdoffmsg.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            msgelements.Add(holdoffmsg);
            StatusMessage msg = new StatusMessage(msgelements, 2);
            return msg;
        }
    }
}
