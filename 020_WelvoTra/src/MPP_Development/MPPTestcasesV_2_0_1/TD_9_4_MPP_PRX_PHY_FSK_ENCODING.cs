/*
 * Exposes the physical-layer case TD_1_9_3_MPP_PRX_PHY_FSK_ENCODING through iTestCase, with one
 * wrapped instance doing the work. ExecuteTestcase passes it the stored test case, runs it and
 * keeps its helper list. ValidateTest passes the test case and that list back and returns the
 * wrapped validation result, so testCase should be set and ExecuteTestcase called before
 * validating.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1
{
    namespace Communication_Physical_Layer_Requirements
    {
        public class TD_9_4_MPP_PRX_PHY_FSK_ENCODING : iTestCase
        {
            /// <summary>
            /// Only copied to the wrapped object when a method runs; unset, the wrapped object
            /// receives null.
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
            private TD_1_9_3_MPP_PRX_PHY_FSK_ENCODING reflectionTestObj;
            
            public TD_9_4_MPP_PRX_PHY_FSK_ENCODING()
            {
                reflectionTestObj = new TD_1_9_3_MPP_PRX_PHY_FSK_ENCODING();
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                // Empty list so ValidateTest has something to pass when it is called first.
                _qivalidation = new List<QIvalidationhelper>();
            }

            public bool ExecuteTestcase()
            {
                bool status = false;

                reflectionTestObj.testCase = this.testObj;
                reflectionTestObj.ExecuteTestcase();
                // Adopts the wrapped object's helper list rather than adding to the local one; a
                // null there makes this null.
                this._qivalidation = reflectionTestObj.qIvalidationhelpers;
                

                return status;
            }          

            public bool ValidateTest()
            {
                
                bool status = false;
                reflectionTestObj.testCase = this.testObj;
                reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                // Validates the current test case and list and returns the wrapped object's
                // verdict directly.
                status = reflectionTestObj.ValidateTest();

                return status;
            }
        }
    }
}
