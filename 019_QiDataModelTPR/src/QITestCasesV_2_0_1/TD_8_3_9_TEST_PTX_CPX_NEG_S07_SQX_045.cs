/*
 * Runs this case by handing it to the same-named class in QITestCasesV_1_3_2, built once in the
 * constructor. ExecuteTestcase passes the current testCase in, runs the inner case and takes its
 * qIvalidationhelpers list as this class's own. ValidateTest only forwards, so the order is set
 * testCase, execute, validate.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
        public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_045 : iTestCase
        {
          
            /// <summary>
            /// Created once and reused, so both methods act on the same inner instance.
            /// </summary>
            private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_045 reflectionTestObj;//reflection Object

            public TestCaseDetails testCase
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



            public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get
                {
                    return _qivalidation;
                }
                set { _qivalidation = value; }
            }
            private QI_TesterCommCfg m_ObjComm = null;
            private TestCaseDetails testObj = null;
            private List<QIvalidationhelper> _qivalidation = null;
            public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_045()
            {
                reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_045();
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                // Empty list so readers of qIvalidationhelpers do not see null before the first
                // run.
                _qivalidation = new List<QIvalidationhelper>();


        }
            public bool ExecuteTestcase()
            {

                bool retstatus = false;
            // Must run before the inner ExecuteTestcase, since this is the only point where the
            // inner case gets the test details; setting testCase after construction is fine.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();//reflecton

            // Swaps in the inner list after the run instead of adding to the old one, so earlier
            // contents are dropped.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


                return retstatus;
            }
            public bool ValidateTest()
            {

                bool retstatus = false;
               
                
            // Forwards with no testCase passed and no list read back, unlike ExecuteTestcase.
            reflectionTestObj.ValidateTest();
                return retstatus;
            }




        }
    }
