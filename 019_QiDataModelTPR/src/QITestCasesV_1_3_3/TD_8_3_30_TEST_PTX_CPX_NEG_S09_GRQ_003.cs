/*
 * Delegates this test case to the matching class in the Negotiation_Phase_Tests execution
 * namespace. The details set through testCase are copied onto the wrapped object at execution
 * time, and the wrapped helper list is exposed afterwards. Validation is forwarded with no
 * arguments, so the wrapped object keeps the details it was given during ExecuteTestcase.
 */
using System.Collections.Generic;
using System.Windows;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_30_TEST_PTX_CPX_NEG_S09_GRQ_003 : iTestCase
    {
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S09_GRQ_003 reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
            

        public TD_8_3_30_TEST_PTX_CPX_NEG_S09_GRQ_003()
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S09_GRQ_003();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // This empty list is only what qIvalidationhelpers returns until ExecuteTestcase swaps
            // in the wrapped test's list.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bResult = false;

            // The wrapped object must receive the details before it runs, so this assignment stays
            // ahead of the call below.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return bResult;
        }

        public bool ValidateTest()
        {
            bool bResult = false;
            // This returns false whatever the wrapped validation reports.
            reflectionTestObj.ValidateTest();
            return bResult;
        }
    }//class
}//namespace
