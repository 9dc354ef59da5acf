/*
 * Runs this test by handing work to the same-named class in QITestCasesV_1_3_2, built once in the
 * constructor. ExecuteTestcase sets the inner testCase, runs the inner case and then exposes its
 * qIvalidationhelpers list. ValidateTest just forwards, so the expected order is set testCase,
 * ExecuteTestcase, ValidateTest.
 */
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_036 : iTestCase
    {
        /// <summary>
        /// Kept across calls so both ExecuteTestcase and ValidateTest talk to one inner instance.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_036 reflectionTestObj;//reflection Object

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
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_036()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_036();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Initial empty list so qIvalidationhelpers is never null before the first run, unless
            // the setter assigns null.
            _qivalidation = new List<QIvalidationhelper>();


        }
        public bool ExecuteTestcase()
        {

            bool retstatus = false;
            // testCase reaches the inner object only here, so it must be set on this class before
            // execution.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase(); //reflection 

            // Read after the inner run completes, so this picks up the list as the inner case left
            // it.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;


            return retstatus;
        }
        public bool ValidateTest()
        {

            bool retstatus = false;


            reflectionTestObj.ValidateTest();
            return retstatus;
        }




    }
}
