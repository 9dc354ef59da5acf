/*
 * Runs an earlier test case from the V_1_3_2 set in place of its own logic. It hands its
 * TestCaseDetails to a TD_8_3_38 object, lets that object execute and validate, and exposes that
 * object's captured helper list as its own.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_44_TEST_PTX_CPX_NEG_S10_NAK_001 : iTestCase
    {
        private TD_8_3_38_TEST_PTX_CPX_NEG_S10_NAK_001 reflectionTestObj; 
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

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
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_3_44_TEST_PTX_CPX_NEG_S10_NAK_001()
        {
            // The wrapped test receives the test case only inside ExecuteTestcase, so
            // ExecuteTestcase must run before ValidateTest.
            reflectionTestObj = new TD_8_3_38_TEST_PTX_CPX_NEG_S10_NAK_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Takes the wrapped object's list itself, replacing the empty list made in the
            // constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;

            // The wrapped object validates against the TestCaseDetails it was given in
            // ExecuteTestcase.
            reflectionTestObj.ValidateTest();

            return status;
        }
    }
}
