/*
 * Runs and checks a three-position FOD power-loss test. ExecuteTestcase starts the tester service,
 * launches the FOD test command and wraps the captured message log in one QIvalidationhelper;
 * ValidateTest then checks that log. ValidateSubTest splits the log into condition windows P1 to
 * P3, each running from a firmware start assertion to the next pass, fail or start assertion, and
 * LastIndex carries the search position from one window to the next. Inside a window the
 * ping-detected assertions, the PLAP PTx and PRx packets, control stabilisation and the PLA
 * packets are checked in that order, each step moving StartIndex forward. Each position's averaged
 * power loss goes into Ploss_N, and after the third position the three values are compared against
 * each other.
 */
using AppFrameWork;
using DorvoNor;
using ElteNor;
using WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Windows.Forms.DataVisualization.Charting;

namespace WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test { 
    public class TD_1_12_2_1_MPP_PRX_FOD_MPLA_PARAM_CHECK : iTestCase
    {

        #region variables
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// ExecuteTestcase adds one helper to this list, and ValidateTest only ever reads its first
        /// entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// PLAPPTx and PLAPPRx hold the packets found by GetPLAPPackets_Step_3_4_5 for the current
        /// position; VerifyValueInRange reads PLAPPRx, so it is only meaningful after that search
        /// has succeeded.
        /// </summary>
        private QIMsg PLAPPTx = null;
        private QIMsg PLAPPRx = null;

        /// <summary>
        /// Filled by VerifyPktCntWithMsgType; UpdatePrect_RP_Average_Step_8 reads its first
        /// RecordLength entries.
        /// </summary>
        private List<QIMsg> PlaMsgList = null;
        private int _360AssertionIndex = -1;
        /// <summary>
        /// StartIndex and StopIndex bound the message-index window shared by every validation step;
        /// the steps only ever move StartIndex forward within the window.
        /// </summary>
        private int powerStalisedIndex = -1;
        private int StartIndex = -1;
        private int StopIndex = -1;
        /// <summary>
        /// One-based position number; it is incremented after each ValidateInPow1TC call, so while
        /// condition Pn is being validated it equals n.
        /// </summary>
        private int subTestId = 1;
        /// <summary>
        /// Number of PLA packets required by the count check and averaged for PPR_AVE and
        /// PRECT_AVE.
        /// </summary>
        private int RecordLength = 10;

        /// <summary>
        /// Rounded per-position losses set by UpdatePlossValues; a position missing from Ploss_N
        /// leaves its field at its previous value, 0 at first.
        /// </summary>
        private double PLoss_ave_RX_P1=0, PLoss_ave_RX_P2=0, PLoss_ave_RX_P3 = 0;

        private PlossDataModel plossDataModel = null;
        /// <summary>
        /// Keyed by position number 1 to 3; a position is stored only when all of its validation
        /// steps reached the loss calculation.
        /// </summary>
        public Dictionary<int, PlossDataModel> Ploss_N = new Dictionary<int, PlossDataModel>();


        /// <summary>
        /// Message index where the previous condition window ended; the next window's start search
        /// begins here.
        /// </summary>
        private int LastIndex = 0;

        /// <summary>
        /// These results are replaced by ResetItest at the start of each condition, so every
        /// condition collects its own step results.
        /// </summary>
        QiDataResultsModel.QITestResult itest1 = new QiDataResultsModel.QITestResult("Verify PLAP Packet PTx and PRx", 1);
        QiDataResultsModel.QITestResult itest2 = new QiDataResultsModel.QITestResult("Verify Control Stablises", 2);
        QiDataResultsModel.QITestResult itest3 = new QiDataResultsModel.QITestResult("Verify PLA packets", 3);
        QiDataResultsModel.QITestResult itest4 = new QiDataResultsModel.QITestResult("Validate PLAP PRx with Eco-System Parameter", 4);
        QiDataResultsModel.QITestResult itest5 = new QiDataResultsModel.QITestResult("Validate Ploss_ave,RX_P2 > Ploss_ave,RX_P1, Ploss_ave,RX_P1 > Ploss_ave,RX_P3", 5);
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Set when a window ends on a fail assertion; its reason code is reported for the
        /// positions that are then not run.
        /// </summary>
        AssersionMsg _TestHaltAssertion = null;


