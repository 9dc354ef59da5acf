/*
 * Delegates to the same-named test class in QITestCasesV_1_3_2, held as a single inner object.
 * ExecuteTestcase pushes the current testCase into it, runs it and takes its qIvalidationhelpers
 * as the result list. ValidateTest calls through with nothing else, so callers set testCase,
 * execute, then validate.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_035 : iTestCase
    {
      
        /// <summary>
        /// Created once and never replaced, so the validate step reaches the object that did the
        /// run.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_035 reflectionTestObj;//reflection object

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_035()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_035();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // qIvalidationhelpers starts as an empty list, so it is non-null before
            // ExecuteTestcase is called.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Handing the test details over now, just before the inner run, means the value
            // current at run time is used.
            reflectionTestObj.testCase = testObj; 
            reflectionTestObj.ExecuteTestcase(); // refliciton
            // Adopts the inner list wholesale, discarding the empty list made in the constructor.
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
