/*
 * Forwards this test to TD_6_2_18_PTX_POW_OVP_BPP_Maximum_Power in the QITestCasesV_1_3_2
 * namespace, whose number differs from this class's. ExecuteTestcase passes testCase to it, runs
 * it and adopts its validation list, and ValidateTest forwards.
 */
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_19_PTX_POW_OVP_BPP_Maximum_Power : iTestCase
    {
        /// <summary>
        /// The delegate's type is fixed here and in the constructor; both places name the same
        /// class and must change together.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_18_PTX_POW_OVP_BPP_Maximum_Power reflectionTestObj;
        QI_TesterCommCfg m_ObjComm;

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

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_6_2_19_PTX_POW_OVP_BPP_Maximum_Power()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_18_PTX_POW_OVP_BPP_Maximum_Power();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            // Set right before the run, so the delegate sees the details current at this moment.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // Always false; the delegate's entries arrive through qIvalidationhelpers.
            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;

            reflectionTestObj.ValidateTest();

            return result;
        }
    }
}
