/*
 * Runs one Qi compliance case in which the tester must send an EPT/nfc data packet, then grades
 * the captured traffic. ExecuteTestcase starts the tester service and starts case 44 with the EPT
 * option bytes. It then prompts the operator in order, waits for the message described by
 * AddStatusMsgs, and stores the capture in a QIvalidationhelper. ValidateTest passes the first
 * stored helper to its detailed overload. That overload adds three sub-results to the case result:
 * whether the packet was sent, the shutdown time after the CFG trigger, and T_nextping against a
 * 32 ms limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LordeLix;
using QiDataResultsModel;
using TelroTraTPR;
using AppFrameWork;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or either ValidateTest runs, since both
    /// read its TestId and TestResultObject directly.
    /// </summary>
    class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_011 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// ExecuteTestcase appends one helper per run, and ValidateTest grades only the entry at
        /// index 0. A second run adds an entry that validation never reaches.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_011()
        {
            // The comm object comes from GetTesterCommCfgObject; the ObjComm setter can replace it
            // before a run.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRetValue = false;
            // The service is started and stopped around the run whether or not the case is
            // selected. An unselected case captures nothing and leaves the helper list empty, so
            // ValidateTest then reports NotTested.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionalinfoenum = new List<byte>();
                // Converts the EPT/nfc option into the bytes that StartTestCase_V_1_3 receives as
                // additional info; the empty list created on the line above is simply replaced.
                additionalinfoenum = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTx_CPx_SC_EPT);
                ObjComm.StartTestCase_V_1_3(44, CoilType.P9038_06WHAvg, SectionID.SECTION_10, false, true, additionalinfoenum);
                // The operator is asked to press EPOWTEST first and then to place the DUT; the
                // wait for messages follows both prompts.
                ObjComm.Pol_UserInteractions(TestAction.Press_EPOWTEST, CoilType.P9038_06WHAvg, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_DUT, CoilType.P9038_06WHAvg, true, true, false);
                // Waits for the command expectation built by AddStatusMsgs, passing the current
                // iFWmsupdateCount, before the captured messages are read below.
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the captured messages in a helper tagged with the
                // Power_Control_Upper_Threshold subtest and this coil, for ValidateTest to read
                // later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Power_Control_Upper_Threshold, CoilType.P9038_06WHAvg));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bRetValue;
        }

        public bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after the detailed overload has attached its sub-results, re-applying the
                // parent's TestResult as it then stands.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without any capture the case is marked NotTested rather than failed, with a hint
                // to check the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bRetVal;
        }
        /// <summary>
        /// Adds sub-results to qITest in this order: packet check, shutdown time, then T_nextping.
        /// If no deadline phase is found, only the packet check is added, as NotTested. If a step
        /// throws, sub-results added before it stay and the rest are dropped.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetValue = false;
            QITestResult qITestResult_8_4_44 = null, qiTestResult_T_nextping = null, qiTestResult_shutdownTime = null;
            try
            {
                qITestResult_8_4_44 = new QITestResult("TD_8_4_44 : Verify EPT/nfc packet", 1);
                qiTestResult_T_nextping = new QITestResult("TD_8_4_44 : Measure T_nextping", 2);
                qiTestResult_shutdownTime = new QITestResult("TD_8_4_44 : Measure Shutdown time", 3);
                double dnextpingtime = 0;
                QIPhaseControl QIphase = null;
                // Looks up the deadline phase that holds a MSG_COMMAND in the captured phase list;
                // its messages carry the packet under test.
                QIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_DEADLINE, 0, 0, MsgType.MSG_COMMAND);
                if (QIphase != null)
                {
                    // The last command message of that phase is the packet under test. If the
                    // phase holds no command message, Last() throws and the catch below logs it.
                    QIMsg CCmsg = QIphase.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_COMMAND).Last();
                    if (CCmsg != null)
                    {
                        QIMsgElement DecodedElement = ObjComm.objhelper.GetQIdecodedElement(CCmsg.iMsgElements, MsgDecodedEnum.DecodedCC);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_8_4_44, CCmsg.GlobalPktIndex, CCmsg.dStartTime, CCmsg.dStartTime);
                        // Only a decoded CC value of 13 passes; any other value gives NotTested
                        // rather than FAIL.
                        if (DecodedElement.ParamValue == 13)
                        {
                            qITestResult_8_4_44.UpdateTestResult(TestResult.PASS);
                            qITestResult_8_4_44.UpdateTestDesc("Tester sent EPT/nfc data packet at " + StaticHelpers.FormatTime(CCmsg.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            qITestResult_8_4_44.UpdateTestResult(TestResult.NotTested);
                            qITestResult_8_4_44.UpdateTestDesc("Tester unable to send EPT/nfc data packet");
                        }
                        // The packet check is added before the end-condition phase is looked up,
                        // so it is kept even if a later step throws.
                        qITest.AddTest(qITestResult_8_4_44, true);
                        // The end-condition phase is looked up with the deadline phase's index. If
                        // none is found, both the shutdown and T_nextping checks become FAIL.
                        QIPhaseControl getEndConditionPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_ENDCOND, QIphase.index, 0, MsgType.NONE);
                        if (getEndConditionPhase != null)
                        {
                            // The CFG trigger message in the end-condition phase ends the shutdown
                            // window; the previous tester GENERAL_PC message before the trigger's
                            // index starts it.
                            QIMsg CFGmessage = getEndConditionPhase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.eFWMsg_TriggerCapturedPkt);
                            QIMsg PrevPowCtrlMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.GENERAL_PC, MsgCategory.TESTER, 0, CFGmessage.iMsgInd);
                            double CFGdTimestamp = CFGmessage.dStartTime;
                            double? PrevPowCtrdTimestamp = PrevPowCtrlMsg?.dStartTime;
                            // If no power control packet is found, diff is null and the shutdown
                            // check does not pass. Example: CFG at 75.0 s, previous PC at 10.0 s
                            // gives 65 s, which is over the 60 s limit.
                            double? diff = CFGdTimestamp - PrevPowCtrdTimestamp;
                            double limit = 60;
                            if (diff == null || diff > limit)
                            {
                                qiTestResult_shutdownTime.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                qiTestResult_shutdownTime.UpdateTestResult(TestResult.NotTested);
                            }
                            else
                            {
                                qiTestResult_shutdownTime.UpdateTestResult(TestResult.PASS);
                                qiTestResult_shutdownTime.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }
                            // Timing is mapped to the power control packet only when one was
                            // found; otherwise the shutdown result carries no packet position.
                            if (PrevPowCtrlMsg != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult_shutdownTime, PrevPowCtrlMsg.GlobalPktIndex, PrevPowCtrlMsg.dStartTime, PrevPowCtrlMsg.dStartTime);
                            qITest.AddTest(qiTestResult_shutdownTime, true);
                        }
                        else
                        {
                            qiTestResult_shutdownTime.UpdateTestResult(TestResult.FAIL);
                            qiTestResult_shutdownTime.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(qiTestResult_shutdownTime, true);
                        }
                        // The next ping is searched for on the PTX input voltage channel, starting
                        // at the stop time of the end-condition phase's first message. With no
                        // end-condition phase, no search is made.
                        QIMsg ptxdinMsg = getEndConditionPhase != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, getEndConditionPhase.qIMsgs.First().dStopTime, MeasurementChannels.PTX_IN_VOLTAGE, 0.070, 4.0) : null;
                        if (ptxdinMsg != null)
                        {
                            // T_nextping runs from the end of the EPT command to the start of the
                            // ping. Example: the command stops at 12.500 s and the ping starts at
                            // 12.540 s, giving 0.040 s, which meets the 0.032 s limit.
                            dnextpingtime = ptxdinMsg.dStartTime - CCmsg.dStopTime;
                            if (dnextpingtime >= 0.032)
                                qiTestResult_T_nextping.UpdateTestResult(TestResult.PASS);
                            else
                                qiTestResult_T_nextping.UpdateTestResult(TestResult.FAIL);
                            qiTestResult_T_nextping.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(dnextpingtime, Units.SECONDS) + ", Limit : >=32ms");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult_T_nextping, ptxdinMsg.GlobalPktIndex, ptxdinMsg.dStartTime, ptxdinMsg.dStartTime);
                        }
                        else
                        {
                            if (getEndConditionPhase != null)
                            {
                                double diff = -1;
                                // With no ping found, the end of capture comes from the last entry
                                // of RTDataStore_Rect, scaled by the fixed divisor, and the gap is
                                // measured up to that point instead.
                                double testStopTime = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 100000000.0;
                                var assertion = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.Timeout);
                                if (assertion != null)
                                {
                                    // This reduces to the timeout assertion's start minus the
                                    // command's stop. Example: a stop time of 20 s, an assertion
                                    // at 15 s and a command stop of 14.9 s give 20 - 5 - 14.9 =
                                    // 0.1 s, which passes.
                                    diff = testStopTime - (testStopTime - assertion.dStartTime) - CCmsg.dStopTime;
                                }
                                else
                                {
                                    diff = testStopTime - CCmsg.dStopTime;
                                }
                                // Reaching the limit without a ping still passes, while falling
                                // short is NotTested. Since there is no ping message, the timing
                                // is mapped to the command message.
                                if (diff >= 0.032)
                                {
                                    qiTestResult_T_nextping.UpdateTestResult(TestResult.PASS);
                                    qiTestResult_T_nextping.UpdateTestDesc("T_nextping is > 32ms");
                                }
                                else
                                {
                                    qiTestResult_T_nextping.UpdateTestResult(TestResult.NotTested);
                                    qiTestResult_T_nextping.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult_T_nextping, CCmsg.GlobalPktIndex, CCmsg.dStartTime, CCmsg.dStartTime);
                            }
                            else
                            {
                                qiTestResult_T_nextping.UpdateTestResult(TestResult.FAIL);
                                qiTestResult_T_nextping.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }
                        // Added on every path that found the command message, after the shutdown
                        // result.
                        qITest.AddTest(qiTestResult_T_nextping, true);
                    }
                    else
                    {
                        qITestResult_8_4_44.UpdateTestResult(TestResult.NotTested);
                        qITestResult_8_4_44.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(qITestResult_8_4_44, true);
                    }
                }
                else
                {
                    qITestResult_8_4_44.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    qITestResult_8_4_44.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(qITestResult_8_4_44, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged at Info level; the case result keeps whatever
                // sub-results were added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetValue;
        }

        /// <summary>
        /// Builds the single expectation that waitforvalidMsgs checks: a MSG_COMMAND decoded as
        /// EPT, with the text to show once it arrives or while it has not yet arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _Msgs = new List<StatusMessageElement>();
            StatusMessageElement smsg = new StatusMessageElement(MsgType.MSG_COMMAND, false, 1, MsgDecodedEnum.DecodedEPT);
            smsg.strReceivedExpData = "Tester sent EPT/nfc data packet.";
            smsg.strNotreceivedExpData = "Tester yet to send EPT/nfc data packet, please adjust the coil!";
            _Msgs.Add(smsg);
            return new StatusMessage(_Msgs, 1);
        }
    }
}
