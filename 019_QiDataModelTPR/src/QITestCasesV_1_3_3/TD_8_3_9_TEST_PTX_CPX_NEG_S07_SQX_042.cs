/*
 * Runs this test case through the same-named class in the QITestCasesV_1_3_2 namespace, so the
 * 1.3.3 set reuses that logic. ExecuteTestcase passes testCase to the wrapped object, runs it and
 * takes its validation helper list; ValidateTest forwards to the same object.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_042 : iTestCase
    {
        #region private members
        /// <summary>
        /// Fully qualified because in this namespace the short name means this class itself; types
        /// in the enclosing namespace win over using imports.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_042 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region constructor
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_042()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_042();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion //constructor
        #region public members
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion //public members
        #region public method
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Passed on each run, so a testCase set after construction still reaches the wrapped
            // object.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the constructor's empty list, so qIvalidationhelpers holds results only
            // after ExecuteTestcase.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion //public method
    }
}
