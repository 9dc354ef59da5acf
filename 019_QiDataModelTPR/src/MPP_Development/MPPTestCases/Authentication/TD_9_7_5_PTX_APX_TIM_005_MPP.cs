/*
 * Runs TD_9_7_5_PTX_APX_TIM_005 from QITestCasesV_2_0_1 behind the iTestCase interface by
 * forwarding every call. testCase flows into the inner test when ExecuteTestcase starts, and the
 * inner helper list flows back when it ends. ValidateTest reuses the same inner object, so
 * execution must come first.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR.QITestCasesV_2_0_1;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Authentication
{
    public class TD_9_7_5_PTX_APX_TIM_005_MPP : iTestCase
    {

        private TD_9_7_5_PTX_APX_TIM_005 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_9_7_5_PTX_APX_TIM_005_MPP()
        {
            reflectionTestObj = new TD_9_7_5_PTX_APX_TIM_005();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bresult = false;
            // Hands the caller's testCase to the inner test before running it; without this the
            // inner test would run with whatever testCase it already held.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bresult;
        }

        public bool ValidateTest()
        {
            bool bresult = false;
            reflectionTestObj.ValidateTest();
            return bresult;
        }
    }
}
