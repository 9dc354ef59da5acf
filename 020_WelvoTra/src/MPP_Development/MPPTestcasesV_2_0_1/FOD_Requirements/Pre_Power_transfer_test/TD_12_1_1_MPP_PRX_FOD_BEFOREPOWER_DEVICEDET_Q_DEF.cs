/*
 * Wraps the earlier MPPTestcases TD_1_12_1_1_MPP_PRX_FOD_BEFOREPOWER_DEVICEDET_Q_DEF test as a
 * V_2_0_1 iTestCase. It forwards the stored test case details and the validation list into the
 * inner object on each call. ExecuteTestcase adopts the inner list, so ValidateTest should run
 * after it.
 */
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1.FOD_Requirements.Pre_Power_transfer_test
{
    public class TD_12_1_1_MPP_PRX_FOD_BEFOREPOWER_DEVICEDET_Q_DEF: iTestCase
    {
        /// <summary>
        /// This is built once in the constructor and reused by every call on this wrapper.
        /// </summary>
        MPPTestcases.FOD_Requirements.Pre_Power_transfer_test.TD_1_12_1_1_MPP_PRX_FOD_BEFOREPOWER_DEVICEDET_Q_DEF reflectionTestObj = null;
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
        public TD_12_1_1_MPP_PRX_FOD_BEFOREPOWER_DEVICEDET_Q_DEF()
        {
            this.reflectionTestObj = new WelvoTra.MPP_Development.MPPTestcases.FOD_Requirements.Pre_Power_transfer_test.TD_1_12_1_1_MPP_PRX_FOD_BEFOREPOWER_DEVICEDET_Q_DEF();
            this.m_ObjComm = (QI_TesterCommCfg)QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool b = false;

            this.reflectionTestObj.testCase = this.testObj;
            this.reflectionTestObj.ExecuteTestcase();
            // This replaces the constructor's empty list with whatever the inner object holds
            // after its run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return b;
        }
        public bool ValidateTest()
        {
            bool b = false;
            this.reflectionTestObj.testCase = this.testObj;
            // If ExecuteTestcase was not called, the inner validation receives the constructor's
            // empty list.
            this.reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            this.reflectionTestObj.ValidateTest();
            // This is always false, independent of the inner result.
            return b;

        }
    }
}
