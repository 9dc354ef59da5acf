/*
 * Runs this test case by handing it to the class of the same name under the v1_3 alias,
 * QITestCasesV_1_3_2, which does the work. The caller sets testCase, then calls ExecuteTestcase
 * and ValidateTest; the test details flow inward and the validation helpers flow back.
 */
using QiDataResultsModel;
using System.Collections.Generic;
using System.Windows.Forms;

using v1_3 = QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private v1_3.TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1 reflectionTestObj;

        public TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1()
        {
            reflectionTestObj = new v1_3.TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1();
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
            // The details are copied across only here, so testCase must be set before each run to
            // take effect.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the empty list made in the constructor with the inner object's helpers.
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
