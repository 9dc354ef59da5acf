/*
 * Runs this case through the same-named class in QITestCasesV_1_3_2, built once and reused.
 * ExecuteTestcase passes the current testCase in, runs the inner case and adopts its
 * qIvalidationhelpers list. ValidateTest simply calls the inner ValidateTest, so set testCase and
 * execute before validating.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_039 : iTestCase
    {
        
        /// <summary>
        /// Created in the constructor and never replaced, so run and validate go to one inner
        /// instance.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_039 reflectionTestObj;//reflection Object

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_039()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_039();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Keeps qIvalidationhelpers from being null before the first ExecuteTestcase call.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Passes the test details over at run time, so a testCase assigned after construction
            // still takes effect.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase(); // reflection 

            // Swaps in the list from the inner run; nothing is appended to the previous list.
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
