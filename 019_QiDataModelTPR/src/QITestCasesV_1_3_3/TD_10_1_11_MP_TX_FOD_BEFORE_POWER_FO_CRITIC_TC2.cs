/*
 * Runs one test case through a same-named object from the QITestCasesV_1_3_2 namespace, created in
 * the constructor and kept for the wrapper's lifetime. Test details set through testCase reach
 * that object only when ExecuteTestcase runs, and afterwards the wrapper's validation list is the
 * one the inner object exposes. ValidateTest passes nothing across, so details changed after
 * ExecuteTestcase do not reach the inner object before validation.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_10_1_11_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2 : iTestCase
    {
        #region Constructors
        public TD_10_1_11_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2() : base()
        {
            reflectionTestObj = new global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_11_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts as an empty list so qIvalidationhelpers reads as empty, not null, before
            // ExecuteTestcase has run.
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
            // From here on this field shares the inner object's list reference. If that object
            // later assigns a new list, this field keeps the old one until the next
            // ExecuteTestcase.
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
        private readonly global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_11_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2 reflectionTestObj;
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
