/*
 * Runs thermal test case 8 for the 25W coil and records the status messages reported during it.
 * After a service session opens, a selected test starts case 8 in its Init phase. The operator is
 * prompted to remove the stand's default transmitter and place the 25W unit, and the messages
 * gathered afterwards are stored as one Revision helper. ValidateTest must follow ExecuteTestcase,
 * because it works only from the helpers that method adds.
 */
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Thermal_requirements
{
    public class MPP_PTX_25W_THERMAL_TC_8 : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }

        public override bool PreValidationCheck()
        {
            return true;
        }//Validate test precondition

        public override bool ExecuteTestcase()
        {
            bool isexecutiondone = false;

            // Start_Service and Stop_Service bracket the selection check, so the session is opened
            // and closed whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                //25W coil
                var coilinfo = AppFrameWork.CoilType.NA_25W;

                //start test case
                ObjComm.startTestCase_MPP_25W(8, coilinfo, AppFrameWork.MPP_TestCase_Phase_25W.Init,
                    true, true, null, 0, 0, false, true, -1, false);

                //remove stand default tx unit & place 25W
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.remove5w, AppFrameWork.CoilType.Tx_Stand, true, true, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.place, coilinfo, true, true, false);

                //collect appended msgs during the test.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Reading the updated messages after the wait captures what arrived during the
                // test, and this helper is at index 0, which ValidateTest consumes.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Revision, coilinfo));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return isexecutiondone;
        }//Execute test

        public override bool ValidateTest()
        {
            bool isvalidationdone = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // The NotDone result here covers the case where no helper was stored, for example
                // when the test was unselected.
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NotDone);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }


            return isvalidationdone;
        }//validate test

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }//Validate current session

    }//8
}
