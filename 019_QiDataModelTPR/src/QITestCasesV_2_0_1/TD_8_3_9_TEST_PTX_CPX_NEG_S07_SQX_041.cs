/*
 * Delegates to the same-named test class in QITestCasesV_1_3_2, made once in the constructor.
 * ExecuteTestcase sets the inner testCase, runs the inner case and takes its qIvalidationhelpers
 * list as this class's own. ValidateTest forwards directly, so the order is set testCase,
 * ExecuteTestcase, ValidateTest.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_041 : iTestCase
    {
        
        /// <summary>
        /// Held for the object's lifetime; both run and validate call into this same instance.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_041 reflectionTestObj;//reflection Object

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_041()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_041();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts qIvalidationhelpers as an empty, non-null list before any execution.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Handed over on every run, so the most recent testCase value is what the inner case
            // receives.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase(); // reflection 

            // Reference swap after the inner run; the earlier list from this class is no longer
            // exposed.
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
