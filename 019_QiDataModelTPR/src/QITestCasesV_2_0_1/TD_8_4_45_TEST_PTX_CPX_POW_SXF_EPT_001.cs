using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
using System.Windows;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{   
    /// <summary>
    /// Runs the test by handing off to the matching case in the earlier version's namespace, whose
    /// number is one lower than this class's number.
    /// </summary>
    public class TD_8_4_45_TEST_PTX_CPX_POW_SXF_EPT_001 : iTestCase
    {
        private QITestCasesV_1_3_2.TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_001 reflectionTestObj;
        /// <summary>
        /// Property for test cases associated with this object
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Common library to have common function calls
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_4_45_TEST_PTX_CPX_POW_SXF_EPT_001()
        {
            // The delegate owns the real test steps, so it has to exist before any Execute or
            // Validate call is made.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_44_TEST_PTX_CPX_POW_SXF_EPT_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This function is to execute the test
        /// </summary>
        /// <returns>true - if executed</returns>
        /// <returns>false - if not executed</returns>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // The test details must be passed to the delegate before it runs, because it reads the
            // test id and selection from them.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The delegate's validation list replaces this object's list, so after a run this
            // property refers to the delegate's data.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return ret;

        }

        /// <summary>
        /// This function is used to analyze the result of the test
        /// </summary>
        /// <returns>true</returns>   
        /// <returns>false</returns> 
        public bool ValidateTest()
        {
            bool ret = false;

            // The delegate records the outcome in the shared test result object, so the returned
            // flag does not carry the verdict.
            reflectionTestObj.ValidateTest();

            return ret;
        }
    }
}
