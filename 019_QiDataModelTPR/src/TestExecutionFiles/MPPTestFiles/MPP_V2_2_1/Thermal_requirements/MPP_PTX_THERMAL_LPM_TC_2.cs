/*
 * Runs one thermal case with a WPC_T3_Z1_34mm receiver, passing 2 and 0 as the first and last
 * arguments of startTestCase_MPP_25W. ExecuteTestcase starts the service, and for a selected case
 * drives the install and placement prompts, waits for messages and saves them as a single
 * QIvalidationhelper before stopping the service. ValidateTest must come after it: an empty helper
 * list gives FAIL with a rerun message, otherwise ValidateSubTest checks the EDS response through
 * MPP_PTX_THERMAL_TC2_Helper. ExecuteTestcase, ValidateTest and ValidateSubTest return false on
 * every path, so results are read from TestResultObject.
 */
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper;
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;
using static System.Net.Mime.MediaTypeNames;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Thermal_requirements
{
    public class MPP_PTX_THERMAL_LPM_TC_2 : TCExecutionAbstract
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
            // Start_Service runs whether or not the case is selected and is matched by the
            // Stop_Service call at the end.
            int primRxCoilID = ObjComm.Start_Service(testCase.TestId, null);
           

            if (testCase.TestResultObject.m_IsSelected)
            {
                var RxcoilType = CoilType.WPC_T3_Z1_34mm;

                ObjComm.startTestCase_MPP_25W(2, RxcoilType,
                    MPP_TestCase_Phase_25W.PTX_THERMAL, true, true,
                     null, 0);

                ObjComm.Pol_UserInteractions(TestAction.InstallRx, RxcoilType, true, true);

                ObjComm.Pol_UserInteractions(TestAction.PlaceInPosition, RxcoilType, true, true);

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
                // Runs once TR1_Result has been added by ValidateSubTest, and passes the current
                // TestResult back into UpdateTestResult.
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
            // TR1_Result is created before the try, so the finally block adds it even if the
            // helper throws; the exception is only written to the debug log.
            var TR1_Result = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EDS response parameter", 1);
            try
            {
                MPP_PTX_THERMAL_TC2_Helper.TR1_ValidateEDSresponse(ObjComm, TR1_Result, QiPktData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"ValidateSubTest: {ex?.ToString()}");
            }
            finally
            {
                testobj.AddTest(new List<QITestResult>() { TR1_Result });

            }

            return bRetVal;
        }

    }
}
