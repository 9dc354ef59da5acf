/*
 * Adapts the physical-layer case TD_1_9_3_MPP_PRX_PHY_FSK_CYCLE_TOL to iTestCase by delegating to
 * one wrapped instance. ExecuteTestcase hands it the test case, runs it and adopts its helper
 * list; ValidateTest hands the test case and current list back and returns the wrapped validation
 * result. Since the wrapped instance lives as long as this wrapper, state from the run is still
 * present for validation.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1
{
    namespace Communication_Physical_Layer_Requirements
    {
        public class TD_9_3_MPP_PRX_PHY_FSK_CYCLE_TOL : iTestCase
        {
            /// <summary>
            /// Changing this between the two calls makes ValidateTest work on the new value, since
            /// each call copies it in fresh.
            /// </summary>
            public QiDataResultsModel.TestCaseDetails testCase
            {
                get
                {
                    return testObj;
                }
                set
                {
                    testObj = value;
                }
            }
            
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
            
            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get
                {
                    return _qivalidation;
                }
                set
                {
                    _qivalidation = value;
                }
            }
            
            private QI_TesterCommCfg m_ObjComm = null;
            private QiDataResultsModel.TestCaseDetails testObj = null;
            private List<QIvalidationhelper> _qivalidation = null;
            private TD_1_9_3_MPP_PRX_PHY_FSK_CYCLE_TOL reflectionTestObj;
            
            public TD_9_3_MPP_PRX_PHY_FSK_CYCLE_TOL()
            {
                reflectionTestObj = new TD_1_9_3_MPP_PRX_PHY_FSK_CYCLE_TOL();
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                // Initialised empty so validation can run before any ExecuteTestcase without
                // handing on null.
                _qivalidation = new List<QIvalidationhelper>();
            }

            public bool ExecuteTestcase()
            {
                bool status = false;

                reflectionTestObj.testCase = this.testObj;
                reflectionTestObj.ExecuteTestcase();
                // The wrapped object's list replaces the constructor's; if the wrapped property
                // yields null, qIvalidationhelpers does too.
                this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                return status;
            }           

            public bool ValidateTest()
            {
                
                bool status = false;
                reflectionTestObj.testCase = this.testObj;
                
                reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                // The wrapped object validates the list held at this moment and its verdict is
                // returned as is.
                status = reflectionTestObj.ValidateTest();

                return status;
            }
        }
    }
}
