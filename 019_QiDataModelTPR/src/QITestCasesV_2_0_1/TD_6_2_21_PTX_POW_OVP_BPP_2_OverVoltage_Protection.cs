/*
 * Adapts TD_6_2_20_PTX_POW_OVP_BPP_2_OverVoltage_Protection from QITestCasesV_1_3_2 to this
 * namespace's iTestCase. testCase is handed to that delegate at each ExecuteTestcase, its
 * validation list replaces the local one, and ValidateTest forwards.
 */
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_21_PTX_POW_OVP_BPP_2_OverVoltage_Protection : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_20_PTX_POW_OVP_BPP_2_OverVoltage_Protection reflectionTestObj;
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

        public TD_6_2_21_PTX_POW_OVP_BPP_2_OverVoltage_Protection()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_20_PTX_POW_OVP_BPP_2_OverVoltage_Protection();

            // Kept only for the ObjComm property; nothing here passes it to the delegate.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Overwrites the constructor's empty list and any list set by callers with the
            // delegate's list.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;

            reflectionTestObj.ValidateTest();

            // The delegate's own ValidateTest result is not used; false is returned.
            return result;
        }
    }
}
