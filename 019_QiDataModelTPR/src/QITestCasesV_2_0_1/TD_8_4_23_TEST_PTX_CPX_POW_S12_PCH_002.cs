/*
 * Runs this test case by passing both steps to an inner TD_8_4_22_TEST_PTX_CPX_POW_S12_PCH_002
 * object from QITestCasesV_1_3_2. ExecuteTestcase gives it testCase, runs it and takes over its
 * validation list. ValidateTest then calls the inner validation. The inner object receives
 * testCase only inside ExecuteTestcase, so ExecuteTestcase must run first.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_4_23_TEST_PTX_CPX_POW_S12_PCH_002 : iTestCase
    {
        /// <summary>
        /// Created once in the constructor and reused for every run. An ObjComm set on this wrapper
        /// is not passed to it.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_22_TEST_PTX_CPX_POW_S12_PCH_002 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_4_23_TEST_PTX_CPX_POW_S12_PCH_002()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_22_TEST_PTX_CPX_POW_S12_PCH_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
             bool status = false;
        reflectionTestObj.testCase = testObj;
        reflectionTestObj.ExecuteTestcase();
        // Replaces the list made in the constructor with the inner object's list, so
        // qIvalidationhelpers afterwards shows the inner results.
        _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }
        public bool ValidateTest()
        {

            bool status = false;
            reflectionTestObj.ValidateTest();
            return status;
        }
    }
}
