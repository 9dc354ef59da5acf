/*
 * Forwards this test case to the same-named class in QITestCasesV_1_3_2, which is created once and
 * reused. ExecuteTestcase copies the testCase reference across, runs the inner case and takes over
 * its qIvalidationhelpers list. ValidateTest only calls the inner ValidateTest, so run before
 * validating.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_037 : iTestCase
    {
        
        /// <summary>
        /// Single inner instance for this object's lifetime, used by run and validate alike.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_037 reflectionTestObj;//reflection 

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_037()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_037();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Gives callers an empty, non-null qIvalidationhelpers until ExecuteTestcase or the
            // setter replaces it.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // Assigned on each run, so changing testCase between runs changes what the inner case
            // receives.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase(); //refleciton

            // Replaces the list reference after the inner run; earlier contents of this class's
            // list are not kept.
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
