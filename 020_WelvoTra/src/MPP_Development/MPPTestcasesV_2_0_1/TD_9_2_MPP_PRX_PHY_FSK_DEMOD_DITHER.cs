/*
 * Runs the physical-layer case TD_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER behind iTestCase through a
 * single wrapped instance made in the constructor. ExecuteTestcase copies in the stored test case,
 * runs the test and keeps its helper list. ValidateTest copies the test case and that list back
 * and returns the wrapped validation result, so the run is meant to precede validation.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1
{
    namespace Communication_Physical_Layer_Requirements
    {
        public class TD_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER : iTestCase
        {
            /// <summary>
            /// Copied into the wrapped object at the start of each call, so the latest value set
            /// here is the one used.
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
            private TD_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER reflectionTestObj;
            
            public TD_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER()
            {
                reflectionTestObj = new TD_1_9_2_MPP_PRX_PHY_FSK_DEMOD_DITHER();
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                // Empty start list lets ValidateTest hand over a list even if ExecuteTestcase was
                // never called.
                _qivalidation = new List<QIvalidationhelper>();
            }

            public bool ExecuteTestcase()
            {
                bool status = false;

                reflectionTestObj.testCase = this.testObj;
                reflectionTestObj.ExecuteTestcase();
                // Replaces the local list with the wrapped object's; a null from that property
                // becomes null here.
                this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                return status;
            }            

            public bool ValidateTest()
            {
                
                bool status = false;
                reflectionTestObj.testCase = this.testObj;
                
                // Pushed back so a list swapped in through qIvalidationhelpers after the run is
                // what gets validated.
                reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                // Returns the wrapped validation result unchanged.
                status = reflectionTestObj.ValidateTest();
                

                return status;
            }
        }
    }
}
