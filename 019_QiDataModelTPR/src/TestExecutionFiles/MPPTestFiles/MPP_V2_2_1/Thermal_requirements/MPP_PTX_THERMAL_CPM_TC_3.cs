/*
 * Runs thermal cases 3 and 4 of the MPP 25W negotiation flow with an eP9215 coil and grades the
 * messages captured during the run. ExecuteTestcase starts the service. For a selected case it
 * starts the scripted case, prompts the eP5035 and eP9215 coil handling, waits for messages and
 * stores them in the inherited qIvalidationhelpers list, then stops the service. ValidateTest
 * passes the first stored entry to ValidateSubTest, which runs a shared thermal helper and
 * attaches one named sub-result. ExecuteTestcase has to run first; otherwise the list is empty and
 * the case is marked Aborted.
 */
using AppFrameWork;
using PelvoTec;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Thermal_requirements
{
    /// <summary>
    /// Case 3 passes 3 both as the case number and as the last argument to startTestCase_MPP_25W.
    /// It grades the EDS response through MPP_PTX_THERMAL_TC3_Helper.
    /// </summary>
    public class MPP_PTX_THERMAL_CPM_TC_3 : TCExecutionAbstract
    {
        #region Overrides of TCExecutionAbstract

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started before the selection check and stopped after it.
            // Start_Service and Stop_Service therefore stay paired even when the case is not
            // selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case adds nothing to qIvalidationhelpers, which later sends
            // ValidateTest to its Aborted branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                var test = ObjComm.startTestCase_MPP_25W(3, iCoilType, MPP_TestCase_Phase_25W.Enegotiation_Thermal,
                    true, true, null, 3);
                // The prompts run in sequence: eP5035 first with TestAction.Rem, then the eP9215
                // coil chosen above with TestAction.Place. Message capture starts only after both.
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                // Passes 10 and 5400, and uses the value of iFWmsupdateCount read at this call as
                // the starting count. An empty StatusMessage marked NotTested goes in as the last
                // argument.
                ObjComm.waitforvalidMsgs(10, 5400, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));

                // Whatever Getupdatedmsgs returns after the wait is wrapped with
                // ComplianceSubtestEnum.NONE and the coil type. ValidateTest later reads this
                // entry as index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, iCoilType));
                

            }


            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-result to TestResultObject. The next line then
                // re-submits the TestResult value the object holds after that addition.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // This branch is reached when ExecuteTestcase stored nothing, for example because
                // the case was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Creates one sub-result, named from the spec test ID plus a description, with 1 as
            // its second argument. The helper below records its outcome into it.
            var test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EDS response parameter",
                1);

            try
            {
                MPP_PTX_THERMAL_TC3_Helper.TR1_ValidateEDSresponse(ObjComm, test1, QiPktData);
            }
            catch (System.Exception ex)
            {
                // The whole exception text, as produced by ToString, is logged and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateSubTest: " + ex);
            }
            finally
            {
                // Runs in finally, so test1 is attached with AddTest even when the helper threw,
                // in whatever state it reached.
                testobj.AddTest(new List<QITestResult>() { test1 }, true);
            }

            return false;
        }

        #endregion
    }



    /// <summary>
    /// Case 4 follows the same capture sequence as case 3 with 4 as the case number. It is graded
    /// through MPP_PTX_THERMAL_TC4_Helper and merged through obj_MPPhelper.
    /// </summary>
    public class MPP_PTX_THERMAL_CPM_TC_4 : TCExecutionAbstract
    {
        #region Overrides of TCExecutionAbstract

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                var test = ObjComm.startTestCase_MPP_25W(4, iCoilType, MPP_TestCase_Phase_25W.Enegotiation_Thermal,
                    true, true, null, 3);
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                ObjComm.waitforvalidMsgs(10, 5400, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, iCoilType));
                
            }

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var result = false;
            var test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR's requested cooling level and its response for SET_COOLING_PARAM packet", 1);
            try
            {
                // The value returned by BringUpForThermalTC4 is the input to TR1ValidateResponse.
                // If the first call throws, the second never runs.
                var thermalData1 = MPP_PTX_THERMAL_TC4_Helper.BringUpForThermalTC4(QiPktData, test1, ObjComm);
                MPP_PTX_THERMAL_TC4_Helper.TR1ValidateResponse(thermalData1, test1, ObjComm);
            }
            catch (System.Exception ex)
            {
                // Logs only the method name and ex.Message, not the full exception text that case
                // 3 logs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // In finally, test1 is merged into testobj through UpdateMainTestRes even after an
                // exception.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { test1 });

            }

            return result;
        }


        #endregion
    }







}
