using QiDataResultsModel;
using LordeLix;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_OVP_25W
{
    public class MPP_PTX_25W_OVP_TC_8 : TCExecutionAbstract
    {
        #region User defined function
        public override void PreExecutionCheck()
        {
            //Nothing found to support this method
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType expectedCoilType = CoilType.MPP;
                ObjComm.startTestCase_MPP_25W(9, expectedCoilType, MPP_TestCase_Phase_25W.PowerTransferPhase);
                // The button press goes to the reed-switch coil and the removal to the MPP coil.
                // Both happen before waitforvalidMsgs, so the snapshot taken by Getupdatedmsgs
                // includes the whole sequence.
                ObjComm.Pol_UserInteractions(TestAction.PTX_Click_Takeback_Button, CoilType.MPP_ReedSwitchCoil);
                ObjComm.Pol_UserInteractions(TestAction.PTX_Remove_TakeBackButton, expectedCoilType);
                ObjComm.waitforvalidMsgs();
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, expectedCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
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
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
        #endregion
    }
}
