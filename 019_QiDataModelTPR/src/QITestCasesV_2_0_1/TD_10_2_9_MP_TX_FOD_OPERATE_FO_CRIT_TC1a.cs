/*
 * Exposes the TD_10_2_9 CRIT TC1a case through iTestCase by holding one instance of its v1_3
 * counterpart and forwarding calls to it. The test details go in just before execution, the
 * validation helper list comes back just after, and validation is delegated.
 */
using QiDataResultsModel;
using System.Collections.Generic;
using System.Windows.Forms;

using v1_3 = QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private v1_3.TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a reflectionTestObj;

        public TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a()
        {
            // Created together with the wrapper, so ExecuteTestcase and ValidateTest never meet a
            // null inner object.
            reflectionTestObj = new v1_3.TD_10_2_9_MP_TX_FOD_OPERATE_FO_CRIT_TC1a();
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
            // The helper list is taken by reference after each run, replacing whatever list this
            // wrapper held before, including one set through the property.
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
