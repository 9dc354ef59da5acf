/*
 * Checks that a power receiver keeps sending Extended Control Error (XCE) packets no more than
 * 1000 ms apart in the 360 kHz power transfer phase. ExecuteTestcase captures messages and stores
 * one QIvalidationhelper, which ValidateTest passes to ValidateSub. ValidateSub checks the 128 kHz
 * and 360 kHz assertions and asks for 100 XCE packets up to the stop index. It then measures the
 * start-to-start gap between consecutive XCE packets. The case passes when no more than 5% of
 * those gaps exceed 1000 ms, and a finally block merges both sub-results into the case result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test
{
    /// <summary>
    /// Test case for the PRx XCE packet interval in power transfer phase
    /// </summary>
    public class TD_1_10_3_2_MPP_PRX_CPX_POW_XCEP_INTERVAL : iTestCase
    {
        #region - iTestCase Declaration -
        #region "Properties "
        /// <summary>
        /// Tester communication object from GetTesterCommCfgObject; all service and helper calls go
        /// through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Backing field for testCase; ValidateSub writes its no-packets result through it
        /// directly.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Captures stored by ExecuteTestcase; only the first is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion "properties"

        #endregion

        #region - Constructor -

        /// <summary>
        /// Out result of VerifyPktCntWithMsgType, used as the input to CalculateTimeInterval.
        /// </summary>
        private List<QIMsg> XcePackets = null;
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Sets valXCEOrPLA to false on the static expPhaseValParam shared through MPP_Helper,
        /// before any run.
        /// </summary>
        public TD_1_10_3_2_MPP_PRX_CPX_POW_XCEP_INTERVAL()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.expPhaseValParam.valXCEOrPLA = false;
        }

        #endregion

        #region - iTestCase implementation -
        public bool ExecuteTestcase()
        {
            bool boolReturn = false;
            //Start Test Service

            ObjComm.Start_Service(testCase.TestId, null);

            // Scales the per-case wait constant by the number of selected test cases.
            int Wait_TimeInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            //Step1-3
            if (testCase.TestResultObject.m_IsSelected)
            {
                StatusMessage reportMessage = new StatusMessage(new List<StatusMessageElement>(), 0);

                CoilType coiltype = CoilType.r1;
                // Starts sequence 1 of the power transfer phase, the same sequence as the XCE
                // handling case.
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase);
                ObjComm.waitforvalidMsgs(10, Wait_TimeInSec, ObjComm.iFWmsupdateCount, reportMessage);
                // One capture per run, tagged coil r1 with no compliance sub-test; nothing is
                // stored when the case is deselected.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype));
            }

            // Called whether or not the case ran, pairing the earlier Start_Service.
            ObjComm.Stop_Service(testCase.TestId, null);
            return boolReturn;
        }

        public bool ValidateTest()
        {
            bool boolReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are merged into TestResultObject, and that result is passed back as
                // the final case result.
                ValidateSub(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture was stored, for example because the case was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return boolReturn;
        }

        public bool ValidateSub(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool boolReturn = false;
            // Sub-result 1 takes the assertion outcomes and the XCE count; sub-result 2 takes the
            // interval measurement.
            QITestResult _128khzResultObj = new QITestResult("Verify XCE packets", 1);
            QITestResult _360khzResultObj1 = new QITestResult("Verify timings between XCE's (txce_interval)", 2);

            try
            {
                _128kHzAssertion = qIvalidationhelper.tcParams._128kHzAssertion;
                _360kHzAssertion = qIvalidationhelper.tcParams._360kHzAssertion;

                int StInd = 0;
                // Each assertion check advances StInd through ref; SpInd is applied only in the
                // XCE count below.
                int SpInd = qIvalidationhelper.tcParams.TestStopInd;

                bool boolRet = false;
                // A failed assertion returns early, and the finally block still publishes both
                // sub-results.
                boolRet = ObjComm.obj_MPPhelper.CheckForAssertionStatus(_128khzResultObj, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!boolRet)
                    return boolReturn;

                boolRet = ObjComm.obj_MPPhelper.CheckForAssertionStatus(_128khzResultObj, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!boolRet)
                    return boolReturn;

                // Every message after StInd, with no upper bound; VerifyPktCntWithMsgType applies
                // the stop index.
                List<QIMsg> _360kHzList = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd > StInd);

                if (_360kHzList.Count > 0)
                {
                    StInd = _360kHzList.First().iMsgInd;

                    // Requests 100 XCE packets between StInd and SpInd; intervals are measured
                    // only when this passes.
                    bool Req_Msgs = ObjComm.obj_MPPhelper.VerifyPktCntWithMsgType(_128khzResultObj, _360kHzList, out XcePackets, StInd, SpInd, MsgType.Extended_Control_Error, 100);
                    if (Req_Msgs)
                    {
                        CalculateTimeInterval(_360khzResultObj1, XcePackets);
                    }
                }
                else
                {
                    // Marks the whole case inconclusive when nothing follows the assertions.
                    testObj.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testObj.TestResultObject.UpdateTestDesc("[INC]:Couldn't capture the packets");
                }

            }
            catch (Exception ex)
            {
                // Logged and not rethrown; the finally block still runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { _128khzResultObj, _360khzResultObj1 });
            }

            return boolReturn;
        }

        /// <summary>
        /// Measures txce_interval between consecutive XCE packets (up to 100 intervals);
        /// intervals above 1000ms are counted as failures
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="xcePkts"></param>
        private void CalculateTimeInterval(QITestResult testobj, List<QIMsg> xcePkts)
        {
            int TcHzPassCount = 0, TcHzFailCount = 0;
            // int.MaxValue and int.MinValue sentinels, so the first interval sets both extremes.
            double MinTime = 0x7FFFFFFF;
            double MaxTime = -2147483648;
            QIMsg MinTimePkt = null, MaxTimePkt = null;

            // Up to 101 packets give at most 100 intervals, because each interval needs the
            // following packet.
            int count = xcePkts.Count;
            if (count > 101)//Last Packet also Considered
                count = 101;
            // At least two packets are needed for one interval.
            if (xcePkts.Count > 1)
            {
                for (int i = 0; i < count - 1; i++)
                {
                    // Start-to-start gap in milliseconds; packets at 1.0 s and 1.8 s give 800 ms
                    // (pass), and packets at 1.0 s and 2.2 s give 1200 ms (fail).
                    double DifferenceInMilli = (xcePkts[i + 1].dStartTime - xcePkts[i].dStartTime) * 1000;
                    if (MinTime > DifferenceInMilli)
                    {
                        MinTime = DifferenceInMilli;
                        MinTimePkt = xcePkts[i];
                    }
                    if (MaxTime < DifferenceInMilli)
                    {
                        MaxTime = DifferenceInMilli;
                        MaxTimePkt = xcePkts[i];
                    }
                    // Exactly 1000 ms passes.
                    if (DifferenceInMilli > 1000)
                        TcHzFailCount++;
                    else
                        TcHzPassCount++;
                }
                if (count == 100)
                {
                    testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.UpdateTestDesc("[INC]:PRx failed to send XCE Packet after XCE packet at " + StaticHelpers.FormatTime(xcePkts[count - 1].dStartTime, Units.SECONDS));
                }
                // At least one interval was measured here, because two or more packets were
                // present.
                UpdateTestResult(testobj, TcHzPassCount, TcHzFailCount, MinTime, MaxTime, MinTimePkt, MaxTimePkt);
            }
            else
            {
                testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                testobj.UpdateTestDesc("[INC]:Couldn't capture XCE messages");
            }
        }

        private void UpdateTestResult(QITestResult testobj, int passCount, int failCount, double MinTime, double MaxTime, QIMsg MinTimePkt, QIMsg MaxTimePkt)
        {
            if (failCount > 0)
            {
                // Up to 5% failures still passes: 5 of 100 gives 0.05, which is not above the
                // limit, so PASS, while 6 of 100 gives FAIL. The double cast keeps integer
                // division from rounding the ratio to 0.
                if (failCount / (double)(passCount + failCount) > 0.05)
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("[FAIL]:More than 5% of measured txce_interval > 1000ms");
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.PASS);
                    testobj.UpdateTestDesc("95% of measured txce_interval <= 1000ms");
                }
            }
            else
            {
                testobj.UpdateTestResult(TestResult.PASS);
                testobj.UpdateTestDesc("100% of measured txce_interval <= 1000ms");
            }

            if (MaxTimePkt != null && MinTimePkt != null)
            {
                // Times are formatted in minutes here, and the maximum-interval packet is mapped
                // into the result.
                testobj.UpdateTestDesc(string.Format("Obtained min time: {0:#0.###}ms [startTime : {1}] ", MinTime, StaticHelpers.FormatTime(MinTimePkt.dStartTime, Units.min)) +                     string.Format("and max time: {0:#0.###}ms [startTime : {1}] ", MaxTime, StaticHelpers.FormatTime(MaxTimePkt.dStartTime, Units.min)));
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, MaxTimePkt);
            }
        }

        #endregion 
    }
}
