/*
 * Runs the selection phase test by forwarding to the same-named class in QITestCasesV_1_3_2.
 * testCase flows into that delegate when ExecuteTestcase runs, and the delegate's validation list
 * flows back out through qIvalidationhelpers. ValidateTest forwards to the same delegate object.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using Newtonsoft.Json;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_6_2_1_Selection_Phase : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_6_2_1_Selection_Phase reflectionTestObj;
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

        public TD_6_2_1_Selection_Phase()
        {
            reflectionTestObj = new QITestCasesV_1_3_2.TD_6_2_1_Selection_Phase();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            // Before the first run, this gives callers an empty list instead of null.
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// This is the function that actually performs the test
        /// </summary>
        public bool ExecuteTestcase()
        {
            // This local is never updated, so the method returns false whether or not the
            // delegate's run succeeded.
            bool result = false;

            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Reads the list after the delegate's run, so it reflects that run.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            return result;
        }
        public bool ValidateTest()
        {
            bool result = false;

            reflectionTestObj.ValidateTest();


            // Like ExecuteTestcase, this returns the unchanged local false.
            return result;

        }
    }
}
