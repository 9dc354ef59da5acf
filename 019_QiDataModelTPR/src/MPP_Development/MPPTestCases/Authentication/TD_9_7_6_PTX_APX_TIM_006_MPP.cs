/*
 * Exposes TD_9_7_6_PTX_APX_TIM_006 from QITestCasesV_2_0_1 as an iTestCase by delegation.
 * ExecuteTestcase gives the inner test this adapter's testCase, runs it and takes its validation
 * helpers. ValidateTest forwards to the same inner object, so it relies on execution having
 * happened first.
 */
using System.Collections.Generic;
using LordeLix;
using QiDataModelTPR.QITestCasesV_2_0_1;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Authentication
{
    public class TD_9_7_6_PTX_APX_TIM_006_MPP : iTestCase
    {

        private TD_9_7_6_PTX_APX_TIM_006 reflectionTestObj;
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
        public TD_9_7_6_PTX_APX_TIM_006_MPP()
        {
            reflectionTestObj = new TD_9_7_6_PTX_APX_TIM_006();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {
            bool bresult = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The constructor's list is discarded here, so any helpers added to
            // qIvalidationhelpers before execution are not kept.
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
