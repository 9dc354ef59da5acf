/*
 * Checks that the receiver answers ATN response patterns with DSRP packets in time during power
 * transfer, for the MPP_S11 coil. ExecuteTestcase calls startTestCase_V201 with COMPLIANCE_TR, 13,
 * 1, waits for messages and stores the capture. ValidateTest passes the first stored capture to
 * ValidateSubtest. ValidateSubtest takes the power phase messages, has
 * objhelper.FilterRP0ResponsePattern pick the response patterns and keeps up to 40. It then times
 * each ATN to the first DSRP in its window and fails the timing when more than 5% of intervals
 * exceed 500 ms. ExecuteTestcase must run before ValidateTest, since the capture list starts
 * empty.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Reflection;
using ElteNor;
using WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase;
using System.Linq;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// /// <summary>
    /// TD_8_4_8: Verify 40 ATN response for RP/0
    /// </summary>
    /// </summary>
    public class TD_8_4_8_PRX_CPX_POW_S11_DSR_001 : iTestCase
    {
        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest runs, since both read TestId and
        /// TestResultObject through it.
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one capture per ExecuteTestcase run; ValidateTest reads only index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_8_PRX_CPX_POW_S11_DSR_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a flag on an object shared through ModuleHelperTPT, so it stays on for any code
            // that reads that shared object after construction.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool bRetValue = false;
            ObjComm.Start_Service(testCase.TestId);

            #region Running Baseline
            // A deselected test case captures nothing, which leaves the list empty so ValidateTest
            // reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.COMPLIANCE_TR, 13, 1, CoilType.MPP_S11);
                // The status list from AddStatusMsgs is empty here, so no packet types are named
                // for the wait.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            #endregion

            ObjComm.Stop_Service(testCase.TestId);
            return bRetValue;
        }

        /// <summary>
        /// Perform the validation logic for the current testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool RetValue = false;
            try
            {
                // An empty list means nothing was captured, so the whole test case is marked
                // Error.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return RetValue;
        }

        /// <summary>
        /// Perform df validation logic on the captured valid messages received from the PPP/UUT
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="qiPktData"></param>
        /// 
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
        {
            // Record 1 grades how many response patterns were found and record 2 grades the tATN
            // timing; P_1_Obj is also handed to FilterRP0ResponsePattern with the messages.
            QITestResult P_1_Obj = new QITestResult($"TD_8_4_8 : Verify 40 ATN response for RP/0", 1);
            QITestResult SubTest_3_Obj = new QITestResult($"TD_8_4_8 : Measure tatn", 2);

            try
            {
                // Count DSRP replies at or under 500 ms and over 500 ms; together they are the
                // intervals actually measured.
                int countofSatisfiedTimes = 0;
                int countofunSatisfiedTimes = 0;

                // A null return means no power phase was found and leads to the Error branch at
                // the end.
                QIPhaseControl powerPhaseMsgs = ObjComm.objhelper.GetMaxPhaseMsgs(qiPktData, Phase_Type.POWER, MsgType.AllMsgType, false);
                if (powerPhaseMsgs != null)
                {

                    #region TD_8_4_8 : Verify 40 ATN response for RP/0
                    List<QIMsg> AllATNrespones = new List<QIMsg>();

                    // Only power phase messages are searched for RP/0 response patterns.
                    List<QIMsg> responsePatternsList = ObjComm.objhelper.FilterRP0ResponsePattern(powerPhaseMsgs.qIMsgs, P_1_Obj);

                    // With 40 or more patterns the result is PASS and only the first 40 are timed;
                    // with fewer it is Error and all are timed. Example: 52 found gives 40 timed,
                    // while 27 found gives Error with 27 timed.
                    if (responsePatternsList.Count >= 40)
                    {
                        P_1_Obj.UpdateTestResult(TestResult.PASS);
                        AllATNrespones = responsePatternsList.Take(40).ToList();
                        ObjComm.objhelper.UpdateTestResultswithMapping(P_1_Obj,
                            AllATNrespones.First().GlobalPktIndex, AllATNrespones.First().dStartTime, AllATNrespones.First().dStopTime, "TPT transmitted 40 ATN response patterns");
                    }
                    else
                    {
                        P_1_Obj.UpdateTestResult(TestResult.Error);
                        AllATNrespones = responsePatternsList;
                        // With no patterns there is no packet to map, so only the description is
                        // set.
                        if (AllATNrespones.Count > 0)
                            ObjComm.objhelper.UpdateTestResultswithMapping(P_1_Obj,
                                AllATNrespones.First().GlobalPktIndex, AllATNrespones.First().dStartTime, AllATNrespones.First().dStopTime, $"TPT transmitted {AllATNrespones.Count} ATN resposne packets");
                        else
                            P_1_Obj.UpdateTestDesc($"TPT transmitted {AllATNrespones.Count} ATN resposne packets");
                    }
                    testobj.AddTest(P_1_Obj);
                    #endregion

                    #region Measuring tATN

                    double tatnpreviousValue = -1.0;
                    bool bATN_NotvalidFound = false;
                    // Timing needs at least two patterns; with 0 or 1 the tATN result is Error.
                    if (AllATNrespones.Count > 1)
                    {
                        for (int i = 0; i < AllATNrespones.Count; i++)
                        {
                            double endMsgStartTime = 0;
                            // Each ATN's window ends at the next ATN's start. The last ATN has no
                            // successor, so its window ends at the first Signal_Strength packet
                            // after it, or else at the start of the last power phase message.
                            if (i == (AllATNrespones.Count - 1))
                            {
                                //last ATN has been seen
                                //check for next end session
                                QIMsg packets1 = powerPhaseMsgs.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Signal_Strength && x.dStartTime > AllATNrespones.Last().dStartTime);
                                if (packets1 != null)
                                    endMsgStartTime = packets1.dStartTime;
                                else
                                    endMsgStartTime = powerPhaseMsgs.qIMsgs.Last().dStartTime;
                            }
                            else
                                endMsgStartTime = AllATNrespones[i + 1].dStartTime;
                            // The DSRP is searched in the whole capture, not only the power phase
                            // list; it must start after the ATN stops and stop before the window
                            // end, and the first match is used.
                            QIMsg Newpacket1 = qiPktData.qIMsgs.Find(x => x.msgType == MsgType.DSRP &&
                                                                        x.dStartTime > AllATNrespones[i].dStopTime &&
                                                                        x.dStopTime < endMsgStartTime);

                            if (Newpacket1 != null)
                            {
                                // tATN in milliseconds from ATN stop to DSRP start. Example: an
                                // ATN stopping at 12.300 s and a DSRP starting at 12.650 s give
                                // 350 ms, counted satisfied; a start at 12.900 s gives 600 ms,
                                // counted unsatisfied.
                                tatnpreviousValue = (Newpacket1.dStartTime - AllATNrespones[i].dStopTime) * 1000;
                                if (tatnpreviousValue <= 500) //in milli seconds
                                {
                                    countofSatisfiedTimes += 1;
                                }
                                else if (tatnpreviousValue > 500) //in milli seconds
                                {
                                    countofunSatisfiedTimes += 1;
                                }
                            }
                            else
                            {
                                // A window with no DSRP fails the whole subtest at once and ends
                                // the loop, so the remaining ATNs are not timed.
                                bATN_NotvalidFound = true;
                                SubTest_3_Obj.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(SubTest_3_Obj, AllATNrespones[i],
                                     "PRx failed to send DSR packet after ATN message, tdsr = -1ms");

                                break;
                            }
                        }

                        // Percentages are taken over the measured intervals. When no DSRP is
                        // missing, each timed pattern yields one interval, so the total equals the
                        // pattern count and is above zero; when the loop ended early the
                        // percentages are not used.
                        int totalPackets = countofSatisfiedTimes + countofunSatisfiedTimes;
                        double rightpercent = ((double)countofSatisfiedTimes / totalPackets) * 100;
                        double failstpercent = ((double)countofunSatisfiedTimes / totalPackets) * 100;
                        if (bATN_NotvalidFound == false)
                        {
                            //compute the measured percent
                            ObjComm.objhelper.UpdateTestResultswithMapping(SubTest_3_Obj,
                               AllATNrespones.Last().GlobalPktIndex, AllATNrespones.First().dStartTime, AllATNrespones.Last().dStartTime,
                               $"Pass percentage: {rightpercent}%");
                            // More than 5% late intervals fails the test. Example: 40 intervals
                            // with 2 over 500 ms is exactly 5% and passes, while 3 over is 7.5%
                            // and fails.
                            if (failstpercent > 5)
                            {
                                SubTest_3_Obj.UpdateTestResult(TestResult.FAIL);
                                SubTest_3_Obj.UpdateTestDesc($"More than 5% of the measured time intervals satisfy tatn > 500ms");
                            }
                            else
                            {
                                SubTest_3_Obj.UpdateTestResult(TestResult.PASS);
                                SubTest_3_Obj.UpdateTestDesc($"Measured time intervals satisfy 0 < tatn ≤ 500 ms");
                            }
                        }
                        testobj.AddTest(SubTest_3_Obj);
                    }
                    else
                    {
                        // Too few patterns to time any interval, so tATN is Error rather than
                        // FAIL.
                        SubTest_3_Obj.UpdateTestResult(TestResult.Error);
                        SubTest_3_Obj.UpdateTestDesc("TPT failed to transmit ATN response pattern");
                        testobj.AddTest(SubTest_3_Obj);
                    }
                    #endregion
                }
                else
                {
                    // Only P_1_Obj is added on this path, and the tATN record is not recorded.
                    P_1_Obj.UpdateTestResult(TestResult.Error);
                    P_1_Obj.UpdateTestDesc($"Tester failed to enter power transfer, verify the setup and rerun");
                    testobj.AddTest(P_1_Obj);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }

        public StatusMessage AddStatusMsgs()
        {
            // An empty status list, unlike the CHS test, which names Control_Error and
            // Charge_Status.
            List<StatusMessageElement> slist = new List<StatusMessageElement>();
            return new StatusMessage(slist, 1);
        }

    }
}
