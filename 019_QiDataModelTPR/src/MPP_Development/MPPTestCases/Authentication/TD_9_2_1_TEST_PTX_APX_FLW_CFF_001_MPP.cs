/*
 * Runs authentication test TD_9_2_1 CFF_001 in the MPP flow by delegating to the matching non-MPP
 * test class. It passes the test details in and exposes the validation helpers that test produced.
 * The engine must call ExecuteTestcase before reading qIvalidationhelpers or calling ValidateTest.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR.QITestCasesV_2_0_1;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Authentication
{
    public class TD_9_2_1_TEST_PTX_APX_FLW_CFF_001_MPP : iTestCase
    {
        #region Private Members
        /// <summary>
        /// This inner test object does the actual execution and validation. It is created once per
        /// wrapper instance.
        /// </summary>
        private TD_9_2_1_TEST_PTX_APX_FLW_CFF_001 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public Members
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
        #endregion
        #region Constructor
        public TD_9_2_1_TEST_PTX_APX_FLW_CFF_001_MPP()
        {
            reflectionTestObj = new TD_9_2_1_TEST_PTX_APX_FLW_CFF_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Public Methods
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // The test details go to the inner object before it runs. The ObjComm set on this
            // wrapper is not passed on here.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After the run, the helper list is the one the inner object exposes, replacing the
            // empty list made in the constructor.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // Validation runs on the inner object's own state, so it depends on ExecuteTestcase
            // having run first.
            reflectionTestObj.ValidateTest();
            return ret;
        }
        #endregion
    }
}
