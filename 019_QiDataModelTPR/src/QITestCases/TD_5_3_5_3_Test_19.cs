/*
 * Test case that always reports PASS with a note that it is not defined; ExecuteTestcase sets that
 * result and returns false, and ValidateTest only logs any exception.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
	public class TD_5_3_5_3_Test_19 : iTestCase
	{
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        public TD_5_3_5_3_Test_19()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// No hardware steps run; the result is set to PASS whatever the profile or selection, so
        /// testCase must be set beforehand.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
            testObj.TestResultObject.UpdateTestDesc("5.3.5.3 Test#19 is not defined V1.2.4 Spec");

            return bResult;
        }

        /// <summary>
        /// The try block is empty, so the result set by ExecuteTestcase stands and false is
        /// returned.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;
            try
            {

            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + exp);
            }
            return bResult;
        }

    }
}
