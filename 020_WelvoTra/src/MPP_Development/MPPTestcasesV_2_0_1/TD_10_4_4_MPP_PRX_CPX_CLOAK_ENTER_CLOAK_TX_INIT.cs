/*
 * Drives the Cloak_Phase_Test case TD_1_10_4_4_MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT through
 * iTestCase by forwarding each call to one wrapped instance. ExecuteTestcase hands over the test
 * case, runs the wrapped test, keeps its helper list and returns its result; ValidateTest passes
 * the test case and list back and returns the wrapped validation result. The code relies on
 * testCase being set before either call.
 */
using System.Collections.Generic;
using WelvoTra.MPP_Development.MPPTestcases;
using WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Cloak_Phase_Test;

namespace WelvoTra.MPP_Development.MPPTestcasesV_2_0_1
{
    namespace Communication_Protocol_requirements
    {
        namespace Cloak_Phase_Test
        {
            public class TD_10_4_4_MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT : iTestCase
            {
                /// <summary>
                /// The wrapped object sees a new value only on the next ExecuteTestcase or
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
                private TD_1_10_4_4_MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT reflectionTestObj;
                
                public TD_10_4_4_MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT()
                {
                    reflectionTestObj = new TD_1_10_4_4_MPP_PRX_CPX_CLOAK_ENTER_CLOAK_TX_INIT();
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    // Empty start list so ValidateTest can run even when ExecuteTestcase was
                    // skipped.
                    _qivalidation = new List<QIvalidationhelper>();
                }

                public bool ExecuteTestcase()
                {
                    bool status = false;

                    reflectionTestObj.testCase = this.testObj;
                    // The boolean returned to the caller is the wrapped object's own run result,
                    // unchanged.
                    status = reflectionTestObj.ExecuteTestcase();
                    // Adopts the wrapped list rather than adding to it; a null from the wrapped
                    // property makes qIvalidationhelpers null.
                    this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                    return status;
                }           

                public bool ValidateTest()
                {
                    
                    bool status = false;
                    reflectionTestObj.testCase = this.testObj;
                    reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                    // Validation outcome comes straight from the wrapped object, after it has
                    // received the current test case and helper list.
                    status = reflectionTestObj.ValidateTest();
                    

                    return status;
                }
            }
        }
    }

}
