/*
 * Delegates to TD_8_3_33 from the V_1_3_2 set. It passes this case's TestCaseDetails to that
 * object and adopts the list of captured messages it produces. Call ExecuteTestcase first, since
 * the wrapped object only gets testCase there and ValidateTest grades whatever that run recorded.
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
    public class TD_8_3_39_TEST_PTX_CPX_NEG_S09_TIM_001 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_33_TEST_PTX_CPX_NEG_S09_TIM_001 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_39_TEST_PTX_CPX_NEG_S09_TIM_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_33_TEST_PTX_CPX_NEG_S09_TIM_001();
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
            // After the wrapped run, this object's helper list refers to the same list the wrapped
            // case filled, not to the empty list made in the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return isSuccess;

        }

        public bool ValidateTest()
        {
            bool isSuccess = false;
            // The wrapped case writes its verdict onto the shared TestCaseDetails. Its boolean
            // result is ignored, and false is returned here.
            reflectionTestObj.ValidateTest();
            return isSuccess;

        }
    }
}
