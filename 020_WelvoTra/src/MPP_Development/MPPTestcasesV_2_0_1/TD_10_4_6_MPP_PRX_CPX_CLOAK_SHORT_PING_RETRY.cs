/*
 * Runs the Cloak_Phase_Test case TD_1_10_4_7_MPP_PRX_CPX_CLOAK_SHORT_PING_RETRY behind iTestCase
 * by forwarding both calls to one wrapped instance. ExecuteTestcase copies in the test case, runs
 * it, takes its helper list and returns its result. ValidateTest copies the test case and helper
 * list back in and returns the wrapped validation result, so the usual order is set testCase,
 * execute, then validate.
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
            public class TD_10_4_6_MPP_PRX_CPX_CLOAK_SHORT_PING_RETRY : iTestCase
            {
                 /// <summary>
                 /// Changing this between ExecuteTestcase and ValidateTest makes validation use the
                 /// new test case, since both calls copy it in fresh.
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
                
                private TD_1_10_4_7_MPP_PRX_CPX_CLOAK_SHORT_PING_RETRY reflectionTestObj;
                
                public TD_10_4_6_MPP_PRX_CPX_CLOAK_SHORT_PING_RETRY()
                {
                    reflectionTestObj = new TD_1_10_4_7_MPP_PRX_CPX_CLOAK_SHORT_PING_RETRY();
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    // Starts empty so validation has a list to pass even without a preceding
                    // ExecuteTestcase.
                    _qivalidation = new List<QIvalidationhelper>();
                }

                public bool ExecuteTestcase()
                {
                    bool status = false;

                    reflectionTestObj.testCase = this.testObj;
                    // Result of the wrapped run is returned unchanged.
                    status = reflectionTestObj.ExecuteTestcase();
                    // Replaces, rather than extends, the local list with the one the wrapped
                    // object exposes; a null there becomes null here.
                    this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                    return status;
                }            

                public bool ValidateTest()
                {
                    
                    bool status = false;
                    reflectionTestObj.testCase = this.testObj;
                    reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                    // Whatever qIvalidationhelpers holds at this moment is what the wrapped object
                    // validates, and its verdict is returned as is.
                    status = reflectionTestObj.ValidateTest();
                    

                    return status;
                }
            }
        }
    }

}
