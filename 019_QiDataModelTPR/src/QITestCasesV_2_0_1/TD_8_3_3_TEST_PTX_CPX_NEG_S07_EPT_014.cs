using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Runs this test case through the V_1_3_2 class of the same name.
    /// </summary>
    public class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_014 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Define Variables
        /// </summary> 
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// The field type and the constructor must name the same inner class, or the assignment
        /// will not compile.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_014 reflectionTestObj = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
       
        /// <summary>
        /// Constructor for TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_014
        /// </summary>
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_014()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_014();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Function to execute test
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            // Must be set before ExecuteTestcase, because the inner object reads test id and
            // result object from its own testCase.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces this wrapper's list with the inner object's list, so both share one list
            // after a run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return blnRetVal;
        }

        /// <summary>
        /// Function to Validate each test cases
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool blnRetVal = false;

            // Validate the results
            reflectionTestObj.ValidateTest();

            // Always returns false whatever the inner validation reports; results are written into
            // the shared result object.
            return blnRetVal;
        }
    }
}
