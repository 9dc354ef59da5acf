/*
 * Adapts the Cloak_Phase_Test case TD_1_10_4_9_MPP_PRX_CPX_CLOAK_NO_PING_EXIT to iTestCase by
 * routing both calls to a single wrapped instance. ExecuteTestcase gives the wrapped instance the
 * stored test case, runs it and adopts its helper list. ValidateTest gives it the test case and
 * current helper list again and runs its validation, so ExecuteTestcase is expected before
 * ValidateTest and testCase before both.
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
            public class TD_10_4_8_MPP_PRX_CPX_CLOAK_NO_PING_EXIT : iTestCase
            {
                 /// <summary>
                 /// Copied into the wrapped object on every call, so the newest value set here
                 /// always wins.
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
                
                private TD_1_10_4_9_MPP_PRX_CPX_CLOAK_NO_PING_EXIT reflectionTestObj;
                
                public TD_10_4_8_MPP_PRX_CPX_CLOAK_NO_PING_EXIT()
                {
                    reflectionTestObj = new TD_1_10_4_9_MPP_PRX_CPX_CLOAK_NO_PING_EXIT();
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    // Ensures the helper list is non-null from construction, so ValidateTest
                    // called first passes an empty list rather than null.
                    _qivalidation =  new List<QIvalidationhelper>();
                }

                public bool ExecuteTestcase()
                {
                    bool status = false;

                    reflectionTestObj.testCase = this.testObj;
                    reflectionTestObj.ExecuteTestcase();
                    // Takes the wrapped object's list in place of the local one; a null result
                    // leaves qIvalidationhelpers null.
                    this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                    return status;
                }            

                public bool ValidateTest()
                {                    
                    bool status = false;
                    reflectionTestObj.testCase = this.testObj;
                    // Sends back the current list, so a replacement set after the run is the one
                    // validated.
                    reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                    reflectionTestObj.ValidateTest();                    
                    
                    return status;
                }
            }
        }
    }

}
