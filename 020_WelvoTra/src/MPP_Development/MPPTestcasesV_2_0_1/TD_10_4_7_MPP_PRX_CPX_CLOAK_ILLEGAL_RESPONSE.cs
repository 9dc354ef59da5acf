/*
 * Presents the Cloak_Phase_Test case TD_1_10_4_8_MPP_PRX_CPX_CLOAK_ILLEGAL_RESPONSE through
 * iTestCase, delegating to one wrapped instance made in the constructor. ExecuteTestcase hands it
 * the test case, runs it, keeps its helper list and returns its result. ValidateTest passes the
 * test case and that list back and returns its validation result. The wrapped instance lives as
 * long as this wrapper, so state from the run remains for validation.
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
            public class TD_10_4_7_MPP_PRX_CPX_CLOAK_ILLEGAL_RESPONSE : iTestCase
            {
                /// <summary>
                /// Only copied into the wrapped object when a method runs; a null here is passed
                /// through as null.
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
                
                private TD_1_10_4_8_MPP_PRX_CPX_CLOAK_ILLEGAL_RESPONSE reflectionTestObj;
                
                public TD_10_4_7_MPP_PRX_CPX_CLOAK_ILLEGAL_RESPONSE()
                {
                    reflectionTestObj = new TD_1_10_4_8_MPP_PRX_CPX_CLOAK_ILLEGAL_RESPONSE();
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    // Empty initial list, so ValidateTest hands over a list even if
                    // ExecuteTestcase was never called.
                    _qivalidation = new List<QIvalidationhelper>();
                }

                public bool ExecuteTestcase()
                {
                    bool status = false;

                    reflectionTestObj.testCase = this.testObj;
                    // Returns the wrapped object's own run result.
                    status = reflectionTestObj.ExecuteTestcase();
                    // The wrapped object's list replaces the local one; if the wrapped property
                    // returns null, so does qIvalidationhelpers.
                    this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                    return status;
                }            

                public bool ValidateTest()
                {
                    
                    bool status = false;
                    reflectionTestObj.testCase = this.testObj;
                    reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                    // The validation verdict is the wrapped object's, computed over the test case
                    // and list pushed in just before.
                    status = reflectionTestObj.ValidateTest();                    
                    
                    return status;
                }
            }
        }
    }

}
