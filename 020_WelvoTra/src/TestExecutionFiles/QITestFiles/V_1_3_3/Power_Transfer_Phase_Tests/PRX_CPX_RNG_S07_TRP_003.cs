/*
 * Measures when the transmitter power capability packet is received, against a 2050 ms limit. It
 * runs only for captures that CheckGLPApplicability accepts at level 5. ExecuteTestcase captures
 * one run, and ValidateSubtest gets the response pattern. It passes the pattern to
 * ValidateNEGO_8441_8442 with the limit, a pattern count of 10, the TransmitterPowerCapability
 * type and the tReceived measurement kind. The subtest is added only when the check applies and
 * its result is no longer INCOMPLETE.
 */
using AppFrameWork;
using WelvoTra.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using WelvoTra;
using static QiDataResultsModel.CommonHelper;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class PRX_CPX_RNG_S07_TRP_003 : TCExecutionAbstract
    {

        public PRX_CPX_RNG_S07_TRP_003()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool Executestatus = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The numeric argument passed to the harness is the only difference from the
                // sibling cases' execution.
                ObjComm.startTestCase_V201(SectionID_V201.Section_11, 42, 1, CoilType.Baseline);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return Executestatus;
        }
        public override bool ValidateTest()
        {
            bool Validatestatus = false;

            try
            {
                // Without a captured helper the case is set to NA and ValidateSubtest is skipped.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (System.Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, $"{MethodBase.GetCurrentMethod().Name} {e}");
            }
            return Validatestatus;
        }
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult itest1 = new($"{testCase.TestDetailsfromSpecVersion._testID}: Verify treceived <= 2050ms", 1);
            // Starts false, so if CheckGLPApplicability throws, the finally block leaves the
            // subtest out.
            bool testApplicableCheck = false;
            try
            {
                int TestApplicabilityCondition = 5;
                // The applicability result decides both whether the measurement runs and whether
                // the subtest is reported.
                testApplicableCheck = ObjComm.objhelper.CheckGLPApplicability(QiPktData, testobj, TestApplicabilityCondition);

                if (testApplicableCheck)
                {
                    // Limit in milliseconds, matching the 2050ms in the subtest title.
                    double time = 2050;
                    int WaitresPatternCnt = 10;

                    //fetch the response pattern
                    List<QIMsg> ATNResPatList = ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, itest1);

                    //verify the received time of the transmitter power capability packet
                    ObjComm.objhelper.ValidateNEGO_8441_8442(itest1, time, WaitresPatternCnt, QiPktData.qIMsgs, ATNResPatList, MsgType.TransmitterPowerCapability,
                        MeasurementType_TPT.tReceived, testCase.m_MeasurementObj);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{StaticHelpers.GetCurrentClassMethodName(e)}");
            }
            finally
            {
                // A subtest whose result is still INCOMPLETE after validation is left out, as is
                // the subtest for any capture where the check does not apply.
                if (testApplicableCheck == true && itest1.TestResult != TestResult.INCOMPLETE)
                    testobj.AddTest(itest1, true);
            }
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(lstStatusMsgs);
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// This override returns true without checking anything. The real checks are in
        /// ValidateSubtest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
