/*
 * Drives the Extended_Data_Stream_Test case TD_1_10_5_8_MPP_PRX_CPX_XDATAS_CRC16_ERROR_HANDLING
 * through iTestCase by forwarding to one instance created in the constructor. ExecuteTestcase
 * copies the stored test case into it, runs it and takes over its validation helper list.
 * ValidateTest copies the test case and that list back and runs the wrapped validation, so the run
 * must come first for validation to see its helpers.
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
            public class TD_10_5_8_MPP_PRX_CPX_XDATAS_CRC16_ERROR_HANDLING : iTestCase
            {
                 /// <summary>
                 /// The wrapped object only sees this value when one of the two methods copies it
                 /// across; unset means null is copied.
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
                /// Made once per wrapper and never reassigned, so execution and validation reach
                /// the same instance and any state it kept.
                /// </summary>
                private TD_1_10_5_8_MPP_PRX_CPX_XDATAS_CRC16_ERROR_HANDLING reflectionTestObj;
                
                public TD_10_5_8_MPP_PRX_CPX_XDATAS_CRC16_ERROR_HANDLING()
                {
                    reflectionTestObj = new TD_1_10_5_8_MPP_PRX_CPX_XDATAS_CRC16_ERROR_HANDLING();
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    _qivalidation = new List<QIvalidationhelper>();
                }

                public bool ExecuteTestcase()
                {
                    bool status = false;

                    reflectionTestObj.testCase = this.testObj;
                    reflectionTestObj.ExecuteTestcase();
                    // Swaps in the wrapped object's list; anything set through qIvalidationhelpers
                    // before the run is no longer held, and a null result makes it null.
                    this._qivalidation = reflectionTestObj.qIvalidationhelpers;                               
                
                    return status;
                }           

                public bool ValidateTest()
                {                
                    bool status = false;
                    reflectionTestObj.testCase = this.testObj;
                    // Pushed back so a list replaced after the run, rather than the run's own
                    // list, is what gets validated.
                    reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
                    reflectionTestObj.ValidateTest();
                    
                    return status;
                }
            }
        }
    }
}
