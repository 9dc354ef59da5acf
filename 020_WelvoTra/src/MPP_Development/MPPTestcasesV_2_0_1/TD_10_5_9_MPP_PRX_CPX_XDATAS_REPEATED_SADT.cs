/*
 * Runs the Extended_Data_Stream_Test case TD_1_10_5_9_MPP_PRX_CPX_XDATAS_REPEATED_SADT behind
 * iTestCase through one wrapped instance. ExecuteTestcase hands over the stored test case, runs
 * the wrapped test and keeps the helper list it exposes. ValidateTest hands the test case and the
 * current helper list back and runs the wrapped validation. The code expects testCase to be set
 * first, then ExecuteTestcase, then ValidateTest.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Extended_Data_Stream_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1
{
    namespace Communication_Protocol_requirements
    {
        namespace Extended_Data_Stream_Test
        {
            public class TD_10_5_9_MPP_PRX_CPX_XDATAS_REPEATED_SADT : iTestCase
            {
                /// <summary>
                /// Copied into the wrapped object fresh on each call, so a value set between the
                /// two calls applies to validation.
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
                
                private TD_1_10_5_9_MPP_PRX_CPX_XDATAS_REPEATED_SADT reflectionTestObj;
                
                public TD_10_5_9_MPP_PRX_CPX_XDATAS_REPEATED_SADT()
                {
                    reflectionTestObj = new TD_1_10_5_9_MPP_PRX_CPX_XDATAS_REPEATED_SADT();
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    // Empty rather than null, so ValidateTest can pass a list even before
                    // ExecuteTestcase has run.
                    _qivalidation = new List<QIvalidationhelper>();
                }

                public bool ExecuteTestcase()
                {
                    bool status = false;

                    reflectionTestObj.testCase = this.testObj;
                    reflectionTestObj.ExecuteTestcase();
                    // The local list is replaced by the wrapped one, not merged; a null from the
                    // wrapped property carries over as null.
                    this._qivalidation = reflectionTestObj.qIvalidationhelpers;
                   
                    return status;
                }           

                public bool ValidateTest()
                {
                    
                    bool status = false;
                    reflectionTestObj.testCase = this.testObj;
                    // Hands back the list currently held, which is the run's list unless a caller
                    // replaced it since.
                    reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                    reflectionTestObj.ValidateTest();                    
                    
                    return status;
                }
            }
        }
    }
}
