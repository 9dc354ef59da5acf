/*
 * Runs one compliance case in which the tester keeps sending a looped Signal Strength packet after
 * power transfer starts, then judges how the BSUT reacts. ExecuteTestcase opens the service,
 * queues the packet, starts the case, prompts the operator, waits for messages and stores the
 * capture in qIvalidationhelpers. ValidateTest reads the first stored capture and builds up to
 * three sub-results: the Control Error packet, the timing and repetition of the Signal Strength
 * packets that follow it, and the time the BSUT takes to remove power. ExecuteTestcase has to run
 * first; with no capture, validation reports FAIL.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase; one instance owns one capture list, which ExecuteTestcase fills and
    /// ValidateTest reads.
    /// </summary>
    class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_001 : iTestCase
    {
        #region Properties

        /// <summary>
        /// Tester object set in the constructor; every tester call, phase lookup, timing helper and
        /// measurement in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set by the caller before either run method, since both read TestId and
        /// TestResultObject from it without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected run appends one capture here. ValidateTest reads only index 0, so a second
        /// run on the same instance does not replace the first capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return this._qivalidation; } set { this._qivalidation = value; } }

        #endregion

        #region Constructor
        /// <summary>
        /// Starts with an empty capture list, so calling ValidateTest before any run takes its
        /// failure branch.
        /// </summary>
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        /// <summary>
        /// This function is to execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service and Stop_Service bracket the run by TestId, and Stop_Service is
            // reached whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            {
                // An unselected case sends nothing and stores no capture, so its later
                // ValidateTest reports FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<QiPacket> SendPackets = new List<QiPacket>();
                    {
                        // A single Signal_Strength packet with payload byte 0xE2 and no preamble
                        // is the only packet looped during the run.
                        QiPacket qPkt = new QiPacket(5, 0, (byte)MsgType.Signal_Strength, 0);
                        qPkt.payload = new List<byte>() { 0xE2 };
                        qPkt.PreambleCount = 0;
                        SendPackets.Add(qPkt);
                    }
                    // Clears the previous case before the new packet list is looped, and both
                    // steps come before StartTestCase_V_1_3, so the list is already in place when
                    // the case starts.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.CrossOverModeDisabled, SendPackets);
                    ObjComm.StartTestCase_V_1_3(5, CoilType.PTx_9W_MP_BPP, SectionID.NotApplicable);

                    {
                        // The two operator prompts come first, in this order. waitforvalidMsgs
                        // then waits using the three-minute delay parameter, showing the progress
                        // texts from AddStatusMsgs.
                        ObjComm.Pol_UserInteractions(TestAction.Yellow_StrongPing);
                        ObjComm.Pol_UserInteractions(TestAction.Blue_CollectResult);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The capture is stored even if the wait ended without the expected
                        // packets; pass or fail is decided only in ValidateTest.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PTx_9W_MP_BPP));
                    }
                }
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        /// <summary>
        /// Validates only the first capture into the case's own TestResultObject, then passes that
        /// object's resulting TestResult back to UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture at all, whether unselected or never executed, gives FAIL with a setup
                // hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        /// <summary>
        /// Adds each sub-result to qITest as it is reached. A missing power transfer phase or CE
        /// packet stops the chain with only sub-result 1 added. An exception is logged, and
        /// sub-results not yet added are dropped.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // Numbered 1 to 3 and added to qITest in that order when reached.
                QITestResult qITest1 = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult qITest2 = new QITestResult("TD_8_4_5 : Verify Signal Strength packet", 2);
                QITestResult qITest3 = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);

                double dCEPktTime = 0;
                {
                    // Verify CE Packet from the Power transfer phase
                    QIPhaseControl qIphasecontrol = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20);
                    // The power transfer phase is searched from phase index 0. Without it, only
                    // sub-result 1 is reported, as FAIL.
                    if (qIphasecontrol != null)
                    {
                        // The first Control Error packet in that phase is the time origin for the
                        // Signal Strength window.
                        QIMsg CE_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphasecontrol, MsgType.Control_Error, 1);
                        if (CE_pkt != null)
                        {
                            qITest1.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, CE_pkt.GlobalPktIndex, CE_pkt.dStartTime, CE_pkt.dStartTime);
                            qITest.AddTest(qITest1);

                            // The Signal Strength phase is looked up relative to the power
                            // transfer phase's index. When it is missing, the fallback further
                            // down is used.
                            QIPhaseControl qIphasecontrol2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.SSp_V1_0, qIphasecontrol.index, 1);
                            if (qIphasecontrol2 != null)
                            {
                                //Signal strength packet is expected to be observed between 2ms and 8ms of CE packet time
                                QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphasecontrol2, MsgType.Signal_Strength, 1);
                                if (Illegal_pkt != null)
                                {
                                    // Maps the first SS packet's index and time onto sub-result 2
                                    // before a later SS packet replaces it as the reference.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                                    // Both bounds are exclusive and in seconds. For example,
                                    // with CE at 5.0 the packet must start after 7.0 and before
                                    // 13.0.
                                    if (Illegal_pkt.dStartTime < CE_pkt.dStartTime + 8 && Illegal_pkt.dStartTime > CE_pkt.dStartTime + 2)
                                        qITest2.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITest2.UpdateTestResult(TestResult.FAIL);
                                    qITest2.UpdateTestDesc("Signal strength packet is observed at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(CE_pkt.dStartTime + 2) + "~" + StaticHelpers.FormatTime(CE_pkt.dStartTime + 8) + " ]");

                                    List<QIMsg> qIMsgSS = new List<QIMsg>();
                                    // Gathers every SS packet that starts after the CE packet and
                                    // stops at the first End_Power_Transfer after it. Walks the
                                    // first stored capture, which is the same helper the
                                    // no-argument ValidateTest passes in.
                                    foreach (QIMsg qIMsg in qIvalidationhelpers[0].qIMsgs)
                                    {
                                        if (qIMsg.dStartTime > CE_pkt.dStartTime)
                                        {
                                            if (qIMsg.msgType == MsgType.End_Power_Transfer)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                if (qIMsg.msgType == Illegal_pkt.msgType)
                                                    qIMsgSS.Add(qIMsg);
                                            }
                                        }
                                    }
                                    // The last collected SS packet becomes the reference for
                                    // T-terminate. When none was collected the first SS packet
                                    // found stays the reference.
                                    if (qIMsgSS.Count > 0)
                                        Illegal_pkt = qIMsgSS.Last();

                                    // Reports the number of collected SS packets, 0 when the list
                                    // is empty, before their spacing is checked.
                                    qITest2.UpdateTestDesc("Tester sent " + qIMsgSS.Count.ToString() + " consecutive SS packets.");
                                    ObjComm.objhelper.ValidateConsecutivePacketTiming(qITest2, qIMsgSS, 5000, 3000);
                                    qITest.AddTest(qITest2);

                                    // Illegal packet did not remove the Power signal
                                    QIMsg EPT_Msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);
                                    // Both Find calls return the first match in capture order that
                                    // starts after the reference SS packet. A power end before
                                    // that packet is therefore not counted.
                                    AssersionMsg coilVtgAssertMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL_VTG_STATUS_UPDATE && x.dStartTime > Illegal_pkt.dStartTime);
                                    // With an End_Power_Transfer present, T-terminate is measured
                                    // from a coil voltage status assertion if one follows the
                                    // reference packet. Otherwise it is measured from the
                                    // End_Power_Transfer message itself.
                                    if (EPT_Msg != null)
                                    {
                                        if (coilVtgAssertMsg != null)
                                        {
                                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest3, coilVtgAssertMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                        }
                                        else
                                            ObjComm.objhelper.GetT_terminate(qITest3, EPT_Msg, Illegal_pkt, ObjComm.m_MeasurementObj);

                                        //Power off within 1 min from the start of CFG data packet
                                        QIMsg Prev_CFG_Msg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Config, 0, EPT_Msg.iMsgInd);
                                        // The null-conditional makes t_termin null when no earlier
                                        // Configuration message is found. A null compares false
                                        // with the limit, so that case is not failed here. For
                                        // example, CFG at 12.0 and EPT at 80.0 give 68.0, which
                                        // fails.
                                        double? t_termin = EPT_Msg.dStartTime - Prev_CFG_Msg?.dStartTime;
                                        double dTimeLimit = 60;
                                        // The 60 here is in seconds, the unit of the packet times
                                        // and of the window above.
                                        if (t_termin > dTimeLimit)
                                        {
                                            qITest3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                            qITest3.UpdateTestResult(TestResult.FAIL);
                                            // Maps the EPT index and both start times only when a
                                            // Configuration message was found.
                                            if (Prev_CFG_Msg != null)
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, EPT_Msg.GlobalPktIndex, EPT_Msg.dStartTime, Prev_CFG_Msg.dStartTime);
                                        }
                                        // Sub-result 3 is added whether or not the one-minute
                                        // check failed; otherwise its verdict comes from the
                                        // T-terminate helper.
                                        qITest.AddTest(qITest3);
                                    }
                                    else
                                    {
                                        // No End_Power_Transfer follows the reference packet, so
                                        // power removal was not seen and sub-result 3 fails.
                                        qITest3.UpdateTestDesc("BSUT didn't removed power signal");
                                        qITest3.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(qITest3);
                                    }
                                }
                                else
                                {
                                    // No SS packet in the found phase: the last message of the
                                    // power transfer phase replaces the CE packet as the
                                    // reference. The End_Power_Transfer from the collect-result
                                    // phase is then judged against it, using the Signal Strength
                                    // message length. Last() throws on an empty phase, and the
                                    // catch logs that.
                                    CE_pkt = qIphasecontrol.qIMsgs.Last();
                                    QIPhaseControl qIphasecontrol3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CollectResult_Phase, qIphasecontrol.index, 1);
                                    if (qIphasecontrol3 != null)
                                    {
                                        // prop_fail_msg is passed on unchanged, even when that
                                        // phase holds no End_Power_Transfer.
                                        QIMsg prop_fail_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphasecontrol3, MsgType.End_Power_Transfer, 1);
                                        ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest3, CE_pkt, prop_fail_msg, EnumHelper.GetMsgLengthfromEnum(MsgType.Signal_Strength));
                                    }
                                    else
                                    {
                                        // No collect-result phase after power transfer is reported
                                        // as power never removed.
                                        qITest3.UpdateTestDesc("BSUT didn't removed power signal");
                                        qITest3.UpdateTestResult(TestResult.FAIL);
                                    }
                                    qITest.AddTest(qITest3);
                                }
                            }
                            else
                            {
                                // Same fallback as above, taken when no Signal Strength phase was
                                // found at all.
                                CE_pkt = qIphasecontrol.qIMsgs.Last();
                                QIPhaseControl qIphasecontrol3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CollectResult_Phase, qIphasecontrol.index, 1);
                                if (qIphasecontrol3 != null)
                                {
                                    QIMsg prop_fail_msg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphasecontrol3, MsgType.End_Power_Transfer, 1);
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITest3, CE_pkt, prop_fail_msg, EnumHelper.GetMsgLengthfromEnum(MsgType.Signal_Strength));
                                }
                                else
                                {
                                    qITest3.UpdateTestDesc("BSUT didn't removed power signal");
                                    qITest3.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(qITest3);
                            }
                        }
                        else
                        {
                            // The CE packet is missing, so only sub-result 1 is reported.
                            qITest1.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                            qITest1.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(qITest1);
                        }
                    }
                    else
                    {
                        qITest1.UpdateTestDesc("BSUT unable to enter Power Transfer phase,Verify the setup and re run");
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qITest1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text under the test id; sub-results already added to
                // qITest stay.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Builds the progress texts shown while waitforvalidMsgs waits: one element for
        /// Control_Error and one for Signal_Strength, each with a received text and a not-received
        /// text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            {
                StatusMessageElement dd = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.iComSigStr);
                dd.strReceivedExpData = "Tester establishes Communication with BSUT.";
                dd.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
                statusMessageElements.Add(dd);

                StatusMessageElement cc = new StatusMessageElement(MsgType.Signal_Strength, false, 2, MsgDecodedEnum.iComSigStr);
                cc.strReceivedExpData = "Tester sent SS data packet.";
                cc.strNotreceivedExpData = "Tester yet to send SS data packet, please adjust the coil!";
                statusMessageElements.Add(cc);
            }
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}
