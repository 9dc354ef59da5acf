/*
 * Runs one end-of-power test on the tester and grades the captured messages into up to three
 * sub-results. ExecuteTestcase starts the service and, when the case is selected, starts the test
 * with a ping-frequency setting, cycles power off and then on, waits for the messages described by
 * AddStatusMsgs, and stores the capture as a QIvalidationhelper. ValidateTest then grades the
 * first stored helper: it takes the last End_Power_Transfer message in a power transfer phase,
 * checks its reason code, checks the shutdown phase that follows, and measures the gap to the next
 * ping. testCase must be set before either call, and ExecuteTestcase must run first or only a UT
 * result can appear.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Implements iTestCase, so a runner calls ExecuteTestcase to capture and then ValidateTest to
    /// grade; the two calls share state only through qIvalidationhelpers.
    /// </summary>
    class TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_014 : iTestCase
    {

        #region Properties
        /// <summary>
        /// The constructor never sets this, so the caller must assign it before ExecuteTestcase or
        /// ValidateTest, since both read testCase.TestId or TestResultObject.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, but ValidateTest only ever reads
        /// the first entry.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_014()
        {
            // The tester link comes from a static factory rather than from the caller; the setter
            // can replace it afterwards.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #region Methods
        /// <summary>
        /// Always returns false; the captured messages, not the return value, carry the outcome to
        /// ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Start_Service and Stop_Service bracket the run with the same test id, and
            // Stop_Service runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> pingFreqbytes = new List<byte>();
                // The ping frequency is encoded into bytes here and passed straight into the test
                // start call.
                pingFreqbytes = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.PingFrequeny_H522KHZ);
                ObjComm.StartTestCase_V_1_3(44, CoilType.CoilA, SectionID.SignalStrengthTests, false, true, pingFreqbytes, false, -1, true, 5);
                // Power is cycled off and then on in this order before waiting, so the messages
                // being collected come from a fresh start of the unit.
                ObjComm.Pol_UserInteractions(TestAction.PowerOff);
                ObjComm.Pol_UserInteractions(TestAction.PowerOn);
                // Waits on the message count and the expectation built by AddStatusMsgs; the
                // capture is read only after this returns.
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated messages into a new helper, which becomes the input that
                // ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }
        /// <summary>
        /// With no captured helper, the whole case is marked UT with a re-run hint instead of being
        /// graded.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the parent's current TestResult after the sub-results have been added
                // by the call above.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }
        /// <summary>
        /// Always returns false; the verdicts are written into qITest as sub-results, and any
        /// exception is logged and ends grading with whatever was added so far.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QiDataResultsModel.QITestResult Verify_EPT = new QiDataResultsModel.QITestResult("TD_8_4_44 : Verify EPT/an packet", 1);
                QiDataResultsModel.QITestResult Verify_Tnextping = new QiDataResultsModel.QITestResult("TD_8_4_44 : Measure T_nextping", 2);
                QiDataResultsModel.QITestResult Verify_shutdown = new QiDataResultsModel.QITestResult("TD_8_4_44 : Measure Shutdown time", 3);
                // In the TPR app modes the same three checks are relabelled as TD_8_4_45; their
                // order numbers stay 1 to 3.
                if (QIHelper.QIAppmode == QIAppMode.TPR || QIHelper.QIAppmode == QIAppMode.TPR_MPP)
                {
                    Verify_EPT = new QiDataResultsModel.QITestResult("TD_8_4_45 : Verify EPT/an packet", 1);
                    Verify_Tnextping = new QiDataResultsModel.QITestResult("TD_8_4_45 : Measure T_nextping", 2);
                    Verify_shutdown = new QiDataResultsModel.QITestResult("TD_8_4_45 : Measure Shutdown time", 3);
                }

                double time = 0;
                // Looks for a power transfer phase containing an End_Power_Transfer message; when
                // none is found, only a UT EPT result is reported.
                QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);
                if (phaseControl != null)
                {
                    // When the phase holds several EPT messages, the last one is graded, and its
                    // stop time anchors the T_nextping measurement.
                    var eptmessage = phaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer).Last();
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_EPT, eptmessage.GlobalPktIndex, eptmessage.dStartTime, eptmessage.dStartTime);
                    if (eptmessage != null)
                    {
                        QIMsgElement _EPTReason = ObjComm.objhelper.GetQIdecodedElement(eptmessage.iMsgElements, MsgDecodedEnum.EPT_Reason);
                        // Only reason code 0x0A passes; any other code gives UT rather than FAIL.
                        if (_EPTReason.ParamValue == 0x0A)
                        {
                            Verify_EPT.UpdateTestResult(TestResult.PASS);
                            Verify_EPT.UpdateTestDesc("Tester sent EPT/an data packet at " + StaticHelpers.FormatTime(eptmessage.dStartTime, Units.MilliSeconds));
                        }
                        else
                        {
                            Verify_EPT.UpdateTestResult(TestResult.UT);
                            Verify_EPT.UpdateTestDesc("Tester unable to send EPT/an data packet");

                        }
                        qITest.AddTest(Verify_EPT, true);

                        // The shutdown phase is searched from the EPT phase's index onward, so it
                        // is one that comes after the graded EPT.
                        QIPhaseControl shutphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Shutdown, phaseControl.index, 0, 0);
                        if (shutphase != null)
                        {
                            // Find returns null when no message of this type is in the shutdown
                            // phase; no self-test command is then searched for.
                            var modulationdetectmessages = shutphase.qIMsgs.Find(x => (int)x.msgType == 0x0FE2);
                            // Walks back from the modulationdetectmessages entry to the nearest
                            // earlier TXSelfTestCmd command, and the shutdown time is measured
                            // from that command's start.
                            var prevmsg = modulationdetectmessages == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.TXSelfTestCmd, MsgCategory.Command, 0, modulationdetectmessages.iMsgInd);
                            // With no modulationdetectmessages entry this is 0, but prevmsg is
                            // then null as well, so the check below fails anyway.
                            double cfgStarttime = modulationdetectmessages?.dStartTime ?? 0;
                            // When no earlier self-test command exists, this stays null and the
                            // shutdown check fails, as there is no start to measure from.
                            double? assrtenStarttime = prevmsg?.dStartTime;

                            //"--->Verify Tx detaches from the coil within 60sec "
                            if (assrtenStarttime == null || cfgStarttime - assrtenStarttime > 60)
                            {
                                Verify_shutdown.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                Verify_shutdown.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                Verify_shutdown.UpdateTestResult(TestResult.PASS);
                                Verify_shutdown.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }
                            // Links the result to the self-test command only when one was found.
                            if (prevmsg != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_shutdown, prevmsg.GlobalPktIndex, prevmsg.dStartTime, prevmsg.dStartTime);

                            qITest.AddTest(Verify_shutdown, true);
                        }
                        else
                        {
                            Verify_shutdown.UpdateTestResult(TestResult.FAIL);
                            Verify_shutdown.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(Verify_shutdown, true);
                        }
                        //"---> Verify if TX initiates a digital ping between 60ms and 4s after TPT sends the EPT/an power sequence"
                        var qIMsg = shutphase != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, shutphase.qIMsgs.First().dStopTime) : null;
                        if (qIMsg != null)
                        {
                            // Measured from the EPT's stop time, not its start; for example, a
                            // ping starting at 5.2 after an EPT stopping at 5.1 gives 0.1, which
                            // is at least 0.060, so PASS.
                            time = qIMsg.dStartTime - eptmessage.dStopTime;
                            if (time >= 0.060)
                                Verify_Tnextping.UpdateTestResult(TestResult.PASS);
                            else
                                Verify_Tnextping.UpdateTestResult(TestResult.FAIL);
                            Verify_Tnextping.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(time, Units.MilliSeconds) + ", Limit : >=60ms");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_Tnextping, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStartTime);
                        }
                        else
                        {
                            if (shutphase != null)
                            {

                                double lasttimestamp = -1;
                                // With no next ping found, the end of the capture is estimated
                                // from the last rectifier data sample, whose raw TimeStamp is
                                // divided by 1e8 so that it can be compared with message times.
                                double currenttimestamp = (double)(FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 1e8d);
                                var TsAssertion = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.TerminationAssertion);
                                if (TsAssertion != null)
                                {
                                    // Reduces to the assertion start minus the EPT stop time; for
                                    // example, current 12.0, assertion 5.0 and EPT stop 4.9 give
                                    // 12.0 - 7.0 - 4.9 = 0.1, so PASS.
                                    lasttimestamp = currenttimestamp - (currenttimestamp - TsAssertion.dStartTime) - eptmessage.dStopTime;
                                }
                                else
                                {
                                    // With no termination assertion, the whole span from the EPT
                                    // stop to the end of the capture counts as time without a next
                                    // ping.
                                    lasttimestamp = currenttimestamp - eptmessage.dStopTime;
                                }

                                if (lasttimestamp >= 0.060)
                                {
                                    Verify_Tnextping.UpdateTestResult(TestResult.PASS);
                                    Verify_Tnextping.UpdateTestDesc("T_nextping is > 60ms");

                                }
                                else
                                {
                                    // A span shorter than 0.060 is reported as UT rather than
                                    // FAIL, because no ping was seen to measure.
                                    Verify_Tnextping.UpdateTestResult(TestResult.UT);
                                    Verify_Tnextping.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");

                                }

                                ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_Tnextping, eptmessage.GlobalPktIndex, eptmessage.dStartTime, eptmessage.dStartTime);
                            }
                            else
                            {
                                Verify_Tnextping.UpdateTestResult(TestResult.FAIL);
                                Verify_Tnextping.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }
                        qITest.AddTest(Verify_Tnextping, true);
                    }
                    else
                    {
                        Verify_EPT.UpdateTestResult(TestResult.UT);
                        Verify_EPT.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(Verify_EPT, true);
                    }
                }
                else
                {
                    Verify_EPT.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    Verify_EPT.UpdateTestResult(TestResult.UT);
                    qITest.AddTest(Verify_EPT, true);
                }
            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, testCase.TestId + " --> ValidateTest()" + e); }
            return status;
        }
        /// <summary>
        /// Describes the single message the wait loop expects, namely one End_Power_Transfer,
        /// together with the texts shown while it is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatus = new List<StatusMessageElement>();
            StatusMessageElement qiMsg = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.NONE);
            qiMsg.strReceivedExpData = "Tester sent EPT/an data packet.";
            qiMsg.strNotreceivedExpData = "Tester yet to send EPT/an data packet, please adjust the coil!";
            lstStatus.Add(qiMsg);
            return new StatusMessage(lstStatus, 1);
        }
        #endregion
    }
}
