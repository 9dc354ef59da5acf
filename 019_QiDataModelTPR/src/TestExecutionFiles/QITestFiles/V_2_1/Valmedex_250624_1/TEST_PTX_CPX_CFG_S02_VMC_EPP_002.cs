/*
 * Runs this V_2_1 test by forwarding every lifecycle call to an instance of the V_2_2_1
 * Configuration_Phase_Tests class of the same name, created once in the constructor and held for
 * the wrapper's lifetime; return values come back unchanged.
 */
using LordeLix;
using QiDataResultsModel;
using AppFrameWork;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Valmedex_250624_1
{
    class TEST_PTX_CPX_CFG_S02_VMC_EPP_002 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_002 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_002()
        {
            testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_002();
        }
        public override void PreExecutionCheck()
        {
            testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return testInstance.PreValidationCheck();
        }

        public override bool ExecuteTestcase()
        {
            // The inner instance gets this wrapper's testCase, ObjComm and qIvalidationhelpers
            // right before it executes; ValidateTest and ValidateSubTest forward without assigning
            // them, so they depend on this call having run first.
            testInstance.testCase = testCase;
            testInstance.ObjComm = ObjComm;
            testInstance.qIvalidationhelpers = qIvalidationhelpers;
            return testInstance.ExecuteTestcase();
        }
        #region Test Validation
        public override bool ValidateTest()
        {
            return testInstance.ValidateTest();
        }// End Validate Function
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
        #endregion
    }
}
