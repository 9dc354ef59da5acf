/*
 * Lets callers run a same-named QITestCasesV_1_3_2 test case through this class. ExecuteTestcase
 * sends testCase to the inner object and then pulls back its validation list. ValidateTest sends
 * nothing and pulls nothing back. The inner object is built in the constructor and never replaced.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2 : iTestCase
    {
        #region Constructors
        public TD_10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2() : base()
        {
            reflectionTestObj = new global:: QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2();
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
            // testCase must be assigned before ExecuteTestcase, because this is the only place the
            // details reach the inner object.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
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
            // Forwards only. If the inner object replaced its validation list during validation,
            // qIvalidationhelpers keeps the reference from ExecuteTestcase.
            reflectionTestObj.ValidateTest();
            return status;
        }
        private readonly global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// The null initializer is overwritten by the constructor's empty list; after
        /// ExecuteTestcase this field references the inner object's list.
        /// </summary>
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
