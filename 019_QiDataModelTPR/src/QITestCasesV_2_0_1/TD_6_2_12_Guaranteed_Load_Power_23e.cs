/*
 * Wraps the same-named test in the QITestCasesV_1_3_2 namespace. The constructor builds that
 * delegate and an empty validation list, and fetches the tester communication config. Each call to
 * ExecuteTestcase or ValidateTest is then forwarded to the delegate.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_12_Guaranteed_Load_Power_23e : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_12_Guaranteed_Load_Power_23e reflectionTestObj;
        QI_TesterCommCfg m_ObjComm = null;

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

        public TD_6_2_12_Guaranteed_Load_Power_23e()
        {
            // There is one delegate per wrapper, reused for every run, so any state it keeps
            // carries over from one call to the next.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_12_Guaranteed_Load_Power_23e();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
            
        }
        public bool ExecuteTestcase()
        {
            bool result = false;

            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the list built in the constructor, and any list assigned through
            // qIvalidationhelpers beforehand, with the one the delegate exposes.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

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
