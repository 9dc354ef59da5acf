/*
 * Runs one 25W MPP OVP capture with the Feig751 coil and reports whether it produced data.
 * ExecuteTestcase starts the service. For a selected case it starts the MPP_OVP phase, connects
 * the ACS coil, sets coupling, waits for messages and stores them as one validation helper, then
 * stops the service. ValidateTest reads that helper at index 0, so it must run after
 * ExecuteTestcase.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_OVP_25W
{
    public class MPP_PTX_25W_OVP_TC_10 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes a session but adds no helper.
            ObjComm.Start_Service(testCase.TestId);


            if (testCase.TestResultObject.m_IsSelected)
            {
                var TestCoilType = CoilType.Feig751;
                ObjComm.startTestCase_MPP_25W(10, TestCoilType, MPP_TestCase_Phase_25W.MPP_OVP, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.ACS, true, true);
                ObjComm.Pol_UserInteractions(TestAction.SetCoupling, TestCoilType, true, true);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                //verify the captured packet data
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //updation of Test result of complete subtest
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list, as after an unselected run, marks the result as an error
                // with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.tTestFailedError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}
