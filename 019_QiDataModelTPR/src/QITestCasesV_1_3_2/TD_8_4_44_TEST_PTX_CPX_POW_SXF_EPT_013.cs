/*
 * Runs the EPT/nr variant of compliance case 44. The tester must send an EPT/nr data packet, and
 * the power transmitter must then detach and ping again no sooner than 60 ms later.
 * ExecuteTestcase starts the tester service, starts the case with the EPT_nr option bytes, and
 * prompts the operator to press EPOWTEST and then place the DUT. It then waits for the message set
 * by AddStatusMsgs and saves the capture in a QIvalidationhelper. ValidateTest grades that first
 * capture into three sub-results, which are labelled TD_8_4_45 in two performance app modes.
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
    /// A case object must have testCase assigned before it runs, because both ExecuteTestcase and
    /// ValidateTest read its TestId and TestResultObject without further checks.
    /// </summary>
    class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_013 : iTestCase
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
        /// ExecuteTestcase writes to this list and ValidateTest reads it, so the two calls must run
        /// in that order on the same object. Only index 0 is graded; any later entries are ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_013()
        {
            // ObjComm starts as the object returned by GetTesterCommCfgObject, and its setter can
            // swap it before a run.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bRetValue = false;
            // Start_Service and Stop_Service bracket the run even when the case is not selected.
            // In that case nothing is captured, the helper list stays empty and validation reports
            // NotTested.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionalinfoenum = new List<byte>();
                // The EPT_nr option is turned into the additional-info bytes for
                // StartTestCase_V_1_3; the list made on the line above is discarded.
                additionalinfoenum = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTx_CPx_SC_EPT_nr);
                ObjComm.StartTestCase_V_1_3(44, CoilType.P9038_06WHAvg, SectionID.SECTION_10, false, true, additionalinfoenum);
                // The prompts come in this order, pressing EPOWTEST and then placing the DUT, and
                // only then does the wait for messages begin.
                ObjComm.Pol_UserInteractions(TestAction.Press_EPOWTEST, CoilType.P9038_06WHAvg, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place_DUT, CoilType.P9038_06WHAvg, true, true, false);
                // Blocks on the EPT expectation from AddStatusMsgs, given the current
                // iFWmsupdateCount, so that Getupdatedmsgs reads the capture only afterwards.
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the capture with the Power_Control_Upper_Threshold subtest and this coil
                // as one helper for later grading.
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
                // Called after the sub-results are attached, so the parent's TestResult is
                // re-applied in its final form.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture gives NotTested instead of FAIL, together with a hint to verify the
                // setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }
        /// <summary>
        /// Grades the capture in a fixed order: EPT/nr packet, shutdown time, then T_nextping. A
        /// missing deadline phase leaves only a NotTested packet check. An exception stops grading,
        /// keeping earlier sub-results and dropping the rest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetValue = false;
            QITestResult qITestResult_8_4_44 = null, qiTestResult_T_nextping = null, qiTestResult_shutdownTime = null;
            try
            {
                qITestResult_8_4_44 = new QITestResult("TD_8_4_44 : Verify EPT/nr packet", 1);
                qiTestResult_T_nextping = new QITestResult("TD_8_4_44 : Measure T_nextping", 2);
                qiTestResult_shutdownTime = new QITestResult("TD_8_4_44 : Measure Shutdown time", 3);
                // In the Perf_BPPFixed and Perf_EEOption app modes, the three sub-results are
                // recreated with TD_8_4_45 labels. The checks and limits that follow do not
                // change.
                if (QIHelper.QIAppmode == QIAppMode.Perf_BPPFixed || QIHelper.QIAppmode == QIAppMode.Perf_EEOption)
                {
                    qITestResult_8_4_44 = new QITestResult("TD_8_4_45 : Verify EPT/nr packet", 1);
                    qiTestResult_T_nextping = new QITestResult("TD_8_4_45 : Measure T_nextping", 2);
                    qiTestResult_shutdownTime = new QITestResult("TD_8_4_45 : Measure Shutdown time", 3);
                }
                double dnextpingtime = 0;
                QIPhaseControl QIphase = null;
                // Finds the deadline phase that contains a MSG_COMMAND; the EPT/nr packet is
                // expected among its messages.
                QIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_DEADLINE, 0, 0, MsgType.MSG_COMMAND);
                if (QIphase != null)
                {
                    // Uses the last command message in that phase. With none present, Last()
                    // throws and the catch handles it.
                    QIMsg CCmsg = QIphase.qIMsgs.FindAll(x => x.msgType == MsgType.MSG_COMMAND).Last();
                    if (CCmsg != null)
                    {
                        QIMsgElement DecodedElement = ObjComm.objhelper.GetQIdecodedElement(CCmsg.iMsgElements, MsgDecodedEnum.DecodedCC);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_8_4_44, CCmsg.GlobalPktIndex, CCmsg.dStartTime, CCmsg.dStartTime);
                        // Any decoded value other than 8 gives NotTested, not FAIL.
                        if (DecodedElement.ParamValue == 8)// 8 is for EPT/Nr
                        {
                            qITestResult_8_4_44.UpdateTestResult(TestResult.PASS);
                            qITestResult_8_4_44.UpdateTestDesc("Tester sent EPT/nr data packet at " + StaticHelpers.FormatTime(CCmsg.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            qITestResult_8_4_44.UpdateTestResult(TestResult.NotTested);
                            qITestResult_8_4_44.UpdateTestDesc("Tester unable to send EPT/nr data packet");
                        }
                        // The packet check is recorded before the shutdown checks, so it survives
                        // an exception thrown further down.
                        qITest.AddTest(qITestResult_8_4_44, true);
                        // The end-condition phase is requested with the deadline phase's index.
                        // Without it, both the shutdown and T_nextping results are set to FAIL.
                        QIPhaseControl getEndConditionPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHASE_ENDCOND, QIphase.index, 0, MsgType.NONE);
                        if (getEndConditionPhase != null)
                        {
                            // The window for the shutdown check runs from the last tester
                            // GENERAL_PC message before the CFG trigger to the trigger's start
                            // time.
                            QIMsg CFGmessage = getEndConditionPhase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.eFWMsg_TriggerCapturedPkt);
                            QIMsg PrevPowCtrlMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.GENERAL_PC, MsgCategory.TESTER, 0, CFGmessage.iMsgInd);
                            double CFGdTimestamp = CFGmessage.dStartTime;
                            double? PrevPowCtrdTimestamp = PrevPowCtrlMsg?.dStartTime;
                            // A missing power control packet makes diff null, and the check then
                            // does not pass. Example: 70 s minus 5 s gives 65 s, which is over the
                            // limit.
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
                            // The shutdown result gets a packet position only when a preceding
                            // power control packet exists.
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
                        // Searches the PTX input voltage channel for the next ping, starting at
                        // the stop time of the end-condition phase's first message; a null
                        // end-condition phase skips the search.
                        QIMsg ptxdinMsg = getEndConditionPhase != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, getEndConditionPhase.qIMsgs.First().dStopTime, MeasurementChannels.PTX_IN_VOLTAGE, 0.070, 4.0) : null;
                        if (ptxdinMsg != null)
                        {
                            // Measures from the command's stop to the ping's start. Example: a
                            // stop at 12.500 s and a ping at 12.540 s give 0.040 s, which fails
                            // the 0.060 s limit, while a ping at 12.570 s gives 0.070 s and
                            // passes.
                            dnextpingtime = ptxdinMsg.dStartTime - CCmsg.dStopTime;
                            if (dnextpingtime >= 0.060)
                                qiTestResult_T_nextping.UpdateTestResult(TestResult.PASS);
                            else
                                qiTestResult_T_nextping.UpdateTestResult(TestResult.FAIL);
                            qiTestResult_T_nextping.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(dnextpingtime, Units.SECONDS) + ", Limit : >=60ms");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult_T_nextping, ptxdinMsg.GlobalPktIndex, ptxdinMsg.dStartTime, ptxdinMsg.dStartTime);
                        }
                        else
                        {
                            if (getEndConditionPhase != null)
                            {
                                double diff = -1;
                                // When no ping turns up, the capture end is taken from the last
                                // RTDataStore_Rect entry, scaled by the fixed divisor, and the gap
                                // is measured to it.
                                double testStopTime = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 100000000.0;
                                var assertion = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.Timeout);
                                if (assertion != null)
                                {
                                    // Simplifies to the timeout assertion's start minus the
                                    // command's stop. Example: a stop time of 30 s, an assertion
                                    // at 25 s and a command stop of 24.95 s give 30 - 5 - 24.95 =
                                    // 0.05 s, which is below 0.060 and so NotTested.
                                    diff = testStopTime - (testStopTime - assertion.dStartTime) - CCmsg.dStopTime;
                                }
                                else
                                {
                                    diff = testStopTime - CCmsg.dStopTime;
                                }
                                // A gap of at least 60 ms with no ping still passes; a shorter gap
                                // is NotTested. Either way the result points at the command
                                // message.
                                if (diff >= 0.060)
                                {
                                    qiTestResult_T_nextping.UpdateTestResult(TestResult.PASS);
                                    qiTestResult_T_nextping.UpdateTestDesc("T_nextping is > 60ms");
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
                        // Recorded last on every path that found the command message.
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
                // Only logged at Info level; sub-results attached before the exception remain on
                // the case result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetValue;
        }

        /// <summary>
        /// Defines the single expected item for waitforvalidMsgs: a MSG_COMMAND decoded as EPT,
        /// with operator texts for the received and the not-yet-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _Msgs = new List<StatusMessageElement>();
            StatusMessageElement smsg = new StatusMessageElement(MsgType.MSG_COMMAND, false, 1, MsgDecodedEnum.DecodedEPT);
            smsg.strReceivedExpData = "Tester sent EPT/nr data packet.";
            smsg.strNotreceivedExpData = "Tester yet to send EPT/nr data packet, please adjust the coil!";
            _Msgs.Add(smsg);
            return new StatusMessage(_Msgs, 1);
        }
    }
}
