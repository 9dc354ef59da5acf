/*
 * Holds two K_est test cases that share one capture flow: start the service, set up the 25W K_Est
 * phase, power on, place the coil, wait for messages, store them in qIvalidationhelpers and stop
 * the service. MPP_PTX_25W_Kest_TC_10 only checks that something was captured. Its ValidateSubTest
 * does nothing, so the main result is either left as it was or set to Error. MPP_PTX_POW_KEst_HPM
 * follows the plain K_est flow but passes extra setup arguments and the opposite flag pair to the
 * Kest error check.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.KEstTestHelper;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.K_est_requirements
{
    // POW.K_EST with HPM tests
    public class MPP_PTX_25W_Kest_TC_10 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bres = false;
            // TC_10 reads no Ki value, so it starts the service whenever it is executed.
            ObjComm.Start_Service(testCase.TestId);
            //Test Selected
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType nCoilIndexToTest = CoilType.CTS600242_r1_5_31uH_with_20h_cable_ITECOM_000101_05___Spiral_2;
                // The first argument differs for each class: 10 here, 2 in the HPM class and 1 in
                // the plain K_est test.
                ObjComm.startTestCase_MPP_25W(10, nCoilIndexToTest, MPP_TestCase_Phase_25W.K_Est);
                ObjComm.Pol_UserInteractions(TestAction.POWER_ON, CoilType.CTS600442_r1_5_61uH_with_18h_cable_ITECOM_000101_05___Spiral_3);
                ObjComm.Pol_UserInteractions(TestAction.PLACE, nCoilIndexToTest);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()
                    , ComplianceSubtestEnum.MPP_PTX_25W_Kest_TC_10, nCoilIndexToTest));

            }
            ObjComm.Stop_Service(testCase.TestId);
            // bres is never assigned; this always returns false.
            return bres;
        }
        public override bool ValidateTest()
        {
            bool bres = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Because ValidateSubTest is blank, this only reapplies the existing TestResult;
                // the only change this class makes to the result is the Error in the else branch.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }


            return bres;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            //Intentionally blank
            return false;
        }
    }
    // POW.K_EST with HPM tests
    public class MPP_PTX_POW_KEst_HPM : TCExecutionAbstract
    {
        /// <summary>
        /// Same gate as the plain K_est test: stays 0 until PreExecutionCheck runs, and any value
        /// that is not positive skips both execution and validation.
        /// </summary>
        double Ki_actual = 0;
        public override void PreExecutionCheck()
        {
            Ki_actual = ObjComm.obj_MPPhelper.GetKiactualValueForTestCase(testCase.TestCaseEnum);
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bres = false;
            if (Ki_actual > 0)
            {
                ObjComm.Start_Service(testCase.TestId);
                //Test Selected
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType nCoilIndexToTest = CoilType.CTS600342_r2_5_31uH_with_20h_cable_ITECOM_000101_05___Spiral_6;
                    // Passes six trailing arguments explicitly where the other classes pass only
                    // three; what they select is decided inside startTestCase_MPP_25W.
                    ObjComm.startTestCase_MPP_25W(2, nCoilIndexToTest, MPP_TestCase_Phase_25W.K_Est, true, true, null, 0, 0, false, false);
                    ObjComm.Pol_UserInteractions(TestAction.POWER_ON, CoilType.CTS600442_r1_5_61uH_with_18h_cable_ITECOM_000101_05___Spiral_3);
                    ObjComm.Pol_UserInteractions(TestAction.PLACE, nCoilIndexToTest);
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()
                        , ComplianceSubtestEnum.MPP_PTX_POW_KEst_HPM, nCoilIndexToTest));

                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            return bres;
        }
        public override bool ValidateTest()
        {
            bool bres = false;

            // A missing Ki value takes priority over a missing capture; in that case the LQK
            // message is reported, not the capture message.
            if (Ki_actual > 0)
            {

                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("The k value input field received from the TMBX100001/01 - MPP.PTX.LQK_Measurement test case has not been updated");
            }
            return bres;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRes = false;
            // The single sub-result is named from the spec test ID so that it can be told apart
            // from the main result.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate Kest(Err)", 1);
            KEstTesCaseHelper KestHelper = new KEstTesCaseHelper()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData
            };
            try
            {
                // Flag pair false,true, the reverse of the non-HPM K_est class; the same helper
                // otherwise handles both cases.
                KestHelper.TR1_Validate_Kest_Err(itest1, Ki_actual, testCase, false,true);

            }
            catch (Exception e)
            {
                // Only logs the error; the sub-result keeps whatever state the helper reached
                // before it threw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e);
            }
            finally
            {
                // Runs in finally, so the sub-result is always merged into testobj, even after a
                // failure.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1 });
            }
            return bRes;
        }
    }
}
