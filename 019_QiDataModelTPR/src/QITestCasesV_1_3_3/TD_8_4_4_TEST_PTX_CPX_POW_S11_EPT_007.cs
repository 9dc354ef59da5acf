/*
 * Runs one test case by forwarding to the same-named QITestCasesV_1_3_2 class, qualified in full
 * because the bare name means this class. The caller sets testCase. ExecuteTestcase passes it on,
 * returns the wrapped run's result and takes its validation helpers, and ValidateTest returns the
 * wrapped check's result.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using TelroTraTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_007 : iTestCase
    {      
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_007 reflectionTestObj;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation;} set { _qivalidation = value; } }

        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_007()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_007();
            // Fetched with false per object; ExecuteTestcase does not forward it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // The only hand-off of the details, so set testCase before running.
            reflectionTestObj.testCase = testObj;
            // The wrapped run's result is returned unchanged.
            status = reflectionTestObj.ExecuteTestcase();
            // Takes the wrapped list by reference; null there makes qIvalidationhelpers null.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            // The wrapped check's result goes straight back, so a failure reaches the caller as
            // false.
            status = reflectionTestObj.ValidateTest();
            return status;
        }

       
    }
}
