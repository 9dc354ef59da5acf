using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Wraps the same-named test class from the QITestCasesV_1_3_2 namespace. The caller sets
    /// testCase, and ExecuteTestcase forwards it, runs the delegate and takes over its validation
    /// list. ValidateTest forwards unchanged, and both methods return false.
    /// </summary>
    public class TD_6_2_17_MP_TX_PERF_POWGUARANT_15W_TC2 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_17_MP_TX_PERF_POWGUARANT_15W_TC2 reflectionTestObj;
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

        public TD_6_2_17_MP_TX_PERF_POWGUARANT_15W_TC2()
        {
            // Built once here, so repeated runs of this wrapper go through the same delegate
            // object.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_17_MP_TX_PERF_POWGUARANT_15W_TC2();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
            
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            // The field is read at call time, so the testCase set most recently is the one the
            // delegate runs with.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;           

            reflectionTestObj.ValidateTest();

            // Returns the local false rather than anything from the delegate's ValidateTest.
            return result;
        }
    }
}
