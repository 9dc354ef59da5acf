/*
 * Runs a test by handing the whole run to an instance of the QITestCasesV_1_3_2 class
 * TD_8_3_37_TEST_PTX_CPX_NEG_S10_ACK_004. ExecuteTestcase gives that instance this object's
 * testCase, runs it and takes over its capture list, and ValidateTest calls the instance's
 * validation. Neither method here ever returns true.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_43_TEST_PTX_CPX_NEG_S10_ACK_004 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_37_TEST_PTX_CPX_NEG_S10_ACK_004 reflectionTestObj;
        #region iTestcase Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion
        #region Constructor
        public TD_8_3_43_TEST_PTX_CPX_NEG_S10_ACK_004()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_3_37_TEST_PTX_CPX_NEG_S10_ACK_004();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Methods
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The inner test shares this TestCaseDetails reference, so its results are written to
            // this test's TestResultObject.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Swaps in the inner test's list for the empty one made by the constructor. Validation
            // below works on the inner test's list regardless of this field.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetVal;
        }
        public bool ValidateTest()
        {
            bool bRetVal = false;
            // The inner result is ignored. Call this only after ExecuteTestcase, which is where
            // the inner test receives testCase.
            reflectionTestObj.ValidateTest();
            return bRetVal;
        }
        #endregion
    }
}
