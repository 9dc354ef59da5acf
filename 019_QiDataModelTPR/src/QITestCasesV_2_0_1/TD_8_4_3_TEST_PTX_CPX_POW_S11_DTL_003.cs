/*
 * Delegates to the identically named QITestCasesV_1_3_2 class through one instance created in the
 * constructor. ExecuteTestcase passes testCase across, runs the wrapped test and then exposes its
 * helper list. ValidateTest calls the wrapped validation on the same object. Both methods always
 * return false, so callers read qIvalidationhelpers for outcomes.
 */
namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    using QiDataResultsModel;
    using System.Collections.Generic;

    public class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_003 : iTestCase
    {
        #region [Local Reflection Variables Declaration]

        /// <summary>
        /// Fully qualified because the short name is also this class's own name.
        /// </summary>
        QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_003 reflectionTestObj;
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
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_003()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_003();
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Keeps the property non-null before the first ExecuteTestcase call, which replaces
            // this list.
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

            // Sent on every execution, so set testCase beforehand. Null goes through as is.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // The list object is now shared. A null wrapped list makes qIvalidationhelpers null.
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

            // The wrapped result is not used, and the wrapper keeps the list reference it took
            // during execution.
            reflectionTestObj.ValidateTest();

            return retval;
        }
        #endregion
    }
}
