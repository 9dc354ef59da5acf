/*
 * Captures a power transfer run the same way as MPP_PTX_FOD_MPLA2_PTx_1, differing only in the
 * first argument to startTestCase_MPP_25W. ValidateSubTest grades nothing and returns false. When
 * a capture exists, ValidateTest only re-applies the test object's current result; with no capture
 * the test is INCOMPLETE.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_PTx_2 : TCExecutionAbstract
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
            bool bReturn = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eCoilType = CoilType.PowerTransferCoil;

                ObjComm.startTestCase_MPP_25W(2, eCoilType, MPP_TestCase_Phase_25W.PowerTransfer, true, true, null, 0, 0, false, true);
                ObjComm.Pol_UserInteractions(TestAction.ACTION_REMOVE_COIL, CoilType.OpenCoil);//Remove incase of any failure earlier
                ObjComm.Pol_UserInteractions(TestAction.ACTION_PLACE_COIL, eCoilType);
                // The capture is stored after the wait whether or not every expected message
                // arrived.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, eCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bReturn;
        }
        public override bool ValidateTest()
        {
            bool bReturn = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return bReturn;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Attaches no sub-results to testobj and leaves its result unchanged.
            return false;
        }
    }
}
