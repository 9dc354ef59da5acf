/*
 * Delegates the TD_10_2_6 test case to its counterpart of the same name under the v1_3 alias. The
 * wrapper holds the test details and the validation list. Each run copies the details into the
 * counterpart, executes it, then takes back whatever helper list the counterpart exposes.
 */
using QiDataResultsModel;
using System.Collections.Generic;
using System.Windows.Forms;

using v1_3 = QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_10_2_6_MP_TX_FOD_OPERATE_FO_REACT_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private v1_3.TD_10_2_6_MP_TX_FOD_OPERATE_FO_REACT_TC1 reflectionTestObj;

        public TD_10_2_6_MP_TX_FOD_OPERATE_FO_REACT_TC1()
        {
            reflectionTestObj = new v1_3.TD_10_2_6_MP_TX_FOD_OPERATE_FO_REACT_TC1();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public bool ExecuteTestcase()
        {
            bool blSuccess = false;
            // Set testCase before this call, because the counterpart sees only the value present
            // at run time.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return blSuccess;
        }
        public bool ValidateTest()
        {
            bool blSuccess = false;
            // Validation is left entirely to the counterpart; nothing, not even testCase, is
            // passed to it here.
            reflectionTestObj.ValidateTest();
            return blSuccess;
        }
    }
}
