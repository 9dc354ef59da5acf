/*
 * Runs one compliance case in which the tester, driven through the shared QI_TesterCommCfg object,
 * sends a WPID/hi data packet that is then looked for in the PTx ping phase of the captured
 * traffic. ExecuteTestcase starts the service, sends the case parameters, prompts the user, waits
 * for the configuration and WPID/hi packets listed by AddStatusMsgs, and stores the captured
 * messages in qIvalidationhelpers. ValidateTest must run afterwards. It reads only the first
 * stored capture and records up to three sub-results on the case's result object: the packet's
 * contents and position, T_terminate, and the configuration packet. Both steps need testCase to be
 * assigned first.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_006 : iTestCase
    {
        /// <summary>
        /// Set from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor. Every tester call
        /// and every objhelper validation routine goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, because both read TestId and
        /// TestResultObject from it without a null check.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase appends one capture per selected run, and ValidateTest reads only
        /// element 0.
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
        /// Starts the capture list empty so ValidateTest can take its FAIL branch when nothing was
        /// recorded.
        /// </summary>
        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_006() // Constructor
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;

            // Start_Service and Stop_Service bracket the run and are called whether or not the
            // case is selected.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case sends nothing and stores no capture, so ValidateTest later
            // reports FAIL for it.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> param = new List<byte>();
                // The parameter bytes sent to the tester come from decoding the WPID/hi
                // illegal-packet enum value.
                param = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.WPID_hi_Illegal_Packet);

                // Starts the case on the PTx coil with the decoded bytes, then asks the user to
                // reposition the coil and start the test, in that order.
                ObjComm.StartTestCase_V_1_3(17, CoilType.PTx, SectionID._8, false, true, param);
                ObjComm.Pol_UserInteractions(TestAction.RepositionCoil, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.PTx);

                // Waits on the tester with the one-minute timing parameter, using AddStatusMsgs to
                // describe the packets to watch for.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Whatever Getupdatedmsgs returns is wrapped and stored even if not every expected
                // packet arrived. The overload of ValidateTest reports any missing packets.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        /// <summary>
        /// Validation entry point that runs after ExecuteTestcase and hands the first capture to
        /// the overload.
        /// </summary>
        public bool ValidateTest()
        {
            //Validate Test case
            //Update the status to Test case results
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back to UpdateTestResult after the
                // overload has added its sub-tests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture the whole case is marked FAIL with a setup hint, and no
                // sub-tests are added.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        /// <summary>
        /// Follows a chain of lookups: ping phase, WPID/hi packet in it, configuration phase,
        /// configuration packet. It records a FAIL sub-test at the first missing link. Only when
        /// all four are found are the packet, T_terminate and configuration sub-tests all evaluated
        /// and added to qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            try
            {
                // The sub-tests are numbered 1 to 3 and are added to qITest only on the paths
                // below, so a report may hold one to three of them.
                QITestResult Subtest_WPID = new QITestResult("TD_8_2_17 : Verify WPID/hi packet", 1);
                QITestResult T_terminate = new QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QITestResult Subtest_CFG = new QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);
                QIPhaseControl qIPhaseControl_PING = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Ping);

                // When there is no ping phase, the else branch hands the check to
                // ValidateIllegalPacketsTermination with the WPID/hi message length.
                if (qIPhaseControl_PING != null)
                {	//WPID/HI time
                    QIMsg Illegal_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_PING, MsgType.WPID_hi);
                    if (Illegal_msg != null)
                    {
                        //CFG packet time
                        QIPhaseControl qIPhaseControl_CFG = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Cfg, qIPhaseControl_PING.index);
                        // Looks up a configuration phase relative to the ping phase's index.
                        if (qIPhaseControl_CFG != null)
                        {
                            QIMsg qIMsg_CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_CFG, MsgType.Configuration);
                            if (qIMsg_CFG != null)
                            {
                                //verify the WPID/hi packet
                                QIMsgElement qIMsgElement_WPID = ObjComm.objhelper.GetQIdecodedElement(Illegal_msg.iMsgElements, MsgDecodedEnum.Data);
                                QIMsgElement qIMsgElement_WPID_CRC = ObjComm.objhelper.GetQIdecodedElement(Illegal_msg.iMsgElements, MsgDecodedEnum.CRC);

                                // The data element and the CRC element must both exist and equal
                                // these fixed values. Because of the null tests, a missing element
                                // fails the check instead of throwing.
                                if ((qIMsgElement_WPID != null) && (qIMsgElement_WPID.ParamValue == 0x238EA1) && (qIMsgElement_WPID_CRC != null) && (qIMsgElement_WPID_CRC.ParamValue == 0x53C6))
                                {
                                    Subtest_WPID.UpdateTestResult(TestResult.PASS);
                                    Subtest_WPID.UpdateTestDesc("Tester sent WPID data packet is " + qIMsgElement_WPID.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Illegal_msg.dStartTime, Units.MICRO));
                                    Subtest_WPID.UpdateTestDesc("Tester sent WPID packet With CRC value " + qIMsgElement_WPID_CRC.ParamValue.ToString());
                                }
                                else
                                {
                                    Subtest_WPID.UpdateTestResult(TestResult.FAIL);
                                    // The null-conditional reads print nothing for a missing
                                    // element, because concatenating null yields an empty string.
                                    Subtest_WPID.UpdateTestDesc("Tester sent WPID data packet is " + qIMsgElement_WPID?.ParamValue + " at " + StaticHelpers.FormatTime(Illegal_msg.dStartTime, Units.MICRO));
                                    Subtest_WPID.UpdateTestDesc("Tester sent WPID packet With CRC value " + qIMsgElement_WPID_CRC?.ParamValue);
                                }
                                //verify the packet is the first packet after CFG
                                QIMsg qIMsg_Next = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, qIMsg_CFG, true, MsgDecodedEnum.Checksum_Valid);
                                // When no next message is found, qIMsg_Next?.msgType is null and
                                // the comparison is false, so inside the pass branch qIMsg_Next is
                                // never null.
                                if (qIMsg_Next?.msgType == Illegal_msg.msgType)
                                {
                                    Subtest_WPID.UpdateTestResult(TestResult.PASS);
                                    Subtest_WPID.UpdateTestDesc("WPID packet is sent next immediate to CFG packet");
                                    qITest.AddTest(Subtest_WPID);
                                    // Ties the sub-test to the next packet's global index and to
                                    // its start and stop times.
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
                                        // If neither a voltage assertion nor power-down pulses
                                        // follow the packet, no termination was captured and
                                        // T_terminate fails.
                                        T_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        T_terminate.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                // T_terminate is added on every path that reaches here, however it
                                // was measured.
                                qITest.AddTest(T_terminate);

                                // The configuration packet found earlier is checked last and added
                                // as sub-test 3.
                                ObjComm.objhelper.VerifyConfigurationPacket(Subtest_CFG, qIMsg_CFG);
                                qITest.AddTest(Subtest_CFG);
                                #endregion
                            }
                            else
                            {
                                // A configuration phase without a configuration packet records
                                // only this sub-test. The WPID/hi and T_terminate sub-tests are
                                // not added.
                                Subtest_CFG.UpdateTestResult(TestResult.FAIL);
                                Subtest_CFG.UpdateTestDesc("Tester unable to send CFG packet , verify the set up and rerun.");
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
                        // When the ping phase holds no WPID/hi packet, only the WPID/hi sub-test
                        // is recorded.
                        Subtest_WPID.UpdateTestResult(TestResult.FAIL);
                        Subtest_WPID.UpdateTestDesc("Tester unable to send WPID/hi data packet");
                        qITest.AddTest(Subtest_WPID);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Subtest_WPID, qIvalidationhelper, MsgType.WPID_hi.GetMsgLengthfromEnum());
                    qITest.AddTest(Subtest_WPID);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends validation. Sub-tests already added to qITest stay, and the
                // method still returns result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionLogging, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return result;
        }
        /// <summary>
        /// Describes the two packets waitforvalidMsgs watches for, each with the text shown once it
        /// is received and the text shown while it is still awaited. The elements are tagged 1 and
        /// 2 in listing order, and the final 2 equals the number of elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            StatusMessageElement CFG_Packet = new StatusMessageElement(MsgType.Configuration, false, 1);
            CFG_Packet.strReceivedExpData = "Tester sent Configuration packet.";
            CFG_Packet.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMsgs.Add(CFG_Packet);

            StatusMessageElement illegalPkt = new StatusMessageElement(MsgType.WPID_hi, false, 2);
            illegalPkt.strReceivedExpData = "Tester sent WPID/hi data packet.";
            illegalPkt.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            statusMsgs.Add(illegalPkt);

            return new StatusMessage(statusMsgs, 2);
        }
    }
}
