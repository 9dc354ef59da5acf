/*
 * Runs one compliance case in which the tester, through the shared QI_TesterCommCfg object, is
 * started with extra parameter bytes and an RP/0 packet is then sought in the PTx power transfer
 * phase. ExecuteTestcase sends the parameters, prompts the user, waits for the configuration and
 * RP/0 packets listed by AddStatusMsgs, and stores the capture between Start_Service and
 * Stop_Service. ValidateTest reads only the first capture and adds up to three sub-results to the
 * case's result object: the RP packet, T_terminate and the configuration packet. testCase must be
 * set before either call.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_008 : iTestCase
    {
        /// <summary>
        /// Set by the constructor from GetTesterCommCfgObject. Every tester call and helper check
        /// uses it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Needed by both ExecuteTestcase and ValidateTest, which read it without a null check.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Grows by one capture per selected run, and ValidateTest uses only the first.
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
        /// The list starts empty, not null, so an unrun case fails cleanly in ValidateTest.
        /// </summary>
        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_008() // Constructor
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;

            // Start_Service and Stop_Service run whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case stores no capture, which makes ValidateTest mark it FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> param = new List<byte>();
                // Decodes the WideBand120K enum value, then appends three bytes. The last two read
                // together as 0x3A12, the RP payload value that ValidateTest expects.
                param = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WideBand120K);
                param.Add(0x00);
                param.Add(0x3A);
                param.Add(0x12);

                // Starts the case on the PTx coil with the extended parameters, then prompts for
                // coil repositioning and test start, in that order.
                ObjComm.StartTestCase_V_1_3(17, CoilType.PTx, SectionID._8, false, true, param);
                ObjComm.Pol_UserInteractions(TestAction.RepositionCoil, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.PTx);

                // Waits with the one-minute timing parameter for the packets described by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The capture is kept even when a packet was not seen. Validation reports what is
                // missing.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        /// <summary>
        /// Validates the first capture, or fails the whole case with a setup hint when no capture
        /// exists.
        /// </summary>
        public bool ValidateTest()
        {
            //Validate Test case
            //Update the status to Test case results
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back through UpdateTestResult
                // after the sub-tests are added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// Same chain as the WPID cases, except that the illegal packet is RP/0 taken from the
        /// power transfer phase, and the configuration phase is looked up relative to that phase's
        /// index.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            try
            {
                // Sub-tests numbered 1 to 3. Each reaches qITest only on the paths below that add
                // it.
                QITestResult Subtest_RPP = new QITestResult("TD_8_2_17 : Verify RP/0 packet", 1);
                QITestResult T_terminate = new QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QITestResult Subtest_CFG = new QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);
                QIPhaseControl qIPhaseControl_POWER_TRANS = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Power_Transfer);

                // With no power transfer phase, ValidateIllegalPacketsTermination decides the
                // outcome using the RP/0 message length.
                if (qIPhaseControl_POWER_TRANS != null)
                {   //RP/0 time
                    QIMsg Illegal_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_POWER_TRANS, MsgType.RP_zero);
                    if (Illegal_msg != null)
                    {
                        // VerifyRPP runs before the configuration lookups, yet Subtest_RPP is
                        // added to qITest only when a configuration packet is also found.
                        ObjComm.objhelper.VerifyRPP(Subtest_RPP, Illegal_msg, 0);

                        //CFG packet time
                        QIPhaseControl qIPhaseControl_CFG = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Cfg, qIPhaseControl_POWER_TRANS.index);
                        if (qIPhaseControl_CFG != null)
                        {
                            QIMsg qIMsg_CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_CFG, MsgType.Configuration);
                            if (qIMsg_CFG != null)
                            {
                                QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_msg.iMsgElements, MsgDecodedEnum.RP_Payload);
                                // The RP payload element must exist and equal 0x3a12, the same
                                // value formed by the bytes appended in ExecuteTestcase.
                                if ((qIMsgElement != null) && (qIMsgElement.ParamValue == 0x3a12))
                                {
                                    Subtest_RPP.UpdateTestResult(TestResult.PASS);
                                    Subtest_RPP.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + qIMsgElement.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    Subtest_RPP.UpdateTestResult(TestResult.FAIL);
                                    // With a null element the whole null-conditional chain is
                                    // null, so nothing follows the 0x prefix.
                                    Subtest_RPP.UpdateTestDesc("Tester sent RP data packet with payload as 0x" + qIMsgElement?.ParamValue.ToString("X"));
                                }
                                //verify the packet is the first packet after CFG
                                QIMsg qIMsg_Next = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, qIMsg_CFG, true, MsgDecodedEnum.Checksum_Valid);
                                // A missing next message makes the left side null and the
                                // comparison false, so qIMsg_Next is non-null inside the pass
                                // branch.
                                if (qIMsg_Next?.msgType == Illegal_msg.msgType)
                                {
                                    Subtest_RPP.UpdateTestResult(TestResult.PASS);
                                    Subtest_RPP.UpdateTestDesc("RP packet is sent next immediate to CFG packet");
                                    qITest.AddTest(Subtest_RPP);
                                    // Stores the next packet's global index and timing against the
                                    // RP sub-test.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest_RPP, qIMsg_Next.GlobalPktIndex, qIMsg_Next.dStartTime, qIMsg_Next.dStopTime);
                                }
                                else
                                {
                                    Subtest_RPP.UpdateTestResult(TestResult.FAIL);
                                    Subtest_RPP.UpdateTestDesc("RP packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(Subtest_RPP);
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
                                        // No voltage assertion and no power-down pulses after the
                                        // packet, so no termination was observed and T_terminate
                                        // fails.
                                        T_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        T_terminate.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                qITest.AddTest(T_terminate);
                                #endregion

                                #region Check CFG packet in the next phase
                                // The configuration packet located before the payload check is
                                // verified and added as sub-test 3.
                                ObjComm.objhelper.VerifyConfigurationPacket(Subtest_CFG, qIMsg_CFG);
                                qITest.AddTest(Subtest_CFG);
                                #endregion
                            }
                            else
                            {
                                // Only the configuration sub-test is recorded on this path. The RP
                                // and T_terminate results are not added.
                                Subtest_CFG.UpdateTestResult(TestResult.FAIL);
                                Subtest_CFG.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(Subtest_CFG);
                            }
                        }
                        else
                        {
                            // Without a configuration phase only the configuration sub-test is
                            // recorded.
                            Subtest_CFG.UpdateTestResult(TestResult.FAIL);
                            Subtest_CFG.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(Subtest_CFG);
                        }
                    }
                    else
                    {
                        // When the power transfer phase holds no RP/0 packet, only the RP sub-test
                        // is added.
                        Subtest_RPP.UpdateTestResult(TestResult.FAIL);
                        Subtest_RPP.UpdateTestDesc("Tester unable to send RP/0 packet");
                        qITest.AddTest(Subtest_RPP);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Subtest_RPP, qIvalidationhelper, MsgType.RP_zero.GetMsgLengthfromEnum());
                    qITest.AddTest(Subtest_RPP);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Sub-tests added before it stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLogging, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Lists the configuration and RP/0 packets for waitforvalidMsgs, tagged 1 and 2, with
        /// their received and awaited texts. The closing 2 equals the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            StatusMessageElement CFG_Packet = new StatusMessageElement(MsgType.Configuration, false, 1);
            CFG_Packet.strReceivedExpData = "Tester sent Configuration packet.";
            CFG_Packet.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMsgs.Add(CFG_Packet);

            StatusMessageElement illegalPkt = new StatusMessageElement(MsgType.RP_zero, false, 2);
            illegalPkt.strReceivedExpData = "Tester sent RP data packet.";
            illegalPkt.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            statusMsgs.Add(illegalPkt);

            return new StatusMessage(statusMsgs, 2);
        }
    }
}
