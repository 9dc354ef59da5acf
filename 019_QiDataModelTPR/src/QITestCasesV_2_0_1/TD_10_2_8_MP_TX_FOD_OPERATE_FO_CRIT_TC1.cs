/*
 * Runs the TD_10_2_8 CRIT case by forwarding to the identically named class under the v1_3 alias.
 * ExecuteTestcase hands over testCase and pulls back the helper list, while ValidateTest forwards
 * to the same inner object without passing it anything.
 */
using QiDataResultsModel;
using System.Collections.Generic;
using System.Windows.Forms;

using v1_3 = QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_10_2_8_MP_TX_FOD_OPERATE_FO_CRIT_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private v1_3.TD_10_2_8_MP_TX_FOD_OPERATE_FO_CRIT_TC1 reflectionTestObj;

        public TD_10_2_8_MP_TX_FOD_OPERATE_FO_CRIT_TC1()
        {
            reflectionTestObj = new v1_3.TD_10_2_8_MP_TX_FOD_OPERATE_FO_CRIT_TC1();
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
            // A null testCase is passed on unchanged, because this wrapper does not check it.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This overwrites the list held here rather than merging into it, so helpers a caller
            // added beforehand are no longer reachable through this wrapper.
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
