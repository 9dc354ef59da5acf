/*
 * Forwards this test case to the same-named class in QITestCasesV_1_3_2, constructed once here. On
 * ExecuteTestcase the current testCase is passed in, the inner case runs, and its
 * qIvalidationhelpers list becomes this class's list. ValidateTest delegates with no further
 * setup, so run first.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1 { 
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_034 : iTestCase
    {
      
        /// <summary>
        /// One inner object per instance; run and validate both go to it, so its results from the
        /// run stay reachable.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_034 reflectionTestObj;//reflection Object 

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_034()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_034();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Empty starting list keeps readers of qIvalidationhelpers from getting null before
            // any run.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Setting testCase later than construction is fine, because the value is handed over
            // only at this point.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();   // reflection 
            // Whatever list the inner case exposes after its run replaces the empty one from the
            // constructor.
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
