/*
 * Runs one test case through a wrapped TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_002 instance made once
 * in the constructor. The caller sets testCase, ExecuteTestcase passes it on, runs the wrapped
 * test and takes its helper list, and ValidateTest calls the same instance.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using TelroTraTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_4_49_TEST_PTX_CPX_RNG_S11_RNG_002 : iTestCase
    {      
        private TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_002 reflectionTestObj;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation;} set { _qivalidation = value; } }

        public TD_8_4_49_TEST_PTX_CPX_RNG_S11_RNG_002()
        {
            reflectionTestObj = new TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_002();
            // Fetched with false for each new object; nothing here hands it to the wrapped test.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // The only hand-off of the details, so testCase must be set before this call.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the empty starting list with the wrapped object's own list, by reference.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            // Receives no input, so it relies on the testCase passed by the last ExecuteTestcase.
            reflectionTestObj.ValidateTest();
            return status;
        }

       
    }
}
