/*
 * Captures one power-transfer-phase run of MPP test 6 and grades how the PRx handles ATNs in a
 * main window and up to six repeat windows. ExecuteTestcase starts the tester, waits for messages
 * and wraps them in a single QIvalidationhelper; ValidateTest passes that helper to
 * ValidateSubtest. Each window must contain both the 128kHz and 360kHz ping-detected assertions
 * (CheckPingDetectedAssr stores them in shared fields), and is then checked for power-transfer
 * entry, control stabilisation and ATN timing. Results are built as a main test plus one test per
 * repeat and are attached to the result object in finally blocks, so partial results are still
 * recorded.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
using System.Reflection;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test
{
    /// <summary>
    /// [TD_1_10_3_6_MPP_PRX_CPX_POW_ATN_HANDLING	]
    /// PRx monitors CPx Power_Transmit_Phase_Timeout_Timer by observing the following ATNs (Figure 1-49). PRx FM, DUT CPx.
    /// </summary>
    public class TD_1_10_3_6_MPP_PRX_CPX_POW_ATN_HANDLING : iTestCase
    {
        private QiDataResultsModel.TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Read/Write Communication path
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// State shared between methods: each CheckPingDetectedAssr call overwrites the two
        /// frequency assertions, and the callers copy them into tcParams right after, so the order
        /// of those calls matters.
        /// </summary>
        AssersionMsg testStartAss = null;
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        AssersionMsg testStopAssertion = null;

        public TD_1_10_3_6_MPP_PRX_CPX_POW_ATN_HANDLING()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Shared MPP_Helper setting; ExecuteTestcase multiplies the capture timeout by it, so
            // here the wait is seven times the per-case constant.
            MPP_Helper.RepeatCnt = 7;
        }


        public bool ExecuteTestcase()
        {
            bool Result = false;
            ObjComm.Start_Service(testCase.TestId, null);
            // When the case is not selected nothing is captured, the helper list stays empty and
            // ValidateTest reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType currentlyTestedCoil = CoilType.MPP_Class1_A_2022;
                int timeOut = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.RepeatCnt;
                ObjComm.startTestCase_MPP(6, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase, true);
                ObjComm.waitforvalidMsgs(10, timeOut, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // ValidateTest only ever reads index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, currentlyTestedCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return Result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result that ValidateSubtest aggregated into TestResultObject.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Result = false;
            var Itest1 = new QITestResult("Main test");
            var Itest2 = new QITestResult("Validate tatn <= 500ms", 1);
            List<QITestResult> Itestres = new List<QITestResult>();
            try
            {
                testStartAss = QiPktData.tcParams.TestStartAssertion;
                testStopAssertion = QiPktData.tcParams.TestStopAssertion;
                // An early return still runs the finally block, so Itest1 is recorded with no
                // child results.
                if (testStartAss == null) return Result;
                int Start = testStartAss.iMsgInd;
                // The window defaults to the last captured message; a stop assertion narrows it.
                // End is kept unchanged as the outer bound for the repeats.
                int End = QiPktData.allmgs.Count - 1;
                if (testStopAssertion != null)
                    End = testStopAssertion.iMsgInd;

                // Assertions of message type 4141 delimit the windows: the first one ends the main
                // window, and ValidateRepeat6X uses the whole list to locate each repeat.
                var removeMsgprx = QiPktData.FWassersionMsgs.FindAll(x => (int)x.msgType == 4141);
                int end = End;
                if (removeMsgprx != null && removeMsgprx.Count > 0)
                    end = removeMsgprx[0].iMsgInd;

                // to check 128k and 360k Ping frech detected asser
                bool bres = CheckPingDetectedAssr(QiPktData, Itest1, ref Start, ref end);

                // The check takes Start and end by reference and may move them, so the later index
                // lookups use the adjusted window.
                if (!bres) return Result;
                QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                // These values are set before the helper calls below, which receive QiPktData and
                // so see the values for this window.
                QiPktData.tcParams.TestStopInd = end;
                ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, Itest1, testCase, false);
                // Update Main test l1 result
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Itest1, QiPktData.allmgs[Start].GlobalPktIndex, QiPktData.allmgs[Start].dStartTime, QiPktData.allmgs[end].dStartTime);
                // The ATN timing check goes into Itest2, which is then attached as the only child
                // of Itest1.
                ValidatePktandInterval(Itest2, QiPktData, Start, end);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(Itest1, new List<QITestResult>() { Itest2 });

                // Start is passed by reference and is overwritten for each repeat that has a start
                // assertion.
                Itestres = ValidateRepeat6X(QiPktData, ref Start, End, removeMsgprx);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                // Runs even after an exception or an early return, so the main test and whatever
                // repeats finished are always attached to testobj.
                List<QITestResult> itr = new List<QITestResult>() { Itest1 };
                itr.AddRange(Itestres);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, itr);
            }
            return Result;
        }


        private List<QITestResult> ValidateRepeat6X(QIvalidationhelper QiPktData, ref int StInd, int SpInd, List<AssersionMsg> assMsg)
        {
            List<QITestResult> Itestres = new List<QITestResult>();
            try
            {
                AssersionMsg startasser;
                QITestResult itest1;
                QITestResult itest2;
                AssersionMsg stopasser;
                int end;
                // Repeat n runs from the 4141 assertion whose decoded MaxReceivedTime equals n to
                // the one that equals n+1. For example, at counter 3 the window spans value 3 to
                // value 4; if no value-4 assertion exists, end falls back to SpInd.
                for (int counter = 1; counter <= 6; counter++)
                {
                    itest1 = new QITestResult(string.Format("Repeat {0}", counter));
                    // The sub-test number is counter+1, so repeat 1 is numbered 2 and follows the
                    // main window's 1.
                    itest2 = new QITestResult("Validate tatn <= 500ms", counter + 1);

                    // With a null list, a single INCONCLUSIVE entry is added and no repeat is
                    // evaluated.
                    if (assMsg == null || assMsg.Count < 0)
                    {
                        itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest2.UpdateTestDesc("[INC]:Couldn't capture Remove PRx assertion");
                        Itestres.Add(itest2);
                        break;
                    }

                    startasser = assMsg.Find(x => ObjComm.obj_MPPhelper.GetAssertionDecodedElement(x.assertionMsgElements, MsgDecodedEnum.MaxReceivedTime)?.DecodedVal == counter);
                    stopasser = assMsg.Find(x => ObjComm.obj_MPPhelper.GetAssertionDecodedElement(x.assertionMsgElements, MsgDecodedEnum.MaxReceivedTime)?.DecodedVal == counter + 1);
                    end = SpInd;
                    if (stopasser != null)
                        end = stopasser.iMsgInd;

                    // A missing start assertion marks only this repeat INCONCLUSIVE, and the loop
                    // continues with the next counter.
                    if (startasser != null)
                    {
                        StInd = startasser.iMsgInd;
                        bool bres = CheckPingDetectedAssr(QiPktData, itest1, ref StInd, ref end);
                        // If either ping assertion is missing, itest1 keeps the status set by the
                        // assertion check and gets no timing child.
                        if (bres)
                        {
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, QiPktData.allmgs[StInd].GlobalPktIndex, QiPktData.allmgs[StInd].dStartTime, QiPktData.allmgs[end].dStartTime);
                            QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                            QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                            QiPktData.tcParams.TestStopInd = end;
                            QiPktData.tcParams.TestStartAssertion = startasser;
                            ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, itest1, testCase, false);
                            ValidatePktandInterval(itest2, QiPktData, StInd, end);
                            ObjComm.obj_MPPhelper.UpdateMainTestRes(itest1, new List<QITestResult>() { itest2 });
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc(string.Format("[INC]:Couldn't capture Remove Prx assertion for count {0}", counter));
                    }
                    Itestres.Add(itest1);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e);
            }
            return Itestres;
        }
        private void ValidatePktandInterval(QITestResult itest, QIvalidationhelper qiPktData, int StInd, int SpInd)
        {
            bool bres = false;
            try
            {
                (bres, StInd) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(qiPktData, itest, StInd, SpInd, false, true);
                if (bres)
                {
                    // control stabilizes
                    int Cstabilisedpkt = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, qiPktData.allmgs, itest, out AssersionMsg control_stablised);
                    // A value of -1 means control never stabilised, and the ATN timing check is
                    // skipped.
                    if (Cstabilisedpkt != -1)
                    {
                        // ATN timing pkts
                        ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(qiPktData, itest, Cstabilisedpkt, SpInd, Constants_MPP_TPT.PTphasePkts, false, MsgCategory.AIRXFER, true);
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e);
            }
        }

        /// <summary>
        /// The helper locates the two ping-detected assertions from StInd onward and may shrink
        /// SpInd. The 128kHz assertion is checked first, and the 360kHz one only if that check
        /// passes. Each check may advance StInd, and an exception gives false.
        /// </summary>
        private bool CheckPingDetectedAssr(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, ref int SpInd)
        {
            bool Result = false;
            try
            {
                (_128kHzAssertion, _360kHzAssertion) = ObjComm.obj_MPPhelper.UpdatePingDetectedAssr(QiPktData, StInd, ref SpInd);
                Result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                if (Result)
                {
                    Result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + e);
            }
            return Result;
        }

    }
}
