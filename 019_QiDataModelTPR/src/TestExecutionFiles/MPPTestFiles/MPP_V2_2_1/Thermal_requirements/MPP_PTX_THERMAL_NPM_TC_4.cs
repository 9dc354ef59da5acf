/*
 * Runs the thermal compliance case SPEC2_THERMAL_NPM_TC4. ExecuteTestcase captures the messages of
 * a selected session into qIvalidationhelpers, and ValidateTest sends the first entry to
 * ValidateSubTest. There, MPP_PTX_THERMAL_TC4_Helper first builds nested lists of thermal message
 * data from the capture and then validates the responses from those lists. Both steps write into
 * one result item, which UpdateMainTestRes merges into the main result; with no capture, the case
 * is marked NOT_EXECUTED.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper;
using TestCaseModelHelper = QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.TestCaseModelHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Thermal_requirements
{
    public class MPP_PTX_THERMAL_NPM_TC_4 : TCExecutionAbstract
    {
        
        public override void PreExecutionCheck()
        {
            
        }
        public override bool PreValidationCheck()
        {
            bool bpreValidcheck = true;
            return bpreValidcheck;
        }
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            

            ObjComm.Start_Service(testCase.TestId);
            // Despite the indentation, the session start, the coil prompts, the wait and the Add
            // are all inside this block.
            if (testCase.TestResultObject.m_IsSelected)
            {

                CoilType RefCoil = CoilType.HCA1;
                ObjComm.startTestCase_MPP_25W(4, RefCoil, MPP_TestCase_Phase_25W.SPEC2_THERMAL_NPM_TC4, true, true, null, 1);

            ObjComm.Pol_UserInteractions(TestAction.Insert, CoilType.PCA1);
            ObjComm.Pol_UserInteractions(TestAction.Remove, RefCoil);


            ObjComm.waitforvalidMsgs(10, 5400, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), RefCoil));
            }

            // Runs on every call, selected or not, so the service is always stopped.
            ObjComm.Stop_Service(testCase.TestId);

            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured entry is validated, and TestResultObject.TestResult is
                // then re-applied.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return retVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;

            QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify TPR's requested cooling level and its response for SET_COOLING_PARAM packet", 1);

            try
            {
                // The bring-up step must come first, because its returned lists are the data
                // TR1ValidateResponse checks; if it throws, the response validation is skipped.
                List<List<TestCaseModelHelper.ThermalMessagesData>> initialiseData = MPP_PTX_THERMAL_TC4_Helper.BringUpForThermalTC4(QiPktData, itest1, ObjComm);
                MPP_PTX_THERMAL_TC4_Helper.TR1ValidateResponse(initialiseData, itest1, ObjComm);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, after the method name; itest1 keeps
                // whatever the helpers had set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // Runs even after an exception, so itest1 is always merged into testobj.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1 });
            }



            return retVal;
        }

    }
}
