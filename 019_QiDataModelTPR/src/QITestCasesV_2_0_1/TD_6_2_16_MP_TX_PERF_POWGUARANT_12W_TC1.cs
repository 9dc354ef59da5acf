/*
 * Runs the same-named QITestCasesV_1_3_2 test through this namespace's iTestCase interface. Test
 * details flow in through testCase and are passed to the delegate when ExecuteTestcase runs.
 * Validation entries flow back through qIvalidationhelpers, and ValidateTest simply forwards the
 * call.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_16_MP_TX_PERF_POWGUARANT_12W_TC1 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_16_MP_TX_PERF_POWGUARANT_12W_TC1 reflectionTestObj;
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

        public TD_6_2_16_MP_TX_PERF_POWGUARANT_12W_TC1()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_16_MP_TX_PERF_POWGUARANT_12W_TC1();

            // ObjComm lets callers read or replace this value, but neither ExecuteTestcase nor
            // ValidateTest uses it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
            
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The local list is swapped for the delegate's on each run, so entries set here by a
            // caller before the run are not kept.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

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
