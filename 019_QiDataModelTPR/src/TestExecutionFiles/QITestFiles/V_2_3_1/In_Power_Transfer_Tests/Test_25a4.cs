/*
 * Prompts the operator to connect the probes, then runs the test through a V_1_3_3 Test_25a1
 * instance. The run happens only when the test case is selected and Show230FOMessages returns OK.
 * After RunFOD finishes, one QIvalidationhelper made from ObjComm's updated messages is appended.
 * Validation calls pass straight through to that instance, whose fields are filled at the start of
 * ExecuteTestcase.
 */
using AppFrameWork;

using TelroTraTPR;

using QiDataResultsModel;

using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests;

using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.In_Power_Transfer_Tests
{
    public class Test_25a4 : TCExecutionAbstract
    {
        #region Local Instance

        V_1_3_3.In_Power_Transfer_Tests.Test_25a1 testInstance = new V_1_3_3.In_Power_Transfer_Tests.Test_25a1();

        #endregion

        #region Methods
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {

            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;

            bool IsTestPass = false;
            DialogResult gmsg = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName,
                                                        MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            // When the test case is not selected, no run happens and no entry is added to
            // qIvalidationhelpers.
            if (testCase.TestResultObject.m_IsSelected)
            {
                gmsg = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum);

                if (gmsg == DialogResult.OK)
                {
                    // CommonHelper.IsSkip_testCase is static, so clearing it here changes the flag
                    // for every reader of it, not only this test.
                    CommonHelper.IsSkip_testCase = false;
                    testInstance.RunFOD(1000, testCase.TestResultObject, 60);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                }
            }
            return IsTestPass;
        }

        public override bool ValidateTest()
        {
            return testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return testInstance.ValidateSubTest(testobj, QiPktData);
        }
        #endregion
    }
}
