/*
 * Starts MPP subtest 14 in the TD_TTV phase, waits for messages, and stores the capture in one
 * validation helper. ValidateTest later passes that helper to ValidateSubTest. The constructor
 * sets MPP_Helper.isMultipleCondition, a shared static flag that stays set for any later reader.
 * Unlike the other tests here, ExecuteTestcase does not check whether the test is selected. A
 * helper is therefore added on every run, and ValidateTest's INCOMPLETE branch is reached only if
 * ExecuteTestcase never ran.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using WelvoTra.MPP_Development;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.TD_TTV
{
    public class TD_TTV_4_MPLA_TestCase : TCExecutionAbstract
    {
        public TD_TTV_4_MPLA_TestCase()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // This is a static flag shared through MPP_Helper, so constructing this test sets it
            // for everything that reads it afterwards.
            MPP_Helper.isMultipleCondition = true;
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);

            #region --- Validation Code ---
            // The coil type is fixed to detection from the receiver, not read from the test result
            // object.
            CoilType testCoilType = CoilType.PTU_DetectFromPRx;
            // The wait window scales with the number of selected test cases, e.g. two selected
            // cases double the per-case constant.
            int WaitValidationTimeOut = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // The subtest starts before the wait, so the captured messages follow its start.
            ObjComm.startTestCase_MPP(subTestNumber: 14, subTestNumberExt: MPP_Helper.subTestId, MPPphase: MPP_TestCase_Phase_TPT.TD_TTV);
            ObjComm.waitforvalidMsgs(iInitTimeoutSecs: 10,
                        iEstTimeSecs: WaitValidationTimeOut,
                        iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: new StatusMessage(new List<StatusMessageElement>(), 0));
            // This is the single helper that ValidateTest reads as element 0.
            qIvalidationhelpers.Add(item: new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MP_NEG, testCoilType));
            #endregion --- Validation Code ---
            ObjComm.Stop_Service(testCase.TestId);

            return retVal;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            // Non-empty whenever ExecuteTestcase has run, since it adds a helper unconditionally.
            if (qIvalidationhelpers.Count > 0) // if all SubTest are captured.
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the main result after ValidateSubTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun.", reqInd: -1);
            }
            return retVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            
            try
            {
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id, not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(FWMainForm.DebugMode, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retVal;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
