/*
 * Adapts the TD_10_2_7 TC1a test case from the v1_3 alias namespace to iTestCase. State lives in
 * three fields: the test details, the communication configuration and the validation helper list.
 * During ExecuteTestcase only the details and the helpers travel between this wrapper and the
 * inner object, in that order.
 */
using QiDataResultsModel;
using System.Collections.Generic;
using System.Windows.Forms;

using v1_3 = QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_10_2_7_MP_TX_FOD_OPERATE_FO_REACT_TC1a : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private v1_3.TD_10_2_7_MP_TX_FOD_OPERATE_FO_REACT_TC1a reflectionTestObj;

        public TD_10_2_7_MP_TX_FOD_OPERATE_FO_REACT_TC1a()
        {
            // The configuration comes from QI_TesterCommCfg's static getter rather than from a new
            // instance.
            reflectionTestObj = new v1_3.TD_10_2_7_MP_TX_FOD_OPERATE_FO_REACT_TC1a();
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
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this, reads of qIvalidationhelpers return the inner object's list itself
            // rather than a separate copy.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return blSuccess;
        }
        public bool ValidateTest()
        {
            bool blSuccess = false;
            reflectionTestObj.ValidateTest();
            return blSuccess;
        }
    }
}
