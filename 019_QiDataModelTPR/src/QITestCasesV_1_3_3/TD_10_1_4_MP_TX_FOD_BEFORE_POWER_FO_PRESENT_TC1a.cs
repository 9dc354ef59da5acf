/*
 * Hands a test case to a same-named object from the QITestCasesV_1_3_2 namespace and reports that
 * object's validation list as its own. The constructor prepares the inner object, the tester
 * communication settings and an empty list. ExecuteTestcase then passes testCase across, runs the
 * inner object and adopts its list. ValidateTest makes a single forwarding call.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a : iTestCase
    {
        #region Constructors
        public TD_10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a() : base()
        {
            reflectionTestObj = new global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list, not null, so callers reading qIvalidationhelpers before any run get
            // zero entries.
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
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Taken only after the inner run completes. If that run throws, this line is skipped
            // and the previous list stays.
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
        private readonly global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a reflectionTestObj;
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

        /// <summary>
        /// Holds the settings fetched in the constructor unless replaced; this class never gives
        /// this value to the inner object.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
    }
}
