/*
 * Delegates this test case to the same-named class in QITestCasesV_1_3_2, created once per
 * instance. ExecuteTestcase copies the testCase reference to it, runs it and adopts its
 * qIvalidationhelpers list. ValidateTest just forwards, so the caller sets testCase and executes
 * before validating.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_044 : iTestCase
    {
        
        /// <summary>
        /// One inner instance serves every call, so ValidateTest reaches the object that ran.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_044 reflectionTestObj;// reflection Object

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_044()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_044();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Gives qIvalidationhelpers an empty, non-null value until the first run or a set
            // replaces it.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Passed on each run, so a testCase changed between runs changes the inner input too.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase(); //reflection 
            // Reference replacement after the inner run; the constructor's empty list is no longer
            // used.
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
