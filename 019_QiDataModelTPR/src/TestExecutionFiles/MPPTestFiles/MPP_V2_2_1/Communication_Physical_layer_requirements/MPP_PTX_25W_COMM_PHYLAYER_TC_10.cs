/*
 * Runs a 25W communication-phase test case with the Flex_CPM coil and records what the device
 * reports. ExecuteTestcase opens the service for this test ID. When the result object is selected,
 * it starts test case 10, prompts for the Red-to-Flex_CPM coil swap, waits for messages, and
 * stores them as one validation helper. ValidateTest validates the first stored helper, or sets
 * TR_FAIL_COMM and a rerun message when the list is empty. ValidateSubTest sets no result and
 * returns false.
 */
using AppFrameWork;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Communication_Physical_layer_requirements
{
    public class MPP_PTX_25W_COMM_PHYLAYER_TC_10 : TCExecutionAbstract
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
            bool blnresult = false;
            // Start_Service and the later Stop_Service bracket the run for this test ID. The stop
            // call sits outside the selection check, so it runs in every case.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType qicoil = CoilType.Flex_CPM;
                ObjComm.startTestCase_MPP_25W(10, qicoil, MPP_TestCase_Phase_25W.Comm);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Red);
                ObjComm.Pol_UserInteractions(TestAction.Place, qicoil);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The helper is appended after the wait finishes. ValidateTest later reads index 0
                // of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Other, qicoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return blnresult;
        }
        public override bool ValidateTest()
        {
            bool blnres = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_FAIL_COMM);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return blnres;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blnres = false;
            return blnres;
        }
    }
}
