/*
 * Runs this case by forwarding to the same-named class in the QITestCasesV_1_3_2 namespace,
 * created once per instance. ExecuteTestcase hands the current testCase to that object, runs it,
 * then exposes the inner validation list as its own. ValidateTest only forwards, so it should
 * follow ExecuteTestcase.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_033 : iTestCase
    {
     
        /// <summary>
        /// Built in the constructor and kept for the life of this object, shared by both run and
        /// validate calls.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_033 reflectionTestObj; // reflection object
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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_033()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_033();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Avoids a null qIvalidationhelpers before the first run; the list is swapped out
            // after execution.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Must come before the inner run so the inner object works on the caller's test
            // details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();     // reflection 
            // Reference replacement, not a merge: any items in the earlier list are no longer
            // exposed here.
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