        #endregion
        public TD_1_12_2_1_MPP_PRX_FOD_MPLA_PARAM_CHECK()
        {
            // Takes the shared tester communication object that every later call goes through.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // These are static settings on MPP_Helper, so they stay in effect for anything else in
            // the process that reads them.
            MPP_Helper.enableFWAssertion = true;
            MPP_Helper.isMainCheckReq = false;
        }
        public bool ExecuteTestcase()
        {
            bool ret = false;

            ObjComm.Start_Service(testCase.TestId, null);
            CoilType Rx_coilIndex = CoilType.MPP_COIL;

            // Overall capture timeout, three times the wait constant for a transmitter that does
            // not stabilise.
            int ExeTimeOutMs = (Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * 3);


            ObjComm.startTestCase_MPP(TEST_CASE_TASK.TEST_CASE_TASK_FOD, TEST_CASE_COMMAND.TEST_CASE_COMMAND_FOD_VERIFY_FOLLOW_ON_FORMATION_RCV_PARAM_1, MPP_TestCase_Phase_TPT.PHSAE1, true);

            ObjComm.waitforvalidMsgs(10, ExeTimeOutMs, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // The whole captured log is stored as subtest 1 on the MPP coil; all three positions
            // are later cut from this one log.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST_1, Rx_coilIndex));

            ObjComm.Stop_Service(testCase.TestId, null);

            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;

            // An empty helper list means ExecuteTestcase did not get as far as capturing messages.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest aggregated onto the same result
                // object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return ret;
        }

        public bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = true;
           
            try
            {
                
                // The loss table and position counter are reset so a repeated validation starts at
                // P1 again.
                Ploss_N.Clear();
                subTestId = 1;
                int _failedIndex = 0;
                // One pass per position P1 to P3, each producing its own condition result.
                for (int i = 0; i < 3; i++)
                {
                    QiDataResultsModel.QITestResult ConditionRes = new QiDataResultsModel.QITestResult(string.Format("Condition: P{0}", i + 1));

                    // After a position fails, the later positions are not validated; they are
                    // marked INCOMPLETE and reference the failed position number.
                    if (!status)
                    {
                        if (_TestHaltAssertion != null)
                        {
                            (double decVal, bool isrejectset1, string rejectmsg1) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedMsg(_TestHaltAssertion.assertionMsgElements, MsgDecodedEnum.REASON_CODE);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ConditionRes, _TestHaltAssertion, string.Format("Couldn't able to execute due to {0} in P{1} execution", rejectmsg1, _failedIndex));
                            ConditionRes.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                        else
                        {
                            ConditionRes.UpdateTestDesc(string.Format("Couldn't able to execute due to Incomplete execution at P{0}", _failedIndex));
                            ConditionRes.UpdateTestResult(TestResult.INCOMPLETE);
                            
                        }

                    }

                    else
                    {
                        status = ValidateInPow1TC(ConditionRes, QiPktData);
                        // The failed position is stored one-based, e.g. a failure in the second
                        // pass (i = 1) records P2.
                        if (!status)
                            _failedIndex = i + 1;
                    }


                    testobj.AddTest(ConditionRes);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // In finally so that the cross-position check itest5 is merged even after an
                // exception; it is the instance created by the last ResetItest.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QiDataResultsModel.QITestResult>() { itest5 });

            }

            return status;
        }

        // subtest 1 main function

        private bool ValidateInPow1TC(QiDataResultsModel.QITestResult ConditionRes, QIvalidationhelper QiPktData)
        {
            bool status = true;
            try
            {
                ResetItest();
                plossDataModel = new PlossDataModel();
                // Uses >= so that a start assertion which closed the previous window also opens
                // this one; for example, a window stopped by a START at index 300 makes the next
                // window start at 300.
                var TestStartAssertion = QiPktData.FWassersionMsgs.Find(x => x.testStatus == TestStatus.TEST_STATUS_START && x.iMsgInd >= LastIndex);
                if (TestStartAssertion != null)
                {
                    StartIndex = TestStartAssertion.iMsgInd;
                    LastIndex = StartIndex;
                    // The stop marker is the first pass, fail or start assertion after the start
                    // assertion, whichever comes first in list order.
                    var TestStopAssertion = QiPktData.FWassersionMsgs.Find(x => (x.testStatus == TestStatus.TEST_STATUS_PASS || x.testStatus == TestStatus.TEST_STATUS_FAIL || x.testStatus == TestStatus.TEST_STATUS_START) && x.iMsgInd > LastIndex);
                    if (TestStopAssertion != null)
                    {
                        LastIndex = TestStopAssertion.iMsgInd;
                        StopIndex = LastIndex;
                        EnterToValidation(ConditionRes, QiPktData, TestStopAssertion);
                        // A fail assertion still lets this position be validated, but stops the
                        // later positions and keeps the assertion for their descriptions.
                        if (TestStopAssertion.testStatus == TestStatus.TEST_STATUS_FAIL)
                        {
                            _TestHaltAssertion = TestStopAssertion;
                            status = false;
                        }
                    }
                    else
                    {
                        // With no closing assertion the window runs to the last captured message,
                        // and status becomes false so no later position is tried.
                        LastIndex = QiPktData.allmgs.Last().iMsgInd;
                        StopIndex = LastIndex;
                        EnterToValidation(ConditionRes, QiPktData, TestStopAssertion);
                        status = false;
                    }

                }
                else
                {
                    // status stays true here, so the next position still searches for its own
                    // start assertion.
                    ConditionRes.UpdateTestResult(TestResult.INCOMPLETE);
                    ConditionRes.UpdateTestDesc("Start Assertion was not found");
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " => Start Assertion is not found at " + ConditionRes.TestName);
                }

                // Incremented only after this position's checks, which rely on subTestId being the
                // current position number.
                subTestId = subTestId + 1;
                // Merges the four step results into this condition's result.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(ConditionRes, new List<QiDataResultsModel.QITestResult>() { itest1, itest2, itest3, itest4 });
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return status;
        }
        private void EnterToValidation(QiDataResultsModel.QITestResult ConditionRes, QIvalidationhelper QiPktData, AssersionMsg TestStopAsrt)

        {
            try
            {
                // The assertion checks receive StartIndex and StopIndex by ref and may move them
                // before the packet window is cut.
                bool res = CheckPingDetectedAssr(QiPktData, itest1, ref StartIndex, ref StopIndex);
                if (res)
                {
                    QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                    QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                    // The helper state gets this window's ping assertions and stop index before
                    // the shared repeat-test checks run.
                    QiPktData.tcParams.TestStopInd = LastIndex;

                    ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, ConditionRes, testCase, false);

                    // Both bounds are exclusive: with StartIndex 100 and StopIndex 250, packets
                    // with indices 101 to 249 are kept.
                    List<QIMsg> qiPkts360 = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StartIndex && x.iMsgInd < StopIndex);
                    if (qiPkts360 != null && qiPkts360.Count > 0)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ConditionRes, qiPkts360.First().GlobalPktIndex, qiPkts360.First().dStartTime, qiPkts360.Last().dStartTime, "Packets range from " + StaticHelpers.FormatTime(qiPkts360.First().dStartTime, Units.TIME_UNITS_SEC) + " to " + StaticHelpers.FormatTime(qiPkts360.Last().dStartTime, Units.TIME_UNITS_SEC));

                        ValidationSteps(QiPktData, qiPkts360);
                    }
                    // The stop assertion is kept as the start reference for later checks; it is
                    // null when the window ran to the end of the log.
                    QiPktData.tcParams.TestStartAssertion = TestStopAsrt;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        private void ResetItest()
        {
            try
            {
                // The label carries the current position, e.g. "at P2" while subTestId is 2.
                itest1 = new QiDataResultsModel.QITestResult("Verify PLAP Packet PTx and PRx at P" + subTestId.ToString(), 1);
                itest2 = new QiDataResultsModel.QITestResult("Verify Control Stablises", 2);
                itest3 = new QiDataResultsModel.QITestResult("Verify PLA packets", 3);
                itest4 = new QiDataResultsModel.QITestResult("Validate PLAP PRx with Eco-System Parameter", 4);
                itest5 = new QiDataResultsModel.QITestResult("Validate Ploss_ave,RX_P2 > Ploss_ave,RX_P1, Ploss_ave,RX_P1 > Ploss_ave,RX_P3", 5);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private void ValidationSteps(QIvalidationhelper QiPktData, List<QIMsg> qiPkts360)
        {

            try
            {
                // #Step 3 #Step 4 #Step 5
                bool status = GetPLAPPackets_Step_3_4_5(QiPktData);
                // Stabilisation and PLA checks run only after the PLAP PTx/PRx pair has been
                // found; otherwise items 2 to 4 are left unchanged.
                if (status)
                {
                    // #Step 6 #Step 7
                    powerStalisedIndex = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StartIndex, QiPktData.allmgs, itest2, out AssersionMsg ctrlstsMsg, StopIndex);
                    if (itest2.TestResult == TestResult.PASS && powerStalisedIndex >= 0)
                    {
                        // PLA packets are counted and taken only from the stabilisation point
                        // onward.
                        StartIndex = powerStalisedIndex;
                        status = ObjComm.obj_MPPhelper.VerifyPktCntWithMsgType(itest3, qiPkts360, out PlaMsgList, StartIndex, StopIndex, MsgType.Power_Loss_Accounting, RecordLength);                        
                        if (status)
                        {
                            // Order matters: the averages must exist before the loss is computed
                            // and stored in Ploss_N.
                            UpdatePrect_RP_Average_Step_8();
                            ValidatePLAPPRx();
                            UpdatePloassAverage();

                            // The comparison runs once, while validating the third position, and
                            // needs losses from all three positions.
                            if (subTestId == 3)
                            {
                                if (Ploss_N.Count == 3)
                                    UpdatePassACCTS();
                                else
                                {
                                    itest5.UpdateTestResult(TestResult.INCOMPLETE);
                                    itest5.UpdateTestDesc("[INC] Ploss couldn't capture for all 3 Positions");
                                }

                            }



                        }
                    }
                    else
                    {
                        // Reached when stabilisation did not pass, so the PLA and PRx parameter
                        // checks could not be run.
                        itest3.UpdateTestResult(TestResult.INCOMPLETE);
                        itest4.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private void UpdatePassACCTS()
        {

            try
            {
                // Loads the rounded losses from Ploss_N before comparing.
                UpdatePlossValues();
                bool part1 = false;
                bool part2 = false;


                // Both comparisons are strict: with P1 0.5, P2 0.8 and P3 0.3 both pass, while P1
                // equal to P3 fails the second part.
                if (PLoss_ave_RX_P2 > PLoss_ave_RX_P1)
                    part1 = true;

                if (PLoss_ave_RX_P1 > PLoss_ave_RX_P3)
                    part2 = true;

                string Message = $"PLoss_ave_RX_P1: {PLoss_ave_RX_P1}, PLoss_ave_RX_P2: {PLoss_ave_RX_P2}, PLoss_ave_RX_P3: {PLoss_ave_RX_P3} \n";
               

                // Both orderings must hold for PASS; the description still lists each part's
                // outcome.
                if (part2 & part1)
                    itest5.UpdateTestResult(TestResult.PASS);
                else
                    itest5.UpdateTestResult(TestResult.FAIL);

                Message += "PLoss_ave_RX_P2 > PLoss_ave_RX_P1";

                if (!part1)
                    Message += " => Failed \n";
                else
                    Message += " => Passed \n";

                Message += "PLoss_ave_RX_P1 > PLoss_ave_RX_P3";

                if (!part2)
                    Message += " => Failed \n";
                else
                    Message += " => Passed \n";
               

                itest5.UpdateTestDesc(Message);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private void UpdatePlossValues()
        {
            try
            {
                int MAX_POSITIONS = 3;
                for (int positionNumber = 1; positionNumber <= MAX_POSITIONS; positionNumber++)
                {
                    // A missing or null entry leaves that position's field unchanged.
                    if (Ploss_N.TryGetValue(positionNumber, out var outerValue) && outerValue != null)
                    {
                        // Assign values to PLoss_ave_RX_P1, PLoss_ave_RX_P2, and PLoss_ave_RX_P3 based on the position number
                        switch (positionNumber)
                        {
                            case 1:
                                // Rounded to three decimals, so the comparisons work on rounded
                                // values, e.g. 0.30049 becomes 0.3.
                                PLoss_ave_RX_P1 = Math.Round(outerValue.PLoss_ave_RX_Pn,3);
                                break;
                            case 2:
                                PLoss_ave_RX_P2 = Math.Round(outerValue.PLoss_ave_RX_Pn,3);
                                break;
                            case 3:
                                PLoss_ave_RX_P3 = Math.Round(outerValue.PLoss_ave_RX_Pn,3);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }

        }

        private void UpdatePloassAverage()
        {
            try
            {
                // Values of subTestId outside 1 to 3 store nothing, and Dictionary.Add throws on a
                // key that is already present, which the catch below logs.
                switch (subTestId)
                {
                    case 1:
                        {
                            // Loss is the averaged power-control-error value minus the averaged
                            // rectified power, e.g. 5.2 minus 4.9 gives 0.3.
                            plossDataModel.PLoss_ave_RX_Pn = plossDataModel.PPR_AVE - plossDataModel.PRECT_AVE;
                            Ploss_N.Add(subTestId, plossDataModel);
                            break;
                        }
                    case 2:
                        {
                            plossDataModel.PLoss_ave_RX_Pn = plossDataModel.PPR_AVE - plossDataModel.PRECT_AVE;
                            Ploss_N.Add(subTestId, plossDataModel);
                            break;
                        }
                    case 3:
                        {
                            plossDataModel.PLoss_ave_RX_Pn = plossDataModel.PPR_AVE - plossDataModel.PRECT_AVE;
                            Ploss_N.Add(subTestId, plossDataModel);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }

        }

        private void ValidatePLAPPRx()
        {
            try
            {

                string outMessage = string.Empty;
                // Each check appends one line to the description; all three fields must lie within
                // their ranges for itest4 to pass.
                outMessage += VerifyValueInRange(-16.384, 16.3835, MsgDecodedEnum.GCOIL_R_ESTIMATE_CALIBRATED1, out bool retval1);
                outMessage += VerifyValueInRange(-16.384, 16.3835, MsgDecodedEnum.GCOIL_R_ESTIMATE_CALIBRATED2, out bool retval2);
                outMessage += VerifyValueInRange(-3.2768, 3.2767, MsgDecodedEnum.INCREMENTAL_POWER_CHANGE, out bool retval3);

                if (retval1 && retval2 && retval3)
                {
                    itest4.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.FAIL);
                }

                itest4.UpdateTestDesc(outMessage);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, PLAPPRx, "");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private string VerifyValueInRange(double minRange, double maxRange, MsgDecodedEnum msgDecoded, out bool retval)
        {

            string retstr = "";
            retval = false;

            try
            {
                // Reads from PLAPPRx, so this depends on the packet found in step 3-5.
                QIMsgElement qIMsg = ObjComm.obj_MPPhelper.GetQIdecodedElement(PLAPPRx.iMsgElements, msgDecoded);
                if (qIMsg != null)
                {
                    // The raw parameter is cast to a signed 16-bit value before the helper
                    // converts it.
                    short rawValue = (short)qIMsg.ParamValue;
                    double convertedVal = ObjComm.obj_MPPhelper.EcoSystemParameterAlphaFMDC_GcoilRxTx(rawValue, msgDecoded);
                    retstr = $"Recorded Value for {msgDecoded} is {convertedVal}, Expected Range[{minRange} ~ {maxRange}] \n";
                    // Bounds are exclusive: a converted value equal to -16.384 or 16.3835 fails
                    // the check.
                    if (convertedVal > minRange && convertedVal < maxRange)
                        retval = true;
                }
                else
                {
                    // A missing field leaves retval false, so itest4 fails.
                    retstr = $"{msgDecoded} field was not found on PLAP \n";
                }




            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }

            return retstr;
        }

        private void UpdatePrect_RP_Average_Step_8()
        {
            try
            {
                List<double> PPR_AVE = new List<double>(), PRECT_AVE = new List<double>();
                // Takes the first RecordLength packets; a shorter PlaMsgList throws, the catch
                // logs it and both averages stay at zero.
                for (int i = 0; i < RecordLength; i++)
                {
                    // PPR_AVE is built from the power control error value and PRECT_AVE from the
                    // rectified power value of each PLA packet.
                    PPR_AVE.Add(PlaMsgList[i].iMsgElements.GetMsgElement(MsgDecodedEnum.POWER_CONTROL_ERROR_VALUE).DecodedVal);
                    PRECT_AVE.Add(PlaMsgList[i].iMsgElements.GetMsgElement(MsgDecodedEnum.RECT_POWER_CALC_VALUE).DecodedVal);
                }
                plossDataModel.PPR_AVE = PPR_AVE.Average();
                plossDataModel.PRECT_AVE = PRECT_AVE.Average();
                itest3.UpdateTestDesc($"PPR_AVE: {plossDataModel.PPR_AVE}, PRECT_AVE: {plossDataModel.PRECT_AVE}");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }

        }

        private bool GetPLAPPackets_Step_3_4_5(QIvalidationhelper qiPktData)
        {

            bool status = false;
            try
            {

                // Searches the window for the extended PLAP response carrying a phase angle lag
                // field, recording the outcome in itest1.
                QIMsg PLAP = ObjComm.obj_MPPhelper.ValidatePacket(qiPktData.allmgs, MsgType.Power_Loss_Accounting_Parameters_Extended, MsgDecodedEnum.PHASE_ANGLE_LAG, 3, itest1, StartIndex, StopIndex, out bool ispktfound, "", true, MsgCategory.MSG_RESPONSE);
                if (PLAP != null && ispktfound)
                {
                    // The PTx packet is located from the PLAP response and must exist before the
                    // PRx search.
                    PLAPPTx = ObjComm.obj_MPPhelper.GetQImessageResponse(qiPktData.qIMsgs, PLAP, MsgDecodedEnum.GCOIL_R_ESTIMATE_PTX, MsgDecodedEnum.PLAP_PRX_DATA);
                    if (PLAPPTx != null)
                    {
                        // Moving StartIndex to each found packet makes the PRx search and the
                        // stabilisation search start after it.
                        StartIndex = PLAPPTx.iMsgInd;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, PLAPPTx, $"{PLAPPTx.msgType} PTx packet found at {StaticHelpers.FormatTime(PLAPPTx.dStartTime, Units.TIME_UNITS_SEC)} \n" + $"gcoil,r: {PLAPPTx.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.GCOIL_R_ESTIMATE_PTX).DecodedVal}");
                        itest1.UpdateTestDesc("");
                        // The PRx packet is searched from the PTx packet up to the window stop.
                        PLAPPRx = ObjComm.obj_MPPhelper.ValidatePacket(qiPktData.allmgs, MsgType.MSG_PLAP_PRX, MsgDecodedEnum.PLAP_PRX_DATA, 0, itest1, StartIndex, StopIndex, out ispktfound, "PRx", true, MsgCategory.MSG_RESPONSE);
                        if(PLAPPRx != null && ispktfound)
                        {
                            StartIndex = PLAPPRx.iMsgInd;
                            status = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return status;
        }

        /// <summary>
        /// The out parameters share names with the fields, so inside this method those names refer
        /// to the parameters and the fields are not assigned.
        /// </summary>
        private List<QIMsg> GetValidMessages(List<iMsg> qIPktData, List<QIMsg> qiMsgLst, out AssersionMsg _128kHzAssertion, out AssersionMsg _360kHzAssertion, QiDataResultsModel.QITestResult testObj)
        {
            List<QIMsg> retVal = new List<QIMsg>();
            _128kHzAssertion = null;
            _360kHzAssertion = null;

            try
            {
                if (qiMsgLst != null && qIPktData != null)
                {
                    int StInd = 0;
                    // FindLast takes the latest 128 kHz ping assertion in the whole log.
                    _128kHzAssertion = (AssersionMsg)qIPktData.FindLast(x => x.msgCategory == MsgCategory.ASSERTION_MESSAGE && x.msgType == MsgType.MSG_QUIETLPAT && x.operatingFreq == OperatingFrequency.OP_FREQ_128);
                    if (_128kHzAssertion != null)
                    {
                        StInd = _128kHzAssertion.iMsgInd;
                        // The 360 kHz assertion must come after the 128 kHz one; the latest such
                        // assertion is taken.
                        _360kHzAssertion = (AssersionMsg)qIPktData.FindLast(x => x.msgCategory == MsgCategory.ASSERTION_MESSAGE && x.msgType == MsgType.MSG_QUIETLPAT && x.operatingFreq == OperatingFrequency.OP_FREQ_360 && x.iMsgInd > StInd);
                        if (_360kHzAssertion != null)
                        {
                            StInd = _360kHzAssertion.iMsgInd;
                            StartIndex = StInd;
                            _360AssertionIndex = StInd;
                            // The window then runs from the 360 kHz assertion to the last message,
                            // and only packets after that assertion are returned.
                            StopIndex = qIPktData.Last().iMsgInd;
                            retVal = qiMsgLst.FindAll(x => x.iMsgInd > StInd);

                        }
                        else
                        {
                            testObj.UpdateTestResult(TestResult.INCOMPLETE);
                            testObj.UpdateTestDesc("[INC] Couldn't capture Ping detected assertion message for 360kHz");
                        }
                    }
                    else
                    {
                        testObj.UpdateTestResult(TestResult.INCOMPLETE);
                        testObj.UpdateTestDesc("[INC] Couldn't capture Ping detected assertion message for 128kHz");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return retVal;
        }

        /// <summary>
        /// The itest1 parameter shadows the field of the same name; EnterToValidation passes the
        /// field itself.
        /// </summary>
        private bool CheckPingDetectedAssr(QIvalidationhelper QiPktData, QiDataResultsModel.QITestResult itest1, ref int StInd, ref int SpInd)
        {
            bool status = false;
            try
            {
                (_128kHzAssertion, _360kHzAssertion) = ObjComm.obj_MPPhelper.UpdatePingDetectedAssr(QiPktData, StInd, ref SpInd);
                status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                if (status)
                {
                    // The 360 kHz assertion is checked only after the 128 kHz one passes, starting
                    // from the index that check left in StInd.
                    status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppLogFile, MethodBase.GetCurrentMethod().Name + ex);
            }
            return status;
        }

    }

    /// <summary>
    /// Per-position values: the two averages over the PLA packets and the loss derived from them.
    /// </summary>
    public class PlossDataModel
    {
        public double PPR_AVE { get; set; }
        public double PRECT_AVE { get; set; }

        public double PLoss_ave_RX_Pn { get; set; }
    }
}
