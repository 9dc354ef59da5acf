/*
 * Runs this test case through the same-named class in QITestCasesV_1_3_2, which the constructor
 * builds once. ExecuteTestcase gives that inner object the current testCase, runs it and adopts
 * its qIvalidationhelpers list, and ValidateTest forwards to the inner ValidateTest. Set testCase
 * first, then call ExecuteTestcase before ValidateTest.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_032 : iTestCase
    {
        /// <summary>
        /// Reused for every call, so ValidateTest acts on the same inner object that
        /// ExecuteTestcase ran.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_032 reflectionTestObj;//reflection Test Object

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_032()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_032();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // qIvalidationhelpers returns this empty list, not null, until a run or the setter
            // replaces it.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // testCase goes to the inner object here rather than in the setter, so the latest
            // value is used.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            return retstatus;
        }
        public bool ValidateTest()
        {

            bool retstatus = false;


            // Passes no testCase and reads back no list, unlike ExecuteTestcase.
            reflectionTestObj.ValidateTest();
            return retstatus;
        }




    }
}
