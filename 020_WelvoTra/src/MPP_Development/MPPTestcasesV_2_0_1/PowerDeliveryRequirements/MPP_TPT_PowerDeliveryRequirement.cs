/*
 * Adapts three power-delivery test cases from the earlier MPPTestcases set to the V_2_0_1
 * iTestCase contract. Each class owns one inner object created in its constructor and forwards to
 * it. ExecuteTestcase pushes the test case details, runs the inner test, and takes over its
 * validation list. ValidateTest pushes the details and that list back and runs the inner
 * validation. Both return false in every case, so the run order execute-then-validate is what
 * carries results from one step to the next.
 */
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.PowerDeliveryRequirements
{
    public class TD_8_1_MPP_PRX_POW_Communication_Stability_with_Tx_Power_drop : iTestCase
    {
        /// <summary>
        /// This inner object does the work, and the wrapper only moves testCase and the validation
        /// list in and out of it.
        /// </summary>
        MPPTestcases.PowerDeliveryRequirements.TD_1_8_1_MPP_PRX_POW_Communication_Stability_with_Tx_Power_drop reflectionTestObj = null;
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
        public TD_8_1_MPP_PRX_POW_Communication_Stability_with_Tx_Power_drop()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.PowerDeliveryRequirements.TD_1_8_1_MPP_PRX_POW_Communication_Stability_with_Tx_Power_drop();
            // The config is fetched once per wrapper with false and exposed through ObjComm, but
            // it is not handed to the inner object here.
            this.m_ObjComm = (QI_TesterCommCfg)QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // This empty list is what ValidateTest forwards if ExecuteTestcase has not run yet.
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // The list reference comes back from the inner object, replacing the constructor's
            // empty list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            // A list set through the qIvalidationhelpers setter after the run is the one forwarded
            // here.
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
    /// <summary>
    /// This is the same forwarding wrapper, around
    /// TD_1_8_2_MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE.
    /// </summary>
    public class TD_8_2_MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE : iTestCase
    {
        MPPTestcases.PowerDeliveryRequirements.TD_1_8_2_MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE reflectionTestObj = null;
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
        public TD_8_2_MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.PowerDeliveryRequirements.TD_1_8_2_MPP_PRX_POW_POWER_TRANSFER_CONTROL_CONVERGENCE();
            this.m_ObjComm = (QI_TesterCommCfg)QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            // The wrapper does no null check, so if testCase was never set, null is what the inner
            // object receives.
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            // This returns false whatever the inner run did.
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            // Each call pushes the list again, so repeated validations follow any list change made
            // between them.
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
    /// <summary>
    /// This is the same forwarding wrapper, around TD_1_8_3_MPP_PRX_POW_MAX_POWER_CONTROL.
    /// </summary>
    public class TD_8_3_MPP_PRX_POW_MAX_POWER_CONTROL : iTestCase
    {
        MPPTestcases.PowerDeliveryRequirements.TD_1_8_3_MPP_PRX_POW_MAX_POWER_CONTROL reflectionTestObj = null;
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
        public TD_8_3_MPP_PRX_POW_MAX_POWER_CONTROL()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.PowerDeliveryRequirements.TD_1_8_3_MPP_PRX_POW_MAX_POWER_CONTROL();
            this.m_ObjComm = (QI_TesterCommCfg)QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // After this line, the wrapper and the inner object's property both lead to the list
            // the run produced.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            // This is the only place the inner validation is triggered, and its result is not
            // read.
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
}
