/*
 * Adapts three power-transfer-phase test cases from the earlier MPPTestcases set to the iTestCase
 * contract in the V_2_0_1 namespace. Each class builds its inner object in the constructor and
 * keeps the test case details and the validation list itself. It hands them to the inner object
 * only when ExecuteTestcase or ValidateTest runs. ExecuteTestcase has to come first for
 * ValidateTest to see the list the run produced, because it replaces the wrapper's list with the
 * one the inner object holds afterwards.
 */
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.Communication_Protocol_requirements.Power_Transfer_Phase_Test
{
    public class TD_10_3_1_MPP_PRX_CPX_POW_XCEP_HANDLING : iTestCase
    {
        /// <summary>
        /// This is the inner test object that does the real work. It is created once per wrapper,
        /// so repeated runs of this wrapper reuse the same instance.
        /// </summary>
        MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test.TD_1_10_3_1_MPP_PRX_CPX_POW_XCEP_HANDLING reflectionTestObj = null;
        /// <summary>
        /// The setter only stores the value. The value reaches the inner object at the start of
        /// each ExecuteTestcase or ValidateTest, so a value set between the two calls is the one
        /// ValidateTest uses.
        /// </summary>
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
        public TD_10_3_1_MPP_PRX_CPX_POW_XCEP_HANDLING()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test.TD_1_10_3_1_MPP_PRX_CPX_POW_XCEP_HANDLING();
            // The config is fetched once here with false, and the ObjComm setter can replace it
            // afterwards.
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty so qIvalidationhelpers is not null before the first run,
            // unless a caller sets null through the setter.
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // The wrapper takes over the list the inner object exposes after its run and drops the
            // empty list from the constructor. The bool the inner ExecuteTestcase returns is not
            // read.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            // This stays false whatever the inner run did.
            return b;


        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            // Both values are pushed before the inner ValidateTest. It then checks the list from
            // the last execute, or one a caller set through qIvalidationhelpers in between.
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
    /// <summary>
    /// This class follows the same forwarding pattern, around
    /// TD_1_10_3_2_MPP_PRX_CPX_POW_XCEP_INTERVAL.
    /// </summary>
    public class TD_10_3_2_MPP_PRX_CPX_POW_XCEP_INTERVAL : iTestCase
    {
        MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test.TD_1_10_3_2_MPP_PRX_CPX_POW_XCEP_INTERVAL reflectionTestObj = null;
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
        public TD_10_3_2_MPP_PRX_CPX_POW_XCEP_INTERVAL()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test.TD_1_10_3_2_MPP_PRX_CPX_POW_XCEP_INTERVAL();
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers; //For Multiple QiValidation 
            return b;


        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            // If ExecuteTestcase was skipped, this hands the inner object the empty list made in
            // the constructor.
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers; //For Multiple QiValidation 
            this.reflectionTestObj.ValidateTest();
            return b;

        }
    }
    /// <summary>
    /// This class follows the same forwarding pattern for the third inner test, and its
    /// constructor, execute and validate steps match the two classes above step for step.
    /// </summary>
    public class TD_10_3_3_MPP_PRX_CPX_POW_PLA_HANDLING : iTestCase
    {
        MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test.TD_1_10_3_3_MPP_PRX_CPX_POW_PLA_HANDLING reflectionTestObj = null;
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
        public TD_10_3_3_MPP_PRX_CPX_POW_PLA_HANDLING()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test.TD_1_10_3_3_MPP_PRX_CPX_POW_PLA_HANDLING();
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // From here on, any helpers the inner run holds are reachable by the caller through
            // qIvalidationhelpers.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return b;


        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            this.reflectionTestObj.ValidateTest();
            // This returns false regardless of the inner validation.
            return b;

        }
    }
}
