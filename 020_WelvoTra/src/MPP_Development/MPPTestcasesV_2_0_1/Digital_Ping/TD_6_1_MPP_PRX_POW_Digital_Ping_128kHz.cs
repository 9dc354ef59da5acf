/*
 * Wraps the earlier MPPTestcases TD_1_6_1_MPP_PRX_POW_Digital_Ping_128kHz test as a V_2_0_1
 * iTestCase. It forwards the test case details and the validation list to the inner object when
 * ExecuteTestcase or ValidateTest runs, and ExecuteTestcase must run first so that ValidateTest
 * passes on the list the run produced.
 */
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Digital_Ping
{
    public class TD_6_1_MPP_PRX_POW_Digital_Ping_128kHz : iTestCase
    {
        /// <summary>
        /// This object is created once in the constructor and reused for every run of this wrapper.
        /// </summary>
        MPPTestcases.Digital_Ping.TD_1_6_1_MPP_PRX_POW_Digital_Ping_128kHz reflectionTestObj = null;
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
        public TD_6_1_MPP_PRX_POW_Digital_Ping_128kHz()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.Digital_Ping.TD_1_6_1_MPP_PRX_POW_Digital_Ping_128kHz();
            // The comm config is fetched here with false and only stored; neither method below
            // passes it to the inner object.
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers; //For Multiple QiValidation 
            // This is always false, and the inner run's outcome is not returned.
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers; //For Multiple QiValidation 
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }

}
