/*
 * Forwards each step of this test case to a Test_25 instance. ExecuteTestcase passes in this
 * object's testCase, ObjComm and qIvalidationhelpers and returns that instance's result, and both
 * validation methods return what the instance reports.
 */
using AppFrameWork;

using TelroTraTPR;

using QiDataResultsModel;

using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests;

using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.In_Power_Transfer_Tests
{
    public class Test_25_1 : TCExecutionAbstract
    {
        #region Local Instance

        Test_25 testInstance = new Test_25();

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

            // The instance gets the test case, communication object and helper list only here, so
            // ValidateTest and ValidateSubTest rely on ExecuteTestcase having run first.
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;

            return testInstance.ExecuteTestcase();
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
