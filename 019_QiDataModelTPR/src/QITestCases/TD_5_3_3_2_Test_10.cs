/*
 * Test case that, when selected, opens the tester service, marks its own result PASS with a fixed
 * description, and closes the service again. It drives no coil and captures no messages, so
 * qIvalidationhelpers stays empty. ValidateTest changes nothing, which leaves the result set in
 * ExecuteTestcase as the final result.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_3_2_Test_10 : iTestCase
    {
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_5_3_3_2_Test_10()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            ObjComm.Start_Service(testObj.TestId, null, false, 0x00DF);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The PASS is written directly, with no measurement behind it.
                testCase.TestResultObject.UpdateTestResult(TestResult.PASS);
                testCase.TestResultObject.UpdateTestDesc("5.3.3.2 Test #10 is not defined in V1.2.4 Spec", 1);
            }
            ObjComm.Stop_Service(testObj.TestId);
            return retValue;
        }

        /// <summary>
        /// Reads and changes nothing, so the PASS from ExecuteTestcase is kept.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            return retValue;
        }
    }
}
