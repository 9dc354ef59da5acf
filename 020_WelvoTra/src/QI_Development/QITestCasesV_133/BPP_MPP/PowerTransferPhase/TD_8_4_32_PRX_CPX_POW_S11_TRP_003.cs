/*
 * Runs a power-transfer test and grades the receiver's packet timing after its last RP/2 packet
 * (type 0xFC31 with SOURCE_MODE 2). ExecuteTestcase stores a capture in qIvalidationhelpers, and
 * ValidateTest grades the first capture through ValidateSubtest. ValidateSubtest finds the last
 * RP/2 and every RP/0 or RP/4 that starts after it. VerifyRPPacketsTimings then requires 20 such
 * packets and passes up to 21 packets to VerifyTreceivedimings. That method passes the timing
 * subtest when at least 95% of the consecutive gaps fall below 2050 after scaling by 1000.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest is called, because both methods
    /// read it without a null check.
    /// </summary>
    public class TD_8_4_32_PRX_CPX_POW_S11_TRP_003 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected run appends one capture here, and ValidateTest grades only the entry at
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        public TD_8_4_32_PRX_CPX_POW_S11_TRP_003()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

            //Informational message to validation of PTPhase 
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool resultVal = false;
            // Start_Service and Stop_Service bracket the run even when the test is not selected.
            // An unselected run stores no capture, so ValidateTest later reports ATS_Failed.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Uses the same call shape as the TRP_002 test, but with 33 and
                // CoilType.TPT_TRP_003.
                ObjComm.startTestCase_V201(SectionID_V201.SECTION_COMMUN_INTERFACE,
                        33, 1, CoilType.TPT_TRP_003);

                //Collecting required messages after PTPhase start
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages gathered during the wait become the capture whose qIMsgs list
                // ValidateSubtest searches.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.N_A, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return resultVal;
        }

        public bool ValidateTest()
        {
            bool resultVal = false;
            try
            {
                // An empty list means no capture was stored, so the test is marked ATS_Failed with
                // a rerun hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    // ValidateSubtest adds its subtests to TestResultObject before the overall
                    // result is set from its current value on the next line.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.ATS_Failed);
                    testCase.TestResultObject.UpdateTestDesc
                ("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and then swallowed, so the result
                // object keeps the state it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return resultVal;
        }
        //**************************************************/
        //This method is used to validate the subtestcase.
        //**************************************************/  
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var status = false;
            // itest1 checks the packet count and itest2 checks the intervals. On the two failure
            // branches below, only itest1 is added.
            var itest1 = new QITestResult("TD_8_4_32 : Verify the 20 RP0 or RP4 data packets", 0);
            var itest2 = new QITestResult("TD_8_4_32 : Verify the time interval treceived is less than 2050 ms", 1);
            try
            {
                // The limits are: gaps strictly below 2050 after scaling, 20 packets, and a 95%
                // pass share. ReqFailPercent only feeds the failure text.
                int ReqtimeInterval = 2050;
                int ReqRPCount = 20;
                int ReqPassPercent = 95;
                int ReqFailPercent = 5;

                // Searches the whole qIMsgs list with no paired-window filtering, so the last RP/2
                // in the entire capture becomes the anchor.
                QIMsg RP2Last = QiPktData.qIMsgs.FindLast(x => (int)x.msgType == 0xFC31 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SOURCE_MODE)?.DecodedVal == 2);
                if (RP2Last != null)
                {
                    // Collects every RP/0 or RP/4 that starts after the anchor, in capture order.
                    // The ?. operator makes packets without SOURCE_MODE not match.
                    List<QIMsg> RP0RP4Pkts = QiPktData.qIMsgs.FindAll(x => (((int)x.msgType == 0xFC31 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SOURCE_MODE)?.DecodedVal == 0) || ((int)x.msgType == 0xFC31 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SOURCE_MODE)?.DecodedVal == 4)) && x.dStartTime > RP2Last.dStartTime);
                    if (RP0RP4Pkts?.Count > 0)
                    {
                        // VerifyRPPacketsTimings adds itest1 itself, and itest2 is added here
                        // after that method returns.
                        VerifyRPPacketsTimings(RP2Last, RP0RP4Pkts, ReqRPCount, ReqtimeInterval, ReqPassPercent, ReqFailPercent, itest1, itest2, testobj);
                        testobj.AddTest(itest2);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.ATS_Failed);
                        itest1.UpdateTestDesc("TPT didn't logged any RP0 or RP4 packets");
                        testobj.AddTest(itest1);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.ATS_Failed);
                    itest1.UpdateTestDesc("TPT didn't logged RP2 packet");
                    testobj.AddTest(itest1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));

            }
            return status;
        }
        private void VerifyRPPacketsTimings(QIMsg RP2Last, List<QIMsg> RP0RP4Pkts, int RequiredRPCount, int ReqTimeInterval, int ReqPassPercent, int ReqFailPercent, QITestResult itest1, QITestResult itest2, QITestResult testobj)
        {
            try
            {
                var RequiredRPPkts = new List<QIMsg>();
                // The RP/2 anchor leads the list, so the first interval runs from it to the first
                // RP/0 or RP/4.
                RequiredRPPkts.Add(RP2Last);
                //TPT logged 20 RP0 or RP4 data packets following the RP2 data packet
                if (RP0RP4Pkts?.Count >= RequiredRPCount)
                {
                    // Only the first 20 packets after the anchor are timed, giving 21 packets and
                    // 20 intervals. A capture with 30 such packets still yields 20 intervals.
                    RequiredRPPkts.AddRange(RP0RP4Pkts.Take(RequiredRPCount).ToList());
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, RP0RP4Pkts.First(),
                       "TPT logged 20 RP0 or RP4 data packets");
                }
                else
                {
                    // Fewer than 20 packets fails the count, but all packets found are still
                    // timed. For example, 12 packets plus the anchor give 12 intervals.
                    RequiredRPPkts.AddRange(RP0RP4Pkts);
                    itest1.UpdateTestResult(TestResult.ATS_Failed);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, RP0RP4Pkts.First(),
                       string.Format("TPT logged {0} RP0 or RP4 data packets", RP0RP4Pkts.Count));
                }

                // At least two packets are needed to form one interval.
                if (RequiredRPPkts.Count >= 2)
                {
                    VerifyTreceivedimings(RequiredRPPkts, ReqTimeInterval, ReqPassPercent, ReqFailPercent, itest2);

                }
                else
                {
                    itest1.UpdateTestResult(TestResult.ATS_Failed);
                    itest1.UpdateTestDesc("Insufficient Packets to measure tinterval");
                }
                // itest1 is added only after any update in the branch above, so the result carries
                // its final state.
                testobj.AddTest(itest1);

            }
            catch (Exception ex)
            {
                // Unlike the other handlers in this class, this one logs at Info level using the
                // class and method name.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        private void VerifyTreceivedimings(List<QIMsg> RequiredRPPkts, int ReqTimeInterval, int ReqPassPercent, int ReqFailPercent, QITestResult itest2)
        {
            try
            {
                var TreceivedIntervallst = new List<double>();
                double Treceived = 0.0;
                double first = 0;
                double second = 0;
                double percentage;
                double minDelta = 0;
                double maxDelta = 0;
                List<QIMsg> minMSgPair = new List<QIMsg>();
                List<QIMsg> maxMSgPair = new List<QIMsg>();
                // A list of n packets yields n-1 intervals, each one measured between neighbouring
                // packets.
                for (int index = 0; index < RequiredRPPkts.Count - 1; index++)
                {
                    if (index == 0)
                    {
                        // The first interval runs from the anchor's stop to the next packet's
                        // start. For example, a stop at 10.00 and a start at 10.30 give 0.30.
                        Treceived = RequiredRPPkts[index + 1].dStartTime - RequiredRPPkts[index].dStopTime;
                        TreceivedIntervallst.Add(Treceived);

                        // Seeding from the first interval records that pair as both the minimum
                        // and the maximum. Because the checks use <= and >=, a later pair with an
                        // equal interval replaces it.
                        minDelta = TreceivedIntervallst.First();
                        maxDelta = TreceivedIntervallst.First();
                        if (Treceived <= minDelta)
                        {
                            minDelta = Math.Min(minDelta, Treceived);
                            minMSgPair = new List<QIMsg>() { RequiredRPPkts[index], RequiredRPPkts[index + 1] };
                        }
                        if (Treceived >= maxDelta)
                        {
                            maxDelta = Math.Max(maxDelta, Treceived);
                            maxMSgPair = new List<QIMsg>() { RequiredRPPkts[index], RequiredRPPkts[index + 1] };
                        }
                    }
                    else
                    {
                        // Later intervals run from start to start between consecutive packets.
                        Treceived = RequiredRPPkts[index + 1].dStartTime - RequiredRPPkts[index].dStartTime;
                        TreceivedIntervallst.Add(Treceived);
                        if (Treceived <= minDelta)
                        {
                            minDelta = Math.Min(minDelta, Treceived);
                            minMSgPair = new List<QIMsg>() { RequiredRPPkts[index], RequiredRPPkts[index + 1] };
                        }
                        if (Treceived >= maxDelta)
                        {
                            maxDelta = Math.Max(maxDelta, Treceived);
                            maxMSgPair = new List<QIMsg>() { RequiredRPPkts[index], RequiredRPPkts[index + 1] };
                        }
                    }

                    // A scaled value below 2050 counts toward first. A scaled value of exactly
                    // 2050 or more counts toward second.
                    if ((Treceived * 1000) < ReqTimeInterval)
                    {
                        first++;
                    }
                    else
                    {
                        second++;
                    }
                }
                // percentage holds the total number of intervals, so passPercentage and
                // failPercentage add up to 100.
                percentage = first + second;
                var passPercentage = (first / percentage) * 100;
                var failPercentage = (second / percentage) * 100;
                // Nineteen of 20 intervals within the limit give 95 and pass. Eighteen of 20 give
                // 90 and fail.
                if (passPercentage >= ReqPassPercent)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    // The mapping spans from the anchor's start to the stop of the last timed
                    // packet.
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest2, RequiredRPPkts.Last().GlobalPktIndex, RequiredRPPkts.First().dStartTime,
                            RequiredRPPkts.Last().dStopTime, string.Format("{0}% of the measured time intervals satisfy treceived ≤ 2050 ms ", ReqPassPercent));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest2, RequiredRPPkts.Last().GlobalPktIndex, RequiredRPPkts.First().dStartTime,
                           RequiredRPPkts.Last().dStopTime, string.Format("{0}% of the measured time intervals not satisfy treceived ≤ 2050 ms ", ReqFailPercent));
                }

                // Passes every interval, the pass percentage and the minimum and maximum pairs on
                // for the report.
                ObjComm.objhelper.Treceived_MinMax(itest2, TreceivedIntervallst, passPercentage, minMSgPair, maxMSgPair);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Builds the status criterion that waitforvalidMsgs receives: an empty element list with
        /// the value 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> element = new List<StatusMessageElement>();

            StatusMessage state = new StatusMessage(element, 2);
            return state;
        }
    }
}
