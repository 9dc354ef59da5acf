/*
 * Delegates to a NAK_003 test named with section 8_3_40, while this class carries section 8_3_46.
 * The caller sets testCase. ExecuteTestcase passes it on, runs the inner test and adopts its
 * validation helpers. ValidateTest is a single call through to the inner object and is meant to
 * come after a run.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_46_TEST_PTX_CPX_NEG_S10_NAK_003 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// The inner type has the same suffix but a different section number from this class.
        /// </summary>
        private TD_8_3_40_TEST_PTX_CPX_NEG_S10_NAK_003 reflectionTestObj = null;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_8_3_46_TEST_PTX_CPX_NEG_S10_NAK_003()
        {
            reflectionTestObj = new TD_8_3_40_TEST_PTX_CPX_NEG_S10_NAK_003();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnstatus = false;
            // This step must come before the inner run, because it is how the inner object gets
            // its details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // qIvalidationhelpers shows the inner test's list only after this assignment.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return blnstatus;
        }

        public bool ValidateTest()
        {
            bool blnstatus = false;
            reflectionTestObj.ValidateTest();
            return blnstatus;
        }


    }
}
