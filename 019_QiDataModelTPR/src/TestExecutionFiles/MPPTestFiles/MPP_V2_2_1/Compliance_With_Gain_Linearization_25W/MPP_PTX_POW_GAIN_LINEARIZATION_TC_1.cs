/*
 * Runs an MPP 25W gain linearization case with the MPP_TX_GL coil. ExecuteTestcase starts the
 * sequence, removes and replaces the coil, waits for traffic and stores one validation helper.
 * ValidateTest then hands that helper to ValidateSubTest, or reports Tool_Error when nothing was
 * captured.
 */
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_Gain_Linearization_25W
{
    /// <summary>
    /// Execute all files for MPP_PTX_POW_GAIN_LINEARIZATION_TC_1 and control error (comm interface) file name: MPP_PTX_POW_GAIN_LINEARIZATION_TC_1.cs
    /// </summary>
    public class MPP_PTX_POW_GAIN_LINEARIZATION_TC_1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            return;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool _isAbort = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {

                #region "Prepare"
                var coilID = CoilType.MPP_TX_GL;
                // The sequence is started with Phase_COUNTER and the gain linearization coil
                // chosen above.
                ObjComm.startTestCase_MPP_25W(2, coilID, MPP_TestCase_Phase_25W.Phase_COUNTER, true, true);
                ObjComm.Pol_UserInteractions(TestAction.REMOVECOIL, CoilType.DisaableCOIL);
                ObjComm.Pol_UserInteractions(TestAction.PLACECOIL, coilID);

                #endregion
                #region "Execute" 
                //coallation
                ObjComm.waitforvalidMsgs(10, 600,  ObjComm.iFWmsupdateCount);
                #endregion
                // One helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilID));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return _isAbort;
        }

        public override bool ValidateTest()
        {

            bool _isAbort = false;

            #region "Validate"
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateSubTest adds no sub-results here, so this step re-applies whatever
                // TestResult the object already holds.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tool_Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            #endregion

            return _isAbort;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Always returns false without reading its arguments, so no check runs on the captured
            // messages.
            return false;
        }

    }
}
