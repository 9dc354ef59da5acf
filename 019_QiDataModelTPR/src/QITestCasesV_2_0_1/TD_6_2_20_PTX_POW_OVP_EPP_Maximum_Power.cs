/*
 * Forwards to TD_6_2_19_PTX_POW_OVP_EPP_Maximum_Power in QITestCasesV_1_3_2, a class numbered one
 * lower than this one. The constructor creates it, ExecuteTestcase copies testCase in and takes
 * back its validation list, and ValidateTest forwards.
 */
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_20_PTX_POW_OVP_EPP_Maximum_Power : iTestCase
    {
        /// <summary>
        /// The field type and the constructor's new expression name the same class and must stay in
        /// step.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_19_PTX_POW_OVP_EPP_Maximum_Power reflectionTestObj;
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

        public TD_6_2_20_PTX_POW_OVP_EPP_Maximum_Power()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_19_PTX_POW_OVP_EPP_Maximum_Power();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            reflectionTestObj.testCase = testObj;
            // The delegate runs with whatever testCase holds at this point, including null if it
            // was never set.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // Returns false in every case; results come back only through the list taken above.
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
