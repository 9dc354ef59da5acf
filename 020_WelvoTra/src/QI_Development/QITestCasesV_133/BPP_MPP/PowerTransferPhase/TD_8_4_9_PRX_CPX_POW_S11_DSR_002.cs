/*
 * Measures tdsr across RP/0 ATN response patterns for the MPP_S11 coil. The interval runs from the
 * reply that GetQImessageResponse finds for a DSRP packet with DSRP_ID 0x33 until the next DSRP.
 * ExecuteTestcase calls startTestCase_V201 with COMPLIANCE_TR, 14, 1 and stores the capture, and
 * ValidateTest hands the first stored capture to ValidateSubtest. ValidateSubtest searches the
 * whole capture for response patterns, keeps up to 40 and splits the capture into one window per
 * pattern by message index. It times one interval per window. An out-of-range interval or a
 * missing next DSRP fails the subtest; otherwise in-range intervals must reach 95% of all windows.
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
    /// TD_8_4_9: Verify 40 ATN response for RP/0
    /// </summary>
    /// </summary>
    public class TD_8_4_9_PRX_CPX_POW_S11_DSR_002 : iTestCase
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
        public TD_8_4_9_PRX_CPX_POW_S11_DSR_002()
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
                ObjComm.startTestCase_V201(SectionID_V201.COMPLIANCE_TR,14 , 1, CoilType.MPP_S11);
                // The status list from AddStatusMsgs is empty, so no packet types are named for
                // the wait.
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
        /// <param name="QiPktData"></param>
        /// 
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Record 1 grades how many response patterns were found and record 2 grades tdsr; with
            // no patterns only record 1 is added.
            QITestResult P_1_Obj = new QITestResult($"TD_8_4_9: Verify 40 ATN response for RP/0", 1);
            QITestResult SubTest_3_Obj = new QITestResult($"TD_8_4_9: Verify tdsr", 2);

            try
            {
                #region Extraction of 40 ATN responses
                // Counts windows whose tdsr falls in (0, 1000] ms; windows that end in Error add
                // nothing here but still count in the denominator.
                int countofSatisfiedTimes = 0;

                // The full capture is searched here, not a power phase subset, and P_1_Obj is
                // handed over with it.
                List<QIMsg> ResponsePatternsList = ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, P_1_Obj);

                //To check 40 Response packets
                int countofframesToCheck = 40;
                // With no patterns, P_1_Obj is added without a result being set on it in this
                // method, and tdsr is not recorded.
                if (ResponsePatternsList.Count > 0)
                {
                    // Example: 46 patterns give PASS and 40 windows; 31 give Error and 31 windows.
                    if (ResponsePatternsList.Count >= countofframesToCheck)
                    {
                        ResponsePatternsList = ResponsePatternsList.Take(countofframesToCheck).ToList();
                        P_1_Obj.UpdateTestResult(TestResult.PASS);
                        P_1_Obj.UpdateTestDesc($"TPT transmitted {countofframesToCheck} ATN Responses for RP/0");
                    }
                    else
                    {
                        P_1_Obj.UpdateTestResult(TestResult.Error);
                        P_1_Obj.UpdateTestDesc($"TPT transmitted only {ResponsePatternsList.Count} ATN Responses for RP/0");
                    }
                    // The mapping spans from the first pattern's start to the last kept pattern's
                    // start.
                    ObjComm.objhelper.UpdateTestResultswithMapping(P_1_Obj,
                                                                       ResponsePatternsList.Last().GlobalPktIndex,
                                                                       ResponsePatternsList.First().dStartTime,
                                                                       ResponsePatternsList.Last().dStartTime);
                    testobj.AddTest(P_1_Obj);
                    #endregion

                    #region Measuring tdsr
                    double tdsrpreviousValue = -1.00;
                    for (int i = 0; i < ResponsePatternsList.Count; i++)
                    {
                        int lastMsgInd = 0;
                        // Each window runs from this pattern's iMsgInd to the next pattern's, both
                        // inclusive, so the next pattern itself falls inside; the last window runs
                        // to the end of the capture.
                        if (i == ResponsePatternsList.Count - 1)
                            lastMsgInd = QiPktData.qIMsgs.Last().iMsgInd;
                        else
                            lastMsgInd = ResponsePatternsList[i + 1].iMsgInd;


                        List<QIMsg> packetsBtwnResponsePattern = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= ResponsePatternsList[i].iMsgInd && x.iMsgInd <= lastMsgInd);
                        
                        if (packetsBtwnResponsePattern?.Count > 0)
                        {
                            // Takes the first DSRP in the window whose decoded DSRP_ID element
                            // equals 0x33; the null-conditional makes a packet without that
                            // element not match.
                            QIMsg PTXid_DataPkt = packetsBtwnResponsePattern.Find(x => x.msgType == MsgType.DSRP &&
                                AppFrameWork.ExtensionMethods.GetMsgElement(x.iMsgElements, MsgDecodedEnum.DSRP_ID)?.ParamValue == 0x33);

                            if (PTXid_DataPkt != null)
                            {
                                // The reply is looked up in the full capture with PTA decoding; a
                                // null result marks this window Error and the loop goes on.
                                QIMsg PTx_RespondWithPkt = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, PTXid_DataPkt, MsgDecodedEnum.PTA);
                                if (PTx_RespondWithPkt != null)
                                {
                                    // The next DSRP in the window that starts after the reply
                                    // stops ends the interval.
                                    QIMsg nextDSRPollPkt = packetsBtwnResponsePattern.Find(x => x.msgType == MsgType.DSRP && x.dStartTime > PTx_RespondWithPkt.dStopTime);
                                    if (nextDSRPollPkt != null)
                                    {
                                        double before = PTx_RespondWithPkt.dStopTime;
                                        double after = nextDSRPollPkt.dStartTime;
                                        // Example: a reply stopping at 5.200 s and a next DSRP
                                        // starting at 5.900 s give 700 ms, which is counted; a
                                        // start at 6.400 s gives 1200 ms, which sets FAIL and maps
                                        // that span, but the loop continues.
                                        double tdsrpackets = ((double)(after - before)) * 1000;
                                        if (tdsrpackets > 0 && tdsrpackets <= 1000)
                                        {
                                            countofSatisfiedTimes++;

                                        }
                                        else
                                        {
                                            SubTest_3_Obj.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(SubTest_3_Obj, PTx_RespondWithPkt.GlobalPktIndex, before, after, "Measured tdsr is " + StaticHelpers.FormatTime(tdsrpackets, Units.MilliSeconds) + " " + $"at [ {before}s ~ {after}s ]");
                                        }
                                    }
                                    else
                                    {
                                        // No later DSRP in the window sets FAIL and ends the loop,
                                        // so the remaining windows are skipped.
                                        SubTest_3_Obj.UpdateTestResult(TestResult.FAIL);
                                        SubTest_3_Obj.UpdateTestDesc($"PRx failed to send DSR packet before the start of next ATN at {PTx_RespondWithPkt.dStartTime}s, " +
                                            $"tdsr = -1ms");
                                        ObjComm.objhelper.UpdateTestResultswithMapping(SubTest_3_Obj, PTx_RespondWithPkt);
                                        break;
                                    }
                                }
                                else
                                {
                                    SubTest_3_Obj.UpdateTestResult(TestResult.Error);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(SubTest_3_Obj, PTXid_DataPkt,
                                        $"TPT failed to transmit response as PTx ID data packet for DSR/poll at {PTXid_DataPkt.dStartTime}s");
                                }
                            }
                            else
                            {
                                // No DSRP with that DSRP_ID in the window marks it Error, and the
                                // loop continues with the next window.
                                SubTest_3_Obj.UpdateTestResult(TestResult.Error);
                                ObjComm.objhelper.UpdateTestResultswithMapping(SubTest_3_Obj, packetsBtwnResponsePattern.Last().GlobalPktIndex,
                                                                       packetsBtwnResponsePattern.First().dStartTime,
                                                                       packetsBtwnResponsePattern.Last().dStartTime, "TPT failed to log DSR/poll data packet");
                            }
                        }
                        else
                        {
                            SubTest_3_Obj.UpdateTestResult(TestResult.Error);
                            ObjComm.objhelper.UpdateTestResultswithMapping(SubTest_3_Obj, packetsBtwnResponsePattern.Last().GlobalPktIndex,
                                                                       packetsBtwnResponsePattern.First().dStartTime,
                                                                       packetsBtwnResponsePattern.Last().dStartTime, $"PRx failed to send data packets " +
                                                                       $"between ATN[{StaticHelpers.FormatTime(packetsBtwnResponsePattern.First().dStartTime, Units.SECONDS)}] " +
                                                                       $"to next ATN[{StaticHelpers.FormatTime(packetsBtwnResponsePattern.Last().dStartTime, Units.SECONDS)}]");
                        }
                    }
                    // Any FAIL skips grading. Each out-of-range interval already set FAIL, so this
                    // runs only when every measured interval was in range, and the percentage
                    // drops below 100 only through windows that ended in Error; a PASS here
                    // replaces an earlier Error.
                    if (SubTest_3_Obj.TestResult != TestResult.FAIL)
                    {
                        if (ResponsePatternsList.Count > 0)
                        {
                            double rightpercent = ((double)countofSatisfiedTimes / ResponsePatternsList.Count) * 100;
                            ObjComm.objhelper.UpdateTestResultswithMapping(SubTest_3_Obj,
                               ResponsePatternsList.Last().GlobalPktIndex, ResponsePatternsList.First().dStartTime,
                               ResponsePatternsList.Last().dStartTime, $"Pass percentage: {rightpercent}%");
                            // The threshold is 95%: 40 windows with 38 counted is 95% and passes,
                            // while 37 is 92.5% and fails.
                            if (rightpercent >= 95)
                            {
                                SubTest_3_Obj.UpdateTestResult(TestResult.PASS);
                                SubTest_3_Obj.UpdateTestDesc($"Measured time intervals satisfy the condition 0 < tdsr ≤ 1000 ms.");
                            }
                            else
                            {
                                SubTest_3_Obj.UpdateTestResult(TestResult.FAIL);
                                SubTest_3_Obj.UpdateTestDesc($"More than 5% of the measured time intervals satisfy tdsr > 1000 ms or tdsr = –1 ms");
                            }
                        }
                    }
                    testobj.AddTest(SubTest_3_Obj);
                }
                else
                {
                    testobj.AddTest(P_1_Obj);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level through GetCurrentClassMethodName, and
                // results already added to testobj stay there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> slist = new List<StatusMessageElement>();
            // An empty status list, as in the tATN test.
            return new StatusMessage(slist, 1);
        }

    }
}
