/*
 * Forwards a test run to an object of the same class name in the QITestCasesV_1_3_2 namespace and
 * exposes that object's validation entries. ExecuteTestcase copies testCase into the delegate,
 * runs it and reads back its list, while ValidateTest only forwards the call.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_13_Guaranteed_Load_Power_23f : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_13_Guaranteed_Load_Power_23f reflectionTestObj;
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

        public TD_6_2_13_Guaranteed_Load_Power_23f()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_13_Guaranteed_Load_Power_23f();

            // This is held and exposed through ObjComm only; nothing in this class passes it on to
            // the delegate.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
            
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // The return is false for every run, so the delegate's entries reach callers only
            // through qIvalidationhelpers.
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
