/*
 * Forwards to TD_6_2_24_TEST_PTX_PDX_EPP_MAX_001 in QITestCasesV_1_3_2, numbered one lower than
 * this class. The constructor creates that delegate, ExecuteTestcase passes it testCase and takes
 * its validation list, and ValidateTest forwards.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;


namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_25_TEST_PTX_PDX_EPP_MAX_001 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_24_TEST_PTX_PDX_EPP_MAX_001 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm;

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

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_6_2_25_TEST_PTX_PDX_EPP_MAX_001()
        {
            // This is one instance reused for every call, so state the delegate keeps persists
            // between runs.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_24_TEST_PTX_PDX_EPP_MAX_001();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            // If testCase was never assigned, the delegate is given null.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // Always false; callers get the delegate's entries through qIvalidationhelpers.
            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;

            reflectionTestObj.ValidateTest();

            return result;
        }
    }
}
