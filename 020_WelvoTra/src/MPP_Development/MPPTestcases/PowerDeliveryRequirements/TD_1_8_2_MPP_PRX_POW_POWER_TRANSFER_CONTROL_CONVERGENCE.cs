/*
 * Runs one MPP power-transfer capture on the tester and then grades the captured messages against
 * five checks. ExecuteTestcase brackets the capture with Start_Service and Stop_Service and stores
 * one QIvalidationhelper. ValidateTest later hands the first stored helper to ValidateSubtest_new.
 * That method turns the test enum into a target load fraction and multiplies it by MaxPowerSup to
 * get the expected power. It then walks StInd forward through the message list, so each check
 * starts where the previous one stopped. The five sub-results are merged into the main result in a
 * finally block, so early returns and exceptions still report them.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development.MPPTestcases;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.MPP_Development.MPPTestcases.PowerDeliveryRequirements
{
    /// <summary>
    /// Both ExecuteTestcase and ValidateTest dereference testCase, so it must be set before either
    /// runs; ValidateTest also expects ExecuteTestcase to have filled qIvalidationhelpers first.
    /// </summary>
    public class TD_1_8_2_MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE : iTestCase
    {

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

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

        /// <summary>
        /// Backing fields for the three properties; m_ObjComm and _qivalidation are filled by the
        /// constructor, while testObj stays null until testCase is assigned.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// contain max power of associated class
        /// </summary>
        readonly double MaxPowerSup = QIHelper.maxPower_MPTPT;
        /// <summary>
        /// Overwritten by set_target_nlp at the start of each ValidateSubtest_new call. When the
        /// enum matches no case it becomes -1, so p_exp is -MaxPowerSup and the 0.1 * p_exp
        /// tolerance in verify_Pdelta is negative, which an absolute PDelta can never be below.
        /// </summary>
        double TragetLoadPrect = 1;

        /// <summary>
        /// Ping-detection assertions for the two frequencies, copied from tcParams during
        /// validation and checked in the order 128 kHz then 360 kHz.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// MPP_Helper.isMultipleCondition and enableFWAssertion are static, so setting them here
        /// keeps them in effect for every later reader, not just this instance.
        /// </summary>
        public TD_1_8_2_MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;

            MPP_Helper.enableFWAssertion = true;
        }

        /// <summary>
        /// Nothing is captured when the test case is not selected, which leaves qIvalidationhelpers
        /// empty so that ValidateTest reports INCOMPLETE; Stop_Service runs on both paths.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType cType = CoilType.ACTIVE;
                // The wait limit grows with the number of selected test cases, e.g. with three
                // selected it is three times the per-case constant.
                int dMAX_WAIT_TIME = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                // Starts the tester run directly in the power transfer phase for the current
                // MPP_Helper.subTestId.
                ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId,
                     MPP_TestCase_Phase_TPT.power_transfer_phase, true);
                ObjComm.waitforvalidMsgs(10, dMAX_WAIT_TIME, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Messages are read only after the wait returns, and are tagged with the ACTIVE
                // coil type and no compliance sub-test.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, cType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }

        #region Validate
        /// <summary>
        /// Only qIvalidationhelpers[0] is validated; any further helpers added by repeated
        /// ExecuteTestcase calls are not looked at.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest_new(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateSubtest_new has already merged its sub-results into TestResultObject,
                // and the TestResult it left there is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ret;
        }

        /// <summary>
        /// Maps the test enum to the fraction of maximum power the load is set to. Each of the four
        /// test families has a quarter, half and full variant, e.g. the HALF_PERCENT enum gives
        /// 0.5. Any other enum returns -1 and writes a note to the main test description instead of
        /// throwing.
        /// </summary>
        private double set_target_nlp(ComplianceTestEnum testEnum)
        {
            bool isLoadUpdated = false;
            double targetPrect = -1;
            switch (testEnum)
            {
                case ComplianceTestEnum.MPP_PRX_POW_MAX_RX_OUTPUT_POWER_QUARTER_PERCENT_222:
                case ComplianceTestEnum.MPP_PRX_POW_MAX_SET_MIN_EOF_QUARTER_PERCENT_222:
                case ComplianceTestEnum.MPP_PRX_POW_MAX_SET_IN_ADEQUATE_PS_POWER_QUARTER_PERCENT_222:
                case ComplianceTestEnum.MPP_PRX_POW_HALT_NEG_POWER_LOAD_NOT_ACHIEVED_QUARTER_PERCENT_222:
                    targetPrect = 0.25;
                    isLoadUpdated = true;
                    break;
                case ComplianceTestEnum.MPP_PRX_POW_MAX_RX_OUTPUT_POWER_HALF_PERCENT_222:
                case ComplianceTestEnum.MPP_PRX_POW_MAX_SET_MIN_EOF_ONE_BY_TWO_PERCENT_222:
                case ComplianceTestEnum.MPP_PRX_POW_MAX_SET_IN_ADEQUATE_PS_POWER_ONE_BY_TWO_PERCENT_222:
                case ComplianceTestEnum.MPP_PRX_POW_HALT_NEG_POWER_LOAD_NOT_ACHIEVED_ONE_BY_TWO_PERCENT_222:
                    targetPrect = 0.5;
                    isLoadUpdated = true;
                    break;
                case ComplianceTestEnum.MPP_PRX_POW_MAX_RX_OUTPUT_POWER_ONE_PERCENT_222:
                case ComplianceTestEnum.MPP_PRX_POW_MAX_SET_MIN_EOF_ONE_PERCENT_222:
                case ComplianceTestEnum.MPP_PRX_POW_MAX_SET_IN_ADEQUATE_PS_POWER_ONE_PERCENT_222:
                case ComplianceTestEnum.MPP_PRX_POW_HALT_NEG_POWER_LOAD_NOT_ACHIEVED_ONE_PERCENT_222:
                    targetPrect = 1;
                    isLoadUpdated = true;
                    break;
                default:

                    break;
            }
            if (!isLoadUpdated)
            {
                testCase.TestResultObject.UpdateTestDesc("Target power load value is not updated", -1);
            }

            return targetPrect;
        }

        /// <summary>
        /// Runs the checks in a fixed order because each one consumes StInd from the one before.
        /// The order is: both ping assertions, the negotiable-load search and control
        /// stabilisation. Then come ITPT_Max, |XCEV|stable and PDelta, and finally the negotiated
        /// power outcome. A check that is never reached leaves its sub-result as constructed.
        /// </summary>
        public bool ValidateSubtest_new(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            TragetLoadPrect = set_target_nlp(testCase.TestCaseEnum);
            bool flag = false;

            #region local var
            // Expected power used by the PDelta check, e.g. with MaxPowerSup at 20 and a
            // quarter-load enum, p_exp is 0.25 * 20 = 5.
            double p_exp = TragetLoadPrect * MaxPowerSup;

            // Running message index; each helper that takes it by ref moves it past what it
            // matched.
            int StInd = 0;
            // tcParams may be null here; the null check below then takes the INC branch.
            int stop_index = QiPktData?.tcParams?.TestStopInd ?? 0;

            // The numbers 1 to 5 order the sub-results, and all five are merged in the finally
            // block whatever path is taken.
            QITestResult itest1 = new QITestResult("Verify control stabilises", 1);
            QITestResult itest2 = new QITestResult("Verify |XCEV|stable", 2);
            QITestResult itest3 = new QITestResult("Verify PDelta", 3);
            QITestResult itest4 = new QITestResult("Verify ITPT_Max", 4);
            QITestResult itest5 = new QITestResult("Verify Negotiable load power", 5);
            #endregion
            #region validation
            try
            {
                if (QiPktData != null && QiPktData.tcParams != null)
                {
                    _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                    // Each assertion check advances StInd by ref. If either assertion is missing,
                    // the method returns false at once, and finally still records itest1 with
                    // whatever the helper wrote.
                    bool flg = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                    if (!flg)
                    {
                        return flag;
                    }
                    flg = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                    if (!flg)
                    {
                        return flag;
                    }

                    // Index just after both ping assertions, saved before the negotiable-load
                    // search moves StInd; it becomes the start of the ITPT_Max window.
                    int temp_index = StInd;
                    {
                        #region control stbilizes
                        bool isNegotiableReceived_;
                        // Searches from StInd up to stop_index for the negotiable load, using
                        // p_exp and MaxPowerSup, moving StInd and writing into itest1. When
                        // nothing is received, every later check is skipped, including
                        // verifyNegPowerLoad.
                        ObjComm.obj_MPPhelper.ValNegoLoadInEacpPkt(ref StInd, stop_index, QiPktData.allmgs, p_exp, MaxPowerSup, itest1, out isNegotiableReceived_);
                        if (isNegotiableReceived_)
                        {

                            int index = StInd;
                            bool isControlStabilized = false;
                            // Returns -1 when control does not stabilise before stop_index,
                            // otherwise the index where it did.
                            int stbllize_index = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, QiPktData.allmgs, itest1, out _, stop_index);

                            if (stbllize_index != -1)
                            {
                                StInd = stbllize_index;

                                isControlStabilized = true;
                                // ITPT_Max is taken over the window from the ping assertions to
                                // stabilisation, while |XCEV|stable and PDelta look from
                                // stabilisation onward to stop_index. The argument order matters:
                                // temp_index is the window start and StInd is the window end.
                                verify_rms_current(itest4, QiPktData, temp_index, StInd);
                                VerifyMaxXCEVStableVal(itest2, QiPktData, StInd, stop_index);
                                verify_Pdelta(itest3, QiPktData, StInd, stop_index, p_exp);
                            }

                            // Called whether or not control stabilised; when there is no halt
                            // assertion, itest5 is only set if isControlStabilized is true.
                            verifyNegPowerLoad(QiPktData, itest5, isControlStabilized);

                        }
                        #endregion
                    }

                }
                else
                {
                    // testObj is the same object as testCase, so this marks the main result
                    // INCOMPLETE; the five sub-results are still merged in finally.
                    testObj.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testObj.TestResultObject.UpdateTestDesc("Couldn't capture the Ping Detected Assertions for 128kHz and 360kHz", -1);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the method still returns false and
                // finally still merges the sub-results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3, itest4, itest5 });
            }

            #endregion
            return flag;
        }

        /// <summary>
        /// Grades the negotiated power from the halt assertion in tcParams, which must be non-null;
        /// the caller has already checked this. A halt whose NEGOTIABLE_POWER_CONTRACT_NOT_EXCEEDED
        /// element is 1 gives FAIL, and any other halt gives INCOMPLETE. No halt with stabilised
        /// control gives PASS. No halt without stabilisation leaves itest5 untouched.
        /// </summary>
        private void verifyNegPowerLoad(QIvalidationhelper QiPktData, QITestResult itest5, bool isControlStabilized)
        {
            if (QiPktData.tcParams.TestHaltAssertion != null)
            {
                AssertionMsgElement assertion = ObjComm.obj_MPPhelper.GetAssertionDecodedElement(QiPktData.tcParams.TestHaltAssertion.assertionMsgElements, MsgDecodedEnum.NEGOTIABLE_POWER_CONTRACT_NOT_EXCEEDED);
                if (assertion != null && assertion.ParamValue == 1)//in case of halt not acheived power 
                {
                    itest5.UpdateTestDesc(string.Format("[{0}]:PRx failed to reach the negotiated power", TestDescriptionStatus.INF), -1);
                    itest5.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    // assertion can be null here when the halt message lacks that element; the ?.
                    // then yields null, which string.Format prints as empty text.
                    itest5.UpdateTestDesc(string.Format("[{0}]:Test halted due to {1}", TestDescriptionStatus.PASS, assertion?.ElementDes), -1);
                    itest5.UpdateTestResult(TestResult.INCOMPLETE);
                }
            }
            else
            {
                if (isControlStabilized)
                {
                    itest5.UpdateTestDesc("PRx reached the negotiated power", -1);
                    itest5.UpdateTestResult(TestResult.PASS);
                }
            }
        }

        /// <summary>
        /// Receives itest2 from the caller despite the parameter name. Only CEP XCE packets whose
        /// index is after stInd are passed to the helper.
        /// </summary>
        private void VerifyMaxXCEVStableVal(QITestResult itest1, QIvalidationhelper QiPktData, int stInd, int stop_index)
        {
            try
            {
                List<QIMsg> XCE_Pkts = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > stInd && x.msgType == MsgType.CEP_XCE_Packet) ?? new List<QIMsg>();
                bool flg = false;
                double maxVal, maxAbsVal;
                // Asks for a run of 5 consecutive XCE packets; when the helper returns false,
                // nothing in this method changes itest1.
                flg = ObjComm.obj_MPPhelper.GetMaxAbsValueOfConsecutiveXCE(XCE_Pkts, 5, itest1, out maxVal, out maxAbsVal);
                if (flg)
                {
                    string msgfail = "";
                    // The helper's first out value is the largest |XCE| of the run (the second is
                    // the smallest), so the limit is applied to maxVal.
                    if (maxVal <= 1)
                    {
                        // The limit is inclusive: a largest |XCE| of exactly 1 passes, while 1.01
                        // fails.
                        itest1.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        msgfail = "[FAIL]:";
                    }
                    itest1.UpdateTestDesc(string.Format("{0}Expected range: |XCEV|stable <= 1 \nObtained |XCEV|stable:{1}", msgfail, maxVal), -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, testCase.TestId + " --> VerifyMaxXCEVStableVal()" + ex);
            }

        }

        /// <summary>
        /// Looks for a PLA packet carrying LOAD_POWER_ADJUST_TPT between StInd and SpInd and
        /// compares its decoded value with p_exp; if no such packet is found the result is
        /// INCOMPLETE.
        /// </summary>
        private void verify_Pdelta(QITestResult itest, QIvalidationhelper QiPktData, int StInd, int SpInd, double p_exp)
        {
            try
            {
                QIMsg pkt;
                QIMsgElement QiMsgEle;
                pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.PRX_PLA_Packet, MsgDecodedEnum.LOAD_POWER_ADJUST_TPT, out QiMsgEle, StInd, SpInd);
                if (pkt != null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, pkt, "Received PLA packet at " + StaticHelpers.FormatTime(pkt.dStartTime));
                    double p_act = QiMsgEle.DecodedVal;
                    double PDelta = Math.Abs(p_act - p_exp);
                    double allowedPeltaDeviation = 0.1 * p_exp;
                    string msgfail = "";

                    // The comparison is strict. For example, with p_exp 10 the tolerance is 1, so
                    // a reported 9.2 (PDelta 0.8) passes, while 11 (PDelta 1.0) fails.
                    if (PDelta < allowedPeltaDeviation)
                    {
                        itest.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.FAIL);
                        msgfail = "[FAIL]:";
                    }

                    itest.UpdateTestDesc(string.Format("{0}Expected range: PDelta < 0.1 * Pexpected \nMeasured values PDelta: {1}W", msgfail, PDelta)
                                                 + string.Format(" \n0.1 * Pexpected: {0}W \nPexpected: {1}W PPlax_A:{2}W",
                                                 allowedPeltaDeviation, p_exp, p_act), -1);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                    itest.UpdateTestDesc("[INC]:PLA packet cannot be found. Verify setup and rerun.", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, testCase.TestId + " --> verify_Pdelta()" + ex);
            }

        }

        /// <summary>
        /// Picks the source of ITPT_Max; with useFWAssertion set to true, the firmware MPLA
        /// assertion path runs. Exceptions from either path, such as an index outside allmgs, are
        /// logged here.
        /// </summary>
        private void verify_rms_current(QITestResult itest, QIvalidationhelper QiPktData, int stInd, int stop_index)
        {
            try
            {
                bool useFWAssertion = true;

                if (useFWAssertion)
                {
                    ITPTMaxValUsingMPLAAssertion(itest, QiPktData, stInd, stop_index);
                }
                else
                {
                    ITPTMAxValUsingADCCurrent(itest, QiPktData, stInd, stop_index);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, testCase.TestId + " --> verify_rms_current()" + ex);
            }
        }


        private void ITPTMaxValUsingMPLAAssertion(QITestResult itest, QIvalidationhelper QiPktData, int stInd, int stop_index)
        {
            double itptVal = 0;
            // Both bounds are exclusive: only MPLA AC/DC current assertions strictly between stInd
            // and stop_index count.
            List<AssersionMsg> assersionMsgs = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > stInd && x.iMsgInd < stop_index && x.msgType == MsgType.FW_MPLA_AC_DC_Current);
            if (assersionMsgs != null && assersionMsgs.Count > 0)
            {
                AssersionMsg itptValAssMsg = assersionMsgs[0];
                // Keeps the largest ITPT and its message, and the strict > keeps the earliest on
                // ties, e.g. values 1.2, 2.8, 2.8 report 2.8 from the second message. Because
                // itptVal starts at 0, if no message carries a positive ITPT, the first message is
                // reported with 0 A, which then passes the 3.5 A limit.
                for (int count = 0; count < assersionMsgs.Count; count++)
                {
                    AssersionMsg tempassMig = assersionMsgs[count];
                    AssertionMsgElement assertionMsgEle = ObjComm.obj_MPPhelper.GetAssertionDecodedElement(tempassMig.assertionMsgElements, MsgDecodedEnum.ITPT);
                    if (assertionMsgEle != null)
                    {
                        if (assertionMsgEle.DecodedVal > itptVal)
                        {
                            itptVal = assertionMsgEle.DecodedVal;
                            itptValAssMsg = tempassMig;
                        }
                    }
                }
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, itptValAssMsg);
                itest.UpdateTestDesc(string.Format("Measured ITPT_Max value: {0}A at {1}s", itptVal, itptValAssMsg.dStartTime), -1);
                ValITPTMaxVal(itest, itptVal);
            }
            else
            {
                itest.UpdateTestResult(TestResult.INCOMPLETE);
                itest.UpdateTestDesc("[INC]:Couldn't capture MPLA_AC_DC_Current assertion message", -1);
            }
        }

        /// <summary>
        /// Alternative source that computes the RMS current around each PRU packet between the two
        /// messages at positions stInd and stop_index in allmgs; an index outside the list throws,
        /// and verify_rms_current logs it.
        /// </summary>
        private void ITPTMAxValUsingADCCurrent(QITestResult itest, QIvalidationhelper QiPktData, int stInd, int stop_index)
        {
            iMsg startPkt = QiPktData.allmgs[stInd];
            iMsg stopPkt = QiPktData.allmgs[stop_index];
            if (startPkt != null && stopPkt != null)
            {
                Dictionary<int, double> rmsValues = new Dictionary<int, double>();
                #region RMS calculation
                List<QIMsg> ASK_Pkts = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > startPkt.iMsgInd && x.iMsgInd < stopPkt.iMsgInd && x.msgCategory == MsgCategory.PRU_Packet);
                if (ASK_Pkts != null && ASK_Pkts.Count > 0)
                {
                    for (int count = 0; count < ASK_Pkts.Count; count++)
                    {

                        QIMsg qiCurrPkt = ASK_Pkts[count];
                        GetRMSCurrValForGvnPkt(itest, ref rmsValues, qiCurrPkt);
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc($"[FAIL]:ASK packets are not found between {startPkt.dStartTime}s and {stopPkt.dStartTime}s", -1);
                }
                #endregion
                // Runs even when no packets were found; the empty rmsValues then also produces a
                // FAIL description from ValMaxCurrVal.
                ValMaxCurrVal(itest, QiPktData, startPkt, stopPkt, rmsValues);
            }
            else
            {
                itest.UpdateTestResult(TestResult.INCOMPLETE);
                itest.UpdateTestDesc("[INC]:Start and stop interval to capture ITPT_Max is not defined", -1);
            }
        }

        /// <summary>
        /// Samples a 1 ms window that starts 3 ms before the packet, e.g. a packet at 2.500 s reads
        /// samples from 2.497 s to 2.498 s, and stores their RMS under the packet's iMsgInd.
        /// Partial data is logged but still used, while no data at all marks itest INCOMPLETE.
        /// </summary>
        private void GetRMSCurrValForGvnPkt(QITestResult itest, ref Dictionary<int, double> rmsValues, QIMsg currQiMsg)
        {
            try
            {
                double pktTime = currQiMsg.dStartTime - 0.003;
                double timeWindowBs = 0.001;
                (List<double> currentVal, bool isCompleteData) = FWAppObj.FWHost.RTDataManager.GetListOfValForGvnInterval(3, pktTime, timeWindowBs);
                if (currentVal != null && currentVal.Count > 0)
                {
                    if (!isCompleteData)
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, "Found partial " + string.Format("sample data between {0} and {1}", pktTime, pktTime + timeWindowBs));
                    string currentvalStr = string.Join<double>(",", currentVal);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, testCase.TestId + string.Format("Current(I) sample values received:{0} between {1} and {2}", currentvalStr, pktTime, pktTime + timeWindowBs));
                    double rms = ObjComm.obj_MPPhelper.getRMSValue(currentVal);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, string.Format("RMS value:{0}", rms));
                    // Dictionary.Add throws on a repeated iMsgInd; the catch below logs it and the
                    // first stored value stays.
                    rmsValues.Add(currQiMsg.iMsgInd, rms);
                }
                else
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, currQiMsg, "[INC]:Couldn't capture current (rms over 1 ms window) at " + StaticHelpers.FormatTime(currQiMsg.dStartTime));
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, testCase.TestId + " --> GetRMSCurrValForGvnPkt()" + ex);
            }
        }

        /// <summary>
        /// Reports the packet with the highest RMS current and grades it against the ITPT_Max
        /// limit; an empty dictionary gives FAIL.
        /// </summary>
        private void ValMaxCurrVal(QITestResult itest, QIvalidationhelper QiPktData, iMsg startPkt, iMsg stopPkt, Dictionary<int, double> rmsValues)
        {
            try
            {
                if (rmsValues.Count > 0)
                {
                    //find max RMS current value
                    int key = rmsValues.Aggregate((l, r) => l.Value > r.Value ? l : r).Key;
                    // The Aggregate keeps the right-hand entry when values are equal. The key is
                    // an iMsgInd used as a position in allmgs, so the lookup relies on the two
                    // matching, and the cast requires that message to be a QIMsg.
                    double maxRMSval = rmsValues[key];
                    QIMsg peakCurrMsg = (QIMsg)QiPktData.allmgs[key];
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, peakCurrMsg, string.Format("Obtained ITPT_Max value:{0}A", maxRMSval) + string.Format(" at {0}s between {1}s and {2}s ", peakCurrMsg.dStartTime, startPkt.dStartTime, stopPkt.dStartTime));

                    //Val Max current value
                    ValITPTMaxVal(itest, maxRMSval);
                }
                else
                {
                    itest.UpdateTestDesc("[FAIL]:Couldn't capture current (rms over 1 ms window) bewteen " + string.Format("{0}s and {1}s", startPkt.dStartTime, stopPkt.dStartTime), -1);
                    itest.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DispAndLog, testCase.TestId + " --> GetRMSCurrValForGvnPkt()" + ex);
            }
        }

        /// <summary>
        /// The limit is strict: 3.49 A passes, while 3.5 A fails.
        /// </summary>
        private void ValITPTMaxVal(QITestResult itest, double max)
        {

            if (max < 3.5)
            {
                itest.UpdateTestResult(TestResult.PASS);
                itest.UpdateTestDesc("ITPT_Max value is within the limit [ITPT_Max_A < 3.5 A]", -1);
            }
            else
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("[FAIL]:ITPT_Max value is not within the limit [ITPT_Max_A < 3.5 A]", -1);
            }

        }

        #endregion
    }
}
