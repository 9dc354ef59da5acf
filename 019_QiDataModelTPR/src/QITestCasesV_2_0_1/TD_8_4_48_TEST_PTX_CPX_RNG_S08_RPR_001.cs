using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_8_4_48_TEST_PTX_CPX_RNG_S08_RPR_001 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_47_TEST_PTX_CPX_RNG_S08_RPR_001 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Constructor
        public TD_8_4_48_TEST_PTX_CPX_RNG_S08_RPR_001()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_47_TEST_PTX_CPX_RNG_S08_RPR_001();
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Interface method:
        /// Execute test case.
        /// </summary>
        /// <returns>
        /// If successfully executes all checks - true
        /// If error occurs or system exception - false
        /// </returns>
        public bool ExecuteTestcase()
        {
            bool _ret = false;

            #region Test Case
            reflectionTestObj.testCase = this.testObj;
            _ret = reflectionTestObj.ExecuteTestcase();
            this._qivalidation = reflectionTestObj.qIvalidationhelpers;
            #endregion

            return _ret;
        }

        /// <summary>
        /// Interface method:
        /// Validation of results.
        /// </summary>
        /// <returns>
        /// If successfully executes all checks - true
        /// If error occurs or system exception - false
        /// </returns>
        public bool ValidateTest()
        {
            bool _ret = false;

            _ret = reflectionTestObj.ValidateTest();


            return _ret;
        }
        #endregion
    }
}
