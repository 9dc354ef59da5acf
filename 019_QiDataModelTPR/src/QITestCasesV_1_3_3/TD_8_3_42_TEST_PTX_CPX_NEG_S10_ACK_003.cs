/*
 * Runs a test by handing all the work to an instance of the QITestCasesV_1_3_2 class
 * TD_8_3_36_TEST_PTX_CPX_NEG_S10_ACK_003. ExecuteTestcase passes this object's testCase to that
 * instance, runs it and adopts its capture list. ValidateTest runs the instance's own validation.
 * Both methods here always return false.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_42_TEST_PTX_CPX_NEG_S10_ACK_003 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_36_TEST_PTX_CPX_NEG_S10_ACK_003 reflectionTestObj;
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
        public TD_8_3_42_TEST_PTX_CPX_NEG_S10_ACK_003()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_3_36_TEST_PTX_CPX_NEG_S10_ACK_003();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Methods
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The inner test gets the same TestCaseDetails reference, so the results it records
            // land in this test's TestResultObject.
            reflectionTestObj.testCase= testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the empty constructor list with the inner test's list. ValidateTest below
            // still grades the inner test's own list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetVal;
        }
        public bool ValidateTest()
        {
            bool bRetVal = false;
            // The inner return value is discarded. This call belongs after ExecuteTestcase, which
            // is where the inner test receives testCase.
            reflectionTestObj.ValidateTest();
            return bRetVal;
        }
        #endregion
    }
}
