/*
 * Wraps the earlier MPPTestcases TD_1_7_1_MPP_PRX_POW_K_EST test as a V_2_0_1 iTestCase. Each call
 * copies the stored test case details, and for validation the list from the last execute, into the
 * inner object before delegating to it.
 */
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.K_est_requirements
{
    public class TD_7_1_MPP_PRX_POW_K_EST : iTestCase
    {
        /// <summary>
        /// This inner object is created once in the constructor and is never replaced.
        /// </summary>
        MPPTestcases.K_est_requirements.TD_1_7_1_MPP_PRX_POW_K_EST reflectionTestObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;

            }

        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {

                m_ObjComm = value;

            }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_7_1_MPP_PRX_POW_K_EST()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.K_est_requirements.TD_1_7_1_MPP_PRX_POW_K_EST();
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            // The details are re-sent on every call, so the inner object always runs with the
            // wrapper's current testCase.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers; //For Multiple QiValidation 
            // This returns false whatever the inner ExecuteTestcase did.
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            // This must be set before the inner ValidateTest so validation uses the same details
            // as the run.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers; //For Multiple QiValidation 
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
}
