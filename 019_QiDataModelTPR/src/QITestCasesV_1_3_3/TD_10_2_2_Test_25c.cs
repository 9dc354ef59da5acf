/*
 * Runs test case TD_10_2_2_Test_25c by handing it to the class of the same name in
 * QITestCasesV_1_3_2. Setting testCase comes first. ExecuteTestcase passes it on, runs the inner
 * test, and then takes the inner object's validation helpers as its own. ValidateTest forwards
 * too.
 */
using System.Collections.Generic;

using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;
using AppFrameWork;
using QiDataResultsModel;

namespace  QiDataModelTPR.QITestCasesV_1_3_3
{      
    public class TD_10_2_2_Test_25c : iTestCase
    {
        /// <summary>
        /// One inner instance per wrapper, created in the constructor and used by both
        /// ExecuteTestcase and ValidateTest.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_10_2_2_Test_25c reflectionTestObj = null; 

        #region testObjects
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Testcase object.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Tester communication.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        public TD_10_2_2_Test_25c()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_10_2_2_Test_25c();             
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);            
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool TestPass = false;
            // Passed before the inner run so that run gets this wrapper's testCase; a null value
            // is passed on without a check.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return TestPass;
        }

        public bool ValidateTest()
        {
            bool TestPass = false;
            reflectionTestObj.ValidateTest();
            return TestPass;
        }
    }
}
