/*
 * Forwards this test case to the same-named class in the QITestCasesV_1_3_2 namespace, created
 * once and kept. ExecuteTestcase hands over the current testCase, runs the inner case and exposes
 * its qIvalidationhelpers list. ValidateTest delegates straight through, so callers execute before
 * validating.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_046 : iTestCase
    {
        
        /// <summary>
        /// Constructed once; run and validate both go through this single inner instance.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_046 reflectionTestObj;//reflection Object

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_046()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_046();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Non-null empty list for qIvalidationhelpers until ExecuteTestcase swaps in the inner
            // one.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Given to the inner object at run time, so the testCase value current when
            // ExecuteTestcase is called is the one used.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();//reflection

            // Adopts the inner list after the run, replacing rather than extending the previous
            // list.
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
