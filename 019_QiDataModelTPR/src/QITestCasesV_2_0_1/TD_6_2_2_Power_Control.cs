/*
 * Runs the power control test by forwarding to the same-named class in QITestCasesV_1_3_2.
 * testCase is pushed into that delegate when ExecuteTestcase runs, and the delegate's validation
 * list replaces the local one. ValidateTest calls the delegate's ValidateTest and returns false.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using Newtonsoft.Json;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_2_Power_Control : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_2_Power_Control reflectionTestObj;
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

        public TD_6_2_2_Power_Control()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_2_Power_Control();

            // The config is fetched here and exposed through ObjComm only; the delegate is never
            // given it in this class.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This is the function that actually performs the test
        /// </summary>
        public bool ExecuteTestcase()
        {
            // The local never changes, so this method reports false even when the delegate's run
            // completes.
            bool result = false;

            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Read after the run, so it holds that run's entries.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;

            reflectionTestObj.ValidateTest();


            // Any value from the delegate's validation is ignored here.
            return result;

        }
    }
}
