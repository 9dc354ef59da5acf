/*
 * Exposes the physical-layer case TD_1_9_1_MPP_PRX_PHY_FSK_DEMOD through iTestCase, forwarding
 * each call to one wrapped instance. ExecuteTestcase gives it the test case, runs it and adopts
 * its helper list; ValidateTest gives it the test case and that list back and returns the wrapped
 * validation result. Calls are expected in the order set testCase, execute, validate.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1
{
    namespace Communication_Physical_Layer_Requirements
    {
        public class TD_9_1_MPP_PRX_PHY_FSK_DEMOD : iTestCase
        {
            /// <summary>
            /// The wrapped object gets this value only when a method copies it across; unset means
            /// it receives null.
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
            
            private TD_1_9_1_MPP_PRX_PHY_FSK_DEMOD reflectionTestObj;
            
            public TD_9_1_MPP_PRX_PHY_FSK_DEMOD()
            {
                reflectionTestObj = new TD_1_9_1_MPP_PRX_PHY_FSK_DEMOD();
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                // Starts empty so ValidateTest never passes null when called without a run first.
                _qivalidation = new List<QIvalidationhelper>();
            }

            public bool ExecuteTestcase()
            {
                bool status = false;

                reflectionTestObj.testCase = this.testObj;
                reflectionTestObj.ExecuteTestcase();
                // Adopts the wrapped object's list in place of the local one; a null there makes
                // qIvalidationhelpers null.
                this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                return status;
            }          

            public bool ValidateTest()
            {
                
                bool status = false;
                reflectionTestObj.testCase = this.testObj;
                
                // Sending the current list lets a replacement set after the run be validated
                // instead.
                reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                // The validation verdict returned is the wrapped object's own.
                status = reflectionTestObj.ValidateTest();
                

                return status;
            }
        }
    }
}
