/*
 * Abstract base for a test case. It holds the tester communication object, the case details and
 * the list of captured message helpers, and leaves execution and validation to derived classes.
 * Optional hooks default to no action: PreExecutionCheck does nothing, PreValidationCheck returns
 * true and ValidateSubTest returns false.
 */
namespace QiDataModelTPR.TestExecutionFiles
{
    using System.Collections.Generic;
    using LordeLix;
    using QiDataResultsModel;
    public abstract class TCExecutionAbstract
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Each instance fetches the tester communication object and starts with an empty helper
        /// list, so derived classes can add captures without a null check.
        /// </summary>
        public TCExecutionAbstract()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Gets or sets the testcase
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Gets or sets the QI_TesterCommCfg
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Gets or sets the qivalidatioon
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public virtual void PreExecutionCheck() { }
        public abstract bool ExecuteTestcase();
        public virtual bool PreValidationCheck() { return true; }
        public abstract bool ValidateTest();
        public virtual bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData) { return false; }
    }
}
