/*
 * Runs a single test case by calling into the same-named class of the QITestCasesV_1_3_2
 * namespace. Data goes in through testCase and comes back through qIvalidationhelpers, with
 * ExecuteTestcase doing both transfers around the inner run. ValidateTest forwards to the same
 * inner object without moving data. The constructor also fetches tester communication settings for
 * ObjComm.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_001 : iTestCase
    {
        #region Constructors
        public TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_001() : base()
        {
            reflectionTestObj = new global::QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        /// <summary>
        /// Just Calls the same methods in the V_1_3_2 Class
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool status = false;
            // The inner object gets the details only here, so testCase has to be set before
            // ExecuteTestcase is called.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the inner list by reference once the inner run has returned. An exception
            // from that run leaves the old list in place.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return status;
        }

        /// <summary>
        /// Just Calls the same methods in the V_1_3_2 Class
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool status = false;
            reflectionTestObj.ValidateTest();
            return status;
        }
        private readonly global::QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_001 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
    }
}
