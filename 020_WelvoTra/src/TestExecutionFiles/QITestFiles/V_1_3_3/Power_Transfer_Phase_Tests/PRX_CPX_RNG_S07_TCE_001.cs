/*
 * Measures the interval of the Configuration packet against a 700 ms limit. ExecuteTestcase
 * captures one run, and ValidateSubtest gets the response pattern from FilterRP0ResponsePattern.
 * It passes that pattern to ValidateNEGO_8441_8442 along with the limit, a pattern count of 10,
 * the packet type and the tInterval measurement kind, and that call sets the subtest result. The
 * single subtest is always added, even when validation throws.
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
    internal class PRX_CPX_RNG_S07_TCE_001 : TCExecutionAbstract
    {

        public PRX_CPX_RNG_S07_TCE_001()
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
                ObjComm.startTestCase_V201(SectionID_V201.Section_11, 41, 1, CoilType.Baseline);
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
            QITestResult itest1 = new($"{testCase.TestDetailsfromSpecVersion._testID}: Verify tinterval <= 700ms", 1);
            try
            {
                // Limit in milliseconds, matching the 700ms in the subtest title.
                double time = 700;
                // Count of response patterns handed to ValidateNEGO_8441_8442 together with the
                // limit.
                int WaitresPatternCnt = 10;

                //fetch the response pattern
                List<QIMsg> ATNResPatList = ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, itest1);

                //verify the interval of the configuration packet
                ObjComm.objhelper.ValidateNEGO_8441_8442(itest1, time, WaitresPatternCnt, QiPktData.qIMsgs, ATNResPatList, MsgType.Configuration, MeasurementType_TPT.tInterval, testCase.m_MeasurementObj);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{StaticHelpers.GetCurrentClassMethodName(e)}");
            }
            finally
            {
                // Adding in finally records the subtest whatever the outcome, including after a
                // logged exception.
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
