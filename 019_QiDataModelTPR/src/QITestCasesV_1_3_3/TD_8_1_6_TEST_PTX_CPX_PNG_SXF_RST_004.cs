/*
 * Presents a same-named test case from the QITestCasesV_1_3_2 namespace through this class,
 * keeping one inner object built in the constructor. ExecuteTestcase forwards the details set
 * through testCase, runs the inner object and makes its validation list this wrapper's own.
 * ValidateTest forwards the call unchanged.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    public class TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_004 : iTestCase
    {
        #region Constructors
        public TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_004() : base()
        {
            // Built once; readonly keeps it fixed, so execution and validation reach the same
            // instance.
            reflectionTestObj = new global::QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_004();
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
            // After this line, qIvalidationhelpers here and on the inner object return the same
            // list.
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
        private readonly global::QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_6_TEST_PTX_CPX_PNG_SXF_RST_004 reflectionTestObj;
        /// <summary>
        /// Filled in the constructor; nothing in this class passes it to the inner object.
        /// </summary>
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
        /// Any list assigned here is replaced on the next ExecuteTestcase.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
    }
}
