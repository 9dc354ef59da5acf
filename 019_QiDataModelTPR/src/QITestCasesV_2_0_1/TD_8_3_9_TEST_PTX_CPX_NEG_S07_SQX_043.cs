/*
 * Forwards to the same-named test class in the QITestCasesV_1_3_2 namespace, held as one inner
 * object. ExecuteTestcase passes it the current testCase, runs it and exposes its
 * qIvalidationhelpers list as this class's result. ValidateTest only delegates, so run before
 * validating.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_043 : iTestCase
    {
       
        /// <summary>
        /// Kept for the lifetime of this object so run and validate share one inner instance.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_043 reflectionTestObj;//reflection Object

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_043()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_043();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list keeps qIvalidationhelpers non-null before the first run.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Set just before the inner run so the inner case works on the caller's current test
            // details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase(); // reflction
            // Replaces this class's list with the one the inner case exposes after running;
            // nothing is merged.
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
