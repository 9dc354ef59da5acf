/*
 * Exposes the Cloak_Phase_Test case TD_1_10_4_2_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_NATURAL through
 * iTestCase by passing every call to a single wrapped instance. ExecuteTestcase forwards the
 * stored test case, runs the wrapped test and takes over its validation helper list. ValidateTest
 * then hands both the test case and that list back to the same instance and runs its validation,
 * so ExecuteTestcase is meant to come first.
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
            public class TD_10_4_2_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_NATURAL : iTestCase
            {
                /// <summary>
                /// Stored only here; the wrapped object gets this value at the start of each
                /// ExecuteTestcase or ValidateTest, and receives null if it was never set.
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
                       
                private TD_1_10_4_2_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_NATURAL reflectionTestObj;
                
                public TD_10_4_2_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_NATURAL()
                {
                    reflectionTestObj = new TD_1_10_4_2_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_NATURAL();
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    // Gives ValidateTest a non-null, empty list to pass on when it is called
                    // without a prior ExecuteTestcase.
                    _qivalidation = new List<QIvalidationhelper>();
                }

                public bool ExecuteTestcase()
                {
                    bool status = false;

                    reflectionTestObj.testCase = this.testObj;
                    reflectionTestObj.ExecuteTestcase();
                    // Replaces the local list with the wrapped object's list instead of merging,
                    // so helpers set through the property before the run are dropped.
                    this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                    return status;
                }               

                public bool ValidateTest()
                {
                    
                    bool status = false;
                    reflectionTestObj.testCase = this.testObj;
                    // Sending the current list back lets a replacement set through
                    // qIvalidationhelpers between the two calls be the one validated.
                    reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                    reflectionTestObj.ValidateTest();

                    return status;
                }
            }
        }
    }
}
