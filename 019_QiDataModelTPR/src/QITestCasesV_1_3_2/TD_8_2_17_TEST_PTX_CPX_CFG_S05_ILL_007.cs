/*
 * Runs one compliance case in which the tester, through the shared QI_TesterCommCfg object, sends
 * a WPID/lo packet that is expected in the PTx ping phase of the capture. ExecuteTestcase brackets
 * the run with Start_Service and Stop_Service, sends the decoded parameters, prompts the user,
 * waits for the configuration and WPID/lo packets named by AddStatusMsgs, and stores the capture.
 * ValidateTest then uses only the first stored capture to add up to three sub-results (packet,
 * T_terminate, configuration packet) to the case's result object. testCase must be assigned before
 * either method runs.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_007 : iTestCase
    {
        /// <summary>
        /// Set in the constructor from GetTesterCommCfgObject. All tester traffic and all objhelper
        /// checks pass through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Read without null checks by both ExecuteTestcase and ValidateTest, so it must be set
        /// before either is called.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Each selected run appends one capture here, and validation looks only at element 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// An empty, non-null list lets ValidateTest take its FAIL branch when no run was captured.
        /// </summary>
        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_007() // Constructor
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;

            // The service is started and stopped around the run even when the case is not
            // selected.
            ObjComm.Start_Service(testCase.TestId);

            // When the case is not selected nothing is sent or stored, and ValidateTest later
            // marks the case FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> param = new List<byte>();
                // The bytes sent to the tester come from decoding the WPID/lo illegal-packet enum
                // value.
                param = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.WPID_lo_Illegal_Packet);

                // Starts the case on the PTx coil, then prompts the user first to reposition the
                // coil and then to start the test.
                ObjComm.StartTestCase_V_1_3(17, CoilType.PTx, SectionID._8, false, true, param);
                ObjComm.Pol_UserInteractions(TestAction.RepositionCoil, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.PTx);

                // Waits with the one-minute timing parameter for the packets listed by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The capture is stored whether or not both packets were seen. Missing packets are
                // reported during validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        /// <summary>
        /// Call after ExecuteTestcase. It validates the first capture, or fails the whole case when
        /// there is none.
        /// </summary>
        public bool ValidateTest()
        {
            //Validate Test case
            //Update the status to Test case results
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's own TestResult back through UpdateTestResult once the
                // sub-tests are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture means no sub-tests, so the whole case is failed with a setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// Walks from the ping phase to the WPID/lo packet, the configuration phase and the
        /// configuration packet, failing a single sub-test at the first missing step. Only a
        /// complete chain produces all three sub-tests.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            try
            {
                // Sub-tests numbered 1 to 3. Each is added to qITest only on the paths where it is
                // evaluated.
                QITestResult Subtest_WPID = new QITestResult("TD_8_2_17 : Verify WPID/lo packet", 1);
                QITestResult T_terminate = new QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QITestResult Subtest_CFG = new QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);

                QIPhaseControl qIPhaseControl_PING = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Ping);

                // Without a ping phase, ValidateIllegalPacketsTermination judges the case using
                // the WPID/lo message length.
                if (qIPhaseControl_PING != null)
                {	//WPID/Lo time
                    QIMsg Illegal_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_PING, MsgType.WPID_lo);
                    if (Illegal_msg != null)
                    {
                        // The configuration phase is searched for relative to the ping phase's
                        // index.
                        QIPhaseControl qIPhaseControl_CFG = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Cfg, qIPhaseControl_PING.index);
                        if (qIPhaseControl_CFG != null)
                        {
                            QIMsg qIMsg_CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_CFG, MsgType.Configuration);
                            if (qIMsg_CFG != null)
                            {
                                //verify the WPID/Lo packet
                                QIMsgElement qIMsgElement_WPID = ObjComm.objhelper.GetQIdecodedElement(Illegal_msg.iMsgElements, MsgDecodedEnum.Data);
                                QIMsgElement qIMsgElement_WPID_CRC = ObjComm.objhelper.GetQIdecodedElement(Illegal_msg.iMsgElements, MsgDecodedEnum.CRC);

                                // Both the data and CRC elements must be present and match these
                                // fixed values. A null element fails the test instead of throwing.
                                if ((qIMsgElement_WPID != null) && (qIMsgElement_WPID.ParamValue == 0x238EA1) && (qIMsgElement_WPID_CRC != null) && (qIMsgElement_WPID_CRC.ParamValue == 0x53C6))
                                {
                                    Subtest_WPID.UpdateTestResult(TestResult.PASS);
                                    Subtest_WPID.UpdateTestDesc("Tester sent WPID data packet is " + qIMsgElement_WPID.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_msg.dStartTime, Units.MICRO));
                                    Subtest_WPID.UpdateTestDesc("Tester sent WPID packet With CRC value " + qIMsgElement_WPID_CRC.ParamValue.ToString());
                                }
                                else
                                {
                                    Subtest_WPID.UpdateTestResult(TestResult.FAIL);
                                    // A missing element prints as nothing here, because the
                                    // null-conditional value concatenates as an empty string.
                                    Subtest_WPID.UpdateTestDesc("Tester sent WPID data packet is " + qIMsgElement_WPID?.ParamValue + " at " + StaticHelpers.FormatTime(Illegal_msg.dStartTime, Units.MICRO));
                                    Subtest_WPID.UpdateTestDesc("Tester sent WPID packet With CRC value " + qIMsgElement_WPID_CRC?.ParamValue);
                                }
                                //verify the packet is the first packet after CFG
                                QIMsg qIMsg_Next = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, qIMsg_CFG, true, MsgDecodedEnum.Checksum_Valid);
                                // A missing next message gives null on the left, so the comparison
                                // is false and the pass branch never sees a null qIMsg_Next.
                                if (qIMsg_Next?.msgType == Illegal_msg.msgType)
                                {
                                    Subtest_WPID.UpdateTestResult(TestResult.PASS);
                                    Subtest_WPID.UpdateTestDesc("WPID packet is sent next immediate to CFG packet");
                                    qITest.AddTest(Subtest_WPID);
                                    // Records the next packet's global index, start time and stop
                                    // time against the sub-test.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest_WPID, qIMsg_Next.GlobalPktIndex, qIMsg_Next.dStartTime, qIMsg_Next.dStopTime);
                                }
                                else
                                {
                                    Subtest_WPID.UpdateTestResult(TestResult.FAIL);
                                    Subtest_WPID.UpdateTestDesc("WPID packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(Subtest_WPID);
                                }

                                #region Check int he OpVoltage or PowerdownPulses
                                //OpVoltage
                                AssersionMsg qiAssert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.OpVoltage && x.dStartTime > Illegal_msg.dStartTime);
                                if (qiAssert != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(T_terminate, qiAssert, Illegal_msg, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    //Power down pulses
                                    QIMsg qIMsg_PDP = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Power_Down_Pulses && x.dStartTime > Illegal_msg.dStartTime);
                                    //Verify the time between the Power down Pulses and End of Data of illegal Packets
                                    if (qIMsg_PDP != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(T_terminate, qIMsg_PDP, Illegal_msg, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // Neither a voltage assertion nor power-down pulses after
                                        // the packet were captured, so T_terminate fails.
                                        T_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        T_terminate.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // Reached on every branch above, so T_terminate is always added
                                // once the configuration packet exists.
                                qITest.AddTest(T_terminate);

                                // Checks the configuration packet located earlier and records it
                                // as the third sub-test.
                                ObjComm.objhelper.VerifyConfigurationPacket(Subtest_CFG, qIMsg_CFG);
                                qITest.AddTest(Subtest_CFG);
                                #endregion
                            }
                            else
                            {
                                // Only the configuration sub-test is added here. The WPID/lo and
                                // T_terminate sub-tests are dropped.
                                Subtest_CFG.UpdateTestResult(TestResult.FAIL);
                                Subtest_CFG.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(Subtest_CFG);
                            }
                        }
                        else
                        {
                            // With no configuration phase, only its sub-test is reported.
                            Subtest_CFG.UpdateTestResult(TestResult.FAIL);
                            Subtest_CFG.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(Subtest_CFG);
                        }
                    }
                    else
                    {
                        // The ping phase lacks a WPID/lo packet, so only the packet sub-test is
                        // added.
                        Subtest_WPID.UpdateTestResult(TestResult.FAIL);
                        Subtest_WPID.UpdateTestDesc("Tester unable to send WPID/lo packet");
                        qITest.AddTest(Subtest_WPID);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Subtest_WPID, qIvalidationhelper, MsgType.WPID_lo.GetMsgLengthfromEnum());
                    qITest.AddTest(Subtest_WPID);
                }
            }
            catch (Exception ex)
            {
                // Logs any exception with the test id. Sub-tests added before the throw remain on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLogging, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Builds the watch list for waitforvalidMsgs: the configuration packet then the WPID/lo
        /// packet, tagged 1 and 2, each with texts for the received and awaited states. The final 2
        /// equals the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            StatusMessageElement CFG_Packet = new StatusMessageElement(MsgType.Configuration, false, 1);
            CFG_Packet.strReceivedExpData = "Tester sent Configuration packet.";
            CFG_Packet.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMsgs.Add(CFG_Packet);

            StatusMessageElement illegalPkt = new StatusMessageElement(MsgType.WPID_lo, false, 2);
            illegalPkt.strReceivedExpData = "Tester sent WPID/lo data packet.";
            illegalPkt.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            statusMsgs.Add(illegalPkt);

            return new StatusMessage(statusMsgs, 2);
        }
    }
}
