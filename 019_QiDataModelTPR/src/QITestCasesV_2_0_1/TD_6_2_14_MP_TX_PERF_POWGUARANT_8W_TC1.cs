/*
 * Acts as a thin adapter that gives the same-named QITestCasesV_1_3_2 test class this namespace's
 * iTestCase shape. ExecuteTestcase pushes the current testCase into that object, runs it and
 * adopts its validation list. ValidateTest forwards to it as well.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_14_MP_TX_PERF_POWGUARANT_8W_TC1 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_14_MP_TX_PERF_POWGUARANT_8W_TC1 reflectionTestObj;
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

        public TD_6_2_14_MP_TX_PERF_POWGUARANT_8W_TC1()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_14_MP_TX_PERF_POWGUARANT_8W_TC1();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            // Until ExecuteTestcase runs, qIvalidationhelpers returns this empty list rather than
            // null.
            _qivalidation = new List<QIvalidationhelper>();
            
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Must come after the delegate's run so the list read back holds what that run
            // produced.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;           

            // Any value the delegate returns is dropped here; this method returns its local false.
            reflectionTestObj.ValidateTest();

            return result;
        }
    }
}
