/*
 * Wraps the Cloak_Phase_Test case TD_1_10_4_3_MPP_PRX_CPX_CLOAK_EXIT_RETRY so it can be driven
 * through iTestCase. Both methods first copy the stored test case into the wrapped instance;
 * ExecuteTestcase then runs it and adopts its helper list, and ValidateTest returns that list to
 * it before validating. Because the wrapped instance is made once per wrapper, any state it keeps
 * after the run is still there for validation.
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
            public class TD_10_4_3_MPP_PRX_CPX_CLOAK_EXIT_RETRY : iTestCase
            {
                /// <summary>
                /// Read by both methods each time they run, so the latest value set here is what
                /// the wrapped object works on.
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
                /// <summary>
                /// Created in the constructor and never replaced, so both methods always reach the
                /// same instance.
                /// </summary>
                private TD_1_10_4_3_MPP_PRX_CPX_CLOAK_EXIT_RETRY reflectionTestObj;
                
                public TD_10_4_3_MPP_PRX_CPX_CLOAK_EXIT_RETRY()
                {
                    reflectionTestObj = new TD_1_10_4_3_MPP_PRX_CPX_CLOAK_EXIT_RETRY();
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    _qivalidation = new List<QIvalidationhelper>();
                }

                public bool ExecuteTestcase()
                {
                    bool status = false;

                    reflectionTestObj.testCase = this.testObj;
                    reflectionTestObj.ExecuteTestcase();
                    // After the run this field points at the wrapped object's list; a null from
                    // that property leaves qIvalidationhelpers null.
                    this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                    return status;
                }            

                public bool ValidateTest()
                {
                    
                    bool status = false;
                    reflectionTestObj.testCase = this.testObj;
                    // Pushed back so validation uses whatever list qIvalidationhelpers holds now,
                    // including one a caller swapped in after ExecuteTestcase.
                    reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                    reflectionTestObj.ValidateTest();

                    return status;
                }
            }
        }
    }

}
