/*
 * Runs this case by delegating to the same-named class in QITestCasesV_1_3_2, built once and
 * reused. ExecuteTestcase gives the inner object the current testCase, runs it and adopts its
 * qIvalidationhelpers list. ValidateTest just calls through, so it should come after
 * ExecuteTestcase.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_042 : iTestCase
    {
        
        /// <summary>
        /// Created in the constructor; ExecuteTestcase and ValidateTest both work through this one
        /// instance.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_042 reflectionTestObj;//reflection Object
       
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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_042()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_042();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Readers get an empty list instead of null until ExecuteTestcase replaces it.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // The inner case receives testCase only here, so it must be set on this class before
            // the run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase(); //reflection

            // Takes the inner list after the run, discarding the empty list made at construction.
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
