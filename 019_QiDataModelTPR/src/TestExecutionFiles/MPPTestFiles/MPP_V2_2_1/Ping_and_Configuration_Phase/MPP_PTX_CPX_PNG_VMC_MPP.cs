/*
 * Runs this test by delegating to the MPP_V2_1 Valmedex implementation of the same test.
 * PreExecutionCheck must run first, because it hands this instance's testCase, ObjComm and
 * qIvalidationhelpers to the wrapped instance, which then does the execution and validation. After
 * ValidateTest, this instance takes back whatever helper list the wrapped instance holds.
 */
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_VMC_MPP : TCExecutionAbstract
    {
        MPP_V2_1.Valmedex_250624_1.MPP_PTX_CPX_PNG_VMC_MPP parentTestcase;
        public MPP_PTX_CPX_PNG_VMC_MPP()
        {
            parentTestcase = new MPP_V2_1.Valmedex_250624_1.MPP_PTX_CPX_PNG_VMC_MPP();
        }

        public override void PreExecutionCheck()
        {
            parentTestcase.testCase = testCase;
            parentTestcase.ObjComm = ObjComm;
            parentTestcase.qIvalidationhelpers = qIvalidationhelpers;
        }

        public override bool PreValidationCheck()
        {
             bool result = true;
            return result;
        }

        public override bool ExecuteTestcase()
        {
            bool result = parentTestcase.ExecuteTestcase();
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = parentTestcase.ValidateTest();
            // This takes the wrapped instance's current list reference, so later readers of this
            // instance see the helpers it used.
            qIvalidationhelpers = parentTestcase.qIvalidationhelpers;
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;
            return result;
        }
    }
}
