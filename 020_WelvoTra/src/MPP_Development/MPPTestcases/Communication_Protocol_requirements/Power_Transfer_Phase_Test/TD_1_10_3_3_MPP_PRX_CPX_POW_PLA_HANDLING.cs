/*
 * Checks that a power receiver waits long enough after sending a Power Loss Accounting (PLA)
 * packet before its next ASK message in the 360 kHz power transfer phase. The constructor
 * registers PLA as an expected 360 kHz power transfer packet. ExecuteTestcase runs sequence 3 and
 * stores one capture, which ValidateTest passes to ValidateSub. ValidateSub checks the 128 kHz and
 * 360 kHz assertions and takes the first XCE packet as the entry into power transfer. It asks for
 * 5 PLA packets from there up to the stop index and measures each PLA-to-ASK gap against 44 ms. A
 * finally block merges both sub-results into the case result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test
{
    /// <summary>
    /// Test case for PRx PLA packet handling in power transfer phase
    /// </summary>
    public class TD_1_10_3_3_MPP_PRX_CPX_POW_PLA_HANDLING : iTestCase
    {
        #region - iTestCase Declaration -
        #region "Properties "
        /// <summary>
        /// Tester communication object; the constructor already uses its helper before any test
        /// run.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Backing field for testCase; ValidateSub writes its no-packets result through it.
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
        /// Assertion data copied from tcParams in ValidateSub.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        public TD_1_10_3_3_MPP_PRX_CPX_POW_PLA_HANDLING()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

            // Builds the expected 360 kHz power transfer packet list with PLA included, instead of
            // setting valXCEOrPLA as the XCE cases do.
            List<PacketDataModel> lstpackets = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForPTPhase_360kHz(MsgType.Power_Loss_Accounting);

            // Applies that list as the phase sequence parameters for 360 kHz power transfer, so
            // the configuration is in place before ExecuteTestcase starts the run.
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency._360kHz, Phase_Type.Power_transfer_Phase, lstpackets, false);
        }

        #endregion

        #region - iTestCase implementation -
        public bool ExecuteTestcase()
        {
            bool boolReturn = false;
            //Start Test Service
            ObjComm.Start_Service(testCase.TestId, null);
            // Per-case wait constant multiplied by the number of selected test cases.
            int Wait_TimeInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            //Step1-3
            if (testCase.TestResultObject.m_IsSelected)
            {
                StatusMessage reportMessage = new StatusMessage(new List<StatusMessageElement>(), 0);

                CoilType coiltype = CoilType.r1;
                // Starts sequence 3 of the power transfer phase, where the XCE cases use 1.
                ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase);
                ObjComm.waitforvalidMsgs(10, Wait_TimeInSec, ObjComm.iFWmsupdateCount, reportMessage);
                // One capture per run, tagged coil r1 with no compliance sub-test; a deselected
                // case stores none.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype));
            }
            // Runs whether or not the case was selected.
            ObjComm.Stop_Service(testCase.TestId, null);
            return boolReturn;
        }

        public bool ValidateTest()
        {
            bool boolReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are merged into TestResultObject, whose result is passed back as the
                // final case result.
                ValidateSub(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture was stored, for example when the case was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return boolReturn;
        }

        public bool ValidateSub(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool boolReturn = false;
            // Sub-result 1 holds the assertion outcomes, the XCE entry check and the PLA count;
            // sub-result 2 holds the timing.
            QITestResult _128khzResultObj = new QITestResult("Verify PLA packets", 1);
            QITestResult _360khzResultObj = new QITestResult("Validate tpla_delay and tpla_control", 2);

            try
            {
                _128kHzAssertion = qIvalidationhelper.tcParams._128kHzAssertion;
                _360kHzAssertion = qIvalidationhelper.tcParams._360kHzAssertion;

                int StInd = 0;
                // The assertion checks advance StInd through ref; SpInd bounds both the XCE search
                // and the PLA count.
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

                // No upper bound on SpInd here, unlike the XCE handling case; the XCE search below
                // applies SpInd itself.
                List<QIMsg> _360kHzList = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd > StInd);

                if (_360kHzList.Count > 0)
                {
                    // Starts at the first message after the assertions.
                    StInd = _360kHzList.First().iMsgInd;
                    // An XCE packet marks entry into power transfer; PLA counting
                    // starts from it.
                    QIMsg temp = _360kHzList.Find(x => x.msgType == MsgType.Extended_Control_Error && x.iMsgInd >= StInd && x.iMsgInd <= SpInd);

                    // Without an XCE inside the window, only sub-result 1 is marked inconclusive
                    // and no timing is measured.
                    if (temp != null)
                    {
                        // PLA packets before the first XCE are not counted.
                        StInd = temp.iMsgInd;
                        List<QIMsg> AllPLAMsg;
                        // Requests 5 PLA packets between the XCE and SpInd, matching the
                        // five-packet cap in CalculateTimeInterval.
                        bool Req_Msgs = ObjComm.obj_MPPhelper.VerifyPktCntWithMsgType(_128khzResultObj, _360kHzList, out AllPLAMsg, StInd, SpInd, MsgType.Power_Loss_Accounting, 5);
                        if (Req_Msgs)
                        {
                            // The full list is passed so the ASK search can reach messages beyond
                            // the PLA packets.
                            CalculateTimeInterval(_360khzResultObj, _360kHzList, AllPLAMsg);
                        }
                    }
                    else
                    {
                        _128khzResultObj.UpdateTestResult(TestResult.INCONCLUSIVE);
                        _128khzResultObj.UpdateTestDesc("[INC]:System failed to enter power tranfer phase. Couldn't capture XCE packet.");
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
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { _128khzResultObj, _360khzResultObj });
            }

            return boolReturn;
        }

        /// <summary>
        /// validate atlease 5 PLA packets at 360kHz
        /// measured tpla = time from the PLA packet to the following ASK packet; ensure tpla >= expected delay
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="qIMsgs"></param>
        /// <param name="AllPLAMsg"></param>
        private void CalculateTimeInterval(QITestResult testobj, List<QIMsg> qIMsgs, List<QIMsg> AllPLAMsg)
        {
            int TcHzPassCount = 0, TcHzFailCount = 0;
            QIMsg MinTimePkt = null, MaxTimePkt = null;

            // int.MaxValue and int.MinValue sentinels, so the first gap sets both extremes.
            double MinTime = 0x7FFFFFFF;
            double MaxTime = -2147483648;
            // Fixed 44 ms threshold; unlike the XCE handling case, it does not depend on tdelay.
            double ExpectedDelay = 44;

            // Only the first five PLA packets are measured.
            int p = AllPLAMsg.Count();
            if (AllPLAMsg.Count > 5)
                p = 5;
            for (int i = 0; i < p; i++)
            {
                // xcePkt holds the first ASK-log message, in list order, whose index is past the
                // PLA packet.
                QIMsg xcePkt = qIMsgs.Find(x => x.iMsgInd > AllPLAMsg[i].iMsgInd && x.msgCategory == MsgCategory.Asklog);
                if (xcePkt != null)
                {
                    // Gap from the PLA end to the ASK start in milliseconds: a stop at 2.000 s and
                    // a start at 2.050 s give 50 ms (pass), while a start at 2.040 s gives 40 ms
                    // (fail).
                    double DifferenceInMilli = (xcePkt.dStartTime - AllPLAMsg[i].dStopTime) * 1000;
                    if (MinTime > DifferenceInMilli)
                    {
                        MinTime = DifferenceInMilli;
                        MinTimePkt = AllPLAMsg[i];
                    }
                    if (MaxTime < DifferenceInMilli)
                    {
                        MaxTime = DifferenceInMilli;
                        MaxTimePkt = AllPLAMsg[i];
                    }
                    // A gap of exactly 44 ms passes.
                    if (DifferenceInMilli >= ExpectedDelay)
                        TcHzPassCount++;
                    else
                        TcHzFailCount++;
                }
                else
                {
                    // Reported but not counted; the loop continues, and UpdateTestResult below
                    // sets a result in every branch.
                    testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.UpdateTestDesc("[INC]:PRx failed to send ASK Packet after PLA packet at " + StaticHelpers.FormatTime(AllPLAMsg[i].dStartTime, Units.SECONDS));
                }
            }
            UpdateTestResult(testobj, TcHzPassCount, TcHzFailCount, MinTimePkt, MaxTimePkt, MinTime, MaxTime, ExpectedDelay);
        }

        private void UpdateTestResult(QITestResult testobj, int passCount, int failCount, QIMsg MinTimePkt, QIMsg MaxTimePkt, double MinTime, double MaxTime, double expectedDelay)
        {
            // One short gap is enough for FAIL; no measured gaps give INCONCLUSIVE with no added
            // text.
            if (failCount > 0)
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc(string.Format("[FAIL]:{0}, Pass: {1} of PRx failed to wait for atleast ", failCount, passCount) +
                    string.Format("{0}ms before sending ASK Preamble packet after sending PLA packet.", expectedDelay));
            }
            else if (passCount == 0 && failCount == 0)
            {
                testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
            }
            else
            {
                testobj.UpdateTestResult(TestResult.PASS);
                testobj.UpdateTestDesc(string.Format("PRx waited for atleast {0}ms before sending ASK Preamble", expectedDelay) +
                " packet after sending PLA packet.");
            }
            // Extremes are reported only after at least one measured gap, and the maximum-gap
            // packet is mapped into the result.
            if (MinTimePkt != null && MaxTimePkt != null)
            {
                testobj.UpdateTestDesc(string.Format("Obtained min time: {0:#0.###}ms [startTime: {1}] ", MinTime, StaticHelpers.FormatTime(MinTimePkt.dStartTime, Units.min)) +
               string.Format("and max time: {0:#0.###}ms  [startTime: {1}] ", MaxTime, StaticHelpers.FormatTime(MaxTimePkt.dStartTime, Units.min)));
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, MaxTimePkt);
            }
        }

        #endregion 
    }
}
