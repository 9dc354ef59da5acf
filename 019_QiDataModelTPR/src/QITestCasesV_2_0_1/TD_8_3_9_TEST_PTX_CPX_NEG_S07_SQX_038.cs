/*
 * Delegates to the same-named class in the QITestCasesV_1_3_2 namespace, held as one inner object.
 * ExecuteTestcase gives it the current testCase, runs it and then uses its qIvalidationhelpers as
 * this class's list. ValidateTest forwards with no setup of its own, so it belongs after
 * ExecuteTestcase.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_038 : iTestCase
    {
      
        /// <summary>
        /// Made once in the constructor; both methods call into this same instance.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_038 reflectionTestObj;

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_038()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_038();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Non-null empty list exposed until the first run swaps in the inner case's list.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Needed before the inner run: the inner case only learns the test details through
            // this assignment.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();

            // The empty list from the constructor is dropped in favour of the inner list.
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
