/*
 * Runs a three-position power-loss-accounting check during MPP power transfer, then grades the
 * captured trace. ExecuteTestcase starts the tester, waits for messages and stores them as one
 * validation helper. ValidateTest hands the latest helper to ValidateSubTest, which walks
 * positions P1 to P3 in order. The LastIndex, StartIndex and StopIndex fields carry the trace
 * cursor from step to step and from one position to the next. In each position's window the code
 * finds the PLAP_2 exchange, waits for control to stabilize, averages PLA_2 records and stores
 * that position's loss in Ploss_N; after P3 the positions are compared.
 */
using AppFrameWork;
using static AppFrameWork.EnumHelper;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static WelvoTra.MPP_Helper;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    class MPP_PRX_FOD_MPLA2_PARAM_CHECK : TCExecutionAbstract
    {
        #region Property Declaration
        /// <summary>
        /// PLAP_2 packets found by GetPLAP2Packets_Step_3_4_5 for the current position.
        /// ValidatePLAPPRx reads its decoded fields from PLAP2PRx.
        /// </summary>
        QIMsg PLAP2PTx = null;
        QIMsg PLAP2PRx = null;
        /// <summary>
        /// PLA_2 packets returned by the packet-count check. The averaging step and the interval
        /// check both read this list.
        /// </summary>
        private List<QIMsg> PlaMsgList = null;
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Set when a position's stop assertion is a Fail. Its decoded message then explains why
        /// the later positions are INCOMPLETE.
        /// </summary>
        private AssersionMsg _TestHaltAssertion = null;
        int _360AssertionIndex = -1;
        /// <summary>
        /// Message index where control stabilized. A value of 0 or more, together with a PASS on
        /// itest2, lets the PLA_2 checks run.
        /// </summary>
        int powerStalisedIndex = -1;
        /// <summary>
        /// Window bounds for the current position. Several helpers take them by ref and narrow them
        /// as the steps advance.
        /// </summary>
        int StartIndex = -1, StopIndex = -1;
        /// <summary>
        /// 1-based position number, reset to 1 for each run. It is advanced after every position,
        /// even one with no start assertion, so it stays equal to the loop's cond + 1 while a
        /// position is validated.
        /// </summary>
        int subTestId = 1;
        /// <summary>
        /// Number of PLA_2 records the count check asks for and the averaging step reads. It is
        /// fixed at 10.
        /// </summary>
        int RecordLength = 10;
        /// <summary>
        /// Index where a cloak interrupt ends, or -1 when there is none. When set, it replaces
        /// StartIndex before the control-stability check.
        /// </summary>
        int cloakInterruptExitIndex = -1;
        /// <summary>
        /// Search cursor shared by all three positions. Each start is looked for at or after the
        /// previous stop, so the positions consume the trace in order.
        /// </summary>
        int LastIndex = 0;
        private PlossDataModel plossDataModel = null;
        private bool isSSchkreq = false;

        /// <summary>
        /// Per-position loss data keyed 1 to 3. It is cleared at the start of ValidateSubTest, and
        /// the cross-position check needs all three keys.
        /// </summary>
        public Dictionary<int, PlossDataModel> Ploss_N = new Dictionary<int, PlossDataModel>();
        /// <summary>
        /// These result objects are replaced by ResetItest at the start of each position. The
        /// instances in these fields are therefore always the ones from the most recent position.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PLAP_2 Packet PTx and PRx", 1);
        QITestResult itest2 = new QITestResult("Verify Control Stablizes", 2);
        QITestResult itest3 = new QITestResult("Verify PLA_2 packets", 3);
        QITestResult itest4 = new QITestResult("Validate PLAP_2 PRx with Eco-System Parameter", 4);
        QITestResult itest5 = new QITestResult("Validate Ploss_ave,RX_P2 > Ploss_ave,RX_P1, Ploss_ave,RX_P1 > Ploss_ave,RX_P3", 5);
        QITestResult PLA2TimeInterval = new QITestResult("Validate PLA2 Time interval, Limit [<= 2050 ms]", 6);
        QITestResult PrectAverage = new QITestResult("Validate Prect Average", 7);

        /// <summary>
        /// Rounded per-position averages that UpdatePlossValues copies out of Ploss_N before the
        /// cross-position comparisons.
        /// </summary>
        double PLoss_ave_RX_P1, PLoss_ave_RX_P2, PLoss_ave_RX_P3;
        double PRECT_ave_P1, PRECT_ave_P2, PRECT_ave_P3;


        #endregion

        #region Constructors
        public MPP_PRX_FOD_MPLA2_PARAM_CHECK()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            isMainCheckReq = false;
        }
        #endregion

        #region Virtual Method Implematations
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Captures messages only, and returns retval without changing it. Grading happens later in
        /// ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retval = false;
            ObjComm.Start_Service(testCase.TestId, null);
            // The wait limit is three times the tester's 15-minute delay parameter.
            int timeout = ObjComm.QITimingParameters._15_MinutesDelay * 3;
            ObjComm.startTestCase_MPP(1, 7, MPP_TestCase_Phase_TPT.GuideLine, true);
            ObjComm.waitforvalidMsgs(10, timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Everything captured is wrapped in one helper, tagged with the power-transfer subtest
            // and the coil type. ValidateTest reads the last helper in this list.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PowerTransfer, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);

            return retval;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool retval = false;
            // Validation reads the last captured helper, so at least one helper must be
            // present. Otherwise the run is marked Incomplete.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers.Last());
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;
        }

        /// <summary>
        /// Validates positions P1, P2 and P3 in sequence. Once a position returns false, every
        /// later position is not validated and is marked INCOMPLETE. For example, if P2 fails,
        /// conditionFailed becomes 2, P2 keeps its own results, and P3 is reported as not run
        /// because of P2.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retval = true;
            try
            {
                Ploss_N.Clear();
                subTestId = 1;
                var conditionFailed = 0;
                for (var cond = 0; cond < 3; cond++)
                {
                    // Only the first position asks ValComCheckForRepeatTC to perform its extra
                    // check.
                    isSSchkreq = false;
                    if (cond == 0)
                    {
                        isSSchkreq = true;
                    }
                    QITestResult ConditionRes = new QITestResult(string.Format("Condition: P{0}", cond + 1));
                    if (!retval)
                    {
                        if (_TestHaltAssertion != null)
                        {
                            // Builds the INCOMPLETE text from the halt assertion's decoded error
                            // element.
                            var (value, isDecoded, decodeStr) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedMsg(_TestHaltAssertion.assertionMsgElements, MsgDecodedEnum.TxRpFreePwrErr);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ConditionRes, _TestHaltAssertion, $"Couldn't able to execute due to {decodeStr} in P{conditionFailed} execution");
                            ConditionRes.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                        else
                        {
                            ConditionRes.UpdateTestDesc($"Couldn't able to execute due to Incomplete execution at P{conditionFailed}");
                            ConditionRes.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        retval = ValidateInPow1TC(ConditionRes, QiPktData);
                        if (!retval)
                            conditionFailed = cond + 1;
                    }
                    testobj.AddTest(ConditionRes);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Runs even after a caught exception. PrectAverage and itest5 are the instances
                // from the last position that ran, which is where the cross-position results are
                // written.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { PrectAverage, itest5});
            }
            return retval;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            
        }
        #endregion

        /// <summary>
        /// Validates one position. It finds the position's start and stop assertions, validates the
        /// window between them, and rolls the subresults into ConditionRes. It returns false when
        /// the stop is a Fail or is missing, which halts the later positions.
        /// </summary>
        private bool ValidateInPow1TC(QITestResult ConditionRes, QIvalidationhelper QiPktData)
        {
            bool retval = true;
            try
            {
                ResetItest();
                plossDataModel = new PlossDataModel();
                // The comparison is >= rather than >, so an Add_Management stop for one position
                // can also serve as the start of the next.
                AssersionMsg TestStartAsrt = QiPktData.FWassersionMsgs.Find(x => x.testStatus == TestStatus.Add_Management && x.iMsgInd >= LastIndex);
                if (TestStartAsrt != null)
                {

                    StartIndex = TestStartAsrt.iMsgInd;
                    LastIndex = TestStartAsrt.iMsgInd;
                    // A stop is the first Pass, Fail or Add_Management assertion after this
                    // condition's start. Either one closes the current position's window.
                    AssersionMsg TestStopAsrt = QiPktData.FWassersionMsgs.Find(x => (x.testStatus == TestStatus.Fail || x.testStatus == TestStatus.Pass || x.testStatus == TestStatus.Add_Management) && x.iMsgInd > LastIndex);

                    if (TestStopAsrt != null)
                    {
                        // The stop index becomes the new cursor, so the next position searches
                        // after this window.
                        LastIndex = TestStopAsrt.iMsgInd;
                        StopIndex = LastIndex;
                        EnterToValidation(ConditionRes, QiPktData, TestStopAsrt);
                        // The window is still validated before a Fail stop halts the run, so this
                        // position's results are reported.
                        if (TestStopAsrt.testStatus == TestStatus.Fail)
                        {
                            _TestHaltAssertion = TestStopAsrt;
                            retval = false;
                        }
                    }
                    else
                    {
                        // With no stop assertion, the window runs to the last captured message and
                        // the position counts as failed.
                        LastIndex = QiPktData.allmgs.Last().iMsgInd;
                        StopIndex = LastIndex;
                        EnterToValidation(ConditionRes, QiPktData, TestStopAsrt);
                        retval = false;
                    }
                }
                else
                {
                    ConditionRes.UpdateTestResult(TestResult.INCOMPLETE);
                    ConditionRes.UpdateTestDesc("Start Assertion was not found");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " => Start Assertion is not found at " + ConditionRes.TestName);
                }

                subTestId++;
                // itest1 to itest4 and PLA2TimeInterval are rolled into each position's result.
                // itest5 and PrectAverage are rolled up once, in ValidateSubTest.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(ConditionRes, new List<QITestResult>() { itest1, itest2, itest3, itest4, PLA2TimeInterval });

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return retval;
        }
       
        /// <summary>
        /// Runs the checks for one window. Both ping-detected assertions must pass before anything
        /// else runs.
        /// </summary>
        private void EnterToValidation(QITestResult ConditionRes, QIvalidationhelper QiPktData, AssersionMsg TestStopAsrt)
        {
            try
            {
                bool IsInfoReqRecieved = CheckPingDetectedAssr(QiPktData, itest1, ref StartIndex, ref StopIndex);
                if (IsInfoReqRecieved)
                {
                    // Stores this position's window data in the helper's tcParams before calling
                    // the shared repeat-test check, which may read them.
                    QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                    QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                    QiPktData.tcParams.TestStopInd = LastIndex;
                    ObjComm.obj_MPPhelper_2_2.ValComCheckForRepeatTC(QiPktData, ConditionRes, testCase, isSSchkreq);
                    // Keeps only packets strictly between the two bounds. The bounds may already
                    // have been narrowed by CheckPingDetectedAssr.
                    List<QIMsg> qiPkts360 = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StartIndex && x.iMsgInd < StopIndex);
                    // May replace the packet list and set cloakInterruptExitIndex, which
                    // ValidationSteps uses as a new start.
                    qiPkts360 = ObjComm.obj_MPPhelper.UpdateCloakInterruptPackets(QiPktData, qiPkts360, StartIndex, StopIndex, ref cloakInterruptExitIndex);
                    if (qiPkts360 != null && qiPkts360.Count > 0)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ConditionRes, qiPkts360.First().GlobalPktIndex, qiPkts360.First().dStartTime, qiPkts360.Last().dStartTime, $"Packets range from {qiPkts360.First().dStartTime} s" + $" to {qiPkts360.Last().dStartTime} s");
                        ValidationSteps(QiPktData, qiPkts360);
                    }
                    // Records this position's stop assertion in the helper. It is null when the
                    // window ran to the end of the trace.
                    QiPktData.tcParams.TestStartAssertion = TestStopAsrt;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Looks up the 128 kHz and 360 kHz assertions inside the window and records their status
        /// on itest1. The 360 kHz check runs only when the 128 kHz check passes. Both StInd and
        /// SpInd are by-ref aliases of the window fields and may be moved.
        /// </summary>
        private bool CheckPingDetectedAssr(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, ref int SpInd)
        {
            bool retval = false;
            try
            {
                (_128kHzAssertion, _360kHzAssertion) = ObjComm.obj_MPPhelper.UpdatePingDetectedAssr(QiPktData, StInd, ref SpInd);

                retval = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                if (retval)
                {
                    retval = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, MethodBase.GetCurrentMethod().Name + ex);
            }
            return retval;
        }

        /// <summary>
        /// Gives each position fresh result objects, labels itest1 with the position number, and
        /// clears the cloak exit index so one position's values never carry into the next.
        /// </summary>
        private void ResetItest()
        {
            try
            {
                itest1 = new QITestResult("Verify PLAP_2 Packet PTx and PRx at P" + subTestId.ToString(), 1);
                itest2 = new QITestResult("Verify Control Stablizes", 2);
                itest3 = new QITestResult("Verify PLA_2 packets", 3);
                itest4 = new QITestResult("Validate PLAP_2 PRx with Eco-System Parameter", 4);
                itest5 = new QITestResult("Validate Ploss_ave,RX_P2 > Ploss_ave,RX_P1, Ploss_ave,RX_P1 > Ploss_ave,RX_P3", 5);
                PLA2TimeInterval = new QITestResult("Validate PLA2 Time interval, Limit [<= 2050 ms]", 6);
                PrectAverage = new QITestResult("Validate Prect Average", 7);
                cloakInterruptExitIndex = -1;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }
       

        /// <summary>
        /// Runs the ordered window steps: the PLAP_2 exchange, control stability, the PLA_2 count,
        /// then averages and range checks. Each step moves StartIndex forward for the next one.
        /// </summary>
        private void ValidationSteps(QIvalidationhelper QiPktData, List<QIMsg> qiPkts360)
        {
            try
            {
                bool retval = GetPLAP2Packets_Step_3_4_5(QiPktData);
                if (retval)
                {
                    // Stability is checked from the cloak-interrupt exit when there is one.
                    // Otherwise it is checked from the PLAP_2 index.
                    StartIndex = cloakInterruptExitIndex == -1 ? StartIndex : cloakInterruptExitIndex;
                    powerStalisedIndex = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StartIndex, QiPktData.allmgs, itest2, out _, StopIndex);
                    if (itest2.TestResult == TestResult.PASS && powerStalisedIndex >= 0)
                    {
                        StartIndex = powerStalisedIndex;
                        // Looks for PLA_2 packets after stabilization within the window, asking
                        // for RecordLength of them, and returns them in PlaMsgList.
                        retval = ObjComm.obj_MPPhelper.VerifyPktCntWithMsgType(itest3, qiPkts360, out PlaMsgList, StartIndex, StopIndex, MsgType.Power_Loss_Accounting_2, RecordLength);
                        if (retval)

                        {
                            // The averages must be computed first, because UpdatePloassAverage
                            // subtracts PRECT_AVE from PPR_AVE.
                            UpdatePrect_RP_Average_Step_8();
                            ValidatePLAPPRx();
                            UpdatePloassAverage();
                            // The cross-position comparison runs only while the third position is
                            // validated, and only if all three positions stored a loss.
                            if (subTestId == 3)
                            {
                                if (Ploss_N.Count == 3)
                                {
                                    UpdatePassACCTS();
                                    // All three loss measurements take the first packet time of
                                    // P3's window as their timestamp.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Average_Power_Loss_P1_watt, qiPkts360.FirstOrDefault().dStartTime, PLoss_ave_RX_P1, Measurement_Unit.Watt));
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Average_Power_Loss_P2_watt, qiPkts360.FirstOrDefault().dStartTime, PLoss_ave_RX_P2, Measurement_Unit.Watt));
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Average_Power_Loss_P3_watt, qiPkts360.FirstOrDefault().dStartTime, PLoss_ave_RX_P3, Measurement_Unit.Watt));


                                }
                                else
                                {
                                    itest5.UpdateTestResult(TestResult.INCOMPLETE);
                                    itest5.UpdateTestDesc("[INC] Ploss couldn't capture for all 3 Positions");
                                }
                            }
                            ValidatePLA2TimeInterval();
                        }
                    }
                    else
                    {
                        // This branch runs when control did not stabilize, so the checks that
                        // depend on it are marked INCOMPLETE.
                        itest3.UpdateTestResult(TestResult.INCOMPLETE);
                        itest4.UpdateTestResult(TestResult.INCOMPLETE);
                        PLA2TimeInterval.UpdateTestResult(TestResult.INCOMPLETE);

                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Checks every gap between consecutive PLA_2 packets against 2050 ms. For example, packets
        /// at 10.000 s and 12.100 s give 2100 ms and fail, while a gap of exactly 2050 ms passes.
        /// With fewer than two packets there is no gap, and the result is PASS.
        /// </summary>
        private void ValidatePLA2TimeInterval()
        {
            var failureMsg = "";
            for (var i = 0; i < PlaMsgList.Count - 1; i++)
            {
                double firstTime = PlaMsgList[i].dStartTime;
                double secondTime = PlaMsgList[i + 1].dStartTime;

                // Calculate interval in ms  
                double intervalMs = (secondTime - firstTime) * 1000; 

                // Check if interval > 2050 ms 
                if (intervalMs > 2050)
                {
                    PLA2TimeInterval.UpdateTestResult(TestResult.FAIL);
                    failureMsg += $"Recorded Interval: {intervalMs} ms [{firstTime} s, {secondTime} s]\n";
                }
            }
            // PASS is set only when no interval exceeded the limit. Otherwise the text lists each
            // failing interval with its pair of times.
            if(string.IsNullOrEmpty(failureMsg) && PLA2TimeInterval.TestResult != TestResult.FAIL)
            {
                PLA2TimeInterval.UpdateTestDesc("All recorded PLA2 data packet interval are within the limits");
                PLA2TimeInterval.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                PLA2TimeInterval.UpdateTestDesc(failureMsg);
            }

            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PLA2TimeInterval, PlaMsgList.FirstOrDefault().GlobalPktIndex, PlaMsgList.FirstOrDefault().dStartTime, PlaMsgList.LastOrDefault().dStopTime);
        }

        /// <summary>
        /// Grades the cross-position losses. P2 must be strictly greater than P1, and P1 strictly
        /// greater than P3. For example, P1 0.5 W, P2 0.8 W and P3 0.3 W pass, while equal values
        /// fail. Each comparison is reported as Passed or Failed.
        /// </summary>
        private void UpdatePassACCTS()
        {
            try
            {
                // Copies the stored averages into the fields first, because the PRECT tolerance
                // check and the loss comparisons read those fields.
                UpdatePlossValues();
                PrectAverageCheck();
                bool PLoss_ave_RX_P2_greater = false;
                bool PLoss_ave_RX_P1_greater = false;
                if (PLoss_ave_RX_P2 > PLoss_ave_RX_P1)
                    PLoss_ave_RX_P2_greater = true;
                if (PLoss_ave_RX_P1 > PLoss_ave_RX_P3)
                    PLoss_ave_RX_P1_greater = true;

                string desc = $"PLoss_ave_RX_P1: {PLoss_ave_RX_P1} W, PLoss_ave_RX_P2: {PLoss_ave_RX_P2} W, PLoss_ave_RX_P3: {PLoss_ave_RX_P3} W\n";

                if (PLoss_ave_RX_P1_greater && PLoss_ave_RX_P2_greater)
                    itest5.UpdateTestResult(TestResult.PASS);
                else
                    itest5.UpdateTestResult(TestResult.FAIL);

                desc += $"PLoss_ave_RX_P2 > PLoss_ave_RX_P1";
                if (!PLoss_ave_RX_P2_greater)
                    desc += " => Failed \n";
                else
                    desc += " => Passed \n";
                desc += $"PLoss_ave_RX_P1 > PLoss_ave_RX_P3";

                if (!PLoss_ave_RX_P1_greater)
                    desc += " => Failed \n";
                else
                    desc += " => Passed \n";
                itest5.UpdateTestDesc(desc);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Copies each position's averages from Ploss_N, rounded to three decimals. A missing or
        /// null entry leaves that position's fields unchanged.
        /// </summary>
        private void UpdatePlossValues()
        {
            try
            {
                int TotalSubTest = 3;
                for (int i = 1; i <= TotalSubTest; i++)
                {
                    if (Ploss_N.TryGetValue(i, out PlossDataModel value))
                    {
                        if (value != null)
                        {
                            switch (i)
                            {
                                case 1:
                                    PRECT_ave_P1 = Math.Round(value.PRECT_AVE, 3);
                                    PLoss_ave_RX_P1 = Math.Round(value.PLoss_ave_RX_Pn, 3);
                                    break;
                                case 2:
                                    PRECT_ave_P2 = Math.Round(value.PRECT_AVE, 3);
                                    PLoss_ave_RX_P2 = Math.Round(value.PLoss_ave_RX_Pn, 3);
                                    break;
                                case 3:
                                    PRECT_ave_P3 = Math.Round(value.PRECT_AVE, 3);
                                    PLoss_ave_RX_P3 = Math.Round(value.PLoss_ave_RX_Pn, 3);
                                    break;
                                default:
                                    break;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Stores the loss for the current position as PPR_AVE minus PRECT_AVE. For example, 5.2 W
        /// minus 4.9 W gives 0.3 W. Dictionary.Add throws on a repeated key, and that exception is
        /// caught and logged here.
        /// </summary>
        private void UpdatePloassAverage()
        {
            try
            {
                switch (subTestId)
                {
                    case 1:
                    case 2:
                    case 3:
                        plossDataModel.PLoss_ave_RX_Pn = plossDataModel.PPR_AVE - plossDataModel.PRECT_AVE;
                        Ploss_N.Add(subTestId, plossDataModel);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Grades the PRx fields of PLAP_2. Average and maximum drift must lie strictly between -2
        /// and 2, active error strictly between -0.2 and 0.2, and the valid flag must equal 1. A
        /// missing valid flag leaves pRxValidFlag false, so the check fails.
        /// </summary>
        private void ValidatePLAPPRx()
        {
            try
            {
                var resp = "";
                resp += VerifyValueInRange(-2, 2, MsgDecodedEnum.PRxAvgDrift, out bool pRxAvgDriftValid);
                resp += VerifyValueInRange(-2 , 2 , MsgDecodedEnum.PRxMaxDrift, out bool pRxMaxDriftValid);
                resp += VerifyValueInRange(-0.2, 0.2, MsgDecodedEnum.PRxActiveErr, out bool pRxActErrValid);
                bool pRxValidFlag = false;
                var pRxValidFlagEle = ObjComm.obj_MPPhelper.GetQIdecodedElement(PLAP2PRx.iMsgElements, MsgDecodedEnum.PRxValid);
                if (pRxValidFlagEle != null)
                {
                    var pRxValidFlagValue = pRxValidFlagEle.DecodedVal;
                    resp += $"Recorded Value for {EnumHelper.GetEnumDescription(MsgDecodedEnum.PRxValid)} is {pRxValidFlagValue}, Expected value: 1";
                    pRxValidFlag = pRxValidFlagValue == 1 ? true : false;
                }
                
                if (pRxValidFlag && pRxAvgDriftValid && pRxMaxDriftValid && pRxActErrValid)
                    itest4.UpdateTestResult(TestResult.PASS);
                else
                    itest4.UpdateTestResult(TestResult.FAIL);

                itest4.UpdateTestDesc(resp);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, PLAP2PRx);
               

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Appends one line of result text for a decoded PLAP_2 PRx field and sets retval true only
        /// for a value strictly inside the bounds. For example, 1.99 passes against [-2, 2] while
        /// 2.0 fails. A missing field yields a not-found line and false.
        /// </summary>
        private string VerifyValueInRange(double minRange, double maxRange, MsgDecodedEnum msgDecoded, out bool retval)
        {
            var reponse = "";
            retval = false;
            try
            {
                var ele = ObjComm.obj_MPPhelper.GetQIdecodedElement(PLAP2PRx.iMsgElements, msgDecoded);
                var eleDesc = EnumHelper.GetEnumDescription(msgDecoded);
                if (ele != null)
                {
                    var eleValue = ele.DecodedVal;
                    reponse = $"Recorded Value for {eleDesc} is {eleValue}, Expected Range[{minRange}, {maxRange}] \n";
                    if (eleValue > minRange && eleValue < maxRange)
                        retval = true;
                }
                else
                    reponse = $"{eleDesc} field was not found on PLAP_2 \n";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return reponse;
        }

        /// <summary>
        /// Averages PPR and PRECT over the first RecordLength PLA_2 packets and stores both
        /// averages in this position's model. If the list is shorter than RecordLength, indexing
        /// throws, and the exception is logged here while the model's averages are left unset.
        /// </summary>
        private void UpdatePrect_RP_Average_Step_8()
        {
            try
            {
                List<double> ppr_avg = new List<double>();
                List<double> prect_avg = new List<double>();
                for (int i = 0; i < RecordLength; i++)
                {
                    ppr_avg.Add(PlaMsgList[i].iMsgElements.GetMsgElement(MsgDecodedEnum.PPR).DecodedVal);
                    prect_avg.Add(PlaMsgList[i].iMsgElements.GetMsgElement(MsgDecodedEnum.PRECT).DecodedVal);
                }

                plossDataModel.PPR_AVE = ppr_avg.Average();
                plossDataModel.PRECT_AVE = prect_avg.Average();
                itest3.UpdateTestDesc($"PPR_AVE: {plossDataModel.PPR_AVE} W, PRECT_AVE: {plossDataModel.PRECT_AVE} W");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Finds the PLAP_2 PTx packet within the window, then its matching response, then the PRx
        /// packet. It returns true only when all three are found and pass validation.
        /// </summary>
        private bool GetPLAP2Packets_Step_3_4_5(QIvalidationhelper qiPktData)
        {
            bool retval = false;
            try
            {
                // STEP 3
                var PLAP2PTxPkt = ObjComm.obj_MPPhelper.ValidatePacket(qiPktData.allmgs, MsgType.PRU_PTx_Static_DynamicNegotiationPhase, MsgDecodedEnum.TransmitterPacketType, 0x0D, itest1, StartIndex, StopIndex, out bool Valres, "", true, MsgCategory.PTx);

                // STEP4
                if (PLAP2PTxPkt != null && Valres)
                {
                    PLAP2PTx = ObjComm.obj_MPPhelper.GetQImessageResponse(qiPktData.qIMsgs, PLAP2PTxPkt, MsgDecodedEnum.PLAP2PTxPRxID, MsgDecodedEnum.PRxInfoPacketSent);
                    if (PLAP2PTx != null)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, PLAP2PTx, $"{EnumHelper.GetPacketShortForm(PLAP2PTx.msgType)} PTx packet found at {PLAP2PTx.dStartTime} s\n" + $"{EnumHelper.GetEnumDescription(MsgDecodedEnum.PLAP2PTxPRxID)}: {PLAP2PTx.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.PLAP2PTxPRxID).DecodedVal}");
                        itest1.UpdateTestDesc("");
                        // Searches the window for the PRx packet whose info-sent field decodes to
                        // 0.
                        PLAP2PRx = ObjComm.obj_MPPhelper.ValidatePacket(qiPktData.allmgs, MsgType.PRU_PRx_PID, MsgDecodedEnum.PRxInfoPacketSent, 0, itest1, StartIndex, StopIndex, out Valres, "PRx", true, MsgCategory.PRx);
                        // StartIndex moves to the PTx packet as soon as its response is found,
                        // even when the PRx search then fails.
                        StartIndex = PLAP2PTx.iMsgInd;
                        if (PLAP2PRx != null && Valres)
                        {
                            // The window now starts at the later of the two packets. For example,
                            // PTx at index 120 and PRx at index 125 give 125.
                            StartIndex = PLAP2PRx.iMsgInd > PLAP2PTx.iMsgInd ? PLAP2PRx.iMsgInd : PLAP2PTx.iMsgInd;
                            retval = true;
                        }
                    }
                }
                

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return retval;
        }

        /// <summary>
        /// Compares the P2 and P3 PRECT averages against P1 with tolerance argument 5, which the
        /// result text reports as ±5%. Both comparisons must hold for PASS.
        /// </summary>
        private void PrectAverageCheck()
        {
            var p1p2 = ObjComm.obj_MPPhelper_2_2.IsWithinTolerance(PRECT_ave_P1, PRECT_ave_P2, 5);
            var p1p3 = ObjComm.obj_MPPhelper_2_2.IsWithinTolerance(PRECT_ave_P1, PRECT_ave_P3, 5);
            PrectAverage.UpdateTestDesc("P1: " + UnitFormatter.FormatValue(PRECT_ave_P1, Measurement_Unit.Watt) + ", P2: " + UnitFormatter.FormatValue(PRECT_ave_P2, Measurement_Unit.Watt) + ", P3: " + UnitFormatter.FormatValue(PRECT_ave_P3, Measurement_Unit.Watt));
            if(p1p2 && p1p3)
            {
                PrectAverage.UpdateTestResult(TestResult.PASS);
                PrectAverage.UpdateTestDesc("PRECT_AVE from Tests P2 and P3 are within ±5% of PRECT_AVE from Test P1");
            }
            else
            {
                PrectAverage.UpdateTestResult(TestResult.FAIL);
                PrectAverage.UpdateTestDesc("PRECT_AVE from Tests P2 and P3 are not within ±5% of PRECT_AVE from Test P1");
            }
        }
    }
}
