/*
 * Grades a receiver's packets by counting how many pass magnitude and phase eye limits, with phase
 * parameters set for 360 kHz power transfer. ExecuteTestcase snapshots the memory bank, starts the
 * test on the tester, waits for messages, stores them in one helper and stops the service.
 * ValidateTest passes that helper to ValidateSubTest. Both the 128 kHz and 360 kHz assertions must
 * hold before any packet is searched. The eye limits follow the decoded application mode rather
 * than the test case.
 */
using WelvoTra.MPP_Development;
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    class MPP_PRX_PHY_ASK_MOD_L2 : TCExecutionAbstract
    {
        public MPP_PRX_PHY_ASK_MOD_L2()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Unlike the L1 class, which uses OpFreq_113Khz, the phase parameters here use
            // OpFreq_360Khz. They are set before ExecuteTestcase starts the tester.
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.OpFreq_360Khz, Phase_Type.WPC_MPP_PHASE_PWR_XFER);
        }
        public override void PreExecutionCheck()
        {
            return;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId);

            // Timeout is the per-case wait multiplied by MPP_Helper.noOfTestCaseSel, so selecting
            // two test cases doubles it.
            int Timeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // The memory bank snapshot is written before startTestCase_MPP, so it reflects the
            // state at the start of the run.
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            ObjComm.startTestCase_MPP(0x05, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPP_PHASE_PWR_XFER);

            ObjComm.waitforvalidMsgs(10, Timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            // One helper is stored per run, and ValidateTest reads only index 0.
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

            // With no captured helper, the test ends INCOMPLETE with a setup hint and
            // ValidateSubTest is never called.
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

            // The summary row starts with the expected threshold and is always reported first by
            // the finally block.
            QITestResult passCnt = new QITestResult("Validate NPass", 1);
            passCnt.UpdateTestDesc("Expected: Npass >= 2");

            List<QITestResult> testres = new List<QITestResult>();
            try
            {

                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;

                #region Check Assertion
                bool res = false;
                // Both checks share StInd by ref, so the 360 kHz check starts where the 128 kHz
                // check left it. Either failure returns early, and the finally block still reports
                // passCnt.
                res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(passCnt, _128kHzAssertion, ref StInd, "128kHz");
                if (!res)
                    return result;

                res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(passCnt, _360kHzAssertion, ref StInd, "360kHz");
                if (!res)
                    return result;
                #endregion

                List<QIMsg> reqPktslist = new List<QIMsg>();

                // The returned StInd is the extended identification packet's index if found. A
                // missing packet marks passCnt INCOMPLETE, which the existing check below keeps.
                StInd = AddReqPktsToList(QiPktData, StInd, SpInd, reqPktslist, passCnt);

                int NePass = 0;                
                int NePassMag = 0;
                int NePassPhase = 0;
                bool isTestCaseInterrupted = false;

                // Arguments are magnitude first, matching this class's own UpdateTestLimits, whose
                // order differs from the L1 class's phase-first signature.
                UpdateTestLimits(out EyeResultsLimits MagEyeResults, out EyeResultsLimits PhaseEyeResults);

                (NePass, NePassMag, NePassPhase, isTestCaseInterrupted) = ObjComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(testres, reqPktslist, NePass, MagEyeResults, PhaseEyeResults);

                // The measurement is added before the interrupt check, so an interrupted run still
                // records its NePass count.
                if(reqPktslist?.Count > 0)
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.CrosstalkDuringBoundsChecking, reqPktslist.FirstOrDefault().dStartTime, NePass, Measurement_Unit.EMPTY, Measurement_Unit_Prefix.No_Prefix));

                if (isTestCaseInterrupted)
                {
                    passCnt.UpdateTestDesc("[INC]:User stopped or skipped the test case");
                    passCnt.UpdateTestResult(TestResult.INCOMPLETE);
                }


                // An INC set above, for a missing packet or an interrupt, is kept.
                if (passCnt.TestResult != TestResult.INCOMPLETE && NePass >= 2)
                    passCnt.UpdateTestResult(TestResult.PASS);
                else if (passCnt.TestResult != TestResult.INCOMPLETE)
                    passCnt.UpdateTestResult(TestResult.FAIL);

                // The description ends with the magnitude, phase and combined pass counts on
                // separate lines.
                passCnt.UpdateTestDesc(
                    $"Npass_mag: {NePassMag}\n" +
                    $"Npass_phase: {NePassPhase}\n" +
                    $"Npass: {NePass}");
            }
            catch (Exception EX)
            {
                // Exceptions are logged and swallowed, so the method still falls through to the
                // finally block and returns.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + EX?.ToString());
            }
            finally
            {
                // passCnt goes first, followed by the measurement rows, after normal completion,
                // an early return or an exception.
                List<QITestResult> grp1 = new List<QITestResult> { passCnt }; grp1.AddRange(testres);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, grp1);
            }
            return result;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        /// <summary>
        /// Static, since it reads only DecodeHelper.DecodedAppmode. In BPP_HIGH_POWER mode the
        /// limits are magnitude (300, 13, true) and phase (3, 13, false); in any other mode they
        /// are magnitude (300, 19, true) and phase (3, 17, false). The catch assigns both outs to
        /// satisfy definite assignment.
        /// </summary>
        private static void UpdateTestLimits(out EyeResultsLimits MagEyeResults, out EyeResultsLimits PhaseEyeResults)
        {
            try
            {
                if(DecodeHelper.DecodedAppmode == QIAppMode.BPP_HIGH_POWER)
                {
                    MagEyeResults = new EyeResultsLimits(300, 13, true);
                    PhaseEyeResults = new EyeResultsLimits(3, 13, false);
                }
                else
                {
                    MagEyeResults = new EyeResultsLimits(300, 19, true);
                    PhaseEyeResults = new EyeResultsLimits(3, 17, false);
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
        /// Looks for the extended identification packet, then the configuration packet, within
        /// StInd to SpInd. The second search starts at the first packet's index when it was found.
        /// Each miss sets itest INCOMPLETE with a message naming the packet, and the returned StInd
        /// is the caller's new start.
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
                    itest.UpdateTestDesc("TPT failed to log Extended identification packet");
                }
                reqPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.CC, StInd, SpInd, false, MsgCategory.PRx);
                if (reqPkt != null)
                {
                    reqPktslist.Add(reqPkt);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                    itest.UpdateTestDesc("TPT failed to log Configuration packet");
                }
            }
            catch (Exception ex)
            {
                // After an exception, the StInd reached so far is returned, and any packet already
                // added remains in the list.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return StInd;
        }

    }
}
