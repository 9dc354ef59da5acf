/*
 * Runs a 25W MPP physical-layer test on the tester and turns the captured messages into a result.
 * ExecuteTestcase always opens and closes the service. Only when the test is selected does it
 * configure test case 9 with coil CoilID_5 in the 360 kHz ping phase, prompt for the NFC tag and
 * coil placement, wait for messages and store them as one validation helper. ValidateTest then
 * reads that helper list.
 */
using System.Drawing.Text;
using AppFrameWork;
using Microsoft.AspNetCore.Http.Features.Authentication;
using System.Collections.Generic;
using QiDataResultsModel;
using PacketModuleLib;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Communication_Physical_layer_requirements
{
    public class MPP_PTX_25W_COMM_PHYLAYER_TC_9 : TCExecutionAbstract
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
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if(testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.CoilID_5;
                ObjComm.startTestCase_MPP_25W(9, coilType, MPP_TestCase_Phase_25W.PTX_360_kHz_Ping_Phase_MPP, true, true, null, 0, 0, false, true, -1, false);
                ObjComm.Pol_UserInteractions(TestAction.NFC_Tag, CoilType.CoilID_1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Coil_Placement, coilType, true, true, false);
                // Waits on messages counted from the current ObjComm.iFWmsupdateCount, starting
                // from an empty StatusMessage, and collects them with Getupdatedmsgs on the next
                // line.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return flag;
        }
        public override bool ValidateTest()
        {
            bool flag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated; the result already held by
                // TestResultObject is then committed.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // The helper list is empty when the test was not selected, because ExecuteTestcase
                // adds nothing in that case, so it fails with the setup message.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_NORMAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return flag;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}
