/*
 * Runs case ILL_020 through the V_1_3_2 class of the same name. The runner sets testCase, calls
 * ExecuteTestcase and then ValidateTest. The wrapper forwards testCase and takes over the inner
 * helper list once the run is done.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_020 : iTestCase
    {

        /// <summary>
        /// Created once and reused for every call on this wrapper.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_020 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_020()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_020();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Passed on every run, so the inner object always sees the current testCase.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the empty list from the constructor with the inner object's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return flag;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            // Works on the inner object's state rather than this wrapper's list, so
            // ExecuteTestcase must come first to hand over testCase.
            reflectionTestObj.ValidateTest();
            return flag;
        }
    }
}
