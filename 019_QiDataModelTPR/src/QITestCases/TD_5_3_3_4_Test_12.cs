using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;
using System.Windows.Forms;
using LordeLix;
namespace QiDataModelTPR.QITestCases
{
     public class TD_5_3_3_4_Test_12 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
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
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_5_3_3_4_Test_12()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool bRtn = false;


            // The service is opened and closed whether or not the case is selected. Only the
            // result update depends on m_IsSelected, so an unselected case keeps its earlier
            // result.
            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.PASS);
                testCase.TestResultObject.UpdateTestDesc("5.3.3.4 Test#12 is not defined in V1.2.4 Spec", 1);

            }
            ObjComm.Stop_Service(testObj.TestId, null, false);

            return bRtn;
        }
        public bool ValidateTest()
        {
            bool bRtn = false;

            return bRtn;
        }
    }
}
