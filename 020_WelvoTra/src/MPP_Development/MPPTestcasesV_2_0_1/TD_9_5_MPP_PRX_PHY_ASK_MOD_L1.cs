/*
 * Runs the physical-layer case TD_1_9_4_MPP_PRX_PHY_ASK_MOD_L1 behind iTestCase by forwarding both
 * calls to a single wrapped instance. ExecuteTestcase copies in the test case, runs the test and
 * takes over its helper list. ValidateTest copies the test case and the current list back and
 * returns the wrapped validation result, relying on the order set testCase, execute, validate.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1
{
    namespace Communication_Physical_Layer_Requirements
    {
        public class TD_9_5_MPP_PRX_PHY_ASK_MOD_L1 : iTestCase
        {
            /// <summary>
            /// The wrapped object picks up a new value only on the next ExecuteTestcase or
            /// ValidateTest call.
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
            private TD_1_9_4_MPP_PRX_PHY_ASK_MOD_L1 reflectionTestObj;
            
            public TD_9_5_MPP_PRX_PHY_ASK_MOD_L1()
            {
                reflectionTestObj = new TD_1_9_4_MPP_PRX_PHY_ASK_MOD_L1();
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                // Starts empty so ValidateTest can pass a list even when no run has happened.
                _qivalidation = new List<QIvalidationhelper>();
            }

            public bool ExecuteTestcase()
            {
                bool status = false;

                reflectionTestObj.testCase = this.testObj;
                reflectionTestObj.ExecuteTestcase();
                // Swaps in the wrapped object's list; a null from that property leaves
                // qIvalidationhelpers null.
                this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                return status;
            }            

            public bool ValidateTest()
            {
                
                bool status = false;
                reflectionTestObj.testCase = this.testObj;
                
                reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                // The returned value is the wrapped object's validation result over the test case
                // and list just pushed in.
                status = reflectionTestObj.ValidateTest();
                

                return status;
            }
        }
    }
}
