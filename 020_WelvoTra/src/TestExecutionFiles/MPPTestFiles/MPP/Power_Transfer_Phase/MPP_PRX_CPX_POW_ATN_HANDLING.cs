/*
 * Runs one capture and checks the PTx attention (tatn) handling for a main run and six repeats.
 * ExecuteTestcase starts test 6 in the power transfer phase and waits for messages. It wraps the
 * capture in one QIvalidationhelper, which ValidateTest passes to ValidateSubTest. Each run is
 * bounded by a window of message indexes. The main window ends at the first test-case assertion,
 * and ValidateRepeat6X finds each repeat's window from the decoded count in those assertions.
 * CheckPingDetectedAssr overwrites the two frequency-assertion fields for every window, and they
 * are copied into tcParams before each helper call, so that order must hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using WelvoTra.MPP_Development;
using static WelvoTra.MPP_Development.Constants_MPP_TPT;

using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    public class MPP_PRX_CPX_POW_ATN_HANDLING : TCExecutionAbstract
    {
        #region AssersionMsg 
        private AssersionMsg testStartAss = null;
        /// <summary>
        /// Shared by every window: refreshed by CheckPingDetectedAssr and then copied into
        /// QiPktData.tcParams.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        private AssersionMsg testStopAssertion = null;
        #endregion

        #region Constructor
        public MPP_PRX_CPX_POW_ATN_HANDLING()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Accessed through the type, so it is shared; seven covers the main run plus six
            // repeats and scales the wait time in ExecuteTestcase.
            MPP_Helper.RepeatCnt = 7;
        }
        #endregion
        public override void PreExecutionCheck()
        {
        }
        public override bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            // Stop_Service below runs whether or not the case is selected, so the service is
            // always paired.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When not selected no helper is added, and ValidateTest then reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.RPP56_66;

                // The total wait is the per-run constant multiplied by RepeatCnt, e.g. 7 times the
                // constant for the main run and six repeats.
                int iWaitForMsg = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.RepeatCnt;
                ObjComm.startTestCase_MPP(6, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase, notApplicableState: true, positionInfo: 0);
                ObjComm.waitforvalidMsgs(10, iWaitForMsg, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Only one helper is added per execution; ValidateTest reads index 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main_Test, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return functionReturnValue;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool functionReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                //Test Case Passing condition
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result that ValidateSubTest aggregated into TestResultObject
                // through UpdateMainTestRes.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return functionReturnValue;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool functionReturnValue = false;
            QITestResult MainTestRes = new QITestResult("Main test");
            // The main run's item is numbered 1; the repeats use i + 1, giving 2 to 7.
            QITestResult itest1 = new QITestResult("Validate tatn <= 500ms", 1);
            List<QITestResult> repeatRes = new List<QITestResult>();

            try
            {
                #region Initialization
                testStartAss = QiPktData.tcParams.TestStartAssertion;
                testStopAssertion = QiPktData.tcParams.TestStopAssertion;
                // The early return still goes through finally, so MainTestRes is reported with an
                // empty repeat list.
                if (testStartAss == null)
                    return functionReturnValue;

                // Without a stop assertion the window runs to the last captured message.
                int StIndex = testStartAss.iMsgInd,
                    SpIndex = QiPktData.allmgs.Count - 1;
                if (testStopAssertion != null)
                    SpIndex = testStopAssertion.iMsgInd;

                // Test-case assertions mark run boundaries: the first ends the main window, and
                // the whole list is later searched by decoded count for the repeats.
                var allTcAssrs = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == AssertionCategory.Assr__TestCase);
                int SpInd20X = SpIndex;
                if (allTcAssrs != null && allTcAssrs.Count > 0)
                    SpInd20X = allTcAssrs[0].iMsgInd;

                #endregion

                // Both indexes are passed by ref and may be moved by the ping-assertion lookup
                // before they are used below.
                bool bStatus = CheckPingDetectedAssr(QiPktData, MainTestRes, ref StIndex, ref SpInd20X); 
                if (!bStatus)
                    return functionReturnValue;

                // Copied after CheckPingDetectedAssr so the helper sees this window's assertions
                // and end index.
                QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                QiPktData.tcParams.TestStopInd = SpInd20X;

                // The true flag marks the main run; repeats pass false.
                ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, MainTestRes, testCase, true);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MainTestRes, QiPktData.allmgs[StIndex].GlobalPktIndex,
                    QiPktData.allmgs[StIndex].dStartTime, QiPktData.allmgs[SpInd20X].dStartTime, "");

                ValidatePktandInterval(itest1, QiPktData, StIndex, SpInd20X);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(MainTestRes, new List<QITestResult>() { itest1 });
                // StIndex is passed by ref and is overwritten with each repeat's start.
                repeatRes = ValidateRepeat6X(QiPktData, ref StIndex, SpIndex, allTcAssrs);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comment, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                // Main result first, then the repeats in count order; this runs even after an
                // exception or an early return.
                List<QITestResult> finRes = new List<QITestResult>() { MainTestRes };
                finRes.AddRange(repeatRes);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, finRes);
            }
            return functionReturnValue;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        /// <summary>
        /// For count i from 1 to 6, the window starts at the assertion whose decoded count equals i
        /// and ends at the one with count i + 1. When no next count exists, the window ends at
        /// SpInd. For example, if no count-7 assertion exists, repeat 6 runs to the stop assertion
        /// or the last message.
        /// </summary>
        private List<QITestResult> ValidateRepeat6X(QIvalidationhelper QiPktData, ref int StInd,
            int SpInd, List<AssersionMsg> assMsg)
        {
            List<QITestResult> functionReturnValue = new List<QITestResult>();
            QITestResult MainTestRes, itest1;
            AssersionMsg nwTestStAssr, nxtTestStAssr;
            int SpInd20X;
            try
            {
                for (int i = 1; i <= 6; i++)
                {
                    MainTestRes = new QITestResult($"Repeat {i}");
                    itest1 = new QITestResult("Validate tatn <= 500ms", i + 1);
                    // A null list adds a single INCOMPLETE item and stops the loop, so no further
                    // repeats are reported.
                    if (assMsg == null || assMsg.Count < 0)
                    {
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                        itest1.UpdateTestDesc("[INC]:Couldn't capture Remove PRx assertion", -1);
                        functionReturnValue.Add(itest1);
                        break;
                    }
                    // The null-conditional lets assertions without a count element fail the match
                    // instead of throwing; Find takes the first match.
                    nwTestStAssr = assMsg.Find(x => ObjComm.obj_MPPhelper.GetAssertionDecodedElement(x.assertionMsgElements, MsgDecodedEnum.INDEX_MSG_ASSR_TCNcount)?.DecodedVal == i);
                    nxtTestStAssr = assMsg.Find(x => ObjComm.obj_MPPhelper.GetAssertionDecodedElement(x.assertionMsgElements, MsgDecodedEnum.INDEX_MSG_ASSR_TCNcount)?.DecodedVal == (i + 1));
                    SpInd20X = SpInd; //default last assertion index
                    if (nxtTestStAssr != null)
                    {
                        SpInd20X = nxtTestStAssr.iMsgInd;
                    }

                    if (nwTestStAssr != null)
                    {
                        StInd = nwTestStAssr.iMsgInd;
                        // If either frequency assertion check fails, MainTestRes is still added
                        // below with whatever that check recorded.
                        if (CheckPingDetectedAssr(QiPktData, MainTestRes, ref StInd, ref SpInd20X))
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MainTestRes, QiPktData.allmgs[StInd].GlobalPktIndex,
                            QiPktData.allmgs[StInd].dStartTime, QiPktData.allmgs[SpInd20X].dStartTime, "");

                            QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                            QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                            QiPktData.tcParams.TestStopInd = SpInd20X;
                            // Replaces the start assertion in the shared tcParams, so after the
                            // loop it holds the last repeat's start.
                            QiPktData.tcParams.TestStartAssertion = nwTestStAssr;
                            ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, MainTestRes, testCase, false);

                            ValidatePktandInterval(itest1, QiPktData, StInd, SpInd20X);
                            ObjComm.obj_MPPhelper.UpdateMainTestRes(MainTestRes, new List<QITestResult>() { itest1 });
                        }
                    }
                    else
                    {
                        // A missing start marker makes only this repeat INCOMPLETE; the loop
                        // continues with the next count.
                        MainTestRes.UpdateTestResult(TestResult.INCOMPLETE);
                        MainTestRes.UpdateTestDesc($"[INC]:Couldn't capture Remove Prx assertion for count {i}", -1);
                    }
                    functionReturnValue.Add(MainTestRes);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comment,
                    MethodBase.GetCurrentMethod().Name + ex);
            }
            return functionReturnValue;
        }
        /// <summary>
        /// Three chained checks, each run only if the previous one succeeded. The start index is
        /// advanced by PT-phase verification and then by control stabilisation, and a result of -1
        /// stops the chain. The indexes are value parameters, so the caller's copies are unchanged.
        /// </summary>
        private void ValidatePktandInterval(QITestResult itest, QIvalidationhelper qiPktData, int StInd, int SpInd)
        {
            bool bStatus = false;
            try
            {

                (bStatus, StInd) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(qiPktData, itest, StInd, SpInd,false);
                if (bStatus)
                {
                    StInd = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, qiPktData.allmgs, itest, out AssersionMsg FirstPkt, -1, -1, false);
                    if (StInd != -1)
                    {
                        ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(qiPktData, itest, StInd, SpInd, Constants_MPP_TPT.PTphasePkts, 
                            false, MsgCategory.TX_PKT, true, testCase.m_MeasurementObj);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comment, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        /// <summary>
        /// Returns true only when both the 128 kHz and the 360 kHz assertion pass. The 360 kHz
        /// check runs only after the 128 kHz one passes. StInd and SpInd may be moved by the
        /// helpers, and an exception yields false.
        /// </summary>
        private bool CheckPingDetectedAssr(QIvalidationhelper QiPktData,
        QITestResult itest1, ref int StInd, ref int SpInd)
        {
            bool functionReturnValue = false;
            try
            {
                (_128kHzAssertion, _360kHzAssertion) = ObjComm.obj_MPPhelper.UpdatePingDetectedAssr(QiPktData, StInd, ref SpInd);
                functionReturnValue = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (functionReturnValue)
                {
                    functionReturnValue = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Comment, MethodBase.GetCurrentMethod().Name + ex);
            }
            return functionReturnValue;
        }
    }
}
