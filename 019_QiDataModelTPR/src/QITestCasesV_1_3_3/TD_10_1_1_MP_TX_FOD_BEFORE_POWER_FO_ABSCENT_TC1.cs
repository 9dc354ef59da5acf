/*
 * Runs a single test case by forwarding to a same-named object from the QITestCasesV_1_3_2
 * namespace. testCase supplies the details, which cross to the inner object only inside
 * ExecuteTestcase. That call also swaps this wrapper's validation list for the inner object's
 * list. ValidateTest forwards without passing any data.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_10_1_1_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1 : iTestCase
    {
        #region Constructors
        public TD_10_1_1_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1() : base()
        {
            // Created once per wrapper, so two wrappers never share an inner object.
            reflectionTestObj = new global:: QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_1_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1();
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
            // Read only after the inner run, so the list is whatever that run left in the inner
            // object's qIvalidationhelpers.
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
        private readonly global::QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_1_MP_TX_FOD_BEFORE_POWER_FO_ABSCENT_TC1 reflectionTestObj;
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
        /// Before the first ExecuteTestcase this returns the constructor's empty list; afterwards
        /// it returns the inner object's list.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
    }
}
