/*
 * Grades a receiver's packets by counting how many pass magnitude and phase eye limits. The
 * constructor fetches the shared tester object and sets the 113 kHz power-transfer phase
 * parameters. ExecuteTestcase snapshots the MPP memory bank, starts the test on the tester, waits
 * for messages and stores them as one validation helper before stopping the service. ValidateTest
 * passes that first helper to ValidateSubTest. ValidateSubTest checks the 128 kHz assertion,
 * collects the extended identification and configuration packets, and measures them against limits
 * chosen per test case. It then reports a summary row plus the measurement rows.
 */
using WelvoTra.MPP_Development;
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    class MPP_PRX_PHY_ASK_MOD_L1 : TCExecutionAbstract
    {
        /// <summary>
        /// The phase parameters are set here at construction, before ExecuteTestcase starts the
        /// tester, so every run of this instance uses OpFreq_113Khz.
        /// </summary>
        public MPP_PRX_PHY_ASK_MOD_L1()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.OpFreq_113Khz, Phase_Type.WPC_MPP_PHASE_PWR_XFER);

        }
        public override void PreExecutionCheck()
        {
            return;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId);

            // The wait scales with the number of selected test cases: with 3 selected, Timeout is
            // three times TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC.
            int Timeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // The memory bank is written to MemBankData.bin in the signal directory before the
            // tester is started, so the file holds m_MemBank_MPP as it was at the start of this
            // run.
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            ObjComm.startTestCase_MPP(0x04, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPP_PHASE_PWR_XFER);

            // Messages are read only after this wait returns. All of them go into a single
            // QIvalidationhelper, which ValidateTest later takes as its only input.
            ObjComm.waitforvalidMsgs(10, Timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP128KhzSubTest, testCase.TestResultObject.TestCoilType));

            ObjComm.Stop_Service(testCase.TestId);



            return result;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool result = false;

            // Only the first helper is validated, and each ExecuteTestcase call adds one. With an
            // empty list the test is marked INCOMPLETE with a setup hint instead.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;


            // passCnt is the summary row. The finally block always reports it first, followed by
            // whatever rows UpdateEyeMeasureForQIPkts put into testres.
            QITestResult passCnt = new QITestResult("Validate NPass", 1);
            passCnt.UpdateTestDesc("Expected: Npass >= 2");

            List<QITestResult> testres = new List<QITestResult>(); try
            {
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                bool res = false;

                // StInd is passed by ref, so the packet search below starts from wherever the
                // assertion check leaves it. On failure the method returns early, but the finally
                // block still reports passCnt.
                res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(passCnt, _128kHzAssertion, ref StInd, "128kHz");
                if (!res)
                    return result;

                List<QIMsg> reqPktslist = new List<QIMsg>();

                // StInd comes back at the extended identification packet's index when that packet
                // is found. A missing packet marks passCnt INCOMPLETE, but the eye measurement
                // below still runs on whatever was collected.
                StInd = AddReqPktsToList(QiPktData, StInd, SpInd, reqPktslist, passCnt);

                int NePass = 0;                
                int NePassMag = 0;
                int NePassPhase = 0;
                bool isTestCaseInterrupted = false;

                // Limits depend on testCase.TestCaseEnum. For an enum outside L1_01 to L1_04,
                // MagEyeResults stays null and is passed on as null.
                UpdateTestLimits(out EyeResultsLimits PhaseEyeResults,  out EyeResultsLimits MagEyeResults);

                (NePass, NePassMag, NePassPhase, isTestCaseInterrupted) = ObjComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(testres, reqPktslist, NePass, MagEyeResults, PhaseEyeResults);


                if (isTestCaseInterrupted)
                {
                    passCnt.UpdateTestDesc("[INC]:User stopped or skipped the test case");
                    passCnt.UpdateTestResult(TestResult.INCOMPLETE);
                }


                // The count guard makes FirstOrDefault non-null here, so the measurement uses the
                // first collected packet's start time with NePass as its value.
                if (reqPktslist?.Count > 0)
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.CrosstalkDuringBoundsChecking, reqPktslist.FirstOrDefault().dStartTime, NePass, Measurement_Unit.EMPTY, Measurement_Unit_Prefix.No_Prefix));

                // An interrupted run keeps its INC; otherwise the run ends as PASS or FAIL.
                if (!isTestCaseInterrupted && NePass >= 2)
                    passCnt.UpdateTestResult(TestResult.PASS);
                else if (!isTestCaseInterrupted)
                    passCnt.UpdateTestResult(TestResult.FAIL);

                // The final description lists the magnitude, phase and combined pass counts, each
                // on its own line.
                passCnt.UpdateTestDesc(
                    $"Npass_mag: {NePassMag}\n" +
                    $"Npass_phase: {NePassPhase}\n" +
                    $"Npass: {NePass}");
            }
            catch (Exception EX)
            {
                // Exceptions are logged with the test id and swallowed, so passCnt keeps whatever
                // result it had when the exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + EX?.ToString());
            }
            finally
            {
                // This runs after an early return or an exception too, so testobj always receives
                // passCnt plus any rows already in testres.
                List<QITestResult> grp1 = new List<QITestResult> { passCnt }; grp1.AddRange(testres);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, grp1);
            }
            return result;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        /// <summary>
        /// Both out parameters are also assigned in the catch, as C# requires on every path, so
        /// after a logged exception the caller gets null limits. Example:
        /// TPCTEST_MPP_PRx_PHY_ASK_MOD_L1_03 gives phase limits (3, 17, false) and magnitude limits
        /// (160, 13, true).
        /// </summary>
        private void UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults)
        {
            try
            {
                PhaseEyeResults = new EyeResultsLimits(3, 17, false);
                MagEyeResults = null;
                if (testCase.TestCaseEnum == ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_ASK_MOD_L1_01
                    || testCase.TestCaseEnum == ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_ASK_MOD_L1_02)
                {
                    MagEyeResults = new EyeResultsLimits(220, 13, true);
                }
                else if (testCase.TestCaseEnum == ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_ASK_MOD_L1_03
                    || testCase.TestCaseEnum == ComplianceTestEnum.TPCTEST_MPP_PRx_PHY_ASK_MOD_L1_04)
                {
                    MagEyeResults = new EyeResultsLimits(160, 13, true);
                }
            }
            catch (Exception ex)
            {
                PhaseEyeResults = null;
                MagEyeResults = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Searches QiPktData.allmgs between StInd and SpInd for the receiver's extended
        /// identification packet, then for its configuration packet. The second search starts at
        /// the first packet's index if it was found, otherwise at the incoming StInd. Each missing
        /// packet sets itest to INCOMPLETE with its own description.
        /// </summary>
        private int AddReqPktsToList(QIvalidationhelper QiPktData, int StInd, int SpInd, List<QIMsg> reqPktslist, QITestResult itest)
        {
            try
            {
                var reqPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.QCOM_EXT_ID, StInd, SpInd, false, MsgCategory.PRx);
                if (reqPkt != null)
                {
                    StInd = reqPkt.iMsgInd;
                    reqPktslist.Add(reqPkt);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                    itest.UpdateTestDesc("PRx failed to Extended identification packet");
                }

                reqPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.CC, StInd, SpInd, false, MsgCategory.PRx);
                if (reqPkt != null)
                {
                    reqPktslist.Add(reqPkt);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                    itest.UpdateTestDesc("PRx failed to Configuration packet");
                }
            }
            catch (Exception ex)
            {
                // On an exception, the index reached so far is returned, and packets already added
                // stay in reqPktslist.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return StInd;
        }

    }
}
