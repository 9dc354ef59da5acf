/*
 * Runs one thermal case with a WPC_T3_Z1_34mm receiver, passing 4 and 0 as the first and last
 * arguments of startTestCase_MPP_25W. ExecuteTestcase starts the service, handles the operator
 * prompts and the message wait for a selected case, keeps the messages in one QIvalidationhelper
 * and stops the service. ValidateTest fails the case when no helper exists. Otherwise
 * ValidateSubTest checks the requested cooling level and the response to SET_COOLING_PARAM in two
 * MPP_PTX_THERMAL_TC4_Helper steps, and records the result through UpdateMainTestRes rather than
 * AddTest. ExecuteTestcase, ValidateTest and ValidateSubTest return false on every path.
 */
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper;
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;
using static System.Net.Mime.MediaTypeNames;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Thermal_requirements
{
    public class MPP_PTX_THERMAL_LPM_TC_4 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()//required to validate the preconditions again before execution
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            int primRxCoilID = ObjComm.Start_Service(testCase.TestId, null);
           

            if (testCase.TestResultObject.m_IsSelected)
            {
                var RxcoilType = CoilType.WPC_T3_Z1_34mm;


                ObjComm.startTestCase_MPP_25W(4, RxcoilType,
                    MPP_TestCase_Phase_25W.PTX_THERMAL, true, true,
                     null, 0);

                ObjComm.Pol_UserInteractions(TestAction.InstallRx, RxcoilType, true, true);

                ObjComm.Pol_UserInteractions(TestAction.PlaceInPosition, RxcoilType, true, true);

                // The messages returned by Getupdatedmsgs after this wait make up the single
                // helper that ValidateTest passes on.
                ObjComm.waitforvalidMsgs(10, 90 * 60, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                     ComplianceSubtestEnum.Default, RxcoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            var TR1_Result = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify TPR's requested cooling level and its response for SET_COOLING_PARAM packet", 1);
            try
            {
                // BringUpForThermalTC4 must run first, because its return value is what
                // TR1ValidateResponse checks; both steps write into the same TR1_Result.
                var datalist_Assertion_thermalratings = MPP_PTX_THERMAL_TC4_Helper.BringUpForThermalTC4(QiPktData, TR1_Result, ObjComm);
                MPP_PTX_THERMAL_TC4_Helper.TR1ValidateResponse(datalist_Assertion_thermalratings, TR1_Result, ObjComm);

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, prefixed with the name GetCurrentMethod
                // reports for this method.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} : { ex.Message }");
            }
            finally
            {
                // Because TR1_Result is built before the try, it reaches UpdateMainTestRes even
                // when either helper step throws.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { TR1_Result });
            }

            return bRetVal;
        }

    }
}
