/*
 * Wraps the same-named power control test in QITestCasesV_1_3_2. The constructor builds that
 * delegate and an empty validation list. ExecuteTestcase copies testCase into it, runs it and
 * adopts its list, and ValidateTest forwards. Both methods return false.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using Newtonsoft.Json;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_3_Power_Control : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_3_Power_Control reflectionTestObj;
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

        public TD_6_2_3_Power_Control()
        {
            // This delegate is created once and reused, so repeated runs share its state.
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_3_Power_Control();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This is the function that actually performs the test
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;

            // The copy happens only here, so testCase has to be set before each run.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the constructor's empty list, and anything a caller assigned, with the
            // delegate's list.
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
