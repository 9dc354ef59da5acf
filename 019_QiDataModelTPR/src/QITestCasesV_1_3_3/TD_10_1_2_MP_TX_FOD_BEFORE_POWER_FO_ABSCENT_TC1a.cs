/*
 * Forwards a test case to the same-named class in the QITestCasesV_1_3_2 namespace, kept as a
 * single inner object. The order is: assign testCase, then call ExecuteTestcase so the details
 * move across and the validation list is taken from the inner object, then call ValidateTest if
 * needed. ObjComm holds tester communication settings fetched at construction.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_10_1_2_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1a : iTestCase
    {
        #region Constructors
        public TD_10_1_2_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1a() : base()
        {
            reflectionTestObj = new global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_2_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1a();
            // Fetched here once; a later ObjComm assignment replaces it on this wrapper only.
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
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the field with the inner object's list reference. No items are copied, so
            // later changes made through either reference show in both.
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
        private readonly global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_2_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1a reflectionTestObj;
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
        /// <summary>
        /// A list assigned here is discarded by the next ExecuteTestcase.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
    }
}
