/*
 * Exposes one test case through its own properties while a same-named QITestCasesV_1_3_2 object,
 * made in the constructor, does the work. ExecuteTestcase copies the testCase value into that
 * object, runs it and then points this wrapper's validation list at the inner one. ValidateTest
 * calls the inner object's ValidateTest.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_10_1_12_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2a : iTestCase
    {
        #region Constructors
        public TD_10_1_12_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2a() : base()
        {
            reflectionTestObj = new global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_12_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2a();
            // The settings obtained here are held in ObjComm only; nothing in this class forwards
            // them to the inner object.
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
            // Copied across on every run, so a testCase changed between runs reaches the inner
            // object at the next ExecuteTestcase.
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
            // Only forwards the call. The validation list is not read again here, so
            // qIvalidationhelpers still holds the reference taken during ExecuteTestcase.
            reflectionTestObj.ValidateTest();
            return status;
        }
        private readonly global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_12_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC2a reflectionTestObj;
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
