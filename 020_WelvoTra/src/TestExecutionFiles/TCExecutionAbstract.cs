using System.Collections.Generic;
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles
{
    /// <summary>
    /// Base for every test case class; the engine creates subclasses by reflection, so each one
    /// needs a public parameterless constructor.
    /// </summary>
    public abstract class TCExecutionAbstract
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// Protocol timing values of the shared communication object.
        /// </summary>
        public QIProtocolTimeParams QITimingParameters
        {
            get { return m_ObjComm.QITimingParameters; }
        }

        /// <summary>
        /// Default initial wait and longest wait, in seconds, for a test result (waitforvalidMsgs).
        /// </summary>
        protected const int _TestResultTimeOut_Sec = 10;
        protected const int PHASE_MSG_COUNT_10 = 10;
        protected int _TestResultPollingPeriod_Sec
        {
            get { return m_ObjComm.QITimingParameters._10_MinutesDelay; }
        }

        public abstract void PreExecutionCheck();

        public abstract bool ExecuteTestcase();

        public abstract bool PreValidationCheck();

        public abstract bool ValidateTest();

        /// <summary>
        /// Abstract method to validate Subtest
        /// </summary>
        public abstract bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData);

        /// <summary>
        /// Index 0 holds the messages captured during execution; the engine reads it and adds a
        /// copy of it before validation.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Used to Update Qi Validation incomplete packets req in Multicondition testcases
        /// </summary>
        public abstract void updateValidationHelper(List<QIvalidationhelper> grpMsgs);



        /// <summary>
        /// Constructor TCExecutionAbstract to Initialize fields
        /// </summary>
        public TCExecutionAbstract()
        {
            // Every instance shares the communication object returned by GetTesterCommCfgObject
            // rather than building its own.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty but never null, so callers can use Count without a null check.
            _qivalidation = new List<QIvalidationhelper>();
        }
    }
}
