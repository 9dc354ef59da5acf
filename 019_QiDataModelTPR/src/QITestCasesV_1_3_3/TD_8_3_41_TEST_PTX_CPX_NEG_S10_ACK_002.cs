/*
 * Forwards both steps to TD_8_3_35 from the V_1_3_2 set. ExecuteTestcase gives it this case's
 * TestCaseDetails, runs it, and takes over its list of captured messages. ValidateTest then lets
 * it grade that capture, so ExecuteTestcase must have run beforehand for the wrapped object to
 * hold testCase.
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
    public class TD_8_3_41_TEST_PTX_CPX_NEG_S10_ACK_002 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_35_TEST_PTX_CPX_NEG_S10_ACK_002 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_41_TEST_PTX_CPX_NEG_S10_ACK_002()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_35_TEST_PTX_CPX_NEG_S10_ACK_002();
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
            // After the wrapped run, qIvalidationhelpers refers to the wrapped object's own list
            // rather than the empty list made in the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return isSuccess;

        }

        public bool ValidateTest()
        {
            bool isSuccess = false;
            // All grading and result updates happen in the wrapped case on the shared
            // TestCaseDetails. Its boolean result is not used, and this method returns false.
            reflectionTestObj.ValidateTest();
            return isSuccess;

        }
    }
}
