using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.V_2_2_Pre_ValidationTests
{
    /// <summary>
    /// Runs scripted scenario 4 on a medium coil and keeps the captured messages. No calculation is
    /// made, so only the capture outcome is reported.
    /// </summary>
    public class MPP_PTX_THERMAL_TEST_CASE : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            // put pre-test-execution check if any
        }
        public override bool PreValidationCheck()
        {
            // Do not put UI actions here, noth required to be checked
            // When true - Test starts
            // When false - Test pops up a message , and doesnot start, 
            // Assumption: Here operation should be pass or fail, yes or no, 
            return true;
        }

        /// <summary>
        /// Stop_Service runs even when the case is not selected. The return value is always false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                /* Execute usecase-1 MPP 
                Assume LightLoad >1 coilc
                Assume PLA 3*/
                CoilType coilType = CoilType.Medium;
                // Scenario 4 selects this case's scripted run. Everything else matches the other
                // cases.
                ObjComm.startTestCase_MPP_25W(4, coilType, MPP_TestCase_Phase_25W.Charge, true, true, null, 0, 0, false, true);
                // These UI actions should be placed  @ place of execution of 
                // Test cases, such that which testing is going to be run
                // These UI actions are availble in 
                // Global functions
                // MPP_ModuleAbstract
                ObjComm.Pol_UserInteractions(TestAction.Placement_Action, CoilType.Small, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Removal_Action, coilType, true, true);
                // Waits for the captured messages before they are stored for validation.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                /*Validation part if any*/
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PtxMaxP, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }
        /// <summary>
        /// With a capture, the result stays as ValidateSubTest leaves it. Without one, it becomes
        /// CAPTURE_ERR.
        /// </summary>
        public override bool ValidateTest()
        {
            bool flag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                /* testCase.TestResultObject is already initialized with Majorresult and Maintest description, so its possible to reuse this declaration
                 * by using timestamp , main test result etc  to display result by adding various major test result by qitest result 
                 * testobject.AddTest(qitestresultobject);
                 */
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.CAPTURE_ERR);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return flag;
        }

        /// <summary>
        /// Adds no entries and always returns false, so the result object is left unchanged.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Not Required for time being
            return false;
        }
    }
}
