/*
 * Runs this test case by delegating to the same-named class in the QITestCasesV_1_3_2 namespace,
 * which is created once in the constructor. ExecuteTestcase hands the current testCase to that
 * object, runs it, and then exposes its validation helper list as this object's own. ValidateTest
 * only forwards the call. ExecuteTestcase must run first, because it is the only place testCase is
 * passed across.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001 : iTestCase
    {
        #region private

        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Does all the test work; this class keeps no test logic of its own.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001 reflectionTestObj;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        #endregion private

        #region public

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get => testObj;
            set => testObj = value;
        }

        public QI_TesterCommCfg ObjComm
        {
            get => m_ObjComm;
            set => m_ObjComm = value;
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set => _qivalidation = value;
        }

        #endregion public

        #region constructor

        public TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_13_TEST_PTX_CPX_NEG_S07_WID_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion constructor

        #region methods

        public bool ExecuteTestcase()
        {
            bool bRres = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This is a reference assignment: after a run, qIvalidationhelpers returns the wrapped
            // object's list, and the empty list made in the constructor is dropped.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRres;
        }

        public bool ValidateTest()
        {
            bool bRres = false;
            reflectionTestObj.ValidateTest();
            return bRres;
        }

        #endregion methods
    }
}
