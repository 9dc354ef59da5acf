/*
 * Runs the TD_8_4_9_TEST_PTX_CPX_POW_S11_RP0_001 test case in place of its own logic, through an
 * instance it creates in the constructor. ExecuteTestcase passes this object's TestCaseDetails to
 * that instance, runs its capture and then takes over its validation-helper list. ValidateTest
 * runs the inner validation. testCase must be set before ExecuteTestcase, and ExecuteTestcase must
 * run before ValidateTest.
 */
using AppFrameWork;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_4_10_TEST_PTX_CPX_POW_S11_RP0_001 : iTestCase
    {
        TD_8_4_9_TEST_PTX_CPX_POW_S11_RP0_001 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_4_10_TEST_PTX_CPX_POW_S11_RP0_001()
        {
            reflectionTestObj = new TD_8_4_9_TEST_PTX_CPX_POW_S11_RP0_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool _testResult = false;
           
            // The inner object gets its details only from this assignment, so the assignment must
            // come before the inner ExecuteTestcase.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This replaces the list made in the constructor, so readers of qIvalidationhelpers
            // see the inner object's captures.
            _qivalidation=reflectionTestObj.qIvalidationhelpers;
            // Returns false whatever the inner run did.
            return _testResult;

        }
        public bool ValidateTest()
        {
            bool _testResult = false;
            // The inner return value is discarded, and this method always returns false.
            reflectionTestObj.ValidateTest();
            return _testResult;
        }

    }
}
