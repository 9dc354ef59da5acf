/*
 * Delegates to TEST_PTX_CPX_POW_S14_ACK_001 from the Power_Transfer_Phase_Tests namespace through
 * one instance built in the constructor. The order is: assign testCase, call ExecuteTestcase to
 * forward it, run the wrapped test and take its helper list, then call ValidateTest on that same
 * instance. Neither method passes on the wrapped results; both always return false, and
 * qIvalidationhelpers is the way to inspect what happened.
 */
namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    using QITestCasesV_1_3_2;
    using QiDataResultsModel;
    using System.Collections.Generic;

    #region [Class : TD_8_4_37_TEST_PTX_CPX_POW_S14_ACK_001]
    /// <summary>
    /// Class : TD_8_4_37_TEST_PTX_CPX_POW_S14_ACK_001
    /// Note : class will inherit the iTestCase interface
    /// </summary>
    public class TD_8_4_37_TEST_PTX_CPX_POW_S14_ACK_001 : iTestCase
    {
        #region [Local Reflection Variables Declaration]
        /// <summary>
        /// A single fully qualified instance shared by execution and validation, so any state it
        /// keeps between the two calls is preserved.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S14_ACK_001 reflectionTestObj;
        #endregion

        #region [Private Variables Declaration]

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region [Public Variables Declaration]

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
        /// QivalidationObject list definition
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        #endregion

        #region [Constructor]
        public TD_8_4_37_TEST_PTX_CPX_POW_S14_ACK_001()
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests.TEST_PTX_CPX_POW_S14_ACK_001();
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Empty placeholder, replaced by the wrapped list once ExecuteTestcase has run.
            this._qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region [ExecuteTestcase Method]

        /// <summary>
        /// This function will have the logic related to Test Execution
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            // Set on each call rather than once, so the latest testCase value is used. A null
            // value is forwarded without a check.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // Shares the wrapped list reference instead of copying, so both objects see the same
            // entries. A null wrapped list yields null.
            this._qivalidation = reflectionTestObj.qIvalidationhelpers;
            return retVal;
        }
        #endregion

        #region [ValidateTest Method]
        /// <summary>
        /// This function is used to compare the test result and predefined rule.
        /// </summary>
        public bool ValidateTest()
        {
            bool retval = false;

            // The result is ignored, and qIvalidationhelpers is not updated afterwards. A new list
            // created by the wrapped validation is therefore not exposed.
            reflectionTestObj.ValidateTest();

            return retval;
        }
        #endregion
    }

    #endregion
}
