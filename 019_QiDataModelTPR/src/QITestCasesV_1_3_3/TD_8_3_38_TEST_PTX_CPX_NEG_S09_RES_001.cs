/*
 * Runs test case TD_8_3_32 from the V_1_3_2 set under this case's identity. It hands that case
 * this object's TestCaseDetails and reuses the messages it captures. ExecuteTestcase must run
 * before ValidateTest, because that is where the wrapped object receives testCase.
 */
using System.Collections.Generic;
using LordeLix;
using TelroTraTPR;
using TelbeTix;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_38_TEST_PTX_CPX_NEG_S09_RES_001 : iTestCase
    {
        TD_8_3_32_TEST_PTX_CPX_NEG_S09_RES_001 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_38_TEST_PTX_CPX_NEG_S09_RES_001()
        {
            reflectionTestObj = new TD_8_3_32_TEST_PTX_CPX_NEG_S09_RES_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        public bool ExecuteTestcase()
        {

            bool isSuccess = false;

            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces this object's helper list with the wrapped object's list itself, so both
            // refer to the same captured data.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return isSuccess;

        }

        public bool ValidateTest()
        {
            bool isSuccess = false;
            // Grading happens entirely inside the wrapped case, against the shared
            // TestCaseDetails. Its return value is discarded, and this method returns false.
            reflectionTestObj.ValidateTest();
            return isSuccess;

        }
    }
}
