/*
 * Runs a guaranteed-power test for a 25W mode and then judges the result. It starts a service and
 * runs the Target_PPL_With_ILim_3_75A phase on coil A11. It then prompts the user to move the
 * device from coil A14 onto A11 and captures the resulting status messages into a validation
 * helper. ValidateTest reads that helper list, so ExecuteTestcase must run first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.Power_Delivery_Requirements;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER_25W : TCExecutionAbstract
    {
        #region Public methods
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
            bool isExceptionOccured = false;

            // The service starts before the selection check, so the Stop_Service call below runs
            // whether or not the test is selected.
            ObjComm.Start_Service( testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Coil_A11;
                ObjComm.startTestCase_MPP_25W((int)TestType.MPP, coilType, MPP_TestCase_Phase_25W.Target_PPL_With_ILim_3_75A, true,true, null, 0, 0, false, true);
                ObjComm.Pol_UserInteractions( TestAction.Remove, CoilType.Coil_A14, true, true);// remove the device from the coil
                ObjComm.Pol_UserInteractions( TestAction.Place, coilType, true, true);// place the device on custom coil


                // Waits for messages newer than the current firmware update count, then stores
                // them tagged as TestCase1 with the coil in use.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestCase1, coilType));
            }

            ObjComm.Stop_Service( testCase.TestId);
            return isExceptionOccured;
        }

        public override bool ValidateTest()
        {
            bool isExceptionOccured = false;
            // An empty list means nothing was captured, for example when the test was not
            // selected, and the test is then reported incomplete.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is judged.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return isExceptionOccured;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isExceptionOccured = false;
            try
            {
                MPP_PTX_POW_GUARANTEED_POWER_25W_Helper objMPP_PTX_POW_GUARANTEED_POWER_25W = new MPP_PTX_POW_GUARANTEED_POWER_25W_Helper { ObjComm = ObjComm, QiPktData = QiPktData, _testCase = testCase, _testobj = testobj };
                objMPP_PTX_POW_GUARANTEED_POWER_25W.ValidateSubTest(false);
                testobj = objMPP_PTX_POW_GUARANTEED_POWER_25W._testobj;
            }
            catch (Exception ex)
            {
                // Validation errors are logged under this method's name and swallowed, so the
                // method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

            return isExceptionOccured;
        }
        #endregion
    }
}
