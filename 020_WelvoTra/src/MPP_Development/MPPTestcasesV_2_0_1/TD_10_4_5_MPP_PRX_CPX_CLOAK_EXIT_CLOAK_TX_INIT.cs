/*
 * Lets the Cloak_Phase_Test case TD_1_10_4_5_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT be run through
 * iTestCase, with one wrapped instance doing all the work. ExecuteTestcase pushes the stored test
 * case in, runs the test, adopts its helper list and returns its result. ValidateTest pushes the
 * test case and the current helper list back and returns the wrapped validation result, so it is
 * meant to follow ExecuteTestcase.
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
            public class TD_10_4_5_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT : iTestCase
            {
                /// <summary>
                /// Stored locally and copied into the wrapped object at the start of each call; if
                /// never set, the wrapped object receives null.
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
                
                private TD_1_10_4_5_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT reflectionTestObj;
                
                public TD_10_4_5_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT()
                {
                    reflectionTestObj = new TD_1_10_4_5_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_TX_INIT();
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    // An empty list here keeps ValidateTest from handing on null when it is called
                    // first.
                    _qivalidation = new List<QIvalidationhelper>();
                }

                public bool ExecuteTestcase()
                {
                    bool status = false;

                    reflectionTestObj.testCase = this.testObj;
                    // Passes the wrapped run result through unchanged as this method's return
                    // value.
                    status = reflectionTestObj.ExecuteTestcase();
                    // This field now holds the wrapped object's list, replacing the constructor's
                    // empty one; a null there makes it null too.
                    this._qivalidation = reflectionTestObj.qIvalidationhelpers;
                                           

                    return status;
                }            

                public bool ValidateTest()
                {
                    
                    bool status = false;
                    reflectionTestObj.testCase = this.testObj;
                    
                    reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                    // The return value is exactly the wrapped validation result for the test case
                    // and list just pushed in.
                    status = reflectionTestObj.ValidateTest();
                    

                    return status;
                }
            }
        }
    }

}
