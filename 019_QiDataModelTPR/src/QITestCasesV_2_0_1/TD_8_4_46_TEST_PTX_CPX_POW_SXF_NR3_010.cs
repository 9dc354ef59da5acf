using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Delegates to the TD_8_4_45 NR3_010 test in QITestCasesV_1_3_2; the number in the name is one
    /// higher than the delegate's, so keep the pairing when renumbering.
    /// </summary>
    public class TD_8_4_46_TEST_PTX_CPX_POW_SXF_NR3_010 : iTestCase
    {
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_45_TEST_PTX_CPX_POW_SXF_NR3_010 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #region Constructor
        /// <summary>
        /// Constructor of TD_8_4_46_TEST_PTX_CPX_POW_SXF_NR3_010
        /// </summary>
        public TD_8_4_46_TEST_PTX_CPX_POW_SXF_NR3_010()
        {
            // The delegate object is created once here, so every run of this test case reuses the
            // same instance.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_45_TEST_PTX_CPX_POW_SXF_NR3_010();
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
            // The test case details must be handed over before executing, because the delegate
            // reads them while running.
            reflectionTestObj.testCase = this.testObj;
            reflectionTestObj.ExecuteTestcase();
            // Takes the delegate's list by reference, so results gathered there become this
            // object's validation data.
            this._qivalidation = reflectionTestObj.qIvalidationhelpers;
            #endregion

            // Always returns false; the outcome is recorded in the test result object, not in this
            // return value.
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

            // The delegate writes its results into the shared test case details, so its return
            // value is not used.
            reflectionTestObj.ValidateTest();


            return _ret;
        }
        #endregion
    }
}
