/*
 * Forwards to TD_6_2_21_PTX_POW_OVP_EPP_3_OverVoltage_Protection in QITestCasesV_1_3_2. The
 * constructor builds that delegate, fetches the tester communication config and starts an empty
 * list. ExecuteTestcase hands over testCase and takes back the delegate's validation list, and
 * ValidateTest forwards.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_22_PTX_POW_OVP_EPP_3_OverVoltage_Protection : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_21_PTX_POW_OVP_EPP_3_OverVoltage_Protection reflectionTestObj;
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

        public TD_6_2_22_PTX_POW_OVP_EPP_3_OverVoltage_Protection()
        {
            // This must name the same class as the reflectionTestObj field's type.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_21_PTX_POW_OVP_EPP_3_OverVoltage_Protection();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Taken after the run so it holds what the delegate produced; any earlier list is
            // replaced.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;

            reflectionTestObj.ValidateTest();

            // Returns false regardless of what the delegate's validation did.
            return result;
        }


    }
}
