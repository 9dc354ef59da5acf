/*
 * Delegates everything to the same-named class in QITestCasesV_1_3_2. The constructor creates the
 * delegate, fetches the tester communication config and starts an empty validation list. Each
 * ExecuteTestcase call hands testCase to the delegate, runs it and replaces the local list with
 * the delegate's.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_15_MP_TX_PERF_POWGUARANT_15W_TC1 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_15_MP_TX_PERF_POWGUARANT_15W_TC1 reflectionTestObj;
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

        public TD_6_2_15_MP_TX_PERF_POWGUARANT_15W_TC1()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_15_MP_TX_PERF_POWGUARANT_15W_TC1();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
            
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            // If testCase was never set, the null from the field initializer is what gets passed.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // Fixed at false; the delegate's list, copied into _qivalidation just above, is what
            // carries its entries out.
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
