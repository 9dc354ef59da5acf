/*
 * Forwards this test case to the same-named class in the QITestCasesV_1_3_2 namespace, created
 * once per instance. ExecuteTestcase copies the current testCase reference across, runs the inner
 * case and exposes its qIvalidationhelpers list. ValidateTest only delegates, so callers execute
 * before validating.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_040 : iTestCase
    {
        
        /// <summary>
        /// One inner instance reused for every call, so validation reaches the object that ran.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_040 reflectionTestObj;// reflection Object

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



        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set { _qivalidation = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_040()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_040();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Empty list for readers of qIvalidationhelpers until a run or the setter replaces it.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Must precede the inner run, since that is the only place the inner case gets the
            // test details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase(); // refliection
            // Adopts the inner list after the run, replacing the constructor's empty list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            return retstatus;
        }
        public bool ValidateTest()
        {

            bool retstatus = false;


            reflectionTestObj.ValidateTest();
            return retstatus;
        }




    }
}
