/*
 * Wraps the TC1a variant from the v1_3 alias namespace, QITestCasesV_1_3_2, and exposes it through
 * iTestCase. ExecuteTestcase pushes testCase into the inner object, runs it and adopts its
 * validation helpers, while ValidateTest simply forwards.
 */
using QiDataResultsModel;
using System.Collections.Generic;
using System.Windows.Forms;
using v1_3 = QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private v1_3.TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a reflectionTestObj;

        public TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a()
        {
            // One inner instance lives as long as this wrapper, so every run and every validation
            // goes to the same object.
            reflectionTestObj = new v1_3.TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a();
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
            // Until the first run, qIvalidationhelpers reads the empty list created in the
            // constructor, unless a caller has replaced it.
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
