/*
 * Runs this test case by delegating to TEST_PTX_CPX_NEG_S07_EPT_005 from the
 * Negotiation_Phase_Tests namespace, which does the execution and the validation. The wrapper
 * shares its TestCaseDetails with that instance and exposes the captures the delegate gathered.
 */
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_005 : iTestCase
    {
        /// <summary>
        /// Created once in the constructor and reused, so a second run calls the same delegate
        /// instance again.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S07_EPT_005 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_005()
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S07_EPT_005();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRetStatus = false;
            // The details must be handed over before the delegate runs, and this is the only place
            // that sets them. ValidateTest therefore relies on ExecuteTestcase having run first.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the empty list from the constructor with the delegate's own list, so
            // callers reading qIvalidationhelpers see its captures.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetStatus;
        }

        public bool ValidateTest()
        {
            bool bRetStatus = false;
            // The delegate validates using its own captures and the details passed in
            // ExecuteTestcase; its return value is not used.
            reflectionTestObj.ValidateTest();
            return bRetStatus;
        }
    }
}
