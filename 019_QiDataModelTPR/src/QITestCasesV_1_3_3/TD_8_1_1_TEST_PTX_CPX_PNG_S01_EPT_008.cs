/*
 * Forwards this test case to the class with the same name in QITestCasesV_1_3_2, which is built
 * once in the constructor. ExecuteTestcase gives that object the current testCase, runs it, and
 * exposes its validation helpers as this wrapper's own; ValidateTest delegates to the same object.
 * Callers set testCase first, then execute, then validate, because the test case travels to the
 * inner object only during execution.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.QITestCasesV_1_3_2;
namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_008 : iTestCase
    {
        /// <summary>
        /// Reference to the V1.3.2 implementation of this test case
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_008 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_008()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_008();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region TestExecution Section
        /// <summary>
        /// This function is used to execute the test
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bStatus = false;
            // The test case is passed at call time, so assigning testCase afterwards does nothing
            // until the next execution.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This adopts the inner object's list in place of the empty one from the constructor,
            // so helpers added here earlier are dropped.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bStatus;
        }
        #endregion

        #region TestValidation Section
        /// <summary>
        /// This function is used to validate the test
        /// </summary>
        public bool ValidateTest()
        {
            bool bStatus = false;
            // The inner verdict is not kept, so this method returns false in every case.
            reflectionTestObj.ValidateTest();
            return bStatus;
        }
        #endregion
    }
}
