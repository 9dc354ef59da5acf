using System;
using AppFrameWork;
using TelroTra;
using System.Windows.Forms;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Delivery_Requirements
{
    /// <summary>
    /// Test case that captures one placement of the coil under Vrect measurement and hands the
    /// capture to the shared power-control helper for validation.
    /// </summary>
    public class MPP_PTX_POW_SGC_TC7 : TCExecutionAbstract
    {
        #region Global Declaration
        private bool currentAdminmodeState = false;
        #endregion

        #region Call Back methods
        /// <summary>
        /// PreExecutionCheck: This function verifies if the test case is eligible for execution
        /// </summary>
        public override void PreExecutionCheck()
        {
            // Vrect measurement is forced on for this run; currentAdminmodeState stays false only
            // when this method turned it on, so the finally block in ExecuteTestcase switches it
            // back off only in that case.
            if (QIHelper.IsVrectMeasurementEnabled == false)
                QIHelper.IsVrectMeasurementEnabled = true;
            else
                currentAdminmodeState = QIHelper.IsVrectMeasurementEnabled;

        }
        /// <summary>
        /// PreValidationCheck:This function checks if the the test case needs operator assisted
        /// validation
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// ExecuteTestcase: This function executes the test case
        /// </summary>
        /// <returns>boolean based on success of test case</returns>
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            try
            {
                //Initializing
                ObjComm.Start_Service(testCase.TestId, null, false, 15);
                //Start the Test execution
                if (testCase.TestResultObject.m_IsSelected)
                {
                    //Place Primary Coil
                    CoilType CoilID = CoilType.KIT_BPP_Coil3;
                    // The startup phase must come before the operator prompts, because the remove
                    // and place steps below drive the capture that this call arms.
                    ObjComm.startTestCase_MPP_25W(10, CoilID, MPP_TestCase_Phase_25W.MPP_TP_Calibration, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                    // The coil is removed first and then placed, so that the capture begins with a
                    // fresh placement rather than with a coil already sitting on the pad.
                    ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Dynamic_QI120, true, true);

                    ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilID, true, true);

                    //Wait for expected messages to get captured
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);

                    //Append the QI Validation Helper
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoTest, CoilID));
                }
                //Stop Service
                ObjComm.Stop_Service(testCase.TestId);
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here, so a failed run leaves qIvalidationhelpers
                // empty and ValidateTest reports INCONCLUSIVE.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // This restores the Vrect setting that existed before the run, and runs on both
                // success and failure.
                if (currentAdminmodeState == false)
                    QIHelper.IsVrectMeasurementEnabled = false;
            }
            // bReturn is never set, so this method always returns false.
            return bReturn;
        }

        /// <summary>
        /// ValidateTest: This function validates the test case
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool bReturn = false;

            //Check if there is atleast one instance of iFWmsupdateCount
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated. The helper writes its results into
                // TestResultObject, and the next line then re-applies the resulting overall
                // result.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bReturn;
        }

        /// <summary>
        /// ValidateSubTest:This function calls the sub test cases for validation
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool PTx_power_cntrl_subtasks = false;
            // All sub-test checks and result updates happen inside the helper, which receives the
            // communication object, the capture and the result object.
            MPP_PTX_POW_SGC_Helper MSPP = new MPP_PTX_POW_SGC_Helper()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData,
                _testCase = testCase,
                _testobj = testobj
            };
            MSPP.validatesubtest();
            // This is always false, because the helper's outcome is not read.
            return (PTx_power_cntrl_subtasks);
        } 
        #endregion
    }
}
