/*
 * Runs one tester scenario in which the tester sends an FOD status packet during the configuration
 * phase, selected through an extra setting during power transfer, and then grades the captured
 * traffic. ExecuteTestcase starts the service, sets up test 18 on the primary coil, prompts the
 * user to place and then remove the coil, and waits for the packets listed by AddStatusMsgs. It
 * then stores the captured messages in qIvalidationhelpers. ValidateTest must run after this: it
 * checks the first stored capture and appends up to three sub-results (packet content and order,
 * T_terminate, configuration packet) to the case's result object. All hardware and decoding work
 * goes through the shared ObjComm.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Summary description for TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_019
    /// </summary>
    internal class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_019 : iTestCase
    {
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest is called, because both read
        /// TestId and TestResultObject through it.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// Capture store that ExecuteTestcase fills and ValidateTest reads; only the entry at index
        /// 0 is ever validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set => _qivalidation = value;
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_019()
        {
            // Shared communication object from the static accessor; every setup, wait and helper
            // call in this class goes through it.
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
            // Start_Service and Stop_Service bracket the run with the test id, and Stop_Service
            // runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case skips setup and capture, which leaves qIvalidationhelpers empty,
            // so ValidateTest later records Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> _additionalsettings = new List<byte>();
                // The scenario enum is converted into the byte list that StartTestCase_V_1_3 takes
                // as its extra settings.
                _additionalsettings = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.Test_PTx_Configuration_S5_Illegal3_in_InPowerTransfer);
                /*****  SET UP THE TEST *****/
                ObjComm.StartTestCase_V_1_3(18, CoilType.PRIMARY_COIL, SectionID.PTX_In_Power_Transfer, false, true, _additionalsettings);

                /***** START THE TEST *****/
                ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.PRIMARY_COIL, true, true, false);
                // The coil is placed and then removed before the capture wait starts, so both user
                // steps happen inside the recording window.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.PRIMARY_COIL, true, true, false);
                // Waits using the one-minute delay from QITimingParameters while showing the
                // configuration and FOD prompts built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the updated messages from ObjComm under the default subtest; within this
                // class this is the only place the list grows.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return returnVal;
        }

        public bool ValidateTest()
        {
            bool returnVal = false;

            // A count of zero means no capture exists, either because the case was unselected or
            // because ExecuteTestcase was not run.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload appends its sub-results to TestResultObject, and the next line
                // passes the resulting TestResult back through UpdateTestResult.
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
        /// Grades one capture as a chain of lookups in which each step gates the next. When a
        /// lookup returns null, one Error sub-result is added and the chain stops. Sub-results are
        /// created with indexes 1 to 3 but are only added to qITest on the paths that reach them.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnVal = false;
            try
            {

                QITestResult qITestResult = new QITestResult("TD_8_2_18 : Verify FOD/qf packet", 1);
                QITestResult tterminate = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);
                QITestResult CFGpkt = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);

                // Looks up a Begin_of_Phase entry in the captured phase list. If none exists, the
                // else branch at the bottom grades termination from the FOD_Status packet length
                // instead.
                QIPhaseControl PTxConfigphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Begin_of_Phase, 0, 1);
                if (PTxConfigphase != null)
                {

                    // The first FOD_Status packet in that phase is the packet under test, and its
                    // start time anchors both T_terminate searches below.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTxConfigphase, MsgType.FOD_Status, 1);
                    if (Illegal_pkt != null)
                    {

                        // Searches backwards from the begin phase's index for the Ping_Phase that
                        // should hold the configuration (Charge_Status) packet.
                        QIPhaseControl NegPingPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, PTxConfigphase.index);
                        if (NegPingPhase != null)
                        {

                            QIMsg CFGpkt_recvd = ObjComm.objhelper.GetExpectedPacketfromPhase(NegPingPhase, MsgType.Charge_Status, 1);
                            if (CFGpkt_recvd != null)
                            {

                                // support_data can be null. The ?. comparison is then false, and
                                // the Error text shows "N/A" instead of a value.
                                QIMsgElement support_data = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.FOD_Support);

                                // For example, a decoded value of 0x39 gives PASS with the hex
                                // ParamValue in the text, while 0x3A gives Error and states that
                                // 0x39 was expected.
                                if (support_data?.DecodedVal == 0x39)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + support_data.ParamValue.ToString("X"), -1);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.Error);
                                    qITestResult.UpdateTestDesc("Tester sent FOD data packet with support data as 0x" + (support_data != null ? support_data.ParamValue.ToString("X") : "N/A") + ", expected is 0x39", -1);
                                }

                                // The sequence check keeps a support-data error; a missing
                                // next packet throws and is logged by the catch.
                                QIMsg NextMsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CFGpkt_recvd, true, AppFrameWork.MsgDecodedEnum.ASK);
                                // Records the next packet's global index and start/stop times on
                                // sub-result 1.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, NextMsg.GlobalPktIndex, NextMsg.dStartTime, NextMsg.dStopTime);

                                // Only the message types are compared; content is judged by the
                                // support-data check above.
                                if (NextMsg.msgType == Illegal_pkt.msgType)
                                {
                                    if (support_data?.DecodedVal == 0x39)
                                    {
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                        qITestResult.UpdateTestDesc("FOD packet is sent next after to CFG packet", -1);
                                    }

                                    // Sub-result 1 is added once in either branch, so it always
                                    // appears before the T_terminate result.
                                    qITest.AddTest(qITestResult);
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.Error);
                                    qITestResult.UpdateTestDesc("FOD packet is not sent next after to CFG packet, Verify the setup and rerun", -1);
                                    qITest.AddTest(qITestResult);
                                }

                                // Prefers the first rectified voltage/current firmware assertion
                                // that starts after the illegal packet, and measures T_terminate
                                // from the coil voltage.
                                AssersionMsg coilassemsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Rectified_Volt_Current && x.dStartTime > Illegal_pkt.dStartTime);
                                if (coilassemsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(tterminate, coilassemsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // Fallback: the first OFF_AC packet that starts after the
                                    // illegal packet is used as the end point of the timing.
                                    QIMsg qimsg1 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.OFF_AC && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (qimsg1 != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(tterminate, qimsg1, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // When neither end event is found, T_terminate is marked
                                        // FAIL without a measured value.
                                        tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                        tterminate.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                qITest.AddTest(tterminate);

                                // Grades the received configuration packet, passing 1 as the third
                                // expectation argument and -1 for all the others.
                                ObjComm.objhelper.VerifyConfigurationPacket(CFGpkt, CFGpkt_recvd, -1, -1, 1, -1, -1, -1, -1, -1);
                                qITest.AddTest(CFGpkt);

                            }
                            else
                            {
                                // Here and in the next two else branches, only the sub-result tied
                                // to the missing item is added, with Error.
                                CFGpkt.UpdateTestResult(TestResult.Error);
                                CFGpkt.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.", -1);
                                qITest.AddTest(CFGpkt);
                            }

                        }
                        else
                        {
                            CFGpkt.UpdateTestResult(TestResult.Error);
                            CFGpkt.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                            qITest.AddTest(CFGpkt);
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.Error);
                        qITestResult.UpdateTestDesc("Tester unable to send FOD/qf packet", -1);
                        qITest.AddTest(qITestResult);
                    }

                }
                else
                {
                    // No begin phase: ValidateIllegalPacketsTermination grades sub-result 1 from
                    // the capture and the FOD_Status length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.FOD_Status));
                    qITest.AddTest(qITestResult);
                }

            }
            catch (Exception ex)
            {
                // Any exception ends validation. Sub-results already added to qITest before the
                // throw stay there.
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
            // The configuration packet is watched first (order 1) and the FOD status packet second
            // (order 2). Each element carries the prompt text for the received and
            // not-yet-received cases.
            List<StatusMessageElement> msgelements = new List<StatusMessageElement>();
            StatusMessageElement cfgmsg = new StatusMessageElement(MsgType.Charge_Status, false, 1);
            cfgmsg.strReceivedExpData = "Tester sent Configuration packet.";
            cfgmsg.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            msgelements.Add(cfgmsg);
            StatusMessageElement fodmsg1 = new StatusMessageElement(MsgType.FOD_Status, false, 2);
            fodmsg1.strReceivedExpData = "Tester sent FOD status data packet.";
            fodmsg1.strNotreceivedExpData = "Tester yet to send FOD status data packet, please adjust the coil!";
            msgelements.Add(fodmsg1);
            StatusMessage msg = new StatusMessage(msgelements, 2);
            return msg;
        }
    }
}
