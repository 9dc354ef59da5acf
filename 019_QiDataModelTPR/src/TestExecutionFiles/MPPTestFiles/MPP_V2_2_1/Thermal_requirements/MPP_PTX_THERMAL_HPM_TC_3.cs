/*
 * Runs thermal cases 3 and 4 of the MPP 25W negotiation flow with an eP9215 coil, passing 2 as the
 * last argument of startTestCase_MPP_25W where the CPM classes pass 3. Each ExecuteTestcase
 * brackets its work between Start_Service and Stop_Service and, for a selected case, captures the
 * updated messages into qIvalidationhelpers. ValidateTest grades the first captured entry through
 * ValidateSubTest, or marks the result Aborted with a rerun hint when nothing was captured. Case 3
 * checks the EDS response; case 4 checks the requested cooling level and the SET_COOLING_PARAM
 * response.
 */
using AppFrameWork;
using PelvoTec;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Thermal_requirements
{
    /// <summary>
    /// Case 3 with 2 as the last argument. It is graded by the same TR1_ValidateEDSresponse call
    /// that the CPM case 3 uses.
    /// </summary>
    public class MPP_PTX_THERMAL_HPM_TC_3 : TCExecutionAbstract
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
            // Selection gates only the capture; the service start and stop around it run either
            // way.
            if (testCase.TestResultObject.m_IsSelected)
            {
                var iCoilType = CoilType.eP9215;
                var test = ObjComm.startTestCase_MPP_25W(3, iCoilType, MPP_TestCase_Phase_25W.Enegotiation_Thermal,
                    true, true, null, 2);
                // Both coil prompts finish before waitforvalidMsgs is called, so iFWmsupdateCount
                // is read after placement.
                ObjComm.Pol_UserInteractions(TestAction.Rem, CoilType.eP5035);
                ObjComm.Pol_UserInteractions(TestAction.Place, iCoilType);
                ObjComm.waitforvalidMsgs(10, 5400, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)TestResult.NotTested));
                // Each run appends one entry. ValidateTest reads element 0 only, so any later
                // entry is ignored.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, iCoilType));
                
            }

            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // The Count check keeps index 0 from being read on an empty list.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without captured data, the result becomes Aborted and the description asks for a
                // setup check and rerun.
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The sub-result name joins the spec test ID and the check being made; the helper
            // fills in its outcome.
            var test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EDS response parameter",
                1);

            try
            {
                MPP_PTX_THERMAL_TC3_Helper.TR1_ValidateEDSresponse(ObjComm, test1, QiPktData);
            }
            catch (System.Exception ex)
            {
                // The exception is written to the debug log as an error, and control moves on to
                // the finally block.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateSubTest: " + ex);
            }
            finally
            {
                // AddTest with true attaches test1 whether or not the helper completed.
                testobj.AddTest(new List<QITestResult>() { test1 }, true);
            }

            return false;
        }

        #endregion
    }



    /// <summary>
    /// Case 4 with 2 as the last argument, graded through the TC4 helper pair.
    /// </summary>
    public class MPP_PTX_THERMAL_HPM_TC_4 : TCExecutionAbstract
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
                    true, true, null, 2);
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
                // TR1ValidateResponse works on what BringUpForThermalTC4 returned from the
                // captured messages. An exception in either call skips the rest.
                var thermalData1 = MPP_PTX_THERMAL_TC4_Helper.BringUpForThermalTC4(QiPktData, test1, ObjComm);
                MPP_PTX_THERMAL_TC4_Helper.TR1ValidateResponse(thermalData1, test1, ObjComm);
            }
            catch (System.Exception ex)
            {
                // Only the method name and the exception message reach the log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // UpdateMainTestRes merges test1 into testobj on every path, including after an
                // exception.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { test1 });

            }

            return result;
        }


        #endregion
    }







}
