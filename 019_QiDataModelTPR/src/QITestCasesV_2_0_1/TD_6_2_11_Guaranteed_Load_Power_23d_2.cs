/*
 * Runs this test case by handing it to a class of the same name in the QITestCasesV_1_3_2
 * namespace, which is created once in the constructor and reused. The caller sets testCase and
 * then calls ExecuteTestcase, which passes the details to that object and takes back its
 * validation list. ValidateTest forwards to the same object in the same way.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_11_Guaranteed_Load_Power_23d_2 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_11_Guaranteed_Load_Power_23d_2 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;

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

        public TD_6_2_11_Guaranteed_Load_Power_23d_2()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_11_Guaranteed_Load_Power_23d_2();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
            
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            // The details are passed at call time, so testCase must be set before this call. A
            // change made afterwards reaches the delegate only on the next run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // This stays false whatever the delegate did, so callers get the delegate's entries
            // through qIvalidationhelpers instead.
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
