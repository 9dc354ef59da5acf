/*
 * Runs a test class from TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests behind the
 * iTestCase interface. The caller first sets testCase. ExecuteTestcase forwards it, runs the inner
 * test and then copies the reference to the inner test's validation helper list. ValidateTest
 * calls the inner validation and adds no checks of its own, so it belongs after a run.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using QiDataModelTPR;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_004 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// The inner test comes from the Negotiation_Phase_Tests namespace and not from
        /// QITestCasesV_1_3_2.
        /// </summary>
        private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S07_EPT_004 reflectionTestObj = null;
        private QI_TesterCommCfg m_ObjComm = null;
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

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_004()
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S07_EPT_004();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnstatus = false;
            // This is set on every run, so the inner test always works from the latest details.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After the run, qIvalidationhelpers and the inner object point to the same list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return blnstatus;
        }

        public bool ValidateTest()
        {
            bool blnstatus = false;
            reflectionTestObj.ValidateTest();
            return blnstatus;
        }


    }
}
