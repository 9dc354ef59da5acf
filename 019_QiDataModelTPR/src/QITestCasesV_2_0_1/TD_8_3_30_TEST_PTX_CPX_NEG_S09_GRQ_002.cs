/*
 * Forwards an iTestCase run to the same-named class in
 * TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests, which holds all real state.
 * Callers must set testCase, then call ExecuteTestcase, then ValidateTest.
 */
using System.Collections.Generic;
using AppFrameWork;


using System.Windows.Forms;
using QiDataResultsModel;
using QiDataModelTPR.QITestCasesV_1_3_2;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_3_30_TEST_PTX_CPX_NEG_S09_GRQ_002 : iTestCase
    {
        /// <summary>
        /// Inner object doing the work; created once in the constructor and reused on every run.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S09_GRQ_002 reflectionTestObj;

        private QI_TesterCommCfg m_ObjComm = null;


        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }

        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {
                m_ObjComm = value;

            }

        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_3_30_TEST_PTX_CPX_NEG_S09_GRQ_002()
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests.TEST_PTX_CPX_NEG_S09_GRQ_002();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();


        }

        public bool ExecuteTestcase()
        {
            bool iReturn = false;

            // Must come before the inner run, which reads the case from its own testCase, not from
            // this object.
            reflectionTestObj.testCase = testObj;

            reflectionTestObj.ExecuteTestcase();

            // Takes the inner list reference in place of the one built in the constructor, so both
            // objects now share one list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return iReturn;

        }

        public bool ValidateTest()
        {
            bool iReturn = false;

            // Relies on state the inner object kept from ExecuteTestcase; nothing is passed in.
            reflectionTestObj.ValidateTest();

            return iReturn;
        }
    }
}
