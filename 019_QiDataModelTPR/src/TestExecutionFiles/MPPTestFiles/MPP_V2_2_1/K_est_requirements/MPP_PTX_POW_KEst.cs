/*
 * Runs one K_est test case against a PTx. PreExecutionCheck reads the measured Ki value for this
 * test case. ExecuteTestcase drives the rig through test setup, power-on and coil placement, then
 * stores the captured message stream in qIvalidationhelpers. ValidateTest hands that capture to
 * KEstTesCaseHelper. Ki_actual gates both execution and validation, so PreExecutionCheck must run
 * first; otherwise Ki_actual stays 0, no service is started, and the result becomes Error.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.KEstTestHelper;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.K_est_requirements

{
    // POW.K_EST
    public class MPP_PTX_POW_KEst : TCExecutionAbstract
    {
        /// <summary>
        /// Holds 0 until PreExecutionCheck runs; ExecuteTestcase and ValidateTest both treat any
        /// value that is not above zero as "not updated".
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

            // When Ki is not positive, neither Start_Service nor Stop_Service is called;
            // ValidateTest reports that case as Error.
            if (Ki_actual > 0)
            {
                ObjComm.Start_Service(testCase.TestId);
                //Test Selected
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // This coil is the one placed and tagged on the captured data; the POWER_ON
                    // interaction is passed a different coil value.
                    CoilType nCoilIndexToTest = CoilType.CTS600342_r2_5_31uH_with_20h_cable_ITECOM_000101_05___Spiral_6;
                    ObjComm.startTestCase_MPP_25W(1, nCoilIndexToTest, MPP_TestCase_Phase_25W.K_Est);
                    ObjComm.Pol_UserInteractions(TestAction.POWER_ON, CoilType.CTS600442_r1_5_61uH_with_18h_cable_ITECOM_000101_05___Spiral_3);
                    ObjComm.Pol_UserInteractions(TestAction.PLACE, nCoilIndexToTest);
                    // After the wait, the updated messages are wrapped with this subtest's enum
                    // and the coil so that ValidateTest can read them at index 0.
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()
                        , ComplianceSubtestEnum.MPP_PTX_POW_KEst, nCoilIndexToTest));



                }
                ObjComm.Stop_Service(testCase.TestId);
            }//If Ki>0
            // bres is never assigned, so this returns false; the real outcome is carried by
            // testCase.TestResultObject.
            return bres;
        }
        public override bool ValidateTest()
        {
            bool bres = false;
            if (Ki_actual > 0)
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first captured helper is validated; UpdateTestResult then reapplies
                    // whatever result ValidateSubTest left on the object.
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
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate Kest(Err)", 1);
            KEstTesCaseHelper KestHelper = new KEstTesCaseHelper()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData
            };

            try
            {
                // Passes the measured Ki together with the flag pair true,false; the HPM class
                // passes false,true to the same check.
                KestHelper.TR1_Validate_Kest_Err(itest1, Ki_actual, testCase, true, false);

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + e);
            }
            finally
            {
                // This runs in finally, so the sub-result is merged into the main result even
                // after an exception has been logged.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1 });
            }
            return bRes;
        }
    }
}
