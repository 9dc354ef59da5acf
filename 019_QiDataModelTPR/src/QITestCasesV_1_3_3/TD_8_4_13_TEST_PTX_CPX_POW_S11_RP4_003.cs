/*
 * Runs this test case by delegating to a TD_8_4_12_TEST_PTX_CPX_POW_S11_RP4_003 object, so its
 * logic is reused under the new number. ExecuteTestcase passes testCase to that object, runs it
 * and takes its validation helper list; ValidateTest forwards to the same object.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_4_13_TEST_PTX_CPX_POW_S11_RP4_003 : iTestCase
    {
        #region private members
        private TD_8_4_12_TEST_PTX_CPX_POW_S11_RP4_003 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region constructor
        public TD_8_4_13_TEST_PTX_CPX_POW_S11_RP4_003()
        {
            // One wrapped instance is made per wrapper, so execution and validation share its
            // state.
            reflectionTestObj = new TD_8_4_12_TEST_PTX_CPX_POW_S11_RP4_003();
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
