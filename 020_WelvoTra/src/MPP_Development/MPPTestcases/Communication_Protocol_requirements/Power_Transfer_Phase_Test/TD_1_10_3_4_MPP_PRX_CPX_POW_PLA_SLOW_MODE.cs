/*
 * Runs a 360 kHz power-transfer capture and checks that the time from an SRQ/en specific request
 * to the next Identification-type message stays under 2050 ms, once for the main window and once
 * for each of up to five repeat windows. The constructor configures the shared tester object and
 * sets the global repeat count. ExecuteTestcase then captures messages into a QIvalidationhelper,
 * and ValidateTest passes that helper to ValidateSubtest. ValidateSubtest bounds each window with
 * the start, stop and PRx-removed assertions, confirms the 128 kHz and 360 kHz ping assertions,
 * and measures the interval. CheckPingDetectedAssr stores the ping assertions in instance fields,
 * so it must run before they are copied into tcParams for each window.
 */
using AppFrameWork;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test
{
    public class TD_1_10_3_4_MPP_PRX_CPX_POW_PLA_SLOW_MODE : iTestCase
    {
        #region Properties
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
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
        List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Global MPP Data

        int StartIndex = -1;
        AssersionMsg testStartAss = null;
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        AssersionMsg testStopAssertion = null;
        #endregion

        #region Constructor
        public TD_1_10_3_4_MPP_PRX_CPX_POW_PLA_SLOW_MODE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();


            List<PacketDataModel> ExpectedList = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForPTPhase_360kHz(MsgType.Power_Loss_Accounting);

            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Freq360kHz,
                Phase_Type.Power_transfer_Phase, ExpectedList);

            MPP_Helper.RepeatCnt = 6; // Setting RepeatCnt because testcase using Global repeatCnt variable. 

        }
        #endregion Constructor

        #region Test Execution
        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait is read from the static RepeatCnt when the test runs, so with the
            // constructor's value of 6 the wait is six times the per-run constant.
            int wtSec = (Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC) * MPP_Helper.RepeatCnt;
            // When the test is not selected, nothing is added to the list, and ValidateTest then
            // reports TEST_SETUP_FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilToBeTested = CoilType.PRU_Defined_Coil;
                ObjComm.startTestCase_MPP(TestCaseParam.TestCaseStart, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PowerTransferStart);
                ObjComm.waitforvalidMsgs(10, wtSec, ObjComm.iFWmsupdateCount, new StatusMessage());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.REQUIREMENT, coilToBeTested));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        #endregion

        #region Validation
        public bool ValidateTest()
        {
            bool Status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated. Any later entries in the list are
                // ignored.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return Status;
        }

        /// <summary>
        /// The main window starts at the test-start assertion's message index. It ends at the first
        /// PRx-removed assertion if one exists, otherwise at the stop assertion, otherwise at the
        /// last captured message. The repeat windows are validated after the main one. Their
        /// results and itest1 are attached to testobj in the finally block, so they are recorded
        /// even when an exception is logged.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Status = false;
            QITestResult itest1 = new QITestResult("Main test");
            QITestResult itest2 = new QITestResult("Validate tpla_slow < 2050ms", 1);

            List<QITestResult> Repeatitest = new List<QITestResult>();
            try
            {
                testStartAss = QiPktData.tcParams.TestStartAssertion;
                testStopAssertion = QiPktData.tcParams.TestStopAssertion;
                // Without a start assertion, no window is checked, and only the empty itest1 is
                // reported.
                if (testStartAss != null)
                {
                    int StIndex = testStartAss.iMsgInd;
                    // This default makes the stop index the last captured message when no stop
                    // assertion exists.
                    int SpIndex = QiPktData.allmgs.Count - 1;
                    if (testStopAssertion != null)
                        SpIndex = testStopAssertion.iMsgInd;

                    // The first PRx-removed assertion closes the main window. For example, with
                    // removed-power assertions at message indices 500 and 900, the main window
                    // ends at 500.
                    var PRx_RemPktLst = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.PRx_REMOVED_POWER_PKT);
                    int spforping = SpIndex;
                    if (PRx_RemPktLst != null && PRx_RemPktLst.Count > 0)
                        spforping = PRx_RemPktLst[0].iMsgInd;

                    // Both indices are passed by reference, so the ping check may move the window
                    // start and end before they are used below.
                    bool isPingDetected = CheckPingDetectedAssr(QiPktData, itest1, ref StIndex, ref spforping);
                    if (isPingDetected)
                    {
                        // This copies the assertions found by CheckPingDetectedAssr, together with
                        // the adjusted end index, into the helper's parameters before the shared
                        // repeat check runs on this window.
                        QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                        QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                        QiPktData.tcParams.TestStopInd = spforping;
                        ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, itest1, testCase, false);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, QiPktData.allmgs[StIndex].GlobalPktIndex, QiPktData.allmgs[StIndex].dStartTime, QiPktData.allmgs[spforping].dStartTime, "");
                        //main tc
                        ValidatePktandInterval(itest2, QiPktData.allmgs, StIndex, spforping);
                        ObjComm.obj_MPPhelper.UpdateMainTestRes(itest1, new List<QITestResult>() { itest2 });
                        //repeatedtest
                        Repeatitest = ValidateRepeat5X(QiPktData, ref StIndex, SpIndex, PRx_RemPktLst);
                    }
                }             
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_ERROR, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                // itest1 always comes first, followed by the repeat results in order.
                List<QITestResult> subiTests = new List<QITestResult> { itest1 };
                subiTests.AddRange(Repeatitest);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, subiTests);
            }
            return Status;
        }

        /// <summary>
        /// For i from 1 to 5, each repeat window starts at the PRx-removed assertion whose decoded
        /// source id equals i. It ends at the assertion with id i+1, or at SpInd when that
        /// assertion is absent. For example, with ids 1 to 5 present, repeat 5 runs from id 5 to
        /// SpInd. StInd is written back to the caller and ends up as the start of the last window
        /// that was checked.
        /// </summary>
        private List<QITestResult> ValidateRepeat5X(QIvalidationhelper QiPktData, ref int StInd , int SpInd , List<AssersionMsg> assMsg)
        {
            List<QITestResult> Repeatitest = new List<QITestResult>();

            try
            {
                for (int i = 1; i <= 5; i++) //This loop is for repeat count 5
                {
                    QITestResult itest1 = new QITestResult($"Repeat {i}");
                    // The sub-step numbers continue from the main test's 1, so repeat i is
                    // numbered i+1.
                    QITestResult itest2 = new QITestResult($"Validate tpla_slow < 2050ms", i + 1);

                    // A null list records a setup failure on itest2 and ends the loop before any
                    // repeat is added.
                    if (assMsg == null || assMsg.Count < 0)
                    {
                        itest2.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                        itest2.UpdateTestDesc("[INC]:Couldn't capture Remove PRx assertion", -1);
                        Repeatitest.Add(itest2);
                        break;
                    }

                    // Find returns the first assertion whose decoded source id matches. An
                    // assertion without that decoded element compares as null and does not match.
                    AssersionMsg assr = assMsg.Find(x =>
                    {
                        var remvAssrtion = ObjComm.obj_MPPhelper.GetAssertionDecodedElement(x.assertionMsgElements, MsgDecodedEnum.PRU_REMOVED_POWER_PKT_BLE_SRC_ID_DEC);
                        return remvAssrtion?.DecodedVal == i;
                    });

                    AssersionMsg nxt = assMsg.Find(x =>
                    {
                        var remvAssrtionNext = ObjComm.obj_MPPhelper.GetAssertionDecodedElement(x.assertionMsgElements, MsgDecodedEnum.PRU_REMOVED_POWER_PKT_BLE_SRC_ID_DEC);
                        var mainVal = i + 1;
                        return remvAssrtionNext?.DecodedVal == mainVal;
                    });
                    // ss holds the window end, which becomes the next repeat's assertion index
                    // when that assertion exists.
                    int ss = SpInd;
                    if (nxt != null)
                        ss = nxt.iMsgInd;

                    if (assr != null)
                    {
                        StInd = assr.iMsgInd;
                        bool isPingDetected = CheckPingDetectedAssr(QiPktData, itest1, ref StInd, ref ss);
                        if (isPingDetected)
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, QiPktData.allmgs[StInd].GlobalPktIndex, QiPktData.allmgs[StInd].dStartTime, QiPktData.allmgs[ss].dStartTime, "");
                            QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                            QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                            QiPktData.tcParams.TestStopInd = ss;
                            // Each repeat overwrites the shared tcParams, so after the loop they
                            // hold the values of the last repeat that passed the ping check.
                            QiPktData.tcParams.TestStartAssertion = assr;
                            ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, itest1, testCase, false);

                            ValidatePktandInterval(itest2, QiPktData.allmgs, StInd, ss);
                            ObjComm.obj_MPPhelper.UpdateMainTestRes(itest1, new List<QITestResult>() { itest2 });
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                        itest1.UpdateTestDesc($"[INC]:Couldn't capture Remove Prx assertion for count {i}", -1);
                    }
                    // itest1 is added even when the ping check fails. It then carries only what
                    // CheckForAssertionStatus recorded.
                    Repeatitest.Add(itest1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_ERROR, MethodBase.GetCurrentMethod().Name + ex);
            }
            return Repeatitest;
        }

        /// <summary>
        /// The helper looks up the 128 kHz and 360 kHz ping assertions from StInd onward, and it
        /// may adjust SpInd. The 360 kHz assertion is checked only after the 128 kHz check passes,
        /// and either check may advance StInd. The assertions are kept in the instance fields so
        /// that callers can copy them into tcParams.
        /// </summary>
        private bool CheckPingDetectedAssr(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, ref int SpInd)
        {
            bool Status = false;
            #region 128Khz & 360kHz
            (_128kHzAssertion, _360kHzAssertion) = ObjComm.obj_MPPhelper.UpdatePingDetectedAssr(QiPktData, StInd, ref SpInd);
            Status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
            if (Status)
            {
                Status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
            }
            else
            {
                Status = false;
            }
            #endregion 128Khz & 360kHz
            return Status;
        }

        private void ValidatePktandInterval(QITestResult itest2, List<iMsg> expMsgList, int StInd, int SpInd)
        {
            try
            {
                QIMsgElement dummy;
                // Validate SRQ/en

                QIMsg SrqEn_PktR1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expMsgList, MsgType.Specific_Request, MsgDecodedEnum.SRQ_EN_DEC, 0, out dummy, StInd, SpInd, true, MsgCategory.POWER_TRANSFER);
                if (SrqEn_PktR1 != null)
                {
                    // StInd is a by-value copy here, so moving it to the SRQ/en index affects only
                    // this method.
                    StInd = SrqEn_PktR1.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, SrqEn_PktR1, $"Received SRQ/En at {StaticHelpers.FormatTime(SrqEn_PktR1.dStartTime, Units.SecUnit)}");

                    //  Validate PLA1 PacketatTime.
                    QIMsg _1stPLA = (QIMsg)expMsgList.Find(x => x.iMsgInd > SrqEn_PktR1.iMsgInd && (x.iMsgInd < SpInd) && (MsgType)x.msgType == MsgType.Identification);
                    if (_1stPLA != null)
                    {
                        itest2.UpdateTestDesc($"Received 1st PLA packet at {StaticHelpers.FormatTime(_1stPLA.dStartTime, Units.SecUnit)}", -1);
                        CalculateInterval(itest2, SrqEn_PktR1, _1stPLA);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                        itest2.UpdateTestDesc($"[INC]:Power Loass Accounting Packet was not found, verify the setup and rerun", -1);
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                    itest2.UpdateTestDesc($"[INC]:SRQ/en Packet was not found, verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_ERROR, MethodBase.GetCurrentMethod().Name + ex);
            }

        }

        private void CalculateInterval(QITestResult itest2,  QIMsg SrqEn_PktR1, QIMsg _1stPLA)
        {
            try
            {
                // Start times are in seconds and are scaled to milliseconds. For example, SRQ/en
                // at 10.000 s and the packet at 11.900 s give 1900 ms, which is a PASS, while
                // 12.100 s gives 2100 ms, which is a FAIL. Exactly 2050 ms fails because the
                // comparison is strict.
                double tpla_slow = (_1stPLA.dStartTime - SrqEn_PktR1.dStartTime) * 1000; // Calculate time    
                string FailStatus = "";
                if (tpla_slow < 2050)
                    itest2.UpdateTestResult(TestResult.PASS);
                else
                {
                    FailStatus = "[FAIL]: ";
                    itest2.UpdateTestResult(TestResult.FAIL);
                }
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, _1stPLA.GlobalPktIndex, SrqEn_PktR1.dStartTime, _1stPLA.dStartTime, $"{FailStatus}Measured time interval tpla_slow:{tpla_slow}ms. Limit tpla_slow ≤ 2050ms");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_ERROR, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        #endregion

    }
}
