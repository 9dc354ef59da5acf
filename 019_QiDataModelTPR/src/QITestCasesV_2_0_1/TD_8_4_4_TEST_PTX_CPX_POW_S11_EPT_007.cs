/*
 * Adapts the V_1_3_2 EPT_007 test case to this namespace's iTestCase contract. It hands the
 * assigned test details to an inner instance, runs it, and copies back the validation helpers the
 * inner run collected. ExecuteTestcase must come before ValidateTest, because validation is done
 * entirely by the inner instance from what its own run captured.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_007 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
        }

        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }

        /// <summary>
        /// Inner test case that does all tester traffic and validation; one instance is created per
        /// wrapper in the constructor.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_007 reflectionTestObj;
        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_007()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_007();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set { _qivalidation = value; }
            get { return _qivalidation; }
        }

        public bool ExecuteTestcase()
        {
            var boolRes = false;
            // The inner object keeps its own testCase, so the details are pushed in before each
            // run.
            reflectionTestObj.testCase = testObj;
            boolRes = reflectionTestObj.ExecuteTestcase();
            // Replaces the empty list built in the constructor with the inner object's list, so
            // callers see what the run produced.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return boolRes;
        }

        public bool ValidateTest()
        {
            var boolRes = false;
            boolRes = reflectionTestObj.ValidateTest();
            return boolRes;
        }
    }
}
