/*
 * Runs one test case by handing every call to a same-named object from the QITestCasesV_1_3_2
 * namespace, built once in the constructor. A caller sets testCase, then calls ExecuteTestcase,
 * which passes those details across, runs the inner test and takes over its validation list.
 * ValidateTest forwards to the same inner object. Tester communication settings are fetched at
 * construction and stay on this wrapper.
 */
using System.Collections.Generic;
using QiDataModelTPR;
using QiDataResultsModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_10_1_10_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1c : iTestCase
    {
        #region Constructors
        public TD_10_1_10_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1c() : base()
        {
            reflectionTestObj = new global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_10_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1c();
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
            // Has to come before the inner run so that run sees the details set through testCase;
            // if testCase was never set, null is passed.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // This assigns a reference, so qIvalidationhelpers now returns the inner object's own
            // list instead of the empty one from the constructor.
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
        private readonly global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_10_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1c reflectionTestObj;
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
