/*
 * Runs the Cloak_Phase_Test case TD_1_10_4_1_MPP_PRX_CPX_CLOAK_ENTER_CLOAK behind the iTestCase
 * interface by forwarding each call to one instance of it made in the constructor. The order the
 * code relies on is to set testCase, then call ExecuteTestcase, which runs the wrapped test and
 * adopts its helper list, then call ValidateTest, which pushes the test case and that list back
 * before validating.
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
            public class TD_10_4_1_MPP_PRX_CPX_CLOAK_ENTER_CLOAK : iTestCase
            {
                /// <summary>
                /// A value set here reaches the wrapped object only when ExecuteTestcase or
                /// ValidateTest next runs, so changing it between the two calls changes what the
                /// second call works on.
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
       
                private TD_1_10_4_1_MPP_PRX_CPX_CLOAK_ENTER_CLOAK reflectionTestObj;
                
                public TD_10_4_1_MPP_PRX_CPX_CLOAK_ENTER_CLOAK()
                {
                    reflectionTestObj = new TD_1_10_4_1_MPP_PRX_CPX_CLOAK_ENTER_CLOAK();
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    // Starts empty so ValidateTest has a list to hand on even if ExecuteTestcase
                    // never ran; ExecuteTestcase replaces this list rather than adding to it.
                    _qivalidation = new List<QIvalidationhelper>();
                }

                public bool ExecuteTestcase()
                {
                    bool status = false;

                    reflectionTestObj.testCase = this.testObj;
                    reflectionTestObj.ExecuteTestcase();
                    // Adopts whatever list the wrapped object's property returns; if that is null,
                    // qIvalidationhelpers becomes null as well.
                    this._qivalidation = reflectionTestObj.qIvalidationhelpers;

                    return status;
                }               

                public bool ValidateTest()
                {
                    
                    bool status = false;
                    reflectionTestObj.testCase = this.testObj;
                    // The list is pushed back on every call, so a caller who swapped
                    // qIvalidationhelpers after the run has the replacement validated, not the
                    // list from the run.
                    reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                    reflectionTestObj.ValidateTest();
                    

                    return status;
                }
            }
        }
    }
}
